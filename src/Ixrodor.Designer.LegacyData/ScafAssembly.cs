/*
 * Serializable data contract placing one assembly model by base point, rotation angle, file path
 * and ordering index, with optional grouping and visibility.
 */
namespace Ixrodor.Designer.LegacyData
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class ScafAssembly : BaseEntityWithGuidId
    {
        [DataMember]
        public ScafPoint BasePoint { get; set; }

        /// <summary>
        /// Null when the assembly belongs to no group.
        /// </summary>
        [DataMember]
        public Guid? GroupID { get; set; }
        
        /// <summary>
        /// Non-nullable, so a missing angle reads back as zero.
        /// </summary>
        [DataMember]
        public double Angle { get; set; }

        [DataMember]
        public string ModelFilePath { get; set; }

        [DataMember]
        public int Index { get; set; }

        [DataMember]
        public bool Invisible { get; set; }

        [DataMember]
        public string dbScafOptions { get; set; }
    }
}
