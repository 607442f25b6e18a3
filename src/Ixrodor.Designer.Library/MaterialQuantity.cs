using System;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;
using LiteDB;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// MaterialQuantity - is as the name implies, a quantity of a specific material.  There are different kinds of things
    /// that can influence how both the material and the material quantity should be used.  Additionally, in CJish world we have
    /// special attributes such as WorkPhase.
    /// 
        /// </summary>
    /// <remarks>
    ///    A simple material quantity would be created that points to an existing material with no mods, and would just become an existing quantity under the material group from which the material was a part of.
    ///    A more complex material quantity might involve additional MaterialInfo to connect it to a parent assembly, but the part would be created "dynamically" and since this product line doesn't have much
    ///    of a part reorder process, it would be added as a new material but that new material may not carry forward into another model.  It might however be added to a list of "priced materials" perhaps
    ///    a committed order, might have been an estimate, etc.
    /// 
    ///    Using the MaterialQuantity, in this way helps us distinguish between getting prices or the "designed model" from an immediate update (CJ) or from a quote process as the material might could
    ///    be removed later, used in another model, even on another drawing (recall that the CKD/SDM can pull from different drawings at the moment we create models with it)
    /// 
        /// <br/>
    /// CJ: entity XML created by the legacy connector adhering to LegacyMaterial and LegacyMaterial_700 element and attributes
    /// <br/>
        /// Normal CRUD is in the Data.MaterialData object.
        /// </remarks>
    public class MaterialQuantity : DbEntityModel<MaterialQuantity, MaterialQuantityData>
    {
        #region Constructors

        public MaterialQuantity()
        {
            
        }

        protected MaterialQuantity(MaterialQuantityData entity) : base(entity)
        {
            
        }

        protected MaterialQuantity(MaterialQuantity other) : base(other)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// This is a plain auto-property, not read or written through GetValue/SetValue like the
        /// other properties here.
        /// </summary>
        public ObjectId AssemblyId { get; set; }

        public ObjectId MaterialId
        {
            get => GetValue<ObjectId>();
            set => SetValue(value);
        }

        public Material Material
        {
            get => GetValue<Material>();
            set => SetValue(value, () =>
            {
                // The comparison stops an assignment of the same material from setting MaterialId
                // again. A null material clears MaterialId.
                if (MaterialId != value?.Id)
                {
                    MaterialId = value?.Id;
                }
            });
        }

        public double? Quantity
        {
            get => GetValue<double?>();
            set => SetValue(value);
        }

        public double? QuantityMod
        {
            get => GetValue<double?>();
            set => SetValue(value);
        }

        public String Description
        {
            // When no description of its own is set, this falls back to the material, then to
            // MaterialInfo. MapToEntity reads this getter, so the fallback text is what gets
            // saved.
            get => GetValue<String>() ??
                   Material?.Description ??
                   MaterialInfo?.Description;
            set => SetValue(value);
        }

        public String UnitSymbol
        {
            get => GetValue<String>();
            set => SetValue(value);
        }

        public MaterialInfo MaterialInfo
        {
            get => GetValue<MaterialInfo>();
            set => SetValue(value);
        }

        // CJ
        public String WorkPhase
        {
            get => GetValue<String>();
            set => SetValue(value);
        }

        // CJ
        public bool? UserAdded
        {
            get => GetValue<bool?>();
            set => SetValue(value);
        }

        // CJ
        public bool? PartMod
        {
            get => GetValue<bool?>();
            set => SetValue(value);
        }

        public MaterialGroup? MaterialGroup => Material?.MaterialGroup ?? MaterialInfo?.MaterialGroup;

        /// <summary>
        /// Missing values count as zero. Example: Quantity 4 and QuantityMod -1 give 3; both null
        /// give 0.
        /// </summary>
        public double TotalQuantity => (Quantity ?? 0) + (QuantityMod ?? 0);

        public string PartNumber => Material?.PartNumber ?? MaterialInfo?.PartNo;

        public FxValue? Weight => Material?.Weight ?? MaterialInfo?.Weight;
        /// <summary>
        /// A missing weight becomes the default FxValue before it is multiplied by TotalQuantity.
        /// </summary>
        public FxValue TotalWeight => Weight.GetValueOrDefault() * TotalQuantity;
        public double DisplayTotalWeight => TotalWeight.DisplayResult();

        #endregion

        #region Mapping

        public override void MapFromEntity(MaterialQuantityData entity)
        {
            this.Id = entity.id;
            this.MaterialId = entity.materialId;
            this.AssemblyId = entity.assemblyId;
            this.Quantity = entity.quantity;
            this.QuantityMod = entity.quantityMod;
            this.Description = entity.description;
            this.UnitSymbol = entity.unit;
            this.WorkPhase = entity.workPhase;
            this.UserAdded = entity.userAdded;
            this.PartMod = entity.partMod;
            this.MaterialInfo = entity.materialInfo;

            // The material is fetched by id each time the entity is mapped. A null MaterialId
            // leaves Material as it was.
            if (MaterialId != null)
            {
                SetProperty(() => Material, Material.Fetch(MaterialId));
            }

            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {

            // The entity is created on demand so that base.MapToEntity and the assignments below
            // always have a target.
            if (Entity == null)
            {
                Entity = new MaterialQuantityData();
            }

            base.MapToEntity();

            Entity.id = this.Id;
            Entity.materialId = this.MaterialId;
            Entity.assemblyId = this.AssemblyId;
            Entity.description = Description;
            Entity.quantity = Quantity;
            Entity.quantityMod = QuantityMod;
            Entity.unit = UnitSymbol;
            Entity.materialInfo = MaterialInfo;
            Entity.workPhase = WorkPhase;
            Entity.userAdded = UserAdded;
            Entity.partMod = PartMod;
        }

        #endregion

        #region Overrides of Object

        public override string ToString()
        {
            // A null material shows as an empty name before the dash.
            return $"{Material?.DisplayText} - {TotalQuantity}";
        }

        #endregion
    }
}
