/*
 * Adds editing, validation and snapshot-based undo and redo to an entity model. Validation goes
 * through an optional FluentValidation validator, stores the result, updates IsValid and raises
 * OnValidationCompleted. The IDataErrorInfo indexer revalidates when the requested property has
 * changed and returns that property's grouped error text. Undo and redo keep two stacks of binary
 * entity snapshots. ApplyChanges records the current mapped state, and each undo or redo pushes
 * the current state onto the opposite stack before restoring the popped snapshot through
 * MapFromEntity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;
using FluentValidation;
using FluentValidation.Internal;
using FluentValidation.Results;
using Newtonsoft.Json;
using System.Xml.Serialization;
using Exchange = Ixrodor.Exchange.Data;

namespace Ixrodor.Designer.Library
{
    public abstract class EditableEntityBase<TEntity>:EntityModel<TEntity>, IEditableObject, IDataErrorInfo where TEntity: IEntityBase
    {
        /// <summary>
        /// Each entry is Entity.ToBinary taken after MapToEntity, with the most recent on top.
        /// </summary>
        internal Stack<byte[]> _undoStack = new Stack<byte[]>();
        internal Stack<byte[]> _redoStack = new Stack<byte[]>();

        protected EditableEntityBase() : base() {}
        protected EditableEntityBase(TEntity entity) : base(entity) {}
        protected EditableEntityBase(EditableEntityBase<TEntity> other) : base(other) {}

        #region  IEditableObject Members.

        public virtual void BeginEdit()
        {
            //mapping should map from context class lists since we only need to track a single level unless internal references need to be tracked.
        }

        public virtual void EndEdit()
        {
            // The entity is updated only when validation passes; with no Validator, IsValid keeps
            // its previous value.
            Validate();
            if (IsValid)
                MapToEntity();
        }

        public void CancelEdit()
        {
            // Revalidating after the reset makes the errors match the restored values.
            ResetMappings();
            Validate();
        }

        #endregion

        #region  IDataErrorInfo method overrides.

        [JsonIgnore]
        [XmlIgnore]
        public ValidationResult ValidationResult { get; private set; }

        internal protected IValidator Validator { get; set; }

        //INSTANTLY KNOW AND BIND TO WHETHER OR NOT THIS MODEL IS VALID.
        public event Action<EditableEntityBase<TEntity>> OnValidationCompleted;

        /// <summary>
        /// Gets the errors.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public Dictionary<string, string> Errors => ValidationResult?.Errors.GroupByProperty();

        /// <summary>
        /// Gets the error message.
        /// </summary>
        public string ErrorMessage
        {
            // Messages from all properties, one grouped entry each, are joined with newlines; the
            // result is empty when there are no errors.
            get { return !Errors.IsNullOrEmpty() ? string.Join("\n",Errors.Values) : string.Empty; }
        }

        /// <summary>
        /// Validates the entire model. This will trigger updated warnings and error messages.
        /// </summary>
        public void Validate()
        {
            // Without a validator, ValidationResult, IsValid and the event are left untouched.
            if (Validator == null) return;
            ValidationResult = Validator.Validate(new ValidationContext<object>(this));
            IsValid = ValidationResult.IsValid;
            OnValidationCompleted?.Invoke(this);
        }

        /// <summary>
        /// Performs validation against a single property. This can be used if full validation is not possible while editing a model.
        /// </summary>
        /// <param name="propertyName"></param>
        public void Validate(string propertyName)
        {
            if (Validator == null) return;
            // The selector limits the rules to the named property, and the stored result replaces
            // the whole-model one, so errors for other properties are not reported afterwards.
            ValidationResult = Validator.Validate(new ValidationContext<EditableEntityBase<TEntity>>(this, new PropertyChain(), new MemberNameValidatorSelector(new[] { propertyName })));
            IsValid = ValidationResult.IsValid;
            OnValidationCompleted?.Invoke(this);
        }

        [Browsable(false)]
        string System.ComponentModel.IDataErrorInfo.Error => string.Empty;

        string System.ComponentModel.IDataErrorInfo.this[string propertyName]
        {
            get
            {
                // The whole model is revalidated when the property is in ChangedProperties or
                // matches any dot-separated segment of a changed path, e.g. a change to
                // "Address.City" triggers for "City".
                if (ChangedProperties.Contains(propertyName) || ChangedProperties.Any(x => x.Split('.').Any(b => b.IsEqual(propertyName, true, true))))
                    Validate();
                // Returns the grouped message for that property, or an empty string.
                return (!Errors.IsNullOrEmpty() && Errors.ContainsKey(propertyName) ? Errors[propertyName] : string.Empty);
            }
        }

        #endregion
        
        public virtual void ApplyChanges()
        {
            // Records an undo point; starting a new line of changes discards redo history.
            _undoStack.Push(TakeSnapshot());
            _redoStack.Clear();
        }

        byte[] TakeSnapshot()
        {
            // Mapping first makes the snapshot hold the model's current values rather than the
            // entity's last mapped state.
            MapToEntity();
            return Entity.ToBinary();
        }

        public virtual void UndoChanges()
        {
            if (_undoStack.Count == 0) return;
            // The current state goes to the redo stack before the restore, so RedoChanges can
            // return to it.
            _redoStack.Push(TakeSnapshot());
            var item = EntityBase.FromBinary<TEntity>(_undoStack.Pop());
            MapFromEntity(item);
        }

        public virtual void UndoAll()
        {
            // Starting from the current entity means that with an empty undo stack, the final
            // MapFromEntity simply remaps it.
            TEntity item = Entity;
            // After popping n snapshots, the redo stack has n more entries and the model shows the
            // oldest snapshot.
            while (_undoStack.Count > 0)
            {
                _redoStack.Push(TakeSnapshot());
                item = EntityBase.FromBinary<TEntity>(_undoStack.Pop());
                MapFromEntity(item);
            }
            MapFromEntity(item);
        }

        public virtual void RedoChanges()
        {
            if (_redoStack.Count == 0) return;
            // Mirrors UndoChanges: the current state goes back to the undo stack before the redo
            // snapshot is restored.
            _undoStack.Push(TakeSnapshot());
            var item = EntityBase.FromBinary<TEntity>(_redoStack.Pop());
            MapFromEntity(item);
        }

        public bool CanUndo() => _undoStack.Count > 0;
        public bool CanRedo() => _redoStack.Count > 0;

    }
}
