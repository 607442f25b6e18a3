/*
 * Lays out and builds a ring of scaffold bays around the outside of a cylindrical tank, or inside
 * it. CalculateLayout, which InitScaffold calls, first derives a set of concentric circles in
 * UpdateVariables from the tank radius, wall offset, bracket size and bearer size. It then fills
 * the requested fill angle with straight bays and wedge-shaped connector bays, and stores each
 * bay's runners, bearers and bracket runners in the shared LayoutHorizontal lists, keyed by bay
 * number. CreateScaffold walks those lists to create or duplicate Bay and ConnectorBay objects.
 * UpdateScaffold then applies guardrails, toe boards, ties, braces, plan braces and ledger
 * post-actions to the bays already created. The circles and lists are shared state, so the layout
 * must be calculated before the scaffold is built.
 */
namespace Ixrodor.Designer.Library {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Ixrodor.Designer.Core;
	using Ixrodor.Exchange.Core;
	using Data;
	using Math3D;

	public partial class CircularScaffold : Structure {
		#region Members

		/// <summary>
		/// Format string for failure messages; {0} receives "initializing", "building" or
		/// "updating" from InitScaffold, CreateScaffold and UpdateScaffold.
		/// </summary>
		private const string buildError = "Error {0} circular scaffold";

		/// <summary>
		/// Cleared to null by InitScaffold and CalculateLayout; while it is null, ActualWallOffset
		/// falls back to WallOffset.
		/// </summary>
		private FxValue? _actualWallOffset;

		/// <summary>
		/// Tank face the scaffold stands against: the inside radius for an inside scaffold,
		/// otherwise the outside radius. Set by UpdateVariables and used as the reference for the
		/// ledger-distance queries.
		/// </summary>
		private Circle3 TankWorkingCircle;
		/// <summary>
		/// The opposite tank face from TankWorkingCircle, also set in UpdateVariables.
		/// </summary>
		private Circle3 TankOtherCircle;
		/// <summary>
		/// Circle of the work-face runners. It is offset from TankWorkingCircle by the wall offset
		/// plus the bracket size when brackets are added, moved away from the tank by SideSign.
		/// </summary>
		private Circle3 WorkFaceCircle;
		/// <summary>
		/// Circle of the far-side runners, one bearer length beyond WorkFaceCircle. In the
		/// rectangular layout it passes through the outer corners of a square-cornered bay instead.
		/// </summary>
		private Circle3 ExteriorCircle;
		/// <summary>
		/// Circle on which the bracket front corners lie, computed from the work-face chord
		/// distance moved toward the tank by one bracket size.
		/// </summary>
		private Circle3 BracketsCircle;

		/// <summary>
		/// Work-face runners, one per bay number, filled by AddInsideLedger. CreateScaffold pairs
		/// them with ExteriorRunners through BayNo, and UpdateScaffold and CheckLedgerAngles read
		/// them again, so all six lists are cleared together by ResetLedgers.
		/// </summary>
		public List<LayoutHorizontal> WorkFaceRunners = new List<LayoutHorizontal>();
		/// <summary>
		/// Far-side runners on ExteriorCircle, one per bay number, filled by AddOutsideLedger.
		/// CreateScaffold iterates this list to decide which bays to build.
		/// </summary>
		public List<LayoutHorizontal> ExteriorRunners = new List<LayoutHorizontal>();
		/// <summary>
		/// Two bearers per bay: a Bottom one from the exterior runner's end to the work-face
		/// runner's start, and a Top one from the work-face runner's end back to the exterior
		/// runner's start.
		/// </summary>
		public List<LayoutHorizontal> Bearers = new List<LayoutHorizontal>();
		/// <summary>
		/// Bracket entries; CreateScaffold and UpdateScaffold only test whether one exists for a
		/// given bay number before giving that bay brackets on its right side.
		/// </summary>
		public List<LayoutHorizontal> SideBrackets = new List<LayoutHorizontal>();
		/// <summary>
		/// Bracket front runners. CreateScaffold builds a bracket connector bay for each
		/// non-straight entry that has a matching support runner, and GetMinVerticalDistance
		/// measures from their end points.
		/// </summary>
		public List<LayoutHorizontal> BracketFrontRunners = new List<LayoutHorizontal>();
		public List<LayoutHorizontal> BracketSupportRunners = new List<LayoutHorizontal>();
		#endregion

		#region Constructors
		/// <summary>
		/// A new scaffold is always marked circular; the layout itself is computed later in
		/// InitScaffold.
		/// </summary>
		public CircularScaffold() {
			StructureType = Ixrodor.Exchange.Core.StructureType.Circular;
		}

		/// <summary>
		/// Used by CreateFrom(StructureData) to rebuild a saved structure, re-marking it as
		/// circular.
		/// </summary>
		protected CircularScaffold(StructureData entity) : base(entity) {
			StructureType = Ixrodor.Exchange.Core.StructureType.Circular;
		}

		/// <summary>
		/// Copies another structure; unlike the other two constructors it does not assign
		/// StructureType here.
		/// </summary>
		protected CircularScaffold(Structure other) : base(other) {
		}

		#endregion

		#region Creation Methods
		/// <summary>
		/// Returns null for a null entity instead of throwing, so callers must check the result.
		/// </summary>
		public static CircularScaffold CreateFrom(StructureData entity) {
			return entity == null ? null : new CircularScaffold(entity);
		}

		/// <summary>
		/// Same null-in, null-out rule as the overload above, for wrapping an existing Structure.
		/// </summary>
		public static CircularScaffold CreateFrom(Structure other) {
			return other == null ? null : new CircularScaffold(other);
		}

		/// <summary>
		/// Hides the base Fetch so callers get a CircularScaffold, matching on the stored id.
		/// </summary>
		public static new CircularScaffold Fetch(LiteDB.ObjectId id) {
			return Fetch<CircularScaffold>(x => x.id == id);
		}

		/// <summary>
		/// Typed lookup by an arbitrary predicate over the stored StructureData.
		/// </summary>
		public static new CircularScaffold Fetch(System.Linq.Expressions.Expression<System.Func<StructureData, bool>> criteria) {
			return Fetch<CircularScaffold>(criteria);
		}
		#endregion

		/// <summary>
		/// Gets any bay in this scaffold that is flagged as a connector
		/// </summary>
		public IEnumerable<Bay> ConnectorBays {
			// Filtered lazily, so each enumeration reflects the bays present at that moment.
			get { return ChildBays.Where(x => x.IsConnectorBay); }
		}

		/// <summary>
		/// Gets or sets the distance from the edge of tank to the nearest ledger and side brackets.
		/// </summary>
		public override FxValue WallOffset {
			// The getter falls back to the global circular default when LayoutOptions or its value
			// is missing. The setter writes straight into LayoutOptions, so LayoutOptions must
			// already exist before assigning.
			get { return LayoutOptions?.WallOffset ?? SettingsManager.CircularWallOffset; }
			set { LayoutOptions.WallOffset = value; }
		}

		/// <summary>
		/// Actual distance from the wall to the closest vertical ledger.
		/// </summary>
		public FxValue ActualWallOffset {
			// Wall offset the layout actually achieved; equals WallOffset whenever no achieved
			// value is recorded.
			get { return _actualWallOffset ?? WallOffset; }
		}

		/// <summary>
		/// Gets or sets the distance from the top level to the top of tank.
		/// </summary>
		public FxValue TopOffset {
			// Distance kept between the top scaffold level and the top of the tank;
			// CalculateLevels subtracts it from TankHeight.
			get { return LayoutOptions?.TopOffset ?? SettingsManager.WallScaffTopOffset; }
			set { LayoutOptions.TopOffset = value; }
		}

		/// <summary>
		/// Gets or sets the base offset from bottom of tank.
		/// </summary>
		public FxValue BaseOffset {
			// Zero when unset. InitScaffold adds it to the tank base elevation, and
			// CalculateLevels subtracts it from the available height.
			get { return LayoutOptions?.BaseOffset ?? "0"; }
			set { LayoutOptions.BaseOffset = value; }
		}

		/// <summary>
		/// Gets or sets the position of the guardrails.  1= Inside, 2 = Outside, and 3 = both.
		/// </summary>
		public StructureSide GuardrailPlacement {
			// The four placement properties below share one mapping. Inside is stored as
			// LayoutSides.Right and Outside as LayoutSides.Left, and each flag is set or cleared
			// on its own, so Both sets both sides and None clears both. ToPlacementSide turns the
			// sides back into a StructureSide.
			get => ToPlacementSide(GuardrailSides);
			set {
				GuardrailSides = GuardrailSides.SetFlag(LayoutSides.Right, value.HasFlag(StructureSide.Inside));
				GuardrailSides = GuardrailSides.SetFlag(LayoutSides.Left, value.HasFlag(StructureSide.Outside));
				RaisePropertiesChanged(nameof(GuardrailPlacement));
			}
		}

		/// <summary>
		/// Gets or sets the position of the toe boards. 1= Inside, 2 = Outside, and 3 = both.
		/// </summary>
		public StructureSide ToeBoardPlacement {
			// Same Inside-to-Right and Outside-to-Left mapping as GuardrailPlacement, applied to
			// ToeBoardSides.
			get => ToPlacementSide(ToeBoardSides);
			set {
				ToeBoardSides = ToeBoardSides.SetFlag(LayoutSides.Right, value.HasFlag(StructureSide.Inside));
				ToeBoardSides = ToeBoardSides.SetFlag(LayoutSides.Left, value.HasFlag(StructureSide.Outside));
				RaisePropertiesChanged(nameof(ToeBoardPlacement));
			}
		}

		/// <summary>
		/// Gets or sets the position of the netting.  1= Inside, 2 = Outside, and 3 = both.
		/// </summary>
		public StructureSide NettingPlacement {
			// Same mapping applied to NettingSides.
			get => ToPlacementSide(NettingSides);
			set {
				NettingSides = NettingSides.SetFlag(LayoutSides.Right, value.HasFlag(StructureSide.Inside));
				NettingSides = NettingSides.SetFlag(LayoutSides.Left, value.HasFlag(StructureSide.Outside));
				RaisePropertiesChanged(nameof(NettingPlacement));
			}
		}

		/// <summary>
		/// Gets or sets the position of the vertical and lateral braces.  1= Inside, 2 = Outside, and 3 = both.
		/// </summary>
		public StructureSide FaceBracePlacement {
			// Same mapping applied to VerticalBraceSides. UpdateScaffold only places face braces
			// when this is not None and FaceBraceSpacing is positive.
			get => ToPlacementSide(VerticalBraceSides);
			set {
				VerticalBraceSides = VerticalBraceSides.SetFlag(LayoutSides.Right, value.HasFlag(StructureSide.Inside));
				VerticalBraceSides = VerticalBraceSides.SetFlag(LayoutSides.Left, value.HasFlag(StructureSide.Outside));
				RaisePropertiesChanged(nameof(FaceBracePlacement));
			}
		}

		/// <summary>
		/// Gets or sets the position of side brackets. 1= Inside, 2 = Outside, and 3 = both.
		/// </summary>
		public StructureSide SideBracketPlacement {
			// Same mapping applied to BracketSides; AddSideBrackets reads and writes only the
			// Inside flag of this value.
			get => ToPlacementSide(BracketSides);
			set {
				BracketSides = BracketSides.SetFlag(LayoutSides.Right, value.HasFlag(StructureSide.Inside));
				BracketSides = BracketSides.SetFlag(LayoutSides.Left, value.HasFlag(StructureSide.Outside));
				RaisePropertiesChanged(nameof(SideBracketPlacement));
			}
		}

		/// <summary>
		/// Indicates whether side brackets are added at the inside.
		/// </summary>
		public bool AddSideBrackets {
			// Changes only the Inside flag and keeps the Outside flag. For example, with placement
			// Both, setting this to false leaves Outside.
			get => SideBracketPlacement.HasFlag(StructureSide.Inside);
			set => SideBracketPlacement = SideBracketPlacement.SetFlag(StructureSide.Inside, value);
		}

