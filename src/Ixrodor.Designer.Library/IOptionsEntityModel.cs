/*
 * Options models: an entity model with a parent options model, an owner id and owner type name,
 * and SetChildParentOptions. The generic form hides ParentOptions and Entity with members typed to
 * the specific options.
 */
using Ixrodor.Designer.Data;
using LiteDB;

namespace Ixrodor.Designer.Library
{
    public interface IOptionsEntityModelBase : IEntityModel
    {
        IEntityModel ParentOptions { get; set; }
        void SetChildParentOptions();
        ObjectId OwnerId { get; set; }
        string OwnerTypeName { get; set; }
    }

    public interface IOptionsEntityModel<TOptions> : IOptionsEntityModelBase, IEntityModel<TOptions>
        where TOptions : IOptionsEntityBase
    {
        new IOptionsEntityModel<TOptions> ParentOptions { get; set; }
        new TOptions Entity { get; set; }
    }
}
