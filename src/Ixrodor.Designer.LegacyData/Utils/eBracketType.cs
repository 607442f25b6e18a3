using System;

namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Flags, but NoTipNode = 3 has the same bits as NoSpigot | Ledger, so a flag test for either
    /// also matches NoTipNode.
    /// </summary>
    [Flags]
    public enum eBracketType
    {
        None = 0,
        NoSpigot = 1,      //NoSpigot is an untied standard
        Ledger = 2,
        NoTipNode = 3,
        TieBar = 4
    }
}
