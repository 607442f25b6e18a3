/*
 * Turns the active designer document into a separate exchange database, and can package such a
 * file as a JSON upload for a viewer. CreateExchangeFile opens a fresh exchange file and copies
 * document-level data into it: drawing, page, file info, assembly transform and system options. It
 * then loads the designer's parts, materials, material quantities and metrics, runs each through
 * the private Convert helpers and saves them as exchange collections. Lengths come out in metres,
 * angles in degrees and mass in kilograms. Both stages work through two shared singletons: the
 * designer's DbContextManager.Default, which is read from, and
 * Exchange.Library.DbContextManager.Default, whose active document is whichever file was opened
 * last. ExportToViewer takes such an exchange file, compresses it into a JSON model, launches
 * either a folder or the viewer, then closes and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data;
using Ixrodor.Exchange.Data.Entities;
using Newtonsoft.Json;
using FxValue = Ixrodor.Designer.Core.FxValue;
using Ixrodor.Exchange.Library;
using Ixrodor.Exchange.Data.Viewer;
using LiteDB;

namespace Ixrodor.Designer.Library
{
	/// <summary>
	/// Holds only static members, so every call shares the two global database managers and the
	/// fixed exchange folder paths.
	/// </summary>
	public class DataExchange
	{
		/// <summary>
		/// Folder under the roaming application data directory where viewer JSON files and the
		/// preview image are written; ExportToViewer creates it on demand.
		/// </summary>
		public static readonly string ViewerExchangeFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
			"Ixrodor", "ScaffoldDesigner", "ScaffoldVR");

		public static readonly string QuantifyExchangeFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
			@"Ixrodor\Exchange\Quantify\");

		public static readonly string QuantifyExchangeFileName = "import.scaffold";

		public static readonly string Drawing2dPdfFileName = "drawing2d.pdf";

		/// <summary>
		/// Multiplier applied to positions, directions, scales and points during conversion; for
		/// example a coordinate of 2500 becomes 2.5.
		/// </summary>
		private const double DistanceScaleFactor = 0.001;

		private static readonly string STAGING_URL = "https://staging.vr-player.example/Ixrodor.Viewer.Wpf.application";

		private static readonly string PRODUCTION_URL = "https://www.vr-player.example/Ixrodor.Viewer.Wpf.application";

		private static readonly string VierwerPlayerFileName = "Player.scaffoldvr";

		private static readonly string ViewerUploadFileName = "Upload.scaffoldvr";

		/// <summary>
		/// Returns a Warning for a missing input or an oversized model and a Fail wrapping any
		/// exception; on success the input exchange file is deleted.
		/// </summary>
		public static Result ExportToViewer(string exchangeDbFile, bool launchFolder = false, bool staging = false)
		{
			try
			{
				// A null, empty or nonexistent path returns before any folder is created or file
				// opened.
				if (exchangeDbFile.IsNullOrEmpty() || !File.Exists(exchangeDbFile))
				{
					return Result.Warning("File not found");
				}

				var viewerUrl = staging ? STAGING_URL : PRODUCTION_URL;

				var tempFolder = ViewerExchangeFolder;
				Directory.CreateDirectory(tempFolder);

				// Opening makes this file the exchange manager's active document, which the reads
				// of ActiveDocument and DownloadFileBytes below depend on.
				Exchange.Library.DbContextManager.Default.OpenDataFile(exchangeDbFile);

				var viewerModel = new VRModel
				{
					name = Exchange.Library.DbContextManager.Default.ActiveDocument.Drawing.FileName,
					description = Exchange.Library.DbContextManager.Default.ActiveDocument.Description,
					dbFileVersion = Exchange.Library.DbContextManager.Default.ActiveDocument?.FileInfo?.FileVersion.ToString() ?? "2.0",
				};

				// The whole file is read once; the compressed bytes go into the model, while
				// dataSize records the uncompressed length.
				var exchangeData = File.ReadAllBytes(exchangeDbFile);
				viewerModel.scaffoldData = GZipHelper.Compress(exchangeData);
				viewerModel.previewImage = Exchange.Library.DbContextManager.Default.DownloadFileBytes(Constants.Thumbnail3dImageName);
				viewerModel.dataSize = (ulong)exchangeData.Length;

				// The size check uses the uncompressed data plus the preview image, in MiB; for
				// example 50 MiB of data and a 2 MiB image give 52.0.
				var modelSizeMb = ((double)viewerModel.dataSize + viewerModel.previewImage.Length) / 1024 / 1024;
				// The configured limit is capped at 100 MiB, so a setting of 250 still rejects
				// anything above 100.
				var maxSizeMb = Math.Min(AppSettings.Default.MaxViewerUploadSize_MB, 100);

				// An oversized model returns a warning carrying both sizes formatted to one
				// decimal place, and nothing is written to the exchange folder.
				if (modelSizeMb > Math.Min(AppSettings.Default.MaxViewerUploadSize_MB, 100))
				{
					return Result.Warning("This model is too large to upload to Ixrodor Viewer")
						.WithWarning($"Max upload size = {maxSizeMb:N1} MB\nThis Viewer model = {modelSizeMb:N1} MB");
				}

				var vrModelJsonString = Exchange.Core.JsonHelper.Serialize(viewerModel);

				// The upload file is overwritten on every export, whichever launch mode is chosen.
				File.WriteAllText(Path.Combine(tempFolder, ViewerUploadFileName), vrModelJsonString);

				// Folder mode writes a second copy under the player file name plus
				// PreviewImage.png and opens the folder in the shell. Otherwise the viewer
				// application is started through the ClickOnce shim with the staging or production
				// address.
				if (launchFolder)
				{
					File.WriteAllText(Path.Combine(tempFolder, VierwerPlayerFileName), vrModelJsonString);
					Exchange.Library.DbContextManager.Default.DownloadFile(Constants.Thumbnail3dImageName, Path.Combine(tempFolder, "PreviewImage.png"), true);

					Process.Start(tempFolder);
				}
				else
				{
					Process.Start("rundll32.exe", "dfshim.dll,ShOpenVerbApplication " + viewerUrl);
				}

				// The data file is closed before it is deleted, because the open database would
				// otherwise still hold it.
				Exchange.Library.DbContextManager.Default.CloseDataFile();
				File.Delete(exchangeDbFile);

				return Result.Ok();
			}
			catch (Exception e)
			{
				return Result.Fail("Error exporting to Viewer", e);
			}
		}

		/// <summary>
		/// Returns the path of the newly built exchange file; when no path is given, one is derived
		/// next to the designer database.
		/// </summary>
		public static string CreateExchangeFile(string xchangeDbFile = null)
		{
			// The exchange database configuration and the global LiteDB collection-name resolver
			// are set before the file is opened. The resolver is process-wide, so it affects every
			// later BsonMapper mapping.
			Exchange.Data.DbManager.ConfigDatabase();
			BsonMapper.Global.ResolveCollectionName = Designer.Data.LiteDbManager.GetCollectionName;

			var dc = DbContextManager.Default.ActiveDocument;
			// The default location is passed to GetDbFileName as an "Exchange" path inside the
			// directory of the designer's database file.
			if (xchangeDbFile.IsNullOrEmpty())
			{
				xchangeDbFile = Exchange.Data.DbManager.GetDbFileName(
					Path.Combine(Path.GetDirectoryName(DbContextManager.Default.DbFilePath), "Exchange"));
			}

			// Any previous file and its "-log" sibling are removed so the database starts empty;
			// for example "D:\job\Exchange.db" also clears "D:\job\Exchange-log.db".
			var fn = Path.GetFileNameWithoutExtension(xchangeDbFile);
			Exchange.Core.Utils.TryDeleteFile(xchangeDbFile.Replace(fn, fn + "-log"));
			Exchange.Core.Utils.TryDeleteFile(xchangeDbFile);

			Exchange.Library.DbContextManager.Default.OpenDataFile(xchangeDbFile);
			var doc = Exchange.Library.DbContextManager.Default.ActiveDocument;

			doc.Drawing = new Exchange.Library.DrawingInfo
			{
				FileName = dc.DrawingFileName,
				Description = dc.Description,
			};

			// The plan page is copied only when a width is present, and its height is then read
			// through Value directly.
			if (dc.Drawing?.PlanPage?.Width != null)
			{
				doc.Drawing.PlanPage = new Exchange.Library.PageOptions
				{
					Width = dc.Drawing.PlanPage.Width.Value.ResultIn("m"),
					Height = dc.Drawing.PlanPage.Height.Value.ResultIn("m"),
					ScaleFactor = dc.Drawing.PlanPage.ScaleFactor,
					Margins = dc.Drawing.PlanPage.Margins?.ResultIn("m"),
				};
			}

			doc.FileInfo.AuthorAppName = "Ixrodor Designer";
			doc.FileInfo.AuthorAppVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			doc.FileInfo.ProductName = Exchange.Core.ProductNames.ArchiCAD;
			doc.FileInfo.CompanyName = "Ixrodor Software";
			// Records the creator as "machine/user".
			doc.FileInfo.UserName = Environment.MachineName + "/" + Environment.UserName;

			doc.Assembly = new Exchange.Library.AssemblyInfo
			{
				Transform = Exchange.Library.Transform.CreateFrom(ConvertTransform(dc.Assembly.Transform.MapAndGetEntity())),
			};

			doc.SystemOptions = new Ixrodor.Exchange.Library.SystemOptions
			{
				SystemType = dc.SystemType,
				Manufacturer = dc.Manufacturer,
			};

			// Vertical node options are written only when the whole chain down to NodeOptions is
			// non-null, with every distance converted to metres.
			if (dc.SystemOptions?.VerticalOptions?.NodeOptions != null)
			{
				var nodeOptions = dc.SystemOptions.VerticalOptions.NodeOptions;

				doc.SystemOptions.VerticalOptions = new Exchange.Library.VerticalOptions
				{
					NodeType = nodeOptions.NodeType,
					BaseNodeOffset = nodeOptions.BaseOffset.ResultIn("m"),
					TopNodeOffset = nodeOptions.TopOffset.ResultIn("m"),
					DoubleNodeDistance = nodeOptions.DoubleNodeDistance.ResultIn("m"),
					HasBaseCollar = dc.SystemOptions.VerticalOptions.HasBaseCollar,
					NodeDiameter = nodeOptions.NodeDiameter.ResultIn("m"),
					NodeSpacing = nodeOptions.Spacing.ResultIn("m"),
					NodeHeight = nodeOptions.NodeHeight.ResultIn("m"),
				};
			}

			// The designer repository is disposed before the exchange document is saved; the part
			// and quantity fetches that follow then run against the designer database again.
			DbContextManager.Default.DisposeDbRepository();
			doc.Save();

			// parts
			var parts = new PartCollection();
			// The object tree is built before conversion so each part's parent and custom-object
			// links are populated for ConvertPart.
			parts.Load();
			parts.BuildObjectTree();

			var dcQuantities = DbEntityModelCollection<MaterialQuantity, Designer.Data.MaterialQuantityData>.FetchAll();

			// Materials are gathered from the parts and also from the material quantities, with
			// nulls filtered out. A material used by both sources is added once from each list.
			var materialList = parts.Items.GroupBy(x => x.Material).Select(x => x.Key).FilterNulls().ToList();

			materialList.AddRange(dcQuantities.GroupBy(x => x.Material).Select(x => x.Key).FilterNulls());

			var materials = new Exchange.Library.MaterialCollection();
			materials.AddItems(materialList.Select(x => ConvertMaterial(x)));
			materials.Save();

			var cparts = new Exchange.Library.PartCollection();
			// ConvertPart saves each part's custom object as a side effect, so custom objects are
			// written during this Select, before the parts collection itself is saved.
			cparts.AddItems(parts.Items.Select(x => ConvertPart(x)));
			cparts.Save();


			var quantities = new Exchange.Library.BomCollection();
			quantities.AddItems(dcQuantities.Select(x => ConvertMaterialQuantity(x)));
			quantities.Save();

			var metricsQuantities = DbEntityModelCollection<MetricsQuantity, Designer.Data.MetricsQuantityData>.FetchAll();
			var metrics = new Exchange.Library.MetricsCollection();
			metrics.AddItems(metricsQuantities.Select(x => ConvertMetricsQuantity(x)));
			metrics.Save();

			// The 3D thumbnail is copied from the designer's file storage into the exchange file
			// under the same id and filename. This only happens when it exists; ExportToViewer
			// later reads it as the preview image.
			var liteFile = DbContextManager.Default.GetFile(Constants.Thumbnail3dImageName);
			if (liteFile != null)
			{
				var picStream = new MemoryStream();
				((LiteRepository)DbContextManager.Default.GetRepository()).Database.FileStorage.Download(liteFile.Id, picStream);
				picStream.Position = 0;

				using (var repository = Exchange.Library.DbContextManager.Default.GetRepository())
				{
					repository.UploadFile(liteFile.Id, liteFile.Filename, picStream, null);
				}
			}

			// This is the caller's path or the generated default, and the exchange file stays open
			// as the active exchange document.
			return xchangeDbFile;
		}

		/// <summary>
		/// Opens the data file as the active exchange document and stores the file at filePath
		/// under fileName; the document is left open.
		/// </summary>
		public static void AddFile(string dataFile, string filePath, string fileName)
		{
			Exchange.Library.DbContextManager.Default.OpenDataFile(dataFile);
			Exchange.Library.DbContextManager.Default.UploadFile(fileName, filePath);
		}

		/// <summary>
		/// Converts one designer property for export. Formula values and string inputs that carry a
		/// unit type become Metric values in a base unit; every other property keeps its value,
		/// unit and kind.
		/// </summary>
		private static Exchange.Library.CustomProperty ConvertCustomOption(CustomProperty option)
		{
			object value = option.Value;
			string unit = option.Unit;

			string description = option.Description;

			CustomPropertyType? valueKind = option.ValueKind;

			// Formula values pick their unit in order: "m", "deg" or "kg" by unit type; otherwise
			// the value's own unit, a unit symbol found in its formula, or "m". The value is then
			// evaluated in that unit.
			if (option.Value is FxValue fx)
			{
				switch (fx.UnitType())
				{
					case UnitType.Length:
						unit = "m";
						break;
					case UnitType.Angle:
						unit = "deg";
						break;
					case UnitType.Mass:
						unit = "kg";
						break;
					default:
						unit = fx.U ?? FormulaHelper.FindUnitSymbol(fx.Formula()) ?? "m";
						break;
				}

				value = fx.ResultIn(unit);
				valueKind = Exchange.Core.CustomPropertyType.Metric;

				// Only an empty description is replaced, built from the unit's type name and
				// symbol.
				if (description.IsNullOrEmpty())
				{
					description = $"{UnitsHelper.GetUnitType(unit)} ({unit})";
				}
			}
			else if (option.ValueKind == CustomPropertyType.Input && option.GetValueType() == typeof(string))
			{
				var unitType = option.GetUnitType();

				if (unitType != null)
				{
					switch (unitType)
					{
						case UnitType.Length:
							unit = "m";
							break;
						case UnitType.Angle:
							unit = "deg";
							break;
						case UnitType.Mass:
							unit = "kg";
							break;
						default:
							unit = UnitsHelper.GetBaseUnit(unitType.Value)?.Symbol ?? "m";
							break;
					}

					// The stored text is evaluated as a formula in the chosen base unit, so the
					// exported value is a number rather than the text.
					value = FormulaHelper.Evaluate(option.Value.ToString(), null, unit);
					valueKind = Exchange.Core.CustomPropertyType.Metric;
				}
			}

			var property = Exchange.Library.CustomProperty.Create(option.Key, value, description);
			property.Unit = unit;
			property.ValueKind = valueKind;

			return property;
		}

		/// <summary>
		/// Position, direction and scale are multiplied by DistanceScaleFactor and rotation by the
		/// fixed factor; order and layout are copied unchanged.
		/// </summary>
		private static Exchange.Library.Transform ConvertTransform(Designer.Data.TransformData transform)
		{
			return Exchange.Library.Transform.CreateFrom(new Exchange.Data.Entities.TransformData
			{
				position = transform.position.Scale(DistanceScaleFactor),
				direction = transform.direction.Scale(DistanceScaleFactor),
				rotation = transform.rotation.Scale(57.2957795130823208767981548141051703324054724665643215491602),
				scale = transform.scale.Scale(DistanceScaleFactor),
				order = transform.order,
				layout = transform.layout
			});
		}

		/// <summary>
		/// Dimensions are exported in metres and weight in kilograms; SupportedSystems becomes
		/// SystemType, and each custom option goes through ConvertCustomOption.
		/// </summary>
		private static Exchange.Library.Material ConvertMaterial(Material material)
		{
			var mat = new Exchange.Library.Material
			{
				Id = material.Id,
				PartNumber = material.PartNumber,
				Description = material.Description,
				Length = material.Length.ResultIn("m"),
				Width = material.Width.ResultIn("m"),
				Height = material.Height.ResultIn("m"),
				ActualLength = material.ActualLength.ResultIn("m"),
				Weight = material.Weight.ResultIn("kg"),
				Color = material.Color,
				Manufacturer = material.Manufacturer,
				SystemType = material.SupportedSystems,
				MaterialGroup = material.MaterialGroup
			};

			foreach (var option in material.CustomOptions.Items)
			{
				mat.CustomOptions.AddItem(ConvertCustomOption(option));
			}

			return mat;
		}

		/// <summary>
		/// Builds an exchange custom object from the designer data with sizes in metres, angles in
		/// degrees and the transform converted. It then adds the optional elevations, points,
		/// custom options, block name and boiler settings.
		/// </summary>
		private static Exchange.Library.CustomObject ConvertCustomObject(Designer.Data.CustomObjectData data)
		{
			var obj = Exchange.Library.CustomObject.CreateFrom(new Exchange.Data.Entities.CustomObjectData
			{
				objectType = data.objectType,
				sectionType = data.sectionType,
				layerName = data.layerName,
				length = data.length.ResultIn("m"),
				width = data.width.ResultIn("m"),
				height = data.height.ResultIn("m"),
				refElevation = data.refElevation.ResultIn("m"),
				thickness = data.thickness.ResultIn("m"),
				angle = data.angle.ResultIn("deg"),
				transform = ConvertTransform(data.transform).MapAndGetEntity(),
				materialInfo = new CustomMaterialData { color = data.color },
			});

			// Elevations and points are set only when present; an empty source leaves the exchange
			// object's defaults in place.
			if (!data.elevations.IsNullOrEmpty())
			{
				obj.Elevations = data.elevations.ToDictionary(x => x.Key, x => x.Value.ResultIn("m"));
			}

			if (!data.points.IsNullOrEmpty())
			{
				obj.Points = data.points.ToDictionary(x => x.Key, x => x.Value.Scale(DistanceScaleFactor));
			}

			if (!data.customOptions.IsNullOrEmpty())
			{
				foreach (var option in data.customOptions)
				{
					obj.CustomOptions.AddItem(ConvertCustomOption(CustomProperty.CreateFrom(option)));
				}
			}

			// A non-blank block name is carried as an extra custom property keyed "BlockName".
			if (!data.blockName.IsNullOrWhiteSpace())
			{
				obj.CustomOptions.AddItem(Exchange.Library.CustomProperty.Create("BlockName", data.blockName));
			}

			// boiler options
			if (!data.boilerOptions.IsNullOrEmpty())
			{
				// Boiler settings are read from a BoilerObject built from the whole data object,
				// not from the raw boilerOptions entries.
				var options = BoilerObject.CreateFrom(data);

				obj.BoilerOptions = new Exchange.Data.Entities.BoilerOptionsData
				{
					length = options.Length.ResultIn("m"),
					width = options.Width.ResultIn("m"),
					height = options.Height.ResultIn("m"),
					baseElevation = options.BaseElevation.ResultIn("m"),
					topLength = options.TopLength.ResultIn("m"),
					cornerChamfer = options.CornerChamfer.ResultIn("m"),

					throatHeaderSize = options.ThroatHeaderSize.ResultIn("m"),
					throatHeaderSpacing = options.ThroatHeaderSpacing.ResultIn("m"),
					throatOpening = options.ThroatOpening.ResultIn("m"),
					baseBeamSize = options.BaseBeamSize.ResultIn("m"),

					noseDepth = options.NoseDepth.ResultIn("m"),
					noseStartHeight = options.NoseStartHeight.ResultIn("m"),
					noseTipHeight = options.NoseTipHeight.ResultIn("m"),
					noseTopAngle = options.NoseTopAngle.ResultIn("deg"),

					slopeAngle = options.BoilerOptions.SlopeAngle.ResultIn("deg"),
					aboveNoseDepth = options.BoilerOptions.AboveNoseDepth.ResultIn("m"),
					danceFloorHeight = options.BoilerOptions.DanceFloorHeight.ResultIn("m"),
					addBullNose = options.AddBullNose,

					pendantHeight = options.PendantsHeight.ResultIn("m"),
					pendantsOffset = options.PendantsStartOffset.ResultIn("m"),
					pendantsVisibility = options.HidePendants
					? HideFlags.Base | HideFlags.BoilerPlate | HideFlags.Cladding
					: HideFlags.None,

					skipFoundingSystem = options.SkipFoundingSystem,
					addThroatHeaders = options.AddThroatHeaders,
					flatBottom = options.FlatBottom,
					flatSlopeAngle = options.BoilerOptions.FlatSlopeAngle.ResultIn("deg"),
				};

				// Pendants are copied only when present, each distance converted to metres.
				if (!data.boilerOptions.pendants.IsNullOrEmpty())
				{
					obj.BoilerOptions.pendants = new List<BoilerPendantData>();

					foreach (var pendant in data.boilerOptions.pendants)
					{
						obj.BoilerOptions.pendants.AddItem(new BoilerPendantData
						{
							distance = pendant.distance.ResultIn("m"),
							width = pendant.width.ResultIn("m"),
							depth = pendant.depth.ResultIn("m"),
							height = pendant.height.ResultIn("m"),
							spacing = pendant.spacing.ResultIn("m"),
							sideOffset = pendant.sideOffset.ResultIn("m"),
						});
					}
				}
			}

			return obj;
		}

		/// <summary>
		/// Maps one designer part to an exchange part; identifiers, work phase and group tag are
		/// copied as they are.
		/// </summary>
		private static Exchange.Library.Part ConvertPart(Part part)
		{
			var spart = new Exchange.Library.Part
			{
				Id = part.Id,
				ParentId = part.ParentId,
				MaterialId = part.MaterialId,
				Active = part.Active,
				Color = part.Color3d,
				LayerName = part.LayerName,
				Points = part?.Points.ToDictionary(x => x.Key, y => (y.Value * DistanceScaleFactor).AsValueSet3D()),
				PartGroup = part.PartClass,
				SystemType = part.SystemType,
				Manufacturer = part.GetManufacturer(),
				WorkPhase = part.WorkPhase,
				Transform = part.Transform != null ? ConvertTransform(part.Transform.MapAndGetEntity()) : null,
				CustomObjectType = part.CustomObjectType,
				GroupTag = part.GroupTag,
				ParentPartId = part.ParentId,
				CustomObjectId = part.CustomObjectId,
			};

			foreach (var option in part.CustomOptions.Items)
			{
				spart.CustomOptions.AddItem(ConvertCustomOption(option));
			}

			var systemOptions = part.GetSystemOptions();

			// Vertical parts are detected by the part class name prefix; their node options are
			// stored as a JSON string under the "VerticalOptions" property.
			if (part.PartClass.ToString().StartsWith("Vertical"))
			{
				if (systemOptions?.VerticalOptions?.NodeOptions != null)
				{
					var nodeOptions = systemOptions.VerticalOptions.NodeOptions;

					var verticalOptions = new Exchange.Library.VerticalOptions
					{
						NodeType = nodeOptions.NodeType,
						BaseNodeOffset = nodeOptions.BaseOffset.ResultIn("m"),
						TopNodeOffset = nodeOptions.TopOffset.ResultIn("m"),
						DoubleNodeDistance = nodeOptions.DoubleNodeDistance.ResultIn("m"),
						HasBaseCollar = systemOptions.VerticalOptions.HasBaseCollar,
						NodeDiameter = nodeOptions.NodeDiameter.ResultIn("m"),
						NodeSpacing = nodeOptions.Spacing.ResultIn("m"),
						NodeHeight = nodeOptions.NodeHeight.ResultIn("m"),
					};

					spart.CustomOptions.AddItem(Exchange.Library.CustomProperty.Create("VerticalOptions", Exchange.Core.JsonHelper.Serialize(verticalOptions)));
				}
			}

			// When a custom object is attached, it is converted and saved immediately. Its Id then
			// replaces the CustomObjectId copied in the initializer.
			if (part.CustomObject != null)
			{
				var obj = ConvertCustomObject(part.CustomObject.MapAndGetEntity());
				obj.Save();

				spart.CustomObjectId = obj.Id;
			}

			return spart;
		}

		/// <summary>
		/// A field-for-field copy in which the unit symbol becomes Unit and Description becomes
		/// Comment.
		/// </summary>
		private static Exchange.Library.MaterialQuantity ConvertMaterialQuantity(MaterialQuantity item)
		{
			return new Exchange.Library.MaterialQuantity
			{
				ParentId = item.ParentId,
				MaterialId = item.MaterialId,
				Quantity = item.Quantity,
				Unit = item.UnitSymbol,
				WorkPhase = item.WorkPhase,
				Comment = item.Description,
			};
		}

		/// <summary>
		/// A field-for-field copy with no unit conversion, so values keep whatever unit UnitSymbol
		/// names.
		/// </summary>
		private static Exchange.Library.MetricsQuantity ConvertMetricsQuantity(MetricsQuantity item)
		{
			return new Exchange.Library.MetricsQuantity
			{
				Id = item.Id,
				ParentId = item.ParentId,
				BaseValue = item.BaseValue,
				BayBaseLimit = item.BayBaseLimit,
				BayTopLimit = item.BayTopLimit,
				BayType = item.BayType,
				Description = item.Description,
				MetricsType = item.MetricsType,
				UnitType = item.UnitType,
				UnitValue = item.UnitValue,
				UnitSymbol = item.UnitSymbol,
				UnitName = item.UnitName,
				UserAdded = item.UserAdded,
				WorkPhase = item.WorkPhase,
			};
		}
	}
}
