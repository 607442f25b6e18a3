namespace Ixrodor.Designer.LegacyData
{
    using System;
    using System.Runtime.Serialization;
    using Ixrodor.Exchange.Core;

    /// <summary>
    /// This class maps to the Scaffold database table.
    /// </summary>
    [DataContract] // This attribute maps the class as a data contract type.
    public class Scaffold : BaseEntityWithGuidId
    {

        /// <summary>
        /// Cache for Options, built once on first read and never reset by this class.
        /// </summary>
        private ScaffoldOptions _options;
        #region Properties

        /// <summary>
        /// Tag No for the scaffold.
        /// </summary>
        [DataMember]
        public string TagNo { get; set; }

        /// <summary>
        /// Description for the scaffold.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Index for sorting.
        /// </summary>
        [DataMember]
        public int? Index { get; set; }

        /// <summary>
        /// ParentID of child scaffolds. 
        /// </summary>
        [DataMember]
        public Guid? ParentID { get; set; }

        /// <summary>
        /// Determines the number of builds for this scaffold line. 
        /// </summary>
        [DataMember]
        public int? BuildQty { get; set; }

        /// <summary>
        /// Gets or sets the Contract Number for the scaffold.
        /// </summary>
        [DataMember]
        public string ContractNo { get; set; }

        /// <summary>
        /// Gets or sets the PoWo Number for the scaffold.
        /// </summary>
        [DataMember]
        public string PoWoNo { get; set; }

        /// <summary>
        /// Gets or sets the Customer Name for the scaffold.
        /// </summary>
        [DataMember]
        public string CustomerName { get; set; }

        /// <summary>
        /// Gets or sets the Project Name for the scaffold.
        /// </summary>
        [DataMember]
        public string ProjectName { get; set; }

        /// <summary>
        /// Gets or sets the Location for the scaffold.
        /// </summary>
        [DataMember]
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the StartDate for the scaffold.
        /// </summary>
        [DataMember]
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// Gets or sets the EndDate for the scaffold.
        /// </summary>
        [DataMember]
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Gets or sets the Visio UniqueID corresponding to the Visio page for this scaffold. If none, NULL.

        /// </summary>
        [DataMember]
        public Guid? VisDocumentID { get; set; }

        /// <summary>
        /// Gets or sets the visio file path.
        /// </summary>
        /// <value>
        /// The visio file path.
        /// </value>
        [DataMember]
        public string VisioFilePath { get; set; }

        /// <summary>
        /// Gets or sets the model file path.
        /// </summary>
        /// <value>
        /// The model file path.
        /// </value>
        [DataMember]
        public string ModelFilePath { get; set; }

        /// <summary>
        /// Gets or sets the last time the visio file was saved.
        /// </summary>
        /// <value>
        /// The time of last save.
        /// </value>
        [DataMember]
        public DateTime? VisioFileLastSaved { get; set; }

        /// <summary>
        /// Gets or sets the Notes for the scaffold.
        /// </summary>
        [DataMember]
        public string Notes { get; set; }

        /// <summary>
        /// Gets or sets the Terms for the scaffold.
        /// </summary>
        [DataMember]
        public string Terms { get; set; }

        /// <summary>
        /// Gets or sets the ActiveModelID for the scaffold.
        /// </summary>
        [DataMember]
        public Guid? ActiveModelID { get; set; }

        /// <summary>
        /// Gets or sets the unit system for this scaffold.
        /// </summary>
        [DataMember]
        public int? dbUnitSystem { get; set; }

        /// <summary>
        /// Gets or sets a flag signifying that if assembly of this scaffold is required in order to BUILD this scaffold.
        /// </summary>
        [DataMember]
        public bool IsBuildRequired { get; set; }

        /// <summary>
        /// Gets or sets the Scaffolding System ID for the scaffold.
        /// </summary>
        [DataMember]
        public string ScafSystemID { get; set; }

        /// <summary>
        /// Gets or sets the base position coordinates for this scaffold.
        /// </summary>
        [DataMember]
        public string dbBasePoint { get; set; }

        /// <summary>
        /// Gets or sets the scaffold options.
        /// </summary>
        /// <value>
        /// The scaffold options.
        /// </value>
        [DataMember]
        public string dbScafOptions { get; set; }

        #endregion 
        //This is the object that contains all scaffold options.

        public ScaffoldOptions Options
        {
            get
            {
                // After the first read, later changes to dbScafOptions are not picked up, because
                // the cached object is returned.
                if (this._options == null)
                {
                    // An empty or null store gives default options instead of a deserialization
                    // attempt.
                    this._options = this.dbScafOptions.IsNullOrEmpty()
                                      ? new ScaffoldOptions()
                                      : JsonHelper.Deserialize<ScaffoldOptions>(this.dbScafOptions);

                    // Reserialize in case of changes in the options model class.
                    this.dbScafOptions = JsonHelper.Serialize(this._options);
                }

                return this._options;
            }
        }
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Scaffold class.
        /// </summary>
        public Scaffold()
        {
        }
        #endregion
    }
}
