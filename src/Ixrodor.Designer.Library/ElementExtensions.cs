using Ixrodor.Designer.Core;

namespace Ixrodor.Designer.Library
{
    public static class ElementExtensions
    {
        /// <summary>
        /// Offset of a ledger from the node it connects to: one tube diameter
        /// </summary>
        public static double LedgerYOffset => AppSettings.Default.TubeDia.Result(0);
    }
}
