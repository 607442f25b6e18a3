/*
 * Holds one concept model: its bays, structures, custom objects, part modifications, transform and
 * system options, persisted as a ConceptModelData entity. Child objects are read from
 * DbContextManager.Default's repository into the local collections, kept unique by Id, and the
 * GetOrLoad methods check those collections before fetching from the database. Option getters read
 * the model's own SystemOptions and fall back to SettingsManager defaults. Option setters go
 * through GetSystemOptions, so a write creates options owned by this model. Save writes and then
 * empties the child collections, so they must be loaded again before further use.
 */
namespace Ixrodor.Designer.Library {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Linq.Expressions;
	using Ixrodor.Designer.Core;
	using Ixrodor.Designer.Data;
	using Ixrodor.Designer.Math3D;
	using Ixrodor.Exchange.Core;
	using LiteDB;

	public class ConceptModel : DbEntityModel<ConceptModel, ConceptModelData>, IConceptModelItem, IHasRelatedParts {
		/// <summary>
		/// Scratch list shared by GetBayGroups and the private GetAdjoiningBays walk; it serves as
		/// both the walk's result and its visited set, and holds the last walk's bays until the
		/// next walk resets it.
		/// </summary>
		List<Bay> adjoiningBays = new List<Bay>();

		public ConceptModel() { }

		protected ConceptModel(ConceptModelData entity) : base(entity) { }

		protected ConceptModel(ConceptModel other) : base(other) { }

		/// <summary>
		/// Creates empty child collections so that the collection methods below can use Bays,
		/// Structures, CustomObjects and PartMods without null checks; the assignments run inside a
		/// SuppressEvents scope that is disposed at the end of the block.
		/// </summary>
		protected override void Initialize() {
			base.Initialize();
			using (SuppressEvents()) {
				Bays = new BayCollection();
				Structures = new StructureCollection();
				CustomObjects = new CustomObjectCollection();
				PartMods = new PartModList();
			}
		}

		/// <summary>
		/// Gives null when the parent model does not implement IConceptModelItem.
		/// </summary>
		IConceptModelItem IConceptModelItem.ParentModel {
			get => ParentModel as IConceptModelItem;
			set => ParentModel = value;
		}

		#region ChildModel

		public StructureCollection Structures { get => GetValue<StructureCollection>();
			set => SetChildValue(value);
		}

		public BayCollection Bays { get => GetValue<BayCollection>();
			set => SetChildValue(value);
		}

		public CustomObjectCollection CustomObjects { get => GetValue<CustomObjectCollection>();
			set => SetChildValue(value);
		}
		#endregion

		public List<Part> RelatedParts { get; set; }

		/// <summary>
		/// Caches on first call: it keeps the parts whose RelatedItems name this model's Id as
		/// either bayId or id. Later calls return the cached list and ignore the parts argument
		/// until ResetRelatedParts clears it.
		/// </summary>
		public IEnumerable<Part> GetRelatedParts(IEnumerable<Part> parts) {
			if (RelatedParts == null) {
				RelatedParts = new List<Part>(parts.Where(x => x.RelatedItems.Any(b => b.bayId == Id || b.id == Id)));
			}
			return RelatedParts;
		}

		public void ResetRelatedParts() {
			RelatedParts = null;
		}

		#region Proprties
		public ConceptModelData Entity {
			get => base.Entity;
			set => base.Entity = value;
		}

		/// <summary>
		/// An unset stored value reads as true.
		/// </summary>
		public bool Active {
			get => GetValue<bool?>() ?? true;
			set => SetValue(value);
		}

		public string GroupTag { get => GetValue<string>();
			set => SetValue(value);
		}
		public HideFlags? Visibility { get => GetValue<HideFlags?>();
			set => SetValue(value);
		}

		public double? WorkPhase { get => GetValue<double?>();
			set => SetValue(value);
		}

		public Guid? PlanShapeId { get => GetValue<Guid?>();
			set => SetValue(value);
		}
		public Guid? View3dEntityId { get => GetValue<Guid?>();
			set => SetValue(value);
		}

		#region Transform (Child Item
		public Transform Transform { get => GetValue<Transform>();
			set => SetChildValue(value);
		}
		#endregion

