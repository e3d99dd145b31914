using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.IFCdirect.Tests
{
    public class ImportSettingsTests
    {
        /// <summary>
        /// The stored settings sit under "Cmd.IFCdirect." and an external reference's without a
        /// prefix; the site moves are stored negated; what a key does not say keeps its default.
        /// </summary>
        [Fact]
        public void StoredAndExternalKeysAreReadUnderTheirPrefixes()
        {
            SettingsProvider stored = new SettingsProvider();
            stored.set_Boolean("Cmd.IFCdirect.SiteMoveXY", false);
            stored.set_Boolean("Cmd.IFCdirect.LoadLayer", false);
            stored.set_Boolean("LoadLayer", true);
            ImportSettings settings = new ImportSettings();
            Import.LoadImportSettings(false, stored, ref settings);
            Assert.True(settings.FlagSiteMoveXY);
            Assert.False(settings.FlagSiteMoveZAngle);
            Assert.False(settings.FlagLoadLayer);
            Assert.True(settings.FlagCreateLayout);
            Assert.Equal(ImportSettings.PriortyName.LoadFile, settings.FlagLoadPriortyFloorName);

            settings = new ImportSettings();
            Import.LoadImportSettings(true, stored, ref settings);
            Assert.False(settings.FlagSiteMoveXY);
            Assert.True(settings.FlagLoadLayer);
        }

        /// <summary>
        /// An external reference is read with its own keys, its base point and tree checks
        /// ("name|True|name|False"), and never makes layouts, grid lines or a DWG overlay; what
        /// the settings dialog gives as external settings reads back the same.
        /// </summary>
        [Fact]
        public void ExternalReferenceSettingsReadBackAsTheDialogWritesThem()
        {
            SettingsProvider external = new SettingsProvider();
            external.set_Boolean("LoadLayer", false);
            external.set_Double("BasePointX", 1200.0);
            external.set_String("TreeViewLayer", "Piping|True|Walls|False");
            ImportSettings settings = new ImportSettings();
            settings.FlagCreateLayout = true;
            settings.FlagLoadDWG = true;
            Import.LoadImportSettingsExternal(external, ref settings);
            Assert.False(settings.FlagLoadLayer);
            Assert.Equal(1200.0, settings.BasePoint.X);
            Assert.True(settings.TreeViewLayerCheckDic["Piping"]);
            Assert.False(settings.TreeViewLayerCheckDic["Walls"]);
            Assert.False(settings.FlagCreateLayout);
            Assert.False(settings.FlagLoadDWG);
            Assert.True(settings.FlugCreatePlaneTopOnly);

            settings.FlagSiteMoveXY = true;
            settings.SortEntity["20"] = new SortItem { EntityP21ID = "20", LayerName = "Walls", FloorName = "2F" };
            settings.SortFloor["2F"] = new SortItems();
            ImportSettingsDialog dialog = new ImportSettingsDialog(null);
            dialog.LoadSettings(settings, false);
            dialog.SaveSettings();
            Assert.False(settings.SortEntity["20"].IsSelect);

            ImportSettings again = new ImportSettings();
            Import.LoadImportSettingsExternal(dialog.GetExternalSettings(), ref again);
            Assert.True(again.FlagSiteMoveXY);
            Assert.False(again.FlagLoadLayer);
            Assert.Equal(1200.0, again.BasePoint.X);
            Assert.False(again.TreeViewLayerCheckDic["Walls"]);
            Assert.True(again.TreeViewFloorCheckDic["2F"]);
        }
    }
}
