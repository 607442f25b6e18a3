/*
 * Represents one side of a bay level and resolves each side setting by falling back from its own
 * side options to the bay face on the same side, then to the parent level, then to the parent bay.
 * SetParent links the face to its level, and every fallback past the face's own options depends on
 * that link and on ParentSide. GetParentSideFeatureValue decides whether a side feature is on,
 * applying level rules such as planking and fall-protection requirements before it consults
 * inherited settings. Get3DPlane places the face in space at the level's base elevation.
 */
namespace Ixrodor.Designer.Library
{
    using Ixrodor.Designer.Core;
    using Ixrodor.Designer.Data;
    using Ixrodor.Designer.Math3D;
    using Ixrodor.Exchange.Core;
    using Ixrodor.Exchange.Data;
    using Ixrodor.Exchange.Library;
    using FluentValidation.Results;
    using System.Linq.Expressions;
    using static SideFeatureSettings;

    public class LevelFace : BayFace
    {
        public LevelFace() { }

        protected LevelFace(BaySideData entity) : base(entity)
        {
        }

        public LevelFace(BayFace other) : base(other)
        {
        }

        public static new LevelFace CreateFrom(BaySideData entity)
        {
            // Returns null for a null entity instead of building an empty face; the `new` modifier
            // hides the base class's factory of the same signature.
            return entity != null ? new LevelFace(entity) : null;
        }

        public static LevelFace CreateFrom(LevelFace other)
        {
            return other != null ? new LevelFace(other) : null;
        }

        public BayLevel ParentLevel { get; set; }

        public Bay ParentBay => ParentLevel?.ParentBay;

        /// <summary>
        /// Looks up the bay's own face for the same side; this is null when the side is unset or
        /// the level has no bay.
        /// </summary>
        public BayFace ParentBayFace => ParentSide != null ? ParentBay?.SideSettings[ParentSide.Value] : null;

        public override void SetParent(BaySideSettings sideSettings)
        {
            // A null argument passes this cast and clears ParentSideSettings, but ParentLevel and
            // ParentId keep their previous values.
            ParentSideSettings = (LevelSideSettings)sideSettings;
            if (sideSettings is LevelSideSettings levelSideSettings)
            {
                ParentLevel = levelSideSettings.ParentLevel;
                // ParentId mirrors the level's Id so the face record points at its level.
                ParentId = levelSideSettings.ParentLevel.Id;
            }
        }

        /// <summary>
        /// Resolution order is this face, then the bay face, then the level, then the bay, and
        /// finally true; for example, if Active is null and the bay face is inactive, this face is
        /// inactive even when its level is active.
        /// </summary>
        public override bool IsActive { get => Active ?? ParentBayFace?.Active ?? ParentLevel?.Active ?? ParentBay?.Active ?? true; set => Active = value; }

        /// <summary>
        /// The setter always writes to this face's own options object returned by GetSideOptions,
        /// never to a parent.
        /// </summary>
        public override HorizontalOptions LedgerOptions { get => SideOptions?.LedgerOptions ?? ParentBayFace?.GetPropertyValue(() => LedgerOptions) ?? ParentLevel?.SideOptions?.GetPropertyValue(() => LedgerOptions) ?? ParentBay?.SideOptions?.GetPropertyValue(() => LedgerOptions); set => GetSideOptions().LedgerOptions = value; }

        public override HorizontalTypes? LedgerType { get => LedgerOptions?.MaterialType ?? ParentBayFace?.LedgerOptions?.MaterialType ?? ParentLevel?.SideOptions?.LedgerOptions?.MaterialType ?? ParentBay?.LedgerType; set => base.LedgerType = value; }

        /// <summary>
        /// Falls back to the bay's LevelBaseNodeOffset rather than its own base offset, and ends at
        /// 0.
        /// </summary>
        public override int BaseNodeOffset { get => SideOptions.BaseNodeOffset ?? ParentBayFace?.BaseNodeOffset ?? ParentLevel?.BaseNodeOffset ?? ParentBay?.LevelBaseNodeOffset ?? 0; set => base.BaseNodeOffset = value; }

        /// <summary>
        /// An explicit BaseOffset wins; otherwise an own node offset is converted to a distance, so
        /// a node offset of 3 gives 3 × NodeSpacing; only when neither is set does the chain of
        /// parents apply, ending at zero distance.
        /// </summary>
        public override FxValue BaseOffset { get => SideOptions.BaseOffset ?? (SideOptions.BaseNodeOffset != null ? BaseNodeOffset * NodeSpacing : ParentBayFace?.SideOptions?.BaseOffset ?? ParentLevel?.BaseOffset ?? ParentBay?.LevelBaseOffset ?? FxValue.ZeroDistance); set => base.BaseOffset = value; }

