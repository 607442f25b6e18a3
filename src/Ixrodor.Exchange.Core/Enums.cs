/*
 * Declares the shared enumerations of the exchange core: units and their symbols, material and
 * part classification, stair, ladder and guardrail options, layout sides, corners and positions,
 * and metric quantity kinds. Many enums are marked [Flags] and give members single-bit values, so
 * several options can be combined in one value and tested bit by bit. Many enums also list alias
 * names that resolve to a member declared elsewhere in the same enum, so different spellings parse
 * to one number. DescriptionAttribute from System.ComponentModel attaches display text that
 * reflection can read, separate from the member name that Enum.Parse and ToString use. There are
 * no methods and no shared state; what matters is the numeric value of each member, since that is
 * what a stored or cast integer maps back to.
 */
namespace Ixrodor.Exchange.Core
{
    using System;
    using System.ComponentModel;

    namespace Units
    {
        /// <summary>
        /// Both distance enums number their members from 0 in the same order, so Meters, m and 0
        /// line up, through to Miles, mi and 7. Casting the int value of one enum therefore gives
        /// the matching member of the other, and reordering either list would break that pairing
        /// and change any integer already stored.
        /// </summary>
        public enum DistanceUnits
        {
            Meters,
            Millimeters,
            Centimeters,
            Kilometers,
            Inches,
            Feet,
            Yards,
            Miles
        }
        /// <summary>
        /// Short unit symbols for DistanceUnits. Each Description holds the full name spelled
        /// exactly like the matching DistanceUnits member, so reading the attribute and passing it
        /// to Enum.Parse yields the same unit. For example, ft reads "Feet", which parses to
        /// DistanceUnits.Feet, value 5 in both enums.
        /// </summary>
        public enum DistanceUnitSymbols
        {
            [Description("Meters")]
            m,
            [Description("Millimeters")]
            mm,
            [Description("Centimeters")]
            cm,
            [Description("Kilometers")]
            km,
            [Description("Inches")]
            @in,
            [Description("Feet")]
            ft,
            [Description("Yards")]
            yd,
            [Description("Miles")]
            mi
        }

        /// <summary>
        /// Angle units are numbered by position from Radians (0) to Revolutions (5), in the same
        /// order as AngleUnitSymbols. An int cast therefore maps one enum to the other, for example
        /// Gradians (2) and grad (2).
        /// </summary>
        public enum AngleUnits
        {
            Radians,
            Degrees,
            Gradians,
            Minutes,
            Seconds,
            Revolutions,
        }
        /// <summary>
        /// Symbols for AngleUnits, each with a Description that repeats the matching AngleUnits
        /// name, so the full name can be found from the symbol. For example, sec reads "Seconds",
        /// value 4.
        /// </summary>
        public enum AngleUnitSymbols
        {
            [Description("Radians")]
            rad,
            [Description("Degrees")]
            deg,
            [Description("Gradians")]
            grad,
            [Description("Minutes")]
            min,
            [Description("Seconds")]
            sec,
            [Description("Revolutions")]
            rev,
        }
    }

    namespace Materials
    {
        using System.ComponentModel;

        /// <summary>
        /// Keys for custom material options, numbered implicitly from Angle (0) to BarPattern (35).
        /// Because the numbers come from position, inserting a member anywhere but the end shifts
        /// every later value and any integer already stored for those members.
        /// </summary>
        public enum MaterialCustomOptions
        {
            Angle,
            Spacing,
            Depth,
            StairWidth,
            Priority,
            GroupTag,
            EndOffset,
            StartOffset,
            NumSteps,
            Units,
            BracketType,
            NodeType,
            LadderType,
            DeckType,
            BridgingBeamType,
            TransomType,
            StairType,
            StairHandrailType,
            GuardrailFeature,
            StairLandingType,
            StairDefaultGuardrail,
            StairSupportType,
            Manufacturer,
            VerticalType,
            CornerDeckShape,
            Position,
            HandSide,
            Alignment,
            Material,
            RefPartNo,
            PartMods,
            AddToLegLength,
            BuildingObjectType,
            SectionType,
            HeaderType,
            BarPattern
        }

        /// <summary>
        /// Although marked [Flags], not every member is a single bit: NoTipNode (3) equals NoSpigot
        /// | Ledger, and CwBptFb (5) equals NoSpigot | TieBar. A bitwise test for NoSpigot is
        /// therefore also true for NoTipNode and CwBptFb; only an equality test tells those three
        /// apart.
        /// </summary>
        [Flags]
        public enum BracketType
        {
            None = 0,
            NoSpigot = 1, // Material lacks option for spigot-support
            Ledger = 2,   // Ties into a ledger (and its spigot-pin)
            NoTipNode = 3, // Material lacks a Tip-limb
			TieBar = 4,
            CwBptFb = 5,
            /// <summary>
            /// Standard is another name for None (0), so a value with no bracket bits reads as
            /// either name. HasFlag(Standard) is true for every value, because its mask is zero.
            /// </summary>
            Standard = None,
        }

        /// <summary>
        /// Access vertical kinds are single bits, so several can be combined, for example
        /// GuardrailPost | HandrailPost = 17. The numbers differ from VerticalType, where
        /// GuardrailPost is 3, so an int cast between the two enums does not carry the meaning
        /// over.
        /// </summary>
        [Flags]
        public enum AccessVerticalType
        {
            None = 0,
            GuardrailPost = 1,
            TrimStandard = 2,
            StandardWithBasePlate = 4,
            ClampedHandrailPost = 8,
            HandrailPost = 16,
        }

        /// <summary>
        /// Generic is the zero value, so a default field reads as Generic. The nine other members
        /// take 1 to 9 explicitly, which keeps stored numbers fixed even if the members are
        /// reordered.
        /// </summary>
        public enum Manufacturer
        {
            Generic = 0,
            Layher = 1,
            SGB = 2,
            AtPac = 3,
            Scafom = 4,
            DSS = 5,
            PlettacMetrix = 6,
            PlettacContur = 7,
            OCTO = 8,
            HAKI = 9
        }

        /// <summary>
        /// Plain, non-flags vertical kinds numbered 0 to 21. Several names are aliases: HandRail
        /// and Handrail resolve to HandrailPost (6), DeckAdapter to DeckAdaptor (7),
        /// GuardrailPostClamped to ClampedHandrailPost (5), GuardrailStandard to GuardrailPost (3)
        /// and Trim to TrimStandard (4). C# lets an alias refer to a member declared later in the
        /// same enum, which is why the aliases can come first.
        /// </summary>
        public enum VerticalType
        {
            HandRail = HandrailPost,
            Handrail = HandrailPost,
            None = 0,
            Standard = 1,
            BaseCollar = 2,
            GuardrailPost = 3,
            TrimStandard = 4,
            ClampedHandrailPost = 5,
            HandrailPost = 6,
            DeckAdaptor = 7,
            SupportSpigot = 8,
            Access = 9,
            DeckAdapter = DeckAdaptor,
            GuardrailPostClamped = ClampedHandrailPost,
            GuardrailStandard = GuardrailPost,
            Trim = TrimStandard,
            CompactStairPost = 10,
            GapDeck = 11,
            InHandrailPost = 12,
            Ledger = 13,
            OneFoot = 14,
            OutHandrailPost = 15,
            Pin = 16,
            PowerTrim = 17,
            Rail2 = 18,
            Rail3 = 19,
            Rail4 = 20,
            TowerAccess = 21,
        }

        /// <summary>
        /// Stair support kinds are single bits that can be combined, for example Ledger | Standard
        /// = 1 + 128 = 129. None (0) means no support bit is set.
        /// </summary>
        [Flags]
        public enum StairSupportType
        {
            None = 0,
            Ledger = 1,
            Transom = 2,
            GapDeck = 8,
            GapCover = 16,
            SeeSpec = 32,
            Nothing = 64,
            Standard = 128,
            Support = 256,
        }

        /// <summary>
        /// Stair kinds as single bits, with None (0) when no bit is set. The two members written as
        /// sums below still land on bits of their own.
        /// </summary>
        [Flags]
        public enum StairType
        {
            None = 0,
            Compact = 1,
            Stringer = 2,
            /// <summary>
            /// StringerPlanks is Stringer + 2 = 4, a bit of its own rather than a combination with
            /// Stringer. HasFlag(Stringer) is therefore false for StringerPlanks alone.
            /// </summary>
            StringerPlanks = Stringer + 2,
            StairUnit = 8,
            /// <summary>
            /// ModularTreads is StairUnit + 8 = 16, again a separate bit. A stair that has both
            /// sets 8 | 16 = 24.
            /// </summary>
            ModularTreads = StairUnit + 8,
            DoubleUnit = 32,
            Stretcher = 64,
            Understair = 128,
        }

