/*
 * Scaffold entities for nodes, rectangular and round structures, and stair levels. A node keeps
 * its settings in a NodeOptions object that is loaded lazily, cached in a field and written back
 * as JSON to dbScafOptions. Reading its Transform moves any leftover dbPosition value into those
 * options. A stair level resolves most properties from the stair tower that owns its bay, then
 * from its own nullable legacy db fields, then from fixed defaults; the two handrail types check
 * the level's own field before the tower. TransferLegacyData copies each legacy field that has a
 * value into the stair options and then nulls all of those fields.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Math3D;
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Exchange.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.ComponentModel;
using static Ixrodor.Designer.LegacyData.Utils.xExtensions;


namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    /// Node entity whose settings sit in a cached NodeOptions object and whose parent element is
    /// read as a vertical.
    /// </summary>
    [DataContract]
    public class ScafNode : ScafElement, IEntityWithOptions<NodeOptions>
    {
        /// <summary>
        /// Options cache. Null means it has not been loaded yet, so the Options getter loads it on
        /// first read.
        /// </summary>
        protected NodeOptions _Options = null;
        public ScafNode() : base()
        { }

        /// <summary>
        /// Copies only base state. The field initializer leaves _Options null, so the copy loads
        /// its own options the first time Options is read.
        /// </summary>
        public ScafNode(ScafNode other) : base(other)
        {
        }

        /// <summary>
        /// The getter casts with as, so it yields null when the parent is missing or is not a
        /// ScafVertical. The setter stores the given vertical, null included, as the parent
        /// element.
        /// </summary>
        public ScafVertical OwnerVertical 
        {
            get { return this.ParentElement as ScafVertical; }
            set { this.ParentElement = value; }
        }

        public ScafBay OwnerBay 
        {
            // Null-propagates: a node without a vertical parent has no bay.
            get { return OwnerVertical?.OwnerBay; }
        }

        /// <summary>
        /// Loads the options once through GetOptions and caches them. If that returns an object
        /// while dbScafOptions is still null or empty, the object goes to SaveOptions, which keeps
        /// the stored string and the cache in step. A null result is not cached, so each later read
        /// tries to load again.
        /// </summary>
        public NodeOptions Options
        {
            get
            {
                if (_Options==null)
                {
                    _Options = this.GetOptions<NodeOptions>();
                    if (_Options!=null &&  dbScafOptions.IsNullOrEmpty())
                    {
                        SaveOptions(_Options);
                    }
                }
                return _Options;
            }
            // Assigning null clears both the cache and the stored JSON. Any other value is
            // serialized into dbScafOptions at once, so no separate save call is needed.
            set 
            {
                _Options = value;
                if (_Options != null)
                    dbScafOptions = _Options.ToJson();
                else
                    dbScafOptions = null;
            }
        }

        /// <summary>
        /// Typed wrapper that forwards to the generic SaveOptions with NodeOptions as the type
        /// argument.
        /// </summary>
        public void SaveOptions(NodeOptions options)
        {
            SaveOptions<NodeOptions>(options);
        }
        /// <summary>
        /// Passes the field rather than the property, so no lazy load happens here. If Options has
        /// not been read yet, null is passed.
        /// </summary>
        public void SaveOptions()
        {
            SaveOptions(_Options);
        }


        /// <summary>
        /// Reading has a side effect: a non-empty dbPosition is deserialized into
        /// Options.Transform, and dbPosition is then set to null even when deserialization gave
        /// null. This conversion runs at most once per stored value.
        /// </summary>
        public override TransformOptions Transform
        {
            get
            {
                if (!dbPosition.IsNullOrEmpty())
                {
                    TransformOptions legacyPos = dbPosition.JsonDeserialize<TransformOptions>();
                    if (legacyPos != null)
                    {
                        //set the value into the transform
                        this.Options.Transform = legacyPos;
                    }
                    //now clear it out
                    dbPosition = null;
                }

                // Going through the Options property loads the cache first if needed, so the
                // returned transform comes from the stored options.
                return Options.Transform;
            }
            set
            {
                Options.Transform = value;
            }
        }
    }

    /// <summary>
    /// Structure variant that adds one serialized nullable int, dbUseReturnTramsom, to what it
    /// inherits.
    /// </summary>
    [DataContract]
    public class ScafRectangular : ScafStructure
    {
        #region Properties


        /// <summary>
        /// Nullable, so an unset value stays null rather than defaulting to zero.
        /// </summary>
        [DataMember]
        public int? dbUseReturnTramsom { get; set; }

        #endregion

        #region Constructors
        public ScafRectangular()
            : base()
        {
            
        }

        #endregion
    }

    /// <summary>
    /// Structure variant that adds one serialized nullable flag, AllConnectorBays.
    /// </summary>
    [DataContract]
    public class ScafRound : ScafStructure
    {
        #region Properties

        /// <summary>
        /// Three-state flag: null is kept apart from an explicit false.
        /// </summary>
        [DataMember]
        public bool? AllConnectorBays { get; set; }

        #endregion

        #region Constructors
        public ScafRound()
            : base()
        {
        }

        #endregion
    }

    /// <summary>
    /// Stair level of a bay. When the level belongs to a stair tower, most getters defer to that
    /// tower, and the level's own db fields only act as fallbacks outside a tower.
    /// </summary>
    public class ScafStairLevel : ScafBayLevel
    {
        #region Constructors

        public ScafStairLevel()
            : base()
        { }

        /// <summary>
        /// Converts a plain bay level: only base state is copied, so every stair field stays null
        /// and the getters fall back to the tower or the defaults.
        /// </summary>
        public ScafStairLevel(ScafBayLevel other) : base(other)
        {
        
        }

        /// <summary>
        /// Copies all fifteen stair fields after the base copy, so the copy resolves the same
        /// values as the source when both sit under the same owner.
        /// </summary>
        public ScafStairLevel(ScafStairLevel other) : base(other)
        {
            dbStairwayDirection = other.dbStairwayDirection;
            dbInBayRestDeck = other.dbInBayRestDeck;
            dbBuiltInRestDeck = other.dbBuiltInRestDeck;
            dbAlumStairs = other.dbAlumStairs;
            dbStairwayWidth = other.dbStairwayWidth;
            dbIsStairLevel = other.dbIsStairLevel;
            dbHalfPlanked = other.dbHalfPlanked;
            dbStairLedgerType = other.dbStairLedgerType;
            dbStairInnerHandrailType = other.dbStairInnerHandrailType;
            dbStairOuterHandrailType = other.dbStairOuterHandrailType;
            dbStairTowerType = other.dbStairTowerType;
            dbLeftLandingType = other.dbLeftLandingType;
            dbRightLandingType = other.dbRightLandingType;
            dbStairMatID = other.dbStairMatID;
            dbNumStairGuardrails = other.dbNumStairGuardrails;
        }

        #endregion

        #region Legacy Properties

        /// <summary>
        /// Legacy stair fields. Null means not set, and each getter then moves on to its next
        /// source.
        /// </summary>
        [DataMember]
        public int? dbStairwayDirection { get; set; }

        [DataMember]
        public int? dbInBayRestDeck { get; set; }

        [DataMember]
        public int? dbBuiltInRestDeck { get; set; }

        [DataMember]
        public bool? dbAlumStairs { get; set; }

        [DataMember]
        public double? dbStairwayWidth { get; set; }

        [DataMember]
        public bool? dbHalfPlanked { get; set; }

        [DataMember]
        public int? dbStairLedgerType { get; set; }

        [DataMember]
        public int? dbStairInnerHandrailType { get; set; }

        [DataMember]
        public int? dbStairOuterHandrailType { get; set; }

        [DataMember]
        public int? dbStairTowerType { get; set; }

        [DataMember]
        public int? dbLeftLandingType { get; set; }

        [DataMember]
        public int? dbRightLandingType { get; set; }

        [DataMember]
        public string dbStairMatID { get; set; }

        [DataMember]
        public int? dbNumStairGuardrails { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Resolved through the bay's parent on each access, not cached. It is null when the level
        /// has no bay or the bay's parent is not a ScafStairTower.
        /// </summary>
        public ScafStairTower OwnerStairTower
        {
            get 
            {
                if (OwnerBay!=null)
                    return OwnerBay.ParentElement as ScafStairTower; 
                return null;
            }
        }

        /// <summary>
        /// An explicit stored direction wins. Otherwise stacked towers run Forward, and compact
        /// towers alternate by Index: index 0 gives Forward, 1 gives Backward, 2 gives Forward. In
        /// other towers only the tower's first stairway bay runs Forward and every other bay runs
        /// Backward. With no tower, the result is Forward.
        /// </summary>
        public eDiagonalDirection StairwayDirection
        {
            get
            {
                if (dbStairwayDirection.HasValue)
                    return (eDiagonalDirection)dbStairwayDirection.Value;
                if (OwnerStairTower != null)
                {
                    if (OwnerStairTower.IsStackedStairs)
                        return eDiagonalDirection.Forward;
                    if (OwnerStairTower.IsCompactStairway)
                    {
                        //if index is odd then backward
                        if ((Index%2)!=0)
                            return eDiagonalDirection.Backward;
                        return eDiagonalDirection.Forward;
                    }
                    if (OwnerBay != null)
                    { 
                        if (OwnerBay != OwnerStairTower.FirstStairwayBay)
                            return eDiagonalDirection.Backward;
                        return eDiagonalDirection.Forward;
                    }
                }
                return eDiagonalDirection.Forward;
            }

            set
            {
                dbStairwayDirection = (int)value;
            }
        }

        /// <summary>
        /// The tower's value takes precedence, so while the level sits in a tower, writing this
        /// property changes only the db field that the getter then ignores.
        /// </summary>
        public eUsedSide InBayRestDeck
        {
            get
            {
                if (OwnerStairTower != null)
                {
                    return OwnerStairTower.InBayRestDeck;
                }
                if (dbInBayRestDeck.HasValue)
                    return (eUsedSide)dbInBayRestDeck.Value;
                else
                    return eUsedSide.None;
            }

            set
            {
                dbInBayRestDeck = (int)value;
            }
        }

        /// <summary>
        /// Same precedence as InBayRestDeck: the tower's value first, then the level's own field,
        /// then None.
        /// </summary>
        public eUsedSide BuiltInRestDeck
        {
            get
            {
                if (OwnerStairTower != null)
                {
                    return OwnerStairTower.BuiltInRestDeck;
                }
                if (dbBuiltInRestDeck.HasValue)
                    return (eUsedSide)dbBuiltInRestDeck.Value;
                else
                    return eUsedSide.None;
            }

            set
            {
                dbBuiltInRestDeck = (int)value;
            }
        }

        /// <summary>
        /// A null width on the tower, or on the level, reads as 0.
        /// </summary>
        public double StairwayWidth
        {
            get
            {
                if (OwnerStairTower != null)
                {
                    return OwnerStairTower.StairwayWidth.GetValueOrDefault();
                }
                return dbStairwayWidth.GetValueOrDefault();
            }

            set
            {
                dbStairwayWidth = value;
            }
        }

        /// <summary>
        /// The tower's HalfPlankedCompactStairs takes precedence, then the level's own flag, then
        /// false.
        /// </summary>
        public bool IsHalfPlanked
        {
            get 
            {
                if (OwnerStairTower != null)
                {
                    return OwnerStairTower.HalfPlankedCompactStairs;
                }
                if (dbHalfPlanked.HasValue)
                    return dbHalfPlanked.Value;
                return false;
            }
            set { dbHalfPlanked = value; }
        }

        /// <summary>
        /// Kept in dbAlumStairs. Inside a tower the answer is the tower's IsCompactStairway.
        /// </summary>
        public bool HasCompactStairs 
        {
            get 
            {
                if (OwnerStairTower != null)
                    return OwnerStairTower.IsCompactStairway;
                if (dbAlumStairs.HasValue)
                    return dbAlumStairs.Value;
                return false;
            } 
        
            set
            {
                dbAlumStairs = value;
            }
        }

        /// <summary>
        /// Without a tower or a stored type, compact stairs give Compact4Leg and anything else
        /// gives FullBay12Leg.
        /// </summary>
        public eStairTowerType StairTowerType
        {
            get
            {
                if (OwnerStairTower != null)
                    return OwnerStairTower.StairTowerType;
                if (dbStairTowerType.HasValue)
                    return (eStairTowerType)dbStairTowerType.Value;
                if (HasCompactStairs)
                    return eStairTowerType.Compact4Leg;
                return eStairTowerType.FullBay12Leg;
            }
            set
            {
                dbStairTowerType = (int)value;
            }
        }

        /// <summary>
        /// Backed by dbStairMatID; the tower's StairwayID takes precedence.
        /// </summary>
        public string StairwayID
        {
            get
            {
                if (OwnerStairTower!=null)
                    return OwnerStairTower.StairwayID;
                return dbStairMatID;
            }
            set
            {
                dbStairMatID = value;
            }
        }

        /// <summary>
        /// Without a tower or a stored type, the start side of the rest decks decides, and a
        /// built-in deck wins over an in-bay deck. For example, BuiltInRestDeck with the Start flag
        /// gives BuiltinLandingDeck whatever InBayRestDeck holds.
        /// </summary>
        public eStairwayLandingType LeftLandingType
        {
            get
            {
                if (OwnerStairTower!=null)
                    return OwnerStairTower.LeftLandingType;
                if (dbLeftLandingType.HasValue)
                    return (eStairwayLandingType)dbLeftLandingType.GetValueOrDefault();
                if (BuiltInRestDeck.HasFlag(eUsedSide.Start))
                    return eStairwayLandingType.BuiltinLandingDeck;
                if (InBayRestDeck.HasFlag(eUsedSide.Start))
                    return eStairwayLandingType.InBayLandingDeck;
                return eStairwayLandingType.StandardBay;
            }
            set
            {
                dbLeftLandingType = (int)value;
            }
        }

        /// <summary>
        /// Mirrors LeftLandingType, but tests the End flag of the rest decks instead of Start.
        /// </summary>
        public eStairwayLandingType RightLandingType
        {
            get
            {
                if (OwnerStairTower!=null)
                    return OwnerStairTower.RightLandingType;
                if (dbRightLandingType.HasValue)
                    return (eStairwayLandingType)dbRightLandingType.GetValueOrDefault();
                if (BuiltInRestDeck.HasFlag(eUsedSide.End))
                    return eStairwayLandingType.BuiltinLandingDeck;
                if (InBayRestDeck.HasFlag(eUsedSide.End))
                    return eStairwayLandingType.InBayLandingDeck;
                return eStairwayLandingType.StandardBay;
            }
            set
            {
                dbRightLandingType = (int)value;
            }
        }

        /// <summary>
        /// Unlike most properties here, the level's own stored value comes before the tower's, so a
        /// single level can override the tower's inner handrail. Otherwise compact stairs default
        /// to StairHandrail and others to DiagonalBrace.
        /// </summary>
        public eStairHandrailType StairInHandrailType
        {
            get
            {
                if (dbStairInnerHandrailType.HasValue)
                    return (eStairHandrailType)dbStairInnerHandrailType.Value;
                if (OwnerStairTower!=null)
                    return OwnerStairTower.StairInHandrailType;
                if (HasCompactStairs)
                    return eStairHandrailType.StairHandrail;
                return eStairHandrailType.DiagonalBrace;
            }

            set
            {
                dbStairInnerHandrailType = (int)value;
            }
        }

        /// <summary>
        /// Same order as the inner handrail: own value, then tower, then a default. Here compact
        /// stairs default to StandardGuardrail.
        /// </summary>
        public eStairHandrailType StairOutHandrailType
        {
            get
            {
                if (dbStairOuterHandrailType.HasValue)
                    return (eStairHandrailType)dbStairOuterHandrailType.Value;
                if (OwnerStairTower != null)
                    return OwnerStairTower.StairOutHandrailType;
                if (HasCompactStairs)
                    return eStairHandrailType.StandardGuardrail;
                return eStairHandrailType.DiagonalBrace;
            }

            set
            {
                dbStairOuterHandrailType = (int)value;
            }
        }

        /// <summary>
        /// Setting true only acts when the type is currently None. It takes the tower's type, or
        /// else that of another stair level in the same stairway bay. If that still leaves None, it
        /// copies the inner handrail type, or else uses DiagonalBrace. Setting false stores None,
        /// which stays in force even inside a tower because the level's own value is read first.
        /// </summary>
        public bool HasStairOutHandrail
        {
            get { return StairOutHandrailType != eStairHandrailType.None; }
            set
            {
                if (value == true && StairOutHandrailType == eStairHandrailType.None)
                {
                    if (OwnerStairTower != null)
                    {
                        StairOutHandrailType = OwnerStairTower.StairOutHandrailType;
                    }
                    else
                    {
                        //see if there's another level that might have this set
                        if (OwnerBay != null && OwnerBay.IsStairwayBay)
                        {
                            // The search also covers this level, but it reads as None here and is
                            // skipped.
                            var existingLevel = OwnerBay.BayLevels.OfType<ScafStairLevel>().FirstOrDefault(x => x.HasStairOutHandrail);
                            if (existingLevel != null)
                            {
                                this.StairOutHandrailType = existingLevel.StairOutHandrailType;
                            }
                        }
                    }

                    //if still none then see if the inside one is set
                    if (StairOutHandrailType == eStairHandrailType.None)
                    {
                        // The inner getter may return a tower value or a compact default, so a
                        // defaulted type can be copied here.
                        if (HasStairInHandrail)
                        {
                            StairOutHandrailType = StairInHandrailType;
                        }
                        else
                        {
                            StairOutHandrailType = eStairHandrailType.DiagonalBrace;
                        }
                    }
                }
                else if (value == false)
                {
                    StairOutHandrailType = eStairHandrailType.None;
                }
            }
        }

        /// <summary>
        /// Mirror of HasStairOutHandrail. Its last fallback depends on the stairs: StairHandrail
        /// for compact stairs, DiagonalBrace otherwise.
        /// </summary>
        public bool HasStairInHandrail
        {
            get { return StairInHandrailType != eStairHandrailType.None; }
            set
            {
                if (value == true && StairInHandrailType == eStairHandrailType.None)
                {
                    if (OwnerStairTower != null)
                    {
                        StairInHandrailType = OwnerStairTower.StairInHandrailType;
                    }
                    else
                    {
                        //see if there's another level that might have this set
                        if (OwnerBay != null && OwnerBay.IsStairwayBay)
                        {
                            var existingLevel = OwnerBay.BayLevels.OfType<ScafStairLevel>().FirstOrDefault(x => x.HasStairInHandrail);
                            if (existingLevel != null)
                            {
                                this.StairInHandrailType = existingLevel.StairInHandrailType;
                            }
                        }
                    }

                    //if still none then see if the outside one is set
                    if (StairInHandrailType == eStairHandrailType.None)
                    {
                        // Only the other property's getter is read here, so the two setters never
                        // call each other.
                        if (HasStairOutHandrail)
                        {
                            StairInHandrailType = StairOutHandrailType;
                        }
                        else
                        {
                            if (this.HasCompactStairs)
                                StairInHandrailType = eStairHandrailType.StairHandrail;
                            else
                                StairInHandrailType = eStairHandrailType.DiagonalBrace;
                        }
                    }
                }
                else if (value == false)
                {
                    StairInHandrailType = eStairHandrailType.None;
                }
            }
        }

        /// <summary>
        /// Without a tower or a stored count, the number comes from application settings, which
        /// have separate values for compact and full-bay stairs.
        /// </summary>
        public int NumStairGuardrails
        {
            get 
            {
                if (OwnerStairTower != null)
                {
                    return OwnerStairTower.NumStairGuardrails;
                }
                if (dbNumStairGuardrails.HasValue)
                    return dbNumStairGuardrails.Value;

                if (HasCompactStairs)
                    return Settings.Default.StairNumGuardrailsCompact;
                return Settings.Default.StairNumGuardrialsFullBay;
            }
            set 
            {
                dbNumStairGuardrails = value;
            }
        }

        /// <summary>
        /// Kept in the node options rather than a legacy field, and not taken from the tower. An
        /// unset value reads as true.
        /// </summary>
        public override bool HasStairs
        {
            get => Options.HasStairs ?? true;
            set => Options.HasStairs = value;
        }

        /// <summary>
        /// Forward stairs start on the Up side, Backward stairs on the Down side. StairEndSide
        /// gives the opposite side.
        /// </summary>
        public eSide StairStartSide 
        {
            get 
            {
                if (StairwayDirection == eDiagonalDirection.Forward)
                    return eSide.Up;
                return eSide.Down;
            }
        
        }

        public eSide StairEndSide
        {
            get
            {
                if (StairwayDirection == eDiagonalDirection.Forward)
                    return eSide.Down;
                return eSide.Up;
            }
        }

        /// <summary>
        /// Forward gives Left here and StairLeftHandSide gives Right, and Backward swaps both, so
        /// the two hand sides stay opposite.
        /// </summary>
        public eSide StairRightHandSide
        {
            get
            {
                if (StairwayDirection == eDiagonalDirection.Forward)
                    return eSide.Left;
                return eSide.Right;
            }
        }

        public eSide StairLeftHandSide
        {
            get
            {
                if (StairwayDirection == eDiagonalDirection.Forward)
                    return eSide.Right;
                return eSide.Left;
            }
        }


        /// <summary>
        /// Only a tower of type Compact4Leg adds the side returned by NextSide to the start side.
        /// The tower's type is tested, not the level's own, so a level outside a tower gets just
        /// the start side.
        /// </summary>
        public eSide StairLandingEnterSides
        {
            get
            {
                eSide ret = StairStartSide;
                if (OwnerStairTower != null && OwnerStairTower.StairTowerType == eStairTowerType.Compact4Leg)
                {
                    ret = ret.AddSides(ret.NextSide());
                }
                return ret;
            }
        }

        /// <summary>
        /// Mirror of StairLandingEnterSides: for a Compact4Leg tower the end side gains the side
        /// returned by PrevSide.
        /// </summary>
        public eSide StairLandingExitSides
        {
            get
            {
                eSide ret = StairEndSide;
                if (OwnerStairTower != null && OwnerStairTower.StairTowerType == eStairTowerType.Compact4Leg)
                {
                    ret = ret.AddSides(ret.PrevSide());
                }
                return ret;
            }
        }

        /// <summary>
        /// Outside a tower the support type is Ledger.
        /// </summary>
        public eStairSupportType StairSupportType
        {
            get 
            {
                if (OwnerStairTower!=null)
                    return OwnerStairTower.StairSupportType;
                return eStairSupportType.Ledger;
            }
        }

        /// <summary>
        /// The tower's count takes precedence. Otherwise the stair tower type maps to its leg
        /// count, for example FullBay6Leg to 6 and FullBay16Leg to 16, and any type not listed maps
        /// to 4.
        /// </summary>
        public int NumTowerLegs 
        {
            get 
            {
                if (OwnerStairTower != null)
                    return OwnerStairTower.NumTowerLegs;
                switch(StairTowerType)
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
        /// Starts from the zero value of eSide. Values are compared for equality rather than tested
        /// as flags. For example, InBayRestDeck End with BuiltInRestDeck None keeps the enter sides
        /// and drops the exit sides.
        /// </summary>
        public eSide WalkSides
        {
            get
            {
                eSide ret = new eSide();
                //will be a combination of rest deck and stairway locations
                if ((InBayRestDeck != eUsedSide.Both && InBayRestDeck != eUsedSide.Start) 
                    && (BuiltInRestDeck != eUsedSide.Both && BuiltInRestDeck != eUsedSide.Start))
                {
                    ret |= StairLandingEnterSides;
                }

                if ((InBayRestDeck != eUsedSide.Both && InBayRestDeck != eUsedSide.End) 
                    && (BuiltInRestDeck != eUsedSide.Both && BuiltInRestDeck != eUsedSide.End))
                {
                    ret |= StairLandingExitSides;
                }

                return ret;
            }
        }

        /// <summary>Landing deck position is inbay where there are in bay landing decks</summary>
        public eUsedSide InBayLandingSides
        {
            // Joins the two rest decks per end. For example, an in-bay deck at Start and a
            // built-in deck at End give Start with End added through AddFlag.
            get
            {
                eUsedSide ret = eUsedSide.None;
                if (InBayRestDeck.HasFlag(eUsedSide.Start) || BuiltInRestDeck.HasFlag(eUsedSide.Start))
                {
                    ret = eUsedSide.Start;
                }
                if (InBayRestDeck.HasFlag(eUsedSide.End) || BuiltInRestDeck.HasFlag(eUsedSide.End))
                {
                    ret = ret.AddFlag(eUsedSide.End);
                }


                return ret;
            }
        }

        /// <summary>
        /// Zero when there is no landing at the start. For a 4-leg tower with a
        /// LeftLandingBayWidth, that width is used; any other case gives the fixed 480.
        /// </summary>
        public double StartLandingWidth
        {
            get
            {
                if (InBayLandingSides.HasFlag(eUsedSide.Start))
                {
                    if (OwnerStairTower != null)
                    {
                        if (OwnerStairTower.LeftLandingBayWidth.HasValue
                            && OwnerStairTower.NumTowerLegs == 4)
                        {
                            return OwnerStairTower.LeftLandingBayWidth.Value;
                        }
                    }
                    return 480;
                }
                return 0;
            }
        }

        /// <summary>
        /// Mirror of StartLandingWidth for the end side, using the tower's RightLandingBayWidth.
        /// </summary>
        public double EndLandingWidth
        {
            get
            {
                if (InBayLandingSides.HasFlag(eUsedSide.End))
                {
                    if (OwnerStairTower != null)
                    {
                        if (OwnerStairTower.RightLandingBayWidth.HasValue
                            && OwnerStairTower.NumTowerLegs == 4)
                        {
                            return OwnerStairTower.RightLandingBayWidth.Value;
                        }
                    }
                    return 480;
                }
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// Runs the base transfer first, then moves each legacy stair field that has a value into
        /// the stair options. Each Options read loads the node options if they are not cached yet.
        /// </summary>
        protected override void TransferLegacyData()
        {
            base.TransferLegacyData();
            if (dbStairwayDirection.HasValue)
            {
                // Stored integers are cast straight to their enum types here, without range
                // checks, so an undefined number passes through unchanged.
                Options.GetStairOptions().StairwayDirection = (eDiagonalDirection)dbStairwayDirection.Value;
            }

            if (dbInBayRestDeck.HasValue)
            {
                Options.GetStairOptions().InBayRestDeck = (eUsedSide)dbInBayRestDeck.Value;
            }
            if (dbBuiltInRestDeck.HasValue)
            {
                Options.GetStairOptions().BuiltInRestDeck = (eUsedSide)dbBuiltInRestDeck.Value;
            }
            if (dbAlumStairs.HasValue)
            {
                HasCompactStairs = dbAlumStairs.Value;
            }

            if (dbStairwayWidth.HasValue)
            {
                Options.GetStairOptions().StairBayWidth = dbStairwayWidth;
            }

            if (dbHalfPlanked.HasValue)
            {
                Options.GetStairOptions().HalfPlanked = dbHalfPlanked;
            }

            if (dbStairInnerHandrailType.HasValue)
            {
                Options.GetStairOptions().InnerHandrailType = (eStairHandrailType)dbStairInnerHandrailType.Value;
            }

            if (dbStairOuterHandrailType.HasValue)
            {
                Options.GetStairOptions().OuterHandrailType = (eStairHandrailType)dbStairOuterHandrailType.Value;
            }

            if (dbStairTowerType.HasValue)
            {
                Options.GetStairOptions().StairTowerType = (eStairTowerType)dbStairTowerType.Value;
            }

            if (dbLeftLandingType.HasValue)
            {
                Options.GetStairOptions().LeftLandingType = (eStairwayLandingType)dbLeftLandingType.Value;
            }

            if (dbRightLandingType.HasValue)
            {
                Options.GetStairOptions().RightLandingType = (eStairwayLandingType)dbRightLandingType.Value;
            }

            // An empty material ID is treated like null and is not transferred.
            if (!dbStairMatID.IsNullOrEmpty())
            {
                Options.GetStairOptions().StairMaterialID = dbStairMatID;
            }
            if (dbNumStairGuardrails.HasValue)
            {
                Options.GetStairOptions().NumStairGuardrails = dbNumStairGuardrails;
            }
            //convert the toeboardspec, just turn off

            if (this.ToeboardSides == eSide.Left_Right)
            {
                //then see if there's no right/left specification 
                if (_Options.SideSettings[eSide.Left].GetRealFeatureValue(eSideFeature.ToeBoard) == null)
                {
                    // When toeboards were set on both Left and Right, a side with no explicit
                    // toeboard feature value has its toeboard switched off.
                    _Options.SideSettings[eSide.Left].HasToeboard = false;
                }
                if (_Options.SideSettings[eSide.Right].GetRealFeatureValue(eSideFeature.ToeBoard) == null)
                {
                    _Options.SideSettings[eSide.Right].HasToeboard = false;
                }
            }

            //Now clear it all out. 
            dbStairwayDirection = null;
            // After the transfer every stair field is nulled, so a second call copies nothing and
            // the getters that read these fields first stop using them.
            dbInBayRestDeck = null;
            dbBuiltInRestDeck = null;
            dbAlumStairs = null;
            dbStairwayWidth = null;
            dbHalfPlanked = null;
            dbStairLedgerType = null;
            dbStairInnerHandrailType = null;
            dbStairOuterHandrailType = null;
            dbStairTowerType = null;
            dbLeftLandingType = null;
            dbRightLandingType = null;
            dbStairMatID = null;
            dbNumStairGuardrails = null;
        }

    }
}
