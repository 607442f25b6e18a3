using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Ixrodor.Exchange.Library.Base
{
    /// <summary>
    /// Property bag base of all models: values by property name, change events and a dirty flag.
    /// </summary>
    public abstract class EntityModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Values by property name. Absent and null both read as default(T).
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        /// <summary>
        /// A counter, so nested SuppressEvents scopes work; events resume when the last one is
        /// disposed.
        /// </summary>
        private int _suppressEvents;

        protected EntityModelBase()
        {
            // Called from the base constructor: derived field initializers have run, but derived
            // constructor bodies have not.
            if (!InitializesItself)
                Initialize();
        }

        /// <summary>
        /// True for a model whose own constructors call Initialize (the Designer EntityModel), so it runs once.
        /// </summary>
        protected virtual bool InitializesItself => false;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Dirty by its own changes; IsDirty also looks at the child models.
        /// </summary>
        public bool IsSelfDirty { get; set; }

        /// <summary>
        /// Recursive: a dirty child at any depth makes this model dirty.
        /// </summary>
        public virtual bool IsDirty => IsSelfDirty || GetChildObjects().Any(x => x.IsDirty);

        /// <summary>
        /// Names of the properties changed since the model was last marked clean.
        /// </summary>
        protected HashSet<string> ChangedProperties { get; } = new HashSet<string>();

        /// <summary>
        /// Never recorded in ChangedProperties. They are matched on the last dotted segment, so
        /// "Child.IsDirty" is excluded too.
        /// </summary>
        private static readonly HashSet<string> MetaProperties = new HashSet<string> { nameof(IsDirty), nameof(IsSelfDirty), "IsValid", "IsDeleted" };

        protected bool IgnoreEvents => _suppressEvents > 0;

        protected virtual void Initialize()
        {
        }

        public IDisposable SuppressEvents()
        {
            _suppressEvents++;
            // Dispose the returned scope, usually through using, to turn events back on.
            return new EventsSuppressor(this);
        }

        protected T GetValue<T>([CallerMemberName] string propertyName = null)
        {
            // T must match the stored type, or the cast throws InvalidCastException.
            return _values.TryGetValue(propertyName, out var value) && value != null ? (T)value : default(T);
        }

        protected bool SetValue<T>(T value, [CallerMemberName] string propertyName = null)
        {
            return SetValue(value, (Action)null, propertyName);
        }

        protected bool SetValue<T>(T value, Action changedCallback, [CallerMemberName] string propertyName = null)
        {
            // An equal value is a no-op: not dirty, no callback, no event, and false is returned.
            if (EqualityComparer<T>.Default.Equals(GetValue<T>(propertyName), value))
                return false;

            // Order is store, mark dirty, callback, event, so handlers see the new value and the
            // callback's effects.
            _values[propertyName] = value;
            MarkDirty();
            changedCallback?.Invoke();
            RaisePropertiesChanged(propertyName);
            return true;
        }

        protected bool SetValue<T>(T value, Action<T> changedCallback, [CallerMemberName] string propertyName = null)
        {
            return SetValue(value, () => changedCallback?.Invoke(value), propertyName);
        }

        protected bool SetValue<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            return SetValue(ref storage, value, null, propertyName);
        }

        protected bool SetValue<T>(ref T storage, T value, Action changedCallback, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            MarkDirty();
            changedCallback?.Invoke();
            RaisePropertiesChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Child models whose changes make this model dirty (none here).
        /// </summary>
        protected virtual IEnumerable<EntityModelBase> GetChildObjects()
        {
            return Enumerable.Empty<EntityModelBase>();
        }

        protected static bool IsMetaProperty(string propertyName)
        {
            return propertyName != null && MetaProperties.Contains(propertyName.Split('.').Last());
        }

        /// <summary>
        /// Stored value of the named property (of this model, whatever class asks).
        /// </summary>
        public T GetPropertyValue<T>(string propertyName)
        {
            return GetValue<T>(propertyName);
        }

        public T GetPropertyValue<T>(Expression<Func<T>> property)
        {
            return GetValue<T>(GetPropertyName(property));
        }

        protected T GetProperty<T>(Expression<Func<T>> property)
        {
            return GetValue<T>(GetPropertyName(property));
        }

        /// <summary>
        /// Sets the stored value without going through the property setter.
        /// </summary>
        protected bool SetProperty<T>(Expression<Func<T>> property, T value)
        {
            return SetValue(value, GetPropertyName(property));
        }

        protected void RaisePropertiesChanged(params string[] propertyNames)
        {
            // While suppressed, values are still stored and marked dirty, but nothing is raised or
            // recorded.
            if (IgnoreEvents)
                return;

            foreach (var propertyName in propertyNames)
            {
                if (!IsMetaProperty(propertyName))
                    lock (ChangedProperties) ChangedProperties.Add(propertyName);
                OnPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void RaisePropertiesChanged(params Expression<Func<object>>[] properties)
        {
            foreach (var property in properties)
            {
                // Unwraps the boxing conversion of value-type properties, for example () => Count.
                var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
                RaisePropertiesChanged(((MemberExpression)body).Member.Name);
            }
        }

        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Marks the model clean; a full clean also marks the child models clean.
        /// </summary>
        public void MarkClean(bool fullClean = true)
        {
            IsSelfDirty = false;
            lock (ChangedProperties) ChangedProperties.Clear();
            if (fullClean)
            {
                foreach (var child in GetChildObjects())
                    child.MarkClean(true);
            }
            // IsDirty is a meta property, so raising it adds nothing to ChangedProperties.
            RaisePropertiesChanged(nameof(IsDirty));
        }

        public void MarkDirty()
        {
            // Raises no event; SetValue raises the property name itself.
            IsSelfDirty = true;
        }

        private static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            // The lambda must be a plain member access such as () => Name, or the cast throws.
            return ((MemberExpression)property.Body).Member.Name;
        }

        private sealed class EventsSuppressor : IDisposable
        {
            private EntityModelBase _owner;

            public EventsSuppressor(EntityModelBase owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                // A second Dispose does nothing, so the counter is decremented only once.
                if (_owner == null)
                    return;
                _owner._suppressEvents--;
                _owner = null;
            }
        }
    }
}
