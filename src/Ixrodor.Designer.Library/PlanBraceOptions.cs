/*
 * Holds nullable plan bracing settings (brace type, head direction, plan configuration, vertical
 * spacing, internal bay bracing and minimum bay size) in the base class's property store. The
 * entity mapping methods copy them to and from PlanBraceOptionsData around the base mapping,
 * InheritFrom fills unset values from another instance, and DefaultOptions seeds a new instance
 * from SettingsManager.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    public class PlanBraceOptions : OptionsEntityModelBase<PlanBraceOptionsData>
    {
        public PlanBraceOptions() { }

        protected PlanBraceOptions(PlanBraceOptionsData entity) : base(entity) { }

        protected PlanBraceOptions(PlanBraceOptions other) : base(other) { }

        /// <summary>
        /// Null in gives null out, so a missing entity stays absent.
        /// </summary>
        public static PlanBraceOptions CreateFrom(PlanBraceOptionsData entity)
        {
            return entity == null ? null : new PlanBraceOptions(entity);
        }

        public static PlanBraceOptions CreateFrom(PlanBraceOptions other)
        {
            return other == null ? null : new PlanBraceOptions(other);
        }

        /// <summary>
        /// Narrows the base parent; yields null when the parent is not a PlanBraceOptions.
        /// </summary>
        public new PlanBraceOptions ParentOptions
        {
            get => base.ParentOptions as PlanBraceOptions;
            set => base.ParentOptions = value;
        }

        public BraceType? BraceType
        {
            get => GetValue<BraceType?>(true);
            set => SetValue(value);
        }

        public HeadDirection? BraceDirection
        {
            get => GetValue<HeadDirection?>(true);
            set => SetValue(value);
        }

        public PlanBraceConfig? PlanBraceConfig
        {
            get => GetValue<PlanBraceConfig?>(true);
            set => SetValue(value);
        }

        public int? VerticalSpacing
        {
            get => GetValue<int?>(true);
            set => SetValue(value);
        }

        public bool? BraceInternalBays
        {
            get => GetValue<bool?>(true);
            set => SetValue(value);
        }

        public FxValue? MinBaySize
        {
            get => GetValue<FxValue?>(true);
            set => SetValue(value);
        }

        /// <summary>
        /// Values are assigned before base.MapFromEntity runs.
        /// </summary>
        public override void MapFromEntity(PlanBraceOptionsData entity)
        {
            BraceType = entity.braceType;
            BraceDirection = entity.braceDirection;
            PlanBraceConfig = entity.planConfig;
            VerticalSpacing = entity.verticalSpacing;
            MinBaySize = entity.minBaySize;
            BraceInternalBays = entity.braceInternalBays;

            base.MapFromEntity(entity);
        }

        /// <summary>
        /// The base mapping runs first, then each value is written onto Entity.
        /// </summary>
        public override void MapToEntity()
        {
            base.MapToEntity();

            Entity.braceType = GetProperty(() => BraceType);
            Entity.braceDirection = GetProperty(() => BraceDirection);
            Entity.planConfig = GetProperty(() => PlanBraceConfig);
            Entity.verticalSpacing = GetProperty(() => VerticalSpacing);
            Entity.minBaySize = GetProperty(() => MinBaySize);
            Entity.braceInternalBays = GetProperty(() => BraceInternalBays);
        }

        /// <summary>
        /// Values already set here win; only null values are copied from other, and a null other
        /// leaves everything as it is.
        /// </summary>
        public void InheritFrom(PlanBraceOptions other)
        {
            if (other == null)
            {
                return;
            }

            BraceType = BraceType ?? other.BraceType;
            BraceDirection = BraceDirection ?? other.BraceDirection;
            PlanBraceConfig = PlanBraceConfig ?? other.PlanBraceConfig;
            VerticalSpacing = VerticalSpacing ?? other.VerticalSpacing;
            MinBaySize = MinBaySize ?? other.MinBaySize;
            BraceInternalBays = BraceInternalBays ?? other.BraceInternalBays;
        }

        /// <summary>
        /// Only the plan configuration and brace type come from SettingsManager; the other values
        /// stay null, so InheritFrom or callers must supply them.
        /// </summary>
        public static PlanBraceOptions DefaultOptions()
        {
            return new PlanBraceOptions
            {
                PlanBraceConfig = SettingsManager.PlanBraceConfig,
                BraceType = SettingsManager.BraceType
            };
        }
    }
}