		/// <summary>
		/// Gets or sets the right-angle tolerance in scaffold ledger connection
		/// </summary>
		public FxValue? RightAngleTol {
			// Reads through null-conditionals and returns null when no node options exist. The
			// setter goes through GetVerticalOptions().GetNodeOptions() instead. CheckLedgerAngles
			// uses 15 degrees when this is null but MidAngleTol is set.
			get => VerticalOptions?.NodeOptions?.RightAngleTolerance;
			set => GetVerticalOptions().GetNodeOptions().RightAngleTolerance = value;
		}

		/// <summary>
		/// Gets or sets the mid-angle tolerance in scaffold ledger connection
		/// </summary>
		public FxValue? MidAngleTol {
			// Tolerance around the 45-degree family of directions used by CheckLedgerAngles; 15
			// degrees when null while RightAngleTol is set.
			get => VerticalOptions?.NodeOptions?.MidAngleTolerance;
			set => GetVerticalOptions().GetNodeOptions().MidAngleTolerance = value;
		}

		/// <summary>
		/// Gets or sets the Minimum Inside Angle
		/// </summary>
		public FxValue? MinInnerAngle {
			// Smallest allowed angle between a connector runner and its bearer; when null,
			// CheckLedgerAngles skips that check.
			get => VerticalOptions?.NodeOptions?.MinInnerAngle;
			set => GetVerticalOptions().GetNodeOptions().MinInnerAngle = value;
		}

		/// <summary>
		/// Indicates whether the scaffold is built inside or outside.
		/// </summary>
		public bool ScaffoldIsInside {
			// Any placement other than Internal reads as outside. This flag selects which tank
			// face is worked against, the sign of every radial offset, and the runner direction.
			get => PlacementSide == LayoutPlacement.Internal;
			set => PlacementSide = value ? LayoutPlacement.Internal : LayoutPlacement.External;
		}

		public CircularLayoutOptions CircularLayout {
			// Can be null. The properties below without a null-conditional (IdenticalBays,
			// FitBestLedger, HasFixedLegDistance, LedgerPostAction) need it to be set.
			get => LayoutOptions?.CircularLayoutOptions;
		}
		
		public bool RectangularLayout {
			// True only for the Rectangle layout type. It selects DoRectangleLayout in
			// CalculateLayout and the hypotenuse-based ExteriorCircle in UpdateVariables.
			get => (CircularLayout?.LayoutType).GetValueOrDefault() == CircularLayoutType.Rectangle;
		}

		/// <summary>
		/// Nullable option; only an explicit true counts.
		/// </summary>
		public bool IdenticalBays {
			get => CircularLayout.IdenticalBays == true;
		}
		/// <summary>
		/// Nullable option; only an explicit true counts. DoRectangleLayout treats it like
		/// IdenticalBays when choosing the connector.
		/// </summary>
		public bool FitBestLedger {
			get => CircularLayout.FitBestLedger == true;
		}
		/// <summary>
		/// Any fixed leg distance switches DoRectangleLayout to sizing connectors from that
		/// distance.
		/// </summary>
		public bool HasFixedLegDistance {
			get => CircularLayout.FixedLegDistance != null;
		}

		public LedgerPostAction LedgerPostAction {
			// Defaults to Area when unset, which replaces non-compliant ledgers with tube and
			// clamp in UpdateScaffold.
			get => CircularLayout.LedgerPostAction ?? LedgerPostAction.Area;
		}

		public bool CheckConnectionAngles {
			// On by default: unset options or a missing CircularLayout both read as true, and only
			// an explicit false disables the angle checks.
			get => CircularLayout?.CheckConnectionAngles == null || CircularLayout.CheckConnectionAngles == true;
		}

		public StructureSide MaterialTargetSide {
			// Side whose circle the connector material is sized for. When unset it follows the
			// scaffold side: Inside for an inside scaffold, Outside otherwise.
			get => CircularLayout?.MaterialTargetSide ?? (ScaffoldIsInside ? StructureSide.Inside : StructureSide.Outside);
		}

		/// <summary>
		/// Angle in degrees where the first bay starts; zero when unset.
		/// </summary>
		public FxValue StartAngle {
			get => CircularLayout?.StartAngle ?? FxValue.ZeroAngle;
		}
		/// <summary>
		/// Portion of the ring to fill; a full 360 degrees when unset.
		/// </summary>
		public FxValue FillAngle {
			get => CircularLayout?.FillAngle ?? "360 deg";
		}

		public int SideSign {
			// Multiplier for radial offsets: -1 moves them toward the centre for an inside
			// scaffold, +1 moves them outward.
			get => ScaffoldIsInside ? -1 : 1;
		}

		private bool IsFullCircle {
			// Treats anything within 1 degree of 360 as a full ring. For example, 359.5 degrees
			// counts as full and 358 does not.
			get => MathLib.Eq(FillAngle.ResultIn("deg"), 360, 1);
		}
		public IEnumerable<LayoutHorizontal> AllConceptualHorizontals {
			// Lazy Union of the six lists, so duplicates by equality appear once. CalculateLayout
			// uses it to set every entry's Z to the base elevation.
			get => WorkFaceRunners.Union(ExteriorRunners).Union(Bearers).Union(SideBrackets).Union(BracketFrontRunners).Union(BracketSupportRunners);
		}


		#region Tank properties 
		/// <summary>
		/// Required by InitScaffold, CreateScaffold, UpdateVariables and AddChildBay. When present,
		/// the tank properties below read from it first.
		/// </summary>
		public TankObject TankObject { get; set; }

		public FxValue TankOD {
			// Prefers the tank's own diameter, otherwise twice TankOutsideRadius. The setter
			// stores half the value as the layout's outer radius, so CircularLayout must exist.
			get => TankObject?.OutsideDiameter ?? TankOutsideRadius * 2;
			set {
				CircularLayout.OuterRadius = value / 2;
				if (TankObject != null) {
					TankObject.OutsideDiameter = value;
				}
			}
		}

		public FxValue TankOutsideRadius {
			get {
				// Falls back from the tank to the layout options and then to 10 m.
				return TankObject?.OuterRadius ?? CircularLayout?.OuterRadius ?? "10 m";
			}
			set {
				CircularLayout.OuterRadius = value;
				if (TankObject != null) {
					TankObject.OuterRadius = value;
				}
			}
		}

		public FxValue TankWallThickness {
			// Falls back from the tank to the layout options and then to 15 cm.
			get => TankObject?.Thickness ?? CircularLayout?.WallThickness ?? "15 cm";
			set {
				CircularLayout.WallThickness = value;
				if (TankObject != null) {
					TankObject.Thickness = value;
				}
			}
		}

		public FxValue TankInsideRadius {
			get {
				// Derived rather than stored. With the fallbacks, 10 m minus 15 cm gives 9.85 m,
				// which UpdateVariables uses as the working circle for an inside scaffold.
				return TankOutsideRadius - TankWallThickness;
			}
		}
		public FxValue TankHeight {
			// Unlike its neighbours, this reads TankObject.Height without a null-conditional, so
			// TankObject must be set.
			get => TankObject.Height ?? CircularLayout.Height ?? "10m";
			set {
				CircularLayout.Height = value;
				if (TankObject != null) {
					TankObject.Height = value;
				}
			}
		}

		public FxValue TankBaseElevation {
			// Without a tank, the value is derived as BaseElevation minus BaseOffset, and the
			// setter stores value plus BaseOffset, so the two stay inverse. The tank's start
			// elevation is stored relative to its RefElevation, or zero if that is null.
			get => TankObject?.BaseElevation ?? BaseElevation - BaseOffset;
			set {
				BaseElevation = value + BaseOffset;
				if (TankObject != null) {
					TankObject.StartElevation = value - TankObject.RefElevation.GetValueOrDefault();
				}
			}
		}

		/// <summary>
		/// Tank start point when a tank is set, otherwise the structure's base point; every circle
		/// is centred here.
		/// </summary>
		public Vector3 CenterPoint => TankObject?.StartPoint ?? BasePoint;
		#endregion

		private Circle3 SmallCircle {
			// For an outside scaffold WorkFaceCircle is normally the smaller one; for an inside
			// scaffold ExteriorCircle is. With equal radii both this and LargeCircle return
			// ExteriorCircle.
			get => WorkFaceCircle.Radius < ExteriorCircle.Radius ? WorkFaceCircle : ExteriorCircle;
		}
		private Circle3 LargeCircle {
			get => WorkFaceCircle.Radius > ExteriorCircle.Radius ? WorkFaceCircle : ExteriorCircle;
		}

		private Circle3 SmallestCircle {
			// The bracket circle lies nearer the tank than the work face, so for an outside
			// scaffold with brackets it is the innermost circle.
			get => AddSideBrackets && !ScaffoldIsInside ? BracketsCircle : SmallCircle;
		}
		private Circle3 LargestCircle {
			// For an inside scaffold with brackets, the bracket circle lies beyond the work face
			// toward the tank wall, making it the outermost circle.
			get => AddSideBrackets && ScaffoldIsInside ? BracketsCircle : LargeCircle;
		}

		private Circle3 TargetCircle {
			// Circle whose chord lengths the connector material is chosen for. Any
			// MaterialTargetSide other than Inside selects ExteriorCircle here and WorkFaceCircle
			// as OtherCircle.
			get => MaterialTargetSide != StructureSide.Inside ? ExteriorCircle : WorkFaceCircle;
		}
		private Circle3 OtherCircle {
			get => MaterialTargetSide == StructureSide.Inside ? ExteriorCircle : WorkFaceCircle;
		}
		private bool IsTargetSmall {
			// True when the material is sized on the inner of the two runner circles. This flips
			// several size limits and signs in DoRectangleLayout and in the candidate material
			// lists.
			get => TargetCircle == SmallCircle;
		}
		#region Methods
		/// <summary>
		/// Prepares options from the tank and then calculates the layout. CalculateLayout's own
		/// result is not checked here; its problems are left in Notifications, and this still
		/// returns Ok.
		/// </summary>
		public override Result InitScaffold() {
			try {
				if (TankObject == null) {
					throw new IxrodorException("A Tank object is required");
				}
				// Registers the tank with the structure before base initialisation runs.
				AddRelatedCustomObject(TankObject);

				if (base.InitScaffold().Failed) {
					return Notifications.AddWarning(string.Format(buildError, "initializing"));
				}

				// Gives the outer connector the runner settings when no connector material is
				// configured.
				if (OuterConnectorMaterial == null) {
					LayoutOptions.OuterConnector = HorizontalOptions.CreateFrom(LayoutOptions.RunnerOptions);
				}
				// Without side-feature settings, applies defaults: guardrails outside and face
				// braces on both sides.
				if (SystemOptions.SideFeatureSettings == null) {
					WorkingSides = LayoutSides.Right;
					GuardrailPlacement = StructureSide.Outside;
					FaceBracePlacement = StructureSide.Both;
				}

				// Copies the tank dimensions into the circular options, so the fallbacks in
				// TankOutsideRadius, TankWallThickness and TankHeight match the tank.
				LayoutOptions.GetCircularLayoutOptions().WallThickness = TankObject?.Thickness;
				LayoutOptions.GetCircularLayoutOptions().Height = TankObject?.Height;
				LayoutOptions.GetCircularLayoutOptions().OuterRadius = TankObject?.OuterRadius;
				LayoutOptions.LayoutLevels.NodeSpacing = NodeSpacing;
				LayoutOptions.LayoutLevels.NodesPerLevel = NodesPerLevel;
				LayoutOptions.LayoutLevels.LevelHeight = LevelHeight;
				LayoutOptions.LayoutLevels.BaseElevation = BaseElevation;

				_actualWallOffset = null;

				// Centres the structure on the tank and lifts its base above the tank base by the
				// base offset plus the node height below the base.
				BasePoint = CenterPoint;
				BaseElevation = TankObject.BaseElevation + BaseOffset + VerticalOptions.BelowBaseNodeHeight;
				// With guardrails on the inside face, no working side is set; otherwise the right
				// side, the work face, is the working side.
				WorkingSides = GuardrailPlacement.HasFlag(StructureSide.Inside) ? LayoutSides.None : LayoutSides.Right;

				CalculateLayout();
				return Result.Ok();
			} catch (Exception ex) {
				return Notifications.AddError(string.Format(buildError, "initializing"), ex);
			}
		}

