/*
 * Holds one set of ladder design options whose values are nullable, with null treated as "not
 * set". Values go through the base class's GetValue/SetValue store, and MapFromEntity and
 * MapToEntity copy them to and from a LadderOptionsData entity under different field names.
 * InheritFrom fills unset values from another instance, and nested deck access settings sit in a
 * child DeckAccessOptions object. Convenience properties translate flags, layout parts and access
 * settings, falling back to SettingsManager defaults when no child exists. GetDefaultLadderOptions
 * builds starting sets from AppSettings for vertical or inclined ladders.
 */
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using Newtonsoft.Json;
using System.Linq.Expressions;

namespace Ixrodor.Designer.Library
{
    public class LadderOptions : OptionsEntityModelBase<LadderOptionsData>
    {

        public LadderOptions()
        {
        }

        protected LadderOptions(LadderOptionsData entity)
            : base(entity)
        {
        }

        protected LadderOptions(LadderOptions other)
            : base(other)
        {
        }

        /// <summary>
        /// Returns null for a null entity, so callers can map optional data without checking it
        /// first.
        /// </summary>
        public static LadderOptions CreateFrom(LadderOptionsData entity)
        {
            if (entity != null)
                return new LadderOptions(entity);
            return null;
        }

        /// <summary>
        /// Copy factory that goes through the protected copy constructor; a null source gives null
        /// rather than an empty set.
        /// </summary>
        public static LadderOptions CreateFrom(LadderOptions other)
        {
            if (other != null)
                return new LadderOptions(other);
            return null;
        }

