/*
 * Turns boiler scaffolds into parts. For each scaffold it adds base beam parts along the point
 * pairs the scaffold yields, then support chair parts unless founding is skipped. Each part is
 * oriented by its plan angle, linked back to its scaffold and added to this collection. A failure
 * on one scaffold is reported and the loop moves on to the next.
 */
using System;
using System.Collections.Generic;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Library;
using Ixrodor.Designer.LegacyData;
using static Ixrodor.Designer.Math3D.XYZ;

namespace Ixrodor.Designer.Library
{
    public class BoilerBuilder: PartCollection
    {
        public BoilerBuilder()
        {
        }

        /// <summary>
        /// Adds the founding parts of boiler scaffolds: base beams along the sloped bottom and support chairs under the base jacks
        /// </summary>
        public void AddBoilerParts(IEnumerable<BoilerScaffold> scaffolds)
        {
            foreach (BoilerScaffold scaffold in scaffolds)
            {
                // The try sits inside the loop, so a failing scaffold loses only its remaining
                // parts; parts already added for it stay in the collection.
                try
                {
                    if (scaffold.BaseBeam != null)
                    {
                        foreach (var (start, end) in scaffold.GetBaseBeamPoints())
                            AddBoilerPart(PartGroups.BoilerBaseBeam, scaffold.BaseBeam, start, end, scaffold);
                    }
                    // Chairs need both a chair material and founding left enabled on the boiler
                    // object.
                    if (scaffold.SupportChair != null && !scaffold.BoilerObject.SkipFoundingSystem)
                    {
                        foreach (var (start, end) in scaffold.GetSupportChairPoints())
                            AddBoilerPart(PartGroups.BoilerSupportChair, scaffold.SupportChair, start, end, scaffold);
                    }
                }
                catch (Exception ex)
                {
                    Notifications.AddError("Error adding boiler parts", ex);
                }
            }
        }

        private void AddBoilerPart(PartGroups partGroup, Material material, Vector3 start, Vector3 end, BoilerScaffold scaffold)
        {
            Part part = Part.CreatePart(partGroup, material);
            part.StartPoint = start;
            part.EndPoint = end;
            // Rotation comes from the XY angle of start to end, so swapping the two points turns
            // the part around.
            part.RotationZ = new Segment3(start, end).XYAngle();
            part.AddRelatedStructure(scaffold);
            AddItem(part);
        }
    }
}
