/*
 * Stores an assembly's transform, optional visibility and active flags, group tag, work phase name
 * and the list of parts removed from it.
 */
using System.Collections.Generic;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    public class AssemblyData : DbEntityBase, ITransformable, IOptionsEntityBase
    {
        public TransformData transform { get; set; }
        public HideFlags? visibility { get; set; }
        public bool? active { get; set; }
        public string groupTag { get; set; }
        public string workPhase { get; set; } // work phase name
        public List<PartData> removedParts { get; set; }
    }
}
