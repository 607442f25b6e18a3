/*
 * Builds the catalogue of Ringlock parts as a list of MaterialData records, one record per part,
 * each tagged with SystemTypes.Ringlock and a MaterialGroup. GetRingTypeMaterials creates every
 * record in one pass of hard-coded initialisers. Sizes are written as unit strings such as "2ft -
 * 1.9in", or as numeric expressions built from the class members TubeSize, RingDia, PlankWidth,
 * GetHypotenuse and a local RingHypotenuse. After all records are added, a final loop gives each
 * record without an oldId a generated one from MatIdPrefix and its partNo. It adds the prefix
 * again and again until no other record in the list holds that id. Each call builds a new list of
 * new records, so two callers never share record instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;

namespace Ixrodor.Designer.Data
{
	public partial class MaterialMaster
	{
		/// <summary>
		/// Records are appended in a fixed order and returned in that order. Within a group, the
		/// entries run roughly from shortest to longest. Any code that takes the first match in a
		/// group gets the earliest entry written here. Inserting a new part in the middle changes
		/// that order but changes no generated ids, because those depend only on partNo and on
		/// which ids are already taken.
		/// </summary>
		internal static List<MaterialData> GetRingTypeMaterials()
		{
			// A length built from a unit string through FxValue. The lattice girders and the side
			// brackets RSSB36 and RSSB310 use it as their height. RLG28W multiplies it by 2, and
			// the loading bay gate uses twice its value less 50. Changing this one value moves all
			// of those sizes together.
			FxValue RingHypotenuse = "500mm";
			// Starts empty and only grows by Add calls, so the position of each record follows the
			// order of the blocks below.
			var mats = new List<MaterialData>();
			// Cached once and assigned to the systems field of every record, so all parts built
			// here report the same system.
			var sys = SystemTypes.Ringlock;

			// Marked active = false, but it still goes into the returned list and still gets a
			// generated oldId at the end. length (160mm) and actualLength (240mm) differ, which
			// shows the two fields are set independently rather than one derived from the other.
			mats.Add(new MaterialData()
			{
				partNo = "RSSC", description = "Support Spigot Clamp", length = "160mm", actualLength = "240mm",
				weight = "2.4kg", width = TubeSize, materialGroup = MaterialGroup.Clamps, systems = sys, active = false,
			});
			// Carries an explicit oldId, so the generation loop at the end passes over it. That id
			// does not follow the "~" plus partNo form that many other entries use.
			mats.Add(new MaterialData()
			{
				oldId = "~RVPBC", partNo = "RBC", description = "Base Collar", length = "160mm", actualLength = "240mm",
				weight = "1.72kg", materialGroup = MaterialGroup.VerticalSupportPosts, width = TubeSize, systems = sys
			});
			// Has no oldId, so one is generated from its partNo later. It shares the
			// VerticalSupportPosts group with RBC but alone sets Priority 2 and a longer
			// actualLength of 430mm.
			mats.Add(new MaterialData()
			{
				partNo = "RLBC-L",
				description = "Base Collar Long",
				length = "160mm",
				actualLength = "430mm",
				weight = "2.1kg",
				width = TubeSize,
				materialGroup = MaterialGroup.VerticalSupportPosts,
				systems = sys,
				customOptions = new MaterialOptionsData() { Priority = 2 }
			});
			// Here length is in millimetres but actualLength is in inches, and width is a fixed
			// "5in" instead of TubeSize. Nothing forces the size fields of one record to use a
			// single unit.
			mats.Add(new MaterialData()
			{
				oldId = "~RSBMR", partNo = "RSBMR", description = "Spigot Beam Rider", length = "100mm", actualLength = "12in",
				width = "5in",  weight = "3.4kg", materialGroup = MaterialGroup.BeamRiders, systems = sys
			});
			// Same sizes as RSBMR apart from a shorter actualLength, but filed under
			// ClampsForBeamRiders instead of BeamRiders, so a lookup by group finds the two apart.
			mats.Add(new MaterialData()
			{
				oldId = "~RBMR", partNo = "RBMR", description = "Beam Rider W/O Spigot", length = "100mm", actualLength = "9in",
				width = "5in",  weight = "2.7kg", materialGroup = MaterialGroup.ClampsForBeamRiders, systems = sys
			});
			// For the standards, length and actualLength carry the same string, with no tube or
			// ring deduction as the ledgers below have. The ring count appears only in the
			// description text, not in any field.
			mats.Add(new MaterialData()
			{
				oldId = "~RVP050", partNo = "RV050", description = "Standard W/ Spigot 1 Ring 0.5m", length = "500.0mm", actualLength = "500.0mm",
				weight = "3.12kg", width = TubeSize, materialGroup = MaterialGroup.VPWithSpigot, systems = sys
			});
			// Every standard with a spigot has an explicit oldId of the form ~RVPnnn, so none of
			// this group reaches the generation loop.
			mats.Add(new MaterialData()
			{
				oldId = "~RVP100", partNo = "RV100", description = "Standard W/ Spigot 2 Ring 1.0m", length = "1000.0mm", actualLength = "1000.0mm",
				weight = "6.69kg", width = TubeSize, materialGroup = MaterialGroup.VPWithSpigot, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RVP150", partNo = "RV150", description = "Standard W/ Spigot 3 Ring 1.5m", length = "1500.0mm", actualLength = "1500.0mm",
				weight = "7.58kg", width = TubeSize, materialGroup = MaterialGroup.VPWithSpigot, systems = sys
			});
			// Each weight in this group equals the weight of the same-height entry in the group
			// without spigot below, for example 10.06kg at 2.0m in both groups.
			mats.Add(new MaterialData()
			{
				oldId = "~RVP200", partNo = "RV200", description = "Standard W/ Spigot 4 Ring 2.0m", length = "2000.0mm", actualLength = "2000.0mm",
				weight = "10.06kg", width = TubeSize, materialGroup = MaterialGroup.VPWithSpigot, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RVP250", partNo = "RV250", description = "Standard W/ Spigot 5 Ring 2.5m", length = "2500.0mm", actualLength = "2500.0mm",
				weight = "12.0kg", width = TubeSize, materialGroup = MaterialGroup.VPWithSpigot, systems = sys
			});
			// Only the 3.0m standard of this group sets customOptions with StartOffset, EndOffset,
			// Spacing and NodeType. The shorter standards leave customOptions unset, so code
			// reading these options must allow for their absence.
			mats.Add(new MaterialData()
			{
				oldId = "~RVP300", partNo = "RV300", description = "Standard W/ Spigot 6 Ring 3.0m", length = "3000.0mm", actualLength = "3000.0mm",
				weight = "14.96kg", width = TubeSize, materialGroup = MaterialGroup.VPWithSpigot, systems = sys,
				customOptions = new MaterialOptionsData() { StartOffset = "60mm", EndOffset = "100mm", Spacing = "500mm", NodeType = VerticalNodeTypes.Standard },
			});
			// The group without spigot mirrors the one above: the same lengths and weights,
			// different partNos, and oldIds of the form ~RSLVPnnn.
			mats.Add(new MaterialData()
			{
				oldId = "~RSLVP050", partNo = "RSLV050", description = "Standard WO/ Spigot 1 Ring 0.5m", length = "500.0mm", actualLength = "500.0mm",
				weight = "3.12kg", width = TubeSize, materialGroup = MaterialGroup.VPWithoutSpigot, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RSLVP100", partNo = "RSLV100", description = "Standard WO/ Spigot 2 Ring 1.0m", length = "1000.0mm", actualLength = "1000.0mm",
				weight = "6.69kg", width = TubeSize, materialGroup = MaterialGroup.VPWithoutSpigot, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RSLVP150", partNo = "RSLV150", description = "Standard WO/ Spigot 3 Ring 1.5m", length = "1500.0mm", actualLength = "1500.0mm",
				weight = "7.58kg", width = TubeSize, materialGroup = MaterialGroup.VPWithoutSpigot, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RSLVP200", partNo = "RSLV200", description = "Standard WO/ Spigot 4 Ring 2.0m", length = "2000.0mm", actualLength = "2000.0mm",
				weight = "10.06kg", width = TubeSize, materialGroup = MaterialGroup.VPWithoutSpigot, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RSLVP250", partNo = "RSLV250", description = "Standard WO/ Spigot 5 Ring 2.5m", length = "2500.0mm", actualLength = "2500.0mm",
				weight = "12.0kg", width = TubeSize, materialGroup = MaterialGroup.VPWithoutSpigot, systems = sys
			});
			// Repeats the node options of RV300 exactly. If one set of values changes, the other
			// stays as it is unless it is edited as well.
			mats.Add(new MaterialData()
			{
				oldId = "~RSLVP300", partNo = "RSLV300", description = "Standard WO/ Spigot 6 Ring 3.0m", length = "3000.0mm", actualLength = "3000.0mm",
				weight = "14.96kg", width = TubeSize, materialGroup = MaterialGroup.VPWithoutSpigot, systems = sys,
				customOptions = new MaterialOptionsData() { StartOffset = "60mm", EndOffset = "100mm", Spacing = "500mm", NodeType = VerticalNodeTypes.Standard },
			});
			// Ledger actualLength is a unit expression string that subtracts 1.9in from the
			// nominal length. The entries whose length is in millimetres (RL024, RL211 and others)
			// subtract TubeSize numerically instead. Both forms are assigned to the same property.
			mats.Add(new MaterialData()
			{
				oldId = "~RL061", partNo = "RL020", description = "Ledger 2'0\" (0.61m)", length = "2ft", actualLength = "2ft - 1.9in",
				weight = "6.0lb", width = TubeSize,  materialGroup = MaterialGroup.LedgerStandard, systems = sys
			});
			// The only ledger whose millimetre length is paired with a string deduction of 1.9in
			// rather than the numeric TubeSize form. Its weight is also in pounds, like the
			// imperial ledgers.
			mats.Add(new MaterialData()
			{
				oldId = "~RL065", partNo = "RL022", description = "Ledger 2'2\" (0.65m)", length = "650mm", actualLength = "650mm - 1.9in",
				weight = "6.91lb", width = TubeSize,  materialGroup = MaterialGroup.LedgerStandard, systems = sys
			});
			// A double literal minus TubeSize. The literal carries no unit, so it is read in
			// whatever unit the TubeSize arithmetic assumes. Every such literal in this list
			// repeats the millimetre figure from the same record's length string, here 730 for
			// "730mm".
			mats.Add(new MaterialData()
			{
				partNo = "RL024", description = "Ledger 2'4\" (0.73m)", length = "730mm", actualLength = 730d - TubeSize,
				weight = "3.4kg", width = TubeSize,  materialGroup = MaterialGroup.LedgerStandard, systems = sys
			});
			// The digits of the explicit oldId follow the metric figure in the description (088
			// for 0.88m). The partNo digits follow feet and inches (211 for 2'11"). A search by
			// one id will not match the other.
			mats.Add(new MaterialData()
			{
				oldId = "~RL088", partNo = "RL211", description = "Ledger 2'11\" (0.88m)", length = "880mm", actualLength = 880d - TubeSize,
				weight = "8.85lb", width = TubeSize, materialGroup = MaterialGroup.LedgerStandard, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RL091", partNo = "RL030", description = "Ledger 3'0\" (0.91m)", length = "3ft", actualLength = "3ft - 1.9in",
				weight = "9.0lb",  width = TubeSize, materialGroup = MaterialGroup.LedgerStandard, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RL107", partNo = "RL036", description = "Ledger 3'6\" (1.07m)", length = "3.5ft", actualLength = "3.5ft - 1.9in",
				weight = "10.54lb", width = TubeSize, materialGroup = MaterialGroup.LedgerStandard, systems = sys
			});
			// A millimetre length with a numeric TubeSize deduction, as at RL024: 1150d pairs with
			// "1150mm".
			mats.Add(new MaterialData()
			{
				oldId = "~RL115", partNo = "RL310", description = "Ledger 3'10\" (1.15m)", length = "1150mm", actualLength = 1150d - TubeSize,
				weight = "11.01lb", width = TubeSize, materialGroup = MaterialGroup.LedgerStandard, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RL122", partNo = "RL040", description = "Ledger 4'0\" (1.22m)", length = "4ft", actualLength = "4ft - 1.9in",
				weight = "11.88lb", width = TubeSize, materialGroup = MaterialGroup.LedgerStandard, systems = sys
			});
			// The description rounds to 1.29m, but length and the numeric literal both use 1285.
			// The figure that enters any calculation is 1285, not 1290.
			mats.Add(new MaterialData()
			{
				partNo = "RL043", description = "Ledger 4'3\" (1.29m)", length = "1285mm", actualLength = 1285d - TubeSize,
				weight = "5.3kg", width = TubeSize, materialGroup = MaterialGroup.LedgerStandard, systems = sys
			});
			mats.Add(new MaterialData()
			{
				partNo = "RL047", description = "Ledger 4'7\" (1.40m)", length = "1400mm", actualLength = 1400d - TubeSize,
				weight = "5.8kg", width = TubeSize, materialGroup = MaterialGroup.LedgerStandard, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RL152", partNo = "RL050", description = "Ledger 5'0\" (1.52m)", length = "5ft", actualLength = "5ft - 1.9in",
				weight = "13.8lb", width = TubeSize, materialGroup = MaterialGroup.LedgerStandard, systems = sys
			});
			// The 5'2" size is written as "62in" rather than feet. Its actualLength therefore
			// deducts 1.9in from 62in, giving 60.1in as written. Its weight is in kilograms, while
			// the neighbouring imperial ledgers use pounds.
			mats.Add(new MaterialData()
			{
				partNo = "RL052", description = "Ledger 5'2\" (1.57m)", length = "62in", actualLength = "62in - 1.9in",
				weight = "6.7kg", width = TubeSize, materialGroup = MaterialGroup.LedgerStandard, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RL182", partNo = "RL060", description = "Ledger 6'0\" (1.82m)", length = "6ft", actualLength = "6ft - 1.9in",
				weight = "15.95lb", width = TubeSize, materialGroup = MaterialGroup.LedgerStandard, systems = sys
			});
			// Like RL024, this entry has no oldId and uses the numeric form, 2070d minus TubeSize.
			// It receives a generated id at the end.
			mats.Add(new MaterialData()
			{
				partNo = "RL069", description = "Ledger 6'9\" (2.07m)", length = "2070mm", actualLength = 2070d - TubeSize,
				weight = "8.2kg", width = TubeSize, materialGroup = MaterialGroup.LedgerStandard, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RL213", partNo = "RL070", description = "Ledger 7'0\" (2.13m)", length = "7ft", actualLength = "7ft - 1.9in",
				weight = "19.71lb", width = TubeSize, materialGroup = MaterialGroup.LedgerStandard, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RL243", partNo = "RL080", description = "Ledger 8'0\" (2.43m)", length = "8ft", actualLength = "8ft - 1.9in",
				weight = "21.29lb", width = TubeSize, materialGroup = MaterialGroup.LedgerStandard, systems = sys
			});
			// The 8'6" ledger is given as "2570mm" and 2570d. The same 2570 figure recurs below
			// for the double ledger, the truss, the stair parts and the loading bay gate of that
			// size.
			mats.Add(new MaterialData()
			{
				partNo = "RL086", description = "Ledger 8'6\" (2.57m)", length = "2570mm", actualLength = 2570d - TubeSize,
				weight = "10.5kg", width = TubeSize, materialGroup = MaterialGroup.LedgerStandard, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RL305", partNo = "RL100", description = "Ledger 10'0\" (3.05m)", length = "10ft", actualLength = "10ft - 1.9in",
				weight = "27.14lb", width = TubeSize, materialGroup = MaterialGroup.LedgerStandard, systems = sys
			});
			// Double ledgers follow the same length and deduction rules as single ledgers, but all
			// their weights are in kilograms. They start at 5'2" with no shorter sizes.
			mats.Add(new MaterialData()
			{
				partNo = "RDL052", description = "Double Ledger 5'2\" (1.57m)", length = "62in", actualLength = "62in - 1.9in",
				weight = "12.4kg", width = TubeSize, materialGroup = MaterialGroup.LedgersDouble, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RDL182", partNo = "RDL060", description = "Double Ledger 6'0\" (1.82m)", length = "6ft", actualLength = "6ft - 1.9in",
				weight = "13.65kg", width = TubeSize, materialGroup = MaterialGroup.LedgersDouble, systems = sys
			});
			mats.Add(new MaterialData()
			{
				partNo = "RDL069", description = "Double Ledger 6'9\" (2.07m)", length = "2070mm", actualLength = 2070d - TubeSize,
				weight = "15.6kg", width = TubeSize, materialGroup = MaterialGroup.LedgersDouble, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RDL213", partNo = "RDL070", description = "Double Ledger 7'0\" (2.13m)", length = "7ft", actualLength = "7ft - 1.9in",
				weight = "16.5kg", width = TubeSize, materialGroup = MaterialGroup.LedgersDouble, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RDL243", partNo = "RDL080", description = "Double Ledger 8'0\" (2.43m)", length = "8ft", actualLength = "8ft - 1.9in",
				weight = "18.1kg", width = TubeSize, materialGroup = MaterialGroup.LedgersDouble, systems = sys
			});
			mats.Add(new MaterialData()
			{
				partNo = "RDL086", description = "Double Ledger 8'6\" (2.57m)", length = "2570mm", actualLength = 2570d - TubeSize,
				weight = "18.6kg", width = TubeSize, materialGroup = MaterialGroup.LedgersDouble, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RDL305", partNo = "RDL100", description = "Double Ledger 10'0\" (3.05m)", length = "10ft", actualLength = "10ft - 1.9in",
				weight = "23.4kg", width = TubeSize, materialGroup = MaterialGroup.LedgersDouble, systems = sys
			});
			// The lengths, deductions and weights of each California guardrail equal those of the
			// standard ledger of the same size. For example, both RCGR080 and RL080 weigh 21.29lb.
			// Only the group and the ids tell them apart.
			mats.Add(new MaterialData()
			{
				oldId = "~RCGR061", partNo = "RCGR020", description = "California Guardrail 2'0\" (0.61m)", length = "2ft", actualLength = "2ft - 1.9in",
				weight = "6.0lb", width = TubeSize, materialGroup = MaterialGroup.GuardrailsCalifornia, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RCGR091", partNo = "RCGR030", description = "California Guardrail 3'0\" (0.91m)", length = "3ft", actualLength = "3ft - 1.9in",
				weight = "9.0lb", width = TubeSize, materialGroup = MaterialGroup.GuardrailsCalifornia, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RCGR107", partNo = "RCGR036", description = "California Guardrail 3'6\" (1.07m)", length = "3.5ft", actualLength = "3.5ft - 1.9in",
				weight = "10.54lb", width = TubeSize, materialGroup = MaterialGroup.GuardrailsCalifornia, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RCGR121", partNo = "RCGR040", description = "California Guardrail 4'0\" (1.22m)", length = "4ft", actualLength = "4ft - 1.9in",
				weight = "11.88lb", width = TubeSize, materialGroup = MaterialGroup.GuardrailsCalifornia, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RCGR152", partNo = "RCGR050", description = "California Guardrail 5'0\" (1.52m)", length = "5ft", actualLength = "5ft - 1.9in",
				weight = "13.8lb", width = TubeSize, materialGroup = MaterialGroup.GuardrailsCalifornia, systems = sys
			});
			// As with RL052, this 5'2" entry is the one in its group weighed in kilograms. Unlike
			// RL052, it has an explicit oldId.
			mats.Add(new MaterialData()
			{
				oldId = "~RCGR157", partNo = "RCGR052", description = "California Guardrail 5'2\" (1.57m)", length = "62in", actualLength = "62in - 1.9in",
				weight = "6.7kg", width = TubeSize, materialGroup = MaterialGroup.GuardrailsCalifornia, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RCGR182", partNo = "RCGR060", description = "California Guardrail 6'0\" (1.82m)", length = "6ft", actualLength = "6ft - 1.9in",
				weight = "15.95lb", width = TubeSize, materialGroup = MaterialGroup.GuardrailsCalifornia, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RCGR213", partNo = "RCGR070", description = "California Guardrail 7'0\" (2.13m)", length = "7ft", actualLength = "7ft - 1.9in",
				weight = "19.71lb", width = TubeSize, materialGroup = MaterialGroup.GuardrailsCalifornia, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RCGR243", partNo = "RCGR080", description = "California Guardrail 8'0\" (2.43m)", length = "8ft", actualLength = "8ft - 1.9in",
				weight = "21.29lb", width = TubeSize, materialGroup = MaterialGroup.GuardrailsCalifornia, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RCGR305", partNo = "RCGR100", description = "California Guardrail 10'0\" (3.05m)", length = "10ft", actualLength = "10ft - 1.9in",
				weight = "27.14lb", width = TubeSize, materialGroup = MaterialGroup.GuardrailsCalifornia, systems = sys
			});
			// The frame guardrails are all marked inactive and each sets a GuardrailFeature value.
			// This one alone has a height of 1m; the other four use ".5m". Their explicit oldIds
			// equal "~" plus the partNo.
			mats.Add(new MaterialData()
			{
				oldId = "~RFG100", partNo = "RFG100", description = "Frame Guardrail 10'0\" (3.05m)", length = "10ft", actualLength = "10ft - 1.9in", height = "1m", 
				weight = "40lb", width = TubeSize, materialGroup = MaterialGroup.GuardrailAttachments, systems = sys, active = false,
				customOptions = new MaterialOptionsData { GuardrailFeature = GuardrailFeature.HasCouplingPins },
			});
			// Sets IsThreeBoard. The next three entries set IsStair, HasCouplingPins and
			// IsThreeBoardStair, so each frame guardrail records one feature value, and RFG100 and
			// RFG060 share HasCouplingPins.
			mats.Add(new MaterialData()
			{
				oldId = "~RFG080", partNo = "RFG080", description = "Frame Guardrail 8'0\" (2.43m)", length = "8ft", actualLength = "8ft - 1.9in", height = ".5m", 
				weight = "30lb", width = TubeSize, materialGroup = MaterialGroup.GuardrailAttachments, systems = sys, active = false,
				customOptions = new MaterialOptionsData { GuardrailFeature = GuardrailFeature.IsThreeBoard },
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RFG050", partNo = "RFG050", description = "Frame Guardrail 5'0\" (1.52m)", length = "5ft", actualLength = "5ft - 1.9in", height = ".5m", 
				weight = "20lb", width = TubeSize, materialGroup = MaterialGroup.GuardrailAttachments, systems = sys, active = false,
				customOptions = new MaterialOptionsData { GuardrailFeature = GuardrailFeature.IsStair },
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RFG060", partNo = "RFG060", description = "Frame Guardrail 6'0\" (1.82m)", length = "6ft", actualLength = "6ft - 1.9in", height = ".5m", 
				weight = "20lb", width = TubeSize, materialGroup = MaterialGroup.GuardrailAttachments, systems = sys, active = false,
				customOptions = new MaterialOptionsData { GuardrailFeature = GuardrailFeature.HasCouplingPins },
			});
			// Entries here run 10'0", 8'0", 5'0", 6'0", 4'0", not in size order. Anything that
			// wants them sorted must sort them itself.
			mats.Add(new MaterialData()
			{
				oldId = "~RFG040", partNo = "RFG040", description = "Frame Guardrail 4'0\" (1.22m)", length = "4ft", actualLength = "4ft - 1.9in", height = ".5m", 
				weight = "20lb", width = TubeSize, materialGroup = MaterialGroup.GuardrailAttachments, systems = sys, active = false,
				customOptions = new MaterialOptionsData { GuardrailFeature = GuardrailFeature.IsThreeBoardStair },
			});
			// Trusses mix deduction styles. RT52 uses the 1.9in string, and RT69 and RT86 subtract
			// TubeSize. RT06, RT07, RT08, RT10 and RT12 set actualLength equal to length with no
			// deduction.
			mats.Add(new MaterialData()
			{
				partNo = "RT52", description = "Truss Ledger 5'2\" (1.57m)", length = "62in", actualLength = "62in - 1.9in", weight = "12.4kg",
				width = TubeSize, materialGroup = MaterialGroup.Trusses, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RTL06", partNo = "RT06", description = "Truss Ledger 6'0\" (1.82m)", length = "6ft", actualLength = "6ft", weight = "20.56lb",
				width = TubeSize, materialGroup = MaterialGroup.Trusses, systems = sys
			});
			mats.Add(new MaterialData()
			{
				partNo = "RT69", description = "Truss Ledger 6'9\" (2.07m)", length = "2070mm", actualLength = 2070d - TubeSize, weight = "17.2kg",
				width = TubeSize, materialGroup = MaterialGroup.Trusses, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RTL07", partNo = "RT07", description = "Truss Ledger 7'0\" (2.13m)", length = "7ft", actualLength = "7ft", weight = "22.41lb",
				width = TubeSize, materialGroup = MaterialGroup.Trusses, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RTL08", partNo = "RT08", description = "Truss Ledger 8'0\" (2.43m)", length = "8ft", actualLength = "8ft", weight = "23.93lb",
				width = TubeSize, materialGroup = MaterialGroup.Trusses, systems = sys
			});
			mats.Add(new MaterialData()
			{
				partNo = "RT86", description = "Truss Ledger 8'6\" (2.57m)", length = "2570mm", actualLength = 2570d - TubeSize, weight = "19.1kg",
				width = TubeSize, materialGroup = MaterialGroup.Trusses, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RTL10", partNo = "RT10", description = "Truss Ledger 10'0\" (3.05m)", length = "10ft", actualLength = "10ft", weight = "26.26lb",
				width = TubeSize, materialGroup = MaterialGroup.Trusses, systems = sys
			});
			mats.Add(new MaterialData()
			{
				partNo = "RT12", description = "Truss Ledger 12'0\" (3.66m)", length = "12ft", actualLength = "12ft", weight = "25.8kg",
				width = TubeSize, materialGroup = MaterialGroup.Trusses, systems = sys
			});
			// Lattice girders set no width. Their height comes from RingHypotenuse, and each one
			// sets BridgingBeamType.NotInUse in its customOptions.
			mats.Add(new MaterialData()
			{
				oldId = "~RTLLG14", partNo = "RLG14", description = "Lattice Girder 14'0\" (4.26m)", length = "14ft", actualLength = "14ft - 1.9in",
				weight = "44.5kg", height = RingHypotenuse, materialGroup = MaterialGroup.Girders, systems = sys,
				customOptions = new MaterialOptionsData()
				{
					BridgingBeamType = BridgingBeamType.NotInUse,
				},
			});
			// Only RLG16 and RLG17 carry a BarPattern string. The verbatim prefix @ keeps the
			// backslashes literal rather than treating them as escapes.
			mats.Add(new MaterialData()
			{
				partNo = "RLG16", description = "Lattice Girder 16'0\" (4.88m)", length = "16ft", actualLength = "16ft - 1.9in",
				weight = "49.4kg", height = RingHypotenuse, materialGroup = MaterialGroup.Girders, systems = sys,
				customOptions = new MaterialOptionsData()
				{
					BridgingBeamType = BridgingBeamType.NotInUse,
					BarPattern = @"|\/\/|\/\/|",
				},
			});
			// The only girder weighed in pounds. The other girders use kilograms.
			mats.Add(new MaterialData()
			{
				oldId = "~RTLLG17", partNo = "RLG17", description = "Lattice Girder 17'0\" (5.17m)", length = "17ft", actualLength = "17ft - 1.9in",
				weight = "147.15lb", height = RingHypotenuse, materialGroup = MaterialGroup.Girders, systems = sys,
				customOptions = new MaterialOptionsData()
				{
					BridgingBeamType = BridgingBeamType.NotInUse,
					BarPattern = @"| \/\/\/\/ |",
				},
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RTLLG21", partNo = "RLG21", description = "Lattice Girder 21'0\" (6.39m)", length = "21ft", actualLength = "21ft - 1.9in",
				weight = "66.7kg", height = RingHypotenuse, materialGroup = MaterialGroup.Girders, systems = sys,
				customOptions = new MaterialOptionsData()
				{
					BridgingBeamType = BridgingBeamType.NotInUse,
				},
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RTLLG28", partNo = "RLG28", description = "Lattice Girder 28'0\" (8.52m)", length = "28ft", actualLength = "28ft - 1.9in",
				weight = "90.7kg", height = RingHypotenuse, materialGroup = MaterialGroup.Girders, systems = sys,
				customOptions = new MaterialOptionsData()
				{
					BridgingBeamType = BridgingBeamType.NotInUse,
				},
			});
			// Same length, weight and oldId style as RLG28, but marked inactive, and its height is
			// RingHypotenuse multiplied by 2. It relies on FxValue supporting the * operator, as
			// the gate at the end does.
			mats.Add(new MaterialData()
			{
				oldId = "~RTLLG28W", partNo = "RLG28W", description = "Lattice Girder 28'0\" (8.52m)", length = "28ft", actualLength = "28ft - 1.9in",
				weight = "90.7kg", height = RingHypotenuse * 2, materialGroup = MaterialGroup.Girders, systems = sys, active = false,
				customOptions = new MaterialOptionsData()
				{
					BridgingBeamType = BridgingBeamType.NotInUse,
				},
			});
			// Mid-transoms use the same 1.9in string deduction as the ledgers, but each has its
			// own weight and explicit oldId.
			mats.Add(new MaterialData()
			{
				oldId = "~RMT106", partNo = "RMT036", description = "Mid-Transom 3'6\" (1.065m)", length = "3.5ft", actualLength = "3.5ft - 1.9in",
				weight = "11.09lb", width = TubeSize, materialGroup = MaterialGroup.MidTransoms, systems = sys
			});
			// The length is written in metres, "1.15m", where the ledger and toeboard of the same
			// size use "1150mm". The string deduction still subtracts 1.9in.
			mats.Add(new MaterialData()
			{
				oldId = "~RMT115", partNo = "RMT310", description = "Mid-Transom 3'10\" (1.15m)", length = "1.15m", actualLength = "1.15m - 1.9in",
				weight = "11.98lb", width = TubeSize, materialGroup = MaterialGroup.MidTransoms, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RMT122", partNo = "RMT040", description = "Mid-Transom 4'0\" (1.22m)", length = "4ft", actualLength = "4ft - 1.9in",
				weight = "14.0lb", width = TubeSize, materialGroup = MaterialGroup.MidTransoms, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RMT157", partNo = "RMT050", description = "Mid-Transom 5'0\" (1.52m)", length = "5ft", actualLength = "5ft - 1.9in",
				weight = "15.51lb", width = TubeSize, materialGroup = MaterialGroup.MidTransoms, systems = sys
			});
			// From this entry on, every mid-transom is marked inactive. The 3'6" to 5'0" sizes
			// above stay active.
			mats.Add(new MaterialData()
			{
				oldId = "~RMT052", partNo = "RMT052", description = "Mid-Transom 5'2\" (1.57m)", length = "62in", actualLength = "62in - 1.9in",
				weight = "6.7kg", width = TubeSize, materialGroup = MaterialGroup.MidTransoms, systems = sys, active = false
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RMT182", partNo = "RMT060", description = "Mid-Transom 6'0\" (1.82m)", length = "6ft", actualLength = "6ft - 1.9in",
				weight = "17.02lb", width = TubeSize, materialGroup = MaterialGroup.MidTransoms, systems = sys, active = false
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RMT213", partNo = "RMT070", description = "Mid-Transom 7'0\" (2.13m)", length = "7ft", actualLength = "7ft - 1.9in",
				weight = "19.27lb", width = TubeSize, materialGroup = MaterialGroup.MidTransoms, systems = sys, active = false
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RMT243", partNo = "RMT080", description = "Mid-Transom 8'0\" (2.43m)", length = "8ft", actualLength = "8ft - 1.9in",
				weight = "22.46lb", width = TubeSize, materialGroup = MaterialGroup.MidTransoms, systems = sys, active = false
			});
			// Length is a string expression. As written, 2 * 9.5in + 3in comes to 22in, and the
			// 3-board version below comes to 31.5in. The 9.5in term matches the width of the
			// narrow steel planks further down.
			mats.Add(new MaterialData()
			{
				partNo = "RMTL2D2", description = "Mid-Transom Ledger-Deck 2-Board", length = "2 * 9.5in + 3in",
				actualLength = "2 * 9.5in + 3in", weight = "3.7kg", width = TubeSize, materialGroup = MaterialGroup.MidTransomLedgerDecks, systems = sys
			});
			mats.Add(new MaterialData()
			{
				partNo = "RMTL2D3", description = "Mid-Transom Ledger-Deck 3-Board", length = "3 * 9.5in + 3in",
				actualLength = "3 * 9.5in + 3in", weight = "4.9kg", width = TubeSize, materialGroup = MaterialGroup.MidTransomLedgerDecks, systems = sys
			});
			// C# evaluates RingDia / 2 before the subtraction, so actualLength is 310 minus half
			// of RingDia, not (310 − RingDia) / 2. This extension sets height to TubeSize and sits
			// in its own SideBracketExtensions group.
			mats.Add(new MaterialData()
			{
				partNo = "RSS1B", description = "Side Bracket Ext. 1B 1'0\" (0.31m)", length = "310mm",
				actualLength = 310d - RingDia / 2, height = TubeSize, weight = "4.3kg",  
				width = TubeSize, materialGroup = MaterialGroup.SideBracketExtensions, systems = sys
			});
			// The 2B and 3B brackets keep the half-RingDia deduction but use a fixed height of
			// 400mm and the AccessoriesSideBrackets group.
			mats.Add(new MaterialData()
			{
				partNo = "RSS2B", description = "Side Bracket 2B 2'2\" (0.65m)", length = "650mm",
				actualLength = 650d - RingDia / 2, height = "400mm",  weight = "5.8kg",  width = TubeSize,
				materialGroup = MaterialGroup.AccessoriesSideBrackets, systems = sys
			});
			mats.Add(new MaterialData()
			{
				partNo = "RSS3B", description = "Side Bracket 3B 2'11\" (0.88m)", length = "880mm",
				actualLength = 880d - RingDia / 2, height = "400mm",  weight = "8.9kg",  width = TubeSize,
				materialGroup = MaterialGroup.AccessoriesSideBrackets, systems = sys
			});
			// Unlike its neighbours, this bracket deducts a literal "2.5in" in a string rather
			// than RingDia / 2. Its height, like RSSB310's, comes from RingHypotenuse.
			mats.Add(new MaterialData()
			{
				partNo = "RSSB36", description = "Side Bracket 3'6\" (1.065m)", length = "3.5ft",
				actualLength = "3.5ft - 2.5in", height = RingHypotenuse,  weight = "9.5kg",  width = TubeSize,
				materialGroup = MaterialGroup.AccessoriesSideBrackets, systems = sys
			});
			mats.Add(new MaterialData()
			{
				partNo = "RSSB310", description = "Side Bracket 3'10\" (1.15m)", length = "1150mm",
				actualLength = 1150d - RingDia / 2, height = RingHypotenuse,  weight = "9.7kg",  width = TubeSize,
				materialGroup = MaterialGroup.AccessoriesSideBrackets, systems = sys
			});
			// Brace actualLength comes from GetHypotenuse, called with the same width and height
			// that the record stores. Changing the width or height field alone does not update
			// actualLength; the call's arguments must be changed too.
			mats.Add(new MaterialData()
			{
				partNo = "RFB030", description = "Vertical Brace 3'0\" (0.91m)", length = "3ft", actualLength = GetHypotenuse("3.0ft", "2m"),
				height = "2m", width = "3ft", weight = "4.7kg", materialGroup = MaterialGroup.AccessoriesBracing, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RFB106", partNo = "RFB036", description = "Vertical Brace 3'6\" (1.07m)", length = "3.5ft", actualLength = GetHypotenuse("3.5ft", "2m"),
				height = "2m", width = "3.5ft", weight = "5.5kg", materialGroup = MaterialGroup.AccessoriesBracing, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RFB121", partNo = "RFB040", description = "Vertical Brace 4'0\" (1.22m)", length = "4ft", actualLength = GetHypotenuse("4.0ft", "2m"),
				height = "2m", width = "4ft", weight = "6.3kg", materialGroup = MaterialGroup.AccessoriesBracing, systems = sys
			});
			// The metric-sized braces pass "2000mm" to GetHypotenuse while storing height as "2m".
			// Both describe the same height in different units. Here width is "1285mm", as with
			// the ledger of this size.
			mats.Add(new MaterialData()
			{
				partNo = "RFB043", description = "Vertical Brace 4'3\" (1.29m)", length = "1285mm", actualLength = GetHypotenuse("1285mm", "2000mm"), height = "2m",
				weight = "6.7kg", width = "1285mm", materialGroup = MaterialGroup.AccessoriesBracing, systems = sys
			});
			mats.Add(new MaterialData()
			{
				partNo = "RFB047", description = "Vertical Brace 4'7\" (1.40m)", length = "1400mm", actualLength = GetHypotenuse("1400mm", "2000mm"), height = "2m",
				weight = "7.0kg", width = "1400mm", materialGroup = MaterialGroup.AccessoriesBracing, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RFB152", partNo = "RFB050", description = "Vertical Brace 5'0\" (1.52m)", length = "5ft", actualLength = GetHypotenuse("5.0ft", "2m"),
				height = "2m", width = "5ft", weight = "7.9kg", materialGroup = MaterialGroup.AccessoriesBracing, systems = sys
			});
			mats.Add(new MaterialData()
			{
				partNo = "RFB052", description = "Vertical Brace 5'2\" (1.57m)", length = "62in", actualLength = GetHypotenuse("62in", "2m"), height = "2m",
				width = "62in", weight = "8.1kg", materialGroup = MaterialGroup.AccessoriesBracing, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RFB182", partNo = "RFB060", description = "Vertical Brace 6'0\" (1.82m)", length = "6ft", actualLength = GetHypotenuse("6.0ft", "2m"),
				height = "2m", width = "6ft", weight = "9.5kg", materialGroup = MaterialGroup.AccessoriesBracing, systems = sys
			});
			mats.Add(new MaterialData()
			{
				partNo = "RFB069", description = "Vertical Brace 6'9\" (2.07m)", length = "2070mm", actualLength = GetHypotenuse("2070mm", "2000mm"), height = "2m",
				weight = "10.7kg", width = "2070mm", materialGroup = MaterialGroup.AccessoriesBracing, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RFB213", partNo = "RFB070", description = "Vertical Brace 7'0\" (2.13m)", length = "7ft", actualLength = GetHypotenuse("7.0ft", "2m"),
				height = "2m", width = "7ft", weight = "11.1kg", materialGroup = MaterialGroup.AccessoriesBracing, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RFB243", partNo = "RFB080", description = "Vertical Brace 8'0\" (2.43m)", length = "8ft", actualLength = GetHypotenuse("8.0ft", "2m"),
				height = "2m", width = "8ft", weight = "12.7kg", materialGroup = MaterialGroup.AccessoriesBracing, systems = sys
			});
			// Shares its description with RFB080, but its height is 1500mm, and GetHypotenuse
			// receives "1.5m" to match. Only partNo and height distinguish the two.
			mats.Add(new MaterialData()
			{
				partNo = "RFB080x15", description = "Vertical Brace 8'0\" (2.43m)", length = "8ft", actualLength = GetHypotenuse("8ft", "1.5m"),
				height = "1500mm", width = "8ft", weight = "9.7kg", materialGroup = MaterialGroup.AccessoriesBracing, systems = sys
			});
			mats.Add(new MaterialData()
			{
				partNo = "RFB086", description = "Vertical Brace 8'6\" (2.57m)", length = "8.5ft", actualLength = GetHypotenuse("8.5ft", "2m"),
				height = "2m", width = "8.5ft", weight = "13.4kg", materialGroup = MaterialGroup.AccessoriesBracing, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RFB305", partNo = "RFB100", description = "Vertical Brace 10'0\" (3.05m)", length = "10ft", actualLength = GetHypotenuse("10.0ft", "2m"),
				height = "2m", width = "10ft", weight = "15.8kg", materialGroup = MaterialGroup.AccessoriesBracing, systems = sys
			});
			// Clamp braces are all inactive. They pass their length and a 2m height to
			// GetHypotenuse, but store width as TubeSize rather than the span. Their weights are
			// in pounds.
			mats.Add(new MaterialData()
			{
				partNo = "RCB05", description = "Clamp Brace 5'0\" (1.52m)", length = "5ft", actualLength = GetHypotenuse("5.0ft", "2m"), height = "2m",
				weight = "16.0lb", width = TubeSize, materialGroup = MaterialGroup.ClampsForBracing, systems = sys, active = false
			});
			mats.Add(new MaterialData()
			{
				partNo = "RCB07", description = "Clamp Brace 7'0\" (2.13m)", length = "7ft", actualLength = GetHypotenuse("7.0ft", "2m"), height = "2m",
				weight = "22.41lb", width = TubeSize, materialGroup = MaterialGroup.ClampsForBracing, systems = sys, active = false
			});
			mats.Add(new MaterialData()
			{
				partNo = "RCB08", description = "Clamp Brace 8'0\" (2.43m)", length = "8ft", actualLength = GetHypotenuse("8.0ft", "2m"), height = "2m",
				weight = "23.93lb", width = TubeSize, materialGroup = MaterialGroup.ClampsForBracing, systems = sys, active = false
			});
			mats.Add(new MaterialData()
			{
				partNo = "RCB10", description = "Clamp Brace 10'0\" (3.05m)", length = "10ft", actualLength = GetHypotenuse("10.0ft", "2m"), height = "2m",
				weight = "26.26lb", width = TubeSize, materialGroup = MaterialGroup.ClampsForBracing, systems = sys, active = false
			});
			// Horizontal braces call GetHypotenuse with length and width and set no height, so the
			// pair of values differs from the vertical braces. RHB48 and RHB88 list the same
			// weight.
			mats.Add(new MaterialData()
			{
				partNo = "RHB48", description = "Horizontal Brace 4'x8'", length = "8ft", actualLength = GetHypotenuse("8ft", "4ft"), weight = "10.3kg", width = "4ft", 
				materialGroup = MaterialGroup.HorizontalBracing, systems = sys
			});
			mats.Add(new MaterialData()
			{
				partNo = "RHB88", description = "Horizontal Brace 8'x8'", length = "8ft", actualLength = GetHypotenuse("8ft", "8ft"), weight = "10.3kg", width = "8ft", 
				materialGroup = MaterialGroup.HorizontalBracing, systems = sys
			});
			// Every steel plank sets StartOffset 1.5in and a Priority in its customOptions. The
			// 9.5in-wide planks mostly use Priority 1.
			mats.Add(new MaterialData()
			{
				oldId = "~RSP091", partNo = "RSP030", description = "Steel Plank 3'0\" (0.91m)", length = "3ft", actualLength = "3ft - 1.9in", weight = "14.85lb",
				width = "9.5in", materialGroup = MaterialGroup.Planks, systems = sys, customOptions = new MaterialOptionsData{ StartOffset = "1.5in", Priority = 1 },
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RSP106", partNo = "RSP036", description = "Steel Plank 3'6\" (1.07m)", length = "3.5ft", actualLength = "3.5ft - 1.9in", weight = "16.81lb",
				width = "9.5in", materialGroup = MaterialGroup.Planks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RSP121", partNo = "RSP040", description = "Steel Plank 4'0\" (1.22m)", length = "4ft", actualLength = "4ft - 1.9in", weight = "19.0lb",
				width = "9.5in", materialGroup = MaterialGroup.Planks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			// The one narrow plank given in millimetres with a numeric TubeSize deduction. Its
			// weight is in kilograms, while the rest of its size group uses pounds.
			mats.Add(new MaterialData()
			{
				partNo = "RSP047", description = "Steel Plank 4'7\" (1.40m)", length = "1400mm", actualLength = 1400d - TubeSize, weight = "10.0kg",
				width = "9.5in", materialGroup = MaterialGroup.Planks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RSP152", partNo = "RSP050", description = "Steel Plank 5'0\" (1.52m)", length = "5ft", actualLength = "5ft - 1.9in", weight = "22.5lb",
				width = "9.5in", materialGroup = MaterialGroup.Planks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RSP052", description = "Steel Plank 5'2\" (1.57m)", length = "62in", actualLength = "62in - 1.9in", weight = "23.0lb",
				width = "9.5in", materialGroup = MaterialGroup.Planks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RSP182", partNo = "RSP060", description = "Steel Plank 6'0\" (1.82m)", length = "6ft", actualLength = "6ft - 1.9in", weight = "25.43lb",
				width = "9.5in", materialGroup = MaterialGroup.Planks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RSP213", partNo = "RSP070", description = "Steel Plank 7'0\" (2.13m)", length = "7ft", actualLength = "7ft - 1.9in", weight = "31.84lb",
				width = "9.5in", materialGroup = MaterialGroup.Planks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RSP243", partNo = "RSP080", description = "Steel Plank 8'0\" (2.43m)", length = "8ft", actualLength = "8ft - 1.9in", weight = "34.43lb",
				width = "9.5in", materialGroup = MaterialGroup.Planks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			// The 8'6" narrow plank deducts 1.9in from a millimetre length in a string. It alone
			// among the narrow planks sets Priority 2.
			mats.Add(new MaterialData()
			{
				partNo = "RSP086", description = "Steel Plank 8'6\" (2.57m)", length = "2570mm", actualLength = "2570mm - 1.9in", weight = "40.0lb",
				width = "9.5in", materialGroup = MaterialGroup.Planks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 2 },
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RSP305", partNo = "RSP100", description = "Steel Plank 10'0\" (3.05m)", length = "10ft", actualLength = "10ft - 1.9in", weight = "43.90lb",
				width = "9.5in", materialGroup = MaterialGroup.Planks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			// The 12.5in planks use Priority 2. RSPW030 to RSPW080 also set version to "6.3". The
			// 8'6" and 10'0" wide planks below leave version unset.
			mats.Add(new MaterialData()
			{
				partNo = "RSPW030", description = "Steel Plank 3'0\" (0.91m) 12.5\"W", length = "3ft", actualLength = "3ft - 1.9in", weight = "21lb",
				width = "12.5in", materialGroup = MaterialGroup.Planks, systems = sys, version = "6.3", customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 2 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RSPW036", description = "Steel Plank 3'6\" (1.07m) 12.5\"W", length = "3.5ft", actualLength = "3.5ft - 1.9in", weight = "24lb",
				width = "12.5in", materialGroup = MaterialGroup.Planks, systems = sys, version = "6.3", customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 2 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RSPW040", description = "Steel Plank 4'0\" (1.22m) 12.5\"W", length = "4ft", actualLength = "4ft - 1.9in", weight = "26lb",
				width = "12.5in", materialGroup = MaterialGroup.Planks, systems = sys, version = "6.3", customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 2 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RSPW050", description = "Steel Plank 5'0\" (1.52m) 12.5\"W", length = "5ft", actualLength = "5ft - 1.9in", weight = "28.4lb",
				width = "12.5in", materialGroup = MaterialGroup.Planks, systems = sys, version = "6.3", customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 2 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RSPW052", description = "Steel Plank 5'2\" (1.57m) 12.5\"W", length = "62in", actualLength = "62in - 1.9in", weight = "30lb",
				width = "12.5in", materialGroup = MaterialGroup.Planks, systems = sys, version = "6.3", customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 2 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RSPW060", description = "Steel Plank 6'0\" (1.82m) 12.5\"W", length = "6ft", actualLength = "6ft - 1.9in", weight = "35lb",
				width = "12.5in", materialGroup = MaterialGroup.Planks, systems = sys, version = "6.3", customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 2 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RSPW070", description = "Steel Plank 7'0\" (2.13m) 12.5\"W", length = "7ft", actualLength = "7ft - 1.9in", weight = "39lb",
				width = "12.5in", materialGroup = MaterialGroup.Planks, systems = sys, version = "6.3", customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 2 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RSPW080", description = "Steel Plank 8'0\" (2.43m) 12.5\"W", length = "8ft", actualLength = "8ft - 1.9in", weight = "40lb",
				width = "12.5in", materialGroup = MaterialGroup.Planks, systems = sys, version = "6.3", customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 2 },
			});
			// No version value here, unlike the wide planks before it. RSPW100 likewise has none.
			mats.Add(new MaterialData()
			{
				partNo = "RSPW086", description = "Steel Plank 8'6\" (2.57m) 12.5\"W", length = "2570mm", actualLength = "2570mm - 1.9in", weight = "43.2lb",
				width = "12.5in", materialGroup = MaterialGroup.Planks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 2 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RSPW100", description = "Steel Plank 10'0\" (3.05m) 12.5\"W", length = "10ft", actualLength = "10ft - 1.9in", weight = "46.8lb",
				width = "12.5in", materialGroup = MaterialGroup.Planks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 2 },
			});
			// Aluminium decks of 12.5in width use Priority 2 and the AluminumWoodDecks group, the
			// same group as the 19in RAAWD decks that follow.
			mats.Add(new MaterialData()
			{
				partNo = "RAAD030", description = "Alum Deck 3'0\" (0.91m)", length = "3ft", actualLength = "3ft - 1.9in", weight = "3.75kg",
				width = "12.5in", materialGroup = MaterialGroup.AluminumWoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 2 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RAAD036", description = "Alum Deck 3'6\" (1.07m)", length = "3.5ft", actualLength = "3.5ft - 1.9in", weight = "3.97kg",
				width = "12.5in", materialGroup = MaterialGroup.AluminumWoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 2 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RAAD040", description = "Alum Deck 4'0\" (1.22m)", length = "4ft", actualLength = "4ft - 1.9in", weight = "4.34kg",
				width = "12.5in", materialGroup = MaterialGroup.AluminumWoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 2 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RAAD050", description = "Alum Deck 5'0\" (1.52m)", length = "5ft", actualLength = "5ft - 1.9in", weight = "4.89kg",
				width = "12.5in", materialGroup = MaterialGroup.AluminumWoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 2 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RAAD052", description = "Alum Deck 5'2\" (1.57m)", length = "62in", actualLength = "62in - 1.9in", weight = "4.98kg",
				width = "12.5in", materialGroup = MaterialGroup.AluminumWoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 2 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RAAD060", description = "Alum Deck 6'0\" (1.82m)", length = "6ft", actualLength = "6ft - 1.9in", weight = "5.45kg",
				width = "12.5in", materialGroup = MaterialGroup.AluminumWoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 2 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RAAD070", description = "Alum Deck 7'0\" (2.13m)", length = "7ft", actualLength = "7ft - 1.9in", weight = "6.01kg",
				width = "12.5in", materialGroup = MaterialGroup.AluminumWoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 2 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RAAD080", description = "Alum Deck 8'0\" (2.43m)", length = "8ft", actualLength = "8ft - 1.9in", weight = "6.59kg",
				width = "12.5in", materialGroup = MaterialGroup.AluminumWoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 2 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RAAD100", description = "Alum Deck 10'0\" (3.05m)", length = "10ft", actualLength = "10ft - 1.9in", weight = "7.74kg",
				width = "12.5in", materialGroup = MaterialGroup.AluminumWoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 2 },
			});
			// The RAAWD decks use the same description strings as the RAAD decks of the same
			// length. Only partNo, width, weight and Priority (1 here) tell them apart.
			mats.Add(new MaterialData()
			{
				partNo = "RAAWD030", description = "Alum Deck 3'0\" (0.91m)", length = "3ft", actualLength = "3ft - 1.9in", weight = "6.9kg",
				width = "19in", materialGroup = MaterialGroup.AluminumWoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RAAWD036", description = "Alum Deck 3'6\" (1.07m)", length = "3.5ft", actualLength = "3.5ft - 1.9in", weight = "7.85kg",
				width = "19in", materialGroup = MaterialGroup.AluminumWoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RAAWD040", description = "Alum Deck 4'0\" (1.22m)", length = "4ft", actualLength = "4ft - 1.9in", weight = "8.39kg",
				width = "19in", materialGroup = MaterialGroup.AluminumWoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RAAWD050", description = "Alum Deck 5'0\" (1.52m)", length = "5ft", actualLength = "5ft - 1.9in", weight = "9.96kg",
				width = "19in", materialGroup = MaterialGroup.AluminumWoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RAAWD052", description = "Alum Deck 5'2\" (1.57m)", length = "62in", actualLength = "62in - 1.9in", weight = "10.3kg",
				width = "19in", materialGroup = MaterialGroup.AluminumWoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RAAWD060", description = "Alum Deck 6'0\" (1.82m)", length = "6ft", actualLength = "6ft - 1.9in", weight = "11.92kg",
				width = "19in", materialGroup = MaterialGroup.AluminumWoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RAAWD070", description = "Alum Deck 7'0\" (2.13m)", length = "7ft", actualLength = "7ft - 1.9in", weight = "13.1kg",
				width = "19in", materialGroup = MaterialGroup.AluminumWoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			// This entry's width is "14.67in" rather than the "19in" of its group, and its weight
			// matches RAAD080 at 6.59kg. These are the values any size or weight total will use.
			mats.Add(new MaterialData()
			{
				partNo = "RAAWD080", description = "Alum Deck 8'0\" (2.43m)", length = "8ft", actualLength = "8ft - 1.9in", weight = "6.59kg",
				width = "14.67in", materialGroup = MaterialGroup.AluminumWoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RAAWD100", description = "Alum Deck 10'0\" (3.05m)", length = "10ft", actualLength = "10ft - 1.9in", weight = "17.81kg",
				width = "19in", materialGroup = MaterialGroup.AluminumWoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			// Alum-plywood decks have their own group. They share the 1.5in StartOffset and
			// Priority 1 used by the 19in aluminium decks.
			mats.Add(new MaterialData()
			{
				partNo = "RAPWD052", description = "Alum-Plywood Deck 5'2\" (1.57m)", length = "62in", actualLength = "62in - 1.9in", 
				weight = "11.5kg", width = "19in", materialGroup = MaterialGroup.AluminumPlywoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RAPWD070", description = "Alum-Plywood Deck 7'0\" (2.13m)", length = "7ft", actualLength = "7ft - 1.9in", weight = "15.2kg",
				width = "19in", materialGroup = MaterialGroup.AluminumPlywoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			// Width is "17.1in" and weight is 6.59kg here, against 19in for the other alum-plywood
			// decks. Those are the values this record carries.
			mats.Add(new MaterialData()
			{
				partNo = "RAPWD080", description = "Alum-Plywood Deck 8'0\" (2.43m)", length = "8ft", actualLength = "8ft - 1.9in", weight = "6.59kg",
				width = "17.1in", materialGroup = MaterialGroup.AluminumPlywoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RAPWD100", description = "Alum-Plywood Deck 10'0\" (3.05m)", length = "10ft", actualLength = "10ft - 1.9in", weight = "19.8kg",
				width = "19in", materialGroup = MaterialGroup.AluminumPlywoodDecks, systems = sys, customOptions = new MaterialOptionsData { StartOffset = "1.5in", Priority = 1 },
			});
			// For corner decks, length and width hold the same value and height is TubeSize.
			// CornerDeckShape.XY is set in customOptions, and actualLength equals length with no
			// deduction.
			mats.Add(new MaterialData()
			{
				partNo = "RLCD22", description = "Corner Deck 26\" (0.65m)", length = "26in", actualLength = "26in", height = TubeSize,
				weight = "10.0kg", width = "26in", materialGroup = MaterialGroup.CornerDecks, systems = sys, customOptions = new MaterialOptionsData { CornerDeckShape = CornerDeckShape.XY },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RLCD39", description = "Corner Deck 45\" (1.15m)", length = "45in", actualLength = "45in", height = TubeSize,
				weight = "20.0kg", width = "45in", materialGroup = MaterialGroup.CornerDecks, systems = sys, customOptions = new MaterialOptionsData { CornerDeckShape = CornerDeckShape.XY },
			});
			// Toeboards all have a height of 10cm and a width of TubeSize. They follow the ledger
			// rule: a string deduction of 1.9in for imperial lengths and a numeric TubeSize
			// deduction for millimetre lengths.
			mats.Add(new MaterialData()
			{
				oldId = "~RIST065", partNo = "RST022", description = "Interlocking Steel Toeboard 2'2\" (0.65m)", length = "650mm",
				actualLength = 650d - TubeSize, weight = "4.53lb", width = TubeSize, height = "10cm", materialGroup = MaterialGroup.ToeboardStandard, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RIST088", partNo = "RST211", description = "Interlocking Steel Toeboard 2'11\" (0.88m)", length = "880mm",
				actualLength = 880d - TubeSize, weight = "6.05lb", width = TubeSize, height = "10cm", materialGroup = MaterialGroup.ToeboardStandard, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RIST091", partNo = "RST030", description = "Interlocking Steel Toeboard 3'0\" (0.91m)", length = "3ft",
				actualLength = "3ft - 1.9in", weight = "6.18lb", width = TubeSize, height = "10cm", materialGroup = MaterialGroup.ToeboardStandard, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RIST107", partNo = "RST036", description = "Interlocking Steel Toeboard 3'6\" (1.07m)", length = "3.5ft",
				actualLength = "3.5ft - 1.9in", weight = "7.13lb", width = TubeSize, height = "10cm", materialGroup = MaterialGroup.ToeboardStandard, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RIST115", partNo = "RST310", description = "Interlocking Steel Toeboard 3'10\" (1.15m)", length = "1150mm",
				actualLength = 1150d - TubeSize, weight = "7.63lb", width = TubeSize, height = "10cm", materialGroup = MaterialGroup.ToeboardStandard, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RIST121", partNo = "RST040", description = "Interlocking Steel Toeboard 4'0\" (1.22m)", length = "4ft",
				actualLength = "4ft - 1.9in", weight = "8.03lb", width = TubeSize, height = "10cm", materialGroup = MaterialGroup.ToeboardStandard, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RIST152", partNo = "RST050", description = "Interlocking Steel Toeboard 5'0\" (1.52m)", length = "5ft",
				actualLength = "5ft - 1.9in", weight = "9.83lb", width = TubeSize, height = "10cm", materialGroup = MaterialGroup.ToeboardStandard, systems = sys
			});
			mats.Add(new MaterialData()
			{
				partNo = "RST052", description = "Interlocking Steel Toeboard 5'2\" (1.57m)", length = "62in",
				actualLength = "62in - 1.9in", weight = "10.0lb", width = TubeSize, height = "10cm", materialGroup = MaterialGroup.ToeboardStandard, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RIST182", partNo = "RST060", description = "Interlocking Steel Toeboard 6'0\" (1.82m)", length = "6ft",
				actualLength = "6ft - 1.9in", weight = "11.62lb", width = TubeSize, height = "10cm", materialGroup = MaterialGroup.ToeboardStandard, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RIST213", partNo = "RST070", description = "Interlocking Steel Toeboard 7'0\" (2.13m)", length = "7ft",
				actualLength = "7ft - 1.9in", weight = "13.27lb", width = TubeSize, height = "10cm", materialGroup = MaterialGroup.ToeboardStandard, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RIST243", partNo = "RST080", description = "Interlocking Steel Toeboard 8'0\" (2.43m)", length = "8ft",
				actualLength = "8ft - 1.9in", weight = "15.20lb", width = TubeSize, height = "10cm", materialGroup = MaterialGroup.ToeboardStandard, systems = sys
			});
			// The 10'0" toeboard's partNo is RST010, where the ledger and plank of that size end
			// in 100. Any lookup by partNo must use RST010.
			mats.Add(new MaterialData()
			{
				oldId = "~RIST305", partNo = "RST010", description = "Interlocking Steel Toeboard 10'0\" (3.05m)", length = "10ft",
				actualLength = "10ft - 1.9in", weight = "18.57lb", width = TubeSize, height = "10cm", materialGroup = MaterialGroup.ToeboardStandard, systems = sys
			});
			// The only aluminium toeboard in this list. Its explicit oldId equals "~" plus the
			// partNo.
			mats.Add(new MaterialData()
			{
				oldId = "~RAT080", partNo = "RAT080", description = "Aluminum Toeboard 8'0\" (2.43m)", length = "8ft", actualLength = "8ft - 1.9in",
				weight = "15.0lb", width = TubeSize, height = "10cm", materialGroup = MaterialGroup.ToeboardAluminum, systems = sys
			});
			// Neither swing gate sets a width. They sit in the CouplersAndCastersRamscape group,
			// and their weights are in kilograms.
			mats.Add(new MaterialData()
			{
				oldId = "~RLSWGADJ", partNo = "RSGADJ", description = "Adjustable Swing Gate", length = "3ft", actualLength = "3ft - 1.9in", weight = "12.34kg",
				materialGroup = MaterialGroup.CouplersAndCastersRamscape, systems = sys
			});
			mats.Add(new MaterialData()
			{
				oldId = "~RLSWGWTB", partNo = "RSGADJTB", description = "Swing Gate W/ Toeboard", length = "3ft", actualLength = "3ft - 1.9in",
				weight = "15.9kg", materialGroup = MaterialGroup.CouplersAndCastersRamscape, systems = sys
			});
			// actualLength of 1700mm is longer than the nominal 1.5m length. customOptions marks
			// this as VerticalType.GuardrailStandard with Priority 1.
			mats.Add(new MaterialData()
			{
				oldId = "~RLVGS", partNo = "RGS", description = "Guardrail Standards", length = "1.5m", actualLength = "1700mm", weight = "35.0lb",
				width = TubeSize, materialGroup = MaterialGroup.Verticals, systems = sys, customOptions = new MaterialOptionsData() { VerticalType = VerticalType.GuardrailStandard, Priority = 1 },
			});
			// Staircase units and stringers set NumSteps 10 and StairDefaultGuardrail SpigotOut.
			// Priority orders the sizes within each group, starting at 1 for the 7'0" size.
			mats.Add(new MaterialData()
			{
				partNo = "RSCU07", description = "Staircase Unit 7'0\" (2.13m)", length = "7ft", actualLength = "7ft - 1.9in", weight = "100kg", width = "3.5ft",
				height = "2m", materialGroup = MaterialGroup.Stairs, systems = sys,
				customOptions = new MaterialOptionsData() { NumSteps= 10, StairDefaultGuardrail = StairHandrailType.SpigotOut, Priority = 1 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RSCU08", description = "Staircase Unit 8'0\" (2.44m)", length = "8ft", actualLength = "8ft - 1.9in", weight = "100kg", width = "4ft",
				height = "2m", materialGroup = MaterialGroup.Stairs, systems = sys, 
				customOptions = new MaterialOptionsData() { NumSteps= 10, StairDefaultGuardrail = StairHandrailType.SpigotOut, Priority = 2 }
			});
			// The stringer options repeat those of the staircase units. Editing one group does not
			// change the other.
			mats.Add(new MaterialData()
			{
				partNo = "RSS07", description = "Stair Stringer 7'0\" (2.13m)", length = "7ft", actualLength = "7ft - 1.9in", weight = "18.0kg", width = "3.5ft",
				height = "2m", materialGroup = MaterialGroup.Stringers, systems = sys,
				customOptions = new MaterialOptionsData() { NumSteps= 10, StairDefaultGuardrail = StairHandrailType.SpigotOut, Priority = 1 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RSS80", description = "Stair Stringer 8'0\" (2.44m)", length = "8ft", actualLength = "8ft - 1.9in", weight = "15.7kg", width = "4ft",
				height = "2m", materialGroup = MaterialGroup.Stringers, systems = sys,
				customOptions = new MaterialOptionsData() { NumSteps= 10, StairDefaultGuardrail = StairHandrailType.SpigotOut, Priority = 2 },
			});
			mats.Add(new MaterialData()
			{
				partNo = "RSS86", description = "Stair Stringer 8'6\" (2.57m)", length = "2570mm", actualLength = 2570d - TubeSize, weight = "16.0kg", width = "4ft",
				height = "2m", materialGroup = MaterialGroup.Stringers, systems = sys,
				customOptions = new MaterialOptionsData() { NumSteps= 10, StairDefaultGuardrail = StairHandrailType.SpigotOut, Priority = 3 }
			});
			// RefPartNo names the stringer this tread belongs with. RSS07 is a partNo defined
			// above, so the two must stay in step if either is renamed.
			mats.Add(new MaterialData()
			{
				oldId = "~RST07", partNo = "RST07", description = "Stair Tread 3'6\"", length = "3.5ft", actualLength = "820mm", weight = "6.3kg", width = "200mm",
				height = "200mm", materialGroup = MaterialGroup.Treads, systems = sys, customOptions = new MaterialOptionsData() { RefPartNo = "RSS07" },
			});
			// RefPartNo can hold several partNos joined by a comma. Here it names the two longer
			// stringers, RSS80 and RSS86, both present in this list.
			mats.Add(new MaterialData()
			{
				partNo = "RST40", description = "Stair Tread 4'0\"", length = "4ft", actualLength = "1020mm", weight = "7.1kg", width = "200mm", height = "200mm",
				materialGroup = MaterialGroup.Treads, systems = sys, customOptions = new MaterialOptionsData() { RefPartNo = "RSS80,RSS86" },
			});
			// Aluminium stair units set Material to Aluminum and a StairWidth of 625mm, narrower
			// than the stored width of 700mm. NumSteps is 9 for the 2m-high units and 7 for the
			// 1.5m unit.
			mats.Add(new MaterialData()
			{
				partNo = "RSASU86", description = "Aluminum Stair Unit 8'6\"(2.57m) x 2m", length = "2570mm", actualLength = 2570d - TubeSize,
				weight = "21.9kg", height = "2m", width = "700mm", materialGroup = MaterialGroup.StairsAluminum, systems = sys,
				customOptions = new MaterialOptionsData()
				{
					Material = ConstructMaterial.Aluminum, NumSteps = 9, StairWidth = "625mm", Priority = 1,
				}
			});
			mats.Add(new MaterialData()
			{
				partNo = "RSASU10", description = "Aluminum Stair Unit 10' (3.0m) x 2m", length = "10ft", actualLength = "10ft - 1.9in",
				weight = "26.3kg", height = "2m", width = "700mm", materialGroup = MaterialGroup.StairsAluminum, systems = sys,
				customOptions = new MaterialOptionsData()
				{
					Material = ConstructMaterial.Aluminum, NumSteps = 9, StairWidth = "625mm", Priority = 2,
				}
			});
			mats.Add(new MaterialData()
			{
				partNo = "RSASU69", description = "Aluminum Stair Unit 6'9\"(2.07m) x 1.5m", length = "2070mm", actualLength = 2070d - TubeSize,
				weight = "21.5kg", height = "1500mm", width = "700mm", materialGroup = MaterialGroup.StairsAluminum, systems = sys,
				customOptions = new MaterialOptionsData()
				{
					Material = ConstructMaterial.Aluminum, NumSteps = 7, StairWidth = "625mm", Priority = 3,
				}
			});
			// Each stair guardrail points with RefPartNo to exactly one aluminium stair unit of
			// the same length and height. The handrail type is Aluminum3board.
			mats.Add(new MaterialData()
			{
				partNo = "RSTH86", description = "Stair Guardrail 8'6\" (2.6m) x 2m", length = "8.5ft", actualLength = "8.5ft - 1.9in",
				weight = "18.1kg", height = "2m", width = "700mm", materialGroup = MaterialGroup.StairsGuardrails, systems = sys,
				customOptions = new MaterialOptionsData()
				{
					StairHandrailType = StairGuardrailType.Aluminum3board,
					RefPartNo = "RSASU86",
				}
			});
			mats.Add(new MaterialData()
			{
				partNo = "RSTH10", description = "Stair Guardrail 10' (3.0m) x 2m", length = "10ft", actualLength = "10ft - 1.9in",
				weight = "20.1kg", height = "2m", width = "700mm", materialGroup = MaterialGroup.StairsGuardrails, systems = sys,
				customOptions = new MaterialOptionsData()
				{
					StairHandrailType = StairGuardrailType.Aluminum3board,
					RefPartNo = "RSASU10",
				}
			});
			mats.Add(new MaterialData()
			{
				partNo = "RSTH69", description = "Stair Guardrail 6'9\" (2.07m) x 1.5m", length = "2070mm", actualLength = 2070d - TubeSize,
				weight = "17kg", height = "1500mm", width = "700mm", materialGroup = MaterialGroup.StairsGuardrails, systems = sys,
				customOptions = new MaterialOptionsData()
				{
					StairHandrailType = StairGuardrailType.Aluminum3board,
					RefPartNo = "RSASU69",
				}
			});
			// Multiplication comes before subtraction, so actualLength is 2570 minus four times
			// PlankWidth. The RefPartNo list covers both the 8'6" and the 10' stair units,
			// although length stays 2570mm.
			mats.Add(new MaterialData()
			{
				partNo = "RSTIH86", description = "Stair Inner Handrail", length = "2570mm", actualLength = 2570d - PlankWidth * 4,
				weight = "14.8kg", height = "2m", width = "700mm", materialGroup = MaterialGroup.StairsGuardrails, systems = sys,
				customOptions = new MaterialOptionsData()
				{
					StairHandrailType = StairGuardrailType.AluminumTube1,
					RefPartNo = "RSASU86,RSASU10",
				}
			});
			mats.Add(new MaterialData()
			{
				partNo = "RSTIH69", description = "Stair Inner Handrail", length = "2070mm", actualLength = 2070d - PlankWidth * 4,
				weight = "14.8kg", height = "2m", width = "700mm", materialGroup = MaterialGroup.StairsGuardrails, systems = sys,
				customOptions = new MaterialOptionsData()
				{
					StairHandrailType = StairGuardrailType.AluminumTube1,
					RefPartNo = "RSASU69",
				}
			});
			// The top inner handrails differ from the plain inner handrails only in partNo,
			// description and handrail type (AluminumTube2 instead of AluminumTube1). The sizes
			// and RefPartNo values are the same.
			mats.Add(new MaterialData()
			{
				partNo = "RSTTIH86", description = "Top Stair Inner Handrail", length = "2570mm", actualLength = 2570d - PlankWidth * 4,
				weight = "14.8kg", height = "2m", width = "700mm", materialGroup = MaterialGroup.StairsGuardrails, systems = sys,
				customOptions = new MaterialOptionsData()
				{
					StairHandrailType = StairGuardrailType.AluminumTube2,
					RefPartNo = "RSASU86,RSASU10",
				}
			});
			mats.Add(new MaterialData()
			{
				partNo = "RSTTIH69", description = "Top Stair Inner Handrail", length = "2070mm", actualLength = 2070d - PlankWidth * 4,
				weight = "14.8kg", height = "2m", width = "700mm", materialGroup = MaterialGroup.StairsGuardrails, systems = sys,
				customOptions = new MaterialOptionsData()
				{
					StairHandrailType = StairGuardrailType.AluminumTube2,
					RefPartNo = "RSASU69",
				}
			});
			// Deducts the whole of RingDia, where the side brackets deduct half. Width and height
			// are both twice RingHypotenuse minus 50, so changing RingHypotenuse resizes this gate
			// in both directions.
			mats.Add(new MaterialData()
			{
				partNo = "RSLBG86", description = "Loading Bay Gate 2.5m (8'6\")", length = "2570mm",
				actualLength = 2570d - RingDia, weight = "30.0kg", width = RingHypotenuse * 2 - 50, height = RingHypotenuse * 2 - 50, materialGroup = MaterialGroup.LoadingBayGates, systems = sys
			});

			// A deferred LINQ query: the oldId test runs for each record only when the foreach
			// reaches it. Records that already have an explicit oldId are excluded, so their ids
			// are never rewritten.
			var sample = from mat in mats where mat.oldId.IsNullOrEmpty() select mat;
			// The loop changes only the oldId of the record it is on, after that record has passed
			// the filter, and never adds to or removes from mats. It therefore visits exactly the
			// records that lacked an oldId before the loop, and the List enumeration stays valid.
			foreach(var mat in sample)
			{
				// The first candidate id is MatIdPrefix followed by partNo. For RSSC that gives
				// MatIdPrefix + "RSSC".
				string oldId = MatIdPrefix + mat.partNo;
				// Any scans the whole list, including ids already generated earlier in this loop.
				// A new id therefore cannot equal an explicit oldId or one assigned a moment
				// before. Each check is a full scan, so the total cost grows with the square of
				// the list size.
				while(mats.Any(x => x.oldId.IsEqual(oldId, true, true)))
				{
					// Adds the prefix again rather than a counter. If MatIdPrefix + "RSSC" were
					// taken, the next candidate is MatIdPrefix + MatIdPrefix + "RSSC", and so on
					// until Any finds no match.
					oldId = MatIdPrefix + oldId;
				}
				// Assigned only after the loop finds a free id. Later records in this loop then
				// see it as taken when they run their own Any check.
				mat.oldId = oldId;
			}
			// Returns the same list the records were added to, now with every record's oldId
			// filled in, either explicitly or by the loop above.
			return mats;
		}
	}
}
