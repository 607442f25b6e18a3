/*
 * Serializable data contract for one item that ties a material identifier to an optional scaffold,
 * with quantities and options text.
 */
namespace Ixrodor.Designer.LegacyData
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class BomItem : BaseEntityWithGuidId
    {
        /// <summary>
        /// Nullable doubles keep a missing quantity distinct from zero.
        /// </summary>
        [DataMember]
        public double? dbRunQty { get; set; }

        [DataMember]
        public double? dbAddQty { get; set; }

        [DataMember]
        public int? dbItemType { get; set; }

        [DataMember]
        public string dbDescription { get; set; }

        [DataMember]
        public string dbScafOptions { get; set; }

        [DataMember]
        public string MaterialID { get; set; }

        /// <summary>
        /// A null value leaves the item without a scaffold link.
        /// </summary>
        [DataMember]
        public Guid? ScaffoldID { get; set; }
    }
}
