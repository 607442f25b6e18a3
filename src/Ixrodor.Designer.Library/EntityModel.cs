/*
 * Wraps an entity in a change-tracking model and maps values between the two. The constructors map
 * from an entity while events are suppressed. The copy constructor maps a clone of the other
 * model's entity and gives the copy a fresh Id. Child models stored through SetChildValue get
 * hooked so their property changes bubble up, and their property names are remembered so
 * GetChildObjects can list them. Equality compares Ids first, then entity JSON, then hash codes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Library.Base;
using LiteDB;

namespace Ixrodor.Designer.Library
{
	public class EntityModel<TEntity> : EntityModelBase, IEntityModel<TEntity> where TEntity : IEntityBase
	{
		/// <summary>
		/// Filled in with a new ObjectId the first time Id is read while it is empty.
		/// </summary>
		private ObjectId _id;
		TEntity _entity;
		readonly HashSet<string> _childProperties = new HashSet<string>();

		protected EntityModel()
		{
			Initialize();
		}

		/// <summary>
		/// Each constructor calls Initialize itself, and this flag reports that to the base class.
		/// </summary>
		protected override bool InitializesItself => true;

		protected EntityModel(TEntity entity)
		{
			Initialize();

			// Suppressing events keeps the initial mapping from raising property changes during
			// construction.
			using (SuppressEvents())
			{
				MapFromEntity(entity);
			}
		}

		protected EntityModel(EntityModel<TEntity> other)
		{
			Initialize();

			using (SuppressEvents())
			{
				MapFromEntity(other.CloneEntity());
				// A fresh Id keeps the copy from comparing equal to the original, because ==
				// checks Ids first.
				Id = ObjectId.NewObjectId();
			}
		}

		[Browsable(false)]
		public TEntity Entity { get { return _entity ?? (_entity = Activator.CreateInstance<TEntity>()); } set { _entity = value; } }
		public ObjectId Id { get { return _id ?? ( _id = ObjectId.NewObjectId() ); } set { _id = value; } }
		/// <summary>
		/// There are many cases where an object has more of a relationship to a parent object that then turned into a model.
		/// Example being the film layout entity and the model for the film layout maintains the id, but the parent films
		/// identifier is used to determine where the object at then film needs to die when removed.
		/// </summary>
		public ObjectId ParentId { get; set; }
		public IEntityModelBase ParentModel { get; set; }
		public bool IsDeleted { get; set; }
		public bool IsValid { get; protected set; } = true;
		public bool IsSavable => IsDirty && IsValid;

		private void Child_PropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			// Meta properties are not forwarded, so they do not bubble up to the parent.
			if( IsMetaProperty(e.PropertyName ) )
			{
				return;
			}

			// A child of type LayoutModel raising "Width" is re-raised here as
			// "LayoutModel.Width".
			RaisePropertiesChanged( $"{sender.GetType().Name}.{e.PropertyName}" );
		}

		private void CheckChildHooks<T>( T value, string propertyName ) where T : EntityModelBase
		{
			// The old child is unhooked first; otherwise a replaced child would keep raising
			// changes into this model.
			var existing = GetValue<T>( propertyName );

			if( existing != null )
			{
				existing.PropertyChanged -= Child_PropertyChanged;
			}

			if( value != null )
			{
				value.PropertyChanged += Child_PropertyChanged;
			}

			// The name is recorded even for a null value, and the set ignores duplicates;
			// GetChildObjects filters out null values.
			_childProperties.Add( propertyName );

			if( value is IOptionsEntityModelBase optionModel )
			{
				// Option models are stamped with this model's type name and Id as their owner.
				optionModel.OwnerTypeName = GetType().Name;
				optionModel.OwnerId = Id;
			}
		}

		protected override IEnumerable<EntityModelBase> GetChildObjects()
		{
			return _childProperties.Select( x => GetValue<EntityModelBase>( x ) ).Where( x => x != null );
		}

		protected bool SetChildValue<T>( T value, [CallerMemberName] string propertyName = null ) where T : EntityModelBase
		{
			// Hooking runs before SetValue, so CheckChildHooks still reads the old value to
			// unhook.
			CheckChildHooks<T>( value, propertyName );
			return SetValue( value, propertyName );
		}

		protected bool SetChildValue<T>( T value, Action changedCallback, [CallerMemberName] string propertyName = null ) where T : EntityModelBase
		{
			CheckChildHooks<T>( value, propertyName );
			return SetValue( value, changedCallback, propertyName );
		}

		protected bool SetChildValue<T>( T value, Action<T> changedCallback, [CallerMemberName] string propertyName = null ) where T : EntityModelBase
		{
			CheckChildHooks<T>( value, propertyName );
			return SetValue( value, changedCallback, propertyName );
		}

		protected bool SetChildValue<T>( ref T storage, T value, [CallerMemberName] string propertyName = null ) where T : EntityModelBase
		{
			CheckChildHooks<T>( value, propertyName );
			return SetValue( ref storage, value, propertyName );
		}

		protected bool SetChildValue<T>( ref T storage, T value, Action changedCallback, [CallerMemberName] string propertyName = null ) where T : EntityModelBase
		{
			CheckChildHooks<T>( value, propertyName );
			return SetValue( ref storage, value, changedCallback, propertyName );
		}

		public void ResetMappings()
		{
			if( Entity == null )
			{
				return;
			}

			MapFromEntity(Entity);
		}

		// This can be used to finish off the mapping in cases where you want to do some additional
		// actions prior to returning the finished result, like persisting.
		public TEntity MapAndGetEntity()
		{
			MapToEntity();
			return Entity;
		}

		public virtual void MapToEntity()
		{
			if( Entity == null )
			{
				Entity = Activator.CreateInstance<TEntity>();
			}
		}

		public virtual void MapFromEntity( TEntity entity )
		{
			Entity = entity;
			// The model is marked clean and then immediately dirty, so a freshly mapped model is
			// reported as dirty.
			MarkClean(true);
			MarkDirty(); // Because the mappings generally are not instantly in sync with the view.
		}

		public virtual TEntity CloneEntity()
		{
			 if( Entity == null ) return default(TEntity);

			MapToEntity();
			// The clone is taken after MapToEntity, so it carries the model's current values.
			var clone = (TEntity) Entity.Clone();

			if( clone is IDbEntityBase dbItem )
			{
				// A database entity clone gets a new id, so it is stored as a separate record from
				// the source.
				dbItem.id = ObjectId.NewObjectId();
			}

			return clone;
		}

		public override int GetHashCode()
		{
			// Falls back from Id, to the entity's JSON, to the base hash when the earlier value is
			// null.
			return Id?.GetHashCode() ?? Entity?.ToJson()?.GetHashCode() ?? base.GetHashCode();
		}

		public static bool operator ==( EntityModel<TEntity> left, EntityModel<TEntity> right )
		{
			if( ReferenceEquals( left, right ) )
			{
				return true;
			}

			if( ((object)left == null) || ((object) right == null) )
			{
				return false;
			}

			if( left.Id != null && right.Id != null )
			{
				return left.Id.Equals( right.Id );
			}

			if( left.Entity.IsNullOrEmpty() == false && right.Entity.IsNullOrEmpty() == false )
			{
				// Two entities with different instances but the same serialized content count as
				// equal.
				return left.Entity.ToJson().IsEqual( right.Entity.ToJson(), true, true );
			}

			return left.GetHashCode().Equals( right.GetHashCode() );
		}

		public static bool operator !=( EntityModel<TEntity> left, EntityModel<TEntity> right )
		{
			return !( left == right );
		}

		public bool Equals( EntityModel<TEntity> other )
		{
			return this == other;
		}

		public override bool Equals( object obj )
		{
			return Equals( obj as EntityModel<TEntity> );
		}
	}
}
