using LiteDB;

namespace Ixrodor.Exchange.Library.Base
{
    /// <summary>
    /// Identity shared by persisted models: each has its own id and the id of its parent.
    /// </summary>
    public interface IEntityModel
    {
        ObjectId Id { get; set; }

        ObjectId ParentId { get; set; }
    }
}
