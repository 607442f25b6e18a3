namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Paper size of the output page; values as System.Drawing.Printing.PaperKind (stored as int in PageOptionsData).
    /// </summary>
    public enum PaperKind
    {
        /// <summary>
        /// These are persisted as ints, so changing a number changes what saved pages mean.
        /// </summary>
        Tabloid = 3,
        A4 = 9
    }
}
