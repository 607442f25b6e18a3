namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Values are stored numbers. 3 and 4 are unused, so the values are not a contiguous range.
    /// </summary>
    public enum eLadderMaterial
    {
        Alum = 0,
        Steel = 1,
        Timber = 2,
        SingleAlum = 5,
        SingleSteel = 6,
        BuiltInDeck = 7,
        HookOn = 8
    }
}
