using System.Collections.Generic;
using LiteDB;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// A material and the materials that refer to it by part number
    /// </summary>
    public class MaterialRef
    {
        public ObjectId MaterialId { get; set; }
        public string PartNumber { get; set; }
        /// <summary>
        /// Starts as an empty list so references can be added without a null check. Entries are
        /// MaterialRefs themselves and can nest.
        /// </summary>
        public List<MaterialRef> MatReferences { get; set; } = new List<MaterialRef>();
    }
}
