namespace Ixrodor.Designer.LegacyData
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using Ixrodor.Exchange.Core;
    using Ixrodor.Designer.LegacyData.Utils;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Ixrodor.Designer.Core;
    using System.Xml.Serialization;

    /// <summary>
    /// This class maps to the ScafElement database table which is the base class for all scaffolding database entities.
    /// </summary>
    [DataContract] // This attribute maps the class as a data contract type.
    [KnownType(typeof(ScafNode))]
    [KnownType(typeof(ScafBay))]
    [KnownType(typeof(ScafVertical))]
    [KnownType(typeof(ScafBayPanel))]
    [KnownType(typeof(ScafLevelPanel))]
    [KnownType(typeof(ScafBayLevel))]
    [KnownType(typeof(ScafLadderRun))]
    [KnownType(typeof(ScafStructure))]
    public abstract class ScafElement : BaseEntityWithGuidId
    {
        #region Properties

        /// <summary>
        /// Most proxy properties below read Transform first and fall back to the legacy columns.
        /// Their setters write into Transform without a null check, so it must exist before they
        /// are set; only OrderX, OrderY and OrderZ create it on demand.
        /// </summary>
        public abstract TransformOptions Transform { get; set; }

        /// <summary>
        /// Position of this element. (Json)
        /// </summary>
        [DataMember]
        public ScafPoint BasePoint { get; set; }

        /// <summary>
        /// Group of this element.
        /// </summary>
        [DataMember]
        public Guid? GroupID { get; set; } = null;

        /// <summary>
        /// Angle specified for this element, if any.
        /// </summary>
        [DataMember]
        public double Angle { get; set; }

        /// <summary>
        /// Index for sorting.
        /// </summary>
        [DataMember]
        public int Index { get; set; }

        /// <summary>
        /// ModelId of the owner model.
        /// </summary>
        [DataMember]
        public Guid? ModelID { get; set; } = null;

        /// <summary>
        /// Id of the parent element.
        /// </summary>
        [DataMember]
        public Guid? ParentElementID { get; set; } = null;

        /// <summary>
        /// Side attached to the parent element.
        /// </summary>
        [DataMember]
        public int? dbParentSide { get; set; }

        /// <summary>
        /// Content alignment of attached to the parent element.
        /// </summary>
        [DataMember]
        public int? dbContentAlignment { get; set; }


        /// <summary>
        /// 3D Visibility setting for this element.
        /// </summary>
        [DataMember]
        public bool Invisible { get; set; }

        /// <summary>
        /// The Visio UniqueID corresponding to the Visio shape for this element. If none, NULL.
        /// </summary>
        [DataMember]
        public Guid? VisShapeUId { get; set; }

        /// <summary>
        /// If the Skip database field is true, this element is skipped.
        /// </summary>
        [DataMember]
        public bool? dbSkip { get; set; }

        /// <summary>
        /// Format Index of this element.
        /// </summary>
        [DataMember]
        public int? dbFormatIndex { get; set; }

        /// <summary>
        /// Work Phase index of this element.
        /// </summary>
        [DataMember]
        public int? dbWorkPhaseIndex { get; set; }

        /// <summary>
        /// A serialized store of specialized options and settings for this element.
        /// </summary>
        [DataMember, JsonProperty(Order = -3)]
        public string dbScafOptions { get; set; }

        /// <summary>
        /// A serialized store of positioning for this element.
        /// </summary>
        [DataMember, JsonProperty(Order = -2)]
        public string dbPosition { get; set; }

        /// <summary>
        /// Owner of this element
        /// </summary>
        [XmlIgnore]
        public virtual ScafModel Model { get; set; }
        /// <summary>
        /// Parent Element of this element.
        /// </summary>
        [XmlIgnore]
        public virtual ScafElement ParentElement { get; set; }

        /// <summary>
        /// Child elements of this element.
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<ScafElement> ChildElements { get; set; }

        #endregion

        #region Partial Properties

        /// <summary>
        /// Returns null when the parent is some other element type; the setter replaces
        /// ParentElement outright.
        /// </summary>
        public ScafStructure ParentStructure { get => this.ParentElement as ScafStructure; set => this.ParentElement = value; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ScafElement class.
        /// </summary>
        public ScafElement()
        {
            // New elements start with a non-null BasePoint and an empty child list, so callers
            // need not null-check either.
            this.BasePoint = new ScafPoint();
            this.ChildElements = new List<ScafElement>();
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="other">The other element.</param>
        public ScafElement(ScafElement other)
            : this()
        {
            // A null source yields a plain default element.
            if (other != null)
            {
                this.dbScafOptions = other.dbScafOptions;
                this.dbPosition = other.dbPosition;
                this.Index = other.Index;
                // This goes through the StartPoint setter, so the point lands in Transform rather
                // than in the BasePoint column.
                this.StartPoint = other.StartPoint ?? new ScafPoint();
                this.dbParentSide = other.dbParentSide;
                this.dbWorkPhaseIndex = other.dbWorkPhaseIndex;
                this.dbFormatIndex = other.dbFormatIndex;
                this.GroupID = other.GroupID;
                this.dbSkip = other.dbSkip;
                // The copy gets no plan shape id of its own, so it is not tied to the source's
                // drawing shape. Model, ModelID, ParentElementID, Angle and Invisible are not
                // copied either.
                this.PlanShapeId = null;
            }
        }

        private eScafSystemID ScafSysID => this.Model.ScafSysId;
        #endregion

        #region Virtual Properties
        public virtual ScafPoint StartPoint
        {
            // Without a Transform, the legacy BasePoint column is the position.
            get => this.Transform?.BasePoint ?? BasePoint;
            set
            {
                this.Transform.BasePoint = value;
            }
        }

        public virtual double Rotation
        {
            get => this.Transform?.Rotation ?? this.Angle;
            set
            {
                this.Transform.Rotation = value;
            }
        }

        #endregion

        /// <summary>
        /// Options are keyed by type name, but direct subclasses of ScafBay and ScafBayLevel use
        /// their base name. For example, ScafConnectBay and ScafBracketBay both look up "ScafBay".
        /// Deeper subclasses keep their own name.
        /// </summary>
        public T GetOptions<T>(string defaultSettings = null) where T : BaseEntityOptions, new()
        {
            var type = GetType();
            if (type.BaseType != null && type.BaseType == typeof(ScafBay))
            {
                type = typeof(ScafBay);
            }
            else if (type.BaseType != null && type.BaseType == typeof(ScafBayLevel))
            {
                type = typeof(ScafBayLevel);
            }

            return BaseOptions.GetOrCreateOptions<T>(this.dbScafOptions, type.Name, defaultSettings);
        }
        /// <summary>
        /// A null options object leaves the stored JSON unchanged. BasePoint is still restored to a
        /// non-null point.
        /// </summary>
        public void SaveOptions<T>(T options) where T : BaseEntityOptions
        {
            if (options != null)
            {
                this.dbScafOptions = options.ToJson();
            }

            if (this.BasePoint == null)
            {
                this.BasePoint = new ScafPoint();
            }
        }

        /// <summary>
        /// Returns a value indicating if this item is excluded from the Scaffold Unit(BOM) or not.
        /// </summary>
        /// <param name="unitType"></param>
        /// <returns>Excluded/Included</returns>
        public virtual bool IsExcludedFromScafUnit(eScafUnitType unitType)
        {
            // If my ParentElement is excluded - I'm excluded.  Else check my state.
            if (this.ParentElement is IScafEntity scafEntity && scafEntity.IsExcludedFromScafUnit(unitType))
            {
                return true;
            }

            // Exclusion of the parent takes precedence. With an empty or null own list, only the
            // parent can exclude this element.
            return !(this.ExcludedScafUnits == null || this.ExcludedScafUnits.Count == 0) && this.ExcludedScafUnits.Contains(unitType);
        }

        public virtual List<eScafUnitType> ExcludedScafUnits
        {
            // The base version returns a fresh empty list on every read and ignores assignment, so
            // an element of the base type never excludes itself.
            get => new List<eScafUnitType>();
            set
            {
            }
        }

        public string ExcludedScafUnitsString
        {
            // Comma-joined enum names, e.g. a list of two units becomes "First,Second". The setter
            // splits on commas and needs a non-null string.
            get => string.Join(",", this.ExcludedScafUnits.Select(x => x.ToString()).ToArray());
            set
            {
                this.ExcludedScafUnits = value.Split(',').Select(x => EnumExtentions.EnumParse<eScafUnitType>(x, false)).ToList();
            }
        }

        // proxies

        /// <summary>
        /// Attached parent side
        /// </summary>
        public eSide ParentSide
        {
            // Without Transform or column value, this is (eSide)0.
            get => this.Transform?.ParentSide ?? (eSide)(this.dbParentSide ?? 0);
            set => this.Transform.ParentSide = value;
        }

        /// <summary>
        /// Attached parent alignment
        /// </summary>
        public virtual eContentAlignment ParentAlignment
        {
            get
            {
                // Resolution order: explicit Transform alignment, then the legacy column, then the
                // alignment derived from the parent side.
                if (this.Transform?.Alignment != null)
                {
                    return this.Transform.Alignment.Value;
                }

                if (this.dbContentAlignment.HasValue)
                {
                    return (eContentAlignment)this.dbContentAlignment.Value;
                }

                if (this.ParentSide == eSide.None)
                {
                    // An unattached element has alignment 0.
                    return 0;
                }

                return this.ParentSide.ToContentAlignment();
            }
            set
            {
                // The side is rewritten from the alignment so that both stay consistent; both
                // writes require Transform.
                this.Transform.Alignment = value;
                this.ParentSide = value.ToBaySides();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this component is skipped during rendering and
        /// calculations. Does <b>not</b> exclude this from Scaffold Units like Bill of Materials.
        /// </summary>
        public virtual bool Skip { get => this.Transform?.Skip ?? this.dbSkip ?? false; set => this.Transform.Skip = value; }

        /// <summary>
        /// Gets or sets a value indicating the Format Index for this element.
        /// </summary>
        public int FormatIndex
        {
            // Inherits up the parent chain until an element has a stored value, and defaults to 0
            // at the root. Setting a value stops inheritance for this element but not for its
            // children.
            get => this.dbFormatIndex ?? this.ParentElement?.FormatIndex ?? 0;
            set => this.dbFormatIndex = value;
        }

        /// <summary>
        /// Gets or sets a value indicating the WorkPhase Index for this element.
        /// </summary>
        public int WorkPhaseIndex
        {
            // Same inheritance as FormatIndex.
            get => this.dbWorkPhaseIndex ?? this.ParentElement?.WorkPhaseIndex ?? 0;
            set => this.dbWorkPhaseIndex = value;
        }

        /// <summary>
        /// Gets or sets the plan shape id.
        /// </summary>
        /// <value>The plan shape id.</value>
        public virtual Guid? PlanShapeId
        {
            get => this.VisShapeUId;
            set
            {
                this.VisShapeUId = value;
            }
        }

        /// <summary>
        /// Follows StartPoint, so a Transform base point takes precedence over the column.
        /// </summary>
        public double BaseElevation => this.StartPoint.Z;

        /// <summary>
        /// XOrder of this element. If the XOrder is blank, this element is not assigned an order.
        /// </summary>
        public double? OrderX
        {
            get => this.Transform?.XOrder;
            set
            {
                // Unlike the other proxy setters, the order setters create a Transform when
                // missing.
                if (this.Transform == null)
                {
                    this.Transform = new TransformOptions();
                }

                this.Transform.XOrder = value;
            }
        }

        /// <summary>
        /// YOrder of this element. If the YOrder is blank, this element is not assigned an order.
        /// </summary>
        public double? OrderY
        {
            get => this.Transform?.YOrder;
            set
            {
                if (this.Transform == null)
                {
                    this.Transform = new TransformOptions();
                }

                this.Transform.YOrder = value;
            }
        }

        /// <summary>
        /// ZOrder of this element. If the ZOrder is blank, this element is not assigned an order.
        /// </summary>
        public double? OrderZ
        {
            get => this.Transform?.ZOrder;
            set
            {
                if (this.Transform == null)
                {
                    this.Transform = new TransformOptions();
                }

                this.Transform.ZOrder = value;
            }
        }

        /// <summary>
        /// Z start element.
        /// </summary>
        public double StartZ { get => this.StartPoint.Z; set => this.Transform.BaseZ = value; }


        /// <summary>
        /// None when no Model is attached, so callers need no null check.
        /// </summary>
        internal eScafSystemID ScafSysId => this.Model?.ScafSysId ?? eScafSystemID.None;

        public virtual double NodeSpacing
        {
            get
            {
                // 495 for the HakiSouth system ID and 500 otherwise. Assignments are ignored.
                return this.ScafSysId == eScafSystemID.HakiSouth ? 495 : 500;
            }
            set
            {
            }
        }

        #region Transfer Legacy Data

        /// <summary>
        /// Moves legacy data into the new options object. Only values actually present are copied,
        /// so existing option values survive otherwise. The _Position section is applied first and
        /// the column values after it, so a nonzero Angle overrides a rotation from the JSON.
        /// </summary>
        internal void TransferLegacyData<T>(T options) where T : BaseEntityOptions
        {
            // Skip if there is no data to tranfer.
            if (this.dbScafOptions.IsNullOrEmpty())
            {
                // An empty store skips the whole transfer, including the column values below.
                return;
            }

            // Throws if the stored string is not a JSON object.
            var jObject = JObject.Parse(this.dbScafOptions);

            // Old Position Options
            var jProp = jObject.GetValue($"_Position");
            if (jProp != null)
            {
                var positionOptions = jProp.ToObject<xPositionOptions>();

                // Transfer Position Options
                if (positionOptions.BasePoint != null)
                {
                    options.Transform.BasePoint = positionOptions.BasePoint;
                }

                if (positionOptions.EndPoint != null)
                {
                    options.Transform.EndPoint = positionOptions.EndPoint;
                }

                if (positionOptions.XOrder.HasValue)
                {
                    options.Transform.GetOrder3D().x = positionOptions.XOrder;
                }

                if (positionOptions.YOrder.HasValue)
                {
                    options.Transform.GetOrder3D().y = positionOptions.YOrder;
                }

                if (positionOptions.ZOrder.HasValue)
                {
                    options.Transform.GetOrder3D().z = positionOptions.ZOrder;
                }

                if (positionOptions.Rotation.HasValue)
                {
                    options.Transform.Rotation = positionOptions.Rotation;
                }

                if (positionOptions.Alignment.HasValue)
                {
                    options.Transform.Alignment = positionOptions.Alignment;
                }

                if (positionOptions.PlanSide.HasValue)
                {
                    options.Transform.PlanSide = positionOptions.PlanSide;
                }

                if (positionOptions.Placement.HasValue)
                {
                    options.Transform.Placement = positionOptions.Placement;
                }

                if (positionOptions.Direction.HasValue)
                {
                    options.Transform.Direction = positionOptions.Direction;
                }

                if (positionOptions.EndSide.HasValue)
                {
                    options.Transform.EndSide = positionOptions.EndSide;
                }
            }

            // Each sub-options section replaces the whole object on the options rather than
            // merging into it.
            if (options is CommonScaffOptions options1)
            {
                jProp = jObject.GetValue($"_FallProtectionOptions");
                if (jProp != null)
                {
                    var fallProtectionOptions = jProp.ToObject<FallProtectionOptions>();

                    options1.FallProtectionOptions = fallProtectionOptions;
                }

                jProp = jObject.GetValue($"_FaceBracingOptions");
                if (jProp != null)
                {
                    var faceBraceOptions = jProp.ToObject<BracingOptions>();

                    options1.FaceBraceOptions = faceBraceOptions;
                }

                jProp = jObject.GetValue($"_TieSupportOptions");
                if (jProp != null)
                {
                    var tieRestraintOptions = jProp.ToObject<TieSupportOptions>();

                    options1.TieSupportOptions = tieRestraintOptions;
                }
            }

            // Checked independently of the previous block, so options matching both types receive
            // both sets of sections.
            if (options is StructureOptions options2)
            {
                jProp = jObject.GetValue($"_TransBracingOptions");
                if (jProp != null)
                {
                    var transBraceOptions = jProp.ToObject<BracingOptions>();

                    options2.TransBraceOptions = transBraceOptions;
                }
            }

            // Transfer Legacy Properties that can not be transfered to Options

            if (this.BasePoint != new ScafPoint(0, 0, 0))
            {
                options.Transform.BasePoint = this.BasePoint;
            }

            if (this.Angle != 0)
            {
                // A zero angle counts as unset and keeps any rotation from the _Position section.
                options.Transform.Rotation = this.Angle;
            }

            // Index is always copied, even when it is 0.
            options.Transform.Index = this.Index;

            if (this.dbContentAlignment != null)
            {
                // A stored alignment wins; ParentSide is transferred only when no alignment
                // exists.
                options.Transform.Alignment = (eContentAlignment)this.dbContentAlignment;
            }
            else if (this.dbParentSide != null)
            {
                options.Transform.ParentSide = (eSide)(this.dbParentSide.Value);
            }

            if (this.Invisible)
            {
                // Only true flags are written; false leaves the options default in place.
                options.Invisible3D = this.Invisible;
            }

            if (this.dbSkip.GetValueOrDefault())
            {
                options.IsSkipped = this.dbSkip;
            }
        }

        #endregion
    }
}
