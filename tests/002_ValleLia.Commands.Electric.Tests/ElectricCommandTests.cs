using System.IO;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.Electric.Tests
{
    public class ElectricCommandTests
    {
        /// <summary>
        /// The program reaches this part only by name: a command id "Cmd.Electric.X" loads the
        /// assembly ValleLia.Commands.Electric and creates its class X.
        /// </summary>
        [Fact]
        public void ElectricCommandsAreCreatedFromTheirIds()
        {
            Assert.IsType<BoardManagement>(Command.CreateInstance("Cmd.Electric.BoardManagement".Split('.')));
            Assert.IsType<CircuitNumber>(Command.CreateInstance("Cmd.Electric.CircuitNumber".Split('.')));
            Assert.IsType<PartsConnect>(Command.CreateInstance("Cmd.Electric.PartsConnect".Split('.')));
            Assert.IsType<ConstructDivisionSetting>(Command.CreateInstance("Cmd.Electric.ConstructDivisionSetting".Split('.')));
        }

        /// <summary>
        /// In the board management dialog Ctrl+Z steps back through the kept states of the board
        /// management info, Ctrl+Y forward again, and a new edit drops the states undone before it.
        /// </summary>
        [Fact]
        public void BoardEditsAreUndoneAndRedoneByTheDialogKeys()
        {
            LoadValueLists();
            Database database = new Database((ValleLia.Databases.Document)null);
            database.BeginBackup("Test");
            string[] id = "Cmd.Electric.BoardManagement".Split('.');
            BoardManagement command = (BoardManagement)Command.CreateInstance(id);
            Assert.True(command.Initialize(id, new string[0], null, database, null));

            ElectricBoardManagementInfo info = new ElectricBoardManagementInfo();
            info.SetReferenceBoardTypeSetting(new ElectricBoardTypeSetting());
            BoardManagementPanel panel = new BoardManagementPanel(command, false, info, new ElectricMainLineManagementInfo(), new ElectricCircuitTypeSetting());

            info.AddBoardItem("L-1");
            panel.BackupBoardManagementInfo();
            info.AddBoardItem("L-2");
            panel.BackupBoardManagementInfo();

            panel.CallKeyDown(new KeyEventArgs(Keys.Control | Keys.Z));
            Assert.True(info.ContainsBoardItem("L-1"));
            Assert.False(info.ContainsBoardItem("L-2"));
            panel.CallKeyDown(new KeyEventArgs(Keys.Control | Keys.Y));
            Assert.True(info.ContainsBoardItem("L-2"));

            // Back to the start; undo stops there.
            panel.CallKeyDown(new KeyEventArgs(Keys.Control | Keys.Z));
            panel.CallKeyDown(new KeyEventArgs(Keys.Control | Keys.Z));
            panel.CallKeyDown(new KeyEventArgs(Keys.Control | Keys.Z));
            Assert.False(info.ContainsBoardItem("L-1"));

            info.AddBoardItem("L-3");
            panel.BackupBoardManagementInfo();
            panel.CallKeyDown(new KeyEventArgs(Keys.Control | Keys.Y));
            Assert.True(info.ContainsBoardItem("L-3"));
            Assert.False(info.ContainsBoardItem("L-1"));
        }

        /// <summary>
        /// The construction divisions page of the local settings copies the divisions in and out; on
        /// the way out a division drawn with a custom pattern that the current set no longer holds
        /// falls back to the default pattern 1, and the others keep theirs.
        /// </summary>
        [Fact]
        public void ExportedDivisionsPointOnlyAtCustomPatternsThatExist()
        {
            ValleLia.Tools.ConstructDivisionSetting setting = new ValleLia.Tools.ConstructDivisionSetting();
            uint plain = setting.AddInfo("Conduit", 2, 2400, false, 0, ConstructDivisionInfo.HeightType.Room, 0);
            uint custom = setting.AddInfo("Cable rack", 150, 2700, false, 0, ConstructDivisionInfo.HeightType.Room, 0);

            ConstructDivisionSettingPanel panel = new ConstructDivisionSettingPanel();
            panel.CustomPatterns = new CustomPatterns();
            panel.ImportSettings(new Application.LocalSettingsData { ConstructDivisionSetting = setting });
            Application.LocalSettingsData exported = new Application.LocalSettingsData { ConstructDivisionSetting = new ValleLia.Tools.ConstructDivisionSetting() };
            ValleLia.Forms.LocalSettingsStatus status = new ValleLia.Forms.LocalSettingsStatus();
            panel.ExportSettings(exported, status);

            Assert.True(status.ExportConstructDivisionSetting);
            Assert.Equal("Cable rack", exported.ConstructDivisionSetting.Infos[custom].Name);
            Assert.Equal((short)1, exported.ConstructDivisionSetting.Infos[custom].PatternID);
            Assert.Equal((short)2, exported.ConstructDivisionSetting.Infos[plain].PatternID);
            // The imported setting itself is left as it was.
            Assert.Equal((short)150, setting.Infos[custom].PatternID);
        }

        // The value lists the board tables read, as the program loads them at its start.
        internal static void LoadValueLists()
        {
            string file = Path.Combine(Path.GetTempPath(), "ValleLia.Commands.Electric.Tests.ValueLists.xml");
            File.WriteAllText(file,
                "<ValueLists>" +
                "<ValueList ID=\"CircuitNumberSubScript\"><Item Name=\"a\"/><Item Name=\"b\"/></ValueList>" +
                "<ValueList ID=\"ElPhaseType\"><Item Name=\"1φ2W\"/><Item Name=\"3φ3W\"/></ValueList>" +
                "<ValueList ID=\"ElVoltageType\"><Item Name=\"100\"/><Item Name=\"200\"/></ValueList>" +
                "<ValueList ID=\"ElConstructionSectionType\"><Item Name=\"A\"/></ValueList>" +
                "<ValueList ID=\"ElStartMethodType\"><Item Name=\"Direct\"/></ValueList>" +
                "<ValueList ID=\"ExtendedDecoration\"><Item Name=\"None\"/></ValueList>" +
                "</ValueLists>");
            Application.ValueLists.Load(file);
        }
    }
}