        /// <summary>
        /// This and the next two node offsets follow the same four-level chain and default to 0.
        /// </summary>
        public override int GuardrailNodeOffset { get => SideOptions.GuardrailOptions?.BaseNodeOffset ?? ParentBayFace?.SideOptions?.GuardrailOptions?.BaseNodeOffset ?? ParentLevel?.SideOptions?.GuardrailOptions?.BaseNodeOffset ?? ParentBay?.SideOptions?.GuardrailOptions?.BaseNodeOffset ?? 0; set => base.GuardrailNodeOffset = value; }

        public override int LedgerNodeOffset { get => SideOptions.LedgerOptions?.BaseNodeOffset ?? ParentBayFace?.LedgerOptions?.BaseNodeOffset ?? ParentLevel?.SideOptions?.LedgerOptions?.BaseNodeOffset ?? ParentBay?.SideOptions?.LedgerOptions?.BaseNodeOffset ?? 0; set => base.LedgerNodeOffset = value; }

        public override int VerticalBraceNodeOffset { get => SideOptions.BracingOptions?.BaseNodeOffset ?? ParentBayFace?.SideOptions?.BracingOptions?.BaseNodeOffset ?? ParentLevel?.SideOptions?.BracingOptions?.BaseNodeOffset ?? ParentBay?.SideOptions?.BracingOptions?.BaseNodeOffset ?? 0; set => base.VerticalBraceNodeOffset = value; }

        public override GuardrailType? GuardrailType { get => SideOptions?.GuardrailType ?? ParentBayFace?.SideOptions?.GuardrailType ?? ParentLevel?.GuardrailType ?? ParentBay?.GuardrailType; set => base.GuardrailType = value; }

        public override HorizontalTypes? GuardrailMaterial { get => SideOptions?.GuardrailMaterial ?? ParentBayFace?.SideOptions?.GuardrailMaterial ?? ParentLevel?.GuardrailMaterial ?? ParentBay?.GuardrailMaterial; set => base.GuardrailMaterial = value; }

        public override int? NumGuardrails { get => SideOptions?.NumGuardrails ?? ParentBayFace?.SideOptions?.NumGuardrails ?? ParentLevel?.NumGuardrails ?? ParentBay?.NumGuardrails; set => base.NumGuardrails = value; }

        override public string GuardrailsConfig { get => SideOptions?.GuardrailsConfig ?? ParentBayFace?.SideOptions?.GuardrailsConfig ?? ParentLevel?.GuardrailsConfig ?? ParentBay?.GuardrailsConfig; set => base.GuardrailsConfig = value; }

        /// <summary>
        /// Unless set on this face or its bay face, guardrails reuse the ledger split options.
        /// </summary>
        override public HorizontalOptions GuardrailSplitOptions { get => GuardrailOptions?.SplitOptions ?? ParentBayFace?.GuardrailSplitOptions ?? LedgerSplitOptions; set => base.GuardrailSplitOptions = value; }

        public override ToeBoardType? ToeBoardType { get => SideOptions?.ToeBoardType ?? ParentBayFace?.SideOptions?.ToeBoardType ?? ParentLevel?.ToeBoardType ?? ParentBay?.ToeBoardType; set => base.ToeBoardType = value; }

        override public HorizontalOptions LedgerSplitOptions { get => LedgerOptions?.SplitOptions ?? ParentBayFace?.LedgerSplitOptions; set => base.LedgerSplitOptions = value; }

        public override BraceType? BraceType { get => SideOptions?.BracingOptions?.BraceType ?? ParentBayFace?.SideOptions?.BracingOptions?.BraceType ?? ParentLevel?.SideOptions?.BracingOptions?.BraceType ?? ParentBay?.VerticalBraceType; set => base.BraceType = value; }

        public override HeadDirection? BraceDirection { get => SideOptions?.BracingOptions?.VerticalBraceDirection ?? ParentBayFace?.SideOptions?.BracingOptions?.VerticalBraceDirection ?? ParentLevel?.VerticalBraceDirection ?? ParentBay?.VerticalBraceDirection; set => base.BraceDirection = value; }

