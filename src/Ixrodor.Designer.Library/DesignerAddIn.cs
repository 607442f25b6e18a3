using System.IO;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Library.LegacyData;
using Ixrodor.Designer.Library.Utility;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// The add-in's start: what the host (Visio) calls on loading the add-in and on opening, saving and closing a drawing
    /// </summary>
    public static class DesignerAddIn
    {
        /// <summary>
        /// The drawing (.vsdx) whose design database is open
        /// </summary>
        public static string DrawingFilePath { get; private set; }

        /// <summary>
        /// On load: settings, LiteDB mapping, master database and the default system options
        /// </summary>
        public static void Load()
        {
            // Settings load before anything else reads them, and the LiteDB mapping is set up
            // before the master database or any drawing's database is opened.
            AppSettings.Default.Load();
            LiteDbManager.ConfigDatabase();
            MasterDbHelper.EnsureMasterDbExists();
            SettingsManager.LoadDefaultSystemOptions();
        }

        /// <summary>
        /// On opening a drawing: a legacy drawing is converted first; its design database is taken out into a working
        /// folder and opened, or made new when the drawing has none
        /// </summary>
        public static Result<DesignDocument> OpenDrawing(string drawingFilePath)
        {
            DesignDataFileType fileType;
            // The package is disposed before the drawing is converted or its data extracted, so
            // those steps reopen the file themselves.
            using (var visio = new VisioPackage(drawingFilePath))
                fileType = visio.GetDataFileType();

            // On a failed conversion nothing is extracted or opened. The check uses the type read
            // before conversion, so a converted drawing still has its data extracted below.
            if (fileType == DesignDataFileType.Xml || fileType == DesignDataFileType.Json)
            {
                var converted = Converters.ConvertDrawing(drawingFilePath);
                if (converted.Failed)
                    return (Result)converted;
            }

            // Each open gets its own new temp folder, because CloseDrawing deletes the whole
            // folder the database sits in.
            var dbFilePath = Path.Combine(Directory.CreateTempSubdirectory("Ixrodor").FullName, LiteDbManager.DocumentDbFileName);
            // Unknown means the drawing holds no design data, so no file is written here and a new
            // database is made at this path.
            if (fileType != DesignDataFileType.Unknown)
                VisioHelper.ExtractDataFile(drawingFilePath, dbFilePath);

            DbContextManager.Default.OpenDataFile(dbFilePath);
            // This is set only once the database is open. SaveDrawing writes back to this path.
            DbContextManager.Default.ActiveDocument.VisioFilePath = DrawingFilePath = drawingFilePath;
            return Result.Ok(DbContextManager.Default.ActiveDocument);
        }

        /// <summary>
        /// On saving the drawing: the design database goes back into it
        /// </summary>
        public static void SaveDrawing()
        {
            DbContextManager.Default.ActiveDocument.Save();
            // The repository is released so the database file is complete and closed before it is
            // copied into the drawing.
            DbContextManager.Default.DisposeDbRepository();
            using (var visio = new VisioPackage(DrawingFilePath))
                visio.AddScaffoldData(DbContextManager.Default.DbFilePath);
        }

        /// <summary>
        /// On closing the drawing: the design database is closed and its working folder removed
        /// </summary>
        public static void CloseDrawing()
        {
            // The path is read before closing, and it is null when no drawing was open, so nothing
            // is deleted then.
            var dbFilePath = DbContextManager.Default.DbFilePath;
            DbContextManager.Default.CloseDataFile();
            if (dbFilePath != null)
                Directory.Delete(Path.GetDirectoryName(dbFilePath), true);
            DrawingFilePath = null;
        }
    }
}
