using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Ixrodor.Exchange.Library.Base
{
    /// <summary>
    /// Property bag base of all models: values by property name, change events and a dirty flag.
    /// </summary>
    public abstract class EntityModelBase : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private int _suppressEvents;

        protected EntityModelBase()
        {
            Initialize();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsDirty { get; private set; }

        protected bool IgnoreEvents => _suppressEvents > 0;

        protected virtual void Initialize()
        {
        }

        public IDisposable SuppressEvents()
        {
            _suppressEvents++;
            return new EventsSuppressor(this);
        }

        protected T GetValue<T>([CallerMemberName] string propertyName = null)
        {
            return _values.TryGetValue(propertyName, out var value) && value != null ? (T)value : default(T);
        }

        protected bool SetValue<T>(T value, [CallerMemberName] string propertyName = null)
        {
            return SetValue(value, null, propertyName);
        }

        protected bool SetValue<T>(T value, Action changedCallback, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(GetValue<T>(propertyName), value))
                return false;

            _values[propertyName] = value;
            MarkDirty();
            changedCallback?.Invoke();
            RaisePropertiesChanged(propertyName);
            return true;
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
            if (IgnoreEvents)
                return;

            foreach (var propertyName in propertyNames)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void MarkClean(bool raiseEvents = true)
        {
            IsDirty = false;
            if (raiseEvents)
                RaisePropertiesChanged(nameof(IsDirty));
        }

        public void MarkDirty()
        {
            IsDirty = true;
        }

        private static string GetPropertyName<T>(Expression<Func<T>> property)
        {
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
                if (_owner == null)
                    return;
                _owner._suppressEvents--;
                _owner = null;
            }
        }
    }
}