        /// <summary>
        /// Stair guardrail kinds are single bits from Internal (1) up to ExtendedTopHandrail at 1
        /// &lt;&lt; 16 = 65536. That is well within the int that underlies the enum.
        /// </summary>
        [Flags]
        public enum StairGuardrailType
        {
            None = 0,
            Internal = 1,
            External = 2,
            Extended = 4,
            TopRail = 8,
            LandingDeck = 16,
            ChildSafe = 32,
            Attached = 64,
            Aluminum3board = 128,
            AluminumTube1 = 256,
            AluminumTube2 = 512,
            DefaultStair = 1024,
            IntermediateRail = 2048,
            LadderEndHand = 4096,
            LandingRailPlatformBased = 8192,
            LeftNonAdjust = 16384,
            OneSide = 32768,
            ExtendedTopHandrail = 1 << 16,
        }

        [Flags]
        public enum GuardrailFeature
        {
            None = 0,
            SkipLedger = 1,
            Toeboard = 2,
            Panel = 4,
            Mesh = 8,
            Advanced = 16,
            Lattice = 32,
            HasCouplingPins = 64,
            IsStair = 128,
            IsThreeBoard = 256,
            /// <summary>
            /// IsThreeBoardStair is the combination IsThreeBoard | IsStair = 256 | 128 = 384.
            /// HasFlag(IsStair) and HasFlag(IsThreeBoard) are both true for it, and the exact value
            /// 384 prints as IsThreeBoardStair.
            /// </summary>
            IsThreeBoardStair = IsThreeBoard | IsStair,
            NoToeBoards = 512,
            Offset = 1024,
        }

        /// <summary>
        /// Deck features as bits; a deck with access, hatch and ladder sets 1 | 2 | 4 = 7.
        /// </summary>
        [Flags]
        public enum DeckFeature
        {
            None = 0,
            Access = 1,
            Hatch = 2,
            Ladder = 4,
        }

        /// <summary>
        /// Measurement system for materials, with Metric at 0 and US at 1. These are the same
        /// numbers as the top-level UnitSystem, so an int cast between the two keeps the meaning,
        /// and the default is Metric.
        /// </summary>
        public enum Units
        {
            Metric,
            US
        }

        /// <summary>
        /// Exclusive transom shapes, not [Flags], with None (0) as the default.
        /// </summary>
        public enum TransomType
        {
            None = 0,
            Otype = 1,
            Utype = 2
        }

        /// <summary>
        /// Standard is 0, so it is both the default and what remains when no other clamp bit is
        /// set; HasFlag(Standard) is true for any value. The other kinds are single bits from 1 to
        /// 16, for example Swivel | Wedge = 6.
        /// </summary>
        [Flags]
        public enum ClampType
        {
            Standard = 0,
            RightAngle = 1,
            Swivel = 2,
            Wedge = 4,
            Bolt = 8,
            HalfClamp = 16
        }

        /// <summary>
        /// None is fixed at 0 and the rest follow implicitly: Vertical 1, Single 2, HatchDeck 3,
        /// HookOn 4. Without [Flags], these act as exclusive choices.
        /// </summary>
        public enum LadderMatType
        {
            None = 0,
            Vertical,
            Single,
            HatchDeck,
            HookOn
        }

        /// <summary>
        /// Inside/Outside and Left/Right are separate bits, so one value can carry one member of
        /// each pair, for example Outside | Left = 6.
        /// </summary>
        [Flags]
        public enum Position
        {
            None = 0,
            Inside = 1,
            Outside = 2,
            Left = 4,
            Right = 8,
        }
        /// <summary>
        /// Alignment bits along a member (Start, End, Middle) and vertically (Bottom, Top) can be
        /// combined, for example End | Top = 18.
        /// </summary>
        [Flags]
        public enum Alignment
        {
            None = 0,
            Start = 1,
            End = 2,
            Middle = 4,
            Bottom = 8,
            Top = 16,
        }

        /// <summary>
        /// NotInUse is an alias of None (0). The kinds 1 to 5 are exclusive, as the enum is not
        /// [Flags].
        /// </summary>
        public enum BridgingBeamType
        {
            None = 0,
            LatticeGirder = 1,
            LatticeBeam = 2,
            Truss = 3,
            LadderBeam = 4,
            LoadingBay = 5,
            NotInUse = None,
        }

        /// <summary>
        /// Any (0) is the default. Aluminum and Aluminium both resolve to Alum (3), so Enum.Parse
        /// accepts all three spellings and yields one value, while the Description on Alum supplies
        /// the display text.
        /// </summary>
        public enum ConstructMaterial
        {
            Any = 0,
            Steel = 1,
            Wood = 2,
            [Description("Aluminum")]
            Alum = 3,
            Aluminum = Alum,
            Aluminium = Alum,
            Composite = 4,
        }

        /// <summary>
        /// Cross-section shapes with explicit numbers 0 to 7, so stored values stay fixed even if
        /// members are reordered.
        /// </summary>
        public enum SectionType
        {
            None = 0,
            Box = 1,
            Tube = 2,
            I_beam = 3,
            U_channel = 4,
            L_angle = 5,
            Tee = 6,
            Trapezoid = 7
        }

        /// <summary>
        /// Building object kinds with explicit numbers 0 to 12; None (0) is the default.
        /// </summary>
        public enum BuildingObjType
        {
            None = 0,
            Wall = 1,
            Tank = 2,
            Pipe = 3,
            Sphere = 4,
            CurvedWall = 5,
            CurvedPipe = 6,
            Slab = 7,
            QuadMesh = 8,
            TriMesh = 9,
            Beam = 10,
            Dome = 11,
            Cone = 12
        }
    }
    /// <summary>
    /// Declared in the core namespace rather than in Materials. It is not [Flags], yet some members
    /// are sums: DiagonalPlusGuardrail = 2 + 4 = 6 and HandrailPlusGuardrail = 8 + 4 = 12, so each
    /// equals the bitwise OR of its parts.
    /// </summary>
    public enum StairHandrailType
    {
        None = 0,
        [Description("Vertical Diagonals")]
        DiagonalBrace = 2,
        [Description("Standard Guardrails")]
        StandardGuardrail = 4,
        [Description("Stair Handrail")]
        StairHandrail = 8,
        [Description("Child-safe Guardrail")]
        ChildSafeGuardrail = 32,
        [Description("Diagonals & Guardrails")]
        DiagonalPlusGuardrail = DiagonalBrace + StandardGuardrail,
        [Description("Stair Handrail + Guardrails")]
        HandrailPlusGuardrail = StairHandrail + StandardGuardrail,
        CwHd48 = 64,
        DefaultStair = 128,
        LadderEndHand = 256,
        OneSide = 512,
        SpigotOut = 1024,
        SwingingCE = 2048,
        TwoSidesDrawLanding = 4096,
        /// <summary>
        /// ChildSafe through Single run from 4097 to 4102, and each shares the 4096 bit with
        /// TwoSidesDrawLanding. For example, 4097 = 4096 | 1, so only an equality test, not a
        /// bitwise one, tells them apart from it.
        /// </summary>
        ChildSafe = 4097,
        Diagonal = 4098,
        Fencing = 4099,
        Guardrail = 4100,
        Handrail = 4101,
        Single = 4102,
    }

