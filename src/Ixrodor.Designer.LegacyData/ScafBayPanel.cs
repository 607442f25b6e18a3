/*
 * Represents one side panel of a bay and resolves each setting through layered sources. The order
 * is the JSON-backed PanelOptions first, then the nullable legacy db* fields kept for older
 * serialized data, then the owning bay's side flags or types, and finally application defaults.
 * The Options getter loads options lazily and may hand back the owning bay's side settings instead
 * of the panel's own. Setters write into Options sub-objects, so the legacy fields are read as
 * fallbacks and are cleared rather than updated. ResetSize clears both layers so sizes fall back
 * again.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Exchange.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    /// KnownType lets the data contract serializer accept ScafLevelPanel instances wherever this
    /// type is declared.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ScafLevelPanel))]
    public class ScafBayPanel : ScafElement, IEntityWithOptions<PanelOptions>
    {
        public ScafBayPanel() { }

        /// <summary>
        /// Copies the listed legacy fields on top of what base(other) copies; the other legacy
        /// properties declared in this class are not copied here.
        /// </summary>
        public ScafBayPanel(ScafBayPanel other) : base(other)
        {
            this.dbLedgerLength = other.dbLedgerLength;
            this.dbLedgerMaterialID = other.dbLedgerMaterialID;
            this.dbGuardrailMaterialID = other.dbGuardrailMaterialID;
            this.dbLedgerType = other.dbLedgerType;
            this.dbGuardrailType = other.dbGuardrailType;
            this.dbVBraceDirection = other.dbVBraceDirection;
            this.dbGuardrailType = other.dbGuardrailType;
            this.dbGuardrailConfig = other.dbGuardrailConfig;
            this.dbToeboardType = other.dbToeboardType;
        }

        #region // Obsolete Props
        /// <summary>
        /// Legacy values read from older data; null means not set, so each mapped getter below
        /// falls through to its next source.
        /// </summary>
        [DataMember]
        public bool? dbHasLedger { get; set; }
        [DataMember]
        public bool? dbHasGuardrail { get; set; }
        [DataMember]
        public bool? dbHasToeboard { get; set; }
        [DataMember]
        public bool? dbHasVBrace { get; set; }
        [DataMember]
        public bool? dbHasNetting { get; set; }
        [DataMember]
        public int? dbTieSide { get; set; }
        [DataMember]
        public int? dbJackSide { get; set; }
        [DataMember]
        public double? dbLedgerLength { get; set; }
        [DataMember]
        public string dbLedgerMaterialID { get; set; }
        [DataMember]
        public int? dbLedgerType { get; set; }
        [DataMember]
        public double? dbSplitLedgerLength { get; set; }
        [DataMember]
        public int? dbSplitLedgerSide { get; set; }
        [DataMember]
        public virtual string dbSplitLedgerMaterialID { get; set; }
        [DataMember]
        public double? db2ndSplitLedgerLength { get; set; }
        [DataMember]
        public string db2ndSplitLedgerMaterialID { get; set; }
        [DataMember]
        public string dbGuardrailConfig { get; set; }
        [DataMember]
        public double? dbGuardrailLength { get; set; }
        [DataMember]
        public string dbGuardrailMaterialID { get; set; }
        [DataMember]
        public int? dbSplitGuardrailSide { get; set; }
        [DataMember]
        public int? dbGuardrailLedgerType { get; set; }
        [DataMember]
        public int? dbGuardrailType { get; set; }
        [DataMember]
        public int? dbToeboardType { get; set; }
        [DataMember]
        public int? dbTieType { get; set; }
        [DataMember]
        public int? dbVBraceDirection { get; set; }
        [DataMember]
        public int? dbBraceType { get; set; }
        #endregion

        /// <summary>
        /// The as-cast yields null when the parent is not a ScafBay, which is why the getters reach
        /// it through ?. operators.
        /// </summary>
        public virtual ScafBay OwnerBay => this.ParentElement as ScafBay;
        public Guid? AttachedPanelID { get; set; }
        public virtual ScafBayPanel AttachedPanel { get; set; }

        /// <summary>
        /// Cache for Options; null until the getter first loads it.
        /// </summary>
        protected PanelOptions _Options;
        public PanelOptions Options
        {
            get
            {
                // Loaded once; if options were obtained while dbScafOptions is empty, they are
                // saved immediately.
                if (_Options == null)
                {
                    _Options = this.GetOptions<PanelOptions>();
                    if (_Options != null && this.dbScafOptions.IsNullOrEmpty())
                    {
                        SaveOptions(_Options);
                    }
                }
                // When the panel's transform names a parent side and the bay has options, the
                // bay's SideSettings entry for that side is returned instead of _Options, so reads
                // and sub-object writes made through Options act on that entry.
                if (OwnerBay?.Options != null && _Options?.Transform?.ParentSide != null)
                    return OwnerBay.Options.SideSettings[_Options.Transform.ParentSide.Value];
                return _Options;
            }
            // Keeps dbScafOptions in step with the cache: serialized to JSON, or set to null when
            // options are cleared.
            set
            {
                _Options = value;
                if (_Options != null) dbScafOptions = _Options.ToJson();
                else dbScafOptions = null;
            }
        }
        public void SaveOptions(PanelOptions options) => this.SaveOptions<PanelOptions>(options);
        /// <summary>
        /// Saves whatever Options currently returns, which can be the bay's side settings entry.
        /// </summary>
        public void SaveOptions() => SaveOptions(this.Options);

        #region // Convienient Property Mappings
        public override List<eScafUnitType> ExcludedScafUnits
        {
            get
            {
                // A fresh empty list is returned when there are no options, so changes to that
                // list are not kept.
                return this.Options?.ExcludedScafUnits ?? new List<eScafUnitType>();
            }
            set
            {
                this.Options.ExcludedScafUnits = value;
            }
        }
        public override TransformOptions Transform
        {
            get
            {
                // One-time migration: legacy dbPosition JSON moves into Options.Transform, and
                // dbPosition is then nulled even if deserializing gave null, so later reads come
                // only from Options.
                if (!this.dbPosition.IsNullOrEmpty())
                {
                    var transformOptions = dbPosition.JsonDeserialize<TransformOptions>();
                    if (transformOptions != null)
                    {
                        this.Options.Transform = transformOptions;
                    }
                    dbPosition = null;
                }
                return this.Options.Transform;
            }
            set
            {
                this.Options.Transform = value;
            }
        }
        public override double NodeSpacing
        {
            // Assignments are ignored; spacing always comes from the owner bay, then the model,
            // then the base value.
            set { }
            get => this.OwnerBay?.NodeSpacing ?? (this.Model?.NodeSpacing ?? base.NodeSpacing);
        }
        public virtual double SplitLedgerLength 
        {
            // Falls back to the full ledger length, e.g. with no options and no legacy split
            // length and LedgerLength 2.0, this returns 2.0.
            get => Options?.LedgerOptions?.SplitOptions?.Length ?? (this.dbSplitLedgerLength ?? this.LedgerLength);
            set => Options.GetLedgerOptions().GetSplitOptions().Length = value;
        }
        public virtual eUsedSide SplitLedgerSide
        {
            // The legacy int is cast to eUsedSide; with neither source set the result is the zero
            // value of eUsedSide.
            get => Options?.LedgerOptions?.SplitSide ?? (this.dbSplitLedgerSide == null ? (eUsedSide?)null : (eUsedSide)this.dbSplitLedgerSide) ?? 0;
            set => Options.GetLedgerOptions().SplitSide = value;
        }
        public virtual string SplitLedgerMaterialID
        {
            get => Options?.LedgerOptions?.SplitOptions?.MaterialID ?? (dbSplitLedgerMaterialID ?? this.LedgerMaterialID);
            set => Options.GetLedgerOptions().GetSplitOptions().MaterialID = value;
        }
        public virtual string SkipGuardrailNodes
        {
            // Comma-separated list of 1-based guardrail node numbers to leave out.
            get => Options?.SkipGuardrails ?? this.dbGuardrailConfig;
            set => Options.SkipGuardrails = value;
        }
        public virtual BitArray GuardrailConfig 
        {
            get
            {
                // An explicit bit configuration in the options wins over every derived form.
                if (Options?.FallProtectionOptions?.GuardrailsConfig != null)
                    return Options.FallProtectionOptions.GuardrailsConfig;
                if (SkipGuardrailNodes != null)
                {
                    // A blank skip list means no node is skipped, so every node bit is true.
                    if (SkipGuardrailNodes.Trim() == "") return new BitArray(NumGuardrailNodes, true);
                    // Node i maps to bit i-1; e.g. "2" with three nodes gives true, false, true.
                    var skipped = Ixrodor.Designer.Core.ExtMethods.SplitToList<int>(SkipGuardrailNodes, ',');
                    List<bool> bits = new List<bool>();
                    for (int i = 1; i <= NumGuardrailNodes; i++)
                    {
                        bits.Add(!skipped.Contains(i));
                    }
                    return new BitArray(bits.ToArray());
                }

                // Without a skip list the type decides: None gives an empty array, MeshGuard gives
                // two bits with the first off.
                if (GuardrailType == eGuardrailType.None) return new BitArray(0);
                else if (GuardrailType == eGuardrailType.MeshGuard) return new BitArray(new bool[] { false, true });
                    
                // Any other type turns on every node.
                return new BitArray(NumGuardrailNodes, true);
            }
        }
        public virtual double GuardrailLength
        {
            // Without an options or legacy value, the guardrail spans the ledger length.
            get => Options?.GuardrailOptions?.Length ?? this.dbGuardrailLength ?? this.LedgerLength;
            set => Options.GetGuardrailOptions().Length = value;
        }

        public virtual string GuardrailMaterialID
        {
            // Borrows the ledger material only when the guardrail and ledger use the same
            // horizontal type; otherwise null.
            get => Options?.GuardrailOptions?.MaterialID ?? this.dbGuardrailMaterialID ?? (this.GuardrailLedgerType != this.LedgerType ? null : this.LedgerMaterialID);
            set => Options.GetGuardrailOptions().MaterialID = value;
        }

        public virtual eUsedSide SplitGuardrailSide
        {
            get => Options?.GuardrailOptions?.SplitSide ?? (this.dbSplitGuardrailSide == null ? (eUsedSide?)null : (eUsedSide)this.dbSplitGuardrailSide) ?? 0;
            set => Options.GetGuardrailOptions().SplitSide = value;
        }

        public virtual eHorizontalType GuardrailLedgerType
        {
            // The default is Ledger unless the ledger type is TubeClamp, in which case it stays
            // TubeClamp.
            get => (Options?.GuardrailMaterialType
                ?? (this.dbGuardrailLedgerType == null ? (eHorizontalType?)null : (eHorizontalType)this.dbGuardrailLedgerType))
                ?? (this.LedgerType != eHorizontalType.TubeClamp ? eHorizontalType.Ledger : this.LedgerType);
            set
            {
                // Returns without assigning when the value is already set.
                if (Options.GetGuardrailOptions().MaterialType == value) return;
                Options.GetGuardrailOptions().MaterialType = value;
            }
        }
        public virtual eGuardrailType GuardrailType
        {
            // Resolved through options, then the legacy int, then the owner bay, then
            // Settings.Default, converting through int so the nullable chain can mix sources.
            get => Options?.GuardrailType
                ?? (eGuardrailType)
                (dbGuardrailType ?? (int?)OwnerBay?.GuardrailType ?? (int)Settings.Default.GuardrailType);
            set
            {
                Options.GetFallProtectionOptions().GuardrailType = value;
            }
        }

        public virtual eToeboardType ToeboardType
        {
            // Same fallback order as GuardrailType: options, legacy value, owner bay,
            // Settings.Default.
            get => Options?.ToeboardType
                ?? (eToeboardType) 
                (dbToeboardType ?? (int?)OwnerBay?.ToeboardType ?? (int)Settings.Default.ToeboardType);
            set => Options.GetFallProtectionOptions().ToeboardType = value;
        }

        public virtual eTieType TieType
        {
            get => Options?.TieSupportOptions?.TieType
                ?? (eTieType)
                (this.dbTieType ?? (int?)this.OwnerBay?.TieType ?? (int)Settings.Default.TieType);
            set => Options.GetTieSupportOptions().TieType = value;
        }

        public virtual eDiagonalDirection VBraceDirection
        {
            // Forward is the default when there is neither a legacy value nor an owner bay.
            get => Options?.VBraceDirection
                ?? (eDiagonalDirection)
                (dbVBraceDirection ?? (int?)(this.OwnerBay?.VBraceDirection ?? eDiagonalDirection.Forward));
            set => Options.GetFaceBraceOptions().BraceDirection = value;
        }
        public virtual double LedgerLength
        {
            // Reads 0 when no length is set anywhere.
            get => Options?.LedgerLength ?? (this.dbLedgerLength ?? 0);
            set => Options.GetLedgerOptions().Length = value;
        }
        public virtual string LedgerMaterialID
        {
            get => Options?.LedgerOptions?.MaterialID ?? this.dbLedgerMaterialID;
            set => Options.GetLedgerOptions().MaterialID = value;
        }
        public virtual eHorizontalType LedgerType
        {
            // The last fallback is the RunnerMatType default setting.
            get => Options?.LedgerType
                ?? (this.dbLedgerType == null ? (eHorizontalType?)null : (eHorizontalType)this.dbLedgerType)
                ?? Settings.Default.RunnerMatType;

            set
            {
                if (Options.GetLedgerOptions()?.MaterialType == value) return;
                Options.GetLedgerOptions().MaterialType = value;
            }
        }

        public virtual eBraceType BraceType
        {
            get => Options?.BraceType
                ?? (eBraceType)
                (this.dbBraceType ?? (int?)this.OwnerBay?.BraceType ?? (int)eBraceType.Fixed);
            set => Options.GetFaceBraceOptions().BraceType = value;
        }
        public virtual bool HasGuardrail
        {
            // Without an explicit value, the bay's guardrail sides decide for this panel's
            // ParentSide; with no bay it is false.
            get => Options?.HasGuardrail ?? (this.dbHasGuardrail ?? this.OwnerBay?.GuardrailSides.HasSide(this.ParentSide) ?? (false));
            set => Options.HasGuardrail = value;
        }

        public virtual bool HasToeboard
        {
            get
            {
                // An explicit option or legacy flag wins outright.
                bool? val = (Options?.HasToeboard ?? this.dbHasToeboard);
                if (val != null) return val.Value;
                // The bay's toeboard sides are used only when the bay has its own legacy toeboard
                // sides value.
                if (this.OwnerBay != null && this.OwnerBay.dbToeboardSides != null)
                    return this.OwnerBay.ToeboardSides.HasSide(this.ParentSide);
                // Child-safe or mesh guardrails and netting rule out a default toeboard, as do
                // stairway bays; otherwise a toeboard follows HasGuardrail.
                if (this.GuardrailType == eGuardrailType.ChildSafeGuardrail 
                    || this.GuardrailType == eGuardrailType.MeshGuard 
                    || this.HasNetting) return false;
                if (this.OwnerBay != null && this.OwnerBay.IsStairwayBay) return false;
                return this.HasGuardrail;
            }
            set => Options.HasToeboard = value;
        }

        public virtual bool HasVBrace
        {
            get => Options?.HasFaceBrace ?? (this.dbHasVBrace ?? this.OwnerBay?.VerticalBraceSides.HasSide(ParentSide) ?? (false));
            set => Options.HasFaceBrace = value;
        }

        public virtual bool HasNetting
        {
            get => Options?.HasNetting ?? (this.dbHasNetting ?? this.OwnerBay?.NettingSides.HasSide(this.ParentSide) ?? (false));
            set => Options.HasNetting = value;
        }

        public virtual bool HasLedger
        {
            // Unlike the other Has* flags, a ledger is present by default.
            get => Options?.HasLedger ?? (dbHasLedger ?? true);
            set => Options.HasLedger = value;
        }

        #region
        public virtual eUsedSide TieSide
        {
            // The panel runs from ParentSide (start) to the next side (end), so the bay's tie
            // sides map to Start, End, Both or None. For example, ties only on the next side give
            // End.
            get => Options?.TieSides
                ?? (this.dbTieSide == null ? (eUsedSide?)null : (eUsedSide?)this.dbTieSide)
                ?? (this.OwnerBay != null ? 
                    ((this.OwnerBay.TieSides.HasSide(this.ParentSide) 
                        ? (this.OwnerBay.TieSides.HasSide(this.ParentSide.NextSide()) 
                            ? eUsedSide.Both : eUsedSide.Start)
                        : (this.OwnerBay.TieSides.HasSide(this.ParentSide.NextSide()) ? eUsedSide.End : eUsedSide.None)))
                    : eUsedSide.None);
            set => Options.TieSides = value;
        }
        public virtual bool HasTieAtStart
        {
            get => this.TieSide.HasFlag(eUsedSide.Start);
            // Changes only the Start flag and leaves End as it was.
            set => this.TieSide = this.TieSide.SetFlag(eUsedSide.Start, value);
        }

        /// <summary>
        /// Converts TieSide to eSide flags, with Start mapping to ParentSide and End to the next
        /// side; None gives 0.
        /// </summary>
        public eSide GetTieSides()
        {
            eSide tieSides = 0;
            if (this.TieSide != eUsedSide.None)
            {
                tieSides = tieSides.SetSides(this.TieSide.HasFlag(eUsedSide.Start), this.ParentSide);
                tieSides = tieSides.SetSides(this.TieSide.HasFlag(eUsedSide.End), this.ParentSide.NextSide());
            };
            return tieSides;
        }
        #endregion

        public bool IsBracketSide
        {
            // Stored as the SideBracket flag inside LedgerType rather than as its own value.
            get => this.LedgerType.HasFlag(eHorizontalType.SideBracket);
            set => this.LedgerType = value ? this.LedgerType.AddFlag(eHorizontalType.SideBracket) : this.LedgerType.RemoveFlag(eHorizontalType.SideBracket);
        }
        #endregion

        public int NumGuardrailNodes
        {
            get
            {
                // Uses the guardrail enum's numeric value as the node count; values above 4 report
                // 2, e.g. 3 gives 3 and 5 gives 2.
                var type = (int) this.GuardrailType;
                return type > 4 ? 2 : type;
            }
            set
            {
                // Clamps to 4 and writes GuardrailType, so the node count and the guardrail type
                // share one stored value.
                if (value > 4) value = 4;
                GuardrailType = (eGuardrailType) value;
            }
        }

        public virtual bool IsLevelPanel => false;
        /// <summary>
        /// Display label derived from the panel's ParentSide.
        /// </summary>
        public string SideLabel => ParentSide.ToAppLabel();


        public virtual void ResetSize()
        {
            // The guardrail size is cleared only when it matches the ledger length, so a different
            // guardrail length is kept.
            if (this.GuardrailLength == this.LedgerLength)
            {
                dbGuardrailMaterialID = null;
                dbGuardrailLength = null;
                this.Options.GetGuardrailOptions().MaterialID = null;
                this.Options.GetGuardrailOptions().Length = null;
            }
            // Ledger length and material are always cleared in both layers, so LedgerLength falls
            // back to 0.
            dbLedgerLength = null;
            this.dbLedgerMaterialID = null;
            this.Options.GetLedgerOptions().Length = null;
            this.Options.GetLedgerOptions().MaterialID = null;
        }
    }
}
