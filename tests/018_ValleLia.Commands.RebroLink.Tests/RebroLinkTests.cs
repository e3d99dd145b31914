using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Elements;
using Xunit;

namespace ValleLia.Commands.RebroLink.Tests
{
    public class RebroLinkTests
    {
        /// <summary>
        /// The program reaches this part only by name: "Cmd.RebroLink.X" loads the assembly
        /// ValleLia.Commands.RebroLink and creates its command X.
        /// </summary>
        [Fact]
        public void RebroLinkCommandsAreCreatedFromTheirIds()
        {
            Assert.IsType<RevitExport>(Command.CreateInstance("Cmd.RebroLink.RevitExport".Split('.')));
            Assert.IsType<RevitImport>(Command.CreateInstance("Cmd.RebroLink.RevitImport".Split('.')));
            Assert.IsType<BimRvExport>(Command.CreateInstance("Cmd.RebroLink.BimRvExport".Split('.')));
            Assert.IsType<XMpLantImport>(Command.CreateInstance("Cmd.RebroLink.XMpLantImport".Split('.')));
        }

        private static RevitContents PipingSystem(int systemID, string typeName)
        {
            RevitContents contents = new RevitContents();
            contents.Categories[-2008043] = new RevitCategory { ID = -2008043, BuiltInCategory = "OST_PipingSystem", Name = "Piping Systems" };
            contents.MEPSystemTypes[7] = new RevitMEPSystemType { ID = 7, CategoryID = -2008043, Name = typeName };
            contents.MEPSystems[systemID] = new RevitMEPSystem { ID = systemID, SystemTypeID = 7, Name = typeName + " 1" };
            return contents;
        }

        /// <summary>
        /// A host system gets the purpose of the rule stored for its category and system type while
        /// that purpose stands in the drawing; a rule whose purpose is gone, or no rule, gives the
        /// category's undefined piping system.
        /// </summary>
        [Fact]
        public void SystemMappingPicksTheStoredRuleWhileItsPurposeStands()
        {
            Database database = new Database((ValleLia.Databases.Document)null);
            database.BeginBackup("Test");
            Purpose chilledWater = (Purpose)database.CreateEntity(typeof(Purpose));
            chilledWater.Name = "冷水";
            RevitMEPMappings mappings = new RevitMEPMappings(database, null);
            mappings.SystemMappings["OST_PipingSystem|CHW"] = new RevitMEPSystemMapping { BuiltInCategory = "OST_PipingSystem", SystemName = "CHW", PurposeID = chilledWater.ID };
            mappings.SystemMappings["OST_PipingSystem|HW"] = new RevitMEPSystemMapping { BuiltInCategory = "OST_PipingSystem", SystemName = "HW", PurposeID = chilledWater.ID + 1000 };

            RevitMEPSystemMapping mapping = null;
            Assert.True(mappings.TryGetSystemMappingInfo(PipingSystem(3, "CHW"), 3, ref mapping));
            Assert.Equal(chilledWater.ID, mapping.PurposeID);
            Assert.Equal("CHW", mapping.SystemName);

            Assert.True(mappings.TryGetSystemMappingInfo(PipingSystem(3, "HW"), 3, ref mapping));
            Assert.IsType<RevitMEPPipingSystemMapping>(mapping);
            Assert.Equal("UndefinedPipingSystem", mapping.SystemName);

            Assert.True(mappings.TryGetSystemMappingInfo(PipingSystem(3, "Drain"), 3, ref mapping));
            Assert.Equal("UndefinedPipingSystem", mapping.SystemName);

            Assert.False(mappings.TryGetSystemMappingInfo(PipingSystem(3, "CHW"), 4, ref mapping));
            Assert.Null(mapping);
        }

        private static RevitMEPFamilyMapping Family(Database database, string partsID, Dictionary<string, string> propertyKeys)
        {
            RevitMEPFamilyMapping mapping = new RevitMEPFamilyMapping(database, null);
            mapping.BuiltInCategory = "OST_PipeAccessory";
            mapping.FamilyName = "Gate valve";
            mapping.PartsID = partsID;
            if (propertyKeys != null)
                mapping.PropertyKeys = propertyKeys;
            return mapping;
        }

