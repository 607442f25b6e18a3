/*
 * Holds the editable settings of a horizontal member (material identity, bay size, type, offsets
 * and a nested split configuration) and resolves them to a library Material. Values live in the
 * base class's store through GetValue and SetValue. MapFromEntity and MapToEntity copy them to and
 * from HorizontalOptionsData, converting SplitOptions recursively. Reading Material looks the part
 * up in DbContextManager's horizontals when it is not set, and GetMaterial searches by length
 * against BaySize. SetMaterial and ResetMaterial change MaterialId, PartNumber and Material
 * together. InheritFrom fills unset values from another instance and recurses into split options.
 */
using LiteDB;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    public class HorizontalOptions : OptionsEntityModelBase<HorizontalOptionsData>
    {
        public HorizontalOptions() { }

        protected HorizontalOptions(HorizontalOptionsData entity) : base(entity) { }

        protected HorizontalOptions(HorizontalOptions other) : base(other) { }

        /// <summary>
        /// Null in gives null out, so a missing nested entity stays absent instead of becoming an
        /// empty options object.
        /// </summary>
        public static HorizontalOptions CreateFrom(HorizontalOptionsData entity)
        {
            return entity == null ? null : new HorizontalOptions(entity);
        }

        public static HorizontalOptions CreateFrom(HorizontalOptions other)
        {
            return other == null ? null : new HorizontalOptions(other);
        }

        /// <summary>
        /// Copies through the protected copy constructor, so the clone's exact semantics come from
        /// the base class.
        /// </summary>
        public HorizontalOptions Clone()
        {
            return CreateFrom(this);
        }

        /// <summary>
        /// Narrows the base parent; yields null when the parent is not a HorizontalOptions.
        /// </summary>
        public new HorizontalOptions ParentOptions
        {
            get => base.ParentOptions as HorizontalOptions;
            set => base.ParentOptions = value;
        }

        public ObjectId MaterialId
        {
            get => GetValue<ObjectId>(false);
            set => SetValue(value);
        }

        public string PartNumber
        {
            get => GetValue<string>(false);
            set => SetValue(value);
        }

        public HorizontalTypes? MaterialType
        {
            get => GetValue<HorizontalTypes?>(true);
            set => SetValue(value);
        }

        public FxValue? BaySize
        {
            get => GetValue<FxValue?>(true);
            set => SetValue(value);
        }

        public int? BaseNodeOffset
        {
            get => GetValue<int?>(true);
            set => SetValue(value);
        }

        public FxValue? BaseOffset
        {
            get => GetValue<FxValue?>(true);
            set => SetValue(value);
        }

        public LayoutPosition? SplitSide
        {
            get => GetValue<LayoutPosition?>(true);
            set => SetValue(value);
        }

        public HorizontalOptions SplitOptions
        {
            get => GetValue<HorizontalOptions>(true);
            set => SetChildValue(value);
        }

        /// <summary>
        /// A stored null falls through to SetAndGetMaterial, so reading this property can query the
        /// material database and assign the result.
        /// </summary>
        public Material Material
        {
            get => GetValue<Material>(true) ?? SetAndGetMaterial();
            set => SetValue(value);
        }

        /// <summary>
        /// An explicit BaySize wins over the material's own length; setting Length writes BaySize
        /// only and leaves the material untouched.
        /// </summary>
        public FxValue? Length
        {
            get => BaySize ?? Material?.Length;
            set => BaySize = value;
        }

        /// <summary>
        /// Own values are assigned before the base mapping runs; the nested split entity becomes a
        /// separate HorizontalOptions through CreateFrom.
        /// </summary>
        public override void MapFromEntity(HorizontalOptionsData entity)
        {
            MaterialId = entity.materialId;
            PartNumber = entity.partNo;
            MaterialType = entity.materialType;
            BaySize = entity.baySize;
            BaseNodeOffset = entity.nodeOffset;
            BaseOffset = entity.offset;
            SplitSide = entity.splitSide;
            SplitOptions = CreateFrom(entity.splitOptions);

            base.MapFromEntity(entity);
        }

        /// <summary>
        /// The base mapping runs first, then each value is copied onto Entity; the split child
        /// produces its own entity or null.
        /// </summary>
        public override void MapToEntity()
        {
            base.MapToEntity();

            Entity.materialId = GetProperty(() => MaterialId);
            Entity.partNo = GetProperty(() => PartNumber);
            Entity.baySize = GetProperty(() => BaySize);
            Entity.materialType = GetProperty(() => MaterialType);
            Entity.nodeOffset = GetProperty(() => BaseNodeOffset);
            Entity.offset = GetProperty(() => BaseOffset);
            Entity.splitSide = GetProperty(() => SplitSide);
            Entity.splitOptions = GetProperty(() => SplitOptions)?.MapAndGetEntity();
        }

        /// <summary>
        /// Values already set here win; only null values are taken from other. Material itself is
        /// not copied, but the inherited MaterialId and PartNumber let the lookup find it later.
        /// </summary>
        public void InheritFrom(HorizontalOptions other)
        {
            if (other == null)
            {
                return;
            }

            MaterialId = MaterialId ?? other.MaterialId;
            PartNumber = PartNumber ?? other.PartNumber;
            MaterialType = MaterialType ?? other.MaterialType;
            BaySize = BaySize ?? other.BaySize;
            BaseNodeOffset = BaseNodeOffset ?? other.BaseNodeOffset;
            BaseOffset = BaseOffset ?? other.BaseOffset;
            SplitSide = SplitSide ?? other.SplitSide;
            // A split child is created here only when other has one to merge from.
            if (other.SplitOptions != null)
            {
                GetSplitOptions().InheritFrom(other.SplitOptions);
            }
        }

        public override bool IsEmpty()
        {
            // Because && binds tighter than ||, this is true when the base reports empty or when
            // size, material id and part number are all absent.
            return base.IsEmpty() || BaySize == null && MaterialId == null && PartNumber.IsNullOrEmpty();
        }

        /// <summary>
        /// A resolved material decides first; MaterialType is consulted only when no material can
        /// be found.
        /// </summary>
        public bool IsTube()
        {
            if (Material != null)
            {
                return Material.IsTube();
            }

            return MaterialType == HorizontalTypes.Tube;
        }

        public HorizontalTypes GetMaterialTypeOrDefault()
        {
            return MaterialType ?? AppSettings.Default.RunnerType;
        }

        #region Material/Length Handling

        /// <summary>
        /// Returns null without a lookup when there is no part number. The first horizontal
        /// matching the id or part number is taken. If BaySize is set and that match is not within
        /// 50 of it, a same part number match within 10 is tried, keeping the first match when none
        /// qualifies.
        /// </summary>
        private Material SetAndGetMaterial()
        {
            if (PartNumber.IsNullOrEmpty())
            {
                return null;
            }

            var material = DbContextManager.Default.MaterialLookup.AllHorizontals.FirstOrDefault(x => x.Id == MaterialId || x.PartNumberEquals(PartNumber));

            if (BaySize != null)
            {
                if (material == null || !material.LengthEquals(BaySize.Value, 50))
                {
                    material = DbContextManager.Default.MaterialLookup.AllHorizontals
                        .FirstOrDefault(x => x.PartNumberEquals(PartNumber) && x.LengthEquals(BaySize.Value, 10)) ?? material;
                }
            }

            Material = material;
            return material;
        }

        /// <summary>
        /// The tuple converts to MaterialLengthPair; the length is carried only for tubes and is
        /// default otherwise.
        /// </summary>
        public MaterialLengthPair GetMaterialLengthPair()
        {
            return (Material, IsTube() ? BaySize : default);
        }

        /// <summary>
        /// Returns a candidate without assigning it to this instance; the only side effect is
        /// clearing a mismatched material.
        /// </summary>
        public Material GetMaterial(IEnumerable<Material> sourceMats, HorizontalTypes? replacementType = null, IntervalD tol = null)
        {
            // The current material is kept only when its horizontal type equals an explicitly set
            // MaterialType.
            if (Material != null && MaterialType != null && MaterialHelper.GetHorizontalType(Material) == MaterialType.Value)
            {
                return Material;
            }

            if (Material != null)
            {
                // Clears id, part number and material while keeping BaySize and MaterialType, so
                // IsTube below falls back to MaterialType.
                ResetMaterial(null, null);
            }

            if (BaySize == null)
            {
                return null;
            }

            var target = BaySize.Result(0);

            if (tol == null)
            {
                // Tubes accept a target from 100 below to 500 above; other types use
                // IntervalD._1in.
                tol = IsTube() ? new IntervalD(-100, 500) : IntervalD._1in;
            }

            Material material = null;
            var type = MaterialType ?? AppSettings.Default.RunnerType;

            if (type == HorizontalTypes.Bench)
            {
                // Bench has no catalogue of its own here and is looked up under the enum's default
                // value.
                type = default;
            }

            IEnumerable<Material> mats = DbContextManager.Default.MaterialLookup[type];
            material = MaterialHelper.GetMaterialByLength(mats, target, tol);

            if (material == null && MaterialType == HorizontalTypes.Tube)
            {
                // A tube with no nominal match is retried on actual length within 304.8 to 1000.
                material = MaterialHelper.GetMaterialByActualLength(mats, target, new IntervalD(304.8, 1000));
            }

            if (material == null && type == HorizontalTypes.Runner)
            {
                // Runners with no match fall back to trusses of the same length.
                mats = DbContextManager.Default.MaterialLookup.Trusses;
                material = MaterialHelper.GetMaterialByLength(mats, BaySize.Result(0), tol);
            }

            if (material != null)
            {
                return material;
            }

            // sourceMats is only consulted when a replacement type is given; types are matched as
            // flags, so replacementType can cover several kinds.
            if (replacementType != null)
            {
                mats = sourceMats.Where(x => replacementType.Value.HasFlag(x.GetHorizontalType()));
                material = MaterialHelper.GetMaterialByLength(mats, BaySize.Result(0), tol);

                if (material == null && replacementType.Value.HasFlag(HorizontalTypes.Tube))
                {
                    tol = new IntervalD(-100, 500);
                    // Prefers a tube within 100 below to 1000 above the target, otherwise the
                    // longest tube by ActualOrLength.
                    Material lastTube = MaterialHelper.GetMaterialByLength(DbContextManager.Default.MaterialLookup.Tubes, target, new IntervalD(-100, 1000)) ??
                                        DbContextManager.Default.MaterialLookup.Tubes.OrderBy(x => x.ActualOrLength.Result()).LastOrDefault();

                    material = lastTube;
                }
            }

            return material;
        }

        public void SetMaterial(MaterialLengthPair material, bool changeType = false)
        {
            SetMaterial(material.Material, material.Length, changeType);
        }

        /// <summary>
        /// A null material clears id, part number and Material together.
        /// </summary>
        public void SetMaterial(Material material, FxValue? newSize = null, bool changeType = false)
        {
            MaterialId = material?.Id;
            PartNumber = material?.PartNumber;
            Material = material;

            if (material != null)
            {
                // The type is overwritten when asked, or filled in when unset and the material has
                // no variable length.
                if (changeType || (MaterialType == null && !MaterialHelper.HasVariableLength(material)))
                {
                    MaterialType = MaterialHelper.GetHorizontalType(material);
                }
            }

            // An explicit size always wins; otherwise BaySize may be replaced by the material's
            // length, and a non-tube size within 25 of it is kept.
            if (!newSize.IsNullOrEmpty())
            {
                BaySize = newSize;
            }
            else if (material != null && (BaySize.IsNullOrEmpty() || (!material.IsTube() && !material.Length.IsEq(BaySize, 25))) || (
                material.IsTube() && !material.Length.IsEq(BaySize, material.ActualLengthDiff())))
            {
                BaySize = material.Length;
            }
        }

        /// <summary>
        /// Null arguments keep the current size and type, which is how GetMaterial clears the
        /// material without losing its search inputs.
        /// </summary>
        public void ResetMaterial(FxValue? newSize = null, HorizontalTypes? newType = null)
        {
            MaterialId = null;
            PartNumber = null;
            Material = null;

            if (newSize != null)
            {
                BaySize = newSize;
            }

            if (newType != null)
            {
                MaterialType = newType;
            }
        }

        public void ResetMaterial(bool resetSize, bool resetType)
        {
            MaterialId = null;
            PartNumber = null;
            Material = null;

            if (resetSize)
            {
                BaySize = null;
            }

            // Truss is kept even when a type reset is requested.
            if (resetType && MaterialType != HorizontalTypes.Truss)
            {
                MaterialType = null;
            }
        }

        #endregion

        /// <summary>
        /// Creates and stores an empty child on first use, so callers can write split settings
        /// without checking for null.
        /// </summary>
        public HorizontalOptions GetSplitOptions()
        {
            return GetProperty(() => SplitOptions) ?? (SplitOptions = new HorizontalOptions());
        }

        /// <summary>
        /// Produces text such as Horizontal {formula | material text}; the material is preferred
        /// over the type, and reading it can trigger the database lookup.
        /// </summary>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();
            builder.Append("Horizontal {");

            if (BaySize != null)
            {
                builder.Append(BaySize.DisplayFormula());
            }

            if (Material != null)
            {
                builder.Append(" | ");
                builder.Append(Material.DisplayText);
            }
            else if (MaterialType != null)
            {
                builder.Append(" | ");
                builder.Append(MaterialType);
            }

            builder.Append("}");

            return builder.ToString();
        }
    }
}
