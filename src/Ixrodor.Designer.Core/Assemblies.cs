namespace Ixrodor.Designer.Core
{
    /// <summary>
    /// Named by the alias Asm in the library; nothing of it is used.
    /// </summary>
    public static class Assemblies
    {
    }
}
