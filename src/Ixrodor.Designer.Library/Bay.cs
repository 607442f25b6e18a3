/*
 * Models one scaffold bay that is stored as a BayData record in the LiteDB repository and mapped
 * to and from that record, together with its levels, verticals, side faces, ladder runs and a tree
 * of child bays. Its geometry comes from the verticals: side panels are built lazily into a cache,
 * and lengths, angles, bounds and RotationZ are derived from them. Any move of the verticals must
 * be followed by ResetTransforms, which clears that cache and recomputes the derived values. Most
 * options read a local setting first, then the parent model's, then SettingsManager, and their
 * setters write into this bay's own options. Ledger and guardrail materials are looked up by side
 * length, cached in the side options, and any shortfall is posted to the notifications as a
 * warning. Elevation setters move the whole bay, while the SetTop/SetBase elevation methods add or
 * remove levels to fit.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using FluentValidation;
using LiteDB;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using static Ixrodor.Designer.Math3D.MathLib;

namespace Ixrodor.Designer.Library
{
	/// <summary>
	/// Bay keyed by BayData; the factory methods choose BracketBay or ConnectorBay from the stored
	/// bayType. Child bays hang below through ChildBays and point back through ParentBay.
	/// </summary>
	public class Bay : ModelItem<Bay, BayData>, IBayElementModel, IHasRelatedParts
	{
		/// <summary>
		/// Cache of one Panel3 per layout side. GetSidePanels fills it from the verticals and only
		/// ResetTransforms clears it, so code that moves verticals without calling ResetTransforms
		/// leaves side lengths and angles stale.
		/// </summary>
		private Dictionary<LayoutSides, Panel3> side3dPanels = new Dictionary<LayoutSides, Panel3>();
		
		public Bay()
		{
		}

		/// <summary>
		/// Protected so callers go through CreateFrom, which picks the subclass from the entity's
		/// bayType.
		/// </summary>
		protected Bay(BayData entity) : base(entity)
		{
		}

		/// <summary>
		/// After the base copy, every level, side face, vertical and ladder run gets a fresh
		/// ObjectId, so the copy's children carry ids of their own rather than the source's.
		/// </summary>
		protected Bay(Bay other) : base(other)
		{
			this.Levels.ForEach(x => x.Id = ObjectId.NewObjectId());
			this.SideSettings.ForEach(x => x.Id = ObjectId.NewObjectId());
			this.Verticals.ForEach(x => x.Id = ObjectId.NewObjectId());
			this.LadderRuns.ForEach(x => x.Id = ObjectId.NewObjectId());
		}

		/// <summary>
		/// Builds the four child lists with ParentBay pointing back at this bay, plus an empty
		/// ChildBays, inside the SuppressEvents scope.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			using (this.SuppressEvents())
			{
				this.Levels = new BayLevelList() { ParentBay = this };
				this.Verticals = new BayVerticalList() { ParentBay = this };
				this.SideSettings = new BaySideSettings() { ParentBay = this };
				this.LadderRuns = new LadderRunList() { ParentBay = this };
				// ChildBays gets no back link here; each child is linked by SetParentBay.
				this.ChildBays = new BayCollection();
			}
		}

		/// <summary>
		/// First entity matching the criteria, or null when none match.
		/// </summary>
		protected static BayData FetchEntity(Expression<Func<BayData, bool>> criteria)
		{
			return FetchEntities(criteria).FirstOrDefault();
		}

		protected static BayData FetchEntity(ObjectId id)
		{
			return FetchEntity(x => x.id == id);
		}

		/// <summary>
		/// The fetched bay is marked clean, so loading is not reported as a change.
		/// </summary>
		public static Bay Fetch(Expression<Func<BayData, bool>> criteria)
		{
			return CreateFrom(FetchEntity(criteria)).Do(x => x.MarkClean(true));
		}

		public static Bay Fetch(ObjectId id)
		{
			return Fetch(x => x.id == id);
		}

		/// <summary>
		/// Goes through the generic CreateFrom, so the runtime class follows T and not the stored
		/// bayType; a null result is skipped by the ?. call.
		/// </summary>
		public static T Fetch<T>(Expression<Func<BayData, bool>> criteria) where T : Bay
		{
			return CreateFrom<T>(FetchEntity(criteria)).Do(x => x?.MarkClean(true));
		}

		public static T Fetch<T>(ObjectId id) where T : Bay
		{
			return Fetch<T>(x => x.id == id);
		}

		/// <summary>
		/// A null criteria throws IxrodorException. The query runs on the BayData collection of the
		/// default repository and is materialized with ToList before returning.
		/// </summary>
		protected static IEnumerable<BayData> FetchEntities(Expression<Func<BayData, bool>> criteria)
		{
			if (criteria == null)
			{
				throw new IxrodorException("Criteria is required");
			}
			var Database = DbContextManager.Default.GetRepository().Database;
			var col = Database.GetCollection<BayData>();
			return col.Find(criteria).ToList();
		}

		/// <summary>
		/// Dispatches on the stored bayType: bracket and connector data go to their subclasses,
		/// anything else becomes a plain Bay, and null gives null.
		/// </summary>
		public static Bay CreateFrom(BayData entity)
		{
			if (entity == null)
			{
				return null;
			}

			if (entity.bayType == Exchange.Core.BayType.BracketBay)
			{
				return BracketBay.CreateFrom(entity);
			}

			if (entity.bayType == Exchange.Core.BayType.ConnectorBay)
			{
				return ConnectorBay.CreateFrom(entity);
			}
			
			return new Bay(entity);
		}

		/// <summary>
		/// Dispatches on T, not on the data. For example, CreateFrom&lt;Bay&gt; on bracket data
		/// yields a plain Bay, and a T that is neither subclass nor Bay itself gets null from the
		/// as-cast.
		/// </summary>
		public static T CreateFrom<T>(BayData entity) where T : Bay
		{
			if (entity == null)
			{
				return default(T);
			}

			if(typeof(T) == typeof(BracketBay))
			{
				return BracketBay.CreateFrom(entity) as T;
			}

			if (typeof(T) == typeof(ConnectorBay))
			{
				return ConnectorBay.CreateFrom(entity) as T;
			}

			return new Bay(entity) as T;
		}

		/// <summary>
		/// Same dispatch as the data overload, but it copies an existing bay; the plain-Bay path
		/// uses the copy constructor, which renews the child ids.
		/// </summary>
		public static T CreateFrom<T>(Bay other) where T : Bay
		{
			if (other == null)
			{
				return default(T);
			}

			if (typeof(T) == typeof(BracketBay))
			{
				return BracketBay.CreateFrom(other) as T;
			}

			if (typeof(T) == typeof(ConnectorBay))
			{
				return ConnectorBay.CreateFrom(other) as T;
			}

			return new Bay(other) as T;
		}

		/* Relational Properties */

		public Structure ParentStructure { get; set; }

		/// <summary>
		/// Setting this directly leaves ParentBayId and the parent's ChildBays unchanged;
		/// SetParentBay keeps all three in step.
		/// </summary>
		public Bay ParentBay { get; set; }

		/* Model Properties */
		public override IConceptModelItem ParentModel
		{
			get
			{
				// Fallback order: an explicitly set parent model, then the parent bay, then the
				// parent structure, then the concept model.
				return base.ParentModel ?? ParentBay ?? (IConceptModelItem)ParentStructure ?? ConceptModel;
			}
			set
			{
				// Only the explicit value is stored, so setting null brings back the fallback
				// chain in the getter.
				base.ParentModel = value;
			}
		}
		
		/* Propertis */

		public BayLevelList Levels
		{
			// The child lists are held in the property store through GetValue/SetChildValue and
			// are created once in Initialize.
			get { return GetValue<BayLevelList>(); }
			set { SetChildValue(value); }
		}

		public BayVerticalList Verticals
		{
			get { return GetValue<BayVerticalList>(); }
			set { SetChildValue(value); }
		}

		public BaySideSettings SideSettings
		{
			get { return GetValue<BaySideSettings>(); }
			set { SetChildValue(value); }
		}

		public LadderRunList LadderRuns
		{
			get { return GetValue<LadderRunList>(); }
			set { SetChildValue(value); }
		}

		public BayCollection ChildBays
		{
			get { return GetValue<BayCollection>(); }
			set { SetChildValue(value); }
		}

		/// <summary>
		/// Filters ChildBays by runtime type, so connector and plain child bays are left out.
		/// </summary>
		public IEnumerable<BracketBay> BracketBays => ChildBays.Items.OfType<BracketBay>();

		/// <summary>
		/// Keyed by this bay's side; each entry holds the neighbouring bay and the neighbour's side
		/// that faces it. Null means not yet computed, and ResetAdjoiningBays(true) refills it
		/// through ModelSearch.
		/// </summary>
		public Dictionary<LayoutSides, List<AdjoiningBay>> AdjoiningBays { get; set; }		
		public record AdjoiningBay(Bay Bay, LayoutSides Side);

		/// <summary>
		/// Flattens all sides, so a neighbour recorded on two sides is returned twice.
		/// </summary>
		public IEnumerable<Bay> GetAdjoiningBays()
		{
			if (AdjoiningBays.IsNullOrEmpty())
			{
				return Enumerable.Empty<Bay>();
			}

			return AdjoiningBays.SelectMany(x => x.Value).Select(x => x.Bay);
		}

		/// <summary>
		/// Creates the dictionary and the side's list on first use. Duplicate entries are not
		/// filtered.
		/// </summary>
		public void AddAdjoiningBay(LayoutSides toSide, Bay otherBay, LayoutSides otherBaySide)
		{
			if(AdjoiningBays == null)
			{
				AdjoiningBays = new Dictionary<LayoutSides, List<AdjoiningBay>>();
			}

			if(!AdjoiningBays.ContainsKey(toSide))
			{
				AdjoiningBays.Add(toSide, new List<AdjoiningBay>());
			}

			AdjoiningBays[toSide].Add(new AdjoiningBay(otherBay, otherBaySide));
		}

		/// <summary>
		/// Depth first over the tree: direct children come first, then each child's descendants.
		/// For example, A with children B and C, where B has child D, gives [B, C, D].
		/// </summary>
		public IEnumerable<Bay> GetAllChildBays()
		{
			List<Bay> list = ChildBays.Items.ToList();
			foreach (Bay bay in ChildBays.Items)
			{
				if (bay.ChildBays.Any())
				{
					list.AddRange(bay.GetAllChildBays());
				}
			}
			return list;
		}

		/// <summary>
		/// Always Bay; the setter ignores its value.
		/// </summary>
		public RelatedItemType ElementType { get => RelatedItemType.Bay; set { } }

		/// <summary>
		/// Reads the formula with Result(0); writing wraps the number as a distance and goes
		/// through BaseElevation, which translates the whole bay.
		/// </summary>
		double IBayElementModel.BaseElevation { get => BaseElevation.Result(0); set => BaseElevation = FxValue.CreateDistance(value); }

		/// <summary>
		/// The setter needs Transform to be set.
		/// </summary>
		public TransformLayout? ParentLayout { get => Transform?.Layout; set => Transform.Layout = value; }

		/// <summary>
		/// Alias for the base ParentId.
		/// </summary>
		public ObjectId ParentBayId { get => ParentId; set => ParentId = value; }

		public string Label
		{
			get { return GetValue<string>(); }
			set { SetValue(value); }
		}

		public int? Number
		{
			get { return GetValue<int?>(); }
			set { SetValue(value); }
		}

		public BayType? BayType
		{
			get { return GetValue<BayType?>(); }
			set { SetValue(value); }
		}

		/// <summary>
		/// Nullable backing field: null reads as false. MapFromEntity writes the field directly,
		/// and MapToEntity stores it back unchanged, null included.
		/// </summary>
		private bool? _addLadders;
		public bool AddLadders
		{
			get { return _addLadders ?? false; }
			set { SetValue(ref _addLadders, value); }
		}

		/// <summary>
		/// The explicit Number if set, otherwise the bay's Index.
		/// </summary>
		public virtual string BayNo => Number?.ToString() ?? Index.ToString();

		/// <summary>
		/// Stored in LayoutOptions; an unset value reads as false.
		/// </summary>
		public bool TopNetting
		{
			get { return LayoutOptions.TopNetting ?? false; }
			set { LayoutOptions.TopNetting = value; }
		}

		public bool BottomNetting
		{
			get { return LayoutOptions.BottomNetting ?? false; }
			set { LayoutOptions.BottomNetting = value; }
		}

		public VerticalCylinder Bounds
		{
			get { return GetValue<VerticalCylinder>(); }
			set { SetValue(value); }
		}

		/* Computed */
		public virtual FxValue BaseElevation
		{
			// The base elevation is the Z of BasePoint, which ResetTransforms takes from the NW
			// vertical.
			get { return BasePoint.Z.ToFxDistance(); }
			set
			{
				// Moves the whole bay by the gap between the evaluated target and the current Z.
				// For example, a base at 1000 set to 1500 translates everything up by 500.
				Translate(0, 0, value.Result(BasePoint.Z) - BasePoint.Z);
				this.RaisePropertiesChanged(() => BaseElevation, () => BaseElevation_fx);
			}
		}

		public virtual FxValue GroundElevation
		{
			// The lowest base jack bottom across the active verticals.
			get { return GetLowestElevation().ToFxDistance(); }
			set
			{
				// Keeps the current gap between base point and lowest jack. For example, base 1000
				// with lowest jack 700 gives an offset of 300, so setting ground 0 sets
				// BaseElevation to 300 and the bay drops by 700.
				BaseElevation = value + GetLowestElevationOffset();
				this.RaisePropertiesChanged(() => GroundElevation, () => GroundElevation_fx);
			}
		}

		public virtual FxValue TopElevation
		{
			// The highest header top across the active verticals.
			get { return GetHighestElevation().ToFxDistance(); }
			set
			{
				// Translates by the difference from the current highest header top. For example, a
				// top at 8000 set to 9000 moves the bay up by 1000.
				Translate(0, 0, value - GetHighestElevation());
				this.RaisePropertiesChanged(() => TopElevation, () => TopElevation_fx);
			}
		}

		public string BaseElevation_fx
		{
			get => BaseElevation.DisplayFormula();
			// Text that CreateDistance cannot turn into a value gives null, and the current value
			// is then assigned back.
			set { BaseElevation = FxValue.CreateDistance(value) ?? BaseElevation; }
		}

		public string GroundElevation_fx
		{
			get => GroundElevation.DisplayFormula();
			set { GroundElevation = FxValue.CreateDistance(value) ?? GroundElevation; }
		}

		public string TopElevation_fx
		{
			get => TopElevation.DisplayFormula();
			set { TopElevation = FxValue.CreateDistance(value) ?? TopElevation; }
		}

		public HorizontalTypes LedgerType
		{
			get
			{
				// Fallback order: this bay's side options, then the parent model's, then
				// SettingsManager.RunnerType. The setter creates this bay's ledger options, so
				// from then on the bay overrides its parent.
				return SideOptions?.LedgerType ?? ParentModel?.SideOptions?.LedgerType ?? SettingsManager.RunnerType;
			}
			set
			{
				GetSideOptions().GetLedgerOptions().MaterialType = value;
			}
		}

		public bool HasTieSupports
		{
			get
			{
				// True when the bay's own tie sides or any level's tie sides are set.
				return TieSupportSides != LayoutSides.None || Levels.Items.Any(x => x.TieSupportSides != LayoutSides.None);
			}
			set
			{
				// Turning ties on with none set picks the Left side. Turning them off clears only
				// the bay-level sides; levels keep their own, so the getter can still return true
				// afterwards.
				if (value && TieSupportSides == LayoutSides.None)
				{
					TieSupportSides = LayoutSides.Left;
				}
				else if(!value && TieSupportSides != LayoutSides.None)
				{
					TieSupportSides = LayoutSides.None;
				}
				this.RaisePropertiesChanged(nameof(HasTieSupports));
			}
		}

		public bool HasNetting()
		{
			// True for any netting at bay level or on any level (bottom netting or netting sides).
			return BottomNetting || TopNetting || NettingSides != LayoutSides.None || Levels.Items.Any(x => x.BottomNetting == true || x.NettingSides != LayoutSides.None);
		}

		public FxValue UnitLiveLoad
		{
			// Falls back to the global unit live load when no load options exist.
			get { return this.LoadOptions?.UnitLiveLoad ?? SettingsManager.UnitLiveLoad; }
			set { GetSystemOptions().GetLoadOptions().UnitLiveLoad = value; }
		}

		public FxValue? LiveLoad
		{
			get { return this.LoadOptions?.LiveLoad; }
			set { GetSystemOptions().GetLoadOptions().LiveLoad = value; }
		}

		public FxValue? DeadLoad
		{
			get { return this.LoadOptions?.DeadLoad; }
			set { GetSystemOptions().GetLoadOptions().DeadLoad = value; }
		}

		/// <summary>
		/// Uses the live load when set, else the dead load, and 0 when neither is set.
		/// </summary>
		public double TotalLoad => (LiveLoad ?? DeadLoad).Result(0);

		public int UsableDeckLevels
		{
			get { return this.LoadOptions?.UsableDecks ?? SettingsManager.UsableDeckLevels; }
			set { GetSystemOptions().GetLoadOptions().UsableDecks = value; }
		}

		public AlignDirection PlankDirection
		{
			// An unset value reads as the enum's zero value.
			get { return this.DeckingOptions?.PlankDirection ?? 0; }
			set { GetDeckingOptions().PlankDirection = value; }
		}

		public int PlankOverlap
		{
			get { return this.DeckingOptions?.Overlap ?? 0; }
			set { GetDeckingOptions().Overlap = value; }
		}

		[Category("Bracing Options")]
		public bool HasPlanBrace => Levels.Items.Any(x => x.AddPlanBrace);
		[Category("Bracing Options")]
		public HeadDirection PlanBraceDirection
		{
			get
			{
				// A level carrying a plan brace takes precedence; otherwise the plan brace
				// options, then VerticalBraceDirection. The setter writes only the options, so
				// while such a level exists the getter keeps returning that level's direction.
				var level = Levels.GetLast(x => x.AddPlanBrace);
				return level != null ? level.PlanBraceDirection : (this.PlanBraceOptions?.BraceDirection ?? VerticalBraceDirection);
			}
			set { GetPlanBraceOptions().BraceDirection = value; }
		}

		/// <summary>
		/// Compact when the stair tower type's name contains "Compact", or when the stair width is
		/// within 25 of half the stair bay width. For example, a bay width of 1500 and a stair
		/// width of 760 is within 25 of 750, so it counts as compact.
		/// </summary>
		public bool HasCompactStairs => StairOptions?.StairTowerType != null && (StairOptions.StairTowerType.ToString().HasString("Compact", true, true) || StairOptions.StairWidth.IsEq((StairOptions.StairBayWidth.Result() / 2), 25));

		public virtual bool IsRegularBay => BayType == Exchange.Core.BayType.Regular;
		public virtual bool IsBracketBay => BayType == Exchange.Core.BayType.BracketBay;
		/// <summary>
		/// A bracket bay counts as a cantilever when none of its faces has a side bracket ledger.
		/// </summary>
		public virtual bool IsCantileverBay => IsBracketBay && !HasSideBracketLedger();
		public bool IsConnectorBay => BayType == Exchange.Core.BayType.ConnectorBay;
		public bool IsStairBay => BayType == Exchange.Core.BayType.StairBay;
		public bool IsStairLandingBay => BayType == Exchange.Core.BayType.StairLandingBay;
		public virtual bool IsCornerDeck
		{
			get => PlankType == PlankType.CornerDeck;
			// Setting false acts only when the current plank type is CornerDeck, and then sets the
			// decking option's PlankType to null.
			set
			{
				if (value)
				{
					PlankType = PlankType.CornerDeck;
				}
				else if (PlankType == PlankType.CornerDeck)
				{
					GetDeckingOptions().PlankType = null;
				}
			}
		}

		/// <summary>
		/// Hanging means no vertical really carries a base jack; only regular and connector bays
		/// qualify.
		/// </summary>
		public bool IsHangingBay => RealBaseJackSides() == LayoutCorners.None && (IsRegularBay || IsConnectorBay);
		/// <summary>
		/// Each vertical with a real base jack adds its ParentCorner (0 when unset) to a corner
		/// flag set.
		/// </summary>
		private LayoutCorners RealBaseJackSides() => Verticals.Items.Where(x => x.ReallyHasBaseJack()).Select(x => x.ParentCorner ?? 0).ToLayoutCornersEnum();

		public bool IsPlankOnly
		{
			// All faces and all verticals inactive; this is also true when both lists are empty.
			get => SideSettings.Items.All(x => !x.IsActive) && Verticals.Items.All(x => !x.IsActive);
			set
			{
				// Toggles every face and vertical, then drops the level overrides. When leaving
				// plank-only mode, plan braces are removed from every level.
				SideSettings.ForEach(x => x.Active = !value);
				Verticals.ForEach(x => x.Active = !value);
				Levels.ForEach(x => x.ResetOverrides());

				if(!value)
				{
					Levels.Items.Where(x => x.AddPlanBrace).ToList().ForEach(x => x.AddPlanBrace = false);
				}				
			}
		}

		/// <summary>
		/// Each feature mask reads and writes through the SideFeature or VerticalFeature overloads
		/// below.
		/// </summary>
		public LayoutSides LedgerSides { get => GetFeatureSides(SideFeature.Ledger); set => SetFeatureSides(SideFeature.Ledger, value); }
		public LayoutSides GuardrailSides { get => GetFeatureSides(SideFeature.Guardrail); set => SetFeatureSides(SideFeature.Guardrail, value); }
		public LayoutSides ToeBoardSides { get => GetFeatureSides(SideFeature.ToeBoard); set => SetFeatureSides(SideFeature.ToeBoard, value); }
		public LayoutSides VerticalBraceSides { get => GetFeatureSides(SideFeature.VerticalBrace); set => SetFeatureSides(SideFeature.VerticalBrace, value); }
		public LayoutSides NettingSides { get => GetFeatureSides(SideFeature.Netting); set => SetFeatureSides(SideFeature.Netting, value); }
		public virtual LayoutSides WorkingSides { get => GetFeatureSides(SideFeature.WorkingSide); set => SetFeatureSides(SideFeature.WorkingSide, value); }
		public LayoutSides BracketSides { get => GetFeatureSides(SideFeature.SideBracket); set => SetFeatureSides(SideFeature.SideBracket, value); }
		public LayoutSides TieSupportSides { get => GetFeatureSides(SideFeature.TieSupport); set => SetFeatureSides(SideFeature.TieSupport, value); }
		public LayoutSides StairGuardrailSides { get => GetFeatureSides(SideFeature.StairGuardrail); set => SetFeatureSides(SideFeature.StairGuardrail, value); }
		public LayoutCorners BaseJackSides { get => GetFeatureSides(VerticalFeature.BaseJack); set => SetFeatureSides(VerticalFeature.BaseJack, value); }

		public LayoutSides GetFeatureSides(SideFeature feature)
		{
			// With no faces, the bay's own side options decide all or nothing; otherwise the faces
			// are combined into a mask.
			if (SideSettings.Items.IsNullOrEmpty())
			{
				return GetSideOptions().GetFeatureValue(feature) == true ? TransformLayout.AllLayoutSides : LayoutSides.None;
			}
			return (LayoutSides)SideSettings.GetFeatureSides(feature);
		}

		/// <summary>
		/// Clears each face's local value for the feature so the bay-level setting applies, then
		/// stores the mask. Sides left out of the mask therefore end up without the feature.
		/// </summary>
		public void SetFeatureSides(SideFeature feature, LayoutSides sides)
		{
			foreach (var side in TransformLayout.AllLayoutSides.ToList())
			{
				if (SideSettings[side] != null)
				{
					SideSettings[side].SetFeatureValue(feature, null);
				}
			}
			SideFeatureSettings.SetFeatureSides(feature, (FeatureSides)sides);
		}

		public LayoutCorners GetFeatureSides(VerticalFeature feature)
		{
			if(Verticals.Items.IsNullOrEmpty())
			{
				// With no verticals, one bay-level flag gives all four corners or none.
				return VerticalOptions.GetFeatureValue(feature) == true ? TransformLayout.AllLayoutCorners : LayoutCorners.None;
			}
			return Verticals.GetFeatureSides(feature);
		}

		public bool? GetFeatureLocalValue(SideFeature feature, LayoutSides side)
		{
			// Face-local value first, then the bay-level setting for that side; null when neither
			// is set.
			return SideSettings[side]?.GetFeatureLocalValue(feature) ?? SideFeatureSettings?.GetFeatureSides(feature)?.GetSideValue(side);
		}

		public void SetFeatureSides(VerticalFeature feature, LayoutCorners corners)
		{
			// All corners or none is stored as a single bay-level flag, and the per-vertical
			// overrides are cleared. A mixed set such as NW|NE is stored per vertical instead.
			if (corners == LayoutCorners.None || corners == TransformLayout.AllLayoutCorners)
			{
				GetVerticalOptions().SetFeatureValue(feature, corners > 0);
				foreach (var corner in TransformLayout.AllLayoutCorners.ToList())
				{
					if (Verticals[corner] != null)
					{
						Verticals[corner].SetFeatureValue(feature, null);
					}
				}
			}
			else
			{
				Verticals.SetFeatureSides(feature, corners);
			}
		}

		public LayoutSides GetActualTieSupportSides()
		{
			var tieSides = TieSupportSides;
			// Union of the bay's tie sides and every level's tie sides.
			var levelTies = Levels.Where(x => x.TieSupportSides != LayoutSides.None).SelectMany(x => x.TieSupportSides.ToList()).Distinct().ToList();
			return tieSides.AddSides(levelTies.ToArray());
		}

		/* EntityModel Operations */
		public override void MapFromEntity(BayData entity)
		{
			// Scalar fields are mapped first. Bounds is rebuilt only when the entity has a radius,
			// otherwise the current Bounds stays.
			this.Label = entity.label;
			this.Number = entity.number;
			this.BayType = entity.bayType;
			this._addLadders = entity.addLadders;
			this.ParentStructureId = entity.structureId;

			if (entity.boundsRadius.HasValue)
			{
				this.Bounds = DataExt.GetBounds(entity);
			}
			
			base.MapFromEntity(entity);

			// Each child list is cleared before being rebuilt from the entity, so no item from a
			// previous state survives.
			this.Verticals.Clear();
			if (!entity.verticals.IsNullOrEmpty())
			{
				foreach (var vert in entity.verticals)
				{
					this.Verticals.AddItem(BayVertical.CreateFrom(vert));
				}
			}

			this.Levels.Clear();
			if (!entity.levels.IsNullOrEmpty())
			{
				foreach (var lvl in entity.levels)
				{
					this.Levels.AddItem(BayLevel.CreateFrom(lvl));
				}
			}

			this.SideSettings.Clear();
			if (!entity.sides.IsNullOrEmpty())
			{
				foreach (var side in entity.sides)
				{
					this.SideSettings.AddItem(BayFace.CreateFrom(side));
				}
			}

			this.LadderRuns.Clear();
			if (!entity.ladderRuns.IsNullOrEmpty())
			{
				foreach (var l in entity.ladderRuns)
				{
					this.LadderRuns.AddItem(LadderRun.CreateFrom(l));
				}
			}

			// Ends dirty, so a caller that wants a clean bay must mark it clean afterwards, as
			// Fetch does.
			this.MarkClean(true);
			this.MarkDirty();
		}

		public override void MapToEntity()
		{
			// The base fields are written first; the child lists below are replaced with fresh
			// lists on every call.
			base.MapToEntity();

			Entity.label = GetProperty(() => Label);
			Entity.number = GetProperty(() => Number);
			Entity.bayType = GetProperty(() => BayType);
			Entity.addLadders = this._addLadders;

			// Without Bounds the entity keeps whatever bound values it already held.
			if (Bounds != null)
			{
				Entity.boundsCenter = Bounds.BaseCircle.Center.AsValueSet3D();
				Entity.boundsRadius = Bounds.BaseCircle.Radius;
				Entity.height = Bounds.Height;
			}

			Entity.levels = new List<BayLevelData>();
			foreach (var item in this.Levels.Items)
			{
				Entity.levels.Add(item.MapAndGetEntity());
			}

			Entity.verticals = new List<BayVerticalData>();
			foreach (var item in this.Verticals.Items)
			{
				Entity.verticals.Add(item.MapAndGetEntity());
			}

			Entity.sides = new List<BaySideData>();
			foreach (var item in this.SideSettings.Items)
			{
				Entity.sides.Add(item.MapAndGetEntity());
			}

			Entity.ladderRuns = new List<LadderRunData>();
			foreach (var item in this.LadderRuns.Items)
			{
				Entity.ladderRuns.Add(item.MapAndGetEntity());
			}
		}

		public override void Load(Expression<Func<BayData, bool>> criteria)
		{
			// Child bays load only when the base load found an entity; passing null makes
			// LoadChildBays open the default repository.
			base.Load(criteria);
			if (Entity != null)
			{
				LoadChildBays(null);
			}			
		}

		public override void Save()
		{
			// Children are saved before this bay.
			this.ChildBays.Save();
			base.Save();
		}

		public override void Delete()
		{
			// A bay that was never stored, with no entity or no Id, is left alone.
			if (Entity == null || Id == null) return;

			// Detaches from every owner before the record is removed: parent bay, structure and
			// concept model.
			if (ParentBay != null)
			{
				ParentBay.ChildBays.RemoveItem(this);
			}
			if(ParentStructure != null)
			{
				ParentStructure.ChildBays.RemoveItem(this);
			}
			if (ConceptModel != null)
			{
				ConceptModel.RemoveBay(this);
			}

			var db = DbContextManager.Default.GetRepository();

			var c = db.Bays.Where(x => x.id == this.Id).FirstOrDefault();
			if(c != null)
			{
				// The flags and the entity are cleared only when a record with this id exists.
				db.Delete<BayData>(c.id);
				this.IsDeleted = true;
				this.Entity = null;

				// Iterates over a snapshot because the loop changes the collections. This pass
				// covers direct children only.
				foreach (var childBay in this.ChildBays.Items.ToList())
				{
					childBay.ChildBays.RemoveItem(childBay);
					var c2 = db.Bays.Where(x => x.id == childBay.Id).FirstOrDefault();
					if(c2 != null)
					{
						db.Delete<BayData>(c2.id);
						childBay.IsDeleted = true;
						childBay.Entity = null;
					}

					if (ConceptModel != null)
					{
						ConceptModel.RemoveBay(childBay);
					}
				}
				this.ChildBays.Clear();
			}
		}

		/// <summary>
		/// Reuses the given repository while it is open, otherwise opens the default one.
		/// </summary>
		public void LoadChildBays(DbRepository db = null)
		{
			if (db == null || db.IsDisposed)
			{
				db = DbContextManager.Default.GetRepository();
			}

			var data = db.Bays.Where(x => x.parentId == this.Id).ToList();
			foreach (var bay in data)
			{
				// A bay already in the active model is reused by id; otherwise one is created and
				// added, so repeated loads do not duplicate bays in the model.
				var localBay = DbContextManager.Default.ActiveModel.FindLocalBay(bay.id);
				if (localBay == null)
				{
					localBay = CreateFrom(bay);
					DbContextManager.Default.ActiveModel.Bays.AddItem(localBay);
				}
				localBay.SetParentBay(this);
			}
		}

		/// <summary>
		/// Resolves the structure and parent bay objects only where the object is missing but its
		/// id is known, using the concept model's get-or-load calls.
		/// </summary>
		public void LoadParents()
		{
			if (ParentStructure == null && ParentStructureId != null)
			{
				var parentModel = ConceptModel.GetOrLoadStructure(ParentStructureId);
				if (parentModel != null)
				{
					SetParentStructure(parentModel);
				}
			}

			if (ParentBay == null && ParentBayId != null)
			{
				var parentModel = ConceptModel.GetOrLoadBay(ParentBayId);
				if (parentModel != null)
				{
					SetParentBay(parentModel);
				}
			}
		}

		/// <summary>
		/// Creates the bay, then loads its children, then resolves its parents, in that order.
		/// </summary>
		public static Bay LoadBay(BayData entity, DbRepository db = null)
		{
			var bay = Bay.CreateFrom(entity);
			if (db == null || db.IsDisposed)
			{
				db = DbContextManager.Default.GetRepository();
			}

			bay.LoadChildBays(db);
			bay.LoadParents();

			return bay;
		}

		public override string ToString()
		{
			// Shows the class name, bay type, number, runner × bearer size of the top planked
			// level and the base point.
			return $"{GetType().Name} ({this.BayType})#{this.BayNo} ({GetBaySizeFormula()}) {BasePoint.ToDisplayFormula()}";
		}

		public Dictionary<LayoutSides, Material> GetLedgerMaterials()
		{
			// One entry per side; a value is null where no ledger material applies.
			return TransformLayout.AllLayoutSides.ToList().ToDictionary(k => k, v => GetLedgerMaterial(v));
		}

		public bool HasSideBracketLedger()
		{
			return this.SideSettings.Items.Any(x => x.HasSideBracketLedger());
		}

		public void ResetSideMaterials(bool resetLedgerType = true, bool resetGuardType = false)
		{
			TransformLayout.AllLayoutSides.ToList().ForEach(x => ResetSideMaterial(x, resetLedgerType, resetGuardType));
		}

		public virtual void ResetSideMaterial(LayoutSides side, bool resetLedgerType = true, bool resetGuardType = false)
		{
			SideSettings[side]?.LedgerOptions?.ResetMaterial(false, resetLedgerType);
			SideSettings[side]?.GuardrailOptions?.ResetMaterial(true, resetGuardType);
			Levels.ForEach(x => x.ResetSideMaterial(side, true, false));
		}

		[MethodImpl(MethodImplOptions.Synchronized)] // the levels of the bay, built side by side, share its side options
		public Material GetLedgerMaterial(LayoutSides side)
		{
			// The steps that follow: an explicit material on the side's ledger options wins; a
			// side shorter than MinLegDist gets none; missing size and type are filled in; the
			// horizontals catalogue is searched; and the result is cached through SetMaterial, so
			// the next call returns it at the first step.
			var horz = SideSettings.GetLedgerOptions(side);
			if (horz?.Material != null)
			{
				return horz.Material;
			}			

			var sideLength = GetSideLength(side);
			// A side this short has shared legs and no ledger.
			if(sideLength < AppSettings.Default.MinLegDist)
			{
				if (horz?.Material == null)
				{
					return null;
				}
			}

			// The filled-in size and type are written into the side's options and stay there.
			if (horz.BaySize == null)
			{
				horz.BaySize = sideLength.ToFxValue();
			}
			
			if (horz.MaterialType == null)
			{
				horz.MaterialType = SideSettings.GetLedgerType(side);
			}

			var material = horz.GetMaterial(DbContextManager.Default.MaterialLookup.AllHorizontals, HorizontalTypes.Holder);
			if (material == null)
			{
				// No material matched: a warning is posted and null returned.
				DbContextManager.Default.Notifications.AddMaterialWarning(horz.MaterialType.GetValueOrDefault().GetDescription() ?? "", sideLength, this, "");
				return null;
			}
			
			// A material of another horizontal type is still used, with a warning, except on
			// connector bays where no warning is raised.
			if (!IsConnectorBay && horz.MaterialType != MaterialHelper.GetHorizontalType(material))
			{
				DbContextManager.Default.Notifications.AddMaterialWarning(horz.MaterialType.Value.GetDescription() ?? "", sideLength, this, $"It has been replaced with '{MaterialHelper.GetHorizontalType(material).GetDescription()}': {material}");
			}

			if (material != null)
			{
				horz.SetMaterial(material);
			}

			return material;
		}

		public MaterialLengthPair GetLedgerMaterialLengthPair(LayoutSides side)
		{
			return MaterialLengthPair.Create(GetLedgerMaterial(side), GetSideLength(side));
		}

		[MethodImpl(MethodImplOptions.Synchronized)] // the levels of the bay, built side by side, share its side options
		public Material GetGuardrailMaterial(LayoutSides side)
		{
			// A side shorter than MinLegDist gets no guardrail.
			var sideLength = GetSideLength(side);
			if (sideLength < AppSettings.Default.MinLegDist)
			{
				return null;
			}

			// Without guardrail options a new, unattached HorizontalOptions is used, so the
			// defaults filled into it below are not kept on the side.
			var horz = SideSettings.GetGuardrailOptions(side) ?? new HorizontalOptions();
			
			// Incomplete options with a guardrail type equal to the ledger type reuse the ledger
			// material.
			if (horz.IsEmpty() || horz?.MaterialType == null || horz?.BaySize == null)
			{
				if (SideSettings.GetLedgerType(side) == SideSettings.GetGuardrailMaterialType(side))
				{
					return GetLedgerMaterial(side);
				}
			}

			if (horz.BaySize == null)
			{
				horz.BaySize = sideLength.ToFxValue();
			}

			if (horz.MaterialType == null)
			{
				horz.MaterialType = SideSettings.GetGuardrailMaterialType(side);
				// A zero guardrail type on a base runner side takes the ledger type.
				if(horz.MaterialType == 0 && SideSettings.GetLedgerType(side) == HorizontalTypes.BaseRunner)
				{
					horz.MaterialType = SideSettings.GetLedgerType(side);
				}
			}
			
			Material material = null;

			// The material group comes from the side's guardrail type. Outside the toeboard group,
			// an exact-length match is tried first.
			var matGroup = MaterialHelper.GetGuardrailMaterialGroup(SideSettings.GetGuardrailType(side));
			Result defResult = null;

			/* Toeboard should have no length */
			if (matGroup != MaterialGroup.Toeboard)
			{
				material = MaterialHelper.GetMaterialByLength(DbContextManager.Default.MaterialLookup.GetMaterials(matGroup), sideLength, IntervalD.ExactFit);
				if (material == null)
				{
					// The miss is recorded as a warning, which the replacement message below adds
					// to.
					defResult = DbContextManager.Default.Notifications.AddMaterialWarning($"'{matGroup.GetDescription()}' guardrail", sideLength, this, "");
				}
			}

			if(material == null)
			{
				// Fallback: the cached material, or a search of the horizontals catalogue; if that
				// fails too, a second warning is posted and null returned.
				material = horz.Material ?? horz.GetMaterial(DbContextManager.Default.MaterialLookup.AllHorizontals, HorizontalTypes.Holder);
				if (material == null)
				{
					DbContextManager.Default.Notifications.AddMaterialWarning(matGroup.ToString(), horz.BaySize.Result(0), this, "");
					return null;
				}
			}

			// Reports the replacement only when the exact search missed and the fallback belongs
			// to a different group.
			if (!IsConnectorBay && matGroup != material.MaterialGroup && defResult != null)
			{
				DbContextManager.Default.Notifications.AddResult(defResult.WithWarning($"Missing {matGroup} in {GetElementAddress()} have been replaced with '{MaterialHelper.GetHorizontalType(material).GetDescription()}': {material}"));
			}

			if (material != null)
			{
				horz.SetMaterial(material);
			}

			return material;
		}

		public MaterialLengthPair GetGuardrailMaterialLengthPair(LayoutSides side)
		{
			return MaterialLengthPair.Create(GetGuardrailMaterial(side), GetSideLength(side));
		}

		/// <summary>
		/// Changes the ledger on a side by moving the vertices of an adjacent side so the length
		/// fits the new material.
		/// </summary>
		public virtual Result ChangeLedger(LayoutSides side, MaterialLengthPair newMaterial, LayoutSides? lockSide = null)
		{
			// A missing material fails, and an unchanged pair returns Ok without touching
			// anything.
			if(newMaterial?.Material == null)
			{
				return Result.Fail("Material is required");
			}

			var oldMaterial = GetLedgerMaterialLengthPair(side);
			if(oldMaterial != null && newMaterial == oldMaterial)
			{
				return Result.Ok("Materials are the same");
			}

			// By default the side returned by RightSide moves.
			var sideToMove = side.RightSide();

			/* original left corner rule, stretch the opposite side */
			_ = side.LeftSide();
			// A locked side keeps the side opposite it still; otherwise, when a neighbour sits on
			// the side chosen to move, the opposite side moves instead, computing the neighbours
			// first if needed.
			if (lockSide.HasValue)
			{
				sideToMove = lockSide.Value.OppositeSide();
			}
			else
			{
				if (AdjoiningBays == null)
				{
					ResetAdjoiningBays(true);
				}

				if (AdjoiningBays?.ContainsKey(sideToMove) ?? false)
				{
					sideToMove = sideToMove.OppositeSide();
				}
			}			

			// For example, a current length of 2000 and a new material 2500 long moves the chosen
			// side out by 500.
			Stretch(sideToMove, newMaterial.GetLength() - GetSideLength(side));

			// The side and its opposite get the same ledger material, with the flag set to true,
			// after their cached materials are reset.
			ResetSideMaterial(side);
			ResetSideMaterial(side.OppositeSide());
			SideSettings[side].SetLedgerMaterial(newMaterial.Material, newMaterial.Length, true);
			SideSettings[side.OppositeSide()].SetLedgerMaterial(newMaterial.Material, newMaterial.Length, true);
			// Stretch resets transforms only for Top or Left, so this call covers the other sides
			// and refreshes the bracket bays that hang on the bay.
			ResetTransforms();

			BracketBays.ToList().ForEach(x => x.ResetTransforms());
			if(newMaterial.Length.HasValue)
			{
				SideSettings[side].GetSideOptions().GetLedgerOptions().BaySize = newMaterial.Length;
			}
			return Result.Ok();
		}

		/* Level Methods */
		public IEnumerable<BracketBay> GetBracketBays(int levelIndex)
		{
			// Bracket bays supported at the given level index.
			return BracketBays.Where(x => x.SupportLevelIndex == levelIndex);
		}

		public IEnumerable<BracketBay> GetBracketBays(LayoutSides side)
		{
			// Ordered by support level, so the last entry is the topmost bracket on that side.
			return BracketBays.Where(x => x.ParentSide == side).OrderBy(x => x.SupportLevelIndex);
		}

		public LayoutSides GetActiveBracketSides()
		{
			return BracketBays.Where(x => x.ParentSide.HasValue).Select(x => x.ParentSide.Value).ToLayoutSidesEnum();
		}

		public virtual bool IsTopBracketBay()
		{
			// True only for a bracket bay with a parent whose topmost bracket bay on this side has
			// this bay's id. A null ParentSide is treated as 0.
			return IsBracketBay && ParentBay != null ? ParentBay.GetBracketBays(this.ParentSide ?? 0).LastOrDefault()?.Id == Id : false;
		}

		public virtual bool IsSimpleBracketBay()
		{
			// Not topmost. This is also true for a bracket bay without a parent, because null
			// differs from the id.
			return IsBracketBay && ParentBay?.GetBracketBays(this.ParentSide ?? 0).LastOrDefault()?.Id != Id;
		}

		public void ResetBracketBays()
		{
			// Outside manual configuration, the bracket sides are assigned to levels picked by
			// BracketConfig and each level rebuilds its own bracket bays.
			if (BracketConfig != Designer.Core.BracketConfig.Manual)
			{
				var topLevels = new List<int>();
				// Indices of the planked levels in ascending order. For example, with [1, 3, 5,
				// 7], BottomAndTop takes the last two, [5, 7], and BottomTopAndMiddle the last
				// three.
				var levels = Levels.GetPlankedLevels().Select(x => x.Index).OrderBy(x => x).ToList();
				// With no bracket sides, no level is picked and every level's bracket sides are
				// cleared.
				if (BracketSides != LayoutSides.None)
				{
					switch (BracketConfig)
					{
						case Designer.Core.BracketConfig.UserDefined:
							topLevels.Add(Levels.TopLevel.Index);
							break;
						case Designer.Core.BracketConfig.BottomAndTop:
							topLevels.AddRange(levels.TakeLast(2));
							break;
						case Designer.Core.BracketConfig.BottomTopAndMiddle:
							topLevels.AddRange(levels.TakeLast(3));
							break;
						case Designer.Core.BracketConfig.EveryLevel:
							topLevels.AddRange(levels);
							break;
						case Designer.Core.BracketConfig.TopAndEveryAlternateLevel:
							topLevels.AddRange(levels.GetEveryNthMember(2));
							break;
						case Designer.Core.BracketConfig.TopAndEveryThirdLevel:
							topLevels.AddRange(levels.GetEveryNthMember(3));
							break;
					}
				}

				foreach (var lvl in Levels.Items)
				{
					lvl.BracketSides = topLevels.Contains(lvl.Index) ? BracketSides : LayoutSides.None;
					lvl.ResetBracketBays();
				}
			}
			else
			{
				// Manual configuration only reapplies BracketMaterial to the first side-bracket
				// side of each bracket bay, with no length.
				foreach (var bracket in BracketBays)
				{
					bracket.ChangeLedger(bracket.SideBracketSides.Item1, (BracketMaterial, null));
				}
			}
		}

		/* Ladder Methods */

		public LadderTypes LadderType
		{
			// An unset value reads as the enum's zero value.
			get { return this.LadderOptions?.LadderType ?? 0; }
			set { GetLadderOptions().LadderType = value; }
		}

		public LadderMaterial LadderMaterial
		{
			get
			{
				// Falls back to the global inclined or vertical ladder material, depending on the
				// Inclined flag.
				return this.LadderOptions?.MaterialType ?? ((this.LadderOptions?.Inclined ?? false) ? SettingsManager.InclinedLadderMaterial : SettingsManager.VerticalLadderMaterial);
			}
			set { GetLadderOptions().MaterialType = value; }
		}

		public LadderConfig LadderRunConfig
		{
			get
			{
				return this.LadderOptions?.LadderRunConfig ?? ((this.LadderOptions?.Inclined ?? false) ? SettingsManager.InclinedLadderConfig : SettingsManager.VerticalLadderConfig);
			}
			set { GetLadderOptions().LadderRunConfig = value; }
		}

		public bool SkipLadders
		{
			get
			{
				// All over an empty list is true, so a bay with no ladder runs reads as skipped.
				return this.LadderRuns.Items.All(x => x.Skip);
			}
			set { this.LadderRuns.ForEach(x => x.Skip = value); }
		}

		public LayoutSides AccessSide
		{
			get
			{
				// AccessStartSide shares this same stored ParentSide, but falls back to Left
				// instead of the global setting.
				return this.LadderOptions?.ParentSide ?? ((this.LadderOptions?.Inclined ?? false) ? SettingsManager.InclinedLadderAccessSide : SettingsManager.VerticalLadderAccessSide);
			}
			set { GetLadderOptions().ParentSide = value; }
		}

		public int AccessStartLevel
		{
			get
			{
				// Kept at least one level below the top. For example, a top level index of 5 and a
				// stored 8 gives 4.
				return Min(this.LadderOptions?.StartLevel ?? 0, Levels.TopLevelIndex - 1);
			}
			set { GetLadderOptions().StartLevel = value; }
		}

		public int AccessTopLevel
		{
			get
			{
				// Capped at the top level index; unset means the top level itself.
				return Min(this.LadderOptions?.TopLevel ?? Levels.TopLevelIndex, Levels.TopLevelIndex);
			}
			set { GetLadderOptions().TopLevel = value; }
		}

		public LayoutSides AccessStartSide
		{
			get
			{
				return this.LadderOptions?.ParentSide ?? LayoutSides.Left;
			}
			set { GetLadderOptions().ParentSide = value; }
		}

		public LayoutPosition AccessPlacementSide
		{
			get
			{
				return this.LadderOptions?.Position ?? LayoutPosition.UpstreamSide;
			}
			set { GetLadderOptions().Position = value; }
		}

		public bool InclinedLadders
		{
			get { return this.LadderOptions?.Inclined ?? false; }
			set { GetLadderOptions().Inclined = value; }
		}

		public int LevelsPerLadderRun
		{
			get
			{
				// Fallback order: the bay's ladder options, then the system options for this
				// ladder type, then the app's inclined or vertical default.
				return this.LadderOptions?.LevelsPerRun ?? this.SystemOptions?.GetLadderOptions(this.LadderOptions?.LadderType ?? 0)?.LevelsPerRun ?? (InclinedLadders ? AppSettings.Default.InclinedLadderRunLevels : AppSettings.Default.VerticalLadderRunLevels);
			}
			set { GetLadderOptions().LevelsPerRun = value; }
		}

		public bool HasLadders()
		{
			// True when the bay has any ladder run.
			return LadderRuns.Any();
		}

		public bool HasExternalLadders()
		{
			// Requires AddLadders as well as the options reporting external ladders.
			return AddLadders && (this.LadderOptions?.HasExternalLadders() ?? false);
		}

		public bool HasInternalLadders()
		{
			return AddLadders && (this.LadderOptions?.HasInternalLadders() ?? false);
		}

		/// <summary>
		/// Ties are rebuilt from scratch: every level is cleared first, then set again only when
		/// the bay has tie sides.
		/// </summary>
		public void ResetLevelTies()
		{
			this.Levels.ForEach(x => x.TieSupportSides = LayoutSides.None);

			if (TieSupportSides != LayoutSides.None)
			{
				var tiesInterval = this.TieOptions?.VerticalSpacing ?? SettingsManager.TiesVerticalSpacing;
				// Without a set start level, it is computed as ratio × shortest side length ÷
				// level height, rounded. For example, 4 × 1200 ÷ 2000 = 2.4 gives 2.
				var tiesLevelStart = this.TieOptions?.StartLevel ?? MathLib.RoundToInt(MathLib.Divide(MathLib.Multiply(SettingsManager.TiesStartHeightToBaseRatio, GetShortestSide().Length), LevelHeight.Result()));

				// Skip relies on level Index matching list position. With start 2 and interval 3,
				// levels 2, 5, 8 and so on get ties, and so does the top level.
				foreach (var baseLevel in Levels.Items.Skip(tiesLevelStart))
				{
					if (baseLevel.Index == tiesLevelStart)
					{
						baseLevel.TieSupportSides = TieSupportSides;
					}
					else if ((baseLevel.Index - tiesLevelStart) % tiesInterval == 0)
					{
						baseLevel.TieSupportSides = TieSupportSides;
					}
					else if(baseLevel.IsTopLevel())
					{
						baseLevel.TieSupportSides = TieSupportSides;
					}
				}
			}
		}

		/// <summary>
		/// Built from the levels' brace sides only; the bay-level VerticalBraceSides are not
		/// included.
		/// </summary>
		public LayoutSides GetVerticalBraceSides()
		{
			var result = LayoutSides.None;
			foreach (var side in TransformLayout.GetAllLayoutSides())
			{
				if (Levels.Any(x => x.VerticalBraceSides.HasFlag(side)))
				{
					result = result.AddSides(side);
				}
			}
			return result;
		}

		/* Helper Methods */
		public void SetParentBay(Bay parentBay)
		{
			// A null parent clears ParentBay only; ParentBayId and the old parent's ChildBays keep
			// their values.
			this.ParentBay = parentBay;

			// An unsaved parent is given an id here so the child can reference it before either is
			// stored.
			if (parentBay != null && parentBay.Id == null)
			{
				parentBay.Id = ObjectId.NewObjectId();
			}

			if (parentBay?.Id != null)
			{
				if ((this.ParentBayId == null || this.ParentBayId != parentBay.Id))
				{
					this.ParentBayId = parentBay?.Id;
				}
			}

			if(parentBay != null && !parentBay.ChildBays.Items.Contains(this))
			{
				// Added to Items directly, and only once.
				parentBay.ChildBays.Items.Add(this);
			}
		}

		public void SetParentStructure(Structure parentStructure)
		{
			// Also makes the structure the explicit ParentModel. The id and membership rules match
			// SetParentBay.
			this.ParentModel = this.ParentStructure = parentStructure;

			if (parentStructure != null && parentStructure.Id == null)
			{
				parentStructure.Id = ObjectId.NewObjectId();
			}

			if (parentStructure?.Id != null)
			{
				if ((this.ParentStructureId == null || this.ParentStructureId != parentStructure.Id))
				{
					this.ParentStructureId = parentStructure?.Id;
				}
			}

			if (parentStructure != null && !parentStructure.ChildBays.Contains(this))
			{
				parentStructure.ChildBays.Items.Add(this);
			}
		}

		public bool IsPlanked()
		{
			return Levels.Items.Any(x => x.IsPlanked);
		}

		public virtual void PersistOptions(SystemOptions sysOptions = null)
		{
			// Inherits from the given options, else the parent model's, else the global ones.
			GetSystemOptions().InheritFrom(sysOptions ?? ParentModel?.SystemOptions ?? SettingsManager.SystemOptions);
			// Jack heights are filled from settings only when unset; each vertical's options are
			// then chained to the bay's.
			this.VerticalOptions.BaseJackHeight = this.VerticalOptions.BaseJackHeight ?? SettingsManager.BaseJackHeight;
			this.VerticalOptions.TopJackHeight = this.VerticalOptions.TopJackHeight ?? SettingsManager.TopJackHeight;
			this.Verticals.ForEach(x => x.GetVerticalOptions().SetParentOptions(this.VerticalOptions));
			this.SystemOptions.VerticalOptions?.NodeOptions = null;
		}

		public void ResetAdjoiningBays(bool refetch = false)
		{
			// Clears the neighbours of the bay and of every level; with refetch they are
			// recomputed through ModelSearch.
			this.AdjoiningBays = null;
			this.Levels.ForEach(x => x.AdjoiningLevels = null);

			if (refetch)
			{
				ModelSearch.FetchAndSetAdjoiningBayLevels(this);
			}
		}

		public void ResetElements(bool rejoin = false)
		{
			// Each distinct level supporting a bracket bay rebuilds its brackets once.
			foreach (var item in this.BracketBays.Select(x => x.ParentBayLevel).FilterNulls().Distinct().ToList())
			{
				item.ResetBracketBays();
			}
			
			if (rejoin)
			{
				if (AdjoiningBays == null)
				{
					ResetAdjoiningBays(true);
				}

				// Working sides are cleared and the other sides are closed with guardrails. A stub
				// bracket treats all its sides as working, so all of them are cleared.
				var sides = WorkingSides;
				if(this is BracketBay bb && bb.IsStubBracket())
				{
					sides = TransformLayout.AllLayoutSides;
				}
				var noSides = TransformLayout.AllLayoutSides.RemoveFlag(sides);
				if (sides != LayoutSides.None)
				{
					ClearSides(sides, false, false);
				}
				if (noSides != LayoutSides.None)
				{
					CloseSides(noSides, false);
				}

				// Every side is then rejoined with its neighbours.
				foreach (var side in TransformLayout.AllLayoutSides.ToList())
				{
					RejoinSide(side);
				}
			}

			if (AddLadders)
			{
				// Ladder runs are rebuilt only for bays that are neither bracket nor connector
				// bays.
				if (!IsBracketBay && !IsConnectorBay)
				{
					LadderRuns.UpdateLadderRuns();
				}
			}

			// Rest decks are never left skipped.
			Levels.Where(x => x.Skip && x.IsRestDeck()).ToList().ForEach(x => x.Skip = false);
		}

		public bool CanUseToeBoard()
		{
			var guardType = this.FallProtectionOptions?.GuardrailType ?? SettingsManager.GuardrailType;
			// Needs guardrails and no netting; temporary barricade or assembly guardrail types and
			// stair bays exclude it.
			return GuardrailSides != LayoutSides.None && guardType != GuardrailType.TemporaryBarricade && guardType != GuardrailType.TemporaryAssemblyGuardrail && NettingSides == LayoutSides.None && !IsStairBay;
		}

		private IEnumerable<BayVertical> GetCommonLegsWith(Bay otherBay)
		{
			// Verticals of this bay whose plan position lies within 25 of any base point of the
			// other bay.
			var otherVerticalPoints = otherBay.GetBasePoints().Select(x => x.Value.To2D()).ToList();
			IEnumerable<BayVertical> result = Verticals.Where(x => otherVerticalPoints.Any(p => p.IsEqual(x.BasePoint.To2D(), 25) )); 
			return result;
		}

		private IEnumerable<(BayLevel level, BayLevel other)> GetAdjoiningLevelPairs(Bay otherBay)
		{
			// Null when the other bay is not a neighbour. Otherwise, each level is paired with the
			// first of its adjoining levels that belongs to the other bay, and levels with no such
			// match are skipped.
			if (AdjoiningBays.IsNullOrEmpty()
				|| !GetAdjoiningBays().Any(x => x == otherBay))
			{
				return null;
			}

			var list = new List<(BayLevel level, BayLevel other)>();
			foreach (var bayLevel in Levels.Items.Where(x => !x.AdjoiningLevels.IsNullOrEmpty()))
			{
				var levelPair = bayLevel.AdjoiningLevels.SelectMany(x => x.Value).Where(x => x.Level.ParentBay == otherBay)?.FirstOrDefault()?.Level;
				if (levelPair != null)
				{
					list.Add((bayLevel, levelPair));
				}
			}
			return list;
		}

		/// <summary>
		/// Sets the ledger and guardrail split options on a side against its best neighbour, then
		/// lets the top level and levels with several nodes rejoin themselves.
		/// </summary>
		public virtual void RejoinSide(LayoutSides side)
		{
			if (AdjoiningBays == null)
			{
				AdjoiningBays = new Dictionary<LayoutSides, List<AdjoiningBay>>();
			}

			if (SystemType != SystemTypes.SquareRm)
			{
				var faceInfo = SideSettings[side];
				var wingType = GetSidePanel3D(side);

				var combineSides = false;
				// Ratio of level height to the panel's minimum height, used as the vertical
				// overlap tolerance.
				var overlapRatio = LevelHeight.Result() / wingType.MinHeight;
				// Candidates are neighbours on this side whose facing panel overlaps this side's
				// panel within 25, shortest first, excluding plank-only bays.
				var adjoining = AdjoiningBays.Where(x => x.Key == side).SelectMany(x => x.Value)
					.Where(x => wingType.HorizontallyContainsVerticallyOverlap(x.Bay.GetSidePanel3D(x.Side), 25, overlapRatio))
					.OrderBy(x => x.Bay.GetSideLength(x.Side))
					.Where(x => !x.Bay.IsPlankOnly).ToList();
				// Prefers a neighbour sharing legs whose top level has a walkway on the facing
				// side; otherwise the shortest candidate.
				var otherSide = adjoining.Where(x => GetCommonLegsWith(x.Bay).Any())
					.GetFirstOrDefault(x => x.Bay.Levels.TopLevel.WalkwaySides.HasFlag(x.Side));
				if (otherSide?.Bay == null)
				{
					otherSide = adjoining.FirstOrDefault();
				}

				if (otherSide?.Bay == null)
				{
					RemoveSplitOptions(side);
				}
				else
				{
					var otherFaceInfo = otherSide.Bay.SideSettings[otherSide.Side];
					// Length difference rounded to 8 places. For example, 2500 against 1800 gives
					// 700.
					var diff = Fix(GetSideLength(side) - otherSide.Bay.GetSideLength(otherSide.Side), 8).ToFxDistance();
					if (diff > AppSettings.Default.MinGuardrailGap)
					{
						var baseLine = wingType.BaseLine.To2D();
						var otherBaseLine = otherSide.Bay.GetSidePanel3D(otherSide.Side).BaseLine.To2D();
						// The tolerance as a fraction of the baseline. For example, 25 on a 3000
						// baseline is about 0.0083, so a neighbour endpoint at fraction 0.995
						// counts as at the end and the split goes on the NextBay side.
						var fractionMargin = 25 / baseLine.Length;
						if (baseLine.FractionAt(otherBaseLine.A).Eq(1, fractionMargin) || baseLine.FractionAt(otherBaseLine.B).Eq(1, fractionMargin))
						{
							faceInfo.LedgerSplitSide = LayoutPosition.NextBay;
							faceInfo.GuardrailSplitSide = null;
							combineSides = true;
						}
						else if (baseLine.FractionAt(otherBaseLine.A).Eq(0, fractionMargin) || baseLine.FractionAt(otherBaseLine.B).Eq(0, fractionMargin))
						{
							faceInfo.LedgerSplitSide = LayoutPosition.PrevBay;
							faceInfo.GuardrailSplitSide = null;
							combineSides = true;
						}
					}

					if (combineSides)
					{
						// With several neighbours the split takes the chosen neighbour's material
						// types; with a single one it keeps this face's own.
						if (adjoining.Count() > 1)
						{
							faceInfo.LedgerSplitOptions.MaterialType = otherSide.Bay.SideSettings[otherSide.Side].LedgerType;
							faceInfo.GuardrailSplitOptions.MaterialType = otherSide.Bay.SideSettings[otherSide.Side].GuardrailMaterial;
						}
						else
						{
							faceInfo.LedgerSplitOptions.MaterialType = faceInfo.LedgerType;
							faceInfo.GuardrailSplitOptions.MaterialType = faceInfo.GuardrailMaterial;
						}

						faceInfo.SideOptions.GetLedgerSplitOptions().BaySize = diff;
						faceInfo.SideOptions.GetGuardrailSplitOptions().BaySize = diff;

						// Level splits are rebuilt: levels not paired with the neighbour get no
						// split side, and paired levels copy the face's split options.
						foreach (var bayLevel in Levels.Items)
						{
							bayLevel.RemoveSplitOptions(side);
						}
						var joiningLevels = GetAdjoiningLevelPairs(otherSide.Bay);
						foreach (var otherLevel in Levels.Items.Except(joiningLevels.Select(x => x.level)).ToList())
						{
							otherLevel.SideSettings.GetOrCreateFace(side).LedgerSplitSide = 0;
							otherLevel.SideSettings.GetOrCreateFace(side).GuardrailSplitSide = 0;
						}
						if (!joiningLevels.IsNullOrEmpty())
						{
							foreach (var level in joiningLevels.Select(x => x.level))
							{
								var levelFaceInfo = level.SideSettings.GetOrCreateFace(side);
								levelFaceInfo.LedgerSplitOptions = HorizontalOptions.CreateFrom(faceInfo.LedgerSplitOptions);
								levelFaceInfo.GuardrailSplitOptions = HorizontalOptions.CreateFrom(faceInfo.GuardrailSplitOptions);

								if (level.IsTopLevel())
								{
									// The top level keeps a guardrail split only where the
									// neighbour's side is a walkway on it.
									if (!level.WalkwaySides.HasFlag(otherFaceInfo.ParentSide ?? 0))
									{
										levelFaceInfo.GuardrailSplitSide = 0;
									}
								}

								// Unplanked middle levels are cleared on that side.
								if (!level.IsPlanked && !level.IsTopLevel() && !level.IsBaseLevel())
								{
									level.ClearSides(side, true);
								}
							}
						}
					}
					else
					{
						RemoveSplitOptions(side);
					}
				}
			}

			// Runs on every system type, including SquareRm.
			foreach (var bayLevel in Levels.Items.Where(x => x.IsTopLevel() || x.GetMaxNumNodes() > 1))
			{
				bayLevel.RejoinSide(side);
			}
		}

		public void RemoveSplitOptions(LayoutSides side)
		{
			var faceInfo = SideSettings[side];
			// The face's split options are cleared only when both are present.
			if(faceInfo != null && faceInfo.LedgerSplitOptions != null && faceInfo.GuardrailSplitOptions != null)
			{
				faceInfo.LedgerSplitOptions = null;
				faceInfo.GuardrailSplitOptions = null;
			}
			foreach (var level in Levels.Items)
			{
				// Stair landing bays keep the splits on their top and base levels.
				if (!IsStairLandingBay || (!level.IsTopLevel() && !level.IsBaseLevel()))
				{
					level.RemoveSplitOptions(side);
				}
			}
		}

		public void ChangeFeatureSides(SideFeature feature, LayoutSides sides, bool add, bool changeLevels = true)
		{
			var currentSides = GetFeatureSides(feature);
			// For example, current Left|Top with add true for Right gives Left|Top|Right; the mask
			// is written only when it changed.
			var newSides = add ? currentSides.AddSides(sides) : currentSides.RemoveSides(sides);
			if (currentSides != newSides)
			{
				SetFeatureSides(feature, newSides);
			}

			if (changeLevels)
			{
				// Vertical braces reach only non-top levels taller than two node spacings. Levels
				// receive the requested change, not the resulting mask.
				var levels = feature == SideFeature.VerticalBrace ? Levels.Items.Where(x => !x.IsTopLevel() && x.GetHeight().GT(NodeSpacing_v * 2)).ToList() : Levels.Items.ToList();
				levels.ForEach(x => x.ChangeFeatureSides(feature, sides, add));
			}
		}
		/// <summary>
		/// Removes guardrails, toe boards and netting, and braces unless told not to.
		/// </summary>
		public void ClearSides(LayoutSides sides, bool changeLevels = true, bool removeBraces = true)
		{
			ChangeFeatureSides(SideFeature.Guardrail, sides, false, changeLevels);
			ChangeFeatureSides(SideFeature.ToeBoard, sides, false, changeLevels);
			ChangeFeatureSides(SideFeature.Netting, sides, false, changeLevels);
			if (removeBraces)
			{
				ChangeFeatureSides(SideFeature.VerticalBrace, sides, false, changeLevels);
			}
		}

		public void CloseSides(LayoutSides sides, bool changeLevels = true)
		{
			ChangeFeatureSides(SideFeature.Guardrail, sides, true, changeLevels);
			// Checked after the guardrails are added, so guardrails just placed count toward
			// allowing toe boards.
			if (CanUseToeBoard())
			{
				ChangeFeatureSides(SideFeature.ToeBoard, sides, true, changeLevels);
			}
		}

		public void SetGuardrails(LayoutSides sides, bool add, bool changeLevels = true)
		{
			ChangeFeatureSides(SideFeature.Guardrail, sides, add, changeLevels);
		}

		public void SetToeBoards(LayoutSides sides, bool add, bool changeLevels = true)
		{
			ChangeFeatureSides(SideFeature.ToeBoard, sides, add, changeLevels);
		}

		public void SetVerticalBraces(LayoutSides sides, bool add, bool changeLevels = true)
		{
			ChangeFeatureSides(SideFeature.VerticalBrace, sides, add, changeLevels);
		}

		public void SetNettingSides(LayoutSides sides, bool add, bool changeLevels = true)
		{
			ChangeFeatureSides(SideFeature.Netting, sides, add, changeLevels);
		}

		public LayoutSides FilledSides()
		{
			// Sides that have an entry in AdjoiningBays.
			return TransformLayout.AllLayoutSides.RemoveSides(EmptySides());
		}

		public LayoutSides EmptySides()
		{
			// Every side with a key in AdjoiningBays is removed, even one with an empty list. A
			// null dictionary leaves all sides empty.
			var b = TransformLayout.AllLayoutSides;
			if (!AdjoiningBays.IsNullOrEmpty())
			{
				foreach (var side in AdjoiningBays.Select(x => x.Key))
				{
					b = b.RemoveSides(side);
				}
			}
			return b;
		}

		/// <summary>
		/// Creates Order from Vector3Ext.EmptyValue when it is missing, then sets one axis.
		/// </summary>
		public double OrderX { get => Transform?.Order?.X ?? 0; set => Transform.Order = (Transform.Order ?? Vector3Ext.EmptyValue).SetX(value); }
		public double OrderY { get => Transform?.Order?.Y ?? 0; set => Transform.Order = (Transform.Order ?? Vector3Ext.EmptyValue).SetY(value); }

		/* Functions and Calculations */
		public int GetTotalLevelNodes()
		{
			return Levels.GetTotalNodes();
		}

		public double GetFirstLevelHeight()
		{
			// Base height of the levels minus the lowest base jack bottom.
			return this.Levels.GetBaseHeight() - this.GetBaseElevation(BayBaseTarget.FirstJack, MetricsAggregateFunction.Min);
		}

		public Quad3 GetBaseQuad()
		{
			// Base points rounded to 3 decimals before forming the quad.
			return new Quad3(GetBasePoints().Select(x => x.Value.Round(3)).ToArray());
		}

		public virtual bool CanBeBuilt()
		{
			return true;
		}

		public Plane? GetBasePlane()
		{
			var verts = Verticals.GetUniqueBasePoints().ToArray();
			// Built from the first, second and last unique base points.
			return Plane.CreateFromVertices(verts[0], verts[1], verts[verts.Length - 1]);
		}

		public Dictionary<LayoutCorners, Vector3> GetBasePoints()
		{
			return Verticals.GetBasePoints();
		}

		public virtual Panel3 GetSidePanel3D(LayoutSides side)
		{
			return GetSidePanels().GetValueOrNull(side);
		}

		public virtual Dictionary<LayoutSides, Panel3> GetSidePanels()
		{
			// With no verticals an empty dictionary is returned and nothing is cached, so later
			// calls try again.
			if (side3dPanels.IsNullOrEmpty())
			{
				if (Verticals.Items.IsNullOrEmpty())
				{
					return side3dPanels;
				}

				foreach (var side in TransformLayout.AllLayoutSides.ToList())
				{
					var verticals = Verticals.GetSideVerticals(side);
					// Each panel spans the side's start and end verticals, in that order.
					side3dPanels[side] = new Panel3(verticals.Item1.GetSegment3D(), verticals.Item2.GetSegment3D());
				}
			}
			return side3dPanels;
		}

		public virtual double GetSideAngle(LayoutSides side)
		{
			// 0 when the side has no panel.
			return GetSidePanel3D(side)?.XYAngle() ?? 0;
		}

		public double GetSideNormalAngle(LayoutSides side)
		{
			return GetSidePanel3D(side)?.Normal.XYAngle() ?? 0;
		}

		public void Rotate(double radians, Vector3? centerPoint = null)
		{
			if (!Verticals.IsNullOrEmpty())
			{
				foreach (var vert in this.Verticals.Items)
				{
					// Without a center, the verticals turn about the bay's base point.
					vert.Rotate(radians, centerPoint ?? BasePoint);
				}
				ResetTransforms(); // the side panels and RotationZ follow the verticals

				// The base point and bounds follow the rotated NW vertical.
				this.BasePoint = Verticals[LayoutCorners.NW].BasePoint;
				var verticalsCircle = Circle3.FromPoints(Verticals.GetBasePoints().Select(x => x.Value).Distinct().ToArray());
				this.Bounds = new VerticalCylinder(verticalsCircle, Levels.GetTotalHeight(false).Max(NodeSpacing_v));
			}

			var elevation = 0.0;
			// Levels are stacked up from the base point. For example, heights 2000 and 1500 put
			// their bases at +0 and +2000.
			foreach (var level in Levels.GetOrderedLevels())
			{
				level.BasePoint = this.BasePoint.OffsetZ(elevation);
				elevation += level.GetHeight();
			}

			ChildBays.ForEach(x => x.Rotate(radians, centerPoint ?? BasePoint));
		}

		public virtual void ResetTransforms()
		{
			if (!Verticals.IsNullOrEmpty())
			{
				// The base point is taken from the NW vertical before the cache is cleared and the
				// verticals are reset.
				this.BasePoint = Verticals[LayoutCorners.NW].BasePoint;
			}
			
			side3dPanels.Clear();

			this.Verticals.ResetTransforms();

			if (!Verticals.IsNullOrEmpty())
			{
				// The bounds cylinder passes through the unique base points, with a height of the
				// total level height but at least one node spacing.
				var verticalsCircle = Circle3.FromPoints(Verticals.GetBasePoints().Select(x => x.Value).Distinct().ToArray());
				this.Bounds = new VerticalCylinder(verticalsCircle, Levels.GetTotalHeight(false).Max(NodeSpacing_v));
			}

			foreach (var set in SideSettings.Items.Where(x => x.LedgerOptions?.BaySize != null))
			{
				if (set.LedgerOptions.BaySize != null)
				{
					var sideLen = GetSideLength(set.ParentSide ?? LayoutSides.None);
					var delta = MathLib.AbsMinus(set.LedgerOptions.BaySize.Result(0), sideLen);
					// A ledger whose stored size is more than 100 off the side length has its
					// material reset. For example, a stored 2000 against a side of 2150.
					if (delta > 100)
					{
						set.LedgerOptions.ResetMaterial(true, false);
					}
				}
			}

			this.Levels.ResetTransforms();

			if (!IsConnectorBay)
			{
				// Connector bays keep their RotationZ; other bays take it from the Top side angle.
				RotationZ = GetSideAngle(LayoutSides.Top);
			}			
		}

		public override void Translate(Vector3 offset)
		{
			Verticals.Translate(offset);
			ResetTransforms();
			// Child bays move by the same offset; bracket bays are reset once more after their own
			// move.
			ChildBays.ForEach(x => x.Translate(offset));
			foreach (var childBay in BracketBays)
			{
				childBay.ResetTransforms();
			}
		}

		public void Translate(double dx, double dy, double dz)
		{
			this.Translate(new Vector3(dx, dy, dz));
		}

		public void MoveTo(Vector3 newBasePoint)
		{
			// Translates by the difference from the current base point.
			Translate(newBasePoint - BasePoint);
		}

		public void Stretch(LayoutSides sideToMove, double amount)
		{
			var verticals = Verticals.GetSideVerticals(sideToMove);
			var segment = GetSideBaseSegment(sideToMove); // for point order.
			var direction = segment.RotateZ(Math.PI/2, segment.A).ToVector(); // outwards: the sides run clockwise
			// A negative amount pulls the side in.
			var translation = direction.Along(amount);
			verticals.Item1.Translate(translation);
			verticals.Item2.Translate(translation);
			// Only Top or Left triggers the reset here; otherwise the caller must call
			// ResetTransforms, as ChangeLedger does.
			if (sideToMove == LayoutSides.Top || sideToMove == LayoutSides.Left)
			{
				ResetTransforms();
			}

			// Bracket bays on the moved side follow by the same vector.
			foreach (var childBay in GetBracketBays(sideToMove))
			{
				childBay.Translate(translation);
			}
		}

		public Segment3 GetSideBaseSegment(LayoutSides side)
		{
			// Null when the side has no panel.
			return GetSidePanel3D(side)?.BaseLine;
		}

		public Vector3 GetBaseStartNode(LayoutSides side)
		{
			return Verticals.GetSideVerticals(side).Item1.BasePoint;
		}

		public Vector3 GetBaseEndNode(LayoutSides side)
		{
			return Verticals.GetSideVerticals(side).Item2.BasePoint;
		}

		public double GetSideLength(LayoutSides side)
		{
			return GetSidePanel3D(side)?.Length ?? 0;
		}

		public bool HasCommonLegsAt(LayoutSides side)
		{
			// The side has collapsed to a length within MinLegDist of zero.
			return GetSideLength(side).Is0(AppSettings.Default.MinLegDist);
		}

		public bool HasDoubleLegAt(LayoutSides side)
		{
			// Side length within MinLegDist of MinLegDist.
			return GetSideLength(side).Eq(AppSettings.Default.MinLegDist, AppSettings.Default.MinLegDist);
		}

		public bool Is3Legged()
		{
			// True when any side has collapsed to a shared leg.
			foreach (var side in TransformLayout.AllLayoutSides.ToList())
			{
				if (HasCommonLegsAt(side))
				{
					return true;
				}
			}
			return false;
		}

		public bool IsSideTooSmall(LayoutSides side)
		{
			var sideLen = GetSideLength(side);
			var minLen = AppSettings.Default.MinLegDist;
			return sideLen.Eq(minLen, minLen) || sideLen.Is0(minLen);
		}

		public bool IsStraightBay()
		{
			// Opposite sides equal within 25 and the NW corner at 90 degrees within 1 degree.
			return GetSideLength(LayoutSides.Top).Eq(GetSideLength(LayoutSides.Bottom), 25) && GetSideLength(LayoutSides.Right).Eq(GetSideLength(LayoutSides.Left), 25) && MathLib.Angles.ToDegrees(GetCornerAngle(LayoutCorners.NW)).Eq(90, 1);
		}

		public double GetCornerAngle(LayoutCorners corner)
		{
			var sides = corner.GetLayoutSides();
			var a = GetSideBaseSegment(sides.Item1);
			var b = GetSideBaseSegment(sides.Item2);
			return a.AngleTo(b);
		}

		public Dictionary<LayoutSides, double> GetAllSideLengths()
		{
			return TransformLayout.AllLayoutSides.ToList().ToDictionary(x => x, y => GetSideLength(y));
		}

		public (LayoutSides side, double Length) GetLongestSide()
		{
			// After an ascending sort, the last entry is the longest side; FirstOrDefault in
			// GetShortestSide gives the shortest.
			return GetAllSideLengths().OrderBy(x => x.Value).LastOrDefault().ToTuple();
		}

		public (LayoutSides side, double Length) GetShortestSide()
		{
			return GetAllSideLengths().OrderBy(x => x.Value).FirstOrDefault().ToTuple();
		}

		protected string GetBaySizeFormula()
		{
			// The top planked level, or the top level when none is planked, gives the runner ×
			// bearer text.
			var topLevel = Levels.GetTopPlankedLevel() ?? Levels.TopLevel;
			var f1 = topLevel.GetRunnerLength().ToFxDistance().DisplayFormula();
			var f2 = topLevel.GetBearerLength().ToFxDistance().DisplayFormula();
			return $"{f1} X {f2}";
		}

		public double GetProximityFactorTo(Bay other)
		{
			// A bay without bounds computes them before the comparison.
			if (this.Bounds == null)
			{
				this.ResetTransforms();
			}
			if (other.Bounds == null)
			{
				other.ResetTransforms();
			}

			return this.Bounds.BaseCircle.ProximityFactorTo(other.Bounds.BaseCircle);
		}

		public double SetTotalLevelHeight(double height, bool topAnchored = false)
		{
			// Throws below one node spacing. A change smaller than one node spacing does nothing
			// and returns 0; otherwise the height change actually applied is returned.
			if (height < this.NodeSpacing_v)
			{
				throw new ArgumentException("height cannot be less than " + this.NodeSpacing.DisplayFormula(), nameof(height));
			}

			var heightDiff = height - this.Levels.GetTotalHeight(true);
			if (Abs(heightDiff) < NodeSpacing_v)
			{
				return 0;
			}

			return ChangeTotalHeight(heightDiff, topAnchored);
		}

		private double ChangeTotalHeight(double heightDiff, bool topAnchored = false)
		{
			var returnDiff = 0.0;

			if (heightDiff > 0)
			{
				// Growth uses whole levels of LevelHeight. For example, +4500 with a level height
				// of 2000 adds 2 levels and returns 4000.
				var levels = Floor(heightDiff / this.LevelHeight.Result(0), 0.000001);
				if (levels > 0)
				{
					returnDiff = levels * this.LevelHeight.Result(0);
					this.Levels.AddLevels(levels, null, topAnchored);
				}
			}
			else
			{
				// Shrinking removes the base level when top-anchored and the top level otherwise,
				// needing more than one level unless top-anchored.
				if (this.Levels.Count() > 1 | topAnchored)
				{
					while (true)
					{
						var lvlHeight = (topAnchored ? this.Levels.BaseLevel : this.Levels.GetBelowTopLevel()).GetHeight();
						// For example, −2500 with 2000-high levels removes one level and returns
						// −2000; the remaining 500 is below 1999, so the loop stops.
						if (Fix(Abs(heightDiff), 2) < lvlHeight - 1)
						{
							break;
						}
						else
						{
							returnDiff -= lvlHeight;
							heightDiff += lvlHeight;
							var index = topAnchored ? 0 : this.Levels.TopLevelIndex;
							this.Levels.RemoveLevel(index, topAnchored);
						}
					}
				}
			}
			this.ResetTransforms();
			return returnDiff;
		}

		public void SetTopElevations(Dictionary<LayoutCorners, double> targetElevations, BayTopTarget target = BayTopTarget.TopJack)
		{
			// Level height of the structure if any, else of the bay, but never below one node
			// spacing.
			var maxLevelHeight = Max((ParentStructure?.LevelHeight ?? this.LevelHeight).Result(0), NodeSpacing_v);

			var curr = this.GetTopPoints(target).ToDictionary(x => x.Key, y => y.Value.Z);
			// The target and the current value both use the average of the NW and NE corners.
			var topElevation = Average(targetElevations[LayoutCorners.NW], targetElevations[LayoutCorners.NE]);
			var currElevation = Average(curr[LayoutCorners.NW], curr[LayoutCorners.NE]);

			var diff = topElevation - currElevation;			

			// A target below base + one node spacing steps the first planked level down by level
			// heights until it is at or below the base, then translates the bay by that amount.
			if (topElevation < BaseElevation + NodeSpacing)
			{
				var firstVal = this.Levels.GetFistPlankedLevel().BaseElevation;
				while(firstVal > BaseElevation)
				{
					firstVal -= maxLevelHeight;
				}
				this.Translate(0, 0, firstVal - currElevation);
			}
			else
			{
				if (diff > 0)
				{
					// For example, diff 3600, node spacing 500 and level height 2000 give (3600 +
					// 500) ÷ 2000 = 2.05, so 2 levels are added.
					var levels = Floor((diff + NodeSpacing_v) / maxLevelHeight, 0.000001);
					for (var i = 0; i < levels; i++)
					{
						diff -= maxLevelHeight;
						this.Levels.AddLevel(null, false, maxLevelHeight);
					}
				}
				else if (this.Levels.Count() > 1)
				{
					// Removal rounds to the nearest level. For example, −3100 gives (3100 + 1000)
					// ÷ 2000 = 2.05, so 2 levels are removed.
					var levels = Floor((Abs(diff) + (maxLevelHeight / 2)) / maxLevelHeight, 0.000001);
					if (levels > 0)
					{
						diff += levels * maxLevelHeight;
						for (var i = 0; i < levels; i++)
						{
							this.Levels.RemoveLevel(null, false);
						}
					}
				}
			}

			this.ResetTransforms();
		}

		public void SetBaseElevations(Dictionary<LayoutCorners, double> targetElevations, BayBaseTarget target = BayBaseTarget.FirstJack)
		{
			var maxLevelHeight = Max((ParentStructure?.LevelHeight ?? this.LevelHeight).Result(0), NodeSpacing_v);

			var curr = this.GetBasePoints(target).ToDictionary(x => x.Key, y => y.Value.Z);
			// The highest target corner drives the level changes; diff is the current minus the
			// target elevation there, rounded to 4 places.
			var e = targetElevations.OrderBy(x => x.Value).LastOrDefault();
			var diff = Fix(curr[e.Key] - e.Value, 4);
			var baseAdjustment = Verticals[e.Key].GetBaseJackAdjustment();

			if (diff == 0)
			{
				return;
			}

			// Gaps under half a node spacing skip the level changes, and only the jack bottoms are
			// set below.
			if (Abs(diff) >= NodeSpacing_v / 2)
			{
				// A target above the top jack level translates the bay so that corner sits one
				// level height above the top level's base.
				if (e.Value > GetTopPoints(BayTopTarget.TopJack).Max(x => x.Value.Z))
				{
					var topPoint = this.Levels.TopLevel.BaseElevation + maxLevelHeight;
					this.Translate(0, 0, topPoint - curr[e.Key]);
				}
				else if (diff > 0)
				{
					// For example, a node spacing of 500, diff 1300 and a jack minimum of 250: 300
					// + 250 ≥ 500, so diff rounds up to 1500.
					if (diff % NodeSpacing_v + Abs(baseAdjustment.Min) >= NodeSpacing_v)
					{
						diff = (Math.Floor(diff / NodeSpacing_v) + 1) * NodeSpacing_v;
					}

					// a lone level is the top one, its height over the deck: growing it top-anchored would lower the deck
					var usedBaseLevel = this.Levels.BaseLevel;
					if (usedBaseLevel.GetHeight() < maxLevelHeight && this.Levels.Count() > 1)
					{
						diff -= usedBaseLevel.SetHeight(Math.Min(maxLevelHeight, usedBaseLevel.GetHeight() + diff), true);
					}
					// Large gaps add whole levels at the base, and a remainder of at least one
					// node spacing adds a base level of whole node spacings.
					if (diff > maxLevelHeight)
					{
						diff -= ChangeTotalHeight(diff, topAnchored: true);
					}

					if (diff >= NodeSpacing_v)
					{
						diff -= this.Levels.AddLevel(0, true, Floor(diff / NodeSpacing_v, 0.000001) * NodeSpacing_v).GetHeight();
					}

				}
				else
				{
					// Raising: the gap may first be floored to whole node spacings, large gaps
					// remove levels, then the sign is flipped so diff becomes the height still to
					// cut.
					if (baseAdjustment.Max > NodeSpacing_v && Abs(diff % NodeSpacing_v) > Abs(baseAdjustment.Min))
					{
						diff = Math.Floor(diff / NodeSpacing_v) * NodeSpacing_v;
					}

					if (Abs(diff) > maxLevelHeight)
					{
						diff -= ChangeTotalHeight(diff, topAnchored: true);
					}

					diff = -diff;
					if (diff > 10)
					{
						// Base levels no higher than the remainder are removed; the next base
						// level is then shortened by whole node spacings.
						while (this.Levels.BaseLevel.GetHeight() <= diff)
						{
							diff -= Levels.BaseLevel.GetHeight();
							this.Levels.RemoveLevel(0, true);
						}
						if (diff >= NodeSpacing_v)
						{
							this.Levels.BaseLevel.SetHeight(this.Levels.BaseLevel.GetHeight() - Floor(diff / NodeSpacing_v, 0.000001) * NodeSpacing_v, true);
						}
					}
				}
				ResetTransforms();
			}

			// Each corner's jack bottom is then set to its target, and the transforms are
			// refreshed.
			foreach (var item in targetElevations)
			{
				Verticals[item.Key].SetJackBottomElevation(item.Value);
			}

			ResetTransforms();
		}

		public double GetBaseArea()
		{
			// Plan area of the base quad.
			return this.GetBaseQuad().To2D().Area();
		}

		public double GetVolume(BayBaseTarget baseLimit = BayBaseTarget.FirstVert, BayTopTarget topLimit = BayTopTarget.Bearer, MetricsAggregateFunction aggFunc = MetricsAggregateFunction.Average)
		{
			if (IsPlankOnly)
			{
				// Plank-only bays use the base area × 50 in place of a height.
				return MathLib.Multiply(GetBaseArea(), 50);
			}
			else
			{
				return GetTotalHeight(baseLimit, topLimit, aggFunc) * GetBaseArea();
			}
		}

		public double GetTotalHeight(BayBaseTarget baseLimit = BayBaseTarget.FirstVert, BayTopTarget topLimit = BayTopTarget.Bearer, MetricsAggregateFunction aggFunc = MetricsAggregateFunction.Average)
		{
			// With Max, the highest top is paired with the lowest base to give the full extent;
			// other functions apply the same aggregation to both ends.
			return GetTopElevation(topLimit, aggFunc) - GetBaseElevation(baseLimit, aggFunc == MetricsAggregateFunction.Max ? MetricsAggregateFunction.Min : aggFunc);
		}

		public Dictionary<LayoutCorners, Vector3> GetTopPoints(BayTopTarget target)
		{
			var elevation = 0.0;
			switch (target)
			{
				// Unknown targets give null.
				case BayTopTarget.Header:
					return Verticals.GetHeaderTopPoints();
				case BayTopTarget.TopEnd:
					return Verticals.GetTopEndPoints();
				case BayTopTarget.BeforeNode:
					return Verticals.GetTopNodePoints();
				case BayTopTarget.TopJack:
					elevation = this.Levels.TopLevel.BaseElevation;
					return this.Verticals.GetBasePoints().ToDictionary(x => x.Key, y => y.Value.SetZ(elevation));
				case BayTopTarget.FirstPlanked:
					elevation = (this.Levels.GetTopPlankedLevel() ?? this.Levels.BaseLevel).BaseElevation;
					return this.Verticals.GetBasePoints().ToDictionary(x => x.Key, y => y.Value.SetZ(elevation));
				case BayTopTarget.Bearer:
					elevation = this.Levels.TopLevel.BaseElevation;
					// The bearer top adds the top level's guardrail nodes at that corner × node
					// spacing. For example, a base of 6000 with 2 nodes at 500 gives 7000.
					return this.Verticals.GetBasePoints().ToDictionary(x => x.Key, y => y.Value.SetZ(elevation + this.Levels.TopLevel.GetNumGuardrailNodes(y.Key) * this.NodeSpacing_v));
				default:
					return null;
			}
		}

		public Dictionary<LayoutCorners, Vector3> GetBasePoints(BayBaseTarget target)
		{
			switch (target)
			{
				case BayBaseTarget.FirstJack:
					return Verticals.GetBaseJackPoints();
				case BayBaseTarget.FirstEnd:
					return Verticals.GetBottomEndPoints();
				case BayBaseTarget.FirstNode:
					return Verticals.GetFirstNodePoints();
				case BayBaseTarget.FirstVert:
					return Verticals.GetBasePoints();
				case BayBaseTarget.FirstDeckBase:
					// Every corner is flattened to the first planked level's base elevation.
					var elevation = Levels.GetFistPlankedLevel().BaseElevation;
					return Verticals.GetBasePoints().ToDictionary(x => x.Key, y => y.Value.SetZ(elevation));
				default:
					return null;
			}
		}

		public IEnumerable<double> GetActiveTopElevations(BayTopTarget target)
		{
			var topDeck = this.Levels.GetTopPlankedLevel() ?? this.Levels.BaseLevel;
			// Without active verticals, a single elevation is taken from the levels.
			if (Verticals.ActiveItems().IsNullOrEmpty())
			{
				switch (target)
				{
					case BayTopTarget.Header:
					case BayTopTarget.TopEnd:
					case BayTopTarget.BeforeNode:
					case BayTopTarget.TopJack:
					case BayTopTarget.Bearer:
						return new List<double> { this.Levels.TopLevel.BaseElevation };
					case BayTopTarget.FirstPlanked:
						return new List<double> { topDeck.BaseElevation };
					default:
						return Enumerable.Empty<double>();
				}
			}

			switch (target)
			{
				case BayTopTarget.Header:
					return this.Verticals.ActiveItems().Select(x => x.GetHeaderTop().Z);
				case BayTopTarget.TopEnd:
					return this.Verticals.ActiveItems().Select(x => x.TopEnd.Z);
				case BayTopTarget.BeforeNode:
					return this.Verticals.ActiveItems().Select(x => x.TopNode.Z);
				case BayTopTarget.TopJack:
					// Yields the same value once per active vertical, so averages are unchanged.
					return this.Verticals.ActiveItems().Select(x => this.Levels.TopLevel.BaseElevation);
				case BayTopTarget.FirstPlanked:
					return this.Verticals.ActiveItems().Select(x => (this.Levels.GetTopPlankedLevel() ?? this.Levels.BaseLevel).BaseElevation);
				case BayTopTarget.Bearer:
					return this.Verticals.ActiveItems().Select(x => this.Levels.TopLevel.BaseElevation + this.Levels.TopLevel.GetNumGuardrailNodes(x.ParentCorner.GetValueOrDefault()) * this.NodeSpacing_v);
				default:
					return Enumerable.Empty<double>();
			}
		}

		public IEnumerable<double> GetActiveBaseElevations(BayBaseTarget target)
		{
			// FirstDeckBase below returns a single value even when verticals are active.
			var res = Verticals.ActiveItems();
			if (res.IsNullOrEmpty())
			{
				switch (target)
				{
					case BayBaseTarget.FirstJack:
					case BayBaseTarget.FirstEnd:
					case BayBaseTarget.FirstNode:
					case BayBaseTarget.FirstVert:
						return new List<double> { this.BaseElevation };
					case BayBaseTarget.FirstDeckBase:
						return new List<double> { (this.Levels.GetFistPlankedLevel() ?? this.Levels.BaseLevel).BaseElevation };
					default:
						return Enumerable.Empty<double>();
				}
			}

			switch (target)
			{
				case BayBaseTarget.FirstJack:
					return res.Select(x => x.GetBaseJackBottom().Z);
				case BayBaseTarget.FirstEnd:
					return res.Select(x => x.BottomEnd.Z);
				case BayBaseTarget.FirstNode:
					return res.Select(x => x.BottomNode.Z);
				case BayBaseTarget.FirstVert:
					return res.Select(x => x.BasePoint.Z);
				case BayBaseTarget.FirstDeckBase:
					return new List<double> { (this.Levels.GetFistPlankedLevel() ?? this.Levels.GetFirst()).BaseElevation };
				default:
					return Enumerable.Empty<double>();
			}
		}

		public double GetBaseElevation(BayBaseTarget limit = BayBaseTarget.FirstVert, MetricsAggregateFunction aggFunc = MetricsAggregateFunction.Average)
		{
			switch (aggFunc)
			{
				case MetricsAggregateFunction.Min:
					// An empty sequence is treated as 0, and unknown functions return 0.
					return GetActiveBaseElevations(limit).DefaultIfEmpty().Min();
				case MetricsAggregateFunction.Sum: // a bay's share of a total stands at its mean elevation
				case MetricsAggregateFunction.Average:
					return GetActiveBaseElevations(limit).DefaultIfEmpty().Average();
				case MetricsAggregateFunction.Max:
					return GetActiveBaseElevations(limit).DefaultIfEmpty().Max();
				default:
					return 0;
			}
		}

		public double GetTopElevation(BayTopTarget limit = BayTopTarget.Bearer, MetricsAggregateFunction aggFunc = MetricsAggregateFunction.Average)
		{
			switch (aggFunc)
			{
				case MetricsAggregateFunction.Min:
					return GetActiveTopElevations(limit).DefaultIfEmpty().Min();
				case MetricsAggregateFunction.Sum: // a bay's share of a total stands at its mean elevation
				case MetricsAggregateFunction.Average:
					return GetActiveTopElevations(limit).DefaultIfEmpty().Average();
				case MetricsAggregateFunction.Max:
					return GetActiveTopElevations(limit).DefaultIfEmpty().Max();
				default:
					return 0;
			}
		}

		public double GetHighestElevation()
		{
			// Highest header top across the active verticals.
			return GetTopElevation(BayTopTarget.Header, MetricsAggregateFunction.Max);
		}

		public double GetLowestElevation()
		{
			// Lowest base jack bottom across the active verticals.
			return GetBaseElevation(BayBaseTarget.FirstJack, MetricsAggregateFunction.Min);
		}

		public double GetLowestElevationOffset()
		{
			return BaseElevation - this.GetLowestElevation();
		}

		public double GetBayLength()
		{
			var bayLength = GetAllSideLengths().Max(x => x.Value);
			return bayLength;
		}

		public double GetTotalLevelLength()
		{
			// Counted levels × the longest side. For example, 4 levels and a 2500 side give 10000.
			var bayLength = Levels.ActiveItems().Where(x => !x.ExcludedFromMetric(MetricsQuantityType.BillOfMaterials | MetricsQuantityType.PriceList)).Count() * GetBayLength();
			return bayLength;
		}

		public double GetTotalDeckLength()
		{
			// Runner lengths of the active planked levels.
			return Levels.ActiveItems().Where(x => x.IsPlanked).Sum(x => x.GetRunnerLength());
		}

		public double GetTotalDeckArea()
		{
			// Planked active levels × base area.
			return GetTotalDeckLevels() * GetBaseArea();
		}

		public int GetTotalDeckLevels()
		{
			return Levels.ActiveItems().Where(x => x.IsPlanked).Count();
		}

		public double GetTotalVerticalLadderLength()
		{
			if (!HasLadders())
			{
				return 0;
			}
			// Heights of the ladder runs that are not skipped.
			return this.LadderRuns.Items.Where(x => !x.Skip).Sum(x => x.GetTotalHeight());
		}

		public double GetTotalOpenSideLength()
		{
			// Lengths of the sides with no neighbour.
			return EmptySides().ToList().Sum(x => GetSideLength(x));
		}

		public double GetExternalSurfaceAra(BayBaseTarget baseLimit = BayBaseTarget.FirstVert, BayTopTarget topLimit = BayTopTarget.Bearer, MetricsAggregateFunction aggFunc = MetricsAggregateFunction.Average)
		{
			// Sum of each active level's external surface area.
			return Levels.ActiveItems().Sum(x => x.GetExternalSurfaceArea());
		}

		public double GetWorkingSurfaceArea(BayBaseTarget baseLimit = BayBaseTarget.FirstVert, BayTopTarget topLimit = BayTopTarget.Bearer, MetricsAggregateFunction aggFunc = MetricsAggregateFunction.Average)
		{
			var height = GetTotalHeight(baseLimit, topLimit, aggFunc);

			var total = 0.0;
			// Sum of working side lengths × total height. For example, 2500 + 1500 over 10000
			// gives 40000000.
			foreach(var item in WorkingSides.ToList())
			{
				total += GetSideLength(item);
			}
			return total * height;
		}

		public double GetTotalNettingArea()
		{
			// Level netting, plus the top and bottom quads when those flags are set.
			var total = Levels.ActiveItems().Sum(x => x.GetNettingArea());
			if (TopNetting)
			{
				var top = new Quad3(Verticals.GetTopEndPoints().Select(x => x.Value).ToArray());
				total += top.Area();
			}
			if (BottomNetting)
			{
				var bottom = new Quad3(Verticals.GetBottomEndPoints().Select(x => x.Value).ToArray());
				total += bottom.Area();
			}
			return total;

		}

		public bool IndependentToeBoards()
		{
			// Falls back to the global setting.
			return this.SystemOptions?.IndependentToeBoards ?? SettingsManager.IndependentToeBoards;
		}
	}
}
