/*
 * Wraps a stored MetricsQuantityData record as an editable model whose properties are held through
 * the GetValue/SetValue calls rather than in fields of this class. MapFromEntity copies the
 * record's fields into those properties, and MapToEntity copies them back, creating the record and
 * its id first if needed. The static Fetch overloads look up one record by id or by predicate and
 * wrap it with CreateFrom. Static lookup tables map a metrics type to a unit type, and to whether
 * bay limits or a bay filter apply. The instance methods run those tables on the model's own
 * MetricsType or UnitType.
 */
using System;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data.Entities;

namespace Ixrodor.Exchange.Library
{
    public class MetricsQuantity : DbEntityModel<MetricsQuantity, MetricsQuantityData>
    {
        public MetricsQuantity() { }
        protected MetricsQuantity(MetricsQuantityData entity) : base(entity) { }
        protected MetricsQuantity(MetricsQuantity other) : base(other) { }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// A null record gives a null model rather than an exception, so the Fetch overloads pass a
        /// missing record through as null.
        /// </summary>
        public static MetricsQuantity CreateFrom(MetricsQuantityData entity)
        {
            return entity != null ? new MetricsQuantity(entity) : null;
        }

        /// <summary>
        /// Copy factory with the same null-in, null-out rule as the record overload.
        /// </summary>
        public static MetricsQuantity CreateFrom(MetricsQuantity other)
        {
            return other != null ? new MetricsQuantity(other) : null;
        }

        /// <summary>
        /// Builds an equality predicate on the record's id field and hands it to the criteria
        /// overload, so both overloads share one lookup path.
        /// </summary>
        public static MetricsQuantity Fetch(LiteDB.ObjectId id)
        {
            return Fetch(x => x.id == id);
        }

        /// <summary>
        /// The criteria is an expression tree rather than a compiled delegate, so the predicate
        /// reaches FetchEntity as data; whatever record comes back is wrapped by CreateFrom, and
        /// null stays null.
        /// </summary>
        public static MetricsQuantity Fetch(System.Linq.Expressions.Expression<Func<MetricsQuantityData, bool>> criteria)
        {
            return CreateFrom(DbEntityModel<MetricsQuantity, MetricsQuantityData>.FetchEntity(criteria));
        }

        public double? UnitValue
        {
            get { return GetValue<double?>(); }
            set { SetValue(value); }
        }

        public double? BaseValue
        {
            get { return GetValue<double?>(); }
            set { SetValue(value); }
        }

        public string WorkPhase
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string UnitName
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string Description
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public MetricsQuantityType? MetricsType
        {
            get { return GetValue<MetricsQuantityType?>(); }
            set { SetValue(value); }
        }

        public MetricsBayTypes? BayType
        {
            get { return GetValue<MetricsBayTypes?>(); }
            set { SetValue(value); }
        }

        public BayBaseTarget? BayBaseLimit
        {
            get { return GetValue<BayBaseTarget?>(); }
            set { SetValue(value); }
        }

        public BayTopTarget? BayTopLimit
        {
            get { return GetValue<BayTopTarget?>(); }
            set { SetValue(value); }
        }

        public string UnitSymbol
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public UnitType? UnitType
        {
            get { return GetValue<UnitType?>(); }
            set { SetValue(value); }
        }