    /// <summary>
    /// Plank kinds are single bits, from Steel (1) up to WireMesh (1 &lt;&lt; 26 = 67108864). The
    /// aliases at the top point at members declared below: Aluminum and AluminumPlank resolve to
    /// AllAluminum (8), CornerBoard to CornerDeck (32), WoodPlank to Wood (2) and Unknown to None
    /// (0).
    /// </summary>
    [Flags]
    public enum PlankType
    {
        Aluminum = AllAluminum,
        AluminumPlank = AllAluminum,
        CornerBoard = CornerDeck,
        Unknown = None,
        WoodPlank = Wood,
        None = 0,
        [Description("Steel Planks")]
        Steel = 1,
        [Description("Wood Planks")]
        Wood = 2,
        [Description("Alum. Ply-Deck")]
        AlumPlyDeck = 4,
        [Description("All Alum. Deck")]
        AllAluminum = 8,
        [Description("Access Deck")]
        AccessDeck = 16,
        [Description("Corner Deck")]
        CornerDeck = 32,
        [Description("Steel Battens")]
        SteelBattens = 64,
        [Description("Plywood Sheet")]
        Plywood = 128,
        TrapDoor = 256,
        AluminumFD = 512,
        AluminumFDH = 1024,
        Catwalk = 2048,
        /// <summary>
        /// From here the values are written as shifts. 1 &lt;&lt; 12 = 4096 follows Catwalk at
        /// 2048, so every member remains a distinct bit.
        /// </summary>
        EFXWood = 1 << 12,
        FiberglassGrate = 1 << 13,
        FormedSheetPlank = 1 << 14,
        LUDM3 = 1 << 15,
        LadderLanding = 1 << 16,
        LadderLandingSquare = 1 << 17,
        LaminatedWood = 1 << 18,
        LandingTube = 1 << 19,
        RCBS = 1 << 20,
        RH = 1 << 21,
        SawBar = 1 << 22,
        SteelOffset = 1 << 23,
        TwoInch = 1 << 24,
        WebValve = 1 << 25,
        WireMesh = 1 << 26,
    }

    /// <summary>
    /// Mid-transom options are single bits with display text; for example, LedgerToDeck |
    /// ClampedEnds = 66 carries both.
    /// </summary>
    [Flags]
    public enum MidTransomTypes
    {
        None = 0,
        [Description("Ledger to Ledger")]
        LedgerToLedger = 1,
        [Description("Ledger to Deck")]
        LedgerToDeck = 2,
        [Description("Deck to Deck")]
        DeckToDeck = 4,
        [Description("Tube and Clamp")]
        TubeAndClamp = 8,
        [Description("Ladder Access")]
        LadderAccess = 16,
        [Description("With Side Extension")]
        WithSideExtension = 32,
        [Description("Clamped Ends")]
        ClampedEnds = 64,
    }

    /// <summary>
    /// Single bits with Other as 0. Declaration order has no effect on the values because each one
    /// is explicit, so 1024, 2048 and 4096 can appear before 128, 256 and 512. A combination such
    /// as 2 | 1024 = 1026 holds two members at once.
    /// </summary>
    [Flags]
    public enum ProductNames
    {
        Other = 0,
        Quantify = 1,
        Designer = 2,
        Viewer = 4,
        Site = 8,
        Counter = 16,
        QuantifyAI = 32,
        GlobalApp = 64,
        Desktop = 1024,
        Mobile = 2048,
        Web = 4096,
        Autodesk = 128,
        Tekla = 256,
        CloudServices = 512,
        ArchiCAD = 8192,
    }

    /// <summary>
    /// Cap shapes by position: None 0, Flat 1, Dome 2, Cone 3.
    /// </summary>
    public enum VesselCapType
    {
        None,
        Flat,
        Dome,
        Cone
    }

