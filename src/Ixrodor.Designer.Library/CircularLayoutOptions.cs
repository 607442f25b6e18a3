/*
 * Wraps a CircularLayoutOptionsData entity as an options model whose settings (radius, wall
 * thickness, height, fill and start angles, layout type, target side, ledger post action and a set
 * of bay and ledger flags) are held as nullable properties in the base class's value store.
 * Entities are copied in through MapFromEntity and written back through MapToEntity. Several
 * property names differ from their entity field names, so the two mapping methods must stay in
 * step. Outside the assembly, instances come from CreateFrom or from derived types, because every
 * constructor is protected.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using FluentValidation;

namespace Ixrodor.Designer.Library
{
    #region CircularLayoutOptions

    public class CircularLayoutOptions : OptionsEntityModelBase<CircularLayoutOptionsData>
    {
        /// <summary>
        /// The parameterless constructor sets no entity and leaves all options unset.
        /// </summary>
        protected internal CircularLayoutOptions()
        {
        }

        protected internal CircularLayoutOptions(CircularLayoutOptionsData entity)
            : base(entity)
        {
        }

        /// <summary>
        /// The copy constructor hands all copying to the base class.
        /// </summary>
        protected CircularLayoutOptions(OptionsEntityModelBase<CircularLayoutOptionsData> other)
            : base(other)
        {
        }

        /// <summary>
        /// Only the base initialization runs here, and no validator is assigned.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        public static CircularLayoutOptions CreateFrom(CircularLayoutOptionsData entity)
        {
            // A null entity yields null rather than an empty options object, so callers must check
            // the result.
            return entity != null ? new CircularLayoutOptions(entity) : null;
        }

        /// <summary>
        /// Every option is nullable, so an option that was never set can be held as null.
        /// </summary>
        public FxValue? OuterRadius
        {
            get => GetValue<FxValue?>(true);
            set => SetValue(value);
        }

        public FxValue? WallThickness
        {
            get => GetValue<FxValue?>(true);
            set => SetValue(value);
        }

        public FxValue? Height
        {
            get => GetValue<FxValue?>(true);
            set => SetValue(value);
        }

        public FxValue? FillAngle
        {
            get => GetValue<FxValue?>(true);
            set => SetValue(value);
        }

        public FxValue? StartAngle
        {
            get => GetValue<FxValue?>(true);
            set => SetValue(value);
        }

        public StructureSide? MaterialTargetSide
        {
            get => GetValue<StructureSide?>(true);
            set => SetValue(value);
        }

        public CircularLayoutType? LayoutType
        {
            get => GetValue<CircularLayoutType?>(true);
            set => SetValue(value);
        }

        public bool? IdenticalBays
        {
            get => GetValue<bool?>(true);
            set => SetValue(value);
        }

        public bool? SplitClosureBay
        {
            get => GetValue<bool?>(true);
            set => SetValue(value);
        }

        public bool? PlankBracketsOnly
        {
            get => GetValue<bool?>(true);
            set => SetValue(value);
        }

        public bool? FitBestLedger
        {
            get => GetValue<bool?>(true);
            set => SetValue(value);
        }

        public FxValue? FixedLegDistance
        {
            get => GetValue<FxValue?>(true);
            set => SetValue(value);
        }

        public bool? UseCornerDeck
        {
            get => GetValue<bool?>(true);
            set => SetValue(value);
        }

        public bool? ConnectBracketBays
        {
            get => GetValue<bool?>(true);
            set => SetValue(value);
        }

        public bool? CheckConnectionAngles
        {
            get => GetValue<bool?>(true);
            set => SetValue(value);
        }

        public LedgerPostAction? LedgerPostAction
        {
            get => GetValue<LedgerPostAction?>(true);
            set => SetValue(value);
        }

        /// <summary>
        /// Entity fields are pushed through the property setters first, and base.MapFromEntity runs
        /// last.
        /// </summary>
        public override void MapFromEntity(CircularLayoutOptionsData entity)
        {
            LayoutType = entity.layoutType;
            MaterialTargetSide = entity.targetSide;
            LedgerPostAction = entity.ledgerPostAction;
            OuterRadius = entity.outerRadius;
            Height = entity.height;
            // The entity field thickness feeds WallThickness, and targetSide above feeds
            // MaterialTargetSide.
            WallThickness = entity.thickness;
            StartAngle = entity.startAngle;
            FillAngle = entity.fillAngle;
            IdenticalBays = entity.identicalBays;
            SplitClosureBay = entity.splitClosureBay;
            // onlyPlankBrackets, bestLedger and fixedLegDist map to the differently named
            // PlankBracketsOnly, FitBestLedger and FixedLegDistance.
            PlankBracketsOnly = entity.onlyPlankBrackets;
            FitBestLedger = entity.bestLedger;
            FixedLegDistance = entity.fixedLegDist;
            UseCornerDeck = entity.useCornerDeck;
            ConnectBracketBays = entity.connectBracketBays;
            CheckConnectionAngles = entity.checkLedgerAngles;

            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            // Here the base mapping runs first, the reverse of MapFromEntity, so the field
            // assignments below overwrite anything the base wrote to the same fields.
            base.MapToEntity();

            // Each value is read through GetProperty with a lambda naming the property, rather
            // than through the getter directly.
            Entity.layoutType = GetProperty(() => LayoutType);
            Entity.targetSide = GetProperty(() => MaterialTargetSide);
            Entity.ledgerPostAction = GetProperty(() => LedgerPostAction);
            Entity.outerRadius = GetProperty(() => OuterRadius);
            Entity.height = GetProperty(() => Height);
            Entity.thickness = GetProperty(() => WallThickness);
            Entity.startAngle = GetProperty(() => StartAngle);
            Entity.fillAngle = GetProperty(() => FillAngle);
            Entity.identicalBays = GetProperty(() => IdenticalBays);
            Entity.splitClosureBay = GetProperty(() => SplitClosureBay);
            Entity.onlyPlankBrackets = GetProperty(() => PlankBracketsOnly);
            Entity.bestLedger = GetProperty(() => FitBestLedger);
            Entity.fixedLegDist = GetProperty(() => FixedLegDistance);
            Entity.useCornerDeck = GetProperty(() => UseCornerDeck);
            Entity.connectBracketBays = GetProperty(() => ConnectBracketBays);
            Entity.checkLedgerAngles = GetProperty(() => CheckConnectionAngles);
        }
    }

    #endregion
}