		public PartModList PartMods { get => GetValue<PartModList>();
			set => SetChildValue(value);
		}

		public ObservableCollection<MetricsQuantityType> ExcludedMetrics { get => GetValue<ObservableCollection<MetricsQuantityType>>();
			set => SetValue(value);
		}

		#region SystemOptions (Child Item)
		/// <summary>
		/// When the model stores no options, the getter returns the shared
		/// SettingsManager.SystemOptions. GetSystemOptions and MapToEntity use GetProperty instead,
		/// to see what is actually stored.
		/// </summary>
		public SystemOptions SystemOptions { get => GetValue<SystemOptions>() ?? SettingsManager.SystemOptions;
			set => SetChildValue(value);
		}
		#endregion
		#endregion

		#region IConceptModelItem properties
		/// <summary>
		/// Reads Vector3.Zero when there is no Transform; the setter creates a Transform on first
		/// write.
		/// </summary>
		public Vector3 BasePoint {
			get => Transform?.Position ?? Vector3.Zero;
			set => (Transform ??= new Transform()).Position = value;
		}
		/// <summary>
		/// The setter replaces only the Z component of the current rotation and keeps the other
		/// axes.
		/// </summary>
		public double RotationZ {
			get => Transform?.Rotation?.Z ?? 0.0;
			set => (Transform ??= new Transform()).Rotation = Transform.GetRotation().SetZ(value);
		}
		public TransformLayout? ParentLayout {
			get => Transform?.Layout;
			set => (Transform ??= new Transform()).Layout = value;
		}
		/// <summary>
		/// The setter rebuilds the layout with the new corners and also raises a change for the
		/// nested path ParentLayout.Corners.
		/// </summary>
		public LayoutCorners? ParentCorner {
			get => ParentLayout?.Corners;
			set {
				ParentLayout = ParentLayout.WithCorners(value);
				RaisePropertiesChanged("ParentLayout.Corners");
			}
		}
		public LayoutSides? ParentSide {
			get => ParentLayout?.Sides;
			set {
				ParentLayout = ParentLayout.WithSides(value);
				RaisePropertiesChanged("ParentLayout.Sides");
			}
		}
		/// <summary>
		/// Getters fall back to SettingsManager when no options are available. Setters call
		/// GetSystemOptions, which creates options owned by this model first, so a write never
		/// targets the shared default object returned by the SystemOptions getter.
		/// </summary>
		public SystemTypes SystemType {
			get => SystemOptions?.SystemType ?? SettingsManager.SystemType;
			set => GetSystemOptions().SystemType = value;
		}
		public string Manufacturer {
			get => SystemOptions?.Manufacturer ?? SettingsManager.Manufacturer;
			set => GetSystemOptions().Manufacturer = value;
		}

		public SystemManufacturer System => new SystemManufacturer(SystemType, Manufacturer);

