/*
 * Holds the layout settings for a bay-based scaffold structure and maps them to and from a
 * BayLayoutOptionsData entity. Most values are nullable so that an unset value can later be filled
 * by InheritFrom from another instance. Child option objects are created lazily by the Get*
 * helpers, and the static Default* methods build preset layouts from application settings.
 * MapFromEntity reads the stored entity into properties and calls the base mapping last;
 * MapToEntity calls the base mapping first and then writes back, storing empty collections as
 * null. GetActualOffset shares any length or width not covered by ledgers between the two opposite
 * side offsets, using LockedSides to choose which side absorbs it.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;
using System.Collections.Generic;
using System.Linq;

namespace Ixrodor.Designer.Library
{
	public class BayLayoutOptions : OptionsEntityModelBase<BayLayoutOptionsData>
	{
		/// <summary>
		/// Public parameterless constructor, used by DefaultLayoutOptions and wherever a blank
		/// options object is needed.
		/// </summary>
		public BayLayoutOptions() { }
		/// <summary>
		/// Reached through CreateFrom(BayLayoutOptionsData), which filters out a null entity first.
		/// </summary>
		protected BayLayoutOptions(BayLayoutOptionsData entity) : base(entity) { }

		/// <summary>
		/// Reached through CreateFrom(BayLayoutOptions); how values are carried over is decided by
		/// the base constructor.
		/// </summary>
		protected BayLayoutOptions(BayLayoutOptions other) : base(other) { }
		protected BayLayoutOptions(OptionsEntityModelBase<BayLayoutOptionsData> other) : base(other) { }


		/// <summary>
		/// Gives every collection-valued property an empty instance, so SetOffset, AddItem and
		/// Clear in the rest of the class work on a non-null object.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			// The collections are assigned inside the SuppressEvents scope, so their creation is
			// set up apart from normal property changes.
			using (SuppressEvents())
			{
				SideOffsets = new Dictionary<Directions3d, FxValue>();
				LayoutLevels = new LayoutLevelList();
				HorizontalsAlong = new CollectionModel<HorizontalOptions>();
				HorizontalsAcross = new CollectionModel<HorizontalOptions>();
				LadderLocations = new CollectionModel<Transform>();
				StairLocations = new CollectionModel<Transform>();
			}
		}

		/// <summary>
		/// Returns null for a null entity instead of building an empty options object.
		/// </summary>
		public static BayLayoutOptions CreateFrom(BayLayoutOptionsData entity)
		{
			if (entity != null)
			{
				return new BayLayoutOptions(entity);
			}
			return null;
		}

		/// <summary>
		/// Returns null for a null source; otherwise the copy is built by the protected copy
		/// constructor.
		/// </summary>
		public static BayLayoutOptions CreateFrom(BayLayoutOptions other)
		{
			if (other != null)
			{
				return new BayLayoutOptions(other);
			}
			return null;
		}

		/// <summary>
		/// The parent of the options
		/// </summary>
		public new BayLayoutOptions ParentOptions { get => base.ParentOptions as BayLayoutOptions; set => base.ParentOptions = value; }

		/// <summary>
		/// Left, Right, Front, Back, Top, Base
		/// </summary>
		public TransformLayout? ParentLayout { get => GetValue<TransformLayout?>(); set => SetValue(value); }
		/// <summary>
		/// Length of the all encompassed structure
		/// </summary>
		public FxValue? Length { get => GetValue<FxValue?>(); set => SetValue(value); }
		/// <summary>
		/// Width of all the encompassed structure
		/// </summary>
		public FxValue? Width { get => GetValue<FxValue?>(); set => SetValue(value); }

		/// <summary>
		/// The height of the entire structure
		/// </summary>
		public FxValue? Height { get => GetValue<FxValue?>(); set => SetValue(value); }
		/// <summary>
		/// The number of levels
		/// This is sort of redundant with LayoutLevels.Count
		/// </summary>
		public int? NumLevels { get => GetValue<int?>(); set => SetValue(value); }
		/// <summary>
		/// The number of bays (length of runner) along the length
		/// </summary>
		public int? NumBaysLong { get => GetValue<int?>(); set => SetValue(value); }
		/// <summary>
		/// The number of bays (length of runner) along the width
		/// </summary>
		public int? NumBaysWide { get => GetValue<int?>(); set => SetValue(value); }
		/// <summary>
		/// Where the offset from the base is measured from for the corners
		/// </summary>
		public BayBaseTarget? BaseOffsetTarget { get => GetValue<BayBaseTarget?>(); set => SetValue(value); }
		/// <summary>
		/// Where the offset from the top is measured from for the corners
		/// </summary>
		public BayTopTarget? TopOffsetTarget { get => GetValue<BayTopTarget?>(); set => SetValue(value); }
		/// <summary>
		/// Where the offset from the face is measured from for the corners
		/// </summary>
		public FaceOffsetTarget? FaceOffsetTarget { get => GetValue<FaceOffsetTarget?>(); set => SetValue(value); }

		/// <summary>
		/// Mapped to the entity's independentRuns field; a null value can be filled from another
		/// instance by InheritFrom.
		/// </summary>
		public bool? IndependentRuns { get => GetValue<bool?>(); set => SetValue(value); }

		/// <summary>
		/// Stored as the entity's stepNodes field, paired with SteppingHeight, which maps to
		/// stepHeight.
		/// </summary>
		public int? SteppingNumNodes { get => GetValue<int?>(); set => SetValue(value); }

		public FxValue? SteppingHeight { get => GetValue<FxValue?>(); set => SetValue(value); }
		/// <summary>
		/// Indicates whether there are bracket options or runner / bearer options for a heavy duty layout
		/// </summary>
		public BracketConfig? BracketConfig { get => GetValue<BracketConfig?>(); set => SetValue(value); }

		/// <summary>
		/// Stored as the entity's plankedLevels field; a null value is filled by InheritFrom.
		/// </summary>
		public PlankedLevels? PlankedLevels { get => GetValue<PlankedLevels?>(); set => SetValue(value); }

		/// <summary>
		/// TopNetting and BottomNetting map to topNetting and bottomNetting and are both filled by
		/// InheritFrom when null.
		/// </summary>
		public bool? TopNetting { get => GetValue<bool?>(); set => SetValue(value); }
		
		public bool? BottomNetting { get => GetValue<bool?>(); set => SetValue(value); }
		/// <summary>
		/// Specifies which sides are locked in a symmetric layout where the opposite lock is false/null or not set
		/// </summary>
		public Directions3d? LockedSides { get => GetValue<Directions3d?>(); set => SetValue(value); }

		/// <summary>
		/// CornerType is the value tested by HasConnectorCorner, and
		/// DefaultWallScaffoldLayoutOptions sets it by system type; ConnectorType uses the same
		/// enum but is only mapped and inherited.
		/// </summary>
		public StructureCornerType? CornerType { get => GetValue<StructureCornerType?>(); set => SetValue(value); }
		public StructureCornerType? ConnectorType { get => GetValue<StructureCornerType?>(); set => SetValue(value); }
		/// <summary>
		/// The Offset for each side
		/// </summary>
		public Dictionary<Directions3d, FxValue> SideOffsets{get => GetValue<Dictionary<Directions3d, FxValue>>(); set => SetValue(value); }

		/// <summary>
		/// The settings the top Level
		/// </summary>
		public BayLevelOptions TopLevelOptions
		{
			// Child option objects use SetChildValue, while plain scalars use SetValue.
			get => GetValue<BayLevelOptions>();
			set => SetChildValue(value);
		}

		/// <summary>
		/// The settings the base Level
		/// </summary>
		public BayLevelOptions BaseLevelOptions
		{
			get => GetValue<BayLevelOptions>();
			set => SetChildValue(value);
		}

		/// <summary>
		/// The settings for the structures levels
		/// </summary>
		public LayoutLevelList LayoutLevels
		{
			// Rebuilt from entity.layoutLevels by MapFromEntity and written back as null when
			// empty; it is not copied by InheritFrom.
			get => GetValue<LayoutLevelList>();
			set => SetChildValue(value);
		}

		/// <summary>
		/// The settings for the runner ledgers
		/// </summary>
		public HorizontalOptions RunnerOptions
		{
			get => GetValue<HorizontalOptions>();
			set => SetChildValue(value);
		}

		/// <summary>
		/// The settings for the Bearer ledger
		/// </summary>
		public HorizontalOptions BearerOptions
		{
			get => GetValue<HorizontalOptions>();
			set => SetChildValue(value);
		}

		/// <summary>
		/// The settings for the Bracket ledgers
		/// </summary>
		public HorizontalOptions BracketOptions
		{
			get => GetValue<HorizontalOptions>();
			set => SetChildValue(value);
		}

		/// <summary>
		/// Options applied to inner construction members
		/// </summary>
		public HorizontalOptions InnerConnector
		{
			get => GetValue<HorizontalOptions>();
			set => SetChildValue(value);
		}
		/// <summary>
		/// Options applied to outer construction members
		/// </summary>
		public HorizontalOptions OuterConnector
		{
			get => GetValue<HorizontalOptions>();
			set => SetChildValue(value);
		}

		/// <summary>
		/// When this has items, GetActualLength uses the sum of their BaySize values in place of
		/// Length.
		/// </summary>
		public CollectionModel<HorizontalOptions> HorizontalsAlong
		{
			get => GetValue<CollectionModel<HorizontalOptions>>();
			set => SetChildValue(value);
		}

		/// <summary>
		/// When this has items, GetActualWidth uses the sum of their BaySize values in place of
		/// Width.
		/// </summary>
		public CollectionModel<HorizontalOptions> HorizontalsAcross
		{
			get => GetValue<CollectionModel<HorizontalOptions>>();
			set => SetChildValue(value);
		}

		/// <summary>
		/// Both bounding paths are mapped to and from the entity but are not copied by InheritFrom.
		/// </summary>
		public BoundingPathOptions BoundingPathAlong
		{
			get => GetValue<BoundingPathOptions>();
			set => SetChildValue(value);
		}
		public BoundingPathOptions BoundingPathAcross
		{
			get => GetValue<BoundingPathOptions>();
			set => SetChildValue(value);
		}
		/// <summary>
		/// When using Swing Stage Ladders, these are the
		/// locations of the Ladders
		/// </summary>
		public CollectionModel<Transform> LadderLocations
		{
			// Filled from entity.ladderLocations by MapFromEntity; an empty collection is stored
			// back as null.
			get => GetValue<CollectionModel<Transform>>();
			set => SetChildValue(value);
		}

		/// <summary>
		/// When using Swing Stage Towers, these are the
		/// locations of the Towers
		/// </summary>
		public CollectionModel<Transform> StairLocations
		{
			get => GetValue<CollectionModel<Transform>>();
			set => SetChildValue(value);
		}

		/// <summary>
		/// Set by DefaultCircularScaffoldLayoutOptions; GetCircularLayoutOptions creates it when it
		/// is absent.
		/// </summary>
		public CircularLayoutOptions CircularLayoutOptions
		{
			get => GetValue<CircularLayoutOptions>();
			set => SetChildValue(value);
		}
		
		/// <summary>
		/// Set to a new instance by DefaultBoilerScaffoldLayoutOptions; GetBoilerOptions creates it
		/// when it is absent.
		/// </summary>
		public BoilerOptions BoilerOptions
		{
			get => GetValue<BoilerOptions>();
			set => SetChildValue(value);
		}

		public SideOptions SideOptions
		{
			get => GetValue<SideOptions>();
			set => SetChildValue(value);
		}

		/// <summary>
		/// Default presets set guardrail and vertical brace sides here; GetLayoutFeatureSides
		/// creates an instance when it is absent.
		/// </summary>
		public SideFeatureSettings SideFeatureSettings
		{
			get => GetValue<SideFeatureSettings>();
			set => SetChildValue(value);
		}

		/// <summary>
		/// TopSupportBracing and BaseSupportBracing are mapped to the entity's brace option fields
		/// but are not copied by InheritFrom.
		/// </summary>
		public BracingOptions TopSupportBracing
		{
			get => GetValue<BracingOptions>();
			set => SetChildValue(value);
		}

		public BracingOptions BaseSupportBracing
		{
			get => GetValue<BracingOptions>();
			set => SetChildValue(value);
		}

		/// <summary>
		/// Where the entire structure would connect to the parent geometry
		/// Also used for implied side placement - if Width is unspecified, structure is implied to be one sided.
		/// </summary>
		public LayoutCorners? ParentCorner
		{
			// Reads null when ParentLayout is null.
			get => ParentLayout?.Corners;
			set
			{
				// WithCorners is an extension on the nullable layout, so it is called even while
				// ParentLayout is null and its result replaces the whole ParentLayout.
				ParentLayout = ParentLayout.WithCorners(value);
				// Raises a change for the nested path "ParentLayout.Corners" as well, so listeners
				// bound to that sub-value are told about the update.
				RaisePropertiesChanged(nameof(ParentLayout) + "." + nameof(TransformLayout.Corners));
			}
		}

		/// <summary>
		/// Where the entire structure would connect to the parent geometry
		/// Also used for implied side placement - if Width is unspecified, structure is implied to be one sided.
		/// </summary>
		public LayoutSides? ParentSide
		{
			// Same pattern as ParentCorner: reads null without a layout, and the setter replaces
			// ParentLayout and raises "ParentLayout.Sides".
			get => ParentLayout?.Sides;
			set
			{
				ParentLayout = ParentLayout.WithSides(value);
				RaisePropertiesChanged(nameof(ParentLayout) + "." + nameof(TransformLayout.Sides));
			}
		}

		public virtual LayoutPosition? ParentPosition
		{
			// Same pattern for Position; virtual, so a subclass can change how the position is
			// read or written.
			get => ParentLayout?.Position;
			set
			{
				ParentLayout = ParentLayout.WithPosition(value);
				RaisePropertiesChanged(nameof(ParentLayout) + "." + nameof(TransformLayout.Position));
			}
		}

		public virtual LayoutPlacement? ParentPlacement
		{
			// Same pattern for Placement, raising "ParentLayout.Placement" after ParentLayout has
			// been replaced.
			get => ParentLayout?.Placement;
			set
			{
				ParentLayout = ParentLayout.WithPlacement(value);
				RaisePropertiesChanged(nameof(ParentLayout) + "." + nameof(TransformLayout.Placement));
			}
		}

		public bool TopAnchored
		{
			// A null LockedSides reads as false, because the comparison is against true and not
			// against a nullable result.
			get => LockedSides?.HasFlag(Directions3d.Top) == true;
			// Starts from the enum's default when LockedSides is null and passes value to SetFlag
			// for the Top flag, so other locked sides keep their state.
			set => LockedSides = LockedSides.GetValueOrDefault().SetFlag(Directions3d.Top, value);
		}

		/// <summary>
		/// SideOffset Getter-Setter for Left Side of the Structure
		/// </summary>
		public FxValue? LeftOffset
		{
			// Left, Right, Front and Back read null when SideOffsets is null; Top, Base and
			// DefaultOffset dereference it directly and need it to be non-null.
			get => SideOffsets?.GetValueOrNull(Directions3d.Left);
			set => SetOffset(Directions3d.Left, value);
		}
		/// <summary>
		/// SideOffset Getter-Setter for Right Side of the Structure
		/// </summary>
		public FxValue? RightOffset
		{
			get => SideOffsets?.GetValueOrNull(Directions3d.Right);
			set => SetOffset(Directions3d.Right, value);
		}
		/// <summary>
		/// SideOffset Getter-Setter for Front Side of the Structure
		/// </summary>
		public FxValue? FrontOffset
		{
			get => SideOffsets?.GetValueOrNull(Directions3d.Front);
			set => SetOffset(Directions3d.Front, value);
		}
		/// <summary>
		/// SideOffset Getter-Setter for Back Side of the Structure
		/// </summary>
		public FxValue? BackOffset
		{
			get => SideOffsets?.GetValueOrNull(Directions3d.Back);
			set => SetOffset(Directions3d.Back, value);
		}
		/// <summary>
		/// SideOffset Getter-Setter for Top Side of the Structure
		/// </summary>
		public FxValue? TopOffset
		{
			// Unlike the four horizontal sides, this read has no null-conditional, so a null
			// SideOffsets dictionary fails here.
			get => SideOffsets.GetValueOrNull(Directions3d.Top);
			set => SetOffset(Directions3d.Top, value);
		}
		/// <summary>
		/// SideOffset Getter-Setter for Base Side of the Structure
		/// </summary>
		public FxValue? BaseOffset
		{
			get => SideOffsets.GetValueOrNull(Directions3d.Base);
			set => SetOffset(Directions3d.Base, value);
		}
		/// <summary>
		/// SideOffset Getter-Setter for Wall Side of the Structure
		/// </summary>
		public FxValue? WallOffset
		{
			// Pure alias of FrontOffset, so the wall offset set by DefaultLayoutOptions is stored
			// under the Front key.
			get => FrontOffset;
			set => FrontOffset = value;
		}
		/// <summary>
		/// SideOffset Getter-Setter for the Default Offset of the Structure
		/// </summary>
		public FxValue? DefaultOffset
		{
			// Stored under the Directions3d.All key as its own entry; GetActualOffset and the
			// per-side getters do not fall back to it.
			get => SideOffsets.GetValueOrNull(Directions3d.All); 
			set => SetOffset(Directions3d.All, value);
		}
		/// <summary>
		/// True only for the three connector corner variants; a null CornerType gives false.
		/// </summary>
		public bool HasConnectorCorner => CornerType == StructureCornerType.Connector ||
			CornerType == StructureCornerType.Connector2Side || CornerType == StructureCornerType.Connector3Side;

		/// <summary>
		/// Scalar values are copied first, then collections and child options are rebuilt, and
		/// base.MapFromEntity runs last so it sees the filled properties.
		/// </summary>
		public override void MapFromEntity(BayLayoutOptionsData entity)
		{
			Length = entity.length;
			Width = entity.width;
			Height = entity.height;
			NumLevels = entity.numLevels;
			NumBaysLong = entity.numBaysLong;
			NumBaysWide = entity.numBaysWide;
			BaseOffsetTarget = entity.baseOffsetTarget;
			TopOffsetTarget = entity.topOffsetTarget;
			FaceOffsetTarget = entity.faceOffsetTarget;
			BracketConfig = entity.bracketConfig;
			PlankedLevels = entity.plankedLevels;
			TopNetting = entity.topNetting;
			BottomNetting = entity.bottomNetting;
			CornerType = entity.cornerType;
			ConnectorType = entity.connectorType;
			SteppingHeight = entity.stepHeight;
			SteppingNumNodes = entity.stepNodes;			
			IndependentRuns = entity.independentRuns;
			ParentLayout = entity.parentLayout;
			LockedSides = entity.lockedSides;
			// Ladder and stair transforms are appended to the collections created in Initialize; a
			// null or empty entity list leaves them unchanged.
			if (entity.ladderLocations.IsNullOrEmpty() == false)
			{
				foreach (var transform in entity.ladderLocations)
				{
					LadderLocations.AddItem(Transform.CreateFrom(transform));
				}
			}
			if (entity.stairLocations.IsNullOrEmpty() == false)
			{
				foreach (var transform in entity.stairLocations)
				{
					StairLocations.AddItem(Transform.CreateFrom(transform));
				}
			}
			// Always replaced with a new dictionary, empty when the entity has none. Copying
			// entity.sideOffsets keeps later SetOffset calls from changing the entity's own
			// dictionary.
			SideOffsets = new Dictionary<Directions3d, FxValue>();
			if (entity.sideOffsets.IsNullOrEmpty() == false)
			{
				SideOffsets = new Dictionary<Directions3d, FxValue>(entity.sideOffsets);
			}
			// Each child option comes from its type's CreateFrom, so whatever that returns for a
			// missing entity field becomes the property value.
			SideOptions = SideOptions.CreateFrom(entity.sideOptions);
			RunnerOptions = HorizontalOptions.CreateFrom(entity.runnerOptions);
			BearerOptions = HorizontalOptions.CreateFrom(entity.bearerOptions);
			BracketOptions = HorizontalOptions.CreateFrom(entity.bracketOptions);
			InnerConnector = HorizontalOptions.CreateFrom(entity.innerConnector);
			OuterConnector = HorizontalOptions.CreateFrom(entity.outerConnector);
			TopLevelOptions = BayLevelOptions.CreateFrom(entity.topLevelOptions);
			BaseLevelOptions = BayLevelOptions.CreateFrom(entity.baseLevelOptions);
			TopSupportBracing = BracingOptions.CreateFrom(entity.topSupportBraceOptions);
			BaseSupportBracing = BracingOptions.CreateFrom(entity.baseSupportBraceOptions);			
			// Cleared before refilling so that mapping the same model again does not add the
			// levels a second time.
			LayoutLevels.Clear();
			if (entity.layoutLevels.IsNullOrEmpty() == false)
			{
				foreach (var level in entity.layoutLevels)
				{
					LayoutLevels.AddItem(BayLevelOptions.CreateFrom(level));
				}
			}
			// Ledgers along and across are cleared and rebuilt the same way as the layout levels.
			HorizontalsAlong.Clear();
			if (entity.ledgersAlong.IsNullOrEmpty() == false)
			{
				foreach (var ledger in entity.ledgersAlong)
				{
					HorizontalsAlong.AddItem(HorizontalOptions.CreateFrom(ledger));
				}
			}
			HorizontalsAcross.Clear();
			if (entity.ledgersAcross.IsNullOrEmpty() == false)
			{
				foreach (var ledger in entity.ledgersAcross)
				{
					HorizontalsAcross.AddItem(HorizontalOptions.CreateFrom(ledger));
				}
			}
			BoundingPathAlong = BoundingPathOptions.CreateFrom(entity.boundingPathAlong);
			BoundingPathAcross = BoundingPathOptions.CreateFrom(entity.boundingPathAcross);
			// The Library prefix names the type and not the property of the same name.
			CircularLayoutOptions = Library.CircularLayoutOptions.CreateFrom(entity.circularOptions);
			BoilerOptions = Library.BoilerOptions.CreateFrom(entity.boilerOptions);
			SideFeatureSettings = Library.SideFeatureSettings.CreateFrom(entity.featureSides);
			base.MapFromEntity(entity);
		}

		/// <summary>
		/// The base mapping runs first, and then each property is written into Entity; child
		/// options are mapped recursively with MapAndGetEntity, and a null child stays null.
		/// </summary>
		public override void MapToEntity()
		{
			base.MapToEntity();
			Entity.length = GetProperty(() => Length);
			Entity.width = GetProperty(() => Width);
			Entity.height = GetProperty(() => Height);
			Entity.numLevels = GetProperty(() => NumLevels);
			Entity.numBaysLong = GetProperty(() => NumBaysLong);
			Entity.numBaysWide = GetProperty(() => NumBaysWide);
			Entity.parentLayout = GetProperty(() => ParentLayout);
			Entity.baseOffsetTarget = GetProperty(() => BaseOffsetTarget);
			Entity.topOffsetTarget = GetProperty(() => TopOffsetTarget);
			Entity.faceOffsetTarget = GetProperty(() => FaceOffsetTarget);
			Entity.bracketConfig = GetProperty(() => BracketConfig);
			Entity.plankedLevels = GetProperty(() => PlankedLevels);
			Entity.cornerType = GetProperty(() => CornerType);
			Entity.connectorType = GetProperty(() => ConnectorType);
			Entity.runnerOptions = GetProperty(() => RunnerOptions)?.MapAndGetEntity();
			Entity.bearerOptions = GetProperty(() => BearerOptions)?.MapAndGetEntity();
			Entity.bracketOptions = GetProperty(() => BracketOptions)?.MapAndGetEntity();
			Entity.innerConnector = GetProperty(() => InnerConnector)?.MapAndGetEntity();
			Entity.outerConnector = GetProperty(() => OuterConnector)?.MapAndGetEntity();
			Entity.topLevelOptions = GetProperty(() => TopLevelOptions)?.MapAndGetEntity();
			Entity.baseLevelOptions = GetProperty(() => BaseLevelOptions)?.MapAndGetEntity();
			Entity.topNetting = GetProperty(() => TopNetting);
			Entity.bottomNetting = GetProperty(() => BottomNetting);
			Entity.stepHeight = GetProperty(() => SteppingHeight);
			Entity.stepNodes = GetProperty(() => SteppingNumNodes);
			Entity.independentRuns = GetProperty(() => IndependentRuns);
			Entity.lockedSides = GetProperty(() => LockedSides);
			Entity.featureSides = GetProperty(() => SideFeatureSettings)?.MapAndGetEntity();
			// An empty transform collection is stored as null, not as an empty list, so
			// MapFromEntity's IsNullOrEmpty check treats both the same on reload.
			if (LadderLocations.IsNullOrEmpty())
			{
				Entity.ladderLocations = null;
			}
			else
			{
				Entity.ladderLocations = LadderLocations.Items.Select(x => x.MapAndGetEntity()).ToList();
			}
			if (StairLocations.IsNullOrEmpty())
			{
				Entity.stairLocations = null;
			}
			else
			{
				Entity.stairLocations = StairLocations.Items.Select(x => x.MapAndGetEntity()).ToList();
			}
			// A non-empty dictionary is copied, so the entity and this model never share one
			// SideOffsets instance.
			if (GetProperty(() => SideOffsets).IsNullOrEmpty())
			{
				Entity.sideOffsets = null;
			}
			else
			{
				Entity.sideOffsets = new Dictionary<Directions3d, FxValue>(SideOffsets);
			}
			// Levels and ledgers follow the same rule: null in the entity when empty, otherwise a
			// list of mapped child entities in collection order.
			if (GetProperty(() => LayoutLevels).IsNullOrEmpty())
			{
				Entity.layoutLevels = null;
			}
			else
			{
				Entity.layoutLevels = LayoutLevels.Items.Select(x => x.MapAndGetEntity()).ToList();
			}
			if (GetProperty(() => HorizontalsAlong).IsNullOrEmpty())
			{
				Entity.ledgersAlong = null;
			}
			else
			{
				Entity.ledgersAlong = HorizontalsAlong.Items.Select(x => x.MapAndGetEntity()).ToList();
			}
			if (GetProperty(() => HorizontalsAcross).IsNullOrEmpty())
			{
				Entity.ledgersAcross = null;
			}
			else
			{
				Entity.ledgersAcross = HorizontalsAcross.Items.Select(x => x.MapAndGetEntity()).ToList();
			}
			Entity.boundingPathAlong = GetProperty(() => BoundingPathAlong)?.MapAndGetEntity();
			Entity.boundingPathAcross = GetProperty(() => BoundingPathAcross)?.MapAndGetEntity();
			Entity.circularOptions = GetProperty(() => CircularLayoutOptions)?.MapAndGetEntity();
			Entity.boilerOptions = GetProperty(() => BoilerOptions)?.MapAndGetEntity();
			Entity.sideOptions = GetProperty(() => SideOptions)?.MapAndGetEntity();
			Entity.topSupportBraceOptions = GetProperty(() => TopSupportBracing)?.MapAndGetEntity();
			Entity.baseSupportBraceOptions = GetProperty(() => BaseSupportBracing)?.MapAndGetEntity();
		}

		/// <summary>
		/// Initializes all settings as empty except for those that should be inherited
		/// </summary>
		public void InheritFrom(BayLayoutOptions other)
		{
			if (other == null)
			{
				return;
			}
			Length ??= other.Length;
			Width ??= other.Width;
			Height ??= other.Height;
			NumLevels ??= other.NumLevels;
			NumBaysLong ??= other.NumBaysLong;
			NumBaysWide ??= other.NumBaysWide;
			BaseOffsetTarget ??= other.BaseOffsetTarget;
			TopOffsetTarget ??= other.TopOffsetTarget;
			FaceOffsetTarget ??= other.FaceOffsetTarget;
			BracketConfig ??= other.BracketConfig;
			PlankedLevels ??= other.PlankedLevels;
			TopNetting ??= other.TopNetting;
			BottomNetting ??= other.BottomNetting;
			CornerType ??= other.CornerType;
			ConnectorType ??= other.ConnectorType;
			SteppingHeight ??= other.SteppingHeight;
			SteppingNumNodes ??= other.SteppingNumNodes;
			IndependentRuns ??= other.IndependentRuns;
			LockedSides ??= other.LockedSides;
			// A child is inherited only when the source has it; the Get* call creates this side's
			// child on demand, so the inheritance recurses into it.
			if (other.SideOptions != null)
				GetSideOptions().InheritFrom(other.SideOptions);
			if (other.RunnerOptions != null)
				GetRunnerOptions().InheritFrom(other.RunnerOptions);
			if (other.BearerOptions != null)
				GetBearerOptions().InheritFrom(other.BearerOptions);
			if (other.BracketOptions != null)
				GetBracketOptions().InheritFrom(other.BracketOptions);
			if (other.InnerConnector !=  null)
				GetInnerConnectorOptions().InheritFrom(other.InnerConnector);
			if (other.OuterConnector != null)
				GetOuterConnectorOptions().InheritFrom(other.OuterConnector);
			if (other.TopLevelOptions != null)
				GetTopLevelOptions().InheritFrom(other.TopLevelOptions);
			if (other.BaseLevelOptions != null)
				GetBaseLevelOptions().InheritFrom(other.BaseLevelOptions);
		}

		/// <summary>
		/// Returns the existing runner options or assigns a new empty one and returns it, so edits
		/// through the result are kept on this instance. The other Get* helpers work the same way
		/// for their property.
		/// </summary>
		public HorizontalOptions GetRunnerOptions()
		{
			return GetProperty(() => RunnerOptions) ?? (RunnerOptions = new HorizontalOptions());
		}

		public HorizontalOptions GetBearerOptions()
		{
			return GetProperty(() => BearerOptions) ?? (BearerOptions = new HorizontalOptions());
		}

		public HorizontalOptions GetBracketOptions()
		{
			return GetProperty(() => BracketOptions) ?? (BracketOptions = new HorizontalOptions());
		}

		public HorizontalOptions GetOuterConnectorOptions()
		{
			return GetProperty(() => OuterConnector) ?? (OuterConnector = new HorizontalOptions());
		}

		public HorizontalOptions GetInnerConnectorOptions()
		{
			return GetProperty(() => InnerConnector) ?? (InnerConnector = new HorizontalOptions());
		}

		public CircularLayoutOptions GetCircularLayoutOptions()
		{
			return GetProperty(() => CircularLayoutOptions) ?? (CircularLayoutOptions = new CircularLayoutOptions());
		}

		public BoilerOptions GetBoilerOptions()
		{
			return GetProperty(() => BoilerOptions) ?? (BoilerOptions = new BoilerOptions());
		}

		public SideFeatureSettings GetLayoutFeatureSides()
		{
			return GetProperty(() => SideFeatureSettings) ?? (SideFeatureSettings = new SideFeatureSettings());
		}
		
		public SideOptions GetSideOptions()
		{
			return GetProperty(() => SideOptions) ?? (SideOptions = new SideOptions());
		}

		public BayLevelOptions GetTopLevelOptions()
		{
			return GetProperty(() => TopLevelOptions) ?? (TopLevelOptions = new BayLevelOptions());
		}

		public BayLevelOptions GetBaseLevelOptions()
		{
			return GetProperty(() => BaseLevelOptions) ?? (BaseLevelOptions = new BayLevelOptions());
		}

		/// <summary>
		/// Links only the side options to the parent's side options; other children get no parent
		/// link here, and nothing happens without ParentOptions.
		/// </summary>
		public override void SetChildParentOptions()
		{
			if (ParentOptions == null)
			{
				return;
			}
			GetProperty(() => SideOptions)?.SetParentOptions(ParentOptions.SideOptions);
		}

		/// <summary>
		/// Fills runner, bearer and bracket sizes and material types from SettingsManager, and the
		/// wall and top offsets from AppSettings; the two offset setters write into SideOffsets
		/// through SetOffset.
		/// </summary>
		public static BayLayoutOptions DefaultLayoutOptions(SystemTypes? sysType = null)
		{
			var options = new BayLayoutOptions()
			{
				RunnerOptions = new HorizontalOptions()
				{
					BaySize = SettingsManager.RunnerSize,
					MaterialType = SettingsManager.RunnerType
				},
				BearerOptions = new HorizontalOptions()
				{
					BaySize = SettingsManager.BearerSize,
					MaterialType = SettingsManager.BearerType
				},
				BracketOptions = new HorizontalOptions()
				{
					BaySize = SettingsManager.BracketSize,
					MaterialType = SettingsManager.BracketMaterialType
				},
				WallOffset = AppSettings.Default.WallOffset,
				TopOffset = AppSettings.Default.ScaffoldTopOffset
			};
			return options;
        }

		public static BayLayoutOptions DefaultStairTowerOptions(SystemTypes? sysType = null)
		{
			// A null system type falls back to the active model's system type before the default
			// layout is built.
			return DefaultLayoutOptions(sysType ?? DbContextManager.Default.ActiveModel.SystemType);
        }

		public static BayLayoutOptions DefaultWallScaffoldLayoutOptions(SystemTypes? sysType = null)
		{
			// The fallback is resolved first, so the Cuplok check below compares a concrete system
			// type.
			sysType ??= DbContextManager.Default.ActiveModel.SystemType;
			var options = DefaultLayoutOptions(sysType.Value);
			// Cuplok always gets the plain Corner type; every other system uses the wall scaffold
			// corner type from the app settings.
			options.CornerType = sysType == SystemTypes.Cuplok ? StructureCornerType.Corner : AppSettings.Default.WallScaffoldCornerType;
			return options;
		}

		public static BayLayoutOptions DefaultCircularScaffoldLayoutOptions(SystemTypes? sysType = null)
		{
			var options = DefaultLayoutOptions(sysType ?? DbContextManager.Default.ActiveModel.SystemType);
			// The result is discarded; the call makes sure SideOptions exists on the new options
			// and calls GetBracingOptions on it.
			var _ = options.GetSideOptions().GetBracingOptions();
			// The casts reuse the bit values of the layout side enums as FeatureSides: vertical
			// braces go on all layout sides and guardrails on the left side only.
			options.SideFeatureSettings = new SideFeatureSettings()
			{
				VerticalBraceSides = (FeatureSides)TransformLayout.AllLayoutSides,
				GuardrailSides = (FeatureSides)LayoutSides.Left
			};
			options.CircularLayoutOptions = new CircularLayoutOptions()
			{
				LayoutType = sysType == SystemTypes.Cuplok ? CircularLayoutType.ConnectionAngle : CircularLayoutType.Standard,
				CheckConnectionAngles = true
			};
			return options;
		}

		public static BayLayoutOptions DefaultBoilerScaffoldLayoutOptions(SystemTypes? sysType = null)
		{
			var options = DefaultLayoutOptions(sysType ?? DbContextManager.Default.ActiveModel.SystemType);
			var _ = options.GetSideOptions().GetBracingOptions();
			options.SideFeatureSettings = new SideFeatureSettings()
			{
				GuardrailSides = (FeatureSides)LayoutSides.None
			};
			options.BoilerOptions = new BoilerOptions();
			return options;
		}

		/// <summary>
		/// Returns the LedgerLong if present, otherwise returns the user input result.
		/// </summary>
		public FxValue? GetActualLength()
		{
			// With no horizontals along, the entered Length is returned unchanged, and it may be
			// null.
			if (HorizontalsAlong.IsNullOrEmpty())
			{
				return Length;
			}
			// Each BaySize is resolved with 0 as its fallback, so a ledger without a size adds
			// nothing. For example, bays of 2.5, 2.5 and 1.8 give 6.8, and Length is ignored.
			return HorizontalsAlong.Items.Sum(x => x.BaySize.Result(0))
				.ToFxDistance();
		}

		/// <summary>
		/// Returns the sum of the horizontals across if present, otherwise returns the user input result.
		/// </summary>
		public FxValue? GetActualWidth()
		{
			if (HorizontalsAcross.IsNullOrEmpty())
			{
				return Width;
			}
			// Same as GetActualLength but over the horizontals across; for example, bays of 1.0
			// and 0.7 give 1.7 whatever Width says.
			return HorizontalsAcross.Items.Sum(x => x.BaySize.Result(0))
				.ToFxDistance();
		}


		/// <summary>
		/// Null removes the side's entry and a value overwrites it. The dictionary is changed in
		/// place and not through the SideOffsets setter, so the change is raised by hand.
		/// </summary>
		public void SetOffset(Directions3d side, FxValue? value)
		{
			if (value == null)
			{
				SideOffsets.Remove(side);
			}
			else
			{
				SideOffsets[side] = value.Value;
			}
			RaisePropertiesChanged(nameof(SideOffsets));
		}

		/// <summary>
		/// Returns only the stored value for that exact key; there is no fallback to the
		/// Directions3d.All entry.
		/// </summary>
		public FxValue? GetOffset(Directions3d side)
		{
			return SideOffsets.GetValueOrNull(side);
		}

		/// <summary>
		/// Top, Base and other sides return the stored offset. Left and Right are adjusted only
		/// when both Length and the horizontals along exist, and Front and Back only when both
		/// Width and the horizontals across exist.
		/// </summary>
		public FxValue? GetActualOffset(Directions3d side)
		{
			var locked = LockedSides.GetValueOrDefault();
			if (side == Directions3d.Left || side == Directions3d.Right)
			{
				if (Length == null || HorizontalsAlong.IsNullOrEmpty())
				{
					return GetOffset(side);
				}
				var leftOffset = GetOffset(Directions3d.Left).Result(0);
				var rightOffset = GetOffset(Directions3d.Right).Result(0);
				// The extra is the space left after the ledgers and both stored offsets. For
				// example, Length 10 with ledgers summing to 8 and offsets of 0.5 left and 0.3
				// right gives an extra of 10 - 8 - 0.8 = 1.2.
				var extra = Length.Result(0) - GetActualLength().Result(0);
				extra -= (leftOffset + rightOffset);
				// A locked left side keeps its offset and the right side takes all the extra; in
				// the example the right offset becomes 1.5. The left lock is checked first, so it
				// wins when both sides are locked.
				if (locked.HasFlag(Directions3d.Left))
				{
					rightOffset += extra;
				}
				else if (locked.HasFlag(Directions3d.Right))
				{
					leftOffset += extra;
				}
				else
				{
					// With neither side locked the extra is split evenly; in the example left
					// becomes 1.1 and right 0.9. A negative extra shrinks both offsets.
					leftOffset += extra / 2;
					rightOffset += extra / 2;
				}
				return (side == Directions3d.Left ? leftOffset : rightOffset).ToFxDistance();
			}
			else if (side == Directions3d.Front || side == Directions3d.Back)
			{
				if (Width == null || HorizontalsAcross.IsNullOrEmpty())
				{
					return GetOffset(side);
				}
				var frontOffset = GetOffset(Directions3d.Front).Result(0);
				var backOffset = GetOffset(Directions3d.Back).Result(0);
				// Front and Back repeat the same calculation with Width and the horizontals
				// across. A locked Front sends the extra to Back, and a locked Back sends it to
				// Front.
				var extra = Width.Result(0) - GetActualWidth().Result(0);
				extra -= frontOffset + backOffset;
				if (locked.HasFlag(Directions3d.Front))
				{
					backOffset += extra;
				}
				else if (locked.HasFlag(Directions3d.Back))
				{
					frontOffset += extra;
				}
				else
				{
					frontOffset += extra / 2;
					backOffset += extra / 2;
				}
				return (side == Directions3d.Front ? frontOffset : backOffset).ToFxDistance();
			}
			return GetOffset(side);
		}
	}		
}
