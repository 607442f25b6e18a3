/*
 * Models one vertical leg of a scaffold bay whose settings live in a VerticalOptions object held
 * as JSON text in dbScafOptions. Most properties resolve a value by taking the first non-null of:
 * the options, the matching legacy db* column, the owner bay, the model, and finally global
 * Settings defaults. The first read of Options builds the object and, for legacy records, moves
 * the db* columns into it and clears them, so later reads see only the options. Setters write
 * straight into Options and so need it to be non-null; SaveOptions both serializes the options and
 * mirrors them into the owner bay's per-side settings.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Exchange.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Ixrodor.Designer.LegacyData
{
	[DataContract]
	public class ScafVertical : ScafElement, IEntityWithOptions<VerticalOptions>, IEntityWithOptions
	{
		protected VerticalOptions _Options;

		public ScafVertical()
		{
		}

		/// <summary>
		/// other.SaveOptions() runs first so any unsaved or just-migrated settings on the source
		/// are in its dbScafOptions before that text is copied; _Options is cleared so the first
		/// Options read here rebuilds from the copied text instead of holding other's object.
		/// </summary>
		public ScafVertical(ScafVertical other)
			: base(other)
		{
			other.SaveOptions();
			dbScafOptions = other.dbScafOptions;
			_Options = null;
		}

		#region fields
		[DataMember]
		public double? DeadLoad { get; set; }
		[DataMember]
		public double? LiveLoad { get; set; }

		/// <summary>
		///							= 2
		///					-2		.----- Index 5
		///							|	= 3
		///					-1		X----- Index 4 Node Point 1	 |
		///							|	= 2							| = NumBayNodes 
		///						0	X----- Index 3 Node Point 2	 | 
		///							|	= 1
		///			   	"Base Node" '----- Index 2 = 0
		///							.	= 0
		///			   base point		   Index 1
		///							.
		///					 	"Base Point"
		///
		/// </summary>
		[DataMember]
		public int? dbStartNodeOffset { get; set; }	// StartNode
		[DataMember]
		public int? dbEndNodeOffset { get; set; }   // EndNode

		[DataMember]
		public bool? dbHasBaseCollar { get; set; }

		[DataMember]
		public int? dbNumSillBoards { get; set; }
		[DataMember]
		public int? dbScrewJackType { get; set; }
		[DataMember]
		public int? dbHeaderType { get; set; }

		[DataMember]
		public double? dbJackHeight { get; set; }
		[DataMember]
		public double? dbHeaderHeight { get; set; }
		#endregion

		#region Methods
		#region base ScafElement methods
		/// <summary>
		/// Null when the parent is missing or is not a ScafBay; the setter accepts any value as the
		/// parent.
		/// </summary>
		public ScafBay OwnerBay
		{
			get { return ParentElement as ScafBay; }
			set { ParentElement = value; }
		}

		/// <summary>
		/// Creates an empty child list on first use so this never returns null, then keeps only
		/// ScafNode children in ascending Index order; BayNodes drops those with a negative Index.
		/// </summary>
		public IEnumerable<ScafNode> AllNodes { get { return (ChildElements ?? (ChildElements = new List<ScafElement>())).OfType<ScafNode>().OrderBy(x => x.Index); } }
		public IEnumerable<ScafNode> BayNodes { get { return AllNodes.Where(x => x.Index >= 0); } }
		#endregion
		#endregion

		#region NEW STUFF
		/// <summary>
		/// Use this, don't use _Options because _Options may not be populated yet. Call this when you need to get access to the Options property.
		/// </summary>
		public VerticalOptions Options
		{
			// Builds the options once and caches them; if GetOptions returns null, nothing is
			// cached and the next read tries again. Because && binds tighter than ||, migration
			// runs when stored text exists but lacks ClassType, or when no text exists and the
			// object is a subclass; a plain ScafVertical with empty text skips migration but still
			// has its fresh options saved below.
			get
			{
				if (_Options == null)
				{
					_Options = this.GetOptions<VerticalOptions>(null);

					if (_Options != null)
					{
						bool bNoLegData = !String.IsNullOrEmpty(this.dbScafOptions) && !this.dbScafOptions.HasString("ClassType", true, true) ||
										String.IsNullOrEmpty(this.dbScafOptions) && this.GetType().Name != nameof(ScafVertical);
						if (bNoLegData)
						{
							TransferLegacyData();
						}

						if (String.IsNullOrEmpty(dbScafOptions))
							SaveOptions(_Options);
					}
				}

				return _Options;
			}
			// Serializes to JSON straight away, but unlike SaveOptions it does not copy the
			// options into the owner bay's VerticalSettings.
			set
			{
				_Options = value;
				if (_Options != null)
					dbScafOptions = _Options.ToJson();
				else
					dbScafOptions = null;
			}
		}

		/// <summary>
		/// The bay copy is keyed by this leg's side, so it is only written when there is an owner
		/// bay and the side is defined.
		/// </summary>
		public void SaveOptions(VerticalOptions options)
		{
			this.SaveOptions<VerticalOptions>(options);

			if (OwnerBay != null && ParentSide != Core.eSide.Undefined)
				OwnerBay.Options.VerticalSettings[ParentSide] = options;
		}

		/// <summary>
		/// Reading Options here can trigger the one-time legacy migration before the save.
		/// </summary>
		public void SaveOptions()
		{
			SaveOptions(Options);
		}
		#endregion

		#region BaseElement Overrides
		public override List<eScafUnitType> ExcludedScafUnits
		{
			get
			{
				// When Options is null, a new empty list is returned, so anything added to it is
				// not stored.
				if (Options != null)
					return Options.ExcludedScafUnits;
				return new List<eScafUnitType>();
			}

			set { Options.ExcludedScafUnits = value; }
		}

		public override TransformOptions Transform
		{
			get
			{
				// Overridden to use Options from set and to handle converting legacy dbPosition to Options.Transform
				// from now on, always use Options.Transform
				if (!String.IsNullOrEmpty(dbPosition))
				{
					TransformOptions opts = dbPosition.JsonDeserialize<TransformOptions>();
					if (opts != null)
					{
						Options.Transform = opts;
					}
					// Cleared even when deserialization gives null, so the legacy value is read at
					// most once and later reads go straight to Options.Transform.
					dbPosition = null;
				}

				return Options.Transform;
			}

			set { Options.Transform = value; }
		}
		#endregion

		#region Vertical Properties

		public override double NodeSpacing
		{
			// With no options, bay or model value, the spacing falls back to 495 for RingnBase
			// systems and to 500 for any other system.
			get { return Options?.NodeSpacing ?? OwnerBay?.NodeSpacing ?? Model?.NodeSpacing ?? ((ScafSysId == eScafSystemID.RingnBase) ? 495 : 500); }
			set { Options.NodeSpacing = value; }
		}
		/// <summary>
		/// The index on vertical where the bottom node is. Can't be greater than Top Node Offset.
		/// </summary>
		public int BottomNodeOffset
		{
			get { return Options?.BaseNodeOffset ?? dbStartNodeOffset ?? 0; }
			set { Options.BaseNodeOffset = value; }
		}

		/// <summary>
		/// The index on vertical where the top node is. Can't be less than Bottom Node Offset.
		/// </summary>
		public int TopNodeOffset
		{
			get { return Options?.TopNodeOffset ?? dbEndNodeOffset ?? 0; }
			set { Options.TopNodeOffset = value; }
		}

		public bool HasBaseCollar
		{
			get
			{
				// An explicit setting in the options or the legacy column wins; otherwise the
				// model's collar setting applies only to a leg with a base jack whose type is
				// neither BasePlate nor BeamRider. For example, a model with a collar gives true
				// for a Standard jack and false for a BasePlate.
				bool? hasCollar = Options?.UseBaseCollar ?? dbHasBaseCollar;
				if (hasCollar.HasValue)
					return hasCollar.Value;
				if (!(Model?.HasBaseCollar ?? false))
					return false;
				if (JackType != eJackType.BasePlate &&
					JackType != eJackType.BeamRider &&
					HasBaseJack)
					return Model.HasBaseCollar;
				return false;
			}
			set { Options.UseBaseCollar = value; }
		}
		public int NumSillBoards
		{
			get
			{
				// These jack types force zero boards whatever count is stored, so setting
				// HasSillBoard to true on such a leg stores the default count but the getter still
				// returns 0.
				if (JackType == eJackType.CasterFixed ||
					JackType == eJackType.AdjCaster ||
					JackType == eJackType.None ||
					JackType == eJackType.BeamRider ||
					JackType == eJackType.UHead)
					return 0;

				return Options?.NumSillBoards ?? dbNumSillBoards ?? (OwnerBay?.NumSillBoards ?? Model?.NumSoleBoards  ?? Settings.Default.NumSillBoards);
			}
			set { Options.NumSillBoards = value; }
		}
		public eJackType JackType
		{
			get
			{
				// A leg in a bracket bay always reports no jack, ignoring any stored type;
				// otherwise the legacy int column is cast to the enum before falling back to the
				// bay, model and settings.
				if (OwnerBay != null && OwnerBay.IsBracketBay)
					return eJackType.None;
				return Options?.BaseJackType ?? (dbScrewJackType.HasValue ? (eJackType) dbScrewJackType.Value : default(eJackType?)) ?? OwnerBay?.BaseJackType ?? Model?.JackType ?? Settings.Default.JackType;
			}
			set
			{
				Options.BaseJackType = value;
				// Setting the type also sets HasBaseJack, which is false only for None and
				// BeamRider.
				HasBaseJack = value != eJackType.None && value != eJackType.BeamRider;
			}
		}
		public eHeaderType HeaderType
		{
			get { return Options?.HeaderType ?? (dbHeaderType.HasValue ? (eHeaderType) dbHeaderType.Value : default(eHeaderType?)) ?? OwnerBay?.HeaderType ?? eHeaderType.None; }
			set { Options.HeaderType = value; }
		}
		public double JackHeight
		{
			get { return Options?.BaseJackHeight ?? dbJackHeight ?? OwnerBay?.Options?.VerticalOptions?.BaseJackHeight ?? Model?.BaseJackHeight ?? Settings.Default.JackHeight; }
			set { Options.BaseJackHeight = value; }
		}
		public double TopJackHeight
		{
			// With no top-specific value stored, this falls back to the bay's, model's and
			// settings' base jack height, not to a separate top default.
			get { return Options?.TopJackHeight ?? dbHeaderHeight ?? OwnerBay?.Options?.VerticalOptions?.BaseJackHeight ?? Model?.BaseJackHeight ?? Settings.Default.JackHeight; }
			set { Options.TopJackHeight = value; }
		}

		public double? TopRotation
		{
			get { return Options?.TopRotation; }
			set { Options.TopRotation = value; }
		}
		public double? BaseRotation
		{
			get { return Options?.BaseRotation; }
			set { Options.BaseRotation = value; }
		}

		public bool HasBaseJack
		{
			// Without an explicit setting, a leg in a bay has a jack only if the bay's
			// BaseJackSides includes this leg's side; a leg without a bay has one unless its type
			// is None or BeamRider.
			get { return Options?.HasBaseJack ?? (OwnerBay != null ? OwnerBay.BaseJackSides.HasSide(ParentSide) : ((JackType != eJackType.None) && (JackType != eJackType.BeamRider))); }
			set { Options.HasBaseJack = value; }
		}
		public bool HasAdjJack
		{
			// Only these three jack types count as adjustable.
			get { return JackType == eJackType.Standard || JackType == eJackType.SwivelSJ || JackType == eJackType.AdjCaster; }
		}
		public bool HasSillBoard
		{
			get { return (NumSillBoards != 0); }
			// Turning the board on only writes the default count when the current count is zero,
			// so an existing non-zero count is kept; turning it off zeroes it.
			set
			{
				if (value == true && NumSillBoards == 0)
					NumSillBoards = Settings.Default.NumSillBoards;
				else if (value == false && NumSillBoards != 0)
					NumSillBoards = 0;
			}
		}

		#region Plan Shape overrides
		public override Guid? PlanShapeId
		{
			get { return Options?.PlanShapeId ?? base.PlanShapeId; }
			set { Options.PlanShapeId = value; }
		}
		#endregion
		#endregion

		#region Calculated Properties
		public int NumBayNodes
		{
			// The owner bay's node count for this side is read first, so when the bay gives a
			// count, the value stored by the setter is not used.
			get { return OwnerBay?.GetSideStartNumLevelNodes(ParentSide) ?? (Options?.TotalBayNodes ?? 0); }
			set { Options.TotalBayNodes = value; }
		}

		public double GetVerticalBaseElevation()
		{
			// Leg bottom minus the jack height when there is a base jack; for example, a leg
			// bottom at Z 1000 with a 300 jack gives 700.
			return GetLegBottom().Z - (HasBaseJack ? JackHeight : 0);
		}
		public ScafPoint GetLegBottom(double? baseCollarDist = null)
		{
			// Without a model there is no first-node distance to subtract, so the bottom node's
			// own position is returned as a copy.
			if (Model == null)
				return BottomNode.Clone();

			return BottomNode.GetOffset(0, 0, -Model.FirstNodeDist);
		}

		public ScafPoint BottomNode
		{
			get
			{
				// Raised from StartPoint by BottomNodeOffset times NodeSpacing; for example, an
				// offset of 2 at spacing 500 puts it 1000 above the start point.
				return BottomNodeOffset != 0 ? StartPoint.GetOffset(0, 0, BottomNodeOffset * NodeSpacing) : StartPoint;
			}
		}
		public ScafPoint TopNode
		{
			get
			{
				// Counted from StartPoint, not from BottomNode: with 4 bay nodes and a top offset
				// of 1, it steps 5 node spacings up.
				return StartPoint.GetNextNode(NumBayNodes + TopNodeOffset, NodeSpacing);
			}
		}

		public override ScafPoint StartPoint
		{
			// Reading Transform can migrate a legacy dbPosition into the options as a side effect.
			get { return Transform?.BasePoint ?? base.StartPoint; }
			set { Transform.BasePoint = value; }

		}

		int GetTopLevelNodeIndex()
		{
			// Returns 0 when there is no owner bay or the bay has no top level.
			return OwnerBay?.TopLevel?.BayNodeIndex ?? 0;
		}

		public double TotalLegLoad
		{
			// A missing load counts as zero, so a leg with only a dead load returns that load.
			get { return DeadLoad.GetValueOrDefault() + LiveLoad.GetValueOrDefault(); }
		}

		#endregion

		#region Legacy Support Functions
		/// <summary>
		/// Copies each legacy value into _Options only when it is set, so values already in the
		/// options are not overwritten with nulls. Transform resolves through Options, which is
		/// already cached at this point, so the migration is not entered again.
		/// </summary>
		void TransferLegacyData()
		{
			this.TransferLegacyData(_Options);

			// Only a base point that differs from a default ScafPoint replaces the one in the
			// options.
			if (BasePoint != new ScafPoint())
				_Options.Transform.BasePoint = BasePoint;
			if (Angle != 0)
				_Options.Transform.Rotation = Angle;

			// The chained assignment gives both the options' ZOrder and Transform.Index the
			// element's Index.
			_Options.Transform.ZOrder = Transform.Index = Index;
			if (dbParentSide != null)
				_Options.Transform.ParentSide = (Core.eSide?) dbParentSide;
			if (dbContentAlignment != null)
				_Options.Transform.Alignment = (Core.eContentAlignment?) dbContentAlignment;

			if (Invisible)
				_Options.Invisible3D = Invisible;

			if (dbSkip != null)
				_Options.IsSkipped = dbSkip;
			if (dbWorkPhaseIndex != null)
				_Options.WorkPhaseIndex = dbWorkPhaseIndex;
			if (dbStartNodeOffset != null)
				_Options.BaseNodeOffset = dbStartNodeOffset;
			if (dbEndNodeOffset != null)
				_Options.TopNodeOffset = dbEndNodeOffset;
			if (dbHasBaseCollar != null)
				_Options.UseBaseCollar = dbHasBaseCollar;
			if (dbNumSillBoards != null)
				_Options.NumSillBoards = dbNumSillBoards;
			if (dbScrewJackType != null)
				_Options.BaseJackType = (eJackType?) dbScrewJackType;
			if (dbHeaderType != null)
				_Options.HeaderType = (eHeaderType?) dbHeaderType;
			if (dbJackHeight != null)
				_Options.BaseJackHeight = dbJackHeight;
			if (dbHeaderHeight != null)
				_Options.TopJackHeight = dbHeaderHeight;

			_Options.RemoveEmptyOptions();
			// The Options getter checks the stored text for ClassType when deciding whether a
			// record still needs migrating.
			_Options.ClassType = "ScafVertical";
			SaveOptions(_Options);

			// The columns are cleared only after the save, so getters that fall back to them
			// cannot pick up stale legacy values.
			dbStartNodeOffset = null;
			dbEndNodeOffset = null;
			dbHasBaseCollar = null;
			dbNumSillBoards = null;
			dbScrewJackType = null;
			dbHeaderType = null;
			dbJackHeight = null;
			dbHeaderHeight = null;
		}
		#endregion
	}
}
