/*
 * Wraps a FeaturePartModsData record as a model that pairs an optional design feature with a list
 * of part mods. Setting FeatureType also refreshes the read-only Description. MapFromEntity
 * rebuilds the PartMods list from the record's part mod entries. MapToEntity writes the feature
 * type and part mods back, storing an empty list as null.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// This class contains design features and hooks up all the part mods to them
    /// For each material in the design you can have part mods.
    /// These get exposed on a feature to designate a group of mods to apply to features
    /// </summary>
    public class FeaturePartMods : EntityModel<FeaturePartModsData>
    {

        public FeaturePartMods()
        {

        }

        private FeaturePartMods(FeaturePartModsData entity)
            : base(entity)
        {
        }

        public FeaturePartMods(IEnumerable<PartMod> partMods) : this()
        {
            this.PartMods.AddItems(partMods);
        }

        public static FeaturePartMods CreateFrom(FeaturePartModsData entity)
        {
            // A null record yields null rather than an empty model, so callers must check the
            // result.
            return entity != null ? new FeaturePartMods(entity) : null;
        }

        #region Overrides of EntityModel<FeaturePartModsData>

        protected override void Initialize()
        {
            base.Initialize();

            // PartMods is created inside the SuppressEvents scope.
            using (SuppressEvents())
            {
                PartMods = new PartModList();
            }
        }

        #endregion

        #region Properties

        public DesignFeature? FeatureType
        {
            get => GetValue<DesignFeature?>();
            // Description has a private setter and is assigned only here, so it always follows
            // FeatureType; a null feature gives a null description.
            set => SetValue(value, () =>
            {
                Description = value?.GetDescription();
            });
        }

        public String Description
        {
            get => GetValue<String>();
            private set => SetValue(value);
        }

        public PartModList PartMods
        {
            get => GetValue<PartModList>();
            set => SetChildValue(value);
        }

        #endregion

        #region Mapping

        public override void MapFromEntity(FeaturePartModsData entity)
        {
            FeatureType = entity.featureType;

            // The list is cleared first so that mapping the same model twice replaces the part
            // mods instead of duplicating them.
            PartMods.Items.Clear();

            // If the record's list is null or empty, PartMods stays empty.
            if (!entity.partMods.IsNullOrEmpty())
            {
                foreach (var eachPartMod in entity.partMods)
                {
                    PartMods.AddItem(PartMod.CreateFrom(eachPartMod));
                }
            }

            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            base.MapToEntity();

            Entity.featureType = FeatureType;

            // An empty PartMods list is saved as null rather than an empty collection.
            Entity.partMods = PartMods.Items.IsNullOrEmpty() ? null : PartMods.GetEntityModels(true)?.ToList();
        }

        #endregion
    }
}
