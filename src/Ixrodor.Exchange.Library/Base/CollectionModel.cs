using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Ixrodor.Exchange.Library.Base
{
    /// <summary>
    /// Observable list of models; item changes are raised as "{Item}.{Property}" on the list.
    /// </summary>
    public class CollectionModel<T> : EntityModelBase where T : IEntityModel
    {
        /// <summary>
        /// Items taken out by Remove or Replace, kept until Clear or a collection save so they can
        /// be deleted from the file.
        /// </summary>
        internal readonly List<T> RemovedItems = new List<T>();

        public CollectionModel()
        {
            Items.CollectionChanged += Items_CollectionChanged;
        }

        public ObservableCollection<T> Items { get; } = new ObservableCollection<T>();

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                // Unhooks removed items so they stop raising events on this list.
                foreach (var item in e.OldItems.OfType<INotifyPropertyChanged>())
                    item.PropertyChanged -= Item_PropertyChanged;
                // Items.Clear() raises Reset with no OldItems, so items dropped that way are not
                // recorded here.
                if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
                    RemovedItems.AddRange(e.OldItems.Cast<T>());
            }

            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems.OfType<INotifyPropertyChanged>())
                    item.PropertyChanged += Item_PropertyChanged;
            }

            // Every structural change marks the list dirty and raises "{T}.Items".
            MarkDirty();
            RaisePropertiesChanged(typeof(T).Name + ".Items");
        }

        protected virtual void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change to an item is raised as "{T}.{Property}". It does not mark the list itself
            // dirty.
            RaisePropertiesChanged(typeof(T).Name + "." + e.PropertyName);
        }

        public virtual void AddItem(T item)
        {
            // Null items are skipped.
            if (item != null)
                Items.Add(item);
        }

        public virtual void AddItems(IEnumerable<T> items)
        {
            foreach (var item in items)
                AddItem(item);
        }

        /// <summary>
        /// Replaces the items with the same Id, adds the others.
        /// </summary>
        public virtual void AddOrUpdateItems(IEnumerable<T> items)
        {
            foreach (var item in items.Where(x => x != null))
            {
                // Items with a null Id are always appended. Replacing an item sends the old one to
                // RemovedItems, but Save skips it because its Id is still in Items.
                var existing = item.Id == null ? default(T) : Items.FirstOrDefault(x => x.Id == item.Id);
                if (existing == null)
                    Items.Add(item);
                else
                    Items[Items.IndexOf(existing)] = item;
            }
        }

        public virtual void Clear()
        {
            // Pending removals are dropped too, so they are never deleted from the file.
            Items.Clear();
            RemovedItems.Clear();
        }
    }
}