    /// <summary>
    /// Material groups keyed by explicit numbers, each with a Description for display. The enum is
    /// not [Flags], so the numbers are identifiers. Entries such as TransomsDeckToDeck (5001),
    /// BeamRiders (571) and LadderSwingGates (391) are separate values, so comparing them with
    /// MidTransoms (5), SpigotBeamRiders (57) or LadderCages (39) does not match.
    /// </summary>
    public enum MaterialGroup
    {
        [Description("Others")]
        Others = 0,
        [Description("Ledgers")]
        Ledgers = 1,
        [Description("Truss Ledgers")]
        Trusses = 2,
        [Description("Brackets with Spigot")]
        SideBrackets = 3,
        [Description("Transoms")]
        Transoms = 4,
        [Description("Mid-Transoms Ledger-Ledger")]
        MidTransoms = 5,
        [Description("Mid-Transoms Deck-Deck")]
        TransomsDeckToDeck = 5001,
        [Description("Mid-Transoms Ledger-Deck")]
        TransomsLedgerToDeck = 5002,
        [Description("Obsolete - Don't Use")]
        DeckTransoms = 1005,
        [Description("Brackets No-Spigot")]
        SideBracketsIn = 6,
        [Description("Bridging Beams")]
        BridgingBeams = 7,
        [Description("Ladder Beams")]
        LadderBeams = 7001,
        [Description("Double Ledgers")]
        DoubleLedgers = 8,
        [Description("Tie Bars")]
        TieBars = 9,
        [Description("Verticals (Standards)")]
        Verticals = 10,
        [Description("Base Collars")]
        BaseCollars = 11,
        [Description("Verticals No-Spigot")]
        VerticalsSpigotless = 12,
        [Description("Verticals For Access")]
        VerticalsAccess = 13,
        [Description("Vertical Toppers")]
        VerticalsTopper = 14,
        [Description("Wood Planks")]
        WoodPlanks = 20,
        [Description("Steel Planks")]
        SteelPlanks = 21,
        [Description("Alum-Plywood Decks")]
        AlumPlywoodDecks = 22,
        [Description("All-Aluminum Decks")]
        AllAluminumDecks = 23,
        [Description("Infill Planks")]
        InfillPlanks = 24,
        [Description("Steel Battens")]
        SteelBattens = 25,
        [Description("Corner Decks")]
        CornerDecks = 26,
        [Description("Access Decks Alum-Plywood")]
        AlumPlyAccessDecks = 27,
        [Description("Access Decks All-Alum")]
        AllAlumAccessDecks = 28,
        [Description("Access Decks Steel")]
        SteelAccessDecks = 29,
        [Description("Ladder Accessories")]
        LadderParts = 30,
        [Description("Ladder Brackets")]
        LadderBrackets = 31,
        [Description("Ladders Hook-on Type (Inclined)")]
        LaddersHookOnDeck = 32,
        [Description("Ladders Steel Vertical")]
        LaddersSteel = 33,
        [Description("Ladders Hook-on Type (Vertical)")]
        LaddersHookOnVertical = 34,
        [Description("Ladders Alum. Vertical")]
        LaddersAlum = 35,
        [Description("Ladders Alum. Single")]
        LaddersSingleAlum = 36,
        [Description("Ladders Steel Single")]
        LaddersSingleSteel = 37,
        [Description("Ladders Timber Single")]
        LaddersTimber = 38,
        [Description("Ladder Cages")]
        LadderCages = 39,
        [Description("Access Swing Gates")]
        LadderSwingGates = 391,
        [Description("Access Swing Arms")]
        LadderSwingArmGates = 392,
        [Description("Diagonal Face Braces")]
        FixedBraces = 40,
        [Description("Diagonal Clamped Braces")]
        ClampBraces = 42,
        [Description("Plan/Horizontal Braces")]
        HorizontalBraces = 43,
        [Description("Aluminum Tubes")]
        AlumTubes = 50,
        [Description("Steel Tubes")]
        SteelTubes = 51,
        [Description("Clamps")]
        Clamps = 52,
        [Description("Right-angle Clamps")]
        ClampsRightAngle = 53,
        [Description("Swivel Clamps")]
        ClampsSwivel = 54,
        [Description("Ladder Couplers")]
        ClampsLadder = 55,
        [Description("Beam Clamps")]
        ClampsBeam = 56,
        [Description("Beam Riders W/ Spigot")]
        SpigotBeamRiders = 57,
        [Description("Beam Riders W/O Spigot")]
        BeamRiders = 571,
        [Description("Screw Jacks")]
        ScrewJacks = 60,
        [Description("Screw Jacks Swivel")]
        SwivelScrewJacks = 61,
        [Description("Caster Adapters (Fixed)")]
        FixCasters = 62,
        [Description("Caster Jacks (Adjustable)")]
        AdjCasters = 63,
        [Description("Base Plates")]
        BasePlates = 64,
        [Description("Sole Boards")]
        SillBoards = 65,
        [Description("Casters (Wheel)")]
        CasterWheels = 66,
        [Description("Shoring Headers")]
        ShoringHeaders = 67,
        [Description("ToeBoards Wood")]
        WoodToeboards = 70,
        [Description("ToeBoards Steel")]
        SteelToeboards = 71,
        [Description("Mesh Guards")]
        MeshGuards = 72,
        [Description("California Guardrails")]
        CalGuardrails = 73,
        [Description("ToeBoards Aluminum")]
        AlumToeboards = 74,
        [Description("Lift-off Preventers")]
        LiftOffPreventers = 75,
        [Description("Child-safe Guardrails")]
        ChildSafeGuardrails = 76,
        [Description("Frame Guardrails")]
        FrameGuardrails = 761,
        [Description("Loading Bay Gate")]
        LoadingBayGates = 79,
        [Description("Staircase Units")]
        StairwayUnits = 80,
        [Description("Stair Treads")]
        StairTreads = 81,
        [Description("Stair Stringers")]
        StairStringers = 82,
        [Description("Stair Handrails/Guardrails")]
        StairHandrails = 83,
        [Description("Compact/Platform Stairs")]
        CompactStairs = 84,
        [Description("Stair Landing Decks")]
        StairLandingDecks = 85,
        [Description("Stair Brackets")]
        StairBrackets = 86,
        [Description("Modular Stair Element")]
        StairModularElements = 87,
        [Description("Base Stair")]
        BaseStairs = 88,
        [Description("Push/Pull Ties")]
        PushPullTie = 90,
        [Description("Alum Beams")]
        BeamsAlum = 100,
        [Description("Steel Beams")]
        BeamsSteel = 101,
        [Description("Alum Stringers")]
        StringerBeamsAlum = 102,
        [Description("Steel Stringers")]
        StringerBeamsSteel = 103,
        [Description("Ledgers Infill")]
        LedgersInfill = 110,
        [Description("Boiler Throat Header")]
        BoilerThroatHeader = 120,
        [Description("Boiler Base Beam")]
        BoilerBaseBeam = 121,
        [Description("Boiler Support Chair")]
        BoilerSupportChair = 122,
        [Description("Boiler Support Frame")]
        BoilerSupportFrame = 123,
        [Description("Boiler Saddle Brace")]
        BoilerSaddleBrace = 124,
        [Description("Scaffold Frames")]
        Frames = 130,
        [Description("Netting/Mesh")]
        Netting = 200,
        [Description("Building Object")]
        BuildingObjects = 300,
        [Description("Accessories")]
        Accessories = 500,
        [Description("Tools")]
        Tools = 501,
        [Description("All")]
        All = 1000,
        [Description("Internal")]
        Internal = 2000,
        /// <summary>
        /// Other, and None further below, are aliases of Others (0), so all three names parse to 0.
        /// </summary>
        Other = Others,
        // names of the stock material catalogue (MaterialMaster)
        AccessoriesBracing = FixedBraces,
        /// <summary>
        /// Each alias below resolves to one of the numbered groups above, so parsing a catalogue
        /// name gives the group's number; for example, Enum.Parse of "Jack" yields ScrewJacks (60).
        /// Several aliases can share one target: ToeBoard, ToeBoard_Group, ToeboardStandard and
        /// Toeboards all give 71. Toeboard, spelt with a lower-case b, gives WoodToeboards (70).
        /// Enum.Parse is case-sensitive unless ignoreCase is passed.
        /// </summary>
        AccessoriesSideBrackets = SideBrackets,
        AlumTube = AlumTubes,
        AluminumDecks = AllAluminumDecks,
        AluminumPlywoodDecks = AlumPlywoodDecks,
        AluminumReturnProfile = BeamsAlum,
        AluminumStringer = StringerBeamsAlum,
        AluminumWoodDecks = AllAluminumDecks,
        BasePlate = BasePlates,
        BoilerBase = BoilerBaseBeam,
        BoilerFL = BoilerSaddleBrace,
        BoilerSpringJack = BoilerSupportChair,
        BoilerTrussHeader = BoilerThroatHeader,
        Bracket = SideBrackets,
        BridgingLedger = BridgingBeams,
        Caster = CasterWheels,
        CasterJack = AdjCasters,
        ClampsForBeamRiders = BeamRiders,
        ClampsForBracing = ClampBraces,
        CornerInfill = CornerDecks,
        CouplersAndCastersRamscape = LadderSwingGates,
        DropPin = FixCasters,
        FaceBraces = FixedBraces,
        FlipBracket = SideBrackets,
        FrameTransom = Transoms,
        Gate = LadderSwingGates,
        Girders = BeamsSteel,
        GuardrailAttachments = FrameGuardrails,
        GuardrailCalifornia = CalGuardrails,
        GuardrailsCalifornia = CalGuardrails,
        HopDownBracket = SideBrackets,
        HorizontalBracing = HorizontalBraces,
        Horizontals = Ledgers,
        IntermediateTransoms = MidTransoms,
        InventoryMaterial = Netting,
        Jack = ScrewJacks,
        Ladder = LaddersSingleAlum,
        LadderAccessTransom = Transoms,
        LadderBay_Group = LoadingBayGates,
        LadderBeamSteel = LadderBeams,
        LadderBracket = LadderBrackets,
        LadderCage = LadderCages,
        LadderCoupler = ClampsLadder,
        Ladders = LaddersSteel,
        Ledger = Ledgers,
        LedgerStandard = Ledgers,
        LedgersDouble = DoubleLedgers,
        LoadingBayGate = LoadingBayGates,
        MeshGuard = MeshGuards,
        MidTransom = TransomsLedgerToDeck,
        MidTransomLedgerDecks = TransomsLedgerToDeck,
        Modular = Transoms,
        ModularLadderKit = LadderBrackets,
        ModularStair = CompactStairs,
        ModularStairHandrail = StairHandrails,
        ModularStairLanding = StairLandingDecks,
        ModularStairUnits = StairwayUnits,
        ModularStringer = StairStringers,
        MudSill = SillBoards,
        None = Others,
        NormalBeamClamp = ClampsBeam,
        Plank = WoodPlanks,
        Plank_Group = SteelPlanks,
        Planks = SteelPlanks,
        PlywoodDecks = AlumPlywoodDecks,
        ReturnTransom = Transoms,
        SL_StandardTube = VerticalsSpigotless,
        ScrewJack = ScrewJacks,
        ShearBrace_Group = FixedBraces,
        SideBracketExtensions = SideBrackets,
        SoleBoard = SillBoards,
        StairLandings = StairLandingDecks,
        StairStetcher = StairwayUnits,
        StairTread = StairTreads,
        StairUnits = StairwayUnits,
        Stairs = StairwayUnits,
        StairsAluminum = StairwayUnits,
        StairsGuardrails = StairHandrails,
        StandardTreadlessTube = VerticalsTopper,
        StandardTrimBoard = VerticalsAccess,
        StandardTube = Verticals,
        SteelBattenMetal = SteelBattens,
        SteelBoard = SteelPlanks,
        SteelLadder = LaddersSteel,
        SteelTube = SteelTubes,
        SteelTubeNonFabricated = SteelTubes,
        Stringers = StairStringers,
        SwingGate = LadderSwingArmGates,
        SwingGates = LadderSwingGates,
        SwivelJack = SwivelScrewJacks,
        SwivelWeatherJack = SwivelScrewJacks,
        SwivelWedgeClamp = ClampsSwivel,
        TieBar = TieBars,
        TimberLadder = LaddersTimber,
        TimberPlank = WoodPlanks,
        ToeBoard = SteelToeboards,
        ToeBoard_Group = SteelToeboards,
        ToeBoard_Wood_Group = WoodToeboards,
        Toeboard = WoodToeboards,
        ToeboardAluminum = AlumToeboards,
        ToeboardStandard = SteelToeboards,
        Toeboards = SteelToeboards,
        Transom_Group = MidTransoms,
        Treads = StairTreads,
        TrussBeams = Trusses,
        Tube_Group = Ledgers,
        VPWithSpigot = Verticals,
        VPWithoutSpigot = VerticalsSpigotless,
        VarFrameBrace = FixedBraces,
        VerticalLadders = LaddersHookOnVertical,
        VerticalSpigotless = VerticalsSpigotless,
        VerticalSupportPosts = BaseCollars,
        WeatherCap = ShoringHeaders,
        WedgeClamp = ClampsRightAngle,
        /// <summary>
        /// Names without a matching group get numbers of their own: 3001 to 3004, then a run from
        /// 7002 upward. Some names in that run are aliases instead and take the number of an
        /// earlier group, for example AluminumLadderBracket → LaddersAlum (35) and Clamp → Clamps
        /// (52).
        /// </summary>
        GenericMaterial = 3001,
        GuardrailPosts = 3002,
        ToeBoardClip = 3003,
        TrapDoorTransoms = 3004,
        Access = 7002,
        AccessDeck = 7003,
        AccessDeck_1in = 7004,
        AccessDeck_AdaptableLoad = 7005,
        AluminumLadderBracket = LaddersAlum,
        AluminumLadderTubes = LaddersSingleAlum,
        AluminumPlank = AllAluminumDecks,
        AluminumPosts = 7009,
        BaseBeam = BoilerBaseBeam,
        BoilerCornerDecks = 7011,
        Bridging = 7012,
        BridgingBeamsLM = 7013,
        Bridging_18in = 7014,
        Bullnose = 7015,
        CanTieRod = 7016,
        ChildSafeGuardrail = 7017,
        Clamp = Clamps,
        Connection = 7019,
        CornerPlanks = 7020,
        CoverPlate = 7021,
        DaogRoof = 7022,
        DeckToDeckTransom = 7023,
        DoubleLedger = DoubleLedgers,
        DoubleSideBracket = 7025,
        FaceBrace = FixedBraces,
        FaceBrace_3_12_16 = 7027,
        FaceBrace_MonoLayers = 7028,
        FiberglassLadderBracket = 7029,
        FiberglassPlank = 7030,
        FormedSheetPlank = 7031,
        FrameGuardLM = 7032,
        FrameGuardrail = 7033,
        FrameGuardrailFrameLM = 7034,
        FrameLadderBracket = 7035,
        FrameMidrail = 7036,
        GapDecksAndSteps = 7037,
        GatorGuardrailBracket = 7038,
        Guardrail = CalGuardrails,
        GuardrailFrame = 7040,
        HangGuardrailTG = 7041,
        HangMidrail = 7042,
        HangSingleHandRail = 7043,
        HybridVertical = 7044,
        InFillLedger = LedgersInfill,
        K66California = 7046,
        Kickplate = 7047,
        KickplateLM = 7048,
        LUDM3Plank = 7049,
        LadderCouplers = 7050,
        LadderLanding = 7051,
        LadderLandingMesh = 7052,
        LadderSwingGate = 7053,
        LadderWireStubSupportBracket = 7054,
        LandingTube = 7055,
        Ledgers2x12 = 7056,
        LoadingGate = 7057,
        MaterialGroup5 = 7058,
        MaterialGroup5001 = 7059,
        Mesh = 7060,
        MidTransom_12in = 7061,
        MidTransom_18in = 7062,
        Midrail = 7063,
        NettingMaterials = 7064,
        PART_MATERIALS = 7065,
        PlanBrace = HorizontalBraces,
        PushPullTies = 7067,
        RightAngleClamp = ClampsRightAngle,
        RockwellTrapDoor = 7069,
        SawBarPlank = 7070,
        SawBarSteel = 7071,
        SideBracket = SideBrackets,
        StandardLedger = Ledgers,
        SteelDeck = 7074,
        SteelLadderBracket = LaddersSteel,
        SteelPlank = SteelPlanks,
        SteelRod = 7077,
        StubBracket = 7078,
        SupportChairs = BoilerSupportChair,
        SwivelClamp = ClampsSwivel,
        ThroatHeaders = BoilerThroatHeader,
        ToeBoard_1in = 7082,
        ToeboardLM = 7083,
        Transom = Transoms,
        Truss88 = 7085,
        TubeHandrail = 7086,
        TubeMaterial = SteelTubes,
        TubeSideBracket = 7088,
        Upright = 7089,
        VariableTubeMaterial = AlumTubes,
        VerticalLadderBracket = 7091,
        VerticalPost = Verticals,
        WireMeshPlank = 7093,
        WoodPlank = WoodPlanks,
        Warning = 7095,
    }

