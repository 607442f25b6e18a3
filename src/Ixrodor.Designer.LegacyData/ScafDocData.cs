/*
 * Holds a scaffold document as a flat list of entity records, loaded from an XML or JSON file or
 * from an element inside an XDocument. Filtered views pick entities out by their TypeName string.
 * RebuildObjectGraph links Parent and Children through ParentID and sets a flag that GetChildren
 * reads. Before that call, GetChildren scans the whole list; after it, GetChildren returns the
 * linked Children lists. Both loaders rely on the XmlRoot and DataMember names below matching the
 * stored data.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    [DataContract(Name = "ScaffoldData")]
    [XmlRoot("ScaffoldData")]
    public class ScafDocData
    {
        #region Private Variables
        /// <summary>
        /// Set only by a RebuildObjectGraph call that finishes without an exception, and never
        /// reset, so later GetChildren calls keep using the linked lists even if the entity list
        /// changes afterwards.
        /// </summary>
        private bool _TreeBuilt = false;
        #endregion
        public ScafDocData()
        {
            ScafEntityDataList = new List<ScafEntityData>();
            // Both serializers used below build the object through this constructor before filling
            // members, so a file with no AppVersion value keeps this default.
            AppVersion = "6.5";
        }

        [DataMember]
        public string AppVersion { get; set; }
        /// <summary>
        /// The converter on ScaffoldID makes a malformed GUID in JSON read as null instead of
        /// failing the whole file.
        /// </summary>
        [DataMember]
        [JsonConverter(typeof(NullableGuidConverter))]
        public Guid? ScaffoldID { get; set; }
        /// <summary>
        /// The enum is read and written by its member name in JSON rather than by its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [DataMember]
        public eScafSystemID? ScafSysId { get; set; }
        [DataMember]
        public DateTime? LastTimeSaved { get; set; }
        /// <summary>
        /// Data contracts, including JSON read through Json.NET, see this list as "Entities", while
        /// XML stores each item as a repeated "Entity" element with no wrapping element.
        /// </summary>
        [DataMember(Name = "Entities")]
        [XmlElement("Entity")]
        public List<ScafEntityData> ScafEntityDataList { get; set; }

        /// <summary>
        /// This view and the ones below rescan the list on every access and return new objects, so
        /// adding to or removing from a returned list does not change ScafEntityDataList;
        /// ScaffoldData is null when no entity has TypeName "Scaffold".
        /// </summary>
        [XmlIgnore]
        public ScafEntityData ScaffoldData => ScafEntityDataList.FirstOrDefault(x => x.TypeName == "Scaffold");

        [XmlIgnore]
        public List<ScafEntityData> ModelDataList => ScafEntityDataList.Where(x => x.TypeName == "ScafModel").ToList();
        /// <summary>
        /// An entity counts as an element only when its TypeName is listed in ScafElementTypes.
        /// </summary>
        [XmlIgnore]
        public List<ScafEntityData> ElementDataList => ScafEntityDataList.Where(x => ScafElementTypes.Contains(x.TypeName)).ToList();

        [XmlIgnore]
        public List<ScafEntityData> BomDataList => ScafEntityDataList.Where(x => x.TypeName == "BomItem").ToList();
        [XmlIgnore]
        public List<ScafEntityData> XRefDataList => ScafEntityDataList.Where(x => x.TypeName == "ScafXRef").ToList();

        /// <summary>
        /// This is the list of type names used by ElementDataList and by GetElements; a type name
        /// that is not listed here is left out of both.
        /// </summary>
        public static List<String> ScafElementTypes = new List<string> { "ScafElement", "ScafBay", "ScafBayLevel", "ScafBayPanel", "ScafLevelPanel",
            "ScafBracketBay", "ScafConnectBay", "ScafBridge", "ScafLadderRun", "ScafNode", "ScafStairLevel",
            "ScafStairTower", "ScafStructure", "ScafRectangular", "ScafBoiler", "ScafRound", "ScafVertical" };

        /// <summary>
        /// Enumerates source several times, so it must yield the same objects on each pass or the
        /// links are lost; any exception is printed and the tree is left only partly linked.
        /// </summary>
        public void RebuildObjectGraph(IEnumerable<ScafEntityData> source)
        {
            try
            {
                foreach (var item in source)
                {
                    // Clearing first means that entities with no children in this source end up
                    // with an empty list, and no links remain from an earlier call.
                    item.Children = new List<ScafEntityData>();
                    item.Parent = null;
                }
                // Example: B and C both having ParentID equal to A's ID produce one entry, A.ID
                // mapped to the list [B, C].
                var entitiesWithParents = source.Where(x => x.ParentID.HasValue)
                                              .GroupBy(i => i.ParentID)
                                              .ToDictionary(g => g.Key.Value, g => g.ToList());

                // A lookup tolerates duplicate IDs, where a dictionary would throw; the first
                // entity with that ID becomes the parent.
                var ILoentities = source.ToLookup(x => x.ID);

                foreach (var pair in entitiesWithParents)
                {
                    ScafEntityData parent = ILoentities[pair.Key].FirstOrDefault();
                    // Children whose ParentID matches no entity in source keep Parent null and
                    // cannot be reached through any Children list.
                    if (parent != null)
                    {
                        parent.Children = pair.Value;
                        parent.Children.ToList().ForEach(x => x.Parent = parent);
                    }
                }
                _TreeBuilt = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
        
        /// <summary>
        /// Only entities with no ParentID count as roots, so an entity whose parent is missing is
        /// neither a root nor anyone's child.
        /// </summary>
        public IList<ScafEntityData> GetRootData(IEnumerable<ScafEntityData> source) => source.Where(x => x.ParentID == null).ToList();

        /// <summary>
        /// Before the tree is built this returns a lazy query over ScafEntityDataList matched by
        /// ID; after it is built, it returns the linked list, or an empty one when Children is
        /// null.
        /// </summary>
        public IEnumerable<ScafEntityData> GetChildren(ScafEntityData parentData)
        {
            if (_TreeBuilt)
                return parentData.Children ?? new List<ScafEntityData>();
            else
                return ScafEntityDataList.Where(x => x.ParentID == parentData.ID);
        }

        /// <summary>
        /// Matches on the short name of T: a T named ScafBay returns the entries with TypeName
        /// "ScafBay", and a T whose name is not in ScafElementTypes returns an empty list.
        /// </summary>
        public List<ScafEntityData> GetElements<T>()
        {
            var typeName = typeof(T).Name;
            return ElementDataList.Where(x => x.TypeName == typeName).ToList();
        }

        /// <summary>
        /// Returns null when the file is missing or any read fails; the error is printed to the
        /// console. The format is chosen by trying a full XML parse first, and anything that is not
        /// well-formed XML is read as JSON.
        /// </summary>
        public static ScafDocData DeserializeFromFile(string filePath)
        {
            if (!File.Exists(filePath))
                return null;
            ScafDocData solDocData = null;
            try
            {
                if (IsXmlFile(filePath))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ScafDocData));
                    using (XmlReader reader = XmlReader.Create(filePath))
                    {
                        // Look for the start of the document
                        if (reader.LocalName == "")
                            reader.MoveToContent();
                        // This handles the case where our content root is wrapped
                        if (reader.LocalName == "SolutionXML")
                        {
                            // When the root element is a SolutionXML wrapper, the reader moves
                            // forward until it sits on the ScaffoldData element, so the serializer
                            // begins there rather than at the wrapper.
                            while (reader.LocalName != "ScaffoldData")
                            {
                                reader.Read();
                                // MoveToContent skips nodes such as whitespace, which have an
                                // empty LocalName, so the loop only ever tests element names.
                                if (reader.LocalName == "")
                                    reader.MoveToContent();
                            }
                        }
                        // Deserialize starts at the reader's current node, which must be a
                        // ScaffoldData element to match the XmlRoot.
                        solDocData = (ScafDocData)serializer.Deserialize(reader);
                    }
                }
                else
                {
                    using (TextReader textReader = File.OpenText(filePath))
                    {
                        JsonSerializer serializer = new JsonSerializer();
                        // Json.NET follows the DataContract attributes, so only DataMember
                        // properties are read, and the entity list is read from an "Entities"
                        // property.
                        solDocData = (ScafDocData)serializer.Deserialize(textReader, typeof(ScafDocData));
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return solDocData;
        }

        /// <summary>
        /// Loads and parses the whole file, so XML files are read twice; only XmlException means
        /// "not XML", and any other error, such as a missing file, is thrown to the caller.
        /// </summary>
        public static bool IsXmlFile(string filePath)
        {
            try
            {
                var _ = XDocument.Load(filePath);
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the selected element to a temporary .xml file next to the drawing path,
        /// deserializes it from there, and deletes the file. Exceptions are not caught here.
        /// </summary>
        public static ScafDocData DeserializeXML(XDocument solXML, string dwgFilePath)
        {
            // Takes the first child of the document's root element; for example,
            // <Root><ScaffoldData/></Root> selects the ScaffoldData element.
            var scafSolution = solXML.Elements().FirstOrDefault().Elements().FirstOrDefault();
            if (scafSolution == null)
                throw new Exception("Unable to load data from drawing");
            // This check runs only after the element lookup, so an empty drawing path still throws
            // first when no element is found.
            if (dwgFilePath.IsNullOrEmpty())
                return null;
            // For example, "plan.dwg" becomes "plan.xml", and any existing file with that name is
            // deleted and overwritten.
            var scafSolPath = Path.ChangeExtension(dwgFilePath, ".xml");
            if (File.Exists(scafSolPath))
                File.Delete(scafSolPath);

            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.Encoding = new UnicodeEncoding(false, false);
            writerSettings.Indent = false;
            writerSettings.OmitXmlDeclaration = true;

            using (StreamWriter streamWriter = new StreamWriter(scafSolPath))
            {
                using (XmlWriter writer = XmlWriter.Create(streamWriter, writerSettings))
                {
                    scafSolution.WriteTo(writer);
                }
                streamWriter.Close();
            }

            XmlSerializer serializer = new XmlSerializer(typeof(ScafDocData));
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            ScafDocData solDocData = null;
            using (StreamReader streamReader = new StreamReader(scafSolPath))
            {
                using (XmlReader reader = XmlReader.Create(streamReader, readerSettings))
                {
                    // XmlSerializer throws InvalidOperationException when the written element is
                    // not named ScaffoldData.
                    solDocData = (ScafDocData)serializer.Deserialize(reader);
                }
                streamReader.Close();
            }
            // The file is deleted only after a successful read, because an exception above leaves
            // this method before this line.
            File.Delete(scafSolPath);
            return solDocData;
        }
    }
}
