using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Ixrodor.Exchange.Data.Entities;
using LiteDB;

namespace Ixrodor.Exchange.Library.Base
{
    /// <summary>
    /// Model over an entity of the Exchange file: properties are mapped from and to the entity.
    /// </summary>
    public class EntityModel<TEntity> : EntityModelBase, IEntityModel where TEntity : IEntityBase, new()
    {
        protected EntityModel()
        {
        }

        protected EntityModel(TEntity entity)
        {
            // Suppressed so construction raises no PropertyChanged and records no
            // ChangedProperties. MapFromEntity ends clean.
            using (SuppressEvents())
            {
                MapFromEntity(entity);
            }
        }

        protected EntityModel(EntityModel<TEntity> other)
        {
            using (SuppressEvents())
            {
                // The other model is mapped first, which updates its own Entity. It is then cloned
                // so the two models do not share one entity.
                MapFromEntity((TEntity)other.MapAndGetEntity().Clone());
                // Set after mapping, which copied the source id, so saving the copy adds a new
                // document.
                Id = ObjectId.NewObjectId();
            }
        }

        [Browsable(false)]
        public TEntity Entity { get; set; }

        public ObjectId Id { get; set; }

        public ObjectId ParentId { get; set; }

        protected bool SetChildValue<T>(T value, [CallerMemberName] string propertyName = null)
        {
            return SetChildValue(value, null, propertyName);
        }

        protected bool SetChildValue<T>(T value, Action changedCallback, [CallerMemberName] string propertyName = null)
        {
            var existing = GetValue<T>(propertyName);
            // Rehooks only when the reference changes; SetValue then decides by equality whether
            // anything changed.
            if (!ReferenceEquals(existing, value))
            {
                if (existing is INotifyPropertyChanged oldChild)
                    oldChild.PropertyChanged -= Child_PropertyChanged;
                if (value is INotifyPropertyChanged newChild)
                    newChild.PropertyChanged += Child_PropertyChanged;
            }

            return SetValue(value, changedCallback, propertyName);
        }

        private void Child_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Skipped so that marking a child clean, which raises IsDirty, does not make this
            // model dirty.
            if (e.PropertyName == nameof(IsDirty))
                return;

            MarkDirty();
            RaisePropertiesChanged($"{sender.GetType().Name}.{e.PropertyName}");
        }

        public virtual void MapFromEntity(TEntity entity)
        {
            Entity = entity;
            // Cleans only this model, not its children.
            MarkClean(false);
        }

        public virtual void MapToEntity()
        {
            // The base only makes sure an Entity exists; overrides copy their properties after
            // calling it.
            if (Entity == null)
                Entity = new TEntity();
        }

        public TEntity MapAndGetEntity()
        {
            MapToEntity();
            return Entity;
        }
    }
}