    /// <summary>
    /// Scaffold system kinds as bits. All (0) doubles as None, so zero means no system bit is set,
    /// and HasFlag(All) is true for any value. The aliases declared before All resolve to CUP (1),
    /// RING (2) or KWIK (4), so parsing any of those spellings yields the base bit.
    /// </summary>
    [Flags]
    public enum SystemTypes
    {
        // the newer names first: ToString of a [Flags] enum gives the name declared last, so the older names stay in stored data
        Cuplock = CupLock,
        Cuplok = CUP,
        Cup = CUP,
        CupLock = CUP,
        Ring = RING,
        Ringlock = RING,
        Kwikstage = KWIK,
        CwHd48 = KWIK,
        [Description("All Systems")]
        All = 0,
        [Description("Cup-type")]
        CUP = 1,
        [Description("Ring-type")]
        RING = 2,
        [Description("Kwikstage")]
        KWIK = 4,
        Other = 8,
        SmartStar = 16,
        SmartStarConnectInterior = 32,
        None = All,
        BigBlue = 64,
        Command = 128,
        Frame = 256,
        LockingKwik = 512,
        MOD_SAFE = 1024,
        SquareRm = 2048,
        /// <summary>
        /// Members from TS4 on are written as shifts, from 1 &lt;&lt; 12 = 4096 up to Unknown at 1
        /// &lt;&lt; 14 = 16384. This continues the single-bit series after SquareRm (2048).
        /// </summary>
        TS4 = 1 << 12,
        Tube = 1 << 13,
        Unknown = 1 << 14,
    }

    /// <summary>
    /// Inside and Outside alias In (1) and Out (2). Both is In + Out = 3, the same as In | Out, so
    /// HasFlag(In) and HasFlag(Out) are true for Both. Left (4) and Right (8) are further bits.
    /// </summary>
    [Flags]
    public enum StructureSide
    {
        Inside = In,
        Outside = Out,
        None = 0,
        [Description("Interior (Working) Side")]
        In = 1,
        [Description("Exterior Side")]
        Out = 2,
        [Description("Both Sides")]
        Both = In + Out,
        Left = 4,
        Right = 8,
    }

    /// <summary>
    /// Default is 0. StraightRun is Birdcage + 1 = 3, which holds the Birdcage bit (2) plus bit 1,
    /// so HasFlag(Birdcage) is true for StraightRun and its alias Wall. The other members are
    /// single bits from Circular (4) to Rectangular (1 &lt;&lt; 14 = 16384). BoilerScaffold, Round
    /// and TOWERS alias Boiler, Circular and StairTower.
    /// </summary>
    [Flags]
    public enum StructureType
    {
        BoilerScaffold = Boiler,
        Wall = StraightRun,
        Round = Circular,
        TOWERS = StairTower,
        Default = 0,
        Birdcage = 2,
        [Description("Wall Scaffold")]
        StraightRun = Birdcage + 1,
        [Description("Circular Scaffold")]
        Circular = 4,
        [Description("Stair Tower")]
        StairTower = 8,
        [Description("Boiler Scaffold")]
        Boiler = 16,
        Rolling = 32,
        Hanging = 64,
        Cantilever = 128,
        Gable = 1024,
        Bridge = 2048,
        Buttress = 4096,
        Other = 1 << 13,
        Rectangular = 1 << 14,
    }

    /// <summary>
    /// Not [Flags], so the numbers are identifiers rather than bits: the leg-count members take
    /// values between 4 and 80, and the rest run from 100 to 117 in sequence. A cast from any int
    /// compiles and runs even when no member has that value; Enum.IsDefined tells whether the value
    /// is a declared member.
    /// </summary>
    public enum StairTowerType
    {
        Default = 0,
        Compact4Leg = 4,
        Compact4LegStacked = 40,
        FullBay4LegStacked = 41,
        FullBay6Leg = 6,
        Compact8Leg = 8,
        FullBay8LegStacked = 80,
        FullBay10Leg = 10,
        FullBay12Leg = 12,
        FullBay14Leg = 14,
        FullBay16Leg = 16,
        CupLock = 100,
        Kwikstage = 101,
        Compact10 = 102,
        Compact12 = 103,
        Compact14 = 104,
        Compact16 = 105,
        Compact8 = 106,
        Compact8Stacked = 107,
        CompactHalf = 108,
        CompactHalfStacked = 109,
        CompactPlain = 110,
        FourDouble = 111,
        FourDoubleWide = 112,
        FullBay = 113,
        SingleRun = 114,
        TwoByFour = 115,
        TwoRun = 116,
        Walkway = 117,
    }

    /// <summary>
    /// Not [Flags], although the members up to PlatformStair are powers of two (1 to 128). BuiltIn,
    /// Compact and InBay then continue as 129, 130 and 131 and contain the 128 bit, so a bitwise
    /// test for PlatformStair is true for them too.
    /// </summary>
    public enum StairLandingType
    {
        None = 0,
        [Description("Standard Bay")]
        ExternalBay = 1,
        [Description("Side Brackets")]
        SideBracket = 2,
        [Description("Inside Bay Platform")]
        InBayLandingDeck = 4,
        [Description("Stair Built-in Deck")]
        BuiltinDeck = 8,
        Draw = 16,
        ModularUnit = 32,
        Platform = 64,
        PlatformStair = 128,
        BuiltIn = 129,
        Compact = 130,
        InBay = 131,
    }

