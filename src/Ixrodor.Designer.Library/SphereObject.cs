/*
 * Models a sphere building object whose diameter is stored in the inherited Width value. The
 * public constructor sets the sphere geometry type, while the protected constructors wrap a stored
 * data entity or copy another custom object. Fetch loads an entity by criteria or id, wraps it
 * through CreateFrom and marks it clean. Initialize attaches a validator that keeps the
 * building-object rules and adds checks on elevation and diameter.
 */
using Ixrodor.Exchange.Core;
using LiteDB;
using System;
using System.Linq.Expressions;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using FluentValidation;
using Ixrodor.Designer.Math3D;
using System.ComponentModel;

namespace Ixrodor.Designer.Library
{
	public class SphereObject : BuildingObject
	{
		public SphereObject() {
			ObjectType = CustomObjectTypes.SPHERE_GEOMETRY_TYPE;
		}

		protected SphereObject(CustomObjectData entity) : base(entity)
		{ }

		protected SphereObject(CustomObject other) : base(other)
		{}

		protected override void Initialize()
		{
			base.Initialize();

			// The validator is assigned while the SuppressEvents scope is open, and the scope
			// closes when the using block disposes it.
			using (SuppressEvents())
			{
				Validator = new SphereObjectValidator();
			}
		}

		public static SphereObject CreateFrom(CustomObjectData entity)
		{
			return (entity == null) ? null : new SphereObject(entity);
		}

		public static SphereObject CreateFrom(CustomObject other)
		{
			return other == null ? null : new SphereObject(other);
		}

		public static SphereObject Fetch(Expression<Func<CustomObjectData, bool>> criteria)
		{
			// CreateFrom gives null when the entity is null; Do then applies MarkClean(true) to
			// the wrapped object.
			return CreateFrom(FetchEntity(criteria)).Do(x => x.MarkClean(true));
		}

		public static SphereObject Fetch(ObjectId id)
		{
			return Fetch(x => x.id == id);
		}

		/// <summary>
		/// Diameter is another name for Width, so setting either one changes the other.
		/// </summary>
		public FxValue? Diameter
		{
			get { return Width; }
			set { Width = value; }
		}

		#region Validator

		private class SphereObjectValidator : AbstractValidator<SphereObject>
		{
			public SphereObjectValidator()
			{
				Include(new BuildingObjectValidator());

				// Start elevation is checked only when it holds a value, but diameter must always
				// be present and lie between 10cm and 1000m.
				RuleFor(x => x.StartElevation)
				   .MustBeInRange("-1000m", "1000m")
				   .When(x => !x.StartElevation.IsNullOrEmpty());

				RuleFor(x => x.Diameter)
				   .MustBeInRangeAndNotEmpty("10cm", "1000m");
			}
		}

		#endregion
	}

}