		/// <summary>
		/// These grouped option getters have no default and return null when SystemOptions or the
		/// sub-option is missing.
		/// </summary>
		public BracingOptions BracingOptions {
			get => SystemOptions?.BracingOptions;
			set => GetSystemOptions().BracingOptions = value;
		}
		public PlanBraceOptions PlanBraceOptions {
			get => SystemOptions?.PlanBraceOptions;
			set => GetSystemOptions().PlanBraceOptions = value;
		}
		public VerticalOptions VerticalOptions {
			get => SystemOptions?.VerticalOptions;
			set => GetSystemOptions().VerticalOptions = value;
		}
		public SideOptions SideOptions {
			get => SystemOptions?.SideOptions;
			set => GetSystemOptions().SideOptions = value;
		}
		public DeckingOptions DeckingOptions {
			get => SystemOptions?.DeckingOptions;
			set => GetSystemOptions().DeckingOptions = value;
		}
		public LoadOptions LoadOptions {
			get => SystemOptions?.LoadOptions;
			set => GetSystemOptions().LoadOptions = value;
		}
		public LadderOptions LadderOptions {
			get => SystemOptions?.LadderOptions;
			set => GetSystemOptions().LadderOptions = value;
		}
		public StairOptions StairOptions {
			get => SystemOptions?.StairOptions;
			set => GetSystemOptions().StairOptions = value;
		}
		public FallProtectionOptions FallProtectionOptions {
			get => SystemOptions?.FallProtectionOptions;
			set => GetSystemOptions().FallProtectionOptions = value;
		}
		public TieOptions TieOptions {
			get => SystemOptions?.TieOptions;
			set => GetSystemOptions().TieOptions = value;
		}
		public BayLayoutOptions LayoutOptions {
			get => SystemOptions?.BayLayoutOptions;
			set => GetSystemOptions().BayLayoutOptions = value;
		}
		public DeckAccessOptions DeckAccessOptions {
			get => SystemOptions?.DeckAccessOptions;
			set => GetSystemOptions().DeckAccessOptions = value;
		}
		public HorizontalOptions BracketOptions {
			get => SystemOptions?.BracketOptions;
			set => GetSystemOptions().BracketOptions = value;
		}
		public PlankType PlankType {
			get => DeckingOptions?.PlankType ?? SettingsManager.PlankType;
			set => GetDeckingOptions().PlankType = value;
		}
		public GuardrailType GuardrailType {
			get => SideOptions?.GuardrailType ?? SettingsManager.GuardrailType;
			set => GetSideOptions().GetFallProtectionOptions().GuardrailType = value;
		}
		/// <summary>
		/// Falls back in this order: the fall-protection guardrail material, then the side options'
		/// ledger type, then SettingsManager.RunnerType.
		/// </summary>
		public HorizontalTypes GuardrailMaterial {
			get => SideOptions?.FallProtectionOptions?.GuardrailMaterial ?? (SideOptions?.LedgerType ?? SettingsManager.RunnerType);
			set => GetSideOptions().GetFallProtectionOptions().GuardrailMaterial = value;
		}
		public int NumGuardrails {
			get => SideOptions?.NumGuardrails ?? SettingsManager.NumGuardrails;
			set => GetSideOptions().GetFallProtectionOptions().NumGuardrails = value;
		}
		#endregion

		/// <summary>
		/// Child collections are saved before the model itself and then cleared, so after Save the
		/// Bays, Structures and CustomObjects collections are empty until LoadAllObjects or a
		/// LoadAll method runs again.
		/// </summary>
		public override void Save() {
			Bays.Save();
			Structures.Save();
			CustomObjects.Save();
			ClearAllObjects();
			base.Save();
		}

		/// <summary>
		/// Active and ExcludedMetrics are applied only when the entity has values, so otherwise the
		/// current values stay. PartMods is always cleared and rebuilt from the entity.
		/// </summary>
		public override void MapFromEntity(ConceptModelData entity) {
			Id = entity.id;
			if (entity.active != null) Active = entity.active.Value;
			Visibility = entity.visibility;
			GroupTag = entity.groupTag;
			if (!entity.excludedMetrics.IsNullOrEmpty())
				ExcludedMetrics = new ObservableCollection<MetricsQuantityType>(entity.excludedMetrics);
			
			PartMods.Items.Clear();
			if (!entity.partMods.IsNullOrEmpty()) {
				foreach(var data in entity.partMods) {
					PartMods.AddItem(PartMod.CreateFrom(data));
				}
			}
			Transform = Transform.CreateFrom(entity.transform);

			// Stored options are first parented to the database context's SystemOptions. The
			// SetChildParentOptions call below then also calls SetParentOptions on them with
			// SettingsManager.SystemOptions.
			if (entity.systemOptions != null) {
				SystemOptions = SystemOptions.CreateFrom(entity.systemOptions);
				SystemOptions.ParentOptions = DbContextManager.Default.SystemOptions;
				SystemOptions.SetChildParentOptions();
			}

			SetChildParentOptions();
			// The base mapping runs last, after every property of this model has been set.
			base.MapFromEntity(entity);
		}

		public override void MapToEntity() {
			base.MapToEntity();
			// An unsaved model gets a new ObjectId here, written back to Id so that the model and
			// its entity share it.
			Entity.id = Id ?? (Id = ObjectId.NewObjectId());
			// Values are read through GetProperty, the same call GetSystemOptions uses to test
			// whether options are stored, rather than through the getters with their fallbacks.
			Entity.active = GetProperty(() => Active);
			Entity.visibility = GetProperty(() => Visibility);
			Entity.groupTag = GetProperty(() => GroupTag);
			Entity.excludedMetrics = GetProperty(() => ExcludedMetrics)?.ToList();
			// An empty PartMods list is stored as null, not as an empty list.
			Entity.partMods = PartMods.Items.IsNullOrEmpty() ? null : PartMods.GetEntityModels(true)?.ToList();
			Entity.transform = GetProperty(() => Transform)?.MapAndGetEntity();
			Entity.systemOptions = GetProperty(() => SystemOptions)?.MapAndGetEntity();
		}

