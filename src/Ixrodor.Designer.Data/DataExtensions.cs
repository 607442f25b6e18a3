/*
 * Extension helpers that test whether an entity is empty and whether two entities hold the same
 * content. Both work by serializing to JSON and comparing strings, after clearing identity and
 * link fields on clones.
 */
using System;
using Ixrodor.Designer.Data.Utils;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    public static class DataExtensions
    {
        public static bool IsNullOrEmpty(this IEntityBase entity)
        {
            // A non-null entity counts as empty when it serializes to the empty JSON object "{}".
            return entity == null || Json.Serialize<IEntityBase>(entity) == "{}";
        }

        /// <summary>
        /// Compares content, not identity. Two distinct objects that differ only in id and parentId
        /// are the same, but two empty entities are not.
        /// </summary>
        public static bool IsSameAs<T>(this T entity, T other) where T : DbEntityBase
        {
            if (entity == null || other == null) return false;

            if (ReferenceEquals(entity, other)) return true;

            // require that both be the same type
            if (entity.GetType() != other.GetType()) return false;

            // internally null is not considered same
            if (entity.IsNullOrEmpty() && other.IsNullOrEmpty()) return false;

            // The id and parentId are cleared on clones rather than on the arguments, so the
            // comparison ignores where each entity is stored.
            var clone1 = entity.Clone() as T;
            clone1.id = null;
            clone1.parentId = null;
            var clone2 = other.Clone() as T;
            clone2.id = null;
            clone2.parentId = null;
            String json1 = Json.Serialize<T>(clone1);
            String json2 = Json.Serialize<T>(clone2);

            return json1.IsEqual(json2);
        }
        /// <summary>
        /// This overload is chosen for PartData arguments. It skips the runtime type check and also
        /// clears active, assemblyId, relatedItems, parentPartId and view3dEntityId, so parts that
        /// differ only in these compare equal.
        /// </summary>
        public static bool IsSameAs(this PartData entity, PartData other)
        {
            if (entity == null || other == null) return false;

            if (ReferenceEquals(entity, other)) return true;

            // internally null is not considered same
            if (entity.IsNullOrEmpty() && other.IsNullOrEmpty()) return false;

            PartData clone1 = entity.Clone() as PartData;
            clone1.active = null;
            clone1.id = null;
            clone1.assemblyId = null;
            clone1.relatedItems = null;
            clone1.parentId = null;
            clone1.parentPartId = null;
            clone1.view3dEntityId = null;
            PartData clone2 = other.Clone() as PartData;
            clone2.id = null;
            clone2.active = null;
            clone2.assemblyId = null;
            clone2.relatedItems = null;
            clone2.parentId = null;
            clone2.parentPartId = null;
            clone2.view3dEntityId = null;
            String json1 = Json.Serialize<PartData>(clone1);
            String json2 = Json.Serialize<PartData>(clone2);

            return json1.IsEqual(json2);
        }
    }
}
