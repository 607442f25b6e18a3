/*
 * Holds nullable load settings (wind, live and dead loads, load factor, leg and bearer capacities,
 * usable decks) in the base class's property store. MapFromEntity copies them from LoadOptionsData
 * before the base mapping runs, MapToEntity writes them back after it, and InheritFrom fills each
 * unset value from another instance.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;

namespace Ixrodor.Designer.Library
{
    public class LoadOptions : OptionsEntityModelBase<LoadOptionsData>
    {
        public LoadOptions() { }

        protected LoadOptions(LoadOptionsData entity) : base(entity) { }

        protected LoadOptions(LoadOptions other) : base(other) { }

        /// <summary>
        /// Null in gives null out, so an absent entity does not become an empty options object.
        /// </summary>
        public static LoadOptions CreateFrom(LoadOptionsData entity)
        {
            return entity == null ? null : new LoadOptions(entity);
        }

        public static LoadOptions CreateFrom(LoadOptions other)
        {
            return other == null ? null : new LoadOptions(other);
        }

        /// <summary>
        /// Narrows the base parent; yields null when the parent is not a LoadOptions.
        /// </summary>
        public new LoadOptions ParentOptions
        {
            get => base.ParentOptions as LoadOptions;
            set => base.ParentOptions = value;
        }

        public FxValue? UnitWindLoad
        {
            get => GetValue<FxValue?>(true);
            set => SetValue(value);
        }

        public FxValue? UnitLiveLoad
        {
            get => GetValue<FxValue?>(true);
            set => SetValue(value);
        }

        public FxValue? LiveLoad
        {
            get => GetValue<FxValue?>(true);
            set => SetValue(value);
        }

        public FxValue? DeadLoad
        {
            get => GetValue<FxValue?>(true);
            set => SetValue(value);
        }

        public double? LoadFactor
        {
            get => GetValue<double?>(true);
            set => SetValue(value);
        }

        /// <summary>
        /// Persisted in the entity's maxVerticalLoad field.
        /// </summary>
        public FxValue? LegLoadCapacity
        {
            get => GetValue<FxValue?>(true);
            set => SetValue(value);
        }

        public FxValue? BearerLoadCapacity
        {
            get => GetValue<FxValue?>(true);
            set => SetValue(value);
        }

        public int? UsableDecks
        {
            get => GetValue<int?>(true);
            set => SetValue(value);
        }

        /// <summary>
        /// Each value is assigned before base.MapFromEntity runs, keeping the same order as the
        /// other options classes.
        /// </summary>
        public override void MapFromEntity(LoadOptionsData entity)
        {
            UnitWindLoad = entity.unitWindLoad;
            UnitLiveLoad = entity.unitLiveLoad;
            LoadFactor = entity.loadFactor;
            UsableDecks = entity.usableDecks;
            LegLoadCapacity = entity.maxVerticalLoad;
            LiveLoad = entity.liveLoad;
            DeadLoad = entity.deadLoad;

            base.MapFromEntity(entity);
        }

        /// <summary>
        /// The base mapping runs first so Entity is ready before these values are written onto it.
        /// </summary>
        public override void MapToEntity()
        {
            base.MapToEntity();

            Entity.unitWindLoad = GetProperty(() => UnitWindLoad);
            Entity.unitLiveLoad = GetProperty(() => UnitLiveLoad);
            Entity.loadFactor = GetProperty(() => LoadFactor);
            Entity.usableDecks = GetProperty(() => UsableDecks);
            Entity.maxVerticalLoad = GetProperty(() => LegLoadCapacity);
            Entity.liveLoad = GetProperty(() => LiveLoad);
            Entity.deadLoad = GetProperty(() => DeadLoad);
        }

        /// <summary>
        /// Values already set here win; only null values are taken from other, and a null other
        /// changes nothing.
        /// </summary>
        public void InheritFrom(LoadOptions other)
        {
            if (other == null)
            {
                return;
            }

            UnitWindLoad = UnitWindLoad ?? other.UnitWindLoad;
            UnitLiveLoad = UnitLiveLoad ?? other.UnitLiveLoad;
            LoadFactor = LoadFactor ?? other.LoadFactor;
            UsableDecks = UsableDecks ?? other.UsableDecks;
            LegLoadCapacity = LegLoadCapacity ?? other.LegLoadCapacity;
            LiveLoad = LiveLoad ?? other.LiveLoad;
            DeadLoad = DeadLoad ?? other.DeadLoad;
        }
    }
}
