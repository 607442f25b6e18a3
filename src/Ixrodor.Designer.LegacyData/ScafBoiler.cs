/*
 * Serializable ScafStructure subtype adding no members beyond a parameterless constructor.
 */
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    [DataContract]
    public class ScafBoiler : ScafStructure
    {
        public ScafBoiler() { }
    }
}
