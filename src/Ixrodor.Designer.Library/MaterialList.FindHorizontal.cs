using System.Linq;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    public partial class MaterialList
    {
        /// <summary>
        /// The best fitting material of the given horizontal types for a length within the tolerance
        /// </summary>
        public Material FindHorizontal(double length, IntervalD tol, params HorizontalTypes[] horizontalTypes)
        {
            // Candidates follow the order of horizontalTypes. Each type's run is already sorted by
            // ActivePriority, then length. The indexer loads the list first if it is empty.
            return MaterialHelper.GetMaterialByLength(horizontalTypes.SelectMany(x => this[x]), length, tol);
        }
    }
}
