using System;
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// A stairway of the material catalogue with the parts that go with it: stringers, treads, handrails and landing deck.
    /// Parts go with a stairway when their 'RefPartNo' option names its part number.
    /// </summary>
    public class StairMaterialSet
    {
        /// <summary>
        /// Stairway is the only member that every set returned by GetStairMaterials has set; the
        /// other parts stay null when no matching material is found.
        /// </summary>
        public Material Stairway { get; set; }
        public Material LeftStringer { get; set; }
        public Material RightStringer { get; set; }
        public Material StairTread { get; set; }
        public Material InnerHandrail { get; set; }
        public Material OuterHandrail { get; set; }
        public Material ChildSafeGuardrail { get; set; }
        public Material ExtendedTopHandrail { get; set; }
        public Material TopHandrail { get; set; }
        public Material LandingDeck { get; set; }
        public Material LandingDeckHandrail { get; set; }

        /// <summary>
        /// All materials of the set by material group
        /// </summary>
        public Dictionary<MaterialGroup, List<Material>> Items =>
            new[] { Stairway, LeftStringer, RightStringer, StairTread, InnerHandrail, OuterHandrail, ChildSafeGuardrail, ExtendedTopHandrail, TopHandrail, LandingDeck, LandingDeckHandrail }
                .Where(x => x != null).Distinct().GroupBy(x => x.MaterialGroup ?? default).ToDictionary(x => x.Key, x => x.ToList());

        public string ID => Stairway?.Id?.ToString();
        public string Description => Stairway?.Description;
        /// <summary>
        /// Defaults to 1 when there is no stairway or it carries no step count.
        /// </summary>
        public int NumSteps => Stairway?.CustomOptions?.NumSteps ?? 1;

        public FxValue? StairLength => Stairway?.Length;
        public FxValue? StairHeight => Stairway?.Height;
        /// <summary>
        /// The stairway's own StairWidth option wins over the material Width, so StairWidth and
        /// StairBayWidth can differ.
        /// </summary>
        public FxValue? StairWidth => FxValue.CreateDistance(Stairway?.CustomOptions?.StairWidth) ?? Stairway?.Width;
        public FxValue? StairBayWidth => Stairway?.Width;

        /// <summary>
        /// The stairway is one part with its treads, stringers and handrails
        /// </summary>
        public bool IsStairUnit => Stairway?.MaterialGroup != MaterialGroup.StairStringers;
        public bool IsCompactStair => Stairway?.MaterialGroup == MaterialGroup.CompactStairs;
        public StairSupportType StairSupportType => Stairway?.CustomOptions?.StairSupportType ?? StairSupportType.None;

        private StairLandingType? LandingType => Stairway?.CustomOptions?.StairLandingType;
        /// <summary>
        /// These landing types put a rest deck on both sides. Any other or missing landing type
        /// gives None.
        /// </summary>
        public LayoutPosition BuiltinRestDeckSides => LandingType == StairLandingType.BuiltinDeck || LandingType == StairLandingType.BuiltIn || LandingType == StairLandingType.PlatformStair ? LayoutPosition.Both : LayoutPosition.None;
        public LayoutPosition InBayRestDeckSides => LandingType == StairLandingType.InBayLandingDeck || LandingType == StairLandingType.InBay ? LayoutPosition.Both : LayoutPosition.None;
        public bool HasStartRestDeck => (BuiltinRestDeckSides | InBayRestDeckSides).HasFlag(LayoutPosition.Start);
        public bool HasEndRestDeck => (BuiltinRestDeckSides | InBayRestDeckSides).HasFlag(LayoutPosition.End);
        /// <summary>
        /// Start and end rest decks share the one LandingDeck width, and it is 0 when there is no
        /// landing deck.
        /// </summary>
        public double StartRestDeckSize => LandingDeck?.Width.Result(0) ?? 0;
        public double EndRestDeckSize => LandingDeck?.Width.Result(0) ?? 0;

        public override string ToString() => Description;

        /// <summary>
        /// The stair sets of the active system's materials
        /// </summary>
        public static List<StairMaterialSet> GetStairMaterials()
        {
            // Handrails, treads and landing decks are listed once here and searched again for
            // every stairway in the loop.
            MaterialList lookup = DbContextManager.Default.MaterialLookup;
            List<Material> handrails = lookup[MaterialGroup.StairHandrails].ToList();
            List<Material> treads = lookup[MaterialGroup.StairTreads].ToList();
            List<Material> landings = lookup[MaterialGroup.StairLandingDecks].ToList();

            var sets = new List<StairMaterialSet>();
            // Each compact stair, stairway unit and stringer becomes one set, in the order the
            // lookup returns them.
            foreach (Material stairway in lookup.GetMaterials(MaterialGroup.CompactStairs, MaterialGroup.StairwayUnits, MaterialGroup.StairStringers))
            {
                // RefPartNo may list several part numbers separated by commas, so one material can
                // belong to several stairways.
                bool Refers(Material x) => (x.CustomOptions?.RefPartNo ?? "").Split(',').Any(p => p.IsEqual(stairway.PartNumber, true, true));
                // Takes the first referring handrail whose type flags include the wanted type, so
                // the catalogue order decides between equal candidates.
                Material Rail(StairGuardrailType type) => handrails.Where(Refers).FirstOrDefault(x => (x.CustomOptions.StairHandrailType ?? StairGuardrailType.None).HasFlag(type));

                var set = new StairMaterialSet { Stairway = stairway };
                // Only stringer stairways get stringers and a tread. The stringer material stands
                // for both sides.
                if (stairway.MaterialGroup == MaterialGroup.StairStringers)
                {
                    set.LeftStringer = set.RightStringer = stairway;
                    set.StairTread = treads.FirstOrDefault(Refers);
                }
                // Each slot tries its handrail types left to right and keeps the first one found.
                set.InnerHandrail = Rail(StairGuardrailType.IntermediateRail) ?? Rail(StairGuardrailType.Internal) ?? Rail(StairGuardrailType.AluminumTube1) ?? Rail(StairGuardrailType.OneSide);
                set.OuterHandrail = Rail(StairGuardrailType.DefaultStair) ?? Rail(StairGuardrailType.LadderEndHand) ?? Rail(StairGuardrailType.External) ?? Rail(StairGuardrailType.Aluminum3board) ?? Rail(StairGuardrailType.LeftNonAdjust);
                set.ChildSafeGuardrail = Rail(StairGuardrailType.ChildSafe);
                set.ExtendedTopHandrail = Rail(StairGuardrailType.ExtendedTopHandrail) ?? Rail(StairGuardrailType.AluminumTube2);
                set.TopHandrail = Rail(StairGuardrailType.TopRail);
                set.LandingDeckHandrail = Rail(StairGuardrailType.LandingRailPlatformBased) ?? Rail(StairGuardrailType.LandingDeck);
                set.LandingDeck = landings.FirstOrDefault(Refers);
                sets.Add(set);
            }
            return sets;
        }
    }
}
