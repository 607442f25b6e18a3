namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Material option values looked up by name (Material.HasOptionValue(Enum)).
    /// </summary>
    public enum Option
    {
        /// <summary>
        /// Renaming this member changes the name that lookups match against.
        /// </summary>
        LUDMeters
    }
}