    /// <summary>
    /// Exclusive arrangements with explicit values 0 to 2; Alternating is the default.
    /// </summary>
    public enum StairwayArrangement
    {
        Alternating = 0,
        Stacked = 1,
        HeavyDuty = 2
    }

    /// <summary>
    /// One feature per side, numbered 0 to 11. Not [Flags], so a side holds a single feature value,
    /// and None (0) is the default.
    /// </summary>
    public enum SideOptionsFeature
    {
        None = 0,
        Ledger = 1,
        Guardrail = 2,
        ToeBoard = 3,
        VerticalBrace = 4,
        SideBracket = 5,
        Tie = 6,
        Netting = 7,
        StairGuardrail = 8,
        BuildingSide = 9,
        LoadingSide = 10,
        Disabled = 11,
    }

    /// <summary>
    /// Rosette is Ring + 0, giving it the same value 1 as Ring and the alias Standard. CupGroup
    /// aliases Cup (2), and Default aliases None (0). The other members are each one bit up to 512,
    /// so node kinds can be combined, for example Ring | Double = 9.
    /// </summary>
    [Flags]
    public enum VerticalNodeTypes
    {
        // the newer names first: ToString of a [Flags] enum gives the name declared last, so the older names stay in stored data
        Standard = Ring,
        CupGroup = Cup,
        None = 0,
        Ring = 1,
        Rosette = Ring + 0,
        Cup = 2,
        Pocket = 4,
        Double = 8,
        Clamp = 16,
        Default = None,
        Cuplock = 32,
        Disc = 64,
        Other = 128,
        Plank = 256,
        Ringlock = 512,
    }

    /// <summary>
    /// Vertical is 0, so it is the default and the value left when no other bit is set.
    /// HasFlag(Vertical) is true for every value, so it cannot detect a vertical ladder. Unlike
    /// most enums here, None is a bit of its own (64) rather than 0. Default aliases Vertical, and
    /// Hook aliases HookOn.
    /// </summary>
    [Flags]
    public enum LadderTypes
    {
        [Description("Vertical")]
        Vertical = 0,
        [Description("Inclined")]
        Inclined = 1,
        [Description("Hook-on")]
        HookOn = 2,
        [Description("Access Deck Built-in")]
        BuiltIn = 4,
        BracketOnly = 8,
        Default = Vertical,
        Either = Inclined, // the flag that tells an inclined ladder from a vertical one (HasLadderType)
        Hook = HookOn,
        None = 64,
    }

    /// <summary>
    /// Ladder run add-ons are single bits from 1 to 128. A run with a cage and an external gate is
    /// 2 | 32 = 34, and None (0) means no add-on.
    /// </summary>
    [Flags]
    public enum LadderRunAddOn
    {
        None = 0,
        [Description("Side Bracket Rest Deck")]
        SideBracket = 1,
        [Description("Ladder Cage")]
        LadderCage = 2,
        [Description("Tube & Clamp Cage")]
        TubeClampCage = 4,
        [Description("Vertical Tube Support")]
        VerticalTubeSupport = 8,
        [Description("Horizontal Tube Supports")]
        HorizontalTubeSupports = 16,
        [Description("External Access Gate")]
        ExternalAccessGate = 32,
        [Description("Internal Access Gate")]
        InternalAccessGate = 64,
        [Description("External Ladder Bracket")]
        ExternalLadderBracket = 128
    }

    /// <summary>
    /// None is 0 and carries the fully-open label, so an unset value reads as open access. The rest
    /// are single bits up to 2048, and Gate aliases SwingGate (1).
    /// </summary>
    [Flags]
    public enum OutsideLadderAccessTypes
    {
        // the newer names first: ToString of a [Flags] enum gives the name declared last, so the older names stay in stored data
        Gate = SwingGate,
        [Description("Fully Open")]
        None = 0,
        [Description("Swing Gate")]
        SwingGate = 1,
        [Description("Double Swing Gate")]
        DoubleSwingGate = 2,
        [Description("Full Guardrails (Closed)")]
        Closed = 4,
        [Description("Partially Open (No Gate)")]
        SplitSide = 8,
        [Description("Tube and Clamp Gate")]
        TubeClampGate = 16,
        [Description("Handrail Only")]
        Handrail = 32,
        [Description("Drop Arm")]
        DropArmGate = 64,
        Ladder = 128,
        Mobile = 256,
        Steps = 512,
        Swing = 1024,
        Walkthrough = 2048,
    }
    
    /// <summary>
    /// Sides of a bay as bits T (1), L (2), B (4) and R (8), with Outside (16) and XYZNeg (32) as
    /// further bits. The other names alias the four side bits: Front, South, Ledger, Bottom and
    /// FRONT give 1; Left, West, Two and LEFT give 2; Back, North, Tie, Top and BACK give 4; Right,
    /// East, Four and RIGHT give 8. Two sides combine, for example Front | Back = 5.
    /// </summary>
    [Flags]
    public enum LayoutSides
    {
        None = 0,
        // the newer names first: ToString of a [Flags] enum gives the name declared last, so the older names stay in stored data
        BACK = Back,
        East = Right,
        FRONT = Front,
        Four = Right,
        LEFT = Left,
        Ledger = Front,
        NONE = None,
        North = Back,
        RIGHT = Right,
        South = Front,
        Tie = Back,
        Two = Left,
        West = Left,
        Front = T,
        Left = L,
        Back = B,
        Right = R,
        // the side of the top corners (TopLeft, TopRight) is the back
        Top = Back,
        Bottom = Front,
        [Description("T-side")]
        T = 1,
        [Description("L-side")]
        L = 2,
        [Description("B-side")]
        B = 4,
        [Description("R-side")]
        R = 8,
        Outside = 16,
        XYZNeg = 32,
    }
    
    /// <summary>
    /// Corner bits start at 16 (TR 16, TL 32, BL 64, BR 128), so they do not overlap the four side
    /// bits T, L, B and R (1 to 8) of LayoutSides when both are held as ints. None and NONE are 0.
    /// </summary>
    [Flags]
    public enum LayoutCorners
    {
        None = 0,
        // the newer names first: ToString of a [Flags] enum gives the name declared last, so the older names stay in stored data
        BackLeft = TopLeft,
        BackRight = TopRight,
        FrontLeft = BottomLeft,
        FrontRight = BottomRight,
        // a bay's base point (NW, One) is its bottom-left corner; SupportRight, SupportLeft, RearRight, RearLeft go round the
        // bay in turn (BracketBay.UpdateTransform places them so)
        NE = BottomRight,
        NONE = None,
        NW = BottomLeft,
        One = BottomLeft,
        RearRight = TopLeft,
        RearLeft = TopRight,
        SupportLeft = BottomLeft,
        SupportRight = BottomRight,
        TopRight = TR,
        TopLeft = TL,
        BottomLeft = BL,
        BottomRight = BR,
        [Description("T/R Corner")]
        TR = 16,
        [Description("T/L Corner")]
        TL = 32,
        [Description("B/L Corner")]
        BL = 64,
        [Description("B/R Corner")]
        BR = 128
    }
    
    /// <summary>
    /// In (1) and Out (2) are the base bits. Inside, Internal and Start alias In, while External,
    /// Outside and End alias Out. Both is 3, equal to In | Out. The remaining members are single
    /// bits from Center (4) to Right (512).
    /// </summary>
    [Flags]
    public enum LayoutPlacement
    {
        None = 0,
        // the newer names first: ToString of a [Flags] enum gives the name declared last, so the older names stay in stored data
        External = Out,
        Inside = In,
        Internal = In,
        Outside = Out,
        Start = In,
        End = Out,
        [Description("Inside/Left")]
        In = 1,
        [Description("Outside/Right")]
        Out = 2,
        [Description("Both Sides")]
        Both = 3,
        Center = 4,
        Back = 8,
        InGrid = 16,
        InGridMirror = 32,
        OutGrid = 64,
        OutGridMirror = 128,
        Related = 256,
        Right = 512,
    }

    /// <summary>
    /// Start (1) and End (2) are the base bits, Both (3) is their union, and Middle (4) is a
    /// separate bit. Left, START and Side1 resolve to Start; Right, East, END and Side2 to End;
    /// Center and MIDDLE to Middle; Default and NONE to None (0). NextBay, PrevBay and UpstreamSide
    /// add bits 8, 16 and 32.
    /// </summary>
    [Flags]
    public enum LayoutPosition
    {
        Center = Middle,
        Default = None,
        END = End,
        East = End,
        Left = Start,
        MIDDLE = Middle,
        NONE = None,
        Right = End,
        START = Start,
        Side1 = Start,
        Side2 = End,
        None = 0,
        Start = 1,
        End = 2,
        Both = 3,
        Middle = 4,
        NextBay = 8,
        PrevBay = 16,
        UpstreamSide = 32,
    }
    
