namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Values step by ten, with related measures at 80 to 83 and 140 to 142.
    /// </summary>
    public enum eScafUnitType
    {
        None = 0,
        TotalPieces = 10,
        TotalWeight = 20,
        TotalVolume = 30,
        TotalLegLength = 40,
        TotalDeckingArea = 50,
        WorkingSurfaceArea = 60,
        ExternalSurfaceArea = 70,
        MaxElevation = 80,
        MaxBayHeight = 81,
        MinElevation = 82,
        ScaffoldHeight = 83,
        MaxLegLength = 90,
        TotalVerticalLadderLength = 100,
        TotalStairTowerHeight = 110,
        TotalBayLength = 120,
        TotalLevelLength = 130,
        TotalDeckLength = 140,
        TotalToeBoardLength = 141,
        TotalPlankLength = 142,
        TotalNettingArea = 150,
        TotalBays = 160,
        TotalLevels = 170,
        TotalPlankedLevels = 180
    }
}
