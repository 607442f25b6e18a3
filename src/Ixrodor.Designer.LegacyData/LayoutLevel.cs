using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    /// Layout level with- associated predicates of the layout, such as whether it it planked.
    /// </summary>
    [DataContract]
    public class LayoutLevel : BaseOptions
    {
        #region Properties

        /// <summary>
        /// Num bracket nodes with in a level.
        /// </summary>
        /// <value>
        /// The number nodes.
        /// </value>
        [DataMember]
        public int NumNodes { get; set; }

        /// <summary>
        /// Platform with in a level.
        /// </summary>
        /// <value>
        ///   <c>true</c> if planked; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool Planked { get; set; }

        #endregion
    }
}
