/*
 * Static wrappers around VisioPackage that open a drawing, read its designer version or copy its
 * embedded data file out, and dispose the package before returning. They also compare ids without
 * regard to braces, and add or remove quotes by doubling any embedded quote.
 */
using System;
using System.IO;

using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Data;
using Ixrodor.Exchange.Core;
using System.IO.Packaging;

using Ixrodor.Exchange.Library;
using Newtonsoft.Json;
using NLog;

namespace Ixrodor.Designer.Library.Utility
{
    public class VisioHelper
    {
        private const string _DoubleQoutes = "\"\"";

        #region Designer Version

        public static Result<Version> GetDesignerVersion(string filePath)
        {
            using var visio = new VisioPackage(filePath);
            var versionStr = visio.GetDesignerVersion();
            if (versionStr.IsNullOrEmpty())
                return (Result<Version>)Result.Fail("This drawing has not been created in Ixrodor Designer");

            // Any version starting with "8." is read as 6.4.777.
            if (versionStr.StartsWith("8."))
                versionStr = "6.4.777";

            // A string that is not a valid version makes this constructor throw instead of
            // returning a failure.
            var result = new Version(versionStr);
            return Result.Ok(result);
        }

        public static bool AreUniqueIdsEqual(string uniqueId1, string uniqueId2)
        {
            if (uniqueId1.IsNullOrEmpty() || uniqueId2.IsNullOrEmpty())
                return false;

            // Braces are removed first, so "{ab}" and "ab" compare equal.
            var tmpId1 = uniqueId1.Replace("{", "").Replace("}", "");
            var tmpId2 = uniqueId2.Replace("{", "").Replace("}", "");
            return tmpId1.IsEqual(tmpId2, true, true);
        }

        #endregion Designer Version

        public static Result<string> ExtractDataFile(string visioFileName, string outputFileName = null)
        {
            // The package call sets the final extension (addb, xml or json) to match the stored
            // data type.
            if (outputFileName == null)
                outputFileName = Path.ChangeExtension(visioFileName, "");

            using var visio = new VisioPackage(visioFileName);
            return visio.ExtractDataFile(outputFileName);
        }

        public static string GetDesignerShortVersion(string filePath)
        {
            var fullVersionResult = GetDesignerVersion(filePath);
            // ToString(2) keeps only major and minor, e.g. 6.4.777 becomes "6.4".
            return fullVersionResult?.ValueOrDefault?.ToString(2);
        }

        public static string AddQuotes(string inStr)
        {
            if (inStr == null)
                return inStr;

            // Embedded quotes are doubled before wrapping, e.g. a"b becomes "a""b".
            inStr = inStr.Replace("\"", _DoubleQoutes);
            inStr = string.Format("\"{0}\"", inStr);
            return inStr;
        }

        public static string StripQuotes(string inStr)
        {
            if (inStr.IsNullOrEmpty())
                return inStr;

            // A lone `"` fails the length test and falls through unchanged.
            if (inStr.Left(1) == "\"" && inStr.Right(1) == "\"" && inStr.Length >= 2)
            {
                if (inStr.Length == 2)
                    return "";

                // Reverses AddQuotes, e.g. "a""b" becomes a"b.
                return inStr.Substring(1, inStr.Length - 2).Replace(_DoubleQoutes, "\"");
            }

            inStr = inStr.Replace(_DoubleQoutes, "\"");
            return inStr;
        }
    }
}