        /// <summary>
        /// Reads only this face's bracing options, with no inheritance from the bay face, level or
        /// bay.
        /// </summary>
        override public int BraceStartNodeOffset { get => SideOptions?.BracingOptions?.BaseNodeOffset ?? 0; set => base.BraceStartNodeOffset = value; }

        /// <summary>
        /// Skips the bay face and bay; with no level value it uses the global nodes-per-level
        /// setting.
        /// </summary>
        public override int? NumBraceNodes { get => SideOptions?.BracingOptions?.NumNodesHigh ?? ParentLevel?.VerticalBraceNodes ?? SettingsManager.NodesPerLevel; set => base.NumBraceNodes = value; }

        protected override bool CanUseToeBoard()
        {
            // Toe boards are allowed only when the base rules allow them and the level requires
            // them on this side; without a level the answer is false, and a missing side is passed
            // as the default LayoutSides.
            return base.CanUseToeBoard() && (ParentLevel?.RequiresToeBoards(ParentSide ?? default(LayoutSides)) ?? false);
        }

        protected override bool CanUseFallProtection()
        {
            return base.CanUseFallProtection() && (ParentLevel?.RequiresFallProtection(ParentSide ?? default(LayoutSides)) ?? false);
        }

        protected override bool? GetParentSideFeatureValue(SideFeature feature)
        {
            // Without parent side settings or a side, null signals that no inherited value exists.
            if (ParentSideSettings == null || ParentSide == null)
                return null;

            if (feature == SideFeature.TieSupport)
            {
                // Tie support reads only the parent side settings and treats a missing value as
                // off, bypassing the level rules below.
                return ParentSideSettings?.FeatureSideSettings?.GetFeatureSides(feature)?.GetSideValue(ParentSide.Value) ?? false;
            }

            // An explicit per-side value on the level overrides every gating check that follows.
            var local = ParentLevel?.SideFeatureSettings?.GetFeatureSides(feature)?.GetSideValue(ParentSide.Value);
            if (local != null) return local;
            if (feature == SideFeature.Guardrail)
            {
                if (!CanUseFallProtection())
                    return false;
            }
            if (feature == SideFeature.ToeBoard)
            {
                if (!CanUseToeBoard())
                    return false;
            }
            if (feature == SideFeature.VerticalBrace)
            {
                // A vertical brace is blocked unless the level allows it or this face sets its own
                // brace height.
                if (ParentLevel?.CanUseVerticalBrace() != true && SideOptions?.BracingOptions?.NumNodesHigh == null)
                    return false;
            }
            // Working and loading sides need a planked level; an unknown planking state also
            // counts as not planked.
            if ((feature == SideFeature.WorkingSide || feature == SideFeature.LoadingSide) && ParentLevel?.IsPlanked != true)
            {
                return false;
            }

            // Inherited lookup order is the parent side settings, then the bay face's local value,
            // then the bay's per-side setting.
            var value = ParentSideSettings?.FeatureSideSettings?.GetFeatureSides(feature)?.GetSideValue(ParentSide.Value);
            if (value == null)
            {
                value = ParentBayFace?.GetFeatureLocalValue(feature)
                    ?? ParentBay?.SideFeatureSettings?.GetFeatureSides(feature)?.GetSideValue(ParentSide.Value);
            }
            if (value != null)
                return value;

            // When toe boards are not independent, a toe board with no inherited value mirrors
            // this face's guardrail value.
            if (feature == SideFeature.ToeBoard && !SettingsManager.IndependentToeBoards)
                return GetSideFeatureValue(SideFeature.Guardrail);

            return ParentBayFace?.GetFeatureLocalValue(feature)
                ?? ParentBay?.SideFeatureSettings?.GetFeatureSides(feature)?.GetSideValue(ParentSide.Value);
        }

        public override bool IndependentToeBoards()
        {
            // The bay's choice wins; without a bay the global setting applies.
            return ParentBay?.IndependentToeBoards() ?? SettingsManager.IndependentToeBoards;
        }

        public override Plane? Get3DPlane()
        {
            if (ParentLevel == null)
                return null;

            var elevation = ParentLevel.GetBaseElevation();
            var vertices = GetVerticals();
            if (vertices == null)
                return null;

            // The two base points at the level's elevation, plus a third point one unit above the
            // first, define a vertical plane through the face; a missing level or missing
            // verticals yields null.
            return Plane.CreateFromVertices(vertices.Value.Item1.BasePoint.SetZ(elevation), vertices.Value.Item2.BasePoint.SetZ(elevation), vertices.Value.Item1.BasePoint.SetZ(elevation).OffsetZ(1D));
        }
    }
}
