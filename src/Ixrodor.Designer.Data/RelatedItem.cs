/*
 * Value-type link from a model item to another element. The element is identified by id, element
 * type and class name, with optional bay, group, shape, index and layout references. Because it is
 * a struct, changing an item read from a list changes only that copy.
 */
using LiteDB;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    public struct RelatedItem
    {
        public ObjectId id { get; set; }
        public RelatedItemType elementType { get; set; }
        public string className { get; set; }
        public ObjectId bayId { get; set; }
        public string groupId { get; set; }
        public string shapeId { get; set; }
        public int? index { get; set; }
        public TransformLayout? layout { get; set; }

    }
}
