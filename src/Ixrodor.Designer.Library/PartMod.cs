/*
 * Holds one part mod as a model over PartModData: material id, part number, description and
 * quantity. MapFromEntity and MapToEntity copy these four values field by field between the model
 * and its record. The two CreateFrom factories are the public way to build an instance from a
 * record or from another part mod. Both return null for null input.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.LegacyData;
using Ixrodor.Exchange.Library;
using LiteDB;
using System;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Part Mods are the part specific type of mods that we have in the system.
    /// </summary>
    public class PartMod : EntityModel<PartModData>
    {
        public PartMod()
        {
            
        }

        protected PartMod(PartModData entity) : base(entity)
        {
        }

        protected PartMod(EntityModel<PartModData> other) : base(other)
        {
        }

        public static PartMod CreateFrom(PartModData entity)
        {
            return entity != null ? new PartMod(entity) : null;
        }

        /// <summary>
        /// Builds the copy through the protected base(other) constructor; a null source gives null.
        /// </summary>
        public static PartMod CreateFrom(PartMod other)
        {
            return other != null ? new PartMod(other) : null;
        }

        #region Proprties

        public ObjectId MaterialId
        {
            get => GetValue<ObjectId>();
            set => SetValue(value);
        }

        public string PartNumber
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string Description
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public double? Quantity
        {
            get => GetValue<double?>();
            set => SetValue(value);
        }

        #endregion

        #region Overrides of EntityModel<PartModData>

        public override void MapFromEntity(PartModData entity)
        {
            // The four values are set before base.MapFromEntity runs.
            MaterialId = entity.materialId;
            PartNumber = entity.partNo;
            Description = entity.description;
            Quantity = entity.quantity;

            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            // The base mapping runs first, and then the four values are written onto Entity.
            base.MapToEntity();

            Entity.materialId = MaterialId;
            Entity.partNo = PartNumber;
            Entity.description = Description;
            Entity.quantity = Quantity;
        }

        #endregion

        #region Overrides of Object

        /// <inheritdoc />
        public override string ToString()
        {
            // String concatenation treats a null part number or description as empty; for example,
            // part number A1 with description Bolt gives "Part Mod: A1|Bolt".
            return "Part Mod: " + this.PartNumber + "|" + this.Description ;
        }

        #endregion
    }
}
