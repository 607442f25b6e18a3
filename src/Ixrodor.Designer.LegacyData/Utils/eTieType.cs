namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Power-of-two values, but this enum has no Flags attribute.
    /// </summary>
    public enum eTieType
    {
        None = 0,
        PushPull = 1,
        Column = 2,
        Window = 4,
        Reveal = 8,
        ButtWall = 16
    }
}