		#region Options Measthods
		/// <summary>
		/// Creates model-owned options on first need, parented to the SettingsManager defaults.
		/// Later calls return the same stored instance.
		/// </summary>
		public SystemOptions GetSystemOptions() {
			if (GetProperty(() => SystemOptions) == null) {
				SystemOptions = new SystemOptions {
					ParentOptions = SettingsManager.SystemOptions,
				};
				SystemOptions.SetChildParentOptions();
			}

			return SystemOptions;
		}
		public SideOptions GetSideOptions() {
			return GetSystemOptions().GetSideOptions();
		}
		public VerticalOptions GetVerticalOptions() {
			return GetSystemOptions().GetVerticalOptions();
		}
		public DeckingOptions GetDeckingOptions() {
			return GetSystemOptions().GetDeckingOptions();
		}
		public LadderOptions GetLadderOptions() {
			return GetSystemOptions().GetOrCreateLadderOptions();
		}
		public BracingOptions GetBracingOptions() {
			return GetSystemOptions().GetSideOptions().GetBracingOptions();
		}
		public FallProtectionOptions GetFallProtectionOptions() {
			return GetSystemOptions().GetSideOptions().GetFallProtectionOptions();
		}
		public TieOptions GetTieSupportOptions() {
			return GetSystemOptions().GetTieOptions();
		}
		public StairOptions GetStairOptions() {
			return GetSystemOptions().GetStairOptions();
		}
		/// <summary>
		/// Does nothing when the model stores no options of its own.
		/// </summary>
		public void SetChildParentOptions() {
			if (GetProperty(() => SystemOptions) != null) SystemOptions.SetParentOptions(SettingsManager.SystemOptions);
		}

		/// <summary>
		/// With reset, the collections are rebuilt from the repository: every custom object and
		/// every bay is added at top level, and each item's repository children are then linked to
		/// it. Example: bays A (no parent) and B (parentId A) are both added, B.SetParentBay(A)
		/// runs while visiting A, and LoadParents runs for both. Without reset, the incremental
		/// loaders keep items that are already present.
		/// </summary>
		public void LoadAllObjects(bool reset = false) {
			if (reset) {
				Structures = new StructureCollection();
				Bays = new BayCollection();
				CustomObjects = new CustomObjectCollection();

				DbRepository repo = DbContextManager.Default.GetRepository();
				foreach (StructureData entity in repo.Structures.ToEnumerable()) AddStructure(Structure.CreateFrom(entity));
				var children = repo.CustomObjects.ToList();
				foreach (var entity in children) AddCustomObject(CustomObject.CreateFrom(entity));
				foreach (var parent in CustomObjects.Items) {
					foreach (var entity in children.Where(x => x.parentId == parent.Id)) {
						var child = FindLocalCustomObject(entity.id);
						if (child == null) {
							child = CustomObject.CreateFrom(entity);
							CustomObjects.AddItem(child);
						}
						child.SetParentObject(parent);
					}
					parent.LoadParents();
				}
				var bays = repo.Bays.ToList();
				foreach (var entity in bays) {
					Bay bay = Bay.CreateFrom(entity);
					AddBayItem(bay);
				}
				foreach (var parent in Bays.Items) {
					foreach (var entity in bays.Where(x => x.parentId == parent.Id)) {
						var child = FindLocalBay(entity.id);
						if (child == null) {
							child = Bay.CreateFrom(entity);
							Bays.AddItem(child);
						}
						child.SetParentBay(parent);
					}
					parent.LoadParents();
				}
			}
			else {
				LoadAllStructures();
				LoadAllBays();
				LoadAllCustomObjects();
			}
		}

		/// <summary>
		/// Empties the three child collections without touching the database.
		/// </summary>
		public void ClearAllObjects() {
			Bays.Clear();
			Structures.Clear();
			CustomObjects.Clear();
		}

