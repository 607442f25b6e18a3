using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Library;
using Ixrodor.Designer.LegacyData;
using static Ixrodor.Designer.Math3D.XYZ;

namespace Ixrodor.Designer.Library
{
    public class BoilerBuilder: PartCollection
    {
        public BoilerBuilder()
        {
        }
    }
}
