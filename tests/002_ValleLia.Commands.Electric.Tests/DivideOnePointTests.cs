using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tests;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Electric.Tests
{
    public class DivideOnePointTests
    {
        /// <summary>
        /// A mode change while the command waits for the divide point drops the picked wires; a
        /// cursor move after that previews nothing and leaves the wire whole.
        /// </summary>
        [Fact]
        public void CursorMoveAfterTheWiresAreDroppedDividesNothing()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            db.BeginBackup("Test");
            ValleLia.Entities.Drawing.Layout layout = (ValleLia.Entities.Drawing.Layout)db.CreateEntity(typeof(ValleLia.Entities.Drawing.Layout));
            ElectricWire wire = (ElectricWire)db.CreateEntity(typeof(ElectricWire));
            wire.Points = new PointArray(new[] { new Point(0, 0, 0), new Point(1000, 0, 0) });
            wire.BaseFloor = "";
            db.EndBackup(false, false, false);

            // The viewer edition's Document.CreateCommand drops the electric commands
            // (IsInvalidCommandForViewer); this starts one as CreateCommand does after that check.
            string[] cmd = "Cmd.Electric.DivideOnePoint".Split('.');
            DivideOnePoint command = Assert.IsType<DivideOnePoint>(Command.CreateInstance(cmd));
            SelectEntity selection = new SelectEntity();
            Assert.True(command.Initialize(cmd, new[] { "Cmd.Electric.DivideOnePoint" }, doc, db, selection));
            command.Start();
            selection.Add(wire, doc.get_Layout(layout.ID), null);
            command.OnEnter();
            command.OnModeChanged();

            command.OnMovePoint(new SelectedPoint { Point = new Point(500, 0, 0), Normal = Point.ZVector, Vector = Point.XVector });

            Assert.Equal(2, wire.Points.Count);
            command.End();
        }
    }
}
