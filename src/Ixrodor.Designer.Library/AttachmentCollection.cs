/*
 * Typed collection of Attachment models over AttachmentData records; adds no members.
 */
using Ixrodor.Designer.Data;
using Newtonsoft.Json;

namespace Ixrodor.Designer.Library
{
    public class AttachmentCollection : DbEntityModelCollection<Attachment, AttachmentData>
    {
        public AttachmentCollection() { }
    }
}