		#endregion
		#region Bays

		public void RemoveBay(Bay bay) {
			if (bay != null) Bays.RemoveItem(bay);
		}

		/// <summary>
		/// Only top-level bays (parentId null) that are not yet local are created, along with their
		/// children. Children of a top-level bay that was already local are not revisited. Children
		/// are also added to the top-level Bays collection.
		/// </summary>
		public void LoadAllBays() {
			var bays = DbContextManager.Default.GetRepository().Bays.ToList();
			foreach (var entity in bays.Where(x => x.parentId == null)) {
				var bay = FindLocalBay(entity.id);
				if (bay == null) {
					bay = Bay.CreateFrom(entity);
					if (bay != null) {
						AddBayItem(bay);
						foreach (var child in bays.Where(x => x.parentId == bay.Id)) {
							var item = FindLocalBay(child.id);
							if (item == null) {
								item = Bay.CreateFrom(child);
								AddBayItem(item);
							}
							item.SetParentBay(bay);
						}
					}
				}
			}
		}

		public Bay FindLocalBay(ObjectId id) {
			return FindLocalBay(x => x.Id == id);
		}

		/// <summary>
		/// Returns null when Bays is null or nothing matches.
		/// </summary>
		public Bay FindLocalBay(Func<Bay, bool> filter) {
			return Bays?.GetFirst(x => filter(x));
		}

		/// <summary>
		/// Matches the expression against each bay's BayData entity, not against the Bay model.
		/// </summary>
		public Bay FindLocalBay(Expression<Func<BayData, bool>> filter) {
			return Bays?.GetFirst(x => filter.Compile()(x.Entity));
		}

		/// <summary>
		/// Null bays and bays whose Id is already present are ignored.
		/// </summary>
		public void AddBayItem(Bay bay) {
			if (bay == null || Bays.Any(x => x.Id == bay.Id)) return;
			Bays.AddItem(bay);
		}

		/// <summary>
		/// Searches in order: top-level local bays, then the child bays of local bays, then a
		/// database fetch of that single bay. A fetched bay gets its child bays and parents loaded.
		/// A bay found among children is also added to the top-level collection.
		/// </summary>
		public Bay GetOrLoadBay(ObjectId id) {
			Bay bay = FindLocalBay(id);
			if (bay == null) {
				bay = Bays.Items.SelectMany(x => x.ChildBays.Items).GetFirst(x => x.Id == id);
				if (bay == null) {
					bay = Bay.Fetch(id); // Just fetch one bay only.
					if (bay != null) {
						bay.LoadChildBays();
						bay.LoadParents();
						AddBayItem(bay);
					}
				}
				else AddBayItem(bay);
			}
			return bay;
		}

		/// <summary>
		/// Unlike the Id overload, this loads through Bay.LoadBay and does not call LoadChildBays
		/// or LoadParents here.
		/// </summary>
		public Bay GetOrLoadBay(BayData entity) {
			Bay bay = FindLocalBay(entity.id);
			if (bay == null) {
				bay = Bay.LoadBay(entity);
				if (bay != null) {
					AddBayItem(bay);
				}
			}
			return bay;
		}

		/// <summary>
		/// A bay fetched by the filter gets its child bays loaded but not its parents.
		/// </summary>
		public Bay GetOrLoadBay(Expression<Func<BayData, bool>> filter) {
			Bay bay = FindLocalBay(filter);
			if (bay == null) {
				bay = DbEntityModel<Bay, BayData>.Fetch(filter); // Just fetch one bay only.
				if (bay != null) {
					bay.LoadChildBays();
					AddBayItem(bay);
				}
			}
			return bay;
		}
		/// <summary>
		/// Evaluated lazily, one lookup per enumerated Id; entries are null for Ids that cannot be
		/// found.
		/// </summary>
		public IEnumerable<Bay> GetOrLoadBays(params ObjectId[] ids) {
			foreach (var id in ids) yield return GetOrLoadBay(id);
		}

