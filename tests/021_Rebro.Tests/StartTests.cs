using System.Collections.Generic;
using System.IO;
using ValleLia.Commands;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The hub's state as Program.Main loads it before the window: the command lists of both modes
        /// from Files\CommandInfos.xml, the entity list and the value lists the panels fill from.
        /// </summary>
        [Fact]
        public void TheStartLoadsTheCommandListsAndTheValueLists()
        {
            Program.Initialize();

            foreach (CommandInfos infos in new[] { Application.NormalCommandInfos, Application.ElectricCommandInfos })
            {
                CommandInfo line = infos["Cmd.General.LineCreate"];
                Assert.NotNull(line);
                Assert.Equal("General", line.Category);
                Assert.NotNull(infos["Main.NewDocument"]);
            }
            Assert.NotNull(Application.ValueLists["EntityTreeProperty"]);
            Assert.Equal("ダクト部材", Application.ValueLists["PartsSubSetTreeCategory"].get_NameOfValue("DuctMaterial"));
        }

        /// <summary>
        /// The shipped entity list, as the start loads it, gives each type its kind through its category
        /// key (FacilityEntity.IsDuct / IsPipe read it): a duct is a duct, a pipe a pipe.
        /// </summary>
        [Fact]
        public void TheStartsEntityListGivesADuctAndAPipeTheirKinds()
        {
            Program.Initialize();

            Assert.Equal(EntityInfo.CategoryTypes.Duct, Application.EntityInfos["Facility.Duct.Duct"].CategoryType);
            Assert.Equal(EntityInfo.CategoryTypes.Pipe, Application.EntityInfos["Facility.Pipe.Pipe"].CategoryType);
        }

        /// <summary>
        /// Every listed command of a command part that lies beside the program is made by
        /// Command.CreateInstance from its id, as MainForm.OnCommand hands the id on.
        /// </summary>
        [Fact]
        public void EveryListedCommandOfAPartBesideTheProgramIsCreated()
        {
            Program.Initialize();
            string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            var failed = new List<string>();
            var parts = new HashSet<string>();
            foreach (string id in Application.NormalCommandInfos.Keys)
            {
                string[] cmd = id.Split('.');
                if (cmd[0] != "Cmd" || !File.Exists(Path.Combine(folder, "ValleLia.Commands." + cmd[1] + ".dll")))
                    continue;
                Command command = null;
                string message = TheProgram.CloseMessageBoxes(() => command = Command.CreateInstance(cmd));
                if (command == null || command.GetType().FullName != "ValleLia.Commands." + cmd[1] + "." + cmd[2])
                    failed.Add(id + " " + message);
                parts.Add(cmd[1]);
            }
            Assert.True(failed.Count == 0, string.Join("\n", failed));
            // The parts the tests reference lie beside them: each has its commands listed.
            Assert.Superset(new HashSet<string> { "Architecture", "Common", "DWGdirect", "Electric", "Fabricate", "General", "IFCdirect", "JWWdirect", "Parts", "RebroLink" }, parts);
        }

        /// <summary>
        /// An id that names no class is refused with the code's own message, and no command is made.
        /// </summary>
        [Fact]
        public void ACommandIdNamingNoClassFailsWithTheCodesMessage()
        {
            Command command = null;
            string message = TheProgram.CloseMessageBoxes(() => command = Command.CreateInstance("Cmd.General.NoSuchCommand".Split('.')));

            Assert.Null(command);
            Assert.StartsWith("コマンド（ValleLia.Commands.General.NoSuchCommand）の作成ができませんでした。", message);
        }
    }
}
