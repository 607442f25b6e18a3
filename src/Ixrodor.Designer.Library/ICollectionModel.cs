namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Marks the list models (CollectionModel).
    /// </summary>
    public interface ICollectionModel
    {
    }
}
