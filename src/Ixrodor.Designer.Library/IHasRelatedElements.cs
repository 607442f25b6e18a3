/*
 * Contract for objects that keep related items: query them by element type with an optional
 * filter, add structures, custom objects and bays with a layout alignment, add any bay element
 * model, and remove an item while reporting success.
 */
using System;
using System.Collections.Generic;
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;

namespace Ixrodor.Designer.Library
{
    public interface IHasRelatedElements
    {
        IEnumerable<RelatedItem> GetRelatedElements(RelatedItemType elementType, 
            Func<RelatedItem, bool> predicate = null);
        void AddRelatedStructure(Structure structure, TransformLayout alignment);
        void AddRelatedCustomObject(CustomObject customObj, TransformLayout alignment);
        void AddRelatedBay(Bay bay, TransformLayout alignment);
        void AddRelatedElement<T>(T element) where T : IBayElementModel;
        bool RemoveRelatedElement(RelatedItem item);
    }
}
