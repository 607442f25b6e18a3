/*
 * Builds and stores the part list of a scaffold assembly from the active concept model. Build
 * empties the current parts and resets bay data in InitData. It then runs the bay stages
 * (ProcessBays) and the building objects at the same time. Each stage makes parts through a
 * factory or builder, often one per bay group on the thread pool, and adds the results to Parts
 * once its tasks finish. Afterwards, parts the user removed are taken out again and parts for part
 * mods are added; problems go to Notifications and are copied to the shared context at the end.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Library.Utility;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixrodor.Exchange.Library;
using System.Runtime.CompilerServices;
using VerticalType = Ixrodor.Exchange.Core.Materials.VerticalType;
using StairSupportType = Ixrodor.Exchange.Core.Materials.StairSupportType;

namespace Ixrodor.Designer.Library
{
	/// <summary>
	/// Model for one assembly. It keeps its own fields in AssemblyData through MapFromEntity and
	/// MapToEntity, and keeps its generated parts in a separate PartData collection written by
	/// Save.
	/// </summary>
	public class Assembly : DbEntityModel<Assembly, AssemblyData>
	{
		/// <summary>
		/// Explicit concept model. When it is null, the ConceptModel property falls back to the
		/// shared context's active model.
		/// </summary>
		private ConceptModel _conceptModel;
		/// <summary>
		/// Explicit material list. When it is null, MaterialLookup falls back to the shared
		/// context's lookup.
		/// </summary>
		private MaterialList _materialLookup;
		/// <summary>
		/// Nullable so that "never set" can be stored. Active reads null as true, and MapToEntity
		/// writes the null back unchanged.
		/// </summary>
		private bool? _active;

		/// <summary>
		/// Warnings and errors from the current Build. Stage methods add to it from thread-pool
		/// tasks. Build clears it at the start and appends its items to the shared context's
		/// notifications at the end.
		/// </summary>
		public ResultNotifications Notifications = new ResultNotifications();
		/// <summary>
		/// Active bays grouped by ConceptModel.GetBayGroups. It starts as an empty list, so the
		/// per-group stages produce nothing until InitData has filled it during Build.
		/// </summary>
		private IEnumerable<IEnumerable<Bay>> activeBayGroups = new List<List<Bay>>();

		//==========================================================================================
		/// <summary>
		/// The default constructor used for object collection and serialization purposes ONLY.
		/// </summary>
		public Assembly()
		{
		}

		//==========================================================================================
		/// <summary>
		/// A constructor used for object collection and serialization purposes ONLY.
		/// </summary>
		protected Assembly(AssemblyData entity) : base(entity)
		{
		}

		//==========================================================================================
		/// <summary>
		/// Copy constructor
		/// </summary>
		protected Assembly(Assembly other) : base(other)
		{
		}

		//==========================================================================================
		/// <summary>
		/// A method that is called once upon instantiation to initialize the model's properties.
		/// </summary>
		protected override void Initialize()
		{
			// Runs the base setup first, then creates the two child collections while change
			// events are suppressed. This way a new model does not report these assignments as
			// property changes.
			base.Initialize();

			using (SuppressEvents())
			{
				Parts = new PartCollection();
				RemovedParts = new CollectionModel<Part>();
			}
		}

		//==========================================================================================

		public PartCollection Parts { get => GetValue<PartCollection>(); set => SetChildValue(value); }

		//==========================================================================================
		/// <summary>
		/// If the reference hasn't been set already, then we attempt to grab the 
		/// reference from the associated EntityModel lookup.
		/// </summary>
		public ConceptModel ConceptModel
		{
			get
			{
				// Falls back to the shared context's active model on every read until a value is
				// assigned, so the result can change when the active model changes.
				return _conceptModel ?? DbContextManager.Default.ActiveModel;
			}
			set
			{
				_conceptModel = value;
			}
		}

		//==========================================================================================
		/// <summary>
		/// If the reference hasn't been set already, then we attempt to grab the 
		/// reference from the associated EntityModel lookup.
		/// </summary>
		public MaterialList MaterialLookup
		{
			get
			{
				// Same fallback pattern as ConceptModel, using the shared context's material
				// lookup.
				return _materialLookup ?? DbContextManager.Default.MaterialLookup;
			}
			set
			{
				_materialLookup = value;
			}
		}

		//==========================================================================================

		public new AssemblyData Entity { get => base.Entity; set => base.Entity = value; }

		//==========================================================================================

		public ObjectId ConceptModelId { get; set; }

		//==========================================================================================

		public bool Active { get => _active ?? true; set => SetValue(ref _active, value); }

		//==========================================================================================

		public string GroupTag { get => GetValue<string>(); set => SetValue(value); }

		//==========================================================================================

		public HideFlags? Visibility { get => GetValue<HideFlags?>(); set => SetValue(value); }

		//==========================================================================================

		public string WorkPhase { get => GetValue<string>(); set => SetValue(value); }

		//==========================================================================================

		public Transform Transform { get => GetValue<Transform>(); set => SetValue(value); }

		//==========================================================================================

		public CollectionModel<Part> RemovedParts { get => GetValue<CollectionModel<Part>>(); set => SetChildValue(value); }

		//==========================================================================================

		public Vector3 BasePoint
		{
			// Reads through a null Transform as the origin. The setter writes through Transform
			// directly, so it needs a Transform to be set first.
			get => Transform?.Position ?? Vector3.Zero;
			set => Transform.Position = value;
		}

		//==========================================================================================

		public double RotationZ
		{
			get => Transform?.Rotation?.Z ?? 0;
			// Replaces the rotation with a copy whose Z component is the new value; the X and Y
			// components come from Transform.GetRotation. Like BasePoint, this needs a non-null
			// Transform.
			set => Transform.Rotation = Transform.GetRotation().SetZ(value);
		}

		//==========================================================================================

		public virtual LayoutPosition? ParentPosition { get => Transform?.LayoutPosition; set => Transform.LayoutPosition = value; }

		//==========================================================================================

		public virtual LayoutPlacement? ParentPlacement { get => Transform?.LayoutPlacement; set => Transform.LayoutPlacement = value; }

		//==========================================================================================

		public TransformLayout? ParentLayout { get => Transform?.Layout; set => Transform.Layout = value; }
		/// <summary>
		/// View of the corner flags inside ParentLayout. The value is stored in Transform.Layout
		/// rather than through SetValue.
		/// </summary>
		public LayoutCorners? ParentCorner
		{
			get => ParentLayout?.Corners;
			set
			{
				// Builds a new layout with the corners replaced and stores it. The nested path is
				// then reported by hand, because the layout change goes through Transform and not
				// through this model's own change tracking.
				ParentLayout = ParentLayout.WithCorners(value);
				RaisePropertiesChanged("ParentLayout.Corners");
			}
		}
		/// <summary>
		/// Same pattern as ParentCorner, for the side flags of ParentLayout.
		/// </summary>
		public LayoutSides? ParentSide
		{
			get => ParentLayout?.Sides;
			set
			{
				ParentLayout = ParentLayout.WithSides(value);
				RaisePropertiesChanged("ParentLayout.Sides");
			}
		}

		//==========================================================================================

		private void InitData()
		{
			// Reads VerticalPosts from the lookup when it has no aluminium post entries. The value
			// is not used further here.
			if (!MaterialLookup.Items.Any(x => x.MaterialGroup == MaterialGroup.AluminumPosts))
			{
				var x = MaterialLookup.VerticalPosts;
			}

			// Works out which bay levels adjoin each other across all bays of the concept model,
			// before the per-bay resets below.
			ModelSearch.FindAndSetAdjoiningBayLevels(ConceptModel.Bays.GetItems(), 1);

			// Clears data left from an earlier build for every bay, including inactive ones.
			// Transforms are reset, and related-part links are reset on the bay, its levels,
			// verticals, ladder runs and side settings.
			foreach (var bay in ConceptModel.Bays.GetItems())
			{
				bay.ResetTransforms();
				var baseHeight = bay.Levels.GetBaseHeight();

				bay.ResetRelatedParts();
				bay.Levels.ForEach(x => x.ResetRelatedParts());
				bay.Verticals.ForEach(x => x.ResetRelatedParts());
				bay.LadderRuns.ForEach(x => x.ResetRelatedParts());
				bay.SideSettings.ForEach(x => x.ResetRelatedParts());
			}

			// Groups the active bays (null filter) once per build. Vertical, horizontal, bracing,
			// deck and toe-board stages each start one or more tasks per group from this list.
			activeBayGroups = ConceptModel.GetBayGroups(ConceptModel.GetActiveBays(null));
		}

		//==========================================================================================

		public override void Load(System.Linq.Expressions.Expression<Func<AssemblyData, bool>> criteria)
		{
			// After the entity loads, the in-memory part list is emptied. Stored parts are reached
			// through FetchAllParts or GetParts, and Build fills Parts again.
			base.Load(criteria);
			Parts.Clear();
		}

		//==========================================================================================

		public override void Save()
		{
			// Writes parts only when at least one is dirty. It then empties the entire PartData
			// collection of the repository's LiteDB database and inserts every current part in
			// batches of 5000. Parts not held in Parts are therefore removed from that collection.
			if (Parts.Any(x => x.IsDirty))
			{
				var parts = ((LiteRepository)DbContextManager.Default.GetRepository()).Database.GetCollection<PartData>();
				parts.DeleteAll();
				parts.InsertBulk(Parts.GetItems().Select(x => x.MapAndGetEntity()), 5000);

				// Marks the collection clean after the rewrite, so a later Save without changes
				// skips the part collection.
				Parts.MarkClean();
			}

			// The assembly entity itself is saved after the parts, whether or not any part was
			// written.
			base.Save();
		}

		//==========================================================================================

		public override void Delete()
		{
			// Deletes the parts only when the collection has items, then deletes the assembly
			// record.
			if (Parts.Items.IsNullOrEmpty() == false)
			{
				Parts.DeleteAll();
			}

			base.Delete();
		}

		//==========================================================================================

		public override void MapFromEntity(AssemblyData entity)
		{
			// Copies the stored fields into the model before the base mapping runs. The backing
			// field is used for active so that a stored null keeps its "defaults to true" meaning.
			Id = entity.id;
			_active = entity.active;
			Visibility = entity.visibility;
			GroupTag = entity.groupTag;
			WorkPhase = entity.workPhase;
			Transform = Transform.CreateFrom(entity.transform);
			// RemovedParts is emptied before refilling, so mapping the same model twice does not
			// duplicate entries. A null or empty stored list leaves it empty.
			RemovedParts.Clear();

			if (entity.removedParts?.IsNullOrEmpty() == false)
			{
				RemovedParts.AddItems(entity.removedParts.Select(x => Part.CreateFrom(x)));
			}

			base.MapFromEntity(entity);
		}

		//==========================================================================================

		public override void MapToEntity()
		{
			// The base mapping runs first and the assembly fields are written over it. Id is
			// copied only when set, so an existing entity id is not overwritten with null.
			base.MapToEntity();

			if (Id != null)
			{
				Entity.id = Id;
			}

			Entity.active = _active;
			Entity.visibility = GetProperty(() => Visibility);
			Entity.groupTag = GetProperty(() => GroupTag);
			Entity.workPhase = GetProperty(() => WorkPhase);

			Entity.transform = GetProperty(() => Transform)?.MapAndGetEntity();

			// An empty removed-parts list is stored as null rather than an empty list.
			// MapFromEntity treats both the same way.
			if (RemovedParts.IsNullOrEmpty())
			{
				Entity.removedParts = null;
			}
			else
			{
				Entity.removedParts = RemovedParts.Items.Select(x => x.MapAndGetEntity()).ToList();
			}
		}

		//==========================================================================================

		public IEnumerable<Part> FetchAllParts()
		{
			// Reads every stored part from the database, not only those currently in Parts.
			return PartCollection.FetchAll();
		}

		//==========================================================================================

		public Part GetPart(ObjectId id)
		{
			// Looks in the in-memory parts first and only queries the database when no part there
			// has the id. The result can be null when neither source has it.
			return Parts.GetFirst(x => x.Id == id) ?? Part.Fetch(id);
		}

		//==========================================================================================

		public IEnumerable<Part> GetParts(Func<Part, bool> predicate)
		{
			// Both GetParts overloads query stored parts through PartCollection and do not look at
			// the in-memory Parts. This one filters with a delegate on the model, the next one
			// with an expression on PartData.
			return PartCollection.FetchParts(predicate);
		}

		//==========================================================================================

		public IEnumerable<Part> GetParts(System.Linq.Expressions.Expression<Func<PartData, bool>> predicate)
		{
			return PartCollection.FetchAll(predicate);
		}

		//==========================================================================================

		public event Action<int, string> ProgressChanged;

		/// <summary>
		/// Logs a non-empty message and raises ProgressChanged with the number unchanged. Each
		/// stage passes its own fixed amount (for example 5 for verticals, 15 for horizontals);
		/// this method does no summing. A null message is reported as the default text.
		/// </summary>
		private void UpdateProgress(int progressPercentage, string message = null, [CallerMemberName] string caller = null)
		{
			if (message.IsNullOrEmpty() == false)
			{
				MessageEvents.LogInfo(message);
			}

			ProgressChanged?.Invoke(progressPercentage, message ?? "Building scaffold...");
		}

		//==========================================================================================
		//==========================================================================================

		public async Task Build()
		{
			// Any exception thrown by the steps below ends the build at that point and is shown as
			// an error instead of reaching the caller. Each stage also catches its own errors into
			// Notifications.
			try
			{
				MessageEvents.LogInfo("Started building scaffold model...");
				var sw = new System.Diagnostics.Stopwatch();
				sw.Start();

				// Without a concept model nothing is built, and the parts and notifications from
				// the previous build are left as they were.
				if (ConceptModel == null)
					return;

				// The previous build's parts are removed and Save is called before any stage runs.
				Parts.DeleteAll();
				Save();

				Notifications.Clear();
				DbContextManager.Default.Notifications.Clear();

				UpdateProgress(0);
				// InitData must run before the stages, because they read the reset bay data and
				// activeBayGroups.
				InitData();
				UpdateProgress(5);

				MessageEvents.LogInfo($"Scaffold model data loaded");

                // Bay stages and building objects run concurrently, and both add to Parts and
                // Notifications when their tasks finish.
                await Task.WhenAll(ProcessBays(), AddBuildingObjects());

				// Removal must follow part generation, because removed parts are matched against
				// the freshly built parts. Part mods come after that, so a removed part gets no
				// mod parts.
				DeleteRemovedParts();
				AddPartMods();

				UpdateProgress(5);

				UpdateProgress(5);

				sw.Stop();

				// The notifications collected during this build are appended to the shared
				// context's list, after its earlier content was cleared at the start of Build.
				DbContextManager.Default.Notifications.Items.AddRange(Notifications.Items);

				MessageEvents.LogInfo($"Build process completed in {sw.Elapsed.TotalSeconds:N1} seconds");
			}
			catch (Exception e)
			{
				MessageEvents.ShowError(e, "Error building scaffold model");
			}
		}

		//==========================================================================================

		private async Task ProcessBays()
		{
			// With no bays, progress jumps by 75 and no bay stage runs.
			if (ConceptModel.Bays.IsNullOrEmpty())
			{
				UpdateProgress(75);
				return;
			}

			// Ladders finish first because AddLadders can set IsPlanked on a ladder's start level,
			// and AddDecks, which runs in the next step, builds planks from planked levels.
			await AddLadders();

			// These eight stages start together and each adds its own parts to Parts when it
			// completes.
			await Task.WhenAll(AddVerticals(), AddHorizontals(), AddBracing(), AddSupportBraces(), AddNettings(), AddTieSupports(), AddDecks(), AddBoilerParts());

			// Lift-off preventers are placed on horizontal transoms that are already in Parts, so
			// this waits for AddHorizontals above and only runs when there is an active Ringlock
			// bay.
			if (ConceptModel.GetActiveBays(x => x.SystemType == SystemTypes.Ringlock).Any())
			{
				await AddLiftOffPreventers();
			}

			// Stairs are added last, after all other bay parts.
			await AddStairs();
		}

		//==========================================================================================

		private void AddPartMods()
		{
			// For each part, the part's own mods and its material's mods are combined into one
			// list.
			foreach (var part in Parts.GetItems())
			{
				var partMods = new PartModList();

				if (part.PartMods.IsNullOrEmpty() == false)
				{
					partMods.AddItems(part.PartMods.Items);
				}

				if (part.Material != null && part.Material.PartMods.IsNullOrEmpty() == false)
				{
					partMods.AddItems(part.Material.PartMods.Items);
				}

				if (partMods.IsNullOrEmpty() == false)
				{
					foreach (PartMod item in partMods.Items)
					{
						// Looks up the mod's material by part number, ignoring case. Each mod
						// makes Quantity new parts; for example, a Quantity of 3 adds three
						// identical lines.
						Material material = Material.Fetch(x => x.partNo.ToUpper() == item.PartNumber.ToUpper());

						if (material != null)
						{
							//Create one line for each mod
							for (int i = 0; i < item.Quantity; i++)
							{
								// Each mod part copies the colour and visibility of the part it
								// belongs to and keeps that part's id in ParentId.
								Part newPart = Part.CreatePart(PartGroups.ScaffoldMisc, material);
								newPart.Color3d = part.Color3d;
								newPart.Visibility = part.Visibility;
								newPart.ParentId = part.Id; //Store the original scaffold id

								//Use the mid-point because we don't know where the mod was placed.
								newPart.StartPoint = part.StartPoint.Mid(part.EndPoint);

								Parts.AddItem(newPart);
							}
						}
						else
						{
							// A mod whose material is missing adds a general missing-material
							// warning and a specific warning naming the mod. Processing then
							// continues with the next mod.
							Notifications.AddMaterialMissingWarning();
							Notifications.AddWarning($"Unable to find part mod material '{item.Description ?? item.PartNumber}' in Material Master");
						}
					}
				}
			}
		}

		//==========================================================================================

		private void DeleteRemovedParts()
		{
			// Each removed part is compared with the built parts by mapping both to entities and
			// calling IsSameAs. Only the first match is removed, so one removed entry takes out at
			// most one built part.
			var partsToRemove = RemovedParts.Items.ToList();
			foreach (Part part in partsToRemove)
			{
				Part foundPart = Parts.GetFirst(x => x.MapAndGetEntity().IsSameAs(part.MapAndGetEntity()));

				if (foundPart != null)
				{
					Parts.RemoveItem(foundPart);
				}
			}
		}

		//==========================================================================================

		private async Task AddVerticals()
		{
			try
			{
				// Without vertical post material the stage records an error and adds nothing. The
				// finally block still logs and reports progress.
				if (MaterialLookup.VerticalPosts.IsNullOrEmpty())
				{
					Notifications.AddError("Unable to find any vertical post material");
					return;
				}

				var tasks = new List<Task<VerticalPartFactory>>();
				foreach (IEnumerable<Bay> group in activeBayGroups)
				{
					// Only active verticals of bays that can be built are used, and groups with
					// none are skipped without starting a task.
					var verticals = group.Where(x => x.CanBeBuilt()).SelectMany(x => x.Verticals.Items).Where(x => x.IsActive);

					if (verticals.IsNullOrEmpty())
						continue;

					// One factory per bay group runs on the thread pool. Its parts stay in the
					// factory until every task is done, and then all results are added to Parts in
					// one call.
					tasks.Add(Task.Run(() =>
					{
						var col = new VerticalPartFactory() { Assembly = this };
						col.AddVerticalParts(verticals);

						return col;
					}));
				}

				await Task.WhenAll(tasks);

				AddParts(tasks.SelectMany(x => x.Result.Items));
			}
			finally
			{
				MessageEvents.LogInfo("Verticals completed");
				UpdateProgress(5);
			}
		}

		//==========================================================================================

		private async Task AddHorizontals()
		{
			try
			{
				// No horizontal material of any kind gives a warning and skips the stage,
				// including toe boards.
				if (MaterialLookup.AllHorizontals.Count() == 0)
				{
					Notifications.AddMaterialWarning("horizontal");
					return;
				}

				var tasks = new List<Task<HorizontalPartFactory>>();
				foreach (IEnumerable<Bay> group in activeBayGroups)
				{
					// Each group gets its own factory. Horizontals are made for every bay in the
					// group, but toe boards only for bays that can be built.
					tasks.Add(Task.Run(async () =>
					{
						var col = new HorizontalPartFactory() { Assembly = this };
						await col.AddHorizontalParts(group);
						await col.AddToeBoardParts(group.Where(x => x.CanBeBuilt()));

						return col;
					}));
				}

				await Task.WhenAll(tasks.ToArray());

				var list = tasks.SelectMany(x => x.Result.Items).ToList();
				AddParts(list);
			}
			finally
			{
				MessageEvents.LogInfo("Horizontals completed");
				UpdateProgress(15);
			}
		}

		//==========================================================================================

		private async Task AddBracing()
		{
			try
			{
				// The stage is skipped only when both tube and face-brace materials are missing,
				// so either kind is enough to proceed.
				if (MaterialLookup.Tubes.IsNullOrEmpty() && MaterialLookup.FaceBraces.IsNullOrEmpty())
				{
					Notifications.AddMaterialWarning("diagonal brace");
					return;
				}

				// Clamp fallbacks. The swivel clamp uses the first swivel clamp, else the first
				// general clamp. The right-angle clamp tries right-angle, then swivel, then
				// general clamps.
				Material swivelClamp = MaterialLookup.SwivelClamps.GetFirst() ?? MaterialLookup.Clamps.GetFirst();
				Material rightAngleClamp = MaterialLookup.RightAngleClamps.GetFirst() ?? MaterialLookup.SwivelClamps.GetFirst() ??
                                           MaterialLookup.Clamps.GetFirst();

				var tasks = new List<Task<BracePartFactory>>();

				foreach (IEnumerable<Bay> @group in activeBayGroups)
				{
					// Each group is split with ListHelper.SplitList (argument 10), so each task
					// handles a smaller list of bays. Every sublist gets both vertical and plan
					// braces from its own factory.
					var bayList = ListHelper.SplitList(group.ToList(), 10);

					foreach (var subGroup in bayList)
					{
						tasks.Add(Task.Run(() =>
						{
							var col = new BracePartFactory()
							{
								Assembly = this,
								SwivelClamp = swivelClamp,
								RightAngleClamp = rightAngleClamp
							};

							col.AddVerticalBraceParts(subGroup);
							col.AddPlanBraceParts(subGroup);
                            
							return col;
						}));
					}
				}

				await Task.WhenAll(tasks);

				var parts = tasks.SelectMany(x => x.Result.Items);
				AddParts(parts);
			}
			finally
			{
				MessageEvents.LogInfo("Bracing completed");
				UpdateProgress(10);
			}
		}

		//==========================================================================================

		private async Task AddSupportBraces()
		{
			// One shared factory collects every support brace part. Its items are added to Parts
			// after the single task completes.
			var partCol = new PartFactory() { Assembly = this };

			try
			{
				var tasks = new List<Task>
				{
					Task.Run(() =>
					{
						try
						{
							Material rightAngleClamp = MaterialLookup.RightAngleClamps.GetFirst() ?? MaterialLookup.SwivelClamps.GetFirst() ??
                                                   MaterialLookup.Clamps.GetFirst();
							Material swivelClamp = MaterialLookup.SwivelClamps.GetFirst() ?? MaterialLookup.Clamps.GetFirst();

							// Bracket bays qualify when either the base or the top support brace
							// type is set. The two sections below handle each independently.
							List<BracketBay> braceSupportBays = ConceptModel
								.GetActiveBays(x => x.IsBracketBay)
								.OfType<BracketBay>()
								.Where(x => x.BaseSupportBraceType != BraceType.None || x.TopSupportBraceType != BraceType.None)
								.ToList();

							//select bays with support braces
							foreach (BracketBay bay in braceSupportBays)
							{
								try
								{
									Material material = null;
									// Width of the side to the right of the support side. This is
									// used to pick a face brace of matching width for both base
									// and top braces.
									double bayWidth = bay.GetSideLength(bay.SupportSide.RightSide());

									//Base Level Support Braces
									if (bay.IsCantileverBay && bay.BaseSupportBraceType != BraceType.None)
									{
                                        
										// Base support braces are only added to cantilever bays.
										var lastAddedPartTime = DateTime.Now;
										BayLevel baseLevel = bay.Levels.BaseLevel;

										if (baseLevel == null)
										{
											Notifications.AddWarning($"Bay {bay.BayNo} has no base level.");
											continue;
										}

										// The brace type is read from its enum name. A name
										// containing "Double" adds a second brace on each side,
										// and a name containing "Tube" skips the face-brace
										// lookup.
										bool isDoubleBrace = bay.BaseSupportBraceType.ToString().HasString(value: "Double");

										if (!bay.BaseSupportBraceType.ToString().HasString(value: "Tube"))
										{
											// Face brace height is the level's vertical node
											// spacing times the node count, minus 25. For example,
											// a spacing of 500 with 4 nodes asks for 1975. When 4
											// nodes finds nothing, it retries with minus 50
											// (1950).
											material = MaterialLookup.GetFaceBrace(bayWidth, (baseLevel.NodeSpacing_v * bay.BaseSupportBraceNumNodes) - 25);

											if (material == null && bay.BaseSupportBraceNumNodes == 4)
											{
												material = MaterialLookup.GetFaceBrace(bayWidth, (baseLevel.NodeSpacing_v * bay.BaseSupportBraceNumNodes) - 50);
											}
										}

										// The brace starts below the right side's start node by
										// the node count times the spacing, and ends at that
										// side's end node.
										Vector3 start1 = baseLevel
											.GetSideStartNode(bay.SupportSide.RightSide())
											.OffsetZ(-bay.BaseSupportBraceNumNodes * baseLevel.NodeSpacing_v);
										Vector3 end1 = baseLevel.GetSideEndNode(bay.SupportSide.RightSide());

										// If no face brace was chosen, a tube is picked by the
										// start-to-end distance. When none fits, a warning is
										// added and the loop moves to the next bay, so that bay's
										// top braces are not added either.
										if (material == null)
										{
											double dist = start1.DistanceTo(end1);
											material = MaterialHelper.GetMaterialByLength(dist, MaterialLookup.Tubes);

											if (material == null)
											{
												Notifications.AddMaterialWarning("support brace", dist, bay);
												continue;
											}
										}

										//Do the inverse of all these for the left support brace
										bool isUseSwivel = true;

										// For tube braces, an extra clamped tube runs across the
										// support side at each end of the brace. Each is offset
										// sideways by one tube diameter, and swivel clamps are
										// added at both of its ends.
										if (MaterialHelper.IsTube(material) && isUseSwivel)
										{
											//Add clamps that line up with the tubes so they look right in the plan
											double dir = bay.GetSideAngle(bay.SupportSide.OppositeSide());

											//Left side
											Vector3 innerClampLocation1 = start1.OffsetZ(-AppSettings.Default.TubeDia);
											Vector3 outerClampLocation1 = innerClampLocation1.PolarOffset(bay.GetSideLength(bay.SupportSide), dir);
											Material tubeMaterial = MaterialHelper.GetMaterialByLength(innerClampLocation1.DistanceTo(outerClampLocation1),
                                                                                                       MaterialLookup.Tubes);

											if (tubeMaterial != null)
											{
												innerClampLocation1 = innerClampLocation1.PolarOffset(AppSettings.Default.TubeDia, dir - MathLib.PIOver2);
												outerClampLocation1 =
													outerClampLocation1.PolarOffset(AppSettings.Default.TubeDia, dir - MathLib.PIOver2);

												partCol.AddTubeClamps(new PartInfo(innerClampLocation1, outerClampLocation1, tubeMaterial, baseLevel, new LayoutSides?(bay.SupportSide)),
                                                                      swivelClamp);

												var oldTube = partCol.GetLastPartOfType(PartGroups.ScaffoldSwivel);
												partCol.AddClamp(innerClampLocation1, swivelClamp, oldTube, baseLevel);
												partCol.AddClamp(outerClampLocation1, swivelClamp, oldTube, baseLevel);

												//right side
												innerClampLocation1 = end1.OffsetZ(-ElementExtensions.LedgerYOffset);
												outerClampLocation1 = innerClampLocation1.PolarOffset(bay.GetSideLength(bay.SupportSide), dir);

												partCol.AddTubeClamps(new PartInfo(innerClampLocation1, outerClampLocation1, tubeMaterial, baseLevel, new LayoutSides?(bay.SupportSide)),
                                                                      swivelClamp);

												oldTube = partCol.GetLastPartOfType(PartGroups.ScaffoldSwivel);
												partCol.AddClamp(innerClampLocation1, swivelClamp, oldTube, baseLevel);
												partCol.AddClamp(outerClampLocation1, swivelClamp, oldTube, baseLevel);
											}
										}

										// Tube or double braces are offset sideways by one tube
										// diameter; a double brace adds a second copy at the
										// negative offset.
										double offsetYMod = isDoubleBrace || MaterialHelper.IsTube(material) ? AppSettings.Default.TubeDia : 0;
										//The actual level node material used in the creation process
										var levelMaterial = isUseSwivel ? swivelClamp : rightAngleClamp;

										LayoutSides newSide = bay.SupportSide.RightSide();

										// Records the creation time of the last part's id before
										// these braces are added, so the ones created afterwards
										// can be found below.
										lastAddedPartTime = partCol.Items.LastOrDefault()?.Id.CreationTime ?? DateTime.Now;

										partCol.AddBrace(new PartInfo(start1, end1, material, baseLevel, new LayoutSides?(newSide)), levelMaterial,
                                                         xyOffset: offsetYMod);

										if (isDoubleBrace)
										{
											partCol.AddBrace(new PartInfo(start1, end1, material, baseLevel, new LayoutSides?(newSide)), levelMaterial,
                                                             xyOffset: -offsetYMod);
										}

										// The left brace mirrors the right one: it starts below
										// the left side's end node and ends at its start node.
										start1 = baseLevel
                                                .GetSideEndNode(bay.SupportSide.LeftSide())
                                                .OffsetZ(-bay.BaseSupportBraceNumNodes * baseLevel.NodeSpacing_v);

										end1 = baseLevel.GetSideStartNode(bay.SupportSide.LeftSide());

										partCol.AddBrace(new PartInfo(start1, end1, material, baseLevel, new LayoutSides?(bay.SupportSide.LeftSide())),
                                                         levelMaterial, xyOffset: offsetYMod);

										if (isDoubleBrace)
										{
											partCol.AddBrace(new PartInfo(start1, end1, material, baseLevel, new LayoutSides?(bay.SupportSide.LeftSide())),
                                                             levelMaterial, xyOffset: -offsetYMod);
										}

										// Tube braces added in this section are moved down by one
										// tube diameter. They are found by an id creation time
										// later than the time recorded above.
										if (MaterialHelper.IsTube(material))
										{
											//This translates the parts created so they lineup properly in plan
											partCol
                                                .GetPartsOfType(PartGroups.ScaffoldBrace)
                                                .Where(x => x.Id.CreationTime > lastAddedPartTime)
                                                .ToList().ForEach(x => x.Translate(0, 0, -AppSettings.Default.TubeDia));
										}
									}

									//Top Level Support Braces
									if (bay.TopSupportBraceType != BraceType.None)
									{
										// Top support braces apply to any qualifying bracket bay,
										// not only cantilever ones. They start above the top
										// level's right-side start node by the node count times
										// the spacing.
										var lastAddedPartTime = DateTime.Now;
										material = null;
										var topLevel = bay.Levels.TopLevel;
										Vector3 start2 = topLevel
                                            .GetSideStartNode(bay.SupportSide.RightSide())
                                            .OffsetZ(bay.TopSupportBraceNumNodes * topLevel.NodeSpacing_v);
										Vector3 end2 = topLevel.GetSideEndNode(bay.SupportSide.RightSide());

										bool isDoubleBrace = bay.TopSupportBraceType.ToString().HasString(value: "Double");

										if (!bay.TopSupportBraceType.ToString().HasString(value: "Tube"))
										{
											// Same face brace search as the base. The 4-node retry
											// here subtracts one full node spacing instead of 50;
											// for example, with spacing 500, 1975 becomes 1500.
											material = MaterialLookup.GetFaceBrace(bayWidth, (topLevel.NodeSpacing_v * bay.TopSupportBraceNumNodes) - 25);

											if (material == null && bay.TopSupportBraceNumNodes == 4)
											{
												material = MaterialLookup.GetFaceBrace(bayWidth, (topLevel.NodeSpacing_v * bay.TopSupportBraceNumNodes) - topLevel.NodeSpacing_v);
											}
										}

										if (material == null)
										{
											double dist = start2.DistanceTo(end2);
											material = MaterialHelper.GetMaterialByLength(dist, MaterialLookup.Tubes);

											if (material == null)
											{
												Notifications.AddMaterialWarning("support brace", dist, bay);
												continue;
											}
										}

										//Do the inverse of all these for the left support brace
										bool isUseSwivel = false;

										// With isUseSwivel set to false just above, this clamp
										// block is skipped and the top braces use the right-angle
										// clamp.
										if (MaterialHelper.IsTube(material) && isUseSwivel)
										{
											//Add clamps that line up with the tubes so they look right in the plan
											double dir = bay.GetSideAngle(bay.SupportSide);
											//Left side
											Vector3 innerClampLocation1 = start2.OffsetZ(-ElementExtensions.LedgerYOffset);
											Vector3 outerClampLocation1 = innerClampLocation1.PolarOffset(bay.GetSideLength(bay.SupportSide), dir);
											Material tubeMaterial = MaterialHelper.GetMaterialByLength(innerClampLocation1.DistanceTo(outerClampLocation1),
                                                                                                       MaterialLookup.TubesAndLedgers);

											if (tubeMaterial != null)
											{
												partCol.AddTubeClamps(new PartInfo(innerClampLocation1, outerClampLocation1, tubeMaterial, topLevel, new LayoutSides?(bay.SupportSide)),
                                                                      swivelClamp, PartGroups.ScaffoldMisc);

												var oldTube = partCol.GetLastPartOfType(PartGroups.ScaffoldSwivel);
												partCol.AddClamp(innerClampLocation1, swivelClamp, oldTube, topLevel);
												partCol.AddClamp(outerClampLocation1, swivelClamp, oldTube, topLevel);

												//right side
												innerClampLocation1 = end2.OffsetZ(-ElementExtensions.LedgerYOffset);
												outerClampLocation1 = innerClampLocation1.PolarOffset(bay.GetSideLength(bay.SupportSide), dir);

												partCol.AddTubeClamps(new PartInfo(innerClampLocation1, outerClampLocation1, tubeMaterial, topLevel, new LayoutSides?(bay.SupportSide)),
                                                                      swivelClamp, PartGroups.ScaffoldMisc);

												oldTube = partCol.GetLastPartOfType(PartGroups.ScaffoldSwivel);
												partCol.AddClamp(innerClampLocation1, swivelClamp, oldTube, topLevel);
												partCol.AddClamp(outerClampLocation1, swivelClamp, oldTube, topLevel);
											}
										}

										//Top level is to the right
										double offsetYMod = isDoubleBrace || MaterialHelper.IsTube(material) ? AppSettings.Default.TubeDia : 0;
										var levelMaterial = isUseSwivel ? swivelClamp : rightAngleClamp;

										LayoutSides newSide = bay.SupportSide.RightSide();

										lastAddedPartTime = partCol.Items.LastOrDefault()?.Id.CreationTime ?? DateTime.Now;
										partCol.AddBrace(new PartInfo(start2, end2, material, topLevel, new LayoutSides?(newSide)), levelMaterial,
                                                         xyOffset: offsetYMod);

										if (isDoubleBrace)
										{
											partCol.AddBrace(new PartInfo(start2, end2, material, topLevel, new LayoutSides?(newSide)), levelMaterial,
                                                             xyOffset: -offsetYMod);
										}

										//Top level is to the left
										newSide = bay.SupportSide.LeftSide();
										start2 = topLevel
                                            .GetSideEndNode(newSide)
                                            .OffsetZ(bay.TopSupportBraceNumNodes * topLevel.NodeSpacing_v);
										end2 = topLevel.GetSideStartNode(newSide);

										partCol.AddBrace(new PartInfo(start2, end2, material, topLevel, new LayoutSides?(newSide)), levelMaterial,
                                                         xyOffset: offsetYMod);

										if (isDoubleBrace)
										{
											partCol.AddBrace(new PartInfo(start2, end2, material, topLevel, new LayoutSides?(newSide)), levelMaterial,
                                                             xyOffset: -offsetYMod);
										}

										if (MaterialHelper.IsTube(material))
										{
											//This translates the parts created so they lineup properly in plan
											partCol
                                                .GetPartsOfType(PartGroups.ScaffoldBrace)
                                                .Where(x => x.Id.CreationTime > lastAddedPartTime)
                                                .ToList().ForEach(x => x.Translate(0, 0, -AppSettings.Default.TubeDia));
										}
									}
								}
								catch (Exception ex)
								{
									// An error in one bay is recorded and the loop goes on with
									// the next bay. Errors outside the loop are caught by the
									// outer handler below.
									Notifications.AddError($"Error adding support braces to {bay.GetElementAddress()}", ex);
								}
							}
						}
						catch (Exception ex)
						{
							Notifications.AddError("Error adding support braces", ex);
						}
					})
				};

				await Task.WhenAll(tasks);
				Parts.AddItems(partCol.Items);
			}
			finally
			{
				MessageEvents.LogInfo("Support braces completed");
				UpdateProgress(2);
			}
		}

		//==========================================================================================

		private async Task AddTieSupports()
		{
			var partCol = new PartFactory();

			try
			{
				await Task.Run(() =>
				{
					try
					{
						// Tie supports come from every level of active bays that have tie supports
						// and whose TieSupportSides flags are not zero.
						var tieSupportBays = ConceptModel.GetActiveBays(x => x.HasTieSupports);

						if (tieSupportBays.Count() == 0)
						{
							return;
						}

						var tieMaterial = MaterialLookup.GetMaterials(MaterialGroup.PushPullTies).FirstOrDefault();

						if (tieMaterial == null)
						{
							Notifications.AddMaterialWarning("push-pull tie");
							return;
						}

						var tieSupportBaseLevels = tieSupportBays.SelectMany(x => x.Levels.Items).Where(x => x.TieSupportSides != 0);

						foreach (BayLevel level in tieSupportBaseLevels)
						{
							try
							{
								// One push-pull tie part is made per flagged side, running from
								// that side's start node to its end node on the level, using the
								// first tie material found.
								List<LayoutSides> guardSides = level.TieSupportSides.ToList();

								foreach (LayoutSides side in guardSides)
								{
									var part = Part.CreatePart(PartGroups.ScaffoldTie, tieMaterial);
									part.SystemType = level.SystemType;
									part.ParentSide = side;
									part.StartPoint = level.GetSideStartNode(side);
									part.EndPoint = level.GetSideEndNode(side);
									part.AddRelatedElement(level);
									partCol.AddItem(part);
								}
							}
							catch (Exception ex)
							{
								Notifications.AddError($"Error adding tie supports to {level.GetElementAddress()}", ex);
							}
						}
					}
					catch (Exception ex)
					{
						Notifications.AddError("Error adding tie supports", ex);
					}
				});

				Parts.AddItems(partCol.Items);
			}
			finally
			{
				MessageEvents.LogInfo("Tie supports completed");
				UpdateProgress(2);
			}
		}

		//==========================================================================================

		private async Task AddLadders()
		{
			var partCol = new LadderBuilder() { Assembly = this };

			try
			{
				// The bays are filtered by whether they have any ladder run. The run list below
				// keeps only active runs and is used just for the material warnings.
				var baysWithLadders = ConceptModel.GetActiveBays(x => x.LadderRuns.Any());
				var activeLadderRuns = baysWithLadders.SelectMany(x => x.LadderRuns.Items).Where(x => x.IsActive);

				if (baysWithLadders.Count() == 0)
				{
					return;
				}

				await Task.Run(() =>
				{
					try
					{
						// Missing cage, coupler or bracket material only adds a warning, and the
						// run loop still goes ahead. Cages are skipped later when no cage material
						// exists.
						IEnumerable<Material> ladderCageMaterials = MaterialLookup.GetMaterials(MaterialGroup.LadderCages);

						if (ladderCageMaterials.IsNullOrEmpty())
						{
							if (activeLadderRuns.Any(x => x.AddLadderCage))
							{
								Notifications.AddMaterialWarning("ladder cage");
							}
						}

						Material ladderCouplerMaterial = MaterialLookup.GetMaterials(MaterialGroup.LadderCouplers).FirstOrDefault();

						if (ladderCouplerMaterial == null)
						{
							if (activeLadderRuns.Any(x => x.IsInclined && !x.IsInclined))
							{
								Notifications.AddMaterialWarning("ladder coupler");
							}
						}

						IEnumerable<Material> ladderBracketMaterials = MaterialLookup.GetMaterials(MaterialGroup.LadderBrackets);

						if (ladderBracketMaterials.IsNullOrEmpty())
						{
							if (baysWithLadders.Any(x => x.InclinedLadders == false))
							{
								Notifications.AddMaterialWarning("ladder bracket");
							}
						}

						Material clampMaterial = MaterialLookup.RightAngleClamps.GetFirst() ?? MaterialLookup.SwivelClamps.GetFirst() ??
                                                 MaterialLookup.Clamps.GetFirst();

						// Caches the usable ladder tube materials per material group. The list
						// chosen for the first run of a group is reused for every later run with
						// that group.
						Dictionary<MaterialGroup, List<Material>> tubeLookup = new Dictionary<MaterialGroup, List<Material>>();
						foreach (Bay bay in baysWithLadders)
						{
							// Runs marked Skip are ignored, and runs with LadderMaterial.Other are
							// passed over without a warning.
							foreach (LadderRun ladRun in bay.LadderRuns.Items.Where(x => x.Skip == false))
							{
								try
								{
									if (ladRun.LadderMaterial == LadderMaterial.Other)
									{
										continue;
									}

									MaterialGroup groupType = MaterialHelper.GetLadderMaterialGroup(ladRun.LadderMaterial);

									// Inclined aluminium ladders use the aluminium ladder tube
									// group instead of the group mapped from their ladder
									// material.
									if (ladRun.LadderMaterial == LadderMaterial.Au && ladRun.IsInclined)
									{
										groupType = MaterialGroup.AluminumLadderTubes;
									}

									if (!tubeLookup.ContainsKey(groupType))
									{
										// Only materials with a length greater than 1 are kept. An
										// empty result adds a warning and skips the run, and the
										// group is not cached, so the next run of that group looks
										// it up again.
										List<Material> items = MaterialLookup.GetMaterials(groupType).Where(x => x.Length.Result() > 1).ToList();
										if (items.IsNullOrEmpty())
										{
											Notifications.AddMaterialWarning(groupType.GetDescription(), bay);
											continue;
										}

										if (ladRun.IsInclined == false)
										{
											// For vertical ladders, materials are grouped by width
											// plus LedgerYOffset, rounded by 10. When more than
											// one width group exists, the list is narrowed to
											// materials matching the run's system type if more
											// than one matches. Otherwise the first group by key
											// is taken, for example the 400 group before the 450
											// group.
											var distinctItems = items.GroupBy(x => (x.Width.Result() + ElementExtensions.LedgerYOffset).RoundBy(10)).OrderBy(x => x.Key);
											if (distinctItems.Count() > 1)
											{
												if (items.Count(x => x.SystemTypes == ladRun.SystemType) > 1)
												{
													items = items.Where(x => x.SystemTypes == ladRun.SystemType).ToList();
												}
												else
												{
													items = distinctItems.First().ToList();
												}
											}
										}

										tubeLookup.Add(groupType, items);
									}

									if (ladRun.IsInclined)
									{
										partCol.AddInclinedLadders(ladRun, tubeLookup[groupType],
                                                                   MaterialHelper.GetLadderBracket(ladRun.LadderMaterial, ladderBracketMaterials), ladderCouplerMaterial);
									}
									else
									{
										partCol.AddVerticalLadders(ladRun, tubeLookup[groupType],
                                                                   MaterialHelper.GetLadderBracket(ladRun.LadderMaterial, ladderBracketMaterials));
									}

									// Support tubes are only for non-aluminium ladders running
									// across, or inside and vertical, or outside and inclined.
									if (ladRun.LadderMaterial != LadderMaterial.Au)
									{
										if (ladRun.LadderOrientation == AlignDirection.Across ||
											(ladRun.IsInside && !ladRun.IsInclined || ladRun.IsInclined && !ladRun.IsInside))
										{
											partCol.AddSupportTubes(ladRun, MaterialLookup.Tubes, clampMaterial);
										}
									}

									if (ladRun.CanAddLadderCage)
									{
										if (ladderCageMaterials.IsNullOrEmpty() == false)
										{
											// Cage width is taken from the first cached tube
											// material, else the first cage material. If neither
											// has a width, 304.8 is used.
											var width = (tubeLookup[groupType].FirstOrDefault()?.Width).Result() ?? ladderCageMaterials.FirstOrDefault()?.Width.Result() ??
                                                        304.8; //Use the width of the previous line or use 12-in
											partCol.AddLadderCages(ladRun, ladderCageMaterials, width);
										}
									}

									// An inclined ladder inside the bay that starts above the
									// first level marks its start level as planked. This is why
									// the decks stage waits for ladders.
									if (ladRun.IsInside == true && ladRun.IsInclined == true && ladRun.StartLevelIndex != 0)
									{
										BayLevel lvl = bay.Levels.GetFirst(x => x.Index == ladRun.StartLevelIndex);

										lvl.IsPlanked = true;
									}
								}
								catch (Exception ex)
								{
									Notifications.AddError($"Error adding ladders at {ladRun.GetElementAddress()}", ex);
								}
							}
						}
					}
					catch (Exception ex)
					{
						Notifications.AddError("Error adding ladders", ex);
					}
				});

				Parts.AddItems(partCol.Items);
			}
			finally
			{
				MessageEvents.LogInfo("Ladders completed");
				UpdateProgress(5);
			}
		}

		//==========================================================================================

		private async Task AddNettings()
		{
			var partCol = new PartFactory() { Assembly = this };

			try
			{
				await Task.Run(() =>
				{
					try
					{
						// When no netting material exists, a new active material with part number
						// NETTING is created and saved, so netting parts always have a material.
						Material nettingMaterial = MaterialLookup.GetMaterials(MaterialGroup.NettingMaterials).FirstOrDefault();
						if (nettingMaterial == null)
						{
							nettingMaterial = new Material() { Id = ObjectId.NewObjectId(), MaterialGroup = MaterialGroup.NettingMaterials, Active = true, PartNumber = "NETTING", SystemTypes = 0 };
							nettingMaterial.Save();
						}

						IEnumerable<Bay> bays = ConceptModel.GetActiveBays().Where(x => x.HasNetting());

						// Creates one netting part from four corner points. Note that TopEndPoint
						// takes the top-left corner and TopStartPoint the top-right.
						void AddNetting(Dictionary<LayoutCorners, Vector3> points, IBayElementModel relatedElement, SystemTypes systemType)
						{
							//Add regular face points
							Part newPart = Part.CreatePart(PartGroups.ScaffoldNetting, nettingMaterial);
							newPart.SystemType = systemType;
							newPart.StartPoint = points[LayoutCorners.BottomLeft];
							newPart.EndPoint = points[LayoutCorners.BottomRight];
							newPart.TopEndPoint = points[LayoutCorners.TopLeft];
							newPart.TopStartPoint = points[LayoutCorners.TopRight];
							newPart.AddRelatedElement(relatedElement);

							//Add area property
							double area = new Quad3(points.Values).Area();
							// When the quad area is close to zero, width times height is used
							// instead: bottom-left to bottom-right, times bottom-right to
							// top-left. For example, 2000 by 1000 gives 2,000,000 mm2.
							if (area.Is0(Tolerances.LinearLocalTolerance))
							{
								area = points[LayoutCorners.BottomLeft].DistanceTo(points[LayoutCorners.BottomRight]) * points[LayoutCorners.BottomRight].DistanceTo(points[LayoutCorners.TopLeft]);
							}

							newPart.CustomOptions.AddItem(new CustomProperty { Key = "Area", Value = FxValue.Create(area, "mm2") });

							partCol.AddItem(newPart);
						}

						foreach (Bay bay in bays)
						{
							try
							{
								// Bottom and top netting over the whole bay need exactly four
								// verticals, and bottom netting is also skipped for bracket bays.
								if (bay.BottomNetting && bay.Verticals.Count() == 4 && !bay.IsBracketBay)
								{
									var points = bay.Verticals.GetBottomEndPoints();
									AddNetting(points, bay.Levels.BaseLevel, bay.SystemType);
								}

								if (bay.TopNetting && bay.Verticals.Count() == 4)
								{
									var points = bay.Verticals.GetTopEndPoints();
									AddNetting(points, bay.Levels.TopLevel, bay.SystemType);
								}

								var baseEndPoints = bay.Verticals.GetBaseJackPoints();
								var topEndPoints = bay.Verticals.GetTopEndPoints();

								// Side netting is made for every active side on each level whose
								// NettingSides include that side. The corners are the side's nodes
								// from node 0 up to the level's largest node count.
								foreach (LayoutSides side in TransformLayout.AllLayoutSides.ToList())
								{
									if (bay.SideSettings[side].IsActive)
									{
										(BayVertical vert1, BayVertical vert2) = bay.Verticals.GetSideVerticals(side);

										foreach (BayLevel level in bay.Levels.Where(x => x.NettingSides.HasFlag(side)).ToList())
										{
											Dictionary<LayoutCorners, Vector3> points = new Dictionary<LayoutCorners, Vector3>
											{
												//Always add the base end points
												[LayoutCorners.BottomLeft] = level.GetSideStartNode(side),
												[LayoutCorners.BottomRight] = level.GetSideEndNode(side),
												[LayoutCorners.TopLeft] = level.GetSideEndNode(side, level.GetMaxNumNodes()),
												[LayoutCorners.TopRight] = level.GetSideStartNode(side, level.GetMaxNumNodes())
											};

											// On the base level the bottom corners move down to
											// the verticals' bottom ends. On the top level the top
											// corners move up to their top ends.
											if (level.IsBaseLevel())
											{
												points[LayoutCorners.BottomLeft] = vert1.BottomEnd;
												points[LayoutCorners.BottomRight] = vert2.BottomEnd;
											}
											else if (level.IsTopLevel())
											{
												points[LayoutCorners.TopRight] = vert1.TopEnd;
												points[LayoutCorners.TopLeft] = vert2.TopEnd;
											}

											AddNetting(points, level, bay.SystemType);
										}
									}
								}

								// Levels with their own bottom netting get one more part spanning
								// the level's base points.
								foreach (BayLevel level in bay.Levels.Where(x => x.BottomNetting.GetValueOrDefault()).ToList())
								{
									Dictionary<LayoutCorners, Vector3> points = level.GetBasePoints();

									AddNetting(points, level, bay.SystemType);
								}
							}
							catch (Exception ex)
							{
								Notifications.AddError($"Error adding netting to {bay.GetElementAddress()}", ex);
							}
						}
					}
					catch (Exception ex)
					{
						Notifications.AddError("Error adding netting", ex);
					}
				});

				Parts.AddItems(partCol.Items);
			}
			finally
			{
				MessageEvents.LogInfo("Netting completed");
				UpdateProgress(2);
			}
		}

		//==========================================================================================

		private async Task AddDecks()
		{
			try
			{
				var tasks = new List<Task<DeckBuilder>>();

				foreach (IEnumerable<Bay> group in activeBayGroups)
				{
					//Create the special corner decks and return the rest
					var bays = group.Where(x => x.IsPlanked() && x.CanBeBuilt());

					var cornerDeckBays = bays.Where(x => x.IsCornerDeck).ToList();

					if (cornerDeckBays.Any())
					{
						// Without corner plank material, corner decks get a warning and no parts.
						// Those bays are still left out of the regular planks below.
						if (MaterialLookup[MaterialGroup.CornerPlanks].IsNullOrEmpty())
						{
							Notifications.AddMaterialWarning("corner deck");
						}
						else
						{
							tasks.Add(Task.Run(() =>
							{
								var col = new DeckBuilder() { Assembly = this };

								try
								{
									foreach (BayLevel level in cornerDeckBays.SelectMany(x => x.Levels.GetPlankedLevels()).Where(x => x.IsActive && x.IsCornerDeck))
									{
										col.AddCornerDeck(level);
									}
								}
								catch (Exception ex)
								{
									Notifications.AddError("Error adding planks", ex);
								}

								return col;
							}));
						}
					}

					//Create regular decks
					var planks = bays.Except(cornerDeckBays).Where(x => x.GetBaseArea() > 100000).ToList();
					if (planks.IsNullOrEmpty() == false && MaterialLookup.Planks.IsNullOrEmpty() == false)
					{
						var bayList = ListHelper.SplitList(planks.ToList(), 10);
						foreach (IEnumerable<Bay> subGroup in bayList)
						{
							tasks.Add(Task.Run(() =>
							{
								var col = new DeckBuilder() { Assembly = this };

								try
								{
									foreach (Bay bay in subGroup)
									{
										// Levels marked Skip get no planks.
										foreach (BayLevel level in bay.Levels.GetPlankedLevels().Where(x => x.Skip == false).ToList())
										{
											col.AddBayLevelPlanks(level);
										}
									}
								}
								catch (Exception ex)
								{
									Notifications.AddError("Error adding planks", ex);
								}

								return col;
							}));
						}
					}
				}

				await Task.WhenAll(tasks.ToArray());

				AddParts(tasks.SelectMany(x => x.Result.Items));
			}
			finally
			{
				MessageEvents.LogInfo("Decks completed");
				UpdateProgress(10);
			}
		}

		//==========================================================================================

		private async Task AddLiftOffPreventers()
		{
			var partCol = new PartFactory() { Assembly = this };

			await Task.Run(() =>
			{
				try
				{
					// Transoms are found among the horizontal parts already in Parts, by their
					// HorizontalUse option.
					List<Part> transoms = Parts.GetPartsOfType(PartGroups.ScaffoldHorizontal).Where(x => x.CustomOptions?.HorizontalUse == HorizontalUse.Transom).ToList();

					if (transoms.IsNullOrEmpty())
						return;

					var preventerMaterials = MaterialLookup.GetMaterials(MaterialGroup.LiftOffPreventers).ToList();
					// Ringlock levels that are planked with anything other than a catwalk may get
					// preventers.
					var preventerLevels = ConceptModel.GetActiveBayLevels(x => x.SystemType == SystemTypes.Ringlock && x.IsPlanked && x.PlankType != PlankType.Catwalk);

					List<Part> preventerPairs = new List<Part>();

					foreach (BayLevel level in preventerLevels)
					{
						// Checks the bearer side and then the opposite side. A transom counts when
						// its base points lie within 25 of that side's nodes. It is skipped when
						// it is already listed, when the side has a toe board, or on the base
						// level of a stair landing bay.
						LayoutSides side = level.GetBearerSide();

						Part foundPart = transoms.FirstOrDefault(
                            x => x.BasePointsEqual(level.GetSideStartNode(side), level.GetSideEndNode(side), 25));

						if (foundPart != null && !preventerPairs.Contains(foundPart) && !level.ToeBoardSides.HasFlag(side))
						{
							if (!level.IsBaseLevel() || !level.ParentBay.IsStairLandingBay)
								preventerPairs.Add(foundPart);
						}

						side = side.OppositeSide();

						foundPart = foundPart = transoms.FirstOrDefault(
							x => x.BasePointsEqual(level.GetSideStartNode(side), level.GetSideEndNode(side), 25));

						if (foundPart != null && !preventerPairs.Contains(foundPart) && !level.ToeBoardSides.HasFlag(side))
						{
							if (!level.IsBaseLevel() || !level.ParentBay.IsStairLandingBay)
								preventerPairs.Add(foundPart);
						}
					}

					if (preventerPairs.IsNullOrEmpty())
						return;

					if (preventerMaterials.IsNullOrEmpty())
					{
						Notifications.AddMaterialWarning("lift-off preventers");
						return;
					}

					foreach (Part transom in preventerPairs)
					{
						// A preventer needs a material whose length is within 25 of the transom's
						// length; transoms without one get no part and no warning. The part is
						// placed 25 above the transom.
						Material preventerMaterial = preventerMaterials.FirstOrDefault(x => x.Length.Result().Eq(transom.Length, 25));
						if (preventerMaterial != null)
						{
							Part newPart = Part.CreatePart(PartGroups.ScaffoldLiftOffPreventer, preventerMaterial);
							newPart.StartPoint = transom.StartPoint.OffsetZ(25);
							newPart.EndPoint = transom.EndPoint.OffsetZ(25);
							newPart.SystemType = transom.SystemType;
							partCol.AddItem(newPart);
						}
					}
				}
				catch (Exception ex)
				{
					Notifications.AddError("Error adding lift-off preventers", ex);
				}
			});

			Parts.AddItems(partCol.Items);
		}

		//==========================================================================================

		private async Task AddToeBoards()
		{
			try
			{
				// Without toe board material the stage records an error and returns. Otherwise
				// each bay group gets its own factory task, and all parts are added once every
				// task ends.
				if (MaterialLookup.ToeBoards.IsNullOrEmpty())
				{
					Notifications.AddError("Unable to find any toeboard material");
					return;
				}

				var tasks = new List<Task<PartFactory>>();
				foreach (IEnumerable<Bay> group in activeBayGroups)
				{
					tasks.Add(Task.Run(async () =>
					{
						var col = new PartFactory() { Assembly = this };
						await col.AddToeBoardParts(group);

						return col;
					}));
				}

				await Task.WhenAll(tasks);

				AddParts(tasks.SelectMany(x => x.Result.Items));
			}
			finally
			{
				MessageEvents.LogInfo("Toe-boards completed");
				UpdateProgress(5);
			}
		}

		//==========================================================================================

		private void AddParts(IEnumerable<Part> parts)
		{
			// Bulk add into Parts, used by the stages that merge results from several factories.
			Parts.AddItems(parts);
		}

		//==========================================================================================

		private async Task AddStairs()
		{
			StairBuilder partCol = null;
			IEnumerable<Bay> stairBays = null;

			try
			{
				// Stairs are built only for active stair bays. With none, the builder is never
				// created and the finally block still reports progress.
				stairBays = ConceptModel.GetActiveBays(x => x.IsStairBay);

				if (stairBays.IsNullOrEmpty())
				{
					return;
				}

				partCol = new StairBuilder() { Assembly = this };

				await Task.Run(() =>
				{
					try
					{
						//Construct the data needed by the stair builder once
						partCol.StairMaterials = StairMaterialSet.GetStairMaterials();
						if (partCol.StairMaterials.IsNullOrEmpty())
						{
							Notifications.AddMaterialWarning("stair materials");
						}

						// The handrail post is the first access vertical with the HandRail option.
						// Failing that, it tries the GapDeck and then the Ledger option, and
						// finally a vertical post of length 1000.
						var accessVertical = MaterialLookup.AccessVerticals.FirstOrDefault(x => x.HasOptionValue(VerticalType.HandRail.ToString())) ??
                                             MaterialLookup.AccessVerticals.FirstOrDefault(x => x.HasOptionValue(VerticalType.GapDeck.ToString())) ??
											 MaterialLookup.AccessVerticals.FirstOrDefault(x => x.HasOptionValue(VerticalType.Ledger.ToString())) ??
											 MaterialLookup.VerticalPosts.FirstOrDefault(x => x.LengthEquals(1000));

						partCol.HandrailPost = accessVertical;
						// Only gap decks and steps with a stair support type other than None are
						// offered to the builder.
						partCol.GapDecks = MaterialLookup[MaterialGroup.GapDecksAndSteps].Where(x => x.CustomOptions.StairSupportType != StairSupportType.None).ToList();

						foreach (Bay bay in stairBays)
						{
							partCol.AddStairMaterials(bay);
						}

						//Compact stairs all have a stair tower too
						var stairTowers = ConceptModel.Structures.Items.Where(x => x.StructureType == StructureType.StairTower);

						// Stair towers with compact stairs get extra compact stair materials.
						// Towers with AddStepDownBracket set get a step-down bracket.
						foreach (StairTower stairTower in stairTowers.OfType<StairTower>().Where(x => x.CompactStairs))
						{
							partCol.AddCompactStairMaterials(stairTower);
						}

						//Add step down brackets for all stair towers with the setting turned on
						foreach (StairTower stairTower in stairTowers.OfType<StairTower>().Where(x => x.StairOptions?.AddStepDownBracket == true))
						{
							partCol.AddStairStepDownBracket(stairTower);
						}
					}
					catch (Exception ex)
					{
						Notifications.AddError("Error adding stairs", ex);
					}
				});

				Parts.AddItems(partCol.Items);
			}
			finally
			{
				MessageEvents.LogInfo("Stair parts completed");
				UpdateProgress(5);
			}
		}

		//==========================================================================================

		private async Task AddBoilerParts()
		{
			try
			{
				var boilerScaffolds = ConceptModel.Structures.Items.OfType<BoilerScaffold>().ToList();

				if (boilerScaffolds.IsNullOrEmpty())
				{
					return;
				}

				var customBoilerObjects = ConceptModel.GetActiveCustomObjects(x => x.ObjectType == CustomObjectTypes.BoilerObject);

				foreach (BoilerScaffold scaffold in boilerScaffolds)
				{
					// Each boiler scaffold is linked to its boiler object by the stored related id
					// when there is one. Otherwise it matches the plan shape id and stores the
					// link, so later builds can use the id.
					RelatedItem relatedBoiler = scaffold.GetRelatedCustomObjects(x => x.className == "BoilerObject").GetFirst();

					if (relatedBoiler.id != null)
					{
						scaffold.BoilerObject = customBoilerObjects.GetFirst(x => x.Id == relatedBoiler.id) as BoilerObject;
					}
					else
					{
						scaffold.BoilerObject =
							customBoilerObjects.GetFirst(x => VisioHelper.AreUniqueIdsEqual(x.PlanShapeId, scaffold.PlanShapeId)) as BoilerObject;

						if (scaffold.BoilerObject != null)
						{
							scaffold.AddRelatedCustomObject(scaffold.BoilerObject);
						}
					}
				}

				BoilerBuilder partCol = new BoilerBuilder() { Assembly = this };

				await Task.Run(() =>
				{
					// Only scaffolds that ended up with a boiler object get parts.
					partCol.AddBoilerParts(boilerScaffolds.Where(x => x.BoilerObject != null));
				});

				Parts.AddItems(partCol.Items);
			}
			finally
			{
				MessageEvents.LogInfo("Boiler parts completed");
				UpdateProgress(5);
			}
		}

		//==========================================================================================

		private async Task AddBuildingObjects()
		{
			List<BuildingObject> buildingObjects;
			BuildingObjectFactory partCol;

			try
			{
				// Only active custom objects that are building objects are used. With none, the
				// stage returns before creating a factory.
				buildingObjects = ConceptModel.GetActiveCustomObjects().OfType<BuildingObject>().ToList();

				if (buildingObjects.IsNullOrEmpty())
				{
					return;
				}

				partCol = new BuildingObjectFactory() { Assembly = this };

				await Task.Run(() =>
				{
					try
					{
						// Process buildings first so they are added first in list
						List<BuildingObject> buildings = buildingObjects.Where(x => x.ObjectType == CustomObjectTypes.Building).ToList();

						// Objects of type Building are added first so they come first in the part
						// list. The others follow; both are limited to objects with ShowInAssembly
						// set.
						foreach (BuildingObject buildingObject in buildings)
						{
							if (buildingObject.ShowInAssembly)
							{
								partCol.AddBuildingPart(buildingObject);
							}
						}

						foreach (BuildingObject buildingObject in buildingObjects.Except(buildings).Where(x => x.ShowInAssembly))
						{
							partCol.AddBuildingPart(buildingObject);
						}
					}
					catch (Exception ex)
					{
						Notifications.AddError("Error adding building objects", ex);
					}
				});

				Parts.AddItems(partCol.Items);
			}
			finally
			{
				MessageEvents.LogInfo("Building objects completed");
				UpdateProgress(10);
			}
		}

		//==========================================================================================

		public string ToDistFx(double dist)
		{
			// Formats a distance through the shared display units.
			return DisplayUnits.ToDistanceFx(dist);
		}
	}
}
