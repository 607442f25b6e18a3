/*
 * Builds the catalogue of parts for one scaffold system as a list of MaterialData records. Each
 * record holds a part number, a description, nominal and actual sizes, a weight, a material group
 * and sometimes layout options. Every entry built here carries the same systems value. The entries
 * from GetMetricCupTypeMaterials are appended to the same list before identifiers are assigned. A
 * final pass gives each record that has no oldId one made from MatIdPrefix and its part number,
 * prepending the prefix again until it matches no oldId already in the list.
 */
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;

namespace Ixrodor.Designer.Data;

public partial class MaterialMaster
{
	/// <summary>
	/// Creates a new list and new MaterialData objects on every call, so callers can change the
	/// returned records without touching a shared table. Entries keep their insertion order: the
	/// entries written out below come first, then the metric entries. That order decides which of
	/// two records with the same part number keeps the shorter generated id. TubeSize, CupDia and
	/// MatIdPrefix are used here without an instance, so they are static members or constants of
	/// MaterialMaster. The values they hold when this runs are copied into the records.
	/// </summary>
	internal static List<MaterialData> GetCupTypeMaterials()
	{
		// This single list is filled by the Add calls, extended by AddRange and then scanned by
		// the id pass. The same instance is returned, so the uniqueness check sees every record,
		// whichever source produced it.
		List<MaterialData> value = new List<MaterialData>();
		// An integer cast to SystemTypes and reused for every entry below, so all of them report
		// one and the same systems value. Changing this one line retags the whole hand-written
		// part of the catalogue. It does not retag the metric entries, which set their own
		// systems.
		SystemTypes value2 = (SystemTypes)1;
		// Each size is written as text with a unit suffix and converted through FxValue's explicit
		// conversion from string, so the unit travels with the number. For the standard verticals,
		// length and actualLength are the same text, and width comes from the shared TubeSize.
		value.Add(new MaterialData
		{
			partNo = "CVP050",
			description = "Vertical Post 1 Cup 0.5m (1'8\")",
			length = (FxValue?)"500.0mm",
			actualLength = (FxValue?)"500.0mm",
			weight = (FxValue?)"1.68kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.Verticals,
			systems = (SystemTypes?)value2
		});
		// The standard verticals step in 500mm lengths from 500 to 3000. Only the weight and the
		// cup count in the description change between them.
		value.Add(new MaterialData
		{
			partNo = "CVP100",
			description = "Vertical Post 2 Cup 1.0m (3'3\")",
			length = (FxValue?)"1000.0mm",
			actualLength = (FxValue?)"1000.0mm",
			weight = (FxValue?)"5.8kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.Verticals,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CVP150",
			description = "Vertical Post 3 Cup 1.5m (4'11\")",
			length = (FxValue?)"1500.0mm",
			actualLength = (FxValue?)"1500.0mm",
			weight = (FxValue?)"8.5kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.Verticals,
			systems = (SystemTypes?)value2
		});
		// The weights here are given in kilograms. Later groups switch to pounds, and because each
		// string names its own unit, the bare numbers are not comparable across entries.
		value.Add(new MaterialData
		{
			partNo = "CVP200",
			description = "Vertical Post 4 Cup 2.0m (6'6\")",
			length = (FxValue?)"2000.0mm",
			actualLength = (FxValue?)"2000.0mm",
			weight = (FxValue?)"11.2kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.Verticals,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CVP250",
			description = "Vertical Post 5 Cup 2.5m (8'2\")",
			length = (FxValue?)"2500.0mm",
			actualLength = (FxValue?)"2500.0mm",
			weight = (FxValue?)"14.23kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.Verticals,
			systems = (SystemTypes?)value2
		});
		// This is the only standard vertical given customOptions. It records a StartOffset of
		// 80mm, a Spacing of 500mm and the CupGroup node type. With those numbers, positions would
		// fall at 80, 580, 1080, 1580, 2080 and 2580mm along the 3000mm post. The other standard
		// verticals leave customOptions unset.
		value.Add(new MaterialData
		{
			partNo = "CVP300",
			description = "Vertical Post 6 Cup 3.0m (9'10\")",
			length = (FxValue?)"3000.0mm",
			actualLength = (FxValue?)"3000.0mm",
			weight = (FxValue?)"16.5kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.Verticals,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "80mm",
					Spacing = "500mm",
					NodeType = VerticalNodeTypes.CupGroup
				}
		});
		// The spigotless verticals use their own material group. For one to five cups, each length
		// is 200mm shorter than the matching standard vertical: 500 − 300 = 200. The weights are
		// copied unchanged from the standard parts.
		value.Add(new MaterialData
		{
			partNo = "CVPSL050",
			description = "Vertical Spigotless 1 Cup 0.3m (1'8\")",
			length = (FxValue?)"300mm",
			actualLength = (FxValue?)"300mm",
			weight = (FxValue?)"1.68kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.VerticalSpigotless,
			systems = (SystemTypes?)value2
		});
		// Same 200mm difference as above: the 1000mm standard post against this 800mm spigotless
		// one. Lengths are written without a decimal, which makes no difference once the text is
		// converted.
		value.Add(new MaterialData
		{
			partNo = "CVPSL100",
			description = "Vertical Spigotless 2 Cup 0.8m (3'3\")",
			length = (FxValue?)"800mm",
			actualLength = (FxValue?)"800mm",
			weight = (FxValue?)"5.8kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.VerticalSpigotless,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CVPSL150",
			description = "Vertical Spigotless 3 Cup 1.3m (4'11\")",
			length = (FxValue?)"1300mm",
			actualLength = (FxValue?)"1300mm",
			weight = (FxValue?)"8.5kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.VerticalSpigotless,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CVPSL200",
			description = "Vertical Spigotless 4 Cup 1.8m (6'6\")",
			length = (FxValue?)"1800mm",
			actualLength = (FxValue?)"1800mm",
			weight = (FxValue?)"11.2kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.VerticalSpigotless,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CVPSL250",
			description = "Vertical Spigotless 5 Cup 2.3m (8'2\")",
			length = (FxValue?)"2300mm",
			actualLength = (FxValue?)"2300mm",
			weight = (FxValue?)"14.23kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.VerticalSpigotless,
			systems = (SystemTypes?)value2
		});
		// Unlike the shorter spigotless entries, this one keeps the full 3000.0mm. It repeats the
		// cup group options of the 3.0m standard vertical, with an 80mm start and 500mm spacing.
		value.Add(new MaterialData
		{
			partNo = "CVPSL300",
			description = "Vertical Spigotless 6 Cup 3.0m (9'10\")",
			length = (FxValue?)"3000.0mm",
			actualLength = (FxValue?)"3000.0mm",
			weight = (FxValue?)"16.5kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.VerticalSpigotless,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "80mm",
					Spacing = "500mm",
					NodeType = VerticalNodeTypes.CupGroup
				}
		});
		// Nominal and actual length differ for the posts in this block. Here the actual length is
		// 1800mm against a nominal 1500mm, a difference of 300mm. Each post names its VerticalType
		// and a distinct Priority. The five entries from here through the support spigot carry
		// priorities 1 to 5 in list order. How priorities are compared is decided by the code that
		// reads customOptions.
		value.Add(new MaterialData
		{
			partNo = "CTGRP3",
			description = "Guardrail Post",
			length = (FxValue?)"1500mm",
			actualLength = (FxValue?)"1800mm",
			weight = (FxValue?)"11.6kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.GuardrailPosts,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					VerticalType = VerticalType.GuardrailPost,
					Priority = 1.0
				}
		});
		// "1m" and "1230mm" mix units in one record. The conversion handles each string on its
		// own, so the nominal length is 1000mm against an actual 1230mm.
		value.Add(new MaterialData
		{
			partNo = "CTGRPC2",
			description = "Guardrail Post Clamped",
			length = (FxValue?)"1m",
			actualLength = (FxValue?)"1230mm",
			weight = (FxValue?)"7.2kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.GuardrailPosts,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					VerticalType = VerticalType.GuardrailPostClamped,
					Priority = 2.0
				}
		});
		// The handrail post shares the GuardrailPosts group and the 1m nominal length with the
		// clamped guardrail post above. It differs in its 1150mm actual length, its VerticalType
		// and its priority of 3.
		value.Add(new MaterialData
		{
			partNo = "CTHRP2",
			description = "Handrail Post",
			length = (FxValue?)"1m",
			actualLength = (FxValue?)"1150mm",
			weight = (FxValue?)"7.2kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.GuardrailPosts,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					VerticalType = VerticalType.HandrailPost,
					Priority = 3.0
				}
		});
		// One of only two entries in this method that set version; the corner deck filler is the
		// other. Its group is Other rather than GuardrailPosts, although it continues the priority
		// sequence with 4.
		value.Add(new MaterialData
		{
			partNo = "CTDA",
			description = "Deck Adapter 25\"",
			length = (FxValue?)"550mm",
			actualLength = (FxValue?)"635mm",
			weight = (FxValue?)"5.4kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.Other,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					VerticalType = VerticalType.DeckAdapter,
					Priority = 4.0
				},
			version = "6.2"
		});
		// Closes the priority run begun at the guardrail post, with 5. Like the deck adapter, it
		// sits in the Other group.
		value.Add(new MaterialData
		{
			partNo = "CTSS",
			description = "Support Spigot",
			length = (FxValue?)"500mm",
			actualLength = (FxValue?)"500mm",
			weight = (FxValue?)"2.6kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.Other,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					VerticalType = VerticalType.SupportSpigot,
					Priority = 5.0
				}
		});
		// The screw jack is one of the few entries with an explicit width instead of TubeSize. Its
		// nominal length is written "500mm" and its actual length "500.0mm", which are the same
		// value after conversion.
		value.Add(new MaterialData
		{
			partNo = "SJ50",
			description = "ScrewJack W/ Base Plate",
			length = (FxValue?)"500mm",
			actualLength = (FxValue?)"500.0mm",
			weight = (FxValue?)"3.8kg",
			width = (FxValue?)"40.0mm",
			materialGroup = (MaterialGroup?)MaterialGroup.ScrewJacks,
			systems = (SystemTypes?)value2
		});
		// For the metric-sized horizontals, the actual length is computed in code rather than
		// written as text. CupDia is subtracted from the nominal length, and the resulting number
		// is assigned straight to actualLength. If CupDia changes, every entry using this pattern
		// changes with it, while the nominal length string stays 565.2mm.
		value.Add(new MaterialData
		{
			partNo = "CHL110",
			description = "Horizontal 0.56m (1'10\")",
			length = (FxValue?)"565.2mm",
			actualLength = 565.2f - CupDia,
			weight = (FxValue?)"2.4kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.Horizontals,
			systems = (SystemTypes?)value2
		});
		// Imperial horizontals write the deduction into the text: "2.0ft - 4in" stands for 24in −
		// 4in = 20in, which is 508mm. The nominal length stays a round "2ft". The 0.56m and 0.8m
		// entries use CupDia instead of this fixed 4in.
		value.Add(new MaterialData
		{
			partNo = "CHL20",
			description = "Horizontal 0.61m (2'0\")",
			length = (FxValue?)"2ft",
			actualLength = (FxValue?)"2.0ft - 4in",
			weight = (FxValue?)"2.6kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.Horizontals,
			systems = (SystemTypes?)value2
		});
		// Same CupDia deduction as the 0.56m horizontal, applied to the 795.3mm nominal length.
		value.Add(new MaterialData
		{
			partNo = "CHL27",
			description = "Horizontal 0.8m (2'7\")",
			length = (FxValue?)"795.3mm",
			actualLength = 795.3f - CupDia,
			weight = (FxValue?)"3.2kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.Horizontals,
			systems = (SystemTypes?)value2
		});
		// From this entry on, horizontal weights are given in pounds, while the first two were in
		// kilograms. Each value is still read with its own unit.
		value.Add(new MaterialData
		{
			partNo = "CHL30",
			description = "Horizontal 0.91m (3'0\")",
			length = (FxValue?)"3ft",
			actualLength = (FxValue?)"3.0ft - 4in",
			weight = (FxValue?)"9.0lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.Horizontals,
			systems = (SystemTypes?)value2
		});
		// A half-foot nominal length: "3.5ft - 4in" gives 42in − 4in = 38in, which is 965.2mm.
		value.Add(new MaterialData
		{
			partNo = "CHL36",
			description = "Horizontal 1.07m (3'6\")",
			length = (FxValue?)"3.5ft",
			actualLength = (FxValue?)"3.5ft - 4in",
			weight = (FxValue?)"10.0lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.Horizontals,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CHL40",
			description = "Horizontal 1.22m (4'0\")",
			length = (FxValue?)"4ft",
			actualLength = (FxValue?)"4.0ft - 4in",
			weight = (FxValue?)"10.7lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.Horizontals,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CHL50",
			description = "Horizontal 1.52m (5'0\")",
			length = (FxValue?)"5ft",
			actualLength = (FxValue?)"5.0ft - 4in",
			weight = (FxValue?)"12.5lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.Horizontals,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CHL60",
			description = "Horizontal 1.83m (6'0\")",
			length = (FxValue?)"6ft",
			actualLength = (FxValue?)"6.0ft - 4in",
			weight = (FxValue?)"15.5lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.Horizontals,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CHL70",
			description = "Horizontal 2.13m (7'0\")",
			length = (FxValue?)"7ft",
			actualLength = (FxValue?)"7.0ft - 4in",
			weight = (FxValue?)"18.5lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.Horizontals,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CHL80",
			description = "Horizontal 2.44m (8'0\")",
			length = (FxValue?)"8ft",
			actualLength = (FxValue?)"8.0ft - 4in",
			weight = (FxValue?)"20.0lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.Horizontals,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CHL90",
			description = "Horizontal 2.74m (9'0\")",
			length = (FxValue?)"9ft",
			actualLength = (FxValue?)"9.0ft - 4in",
			weight = (FxValue?)"23.8lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.Horizontals,
			systems = (SystemTypes?)value2
		});
		// The longest horizontal: "10.0ft - 4in" gives 120in − 4in = 116in, which is 2946.4mm.
		value.Add(new MaterialData
		{
			partNo = "CHL100",
			description = "Horizontal 3.05m (10'0\")",
			length = (FxValue?)"10ft",
			actualLength = (FxValue?)"10.0ft - 4in",
			weight = (FxValue?)"26.5lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.Horizontals,
			systems = (SystemTypes?)value2
		});
		// Mid transoms repeat the horizontal rules: CupDia is subtracted for the two metric sizes,
		// and 4in is written into the text for the imperial ones. Only the weights and the
		// IntermediateTransoms group differ.
		value.Add(new MaterialData
		{
			partNo = "CIT110",
			description = "Mid Transom 0.56m (1'10\")",
			length = (FxValue?)"565.2mm",
			actualLength = 565.2f - CupDia,
			weight = (FxValue?)"2.8kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.IntermediateTransoms,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CIT27",
			description = "Mid Transom 0.8m (2'7\")",
			length = (FxValue?)"795.3mm",
			actualLength = 795.3f - CupDia,
			weight = (FxValue?)"3.7kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.IntermediateTransoms,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CIT30",
			description = "Mid Transom 0.91m (3'0\")",
			length = (FxValue?)"3ft",
			actualLength = (FxValue?)"3.0ft - 4in",
			weight = (FxValue?)"4.8kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.IntermediateTransoms,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CIT36",
			description = "Mid Transom 1.07m (3'6\")",
			length = (FxValue?)"3.5ft",
			actualLength = (FxValue?)"3.5ft - 4in",
			weight = (FxValue?)"5.2kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.IntermediateTransoms,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CIT40",
			description = "Mid Transom 1.22m (4'0\")",
			length = (FxValue?)"4ft",
			actualLength = (FxValue?)"4.0ft - 4in",
			weight = (FxValue?)"5.8kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.IntermediateTransoms,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CIT50",
			description = "Mid Transom 1.52m (5'0\")",
			length = (FxValue?)"5ft",
			actualLength = (FxValue?)"5.0ft - 4in",
			weight = (FxValue?)"6.8kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.IntermediateTransoms,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CIT60",
			description = "Mid Transom 1.83m (6'0\")",
			length = (FxValue?)"6ft",
			actualLength = (FxValue?)"6.0ft - 4in",
			weight = (FxValue?)"7.3kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.IntermediateTransoms,
			systems = (SystemTypes?)value2
		});
		// The mid transom sizes listed jump from 6ft to 8ft; no 7ft entry is built here.
		value.Add(new MaterialData
		{
			partNo = "CIT80",
			description = "Mid Transom 2.44m (8'0\")",
			length = (FxValue?)"8ft",
			actualLength = (FxValue?)"8.0ft - 4in",
			weight = (FxValue?)"16.5kg",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.IntermediateTransoms,
			systems = (SystemTypes?)value2
		});
		// California guardrails take the same lengths and deductions as the horizontals in their
		// own material group. The first three sizes share a 9.0lb weight.
		value.Add(new MaterialData
		{
			partNo = "CCGR110",
			description = "California Guardrail 0.56m (1'10\")",
			length = (FxValue?)"565.2mm",
			actualLength = 565.2f - CupDia,
			weight = (FxValue?)"9.0lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.GuardrailCalifornia,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CCGR27",
			description = "California Guardrail 0.8m (2'7\")",
			length = (FxValue?)"795.3mm",
			actualLength = 795.3f - CupDia,
			weight = (FxValue?)"9.0lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.GuardrailCalifornia,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CCGR30",
			description = "California Guardrail 0.91m (3'0\")",
			length = (FxValue?)"3ft",
			actualLength = (FxValue?)"3.0ft - 4in",
			weight = (FxValue?)"9.0lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.GuardrailCalifornia,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CCGR36",
			description = "California Guardrail 1.07m (3'6\")",
			length = (FxValue?)"3.5ft",
			actualLength = (FxValue?)"3.5ft - 4in",
			weight = (FxValue?)"10.0lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.GuardrailCalifornia,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CCGR40",
			description = "California Guardrail 1.22m (4'0\")",
			length = (FxValue?)"4ft",
			actualLength = (FxValue?)"4.0ft - 4in",
			weight = (FxValue?)"10.7lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.GuardrailCalifornia,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CCGR50",
			description = "California Guardrail 1.52m (5'0\")",
			length = (FxValue?)"5ft",
			actualLength = (FxValue?)"5.0ft - 4in",
			weight = (FxValue?)"12.5lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.GuardrailCalifornia,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CCGR60",
			description = "California Guardrail 1.83m (6'0\")",
			length = (FxValue?)"6ft",
			actualLength = (FxValue?)"6.0ft - 4in",
			weight = (FxValue?)"15.5lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.GuardrailCalifornia,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CCGR70",
			description = "California Guardrail 2.13m (7'0\")",
			length = (FxValue?)"7ft",
			actualLength = (FxValue?)"7.0ft - 4in",
			weight = (FxValue?)"18.5lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.GuardrailCalifornia,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CCGR80",
			description = "California Guardrail 2.44m (8'0\")",
			length = (FxValue?)"8ft",
			actualLength = (FxValue?)"8.0ft - 4in",
			weight = (FxValue?)"20.0lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.GuardrailCalifornia,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CCGR90",
			description = "California Guardrail 2.74m (9'0\")",
			length = (FxValue?)"9ft",
			actualLength = (FxValue?)"9.0ft - 4in",
			weight = (FxValue?)"23.8lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.GuardrailCalifornia,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CCGR100",
			description = "California Guardrail 3.05m (10'0\")",
			length = (FxValue?)"10ft",
			actualLength = (FxValue?)"10.0ft - 4in",
			weight = (FxValue?)"26.5lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.GuardrailCalifornia,
			systems = (SystemTypes?)value2
		});
		// Truss entries use a fixed "6in" width instead of TubeSize, and the same "- 4in"
		// deduction as the horizontals. For 7ft that is 84in − 4in = 80in.
		value.Add(new MaterialData
		{
			partNo = "CHT070",
			description = "Truss 2.13m (7'0\")",
			length = (FxValue?)"7ft",
			actualLength = (FxValue?)"7.0ft - 4in",
			weight = (FxValue?)"48.4lb",
			width = (FxValue?)"6in",
			materialGroup = (MaterialGroup?)MaterialGroup.TrussBeams,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CHT080",
			description = "Truss 2.44m (8'0\")",
			length = (FxValue?)"8ft",
			actualLength = (FxValue?)"8.0ft - 4in",
			weight = (FxValue?)"57.0lb",
			width = (FxValue?)"6in",
			materialGroup = (MaterialGroup?)MaterialGroup.TrussBeams,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CHT090",
			description = "Truss 2.74m (9'0\")",
			length = (FxValue?)"9ft",
			actualLength = (FxValue?)"9.0ft - 4in",
			weight = (FxValue?)"63.0lb",
			width = (FxValue?)"6in",
			materialGroup = (MaterialGroup?)MaterialGroup.TrussBeams,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CHT100",
			description = "Truss 3.05m (10'0\")",
			length = (FxValue?)"10ft",
			actualLength = (FxValue?)"10.0ft - 4in",
			weight = (FxValue?)"70.0lb",
			width = (FxValue?)"6in",
			materialGroup = (MaterialGroup?)MaterialGroup.TrussBeams,
			systems = (SystemTypes?)value2
		});
		// This entry sets active to false. Apart from it, only the seven clamp braces set active
		// in this method, and none set it to true. Every other entry leaves active unassigned.
		value.Add(new MaterialData
		{
			partNo = "CHT120",
			description = "Truss 3.66m (12'0\")",
			length = (FxValue?)"12ft",
			actualLength = (FxValue?)"10.0ft - 4in",
			weight = (FxValue?)"77.5lb",
			width = (FxValue?)"6in",
			materialGroup = (MaterialGroup?)MaterialGroup.TrussBeams,
			systems = (SystemTypes?)value2,
			active = (bool?)false
		});
		value.Add(new MaterialData
		{
			partNo = "CHT140",
			description = "Truss 4.27m (14'0\")",
			length = (FxValue?)"14ft",
			actualLength = (FxValue?)"12.0ft - 4in",
			weight = (FxValue?)"85.0lb",
			width = (FxValue?)"6in",
			materialGroup = (MaterialGroup?)MaterialGroup.TrussBeams,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CHT160",
			description = "Truss 4.88m (16'0\")",
			length = (FxValue?)"16ft",
			actualLength = (FxValue?)"14.0ft - 4in",
			weight = (FxValue?)"100.5lb",
			width = (FxValue?)"6in",
			materialGroup = (MaterialGroup?)MaterialGroup.TrussBeams,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CHT180",
			description = "Truss 5.49m (18'0\")",
			length = (FxValue?)"18ft",
			actualLength = (FxValue?)"18.0ft - 4in",
			weight = (FxValue?)"120.0lb",
			width = (FxValue?)"6in",
			materialGroup = (MaterialGroup?)MaterialGroup.TrussBeams,
			systems = (SystemTypes?)value2
		});
		// Ladder beams add to their nominal length instead of subtracting: "8.0ft + 1ft" gives
		// 9ft, which is 2743.2mm. Each ladder beam also sets a 400mm height, which the horizontals
		// do not.
		value.Add(new MaterialData
		{
			partNo = "CLB080",
			description = "Ladder Beam 2.44m (8'0\")",
			length = (FxValue?)"8ft",
			actualLength = (FxValue?)"8.0ft + 1ft",
			weight = (FxValue?)"63kg",
			height = (FxValue?)"400mm",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.LadderBeams,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CLB100",
			description = "Ladder Beam 3.05 (10'0\")",
			length = (FxValue?)"10ft",
			actualLength = (FxValue?)"10.0ft + 1ft",
			weight = (FxValue?)"80kg",
			height = (FxValue?)"400mm",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.LadderBeams,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CLB120",
			description = "Ladder Beam 3.66m (12'0\")",
			length = (FxValue?)"12ft",
			actualLength = (FxValue?)"12.0ft + 1ft",
			weight = (FxValue?)"96kg",
			height = (FxValue?)"400mm",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.LadderBeams,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CLB140",
			description = "Ladder Beam 4.27m (14'0\")",
			length = (FxValue?)"14ft",
			actualLength = (FxValue?)"14.0ft + 1ft",
			weight = (FxValue?)"104kg",
			height = (FxValue?)"400mm",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.LadderBeams,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CLB160",
			description = "Ladder Beam 4.88m (16'0\")",
			length = (FxValue?)"16ft",
			actualLength = (FxValue?)"16.0ft + 1ft",
			weight = (FxValue?)"111kg",
			height = (FxValue?)"400mm",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.LadderBeams,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CLB180",
			description = "Ladder Beam 5.49m (18'0\")",
			length = (FxValue?)"18ft",
			actualLength = (FxValue?)"18.0ft + 1ft",
			weight = (FxValue?)"138kg",
			height = (FxValue?)"400mm",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.LadderBeams,
			systems = (SystemTypes?)value2
		});
		// Same +1ft rule at the largest size: 20ft + 1ft = 21ft, which is 6400.8mm.
		value.Add(new MaterialData
		{
			partNo = "CLB200",
			description = "Ladder Beam 2.44m (20'0\")",
			length = (FxValue?)"20ft",
			actualLength = (FxValue?)"20.0ft + 1ft",
			weight = (FxValue?)"165kg",
			height = (FxValue?)"400mm",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.LadderBeams,
			systems = (SystemTypes?)value2
		});
		// Side brackets subtract only half of CupDia, because the division binds before the
		// subtraction: 290.0 − (CupDia / 2.0). This extension is the only side bracket entry with
		// a height of "0".
		value.Add(new MaterialData
		{
			partNo = "CSB1B",
			description = "Side Bracket Ext. 1B 0.3m (11\")",
			length = (FxValue?)"290mm",
			actualLength = 290.0 - CupDia / 2.0,
			weight = (FxValue?)"3.3lb",
			height = (FxValue?)"0",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.SideBracketExtensions,
			systems = (SystemTypes?)value2
		});
		// Same half-CupDia deduction, applied to the 565.2mm length. The heights of the side
		// brackets grow with their reach, here 271.5mm.
		value.Add(new MaterialData
		{
			partNo = "CSB2B",
			description = "Side Bracket 2B 0.56m (1'10\")",
			length = (FxValue?)"565.2mm",
			actualLength = 565.2f - CupDia / 2.0,
			weight = (FxValue?)"13.7lb",
			height = (FxValue?)"271.5mm",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.SideBrackets,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CSB3B",
			description = "Side Bracket 3B 0.8m (2'7\")",
			length = (FxValue?)"795.3mm",
			actualLength = 795.3f - CupDia / 2.0,
			weight = (FxValue?)"17.0lb",
			height = (FxValue?)"677.5mm",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.SideBrackets,
			systems = (SystemTypes?)value2
		});
		// The imperial side brackets deduct 2in in the text rather than the 4in used for
		// horizontals. "3.0ft - 2in" gives 36in − 2in = 34in, which is 863.6mm.
		value.Add(new MaterialData
		{
			partNo = "CSB30",
			description = "Side Bracket 0.91m (3'0\")",
			length = (FxValue?)"3ft",
			actualLength = (FxValue?)"3.0ft - 2in",
			weight = (FxValue?)"38.0lb",
			height = (FxValue?)"1500mm",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.SideBrackets,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CSB36",
			description = "Side Bracket 1.07m (3'6\")",
			length = (FxValue?)"3.5ft",
			actualLength = (FxValue?)"3.5ft - 2in",
			weight = (FxValue?)"40.0lb",
			height = (FxValue?)"1500mm",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.SideBrackets,
			systems = (SystemTypes?)value2
		});
		// The A-frame sits in the SideBrackets group with the same 2in deduction: 48in − 2in =
		// 46in. The order of height and weight inside an object initializer has no effect.
		value.Add(new MaterialData
		{
			partNo = "CSBAF40",
			description = "Cantilever A-frame 1.22m (4'0\")",
			length = (FxValue?)"4ft",
			actualLength = (FxValue?)"4.0ft - 2in",
			height = (FxValue?)"1500mm",
			weight = (FxValue?)"44.1lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.SideBrackets,
			systems = (SystemTypes?)value2
		});
		// Face braces derive their actual length in code by passing the nominal bay length and a
		// 2m height to GetHypotenuse. The same two values also appear as the width and height
		// strings, so a change to one should be mirrored in the other.
		value.Add(new MaterialData
		{
			partNo = "CFB40",
			description = "Swivel Face Brace 1.22m (4'0\")",
			length = (FxValue?)"4ft",
			actualLength = GetHypotenuse((FxValue)"4.0ft", (FxValue)"2m"),
			height = (FxValue?)"2m",
			weight = (FxValue?)"16.0lb",
			width = (FxValue?)"4ft",
			materialGroup = (MaterialGroup?)MaterialGroup.FaceBraces,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CFB50",
			description = "Swivel Face Brace 1.52m (5'0\")",
			length = (FxValue?)"5ft",
			actualLength = GetHypotenuse((FxValue)"5.0ft", (FxValue)"2m"),
			height = (FxValue?)"2m",
			weight = (FxValue?)"20.0lb",
			width = (FxValue?)"5ft",
			materialGroup = (MaterialGroup?)MaterialGroup.FaceBraces,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CFB60",
			description = "Swivel Face Brace 1.83m (6'0\")",
			length = (FxValue?)"6ft",
			actualLength = GetHypotenuse((FxValue)"6.0ft", (FxValue)"2m"),
			height = (FxValue?)"2m",
			weight = (FxValue?)"24.2lb",
			width = (FxValue?)"6ft",
			materialGroup = (MaterialGroup?)MaterialGroup.FaceBraces,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CFB70",
			description = "Swivel Face Brace 2.13m (7'0\")",
			length = (FxValue?)"7ft",
			actualLength = GetHypotenuse((FxValue)"7.0ft", (FxValue)"2m"),
			height = (FxValue?)"2m",
			weight = (FxValue?)"26.5lb",
			width = (FxValue?)"7ft",
			materialGroup = (MaterialGroup?)MaterialGroup.FaceBraces,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CFB80",
			description = "Swivel Face Brace 2.44m (8'0\")",
			length = (FxValue?)"8ft",
			actualLength = GetHypotenuse((FxValue)"8.0ft", (FxValue)"2m"),
			height = (FxValue?)"2m",
			weight = (FxValue?)"30.0lb",
			width = (FxValue?)"8ft",
			materialGroup = (MaterialGroup?)MaterialGroup.FaceBraces,
			systems = (SystemTypes?)value2
		});
		// This variant uses a 1.5m height. The call passes "1.5m" while the height field says
		// "1500mm"; both are the same length, 1.5 × 1000 = 1500mm.
		value.Add(new MaterialData
		{
			partNo = "CFB80x15",
			description = "Swivel Face Brace 2.44m (8'0\") x 1.5m",
			length = (FxValue?)"8ft",
			actualLength = GetHypotenuse((FxValue)"8ft", (FxValue)"1.5m"),
			height = (FxValue?)"1500mm",
			weight = (FxValue?)"25.0lb",
			width = (FxValue?)"8ft",
			materialGroup = (MaterialGroup?)MaterialGroup.FaceBraces,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CFB90",
			description = "Swivel Face Brace 2.74m (9'0\")",
			length = (FxValue?)"9ft",
			actualLength = GetHypotenuse((FxValue)"9.0ft", (FxValue)"2m"),
			height = (FxValue?)"2m",
			weight = (FxValue?)"34.0lb",
			width = (FxValue?)"9ft",
			materialGroup = (MaterialGroup?)MaterialGroup.FaceBraces,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CFB100",
			description = "Swivel Face Brace 3.05m (10'0\")",
			length = (FxValue?)"10ft",
			actualLength = GetHypotenuse((FxValue)"10.0ft", (FxValue)"2m"),
			height = (FxValue?)"2m",
			weight = (FxValue?)"35.0lb",
			width = (FxValue?)"10ft",
			materialGroup = (MaterialGroup?)MaterialGroup.FaceBraces,
			systems = (SystemTypes?)value2
		});
		// Unlike the other face braces, this one does not call GetHypotenuse. It uses its nominal
		// "10.5ft" as the actual length and takes TubeSize for its width.
		value.Add(new MaterialData
		{
			partNo = "CFB106",
			description = "Swivel Face Brace 3.2m (10'6\")",
			length = (FxValue?)"10.5ft",
			actualLength = (FxValue?)"10.5ft",
			height = (FxValue?)"2m",
			weight = (FxValue?)"38.4lb",
			width = TubeSize,
			materialGroup = (MaterialGroup?)MaterialGroup.FaceBraces,
			systems = (SystemTypes?)value2
		});
		// The seven clamp braces all set active to false. Otherwise they follow the face brace
		// pattern: GetHypotenuse with a 2m height, and the nominal length as width.
		value.Add(new MaterialData
		{
			partNo = "CCB040",
			description = "Clamp Brace 1.22m (4'0\")",
			length = (FxValue?)"4ft",
			actualLength = GetHypotenuse((FxValue)"4.0ft", (FxValue)"2m"),
			height = (FxValue?)"2m",
			weight = (FxValue?)"7.9kg",
			width = (FxValue?)"4ft",
			materialGroup = (MaterialGroup?)MaterialGroup.ClampBraces,
			systems = (SystemTypes?)value2,
			active = (bool?)false
		});
		value.Add(new MaterialData
		{
			partNo = "CCB050",
			description = "Clamp Brace 1.52m (5'0\")",
			length = (FxValue?)"5ft",
			actualLength = GetHypotenuse((FxValue)"5.0ft", (FxValue)"2m"),
			height = (FxValue?)"2m",
			weight = (FxValue?)"8.5kg",
			width = (FxValue?)"5ft",
			materialGroup = (MaterialGroup?)MaterialGroup.ClampBraces,
			systems = (SystemTypes?)value2,
			active = (bool?)false
		});
		value.Add(new MaterialData
		{
			partNo = "CCB060",
			description = "Clamp Brace 1.83m (6'0\")",
			length = (FxValue?)"6ft",
			actualLength = GetHypotenuse((FxValue)"6.0ft", (FxValue)"2m"),
			height = (FxValue?)"2m",
			weight = (FxValue?)"9.1kg",
			width = (FxValue?)"6ft",
			materialGroup = (MaterialGroup?)MaterialGroup.ClampBraces,
			systems = (SystemTypes?)value2,
			active = (bool?)false
		});
		value.Add(new MaterialData
		{
			partNo = "CCB070",
			description = "Clamp Brace 2.13m (7'0\")",
			length = (FxValue?)"7ft",
			actualLength = GetHypotenuse((FxValue)"7.0ft", (FxValue)"2m"),
			height = (FxValue?)"2m",
			weight = (FxValue?)"10.5kg",
			width = (FxValue?)"7ft",
			materialGroup = (MaterialGroup?)MaterialGroup.ClampBraces,
			systems = (SystemTypes?)value2,
			active = (bool?)false
		});
		value.Add(new MaterialData
		{
			partNo = "CCB080",
			description = "Clamp Brace 2.44m (8'0\")",
			length = (FxValue?)"8ft",
			actualLength = GetHypotenuse((FxValue)"8.0ft", (FxValue)"2m"),
			height = (FxValue?)"2m",
			weight = (FxValue?)"11.4kg",
			width = (FxValue?)"8ft",
			materialGroup = (MaterialGroup?)MaterialGroup.ClampBraces,
			systems = (SystemTypes?)value2,
			active = (bool?)false
		});
		value.Add(new MaterialData
		{
			partNo = "CCB090",
			description = "Clamp Brace 2.74m (9'0\")",
			length = (FxValue?)"9ft",
			actualLength = GetHypotenuse((FxValue)"9.0ft", (FxValue)"2m"),
			height = (FxValue?)"2m",
			weight = (FxValue?)"12.2kg",
			width = (FxValue?)"9ft",
			materialGroup = (MaterialGroup?)MaterialGroup.ClampBraces,
			systems = (SystemTypes?)value2,
			active = (bool?)false
		});
		value.Add(new MaterialData
		{
			partNo = "CCB100",
			description = "Clamp Brace 3.05m (10'0\")",
			length = (FxValue?)"10ft",
			actualLength = GetHypotenuse((FxValue)"10.0ft", (FxValue)"2m"),
			height = (FxValue?)"2m",
			weight = (FxValue?)"13.0kg",
			width = (FxValue?)"10ft",
			materialGroup = (MaterialGroup?)MaterialGroup.ClampBraces,
			systems = (SystemTypes?)value2,
			active = (bool?)false
		});
		// Steel planks deduct 1.9in: "3ft - 1.9in" gives 36in − 1.9in = 34.1in, which is 866.14mm.
		// These 9in planks set a 40mm height and no customOptions.
		value.Add(new MaterialData
		{
			partNo = "CSP30",
			description = "Steel Plank 0.91m (3'0\")",
			length = (FxValue?)"3ft",
			actualLength = (FxValue?)"3ft - 1.9in",
			weight = (FxValue?)"14.0lb",
			width = (FxValue?)"9in",
			height = (FxValue?)"40.0mm",
			materialGroup = (MaterialGroup?)MaterialGroup.SteelPlanks,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CSP36",
			description = "Steel Plank 1.07m (3'6\")",
			length = (FxValue?)"3.5ft",
			actualLength = (FxValue?)"3.5ft - 1.9in",
			weight = (FxValue?)"16.0lb",
			width = (FxValue?)"9in",
			height = (FxValue?)"40.0mm",
			materialGroup = (MaterialGroup?)MaterialGroup.SteelPlanks,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CSP40",
			description = "Steel Plank 1.22m (4'0\")",
			length = (FxValue?)"4ft",
			actualLength = (FxValue?)"4ft - 1.9in",
			weight = (FxValue?)"17.0lb",
			width = (FxValue?)"9in",
			height = (FxValue?)"40.0mm",
			materialGroup = (MaterialGroup?)MaterialGroup.SteelPlanks,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CSP50",
			description = "Steel Plank 1.52m (5'0\")",
			length = (FxValue?)"5ft",
			actualLength = (FxValue?)"5ft - 1.9in",
			weight = (FxValue?)"22.0lb",
			width = (FxValue?)"9in",
			height = (FxValue?)"40.0mm",
			materialGroup = (MaterialGroup?)MaterialGroup.SteelPlanks,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CSP60",
			description = "Steel Plank 1.83m (6'0\")",
			length = (FxValue?)"6ft",
			actualLength = (FxValue?)"6ft - 1.9in",
			weight = (FxValue?)"26.0lb",
			width = (FxValue?)"9in",
			height = (FxValue?)"40.0mm",
			materialGroup = (MaterialGroup?)MaterialGroup.SteelPlanks,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CSP70",
			description = "Steel Plank 2.13m (7'0\")",
			length = (FxValue?)"7ft",
			actualLength = (FxValue?)"7ft - 1.9in",
			weight = (FxValue?)"30.0lb",
			width = (FxValue?)"9in",
			height = (FxValue?)"40.0mm",
			materialGroup = (MaterialGroup?)MaterialGroup.SteelPlanks,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CSP80",
			description = "Steel Plank 2.44m (8'0\")",
			length = (FxValue?)"8ft",
			actualLength = (FxValue?)"8ft - 1.9in",
			weight = (FxValue?)"34.25lb",
			width = (FxValue?)"9in",
			height = (FxValue?)"40.0mm",
			materialGroup = (MaterialGroup?)MaterialGroup.SteelPlanks,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CSP90",
			description = "Steel Plank 2.74m (9'0\")",
			length = (FxValue?)"9ft",
			actualLength = (FxValue?)"9ft - 1.9in",
			weight = (FxValue?)"38.0lb",
			width = (FxValue?)"9in",
			height = (FxValue?)"40.0mm",
			materialGroup = (MaterialGroup?)MaterialGroup.SteelPlanks,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CSP100",
			description = "Steel Plank 3.2m (10'0\")",
			length = (FxValue?)"10ft",
			actualLength = (FxValue?)"10ft - 1.9in",
			weight = (FxValue?)"42.0lb",
			width = (FxValue?)"9in",
			height = (FxValue?)"40.0mm",
			materialGroup = (MaterialGroup?)MaterialGroup.SteelPlanks,
			systems = (SystemTypes?)value2
		});
		// The 12.5in wide steel planks add customOptions with a 1.5in StartOffset and Priority 2,
		// and they set no height. The narrower 9in planks above carry no customOptions at all.
		value.Add(new MaterialData
		{
			partNo = "CTSPW030",
			description = "Steel Plank 3'0\" (0.91m) 12.5\"W",
			length = (FxValue?)"3ft",
			actualLength = (FxValue?)"3ft - 1.9in",
			weight = (FxValue?)"14.85lb",
			width = (FxValue?)"12.5in",
			materialGroup = (MaterialGroup?)MaterialGroup.SteelPlanks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 2.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTSPW036",
			description = "Steel Plank 3'6\" (1.07m) 12.5\"W",
			length = (FxValue?)"3.5ft",
			actualLength = (FxValue?)"3.5ft - 1.9in",
			weight = (FxValue?)"16.81lb",
			width = (FxValue?)"12.5in",
			materialGroup = (MaterialGroup?)MaterialGroup.SteelPlanks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 2.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTSPW040",
			description = "Steel Plank 4'0\" (1.22m) 12.5\"W",
			length = (FxValue?)"4ft",
			actualLength = (FxValue?)"4ft - 1.9in",
			weight = (FxValue?)"19.0lb",
			width = (FxValue?)"12.5in",
			materialGroup = (MaterialGroup?)MaterialGroup.SteelPlanks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 2.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTSPW050",
			description = "Steel Plank 5'0\" (1.52m) 12.5\"W",
			length = (FxValue?)"5ft",
			actualLength = (FxValue?)"5ft - 1.9in",
			weight = (FxValue?)"22.5lb",
			width = (FxValue?)"12.5in",
			materialGroup = (MaterialGroup?)MaterialGroup.SteelPlanks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 2.0
				}
		});
		// A length given in inches: 62in equals 5'2" as in the description, and 62in − 1.9in =
		// 60.1in.
		value.Add(new MaterialData
		{
			partNo = "CTSPW052",
			description = "Steel Plank 5'2\" (1.57m) 12.5\"W",
			length = (FxValue?)"62in",
			actualLength = (FxValue?)"62in - 1.9in",
			weight = (FxValue?)"23.0lb",
			width = (FxValue?)"12.5in",
			materialGroup = (MaterialGroup?)MaterialGroup.SteelPlanks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 2.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTSPW060",
			description = "Steel Plank 6'0\" (1.82m) 12.5\"W",
			length = (FxValue?)"6ft",
			actualLength = (FxValue?)"6ft - 1.9in",
			weight = (FxValue?)"25.43lb",
			width = (FxValue?)"12.5in",
			materialGroup = (MaterialGroup?)MaterialGroup.SteelPlanks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 2.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTSPW070",
			description = "Steel Plank 7'0\" (2.13m) 12.5\"W",
			length = (FxValue?)"7ft",
			actualLength = (FxValue?)"7ft - 1.9in",
			weight = (FxValue?)"31.84lb",
			width = (FxValue?)"12.5in",
			materialGroup = (MaterialGroup?)MaterialGroup.SteelPlanks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 2.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTSPW080",
			description = "Steel Plank 8'0\" (2.43m) 12.5\"W",
			length = (FxValue?)"8ft",
			actualLength = (FxValue?)"8ft - 1.9in",
			weight = (FxValue?)"34.43lb",
			width = (FxValue?)"12.5in",
			materialGroup = (MaterialGroup?)MaterialGroup.SteelPlanks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 2.0
				}
		});
		// The nominal length is in millimetres here instead of feet: 2570mm, against about
		// 2590.8mm for a true 8'6".
		value.Add(new MaterialData
		{
			partNo = "CTSPW086",
			description = "Steel Plank 8'6\" (2.57m) 12.5\"W",
			length = (FxValue?)"2570mm",
			actualLength = (FxValue?)"2570 - 1.9in",
			weight = (FxValue?)"40.0lb",
			width = (FxValue?)"12.5in",
			materialGroup = (MaterialGroup?)MaterialGroup.SteelPlanks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 2.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTSPW100",
			description = "Steel Plank 10'0\" (3.05m) 12.5\"W",
			length = (FxValue?)"10ft",
			actualLength = (FxValue?)"10ft - 1.9in",
			weight = (FxValue?)"43.90lb",
			width = (FxValue?)"12.5in",
			materialGroup = (MaterialGroup?)MaterialGroup.SteelPlanks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 2.0
				}
		});
		// The 12.5in aluminium decks copy the StartOffset and Priority of the 12.5in steel planks.
		// They differ in their AluminumDecks group and in weights given in kilograms.
		value.Add(new MaterialData
		{
			partNo = "CTAAD030",
			description = "Alum Deck 3'0\" (0.91m)",
			length = (FxValue?)"3ft",
			actualLength = (FxValue?)"3ft - 1.9in",
			weight = (FxValue?)"3.75kg",
			width = (FxValue?)"12.5in",
			materialGroup = (MaterialGroup?)MaterialGroup.AluminumDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 2.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTAAD036",
			description = "Alum Deck 3'6\" (1.07m)",
			length = (FxValue?)"3.5ft",
			actualLength = (FxValue?)"3.5ft - 1.9in",
			weight = (FxValue?)"3.97kg",
			width = (FxValue?)"12.5in",
			materialGroup = (MaterialGroup?)MaterialGroup.AluminumDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 2.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTAAD040",
			description = "Alum Deck 4'0\" (1.22m)",
			length = (FxValue?)"4ft",
			actualLength = (FxValue?)"4ft - 1.9in",
			weight = (FxValue?)"4.34kg",
			width = (FxValue?)"12.5in",
			materialGroup = (MaterialGroup?)MaterialGroup.AluminumDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 2.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTAAD050",
			description = "Alum Deck 5'0\" (1.52m)",
			length = (FxValue?)"5ft",
			actualLength = (FxValue?)"5ft - 1.9in",
			weight = (FxValue?)"4.89kg",
			width = (FxValue?)"12.5in",
			materialGroup = (MaterialGroup?)MaterialGroup.AluminumDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 2.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTAAD052",
			description = "Alum Deck 5'2\" (1.57m)",
			length = (FxValue?)"62in",
			actualLength = (FxValue?)"62in - 1.9in",
			weight = (FxValue?)"4.98kg",
			width = (FxValue?)"12.5in",
			materialGroup = (MaterialGroup?)MaterialGroup.AluminumDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 2.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTAAD060",
			description = "Alum Deck 6'0\" (1.82m)",
			length = (FxValue?)"6ft",
			actualLength = (FxValue?)"6ft - 1.9in",
			weight = (FxValue?)"5.45kg",
			width = (FxValue?)"12.5in",
			materialGroup = (MaterialGroup?)MaterialGroup.AluminumDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 2.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTAAD070",
			description = "Alum Deck 7'0\" (2.13m)",
			length = (FxValue?)"7ft",
			actualLength = (FxValue?)"7ft - 1.9in",
			weight = (FxValue?)"6.01kg",
			width = (FxValue?)"12.5in",
			materialGroup = (MaterialGroup?)MaterialGroup.AluminumDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 2.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTAAD080",
			description = "Alum Deck 8'0\" (2.43m)",
			length = (FxValue?)"8ft",
			actualLength = (FxValue?)"8ft - 1.9in",
			weight = (FxValue?)"6.59kg",
			width = (FxValue?)"12.5in",
			materialGroup = (MaterialGroup?)MaterialGroup.AluminumDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 2.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTAAD100",
			description = "Alum Deck 10'0\" (3.05m)",
			length = (FxValue?)"10ft",
			actualLength = (FxValue?)"10ft - 1.9in",
			weight = (FxValue?)"7.74kg",
			width = (FxValue?)"12.5in",
			materialGroup = (MaterialGroup?)MaterialGroup.AluminumDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 2.0
				}
		});
		// The 19in aluminium decks carry Priority 1, while the 12.5in decks carry Priority 2, so
		// the two widths in one group differ only by that number and their weights.
		value.Add(new MaterialData
		{
			partNo = "CTAAWD030",
			description = "Alum Deck 3'0\" (0.91m)",
			length = (FxValue?)"3ft",
			actualLength = (FxValue?)"3ft - 1.9in",
			weight = (FxValue?)"6.9kg",
			width = (FxValue?)"19in",
			materialGroup = (MaterialGroup?)MaterialGroup.AluminumDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 1.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTAAWD036",
			description = "Alum Deck 3'6\" (1.07m)",
			length = (FxValue?)"3.5ft",
			actualLength = (FxValue?)"3.5ft - 1.9in",
			weight = (FxValue?)"7.85kg",
			width = (FxValue?)"19in",
			materialGroup = (MaterialGroup?)MaterialGroup.AluminumDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 1.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTAAWD040",
			description = "Alum Deck 4'0\" (1.22m)",
			length = (FxValue?)"4ft",
			actualLength = (FxValue?)"4ft - 1.9in",
			weight = (FxValue?)"8.39kg",
			width = (FxValue?)"19in",
			materialGroup = (MaterialGroup?)MaterialGroup.AluminumDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 1.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTAAWD050",
			description = "Alum Deck 5'0\" (1.52m)",
			length = (FxValue?)"5ft",
			actualLength = (FxValue?)"5ft - 1.9in",
			weight = (FxValue?)"9.96kg",
			width = (FxValue?)"19in",
			materialGroup = (MaterialGroup?)MaterialGroup.AluminumDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 1.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTAAWD052",
			description = "Alum Deck 5'2\" (1.57m)",
			length = (FxValue?)"62in",
			actualLength = (FxValue?)"62in - 1.9in",
			weight = (FxValue?)"10.3kg",
			width = (FxValue?)"19in",
			materialGroup = (MaterialGroup?)MaterialGroup.AluminumDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 1.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTAAWD060",
			description = "Alum Deck 6'0\" (1.82m)",
			length = (FxValue?)"6ft",
			actualLength = (FxValue?)"6ft - 1.9in",
			weight = (FxValue?)"11.92kg",
			width = (FxValue?)"19in",
			materialGroup = (MaterialGroup?)MaterialGroup.AluminumDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 1.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTAAWD070",
			description = "Alum Deck 7'0\" (2.13m)",
			length = (FxValue?)"7ft",
			actualLength = (FxValue?)"7ft - 1.9in",
			weight = (FxValue?)"13.1kg",
			width = (FxValue?)"19in",
			materialGroup = (MaterialGroup?)MaterialGroup.AluminumDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 1.0
				}
		});
		// This 8ft entry sets a width of 14.67in and a weight of 6.59kg, while its 19in siblings
		// set other values. Both figures are copied into the record as written.
		value.Add(new MaterialData
		{
			partNo = "CTAAWD080",
			description = "Alum Deck 8'0\" (2.43m)",
			length = (FxValue?)"8ft",
			actualLength = (FxValue?)"8ft - 1.9in",
			weight = (FxValue?)"6.59kg",
			width = (FxValue?)"14.67in",
			materialGroup = (MaterialGroup?)MaterialGroup.AluminumDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 1.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTAAWD100",
			description = "Alum Deck 10'0\" (3.05m)",
			length = (FxValue?)"10ft",
			actualLength = (FxValue?)"10ft - 1.9in",
			weight = (FxValue?)"17.81kg",
			width = (FxValue?)"19in",
			materialGroup = (MaterialGroup?)MaterialGroup.AluminumDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 1.0
				}
		});
		// The plywood decks use the same 1.9in deduction, the same 1.5in StartOffset and the same
		// Priority 1 as the 19in aluminium decks, in their own PlywoodDecks group.
		value.Add(new MaterialData
		{
			partNo = "CTAPWD052",
			description = "Alum-Plywood Deck 5'2\" (1.57m)",
			length = (FxValue?)"62in",
			actualLength = (FxValue?)"62in - 1.9in",
			weight = (FxValue?)"11.5kg",
			width = (FxValue?)"19in",
			materialGroup = (MaterialGroup?)MaterialGroup.PlywoodDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 1.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTAPWD070",
			description = "Alum-Plywood Deck 7'0\" (2.13m)",
			length = (FxValue?)"7ft",
			actualLength = (FxValue?)"7ft - 1.9in",
			weight = (FxValue?)"15.2kg",
			width = (FxValue?)"19in",
			materialGroup = (MaterialGroup?)MaterialGroup.PlywoodDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 1.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTAPWD080",
			description = "Alum-Plywood Deck 8'0\" (2.43m)",
			length = (FxValue?)"8ft",
			actualLength = (FxValue?)"8ft - 1.9in",
			weight = (FxValue?)"6.59kg",
			width = (FxValue?)"17.1in",
			materialGroup = (MaterialGroup?)MaterialGroup.PlywoodDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 1.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTAPWD100",
			description = "Alum-Plywood Deck 10'0\" (3.05m)",
			length = (FxValue?)"10ft",
			actualLength = (FxValue?)"10ft - 1.9in",
			weight = (FxValue?)"19.8kg",
			width = (FxValue?)"19in",
			materialGroup = (MaterialGroup?)MaterialGroup.PlywoodDecks,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "1.5in",
					Priority = 1.0
				}
		});
		// The corner filler uses TubeSize for its height rather than its width. It records a
		// sixty-degree shape both as an enum and as the text "60deg", so the two fields should be
		// kept in step. It is the only entry here that sets CornerDeckShape or Angle.
		value.Add(new MaterialData
		{
			partNo = "CTCDF",
			description = "Corner Deck Filler",
			length = (FxValue?)"36in",
			actualLength = (FxValue?)"36in",
			height = TubeSize,
			weight = (FxValue?)"10.0kg",
			width = (FxValue?)"26in",
			materialGroup = (MaterialGroup?)MaterialGroup.CornerDecks,
			systems = (SystemTypes?)value2,
			version = "6.3",
			customOptions = 
				new MaterialOptionsData
				{
					CornerDeckShape = CornerDeckShape.SixtyDegree,
					Angle = "60deg"
				}
		});
		// Toeboards deduct a fixed 92mm from an imperial length: 3ft is 914.4mm, so 914.4 − 92 =
		// 822.4mm. The width of 25.4mm equals one inch, and the height uses a third unit, "10cm".
		value.Add(new MaterialData
		{
			partNo = "GUTB30",
			description = "Universal Steel Toeboard 0.91m (3'0\")",
			length = (FxValue?)"3ft",
			actualLength = (FxValue?)"3.0ft -92mm",
			weight = (FxValue?)"3.72kg",
			width = (FxValue?)"25.4mm",
			height = (FxValue?)"10cm",
			materialGroup = (MaterialGroup?)MaterialGroup.Toeboards,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "GUTB36",
			description = "Universal Steel Toeboard 1.07m (3'6\")",
			length = (FxValue?)"3.5ft",
			actualLength = (FxValue?)"3.5ft -92mm",
			weight = (FxValue?)"4.52kg",
			width = (FxValue?)"25.4mm",
			height = (FxValue?)"10cm",
			materialGroup = (MaterialGroup?)MaterialGroup.Toeboards,
			systems = (SystemTypes?)value2
		});
		// The only toeboard written in inches: 45in is 1143mm, and 1143 − 92 = 1051mm.
		value.Add(new MaterialData
		{
			partNo = "GUTB39",
			description = "Universal Steel Toeboard 1.15m (3'9\")",
			length = (FxValue?)"45in",
			actualLength = (FxValue?)"45in - 92mm",
			weight = (FxValue?)"4.9kg",
			width = (FxValue?)"25.4mm",
			height = (FxValue?)"10cm",
			materialGroup = (MaterialGroup?)MaterialGroup.Toeboards,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "GUTB40",
			description = "Universal Steel Toeboard 1.22m (4'0\")",
			length = (FxValue?)"4ft",
			actualLength = (FxValue?)"4.0ft -92mm",
			weight = (FxValue?)"5.2kg",
			width = (FxValue?)"25.4mm",
			height = (FxValue?)"10cm",
			materialGroup = (MaterialGroup?)MaterialGroup.Toeboards,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "GUTB50",
			description = "Universal Steel Toeboard 1.52m (5'0\")",
			length = (FxValue?)"5ft",
			actualLength = (FxValue?)"5.0ft -92mm",
			weight = (FxValue?)"6.5kg",
			width = (FxValue?)"25.4mm",
			height = (FxValue?)"10cm",
			materialGroup = (MaterialGroup?)MaterialGroup.Toeboards,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "GUTB60",
			description = "Universal Steel Toeboard 1.83m (6'0\")",
			length = (FxValue?)"6ft",
			actualLength = (FxValue?)"6.0ft -92mm",
			weight = (FxValue?)"7.9kg",
			width = (FxValue?)"25.4mm",
			height = (FxValue?)"10cm",
			materialGroup = (MaterialGroup?)MaterialGroup.Toeboards,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "GUTB70",
			description = "Universal Steel Toeboard 2.13m (7'0\")",
			length = (FxValue?)"7ft",
			actualLength = (FxValue?)"7.0ft -92mm",
			weight = (FxValue?)"9.3kg",
			width = (FxValue?)"25.4mm",
			height = (FxValue?)"10cm",
			materialGroup = (MaterialGroup?)MaterialGroup.Toeboards,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "GUTB80",
			description = "Universal Steel Toeboard 2.44m (8'0\")",
			length = (FxValue?)"8ft",
			actualLength = (FxValue?)"8.0ft -92mm",
			weight = (FxValue?)"10.6kg",
			width = (FxValue?)"25.4mm",
			height = (FxValue?)"10cm",
			materialGroup = (MaterialGroup?)MaterialGroup.Toeboards,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "GUTB86",
			description = "Universal Steel Toeboard 2.59m (8'6\")",
			length = (FxValue?)"8.5ft",
			actualLength = (FxValue?)"8.5ft -92mm",
			weight = (FxValue?)"11.3kg",
			width = (FxValue?)"25.4mm",
			height = (FxValue?)"10cm",
			materialGroup = (MaterialGroup?)MaterialGroup.Toeboards,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "GUTB90",
			description = "Universal Steel Toeboard 2.741m (9'0\")",
			length = (FxValue?)"9ft",
			actualLength = (FxValue?)"9.0ft -92mm",
			weight = (FxValue?)"12kg",
			width = (FxValue?)"25.4mm",
			height = (FxValue?)"10cm",
			materialGroup = (MaterialGroup?)MaterialGroup.Toeboards,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "GUTB100",
			description = "Universal Steel Toeboard 3.05m (10'0\")",
			length = (FxValue?)"10ft",
			actualLength = (FxValue?)"10.0ft -92mm",
			weight = (FxValue?)"13.4kg",
			width = (FxValue?)"25.4mm",
			height = (FxValue?)"10cm",
			materialGroup = (MaterialGroup?)MaterialGroup.Toeboards,
			systems = (SystemTypes?)value2
		});
		// The bracket and the three wide steel ladders share the GroupTag "LaddersSteelWide", a
		// vertical ladder type and steel material. The bracket alone sits in the LadderBrackets
		// group and has a 25mm length.
		value.Add(new MaterialData
		{
			partNo = "CTSLBW",
			description = "Ladder Bracket (WIDE)",
			length = (FxValue?)"25mm",
			actualLength = (FxValue?)"25mm",
			weight = (FxValue?)"6.62lb",
			width = (FxValue?)"17in",
			materialGroup = (MaterialGroup?)MaterialGroup.LadderBrackets,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					LadderType = LadderTypes.Vertical,
					Material = ConstructMaterial.Steel,
					GroupTag = "LaddersSteelWide"
				}
		});
		// Ladders keep their nominal length as the actual length with no deduction; for example,
		// 3ft is 914.4mm.
		value.Add(new MaterialData
		{
			partNo = "CTSLW03",
			description = "Steel Ladder (WIDE) 3'",
			length = (FxValue?)"3ft",
			actualLength = (FxValue?)"3ft",
			weight = (FxValue?)"11kg",
			width = (FxValue?)"17in",
			materialGroup = (MaterialGroup?)MaterialGroup.Ladders,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					LadderType = LadderTypes.Vertical,
					Material = ConstructMaterial.Steel,
					GroupTag = "LaddersSteelWide"
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTSLW05",
			description = "Steel Ladder (WIDE) 5'",
			length = (FxValue?)"5ft",
			actualLength = (FxValue?)"5ft",
			weight = (FxValue?)"17kg",
			width = (FxValue?)"17in",
			materialGroup = (MaterialGroup?)MaterialGroup.Ladders,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					LadderType = LadderTypes.Vertical,
					Material = ConstructMaterial.Steel,
					GroupTag = "LaddersSteelWide"
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CTSLW10",
			description = "Steel Ladder (WIDE) 10'",
			length = (FxValue?)"10ft",
			actualLength = (FxValue?)"10ft",
			weight = (FxValue?)"33kg",
			width = (FxValue?)"17in",
			materialGroup = (MaterialGroup?)MaterialGroup.Ladders,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					LadderType = LadderTypes.Vertical,
					Material = ConstructMaterial.Steel,
					GroupTag = "LaddersSteelWide"
				}
		});
		// The adjustable gate stores its range as StartOffset 25in and EndOffset 32in, matching
		// the span in its description. It is the only entry here that sets EndOffset.
		value.Add(new MaterialData
		{
			partNo = "SGAU",
			description = "Swing Gate Adjustable 25\" to 32\"",
			length = (FxValue?)"25in",
			actualLength = (FxValue?)"3ft - 1.9in",
			weight = (FxValue?)"7.8kg",
			materialGroup = (MaterialGroup?)MaterialGroup.SwingGates,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StartOffset = "25in",
					EndOffset = "32in",
					Priority = 2.0
				}
		});
		// The actual length is the 957mm nominal value minus TubeSize, computed in code. Like the
		// other swing gates, it sets no width.
		value.Add(new MaterialData
		{
			partNo = "SG3U",
			description = "Universal Swing Gate 3ft",
			length = (FxValue?)"957mm",
			actualLength = 957.0 - TubeSize,
			weight = (FxValue?)"7.8kg",
			materialGroup = (MaterialGroup?)MaterialGroup.SwingGates,
			systems = (SystemTypes?)value2
		});
		value.Add(new MaterialData
		{
			partNo = "CTSG14",
			description = "Swing Gate 1.4m",
			length = (FxValue?)"1400mm",
			actualLength = 1400.0 - TubeSize,
			weight = (FxValue?)"24kg",
			materialGroup = (MaterialGroup?)MaterialGroup.SwingGates,
			systems = (SystemTypes?)value2
		});
		// Composite staircase units record ten steps, a one-sided default handrail and Priority 2.
		// Their width strings, 3.5ft here and 4ft next, match the tread sizes listed further down.
		value.Add(new MaterialData
		{
			partNo = "CSWU36",
			description = "Staircase Unit 2.44m X 1.07m (8' X 3'6\")",
			length = (FxValue?)"8ft",
			actualLength = (FxValue?)"8ft",
			weight = (FxValue?)"125.0kg",
			width = (FxValue?)"3.5ft",
			height = (FxValue?)"2m",
			materialGroup = (MaterialGroup?)MaterialGroup.StairUnits,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StairDefaultGuardrail = StairHandrailType.OneSide,
					NumSteps = 10,
					Material = ConstructMaterial.Composite,
					Priority = 2.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CSWU40",
			description = "Staircase Unit 2.44m X 1.22m (8' X 4'0\")",
			length = (FxValue?)"8ft",
			actualLength = (FxValue?)"8ft",
			weight = (FxValue?)"132.0kg",
			width = (FxValue?)"4ft",
			height = (FxValue?)"2m",
			materialGroup = (MaterialGroup?)MaterialGroup.StairUnits,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StairDefaultGuardrail = StairHandrailType.OneSide,
					NumSteps = 10,
					Material = ConstructMaterial.Composite,
					Priority = 2.0
				}
		});
		// The left and right stringers name each other through RefPartNo, which links the two
		// records by part number. Their actual length of 3153mm differs from the nominal 8ft,
		// which is 2438.4mm.
		value.Add(new MaterialData
		{
			partNo = "CSWSL",
			description = "Stair Stringer LH 2.44m (8'0\")",
			length = (FxValue?)"8ft",
			actualLength = (FxValue?)"3153mm",
			weight = (FxValue?)"30.0lb",
			width = (FxValue?)"4ft",
			height = (FxValue?)"2m",
			materialGroup = (MaterialGroup?)MaterialGroup.StairStringers,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					Position = Position.Left,
					RefPartNo = "CSWSR",
					NumSteps = 10,
					StairDefaultGuardrail = StairHandrailType.OneSide,
					Material = ConstructMaterial.Composite,
					Priority = 1.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CSWSR",
			description = "Stair Stringer RH 2.44m (8'0\")",
			length = (FxValue?)"8ft",
			actualLength = (FxValue?)"3153mm",
			weight = (FxValue?)"30.0lb",
			width = (FxValue?)"4ft",
			height = (FxValue?)"2m",
			materialGroup = (MaterialGroup?)MaterialGroup.StairStringers,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					Position = Position.Right,
					RefPartNo = "CSWSL",
					NumSteps = 10,
					StairDefaultGuardrail = StairHandrailType.OneSide,
					Material = ConstructMaterial.Composite,
					Priority = 1.0
				}
		});
		// RefPartNo here holds two part numbers joined by a comma, tying each tread to both
		// stringers. Treads take Priority 1 to 3 from widest to narrowest, and deduct 4in: 48in −
		// 4in = 44in.
		value.Add(new MaterialData
		{
			partNo = "CSWT40",
			description = "Stair Tread 1.22m (4'0\")",
			length = (FxValue?)"4ft",
			actualLength = (FxValue?)"4ft - 4in",
			weight = (FxValue?)"7.2kg",
			width = (FxValue?)"200mm",
			height = (FxValue?)"200mm",
			materialGroup = (MaterialGroup?)MaterialGroup.StairTreads,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					RefPartNo = "CSWSL,CSWSR",
					Priority = 1.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CSWT36",
			description = "Stair Tread 1.07m (3'6\")",
			length = (FxValue?)"3.5ft",
			actualLength = (FxValue?)"3.5ft - 4in",
			weight = (FxValue?)"6.3kg",
			width = (FxValue?)"200mm",
			height = (FxValue?)"200mm",
			materialGroup = (MaterialGroup?)MaterialGroup.StairTreads,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					RefPartNo = "CSWSL,CSWSR",
					Priority = 2.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CSWT30",
			description = "Stair Tread 0.91m (3'0\")",
			length = (FxValue?)"3ft",
			actualLength = (FxValue?)"3ft - 4in",
			weight = (FxValue?)"6.0kg",
			width = (FxValue?)"200mm",
			height = (FxValue?)"200mm",
			materialGroup = (MaterialGroup?)MaterialGroup.StairTreads,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					RefPartNo = "CSWSL,CSWSR",
					Priority = 3.0
				}
		});
		// This record shares its part number with the next one. Because it has no oldId, the id
		// pass gives it MatIdPrefix followed by "CMSCUS20".
		value.Add(new MaterialData
		{
			partNo = "CMSCUS20",
			description = "Staircase Unit Steel 6' (1.8m) x 2.0m",
			length = (FxValue?)"6ft",
			actualLength = (FxValue?)"6ft",
			weight = (FxValue?)"73.1kg",
			width = (FxValue?)"3ft",
			height = (FxValue?)"2m",
			materialGroup = (MaterialGroup?)MaterialGroup.StairUnits,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StairDefaultGuardrail = StairHandrailType.OneSide,
					NumSteps = 9,
					Material = ConstructMaterial.Steel,
					StairWidth = "800mm",
					Priority = 5.0
				}
		});
		// The preset oldId keeps this second CMSCUS20 record out of the id pass, because the
		// filter only picks records whose oldId is null or empty. Without it, the first record
		// would take MatIdPrefix + "CMSCUS20". This one would then find that id taken and receive
		// the prefix twice. This copy sits in ModularStairUnits with a platform landing and a 10ft
		// nominal length.
		value.Add(new MaterialData
		{
			oldId = "~~CMSCUS20",
			partNo = "CMSCUS20",
			description = "Staircase Unit Steel 6' (1.8m) x 2.0m",
			length = (FxValue?)"10ft",
			actualLength = (FxValue?)"6ft",
			weight = (FxValue?)"73.1kg",
			width = (FxValue?)"3ft",
			height = (FxValue?)"2m",
			materialGroup = (MaterialGroup?)MaterialGroup.ModularStairUnits,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StairLandingType = StairLandingType.Platform,
					StairDefaultGuardrail = StairHandrailType.OneSide,
					NumSteps = 9,
					Material = ConstructMaterial.Steel,
					StairWidth = "800mm",
					Priority = 5.0
				}
		});
		// The 1.5m modular steel unit uses a draw landing, seven steps instead of nine, a 1500mm
		// height and a two-sided draw-landing handrail. The four modular units carry priorities 5
		// to 8.
		value.Add(new MaterialData
		{
			partNo = "CMSCUS15",
			description = "Staircase Unit Steel 6' (1.8m) x 1.5m",
			length = (FxValue?)"6ft",
			actualLength = (FxValue?)"6ft",
			weight = (FxValue?)"55.0kg",
			width = (FxValue?)"3ft",
			height = (FxValue?)"1500mm",
			materialGroup = (MaterialGroup?)MaterialGroup.ModularStairUnits,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StairLandingType = StairLandingType.Draw,
					StairDefaultGuardrail = StairHandrailType.TwoSidesDrawLanding,
					NumSteps = 7,
					Material = ConstructMaterial.Steel,
					StairWidth = "800mm",
					Priority = 6.0
				}
		});
		// The aluminium 2.0m unit mirrors the modular steel copy: a platform landing, nine steps
		// and a 10ft nominal length. Its material is marked Composite.
		value.Add(new MaterialData
		{
			partNo = "CMSCUA20",
			description = "Staircase Unit Alum. 6' (1.8m) x 2.0m",
			length = (FxValue?)"10ft",
			actualLength = (FxValue?)"6ft",
			weight = (FxValue?)"30kg",
			width = (FxValue?)"3ft",
			height = (FxValue?)"2m",
			materialGroup = (MaterialGroup?)MaterialGroup.ModularStairUnits,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StairLandingType = StairLandingType.Platform,
					StairDefaultGuardrail = StairHandrailType.OneSide,
					NumSteps = 9,
					Material = ConstructMaterial.Composite,
					StairWidth = "800mm",
					Priority = 7.0
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CMSCUA15",
			description = "Staircase Unit Alum. 6' (1.8m) x 1.5m",
			length = (FxValue?)"6ft",
			actualLength = (FxValue?)"6ft",
			weight = (FxValue?)"28kg",
			width = (FxValue?)"3ft",
			height = (FxValue?)"1500mm",
			materialGroup = (MaterialGroup?)MaterialGroup.ModularStairUnits,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StairLandingType = StairLandingType.Draw,
					StairDefaultGuardrail = StairHandrailType.TwoSidesDrawLanding,
					NumSteps = 7,
					Material = ConstructMaterial.Composite,
					StairWidth = "800mm",
					Priority = 8.0
				}
		});
		// The two handrails point at both 1.5m modular units through a comma-joined RefPartNo, and
		// they are told apart by Position. They also carry different StairHandrailType values:
		// LeftNonAdjust on the left and OneSide on the right.
		value.Add(new MaterialData
		{
			partNo = "CMSCHL15",
			description = "Staircase Handrail Left 1.5m",
			length = (FxValue?)"6ft",
			actualLength = (FxValue?)"6ft",
			weight = (FxValue?)"14.2kg",
			width = (FxValue?)"3ft",
			height = (FxValue?)"1500mm",
			materialGroup = (MaterialGroup?)MaterialGroup.StairHandrails,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StairHandrailType = StairGuardrailType.LeftNonAdjust,
					Position = Position.Left,
					RefPartNo = "CMSCUA15,CMSCUS15"
				}
		});
		value.Add(new MaterialData
		{
			partNo = "CMSCHR15",
			description = "Staircase Handrail Right 1.5m",
			length = (FxValue?)"6ft",
			actualLength = (FxValue?)"6ft",
			weight = (FxValue?)"14.2kg",
			width = (FxValue?)"3ft",
			height = (FxValue?)"1500mm",
			materialGroup = (MaterialGroup?)MaterialGroup.StairHandrails,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					StairHandrailType = StairGuardrailType.OneSide,
					Position = Position.Right,
					RefPartNo = "CMSCUA15,CMSCUS15"
				}
		});
		// The landing platform references the 2.0m units. The part number CMSCUS20 belongs to two
		// records in this list, one in StairUnits and one in ModularStairUnits.
		value.Add(new MaterialData
		{
			partNo = "CMSCLP",
			description = "Staircase Landing Platform 6' (1.8m)",
			length = (FxValue?)"6ft",
			actualLength = (FxValue?)"6ft",
			weight = (FxValue?)"32.0kg",
			width = (FxValue?)"2ft",
			materialGroup = (MaterialGroup?)MaterialGroup.StairLandings,
			systems = (SystemTypes?)value2,
			customOptions = 
				new MaterialOptionsData
				{
					RefPartNo = "CMSCUA20,CMSCUS20"
				}
		});
		// The metric entries are appended before the id pass, so they share the same uniqueness
		// scan. A metric entry whose part number already appears above, with no oldId of its own,
		// would end up with a doubled prefix.
		value.AddRange(GetMetricCupTypeMaterials());
		// The query is deferred, so the oldId test runs for each element only when the loop
		// reaches it. The loop assigns oldId but never adds or removes list items, so enumerating
		// the list while it runs is allowed. Records whose oldId was set in their initializer,
		// like the second CMSCUS20, are skipped and keep their value.
		foreach (MaterialData item in from x in value
			where x.oldId.IsNullOrEmpty()
			select x)
		{
			// The candidate id starts as MatIdPrefix followed by the part number, so two records
			// with equal part numbers start from the same candidate.
			string id = MatIdPrefix + item.partNo;
			// The scan covers every record in the list: preset oldIds, ids already given earlier
			// in this loop, and records not yet reached, whose oldId is still empty. For example,
			// with two records sharing part number N, the first gets MatIdPrefix + N. The second
			// finds that taken and moves on to MatIdPrefix + MatIdPrefix + N. Each scan walks the
			// whole list, so the pass grows with the square of the entry count.
			while (value.Any((MaterialData x) => x.oldId.IsEqual(id, true, true)))
			{
				// The prefix is prepended to the current candidate rather than to the part number,
				// so each retry is one prefix longer than the last.
				id = MatIdPrefix + id;
			}
			// Setting oldId on the shared record right away makes this id visible to the scans of
			// every later record in the loop.
			item.oldId = id;
		}
		// The returned list holds the hand-written entries followed by the metric ones, each with
		// a non-empty oldId unless a preset value was itself empty.
		return value;
	}
}
