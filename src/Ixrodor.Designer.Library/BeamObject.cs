/*
 * Defines a beam building object. It maps beam-specific properties onto shared storage
 * (CustomOptions and the base Angle) and validates them. Instances come from the public
 * constructor, which sets the beam object type, or from the CreateFrom factories, which return
 * null for null input. Fetch loads an entity by criteria or id and wraps it through CreateFrom.
 * Initialize installs a validator that includes the building rules and adds beam range and
 * consistency checks.
 */
using System;
using Ixrodor.Exchange.Core;
using FluentValidation;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using LiteDB;

namespace Ixrodor.Designer.Library
{
	public class BeamObject : BuildingObject
	{
		public BeamObject()
		{
			ObjectType = CustomObjectTypes.Beam;
		}

		protected BeamObject(CustomObjectData entity)
			: base(entity)
		{

		}

		protected BeamObject(CustomObject other)
			: base(other)
		{

		}

		protected override void Initialize()
		{
			base.Initialize();

			using ( this.SuppressEvents() )
			{
				Validator	= new BeamObjectValidator();
			}
		}

		public static BeamObject CreateFrom( CustomObjectData entity )
		{
			return entity != null ? new BeamObject( entity ) : null;
		}

		public static BeamObject CreateFrom( CustomObject other )
		{
			return other != null ? new BeamObject( other ) : null;
		}

		public static new BeamObject Fetch(System.Linq.Expressions.Expression<Func<CustomObjectData, bool>> criteria)
		{
			// A null entity from FetchEntity yields null through CreateFrom, and MarkClean is
			// applied to the result through Do.
			return CreateFrom( FetchEntity( criteria ) ).Do( x => x.MarkClean() );
		}
		public static BeamObject Fetch(ObjectId id)
		{
			return Fetch(x => x.id == id);
		}

		public FxValue? RefLineOffset
		{
			get { return CustomOptions.RefLineOffset; }
			set { CustomOptions.RefLineOffset = value; }
		}

		public FxValue? SectionRotation
		{
			// This is another name for the base Angle, and the setter raises the change under this
			// property's name.
			get { return Angle; }
			set
			{
				Angle = value;
				RaisePropertiesChanged(nameof (SectionRotation));
			}
		}

		public FxValue? DraftAngle
		{
			get { return CustomOptions.SlopeAngle; }
			set
			{
				CustomOptions.SlopeAngle = value;
				RaisePropertiesChanged(nameof(DraftAngle));
			}
		}

		public FxValue? EndWidth
		{
			get { return CustomOptions.EndWidth; }
			set { CustomOptions.EndWidth = value; }
		}

		public VerticalAlignment? SectionAlignment
		{
			// When nothing is stored, the getter falls back to Center, so it does not return null
			// even though the setter can store null.
			get { return CustomOptions.VerticalAlignment ?? VerticalAlignment.Center; }
			set
			{
				CustomOptions.VerticalAlignment = value;
				
				RaisePropertiesChanged(nameof(SectionAlignment));
			}
		}

		public bool CanUseDraftAngle
		{
			get
			{
				// The draft angle is allowed only for solid sections (thickness null, empty or
				// zero). The section must be rectangular, or round with width and height within
				// 0.01 of each other, so 200 by 200.005 qualifies.
				return Thickness.IsNullOrEmptyOrZero()
					&& ( SectionType == CrossSectionType.Rectangular
						|| ( SectionType == CrossSectionType.Round
							&& Width.IsEq(Height, 0.01)
						)
					);
			}
		}

		public bool CanUseEndWidth => SectionType == CrossSectionType.Trapezoid;

	    private class BeamObjectValidator : AbstractValidator<BeamObject>
		{
			public BeamObjectValidator()
			{
				//join BuildingObject.BuildingObjectValidator directly, as opposed to calling it from DesignerBaseObject.Validator,
				//since in cases where DesignerBaseObject.Validator is used, unsaved changes are lost when user selects
				//a tree view item after creating a part, so that validation is unable to be performed.
				Include(new BuildingObjectValidator());
				
				// Each range rule runs only when its value is set, so empty fields pass
				// validation.
				RuleFor(x => x.Length).MustBeInRange("0", "1000m", null).When( x => !x.Length.IsNullOrEmpty());
				RuleFor(x => x.Width).MustBeInRange("10mm", "1000m", null).When( x => !x.Width.IsNullOrEmpty());
				RuleFor(x => x.Height).MustBeInRange("10mm", "1000m", null).When( x => !x.Height.IsNullOrEmpty());
				RuleFor(x => x.Thickness).MustBeInRange("0", "1000m", null).When( x => !x.Thickness.IsNullOrEmpty());
				RuleFor(x => x.StartElevation).MustBeInRange("-1000m", "1000m", null).When( x => !x.StartElevation.IsNullOrEmpty() );
				RuleFor(x => x.EndElevation).MustBeInRange("-1000m", "1000m", null).When( x => !x.EndElevation.IsNullOrEmpty() );
				RuleFor(x => x.EndWidth).MustBeInRange("10mm", "1000m", "Base Width").When(x => !x.EndWidth.IsNullOrEmpty());
				RuleFor(x => x.DraftAngle).MustBeInRange("-45deg", "45deg", null).When( x => !x.DraftAngle.IsNullOrEmpty() );
				// This compares the evaluated values with a tolerance of 1. For example, with
				// Width 300, an EndWidth of 300.5 passes and 301 fails.
				RuleFor( x => x.EndWidth ).Must( ( x, y ) => x.EndWidth.Result(0) < x.Width.Result(0) + 1).WithMessage( "'Base Width' must be less than or equal to 'Width'" ).When( x => !x.EndWidth.IsNullOrEmpty() && !x.Width.IsNullOrEmpty() && x.SectionType == CrossSectionType.Trapezoid);
				// This rule is attached to EndElevation and applies only when both elevations are
				// set; the resulting ActualLength must be positive.
				RuleFor( x => x.EndElevation ).Must( ( x, y ) => x.ActualLength > 0 ).WithMessage( "True Length cannot be zero. For vertical beams, adjust Start or End elevations to avoid this error." ).When( x => !x.EndElevation.IsNullOrEmpty() && !x.StartElevation.IsNullOrEmpty()  );
			}
		}
	}
}
