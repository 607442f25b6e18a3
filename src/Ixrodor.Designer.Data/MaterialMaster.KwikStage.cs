/*
 * Builds the material catalogue for the CwHd48 system type. Each part becomes one MaterialData
 * record holding its part number, description, nominal and actual sizes, weight, material group
 * and optional per-part options. The method fills a fresh list region by region. Many sizes are
 * derived from a shared 495mm bayLength and from the class members TubeSize and RingDia, and
 * timber board weights come from a 0.6 factor. Some part numbers repeat across groups, so the
 * entries that must stay distinct carry an explicit oldId. Once everything is added, each entry
 * still lacking an oldId gets MatIdPrefix plus its partNo, with the prefix repeated until no entry
 * already holds that id, and then the list is returned.
 */
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using Materials = Ixrodor.Exchange.Core.Materials;

namespace Ixrodor.Designer.Data {
    public partial class MaterialMaster {
        /// <summary>
        /// Each call creates new MaterialData objects in a new list, so a caller can change the
        /// result without affecting the result of another call. Entries are appended in a fixed
        /// order, region by region, and the returned list keeps that order. The loop at the end
        /// writes oldId on many entries, so the list is only complete once that loop has run.
        /// </summary>
        internal static List<MaterialData> GetKwikStageMaterials() {
            // This is the base module for the standards. Each standard's length is a whole
            // multiple of it, from 1x (495mm) to 6x (2970mm). Later entries also take their
            // heights from it; for example, a vertical brace with height 3d * bayLength is 1485mm
            // tall. Changing this value rescales all of these entries at once.
            FxValue bayLength = (FxValue)"495mm";
            // The list is filled only by the Add calls below, and the id loop at the end changes
            // nothing but oldId.
            List<MaterialData> materialData = new List<MaterialData>();
            // The entries pass this value as their systems field, which ties the whole catalogue
            // built here to the CwHd48 system type.
            var systemType = SystemTypes.CwHd48;

            #region Standards

            // For standards, length and actualLength are the same multiple of bayLength, so the
            // nominal and fitted lengths agree. Weight is a fixed quantity for each size, and
            // width is the shared TubeSize. This first entry uses bayLength itself, which is
            // 495mm.
            materialData.Add(new MaterialData { partNo = "KVP05", description = "Standard 0.5m", length = bayLength, actualLength = bayLength, weight = (FxValue)"3.5kg", width = TubeSize, materialGroup = MaterialGroup.StandardTube, systems = systemType});
            // From here the multiplier grows by one for each half metre in the description: 1.0m
            // is bayLength * 2 = 990mm, and 1.5m is bayLength * 3 = 1485mm.
            materialData.Add(new MaterialData { partNo = "KVP10", description = "Standard 1.0m", length = bayLength * 2, actualLength = bayLength * 2, weight = (FxValue)"6.23kg", width = TubeSize, materialGroup = MaterialGroup.StandardTube, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KVP15", description = "Standard 1.5m", length = bayLength * 3, actualLength = bayLength * 3, weight = (FxValue)"8.95kg", width = TubeSize, materialGroup = MaterialGroup.StandardTube, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KVP20", description = "Standard 2.0m", length = bayLength * 4, actualLength = bayLength * 4, weight = (FxValue)"11.57kg", width = TubeSize, materialGroup = MaterialGroup.StandardTube, systems = systemType});
            // The 2.5m standard is five bays, 5 * 495 = 2475mm. The same figure is the height used
            // later for five-bay parts.
            materialData.Add(new MaterialData { partNo = "KVP25", description = "Standard 2.5m", length = bayLength * 5, actualLength = bayLength * 5, weight = (FxValue)"14.4kg", width = TubeSize, materialGroup = MaterialGroup.StandardTube, systems = systemType});
            // Only the 3.0m standard and its spigotless twin carry node options. The spacing of
            // 495mm equals bayLength, so nodes repeat at the bay module. Starting 190mm in, five
            // spacings reach 190 + 5 * 495 = 2665mm, which is still inside the 2970mm length
            // (bayLength * 6).
            materialData.Add(new MaterialData { partNo = "KVP30", description = "Standard 3.0m", length = bayLength * 6, actualLength = bayLength * 6, weight = (FxValue)"17.12kg", width = TubeSize, materialGroup = MaterialGroup.StandardTube, systems = systemType, customOptions = new MaterialOptionsData { StartOffset = "190mm", Spacing = "495mm", NodeType = VerticalNodeTypes.Default } });

            #endregion

            #region Spigotless Standards

            // Spigotless standards repeat the plain standards' lengths and weights one for one.
            // They differ only in partNo, description and the SL_StandardTube group, so any size
            // change made above has to be repeated here.
            materialData.Add(new MaterialData { partNo = "KSLVP05", description = "Spigotless Standard 0.5m", length = bayLength, actualLength = bayLength, weight = (FxValue)"3.5kg", width = TubeSize, materialGroup = MaterialGroup.SL_StandardTube, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSLVP10", description = "Spigotless Standard 1.0m", length = bayLength * 2, actualLength = bayLength * 2, weight = (FxValue)"6.23kg", width = TubeSize, materialGroup = MaterialGroup.SL_StandardTube, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSLVP15", description = "Spigotless Standard 1.5m", length = bayLength * 3, actualLength = bayLength * 3, weight = (FxValue)"8.95kg", width = TubeSize, materialGroup = MaterialGroup.SL_StandardTube, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSLVP20", description = "Spigotless Standard 2.0m", length = bayLength * 4, actualLength = bayLength * 4, weight = (FxValue)"11.57kg", width = TubeSize, materialGroup = MaterialGroup.SL_StandardTube, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSLVP25", description = "Spigotless Standard 2.5m", length = bayLength * 5, actualLength = bayLength * 5, weight = (FxValue)"14.4kg", width = TubeSize, materialGroup = MaterialGroup.SL_StandardTube, systems = systemType});
            // This entry matches the plain 3.0m standard, including the same StartOffset, Spacing
            // and NodeType options.
            materialData.Add(new MaterialData { partNo = "KSLVP30", description = "Spigotless Standard 3.0m", length = bayLength * 6, actualLength = bayLength * 6, weight = (FxValue)"17.12kg", width = TubeSize, materialGroup = MaterialGroup.SL_StandardTube, systems = systemType, customOptions = new MaterialOptionsData { StartOffset = "190mm", Spacing = "495mm", NodeType = VerticalNodeTypes.Default } });

            #endregion

            #region Topper
            // The topper uses a fixed 245mm rather than a multiple of bayLength, and it goes in
            // the StandardTreadlessTube group.
            materialData.Add(new MaterialData { partNo = "KVPTOP", description = "Standard Topper", length = (FxValue)"245mm", actualLength = (FxValue)"245mm", weight = (FxValue)"2.41kg", width = TubeSize, materialGroup = MaterialGroup.StandardTreadlessTube, systems = systemType });
            #endregion

            #region Trim
            // The trim standard and the access standard share the StandardTrimBoard group and are
            // told apart by VerticalType in customOptions. Priority is 2 here and 1 on the access
            // standard.
            materialData.Add(new MaterialData { partNo = "KVPT20", description = "Trim Standard 2m", length = bayLength * 4, actualLength = bayLength * 4, weight = (FxValue)"9.45kg", width = TubeSize, materialGroup = MaterialGroup.StandardTrimBoard, systems = systemType, customOptions = new MaterialOptionsData { VerticalType = Materials.VerticalType.Trim, Priority = 2 }});
            #endregion

            #region Access Standard

            // The access standard's length is three bays (3 * 495 = 1485mm), while its
            // actualLength is a separate 1600mm. The modelled slot and the fitted size therefore
            // differ by 115mm.
            materialData.Add(new MaterialData { partNo = "KVPA16", description = "Access Standard 1.6m", length = bayLength * 3, actualLength = (FxValue)"1600mm", weight = (FxValue)"7.6kg", width = TubeSize, materialGroup = MaterialGroup.StandardTrimBoard, systems = systemType, customOptions = new MaterialOptionsData { VerticalType = Materials.VerticalType.Access, Priority = 1} });

            #endregion

            #region ScrewJacks

            // Both screw jacks share the same 600mm length, weight and 150mm width. Only the
            // group, Jack or SwivelJack, tells them apart.
            materialData.Add(new MaterialData { partNo = "KUSJ", description = "Universal ScrewJack W/ Base Plate", length = (FxValue)"600mm", actualLength = (FxValue)"600mm", weight = (FxValue)"6.5kg", width = (FxValue)"150.0mm", materialGroup = MaterialGroup.Jack, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSSJ", description = "Swivel ScrewJack 600mm", length = (FxValue)"600mm", actualLength = (FxValue)"600mm", weight = (FxValue)"6.5kg", width = (FxValue)"150.0mm", materialGroup = MaterialGroup.SwivelJack, systems = systemType});
            #endregion

            #region Timber Boards
            // Sole boards are the first entries to set a height as well as a width. Their
            // actualLength repeats the length in decimal form.
            materialData.Add(new MaterialData { partNo = "KSB05", description = "Sole board 500mm (Hardwood)", length = (FxValue)"500mm", actualLength = (FxValue)"500.0mm", weight = (FxValue)"4.0kg", width = (FxValue)"230.0mm", height = (FxValue)"38.0mm", materialGroup = MaterialGroup.SoleBoard, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSB12", description = "Sole board 1200mm (LVL)", length = (FxValue)"1200mm", actualLength = (FxValue)"1200.0mm", weight = (FxValue)"8.0kg", width = (FxValue)"230.0mm", height = (FxValue)"38.0mm", materialGroup = MaterialGroup.SoleBoard, systems = systemType });
            #endregion

            #region Ledgers
            // For ledgers, length is the nominal size that the bracketed imperial figure in the
            // description gives, and actualLength is a fixed millimetre value below it. For
            // example, the 1.2m ledger's 50in is 1270mm against an actual 1221mm, a gap of 49mm.
            materialData.Add(new MaterialData { partNo = "KL07", description = "Ledger 0.7m (2'6\")", length = (FxValue)"760mm", actualLength = (FxValue)"710mm", weight = (FxValue)"3.2kg", width = TubeSize, materialGroup = MaterialGroup.Ledger, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KL12", description = "Ledger 1.2m (4'2\")", length = (FxValue)"50in", actualLength = (FxValue)"1221mm", weight = (FxValue)"5.0kg", width = TubeSize, materialGroup = MaterialGroup.Ledger, systems = systemType});
            // 5ft is 1524mm, which sits 53mm above the 1471mm actual length. The 6ft and 8ft
            // ledgers below sit about 47mm to 48mm above theirs.
            materialData.Add(new MaterialData { partNo = "KL15", description = "Ledger 1.5m (5'0\")", length = (FxValue)"5ft", actualLength = (FxValue)"1471mm", weight = (FxValue)"5.9kg", width = TubeSize, materialGroup = MaterialGroup.Ledger, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KL18", description = "Ledger 1.8m (6'0\")", length = (FxValue)"6ft", actualLength = (FxValue)"1781mm", weight = (FxValue)"7.0kg", width = TubeSize, materialGroup = MaterialGroup.Ledger, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KL24", description = "Ledger 2.4m (8'0\")", length = (FxValue)"8ft", actualLength = (FxValue)"2391mm", weight = (FxValue)"9.2kg", width = TubeSize, materialGroup = MaterialGroup.Ledger, systems = systemType});
            // Only the 3.0m ledger computes its nominal length: the double 3050d is added to
            // TubeSize through FxValue's operator, while actualLength is written as 3050mm. The
            // steel board KSSB30 uses the same length expression.
            materialData.Add(new MaterialData { partNo = "KL30", description = "Ledger 3.0m (10'0\")", length = 3050d + TubeSize, actualLength = (FxValue)"3050mm", weight = (FxValue)"17.9kg", width = TubeSize, materialGroup = MaterialGroup.Ledger, systems = systemType});
            #endregion

            #region Transoms

            // Transoms reuse the ledger length pairs, such as 8ft with 2391mm. They set a 50mm
            // width and height, and each weighs more than the ledger of the same size (23.40kg
            // against 9.2kg at 2.4m). They go in the Modular group, and the 0.5m size has no
            // ledger counterpart.
            materialData.Add(new MaterialData { partNo = "KTR05", description = "Transom 0.5m (1'10\")", length = (FxValue)"22in", actualLength = (FxValue)"510mm", weight = (FxValue)"4.11kg", width = (FxValue)"50mm", height = (FxValue)"50mm", materialGroup = MaterialGroup.Modular, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KTR07", description = "Transom 0.7m (2'6\")", length = (FxValue)"760mm", actualLength = (FxValue)"710mm", weight = (FxValue)"5.75kg", width = (FxValue)"50mm", height = (FxValue)"50mm", materialGroup = MaterialGroup.Modular, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KTR12", description = "Transom 1.2m (4'2\")", length = (FxValue)"50in", actualLength = (FxValue)"1221mm", weight = (FxValue)"9.65kg", width = (FxValue)"50mm", height = (FxValue)"50mm", materialGroup = MaterialGroup.Modular, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KTR18", description = "Transom 1.8m (6'0\")", length = (FxValue)"6ft", actualLength = (FxValue)"1781mm", weight = (FxValue)"13.55kg", width = (FxValue)"50mm", height = (FxValue)"50mm", materialGroup = MaterialGroup.Modular, systems = systemType});
            // The 2.4m transom weighs more than twice the 1.2m one (23.40kg against 9.65kg), so
            // weight here is not a linear function of length.
            materialData.Add(new MaterialData { partNo = "KTR24", description = "Transom 2.4m (8'0\")", length = (FxValue)"8ft", actualLength = (FxValue)"2391mm", weight = (FxValue)"23.40kg", width = (FxValue)"50mm", height = (FxValue)"50mm", materialGroup = MaterialGroup.Modular, systems = systemType});

            // Return transoms copy the Modular transoms' sizes and add a 1.5m size at 10.0kg. Each
            // sets StairSupportType to SeeSpec in customOptions and carries a version string.
            materialData.Add(new MaterialData { partNo = "KRTR07", description = "Return Transom 0.7m (2'6\")", length = (FxValue)"760mm", actualLength = (FxValue)"710mm", weight = (FxValue)"5.75kg", width = (FxValue)"50mm", height = (FxValue)"50mm", materialGroup = MaterialGroup.ReturnTransom, systems = systemType, customOptions = new MaterialOptionsData { StairSupportType = Materials.StairSupportType.SeeSpec }, version = "6.5"});
            materialData.Add(new MaterialData { partNo = "KRTR12", description = "Return Transom 1.2m (4'2\")", length = (FxValue)"50in", actualLength = (FxValue)"1221mm", weight = (FxValue)"9.65kg", width = (FxValue)"50mm", height = (FxValue)"50mm", materialGroup = MaterialGroup.ReturnTransom, systems = systemType, customOptions = new MaterialOptionsData { StairSupportType = Materials.StairSupportType.SeeSpec }, version = "6.5"});
            materialData.Add(new MaterialData { partNo = "KRTR15", description = "Return Transom 1.5m (5'0\")", length = (FxValue)"5ft", actualLength = (FxValue)"1471mm", weight = (FxValue)"10.0kg", width = (FxValue)"50mm", height = (FxValue)"50mm", materialGroup = MaterialGroup.ReturnTransom, systems = systemType, customOptions = new MaterialOptionsData { StairSupportType = Materials.StairSupportType.SeeSpec }, version = "6.5"});
            materialData.Add(new MaterialData { partNo = "KRTR18", description = "Return Transom 1.8m (6'0\")", length = (FxValue)"6ft", actualLength = (FxValue)"1781mm", weight = (FxValue)"13.55kg", width = (FxValue)"50mm", height = (FxValue)"50mm", materialGroup = MaterialGroup.ReturnTransom, systems = systemType, customOptions = new MaterialOptionsData { StairSupportType = Materials.StairSupportType.SeeSpec }, version = "6.5"});

            // Ladder access transoms keep the nominal 50in or 6ft length but set actualLength to
            // 500mm or 700mm. They set no width and reuse the weights of the 1.2m and 1.8m
            // transoms.
            materialData.Add(new MaterialData { partNo = "KSMT12", description = "Ladder Access Transom 1.2m (4'2\")", length = (FxValue)"50in", actualLength = (FxValue)"500mm", weight = (FxValue)"9.65kg", height = (FxValue)"50mm", materialGroup = MaterialGroup.LadderAccessTransom, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSMT18", description = "Ladder Access Transom 1.8m (6'0\")", length = (FxValue)"6ft", actualLength = (FxValue)"700mm", weight = (FxValue)"13.55kg", height = (FxValue)"50mm", materialGroup = MaterialGroup.LadderAccessTransom, systems = systemType});

            // Mid transom sizes are written as expression strings rather than single quantities,
            // so the string conversion to FxValue has to accept arithmetic here. Read with
            // ordinary precedence, length is 2 * 9.5in + 3in = 22in, and actualLength subtracts
            // half of 1.9in to give 21.05in.
            materialData.Add(new MaterialData { partNo = "KSMTL2D2B", description = "Mid Transom Ledger/Deck 2 Board", length = (FxValue)"2 * 9.5in + 3in", actualLength = (FxValue)"2 * 9.5in + 3in - 1.9in / 2", weight = (FxValue)"5.0kg", height = TubeSize, materialGroup = MaterialGroup.MidTransom, systems = systemType});
            // The three-board version adds one more 9.5in board: 31.5in nominal and 30.55in
            // actual. The doubled space inside the string does not change the expression.
            materialData.Add(new MaterialData { partNo = "KSMTL2D3B", description = "Mid Transom Ledger/Deck 3 Board", length = (FxValue)"3 * 9.5in + 3in", actualLength = (FxValue)"3 * 9.5in + 3in -  1.9in / 2", weight = (FxValue)"5.0kg", height = TubeSize, materialGroup = MaterialGroup.MidTransom, systems = systemType});

            // The trap door transom spans two 9.5in boards (19in) in both lengths and has a 500mm
            // width. Like the hook-on ladders, it sets active explicitly.
            materialData.Add(new MaterialData { partNo = "KSTTD2D", description = "Trap Door Transom", length = (FxValue)"2 * 9.5in", actualLength = (FxValue)"2 * 9.5in", weight = (FxValue)"9.84kg", width = (FxValue)"500mm", materialGroup = MaterialGroup.TrapDoorTransoms, systems = systemType, active = true});

            // Tie bars pair the transom nominal lengths with their own actual lengths (740mm for
            // the 760mm slot, 1245mm for 50in). They weigh less than the transom of the same size.
            materialData.Add(new MaterialData { partNo = "KSTB07", description = "Tie Bar 0.7m (2'6\")", length = (FxValue)"760mm", actualLength = (FxValue)"740mm", weight = (FxValue)"2.04kg", width = (FxValue)"50.0mm", height = (FxValue)"50mm", materialGroup = MaterialGroup.TieBar, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSTB12", description = "Tie Bar 1.2m (4'2\")", length = (FxValue)"50in", actualLength = (FxValue)"1245mm", weight = (FxValue)"3.5kg", width = (FxValue)"50.0mm", height = (FxValue)"50mm", materialGroup = MaterialGroup.TieBar, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSTB15", description = "Tie Bar 1.5m (5'0\")", length = (FxValue)"5ft", actualLength = (FxValue)"1471mm", weight = (FxValue)"3.7kg", width = (FxValue)"50.0mm", height = (FxValue)"50mm", materialGroup = MaterialGroup.TieBar, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSTB18", description = "Tie Bar 1.8m (6'0\")", length = (FxValue)"6ft", actualLength = (FxValue)"1778mm", weight = (FxValue)"5kg", width = (FxValue)"50.0mm", height = (FxValue)"50mm", materialGroup = MaterialGroup.TieBar, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSTB24", description = "Tie Bar 2.4m (8'0\")", length = (FxValue)"8ft", actualLength = (FxValue)"2414mm", weight = (FxValue)"9kg", width = (FxValue)"50.0mm", height = (FxValue)"50mm", materialGroup = MaterialGroup.TieBar, systems = systemType});

            // Truss transoms are one bay tall (height = bayLength, 495mm). Their actualLength
            // subtracts 1.9in from the nominal length, so 6ft becomes 72in - 1.9in = 70.1in.
            materialData.Add(new MaterialData { partNo = "KTRT18", description = "Transom Truss 1.8m (6'0\")", length = (FxValue)"6ft", actualLength = (FxValue)"6ft - 1.9in", weight = (FxValue)"25.5kg", width = (FxValue)"50.0mm", height = bayLength, materialGroup = MaterialGroup.FrameTransom, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KTRT24", description = "Transom Truss 2.4m (8'0\")", length = (FxValue)"8ft", actualLength = (FxValue)"8ft - 1.9in", weight = (FxValue)"32.35kg", width = (FxValue)"50mm", height = bayLength, materialGroup = MaterialGroup.FrameTransom, systems = systemType});
            // The heavy duty transom keeps the truss lengths but uses a fixed 135mm height instead
            // of a bay.
            materialData.Add(new MaterialData { partNo = "KTRHD24", description = "Transom Heavy Duty 2.4m (8'0\")", length = (FxValue)"8ft", actualLength = (FxValue)"8ft - 1.9in", weight = (FxValue)"26kg", width = (FxValue)"50mm", height = (FxValue)"135mm", materialGroup = MaterialGroup.FrameTransom, systems = systemType});

            // The loading bay transom shares the FrameTransom group with the trusses. It is the
            // only one in that group with customOptions, setting BridgingBeamType None and
            // Priority 2 on a 100mm by 500mm section.
            materialData.Add(new MaterialData { partNo = "KLBTR24", description = "Loading Bay Transom 2.4m (8'0\")", length = (FxValue)"8ft", actualLength = (FxValue)"2391mm", weight = (FxValue)"27.8kg", width = (FxValue)"100mm", height = (FxValue)"500mm", materialGroup = MaterialGroup.FrameTransom, systems = systemType, customOptions = new MaterialOptionsData { BridgingBeamType = Materials.BridgingBeamType.None, Priority = 2 }});
            // The gate's width and height are both twice bayLength (990mm) less the double 50d,
            // with the subtraction done by FxValue's operator.
            materialData.Add(new MaterialData { partNo = "KLBG24", description = "Loading Bay Gate 2.4m (8'0\")", length = (FxValue)"8ft", actualLength = (FxValue)"2391mm", weight = (FxValue)"30.0kg", width = bayLength * 2 - 50d, height = bayLength * 2 - 50d, materialGroup = MaterialGroup.LoadingBayGate, systems = systemType });

            #endregion

            #region Bridging Ledgers

            // Bridging ledgers are one bay tall, 33.5mm wide, and subtract 1.9in from their
            // nominal length in feet, so 12ft becomes 142.1in.
            materialData.Add(new MaterialData { partNo = "KSBL06", description = "Bridging Ledger 1.8m (6'0\")", length = (FxValue)"6ft", actualLength = (FxValue)"6ft - 1.9in", weight = (FxValue)"25.5kg", width = (FxValue)"33.5mm", height = bayLength, materialGroup = MaterialGroup.BridgingLedger, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSBL12", description = "Bridging Ledger 3.6m (12'0\")", length = (FxValue)"12ft", actualLength = (FxValue)"12ft - 1.9in", weight = (FxValue)"41.15kg", width = (FxValue)"33.5mm", height = bayLength, materialGroup = MaterialGroup.BridgingLedger, systems = systemType});
            // The 4.8m bridging ledger carries an explicit oldId, so the id loop at the end keeps
            // that id instead of building one from KSBL16.
            materialData.Add(new MaterialData { partNo = "KSBL16", oldId = "~KBRL16", description = "Bridging Ledger 4.8m (16'0\")", length = (FxValue)"16ft", actualLength = (FxValue)"16ft - 1.9in", weight = (FxValue)"55.0kg", width = (FxValue)"33.5mm", height = bayLength, materialGroup = MaterialGroup.BridgingLedger, systems = systemType});

            // Steel ladder beams use the same 1.9in deduction as the bridging ledgers, with a
            // 400mm height. customOptions.Material records Steel.
            materialData.Add(new MaterialData { partNo = "KBRL14", description = "Ladder Beam Steel 4.2m (14'0\")", length = (FxValue)"14ft", actualLength = (FxValue)"14ft - 1.9in", weight = (FxValue)"49.86kg", width = (FxValue)"33.5mm", height = (FxValue)"400mm", materialGroup = MaterialGroup.LadderBeamSteel, systems = systemType, customOptions = new MaterialOptionsData { Material = Materials.ConstructMaterial.Steel } });
            materialData.Add(new MaterialData { partNo = "KBRL21", description = "Ladder Beam Steel 6.3m (21'0\")", length = (FxValue)"21ft", actualLength = (FxValue)"21ft - 1.9in", weight = (FxValue)"74.8kg", width = (FxValue)"33.5mm", height = (FxValue)"400mm", materialGroup = MaterialGroup.LadderBeamSteel, systems = systemType, customOptions = new MaterialOptionsData { Material = Materials.ConstructMaterial.Steel } });

            // Aluminium ladder beams sit in the same LadderBeamSteel group as the steel ones and
            // are told apart only by Material = Aluminium. Their metric lengths have no deduction,
            // so length equals actualLength.
            materialData.Add(new MaterialData { partNo = "KSALB400", description = "Ladder Beam Alum. 4.0m", length = (FxValue)"4m", actualLength = (FxValue)"4m", weight = (FxValue)"16.6kg", width = (FxValue)"33.5mm", height = (FxValue)"400mm", materialGroup = MaterialGroup.LadderBeamSteel, systems = systemType, customOptions = new MaterialOptionsData { Material = Materials.ConstructMaterial.Aluminium } });
            // The 6.0m and 8.0m aluminium beams also set version; the 4.0m beam above does not.
            materialData.Add(new MaterialData { partNo = "KSALB600", description = "Ladder Beam Alum. 6.0m", length = (FxValue)"6m", actualLength = (FxValue)"6m", weight = (FxValue)"25.2kg", width = (FxValue)"33.5mm", height = (FxValue)"400mm", materialGroup = MaterialGroup.LadderBeamSteel, systems = systemType, customOptions = new MaterialOptionsData { Material = Materials.ConstructMaterial.Aluminium }, version = "6.2" });
            materialData.Add(new MaterialData { partNo = "KSALB800", description = "Ladder Beam Alum. 8.0m", length = (FxValue)"8m", actualLength = (FxValue)"8m", weight = (FxValue)"32.7kg", width = (FxValue)"33.5mm", height = (FxValue)"400mm", materialGroup = MaterialGroup.LadderBeamSteel, systems = systemType, customOptions = new MaterialOptionsData { Material = Materials.ConstructMaterial.Aluminium }, version = "6.2" });

            #endregion

            #region Mesh Guard

            // Mesh guards are two bays tall (bayLength * 2 = 990mm) and set no width. They deduct
            // 1.9in from the nominal length, so 50in becomes 48.1in.
            materialData.Add(new MaterialData { partNo = "KMG12", description = "Mesh Guard 1.2m (4'2\")", length = (FxValue)"50in", actualLength = (FxValue)"50in - 1.9in", weight = (FxValue)"10.8kg", height = bayLength * 2, materialGroup = MaterialGroup.MeshGuard, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KMG15", description = "Mesh Guard 1.5m (5'0\")", length = (FxValue)"5ft", actualLength = (FxValue)"5ft - 1.9in", weight = (FxValue)"12.7kg", height = bayLength * 2, materialGroup = MaterialGroup.MeshGuard, systems = systemType });
            materialData.Add(new MaterialData { partNo = "KMG18", description = "Mesh Guard 1.8m (6'0\")", length = (FxValue)"6ft", actualLength = (FxValue)"6ft - 1.9in", weight = (FxValue)"14.5kg", height = bayLength * 2, materialGroup = MaterialGroup.MeshGuard, systems = systemType });
            materialData.Add(new MaterialData { partNo = "KMG24", description = "Mesh Guard 2.4m (8'0\")", length = (FxValue)"8ft", actualLength = (FxValue)"8ft - 1.9in", weight = (FxValue)"19kg", height = bayLength * 2, materialGroup = MaterialGroup.MeshGuard, systems = systemType });

            #endregion

            #region Side Brackets

            // For side brackets, length is the bracket's reach plus half of TubeSize (245d +
            // TubeSize / 2d), and actualLength is the bare reach. Because the divisor 2d is a
            // double, the halving is not integer division. The 1B bracket uses
            // BracketType.Standard with zero height; the 2B, 3B and 4B use CwBptFb.
            materialData.Add(new MaterialData { partNo = "KSS1B", description = "Side Bracket 1B", length = 245d + TubeSize / 2d, actualLength = (FxValue)"245mm", height = (FxValue)"0", weight = (FxValue)"2.27kg", width = TubeSize, materialGroup = MaterialGroup.Bracket, systems = systemType, customOptions = new MaterialOptionsData { BracketType = Materials.BracketType.Standard } });
            materialData.Add(new MaterialData { partNo = "KSS2B", description = "Side Bracket 2B", length = 515d + TubeSize / 2d, actualLength = (FxValue)"515mm", height = (FxValue)"375mm", weight = (FxValue)"7.26kg", width = TubeSize, materialGroup = MaterialGroup.Bracket, systems = systemType, customOptions = new MaterialOptionsData { BracketType = Materials.BracketType.CwBptFb } });
            materialData.Add(new MaterialData { partNo = "KSS3B", description = "Side Bracket 3B", length = 742d + TubeSize / 2d, actualLength = (FxValue)"742mm", height = (FxValue)"370mm", weight = (FxValue)"13.38kg", width = TubeSize, materialGroup = MaterialGroup.Bracket, systems = systemType, customOptions = new MaterialOptionsData { BracketType = Materials.BracketType.CwBptFb } });
            // The 4B bracket reverses the pattern: length is the plain 914mm, and actualLength
            // subtracts half of RingDia (914d - RingDia / 2d).
            materialData.Add(new MaterialData { partNo = "KSS4B", description = "Side Bracket 4B", length = (FxValue)"914mm", actualLength = 914d - RingDia / 2d, height = (FxValue)"500mm", weight = (FxValue)"16.56kg", width = TubeSize, materialGroup = MaterialGroup.Bracket, systems = systemType, customOptions = new MaterialOptionsData { BracketType = Materials.BracketType.CwBptFb } });

            // Spigot brackets go in the FlipBracket group without customOptions. Their lengths
            // reuse transom nominal sizes (22in, 760mm), while actualLength matches the reach of
            // the plain brackets. The 3B spigot version is 500mm high against 370mm for the plain
            // 3B.
            materialData.Add(new MaterialData { partNo = "KSS2BWS", description = "Side Bracket 2B W/ Spigot", length = (FxValue)"22in", actualLength = (FxValue)"515mm", height = (FxValue)"375mm", weight = (FxValue)"7.26kg", width = TubeSize, materialGroup = MaterialGroup.FlipBracket, systems = systemType });
            materialData.Add(new MaterialData { partNo = "KSS3BWS", description = "Side Bracket 3B W/ Spigot", length = (FxValue)"760mm", actualLength = (FxValue)"742mm", height = (FxValue)"500mm", weight = (FxValue)"13.38kg", width = TubeSize, materialGroup = MaterialGroup.FlipBracket, systems = systemType });
            materialData.Add(new MaterialData { partNo = "KSS4BWS", description = "Side Bracket 4B W/ Spigot", length = (FxValue)"914mm", actualLength = 914d - RingDia / 2d, height = (FxValue)"500mm", weight = (FxValue)"16.56kg", width = TubeSize, materialGroup = MaterialGroup.FlipBracket, systems = systemType });

            #endregion

            #region Vertical Braces

            // For vertical braces, height counts bays and length holds the horizontal slot.
            // actualLength is close to the diagonal of the two: sqrt(760² + 1485²) ≈ 1668, which
            // is the 1668mm here.
            materialData.Add(new MaterialData { partNo = "KFSB17", description = "Vertical Brace 1.7m", length = (FxValue)"760mm", actualLength = (FxValue)"1668mm", height = 3d * bayLength, weight = (FxValue)"6.4kg", width = TubeSize, materialGroup = MaterialGroup.VarFrameBrace, systems = systemType});
            // The same check holds here: 50in is 1270mm, and sqrt(1270² + 1485²) ≈ 1954, against
            // the listed 1955mm.
            materialData.Add(new MaterialData { partNo = "KFSB20", description = "Vertical Brace 2.0m", length = (FxValue)"50in", actualLength = (FxValue)"1955mm", height = 3d * bayLength, weight = (FxValue)"8kg", width = TubeSize, materialGroup = MaterialGroup.VarFrameBrace, systems = systemType });
            // The 2.7m and 3.2m braces are four bays tall (4d * bayLength = 1980mm).
            materialData.Add(new MaterialData { partNo = "KFSB27", description = "Vertical Brace 2.7m", length = (FxValue)"6ft", actualLength = (FxValue)"2695mm", height = 4d * bayLength, weight = (FxValue)"8.9kg", width = TubeSize, materialGroup = MaterialGroup.VarFrameBrace, systems = systemType });
            materialData.Add(new MaterialData { partNo = "KFSB32", description = "Vertical Brace 3.2m", length = (FxValue)"8ft", actualLength = (FxValue)"3140mm", height = 4d * bayLength, weight = (FxValue)"11.95kg", width = TubeSize, materialGroup = MaterialGroup.VarFrameBrace, systems = systemType });
            // The 3.6m brace reuses the 8ft length of the 3.2m brace but is five bays tall.
            // sqrt(2438.4² + 2475²) ≈ 3474, against the listed 3475mm.
            materialData.Add(new MaterialData { partNo = "KFSB36", description = "Vertical Brace 3.6m", length = (FxValue)"8ft", actualLength = (FxValue)"3475mm", height = 5d * bayLength, weight = (FxValue)"13.2kg", width = TubeSize, materialGroup = MaterialGroup.VarFrameBrace, systems = systemType});

            #endregion

            #region Steel Boards

            // Steel boards are 229mm wide and 50.8mm high. The 0.7m board subtracts TubeSize from
            // 760d in code, while the larger boards write the 1.9in deduction into the string
            // (50in - 1.9in = 48.1in).
            materialData.Add(new MaterialData { partNo = "KSSB07", description = "Steel Board 0.7m", length = (FxValue)"760mm", actualLength = 760d - TubeSize, weight = (FxValue)"3.5kg", width = (FxValue)"229mm", height = (FxValue)"50.8mm", materialGroup = MaterialGroup.SteelBoard, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSSB12", description = "Steel Board 1.2m", length = (FxValue)"50in", actualLength = (FxValue)"50in - 1.9in", weight = (FxValue)"6.5kg", width = (FxValue)"229mm", height = (FxValue)"50.8mm", materialGroup = MaterialGroup.SteelBoard, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSSB15", description = "Steel Board 1.5m", length = (FxValue)"5ft", actualLength = (FxValue)"5ft - 1.9in", weight = (FxValue)"8.0kg", width = (FxValue)"229mm", height = (FxValue)"50.8mm", materialGroup = MaterialGroup.SteelBoard, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSSB18", description = "Steel Board 1.8m", length = (FxValue)"6ft", actualLength = (FxValue)"6ft - 1.9in", weight = (FxValue)"10.0kg", width = (FxValue)"229mm", height = (FxValue)"50.8mm", materialGroup = MaterialGroup.SteelBoard, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSSB24", description = "Steel Board 2.4m", length = (FxValue)"8ft", actualLength = (FxValue)"8ft - 1.9in", weight = (FxValue)"12.5kg", width = (FxValue)"229mm", height = (FxValue)"50.8mm", materialGroup = MaterialGroup.SteelBoard, systems = systemType});
            // KSSB30 takes KL30's nominal length, 3050d + TubeSize, but its actualLength is 10ft -
            // 1.9in = 118.1in, and it sets version.
            materialData.Add(new MaterialData { partNo = "KSSB30", description = "Steel Board 3.0m", length = 3050d + TubeSize, actualLength = (FxValue)"10ft - 1.9in", weight = (FxValue)"18.7kg", width = (FxValue)"229mm", height = (FxValue)"50.8mm", materialGroup = MaterialGroup.SteelBoard, systems = systemType, version = "6.4" });

            #endregion

            #region Wood Boards

            // Each timber board's weight is this factor times the board length counted in 100mm
            // units. The 1200mm board gets 12 * 0.6 = 7.2, the 6000mm board 60 * 0.6 = 36.0, and
            // ToFxWeight turns each product into a weight value.
            double woodFactor = 0.6;

            // Plank length is a smaller slot size than actualLength (10cm against 30cm here), with
            // width 225mm and height 40mm. Every entry in this group sets version.
            materialData.Add(new MaterialData { partNo = "KWP03", description = "Timber Board 300mm", length = (FxValue)"10cm", actualLength = (FxValue)"30cm", weight = (3.0 * woodFactor).ToFxWeight(), width = (FxValue)"225.0mm", height = (FxValue)"40.0mm", materialGroup = MaterialGroup.Plank, systems = systemType, version = "6.4" });
            materialData.Add(new MaterialData { partNo = "KWP06", description = "Timber Board 600mm", length = (FxValue)"20cm", actualLength = (FxValue)"60cm", weight = (6.0 * woodFactor).ToFxWeight(), width = (FxValue)"225.0mm", height = (FxValue)"40.0mm", materialGroup = MaterialGroup.Plank, systems = systemType, version = "6.4"});
            materialData.Add(new MaterialData { partNo = "KWP09", description = "Timber Board 900mm", length = (FxValue)"50cm", actualLength = (FxValue)"90cm", weight = (9.0 * woodFactor).ToFxWeight(), width = (FxValue)"225.0mm", height = (FxValue)"40.0mm", materialGroup = MaterialGroup.Plank, systems = systemType, version = "6.4" });
            // This line multiplies the int 12 by woodFactor. C# promotes the int to double, so the
            // product is 7.2, the same as with 12.0.
            materialData.Add(new MaterialData { partNo = "KWP12", description = "Timber Board 1200mm", length = (FxValue)"80cm", actualLength = (FxValue)"120cm", weight = (12 * woodFactor).ToFxWeight(), width = (FxValue)"225.0mm", height = (FxValue)"40.0mm", materialGroup = MaterialGroup.Plank, systems = systemType, version = "6.4" });
            materialData.Add(new MaterialData { partNo = "KWP15", description = "Timber Board 1500mm", length = (FxValue)"100cm", actualLength = (FxValue)"150cm", weight = (15.0 * woodFactor).ToFxWeight(), width = (FxValue)"225.0mm", height = (FxValue)"40.0mm", materialGroup = MaterialGroup.Plank, systems = systemType, version = "6.4" });
            materialData.Add(new MaterialData { partNo = "KWP18", description = "Timber Board 1800mm", length = (FxValue)"120cm", actualLength = (FxValue)"180cm", weight = (18.0 * woodFactor).ToFxWeight(), width = (FxValue)"225.0mm", height = (FxValue)"40.0mm", materialGroup = MaterialGroup.Plank, systems = systemType, version = "6.4" });
            materialData.Add(new MaterialData { partNo = "KWP24", description = "Timber Board 2400mm", length = (FxValue)"180cm", actualLength = (FxValue)"240cm", weight = (24.0 * woodFactor).ToFxWeight(), width = (FxValue)"225.0mm", height = (FxValue)"40.0mm", materialGroup = MaterialGroup.Plank, systems = systemType, version = "6.4" });
            materialData.Add(new MaterialData { partNo = "KWP30", description = "Timber Board 3000mm", length = (FxValue)"240cm", actualLength = (FxValue)"300cm", weight = (30.0 * woodFactor).ToFxWeight(), width = (FxValue)"225.0mm", height = (FxValue)"40.0mm", materialGroup = MaterialGroup.Plank, systems = systemType, version = "6.4" });
            materialData.Add(new MaterialData { partNo = "KWP36", description = "Timber Board 3600mm", length = (FxValue)"300cm", actualLength = (FxValue)"360cm", weight = (36.0 * woodFactor).ToFxWeight(), width = (FxValue)"225.0mm", height = (FxValue)"40.0mm", materialGroup = MaterialGroup.Plank, systems = systemType, version = "6.4" });
            materialData.Add(new MaterialData { partNo = "KWP42", description = "Timber Board 4200mm", length = (FxValue)"360cm", actualLength = (FxValue)"420cm", weight = (42.0 * woodFactor).ToFxWeight(), width = (FxValue)"225.0mm", height = (FxValue)"40.0mm", materialGroup = MaterialGroup.Plank, systems = systemType, version = "6.4" });
            materialData.Add(new MaterialData { partNo = "KWP48", description = "Timber Board 4800mm", length = (FxValue)"420cm", actualLength = (FxValue)"480cm", weight = (48.0 * woodFactor).ToFxWeight(), width = (FxValue)"225.0mm", height = (FxValue)"40.0mm", materialGroup = MaterialGroup.Plank, systems = systemType, version = "6.4" });
            // The 6000mm plank is the only one whose length equals its actualLength (600cm), and
            // it weighs 60 * 0.6 = 36.0.
            materialData.Add(new MaterialData { partNo = "KWP60", description = "Timber Board 6000mm", length = (FxValue)"600cm", actualLength = (FxValue)"600cm", weight = (60.0 * woodFactor).ToFxWeight(), width = (FxValue)"225.0mm", height = (FxValue)"40.0mm", materialGroup = MaterialGroup.Plank, systems = systemType, version = "6.4" });

            // The corner infill is a 500mm square with zero height and a Straight CornerDeckShape.
            materialData.Add(new MaterialData { partNo = "KSCB2", description = "Corner Infill 2B", length = (FxValue)"500mm", actualLength = (FxValue)"500mm", height = (FxValue)"0", weight = (FxValue)"12.0kg", width = (FxValue)"500mm", materialGroup = MaterialGroup.CornerInfill, systems = systemType, customOptions = new MaterialOptionsData { CornerDeckShape = CornerDeckShape.Straight } });

            // These TimberPlank entries reuse the KWP part numbers of the planks above, so partNo
            // is not unique in this list. Each carries an explicit oldId, so the id loop skips
            // them and only the Plank entries get ids built from these part numbers. Here length
            // equals actualLength, and width and height are swapped compared with the planks (40mm
            // wide, 225mm high).
            materialData.Add(new MaterialData { oldId = "~KWPT03", partNo = "KWP03", description = "Timber Board 300mm", length = (FxValue)"30cm", actualLength = (FxValue)"30cm", weight = (3.0 * woodFactor).ToFxWeight(), height = (FxValue)"225.0mm", width = (FxValue)"40.0mm", materialGroup = MaterialGroup.TimberPlank, systems = systemType, version = "6.4" });
            materialData.Add(new MaterialData { oldId = "~KWPT06", partNo = "KWP06", description = "Timber Board 600mm", length = (FxValue)"60cm", actualLength = (FxValue)"60cm", weight = (6.0 * woodFactor).ToFxWeight(), height = (FxValue)"225.0mm", width = (FxValue)"40.0mm", materialGroup = MaterialGroup.TimberPlank, systems = systemType, version = "6.4" });
            materialData.Add(new MaterialData { oldId = "~KWPT09", partNo = "KWP09", description = "Timber Board 900mm", length = (FxValue)"90cm", actualLength = (FxValue)"90cm", weight = (9.0 * woodFactor).ToFxWeight(), height = (FxValue)"225.0mm", width = (FxValue)"40.0mm", materialGroup = MaterialGroup.TimberPlank, systems = systemType, version = "6.4" });
            materialData.Add(new MaterialData { oldId = "~KWPT12", partNo = "KWP12", description = "Timber Board 1200mm", length = (FxValue)"120cm", actualLength = (FxValue)"120cm", weight = (12.0 * woodFactor).ToFxWeight(), height = (FxValue)"225.0mm", width = (FxValue)"40.0mm", materialGroup = MaterialGroup.TimberPlank, systems = systemType, version = "6.4" });
            materialData.Add(new MaterialData { oldId = "~KWPT15", partNo = "KWP15", description = "Timber Board 1500mm", length = (FxValue)"150cm", actualLength = (FxValue)"150cm", weight = (15.0 * woodFactor).ToFxWeight(), height = (FxValue)"225.0mm", width = (FxValue)"40.0mm", materialGroup = MaterialGroup.TimberPlank, systems = systemType, version = "6.4" });
            materialData.Add(new MaterialData { oldId = "~KWPT18", partNo = "KWP18", description = "Timber Board 1800mm", length = (FxValue)"180cm", actualLength = (FxValue)"180cm", weight = (18.0 * woodFactor).ToFxWeight(), height = (FxValue)"225.0mm", width = (FxValue)"40.0mm", materialGroup = MaterialGroup.TimberPlank, systems = systemType, version = "6.4" });
            materialData.Add(new MaterialData { oldId = "~KWPT24", partNo = "KWP24", description = "Timber Board 2400mm", length = (FxValue)"240cm", actualLength = (FxValue)"240cm", weight = (24.0 * woodFactor).ToFxWeight(), height = (FxValue)"225.0mm", width = (FxValue)"40.0mm", materialGroup = MaterialGroup.TimberPlank, systems = systemType, version = "6.4" });
            materialData.Add(new MaterialData { oldId = "~KWPT30", partNo = "KWP30", description = "Timber Board 3000mm", length = (FxValue)"300cm", actualLength = (FxValue)"300cm", weight = (30.0 * woodFactor).ToFxWeight(), height = (FxValue)"225.0mm", width = (FxValue)"40.0mm", materialGroup = MaterialGroup.TimberPlank, systems = systemType, version = "6.4" });
            materialData.Add(new MaterialData { oldId = "~KWPT36", partNo = "KWP36", description = "Timber Board 3600mm", length = (FxValue)"360cm", actualLength = (FxValue)"360cm", weight = (36.0 * woodFactor).ToFxWeight(), height = (FxValue)"225.0mm", width = (FxValue)"40.0mm", materialGroup = MaterialGroup.TimberPlank, systems = systemType, version = "6.4" });
            materialData.Add(new MaterialData { oldId = "~KWPT42", partNo = "KWP42", description = "Timber Board 4200mm", length = (FxValue)"420cm", actualLength = (FxValue)"420cm", weight = (42.0 * woodFactor).ToFxWeight(), height = (FxValue)"225.0mm", width = (FxValue)"40.0mm", materialGroup = MaterialGroup.TimberPlank, systems = systemType, version = "6.4" });
            // The TimberPlank sizes stop at 4800mm; unlike the Plank group, there is no 6000mm
            // entry.
            materialData.Add(new MaterialData { oldId = "~KWPT48", partNo = "KWP48", description = "Timber Board 4800mm", length = (FxValue)"480cm", actualLength = (FxValue)"480cm", weight = (48.0 * woodFactor).ToFxWeight(), height = (FxValue)"225.0mm", width = (FxValue)"40.0mm", materialGroup = MaterialGroup.TimberPlank, systems = systemType, version = "6.4" });

            #endregion

            #region Toe Boards

            // Toe boards reuse steel board part numbers and lengths with width and height swapped
            // (50.8mm wide, 229mm high). Each has its own oldId, which keeps it apart from the
            // SteelBoard entry with the same partNo.
            materialData.Add(new MaterialData { oldId = "~KSSBTB07", partNo = "KSSB07", description = "Steel Toe Board 0.7m", length = (FxValue)"760mm", actualLength = 760d - TubeSize, weight = (FxValue)"3.5kg", width = (FxValue)"50.8mm", height = (FxValue)"229mm", materialGroup = MaterialGroup.ToeBoard, systems = systemType});
            materialData.Add(new MaterialData { oldId = "~KSSBTB12", partNo = "KSSB12", description = "Steel Toe Board 1.2m", length = (FxValue)"50in", actualLength = (FxValue)"50in - 1.9in", weight = (FxValue)"6.5kg", width = (FxValue)"50.8mm", height = (FxValue)"229mm", materialGroup = MaterialGroup.ToeBoard, systems = systemType});
            materialData.Add(new MaterialData { oldId = "~KSSBTB18", partNo = "KSSB18", description = "Steel Toe Board 1.8m", length = (FxValue)"6ft", actualLength = (FxValue)"6ft - 1.9in", weight = (FxValue)"10.0kg", width = (FxValue)"50.8mm", height = (FxValue)"229mm", materialGroup = MaterialGroup.ToeBoard, systems = systemType});
            // No 1.5m or 3.0m toe board is listed, although steel boards exist in those sizes.
            materialData.Add(new MaterialData { oldId = "~KSSBTB24", partNo = "KSSB24", description = "Steel Toe Board 2.4m", length = (FxValue)"8ft", actualLength = (FxValue)"8ft - 1.9in", weight = (FxValue)"12.5kg", width = (FxValue)"50.8mm", height = (FxValue)"229mm", materialGroup = MaterialGroup.ToeBoard, systems = systemType});
            // Both clips set every dimension to 0 and differ only in partNo, description and
            // weight, within one ToeBoardClip group.
            materialData.Add(new MaterialData { partNo = "KSTBCL", description = "Toe Board Clip", length = (FxValue)"0", actualLength = (FxValue)"0", weight = (FxValue)"0.6kg", width = (FxValue)"0", height = (FxValue)"0", materialGroup = MaterialGroup.ToeBoardClip, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSTBCLE", description = "Toe Board Clip End", length = (FxValue)"0", actualLength = (FxValue)"0", weight = (FxValue)"1.0kg", width = (FxValue)"0", height = (FxValue)"0", materialGroup = MaterialGroup.ToeBoardClip, systems = systemType});

            #endregion

            #region Steel Tubes
            // Steel tube weight is an expression string: 0.432kg times the length in 100mm units.
            // The 0.3m tube reads 3 * 0.432 = 1.296kg, and the 6.3m tube 63 * 0.432 = 27.216kg.
            // length is written below actualLength (10cm against 30cm here).
            materialData.Add(new MaterialData { partNo = "KSST03", description = "Steel Tube 0.3m", length = (FxValue)"10cm", actualLength = (FxValue)"30cm", weight = (FxValue)"3 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSST06", description = "Steel Tube 0.6m", length = (FxValue)"30cm", actualLength = (FxValue)"60cm", weight = (FxValue)"6 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSST09", description = "Steel Tube 0.9m", length = (FxValue)"60cm", actualLength = (FxValue)"90cm", weight = (FxValue)"9 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType});

            // From here to 4.5m, length trails actualLength by a steady 30cm (90cm against 120cm).
            materialData.Add(new MaterialData { partNo = "KSST12", description = "Steel Tube 1.2m", length = (FxValue)"90cm", actualLength = (FxValue)"120cm", weight = (FxValue)"12 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSST15", description = "Steel Tube 1.5m", length = (FxValue)"120cm", actualLength = (FxValue)"150cm", weight = (FxValue)"15 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSST18", description = "Steel Tube 1.8m", length = (FxValue)"150cm", actualLength = (FxValue)"180cm", weight = (FxValue)"18 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSST21", description = "Steel Tube 2.1m", length = (FxValue)"180cm", actualLength = (FxValue)"210cm", weight = (FxValue)"21 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType});

            materialData.Add(new MaterialData { partNo = "KSST24", description = "Steel Tube 2.4m", length = (FxValue)"210cm", actualLength = (FxValue)"240cm", weight = (FxValue)"24 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSST27", description = "Steel Tube 2.7m", length = (FxValue)"240cm", actualLength = (FxValue)"270cm", weight = (FxValue)"27 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSST30", description = "Steel Tube 3.0m", length = (FxValue)"270cm", actualLength = (FxValue)"300cm", weight = (FxValue)"30 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType});

            materialData.Add(new MaterialData { partNo = "KSST33", description = "Steel Tube 3.3m", length = (FxValue)"300cm", actualLength = (FxValue)"330cm", weight = (FxValue)"33 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSST36", description = "Steel Tube 3.6m", length = (FxValue)"330cm", actualLength = (FxValue)"360cm", weight = (FxValue)"36 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSST39", description = "Steel Tube 3.9m", length = (FxValue)"360cm", actualLength = (FxValue)"390cm", weight = (FxValue)"39 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType});

            materialData.Add(new MaterialData { partNo = "KSST42", description = "Steel Tube 4.2m", length = (FxValue)"390cm", actualLength = (FxValue)"420cm", weight = (FxValue)"42 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSST45", description = "Steel Tube 4.5m", length = (FxValue)"420cm", actualLength = (FxValue)"450cm", weight = (FxValue)"45 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType});
            // From 4.8m the gap grows: 440cm against 480cm, then 50cm at 5.1m and 5.4m, and 60cm
            // at 5.7m and 6.0m.
            materialData.Add(new MaterialData { partNo = "KSST48", description = "Steel Tube 4.8m", length = (FxValue)"440cm", actualLength = (FxValue)"480cm", weight = (FxValue)"48 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType});

            materialData.Add(new MaterialData { partNo = "KSST51", description = "Steel Tube 5.1m", length = (FxValue)"460cm", actualLength = (FxValue)"510cm", weight = (FxValue)"51 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSST54", description = "Steel Tube 5.4m", length = (FxValue)"490cm", actualLength = (FxValue)"540cm", weight = (FxValue)"54 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSST57", description = "Steel Tube 5.7m", length = (FxValue)"510cm", actualLength = (FxValue)"570cm", weight = (FxValue)"57 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType});

            materialData.Add(new MaterialData { partNo = "KSST60", description = "Steel Tube 6.0m", length = (FxValue)"540cm", actualLength = (FxValue)"600cm", weight = (FxValue)"60 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType });
            // The 6.3m tube is the only tube whose length equals its actualLength.
            materialData.Add(new MaterialData { partNo = "KSST63", description = "Steel Tube 6.3m", length = (FxValue)"630cm", actualLength = (FxValue)"630cm", weight = (FxValue)"63 * 0.432kg", width = TubeSize, materialGroup = MaterialGroup.SteelTube, systems = systemType });

            #endregion

            #region Open Decks

            // For ladder access gates, length adds a whole TubeSize to the opening (905d +
            // TubeSize), actualLength is the opening alone, and width holds the gate's long side,
            // 1829mm or 1270mm.
            materialData.Add(new MaterialData { partNo = "KSAG18", description = "Ladder Access Gate 1.8m", length = 905d + TubeSize, actualLength = (FxValue)"905mm", height = (FxValue)"920mm", weight = (FxValue)"13.5kg", width = (FxValue)"1829mm", materialGroup = MaterialGroup.Gate, systems = systemType});
            materialData.Add(new MaterialData { partNo = "KSAG12", description = "Ladder Access Gate 1.2m", length = 345d + TubeSize, actualLength = (FxValue)"345mm", height = (FxValue)"920mm", weight = (FxValue)"6.5kg", width = (FxValue)"1270mm", materialGroup = MaterialGroup.Gate, systems = systemType});

            // Swing arm gates add only half of TubeSize, as the side brackets do. They set no
            // width, and the pair differs only by Position, Left or Right, in customOptions. The
            // left gate's partNo is KSASACommon.
            materialData.Add(new MaterialData { partNo = "KSASACommon", description = "Ladder Access Swing Arm Gate Left", length = 905d + TubeSize / 2d, actualLength = (FxValue)"905mm", height = (FxValue)"920mm", weight = (FxValue)"2.0kg", materialGroup = MaterialGroup.SwingGate, systems = systemType, customOptions = new MaterialOptionsData { Position = Materials.Position.Left } });
            materialData.Add(new MaterialData { partNo = "KSASAGR", description = "Ladder Access Swing Arm Gate Right", length = 905d + TubeSize / 2d, actualLength = (FxValue)"905mm", height = (FxValue)"920mm", weight = (FxValue)"2.0kg", materialGroup = MaterialGroup.SwingGate, systems = systemType, customOptions = new MaterialOptionsData { Position = Materials.Position.Right} });

            #endregion

            #region Ladders
            // The ladder bracket's width is 345d + TubeSize / 2d: the same 345mm opening as the
            // 1.2m access gate's actualLength, plus half a tube. LadderType is Default.
            materialData.Add(new MaterialData { partNo = "KSELB", description = "Modular Ladder Bracket", length = (FxValue)"600mm", actualLength = (FxValue)"600mm", height = (FxValue)"342mm", weight = (FxValue)"6.5kg", width = 345d + TubeSize / 2d, materialGroup = MaterialGroup.ModularLadderKit, systems = systemType, customOptions = new MaterialOptionsData { LadderType = LadderTypes.Default } });
            // Hook-on ladders are sized in metres with a 16in width, and both set active
            // explicitly.
            materialData.Add(new MaterialData { partNo = "KSVLHTL2", description = "Ledger Hook-on Type Ladder 2m", length = (FxValue)"2m", actualLength = (FxValue)"2m", weight = (FxValue)"17.2kg", width = (FxValue)"16in", materialGroup = MaterialGroup.VerticalLadders, systems = systemType, active = true});
            materialData.Add(new MaterialData { partNo = "KSVLHTL1", description = "Ledger Hook-on Type Ladder 1m", length = (FxValue)"1m", actualLength = (FxValue)"1m", weight = (FxValue)"9.3kg", width = (FxValue)"16in", materialGroup = MaterialGroup.VerticalLadders, systems = systemType, active = true});

            #endregion

            #region Stairs
            // For platform stairs, height counts bays: 3d * bayLength = 1485mm for the 1.5m units
            // and 4d = 1980mm for the 2m unit. actualLength is 2420mm against an 8ft slot. Each
            // names StairDefaultGuardrail CwHd48, a 600mm StairWidth, a Material and a Priority,
            // and the priorities run 1, 2, 3 across the three platform stairs.
            materialData.Add(new MaterialData { partNo = "KASCU15", description = "Platform Stair Alum. 2.4m (8'0\") x 1.5m", length = (FxValue)"8ft", actualLength = (FxValue)"2420mm", height = 3d * bayLength, weight = (FxValue)"29.1kg", width = (FxValue)"635mm", materialGroup = MaterialGroup.ModularStair, systems = systemType, customOptions = new MaterialOptionsData { StairLandingType = StairLandingType.PlatformStair, StairDefaultGuardrail = StairHandrailType.CwHd48, StairWidth = "600mm", Material = Materials.ConstructMaterial.Aluminium, StairSupportType = Materials.StairSupportType.None, Priority = 1 }});
            // Handrails link to their stair through RefPartNo, which names a stair part number
            // defined in this list. actualLength, 8.0ft - 4 * 9.5in, reads as 96in - 38in = 58in
            // with ordinary precedence.
            materialData.Add(new MaterialData { partNo = "KASIHR15", description = "Stair Mid-rail", length = (FxValue)"8ft", actualLength = (FxValue)"8.0ft - 4 * 9.5in", height = 3d * bayLength, weight = (FxValue)"17.5kg", width = (FxValue)"635mm", materialGroup = MaterialGroup.ModularStairHandrail, systems = systemType, customOptions = new MaterialOptionsData { StairHandrailType = Materials.StairGuardrailType.IntermediateRail, RefPartNo = "KASCU15"} });

            // The steel platform stair repeats the aluminium one's sizes at 36.0kg, with Material
            // Steel and Priority 2.
            materialData.Add(new MaterialData { partNo = "KSPSUS15", description = "Platform Stair Steel 2.4m (8'0\") x 1.5m", length = (FxValue)"8ft", actualLength = (FxValue)"2420mm", height = 3d * bayLength, weight = (FxValue)"36.0kg", width = (FxValue)"635mm", materialGroup = MaterialGroup.ModularStair, systems = systemType, customOptions = new MaterialOptionsData { StairLandingType = StairLandingType.PlatformStair, StairDefaultGuardrail = StairHandrailType.CwHd48, StairWidth = "600mm", Material = Materials.ConstructMaterial.Steel, StairSupportType = Materials.StairSupportType.None, Priority = 2 } });
            materialData.Add(new MaterialData { partNo = "KSPSMR15", description = "Stair Mid-rail", length = (FxValue)"8ft", actualLength = (FxValue)"8.0ft - 4 * 9.5in", height = 3d * bayLength, weight = (FxValue)"9.65kg", width = (FxValue)"635mm", materialGroup = MaterialGroup.ModularStairHandrail, systems = systemType, customOptions = new MaterialOptionsData { StairHandrailType = Materials.StairGuardrailType.IntermediateRail, RefPartNo = "KSPSUS15" }});

            // The 2m aluminium platform stair sets no StairSupportType, while the two 1.5m
            // platform stairs set None.
            materialData.Add(new MaterialData { partNo = "KSAPSUA20", description = "Platform Stair Alum. 2.4m (8'0\") x 2m", length = (FxValue)"8ft", actualLength = (FxValue)"2420mm", height = 4d * bayLength, weight = (FxValue)"20kg", width = (FxValue)"635mm", materialGroup = MaterialGroup.ModularStair, systems = systemType, customOptions = new MaterialOptionsData { StairLandingType = StairLandingType.PlatformStair, StairDefaultGuardrail = StairHandrailType.CwHd48, StairWidth = "600mm", Material = Materials.ConstructMaterial.Aluminium, Priority = 3 } });
            materialData.Add(new MaterialData { partNo = "KSAPSIH20", description = "Stair Inner Handrail 2.0m", length = (FxValue)"8ft", actualLength = (FxValue)"8.0ft - 4 * 9.5in", height = 4d * bayLength, weight = (FxValue)"11kg", width = (FxValue)"635mm", materialGroup = MaterialGroup.ModularStairHandrail, systems = systemType, customOptions = new MaterialOptionsData { StairHandrailType = Materials.StairGuardrailType.IntermediateRail, RefPartNo = "KSAPSUA20" } });
            // The top rail's RefPartNo holds three part numbers in one comma-separated string, and
            // all three are platform stairs defined above. The rail is two bays tall (2d *
            // bayLength = 990mm).
            materialData.Add(new MaterialData { partNo = "KSTHR", description = "Stair Top-rail", length = (FxValue)"8ft", actualLength = (FxValue)"500mm", height = 2d * bayLength, weight = (FxValue)"5.0kg", width = (FxValue)"635mm", materialGroup = MaterialGroup.ModularStairHandrail, systems = systemType, customOptions = new MaterialOptionsData { StairHandrailType = Materials.StairGuardrailType.TopRail, RefPartNo = "KASCU15,KSAPSUA20,KSPSUS15" } });

            // One-bay stair units use the ModularUnit landing type and record step counts. With 8
            // steps over four bays, each rise is 1980 / 8 = 247.5mm; the 1.5m unit below has 7
            // steps over 1485mm, about 212mm each. Their priorities, 4 and 5, follow the platform
            // stairs' 1 to 3 in the same ModularStair group.
            materialData.Add(new MaterialData { partNo = "KSOBSU20", description = "One Bay Stair Unit 2.4m (8'0\") x 2.0m", length = (FxValue)"8ft", actualLength = (FxValue)"50in", height = 4d * bayLength, weight = (FxValue)"24.9kg", width = (FxValue)"3ft", materialGroup = MaterialGroup.ModularStair, systems = systemType, customOptions = new MaterialOptionsData { StairLandingType = StairLandingType.ModularUnit, NumSteps = 8, Priority = 4} });
            materialData.Add(new MaterialData { partNo = "KSOBSU15", description = "One Bay Stair Unit 2.4m (8'0\") x 1.5m", length = (FxValue)"8ft", actualLength = (FxValue)"50in", height = 3d * bayLength, weight = (FxValue)"21.8kg", width = (FxValue)"3ft", materialGroup = MaterialGroup.ModularStair, systems = systemType, customOptions = new MaterialOptionsData { StairLandingType = StairLandingType.ModularUnit, NumSteps = 7, Priority = 5 } });

            // Each one-bay handrail refers through RefPartNo to the stair unit of the same height
            // and uses the LadderEndHand rail type.
            materialData.Add(new MaterialData { partNo = "KSOBSH20", description = "Stair Handrail 2.0m", length = (FxValue)"8ft", actualLength = (FxValue)"50in", height = 4d * bayLength, weight = (FxValue)"6.8kg", width = (FxValue)"3ft", materialGroup = MaterialGroup.ModularStairHandrail, systems = systemType, customOptions = new MaterialOptionsData { StairHandrailType = Materials.StairGuardrailType.LadderEndHand, RefPartNo = "KSOBSU20"} });
            materialData.Add(new MaterialData { partNo = "KSOBSH15", description = "Stair Handrail 1.5m", length = (FxValue)"8ft", actualLength = (FxValue)"50in", height = 3d * bayLength, weight = (FxValue)"6.7kg", width = (FxValue)"3ft", materialGroup = MaterialGroup.ModularStairHandrail, systems = systemType, customOptions = new MaterialOptionsData { StairHandrailType = Materials.StairGuardrailType.LadderEndHand, RefPartNo = "KSOBSU15" } });
            // The landing platform and the landing handrail below both refer to the two one-bay
            // stair units in one comma-separated RefPartNo.
            materialData.Add(new MaterialData { partNo = "KSSLP", description = "Stair Landing Platform 6' (1.8m)", length = (FxValue)"6ft", actualLength = (FxValue)"6ft", weight = (FxValue)"19.5kg", width = (FxValue)"23in", materialGroup = MaterialGroup.ModularStairLanding, systems = systemType, customOptions = new MaterialOptionsData { RefPartNo = "KSOBSU20,KSOBSU15" } });
            materialData.Add(new MaterialData { partNo = "KSOBSLH", description = "Landing Handrail", length = (FxValue)"8ft", actualLength = (FxValue)"3ft", height = 2d * bayLength, weight = (FxValue)"4.5kg", width = (FxValue)"3ft", materialGroup = MaterialGroup.ModularStairHandrail, systems = systemType, customOptions = new MaterialOptionsData { StairHandrailType = Materials.StairGuardrailType.LandingRailPlatformBased, RefPartNo = "KSOBSU20,KSOBSU15"} });

            // The stringer records 11 steps over four bays, a rise of 1980 / 11 = 180mm each, and
            // uses the Ledger support type. The StairTread entries that follow refer back to it by
            // KSSS20.
            materialData.Add(new MaterialData { partNo = "KSSS20", description = "Stair Stringer 2.4m (8'0\") x 2m", length = (FxValue)"8ft", actualLength = (FxValue)"8ft", height = 4d * bayLength, weight = (FxValue)"31.7kg", width = (FxValue)"1270mm", materialGroup = MaterialGroup.ModularStringer, systems = systemType, customOptions = new MaterialOptionsData { NumSteps = 11, StairDefaultGuardrail = StairHandrailType.LadderEndHand, StairSupportType = Materials.StairSupportType.Ledger, Priority = 1} });
            
            // Stair treads reuse the steel board part numbers KSSB12 and KSSB18 with a 200mm
            // height and their own oldId. As a result, each of those two part numbers appears in
            // three groups in this list: SteelBoard, ToeBoard and StairTread.
            materialData.Add(new MaterialData { oldId = "~KSSBST12", partNo = "KSSB12", description = "Steel Board (Stair Tread) 1.2m", length = (FxValue)"50in", actualLength = (FxValue)"50in - 1.9in", weight = (FxValue)"6.5kg", width = (FxValue)"229mm", height = (FxValue)"200mm", materialGroup = MaterialGroup.StairTread, systems = systemType, customOptions = new MaterialOptionsData { RefPartNo = "KSSS20" } });
            materialData.Add(new MaterialData { oldId = "~KSSBST18", partNo = "KSSB18", description = "Steel Board (Stair Tread) 1.8m", length = (FxValue)"6ft", actualLength = (FxValue)"6ft - 1.9in", weight = (FxValue)"10.0kg", width = (FxValue)"229mm", height = (FxValue)"200mm", materialGroup = MaterialGroup.StairTread, systems = systemType, customOptions = new MaterialOptionsData { RefPartNo = "KSSS20" } });

            // The stretcher stair and the stair unit below share the StairStetcher group, with
            // priorities 2 and 3. The stringer above holds Priority 1 in the ModularStringer
            // group.
            materialData.Add(new MaterialData { partNo = "KSSSU20", description = "Stretcher Stairs 2.4m (8'0\") x 2m", length = (FxValue)"8ft", actualLength = (FxValue)"2420mm", height = 4d * bayLength, weight = (FxValue)"40.0kg", width = (FxValue)"1270mm", materialGroup = MaterialGroup.StairStetcher, systems = systemType, customOptions = new MaterialOptionsData { StairType = Materials.StairType.Stretcher, StairDefaultGuardrail = StairHandrailType.CwHd48, StairSupportType = Materials.StairSupportType.None, Priority = 2 }});
            
            // KS12SU20 uses DefaultStair as its default guardrail. The handrail below links to it
            // with the same DefaultStair rail type, and that handrail's actualLength is 8ft - 9in
            // = 87in.
            materialData.Add(new MaterialData { partNo = "KS12SU20", description = "Stair Unit 2.4m (8'0\") x 2m", length = (FxValue)"8ft", actualLength = (FxValue)"8ft", height = 4d * bayLength, weight = (FxValue)"29.1kg", width = (FxValue)"760mm", materialGroup = MaterialGroup.StairStetcher, systems = systemType, customOptions = new MaterialOptionsData { StairSupportType = Materials.StairSupportType.None, StairDefaultGuardrail = StairHandrailType.DefaultStair, StairWidth = "600mm", Priority = 3} });
            materialData.Add(new MaterialData { partNo = "KSSIHR20", description = "Stair Handrail", length = (FxValue)"8ft", actualLength = (FxValue)"8ft - 9in", height = 4d * bayLength, weight = (FxValue)"11.0kg", width = (FxValue)"760mm", materialGroup = MaterialGroup.ModularStairHandrail, systems = systemType, customOptions = new MaterialOptionsData { StairHandrailType = Materials.StairGuardrailType.DefaultStair, RefPartNo = "KS12SU20" } });

            #endregion

            #region Scaffold Extension

            // The hop down bracket sets a version and gives only length, actualLength, width and
            // weight.
            materialData.Add(new MaterialData { partNo = "KSSHDB", description = "Hop Down Bracket", length = (FxValue)"229mm", actualLength = (FxValue)"250mm", weight = (FxValue)"2.45kg", width = (FxValue)"229mm", materialGroup = MaterialGroup.HopDownBracket, systems = systemType, version = "6.5" });

            #endregion


            #region Side Bracket Extension

            // The handrail bracket uses the same length formula as the 2B side bracket, 515d +
            // TubeSize / 2d, but has MaterialGroup.None, zero height and no customOptions.
            materialData.Add(new MaterialData { partNo = "KSS2BH", description = "Handrail Bracket 2B", length = 515d + TubeSize / 2d, actualLength = (FxValue)"515mm", height = (FxValue)"0", weight = (FxValue)"2.0kg", width = TubeSize, materialGroup = MaterialGroup.None, systems = systemType });

            #endregion

            // Entries whose oldId is null or empty get generated ids. Entries given an explicit
            // oldId above keep it: the duplicate timber, toe board and tread part numbers, and
            // KSBL16. ToArray fixes the set of entries before any oldId is written.
            MaterialData[] materialsRequiringId = materialData.Where(x => x.oldId.IsNullOrEmpty()).ToArray();
            foreach (var material in materialsRequiringId) {
                // The candidate id is MatIdPrefix followed by the part number; for example, the
                // Plank board KWP03 starts from MatIdPrefix + "KWP03".
                var newId = MatIdPrefix + material.partNo;
                // The clash check runs over the whole list, including explicit ids and ids
                // assigned earlier in this loop. Each clash adds one more MatIdPrefix in front, so
                // a second entry with partNo X would end with MatIdPrefix + MatIdPrefix + X. Each
                // generated id therefore differs, under this IsEqual comparison, from every oldId
                // present when it is chosen.
                while(materialData.Any(x=>x.oldId.IsEqual(newId, true, true))) {
                    newId = MatIdPrefix + newId;
                }
                // Writing the id back here matters for later iterations, because their clash check
                // sees it.
                material.oldId = newId;
            }

            // The list comes back in insertion order, and after the loop every entry has a
            // non-empty oldId.
            return materialData;
        }
    }
}