		/// <summary>
		/// An existing bay with the same Id but a different instance is replaced at the same index,
		/// with collection events suppressed, and its child bays are then merged recursively. A bay
		/// without an Id is ignored.
		/// </summary>
		public void AddOrUpdateBay(Bay bay) {
			if (bay?.Id == null) return;
			var oldBay = Bays.Items.FirstOrDefault(x => x.Id == bay.Id);
			if (oldBay != null) {
				if (oldBay != bay) {
					using (Bays.SuppressEvents()) {
						var index = Bays.Items.IndexOf(oldBay);
						Bays.Items.RemoveAt(index);
						Bays.InsertItem(index, bay);
					}
					if (!bay.ChildBays.IsNullOrEmpty()) bay.ChildBays.ForEach(x => AddOrUpdateBay(x));
				}
			}
			else {
				AddBayItem(bay);
			}
		}
		/// <summary>
		/// These queries work on the in-memory collections only. A missing filter accepts
		/// everything, and nested items must be active themselves and belong to an active bay.
		/// </summary>
		public IEnumerable<Bay> GetActiveBays(Func<Bay, bool> filter = null) => Bays.Where(x => x.Active).Where(filter ?? (x => true));
		public IEnumerable<BayLevel> GetActiveBayLevels(Func<BayLevel, bool> levelFilter = null, Func<Bay, bool> bayFilter = null) => GetActiveBays(bayFilter).SelectMany(x => x.Levels.Items).Where(x => x.IsActive).Where(levelFilter ?? (x => true));
		public IEnumerable<BayVertical> GetActiveVerticals(Func<BayVertical, bool> verticalFilter = null, Func<Bay, bool> bayFilter = null) => GetActiveBays(bayFilter).SelectMany(x => x.Verticals.Items).Where(x => x.IsActive).Where(verticalFilter ?? (x => true));
		/// <summary>
		/// Matches verticals whose base point equals the given point within the tolerance, as
		/// judged by Vector3Ext.IsEqual.
		/// </summary>
		public IEnumerable<BayVertical> GetActiveVerticalsAt(Vector3 point, double tol = 10.0) => GetActiveVerticals(x => Vector3Ext.IsEqual(x.BasePoint, point, tol));
		public IEnumerable<BayFace> GetActiveBayFaces(Func<BayFace, bool> faceFilter = null, Func<Bay, bool> bayFilter = null) => GetActiveBays(bayFilter).SelectMany(x => x.SideSettings.Items).Where(x => x.IsActive).Where(faceFilter ?? (x => true));
		public IEnumerable<LevelFace> GetActiveLevelFaces(Func<LevelFace, bool> faceFilter = null, Func<BayLevel, bool> levelFilter = null) => GetActiveBayLevels(levelFilter, null).SelectMany(x => x.SideSettings.Items.OfType<LevelFace>()).Where(x => x.IsActive).Where(faceFilter ?? (x => true));

		/// <summary>
		/// Splits the bays into groups. Each group starts with the first remaining bay and adds its
		/// siblings under the same parent structure, then every bay reachable from that first bay
		/// through adjoining links. Example: A and B share a structure, C adjoins A, D adjoins only
		/// B; this gives [A, B, C] and then [D]. Every input bay lands in exactly one group.
		/// </summary>
		public IEnumerable<IEnumerable<Bay>> GetBayGroups(IEnumerable<Bay> bays) {
			var remaining = bays.ToList();
			var groups = new List<List<Bay>>();
			int c = 0;
			while (!remaining.IsNullOrEmpty()) {
				groups.Add(new List<Bay>() );
				var bay = remaining.First();
				groups[c].Add(bay);
				remaining.Remove(bay);
				if (bay.ParentStructure != null && !bay.ParentStructure.ChildBays.IsNullOrEmpty()) {
					foreach (var b in bay.ParentStructure.ChildBays.Items) {
						if (remaining.Contains(b)) {
							groups[c].Add(b);
							remaining.Remove(b);
						}
					}
				}
				// The walk accumulates into the field and uses it as its visited set, so the field
				// must be reset before each start.
				adjoiningBays = new List<Bay>(); ;
				// The walk is skipped when nothing is left to place.
				if (remaining.Count() > 0) { //Block placed in here due to performance issues generally caused by GetAdjoiningBays
					foreach (var b in GetAdjoiningBays(bay)) {
						if (remaining.Contains(b)) {
							groups[c].Add(b);
							remaining.Remove(b);
						}
					}
				}
				c++;
			}
			return groups;
		}

