using System.Linq;
using System.Reflection;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Tests;
using Xunit;

namespace ValleLia.Commands.Tests
{
    public class PickTests
    {
        // The select item's own handler of the view's mouse event, as the drawing panel calls it.
        private static void Mouse(SelectItem select, string name, DrawingPanel panel, System.Drawing.Point point)
        {
            select.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
                .First(m => m.Name == name && m.GetParameters().Length == 2).Invoke(select, new object[] { panel, point });
        }

        /// <summary>
        /// A pick in paper space lies on the layout's paper even over a viewport: a cloud marker
        /// drawn in paper mode (the marker commands start in the mode their last run saved) with two
        /// clicks inside the plan viewport is put on the layout, not into the viewport's model space
        /// at its paper coordinates (where the saved drawing showed it, a speck at the model origin).
        /// </summary>
        [Fact]
        public void CloudDrawnInPaperModeOverTheViewportIsOnThePaper()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            Application.Parameters.SetValue("Cmd.Drawing.Marker.EditMarker.DrawingMode", "Paper");
            doc.OnCommand("Cmd.General.CloudMarkCreate.Marker|0");
            Application.Parameters.SetValue("Cmd.Drawing.Marker.EditMarker.DrawingMode", "Model");
            Assert.Equal(DrawingMode.Paper, db.DrawingMode);

            CloudMark cloud = PickTwoCornersInTheViewport(doc);
            Assert.Equal(db.CurrentLayout.ID, cloud.LayoutID);
        }

        /// <summary>
        /// A cloud marker drawn in model mode with two clicks in the new drawing's plan viewport,
        /// which has automatic hidden lines, is among that viewport's draw entities at once (at the
        /// view's next paint, not only after the drawing is opened again): the step's commit runs
        /// the hidden-line pass that draws the elements such a viewport only queues.
        /// </summary>
        [Fact]
        public void CloudDrawnInModelModeInTheViewportIsAmongItsDrawEntities()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            Application.Parameters.SetValue("Cmd.Drawing.Marker.EditMarker.DrawingMode", "Model");
            doc.OnCommand("Cmd.General.CloudMarkCreate.Marker|0");
            Assert.Equal(DrawingMode.Model, db.DrawingMode);
            Viewport viewport = db.CurrentViewport;
            Assert.True(viewport.AutoHiddenLine);

            CloudMark cloud = PickTwoCornersInTheViewport(doc);
            doc.RefreshUpdateDrawEntity(db.CurrentLayout.ID);

            Assert.True(viewport.DrawEntities.Contains(cloud.ID));
        }

        /// <summary>
        /// Move's own status rule (its OnCommandStatus takes the selection before the command) is
        /// asked: Move is disabled with nothing selected (it would start and end at once) and
        /// enabled once a click in the view selects a marker shape, which it then takes.
        /// </summary>
        [Fact]
        public void MoveIsEnabledByAClickOnAMarkerShape()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            db.BeginBackup("Test");
            var marker = (ValleLia.Entities.Drawing.Marker)db.CreateEntity(typeof(ValleLia.Entities.Drawing.Marker));
            marker.IsVisible = true;
            db.EndBackup(false, false, false);
            Application.Parameters.SetValue("Cmd.Drawing.Marker.EditMarker.DrawingMode", "Model");
            doc.OnCommand("Cmd.General.CloudMarkCreate.Marker|" + marker.ID);
            CloudMark cloud = PickTwoCornersInTheViewport(doc);
            var moveStatus = new ValleLia.Tools.CommandStatus();
            TheProgram.MainForm.OnCommandStatus("Cmd.Common.Move", moveStatus);
            Assert.False(moveStatus.Enabled);

            System.Drawing.Point[] corners = Corners(doc);
            Click(doc, new System.Drawing.Point(corners[0].X, (corners[0].Y + corners[1].Y) / 2));
            TheProgram.MainForm.OnCommandStatus("Cmd.Common.Move", moveStatus);
            Assert.True(moveStatus.Enabled);
            TheProgram.CloseMessageBoxes(() => TheProgram.MainForm.OnCommand("Cmd.Common.Move"));

            Assert.Equal("Move", TheProgram.ActiveCommand(doc).GetType().Name);
            Assert.Equal(new[] { cloud.ID }, TheProgram.Selection(doc).Items.Select(i => i.Entity.ID).ToArray());
        }

        // Two points of the view inside the current viewport, far apart.
        private static System.Drawing.Point[] Corners(Document doc)
        {
            DrawingPanel panel = doc.Database.CurrentDrawingPanel;
            Viewport viewport = doc.Database.CurrentViewport;
            var inside = Enumerable.Range(1, 20).SelectMany(i => Enumerable.Range(1, 20).Select(j => new System.Drawing.Point(panel.Width * i / 21, panel.Height * j / 21)))
                .Where(p => viewport.Range.Contains(panel.PointToPaper(p))).ToList();
            return new[] { inside.First(), inside.Last() };
        }

        // A click in the view, as the running command's select item takes it from the drawing panel.
        private static void Click(Document doc, System.Drawing.Point point)
        {
            DrawingPanel panel = doc.Database.CurrentDrawingPanel;
            SelectItem select = TheProgram.ActiveCommand(doc).SelectItem;
            TheProgram.CloseMessageBoxes(() =>
            {
                Mouse(select, "MouseMove", panel, point);
                Mouse(select, "MouseDown", panel, point);
                Mouse(select, "MouseUp", panel, point);
            });
        }

        // Two clicks in the current viewport draw the running cloud command's cloud.
        private static CloudMark PickTwoCornersInTheViewport(Document doc)
        {
            foreach (System.Drawing.Point point in Corners(doc))
                Click(doc, point);
            return Assert.Single(doc.Database.FindEntities(typeof(CloudMark)).Values.Cast<CloudMark>());
        }
    }
}
