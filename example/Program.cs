// Does Visio's part only: makes a drawing (.vsdx) when there is none (default: ixrodor-example.vsdx in the temp folder),
// then calls the add-in's start and commands.
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Library;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data;

// The first argument, if given, names the drawing. A relative path is resolved against the current
// directory.
var drawing = Path.GetFullPath(args.FirstOrDefault() ?? Path.Combine(Path.GetTempPath(), "ixrodor-example.vsdx"));
// An existing drawing is reused rather than remade, so each run adds one more bay to the same
// design.
if (!File.Exists(drawing))
    MakeDrawing(drawing);

// the add-in's messages, as Visio shows them
Ixrodor.Designer.Core.MessageEvents.ErrorMessageShowEvent += (e, message, caller) => Console.WriteLine($"{message}: {e?.Message}");
// This subscribes before Load so that errors raised while loading are printed too.
DesignerAddIn.Load();

// open the drawing; a new design takes the Ringlock system; add a bay beside the others and build the assembly and BOM
var doc = DesignerAddIn.OpenDrawing(drawing).Value;
// Only a design with no system yet gets Ringlock. A reopened design keeps the system it was saved
// with.
doc.ScaffoldSystem ??= ScaffoldSystem.GetScaffoldSystem(new SystemManufacturer(SystemTypes.Ringlock, null));
var model = DbContextManager.Default.ActiveModel;
// Objects must be loaded before Bays is counted, because the count sets the new bay's position.
model.LoadAllObjects();
Console.WriteLine($"Opened {Path.GetFileName(drawing)}: {model.Bays.Count()} bay(s)");
// Each existing bay shifts the new one 3000 along x. With 2 bays already, the new bay starts at x
// = 6000.
var bay = ModelFactory.CreateBay(new Vector3(model.Bays.Count() * 3000, 0, 0), "8ft", "4ft");
model.AddBayItem(bay);
// This blocks until the build finishes, so Save and the BOM see the built parts.
doc.Assembly.Build().Wait();
doc.Assembly.Save();
doc.SaveBomTable();
model.Save();
Console.WriteLine($"Added bay {bay.Number}; the assembly has {doc.Assembly.Parts.Count()} part(s)");

// the host's 3-D view leaves its thumbnail in the design: here a blank placeholder PNG
DbContextManager.Default.GetRepository().UploadFile(Constants.Thumbnail3dImageName, Constants.Thumbnail3dImageName,
    new MemoryStream(Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGP4DwABAQEAsTj2FAAAAABJRU5ErkJggg==")));

// export the design for other programs and publish it to the viewer (the stand-in launcher beside this program prints
// what it was handed), then save the design into the drawing, as Visio's save does
var exchangeFile = DataExchange.CreateExchangeFile(Path.ChangeExtension(drawing, "scaffold"));
// The exchange data file is closed before its size is read and it is handed to the viewer.
Ixrodor.Exchange.Library.DbContextManager.Default.CloseDataFile();
Console.WriteLine($"Exported {Path.GetFileName(exchangeFile)} ({new FileInfo(exchangeFile).Length} bytes)");
var published = DataExchange.ExportToViewer(exchangeFile);
// The viewer export can leave or remove the exchange file, so its presence is checked rather than
// assumed.
Console.WriteLine($"Published to the viewer: {(published.Success ? "ok" : published.FlattenMessages())}; {Path.GetFileName(exchangeFile)} {(File.Exists(exchangeFile) ? "kept" : "removed")}");
DesignerAddIn.SaveDrawing();
DesignerAddIn.CloseDrawing();

// reopen the drawing and print what its design holds
doc = DesignerAddIn.OpenDrawing(drawing).Value;
// Bays is read only after this load.
doc.ConceptModel.LoadAllObjects();
Console.WriteLine($"Reopened: {doc.SystemType.GetDescription()} design saved by version {doc.AppVersion}, bays {string.Join(", ", doc.ConceptModel.Bays.Items.Select(x => x.Number))}; BOM:");
// GetItems is read only after the table is loaded.
doc.BomTable.Load();
foreach (var item in doc.BomTable.GetItems())
    Console.WriteLine($"  {item.Quantity,4} x {item.Material?.PartNumber} {item.Material?.Description}");
DesignerAddIn.CloseDrawing();

// A new drawing as Visio saves it, reduced to what the add-in reads: the document part and its relationship
static void MakeDrawing(string path)
{
    // FileMode.Create overwrites, but this is only reached when no file exists at the path.
    using var package = Package.Open(path, FileMode.Create);
    // The package relationship created below points at this part and marks it as the drawing's
    // main document.
    var part = package.CreatePart(new Uri("/visio/document.xml", UriKind.Relative), "application/vnd.ms-visio.drawing.main+xml");
    using (var stream = part.GetStream())
        stream.Write(Encoding.UTF8.GetBytes("<VisioDocument xmlns='http://schemas.microsoft.com/office/visio/2012/main'/>"));
    package.CreateRelationship(part.Uri, TargetMode.Internal, "http://schemas.microsoft.com/visio/2010/relationships/document");
}