		/// <summary>
		/// Depth-first walk through GetAdjoiningBays links, including bays outside the input.
		/// Already-visited bays are skipped, so cycles end. The recursive call's return value is
		/// unused because results collect in the field.
		/// </summary>
		private IEnumerable<Bay> GetAdjoiningBays(Bay bay) {
			foreach (var adjBay in bay.GetAdjoiningBays()) {
				if (!adjoiningBays.Contains(adjBay)) {
					adjoiningBays.Add(adjBay);
					GetAdjoiningBays(adjBay);
				}
			}
			return adjoiningBays;
		}
		#region DB
		/// <summary>
		/// Database versions of the queries above. Bays with active null or true are fetched fresh
		/// through BayCollection, and the remaining filters run in memory on the fetched models
		/// rather than on the local collection.
		/// </summary>
		public IEnumerable<Bay> FetchActiveBays(Func<Bay, bool> filter = null) => BayCollection.FetchAllBays(x => x.active ?? true).Where(filter ?? (x => true));
		public IEnumerable<BayLevel> FetchActiveBayLevels(Func<BayLevel, bool> levelFilter = null, Func<Bay, bool> bayFilter = null) => FetchActiveBays(bayFilter).SelectMany(x => x.Levels.Items).Where(x => x.IsActive).Where(levelFilter ?? (x => true));
		public IEnumerable<BayVertical> FetchActiveVerticals(Func<BayVertical, bool> verticalFilter = null, Func<Bay, bool> bayFilter = null) => FetchActiveBays(bayFilter).SelectMany(x => x.Verticals.Items).Where(x => x.IsActive).Where(verticalFilter ?? (x => true));
		public IEnumerable<BayVertical> FetchActiveVerticalsAt(Vector3 point, double tol = 10.0) => FetchActiveVerticals(x => Vector3Ext.IsEqual(x.BasePoint, point, tol));
		public IEnumerable<BayFace> FetchActiveBayFaces(Func<BayFace, bool> faceFilter = null, Func<Bay, bool> bayFilter = null) => FetchActiveBays(bayFilter).SelectMany(x => x.SideSettings.Items).Where(x => x.IsActive).Where(faceFilter ?? (x => true));
		public IEnumerable<LevelFace> FetchActiveLevelFaces(Func<LevelFace, bool> faceFilter = null, Func<BayLevel, bool> levelFilter = null) => FetchActiveBayLevels(levelFilter, null).SelectMany(x => x.SideSettings.Items.OfType<LevelFace>()).Where(x => x.IsActive).Where(faceFilter ?? (x => true));
		#endregion
		#endregion

		#region Structures
		/// <summary>
		/// Null structures and duplicate Ids are ignored.
		/// </summary>
		public void AddStructure(Structure structure) {
			if (structure == null || Structures.Any(x => x.Id == structure.Id)) return;
			Structures.AddItem(structure);
		}
		/// <summary>
		/// Uses one repository for the whole pass, and loads child bays only for structures that
		/// have none yet.
		/// </summary>
		public void LoadAllStructures() {
			DbRepository repo = DbContextManager.Default.GetRepository();
			foreach (var entity in repo.Structures.ToList()) {
				Structure item = GetOrLoadStructure(entity);
				if (!item.ChildBays.Any()) {
					item.LoadChildBays(repo);
				}
			}
		}

		public IEnumerable<Structure> FetchStructures(Func<Structure, bool> filter = null) => StructureCollection.FetchAll().Where(filter ?? (x => true));
		/// <summary>
		/// Creates the collection if needed, then adds a structure fetched from the database only
		/// when it is not already held locally.
		/// </summary>
		public Structure GetOrLoadStructure(ObjectId id) {
			if (Structures == null) Structures = new StructureCollection();
			Structure structure = Structures.Items.FirstOrDefault(x => x.Id == id);
			if (structure == null) {
				structure = Structure.Fetch(id);
				if (structure != null) {
					Structures.AddItem(structure);
				}
			}
			return structure;
		}

		public Structure GetOrLoadStructure(StructureData entity) {
			if (Structures == null) Structures = new StructureCollection();
			Structure structure = Structures.Items.FirstOrDefault(x => x.Id == entity.id);
			if (structure == null) {
				structure = Structure.LoadStructure(entity);
				if (structure != null) {
					Structures.AddItem(structure);
				}
			}
			return structure;
		}
		#endregion

