using System;
using System.Collections.Generic;

namespace Ixrodor.Exchange.Data.Viewer
{
    /// <summary>
    /// This uses public fields for serialization. Value-type fields are nullable, so a missing
    /// value stays null rather than taking a default such as zero, false or Guid.Empty.
    /// </summary>
    [Serializable]
    public class VRModel
    {
        /// <summary>
        /// This is nullable, so a model without an id keeps null rather than Guid.Empty.
        /// </summary>
        public Guid? modelID;

        /// <summary>
        /// A name given to a hosted model
        /// </summary>
        public string name;

        /// <summary>
        /// A description for the associated name for a hosted model.
        /// </summary>
        public string description;

        /// <summary>
        /// The data version for the uploaded scaffold model.
        /// </summary>
        public string dbFileVersion;

        /// <summary>
        /// The scaffold data file submitted with the .stflink extension.
        /// </summary>
        public byte[] scaffoldData;

        /// <summary>
        /// An image preview for the model on the host page.
        /// </summary>
        public byte[] previewImage;

        /// <summary>
        /// Total size of the model data in this case
        /// </summary>
        public ulong? dataSize;

        /// <summary>
        /// The user that added the model
        /// </summary>
        public VRUser addedBy;

        /// <summary>
        /// When was the model added
        /// </summary>
        public DateTimeOffset? addedOn;

        /// <summary>
        /// If the user is the model owner, this field will have the list of users the model is shared with.
        /// Otherwise this field will be null.
        /// </summary>
        public List<VRUser> sharedWith;

        /// <summary>
        /// Whether the model is shared with anyone
        /// </summary>
        public bool? isShared;

        /// <summary>
        /// The time zone id for the model owner
        /// </summary>
        public string timeZoneId;

        /// <summary>
        /// Whether the model owner's subscription has expired
        /// </summary>
        public bool? expiredOwner;

        /// <summary>
        /// The URL of the VR video from Ixrodor Exchange
        /// </summary>
        public string uploadedVideoUrl;

    }

    /// <summary>
    /// The id is a nullable Guid, so an unknown user keeps null rather than Guid.Empty. The name
    /// and email may also be null.
    /// </summary>
    [Serializable]
    public class VRUser
    {
        /// <summary>
        /// The id for the model user. 
        /// This matches the Digital Workspace common user id.
        /// </summary>
        public Guid? id;
        /// <summary>
        /// The user's DW name.
        /// </summary>
        public string name;
        /// <summary>
        /// The user's DW email.
        /// </summary>
        public string email;
    }
}
