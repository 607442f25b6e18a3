using LiteDB;
using System;
using System.Linq;
using System.Linq.Expressions;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using Math = System.Math;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Bracket bay model
    /// </summary>
    public class BracketBay : Bay
    {
        /// <inheritdoc />
        public BracketBay()
        {
            // Every constructor sets this after the base constructor, so the type reads as a
            // bracket bay however the instance was built.
            BayType = Ixrodor.Exchange.Core.BayType.BracketBay;
        }

        /// <inheritdoc />
        protected BracketBay(BayData entity) : base(entity)
        {
            BayType = Ixrodor.Exchange.Core.BayType.BracketBay;
        }

        /// <inheritdoc />
        protected BracketBay(Bay other) : base(other)
        {
            BayType = Ixrodor.Exchange.Core.BayType.BracketBay;
        }

        /// <inheritdoc />
        public new static BracketBay CreateFrom(BayData entity) =>
            entity is null ? null : new BracketBay(entity);

        /// <inheritdoc />
        public new static BracketBay CreateFrom(Bay other) =>
            other is null ? null : new BracketBay(other);

        /// <inheritdoc />
        public static BracketBay Fetch(ObjectId id) =>
            Fetch<BracketBay>(x => x.id == id);

        /// <inheritdoc />
        public static BracketBay Fetch(Expression<Func<BayData, bool>> criteria) =>
            Fetch<BracketBay>(criteria);

        #region Properties

        /// <summary>
        /// Gets the level this bay is connected to
        /// </summary>
        public BayLevel ParentBayLevel =>
            ParentBay is null || !SupportLevelIndex.HasValue ? default : ParentBay.Levels.GetLevelByIndex(SupportLevelIndex.Value);

        /// <summary>
        /// Gets or sets level index that this bracket is connected. Uses 1 based indexing.
        /// </summary>
        public int? SupportLevelIndex
        {
            // This index is 1-based and is passed straight to GetLevelByIndex by ParentBayLevel.
            // Null leaves ParentBayLevel null.
            get => GetValue<int?>();
            set => SetValue(value);
        }

        /// <summary>
        /// Gets or sets the offset from support node where this bay connects
        /// </summary>
        public int? SupportNodeOffset
        {
            get => GetValue<int?>();
            set => SetValue(value);
        }

        /// <summary>
        /// Gets or sets level offset from support level where this bay connects
        /// </summary>
        public FxValue? SupportLevelOffset
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }

        /// <summary>
        /// Gets or sets the side of the support bay these verticals or connected
        /// </summary>
        protected LayoutSides? ConnectedSide
        {
            get => GetValue<LayoutSides?>();
            set => SetValue(value);
        }
        /// <inheritdoc />
        public override void MapFromEntity(BayData entity)
        {
            SupportLevelIndex = entity.supportLevelIndex;
            SupportLevelOffset = entity.supportLevelOffset;
            SupportNodeOffset = entity.supportNodeOffset;
            ConnectedSide     = entity.supportSide;
            base.MapFromEntity(entity);
        }

        /// <inheritdoc />
        public override void MapToEntity()
        {
            base.MapToEntity();
            Entity.supportLevelIndex  = GetProperty(() => SupportLevelIndex);
            Entity.supportNodeOffset  = GetProperty(() => SupportNodeOffset);
            Entity.supportLevelOffset = GetProperty(() => SupportLevelOffset);
            Entity.supportSide        = GetProperty(() => ConnectedSide);
        }
        /// <summary>
        /// Gets or sets the side of the support bay these verticals are connected.  Value is set to Front by default.
        /// </summary>
        public LayoutSides SupportSide
        {
            // Reading falls back to Front without storing it, so ConnectedSide stays null until
            // assigned.
            get => ConnectedSide ?? LayoutSides.Front;
            set => ConnectedSide = value;
        }
        public override PlankType PlankType
        {
            // Resolution order is own decking options, then the support level, then the model,
            // then application settings. The setter creates decking options on this bay, so a set
            // value shadows all the fallbacks.
            get => DeckingOptions?.PlankType ?? ParentBayLevel?.PlankType ?? ParentModel?.PlankType ?? SettingsManager.PlankType;
            set => GetDeckingOptions().PlankType = value;
        }
        public override GuardrailType GuardrailType
        {
            get => SideOptions?.GuardrailType ?? ParentBayLevel?.GuardrailType ?? ParentModel?.GuardrailType ?? SettingsManager.GuardrailType;
            set => GetSideOptions().GetFallProtectionOptions().GuardrailType = value;
        }
        public override HorizontalTypes GuardrailMaterial
        {
            // After the fall-protection chain, the ledger type of this bay and then of the model
            // are used before the settings runner type.
            get => SideOptions?.FallProtectionOptions?.GuardrailMaterial ?? ParentBayLevel?.GuardrailMaterial
                ?? ParentModel?.GuardrailMaterial ?? SideOptions?.LedgerType ?? ParentModel?.SideOptions?.LedgerType ?? SettingsManager.RunnerType;
            set => GetSideOptions().GetFallProtectionOptions().GuardrailMaterial = value;
        }
        public override int NumGuardrails
        {
            get => SideOptions?.NumGuardrails ?? ParentBayLevel?.NumGuardrails ?? ParentModel?.NumGuardrails ?? SettingsManager.NumGuardrails;
            set => GetSideOptions().GetFallProtectionOptions().NumGuardrails = value;
        }
        /// <summary>
        /// Gets the side where this bracket overhangs the bay it is connected
        /// </summary>
        public LayoutSides OverhangSide => SupportSide.OppositeSide();
        /// <summary>
        /// Gets the left and right sides of this bracket.
        /// </summary>
        public (LayoutSides LeftSide, LayoutSides RightSide) SideBracketSides =>
            (SupportSide.LeftSide(), SupportSide.RightSide());
        public (LayoutCorners Left, LayoutCorners Right) SideBracketTipCorners => OverhangSide.GetLayoutCorners();
        public override LayoutSides WorkingSides
        {
            // Own side setting comes first, then the parent bay's working sides, then the base
            // value. The casts are numeric, so FeatureSides and LayoutSides must keep matching
            // flag values.
            get => (LayoutSides) (SideFeatureSettings.WorkingSides ?? (FeatureSides) (ParentBay?.WorkingSides ?? base.WorkingSides));
            set => SideFeatureSettings.WorkingSides = (FeatureSides) value;
        }
        /// <summary>
        /// Gets or sets the <see cref="BracingOptions"/> for the top support bracing.
        /// </summary>
        public BracingOptions TopSupportBracing
        {
            // The getter tolerates missing system or layout options and returns null, but the
            // setter dereferences SystemOptions directly.
            get => SystemOptions?.BayLayoutOptions?.TopSupportBracing;
            set => SystemOptions.GetBayLayoutOptions().TopSupportBracing = value;
        }
        /// <summary>
        /// Gets or sets the <see cref="BracingOptions"/> for the base support bracing.
        /// </summary>
        public BracingOptions BaseSupportBracing
        {
            get => SystemOptions?.BayLayoutOptions?.BaseSupportBracing;
            set => SystemOptions.GetBayLayoutOptions().BaseSupportBracing = value;
        }
        /// <summary>
        /// Gets or sets the <see cref="BraceType"/> for the <see cref="BaseSupportBracing"/>.
        /// This has a fallback to SettingsManager.SupportBraceType.
        /// </summary>
        public BraceType BaseSupportBraceType
        {
            // Unset base bracing falls back to the settings brace type, whereas
            // TopSupportBraceType falls back to the enum default.
            get => BaseSupportBracing?.BraceType ?? SettingsManager.SupportBraceType;
            // Setting creates and stores the bracing options first if none exist.
            set => GetBaseSupportBracing().BraceType = value;
        }
        /// <summary>
        /// Gets or sets the <see cref="BraceType"/> for the <see cref="TopSupportBracing"/>.
        /// </summary>
        public BraceType TopSupportBraceType
        {
            get => TopSupportBracing?.BraceType ?? default;
            set => GetTopSupportBracing().BraceType = value;
        }
        /// <summary>
        /// Gets or sets the number of nodes the <see cref="BaseSupportBracing"/> spans. This has a fallback
        /// to the bay's <see cref="Bay.NodesPerLevel"/> value. Once set this will over ride the fallback value.
        /// </summary>
        public int BaseSupportBraceNumNodes
        {
            // A null NumNodesHigh, or no bracing at all, falls back to NodesPerLevel.
            get => BaseSupportBracing?.NumNodesHigh ?? NodesPerLevel;
            set => GetBaseSupportBracing().NumNodesHigh = value;
        }
        /// <summary>
        /// Gets or sets the number of nodes the <see cref="TopSupportBracing"/> spans. This has a fallback
        /// to the bay's <see cref="Bay.NodesPerLevel"/> value. Once set this will over ride the fallback value.
        /// </summary>
        public int TopSupportBraceNumNodes
        {
            get => TopSupportBracing?.NumNodesHigh ?? NodesPerLevel;
            set => GetTopSupportBracing().NumNodesHigh = value;
        }

        /// <summary>
        /// Gets the base offset from the <see cref="SupportLevelIndex"/> based on the <see cref="SupportNodeOffset"/> and <see cref="SupportLevelOffset"/> values.
        /// <remarks><see cref="SupportNodeOffset"/> is used to set the <see cref="SupportLevelOffset"/>.  </remarks>
        /// </summary>
        public FxValue BaseOffset
        {
            // A stored level offset wins. Otherwise the node offset is scaled by NodeSpacing, and
            // an unset node offset gives zero. Example: no level offset and node offset 3 gives 3
            // × NodeSpacing.
            get => SupportLevelOffset ?? SupportNodeOffset.GetValueOrDefault() * NodeSpacing;
            set
            {
                // The level offset becomes authoritative and the node offset is cleared, so the
                // getter cannot mix the two. ZLevel does the reverse.
                SupportLevelOffset = value;
                SupportNodeOffset = null;
                Translate(0, 0, value);
            }
        }
        #endregion

        /// <inheritdoc />
        public override string BayNo => Number?.ToString() ?? $"{(ParentBay?.Number).GetValueOrDefault()}.{ParentBayLevel?.Index}.{ParentSide}";

        /// <summary>
        /// Gets the <see cref="Material"/> for the ledger where the bracket connects
        /// </summary>
        /// <returns></returns>
        public Material GetBracketMaterial()
        {
            // The material comes from the ledger on the left side relative to the support side.
            return GetLedgerMaterial(SideBracketSides.LeftSide);
        }

        /// <summary>
        /// Determines if this bay is a stub bracket
        /// </summary>
        /// <returns></returns>
        public bool IsStubBracket()
        {
            // Cantilever bays are never stub brackets, whatever their material.
            if (!IsCantileverBay)
            {
                var material = GetBracketMaterial();
                return material?.MaterialGroup == MaterialGroup.StubBracket;
            }
            return false;
        }

        /// <summary>
        /// Determines if this bracket skips the tip ledger Node. False by default but has some support
        /// for TS-4 specific components.
        /// </summary>
        /// <returns></returns>
        public bool SkipTipLedger()
        {
            var material = GetBracketMaterial();
            // && binds tighter than ||. Stub brackets, materials flagged NoTipNode, and ledger
            // brackets without a guardrail on the overhang side all skip the tip ledger.
            return IsStubBracket() 
                || material != null && material.HasOptionValue("NoTipNode", false)
                || IsLedgerBracket() && !GuardrailSides.HasFlag(OverhangSide);
        }

        public bool IsLedgerBracket()
        {
            return GetBracketMaterial()?.HasOptionValue("Ledger", false) == true;
        }

        public bool SkipFrontGuardrails()
        {
            // Only stub brackets that are not ledger brackets drop the front guardrails.
            return IsStubBracket() && !IsLedgerBracket();
        }

        /// <summary>
        /// Determines if this bracket should display the spigot.
        /// </summary>
        /// <returns></returns>
        public bool HasSpigot()
        {
            // The spigot appears only on brackets that are neither cantilever, stub nor ledger
            // brackets.
            return !IsCantileverBay && !IsStubBracket() && !IsLedgerBracket();
        }

        /// <summary>
        /// Determines if this bracket should display a tie bar. This is a temp hard coded implementation
        /// that checks if this is a stub bracket and the length is greater than 300.
        /// </summary>
        /// <returns></returns>
        public bool HasTieBar()
        {
            // A missing material counts as length 0, so a bracket without one never gets a tie
            // bar.
            return IsStubBracket() && SystemType == SystemTypes.TS4 && (GetBracketMaterial()?.Length.Result() ?? 0) > 300;
        }

        public override string ToString()
        {
            return $"Bracket Bay #{BayNo} ({GetBaySizeFormula()}) {BasePoint.ToDisplayFormula()}";
        }

        /// <inheritdoc />
        public override void PersistOptions(SystemOptions sysOptions = null)
        {
            // ensure all verticals has same options as this bay or parent bay
            Verticals.ForEach(x => x.GetVerticalOptions().SetParentOptions(ParentBay?.VerticalOptions ?? VerticalOptions));
            // Verticals take the parent bay's vertical options when a parent exists, and this
            // bay's otherwise. Node options on the system options are cleared afterward.
            if (SystemOptions.VerticalOptions != null)
                SystemOptions.VerticalOptions.NodeOptions = null;
        }
        /// <inheritdoc />
        public override void ResetTransforms()
        {
            // Base points are recomputed from the support level before the base reset runs.
            UpdateTransform();
            base.ResetTransforms();
        }
        /// <summary>
        /// Updates the baseplate transform based on the level index and node offsets. 
        /// </summary>
        /// <remarks> On a brackets this is set by the level index (row) the verticals is connected to. If the
        /// <see cref="BasePoint.Z"/> is not zero this this value will be appended to the level base.</remarks>
        public void UpdateTransform()
        {
            // Without a support level or a parent side there is no segment to place against, so
            // the verticals keep their current base points.
            if (ParentBayLevel == null || ParentSide == null)
                return;

            // local function to go to the next index by x
            int NextIndex(int index) => (index + 1) % 4;

            // NextIndex wraps 3 back to 0, so the four corners can be walked from any start. seg
            // is the level's base edge on the overhang side, and oseg is that edge shifted back by
            // the bracket length. A missing material makes the two coincide.
            var seg = ParentBayLevel.SideSettings.GetBaseSegment(OverhangSide);
            var oseg = seg.Offset(-(GetBracketMaterial()?.Length.Result() ?? 0));
            // The points run around the rectangle in order: edge start, shifted start, shifted
            // end, edge end.
            var posOrder = new[] {seg.A, oseg.A, oseg.B, seg.B};
            // The start index picks which point SupportRight gets, and the rest follow in order.
            // Example: Front starts at 1, giving SupportRight oseg.A, SupportLeft oseg.B,
            // RearRight seg.B and RearLeft seg.A. Any other side starts at 0, like Left.
            int posOrderIndex = OverhangSide switch
            {
                LayoutSides.Back   => 3,
                LayoutSides.Front  => 1,
                LayoutSides.Right  => 2,
                LayoutSides.Left   => 0,
                _ => 0
            };
            // All four points are lifted by the base offset only when it is nonzero.
            var zOffset = BaseOffset.Result();
            if (BaseOffset != 0)
            {
                for (int i = 0; i < posOrder.Count(); i++)
                {
                    posOrder[i] = posOrder[i].OffsetZ(zOffset);
                }
            }
            // get the first index and assign the position to the correct vertical
            Verticals[LayoutCorners.SupportRight].BasePoint = posOrder[posOrderIndex];
            posOrderIndex = NextIndex(posOrderIndex); // bump the sequence by one
            Verticals[LayoutCorners.SupportLeft].BasePoint = posOrder[posOrderIndex];
            posOrderIndex = NextIndex(posOrderIndex); // bump the sequence by one
            Verticals[LayoutCorners.RearRight].BasePoint = posOrder[posOrderIndex]; //rear right
            posOrderIndex = NextIndex(posOrderIndex); // bump the sequence by one
            Verticals[LayoutCorners.RearLeft].BasePoint = posOrder[posOrderIndex]; // rear left
        }

        public (BayVertical LeftVertical, BayVertical RightVertical) GetSupportVerticals()
        {
            // Without a parent bay both support verticals are null.
            if (ParentBay == null)
                return (null, null);
            return ParentBay.Verticals.GetSideVerticals(SupportSide);
        }

        /// <summary>
        /// Creates and stores empty bracing options on first use, so the options exist for the
        /// caller to modify.
        /// </summary>
        public BracingOptions GetBaseSupportBracing() => BaseSupportBracing ?? (BaseSupportBracing = new BracingOptions());
        public BracingOptions GetTopSupportBracing() => TopSupportBracing ?? (TopSupportBracing = new BracingOptions());

        /// <summary>
        /// Setting ZLevel makes the node offset authoritative, clears the level offset, and
        /// translates by the value times NodeSpacing_v. BaseOffset does the reverse.
        /// </summary>
        public override int ZLevel { get => SupportNodeOffset.GetValueOrDefault(); set { SupportNodeOffset = value; SupportLevelOffset = null; Translate(new Vector3(0, 0, value * NodeSpacing_v)); } }
    }
}