		#region CustomObjects

		/// <summary>
		/// Unlike LoadAllBays, children are linked even when the top-level object was already
		/// loaded, so existing parents get newly stored children.
		/// </summary>
		public void LoadAllCustomObjects() {
			var custObjs = DbContextManager.Default.GetRepository().CustomObjects.ToList();
			foreach (var entity in custObjs.Where(x => x.parentId == null)) {
				var custObj = FindLocalCustomObject(entity.id);
				if (custObj == null) {
					custObj = CustomObject.CreateFrom(entity);
					if (custObj != null) {
						AddCustomObjectItem(custObj);
					}
				}
				foreach (var child in custObjs.Where(x => x.parentId == custObj.Id)) {
					var item = FindLocalCustomObject(child.id);
					if (item == null) {
						item = CustomObject.CreateFrom(child);
						AddCustomObjectItem(item);
					}
					item.SetParentObject(custObj);
				}
			}
		}
		public void AddCustomObject(CustomObject custObj) {
			if (custObj == null || CustomObjects.Any(x => x.Id == custObj.Id)) return;
			CustomObjects.AddItem(custObj);
		}

		public CustomObject FindLocalCustomObject(ObjectId id) {
			return FindLocalCustomObject(x => x.Id == id);
		}

		public CustomObject FindLocalCustomObject(Func<CustomObject, bool> filter) {
			return CustomObjects?.GetFirst(x => filter(x));
		}

		public CustomObject FindLocalCustomObject(Expression<Func<CustomObjectData, bool>> filter) {
			return CustomObjects?.GetFirst(x => filter.Compile()(x.Entity));
		}
		/// <summary>
		/// Same rule as AddCustomObject: null and duplicate Ids are ignored.
		/// </summary>
		public void AddCustomObjectItem(CustomObject CustomObject) {
			if (CustomObject == null || CustomObjects.Any(x => x.Id == CustomObject.Id)) return;
			CustomObjects.AddItem(CustomObject);
		}
		/// <summary>
		/// A fetched object gets both its child objects and its parents loaded before it is added.
		/// </summary>
		public CustomObject GetOrLoadCustomObject(ObjectId id) {
			CustomObject custObj = FindLocalCustomObject(id);
			if (custObj == null) {
				custObj = CustomObject.Fetch(id);
				if (custObj != null) {
					custObj.LoadChildObjects();
					custObj.LoadParents();
					AddCustomObjectItem(custObj);
				}
			}
			return custObj;
		}

		public CustomObject GetOrLoadCustomObject(CustomObjectData entity) {
			CustomObject custObj = FindLocalCustomObject(entity.id);
			if (custObj == null) {
				custObj = CustomObject.LoadCustomObject(entity);
				if (custObj != null) {
					AddCustomObjectItem(custObj);
				}
			}
			return custObj;
		}

		/// <summary>
		/// A fetched object gets its child objects loaded but not its parents.
		/// </summary>
		public CustomObject GetOrLoadCustomObject(Expression<Func<CustomObjectData, bool>> filter) {
			CustomObject custObj = FindLocalCustomObject(filter);
			if (custObj == null) {
				custObj = CustomObject.Fetch(filter);
				if (custObj != null) {
					custObj.LoadChildObjects();
					AddCustomObjectItem(custObj);
				}
			}
			return custObj;
		}

		/// <summary>
		/// Reads from the database, treating a null active flag as active; GetActiveCustomObjects
		/// below reads the local collection instead.
		/// </summary>
		public IEnumerable<CustomObject> FetchActiveCustomObjects(Func<CustomObject, bool> filter = null) => CustomObjectCollection.FetchCustomObjects(x => x.active ?? true).Where(filter ?? (x => true));
		public IEnumerable<CustomObject> GetActiveCustomObjects(Func<CustomObject, bool> filter = null) => CustomObjects.Where(x => x.Active).Where(filter ?? (x => true));
		#endregion

		/// <summary>
		/// Always returns 0 without looking at any bay, structure or object.
		/// </summary>
		public double GetTotalVolume() => 0;
	}
}
