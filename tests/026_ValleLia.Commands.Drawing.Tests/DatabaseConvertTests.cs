using System.Drawing;
using ValleLia.Databases;
using Xunit;

namespace ValleLia.Commands.Drawing.Tests
{
    /// <summary>
    /// The conversion the program runs on every drawing it opens (Cmd.Drawing.DatabaseConvert):
    /// a drawing saved by this version is left as it is (the steps of older versions, which need
    /// the program's new-drawing data, do not run on it).
    /// </summary>
    public class DatabaseConvertTests
    {
        private static Database SavedDrawing(string version)
        {
            IdleMainForm.Install();
            Database database = new Database((ValleLia.Databases.Document)null);
            database.BeginBackup("Test");
            var layout = (ValleLia.Entities.Drawing.Layout)database.CreateEntity(typeof(ValleLia.Entities.Drawing.Layout));
            layout.Name = "L1";
            layout.PaperSize = new SizeF(420, 297);
            var viewport = (ValleLia.Entities.Drawing.Viewport)database.CreateEntity(typeof(ValleLia.Entities.Drawing.Viewport));
            viewport.LayoutID = layout.ID;
            viewport.Range = new RectangleF(0, 0, 420, 297);
            database.Settings.set_String("Application.Version", version);
            database.EndBackup(false, true, false);
            database.ResetDirty();
            return database;
        }

        [Fact]
        public void ADrawingOfThisVersionIsOpenedUnconverted()
        {
            string[] cmd = "Cmd.Drawing.DatabaseConvert".Split('.');

            // Opened by the user: the command ends without touching a drawing of this version.
            Database current = SavedDrawing(Application.Info.VersionText);
            int count = current.FindEntities().Count;
            Command command = Command.CreateInstance(cmd);
            Assert.True(command.Initialize(cmd, new string[] { "Cmd.Drawing.DatabaseConvert" }, null, current, new SelectEntity()));
            command.Start();
            command.End();
            Assert.False(current.Dirty);
            Assert.Equal(count, current.FindEntities().Count);
        }
    }
}
