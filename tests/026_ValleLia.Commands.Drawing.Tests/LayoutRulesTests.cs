/*
 * Runs drawing commands against a database with an open backup. It checks the layout tab show and
 * hide commands and their status checks, and it checks whether dividing is offered for a viewport
 * with or without a clip.
 */
using ValleLia.Databases;
using ValleLia.Tools;
using Xunit;
using Layout = ValleLia.Entities.Drawing.Layout;
using Viewport = ValleLia.Entities.Drawing.Viewport;

namespace ValleLia.Commands.Drawing.Tests
{
    /// <summary>
    /// Layout tab and viewport rules of the drawing commands: a tab hidden by LayoutTabHide is
    /// offered to LayoutTabShow, which shows it again; a viewport is offered for dividing only
    /// while it clips.
    /// </summary>
    public class LayoutRulesTests
    {
        /// <summary>
        /// The backup is left open so the test can go on creating entities.
        /// </summary>
        private static Database NewDatabase()
        {
            IdleMainForm.Install();
            Database database = new Database((ValleLia.Databases.Document)null);
            database.BeginBackup("Test");
            return database;
        }

        /// <summary>Runs a command as the menu starts it, with a selection to clear.</summary>
        private static void Run(Database database, string id, params string[] args)
        {
            string[] cmd = id.Split('.');
            // The command object is built from the dotted name's parts. Initialize must succeed
            // before Start and End are called.
            Command command = Command.CreateInstance(cmd);
            Assert.True(command.Initialize(cmd, args, null, database, new SelectEntity()));
            command.Start();
            command.End();
        }

        /// <summary>
        /// Asks the status check as the menu would. Exists must be true, and the result is whether
        /// the command is enabled.
        /// </summary>
        private static bool ShowTabEnabled(Database database, params string[] args)
        {
            CommandStatus status = new CommandStatus();
            LayoutTabShow.OnCommandStatus(database, "Cmd.Drawing.LayoutTabShow".Split('.'), args, status);
            Assert.True(status.Exists);
            return status.Enabled;
        }

        [Fact]
        public void HiddenTabIsOfferedAndShownAgain()
        {
            Database database = NewDatabase();
            Layout first = (Layout)database.CreateEntity(typeof(Layout));
            Layout second = (Layout)database.CreateEntity(typeof(Layout));
            database.EndBackup(false, true, false);
            string id = second.ID.ToString();
            // No tab is hidden, so Show is disabled when no layout is named.
            Assert.False(ShowTabEnabled(database, ""));

            // The layout ID goes in the second argument, after an empty first one.
            Run(database, "Cmd.Drawing.LayoutTabHide", "", id);
            Assert.True(second.TabHide);
            // Show is enabled for the hidden layout and disabled for one that is shown. With no
            // layout named, it is enabled as long as any tab is hidden.
            Assert.True(ShowTabEnabled(database, "", id));
            Assert.False(ShowTabEnabled(database, "", first.ID.ToString()));
            Assert.True(ShowTabEnabled(database, ""));

            Run(database, "Cmd.Drawing.LayoutTabShow", "", id);
            Assert.False(second.TabHide);
            // With the tab shown again, nothing is left to show, whether the layout is named or
            // not.
            Assert.False(ShowTabEnabled(database, "", id));
            Assert.False(ShowTabEnabled(database, ""));
        }

        [Fact]
        public void DividingIsOfferedOnlyForAClippingViewport()
        {
            Database database = NewDatabase();
            Viewport viewport = (Viewport)database.CreateEntity(typeof(Viewport));
            string[] args = { "", viewport.ID.ToString() };

            CommandStatus status = new CommandStatus();
            ViewportClipDivide.OnCommandStatus(database, args, status);
            // A new viewport has no Clip, so dividing is not offered.
            Assert.False(status.Enabled);

            // Giving the viewport a ViewportClip is enough for dividing to be offered.
            viewport.Clip = new ValleLia.Drawing.ViewportClip();
            status = new CommandStatus();
            ViewportClipDivide.OnCommandStatus(database, args, status);
            Assert.True(status.Enabled);
        }
    }
}
