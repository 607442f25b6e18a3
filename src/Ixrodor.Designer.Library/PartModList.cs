/*
 * Keeps the modifier list of a part keyed by part number, and the methods here append a part
 * number only when it is not already present. AddItem, AddItems and AddPartMod fold a repeated
 * part number into the existing quantity, while SetItem and SetPartMods overwrite it. The CSV
 * helpers convert between the list and a separator-delimited string that holds one part number per
 * unit of quantity.
 */
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Defines a set of part modifiers (i.e. overrides) assigned within a Part
    /// </summary>
    public class PartModList : EntityModelList<PartMod, PartModData>
    {
        /// <summary>
        /// Returns the first modifier whose part number matches by IsEqual, or null when none does.
        /// </summary>
        public PartMod this[string partNo] => this.Items.FirstOrDefault(x => x.PartNumber.IsEqual(partNo));

        /// <summary>
        /// A duplicate part number is merged into the existing entry: with A at quantity 2, adding
        /// A with quantity 3 leaves a single A at 5. The existing material is kept, and it is
        /// filled from the new item only when it had none.
        /// </summary>
        public override void AddItem(PartMod item)
        {
            // Entries without a part number are dropped silently rather than added.
            if (item.PartNumber.IsNullOrWhiteSpace())
                return;

            if (!item.Quantity.HasValue)
                item.Quantity = 1;
            
            if (!Items.IsNullOrEmpty() && Items.Any(x => x.PartNumber.IsEqual(item.PartNumber)))
            {
                var part = this[item.PartNumber];
                part.Quantity += (item.Quantity ?? 1);

                if (item.MaterialId != null && part.MaterialId == null)
                    part.MaterialId = item.MaterialId;
            }
            else
            {
                base.AddItem(item);    
            }
        }

        /// <summary>
        /// Each item goes through the merging AddItem, so a batch with repeated part numbers
        /// collapses to one entry per part.
        /// </summary>
        public override void AddItems(IEnumerable<PartMod> items)
        {
            foreach (var item in items)
            {
                this.AddItem(item);
            }
        }

        /// <summary>
        /// Sets an absolute quantity and creates the entry if it is absent. On an existing entry
        /// only the quantity changes, and materialId is ignored.
        /// </summary>
        public void SetItem(string partNumber, double quantity = 1, LiteDB.ObjectId materialId = null)
        {
            var item = this.Items.FirstOrDefault(x => x.PartNumber.IsEqual(partNumber));
            if (item == null)
            {
                item = new PartMod { PartNumber = partNumber, MaterialId = materialId};
                base.AddItem(item);
            }

            item.Quantity = quantity;
        }

        /// <summary>
        /// Unlike SetItem, this adds to any existing quantity because it goes through AddItem.
        /// </summary>
        public void AddPartMod(string partNumber, double quantity = 1, LiteDB.ObjectId materialId = null)
        {
            this.AddItem(new PartMod
            {
                PartNumber = partNumber,
                Quantity = quantity,
                MaterialId = materialId
            });
        }

        /// <summary>
        /// Makes the list match the parsed input. Entries whose part numbers are absent from the
        /// input are removed, and matching entries take the parsed count as their quantity,
        /// replacing the old value rather than adding to it. New part numbers are appended. For
        /// "A;B;A" with existing A=5 and C=1, the result is A=2 and B=1.
        /// </summary>
        public void SetPartMods(string input, char separator = ';')
        {

            var newPartMods = GetPartModsFromCSV(input, separator);

            var oldPartMods = this.Items.Where((x => !newPartMods.Any(y => y.PartNumber.IsEqual((x.PartNumber)))));

            this.RemoveItems(oldPartMods);

            foreach (var item in newPartMods)
            {
                if (!Items.IsNullOrEmpty() && Items.Any(x => x.PartNumber.IsEqual(item.PartNumber)))
                {
                    var part = this[item.PartNumber];
                    part.Quantity = item.Quantity ?? 1;
                    // The material is only filled in when the existing entry has none; it is never
                    // replaced.
                    if (item.MaterialId != null && part.MaterialId == null)
                        part.MaterialId = item.MaterialId;
                }
                else
                {
                    base.AddItem(item);
                }
            }
        }


        /// <summary>
        /// Splits on the separator, drops blank pieces, trims the rest and counts repeats, so "A; B
        /// ;A" yields A=2 and B=1. The grouping uses exact, case-sensitive string equality.
        /// </summary>
        public static IEnumerable<PartMod> GetPartModsFromCSV(string input, char separator = ';')
        {
            var newPartMods = new List<PartMod>();
            var values = input?.Split(separator).Where(x => !x.IsNullOrWhiteSpace()).Select(x => x.Trim());
            if (!values.IsNullOrEmpty())
            {
                var groups = values.GroupBy(x => x);
                foreach (var group in groups)
                {
                    newPartMods.Add(new PartMod { PartNumber = group.Key, Quantity = group.Count() });
                }
            }

            return newPartMods;
        }

        /// <summary>
        /// Produces a readable summary such as "A=2;B=1" in list order. An empty list gives an
        /// empty string.
        /// </summary>
        public string DisplayText(string separator = ";")
        {
            if (this.Items.IsNullOrEmpty())
                return string.Empty;

            var texts = new List<string>();
            foreach (var item in this.Items)
            {
                texts.Add($"{item.PartNumber}={item.Quantity}");
            }

            return string.Join(separator, texts);
        }

        /// <summary>
        /// Reverses GetPartModsFromCSV by repeating each part number once per unit of quantity, so
        /// A=2 and B=1 give "A;A;B". A fractional quantity rounds up, so 1.5 emits two entries, and
        /// a null quantity emits none.
        /// </summary>
        public string ToCSV(string separator = ";")
        {
            if (this.Items.IsNullOrEmpty())
                return string.Empty;

            var texts = new List<string>();
            foreach (var item in this.Items)
            {
                for (var i = 0; i < item.Quantity; i++)
                {
                    texts.Add(item.PartNumber);
                }
            }

            return string.Join(separator, texts);
        }
    }
}
