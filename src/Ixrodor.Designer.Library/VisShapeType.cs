namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Visio shape type a building object is drawn as (kept in its custom options).
    /// </summary>
    public enum VisShapeType
    {
    }
}
