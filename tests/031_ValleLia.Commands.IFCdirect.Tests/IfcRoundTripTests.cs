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

    /// <summary>The IFC export, writing to a file it is given with the architecture switch on.</summary>
    public class WallExport : Export
    {
        public bool Save(string file)
        {
            exportSettings.EnableArchitecture = true;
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

        /// <summary>
        /// A wall of a drawing written to an IFC file comes back from it as an IfcWall under the
        /// wall's name, in its storey, with a body, and with the property sets the export gave it.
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

            string file = Path.Combine(Path.GetTempPath(), "ifc031", "wall.ifc");
            WallExport export = new WallExport();
            Assert.True(export.Initialize(new[] { "Cmd", "IFCdirect", "Export" }, new[] { "", file }, null, db, null));
            Assert.True(export.Save(file));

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
                IfcEntity ifcWall = Assert.Single(entities);
                Assert.Equal("IfcWall", ifcWall.EntityClass);
                Assert.Equal("壁", ifcWall.EntityName);
                Assert.Equal(22, ifcWall.GUID.Length);
                Assert.Equal("1F", settings.FloorNames[ifcWall.P21ID]);
                Assert.NotEmpty(ifcWall.GetRepresentations());
                Assert.Contains(settings.EntityProperties[ifcWall.P21ID].Keys, name => name.EndsWith("PartsData"));
            }
            finally
            {
                ifcFile.Close();
            }
        }
    }
}
