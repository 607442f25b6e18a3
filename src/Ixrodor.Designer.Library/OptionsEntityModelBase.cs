using System.Runtime.CompilerServices;
using Ixrodor.Designer.Data;
using LiteDB;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Options model whose unset (null) values are inherited from its parent options.
    /// </summary>
    public abstract class OptionsEntityModelBase<TOptions> : EditableEntityBase<TOptions>, IOptionsEntityModel<TOptions>
        where TOptions : IOptionsEntityBase
    {
        protected OptionsEntityModelBase() { }

        protected OptionsEntityModelBase(TOptions entity) : base(entity) { }

        protected OptionsEntityModelBase(OptionsEntityModelBase<TOptions> other) : base(other) { }

        public IOptionsEntityModel<TOptions> ParentOptions { get; set; }

        IEntityModel IOptionsEntityModelBase.ParentOptions
        {
            get => ParentOptions;
            // A parent that is not an IOptionsEntityModel<TOptions> is stored as null, not
            // rejected.
            set => ParentOptions = value as IOptionsEntityModel<TOptions>;
        }

        public ObjectId OwnerId { get; set; }

        public string OwnerTypeName { get; set; }

        public void SetParentOptions(IOptionsEntityModel<TOptions> parent)
        {
            ParentOptions = parent;
            SetChildParentOptions();
        }

        public virtual void SetChildParentOptions()
        {
        }

        /// <summary>
        /// Own value of the property; if it is not set and includeParent, the value of the parent options.
        /// </summary>
        protected T GetValue<T>(bool includeParent, [CallerMemberName] string propertyName = null)
        {
            var value = GetValue<T>(propertyName);
            // Only parents that derive from this base are searched. The recursive call passes
            // true, so the whole parent chain is walked. A cycle among parents would recurse
            // without end.
            if (value == null && includeParent && ParentOptions is OptionsEntityModelBase<TOptions> parent)
                return parent.GetValue<T>(true, propertyName);
            return value;
        }

        /// <summary>
        /// The same, for callers that name the argument Inherit.
        /// </summary>
        protected T GetValue<T>(bool? Inherit, [CallerMemberName] string propertyName = null)
        {
            // A null Inherit counts as false, so only the own value is returned.
            return GetValue<T>(Inherit == true, propertyName);
        }

        public virtual bool IsEmpty() => MapAndGetEntity().IsNullOrEmpty();
    }
}
