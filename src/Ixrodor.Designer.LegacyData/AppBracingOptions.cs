using System.Runtime.Serialization;
using Ixrodor.Designer.LegacyData.Utils;

namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    /// For ScafHorBracing and ScafLedgerBracing and ScafStringerBracing and ScafFacadeBracing
    /// </summary>
    [DataContract()]
    public class BracingOptions : BaseOptions
    {
        /// <summary>
        /// The field names are the data contract member names, so renaming a field changes the
        /// stored form. The properties below expose several fields under different names.
        /// </summary>
        [DataMember()]
        public bool? _BraceWorkingFace;
        [DataMember()]
        public bool? _InternalBracing;
        [DataMember()]
        public eDiagonalDirection? _BraceDirection;
        [DataMember()]
        public bool? _ForceEndBrace;
        [DataMember()]
        public eVerticalSpacing? _VerticalSpacing;
        [DataMember()]
        public eHorizontalSpacing? _LongitudinalSpacing;
        [DataMember()]
        public eHorizontalSpacing? _TransverseSpacing;
        [DataMember()]
        public int? _NumNodesHigh;
        [DataMember()]
        public int? _StartNodeIndex;
        [DataMember()]
        public eBraceType? _BraceType;
        [DataMember()]
        public eHorizontalBraceConfig? _HorBraceConfig;
        [DataMember()]
        public bool? _SkipBraceOnDeck;
        [DataMember()]
        public eClampType? _ClampType;

        /// <summary>
        /// Brace direction
        /// </summary>
        public eDiagonalDirection? BraceDirection
        {
            get => _BraceDirection;
            set => _BraceDirection = value;
        }

        /// <summary>
        /// Brace type
        /// </summary>
        public eBraceType? BraceType
        {
            get => _BraceType;
            set => _BraceType = value;
        }

        /// <summary>
        /// Starting node offset
        /// </summary>
        public int? StartNodeOffset
        {
            // Exposed as an offset, but it is stored under the member name _StartNodeIndex.
            get => _StartNodeIndex;
            set => _StartNodeIndex = value;
        }

        /// <summary>
        /// Number of nodes high
        /// </summary>
        public int? NumNodesHigh
        {
            get => _NumNodesHigh;
            set => _NumNodesHigh = value;
        }

        /// <summary>
        /// Vertical space layout
        /// </summary>
        public eVerticalSpacing? VerticalSpacing
        {
            get => _VerticalSpacing;
            set => _VerticalSpacing = value;
        }

        /// <summary>
        /// Specifies the horizontal spacing selection for the length.
        /// </summary>
        public eHorizontalSpacing? LengthSpacing
        {
            // Length maps to the longitudinal field and width to the transverse field.
            get => _LongitudinalSpacing;
            set => _LongitudinalSpacing = value;
        }

        /// <summary>
        /// Specifies the horizontal spacing selection for the width.
        /// </summary>
        public eHorizontalSpacing? WidthSpacing
        {
            // When no transverse spacing is set, the width spacing falls back to the length
            // spacing. Setting null restores that fallback. Example: length set and transverse
            // null gives width equal to length.
            get => _TransverseSpacing ?? _LongitudinalSpacing;
            set => _TransverseSpacing = value;
        }

        /// <summary>
        /// Allows control to extend to skip bays. The default (null) will be determined by each brace type.
        /// </summary>
        public bool? ForceEndBrace
        {
            // Null leaves the choice to each brace type.
            get => _ForceEndBrace;
            set => _ForceEndBrace = value;
        }

        /// <summary>
        /// Include internal bays for ledger and stringer bracing.
        /// </summary>
        public bool? BraceInternalBays
        {
            // Stored as _InternalBracing.
            get => _InternalBracing;
            set => _InternalBracing = value;
        }

        /// <summary>
        /// Include the working face for facade bracing.
        /// </summary>
        public bool? BraceWorkingFace
        {
            get => _BraceWorkingFace;
            set => _BraceWorkingFace = value;
        }

        /// <summary>
        /// Plan bracing configuration.
        /// </summary>
        public eHorizontalBraceConfig? PlanBraceConfig
        {
            // Plan bracing configuration is stored as _HorBraceConfig.
            get => _HorBraceConfig;
            set => _HorBraceConfig = value;
        }

        /// <summary>
        /// Skip placing horizontal bracing where arbors members will be placed.
        /// </summary>
        public bool? SkipBraceOnDeck
        {
            get => _SkipBraceOnDeck;
            set => _SkipBraceOnDeck = value;
        }

        /// <summary>
        /// Clamp type to be used for the bracing
        /// </summary>
        public eClampType? ClampType
        {
            get => _ClampType;
            set => _ClampType = value;
        }

    }

}