		/// <summary>
		/// Updates some useful variables based on the current settings.
		/// </summary>
		/// <returns>An instance containing a value indicating whether or not this was successful.</returns>
		private Result UpdateVariables() {
			// Computes the five circles used by every later layout step. It fails when there is no
			// tank or when an inside tank is narrower in radius than one bearer, and it warns when
			// a runner circle ends up under 100 in radius.
			if (TankObject == null) {
				return Notifications.AddError("A Tank object is required", null);
			}
			if (ScaffoldIsInside && TankInsideRadius < BearerSize) {
				return Notifications.AddError("Tank inside diameter is too small to fit any scaffold bay.", null);
			}

			TankWorkingCircle = new Circle3(CenterPoint, ScaffoldIsInside ? TankInsideRadius : TankOutsideRadius);
			TankOtherCircle   = new Circle3(CenterPoint, !ScaffoldIsInside ? TankInsideRadius : TankOutsideRadius);

			// Example for an outside scaffold: working radius 10000, wall offset 300 and bracket 0
			// give a work-face radius of 10300. For an inside scaffold with a 9850 working radius,
			// the same offset gives 9550.
			double radius = TankWorkingCircle.Radius + (WallOffset.Result(0) + (AddSideBrackets ? BracketSize.Result(0) : 0)) * SideSign;
			WorkFaceCircle = new Circle3(CenterPoint, radius);

			// Distance used as the inner edge of a square bay whose runner is a chord of the
			// work-face circle.
			double minLedgerDistance = WorkFaceCircle.ChordDistance(RunnerSize.Result());
			if (RectangularLayout) {
				// Puts the outer corners of a rectangular bay on ExteriorCircle. For example, with
				// chord distance 10000, bearer 1000 and runner 2000, the radius is the hypotenuse
				// of 11000 and 1000, about 11045.
				radius = MathLib.Hypotenuse(minLedgerDistance + BearerSize.Result(0) * SideSign, RunnerSize.Result(0) / 2);
			} else {
				// In the trapezoid layout the exterior runners sit exactly one bearer length
				// beyond the work face.
				radius = WorkFaceCircle.Radius + BearerSize.Result(0) * SideSign;
			}
			ExteriorCircle = new Circle3(CenterPoint, radius);

			// Same hypotenuse rule as the rectangular exterior, but moved one bracket size toward
			// the tank, so bracket corners meet the work-face runner ends.
			radius = MathLib.Hypotenuse(minLedgerDistance - BracketSize.Result(0) * SideSign, RunnerSize.Result(0) / 2);
			BracketsCircle = new Circle3(CenterPoint, radius);
			if (TargetCircle.Radius < 100 || OtherCircle.Radius < 100) {
				return Notifications.AddWarning("Unable to build circular scaffold for the specified dimensions.");
			}
			return Result.Ok();
		}

