/*
 * Resolves where the local database file lives and sets up the global LiteDB mapper that every
 * repository uses. SetActiveDbFile must run before DbRepository.GetActiveDb, because that method
 * reads ActiveDbFile. ConfigDatabase registers the collection names and the custom BSON converters
 * for the nullable value-set and layout structs. It does this once for the whole process. The
 * converters write only the components that have values and read missing components back as null.
 */
using System;
using System.IO;
using Ixrodor.Exchange.Data.Entities;
using LiteDB;

namespace Ixrodor.Exchange.Data
{
    public static class DbManager
    {
        private static readonly String rootFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        public static readonly String AppFolderName = "Ixrodor\\Exchange\\";

        /// <summary>
        /// Path.Combine is given the roaming application-data folder and "Ixrodor\Exchange\", so
        /// the result is &lt;AppData&gt;\Ixrodor\Exchange\.
        /// </summary>
        public static readonly String AppDataFolder = Path.Combine(rootFolder, AppFolderName);

        private static readonly Object configLock = new();

        /// <summary>
        /// Settable at run time, so GetDbFileName and DbRepository.New must read it on each call
        /// rather than caching it.
        /// </summary>
        public static string DbFileExtension { get; set; } = ".scaffold";


        public static String ActiveDbFile { get; private set; }

        /// <summary>
        /// Replaces any extension with DbFileExtension. For example, "Site" becomes
        /// "Site.scaffold", "plan.db" becomes "plan.scaffold", and null becomes
        /// "IxrodorExchange.scaffold".
        /// </summary>
        public static String GetDbFileName(String fileName = null)
        {
            return Path.ChangeExtension(fileName ?? "IxrodorExchange", DbFileExtension);
        }

        /// <summary>
        /// Example: "Site" gives &lt;AppData&gt;\Ixrodor\Exchange\Site.scaffold. Whitespace-only
        /// names are rejected before the path is built.
        /// </summary>
        public static String SetActiveDbFile(String fileName)
        {
            if (String.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("File name cannot be empty");
            }
            ActiveDbFile = Path.Combine(AppDataFolder, GetDbFileName(fileName));
            // Uses the directory of the final path, so a name such as "proj\Site" also creates the
            // proj subfolder.
            Directory.CreateDirectory(Path.GetDirectoryName(ActiveDbFile));

            return ActiveDbFile;
        }

        /// <summary>
        /// Matches on the simple type name, so types with the same name in other namespaces map to
        /// the same collection.
        /// </summary>
        public static String GetCollectionName(Type t)
        {
            switch (t.Name)
            {
                case nameof(MaterialData): return "Materials";
                case nameof(MetricsQuantityData): return "Metrics";
                case nameof(MaterialQuantityData): return "BOM";
                case nameof(PartData): return "Parts";
                case nameof(CustomObjectData): return "CustomObjects";
                case nameof(DocumentData): return "Documents";
                // Any other type is stored in a collection named after the type itself.
                default: return t.Name;
            }
        }

        public static String GetCollectionName<T>() => GetCollectionName(typeof(T));



        /// <summary>
        /// Set only at the end of ConfigDatabase. If a registration throws, the flag stays false
        /// and the next call runs the whole setup again.
        /// </summary>
        public static bool DatabaseConfigured = false;

        public static void ConfigDatabase()
        {
            // First check, without the lock, so calls after setup return at once.
            if (DatabaseConfigured)
            {
                return;
            }
            lock (configLock)
            {
                // Second check, inside the lock, so callers that waited on the lock do not
                // register the converters twice.
                if (DatabaseConfigured)
                {
                    return;
                }
                var db = BsonMapper.Global;
                // From now on, LiteRepository queries resolve their collection names through
                // GetCollectionName.
                db.ResolveCollectionName = GetCollectionName;

                // Nullable and non-nullable forms are registered separately because the mapper
                // treats them as distinct types.
                db.RegisterType<Core.ValueSet3<double>?>(
                    x => SerializeValueSet3(x),
                    x => DeserializeValueSet3(x));

                db.RegisterType<Core.ValueSet4<double>?>(
                    x => SerializeValueSet4(x),
                    x => DeserializeValueSet4(x));

                db.RegisterType<Core.ValueSet3<double>>(
                    x => SerializeValueSet3(x),
                    x => DeserializeValueSet3(x).GetValueOrDefault());

                db.RegisterType<Core.ValueSet4<double>>(
                    x => SerializeValueSet4(x),
                    x => DeserializeValueSet4(x).GetValueOrDefault());

                db.RegisterType<Core.TransformLayout>(
                    x => SerializeTransformLayout(x),
                    x => DeserializeTransformLayout(x).GetValueOrDefault());

                db.RegisterType<Core.TransformLayout?>(
                    x =>
                    {
                        // A null layout is stored as BSON null instead of an empty document.
                        return x == null ? null : SerializeTransformLayout(x.Value);
                    },
                    x => DeserializeTransformLayout(x));

                DatabaseConfigured = true;
            }
        }

