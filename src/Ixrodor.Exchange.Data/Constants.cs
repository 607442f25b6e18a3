/*
 * Holds fixed values shared by the data layer: a minimum version string per product, the 3D
 * thumbnail image name and a file version string.
 */
using System;
using System.Collections.Generic;

using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data
{
    public static class Constants
    {
        /// <summary>
        /// Expression-bodied, so every read builds a new dictionary; a caller that edits the result
        /// never affects what other callers see.
        /// </summary>
        public static Dictionary<ProductNames, String> MinRequiredAppVersions => new Dictionary<ProductNames, string>
        {
            {ProductNames.Autodesk, "4.0" },
            {ProductNames.Tekla, "2.1" },
            {ProductNames.CloudServices, "6.5" }
        };

        public static readonly String Thumbnail3dImageName = "Thumbnail3dImage.png";

        public static readonly string FileVersion = "1.0";
    }
}
