using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Data;
using Ixrodor.Exchange.Core;
using System.IO.Packaging;
using System.Data;
using Newtonsoft.Json;

namespace Ixrodor.Designer.Library.Utility
{
    /// <summary>
    /// This class uses System.IO.Packaging.Package to open Visio's .vsdx drawing files and retrieve stuff from them.
    /// It will keep the file open as long as this object is alive
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maint", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.IO.Packaging.Package.Open(System.String,System.IO.FileMode)")]
    public class VisioPackage : IDisposable
    {
        #region Constants

        /// <summary>Defines the Relationship Id for the metadata.</summary>
        private const string RelIdCore = @"http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties";

        /// <summary>Defines the Relationship Id for extended package properties.</summary>
        private const string RelIdExtended = @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties";

        /// <summary>Defines the Relationship Id for custom package properties.</summary>
        private const string RelIdCustom = @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties";

        /// <summary>Defines the Relationship Id for VBAProject part.</summary>
        private const string RelIdVbaProject = @"http://schemas.microsoft.com/office/2006/relationships/vbaProject";

        /// <summary>Defines the Base for relationships inside the package.</summary>
        private const string RelIdBase = @"http://schemas.openxmlformats.org/package/2006/relationships";

        /// <summary>Defines the Relationship Id for the Visio Document Saved VTypes.</summary>
        private const string RelIdVTypeProps = @"http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes";

        /// <summary>Defines the Relationship Id for the Visio Document Images.</summary>
        private const string RelIdImage = @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";

        /// <summary>Defines the Relationship Id for embedded OleObjects.</summary>
        private const string RelIdOleObject = @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/oleObject";

        /// <summary>Defines the Relationship Id for embedded packages.</summary>
        private const string RelIdPackage = @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/package";

        /// <summary>Defines the Relationship Id for the Visio Document.</summary>
        private const string RelIdDocument = @"http://schemas.microsoft.com/visio/2010/relationships/document";

        /// <summary>Defines the Relationship Id for Visio Document Masters.</summary>
        private const string RelIdMasters = @"http://schemas.microsoft.com/visio/2010/relationships/masters";

        /// <summary>Defines the Relationship Id for Visio Document Master.</summary>
        private const string RelIdMaster = @"http://schemas.microsoft.com/visio/2010/relationships/master";

        /// <summary>Defines the Relationship Id for the Visio Document's Pages.</summary>
        private const string RelIdPages = @"http://schemas.microsoft.com/visio/2010/relationships/pages";

        /// <summary>Defines the Relationship Id for the Visio Document's Page.</summary>
        private const string RelIdPage = @"http://schemas.microsoft.com/visio/2010/relationships/page";

        /// <summary>Defines the Relationship Id for the Visio Document's Solutions.</summary>
        private const string RelIdSolutions = @"http://schemas.microsoft.com/visio/2010/relationships/solutions";

        /// <summary>Defines the Relationship Id for the Visio Document's Solution.</summary>
        private const string RelIdSolution = @"http://schemas.microsoft.com/visio/2010/relationships/solution";

        /// <summary>Defines the Relationship Id for the Visio Document's Windows.</summary>
        private const string RelIdWindows = @"http://schemas.microsoft.com/visio/2010/relationships/windows";

        /// <summary>Defines the Relationship Id for the Visio Document's Data Connections.</summary>
        private const string RelIdDataConnections = @"http://schemas.microsoft.com/visio/2010/relationships/connections";

        /// <summary>Defines the Relationship Id for the Visio Document's Recordsets.</summary>
        private const string RelIdRecordsets = @"http://schemas.microsoft.com/visio/2010/relationships/recordsets";

        /// <summary>Defines the Relationship Id for the Visio Document's Validation.</summary>
        private const string RelIdValidation = @"http://schemas.microsoft.com/visio/2010/relationships/validation";

        /// <summary>Defines the Visio 2012 main namespace.</summary>
        private const string RelIdMain = @"http://schemas.microsoft.com/office/visio/2012/main";

        /// <summary>Defines the Content Type Xml.</summary>
        private const string CntTypeXml = @"application/xml";

        /// <summary>Defines the Content Type Json.</summary>
        private const string CntTypeJson = @"application/json";

        /// <summary>Defines the Content Type Cad.</summary>
        private const string CntTypeCAD = @"application/cad";

        /// <summary>Defines the Content Type Application.</summary>
        private const string CntTypeApp = @"application/vnd.openxmlformats-officedocument.extended-properties+xml";

        /// <summary>Defines the Content Type Core.</summary>
        private const string CntTypeCore = @"application/vnd.openxmlformats-package.core-properties+xml";

        /// <summary>Defines the Content Type Visio Document Main Macro Enabled.</summary>
        private const string CntTypeVisioDocM = @"application/vnd.ms-visio.drawing.macroEnabled.main+xml";

        /// <summary>Defines the Content Type Visio Document Main.</summary>
        private const string CntTypeVisioDoc = @"application/vnd.ms-visio.drawing.main+xml";

        /// <summary>Defines the Content Type Word Document Main.</summary>
        private const string CntTypeWordDoc = @"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml";

        /// <summary>Defines the Content Type Visio Document Windows.</summary>
        private const string CntTypeWindows = @"application/vnd.ms-visio.windows+xml";

        /// <summary>Defines the Content Type Visio Document Pages.</summary>
        private const string CntTypePages = @"application/vnd.ms-visio.pages+xml";

        /// <summary>Defines the Content Type Visio Document Page.</summary>
        private const string CntTypePage = @"application/vnd.ms-visio.page+xml";

        /// <summary>Defines the Content Type Visio Document Solutions.</summary>
        private const string CntTypeSolutions = @"application/vnd.ms-visio.solutions+xml";

        /// <summary>Defines the Content Type Visio Document Solution.</summary>
        private const string CntTypeSolution = @"application/vnd.ms-visio.solution+xml";

        /// <summary>Defines the Content Type Visio Document Masters.</summary>
        private const string CntTypeMasters = @"application/vnd.ms-visio.masters+xml";

        /// <summary>Defines the Content Type Visio Document Master.</summary>
        private const string CntTypeMaster = @"application/vnd.ms-visio.master+xml";

        /// <summary>Defines the Content Type Visio Document Recordsets.</summary>
        private const string CntTypeRecordsets = @"application/vnd.ms-visio.recordsets+xml";

        /// <summary>Defines the Content Type Visio Document Recordset.</summary>
        private const string CntTypeRecordset = @"application/vnd.ms-visio.recordset+xml";

        /// <summary>Defines the Content Type Visio Document Connections.</summary>
        private const string CntTypeConnections = @"application/vnd.ms-visio.connections+xml";

        /// <summary>Defines the Content Type VBAProject in the Visio Document.</summary>
        private const string CntTypeVbaProject = @"application/vnd.ms-office.vbaProject";

        /// <summary>Defines the Content Type of custom package properties.</summary>
        private const string CntTypeCustom = @"application/vnd.openxmlformats-officedocument.custom-properties+xml";

        /// <summary>Defines the content type of other embedded OLE objects.</summary>
        private const string CntTypeOleObject = @"application/vnd.openxmlformats-officedocument.oleObject";

        /// <summary>Defines the content type of the ActiveX.</summary>
        private const string contActivex = @"application/vnd.ms-office.activeX";

        /// <summary>Defines the content type of the Validation.</summary>
        private const string CntTypeValidation = @"application/vnd.ms-visio.validation+xml";

        /// <summary>Defines the Relationship Ids for scaffolding data files</summary>
        private const string RelIdScafData = @"https://www.ixrodor.com/ScaffoldDesigner/ScafData";
        /// <summary>
        /// Relationship type that AddScaffoldData creates for the database part and that
        /// ExtractDataFile follows to find it.
        /// </summary>
        private const string RelIdDesignerDb = @"https://www.ixrodor.com/designer/relationships/document";

        #endregion Constants

        #region Private

        /// <summary>
        /// Makes repeated Dispose calls return without closing the package again.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Fixed part locations for data files. GetDataFileType checks them, and AddScaffoldData
        /// deletes them before writing the database part.
        /// </summary>
        private Uri old_scafUriXml = new Uri("/Scaffold/ScafData.xml", UriKind.Relative);
        private Uri old_scafUriJson = new Uri("/Scaffold/ScaffoldData.json", UriKind.Relative);
        private Uri liteDbUri = new Uri($"/Ixrodor/{LiteDbManager.DocumentDbFileName}", UriKind.Relative);

        #endregion Private

        #region Constructors

        public VisioPackage(string filePath)
        {
            OpenVisioPackage(filePath);
        }

        public VisioPackage()
        {
        }

        #endregion Constructors

        #region Properties

        public string FilePath { get; set; }
        public Package PackageFile { get; set; }

        #endregion Properties

        /// <summary>
        /// Opens a Visio file for reading as a sys package
        /// </summary>
        public Package OpenVisioPackage(string filePath)
        {
            this.FilePath = filePath;
            // The file is opened read/write and stays locked until Dispose closes the package.
            this.PackageFile = Package.Open(filePath, FileMode.Open, FileAccess.ReadWrite);
            // A package without a document relationship is rejected, so the other members can
            // assume GetDocument is not null.
            if (GetDocument() == null)
                throw new Exception("This is not a valid Visio (.vsdx) drawing file");

            return this.PackageFile;
        }

        /// <summary>
        /// Looks up a packagePart based on the given relationship
        /// </summary>
        public PackagePart GetPackagePart(string relationship)
        {
            // Only the first package-level relationship of this type is used. Its target is
            // resolved against the package root, and null is returned when the target part does
            // not exist.
            var packageRelationship = PackageFile.GetRelationshipsByType(relationship).FirstOrDefault();
            if (packageRelationship == null)
                return null;

            var uri = PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), packageRelationship.TargetUri);
            if (!PackageFile.PartExists(uri))
                return null;

            var packagePart = PackageFile.GetPart(uri);
            return packagePart;
        }

        public PackagePart GetPackagePart(PackagePart sourcePart, string relationship, string resourceId = "")
        {
            var collection = sourcePart.GetRelationshipsByType(relationship);
            // An empty resourceId takes the first relationship of the type. Otherwise the
            // relationship Id must match exactly.
            var packageRelationship = resourceId.IsNullOrEmpty()
                ? collection.FirstOrDefault()
                : collection.FirstOrDefault(x => x.Id == resourceId);
            if (packageRelationship == null)
                return null;

            // The target is resolved relative to the source part's URI, not the package root.
            Uri uri = PackUriHelper.ResolvePartUri(sourcePart.Uri, packageRelationship.TargetUri);
            var packagePart = PackageFile.GetPart(uri);
            return packagePart;
        }

        public PackagePart GetDocument()
        {
            var packagePart = GetPackagePart(VisioPackage.RelIdDocument);
            return packagePart;
        }

        /// <summary>
        /// Gets the pages part
        /// </summary>
        public PackagePart GetPages()
        {
            var packagePart = GetPackagePart(GetDocument(), VisioPackage.RelIdPages);
            return packagePart;
        }

        /// <summary>
        /// Returns the desired package part (if it exists). We won't add it for you!
        /// </summary>
        public PackagePart GetPage(string resourceId = "")
        {
            // With the default empty id, this returns the first page in the pages part.
            var packagePart = GetPackagePart(GetPages(), VisioPackage.RelIdPage, resourceId);
            return packagePart;
        }

        public IEnumerable<XElement> GetPlanPageSheet()
        {
            var rootxDoc = GetXMLFromPart(GetPages());
            var rootx = rootxDoc.Descendants();
            var planElmt = rootx.FirstOrDefault(x => (string)x.GetAttribValue("NameU") == "Plan");
            var pageSheet = GetXElementsByType(planElmt.Descendants(), "PageSheet").FirstOrDefault();
            var cells = GetXElementsByType(pageSheet.Descendants(), "Cell");
            return cells;
        }

        /// <summary>
        /// Retrieves the Package Part for the page that represents the current Plan view.
        /// </summary>
        public PackagePart GetPlanPage()
        {
            var rootxDoc = GetXMLFromPart(GetPages());
            var rootx = rootxDoc.Descendants();
            var planElmt = rootx.FirstOrDefault(x => (string)x.GetAttribValue("NameU") == "Plan");
            // The Rel element and its id attribute are matched by local name only, so namespace
            // prefixes do not matter. The id is null when no page has NameU "Plan".
            var planPageId = planElmt?.Elements().FirstOrDefault(x => x.Name.LocalName == "Rel")?.Attributes().FirstOrDefault(x => x.Name.LocalName == "id").Value;

            var packagePart = GetPage(planPageId);
            return packagePart;
        }

        /// <summary>
        /// Converts a package part to an xdocument that can be used to query the XML values.
        /// </summary>
        public XDocument GetXMLFromPart(PackagePart packagePart)
        {
            if (packagePart == null)
                return null;

            // The stream is closed before returning, and the XDocument lives on independently of
            // the part.
            using (Stream stream = packagePart.GetStream())
            {
                XDocument document = XDocument.Load(stream);
                return document;
            }
        }

        public void SaveXDocToPart(PackagePart part, XDocument partXML)
        {
            // Solution parts are written as UTF-8 with no XML declaration. All other parts go
            // through XDocument.Save, which writes one.
            if (part.ContentType == CntTypeSolution)
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = System.Text.Encoding.UTF8;
                settings.OmitXmlDeclaration = true;

                using (XmlWriter writer = XmlWriter.Create(part.GetStream(FileMode.Create, FileAccess.ReadWrite), settings))
                {
                    partXML.WriteTo(writer);
                    writer.Flush();
                }
            }
            else
            {
                // FileMode.Create replaces the part's content, so shorter XML leaves no trailing
                // bytes.
                using (Stream stream = part.GetStream(FileMode.Create, FileAccess.ReadWrite))
                {
                    partXML.Save(stream);
                    stream.Position = 0;
                }
            }

            // Flushes after every save so the change reaches the file without waiting for Dispose.
            PackageFile.Flush();
        }

        public List<PackagePart> GetOleObjectParts()
        {
            var result = new List<PackagePart>();
            foreach (var oneRel in this.PackageFile.GetParts())
            {
                // Relationship parts under the embeddings folder have "_rels" in their URI and are
                // excluded, leaving only the embedded objects.
                if (oneRel.Uri.ToString().StartsWith("/visio/embeddings/") && !oneRel.Uri.ToString().Contains("_rels"))
                    result.Add(oneRel);
            }

            return result;
        }

        /// <summary>
        /// Used for Interface Math Library.  Returns an xml document created from the specified Visio
        /// Solution's Solution XML package part.  Null is returned if the solution is not found.
        /// </summary>
        /// <param name="solutionName"></param>
        /// <returns></returns>
        public XDocument GetSolutionXml(string solutionName)
        {
            var solutionsPart = GetPackagePart(GetDocument(), VisioPackage.RelIdSolutions);
            if (solutionsPart == null)
                return null;

            var solutionurix = GetXMLFromPart(solutionsPart);
            // A missing solutions part gives null, but a missing named solution throws.
            var solutionEle = GetXElementsByAttribute(solutionurix.Descendants(), "Name", solutionName).FirstOrDefault();
            if (solutionEle == null)
                throw new Exception("Unable to find SolutionXML part");

            // The first attribute of the Rel element is taken as the relationship id.
            string solutionId = solutionEle.Elements().Where(x => x.Name.LocalName == "Rel").FirstOrDefault().FirstAttribute.Value;
            var solutionPart = GetPackagePart(solutionsPart, VisioPackage.RelIdSolution, solutionId);
            return GetXMLFromPart(solutionPart);
        }

        /// <summary>
        /// This will overwrite the corresponding Visio Package part in the Visio Document package.
        /// </summary>
        /// <param name="solutionName"></param>
        /// <param name="solutionXDoc"></param>
        public void SetSolutionXml(string solutionName, XDocument solutionXDoc)
        {
            // Unlike GetSolutionXml, any missing piece here makes the call return without writing.
            var solutionsPart = GetPackagePart(GetDocument(), VisioPackage.RelIdSolutions);
            if (solutionsPart == null)
                return;

            var solutionEle = GetXElementsByAttribute(GetXMLFromPart(solutionsPart).Descendants(), "Name", solutionName).FirstOrDefault();
            PackagePart solutionPart = null;
            if (solutionEle != null)
            {
                string solutionId = solutionEle.Elements().Where(x => x.Name.LocalName == "Rel").FirstOrDefault().FirstAttribute.Value;
                solutionPart = GetPackagePart(solutionsPart, VisioPackage.RelIdSolution, solutionId);
            }

            if (solutionPart != null)
                SaveXDocToPart(solutionPart, solutionXDoc);
        }

        public void CreateNewPackagePart(XDocument partXML, Uri packageLocation, string contentType, string relationship, CompressionOption compress = CompressionOption.Normal)
        {
            // An existing part keeps its content. The relationship is still created on every call,
            // so repeated calls add repeated package-level relationships.
            if (!PackageFile.PartExists(packageLocation))
            {
                PackagePart part = PackageFile.CreatePart(packageLocation, contentType, compress);
                using (Stream stream = part.GetStream(FileMode.Create, FileAccess.ReadWrite))
                {
                    partXML.Save(stream);
                }
            }

            PackageFile.CreateRelationship(packageLocation, TargetMode.Internal, relationship);
        }

        /// <summary>
        /// Extracts the given drawing's designer version
        /// </summary>
        public string GetDesignerVersion()
        {
            var pkgPart = GetPackagePart(RelIdScafData);
            if (pkgPart != null)
            {
                // The first line decides the format. The stream is rewound and the reader's buffer
                // discarded so that the XML or JSON reader starts at the first byte.
                var stream = pkgPart.GetStream();
                using (var srm = new StreamReader(stream))
                {
                    var first = srm.ReadLine().Trim();
                    stream.Position = 0;
                    srm.DiscardBufferedData();
                    if (first.StartsWith("<"))
                    {
                        using (var reader = XmlReader.Create(stream))
                        {
                            reader.ReadToFollowing("AppVersion");
                            return reader.ReadElementContentAsString();
                        }
                    }
                    else if (first.StartsWith("{"))
                    {
                        using (var reader = new JsonTextReader(srm))
                        {
                            while (reader.Read())
                            {
                                if (reader.TokenType != JsonToken.StartObject)
                                {
                                    // Matches the property name token, then ReadAsString reads the
                                    // value that follows it.
                                    if (reader.Value?.ToString() == "AppVersion")
                                    {
                                        return reader.ReadAsString();
                                    }
                                }
                            }
                            // A JSON data part without AppVersion returns empty here, and the
                            // document cell is never consulted.
                            return string.Empty;
                        }
                    }
                }
            }

            // Next try the ID cell in Visio
            var cell = GetVisCell(GetXMLFromPart(GetDocument()).Descendants(), "User.ScaffoldID.Prompt");
            if (cell == null || cell.Value.IsNullOrEmpty())
                return string.Empty;

            return VisioHelper.StripQuotes(cell.Value);
        }

        /// <summary>
        /// Gets the type of data file stored in the Drawing Package file
        /// </summary>
        public DesignDataFileType GetDataFileType()
        {
            // The order matters: a package holding the database part reports LiteDb even if the
            // older parts are still present.
            if (this.PackageFile.PartExists(liteDbUri))
                return DesignDataFileType.LiteDb;

            if (this.PackageFile.PartExists(old_scafUriJson))
                return DesignDataFileType.Json;

            // Falls back to sniffing the first line of the related data part. "<" means XML and
            // "{" means JSON.
            var pkgPart = GetPackagePart(RelIdScafData);
            if (pkgPart != null)
            {
                using (var srm = new StreamReader(pkgPart.GetStream()))
                {
                    var first = srm.ReadLine().Trim();
                    if (first.StartsWith("<"))
                        return DesignDataFileType.Xml;
                    
                    if (first.StartsWith("{"))
                        return DesignDataFileType.Json;
                }
            }

            return DesignDataFileType.Unknown;
        }

        public void AddScaffoldData(string filePath)
        {
            PackagePart part = null;
            // The older data parts are removed so that the database part is the only data part
            // left in the package.
            if (this.PackageFile.PartExists(old_scafUriJson))
                this.PackageFile.DeletePart(old_scafUriJson);

            if (this.PackageFile.PartExists(old_scafUriXml))
                this.PackageFile.DeletePart(old_scafUriXml);

            if (this.PackageFile.PartExists(liteDbUri))
                part = this.PackageFile.GetPart(liteDbUri);

            // The relationship is created only together with a new part, so reusing an existing
            // part adds no duplicate relationship.
            if (part == null)
            {
                part = this.PackageFile.CreatePart(liteDbUri, CntTypeJson, CompressionOption.Normal);
                this.PackageFile.CreateRelationship(liteDbUri, TargetMode.Internal, VisioPackage.RelIdDesignerDb);
            }

            // Bytes are copied between the base streams, so the file is stored without any text
            // re-encoding. FileMode.Create truncates the old content first.
            using (var oldReader = new StreamReader(filePath))
            using (var writer = new StreamWriter(part.GetStream(FileMode.Create, FileAccess.ReadWrite)))
                oldReader.BaseStream.CopyTo(writer.BaseStream);

            this.PackageFile.Flush();
        }

        /// <summary>
        /// Gets the version cell
        /// </summary>
        /// <returns></returns>
        public VisioCellXml GetVersionCell()
        {
            return GetDocumentCell("User.ScaffoldID.Prompt");
        }

        /// <summary>
        /// Each call loads a fresh XDocument. Edits to a returned cell are lost unless
        /// SaveDocumentCell writes them back before the next load.
        /// </summary>
        public VisioCellXml GetDocumentCell(string cellName)
        {
            var xdoc = GetXMLFromPart(GetDocument());
            var cell = GetVisCell(xdoc.Descendants(), cellName);
            return cell;
        }
        
        public void SaveDocumentCell(VisioCellXml cell)
        {
            var doc = GetDocument();
            // Writes back the whole document that the cell's element belongs to, so the cell must
            // come from the document part's XML.
            this.SaveXDocToPart(doc, cell.XElement.Document);
        }
        
        public Result<string> ExtractDataFile(string outputFileName)
        {
            var dataFileType = GetDataFileType();
            PackagePart part;
            if (dataFileType == DesignDataFileType.LiteDb)
            {
                part = GetPackagePart(RelIdDesignerDb);
                // Only the extension is replaced. For example, "out.tmp" becomes "out.addb".
                outputFileName = Path.ChangeExtension(outputFileName, "addb");
            }
            else
            {
                part = GetPackagePart(RelIdScafData);
                // Unknown is treated like JSON and gets the "json" extension.
                outputFileName = Path.ChangeExtension(outputFileName, dataFileType == DesignDataFileType.Xml ? "xml" : "json");
            }
            
            if (part == null)
                return (Result<string>)Result.Fail("Unable to find Designer scaffold data inside this drawing file");

            // The raw bytes are copied, and the output file is overwritten if it already exists.
            using (var oldReader = new StreamReader(part.GetStream()))
            using (var writer = new StreamWriter(outputFileName))
                oldReader.BaseStream.CopyTo(writer.BaseStream);

            return Result.Ok(outputFileName);
        }

        /// <summary>
        /// Helper functions to get shape information
        /// </summary>
        public static IEnumerable<XElement> GetXElementsByName(XDocument xdoc, string elementType)
        {
            IEnumerable<XElement> descendants = xdoc.Descendants();
            List<XElement> foundElements = (from descendant in descendants
                                            where (descendant.Name.LocalName == elementType)
                                            select descendant).ToList();
            return foundElements;
        }

        /// <summary>
        /// Helper functions to get shape information
        /// </summary>
        public static IEnumerable<XElement> GetXElementsByType(IEnumerable<XElement> xdocElements, string elementType)
        {
            // Results are materialised into a list, so enumerating them again does not repeat the
            // search.
            List<XElement> foundElements = (from xdocElement in xdocElements
                                            where xdocElement.Name.LocalName == elementType
                                            select xdocElement).ToList();
            return foundElements;
        }

        /// <summary>
        /// Helper functions to get shape information
        /// </summary>
        public static IEnumerable<XElement> GetXElementsByAttribute(IEnumerable<XElement> xdocElements, string attributeName)
        {
            List<XElement> foundElements = (from xdocElement in xdocElements
                                            where xdocElement.HasAttributes && xdocElement.Attribute(attributeName) != null
                                            select xdocElement).ToList();
            return foundElements;
        }

        /// <summary>
        /// Helper functions to get shape information
        /// </summary>
        public static IEnumerable<XElement> GetXElementsByAttribute(IEnumerable<XElement> xdocElements, string attributeName, string attributeValue)
        {
            List<XElement> foundElements = (from xdocElement in xdocElements
                                            where xdocElement.HasAttributes &&
                                                  xdocElement.Attribute(attributeName) != null &&
                                                  xdocElement.Attribute(attributeName).Value == attributeValue
                                            select xdocElement).ToList();
            return foundElements;
        }

        /// <summary>
        /// Helper functions to get shape information
        /// </summary>
        public static IEnumerable<XElement> GetXElementsByAttribute(IEnumerable<XElement> xdocElements, string elementType, string attributeName, string attributeValue)
        {
            List<XElement> elementDesc = GetXElementsByType(xdocElements, elementType).ToList();
            List<XElement> foundElements = (from xdocElement in elementDesc
                                            where xdocElement.HasAttributes &&
                                                  xdocElement.Attribute(attributeName) != null &&
                                                  xdocElement.Attribute(attributeName).Value == attributeValue
                                            select xdocElement).ToList();
            return foundElements;
        }

        /// <summary>
        /// Helper functions to get shape information
        /// </summary>
        public static IEnumerable<XElement> GetElementsByName(IEnumerable<XElement> xdocElements, string type, string name)
        {
            var elements = GetXElementsByType(xdocElements, type);
            return GetXElementsByAttribute(elements, "N", name);
        }

        /// <summary>
        /// Helper functions to get shape information
        /// </summary>
        public static IEnumerable<XElement> GetSectionElements(IEnumerable<XElement> xdocElements, string sectionName)
        {
            var sections = GetXElementsByType(xdocElements, "Section");
            return GetXElementsByAttribute(sections, "N", sectionName);
        }

        /// <summary>
        /// Helper functions to get shape information
        /// </summary>
        public static IEnumerable<XElement> GetRowElements(IEnumerable<XElement> xdocElements, string rowName)
        {
            var rows = GetXElementsByType(xdocElements, "Row");
            return GetXElementsByAttribute(rows, "N", rowName);
        }

        /// <summary>
        /// Helper functions to get shape information
        /// </summary>
        public static IEnumerable<XElement> GetCellElements(IEnumerable<XElement> xdocElements, string cellName)
        {
            var cells = GetXElementsByType(xdocElements, "Cell");
            return GetXElementsByAttribute(cells, "N", cellName);
        }

        public static IEnumerable<VisioCellXml> GetVisCells(IEnumerable<XElement> xdocElements, string cellName)
        {
            var cells = GetCellElements(xdocElements, cellName);
            // The Select is lazy, so each enumeration builds new VisioCellXml wrappers.
            return cells.Select(x => new VisioCellXml(x));
        }

        /// <summary>
        /// Gets the visio cell matching the longname given
        /// </summary>
        public static VisioCellXml GetVisCell(IEnumerable<XElement> xdocElements, string cellLongName)
        {
            // A long name has one, two or three dot-separated parts: cell, row.cell, or
            // section.row.cell. For example, "User.ScaffoldID.Prompt" is section "User", row
            // "ScaffoldID", cell "Prompt". Any other count returns null.
            var parts = cellLongName.Split('.');
            if (parts.Length == 1)
                return GetVisCells(xdocElements, parts[0]).FirstOrDefault();
            
            if (parts.Length == 2)
            {
                //Row and cell
                var row = GetRowElements(xdocElements, parts[0]).FirstOrDefault();
                if (row != null)
                    return GetVisCells(row.Descendants(), parts[1]).FirstOrDefault();
            }
            else if (parts.Length == 3)
            {
                //Section, Row, and Cell
                var section = GetSectionElements(xdocElements, parts[0]).FirstOrDefault();
                if (section != null)
                {
                    var row = GetRowElements(section.Descendants(), parts[1]).FirstOrDefault();
                    if (row != null)
                        return GetVisCells(row.Descendants(), parts[2]).FirstOrDefault();
                }
            }

            return null;
        }
        
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            // Closing the package saves any pending changes to the file. PackageFile is then
            // cleared so later calls cannot reach the closed package.
            if (disposing)
            {
                if (this.PackageFile != null)
                    this.PackageFile.Close();
                
                this.PackageFile = null;
            }

            _disposed = true;
        }

        #endregion IDisposable Members
    }
}
