/*
 * Holds guardrail, toe-board and netting settings as nullable values, plus a nested
 * HorizontalOptions for the guardrail material, and copies them to and from a
 * FallProtectionOptionsData entity. MapFromEntity fills the properties and then calls the base,
 * while MapToEntity calls the base first and then writes each field back, turning the nested
 * options into an entity through MapAndGetEntity. InheritFrom fills null values from another
 * instance. It passes the nested guardrail options on to their own InheritFrom, creating them on
 * demand through GetGuardrailOptions.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    public class FallProtectionOptions : OptionsEntityModelBase<FallProtectionOptionsData>
    {
        public FallProtectionOptions()
        {
        }

        protected FallProtectionOptions(FallProtectionOptionsData entity) : base(entity)
        {
        }

        protected FallProtectionOptions(FallProtectionOptions other) : base (other)
        {
        }

        public static FallProtectionOptions CreateFrom(FallProtectionOptionsData entity)
        {
            return entity != null ? new FallProtectionOptions(entity) : null;
        }

        /// <summary>
        /// A null source gives null, matching the entity overload.
        /// </summary>
        public static FallProtectionOptions CreateFrom(FallProtectionOptions other)
        {
            return other != null ? new FallProtectionOptions(other) : null;
        }

        #region Properties

        /// <summary>
        /// Typed view of the base parent; a parent of another options type reads as null because of
        /// the "as" cast.
        /// </summary>
        public new FallProtectionOptions ParentOptions
        {
            get => base.ParentOptions as FallProtectionOptions;
            set => base.ParentOptions = value;
        }

        /// <summary>
        /// A string value that is mapped to and from the entity's skipNodes field.
        /// </summary>
        public string SkipGuardrails
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public GuardrailType? GuardrailType
        {
            get => GetValue<GuardrailType?>();
            set => SetValue(value);
        }

        public ToeBoardType? ToeBoardType
        {
            get => GetValue<ToeBoardType?>();
            set => SetValue(value);
        }

        public bool? IndependentToeBoards
        {
            get => GetValue<bool?>();
            set => SetValue(value);
        }

        public bool? NoToeBoardsWithNetting
        {
            get => GetValue<bool?>();
            set => SetValue(value);
        }

        public bool? GuardGroundLevel
        {
            get => GetValue<bool?>();
            set => SetValue(value);
        }

        public bool? PlankGroundLevel
        {
            get => GetValue<bool?>();
            set => SetValue(value);
        }

        public bool? GuardOpenLevels
        {
            get => GetValue<bool?>();
            set => SetValue(value);
        }

        public FxValue? FallProtectionMinHeight
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }

        public int? NumGuardrails
        {
            get => GetValue<int?>();
            set => SetValue(value);
        }

        public FxValue? GuardrailHeight
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }

        public FxValue? MinGuardrailGap
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }

        public int? NettingNodes
        {
            get => GetValue<int?>();
            set => SetValue(value);
        }

        public int? NettingNodeOffset
        {
            get => GetValue<int?>();
            set => SetValue(value);
        }

        /// <summary>
        /// The nested options are stored with SetChildValue, not SetValue as the scalar properties
        /// are.
        /// </summary>
        public HorizontalOptions GuardrailOptions
        {
            get => GetValue<HorizontalOptions>();
            set => SetChildValue(value);
        }
        #endregion

        /// <summary>
        /// Some names differ from the entity fields: GuardOpenLevels comes from guardOpenLevel,
        /// FallProtectionMinHeight from protectMinHeight and SkipGuardrails from skipNodes. Each
        /// call replaces GuardrailOptions with a new object built from guardrailMaterial and drops
        /// the previous nested instance.
        /// </summary>
        public override void MapFromEntity(FallProtectionOptionsData entity)
        {
            GuardrailType = entity.guardrailType;
            ToeBoardType = entity.toeBoardType;
            IndependentToeBoards = entity.independentToeBoards;
            NoToeBoardsWithNetting = entity.noToeBoardsWithNetting;
            GuardGroundLevel = entity.guardGroundLevel;
            GuardOpenLevels = entity.guardOpenLevel;
            PlankGroundLevel = entity.plankGroundLevel;
            FallProtectionMinHeight = entity.protectMinHeight;
            NumGuardrails = entity.numGuardrails;
            GuardrailHeight = entity.guardrailHeight;
            MinGuardrailGap = entity.minGuardrailGap;
            NettingNodes = entity.nettingNodes;
            NettingNodeOffset = entity.nettingNodeOffset;
            SkipGuardrails = entity.skipNodes;
            GuardrailOptions = HorizontalOptions.CreateFrom(entity.guardrailMaterial);
            
            base.MapFromEntity(entity);
        }

        /// <summary>
        /// Every field is overwritten, so null properties clear the matching entity fields.
        /// </summary>
        public override void MapToEntity()
        {
            base.MapToEntity();
            Entity.guardrailType = GetProperty(() => this.GuardrailType);
            Entity.toeBoardType = GetProperty(() => this.ToeBoardType);
            Entity.independentToeBoards = GetProperty(() => this.IndependentToeBoards);
            Entity.noToeBoardsWithNetting = GetProperty(() => this.NoToeBoardsWithNetting);
            Entity.guardGroundLevel = GetProperty(() => this.GuardGroundLevel);
            Entity.guardOpenLevel = GetProperty(() => this.GuardOpenLevels);
            Entity.plankGroundLevel = GetProperty(() => this.PlankGroundLevel);
            Entity.protectMinHeight = GetProperty(() => this.FallProtectionMinHeight);
            Entity.numGuardrails = GetProperty(() => this.NumGuardrails);
            Entity.guardrailHeight = GetProperty(() => this.GuardrailHeight);
            Entity.minGuardrailGap = GetProperty(() => this.MinGuardrailGap);
            Entity.nettingNodes = GetProperty(() => this.NettingNodes);
            Entity.nettingNodeOffset = GetProperty(() => this.NettingNodeOffset);
            Entity.skipNodes = GetProperty(() => this.SkipGuardrails);
            // When there are no guardrail options, guardrailMaterial is set to null rather than
            // left as it was.
            Entity.guardrailMaterial = GetProperty(() => this.GuardrailOptions)?.MapAndGetEntity();
        }

        /// <summary>
        /// Each field is filled from other only when it is null here, so values already set win. A
        /// null argument changes nothing.
        /// </summary>
        public void InheritFrom(FallProtectionOptions other)
        {
            if (other == null)
                return;

            GuardrailType = GuardrailType ?? other.GuardrailType;
            ToeBoardType = ToeBoardType ?? other.ToeBoardType;
            IndependentToeBoards = IndependentToeBoards ?? other.IndependentToeBoards;
            NoToeBoardsWithNetting = NoToeBoardsWithNetting ?? other.NoToeBoardsWithNetting;
            GuardGroundLevel = GuardGroundLevel ?? other.GuardGroundLevel;
            GuardOpenLevels = GuardOpenLevels ?? other.GuardOpenLevels;
            PlankGroundLevel = PlankGroundLevel ?? other.PlankGroundLevel;
            FallProtectionMinHeight = FallProtectionMinHeight ?? other.FallProtectionMinHeight;
            NumGuardrails = NumGuardrails ?? other.NumGuardrails;
            GuardrailHeight = GuardrailHeight ?? other.GuardrailHeight;
            MinGuardrailGap = MinGuardrailGap ?? other.MinGuardrailGap;
            NettingNodes = NettingNodes ?? other.NettingNodes;
            NettingNodeOffset = NettingNodeOffset ?? other.NettingNodeOffset;
            SkipGuardrails = SkipGuardrails ?? other.SkipGuardrails;
            
            // Nested options are merged only when other has some. If this object has none,
            // GetGuardrailOptions first creates an empty set, which then inherits from other's.
            if (other.GuardrailOptions != null)
            {
                GetGuardrailOptions().InheritFrom(other.GuardrailOptions);
            }
        }

        /// <summary>
        /// Reading does not create the nested options and returns null when they are missing.
        /// Writing always creates them if they are missing, even when the value written is null.
        /// </summary>
        public HorizontalTypes? GuardrailMaterial
        {
            get => GuardrailOptions?.MaterialType;
            set => GetGuardrailOptions().MaterialType = value;
        }

        public HorizontalOptions GetGuardrailOptions()
        {
            // The new instance is stored through the GuardrailOptions setter, so it stays on this
            // object and later calls reuse it.
            return GuardrailOptions ?? (GuardrailOptions = new HorizontalOptions());
        }
    }
}
