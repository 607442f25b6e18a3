/*
 * A per-side map of PanelOptions that creates a panel for a side the first time it is read and
 * keeps panels' owner element in step with its own. The feature side properties combine each
 * side's flag for a feature into one FeatureSideValue and write changes back side by side through
 * the same indexer, so writes also create missing panels. The Common entry is kept apart from the
 * per-side views and is only consulted for a feature when no other side has an entry.
 */
using System.Collections.Generic;
using System.Linq;

using crf = Ixrodor.Designer.Core.Old_Defaults;
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;

namespace Ixrodor.Designer.LegacyData
{
    public class SideSettings : Dictionary<eSide, PanelOptions>
    {
        /// <summary>
        /// Hides rather than overrides the Dictionary indexer, so code holding this object as a
        /// Dictionary&lt;eSide, PanelOptions&gt; uses the base indexer and gets neither lazy
        /// creation nor owner back-filling.
        /// </summary>
        public new PanelOptions this[eSide side]
        {
            get
            {
                // Reading a missing side adds a new ScafPanel entry, so even a lookup of a
                // non-Common side changes Count and makes later GetFeatureSideValues calls take
                // their per-side branch.
                if (!base.ContainsKey(side))
                {
                    var po = new PanelOptions { ClassType = "ScafPanel" };
                    po.ParentSide = side;
                    po.OwnerElement = OwnerElement;
                    base[side] = po;
                }
                else if (OwnerElement != null && base[side].OwnerElement == null)
                {
                    base[side].OwnerElement = OwnerElement;
                }

                return base[side];
            }

            set
            {
                base[side] = value;
            }
        }

        private IEntityWithSideOptions _ownerElement;
        public IEntityWithSideOptions OwnerElement
        {
            get => _ownerElement;
            set
            {
                // Pushes the new owner to every non-Common panel; the Common panel is not changed
                // here and only picks up an owner on a later read when its own is null.
                _ownerElement = value;
                foreach (var po in GetCurrentSideOptions().Select(x => x.Value))
                {
                    po.OwnerElement = value;
                }
            }
        }

        public PanelOptions CommonOptions { get => this[eSide.Common]; set => this[eSide.Common] = value; }

        public eSide? GuardrailSides
        {
            get => GetFeatureSideValues(eSideFeature.Guardrail).ToSideEnum();
            set => SetFeatureSideValues(eSideFeature.Guardrail, value);
        }
        public eSide? LedgerSides
        {
            get => GetFeatureSideValues(eSideFeature.Ledger).ToSideEnum();
            set => SetFeatureSideValues(eSideFeature.Ledger, value);
        }
        public eSide? ToeboardSides
        {
            get => GetFeatureSideValues(eSideFeature.ToeBoard).ToSideEnum();
            set => SetFeatureSideValues(eSideFeature.ToeBoard, value);
        }
        public eSide? VerticalBraceSides
        {
            get => GetFeatureSideValues(eSideFeature.VerticalBrace).ToSideEnum();
            set => SetFeatureSideValues(eSideFeature.VerticalBrace, value);
        }
        public eSide? StairGuardrailSides
        {
            get => GetFeatureSideValues(eSideFeature.StairGuardrail).ToSideEnum();
            set => SetFeatureSideValues(eSideFeature.StairGuardrail, value);
        }

        public eSide? BracketSides
        {
            get => GetFeatureSideValues(eSideFeature.SideBracket).ToSideEnum();
            set => SetFeatureSideValues(eSideFeature.SideBracket, value);
        }

        public eSide? NettingSides
        {
            get => GetFeatureSideValues(eSideFeature.Netting).ToSideEnum();
            set => SetFeatureSideValues(eSideFeature.Netting, value);
        }

        public eSide? BuildingSides
        {
            get => GetFeatureSideValues(eSideFeature.Building).ToSideEnum();
            set => SetFeatureSideValues(eSideFeature.Building, value);
        }

        public eSide? LoadingSides
        {
            get => GetFeatureSideValues(eSideFeature.Loading).ToSideEnum();
            set => SetFeatureSideValues(eSideFeature.Loading, value);
        }

        public eSide? TieSides
        {
            get => GetFeatureSideValues(eSideFeature.Tie).ToSideEnum();
            set => SetFeatureSideValues(eSideFeature.Tie, value);
        }

        public PanelOptions GetPanel(eSide side)
        {
            return this[side];
        }

        public Dictionary<eSide, PanelOptions> GetCurrentSideOptions()
        {
            return this.Where(x => x.Key != eSide.Common).ToDictionary(x => x.Key, y => y.Value);
        }