    /// <summary>
    /// Values come from declaration order, ZYX 0 through XYZ 5, so reordering the list changes what
    /// a stored integer means.
    /// </summary>
    public enum RotationOrder
    {
        ZYX,
        ZXY,
        YZX,
        YXZ,
        XZY,
        XYZ
    }

    /// <summary>
    /// Centered, Edge and Custom take 0, 1 and 2 implicitly; DeliveryLine and WallCenter continue
    /// explicitly with 3 and 4.
    /// </summary>
    public enum RefLineJustification
    {
        Centered,
        Edge,
        Custom,
        DeliveryLine = 3,
        WallCenter = 4,
    }

    /// <summary>
    /// None to Alum take 0 to 3 by position, and the explicit 4 to 7 follow on, so no two members
    /// share a value.
    /// </summary>
    public enum ToeBoardType
    {
        None,
        Steel,
        Wood,
        Alum,
        CoverPlate = 4,
        KickMesh = 5,
        Kickplate = 6,
        Toeboard = 7,
    }

    /// <summary>
    /// Bay categories as bits. AllBays is 0 and carries the all-bays display text, and None aliases
    /// it. The names declared first are aliases, for example Ladders → BaysWithLadder (64), with
    /// both Cantilever and ModifiedBay → CantileverBays (4). Regular and stair bays together are 1
    /// | 16 = 17.
    /// </summary>
    [Flags]
    public enum MetricsBayTypes
    {
        Bracket = SideBrackets,
        Cantilever = CantileverBays,
        Connector = ConnectorBays,
        Hanging = HangingBays,
        Ladders = BaysWithLadder,
        Landings = StairLandingBays,
        ModifiedBay = CantileverBays,
        None = AllBays,
        Regular = RegularBays,
        Stair = StairwayBays,
        StandardBay = RegularBays,
        [Description("All Bays")]
        AllBays = 0,
        [Description("Regular Bays")]
        RegularBays = 1,
        [Description("Connector Bays")]
        ConnectorBays = 2,
        [Description("Cantilever Bays")]
        CantileverBays = 4,
        [Description("Bracket Bays")]
        SideBrackets = 8,
        [Description("Stair Bays")]
        StairwayBays = 16,
        [Description("Stair Landing Bays")]
        StairLandingBays = 32,
        [Description("Bays with Ladders")]
        BaysWithLadder = 64,
        [Description("Hanging Bays")]
        HangingBays = 128,
    }

    /// <summary>
    /// Not [Flags]: each quantity has an identifying number. The first block runs in tens from
    /// TotalPieces (10) to TotalPlankedLevels (180), with related quantities in consecutive slots,
    /// such as 80 to 83 and 140 to 142. The upper-case names at the top alias these members, for
    /// example TOTAL_WEIGHT → TotalWeight (20).
    /// </summary>
    public enum MetricsQuantityType
    {
        EXTERNAL_SURFACE_AREA = ExternalSurfaceArea,
        MAX_BAY_HEIGHT = MaxBayHeight,
        MAX_LEG_LENGTH = MaxLegLength,
        SCAFFOLD_HEIGHT = ScaffoldHeight,
        TOTAL_BAYS = TotalBays,
        TOTAL_LEG_LENGTH = TotalLegLength,
        TOTAL_LEVEL_LENGTH = TotalLevelLength,
        TOTAL_NETTING_AREA = TotalNettingArea,
        TOTAL_PIECES = TotalPieces,
        TOTAL_PLANK_LENGTH = TotalPlankLength,
        TOTAL_STAIR_TOWER_HEIGHT = TotalStairTowerHeight,
        TOTAL_TOEBOARD_LENGTH = TotalToeBoardLength,
        TOTAL_VOLUME = TotalVolume,
        TOTAL_WEIGHT = TotalWeight,
        WORKING_SURFACE_AREA = WorkingSurfaceArea,
        [Description("")]
        None = 0,
        [Description("Total Pieces")]
        TotalPieces = 10,
        [Description("Total Weight")]
        TotalWeight = 20,
        [Description("Total Volume")]
        TotalVolume = 30,
        [Description("Total Leg Length")]
        TotalLegLength = 40,
        [Description("Total Decking Area")]
        TotalDeckingArea = 50,
        [Description("Working Surface Area")]
        WorkingSurfaceArea = 60,
        [Description("External Surface Area")]
        ExternalSurfaceArea = 70,
        [Description("Highest Elevation")]
        MaxElevation = 80,
        [Description("Tallest Bay Height")]
        MaxBayHeight = 81,
        [Description("Lowest Elevation")]
        MinElevation = 82,
        [Description("Scaffold Height")]
        ScaffoldHeight = 83,
        [Description("Longest Vertical Length")]
        MaxLegLength = 90,
        [Description("Total Vertical Ladder Length")]
        TotalVerticalLadderLength = 100,
        [Description("Total Stair-tower Height")]
        TotalStairTowerHeight = 110,
        [Description("Total Linear Bay Length")]
        TotalBayLength = 120,
        [Description("Total Linear Level Length")]
        TotalLevelLength = 130,
        [Description("Total Linear Deck Level Length")]
        TotalDeckLength = 140,
        [Description("Total Toe-board Length")]
        TotalToeBoardLength = 141,
        [Description("Total Plank Length")]
        TotalPlankLength = 142,
        [Description("Total Netting Area")]
        TotalNettingArea = 150,
        [Description("Total Number of Bays")]
        TotalBays = 160,
        [Description("Total Number of Levels")]
        TotalLevels = 170,
        [Description("Total Number of Planked Levels")]
        TotalPlankedLevels = 180,
        /// <summary>
        /// Weight aliases TotalWeight (20) and repeats its display text, so both names parse to the
        /// same quantity.
        /// </summary>
        [Description("Total Weight")]
        Weight = TotalWeight,
        /// <summary>
        /// From 1000 the numbers form a second block. Each alias in this block resolves to a member
        /// of the first block rather than taking a number of its own, for example BayCount →
        /// TotalBays (160) and MAX_TOP_ELEVATION → MaxElevation (80). The explicit numbers around
        /// those aliases, such as BillOfMaterials (1033), stay where they are written.
        /// </summary>
        Workpack = 1000,
        Files = 1001,
        Hours = 1002,
        Length = 1003,
        Distance = 1004,
        Height = 1005,
        Count = 1006,
        Effort = 1007,
        CumulativeEffort = 1008,
        Value = 1009,
        EarnedValue = 1010,
        Production = 1011,
        CumulativeProduction = 1012,
        HoursRemaining = 1013,
        Points = 1014,
        EarnedPoints = 1015,
        RemainingPoints = 1016,
        HoursPerUnit = 1017,
        BayFabAuthorized = 1018,
        BayErectionAuthorized = 1019,
        ChangeOrders = 1020,
        BaseArea = 1021,
        BayCount = TotalBays,
        BayDeckArea = TotalDeckingArea,
        BayDeckLength = TotalDeckLength,
        BayDecks = TotalPlankedLevels,
        BayExternalArea = ExternalSurfaceArea,
        BayLength = TotalBayLength,
        BayLevellength = TotalLevelLength,
        BayLevels = TotalLevels,
        BayNettingArea = TotalNettingArea,
        BayTotalVerticalLadderLength = TotalVerticalLadderLength,
        BayWorkingArea = WorkingSurfaceArea,
        BillOfMaterials = 1033,
        BoxArea = 1034,
        BracketBayTopSurfaceArea = 1035,
        CantileverBayTopSurfaceArea = 1036,
        ClearMeterage = 1037,
        ClearNetMeterage = 1038,
        ConnectorBayTopSurfaceArea = 1039,
        DeckingArea = TotalDeckingArea,
        ExposedFloorArea = 1041,
        ExposedTopSurfaceArea = 1042,
        FloorArea = 1043,
        LinearBayLength = TotalBayLength,
        LinearLevelLength = TotalLevelLength,
        LinearPlankedLevelLength = TotalDeckLength,
        MAX_TOP_ELEVATION = MaxElevation,
        MIN_BASE_ELEVATION = MinElevation,
        MaxScaffoldHeight = 1049,
        MaximumBayHeight = MaxBayHeight,
        MinLegLength = 1051,
        MinScaffoldHeight = 1052,
        NetMeterage = 1053,
        NettingArea = TotalNettingArea,
        NonConveyedPositions = 1055,
        NumberOfLevels = TotalPlankedLevels,
        OverallDepth = 1057,
        OverallHeight = 1058,
        OverallWidth = 1059,
        PieceCount = TotalPieces,
        PlankLength = TotalPlankLength,
        PlatformArea = 1062,
        PriceList = 1063,
        RegularBayTopSurfaceArea = 1064,
        ScaffoldElevationMax = MaxElevation,
        ScaffoldElevationMin = MinElevation,
        ShelvingArea = 1067,
        TOTAL_BAY_LEVELS = TotalLevels,
        TOTAL_BAY_LEVEL_LENGTH = TotalBayLength,
        TOTAL_DECK_AREA = TotalDeckingArea,
        TOTAL_DECK_LEVELS = TotalPlankedLevels,
        TOTAL_DECK_LEVEL_LENGTH = TotalDeckLength,
        TOTAL_LADDER_LENGTH = TotalVerticalLadderLength,
        ToeBoardLength = TotalToeBoardLength,
        TopSurfaceArea = 1075,
        TotalFloorArea = 1076,
        TotalHeight = 1077,
        TotalMeterage = 1078,
        TubeArea = 1079,
        UNKNOWN = None,
        VerticalLeg = TotalLegLength,
        Volume = TotalVolume,
    }

