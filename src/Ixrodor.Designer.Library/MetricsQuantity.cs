/*
 * Models one measured quantity of a design: what kind of metric it is, its stored and displayed
 * value, its unit, and which bays or bay levels it counts. Most values live behind the base
 * class's GetValue and SetValue. MapFromEntity and MapToEntity copy them to and from a
 * MetricsQuantityData record. GetBayFilter and GetLevelFilter turn the BayType flags and WorkPhase
 * into predicates, using FilterByBayType for each flag. Static lookup tables map each
 * MetricsQuantityType to a unit type, a display symbol built from the shared DisplayDistUnit, and
 * whether bay limits or a bay filter apply; ResetUnitSymbol draws on these tables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using NLog;
using FluentValidation;
using LiteDB;
using Newtonsoft.Json;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Derives from DbEntityModel, typed with itself and its stored record, MetricsQuantityData,
    /// which the two mapping methods fill and read.
    /// </summary>
    public class MetricsQuantity : DbEntityModel<MetricsQuantity, MetricsQuantityData>
    {
        public MetricsQuantity() : base()
        {
        }

        protected MetricsQuantity(MetricsQuantityData entity)
            : base(entity)
        {
        }

        // Copy Constructor.
        protected MetricsQuantity(MetricsQuantity other) : base(other)
        {
        }

        /// <summary>
        /// Shared by every instance and read by GetUnitSymbol on each call, so a change affects
        /// symbols produced afterwards. A UnitSymbol already held by an instance stays as it is
        /// until ResetUnitSymbol runs again. It starts as the display unit for Meter.
        /// </summary>
        public static string DisplayDistUnit { get; set; } = DisplayUnits.GetDisplayUnit(Exchange.Core.UnitType.Meter);

        protected override void Initialize()
        {
            // The base initialisation runs first, before the validator is set.
            base.Initialize();
            using (SuppressEvents())
            {
                // The validator is set while events are held back by the disposable scope that
                // SuppressEvents returns, which ends with the using block.
                Validator = new MetricsQuantityValidator();
            }
        }

        /// <summary>
        /// Unlike the other values, the two ids are plain auto-properties and do not go through
        /// GetValue and SetValue.
        /// </summary>
        public ObjectId AssemblyId { get; set; }
        public ObjectId ConceptModelId { get; set; }

        /// <summary>
        /// Derived by ResetUnitSymbol, which converts BaseValue into the current UnitSymbol.
        /// </summary>
        public double? UnitValue
        {
            get => GetValue<double?>();
            set => SetValue(value);
        }
        public double? BaseValue
        {
            get => GetValue<double?>();
            set => SetValue(value);
        } // Base Value in Meters, Meters^2, Meters^3
        public string WorkPhase
        {
            get => GetValue<string>();
            set => SetValue(value);
        }
        public string UnitName
        {
            get => GetValue<string>();
            set => SetValue(value);
        }
        public string Description
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public MetricsQuantityType? MetricsType
        {
            get => GetValue<MetricsQuantityType?>();
            set => SetValue(value);
        }

        public MetricsBayTypes? BayType
        {
            get => GetValue<MetricsBayTypes?>();
            set => SetValue(value);
        }

        public BayBaseTarget? BayBaseLimit
        {
            get => GetValue<BayBaseTarget?>();
            set => SetValue(value);
        }

        public BayTopTarget? BayTopLimit
        {
            get => GetValue<BayTopTarget?>();
            set => SetValue(value);
        }

        public string UnitSymbol
        {
            get => GetValue<string>();
            set => SetValue(value);
        }
        public UnitType? UnitType
        {
            get => GetValue<UnitType?>();
            set => SetValue(value);
        }

        public bool? UserAdded
        {
            get => GetValue<bool?>();
            set => SetValue(value);
        }

        /// <summary>
        /// An unset value reads as true, so a quantity counts as exported unless Export has been
        /// set to false.
        /// </summary>
        public bool? Export
        {
            get => GetValue<bool?>() ?? true;
            set => SetValue(value);
        }

        /// <summary>
        /// The record's name field feeds UnitName, and its baseLimit and topLimit fields feed
        /// BayBaseLimit and BayTopLimit. The base mapping runs only after this class's own fields
        /// are set. A null entity fails at the first read.
        /// </summary>
        public override void MapFromEntity(MetricsQuantityData entity)
        {
            Id = entity.id;
            AssemblyId = entity.assemblyId;
            ConceptModelId = entity.conceptModelId;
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
            Export = entity.export;

            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            // The record is created on first use, so this method can be called on a model that was
            // never loaded from storage.
            if (Entity == null)
            {
                Entity = new MetricsQuantityData();
            }

            base.MapToEntity();
            // A missing Id is generated once and written both to the model and to the record, so
            // later saves reuse the same id.
            Entity.id = Id ?? (Id = ObjectId.NewObjectId());
            Entity.assemblyId = GetProperty(() => AssemblyId);
            Entity.conceptModelId = GetProperty(() => ConceptModelId);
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
            Entity.export = GetProperty(() => Export);
        }

        /// <summary>
        /// The bay type flags are joined with OR, and WorkPhase is then joined with AND. For
        /// example, BayType Connector|Stair with WorkPhase "A" gives (IsConnectorBay || IsStairBay)
        /// &amp;&amp; WorkPhase == "A". The method returns null, not a match-all predicate, when
        /// BayType is None and WorkPhase is null, so callers must handle a null filter.
        /// </summary>
        public Func<Bay, bool> GetBayFilter()
        {
            Expression<Func<Bay, bool>> predicate = null;

            if (BayType.GetValueOrDefault() != Exchange.Core.MetricsBayTypes.None)
            {
                foreach (var bayType in BayType.Value.GetFlags<MetricsBayTypes>())
                {
                    if (predicate == null)
                    {
                        // FilterByBayType is called again each time the compiled predicate runs,
                        // not once when the predicate is built. Each loop iteration captures its
                        // own bayType.
                        predicate = PredicateBuilder.Create<Bay>(x => FilterByBayType(bayType).Invoke(x));
                    }
                    else
                    {
                        predicate = PredicateBuilder.Or(predicate, PredicateBuilder.Create<Bay>(x => FilterByBayType(bayType).Invoke(x)));
                    }
                }
            }

            if (WorkPhase != null)
            {
                if (predicate == null)
                {
                    // The comparison reads this instance's WorkPhase each time the filter runs.
                    // The null check above, however, is made only when the filter is built.
                    predicate = PredicateBuilder.Create<Bay>(x => x.WorkPhase == WorkPhase);
                }
                else
                {
                    predicate = PredicateBuilder.And(predicate, PredicateBuilder.Create<Bay>(x => x.WorkPhase == WorkPhase));
                }
            }

            return predicate?.Compile();
        }
        
        /// <summary>
        /// Built the same way as GetBayFilter. The bay type tests run against each level's
        /// ParentBay, while WorkPhase is compared with the level's own WorkPhase.
        /// </summary>
        public Func<BayLevel, bool> GetLevelFilter()
        {
            Expression<Func<BayLevel, bool>> predicate = null;

            if (BayType.GetValueOrDefault() != Exchange.Core.MetricsBayTypes.None)
            {
                foreach (var bayType in BayType.Value.GetFlags<MetricsBayTypes>())
                {
                    if (predicate == null)
                    {
                        predicate = PredicateBuilder.Create<BayLevel>(x => FilterByBayType(bayType).Invoke(x.ParentBay));
                    }
                    else
                    {
                        predicate = PredicateBuilder.Or(predicate, PredicateBuilder.Create<BayLevel>(x => FilterByBayType(bayType).Invoke(x.ParentBay)));
                    }
                }
            }

            if (WorkPhase != null)
            {
                if (predicate == null)
                {
                    predicate = PredicateBuilder.Create<BayLevel>(x => x.WorkPhase == WorkPhase);
                }
                else
                {
                    predicate = PredicateBuilder.And(predicate, PredicateBuilder.Create<BayLevel>(x => x.WorkPhase == WorkPhase));
                }
            }

            return predicate?.Compile();
        }

        /// <summary>
        /// Gives the test for a single bay type. Null, None, or any value without its own case,
        /// such as several flags combined, gives null. Callers therefore split combined flags
        /// first, as the two filter builders do.
        /// </summary>
        public static Func<Bay, bool> FilterByBayType(MetricsBayTypes? bayType)
        {
            if (bayType != null)
            {
                switch (bayType.Value)
                {
                    case Exchange.Core.MetricsBayTypes.None:
                        return null;
                    case Exchange.Core.MetricsBayTypes.Connector:
                        return x => x.IsConnectorBay;
                    case Exchange.Core.MetricsBayTypes.Cantilever:
                        return x => x.IsCantileverBay;
                    case Exchange.Core.MetricsBayTypes.Bracket:
                        // Cantilever bays are left out, so a bay that is both bracket and
                        // cantilever is counted under Cantilever only.
                        return x => x.IsBracketBay && !x.IsCantileverBay;
                    case Exchange.Core.MetricsBayTypes.Stair:
                        return x => x.IsStairBay;
                    case Exchange.Core.MetricsBayTypes.Landings:
                        return x => x.IsStairLandingBay;
                    case Exchange.Core.MetricsBayTypes.Ladders:
                        // Unlike the other cases, this one is a method call on the bay rather than
                        // a property.
                        return x => x.HasLadders();
                    case Exchange.Core.MetricsBayTypes.Hanging:
                        return x => x.IsHangingBay;
                    case Exchange.Core.MetricsBayTypes.Regular:
                        return x => x.IsRegularBay;
                }
            }

            return null;
        }

        /// <summary>
        /// A null MetricsType becomes the enum's default value, which is then looked up in the
        /// static table.
        /// </summary>
        public bool RequiresBayLimits()
        {
            return RequiresBayLimits(MetricsType.GetValueOrDefault());
        }

        public bool RequiresBayFilter()
        {
            return RequiresBayFilter(MetricsType.GetValueOrDefault());
        }

        /// <summary>
        /// A null or any other UnitType gives false.
        /// </summary>
        public bool IsDistanceBasedUnit()
        {
            switch (UnitType)
            {
                case Exchange.Core.UnitType.Meter:
                case Exchange.Core.UnitType.Squaremeter:
                case Exchange.Core.UnitType.Cubicmeter:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// UnitType is filled from MetricsType only when UnitType is still null. An explicitly set
        /// UnitType is kept, but the symbol below is always derived from MetricsType. For example,
        /// if MetricsType is TotalFloorArea and DisplayDistUnit is "mm", UnitType becomes
        /// Squaremeter and UnitSymbol becomes "mm2".
        /// </summary>
        public void ResetUnitSymbol(bool resetValue = true)
        {
            if (UnitType == null)
            {
                if (MetricsType != null)
                {
                    UnitType = GetUnitType(MetricsType.Value);
                }
            }

            // Undefined stops the method here, leaving UnitSymbol and UnitValue unchanged. If
            // UnitType and MetricsType are both null, UnitType stays null and passes this check.
            if (UnitType == Exchange.Core.UnitType.Undefined)
            {
                return;
            }

            UnitSymbol = GetUnitSymbol(MetricsType.GetValueOrDefault());

            // UnitValue is recalculated only when a base value exists and the symbol is non-empty.
            // Otherwise it keeps its old value.
            if (BaseValue.HasValue && !UnitSymbol.IsNullOrEmpty())
            {
                UnitValue = BaseValue.Value.ConvertTo(UnitSymbol);
            }
        }

        /// <summary>
        /// A fixed lookup from metric type to unit type. None, OverallWidth, the connector,
        /// cantilever and bracket top surface areas, and any type not listed give Undefined, which
        /// makes ResetUnitSymbol stop early. No case returns Cubicmeter.
        /// </summary>
        public static UnitType GetUnitType(MetricsQuantityType metricsType)
        {
            switch (metricsType)
            {
                case MetricsQuantityType.None:
                    return Exchange.Core.UnitType.Undefined;
                case MetricsQuantityType.OverallWidth:
                    return Exchange.Core.UnitType.Undefined;
                case MetricsQuantityType.OverallDepth:
                    return Exchange.Core.UnitType.Meter;
                case MetricsQuantityType.OverallHeight:
                    return Exchange.Core.UnitType.Meter;
                case MetricsQuantityType.TotalHeight:
                    return Exchange.Core.UnitType.Meter;
                case MetricsQuantityType.TotalFloorArea:
                    return Exchange.Core.UnitType.Squaremeter;
                case MetricsQuantityType.ExposedFloorArea:
                    return Exchange.Core.UnitType.Squaremeter;
                case MetricsQuantityType.TotalMeterage:
                    return Exchange.Core.UnitType.Meter;
                case MetricsQuantityType.ClearNetMeterage:
                    return Exchange.Core.UnitType.Meter;
                case MetricsQuantityType.NetMeterage:
                    return Exchange.Core.UnitType.Meter;
                case MetricsQuantityType.ClearMeterage:
                    return Exchange.Core.UnitType.Meter;
                case MetricsQuantityType.BaseArea:
                    return Exchange.Core.UnitType.Meter;
                case MetricsQuantityType.FloorArea:
                    return Exchange.Core.UnitType.Meter;
                case MetricsQuantityType.PlatformArea:
                    return Exchange.Core.UnitType.Meter;
                case MetricsQuantityType.TopSurfaceArea:
                    return Exchange.Core.UnitType.Meter;
                case MetricsQuantityType.ExposedTopSurfaceArea:
                    return Exchange.Core.UnitType.Meter;
                case MetricsQuantityType.RegularBayTopSurfaceArea:
                    return Exchange.Core.UnitType.Squaremeter;
                case MetricsQuantityType.ConnectorBayTopSurfaceArea:
                    return Exchange.Core.UnitType.Undefined;
                case MetricsQuantityType.CantileverBayTopSurfaceArea:
                    return Exchange.Core.UnitType.Undefined;
                case MetricsQuantityType.BracketBayTopSurfaceArea:
                    return Exchange.Core.UnitType.Undefined;
                case MetricsQuantityType.ShelvingArea:
                    return Exchange.Core.UnitType.Squaremeter;
                case MetricsQuantityType.NonConveyedPositions:
                    return Exchange.Core.UnitType.Meter;
                case MetricsQuantityType.TubeArea:
                    return Exchange.Core.UnitType.Meter;
                case MetricsQuantityType.BoxArea:
                    return Exchange.Core.UnitType.Meter;
                default:
                    return Exchange.Core.UnitType.Undefined;
            }
        }

        /// <summary>
        /// Length units are shown as DisplayDistUnit itself. Area and volume units append 2 or 3,
        /// for example "mm" gives "mm2". The compound "ft-in" gives "ft2" or "ft3" instead, since
        /// "ft-in2" would not name a unit. Any other unit type, including Undefined, is left to
        /// DisplayUnits.
        /// </summary>
        public static string GetUnitSymbol(MetricsQuantityType metricsType)
        {
            var unitType = GetUnitType(metricsType);
            switch (unitType)
            {
                case Exchange.Core.UnitType.Meter:
                    return DisplayDistUnit;
                case Exchange.Core.UnitType.Squaremeter:
                    return DisplayDistUnit == "ft-in"? "ft2": $"{DisplayDistUnit}2";
                case Exchange.Core.UnitType.Cubicmeter:
                    return DisplayDistUnit == "ft-in" ? "ft3" : $"{DisplayDistUnit}3";
                default:
                    return DisplayUnits.GetDisplayUnit(unitType);
            }
        }

        /// <summary>
        /// A per-type yes or no table. Any type not listed, including None, gives false.
        /// </summary>
        public static bool RequiresBayLimits(MetricsQuantityType metricsType)
        {
            switch (metricsType)
            {
                case MetricsQuantityType.OverallWidth:
                    return false;
                case MetricsQuantityType.OverallDepth:
                    return false;
                case MetricsQuantityType.OverallHeight:
                    return true;
                case MetricsQuantityType.TotalHeight:
                    return true;
                case MetricsQuantityType.TotalFloorArea:
                    return false;
                case MetricsQuantityType.ExposedFloorArea:
                    return true;
                case MetricsQuantityType.TotalMeterage:
                    return true;
                case MetricsQuantityType.ClearMeterage:
                    return true;
                case MetricsQuantityType.ClearNetMeterage:
                    return true;
                case MetricsQuantityType.NetMeterage:
                    return true;
                case MetricsQuantityType.BaseArea:
                    return false;
                case MetricsQuantityType.FloorArea:
                    return true;
                case MetricsQuantityType.PlatformArea:
                    return false;
                case MetricsQuantityType.TopSurfaceArea:
                    return false;
                case MetricsQuantityType.ExposedTopSurfaceArea:
                    return false;
                case MetricsQuantityType.RegularBayTopSurfaceArea:
                    return true;
                case MetricsQuantityType.ConnectorBayTopSurfaceArea:
                    return false;
                case MetricsQuantityType.CantileverBayTopSurfaceArea:
                    return false;
                case MetricsQuantityType.BracketBayTopSurfaceArea:
                    return false;
                case MetricsQuantityType.ShelvingArea:
                    return true;
                case MetricsQuantityType.NonConveyedPositions:
                    return false;
                case MetricsQuantityType.TubeArea:
                    return false;
                case MetricsQuantityType.BoxArea:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A per-type yes or no table that says true for most types. It gives false only for
        /// OverallWidth, OverallDepth, FloorArea and any type not listed, including None.
        /// </summary>
        public static bool RequiresBayFilter(MetricsQuantityType metricsType)
        {
            switch (metricsType)
            {
                case MetricsQuantityType.OverallWidth:
                    return false;
                case MetricsQuantityType.OverallDepth:
                    return false;
                case MetricsQuantityType.OverallHeight:
                    return true;
                case MetricsQuantityType.TotalHeight:
                    return true;
                case MetricsQuantityType.TotalFloorArea:
                    return true;
                case MetricsQuantityType.ExposedFloorArea:
                    return true;
                case MetricsQuantityType.TotalMeterage:
                    return true;
                case MetricsQuantityType.ClearMeterage:
                    return true;
                case MetricsQuantityType.ClearNetMeterage:
                    return true;
                case MetricsQuantityType.NetMeterage:
                    return true;
                case MetricsQuantityType.BaseArea:
                    return true;
                case MetricsQuantityType.FloorArea:
                    return false;
                case MetricsQuantityType.PlatformArea:
                    return true;
                case MetricsQuantityType.TopSurfaceArea:
                    return true;
                case MetricsQuantityType.ExposedTopSurfaceArea:
                    return true;
                case MetricsQuantityType.RegularBayTopSurfaceArea:
                    return true;
                case MetricsQuantityType.ConnectorBayTopSurfaceArea:
                    return true;
                case MetricsQuantityType.CantileverBayTopSurfaceArea:
                    return true;
                case MetricsQuantityType.BracketBayTopSurfaceArea:
                    return true;
                case MetricsQuantityType.ShelvingArea:
                    return true;
                case MetricsQuantityType.NonConveyedPositions:
                    return true;
                case MetricsQuantityType.TubeArea:
                    return true;
                case MetricsQuantityType.BoxArea:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Created only in Initialize and stored as the model's Validator.
        /// </summary>
        private class MetricsQuantityValidator : AbstractValidator<MetricsQuantity>
        {
            public MetricsQuantityValidator()
            {
                // NotEmpty fails on null, empty or whitespace-only text, so a name is required and
                // limited to 20 characters. A description is required and limited to 100
                // characters.
                RuleFor(x => x.UnitName).NotEmpty().MaximumLength(20);
                RuleFor(x => x.Description).NotEmpty().MaximumLength(100);
                // A metric type must be chosen. The static tables otherwise fall back to their
                // defaults.
                RuleFor(x => x.MetricsType).NotNull();
            }
        }
    }
}
