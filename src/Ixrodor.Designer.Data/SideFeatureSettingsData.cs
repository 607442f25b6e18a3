namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Unlike the other option classes these are not declared nullable, so an unset side holds the
    /// type's default value.
    /// </summary>
    public class SideFeatureSettingsData : OptionsEntityBase
    {
        public FeatureSides ledgerSides { get; set; }
        public FeatureSides guardrailSides { get; set; }
        public FeatureSides toeBoardSides { get; set; }
        public FeatureSides nettingSides { get; set; }
        public FeatureSides verticalBraceSides { get; set; }
        public FeatureSides stairHandrailSides { get; set; }
        public FeatureSides loadingSides { get; set; }
        public FeatureSides workingSides { get; set; }
        public FeatureSides bracketSides { get; set; }
        public FeatureSides tieSides { get; set; }
    }
}
