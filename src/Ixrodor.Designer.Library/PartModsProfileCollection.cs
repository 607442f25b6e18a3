/*
 * Loads part-modifier profiles and metric quantities as collections. Profiles are always read from
 * the master database file, and the default profile is skipped unless ExcludeDefaultProfile is
 * cleared. When no metrics are stored they are seeded from MetricsMaster, and they can be written
 * back to it as the new defaults.
 */
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;
using LiteDB;
using DB = Ixrodor.Designer.Data;

namespace Ixrodor.Designer.Library
{
    public class PartModsProfileCollection : DbEntityModelCollection<PartModsProfile, PartModsProfileData>
    {
        public bool ExcludeDefaultProfile { get; set; } = true;

        public PartModsProfileCollection()
        {
            UseMasterDb = true;
        }

        /// <summary>
        /// Reads from the master file regardless of any other setting. A null Criteria is replaced
        /// by one that matches every record, and that replacement stays set on the collection.
        /// </summary>
        public override void Load()
        {
            this.Items.Clear();

            if (Criteria == null)
                Criteria = x => true;

            using (var db = new DB.DbRepository(LiteDbManager.MasterDbFilePath))
            {
                foreach (var profile in db.PartModsProfiles.Where(Criteria).ToEnumerable())
                {
                    if( !this.ExcludeDefaultProfile || profile.name != PartModsProfile.DefaultProfileName )
                        this.AddItem(PartModsProfile.CreateFrom(profile));
                }
            }

        }
    }

    public class MetricsCollection : DbEntityModelCollection<MetricsQuantity, MetricsQuantityData>
    {
        #region METHODS

        /// <summary>
        /// If loading finds no metrics, this copies each MetricsMaster entry with its unit symbol
        /// reset and saves them, so later calls load the stored set.
        /// </summary>
        public virtual IEnumerable<MetricsQuantity> GetOrCreateMetrics( )
        {
            this.Load();
            if (!this.Any())
            {
                var staticList = new MetricsMaster();
                staticList.GetOrCreateMetrics();
                foreach (var metric in staticList.Items)
                {
                    metric.ResetUnitSymbol(true);
                    this.AddItem(MetricsQuantity.CreateFrom(metric));
                }


                this.Save();
            }

            return this.Items;
        }



        /// <summary>
        /// Replaces every entry in MetricsMaster with this collection's items and blanks their unit
        /// symbol, unit value and base value before saving. An empty collection returns early and
        /// leaves the master list untouched.
        /// </summary>
        public void SaveAsDefault()
        {
            if (this.Items.IsNullOrEmpty())
                return;

            var list = new MetricsMaster();
            list.DeleteAll();
            list.AddItems(Items);
            foreach( var item in list.Items )
            {
                item.UnitSymbol = null;
                item.UnitValue = null;
                item.BaseValue = null;
            }

            list.Save();

        }
        #endregion

    }
}
