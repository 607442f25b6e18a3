/*
 * Generates brace parts for bays into the factory's shared Items list. Plan braces span each
 * flagged level corner to corner, taking a plan brace, then a face brace, then a tube long enough.
 * Vertical braces walk every active side of every bay with bracing and each level that flags that
 * side. For each one the code picks a start node offset and a node count, clamps the height
 * against the top level and taller adjoining verticals, and searches face braces whose heights may
 * change the count. Vertical bracing can clear sides on the next level and reads braces placed
 * earlier on the side, so level order changes the result.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Library;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data;
using LiteDB;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;

namespace Ixrodor.Designer.Library
{ 
    public class BracePartFactory : PartFactory
    {
        public IEnumerable<Part> AddPlanBraceParts(IEnumerable<Bay> bays)
        {
            // This list only decides whether a plan brace lookup is tried at all.
            List<Material> planBraces = MaterialLookup.GetMaterials(MaterialGroup.PlanBrace).ToList();
            IEnumerable<BayLevel> levels = bays.SelectMany(x => x.Levels.Items).Where(x => x.AddPlanBrace);
            foreach (BayLevel level in levels )
            {
                try
                {
                    // With no options the direction is Left, running from the North start node to
                    // the East start node; otherwise it runs from West to South.
                    HeadDirection direction = level.PlanBraceOptions?.BraceDirection ?? HeadDirection.Left;
                    Vector3 startNode = direction == HeadDirection.Left ? level.GetSideStartNode(LayoutSides.North) : level.GetSideStartNode(LayoutSides.West);
                    Vector3 endNode = direction == HeadDirection.Left ? level.GetSideStartNode(LayoutSides.East) : level.GetSideStartNode(LayoutSides.South);

                    Material planBrace = null;
                    if (!planBraces.IsNullOrEmpty())
                    {
                        planBrace = MaterialLookup.GetPlanBrace(level.GetBearerLength(), level.GetRunnerLength(), 25);
                    }

                    if (planBrace == null)
                    {
                        // A face brace sized from bearer and runner lengths is the second choice,
                        // tried even when plan brace materials exist but none fit.
                        planBrace = MaterialLookup.GetFaceBrace(level.GetBearerLength(), level.GetRunnerLength(), 25);
                    }
                        
                    // The last choice is a tube whose length fits the corner-to-corner distance
                    // under the Gt rule. If none fits, a warning is raised and only this level is
                    // skipped.
                    if (planBrace == null )
                    {
                        var length = startNode.DistanceTo(endNode);
                        planBrace = MaterialHelper.GetMaterialByLength(length, MaterialLookup.Tubes, MaterialFitType.Gt, 25);

                        if(planBrace == null)
                        {
                            Notifications.AddMaterialWarning("plan brace", length, level);
                            continue;
                        }                    

                        // Plan braces pass true to AddBrace, while vertical braces pass false.
                        AddBrace(new PartInfo(startNode, endNode, planBrace, level), SwivelClamp, true);
                    } 
                    else
                        AddBrace(new PartInfo(startNode, endNode, planBrace, level), SwivelClamp, true);
                }
                catch (Exception ex)
                {
                    Notifications.AddError("Error adding plan brace to " + level.GetElementAddress(), ex);
                }
            }
            // Items holds everything this factory has added, including parts from earlier calls.
            return Items;
        }
        public IEnumerable<Part> AddVerticalBraceParts(IEnumerable<Bay> bays)
        {
            // Only bays where at least one level flags a vertical brace side are visited.
            foreach (Bay bay in bays.Where(x=>x.Levels.Items.Any(b=>b.VerticalBraceSides != 0)))
            {
                // These are the verticals of neighbouring bays, used to let a brace rise above
                // this bay's own top.
                var adjoiningBays = bay.GetAdjoiningBays().SelectMany(x => x.Verticals.Items).ToList();
                foreach (LayoutSides side in  TransformLayout.AllLayoutSides.ToList())
                {
                    if (!bay.SideSettings[side].IsActive || bay.IsSideTooSmall(side))
                        continue;

                    var (startVertical, endVertical) = bay.Verticals.GetSideVerticals(side);
                    // Holds the start and end node of each brace already placed on this side, so
                    // BigBlue stacking below can avoid overlaps.
                    var bracesStartNode = new List<Vector3>();
                    foreach (BayLevel level in bay.Levels.Items.Where(x=>x.IsActive && x.VerticalBraceSides.HasFlag(side)))
                    {
                        try
                        {
                            Vector3 endNode;
                            LevelFace face = level.SideSettings[side];
                            int numNodes = level.SideSettings.GetVerticalBraceNumNodes(side);
                            BraceType type = level.SideSettings.GetBraceType(side);
                            bool diagonal = type == BraceType.Normal || type == BraceType.OppHand;
                            bool leftDir = level.SideSettings.GetBraceDirection(side) == HeadDirection.Left;

                            // On a bracket bay's top level the brace is skipped with fewer than 3
                            // nodes, or when top support bracing is anything but None. A null
                            // TopSupportBracing also skips, since null differs from None.
                            if (bay is BracketBay bracket && level.IsTopLevel())
                            {
                                if (numNodes < 3 || bracket.TopSupportBracing?.BraceType != BraceType.None)
                                    continue;
                            }

                            // A diagonal already related to this level on this side prevents a
                            // second one, so repeated calls do not duplicate braces.
                            if (GetRelatedParts(level, PartGroups.Diagonal).Any(x => x.ParentSide == side))
                                continue;

                            int offsetDist = level.SideSettings.GetVerticalBraceNodeOffset(side);
                            Vector3 startNode = leftDir ? level.GetSideStartNode(side, offsetDist) :  level.GetSideEndNode(side, offsetDist);
                            // BigBlue stacking: if the previous brace ends at the same XY (within
                            // 25) and at or above this start height, the start moves one node
                            // above it. For example, a last node 2000 above base with 500 spacing
                            // gives offset 4 + 1 = 5.
                            if(bracesStartNode.Count() > 0 && level.ParentBay.SystemType == SystemTypes.BigBlue)
                            {
                                Vector3 lastNode = bracesStartNode.Last();
                                if (lastNode.IsXYEqual(startNode, 25) && lastNode.Z.RoundBy(10) >= startNode.Z.RoundBy(10))
                                {
                                    offsetDist = ((lastNode.Z - level.BaseElevation) / level.NodeSpacing_v).RoundToInt() + 1;
                                    startNode = leftDir ? level.GetSideStartNode(side, offsetDist) : level.GetSideEndNode(side, offsetDist);
                                }
                                else if (bracesStartNode.Contains(startNode))
                                {
                                    offsetDist++;
                                    startNode = leftDir ? level.GetSideStartNode(side, offsetDist) : level.GetSideEndNode(side, offsetDist);
                                }
                            }

                            // endDist is the node index of the brace top. maxDist is the top
                            // level's node count on the far side, plus the base index gap to this
                            // level, plus the end vertical's top offset.
                            int endDist = offsetDist + numNodes;
                            int maxDist = bay.Levels.TopLevel.GetSideStartNumNodes(leftDir ? side.RightSide() : side) + bay.Levels.TopLevel.GetBaseNodeIndex() - level.GetBaseNodeIndex();
                            BayVertical endVertical1 = leftDir ? endVertical : startVertical;
                            maxDist += endVertical1.TopNodeOffset;
                            if (endDist > maxDist)
                            {
                                endDist = maxDist;
                                // A coinciding adjoining vertical (within 100) that rises higher
                                // lifts the limit to its top in node spacings above this level's
                                // base. For example, 3000 above base with 500 spacing gives 6,
                                // still capped by the requested height.
                                if (!adjoiningBays.IsNullOrEmpty())
                                {
                                    var endVt = adjoiningBays.Where(x => x.TopNode.Z > endVertical1.TopNode.Z).FirstOrDefault(x=>x.IsCoincidingWith(endVertical1, 100));
                                    if(endVt != null)
                                    {
                                        maxDist = (endVt.TopNode.Z - level.BaseElevation).Divide(level.NodeSpacing_v).RoundToInt();
                                        endDist = Math.Min(maxDist, offsetDist + numNodes);
                                    }
                                }
                                // After clamping, fewer than 2 nodes skips the brace. A lower
                                // level also skips once the offset reaches its gap to the top
                                // level.
                                numNodes = endDist - offsetDist;
                                if (numNodes < 2)
                                    continue;
                                if (!level.IsTopLevel() && bay.Levels.TopLevel.GetBaseNodeIndex() - level.GetBaseNodeIndex() >= offsetDist)
                                    continue;
                            }

                            // With no nodes left, the top level borrows the end node count from
                            // the adjoining level's coinciding vertical, and other levels use 4.
                            // The end node is measured from the level base without the offset.
                            if (numNodes < 1)
                            {
                                var adjoiningLevel  = level.AdjoiningLevels.GetValueOrDefault(leftDir ? side.RightSide() : side.LeftSide(), null)?.FirstOrDefault();
                                if(level.IsTopLevel())
                                {
                                    if(adjoiningLevel?.Level != null)
                                    {                                        
                                        var vert = leftDir ? level.ParentBay.Verticals.GetSideVerticals(side).Item2 : level.ParentBay.Verticals.GetSideVerticals(side).Item1;
                                        vert = adjoiningLevel.Level.ParentBay.Verticals.GetFirst(x=>x.IsCoincidingWith(vert, 50));
                                        if(vert != null)
                                            numNodes = adjoiningLevel.Level.GetSideNumNodes(vert.ParentSide.GetValueOrDefault(), LayoutPosition.End);
                                    }
                                }
                                else
                                {
                                    numNodes = 4;
                                }
                                endDist = offsetDist + numNodes;
                                endNode = leftDir ? level.GetSideEndNode(side) : level.GetSideStartNode(side);
                                endNode = endNode.OffsetZ(level.NodeSpacing_v.Multiply(numNodes));
                            }
                            else
                                endNode = leftDir ? level.GetSideEndNode(side).OffsetZ(endDist * level.NodeSpacing_v) : level.GetSideStartNode(side).OffsetZ(endDist * level.NodeSpacing_v);

                            // The brace is dropped below 1 node. Unless the vertical brace feature
                            // is locally set to true (null counts as not set), it is also dropped
                            // below 2 nodes, or below 3 on the top level.
                            if (numNodes < 1 || (level.GetFeatureLocalValue(SideFeature.VerticalBrace, side) != true && (numNodes < 2 || (numNodes < 3 && level.IsTopLevel()))))
                                continue;

                            Material material = null;
                            // Diagonals (Normal or OppHand) first try a face brace matching side
                            // length and node height. The tolerance is widened to one spacing plus
                            // 50 on BigBlue when room remains above.
                            if (diagonal)
                            {
                                var len = level.NodeSpacing_v * numNodes;
                                double? tol = null;
                                if (bay.SystemType == SystemTypes.BigBlue)
                                {
                                    if(maxDist > endDist)
                                        tol = level.NodeSpacing_v + 50;
                                }

                                material = MaterialLookup.GetFaceBrace(level.GetSideLength(side), len, tol ?? 50);
                              
                                // With a widened tolerance, the found brace's height decides the
                                // node count. For example, spacing 500, 4 nodes and a height of
                                // 2500 round to 5, so the end node rises 500.
                                if(tol.HasValue && material != null)
                                {
                                    int height = (material.Height.Result(0) / level.NodeSpacing_v).RoundToInt();
                                    if (height != numNodes)
                                    {
                                        endNode = endNode.OffsetZ(level.NodeSpacing_v.Multiply(height - numNodes));
                                        numNodes = height;
                                    }
                                }
                            }

                            // fullNumNodes is how many nodes are available from the start offset
                            // up to the limit.
                            var fullNumNodes = maxDist - offsetDist;
                            
                            if (material == null)
                            {
                                // Without a material, short braces (under 4 nodes), or BigBlue
                                // braces of 3 or more, get extra attempts, but only when the face
                                // sets no explicit NumNodesHigh.
                                if (numNodes < 4  || (bay.SystemType == SystemTypes.BigBlue && numNodes >=3))
                                {
                                    if (face?.SideOptions?.BracingOptions?.NumNodesHigh == null)
                                    {
                                        BayLevel nextLevel = level.GetNextLevel(1);                                        
                                        // A 2-node brace grows to 4 when this level and the next
                                        // give more than 4 start nodes above the offset (for
                                        // example 2 + 3 - 0 = 5). The next level then drops the
                                        // sides braced here.
                                        if (numNodes == 2 && nextLevel != null )
                                        {   
                                            if (nextLevel.GetSideNumNodes(side, LayoutPosition.Start) + level.GetSideNumNodes(side, LayoutPosition.Start) - offsetDist > 4)
                                            {
                                                numNodes = 4;
                                                nextLevel.VerticalBraceSides = nextLevel.VerticalBraceSides.RemoveSides(level.VerticalBraceSides);
                                                endDist = offsetDist + numNodes;
                                                endNode = leftDir ? level.GetSideEndNode(side).OffsetZ(endDist * level.NodeSpacing_v) : level.GetSideStartNode(side).OffsetZ(endDist * level.NodeSpacing_v);
                                            }
                                        }
                                        else if(numNodes == 3 && fullNumNodes > 4 && nextLevel != null)
                                        {
                                            // A 3-node brace with more than 4 nodes available
                                            // tries a 4-node face brace. The next level loses
                                            // these sides only if it has at most 2 nodes.
                                            material = MaterialLookup.GetFaceBrace(level.GetSideLength(side), level.NodeSpacing_v * 4, 25);
                                            if(material != null)
                                            {
                                                numNodes = 4;
                                                if(nextLevel.GetMaxNumNodes() <= 2)
                                                {
                                                    nextLevel.VerticalBraceSides = nextLevel.VerticalBraceSides.RemoveSides(level.VerticalBraceSides);
                                                }
                                                endDist = offsetDist + numNodes;
                                                endNode = leftDir ? level.GetSideEndNode(side).OffsetZ(endDist * level.NodeSpacing_v) : level.GetSideStartNode(side).OffsetZ(endDist * level.NodeSpacing_v);
                                            }
                                        }

                                        // For diagonals this lookup replaces any material from the
                                        // step above. It uses the possibly enlarged node count,
                                        // and on BigBlue with room above a tolerance of one
                                        // spacing plus 5.
                                        if (diagonal)
                                        {
                                            double? tol = null;
                                            if (bay.SystemType == SystemTypes.BigBlue && maxDist >= endDist && fullNumNodes > numNodes)
                                            {
                                                tol = level.NodeSpacing_v + 5;
                                            }

                                            material = MaterialLookup.GetFaceBrace(level.GetSideLength(side), level.NodeSpacing_v * numNodes, tol ?? 50);

                                            if (tol.HasValue && material != null)
                                            {
                                                int height = (material.Height.Result(0) / level.NodeSpacing_v).RoundToInt();
                                                if (height != numNodes)
                                                {
                                                    endNode = endNode.OffsetZ(level.NodeSpacing_v.Multiply(height - numNodes));
                                                    numNodes = height;
                                                }
                                            }
                                        }
                                       
                                    }
                                }
                            }   
                            
                            if(material == null && diagonal)
                            {
                                // The final face brace attempt applies when the face has no brace
                                // node count, the brace has 3 to 5 nodes and at least 4 are
                                // available. It uses one node spacing as tolerance, then snaps
                                // count and end node to the brace's height, for example 2000 / 500
                                // = 4.
                                if ((face?.NumBraceNodes == null) && numNodes.IsWithin(3, 5) && fullNumNodes >= 4)
                                {
                                    material = MaterialLookup.GetFaceBrace(level.GetSideLength(side), level.NodeSpacing_v * numNodes, level.NodeSpacing_v);
                                    // The zero-height check keeps the node count from collapsing
                                    // to 0.
                                    if(material != null && material.Height.Result() != 0)
                                    {
                                        numNodes = (material.Height.Result(0) / level.NodeSpacing_v).RoundToInt();
                                        endDist = offsetDist + numNodes;
                                        endNode = leftDir ? level.GetSideEndNode(side).OffsetZ(endDist * level.NodeSpacing_v) : level.GetSideStartNode(side).OffsetZ(endDist * level.NodeSpacing_v);
                                    }
                                }
                            }

                            // An existing diagonal with the same base points (within 50) anywhere
                            // in the factory blocks this one.
                            if(GetPartsOfType(PartGroups.Diagonal).Any(x=>x.BasePointsEqual(startNode, endNode, 50)))
                                continue;                            

                            if (offsetDist >= level.GetMaxNumNodes())
                                level.GetNextLevel(1);                               

                            // The tube fallback matches the brace distance plus 304.8 under the Gt
                            // rule, passing 152.4 as the last argument. For example, a 2000 span
                            // asks for a tube over 2304.8.
                            if (material == null)
                            {
                                var length = startNode.DistanceTo(endNode);
                                material = MaterialHelper.GetMaterialByActualLength(length + 304.8, MaterialLookup.Tubes, MaterialFitType.Gt, 152.4);

                                if (material == null)
                                {
                                    Notifications.AddMaterialWarning("diagonal brace", length, level);
                                    continue;
                                }
                                AddBrace(new PartInfo(startNode, endNode, material, level, side), SwivelClamp, false);
                            }
                            else
                            {                                                         
                               AddBrace(new PartInfo(startNode, endNode, material, level, side), SwivelClamp, false);
                                // A 4-node brace on a level of at most 2 nodes gets an extra
                                // swivel clamp at its midpoint. The clamp is attached to whatever
                                // item is last in Items after AddBrace.
                                if (level.GetMaxNumNodes() == 2 && numNodes == 4 && MaterialLookup.SwivelClamps.Any())
                                {                                    
                                    AddClamp(startNode.Mid(endNode), MaterialLookup.SwivelClamps.FirstOrDefault(), Items.LastOrDefault(), level);
                                }
                            }

                            // Both ends are recorded so later levels on this side can detect
                            // stacking on this brace.
                            bracesStartNode.Add(startNode);
                            bracesStartNode.Add(endNode);
                        }
                        catch (Exception ex)
                        {
                            // An error is reported for this level only; the other levels and sides
                            // still get their braces.
                            Notifications.AddError("Error adding braces to " + level.GetElementAddress(), ex);
                        }
                    }
                }                
            }
            return Items;
        }
    }
}
