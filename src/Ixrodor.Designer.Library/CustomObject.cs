/*
 * Wraps a stored CustomObjectData record as an editable designer object: it copies every field in
 * with MapFromEntity and back out with MapToEntity. It also decides, from the record's objectType
 * flags, which specialised subclass to build when a record is loaded. Once loaded, an object links
 * to its parent and children through ParentId, ParentObject and ChildObjects. Objects already held
 * by the active model are reused, so each record maps to one instance. A RelatedItems list records
 * links to structures, bays, bay elements and other custom objects, and RelatedParts is a lazily
 * filled cache of parts that point back at this object.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using FluentValidation;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace Ixrodor.Designer.Library
{
/// <summary>
/// Base object for every custom object kind; the subclasses chosen in CreateFrom share its
/// persisted fields, its parent/child wiring and its related-item bookkeeping.
/// </summary>
public class CustomObject : DbEntityModel<CustomObject, CustomObjectData>, ICustomObject, IHasRelatedElements, IHasRelatedParts
    {
        public CustomObject() : base() { }
        protected CustomObject(CustomObjectData entity) : base(entity) { }
        protected CustomObject(CustomObject other) : base(other) { }

        /// <summary>
        /// Builds the default sub-objects inside a SuppressEvents scope. MapFromEntity and the
        /// PartModString setter call Clear on these collections without null checks, so they depend
        /// on them being created here.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            using (this.SuppressEvents())
            {
                Validator = new CustomObjectValidator();
                Transform = new Transform();
                CustomOptions = new CustomObjectOptions();
                PartMods = new PartModList();
                RelatedItems = new ObservableCollection<RelatedItem>();
                ChildObjects = new CustomObjectCollection();
            }
        }

        // as Bay and Structure: a fetched object is made as its own type (WallObject, TankObject...)
        public static new CustomObject Fetch(System.Linq.Expressions.Expression<Func<CustomObjectData, bool>> criteria)
        {
            // The record is turned into its concrete subclass by CreateFrom, and the result is
            // then passed to MarkClean(false) before it is returned.
            return CreateFrom(FetchEntity(criteria)).Do(x => x.MarkClean(false));
        }

        public static new CustomObject Fetch(ObjectId id)
        {
            return Fetch(x => x.id == id);
        }

        /// <summary>
        /// Returns null for a null record. A null objectType is read as the enum's default value.
        /// Subclasses are only considered when the BuildingObject flag is set; any other record
        /// becomes a plain CustomObject.
        /// </summary>
        public static CustomObject CreateFrom(CustomObjectData entity)
        {
            if (entity == null) { return (null); }
            var flag = entity.objectType.GetValueOrDefault();
            if (flag.HasFlag(CustomObjectTypes.BuildingObject))
            {
                // BuildingGroup is tested before every other flag, so a record that also carries,
                // for example, TankObject still becomes a BuildingGroup.
                if (flag.HasFlag(CustomObjectTypes.BuildingGroup))
                {
                    return BuildingGroup.CreateFrom(entity);
                }
                if (flag.HasFlag(CustomObjectTypes.WallObject) || flag.HasFlag(CustomObjectTypes.CurvedWallObject))
                {
                    // CurvedWallObject wins over WallObject. Flags WallObject|CurvedWallObject
                    // give a CurvedWallObject; WallObject alone gives a WallObject.
                    if (flag.HasFlag(CustomObjectTypes.CurvedWallObject))
                    {
                        return CurvedWallObject.CreateFrom(entity);
                    }
                    return WallObject.CreateFrom(entity);
                }
                if (flag.HasFlag(CustomObjectTypes.PipeObject))
                {
                    // Only PipeObject is built with its constructor here; the other kinds go
                    // through their own CreateFrom.
                    return new PipeObject(entity);
                }
                if (flag.HasFlag(CustomObjectTypes.TankObject))
                {
                    return TankObject.CreateFrom(entity);
                }
                if (flag.HasFlag(CustomObjectTypes.SphereObject))
                {
                    return SphereObject.CreateFrom(entity);
                }
                if (flag.HasFlag(CustomObjectTypes.DomeObject))
                {
                    return DomeObject.CreateFrom(entity);
                }
                if (flag.HasFlag(CustomObjectTypes.ConeObject))
                {
                    return ConeObject.CreateFrom(entity);
                }
                if (flag.HasFlag(CustomObjectTypes.SlabObject))
                {
                    return SlabObject.CreateFrom(entity);
                }
                if (flag.HasFlag(CustomObjectTypes.BoilerObject))
                {
                    return BoilerObject.CreateFrom(entity);
                }
                if (flag.HasFlag(CustomObjectTypes.BeamObject))
                {
                    return BeamObject.CreateFrom(entity);
                }
                // A BuildingObject whose flags match none of the specific kinds above falls back
                // to the generic building object.
                return BuildingObject.CreateFrom(entity);
            }
            return new CustomObject(entity);
        }

        /// <summary>
        /// Picks the factory from the requested type T instead of the record's flags. The match is
        /// on the exact type only. If T is a CustomObject subclass not listed below, the final
        /// line's `as T` yields null.
        /// </summary>
        public static T CreateFrom<T>(CustomObjectData entity) where T:CustomObject
        {
            var type = typeof(T);
            // typeof(T) is never null, so this block always runs.
            if (type != null)
            {
                if (type == typeof(WallObject))
                {
                    return WallObject.CreateFrom(entity)as T;
                }
                if (type == typeof(TankObject))
                {
                    return TankObject.CreateFrom(entity) as T;
                }
                if (type == typeof(SphereObject))
                {
                    return SphereObject.CreateFrom(entity) as T;
                }
                if (type == typeof(CurvedWallObject))
                {
                    return CurvedWallObject.CreateFrom(entity) as T;
                }
                if (type == typeof(PipeObject))
                {
                    return PipeObject.CreateFrom(entity) as T;
                }
                if (type == typeof(BoilerObject))
                {
                    return BoilerObject.CreateFrom(entity) as T;
                }
                if (type == typeof(DomeObject))
                {
                    return DomeObject.CreateFrom(entity) as T;
                }
                if (type == typeof(ConeObject))
                {
                    return ConeObject.CreateFrom(entity) as T;
                }
                if (type == typeof(SlabObject))
                {
                    return SlabObject.CreateFrom(entity) as T;
                }
                if (type == typeof(BeamObject))
                {
                    return BeamObject.CreateFrom(entity) as T;
                }
                if (type == typeof(BuildingGroup))
                {
                    return BuildingGroup.CreateFrom(entity) as T;
                }
                if (type == typeof(BuildingObject))
                {
                    return BuildingObject.CreateFrom(entity) as T;
                }
            }
            return new CustomObject(entity) as T;
        }

        /// <summary>
        /// Not stored on the object: every read goes to the active document of the default context
        /// manager.
        /// </summary>
        public ConceptModel ConceptModel { get => DbContextManager.Default.ActiveDocument.ConceptModel; }
        /// <summary>
        /// In-memory link only; the persisted link is ParentId, and SetParentObject keeps the two
        /// in step.
        /// </summary>
        public CustomObject  ParentObject { get; set; }
        public CustomObjectCollection  ChildObjects { get => GetValue<CustomObjectCollection>(); set => SetChildValue(value); }
        /// <summary>
        /// Cache filled by GetRelatedParts; null means it has not been computed yet, or it has been
        /// reset.
        /// </summary>
        public List<Part> RelatedParts { get; set; }     

        /// <summary>
        /// Computes the list only on the first call, keeping parts whose RelatedItems contain this
        /// object's Id. Later calls return the cached list and ignore their argument. For example,
        /// calling it first with parts {P1,P2}, where only P1 refers to this object, caches [P1]. A
        /// second call with {P3} still returns [P1] until ResetRelatedParts runs.
        /// </summary>
        public IEnumerable<Part> GetRelatedParts(IEnumerable<Part> parts)
        {
            if (RelatedParts == null)
            {
                RelatedParts = new List<Part>(parts.Where(x => x.RelatedItems.Any(b => b.id == this.Id)));
            }
            return (RelatedParts);
        }

        public void ResetRelatedParts()
        {
            RelatedParts = null;
        }

        #region [ Database Properties ]

        /// <summary>
        /// A value missing from storage reads as true. MapFromEntity only overwrites it when the
        /// record has a value, and MapToEntity always writes one.
        /// </summary>
        public bool Active { get => GetValue<bool?>() ?? true; set => SetValue<bool>(value); }
        public string GroupTag { get => GetValue<string>(); set => SetValue<string>(value); }
        public ObjectId ModelId { get => GetValue<ObjectId>(); set => SetValue(value); }
        public ObjectId MaterialId { get => GetValue<ObjectId>(); set => SetValue(value); }
        public HideFlags? Visibility { get => GetValue<HideFlags?>(); set => SetValue<HideFlags?>(value); }
        public string WorkPhase { get => GetValue<string>(); set => SetValue<string>(value); }
        public string PlanShapeId { get => GetValue<string>(); set => SetValue<string>(value); }
        public int? Number { get => GetValue<int?>(); set => SetValue<int?>(value); }
        public string View3dEntityId { get => GetValue<string>(); set => SetValue<string>(value); }
        public Transform Transform { get => GetValue<Transform>(); set => SetChildValue(value); }
        public PartModList PartMods { get => GetValue<PartModList>(); set => SetChildValue(value); }        
        public ObservableCollection<RelatedItem> RelatedItems { get => GetValue<ObservableCollection<RelatedItem>>(); set => SetValue(value); }
        public SystemTypes? SystemType { get => GetValue<SystemTypes?>(); set => SetValue<SystemTypes?>(value); }
        public Color? Color3d { get => GetValue<Color?>(); set => SetValue<Color?>(value); }
        public string LayerName { get => GetValue<string>(); set => SetValue<string>(value); }
        public string BlockName { get => GetValue<string>(); set => SetValue<string>(value); }
        public CustomObjectTypes? ObjectType { get => GetValue<CustomObjectTypes?>(); set => SetValue<CustomObjectTypes?>(value); }
        public CrossSectionType? SectionType { get => GetValue<CrossSectionType?>(); set => SetValue<CrossSectionType?>(value); }
        public CustomObjectOptions  CustomOptions { get => GetValue<CustomObjectOptions>(); set => SetChildValue(value); }
        #endregion

        #region [ Custom Properties ]

        /// <summary>
        /// The getter tolerates a null Transform and returns Vector3.Zero, but the setter writes
        /// through Transform directly.
        /// </summary>
        public Vector3 BasePoint { get => Transform?.Position ?? Vector3.Zero; set { Transform.Position = value; } }
        /// <summary>
        /// Reads Z as 0 when there is no rotation. The setter takes the current rotation from
        /// GetRotation and replaces only its Z component.
        /// </summary>
        public double RotationZ { get => Transform?.Rotation?.Z??0; set { Transform.Rotation = Transform.GetRotation().SetZ(value); } }
        public TransformLayout? ParentLayout { get => Transform?.Layout; set => Transform.Layout = value; }
        public LayoutCorners? ParentCorner
        {
            get => ParentLayout?.Corners;
            set
            {
                // Builds a new layout from the current one with just the corners changed, assigns
                // it back through ParentLayout, and then raises a notification under the nested
                // path.
                ParentLayout=ParentLayout.WithCorners(value);
                RaisePropertiesChanged("ParentLayout.Corners");
            }
        }
        public LayoutSides? ParentSide
        {
            get => ParentLayout?.Sides;

            set
            {
                // Same pattern as ParentCorner, but for the sides component of the layout.
                ParentLayout = ParentLayout.WithSides(value);
                RaisePropertiesChanged("ParentLayout.Sides");
            }
        }
        public bool ShowInAssembly 
        { 
            // With no Visibility value the object is shown in the assembly view; otherwise it is
            // shown unless HiddenAssemblyView is set.
            get => !Visibility.HasValue ? true : !Visibility.HasFlag(HideFlags.HiddenAssemblyView); 
            set
            {
                // Hiding adds the flag and keeps the other flags. For example, Visibility =
                // HideInConceptual becomes HideInConceptual|HiddenAssemblyView. A null Visibility
                // becomes HiddenAssemblyView alone.
                if (value == false)
                {
                    if(Visibility == null) { Visibility = HideFlags.HiddenAssemblyView; }
                    else
                    {
                        Visibility=Visibility.AddFlag(HideFlags.HiddenAssemblyView);
                    }                    
                }
                else
                {
                    // Showing removes only HiddenAssemblyView. A null Visibility stays null, and
                    // that already reads as shown.
                    if (Visibility!=null && Visibility.HasFlag(HideFlags.HiddenAssemblyView))
                    {
                        Visibility=Visibility.RemoveFlag(HideFlags.HiddenAssemblyView);
                    }
                }
            } 
        }

        public bool? Show3dView 
        { 

            // Three-state read: null when Visibility has no value, otherwise true unless
            // HideInConceptual is set.
            get => Visibility.HasValue ? !Visibility.HasFlag(HideFlags.HideInConceptual) :(bool?)null;

            set
            {
                if (value.HasValue == false)
                {
                    if (Visibility!=null)
                    {
                        Visibility=Visibility.AddFlag(HideFlags.HideInConceptual);
                    }
                }
                else
                {
                    if (Visibility != null)
                    {
                        // With an existing value, true clears HideInConceptual and false sets it;
                        // the other flags are kept.
                        Visibility = value.Value? Visibility.RemoveFlag(HideFlags.HideInConceptual): Visibility.AddFlag(HideFlags.HideInConceptual);
                    }else
                    {
                        // With no existing value, true stores None and false stores
                        // HideInConceptual. Either way the getter stops returning null afterwards.
                        Visibility =value.Value? HideFlags.None: HideFlags.HideInConceptual;
                    }                    
                }
            }
        }

        /// <summary>
        /// The getter joins the mods with ';'. The setter always empties the list first, so
        /// assigning null or an empty string leaves PartMods empty.
        /// </summary>
        public string PartModString { get => PartMods?.ToCSV(";"); set
            {
                PartMods.Clear();
                if(value.IsNullOrEmpty() == false)
                {
                  PartMods.AddItems(PartModList.GetPartModsFromCSV(value,';'));
                }
            }

        } 

        public bool IsBuildingGroup { get => ObjectType.HasFlag(CustomObjectTypes.BuildingGroup); }
        public bool IsBuildingObject { get => ObjectType.HasFlag(CustomObjectTypes.BuildingObject); }
        #endregion

        #region [ EntityModel Overrides ]

        /// <summary>
        /// Refills the existing collection instances in place rather than replacing them, so
        /// anything holding CustomOptions, RelatedItems or PartMods keeps the same objects.
        /// Transform, by contrast, is replaced by a new instance. The base mapping runs last, after
        /// every field here is set.
        /// </summary>
        public override void MapFromEntity(CustomObjectData entity)
        {
            Id = entity.id;
            ModelId = entity.modelId;
            MaterialId = entity.materialId;
            ParentId = entity.parentId;
            PlanShapeId = entity.planShapeId;
            Number = entity.number;
            View3dEntityId = entity.view3dEntityId;
            if (entity.active.HasValue) Active = entity.active.Value;
            Visibility = entity.visibility;
            GroupTag = entity.groupTag;
            WorkPhase = entity.workPhase;
            LayerName = entity.layerName;
            BlockName = entity.blockName;
            ObjectType = entity.objectType;
            SectionType = entity.sectionType;
            // Colour is stored as a packed ARGB integer; MapToEntity writes it back with ToArgb.
            Color3d = entity.color.HasValue ? Color.FromArgb(entity.color.Value) :(Color?)null;
            CustomOptions.Items.Clear();
            if (entity.customOptions.IsNullOrEmpty() == false)
            {
                foreach (var item in entity.customOptions) { CustomOptions.Items.Add(CustomProperty.CreateFrom(item)); }                
            }
            RelatedItems.Clear();
            if (entity.relatedItems != null)
            {
                foreach (var item in entity.relatedItems)
                {
                    RelatedItems.Add(item);
                }
            }
            PartMods.Items.Clear();
            if (entity.partMods.IsNullOrEmpty() == false)
            {
                foreach (var item in entity.partMods)
                {
                    PartMods.AddItem(PartMod.CreateFrom(item));
                }

            }
            Transform = Transform.CreateFrom(entity.transform);
            base.MapFromEntity(entity);
        }

        /// <summary>
        /// Runs the base mapping first, then writes every field. Empty option and mod lists are
        /// stored as null rather than as empty lists.
        /// </summary>
        public override void MapToEntity()
        {
            base.MapToEntity();
            // An object saved without an Id gets a new one. The Id is written to both this object
            // and the record, so later saves reuse it.
            Entity.id = Id ??= ObjectId.NewObjectId();
            Entity.parentId = ParentId;
            // When no model is set, the record is tagged with the active concept model's Id. The
            // object's own ModelId stays unchanged.
            Entity.modelId = ModelId ?? ConceptModel?.Id;
            Entity.materialId = MaterialId;
            Entity.planShapeId = PlanShapeId;
            Entity.number = Number;
            Entity.view3dEntityId = View3dEntityId;
            Entity.active = Active;
            Entity.visibility = Visibility;
            Entity.groupTag = GroupTag;
            Entity.workPhase = WorkPhase;
            Entity.layerName= LayerName;
            Entity.blockName= BlockName;
            Entity.objectType = ObjectType;
            Entity.sectionType = SectionType;
            // RelatedItems is copied into a new list, so later edits to the collection do not
            // reach the record until the next MapToEntity.
            Entity.relatedItems = RelatedItems?.ToList();
            Entity.color=Color3d?.ToArgb();
            if (PartMods.Items.IsNullOrEmpty())
            {
                Entity.partMods = null;
            }
            else
            {
                Entity.partMods = PartMods.GetEntityModels(true)?.ToList();
            }
            Entity.transform = GetProperty(() => Transform)?.MapAndGetEntity();
            if (CustomOptions.Items.IsNullOrEmpty())
            {
                Entity.customOptions = null;
            }
            else
            {
                Entity.customOptions = new CustomPropertyDataList();
                foreach (var item in CustomOptions.GetEntityModels(true))
                {
                    Entity.customOptions.Add(item);
                }
            }
        }

        #endregion

        #region [ Model Methods ]

        /// <summary>
        /// Links both ways. The parent gets an Id if it has none, so ParentId can point at it
        /// before it is saved. This object's ParentId is set to that Id, and this object is added
        /// once to the parent's ChildObjects. Passing null clears ParentObject only; ParentId and
        /// the old parent's ChildObjects are left as they are.
        /// </summary>
        public void SetParentObject(CustomObject parentObject)
        {
            ParentObject = parentObject;
            if (parentObject != null) 
            {
                if (parentObject.Id == null)
                {
                    parentObject.Id = ObjectId.NewObjectId();
                }
            }
            if (parentObject?.Id != null)
            {
                if (ParentId == null || ParentId!=parentObject.Id)
                {
                    ParentId = parentObject?.Id;
                }
            }            
            if (parentObject != null && parentObject.ChildObjects.Items.Contains(this) == false)
            {
                parentObject.ChildObjects.Items.Add(this);
            }
        }

        /// <summary>
        /// Builds the concrete subclass, attaches its direct children, and then resolves its
        /// parent. A missing or disposed repository is replaced by one from the default context
        /// manager.
        /// </summary>
        public static CustomObject LoadCustomObject(CustomObjectData entity, DbRepository db = null)
        {
            var customObject = CustomObject.CreateFrom(entity);
            if (db == null || db.IsDisposed)
            {
                db = DbContextManager.Default.GetRepository();
            }
            customObject.LoadChildObjects(db);
            customObject.LoadParents();
            return (customObject);
        }

        /// <summary>
        /// Finds stored records whose parentId equals this Id. Each child already held by the
        /// active model is reused rather than built again, so one record never gets two live
        /// instances. New children are registered with the active model before being linked. Only
        /// direct children are loaded; their own children are not.
        /// </summary>
        public void LoadChildObjects(DbRepository db = null)
        {
            if (db == null || db.IsDisposed)
            {
                db = DbContextManager.Default.GetRepository();
            }
            var childentities = db.CustomObjects.Where(x => x.parentId == this.Id).ToList();
            foreach (var item in childentities)
            {
                var child = DbContextManager.Default.ActiveModel.FindLocalCustomObject(item.id);
                if (child == null)
                {
                    child = CustomObject.CreateFrom(item);
                    DbContextManager.Default.ActiveModel.CustomObjects.AddItem(child);
                }
                child.SetParentObject(this);
            }
        }

        public void LoadParents()
        {
            // Does nothing if a parent is already linked or if there is no ParentId. The lookup
            // goes through the concept model, which may load the parent from storage.
            if (ParentObject == null && ParentId != null)
            {
                var parent = ConceptModel.GetOrLoadCustomObject(ParentId);
                if (parent != null)
                {
                    SetParentObject(parent);
                }
            }
        }

        /// <summary>
        /// Filters by element type, then by the optional predicate; a null predicate keeps every
        /// match. The query is deferred, so it reads RelatedItems when it is enumerated, and
        /// changing the collection during enumeration throws.
        /// </summary>
        public IEnumerable<RelatedItem> GetRelatedCustomObjects(Func<RelatedItem, bool> predicate = null)
        {
            return (RelatedItems.Where(x => x.elementType == RelatedItemType.CustomObject).Where(predicate ?? (x => true)));
        }

        public IEnumerable<RelatedItem> GetRelatedStructures(Func<RelatedItem, bool> predicate = null)
        {
            return (RelatedItems.Where(x => x.elementType == RelatedItemType.Structure).Where(predicate ?? (x => true)));
        }

        public IEnumerable<RelatedItem> GetRelatedElements(RelatedItemType elementType, Func<RelatedItem, bool> predicate = null)
        {
            return (RelatedItems.Where(x => x.elementType == elementType).Where(predicate ?? (x => true)));
        }

        public void AddRelatedStructure(Structure structure, TransformLayout alignment)
        {
            // Duplicates are detected by Id alone, whatever the element type, so an Id already
            // present under another type is not added again.
            if (RelatedItems.Any(x => x.id == structure.Id))
            {
                return;
            }
            RelatedItems.Add(new RelatedItem
            {
                id = structure.Id,
                layout = alignment,
                elementType = RelatedItemType.Structure,
                className = structure.GetType().Name
            });
        }

        public void AddRelatedCustomObject(CustomObject customObj, TransformLayout alignment)
        {
            if (RelatedItems.Any(x => x.id == customObj.Id))
            {
                return;
            }
            RelatedItems.Add(new RelatedItem
            {
                id = customObj.Id,
                layout = alignment,
                elementType = RelatedItemType.CustomObject,
                className = customObj.GetType().Name
            });
        }

        public void AddRelatedBay(Bay bay, TransformLayout alignment)
        {
            if (RelatedItems.Any(x => x.id == bay.Id))
            {
                return;
            }
            // For a bay, both bayId and id hold the bay's Id.
            RelatedItems.Add(new RelatedItem
            {
                bayId = bay.Id,
                id = bay.Id,
                layout = alignment,
                elementType = RelatedItemType.Bay,
                className = bay.GetType().Name
            });
        }

        /// <summary>
        /// Unlike the other Add methods, this takes no alignment argument. The layout comes from
        /// the element's own ParentLayout, and bayId comes from its parent bay, if any.
        /// </summary>
        public void AddRelatedElement<T>(T element) where T : IBayElementModel
        {
            if (RelatedItems.Any(x => x.id == element.Id))
            {
                return;
            }
            RelatedItems.Add(new RelatedItem()
            {
                bayId = element?.ParentBay?.Id,
                id = element.Id,
                layout = element.ParentLayout,
                elementType = element.ElementType,
                className = element.GetType().Name
            });
        }

        /// <summary>
        /// Returns false when the item is not in the list. Matching uses the collection's equality
        /// comparison for RelatedItem.
        /// </summary>
        public bool RemoveRelatedElement(RelatedItem item)
        {
            return RelatedItems.Remove(item);
        }

        #endregion


        /// <summary>
        /// Requires ObjectType to be set. CreateFrom reads that value to choose the subclass when
        /// the record is loaded again.
        /// </summary>
        protected class CustomObjectValidator : AbstractValidator<CustomObject>
        {
            public CustomObjectValidator()
            {
                RuleFor(x => x.ObjectType).NotNull();
            }
        }
    }
}
