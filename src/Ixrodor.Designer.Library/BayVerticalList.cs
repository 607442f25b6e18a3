/*
 * Keeps a bay's vertical posts, one per layout corner, and works out which corners carry a
 * vertical feature. A feature value is looked up on the corner's vertical first, then in the
 * parent bay's options, then in the system options. Newly added verticals are linked to ParentBay
 * when the collection changes. Point maps are built in a fixed corner order. Rotate and Translate
 * move every vertical and then recompute level nodes through ResetTransforms.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
	public class BayVerticalList : EntityModelList<BayVertical, BayVerticalData>
    {
        /// <summary>
        /// Runs the base handling first, then links each new item to ParentBay. Items added while
        /// ParentBay is null stay unlinked, and removed items are not touched here.
        /// </summary>
        internal override void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.Items_CollectionChanged(sender, e);
            if (e?.NewItems != null && ParentBay != null)
            {
                foreach (var item in e.NewItems)
                {
                    ((BayVertical)item).SetParentBay(ParentBay);
                }
            }
        }

		/// <summary>
		/// The getter returns the first vertical at the corner, or null. The setter stamps the
		/// corner and appends the value without removing any vertical already at that corner, so
		/// the getter keeps returning the earlier one.
		/// </summary>
		public BayVertical this[LayoutCorners corner]
        {
            get { return Items.FirstOrDefault(x => x.ParentCorner == corner); }
            set
            {
                value.ParentCorner = corner;
                Items.Add(value);
            }
        }

        /// <summary>
        /// A side resolves to the first corner of its corner pair, so it reads and writes the same
        /// vertical as that corner.
        /// </summary>
        public BayVertical this[LayoutSides side]
        {
            get { return Items.FirstOrDefault(x => x.ParentCorner == side.GetLayoutCorners().Item1); }
            set
            {
                value.ParentCorner = side.GetLayoutCorners().Item1;
                Items.Add(value);
            }
        }

        public Bay ParentBay { get; set; }
		/// <summary>
		/// Returns null only when the vertical, the bay options and the system options all give no
		/// value for the feature.
		/// </summary>
		protected internal bool? GetFeatureValue(LayoutCorners corner, VerticalFeature feature)
        {
            return
                this[corner]?.GetFeatureValue(feature)
                                     ?? ParentBay?.VerticalOptions?.GetFeatureValue(feature)
                                     ?? DbContextManager.Default.SystemOptions?.VerticalOptions?.GetFeatureValue(feature);
        }

        /// <summary>
        /// Builds a flag set from every corner whose resolved value is true. For example, true at
        /// TopLeft and BottomLeft yields TopLeft|BottomLeft.
        /// </summary>
        public LayoutCorners GetFeatureSides(VerticalFeature feature)
        {
            var results = (LayoutCorners)0;
            foreach (var corner in TransformLayout.AllLayoutCorners.ToList())
            {
                var featureValue = GetFeatureValue(corner, feature);
                // An unset BaseJack counts as true only when a parent bay exists and is not a
                // bracket bay. With no parent it stays unset and the corner is left out.
                if (!featureValue.HasValue && feature == VerticalFeature.BaseJack)
                {
                    //Jacks are added on non-bracket bays
                    if (ParentBay?.IsBracketBay == false)
                    {
                        featureValue = true;
                    }
                }
                if (featureValue == true)
                {
                    results = results.AddFlag<LayoutCorners>(corner);
                }
            }

            return results;
        }

        /// <summary>
        /// Writes an explicit value only where the effective value differs from the request,
        /// creating a vertical when the corner has none. The explicit value then overrides the
        /// fallback chain.
        /// </summary>
        public void SetFeatureSides(VerticalFeature feature, LayoutCorners corners)
		{
            foreach (var corner in TransformLayout.AllLayoutCorners.ToList())
			{
                var hasFeature = corners.HasFlag(corner);
				// GetFeatureSides is recomputed for each corner, so values written for earlier
				// corners are included.
				if (GetFeatureSides(feature).HasFlag(corner) != hasFeature)
				{
					if (this[corner] == null)
					{
                                this[corner] = new BayVertical { ParentCorner = corner };
					}
						this[corner].SetFeatureValue(feature, hasFeature);
				}
			}
        }

        public IEnumerable<BayVertical> ActiveItems()
        {
            return GetOrderedVerticals().Where(x => !x.Skip);        
		}

		/// <summary>
		/// Returns null when no vertical sits at the corner.
		/// </summary>
		public Vector3? GetBasePoint(LayoutCorners corner) => this[corner]?.BasePoint;

		/// <summary>
		/// Either end of the returned pair may be null.
		/// </summary>
		public (BayVertical start, BayVertical end) GetSideVerticals(LayoutSides side)
		{
			var corners = side.GetLayoutCorners();
			var start = this[corners.Item1];
			var end = this[corners.Item2];
			return (start, end);
		}

        /// <summary>
        /// Does nothing with no items or no parent. Otherwise each vertical recalculates its level
        /// nodes with the flag set to true.
        /// </summary>
        protected internal void ResetTransforms()
        {
			if (Items.Count == 0 || ParentBay == null)
			{
				return;		
			}
            foreach (var vertical in Items)
            {
                vertical.GetBayLevelsNumNodes(true);
			}
        }

		/// <summary>
		/// The fixed order is BottomRight, TopRight, TopLeft, BottomLeft, with missing corners
		/// dropped. Each corner appears at most once, so the dictionary builders below get distinct
		/// keys.
		/// </summary>
		public IEnumerable<BayVertical> GetOrderedVerticals()
		{
			return new List<BayVertical> { this[LayoutCorners.BottomRight], this[LayoutCorners.TopRight], this[LayoutCorners.TopLeft], this[LayoutCorners.BottomLeft] }.FilterNulls();		
		}

		public Dictionary<LayoutCorners, Vector3> GetBasePoints()
        {
            return GetOrderedVerticals().ToDictionary(x => x.ParentCorner.Value, y => y.BasePoint);
        }

		public Dictionary<LayoutCorners, Vector3> GetBottomEndPoints()
        {
            return GetOrderedVerticals().ToDictionary(x => x.ParentCorner.Value, y => y.BottomEnd);
        }

        public Dictionary<LayoutCorners, Vector3> GetFirstNodePoints()
        {
            return GetOrderedVerticals().ToDictionary(x => x.ParentCorner.Value, y => y.BottomNode);
        }

		public Dictionary<LayoutCorners, Vector3> GetTopNodePoints()
        {
            return GetOrderedVerticals().ToDictionary(x => x.ParentCorner.Value, y => y.TopNode);
        }

        public Dictionary<LayoutCorners, Vector3> GetTopEndPoints()
        {
            return GetOrderedVerticals().ToDictionary(x => x.ParentCorner.Value, y => y.TopEnd);
        }

        public Dictionary<LayoutCorners, Vector3> GetBaseJackPoints()
        {
            return GetOrderedVerticals().ToDictionary(x => x.ParentCorner.Value, y => y.GetBaseJackBottom());
        }

        public Dictionary<LayoutCorners, Vector3> GetHeaderTopPoints()
        {
            return GetOrderedVerticals().ToDictionary(x => x.ParentCorner.Value, y => y.GetHeaderTop());
        }

        /// <summary>
        /// Groups base points by their rounded 2D position and orders the groups smallest first.
        /// Each group contributes its first point. With group sizes 1, 1, 2 and minCount 4, three
        /// points come back, and Take(1) from the first group adds its point again.
        /// </summary>
        public IEnumerable<Vector3> GetUniqueBasePoints(int minCount = 0, int tolerance = 1)
        {
            var results = GetOrderedVerticals().Select(x => x.BasePoint)
            .GroupBy(x => x.To2D().RoundBy(tolerance))
            .OrderBy(x => x.Count());
            if (minCount > results.Count())
            {
                var start = results.Select(x => x.FirstOrDefault()).ToList();
                start.AddRange(results.FirstOrDefault().Take(minCount - start.Count).ToList());
                return start;
            }
            return results.Select(x => x.FirstOrDefault());
        }

		/// <summary>
		/// Returns 0 when either end vertical or its base point is missing.
		/// </summary>
		public double GetDistance(LayoutSides side)
		{
			var corners = side.GetLayoutCorners();
			var start = this[corners.Item1];
			var end = this[corners.Item2];
			if (start?.BasePoint != null && end?.BasePoint != null)
			{
				return start.BasePoint.DistanceTo(end.BasePoint);
			}
			return 0d;
		}

		/// <summary>
		/// Returns null when either end is missing.
		/// </summary>
		public Segment3 GetSideBaseSegment3D(LayoutSides side)
		{
			var corners = side.GetLayoutCorners();
			var start = this[corners.Item1];
			var end = this[corners.Item2];
			if (start?.BasePoint != null && end?.BasePoint != null)
			{
                return new Segment3(start.BasePoint, end.BasePoint);
            }
			return null;
        }

        public void Rotate(double radians, Vector3 centerPoint)
        {
            foreach(var v in Items)
            {
                v.Rotate(radians, centerPoint);            
            }
            ResetTransforms();
        }

        public void Translate(Vector3 offset)
        {
            foreach (var v in Items)
            {
                v.Translate(offset);
            }
            ResetTransforms();
        }

        /// <summary>
        /// For a connector bay, drops active verticals whose side is collapsed. A vertical without
        /// a side is tested as the enum's default value.
        /// </summary>
        public virtual IEnumerable<BayVertical> GetSupportVerticals()
        {
            if (ParentBay is ConnectorBay conBay)
            {
                var removeSides = conBay.GetCollapsedSides();
                return
                    removeSides.IsNullOrEmpty() ? ActiveItems() : 
	                    ActiveItems().Where(x => !removeSides.Contains(x.ParentSide.GetValueOrDefault()));
            }
            return ActiveItems();
        }
    }
}
