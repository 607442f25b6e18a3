using System.Collections.Generic;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// units starts null until a list is assigned.
    /// </summary>
    public class UnitOptionsData : OptionsEntityBase
    {
        public UnitSystem? unitSystem { get; set; }
        public List<MeasureUnitData> units { get; set; }
    }

    /// <summary>
    /// Derives from EntityBase, not OptionsEntityBase like the option classes.
    /// </summary>
    public class MeasureUnitData : EntityBase
    {
        public UnitSystem? unitSystem { get; set; }
        public UnitType? unitType { get; set; }
        public string symbol { get; set; }
        public string name { get; set; }
        public string otherSymbols { get; set; }
        public string baseUnitSymbol { get; set; }
        public double? scaleFactor { get; set; }
        public string displayUnit { get; set; }
        public string displayUnitSmall { get; set; }
        public string displayUnitLarge { get; set; }
    }
}
