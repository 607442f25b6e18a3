using System;

namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    /// Shared contract for placed scaffold entities: grouping, placement points, rotation, storage
    /// index and visibility.
    /// </summary>
    public interface IScafEntity
    {
        /// <summary>
        /// Nullable, so an entity need not belong to any group.
        /// </summary>
        Guid? GroupID { get; set; }

        /// <summary>
        /// BasePoint and StartPoint are separate properties and can hold different points.
        /// </summary>
        ScafPoint BasePoint { get; set; }
        ScafPoint StartPoint { get; set; }

        /// <summary>
        /// This holds the rotation (angle) of this entity.
        /// This is used when changes are made to the rotation of this entridy
        /// </summary>
        double Rotation { get; set; }

        /// <summary>
        /// This is the physical index of this entity as it is saved on the server/local db
        /// </summary>
        int Index { get; set; }

        /// <summary>
        /// This is the key specified by a design when the entity is first added
        /// This is used in future operations such as roll back/roll forward in undo/redo
        /// </summary>
        int? EntityGroupKey { get; set; }

        /// <summary>
        /// True if the item in question is invisible, false otherwise. Default is false
        /// </summary>
        bool Invisible { get; set; }

        /// <summary>
        /// db is stored in the database and xml contains all scaffold info
        /// </summary>
        string dbScafOptions { get; set; }

        /// <summary>
        /// Each entity answers per unit type whether it is left out of that scaffold unit.
        /// </summary>
        bool IsExcludedFromScafUnit(Utils.eScafUnitType unitType);
    }
}
