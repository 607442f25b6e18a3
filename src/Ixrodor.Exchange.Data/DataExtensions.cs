/*
 * Compares entities by their JSON text rather than by reference or field-by-field equality. Both
 * sides are serialized with Utils.Json, which drops null properties, and the two strings are
 * passed to a string IsEqual call. The MaterialData overload is picked whenever both arguments are
 * statically typed as MaterialData. It clears the ids on clones first, so two materials with the
 * same content but different ids compare equal.
 */
using System;

using Ixrodor.Exchange.Core;

using Ixrodor.Exchange.Data.Entities;
using Utils = Ixrodor.Exchange.Data.Utils;

namespace Ixrodor.Exchange.Data
{
    public static class DataExtensions
    {
        public static Boolean IsNullOrEmpty(this IEntityBase entity)
        {
            // Utils.Json drops null properties, so an entity whose properties are all null
            // serializes to "{}" and counts as empty.
            return entity == null || Utils.Json.Serialize(entity) == "{}";
        }

        public static Boolean IsEqual(this IEntityBase entity, IEntityBase other)
        {
            if (entity == null || other == null)
            {
                return false;
            }

            if (ReferenceEquals(entity, other))
            {
                return true;
            }

            if (entity.GetType() != other.GetType())
            {
                return false;
            }

            // Two empty entities of the same type are reported as unequal, so blank placeholders
            // never match each other.
            if (entity.IsNullOrEmpty() && other.IsNullOrEmpty())
            {
                return false;
            }

            // Property order comes from the type, and both values have the same runtime type here,
            // so equal content produces matching JSON text.
            return Utils.Json.Serialize(entity).IsEqual(Utils.Json.Serialize(other), true, true);
        }

        public static Boolean IsEqual(this MaterialData entity, MaterialData other)
        {
            if (entity == null || other == null)
            {
                return false;
            }

            if (ReferenceEquals(entity, other))
            {
                return true;
            }

            //Compare without ids
            var left = entity.Clone() as MaterialData;
            // Clones are changed instead of the arguments, so the caller's objects keep their ids
            // after the comparison.
            left.id = null;

            var right = other.Clone() as MaterialData;
            right.id = null;

            if (left.IsNullOrEmpty() && right.IsNullOrEmpty())
            {
                return false;
            }

            return left.ToJson().IsEqual(right.ToJson(), true, true);
        }

    }
}
