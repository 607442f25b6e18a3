/*
 * Concept model item for a whole structure. It adds a label, an optional StructureType and a list
 * of sides, using the same BaySideData type that bays use.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using LiteDB;
using Ixrodor.Designer.Data.Utils;

namespace Ixrodor.Designer.Data
{
    //--------------------------------------------------------------------------
    public class StructureData : ConceptModelItem
    {
        public string label { get; set; }
        public StructureType? structureType { get; set; }

        public List<BaySideData> sides { get; set; }
    }
}
