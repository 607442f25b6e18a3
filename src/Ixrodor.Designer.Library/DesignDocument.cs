/*
 * Holds one scaffold design document: its header fields, its child models (scaffold system,
 * concept model, assembly, drawing), a bill-of-materials table and a metrics collection. Scalar
 * and child values live in the base class value store and are copied to and from a DocumentData
 * entity by MapFromEntity and MapToEntity. SaveBomTable rebuilds the stored BoM from the
 * assembly's parts, from feature part mods scaled by counts taken from the concept model, and from
 * kept user adjustments, then rewrites the material collection in the document database.
 * CalculateMetrics fills each metrics quantity through the Get* helpers, most of which pass the
 * quantity's bay filter and height limits to ConceptModel.Bays.
 */
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using LiteDB;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ixrodor.Designer.Library
{
	/// <summary>
	/// Persisted document model whose values are read and written by property name through the base
	/// GetValue and SetValue, so each property name doubles as its storage key.
	/// </summary>
	public class DesignDocument : DbEntityModel<DesignDocument, DocumentData>
	{
		public DesignDocument() { }

		protected DesignDocument(DocumentData entity)
			: base(entity)
		{ }

		protected DesignDocument(DesignDocument other)
			: base(other)
		{ }

		/// <summary>
		/// Runs the base initialization first, then creates empty BoM and metrics collections
		/// inside SuppressEvents so these assignments raise no change notifications.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			using (SuppressEvents())
			{
				BomTable = new BomCollection();
				Metrics = new MetricsCollection();
			}
		}
		/// <summary>
		/// BomTable and Metrics are plain auto-properties outside the value store, so MapToEntity
		/// and MapFromEntity never copy them into or out of DocumentData.
		/// </summary>
		public BomCollection BomTable { get; set;  }
		public MetricsCollection Metrics { get; set; }

		//document
		public string AppVersion { get => GetValue<string>(nameof(AppVersion)); set => SetValue(value, nameof(AppVersion)); }
		public string CreateVersion { get => GetValue<string>(nameof(CreateVersion)); set => SetValue(value, nameof(CreateVersion)); }
		/// <summary>
		/// With no stored value this falls back to DrawingFileName, e.g. a VisioFilePath of
		/// "C:\Plans\Unit 4.vsd" gives "Unit 4"; assigning null restores the fallback.
		/// </summary>
		public string Description { get => GetValue<string>(nameof(Description)) ?? DrawingFileName;  set => SetValue(value, nameof(Description)); }
		public string CustomerName { get => GetValue<string>(nameof(CustomerName)); set => SetValue(value, nameof(CustomerName)); }
		public string ProjectName { get => GetValue<string>(nameof(ProjectName)); set => SetValue(value, nameof(ProjectName)); }
		public string Area { get => GetValue<string>(nameof(Area)); set => SetValue(value, nameof(Area)); }
		public string TagNumber { get => GetValue<string>(nameof(TagNumber)); set => SetValue(value, nameof(TagNumber)); }
		public string ContractNumber { get => GetValue<string>(nameof(ContractNumber)); set => SetValue(value, nameof(ContractNumber)); }
		public string OrderNumber { get => GetValue<string>(nameof(OrderNumber)); set => SetValue(value, nameof(OrderNumber)); }
		public string Location { get => GetValue<string>(nameof(Location)); set => SetValue(value, nameof(Location)); }
		public string Notes { get => GetValue<string>(nameof(Notes)); set => SetValue(value, nameof(Notes)); }
		public DateTime? CreatedOn { get => GetValue<DateTime?>(nameof(CreatedOn)); set => SetValue(value, nameof(CreatedOn)); }
		public UpgradeActions? UpgradeActions { get => GetValue<UpgradeActions?>(nameof(UpgradeActions)); set => SetValue(value, nameof(UpgradeActions)); }
		public string CreatedBy { get => GetValue<string>(nameof(CreatedBy)); set => SetValue(value, nameof(CreatedBy)); }
		public bool? RebuildRequired { get => GetValue<bool?>(nameof(RebuildRequired)); set => SetValue(value, nameof(RebuildRequired)); }
		/// <summary>
		/// ScaffoldSystem and Drawing are assigned through SetChildValue while ConceptModel and
		/// Assembly use SetValue; keep the matching setter when changing these.
		/// </summary>
		public ScaffoldSystem ScaffoldSystem { get => GetValue<ScaffoldSystem>(); set => SetChildValue(value); }
		public ConceptModel ConceptModel { get => GetValue<ConceptModel>(); set => SetValue(value); }
		public Assembly Assembly { get => GetValue<Assembly>(); set => SetValue(value); }
		public Drawing Drawing { get => GetValue<Drawing>(); set => SetChildValue(value);  }

		#region Properties
		/// <summary>
		/// Getters here read through the chain with null-conditionals and return null when a link
		/// is missing; setters go through the lookup methods, which create a ScaffoldSystem or
		/// Drawing when none is set.
		/// </summary>
		public SystemOptions SystemOptions
		{
			get => ScaffoldSystem?.SystemOptions;
			set => GetScaffoldSystem().SystemOptions = value;
		}

		public UnitOptions UnitOptions
		{
			get => SystemOptions?.UnitOptions;
			set => GetSystemOptions().UnitOptions = value;
		}

		public UnitSystem? UnitSystem
		{
			// The getter reads UnitSystem from ScaffoldSystem directly while the setter writes it
			// into UnitOptions through GetUnitOptions.
			get => ScaffoldSystem?.UnitSystem;
			set => GetUnitOptions().UnitSystem = value;
		}

		public string Manufacturer
		{
			get => SystemOptions?.Manufacturer;
			set => GetSystemOptions().Manufacturer = value;
		}

		public SystemTypes SystemType
		{
			// Falls back to the application-wide SettingsManager.SystemType when the document has
			// no system options, so this never returns null.
			get => SystemOptions?.SystemType ?? SettingsManager.SystemType;
			set => GetSystemOptions().SystemType = value;
		}

		public string VisioFilePath
		{
			get => Drawing?.VisioFilePath;
			set => GetDrawing().VisioFilePath = value;
		}

		/// <summary>
		/// Path.GetFileNameWithoutExtension returns null for a null path, so this is null when no
		/// drawing or path is set.
		/// </summary>
		public string DrawingFileName => System.IO.Path.GetFileNameWithoutExtension(VisioFilePath);
		#endregion

		#region DbEntity overrides
		/// <summary>
		/// Stamps the saving application's version and the drawing's last write time before the
		/// base save persists the document; GetDrawing creates a Drawing if none exists so the
		/// timestamp always has a target.
		/// </summary>
		public override void Save()
		{
			// The reflection type is fully qualified so the name does not resolve to this class's
			// Assembly property; the assembly version is only used when AppSettings.ProductVersion
			// is null.
			AppVersion = AppSettings.ProductVersion?.ToString() ?? System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
			GetDrawing().LastWriteTime = DateTime.Now;
			base.Save();
		}

		/// <summary>
		/// Copies each DocumentData field onto its property and rebuilds the four child models with
		/// their static CreateFrom factories; the base mapping runs only after these fields are
		/// set.
		/// </summary>
		public override void MapFromEntity(DocumentData entity)
		{
			Id = entity.id;
			AppVersion = entity.appVersion;
			CreateVersion = entity.createVersion;
			Description = entity.description;
			CreatedBy = entity.createdBy;
			CreatedOn = entity.createdOn;
			UpgradeActions = entity.upgradeActions;
			ProjectName = entity.project;
			Area = entity.area;
			TagNumber = entity.tagNo;
			ContractNumber = entity.contractNo;
			OrderNumber = entity.orderNo;
			CustomerName = entity.customer;
			Location = entity.location;
			Notes = entity.notes;
			RebuildRequired = entity.rebuild;
			ConceptModel = ConceptModel.CreateFrom(entity.conceptModel);
			Assembly = Assembly.CreateFrom(entity.assembly);
			ScaffoldSystem = ScaffoldSystem.CreateFrom(entity.scaffoldSystem);
			Drawing = Drawing.CreateFrom(entity.drawing);
			base.MapFromEntity(entity);
		}

		/// <summary>
		/// Runs the base mapping first, then writes every stored property and child model onto
		/// Entity; a null child leaves its entity field null because of the null-conditional
		/// MapAndGetEntity call.
		/// </summary>
		public override void MapToEntity()
		{
			base.MapToEntity();
			// A document without an Id gets a new ObjectId that is written back to Id as well, so
			// the model and its entity keep the same key on later saves.
			Entity.id = Id ?? (Id = ObjectId.NewObjectId());
			Entity.appVersion = GetProperty(() => AppVersion);
			Entity.createVersion = GetProperty(() => CreateVersion);
			Entity.description = GetProperty(() => Description);
			Entity.createdBy = GetProperty(() => CreatedBy);
			Entity.createdOn = GetProperty(() => CreatedOn);
			Entity.project = GetProperty(() => ProjectName);
			Entity.customer = GetProperty(() => CustomerName);
			Entity.location = GetProperty(() => Location);
			Entity.notes = GetProperty(() => Notes);
			Entity.area = GetProperty(() => Area);
			Entity.tagNo = GetProperty(() => TagNumber);
			Entity.contractNo = GetProperty(() => ContractNumber);
			Entity.orderNo = GetProperty(() => OrderNumber);
			Entity.rebuild = GetProperty(() => RebuildRequired);
			Entity.upgradeActions = GetProperty(() => UpgradeActions);
			Entity.drawing = GetProperty(() => Drawing)?.MapAndGetEntity();
			Entity.scaffoldSystem = GetProperty(() => ScaffoldSystem)?.MapAndGetEntity();
			Entity.conceptModel = GetProperty(() => ConceptModel)?.MapAndGetEntity();
			Entity.assembly = GetProperty(() => Assembly)?.MapAndGetEntity();
		}
		#endregion

		#region Helper methods
		/// <summary>
		/// Rebuilds the whole BoM: it snapshots user adjustments, deletes all stored rows, adds one
		/// row per part material, adds feature-driven rows, re-adds the adjustments, then saves and
		/// rewrites the material data collection; problems are reported through the returned
		/// notifications rather than thrown.
		/// </summary>
		public ResultNotifications SaveBomTable()
		{
			//Local functions
			MaterialQuantity CreateMaterialQuantity(Material material, double? quantity)
			{
				//All newly created should be added by parts group
				return new MaterialQuantity
				{
					MaterialId = material.Id,
					Material = material,
					MaterialInfo = material.ToMaterialInfo(),
					AssemblyId = DbContextManager.Default.ActiveAssembly.Id,
					Quantity = quantity
				};
			};

			var results = new ResultNotifications();
			try
			{
				//Get material quantities added by the user or a quanitiy modification
				BomTable.Clear();
				// Clearing and reloading takes the snapshot from stored rows; the snapshot keeps
				// rows with a material that are not part mods and are either user added or carry a
				// non-zero QuantityMod.
				BomTable.Load();
				var materialQuantities = BomTable.GetItems().Where(x => x.Material != null && x.PartMod != true)
					.Where(x => x.UserAdded == true || (x.QuantityMod ?? 0) != 0).ToList();
				// This check comes after the snapshot but before DeleteAll, so with no assembly
				// the stored BoM is left as it was.
				if (Assembly == null)
				{
					results.AddError("Assembly is null");
					return results;
				}
				// The kept adjustments live only in the in-memory list from here on; an exception
				// before BomTable.Save leaves the stored BoM empty.
				BomTable.DeleteAll();
				BomTable.Load();
				// At this point the stored BoM has already been emptied, so a document with no
				// parts and no adjustments ends with an empty BoM and a warning.
				if (!Assembly.Parts.Any() && materialQuantities.IsNullOrEmpty())
				{
					results.AddWarning("Unable to find any parts in this drawing");
					return results;
				}

				var materials = new MaterialCollection();
				materials.Load();

				PartModList featureList = new PartModList();
				// Each material id yields one row whose quantity is the part count, e.g. 12 parts
				// sharing a material id give a quantity of 12; the material is taken from the
				// group's first part.
				foreach (var partGroup in Assembly.Parts.GetItems().GroupBy(x => x.MaterialId))
				{
					var material = partGroup.FirstOrDefault().Material;
					//The parts themselves should not be added to the BoM
					if ((material != null && material.MaterialGroup == MaterialGroup.PART_MATERIALS) ||
						partGroup.Key == null || material == null)
						continue;
					BomTable.AddItem(CreateMaterialQuantity(material, partGroup.Count()));
				}
				//Add below ground features here
				featureList = GetFeaturePartMods();
				if (featureList.Any())
				{
					foreach (var item in featureList.Items)
					{
						var material = materials.Items.FirstOrDefault(x => x.Id == item.MaterialId);
						if (material != null)
						{
							BomTable.AddItem(CreateMaterialQuantity(material, item.Quantity));
						}
						else
						{
							material = materials.Items.FirstOrDefault(x => x.PartNumberEquals(item.PartNumber));
							if (material != null)
							{
								BomTable.AddItem(CreateMaterialQuantity(material, item.Quantity));
							}
							else
							{
								results.AddWarning($"Material not found for {item}");
							}
						}
					}
				}

				//Add back any user adjustments
				if (!materialQuantities.IsNullOrEmpty())
				{
					foreach (var item in materialQuantities)
					{
						// Each kept row is marked dirty so BomTable.Save writes it again after
						// DeleteAll removed it.
						item.MarkDirty();
						//User added always get added back in
						if (item.UserAdded == true)
						{
							BomTable.AddItem(item);
						}
						else if (BomTable.Any(x => x.MaterialId == item.MaterialId))
						{
							item.Quantity = 0;
							BomTable.AddItem(item);
						}
					}
				}

				//Check for warning materials
				if (AppSettings.Default.ShowBomMaterialWarning &&
					DbContextManager.Default.Notifications.HasMissingMaterialWarning())
				{
					// The warning material is added with quantity 0 only when the setting is on
					// and a missing-material notification exists.
					var warnMaterial = materials.GetFirst(x => x.IsWarningMaterial());
					if (warnMaterial != null)
						BomTable.AddItem(CreateMaterialQuantity(warnMaterial, 0.0));
				}

				BomTable.Save();

				//Save the serialized material to the document database
				var materialData = BomTable.GetItems().Where(x => x.Material != null)
					.GroupBy(x => x.Material).Select(x => x.Key.MapAndGetEntity()).ToList();
				var database = DbContextManager.Default.GetRepository().Database;
				var collection = database.GetCollection<MaterialData>();
				collection.DeleteAll();
				collection.Insert(materialData);
			}
			catch (Exception ex)
			{
				// Any exception becomes an error notification; steps done before it, such as
				// DeleteAll, have already taken effect.
				results.AddError("Error saving BOM table", ex);
			}

			return results;
		}

		/// <summary>
		/// Builds a BoM row like SaveBomTable's local helper, but stores the amount in QuantityMod
		/// and sets PartMod, so SaveBomTable's snapshot filter leaves such rows out. Requires an
		/// active assembly in DbContextManager.Default.
		/// </summary>
		internal static MaterialQuantity CreatePartModQuantity(Material material, double? quantity)
		{
			return new MaterialQuantity
			{
				MaterialId = material.Id,
				Material = material,
				MaterialInfo = material.ToMaterialInfo(),
				AssemblyId = DbContextManager.Default.ActiveAssembly.Id,
				QuantityMod = quantity,
				PartMod = true
			};
		}

		/// <summary>
		/// Get all feature part modification based on design features that only apply for the drawing
		/// e.g. foundation or ladders run which require parts in the Bom table
		/// </summary>
		private PartModList GetFeaturePartMods()
		{
			// Loads the part mod profile from the document database; with no feature list the
			// result is empty and ConceptModel is not touched.
			PartModList featureMods = new PartModList();
			var profile = new PartModsProfile { UseDocumentDb = true };
			profile.Load(null);
			if (profile.FeaturePartModList == null || !profile.FeaturePartModList.Any())
				return featureMods;

			var bays = ConceptModel.GetActiveBays();
			var bayLevels = ConceptModel.GetActiveBayLevels();
			// Only structures that have child bays are counted, so empty towers, walls, boilers or
			// circular scaffolds add nothing.
			var structures = ConceptModel.Structures.Where(x => x.HasChildBays()).ToList();

			foreach (var item in profile.FeaturePartModList.GetItems()
				.Where(x => x.FeatureType != null && !x.PartMods.IsNullOrEmpty()))
			{
				// Features not listed in the switch keep a count of 0 and therefore add no part
				// mods.
				int count = 0;
				switch (item.FeatureType.Value)
				{
					case DesignFeature.FOUNDATION_USED:
						// Foundation is counted once whenever the profile lists it, independent of
						// the model.
						count = 1;
						break;
					case DesignFeature.STAIR_TOWERS_USED:
						count = structures.Count(x => x is StairTower);
						break;
					case DesignFeature.SCAFFOLD_WALLS_USED:
						count = structures.Count(x => x is WallScaffold);
						break;
					case DesignFeature.SCAFFOLD_BOILERS_USED:
						count = structures.Count(x => x is BoilerScaffold);
						break;
					case DesignFeature.BAYS_USED_COUNT:
						count = bays.Count();
						break;
					case DesignFeature.BAYS_REGULAR_USED_COUNT:
						count = bays.Count(x => x.IsRegularBay);
						break;
					case DesignFeature.BAYS_CONNECTOR_USED_COUNT:
						count = bays.Count(x => x.IsConnectorBay);
						break;
					case DesignFeature.BAYS_BRACKET_USED_COUNT:
						// Bays flagged as both bracket and cantilever count only under the
						// cantilever feature.
						count = bays.Count(x => x.IsBracketBay && !x.IsCantileverBay);
						break;
					case DesignFeature.BAYS_CANTILEVER_USED_COUNT:
						count = bays.Count(x => x.IsCantileverBay);
						break;
					case DesignFeature.BAYS_STAIR_USED_COUNT:
						count = bays.Count(x => x.IsStairBay);
						break;
					case DesignFeature.BAYS_STAIR_LANDING_USED_COUNT:
						count = bays.Count(x => x.IsStairLandingBay);
						break;
					case DesignFeature.BAYS_LADDER_USED_COUNT:
						// A bay counts when it has at least one ladder run that is not marked
						// Skip.
						count = bays.Where(x => !x.LadderRuns.IsNullOrEmpty())
							.Where(x => !x.LadderRuns.GetItems().All(b => b.Skip))
							.Count();
						break;
					case DesignFeature.BAY_LEVELS_USED_COUNT:
						count = bayLevels.Count();
						break;
					case DesignFeature.BAY_LEVELS_PLANKED_USED_COUNT:
						count = bayLevels.Count(x => x.IsPlanked);
						break;
					case DesignFeature.LADDER_RUN_USED_COUNT:
						// The ladder run counts below include runs marked Skip, unlike the bay
						// count above.
						count = bays.SelectMany(x => x.LadderRuns.GetItems()).Count();
						break;
					case DesignFeature.LADDER_RUN_INSIDE_USED_COUNT:
						count = bays.SelectMany(x => x.LadderRuns.GetItems()).Where(x => x.IsInside).Count();
						break;
					case DesignFeature.LADDER_RUN_OUTSIDE_USED_COUNT:
						count = bays.SelectMany(x => x.LadderRuns.GetItems()).Where(x => !x.IsInside).Count();
						break;
					case DesignFeature.LADDER_RUN_CAGE_USED_COUNT:
						count = bays.SelectMany(x => x.LadderRuns.GetItems()).Where(x => x.AddLadderCage).Count();
						break;
					case DesignFeature.BAY_LEVELS_LADDER_OUT_USED_COUNT:
						count = bayLevels.Count(x => x.HasOutsideLadderAccess());
						break;
					case DesignFeature.BAY_LEVELS_LADDER_IN_USED_COUNT:
						count = bayLevels.Count(x => x.HasInsideLadderAccess());
						break;
					case DesignFeature.TIE_SUPPORT_SIDE_LAYOUT_COUNT:
						// Sums, over levels with any tie support sides, how many entries ToList
						// yields, e.g. two entries on each of three levels gives 6.
						count = bayLevels.Where(x => x.TieSupportSides != 0)
							.Sum(x => x.TieSupportSides.ToList().Count());
						break;
					case DesignFeature.TIE_SUPPORT_BAY_LEVEL_USED_COUNT:
						count = bayLevels.Count(x => x.TieSupportSides != 0);
						break;
					case DesignFeature.CIRCULAR_SCAFFOLD_USED:
						count = structures.Count(x => x is CircularScaffold);
						break;
				}

				if (count != 0)
				{
					//Create below ground part mod lists for each item
					foreach (var partMod in item.PartMods.GetItems())
					{
						// Each template mod is cloned through its entity, so multiplying the
						// quantity never changes the profile's own mod.
						var copy = PartMod.CreateFrom(partMod.CloneEntity());
						//Standard formula: Quantity = number of occurances * Bom quantity
						copy.Quantity *= count;
						featureMods.AddItem(copy);
					}
				}
			}

			return featureMods;
		}

		/// <summary>
		/// Get the current metrics collection in the document
		/// If nothing then create the default metrics collection
		/// </summary>
		public MetricsCollection GetMetricsCollection()
		{
			// A null or empty collection is replaced by a new one filled by GetOrCreateMetrics, so
			// callers get the default metric set the first time.
			if (Metrics.IsNullOrEmpty()) // Initialize leaves an empty collection
			{
				Metrics = new MetricsCollection();
				Metrics.GetOrCreateMetrics();
			}
				
			return Metrics;
		}

		/// <summary>
		/// Get and set the raw value and initial values of the metrics quantity
		/// </summary>
		public void CalculateMetrics()
		{
			// Makes sure metrics exist, then sets BaseValue for every quantity that has a type;
			// UNKNOWN and unlisted types get null.
			GetMetricsCollection();
			foreach (var quantity in Metrics.GetItems().Where(x => x.MetricsType != null))
			{
				quantity.BaseValue = quantity.MetricsType.Value switch
				{
					MetricsQuantityType.UNKNOWN => null,
					MetricsQuantityType.TOTAL_PIECES => GetTotalPieces(),
					MetricsQuantityType.TOTAL_WEIGHT => GetTotalWeight(),
					MetricsQuantityType.TOTAL_VOLUME => GetTotalVolume(quantity),
					MetricsQuantityType.TOTAL_LEG_LENGTH => GetTotalLegLength(quantity),
					MetricsQuantityType.TOTAL_DECK_AREA => GetTotalDeckArea(quantity),
					MetricsQuantityType.WORKING_SURFACE_AREA => GetWorkingSurfaceArea(quantity),
					MetricsQuantityType.EXTERNAL_SURFACE_AREA => GetExternalSurfaceAra(quantity),
					MetricsQuantityType.MAX_TOP_ELEVATION => GetTopElevation(quantity),
					MetricsQuantityType.MIN_BASE_ELEVATION => GetBaseElevation(quantity),
					MetricsQuantityType.MAX_LEG_LENGTH => GetMaxLegLength(quantity),
					MetricsQuantityType.MAX_BAY_HEIGHT => GetMaxBayHeight(quantity),
					MetricsQuantityType.TOTAL_LADDER_LENGTH => GetTotalLadderLength(quantity),
					MetricsQuantityType.TOTAL_STAIR_TOWER_HEIGHT => GetTotalStairTowerHeight(quantity),
					MetricsQuantityType.TOTAL_BAY_LEVEL_LENGTH => GetTotalBayLength(quantity),
					MetricsQuantityType.TOTAL_LEVEL_LENGTH => GetTotalLevelLength(quantity),
					MetricsQuantityType.TOTAL_DECK_LEVEL_LENGTH => GetTotalDeckLength(quantity),
					MetricsQuantityType.TOTAL_NETTING_AREA => GetTotalNettingArea(quantity),
					MetricsQuantityType.TOTAL_BAYS => GetTotalBays(quantity),
					MetricsQuantityType.TOTAL_BAY_LEVELS => GetTotalBayLevels(quantity),
					MetricsQuantityType.TOTAL_DECK_LEVELS => GetTotalDeckLevels(quantity),
					MetricsQuantityType.TOTAL_TOEBOARD_LENGTH => GetTotalToeBoardLength(),
					MetricsQuantityType.TOTAL_PLANK_LENGTH => GetTotalPlankLength(),
					MetricsQuantityType.SCAFFOLD_HEIGHT => GetScaffoldHeight(quantity),
					_ => null,
				};

				//Set the unit value to the initial value and reset the unit symbol if there happens
				//to be a value
				quantity.UnitValue = quantity.BaseValue;
				// UnitValue starts equal to BaseValue, and the unit symbol is reset only for a
				// computed value with a known unit type.
				if (quantity.BaseValue != null && quantity.UnitType != UnitType.UNKNOWN)
					quantity.ResetUnitSymbol();
			}
		}

		/// <summary>
		/// Sums over rows returned by FetchAll rather than the in-memory BomTable, treating a
		/// missing weight as 0.
		/// </summary>
		public double GetTotalWeight()
		{
			return DbEntityModelCollection<MaterialQuantity, MaterialQuantityData>
				.FetchAll()
				.Sum(x => x.TotalWeight.Result(0));
		}

		public double GetTotalPieces()
		{
			return DbEntityModelCollection<MaterialQuantity, MaterialQuantityData>
				.FetchAll()
				.Sum(x => x.TotalQuantity);
		}

		/// <summary>
		/// Requires a loaded Assembly; parts without a length add 0.
		/// </summary>
		public double GetTotalPartLength(PartGroups group)
		{
			return Assembly.Parts.GetPartsOfType(group)
				.Sum(x => x.Length.Result(0));
		}

		/// <summary>
		/// The removals go to a copy so the original list can be iterated safely; a toeboard is
		/// dropped when any related bay level or bay face excludes it from this metric.
		/// </summary>
		public double GetTotalToeBoardLength()
		{
			var allParts = Assembly.Parts.GetPartsOfType(PartGroups.TOEBOARD).ToList();
			var parts = new List<Part>(allParts);
			foreach (var part in allParts)
			{
				//Filter out excluded parts
				if (part.GetRelatedBayLevels().Any(x =>
					x.ExcludedFromMetric(MetricsQuantityType.TOTAL_TOEBOARD_LENGTH)))
				{
					parts.Remove(part);
				}
				else if (part.GetRelatedBayLevels().Any(x =>
					x.ExcludedFromMetric(MetricsQuantityType.TOTAL_TOEBOARD_LENGTH)))
				{
					parts.Remove(part);
				}
				else if (part.GetRelatedBayFaces().Any(x =>
					x.ExcludedFromMetric(MetricsQuantityType.TOTAL_TOEBOARD_LENGTH)))
				{
					parts.Remove(part);
				}
			}

			return parts.Sum(x => x.Length.Result(0));
		}

		/// <summary>
		/// Same filtering as the toeboard total, applied to deck parts and the plank length metric.
		/// </summary>
		public double GetTotalPlankLength()
		{
			var allParts = Assembly.Parts.GetPartsOfType(PartGroups.DECK).ToList();
			var parts = new List<Part>(allParts);
			foreach (var part in allParts)
			{
				//Filter out excluded parts
				if (part.GetRelatedBayLevels().Any(x =>
					x.ExcludedFromMetric(MetricsQuantityType.TOTAL_PLANK_LENGTH)))
				{
					parts.Remove(part);
				}
				else if (part.GetRelatedBayLevels().Any(x =>
					x.ExcludedFromMetric(MetricsQuantityType.TOTAL_PLANK_LENGTH)))
				{
					parts.Remove(part);
				}
				else if (part.GetRelatedBayFaces().Any(x =>
					x.ExcludedFromMetric(MetricsQuantityType.TOTAL_PLANK_LENGTH)))
				{
					parts.Remove(part);
				}
			}

			return parts.Sum(x => x.Length.Result(0));
		}

		/// <summary>
		/// A null quantity passes a null bay filter to the bay collection.
		/// </summary>
		public double GetTotalFootPrint(MetricsQuantity quantity)
		{
			return ConceptModel.Bays.GetTotalFootPrint(quantity?.GetBayFilter());
		}

		/// <summary>
		/// A null quantity or unset limits measure from grade to the top guardrail stage maximum.
		/// </summary>
		public double GetTotalVolume(MetricsQuantity quantity)
		{
			return ConceptModel.Bays.GetTotalVolume(
				quantity?.GetBayFilter(),
				quantity?.BayBaseLimit ?? BayBaseTarget.GRADE,
				quantity?.BayTopLimit ?? BayTopTarget.TOP_OF_GUARDRAIL_STAGE_MAX);
		}

		/// <summary>
		/// From a filter calculate the total number of bays
		/// </summary>
		public int GetTotalBays(MetricsQuantity quantity)
		{
			return ConceptModel.Bays.GetTotalBays(quantity?.GetBayFilter());
		}

		public int GetTotalBayLevels(MetricsQuantity quantity)
		{
			return ConceptModel.Bays.GetTotalBayLevels(quantity?.GetBayFilter());
		}

		public int GetTotalDeckLevels(MetricsQuantity quantity)
		{
			return ConceptModel.Bays.GetTotalDeckLevels(quantity?.GetBayFilter());
		}
		/// <summary>
		/// Accumulate the area based on deck levels being created
		/// </summary>
		public double GetTotalDeckArea(MetricsQuantity quantity)
		{
			return ConceptModel.Bays.GetTotalDeckArea(quantity?.GetBayFilter());
		}

		/// <summary>
		/// From a filter calculate the hieight of the highest scaffold based on the height datum
		/// </summary>
		public double GetMaxBayHeight(MetricsQuantity quantity, MetricsAggregateFunction aggFunc = MetricsAggregateFunction.MAX_VALUE)
		{
			// Uses the same grade and guardrail defaults as the volume; CalculateMetrics calls
			// this with the default MAX_VALUE aggregate.
			return ConceptModel.Bays.GetMaxBayHeight(quantity?.GetBayFilter(),
				quantity?.BayBaseLimit ?? BayBaseTarget.GRADE,
				quantity?.BayTopLimit ?? BayTopTarget.TOP_OF_GUARDRAIL_STAGE_MAX,
				aggFunc
			);
		}

		public double GetScaffoldHeight(MetricsQuantity quantity, MetricsAggregateFunction aggFunc = MetricsAggregateFunction.MAX_VALUE)
		{
			return ConceptModel.Bays.GetMaxScaffoldHeight(quantity?.GetBayFilter(),
				quantity?.BayBaseLimit ?? BayBaseTarget.GRADE,
				quantity?.BayTopLimit ?? BayTopTarget.TOP_OF_GUARDRAIL_STAGE_MAX,
				aggFunc
			);
		}

		/// <summary>
		/// From a filter calculate the lowest elevation of any standards based on the base limit option
		/// </summary>
		public double GetBaseElevation(MetricsQuantity quantity, MetricsAggregateFunction aggFunc = MetricsAggregateFunction.MIN_VALUE)
		{
			// Unlike the height metrics, the base elevation defaults to the base plate and
			// aggregates with MIN_VALUE.
			return ConceptModel.Bays.GetBaseElevation(quantity?.GetBayFilter(),
				quantity?.BayBaseLimit ?? BayBaseTarget.BASE_PLATE,
				aggFunc);
		}

		/// <summary>
		/// From a filter calculate the highest elevation of any standards based on the top limit option
		/// </summary>
		public double GetTopElevation(MetricsQuantity quantity, MetricsAggregateFunction aggFunc = MetricsAggregateFunction.MAX_VALUE)
		{
			// The top elevation defaults to the top edge curb stage rather than the guardrail
			// stage used by the height metrics.
			return ConceptModel.Bays.GetTopElevation(quantity?.GetBayFilter(),
				quantity?.BayTopLimit ?? BayTopTarget.TOP_OF_TOP_EDGE_CURB_STAGE,
				aggFunc);
		}

		/// <summary>
		/// From filter calculate the highest leg length count of the bays
		/// </summary>
		public double GetMaxLegLength(MetricsQuantity quantity)
		{
			// Leg lengths default to the range from base plate to top of scaffold, as in
			// GetTotalLegLength.
			return ConceptModel.Bays.GetMaxLegLength(quantity?.GetBayFilter(),
				quantity?.BayBaseLimit ?? BayBaseTarget.BASE_PLATE,
				quantity?.BayTopLimit ?? BayTopTarget.TOP_OF_SCAFFOLD);
		}

		/// <summary>
		/// From a filter calculate the total leg length of the bays. Standing bays count as 1
		/// </summary>
		public double GetTotalLegLength(MetricsQuantity quantity)
		{
			return ConceptModel.Bays.GetTotalLegLength(quantity?.GetBayFilter(),				
				quantity?.BayBaseLimit ?? BayBaseTarget.BASE_PLATE,
				quantity?.BayTopLimit ?? BayTopTarget.TOP_OF_SCAFFOLD);
		}

		/// <summary>
		/// From a filter calculate the total stair tower height of the bays
		/// </summary>
		public double GetTotalStairTowerHeight(MetricsQuantity quantity)
		{
			// Passes the whole quantity, not only its bay filter, to each tower's GetTotalHeight;
			// with no towers the sum is 0.
			var towers = ConceptModel.Structures
				.Where(x => x.StructureType == StructureType.TOWERS);
			if (towers == null)
				return 0;
			return towers.Sum(x => x.GetTotalHeight(quantity));
		}

		/// <summary>
		/// From a filter calculate the total bay line length
		/// </summary>
		public double GetTotalBayLength(MetricsQuantity quantity)
		{
			return ConceptModel.Bays.GetTotalBayLength(quantity?.GetBayFilter());
		}

		public double GetTotalLevelLength(MetricsQuantity quantity)
		{
			return ConceptModel.Bays.GetTotalLevelLength(quantity?.GetBayFilter());
		}

		public double GetTotalDeckLength(MetricsQuantity quantity)
		{
			return ConceptModel.Bays.GetTotalDeckLength(quantity?.GetBayFilter());
		}

		public double GetTotalLadderLength(MetricsQuantity quantity)
		{
			return ConceptModel.Bays.GetTotalVerticalLadderLength(quantity?.GetBayFilter());
		}
		public double GetTotalOpenSideLength(MetricsQuantity quantity)
		{
			return ConceptModel.Bays.GetTotalOpenSideLength(quantity?.GetBayFilter());
		}

		/// <summary>
		/// The areas here and in GetWorkingSurfaceArea default to a sum from grade to the top
		/// guardrail stage maximum.
		/// </summary>
		public double GetExternalSurfaceAra(MetricsQuantity quantity, MetricsAggregateFunction aggFunc = MetricsAggregateFunction.SUM_VALUE)
		{
			return ConceptModel.Bays.GetExternalSurfaceAra(
				quantity?.GetBayFilter(),
				quantity?.BayBaseLimit ?? BayBaseTarget.GRADE,
				quantity?.BayTopLimit ?? BayTopTarget.TOP_OF_GUARDRAIL_STAGE_MAX,
				aggFunc
			);
		}

		public double GetWorkingSurfaceArea(MetricsQuantity quantity, MetricsAggregateFunction aggFunc = MetricsAggregateFunction.SUM_VALUE)
		{
			return ConceptModel.Bays.GetWorkingSurfaceArea(
				quantity?.GetBayFilter(),
				quantity?.BayBaseLimit ?? BayBaseTarget.GRADE,
				quantity?.BayTopLimit ?? BayTopTarget.TOP_OF_GUARDRAIL_STAGE_MAX,
				aggFunc
			);
		}

		public double GetTotalNettingArea(MetricsQuantity quantity)
		{
			return ConceptModel.Bays.GetTotalNettingArea(quantity?.GetBayFilter());
		}
		#endregion

		#region Lookups
		public SystemOptions GetSystemOptions()
		{
			return GetScaffoldSystem().GetSystemOptions();
		}

		/// <summary>
		/// A missing ScaffoldSystem is created and stored through the property, so later calls
		/// return the same instance.
		/// </summary>
		public ScaffoldSystem GetScaffoldSystem()
		{
			return GetProperty(() => ScaffoldSystem) ?? (ScaffoldSystem = new ScaffoldSystem());
		}

		public UnitOptions GetUnitOptions()
		{
			return GetSystemOptions().GetUnitOptions();
		}

		/// <summary>
		/// Creates and stores an empty Drawing when none is set; Save and the VisioFilePath setter
		/// depend on this.
		/// </summary>
		public Drawing GetDrawing()
		{
			return Drawing ?? (Drawing = new Drawing());
		}
		#endregion
	}
}
