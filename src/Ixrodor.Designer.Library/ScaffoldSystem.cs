/*
 * Loads, saves and deletes named scaffold-system records in the master LiteDB database, with each
 * repository opened on LiteDbManager.MasterDbFilePath for a single operation. MapFromEntity copies
 * a stored ScaffoldSystemData into properties, and MapToEntity writes them back before Save
 * upserts the record. A system holds general options, metric and US unit options, and separate
 * option sets for stair tower, wall, circular and boiler scaffolds. The static helpers find a
 * system by SystemManufacturer and change or read one option set. When no matching system exists,
 * the Load helpers fall back to the record named DefaultSystemName.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.Data;
using system = Ixrodor.Designer.Data.SystemManufacturer;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Represents a Scaffold System container containting a name and options.
    /// </summary>
    /// <remarks>
    /// The 'Default" system is used to load its default options if no other scaffold system is specified, such as for Stair Tower.
    /// </remarks>
    public class ScaffoldSystem : DbEntityModel<ScaffoldSystem, ScaffoldSystemData>
    {
        #region statics

        /// <summary>
        /// Record name that Load uses when it gets no criteria and Name is empty, and that
        /// LoadDefault always uses.
        /// </summary>
        public static readonly string DefaultSystemName = "__Default__";

        static ScaffoldSystem()
        {
            // Marks the entity type as stored in the master database, which matches the
            // MasterDbFilePath repositories opened below.
            useMasterDb = true;
        }

        #endregion

        #region Constructors

        public ScaffoldSystem() : base() { }

        protected ScaffoldSystem(ScaffoldSystemData entity) : base(entity) { }

        protected ScaffoldSystem(ScaffoldSystem other) : base(other) { }

        #endregion

        #region Fetch/Find

        #region Fetch/Find ScaffoldSystem

        public static ScaffoldSystem Fetch(string name)
        {
            return Fetch(x => x.name == name);
        }

        public static new ScaffoldSystem Fetch(Expression<Func<ScaffoldSystemData, bool>> criteria)
        {
            // Builds a model from the first matching entity and marks it clean, so a freshly
            // fetched system does not start out as changed.
            return CreateFrom(FetchEntity(criteria)).Do(x => x.MarkClean(true));
        }

        public static ScaffoldSystem Fetch(ObjectId id)
        {
            return Fetch(x => x.id == id);
        }
        #endregion

        #region Fetch/Find ScaffoldSystemData

        protected static ScaffoldSystemData FetchEntity(Expression<Func<ScaffoldSystemData, bool>> criteria)
        {
            // Returns the first match, or null when no record matches.
            return FetchEntities(criteria).FirstOrDefault();
        }

        protected static ScaffoldSystemData FetchEntity(ObjectId id)
        {
            return FetchEntity(x => x.id == id);
        }

        protected static IEnumerable<ScaffoldSystemData> FetchEntities(Expression<Func<ScaffoldSystemData, bool>> criteria)
        {
            // A null criteria would leave no filter, so it is rejected instead of being treated as
            // "match everything".
            if (criteria == null)
                throw new IxrodorException("Criteria is required");

            using (DbRepository repo = new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                var table = repo.Database.GetCollection<ScaffoldSystemData>();

                if (table == null)
                    return Enumerable.Empty<ScaffoldSystemData>();

                // ToList runs the query while the repository is still open, so the results can be
                // enumerated after the using block disposes it.
                return table.Find(criteria).ToList();
            }
        }
        #endregion
        #endregion

        #region Properties

        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }

        public string Description { get { return GetValue<string>(); } set { SetValue(value); } }

        public UnitOptions MetricUnitOptions { get { return GetValue<UnitOptions>(); } set { SetChildValue(value); } }

        public UnitOptions USUnitOptions { get { return GetValue<UnitOptions>(); } set { SetChildValue(value); } }

        public SystemOptions SystemOptions { get { return GetValue<SystemOptions>(); } set { SetChildValue(value); } }

        public SystemOptions StairTowerSystemOptions { get { return GetValue<SystemOptions>(); } set { SetChildValue(value); } }

        public SystemOptions WallScaffoldSystemOptions { get { return GetValue<SystemOptions>(); } set { SetChildValue(value); } }

        public SystemOptions CircularScaffoldSystemOptions { get { return GetValue<SystemOptions>(); } set { SetChildValue(value); } }

        public SystemOptions BoilerScaffoldSystemOptions { get { return GetValue<SystemOptions>(); } set { SetChildValue(value); } }
        #endregion

        #region Load

        public void LoadDefault()
        {
            Load(x => x.name == DefaultSystemName);
        }

        public override void Load(System.Linq.Expressions.Expression<Func<ScaffoldSystemData, bool>> criteria)
        {
            // With no criteria, the current Name is used if set; otherwise the default system is
            // loaded. For example, a new instance with an empty Name loads "__Default__".
            if (criteria == null)
            {
                if (Name.IsNullOrEmpty() == false)
                    criteria = x => x.name == Name;
                else
                    criteria = x => x.name == DefaultSystemName;
            }

            using (var repo = new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                Entity = repo.ScaffoldSystems.Where(criteria).FirstOrDefault();

                // If nothing matches, Entity becomes null and the properties keep their current
                // values, but the instance is still marked clean.
                if (Entity != null)
                    MapFromEntity(Entity);
            }

            MarkClean(true);
        }
        #endregion

        #region Save

        public override void Save()
        {
            // Name is the key for later lookups, so an unnamed system cannot be stored.
            if (Name.IsNullOrEmpty())
                throw new ArgumentException("Name is required");

            // The entity must be refreshed from the properties before the upsert, or stale values
            // would be written.
            MapToEntity();

            using (var repo = new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                // Id is taken from the entity only when Upsert reports success, so a newly
                // inserted record gets its assigned id here.
                if (repo.Upsert(Entity))
                    Id = Entity.id;
            }

            MarkClean(true);
        }

        public override void Delete()
        {
            // nothing to delete? fine...
            if (Entity == null)
                return;

            using (var repo = new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                // Entity is cleared and IsDeleted set only when the repository reports that a
                // record was removed.
                if (repo.Delete<ScaffoldSystemData>(Id))
                {
                    Entity = null;
                    IsDeleted = true;
                }
            }
        }
        #endregion

        #region MapFromEntity / MapToEntity

        public override void MapFromEntity(ScaffoldSystemData entity)
        {

            this.Id = entity.id;
            this.Name = entity.name;
            this.Description = entity.description;

            // Every option set is rebuilt from its own entity field, one by one, before the base
            // mapping runs.
            this.SystemOptions = Ixrodor.Designer.Library.SystemOptions.CreateFrom(entity.systemOptions);
            this.MetricUnitOptions = UnitOptions.CreateFrom(entity.metricUnitOptions);
            this.USUnitOptions = UnitOptions.CreateFrom(entity.usUnitOptions);

            this.WallScaffoldSystemOptions = Ixrodor.Designer.Library.SystemOptions.CreateFrom(entity.wallScaffoldSystemOptions);

            this.CircularScaffoldSystemOptions = Ixrodor.Designer.Library.SystemOptions.CreateFrom(entity.circularScaffoldSystemOptions);

            this.StairTowerSystemOptions = Ixrodor.Designer.Library.SystemOptions.CreateFrom(entity.stairTowerSystemOptions);

            this.BoilerScaffoldSystemOptions = Ixrodor.Designer.Library.SystemOptions.CreateFrom(entity.boilerSystemOptions);

            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            base.MapToEntity();

            Entity.name = GetProperty(() => Name);
            Entity.description = GetProperty(() => Description);
            // The manufacturer is stored at record level from SystemOptions.Manufacturer, so it is
            // null when SystemOptions is null.
            Entity.manufacturer = Manufacturer;

            // A null option set writes a null entity field, which is how the Delete helpers below
            // clear a set.
            Entity.systemOptions = GetProperty(() => SystemOptions)?.MapAndGetEntity();
            Entity.metricUnitOptions = GetProperty(() => MetricUnitOptions)?.MapAndGetEntity();
            Entity.usUnitOptions = GetProperty(() => USUnitOptions)?.MapAndGetEntity();

            Entity.wallScaffoldSystemOptions = GetProperty(() => WallScaffoldSystemOptions)?.MapAndGetEntity();

            Entity.circularScaffoldSystemOptions = GetProperty(() => CircularScaffoldSystemOptions)?.MapAndGetEntity();

            Entity.stairTowerSystemOptions = GetProperty(() => StairTowerSystemOptions)?.MapAndGetEntity();

            Entity.boilerSystemOptions = GetProperty(() => BoilerScaffoldSystemOptions)?.MapAndGetEntity();
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Gets or sets the default UnitSystem for the UnitOptions underneath this ScaffoldSystem's SystemOptions.
        /// </summary>
        public UnitSystem? UnitSystem { get { return this.SystemOptions?.UnitOptions?.UnitSystem; } set { GetSystemOptions().GetUnitOptions().UnitSystem = value; } }

        /// <summary>
        /// Reading gives null when SystemOptions is missing. Setting creates SystemOptions first if
        /// needed.
        /// </summary>
        public SystemTypes? SystemType { get { return this.SystemOptions?.SystemType; } set { GetSystemOptions().SystemType = value; } }

        public string Manufacturer { get { return this.SystemOptions?.Manufacturer; } set { GetSystemOptions().Manufacturer = value; } }

        public SystemManufacturer SystemManufacturer
        {
            get
            {
                // A missing SystemType becomes the enum's default value, so the key is still
                // built.
                return new SystemManufacturer(SystemType.GetValueOrDefault(), Manufacturer);
            }
        }

        public SystemOptions GetSystemOptions()
        {
            // Creates and assigns empty SystemOptions on first use, so callers can set values on
            // the result without a null check.
            return GetProperty(() => SystemOptions) ?? (SystemOptions = new SystemOptions());
        }

        public UnitOptions GetMetricUnitOptions()
        {
            // Missing metric unit options are filled with the metric defaults and kept on the
            // instance.
            return GetProperty(() => MetricUnitOptions) ?? (MetricUnitOptions = UnitOptions.GetDefaults(Ixrodor.Exchange.Core.UnitSystem.Metric));
        }

        public UnitOptions GetUSUnitOptions()
        {
            return GetProperty(() => USUnitOptions) ?? (USUnitOptions = UnitOptions.GetDefaults(Ixrodor.Exchange.Core.UnitSystem.US));
        }
        #endregion

        #region static helper methods

        public static ScaffoldSystem GetScaffoldSystem(string name)
        {
            var data = MasterDbHelper.GetScaffoldSystem(name);

            // Returns null rather than an empty system when no record matches.
            if (data == null)
                return null;

            return new ScaffoldSystem(data);
        }

        public static ScaffoldSystem GetScaffoldSystem(SystemManufacturer system)
        {
            var data = MasterDbHelper.GetScaffoldSystem(system);

            if (data == null)
                return null;

            return new ScaffoldSystem(data);
        }

        public static void SaveDefaultStairOptions(StairOptions options, SystemManufacturer system)
        {
            // Only changes an existing system; no record is created if none is found.
            var item = GetScaffoldSystem(system);

            if (item != null)
            {
                // Stair options are stored on the general SystemOptions, which is created if it is
                // missing.
                item.GetSystemOptions().StairOptions = options;

                item.Save();
            }
        }

        public static StairOptions LoadDefaultStairOptions(SystemManufacturer system)
        {
            var item = GetScaffoldSystem(system);

            // Falls back to the default system when no system matches the given key.
            if (item == null)
            {
                item = new ScaffoldSystem();
                item.Load(null);
            }

            if (item?.SystemOptions != null)
                return item.SystemOptions.StairOptions;

            return null;
        }

        public static SystemOptions LoadWallScaffoldSystemOptions(SystemManufacturer system)
        {
            // Same fallback to the default system as LoadDefaultStairOptions, but returns the wall
            // option set.
            var item = GetScaffoldSystem(system);

            if (item == null)
            {
                item = new ScaffoldSystem();
                item.Load(null);
            }

            if (item?.WallScaffoldSystemOptions != null)
                return item.WallScaffoldSystemOptions;

            return null;
        }

        public static void SaveCircularScaffoldSystemOptions(SystemOptions options, SystemManufacturer system)
        {
            var scaffoldSystem = GetScaffoldSystem(system);

            if (scaffoldSystem != null)
            {
                // Replaces the whole circular option set, then saves the whole system record.
                scaffoldSystem.CircularScaffoldSystemOptions = options;

                scaffoldSystem.Save();
            }
        }

        public static SystemOptions LoadCircularScaffoldSystemOptions(SystemManufacturer system)
        {
            var item = GetScaffoldSystem(system);

            if (item == null)
            {
                item = new ScaffoldSystem();
                item.Load(null);
            }

            if (item?.CircularScaffoldSystemOptions != null)
                return item.CircularScaffoldSystemOptions;

            return null;
        }

        public static void DeleteCircularScaffoldSystemOptions(SystemManufacturer system)
        {
            var scaffoldSystem = GetScaffoldSystem(system);

            if (scaffoldSystem != null)
            {
                // Setting the set to null and saving stores a null circular set on the record.
                scaffoldSystem.CircularScaffoldSystemOptions = null;

                scaffoldSystem.Save();
            }
        }

        public static void SaveBoilerScaffoldSystemOptions(SystemOptions options, SystemManufacturer system)
        {
            var scaffoldSystem = GetScaffoldSystem(system);

            if (scaffoldSystem != null)
            {
                // Replaces the whole boiler option set, then saves the whole system record.
                scaffoldSystem.BoilerScaffoldSystemOptions = options;

                scaffoldSystem.Save();
            }
        }

        public static SystemOptions LoadBoilerScaffoldSystemOptions(SystemManufacturer system)
        {
            var item = GetScaffoldSystem(system);

            // Falls back to the default system when no system matches the given key.
            if (item == null)
            {
                item = new ScaffoldSystem();
                item.Load(null);
            }

            if (item?.BoilerScaffoldSystemOptions != null)
                return item.BoilerScaffoldSystemOptions;

            return null;
        }

        public static void DeleteBoilerScaffoldSystemOptions(SystemManufacturer system)
        {
            var scaffoldSystem = GetScaffoldSystem(system);

            if (scaffoldSystem != null)
            {
                // Setting the set to null and saving stores a null boiler set on the record.
                scaffoldSystem.BoilerScaffoldSystemOptions = null;

                scaffoldSystem.Save();
            }
        }
        #endregion
    }
}
