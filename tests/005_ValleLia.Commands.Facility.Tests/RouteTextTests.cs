using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.Facility.Tests
{
    /// <summary>
    /// The tentative mark of route information texts, run as the menu runs Cmd.Facility.ChangeTentative
    /// on the selected texts: the command is made from its id, started on the drawing and the
    /// selection, and Enter applies it.
    /// </summary>
    public class RouteTextTests
    {
        private static Database NewDatabase()
        {
            Database database = new Database((ValleLia.Databases.Document)null);
            database.BeginBackup("Test");
            return database;
        }

        private static bool Enabled(Database database, string id, params DbEntity[] selected)
        {
            SelectEntity selection = Picker.Select(database, IdleDocument.Create(), selected);
            CommandStatus status = new CommandStatus();
            Assert.True(Command.OnCommandStatus(id.Split('.'), new string[0], database, selection, status));
            selection.Clear();
            return status.Enabled;
        }

        private static void Run(Database database, string id, params DbEntity[] selected)
        {
            ValleLia.Databases.Document document = IdleDocument.Create();
            SelectEntity selection = Picker.Select(database, document, selected);
            string[] cmd = id.Split('.');
            Command command = Command.CreateInstance(cmd);
            Assert.True(command.Initialize(cmd, new string[0], document, database, selection));
            command.Start();
            command.Enter();
            command.End();
        }

        [Fact]
        public void TextsAreMarkedTentativeOrFinalOrEachTurnedOver()
        {
            Database database = NewDatabase();
            var first = (RouteInfomationText)database.CreateEntity(typeof(RouteInfomationText));
            var second = (RouteInfomationText)database.CreateEntity(typeof(RouteInfomationText));
            database.EndBackup(false, true, false);

            // Marking final is offered only while a selected text is tentative, and the reverse.
            Assert.False(Enabled(database, "Cmd.Facility.ChangeTentative.NotTentative", first, second));
            Assert.True(Enabled(database, "Cmd.Facility.ChangeTentative.Tentative", first, second));

            Run(database, "Cmd.Facility.ChangeTentative.Tentative", first);
            Assert.True(first.Tentative);
            Assert.False(second.Tentative);
            Assert.True(Enabled(database, "Cmd.Facility.ChangeTentative.NotTentative", second, first));

            // Without a mode each selected text turns over.
            Run(database, "Cmd.Facility.ChangeTentative", first, second);
            Assert.False(first.Tentative);
            Assert.True(second.Tentative);

            Run(database, "Cmd.Facility.ChangeTentative.NotTentative", first, second);
            Assert.False(first.Tentative);
            Assert.False(second.Tentative);
        }
    }
}
