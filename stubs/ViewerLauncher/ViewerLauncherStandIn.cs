// Stand-in for the Ixrodor Viewer's ClickOnce launcher, which Windows runs as
// "rundll32.exe dfshim.dll,ShOpenVerbApplication <url>" to start the viewer on the model the add-in left in
// Upload.scaffoldvr (the real launcher and viewer cannot be had here). Built as an executable named rundll32.exe and
// copied beside the example and the tests, it prints the URL it was given and the name, version and data size it reads
// from Upload.scaffoldvr, and nothing else.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;

var upload = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ixrodor", "ScaffoldDesigner", "ScaffoldVR", "Upload.scaffoldvr");
var model = JsonDocument.Parse(File.ReadAllText(upload)).RootElement;
Console.WriteLine($"Viewer stand-in: {args.LastOrDefault()} opens \"{model.GetProperty("name")}\" version {model.GetProperty("dbFileVersion")}, {model.GetProperty("dataSize")} bytes");
