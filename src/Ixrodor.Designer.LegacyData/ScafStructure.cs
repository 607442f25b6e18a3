/*
 * Defines a serializable scaffold structure whose settings exist in two forms: many nullable
 * legacy fields prefixed "db", and a lazily built StructureOptions object. The Options getter
 * loads that object once. For a model whose stored options lack a class marker, it first copies
 * the legacy fields into the object through TransferLegacyData and stores it again. Nearly every
 * public setting is read through a fallback chain: the structure's own options value, then the
 * legacy field, then the parent structure, then the model, then Settings.Default. Setters write
 * only into the options object, usually creating the sub-options they need on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.LegacyData;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Ixrodor.Designer.LegacyData
{
	/// <summary>
	/// The KnownType list names the subclasses that the DataContract serializer must recognise when
	/// a ScafStructure-typed member actually holds one of them.
	/// </summary>
	[DataContract]
	[KnownType(typeof(ScafStairTower))]
	[KnownType(typeof(ScafRectangular))]
	[KnownType(typeof(ScafRound))]
	[KnownType(typeof(ScafBoiler))]
	public class ScafStructure : ScafElement, IEntityWithSideOptions<StructureOptions>
	{
		/// <summary>
		/// Cached options object built on first read of Options. A null here means "not loaded
		/// yet", not "no options"; the copy constructor and the Options setter both rely on that.
		/// </summary>
		protected StructureOptions _Options;

		/// <summary>
		/// Places the start and end offsets symmetrically about the origin along x at the same y.
		/// With halfLength 308, start is (-308, -308, 0) and end is (308, -308, 0), so the two
		/// points are 616 apart along x.
		/// </summary>
		public ScafStructure()
		{
			double halfLength = 308;
			StartOffset = new ScafPoint(-halfLength, -halfLength, 0);
			EndOffset = new ScafPoint(halfLength, -halfLength, 0);
		}
		/// <summary>
		/// Copies another structure field by field. The options travel as the stored dbScafOptions
		/// data rather than as the object, so each copy rebuilds its own StructureOptions on first
		/// access.
		/// </summary>
		public ScafStructure(ScafStructure other)
			: base(other)
		{
			other.SaveOptions(); //will update dbScafOptions when this structure hasn't been converted yet
			dbScafOptions = other.dbScafOptions;
			// Clearing the cache forces the Options getter to build a separate options object for
			// this copy from dbScafOptions, so later edits through one structure's setters do not
			// change the other's.
			_Options = null;
			Length = other.Length;
			Width = other.Width;
			Height = other.Height;
			dbOffset = other.dbOffset;
			dbTopLevelDist = other.dbTopLevelDist;
			dbBottomDist = other.dbBottomDist;
			dbLimitLegTops = other.dbLimitLegTops;
			StartOffset = other.StartOffset;
			EndOffset = other.EndOffset;
			dbNumLevelNodes = other.dbNumLevelNodes;
			dbNumUsableDecks = other.dbNumUsableDecks;
			dbUnitLiveLoad = other.dbUnitLiveLoad;
			dbRunnerSize = other.dbRunnerSize;
			dbBearerSize = other.dbBearerSize;
			dbBracketSize = other.dbBracketSize;
			dbBracketConfig = other.dbBracketConfig;
			dbInsideConnectorSize = other.dbInsideConnectorSize;
			dbOutsideConnectorSize = other.dbOutsideConnectorSize;
			dbCornerType = other.dbCornerType;
			dbEndCornerType = other.dbEndCornerType;
			dbSetStartCornerType = other.dbSetStartCornerType;
			dbSetEndCornerType = other.dbSetEndCornerType;
			dbPlacement = other.dbPlacement;
			dbBuildingSides = other.dbBuildingSides;
			dbNumLevelNodes = other.dbNumLevelNodes;
			dbStrNumSillBoards = other.dbStrNumSillBoards;
			dbStrJackType = other.dbStrJackType;
			dbStrHeaderType = other.dbStrHeaderType;
			dbPlankType = other.dbPlankType;
			dbPlankStartLevel = other.dbPlankStartLevel;
			dbPlankDirection = other.dbPlankDirection;
			dbPlankedLevelsConfig = other.dbPlankedLevelsConfig;
			dbPlankDirection = other.dbPlankDirection;
			dbGuardrailType = other.dbGuardrailType;
			dbToeboardType = other.dbToeboardType;
			dbGuardrailSides = other.dbGuardrailSides;
			dbToeboardSides = other.dbToeboardSides;
			dbVerticalBraceSides = other.dbVerticalBraceSides;
			dbVerticalBraceSpacing = other.dbVerticalBraceSpacing;
			dbVerticalBraceDirection = other.dbVerticalBraceDirection;
			dbVerticalBraceAtEnd = other.dbVerticalBraceAtEnd;
			dbTransverseBraceSpacing = other.dbTransverseBraceSpacing;
			dbTransverseBraceDirection = other.dbTransverseBraceDirection;
			dbTransverseBraceAtEnd = other.dbTransverseBraceAtEnd;
			dbVerticalBraceInside = other.dbVerticalBraceInside;
			dbHorizontalBraceDirection = other.dbHorizontalBraceDirection;
			dbHorizontalBraceConfig = other.dbHorizontalBraceConfig;
			dbTieType = other.dbTieType;
			dbTieHorizontalSpacing = other.dbTieHorizontalSpacing;
			dbTieVerticalSpacing = other.dbTieVerticalSpacing;
			dbTieWindowSize = other.dbTieWindowSize;
			dbTieStartLevel = other.dbTieStartLevel;
			dbTieSides = other.dbTieSides;
			dbNettingSides = other.dbNettingSides;
			AnyNodeLevels = other.AnyNodeLevels;
		}

		#region XML variables
		/// <summary>
		/// Length, Width and Height are the legacy input sizes. ScafLength, ScafWidth and
		/// ScafHeight consult them only when the options hold no value.
		/// </summary>
		[DataMember]
		public double? Length { get; set; }
		[DataMember]
		public double? Width { get; set; }
		[DataMember]
		public double? Height { get; set; }

		[DataMember]
		public double? dbOffset { get; set; }

		[DataMember]
		public ScafPoint StartOffset { get; set; }
		[DataMember]
		public ScafPoint EndOffset { get; set; }
		[DataMember]
		public double? dbTopLevelDist { get; set; }
		[DataMember]
		public double? dbBottomDist { get; set; }
		[DataMember]
		public bool? dbLimitLegTops { get; set; }
		[DataMember]
		public bool IsRound { get; set; }
		[DataMember]
		public int? dbPlacement { get; set; }
		[DataMember]
		public int? dbCornerType { get; set; }
		[DataMember]
		public int? dbEndCornerType { get; set; }
		[DataMember]
		public int? dbSetStartCornerType { get; set; }
		[DataMember]
		public int? dbSetEndCornerType { get; set; }
		[DataMember]
		public int? dbBuildingSides { get; set; }
		[DataMember]
		public double? dbRunnerSize { get; set; }
		[DataMember]
		public double? dbBearerSize { get; set; }
		[DataMember]
		public double? dbBracketSize { get; set; }
		[DataMember]
		public int? dbStrNumSillBoards { get; set; }
		[DataMember]
		public int? dbStrJackType { get; set; }
		[DataMember]
		public int? dbStrHeaderType { get; set; }
		[DataMember]
		public int? dbBracketSides { get; set; }
		[DataMember]
		public int? dbBracketConfig { get; set; }
		[DataMember]
		public double? dbInsideConnectorSize { get; set; }
		[DataMember]
		public double? dbOutsideConnectorSize { get; set; }
		[DataMember]
		public int? dbNumUsableDecks { get; set; }
		[DataMember]
		public double? dbUnitLiveLoad { get; set; }
		[DataMember]
		public int? dbNumLevelNodes { get; set; }
		[DataMember]
		public bool AnyNodeLevels { get; set; }

		[DataMember]
		public bool HasStartCornerBay { get; set; }
		[DataMember]
		public bool HasEndCornerBay { get; set; }

		[DataMember]
		public int? dbVerticalBraceSides { get; set; }
		[DataMember]
		public int? dbVerticalBraceSpacing { get; set; }
		[DataMember]
		public bool? dbVerticalBraceAtEnd { get; set; }
		[DataMember]
		public int? dbVerticalBraceDirection { get; set; }
		[DataMember]
		public int? dbTransverseBraceSpacing { get; set; }
		[DataMember]
		public bool? dbTransverseBraceAtEnd { get; set; }
		[DataMember]
		public int? dbTransverseBraceDirection { get; set; }
		[DataMember]
		public bool? dbVerticalBraceInside { get; set; }

		[DataMember]
		public int? dbHorizontalBraceDirection { get; set; }
		[DataMember]
		public int? dbHorizontalBraceConfig { get; set; }
		[DataMember]
		public int? dbPlankStartLevel { get; set; }
		[DataMember]
		public int? dbPlankedLevelsConfig { get; set; }

		[DataMember]
		public int? dbPlankType { get; set; }
		[DataMember]
		public int? dbPlankDirection { get; set; }
		[DataMember]
		public int? dbGuardrailType { get; set; }
		[DataMember]
		public int? dbGuardrailSides { get; set; }
		[DataMember]
		public int? dbToeboardSides { get; set; }
		[DataMember]
		public int? dbToeboardType { get; set; }

		[DataMember]
		public int? dbNettingSides { get; set; }

		[DataMember]
		public int? dbTieSides { get; set; }
		[DataMember]
		public int? dbTieType { get; set; }
		[DataMember]
		public int? dbTieStartLevel { get; set; }
		[DataMember]
		public int? dbTieHorizontalSpacing { get; set; }
		[DataMember]
		public int? dbTieVerticalSpacing { get; set; }
		[DataMember]
		public double? dbTieWindowSize { get; set; }
		/// <summary>
		/// JSON text for boiler settings. It is deserialized into Options.BoilerOptions when the
		/// options are first loaded on either path. The negative JsonProperty order places it ahead
		/// of the default-ordered members when Newtonsoft.Json writes this type.
		/// </summary>
		[DataMember]
		[JsonPropertyAttribute(Order = -4)]
		public string dbBoilerOptions { get; set; }
		#endregion
		#region calculated properties
		/// <summary>
		/// Lazily filtered view of the child elements that are bays. Because it is evaluated on
		/// enumeration, it reflects children added after the property was read.
		/// </summary>
		[XmlIgnore]
		public virtual IEnumerable<ScafBay> MemberBays
		{
			get
			{
				// An empty list is also replaced, not only a null one. After any call
				// ChildElements is non-null, so the OfType call cannot fail on null.
				if (ChildElements.IsNullOrEmpty())
					ChildElements = new List<ScafElement>();
				return ChildElements.OfType<ScafBay>();
			}
		}

		[XmlIgnore]
		public virtual IEnumerable<ScafBay> OrderedMemberBays
		{
			get
			{
				// OrderBy is stable, so bays that share an Index keep their order from
				// ChildElements.
				return (this.MemberBays.OrderBy(x => x.Index));
			}
		}

		[XmlIgnore]
		public IEnumerable<ScafVertical> MemberVerticals
		{
			get
			{
				if (ChildElements.IsNullOrEmpty())
					ChildElements = new List<ScafElement>();
				return ChildElements.OfType<ScafVertical>();
			}
		}

		[XmlIgnore]
		public IEnumerable<ScafStructure> MemberStructures
		{
			get
			{
				if (ChildElements.IsNullOrEmpty())
					ChildElements = new List<ScafElement>();
				return ChildElements.OfType<ScafStructure>();
			}
		}

		/// <summary>
		/// Enum.HasFlag needs every bit of side to be set on the bay's ParentSide, so a combined
		/// side such as Left|Upper matches only bays flagged with both. Passing (eSide)0 matches
		/// every bay, because HasFlag of zero is always true.
		/// </summary>
		public virtual IEnumerable<ScafBay> GetBaysBySide(eSide side)
		{
			return this.MemberBays.Where(x => x.ParentSide.HasFlag(side));
		}

		/// <summary>
		/// Returns the first bay whose ParentAlignment equals the argument, or null when no bay has
		/// that alignment.
		/// </summary>
		public virtual ScafBay GetMemberBayAt(eContentAlignment alignment)
		{
			return MemberBays.FirstOrDefault(x => x.ParentAlignment == alignment);
		}

		/// <summary>
		/// Lazy accessor that also performs a one-time migration. _Options is assigned before the
		/// migration runs, so the many properties read during TransferLegacyData get the half-built
		/// object back instead of re-entering this branch.
		/// </summary>
		public virtual StructureOptions Options
		{
			get
			{
				if (_Options == null)
				{
					_Options = this.GetOptions<StructureOptions>(null);
					if (_Options != null)
					{
						// The legacy path runs in two cases. The first is when stored options
						// exist but carry no ClassType marker. The second is when nothing is
						// stored and the runtime type is neither ScafStructure nor a direct
						// subclass of it. Otherwise the stored options are taken as already
						// current.
						if (!dbScafOptions.IsNullOrEmpty() && !dbScafOptions.HasString("ClassType", true, true) ||
							dbScafOptions.IsNullOrEmpty() && GetType().Name != nameof(ScafStructure) && GetType().BaseType?.Name != nameof(ScafStructure))//some older models already have dbScafOptions... so this isparser catching them
						{
							TransferLegacyData();
						}
						else //new code to update sidebracket, deckend and other constrints by the properties in the scafptions class
						{
							// On the current-format path, the options object only refreshes its
							// side settings from this structure and picks up the boiler JSON. No
							// legacy field is copied.
							_Options.GetSideSetting(this);
							if (!dbBoilerOptions.IsNullOrEmpty())
							{
								_Options.BoilerOptions = dbBoilerOptions.JsonDeserialize<BoilerOptions>();
							}
						}
						// When nothing was stored, the freshly built options are saved at once, so
						// the next load takes the non-legacy path.
						if (dbScafOptions.IsNullOrEmpty())
							SaveOptions(_Options);
					}
				}
				return _Options;
			}
			set
			{
				// Assigning null clears both the cache and dbScafOptions. The next read of Options
				// then starts again from nothing instead of from old stored data.
				_Options = value;
				if (_Options != null)
				{
					this.SaveOptions(_Options);
				}
				else dbScafOptions = null;
			}
		}

		/// <summary>
		/// Typed wrapper over the generic SaveOptions&lt;StructureOptions&gt; extension, which
		/// serializes the given options for this element.
		/// </summary>
		public void SaveOptions(StructureOptions options)
		{
			this.SaveOptions<StructureOptions>(options);
		}

		/// <summary>
		/// Saves whatever is cached, which may be null when Options has not been read yet. The copy
		/// constructor calls this on the source before copying dbScafOptions.
		/// </summary>
		public void SaveOptions()
		{
			this.SaveOptions(_Options);
		}

		public override List<eScafUnitType> ExcludedScafUnits
		{
			get
			{
				// When Options is null, a new empty list is returned. Adding to that list is not
				// stored anywhere; only assigning through the setter persists.
				return Options?.ExcludedScafUnits ?? new List<eScafUnitType>();
			}
			set
			{
				Options.ExcludedScafUnits = value;
			}
		}

		#region Properties that value defaults from elsewhere
		/// <summary>
		/// On the first read after loading, a legacy dbPosition JSON string is moved into
		/// Options.Transform. dbPosition is cleared even if deserialization gave null, so the
		/// conversion is tried at most once and Options.Transform is then the only source.
		/// </summary>
		public override TransformOptions Transform
		{
			get
			{
				if (!dbPosition.IsNullOrEmpty()) //convert 'dbPosition' strings to TransformOptions
				{
					var tmp = dbPosition.JsonDeserialize<TransformOptions>();
					if (tmp != null)
					{
						Options.Transform = tmp;
					}
					dbPosition = null;
				}
				return Options.Transform;
			}
			set
			{
				Options.Transform = value;
			}
		}
		public override double NodeSpacing //endsize
		{
			// Fallback chain: vertical options, then parent structure, then model, then the base
			// element value. Unlike most properties here, it has no legacy db field and no
			// Settings.Default step.
			get { return Options?.VerticalOptions?.NodeSpacing ?? ParentStructure?.NodeSpacing ?? Model?.NodeSpacing ?? base.NodeSpacing; }
			set { Options.VerticalOptions.NodeSpacing = value; }
		}

		//make sure no lengths, widths or height default to 0 
		public double? ScafLength
		{
			// User input from the options wins over the legacy Length, which wins over the
			// configured default, so the result is not null while that default is set.
			get { return Options.ScafInputLength ?? Length ?? Settings.Default.ScafLength; }
		}

		public double? ScafWidth
		{
			get { return Options.ScafInputWidth ?? Width ?? Settings.Default.ScafWidth; }
		}

		public double? ScafHeight
		{
			// Reading goes through GetLayoutOptions, so the first read creates and attaches an
			// empty LayoutOptions as a side effect, unlike TopLevelDist, which reads with a null
			// check.
			get { return GetLayoutOptions().Height ?? Height ?? Settings.Default.ScafHeight; }
			set { Options.LayoutOptions.Height = value; }
		}

		public double Offset
		{
			// Example: with no side offset in options and dbOffset null, a child structure takes
			// its parent's Offset. A top-level structure takes the model's SideOffset, and only
			// then the configured default.
			get { return Options.SideOffset ?? dbOffset ?? ParentStructure?.Offset ?? Model?.SideOffset ?? Settings.Default.ScafStructureOffset; }
			set { Options.SideOffset = value; }
		}

		public double TopLevelDist
		{
			get { return Options.LayoutOptions?.TopOffset ?? dbTopLevelDist ?? ParentStructure?.TopLevelDist ?? Settings.Default.WallScafTopLevelDist; }
			set { GetLayoutOptions().TopOffset = value; }
		}
		/// <summary>
		/// A TopOffsetElementType stored in the layout options wins: the result is true only for
		/// Legs. The legacy flag is used only when no type is stored, and the default is false.
		/// </summary>
		public bool LimitLegTops
		{
			get
			{
				if (Options.LayoutOptions?.TopOffsetElementType != null)
				{
					return (Options.LayoutOptions.TopOffsetElementType == eOffsetElementType.Legs);
				}
				else if (dbLimitLegTops.HasValue)
					return dbLimitLegTops ?? false;
				else return false;
			}
			// true is stored as Legs and false as Top, so after any assignment the getter reads
			// back the same value from the layout options.
			set { GetLayoutOptions().TopOffsetElementType = (value ? eOffsetElementType.Legs : eOffsetElementType.Top); }
		}
		public eOffsetElementType? WallOffsetElementType
		{
			// Defaults to Legs when the options or layout options are missing; reading never
			// creates them.
			get { return Options?.LayoutOptions?.WallOffsetElementType ?? eOffsetElementType.Legs; }
			set { Options.LayoutOptions.WallOffsetElementType = value; }
		}
		public ePlacement Placement
		{
			// The legacy int is cast to the enum before joining the chain, and the final fallback
			// is Right_Out.
			get { return Options.Placement ?? (ePlacement?)dbPlacement ?? ParentStructure?.Placement ?? ePlacement.Right_Out; }
			set { Options.Placement = value; }
		}
		public eCornerType StartCornerType
		{
			get
			{
				// Resolution order: StartConnectorType from options, then the legacy dbCornerType,
				// then the parent's StartCornerType, and finally SetStartCornerType. So a
				// structure with no parent and no stored values gets Options.CornerType or
				// Settings.Default.StartCornerType.
				return Options.StartConnectorType == null ? (dbCornerType == null ? ParentStructure?.StartCornerType ?? SetStartCornerType : (eCornerType)dbCornerType) : Options.StartConnectorType.Value;
			}
			set { Options.StartConnectorType = value; }
		}
		public eCornerType EndCornerType
		{
			get
			{
				// After options, legacy field and parent, the end follows the start unless the
				// start is Overlapping. Example: start resolves to Overlapping, so the end comes
				// from SetEndCornerType. Any other start type is reused as the end type.
				return Options.EndConnectorType == null ? (dbEndCornerType == null ? ParentStructure?.EndCornerType ?? (StartCornerType == eCornerType.Overlapping ? SetEndCornerType : StartCornerType) : (eCornerType)dbEndCornerType) : Options.EndConnectorType.Value;
			}
			set { Options.EndConnectorType = value; }
		}
		public eCornerType SetStartCornerType
		{
			get { return Options.CornerType ?? (eCornerType?)dbSetStartCornerType ?? Settings.Default.StartCornerType; }
			set { Options.CornerType = value; }
		}
		public eCornerType SetEndCornerType
		{
			// The setter writes the legacy dbSetEndCornerType rather than the options object, and
			// the getter reads that field first. Without it, the value is
			// Settings.Default.EndCornerType when SetStartCornerType is Overlapping, and
			// StartCornerType otherwise.
			get { return dbSetEndCornerType.HasValue ? (eCornerType)dbSetEndCornerType : (SetStartCornerType == eCornerType.Overlapping ? Settings.Default.EndCornerType : StartCornerType); }
			set { dbSetEndCornerType = (int)value; }
		}
		public virtual eSide BuildingSides
		{
			// Side features are resolved by the options' side settings, which receive the parent's
			// resolved sides as the inherited value, or no sides (0) for a top-level structure.
			get { return Options.SideSettings.GetFeatureSideValues(eSideFeature.Building, (ParentStructure == null ? (eSide)0 : ParentStructure.BuildingSides)); }
			set { Options.SideSettings.SetFeatureSideValues(eSideFeature.Building, value); }
		}

		public double RunnerSize //Top Runners
		{
			// Runner and bearer sizes use the same five-step chain: options, legacy field, parent,
			// model, then the configured default.
			get { return Options.RunnerSize ?? dbRunnerSize ?? ParentStructure?.RunnerSize ?? Model?.RunnerSize ?? Settings.Default.DefaultTBSize; }
			set { Options.RunnerSize = value; }
		}
		public double BearerSize //Bottom Runners
		{
			get { return Options.BearerSize ?? dbBearerSize ?? ParentStructure?.BearerSize ?? Model?.BearerSize ?? Settings.Default.DefaultLRSize; }
			set { Options.BearerSize = value; }
		}
		public double BracketSize
		{
			get { return Options.BracketSize ?? dbBracketSize ?? ParentStructure?.BracketSize ?? Model?.BracketSize ?? Settings.Default.DefaultBracketSize; }
			set { Options.BracketSize = value; }
		}
		public double InsideConnectorSize
		{
			// Reading uses a null-conditional and creates nothing; the setter goes through
			// GetInsideConnectorOptions, which creates the connector options on demand.
			get { return Options.InsideConnectorOptions?.Length ?? dbInsideConnectorSize ?? Settings.Default.InsideConnectorSize; }
			set { GetInsideConnectorOptions().Length = value; }
		}
		public double OutsideConnectorSize
		{
			get { return Options.OutsideConnectorOptions?.Length ?? dbOutsideConnectorSize ?? Settings.Default.OutsideConnectorSize; }
			set { GetOutsideConnectorOptions().Length = value; }
		}

		public eSide BracketSides
		{
			// Unlike BuildingSides, the model is never consulted; without a parent the inherited
			// value is no sides.
			get { return Options.SideSettings.GetFeatureSideValues(eSideFeature.SideBracket, ParentStructure?.BracketSides ?? (eSide)0); }
			set { Options.SideSettings.SetFeatureSideValues(eSideFeature.SideBracket, value); }
		}
		public eBracketConfig BracketConfig
		{
			get { return Options.SideBracketConfig ?? (eBracketConfig?)dbBracketConfig ?? ParentStructure?.BracketConfig ?? Model?.BracketConfig ?? Settings.Default.BracketLocations; }
			set { Options.SideBracketConfig = value; }
		}
		public int NumLevelNodes
		{
			// The options store this as NumLiftNodes, and the model exposes it under the same
			// name.
			get { return Options.NumLiftNodes ?? dbNumLevelNodes ?? ParentStructure?.NumLevelNodes ?? Model?.NumLiftNodes ?? Settings.Default.NumLevelNodes; }
			set { Options.NumLiftNodes = value; }
		}

		public eBraceType BraceType
		{
			// Reads the parent's options directly rather than the parent's BraceType property, so
			// a grandparent's value is reached only through the model and default steps, not
			// through the parent's own chain.
			get { return Options?.FaceBraceOptions?.BraceType ?? ParentStructure?.Options?.FaceBraceOptions?.BraceType ?? Model?.VerticalBraceType ?? Settings.Default.VerticalBraceType; }
			set { Options.GetFaceBracingOptions().BraceType = value; }
		}
		public eBraceType PlanBraceType
		{
			// Without plan-bracing settings here or on the parent, plan bracing uses the resolved
			// face brace type.
			get { return Options?.PlanBraceOptions?.BraceType ?? ParentStructure?.Options?.PlanBraceOptions?.BraceType ?? BraceType; }
			set { Options.GetPlanBracingOptions().BraceType = value; }
		}
		public eSide VerticalBraceSides
		{
			// Inherits from the parent when there is one, otherwise from the model, otherwise no
			// sides.
			get { return Options.SideSettings.GetFeatureSideValues(eSideFeature.VerticalBrace, ParentStructure == null ? Model == null ? (eSide)0 : Model.VerticalBraceSides : ParentStructure.VerticalBraceSides); }
			set { Options.SideSettings.SetFeatureSideValues(eSideFeature.VerticalBrace, value); }
		}
		public eHorizontalSpacing FaceBraceHorSpacing
		{
			get { return Options?.FaceBraceOptions?.LengthSpacing ?? (eHorizontalSpacing?)dbVerticalBraceSpacing ?? ParentStructure?.FaceBraceHorSpacing ?? Model?.VerticalBraceSpacing ?? Settings.Default.VerticalBraceSpacing; }
			set { Options.GetFaceBracingOptions().LengthSpacing = value; }
		}
		public bool FaceBraceAtEnd
		{
			get { return Options?.FaceBraceOptions?.ForceEndBrace ?? dbVerticalBraceAtEnd ?? ParentStructure?.FaceBraceAtEnd ?? Model?.VerticalBraceAtEnd ?? Settings.Default.VerticalBracetAtEnd; }
			set { Options.GetFaceBracingOptions().ForceEndBrace = value; }
		}
		public eDiagonalDirection FaceBraceDirection
		{
			get { return Options?.FaceBraceOptions?.BraceDirection ?? (eDiagonalDirection?)dbVerticalBraceDirection ?? ParentStructure?.FaceBraceDirection ?? eDiagonalDirection.Forward; }
			set { Options.GetFaceBracingOptions().BraceDirection = value; }
		}
		public eHorizontalSpacing TransBraceHorSpacing
		{
			// Transverse bracing falls back to the matching face bracing value once options,
			// legacy field and parent give nothing; the same pattern is used for direction.
			get { return Options?.TransBraceOptions?.LengthSpacing ?? (eHorizontalSpacing?)dbTransverseBraceSpacing ?? ParentStructure?.TransBraceHorSpacing ?? FaceBraceHorSpacing; }
			set { Options.GetTransBracingOptions().LengthSpacing = value; }
		}
		public bool TransBraceAtEnd
		{
			// The parent is consulted only when its legacy dbTransverseBraceAtEnd is set;
			// otherwise, and always for a top-level structure, the value falls back to this
			// structure's FaceBraceAtEnd.
			get { return Options?.TransBraceOptions?.ForceEndBrace ?? dbTransverseBraceAtEnd ?? (ParentStructure?.dbTransverseBraceAtEnd != null ? ParentStructure.TransBraceAtEnd : FaceBraceAtEnd); }
			set { Options.GetTransBracingOptions().ForceEndBrace = value; }
		}
		public eDiagonalDirection TransBraceDirection
		{
			get { return Options?.TransBraceOptions?.BraceDirection ?? (eDiagonalDirection?)dbTransverseBraceDirection ?? ParentStructure?.TransBraceDirection ?? FaceBraceDirection; }
			set { Options.GetTransBracingOptions().BraceDirection = value; }
		}
		public bool FaceBraceInside
		{
			get { return Options?.FaceBraceOptions?.BraceInternalBays ?? dbVerticalBraceInside ?? ParentStructure?.FaceBraceInside ?? Model?.VerticalBraceInside ?? Settings.Default.VerticalBracetInside; }
			set { Options.GetFaceBracingOptions().BraceInternalBays = value; }
		}
		public bool TransBraceInside
		{
			// There is no legacy or parent step: without transverse settings the face value is
			// used directly.
			get { return Options?.TransBraceOptions?.BraceInternalBays ?? FaceBraceInside; }
			set { Options.GetTransBracingOptions().BraceInternalBays = value; }
		}
		public eDiagonalDirection PlanBraceDirection
		{
			get { return Options?.PlanBraceOptions?.BraceDirection ?? (eDiagonalDirection?)dbHorizontalBraceDirection ?? ParentStructure?.PlanBraceDirection ?? FaceBraceDirection; }
			set { Options.GetPlanBracingOptions().BraceDirection = value; }
		}
		public eHorizontalBraceConfig PlanBraceConfig
		{
			get { return Options?.PlanBraceOptions?.PlanBraceConfig ?? (eHorizontalBraceConfig?)dbHorizontalBraceConfig ?? ParentStructure?.PlanBraceConfig ?? Model?.HorizontalBraceConfig ?? Settings.Default.HorizontalBraceConfig; }
			set { Options.GetPlanBracingOptions().PlanBraceConfig = value; }
		}
		public bool SkipFaceBraceOnDeck
		{
			// Both deck-skip flags are false unless explicitly set, and nothing is inherited from
			// parent or model.
			get { return Options?.FaceBraceOptions?.SkipBraceOnDeck ?? false; }
			set { Options.GetFaceBracingOptions().SkipBraceOnDeck = value; }
		}
		public bool SkipTransBraceOnDeck
		{
			get { return Options?.TransBraceOptions?.SkipBraceOnDeck ?? false; }
			set { Options.GetTransBracingOptions().SkipBraceOnDeck = value; }
		}
		public int PlankStartLevel
		{
			// The final fallback is level 1 rather than a configured setting.
			get { return Options?.DeckingOptions?.PlankStartLevel ?? dbPlankStartLevel ?? ParentStructure?.PlankStartLevel ?? Model?.DeckStartLevel ?? 1; }
			set { Options.GetDeckingOptions().PlankStartLevel = value; }
		}
		public ePlankedLevels PlankedLevelsConfig
		{
			get { return Options?.DeckingOptions?.PlankedLevelsConfig ?? (ePlankedLevels?)dbPlankedLevelsConfig ?? ParentStructure?.PlankedLevelsConfig ?? Model?.PlankedLevelsConfig ?? Settings.Default.PlankedLevels; }
			set { Options.GetDeckingOptions().PlankedLevelsConfig = value; }
		}
		public ePlankType PlankType
		{
			get { return Options?.DeckingOptions?.PlankType ?? (ePlankType?)dbPlankType ?? ParentStructure?.PlankType ?? Model?.PlankType ?? Settings.Default.PlankType; }
			set { Options.GetDeckingOptions().PlankType = value; }
		}
		public eDirection PlankDirection
		{
			get { return Options?.DeckingOptions?.PlankDirection ?? (eDirection?)dbPlankDirection ?? ParentStructure?.PlankDirection ?? Model?.PlankDirection ?? Settings.Default.PlankDirection; }
			set { Options.GetDeckingOptions().PlankDirection = value; }
		}
		public eHorizontalType LedgerType
		{
			// Ledger type skips the legacy field and parent steps. The getter reads
			// SideOptions.LedgerOptions.MaterialType, while the setter assigns
			// SideOptions.LedgerType, so what is read back depends on how SideOptions links the
			// two.
			get { return Options?.SideOptions?.LedgerOptions?.MaterialType ?? Model?.RunnerMatType ?? Settings.Default.RunnerMatType; }
			set { Options.SideOptions.LedgerType = value; }
		}
		public eGuardrailType GuardrailType
		{
			get { return Options?.FallProtectionOptions?.GuardrailType ?? (eGuardrailType?)dbGuardrailType ?? ParentStructure?.GuardrailType ?? Model?.GuardrailType ?? Settings.Default.GuardrailType; }
			set { Options.GetFallProtectionOptions().GuardrailType = value; }
		}
		public eGuardrailType TopLevelGuardrailType
		{
			// Chain: this structure's top-level fall protection, then the model's top-level
			// options, then the ordinary GuardrailType.
			get { return Options?.TopLevelOptions?.FallProtectionOptions?.GuardrailType ?? Model?.Options?.TopLevelOptions?.FallProtectionOptions?.GuardrailType ?? GuardrailType; }
			// Writes only when the value differs from what is currently resolved, so assigning the
			// inherited value does not create a top-level override in the options.
			set { if (value != TopLevelGuardrailType) Options.GetTopLevelOptions().GetFallProtectionOptions().GuardrailType = value; }
		}
		public eHorizontalType GuardrailMaterialType
		{
			// Without its own or the model's guardrail material, guardrails use the resolved
			// ledger type.
			get { return Options?.SideOptions?.GuardrailOptions?.MaterialType ?? Model?.GuardrailMaterialType ?? LedgerType; }
			set { Options.SideOptions.GuardrailMaterialType = value; }
		}
		public virtual eSide GuardrailSides
		{
			get
			{
				// The inherited sides come from the parent, else the model, else every bay side.
				var baseSides = (ParentStructure == null ? (Model == null ? Old_Defaults.AllBaySides : Model.GuardrailSides) : ParentStructure.GuardrailSides);
				// Sides facing the building are removed from the inherited value, so a structure
				// whose BuildingSides include Upper never inherits an Upper guardrail from its
				// defaults.
				baseSides = baseSides.RemoveSides(BuildingSides);
				return Options.SideSettings.GetFeatureSideValues(eSideFeature.Guardrail, baseSides);
			}
			set { Options.SideSettings.SetFeatureSideValues(eSideFeature.Guardrail, value); }
		}
		public eSide ToeboardSides
		{
			// Toeboards inherit from the parent's toeboard sides and, for a top-level structure,
			// from this structure's own resolved guardrail sides.
			get { return Options.SideSettings.GetFeatureSideValues(eSideFeature.ToeBoard, ParentStructure?.ToeboardSides ?? GuardrailSides); }
			set { Options.SideSettings.SetFeatureSideValues(eSideFeature.ToeBoard, value); }
		}
		public eToeboardType ToeboardType
		{
			get { return Options?.FallProtectionOptions?.ToeboardType ?? (eToeboardType?)dbToeboardType ?? ParentStructure?.ToeboardType ?? Model?.ToeboardType ?? Settings.Default.ToeboardType; }
			set { Options.GetFallProtectionOptions().ToeboardType = value; }
		}
		public eSide NettingSides
		{
			get { return Options.SideSettings.GetFeatureSideValues(eSideFeature.Netting, ParentStructure?.NettingSides ?? (eSide)0);/*This is out of option order because side option are forced (by the options class) by the orientation... in case user changes it again.*/ }
			set { Options.SideSettings.SetFeatureSideValues(eSideFeature.Netting, value); }
		}
		public int NumGuardrailNodes
		{
			// The guardrail type's numeric value is used as the node count when it is 4 or less.
			// Any larger value gives 2, so a type numbered 6 reports 2 nodes.
			get { return (int)GuardrailType <= 4 ? (int)GuardrailType : 2; } //hack
			set
			{
				// Values above 4 are limited to 4 before being stored as both the guardrail type
				// and the fall-protection guardrail count.
				if (value > 4)
					value = 4;
				GuardrailType = (eGuardrailType)value;
				Options.GetFallProtectionOptions().NumGuardrails = value;
			}
		}

		public virtual eCornerDeckShape CornerDeckShape
		{
			// Defaults to a triangular corner deck, without inheritance.
			get { return Options?.DeckingOptions?.CornerDeckShape ?? eCornerDeckShape.Triangle; }
			set { Options.GetDeckingOptions().CornerDeckShape = value; }
		}

		public eSide TieSides
		{
			get { return Options.SideSettings.GetFeatureSideValues(eSideFeature.Tie, (ParentStructure == null ? (eSide)0 : ParentStructure.TieSides)); }
			set { Options.SideSettings.SetFeatureSideValues(eSideFeature.Tie, value); }
		}
		public eTieType TieType
		{
			get { return Options?.TieSupportOptions?.TieType ?? (eTieType?)dbTieType ?? ParentStructure?.TieType ?? Model?.TieType ?? Settings.Default.TieType; }
			set { Options.GetTieSupportOptions().TieType = value; }
		}
		public int TieStartLevel
		{
			get { return Options?.TieSupportOptions?.StartLevel ?? dbTieStartLevel ?? ParentStructure?.TieStartLevel ?? Model?.TieStartLevelIndex ?? Settings.Default.TieStartLevel; }
			set { Options.GetTieSupportOptions().StartLevel = value; }
		}
		public eHorizontalSpacing TieHorizontalSpacing
		{
			get { return Options?.TieSupportOptions?.HorizontalSpacing ?? (eHorizontalSpacing?)dbTieHorizontalSpacing ?? ParentStructure?.TieHorizontalSpacing ?? Model?.TieHorizontalSpacing ?? Settings.Default.TieHorizonalSpacing; }
			set { Options.GetTieSupportOptions().HorizontalSpacing = value; }
		}
		public eVerticalSpacing TieVerticalSpacing
		{
			get { return Options?.TieSupportOptions?.VerticalSpacing ?? (eVerticalSpacing?)dbTieVerticalSpacing ?? ParentStructure?.TieVerticalSpacing ?? Model?.TieVerticalSpacing ?? eVerticalSpacing.Every3rdLevel; }
			set { Options.GetTieSupportOptions().VerticalSpacing = value; }
		}
		public double TieWindowSize
		{
			// A top-level structure whose model has no window tie size gets 0.
			get { return Options?.TieSupportOptions?.WindowTieOpeningSize ?? dbTieWindowSize ?? ParentStructure?.TieWindowSize ?? Model?.Options?.TieSupportOptions?.WindowTieOpeningSize ?? 0; }
			set { Options.GetTieSupportOptions().WindowTieOpeningSize = value; }
		}
		public int NumSillBoards
		{
			get { return Options?.VerticalOptions?.NumSillBoards ?? dbStrNumSillBoards ?? ParentStructure?.NumSillBoards ?? Model?.NumSoleBoards ?? Settings.Default.NumSillBoards; }
			set { GetVerticalOptions().NumSillBoards = value; }
		}
		public eJackType JackType
		{
			get { return Options?.VerticalOptions?.BaseJackType ?? (eJackType?)dbStrJackType ?? ParentStructure?.JackType ?? Model?.JackType ?? Settings.Default.JackType; }
			set { GetVerticalOptions().BaseJackType = value; }
		}
		public double BaseJackHeight
		{
			get { return Options?.VerticalOptions?.BaseJackHeight ?? ParentStructure?.BaseJackHeight ?? Model?.BaseJackHeight ?? Settings.Default.JackHeight; }
			// Unlike NumSillBoards and JackType, this setter assigns straight into
			// Options.VerticalOptions rather than going through GetVerticalOptions.
			set { Options.VerticalOptions.BaseJackHeight = value; }
		}

		public eHeaderType HeaderType
		{
			get { return Options?.VerticalOptions?.HeaderType ?? (eHeaderType?)dbStrHeaderType ?? ParentStructure?.HeaderType ?? Model?.HeaderType ?? eHeaderType.None; }
			set { GetVerticalOptions().HeaderType = value; }
		}

		public int NumUsableDecks
		{
			get { return Options?.LoadingOptions?.NumWorkingLevels ?? dbNumUsableDecks ?? ParentStructure?.NumUsableDecks ?? Model?.Loading_UsableDecks ?? Settings.Default.NumWorkingLevels; }
			set { Options.GetLoadingOptions().NumWorkingLevels = value; }
		}
		public double UnitLiveLoad
		{
			// The last step evaluates the metric default setting as a formula converted from Pa to
			// Pa. If evaluation yields null, the live load is 0.
			get { return Options?.LoadingOptions?.UnitLiveLoad ?? dbUnitLiveLoad ?? ParentStructure?.UnitLiveLoad ?? Model?.LiveUnitLoad ?? FormulaHelper.Evaluate(Settings.Default.UnitLiveLoad_Metric, "Pa", "Pa") ?? 0; }
			set { Options.GetLoadingOptions().UnitLiveLoad = value; }
		}
		#endregion
		#region Modules related settings
		public bool? AddMidTransoms
		{
			// Mid-transom settings read only this structure's options and, for most of them, the
			// parent's options directly. They never consult the model or defaults, and a
			// grandparent's values are not reached.
			get { return Options?.MidTransomOptions?.AddMidTransoms ?? false; }
			set { Options.GetMidTransomOptions().AddMidTransoms = value; }
		}
		public eContentAlignment? MidTransomAlignment
		{
			get { return Options?.MidTransomOptions?.Alignment ?? ParentStructure?.Options?.MidTransomOptions?.Alignment; }
			set { Options.GetMidTransomOptions().Alignment = value; }
		}
		public double? MidTransomSpacing
		{
			get { return Options?.MidTransomOptions?.Spacing ?? ParentStructure?.Options?.MidTransomOptions?.Spacing; }
			set { Options.GetMidTransomOptions().Spacing = value; }
		}
		public double? MidTransomStartDistance
		{
			get { return Options?.MidTransomOptions?.StartDistance ?? ParentStructure?.Options?.MidTransomOptions?.StartDistance; }
			set { Options.GetMidTransomOptions().StartDistance = value; }
		}
		public eMidTransomType? MidTransomType
		{
			get { return Options?.MidTransomOptions?.TransomType ?? ParentStructure?.Options?.MidTransomOptions?.TransomType; }
			set { Options.GetMidTransomOptions().TransomType = value; }
		}
		public double? MidTransomLateralOffset
		{
			get { return Options?.MidTransomOptions?.LateralOffset ?? ParentStructure?.Options?.MidTransomOptions?.LateralOffset; }
			set { Options.GetMidTransomOptions().LateralOffset = value; }
		}

		public bool? MidTransom_ButtDecks
		{
			get { return Options?.MidTransomOptions?.ButtDecks ?? ParentStructure?.Options?.MidTransomOptions?.ButtDecks; }
			set { Options.GetMidTransomOptions().ButtDecks = value; }
		}

		public bool? MidTransom_RemoveLedgers
		{
			get { return Options?.MidTransomOptions?.RemoveLedgers ?? ParentStructure?.Options?.MidTransomOptions?.RemoveLedgers; ; }
			set { Options.GetMidTransomOptions().RemoveLedgers = value; }
		}
		public bool? MidTransom_EqualDeckSplit
		{
			get { return Options?.MidTransomOptions?.EqualDeckSplit ?? ParentStructure?.Options?.MidTransomOptions?.EqualDeckSplit; }
			set { Options.GetMidTransomOptions().EqualDeckSplit = value; }
		}
		public double? MidTransom_MaxDeckLength
		{
			get { return Options?.MidTransomOptions?.MaxDeckLength ?? ParentStructure?.Options?.MidTransomOptions?.MaxDeckLength; }
			set { Options.GetMidTransomOptions().MaxDeckLength = value; }
		}
		public int? MidTransom_Quantity
		{
			// The quantity is never inherited; it is null unless set on this structure.
			get { return Options?.MidTransomOptions?.Quantity; }
			set { Options.GetMidTransomOptions().Quantity = value; }
		}
		#endregion
		#endregion
		/// <summary>
		/// Copies each set legacy field into _Options, writing only values that are present, so
		/// existing option values stay where the legacy field is null. It is called from the
		/// Options getter after _Options is assigned, so nested reads of Options get this object.
		/// Any exception is caught, and the getter returns the options as far as they were filled.
		/// </summary>
		private void TransferLegacyData()
		{
			try
			{
				//This ... hopefully one time call is to update connection information of each bay/structure when it's old xml goods is passed on, into the options part of the xml.
				TransferLegacyData<StructureOptions>(_Options);
				// Lets the options pull side-related settings from this structure before the
				// individual side fields below overwrite them.
				_Options.GetSideSetting(this);

				// The legacy base point and angle are copied only when they differ from the origin
				// and zero, so an existing transform keeps its values otherwise.
				if (BasePoint != new ScafPoint(0, 0, 0))
				{
					_Options.Transform.BasePoint = BasePoint;
				}
				if (Angle != 0)
				{
					_Options.Transform.Rotation = Angle;
				}

				//Added check to stop dbParentSide overwriting structures original ParentSide
				if (dbParentSide.HasValue)
				{
					_Options.Transform.ParentSide = (eSide)dbParentSide.Value;
				}
				if (dbContentAlignment.HasValue)
				{
					_Options.Transform.Alignment = (eContentAlignment)dbContentAlignment.Value;
				}
				// Only a true Invisible is copied; false leaves Invisible3D unchanged.
				if (Invisible)
				{
					_Options.Invisible3D = Invisible;
				}
				if (dbStrHeaderType.HasValue)
				{
					GetVerticalOptions().HeaderType = (eHeaderType)dbStrHeaderType.Value;
				}
				if (dbStrJackType.HasValue)
				{
					GetVerticalOptions().BaseJackType = (eJackType)dbStrJackType.Value;
				}
				if (dbStrNumSillBoards.HasValue)
				{
					GetVerticalOptions().NumSillBoards = dbStrNumSillBoards;
				}
				if (VisShapeUId.HasValue)
				{
					_Options.PlanShapeId = VisShapeUId;
				}
				// Only an explicit true skip flag is transferred, and only a present work phase
				// index.
				if (dbSkip == true)
					_Options.IsSkipped = dbSkip;
				if (dbWorkPhaseIndex.HasValue) _Options.WorkPhaseIndex = dbWorkPhaseIndex;

				if (dbGuardrailSides.HasValue) //already setup and task are done in the SideSettings class
				{
					_Options.SideSettings.GuardrailSides = (eSide)dbGuardrailSides.Value;
				}
				else GuardrailSides = GuardrailSides; //To trigger SideSettings.SetOption.  This is becuase the guardrailSide defaults from parent StartStructure which when nothing otherwise specified is sides.goark

				//The nulls need to raise false because now we've separated left and right, left bentdiagonal ... false is not null.  Since they're nullable bools this should work fine
				if (dbToeboardSides.HasValue)
					_Options.SideSettings.ToeboardSides = (eSide)dbToeboardSides.Value;

				//The nulls need to raise false because now we've separated left and right, left bentdiagonal ... false is not nul
				if (dbBracketSides.HasValue)
					_Options.SideSettings.BracketSides = (eSide)dbBracketSides.Value;

				// With no legacy netting sides, the resolved value, inherited from the parent or
				// no sides, is read and written back so it is stored explicitly in the side
				// settings.
				if (dbNettingSides.HasValue)
					_Options.SideSettings.NettingSides = (eSide)dbNettingSides.Value;
				else NettingSides = NettingSides; //To trigger SideSettings.SetOption.  This is becuase the GuardrailSides defaults from parent StartStructure which when nothing otherwise specified is sides.goark

				if (dbVerticalBraceSides.HasValue)
					_Options.SideSettings.VerticalBraceSides = (eSide)dbVerticalBraceSides.Value;

				if (dbVerticalBraceDirection.HasValue)
				{
					_Options.GetFaceBracingOptions().BraceDirection = (eDiagonalDirection)dbVerticalBraceDirection.Value;
				}

				if (dbHorizontalBraceDirection.HasValue)
				{
					_Options.GetPlanBracingOptions().BraceDirection = (eDiagonalDirection)dbHorizontalBraceDirection.Value;
				}
				// The remaining scalar legacy fields go into their options sections through the
				// Get helpers, which create a section only when there is a value to store.
				if (dbNumLevelNodes.HasValue)
					_Options.NumLiftNodes = dbNumLevelNodes;
				if (dbBracketConfig.HasValue)
					_Options.SideBracketConfig = (eBracketConfig)dbBracketConfig.Value;
				if (dbPlankDirection.HasValue)
					_Options.GetDeckingOptions().PlankDirection = (eDirection)dbPlankDirection.Value;
				if (dbGuardrailType.HasValue)
					_Options.GetFallProtectionOptions().GuardrailType = (eGuardrailType)dbGuardrailType.Value;

				if (dbTieSides.HasValue)
					_Options.SideSettings.TieSides = (eSide)dbTieSides.Value;
				if (dbTieType.HasValue)
					_Options.GetTieSupportOptions().TieType = (eTieType)dbTieType.Value;
				if (dbTieStartLevel.HasValue)
					_Options.GetTieSupportOptions().StartLevel = dbTieStartLevel;
				if (dbTieVerticalSpacing.HasValue)
					_Options.GetTieSupportOptions().VerticalSpacing = (eVerticalSpacing)dbTieVerticalSpacing.Value;
				if (dbUnitLiveLoad.HasValue)
					_Options.GetLoadingOptions().UnitLiveLoad = dbUnitLiveLoad;
				if (dbNumUsableDecks.HasValue)
					_Options.GetLoadingOptions().NumWorkingLevels = dbNumUsableDecks;

				if (!dbBoilerOptions.IsNullOrEmpty())
				{
					_Options.BoilerOptions = dbBoilerOptions.JsonDeserialize<BoilerOptions>();
				}
				// Empty option sections created during the transfer are pruned before saving.
				_Options.RemoveEmptyOptions();
				// Stamping ClassType is what the Options getter checks in dbScafOptions, so once
				// this saved data is loaded again the legacy transfer is not repeated.
				_Options.ClassType = nameof(ScafStructure);
				SaveOptions();
			}
			catch { }
		}

		/// <summary>
		/// The Get helpers create and attach an empty sub-options object when it is missing, so
		/// callers always get an instance they can assign to. Calling one from a getter therefore
		/// changes the options as a side effect.
		/// </summary>
		protected LayoutOptions GetLayoutOptions()
		{
			if (Options.LayoutOptions == null)
			{
				Options.LayoutOptions = new LayoutOptions();
			}
			return Options.LayoutOptions;
		}
		protected VerticalOptions GetVerticalOptions()
		{
			if (Options.VerticalOptions == null)
			{
				Options.VerticalOptions = new VerticalOptions();
			}
			return Options.VerticalOptions;
		}
		protected LadderRunOptions GetLadderRunOptions()
		{
			if (Options.LadderRunOptions == null)
			{
				Options.LadderRunOptions = new LadderRunOptions();
			}
			return Options.LadderRunOptions;
		}
		/// <summary>
		/// Inside and outside connectors each get their own HorizontalOptions instance; setting one
		/// length never changes the other.
		/// </summary>
		protected HorizontalOptions GetInsideConnectorOptions()
		{
			if (Options.InsideConnectorOptions == null)
			{
				Options.InsideConnectorOptions = new HorizontalOptions();
			}
			return Options.InsideConnectorOptions;
		}
		protected HorizontalOptions GetOutsideConnectorOptions()
		{
			if (Options.OutsideConnectorOptions == null)
			{
				Options.OutsideConnectorOptions = new HorizontalOptions();
			}
			return Options.OutsideConnectorOptions;
		}

		/// <summary>
		/// Builds a side set from the material of the end bays: the first and last long bays add
		/// Left and Right, and the first and last transverse bays add Upper and Lower. With a
		/// single long bay that is a side bracket, both Left and Right are added, because it is
		/// both first and last.
		/// </summary>
		protected eSide GetActualBracketSides() //this contains incomplete condition valuation if we need more detail working with sidebrackets at some point!
		{
			eSide sides = (eSide)0;
			if (Options.LongBays.FirstOrDefault().MaterialType == eHorizontalType.SideBracket)
			{
				sides = sides.AddSides(eSide.Left);
			}
			if (Options.LongBays.LastOrDefault().MaterialType == eHorizontalType.SideBracket)
			{
				sides = sides.AddSides(eSide.Right);
			}
			if (Options.TransBays.FirstOrDefault().MaterialType == eHorizontalType.SideBracket)
			{
				sides = sides.AddSides(eSide.Upper);
			}
			if (Options.TransBays.LastOrDefault().MaterialType == eHorizontalType.SideBracket)
			{
				sides = sides.AddSides(eSide.Lower);
			}
			return sides;
		}

	}
}
