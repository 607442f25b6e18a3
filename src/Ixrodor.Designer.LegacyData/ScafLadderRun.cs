/*
 * Models a ladder run inside a scaffold bay, reading its settings from a serialized options object
 * with nullable legacy fields, the owner bay and global settings as fallbacks. The Options getter
 * loads the options lazily, moves legacy fields into them once through TransferLegacyData, and
 * writes them back. Most getters try Options first, then the matching legacy field, then the owner
 * bay's ladder run options, then a fixed or settings default. Most setters write only to Options,
 * so reading a value after setting it returns the options value rather than any fallback.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.LegacyData {

	[DataContract]
	public class ScafLadderRun : ScafElement, IEntityWithOptions<LadderRunOptions>, IEntityWithOptions {

		/// <summary>
		/// Not moved into Options by TransferLegacyData; LadderRunAddOn reads and writes this field
		/// directly.
		/// </summary>
		[DataMember] public int? dbLadderRunAddOn;
		/// <summary>
		/// Cached options; null means not yet loaded, and the Options getter fills it on first
		/// access.
		/// </summary>
		protected LadderRunOptions _Options;

		#region Constructors

		public ScafLadderRun() {
			// New runs start with a legacy alignment value of 1, which BaySideAlignment uses when
			// Options supplies none.
			dbBaySideAlignment = 1;
		}

		public ScafLadderRun(ScafLadderRun other) : base(other) {
			// Clears the cache so the copy loads its own options object on first access instead of
			// sharing the other run's instance.
			_Options = null;

			dbStartLevel = other.dbStartLevel;
			dbTopLevel = other.dbTopLevel;
			dbIsInternal = other.dbIsInternal;
			dbLadderRunAddOn = other.dbLadderRunAddOn;
			dbInclineAngle = other.dbInclineAngle;
			dbLadderDirection = other.dbLadderDirection;
			dbLadderMaterial = other.dbLadderMaterial;
			dbSideBracketSize = other.dbSideBracketSize;
			dbBaySideAlignment = other.dbBaySideAlignment;
		}
		#endregion

		[DataMember] public int? dbStartLevel { get; set; }

		[DataMember] public int? dbTopLevel { get; set; }

		[DataMember] public bool? dbIsInternal { get; set; }

		[DataMember] public double? dbInclineAngle { get; set; }

		[DataMember] public int? dbBaySideAlignment { get; set; }

		[DataMember] public int? dbLadderDirection { get; set; }

		[DataMember] public int? dbLadderMaterial { get; set; }

		[DataMember] public double? dbSideBracketSize { get; set; }

		[DataMember] public int? dbLadderOpeningType { get; set; }

		public ScafBay OwnerBay { get => ParentElement as ScafBay; set => ParentElement = value; }

		public ScafBayLevel StartBayLevel {
			get {
				// Matches on the level's Index, not its position; returns null without an owner
				// bay or a matching level.
				return OwnerBay?.BayLevels.FirstOrDefault(x => x.Index == StartLevel);
			}
		}

		public ScafBayLevel TopBayLevel {
			get {
				// Falls back to the bay's top level when no level has the index TopLevel.
				return OwnerBay?.BayLevels.FirstOrDefault(x => x.Index == TopLevel) ?? OwnerBay?.TopLevel;
			}
		}

		#region Options

		public LadderRunOptions Options {
			get {
				if(_Options == null) {
					_Options = this.GetOptions<LadderRunOptions>();
					if(_Options != null) {
						// Migrates when serialized options exist but lack the ClassType marker
						// (legacy format), or when nothing is serialized and this is a subclass
						// instance.
						if((!dbScafOptions.IsNullOrEmpty() && !dbScafOptions.HasString("ClassType", true, true)) || (dbScafOptions.IsNullOrEmpty() && GetType().Name != nameof(ScafLadderRun))) {
							TransferLegacyData();
						}
						// With nothing serialized yet, the loaded defaults are written at once so
						// later loads find them.
						if(dbScafOptions.IsNullOrEmpty()) {
							SaveOptions(_Options);
						}
					}
				}
				return _Options;
			}
			set {
				_Options = value;
				if(_Options != null) {
					SaveOptions(_Options);
				} else {
					// Assigning null also clears the serialized options text.
					dbScafOptions = null;
				}
			}
		}

		public void SaveOptions(LadderRunOptions options) {
			this.SaveOptions<LadderRunOptions>(options);
		}

		public void SaveOptions() {
			SaveOptions(_Options);
		}
		#endregion
		/// <summary>
		/// The empty fallback list is new on each read, so items added to it are not stored.
		/// </summary>
		public override List<eScafUnitType> ExcludedScafUnits { get => Options?.ExcludedScafUnits ?? new List<eScafUnitType>(); set => Options.ExcludedScafUnits = value; }
		public override TransformOptions Transform {
			get {
				// Check for the legacy format
				if(!dbPosition.IsNullOrEmpty()) {
					// The getter has a side effect: legacy position JSON is moved into
					// Options.Transform once, and dbPosition is cleared so it is not applied
					// again.
					var transform = dbPosition.JsonDeserialize<TransformOptions>();
					if(transform != null) {
						Options.Transform = transform;
					}
					dbPosition = null;
				}
				return Options.Transform;
			}
			set {
				Options.Transform = value;
			}
		}
		/// <summary>
		/// The ladder node spacing is the node spacing of the owner bay.
		/// </summary>
		public override double NodeSpacing { get => OwnerBay?.NodeSpacing ?? Model?.NodeSpacing ?? base.NodeSpacing; set { } }
		public double VerticalAngle {
			get {
				// The legacy angle is measured from the other axis and is converted as π/2 minus
				// it; for example, a legacy 0.2 gives about 1.371. The settings default is in
				// degrees, so 90 becomes π/2.
				return Options?.InclineAngle
					?? (dbInclineAngle is double inc ? ((Math.PI / 2) - inc)
					: OwnerBay?.Options?.LadderRunOptions?.InclineAngle
					?? (Settings.Default.LadderVerticalAngleDeg * Math.PI) / 180);
			}
			set {
				Options.InclineAngle = value;
			}
		}

		public eUsedSide BaySideAlignment {
			get {
				var align = Options?.BaySideAlignment
					?? (eUsedSide?)dbBaySideAlignment
					?? OwnerBay?.Options?.LadderRunOptions?.BaySideAlignment
					?? eUsedSide.Start;

				// Middle alignment is replaced by Start for inclined runs outside the bay.
				if(align == eUsedSide.Middle && IsInclined && !IsInternal) {
					return eUsedSide.Start;
				}
				return align;
			}
			set {
				Options.BaySideAlignment = value;
			}
		}

		public eDirection LadderDirection {
			get {
				return Options?.LadderOrientation
					?? (eDirection?)dbLadderDirection
					?? OwnerBay?.Options?.LadderRunOptions?.LadderOrientation ?? default(eDirection);
			}
			set {
				Options.LadderOrientation = value;
			}
		}

		public eLadderRunAddOn LadderRunAddOn {
			get {
				// Unlike the other properties, this one does not consult Options.
				return (eLadderRunAddOn?)dbLadderRunAddOn ?? OwnerBay?.LadderRunAddOn ?? eLadderRunAddOn.None;
			}
			set {
				dbLadderRunAddOn = (int)value;
			}
		}

		public eLadderMaterial LadderMaterial {
			get {
				return Options?.LadderMaterialType
					?? (eLadderMaterial?)dbLadderMaterial
					?? OwnerBay?.LadderMaterial
					?? (!IsInclined ? eLadderMaterial.Alum : eLadderMaterial.SingleAlum);
			}
			set {
				Options.LadderMaterialType = value;
			}
		}

		public int StartLevel {
			get {
				return Options?.StartLevel
					?? dbStartLevel
					?? 0;
			}
			set {
				Options.StartLevel = value;
			}
		}

		public int TopLevel {
			get {
				// Defaults to one level above the start; for example, StartLevel 2 gives TopLevel
				// 3 and NumLevels 1.
				return Options?.TopLevel ?? dbTopLevel ?? (StartLevel + 1);
			}
			set {
				Options.TopLevel = value;
			}
		}

		public bool IsInternal {
			get {
				return Options?.IsInside
					?? dbIsInternal
					?? OwnerBay?.Options?.LadderRunOptions?.IsInside
					?? true;
			}
			set {
				Options.IsInside = value;
			}
		}

		public bool IsInclined {
			get {
				// If a legacy angle is stored, the run is inclined when that angle is non-zero;
				// otherwise the owner bay's InclinedLadders flag decides.
				return Options.IsInclined ?? (dbInclineAngle.HasValue ? !dbInclineAngle.IsNullOrZero() : (OwnerBay?.InclinedLadders ?? false));
			}
			set {
				Options.IsInclined = value;
			}
		}

		public bool HasLadderCage {
			get {
				// Without an explicit option, a cage is added only for outside vertical runs whose
				// add-on flags include LadderCage.
				return Options.AddLadderCage ?? (LadderRunAddOn.HasFlag(eLadderRunAddOn.LadderCage) && !IsInternal && !IsInclined);
			}
			set {
				Options.AddLadderCage = value;
			}
		}

		public double AboveDeckDistance {
			get {
				return Options?.AboveDeckDist ?? OwnerBay?.Options?.LadderRunOptions?.AboveDeckDist ?? Settings.Default.LadderAboveDeckDistVertical;
			}
			set {
				Options.AboveDeckDist = value;
			}
		}

		public double GroundStartOffset {
			get {
				return Options?.GroundStartOffset ?? OwnerBay?.Options?.LadderRunOptions?.GroundStartOffset ?? Settings.Default.LadderAboveGroundOffsetVertical;
			}
			set {
				Options.GroundStartOffset = value;
			}
		}
		/// <summary>
		/// The offset distance of the ladder start off the deck.
		/// </summary>
		public double DeckStartOffset {
			get {
				// Falls back to the ground offset, not to the owner bay's deck offset.
				return Options?.DeckStartOffset ?? GroundStartOffset;
			}
			set {
				Options.DeckStartOffset = value;
			}
		}
		/// <summary>
		/// The distance of the outside access opening.
		/// </summary>
		public double OutsideLadderAccessSize {
			get {
				return Options?.DeckAccessOptions?.OutsideEntranceSize ?? OwnerBay?.OutsideLadderAccessSize ?? Settings.Default.LadderExternalAccessSize;
			}
			set {
				Options.GetDeckAccessOptions().OutsideEntranceSize = value;
			}
		}
		/// <summary>
		/// The distance below the next higher level
		/// </summary>
		public double InsideLadderAccessSize {
			get {
				// Without an owner bay, the settings default is chosen by inclination; with a bay,
				// the bay's value is used.
				return Options?.DeckAccessOptions?.InsideAccessLength
					?? (OwnerBay == null ? (IsInclined ? Settings.Default.LadderInternalAccessSizeInclined : Settings.Default.LadderInternalAccessSizeVertical) : OwnerBay.InsideLadderAccessSize);
			}
			set {
				Options.GetDeckAccessOptions().InsideAccessLength = value;
			}
		}
		/// <summary>
		/// The width of the inside access opening
		/// </summary>
		public double InsideLadderAccessWidth {
			get {
				return Options?.DeckAccessOptions?.InsideAccessWidth ?? OwnerBay?.InsideLadderAccessWidth ?? Settings.Default.LadderInternalAccessWidth;
			}
			set {
				Options.GetDeckAccessOptions().InsideAccessWidth = value;
			}
		}

		public bool AddVerticalSupportTubes {
			get {
				// Vertical support tubes default to on for vertical runs and off for inclined
				// ones.
				return Options.AddVerSupportTube ?? !IsInclined;
			}
			set {
				Options.AddVerSupportTube = value;
			}
		}

		public bool AddHorizontalSupportTubes {
			get {
				return Options.AddHorSupportTubes ?? !IsInclined;
			}
			set {
				Options.AddHorSupportTubes = value;
			}
		}

		/// <summary>
		/// When neither the transform nor the legacy field gives an alignment, it is derived from
		/// BaySideAlignment.
		/// </summary>
		public override eContentAlignment ParentAlignment { get => (Transform?.Alignment == null && dbContentAlignment == null) ? ParentSide.ConvertToContentAlignment(BaySideAlignment) : base.ParentAlignment; set => base.ParentAlignment = value; }

		// Helper properties

		public int NumLevels { get { return TopLevel - StartLevel; } }

		public bool IsHookOnLadder { get => LadderMaterial.HasFlag(eLadderMaterial.HookOn); }

		public IEnumerable<ScafBayLevel> GetLadderRunLevels() {
			// Selects by position in BayLevels, unlike StartBayLevel, which matches Index; for
			// example, StartLevel 1 and TopLevel 3 skip one level and take two.
			return OwnerBay.BayLevels.Skip(StartLevel).Take(TopLevel - StartLevel);
		}

		public double GetRelativeAngle() {
			// Just supports vertical orientation!!!
			if(LadderDirection != eDirection.Perpendicular) {
				return 0;
			}
			return ((BaySideAlignment == eUsedSide.End ? -1 : 1) * Math.PI) / 2;
		}

		#region Legacy Data transfer

		/// <summary>
		/// Copies the shared legacy data through the generic helper, then overrides each non-null
		/// ladder field. Bay alignment is copied only when the transform has no EndSide. Any
		/// exception is caught and ignored.
		/// </summary>
		private void TransferLegacyData() {
			try {
				this.TransferLegacyData<LadderRunOptions>(_Options);

				if(dbStartLevel != null) {
					_Options.StartLevel = dbStartLevel;
				}
				if(dbTopLevel != null) {
					_Options.TopLevel = dbTopLevel;
				}
				if(dbIsInternal != null) {
					_Options.IsInside = dbIsInternal;
				}
				if(dbInclineAngle != null) {
					_Options.InclineAngle = (Math.PI / 2) - dbInclineAngle;
				}
				if(dbBaySideAlignment != null) {
					if(_Options.Transform.EndSide == null) {
						_Options.BaySideAlignment = (eUsedSide)dbBaySideAlignment;
					}
				}
				if(dbLadderDirection != null) {
					_Options.LadderOrientation = (eDirection)dbLadderDirection;
				}
				if(dbLadderMaterial != null) {
					_Options.LadderMaterialType = (eLadderMaterial)dbLadderMaterial;
				}
				// The ClassType stamp makes the Options getter skip migration on later loads.
				_Options.RemoveEmptyOptions();
				_Options.ClassType = nameof(ScafLadderRun);
				SaveOptions();
				// Legacy fields are cleared only after saving, so later reads resolve from Options
				// rather than these fields.
				dbStartLevel = null;
				dbTopLevel = null;
				dbIsInternal = null;
				dbInclineAngle = null;
				dbBaySideAlignment = null;
				dbLadderDirection = null;
				dbLadderMaterial = null;
			} catch {
			}
		}
		#endregion
	}
}
