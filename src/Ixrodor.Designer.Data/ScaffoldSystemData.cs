namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Separate option sets are held for each kind of scaffold and for metric and US units. None is
    /// initialised, so each stays null until it is assigned.
    /// </summary>
    public class ScaffoldSystemData : DbEntityBase
    {
        public string name { get; set; }
        public string description { get; set; }
        public string manufacturer { get; set; }

        public SystemOptionsData systemOptions { get; set; }
        public SystemOptionsData stairTowerSystemOptions { get; set; }
        public SystemOptionsData wallScaffoldSystemOptions { get; set; }
        public SystemOptionsData circularScaffoldSystemOptions { get; set; }
        public SystemOptionsData boilerSystemOptions { get; set; }

        public UnitOptionsData metricUnitOptions { get; set; }
        public UnitOptionsData usUnitOptions { get; set; }
    }
}
