namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Marks the custom (non-scaffold) objects of a design.
    /// </summary>
    public interface ICustomObject
    {
    }
}
