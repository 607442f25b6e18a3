using LiteDB;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Clone returns object, so callers cast the result to the concrete type.
    /// </summary>
    public interface IEntityBase
    {
        object Clone();
        BsonValue ToBson();
        string ToLiteJson();
        string ToJson();
        byte[] ToBinary();
    }

    public interface IDbEntityBase : IEntityBase
    {
        ObjectId id { get; set; }
        ObjectId parentId { get; set; }
    }

    public interface IOptionsEntityBase : IEntityBase { }

    // Markers of what an entity holds
    public interface ITransformable { }
    public interface IDrawable { }
    public interface IDesignObject { }
    public interface IWorkItem { }
    public interface IUsedInMetrics { }
    public interface IHasPartModes { }
    public interface IHasModelOptions { }
    public interface IHasSystemOptions { }
    public interface IHasSideOptionsData { }
    public interface IHasLadderOptions { }
    public interface IHasLoadOptions { }
    public interface IHasDeckAccessOptions { }
    public interface IHasDeckingOptions { }
    public interface IHasMidTransomOptions { }
    public interface IHasPlatform { }
    public interface IHasNodeSpacing { }
    public interface IHorizontal { }
    public interface IModelItem { }
    /// <summary>
    /// These two carry id and parentId through IDbEntityBase; the markers above declare no members.
    /// </summary>
    public interface IScaffoldItem : IDbEntityBase { }
    public interface IBayElementEntity : IDbEntityBase { }
}
