/*
 * Records which product and application wrote an exchange file, who wrote it and when, with its
 * format version and minimum application versions.
 */
using System;
using System.Collections.Generic;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data.Entities
{
    public class FileData : EntityBase
    {
        #region Public properties
        public ProductNames? productName { get; set; }
        public string authorAppName { get; set; }
        public string authorAppVersion { get; set; }
        public string companyName { get; set; }
        public string userName { get; set; }
        public DateTime? createTime { get; set; }
        public DateTime? lastModified { get; set; }
        /// <summary>
        /// Both defaults come from Constants at construction and remain unless the caller or a
        /// deserializer replaces them.
        /// </summary>
        public string fileVersion { get; set; } = Constants.FileVersion;
        public Dictionary<ProductNames, string> minRequiredAppVersions { get; set; } = Constants.MinRequiredAppVersions;
        #endregion
    }
}
