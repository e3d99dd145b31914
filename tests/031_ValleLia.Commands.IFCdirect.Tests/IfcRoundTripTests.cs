using System.IO;
using System.Linq;
using System.Xml;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.IFCdirect.Tests
{
    using Point = ValleLia.Math.Point;

    /// <summary>
    /// The IFC export, writing to a file it is given with the architecture switch on and the
    /// property sets an element brought from an import kept.
    /// </summary>
    public class WallExport : Export
    {
        public bool Save(string file)
        {
            exportSettings.EnableArchitecture = true;
            exportSettings.PsetSettings.SaveImportPset = true;
            // the program's own sets list the properties the document's entity tree shows; there is
            // no document here
            exportSettings.PsetSettings.SaveRebroPset_PartsData = false;
            exportSettings.PsetSettings.SaveRebroPset_CustomProperty = false;
            exportSettings.PsetSettings.SaveRebroPset_Zone = false;
            exportSettings.PsetSettings.SaveRebroPset_System = false;
            exportSettings.PsetSettings.SaveRebroPset_LightDistribution = false;
            exportSettings.PsetSettings.SaveRebroPset_Fabrication = false;
            exportSettings.PsetSettings.SaveRebroPset_FireCompartmentPenetration = false;
            exportSettings.PsetSettings.SaveLuminousPlannerPset = false;
            exportSettings.PsetSettings.SaveUserPset = false;
            ShowEmptyFileMessage = false;
            return SaveFile(file);
        }
    }

    public class IfcRoundTripTests
    {
        private static void LoadData()
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(IfcRoundTripTests).Assembly.Location), "settings.xml");
            XmlDocument document = new XmlDocument();
            document.Load(file);
            string folder = Path.Combine(Path.GetTempPath(), "ifc031");
            Directory.CreateDirectory(folder);
            foreach (string part in new[] { "EntityInfos", "ValueLists" })
            {
                string path = Path.Combine(folder, part + ".xml");
                File.WriteAllText(path, document.DocumentElement[part].OuterXml);
            }
            ValleLia.Application.EntityInfos.Load(Path.Combine(folder, "EntityInfos.xml"));
            ValleLia.Application.ValueLists.Load(Path.Combine(folder, "ValueLists.xml"));
            if (!ValleLia.Application.IfcEntityInfosDic.ContainsKey(IfcSchemaVersionInfo.Versions.IFC4_0))
            {
                ValleLia.Application.IfcEntityInfosDic[IfcSchemaVersionInfo.Versions.IFC4_0] = new IfcEntityInfos();
            }
        }

        private static IfcPropertySetValue Value(string psetName, string itemName, params string[] values)
        {
            IfcPropertySetValue value = new IfcPropertySetValue();
            value.PsetName = psetName;
            value.ItemName = itemName;
            value.AddRange(values);
            return value;
        }

        /// <summary>A drawing of one wall, 4000 long, 150 thick and 2800 high, on the floor 1F.</summary>
        private static Database WallDrawing()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            db.FloorHeightSetting.AddFloor("1F", 0.0, true);
            AWall wall = (AWall)db.CreateEntity(typeof(AWall));
            wall.Vector = Point.XVector;
            wall.Normal = Point.ZVector;
            wall.BreadthOfWall = 4000;
            wall.ThicknessOfWall = 150;
            wall.Depth = 2800;
            wall.BaseFloor = "1F";
            db.EndBackup(false, false, false);
            return db;
        }

        /// <summary>
        /// A wall's body is written as the faceted boundary of its mesh, whose triangles are
        /// faces of four vertices with one repeated: each face's loop names its points once.
        /// </summary>
        [Fact]
        public void TheFacesOfAnExportedBodyNameEachPointOnce()
        {
            LoadData();
            string file = Path.Combine(Path.GetTempPath(), "ifc031", "body.ifc");
            WallExport export = new WallExport();
            Assert.True(export.Initialize(new[] { "Cmd", "IFCdirect", "Export" }, new[] { "", file }, null, WallDrawing(), null));
            Assert.True(export.Save(file));

            string[] loops = File.ReadAllLines(file).Where(line => line.Contains("=IFCPOLYLOOP(")).ToArray();
            Assert.NotEmpty(loops);
            foreach (string loop in loops)
            {
                string[] points = loop.Substring(loop.IndexOf("((") + 2).TrimEnd(';', ')').Split(',');
                Assert.True(points.Length >= 3, loop);
                Assert.Equal(points.Length, points.Distinct().Count());
            }
        }

        private static string SettingsFile(string name, bool architecture)
        {
            ValleLia.Tools.IFCdirect.ExportSaveSet set = new ValleLia.Tools.IFCdirect.ExportSaveSet();
            set.EnableArchitecture = architecture;
            string file = Path.Combine(Path.GetTempPath(), "ifc031", name);
            Assert.True(set.Save(file));
            return file;
        }

        /// <summary>
        /// The batch run (/ToIFC drawing file settings) exports with the settings file it hands
        /// on: one that takes the architecture writes the wall, which the stored settings leave
        /// out; with one that leaves it out nothing is written and the batch gets an error, as it
        /// does for a settings file that cannot be read.
        /// </summary>
        [Fact]
        public void ABatchExportTakesTheSettingsFileItIsHanded()
        {
            LoadData();
            Database db = WallDrawing();
            string file = Path.Combine(Path.GetTempPath(), "ifc031", "batch.ifc");
            string[] cmd = { "Cmd", "IFCdirect", "Export" };
            // no box (the window's word for nothing exported), which would wait for OK
            int Run(string settings) => new Export { ShowEmptyFileMessage = false }.BatchRun(cmd, new[] { "Cmd.IFCdirect.Export", file, settings, "", "", "" }, null, db);
            File.Delete(file);

            Assert.Equal(0, Run(SettingsFile("taken.RebroIfcExportSetting", true)));
            Assert.Contains("IFCWALL(", File.ReadAllText(file));

            File.Delete(file);
            Assert.Equal(-4, Run(SettingsFile("leftout.RebroIfcExportSetting", false)));
            Assert.False(File.Exists(file));
            Assert.Equal(-3, Run(Path.Combine(Path.GetTempPath(), "ifc031", "missing.RebroIfcExportSetting")));
        }

        /// <summary>
        /// A wall of a drawing written to an IFC file comes back from it as an IfcWall under the
        /// wall's name, in its storey, with a body, and with the property sets it carried (a single value and a list).
        /// </summary>
        [Fact]
        public void AnExportedWallReadsBackAsAWallOnItsStoreyWithItsPropertySets()
        {
            LoadData();
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            db.FloorHeightSetting.AddFloor("1F", 0.0, true);
            AWall wall = (AWall)db.CreateEntity(typeof(AWall));
            wall.Vector = Point.XVector;
            wall.Normal = Point.ZVector;
            wall.BreadthOfWall = 4000;
            wall.ThicknessOfWall = 150;
            wall.Depth = 2800;
            wall.BaseFloor = "1F";
            IfcInformation information = new IfcInformation();
            information.PropertySet = new IfcPropertySetList
            {
                Value("Pset_WallCommon", "Reference", "W-200"),
                Value("Pset_WallCommon", "Finish", "Concrete", "Plaster"),
            };
            wall.SetIfcInformation(information);

            string file = Path.Combine(Path.GetTempPath(), "ifc031", "wall.ifc");
            WallExport export = new WallExport();
            Assert.True(export.Initialize(new[] { "Cmd", "IFCdirect", "Export" }, new[] { "", file }, null, db, null));
            Assert.True(export.Save(file));

            // Open copies the file into the program's temporary folder, which the program's start makes.
            Directory.CreateDirectory(ValleLia.Application.Directories.Temporary);
            IfcFileImport ifcFile = new IfcFileImport(new ImportSettings());
            string expandDir = null;
            Assert.True(IfcFileImport.Open(file, ref ifcFile, ref expandDir));
            IfcEntities entities = null;
            IfcRelVoids voids = null;
            try
            {
                IfcFileImport.SetImportSettings(ifcFile, new FloorHeightSetting(), new StringCollection(), ref entities, ref voids);
                ifcFile.SetEntityPropertySet();
                ImportSettings settings = ifcFile.IfcImportSettings;
                IfcEntity ifcWall = Assert.Single(entities, e => e.EntityClass == "IfcWall");

                Assert.Equal("壁", ifcWall.EntityName);
                Assert.Equal(22, ifcWall.GUID.Length);
                Assert.Equal("1F", settings.FloorNames[ifcWall.P21ID]);
                Assert.NotEmpty(ifcWall.GetRepresentations());
                IfcPropertySet pset = settings.EntityProperties[ifcWall.P21ID]["Pset_WallCommon"];
                Assert.Equal(new[] { "W-200" }, pset["Reference"].ToArray());
                Assert.Equal(new[] { "Concrete", "Plaster" }, pset["Finish"].ToArray());
            }
            finally
            {
                ifcFile.Close();
            }
        }
    }
}
