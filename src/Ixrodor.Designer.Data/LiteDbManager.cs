/*
 * Holds app-wide LiteDB settings. It resolves the folders for the master database and for backups,
 * creating them on demand. It maps each data type to a collection name and registers custom BSON
 * converters on the shared global BsonMapper. ConfigDatabase performs that registration at most
 * once per process, guarded by a lock and the DatabaseConfigured flag. Until it runs, the global
 * mapper uses LiteDB's default collection names and member mappings for these types.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using LiteDB;
using System;
using System.Collections.Generic;
using System.IO;

namespace Ixrodor.Designer.Data
{
    public static class LiteDbManager
    {
        static readonly string commonDocuments = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
        // CommonDocuments is empty off Windows: the user's local application data folder stands in for it there
        static readonly string rootFolder = commonDocuments.IsNullOrEmpty() ? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create) : commonDocuments;
        /// <summary>
        /// We want the app folder name to be F:\Users\Public\Documents\Ixrodor Designer. 
        /// </summary>
        public static readonly string AppFolderName = "Ixrodor Designer";
        /// <summary>
        /// Every default folder below is placed under this folder.
        /// </summary>
        public static readonly string AppDataFolder = Path.Combine(rootFolder, AppFolderName);
        public const string DbFileExtension = "addb";
        /// <summary>
        /// This resolves to "DesignerMaster.addb".
        /// </summary>
        internal static string MasterDbFileName = "DesignerMaster." + DbFileExtension;
        public static string DocumentDbFileName = "DesignerDocument." + DbFileExtension;

        public static string CustomMasterDbFolder { get; set; }

        /// <summary>
        /// /Users/Public/Documents/Ixrodor Designer/Data
        /// </summary>
        public static string MasterDbFolder
        {
            get
            {
                // An empty or null custom folder falls back to AppDataFolder\Data. Each read calls
                // CreateDirectory, which does nothing when the folder already exists, so callers
                // always receive an existing folder.
                string folder = CustomMasterDbFolder.IsNullOrEmpty() ? Path.Combine(AppDataFolder, "Data")
               : CustomMasterDbFolder;
                Directory.CreateDirectory(folder);
                return folder;
            }
        }
        /// <summary>
        /// The path is rebuilt on every read, so a change to CustomMasterDbFolder takes effect at
        /// once.
        /// </summary>
        public static string MasterDbFilePath => Path.Combine(MasterDbFolder, LiteDbManager.MasterDbFileName);


        public static string UserDataBackupFolder { get; set; }
        public static string DataBackupFolder
        {
            get
            {
                // This works like MasterDbFolder: an empty or null user folder falls back to
                // AppDataFolder\Database Backups, and the folder is created if needed.
                string folder = UserDataBackupFolder.IsNullOrEmpty() ? Path.Combine(AppDataFolder, "Database Backups")
               : UserDataBackupFolder;
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>
        /// The lock and the flag are used together in ConfigDatabase. The flag lets later calls
        /// return without taking the lock.
        /// </summary>
        static readonly object configLock = new object();
        public static bool DatabaseConfigured = false;

        /// <summary>
        /// Matching is done on Type.Name alone, so the namespace is ignored. The names match the
        /// DbRepository query properties: PartData gives "Parts", while an unlisted type such as
        /// FooData keeps its own name, "FooData".
        /// </summary>
        public static string GetCollectionName(Type t)
        {
            string result;
            switch (t.Name)
            {
                case "DocumentData": result = "Documents"; break;
                case "ConceptModelData": result = "Models"; break;
                case "AssemblyData": result = "Assemblies"; break;
                case "BayData": result = "Bays"; break;
                case "StructureData": result = "Structures"; break;
                case "CustomObjectData": result = "CustomObjects"; break;
                case "MaterialData": result = "Materials"; break;
                case "MaterialQuantityData": result = "BOM"; break;
                case "MetricsQuantityData": result = "Metrics"; break;
                case "PartData": result = "Parts"; break;
                case "PartModsProfileData": result = "PartModsProfiles"; break;
                case "ScaffoldSystemData": result = "ScaffoldSystems"; break;
                case "AttachmentData": result = "AttachedModels"; break;

                default: result = t.Name; break;
            }
            return result;
        }

        public static string GetCollectionName<T>()
        {
            return GetCollectionName(typeof(T));
        }

        public static void ConfigDatabase()
        {
            if (DatabaseConfigured) return;
            lock (configLock)
            {
                // The check is repeated inside the lock so that a thread which waited there does
                // not register everything a second time.
                if (DatabaseConfigured) return;

                var mapper = BsonMapper.Global;

                // From here on, every collection lookup that gives no explicit name goes through
                // GetCollectionName.
                mapper.ResolveCollectionName = GetCollectionName;

                // Both members are stored as references into their own collections rather than
                // embedded. DbRepository.RootDocument loads them back with Include.
                mapper.Entity<DocumentData>()
                    .DbRef(x => x.conceptModel) //Ref Example: https://www.litedb.org/api/query/#dbref-example-1
                    .DbRef(x => x.assembly)
                    ;

                // T is inferred from the deserialize lambda's return type. It is FxValue? here and
                // FxValue in the next call, where GetValueOrDefault turns a null result into a
                // default FxValue.
                mapper.RegisterType(
                        serialize: fx => SerializeFxValue(fx),
                        deserialize: bson => DeserializeFxValue(bson)
                    );

                mapper.RegisterType(
                        serialize: fx => SerializeFxValue(fx),
                        deserialize: bson => DeserializeFxValue(bson).GetValueOrDefault()
                    );

                // These two calls register the nullable ValueSet3<double>? and ValueSet4<double>?.
                // The two calls after them register the plain struct forms, which read null as the
                // default value.
                mapper.RegisterType(
                        serialize: v3 => SerializeValueSet3(v3),
                        deserialize: bson => DeserializeValueSet3(bson)
                    );

                mapper.RegisterType(
                        serialize: v4 => SerializeValueSet4(v4),
                        deserialize: bson => DeserializeValueSet4(bson)
                    );

                mapper.RegisterType(
                        serialize: v3 => SerializeValueSet3(v3),
                        deserialize: bson => DeserializeValueSet3(bson).GetValueOrDefault()
                    );

                mapper.RegisterType(
                        serialize: v4 => SerializeValueSet4(v4),
                        deserialize: bson => DeserializeValueSet4(bson).GetValueOrDefault()
                    );

                // The plain TransformLayout comes back as default when the stored value is null.
                mapper.RegisterType(
                    serialize: tl => SerializeTransformLayout(tl),
                    deserialize: bson => DeserializeTransformLayout(bson).GetValueOrDefault()
                );

                // This lambda handles TransformLayout?, so an empty value is stored as null
                // instead of an empty document.
                mapper.RegisterType(
                    serialize: tl =>
                    {
                        if (tl.HasValue)
                            return SerializeTransformLayout(tl.Value);
                        return null;
                    },
                    deserialize: bson => DeserializeTransformLayout(bson)
                );


                // The flag is set only after every registration. If any registration throws, it
                // stays false.
                DatabaseConfigured = true;
            }
        }


        /// <summary>
        /// Only the parts that have a value are written, and each part is serialized through the
        /// global mapper. A layout with only Position set gives { Position: … }.
        /// </summary>
        private static BsonValue SerializeTransformLayout(TransformLayout layout)
        {
            var bson = new BsonDocument();
            if (layout.Sides.HasValue) bson.Add("Sides", BsonMapper.Global.Serialize(layout.Sides));
            if (layout.Corners.HasValue) bson.Add("Corners", BsonMapper.Global.Serialize(layout.Corners));
            if (layout.Position.HasValue) bson.Add("Position", BsonMapper.Global.Serialize(layout.Position));
            if (layout.Placement.HasValue) bson.Add("Placement", BsonMapper.Global.Serialize(layout.Placement));
            if (layout.Direction.HasValue) bson.Add("Direction", BsonMapper.Global.Serialize(layout.Direction));
            return bson;
        }

        /// <summary>
        /// A key left out by SerializeTransformLayout reads back as BsonValue.Null, so that part of
        /// the layout comes back as null.
        /// </summary>
        private static TransformLayout? DeserializeTransformLayout(BsonValue bson)
        {
            if (bson == null) return null;
            return new TransformLayout()
            {
                Sides = BsonMapper.Global.Deserialize<LayoutSides?>(bson["Sides"]),
                Corners = BsonMapper.Global.Deserialize<LayoutCorners?>(bson["Corners"]),
                Position = BsonMapper.Global.Deserialize<LayoutPosition?>(bson["Position"]),
                Placement = BsonMapper.Global.Deserialize<LayoutPlacement?>(bson["Placement"]),
                Direction = BsonMapper.Global.Deserialize<Directions3d?>(bson["Direction"]),
            };
        }


        private static BsonValue SerializeFxValue(FxValue fx)
        {
            BsonDocument doc = new BsonDocument();
            doc.Add("F", fx.F);
            // A missing V is written as null, so V is always present. F and U are written as they
            // stand.
            doc.Add("V", fx.V.HasValue ? (BsonValue)fx.V.GetValueOrDefault() : null);
            doc.Add("U", fx.U);
            return doc;
        }

        private static BsonValue SerializeFxValue(FxValue? fx)
        {
            if (fx.HasValue)
                return SerializeFxValue(fx.Value);
            return null;
        }

        private static FxValue? DeserializeFxValue(BsonValue bson)
        {
            if (bson is BsonDocument doc)
            {
                // When F and V are both null, a default FxValue is returned and U is not read.
                if ((doc["F"].RawValue == null) && (doc["V"].RawValue == null))
                {
                    return new FxValue?(new FxValue());
                }
                // For example, { F: "a+b", V: null, U: "mm" } becomes FxValue("a+b", null, "mm").
                // A value that is not a document yields null.
                return new FxValue?(new FxValue((string)doc["F"], doc["V"].IsNull ? (double?)null : doc["V"].AsDouble, (string)doc["U"]));
            }
            return null;
        }

        private static BsonValue SerializeValueSet3(ValueSet3<double> v)
        {
            BsonDocument doc = new BsonDocument();
            // Absent components are left out of the document: (1, null, 3) is written as { x: 1,
            // z: 3 }.
            if (v.x.HasValue) doc.Add("x", v.X);
            if (v.y.HasValue) doc.Add("y", v.Y);
            if (v.z.HasValue) doc.Add("z", v.Z);
            return doc;
        }

        private static BsonValue SerializeValueSet3(ValueSet3<double>? v)
        {
            if (v.HasValue)
                return SerializeValueSet3(v.Value);
            return null;
        }

        private static ValueSet3<double>? DeserializeValueSet3(BsonValue bson)
        {
            if (bson is BsonDocument doc)
            {
                // A missing key reads as BsonValue.Null, so its RawValue is null and the component
                // comes back unset.
                object x = doc["x"].RawValue;
                object y = doc["y"].RawValue;
                object z = doc["z"].RawValue;
                // An all-empty set comes back as a null nullable. The non-nullable registration
                // then turns it into default(ValueSet3<double>).
                if ((x == null) && (y == null) && (z == null))
                {
                    return new ValueSet3<double>?();
                }
                return new ValueSet3<double>?(new ValueSet3<double>((double?)x, (double?)y, (double?)z));
            }
            return null;
        }

        private static BsonValue SerializeValueSet4(ValueSet4<double> v)
        {
            BsonDocument doc = new BsonDocument();
            // Here too, only the components that have a value are written. (null, 2, null, 4)
            // gives { y: 2, w: 4 }.
            if (v.x.HasValue) doc.Add("x", v.X);
            if (v.y.HasValue) doc.Add("y", v.Y);
            if (v.z.HasValue) doc.Add("z", v.Z);
            if (v.w.HasValue) doc.Add("w", v.W);
            return doc;
        }

        private static BsonValue SerializeValueSet4(ValueSet4<double>? v)
        {
            if (v.HasValue)
                return SerializeValueSet4(v.Value);
            return null;
        }


        private static ValueSet4<double>? DeserializeValueSet4(BsonValue bson)
        {
            if (bson is BsonDocument doc)
            {
                object x = doc["x"].RawValue;
                object y = doc["y"].RawValue;
                object z = doc["z"].RawValue;
                object w = doc["w"].RawValue;
                // This mirrors DeserializeValueSet3: when all four keys are missing the result is
                // null, and otherwise each missing key leaves its component unset.
                if ((x == null) && (y == null) && (z == null) && (w == null))
                {
                    return new ValueSet4<double>?();
                }
                return new ValueSet4<double>?(new ValueSet4<double>((double?)x, (double?)y, (double?)z, (double?)w));
            }
            return null;
        }


    }
}
