using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Observable collection that adds and removes ranges with one change event and can refuse duplicates.
    /// </summary>
    public class RangeObservableCollection<T> : ObservableCollection<T>
    {
        public bool AllowDuplicates { get; set; } = true;

        protected override void InsertItem(int index, T item)
        {
            // When duplicates are refused, Add and Insert silently ignore an item already present
            // (default equality) and raise no event.
            if (!AllowDuplicates && Contains(item))
                return;
            base.InsertItem(index, item);
        }

        public void AddRange(IEnumerable<T> items)
        {
            var added = new List<T>();
            foreach (var item in items)
            {
                // Also refuses repeats within the batch. Items go into the inner list directly,
                // bypassing InsertItem and per-item events. A single Add event follows, starting
                // at the old Count.
                if (!AllowDuplicates && (Contains(item) || added.Contains(item)))
                    continue;
                Items.Add(item);
                added.Add(item);
            }
            if (added.Count > 0)
                RaiseChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, Count - added.Count));
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            // The input is copied first, so it may be this collection itself. Each element removes
            // one matching item; elements not present are skipped. The Remove event carries no
            // index.
            var removed = items.ToList().Where(x => Items.Remove(x)).ToList();
            if (removed.Count > 0)
                RaiseChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removed));
        }

        private void RaiseChanged(NotifyCollectionChangedEventArgs e)
        {
            // These are the same notifications the base collection raises for a single change:
            // Count, the indexer, then the collection change.
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(e);
        }
    }
}
