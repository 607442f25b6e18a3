/*
 * Models an amount of one material, backed by a MaterialQuantityData record that points at its
 * Material by ObjectId. Mapping from the record loads the referenced Material with a database
 * fetch whenever MaterialId is set. Assigning Material also copies its Id into MaterialId, so the
 * two stay in step. Save stores a material that is not yet in the database first, so the quantity
 * can be saved with that material's new id.
 */
using Ixrodor.Exchange.Library.Base;
using Ixrodor.Exchange.Core;
using System;
using System.Linq.Expressions;
using Ixrodor.Exchange.Data.Entities;
using LiteDB;

namespace Ixrodor.Exchange.Library
{
    public class MaterialQuantity :
        DbEntityModel<MaterialQuantity, MaterialQuantityData>
    {
        public MaterialQuantity() : base() { }

        protected MaterialQuantity(MaterialQuantityData entity) : base(entity) { }

        protected MaterialQuantity(MaterialQuantity other) : base(other) { }

        public static MaterialQuantity CreateFrom(MaterialQuantityData entity)
        {
            if (entity != null)
                return new MaterialQuantity(entity);
            else return default(MaterialQuantity);
        }

        public static MaterialQuantity CreateFrom(MaterialQuantity other)
        {
            if (other != null)
                return new MaterialQuantity(other);
            else return default(MaterialQuantity);
        }

        /// <summary>
        /// When FetchEntity yields null, CreateFrom turns that into a null result, not an empty
        /// model.
        /// </summary>
        public static new MaterialQuantity Fetch(Expression<Func<MaterialQuantityData, bool>> criteria) =>
            CreateFrom(FetchEntity(criteria));

        /// <summary>
        /// Matches on the record's id field through the predicate overload.
        /// </summary>
        public static new MaterialQuantity Fetch(ObjectId id) =>
            Fetch(x => x.id == id);

        public ObjectId MaterialId
        {
            get => GetValue<ObjectId>(nameof(MaterialId)); set => SetValue(value, nameof(MaterialId));
        }

        public double? Quantity
        {
            get => GetValue<double?>(nameof(Quantity)); set => SetValue(value, nameof(Quantity));
        }

        public string Unit
        {
            get => GetValue<string>(nameof(Unit)); set => SetValue(value, nameof(Unit));
        }

        public string Comment
        {
            get => GetValue<string>(nameof(Comment)); set => SetValue(value, nameof(Comment));
        }

        public string GroupTag
        {
            get => GetValue<string>(nameof(GroupTag)); set => SetValue(value, nameof(GroupTag));
        }

        public string WorkPhase
        {
            get => GetValue<string>(nameof(WorkPhase)); set => SetValue(value, nameof(WorkPhase));
        }


        public Material Material
        {
            get => GetValue<Material>();
            // The callback updates MaterialId, so MapToEntity writes the id of whichever material
            // was last assigned.
            set => SetValue(value, () => { MaterialId = value.Id; });
        }

        /// <summary>
        /// Any missing part counts as zero. For example, Quantity 3 and Material.Weight 2.5 give
        /// 7.5, while a null Quantity or a null Material gives 0.
        /// </summary>
        public double TotalWeight => (Quantity ?? 0) * (Material?.Weight ?? 0);

        public override void MapFromEntity(MaterialQuantityData entity)
        {
            Id = entity.id;
            MaterialId = entity.materialId;
            Quantity = entity.quantity;
            Unit = entity.unit;
            GroupTag = entity.groupTag;
            Comment = entity.comment;
            WorkPhase = entity.workPhase;
            // This costs one Material query for each quantity mapped with a non-null MaterialId.
            if (MaterialId != null)
                SetProperty(
                    () => Material,
                    Ixrodor.Exchange.Library.Material.Fetch(MaterialId)
                );
            Unit = entity.unit;
            GroupTag = entity.groupTag;
            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            if (Entity == null)
                Entity = new MaterialQuantityData();
            // The base runs first, and then this type's fields are written onto the same record.
            base.MapToEntity();
            Entity.materialId = MaterialId;
            Entity.quantity = Quantity;
            Entity.unit = Unit;
            Entity.comment = Comment;
            Entity.groupTag = GroupTag;
            Entity.workPhase = WorkPhase;
        }

        public override void Save()
        {
            // the material first: a new one gets its id only when saved
            if (Material != null && Ixrodor.Exchange.Library.Material.Fetch(x => x.id == MaterialId) == null)
            {
                Material.Save();
                // The id is refreshed before base.Save so the quantity is stored with the
                // material's newly assigned id.
                MaterialId = Material.Id;
            }
            base.Save();
        }
        public override string ToString()
        {
            // Shows the material's display text when a material is set, otherwise falls back to
            // the base text.
            return Material?.DisplayText ?? base.ToString();
        }

    }
}
