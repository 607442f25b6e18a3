using System;
using System.Linq;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Key/value option of a Designer model (the Designer counterpart of Exchange.Library.CustomProperty).
    /// </summary>
    public class CustomProperty : EntityModel<CustomPropertyData>
    {
        public CustomProperty() { }

        protected CustomProperty(CustomPropertyData entity) : base(entity) { }

        protected CustomProperty(CustomProperty other) : base(other) { }

        public static CustomProperty Create(string key, object value, string description = null)
        {
            // TypeName is fixed from the first value, so every later Value must have exactly that
            // runtime type. A null first value leaves TypeName null, and no type check runs.
            return new CustomProperty { Key = key, Value = value, Description = description, TypeName = value?.GetType().FullName };
        }

        public static CustomProperty CreateFrom(CustomPropertyData entity)
        {
            return entity != null ? new CustomProperty(entity) : null;
        }

        public string Key { get => GetValue<string>(); set => SetValue(value); }

        public object Value
        {
            get => GetValue<object>();
            set
            {
                // Full type names are compared exactly, so a derived type or a boxed int set on a
                // long-typed property throws. A null value always passes.
                if (!TypeName.IsNullOrEmpty() && value != null && value.GetType().FullName != TypeName) throw new InvalidCastException("value type mismatch");
                SetValue(value);
            }
        }

        public string Description { get => GetValue<string>(); set => SetValue(value); }

        /// <summary>
        /// Full .NET type name of the value.
        /// </summary>
        public string TypeName { get => GetValue<string>(); set => SetValue(value); }

        /// <summary>
        /// Unit of formulas and measures.
        /// </summary>
        public string Unit { get => GetValue<string>(); set => SetValue(value); }

        public CustomPropertyType? ValueKind { get => GetValue<CustomPropertyType?>(); set => SetValue(value); }

        public override void MapFromEntity(CustomPropertyData entity)
        {
            Key = entity.key;
            // LiteDB gives back a struct or class value (FxValue...) as a plain document: rebuild it from its type name
            var type = entity.value is System.Collections.Generic.Dictionary<string, object> && entity.typeName != null
                ? AppDomain.CurrentDomain.GetAssemblies().Select(x => x.GetType(entity.typeName)).FirstOrDefault(x => x != null) : null;
            // The dictionary is round-tripped through BsonMapper to get a typed instance. If the
            // type name resolves in no loaded assembly, the raw dictionary is kept as the value.
            Value = type == null ? entity.value : LiteDB.BsonMapper.Global.Deserialize(type, LiteDB.BsonMapper.Global.Serialize(entity.value));
            Description = entity.description;
            // Value is assigned before TypeName, so the setter checks against the TypeName this
            // instance already had. On a new instance that is null, and no check runs.
            TypeName = entity.typeName;
            Unit = entity.unit;
            ValueKind = entity.valueKind;
            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            base.MapToEntity();
            Entity.key = Key;
            Entity.value = Value;
            Entity.description = Description;
            Entity.unit = Unit;
            Entity.valueKind = ValueKind;
            // Falls back to the value's runtime type so the stored entity always carries a name
            // that MapFromEntity can use to rebuild the value.
            Entity.typeName = TypeName ?? Value?.GetType().FullName;
        }

        public Type GetValueType()
        {
            // Type.GetType with a name that has no assembly part only finds types in the calling
            // assembly or the core library; otherwise it returns null.
            return TypeName.IsNullOrEmpty() ? Value?.GetType() : Type.GetType(TypeName);
        }

        /// <summary>
        /// Unit type of the value, from its unit or from the unit symbol in its formula.
        /// </summary>
        public UnitType? GetUnitType()
        {
            UnitType? result = null;
            if (!Unit.IsNullOrEmpty())
            {
                // An enum name in Unit wins over a unit-symbol lookup. The formula's unit symbol
                // is only used when Unit yields nothing.
                result = Unit.NullEnumParse<UnitType>() ?? UnitsHelper.GetUnitType(Unit);
                if (result != null)
                    return result;
            }
            if (Value is string && ValueKind == CustomPropertyType.Formula)
                result = UnitsHelper.GetUnitType(FormulaHelper.FindUnitSymbol(Value.ToString(), false));
            return result;
        }

        public override string ToString()
        {
            return $"{Key} = {Value}";
        }
    }
}
