using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixrodor.Designer;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Library;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;
using LiteDB;
using Xunit;
using MaterialConverter = Ixrodor.Designer.Library.LegacyData.MaterialConverter;

namespace Ixrodor.Tests
{
    /// <summary>
    /// Tests in this collection run one at a time because they share the master database, the open
    /// data file and DbContextManager.Default.
    /// </summary>
    [Collection("ExchangeDataFile")]
    public class DesignCatalogueTests : DesignerTestFolder
    {
        [Fact]
        public void MaterialIsSavedFetchedAndDeletedInTheMasterDb()
        {
            // Lengths and weights are unit strings. "2 m" reads back as 2000, so the base length
            // unit is the millimetre.
            var mat = new Material { PartNumber = "TST-1", Description = "Test ledger", Length = "2 m", Weight = "10 kg",
                MaterialGroup = MaterialGroup.Ledger, SupportedSystems = SystemTypes.Ringlock, Color = System.Drawing.Color.Red };
            mat.CustomOptions.Angle = "45 deg";
            mat.CustomOptions.Priority = 2;
            mat.CustomOptions.VerticalType = VerticalType.BaseCollar;
            mat.PartMods.AddItem(new PartMod { PartNumber = "CLAMP", Quantity = 2 });
            mat.Save();
            Assert.NotNull(mat.Id);
            // Save assigns the Id and clears the dirty flag.
            Assert.False(mat.IsDirty);

            var got = Material.Fetch(x => x.partNo == "TST-1");
            Assert.Equal(mat.Id, got.Id);
            Assert.Equal(2000, got.Length.Result(0), 6);
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), got.CustomColor.ToArgb());
            // "45 deg" evaluates to radians: 45 × π / 180 = π/4 ≈ 0.785398.
            Assert.Equal(Math.PI / 4, got.Angle.Result(0), 6);
            Assert.Equal(2, got.ActivePriority);
            // MaterialType holds the vertical type as its integer value, hence the cast.
            Assert.Equal((int)VerticalType.BaseCollar, got.MaterialType);
            Assert.Equal("CLAMP", got.PartMods.Items.Single().PartNumber);
            Assert.True(got.HasOptionValue(VerticalType.BaseCollar));

            var info = got.ToMaterialInfo();
            Assert.Equal(mat.Id, info.Id);
            Assert.Equal(SystemTypes.Ringlock, info.System);

            var list = new MaterialCollection();
            list.Load(x => x.partNo == "TST-1");
            Assert.Equal("Test ledger", list.Items.Single().Description);
            list.Items.Single().Notes = "N1";
            // The note is written through the collection, so the check below shows that saving the
            // material on its own afterwards keeps it.
            list.Save();

            // Only the Id is set here. Load(null) brings in the stored fields before the edit,
            // including the note just saved through the collection.
            var again = new Material { Id = mat.Id };
            again.Load(null);
            again.Description = "Changed";
            again.Save();
            Assert.Equal(("Changed", "N1"), (Material.Fetch(mat.Id).Description, Material.Fetch(mat.Id).Notes));

