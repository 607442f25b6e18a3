using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    ///     Attachments can be files or images of any kind. As a type of entity it can indirectly
    ///     be associated with a part or document, through the container entity that holds its
    ///     id.
    /// </summary>
    public class AttachmentData : DesignEntityBase, IDbEntityBase
    {
        public string fileName { get; set; }
        public string description { get; set; }
        public string storageId { get; set; }
        /// <summary>
        /// fileSize is a long, so sizes past int range fit. Null means the size is unset, not zero.
        /// </summary>
        public long? fileSize { get; set; }
        public AttachmentType? fileType { get; set; }
        public Plan2dImageType? plan2dImageType { get; set; }

        public string sourceFileName { get; set; }
        /// <summary>
        /// Both export flags are nullable, so null (not set) is a third state apart from false.
        /// </summary>
        public bool? exportToCAD { get; set; }
        public bool? exportToViewer { get; set; }
        public string units { get; set; }
        public int? displayColor { get; set; }

        public CustomPropertyDataList customOptions { get; set; }
    }
}
