/*
 * Holds nullable decking settings (offsets, overhangs, plank width, levels, spacing, bay and level
 * selections, plank type and per-type edge offsets) as an options model backed by a
 * DeckingOptionsData entity. Every property is stored through the base class's GetValue and
 * SetValue, so null means the setting is unset. MapFromEntity copies entity fields in and then
 * calls the base, while MapToEntity calls the base first and then writes each property back.
 * InheritFrom fills only the unset values from another instance, and GetPlankEdgeOffset chooses
 * between the single EdgeOffset and the per-type EdgeOffsets map.
 */
using System.Collections.Generic;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    public class DeckingOptions : OptionsEntityModelBase<DeckingOptionsData>
    {
        public DeckingOptions()
        {
        }

        protected DeckingOptions(DeckingOptionsData entity) : base(entity)
        {
        }

        protected DeckingOptions(DeckingOptions other) : base (other)
        {
        }

        /// <summary>
        /// Returns null for a null entity instead of throwing, so callers can pass optional data
        /// straight through.
        /// </summary>
        public static DeckingOptions CreateFrom(DeckingOptionsData entity)
        {
            return entity != null ? new DeckingOptions(entity) : null;
        }

        public static DeckingOptions CreateFrom(DeckingOptions other)
        {
            return other != null ? new DeckingOptions(other) : null;
        }

        #region Properties

        /// <summary>
        /// Hides the base ParentOptions with a typed view; the getter yields null when the base
        /// parent is not a DeckingOptions.
        /// </summary>
        public new DeckingOptions ParentOptions
        {
            get => base.ParentOptions as DeckingOptions;
            set => base.ParentOptions = value;
        }

        /// <summary>
        /// Used by GetPlankEdgeOffset only when the plank type is None; other types read
        /// EdgeOffsets instead.
        /// </summary>
        public FxValue? EdgeOffset
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }

        public FxValue? WoodPlankMinOverhang
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }

        public FxValue? WoodPlankMaxOverhang
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }

        public FxValue? PlankWidth
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }

        public int? StartLevel
        {
            get => GetValue<int?>();
            set => SetValue(value);
        }

        public bool? SkipPlanks
        {
            get => GetValue<bool?>();
            set => SetValue(value);
        }

        public bool? UseSameSize
        {
            get => GetValue<bool?>();
            set => SetValue(value);
        }

        public int? VerticalSpacing
        {
            get => GetValue<int?>();
            set => SetValue(value);
        }

        public int? Overlap
        {
            get => GetValue<int?>();
            set => SetValue(value);
        }

        public string GroupTag
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public PlankedBays? PlankedBays
        {
            get => GetValue<PlankedBays?>();
            set => SetValue(value);
        }

        public PlankedLevels? PlankedLevelsConfig
        {
            get => GetValue<PlankedLevels?>();
            set => SetValue(value);
        }

        public CornerDeckShape? CornerDeckType
        {
            get => GetValue<CornerDeckShape?>();
            set => SetValue(value);
        }

        public PlankSelection? LayoutOptions
        {
            get => GetValue<PlankSelection?>();
            set => SetValue(value);
        }

        public AlignDirection? PlankDirection
        {
            get => GetValue<AlignDirection?>();
            set => SetValue(value);
        }

        public PlankType? PlankType
        {
            get => GetValue<PlankType?>();
            set => SetValue(value);
        }

        public Dictionary<PlankType, FxValue> EdgeOffsets
        {
            get => GetValue<Dictionary<PlankType, FxValue>>();
            set => SetValue(value);
        }

        public bool? OverlapPlanks
        {
            // Boolean view over Overlap: null stays null, 0 reads false and any other number, such
            // as 3 or -1, reads true. Setting true stores 1, so an Overlap of 3 becomes 1 after it
            // is read and written back.
            get => Overlap != null ? Overlap != 0 : (bool?) null;
            set => Overlap = value != null ? (value.Value ? 1 : 0) : (int?) null;
        }

        public bool InternalPlanking
        {
            // Reads the Internal flag of PlankedBays; an unset PlankedBays reads as false.
            get => PlankedBays?.HasFlag(Core.PlankedBays.Internal) ?? false;
            set
            {
                if (value)
                {
                    // Turning Internal on when PlankedBays is unset gives Perimeter|Internal, not
                    // Internal alone. Turning it off when unset stores Perimeter, so assigning
                    // false still changes the property from null. Otherwise only the Internal flag
                    // is added or removed and the other flags are kept.
                    if (!PlankedBays.HasValue)
                        PlankedBays = Core.PlankedBays.Perimeter | Core.PlankedBays.Internal;
                    else if (!PlankedBays.Value.HasFlag(Core.PlankedBays.Internal))
                        PlankedBays = PlankedBays.Value.AddFlag(Core.PlankedBays.Internal);
                }
                else if (!PlankedBays.HasValue)
                    PlankedBays = Core.PlankedBays.Perimeter;
                else
                    PlankedBays = PlankedBays.GetValueOrDefault().RemoveFlag(Core.PlankedBays.Internal);
            }
        }
        #endregion

        public override void MapFromEntity(DeckingOptionsData entity)
        {
            // Simple fields are assigned even when the entity holds null, so an unset entity field
            // clears the value held here.
            PlankedBays = entity.plankedBays;
            PlankedLevelsConfig = entity.plankedLevelsConfig;
            CornerDeckType = entity.cornerDeckShape;
            GroupTag = entity.groupTag;
            LayoutOptions = entity.layoutOptions;
            PlankDirection = entity.plankDirection;
            EdgeOffset = entity.edgeOffset;
            WoodPlankMinOverhang = entity.woodMinOverhang;
            WoodPlankMaxOverhang = entity.woodMaxOverhang;
            PlankWidth = entity.plankWidth;
            StartLevel = entity.startLevel;
            VerticalSpacing = entity.verticalSpacing;
            Overlap = entity.overlap;
            PlankType = entity.plankType;
            SkipPlanks = entity.skipPlanks;
            UseSameSize = entity.useSameSize;

            // A null or empty entity map leaves the current EdgeOffsets untouched; otherwise a new
            // dictionary copy is stored, so later edits here do not change the entity's map.
            if (!entity.edgeOffsets.IsNullOrEmpty())
                EdgeOffsets = new Dictionary<PlankType, FxValue>(entity.edgeOffsets);

            // The base mapping runs after the decking fields have been set.
            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            // The base mapping runs before the decking fields are written, the reverse of the
            // order in MapFromEntity.
            base.MapToEntity();
            Entity.plankedBays = GetProperty(() => this.PlankedBays);
            Entity.plankedLevelsConfig = GetProperty(() => this.PlankedLevelsConfig);
            Entity.cornerDeckShape = GetProperty(() => this.CornerDeckType);
            Entity.groupTag = GetProperty(() => this.GroupTag);
            Entity.layoutOptions = GetProperty(() => this.LayoutOptions);
            Entity.plankDirection = GetProperty(() => this.PlankDirection);
            Entity.edgeOffset = GetProperty(() => this.EdgeOffset);
            Entity.woodMinOverhang = GetProperty(() => this.WoodPlankMinOverhang);
            Entity.woodMaxOverhang = GetProperty(() => this.WoodPlankMaxOverhang);
            Entity.plankWidth = GetProperty(() => this.PlankWidth);
            Entity.startLevel = GetProperty(() => this.StartLevel);
            Entity.verticalSpacing = GetProperty(() => this.VerticalSpacing);
            Entity.overlap = GetProperty(() => this.Overlap);
            Entity.plankType = GetProperty(() => this.PlankType);
            Entity.skipPlanks = GetProperty(() => this.SkipPlanks);
            Entity.useSameSize = GetProperty(() => this.UseSameSize);

            // edgeOffsets is written only when the map is non-empty, as a copy; otherwise
            // Entity.edgeOffsets keeps whatever it held before.
            if (!(GetProperty(() => this.EdgeOffsets)).IsNullOrEmpty())
                Entity.edgeOffsets = new Dictionary<PlankType, FxValue>(GetProperty(() => this.EdgeOffsets));
        }

        public void InheritFrom(DeckingOptions other)
        {
            // A null source leaves every value unchanged.
            if (other == null)
                return;

            // Each property keeps its own value and takes the other's only when its own is null.
            // For example, if PlankWidth is null and the other's is 0.3, it becomes 0.3; if
            // StartLevel is 2 and the other's is 5, it stays 2.
            PlankedBays = PlankedBays ?? other.PlankedBays;
            PlankedLevelsConfig = PlankedLevelsConfig ?? other.PlankedLevelsConfig;                
            CornerDeckType = CornerDeckType ?? other.CornerDeckType;
            GroupTag = GroupTag ?? other.GroupTag;
            LayoutOptions = LayoutOptions ?? other.LayoutOptions;
            PlankDirection = PlankDirection ?? other.PlankDirection;
            EdgeOffset = EdgeOffset ?? other.EdgeOffset;
            WoodPlankMinOverhang = WoodPlankMinOverhang ?? other.WoodPlankMinOverhang;
            WoodPlankMaxOverhang = WoodPlankMaxOverhang ?? other.WoodPlankMaxOverhang;
            PlankWidth = PlankWidth ?? other.PlankWidth;
            StartLevel = StartLevel ?? other.StartLevel;
            VerticalSpacing = VerticalSpacing ?? other.VerticalSpacing;
            Overlap = Overlap ?? other.Overlap;
            PlankType = PlankType ?? other.PlankType;
            SkipPlanks = SkipPlanks ?? other.SkipPlanks;
            UseSameSize = UseSameSize ?? other.UseSameSize;

            // Merges the maps: if this instance has none, it takes a new copy of the other's map,
            // so the two do not share one dictionary. Otherwise only keys missing here are added,
            // and entries already present win.
            if (!other.EdgeOffsets.IsNullOrEmpty())
            {
                if (EdgeOffsets == null)
                    EdgeOffsets = new Dictionary<PlankType, FxValue>(other.EdgeOffsets);
                else
                {
                    foreach (var pair in other.EdgeOffsets)
                    {
                        if (!EdgeOffsets.ContainsKey(pair.Key))
                            EdgeOffsets[pair.Key] = pair.Value;
                    }
                }
            }
        }

        public FxValue? GetPlankEdgeOffset(PlankType plankType)
        {
            // PlankType None uses the single EdgeOffset value.
            if (plankType == Ixrodor.Exchange.Core.PlankType.None)
                return EdgeOffset;

            // Other plank types are looked up in EdgeOffsets; EdgeOffset is not used as a fallback
            // when the type has no entry.
            return EdgeOffsets.GetValueOrNull(plankType);
        }
    }
}
