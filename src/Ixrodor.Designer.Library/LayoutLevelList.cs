/*
 * Holds the bay levels of a scaffold as BayLevelOptions items and sizes them to a target height.
 * Levels are counted in nodes, and spacing, full level height and nodes per level come from
 * SettingsManager defaults. CalculateLevels sets the last level aside and removes or shrinks
 * levels when the stack is too tall, or adds levels when it is too short. After each change it
 * measures the gap again through GetTotalHeight, then restores the last level and calls
 * UpdateLevels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using FluentValidation;

namespace Ixrodor.Designer.Library
{
    #region LayoutLevelList

    public partial class LayoutLevelList : CollectionModel<BayLevelOptions>
    {
        /// <summary>
        /// These defaults are read from SettingsManager once, when the list is constructed.
        /// </summary>
        public FxValue NodeSpacing { get; set; } = SettingsManager.NodeSpacing;
        public FxValue LevelHeight { get; set; } = SettingsManager.LevelHeight;
        public int NodesPerLevel { get; set; } = SettingsManager.NodesPerLevel;
        public FxValue BaseElevation { get; set; } = FxValue.ZeroDistance;

        public void SetHeights()
        {
            // A null node count counts as 0, for example 3 nodes × 0.5 spacing = 1.5.
            foreach (var item in this)
                item.Height = item.NumNodes.GetValueOrDefault() * NodeSpacing;
        }

        public double GetTotalHeight()
            => Items.Sum(x => x.GetHeight(NodeSpacing).Result(0));

        /// <summary>
        /// The target height is reached within half a node spacing. Returns a warning only when the
        /// target is under half a level.
        /// </summary>
        public Result CalculateLevels(double targetHeight)
        {
            // If the target height is very small, no point in continuing and show a warning.
            if (targetHeight < LevelHeight / 2)
            {
                // With a target of 0.8 and a LevelHeight of 2, 0.8 < 1.0, so every level is
                // dropped before the warning.
                Items.Clear();
                return Result.Warning("Height is too small to fit any scaffold bay level.");
            }

            // A tolerance of half a node spacing; its Min and Max are the bounds the loops test
            // the remaining gap against.
            var epsilon = IntervalD.From(NodeSpacing.Result() / 2);
            BayLevelOptions domainLevel = null;

            // If there are any structures in the layout, modify the last level accordingly.

            var level = LevelHeight.Result(0.0);
            // height is the gap still to fill, where a negative value means the stack is too tall.
            var height = targetHeight;

            if (!this.IsNullOrEmpty())
            {
                // Recalculate node heights.
                UpdateLevels();

                // Calculate the height below, and test against the height epsilon.
                height = targetHeight - Items.Take(Count() - 1).Sum(x => x.GetHeight().Result(0));

                // The levels below the last one already meet the target within the tolerance, so
                // nothing is rebuilt.
                if (MathLib.IsWithin(height, epsilon))
                {
                    // Recalculate node heights.
                    UpdateLevels();

                    // Do not do anything if the scaffolding height is already sufficient.
                    return Result.Ok();
                }
            }

            // The last level is kept aside so the loops never change it, and it is appended again
            // at the end.
            var lastLevel = GetLast();
            if (lastLevel != null)
                RemoveLast();

            // Captured once, so later inserts at index 0 do not change which level firstLevel
            // refers to.
            var firstLevel = GetFirst();

            // There will be a decrease in height for the scaffolding to fit the target more accurately.
            if (height < 0)
            {
                while (height < epsilon.Min)
                {
                    var diff = height;

                    // The excess in nodes, for example a gap of -1.2 with 0.5 spacing gives
                    // round(2.4) = 2.
                    var numNodes = MathLib.RoundToInt(MathLib.Abs(diff / NodeSpacing.Result(0)));

                    domainLevel = GetLast();

                    // The top remaining level is shrunk first, and only when it keeps at least one
                    // node.
                    if (domainLevel.NumNodes > numNodes)
                        domainLevel.NumNodes -= numNodes;

                    else if (Math.Abs(height) >= domainLevel.GetHeight(NodeSpacing) - epsilon.Max)
                        RemoveLast();

                    else
                    {
                        // If the top level can neither shrink nor go, the bottom level is trimmed
                        // or removed instead.
                        domainLevel = GetFirst();

                        if (Math.Abs(height) >= domainLevel.GetHeight(NodeSpacing) - epsilon.Max)
                        {
                            RemoveFirst();
                            // The new bottom level is unplanked after a removal.
                            GetFirst().Planked = false;
                        }
                        else
                            domainLevel.NumNodes -= numNodes;
                    }

                    // The gap is measured again from all remaining levels, which no longer include
                    // the level set aside.
                    height = MathLib.Minus(targetHeight, GetTotalHeight());
                }
            }

            // There will be an increase in scaffold height.
            else
            {
                while (height > epsilon.Max)
                {
                    // When less than a full level is missing, the bottom is topped up or a partial
                    // level is inserted below.
                    if (height < level - epsilon.Max)
                    {
                        var diff = height;

                        var numNodes = MathLib.RoundToInt(MathLib.Divide(diff, NodeSpacing.Result()));

                        if (firstLevel != null && firstLevel.NumNodes < NodesPerLevel)
                        {
                            // For example, NodesPerLevel 4, a first level with 1 node and numNodes
                            // 5 give min(3, 5) = 3. The first level grows to 4 and 2 nodes go into
                            // a new level at index 0.
                            var domainDiff = Math.Min(NodesPerLevel - firstLevel.NumNodes.GetValueOrDefault(), numNodes);
                            numNodes = numNodes - domainDiff;
                            firstLevel.NumNodes += domainDiff;

                            if (numNodes > 0)
                            {
                                firstLevel.Planked = true;
                                domainLevel = new BayLevelOptions(numNodes, false);
                                Items.Insert(0, domainLevel);
                            }
                        }
                        else
                        {
                            // A partial level never exceeds NodesPerLevel nodes.
                            domainLevel = new BayLevelOptions(Math.Min(numNodes, NodesPerLevel), false);
                            Items.Insert(0, domainLevel);
                        }
                    }
                    else
                    {
                        // When a full level or more is missing, a full planked level is appended
                        // on top.
                        domainLevel = new BayLevelOptions(NodesPerLevel, true);
                        AddItem(domainLevel);
                    }

                    height = MathLib.Minus(targetHeight, GetTotalHeight());
                }

                // Whatever level ends up at the bottom is unplanked.
                GetFirst().Planked = false;
            }

            // Add the stored last structure to the list.
            if (lastLevel != null)
                AddItem(lastLevel);
            else
                AddItem(new BayLevelOptions(1, true));

            // UpdateLevels runs last so that node heights reflect the final arrangement.
            UpdateLevels();

            return Result.Ok();
        }
    }

    #endregion
}