		/// <summary>
		/// A method to create the actual scaffold structure using the layout and options provided.
		/// </summary>
		public override Result CreateScaffold() {
			try {
				if (TankObject == null) {
					throw new IxrodorException("A Tank object is required");
				}
				if (base.CreateScaffold().Failed) {
					return Notifications.AddWarning(string.Format(buildError, "building"));
				}

				// add tank
				TankObject.AddRelatedStructure(this, new TransformLayout { Placement = ScaffoldIsInside ? LayoutPlacement.Internal : LayoutPlacement.External });

				// Without exterior runners or layout levels there is nothing to build.
				if (ExteriorRunners.IsNullOrEmpty() || LayoutOptions.LayoutLevels.IsNullOrEmpty() || LayoutOptions.LayoutLevels.IsNullOrEmpty()) {
					return Notifications.AddError("There has been a problem calculating scaffold bay layout.", null);
				}
				Bay bayP = null;
				ConnectorBay connectorBay = null;
				BayLevel bayLevel;
				// Bays are built in ExteriorRunners order. A bay whose bay number has no work-face
				// runner is skipped entirely.
				foreach (LayoutHorizontal oLedger in ExteriorRunners) {
					// get corresponding inside ledger
					LayoutHorizontal iLedger = WorkFaceRunners.FirstOrDefault(x => x.BayNo == oLedger.BayNo);
					if (iLedger == null) {
						continue; // do not build this bay
					}
					// Resolves a missing runner material from all horizontals before the material
					// pairs are formed.
					if (oLedger.Material == null) {
						oLedger.Horizontal.GetMaterial(MaterialLookup.AllHorizontals);
					}
					if (iLedger.Material == null) {
						iLedger.Horizontal.GetMaterial(MaterialLookup.AllHorizontals);
					}
					// Straight bays pass a null length so the ledger takes its material length;
					// connector bays pass the computed chord. The outer runner's StraightBay flag
					// decides this for both pairs.
					MaterialLengthPair outLedger = new MaterialLengthPair(oLedger.Material, oLedger.StraightBay ? null : oLedger.Length);
					MaterialLengthPair inLedger  = new MaterialLengthPair(iLedger.Material, oLedger.StraightBay ? null : iLedger.Length);
					MaterialLengthPair vertical  = new MaterialLengthPair(BearerMaterial, null);

					if (oLedger.StraightBay) {
						// Only the first straight bay is created from scratch, with one level per
						// layout level. Later straight bays are duplicates that differ only in
						// position and, if needed, in the left ledger.
						if (bayP == null) {
							bayP = ModelFactory.CreateBay(vertical, outLedger, oLedger.EndPoint); // the outer runner is the left side, as in the connector bays
							bayP.PlankDirection = AlignDirection.Length; // the planks run along the runners
							bayP.Levels.Items.Clear();
							bayP.BracketMaterial = BracketMaterial;
							foreach (BayLevelOptions level in LayoutOptions.LayoutLevels.Items) {
								bayLevel = bayP.Levels.AddLevel();
								if (level.NumNodes != null) {
									bayLevel.NumNodes = level.NumNodes.Value;
								}
								bayLevel.IsPlanked = level.Planked == true;
							}
							bayP.ResetTransforms();
						} else {
							// A duplicate keeps the previous bay's ledger, so the outer ledger is
							// swapped only when the material pair differs.
							bayP = ModelFactory.DuplicateBay(bayP, oLedger.EndPoint);
							if (bayP.GetLedgerMaterialLengthPair(LayoutSides.Left) != outLedger) {
								bayP.ChangeLedger(LayoutSides.Left, outLedger, LayoutSides.Bottom);
							}
						}
						AddChildBay(bayP);
						// Numbers the bay from the runner's bay number, falling back to the next
						// column after orderX.
						bayP.Index = oLedger.BayNo ?? orderX + 1;
						// Brackets go on the right, the work-face side, only for bay numbers with
						// a SideBrackets entry; a duplicated bay that inherited brackets has them
						// removed.
						if (AddSideBrackets && BracketMaterial != null) {
							if (SideBrackets.Any(x => x.BayNo == oLedger.BayNo)) {
								bayP.BracketConfig = BracketConfig ?? Designer.Core.BracketConfig.Ladder;
								bayP.BracketSides = LayoutSides.Right;
								bayP.ResetBracketBays();
							} else if (bayP.BracketSides != LayoutSides.None) {
								bayP.BracketSides = LayoutSides.None;
								bayP.ResetBracketBays();
							}
						}
						// Rotates by the difference between the runner's direction plus a quarter
						// turn and the bay's current rotation, so repeated duplication does not
						// add up rotations.
						bayP.Rotate(oLedger.Angle + Math.PI / 2 - bayP.RotationZ, oLedger.EndPoint);
						bayP.ResetTransforms();
					} else {
						// Corners come straight from the runner ends. The outer runner forms the
						// left side, and the inner runner runs back from top-right to
						// bottom-right, closing the loop.
						Dictionary<LayoutCorners, Vector3> layout = new Dictionary<LayoutCorners, Vector3> {
							[LayoutCorners.TopLeft]     = oLedger.StartPoint,
							[LayoutCorners.BottomLeft]  = oLedger.EndPoint, // the outer runner is the left side, the inner one runs back
							[LayoutCorners.TopRight]    = iLedger.EndPoint,
							[LayoutCorners.BottomRight] = iLedger.StartPoint
						};
						// As with straight bays, the first connector bay is created and later ones
						// are duplicated and moved to the new corners. The materials are set again
						// because each connector has its own chord lengths.
						if (connectorBay == null) {
							connectorBay = ModelFactory.CreateConnectorBay(layout);
							connectorBay.SideSettings[LayoutSides.Left].LedgerOptions.SetMaterial(outLedger, false);
							connectorBay.SideSettings[LayoutSides.Right].LedgerOptions.SetMaterial(inLedger, false);
							connectorBay.SideSettings[LayoutSides.Top].LedgerOptions.SetMaterial(vertical, false);
							connectorBay.SideSettings[LayoutSides.Bottom].LedgerOptions.SetMaterial(vertical, false);
							connectorBay.Levels.Items.Clear();
							foreach (BayLevelOptions level in LayoutOptions.LayoutLevels.Items) {
								bayLevel = connectorBay.Levels.AddLevel();
								if (level.NumNodes != null) {
									bayLevel.NumNodes = level.NumNodes.Value;
								}
								bayLevel.IsPlanked = level.Planked == true;
							}
							connectorBay.ResetTransforms();
						} else {
							connectorBay = ModelFactory.DuplicateBay(connectorBay, oLedger.StartPoint);
							connectorBay.UpdateBasePoints(layout);

							connectorBay.SideSettings[LayoutSides.Left].LedgerOptions.SetMaterial(outLedger, false);
							connectorBay.SideSettings[LayoutSides.Right].LedgerOptions.SetMaterial(inLedger, false);
							connectorBay.SideSettings[LayoutSides.Top].LedgerOptions.SetMaterial(vertical, false);
							connectorBay.SideSettings[LayoutSides.Bottom].LedgerOptions.SetMaterial(vertical, false);
						}
						AddChildBay(connectorBay);
						connectorBay.Index = oLedger.BayNo ?? orderX + 1;
						connectorBay.IsCornerDeck = false;
						// A connector whose right side is no longer than the fixed leg distance
						// (50 when none is set) becomes a corner deck.
						if (CircularLayout.UseCornerDeck == true && connectorBay.GetSideLength(LayoutSides.Right) <= CircularLayout.FixedLegDistance.Result(50)) {
							connectorBay.IsCornerDeck = true;
							connectorBay.CornerDeckShape = CornerDeckShape;
						} else if (!RectangularLayout) {
							connectorBay.GetDeckingOptions().Overlap = connectorBay.Index.RoundToInt().IsEven() ? 1 : 2;
						}
						if (AddSideBrackets && BracketMaterial != null && !RectangularLayout) {
							if (SideBrackets.Any(x => x.BayNo == oLedger.BayNo)) {
								connectorBay.BracketConfig = BracketConfig ?? Designer.Core.BracketConfig.Ladder;
								connectorBay.BracketSides = LayoutSides.Right;
								connectorBay.ResetBracketBays();
							} else if (connectorBay.BracketSides != LayoutSides.None) {
								connectorBay.BracketSides = LayoutSides.None;
								connectorBay.ResetBracketBays();
							}
						}
					}
				}

				// Bracket bays go on the second row (orderY 1); UpdateScaffold later finds them
				// through GetBaysAt(orderY: 1).
				orderY = 1;
				orderX = 0;

				if (AddSideBrackets) {
					// Bracket connector bays are only needed when at least one layout level is
					// planked.
					if (LayoutOptions.LayoutLevels.Items.Any(x => x.Planked == true)) {
						connectorBay = null;
						foreach (LayoutHorizontal iLedger in BracketFrontRunners.Where(x => !x.StraightBay).ToList()) {
							LayoutHorizontal oLedger = BracketSupportRunners.FirstOrDefault(x => x.BayNo == iLedger.BayNo);
							if (oLedger == null) {
								continue;
							}
							MaterialLengthPair outLedger = new MaterialLengthPair(oLedger.Material, oLedger.StraightBay ? null : oLedger.Length);
							MaterialLengthPair inLedger = new MaterialLengthPair(iLedger.Material, oLedger.StraightBay ? null : iLedger.Length);
							MaterialLengthPair bracket = new MaterialLengthPair(BracketMaterial, BracketSize);
							Dictionary<LayoutCorners, Vector3> layout = new Dictionary<LayoutCorners, Vector3>() {
								[LayoutCorners.TopLeft] = oLedger.StartPoint,
								[LayoutCorners.BottomLeft] = oLedger.EndPoint,
								[LayoutCorners.TopRight] = iLedger.EndPoint,
								[LayoutCorners.BottomRight] = iLedger.StartPoint
							};
							if (connectorBay == null) {
								connectorBay = ModelFactory.CreateConnectorBay(layout);
								connectorBay.SideSettings[LayoutSides.Left].LedgerOptions.SetMaterial(outLedger, false);
								connectorBay.SideSettings[LayoutSides.Right].LedgerOptions.SetMaterial(inLedger, false);
								connectorBay.SideSettings[LayoutSides.Top].LedgerOptions.SetMaterial(bracket, false);
								connectorBay.SideSettings[LayoutSides.Bottom].LedgerOptions.SetMaterial(bracket, false);
								connectorBay.Levels.Items.Clear();
								foreach (BayLevelOptions level in LayoutOptions.LayoutLevels.Items) {
									bayLevel = connectorBay.Levels.AddLevel();
									if (level.NumNodes != null) {
										bayLevel.NumNodes = level.NumNodes.Value;
									}
									// A bracket level is planked only if its layout level is
									// planked and it is either the last level or spans more than
									// one node; unplanked levels are skipped.
									bayLevel.IsPlanked = (level.Planked == true) && ((bayLevel.Index == LayoutOptions.LayoutLevels.Count() - 1) || bayLevel.NodesPerLevel > 1);
									bayLevel.Skip = !bayLevel.IsPlanked;
								}
								// Bracket decks hang off the main bay, so they get no base jacks
								// or verticals of their own and attach through their right side.
								connectorBay.BaseJackSides = LayoutCorners.None;
								connectorBay.SideSettings[LayoutSides.Left].Skip = CircularLayout.PlankBracketsOnly != true;
								connectorBay.Verticals.ForEach(x => x.Skip = true);
								connectorBay.ParentSide = LayoutSides.Right;
							} else {
								connectorBay = ModelFactory.DuplicateBay(connectorBay, oLedger.StartPoint);
								connectorBay.UpdateBasePoints(layout);

								connectorBay.SideSettings[LayoutSides.Left].LedgerOptions.SetMaterial(outLedger, false);
								connectorBay.SideSettings[LayoutSides.Right].LedgerOptions.SetMaterial(inLedger, false);
								connectorBay.SideSettings[LayoutSides.Top].LedgerOptions.SetMaterial(bracket, false);
								connectorBay.SideSettings[LayoutSides.Bottom].LedgerOptions.SetMaterial(bracket, false);
							}
							// Without a guardrail on the work face, the bracket's right side
							// becomes the working side.
							if (!GuardrailSides.HasFlag(LayoutSides.Right)) {
								connectorBay.WorkingSides = LayoutSides.Right;
							}
							connectorBay.ResetTransforms();
							if (CircularLayout.UseCornerDeck == true && connectorBay.GetSideLength(LayoutSides.Right) <= CircularLayout.FixedLegDistance.Result(50)) {
								connectorBay.IsCornerDeck = true;
							} else if (!RectangularLayout) {
								connectorBay.GetDeckingOptions().Overlap = connectorBay.Index.RoundToInt().IsEven() ? 1 : 2;
							}
							// Top and bottom sides are bracket arms, not ledgers. The left side is
							// kept only when planking brackets alone with guardrails on the outer
							// face.
							connectorBay.SideSettings[LayoutSides.Bottom].Skip = true;
							connectorBay.SideSettings[LayoutSides.Top].Skip = true;
							if (CircularLayout.PlankBracketsOnly == true && GuardrailSides.HasFlag(LayoutSides.Left)) {
								connectorBay.SideSettings[LayoutSides.Left].Skip = false;
							} else {
								connectorBay.SideSettings[LayoutSides.Left].Skip = true;
							}
							connectorBay.GuardrailSides = connectorBay.GuardrailSides.RemoveSides(LayoutSides.Top | LayoutSides.Bottom);
							if (ToeBoardSides != GuardrailSides) {
								connectorBay.ToeBoardSides = connectorBay.ToeBoardSides.RemoveSides(LayoutSides.Top | LayoutSides.Bottom);
							}
							connectorBay.NettingSides = NettingSides.RemoveSides(LayoutSides.Top | LayoutSides.Bottom);
							// The right side meets the main bay's work-face runner, so no ledger
							// is placed there.
							connectorBay.LedgerSides = connectorBay.LedgerSides.RemoveSides(LayoutSides.Right);
							AddChildBay(connectorBay);
							connectorBay.Index = oLedger.BayNo ?? orderX + 1;
							connectorBay.OrderX = ChildBays.GetFirst(x => x.Number == oLedger.BayNo)?.OrderX ?? connectorBay.OrderX; // hack to get bay order to be correct after recalculation changes order
						}
					}
				}

				return Result.Ok();
			} catch (Exception ex) {
				return Notifications.AddError(string.Format(buildError, "building"), ex);
			}
		}
		/// <summary>
		/// Applies finishing options to bays that already exist, loading them first if none are in
		/// memory. The order matters: side settings come first, then end closing, ties, bracing and
		/// plan bracing, and last the ledger post-actions, which override ledger and guardrail
		/// materials.
		/// </summary>
		public override Result UpdateScaffold() {
			try {
				if (base.UpdateScaffold().Failed) {
					return Notifications.AddWarning(string.Format(buildError, "updating"));
				}
				if (!ChildBays.Any()) {
					LoadChildBays(null);
					if (!ChildBays.Any()) {
						return Result.Ok("No child bay to update");
					}
				}
				// Saves and rejoins the bays before the loops below change their options.
				Save();
				
				ModelSearch.RejoinBays(ChildBays.Items, true);
				// Row 0 holds the main ring bays. The guardrail, toe board and netting sides drop
				// Top and Bottom, which are the joints to neighbouring bays.
				foreach (Bay bay in GetBaysAt(orderY: 0)) {
					if (!bay.IsCornerDeck) {
						bay.PlankType = PlankType;
					}
					bay.ToeBoardType = ToeBoardType;
					bay.GuardrailType = GuardrailType;
					bay.VerticalBraceType = VerticalBraceType;
					if (VerticalBraceType != PlanBraceType) {
						bay.PlanBraceType = PlanBraceType;
					}
					
					bay.ParentPlacement = ScaffoldIsInside ? LayoutPlacement.Internal : LayoutPlacement.External;
					bay.GuardrailSides = GuardrailSides.RemoveSides(LayoutSides.Top | LayoutSides.Bottom);
					if (ToeBoardSides != GuardrailSides) {
						bay.ToeBoardSides = ToeBoardSides.RemoveSides(LayoutSides.Top | LayoutSides.Bottom);
					}
					bay.NettingSides = NettingSides.RemoveSides(LayoutSides.Top | LayoutSides.Bottom);

					// A distinct top-level guardrail type is pushed to the bay and the top level's
					// own override is cleared, so the bay value applies.
					if (TopLevelGuardrailType != GuardrailType) {
						bay.TopLevelGuardrailType = TopLevelGuardrailType;
						bay.Levels.TopLevel.GetFallProtectionOptions().GuardrailType = null;
					}
					if (AddSideBrackets && !bay.BracketBays.IsNullOrEmpty()) {
						foreach (BracketBay brBay in bay.BracketBays) {
							brBay.ParentStructureId = Id;
							brBay.ParentStructure = this;
							brBay.GuardrailSides = GuardrailSides.RemoveSides(LayoutSides.Top | LayoutSides.Bottom);
							brBay.Levels.ForEach(x => x.ResetOverrides());
						}
					}
				}
				// A partial ring is closed with guardrails on the top side of the first column and
				// the bottom side of the last.
				if (!IsFullCircle) {
					GetBaysAt(orderX: 0).ToList().ForEach(x => x.SetGuardrails(LayoutSides.Top, true));
					GetBaysAt(orderX: GetMaxOrderX(true)).ToList().ForEach(x => x.SetGuardrails(LayoutSides.Bottom, true));
				}

				// When only brackets are planked, main bay levels lose their planks. With brackets
				// present, their right side gets a guardrail and, if toe boards differ from
				// guardrails, a toe board.
				if (CircularLayout.PlankBracketsOnly == true) {
					foreach (Bay bay in GetBaysAt(orderY: 0)) {
						foreach (BayLevel level in bay.Levels.Where(x => x.IsPlanked)) {
							level.IsPlanked = false;
							if (AddSideBrackets && !level.GuardrailSides.HasFlag(LayoutSides.Right)) {
								level.SetGuardrails(LayoutSides.Right, true);
								if (level.ToeBoardSides != level.GuardrailSides) {
									level.SetToeBoards(LayoutSides.Right, true);
								}
							}
						}
					}
				}

				// Ties go on every spacing-th column, counting from 0 up to but not including the
				// maximum order. For example, spacing 3 with maximum 10 gives columns 0, 3, 6 and
				// 9.
				if ((TieOptions?.HorizontalSpacing ?? 0) != 0) {
					int spacing = TieHorizontalSpacing;
					for (int i = 0; i < GetMaxOrderX(true); i += spacing) {
						Bay bay = GetBaysAt(i, 0).GetFirst();
						if (bay != null) {
							bay.TieSupportSides = LayoutSides.Right;
							bay.GetTieOptions().StartLevel = TieStartLevel;
							bay.TieOptions.VerticalSpacing = TieVerticalSpacing;
							bay.ResetLevelTies();
						}
					}
				}
				// Face braces follow the same stepping, on the left and right sides selected by
				// VerticalBraceSides. Lateral braces on the Top side, and Bottom when selected,
				// use LateralBraceSpacing.
				if (FaceBracePlacement != StructureSide.None && FaceBraceSpacing > 0) {
					int spacing = FaceBraceSpacing;
					for (int i = 0; i < GetMaxOrderX(true); i += spacing) {
						Bay bay = GetBaysAt(i, 0).GetFirst();
						if (bay != null) {
							if (VerticalBraceSides.HasFlag(LayoutSides.Left)) {
								bay.SetVerticalBraces(LayoutSides.Left, true);
							}
							if (VerticalBraceSides.HasFlag(LayoutSides.Right)) {
								bay.SetVerticalBraces(LayoutSides.Right, true);
							}
						}
					}

					if (LateralBraceSpacing > 0) {
						spacing = LateralBraceSpacing;
						for (int i = 0; i < GetMaxOrderX(true); i += spacing) {
							Bay bay = GetBaysAt(i, 0).GetFirst();
							if (bay != null) {
								bay.SetVerticalBraces(LayoutSides.Top, true);
								if (VerticalBraceSides.HasFlag(LayoutSides.Bottom)) {
									bay.SetVerticalBraces(LayoutSides.Bottom, true);
								}
								// Unless braces are allowed inside decks, planked levels lose
								// their lateral braces again.
								if (BracingOptions?.BraceInsideDecks != true) {
									foreach (BayLevel level in bay.Levels.Where(x => x.IsPlanked).ToList()) {
										level.VerticalBraceSides = level.VerticalBraceSides.RemoveSides(LayoutSides.Top | LayoutSides.Bottom);
									}
								}
							}
						}
					}
				}
				// Levels of bays whose longest side exceeds 600, grouped by base elevation rounded
				// to 100. The query is lazy and is re-evaluated on each use below.
				var pBaysByElevation = ChildBays.Where(x => x.GetLongestSide().Length > 600).SelectMany(x => x.Levels.Items).GroupBy(x => x.BaseElevation.RoundBy(100));
				if (PlanBraceConfig != PlanBraceConfig.None) {
					// Any such level with tie support gets a plan brace.
					pBaysByElevation.SelectMany(x => x).Where(x => x.TieSupportSides != LayoutSides.None).ToList().ForEach(x => x.AddPlanBrace = true);
				}

				// In the alternate configuration, an elevation group with any plan brace gets
				// braces on all its levels, and every second level by parent bay index uses the
				// other direction set.
				if (PlanBraceConfig == PlanBraceConfig.Alternate) {
					foreach (var group in pBaysByElevation) {
						if (group.Any(x => x.AddPlanBrace)) {
							group.ToList().ForEach(x => x.AddPlanBrace = true);
							group.OrderBy(x => x.ParentBay.Index).ToList().GetEveryNthMember(2).ToList().ForEach(x => x.PlanBraceDirection = HeadDirection.AltSet1);
						}
					}
				}

				if (AddSideBrackets) {
					// Main connector bays lose their right guardrail, since the bracket bays cover
					// that face.
					foreach (Bay bay in GetBaysAt(orderY: 0).Where(x => x.IsConnectorBay)) {
						bay.GuardrailSides = bay.GuardrailSides.RemoveSides(LayoutSides.Right);
					}
					// Bracket connector bays, and below them the attached bracket bays, take the
					// right guardrail only when the structure has one. Otherwise their right side
					// is marked as the building side.
					foreach (Bay bay in GetBaysAt(orderY: 1).Where(x => x.IsConnectorBay)) {
						bay.GuardrailSides = GuardrailSides.HasFlag(LayoutSides.Right) ? LayoutSides.Right : LayoutSides.None;
						bay.SideSettings[LayoutSides.Right].IsBuildingSide = GuardrailSides.HasFlag(LayoutSides.Right) != true;
						if (CircularLayout.PlankBracketsOnly == true) {
							if (GuardrailSides.HasFlag(LayoutSides.Left)) {
								bay.GuardrailSides = bay.GuardrailSides.AddSides(LayoutSides.Left);
							}
							if (ToeBoardSides != GuardrailSides && ToeBoardSides.HasFlag(LayoutSides.Left)) {
								bay.ToeBoardSides = bay.ToeBoardSides.AddSides(LayoutSides.Left);
							}
						}
						bay.PlankType = PlankType;

						if (NettingSides != LayoutSides.None) {
							bay.NettingSides = NettingSides;
						}
					}
					foreach (BracketBay bay in ChildBays.Items.SelectMany(x => x.BracketBays).ToList()) {
						bay.GuardrailSides = GuardrailSides.HasFlag(LayoutSides.Right) ? LayoutSides.Right : LayoutSides.None;
						bay.SideSettings[LayoutSides.Right].IsBuildingSide = GuardrailSides.HasFlag(LayoutSides.Right) != true;
						if (ToeBoardSides != GuardrailSides && ToeBoardSides.HasFlag(LayoutSides.Right)) {
							bay.ToeBoardSides = bay.ToeBoardSides.AddSides(LayoutSides.Right);
						}
						if (CircularLayout.PlankBracketsOnly == true) {
							if (GuardrailSides.HasFlag(LayoutSides.Left)) {
								bay.GuardrailSides = bay.GuardrailSides.AddSides(LayoutSides.Left);
							}
							if (ToeBoardSides != GuardrailSides && ToeBoardSides.HasFlag(LayoutSides.Left)) {
								bay.ToeBoardSides = bay.ToeBoardSides.AddSides(LayoutSides.Left);
							}
						}
						bay.PlankType = PlankType;

						if (NettingSides != LayoutSides.None) {
							bay.NettingSides = NettingSides;
						}
					}
				}
				// For a partial ring, the bracket bays of the first and last child bays are closed
				// at the ends. Top and Bottom swap for an inside scaffold, matching the runner
				// direction swap in AddOutsideLedger and AddInsideLedger.
				if (!IsFullCircle && AddSideBrackets) {
					List<BracketBay> brBays = ChildBays.GetFirst().BracketBays.ToList();
					if (!brBays.IsNullOrEmpty()) {
						foreach (BracketBay brBay in brBays) {
							brBay.CloseSides(ScaffoldIsInside ? LayoutSides.Bottom : LayoutSides.Top);
						}
					}
					brBays = ChildBays.GetLast().BracketBays.ToList();
					if (!brBays.IsNullOrEmpty()) {
						foreach (BracketBay brBay in brBays) {
							brBay.CloseSides(ScaffoldIsInside ? LayoutSides.Top : LayoutSides.Bottom);
						}
					}
				}

				// Applies the post-action to every runner CheckLedgerAngles flagged. Exterior
				// runners are the bay's left side and work-face runners its right side.
				if (CheckConnectionAngles && LedgerPostAction != LedgerPostAction.None) {
					List<LayoutHorizontal> exteriorLedgers = ExteriorRunners.Where(x => x.PostAction == LedgerPostAction).ToList();
					List<LayoutHorizontal> interiorLedgers = WorkFaceRunners.Where(x => x.PostAction == LedgerPostAction).ToList();
					foreach (LayoutHorizontal ledger in exteriorLedgers) {
						Bay bay = ChildBays.GetFirst(x => x.Index == ledger.BayNo);
						if (bay != null) {
							// Area turns the whole side into tube and clamp. It resets the
							// material when it is not already a tube; exterior guardrails return
							// to the default type.
							if (LedgerPostAction == LedgerPostAction.Area) { // cap/max all guardrails
								if (bay.SideSettings[LayoutSides.Left].LedgerType != HorizontalTypes.TubeAndClamp) {
									bay.SideSettings[LayoutSides.Left].LedgerType = HorizontalTypes.TubeAndClamp;
									if (!bay.GetLedgerMaterial(LayoutSides.Left).IsTube()) {
										bay.ResetSideMaterial(LayoutSides.Left, false);
									}
								}
								if (bay.SideSettings.GetGuardrailMaterialType(LayoutSides.Left) == HorizontalTypes.TubeAndClamp) {
									bay.SideSettings[LayoutSides.Left].GuardrailMaterial = HorizontalTypes.Default;
								}
							}
							// Per level: Area, or a single-node base level, uses tube and clamp.
							// Boot, or a level above a single-node level, drops the ledger.
							// Otherwise the ledger node moves up one at the base and down one
							// elsewhere.
							foreach (BayLevel level in bay.Levels.Items.ToList()) {
								if (LedgerPostAction == LedgerPostAction.Area || (level.IsBaseLevel() && level.NodesPerLevel == 1)) {
									if (level.GetLedgerType(LayoutSides.Left) != HorizontalTypes.TubeAndClamp) {
										level.SideSettings[LayoutSides.Left].LedgerType = HorizontalTypes.TubeAndClamp;
										level.ResetSideMaterial(LayoutSides.Left, false);
									}
									if (level.GetGuardrailMaterialType(LayoutSides.Left) == HorizontalTypes.TubeAndClamp) {
										level.SideSettings[LayoutSides.Left].GuardrailMaterial = HorizontalTypes.Default;
									}
								} else if (LedgerPostAction == LedgerPostAction.Boot || (!level.IsBaseLevel() && level.GetNextLevel(-1).NodesPerLevel == 1)) {
									level.LedgerSides = level.LedgerSides.RemoveSides(LayoutSides.Left);
								} else {
									level.SideSettings[LayoutSides.Left].LedgerNodeOffset = level.IsBaseLevel() ? 1 : -1;
								}
							}
						}
					}
					foreach (LayoutHorizontal ledger in interiorLedgers) {
						Bay bay = ChildBays.GetFirst(x => x.Index == ledger.BayNo);
						if (bay != null) {
							// On the work face, unlike the exterior branch, Area also sets the
							// guardrails themselves to tube and clamp.
							if (LedgerPostAction == LedgerPostAction.Area) { // cap/max all guardrails
								if (bay.SideSettings[LayoutSides.Right].LedgerType != HorizontalTypes.TubeAndClamp) {
									bay.SideSettings[LayoutSides.Right].LedgerType = HorizontalTypes.TubeAndClamp;
									if (!bay.GetLedgerMaterial(LayoutSides.Right).IsTube()) {
										bay.ResetSideMaterial(LayoutSides.Right, false);
									}
								}
								if (bay.SideSettings.GetGuardrailMaterialType(LayoutSides.Right) != HorizontalTypes.TubeAndClamp) {
									bay.SideSettings[LayoutSides.Right].GuardrailMaterial = HorizontalTypes.TubeAndClamp;
								}
							}
							foreach (BayLevel level in bay.Levels.Items.ToList()) {
								if (LedgerPostAction == LedgerPostAction.Area || (level.IsBaseLevel() && level.NodesPerLevel == 1)) {
									if (level.GetLedgerType(LayoutSides.Right) != HorizontalTypes.TubeAndClamp) {
										level.SideSettings[LayoutSides.Right].GetSideOptions().GetLedgerOptions().MaterialType = HorizontalTypes.TubeAndClamp;
										level.ResetSideMaterial(LayoutSides.Right, false);
									}
									if (level.GetGuardrailMaterialType(LayoutSides.Right) != HorizontalTypes.TubeAndClamp) {
										level.SideSettings[LayoutSides.Right].GuardrailMaterial = HorizontalTypes.TubeAndClamp;
									}
								} else if (LedgerPostAction == LedgerPostAction.Boot || (!level.IsBaseLevel() && level.GetNextLevel(-1).NodesPerLevel == 1)) {
									level.LedgerSides = level.LedgerSides.RemoveSides(LayoutSides.Right);
								} else {
									level.SideSettings[LayoutSides.Right].LedgerNodeOffset = level.IsBaseLevel() ? 1 : -1;
								}
							}
						}
					}
				}
				return Result.Ok();
			} catch (Exception ex) {
				return Notifications.AddError(string.Format(buildError, "updating"), ex);
			}
		}

