using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;
using Ixrodor.Exchange.Data;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Core;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// VerticalPartFactory representing a collection of vertical parts.
    /// </summary>
    public class VerticalPartFactory : PartCollection
    {
        #region Constructors for creating a new root instance
        /// <summary>
        /// Create a new VerticalPartFactory instance.
        /// </summary>
		public VerticalPartFactory() : base()
		{
		}
        #endregion
    }
}
