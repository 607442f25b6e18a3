/*
 * A building object variant that differs from its base in that its parameterless constructor
 * stamps a distinct object type and its factory and fetch methods return this type. Fetch loads a
 * stored entity matching a filter, wraps it through CreateFrom and hands the result to
 * MarkClean(true) via Do; the id overload only builds an id-equality filter.
 */
#nullable enable
using System;
using System.Linq.Expressions;

using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    public class BuildingGroup : BuildingObject
    {
        public BuildingGroup() : base()
        {
            ObjectType = CustomObjectTypes.BuildingGroup;
        }

        #region Constructors

        /// <summary>
        /// These constructors do not assign ObjectType themselves, unlike the parameterless one.
        /// </summary>
        protected BuildingGroup(CustomObjectData? entity) : base(entity) { }

        protected BuildingGroup(CustomObject? other) : base(other) { }

        /// <summary>
        /// Null input yields null instead of an object.
        /// </summary>
        public static new BuildingGroup? CreateFrom(CustomObjectData? entity) => (entity == null) ? null : new BuildingGroup(entity);

        public static new BuildingGroup? CreateFrom(CustomObject? other) => (other == null) ? null : new BuildingGroup(other);

        #endregion

        #region Fetch/Construct Methods

        /// <summary>
        /// Fetch the object based on a filter expression.
        /// </summary>
        public static new BuildingGroup? Fetch(Expression<Func<CustomObjectData, bool>> criteria)
        {
            return CreateFrom(FetchEntity(criteria)).Do(x => x.MarkClean(true));
        }

        /// <summary>
        /// Fetch the object based on its id.
        /// </summary>
        public static new BuildingGroup? Fetch(LiteDB.ObjectId id)
        {
            return Fetch(x => x.id == id);
        }

        #endregion
    }

}
