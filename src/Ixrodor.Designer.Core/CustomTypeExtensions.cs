/*
 * Converts between the exchange layer's nullable three-component value sets and the designer's
 * Vector3, and gives TransformLayout copy-with-one-change helpers. Each With method has a nullable
 * overload that starts from a default layout when none is given, then hands off to the
 * non-nullable overload. That overload builds a new layout with the one property replaced and the
 * other four shown properties copied from the source.
 */
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Core
{
	public static class CustomTypeExtensions
	{
		#region VS

		/// <summary>
		/// A missing component becomes double.Epsilon, the smallest positive double, not zero; for
		/// example (1, null, 3) gives (1, Epsilon, 3).
		/// </summary>
		public static Vector3 AsVector3(this ValueSet3<double> value)
		{
			return new Vector3(
				value.x ?? double.Epsilon,
				value.y ?? double.Epsilon,
				value.z ?? double.Epsilon
			);
		}

		/// <summary>
		/// A null set stays null rather than becoming a vector of Epsilon values.
		/// </summary>
		public static Vector3? AsVector3(this ValueSet3<double>? value)
		{
			return value?.AsVector3();
		}

		public static ValueSet3<double> AsValueSet3D(this Vector3 value)
		{
			return new ValueSet3<double>(
				value.X.ValueOrNull(),
				value.Y.ValueOrNull(),
				value.Z.ValueOrNull());
		}

		public static ValueSet3<double>? AsValueSet3D(this Vector3? value)
		{
			return value?.AsValueSet3D();
		}

		/// <summary>
		/// Both a missing thickness and one whose IsEmpty reports true count as empty.
		/// </summary>
		public static bool IsNullOrEmpty(this ThicknessFx? thickness)
		{
			return !thickness.HasValue || thickness.Value.IsEmpty();
		}

		/// <summary>
		/// True if any present component is NaN; missing components never count, so an all-null set
		/// returns false.
		/// </summary>
		public static bool IsNaN(this ValueSet3<double> value)
		{
			return value.x?.IsNaN() == true || value.y?.IsNaN() == true || value.z?.IsNaN() == true;
		}

		/// <summary>
		/// A null layout is treated as default(TransformLayout) before the sides are applied.
		/// </summary>
		public static TransformLayout WithSides(this TransformLayout? layout, LayoutSides? sides)
		{
			return layout.GetValueOrDefault().WithSides(sides);
		}
		public static TransformLayout WithSides(this TransformLayout layout, LayoutSides? sides)
		{
			// A new struct is built rather than mutating the argument, so the caller's layout is
			// left unchanged.
			return new TransformLayout { Sides = sides, Corners = layout.Corners, Direction = layout.Direction, Placement = layout.Placement, Position = layout.Position };
		}

		public static TransformLayout WithCorners(this TransformLayout? layout, LayoutCorners? corners)
		{
			return layout.GetValueOrDefault().WithCorners(corners);
		}
		public static TransformLayout WithCorners(this TransformLayout layout, LayoutCorners? corners)
		{
			return new TransformLayout { Corners = corners, Sides = layout.Sides, Direction = layout.Direction, Placement = layout.Placement, Position = layout.Position };
		}

		public static TransformLayout WithDirection(this TransformLayout? layout, Directions3d? direction)
		{
			return layout.GetValueOrDefault().WithDirection(direction);
		}
		public static TransformLayout WithDirection(this TransformLayout layout, Directions3d? direction)
		{
			return new TransformLayout { Direction = direction, Sides = layout.Sides, Corners = layout.Corners, Placement = layout.Placement, Position = layout.Position };
		}


		public static TransformLayout WithPlacement(this TransformLayout? layout, LayoutPlacement? placement)
		{
			return layout.GetValueOrDefault().WithPlacement(placement);
		}
		public static TransformLayout WithPlacement(this TransformLayout layout, LayoutPlacement? placement)
		{
			return new TransformLayout { Placement = placement, Sides = layout.Sides, Corners = layout.Corners, Direction = layout.Direction, Position = layout.Position };
		}

		public static TransformLayout WithPosition(this TransformLayout? layout, LayoutPosition? position)
		{
			return layout.GetValueOrDefault().WithPosition(position);
		}
		public static TransformLayout WithPosition(this TransformLayout layout, LayoutPosition? position)
		{
			return new TransformLayout { Position = position, Sides = layout.Sides, Corners = layout.Corners, Direction = layout.Direction, Placement = layout.Placement };
		}

		#endregion
	}
}
