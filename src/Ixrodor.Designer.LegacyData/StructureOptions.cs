/*
 * Collects the serializable settings of one scaffold structure: its type, layout, bracing, base
 * and top paths, connectors and corners, level list, bay lists, ladder and stair positions, and
 * round or boiler options. Only the [DataMember] fields are stored. The properties expose those
 * fields, and several reach into LayoutOptions, creating it when a value is written. The Get*
 * methods create and store a missing sub-object before returning it, so callers can write into the
 * result without a null check. ScafInputLength and ScafInputWidth derive dimensions from
 * LayoutOptions adjusted by per-side offsets through GetInputOffset.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Designer.Math3D;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    /// Only [DataMember] fields are serialized; computed members such as ScafInputLength,
    /// TopLevelOptions and HasConnectorCorner are not stored.
    /// </summary>
    [DataContract]
    public class StructureOptions : CommonScaffOptions
    {
         [DataMember]
         public eScafStructureType? _StructureType;
         /// <summary>
         /// _LayoutOptions backs the length, width, side offset and size properties further down;
         /// several of their setters create it on demand.
         /// </summary>
         [DataMember] public LayoutOptions      _LayoutOptions;
         [DataMember]
         public BracingOptions    _TransBracingOptions;

         /// <summary>
         /// There are four independent path settings, base and top, each with a Trans-prefixed
         /// counterpart; none is derived from another.
         /// </summary>
         [DataMember] public ScafPathOptions    _TopPath;
         [DataMember] public ScafPathOptions    _BasePath;
         [DataMember] public ScafPathOptions    _TransTopPath;
         [DataMember] public ScafPathOptions    _TransBasePath;

         [DataMember] public eBracketConfig?    _SideBracketConfig;
         [DataMember] public ePlacement?        _Placement;
         [DataMember] public int?               _TopLevelStepNodes;
         [DataMember] public eCornerType?       _EndConnectorType;
         [DataMember] public eCornerType?       _StartConnectorType;
         [DataMember] public eCornerType?       _CornerType;

         [DataMember] public HorizontalOptions _OutsideConnectorOptions;
         [DataMember] public HorizontalOptions _InsideConnectorOptions;

         [DataMember] public LadderRunOptions _LadderRunOptions;

         /// <summary>
         /// _LevelOptions holds per-level settings in one list; a level is picked by its LevelType,
         /// not its position, and TopLevelOptions and BaseLevelOptions use the first match if
         /// several entries share a type.
         /// </summary>
         [DataMember] public  List<BayLevelOptions> _LevelOptions;

         [DataMember] public VerticalOptions   _VerticalOptions;
         /// <summary>
         /// _TransBays and _LongBays are separate lists of HorizontalOptions; nothing here ties
         /// their counts to each other or to the layout.
         /// </summary>
         [DataMember] public List<HorizontalOptions> _TransBays;

         [DataMember] public List<HorizontalOptions> _LongBays;

         /// <summary>
         /// _LadderPositions and _StairPositions store placements as TransformOptions lists and
         /// stay null until assigned.
         /// </summary>
         [DataMember] public List<TransformOptions> _LadderPositions;

         [DataMember] public List<TransformOptions> _StairPositions;
         [DataMember] public CircularScafOptions    _RoundStructureOptions;
         [DataMember] public BoilerOptions           _BoilerOptions;
         
        public eScafStructureType? StructureType
        {
            get  => _StructureType;
            set => _StructureType = value;
        }
        
        public LayoutOptions LayoutOptions
        {
            get
            {
                return _LayoutOptions;
            }
            set
            {
                _LayoutOptions = value;
            }
        }
        
        public BracingOptions TransBraceOptions
        {
            get
            {
                return _TransBracingOptions;
            }
            set
            {
                _TransBracingOptions = value;
            }
        }

        public List<HorizontalOptions> LongBays
        {
            get
            {
                return _LongBays;
            }
            set
            {
                _LongBays = value;
            }
        }
        public List<HorizontalOptions> TransBays
        {
            get
            {
                return _TransBays;
            }
            set
            {
                _TransBays = value;
            }
        }

        public VerticalOptions VerticalOptions
        {
            get
            {
                return _VerticalOptions;
            }
            set
            {
                _VerticalOptions = value;
            }
        }

        public LadderRunOptions LadderRunOptions
        {
            get
            {
                return _LadderRunOptions;
            }
            set
            {
                _LadderRunOptions = value;
            }
        }

        /// <summary>
        /// The getter returns null both when FaceBraceOptions is null and when its
        /// BraceInternalBays value is unset.
        /// </summary>
        public bool? InternalBracing
        {
            get
            {
                return FaceBraceOptions?.BraceInternalBays;
            }
            set
            {
                if (FaceBraceOptions == null)
                    VerticalOptions = new VerticalOptions();

                FaceBraceOptions.BraceInternalBays = value;
            }
        }

        public eCornerType?      CornerType
        {
            get  => _CornerType;
            set => _CornerType = value;
        }

        public eCornerType?      StartConnectorType
        {
            get  => _StartConnectorType;
            set => _StartConnectorType = value;
        }

        public eCornerType?      EndConnectorType
        {
            get  => _EndConnectorType;
            set => _EndConnectorType = value;
        }

        public HorizontalOptions InsideConnectorOptions
        {
            get
            {
                return _InsideConnectorOptions;
            }
            set
            {
                _InsideConnectorOptions = value;
            }
        }
        public HorizontalOptions OutsideConnectorOptions
        {
            get
            {
                return _OutsideConnectorOptions;
            }
            set
            {
                _OutsideConnectorOptions = value;
            }
        }

        public int? TopLevelStepNodes
        {
            get  => _TopLevelStepNodes;
            set => _TopLevelStepNodes = value;
        }

        public ePlacement?       Placement
        {
            get  => _Placement;
            set => _Placement = value;
        }

        public ScafPathOptions BasePath
        {
            get
            {
                return _BasePath;
            }
            set
            {
                _BasePath = value;
            }
        }

        public ScafPathOptions TopPath
        {
            get
            {
                return _TopPath;
            }
            set
            {
                _TopPath = value;
            }
        }

        public ScafPathOptions TransBasePath
        {
            get
            {
                return _TransBasePath;
            }
            set
            {
                _TransBasePath = value;
            }
        }

        public ScafPathOptions TransTopPath
        {
            get
            {
                return _TransTopPath;
            }
            set
            {
                _TransTopPath = value;
            }
        }


        public List<TransformOptions> StairPositions
        {
            get
            {
                return _StairPositions;
            }
            set
            {
                _StairPositions = value;
            }
        }
    
        public List<TransformOptions> LadderPositions
        {
            get
            {
                return _LadderPositions;
            }
            set
            {
                _LadderPositions = value;
            }
        }

        public eBracketConfig?        SideBracketConfig
        {
            get  => _SideBracketConfig;
            set => _SideBracketConfig = value;
        }

        public CircularScafOptions RoundStructOptions
        {
            get
            {
                return _RoundStructureOptions;
            }
            set
            {
                _RoundStructureOptions = value;
            }
        }

        public BoilerOptions BoilerOptions
        {
            get
            {
                return _BoilerOptions;
            }
            set
            {
                _BoilerOptions = value;
            }
        }

        public List<BayLevelOptions> LevelOptions
        {
            get
            {
                return _LevelOptions;
            }
            set
            {
                _LevelOptions = value;
            }
        }

        /// <summary>
        /// TopLevelOptions only looks up an entry and returns null if the list is null or has no
        /// TopLevel entry; use GetTopLevelOptions to create one.
        /// </summary>
        public BayLevelOptions TopLevelOptions
        {
            get
            {
                return LevelOptions?.FirstOrDefault(x => x.LevelType == eLevelType.TopLevel);
            }
        }

        public BayLevelOptions BaseLevelOptions
        {
            get
            {
                return LevelOptions?.FirstOrDefault(x => x.LevelType == eLevelType.BaseLevel);
            }
        }

        public double? ScafInputLength
        {
            get
            {
                // Checking Length for null also proves LayoutOptions exists, which GetInputOffset
                // needs because it dereferences LayoutOptions without a null check; with no
                // length, null is returned.
                if (LayoutOptions?.Length != null)
                {
                    var inputLength = LayoutOptions.Length;
                    var offset      = GetInputOffset(eSide.Front);
                    inputLength -= offset;

                    // The Front offset is subtracted and the Back offset added: Length 10, Front
                    // 0.5 and Back 0.2 give 10 - 0.5 + 0.2 = 9.7.
                    offset      = GetInputOffset(eSide.Back);
                    inputLength += offset;

                    return inputLength;
                }

                return null;
            }
        }

        public double? ScafInputWidth
        {
            get
            {
                if (LayoutOptions?.Width != null)
                {
                    // This uses the same scheme as ScafInputLength on the other axis: Left is
                    // subtracted and Right added, so Width 4, Left 0.3 and Right 0 give 3.7.
                    var inputWidth = LayoutOptions.Width;
                    var offset     = GetInputOffset(eSide.Left);
                    inputWidth -= offset;

                    offset     = GetInputOffset(eSide.Right);
                    inputWidth += offset;

                    return inputWidth;
                }

                return null;
            }
        }

        /// <summary>
        /// SideOffset lives on LayoutOptions; reading gives null when LayoutOptions is missing, and
        /// writing creates a new LayoutOptions first so the assignment has an object to go to.
        /// </summary>
        public double? SideOffset
        {
            get
            {
                return LayoutOptions?.SideOffset;
            }
            set
            {
                if (LayoutOptions == null)
                    LayoutOptions = new LayoutOptions();

                LayoutOptions.SideOffset = value;
            }
        }

        /// <summary>
        /// The getter reads the length of LayoutOptions.RunnerOptions, returning null if either is
        /// missing, while the setter writes LayoutOptions.RunnerSize after creating LayoutOptions
        /// if needed; BearerSize and BracketSize follow the same pattern.
        /// </summary>
        public double? RunnerSize
        {
            get
            {
                return LayoutOptions?.RunnerOptions?.Length;
            }
            set
            {
                if (LayoutOptions == null)
                    LayoutOptions = new LayoutOptions();
                
                LayoutOptions.RunnerSize = value;
            }
        }

        public double? BearerSize
        {
            get
            {
                return LayoutOptions?.BearerOptions?.Length;
            }
            set
            {
                if (LayoutOptions == null)
                    LayoutOptions = new LayoutOptions();
                
                LayoutOptions.BearerSize = value;
            }
        }

        public double? BracketSize
        {
            get
            {
                return LayoutOptions?.BracketOptions?.Length;
            }
            set
            {
                if (LayoutOptions == null)
                    LayoutOptions = new LayoutOptions();

                LayoutOptions.BracketSize = value;
            }
        }
        
        /// <summary>
        /// Reading gives null when no inside connector options exist. Writing goes through
        /// GetInsideConnectorOptions, so it first creates and stores an empty HorizontalOptions if
        /// needed. OutsideConnectorSize does the same for the outside connector.
        /// </summary>
        public double? InsideConnectorSize
        {
            get => InsideConnectorOptions?.Length;
            set => GetInsideConnectorOptions().Length = value;
        }

        public double? OutsideConnectorSize
        {
            get => OutsideConnectorOptions?.Length;
            set => GetOutsideConnectorOptions().Length = value;
        }

        /// <summary>
        /// True only when CornerType is set to ConnectorBay3Leg, ConnectorBay4Leg or CornerBracket;
        /// null or any other corner type gives false.
        /// </summary>
        public bool HasConnectorCorner => CornerType.HasValue && (CornerType.Value == eCornerType.ConnectorBay3Leg ||
                                                                  CornerType.Value == eCornerType.ConnectorBay4Leg ||
                                                                  CornerType.Value == eCornerType.CornerBracket);

        /// <summary>
        /// The new object is assigned through the property before it is returned, so later reads of
        /// InsideConnectorOptions see the same instance the caller modifies.
        /// </summary>
        public HorizontalOptions GetInsideConnectorOptions()
        {
            return InsideConnectorOptions ?? (InsideConnectorOptions = new HorizontalOptions());
        }

        public HorizontalOptions GetOutsideConnectorOptions()
        {
            return OutsideConnectorOptions ?? (OutsideConnectorOptions = new HorizontalOptions());
        }

        /// <summary>
        /// Creates the level list if needed and adds a TopLevel entry only when none is found, so
        /// repeated calls return the same entry without adding duplicates. After the add, the
        /// result is fetched again through TopLevelOptions.
        /// </summary>
        public BayLevelOptions GetTopLevelOptions()
        {
            if (LevelOptions == null)
                LevelOptions = new List<BayLevelOptions>();

            if (TopLevelOptions == null)
                LevelOptions.Add(new BayLevelOptions {LevelType = eLevelType.TopLevel});

            return TopLevelOptions;
        }

        /// <summary>
        /// Mirrors GetTopLevelOptions for the BaseLevel entry; both share the same list, which
        /// starts empty when created here.
        /// </summary>
        public BayLevelOptions GetBaseLevelOptions()
        {
            if (LevelOptions == null)
                LevelOptions = new List<BayLevelOptions>();

            if (BaseLevelOptions == null)
                LevelOptions.Add(new BayLevelOptions {LevelType = eLevelType.BaseLevel});

            return BaseLevelOptions;
        }

        /// <summary>
        /// Creates and stores bracing options on first use, the same way the connector getters do.
        /// </summary>
        public BracingOptions GetTransBracingOptions()
        {
            return TransBraceOptions ?? (TransBraceOptions = new BracingOptions());
        }

        /// <summary>
        /// The side's own offset from LayoutOptions.GetOffset takes precedence, then SideOffset,
        /// then 0; since SideOffset reads LayoutOptions.SideOffset, the fallback is the layout's
        /// common offset. LayoutOptions must be non-null here, or the call throws
        /// NullReferenceException.
        /// </summary>
        public double GetInputOffset(eSide side)
        {
            return LayoutOptions.GetOffset(side, false) ?? SideOffset ?? 0;
        }
    }
}
