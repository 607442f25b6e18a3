using System;
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Walls are kept in list order, and the path members treat that order as one polyline of base
    /// lines.
    /// </summary>
    public class WallList : CollectionModel<WallObject>
    {
        public WallList()
        {
        }
        
        public WallList(IEnumerable<WallObject> walls)
            : this()
        {
            AddItems(walls);
        }

        /// <summary>
        /// Gets whether all walls are perfectly aligned
        /// </summary>
        public bool IsCollinear => Project2D.IsLine(1);

        /// <summary>
        /// Gets whether all walls have proper convex joints
        /// </summary>
        public bool IsConvex => Project2D.IsConvex();

        /// <summary>
        /// Gets whether all walls connect to form a closed shape
        /// </summary>
        public bool IsClosed => Project2D.IsClosed();

        /// <summary>
        /// Gets the path of base line segments
        /// </summary>
        /// <value>The base line.</value>
        public IEnumerable<Segment3> GetBaseSegments()
        {
            return Items.Select(x => x.WallFace.BaseLine);
        }

        /// <summary>
        /// Gets the path of top line segments
        /// </summary>
        /// <value>The top line.</value>
        public IEnumerable<Segment3> GetTopSegments()
        {
            return Items.Select(x => x.WallFace.TopLine);
        }

        /// <summary>
        /// BasePath and TopPath build a new polyline on every access, so repeated queries rebuild
        /// it each time.
        /// </summary>
        public PolyLine3 BasePath => new PolyLine3(GetBaseSegments());

        public PolyLine3 TopPath => new PolyLine3(GetTopSegments());

        /// <summary>
        /// All 2D queries below go through this projection, which is recomputed from BasePath on
        /// each use.
        /// </summary>
        public PolyLine2 Project2D => BasePath.To2D();

        public IEnumerable<Vector3> BasePoints => BasePath.Points;

        public IEnumerable<Vector3> TopPoints => TopPath.Points;

        /// <summary>
        /// LINQ Max and Min throw InvalidOperationException when the list has no walls.
        /// </summary>
        public double MaxElevation => TopPoints.Max(x => x.Z);

        public double MinElevation => BasePoints.Min(x => x.Z);

        public double MaxHeight => Items.Max(x => x.WallFace.MaxHeight);

        public double MinHeight => Items.Min(x => x.WallFace.MinHeight);

        public IEnumerable<double> GetInternalAngles()
        {
            return Project2D.GetAngles();
        }

        /// <summary>
        /// The ratio is measured along the whole path, not along a single wall.
        /// </summary>
        public Vector3 GetBasePointAt(double ratio)
        {
            return BasePath.PointAt(ratio);
        }

        public Vector3 GetTopPointAt(double ratio)
        {
            return TopPath.PointAt(ratio);
        }

        public Vector3 GetBasePointAtDistance(double distance)
        {
            return BasePath.PointAtDistance(distance);
        }

        public Vector3 GetTopPointAtDistance(double distance)
        {
            return TopPath.PointAtDistance(distance);
        }

        /// <summary>
        /// These overloads snap the point onto the path; they do not interpret it as a ratio or a
        /// distance.
        /// </summary>
        public Vector3 GetBasePointAt(Vector3 point)
        {
            return BasePath.ClosestPointTo(point);
        }

        public Vector3 GetTopPointAt(Vector3 point)
        {
            return TopPath.ClosestPointTo(point);
        }

        /// <summary>
        /// Returns true if all the walls are flat
        /// </summary>
        public bool AllFlat()
        {
            return Items.All(x => x.IsFlatWall);
        }

        /// <summary>
        /// Returns true if all the walls are flat and all walls have same height and start elevation.
        /// </summary>
        /// <returns><c>true</c> if all flat and same height, otherwise <c>false</c>.</returns>
        public bool AllFlatAndSameHeight()
        {
            if (AllFlat())
            {
                // Exactly one group means every wall shares the same value. An empty list is
                // AllFlat but has zero groups, so it returns false.
                if (Items.GroupBy(x => x.StartElevation).Count() == 1)
                {
                    return Items.GroupBy(x => x.Height).Count() == 1;
                }
            }

            return false;
        }

        public IEnumerable<RelatedItem> GetRelatedStructures()
        {
            // Walls without related items are skipped; the predicate accepts every related
            // structure.
            return Items.Where(x => !x.RelatedItems.IsNullOrEmpty()).SelectMany(x => x.GetRelatedStructures(b => true));
        }

        /// <summary>
        /// Given a point, determine the distance to the closest joint
        /// </summary>
        /// <returns>The closest joint distance to.</returns>
        /// <param name="point">Distance measured from this point. </param>
        public double ClosestJointDistanceTo(Vector3 point)
        {
            // Returns 0 when no wall lies at the point, which is the same value a point exactly on
            // a joint gives.
            var walls = GetWallsAt(point);
            
            if (walls.IsNullOrEmpty())
            {
                return 0;
            }

            var result = double.MaxValue;
            
            foreach (var wall in walls)
            {
                // The distance is measured in XY to the nearer end of each wall's line. Example: a
                // point projecting 1.2 from A on a wall 5 long gives 1.2, and the smallest value
                // over all matching walls wins.
                var pointProjected = wall.WallFace.Line2D.Project(point.To2D());
                var dist = wall.WallFace.Line2D.A.DistanceTo(pointProjected).Min(wall.WallFace.Line2D.B.DistanceTo(pointProjected));
                
                if (dist < result)
                {
                    result = dist;
                }
            }
            
            return result;
        }

        /// <summary>
        /// Returns the walls at a particular XY point
        /// </summary>
        /// <returns>The wall at.</returns>
        /// <param name="point">Point.</param>
        public List<WallObject> GetWallsAt(Vector2 point)
        {
            var result = new List<WallObject>();

            // The point is first snapped onto the projected path, so a point beside the walls
            // still finds the nearest ones. Tolerance 1 lets a point at a joint match both walls
            // that meet there.
            var pointOnLine2D = Project2D.ClosestPointTo(point);
            
            foreach (var item in Items)
            {
                if (item.WallFace.Line2D.Contains(pointOnLine2D, 1))
                {
                    result.Add(item);
                }
            }
            
            return result;
        }

        public List<WallObject> GetWallsAt(Vector3 point)
        {
            return GetWallsAt(point.To2D());
        }

        public List<WallObject> GetWallsAt(double amount)
        {
            // Amount is a ratio along the projected path; GetWallsAtDistance takes a length
            // instead.
            return GetWallsAt(Project2D.PointAt(amount));
        }

        public List<WallObject> GetWallsAtDistance(double distance)
        {
            return GetWallsAt(Project2D.PointAtDistance(distance));
        }
        
        /// <summary>
        /// Returns the next straight walls from the given wall. This is any wall that continues the current wall
        /// without changing height or direction
        /// </summary>
        /// <returns>The straight walls.</returns>
        /// <param name="wall">Wall.</param>
        public IEnumerable<WallObject> GetNextStraightWalls(WallObject wall)
        {
            var result = new List<WallObject>();

            // IndexOf gives -1 for a wall not in the list, so the scan then starts at the first
            // wall.
            var startIndex = Items.IndexOf(wall) + 1;
            
            for (var i = startIndex; i < Items.Count; i++)
            {
                var item = Items[i];
                // The scan stops at the first wall whose start joint is missing or not collinear.
                if (item.StartJointInfo?.Collinear != true)
                {
                    break;
                }

                result.Add(item);
            }
            
            return result;
        }


        /// <summary>
        /// Connects the given walls by setting their internal wall links. This is needed for internal calculations.
        /// This method will not work if walls are incorrectly aligned.
        /// This method assumes all walls are being built in the same direction. In other words, it determines
        /// continuity based on the fact that any wall continues on the next wall's start point. If all walls are
        /// not constructed in the same direction (clockwise or counterclockwise) then continuity cannot be determined
        /// this way.
        /// </summary>
        /// <returns>The groups of continuous walls.</returns>
        /// <param name="sourceWalls">The list of walls to connect.</param>
        public static IEnumerable<IEnumerable<WallObject>> ConnectWalls(IEnumerable<WallObject> sourceWalls)
        {
            // A single wall comes back as its own group, and no connections are set on it.
            if (sourceWalls.IsNullOrEmpty() || sourceWalls.Count() == 1)
            {
                return new List<List<WallObject>>() { sourceWalls.ToList() };
            }
            
            var resultWall = sourceWalls.ToList();

            //cleanup... remove any wall collinear with this one (i.e. overlapping)

            var queue = sourceWalls.ToList();

            // Overlap cleanup. A wall whose 2D base line lies inside another's, within .01, is
            // dropped. Dropped walls are skipped as main walls, so of two identical walls the
            // earlier one is kept.
            foreach (var mainWall in sourceWalls.ToList())
            {
                if (!resultWall.Contains(mainWall))
                {
                    continue;
                }

                foreach (var otherWall in queue.Except(new List<WallObject>() { mainWall }).ToList())
                {
                    if (mainWall.BaseLine.To2D().Contains(otherWall.BaseLine.To2D(), .01))
                    {
                        resultWall.Remove(otherWall);
                    }
                }
            }

            WallObject wall = null;

            queue = resultWall.ToList();
            
            // Each wall is linked to every remaining wall it connects to. SetConnectedWall picks
            // the start or end side from the joint, and it is called both ways. The current wall
            // is removed first, so each pair is linked once.
            while (queue.IsNullOrEmpty() == false)
            {
                wall = queue.FirstOrDefault();
                queue.Remove(wall);

                //look for any other wall that connect to this one
                foreach (var currentWall in queue.Where(x => x.ConnectsTo(wall)))
                {
                    //we want any other wall that connects by having it's start point connected to our end point.
                    wall.SetConnectedWall(currentWall);
                    currentWall.SetConnectedWall(wall);    
                }
            }

            var groups = new List<List<WallObject>>();
            
            // The queue is ordered by ascending length. FirstOrDefault picks therefore favour
            // short walls, and LastOrDefault picks favour long ones.
            queue = resultWall.OrderBy(x => x.Length.Result()).ToList();
            
            // Start-wall priority: a wall with no joints, then a wall with no start joint (a chain
            // head), then a wall with straight joints nearest the origin, then the longest
            // horizontal flat wall, the longest horizontal wall, the longest flat wall, and
            // finally the shortest remaining wall.
            WallObject GetBestWall(IEnumerable<WallObject> walls)
            {
                //non-connected walls are the best to start
                var result = walls.FirstOrDefault(x => x.IsStandAloneWall());

                //hmmn.. no solo wall, find any that doesn't have connections
                if (result == null)
                {
                    result = walls.FirstOrDefault(x => x.StartJointInfo == null);
                }
                
                if (result == null)
                {
                    //straight non-angled and closer to the 0 point
                    result = walls.Where(x => x.StartJointInfo?.InsideAngle.Is0(1e-4) == true && x.EndJointInfo?.InsideAngle.Is0(1e-4) != false).OrderBy(x => x.StartPoint.Magnitude()).FirstOrDefault();

                    if (result == null)
                    {
                        result = walls.Where(x => x.IsHorizontal() && x.IsFlatWall).OrderBy(x => x.Length.Result()).LastOrDefault();    
                    }
                
                    if (result == null)
                    {
                        result = walls.Where(x => x.IsHorizontal()).OrderBy(x => x.Length.Result()).LastOrDefault();    
                    }
                    
                    if (result == null)
                    {
                        result = walls.Where(x => x.IsFlatWall).OrderBy(x => x.Length.Result()).LastOrDefault();
                    }

                    if (result == null)
                    {
                        result = walls.FirstOrDefault();
                    }
                }
                
                return result;
            }
            
            //find all the "continuous" walls. Do this by traversing the chain;

            var wallGroup = new List<WallObject>();
            
            // The first group is added before it is filled, so the result always holds at least
            // one list.
            groups.Add(wallGroup);
            
            wall = GetBestWall(queue);

            // The loop follows EndWall links. When the chain ends, or the next wall is already
            // grouped (as in a closed loop), a new group starts from the best remaining wall.
            do
            {
                wallGroup.Add(wall);
                queue.Remove(wall);

                //pick next, also don't pick if there is no next and queue is emtpy
                if (queue.IsNullOrEmpty() == false)
                {
                    if (wall.EndWall == null || queue.Contains(wall.EndWall) == false)
                    {
                        wall = GetBestWall(queue);
                        wallGroup = new List<WallObject>();
                        groups.Add(wallGroup);                
                    }
                    else
                    {
                        wall = wall.EndWall;
                    }
                }
            } while (queue.IsNullOrEmpty() == false);
            
            return groups;
        }
    }
}