        /// <summary>
        /// A placed family takes the rules of its family and type before those of its family
        /// alone; among the rules the first whose property values all match the instance's (part
        /// values overridden by instance values) wins, else the last rule without properties;
        /// mirrored instances have rules of their own.
        /// </summary>
        [Fact]
        public void FamilyMappingPicksTypeRulesThenMatchingProperties()
        {
            Database database = new Database((ValleLia.Databases.Document)null);
            RevitMEPMappings mappings = new RevitMEPMappings(database, null);
            mappings.FamilyMappings["OST_PipeAccessory|Gate valve|"] = new List<RevitMEPFamilyMapping>
            {
                Family(database, "ANY", null),
                Family(database, "FLANGED", new Dictionary<string, string> { { "Joint", "Flange" } }),
            };
            mappings.FamilyMappings["OST_PipeAccessory|Gate valve||50A"] = new List<RevitMEPFamilyMapping> { Family(database, "50A", null) };

            RevitContents contents = new RevitContents();
            contents.Categories[-2008055] = new RevitCategory { ID = -2008055, BuiltInCategory = "OST_PipeAccessory" };
            RevitMEPFamily family = new RevitMEPFamily { ID = 1, CategoryID = -2008055, Name = "Gate valve" };
            family.TypeNames[1] = "50A";
            family.TypeNames[2] = "80A";
            contents.MEPFamilies[1] = family;
            RevitParts parts = new RevitParts();
            parts.Parameters.Add(new RevitParameter { Name = "Joint", Value = "Screw" });
            int partsID = contents.PartsCollection.AddToDictionary(parts, true);

            RevitMEPPartsInstance valve = new RevitMEPPartsInstance { CategoryID = -2008055, MEPFamilyID = 1, MEPTypeID = 1, PartsID = partsID };
            RevitMEPFamilyMapping mapping = null;
            Assert.True(mappings.TryGetFamilyMappingInfo(contents, valve, ref mapping));
            Assert.Equal("50A", mapping.PartsID);

            valve.MEPTypeID = 2;
            Assert.True(mappings.TryGetFamilyMappingInfo(contents, valve, ref mapping));
            Assert.Equal("ANY", mapping.PartsID);

            valve.Parameters.Add(new RevitParameter { Name = "Joint", Value = "Flange" });
            Assert.True(mappings.TryGetFamilyMappingInfo(contents, valve, ref mapping));
            Assert.Equal("FLANGED", mapping.PartsID);

            valve.Mirrored = true;
            Assert.False(mappings.TryGetFamilyMappingInfo(contents, valve, ref mapping));
        }

        /// <summary>
        /// An imported electrical element goes on a layer of the facility category, where the
        /// electrical layers live and purposes can be set.
        /// </summary>
        [Fact]
        public void ElectricalElementsGoOnFacilityLayers()
        {
            Database database = new Database((ValleLia.Databases.Document)null);
            database.BeginBackup("Test");
            RevitImport import = new RevitImport();
            typeof(Command).GetField("database", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(import, database);
            typeof(RevitImport).GetField("ceqLayerGrpName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(import, "Plan");
            typeof(RevitImport).GetField("purposeEntities", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(import, new DbEntities());

            uint layerID = (uint)typeof(RevitImport).GetMethod("GetElectricalLayerNameAndPenColor", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(import, new object[] { null, "Lighting Fixtures", null, new RevitMEPPartsInstance(), (short)7, (short)1, (short)1 });

            Assert.Equal(ValleLia.Drawing.Layer.LayerCategory.Facility, database.Layers.FindLayer(layerID).Category);
        }

        /// <summary>
        /// A rectangular duct end that falls to the undefined duct parts set keeps both its width
        /// and its height in the size it is given, not a square of its width, and goes on a
        /// facility layer, as the layer's purpose asks.
        /// </summary>
        [Fact]
        public void UndefinedDuctSizeKeepsTheHeightOfARectangularEnd()
        {
            // The part set group names the mapping lists part sets under, as the program loads them.
            string valueLists = Path.Combine(Path.GetTempPath(), "RebroLinkTests.ValueLists.xml");
            File.WriteAllText(valueLists, "<ValueLists><ValueList ID=\"PartsSubSetOrder.GroupName\"><Item Name=\"ダクト\"/></ValueList></ValueLists>");
            Application.ValueLists.Load(valueLists);
            File.Delete(valueLists);
            Database database = new Database((ValleLia.Databases.Document)null);
            database.BeginBackup("Test");
            PartsFolder folder = new PartsFolder { FolderID = "F" };
            folder.DefaultFolderKey.AddRange(new[] { "", "ダクト", "矩形" });
            folder.PropertyDatasReferrer.SetValue("サイズ種類", Size.sizeRectDuctCategory);
            PartsSheet sheet = new PartsSheet { SheetID = "S" };
            sheet.Add(folder);
            database.CachePartsSheets.Add(sheet);
            PartsSubSet subSet = (PartsSubSet)database.CreateEntity(typeof(PartsSubSet));
            subSet.Name = "ダクト";
            subSet.Pipes.Add(new PartsSubSetPipe(subSet) { AssemblyPath = "GUID\\S\\F" });
            Purpose undefinedDuct = (Purpose)database.CreateEntity(typeof(Purpose));
            undefinedDuct.Name = "未設定";
            undefinedDuct.PurposeType = "未設定のダクト";
            undefinedDuct.SubSetID = subSet.ID;

            RevitImport import = new RevitImport();
            typeof(Command).GetField("database", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(import, database);
            typeof(RevitImport).GetField("mepMappings", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(import, new RevitMEPMappings(database, null));
            ChainedItem end = new ChainedItem { Size = new Size { Category = Size.sizeRectDuctCategory } };
            end.Size.Set(400, 300);

            object[] args = { end, 0u, 0u };
            Size size = (Size)typeof(RevitImport).GetMethod("GetPartsSubSetSize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(import, args);

            Assert.Equal(400.0, size.W);
            Assert.Equal(300.0, size.H);
            Assert.Equal(ValleLia.Drawing.Layer.LayerCategory.Facility, database.Layers.FindLayer((uint)args[1]).Category);
        }
    }
}
