/*
 * Declares contracts for entities that save their options; the generic form adds typed options
 * deriving from BaseOptions and an overload that takes them.
 */
namespace Ixrodor.Designer.LegacyData
{
    public interface IEntityWithOptions
    {
        void SaveOptions();
    }
    public interface IEntityWithOptions<T> : IEntityWithOptions
        where T : BaseOptions
    {
        T Options { get; set; }

        void SaveOptions(T options);
    }
}
