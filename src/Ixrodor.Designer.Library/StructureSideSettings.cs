/*
 * Keeps the structure faces of one structure, one per layout side, and resolves side feature
 * values by reading a face's own setting first and the parent structure's side options second.
 * Writing a feature only creates a face for sides whose resolved value differs.
 */
using System;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;
using Newtonsoft.Json;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// The StructureSettings class provides collections of structure faces and
    /// support functionlity.
    /// </summary>
    /// <seealso cref="Ixrodor.Designer.Library.BaySideSettings" />
    public class StructureSideSettings : BaySideSettings
    {
        /// <summary>
        /// Gets or sets the bay face settings based on the specified layout side.
        /// </summary>
        /// <value>
        /// The bay face settings.
        /// </value>
        public StructureFace this[LayoutSides side]
        {
            get
            {
                // Returns the first item whose ParentSide matches; the cast throws if that item is
                // not a StructureFace.
                return (StructureFace)Items.FirstOrDefault(x => x.ParentSide == side);
            }
            set
            {
                // Tags the face with its side before adding it, so the getter can find it again.
                value.ParentSide = side;
                Items.Add(value);
            }
        }

        #region Object Graph

        public Bay ParentBay => null;

        public Structure ParentStructure { get; set; }

        public override BayFace GetOrCreateFace(LayoutSides side)
        {
            var face = this[side];
            if (face == null)
            {
                // Creates and stores a face only when none exists for the side, so repeated calls
                // return the same instance.
                this[side] = face = new StructureFace { ParentSide = side, Index = side.GetItemIndex() };
            }
            return face;
        }

        #endregion

        public override SideFeatureSettings FeatureSideSettings => ParentStructure?.SideFeatureSettings;

        #region Internal Methods

        protected internal override bool? GetSideFeatureLocalValue(SideFeature feature, LayoutSides side)
        {
            // A missing face, or a null local value on it, falls through to the structure's side
            // options.
            return this[side]?.GetFeatureLocalValue(feature) ?? ParentStructure?.SideOptions?.GetFeatureLocalValue(feature);
        }
        
        #endregion

        public override void SetFeatureSides(SideFeature feature, FeatureSides sides)
        {
            foreach (var side in TransformLayout.AllLayoutSides.ToList())
            {
                var value = sides[side];
                // Sides whose resolved value already equals the requested one are skipped, so they
                // get no new face or local override.
                if (GetSideFeatureValue(feature, side) != value)
                {
                    if (this[side] == null)
                        this[side] = new StructureFace { ParentSide = side };
                    this[side].SetFeatureValue(feature, value);
                }
            }
        }
    }
}
