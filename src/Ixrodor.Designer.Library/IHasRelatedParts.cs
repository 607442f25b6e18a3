/*
 * Contract for models holding a list of related parts, which can reset it and derive related parts
 * from a given sequence.
 */
using System.Collections.Generic;

namespace Ixrodor.Designer.Library
{
    public interface IHasRelatedParts
    {
        List<Part> RelatedParts { get; set; }
        void ResetRelatedParts();
        IEnumerable<Part> GetRelatedParts(IEnumerable<Part> parts);
    }
}
