/*
 * Models a named value with its description, .NET type name, unit and kind, and maps it to and
 * from CustomPropertyData. Once TypeName holds text, the Value setter rejects any non-null value
 * whose runtime type name differs from it. Create and CreateFormula record TypeName from the value
 * they are given, and MapToEntity fills a missing type name from the current value. GetUnitType
 * resolves a unit first from the Unit text and then, for formula values, from the unit symbol
 * found in the formula string.
 */
using System;
using System.ComponentModel;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data.Entities;
using Ixrodor.Exchange.Library.Base;
using Newtonsoft.Json;

namespace Ixrodor.Exchange.Library
{

    /// <summary>
    /// Custom property helper
    /// </summary>
    public class CustomProperty : EntityModel<CustomPropertyData>
    {

        #region Constructor and copy methods
        public CustomProperty()
        {

        }

        protected CustomProperty(CustomPropertyData entity) : base(entity)
        {

        }

        protected CustomProperty(CustomProperty other) : base(other)
        {

        }

        /// <summary>
        /// Creates new instance of CustomProperty.
        /// </summary>
        public static CustomProperty Create(string key, object value, string description = null)
        {
            // Value is assigned before TypeName in the initializer, so TypeName is taken from the
            // value itself; a null value leaves TypeName null.
            return new CustomProperty { Key = key, Value = value, Description = description, TypeName = value?.GetType().FullName };
        }

        public static CustomProperty CreateFormula(string key, object value, string unit, string description = null)
        {
            return new CustomProperty { Key = key, Value = value, Description = description, TypeName = value?.GetType().FullName, Unit = unit };
        }

        public static CustomProperty CreateFrom(CustomPropertyData entity)
        {
            return entity != null ? new CustomProperty(entity) : null;
        }

        public static CustomProperty CreateFrom(CustomProperty other)
        {
            return other != null ? new CustomProperty(other) : null;
        }


        #endregion

        #region Properties
        public string Key
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public object Value
        {
            get => GetValue<object>();
            set
            {
                // Exact FullName comparison: with TypeName "System.Double", assigning the int 5
                // throws InvalidCastException, as would an instance of a derived type; null always
                // passes.
                if (!TypeName.IsNullOrEmpty() && value != null && value.GetType().FullName != TypeName) throw new InvalidCastException("value type mismatch");
                SetValue(value);
            }
        }

        public string Description
        {
            get => GetValue<string>();
            set => SetValue(value);
        }


        /// <summary>
        /// This is full .NET assembly type. 
        /// </summary>
        public string TypeName
        {
            get => GetValue<string>();
            set => SetValue(value);
        }


        /// <summary>
        /// This is used for formulas and unit measures!
        /// </summary>
        public string Unit
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        /// <summary>
        /// Indicates special formatting and conversion for the Value.
        /// </summary>
        public CustomPropertyType? ValueKind
        {
            get => GetValue<CustomPropertyType?>();
            set => SetValue(value);
        }
        #endregion

        #region Methods

        public override void MapFromEntity(CustomPropertyData entity)
        {
            Key = entity.key;
            Value = entity.value;
            Description = entity.description;
            TypeName = entity.typeName;
            Unit = entity.unit;
            ValueKind = entity.valueKind;
            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            if (Entity == null)
                Entity = new CustomPropertyData();
            base.MapToEntity();
            Entity.key = Key;
            Entity.value = Value;
            Entity.description = Description;
            Entity.unit = Unit;
            Entity.valueKind = ValueKind;
            // Only a null TypeName is replaced here; an empty one is written as is.
            Entity.typeName = TypeName ?? (Value?.GetType().FullName);
        }

        public Type GetValueType()
        {
            // A null or empty TypeName falls back to the runtime type of Value, which throws if
            // Value is null; otherwise Type.GetType resolves the name and returns null for a name
            // it cannot find.
            return TypeName.IsNullOrEmpty() ? Value.GetType() : Type.GetType(TypeName);
        }

        public override string ToString()
        {
            // Key "Width" with Value 2.5 gives "Width = 2.5"; a null Value leaves nothing after
            // the equals sign.
            return $"{Key} = {Value}";
        }

        /// <summary>
        /// Returns valu unit type if any. NOTE: Measure units are all in the "m" units always unless custom.
        /// </summary>
        public UnitType? GetUnitType()
        {
            UnitType? result = null;
            if (!Unit.IsNullOrEmpty())
            {
                // The Unit text is first parsed as a UnitType name; only if that yields null is it
                // passed to UnitsHelper.GetUnitType.
                result = Unit.NullEnumParse<UnitType>();
                if (result != null)
                    return result;

                result = UnitsHelper.GetUnitType(Unit);
                if (result != null)
                    return result;
            }
            // Reached when Unit is empty or unresolved; only string values of kind Formula are
            // searched for a unit symbol, so any other case returns null.
            if (Value?.GetType() == typeof(string)
            && ValueKind == CustomPropertyType.Formula)
            {
                result = UnitsHelper.GetUnitType(FormulaHelper.FindUnitSymbol(Value.ToString(), false)); ;
            }

            return result;
        }


        #endregion


    }
}