        public bool? UserAdded
        {
            get { return GetValue<bool?>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// An unset value reads as true, and so does an explicit null, because the getter
        /// substitutes true for null. Neither MapFromEntity nor MapToEntity copies Export, so it
        /// does not travel to or from the record through these methods.
        /// </summary>
        public bool? Export
        {
            get { return GetValue<bool?>() ?? true; }
            set { SetValue(value); }
        }

        /// <summary>
        /// Same default as Export: null or unset reads as true. It is likewise left out of both
        /// mapping methods.
        /// </summary>
        public bool? Size
        {
            get { return GetValue<bool?>() ?? true; }
            set { SetValue(value); }
        }

        /// <summary>
        /// The entity must not be null, since its fields are read before anything else. The
        /// record's name field feeds UnitName, and the base mapping runs only after this class's
        /// own properties are set.
        /// </summary>
        public override void MapFromEntity(MetricsQuantityData entity)
        {
            UnitValue = entity.unitValue;
            BaseValue = entity.baseValue;
            UnitName = entity.name;
            Description = entity.description;
            UnitSymbol = entity.unitSymbol;
            UnitType = entity.unitType;
            MetricsType = entity.metricsType;
            BayType = entity.bayType;
            BayBaseLimit = entity.baseLimit;
            BayTopLimit = entity.topLimit;
            WorkPhase = entity.workPhase;
            UserAdded = entity.userAdded;
            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            //map parent items
            if (Entity == null) Entity = new MetricsQuantityData();
            base.MapToEntity();

            // The model's id is reused if present; otherwise a new ObjectId is generated and
            // stored on both the model and the record. For example, the first call on a new model
            // gets id X, and a second call writes the same X rather than a fresh id.
            Entity.id = Id ?? (Id = LiteDB.ObjectId.NewObjectId());

            // These assignments mirror MapFromEntity field for field, with UnitName written back
            // to name. A field added to one method must be added to the other, or it will not
            // survive a round trip.
            Entity.name = GetProperty(() => UnitName);
            Entity.unitValue = GetProperty(() => UnitValue);
            Entity.baseValue = GetProperty(() => BaseValue);
            Entity.description = GetProperty(() => Description);
            Entity.unitSymbol = GetProperty(() => UnitSymbol);
            Entity.unitType = GetProperty(() => UnitType);
            Entity.metricsType = GetProperty(() => MetricsType);
            Entity.bayType = GetProperty(() => BayType);
            Entity.baseLimit = GetProperty(() => BayBaseLimit);
            Entity.topLimit = GetProperty(() => BayTopLimit);
            Entity.workPhase = GetProperty(() => WorkPhase);
            Entity.userAdded = GetProperty(() => UserAdded);
        }

        public bool RequiresBayLimits()
        {
            // A null MetricsType is passed as the enum's zero value, so the answer is whatever the
            // static table gives for that member.
            return RequiresBayLimits(MetricsType ?? 0);
        }

        public bool RequiresBayFilter()
        {
            // Same null handling as RequiresBayLimits: an unset type is looked up as the enum's
            // zero value.
            return RequiresBayFilter(MetricsType ?? 0);
        }

        /// <summary>
        /// Only Feet, Inches and Meters count as distance-based. A null UnitType, or any other
        /// member, falls through to false.
        /// </summary>
        public bool IsDistanceBasedUnit()
        {
            switch (UnitType)
            {
                case Core.UnitType.Feet:
                case Core.UnitType.Inches:
                case Core.UnitType.Meters:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Fixed table from metrics type to unit type, with any member not listed returning None.
        /// Traced with IsDistanceBasedUnit, Count maps to Feet and so would count as
        /// distance-based, while Files maps to FilesQty and would not. The model's own UnitType
        /// property is stored separately and is not set from this table here.
        /// </summary>
        public static Core.UnitType GetUnitType(MetricsQuantityType metricsType)
        {
            switch (metricsType)
            {
                case MetricsQuantityType.None: return Core.UnitType.None;
                case MetricsQuantityType.Workpack: return Core.UnitType.None;
                case MetricsQuantityType.Files: return Core.UnitType.FilesQty;
                case MetricsQuantityType.Weight: return Core.UnitType.Meters;
                case MetricsQuantityType.Hours: return Core.UnitType.Feet;
                case MetricsQuantityType.Length: return Core.UnitType.Inches;
                case MetricsQuantityType.Distance: return Core.UnitType.Inches;
                case MetricsQuantityType.Height: return Core.UnitType.Inches;
                case MetricsQuantityType.Count: return Core.UnitType.Feet;
                case MetricsQuantityType.Effort: return Core.UnitType.Feet;
                case MetricsQuantityType.CumulativeEffort: return Core.UnitType.Feet;
                case MetricsQuantityType.Value: return Core.UnitType.Feet;
                case MetricsQuantityType.EarnedValue: return Core.UnitType.Feet;
                case MetricsQuantityType.Production: return Core.UnitType.Feet;
                case MetricsQuantityType.CumulativeProduction: return Core.UnitType.Feet;
                case MetricsQuantityType.HoursRemaining: return Core.UnitType.Feet;
                case MetricsQuantityType.Points: return Core.UnitType.Feet;
                case MetricsQuantityType.EarnedPoints: return Core.UnitType.Feet;
                case MetricsQuantityType.RemainingPoints: return Core.UnitType.Feet;
                case MetricsQuantityType.HoursPerUnit: return Core.UnitType.Inches;
                case MetricsQuantityType.BayFabAuthorized: return Core.UnitType.None;
                case MetricsQuantityType.BayErectionAuthorized: return Core.UnitType.None;
                case MetricsQuantityType.ChangeOrders: return Core.UnitType.None;
            }
            return Core.UnitType.None;
        }

        /// <summary>
        /// Every member except None is listed; None and any unlisted value fall to false. Related
        /// types can differ: Length returns false while Distance and Height return true.
        /// </summary>
        public static bool RequiresBayLimits(MetricsQuantityType metricsType)
        {
            switch (metricsType)
            {
                case MetricsQuantityType.Workpack: return false;
                case MetricsQuantityType.Files: return false;
                case MetricsQuantityType.Weight: return true;
                case MetricsQuantityType.Hours: return true;
                case MetricsQuantityType.Length: return false;
                case MetricsQuantityType.Distance: return true;
                case MetricsQuantityType.Count: return true;
                case MetricsQuantityType.Effort: return true;
                case MetricsQuantityType.CumulativeEffort: return true;
                case MetricsQuantityType.Value: return true;
                case MetricsQuantityType.EarnedValue: return false;
                case MetricsQuantityType.Production: return true;
                case MetricsQuantityType.CumulativeProduction: return false;
                case MetricsQuantityType.HoursRemaining: return false;
                case MetricsQuantityType.Points: return false;
                case MetricsQuantityType.HoursPerUnit: return true;
                case MetricsQuantityType.BayFabAuthorized: return false;
                case MetricsQuantityType.BayErectionAuthorized: return false;
                case MetricsQuantityType.ChangeOrders: return false;
                case MetricsQuantityType.Height: return true;
                case MetricsQuantityType.EarnedPoints: return false;
                case MetricsQuantityType.RemainingPoints: return false;
            }
            return false;
        }

        /// <summary>
        /// Workpack, Files and Production are the only listed members that return false, and None
        /// falls to the default false. Production is also the only type that requires bay limits
        /// but not a bay filter; every other type that requires limits also requires the filter.
        /// </summary>
        public static bool RequiresBayFilter(MetricsQuantityType metricsType)
        {
            switch (metricsType)
            {
                case MetricsQuantityType.Workpack: return false;
                case MetricsQuantityType.Files: return false;
                case MetricsQuantityType.Weight: return true;
                case MetricsQuantityType.Hours: return true;
                case MetricsQuantityType.Length: return true;
                case MetricsQuantityType.Distance: return true;
                case MetricsQuantityType.Count: return true;
                case MetricsQuantityType.Effort: return true;
                case MetricsQuantityType.CumulativeEffort: return true;
                case MetricsQuantityType.Value: return true;
                case MetricsQuantityType.EarnedValue: return true;
                case MetricsQuantityType.Production: return false;
                case MetricsQuantityType.CumulativeProduction: return true;
                case MetricsQuantityType.HoursRemaining: return true;
                case MetricsQuantityType.Points: return true;
                case MetricsQuantityType.HoursPerUnit: return true;
                case MetricsQuantityType.BayFabAuthorized: return true;
                case MetricsQuantityType.BayErectionAuthorized: return true;
                case MetricsQuantityType.ChangeOrders: return true;
                case MetricsQuantityType.Height: return true;
                case MetricsQuantityType.EarnedPoints: return true;
                case MetricsQuantityType.RemainingPoints: return true;
            }
            return false;
        }
    }
}