        public LadderOptions ParentOptions
        {
            get
            {
                return base.ParentOptions as LadderOptions;
            }
            // Sets the base parent link, then points the child deck access options at the new
            // parent's child so lookups chain at both levels. GetProperty is used so the chain is
            // only updated on a locally stored child. A null parent clears the child's parent too,
            // because value?.DeckAccessOptions gives null.
            set
            {
                base.ParentOptions = value;

                if (GetProperty(() => DeckAccessOptions) != null)
                {
                    DeckAccessOptions.ParentOptions = value?.DeckAccessOptions;
                }
            }
        }
        /// <summary>
        /// Flag value: Inclined, IsHookOnLadder and GetDefaultLadderOptions test single flags
        /// within it.
        /// </summary>
        public LadderTypes? LadderType
        {
            get => GetValue<LadderTypes?>();
            set => SetValue(value);
        }
        public LadderMaterial? MaterialType
        {
            get => GetValue<LadderMaterial?>();
            set => SetValue(value);
        }
        public LadderCageType? LadderCageType
        {
            get => GetValue<LadderCageType?>();
            set => SetValue(value);
        }
        public LadderConfig? LadderRunConfig
        {
            get => GetValue<LadderConfig?>();
            set => SetValue(value);
        }
        public AlignDirection? Direction
        {
            get => GetValue<AlignDirection?>();
            set => SetValue(value);
        }
        public int? LevelsPerRun
        {
            get => GetValue<int?>();
            set => SetValue(value);
        }
        public int? LadderBrackets
        {
            get => GetValue<int?>();
            set => SetValue(value);
        }
        public int? StartLevel
        {
            get => GetValue<int?>();
            set => SetValue(value);
        }
        public int? TopLevel
        {
            get => GetValue<int?>();
            set => SetValue(value);
        }
        public bool? VerticalSupportTube
        {
            get => GetValue<bool?>();
            set => SetValue(value);
        }
        public bool? HorizontalSupportTubes
        {
            get => GetValue<bool?>();
            set => SetValue(value);
        }
        public bool? StackedInLine
        {
            get => GetValue<bool?>();
            set => SetValue(value);
        }
        public bool? BracketLandingDecks
        {
            get => GetValue<bool?>();
            set => SetValue(value);
        }
        public bool? InclinedLadderBracket
        {
            get => GetValue<bool?>();
            set => SetValue(value);
        }
        public FxValue? BracketLandingSize
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }
        public FxValue? InclineAngle
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }
        public FxValue? LadderWidth
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }
        public FxValue? LadderCageStartHeight
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }
        public FxValue? LadderCageSpacing
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }
        public FxValue? LadderCageHeight
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }
        public FxValue? GroundStartOffset
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }
        public FxValue? DeckStartOffset
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }
        public FxValue? AboveDeckHeight
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }

        public DeckAccessOptions DeckAccessOptions
        {
            get => GetValue<DeckAccessOptions>();
            set => SetChildValue(value);
        }

        /// <summary>
        /// Read as a non-nullable TransformLayout and exposed as nullable; ParentSide, ParentCorner
        /// and Position each read or replace one part of it.
        /// </summary>
        public TransformLayout? Layout
        {
            get => GetValue<TransformLayout>();
            set => SetValue(value);
        }
        public LayoutSides? ParentSide
        {
            get => Layout?.GetSides();
            // Builds a new layout with the changed sides and assigns it, then raises a
            // notification for the dotted path so bindings on the nested member refresh as well.
            set
            {
                Layout = Layout.WithSides(value);
                RaisePropertiesChanged("Layout.Sides");
            }
        }
        public LayoutCorners? ParentCorner
        {
            get => Layout?.GetCorners();
            set
            {
                Layout = Layout.WithCorners(value);
                RaisePropertiesChanged("Layout.Corners");
            }
        }
        public LayoutPosition? Position
        {
            get => Layout?.Position;
            // Works like ParentSide: the whole layout is replaced with only the position changed,
            // then "Layout.Position" is announced.
            set
            {
                Layout = Layout.WithPosition(value);
                RaisePropertiesChanged("Layout.Position");
            }
        }

        /// <summary>
        /// An enum cast in both directions, so it depends on HorizontalAlignment and LayoutPosition
        /// sharing the same underlying numbers for the members in use.
        /// </summary>
        public HorizontalAlignment? SideAlignment
        {
            get => (HorizontalAlignment?)Position;
            set => Position = (LayoutPosition?)value;
        }


        public bool Inclined
        {
            get => LadderType.HasLadderType(LadderTypes.Inclined);
            // Starts from the current flags, or the zero value when unset, and sets or clears only
            // the Inclined flag. For example, with LadderType null, setting true stores just
            // Inclined, and setting false stores the zero value, which is no longer null.
            set => LadderType = LadderType.GetValueOrDefault().SetFlag(LadderTypes.Inclined, value);
        }
        public bool IsHookOnLadder
        {
            get => LadderType.HasLadderType(LadderTypes.Hook);
            // Same pattern as Inclined for the Hook flag; other flags already in LadderType are
            // kept.
            set => LadderType = LadderType.GetValueOrDefault().SetFlag(LadderTypes.Hook, value);
        }
        public FxValue InsideAccessWidth
        {
            // Reads through the child deck access options when there is one; otherwise it reports
            // the application-wide default and stores nothing.
            get => DeckAccessOptions?.InsideAccessWidth ?? SettingsManager.InsideLadderAccessWidth;
            // Writing always goes into the locally stored child, and GetDeckAccessOptions creates
            // one first when missing, so a single set can add the whole child object.
            set => GetDeckAccessOptions().InsideAccessWidth = value;
        }
        public FxValue InsideAccessLength
        {
            get => DeckAccessOptions?.InsideAccessLength ?? SettingsManager.InsideLadderAccessLength;
            set => GetDeckAccessOptions().InsideAccessLength = value;
        }
        public FxValue OutsideAccessSize
        {
            get => DeckAccessOptions?.OutsideAccessSize ?? SettingsManager.OutsideLadderAccessSize;
            set => GetDeckAccessOptions().OutsideAccessSize = value;
        }
        public LayoutPosition OutsideAccessSide
        {
            // Unlike the other access properties, the fallback here is LayoutPosition.Default
            // rather than a SettingsManager value.
            get => DeckAccessOptions?.OutsideAccessSide ?? LayoutPosition.Default;
            set => GetDeckAccessOptions().OutsideAccessSide = value;
        }
        public InsideLadderAccessTypes InsideAccessType
        {
            get => DeckAccessOptions?.InsideAccessType ?? SettingsManager.InsideLadderAccessType;
            set => GetDeckAccessOptions().InsideAccessType = value;
        }
        public OutsideLadderAccessTypes OutsideAccessType
        {
            get => DeckAccessOptions?.OutsideAccessType ?? SettingsManager.OutsideLadderAccessType;
            set => GetDeckAccessOptions().OutsideAccessType = value;
        }
        public bool AddLadderCage
        {
            // Any cage type other than zero counts as having a cage; an unset cage type reads as
            // false.
            get => LadderCageType.GetValueOrDefault() != 0;
            // Setting true always stores TopAndIntermediate, even when another cage type was
            // already chosen; setting false stores None rather than null.
            set => LadderCageType = value ? Ixrodor.Exchange.Core.LadderCageType.TopAndIntermediate : Ixrodor.Exchange.Core.LadderCageType.None;
        }


        /// <summary>
        /// Copies every entity field into the matching property; some names differ, e.g.
        /// sideBracketLanding maps to BracketLandingDecks and groundOffset to GroundStartOffset.
        /// The child is rebuilt with CreateFrom, so a null entity child leaves DeckAccessOptions
        /// null. The base mapping runs last, after the ladder values are in place.
        /// </summary>
        public override void MapFromEntity(LadderOptionsData entity)
        {
            LadderType = entity.ladderType;
            Layout = entity.layout;
            Direction = entity.direction;
            MaterialType = entity.materialType;
            LevelsPerRun = entity.levelsPerRun;
            VerticalSupportTube = entity.verticalSupportTube;
            HorizontalSupportTubes = entity.horizontalSupportTubes;
            StackedInLine = entity.stackedInLine;
            LadderCageType = entity.cageType;
            LadderRunConfig = entity.ladderRunConfig;
            StartLevel = entity.startLevel;
            TopLevel = entity.topLevel;
            BracketLandingDecks = entity.sideBracketLanding;
            BracketLandingSize = entity.sideBracketSize;
            LadderWidth = entity.ladderWidth;
            InclineAngle = entity.inclineAngle;
            LadderBrackets = entity.ladderBrackets;
            LadderCageStartHeight = entity.cageStartHeight;
            LadderCageHeight = entity.cageHeight;
            LadderCageSpacing = entity.cageSpacing;
            GroundStartOffset = entity.groundOffset;
            DeckStartOffset = entity.deckOffset;
            AboveDeckHeight = entity.aboveDeckHeight;
            InclinedLadderBracket = entity.inclinedLadderBracket;
            DeckAccessOptions = DeckAccessOptions.CreateFrom(entity.deckAccessOptions);
            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            // The base part is written first, then each field is read with GetProperty, which per
            // the note below returns only locally set values, so values inherited from a parent
            // are not saved into the entity.
            base.MapToEntity();
            Entity.ladderType = GetProperty(() => LadderType);
            Entity.layout = GetProperty(() => Layout);
            Entity.direction = GetProperty(() => Direction);
            Entity.materialType = GetProperty(() => MaterialType);
            Entity.levelsPerRun = GetProperty(() => LevelsPerRun);
            Entity.verticalSupportTube = GetProperty(() => VerticalSupportTube);
            Entity.horizontalSupportTubes = GetProperty(() => HorizontalSupportTubes);
            Entity.stackedInLine = GetProperty(() => StackedInLine);
            Entity.cageType = GetProperty(() => LadderCageType);
            Entity.ladderRunConfig = GetProperty(() => LadderRunConfig);
            Entity.startLevel = GetProperty(() => StartLevel);
            Entity.topLevel = GetProperty(() => TopLevel);
            Entity.sideBracketLanding = GetProperty(() => BracketLandingDecks);
            Entity.sideBracketSize = GetProperty(() => BracketLandingSize);
            Entity.inclineAngle = GetProperty(() => InclineAngle);
            Entity.ladderBrackets = GetProperty(() => LadderBrackets);
            Entity.cageStartHeight = GetProperty(() => LadderCageStartHeight);
            Entity.cageHeight = GetProperty(() => LadderCageHeight);
            Entity.cageSpacing = GetProperty(() => LadderCageSpacing);
            Entity.groundOffset = GetProperty(() => GroundStartOffset);
            Entity.deckOffset = GetProperty(() => DeckStartOffset);
            Entity.aboveDeckHeight = GetProperty(() => AboveDeckHeight);
            Entity.ladderWidth = GetProperty(() => LadderWidth);
            Entity.inclinedLadderBracket = GetProperty(() => InclinedLadderBracket);
            // Null when there is no locally stored child; otherwise the child maps itself and
            // hands back its entity.
            Entity.deckAccessOptions = GetProperty(() => DeckAccessOptions)?.MapAndGetEntity();
        }

        /// <summary>
        /// Fills only the values that are still null from the other set, so values already set here
        /// always win. A null source is ignored.
        /// </summary>
        public void InheritFrom(LadderOptions other)
        {
            if (other == null)
            {
                return;
            }

            LadderType = LadderType ?? other.LadderType;
            // Layout is not tested with ?? but with IsNullOrEmpty, so an existing but empty layout
            // is also replaced by the other set's layout.
            Layout = Layout.IsNullOrEmpty() ? other.Layout : Layout;
            Direction = Direction ?? other.Direction;
            MaterialType = MaterialType ?? other.MaterialType;
            LevelsPerRun = LevelsPerRun ?? other.LevelsPerRun;
            VerticalSupportTube = VerticalSupportTube ?? other.VerticalSupportTube;
            HorizontalSupportTubes = HorizontalSupportTubes ?? other.HorizontalSupportTubes;
            StackedInLine = StackedInLine ?? other.StackedInLine;
            LadderCageType = LadderCageType ?? other.LadderCageType;
            LadderRunConfig = LadderRunConfig ?? other.LadderRunConfig;
            StartLevel = StartLevel ?? other.StartLevel;
            TopLevel = TopLevel ?? other.TopLevel;
            BracketLandingDecks = BracketLandingDecks ?? other.BracketLandingDecks;
            BracketLandingSize = BracketLandingSize ?? other.BracketLandingSize;
            LadderWidth = LadderWidth ?? other.LadderWidth;
            InclineAngle = InclineAngle ?? other.InclineAngle;
            LadderBrackets = LadderBrackets ?? other.LadderBrackets;
            LadderCageStartHeight = LadderCageStartHeight ?? other.LadderCageStartHeight;
            LadderCageHeight = LadderCageHeight ?? other.LadderCageHeight;
            LadderCageSpacing = LadderCageSpacing ?? other.LadderCageSpacing;
            GroundStartOffset = GroundStartOffset ?? other.GroundStartOffset;
            DeckStartOffset = DeckStartOffset ?? other.DeckStartOffset;
            AboveDeckHeight = AboveDeckHeight ?? other.AboveDeckHeight;
            InclinedLadderBracket = InclinedLadderBracket ?? other.InclinedLadderBracket;
            // When the other set has deck access options, the local child is created if needed and
            // merged recursively, so afterwards this set holds its own child even if every value
            // in it came from the other.
            if (other.DeckAccessOptions != null)
            {
                GetDeckAccessOptions().InheritFrom(other.DeckAccessOptions);
            }
        }

        public bool HasExternalLadders()
        {
            // True when the run config has BottomExt, TopExt or Top; an unset config gives false.
            // For example, a config of Top alone gives true here but false from
            // HasInternalLadders.
            return LadderRunConfig != null && (LadderRunConfig.HasFlag(LadderConfig.BottomExt) ||
                LadderRunConfig.HasFlag(LadderConfig.TopExt) || LadderRunConfig.HasFlag(LadderConfig.Top));
        }

        public bool HasInternalLadders()
        {
            // True for TopExt, BottomExt or Bottom, so the two Ext flags count as both internal
            // and external.
            return LadderRunConfig != null && (LadderRunConfig.HasFlag(LadderConfig.TopExt) ||
                LadderRunConfig.HasFlag(LadderConfig.BottomExt) || LadderRunConfig.HasFlag(LadderConfig.Bottom));
        }

        public DeckAccessOptions GetDeckAccessOptions()
        {
            // If no options are set there may be no DeckAccessOptions yet; in that case default options are created and set.
            // NOTE: GetProperty doesn't return inherited options
            return GetProperty(() => DeckAccessOptions) ?? (DeckAccessOptions = new DeckAccessOptions());
        }

        /// <summary>
        /// Returns the stored layout, or, when none is stored, creates a default TransformLayout,
        /// stores it through the Layout setter and returns that same value.
        /// </summary>
        public TransformLayout GetLayout()
        {
            TransformLayout layout = Layout.GetValueOrDefault();
            if (!Layout.HasValue)
            {
                layout = new TransformLayout();
                Layout = layout;
                return layout;
            }
            else
                return layout;
        }

        /// <summary>
        /// A null type or any type carrying the Vertical flag gives vertical defaults. Because
        /// Vertical is tested first, a value with both Vertical and Inclined also gets vertical
        /// defaults. Inclined alone gives inclined defaults, and anything else, such as Hook only,
        /// returns null.
        /// </summary>
        public static LadderOptions GetDefaultLadderOptions(LadderTypes? ladderType = null)
        {
            if (ladderType == null || ladderType.HasLadderType(LadderTypes.Vertical))
            {
                // Run config, levels per run and layout sides come from the vertical settings, and
                // a fresh DeckAccessOptions is attached so access properties have a local child to
                // write into.
                return new LadderOptions()
                {
                    LadderType = LadderTypes.Vertical,
                    LadderRunConfig = AppSettings.Default.VerticalLadderConfig,
                    LevelsPerRun = AppSettings.Default.VerticalLadderRunLevels,
                    Layout = new TransformLayout()
                    {
                        Sides = AppSettings.Default.VerticalLadderSide,
                    },
                    DeckAccessOptions = new DeckAccessOptions(),
                };
            }
            else if (ladderType.HasLadderType(LadderTypes.Inclined))
            {
                // Mirrors the vertical branch but takes the inclined run config, run levels and
                // side from AppSettings.
                return new LadderOptions()
                {
                    LadderType = LadderTypes.Inclined,
                    LadderRunConfig = AppSettings.Default.InclinedLadderConfig,
                    LevelsPerRun = AppSettings.Default.InclinedLadderRunLevels,
                    Layout = new TransformLayout()
                    {
                        Sides = AppSettings.Default.InclinedLadderSide,
                    },
                    DeckAccessOptions = new DeckAccessOptions(),
                };
            }
            return null;
        }

    }
}
