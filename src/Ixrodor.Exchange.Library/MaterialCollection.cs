/*
 * Keeps Material business objects that wrap MaterialData entities, and moves them between the
 * database and XML or JSON files. Load fills the collection from a repository query and wraps each
 * entity with Material.CreateFrom; CreateFrom and FetchAll build new collections the same way. The
 * import methods turn file content into MaterialData, wrap each one, give every item that has no
 * Id a new ObjectId, then hand the list to AddOrUpdateItems. The export methods map each item back
 * to its entity and serialize it with the settings from GetJsonSettings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Linq;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data;
using Ixrodor.Exchange.Data.Entities;
using LiteDB;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Ixrodor.Exchange.Library
{
    /// <summary>
    /// Material collection business object (BO).
    /// </summary>
    public class MaterialCollection : DbEntityModelCollection<Material, MaterialData>
    {
        /// <summary>
        /// Quick reference to a Part to get fetch an object by its part number
        /// </summary>
        /// <param name="partNo"></param>
        /// <returns></returns>
        public Material this[string partNo] => this.Items.FirstOrDefault(x => x.PartNumber == partNo);

        /// <summary>
        /// Builds a collection only from the entities passed in, with no database access; each
        /// entity is wrapped through Material.CreateFrom.
        /// </summary>
        public static MaterialCollection CreateFrom(IEnumerable<MaterialData> entities)
        {
            var returnValue = new MaterialCollection();
            returnValue.AddItems(entities.Select(x => Material.CreateFrom(x)));

            return returnValue;
        }

        /// <summary>
        /// Load list of Material using simple object collection on passed "Criteria" (in places where no data filter specified).
        /// </summary>
        /// <returns></returns>
        public override void Load()
        {
            // Existing items are cleared first, so repeated calls replace the contents rather than
            // append to them.
            Items.Clear();

            if (Criteria == null)
            {
                // A null Criteria becomes a match-all predicate, so the whole Materials set is
                // loaded; the predicate is stored back into Criteria and stays there for later
                // calls.
                Criteria = x => true;
            }

            using (var repository = DbContextManager.Default.GetRepository())
            {
                // ToList runs the query while the repository is still open; the entities are
                // wrapped only after that.
                AddItems(repository.Materials.Where(Criteria).ToList()
                    .Select(x => Material.CreateFrom(x)));
            }

            // Runs only after every loaded item has been added.
            MarkClean();
        }

        public static IEnumerable<Material> FetchAll(Expression<Func<MaterialData, bool>> filter = null)
        {
            var returnValue = new MaterialCollection();
            // Loads through the Load overload that takes the filter, then returns only the Items
            // of this temporary collection.
            returnValue.Load(filter);

            return returnValue.Items;
        }

        #region Import/Export 

        /// <summary>
        /// Reads one of two XML layouts, chosen by the root name. An "ArrayOfMaterial" root is read
        /// field by field with unit conversion. Any other root has each Material element converted
        /// to JSON and deserialized straight into MaterialData.
        /// </summary>
        public void ImportFromXml(string filePath)
        {
            var serializerSettings = GetJsonSettings();
            serializerSettings.TypeNameHandling = TypeNameHandling.None;

            var xdoc = XDocument.Load(filePath);
            var materialDatas = new List<MaterialData>();
            if (xdoc.Root.Name == "ArrayOfMaterial")
            {
                foreach (var xMat in xdoc.Descendants().Where(x => x.Name.LocalName.IsEqual("Material", true)))
                {
                    var mat = new MaterialData();

                    // Part numbers are cut to 20 characters, and a blank one is replaced with a
                    // random 20-character string.
                    mat.partNo = XmlHelper.GetChildElementValue(xMat, "PartNo").Left(20);
                    if (string.IsNullOrWhiteSpace(mat.partNo))
                    {
                        mat.partNo = Utils.RandomString(20);
                    }

                    var mySystems = XmlHelper.GetChildElementValue(xMat, "SupportedScafSystemList");
                    if (!string.IsNullOrWhiteSpace(mySystems))
                    {
                        // ';' separators become ',' so the list parses as combined enum flags, and
                        // the token "CUPT" is renamed to "CUP" before parsing.
                        mySystems = mySystems.Replace(";", ",").Replace("CUPT", "CUP");
                        mat.systems = mySystems.EnumParse<SystemTypes>();
                    }

                    mat.description = XmlHelper.GetChildElementValue(xMat, "Description").Left(100);

                    // The group is assigned only when it parses; otherwise materialGroup keeps its
                    // default.
                    var matGrp = XmlHelper.GetChildElementValue(xMat, "MaterialGroup").NullEnumParse<MaterialGroup>();
                    if (matGrp != null)
                    {
                        mat.materialGroup = matGrp.Value;
                    }

                    mat.color = XmlHelper.GetChildElementValue<int>(xMat, "db3DColor");

                    // Custom options
                    var priority = XmlHelper.GetChildElementValue<int>(xMat, "Priority");
                    if (priority.HasValue)
                    {
                        // Starts the custom option list with Priority; the dbCustomOptions
                        // handling below appends to this same list.
                        mat.customOptions = new List<CustomPropertyData> { CustomPropertyData.Create("Priority", priority) };
                    }


                    // Default dimensions
                    mat.length = XmlHelper.GetChildElementValue<double>(xMat, "Length") / 1000d;
                    // Length, width, actual length and height are divided by 1000, so 2500 in the
                    // file becomes 2.5; weight is kept as read.
                    mat.width = XmlHelper.GetChildElementValue<double>(xMat, "Width") / 1000d;
                    mat.actualLength = XmlHelper.GetChildElementValue<double>(xMat, "ActualLength") / 1000d;
                    mat.height = XmlHelper.GetChildElementValue<double>(xMat, "Height") / 1000d;
                    mat.weight = XmlHelper.GetChildElementValue<double>(xMat, "Weight");
                    // A missing Active element counts as inactive.
                    mat.active = XmlHelper.GetChildElementValue<bool>(xMat, "Active") ?? false;

                    mat.manufacturer = XmlHelper.GetChildElementValue(xMat, "Manufacturer");

                    // A non-empty formula element replaces the plain value read above; Evaluate
                    // returns null otherwise, so the plain value stays. Weight formulas are
                    // evaluated in "kg" and the others in "m".
                    mat.width = Evaluate(xMat, "Width_fx") ?? mat.width;
                    mat.length = Evaluate(xMat, "EffLength_fx") ?? mat.length;
                    mat.actualLength = Evaluate(xMat, "ActLength_fx") ?? mat.actualLength;
                    mat.weight = Evaluate(xMat, "Weight_fx", "kg") ?? mat.weight;
                    mat.height = Evaluate(xMat, "Height_fx") ?? mat.height;

                    // Handle CustomOptions
                    var optionStr = XmlHelper.GetChildElementValue(xMat, "dbCustomOptions");
                    if (!optionStr.IsNullOrEmpty())
                    {
                        mat.customOptions = mat.customOptions ?? new List<CustomPropertyData>();

                        var xdocTemp = JObject.Parse(optionStr);
                        if (xdocTemp != null)
                        {
                            // Descendants walks nested objects too, so properties at any depth are
                            // captured. Every underscore is removed from the name, so
                            // "_Manufacturer" is stored as "Manufacturer" and also overrides the
                            // manufacturer field.
                            foreach (JProperty node in xdocTemp.Descendants().OfType<JProperty>())
                            {
                                // Only capturing the primatives right now
                                if (node.Value is JValue val)
                                {
                                    // strip out the "_" - dont need it
                                    mat.customOptions.Add(CustomPropertyData.Create(node.Name.Replace("_", ""), val.Value));

                                    // Override properties
                                    if (node.Name == "_Manufacturer")
                                    {
                                        mat.manufacturer = val.Value?.ToString();
                                    }
                                }
                            }
                        }
                    }

                    materialDatas.Add(mat);
                }
            }
            else
            {
                foreach (var xMat in xdoc.Descendants().Where(x => x.Name.LocalName.IsEqual("Material", true)))
                {
                    // The Material element becomes JSON with its root name left out, so its
                    // children map directly onto MaterialData fields.
                    var str = JsonConvert.SerializeXNode(xMat, Newtonsoft.Json.Formatting.None, true);
                    materialDatas.Add(JsonConvert.DeserializeObject<MaterialData>(str, serializerSettings));
                }
            }

            var materialList = materialDatas.Select(x => Material.CreateFrom(x)).ToList();

            foreach (var material in materialList.Where(x => x.Id == null))
            {
                material.Id = ObjectId.NewObjectId(); // This is needed - otherwise, the collection will contain duplicates (consecutive materials with the same ObjectId)
            }

            AddOrUpdateItems(materialList);
        }

        public void ExportToXml(string filePath)
        {
            var settings = GetJsonSettings();

            // Each item is converted to its entity so that stored fields, not business object
            // members, are written.
            var jsonStr = JsonConvert.SerializeObject(Items.Select(x => x.MapAndGetEntity()).ToList(), settings);
            // The array is wrapped under a "Material" key and given a "Materials" root. The file
            // gets one Material element per item, and since its root is not "ArrayOfMaterial",
            // ImportFromXml reads it back through the JSON branch.
            jsonStr = "{ Material: " + jsonStr + " }";
            XmlDocument xmlMaterials = JsonConvert.DeserializeXmlNode(jsonStr, "Materials", true); // json:Array marks a list of one

            xmlMaterials.Save(filePath);
          
        }

        public void ImportFromJson(string filePath)
        {
            var settings = GetJsonSettings();
            // Type names are turned off for reading, replacing the Auto setting from
            // GetJsonSettings.
            settings.TypeNameHandling = TypeNameHandling.None;

            // Expects a top-level JSON array of MaterialData, the same shape ExportToJson writes.
            var materialDatas = JsonConvert.DeserializeObject<List<MaterialData>>(File.ReadAllText(filePath), settings);
            var materialList = materialDatas.Select(x => Material.CreateFrom(x)).ToList();

            foreach (var material in materialList.Where(x => x.Id == null))
            {
                material.Id = ObjectId.NewObjectId(); // This is needed - otherwise, the collection will contain duplicates (consecutive materials with the same ObjectId)
            }
            AddOrUpdateItems(materialList);
        }

        public void ExportToJson(string filePath)
        {
            var settings = GetJsonSettings();

            // Writes indented JSON with nulls omitted, enums as names and ObjectIds through
            // ObjectIdConverter.
            var jsonStr = JsonConvert.SerializeObject(Items.Select(x => x.MapAndGetEntity()).ToList(), settings);
            File.WriteAllText(filePath, jsonStr);
        }

        private JsonSerializerSettings GetJsonSettings()
        {
            // A new settings object is built on each call, so an import can change
            // TypeNameHandling without affecting an export.
            return new JsonSerializerSettings()
            {
                Formatting = Newtonsoft.Json.Formatting.Indented,
                NullValueHandling = NullValueHandling.Ignore,
                TypeNameHandling = TypeNameHandling.Auto,
                Converters = 
                {
                    new StringEnumConverter(),
                    new ObjectIdConverter()
                }
            };
        }
        #endregion 

        #region Helper Methods
        /// <summary>
        /// Returns null when the element is missing or empty, which lets callers keep their
        /// fallback value; otherwise the text goes to FormulaHelper.Evaluate in the given unit.
        /// </summary>
        internal static double? Evaluate(XElement xmlMat, string elementName, string unit = "m")
        {
            var str = XmlHelper.GetChildElementValue(xmlMat, elementName);
            if (str.IsNullOrEmpty()) return null;
            return FormulaHelper.Evaluate(str, unit);
        }
        #endregion     
    }
}
