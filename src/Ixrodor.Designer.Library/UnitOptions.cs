/*
 * Models measurement units and the per-document set of units used for display. A MeasurementUnit
 * holds a unit's type, symbols and scale factor, and its display getters fall back in a chain:
 * small and large display units fall back to DisplayUnit, which falls back to Symbol. UnitOptions
 * keeps a list of these units keyed in practice by UnitType: the indexer finds or replaces the
 * unit for a type, the helpers read or set its display strings, and the dictionary helpers collect
 * them per type. Both classes map to and from data records, and GetDefaults builds a ready set of
 * nine units for SI or for any other system.
 */
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// A single unit definition; its three display getters return a stored string when there is one
    /// and otherwise fall back along the chain described above.
    /// </summary>
    public class MeasurementUnit : EntityModel<MeasureUnitData>
    {
        #region Constructors

        public MeasurementUnit()
        {
        }

        protected MeasurementUnit(MeasureUnitData entity) : base(entity)
        {
        }

        protected MeasurementUnit(MeasurementUnit other) : base(other)
        {
        }

        /// <summary>
        /// Sets only the type and base symbol, so every display string reads back as this symbol
        /// until one is assigned.
        /// </summary>
        public MeasurementUnit(UnitType unitType, string symbol)
        {
            UnitType = unitType;
            Symbol = symbol;
        }

        /// <summary>
        /// Null input gives null rather than an empty unit.
        /// </summary>
        public static MeasurementUnit CreateFrom(MeasureUnitData entity)
        {
            return entity != null ? new MeasurementUnit(entity) : null;
        }

        public static MeasurementUnit CreateFrom(MeasurementUnit other)
        {
            return other != null ? new MeasurementUnit(other) : null;
        }

        #endregion Constructors

        #region Properties

        public UnitType? UnitType
        {
            get => GetValue<UnitType?>();
            set => SetValue(value);
        }

        public UnitSystem? UnitSystem
        {
            get => GetValue<UnitSystem?>();
            set => SetValue(value);
        }

        public double? ScaleFactor
        {
            get => GetValue<double?>();
            set => SetValue(value);
        }

        public string Name
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string Symbol
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string OtherSymbols
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string BaseUnitSymbol
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        /// <summary>
        /// When no display unit is stored, this falls back to Symbol; e.g. a unit with Symbol "m2"
        /// and nothing stored reads "m2".
        /// </summary>
        public string DisplayUnit
        {
            get => GetValue<string>() ?? Symbol;
            set => SetValue(value);
        }

        /// <summary>
        /// Falls back to DisplayUnit and so, in turn, to Symbol; a unit with only Symbol "deg"
        /// reads "deg" here as well.
        /// </summary>
        public string DisplaySmallUnit
        {
            get => GetValue<string>() ?? DisplayUnit;
            set => SetValue(value);
        }

        public string DisplayUnitLarge
        {
            get => GetValue<string>() ?? DisplayUnit;
            set => SetValue(value);
        }

        #endregion Properties

        #region Class Overrides

        /// <summary>
        /// All fields are copied before base.MapFromEntity runs, including the three display
        /// strings, which may be null and then fall back through the getters.
        /// </summary>
        public override void MapFromEntity(MeasureUnitData entity)
        {
            UnitSystem		 = entity.unitSystem;
            UnitType		 = entity.unitType;
            Symbol			 = entity.symbol;
            Name			 = entity.name;
            OtherSymbols	 = entity.otherSymbols;
            BaseUnitSymbol	 = entity.baseUnitSymbol;
            ScaleFactor		 = entity.scaleFactor;
            DisplayUnit		 = entity.displayUnit;
            DisplaySmallUnit = entity.displayUnitSmall;
            DisplayUnitLarge = entity.displayUnitLarge;

            base.MapFromEntity(entity);
        }

        /// <summary>
        /// After the base step, a missing Entity is created here, so a unit built in code (as in
        /// GetDefaults) can still be written out.
        /// </summary>
        public override void MapToEntity()
        {
            base.MapToEntity();

            if (Entity == null)
                Entity = new MeasureUnitData();

            Entity.unitSystem		 = GetProperty(() => UnitSystem);
            Entity.unitType			 = GetProperty(() => UnitType);
            Entity.symbol			 = GetProperty(() => Symbol);
            Entity.name				 = GetProperty(() => Name);
            Entity.otherSymbols		 = GetProperty(() => OtherSymbols);
            Entity.baseUnitSymbol	 = GetProperty(() => BaseUnitSymbol);
            Entity.scaleFactor		 = GetProperty(() => ScaleFactor);
            Entity.displayUnit		 = GetProperty(() => DisplayUnit);
            Entity.displayUnitSmall  = GetProperty(() => DisplaySmallUnit);
            Entity.displayUnitLarge  = GetProperty(() => DisplayUnitLarge);
        }

        #endregion Class Overrides
    }

    /// <summary>
    /// Holds the unit system and the list of units; most helpers look units up by UnitType through
    /// the indexer.
    /// </summary>
    public class UnitOptions : OptionsEntityModelBase<UnitOptionsData>
    {
        #region Constructors

        public UnitOptions()
        {
        }

        protected UnitOptions(UnitOptionsData entity) : base(entity)
        {
        }

        protected UnitOptions(UnitOptions other) : base(other)
        {
        }

        /// <summary>
        /// Creates the Units list inside the scope returned by SuppressEvents, so the list exists
        /// before any mapping or lookup uses it.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            using (SuppressEvents())
                Units = new EntityModelList<MeasurementUnit, MeasureUnitData>();
        }

        /// <summary>
        /// Null input gives null rather than empty options.
        /// </summary>
        public static UnitOptions CreateFrom(UnitOptionsData entity)
        {
            return entity != null ? new UnitOptions(entity) : null;
        }

        public static UnitOptions CreateFrom(UnitOptions other)
        {
            return other != null ? new UnitOptions(other) : null;
        }

        #endregion Constructors

        #region Indexers

        /// <summary>
        /// Get returns the first unit whose UnitType matches. Set first removes every unit of that
        /// type and then adds the new one, so after a set the list holds exactly one entry for that
        /// type, placed at the end.
        /// </summary>
        public MeasurementUnit this[UnitType unitType]
        {
            get => Units.Items.GetFirst(x => x.UnitType == unitType);
            set
            {
                Units.RemoveAll(x => x.UnitType == unitType);
                Units.Items.Add(value);
            }
        }

        #endregion Indexers

        #region Properties

        public UnitSystem? UnitSystem
        {
            get => GetValue<UnitSystem?>();
            set => SetValue(value);
        }

        public EntityModelList<MeasurementUnit, MeasureUnitData> Units
        {
            get => GetValue<EntityModelList<MeasurementUnit, MeasureUnitData>>();
            set => SetValue(value);
        }

        #endregion Properties

        #region Class Overrides

        /// <summary>
        /// Units is cleared before loading, so mapping the same options twice does not duplicate
        /// units; a null or empty units array leaves the list empty. Each record is wrapped through
        /// MeasurementUnit.CreateFrom.
        /// </summary>
        public override void MapFromEntity(UnitOptionsData entity)
        {
            UnitSystem = entity.unitSystem;

            Units.Clear();

            if (!entity.units.IsNullOrEmpty())
            {
                Units.AddItems(entity.units.Select(x => MeasurementUnit.CreateFrom(x)));
            }

            base.MapFromEntity(entity);
        }

        /// <summary>
        /// Units are written back only when the list has items: each child first maps itself to its
        /// own entity, and then Entity.units is replaced by the list of those child entities. With
        /// an empty list, Entity.units keeps whatever it already held.
        /// </summary>
        public override void MapToEntity()
        {
            base.MapToEntity();

            Entity.unitSystem = GetProperty(() => UnitSystem);

            if (!GetProperty(() => Units).Items.IsNullOrEmpty())
            {
                GetProperty(() => Units).MapToChildEntities();

                Entity.units = GetProperty(() => Units).Items.Select(x => x.Entity).ToList();
            }
        }

        #endregion Class Overrides

        #region Helper Functions

        /// <summary>
        /// Uses the unit stored for the type when it yields a display string, and otherwise asks
        /// DisplayUnits for the local default for that type.
        /// </summary>
        public string GetDisplayUnit(UnitType unitType)
        {
            return this[unitType]?.DisplayUnit ?? DisplayUnits.GetLocalDisplayUnit(unitType);
        }

        public string GetDisplaySmallUnit(UnitType unitType)
        {
            return this[unitType]?.DisplaySmallUnit ?? DisplayUnits.GetLocalDisplaySmallUnit(unitType);
        }

        /// <summary>
        /// Changes an existing unit only; when no unit of this type is in the list nothing is added
        /// and the call does nothing.
        /// </summary>
        public void SetDisplayUnit(UnitType unitType, string symbol)
        {
            if (this[unitType] != null)
                this[unitType].DisplayUnit = symbol;
        }

        public void SetDisplaySmallUnit(UnitType unitType, string symbol)
        {
            if (this[unitType] != null)
                this[unitType].DisplaySmallUnit = symbol;
        }

        /// <summary>
        /// Builds a new dictionary from UnitType to display string on every call; an empty or
        /// missing list gives an empty dictionary. A unit whose UnitType is null is keyed by the
        /// enum's default value.
        /// </summary>
        public Dictionary<UnitType, string> GetDisplayUnits()
        {
            Dictionary<UnitType, string> units = new Dictionary<UnitType, string>();

            if (Units.IsNullOrEmpty())
                return units;

            foreach (var unit in Units.Items)
            {
                units.SetValue(unit.UnitType.GetValueOrDefault(), unit.DisplayUnit);
            }

            return units;
        }

        /// <summary>
        /// Same as GetDisplayUnits but reads DisplaySmallUnit, which falls back to DisplayUnit and
        /// then Symbol.
        /// </summary>
        public Dictionary<UnitType, string> GetDisplaySmallUnits()
        {
            Dictionary<UnitType, string> units = new Dictionary<UnitType, string>();

            if (Units.IsNullOrEmpty())
                return units;

            foreach (var unit in Units.Items)
            {
                units.SetValue(unit.UnitType.GetValueOrDefault(), unit.DisplaySmallUnit);
            }

            return units;
        }

        #endregion Helper Functions

        /// <summary>
        /// Any system other than SI gets the imperial-style list. Entity is set up front so the
        /// options already have a data record to map into.
        /// </summary>
        public static UnitOptions GetDefaults(UnitSystem unitSystem = Exchange.Core.UnitSystem.SI)
        {
            var options = new UnitOptions
            {
                UnitSystem = unitSystem,
                Entity = new UnitOptionsData()
            };

            // Units are added straight to Items, one per type, nine in each branch. Worked case
            // for SI Force: Symbol "N", DisplayUnit "kN", DisplaySmallUnit "N"; for Angle nothing
            // else is set, so GetDisplayUnit(UnitType.Angle) returns "deg" through the Symbol
            // fallback.
            if (unitSystem == Exchange.Core.UnitSystem.SI)
            {
                options.Units.Items.Add(new MeasurementUnit(UnitType.Linear, "m") { DisplayUnit = "m", DisplaySmallUnit = "cm" });
                options.Units.Items.Add(new MeasurementUnit(UnitType.Angle, "deg"));
                options.Units.Items.Add(new MeasurementUnit(UnitType.Area, "m2") { DisplaySmallUnit = "cm2" });
                options.Units.Items.Add(new MeasurementUnit(UnitType.Volume, "m3") { DisplaySmallUnit = "cm3" });
                options.Units.Items.Add(new MeasurementUnit(UnitType.Weight, "kg"));
                options.Units.Items.Add(new MeasurementUnit(UnitType.Force, "N") { DisplayUnit = "kN", DisplaySmallUnit = "N" });
                options.Units.Items.Add(new MeasurementUnit(UnitType.Btu, "W"));
                options.Units.Items.Add(new MeasurementUnit(UnitType.Pressure, "Pa") { DisplayUnit = "kPa", DisplaySmallUnit = "Pa" });
                options.Units.Items.Add(new MeasurementUnit(UnitType.Temperature, "°C"));
			}
            else
            {
                // Mirrors the SI list with imperial symbols; Linear shows "ft" with small unit
                // "in", and Pressure uses "psf" for both display strings.
                options.Units.Items.Add(new MeasurementUnit(UnitType.Linear, "ft") { DisplayUnit = "ft", DisplaySmallUnit = "in" });
                options.Units.Items.Add(new MeasurementUnit(UnitType.Angle, "deg"));
                options.Units.Items.Add(new MeasurementUnit(UnitType.Area, "ft2") { DisplaySmallUnit = "in2" });
                options.Units.Items.Add(new MeasurementUnit(UnitType.Volume, "ft3") { DisplaySmallUnit = "in3" });
                options.Units.Items.Add(new MeasurementUnit(UnitType.Weight, "lb"));
                options.Units.Items.Add(new MeasurementUnit(UnitType.Force, "lbf") { DisplayUnit = "kip", DisplaySmallUnit = "lbf"});
                options.Units.Items.Add(new MeasurementUnit(UnitType.Btu, "Btu/h"));
                options.Units.Items.Add(new MeasurementUnit(UnitType.Pressure, "psf") { DisplayUnit = "psf", DisplaySmallUnit = "psf" });
                options.Units.Items.Add(new MeasurementUnit(UnitType.Temperature, "°F"));
            }

            return options;
        }
    }
}
