/*
 * Holds an observable list of child models, passes each child's property changes and the list's
 * own changes on as dotted property-change names, and logs removed children in RemovedItems so
 * callers can read them through GetRemovedItems. Initialize replaces Items with a list that
 * refuses duplicates and subscribes to its CollectionChanged event; Items_CollectionChanged then
 * hooks added children and unhooks removed ones. The single-item mutators and Clear wrap each
 * change in lock (Items), and several query helpers read from a ToList snapshot.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Library.Base;

namespace Ixrodor.Designer.Library
{
    public class CollectionModel<TChild> : EntityModelBase, ICollectionModel
        where TChild : IEntityModel
    {
        /// <summary>
        /// Children removed with a Remove notification while events are not ignored; cleared only
        /// by Clear, and an in-place update takes its item back out.
        /// </summary>
        internal List<TChild> RemovedItems = new List<TChild>();

        /// <summary>
        /// Replaced in Initialize by a list that has the change handler attached.
        /// </summary>
        public RangeObservableCollection<TChild> Items { get; set; } = new RangeObservableCollection<TChild>();

        public CollectionModel() { }

        protected override void Initialize()
        {
            base.Initialize();
            using (this.SuppressEvents())
            {
                // With duplicates refused, adding an item already present does not create a second
                // entry.
                Items = new RangeObservableCollection<TChild>() { AllowDuplicates = false };
                Items.CollectionChanged += Items_CollectionChanged;
            }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while Items changes.
        /// </summary>
        public List<TChild> GetItems()
        {
            lock (Items)
            {
                return Items.ToList();
            }
        }


        internal virtual void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e?.OldItems != null)
            {
                // Every item must implement INotifyPropertyChanged, or this cast throws.
                foreach (INotifyPropertyChanged item in e.OldItems)
                {
                    item.PropertyChanged -= Item_PropertyChanged;
                }

                // Only the Remove action is logged; Replace, Move and Reset notifications are not
                // added to RemovedItems.
                if (!IgnoreEvents && e.Action == NotifyCollectionChangedAction.Remove)
                {
                    RemovedItems.AddRange(e.OldItems.Cast<TChild>());
                }
            }

            if (e?.NewItems != null)
            {
                foreach (INotifyPropertyChanged item in e.NewItems)
                {
                    item.PropertyChanged += Item_PropertyChanged;
                }
            }

            if (!IgnoreEvents)
            {
                // For TChild Attachment this raises "Attachment.Items"; a child's FileName change
                // raises "Attachment.FileName" below.
                RaisePropertiesChanged(typeof(TChild).Name + ".Items");
            }
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the log.
        /// </summary>
        public IEnumerable<TChild> GetRemovedItems()
        {
            return RemovedItems.ToList();
        }

        protected virtual void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IgnoreEvents)
            {
                RaisePropertiesChanged(typeof(TChild).Name + "." + e.PropertyName);
            }
        }

        /// <summary>
        /// Returns the first child with the given id, or default when none matches.
        /// </summary>
        public TChild this[LiteDB.ObjectId id] => Items.FirstOrDefault(x => x.Id == id);

        public TChild SelectedItem { get => GetValue<TChild>(); set => SetValue(value); }
        /// <summary>
        /// Out-of-range reads return default instead of throwing; the setter has no such check.
        /// </summary>
        public TChild this[int index]
        {
            get
            {
                if (index < 0 || index >= Items.Count())
                {
                    return default(TChild);
                }
                return Items[index];
            }
            set
            {
                Items[index] = value;
            }
        }

        /// <summary>
        /// Only children that are EntityModelBase take part in the base class's child handling.
        /// </summary>
        protected override IEnumerable<EntityModelBase> GetChildObjects()
        {
            return Items.OfType<EntityModelBase>();
        }

        public virtual void AddItem(TChild item)
        {
            if (item is null)
            {
                return;
            }

            lock (Items)
            {
                Items.Add(item);
            }
        }

        public virtual void InsertItem(int index, TChild item)
        {
            if (item is null)
            {
                return;
            }
            lock (Items)
            {
                Items.Insert(index, item);
            }
        }


        public virtual bool RemoveItem(TChild item)
        {
            if (item is null)
            {
                return false;
            }

            lock (Items)
            {
                return Items.Remove(item);
            }
        }

        public virtual void MoveItem(int oldIndex, int newIndex)
        {
            lock (Items)
            {
                Items.Move(oldIndex, newIndex);
            }
        }

        /// <summary>
        /// The position is found with IndexOf, so an item equal to one already present replaces it
        /// at the same index instead of being appended.
        /// </summary>
        public virtual void AddOrUpdateItem(TChild item)
        {
            if (item is null)
            {
                return;
            }

            var index = Items.IndexOf(item);
            if (index >= 0)
            {
                lock (Items)                        	
                {
                    Items.RemoveAt(index);
                    Items.Insert(index, item);
                    // RemoveAt is reported as a removal and logged in RemovedItems; taking it out
                    // again keeps an in-place update from reading as a deletion.
                    RemovedItems.Remove(item);
                }
            }
            else
            {
                lock (Items)
                {
                    Items.Add(item);
                }
            }
        }
        /// <summary>
        /// Items are sorted into adds and updates against the list as it is before any change, then
        /// the adds go in as one range and each update replaces its match in place.
        /// </summary>
        public virtual void AddOrUpdateItems(IEnumerable<TChild> items)
        {
            var updates = new List<TChild>();
            var adds = new List<TChild>();
            foreach (TChild member in items)
            {
                if (Items.Contains(member))
                {
                    updates.Add(member);
                }
                else
                {
                    adds.Add(member);
                }
            }
            AddItems(adds);
            foreach (var u in updates)
            {
                var index = Items.IndexOf(u);
                lock (Items)                
                {
                    Items.RemoveAt(index);
                    Items.Insert(index, u);
                    RemovedItems.Remove(u);
                }
            }
        }


        /// <summary>
        /// On an empty list this removes index -1, which throws; RemoveFirst likewise throws on
        /// index 0.
        /// </summary>
        public void RemoveLast()
        {
            lock (Items)
            {
                Items.RemoveAt(Items.Count() - 1);
            }
        }
        public void RemoveFirst()
        {
            lock (Items)
            {
                Items.RemoveAt(0); 
            }
        }

        public virtual void AddItems(IEnumerable<TChild> items)
        {
            Items.AddRange(items.FilterNulls());
        }
        public virtual void RemoveItems(IEnumerable<TChild> items)
        {
            Items.RemoveRange(items.FilterNulls().ToList());
        }

        /// <summary>
        /// Matches are copied with ToList before removal so Items is not enumerated while it is
        /// being changed.
        /// </summary>
        public virtual void RemoveAll(Func<TChild, bool> condition)
        {
            RemoveItems(Items.Where(condition).FilterNulls().ToList());
        }

        public virtual bool Contains(TChild child)
        {
            return Items.Contains(child);
        }

        /// <summary>
        /// Also forgets logged removals.
        /// </summary>
        public virtual void Clear()
        {
            lock (Items)
            {
                Items.Clear();
                RemovedItems.Clear();
            }
        }

        public void ForEach(Action<TChild> action)
        {
            Items.ToList().ForEach(action);
        }
        public bool Any()
        {
            return !Items.IsNullOrEmpty();
        }
        /// <summary>
        /// Returns false at once for an empty list, without taking a snapshot.
        /// </summary>
        public bool Any(Func<TChild, bool> predicate)
        {
            return Any() && Items.ToList().Any(predicate);
        }

        public TChild GetFirst()
        {
            return Items.ToList().FirstOrDefault<TChild>();
        }
        public TChild GetFirst(Func<TChild, bool> predicate)
        {
            return Items.ToList().FirstOrDefault(predicate);
        }
        public TChild GetLast()
        {
            return Items.LastOrDefault();
        }
        public TChild GetLast(Func<TChild, bool> predicate)
        {
            return Items.ToList().LastOrDefault(predicate);
        }
        public IEnumerable<TChild> Where(Func<TChild, bool> predicate)
        {
            return Items.ToList().Where(predicate);
        }
        public int Count()
        {
            return Items.ToList().Count();
        }
        public int Count(Func<TChild, bool> predicate)
        {
            return Items.Count(predicate);
        }
    }
}
