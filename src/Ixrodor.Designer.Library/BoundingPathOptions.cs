/*
 * Stores a bounding path as a base point list, a top point list and per-side offsets keyed by
 * direction, and copies them to and from a data entity. Values live in the base model's
 * GetValue/SetValue store, and Initialize seeds them as empty collections. The geometry queries
 * rebuild a PolyLine3 from the point lists on every call and measure distances either along the 3D
 * path or along its plan (XY) projection. Several top-path queries fall back to base-path results
 * when no top points exist. The left and right offsets trim the path ends, left measured from the
 * start and right from the end.
 */
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    public class BoundingPathOptions : OptionsEntityModelBase<BoundingPathOptionsData>
    {
        public BoundingPathOptions()
        {
        }

        protected BoundingPathOptions(BoundingPathOptionsData entity) : base(entity)
        {
        }

        protected BoundingPathOptions(BoundingPathOptions other)
            : base(other)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Seeds empty collections without raising change notifications, so a new instance
            // starts with usable lists and a dictionary that SetOffset can mutate.
            using (SuppressEvents())
            {
                SideOffsets = new Dictionary<Directions3d, FxValue>();
                BasePathPoints = new List<Vector3>();
                TopPathPoints = new List<Vector3>();
            }
        }

        /// <summary>
        /// Returns null for a null entity instead of throwing, so callers can pass optional data
        /// straight through.
        /// </summary>
        public static BoundingPathOptions CreateFrom(BoundingPathOptionsData entity)
        {
            if (entity != null)
            {
                return new BoundingPathOptions(entity);
            }

            return null;
        }

        public static BoundingPathOptions CreateFrom(BoundingPathOptions other)
        {
            if (other != null)
            {
                return new BoundingPathOptions(other);
            }

            return null;
        }

        /// <summary>
        /// Hides the base property with a typed view; the `as` cast yields null when the parent is
        /// some other options type.
        /// </summary>
        public new BoundingPathOptions ParentOptions
        {
            get => base.ParentOptions as BoundingPathOptions;
            set => base.ParentOptions=value;
        }

        public List<Vector3> BasePathPoints
        {
            get => GetValue<List<Vector3>>();
            set => SetValue(value);
        }

        public List<Vector3> TopPathPoints
        {
            get => GetValue<List<Vector3>>();
            set => SetValue(value);
        }

        /// <summary>
        /// A missing key means that side has no offset. SetOffset removes the key rather than
        /// storing an empty value.
        /// </summary>
        public Dictionary<Directions3d, FxValue> SideOffsets
        {
            get => GetValue<Dictionary<Directions3d, FxValue>>();
            set => SetValue(value);
        }

        #region Offsets
        /// <summary>
        /// Like the other side getters, this returns null when the direction has no entry.
        /// </summary>
        public FxValue? LeftOffset
        {
            get
            {
                return SideOffsets?.GetValueOrNull(Directions3d.Left);
            }
            set => SetOffset(Directions3d.Left, value);
        }

        public FxValue? RightOffset
        {
            get
            {
                return SideOffsets?.GetValueOrNull(Directions3d.Right);
            }
            set => SetOffset(Directions3d.Right, value);
        }

        public FxValue? FrontOffset
        {
            get
            {
                return SideOffsets?.GetValueOrNull(Directions3d.Front);
            }
            set => SetOffset(Directions3d.Front, value);
        }

        public FxValue? BackOffset
        {
            get
            {
                return SideOffsets?.GetValueOrNull(Directions3d.Back);
            }
            set => SetOffset(Directions3d.Back, value);
        }

        public FxValue? TopOffset
        {
            get
            {
                return SideOffsets.GetValueOrNull(Directions3d.Top);
            }
            set => SetOffset(Directions3d.Top, value);
        }

        public FxValue? BaseOffset
        {
            get
            {
                return SideOffsets.GetValueOrNull(Directions3d.Base);
            }
            set => SetOffset(Directions3d.Base, value);
        }

        /// <summary>
        /// Alias for the Front key: reading and writing WallOffset reads and writes FrontOffset.
        /// </summary>
        public FxValue? WallOffset
        {
            get=> FrontOffset;
            set=>FrontOffset=value;
        }

        /// <summary>
        /// The fallback offset is stored under Directions3d.None rather than a real side.
        /// </summary>
        public FxValue? DefaultOffset
        {
            get
            {
                return SideOffsets.GetValueOrNull(Directions3d.None);
            }
            set => SetOffset(Directions3d.None, value);
        }

        #endregion

        /// <summary>
        /// Null or empty point lists leave the current lists untouched. SideOffsets is always reset
        /// before copying, so offsets from earlier state never survive a remap. The base mapping
        /// runs last.
        /// </summary>
        public override void MapFromEntity(BoundingPathOptionsData entity)
        {

            if (!entity.basePoints.IsNullOrEmpty())
            {
                BasePathPoints = entity.basePoints.Select(x => x.AsVector3()).ToList();
            }

            if (!entity.topPoints.IsNullOrEmpty())
            {
                TopPathPoints = entity.topPoints.Select(x => x.AsVector3()).ToList();
            }

            SideOffsets = new Dictionary<Directions3d, FxValue>();

            if (!entity.buildingOffsets.IsNullOrEmpty())
            {
                SideOffsets = new Dictionary<Directions3d, FxValue>(entity.buildingOffsets);
            }

            base.MapFromEntity(entity);
        }

        /// <summary>
        /// The base mapping runs first, then each collection is written back. Null maps to null and
        /// an empty list maps to an empty list, and the dictionary is copied so later SetOffset
        /// calls do not change the entity.
        /// </summary>
        public override void MapToEntity()
        {
            base.MapToEntity();

            if (BasePathPoints == null)
            {
                Entity.basePoints = null;
            }
            else
            {
                Entity.basePoints = new List<ValueSet3<double>>();

                foreach (var point in BasePathPoints)
                {
                    Entity.basePoints.Add(point.AsValueSet3D());
                }
            }

            if (TopPathPoints == null)
            {
                Entity.topPoints = null;
            }
            else
            {
                Entity.topPoints = new List<ValueSet3<double>>();

                foreach (var point in TopPathPoints)
                {
                    Entity.topPoints.Add(point.AsValueSet3D());
                }
            }

            if (SideOffsets == null)
            {
                Entity.buildingOffsets = null;
            }
            else
            {
                Entity.buildingOffsets = new Dictionary<Directions3d, FxValue>(SideOffsets);
            }
        }

        /// <summary>
        /// True only when both point lists are null or empty; offsets are not considered.
        /// </summary>
        public bool IsEmpty()
        {
            return BasePathPoints.IsNullOrEmpty() && TopPathPoints.IsNullOrEmpty();
        }

        /// <summary>
        /// Builds a new polyline from an array copy on each call, so later edits to BasePathPoints
        /// do not alter paths already returned. Returns null when there are no points.
        /// </summary>
        public PolyLine3 GetBasePath()
        {
            if (!BasePathPoints.IsNullOrEmpty())
            {
                return new PolyLine3(BasePathPoints.ToArray());
            }
            return null;
        }

        public PolyLine3 GetTopPath()
        {
            if (!TopPathPoints.IsNullOrEmpty())
            {
                return new PolyLine3(TopPathPoints.ToArray());
            }
            return null;
        }

        /// <summary>
        /// Length of the path flattened to XY, which ignores Z. This is 0 when there is no base
        /// path.
        /// </summary>
        public double ProjectedBaseLength()
        {
            return GetBasePath()?.To2D().Length ?? 0;
        }

        /// <summary>
        /// Falls back to the base length when there are no top points. For example, a base length
        /// of 10 with no top path gives 10.
        /// </summary>
        public double ProjectedTopLength()
        {
            return GetTopPath()?.To2D().Length ?? ProjectedBaseLength();
        }

        /// <summary>
        /// The dictionary is changed in place, so SetValue never fires. The explicit notification
        /// is what reports the change. SideOffsets must not be null here.
        /// </summary>
        public void SetOffset(Directions3d side, FxValue? value)
        {
            if (value == null)
            {
                SideOffsets.Remove(side);
            }
            else
            {
                SideOffsets[side] = value.Value;
            }
            RaisePropertiesChanged(nameof(SideOffsets));
        }

        public FxValue? GetOffset(Directions3d side)
        {
            return SideOffsets.GetValueOrNull(side);
        }

        /// <summary>
        /// With no left offset (null, empty or zero), this is simply the first base point.
        /// Otherwise it is the point that many plan units along the path; a left offset of 1.5
        /// gives the point 1.5 units along.
        /// </summary>
        public Vector3? GetFirstBasePoint()
        {
            if (LeftOffset.IsNullOrEmptyOrZero())
            {
                return this.BasePathPoints?.FirstOrDefault();
            }

            return GetBasePointAtProjectedDistance(LeftOffset.Result(0));
        }

        /// <summary>
        /// Same rule as the base version, applied to the top path. It is null when there are no top
        /// points.
        /// </summary>
        public Vector3? GetFirstTopPoint()
        {
            if (LeftOffset.IsNullOrEmptyOrZero())
            {
                return this.TopPathPoints?.FirstOrDefault();
            }
            return GetTopPointAtProjectedDistance(LeftOffset.Result(0));
        }
        
        /// <summary>
        /// Measured from the start at the plan length minus the right offset. A plan length of 12
        /// with a right offset of 2 gives the point at 10.
        /// </summary>
        public Vector3? GetLastBasePoint()
        {
            if (RightOffset.IsNullOrEmptyOrZero())
            {
                return this.BasePathPoints?.LastOrDefault();
            }
            return GetBasePointAtProjectedDistance(this.ProjectedBaseLength() - RightOffset.Result(0));
        }

        /// <summary>
        /// Uses ProjectedTopLength, which may be the base length. Without top points,
        /// GetTopPointAtProjectedDistance still returns null.
        /// </summary>
        public Vector3? GetLastTopPoint()
        {
            if (RightOffset.IsNullOrEmptyOrZero())
            {
                return this.TopPathPoints?.LastOrDefault();
            }
            return GetTopPointAtProjectedDistance(ProjectedTopLength() - RightOffset.Result(0));
        }
        
        /// <summary>
        /// The distance here is along the 3D paths, not their plan projection. The height is top Z
        /// minus base Z: base Z 2 and top Z 5 give 3. Without a top path the result is 0. Without a
        /// base path, base Z counts as 0.
        /// </summary>
        public double GetHeightAtDistance(double distance)
        {
            var basePoint =  GetBasePath()?.PointAtDistance(distance).Z ?? 0;
            var topPoint =  GetTopPath()?.PointAtDistance(distance).Z;
            return (topPoint ?? basePoint) - basePoint;
        }

        /// <summary>
        /// When addLeftOffset is true and a left offset exists, it is added first, so the distance
        /// counts from the trimmed start rather than the first point.
        /// </summary>
        public double GetHeightAtProjectedDistance(double distance, bool addLeftOffset=false )
        {
            if (addLeftOffset)
            {
                if (LeftOffset.HasValue)
                {
                    distance += LeftOffset.Value;
                }
            }
            
            var basePoint =  GetBasePointAtProjectedDistance(distance)?.Z ?? 0;
            var topPoint =  GetTopPointAtProjectedDistance(distance)?.Z;
            return (topPoint ?? basePoint) - basePoint;
        }

        /// <summary>
        /// Returns null without a base path. The distance is measured along the plan projection,
        /// optionally shifted by the left offset.
        /// </summary>
        public Vector3? GetBasePointAtProjectedDistance(double distance, bool addLeftOffset= false)
        {
            var basePath = GetBasePath();
            if (basePath == null)
            {
                return null;
            }

            if (addLeftOffset)
            {
                if (LeftOffset.HasValue)
                {
                    distance += LeftOffset.Value;
                }
            }
            return basePath.PointAtProjectedDistance(distance);
        }

        /// <summary>
        /// Mirrors the base version for the top path and returns null when there are no top points.
        /// </summary>
        public Vector3? GetTopPointAtProjectedDistance(double distance, bool addLeftOffset = false)
        {
            var topPath = GetTopPath();
            if (topPath == null)
            {
                return null;
            }
            if (addLeftOffset)
            {
                if (LeftOffset.HasValue)
                {
                    distance += LeftOffset.Value;
                }
            }
            return topPath.PointAtProjectedDistance(distance);
        }

        /// <summary>
        /// Keeps the point's plan position and takes the base path there. There is no null check,
        /// so base points must exist.
        /// </summary>
        public Vector3 GetBasePointAt(Vector3 point)
        {
            var basePath = GetBasePath();

            return basePath.VerticalProject(point);
        }

        /// <summary>
        /// Top-path counterpart; top points must exist.
        /// </summary>
        public Vector3 GetTopPointAt(Vector3 point)
        {
            var topPath = GetTopPath();

            return topPath.VerticalProject(point);
        }

        /// <summary>
        /// Finds the base segment containing the vertical projection of the point and returns its
        /// angle from the XY plane. It returns 0 when no segment matches.
        /// </summary>
        public double GetBaseSlopeAt(Vector3 point)
        {
            var basePath = GetBasePath();

            var segment = basePath.SegmentAt(GetBasePointAt(point));

            if (segment == null)
            {
                return 0;
            }
            return segment.AngleFromXY();
        }

        /// <summary>
        /// Same as GetBaseSlopeAt but for the top path, again 0 when no segment matches.
        /// </summary>
        public double GetTopSlopeAt(Vector3 point)
        {
            var topPath = GetTopPath();

            var segment = topPath.SegmentAt(GetTopPointAt(point));

            if (segment == null)
            {
                return 0;
            }
            return segment.AngleFromXY();

        }

        /// <summary>
        /// The plan gap between the point and its projection onto the path's projected line is
        /// computed first. If that gap is at least 0.0001, the path is shifted by it so the point
        /// lies on the path's line in plan before the closest point is taken.
        /// </summary>
        public Vector3 ProjectToBasePath(Vector3 point, double offset=0)
        {
            var path = GetBasePath();

            var mov = (point.To2D() - path.ProjectedLine.Project(point.To2D())); 
            if (!mov.IsZero(0.0001))
            {
                path = path.Translate(mov.To3D());
            }

            var projectedPoint = path.ClosestPointTo(point);

            if (offset == 0)
            {
                return projectedPoint;
            }

            var dist = path.DistanceToPoint(projectedPoint) + offset;
            return path.PointAtDistance(dist);
        }

        /// <summary>
        /// Same shifting as ProjectToBasePath, but the point is projected vertically, keeping its
        /// XY and taking the path's Z there.
        /// </summary>
        public Vector3 VerticalProjectToBasePath(Vector3 point, double offset = 0)
        {
            var path = GetBasePath();

            var mov = (point.To2D() - path.ProjectedLine.Project(point.To2D())); 
            
            if (!mov.IsZero(0.0001))
            {
                path = path.Translate(mov.To3D());
            }

            var projectedPoint = path.VerticalProject(point);

            if (offset == 0)
            {
                return projectedPoint;
            }
            var dist = path.DistanceToPoint(projectedPoint) + offset;
            return path.PointAtDistance(dist);
        }

        /// <summary>
        /// Top-path counterpart of VerticalProjectToBasePath; top points must exist.
        /// </summary>
        public Vector3 VerticalProjectToTopPath(Vector3 point, double offset = 0)
        {
            var path = GetTopPath();
            
            var mov = (point.To2D() - path.ProjectedLine.Project(point.To2D())); 
            
            if (!mov.IsZero(0.0001))
            {
                path = path.Translate(mov.To3D());
            }

            var projectedPoint = path.VerticalProject(point);

            if (offset == 0)
            {
                return projectedPoint;
            }
            var dist = path.DistanceToPoint(projectedPoint) + offset;

            return path.PointAtDistance(dist);
        }

        /// <summary>
        /// A straight-line plan distance from the vertical projection to the first base point, not
        /// a length measured along the path.
        /// </summary>
        public double GetProjectedStartDistance(Vector3 point)
        {
            return this.GetBasePointAt(point).To2D()
                                     .DistanceTo(this.BasePathPoints.GetFirst()
                                                         .To2D());

        }

    }
}