		/// <summary>
		/// Every added bay takes top-level guardrail settings only when they are set on the layout.
		/// It is also tagged with this structure's Id, given its working sides, and registered with
		/// the tank.
		/// </summary>
		protected override void AddChildBay(Bay bay) {
			base.AddChildBay(bay);
			if (LayoutOptions.TopLevelOptions?.GuardrailType != null) {
				bay.TopLevelGuardrailType = TopLevelGuardrailType;
			}
			if (LayoutOptions.TopLevelOptions?.NumGuardrails != null) {
				bay.TopLevelNumGuardrails = TopLevelNumGuardrails;
			}
			bay.GroupTag = Id.ToString();
			bay.WorkingSides = WorkingSides;
			TankObject.AddRelatedBay(bay, new TransformLayout { Placement = ScaffoldIsInside ? LayoutPlacement.Internal : LayoutPlacement.External });
		}


		/// <summary>
		/// Empties all six runner lists so a new layout does not mix with the old one.
		/// </summary>
		private void ResetLedgers() {
			WorkFaceRunners.Clear();
			ExteriorRunners.Clear();
			Bearers.Clear();
			SideBrackets.Clear();
			BracketFrontRunners.Clear();
			BracketSupportRunners.Clear();
		}

		/// <summary>
		/// Calculates the location of ledgers based on selected options and materials.
		/// </summary>
		public Result CalculateLayout() {
			try {
				Notifications.Clear();
				
				ResetLedgers();

				if (UpdateVariables().Failed) {
					return Notifications.GetLastResult();
				}
				_actualWallOffset = null;
				if (RectangularLayout) {
					if (DoRectangleLayout().Failed) {
						return Notifications.GetLastResult();
					}
				} else {
					// The trapezoid layout is used whenever the rectangular type is not selected.
					if (DoTrapezoidLayout().Failed) {
						return Notifications.GetLastResult();
					}
				}
				// Angle checks run after the runners and bearers exist, because they compare their
				// directions.
				if (CheckConnectionAngles) {
					CheckLedgerAngles();
				}
				// Level problems are added to Notifications without stopping the layout.
				Result result = CalculateLevels();
				if (result.Reasons.Any()) {
					Notifications.AddResult(result);
				}

				double elevation = BaseElevation;

				// All conceptual runners are flattened to the base elevation; their heights come
				// later from the bay levels.
				foreach (LayoutHorizontal horizontal in AllConceptualHorizontals) {
					horizontal.StartPoint = horizontal.StartPoint.SetZ(elevation);
					horizontal.EndPoint = horizontal.EndPoint.SetZ(elevation);
				}
				return Result.Ok();
			} catch (Exception ex) {
				return Notifications.AddError("There has been a problem calculating bay layout", ex);
			}
		}

