/*
 * Turns fall-protection settings into a per-guardrail on/off BitArray and defines a four-side
 * nullable flag map for side features. GuardrailsConfig uses the SkipGuardrails list when one is
 * set and otherwise falls back to a type-based default; both paths size the array with
 * GetNumGuardrails.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Exchange.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    [DataContract()]
    public class FallProtectionOptions : BaseOptions
    {
        [DataMember()]
        public int? _NumGuardrails;
        [DataMember()]
        public int? _NettingNumNodes;
        [DataMember()]
        public eToeboardType? _ToeBoardType;
        /// <summary>
        /// Comma-separated one-based bay indexes whose guardrail is turned off; when blank, the
        /// type-based default layout applies.
        /// </summary>
        [DataMember()]
        public string _SkipGuardrails;
        [DataMember()]
        public eGuardrailType? _GuardrialType;
        [DataMember()]
        public int? _NettingNodeOffset;

        /// <summary>
        /// Guardrail type
        /// </summary>
        public eGuardrailType? GuardrailType
        {
            get => _GuardrialType;
            set => _GuardrialType = value;
        }

        /// <summary>
        /// Hide a guardrail in a specific bay by using the bay index.
        /// </summary>
        public string SkipGuardrails
        {
            get => _SkipGuardrails;
            set => _SkipGuardrails = value;
        }

        /// <summary>
        /// Toeboard type
        /// </summary>
        public eToeboardType? ToeboardType
        {
            get => _ToeBoardType;
            set => _ToeBoardType = value;
        }

        /// <summary>
        /// Number of guardrails for each fall protection location
        /// </summary>
        public int? NumGuardrails
        {
            get => _NumGuardrails;
            set => _NumGuardrails = value;
        }

        /// <summary>
        /// Number of nodes to netting
        /// </summary>
        public int? NettingNumNodes
        {
            get => _NettingNumNodes;
            set => _NettingNumNodes = value;
        }

        /// <summary>
        /// Node offset for netting
        /// </summary>
        public int? NettingNodeOffset
        {
            get => _NettingNodeOffset;
            set => _NettingNodeOffset = value;
        }

        /// <summary>
        /// Bit array for easy handling.
        /// </summary>
        public BitArray GuardrailsConfig
        {
            get
            {
                if (!SkipGuardrails.IsNullOrWhiteSpace())
                {
                    if (SkipGuardrails.Trim() == "")
                    {
                        return new BitArray(GetNumGuardrails(), true);
                    }

                    // Entries outside 1..GetNumGuardrails() are never looked up and so have no
                    // effect; a repeated index counts once.
                    var skippedBays = ExtMethods.SplitToList<int>(SkipGuardrails, ',');
                    var barConfigList = new List<bool>();
                    // Bit i-1 is false only when i is listed: "2,4" with four guardrails yields
                    // true, false, true, false.
                    for (int i = 1; i <= GetNumGuardrails(); i++)
                    {
                        barConfigList.Add(!skippedBays.Contains(i));
                    }

                    return new BitArray(barConfigList.ToArray());
                }
                else
                {
                    return GetDefaultGuardrailsConfig();
                }
            }
        }

        /// <summary>
        /// An explicit NumGuardrails wins. Otherwise an unset or default type gives 0, and any
        /// other type uses its integer value as the count when that is at most 4, else 2 (a value
        /// of 7 gives 2).
        /// </summary>
        public int GetNumGuardrails()
        {
            if (NumGuardrails.HasValue)
                return NumGuardrails.Value;
            if (GuardrailType.GetValueOrDefault() == default(eGuardrailType))
                return 0;
            var railCount = (int)GuardrailType.Value;
            if (railCount <= 4)
                return railCount;
            return 2;
        }

        private BitArray GetDefaultGuardrailsConfig()
        {
            var numGuardrails = GetNumGuardrails();
            // With no type set the result is empty even when NumGuardrails is given, unlike the
            // skip-list path.
            if (GuardrailType.GetValueOrDefault() == default(eGuardrailType))
                return new BitArray(0);
            // MeshGuard gets exactly two bits, first off and second on, whatever the count.
            if (GuardrailType == eGuardrailType.MeshGuard)
                return new BitArray(new bool[] { false, true });
            return new BitArray(numGuardrails, true);
        }
    }


    /// <summary>
    /// Maps eSide to a nullable flag, where null means no value for that side.
    /// </summary>
    public class FeatureSideValue : Dictionary<eSide, bool?>
    {
        public FeatureSideValue()
        {
        }

        /// <summary>
        /// Tuple order is Front, Right, Back, Left, the same as GetValues.
        /// </summary>
        public FeatureSideValue((bool?, bool?, bool?, bool?) values)
        {
            this[eSide.Front] = values.Item1;
            this[eSide.Right] = values.Item2;
            this[eSide.Back] = values.Item3;
            this[eSide.Left] = values.Item4;
        }

        public FeatureSideValue(bool? valueForAll)
        {
            this[eSide.Front] = valueForAll;
            this[eSide.Right] = valueForAll;
            this[eSide.Back] = valueForAll;
            this[eSide.Left] = valueForAll;

        }

        /// <summary>
        /// Flag input yields true or false for each side, never null.
        /// </summary>
        public FeatureSideValue(eSide sides)
        {
            this[eSide.Front] = sides.HasFlag(eSide.Front);
            this[eSide.Right] = sides.HasFlag(eSide.Right);
            this[eSide.Back] = sides.HasFlag(eSide.Back);
            this[eSide.Left] = sides.HasFlag(eSide.Left);

        }
        /// <summary>
        /// Hides the dictionary indexer: a missing side reads as null and is added with null, so
        /// reads can grow the map. Through a plain Dictionary reference, a missing key throws
        /// instead.
        /// </summary>
        public new bool? this[eSide side]
        {
            get
            {
                if (!this.ContainsKey(side))
                {
                    this.Add(side, null);
                }
                return base[side];
            }

            set => base[side] = value;
        }
        public eSideFeature FeatureType { get; set; }

        public (bool?, bool?, bool?, bool?) GetValues()
        {
            return (this[eSide.Front], this[eSide.Right], this[eSide.Back], this[eSide.Left]);
        }

        public eSide? ToSideEnum()
        {
            // All-null, including an empty map, gives null; otherwise the sides set to true go to
            // SideArrayToEnum, so all-false passes an empty array.
            if (this.All(x => x.Value == null)) return null;
            return this
                .Where(x => x.Value == true)
                .Select(x => x.Key)
                .ToArray()
                .SideArrayToEnum();
        }

    }
}