        /// <summary>
        /// Writes only the components whose x, y or z has a value. For example, (1, null, 3) is
        /// stored as {x: 1, z: 3}.
        /// </summary>
        private static BsonValue SerializeValueSet3(Core.ValueSet3<double> v)
        {
            var doc = new BsonDocument();

            if (v.x.HasValue)
            {
                doc.Add(nameof(v.x), v.X);
            }
            if (v.y.HasValue)
            {
                doc.Add(nameof(v.y), v.Y);
            }
            if (v.z.HasValue)
            {
                doc.Add(nameof(v.z), v.Z);
            }

            return doc;
        }

        private static BsonValue SerializeValueSet3(Core.ValueSet3<double>? v)
        {
            return v.HasValue ? SerializeValueSet3(v.Value) : null;
        }

        private static Core.ValueSet3<double>? DeserializeValueSet3(BsonValue bson)
        {
            if (bson is BsonDocument doc)
            {
                // A document with no stored components reads back as null, so an all-null value
                // set and a missing one look the same after a round trip.
                if (doc["x"].RawValue == null &&
                    doc["y"].RawValue == null &&
                    doc["z"].RawValue == null)
                {
                    return null;
                }
                // Each stored value is unboxed as double; a missing key gives a null component.
                return new Core.ValueSet3<double>(
                    (double?)doc["x"].RawValue,
                    (double?)doc["y"].RawValue,
                    (double?)doc["z"].RawValue);
            }
            return null;
        }

        private static BsonValue SerializeValueSet4(Core.ValueSet4<double> v)
        {
            var doc = new BsonDocument();

            if (v.x.HasValue)
            {
                doc.Add(nameof(v.x), v.X);
            }
            if (v.y.HasValue)
            {
                doc.Add(nameof(v.y), v.Y);
            }
            if (v.z.HasValue)
            {
                doc.Add(nameof(v.z), v.Z);
            }
            if (v.w.HasValue)
            {
                doc.Add(nameof(v.w), v.W);
            }

            return doc;
        }

        private static BsonValue SerializeValueSet4(Core.ValueSet4<double>? v)
        {
            return v.HasValue ? SerializeValueSet4(v.Value) : null;
        }

        private static Core.ValueSet4<double>? DeserializeValueSet4(BsonValue bson)
        {
            if (bson is BsonDocument doc)
            {
                if (doc["x"].RawValue == null &&
                    doc["y"].RawValue == null &&
                    doc["z"].RawValue == null &&
                    doc["w"].RawValue == null)
                {
                    return null;
                }
                return new Core.ValueSet4<double>(
                    (double?)doc["x"].RawValue,
                    (double?)doc["y"].RawValue,
                    (double?)doc["z"].RawValue,
                    (double?)doc["w"].RawValue);
            }
            return null;
        }

        /// <summary>
        /// Each sub-value that has a value is serialized through the global mapper, so any
        /// converters registered for those types apply.
        /// </summary>
        private static BsonValue SerializeTransformLayout(Core.TransformLayout layout)
        {
            var doc = new BsonDocument();

            if (layout.Sides.HasValue)
            {
                doc.Add(nameof(layout.Sides), BsonMapper.Global.Serialize(layout.Sides));
            }

            if (layout.Corners.HasValue)
            {
                doc.Add(nameof(layout.Corners), BsonMapper.Global.Serialize(layout.Corners));
            }

            if (layout.Position.HasValue)
            {
                doc.Add(nameof(layout.Position), BsonMapper.Global.Serialize(layout.Position));
            }

            if (layout.Placement.HasValue)
            {
                doc.Add(nameof(layout.Placement), BsonMapper.Global.Serialize(layout.Placement));
            }

            if (layout.Direction.HasValue)
            {
                doc.Add(nameof(layout.Direction), BsonMapper.Global.Serialize(layout.Direction));
            }

            return doc;
        }


        /// <summary>
        /// Only a BSON null gives a null layout. Any document, even an empty one, produces a layout
        /// with each part read separately.
        /// </summary>
        private static Core.TransformLayout? DeserializeTransformLayout(BsonValue bson)
        {
            if (bson == null)
            {
                return null;
            }

            return new Core.TransformLayout()
            {
                Sides = BsonMapper.Global.Deserialize<Core.LayoutSides?>(bson[nameof(Core.TransformLayout.Sides)]),
                Corners = BsonMapper.Global.Deserialize<Core.LayoutCorners?>(bson[nameof(Core.TransformLayout.Corners)]),
                Position = BsonMapper.Global.Deserialize<Core.LayoutPosition?>(bson[nameof(Core.TransformLayout.Position)]),
                Placement = BsonMapper.Global.Deserialize<Core.LayoutPlacement?>(bson[nameof(Core.TransformLayout.Placement)]),
                Direction = BsonMapper.Global.Deserialize<Core.Directions3d?>(bson[nameof(Core.TransformLayout.Direction)]),

            };
        }
    }

}
