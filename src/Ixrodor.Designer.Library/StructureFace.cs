using System.ComponentModel;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using Newtonsoft.Json;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// The StructureFace class models each face of a bay within a structure.
    /// </summary>
    [TypeConverter(typeof(JsonTypeConverter<StructureFace>))]
    public class StructureFace : BayFace
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StructureFace" />
        /// class.
        /// </summary>
        public StructureFace()
        {
        }

        /// <summary>
        /// Builds the face from persisted side data. The factory methods below are the public path
        /// and add the null check.
        /// </summary>
        protected StructureFace(BaySideData entity)
            : base(entity)
        {
        }

        /// <summary>
        /// Copies the state of another bay face, which lets a plain bay face be promoted to a
        /// structure face.
        /// </summary>
        public StructureFace(BayFace other) : base(other)
        {
        }

        /// <summary>
        /// A null source yields null instead of throwing, so callers can map optional data
        /// directly.
        /// </summary>
        public static StructureFace CreateFrom(BaySideData entity) => entity != null ? new StructureFace(entity) : null;
        public static StructureFace CreateFrom(BayFace other) => other != null ? new StructureFace(other) : null;

        #region Object Graph

        public Bay ParentBay => null;

        public Structure ParentStructure { get; set; }

        public BayFace ParentBayFace => ParentSide.HasValue ? ParentBay?.SideSettings[ParentSide.Value] : null;

        public override void SetParent(BaySideSettings sideSettings)
        {
            // The cast comes first, so settings of any other type throw InvalidCastException. A
            // null argument clears ParentSideSettings but leaves ParentStructure and ParentId
            // untouched.
            ParentSideSettings = (StructureSideSettings)sideSettings;
            if (sideSettings is StructureSideSettings settings)
            {
                ParentStructure = settings.ParentStructure;
                // Assumes the settings always carry a parent structure, because a null
                // ParentStructure throws here.
                ParentId = settings.ParentStructure.Id;
            }
        }

        #endregion

        #region Common

        /// <summary>
        /// Gets or sets a structure out link ledger option.
        /// </summary>
        /// <value>
        /// The structure out link ledger option.
        /// </value>
        public override HorizontalOptions LedgerOptions
        {
            get
            {
                // Resolution order is this face's own side options, then the parent bay face, then
                // the structure's side options, then the parent bay. The first non-null value
                // wins.
                return SideOptions?.LedgerOptions
                       ?? ParentBayFace?.GetPropertyValue(() => LedgerOptions)
                       ?? ParentStructure?.SideOptions?.GetPropertyValue(() => LedgerOptions)
                       ?? ParentBay?.SideOptions?.GetPropertyValue(() => LedgerOptions);
            }
            set
            {
                // Writes into this face's own side options (GetSideOptions, not the SideOptions
                // property), so the value shadows every inherited level. Assigning null lets the
                // getter fall back through the chain again.
                GetSideOptions().LedgerOptions = value;
            }
        }

        /// <summary>
        /// Gets or sets the structure out link type.
        /// </summary>
        /// <value>
        /// The structure out link type.
        /// </value>
        public override HorizontalTypes? LedgerType
        {
            get
            {
                // LedgerOptions is already resolved through the inheritance chain. Its material
                // type is preferred over a type set directly on a parent.
                return LedgerOptions?.MaterialType
                       ?? ParentBayFace?.LedgerOptions?.MaterialType
                       ?? ParentStructure?.SideOptions?.GetPropertyValue(() => LedgerType)
                       ?? ParentBay?.LedgerType;
            }
            set
            {
                base.LedgerType = value;
            }
        }

        #endregion

        #region Fall Protection

        /// <summary>
        /// Gets or sets a structure out link fall protection guardrail type
        /// option.
        /// </summary>
        /// <value>
        /// The structure out link fall protection guardrail type option.
        /// </value>
        public override GuardrailType? GuardrailType
        {
            get
            {
                // Reads only the fall-protection options on each side level. Per-structure and
                // per-bay values come from their own resolved properties.
                return SideOptions?.FallProtectionOptions?.GuardrailType
                       ?? ParentBayFace?.SideOptions?.FallProtectionOptions?.GuardrailType
                       ?? ParentStructure?.GuardrailType
                       ?? ParentBay?.GuardrailType;
            }
            set
            {
                base.GuardrailType = value;
            }
        }

        /// <summary>
        /// Gets or sets a structure out link fall protection guardrail
        /// material option.
        /// </summary>
        /// <value>
        /// The structure out link fall protection guardrail material option.
        /// </value>
        public override HorizontalTypes? GuardrailMaterial
        {
            get
            {
                return SideOptions?.FallProtectionOptions?.GuardrailMaterial
                       ?? ParentBayFace?.SideOptions?.FallProtectionOptions?.GuardrailMaterial
                       ?? ParentStructure?.GuardrailMaterial
                       ?? ParentBay?.GuardrailMaterial;
            }
            set
            {
                base.GuardrailMaterial = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of structure out link fall protection
        /// guardrails option.
        /// </summary>
        /// <value>
        /// The number of structure out link fall protection guardrails option.
        /// </value>
        public override int? NumGuardrails
        {
            get
            {
                return SideOptions?.FallProtectionOptions?.NumGuardrails
                       ?? ParentBayFace?.SideOptions?.FallProtectionOptions?.NumGuardrails
                       ?? ParentStructure?.NumGuardrails
                       ?? ParentBay?.NumGuardrails;
            }
            set
            {
                base.NumGuardrails = value;
            }
        }

        /// <summary>
        /// Gets or sets a structure out link fall protection guardrail split
        /// location options.
        /// </summary>
        /// <value>
        /// The structure out link fall protection guardrail split location
        /// options.
        /// </value>
        public override HorizontalOptions GuardrailSplitOptions
        {
            // Guardrail splits fall back to the ledger splits when neither this face nor the
            // parent bay face defines them, so guardrails follow the ledger layout by default.
            get { return GuardrailOptions?.SplitOptions ?? ParentBayFace?.GuardrailSplitOptions ?? LedgerSplitOptions; }
            set
            {
                base.GuardrailSplitOptions = value;
            }
        }

        /// <summary>
        /// Gets or sets a structure out link fall protection top curb rail type
        /// option.
        /// </summary>
        /// <value>
        /// The structure out link fall protection top curb rail type option.
        /// </value>
        public override ToeBoardType? ToeBoardType
        {
            get
            {
                return SideOptions?.FallProtectionOptions?.ToeBoardType
                       ?? ParentBayFace?.SideOptions?.FallProtectionOptions?.ToeBoardType
                       ?? ParentStructure?.ToeBoardType
                       ?? ParentBay?.ToeBoardType;
            }
            set
            {
                base.ToeBoardType = value;
            }
        }

        /// <summary>
        /// Gets or sets a structure out link fall protection Ledger rail
        /// location options.
        /// </summary>
        /// <value>
        /// The structure out link fall protection Ledger rail location options.
        /// </value>
        public override HorizontalOptions LedgerSplitOptions
        {
            // This uses the resolved LedgerOptions, so split options set at the structure level
            // also apply here.
            get { return LedgerOptions?.SplitOptions ?? ParentBayFace?.LedgerSplitOptions; }
            set
            {
                base.LedgerSplitOptions = value;
            }
        }

        #endregion

        #region Bracing & Gantry

        /// <summary>
        /// Gets or sets the type of the structure out link brace option.
        /// </summary>
        /// <value>
        /// The structure out link brace option.
        /// </value>
        public override BraceType? BraceType
        {
            get
            {
                // The parent bay supplies its vertical brace type as the last fallback.
                return SideOptions?.BracingOptions?.BraceType
                       ?? ParentBayFace?.SideOptions?.BracingOptions?.GetPropertyValue(() => BraceType)
                       ?? ParentStructure?.GetPropertyValue(() => BraceType)
                       ?? ParentBay?.VerticalBraceType;
            }
            set
            {
                base.BraceType = value;
            }
        }

        /// <summary>
        /// Gets or sets the structure out link brace direction option.
        /// </summary>
        /// <value>
        /// The structure out link brace direction.
        /// </value>
        public override HeadDirection? BraceDirection
        {
            get
            {
                return SideOptions?.BracingOptions?.VerticalBraceDirection
                       ?? ParentBayFace?.SideOptions?.BracingOptions?.GetPropertyValue(() => BraceDirection)
                       ?? ParentStructure?.SideOptions?.GetPropertyValue(() => BraceDirection)
                       ?? ParentBay?.VerticalBraceDirection;
            }
            set
            {
                base.BraceDirection = value;
            }
        }

        /// <summary>
        /// Gets or sets the structure out link brace start node offset option.
        /// A positive number on the last standard is the same as the last
        /// standard.
        /// </summary>
        /// <value>
        /// The structure out link brace start node offset.
        /// </value>
        public override int BraceStartNodeOffset
        {
            get
            {
                // No inheritance applies here, so an absent bracing override means an offset of
                // zero.
                return SideOptions?.BracingOptions?.BaseNodeOffset ?? 0;
            }
            set
            {
                base.BraceStartNodeOffset = value;
            }
        }

        /// <summary>
        /// Gets the structure out link number of brace nodes based on the
        /// override or structure brace node geometry.
        /// </summary>
        /// <value>
        /// The number of structure out link brace nodes.
        /// </value>
        public override int? NumBraceNodes
        {
            get
            {
                // Override nodes are used as given, but the inherited count is raised to at least
                // two, presumably so a brace has a start and an end node. NodesPerLevel 1 gives 2
                // and 5 gives 5. The global setting is used only when there is no parent
                // structure.
                return SideOptions?.BracingOptions?.NumNodesHigh ?? MathLib.Max(ParentStructure?.NodesPerLevel ?? SettingsManager.NodesPerLevel, 2);
            }
            set
            {
                base.NumBraceNodes = value;
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Gets an inherited side feature value based on the specified feature.
        /// </summary>
        /// <param name="feature">
        /// The feature to retrieve.
        /// </param>
        /// <returns>
        /// The inherited side feature value or <c>null</c> if the structure
        /// face object does not have a parent model object.
        /// </returns>
        protected override bool? GetParentSideFeatureValue(SideFeature feature)
        {
            // Without parent side settings or a known side there is nothing to inherit, and null
            // tells the caller the feature is undetermined.
            if (ParentSideSettings == null || !ParentSide.HasValue) return null;
            // Null can also come from missing feature side settings or from a feature that has no
            // entry.
            return ParentSideSettings.FeatureSideSettings?.GetFeatureSides(feature)?.GetSideValue(ParentSide.Value);
        }

        #endregion
    }
}
