/*
 * Holds the stair-tower settings for the designer and chooses a stair material set that fits them.
 * Each property reads and writes one named value through the base class's GetValue and SetValue;
 * the five HorizontalOptions children use SetChildValue instead. MapFromEntity and MapToEntity
 * copy these values to and from a StairOptionsData record, and InheritFrom fills unset values from
 * another StairOptions. The calculated properties build on the stored ones: bay sizes come from
 * the child options, rest-deck sizes fall back from side to side, and CompactStairs both drives
 * Alignment and filters GetStairway.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;
using System.Collections.Generic;
using System.Linq;
using Materials = Ixrodor.Exchange.Core.Materials;

namespace Ixrodor.Designer.Library
{
    public class StairOptions : OptionsEntityModelBase<StairOptionsData>
    {
        public StairOptions() { }
        protected StairOptions(StairOptionsData entity) : base(entity) { }

        protected StairOptions(StairOptions other) : base(other) { }

        /// <summary>
        /// Returns null for a null entity instead of wrapping it, so callers can pass an absent
        /// record straight through.
        /// </summary>
        public static StairOptions CreateFrom(StairOptionsData entity)
        {
            return entity != null ? new StairOptions(entity) : null;
        }

        /// <summary>
        /// Null in gives null out; otherwise the copy constructor hands the source to the base
        /// class.
        /// </summary>
        public static StairOptions CreateFrom(StairOptions other)
        {
            return other != null ? new StairOptions(other) : null;
        }

        /// <summary>
        /// Hides the base property with a typed view. The cast uses "as", so a parent that is not a
        /// StairOptions reads as null here.
        /// </summary>
        public new StairOptions ParentOptions
        {
            get { return (base.ParentOptions as StairOptions); }
            set { base.ParentOptions = value; }
        }

        public int? NumLevels
        {
            get { return GetValue<int?>(true, "NumLevels"); }
            set { this.SetValue(value, "NumLevels"); }
        }
        public bool? PlankFirstLevel
        {
            get { return GetValue<bool?>(true, "PlankFirstLevel"); }
            set { this.SetValue(value, "PlankFirstLevel"); }
        }
        public bool? AddStepDownBracket
        {
            get { return GetValue<bool?>(true, "AddStepDownBracket"); }
            set { this.SetValue(value, "AddStepDownBracket"); }
        }

        public bool? UseStaircaseUnit
        {
            get { return GetValue<bool?>(true, "UseStaircaseUnit"); }
            set { this.SetValue(value, "UseStaircaseUnit"); }
        }

        public LayoutSides? LandingSides
        {
            get { return GetValue<LayoutSides?>(true, "LandingSides"); }
            set { this.SetValue(value, "LandingSides"); }
        }

        public StairwayArrangement? StairArrangement
        {
            get { return GetValue<StairwayArrangement?>(true, "StairArrangement"); }
            set { this.SetValue(value, "StairArrangement"); }
        }

        public bool? HalfBayPlanked
        {
            get { return GetValue<bool?>(true, "HalfBayPlanked"); }
            set { this.SetValue(value, "HalfBayPlanked"); }
        }

        public bool? HalfWidthStairs
        {
            get { return GetValue<bool?>(true, "HalfWidthStairs"); }
            set { this.SetValue(value, "HalfWidthStairs"); }
        }

        public HorizontalOptions StairBayRunner
        {
            get { return GetValue<HorizontalOptions>(true, "StairBayRunner"); }
            set { SetChildValue(value, "StairBayRunner"); }
        }

        public HorizontalOptions StairBayBearer
        {
            get { return GetValue<HorizontalOptions>(true, "StairBayBearer"); }
            set { SetChildValue(value, "StairBayBearer"); }
        }

        public HorizontalOptions MidRestBayOptions
        {
            get { return GetValue<HorizontalOptions>(true, "MidRestBayOptions"); }
            set { SetChildValue(value, "MidRestBayOptions"); }
        }

        public HorizontalOptions LeftRestBayOptions
        {
            get { return GetValue<HorizontalOptions>(true, "LeftRestBayOptions"); }
            set { SetChildValue(value, "LeftRestBayOptions"); }
        }

        public HorizontalOptions RightRestBayOptions
        {
            get { return GetValue<HorizontalOptions>(true, "RightRestBayOptions"); }
            set { SetChildValue(value, "RightRestBayOptions"); }
        }

        public FxValue? StartElevation
        {
            get { return GetValue<FxValue?>(true, "StartElevation"); }
            set {this.SetValue(value, "StartElevation");}
        }

        public FxValue? LeftRestDeck
        {
            get { return GetValue<FxValue?>(true, "LeftRestDeck"); }
            set {this.SetValue(value, "LeftRestDeck");}
        }
        /// <summary>
        /// When no right deck value is found, the getter falls back to LeftRestDeck. Reading this
        /// property therefore cannot tell an unset right deck from one equal to the left deck.
        /// </summary>
        public FxValue? RightRestDeck
        {
            get { return GetValue<FxValue?>(true, "RightRestDeck") ?? LeftRestDeck; }
            set {this.SetValue(value, "RightRestDeck");}
        }

        public FxValue? StairHeight
        {
            get { return GetValue<FxValue?>(true, "StairHeight"); }
            set {this.SetValue(value, "StairHeight");}
        }

        public FxValue? StairWidth
        {
            get { return GetValue<FxValue?>(true, "StairWidth"); }
            set {this.SetValue(value, "StairWidth");}
        }
        public int? NumStairGuardrails
        {
            get { return GetValue<int?>(true, "NumStairGuardrails"); }
            set {this.SetValue(value, "NumStairGuardrails");}
        }

        public StairLandingType? RightLandingType
        {
            get { return GetValue<StairLandingType?>(true, "RightLandingType"); }
            set {this.SetValue(value, "RightLandingType");}
        }
        public StairLandingType? LeftLandingType
        {
            get { return GetValue<StairLandingType?>(true, "LeftLandingType"); }
            set {this.SetValue(value, "LeftLandingType");}
        }
        public StairTowerType? StairTowerType
        {
            get { return GetValue<StairTowerType?>(true, "StairTowerType"); }
            set {this.SetValue(value, "StairTowerType");}
        }
        public LayoutPosition? BuiltInRestDeck
        {
            get { return GetValue<LayoutPosition?>(true, "BuiltInRestDeck"); }
            set {this.SetValue(value, "BuiltInRestDeck");}
        }
        public LayoutPosition? InBayRestDeck
        {
            get { return GetValue<LayoutPosition?>(true, "InBayRestDeck"); }
            set {this.SetValue(value, "InBayRestDeck");}
        }

        public Materials.StairSupportType? StairSupportType
        {
            get { return this.GetValue<Materials.StairSupportType?>(true, nameof(StairSupportType)); }
            set { this.SetValue(value, nameof(StairSupportType)); }
        }

        public HeadDirection? StairDirection
        {
            get { return GetValue<HeadDirection?>(true, "StairDirection"); }
            set {this.SetValue(value, "StairDirection");}
        }

        /// <summary>
        /// Only compact stairs report their stored alignment. Any other stair reports Centered,
        /// whatever was stored, so this getter never returns null for non-compact stairs.
        /// </summary>
        public HorizontalAlignment? Alignment
        {
            get { return CompactStairs ? GetValue<HorizontalAlignment?>(true, "Alignment") : HorizontalAlignment.Centered; }
            set { this.SetValue(value, "Alignment"); }
        }

        public StairHandrailType? OuterHandrailType
        {
            get { return this.GetValue<StairHandrailType?>(true, nameof(OuterHandrailType)); }
            set { this.SetValue(value, nameof(OuterHandrailType)); }
        }

        public StairHandrailType? InnerHandrailType
        {
            get { return this.GetValue<StairHandrailType?>(true, nameof(InnerHandrailType)); }
            set { this.SetValue(value, nameof(InnerHandrailType)); }
        }

        public Dictionary<StairComponent, MaterialInfo> StairMaterialInfo
        {
            get { return this.GetValue<Dictionary<StairComponent, MaterialInfo>>(true, nameof(StairMaterialInfo)); }
            set { this.SetValue(value, nameof(StairMaterialInfo)); }
        }

        /// <summary>
        /// Copies every field of the record onto the matching property, and only then calls the
        /// base mapping. landingType1 maps to the left landing and landingType2 to the right. The
        /// left, right and mid rest-bay fields map to the three rest-bay options.
        /// </summary>
        public override void MapFromEntity(StairOptionsData entity)
        {
            NumLevels = entity.numLevels;
            PlankFirstLevel = entity.plankFirstLevel;
            AddStepDownBracket = entity.stepDownBracket;
            UseStaircaseUnit = entity.useStairUnit;
            StairArrangement = entity.stairArrangement;
            HalfBayPlanked = entity.halfPlanked;
            LandingSides = entity.landingSides;
            LeftLandingType = entity.landingType1;
            RightLandingType = entity.landingType2;
            LeftRestDeck = entity.leftRestDeck;
            RightRestDeck = entity.rightRestDeck;
            StartElevation = entity.startElevation;
            StairHeight = entity.stairHeight;
            StairWidth = entity.stairWidth;
            NumStairGuardrails = entity.stairGuardrails;
            StairTowerType = entity.stairTowerType;
            OuterHandrailType = entity.outerHandrailType;
            InnerHandrailType = entity.innerHandrailType;
            StairSupportType = entity.stairSupportType;
            HalfWidthStairs = entity.halfWidthStairs;
            BuiltInRestDeck = entity.builtInRestDeck;
            InBayRestDeck = entity.inBayRestDeck;
            StairDirection = entity.stairDirection;
            Alignment = entity.alignment;

            // Each child record is wrapped as a new HorizontalOptions and stored through
            // SetChildValue rather than SetValue.
            LeftRestBayOptions = HorizontalOptions.CreateFrom(entity.leftRestBayBearer);
            RightRestBayOptions = HorizontalOptions.CreateFrom(entity.rightRestBayBearer);
            MidRestBayOptions = HorizontalOptions.CreateFrom(entity.midRestBayRunner);
            StairBayRunner = HorizontalOptions.CreateFrom(entity.stairBayRunner);
            StairBayBearer = HorizontalOptions.CreateFrom(entity.stairBayBearer);

            // An empty or missing material map leaves StairMaterialInfo as it was. A non-empty one
            // is copied into a new dictionary, so later edits to this object's map do not touch
            // the record's map. The copy is shallow, so the MaterialInfo values are shared.
            if (!entity.stairMaterialIds.IsNullOrEmpty())
            {
                StairMaterialInfo = new Dictionary<StairComponent, MaterialInfo>(entity.stairMaterialIds);
            }
            
            base.MapFromEntity(entity);
        }

        /// <summary>
        /// Runs the base mapping first, then writes each property back into Entity. For example,
        /// RightLandingType goes to landingType2. Child options are turned back into records with
        /// MapAndGetEntity, and an absent child stays null through the ?. operator.
        /// </summary>
        public override void MapToEntity()
        {
            base.MapToEntity();
            Entity.numLevels = GetProperty(() => NumLevels);
            Entity.plankFirstLevel = GetProperty(() => PlankFirstLevel);
            Entity.stepDownBracket = GetProperty(() => AddStepDownBracket);
            Entity.useStairUnit = GetProperty(() => UseStaircaseUnit);
            Entity.stairArrangement = GetProperty(()=> StairArrangement);
            Entity.halfPlanked = GetProperty(() => HalfBayPlanked);
            Entity.landingSides = GetProperty(()=>LandingSides);
            Entity.landingType2 = GetProperty(()=>RightLandingType);
            Entity.landingType1 = GetProperty(()=>LeftLandingType);
            Entity.leftRestDeck = GetProperty(()=>LeftRestDeck);
            Entity.rightRestDeck = GetProperty(()=>RightRestDeck);
            Entity.startElevation = GetProperty(()=>StartElevation);
            Entity.stairHeight = GetProperty(()=>StairHeight);
            Entity.stairWidth = GetProperty(()=>StairWidth);
            Entity.stairGuardrails = GetProperty(()=>NumStairGuardrails);
            Entity.stairTowerType = GetProperty(()=>StairTowerType);
            Entity.outerHandrailType = GetProperty(()=>OuterHandrailType);
            Entity.innerHandrailType = GetProperty(()=>InnerHandrailType);
            Entity.stairSupportType = GetProperty(()=>StairSupportType);
            Entity.halfWidthStairs = GetProperty(() => HalfWidthStairs);
            Entity.builtInRestDeck = GetProperty(() => BuiltInRestDeck);
            Entity.inBayRestDeck = GetProperty(() => InBayRestDeck);
            Entity.stairDirection = GetProperty(() => StairDirection);
            Entity.alignment = GetProperty(() => Alignment);
            Entity.leftRestBayBearer = GetProperty(()=>LeftRestBayOptions)?.MapAndGetEntity();
            Entity.rightRestBayBearer = GetProperty(()=>RightRestBayOptions)?.MapAndGetEntity();
            Entity.midRestBayRunner = GetProperty(()=>MidRestBayOptions)?.MapAndGetEntity();
            Entity.stairBayRunner = GetProperty(()=>StairBayRunner)?.MapAndGetEntity();
            Entity.stairBayBearer = GetProperty(()=>StairBayBearer)?.MapAndGetEntity();
            // An empty material map is written as null rather than as an empty dictionary. A
            // non-empty one is copied, so the record and this object do not share one dictionary.
            if (StairMaterialInfo.IsNullOrEmpty())
            {
                Entity.stairMaterialIds = null;
            }
            else
            {
                Entity.stairMaterialIds = new Dictionary<StairComponent, MaterialInfo>(StairMaterialInfo);
            }
        }

        /// <summary>
        /// Fills gaps only: a value this object already has is kept, and a null value takes the
        /// other object's value. A null source leaves everything unchanged. StartElevation is not
        /// among the scalars copied here.
        /// </summary>
        public void InheritFrom(StairOptions other)
        {
            if (other == null)
            {
                return;
            }

            NumLevels = NumLevels ?? other.NumLevels;
            PlankFirstLevel = PlankFirstLevel ?? other.PlankFirstLevel;
            AddStepDownBracket = AddStepDownBracket ?? other.AddStepDownBracket;
            UseStaircaseUnit = UseStaircaseUnit ?? other.UseStaircaseUnit;
            StairArrangement = StairArrangement ?? other.StairArrangement;
            HalfBayPlanked = HalfBayPlanked ?? other.HalfBayPlanked;
            LandingSides = LandingSides ?? other.LandingSides;
            LeftLandingType = LeftLandingType ?? other.LeftLandingType;
            RightLandingType = RightLandingType ?? other.RightLandingType;
            // RightRestDeck's getter falls back to LeftRestDeck. So if this object has a left deck
            // but no right deck, the left value is stored as an explicit right value here, before
            // the other object is consulted.
            RightRestDeck = RightRestDeck ?? other.RightRestDeck;
            LeftRestDeck = LeftRestDeck ?? other.LeftRestDeck;
            StairHeight = StairHeight ?? other.StairHeight;
            StairWidth = StairWidth ?? other.StairWidth;
            NumStairGuardrails = NumStairGuardrails ?? other.NumStairGuardrails;
            StairTowerType = StairTowerType ?? other.StairTowerType;
            OuterHandrailType = OuterHandrailType ?? other.OuterHandrailType;
            InnerHandrailType = InnerHandrailType ?? other.InnerHandrailType;
            StairSupportType = StairSupportType ?? other.StairSupportType;
            HalfWidthStairs = HalfWidthStairs ?? other.HalfWidthStairs;
            BuiltInRestDeck = BuiltInRestDeck ?? other.BuiltInRestDeck;
            InBayRestDeck = InBayRestDeck ?? other.InBayRestDeck;
            StairDirection = StairDirection ?? other.StairDirection;
            // For non-compact stairs the Alignment getter already returns Centered, so this line
            // stores Centered and the other object's alignment is not used.
            Alignment = Alignment ?? other.Alignment;
            // A child is created on this object only when the other object has one. Otherwise this
            // object's child stays as it is, even if it is null. Each child then inherits field by
            // field through its own InheritFrom.
            if (other.LeftRestBayOptions != null)
            {
                GetLeftRestBayOptions().InheritFrom(other.LeftRestBayOptions);
            }
            if (other.RightRestBayOptions != null)
            {
                GetRightRestBayOptions().InheritFrom(other.RightRestBayOptions);
            }
            if (other.MidRestBayOptions != null)
            {
                GetMidBayOptions().InheritFrom(other.MidRestBayOptions);
            }
            if (other.StairBayRunner != null)
            {
                GetStairBayRunner().InheritFrom(other.StairBayRunner);
            }
            if (other.StairBayBearer != null)
            {
                GetStairBayBearer().InheritFrom(other.StairBayBearer);
            }

            // When this object has no material map, it takes a copy of the other one. Otherwise
            // the maps are merged: keys this object already has keep their own MaterialInfo, and
            // only missing components are added.
            if (!other.StairMaterialInfo.IsNullOrEmpty())
            {
                if (StairMaterialInfo == null)
                {
                    StairMaterialInfo = new Dictionary<StairComponent, MaterialInfo>(other.StairMaterialInfo);
                }
                else
                {
                    foreach (var keyValuePair in other.StairMaterialInfo)
                    {
                        if (!StairMaterialInfo.ContainsKey(keyValuePair.Key))
                            StairMaterialInfo[keyValuePair.Key] = keyValuePair.Value;
                    }
                }
            }
        }
       

        #region calculated properties

        /// <summary>
        /// Stair bay length is the runner's bay size. Setting it creates the runner first through
        /// GetStairBayRunner, so the set never fails on a missing child.
        /// </summary>
        public FxValue? StairBayLength
        {
            get { return StairBayRunner?.BaySize; }
            set { GetStairBayRunner().BaySize = value; }
        }

        /// <summary>
        /// Stair bay width is the bearer's bay size. This is the width that CompactStairs halves
        /// and that GetStairway matches against each set's StairBayWidth.
        /// </summary>
        public FxValue? StairBayWidth
        {
            get { return StairBayBearer?.BaySize; }
            set { GetStairBayBearer().BaySize = value; }
        }

        /// <summary>
        /// An explicit LeftRestDeck wins over the left rest bay's size. The setter writes only the
        /// explicit value.
        /// </summary>
        public FxValue? LeftRestDeckSize {
            get { return LeftRestDeck ?? LeftRestBayOptions?.BaySize; }
            set { LeftRestDeck = value; }
        }

        /// <summary>
        /// Checks the right deck, then (through RightRestDeck's getter) the left deck, then the
        /// right rest bay's size, and finally LeftRestDeckSize. For example, with RightRestDeck
        /// unset, LeftRestDeck 900 and a right bay size of 1200, this returns 900.
        /// </summary>
        public FxValue? RightRestDeckSize
        {
            get { return RightRestDeck ?? RightRestBayOptions?.BaySize ?? LeftRestDeckSize; }
            set { RightRestDeck = value; }
        }

        public FxValue? MidRestBaySize
        {
            get { return MidRestBayOptions?.BaySize; }
            set { GetMidBayOptions().BaySize = value; }
        }

        /// <summary>
        /// Combines the in-bay and built-in rest-deck positions with AddFlag. A missing value adds
        /// the enum's default value.
        /// </summary>
        public LayoutPosition InsideRestDecks
        {
            get
            {
                return InBayRestDeck.GetValueOrDefault().AddFlag(BuiltInRestDeck.GetValueOrDefault());
            }
        }

        /// <summary>
        /// Returns the first material found in this order: Stairway, Shortcut, ConvertedWalkway,
        /// ZigZagWalkway. It is null when none of these components has an entry.
        /// </summary>
        public MaterialInfo StairwayInfo
        {
            get
            {
                //look for stairway material
                return StairMaterialInfo.GetValueOrDefault(StairComponent.Stairway, null) ??
                       //look for shortcut material
                       StairMaterialInfo.GetValueOrDefault(StairComponent.Shortcut, null) ??
                       //look for converted material
                       StairMaterialInfo.GetValueOrDefault(StairComponent.ConvertedWalkway, null) ??
                       //look for zig-zag walkway material
                       StairMaterialInfo.GetValueOrDefault(StairComponent.ZigZagWalkway, null);
            }
        }

        /// <summary>
        /// True when the tower type's name matches "Compact" under HasString, or when StairWidth
        /// matches half the stair bay width under IsEq with 25. For example, a bay width of 1400
        /// gives 700 to compare with StairWidth. A null tower type gives an empty string from
        /// ToString, so only the width test can make it true.
        /// </summary>
        public bool CompactStairs
        {
            get
            {
                return StairTowerType.ToString().HasString("Compact") ||
                       StairWidth.IsEq((StairBayWidth.Result() / 2), 25);
            }
        }

        /// <summary>
        /// True for a Stacked arrangement, or for a tower type whose name matches "Stacked" under
        /// HasString.
        /// </summary>
        public bool StackedStairs
        {
            get
            {
                return StairArrangement == StairwayArrangement.Stacked ||
                       StairTowerType.ToString().HasString("Stacked");
            }
        }

        /// <summary>
        /// Returns the stored left rest-bay options. If none are stored, it creates an empty set,
        /// stores it and returns it. The four getters below follow the same get-or-create pattern
        /// for their own child.
        /// </summary>
        public HorizontalOptions GetLeftRestBayOptions()
        {
            return GetProperty(() => LeftRestBayOptions) ?? (LeftRestBayOptions = new HorizontalOptions());
        }

        public HorizontalOptions GetRightRestBayOptions()
        {
            return GetProperty(() => RightRestBayOptions) ?? (RightRestBayOptions = new HorizontalOptions());
        }

        public HorizontalOptions GetMidBayOptions()
        {
            return GetProperty(() => MidRestBayOptions) ?? (MidRestBayOptions = new HorizontalOptions());
        }

        public HorizontalOptions GetStairBayRunner()
        {
            return GetProperty(() => StairBayRunner) ?? (StairBayRunner = new HorizontalOptions());
        }
        public HorizontalOptions GetStairBayBearer()
        {
            return GetProperty(() => StairBayBearer) ?? (StairBayBearer = new HorizontalOptions());
        }

        /// <summary>
        /// returns best option for stairs
        /// </summary>
        /// <param name="stairLength">defaults to stairBayLength</param>
        /// <param name="stairWidth">defaults to stairWidth</param>
        /// <param name="stairHeight">defaults to StairHeight, then SettingsManager.LevelHeight</param>
        public StairMaterialSet GetStairway(IEnumerable<StairMaterialSet> materialSets, FxValue? stairLength = null, FxValue? stairWidth = null, FxValue? stairHeight = null)
        {
            // The result stays null unless one of the matching passes below finds a set.
            StairMaterialSet retVal = null;

            //exit if there's not enough stairs
            if (materialSets.IsNullOrEmpty())
            {
                return null;
            }

            //setup dims
            stairLength = stairLength ?? StairBayLength;
            // Each size argument left null is filled from this object's own settings. Height falls
            // back further to SettingsManager.LevelHeight, so the size values can differ from one
            // call to the next.
            stairWidth = stairWidth ?? StairWidth;
            stairHeight = stairHeight ?? StairHeight ?? SettingsManager.LevelHeight;

            //did user pick a stairway?
            if (StairwayInfo != null)
            {
                //strongest: match on id and size
                if (StairwayInfo.Id != null)
                {
                    // The material's Id is compared with each set's ID as a string. The candidates
                    // are then tried from the strictest match to the loosest: height, width and
                    // length; then height and width; then height alone.
                    var stairs = materialSets.Where(x => x.ID == StairwayInfo.Id.ToString());

                    retVal = stairs.FirstOrDefault(x =>
                                 x.StairHeight.IsEq(stairHeight) && x.StairWidth.IsEq(stairWidth) &&
                                 x.StairLength.IsEq(stairLength)) ??
                             stairs.FirstOrDefault(x =>
                                 x.StairHeight.IsEq(stairHeight) && x.StairWidth.IsEq(stairWidth)) ??
                             stairs.FirstOrDefault(x => x.StairHeight.IsEq(stairHeight));

                    // When the chosen stairway has no match at any of the three levels, the search
                    // goes on to the size-only pass below instead of returning.
                    if (retVal != null)
                    {
                        return retVal;
                    }
                }
                //still strong: match on part number and size
                else
                {
                    // A set qualifies when any item, across all of its Items entries, has an Id
                    // equal to the chosen Id or a PartNumber that IsEqual matches with PartNo. The
                    // same three-level order by size then applies.
                    var stairs = materialSets.Where(x =>
                       x.Items.SelectMany(y => y.Value).Any(z => z.Id == StairwayInfo.Id || z.PartNumber.IsEqual(StairwayInfo.PartNo, true, true)));

                    retVal = stairs.FirstOrDefault(x =>
                                 x.StairHeight.IsEq(stairHeight) && x.StairWidth.IsEq(stairWidth) &&
                                 x.StairLength.IsEq(stairLength)) ??

                             stairs.FirstOrDefault(x =>
                                 x.StairHeight.IsEq(stairHeight) && x.StairWidth.IsEq(stairWidth)) ??

                             stairs.FirstOrDefault(x => x.StairHeight.IsEq(stairHeight));

                    if (retVal != null)
                    {
                        return retVal;
                    }
                }
            }

            //fall back on best match, don't check id
            if (stairLength != null && stairWidth != null)
            {
                //filter by compact stairs first
                var stairs =
                    materialSets.Where(x => x.IsCompactStair == CompactStairs).Where(
                        x => StairBayLength.IsEq(x.StairLength, 10) && StairBayWidth.IsEq(x.StairBayWidth, 10));

                //if this is more than a single level => try to find a good match for height of stairs
                retVal = stairHeight.IsNullOrEmptyOrZero()
                    ? stairs.FirstOrDefault()
                    : stairs.FirstOrDefault(x => x.StairHeight.IsEq(stairHeight, 10));
            }

            return retVal;
        }

        #endregion
    }
}
