using Ixrodor.Designer.Data;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Stored model that knows its own model type (TObject), as DbEntityModel and DbEntityModelCollection use it.
    /// </summary>
    public interface IDbEntityModel<TObject, TEntity> : IDbEntityModel<TEntity>
        where TEntity : IDbEntityBase
    {
    }
}
