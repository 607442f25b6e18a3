namespace Ixrodor.Designer.LegacyData
{
    /// <summary>An entity whose options hold side settings (the owner of a SideSettings/PanelOptions).</summary>
    public interface IEntityWithSideOptions : IEntityWithOptions
    {
    }

    /// <summary>
    /// Narrows the options type to a CommonScaffOptions subtype T.
    /// </summary>
    public interface IEntityWithSideOptions<T> : IEntityWithSideOptions, IEntityWithOptions<T>
        where T : CommonScaffOptions
    {
    }
}