		/// <summary>
		/// Top of the scaffold is the tank height minus the top offset, base offset and base jack
		/// height. For example, 10000 - 1000 - 0 - 300 gives 8700.
		/// </summary>
		public Result CalculateLevels(bool reset = false) {
			double scaffTopElevation = TankHeight - TopOffset.Result(0) - BaseOffset.Result(0) - SettingsManager.BaseJackHeight.Result(0);
			// Existing levels are cleared only on request; otherwise the level list is
			// recalculated from its current entries.
			if (reset) {
				LayoutOptions.LayoutLevels.Clear();
			}
			return LayoutOptions.LayoutLevels.CalculateLevels(scaffTopElevation);
		}
		/// <summary>
		/// Calculates the location of ledgers around the circle.
		/// </summary>
		private Result DoRectangleLayout() {
			// Splits the fill angle into matching angle lists for the target circle and the other
			// circle, then places the runners and bearers. A runner of one length spans a
			// different central angle on each circle, so connectors absorb the difference.
			int nl = 0;
			double angleLeftOver = FillAngle.ResultIn("deg");
			// first calculate standard bay angles
			double standardAngle = TargetCircle.CentralAngle_deg(RunnerSize.Result());
			// A runner chord that cannot fit the circle yields NaN or infinity, and the layout
			// stops.
			double standardSideAngle = OtherCircle.CentralAngle_deg(RunnerSize.Result());
			if (MathLib.IsNaNOrInfinity(standardAngle) || MathLib.IsNaNOrInfinity(standardSideAngle)) {
				return Notifications.AddError("Unable to build scaffold layout for selected materials and tank dimensions.", null);
			}

			// Default connector length comes from OuterConnectorSize; the branches below may
			// replace it.
			FxValue length = OuterConnectorSize;
			double outConnectorAngle = TargetCircle.CentralAngle_deg(length.Result());
			double outSideConnectorAngle = ExteriorCircle.CentralAngle_deg(RunnerSize.Result());
			double iSideConnectorAngle = WorkFaceCircle.CentralAngle_deg(RunnerSize.Result());
			// Half the angle difference of one runner between the two circles. It centres a
			// straight bay's exterior runner against its work-face runner.
			double sideAngleDiff = MathLib.Divide(iSideConnectorAngle - outSideConnectorAngle, 2);
			if (HasFixedLegDistance) {
				// With the target on the small circle, the connector is the fixed distance itself
				// (50mm if null). Otherwise the connector angle is chosen so the other circle's
				// connector spans the fixed distance, and the material is looked up for the
				// resulting chord.
				if (IsTargetSmall) {
					length = CircularLayout.FixedLegDistance ?? "50mm";
					outConnectorAngle = TargetCircle.CentralAngle_deg(length.Result());
				} else {
					double angle = TargetCircle.CentralAngle_deg(CircularLayout.FixedLegDistance.Result());
					outConnectorAngle = Math.Abs(standardSideAngle + angle - standardAngle);
					length = TargetCircle.ChordLength(MathLib.Angles.FromDegrees(outConnectorAngle)).ToFxDistance();
					OuterConnectorMaterial = DbContextManager.Default.MaterialLookup.FindLedgerOrTube((double)length, IntervalD.ExactFit, IntervalD._1ft);
				}
			} else if (IdenticalBays || FitBestLedger) {
				// For a partial ring with brackets, the fill is divided into whole bracket angles.
				// For example, fill 95 with a bracket angle of 10 gives 9, and the 5 degrees left
				// are spread over 8 gaps. The connector angle is then 10.625 minus the runner
				// angle on the target side.
				if (!IsFullCircle && AddSideBrackets) {
					double bracketAngle = BracketsCircle.CentralAngle_deg(RunnerSize);
					nl = MathLib.Divide(angleLeftOver, bracketAngle).Floor(1e-6);
					outConnectorAngle = MathLib.Add(MathLib.Divide(MathLib.Minus(angleLeftOver, MathLib.Multiply(bracketAngle, nl)), nl - 1), bracketAngle) - (MaterialTargetSide == StructureSide.Outside ? outSideConnectorAngle : iSideConnectorAngle);
					length = TargetCircle.ChordLength(MathLib.Angles.FromDegrees(outConnectorAngle)).ToFxDistance();
					// Takes the closest ledger within 150, then the closest tube within 609.6, and
					// the connector length becomes that material's length.
					Material ledger = MaterialHelper.GetMaterialByLength((double)length, DbContextManager.Default.MaterialLookup.Ledgers, MaterialFitType.Closest, 150);
					if (ledger == null) {
						ledger = MaterialHelper.GetMaterialByLength((double)length, DbContextManager.Default.MaterialLookup.Tubes, MaterialFitType.Closest, 609.6);
					}
					length = ledger.Length.GetValueOrDefault();
					OuterConnectorMaterial = ledger;
				} else {
					// Otherwise the connector comes from FindBestConnector, and the standard
					// angles are recomputed.
					MaterialLengthPair connector = FindBestConnector();
					LayoutOptions.GetOuterConnectorOptions().SetMaterial(connector.Material, null, true);
					length = connector.GetLength();
					outConnectorAngle = TargetCircle.CentralAngle_deg(length);
					standardAngle = TargetCircle.CentralAngle_deg(RunnerSize);
					standardSideAngle = OtherCircle.CentralAngle_deg(RunnerSize);
				}
			}
			outSideConnectorAngle = ExteriorCircle.CentralAngle_deg(RunnerSize.Result());
			iSideConnectorAngle = WorkFaceCircle.CentralAngle_deg(RunnerSize.Result());
			sideAngleDiff = MathLib.Divide(iSideConnectorAngle - outSideConnectorAngle, 2);
			// Number of standard-plus-connector pairs that fit. For example, 360 / (8 + 3.5)
			// floors to 31.
			nl = MathLib.Divide(angleLeftOver, standardAngle + outConnectorAngle).Floor(0.01);
			// Identical bays stretch the connector so the pairs fill exactly. Continuing the
			// example, 360 / 31 - 8 gives about 3.61 degrees, and the ledger is then rounded up
			// within 25, or a tube is used.
			if (IdenticalBays) {
				if (IsFullCircle || !AddSideBrackets) {
					outConnectorAngle = MathLib.Divide(MathLib.Minus(angleLeftOver, IsFullCircle ? 0 : sideAngleDiff), nl) - standardAngle;
					length = TargetCircle.ChordLength(MathLib.Angles.FromDegrees(outConnectorAngle)).ToFxDistance();
					Material ledger = MaterialHelper.GetMaterialByLength((double)length, DbContextManager.Default.MaterialLookup.Ledgers, MaterialFitType.RoundUp, 25);
					if (ledger == null) {
						ledger = MaterialHelper.GetMaterialByLength(DbContextManager.Default.MaterialLookup.Tubes, (double)length, new IntervalD(-76.2, 914.4));
					}
					if (ledger == null) {
						return Notifications.AddWarning("Unable to find material for connector ledger (" + length.DisplayFormula(2) + ")");
					}
					OuterConnectorMaterial = ledger;
				}
			}
			// Angle the other circle's connector must span so both circles advance equally per
			// pair. It is negative when a standard side runner alone exceeds the target's runner
			// plus connector.
			double connectorAngleAdjust = MathLib.Minus(MathLib.Add(standardAngle, outConnectorAngle), standardSideAngle);
			if (connectorAngleAdjust < 0) {
				return Notifications.AddWarning("Connector ledgers are too small or result in invalid bays");
			}
			FxValue otherLength = OtherCircle.ChordLength(MathLib.Angles.FromDegrees(connectorAngleAdjust)).ToFxDistance();
			Material lastLedger = null;
			// A separate ledger for the other side is sought only when its chord reaches the
			// minimum leg distance. With a fixed leg distance on the large target, it is left
			// null.
			if (otherLength >= AppSettings.Default.MinLegDist) {
				if (!HasFixedLegDistance || IsTargetSmall) {
					lastLedger = MaterialHelper.GetMaterialByLength((double)otherLength, DbContextManager.Default.MaterialLookup.Ledgers, MaterialFitType.RoundUp, IdenticalBays ? 25 : 25);
					if (lastLedger == null) {
						lastLedger = MaterialHelper.GetMaterialByLength(DbContextManager.Default.MaterialLookup.Tubes, (double)otherLength, new IntervalD(-76.2, 914.4));
					}
					if (lastLedger == null) {
						return Notifications.AddWarning("Unable to find material for connector ledger (" + length.DisplayFormula(2) + ")");
					}
				}
			}
			// Parallel per-bay angle lists. The outer list holds target-circle angles, which are
			// subtracted from remainingInnerAngle; the inner list holds other-circle angles, which
			// are subtracted from remainingOuterAngle.
			List<(double angle, bool straight, Material material)> outerLedgerInfo = new List<(double, bool, Material)>();
			List<(double angle, bool straight, Material material)> innerLedgerInfo = new List<(double, bool, Material)>();
			double remainingOuterAngle = angleLeftOver;
			double remainingInnerAngle = angleLeftOver;
			double bracketCentralAngle = BracketsCircle.CentralAngle_deg(RunnerSize);
			// With brackets, a connector must be wide enough to take the bracket's angle less the
			// standard angle; too narrow a connector only raises a warning.
			double leftSideAngle = (AddSideBrackets && !HasFixedLegDistance) ? MathLib.Minus(bracketCentralAngle, standardAngle) : 0;
			double rightSideAngle = (AddSideBrackets && !HasFixedLegDistance) ? MathLib.Minus(bracketCentralAngle, standardSideAngle) : 0;
			if (outConnectorAngle < leftSideAngle || connectorAngleAdjust < rightSideAngle) {
				Notifications.AddWarning("Bracket bays are or invalid or clashing with each other");
			}
			// Each pass adds a standard bay and, where room allows, a connector. It stops once the
			// target-side remainder is 1 degree or less, or when a closing branch breaks out.
			while (remainingInnerAngle > 1) {
				// For a partial ring, the first pass removes the half-difference from one side so
				// both lists start aligned.
				if (!IsFullCircle && outerLedgerInfo.IsNullOrEmpty()) { // use half of one of the remaining spaces
					if (MaterialTargetSide == StructureSide.Outside) {
						remainingInnerAngle -= sideAngleDiff;
					} else {
						remainingOuterAngle -= sideAngleDiff;
					}
				}
				if (remainingInnerAngle >= standardAngle && remainingOuterAngle >= standardSideAngle) {
					outerLedgerInfo.Add((standardAngle, true, RunnerMaterial));
					innerLedgerInfo.Add((standardSideAngle, true, RunnerMaterial));
					remainingInnerAngle -= standardAngle;
					remainingOuterAngle -= standardSideAngle;
					if (IsFullCircle || !AddSideBrackets) {
						// A remainder within half a degree of the connector angle becomes the
						// final connector, closing the ring.
						if (remainingInnerAngle.Eq(outConnectorAngle, .5)) { // close enough, just one last standard bay
							outerLedgerInfo.Add((remainingInnerAngle, false, OuterConnectorMaterial));
							innerLedgerInfo.Add((remainingOuterAngle, false, lastLedger));
							break;
						}
					}
					// Room for a connector plus another standard bay adds the connector and loops
					// again.
					if (remainingInnerAngle >= (outConnectorAngle + standardAngle) && remainingOuterAngle >= (standardSideAngle + connectorAngleAdjust)) { // add both connectors
						outerLedgerInfo.Add((outConnectorAngle, false, OuterConnectorMaterial));
						innerLedgerInfo.Add((connectorAngleAdjust, false, lastLedger));
						remainingInnerAngle -= outConnectorAngle;
						remainingOuterAngle -= connectorAngleAdjust;
						continue;
					}
					// For a full ring, the leftover after one more standard bay is split around
					// it. It first tries the longest ledger between the bracket-clearance minimum
					// and the connector length; failing that, it takes half the leftover on each
					// side.
					if (IsFullCircle && remainingInnerAngle > standardAngle && remainingOuterAngle > standardSideAngle && remainingInnerAngle > outConnectorAngle && MathLib.Minus(remainingInnerAngle, standardAngle) >= leftSideAngle && MathLib.Minus(remainingOuterAngle, standardSideAngle) >= rightSideAngle) {
						FxValue minSize;
						double maxSize;
						remainingInnerAngle -= standardAngle;
						remainingOuterAngle -= standardSideAngle;
						double angleLeft2 = remainingInnerAngle / 2;
						double angleRight2 = remainingOuterAngle / 2;
						double bracketAngleDiff = SmallestCircle.CentralAngle_deg(RunnerSize) - LargestCircle.CentralAngle_deg(RunnerSize);
						minSize = LargestCircle.ChordLength(MathLib.Angles.FromDegrees(SideSign * bracketAngleDiff)).ToFxDistance();
						if (MathLib.Max(remainingInnerAngle, remainingOuterAngle) >= MathLib.Abs(bracketAngleDiff)) { // some room left to try and fit 1 brackets
							bracketAngleDiff = SmallestCircle.CentralAngle_deg(RunnerSize) - TargetCircle.CentralAngle_deg(RunnerSize);
							maxSize = Math.Min((double)length, TargetCircle.ChordLength(MathLib.Angles.FromDegrees(remainingInnerAngle - (SideSign * bracketAngleDiff))));
							Material modLedger = DbContextManager.Default.MaterialLookup.Ledgers.Where(x => x.Length >= minSize && x.Length <= maxSize).OrderByDescending(x => x.Length).FirstOrDefault();
							if (modLedger != null) {
								angleLeft2 = TargetCircle.CentralAngle_deg(modLedger.Length.Result());
								bracketAngleDiff = standardSideAngle - standardAngle;
								angleRight2 = angleLeft2 - (bracketAngleDiff * (IsTargetSmall ? -1 : 1) * SideSign);
							}
							outerLedgerInfo.Add((angleLeft2, false, modLedger));
						} else {
							outerLedgerInfo.Add((angleLeft2, false, null));
						}

						innerLedgerInfo.Add((angleRight2, false, null));
						remainingInnerAngle -= angleLeft2;
						remainingOuterAngle -= angleRight2;
						outerLedgerInfo.Add((standardAngle, true, RunnerMaterial));
						innerLedgerInfo.Add((standardSideAngle, true, RunnerMaterial));
						outerLedgerInfo.Add((remainingInnerAngle, false, null));
						innerLedgerInfo.Add((remainingOuterAngle, false, null));
						break;
					}
					// For a partial ring with brackets or a fixed leg, one more
					// connector-and-standard pair is added if at least 80% of its space remains
					// (70% with a fixed leg). With brackets the remainder is then left unused.
					if (!IsFullCircle && (AddSideBrackets || HasFixedLegDistance)) {
						double threshold = HasFixedLegDistance ? 0.7 : 0.8;
						if (remainingInnerAngle >= MathLib.Multiply((outConnectorAngle + standardAngle), threshold) && remainingOuterAngle >= MathLib.Multiply((standardSideAngle + connectorAngleAdjust), threshold)) { // add both connectors
							outerLedgerInfo.Add((outConnectorAngle, false, OuterConnectorMaterial));
							innerLedgerInfo.Add((connectorAngleAdjust, false, lastLedger));
							outerLedgerInfo.Add((standardAngle, true, RunnerMaterial));
							innerLedgerInfo.Add((standardSideAngle, true, RunnerMaterial));
							remainingInnerAngle -= outConnectorAngle + standardAngle;
							remainingOuterAngle -= connectorAngleAdjust + standardSideAngle;
						}
						if (AddSideBrackets || remainingInnerAngle <= 0 || remainingOuterAngle <= 0) {
							break;
						}
						outerLedgerInfo.Add((remainingInnerAngle, false, OuterConnectorMaterial));
						innerLedgerInfo.Add((remainingOuterAngle, false, lastLedger));
						break;
					}
					// Length limit for the last gap: the smaller of the third-longest material and
					// the larger of twice the connector and 2.5m. It drops to the connector length
					// when the small target needs room for brackets.
					double max = (double)FxValueExtensions.Min(DbContextManager.Default.MaterialLookup.TubesAndLedgers.OrderByDescending(x => x.Length).Skip(2).Max(x => x.Length.GetValueOrDefault()), FxValueExtensions.Max(length * 2, (FxValue)"2.5m"));
					double d1 = TargetCircle.ChordDistanceByAngle(MathLib.Angles.FromDegrees(remainingInnerAngle));
					double d2 = OtherCircle.ChordDistanceByAngle(MathLib.Angles.FromDegrees(remainingOuterAngle));
					if (IsTargetSmall && d1 < d2 || IsTargetSmall && TargetCircle.Radius > d2) {
						max = (double)length; // make more space for side-brackets
					}
					if (remainingInnerAngle >= TargetCircle.CentralAngle_deg(max)) {
						if (!HasFixedLegDistance) {
							outerLedgerInfo.Add((outConnectorAngle, false, OuterConnectorMaterial));
							innerLedgerInfo.Add((connectorAngleAdjust, false, lastLedger));
							remainingInnerAngle -= outConnectorAngle;
							remainingOuterAngle -= connectorAngleAdjust;
						}
					}
					// Whatever is left becomes a final bay with no material yet; its material is
					// looked up from the chord when runners are placed.
					outerLedgerInfo.Add((remainingInnerAngle, false, null));
					innerLedgerInfo.Add((remainingOuterAngle, false, null));
					break;
				}
				// No standard bay fits, so the remainder becomes a single connector bay.
				outerLedgerInfo.Add((remainingInnerAngle, false, OuterConnectorMaterial));
				innerLedgerInfo.Add((remainingOuterAngle, false, lastLedger));
				break;
			}
			// side sign does not matter in the end as all materials and angles are known
			FxValue targetLength = MaterialTargetSide == StructureSide.Outside ? length : otherLength;
			ResetDefaultMaterials();
			Material connectorMaterial;
			if (!HasFixedLegDistance) {
				connectorMaterial = OuterConnectorMaterial ?? DbContextManager.Default.MaterialLookup.FindLedgerOrTube((double)length, IntervalD.ExactFit, IntervalD._1ft);
			} else {
				connectorMaterial = DbContextManager.Default.MaterialLookup.FindLedgerOrTube((double)length, IntervalD.ExactFit, IntervalD._1ft);
			}
			// The connector material goes on the target side and the other-side ledger on the
			// opposite side. Only the side facing the tank must have a material, or the layout is
			// rejected.
			Material outerConnector = MaterialTargetSide == StructureSide.Outside ? connectorMaterial : lastLedger;
			Material innerConnector = MaterialTargetSide == StructureSide.Inside ? connectorMaterial : lastLedger;

			if ((!ScaffoldIsInside && outerConnector == null) || (ScaffoldIsInside && innerConnector == null)) {
				return Notifications.AddWarning("Unable to find materials for connector ledgers (" + targetLength.DisplayFormula(2) + ")");
			}
			// On a full ring the start moves back half a work-face runner angle, so the first bay
			// is centred on StartAngle.
			double startPt = StartAngle.ResultIn("deg");
			if (IsFullCircle) {
				startPt -= iSideConnectorAngle / 2;
			}
			// The exterior side starts half the runner angle difference further on, centring each
			// straight bay's exterior runner on its work-face runner.
			double outerAngleFromStart = startPt + sideAngleDiff;
			double innerAngleFromStart = startPt;
			for (int i = 0; i < outerLedgerInfo.Count; i++) {
				int bayNo = i + 1;
				// Maps the target and other lists back onto physical sides: o is always the
				// exterior runner and iL the work-face runner.
				var o = MaterialTargetSide == StructureSide.Outside ? outerLedgerInfo[i] : innerLedgerInfo[i];
				var iL = MaterialTargetSide == StructureSide.Inside ? outerLedgerInfo[i] : innerLedgerInfo[i];
				// A missing material is found from the chord of the bay's angle on its own circle.
				if (o.material == null && o.angle > 0) {
					o.material = DbContextManager.Default.MaterialLookup.FindLedgerOrTube(ExteriorCircle.ChordLength(o.angle.ToFxValue("deg")), IntervalD.ExactFit, IntervalD._1ft);
				}
				if (iL.material == null && o.angle > 0) {
					iL.material = DbContextManager.Default.MaterialLookup.FindLedgerOrTube(WorkFaceCircle.ChordLength(iL.angle.ToFxValue("deg")), IntervalD.ExactFit, IntervalD._1ft);
				}

				// Tubes and material-less runners carry their chord as BaySize, since no stock
				// length describes them.
				LayoutHorizontal outerLedger = new LayoutHorizontal { Material = o.material, StraightBay = o.straight, BayNo = bayNo };
				if (o.material == null || outerLedger.IsTube()) {
					outerLedger.Horizontal.BaySize = ExteriorCircle.ChordLength(o.angle.ToFxValue("deg")).ToFxDistance();
				}
				LayoutHorizontal innerLedger = new LayoutHorizontal { Material = iL.material, StraightBay = iL.straight, BayNo = bayNo };
				if (iL.material == null || innerLedger.IsTube()) {
					innerLedger.Horizontal.BaySize = WorkFaceCircle.ChordLength(iL.angle.ToFxValue("deg")).ToFxDistance();
				}
				// Both calls advance their running angle through ref, so the next bay starts where
				// this one ended.
				AddOutsideLedger(o.angle, outerLedger, ref outerAngleFromStart);
				AddInsideLedger(iL.angle, innerLedger, ref innerAngleFromStart);
				// The bearers join the two runners just added, in loop order, so they must follow
				// the runner calls.
				AddBearerLedger(ExteriorRunners.LastOrDefault(), WorkFaceRunners.LastOrDefault(), new LayoutHorizontal { Material = BearerMaterial, BaySide = LayoutSides.Bottom, BayNo = bayNo });
				AddBearerLedger(WorkFaceRunners.LastOrDefault(), ExteriorRunners.LastOrDefault(), new LayoutHorizontal { Material = BearerMaterial, BaySide = LayoutSides.Top, BayNo = bayNo });
			}
			if (AddSideBrackets && BracketMaterial != null) {
				AddBracketBayLedgers();
			}
			return Result.Ok();
		}
		protected void ResetDefaultMaterials() {
		}
		/// <summary>
		/// Flags connector runners whose joint angles are out of limits. It returns early when
		/// there are no exterior runners, no node options, or no tolerance or minimum angle set.
		/// </summary>
		private void CheckLedgerAngles() {
			if (ExteriorRunners.IsNullOrEmpty() || VerticalOptions?.NodeOptions == null) {
				return;
			}
			if (RightAngleTol == null && MidAngleTol == null && MinInnerAngle == null) {
				return;
			}
			// One set tolerance enables both direction checks, and the unset one defaults to 15
			// degrees.
			bool useTol = RightAngleTol != null || MidAngleTol != null;
			double[] rCheck = new double[] { 0, 90, 180, 270, -90, 360 };
			double[] mCheck = new double[] { 45, 135, 225, 315, -45, -135 };
			double? inAng = MinInnerAngle?.ResultIn("deg");
			double rTol = RightAngleTol?.ResultIn("deg") ?? 15;
			double mTol = MidAngleTol?.ResultIn("deg") ?? 15;
			// Each non-straight, non-tube runner is compared with the next bay's runner, or the
			// previous one for the last bay. For example, a 10-degree difference lies within 15 of
			// 0 and passes, but 30 degrees is near neither 0 nor 45 and is switched to tube and
			// clamp.
			foreach (LayoutHorizontal ledger in ExteriorRunners.Where(x => !x.StraightBay && !x.IsTube())) {
				LayoutHorizontal prevLedger = ExteriorRunners.GetFirst(x => x.BayNo == (ledger.BayNo - 1) && !x.IsTube());
				LayoutHorizontal nextLedger = ExteriorRunners.GetFirst(x => x.BayNo == (ledger.BayNo + 1) && !x.IsTube()) ?? prevLedger;
				double newAngle = 0;
				if (nextLedger != null) {
					newAngle = MathLib.Angles.ToDegrees(ledger.Segment.XYAngle() - nextLedger.Segment.XYAngle());
					newAngle = MathLib.Angles.Normalize360_deg(newAngle);
					if (useTol && !newAngle.IsInSet(rTol, rCheck) && !newAngle.IsInSet(mTol, mCheck)) {
						Notifications.AddInformation(string.Format("Standard ledgers in Bay #{0} cannot be installed due to connection angle limits.", ledger.BayNo));
						ledger.PostAction = LedgerPostAction.Area;
						ledger.Horizontal.MaterialType = HorizontalTypes.TubeAndClamp;
						Material mat = ledger.Horizontal.GetMaterial(DbContextManager.Default.MaterialLookup.Tubes);
						if (mat != null) {
							ledger.Horizontal.SetMaterial(mat, null, false);
						}
					}
				}
				// The inner angle between a runner and its bearer on the same side is 180 minus
				// their normalised difference. Below the minimum, the runner gets the configured
				// post-action for UpdateScaffold.
				if (inAng != null && ledger.Horizontal.MaterialType != HorizontalTypes.TubeAndClamp) {
					LayoutHorizontal iLedger = Bearers.GetFirst(x => x.BayNo == ledger.BayNo && x.BaySide == LayoutSides.Top); // pick bearer - same side!
					if (iLedger != null && iLedger.Horizontal.MaterialType != HorizontalTypes.TubeAndClamp) {
						newAngle = MathLib.Angles.ToDegrees(ledger.Segment.XYAngle() - iLedger.Segment.XYAngle());
						newAngle = 180 - MathLib.Angles.Normalize360_deg(newAngle);
						if (newAngle < inAng.Value) {
							Notifications.AddInformation(string.Format("Standard ledgers in Bay #{0} cannot be installed due to connection angle limits.", ledger.BayNo));
							ledger.PostAction = LedgerPostAction;
							if (LedgerPostAction == LedgerPostAction.Area) {
								Notifications.AddInformation(string.Format("Some ledgers in Bay #{0} will be replaced with tube and clamp to comply with connection angle limits.", ledger.BayNo));
							}
						}
					}
				}
			}
			// The same two checks for work-face runners, paired with the Bottom bearer.
			foreach (LayoutHorizontal ledger in WorkFaceRunners.Where(x => !x.StraightBay && !x.IsTube())) {
				LayoutHorizontal prevLedger = WorkFaceRunners.GetFirst(x => x.BayNo == (ledger.BayNo - 1) && !x.IsTube());
				LayoutHorizontal nextLedger = WorkFaceRunners.GetFirst(x => x.BayNo == (ledger.BayNo + 1) && !x.IsTube()) ?? prevLedger;
				double newAngle = 0;
				if (nextLedger != null) {
					newAngle = MathLib.Angles.ToDegrees(ledger.Segment.XYAngle() - nextLedger.Segment.XYAngle());
					newAngle = MathLib.Angles.Normalize360_deg(newAngle);
					if (useTol && !newAngle.IsInSet(rTol, rCheck) && !newAngle.IsInSet(mTol, mCheck)) {
						Notifications.AddInformation(string.Format("Invalid ledgers in Bay #{0} would be replaced with tube and clamp due to connection angle limits.", ledger.BayNo));
						ledger.PostAction = LedgerPostAction.Area;
						ledger.Horizontal.MaterialType = HorizontalTypes.TubeAndClamp;
						Material mat = ledger.Horizontal.GetMaterial(DbContextManager.Default.MaterialLookup.Tubes);
						if (mat != null) {
							ledger.Horizontal.SetMaterial(mat, null, false);
						}
					}
				}
				if (inAng != null && ledger.Horizontal.MaterialType != HorizontalTypes.TubeAndClamp) {
					LayoutHorizontal iLedger = Bearers.GetFirst(x => x.BayNo == ledger.BayNo && x.BaySide == LayoutSides.Bottom); // pick bearer - same side!
					if (iLedger != null && iLedger.Horizontal.MaterialType != HorizontalTypes.TubeAndClamp) {
						newAngle = MathLib.Angles.ToDegrees(ledger.Segment.XYAngle() - iLedger.Segment.XYAngle());
						newAngle = 180 - MathLib.Angles.Normalize360_deg(newAngle);
						if (newAngle < inAng.Value) {
							Notifications.AddInformation(string.Format("Some ledgers in Bay #{0} cannot be installed due to connection angle limits.", ledger.BayNo));
							ledger.PostAction = LedgerPostAction;
							if (LedgerPostAction == LedgerPostAction.Area) {
								Notifications.AddInformation(string.Format("Invalid ledgers in Bay #{0} would be replaced with tube and clamp due to connection angle limits.", ledger.BayNo));
							}
						}
					}
				}
			}
			// Any information message mentioning angle limits raises one overall warning.
			if (Notifications.GetInfoMessages().Any(x => x.HasString("angle limits"))) {
				Notifications.AddWarning("Standard ledgers cannot be installed in some places due to connection angle limits.");
			}
		}

