/*
 * Stores one face record per side of a bay and resolves each setting for a side through a chain of
 * fallbacks. The chain goes from the face's own options, to the parent bay's shared side options,
 * and then to global defaults on SettingsManager. Faces are found by their ParentSide through the
 * side indexer, and faces added to the collection are linked back to this list. Geometry queries
 * are derived from the parent bay's base segment for a side. Feature values are read through
 * GetOrCreateFace, so reading a feature can add a face for a side that had none.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using System;
using System.Linq;
using System.Collections.Specialized;
using Newtonsoft.Json;
namespace Ixrodor.Designer.Library
{
    public class BaySideSettings : EntityModelList<BayFace, BaySideData>
    {
        internal override void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.Items_CollectionChanged(sender, e);
            // NewItems is null for remove and reset actions, so only added or replacing items get
            // the parent link.
            if (e?.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    ((BayFace)item).SetParent(this);
                }
            }
        }
        /// <summary>
        /// The getter returns the first face whose ParentSide matches, or null. The setter stamps
        /// the side onto the face and appends it without removing any existing face for that side.
        /// Callers therefore check for null first, as AddAllFaces does, because a second face for
        /// the same side would be hidden behind the first.
        /// </summary>
        public BayFace this[LayoutSides side]
        {
            get { lock (Items) return Items.FirstOrDefault(x => x.ParentSide == side); }
            set 
            {
                value.ParentSide = side;
                lock (Items) Items.Add(value);
            }
        }
        public Bay ParentBay { get; set; }
        public virtual HorizontalOptions GetLedgerOptions(LayoutSides side)
        {
            return this[side]?.LedgerOptions ?? ParentBay?.SideOptions?.LedgerOptions;
        }
        public virtual HorizontalOptions GetGuardrailOptions(LayoutSides side)
        {
            return this[side]?.GuardrailOptions ?? ParentBay?.SideOptions?.GuardrailOptions;
        }
        public virtual HorizontalOptions GetBracketOptions(LayoutSides side)
        {
            return this[side]?.SideOptions?.BracketOptions ?? ParentBay?.SideOptions?.BracketOptions;
        }
        public virtual FallProtectionOptions GetFallProtectionOptions(LayoutSides side)
        {
            return this[side]?.SideOptions?.FallProtectionOptions ?? ParentBay?.SideOptions?.FallProtectionOptions;
        }
        public virtual BracingOptions GetBracingOptions(LayoutSides side)
        {
            return this[side]?.SideOptions?.BracingOptions ?? ParentBay?.SideOptions?.BracingOptions;
        }
        public virtual TieOptions GetTieOptions(LayoutSides side)
        {
            return this[side]?.SideOptions?.TieOptions ?? ParentBay?.SideOptions?.TieOptions;
        }
        public virtual HorizontalTypes GetLedgerType(LayoutSides side)
        {
            // The order of precedence is: the horizontal type derived from the face's ledger
            // material, then the face's explicit MaterialType, then the bay's shared ledger
            // MaterialType, then the global RunnerType.
            return MaterialHelper.GetHorizontalType(this[side]?.LedgerOptions?.Material) ?? this[side]?.LedgerOptions?.MaterialType ?? ParentBay?.SideOptions?.LedgerOptions?.MaterialType ?? SettingsManager.RunnerType;
        }
        public virtual HorizontalTypes GetGuardrailMaterialType(LayoutSides side)
        {
            var gr = MaterialHelper.GetHorizontalType(this[side]?.GuardrailOptions?.Material) ?? this[side]?.GuardrailOptions?.MaterialType ?? ParentBay?.SideOptions?.GuardrailOptions?.MaterialType;
            // A guardrail material or type set on the face or the bay wins outright, before any
            // derivation from the ledger.
            if (gr != null)
                return gr.Value;

            var ledger = GetLedgerType(side);
            // With nothing set, a Standard guardrail reuses the ledger type when the ledger is one
            // of the three crossbar types. Otherwise the type is converted from the guardrail
            // type, with GuardRail passed as the second argument.
            if (GetGuardrailType(side) == GuardrailType.Standard && (ledger == HorizontalTypes.CrossBar || ledger == HorizontalTypes.StillageCrossBar || ledger == HorizontalTypes.ViennaCrossBar))
                return ledger;            

            return MaterialHelper.ConvertToHorizontalType(GetGuardrailType(side), HorizontalTypes.GuardRail);
        }
        public virtual GuardrailType GetGuardrailType(LayoutSides side)
        {
            return this[side]?.SideOptions?.FallProtectionOptions?.GuardrailType ?? ParentBay?.GuardrailType ?? SettingsManager.GuardrailType;
        }
        public virtual ToeBoardType GetToeBoardType(LayoutSides side)
        {
            return this[side]?.SideOptions?.FallProtectionOptions?.ToeBoardType ?? ParentBay?.ToeBoardType ?? SettingsManager.ToeBoardType;
        }
        public virtual TieType GetTieType(LayoutSides side)
        {
            return this[side]?.SideOptions?.TieOptions?.TieType ?? ParentBay?.TieOptions?.TieType ?? SettingsManager.TieType;
        }
        public virtual BraceType GetBraceType(LayoutSides side)
        {
            return this[side]?.SideOptions?.BracingOptions?.BraceType ?? ParentBay?.VerticalBraceType ?? SettingsManager.BraceType;
        }
        public virtual HeadDirection GetBraceDirection(LayoutSides side)
        {
            // Unlike the neighbouring getters, this falls back to a fixed OutsideRow value rather
            // than to SettingsManager.
            return this[side]?.SideOptions?.BracingOptions?.VerticalBraceDirection ?? ParentBay?.VerticalBraceDirection ?? HeadDirection.OutsideRow;
        }
        public virtual Plane? GetPlane(LayoutSides side)
        {
            var s = GetBaseSegment(side);
            // The third point is A lowered by one unit on Z, so the plane is the vertical plane
            // through the base segment. The result is null when there is no parent bay or no
            // segment for the side.
            return s == null ? default(Plane?) : Plane.CreateFromVertices(s.A, s.B, s.A.OffsetZ(-1));
        }
        
        public virtual Segment3 GetBaseSegment(LayoutSides side)
        {
            return ParentBay?.GetSideBaseSegment(side);
        }
        public double GetXYAngle(LayoutSides side)
        {
            var seg = GetBaseSegment(side);
            // Returns 0 when no base segment exists; otherwise it takes the angle of the segment
            // projected into 2D.
            return seg == null ? 0 : seg.To2D().Angle(null, 1);
        }
        public Vector3? GetBaseMidPoint(LayoutSides side)
        {
            return GetBaseSegment(side)?.MidPoint();
        }
        public Vector3? GetBasePointAt(LayoutSides side, double amount)
        {
            return GetBaseSegment(side)?.PointAt(amount);
        }
        public bool HasAllFaces()
        {
            // Sides that are unset count as 0. The sides of all faces are combined and compared
            // with TransformLayout.AllLayoutSides.
            return Items.Select(x => x.ParentSide ?? 0).ToLayoutSidesEnum() == TransformLayout.AllLayoutSides;
        }
        /// <summary>
        /// Only the Left, Right, Ledger and Tie sides that are missing are filled in; existing
        /// faces are kept.
        /// </summary>
        public virtual void AddAllFaces()
        {
            if (this[LayoutSides.Left] == null)
                this[LayoutSides.Left] = new BayFace() { ParentSide = LayoutSides.Left, Index = LayoutSides.Left.GetItemIndex() };
            if (this[LayoutSides.Right] == null)
                this[LayoutSides.Right] = new BayFace() { ParentSide = LayoutSides.Right, Index = LayoutSides.Right.GetItemIndex() };
            if (this[LayoutSides.Ledger] == null)
                this[LayoutSides.Ledger] = new BayFace() { ParentSide = LayoutSides.Ledger, Index = LayoutSides.Ledger.GetItemIndex() };
            if (this[LayoutSides.Tie] == null)
                this[LayoutSides.Tie] = new BayFace() { ParentSide = LayoutSides.Tie, Index = LayoutSides.Tie.GetItemIndex() };
        }

        public virtual SideFeatureSettings FeatureSideSettings
        {
            get { return ParentBay?.SideFeatureSettings; }
        }
        protected virtual bool CanUseFallProtection(LayoutSides side)
        {
            // Fall protection is allowed only when the side is flagged as neither a loading side
            // nor a working side; null counts the same as false.
            return GetSideFeatureValue(SideFeature.LoadingSide, side).IsNullOrDefault() && GetSideFeatureValue(SideFeature.WorkingSide, side).IsNullOrDefault();
        }
        protected virtual bool CanUseToeBoard(LayoutSides side)
        {
            // Toe boards also require that the side has no netting.
            return CanUseFallProtection(side) && GetSideFeatureValue(SideFeature.Netting, side).IsNullOrDefault();
        }
        protected internal virtual bool? GetSideFeatureLocalValue(SideFeature feature, LayoutSides side)
        {
            // Reads the face's local value first, then the bay's shared side options; unlike
            // GetSideFeatureValue, it creates no face.
            return this[side]?.GetFeatureLocalValue(feature) ?? ParentBay?.SideOptions?.GetFeatureLocalValue(feature);
        }
        public virtual FeatureSides GetFeatureSides(SideFeature feature)
        {
            var sides = new FeatureSides();
            foreach (var side in TransformLayout.AllLayoutSides.ToList())
            {
                // A value set locally on an existing face wins. Otherwise GetSideFeatureValue
                // resolves the value, adding a face for the side if one is missing.
                var localValue = this[side]?.GetFeatureLocalValue(feature);
                if (localValue != null)
                {
                    sides[side] = localValue.Value;
                }
                else
                {
                    sides[side] = GetSideFeatureValue(feature, side);
                }
            }
            return sides;
        }
        public virtual BayFace GetOrCreateFace(LayoutSides side)
        {
            // The lock covers both the lookup and the add, so two threads cannot both create a
            // face for one side. The nested locks taken by the indexer on the same Items object
            // are re-entrant for the thread that holds this lock.
            lock (Items) return this[side] ?? (this[side] = new BayFace() { ParentSide = side, Index = side.GetItemIndex() });
        }
        protected internal bool? GetSideFeatureValue(SideFeature feature, LayoutSides side)
        {
            return GetOrCreateFace(side).GetFeatureValue(feature);
        }
        public virtual void SetFeatureSides(SideFeature feature, FeatureSides sides)
        {
            foreach (var side in TransformLayout.AllLayoutSides.ToList())
            {
                var newValue = sides[side];
                // The new value is compared with the current effective value, so only sides whose
                // value changes get a value written onto their face.
                var oldValue = GetSideFeatureValue(feature, side);
                if (oldValue != newValue)
                {
                    if (this[side] == null)
                    {
                        this[side] = new BayFace() { ParentSide = side };
                    }
                    this[side].SetFeatureValue(feature, newValue);
                }
            }
        }
        public virtual void ResetSideFeatures(SideFeature feature)
        {
            foreach (var side in TransformLayout.AllLayoutSides.ToList())
            {
                // Sides without a face are skipped; existing faces have the feature set to null.
                this[side]?.SetFeatureValue(feature, null);
            }
        }
    }
}
