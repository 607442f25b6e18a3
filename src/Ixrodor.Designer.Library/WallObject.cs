/*
 * Models a building wall whose wall-specific settings live in CustomOptions, with geometry
 * defaults derived from the base points, the height and the elevations. Instances come from static
 * factories that wrap stored data or copy another object, and Fetch loads a wall by criteria and
 * marks it clean. Neighbouring walls are tracked twice: as StartWall/EndWall with their joint
 * info, and as related items tagged L for the start and R for the end, which the Set*Wall methods
 * keep in step. WallFace builds a panel from the base and top points lifted by RefElevation, and
 * the point, elevation and orientation queries all read from it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using static Ixrodor.Designer.Math3D.MathLib;
using Ixrodor.Exchange.Core;
using FluentValidation;
using LiteDB;
using static Ixrodor.Designer.Core.FxValueExtensions;
using static Ixrodor.Designer.Math3D.Vector3Ext;

namespace Ixrodor.Designer.Library
{
	[Branch("Building/Wall")]
	public class WallObject : BuildingObject
	{
		#region Constructor(s)

		public WallObject() : base()
		{
			// Only the parameterless constructor sets the object type; the protected constructors
			// keep whatever the base constructor sets from the data or the other object.
			ObjectType = CustomObjectTypes.Wall;
		}

		protected WallObject(CustomObjectData entity) : base(entity)
		{
		}

		protected WallObject(CustomObject other) : base(other)
		{
		}

		protected override void Initialize()
		{
			base.Initialize();
			// The validator is assigned inside the SuppressEvents scope, which ends when the using
			// statement disposes it.
			using(SuppressEvents())
				Validator = new WallObjectValidator();
		}

		#endregion

		#region Shared members

		public static WallObject CreateFrom(CustomObjectData entity)
		{
			// A null entity gives null rather than an empty wall; the overload below does the same
			// for a null source object.
			return entity != null ? new WallObject(entity) : null;
		}

		public static WallObject CreateFrom(CustomObject other)
		{
			return other != null ? new WallObject(other) : null;
		}

		public static WallObject Fetch(Expression<Func<CustomObjectData, bool>> criteria)
		{
			// Marks the loaded wall clean, so state just read from storage is not counted as a
			// pending edit.
			return CreateFrom(FetchEntity(criteria))
				   .Do(x => x.MarkClean());
		}

		public static WallObject Fetch(ObjectId id)
		{
			return Fetch(x => x.id == id);
		}


		#endregion




		#region Properties
		/// <summary>
		/// Gets or sets the property indicating if this is a sloped wall.
		/// </summary>
		[DatafileProperty(false)]
		public bool SlopedWall
		{
			get => CustomOptions.GetCustomPropertyValue<bool>("SlopedWall");
			set => CustomOptions.SetCustomPropertyValue(value, "SlopedWall");
		}

		/// <summary>
		/// Gets or sets the property indicating the justification of the refence line.
		/// </summary>
		[DatafileProperty(RefLineJustification.DeliveryLine)]
		public RefLineJustification Justification
		{
			// A missing stored value reads as the enum's default member, not as the DeliveryLine
			// value named in the attribute.
			get => CustomOptions.GetCustomPropertyEnumValue<RefLineJustification>("Justification") ?? default(RefLineJustification);
			set
			{
				CustomOptions.SetCustomPropertyValue(value, "Justification");
				// RefLineOffsetEnabled is derived from Justification, so its change is announced
				// here as well.
				this.RaisePropertiesChanged(nameof(RefLineOffsetEnabled));
				// Leaving Custom clears any non-zero offset. This keeps a stale custom offset from
				// surviving, since GetRefLineOffset reads it only for non-standard justifications.
				if (value != RefLineJustification.Custom)
					if (!RefLineOffset.IsNullOrEmptyOrZero()) RefLineOffset = null;
			}
		}

		/// <summary>
		/// Gets or sets the property indicating if this is a curved wall.
		/// </summary>
		[DatafileProperty(false)]
		public bool IsCurvedWall
		{
			// CurveSwitch 0 means curved and any other value means straight; the setter only ever
			// writes 0 or 1.
			get => CustomOptions.CurveSwitch == 0;
			set => CustomOptions.CurveSwitch = value ? 0 : 1;
		}

		/// <summary>
		/// Gets or sets the property indicating the reference line offset.
		/// </summary>
		[DatafileProperty(0.0)]
		public FxValue? RefLineOffset
		{
			get => CustomOptions.RefLineOffset;
			set => CustomOptions.RefLineOffset = value;
		}

		[DatafileProperty(null)]
		public new Vector3 TopStartPoint
		{
			get
			{
				// Without a stored top point, the start point is raised by Height, or by 0 if no
				// height is set. For example, a start at z=2 with height 3 gives a top at z=5.
				return base.TopStartPoint
					?? StartPoint.OffsetZ(Height.Result(0));
			}
			set => base.TopStartPoint = value;
		}

		[DatafileProperty(null)]
		public new Vector3 TopEndPoint
		{
			get
			{
				return base.TopEndPoint
					?? EndPoint.OffsetZ(Height.Result(0));
			}
			set => base.TopEndPoint = value;
		}

		[DatafileProperty(null), DefaultValue(0.0)]
		public override FxValue? StartElevation
		{
			// An unset start elevation reads as zero distance.
			get => base.StartElevation ?? FxValue.ZeroDistance;
			set => base.StartElevation = value;
		}

		[DatafileProperty(null), DefaultValue(0.0)]
		public override FxValue? EndElevation
		{
			// An unset end elevation follows the start elevation, so with both unset it also reads
			// as zero.
			get => base.EndElevation ?? StartElevation;
			set => base.EndElevation = value;
		}

		[DatafileProperty(null), DefaultValue(0.0)]
		public override FxValue? TopStartElevation
		{
			// Only the setter is overridden, so reads use the base getter with no fallback.
			set => base.TopStartElevation = value;
		}

		[DatafileProperty(null), DefaultValue(0.0)]
		public override FxValue? TopEndElevation
		{
			set => base.TopEndElevation = value;
		}
		#endregion

		/// <summary>
		/// The offset is editable only under Custom justification, matching the clearing done in
		/// the Justification setter.
		/// </summary>
		public bool RefLineOffsetEnabled => Justification == RefLineJustification.Custom;







		public override string ToString()
		{
			// Missing neighbours print as empty, for example "Wall Object: ->4->" for a wall with
			// no start wall.
			return $"Wall Object: {StartWall?.Number}->{Number}->{EndWall?.Number}";
		}


		#region Related walls
		public WallObject StartWall { get; set; }
		public WallObject EndWall { get; set; }
		public Library.WallJointInfo StartJointInfo { get; set; }
		public Library.WallJointInfo EndJointInfo { get; set; }
		public RelatedItem GetStartWallInfo() => GetRelatedCustomObjects(x => x.layout == TransformLayout.L).FirstOrDefault();
		public RelatedItem GetEndWallInfo() => GetRelatedCustomObjects(x => x.layout == TransformLayout.R).FirstOrDefault();

        public void SetStartWall(WallObject other)
        {
	// Joint info is computed against the new neighbour and is null when clearing. The old L
	// related item is then removed and replaced, so the reference and the related items agree.
	StartWall = other;
	StartJointInfo = GetJointInfo(other);
	RelatedItems.Remove(GetStartWallInfo());
            if (other != null)
            {
                AddRelatedCustomObject(other, TransformLayout.L);
            }
        }
        public void SetEndWall(WallObject other)
        {
			EndWall = other;
			EndJointInfo = GetJointInfo(other);
			RelatedItems.Remove(GetEndWallInfo());
            if (other != null)
            {
                AddRelatedCustomObject(other, TransformLayout.R);
            }
        }
        public void SetConnectedWall(WallObject other)
        {
            if (other == null) return;
            // Unlike SetStartWall, a null or unjoined wall is ignored here rather than clearing
            // the link.
            var jointInfo = GetJointInfo(other);
            if (jointInfo == null) return; // must be connected

            // The joint side picks the end: Left sets the start link, Right sets the end link, and
            // any other side changes nothing.
            if (jointInfo.JointSide1 == LayoutPosition.Left)
            {
                StartWall = other;
                StartJointInfo = jointInfo;
                RelatedItems.Remove(GetStartWallInfo());
                AddRelatedCustomObject(other, TransformLayout.L);
            }
            else if (jointInfo.JointSide1 == LayoutPosition.Right)
            {
                EndWall = other;
                EndJointInfo = jointInfo;
                RelatedItems.Remove(GetEndWallInfo());
                AddRelatedCustomObject(other, TransformLayout.R);
            }
        }
		public Library.WallJointInfo GetJointInfo(WallObject targetWall)
		{
            return targetWall == null ? null : Library.WallJointInfo.GetWallJointInfo(this, targetWall);
		}

		/// <summary>
		/// Gets a value indicating whether this wall is stand alone (does not join with any other wall)
		/// </summary>
        /// <returns>true if this instance is stand alone wall; otherwise, false.</returns>
		public bool IsStandAloneWall()
		{
			// This decision rests on the joint info alone, not on the StartWall/EndWall
			// references.
			return (StartJointInfo == null && EndJointInfo == null);
		}

		/// <summary>
		/// Get the reference panel of his wall.
		/// </summary>
		public Panel3 WallFace =>
			new Panel3(new Segment3(StartPoint, TopStartPoint).Translate(0, 0, RefElevation.Result(0)),
					   new Segment3(EndPoint, TopEndPoint).Translate(0, 0, RefElevation.Result(0)));

		/// <summary>
		/// Gets a flag indicating if the wall is flat or not.
		/// </summary>
		public bool IsFlatWall => (WallFace.IsTopFlat() && WallFace.IsBaseFlat() && !SlopedWall);


		/// <summary>Gets a flag indicating true if wall is horizontal, otherwise false.</summary>
		public bool IsHorizontal() => WallFace.XYAngle().IsStraight();

		/// <summary>Gets a flag indicating true if wall is vertical, otherwise false.</summary>
		public bool IsVertical() => WallFace.XYAngle().IsRightAngle();

		/// <summary>
		/// Gets the closest bottom and top points of the wall face to the point provided.
		/// </summary>
		/// <param name="point">The point.</param>
		/// <returns>The bottom and top points.</returns>
		public (Vector3 bottom, Vector3 top) ClosestPointsTo(Vector3 point)
		{
			// The point is projected onto the 2D line of the face, and the fraction found there is
			// reused on the base and top lines. A point opposite the middle gives fraction 0.5 and
			// both midpoints.
			var fraction = WallFace.Line2D.FractionAt(WallFace.Line2D.ClosestPointTo(To2D(point)));
			return (WallFace.BaseLine.PointAt(fraction), WallFace.TopLine.PointAt(fraction));
		}

		/// <summary>
		/// Gets the base elevation closest to the point provided.
		/// </summary>
		/// <param name="point">The point.</param>
		/// <returns>System.Double.</returns>
		public double BaseElevationAt(Vector3 point) => ClosestPointsTo(point).bottom.Z;
		/// <summary>
		/// Uses the same fraction as BaseElevationAt, so the two results refer to the same spot
		/// along the wall.
		/// </summary>
		public double TopElevationAt(Vector3 point) => ClosestPointsTo(point).top.Z;
        public double GetHeightAt(double amount) => WallFace.MidLineAt(amount).Length;


        public bool ConnectsTo(WallObject other)
		{
			// Asks WallJointInfo directly, independent of the stored StartWall/EndWall links.
			return WallJointInfo.AreConnected(this, other);
        }
        
        public double GetRefLineOffset()
        {
            // For example, WallCenter with a 200mm thickness gives 100mm, and an unset thickness
            // gives 0.
            switch (Justification)
            {
                case RefLineJustification.DeliveryLine:
                    return 0;

                case RefLineJustification.WallCenter:
                    return Thickness.Result(0) / 2; // middle of wall

                // Custom and any other justification use the stored offset, or 0 if it is unset.
                default:
                    return RefLineOffset.Result(0);
            }
        }

        #endregion



		#region Validation class

		protected class WallObjectValidator : AbstractValidator<WallObject>
		{
			public WallObjectValidator()
			{
				// The building-object rules are included first, and the wall rules below add to
				// them.
				Include(new BuildingObjectValidator());

				// Optional sizes are checked only when they are given, within 25mm to 1000m.
				RuleFor(x => x.Length)
					.MustBeInRange("25mm", "1000m")
					.When(x => !x.Length.IsNullOrEmpty());
				RuleFor(x => x.Width)
					.MustBeInRange("25mm", "1000m")
					.When(x => !x.Width.IsNullOrEmpty());
				RuleFor(x => x.Height)
					.MustBeInRange("25mm", "1000m")
					.When(x => !x.Height.IsNullOrEmpty());
				RuleFor(x => x.Thickness)
					.MustBeInRange("25mm", "1000m")
					.When(x => !x.Thickness.IsNullOrEmpty());
				RuleFor(x => x.RefLineOffset)
					.MustBeInRange("-100m", "100m")
					.When(x => !x.RefLineOffset.IsNullOrEmpty());
				// The four elevations are required and range-checked only for sloped walls.
				RuleFor(x => x.StartElevation)
					.MustBeInRangeAndNotEmpty("-1000m", "1000m")
					.When(x => x.SlopedWall);
				RuleFor(x => x.EndElevation)
					.MustBeInRangeAndNotEmpty("-1000m", "1000m")
					.When(x => x.SlopedWall);
				RuleFor(x => x.TopStartElevation)
					.MustBeInRangeAndNotEmpty("-1000m", "1000m")
					.When(x => x.SlopedWall);
				RuleFor(x => x.TopEndElevation)
					.MustBeInRangeAndNotEmpty("-1000m", "1000m")
					.When(x => x.SlopedWall);
				// These comparisons run on the getter results, so an unset start elevation counts
				// as zero and the top start elevation must then be above zero.
				RuleFor(x => x.TopStartElevation)
					.Must((x, top) => top > x.StartElevation)
					.When(x => x.SlopedWall)
					.WithMessage("Top elevations must be above base elevations");
				RuleFor(x => x.TopEndElevation)
					.Must((x, top) => top > x.EndElevation)
					.When(x => x.SlopedWall)
					.WithMessage("Top elevations must be above base elevations");
			}
		}

		#endregion
	}
}
