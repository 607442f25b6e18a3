/*
 * Collects the inputs for a Part in nullable, settable properties and builds the Part through
 * CreatePart, filling any gaps with defaults. Clone and With let callers make variants of one
 * setup before building.
 */
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using LiteDB;
using System;

namespace Ixrodor.Designer.Library
{
    public class PartInfo
    {
        public PartInfo() { }

        /// <summary>
        /// partGroup and parentPart are not set here and stay null until assigned.
        /// </summary>
        public PartInfo(Vector3 startPoint, Vector3 endPoint, Material material, IBayElementModel relatedElement = null, LayoutSides? parentSide = null)
        {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
            this.material = material;
            this.relatedElement = relatedElement;
            this.parentSide = parentSide;
        }

        public Vector3? startPoint { get; set; }

        public Vector3? endPoint { get; set; }

        public Material material { get; set; }

        public Part parentPart { get; set; }

        public IBayElementModel relatedElement { get; set; }

        public LayoutSides? parentSide { get; set; }

        public PartGroups? partGroup { get; set; }

        public Part CreatePart()
        {
            // Each call makes a new ObjectId, so two calls give two distinct parts. A missing
            // start point becomes the default vector, and a missing end point reuses the start,
            // which gives a zero-length part.
            var part = new Part
            {
                Id = ObjectId.NewObjectId(),
                PartClass = partGroup,
                Material = material,
                StartPoint = startPoint.GetValueOrDefault(),
                EndPoint = endPoint ?? startPoint.GetValueOrDefault(),
                ParentSide = parentSide
            };

            part.SetParentPart(parentPart);
            if (relatedElement != null)
            {
                part.AddRelatedElement(relatedElement);
                // SystemType is only copied from the related element; without one, the Part keeps
                // its own initial value.
                part.SystemType = relatedElement.SystemType;
            }

            return part;
        }

        public PartInfo Clone()
        {
            return new PartInfo()
            {
                startPoint = startPoint,
                endPoint = endPoint,
                material = material,
                parentPart = parentPart,
                parentSide = parentSide,
                partGroup = partGroup,
                relatedElement = relatedElement
            };
        }

        public string GetElementAddress()
        {
            // Falls back to the start point's text when there is no related element or its address
            // is null.
            return relatedElement?.GetElementAddress() ?? startPoint.ToString();
        }

        public PartInfo With(Func<PartInfo, PartInfo> action)
            => action.Invoke(this);
    }
}
