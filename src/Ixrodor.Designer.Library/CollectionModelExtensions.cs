using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    public static class CollectionModelExtensions
    {
        /// <summary>
        /// Both a null collection and one with no items count as empty.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this CollectionModel<T> col) where T : IEntityModel
        {
            return col == null || col.Items.IsNullOrEmpty();
        }
    }
}
