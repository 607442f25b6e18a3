/*
 * Data-contract record of the settings for one referenced file: when and from where it was added,
 * the copy folder, the 2D and 3D scale factors, the unit, the export and view choices, the file
 * size, the plan-view settings and the colour handling. Every member is nullable or a reference
 * type, so a member missing from the data stays null.
 */
using Ixrodor.Designer.LegacyData.Utils;
using System;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    [DataContract]
    public class XRefOptions : BaseEntityOptions
    {
        [DataMember]
        public DateTime? dateAdded;
        [DataMember]
        public string fileName;
        [DataMember]
        public string folderPath;
        [DataMember]
        public String copyFolderPath;
        [DataMember]
        public double? scaleFactor3D;
        [DataMember]
        public double? scaleFactor2D;
        [DataMember]
        public string drawingUnit;
        [DataMember]
        public bool? export3D;
        [DataMember]
        public eViewType? viewTypes;
        [DataMember]
        public long? fileSize;
        [DataMember]
        public ePlanViewObjectType? planViewType;
        [DataMember]
        public ePlanViewProtection? planViewProtection;
        [DataMember]
        public bool? keepColors;
    }
}
