/*
 * Wraps a TransformData record as a model whose optional position, direction, rotation, scale and
 * order vectors, plus a layout, are stored through the base class's GetValue and SetValue.
 * MapFromEntity copies the record's fields into these properties and then runs the base mapping.
 * MapToEntity creates the record if there is none, runs the base mapping, and then writes the
 * properties back. Both CreateFrom factories return null for null input. The Get helpers return a
 * non-null vector.
 */
using System.Collections.Generic;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data.Entities;
using Ixrodor.Exchange.Library.Base;

namespace Ixrodor.Exchange.Library
{
	public class Transform
		: EntityModel<TransformData>
	{
		public Transform()
			: base()
		{ }

		protected Transform(TransformData entity)
			: base(entity)
		{ }

		protected Transform(Transform other)
			: base(other)
		{ }


		public static Transform CreateFrom(TransformData entity)
		{
			if (entity != null)
				return new Transform(entity);
			return null;
		}

		public static Transform CreateFrom(Transform other)
		{
			if (other != null)
				return new Transform(other);
			return null;
		}


		public ValueSet3<double>? Position
		{
			get => GetValue<ValueSet3<double>?>();
			set => SetValue(value);
		}


		public ValueSet3<double>? Direction
		{
			get => GetValue<ValueSet3<double>?>();
			set => SetValue(value);
		}


		public ValueSet3<double>? Rotation
		{
			get => GetValue<ValueSet3<double>?>();
			set => SetValue(value);
		}


		public ValueSet3<double>? Scale
		{
			get => GetValue<ValueSet3<double>?>();
			set => SetValue(value);
		}


		public ValueSet3<double>? Order
		{
			get => GetValue<ValueSet3<double>?>();
			set => SetValue(value);
		}


		public TransformLayout? Layout
		{
			get => GetValue<TransformLayout?>();
			set => SetValue(value);
		}


		public override void MapFromEntity(TransformData entity)
		{
			Position = entity.position;
			Direction = entity.direction;
			Rotation = entity.rotation;
			Scale = entity.scale;
			Order = entity.order;
			Layout = entity.layout;

			base.MapFromEntity(entity);
		}


		public override void MapToEntity()
		{
			// Creating the record here means the field writes below never hit a null Entity.
			if (Entity == null)
				Entity = new TransformData();

			base.MapToEntity();

			Entity.position = Position;
			Entity.direction = Direction;
			Entity.rotation = Rotation;
			Entity.scale = Scale;
			Entity.order = Order;
			Entity.layout = Layout;
		}


		/// <summary>
		/// If Rotation is unset, a new default vector is assigned through the setter and returned,
		/// so later calls get that stored value. GetScale and GetOrder do the same for their
		/// properties.
		/// </summary>
		public ValueSet3<double> GetRotation() => Rotation ?? (Rotation = new ValueSet3<double>()).GetValueOrDefault();
		public ValueSet3<double> GetScale() => Scale ?? (Scale = new ValueSet3<double>()).GetValueOrDefault();
		public ValueSet3<double> GetOrder() => Order ?? (Order = new ValueSet3<double>()).GetValueOrDefault();
	}
}
