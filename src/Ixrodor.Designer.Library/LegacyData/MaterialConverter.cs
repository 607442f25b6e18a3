/*
 * Converts legacy x_Material records into MaterialData, taking them from a JSON string, a
 * gzip-compressed JSON master file or an XML catalog. Every import path ends in
 * MapMaterialFromOldObject, which copies fields, pairs each _fx text with its number as an FxValue
 * and parses the custom options text into enums and numbers. ImportOldMaterialMaster writes the
 * results into the master LiteDB database, and ImportMaterialsFromLegacyMaster wraps them in
 * Material models. ImportMaterialsFromOldXmlFile first rebuilds x_Material objects from XML
 * elements, normalising their custom options JSON, and then maps them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Designer.LegacyData;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;
using Ixrodor.Designer.Core;
using LiteDB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixrodor.Designer.Library.LegacyData
{
    using MaterialOptions = Ixrodor.Designer.LegacyData.MaterialOptions;

    public class MaterialConverter
    {
        public static MaterialData MapMaterialFromOldJson(string oldJsonData)
            => MapMaterialFromOldObject(JsonConvert.DeserializeObject<x_Material>(oldJsonData));

        public static MaterialData MapMaterialFromOldXml(string oldXmlData)
        {
            return null;
        }

        public static MaterialData MapMaterialFromOldObject(x_Material oldObj)
        {
            if (oldObj == null) return null;
            // Options text is parsed only when no parsed options exist yet and the text is valid
            // JSON. Replacing quote-underscore turns "_Depth" into "Depth", and LayherType is
            // renamed to TransomType so both bind to MaterialOptions. These are textual edits to
            // the whole string, and they are written back into the passed object.
            if (oldObj.CustomOptions == null && !oldObj.dbCustomOptions.IsNullOrEmpty() && oldObj.dbCustomOptions.IsValidJson())
            {
                oldObj.dbCustomOptions = oldObj.dbCustomOptions.Replace("\"_", "\"");
                oldObj.dbCustomOptions = oldObj.dbCustomOptions.Replace("LayherType", "TransomType");
                oldObj.CustomOptions = JsonConvert.DeserializeObject<MaterialOptions>(oldObj.dbCustomOptions);
            }
            // Each call creates a fresh ObjectId and stamps local time, so mapping the same legacy
            // record twice gives two distinct records. Weight uses the unit "kg", and a missing
            // group or unit type stays null instead of becoming the enum default.
            var mat = new MaterialData()
            {
                id = ObjectId.NewObjectId(),
                lastModified = DateTime.Now,
                oldId = oldObj.ID,
                partNo = oldObj.PartNo,
                active = oldObj.Active,
                version = oldObj.MatVersion?.ToString(),
                description = oldObj.Description,
                packageName = oldObj.MaterialPackageList,
                color = oldObj.db3DColor,
                height = FxValue.CreateDistance(oldObj.Height_fx, oldObj.Height),
                length = FxValue.CreateDistance(oldObj.EffLength_fx, oldObj.Length_v),
                actualLength = FxValue.CreateDistance(oldObj.ActLength_fx, oldObj.ActualLength),
                width = FxValue.CreateDistance(oldObj.Width_fx, oldObj.Width),
                weight = FxValue.Create(oldObj.Weight_fx, oldObj.Weight_v, "kg"),
                materialGroup = oldObj.MaterialGroup == null ? null : (MaterialGroup?)oldObj.MaterialGroup.GetValueOrDefault(),
                isInternal = oldObj.IsInternal,
                stockMaterial = oldObj.IsStockMaterial,
                manufacturer = oldObj.CustomOptions?.Manufacturer,
                unitType = oldObj?.dbUnitType == null ? null : (UnitType?)oldObj.dbUnitType.GetValueOrDefault(),
                systems = Converters.ConvertSystemType(oldObj.ScafSystems)
            };
            // A missing group becomes Other unless the material is flagged as stock; stock
            // materials keep a null group.
            if (mat.materialGroup == null && mat.stockMaterial != true) mat.materialGroup = MaterialGroup.Other;
            if (oldObj.CustomOptions != null)
            {
                // A top-level Priority wins; otherwise the options Priority text is parsed to
                // double. StairSteps becomes NumSteps, MinDistance and MaxDistance become
                // StartOffset and EndOffset, and AddToLegLength text is parsed to bool.
                mat.customOptions = new MaterialOptionsData()
                {
                    Priority = oldObj.Priority == null ? oldObj.CustomOptions?.Priority?.Parse<double>() : (double?)oldObj.Priority.GetValueOrDefault(),
                    BuildingObjectType = oldObj.CustomOptions.BuildingObjType.NullEnumParse<BuildingObjType>(),
                    SectionType = oldObj.CustomOptions.SectionType.NullEnumParse<SectionType>(),
                    Material = oldObj.CustomOptions.Material.NullEnumParse<ConstructMaterial>(),
                    Position = oldObj.CustomOptions.Position.NullEnumParse<Position>(),
                    HandSide = oldObj.CustomOptions.HandSide.NullEnumParse<Position>(),
                    Alignment = oldObj.CustomOptions.Alignment.NullEnumParse<Alignment>(),
                    VerticalType = oldObj.CustomOptions.VerticalType.NullEnumParse<VerticalType>(),
                    HeaderType = oldObj.CustomOptions.HeaderType.NullEnumParse<HeaderType>(),
                    StairSupportType = oldObj.CustomOptions.StairSupportType.NullEnumParse<StairSupportType>(),
                    StairDefaultGuardrail = oldObj.CustomOptions.StairDefaultGuardrail.NullEnumParse<StairHandrailType>(),
                    StairHandrailType = oldObj.CustomOptions.StairHandrailType.NullEnumParse<StairGuardrailType>(),
                    GuardrailFeature = oldObj.CustomOptions.GuardrailFeature.NullEnumParse<GuardrailFeature>(),
                    StairType = oldObj.CustomOptions.StairType.NullEnumParse<StairType>(),
                    StairLandingType = oldObj.CustomOptions.StairLandingType.NullEnumParse<StairLandingType>(),
                    TransomType = oldObj.CustomOptions.TransomType.NullEnumParse<TransomType>(),
                    Units = oldObj.CustomOptions.Units.NullEnumParse<UnitSystem>(),
                    BridgingBeamType = oldObj.CustomOptions.BridgingBeamType.NullEnumParse<BridgingBeamType>(),
                    DeckType = oldObj.CustomOptions.DeckType.NullEnumParse<DeckFeature>(),
                    CornerDeckShape = oldObj.CustomOptions.CornerDeckShape.NullEnumParse<CornerDeckShape>(),
                    LadderType = oldObj.CustomOptions.LadderType.NullEnumParse<LadderTypes>(),
                    BracketType = oldObj.CustomOptions.BracketType.NullEnumParse<BracketType>(),
                    NodeType = oldObj.CustomOptions.NodeType.NullEnumParse<VerticalNodeTypes>(),
                    NumSteps = oldObj.CustomOptions.StairSteps.Parse<int>(),
                    StairWidth = oldObj.CustomOptions.StairWidth,
                    StartOffset = oldObj.CustomOptions.MinDistance,
                    EndOffset = oldObj.CustomOptions.MaxDistance,
                    Depth = oldObj.CustomOptions.Depth,
                    Spacing = oldObj.CustomOptions.Spacing,
                    Angle = oldObj.CustomOptions.Angle,
                    GroupTag = oldObj.CustomOptions.GroupTag,
                    RefPartNo = oldObj.CustomOptions.RefPartNo,
                    AddToLegLength = oldObj.CustomOptions.AddToLegLength.Parse<bool>()
                };

                // Each pair from GetPartMods becomes a part number with its quantity.
                if (!oldObj.CustomOptions.PartMods.IsNullOrEmpty())
                {
                    mat.customOptions.PartMods = oldObj.CustomOptions.GetPartMods().Select(x => new PartModData()
                    {
                        partNo = x.Key,
                        quantity = x.Value
                    }).ToList();
                }
            }
            return mat;
        }

        public static void ImportOldMaterialMaster(string oldMMFilePath, bool resetExistingMaterials = true)
        {
            // The whole file is read, decompressed and deserialised before the database is opened.
            var dataText = File.ReadAllText(oldMMFilePath);
            var jsonString = GZipHelper.DecompressToString(dataText);
            var materials = JsonConvert.DeserializeObject<List<x_Material>>(jsonString);

            using (var db = new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                // Reset existing?
                if (resetExistingMaterials)
                {
                    // With reset on, every stored MaterialData is deleted first, so each upsert
                    // below inserts a new record with its fresh id.
                    db.Database.GetCollection<MaterialData>().DeleteAll();
                }

                foreach (var oldMat in materials)
                {
                    var oldNetMat = MapMaterialFromOldObject(oldMat);
                    // Without reset, a stored record that matches both oldId and partNo lends its
                    // id, so Upsert replaces it instead of adding a duplicate. For example, A1/P10
                    // overwrites the stored A1/P10, while A1/P11 is added as new. This runs one
                    // query per material.
                    if (!resetExistingMaterials)
                    {
                        var existingMat = db.Materials.Where(x => x.oldId == oldMat.ID && x.partNo == oldMat.PartNo)
                            .FirstOrDefault();
                        if (existingMat != null)
                        {
                            oldNetMat.id = existingMat.id;
                        }
                    }

                    db.Upsert(oldNetMat);
                }
            }
        }

        public static IEnumerable<Material> ImportMaterialsFromLegacyMaster(string oldMMFilePath)
        {
            var dataText = File.ReadAllText(oldMMFilePath);
            var jsonString = GZipHelper.DecompressToString(dataText);
            var xMaterials = JsonConvert.DeserializeObject<List<x_Material>>(jsonString);
            // The Select is deferred: mapping and CreateFrom run only when the result is
            // enumerated, and each enumeration maps again with new ids.
            var materials = xMaterials.Select(x => DbEntityModel<Material, MaterialData>.CreateFrom(MapMaterialFromOldObject(x)));

            return materials;
        }

        public static List<MaterialData> ImportMaterialsFromOldXmlFile(string filePath)
        {
            var entList = new List<x_Material>();
            var doc = XDocument.Parse(File.ReadAllText(filePath));

            if (doc == null)
            {
                throw new FormatException("Cannot read the Xml document");
            }

            // Every element named Material at any depth is read, matched on local name so
            // namespace prefixes don't matter.
            foreach (var emb in doc.Descendants().Where(x => x.Name.LocalName.IsEqual("Material", true)))
            {
                var oldItem = new x_Material();

                // Left(20) limits ID and PartNo to 20 characters, and a blank value gets a random
                // 20-character string so each item has one.
                oldItem.ID = XmlHelper.GetChildElementValue(emb, "ID").Left(20);
                if (oldItem.ID.IsNullOrWhiteSpace())
                {
                    oldItem.ID = Utils.RandomString(20);
                }

                oldItem.PartNo = XmlHelper.GetChildElementValue(emb, "PartNo").Left(20);
                if (oldItem.PartNo.IsNullOrWhiteSpace())
                {
                    oldItem.PartNo = Utils.RandomString(20);
                }

                oldItem.SupportedScafSystemList = XmlHelper.GetChildElementValue(emb, "SupportedScafSystemList");
                oldItem.Description = XmlHelper.GetChildElementValue(emb, "Description").Left(100);
                oldItem.dbMaterialGroup = XmlHelper.GetChildElementValue<int>(emb, "dbMaterialGroup");
                // The parsed MaterialGroup is cast by its underlying value to eMaterialGroup, and
                // the property stays untouched when parsing gives null.
                var materialGroup = XmlHelper.GetChildElementValue(emb, "MaterialGroup").NullEnumParse<MaterialGroup>();
                if (materialGroup != null) oldItem.MaterialGroup = (eMaterialGroup)materialGroup.Value;
                oldItem.db3DColor = XmlHelper.GetChildElementValue<int>(emb, "db3DColor");
                oldItem.dbCustomOptions = XmlHelper.GetChildElementValue(emb, "dbCustomOptions");
                if (!oldItem.dbCustomOptions.IsNullOrEmpty())
                {
                    try
                    {
                        // Adds a closing quote after a word that is directly followed by a colon,
                        // so "Depth:5 becomes "Depth":5. An already quoted "Depth":5 is unchanged
                        // because the quote sits between the word and the colon.
                        oldItem.dbCustomOptions = System.Text.RegularExpressions.Regex.Replace(oldItem.dbCustomOptions, @"(\w+):", "$1\":");
                        var json = JObject.Parse(oldItem.dbCustomOptions);
                        // Remove all values that begin with _ and add equivalent property without _
                        foreach (var prop in json.Properties().ToList())
                        {
                            if (prop.Name.StartsWith("_"))
                            {
                                var newName = prop.Name.Right(prop.Name.Length - 1);
                                if (!json.ContainsKey(newName)) json.Add(newName, prop.Value);
                                json.Remove(prop.Name);
                            }
                        }
                        // Storing the compact text and parsing it here sets CustomOptions, so
                        // MapMaterialFromOldObject does not parse it again.
                        oldItem.dbCustomOptions = json.ToString(Formatting.None);
                        oldItem.dbCustomOptions = oldItem.dbCustomOptions.Replace("LayherType", "TransomType");
                        oldItem.CustomOptions = oldItem.dbCustomOptions.Deserialize<MaterialOptions>();
                    }
                    catch (Exception ex)
                    {
                        // The item is still added without parsed options. Its dbCustomOptions may
                        // already hold rewritten text, which the mapper parses again if it is
                        // valid JSON.
                        MessageEvents.LogError(ex, "Error reading material custom options when importing XML catalog");
                    }
                }

                oldItem.dbItemType = XmlHelper.GetChildElementValue<int>(emb, "dbItemType");
                oldItem.dbUnitType = XmlHelper.GetChildElementValue<int>(emb, "dbUnitType");
                oldItem.Priority = XmlHelper.GetChildElementValue<int>(emb, "Priority");
                oldItem.Notes = XmlHelper.GetChildElementValue(emb, "Notes");
                // Numeric fields are set only when the element yields a value; otherwise the
                // x_Material defaults stay.
                var length = XmlHelper.GetChildElementValue<double>(emb, "Length");
                if (length != null) oldItem.Length = length.GetValueOrDefault();
                var weight = XmlHelper.GetChildElementValue<double>(emb, "Weight");
                if (weight != null) oldItem.Weight = weight.GetValueOrDefault();
                var width = XmlHelper.GetChildElementValue<double>(emb, "Width");
                if (width != null) oldItem.Width = width.GetValueOrDefault();
                var actualLen = XmlHelper.GetChildElementValue<double>(emb, "ActualLength");
                if (actualLen != null) oldItem.ActualLength = actualLen.GetValueOrDefault();
                var height = XmlHelper.GetChildElementValue<double>(emb, "Height");
                if (height != null) oldItem.Height = height.GetValueOrDefault();

                // A null Active or Internal value becomes false.
                oldItem.Active = XmlHelper.GetChildElementValue<bool>(emb, "Active") ?? default(bool);
                oldItem.Internal = XmlHelper.GetChildElementValue<bool>(emb, "Internal") ?? default(bool);
                oldItem.MaterialPackageList = XmlHelper.GetChildElementValue(emb, "MaterialPackageList");
                var man = XmlHelper.GetChildElementValue(emb, "Manufacturer");
                if (!man.IsNullOrEmpty())
                {
                    oldItem.Manufacturer = man;
                }

                oldItem.Width_fx = XmlHelper.GetChildElementValue(emb, "Width_fx");
                oldItem.EffLength_fx = XmlHelper.GetChildElementValue(emb, "EffLength_fx");
                oldItem.ActLength_fx = XmlHelper.GetChildElementValue(emb, "ActLength_fx");
                oldItem.Weight_fx = XmlHelper.GetChildElementValue(emb, "Weight_fx");
                oldItem.Height_fx = XmlHelper.GetChildElementValue(emb, "Height_fx");
                oldItem.dbVersion = XmlHelper.GetChildElementValue(emb, "dbVersion");

                entList.Add(oldItem);
            }

            // Convert to new Material Data
            var dbData = new List<MaterialData>();
            // Mapping starts only after every element has been read, and the list is returned
            // without being saved.
            foreach (var m in entList)
            {
                dbData.Add(MapMaterialFromOldObject(m));
            }
            return dbData;
        }


    }
}
