/*
 * Abstract base for drawable design objects, layered on DbEntityBase's id and parentId. It adds a
 * transform, visibility, an active flag, a group tag, a work phase, a number, plan shape and 3D
 * entity ids, a layer name, a manufacturer, a system type and part modifications. BayElementBase,
 * ConceptModelItem and CustomObjectData derive from it.
 */
using System.Collections.Generic;
using Ixrodor.Exchange.Core;
using NLog;
using LiteDB;

namespace Ixrodor.Designer.Data
{
    public abstract class DesignEntityBase : DbEntityBase,
        IDesignObject, ITransformable, IOptionsEntityBase, IDrawable, IHasPartModes, IWorkItem
    {
        public TransformData transform { get; set; }
        public HideFlags? visibility { get; set; }
        public bool? active { get; set; }
        public string groupTag { get; set; }
        public string workPhase { get; set; }
        public int? number { get; set; }
        public string planShapeId { get; set; }
        public string view3dEntityId { get; set; }
        public string layerName { get; set; }
        public string manufacturer { get; set; }
        public SystemTypes? systemType { get; set; }
        public List<PartModData> partMods { get; set; }
    }
}
