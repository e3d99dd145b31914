using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Tests;
using Xunit;

namespace ValleLia.Commands.Tests
{
    public class PickTests
    {
        // The view's own handler of a mouse event (DrawingPanel's OnMouseMove/OnMouseDown/OnMouseUp), with the
        // pointer put there first and the window's messages let through (the mouse's up to the view's first
        // leave: a tooltip under the pointer makes the view leave and enter again without end).
        private static void Mouse(DrawingPanel panel, string name, MouseButtons button, System.Drawing.Point point)
        {
            Cursor.Position = panel.PointToScreen(point);
            System.Threading.Thread.Sleep(100);
            var untilLeave = new UntilLeave();
            System.Windows.Forms.Application.AddMessageFilter(untilLeave);
            System.Windows.Forms.Application.DoEvents();
            System.Windows.Forms.Application.RemoveMessageFilter(untilLeave);
            typeof(DrawingPanel).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(MouseEventArgs) }, null)
                .Invoke(panel, new object[] { new MouseEventArgs(button, 1, point.X, point.Y, 0) });
        }

        private class UntilLeave : IMessageFilter
        {
            private bool left;

            public bool PreFilterMessage(ref Message m)
            {
                bool drop = left && (m.Msg >= 0x200 && m.Msg <= 0x20E || m.Msg == 0x2A1 || m.Msg == 0x2A3);  // WM_MOUSEFIRST..LAST, WM_MOUSEHOVER, WM_MOUSELEAVE
                left |= m.Msg == 0x2A3;
                return drop;
            }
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

        /// <summary>
        /// A box drag in the view over a cloud marker drawn in model space in the viewport selects it
        /// (the range search takes the viewport's model-space shapes, as a click does).
        /// </summary>
        [Fact]
        public void ABoxDragOverAMarkerShapeSelectsIt()
        {
            Document doc = TheProgram.NewDrawing();
            Application.Parameters.SetValue("Cmd.Drawing.Marker.EditMarker.DrawingMode", "Model");
            doc.OnCommand("Cmd.General.CloudMarkCreate.Marker|0");
            System.Drawing.Point[] corners = Corners(doc);
            var inner = corners.Select(p => new System.Drawing.Point((corners[0].X + corners[1].X + p.X * 2) / 4, (corners[0].Y + corners[1].Y + p.Y * 2) / 4)).ToArray();
            Click(doc, inner[0]);
            Click(doc, inner[1]);
            CloudMark cloud = Assert.Single(doc.Database.FindEntities(typeof(CloudMark)).Values.Cast<CloudMark>());

            Drag(doc, corners[0], corners[1]);
            Assert.Equal(new[] { cloud.ID }, TheProgram.Selection(doc).Items.Select(i => i.Entity.ID).ToArray());
        }

        /// <summary>
        /// Drawing the rubber cross of a vector pick on a plane leaves the revised position of the
        /// pick (100, 0) as it is; the mouse's own plane position (37, 3) does not replace it.
        /// </summary>
        [Fact]
        public void TheRubberCrossOfAVectorOnAPlaneKeepsTheRevisedPosition()
        {
            var select = new SelectVectorOnPlane();
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(SelectVectorOnPlane).GetField("normal", flags).SetValue(select, ValleLia.Math.Point.ZVector);
            typeof(SelectVectorOnPlane).GetField("vector", flags).SetValue(select, ValleLia.Math.Point.XVector);
            typeof(SelectVectorOnPlane).GetField("reviseXValue", flags).SetValue(select, 100.0);
            typeof(SelectSearchPointItem).GetField("activePaperPoint", flags).SetValue(select, new ValleLia.Math.Point(37, 3, 0));

            typeof(SelectVectorOnPlane).GetMethod("GetRubberCrossLine", flags).Invoke(select, new object[] { null });

            Assert.Equal(100.0, typeof(SelectVectorOnPlane).GetField("reviseXValue", flags).GetValue(select));
            Assert.Equal(0.0, typeof(SelectVectorOnPlane).GetField("reviseYValue", flags).GetValue(select));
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

        // A click in the view as the window takes it.
        private static void Click(Document doc, System.Drawing.Point point)
        {
            Drag(doc, point, point);
        }

        // A press, a move and a release with the left button in the view, as the window takes them.
        private static void Drag(Document doc, System.Drawing.Point from, System.Drawing.Point to)
        {
            DrawingPanel panel = doc.Database.CurrentDrawingPanel;
            TheProgram.CloseMessageBoxes(() =>
            {
                Mouse(panel, "OnMouseMove", MouseButtons.None, from);
                Mouse(panel, "OnMouseDown", MouseButtons.Left, from);
                Mouse(panel, "OnMouseMove", MouseButtons.Left, to);
                Mouse(panel, "OnMouseUp", MouseButtons.Left, to);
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
