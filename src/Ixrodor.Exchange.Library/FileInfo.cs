/*
 * Records file-level metadata: format version, authoring product, application name and version,
 * company, user, creation and modification times, and the minimum application version required per
 * product. A FileInfo created with the public constructor starts with the current time and
 * versions parsed from Constants. Versions are kept as Version objects in the model and as strings
 * in FileData, parsed on load and converted with ToString on save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data;
using Ixrodor.Exchange.Data.Entities;
using Ixrodor.Exchange.Library.Base;

namespace Ixrodor.Exchange.Library
{
    public class FileInfo : EntityModel<FileData>
    {
        #region Constructors

        /// <summary>
        /// Sets the defaults for a new file. The Version constructor throws if a constant string is
        /// not in version format.
        /// </summary>
        public FileInfo()
        {
            using (SuppressEvents())
            {
                CreateTime = DateTime.Now;
                FileVersion = new Version(Constants.FileVersion);
                // Builds a new dictionary for each instance, parsing every constant string into a
                // Version under the same product key.
                MinRequiredAppVersions = Constants.MinRequiredAppVersions.ToDictionary(x => x.Key, y => new Version(y.Value));
            }
        }

        protected FileInfo(FileData entity) : base(entity)
        {}

        protected FileInfo(FileInfo other) : base(other)
        {}

        #endregion

        #region Static Constructors

        public static FileInfo CreateFrom(FileData entity)
        {
            return entity != null ? new FileInfo(entity) : default(FileInfo);
        }

        public static FileInfo CreateFrom(FileInfo other)
        {
            return other != null ? new FileInfo(other) : default(FileInfo);
        }

        #endregion

        #region Properties

        public Version FileVersion { get => GetValue<Version>(); set => SetValue(value); }

        public Version AuthorAppVersion { get => GetValue<Version>(); set => SetValue(value); }

        /// <summary>
        /// With no stored name, the getter falls back to the ProductName enum's name; with both
        /// unset it returns null.
        /// </summary>
        public string AuthorAppName { get => GetValue<string>() ?? ProductName?.ToString(); set => SetValue(value); }

        public ProductNames? ProductName { get => GetValue<ProductNames?>(); set => SetValue(value); }

        public string CompanyName { get => GetValue<string>(); set => SetValue(value); }

        public string UserName { get => GetValue<string>(); set => SetValue(value); }

        public DateTime? CreateTime { get => GetValue<DateTime?>(); set => SetValue(value); }

        public DateTime? LastModified { get => GetValue<DateTime?>(); set => SetValue(value); }

        public Dictionary<ProductNames, Version> MinRequiredAppVersions { get => GetValue<Dictionary<ProductNames, Version>>(); set => SetValue(value); }

        #endregion

        #region Data Methods

        public override void MapFromEntity(FileData entity)
        {
            // Map values to properties
            FileVersion = entity.fileVersion.TryParse<Version>();
            AuthorAppVersion = entity.authorAppVersion.TryParse<Version>();
            ProductName = entity.productName;
            AuthorAppName = entity.authorAppName;
            CompanyName = entity.companyName;
            UserName = entity.userName;
            CreateTime = entity.createTime;
            LastModified = entity.lastModified;
            // A null dictionary in the record stays null, unlike a newly constructed FileInfo,
            // which always has one.
            MinRequiredAppVersions = entity.minRequiredAppVersions?.ToDictionary(x => x.Key, y => y.Value.TryParse<Version>());

            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            // Creates the record on first save; the base part is mapped before these fields.
            if (Entity == null) Entity = new FileData();

            base.MapToEntity();

            // Map values from properties
            Entity.fileVersion = FileVersion?.ToString();
            Entity.productName = ProductName;
            // Writes the getter's result, so a fallback name built from ProductName is saved as
            // the stored author name.
            Entity.authorAppName = AuthorAppName;
            Entity.authorAppVersion = AuthorAppVersion?.ToString();
            Entity.createTime = CreateTime;
            Entity.lastModified = LastModified;
            Entity.companyName = CompanyName;
            Entity.userName = UserName;
            // Keys are kept, and null version values become null strings.
            Entity.minRequiredAppVersions = MinRequiredAppVersions?.ToDictionary(x => x.Key, y => y.Value?.ToString());
        }

        #endregion
    }
}
