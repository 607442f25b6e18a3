/*
 * Abstract base for elements placed in a bay; it keeps its state in a property store read and
 * written through GetValue, SetValue and SetChildValue, and copies that state to and from a data
 * entity in MapFromEntity and MapToEntity. Many settings resolve from the element first, then the
 * parent bay, then SettingsManager defaults. Position, rotation, layout and order are read from
 * and written through the Transform child, which Initialize creates along with PartMods. The
 * getters tolerate a missing Transform, but the setters dereference it. Related parts are found
 * lazily from a supplied list and cached until ResetRelatedParts clears them.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Ixrodor.Designer.Library
{
    public abstract class BayElement<T> : EditableEntityBase<T>, IBayElementModel, IEntityModel, IEntityModelBase, IHasRelatedParts where T : IBayElementEntity
    {
        #region Constructors

        public BayElement() { }
        protected BayElement(T entity) : base(entity) { }
        protected BayElement(BayElement<T> other) : base(other) { }

        #endregion

        #region Public Properties

        // Models
        public Bay ParentBay { get; set; }
        /// <summary>
        /// Requires ParentBay to be set, because it is dereferenced without a null check.
        /// </summary>
        public Structure ParentStructure => ParentBay.ParentStructure;
        public RelatedItemType ElementType { get; set; }
        /// <summary>
        /// Falls back to the global system type only when no parent bay is assigned.
        /// </summary>
        public SystemTypes SystemType => ParentBay?.SystemType ?? SettingsManager.SystemType;

        // Entities
        public T Entity 
        {
            get { return base.Entity; }
            set { base.Entity = value; }
        }

        public virtual bool? Active
        {
            get => GetValue<bool?>();
            set => SetValue(value);
        }
        public string GroupTag
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public HideFlags? Visibility
        {
            get => GetValue<HideFlags?>();
            set => SetValue(value);
        }

        public string WorkPhase
        {
            get => GetValue<string>();
            set => SetValue(value);
        }
        public string PlanShapeId
        {
            get => GetValue<string>();
            set => SetValue(value);
        }
        public string View3dEntityId
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public Transform Transform
        {
            get => GetValue<Transform>();
            set => SetChildValue(value);
        }
        public PartModList PartMods
        {
            get => GetValue<PartModList>();
            set => SetChildValue(value);
        }

        public ObservableCollection<MetricsQuantityType> ExcludedMetrics
        {
            get => GetValue<ObservableCollection<MetricsQuantityType>>();
            set => SetValue(value);
        }

        public LoadOptions LoadOptions
        {
            // When the element has no options of its own, reading yields the bay's options, so a
            // non-null result does not mean the element owns them.
            get => GetValue<LoadOptions>() ?? ParentBay?.LoadOptions;
            set => SetChildValue(value);
        }
        #endregion

        #region Public Properties: Transform Collections

        public virtual bool IsActive
        {
            // Resolution example: Active null with a bay whose Active is false gives false;
            // setting IsActive stores the element's own value, which then overrides the bay.
            get => Active ?? ParentBay?.Active ?? true;
            set => Active = value;
        }

        public bool Skip
        {
            // Setting Skip to false stores Active = true explicitly rather than clearing it back
            // to null.
            get => !IsActive;
            set => Active = !value;
        }
        /// <summary>
        /// Reads Vector3.Zero when there is no Transform, but the setter needs a non-null
        /// Transform.
        /// </summary>
        public Vector3 BasePoint { get => Transform?.Position ?? Vector3.Zero; set => Transform.Position = value; }
        /// <summary>
        /// The setter rebuilds BasePoint with a new Z and the same X and Y, so the change goes
        /// through the BasePoint setter.
        /// </summary>
        public virtual double BaseElevation { get => BasePoint.Z; set => BasePoint = BasePoint.SetZ(value); }
        public double NodeSpacing_v => NodeSpacing.Result(0);
        public virtual FxValue NodeSpacing => ParentBay?.NodeSpacing ?? SettingsManager.NodeSpacing;
        public virtual int NodesPerLevel => ParentBay?.NodesPerLevel ?? SettingsManager.NodesPerLevel;
        public FxValue DefaultLevelHeight => ParentBay?.LevelHeight ?? SettingsManager.LevelHeight;
        public virtual double RotationZ
        {
            get => Transform?.Rotation?.Z ?? 0.0;
            set => Transform.Rotation = Transform.GetRotation().SetZ(value);
        }
        public TransformLayout? ParentLayout { get => Transform?.Layout; set => Transform.Layout = value; }
        public LayoutCorners? ParentCorner { get => ParentLayout?.Corners; set => Transform.LayoutCorner = value; }
        public LayoutSides? ParentSide
        {
            // An explicit side wins; otherwise the side is taken as Item2 of the sides derived
            // from the layout corner.
            get => ParentLayout?.Sides ?? ParentLayout?.Corners?.GetLayoutSides().Item2;
            set => Transform.LayoutSide = value;
        }
        public virtual LayoutPosition? ParentPosition { get => Transform?.LayoutPosition; set => Transform.LayoutPosition = value; }
        public virtual LayoutPlacement? ParentPlacement { get => Transform?.LayoutPlacement; set => Transform.LayoutPlacement = value; }

        /// <summary>
        /// When Order is unset, EmptyValue is the starting vector, and only X is replaced; an
        /// existing Y and Z are kept.
        /// </summary>
        public double OrderX { get => Transform?.Order?.X ?? 0.0; set => Transform.Order = (Transform.Order ?? Vector3Ext.EmptyValue).SetX(value); }
        public double OrderY { get => Transform?.Order?.Y ?? 0.0; set => Transform.Order = (Transform.Order ?? Vector3Ext.EmptyValue).SetY(value); }
        #endregion

        #region Related Parts

        public List<Part> RelatedParts { get; set; }

        /// <summary>
        /// The first call filters parts whose RelatedItems reference this Id and caches the result,
        /// even when it is empty. Later calls return that cache and ignore the argument until
        /// ResetRelatedParts sets it back to null.
        /// </summary>
        public IEnumerable<Part> GetRelatedParts(IEnumerable<Part> parts) => RelatedParts ?? (RelatedParts = new List<Part>(parts.Where(x => x.RelatedItems.Any(b => b.id == Id))));

        public void ResetRelatedParts() => RelatedParts = null;

        #endregion

        #region Public Methods

        /// <summary>
        /// Example: a spacing that evaluates to 0.5 with numNodes 4 gives 2.0.
        /// </summary>
        public double GetNodeDistance(int numNodes) => NodeSpacing.Result(0) * numNodes;

        #endregion

        #region Public Virtual Methods

        /// <summary>
        /// Without a bay this falls back to ToString, or an empty string; with bay 3 it returns
        /// text ending in "@ Bay #3".
        /// </summary>
        public virtual string GetElementAddress() => ParentBay == null ? ToString() ?? "" : $"{this} @ Bay #{ParentBay.BayNo}";

        public bool ExcludedFromMetric(MetricsQuantityType metric)
        {
            // An own exclusion returns true at once; otherwise the bay decides, and with no bay
            // the answer is false. An element's list can add exclusions but cannot cancel the
            // bay's.
            if (ExcludedMetrics.IsNullOrEmpty() || !ExcludedMetrics.Contains(metric))
            {
                return ParentBay?.ExcludedFromMetric(metric) ?? false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// When GetPropertyValue yields null, a new LoadOptions is assigned, and the value of that
        /// assignment is returned.
        /// </summary>
        public LoadOptions GetLoadOptions() => this.GetPropertyValue(() => LoadOptions) ?? (LoadOptions = new LoadOptions());

        #endregion

        #region Public Protected Methods

        /// <summary>
        /// Returns null, not an empty sequence, when GroupTag is unset.
        /// </summary>
        protected IEnumerable<string> GetSubGroups(char separator = '|') => GroupTag?.Split(separator);

        /// <summary>
        /// Example: GroupTag "A" plus tag "B" becomes "A|B"; duplicates are not checked, and the
        /// new tag string is returned.
        /// </summary>
        protected string AddSubGroup(string tag, char separator = '|') =>
            GroupTag = GroupTag == null ? tag : GroupTag + separator + tag;

        protected IEnumerable<string> GetWorkPhases(char separator = '.') => WorkPhase?.Split(separator);

        /// <summary>
        /// Same scheme as AddSubGroup, but with '.' as the separator: "P1" plus "P2" becomes
        /// "P1.P2".
        /// </summary>
        protected string AddWorkPhase(string phaseTag, char separator = '.') =>
            WorkPhase = WorkPhase == null ? phaseTag : WorkPhase + separator + phaseTag;

        #endregion

        #region Ordering

        public virtual Vector2 GetXYOrder(double divisor = 1) => Vector2Ext.RoundBy(BasePoint.To2D(), divisor);

        public virtual double GetZOrder(double divisor = 1) => BaseElevation.RoundBy(divisor);

        /// <summary>
        /// Uses RoundBy with a fixed divisor of 10 on the base elevation.
        /// </summary>
        public double ZOrder => GetZOrder(10);

        #endregion

        #region Transform Methods

        /// <summary>
        /// Moves only the base point about the centre and then applies FixedRound; RotationZ is
        /// left unchanged.
        /// </summary>
        public virtual void Rotate(double radians, Vector3 centerPoint) => BasePoint = BasePoint.RotateZ(radians, centerPoint).FixedRound();
        public virtual void Translate(Vector3 offset) => BasePoint = BasePoint.Translate(offset);
        public void Translate(double dx, double dy, double dz = 0) => Translate(new Vector3(dx, dy, dz));

        #endregion

        #region Move Methods

        public virtual void MoveTo(Vector3 basePoint) => BasePoint = BasePoint.Translate(basePoint - BasePoint);
        /// <summary>
        /// The offset gets a zero Z, so only X and Y move and the elevation is kept.
        /// </summary>
        public virtual void MoveTo(Vector2 xyPoint) => BasePoint = BasePoint.Translate((xyPoint - BasePoint.To2D()).To3D(0));
        #endregion

        #region Mapping

        public override void MapFromEntity(T entity)
        {
            Id = entity.id;
            ParentId = entity.parentId;
            // Fields are copied only for entities derived from BayElementBase; for other entities
            // only the ids and the base mapping apply.
            if (entity is BayElementBase data)
            {
                // A missing transform leaves the current Transform in place instead of clearing
                // it.
                if (data.transform != null)
                    Transform = Transform.CreateFrom(data.transform);
                Active = data.active;
                Visibility = data.visibility;
                GroupTag = data.groupTag;
                WorkPhase = data.workPhase;
                PlanShapeId = data.planShapeId;
                View3dEntityId = data.view3dEntityId;
                // PartMods is cleared before it is refilled, so mapping twice does not duplicate
                // mods; this relies on PartMods being non-null.
                PartMods.Items.Clear();
                data.partMods?.ForEach(x => PartMods.AddItem(PartMod.CreateFrom(x)));
                ExcludedMetrics = data.excludedMetrics == null ? null : new ObservableCollection<MetricsQuantityType>(data.excludedMetrics);
            }
            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            // The base mapping runs first, so the id and the BayElementBase fields set afterwards
            // take precedence over anything it wrote.
            base.MapToEntity();
            Entity.id = Id;
            Entity.parentId = ParentId;
            if (Entity is BayElementBase data)
            {
                data.transform = GetProperty(() => Transform)?.MapAndGetEntity();
                data.active = Active;
                data.visibility = Visibility;
                data.groupTag = GroupTag;
                data.workPhase = WorkPhase;
                data.planShapeId = PlanShapeId;
                data.view3dEntityId = View3dEntityId;
                // An empty mod list is written as null rather than an empty list, so MapFromEntity
                // reads it back as no mods.
                data.partMods = PartMods.Items.IsNullOrEmpty() ? null : PartMods.GetEntityModels(true)?.ToList();
                data.excludedMetrics = ExcludedMetrics?.ToList();
            }
        }

        #endregion

        #region Protected Methods

        protected override void Initialize()
        {
            base.Initialize();
            // The default Transform and PartMods are assigned while the SuppressEvents scope is
            // active, and that scope is disposed right after.
            using (SuppressEvents())
            {
                Transform = new Transform();
                PartMods = new PartModList();
            }
        }

        #endregion
    }
}