        public List<PanelOptions> GetAllSideOptions()
        {
            // Reading Common through the indexer creates that entry when absent, although the
            // returned list holds only the panels for xExtensions.BaySides, each created if
            // missing.
            var tempCommon = this[eSide.Common];

            return xExtensions.BaySides.Select(x => this[x]).ToList();
        }

        /// <summary>
        /// Once any non-Common side has an entry, Common is ignored and each side gets its own
        /// value, or null without a panel: only Front set true gives Front true and Right, Back,
        /// Left null. Otherwise all sides take Common's value, or null. realValue switches reads to
        /// GetRealFeatureValue.
        /// </summary>
        public FeatureSideValue GetFeatureSideValues(eSideFeature feature, bool realValue = false)
        {
            var currentOptions = GetCurrentSideOptions();
            var common = this[eSide.Common].GetFeatureValue(feature);
            if (!currentOptions.IsNullOrEmpty())
            {
                var featureSides = new Dictionary<eSide, bool?>();
                foreach (var baySide in crf.AllBaySidesArray)
                {
                    featureSides.Add(baySide, null);
                    if (currentOptions.ContainsKey(baySide))
                        featureSides[baySide] = realValue
                        ? this[baySide].GetRealFeatureValue(feature)
                        : this[baySide].GetFeatureValue(feature);
                }
                // Front, Right, Back and Left must all be among crf.AllBaySidesArray, since a key
                // missing from featureSides throws KeyNotFoundException here.
                return new FeatureSideValue
                    ((featureSides[eSide.Front]
                    , featureSides[eSide.Right]
                    , featureSides[eSide.Back]
                    , featureSides[eSide.Left]
                    ));
            }
            else if (common != null)
            {
                return new FeatureSideValue(common.Value);
            }
            else
            {
                return new FeatureSideValue(default(bool?));
            }
        }
        /// <summary>
        /// Sides still null are filled from valueIfNull, each taking valueIfNull.HasSide for that
        /// side, while sides with a value keep it; the result is converted with ToSideEnum and
        /// falls back to default(eSide) when that yields null.
        /// </summary>
        public eSide GetFeatureSideValues(eSideFeature feature, eSide? valueIfNull, bool realValue = false)
        {
            var result = GetFeatureSideValues(feature, realValue);
            if (valueIfNull != null)
            {
                if (result.Any(x => x.Value == null))
                {
                    var tempSide = valueIfNull.Value;
                    foreach (var fsValue in result.Where(x => x.Value == null).Select(x => x.Key).ToList())
                    {
                        result[fsValue] = tempSide.HasSide(fsValue);
                    }
                }
            }
            return result.ToSideEnum().GetValueOrDefault();
        }

        /// <summary>
        /// Without forceValue a side is written only when its current GetFeatureValue differs from
        /// the requested one; with forceValue the current values come from GetRealFeatureValue and
        /// every side is written even when equal.
        /// </summary>
        public void SetFeatureSideValues(eSideFeature feature, FeatureSideValue sideValues, bool forceValue = false)
        {
            var featureValues = GetFeatureSideValues(feature, forceValue);
            foreach (var currentFeatureValue in featureValues)
            {
                if (!forceValue)
                {
                    if (currentFeatureValue.Value == sideValues[currentFeatureValue.Key])
                        continue;
                }

                this[currentFeatureValue.Key].SetFeatureValue(feature, sideValues[currentFeatureValue.Key]);

            }
        }

        public void SetFeatureSideValues(eSideFeature feature, eSide? setValues, bool forceValue = false)
        {
            if (setValues != null)
                SetFeatureSideValues(feature, new FeatureSideValue(setValues.Value), forceValue);
            else
                SetFeatureSideValues(feature, new FeatureSideValue(default(bool?)), forceValue);
        }

        /// <summary>
        /// A side is written only when the requested value differs from the current one and also
        /// from the inherited one, so a request matching the inheritance leaves the side as it was:
        /// current Front null, requested Front true, inherited Front true means Front is not
        /// touched and stays null.
        /// </summary>
        public void SetFeatureSideValues(eSideFeature feature, eSide setValues, eSide inheritedValues)
        {
            var currentValues = GetFeatureSideValues(feature);
            var inheritValues = new FeatureSideValue(inheritedValues);

            var values = new FeatureSideValue(setValues);
            foreach (var cVal in currentValues)
            {
                if (cVal.Value != values[cVal.Key])
                {
                    if (values[cVal.Key] != inheritValues[cVal.Key])
                    {
                        this[cVal.Key].SetFeatureValue(feature, values[cVal.Key]);
                    }
                }
            }
        }

    }
}
