/*
 * Exposes read-only side feature settings and editable side options.
 */
namespace Ixrodor.Designer.Library
{
    public interface IHasSideOptions
    {
        SideFeatureSettings SideFeatureSettings { get; }
        SideOptions SideOptions { get; set; }
    }
}
