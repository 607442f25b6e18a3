/*
 * Assembly measurements, counts, weight and custom properties. It derives from EntityBase, not
 * DbEntityBase, so it has no id or parentId. Nullable members drop out of its JSON when unset.
 */
using System;
using System.Collections.Generic;

namespace Ixrodor.Exchange.Data.Entities
{
    public class AssemblyData : EntityBase
    {
        public TransformData transform { get; set; }

        public Double? baseElevation { get; set; }

        public Double? length { get; set; }

        public Double? width { get; set; }

        public Double? height { get; set; }

        public Double? legLength { get; set; }

        public Double? deckArea { get; set; }

        public Double? volume { get; set; }

        public Double? baseArea { get; set; }

        public Double? surfaceArea { get; set; }

        public Int32? totalPieces { get; set; }

        public Double? totalWeight { get; set; }

        public List<CustomPropertyData> customProperties { get; set; }
    }
}
