using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using static Ixrodor.Designer.Math3D.MathLib.Angles;
namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// A Ladder, stairway, or ramp that connects bay levels
    /// </summary>
    public class LadderRun
        : BayElement<LadderRunData>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LadderRun"/> class.
        /// </summary>
        public LadderRun()
        {
            Entity = new LadderRunData();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LadderRun"/> class.
        /// </summary>
        /// <param name="entity">The entity.</param>
        protected LadderRun(LadderRunData entity)
            : base(entity)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LadderRun"/> class.
        /// </summary>
        /// <param name="other">The other.</param>
        protected LadderRun(LadderRun other)
            : base(other)
        {
        }

        /// <summary>
        /// Called when [initialization].
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            using (SuppressEvents())
            {
                // The type is set with events suppressed so initialization raises no change
                // notifications.
                ElementType = RelatedItemType.Stairway;
            }
        }

        /// <summary>
        /// Creates from.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns></returns>
        public static LadderRun CreateFrom(LadderRunData entity)
        {
            return entity == null ? null : new LadderRun(entity);
        }

        /// <summary>
        /// Creates from.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public static LadderRun CreateFrom(LadderRun other)
        {
            return other == null ? null : new LadderRun(other);
        }

        #endregion

        #region Properties

        private int? _startLevel;
        private int? _topLevel;
        private double _ladderBracketOffset = 100d;

        /// <summary>
        /// Gets or sets the start level.
        /// </summary>
        /// <value>
        /// The start level.
        /// </value>
        public BayLevel StartBayLevel => ParentBay?.Levels.GetLevelByIndex(StartLevelIndex);

        /// <summary>
        /// Gets or sets the top level.
        /// </summary>
        /// <value>
        /// The top level.
        /// </value>
        public BayLevel TopBayLevel => ParentBay?.Levels.GetLevelByIndex(TopLevelIndex);

        /// <summary>
        /// Gets the bay levels.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<BayLevel> GetBayLevels()
        {
            return ParentBay?.Levels.Items.Where(x => x.Index.IsWithin(StartLevelIndex, TopLevelIndex));
        }

        /// <summary>
        /// Gets the bay levels with Landings (Planked).
        /// </summary>
        /// <returns></returns>
        public IEnumerable<BayLevel> GetLandingBayLevels()
        {
            return GetBayLevels().Where(x => x.IsPlanked);
        }

        /// <summary>
        /// Gets the support leg.
        /// </summary>
        /// <returns></returns>
        public BayVertical GetSupportLeg()
        {
            // Without a layout, the vertical is looked up at LayoutCorners.None.
            return ParentBay?.Verticals[ParentLayout?.GetCorners() ?? LayoutCorners.None];
        }

        /// <summary>
        /// Gets the legs that give support to the ladder
        /// </summary>
        /// <returns></returns>
        public IEnumerable<BayVertical> GetLoadSupportLegs()
        {
            // The ParentBay check must stay before GroundLevel, which dereferences ParentBay. An
            // inclined run starting at ground has no load legs, while any other inclined run loads
            // all verticals of the bay.
            if (ParentBay == null || ParentSide == null || (IsInclined && GroundLevel))
            {
                return Enumerable.Empty<BayVertical>();
            }

            if (IsInclined)
            {
                return ParentBay.Verticals.Items;
            }

            // Centred, inside or left-facing vertical runs load their own side. Others load the
            // neighbouring side on their position's hand.
            if (ParentPosition == LayoutPosition.Center || IsInside || LadderOrientation == AlignDirection.Left)
            {
                return ParentBay.Verticals.GetSideVerticals(ParentSide.Value).ToList();
            }

            return ParentBay.Verticals.GetSideVerticals(ParentPosition == LayoutPosition.Left
                ? ParentSide.Value.LeftSide()
                : ParentSide.Value.RightSide()).ToList();
        }

        /// <summary>
        /// Gets or sets the start index.
        /// </summary>
        /// <value>
        /// The start index.
        /// </value>
        public int StartLevelIndex
        {
            // This falls back from this run's stored value to the options' start level, then to 0.
            // Only the stored field is written to the entity, so an inherited value is never
            // persisted.
            get => _startLevel ?? LadderOptions?.StartLevel ?? 0;
            set => SetValue(ref _startLevel, value);
        }

        /// <summary>
        /// Gets or sets the top index.
        /// </summary>
        /// <value>
        /// The top index.
        /// </value>
        public int TopLevelIndex
        {
            // With no stored or optioned top level, the run climbs one level. A start of 2 gives a
            // top of 3.
            get => _topLevel ?? (LadderOptions?.TopLevel ?? StartLevelIndex + 1);
            set => SetValue(ref _topLevel, value);
        }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        public FxValue? Height
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is inside.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is inside; otherwise, <c>false</c>.
        /// </value>
        public bool IsInside
        {
            get => ParentPlacement == LayoutPlacement.Inside;
            set => ParentPlacement = value ? LayoutPlacement.Inside : LayoutPlacement.Outside;
        }

        /// <summary>
        /// Gets or sets the ladder direction.
        /// </summary>
        /// <value>
        /// The ladder direction.
        /// </value>
        public AlignDirection? Orientation
        {
            get => GetValue<AlignDirection?>() ?? LadderOptions.Direction;
            set => SetValue(value);
        }

        /// <summary>
        /// Gets or sets the ladder options.
        /// </summary>
        /// <value>
        /// The ladder options.
        /// </value>
        public LadderOptions LadderOptions
        {
            get => GetValue<LadderOptions>() ?? ParentBay?.LadderOptions;
            set => SetChildValue(value);
        }

        /// <summary>
        /// Gets or sets the ladders.
        /// </summary>
        /// <value>
        /// The ladders.
        /// </value>
        public double[] Ladders
        {
            get => GetValue<double[]>();
            set => SetValue(value);
        }

        /// <summary>
        /// Gets or sets the Z order index.
        /// </summary>
        /// <value>
        /// The index.
        /// </value>
        public int Index
        {
            get => (int)Transform.ZOrder;
            set => Transform.ZOrder = value;
        }

        /// <summary>
        /// Gets or sets the type of the ladder.
        /// </summary>
        /// <value>
        /// The type of the ladder.
        /// </value>
        public LadderTypes LadderType
        {
            get => LadderOptions?.LadderType ?? ParentBay?.LadderOptions?.LadderType ?? AppSettings.Default.LadderType;
            set => GetLadderOptions().LadderType = value;
        }

        /// <summary>
        /// Gets or sets the rotation z.
        /// </summary>
        /// <value>
        /// The rotation z.
        /// </value>
        public override double RotationZ
        {
            // Without a bay and side, the base rotation applies. Otherwise the side angle minus
            // the relative angle is turned half a turn when outside.
            get
            {
                if (ParentBay == null || ParentSide == null)
                {
                    return base.RotationZ;
                }

                // the sides run clockwise: a ladder facing its side's frame turns a half turn when it stands outside
                var angle = ParentBay.GetSideAngle(ParentSide.Value) - GetRelativeAngle();

                if (!IsInside)
                {
                    angle += Math.PI;
                }

                return Normalize180(angle);
            }
        }

        /// <summary>
        /// Gets or sets the ladder orientation.
        /// </summary>
        /// <value>
        /// The ladder orientation.
        /// </value>
        public AlignDirection LadderOrientation
        {
            // Hook and ship ladders always report Left, whatever orientation is stored.
            get => IsHookOnLadder ? AlignDirection.Left : Orientation.GetValueOrDefault();
            set => Orientation = value;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is hook on ladder.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is hook on ladder; otherwise, <c>false</c>.
        /// </value>
        public bool IsHookOnLadder => LadderType == LadderTypes.Hook || LadderMaterial == LadderMaterial.Ship;

        /// <summary>
        /// Gets a value indicating whether [ground level].
        /// </summary>
        /// <value>
        /// <c>true</c> if [ground level]; otherwise, <c>false</c>.
        /// </value>
        public bool GroundLevel => StartLevelIndex == 0 && !ParentBay.IsHangingBay;

        /// <summary>
        /// Gets or sets the deck access options.
        /// </summary>
        /// <value>
        /// The deck access options.
        /// </value>
        public DeckAccessOptions DeckAccessOptions
        {
            // The getter needs LadderOptions to resolve, from this run or the bay. The setter
            // relinks the new options to the bay's, so unset values keep inheriting.
            get => LadderOptions.DeckAccessOptions ?? ParentBay?.DeckAccessOptions;
            set
            {
                GetLadderOptions().DeckAccessOptions = value;
                LadderOptions.DeckAccessOptions.ParentOptions = ParentBay?.DeckAccessOptions;
            }
        }

        /// <summary>
        /// Gets or sets the deck start offset.
        /// </summary>
        /// <value>
        /// The deck start offset.
        /// </value>
        public FxValue DeckStartOffset
        {
            get => LadderOptions?.DeckStartOffset ?? SettingsManager.LadderDeckOffset;
            set => LadderOptions.DeckStartOffset = value;
        }

        /// <summary>
        /// Gets or sets the ground start offset.
        /// </summary>
        /// <value>
        /// The ground start offset.
        /// </value>
        public FxValue GroundStartOffset
        {
            get => LadderOptions?.GroundStartOffset ?? SettingsManager.LadderGroundOffset;
            set => LadderOptions.GroundStartOffset = value;
        }

        /// <summary>
        /// Gets or sets the height above deck.
        /// </summary>
        /// <value>
        /// The height above deck.
        /// </value>
        public FxValue AboveDeckHeight
        {
            get => LadderOptions?.AboveDeckHeight ?? SettingsManager.LadderAboveDeckHeight;
            set => LadderOptions.AboveDeckHeight = value;
        }

        /// <summary>
        /// Gets or sets the inclined angle.
        /// </summary>
        /// <value>
        /// The inclined angle.
        /// </value>
        public FxValue InclinedAngle
        {
            get => LadderOptions?.InclineAngle ?? SettingsManager.InclinedLadderAngle;
            set => LadderOptions.InclineAngle = value;
        }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        public FxValue LadderWidth
        {
            get => LadderOptions?.LadderWidth ?? SettingsManager.LadderWidth;
            set => LadderOptions.LadderWidth = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is inclined.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is inclined; otherwise, <c>false</c>.
        /// </value>
        public bool IsInclined
        {
            get => LadderOptions.Inclined;
            set => LadderOptions.Inclined = value;
        }

        /// <summary>
        /// Gets or sets the type of the material.
        /// </summary>
        /// <value>
        /// The type of the material.
        /// </value>
        public LadderMaterial LadderMaterial
        {
            // With no material set, the default depends on whether the run is inclined. Changing
            // the incline therefore changes the material.
            get => LadderOptions.MaterialType ??
                        (IsInclined ? SettingsManager.InclinedLadderMaterial : SettingsManager.VerticalLadderMaterial);
            set => LadderOptions.MaterialType = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [add ladder cage].
        /// </summary>
        /// <value>
        /// <c>true</c> if [add ladder cage]; otherwise, <c>false</c>.
        /// </value>
        public bool AddLadderCage
        {
            // This is false inside even when a cage type is stored. Setting true keeps an existing
            // type and picks Middle only when none is set.
            get => LadderOptions.LadderCageType.GetValueOrDefault() != LadderCageType.None && !IsInside;
            set
            {
                if (value && LadderOptions.LadderCageType.GetValueOrDefault() == LadderCageType.None)
                {
                    LadderOptions.LadderCageType = LadderCageType.Middle;
                }
                else if (!value)
                {
                    LadderOptions.LadderCageType = LadderCageType.None;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether [add ladder cage].
        /// </summary>
        /// <value>
        /// <c>true</c> if [add ladder cage]; otherwise, <c>false</c>.
        /// </value>
        public bool CanAddLadderCage => AddLadderCage && !IsInside && !IsInclined;

        /// <summary>
        /// Gets or sets the ladder cage separation.
        /// </summary>
        /// <value>
        /// The add ladder cage separation.
        /// </value>
        public FxValue LadderCageSpacing
        {
            get => LadderOptions.LadderCageSpacing ?? SettingsManager.LadderCageSpacing;
            set => LadderOptions.LadderCageSpacing = value;
        }

        /// <summary>
        /// Gets or sets the height of the add ladder cage start.
        /// </summary>
        /// <value>
        /// The height of the add ladder cage start.
        /// </value>
        public FxValue LadderCageStartHeight
        {
            get => LadderOptions.LadderCageStartHeight ?? SettingsManager.LadderCageStartHeight;
            set => LadderOptions.LadderCageStartHeight = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [outside inclined ladder bracket].
        /// </summary>
        /// <value>
        /// <c>true</c> if [outside inclined ladder bracket]; otherwise, <c>false</c>.
        /// </value>
        public bool OutsideInclinedLadderBracket
        {
            get => LadderOptions?.InclinedLadderBracket ?? false;
            set => LadderOptions.InclinedLadderBracket = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [add vertical support tube].
        /// </summary>
        /// <value>
        /// <c>true</c> if [add vertical support tube]; otherwise, <c>false</c>.
        /// </value>
        public bool AddVerticalSupportTube
        {
            // Inclined runs never get a vertical support tube. Otherwise the default is true.
            get => !IsInclined && (LadderOptions?.VerticalSupportTube ?? true);
            set => LadderOptions.VerticalSupportTube = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [add horizontal support tubes].
        /// </summary>
        /// <value>
        /// <c>true</c> if [add horizontal support tubes]; otherwise, <c>false</c>.
        /// </value>
        public bool AddHorizontalSupportTubes
        {
            // By default this follows the vertical tube, so inclined runs default to no horizontal
            // tubes.
            get => LadderOptions?.HorizontalSupportTubes ?? AddVerticalSupportTube;
            set => LadderOptions.HorizontalSupportTubes = value;
        }

        /// <summary>
        /// Gets or sets the side alignment.
        /// </summary>
        /// <value>
        /// The side alignment.
        /// </value>
        public HorizontalAlignment? SideAlignment
        {
            get => (HorizontalAlignment?)ParentPosition;
            set => ParentPosition = (LayoutPosition?)value;
        }

        /// <summary>
        /// Gets or sets the display side alignment.
        /// </summary>
        /// <value>
        /// The display side alignment.
        /// </value>
        public HorizontalAlignment? DisplaySideAlignment
        {
            // Inside runs show left and right swapped, and None passes through unchanged. The
            // setter swaps back, so writing a displayed value round-trips.
            get => SideAlignment.HasValue && SideAlignment != HorizontalAlignment.None && IsInside ? SideAlignment.Value.OppositeSide() : SideAlignment;
            set => SideAlignment = IsInside
                ? value?.OppositeSide()
                : value;
        }

        #endregion

        /// <summary>
        /// Map from entity.
        /// </summary>
        public override void MapFromEntity(LadderRunData entity)
        {
            // The level fields are assigned directly, so a null stays null and keeps inheriting
            // from the options. The base class maps last.
            Height = entity.height;
            _startLevel = entity.startLevel;
            _topLevel = entity.topLevel;
            Orientation = entity.direction;
            LadderOptions = LadderOptions.CreateFrom(entity.ladderOptions);

            base.MapFromEntity(entity);
        }

        /// <summary>
        /// Map to entity.
        /// </summary>
        public override void MapToEntity()
        {
            base.MapToEntity();

            // Here the base class maps first. The raw level fields are written so inherited values
            // are not frozen into the entity.
            Entity.height = GetProperty(() => Height);
            Entity.startLevel = _startLevel;
            Entity.topLevel = _topLevel;
            Entity.direction = GetProperty(() => Orientation);
            Entity.ladderOptions = GetProperty(() => LadderOptions)?.MapAndGetEntity();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return $@"LadderRun {LadderType} #{Index} S:{StartLevelIndex} E:{TopLevelIndex}";
        }

        #region API Methods

        /// <summary>
        /// Gets the ladder options.
        /// </summary>
        /// <returns></returns>
        public LadderOptions GetLadderOptions()
        {
            // When the bay supplies options, the bay's instance is returned and nothing is
            // created. Setters routed through here then write into the bay's options. New options
            // are created and stored only when neither exists.
            return LadderOptions ?? (LadderOptions = new LadderOptions());
        }

        /// <summary>
        /// Gets the access options.
        /// </summary>
        /// <returns></returns>
        public DeckAccessOptions GetDeckAccessOptions()
        {
            return DeckAccessOptions ?? (DeckAccessOptions = new DeckAccessOptions());
        }

        /// <summary>
        /// Sets the parent bay.
        /// </summary>
        /// <param name="ownerBay">The owner bay.</param>
        public void SetParentBay(Bay ownerBay)
        {
            // A null bay is ignored and the current parent kept. Options are relinked only when
            // this run holds its own.
            if (ownerBay == null)
            {
                return;
            }

            ParentBay = ownerBay;

            if (GetProperty(() => LadderOptions) != null)
            {
                LadderOptions.ParentOptions = ownerBay.LadderOptions;

                if (LadderOptions.DeckAccessOptions != null)
                {
                    LadderOptions.DeckAccessOptions.ParentOptions = ownerBay.DeckAccessOptions;
                }
            }
        }

        /// <summary>
        /// Gets the bay level nodes.
        /// </summary>
        /// <param name="includeTopGuardrails">if set to <c>true</c> [include top guardrails].</param>
        /// <returns></returns>
        public int GetBayLevelNodes(bool includeTopGuardrails = true)
        {
            return ParentBay == null ? 0 : ParentBay.Levels.GetTotalNodes(false);
        }

        /// <summary>
        /// Gets the angle of the bay side.
        /// </summary>
        /// <returns></returns>
        public double GetBaySideAngle()
        {
            return ParentBay?.GetSideAngle(ParentSide.GetValueOrDefault()) ?? 0;
        }

        /// <summary>
        /// Gets the relative angle.
        /// </summary>
        /// <returns></returns>
        public double GetRelativeAngle()
        {
            // Only right-facing runs turn: by -π/2 at the right position and +π/2 elsewhere. On a
            // side at angle π/2, an inside right-positioned right-facing run gives RotationZ = π/2
            // + π/2 = π.
            return LadderOrientation != AlignDirection.Right ? 0 : (ParentPosition == LayoutPosition.Right ? -1 : 1) * (Math.PI / 2);
        }

        /// <summary>
        /// Returns the start point on the base level
        /// </summary>
        /// <returns></returns>
        public Vector3 GetStartBaseNode()
        {
            if (ParentSide == null || StartBayLevel == null)
            {
                return Vector3.Zero;
            }

            return ParentPosition == LayoutPosition.Right
                ? StartBayLevel.GetSideEndNode(ParentSide.Value, 0)
                : StartBayLevel.GetSideStartNode(ParentSide.Value, 0);
        }

        /// <summary>
        /// Returns the top point on the top level
        /// </summary>
        /// <returns></returns>
        public Vector3 GetTopBaseNode()
        {
            if (ParentSide == null || TopBayLevel == null)
            {
                return Vector3.Zero;
            }

            return ParentPosition == LayoutPosition.Right
                ? TopBayLevel.GetSideEndNode(ParentSide.Value, 0)
                : TopBayLevel.GetSideStartNode(ParentSide.Value, 0);
        }

        /// <summary>
        /// Gets the start elevation.
        /// </summary>
        /// <returns></returns>
        public double GetStartElevation()
        {
            // Hook ladders start at the base elevation with no offset. Vertical runs above ground
            // add the deck start offset. Inclined runs above ground start at the plain base
            // elevation.
            var result = StartBayLevel?.BaseElevation ?? 0;

            if (IsHookOnLadder)
            {
                return result;
            }

            if (GroundLevel)
            {
                // A ground start that is unplanked or outside measures from the base jack bottom.
                // A planked inside ground start keeps the level's base elevation and gets no
                // offset.
                if (!StartBayLevel.IsPlanked || !IsInside)
                {
                    // this result might need to be refined for specific ground level starts
                    result = GetSupportLeg().GetBaseJackBottom().Z;

                    // For a centred run, the two jack bottoms are averaged. At -50 and -30 the
                    // start is -40, and a 300 ground offset makes it 260.
                    if (ParentPosition == LayoutPosition.Center)
                    {
                        // we need to find the center point between the verticals at the start end and the next level end
                        var verticals = ParentBay.Verticals.GetSideVerticals(ParentSide.GetValueOrDefault());
                        result = MathLib.Average(verticals.Item1.GetBaseJackBottom().Z, verticals.Item2.GetBaseJackBottom().Z);
                    }

                    if (!IsInclined)
                    {
                        // Only vertical ladders get the ground offset. Inclined ones start at the
                        // jack bottom.
                        result += GroundStartOffset.Result(0);
                    }
                }
            }
            else if (!IsInclined)
            {
                result += DeckStartOffset.Result(0);
            }

            return result;
        }

        /// <summary>
        /// Gets the top elevation.
        /// </summary>
        /// <returns></returns>
        public double GetTopElevation()
        {
            if (TopBayLevel == null)
            {
                return 0;
            }

            var result = TopBayLevel.GetBaseElevation();

            if (IsHookOnLadder)
            {
                return result;
            }

            if (OutsideInclinedLadderBracket)
            {
                // With the outside inclined bracket, the height above deck is taken through Max
                // against twice the vertical node spacing instead of its plain result.
                result += AboveDeckHeight.Max(NodeSpacing_v * 2);
            }
            else
            {
                result += AboveDeckHeight.Result(0);
            }

            return result;
        }

        /// <summary>
        /// Gets the total height.
        /// </summary>
        /// <returns></returns>
        public double GetTotalHeight()
        {
            return GetTopElevation().Minus(GetStartElevation());
        }

        public string DisplayHeight => ((FxValue)GetTotalHeight().ToFxDistance()).DisplayFormula();


        /// <summary>
        /// Gets the total length.
        /// </summary>
        /// <returns></returns>
        public double GetTotalLength()
        {
            // Inclined runs divide the height by the sine of the angle in radians. A height of
            // 2000 at π/3 gives about 2309. An angle of zero divides by zero and yields an
            // infinite length.
            return GetTotalHeight() / (IsInclined ? Math.Sin(InclinedAngle.Result(0)) : 1);
        }

        /// <summary>
        /// Gets the top level.
        /// </summary>
        /// <returns></returns>
        public double GetTopDeckHeight()
        {
            return TopBayLevel?.BaseElevation ?? 0;
        }

        /// <summary>
        /// Gets the start offset.
        /// </summary>
        /// <returns></returns>
        public Vector2 GetStartOffset()
        {
            // sideDir is -1 for a right-positioned run and +1 otherwise. It is 0 only for a
            // centred run that is inside or left-facing. placeDir is +1 inside and -1 outside. X
            // runs along the side, and Y runs across it with positive pointing inside.
            var sideDir = ParentPosition != LayoutPosition.Center || (!IsInside && LadderOrientation != AlignDirection.Left)
                ? (ParentPosition == LayoutPosition.Right ? -1 : 1)
                : 0;
            var placeDir = IsInside ? 1 : -1;
            var desired = LadderOrientation == AlignDirection.Left || IsInside;
            var legSize = 75d;

            var ladderWidth = LadderWidth.Result(0);

            // The half width never drops below 150. A 200 wide ladder uses 150; a 450 wide one
            // uses 225.
            var halfWidth = Math.Max(ladderWidth / 2, 150);

            var xVal = 0d;
            var yVal = 0d;

            if (IsInclined)
            {
                // This is the horizontal run of the slope: the rise divided by the tangent of the
                // incline in radians. A rise of 2000 at π/3 (tan ≈ 1.732) gives about 1155.
                // Without a top level, the default level height stands in for the top elevation.
                // The added node spacing is capped at 500.
                var height = ((TopBayLevel?.BaseElevation ?? SettingsManager.LevelHeight.Result(0)) + Math.Min(NodeSpacing_v, 500) - GetStartElevation()) / Math.Tan(InclinedAngle.Result(0));
                // Length times cosine is the horizontal run of the full start-to-top height. Hook
                // ladders use it instead of the run computed above.
                var hypotenuse = GetTotalLength() * Math.Cos(InclinedAngle.Result(0));

                if (IsHookOnLadder)
                {
                    height = hypotenuse;
                }

                if (IsInside || sideDir == 0) // at the middle of the side it runs across the side, outside ones outwards
                {
                    if (sideDir != 0)
                    {
                        xVal = (halfWidth + legSize) * sideDir;
                    }

                    yVal = (height + legSize / 2) * placeDir;
                }
                else
                {
                    if (sideDir != 0)
                    {
                        yVal = -(halfWidth + legSize);
                    }

                    xVal = (height + legSize) * sideDir;
                }
            }
            else
            {
                if (sideDir != 0 && (IsInside || !desired))
                {
                    // A vertical run is shifted along the side only when it is off-centre and
                    // either inside or not facing left. With halfWidth 225, an inside
                    // left-positioned run gets X = 300. A right-facing outside one gets the 100
                    // bracket offset.
                    xVal = (desired ? halfWidth + legSize : _ladderBracketOffset) * sideDir;
                }

                if (!IsHookOnLadder)
                {
                    // Inside or left-facing runs stand off the side by the bracket offset. Others
                    // sit behind it by half width plus leg size.
                    yVal = (desired ? _ladderBracketOffset * placeDir : -(halfWidth + legSize));
                }
                else
                {
                    if (!IsInside)
                    {
                        xVal += ladderWidth * sideDir;
                    }

                    // Hook ladders sit one tube diameter off the side, inward when inside and
                    // outward otherwise.
                    yVal = AppSettings.Default.TubeDia * (IsInside ? 1 : -1);
                }
            }

            return new Vector2(xVal, yVal);
        }

        /// <summary>
        /// Gets the top offset.
        /// </summary>
        /// <returns></returns>
        public Vector2 GetTopOffset()
        {
            // The top offset starts from the start offset. For a vertical run it is returned
            // unchanged, so the top sits straight above the start.
            var sideDir = ParentPosition != LayoutPosition.Center
                ? (ParentPosition == LayoutPosition.Left ? 1 : -1)
                : 0;

            var result = GetStartOffset();

            if (IsInclined)
            {
                var height = ((TopBayLevel?.BaseElevation ?? SettingsManager.LevelHeight.Result(0)) + Math.Min(NodeSpacing_v, 500) - GetStartElevation()) / Math.Tan(InclinedAngle.Result(0));
                var hypotenuse = GetTotalLength() * Math.Cos(InclinedAngle.Result(0));
                if (IsHookOnLadder)
                {
                    height = hypotenuse;
                }

                if (IsInside || ParentPosition == LayoutPosition.Center && LadderOrientation == AlignDirection.Left)
                {
                    // Inside runs, and centred left-facing ones, shift only across the side, by
                    // the difference between the two horizontal runs.
                    result = result.SetY(IsHookOnLadder ? 0 : (hypotenuse - height) * (IsInside ? -1 : 1));
                }
                else
                {
                    // we juse hugging the inside to the next level node so add the width of the ladder
                    if (!IsInside)
                    {
                        // X is replaced, not added to, by the ladder width on the run's side. The
                        // slope difference is then added along the side.
                        result.X = LadderWidth * sideDir;
                    }

                    result = result.SetX(result.X + (IsHookOnLadder ? 0 : (hypotenuse - height) * sideDir));
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether [has split outside opening].
        /// </summary>
        /// <returns></returns>
        public bool HasSplitOutsideOpening()
        {
            // True for any outside access type whose enum name contains "Gate", or for Swing. A
            // null type gives false.
            return (DeckAccessOptions.OutsideAccessType?.ToString().HasString("Gate") ?? false)
                   || DeckAccessOptions.OutsideAccessType == OutsideLadderAccessTypes.Swing;
        }

        /// <summary>
        /// Gets the start point.
        /// </summary>
        /// <returns></returns>
        public Vector3 GetStartPoint()
        {
            if (StartBayLevel == null)
            {
                return Vector3.Zero;
            }

            var node = GetStartBaseNode();

            // Centred runs that are inside or left-facing measure from the side's midpoint instead
            // of an end node.
            if (ParentPosition == LayoutPosition.Center && (IsInside || LadderOrientation == AlignDirection.Left))
            {
                node = StartBayLevel.GetBaseMidPoint(ParentSide.Value);
            }

            var angle = ParentBay.GetSideAngle(ParentSide.Value);
            var offset = GetStartOffset();

            // X is applied along the side's direction first. Y is then applied perpendicular to
            // it.
            node = node.PolarOffset(offset.X, angle);
            node = node.PolarOffset(offset.Y, angle - Math.PI / 2); // inside is to the right of the clockwise side
            node.Z = GetStartElevation();

            return node;
        }

        /// <summary>
        /// Gets the top point.
        /// </summary>
        /// <returns></returns>
        public Vector3 GetTopPoint()
        {
            if (StartBayLevel == null || TopBayLevel == null)
            {
                return Vector3.Zero;
            }

            var node = GetTopBaseNode();

            if (ParentPosition == LayoutPosition.Center && (IsInside || LadderOrientation == AlignDirection.Left))
            {
                node = StartBayLevel.GetBaseMidPoint(ParentSide.Value);
            }

            var angle = ParentBay.GetSideAngle(ParentSide.Value);
            var offset = GetTopOffset();

            node = node.PolarOffset(offset.X, angle);
            node = node.PolarOffset(offset.Y, angle - Math.PI / 2); // inside is to the right of the clockwise side
            node.Z = GetTopElevation();

            return node;
        }

        /// <summary>
        /// Gets the vis offset.
        /// </summary>
        /// <returns></returns>
        public Vector2 GetVisOffset()
        {
            // X is measured from the side's start. Right-aligned runs are mirrored from the far
            // end, and a centred inside run sits at mid-side.
            var sideDir = SideAlignment == HorizontalAlignment.Right ? -1 : 1;

            if (SideAlignment == HorizontalAlignment.Center && IsInside)
            {
                sideDir = 0;
            }

            var desired = LadderOrientation == AlignDirection.Left || IsInside;
            var width = ParentBay.GetSideLength(ParentSide ?? LayoutSides.Front);

            // On a side 2000 long with a 600 wide ladder, an inside run gets X = 450, or 1550 when
            // right-aligned. A centred inside run gets 1000.
            var xVal = desired && IsInside ? LadderWidth.Result() * .75 : 0;
            var yVal = desired ? 0 : -(LadderWidth.Result() * .75);

            if (sideDir == 0)
            {
                xVal = width / 2;
            }
            else if (sideDir == -1)
            {
                xVal = width - xVal;
            }

            return new Vector2(xVal, yVal);
        }

        #endregion
    }
}
