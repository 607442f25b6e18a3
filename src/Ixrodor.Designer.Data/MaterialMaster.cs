/*
 * Holds a built-in stock catalogue of materials (tubes, transoms, braces, planks, toe boards and a
 * gate) as MaterialData entries, with shared dimensions used to derive effective lengths. Each
 * catalogue builder returns a fresh list, and GetAllStockMaterials merges several of them.
 * GetMatDiff uses reflection to report field-level differences between two materials.
 * GetHypotenuse turns a width and height into a diagonal length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    public partial class MaterialMaster
    {
        public static readonly string MatIdPrefix = "~";
        /// <summary>
        /// Unlike the readonly members around it, this part number is a mutable static field, so
        /// any assignment changes it for every later reader.
        /// </summary>
        public static string WarningPartNo = "WARNING";

        /// <summary>
        /// These shared dimensions are FxValue values parsed from strings that include a unit, such
        /// as "1.9in" or "5 in". CupDia and RingDia are subtracted from nominal lengths in the
        /// catalogue below.
        /// </summary>
        public static readonly FxValue TubeSize = "1.9in";
        public static readonly FxValue RingDia = "5 in";
        public static readonly FxValue CupDia = "3 in";
        public static readonly FxValue PlankWidth = "9.5 in";

        /// <summary>
        /// Builds the metric cup-system catalogue. Each call creates new MaterialData objects, all
        /// tagged SystemTypes.Cup, so a caller may modify the returned list without affecting later
        /// calls.
        /// </summary>
        static List<MaterialData> GetMetricCupTypeMaterials()
        {
            List<MaterialData> result = new List<MaterialData>();
            SystemTypes systemType = SystemTypes.Cup;
            // Base size for the loading bay gate, whose width and height are each twice this size
            // less 50.
            FxValue size = "500mm";

            // Horizontals and mid transoms set actualLength to the nominal length minus the cup
            // diameter, e.g. 1300 - CupDia for the 1.3m piece, while length keeps the nominal
            // 1300mm.
            result.Add(new MaterialData
            {
                partNo = "CHM130",
                description = "Horizontal 1.3m (4'3.2\")",
                length = (FxValue)"1300mm",
                actualLength = 1300 - CupDia,
                weight = (FxValue)"4.9kg",
                width = TubeSize,
                materialGroup = MaterialGroup.Tube_Group,
                systems = systemType,
            });
            result.Add(new MaterialData
            {
                partNo = "CHM250",
                description = "Horizontal 2.5m (8'2\")",
                length = (FxValue)"2500mm",
                actualLength = 2500 - CupDia,
                weight = (FxValue)"9.5kg",
                width = TubeSize,
                materialGroup = MaterialGroup.Tube_Group,
                systems = systemType,
            });
            result.Add(new MaterialData
            {
                partNo = "CMTM130",
                description = "Mid Transom 1.3m (4'3.2\")",
                length = (FxValue)"1300mm",
                actualLength = 1300 - CupDia,
                weight = (FxValue)"5.5kg",
                width = TubeSize,
                materialGroup = MaterialGroup.Transom_Group,
                systems = systemType,
            });
            result.Add(new MaterialData
            {
                partNo = "CMTM250",
                description = "Mid Transom 2.5m (8'2\")",
                length = (FxValue)"2500mm",
                actualLength = 2500 - CupDia,
                weight = (FxValue)"16.5kg",
                width = TubeSize,
                materialGroup = MaterialGroup.Transom_Group,
                systems = systemType,
            });
            // A brace's actualLength is the diagonal of its width and height: sqrt(2500² + 2000²)
            // ≈ 3201.6, stored as 3202mm. The 2.5 x 1.5m brace below gives sqrt(2500² + 1500²) ≈
            // 2915.5, stored as 2916mm.
            result.Add(new MaterialData
            {
                partNo = "CFBM2520",
                description = "Vertical Brace 2.5 x 2.0m",
                length = (FxValue)"2500mm",
                actualLength = (FxValue)"3202mm",
                height = (FxValue)"2m",
                weight = (FxValue)"11.5kg",
                width = (FxValue)"2500mm",
                materialGroup = MaterialGroup.ShearBrace_Group,
                systems = systemType,
            });
            result.Add(new MaterialData
            {
                partNo = "CFBM2515",
                description = "Vertical Brace 2.5 x 1.5m",
                length = (FxValue)"2500mm",
                actualLength = (FxValue)"2916mm",
                height = (FxValue)"1500mm",
                weight = (FxValue)"10.7kg",
                width = (FxValue)"2500mm",
                materialGroup = MaterialGroup.ShearBrace_Group,
                systems = systemType,
            });
            // Steel planks and steel toe boards have an actualLength 50mm shorter than nominal
            // (1300 → 1250, 2500 → 2450), while the wood toe boards below keep the full length.
            result.Add(new MaterialData
            {
                partNo = "CSPM130",
                description = "Steel Plank 1.3m",
                length = (FxValue)"1300mm",
                actualLength = (FxValue)"1250mm",
                weight = (FxValue)"9.1kg",
                width = (FxValue)"9in",
                height = (FxValue)"40.0mm",
                materialGroup = MaterialGroup.Plank_Group,
                systems = systemType,
            });
            result.Add(new MaterialData
            {
                partNo = "CSPM250",
                description = "Steel Plank 2.5m",
                length = (FxValue)"2500mm",
                actualLength = (FxValue)"2450mm",
                weight = (FxValue)"17.5kg",
                width = (FxValue)"9in",
                height = (FxValue)"40.0mm",
                materialGroup = MaterialGroup.Plank_Group,
                systems = systemType,
            });
            result.Add(new MaterialData
            {
                partNo = "CSTM130",
                description = "Steel ToeBoard 1.3m",
                length = (FxValue)"1300.0mm",
                actualLength = (FxValue)"1250mm",
                weight = (FxValue)"12.25kg",
                width = (FxValue)"25.4mm",
                height = (FxValue)"10cm",
                materialGroup = MaterialGroup.ToeBoard_Group,
                systems = systemType,
            });
            result.Add(new MaterialData
            {
                partNo = "CSTM250",
                description = "Steel ToeBoard 2.5m",
                length = (FxValue)"2500mm",
                actualLength = (FxValue)"2450mm",
                weight = (FxValue)"24.5kg",
                width = (FxValue)"25.4mm",
                height = (FxValue)"10cm",
                materialGroup = MaterialGroup.ToeBoard_Group,
                systems = systemType,
            });
            result.Add(new MaterialData
            {
                partNo = "CWTM130",
                description = "Wood ToeBoard 1.3m",
                length = (FxValue)"1300mm",
                actualLength = (FxValue)"1300mm",
                weight = (FxValue)"12.5kg",
                width = (FxValue)"25.4mm",
                height = (FxValue)"10cm",
                materialGroup = MaterialGroup.ToeBoard_Wood_Group,
                systems = systemType,
            });
            result.Add(new MaterialData
            {
                partNo = "CWTM250",
                description = "Wood ToeBoard 2.5m",
                length = (FxValue)"2500mm",
                actualLength = (FxValue)"2500mm",
                weight = (FxValue)"24.5kg",
                width = (FxValue)"25.4mm",
                height = (FxValue)"10cm",
                materialGroup = MaterialGroup.ToeBoard_Wood_Group,
                systems = systemType,
            });
            // The gate's length is 8ft. Its actualLength starts from 8 × 304.8 = 2438.4, the same
            // length in millimetres, and subtracts RingDia rather than CupDia.
            result.Add(new MaterialData
            {
                partNo = "CTLBG80",
                description = "Loading Bay Gate 2.4m (8'0\")",
                length = (FxValue)"8ft",
                actualLength = 8 * 304.8 - RingDia,
                weight = (FxValue)"30.0kg",
                width = (FxValue)size * 2 - 50,
                height = (FxValue)size * 2 - 50,
                materialGroup = MaterialGroup.LadderBay_Group,
                systems = systemType,
            });

            // use inactive as default
            result.ForEach(m => m.active = false);

            return (result);
        }

        /// <summary>
        /// Merges four catalogue builders in call order; the metric cup list above is not among
        /// them. Enumerable.Union drops entries that are equal under MaterialData's equality and
        /// keeps the first occurrence.
        /// </summary>
        internal static List<MaterialData> GetAllStockMaterials()
        {
            return GetGenericMaterials().Union(GetCupTypeMaterials()).Union(GetRingTypeMaterials()).Union(GetKwikStageMaterials()).ToList();
        }

        /// <summary>
        /// Returns a map from field name to (mat1 value, mat2 value) for each public field whose
        /// values differ, so an empty map means no public field differs. Properties are not
        /// examined, because only Type.GetFields is used.
        /// </summary>
        internal static Dictionary<string, Tuple<object, object>> GetMatDiff(MaterialData mat1, MaterialData mat2)
        {
            Dictionary<string, Tuple<object, object>> result = new Dictionary<string, Tuple<object, object>>();

            // Fields are taken from mat1's runtime type. So mat1 must not be null, and mat2 must
            // be an instance of that type or GetValue throws.
            var fields = mat1.GetType().GetFields();
            foreach (var field in fields)
            {
                var val1 = field.GetValue(mat1);
                var val2 = field.GetValue(mat2);
                // object.Equals handles null on either side and compares boxed value types by
                // value, while reference-type fields compare with their own Equals.
                if (!Equals(val1, val2))
                {
                    result.Add(field.Name, new Tuple<object, object>(val1, val2));
                }
            }
            return result;
        }

        /// <summary>
        /// Reads both values as numbers via Result(0), applies MathLib.Hypotenuse (sqrt(w² + h²))
        /// and wraps the result back as an FxValue; for 2500 and 2000 that is about 3201.6.
        /// </summary>
        private static FxValue GetHypotenuse(FxValue width, FxValue height)
        {
            return MathLib.Hypotenuse(width.Result(0), height.Result(0)).ToFxValue();
        }
    }
}