		#endregion

		/// <summary>
		/// Bracket size when inside brackets are added, otherwise zero.
		/// </summary>
		public double ActualBracketSize {
			get => AddSideBrackets ? BracketSize.Result(0) : 0;
		}

		/// <summary>
		/// Smallest gap between the tank face and a work-face runner midpoint, less the bracket
		/// size when brackets are added. Before any layout it is ActualWallOffset.
		/// </summary>
		public FxValue GetMinLedgerDistance() {
			if (WorkFaceRunners.IsNullOrEmpty()) {
				return ActualWallOffset;
			} else {
				return WorkFaceRunners.Min(x => Math.Abs((x.Segment.MidPoint().DistanceTo(CenterPoint) - TankWorkingCircle.Radius))) - (AddSideBrackets ? BracketSize : "0");
			}
		}

		/// <summary>
		/// Largest such gap, with the same bracket deduction and the same fallback.
		/// </summary>
		public FxValue GetMaxLedgerDistance() {
			if (WorkFaceRunners.IsNullOrEmpty()) {
				return ActualWallOffset;
			} else {
				return WorkFaceRunners.Max(x => Math.Abs((x.Segment.MidPoint().DistanceTo(CenterPoint) - TankWorkingCircle.Radius))) - (AddSideBrackets ? BracketSize : "0");
			}
		}

