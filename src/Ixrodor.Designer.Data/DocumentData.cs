/*
 * Top-level saved document. It holds one drawing, one concept model, an assembly, a scaffold
 * system and document-level part modifications. It also carries descriptive text fields, a build
 * quantity, a rebuild flag, creation details and upgrade actions. As a DbEntityBase it has its own
 * id and parentId and is stored and copied through the EntityBase serialization methods.
 */
using Ixrodor.Designer.Core;
using LiteDB;
using NLog;
using System;
using System.Collections.Generic;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    public class DocumentData : DbEntityBase, IHasPartModes
    {
        public DrawingData drawing { get; set; }
        public ConceptModelData conceptModel { get; set; }
        public AssemblyData assembly { get; set; }
        public List<PartModData> partMods { get; set; }
        public ScaffoldSystemData scaffoldSystem { get; set; }

        //----------------------------------------------------------------------

        public string appVersion { get; set; }
        public string description { get; set; }
        public int? buildQuantity { get; set; }

        // Legacy (DotNet) Jobsheet text values.

        public string project { get; set; }
        public string customer { get; set; }
        public string tagNo { get; set; }
        public string contractNo { get; set; }
        public string orderNo { get; set; }
        public string area { get; set; }
        public string location { get; set; }
        public string notes { get; set; }

        public bool? rebuild { get; set; }

        public string createdBy { get; set; }
        public DateTime? createdOn { get; set; }
        public string createVersion { get; set; }
        public UpgradeActions? upgradeActions { get; set; }
    }
}
