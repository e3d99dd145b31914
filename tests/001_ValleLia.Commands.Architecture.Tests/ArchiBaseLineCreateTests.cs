using ValleLia.Databases;
using ValleLia.Entities.General;
using ValleLia.Tests;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Architecture.Tests
{
    public class ArchiBaseLineCreateTests
    {
        /// <summary>
        /// ArchiBaseLineCreate.Entity on a cross-line temporary line: each of its two strokes
        /// becomes a grid line.
        /// </summary>
        [Fact]
        public void CrossLineBecomesTwoGridLines()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            db.BeginBackup("Test");
            InterimLine cross = (InterimLine)db.CreateEntity(typeof(InterimLine));
            cross.StartPoint = new Point(0, 0, 0);
            cross.EndPoint = new Point(0, 6000, 0);
            cross.IsCrossLine = true;
            cross.StartPoint2 = new Point(-3000, 3000, 0);
            cross.EndPoint2 = new Point(3000, 3000, 0);
            db.EndBackup(false, false, false);

            // As in FrameCreateTests: the viewer edition refuses the architecture commands, so the
            // command is started as Document.CreateCommand does after that check.
            string id = "Cmd.Architecture.ArchiBaseLineCreate.Entity";
            string[] cmd = id.Split('.');
            ArchiBaseLineCreate command = Assert.IsType<ArchiBaseLineCreate>(Command.CreateInstance(cmd));
            Assert.True(command.Initialize(cmd, new[] { id }, doc, db, TheProgram.Selection(doc)));
            command.Start();
            SelectEntity select = Assert.IsType<SelectEntity>(command.SelectItem);
            select.Add(cross, command.CurrentViewport.Layout, command.CurrentViewport);
            command.OnSelectChangedEntity();

            Assert.Equal(2, db.FindEntities(typeof(ValleLia.Entities.Architecture.ArchiBaseLine)).Count);
            command.End();
        }

        /// <summary>
        /// The design dialog's "use display design" box shows the value that the panel gives it.
        /// </summary>
        [Fact]
        public void TheDesignDialogShowsUseDisplayDesignAsChecked()
        {
            using (ArchiBaseLineDesignDialog dialog = new ArchiBaseLineDesignDialog())
            {
                dialog.UseDisplayDesign = true;
                Assert.True(((System.Windows.Forms.CheckBox)dialog.Controls["useDisplayDesignCheckBox"]).Checked);
            }
        }
    }
}
