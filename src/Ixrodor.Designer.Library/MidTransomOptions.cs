/*
 * Wraps a MidTransomOptionsData entity as an options model with four nullable settings: transom
 * type, layout, spacing and start offset. Each property reads and writes its value through the
 * base class's GetValue and SetValue. MapFromEntity copies the entity's fields into those
 * properties, and MapToEntity writes them back. Outside code builds an instance from an entity or
 * from another instance through the CreateFrom factories, because the matching constructors are
 * protected.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// 
    /// </summary>
    public class MidTransomOptions: OptionsEntityModelBase<MidTransomOptionsData>
    {

        /// <summary>
        /// 
        /// </summary>
        public MidTransomOptions() : 
            base()
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="entity"></param>
        protected MidTransomOptions(MidTransomOptionsData entity) : 
            base(entity) 
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="other"></param>
        protected MidTransomOptions(MidTransomOptions other) : base(other)
        {
        }

        /// <summary>
        /// Return "settings" from the MidTransomOptionsData entity
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static new MidTransomOptions CreateFrom (MidTransomOptionsData entity)
        {
            // A null entity gives null rather than an empty options object, so callers must check
            // the result.
            if (entity != null) 
                return new MidTransomOptions(entity);
            return null;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public static new MidTransomOptions CreateFrom(MidTransomOptions other)
        {
            // This overload keeps the same null-in, null-out rule. Otherwise the protected copy
            // constructor builds the new instance from other through the base copy constructor.
            if (other != null)
                return new MidTransomOptions(other);
            return null;
        }

        /// <summary>
        /// 
        /// </summary>
        public new MidTransomOptions ParentOptions { get => base.ParentOptions as MidTransomOptions; set => base.ParentOptions = value; }







        /// <summary>
        /// 
        /// </summary>
        public MidTransomTypes? TransomType {
            get => this.GetValue<MidTransomTypes?>(true);
            set => SetValue(value);
        }



        /// <summary>
        /// 
        /// </summary>
        public TransformLayout? Layout {
            get => this.GetValue<TransformLayout?>(true);
            set => SetValue(value);
        }


        /// <summary>
        /// 
        /// </summary>
        public FxValue? Spacing {
            get => this.GetValue<FxValue?>(true);
            set => SetValue(value);
        }


        /// <summary>
        /// 
        /// </summary>
        public FxValue? StartOffset {
            get => this.GetValue<FxValue?>(true);
            set => SetValue(value);
        }



        /// <summary>
        /// 
        /// </summary>
        /// <param name="entity"></param>
        public override void MapFromEntity(MidTransomOptionsData entity)
        {
            // The entity's values are assigned through the property setters, so each one goes
            // through SetValue. The base mapping runs only after all four are set.
            TransomType = entity.transomType;
            Layout = entity.layout;
            Spacing = entity.spacing;
            // StartOffset is stored in the entity field named startDistance. Renaming either side
            // must keep this pair matched, both here and in MapToEntity.
            StartOffset = entity.startDistance;
            base.MapFromEntity(entity);
        }

        /// <summary>
        /// 
        /// </summary>
        public override void MapToEntity()
        {
            // The base fields are written to Entity first. Then each of the four settings is read
            // back with GetProperty into its entity field.
            base.MapToEntity();
            Entity.transomType = GetProperty(() => TransomType);
            Entity.layout = GetProperty(() => Layout);
            Entity.spacing = GetProperty(() => Spacing);
            // This is the same StartOffset to startDistance pairing as in MapFromEntity.
            Entity.startDistance = GetProperty(() => StartOffset);
        }


    }
}
