/*
 * Holds Revision models paired with their RevisionData entities through EntityModelList.
 */
namespace Ixrodor.Exchange.Library
{
    using Ixrodor.Exchange.Core;
    using Ixrodor.Exchange.Data.Entities;


    public class RevisionCollection : EntityModelList<Revision, RevisionData>
    {
        public RevisionCollection() { }
    }
}
