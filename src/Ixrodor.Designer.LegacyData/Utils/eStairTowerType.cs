namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Most values equal the leg count. Stacked variants use 40, 41 and 80.
    /// </summary>
    public enum eStairTowerType
    {
        Default = 0,
        Compact4Leg = 4,
        Compact4LegStacked = 40,
        FullBay4LegStacked = 41,
        FullBay6Leg = 6,
        Compact8Leg = 8,
        FullBay8LegStacked = 80,
        FullBay10Leg = 10,
        FullBay12Leg = 12,
        FullBay14Leg = 14,
        FullBay16Leg = 16
    }
}