		/// <summary>
		/// Measured from the bracket front runner ends when brackets exist, otherwise
		/// ActualWallOffset.
		/// </summary>
		public FxValue GetMinVerticalDistance() {
			if (!AddSideBrackets || SideBrackets.IsNullOrEmpty()) {
				return ActualWallOffset;
			} else {
				return BracketFrontRunners.Min(x => Math.Abs((x.EndPoint.DistanceTo(CenterPoint) - TankWorkingCircle.Radius))).ToFxDistance();
			}
		}
		/// <summary>
		/// Gap between the tank top and the scaffold's top level elevation.
		/// </summary>
		public FxValue GetActualTopOffset() {
			return TankObject.EndPoint.Z - GetTopLevelElevation();
		}

		/// <summary>
		/// Joins the end of one runner to the start of the other. Callers pass the last runners
		/// added, so both lists must already hold this bay's runners.
		/// </summary>
		private LayoutHorizontal AddBearerLedger(LayoutHorizontal runnerLedger1, LayoutHorizontal runnerLedger2, LayoutHorizontal bearerLedger) {
			bearerLedger.StartPoint = runnerLedger1.EndPoint;
			bearerLedger.EndPoint = runnerLedger2.StartPoint;

			Bearers.Add(bearerLedger);
			return bearerLedger;
		}

		/// <summary>
		/// Places the runner on ExteriorCircle from the running angle to that angle plus
		/// ledgerAngle, and advances the running angle. An inside scaffold reverses the runner
		/// direction.
		/// </summary>
		private LayoutHorizontal AddOutsideLedger(double ledgerAngle, LayoutHorizontal outsideLedger, ref double outsideAngle) {
			outsideLedger.StartPoint = CenterPoint.PolarOffset(ExteriorCircle.Radius, MathLib.Angles.FromDegrees(outsideAngle));
			outsideAngle += ledgerAngle;
			outsideLedger.EndPoint = CenterPoint.PolarOffset(ExteriorCircle.Radius, MathLib.Angles.FromDegrees(outsideAngle));
			if (ScaffoldIsInside) {
				Vector3 newStart = outsideLedger.EndPoint;
				outsideLedger.EndPoint = outsideLedger.StartPoint;
				outsideLedger.StartPoint = newStart;
			}
			ExteriorRunners.Add(outsideLedger);
			return outsideLedger;
		}

		/// <summary>
		/// Runs opposite to the exterior runner: its end sits at the running angle and its start at
		/// the advanced angle. With the bearers, the four corners form one loop.
		/// </summary>
		private LayoutHorizontal AddInsideLedger(double insideRunnerAngle, LayoutHorizontal insideLedger, ref double insideAngle) {
			insideLedger.EndPoint = CenterPoint.PolarOffset(WorkFaceCircle.Radius, MathLib.Angles.FromDegrees(insideAngle));
			insideAngle += insideRunnerAngle;
			insideLedger.StartPoint = CenterPoint.PolarOffset(WorkFaceCircle.Radius, MathLib.Angles.FromDegrees(insideAngle));
			if (ScaffoldIsInside) {
				Vector3 newStart = insideLedger.EndPoint;
				insideLedger.EndPoint = insideLedger.StartPoint;
				insideLedger.StartPoint = newStart;
			}
			WorkFaceRunners.Add(insideLedger);
			return insideLedger;
		}

		/// <summary>
		/// When the target is the small circle, ledgers up to 1.5m are listed shortest first;
		/// otherwise ledgers from 1.5m to 3.5m are listed longest first.
		/// </summary>
		private IEnumerable<Material> GetCandidLedgerMaterials() {
			var materials = DbContextManager.Default.MaterialLookup.Ledgers.Where(x => x.Length >= (IsTargetSmall ? "0" : "1.5m") && x.Length <= (IsTargetSmall ? "1.5m" : "3.5m")).OrderByDescending(x => x.Length);
			if (IsTargetSmall) {
				materials = materials.OrderBy(x => x.Length);
			}
			return materials;
		}
		/// <summary>
		/// Same range and ordering rule as GetCandidLedgerMaterials, drawn from tubes and ledgers
		/// together.
		/// </summary>
		private IEnumerable<Material> GetCandidTubeMaterials() {
			var materials = DbContextManager.Default.MaterialLookup.TubesAndLedgers.Where(x => x.Length >= (IsTargetSmall ? "0" : "1.5m") && x.Length <= (IsTargetSmall ? "1.5m" : "3.5m")).OrderByDescending(x => x.Length);
			if (IsTargetSmall) {
				materials = materials.OrderBy(x => x.Length);
			}
			return materials;
		}
	}
}