    /// <summary>
    /// Not [Flags], so the values are compared as whole numbers. Perimeter (5) holds the bits of
    /// OnlyAtTiePoints (1) and Alternate (4), so a bitwise test for Alternate would also be true
    /// for Perimeter.
    /// </summary>
    public enum PlanBraceConfig
    {
        None = 0,
        [Description("Only at Tie Points")]
        OnlyAtTiePoints = 1,
        [Description("Entire Tie Level")]
        EntireTieLevel = 2,
        Alternate = 4,
        Perimeter = 5,
    }

    /// <summary>
    /// Groups sit on round numbers, with their parts in the same hundred. DeckingPart 300 has Plank
    /// 301, ToeBoard 302, CornerDeck 303 and LiftOffLock 304; StairPart 400 has 401 to 405;
    /// LadderAccessPart 500 has 501 to 504; VerticalPart 600 has 601 to 606; BoilerPart 700 has 701
    /// to 704. Integer division of a part by 100, for example 303 / 100 = 3, gives the hundred of
    /// its group.
    /// </summary>
    public enum PartGroups
    {
        Braces = Brace,
        BuildingGroup = BuildingPartGroup,
        CustomObjects = CustomObject,
        DECK = DeckingPart,
        Horizontals = Horizontal,
        TOEBOARD = ToeBoard,
        Toeboards = ToeBoard,
        Unknown = None,
        None = 0,
        CustomObject = 1,
        Netting = 2,
        Clamp = 3,
        SillBoard = 4,
        BasePlate = 5,
        Tube = 10,
        PushPullTie = 20,
        LoadingGate = 30,
        Horizontal = 100,
        Brace = 200,
        /// <summary>
        /// FaceBrace and PlanBrace are written relative to Brace (200), giving 201 and 202, so
        /// changing Brace shifts both with it.
        /// </summary>
        FaceBrace = Brace + 1,
        PlanBrace = Brace + 2,
        DeckingPart = 300,
        Plank = DeckingPart + 1,
        ToeBoard = DeckingPart + 2,
        CornerDeck = DeckingPart + 3,
        LiftOffLock = DeckingPart + 4,
        StairPart = 400,
        Staircase = StairPart + 1,
        StairStringer = StairPart + 2,
        StairTread = StairPart + 3,
        StairHandrail = StairPart + 4,
        StairRestDeck = StairPart + 5,
        LadderAccessPart = 500,
        Ladder = LadderAccessPart + 1,
        LadderBracket = LadderAccessPart + 2,
        LadderCage = LadderAccessPart + 3,
        SwingGate = LadderAccessPart + 4,
        VerticalPart = 600,
        VerticalPost = VerticalPart + 1,
        VerticalAccess = VerticalPart + 2,
        BaseJack = VerticalPart + 3,
        ShoringHeader = VerticalPart + 4,
        Caster = VerticalPart + 5,
        BeamRider = VerticalPart + 6,
        BoilerPart = 700,
        BoilerBaseBeam = BoilerPart + 1,
        BoilerSupportFrame = BoilerPart + 2,
        BoilerThroatHeader = BoilerPart + 3,
        BoilerSupportChair = BoilerPart + 4,
        BuildingPart = 1000,
        BuildingPartGroup = 1100,
        /// <summary>
        /// PartGroup (10000), PartMod (20000), and AllGuardrails, Pins and ScaffoldMisc (20001 to
        /// 20003) lie above every hundred block. The alias names around them resolve to the blocks
        /// below, for example Stringer → StairStringer (402) and XBrace → FaceBrace (201).
        /// </summary>
        PartGroup = 10000,
        PartMod = 20000,
        Building = BuildingPart,
        Access = VerticalAccess,
        AllGuardrails = 20001,
        ClampSwivel = Clamp,
        Diagonal = FaceBrace,
        HandRail = StairHandrail,
        HoistableLadder = Ladder,
        HorizontalTubes = Tube,
        Horizontal_Tube = Tube,
        LadderHooks = LadderBracket,
        LadderSwingGate = SwingGate,
        LoadingDeckPlank = Plank,
        Pins = 20002,
        ScaffoldBrace = Brace,
        ScaffoldHorizontal = Horizontal,
        ScaffoldLiftOffPreventer = LiftOffLock,
        ScaffoldMisc = 20003,
        ScaffoldNetting = Netting,
        ScaffoldSwivel = Clamp,
        ScaffoldTie = PushPullTie,
        Stairway = Staircase,
        Stringer = StairStringer,
        SupportTube = Tube,
        Tread = StairTread,
        TubeHorizontal = Tube,
        Verticals = VerticalPost,
        XBrace = FaceBrace,
    }

    /// <summary>
    /// Top and Bottom take 1 and 2 by position after None (0), then Middle and Center are set to 4
    /// and 5. Not [Flags], so the values are compared as whole numbers.
    /// </summary>
    public enum VerticalAlignment
    {
        None = 0,
        Top,
        Bottom,
        Middle = 4,
        Center = 5,
    }

    /// <summary>
    /// The values are powers of two, but the enum has no [Flags]. A combined value such as PushPull
    /// | Column (3) matches no named member, so its ToString gives the number "3".
    /// </summary>
    public enum TieType
    {
        None = 0,
        [Description("Push/Pull Tie")]
        PushPull = 1,
        [Description("Column Tie")]
        Column = 2,
        [Description("Window Tie")]
        Window = 4,
        [Description("Reveal Tie")]
        Reveal = 8,
        [Description("Butt-wall")]
        ButtWall = 16,
        Tube = 32,
    }

    /// <summary>
    /// SI aliases Metric (0). Both names parse to the same value, and Metric is the default.
    /// </summary>
    public enum UnitSystem
    {
        Metric,
        US,
        SI = Metric,
    }

    /// <summary>
    /// Physical kinds are numbered by position from Distance (0) to Money (10). UnitLess is -1,
    /// with None, UNKNOWN and Undefined as aliases, so default(UnitType) is Distance, not UnitLess.
    /// Other aliases tie unit names to a kind: Meters, MM and Linear → Distance (0), Kilogram →
    /// Mass (2), Cubicmeter → Volume (7) and Squaremeter → Area (8).
    /// </summary>
    public enum UnitType
    {
        Distance,
        Time,
        Mass,
        Force,
        Temperature,
        Angle,
        Pressure,
        Volume,
        Area,
        Power,
        Money,
        UnitLess = -1,
        Weight = Mass,
        None = UnitLess,
        Meters = Distance,
        /// <summary>
        /// Feet (101) and Inches (102) are separate values, not aliases of Distance like Meters and
        /// Millimeters, so an equality test for Distance is false for them.
        /// </summary>
        Feet = 101,
        Inches = 102,
        FilesQty = 110,
        Count = 120,
        Length = Distance,
        Linear = Distance,
        UNKNOWN = UnitLess,
        BaseMetricsQty = 121,
        Btu = 122,
        MM = Distance,
        Millimeters = Distance,
        ModelSpace = 125,
        Cubicmeter = Volume,
        Kilogram = Mass,
        Meter = Distance,
        Squaremeter = Area,
        Undefined = UnitLess,
    }
}
