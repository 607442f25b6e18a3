/*
 * Represents a named set of feature part modifiers stored with LiteDB. The record lives either in
 * the master database file or, when UseDocumentDb is set, in the repository returned by
 * DbContextManager.Default. The static Fetch overloads read a record into a new instance, while
 * Load, Save and Delete act on the current instance and pick the store from UseDocumentDb. Save
 * finds the record by name, so a name behaves as a key. Two reserved names mark the master default
 * profile and its per-document copy, and the static helpers create the default on demand and copy
 * it into the document store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;
using LiteDB;
using DB = Ixrodor.Designer.Data;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Defines a PartModsProfile
    /// </summary>
    public class PartModsProfile : DbEntityModel<PartModsProfile, PartModsProfileData>
    {
        /// <summary>
        /// Name under which a profile is stored in the document repository; Load falls back to it
        /// when it is given no criteria.
        /// </summary>
        public static readonly string DocumentProfileName = "__Document__";
        /// <summary>
        /// Name of the default profile in the master database; PartModsProfileCollection leaves it
        /// out of listings by default.
        /// </summary>
        public static readonly string DefaultProfileName = "__Default__";

        /// <summary>
        /// Sets the inherited useMasterDb flag once for this type, before any instance is used.
        /// </summary>
        static PartModsProfile()
        {
            useMasterDb = true;
        }

        public PartModsProfile() { }

        protected PartModsProfile(PartModsProfileData entity) : base(entity) { }

        protected PartModsProfile(PartModsProfile other) : base(other) { }

        /// <summary>
        /// The list is assigned while events are suppressed. Its property-change notifications are
        /// then relayed through the profile, so edits inside the list show up as changes of the
        /// profile.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            using (this.SuppressEvents())
            {
                FeaturePartModList = new EntityModelList<FeaturePartMods, FeaturePartModsData>();
                FeaturePartModList.PropertyChanged += (s, e) =>
                {
                    this.RaisePropertiesChanged(e.PropertyName);
                };
            }
        }


        /// <summary>
        /// Reads the first matching record and passes it to CreateFrom. The master file is searched
        /// unless useDocumentDb is true. GetOrCreateDefaultProfile treats a null result as no
        /// match.
        /// </summary>
        public static PartModsProfile Fetch(Expression<Func<PartModsProfileData, bool>> criteria, bool useDocumentDb = false)
        {
            return CreateFrom(FetchEntity(criteria, useDocumentDb));
        }

        public static PartModsProfile Fetch(ObjectId id, bool useDocumentDb = false)
        {
            return Fetch(x => x.id == id, useDocumentDb);
        }

        public static PartModsProfile Fetch(string name, bool useDocumentDb = false)
        {
            return Fetch(x => x.name == name, useDocumentDb);
        }

        /// <summary>
        /// Results are copied into a list inside the using block, so they do not depend on the
        /// repository after it is disposed. A missing collection yields an empty sequence rather
        /// than an error.
        /// </summary>
        protected static IEnumerable<PartModsProfileData> FetchEntities(Expression<Func<PartModsProfileData, bool>> criteria, bool useDocumentDb = false)
        {
            if (criteria == null)
                throw new IxrodorException("Criteria is required");

            using (var db = useDocumentDb ? DbContextManager.Default.GetRepository() : new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                var product = db.Database.GetCollection<PartModsProfileData>();
                if (product == null)
                    return Enumerable.Empty<PartModsProfileData>();

                return product.Find(criteria).ToList();
            }
        }

        protected static PartModsProfileData FetchEntity(Expression<Func<PartModsProfileData, bool>> criteria, bool useDocumentDb = false)
        {
            return FetchEntities(criteria, useDocumentDb).FirstOrDefault();
        }

        protected static PartModsProfileData FetchEntity(ObjectId id, bool useDocumentDb = false)
        {
            return FetchEntity(x => x.id == id, useDocumentDb);
        }

        public bool UseDocumentDb { get; set; }

        public string Name
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string Description
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public EntityModelList<FeaturePartMods, FeaturePartModsData> FeaturePartModList
        {
            get { return GetValue<EntityModelList<FeaturePartMods, FeaturePartModsData>>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Load from the entity.
        /// </summary> 
        public override void Load(Expression<Func<PartModsProfileData, bool>> criteria)
        {
            // Without criteria, a document-store profile defaults to the one named
            // DocumentProfileName, while a master-store profile has no record to fall back to.
            if (criteria == null)
            {
                if (UseDocumentDb)
                {
                    criteria = x => x.name == DocumentProfileName;
                }
                else
                {
                    throw new IxrodorException("Criteria is required");
                }
            }

            using (var db = UseDocumentDb ? DbContextManager.Default.GetRepository() : new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                // When nothing matches, Entity becomes null and the current property values stay
                // as they were, yet the instance is still marked clean below.
                this.Entity = db.PartModsProfiles.Where(criteria).FirstOrDefault();
                if (this.Entity != null)
                    MapFromEntity(this.Entity);
            }

            this.MarkClean();
        }

        public override void Save()
        {
            // Name is checked first because the stored record is matched by it below.
            if (this.Name.IsNullOrEmpty())
                throw new ArgumentException("Name is required");

            MapToEntity();

            using (var db = UseDocumentDb ? DbContextManager.Default.GetRepository() : new DbRepository(LiteDbManager.MasterDbFilePath))
            {

                // Reusing the id of a record with the same name makes the upsert overwrite that
                // record instead of inserting a second profile under the same name.
                var dbItem = db.PartModsProfiles.Where(x => x.name == Entity.name).FirstOrDefault();
                if (dbItem != null)
                {
                    Entity.id = dbItem.id;
                }

                // Id is copied back only when Upsert reports success, but the instance is marked
                // clean either way.
                if (db.Upsert(Entity))
                {
                    this.Id = Entity.id;
                }

                this.MarkClean();
            }

        }

        public override void Delete()
        {

            // An instance that was never loaded or saved has no record to remove, so this returns
            // without doing anything.
            if (this.Entity?.id == null)
                return;

            using (var db = UseDocumentDb ? DbContextManager.Default.GetRepository() : new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                // Entity is cleared and IsDeleted is set only if the repository reports that the
                // record was deleted.
                if (db.Delete<PartModsProfileData>(this.Entity.id))
                {
                    this.Entity = null;
                    this.IsDeleted = true;
                }
            }

        }


        /// <summary>
        /// Ensures a default profile exists in the master file, creating an empty one if needed. It
        /// then writes a copy into the document repository under DocumentProfileName. The copy
        /// keeps the id of the master record, so repeated calls overwrite the same document record.
        /// </summary>
        public static void SaveDefaultProfileToDocument()
        {
            var profileData = default(DB.PartModsProfileData);

            using (var db = new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                profileData = db.PartModsProfiles.Where(x => x.name == PartModsProfile.DefaultProfileName).FirstOrDefault();
                if (profileData == null)
                {
                    profileData = new DB.PartModsProfileData { id = ObjectId.NewObjectId() };
                    profileData.name = PartModsProfile.DefaultProfileName;
                    db.PartModsProfiles.Where(x => x.name == PartModsProfile.DefaultProfileName).FirstOrDefault();
                    db.Upsert(profileData);
                }
            }

            // if we can't find it, we can't save it.
            if (profileData != null)
            {
                // The rename happens after the master repository is closed, so only the document
                // copy carries the document name.
                profileData.name = PartModsProfile.DocumentProfileName;
                using (var db = DbContextManager.Default.GetRepository())
                {
                    db.Upsert(profileData);
                }
            }

        }

        /// <summary>
        /// Stores the given data as the master default profile and overwrites any existing default
        /// by taking its id. The caller's object is renamed to DefaultProfileName in place.
        /// </summary>
        public static void SaveAsDefaultProfile(PartModsProfileData profileData)
        {
            profileData.name = PartModsProfile.DefaultProfileName;

            using (var db = new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                var defaultProfileData = db.PartModsProfiles.Where(x => x.name == PartModsProfile.DefaultProfileName).FirstOrDefault();
                if (defaultProfileData != null)
                {
                    profileData.id = defaultProfileData.id;
                }


                db.Upsert(profileData);
            }


        }

        /// <summary>
        /// Looks up the default profile in the master file. If it is absent, this inserts an empty
        /// record and fetches again, so the returned instance is built through the same path as a
        /// normal fetch.
        /// </summary>
        public static PartModsProfile GetOrCreateDefaultProfile()
        {
            var profile = PartModsProfile.Fetch(PartModsProfile.DefaultProfileName);
            if (profile == null)
            {
                var profileData = new DB.PartModsProfileData { id = ObjectId.NewObjectId() };
                profileData.name = DefaultProfileName;
                using (var db = new DbRepository(LiteDbManager.MasterDbFilePath))
                {
                    db.Upsert(profileData);
                }

                profile = PartModsProfile.Fetch(PartModsProfile.DefaultProfileName);
            }

            return profile;
        }

        public override void MapFromEntity(PartModsProfileData entity)
        {
            this.Name = entity.name;
            this.Description = entity.description;

            // The list is cleared before mapping so that a reload does not append to the entries
            // from an earlier load.
            FeaturePartModList.Items.Clear();
            if (!entity.featurePartMods.IsNullOrEmpty())
            {
                foreach (var data in entity.featurePartMods)
                {
                    this.FeaturePartModList.AddItem(FeaturePartMods.CreateFrom(data));
                }
            }

            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            base.MapToEntity();

            this.Entity.name = this.Name;
            this.Entity.description = this.Description;

            // An empty list is stored as null rather than as an empty list, and MapFromEntity
            // accepts either form on the way back.
            if (this.FeaturePartModList.Items.IsNullOrEmpty())
                this.Entity.featurePartMods = null;
            else
                this.Entity.featurePartMods = this.FeaturePartModList.GetEntityModels(true)?.ToList();
        }

    }

}
