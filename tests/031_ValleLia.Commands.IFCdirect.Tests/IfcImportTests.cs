using System.Collections.Generic;
using System.IO;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.IFCdirect.Tests
{
    public class IfcImportTests
    {
        private static string DataFile(string name)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(IfcImportTests).Assembly.Location), name);
        }

        private static IfcFileImport Open(string file, ref IfcEntities entities, FloorHeightSetting plan)
        {
            // Open copies the file into the program's temporary folder, which the program's start makes.
            Directory.CreateDirectory(ValleLia.Application.Directories.Temporary);
            IfcFileImport ifcFile = new IfcFileImport(new ImportSettings());
            string expandDir = null;
            Assert.True(IfcFileImport.Open(file, ref ifcFile, ref expandDir));
            IfcRelVoids voids = null;
            IfcFileImport.SetImportSettings(ifcFile, plan, new StringCollection(), ref entities, ref voids);
            ifcFile.SetEntityPropertySet();
            return ifcFile;
        }

        /// <summary>
        /// A file with a pipe, a duct and a wall on a storey: each element comes in under the name
        /// of the entity table, in millimetres, on its storey (added to the drawing's floors at its
        /// elevation), on the layer its representation is assigned to (else none), with the
        /// property sets that define it (single values, and lists one value a member).
        /// </summary>
        [Fact]
        public void ElementsOfAFileComeInWithStoreysLayersAndPropertySets()
        {
            FloorHeightSetting plan = new FloorHeightSetting();
            plan.AddFloor("1F", 0.0, true);
            IfcEntities entities = null;
            IfcFileImport ifcFile = Open(DataFile("plant.ifc"), ref entities, plan);
            ImportSettings settings = ifcFile.IfcImportSettings;
            try
            {
                Assert.Equal(new[] { "IfcPipeSegment", "IfcDuctSegment", "IfcWall" }, entities.Select(e => e.EntityClass).ToArray());
                Assert.Equal(new[] { "配管直部", "ダクト直部", "壁" }, entities.Select(e => e.EntityName).ToArray());
                IfcEntity pipe = entities[0], duct = entities[1], wall = entities[2];
                Assert.Equal("0uA5Yk3gr1tfhyqfNVHLhD", wall.GUID);

                Assert.Equal(1000.0, settings.UnitConvertLength);
                Assert.Equal("2F", settings.FloorNames[duct.P21ID]);
                double level = 0;
                Assert.True(settings.FloorHeightNew.GetFloorLevel("2F", ref level) >= 0);
                Assert.Equal(3500.0, level, 6);
                Assert.True(settings.FloorHeightNew.Contains("1F"));

                Assert.Equal("Piping", settings.SortEntity[pipe.P21ID].LayerName);
                Assert.Equal("レイヤー未設定", settings.SortEntity[wall.P21ID].LayerName);
                Assert.True(settings.SortEntity[wall.P21ID].IsSelect);

                IfcPropertySets pipeSets = settings.EntityProperties[pipe.P21ID];
                Assert.Equal("25A", pipeSets["Pset_PipeSegmentCommon"].GetString("Size", null));
                IfcPropertySetValue system = settings.EntityProperties[wall.P21ID]["Plant_System"]["System"];
                Assert.Equal(new[] { "Cold water", "Supply" }, system.ToArray());
                Assert.False(settings.EntityProperties.ContainsKey(duct.P21ID) && settings.EntityProperties[duct.P21ID].ContainsKey("Pset_PipeSegmentCommon"));
            }
            finally
            {
                ifcFile.Close();
            }
        }

        /// <summary>
        /// When the drawing's floor names come first, a storey of the file at the level of a
        /// drawing floor of another name is read as that floor, and no floor of its own is added.
        /// </summary>
        [Fact]
        public void AStoreyAtADrawingFloorsLevelTakesItsNameWhenTheDrawingComesFirst()
        {
            FloorHeightSetting plan = new FloorHeightSetting();
            plan.AddFloor("FL2", 3500.0, true);
            IfcFileImport ifcFile = new IfcFileImport(new ImportSettings());
            ifcFile.IfcImportSettings.FlagLoadPriortyFloorName = ImportSettings.PriortyName.Drawing;
            string expandDir = null;
            Assert.True(IfcFileImport.Open(DataFile("plant.ifc"), ref ifcFile, ref expandDir));
            IfcEntities entities = null;
            IfcRelVoids voids = null;
            try
            {
                IfcFileImport.SetImportSettings(ifcFile, plan, new StringCollection(), ref entities, ref voids);
                ImportSettings settings = ifcFile.IfcImportSettings;
                Assert.Equal("FL2", settings.ReplacedFloorNameForLoadIFCData["2F"]);
                Assert.False(settings.FloorHeightNew.Contains("2F"));
            }
            finally
            {
                ifcFile.Close();
            }
        }
    }
}
