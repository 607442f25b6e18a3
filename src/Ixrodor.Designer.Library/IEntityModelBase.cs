/*
 * Base model contracts: a parent link, dirty, deleted, valid and savable state with MarkClean and
 * MarkDirty, and a LiteDB ObjectId identity plus parent id.
 */
using LiteDB;

namespace Ixrodor.Designer.Library
{
    public interface IEntityModelBase
    {
        IEntityModelBase ParentModel { get; set; }
        bool IsSelfDirty { get; set; }
        bool IsDirty { get; }
        bool IsDeleted { get; set; }
        bool IsValid { get; }
        bool IsSavable { get; }

        void MarkClean(bool raiseEvents);
        void MarkDirty();
    }

    public interface IEntityModel : IEntityModelBase
    {
        ObjectId Id { get; set; }
        ObjectId ParentId { get; set; }
    }
}
