/*
 * Guid-keyed serializable entity whose only own data is a stored options string.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    [Serializable]
	[DataContract]
    public class ScafXRef : BaseEntityWithGuidId
    {
	    [DataMember]
	    public string dbScafOptions { get; set; }
	}
}
