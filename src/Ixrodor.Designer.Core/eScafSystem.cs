namespace Ixrodor.Designer.Core
{
    /// <summary>
    /// Scaffold system of a legacy model (one system; eScafSystemID holds the flags of a material).
    /// </summary>
    public enum eScafSystem
    {
        Undefined = 0,
        /// <summary>
        /// These values equal the matching eScafSystemID bits, so a plain cast converts them.
        /// </summary>
        Ringlock = 1,
        Cuplock = 2,
        Frame = 4
    }
}
