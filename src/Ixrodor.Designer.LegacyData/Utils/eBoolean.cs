namespace Ixrodor.Designer.LegacyData.Utils
{
    //Use in place fo TriState enum!! True/Yes/On = 1, Faalse/No/Off=0

    public enum eBoolean
    {
        /// <summary>
        /// Yes shares 1 with True and No shares 0 with False, so formatting a value cannot tell
        /// which name was used.
        /// </summary>
        False = 0,
        True = 1,
        Yes = 1,
        No = 0
    }
}
