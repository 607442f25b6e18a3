/*
 * Loads, saves and fetches Structure entities through the repository from
 * DbContextManager.Default. The instance Load methods fill the collection through AddItem and then
 * mark it clean. Save deletes removed or deleted-flagged entities, then saves each dirty item. The
 * static Fetch methods return separate lists and leave every collection untouched. Each item added
 * to the collection gets the active model as its parent.
 */
namespace Ixrodor.Designer.Library
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using LiteDB;
    using Ixrodor.Designer.Data;


    /// <summary>
    /// Represents a collection of Structures
    /// </summary>
    public class StructureCollection : DbEntityModelCollection<Structure, StructureData>
    {
        #region P u b l i c   P r o p e r t i e s

        /// <summary>
        /// Gets the Parent Model
        /// </summary>
        public ConceptModel ParentModel
        {
            get
            {
                // Read on every access rather than stored, so it follows whatever model is active
                // at the time.
                return DbContextManager.Default.ActiveModel;
            }
        }

        #endregion

        #region C o l l e c t i o n   M e t h o d s

        /// <summary>
        /// Called when list is changed
        /// </summary>
        /// <param name="sender">The object causing the event</param>
        /// <param name="e">Event argument indicating nature of change</param>
        internal override void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The base handler runs first, and the parent is assigned only afterwards.
            base.Items_CollectionChanged(sender, e);
            // Removals and resets carry no new items, so nothing is assigned for them.
            if (e?.NewItems != null)
            {
                foreach (var o in e.NewItems)
                {
                    // The cast assumes every added object is a Structure; anything else throws
                    // here.
                    var structure = (Structure)o;
                    structure.ParentModel = ParentModel;
                }
            }
        }

        #endregion

        #region D B   M e t h o d s

        /// <summary>
        /// Loads all structures
        /// </summary>
        public override void Load()
        {
            // A reload replaces the contents instead of appending to them.
            Items.Clear();
            if (Criteria == null)
            {
                // The all-pass criteria stays assigned, so later loads also return everything
                // unless Criteria is set again.
                Criteria = (x) => true; // get them all
            }

            using (var excDb = DbContextManager.Default.GetRepository())
            {
                foreach (var structData in excDb.Structures.Where(Criteria).ToEnumerable())
                {
                    AddItem(Structure.LoadStructure(structData, excDb));
                }
            }
            // Adding items through AddItem can mark the collection dirty, so it is marked clean
            // once the load completes.
            MarkClean(true);
        }

        /// <summary>
        /// Loads the structures with the given ids
        /// </summary>
        public void Load(params ObjectId[] objIds)
        {
            var excDb = DbContextManager.Default.GetRepository();
            // Matches are appended to the existing items without clearing them first; an empty id
            // list matches nothing.
            foreach (var structData in excDb.Structures.Where(x => objIds.Contains(x.id)).ToEnumerable())
            {
                AddItem(Structure.LoadStructure(structData, excDb));
            }

            MarkClean(true);
        }

        /// <summary>
        /// Save any changed data
        /// </summary>
        public override void Save()
        {
            // Deleted items are excluded even if dirty, so they are deleted rather than saved.
            var changedItems = Items.Where(x => !x.IsDeleted && x.IsDirty).ToList();
            // Union drops duplicates, so an entity both flagged deleted and removed is deleted
            // only once.
            var deletedItems = Items.Where(x => x.IsDeleted).Select(x => x.Entity).Union(RemovedItems.Select(x => x.Entity));

            var excDb = DbContextManager.Default.GetRepository();
            var attrs = excDb.Database.GetCollection<StructureData>();
            // Null entities and entities without an id are skipped, since they have no stored
            // record to delete.
            foreach (var item in deletedItems.Where(x => x?.id != null))
            {
                excDb.Delete<StructureData>(item.id);
            }

            foreach (var dx in changedItems)
            {
                dx.Save();
            }

            // Clearing the removed items stops them from being deleted again on the next save.
            RemovedItems.Clear();
            MarkClean(true);
        }

        #endregion

        #region C l a s s   M e t h o d s

        /// <summary>
        /// Get list of structures
        /// </summary>
        /// <param name="filter">expression to filter</param>
        public static IEnumerable<Structure> FetchStructures(System.Linq.Expressions.Expression<Func<StructureData, bool>> filter)
        {
            List<Structure> result = new List<Structure>();
            var excDb = DbContextManager.Default.GetRepository();
            // A null filter is treated as one that matches every record.
            foreach (var structData in excDb.Structures.Where(filter ?? (x => true)).ToEnumerable())
            {
                result.Add(Structure.LoadStructure(structData, excDb));
            }

            return result;
        }

        /// <summary>
        /// Get list of structures
        /// </summary>
        public static IEnumerable<Structure> FetchStructures(params ObjectId[] objIds)
        {
            List<Structure> result = new List<Structure>();
            var excDb = DbContextManager.Default.GetRepository();
            foreach (var structData in excDb.Structures.Where(x => objIds.Contains(x.id)).ToEnumerable())
            {
                result.Add(Structure.LoadStructure(structData, excDb));
            }

            return result;
        }

        /// <summary>
        /// Get the list of all structures
        /// </summary>
        public static IEnumerable<Structure> FetchAll()
        {
            // Equivalent to passing a null filter to FetchStructures.
            return FetchStructures(x => true);
        }

        #endregion
    }
}
