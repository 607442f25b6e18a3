/*
 * Holds the settings for one side panel of a scaffold bay at a single level. Almost every getter
 * resolves its value through the same fallback chain, stopping at the first non-null source. The
 * order is the Options object, then this panel's stored db-prefixed value, then the owning bay
 * level's own stored data, then the bay-wide panel on the same ParentSide, and finally the base
 * class or a fixed default. The owning level comes from ParentElement, and the matching bay panel
 * is found through that level's bay. Setters write either into Options or through to the base
 * class.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;

namespace Ixrodor.Designer.LegacyData
{
    //*************************************************************************

    /// <summary>
    /// Scaffolding panel bay level data
    /// </summary>
    [DataContract]
    public class ScafLevelPanel: ScafBayPanel
    {
        public ScafLevelPanel()
        {
        }

        /// <summary>
        /// Builds a level panel from a bay-wide panel using only base state. The level-specific db
        /// values declared here stay null, so the getters fall through to the level and bay panel
        /// sources.
        /// </summary>
        public ScafLevelPanel(ScafBayPanel other) : base(other)
        {
        }

        /// <summary>
        /// Copies the stored db values of another level panel on top of the base copy, so the new
        /// panel resolves the same explicit overrides as the source.
        /// </summary>
        public ScafLevelPanel(ScafLevelPanel other) : base(other)
        {
            dbAccessEnd = other.dbAccessEnd;
            dbLedgerNodeIndex = other.dbLedgerNodeIndex;
            dbAccessVerticalType = other.dbAccessVerticalType;
            dbHasAccessGate = other.dbHasAccessGate;
            dbVBraceNumNodesHigh = other.dbVBraceNumNodesHigh;
            dbVBraceStartNodeIndex = other.dbVBraceStartNodeIndex;
            dbNettingNumNodes = other.dbNettingNumNodes;
            dbHasLedger = other.dbHasLedger;
            dbHasGuardrail = other.dbHasGuardrail;
            dbHasToeboard = other.dbHasToeboard;
            dbHasVBrace = other.dbHasVBrace;
            dbHasSideBracket = other.dbHasSideBracket;
            dbHasNetting = other.dbHasNetting;
            dbTieSide = other.dbTieSide;
            dbJackSide = other.dbJackSide;
        }
        
        /// <summary>
        /// Each stored value is nullable, and null means not set, which lets the matching getter
        /// move on to the next source in its chain.
        /// </summary>
        [DataMember] public bool? dbHasSideBracket { get; set; }
        [DataMember] public int? dbAccessEnd { get; set; }
        [DataMember] public int? dbNettingNumNodes { get; set; }
        [DataMember] public int? dbLedgerNodeIndex { get; set; }
        [DataMember] public int? dbAccessVerticalType { get; set; }
        [DataMember] public bool? dbHasAccessGate { get; set; }
        [DataMember] public int? dbVBraceStartNodeIndex { get; set; }
        [DataMember] public int? dbVBraceNumNodesHigh { get; set; }
		
		#region Parent OwnerBay
		
		/// <summary>
		/// Returns null when this panel does not sit under a bay level, rather than throwing.
		/// </summary>
		public override ScafBay OwnerBay { get { return OwnerBayLevel == null ? (ScafBay)null : OwnerBayLevel.OwnerBay; } }
		
		/// <summary>
		/// Yields null when ParentElement is missing or is not a ScafBayLevel, and every
		/// inheritance step below checks for that null.
		/// </summary>
		public ScafBayLevel OwnerBayLevel
		{
		    // ReSharper disable once MergeCastWithTypeCheck
		    get { return ParentElement as ScafBayLevel; }
		}

        /// <summary>
        /// Finds the bay-wide panel on the same side as this one, taking the first match in
        /// BayPanels. The result is null when there is no level, no bay, or no panel with a
        /// matching ParentSide.
        /// </summary>
        public ScafBayPanel OwnerBayPanel { get { return OwnerBayLevel?.OwnerBay?.BayPanels.FirstOrDefault(x => x.ParentSide == ParentSide); } }
		
		#endregion
		
        public override bool Skip
        {
            // An Options flag wins, then the stored dbSkip, then the bay panel's Skip, and
            // base.Skip is used only when none of those exist.
            get { return Options?.IsSkipped ?? dbSkip ?? OwnerBayPanel?.Skip ?? base.Skip; }
            set { Options.IsSkipped = value; }
        }

        public eUsedSide AccessSide
        {
            // dbAccessEnd is stored as an int and cast to eUsedSide. When neither Options nor the
            // stored value is present, the result is the enum's default value.
            get { return Options?.AccessSide ?? (dbAccessEnd.HasValue ? (eUsedSide)dbAccessEnd.Value : default(eUsedSide?)) ?? default(eUsedSide); }
            set { Options.AccessSide = value; }
        }
		
        public int NettingNumNodes
        {
            get
            {
                // An explicit Options value or a stored node count is returned as is, without the
                // level-based calculation below.
                int? val = Options?.FallProtectionOptions?.NettingNumNodes ?? dbNettingNumNodes;
                if (val.HasValue)
                    return val.Value;

                // The count is derived from the level's node count but never drops below what the
                // guardrail needs. For example, with NumLevelNodes 4 and NumGuardrailNodes 2, a
                // top level gives Max(3, 2) = 3, while any other level gives Max(4, 3) = 4.
                if (OwnerBayLevel != null)
                {
                    if (OwnerBayLevel.IsTopLevel())
                        return Math.Max(OwnerBayLevel.NumLevelNodes - 1, NumGuardrailNodes);

                    return Math.Max(OwnerBayLevel.NumLevelNodes, NumGuardrailNodes + 1);
                }

                // Without an owning level, the application-wide default node count is used.
                return Settings.Default.NumLevelNodes;
            }
            set
            {
                Options.GetFallProtectionOptions().NettingNumNodes = value;
            }
        }

        public int BaseNodeIndex
        {
            // When nothing sets the base offset, it defaults to node 0.
            get { return Options?.BaseNodeOffset ?? dbLedgerNodeIndex ?? 0; }
            set { Options.BaseNodeOffset = value; }
        }

        public int VBraceStartNodeIndex
        {
            get { return Options?.FaceBraceOptions?.StartNodeOffset ?? dbVBraceStartNodeIndex ?? 0; }
            set { Options.GetFaceBraceOptions().StartNodeOffset = value; }
        }

        public int VBraceNumNodesHigh
        {
            get
            {
                // Without an explicit height, the brace spans all the nodes of the owning level,
                // or the default node count when there is no level.
                int? val = Options?.FaceBraceOptions?.NumNodesHigh ?? dbVBraceNumNodesHigh;
                if (val.HasValue)
                    return val.Value;

                if (OwnerBayLevel != null)
                    return OwnerBayLevel.NumLevelNodes;

                return Settings.Default.NumLevelNodes;
            }
            set { Options.GetFaceBraceOptions().NumNodesHigh = value; }
        }

        public override eBraceType BraceType
        {
            // Unlike most chains here, the last fallback is eBraceType.Fixed rather than
            // base.BraceType.
            get { return Options?.FaceBraceOptions?.BraceType ?? (dbBraceType.HasValue ? (eBraceType)dbBraceType.Value : (eBraceType?)null) ?? OwnerBayPanel?.BraceType ?? eBraceType.Fixed; }
            set { Options.GetFaceBraceOptions().BraceType = value; }
        }

        public override double LedgerLength
        {
            get { return Options?.LedgerOptions?.Length ?? dbLedgerLength ?? OwnerBayPanel?.LedgerLength ?? base.LedgerLength; }
            set { base.LedgerLength = value; }
        }

        public override string SkipGuardrailNodes
        {
            // Options is not consulted here, and the result is null when neither this panel nor
            // the bay panel has a guardrail configuration.
            get { return dbGuardrailConfig ?? OwnerBayPanel?.SkipGuardrailNodes; }
            set { base.SkipGuardrailNodes = value; }
        }

        public override double GuardrailLength
        {
            get { return Options?.GuardrailOptions?.Length ?? dbGuardrailLength ?? OwnerBayPanel?.GuardrailLength ?? base.GuardrailLength; }
            set { base.GuardrailLength = value; }
        }

        public override string LedgerMaterialID
        {
            // The bay panel's material ID is inherited only when its ledger type equals this
            // panel's resolved LedgerType; otherwise the base value is used. This keeps a material
            // ID from being paired with a ledger type it was not chosen for.
            get { return Options?.LedgerOptions?.MaterialID ?? dbLedgerMaterialID ?? (OwnerBayPanel != null && OwnerBayPanel.LedgerType == LedgerType ? OwnerBayPanel.LedgerMaterialID : base.LedgerMaterialID); }
            set { base.LedgerMaterialID = value; }
        }

        public override string GuardrailMaterialID
        {
            // Follows the same rule as LedgerMaterialID: the bay panel's guardrail material ID is
            // used only when both panels resolve to the same GuardrailLedgerType.
            get { return Options?.GuardrailOptions?.MaterialID ?? dbGuardrailMaterialID ?? (OwnerBayPanel != null && OwnerBayPanel.GuardrailLedgerType == GuardrailLedgerType ? OwnerBayPanel.GuardrailMaterialID : base.GuardrailMaterialID); }
            set { base.GuardrailMaterialID = value; }
        }

        public override eHorizontalType LedgerType
        {
            get { return Options?.LedgerOptions?.MaterialType ?? (dbLedgerType.HasValue ? (eHorizontalType)dbLedgerType.Value : (eHorizontalType?)null) ?? OwnerBayPanel?.LedgerType ?? base.LedgerType; }
            set { base.LedgerType = value; }
        }

        public override eHorizontalType GuardrailLedgerType
        {
            get { return Options?.GuardrailOptions?.MaterialType ?? (dbGuardrailLedgerType.HasValue ? (eHorizontalType)dbGuardrailLedgerType.Value : (eHorizontalType?)null) ?? OwnerBayPanel?.GuardrailLedgerType ?? base.GuardrailLedgerType; }
            set { base.GuardrailLedgerType = value; }
        }

        public override eGuardrailType GuardrailType
        {
            // The level's GuardrailType is used only when the level has its own stored
            // dbGuardrailType. Otherwise the chain skips the level and inherits from the bay
            // panel, so a level default cannot hide the bay-wide choice.
            get { return Options?.FallProtectionOptions?.GuardrailType ?? (dbGuardrailType.HasValue ? (eGuardrailType)dbGuardrailType.Value : (eGuardrailType?)null) ?? (OwnerBayLevel != null && OwnerBayLevel.dbGuardrailType.HasValue ? OwnerBayLevel.GuardrailType : default(eGuardrailType?)) ?? OwnerBayPanel?.GuardrailType ?? base.GuardrailType; }
            set { base.GuardrailType = value; }
        }

        public override eToeboardType ToeboardType
        {
            // Uses the same pattern as GuardrailType: the level takes part only through its own
            // stored dbToeboardType.
            get { return Options?.FallProtectionOptions?.ToeboardType ?? (dbToeboardType.HasValue ? (eToeboardType)dbToeboardType.Value : (eToeboardType?)null) ?? (OwnerBayLevel != null && OwnerBayLevel.dbToeboardType.HasValue ? OwnerBayLevel.ToeboardType : default(eToeboardType?)) ?? OwnerBayPanel?.ToeboardType ?? base.ToeboardType; }
            set { base.ToeboardType = value; }
        }

        public override eTieType TieType
        {
            // Level-stored tie types come before the bay panel, and the level's value is read only
            // when dbTieType is present on it.
            get { return Options?.TieSupportOptions?.TieType ?? (dbTieType.HasValue ? (eTieType)dbTieType.Value : (eTieType?)null) ?? (OwnerBayLevel != null && OwnerBayLevel.dbTieType.HasValue ? OwnerBayLevel.TieType : default(eTieType?)) ?? OwnerBayPanel?.TieType ?? base.TieType; }
            set { base.TieType = value; }
        }

        public override eDiagonalDirection VBraceDirection
        {
            // The level's brace direction is inherited only when the level stores one explicitly;
            // otherwise the bay panel or base value applies.
            get { return Options?.FaceBraceOptions?.BraceDirection ?? (dbVBraceDirection.HasValue ? (eDiagonalDirection)dbVBraceDirection.Value : (eDiagonalDirection?)null) ?? (OwnerBayLevel != null && OwnerBayLevel.dbVBraceDirection.HasValue ? OwnerBayLevel.VBraceDirection : default(eDiagonalDirection?)) ?? OwnerBayPanel?.VBraceDirection ?? base.VBraceDirection; }
            set { base.VBraceDirection = value; }
        }

        public override bool HasLedger
        {
            // The level's dbLedgerSides is read as an eSide flag mask, and this panel has a ledger
            // exactly when ParentSide is among the flags. Without a mask, the bay panel decides,
            // and with no bay panel the ledger defaults to present.
            get { return Options?.HasLedger ?? dbHasLedger ?? (OwnerBayLevel != null && OwnerBayLevel.dbLedgerSides.HasValue ? ((eSide)OwnerBayLevel.dbLedgerSides.Value).HasFlag(ParentSide) : OwnerBayPanel?.HasLedger ?? true); }
            set { base.HasLedger = value; }
        }

        public override bool HasGuardrail
        {
            // Without explicit data, a guardrail is inherited only from a bay panel that has one,
            // and only on a planked level above ground, or when there is no level at all. With no
            // bay panel, the result is false.
            get { return Options?.HasGuardrail ?? dbHasGuardrail ?? (OwnerBayLevel != null && OwnerBayLevel.dbGuardrailSides.HasValue ? ((eSide)OwnerBayLevel.dbGuardrailSides.Value).HasFlag(ParentSide) : (OwnerBayLevel == null || (OwnerBayLevel.IsPlanked && !OwnerBayLevel.IsGroundLevel())) && (OwnerBayPanel != null && OwnerBayPanel.HasGuardrail)); }
            set { base.HasGuardrail = value; }
        }

        public override bool HasToeboard
        {
            // The toeboard is derived, not stored. It is excluded by child-safe or mesh
            // guardrails, by netting, and by an unplanked level. It is excluded only when the bay
            // panel explicitly stores a toeboard value that is off. Finally, the panel must have a
            // guardrail. Each of these checks goes through another resolved property rather than
            // the raw stored values.
            get { return Options?.HasToeboard ?? dbHasToeboard ?? (GuardrailType != eGuardrailType.ChildSafeGuardrail && GuardrailType != eGuardrailType.MeshGuard  && !HasNetting && (OwnerBayLevel == null || OwnerBayLevel.IsPlanked) && (OwnerBayPanel == null || OwnerBayPanel.dbHasToeboard == null || OwnerBayPanel.HasToeboard) && HasGuardrail); }
            set { base.HasToeboard = value; }
        }

        public override bool HasVBrace
        {
            // Uses the level's vertical brace side mask when present. Otherwise the panel inherits
            // only if the level allows it through CanInheritVBrace and the bay panel, if any, has
            // a brace.
            get { return Options?.HasFaceBrace ?? dbHasVBrace ?? (OwnerBayLevel != null && OwnerBayLevel.dbVerticalBraceSides.HasValue ? ((eSide)OwnerBayLevel.dbVerticalBraceSides.Value).HasFlag(ParentSide) : (OwnerBayLevel == null || OwnerBayLevel.CanInheritVBrace()) && (OwnerBayPanel == null || OwnerBayPanel.HasVBrace)); }
            set { base.HasVBrace = value; }
        }

        public override bool HasNetting
        {
            // Without Options, a stored value, or a level netting mask, netting follows the bay
            // panel and is false when there is no bay panel.
            get { return Options?.HasNetting ?? dbHasNetting ?? (OwnerBayLevel != null && OwnerBayLevel.dbNettingSides.HasValue ? ((eSide)OwnerBayLevel.dbNettingSides.Value).HasFlag(ParentSide) : OwnerBayPanel != null && OwnerBayPanel.HasNetting); }
            set { base.HasNetting = value; }
        }

        public bool HasSideBracket
        {
            // Falls back to whether the level's BracketSides flags include this side, or false
            // when there is no level.
            get { return Options?.HasSideBracket ?? dbHasSideBracket ?? OwnerBayLevel?.BracketSides.HasFlag(ParentSide) ?? false; }
            set { Options.HasSideBracket = value; }
        }

        public override eUsedSide TieSide
        {
            get
            {
                // An explicit tie side from Options or storage wins; the stored int is cast to
                // eUsedSide.
                eUsedSide? val = Options?.TieSides ?? (dbTieSide.HasValue ? (eUsedSide)dbTieSide.Value : (eUsedSide?)null);
                if (val.HasValue)
                    return val.Value;

                if (OwnerBayLevel != null)
                {
                    // Derives which ends carry ties from the level's TieSides flags for ParentSide
                    // and the side after it. Both flags give Both, only ParentSide gives Start,
                    // only the next side gives End, and neither gives None.
                    if (OwnerBayLevel.TieSides.HasFlag(ParentSide))
                    {
                        if (OwnerBayLevel.TieSides.HasFlag(ParentSide.NextSide()))
                            // TIE support installed at both ends of this member. 
                            return eUsedSide.Both;

                        return eUsedSide.Start;
                    }

                    if (OwnerBayLevel.TieSides.HasFlag(ParentSide.NextSide()))
                        return eUsedSide.End;
                }

                return eUsedSide.None;
            }
            set { base.TieSide = value; }
        }

        public override eUsedSide SplitGuardrailSide
        {
            // Follows the usual chain; the stored split side is an int cast to eUsedSide before
            // the bay panel and base are consulted.
            get { return Options?.GuardrailOptions?.SplitSide ?? (dbSplitGuardrailSide.HasValue ? (eUsedSide)dbSplitGuardrailSide.Value : (eUsedSide?)null) ?? OwnerBayPanel?.SplitGuardrailSide ?? base.SplitGuardrailSide; }
            set { base.SplitGuardrailSide = value; }
        }

        public override eUsedSide SplitLedgerSide
        {
            get { return Options?.LedgerOptions?.SplitSide ?? (dbSplitLedgerSide.HasValue ? (eUsedSide)dbSplitLedgerSide.Value : (eUsedSide?)null) ?? OwnerBayPanel?.SplitLedgerSide ?? base.SplitLedgerSide; }
            set { base.SplitLedgerSide = value; }
        }

        public override double SplitLedgerLength
        {
            // The split length is read from the nested SplitOptions under LedgerOptions, so it is
            // skipped when either level of options is missing.
            get { return Options?.LedgerOptions?.SplitOptions?.Length ?? dbSplitLedgerLength ?? OwnerBayPanel?.SplitLedgerLength ?? base.SplitLedgerLength; }
            set { base.SplitLedgerLength = value; }
        }

        public override string SplitLedgerMaterialID
        {
            get { return Options?.LedgerOptions?.SplitOptions?.MaterialID ?? dbSplitLedgerMaterialID ?? OwnerBayPanel?.SplitLedgerMaterialID ?? base.SplitLedgerMaterialID; }
            set { base.SplitLedgerMaterialID = value; }
        }

        /// <summary>
        /// Always true for this type, letting callers tell level panels apart from bay-wide panels.
        /// </summary>
        public override bool IsLevelPanel { get { return true; } }
    }
}
