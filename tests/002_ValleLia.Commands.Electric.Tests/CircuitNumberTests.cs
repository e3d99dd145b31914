using System.Linq;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tests;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Electric.Tests
{
    public class CircuitNumberTests
    {
        private static ElectricWire NewWire(Database db, double y, string board, string number)
        {
            ElectricWire wire = (ElectricWire)db.CreateEntity(typeof(ElectricWire));
            wire.Points = new PointArray(new[] { new Point(0, y, 0), new Point(1000, y, 0) });
            wire.BaseFloor = "";
            wire.BoardName = board;
            wire.CircuitNumberName = number;
            return wire;
        }

        /// <summary>
        /// CircuitNumber on a board's wires: the circuit picked with the spuit from another wire is
        /// written to the chosen wire and, with "same circuit number" on, to every wire that shared
        /// its old number; the board name stays unless its change is on; a wire of another
        /// number keeps its own.
        /// </summary>
        [Fact]
        public void SpuitedCircuitGoesToTheChosenWireAndThoseSharingItsNumber()
        {
            Document doc = TheProgram.NewDrawing();
            // The circuit type names (ExtendedDecoration), which the program's Files/ValueLists.xml lacks.
            ElectricCommandTests.LoadValueLists();
            Database db = doc.Database;
            db.BeginBackup("Test");
            // A layout with a plan viewport shown in the drawing window, as a new drawing's layout settings make one.
            ValleLia.Entities.Drawing.Layout layout = (ValleLia.Entities.Drawing.Layout)db.CreateEntity(typeof(ValleLia.Entities.Drawing.Layout));
            ValleLia.Entities.Drawing.Viewport viewport = (ValleLia.Entities.Drawing.Viewport)db.CreateEntity(typeof(ValleLia.Entities.Drawing.Viewport));
            viewport.LayoutID = layout.ID;
            ElectricWire chosen = NewWire(db, 0, "L-1", "1");
            ElectricWire sameNumber = NewWire(db, 100, "L-1", "1");
            ElectricWire other = NewWire(db, 200, "L-1", "2");
            ElectricWire source = NewWire(db, 300, "L-2", "5");
            db.EndBackup(false, false, false);
            doc.ActiveDrawingPanel.LayoutID = layout.ID;
            Application.Parameters.set_Boolean("Cmd.Electric.CircuitNumber.ChangeSameCircuitNumber", true);
            Application.Parameters.set_Boolean("Cmd.Electric.CircuitNumber.ChangeBoardName", false);

            // The viewer edition's Document.CreateCommand drops the electric commands
            // (IsInvalidCommandForViewer); this starts one as CreateCommand does after that check.
            string[] cmd = "Cmd.Electric.CircuitNumber".Split('.');
            CircuitNumber command = Assert.IsType<CircuitNumber>(Command.CreateInstance(cmd));
            SelectEntity selection = TheProgram.Selection(doc);
            Assert.True(command.Initialize(cmd, new[] { "Cmd.Electric.CircuitNumber" }, doc, db, selection));
            command.Start();

            selection.Add(chosen, doc.get_Layout(layout.ID), null);
            command.OnSelectChangedEntity();
            Assert.True(command.OnSpuitingEntity("", source));
            command.OnSpuitedEntity("", source);
            command.OnEnter();

            Assert.Equal("5", chosen.CircuitNumberName);
            Assert.Equal("5", sameNumber.CircuitNumberName);
            Assert.Equal("2", other.CircuitNumberName);
            Assert.Equal("L-1", chosen.BoardName);
            Assert.Equal("5", source.CircuitNumberName);
            command.End();
        }
    }
}
