/*
 * Describes a boiler outline: base point and rotation, width, depth and height, a sloped or flat
 * bottom with a throat opening, an optional bull nose, and a list of pendants. Stored values are
 * heights relative to the base point. The Calculated properties turn them into absolute
 * elevations, slope geometry and derived depths. Several getters prefer values taken from Pendants
 * or the nose over their own stored field. Elevation setters subtract the current BaseElevation,
 * so BaseElevation must be set first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.LegacyData
{
    [DataContract]
    public class BoilerOptions : BaseOptions
    {
        #region Fields
        #region Serialized
        [DataMember] public ScafPoint _BasePoint;

        [DataMember] public bool? _SkipFoundingSystem;
        [DataMember] public bool? _Hide3DView;
        [DataMember] public bool? _HidePendants;
        [DataMember] public bool? _ThroatHeaderDecks;
        [DataMember] public bool? _IsFlatBottom;

        [DataMember] public eUsedSide? _BottomAlignment;

        [DataMember] public double? _TopOffset;
        [DataMember] public double? _CornerChamfer;
        [DataMember] public double? _ThroatHeaderSize;
        [DataMember] public double? _ThroatHeaderSpacing;
        [DataMember] public double? _BaseBeamSize;

        [DataMember] public double? _PendantsHeight;
        [DataMember] public double? _DanceFloorHeight;

        [DataMember] public double? _Rotation;
        [DataMember] public double? _ThroatOpening;
        [DataMember] public double? _BoilerWidth;
        [DataMember] public double? _BoilerDepth;

        [DataMember] public double? _TopElevation;
        [DataMember] public double? _SlopeAngle;
        [DataMember] public double? _NoseStartElevation;
        [DataMember] public double? _NoseTipElevation;
        [DataMember] public double? _NoseTopAngle;
        [DataMember] public double? _NoseDepth;
        [DataMember] public double? _DistToFistPendants;
        [DataMember] public double? _BoilerTopDepth;

        [DataMember] public List<PendantOptions> _Pendants;
        #endregion

        #endregion

        #region Properties
        #region Serialized
        public double? Rotation
        {
            get => _Rotation;
            set => _Rotation = value;
        }

        public ScafPoint BasePoint
        {
            get => _BasePoint;
            set => _BasePoint = value;
        }

        public double? ThroatOpening
        {
            get => _ThroatOpening;
            set => _ThroatOpening = value;
        }
        public double? BoilerWidth
        {
            get => _BoilerWidth;
            set => _BoilerWidth = value;
        }
        public double? BoilerDepth
        {
            get => _BoilerDepth;
            set => _BoilerDepth = value;
        }
        public double? BoilerHeight
        {
            get => _TopElevation;
            set => _TopElevation = value;
        }
        /// <summary>
        /// Never null: an unset angle reads as 0. Angles are in radians, since they go to Math.Tan
        /// and come from Math.Atan2.
        /// </summary>
        public double? SlopeAngle
        {
            get => _SlopeAngle ?? 0f;
            set => _SlopeAngle = value;
        }
        public double? NoseStartHeight
        {
            get => _NoseStartElevation;
            set => _NoseStartElevation = value;
        }
        public double? NoseTipHeight
        {
            get => _NoseTipElevation;
            set => _NoseTipElevation = value;
        }
        public double? NoseTopAngle
        {
            get => _NoseTopAngle;
            set => _NoseTopAngle = value;
        }
        public double? NoseDepth
        {
            get => _NoseDepth;
            set => _NoseDepth = value;
        }
        public double? CornerChamfer
        {
            get => _CornerChamfer;
            set => _CornerChamfer = value;
        }
        /// <summary>
        /// Starts from the stored top depth, else BoilerDepth, else 0. A bull nose can only shrink
        /// it, to the depth behind the nose plus the nose's sloped top. That top is the rise from
        /// nose tip to top divided by the tangent of NoseTopAngle, or NoseDepth when that angle is
        /// unset or zero. A pendant can only grow it, to that pendant's Distance plus Depth.
        /// </summary>
        public double? BoilerTopDepth
        {
            get
            {
                var result = _BoilerTopDepth ?? BoilerDepth ?? 0;
                if (HasBullNose)
                {
                    var offset = TopElevation.Minus(NoseTipElevation, 10);
                    var upslope = !NoseTopAngle.IsNullOrZero() ?   offset.DevBy(Math.Tan(NoseTopAngle ?? 0f),10) : NoseDepth ?? 0;

                    result = Math.Min(result, BoilerDepth.Minus(NoseDepth).Plus(upslope,10));
                }

                if (!Pendants.IsNullOrEmpty())
                {
                    // Only fully defined pendants count, and of those the one with the largest
                    // Distance is used.
                    var majorPendant = Pendants.Where(x => x.IsFullyDefined()).OrderBy(x=>x.Distance).LastOrDefault();

                    if (majorPendant != null)
                        result = Math.Max((majorPendant.Distance ?? 0) + (majorPendant.Depth ?? 0), result);
                }

                return result;
            }
            set => _BoilerTopDepth = value;
        }

        /// <summary>
        /// When any pendants exist, the stored value is ignored. The smallest pendant Distance is
        /// used, with a missing one counted as 0. With a bull nose, this is further limited to
        /// BoilerDepth minus NoseDepth.
        /// </summary>
        public double? DistanceToPendants
        {
            get
            {
                if (!Pendants.IsNullOrEmpty())
                {
                    var result = Pendants.Min(x => x.Distance ?? 0);
                    if (HasBullNose)
                    {
                        if (NoseDepth != null) result = Math.Min(result, BoilerDepth.Minus(NoseDepth));
                    }

                    return result;
                }

                return _DistToFistPendants;
            }
            set => _DistToFistPendants = value;
        }
        /// <summary>
        /// Pendant heights override the stored value: the tallest wins, and a pendant without a
        /// height counts as 0.
        /// </summary>
        public double? PendantsHeight
        {
            get
            {
                if (!Pendants.IsNullOrEmpty())
                {
                    return Pendants.Max(x => x.Height ?? 0);
                }

                return _PendantsHeight;

            }
            set => _PendantsHeight = value;
        }

        /// <summary>
        /// An explicit alignment wins. Otherwise a flat bottom aligns to End when SlopeAngle is
        /// negative and to Start when it is zero or positive, and a sloped bottom aligns to Middle.
        /// </summary>
        public eUsedSide BottomAlignment
        {
            get
            {
                if (_BottomAlignment.HasValue)
                {
                    return _BottomAlignment.Value;
                }
                else if (IsFlatBottom)
                {
                    return SlopeAngle < 0 ? eUsedSide.End : eUsedSide.Start;
                }
                else
                {
                    return eUsedSide.Middle;
                }
            }
            set => _BottomAlignment = value;
        }

        public List<PendantOptions> Pendants
        {
            get => _Pendants;
            set => _Pendants = value;
        }

        public bool IsFlatBottom
        {
            get => _IsFlatBottom ?? false;
            set => _IsFlatBottom = value;
        }
        
        public bool Hide3DView
        {
            get => _Hide3DView ?? false;
            set => _Hide3DView = value;
        }
        public bool HidePendants
        {
            get => _HidePendants ?? false;
            set => _HidePendants = value;
        }

        public bool SkipFoundingSystem
        {
            get => _SkipFoundingSystem ?? false;
            set => _SkipFoundingSystem = value;
        }

        public double? DanceFloorHeight
        {
            get => _DanceFloorHeight;
            set => _DanceFloorHeight = value;
        }
        public double? TopOffset
        {
            get => _TopOffset;
            set => _TopOffset = value;
        }

        public bool? AddThroatHeaders
        {
            get => _ThroatHeaderDecks;
            set => _ThroatHeaderDecks = value;
        }

        public double? BaseBeamSize
        {
            get => _BaseBeamSize;
            set => _BaseBeamSize = value;
        }

        public double? ThroatHeaderSize
        {
            get => _ThroatHeaderSize;
            set => _ThroatHeaderSize = value;
        }
        public double? ThroatHeaderSpacing
        {
            get => _ThroatHeaderSpacing;
            set => _ThroatHeaderSpacing = value;
        }

        #endregion
        #region Calculated
        /// <summary>
        /// The setter replaces BasePoint with a new ScafPoint that keeps X and Y, and creates one
        /// at (0, 0, value) when none exists.
        /// </summary>
        public double BaseElevation
        {
            get => _BasePoint?.Z ?? 0;
            set
            {
                if (BasePoint == null)
                    BasePoint = new ScafPoint(0, 0, value);
                else BasePoint = new ScafPoint(BasePoint.X ,BasePoint.Y,value);
            }
        }
        /// <summary>
        /// Stored as a height above the base. With BaseElevation 500, setting 20500 stores
        /// BoilerHeight 20000, and a later BaseElevation of 1000 makes it read back as 21000.
        /// </summary>
        public double TopElevation
        {
            get => BoilerHeight.Plus(BaseElevation);
            set => BoilerHeight = value - BaseElevation;
        }
        public double SlopeTopElevation
        {
            get => SlopeHeight + BaseElevation;
            set => SlopeHeight = value - BaseElevation;
        }
        /// <summary>
        /// A missing nose height reads as 0, so the elevation falls back to BaseElevation.
        /// </summary>
        public double NoseStartElevation
        {
            get => (NoseStartHeight ?? 0) + BaseElevation;
            set => NoseStartHeight = value - BaseElevation;
        }
        public double NoseTipElevation
        {
            get => (NoseTipHeight ?? 0) + BaseElevation;
            set => NoseTipHeight = value - BaseElevation;
        }
        /// <summary>
        /// A zero angle puts the nose top at the tip. Otherwise the rise is the upslope depth times
        /// the tangent of the angle, capped at the distance from the tip up to TopElevation.
        /// </summary>
        public double NoseTopElevation
        {
            get
            {
                if (NoseTopAngle.Is0())
                    return  NoseTipElevation;
                var upslope =  BoilerTopDepth.Minus(BoilerDepth).Plus(NoseDepth);
                var offset = TopElevation.Minus(NoseTipElevation, 10);
                return Math.Min(upslope * Math.Tan(NoseTopAngle ?? 0f), offset).Plus(NoseTipElevation,10);
            }
        }
        /// <summary>
        /// Chosen in this order: first an explicit non-zero DanceFloorHeight above the base, then
        /// TopElevation minus the tallest pendant. Next comes the nose start, when there is a bull
        /// nose with a non-zero start height. Last is TopElevation minus the stored PendantsHeight,
        /// or minus 1000 if that is unset.
        /// </summary>
        public double DanceFloorElevation
        {
            get
            {
                if (!(DanceFloorHeight).IsNullOrZero()) return (DanceFloorHeight ?? 0).Plus(BaseElevation,10);
                if (!(Pendants).IsNullOrEmpty())
                {
                    var p = Pendants.Max(x => x.Height ?? 0);
                    return TopElevation.Minus(p,10);
                }
                if (HasBullNose && !(NoseStartHeight).IsNullOrZero()) return NoseStartElevation;
                return TopElevation.Minus(PendantsHeight ?? 1000f, 10);
            }
        }
        /// <summary>
        /// Zero when the angle or BoilerDepth is unset or zero; otherwise the absolute rise over
        /// SlopeDepth at SlopeAngle. The setter keeps the current angle's sign. For example, with
        /// SlopeDepth 4000 and a current angle of -0.3, setting 4000 stores about -0.785. Setting 0
        /// stores angle 0, which drops the sign.
        /// </summary>
        public double SlopeHeight
        {
            get
            {
                return SlopeAngle.IsNullOrZero() || BoilerDepth.IsNullOrZero() 
                    ? 0.0 
                    : Math.Abs(SlopeDepth.Times(Math.Tan(SlopeAngle.Value),10));
            }
            set
            {
                SlopeAngle = value.IsZero() || BoilerDepth.IsNullOrZero()
                    ? 0.0 
                    : (SlopeAngle < 0 ? -1 : 1) * Math.Atan2(value, SlopeDepth);
            }
        }
        /// <summary>
        /// A flat bottom uses the full BoilerDepth. Otherwise the result is BoilerDepth minus
        /// ThroatOpening, passed through DevBy(2, 10).
        /// </summary>
        public double SlopeDepth
        {
            get
            {
                return IsFlatBottom
                    ? BoilerDepth ?? 0
                    : BoilerDepth.Minus(ThroatOpening).DevBy(2,10);
            }
        }
        /// <summary>
        /// Length along the slope from its rise and run; for example, height 3000 and depth 4000
        /// give 5000.
        /// </summary>
        public double SlopeActualLength
        {
            get => SlopeHeight.Pow(2).Plus(SlopeDepth.Pow(2),10).Root(2);
        }
        /// <summary>
        /// A flat bottom keeps the whole BoilerHeight, while a sloped one subtracts SlopeHeight.
        /// </summary>
        public double FlatHeight
        {
            get
            {
                return IsFlatBottom
                    ? BoilerHeight ?? 0
                    : BoilerHeight.Minus(SlopeHeight);
            }
        }
        /// <summary>
        /// Only a NoseDepth above zero counts. A null or zero depth means no nose, which turns off
        /// the nose terms in the depth and elevation getters.
        /// </summary>
        public bool HasBullNose
        {
            get => NoseDepth != null && NoseDepth.Value.GT(0, 0);
        }
        public double LongAngle
        {
            get => Rotation ?? 0;
        }

        public double TransAngle 
        {
            get => LongAngle.Plus(Math.PI.DevBy(2, 10), 10);
        }
        #endregion
        #endregion
    }
}