            // After Delete the object reports IsDeleted, and Fetch by Id returns null.
            again.Delete();
            Assert.True(again.IsDeleted);
            Assert.Null(Material.Fetch(mat.Id));
        }

        [Fact]
        public void LegacyMaterialMasterIsImportedIntoTheMasterDb()
        {
            // The JSON is written with single quotes, which are turned into double quotes before
            // writing. The escaped \' inside dbCustomOptions becomes \", so that field is a JSON
            // string that holds JSON.
            var json = "[{'ID':'~M1','PartNo':'L2000','Description':'Ledger 2m','Length':2000,'Weight':10.5,'Active':true,'Priority':3,"
                + "'SupportedScafSystemList':'Ringlock','dbMaterialGroup':" + (int)MaterialGroup.Ledger + ","
                + "'dbCustomOptions':'{\\'_Angle\\':\\'45\\',\\'PartMods\\':\\'CLAMP,CLAMP\\',\\'Manufacturer\\':\\'Acme\\',\\'Position\\':\\'Inside\\',\\'HandSide\\':\\'Left\\'}'},"
                + "{'ID':'M2','PartNo':'X1','Length':1,'Active':false}]";
            var path = Path.Combine(dir, "legacy.mm");
            // The legacy master is a gzip-compressed JSON array stored as a string.
            File.WriteAllText(path, GZipHelper.CompressToString(json.Replace('\'', '"')));

            // A single record can be mapped on its own, and PartNo lands in partNo.
            Assert.Equal("X1", MaterialConverter.MapMaterialFromOldJson("{\"PartNo\":\"X1\"}").partNo);
            var read = MaterialConverter.ImportMaterialsFromLegacyMaster(path).ToList();
            // Records come back in file order, inactive ones included.
            Assert.Equal(new[] { "L2000", "X1" }, read.Select(x => x.PartNumber));

            MaterialConverter.ImportOldMaterialMaster(path);
            var mat = Material.Fetch(x => x.partNo == "L2000");
            Assert.Equal(MaterialGroup.Ledger, mat.MaterialGroup);
            Assert.Equal(SystemTypes.Ringlock, mat.SupportedSystems);
            Assert.Equal("Acme", mat.Manufacturer);
            // Position and HandSide both map onto the Position enum.
            Assert.Equal((Position.Inside, Position.Left), (mat.CustomOptions.Position, mat.CustomOptions.HandSide));
            Assert.Equal(3, mat.ActivePriority);
            // A bare legacy length is already in base units, so 2000 stays 2000. The unitless
            // angle '45' is read as degrees, giving π/4.
            Assert.Equal(2000, mat.Length.Result(0), 6);
            Assert.Equal(Math.PI / 4, mat.Angle.Result(0), 6);
            // Repeats in the comma-separated PartMods list are counted: CLAMP,CLAMP gives one
            // entry with Quantity 2.
            Assert.Equal(2, mat.PartMods.Items.Single(x => x.PartNumber == "CLAMP").Quantity);
            // A record without dbMaterialGroup falls back to Other.
            Assert.Equal(MaterialGroup.Other, Material.Fetch(x => x.partNo == "X1").MaterialGroup);

            // Importing the same file again keeps the existing record's Id and adds no duplicates,
            // so there are still 2 materials.
            MaterialConverter.ImportOldMaterialMaster(path, false);
            var all = new MaterialCollection();
            all.Load();
            Assert.Equal(mat.Id, all.Items.Single(x => x.PartNumber == "L2000").Id);
            Assert.Equal(2, all.Items.Count);

            // The XML form names the group by text ("Ledger") where the JSON used its integer
            // value.
            File.WriteAllText(path, "<Materials><Material><PartNo>T1</PartNo><Length>1500</Length><MaterialGroup>Ledger</MaterialGroup>"
                + "<Active>true</Active><SupportedScafSystemList>Cuplock</SupportedScafSystemList><dbCustomOptions>{\"_Spacing\":\"2 in\"}</dbCustomOptions></Material></Materials>");
            var xml = MaterialConverter.ImportMaterialsFromOldXmlFile(path).Single();
            // With no ID element, the record still gets a 20-character oldId.
            Assert.Equal(20, xml.oldId.Length);
            Assert.Equal(MaterialGroup.Ledger, xml.materialGroup);
            Assert.Equal(SystemTypes.Cuplock, xml.systems);
            Assert.Equal(1500, xml.length.Result(0), 6);
            // Custom option values stay as written, unit included.
            Assert.Equal("2 in", xml.customOptions.Spacing);
        }

        [Fact]
        public void OldXmlCatalogueKeepsItsManufacturerAndEverySystem()
        {
            var path = Path.Combine(dir, "old.xml");
            // SupportedScafSystemList is split on ';' and the parts are combined as flags.
            File.WriteAllText(path, "<Materials><Material><PartNo>R1</PartNo><Manufacturer>Acme</Manufacturer><SupportedScafSystemList>Ringlock;Cuplock</SupportedScafSystemList></Material>"
                + "<Material><PartNo>H1</PartNo><SupportedScafSystemList>Frame;HakiSouth</SupportedScafSystemList></Material></Materials>");

            var mats = MaterialConverter.ImportMaterialsFromOldXmlFile(path);
            Assert.Equal(("Acme", SystemTypes.Ringlock | SystemTypes.Cuplock), (mats[0].manufacturer, mats[0].systems));
            // A name with no matching system type becomes Other, and a missing Manufacturer stays
            // null.
            Assert.Equal((null, SystemTypes.Frame | SystemTypes.Other), (mats[1].manufacturer, mats[1].systems));
        }

        [Fact]
        public void ManufacturersOwnSystemIsFoundBeforeTheGenericOne()
        {
            // The master database is created first so the system below can be saved into it.
            MasterDbHelper.EnsureMasterDbExists();
            var acme = new ScaffoldSystem { Name = "Acme Ringlock", SystemOptions = new SystemOptions { SystemType = SystemTypes.Ringlock, Manufacturer = "Acme" } };
            acme.SystemOptions.GetVerticalOptions().GetNodeOptions().Spacing = "0.6 m";
            acme.Save();

            // Lookup prefers a stored system with the same type and manufacturer.
            var found = ScaffoldSystem.GetScaffoldSystem(new SystemManufacturer(SystemTypes.Ringlock, "Acme"));
            Assert.Equal("Acme Ringlock", found.Name);
            // The "0.6 m" node spacing reads back as 600.
            Assert.Equal(600, found.SystemOptions.VerticalOptions.NodeOptions.Spacing.Result(0), 6);
            // An unknown manufacturer, or a known one with a different type, falls back to the
            // generic system named after the type's description.
            Assert.Equal(SystemTypes.Ringlock.GetDescription(), ScaffoldSystem.GetScaffoldSystem(new SystemManufacturer(SystemTypes.Ringlock, "Other Co")).Name);
            Assert.Equal(SystemTypes.CupLock.GetDescription(), ScaffoldSystem.GetScaffoldSystem(new SystemManufacturer(SystemTypes.CupLock, "Acme")).Name);
        }

        /// <summary>
        /// Test walls lie on z = 0 and are 3 m high and 200 mm thick. Coordinates are in
        /// millimetres.
        /// </summary>
        static WallObject Wall(double x1, double y1, double x2, double y2) =>
            new WallObject { StartPoint = new Vector3(x1, y1, 0), EndPoint = new Vector3(x2, y2, 0), Height = "3 m", Thickness = "200 mm" };

        [Fact]
        public void BuildingObjectsAreSavedAndLoadedAsTheirOwnKind()
        {
            DbContextManager.Default.OpenDataFile(Path.Combine(dir, "design.addb"));
            var group = new BuildingGroup { GroupTag = "G1" };
            // The group is saved before the children take it as their parent, so their ParentId
            // points at a stored group.
            group.Save();
            var walls = new[] { Wall(0, 0, 3000, 0), Wall(3000, 0, 3000, 2000), Wall(3000, 2000, 0, 2000) };
            var objects = new List<CustomObject>(walls)
            {
                new CurvedWallObject { StartPoint = new Vector3(0, 0, 0), EndPoint = new Vector3(0, 2000, 0), Height = "3 m", Radius = "2 m" },
                new TankObject { OutsideDiameter = "4 m", Height = "5 m", StartCapType = VesselCapType.Flat },
                new SphereObject { Diameter = "3 m" }, new DomeObject { BaseDiameter = "3 m", Height = "1 m" },
                new ConeObject { BaseDiameter = "2 m", TopDiameter = "1 m", Height = "2 m" },
                new BeamObject { EndPoint = new Vector3(4000, 0, 0), Width = "300 mm", Height = "500 mm", SectionType = CrossSectionType.Rectangular, DraftAngle = "10 deg" },
            };
            foreach (var obj in objects)
            {
                obj.SetParentObject(group);
                obj.Validate();
                // The type name in the message shows which object failed.
                Assert.True(obj.IsValid, obj.GetType().Name + ": " + obj.ErrorMessage);
                obj.Save();
            }

            var loaded = CustomObjectCollection.FetchAll().ToList();
            // FetchAll returns each record as its concrete type, in save order, with the group
            // first.
            Assert.Equal(new[] { typeof(BuildingGroup), typeof(WallObject), typeof(WallObject), typeof(WallObject), typeof(CurvedWallObject), typeof(TankObject),
                typeof(SphereObject), typeof(DomeObject), typeof(ConeObject), typeof(BeamObject) }, loaded.Select(x => x.GetType()));
            Assert.All(loaded.Skip(1), x => Assert.Equal(group.Id, x.ParentId));
            Assert.Equal(2000, ((CurvedWallObject)loaded[4]).Radius.Result(0), 6);
            // OuterRadius is half of OutsideDiameter, so 4 m gives 2000.
            Assert.Equal(2000, ((TankObject)loaded[5]).OuterRadius.Result(0), 6);
            Assert.Equal(VesselCapType.Flat, ((TankObject)loaded[5]).StartCapType);
            Assert.Equal(1000, ((ConeObject)loaded[8]).TopDiameter.Result(0), 6);
            // 10 deg = 10 × π / 180 = π/18.
            Assert.Equal(Math.PI / 18, ((BeamObject)loaded[9]).DraftAngle.Result(0), 6);

            var chain = new WallList(CustomObjectCollection.FetchWallObjects(x => x.parentId == group.Id));
            // The three walls form three sides of a 3000 × 2000 rectangle, with lengths 3000, 2000
            // and 3000.
            Assert.Equal(new[] { 3000d, 2000, 3000 }, chain.Items.Select(x => x.BaseLine.Length));
            Assert.Equal(3000, chain.MaxElevation, 6);
            // The last wall ends at (0, 2000), not back at the first wall's start, so the chain is
            // open.
            Assert.False(chain.IsClosed);
            // ConnectWalls links neighbours (EndWall and joint info) and groups connected walls.
            // All three walls form one group.
            var groups = WallList.ConnectWalls(chain.Items).ToList();
            Assert.Single(groups);
            Assert.Same(chain.Items[1], chain.Items[0].EndWall);
            Assert.True(chain.Items[1].StartJointInfo.Perpendicular);
            Assert.Equal(WallJointType.Corner, chain.Items[1].EndJointInfo.JointType);
            // Saving the middle wall stores its neighbours' ids, and they survive a fetch.
            chain.Items[1].Save();
            var middle = WallObject.Fetch(chain.Items[1].Id);
            Assert.Equal(chain.Items[0].Id, middle.GetStartWallInfo().id);
            Assert.Equal(chain.Items[2].Id, middle.GetEndWallInfo().id);

            // The model builds the object tree on load. The group's children are the nine objects
            // saved above.
            DbContextManager.Default.ActiveModel.LoadAllCustomObjects();
            var model = DbContextManager.Default.ActiveModel.CustomObjects;
            Assert.Equal(objects.Count, model.Items.Single(x => x.Id == group.Id).ChildObjects.Items.Count);
        }

        [Fact]
        public void SystemOptionsTreeKeepsItsValuesThroughTheDatabase()
        {
            // SettingsManager's first load on a fresh master DB fails (a known fault handled elsewhere); bay layout options read it
            try { SettingsManager.LoadDefaultSystemOptions(); } catch (NullReferenceException) { }
            var options = new SystemOptions { SystemType = SystemTypes.Ringlock, Manufacturer = "Acme", UnitOptions = UnitOptions.GetDefaults(UnitSystem.US) };
            options.GetMidTransomOptions().StartOffset = "600 mm";
            options.GetTieOptions().AddTieToEnd = true;
            options.GetBracingOptions().BraceType = BraceType.Single;
            options.GetOrCreateDeckAccessOptions().InsideAccessWidth = "700 mm";
            options.GetVerticalOptions().GetNodeOptions().Spacing = "500 mm";
            options.GetStairOptions().NumLevels = 4;
            options.GetBayLayoutOptions().GetBoilerOptions().AboveNoseDepth = "1 m";
            options.BayLayoutOptions.BoilerOptions.Pendants.AddItem(new PendantsOptions { Spacing = "2 m" });

            // The options go to a LiteDB document and back without a data file, so only the
            // mapping is exercised.
            var stored = BsonMapper.Global.ToObject<SystemOptionsData>(BsonMapper.Global.ToDocument(options.MapAndGetEntity()));
            var back = SystemOptions.CreateFrom(stored);
            Assert.Equal(600, back.MidTransomOptions.StartOffset.Result(0), 6);
            Assert.True(back.TieOptions.AddTieToEnd);
            Assert.Equal(BraceType.Single, back.BracingOptions.BraceType);
            Assert.Equal(700, back.DeckAccessOptions.InsideAccessWidth.Result(0), 6);
            Assert.Equal(500, back.VerticalOptions.NodeOptions.Spacing.Result(0), 6);
            Assert.Equal(4, back.StairOptions.NumLevels);
            Assert.Equal(1000, back.BayLayoutOptions.BoilerOptions.AboveNoseDepth.Result(0), 6);
            Assert.Equal(2000, back.BayLayoutOptions.BoilerOptions.Pendants.Items.Single().Spacing.Result(0), 6);
            Assert.Equal("Acme", back.SystemManufacturer.Manufacturer);
            // US defaults use ft for length and lb for weight.
            Assert.Equal(new[] { "ft", "lb" }, back.UnitOptions.Units.Items.Where(x => x.UnitType == UnitType.Linear || x.UnitType == UnitType.Weight).Select(x => x.Symbol));

            var page = PageOptions.CreateFrom(PageOptions.GetDefault(true).MapAndGetEntity());
            Assert.Equal(PaperKind.A4, page.PaperKind);
            Assert.Equal(29700, page.Width.Result(0), 6);
        }

        /// <summary>
        /// Each case breaks one rule. A 10 mm wall is below the minimum length. The sloped wall's
        /// top start (1 m) is under its base start (2 m). A 1 m radius is below half the 4 m chord
        /// (2 m). A 1.5 m thickness is not below half the 2 m diameter (1 m). A 6 m dome height
        /// exceeds 5 × 1 m. Wood planks have no length.
        /// </summary>
        [Theory]
        [InlineData("wall", "'Length' cannot be less than")]
        [InlineData("sloped", "Top elevations must be above base elevations")]
        [InlineData("curved", "must be greater than or equal to half the 'Chord Length'")]
        [InlineData("tank", "Wall thickness must be less than half the tank outside diameter")]
        [InlineData("dome", "'Height' must be less than 5 x 'Base Diameter'")]
        [InlineData("material", "Length is required for this material")]
        public void ValidatorsRejectImpossibleShapes(string kind, string message)
        {
            // dynamic lets the shapes and Material be handled alike, with Validate, IsValid and
            // ErrorMessage bound at run time.
            dynamic obj = kind switch
            {
                "wall" => new WallObject { Length = "10 mm" },
                "sloped" => new WallObject { SlopedWall = true, StartElevation = "2 m", EndElevation = "0 m", TopStartElevation = "1 m", TopEndElevation = "3 m" },
                "curved" => new CurvedWallObject { ChordLength = "4 m", Radius = "1 m" },
                "tank" => new TankObject { OutsideDiameter = "2 m", Height = "3 m", Thickness = "1.5 m" },
                "dome" => new DomeObject { BaseDiameter = "1 m", Height = "6 m" },
                _ => (object)new Material { PartNumber = "P1", MaterialGroup = MaterialGroup.WoodPlanks },
            };
            obj.Validate();
            // The casts make the Assert overload be chosen at compile time instead of through a
            // dynamic call.
            Assert.False((bool)obj.IsValid);
            Assert.Contains(message, (string)obj.ErrorMessage);
        }

        /// <summary>
        /// The first wall runs from (0,0) to (3000,0). The cases are: a corner at its end; a
        /// straight continuation (0°); a start at its midpoint (T); a turn back at 135°; a corner
        /// at its start, which ConnectsTo does not count; and a wall 1000 past its end, which forms
        /// no joint.
        /// </summary>
        [Theory]
        [InlineData(3000, 0, 3000, 2000, WallJointType.Corner, 90, true)]
        [InlineData(3000, 0, 6000, 0, WallJointType.Corner, 0, true)]
        [InlineData(1500, 0, 1500, 2000, WallJointType.T, 90, true)]
        [InlineData(3000, 0, 1000, 2000, WallJointType.Corner, 135, true)]
        [InlineData(0, 0, 0, 2000, WallJointType.Corner, 90, false)]
        [InlineData(4000, 0, 4000, 2000, null, 0, false)]
        public void WallJointsKnowTheirKindAndAngle(double x1, double y1, double x2, double y2, WallJointType? type, double degrees, bool chained)
        {
            var first = Wall(0, 0, 3000, 0);
            // The other wall is passed first and the existing wall second.
            var joint = WallJointInfo.GetWallJointInfo(Wall(x1, y1, x2, y2), first);
            Assert.Equal(type, joint?.JointType);
            Assert.Equal(chained, first.ConnectsTo(Wall(x1, y1, x2, y2)));
            // With no joint, the angle and flags are not checked.
            if (joint == null) return;
            // InsideAngle is in radians.
            Assert.Equal(degrees, joint.InsideAngle * 180 / Math.PI, 6);
            // Perpendicular holds only at exactly 90°, and Continuous only at 0°.
            Assert.Equal(degrees == 90, joint.Perpendicular);
            Assert.Equal(degrees == 0, joint.Continuous);
        }
    }
}
