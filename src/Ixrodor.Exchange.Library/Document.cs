/*
 * Wraps a stored DocumentData record in a model whose properties are read through GetValue and
 * written through SetValue or SetChildValue. MapFromEntity copies the scalar fields, rebuilds the
 * nested info objects through their CreateFrom factories, and refills the Revisions,
 * CustomProperties and People collections. MapToEntity does the reverse, creating the entity first
 * if there is none. The static Fetch overloads look up a record by predicate or by ObjectId and
 * wrap it. The collections created in Initialize are cleared in MapFromEntity without null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data.Entities;
using Ixrodor.Exchange.Library.Base;
using LiteDB;

namespace Ixrodor.Exchange.Library
{
    public class Document : DbEntityModel<Document, DocumentData>
    {
        #region Constructors

        public Document()
        {}

        protected Document(DocumentData entity) : base(entity)
        {}

        protected Document(Document other) : base(other)
        {}

        #endregion

        /// <summary>
        /// Creates the three collections that MapFromEntity clears and refills and MapToEntity
        /// reads; the creation runs inside SuppressEvents, as the FileInfo defaults do.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            using (SuppressEvents())
            {
                CustomProperties = new CustomPropertyList();
                Revisions = new RevisionCollection();
                People = new People();
            }
        }

        #region Static Constructors

        /// <summary>
        /// A null entity gives null rather than an empty model, so Fetch returns null whenever
        /// FetchEntity yields null.
        /// </summary>
        public static Document CreateFrom(DocumentData entity)
        {
            return entity != null ? new Document(entity) : default(Document);
        }

        /// <summary>
        /// Copies through the protected copy constructor; a null source gives null.
        /// </summary>
        public static Document CreateFrom(Document other)
        {
            return other != null ? new Document(other) : default(Document);
        }

        #endregion

        #region Static Fetch Methods

        public static Document Fetch(Expression<Func<DocumentData, bool>> criteria)
        {
            return CreateFrom(FetchEntity(criteria));
        }

        // Option to fetch an object by ObjectId instead of having to use an expression.
        public static Document Fetch(ObjectId id)
        {
            // Wraps the id in an equality predicate so the lookup goes through the expression
            // overload.
            return Fetch(x => x.id == id);
        }

        #endregion

        #region Properties

        public string RelatedRecordId { get => GetValue<string>(); set => SetValue(value); }

        public string Name { get => GetValue<string>(); set => SetValue(value); }

        public string Description { get => GetValue<string>(); set => SetValue(value); }

        public People People { get => GetValue<People>(); set => SetValue(value); }

        public FileInfo FileInfo { get => GetValue<FileInfo>(); set => SetChildValue(value); }

        public AssemblyInfo Assembly { get => GetValue<AssemblyInfo>(); set => SetChildValue(value); }

        public ProjectInfo Project { get => GetValue<ProjectInfo>(); set => SetChildValue(value); }

        public DrawingInfo Drawing { get => GetValue<DrawingInfo>(); set => SetChildValue(value); }

        public SystemOptions SystemOptions { get => GetValue<SystemOptions>(); set => SetChildValue(value); }

        public RevisionCollection Revisions { get => GetValue<RevisionCollection>(); set => SetChildValue(value); }

        public CustomPropertyList CustomProperties { get => GetValue<CustomPropertyList>(); set => SetChildValue(value); }

        #endregion

        #region Convenience Properties

        /// <summary>
        /// Reading returns null when there is no FileInfo. Writing goes through GetFileInfo, which
        /// first creates a FileInfo if needed; that new object carries its constructor defaults
        /// (creation time, default file version, minimum app versions), and then only its version
        /// is replaced.
        /// </summary>
        public Version FileVersion
        {
            get => FileInfo?.FileVersion;
            set => GetFileInfo().FileVersion = value;
        }

        #endregion

        #region Data Methods

        public override void MapFromEntity(DocumentData entity)
        {
            // Map values to properties
            RelatedRecordId = entity.relatedRecordId;
            Name = entity.name;
            Description = entity.description;
            // Each CreateFrom returns null for a null sub-record, so a missing section in the
            // entity leaves the matching property null.
            FileInfo = FileInfo.CreateFrom(entity.fileInfo);
            Assembly = AssemblyInfo.CreateFrom(entity.assembly);
            Project = ProjectInfo.CreateFrom(entity.project);
            Drawing = DrawingInfo.CreateFrom(entity.drawing);
            SystemOptions = SystemOptions.CreateFrom(entity.systemOptions);

            // Map children
            // Clear first in case this object is being re-populated
            Revisions.Clear();
            // A null or empty list leaves the collection empty but not null, and the Clear above
            // stops items from a previous load from being kept.
            if (!entity.revisions.IsNullOrEmpty())
                Revisions.AddItems(entity.revisions.Select(x => Revision.CreateFrom(x)));
            CustomProperties.Clear();
            if (!entity.customProperties.IsNullOrEmpty())
                CustomProperties.AddItems(entity.customProperties.Select(x => CustomProperty.CreateFrom(x)));

            // Each Person is stored under the same key it had in the entity dictionary.
            People.Clear();
            if (!entity.people.IsNullOrEmpty())
                foreach (var pair in entity.people)
                    People.Add(pair.Key, Person.CreateFrom(pair.Value));

            // The base mapping runs only after every property has been set from the entity.
            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            // Creates the entity on first save, then lets the base class map its part before the
            // fields below are written.
            if (Entity == null) Entity = new DocumentData();

            base.MapToEntity();

            // Map values from properties
            Entity.relatedRecordId = RelatedRecordId;
            Entity.name = Name;
            Entity.description = Description;
            // Null nested objects are written as null fields, which CreateFrom turns back into
            // null properties on load.
            Entity.fileInfo = FileInfo?.MapAndGetEntity();
            Entity.project = Project?.MapAndGetEntity();
            Entity.assembly = Assembly?.MapAndGetEntity();
            Entity.drawing = Drawing?.MapAndGetEntity();
            Entity.systemOptions = SystemOptions?.MapAndGetEntity();

            // Map children
            Entity.customProperties = CustomProperties.IsNullOrEmpty() ? null : new List<CustomPropertyData>(CustomProperties.GetEntityModels(true));
            // An empty collection is saved as null instead of an empty list. When the entity is
            // loaded again, MapFromEntity turns that null back into an empty collection.
            Entity.revisions = Revisions.IsNullOrEmpty() ? null : new List<RevisionData>(Revisions.GetEntityModels(true));

            Entity.people = People.IsNullOrEmpty()
                ? null
                : People.ToDictionary(x => x.Key, y => y.Value.MapAndGetEntity());
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the FileInfo on first use and stores it, so later calls return the same
        /// instance.
        /// </summary>
        public FileInfo GetFileInfo()
        {
            return FileInfo ?? (FileInfo = new FileInfo());
        }

        #endregion
    }
}
