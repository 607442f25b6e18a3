/*
 * Builds the fixed catalogue of generic materials as a list of MaterialData records. Each record
 * carries a part number, a description, dimension and weight strings with their own unit suffixes,
 * a MaterialGroup, a SystemTypes tag and optional flags or custom options. Entries are added in a
 * fixed order under section comments, and that order matters at the end. A closing pass gives
 * every entry still lacking an oldId an id built from the class's MatIdPrefix and its part number.
 * The prefix is repeated until IsEqual matches no oldId already in the list, so duplicate part
 * numbers end up with distinct ids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using LiteDB;
using NLog;
using Materials = Ixrodor.Exchange.Core.Materials;

namespace Ixrodor.Designer.Data {
    public partial class MaterialMaster {
        /// <summary>
        /// Each call builds new MaterialData objects in a new list, so a caller that edits the
        /// returned entries does not change what the next call returns. Every entry uses an object
        /// initializer, so any member not named in a block keeps MaterialData's own default. That
        /// is why most blocks leave out oldId, width, height, active, version or customOptions.
        /// Being internal, the method is reachable only from code in the same assembly.
        /// </summary>
        internal static List<MaterialData> GetGenericMaterials() {
            // Insertion order matters. The id pass at the end walks this list front to back, so
            // when two entries share a part number, the one added first claims the id with the
            // fewest prefix copies.
            var list = new List<MaterialData>();
            // Holds SystemTypes.None, despite the local's name. Every entry tagged with it stores
            // exactly that value. This method only stores the tag; what None means when matched
            // against a design's system is decided by whatever reads the systems field.
            var allSystems = SystemTypes.None;
            // Bitwise OR of SmartStar and SmartStarConnectInterior, so a tagged entry carries both
            // values at once. The steel and aluminum tubes, wood planks, steel battens, toeboards,
            // SCRFX, SJ24C and both casters use it; every other entry uses allSystems. The first
            // entry below is keyed by the class's WarningPartNo with zero length and weight, and
            // both it and the netting total are flagged isInternal.
            var starSystems = SystemTypes.SmartStar | SystemTypes.SmartStarConnectInterior;

            //System
            list.Add(new MaterialData {
                oldId = "~INT001",
                partNo = WarningPartNo,
                description = "Some materials missing or substituted",
                length = "0",
                actualLength = "0",
                weight = "0kg",
                materialGroup = MaterialGroup.GenericMaterial,
                systems = allSystems,
                isInternal = true
            });
            
            // Total netting entry: unitType Count and isInternal are set. It shares the NETTING
            // part number with the next entry, but both carry explicit oldIds (~INT002 and
            // ~INT003). The final id pass therefore skips them, and the shared part number never
            // produces a prefixed id.
            list.Add(new MaterialData {
                oldId = "~INT002",
                partNo = "NETTING",
                description = "Total Netting Area",
                length = "0",
                actualLength = "0",
                weight = "0kg",
                materialGroup = MaterialGroup.GenericMaterial,
                systems = allSystems,
                unitType = UnitType.Count,
                isInternal = true
            });
            // Same NETTING part number as the total above, but filed under InventoryMaterial and
            // without isInternal. Readers can tell the two apart by group, by isInternal or by
            // their distinct oldIds, not by part number.
            list.Add(new MaterialData {
                oldId = "~INT003",
                partNo = "NETTING",
                description = "Netting Material",
                length = "0",
                actualLength = "0",
                weight = "0kg",
                materialGroup = MaterialGroup.InventoryMaterial,
                systems = allSystems,
                unitType = UnitType.Count
            });


            //Systems - Tube Clamps
            list.Add(new MaterialData {
                partNo = "TCRAW22",
                description = "Right Angle Wedge Clamp 2x2",
                length = "0",
                actualLength = "0",
                weight = "3.5lb",
                materialGroup = MaterialGroup.WedgeClamp,
                systems = allSystems
            });

            // Has no oldId, so the final pass assigns MatIdPrefix followed by TCSWW22, provided
            // IsEqual finds no existing oldId equal to that. Among the three swivel wedge clamps
            // it is the only one left at MaterialData's default active value.
            list.Add(new MaterialData {
                partNo = "TCSWW22",
                description = "Swivel Wedge Clamp 2x2",
                length = "0",
                actualLength = "0",
                weight = "3.8lb",
                materialGroup = MaterialGroup.SwivelWedgeClamp,
                systems = allSystems
            });

            // Inactive: active is set to false here, while TCRAW22 and TCSWW22 above keep the
            // default. It shares the WedgeClamp group with TCRAW22, so a lookup by group alone
            // returns both. Any skipping of inactive entries belongs to the code that reads these
            // records.
            list.Add(new MaterialData {
                partNo = "TCTRA22",
                description = "Right Angle T-Bolt Clamp 2x2",
                length = "0",
                actualLength = "0",
                weight = "2.24lb",
                materialGroup = MaterialGroup.WedgeClamp,
                systems = allSystems,
                active = false
            });
            // Keeps an explicit oldId, ~TCSWB22, that differs from its part number TCTSW22. The id
            // pass leaves it as is, so this entry's id stays ~TCSWB22 rather than one generated
            // from TCTSW22. The 2.0lb weight is given to one decimal place, like the other string
            // weights.
            list.Add(new MaterialData {
                oldId = "~TCSWB22",
                partNo = "TCTSW22",
                description = "Swivel T-Bolt Clamp 2x2",
                length = "0",
                actualLength = "0",
                weight = "2.0lb",
                materialGroup = MaterialGroup.SwivelWedgeClamp,
                systems = allSystems,
                active = false
            });
            // Explicit oldId ~TCTRAB22 is kept unchanged. Because the id pass compares candidates
            // against every oldId in the list, explicit ones included, a generated id for another
            // entry is never accepted if IsEqual matches it to this one.
            list.Add(new MaterialData {
                oldId = "~TCTRAB22",
                partNo = "TCRAB22",
                description = "Right Angle Bolt Clamp 2x2",
                length = "0",
                actualLength = "0",
                weight = "3.35lb",
                materialGroup = MaterialGroup.WedgeClamp,
                systems = allSystems,
                active = false
            });
            // Also inactive with an explicit oldId. In the SwivelWedgeClamp group, TCTSW22 and
            // this entry are switched off, and TCSWW22 stays at the default active value.
            list.Add(new MaterialData {
                oldId = "~TCTSWB22",
                partNo = "TCSWB22",
                description = "Swivel Bolt Clamp 2x2",
                length = "0",
                actualLength = "0",
                weight = "3.61lb",
                materialGroup = MaterialGroup.SwivelWedgeClamp,
                systems = allSystems,
                active = false
            });
            // Ladder coupler with zero length strings, like the clamps. Its weight is in kilograms
            // while the clamps use pounds; each weight string carries its own unit suffix, so
            // units may differ from entry to entry.
            list.Add(new MaterialData {
                partNo = "SLC",
                description = "Ladder Coupler",
                length = "0",
                actualLength = "0",
                weight = "1kg",
                materialGroup = MaterialGroup.LadderCoupler,
                systems = allSystems
            });
            // Gets the generated id MatIdPrefix followed by TCIBC. This beam clamp and the swivel
            // beam clamp below share the NormalBeamClamp group and differ only in part number,
            // description and weight (1kg against 1.8kg).
            list.Add(new MaterialData {
                partNo = "TCIBC",
                description = "Beam Clamp",
                length = "0",
                actualLength = "0",
                weight = "1kg",
                materialGroup = MaterialGroup.NormalBeamClamp,
                systems = allSystems
            });
            // Shares NormalBeamClamp with TCIBC, so the swivel variant is told apart only by part
            // number, description and weight. The wedge clamps instead put their swivel versions
            // in a separate SwivelWedgeClamp group.
            list.Add(new MaterialData {
                partNo = "TCISWBC",
                description = "Swivel Beam Clamp",
                length = "0",
                actualLength = "0",
                weight = "1.8kg",
                materialGroup = MaterialGroup.NormalBeamClamp,
                systems = allSystems
            });

            //Systems - Plates

            list.Add(new MaterialData {
                oldId = "~USBP",
                partNo = "SBP",
                description = "Base Plate",
                length = "10mm",
                actualLength = "6in",
                width = "5in",
                weight = "1.0kg",
                materialGroup = MaterialGroup.BasePlate,
                systems = allSystems,
            });
            //Systems - Tubes
            list.Add(new MaterialData {
                partNo = "TCSTNF01",
                description = "Steel Tube 1'",
                length = ".5ft",
                actualLength = "1ft",
                weight = "1 * 1.14kg",
                width = TubeSize,
                materialGroup = MaterialGroup.SteelTubeNonFabricated,
                systems = starSystems,
                active = false
            });
            // Pattern for steel tubes of 2' and up: actualLength matches the size in the
            // description, and length is one foot shorter, here 2ft against 1ft. The 1' tube
            // before it is the exception, at .5ft against 1ft, and is the only inactive steel
            // tube. Each weight string writes the foot count times 1.14kg.
            list.Add(new MaterialData {
                partNo = "TCSTNF02",
                description = "Steel Tube 2'",
                length = "1ft",
                actualLength = "2ft",
                weight = "2 * 1.14kg",
                width = TubeSize,
                materialGroup = MaterialGroup.SteelTubeNonFabricated,
                systems = starSystems,
            });
            // 3' steel tube: length 2ft, actualLength 3ft. The weight string 3 * 1.14kg comes to
            // 3.42kg if read as a product.
            list.Add(new MaterialData {
                partNo = "TCSTNF03",
                description = "Steel Tube 3'",
                length = "2ft",
                actualLength = "3ft",
                weight = "3 * 1.14kg",
                width = TubeSize,
                materialGroup = MaterialGroup.SteelTubeNonFabricated,
                systems = starSystems,
            });
            // Width comes from the class's TubeSize member, which every steel and aluminum tube
            // and the boiler brace BS-FB10 share. Changing TubeSize changes all of them together.
            // The 4' tube's weight string is 4 * 1.14kg, 4.56kg as a product.
            list.Add(new MaterialData {
                partNo = "TCSTNF04",
                description = "Steel Tube 4'",
                length = "3ft",
                actualLength = "4ft",
                weight = "4 * 1.14kg",
                width = TubeSize,
                materialGroup = MaterialGroup.SteelTubeNonFabricated,
                systems = starSystems,
            });
            // Steel tubes have no oldId, so each gets a generated id from its part number. The
            // TCSTNF numbers are all distinct from one another, so no two steel tubes compete for
            // the same candidate id. 5 * 1.14kg is 5.7kg.
            list.Add(new MaterialData {
                partNo = "TCSTNF05",
                description = "Steel Tube 5'",
                length = "4ft",
                actualLength = "5ft",
                weight = "5 * 1.14kg",
                width = TubeSize,
                materialGroup = MaterialGroup.SteelTubeNonFabricated,
                systems = starSystems,
            });
            // 6' tube: 5ft against 6ft, 6 * 1.14kg = 6.84kg. The series then skips 7', so this
            // list holds no 7' steel tube and the next size is 8'.
            list.Add(new MaterialData {
                partNo = "TCSTNF06",
                description = "Steel Tube 6'",
                length = "5ft",
                actualLength = "6ft",
                weight = "6 * 1.14kg",
                width = TubeSize,
                materialGroup = MaterialGroup.SteelTubeNonFabricated,
                systems = starSystems,
            });
            // 8' tube keeps the one-foot gap, 7ft against 8ft. The weight string 8 * 1.14kg comes
            // to 9.12kg as a product.
            list.Add(new MaterialData {
                partNo = "TCSTNF08",
                description = "Steel Tube 8'",
                length = "7ft",
                actualLength = "8ft",
                weight = "8 * 1.14kg",
                width = TubeSize,
                materialGroup = MaterialGroup.SteelTubeNonFabricated,
                systems = starSystems,
            });
            // 9' tube: 8ft against 9ft. 9 * 1.14kg comes to 10.26kg.
            list.Add(new MaterialData {
                partNo = "TCSTNF09",
                description = "Steel Tube 9'",
                length = "8ft",
                actualLength = "9ft",
                weight = "9 * 1.14kg",
                width = TubeSize,
                materialGroup = MaterialGroup.SteelTubeNonFabricated,
                systems = starSystems,
            });
            // 10' tube: 9ft against 10ft, 10 * 1.14kg = 11.4kg. After this the sizes jump to 13',
            // 16', 20' and 21', with no 11' or 12' steel tube.
            list.Add(new MaterialData {
                partNo = "TCSTNF10",
                description = "Steel Tube 10'",
                length = "9ft",
                actualLength = "10ft",
                weight = "10 * 1.14kg",
                width = TubeSize,
                materialGroup = MaterialGroup.SteelTubeNonFabricated,
                systems = starSystems,
            });
            // 13' tube follows straight after 10'. Length 12ft against actualLength 13ft; 13 *
            // 1.14kg = 14.82kg.
            list.Add(new MaterialData {
                partNo = "TCSTNF13",
                description = "Steel Tube 13'",
                length = "12ft",
                actualLength = "13ft",
                weight = "13 * 1.14kg",
                width = TubeSize,
                materialGroup = MaterialGroup.SteelTubeNonFabricated,
                systems = starSystems,
            });
            // 16' tube: 15ft against 16ft. 16 * 1.14kg comes to 18.24kg.
            list.Add(new MaterialData {
                partNo = "TCSTNF16",
                description = "Steel Tube 16'",
                length = "15ft",
                actualLength = "16ft",
                weight = "16 * 1.14kg",
                width = TubeSize,
                materialGroup = MaterialGroup.SteelTubeNonFabricated,
                systems = starSystems,
            });
            // 20' tube: 19ft against 20ft. 20 * 1.14kg comes to 22.8kg.
            list.Add(new MaterialData {
                partNo = "TCSTNF20",
                description = "Steel Tube 20'",
                length = "19ft",
                actualLength = "20ft",
                weight = "20 * 1.14kg",
                width = TubeSize,
                materialGroup = MaterialGroup.SteelTubeNonFabricated,
                systems = starSystems,
            });
            // Longest steel tube: 20ft against 21ft. The weight string 21 * 1.14kg is 23.94kg as a
            // product.
            list.Add(new MaterialData {
                partNo = "TCSTNF21",
                description = "Steel Tube 21'",
                length = "20ft",
                actualLength = "21ft",
                weight = "21 * 1.14kg",
                width = TubeSize,
                materialGroup = MaterialGroup.SteelTubeNonFabricated,
                systems = starSystems,
            });

            // Every aluminum tube in this block sets active to false. They follow the steel
            // pattern: length one foot under actualLength, width TubeSize, starSystems. The weight
            // string uses 0.41kg per foot of the described size, so 2 * 0.41kg here comes to
            // 0.82kg.
            list.Add(new MaterialData {
                partNo = "TCAT02",
                description = "Aluminum Tube 2'",
                length = "1ft",
                actualLength = "2ft",
                weight = "2 * 0.41kg",
                width = TubeSize,
                materialGroup = MaterialGroup.AlumTube,
                systems = starSystems,
                active = false
            });

            // 3' aluminum tube: 2ft against 3ft. 3 * 0.41kg comes to 1.23kg.
            list.Add(new MaterialData {
                partNo = "TCAT03",
                description = "Aluminum Tube 3'",
                length = "2ft",
                actualLength = "3ft",
                weight = "3 * 0.41kg",
                width = TubeSize,
                materialGroup = MaterialGroup.AlumTube,
                systems = starSystems,
                active = false
            });

            // 4' aluminum tube: 3ft against 4ft. 4 * 0.41kg comes to 1.64kg.
            list.Add(new MaterialData {
                partNo = "TCAT04",
                description = "Aluminum Tube 4'",
                length = "3ft",
                actualLength = "4ft",
                weight = "4 * 0.41kg",
                width = TubeSize,
                materialGroup = MaterialGroup.AlumTube,
                systems = starSystems,
                active = false
            });

            // 5' aluminum tube: 4ft against 5ft. 5 * 0.41kg comes to 2.05kg.
            list.Add(new MaterialData {
                partNo = "TCAT05",
                description = "Aluminum Tube 5'",
                length = "4ft",
                actualLength = "5ft",
                weight = "5 * 0.41kg",
                width = TubeSize,
                materialGroup = MaterialGroup.AlumTube,
                systems = starSystems,
                active = false
            });

            // 6' aluminum tube: 5ft against 6ft. 6 * 0.41kg comes to 2.46kg.
            list.Add(new MaterialData {
                partNo = "TCAT06",
                description = "Aluminum Tube 6'",
                length = "5ft",
                actualLength = "6ft",
                weight = "6 * 0.41kg",
                width = TubeSize,
                materialGroup = MaterialGroup.AlumTube,
                systems = starSystems,
                active = false
            });
            // Unlike the steel series, the aluminum series includes a 7' size. 6ft against 7ft; 7
            // * 0.41kg = 2.87kg.
            list.Add(new MaterialData {
                partNo = "TCAT07",
                description = "Aluminum Tube 7'",
                length = "6ft",
                actualLength = "7ft",
                weight = "7 * 0.41kg",
                width = TubeSize,
                materialGroup = MaterialGroup.AlumTube,
                systems = starSystems,
                active = false
            });
            // 8' aluminum tube: 7ft against 8ft. 8 * 0.41kg comes to 3.28kg.
            list.Add(new MaterialData {
                partNo = "TCAT08",
                description = "Aluminum Tube 8'",
                length = "7ft",
                actualLength = "8ft",
                weight = "8 * 0.41kg",
                width = TubeSize,
                materialGroup = MaterialGroup.AlumTube,
                systems = starSystems,
                active = false
            });
            // 9' aluminum tube: 8ft against 9ft. 9 * 0.41kg comes to 3.69kg.
            list.Add(new MaterialData {
                partNo = "TCAT09",
                description = "Aluminum Tube 9'",
                length = "8ft",
                actualLength = "9ft",
                weight = "9 * 0.41kg",
                width = TubeSize,
                materialGroup = MaterialGroup.AlumTube,
                systems = starSystems,
                active = false
            });
            // 10' aluminum tube: 9ft against 10ft. 10 * 0.41kg comes to 4.1kg.
            list.Add(new MaterialData {
                partNo = "TCAT10",
                description = "Aluminum Tube 10'",
                length = "9ft",
                actualLength = "10ft",
                weight = "10 * 0.41kg",
                width = TubeSize,
                materialGroup = MaterialGroup.AlumTube,
                systems = starSystems,
                active = false
            });
            // Jumps from 10' to 12', so there is no 11' aluminum tube. 11ft against 12ft; 12 *
            // 0.41kg = 4.92kg.
            list.Add(new MaterialData {
                partNo = "TCAT12",
                description = "Aluminum Tube 12'",
                length = "11ft",
                actualLength = "12ft",
                weight = "12 * 0.41kg",
                width = TubeSize,
                materialGroup = MaterialGroup.AlumTube,
                systems = starSystems,
                active = false
            });
            // 13' aluminum tube: 12ft against 13ft. 13 * 0.41kg comes to 5.33kg.
            list.Add(new MaterialData {
                partNo = "TCAT13",
                description = "Aluminum Tube 13'",
                length = "12ft",
                actualLength = "13ft",
                weight = "13 * 0.41kg",
                width = TubeSize,
                materialGroup = MaterialGroup.AlumTube,
                systems = starSystems,
                active = false
            });
            // 14' aluminum tube: 13ft against 14ft. 14 * 0.41kg comes to 5.74kg.
            list.Add(new MaterialData {
                partNo = "TCAT14",
                description = "Aluminum Tube 14'",
                length = "13ft",
                actualLength = "14ft",
                weight = "14 * 0.41kg",
                width = TubeSize,
                materialGroup = MaterialGroup.AlumTube,
                systems = starSystems,
                active = false
            });
            // 15' aluminum tube: 14ft against 15ft. 15 * 0.41kg comes to 6.15kg.
            list.Add(new MaterialData {
                partNo = "TCAT15",
                description = "Aluminum Tube 15'",
                length = "14ft",
                actualLength = "15ft",
                weight = "15 * 0.41kg",
                width = TubeSize,
                materialGroup = MaterialGroup.AlumTube,
                systems = starSystems,
                active = false
            });
            // 16' aluminum tube: 15ft against 16ft. 16 * 0.41kg comes to 6.56kg. The next size
            // skips 17'.
            list.Add(new MaterialData {
                partNo = "TCAT16",
                description = "Aluminum Tube 16'",
                length = "15ft",
                actualLength = "16ft",
                weight = "16 * 0.41kg",
                width = TubeSize,
                materialGroup = MaterialGroup.AlumTube,
                systems = starSystems,
                active = false
            });
            // 18' follows 16' directly. 17ft against 18ft; 18 * 0.41kg = 7.38kg.
            list.Add(new MaterialData {
                partNo = "TCAT18",
                description = "Aluminum Tube 18'",
                length = "17ft",
                actualLength = "18ft",
                weight = "18 * 0.41kg",
                width = TubeSize,
                materialGroup = MaterialGroup.AlumTube,
                systems = starSystems,
                active = false
            });
            // 20' aluminum tube: 19ft against 20ft. 20 * 0.41kg comes to 8.2kg.
            list.Add(new MaterialData {
                partNo = "TCAT20",
                description = "Aluminum Tube 20'",
                length = "19ft",
                actualLength = "20ft",
                weight = "20 * 0.41kg",
                width = TubeSize,
                materialGroup = MaterialGroup.AlumTube,
                systems = starSystems,
                active = false
            });
            // Longest aluminum tube, with no size between 20' and 24'. 23ft against 24ft; 24 *
            // 0.41kg = 9.84kg.
            list.Add(new MaterialData {
                partNo = "TCAT24",
                description = "Aluminum Tube 24'",
                length = "23ft",
                actualLength = "24ft",
                weight = "24 * 0.41kg",
                width = TubeSize,
                materialGroup = MaterialGroup.AlumTube,
                systems = starSystems,
                active = false
            });

            //Systems - Ladders

            list.Add(new MaterialData {
                partNo = "SALB",
                description = "Access Ladder Bracket",
                length = "25mm",
                actualLength = "25mm",
                weight = "6.62lb",
                width = "16in",
                materialGroup = MaterialGroup.LadderBracket,
                systems = allSystems,
                customOptions = new MaterialOptionsData {LadderType = LadderTypes.BracketOnly, Material = Materials.ConstructMaterial.Steel, GroupTag = "LaddersSteel"}
            });

            // The SAL steel ladders sit in the SteelLadder group but carry the same custom options
            // as the SALB bracket: BracketOnly, Steel, GroupTag LaddersSteel. Length equals
            // actualLength, unlike the tubes. The even sizes (2', 4', 6') set active to false; the
            // odd sizes (3', 5', 7') keep the default.
            list.Add(new MaterialData {
                partNo = "SAL02",
                description = "Access Ladder 2'",
                length = "2ft",
                actualLength = "2ft",
                weight = "8.8lb",
                width = "15.56in",
                materialGroup = MaterialGroup.SteelLadder,
                systems = allSystems,
                active = false,
                customOptions = new MaterialOptionsData {LadderType = LadderTypes.BracketOnly, Material = Materials.ConstructMaterial.Steel, GroupTag = "LaddersSteel"}
            });

            // Each ladder builds its own MaterialOptionsData instance. Although the values match
            // across the SAL entries, changing one entry's options object leaves the others'
            // untouched.
            list.Add(new MaterialData {
                partNo = "SAL03",
                description = "Access Ladder 3'",
                length = "3ft",
                actualLength = "3ft",
                weight = "13.29lb",
                width = "15.56in",
                materialGroup = MaterialGroup.SteelLadder,
                systems = allSystems,
                customOptions = new MaterialOptionsData {LadderType = LadderTypes.BracketOnly, Material = Materials.ConstructMaterial.Steel, GroupTag = "LaddersSteel"}
            });

            // Weights grow by about 4.4lb per foot: 8.8lb at 2', 17.6lb at 4' and 26.4lb at 6'.
            // These weights are plain values, not count-times-unit strings like the tubes.
            list.Add(new MaterialData {
                partNo = "SAL04",
                description = "Access Ladder 4'",
                length = "4ft",
                actualLength = "4ft",
                weight = "17.6lb",
                width = "15.56in",
                materialGroup = MaterialGroup.SteelLadder,
                systems = allSystems,
                active = false,
                customOptions = new MaterialOptionsData {LadderType = LadderTypes.BracketOnly, Material = Materials.ConstructMaterial.Steel, GroupTag = "LaddersSteel"}
            });

            // 5' ladder: 22.02lb, just over 5 × 4.4lb = 22lb. All SAL ladders use width 15.56in,
            // while the SALB bracket uses 16in.
            list.Add(new MaterialData {
                partNo = "SAL05",
                description = "Access Ladder 5'",
                length = "5ft",
                actualLength = "5ft",
                weight = "22.02lb",
                width = "15.56in",
                materialGroup = MaterialGroup.SteelLadder,
                systems = allSystems,
                customOptions = new MaterialOptionsData {LadderType = LadderTypes.BracketOnly, Material = Materials.ConstructMaterial.Steel, GroupTag = "LaddersSteel"}
            });

            // Inactive like the other even sizes. 26.4lb is exactly 6 × 4.4lb.
            list.Add(new MaterialData {
                partNo = "SAL06",
                description = "Access Ladder 6'",
                length = "6ft",
                actualLength = "6ft",
                weight = "26.4lb",
                width = "15.56in",
                materialGroup = MaterialGroup.SteelLadder,
                systems = allSystems,
                active = false,
                customOptions = new MaterialOptionsData {LadderType = LadderTypes.BracketOnly, Material = Materials.ConstructMaterial.Steel, GroupTag = "LaddersSteel"}
            });

            // Last steel ladder. SALB and the SAL ladders differ in MaterialGroup (LadderBracket
            // against SteelLadder) but carry identical custom options. GroupTag LaddersSteel is
            // one field that ties them together.
            list.Add(new MaterialData {
                partNo = "SAL07",
                description = "Access Ladder 7'",
                length = "7ft",
                actualLength = "7ft",
                weight = "30.8lb",
                width = "15.56in",
                materialGroup = MaterialGroup.SteelLadder,
                systems = allSystems,
                customOptions = new MaterialOptionsData {LadderType = LadderTypes.BracketOnly, Material = Materials.ConstructMaterial.Steel, GroupTag = "LaddersSteel"}
            });

            // Aluminum ladders in the Ladder group carry no customOptions and are given in metric.
            // Length equals actualLength, width is 380mm, and weight is a plain kilogram value.
            list.Add(new MaterialData {
                partNo = "SILA024",
                description = "Aluminum Ladder 2.4m",
                length = "2400mm",
                actualLength = "2400mm",
                weight = "5.85kg",
                width = "380mm",
                materialGroup = MaterialGroup.Ladder,
                systems = allSystems,
            });
            // Length and actualLength hold the same distance in two notations, 3000mm and 3m. Each
            // string carries its own unit, so both forms appear side by side in the data.
            list.Add(new MaterialData {
                partNo = "SILA030",
                description = "Aluminum Ladder 3.0m",
                length = "3000mm",
                actualLength = "3m",
                weight = "6.8kg",
                width = "380mm",
                materialGroup = MaterialGroup.Ladder,
                systems = allSystems,
            });
            // 3.3m aluminum ladder: both lengths 3300mm, 7.0kg.
            list.Add(new MaterialData {
                partNo = "SILA033",
                description = "Aluminum Ladder 3.3m",
                length = "3300mm",
                actualLength = "3300mm",
                weight = "7.0kg",
                width = "380mm",
                materialGroup = MaterialGroup.Ladder,
                systems = allSystems,
            });
            // 3.6m aluminum ladder: 7.35kg, only 0.35kg over the 3.3m size.
            list.Add(new MaterialData {
                partNo = "SILA036",
                description = "Aluminum Ladder 3.6m",
                length = "3600mm",
                actualLength = "3600mm",
                weight = "7.35kg",
                width = "380mm",
                materialGroup = MaterialGroup.Ladder,
                systems = allSystems,
            });
            // Weight jumps from 7.35kg at 3.6m to 10.7kg at 4.2m. Ladder weights are listed per
            // size, not derived from length.
            list.Add(new MaterialData {
                partNo = "SILA042",
                description = "Aluminum Ladder 4.2m",
                length = "4200mm",
                actualLength = "4200mm",
                weight = "10.7kg",
                width = "380mm",
                materialGroup = MaterialGroup.Ladder,
                systems = allSystems,
            });
            // 4.8m aluminum ladder: both lengths 4800mm, 12.1kg.
            list.Add(new MaterialData {
                partNo = "SILA048",
                description = "Aluminum Ladder 4.8m",
                length = "4800mm",
                actualLength = "4800mm",
                weight = "12.1kg",
                width = "380mm",
                materialGroup = MaterialGroup.Ladder,
                systems = allSystems,
            });
            // 5.4m aluminum ladder: both lengths 5400mm, 13.7kg.
            list.Add(new MaterialData {
                partNo = "SILA054",
                description = "Aluminum Ladder 5.4m",
                length = "5400mm",
                actualLength = "5400mm",
                weight = "13.7kg",
                width = "380mm",
                materialGroup = MaterialGroup.Ladder,
                systems = allSystems,
            });
            // Both length fields use the short metre form 6m here, whereas most shorter sizes use
            // millimetres.
            list.Add(new MaterialData {
                partNo = "SILA060",
                description = "Aluminum Ladder 6.0m",
                length = "6m",
                actualLength = "6m",
                weight = "13.95kg",
                width = "380mm",
                materialGroup = MaterialGroup.Ladder,
                systems = allSystems,
            });
            // Longest aluminum ladder: 7m at 16.3kg, still 380mm wide.
            list.Add(new MaterialData {
                partNo = "SILA070",
                description = "Aluminum Ladder 7.0m",
                length = "7m",
                actualLength = "7m",
                weight = "16.3kg",
                width = "380mm",
                materialGroup = MaterialGroup.Ladder,
                systems = allSystems,
            });

            // Timber ladders match the aluminum series size for size, 2.4m to 7m at width 380mm,
            // in their own TimberLadder group. Each weighs more than its aluminum counterpart, for
            // example 10.7kg against 5.85kg at 2.4m.
            list.Add(new MaterialData {
                partNo = "SILT024",
                description = "Timber Ladder 2.4m",
                length = "2400mm",
                actualLength = "2400mm",
                weight = "10.7kg",
                width = "380mm",
                materialGroup = MaterialGroup.TimberLadder,
                systems = allSystems,
            });
            // Uses 3m in both fields, while the aluminum SILA030 writes 3000mm for length and 3m
            // for actualLength.
            list.Add(new MaterialData {
                partNo = "SILT030",
                description = "Timber Ladder 3.0m",
                length = "3m",
                actualLength = "3m",
                weight = "13.3kg",
                width = "380mm",
                materialGroup = MaterialGroup.TimberLadder,
                systems = allSystems,
            });
            // 3.3m timber ladder: 14.5kg, against 7.0kg for the aluminum one.
            list.Add(new MaterialData {
                partNo = "SILT033",
                description = "Timber Ladder 3.3m",
                length = "3300mm",
                actualLength = "3300mm",
                weight = "14.5kg",
                width = "380mm",
                materialGroup = MaterialGroup.TimberLadder,
                systems = allSystems,
            });
            // 3.6m timber ladder: 15.6kg.
            list.Add(new MaterialData {
                partNo = "SILT036",
                description = "Timber Ladder 3.6m",
                length = "3600mm",
                actualLength = "3600mm",
                weight = "15.6kg",
                width = "380mm",
                materialGroup = MaterialGroup.TimberLadder,
                systems = allSystems,
            });
            // 4.2m timber ladder: 18.2kg, against 10.7kg for the aluminum one.
            list.Add(new MaterialData {
                partNo = "SILT042",
                description = "Timber Ladder 4.2m",
                length = "4200mm",
                actualLength = "4200mm",
                weight = "18.2kg",
                width = "380mm",
                materialGroup = MaterialGroup.TimberLadder,
                systems = allSystems,
            });
            // 4.8m timber ladder: 20.8kg.
            list.Add(new MaterialData {
                partNo = "SILT048",
                description = "Timber Ladder 4.8m",
                length = "4800mm",
                actualLength = "4800mm",
                weight = "20.8kg",
                width = "380mm",
                materialGroup = MaterialGroup.TimberLadder,
                systems = allSystems,
            });
            // 5.4m timber ladder: 24.95kg, given to two decimals.
            list.Add(new MaterialData {
                partNo = "SILT054",
                description = "Timber Ladder 5.4m",
                length = "5400mm",
                actualLength = "5400mm",
                weight = "24.95kg",
                width = "380mm",
                materialGroup = MaterialGroup.TimberLadder,
                systems = allSystems,
            });
            // 6m timber ladder, written in metres like SILA060: 27.05kg.
            list.Add(new MaterialData {
                partNo = "SILT060",
                description = "Timber Ladder 6.0m",
                length = "6m",
                actualLength = "6m",
                weight = "27.05kg",
                width = "380mm",
                materialGroup = MaterialGroup.TimberLadder,
                systems = allSystems,
            });
            // Longest timber ladder: 7m at 31.5kg, nearly twice the aluminum 16.3kg.
            list.Add(new MaterialData {
                partNo = "SILT070",
                description = "Timber Ladder 7.0m",
                length = "7m",
                actualLength = "7m",
                weight = "31.5kg",
                width = "380mm",
                materialGroup = MaterialGroup.TimberLadder,
                systems = allSystems,
            });
            // Only ladder part that sets height. Length, actualLength and height are all 900mm and
            // width is 700mm, in the LadderCage group.
            list.Add(new MaterialData {
                partNo = "ULSC",
                description = "Ladder Safety Cage",
                length = "900mm",
                actualLength = "900mm",
                width = "700mm",
                height = "900mm",
                weight = "18.3kg",
                materialGroup = MaterialGroup.LadderCage,
                systems = allSystems,
            });

            //Systems - Planking
            list.Add(new MaterialData {
                oldId = "~RWP02",
                partNo = "WP02",
                description = "Wood Plank 2'",
                length = "1ft",
                actualLength = "2ft",
                weight = "2 * 1.82kg",
                width = "9.25in",
                materialGroup = MaterialGroup.Plank,
                systems = starSystems,
            });
            // Every wood plank keeps an explicit oldId of the form ~RWP followed by its size,
            // distinct from its WP part number, so the id pass skips all of them. Up to 4', length
            // is one foot under actualLength, here 2ft against 3ft. Width is 9.25in throughout.
            list.Add(new MaterialData {
                oldId = "~RWP03",
                partNo = "WP03",
                description = "Wood Plank 3'",
                length = "2ft",
                actualLength = "3ft",
                weight = "3 * 1.82kg",
                width = "9.25in",
                materialGroup = MaterialGroup.Plank,
                systems = starSystems,
            });
            // Last plank with a one-foot gap (3ft against 4ft). From 5' the gap widens.
            list.Add(new MaterialData {
                oldId = "~RWP04",
                partNo = "WP04",
                description = "Wood Plank 4'",
                length = "3ft",
                actualLength = "4ft",
                weight = "4 * 1.82kg",
                width = "9.25in",
                materialGroup = MaterialGroup.Plank,
                systems = starSystems,
            });
            // Only plank with a fractional length: 3.5ft against 5ft, a gap of 1.5ft between the
            // 1ft and 2ft steps. 5 * 1.82kg comes to 9.1kg.
            list.Add(new MaterialData {
                oldId = "~RWP05",
                partNo = "WP05",
                description = "Wood Plank 5'",
                length = "3.5ft",
                actualLength = "5ft",
                weight = "5 * 1.82kg",
                width = "9.25in",
                materialGroup = MaterialGroup.Plank,
                systems = starSystems,
            });
            // From this size on, length is actualLength minus two feet: 4ft for a 6ft plank. The
            // weight string 6 * 1.82kg comes to 10.92kg as a product.
            list.Add(new MaterialData {
                oldId = "~RWP06",
                partNo = "WP06",
                description = "Wood Plank 6'",
                length = "4ft",
                actualLength = "6ft",
                weight = "6 * 1.82kg",
                width = "9.25in",
                materialGroup = MaterialGroup.Plank,
                systems = starSystems,
            });
            // 7' plank: 5ft against 7ft. 7 * 1.82kg comes to 12.74kg.
            list.Add(new MaterialData {
                oldId = "~RWP07",
                partNo = "WP07",
                description = "Wood Plank 7'",
                length = "5ft",
                actualLength = "7ft",
                weight = "7 * 1.82kg",
                width = "9.25in",
                materialGroup = MaterialGroup.Plank,
                systems = starSystems,
            });
            // 8' plank: 6ft against 8ft. 8 * 1.82kg comes to 14.56kg.
            list.Add(new MaterialData {
                oldId = "~RWP08",
                partNo = "WP08",
                description = "Wood Plank 8'",
                length = "6ft",
                actualLength = "8ft",
                weight = "8 * 1.82kg",
                width = "9.25in",
                materialGroup = MaterialGroup.Plank,
                systems = starSystems,
            });
            // 9' plank: 7ft against 9ft. 9 * 1.82kg comes to 16.38kg.
            list.Add(new MaterialData {
                oldId = "~RWP09",
                partNo = "WP09",
                description = "Wood Plank 9'",
                length = "7ft",
                actualLength = "9ft",
                weight = "9 * 1.82kg",
                width = "9.25in",
                materialGroup = MaterialGroup.Plank,
                systems = starSystems,
            });
            // 10' plank: 8ft against 10ft. 10 * 1.82kg comes to 18.2kg.
            list.Add(new MaterialData {
                oldId = "~RWP10",
                partNo = "WP10",
                description = "Wood Plank 10'",
                length = "8ft",
                actualLength = "10ft",
                weight = "10 * 1.82kg",
                width = "9.25in",
                materialGroup = MaterialGroup.Plank,
                systems = starSystems,
            });
            // 11' plank: 9ft against 11ft. 11 * 1.82kg comes to 20.02kg.
            list.Add(new MaterialData {
                oldId = "~RWP11",
                partNo = "WP11",
                description = "Wood Plank 11'",
                length = "9ft",
                actualLength = "11ft",
                weight = "11 * 1.82kg",
                width = "9.25in",
                materialGroup = MaterialGroup.Plank,
                systems = starSystems,
            });
            // After 12' the plank sizes step by two feet: 14', 16', 18', 20'. 12 * 1.82kg comes to
            // 21.84kg.
            list.Add(new MaterialData {
                oldId = "~RWP12",
                partNo = "WP12",
                description = "Wood Plank 12'",
                length = "10ft",
                actualLength = "12ft",
                weight = "12 * 1.82kg",
                width = "9.25in",
                materialGroup = MaterialGroup.Plank,
                systems = starSystems,
            });
            // 14' plank: 12ft against 14ft. 14 * 1.82kg comes to 25.48kg.
            list.Add(new MaterialData {
                oldId = "~RWP14",
                partNo = "WP14",
                description = "Wood Plank 14'",
                length = "12ft",
                actualLength = "14ft",
                weight = "14 * 1.82kg",
                width = "9.25in",
                materialGroup = MaterialGroup.Plank,
                systems = starSystems,
            });
            // 16' plank: 14ft against 16ft. 16 * 1.82kg comes to 29.12kg.
            list.Add(new MaterialData {
                oldId = "~RWP16",
                partNo = "WP16",
                description = "Wood Plank 16'",
                length = "14ft",
                actualLength = "16ft",
                weight = "16 * 1.82kg",
                width = "9.25in",
                materialGroup = MaterialGroup.Plank,
                systems = starSystems,
            });
            // 18' plank: 16ft against 18ft. 18 * 1.82kg comes to 32.76kg.
            list.Add(new MaterialData {
                oldId = "~RWP18",
                partNo = "WP18",
                description = "Wood Plank 18'",
                length = "16ft",
                actualLength = "18ft",
                weight = "18 * 1.82kg",
                width = "9.25in",
                materialGroup = MaterialGroup.Plank,
                systems = starSystems,
            });
            // Longest plank: 18ft against 20ft. 20 * 1.82kg comes to 36.4kg.
            list.Add(new MaterialData {
                oldId = "~RWP20",
                partNo = "WP20",
                description = "Wood Plank 20'",
                length = "18ft",
                actualLength = "20ft",
                weight = "20 * 1.82kg",
                width = "9.25in",
                materialGroup = MaterialGroup.Plank,
                systems = starSystems,
            });

            // Steel battens store length as a subtraction string, actualLength minus 0.3m. 1m -
            // 0.3m works out to 0.7m. All eight battens, SB3 and SB2, set active to false.
            list.Add(new MaterialData {
                partNo = "SB3.100",
                description = "Steel Batten 1m",
                length = "1m - 0.3m",
                actualLength = "1m",
                weight = "6.5kg",
                width = "0.3m",
                materialGroup = MaterialGroup.SteelBattenMetal,
                systems = starSystems,
                active = false
            });
            // 1.5m - 0.3m works out to 1.2m; weight 10.3kg.
            list.Add(new MaterialData {
                partNo = "SB3.150",
                description = "Steel Batten 1.5m",
                length = "1.5m - 0.3m",
                actualLength = "1.5m",
                weight = "10.3kg",
                width = "0.3m",
                materialGroup = MaterialGroup.SteelBattenMetal,
                systems = starSystems,
                active = false
            });
            // 2m - 0.3m works out to 1.7m; weight 12.8kg.
            list.Add(new MaterialData {
                partNo = "SB3.200",
                description = "Steel Batten 2m",
                length = "2m - 0.3m",
                actualLength = "2m",
                weight = "12.8kg",
                width = "0.3m",
                materialGroup = MaterialGroup.SteelBattenMetal,
                systems = starSystems,
                active = false
            });
            // Last of the 0.3m-wide SB3 set: 2.5m - 0.3m works out to 2.2m.
            list.Add(new MaterialData {
                partNo = "SB3.250",
                description = "Steel Batten 2.5m",
                length = "2.5m - 0.3m",
                actualLength = "2.5m",
                weight = "15.3kg",
                width = "0.3m",
                materialGroup = MaterialGroup.SteelBattenMetal,
                systems = starSystems,
                active = false
            });
            // The SB2 series repeats the SB3 sizes and descriptions word for word, but with width
            // 0.2m and lower weights (4.8kg against 6.5kg at 1m). Only part number, width and
            // weight tell the two series apart.
            list.Add(new MaterialData {
                partNo = "SB2.100",
                description = "Steel Batten 1m",
                length = "1m - 0.3m",
                actualLength = "1m",
                weight = "4.8kg",
                width = "0.2m",
                materialGroup = MaterialGroup.SteelBattenMetal,
                systems = starSystems,
                active = false
            });
            // 1.5m SB2 batten: 7.2kg against 10.3kg for the SB3 version.
            list.Add(new MaterialData {
                partNo = "SB2.150",
                description = "Steel Batten 1.5m",
                length = "1.5m - 0.3m",
                actualLength = "1.5m",
                weight = "7.2kg",
                width = "0.2m",
                materialGroup = MaterialGroup.SteelBattenMetal,
                systems = starSystems,
                active = false
            });
            // 2m SB2 batten: 9.5kg against 12.8kg for the SB3 version.
            list.Add(new MaterialData {
                partNo = "SB2.200",
                description = "Steel Batten 2m",
                length = "2m - 0.3m",
                actualLength = "2m",
                weight = "9.5kg",
                width = "0.2m",
                materialGroup = MaterialGroup.SteelBattenMetal,
                systems = starSystems,
                active = false
            });
            // Last batten: 2.5m at 11.8kg, against 15.3kg for the SB3 version.
            list.Add(new MaterialData {
                partNo = "SB2.250",
                description = "Steel Batten 2.5m",
                length = "2.5m - 0.3m",
                actualLength = "2.5m",
                weight = "11.8kg",
                width = "0.2m",
                materialGroup = MaterialGroup.SteelBattenMetal,
                systems = starSystems,
                active = false
            });

            //Systems - Toeboards
            list.Add(new MaterialData {
                partNo = "WT01",
                description = "Wood Toeboard 1'",
                length = "1ft",
                actualLength = "1ft",
                weight = "1 * 1.5kg",
                width = "1.5in",
                height = "3.5in",
                materialGroup = MaterialGroup.Toeboard,
                systems = starSystems,
            });
            // Toeboards keep length equal to actualLength, unlike planks and tubes. They all share
            // width 1.5in and height 3.5in. Weight is written as the foot count times 1.5kg, 3kg
            // here as a product.
            list.Add(new MaterialData {
                partNo = "WT02",
                description = "Wood Toeboard 2'",
                length = "2ft",
                actualLength = "2ft",
                weight = "2 * 1.5kg",
                width = "1.5in",
                height = "3.5in",
                materialGroup = MaterialGroup.Toeboard,
                systems = starSystems,
            });
            // 3' toeboard: 3 * 1.5kg comes to 4.5kg.
            list.Add(new MaterialData {
                partNo = "WT03",
                description = "Wood Toeboard 3'",
                length = "3ft",
                actualLength = "3ft",
                weight = "3 * 1.5kg",
                width = "1.5in",
                height = "3.5in",
                materialGroup = MaterialGroup.Toeboard,
                systems = starSystems,
            });
            // 4' toeboard: 4 * 1.5kg comes to 6kg.
            list.Add(new MaterialData {
                partNo = "WT04",
                description = "Wood Toeboard 4'",
                length = "4ft",
                actualLength = "4ft",
                weight = "4 * 1.5kg",
                width = "1.5in",
                height = "3.5in",
                materialGroup = MaterialGroup.Toeboard,
                systems = starSystems,
            });
            // 5' toeboard: 5 * 1.5kg comes to 7.5kg.
            list.Add(new MaterialData {
                partNo = "WT05",
                description = "Wood Toeboard 5'",
                length = "5ft",
                actualLength = "5ft",
                weight = "5 * 1.5kg",
                width = "1.5in",
                height = "3.5in",
                materialGroup = MaterialGroup.Toeboard,
                systems = starSystems,
            });
            // 6' toeboard: 6 * 1.5kg comes to 9kg.
            list.Add(new MaterialData {
                partNo = "WT06",
                description = "Wood Toeboard 6'",
                length = "6ft",
                actualLength = "6ft",
                weight = "6 * 1.5kg",
                width = "1.5in",
                height = "3.5in",
                materialGroup = MaterialGroup.Toeboard,
                systems = starSystems,
            });
            // 7' toeboard: 7 * 1.5kg comes to 10.5kg.
            list.Add(new MaterialData {
                partNo = "WT07",
                description = "Wood Toeboard 7'",
                length = "7ft",
                actualLength = "7ft",
                weight = "7 * 1.5kg",
                width = "1.5in",
                height = "3.5in",
                materialGroup = MaterialGroup.Toeboard,
                systems = starSystems,
            });
            // 8' toeboard: 8 * 1.5kg comes to 12kg.
            list.Add(new MaterialData {
                partNo = "WT08",
                description = "Wood Toeboard 8'",
                length = "8ft",
                actualLength = "8ft",
                weight = "8 * 1.5kg",
                width = "1.5in",
                height = "3.5in",
                materialGroup = MaterialGroup.Toeboard,
                systems = starSystems,
            });
            // 9' toeboard: 9 * 1.5kg comes to 13.5kg.
            list.Add(new MaterialData {
                partNo = "WT09",
                description = "Wood Toeboard 9'",
                length = "9ft",
                actualLength = "9ft",
                weight = "9 * 1.5kg",
                width = "1.5in",
                height = "3.5in",
                materialGroup = MaterialGroup.Toeboard,
                systems = starSystems,
            });
            // 10' toeboard: 10 * 1.5kg comes to 15kg.
            list.Add(new MaterialData {
                partNo = "WT10",
                description = "Wood Toeboard 10'",
                length = "10ft",
                actualLength = "10ft",
                weight = "10 * 1.5kg",
                width = "1.5in",
                height = "3.5in",
                materialGroup = MaterialGroup.Toeboard,
                systems = starSystems,
            });
            // 11' toeboard: 11 * 1.5kg comes to 16.5kg.
            list.Add(new MaterialData {
                partNo = "WT11",
                description = "Wood Toeboard 11'",
                length = "11ft",
                actualLength = "11ft",
                weight = "11 * 1.5kg",
                width = "1.5in",
                height = "3.5in",
                materialGroup = MaterialGroup.Toeboard,
                systems = starSystems,
            });
            // 12' toeboard: 12 * 1.5kg comes to 18kg. The next size skips 13'.
            list.Add(new MaterialData {
                partNo = "WT12",
                description = "Wood Toeboard 12'",
                length = "12ft",
                actualLength = "12ft",
                weight = "12 * 1.5kg",
                width = "1.5in",
                height = "3.5in",
                materialGroup = MaterialGroup.Toeboard,
                systems = starSystems,
            });
            // No 13' toeboard exists; after 12' the series steps to 14' and 16'. 14 * 1.5kg comes
            // to 21kg.
            list.Add(new MaterialData {
                partNo = "WT14",
                description = "Wood Toeboard 14'",
                length = "14ft",
                actualLength = "14ft",
                weight = "14 * 1.5kg",
                width = "1.5in",
                height = "3.5in",
                materialGroup = MaterialGroup.Toeboard,
                systems = starSystems,
            });
            // Longest toeboard: 16 * 1.5kg comes to 24kg as a product.
            list.Add(new MaterialData {
                partNo = "WT16",
                description = "Wood Toeboard 16'",
                length = "16ft",
                actualLength = "16ft",
                weight = "16 * 1.5kg",
                width = "1.5in",
                height = "3.5in",
                materialGroup = MaterialGroup.Toeboard,
                systems = starSystems,
            });


            //Systems - Aluminum Profiles
            list.Add(new MaterialData {
                partNo = "ALB03",
                description = "Aluminum Beam 3'",
                length = "3ft",
                actualLength = "3ft",
                weight = "3 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // Aluminum beams carry version 6.2 and sit in the AluminumReturnProfile group. Length
            // equals actualLength and width is 6.5in. Weight is the foot count times 1.82kg, so
            // 4ft comes to 7.28kg as a product.
            list.Add(new MaterialData {
                partNo = "ALB04",
                description = "Aluminum Beam 4'",
                length = "4ft",
                actualLength = "4ft",
                weight = "4 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // 5' beam: 5 * 1.82kg comes to 9.1kg.
            list.Add(new MaterialData {
                partNo = "ALB05",
                description = "Aluminum Beam 5'",
                length = "5ft",
                actualLength = "5ft",
                weight = "5 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // 6' beam: 6 * 1.82kg comes to 10.92kg.
            list.Add(new MaterialData {
                partNo = "ALB06",
                description = "Aluminum Beam 6'",
                length = "6ft",
                actualLength = "6ft",
                weight = "6 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // 7' beam: 7 * 1.82kg comes to 12.74kg.
            list.Add(new MaterialData {
                partNo = "ALB07",
                description = "Aluminum Beam 7'",
                length = "7ft",
                actualLength = "7ft",
                weight = "7 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // 8' beam: 8 * 1.82kg comes to 14.56kg.
            list.Add(new MaterialData {
                partNo = "ALB08",
                description = "Aluminum Beam 8'",
                length = "8ft",
                actualLength = "8ft",
                weight = "8 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // 9' beam: 9 * 1.82kg comes to 16.38kg.
            list.Add(new MaterialData {
                partNo = "ALB09",
                description = "Aluminum Beam 9'",
                length = "9ft",
                actualLength = "9ft",
                weight = "9 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // 10' beam: 10 * 1.82kg comes to 18.2kg.
            list.Add(new MaterialData {
                partNo = "ALB10",
                description = "Aluminum Beam 10'",
                length = "10ft",
                actualLength = "10ft",
                weight = "10 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // The description's 10'6" (escaped quote as the inch mark) appears as the decimal
            // 10.5ft in both length fields and as the weight factor. 10.5 * 1.82kg comes to
            // 19.11kg as a product.
            list.Add(new MaterialData {
                partNo = "ALB106",
                description = "Aluminum Beam 10'6\"",
                length = "10.5ft",
                actualLength = "10.5ft",
                weight = "10.5 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // 11' beam follows the half-foot size. 11 * 1.82kg comes to 20.02kg.
            list.Add(new MaterialData {
                partNo = "ALB11",
                description = "Aluminum Beam 11'",
                length = "11ft",
                actualLength = "11ft",
                weight = "11 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // 12' beam: 12 * 1.82kg comes to 21.84kg.
            list.Add(new MaterialData {
                partNo = "ALB12",
                description = "Aluminum Beam 12'",
                length = "12ft",
                actualLength = "12ft",
                weight = "12 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // 13' beam: 13 * 1.82kg comes to 23.66kg.
            list.Add(new MaterialData {
                partNo = "ALB13",
                description = "Aluminum Beam 13'",
                length = "13ft",
                actualLength = "13ft",
                weight = "13 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // 14' beam: 14 * 1.82kg comes to 25.48kg.
            list.Add(new MaterialData {
                partNo = "ALB14",
                description = "Aluminum Beam 14'",
                length = "14ft",
                actualLength = "14ft",
                weight = "14 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // 15' beam: 15 * 1.82kg comes to 27.3kg.
            list.Add(new MaterialData {
                partNo = "ALB15",
                description = "Aluminum Beam 15'",
                length = "15ft",
                actualLength = "15ft",
                weight = "15 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // 16' beam: 16 * 1.82kg comes to 29.12kg.
            list.Add(new MaterialData {
                partNo = "ALB16",
                description = "Aluminum Beam 16'",
                length = "16ft",
                actualLength = "16ft",
                weight = "16 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // 17' beam: 17 * 1.82kg comes to 30.94kg.
            list.Add(new MaterialData {
                partNo = "ALB17",
                description = "Aluminum Beam 17'",
                length = "17ft",
                actualLength = "17ft",
                weight = "17 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // 18' beam: 18 * 1.82kg comes to 32.76kg.
            list.Add(new MaterialData {
                partNo = "ALB18",
                description = "Aluminum Beam 18'",
                length = "18ft",
                actualLength = "18ft",
                weight = "18 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // 19' beam: 19 * 1.82kg comes to 34.58kg.
            list.Add(new MaterialData {
                partNo = "ALB19",
                description = "Aluminum Beam 19'",
                length = "19ft",
                actualLength = "19ft",
                weight = "19 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // 20' beam: 20 * 1.82kg comes to 36.4kg.
            list.Add(new MaterialData {
                partNo = "ALB20",
                description = "Aluminum Beam 20'",
                length = "20ft",
                actualLength = "20ft",
                weight = "20 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // 21' beam: 21 * 1.82kg comes to 38.22kg.
            list.Add(new MaterialData {
                partNo = "ALB21",
                description = "Aluminum Beam 21'",
                length = "21ft",
                actualLength = "21ft",
                weight = "21 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // 22' beam: the last one-foot step. After it the series goes to 24' and 26', with no
            // 23' or 25'.
            list.Add(new MaterialData {
                partNo = "ALB22",
                description = "Aluminum Beam 22'",
                length = "22ft",
                actualLength = "22ft",
                weight = "22 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // 24' beam: 24 * 1.82kg comes to 43.68kg.
            list.Add(new MaterialData {
                partNo = "ALB24",
                description = "Aluminum Beam 24'",
                length = "24ft",
                actualLength = "24ft",
                weight = "24 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });
            // Longest beam: 26 * 1.82kg comes to 47.32kg as a product.
            list.Add(new MaterialData {
                partNo = "ALB26",
                description = "Aluminum Beam 26'",
                length = "26ft",
                actualLength = "26ft",
                weight = "26 * 1.82kg",
                width = "6.5in",
                materialGroup = MaterialGroup.AluminumReturnProfile,
                systems = allSystems,
                version = "6.2"
            });

            // Stringers sit in the AluminumStringer group at width 7.5in and version 6.2. Weight
            // uses 2.27kg per foot, so 4ft comes to 9.08kg. The sizes are sparse: 4', 9', 10',
            // 10'6", 12', 13', 16', 17', 18'.
            list.Add(new MaterialData {
                partNo = "ALS04",
                description = "Aluminum Stringer 4'",
                length = "4ft",
                actualLength = "4ft",
                weight = "4 * 2.27kg",
                width = "7.5in",
                materialGroup = MaterialGroup.AluminumStringer,
                systems = allSystems,
                version = "6.2"
            });
            // Jumps from 4' to 9'. 9 * 2.27kg comes to 20.43kg.
            list.Add(new MaterialData {
                partNo = "ALS09",
                description = "Aluminum Stringer 9'",
                length = "9ft",
                actualLength = "9ft",
                weight = "9 * 2.27kg",
                width = "7.5in",
                materialGroup = MaterialGroup.AluminumStringer,
                systems = allSystems,
                version = "6.2"
            });
            // 10' stringer: 10 * 2.27kg comes to 22.7kg.
            list.Add(new MaterialData {
                partNo = "ALS10",
                description = "Aluminum Stringer 10'",
                length = "10ft",
                actualLength = "10ft",
                weight = "10 * 2.27kg",
                width = "7.5in",
                materialGroup = MaterialGroup.AluminumStringer,
                systems = allSystems,
                version = "6.2"
            });
            // Half-foot stringer written as 10.5ft, as with ALB106. 10.5 * 2.27kg comes to
            // 23.835kg.
            list.Add(new MaterialData {
                partNo = "ALS106",
                description = "Aluminum Stringer 10'6\"",
                length = "10.5ft",
                actualLength = "10.5ft",
                weight = "10.5 * 2.27kg",
                width = "7.5in",
                materialGroup = MaterialGroup.AluminumStringer,
                systems = allSystems,
                version = "6.2"
            });
            // 12' stringer: 12 * 2.27kg comes to 27.24kg.
            list.Add(new MaterialData {
                partNo = "ALS12",
                description = "Aluminum Stringer 12'",
                length = "12ft",
                actualLength = "12ft",
                weight = "12 * 2.27kg",
                width = "7.5in",
                materialGroup = MaterialGroup.AluminumStringer,
                systems = allSystems,
                version = "6.2"
            });
            // 13' stringer: 13 * 2.27kg comes to 29.51kg.
            list.Add(new MaterialData {
                partNo = "ALS13",
                description = "Aluminum Stringer 13'",
                length = "13ft",
                actualLength = "13ft",
                weight = "13 * 2.27kg",
                width = "7.5in",
                materialGroup = MaterialGroup.AluminumStringer,
                systems = allSystems,
                version = "6.2"
            });
            // Jumps from 13' to 16'. 16 * 2.27kg comes to 36.32kg.
            list.Add(new MaterialData {
                partNo = "ALS16",
                description = "Aluminum Stringer 16'",
                length = "16ft",
                actualLength = "16ft",
                weight = "16 * 2.27kg",
                width = "7.5in",
                materialGroup = MaterialGroup.AluminumStringer,
                systems = allSystems,
                version = "6.2"
            });
            // 17' stringer: 17 * 2.27kg comes to 38.59kg.
            list.Add(new MaterialData {
                partNo = "ALS17",
                description = "Aluminum Stringer 17'",
                length = "17ft",
                actualLength = "17ft",
                weight = "17 * 2.27kg",
                width = "7.5in",
                materialGroup = MaterialGroup.AluminumStringer,
                systems = allSystems,
                version = "6.2"
            });
            // Longest stringer: 18 * 2.27kg comes to 40.86kg.
            list.Add(new MaterialData {
                partNo = "ALS18",
                description = "Aluminum Stringer 18'",
                length = "18ft",
                actualLength = "18ft",
                weight = "18 * 2.27kg",
                width = "7.5in",
                materialGroup = MaterialGroup.AluminumStringer,
                systems = allSystems,
                version = "6.2"
            });

            //Screw Jacks
            list.Add(new MaterialData {
                partNo = "SJ24",
                description = "ScrewJack W/ Base Plate",
                length = "2ft",
                actualLength = "2ft",
                weight = "4.09kg",
                width = "40.0mm",
                materialGroup = MaterialGroup.ScrewJack,
                systems = allSystems,
            });
            // Repeats part number SJ24 and every measurement of the screw jack above. It is filed
            // under WeatherCap with HeaderType BasePlateWithWedge and version 6.2. Neither SJ24
            // entry has an oldId, so the final pass gives the first one MatIdPrefix plus SJ24.
            // Finding that taken, it gives this one two prefix copies plus SJ24. Swapping the two
            // entries would swap their ids.
            list.Add(new MaterialData {
                partNo = "SJ24",
                description = "ScrewJack W/ Base Plate",
                length = "2ft",
                actualLength = "2ft",
                weight = "4.09kg",
                width = "40.0mm",
                materialGroup = MaterialGroup.WeatherCap,
                systems = allSystems,
                customOptions = new MaterialOptionsData
                {HeaderType = HeaderType.BasePlateWithWedge},
                version = "6.2"
            });
            // Swivel jack with its own SwivelWeatherJack group and no custom options. It weighs
            // 4.53kg against 4.09kg for SJ24 and has the same 2ft length and 40.0mm width.
            list.Add(new MaterialData {
                partNo = "SWSJ24",
                description = "Swivel ScrewJack W/ Base",
                length = "2ft",
                actualLength = "2ft",
                weight = "4.53kg",
                width = "40.0mm",
                materialGroup = MaterialGroup.SwivelWeatherJack,
                systems = allSystems,
            });
            // Shares the WeatherCap group with the second SJ24 entry; HeaderType WeatherHead
            // rather than BasePlateWithWedge is the field that separates them. Length 9in sits one
            // inch under actualLength 10in, and it is one of the few entries here that sets
            // height.
            list.Add(new MaterialData {
                partNo = "AUHJ",
                description = "U-Head Jack",
                length = "9in",
                actualLength = "10in",
                weight = "4.5kg",
                width = "8in",
                height = "4in",
                materialGroup = MaterialGroup.WeatherCap,
                systems = allSystems,
                customOptions = new MaterialOptionsData {HeaderType = HeaderType.WeatherHead},
                version = "6.2"
            });
            // Fixed caster adapter filed under the DropPin group, tagged starSystems and version
            // 6.2. Its weight is in pounds (9.1lb) while the neighbouring caster parts use
            // kilograms.
            list.Add(new MaterialData {
                partNo = "SCRFX",
                description = "Caster Adapter Fixed",
                length = "11.5in",
                actualLength = "11.5in",
                width = "6in",
                weight = "9.1lb",
                materialGroup = MaterialGroup.DropPin,
                systems = starSystems,
                version = "6.2"
            });
            // Caster screw jack adapter in the CasterJack group. Length 1ft against actualLength
            // 2ft, the same one-foot gap as the tubes.
            list.Add(new MaterialData {
                partNo = "SJ24C",
                description = "Caster ScrewJack Adapter",
                length = "1ft",
                actualLength = "2ft",
                weight = "4.55kg",
                width = "40.0mm",
                materialGroup = MaterialGroup.CasterJack,
                systems = starSystems,
                version = "6.2"
            });
            // The two casters are the only entries here with version 6.5. The 12in caster lists
            // actualLength 14.5in, 2.5in over its nominal length.
            list.Add(new MaterialData {
                partNo = "SCR12",
                description = "Caster 12\"",
                length = "12in",
                actualLength = "14.5in",
                weight = "16.6kg",
                width = "2in",
                materialGroup = MaterialGroup.Caster,
                systems = starSystems,
                version = "6.5"
            });
            // The 8in caster lists actualLength 9.5in, 1.5in over nominal. The gap between the two
            // length fields is therefore not a fixed offset across caster sizes.
            list.Add(new MaterialData {
                partNo = "SCR8",
                description = "Caster 8\"",
                length = "8in",
                actualLength = "9.5in",
                weight = "7kg",
                width = "2in",
                materialGroup = MaterialGroup.Caster,
                systems = starSystems,
                version = "6.5"
            });

            // Single mud sill size: 2ft long, width 1ft, height 1.5in, on allSystems.
            list.Add(new MaterialData {
                partNo = "MUDSIL2",
                description = "Mud Sill 2ft",
                length = "2ft",
                actualLength = "2ft",
                weight = "4.0kg",
                width = "1ft",
                height = "1.5in",
                materialGroup = MaterialGroup.MudSill,
                systems = allSystems
            });
            // Sets only part number, description, weight, group and systems. Length, actualLength
            // and width keep MaterialData's defaults, whereas the clamps spell out "0" for their
            // lengths.
            list.Add(new MaterialData {
                partNo = "TIE",
                description = "Push/Pull Tie",
                weight = "0kg",
                materialGroup = MaterialGroup.PushPullTie,
                systems = allSystems,
            });

            // Boiler saddle brace measured in inches (120in, which is 10ft), with the shared
            // TubeSize width and filed under MaterialGroup BoilerFL.
            list.Add(new MaterialData {
                partNo = "BS-FB10",
                description = "Boiler Saddle Brace",
                length = "120in",
                actualLength = "120in",
                weight = "13.0kg",
                width = TubeSize,
                materialGroup = MaterialGroup.BoilerFL,
                systems = allSystems,
            });
            // Fixed support chair: customOptions holds only Angle 55deg. Angles are strings with a
            // deg suffix, like the dimension strings.
            list.Add(new MaterialData {
                partNo = "BS-SB",
                description = "Boiler Support Chair",
                length = "14in",
                actualLength = "14in",
                weight = "12.3kg",
                width = "7.5in",
                height = "20in",
                materialGroup = MaterialGroup.BoilerSpringJack,
                systems = allSystems,
                customOptions = new MaterialOptionsData {Angle = "55deg"}
            });
            // Adjustable chair: Angle 45deg plus StartOffset 18.5in and EndOffset 24in, the only
            // entry here that sets either offset. Length 17in sits 2in under actualLength 19in.
            list.Add(new MaterialData {
                partNo = "BS-ASB",
                description = "Boiler Adjustable Support Chair",
                length = "17in",
                actualLength = "19in",
                weight = "23.7kg",
                width = "10in",
                height = "21.25in",
                materialGroup = MaterialGroup.BoilerSpringJack,
                systems = allSystems,
                customOptions = new MaterialOptionsData {Angle = "45deg", StartOffset = "18.5in", EndOffset = "24in"}
            });
            // The three throat headers share width 6.5in, height .6m and Angle 55deg and differ
            // only in length and weight. Height is metric while length is in inches, which the
            // per-string unit suffix allows.
            list.Add(new MaterialData {
                partNo = "BS-TH4C",
                description = "Throat Header 4ft",
                length = "57in",
                actualLength = "57in",
                weight = "18.3kg",
                width = "6.5in",
                height = ".6m",
                materialGroup = MaterialGroup.BoilerTrussHeader,
                systems = allSystems,
                customOptions = new MaterialOptionsData {Angle = "55deg"}
            });
            // 5ft throat header: 60.5in long, 19kg.
            list.Add(new MaterialData {
                partNo = "BS-TH5C",
                description = "Throat Header 5ft",
                length = "60.5in",
                actualLength = "60.5in",
                weight = "19kg",
                width = "6.5in",
                height = ".6m",
                materialGroup = MaterialGroup.BoilerTrussHeader,
                systems = allSystems,
                customOptions = new MaterialOptionsData {Angle = "55deg"}
            });
            // 6ft throat header: 77in long, 21.6kg.
            list.Add(new MaterialData {
                partNo = "BS-TH6C",
                description = "Throat Header 6ft",
                length = "77in",
                actualLength = "77in",
                weight = "21.6kg",
                width = "6.5in",
                height = ".6m",
                materialGroup = MaterialGroup.BoilerTrussHeader,
                systems = allSystems,
                customOptions = new MaterialOptionsData {Angle = "55deg"}
            });
            // Base beams add Depth 13.125in to the 55deg Angle in their custom options. This 4ft
            // beam is 54in long, 4in wide, 8.25in high and weighs 48.0kg.
            list.Add(new MaterialData {
                partNo = "BS-BB4",
                description = "Boiler Base Beam 4ft",
                length = "54in",
                actualLength = "54in",
                weight = "48.0kg",
                width = "4in",
                height = "8.25in",
                materialGroup = MaterialGroup.BoilerBase,
                systems = allSystems,
                customOptions = new MaterialOptionsData {Depth = "13.125in", Angle = "55deg"}
            });
            // 6ft base beam: 79in long at 62.8kg, with the same 4in by 8.25in section as the 4ft
            // beam.
            list.Add(new MaterialData {
                partNo = "BS-BB6",
                description = "Boiler Base Beam 6ft",
                length = "79in",
                actualLength = "79in",
                weight = "62.8kg",
                width = "4in",
                height = "8.25in",
                materialGroup = MaterialGroup.BoilerBase,
                systems = allSystems,
                customOptions = new MaterialOptionsData {Depth = "13.125in", Angle = "55deg"}
            });
            // Only base beam that sets Material, to Aluminum; the others leave it at its default.
            // It is 8in wide against 4in for the others, and weighs 48.7kg at 103in, less than the
            // 6ft beam.
            list.Add(new MaterialData {
                partNo = "BS-BBA8",
                description = "Boiler Base Beam 8ft Alum.",
                length = "103in",
                actualLength = "103in",
                weight = "48.7kg",
                width = "8in",
                height = "8.25in",
                materialGroup = MaterialGroup.BoilerBase,
                systems = allSystems,
                customOptions = new MaterialOptionsData
                {Depth = "13.125in", Angle = "55deg", Material = Materials.ConstructMaterial.Aluminum}
            });
            // Taller than the other base beams (11.5625in against 8.25in) and the heaviest entry
            // in the list at 102.0kg.
            list.Add(new MaterialData {
                partNo = "BS-BB10",
                description = "Boiler Base Beam 10ft",
                length = "123in",
                actualLength = "123in",
                weight = "102.0kg",
                width = "4in",
                height = "11.5625in",
                materialGroup = MaterialGroup.BoilerBase,
                systems = allSystems,
                customOptions = new MaterialOptionsData {Depth = "13.125in", Angle = "55deg"}
            });

            //Boiler Support Frames
            list.Add(new MaterialData {
                partNo = "BS-SFS",
                description = "Boiler Support Frame Starter",
                length = "4in",
                actualLength = "10in",
                weight = "3.4kg",
                width = "11in",
                height = "12in",
                materialGroup = MaterialGroup.BoilerSupportFrame,
                systems = allSystems
            });
            // Support frames write actualLength as nominal plus 6in, so 12in + 6in works out to
            // 18in. The starter frame above instead pairs a plain length of 4in with actualLength
            // 10in.
            list.Add(new MaterialData {
                partNo = "BS-SF1",
                description = "Boiler Support Frame 1ft",
                length = "12in",
                actualLength = "12in + 6in",
                weight = "6.1kg",
                width = "11in",
                height = "12in",
                materialGroup = MaterialGroup.BoilerSupportFrame,
                systems = allSystems
            });
            // 3ft frame: 36in + 6in works out to 42in; 13.2kg.
            list.Add(new MaterialData {
                partNo = "BS-SF3",
                description = "Boiler Support Frame 3ft",
                length = "36in",
                actualLength = "36in + 6in",
                weight = "13.2kg",
                width = "11in",
                height = "12in",
                materialGroup = MaterialGroup.BoilerSupportFrame,
                systems = allSystems
            });
            // 5ft frame: 60in + 6in works out to 66in; 20.2kg.
            list.Add(new MaterialData {
                partNo = "BS-SF5",
                description = "Boiler Support Frame 5ft",
                length = "60in",
                actualLength = "60in + 6in",
                weight = "20.2kg",
                width = "11in",
                height = "12in",
                materialGroup = MaterialGroup.BoilerSupportFrame,
                systems = allSystems
            });
            // Last catalogue entry before the id pass. 72in + 6in works out to 78in; 22.0kg.
            list.Add(new MaterialData {
                partNo = "BS-SF6",
                description = "Boiler Support Frame 6ft",
                length = "72in",
                actualLength = "72in + 6in",
                weight = "22.0kg",
                width = "11in",
                height = "12in",
                materialGroup = MaterialGroup.BoilerSupportFrame,
                systems = allSystems
            });

            // Visits the entries whose oldId IsNullOrEmpty reports as unset. LINQ's Where runs
            // lazily during the loop. That works because the loop only changes each item's oldId
            // and never adds or removes list elements, so the List is not structurally modified.
            // An item is already yielded when its id is set, and later Any checks see the new
            // value.
            foreach (var item in list.Where(x => x.oldId.IsNullOrEmpty())) {
                // Starts from one copy of the class's MatIdPrefix. Each collision appends another
                // copy, so the candidate grows until it is unique.
                var prefixAttempt = MatIdPrefix;
                // Candidate id is the current prefix string followed by the part number. For TCIBC
                // on the first try it is MatIdPrefix then TCIBC.
                var newId = $"{prefixAttempt}{item.partNo}";
                // Checks the candidate against every oldId in the list: explicit ones such as
                // ~RWP02, and ids assigned earlier in this loop. Because of the earlier
                // assignments, the second SJ24 entry sees the first one's id and has to retry. The
                // loop ends once IsEqual matches no oldId.
                while (list.Any(x => x.oldId.IsEqual(newId, true, true))) {
                    // Adds one more prefix copy in front of the part number, so the part number
                    // always stays at the end. For the second SJ24 the next candidate is two
                    // prefix copies followed by SJ24.
                    prefixAttempt += MatIdPrefix;
                    newId = $"{prefixAttempt}{item.partNo}";
                }

                // Stores the id in the entry so later iterations count it in their collision
                // checks. This is why the earlier of two entries sharing a part number keeps the
                // shorter id.
                item.oldId = newId;
            }

            // Returns every entry in insertion order, internal and inactive ones included. Nothing
            // here filters by active, isInternal, systems or version, so that choice is left to
            // the caller.
            return list;
        }
    }
}
