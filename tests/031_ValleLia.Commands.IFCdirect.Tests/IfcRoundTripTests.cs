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
