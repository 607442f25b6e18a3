using Ixrodor.Designer.Core;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.Data;

//Using declarations
using ThisData = Ixrodor.Designer.Data.TransformData;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Represents the position and orientation of a structural component.
    /// </summary>
    public class Transform : EditableEntityBase<ThisData>
    {
        #region Constructors

        /// <summary>
        /// Initializes an empty instance of <see cref="Transform"/>.
        /// </summary>
        public Transform()
        {
        }

        /// <summary>
        /// Constructs an instance of <see cref="Transform"/> using the given data <paramref name="entity"/>.
        /// </summary>
        /// <param name="entity">The data entity to initialize the model with.</param>
        protected Transform(ThisData entity)
            : base(entity)
        {
        }

        /// <summary>
        /// Constructs an instance of <see cref="Transform"/> using the given <paramref name="other"/> instance.
        /// </summary>
        /// <param name="other"></param>
        protected Transform(Transform other)
            : base(other)
        {
        }

        #endregion

        #region FxClassMethods

        /// <summary>
        /// Factory method to create an instance from the given data <paramref name="entity"/>.
        /// </summary>
        /// <param name="entity">The entity from which to initialize the instance.</param>
        /// <returns>
        /// If the <paramref name="entity"/> is null the <strong>null</strong>.  Otherwise, an instance
        /// of <see cref="Transform"/>.
        /// </returns>
        public static Transform CreateFrom(ThisData entity)
        {
            if (entity != null)
            {
                return new Transform(entity);
            }
            return null;
        }

        /// <summary>
        /// Factory method to create an instance from the given <paramref name="other"/> instance.
        /// </summary>
        /// <param name="other">The instance from which to initialize the new instance.</param>
        /// <returns>
        /// If the <paramref name="other"/> is null the <strong>null</strong>.  Otherwise, an instance
        /// of <see cref="Transform"/>.
        /// </returns>
        public static Transform CreateFrom(Transform other)
        {
            if (other != null)
            {
                return new Transform(other);
            }
            return null;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The postion (location) of the component, in model-space coordinates.
        /// </summary>
        public Vector3? Position
        {
            get => base.GetValue<Vector3?>();
            set => base.SetValue(value);
        }

        /// <summary>
        /// The direction (orientation) of the component, in model-space coordinates.
        /// </summary>
        public Vector3? Direction
        {
            get => base.GetValue<Vector3?>();
            set => base.SetValue(value);
        }

        /// <summary>
        /// The angular rotation of the component about the orientation axis, relative to local component coordinates.
        /// </summary>
        public Vector3? Rotation
        {
            get => base.GetValue<Vector3?>();
            set => base.SetValue(value);
        }

        /// <summary>
        /// The scaling factor of the component along the component's local x, y, and z axis.
        /// </summary>
        public Vector3? Scale
        {
            get => base.GetValue<Vector3?>();
            set => base.SetValue(value);
        }

        /// <summary>
        /// The z-order of the component when rendering.  Components with a lower z-value are rendered before those
        /// with a higher z-value.
        /// </summary>
        public Vector3? Order
        {
            get => base.GetValue<Vector3?>();
            set => base.SetValue(value);
        }

        /// <summary>
        /// The layout at which to place the transformed component, or its child components.
        /// </summary>
        public TransformLayout? Layout
        {
            get => base.GetValue<TransformLayout?>();
            set => base.SetValue(value);
        }

        public LayoutSides? LayoutSide
        {
            // This is null when Layout is unset.
            get => Layout?.Sides;
            set
            {
                // Only the sides part of Layout is replaced. The nested path is raised as well, so
                // listeners bound to "Layout.Sides" are notified.
                Layout = Layout.WithSides(value);
                RaisePropertiesChanged("Layout.Sides");
            }
        }

        public LayoutCorners? LayoutCorner
        {
            get => Layout?.Corners;
            set
            {
                Layout = Layout.WithCorners(value);
                RaisePropertiesChanged("Layout.Corners");
            }
        }

        public LayoutPosition? LayoutPosition
        {
            get => Layout?.Position;
            set
            {
                Layout = Layout.WithPosition(value);
                RaisePropertiesChanged("Layout.Position");
            }
        }

        public LayoutPlacement? LayoutPlacement
        {
            get => Layout?.Placement;
            set
            {
                Layout = Layout.WithPlacement(value);
                RaisePropertiesChanged("Layout.Placement");
            }
        }

        public double ZOrder
        {
            // Reads Order's Z, or 0 when Order is unset. The setter changes only Z through SetZ.
            get => Order?.Z ?? 0.0;
            set => Order = Order.SetZ(value);
        }

        #endregion

        #region Methods

        public override void MapFromEntity(ThisData entity)
        {

            // All values are set before base.MapFromEntity runs. MapToEntity instead calls base
            // first, then writes.
            Position = entity.position.AsVector3();
            Direction = entity.direction.AsVector3();
            Rotation = entity.rotation.AsVector3();
            Scale = entity.scale.AsVector3();
            Order = entity.order.AsVector3();
            Layout = entity.layout;
            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            base.MapToEntity();

            Entity.position = Position.AsValueSet3D();
            Entity.direction = Direction.AsValueSet3D();
            Entity.rotation = Rotation.AsValueSet3D();
            Entity.scale = Scale.AsValueSet3D();
            Entity.order = Order.AsValueSet3D();
            Entity.layout = Layout;
        }

        public Vector3 GetRotation()
        {
            // When unset, this stores a default vector and returns it, so later reads of Rotation
            // are no longer null.
            return Rotation ?? (Rotation = default(Vector3)).Value;
        }

        public Vector3 GetScale()
        {
            // default(Vector3) is zero on every axis, so a scale created here is zero, not one.
            return Scale ?? (Scale = default(Vector3)).Value;
        }

        public Vector3 GetOrder()
        {
            return Order ?? (Order = default(Vector3)).Value;
        }

        #endregion

    }
}
