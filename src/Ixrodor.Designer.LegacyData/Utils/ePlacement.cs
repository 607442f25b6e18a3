namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Grid names share values with the Left/Right In/Out names.
    /// </summary>
    public enum ePlacement
    {
        Left_In = 0,
        Right_In = 1,
        Left_Out = 2,
        Right_Out = 3,
        InGrid = Left_In,
        InGridMirror = Right_In,
        OutGrid = Left_Out,
        OutGridMirror = Right_Out
    }
}
