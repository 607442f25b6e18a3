/*
 * Models a stair tower and persists its settings through data contract serialization. Most typed
 * properties read Options.StairOptions first, then the matching persisted nullable field, then a
 * default or a value derived from other properties. Most setters write only into Options through
 * GetStairOptions and leave the persisted fields unchanged. Bay queries filter MemberBays by
 * stairway or landing flags and by parent side or alignment. Derived flags and the leg count come
 * from the tower type and the stairway widths.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Exchange.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
	[DataContract]
	public class ScafStairTower : ScafStructure
	{

		/// <summary>
		/// Unset dimensions stay null, but the default constructor fills the stairway width, bay
		/// width and bay length from Settings.
		/// </summary>
		[DataMember]
		public double? StairwayBayWidth { get; set; }

		[DataMember]
		public double? StairwayWidth { get; set; }

		[DataMember]
		public double? StairwayBayLength { get; set; }

		[DataMember]
		public double? StairLevelHeight { get; set; }

		[DataMember]
		public double? LeftLandingBayWidth { get; set; }

		[DataMember]
		public double? RightLandingBayWidth { get; set; }

		[DataMember]
		public double? LandingBaysLength { get; set; }

		[DataMember]
		public bool? HalfBayPlanked { get; set; }

		/// <summary>
		/// The db-prefixed integers hold enum values as ints, and the typed properties below cast
		/// them back to their enums.
		/// </summary>
		[DataMember]
		public int? dbBuiltInRestDeck { get; set; }

		[DataMember]
		public int? dbInBayRestDeck { get; set; }

		[DataMember]
		public int? dbStairTowerType { get; set; }

		/// <summary>
		/// This is a field, not a property, and DataContractSerializer serializes both the same
		/// way.
		/// </summary>
		[DataMember]
		public int? dbStairwayArrangement;

		[DataMember]
		public int? dbLeftLandingType { get; set; }

		[DataMember]
		public int? dbRightLandingType { get; set; }

		[DataMember]
		public int? dbInHandrailType { get; set; }

		[DataMember]
		public int? dbOutHandrailType { get; set; }

		[DataMember]
		public int? dbLandingSides { get; set; }

		[DataMember]
		public bool? dbUseStairUnit { get; set; }

		[DataMember]
		public string dbStairMatID { get; set; }

		[DataMember]
		public bool? dbAddStepDownBracket { get; set; }

		[DataMember]
		public int? dbNumStairGuardrails { get; set; }

		[DataMember]
		public int? dbStairSupportType { get; set; }

		[DataMember]
		public bool? dbPlankFirstLevel { get; set; }

		[DataMember]
		public int? dbSplitGuardrailSides { get; set; }

        /// <summary>
        /// These are deferred LINQ queries, so every access filters MemberBays again and reflects
        /// bays added or removed since the last call.
        /// </summary>
        public IEnumerable<ScafBay> StairwayBays => MemberBays.Where(x => x.IsStairwayBay);

        public IEnumerable<ScafBay> LandingBays => MemberBays.Where(x => x.IsStairLandingBay);

        /// <summary>
        /// Returns null when no stairway bay has Front in its ParentSide, and callers such as
        /// NumLevels rely on that null.
        /// </summary>
        public ScafBay FirstStairwayBay => StairwayBays.FirstOrDefault(x => x.ParentSide.HasFlag(eSide.Front));

        public ScafBay SecondStairwayBay => StairwayBays.FirstOrDefault(x => x.ParentSide.HasFlag(eSide.Back));

        public IEnumerable<ScafBay> LeftLandingBays => LandingBays.Where(x => x.ParentSide.HasFlag(eSide.Left));

        public IEnumerable<ScafBay> RightLandingBays => LandingBays.Where(x => x.ParentSide.HasFlag(eSide.Right));

        /// <summary>
        /// If several bays share an alignment, only the first in MemberBays order is returned;
        /// returns null when none matches.
        /// </summary>
        public ScafBay GetMemberBay(eContentAlignment alignment)
        {
            return MemberBays.FirstOrDefault(x => x.ParentAlignment == alignment);
        }

        public ScafBay GetLandingBay(eContentAlignment alignment)
        {
            return LandingBays.FirstOrDefault(x => x.ParentAlignment == alignment);
        }

        /// <summary>
        /// The getter falls back in this order: stored options, persisted int, zero enum value. The
        /// setter dereferences Options directly, so Options must be set before any assignment.
        /// </summary>
        public eUsedSide BuiltInRestDeck
        {
            get { return Options?.StairOptions?.BuiltInRestDeck ?? (eUsedSide?)dbBuiltInRestDeck ?? default(eUsedSide); }
            set { Options.GetStairOptions().BuiltInRestDeck = value; }
        }

        public eUsedSide InBayRestDeck
        {
            get { return Options?.StairOptions?.InBayRestDeck ?? (eUsedSide?)dbInBayRestDeck ?? default(eUsedSide); }
            set { Options.GetStairOptions().InBayRestDeck = value; }
        }

        public eStairTowerType StairTowerType
        {
            get { return Options?.StairOptions?.StairTowerType ?? (eStairTowerType?)dbStairTowerType ?? default(eStairTowerType); }
            set { Options.GetStairOptions().StairTowerType = value; }
        }

        public eStairwayArrangement StairArrangement
        {
            get { return Options?.StairOptions?.StairArrangement ?? (eStairwayArrangement?)dbStairwayArrangement ?? default(eStairwayArrangement); }
            set { Options.GetStairOptions().StairArrangement = value; }
        }

        /// <summary>
        /// When neither options nor the persisted value are set, the type comes from the rest-deck
        /// flags on the Start side, and a built-in deck takes precedence over an in-bay one. For
        /// example, with BuiltInRestDeck None and InBayRestDeck Start, the result is
        /// InBayLandingDeck.
        /// </summary>
        public eStairwayLandingType LeftLandingType
        {
            get { return Options?.StairOptions?.LeftLandingType ?? (eStairwayLandingType?)dbLeftLandingType ??
                    ( BuiltInRestDeck.HasFlag(eUsedSide.Start) ? eStairwayLandingType.BuiltinLandingDeck : ( ( InBayRestDeck.HasFlag(eUsedSide.Start) ? eStairwayLandingType.InBayLandingDeck : eStairwayLandingType.StandardBay) ) ); }
            set { Options.GetStairOptions().LeftLandingType = value; }
        }

        /// <summary>
        /// Mirrors LeftLandingType but checks the End flag of the rest-deck settings.
        /// </summary>
        public eStairwayLandingType RightLandingType
        {
            get { return Options?.StairOptions?.RightLandingType ?? (eStairwayLandingType?)dbRightLandingType ??
                    (BuiltInRestDeck.HasFlag(eUsedSide.End) ? eStairwayLandingType.BuiltinLandingDeck : ((InBayRestDeck.HasFlag(eUsedSide.End) ? eStairwayLandingType.InBayLandingDeck : eStairwayLandingType.StandardBay))) ; }
            set { Options.GetStairOptions().RightLandingType = value; }
        }

        public eStairHandrailType StairInHandrailType
        {
            get { return Options?.StairOptions?.InnerHandrailType ?? (eStairHandrailType?)dbInHandrailType ?? default(eStairHandrailType); }
            set { Options.GetStairOptions().InnerHandrailType = value; }
        }

        public eStairHandrailType StairOutHandrailType
        {
            get { return Options?.StairOptions?.OuterHandrailType ?? (eStairHandrailType?)dbOutHandrailType ?? default(eStairHandrailType); }
            set { Options.GetStairOptions().OuterHandrailType = value; }
        }

        /// <summary>
        /// The fallback gives Compact4Leg towers no landing sides and every other type landings on
        /// both Left and Right.
        /// </summary>
        public eSide LandingSides
        {
            get { return Options?.StairOptions?.LandingSides ?? (eSide?)dbLandingSides ?? ( StairTowerType == eStairTowerType.Compact4Leg ? eSide.None : eSide.Left | eSide.Right); }
            set { Options.GetStairOptions().LandingSides = value; }
        }

        /// <summary>
        /// Unlike the other getters, this one does not null-check Options itself, and writes go
        /// through the base implementation.
        /// </summary>
        public override eSide BuildingSides
        {
            get { return Options.SideSettings?.BuildingSides ?? ( (eSide?)dbBuildingSides ?? default(eSide) ); }
            set { base.BuildingSides = value; }
        }

        /// <summary>
        /// The fallback picks the compact or the full-bay guardrail default according to
        /// IsCompactStairway.
        /// </summary>
        public int NumStairGuardrails
        {
            get { return Options?.StairOptions?.NumStairGuardrails ?? dbNumStairGuardrails ?? (IsCompactStairway ? Settings.Default.StairNumGuardrailsCompact : Settings.Default.StairNumGuardrialsFullBay); }
            set { Options.GetStairOptions().NumStairGuardrails = value; }
        }

        /// <summary>
        /// With Height set, the count is Height divided by nodes per level and by node spacing,
        /// then rounded: Height 12, NumLevelNodes 2 and NodeSpacing 2 give 3. Without Height, it
        /// uses the first stairway bay's level count minus one. If that bay is missing, the null
        /// passes through the subtraction and the Settings default is used. The setter writes the
        /// inverse, so assigning 3 stores Height 12.
        /// </summary>
        public int NumLevels
        {
            get { return (Height != null) ? (int)(Math.Round(Height.Value / NumLevelNodes / NodeSpacing)) : (FirstStairwayBay?.BayLevels.Count() - 1 ?? Settings.Default.StairTowerNumLevels); }
            set { Height = value * NumLevelNodes * NodeSpacing; }
        }

        public string StairwayID
        {
            get { return Options?.StairOptions?.StairMaterialID ?? dbStairMatID; }
            set { Options.GetStairOptions().StairMaterialID = value; }
        }

        /// <summary>
        /// This falls back to the persisted HalfBayPlanked property, then to true only for
        /// Compact4LegStacked towers.
        /// </summary>
        public bool HalfPlankedCompactStairs
        {
            get { return Options?.StairOptions?.HalfBayPlanked ?? HalfBayPlanked ?? StairTowerType == eStairTowerType.Compact4LegStacked; }
            set { Options.GetStairOptions().HalfBayPlanked = value; }
        }

        public bool PlankFirstLevel
        {
            get { return Options?.StairOptions?.PlankFirstLevel ?? dbPlankFirstLevel ?? false; }
            set { Options.GetStairOptions().PlankFirstLevel = value; }
        }

        /// <summary>
        /// Reads from SideOptions rather than StairOptions. The setter assigns into
        /// Options.SideOptions without a helper, so SideOptions must already exist.
        /// </summary>
        public eUsedSide SplitGuardrailSides
        {
            get { return Options?.SideOptions?.GuardrailSplitSide ?? (eUsedSide?)dbSplitGuardrailSides ?? default(eUsedSide); }
            set { Options.SideOptions.GuardrailSplitSide = value; }
        }

        /// <summary>
        /// The three zeroed fields make their getters return the zero enum value instead of
        /// continuing down the fallback chain. Landing types stay unset, so they are still derived
        /// from the rest-deck flags.
        /// </summary>
        public ScafStairTower()
        {
            dbBuiltInRestDeck = 0;
            dbInBayRestDeck = 0;
            dbStairwayArrangement = 0;
            StairwayWidth = Settings.Default.DefaultStairwayWidth;
            StairwayBayWidth = Settings.Default.DefaultStairwayBayWidth;
            StairwayBayLength = Settings.Default.DefaultStairwayBayLength;
        }

        /// <summary>
        /// Copies each persisted field declared in this class after the base copy. Derived
        /// properties then recompute from the copied values.
        /// </summary>
        public ScafStairTower(ScafStairTower other) : base(other)
        {
            StairwayBayWidth = other.StairwayBayWidth;
            StairwayWidth = other.StairwayWidth;
            StairwayBayLength = other.StairwayBayLength;
            StairLevelHeight = other.StairLevelHeight;
            LeftLandingBayWidth = other.LeftLandingBayWidth;
            RightLandingBayWidth = other.RightLandingBayWidth;
            LandingBaysLength = other.LandingBaysLength;
            HalfBayPlanked = other.HalfBayPlanked;
            dbBuiltInRestDeck = other.dbBuiltInRestDeck;
            dbInBayRestDeck = other.dbInBayRestDeck;
            dbStairTowerType = other.dbStairTowerType;
            dbStairwayArrangement = other.dbStairwayArrangement;
            dbLeftLandingType = other.dbLeftLandingType;
            dbRightLandingType = other.dbRightLandingType;
            dbInHandrailType = other.dbInHandrailType;
            dbOutHandrailType = other.dbOutHandrailType;
            dbLandingSides = other.dbLandingSides;
            dbStairMatID = other.dbStairMatID;
            dbUseStairUnit = other.dbUseStairUnit;
            dbAddStepDownBracket = other.dbAddStepDownBracket;
            dbNumStairGuardrails = other.dbNumStairGuardrails;
            dbStairSupportType = other.dbStairSupportType;
            dbSplitGuardrailSides = other.dbSplitGuardrailSides;
            dbPlankFirstLevel = other.dbPlankFirstLevel;
        }

        /// <summary>
        /// A tower counts as compact if its type name contains "Compact" or if the stairway width
        /// is exactly half the bay width. For example, a bay width of 2.0 and a stairway width of
        /// 1.0 give true. When both widths are null, both read as 0, and 0 equals 0 / 2, so the
        /// result is also true.
        /// </summary>
        public bool IsCompactStairway { get => StairTowerType.ToString().HasString("Compact") || StairwayWidth.GetValueOrDefault().Equals(StairwayBayWidth.GetValueOrDefault() / 2); }
        /// <summary>
        /// Either the arrangement is Stacked or the type name contains "Stacked", as in
        /// Compact4LegStacked.
        /// </summary>
        public bool IsStackedStairs { get => StairArrangement == eStairwayArrangement.Stacked || StairTowerType.ToString().HasString("Stacked"); }
        /// <summary>
        /// A side gets an in-bay landing when the in-bay rest deck uses it or the built-in rest
        /// deck is Both. For example, BuiltInRestDeck Both with InBayRestDeck None yields Start and
        /// End. BuiltInRestDeck Start alone adds nothing.
        /// </summary>
        public eUsedSide InBayLandingSides
        {
            get
            {
                var inBayLandingSides = eUsedSide.None;
                if (InBayRestDeck.HasFlag(eUsedSide.Start) || BuiltInRestDeck == eUsedSide.Both)
                {
                    inBayLandingSides = inBayLandingSides.AddFlag(eUsedSide.Start);
                }
                if (InBayRestDeck.HasFlag(eUsedSide.End) || BuiltInRestDeck == eUsedSide.Both)
                {
                    inBayLandingSides = inBayLandingSides.AddFlag(eUsedSide.End);
                }
                return inBayLandingSides;
            }
        }

        /// <summary>
        /// Each listed tower type maps to a fixed leg count, and any unlisted type falls through to
        /// 4.
        /// </summary>
        public int NumTowerLegs
        {
            get
            {
                switch (StairTowerType)
                {
                    case eStairTowerType.Compact4Leg:
                        return 4;
                    case eStairTowerType.Compact4LegStacked:
                        return 4;
                    case eStairTowerType.FullBay4LegStacked:
                        return 4;
                    case eStairTowerType.FullBay6Leg:
                        return 6;
                    case eStairTowerType.Compact8Leg:
                        return 8;
                    case eStairTowerType.FullBay8LegStacked:
                        return 8;
                    case eStairTowerType.FullBay10Leg:
                        return 10;
                    case eStairTowerType.FullBay12Leg:
                        return 12;
                    case eStairTowerType.FullBay14Leg:
                        return 14;
                    case eStairTowerType.FullBay16Leg:
                        return 16;
                }
                return 4;
            }
        }

        /// <summary>
        /// True for Compact8Leg, FullBay8LegStacked, FullBay10Leg and FullBay14Leg, the types that
        /// map to 8, 10 or 14 legs.
        /// </summary>
        public bool SingleLandingBay => NumTowerLegs == 8 || NumTowerLegs == 10 || NumTowerLegs == 14;

        /// <summary>
        /// Always Ledger, whatever dbStairSupportType holds.
        /// </summary>
        public eStairSupportType StairSupportType => eStairSupportType.Ledger;
    }
}
