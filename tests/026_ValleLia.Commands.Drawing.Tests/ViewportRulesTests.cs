using System.Drawing;
using ValleLia.Databases;
using Xunit;

namespace ValleLia.Commands.Drawing.Tests
{
    public class ViewportRulesTests
    {
        private static Command Run(Database db, string[] args)
        {
            string[] cmd = "Cmd.Drawing.ViewportScale".Split('.');
            Command command = Command.CreateInstance(cmd);
            return command.Initialize(cmd, args, null, db, new SelectEntity()) ? command : null;
        }

        /// <summary>
        /// The viewport scale command takes the scale's denominator after the viewport: 1/50 is set
        /// as 0.02; a denominator of 0 or a viewport ID of 0 leave it as it was.
        /// </summary>
        [Fact]
        public void ScaleIsSetFromItsDenominatorAndRefusedForZero()
        {
            IdleMainForm.Install();
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            var layout = (ValleLia.Entities.Drawing.Layout)db.CreateEntity(typeof(ValleLia.Entities.Drawing.Layout));
            layout.PaperSize = new SizeF(420, 297);
            var viewport = (ValleLia.Entities.Drawing.Viewport)db.CreateEntity(typeof(ValleLia.Entities.Drawing.Viewport));
            viewport.LayoutID = layout.ID;
            viewport.Name = "V1";
            viewport.Range = new RectangleF(0, 0, 420, 297);
            viewport.Scale = 1;
            string id = viewport.ID.ToString();

            // As the program runs it: the command made from its id, set up with the drawing and a
            // selection, then started.
            Command command = Run(db, new[] { "", id, "50" });
            Assert.NotNull(command);
            command.OnStart();
            Assert.Equal(0.02, viewport.Scale, 9);

            Assert.Null(Run(db, new[] { "", id, "0" }));
            Assert.Null(Run(db, new[] { "", "0", "100" }));
            Assert.Equal(0.02, viewport.Scale, 9);
        }
    }
}
