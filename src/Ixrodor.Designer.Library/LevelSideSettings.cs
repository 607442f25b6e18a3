/*
 * Resolves per-side scaffold settings for one level of a bay. It keeps up to four LevelFace
 * overrides, one per layout side, in the shared Items collection, and the indexer locks Items on
 * every read and write. Most getters walk a fallback chain: the level's own face, then the
 * top-level or bay-face side options, then the level's and the bay's options, and finally a global
 * SettingsManager default. Guardrail counts, node counts and brace direction then combine these
 * resolved values with the level's guardrail sides and index.
 */
using System;
using System.Collections;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using FluentValidation;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using LiteDB;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// The parent settings container that holds all 4 faces of a level.
    /// </summary>
    public class LevelSideSettings : BaySideSettings
    {
        /// <summary>
        /// The selected face to make configurations.
        /// </summary>
        public LevelFace this[LayoutSides side]
        {
            // Returns the first face whose ParentSide matches, or null when that side has no local
            // override yet.
            get { lock (Items) return (LevelFace)Items.FirstOrDefault(x => x.ParentSide == side); }
            // The setter appends and never replaces, so callers in this class assign only after
            // the getter has returned null.
            set
            {
                // The side argument overrides any ParentSide already set on the value.
                value.ParentSide = side;
                lock (Items) Items.Add(value);
            }
        }

        /// <summary>
        /// Derived through the level, so it is null until ParentLevel is assigned.
        /// </summary>
        public Bay ParentBay => ParentLevel?.ParentBay;
        public BayLevel ParentLevel { get; set; }

        /// <summary>
        /// Creates only the missing faces, with fixed indices Left 0, Front 1, Right 2 and Back 3,
        /// and leaves existing faces untouched.
        /// </summary>
        public override void AddAllFaces()
        {
            if (this[LayoutSides.Left] == null)
            {
                this[LayoutSides.Left] = new LevelFace { ParentSide = LayoutSides.Left, Index = 0 };
            }
            if (this[LayoutSides.Front] == null)
            {
                this[LayoutSides.Front] = new LevelFace { ParentSide = LayoutSides.Front, Index = 1 };
            }
            if (this[LayoutSides.Right] == null)
            {
                this[LayoutSides.Right] = new LevelFace { ParentSide = LayoutSides.Right, Index = 2 };
            }
            if (this[LayoutSides.Back] == null)
            {
                this[LayoutSides.Back] = new LevelFace { ParentSide = LayoutSides.Back, Index = 3 };
            }
        }

        #region Guardrail commands

        /// <summary>
        /// Feature sides are stored on the parent level rather than on this container.
        /// </summary>
        public override SideFeatureSettings FeatureSideSettings => ParentLevel?.SideFeatureSettings;

        protected override bool CanUseFallProtection(LayoutSides side)
        {
            // Fall protection applies only when the level requires it on this side and that side
            // has no loading-side or working-side value; a null or default value counts as unset.
            return (ParentLevel?.RequiresFallProtection(side) ?? false)
                && GetSideFeatureValue(SideFeature.LoadingSide, side).IsNullOrDefault()
                && GetSideFeatureValue(SideFeature.WorkingSide, side).IsNullOrDefault();
        }

        protected internal override bool? GetSideFeatureLocalValue(SideFeature feature, LayoutSides side)
        {
            // Tries the face's local value first, then the level's side options; a face that
            // exists but returns null still falls through to the level.
            return this[side]?.GetFeatureLocalValue(feature) ?? ParentLevel?.SideOptions?.GetFeatureLocalValue(feature);
        }

        public override void SetFeatureSides(SideFeature feature, FeatureSides sides)
        {
            // Iterates a copied list of every layout side.
            foreach (var s in TransformLayout.AllLayoutSides.ToList())
            {
                // Only sides whose requested value differs from the current effective value get a
                // local override, so sides that already match stay free of new faces.
                if (sides[s] != GetSideFeatureValue(feature, s))
                {
                    // Creates a face only when the side has none, which keeps the append-only
                    // indexer setter from adding a second face.
                    this[s] ??= new LevelFace(){ParentSide = s}; // Create new
                    this[s].SetFeatureValue(feature, sides[s]);
                }
            }
        }

        public override void ResetSideFeatures(SideFeature feature)
        {
            // The base reset runs first, then passing null clears the feature on the level's
            // stored settings.
            base.ResetSideFeatures(feature);
            FeatureSideSettings?.SetFeatureSides(feature, null);
        }

        #endregion

        #region Get node options

        // Gets the local level face if it exists, otherwise the parent side face
        public BayFace GetFaceOrParent(LayoutSides side) => this[side] ?? GetParentFace(side);
        /// <summary>
        /// The same side of the parent bay, or null when there is no bay.
        /// </summary>
        public BayFace GetParentFace(LayoutSides side) => ParentBay?.SideSettings[side];

        // Checks whether the parent level is the top level
        private bool isParentTopLevel => ParentLevel?.IsTopLevel() ?? false;
        /// <summary>
        /// Options the bay defines for its top level, which replace the bay-face options when this
        /// level is the top one.
        /// </summary>
        private BayLevelOptions topLevelOptions => ParentBay?.TopLevelOptions;
        // Checks whether to use the top level options installed
        private bool hasTopLevelOptions => isParentTopLevel && topLevelOptions != null;

        // Gets the top level options if they apply, otherwise the parent face options
        private SideOptions GetParentSideOptions(LayoutSides side) =>
            !hasTopLevelOptions ? GetParentFace(side)?.SideOptions : topLevelOptions?.SideOptions;

        /// <summary>
        /// Takes the Items lock for the whole check-and-create, so two callers cannot both add a
        /// face for the side; the indexer's inner lock re-enters the same monitor.
        /// </summary>
        public override BayFace GetOrCreateFace(LayoutSides side)
        {
            lock (Items) return this[side] ?? (this[side] = new LevelFace { ParentSide = side, Index = side.GetItemIndex()});
        }

        /// <summary>
        /// Precedence is the level face, then the parent side options, then the bay face's own
        /// ledger options, then level and bay side options; null when none is set.
        /// </summary>
        public override HorizontalOptions GetLedgerOptions(LayoutSides side) =>
            this[side]?.LedgerOptions ??
            GetParentSideOptions(side)?.LedgerOptions ??
            GetParentFace(side)?.LedgerOptions ??
            ParentLevel?.SideOptions?.LedgerOptions ??
            ParentBay?.SideOptions?.LedgerOptions;

        public override HorizontalOptions GetGuardrailOptions(LayoutSides side) =>
            this[side]?.GuardrailOptions ??
            GetParentSideOptions(side)?.GuardrailOptions ??
            GetParentFace(side)?.SideOptions?.GuardrailOptions ??
            ParentLevel?.SideOptions?.GuardrailOptions ??
            ParentBay?.SideOptions?.GuardrailOptions;

        /// <summary>
        /// Unlike the ledger and guardrail chains, this one reads bracket options from the face's
        /// SideOptions.
        /// </summary>
        public override HorizontalOptions GetBracketOptions(LayoutSides side) =>
            this[side]?.SideOptions?.BracketOptions ??
            GetParentSideOptions(side)?.BracketOptions ??
            GetParentFace(side)?.SideOptions?.BracketOptions ??
            ParentLevel?.SideOptions?.BracketOptions ??
            ParentBay?.SideOptions?.BracketOptions;

        public override FallProtectionOptions GetFallProtectionOptions(LayoutSides side) =>
            this[side]?.SideOptions?.FallProtectionOptions ??
            GetParentSideOptions(side)?.FallProtectionOptions ??
            GetParentFace(side)?.SideOptions?.FallProtectionOptions ??
            ParentLevel?.FallProtectionOptions ??
            ParentBay?.SideOptions?.FallProtectionOptions;

        public override BracingOptions GetBracingOptions(LayoutSides side) =>
            this[side]?.SideOptions?.BracingOptions ??
            GetParentSideOptions(side)?.BracingOptions ??
            GetParentFace(side)?.SideOptions?.BracingOptions ??
            ParentLevel?.SideOptions?.BracingOptions ??
            ParentBay?.SideOptions?.BracingOptions;

        public override TieOptions GetTieOptions(LayoutSides side) =>
            this[side]?.SideOptions?.TieOptions ??
            GetParentSideOptions(side)?.TieOptions ??
            GetParentFace(side)?.SideOptions?.TieOptions ??
            ParentLevel?.SideOptions?.TieOptions ??
            ParentBay?.SideOptions?.TieOptions;

        /// <summary>
        /// An explicit material on the level face wins through MaterialHelper; otherwise the first
        /// MaterialType found up the chain is used, and the enum default if none is.
        /// </summary>
        public override HorizontalTypes GetLedgerType(LayoutSides side) =>
            MaterialHelper.GetHorizontalType(this[side]?.LedgerOptions?.Material) ??
            this[side]?.LedgerOptions?.MaterialType ??
            GetParentSideOptions(side)?.LedgerOptions?.MaterialType ??
            GetParentFace(side)?.SideOptions?.LedgerOptions?.MaterialType ??
            ParentLevel?.SideOptions?.LedgerOptions?.MaterialType ??
            ParentBay?.SideSettings[side]?.LedgerOptions?.MaterialType ??
            ParentBay?.SideOptions?.LedgerOptions?.MaterialType ?? default;

        /// <summary>
        /// Tries explicit material and material types first, then converts the resolved guardrail
        /// type. As a last step it copies the ledger type, but only for the four ledger kinds: a
        /// LedgerPipe ledger yields a LedgerPipe guardrail, and any other ledger type yields the
        /// default.
        /// </summary>
        public override HorizontalTypes GetGuardrailMaterialType(LayoutSides side) =>
            MaterialHelper.GetHorizontalType(this[side]?.GuardrailOptions?.Material) ??
            GetParentSideOptions(side)?.GuardrailOptions?.MaterialType ??
            GetParentFace(side)?.SideOptions?.GuardrailOptions?.MaterialType ??
            GetGuardrailOptions(side)?.MaterialType ??
            MaterialHelper.ConvertToHorizontalType(
                GetFallProtectionOptions(side)?.GuardrailType ??
                this[side]?.FallProtectionOptions?.GuardrailType ??
                GetParentSideOptions(side)?.GuardrailType ??
                GetParentFace(side)?.GuardrailType ??
                ParentLevel?.GuardrailType ??
                ParentBay?.GuardrailType) ??
            GetLedgerType(side) switch
            {
                HorizontalTypes.LedgerAngle => HorizontalTypes.LedgerAngle,
                HorizontalTypes.LedgerPipe => HorizontalTypes.LedgerPipe,
                HorizontalTypes.LedgerPlankRect => HorizontalTypes.LedgerPlankRect,
                HorizontalTypes.LedgerPlankC => HorizontalTypes.LedgerPlankC,
                _ => default,
            };

        /// <summary>
        /// Ends at the global SettingsManager value, so it always returns a type.
        /// </summary>
        public override GuardrailType GetGuardrailType(LayoutSides side) =>
            this[side]?.FallProtectionOptions?.GuardrailType ??
            GetParentSideOptions(side)?.GuardrailType ??
            GetParentFace(side)?.GuardrailType ??
            ParentLevel?.GuardrailType ??
            ParentBay?.GuardrailType ?? SettingsManager.GuardrailType;

        public override ToeBoardType GetToeBoardType(LayoutSides side) =>
            this[side]?.FallProtectionOptions?.ToeBoardType ??
            GetParentSideOptions(side)?.ToeBoardType ??
            GetParentFace(side)?.ToeBoardType ??
            ParentLevel?.ToeBoardType ??
            ParentBay?.ToeBoardType ?? SettingsManager.ToeBoardType;

        public override TieType GetTieType(LayoutSides side) =>
            this[side]?.TieOptions?.TieType ??
            GetParentSideOptions(side)?.TieOptions?.TieType ??
            GetParentFace(side)?.TieOptions?.TieType ??
            ParentLevel?.TieOptions?.TieType ??
            ParentBay?.TieOptions?.TieType ??
            SettingsManager.TieType;

        public override BraceType GetBraceType(LayoutSides side) =>
            this[side]?.SideOptions?.BracingOptions?.BraceType ??
            GetParentSideOptions(side)?.BraceType ??
            GetParentFace(side)?.BraceType ??
            ParentLevel?.VerticalBraceType ??
            ParentBay?.VerticalBraceType ?? SettingsManager.BraceType;

        /// <summary>
        /// Without both a bay and a level there is nothing to resolve, so the enum default is
        /// returned.
        /// </summary>
        public override HeadDirection GetBraceDirection(LayoutSides side)
        {
            if (ParentBay == null || ParentLevel == null)
            {
                return default;
            }
            // The parent direction comes from the bay face's bracing options, then the level, then
            // the bay's own side settings.
            var pDirection = GetParentFace(side)?.SideOptions?.BracingOptions?.VerticalBraceDirection
                             ?? (ParentLevel?.VerticalBraceDirection ?? ParentBay.SideSettings.GetBraceDirection(side));
            // Opposite alternates by level index: level 2 resolves to Set, level 3 to Mirrored, so
            // bracing flips on each level.
            var parentDirection = pDirection == HeadDirection.Opposite
                ? (ParentLevel.Index.IsEven() ? HeadDirection.Set : HeadDirection.Mirrored)
                : pDirection;
            // A direction set on the level face overrides the computed parent direction, including
            // the Opposite alternation.
            return this[side]?.SideOptions?.BracingOptions?.VerticalBraceDirection ?? parentDirection;
        }

        /// <summary>
        /// Zero when the side has no face.
        /// </summary>
        public int GetBaseNodeOffset(LayoutSides side) => this[side]?.BaseNodeOffset ?? 0;

        public int GetLedgerNodeOffset(LayoutSides side) =>
            GetBaseNodeOffset(side) + this[side]?.LedgerNodeOffset ?? 0;

        public int GetGuardrailNodeOffset(LayoutSides side) =>
            GetBaseNodeOffset(side) + this[side]?.GuardrailNodeOffset ?? 0;

        public int GetVerticalBraceNodeOffset(LayoutSides side) =>
            GetBaseNodeOffset(side) + this[side]?.VerticalBraceNodeOffset ?? 0;

        /// <summary>
        /// When no bracing node count is set, uses the start-node count on the side where the brace
        /// tops out.
        /// </summary>
        public int GetVerticalBraceNumNodes(LayoutSides side) =>
            this[side]?.SideOptions?.BracingOptions?.NumNodesHigh ??
            GetParentSideOptions(side)?.BracingOptions?.NumNodesHigh ??
            ParentLevel?.SideOptions?.BracingOptions?.NumNodesHigh ??
            GetNumLevelNodes(GetVerticalBraceTopSide(side), LayoutPosition.Left);

        private LayoutSides GetVerticalBraceTopSide(LayoutSides side) {
            // Picks the right-hand neighbour only when the face's BraceDirection is Set; with no
            // face, or any other direction, it picks the left neighbour.
            return this[side]?.BraceDirection == HeadDirection.Set ? side.RightSide() : side.LeftSide();
        }

        public int GetNumGuardrails(LayoutSides side)
        {
            // Returns 0 when the face is skipped, there is no level, no guardrail sides are
            // flagged, or neither this side nor either adjacent side is flagged.
            if ((this[side]?.Skip ?? false) ||
                ParentLevel == null || ParentLevel.GuardrailSides == 0 || (!ParentLevel.GuardrailSides.HasFlag(side) && !ParentLevel.GuardrailSides.HasFlag(side.LeftSide())
                                                         && !ParentLevel.GuardrailSides.HasFlag(side.RightSide())))
            {
                return 0;
            }

            // This side is not flagged but a neighbour is; the count is still 0 when the left
            // neighbour's bay face splits Left or the right neighbour's splits Right.
            if (!ParentLevel.GuardrailSides.HasFlag(side) &&
                (ParentBay.SideSettings[side.LeftSide()]?.GuardrailSplitSide == LayoutPosition.Left ||
                 ParentBay.SideSettings[side.RightSide()]?.GuardrailSplitSide == LayoutPosition.Right))
            {
                return 0;
            }

            var num = this[side]?.SideOptions?.NumGuardrails ??
                      GetParentSideOptions(side)?.NumGuardrails ??
                      ParentLevel?.SideOptions?.NumGuardrails ??
                      ParentBay?.NumGuardrails ?? SettingsManager.NumGuardrails;
            // Types up to Netting keep the full count; later types are capped at two, so 3 becomes
            // 2.
            return GetGuardrailType(side) <= GuardrailType.Netting
                ? num
                : Math3D.MathLib.Min(num, 2);
        }

        public int GetNumGuardrails(LayoutCorners corner)
        {
            var (left, right) = corner.GetLayoutSides();
            // Zero unless at least one of the corner's two sides is flagged directly; the
            // adjacency rule of the side overload is not applied at this step.
            if (ParentLevel == null || ParentLevel.GuardrailSides == 0 || (!ParentLevel.GuardrailSides.HasFlag(left) && !ParentLevel.GuardrailSides.HasFlag(right)))
            {
                return 0;
            }
            // The corner takes the larger count of its two sides.
            return Math3D.MathLib.Max(GetNumGuardrails(left), GetNumGuardrails(right));
        }

        public int GetNumMaxGuardrailNodes()
        {
            // Largest guardrail count over all sides of the level.
            return TransformLayout.AllLayoutSides.ToList().Select(x => GetNumGuardrails(x)).Max();
        }

        /// <summary>
        /// Gets the guardrail config list for which nodes contain a guardrail
        /// </summary>
        public BitArray GetGuardrailConfig(LayoutSides side)
        {
            var nodes = this[side]?.SideOptions?.GuardrailsConfig ??
                        GetParentSideOptions(side)?.GuardrailsConfig ??
                        ParentLevel?.SideOptions?.GuardrailsConfig ??
                        ParentBay?.SideOptions?.GuardrailsConfig;
            // No config anywhere means every guardrail position is enabled.
            if (nodes == null)
            {
                return new BitArray(GetNumGuardrails(side), true);
            }
            // A blank config means every position is disabled.
            if (String.IsNullOrWhiteSpace(nodes))
            {
                return new BitArray(GetNumGuardrails(side), false);
            }
            // Entries are 1-based positions: "1,3" with three guardrails gives true, false, true,
            // and numbers above the count are ignored.
            var nodesA = nodes.SplitToList<int>(',');
            return new BitArray(Enumerable.Range(1, GetNumGuardrails(side)).Select(x => nodesA.Contains(x)).ToArray());
        }

        public int GetNumLevelNodes(LayoutSides side, LayoutPosition position = LayoutPosition.Default)
        {
            // Without a level the global per-level node count is used.
            if (ParentLevel == null)
            {
                return SettingsManager.NodesPerLevel;
            }
            // Left gives the side's start count and Right its end count. Middle takes the larger
            // of the two and any other position the smaller, both at least 1. With a start of 4
            // and an end of 2, Middle gives 4 and Default gives 2.
            var num = position == LayoutPosition.Left
                ? ParentLevel.GetSideStartNumNodes(side)
                : position == LayoutPosition.Right
                    ? ParentLevel.GetSideEndNumNodes(side)
                    : position == LayoutPosition.Middle
                        ? Math3D.MathLib.Max(Math3D.MathLib.Max(ParentLevel.GetSideStartNumNodes(side),
                            ParentLevel.GetSideEndNumNodes(side)), 1)
                        : Math3D.MathLib.Max(Math3D.MathLib.Min(ParentLevel.GetSideStartNumNodes(side),
                            ParentLevel.GetSideEndNumNodes(side)), 1);
            return num;
        }

        public int GetNumLevelNodes(LayoutCorners corner)
        {
            // Uses the second side of the corner pair, counted at its start.
            return GetNumLevelNodes(corner.GetLayoutSides().Item2, LayoutPosition.Left);
        }

        #endregion

        #region Exchange Base Segment

        public override Segment3 GetBaseSegment(LayoutSides side)
        {
            var seg = ParentBay?.GetSideBaseSegment(side);
            // Lifts the bay's base segment along z by the level's height above the base; null when
            // there is no bay or segment.
            return seg?.Translate(0, 0, ParentLevel.GetBaseRelativeHeight());
        }

        #endregion
    }
}
