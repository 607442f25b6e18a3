/*
 * Models a vertical tank building object whose outside diameter lives in the inherited Width value
 * and whose Height gives its vertical extent. Cap type and cap height for each end are read from
 * and written to CustomOptions. Radius, end point, base elevation and bounding cylinder are
 * computed on every read from the base point, width and height, so they stay consistent with those
 * values. Objects are created from data or a copy, or loaded with Fetch and marked clean. The
 * validator extends the building-object rules with range checks and a limit tying wall thickness
 * to diameter.
 */
using System;
using System.Linq.Expressions;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using FluentValidation;
using Ixrodor.Exchange.Core;
using LiteDB;

namespace Ixrodor.Designer.Library
{
	public class TankObject : BuildingObject
							, ICircularObject
	{
		public TankObject()
		{
			ObjectType = CustomObjectTypes.TANK_TYPE;
		}

		protected TankObject(CustomObjectData model) : base(model)
		{ }

		protected TankObject(CustomObject other) : base(other)
		{}

		protected override void Initialize()
		{
			base.Initialize();

			using (SuppressEvents())
			{
				Validator = new TankObjectValidator();
			}
		}

		public static TankObject CreateFrom(CustomObjectData entity)
		{
			return (entity == null) ? null : new TankObject(entity);
		}

		public static TankObject CreateFrom(TankObject other)
		{
			// The cast sends the copy through the CustomObject constructor.
			return (other == null) ? null : new TankObject((CustomObject)other);
		}

		public static TankObject Fetch(Expression<Func<CustomObjectData, bool>> criteria)
		{
			return CreateFrom(FetchEntity(criteria)).Do(x => x.MarkClean(true));
		}

		public static TankObject Fetch(ObjectId id)
		{
			return Fetch(x => x.id == id);
		}

		public override FxValue? StartElevation
		{
			get { return base.StartElevation; }
		}

		/// <summary>
		/// The getter ignores any stored end point and instead lifts StartPoint by
		/// Height.Result(0). For example, a start Z of 2 with a height of 5 gives an end Z of 7.
		/// The setter still writes the base value.
		/// </summary>
		public Vector3 EndPoint
		{
			get { return StartPoint.OffsetZ(Height.Result(0)); }
			set { base.EndPoint = value; }
		}

		public VesselCapType? EndCapType
		{
			get { return CustomOptions.EndCapType; }
			set { CustomOptions.EndCapType = value; }
		}

		public FxValue? EndCapHeight
		{
			get { return CustomOptions.EndOffset; }
			set { CustomOptions.EndOffset = value; }
		}

		public VesselCapType? StartCapType
		{
			get { return CustomOptions.StartCapType; }
			set { CustomOptions.StartCapType = value; }
		}

		public FxValue? StartCapHeight
		{
			get { return CustomOptions.StartOffset; }
			set { CustomOptions.StartOffset = value; }
		}

		public FxValue? OutsideDiameter
		{
			get { return Width; }
			set { Width = value; }
		}

		/// <summary>
		/// Because the nullable operators are lifted, a null diameter reads as a null radius, and
		/// setting a null radius stores null. Setting a radius of 1.5m stores a diameter of 3m in
		/// Width.
		/// </summary>
		public FxValue? OuterRadius
		{
			get { return OutsideDiameter / 2; }
			set { OutsideDiameter = value * 2; }
		}

		public FxValue BaseElevation
		{
			// A start elevation, when present, is measured from RefElevation, with the default
			// used when RefElevation is missing. For example, a start elevation of 2m with a
			// reference of 100m gives 102m. With no start elevation, the base point's Z coordinate
			// is used.
			get { return StartElevation.HasValue ? StartElevation.Value + RefElevation.GetValueOrDefault() : BasePoint.Z.ToFxDistance(); }
		}

		public VerticalCylinder Bounds
		{
			// The cylinder's base circle is centred on BasePoint with a radius of half the outside
			// diameter. Its height comes from Height, and any missing value resolves through
			// Result(0).
			get { return new VerticalCylinder(new Circle3(BasePoint, OutsideDiameter.Result(0) / 2), Height.Result(0)); }
		}


		#region Validator
		
		private class TankObjectValidator : AbstractValidator<TankObject>
		{
			public TankObjectValidator()
			{
				Include(new BuildingObjectValidator());

				RuleFor(x => x.StartElevation)
				   .MustBeInRange("-1000m", "1000m")
				   .When(x => !x.StartElevation.IsNullOrEmpty());

				RuleFor(x => x.EndElevation)
				   .MustBeInRange("-1000m", "1000m")
				   .When(x => !x.EndElevation.IsNullOrEmpty());

				RuleFor(x => x.Length)
				   .MustBeInRange("25mm", "1000m")
				   .When(x => !x.Length.IsNullOrEmpty());

				// Width is the same value as OutsideDiameter, so a diameter is checked twice: once
				// against 25mm to 1000m here, and again as required and within 10cm to 1000m
				// below.
				RuleFor(x => x.Width)
				   .MustBeInRange("25mm", "1000m", "Outside diameter")
				   .When(x => !x.Width.IsNullOrEmpty());

				// Height and OutsideDiameter must always be filled in, while the other dimensions
				// are checked only when they are set.
				RuleFor(x => x.Height)
				   .MustBeInRangeAndNotEmpty("10cm", "1000m");

				RuleFor(x => x.Thickness)
				   .MustBeInRange("1in", "500m", "Wall Thickness")
				   .When(x => !x.Thickness.IsNullOrEmpty());

				RuleFor(x => x.OutsideDiameter)
				   .MustBeInRangeAndNotEmpty("10cm", "1000m");

				// A diameter of 2m allows a wall thickness of at most 1m. The rule is skipped
				// unless both values are set.
				RuleFor(x => x.Thickness)
				   .Must((x, t) => t.Result() <= (x.OutsideDiameter.Result() / 2))
				   .When(x => !x.OutsideDiameter.IsNullOrEmpty() && !x.Thickness.IsNullOrEmpty())
				   .WithMessage("Wall thickness must be less than half the tank outside diameter");
			}
		}

		#endregion
	}
}
