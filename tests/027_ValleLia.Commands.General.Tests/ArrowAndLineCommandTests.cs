using System.Linq;
using System.Reflection;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tests;
using Xunit;
using Line = ValleLia.Entities.General.Line;
using LineArrowed = ValleLia.Entities.General.LineArrowed;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General.Tests
{
    /// <summary>
    /// General command repairs: the drawn and converted lines, the arrowed line's
    /// pieces and the circle's point correction.
    /// </summary>
    public class ArrowAndLineCommandTests
    {
        // Starts a command as the document's CreateCommand does, with the shapes selected before it.
        private static T StartCommand<T>(Document doc, string id, SelectEntity selection = null) where T : Command
        {
            string[] cmd = id.Split('.');
            T command = Assert.IsType<T>(Command.CreateInstance(cmd));
            Assert.True(command.Initialize(cmd, new[] { id }, doc, doc.Database, selection ?? new SelectEntity()));
            command.Start();
            return command;
        }

        private static object Field(Command command, string name)
        {
            return command.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(command);
        }

        // A pick in the view as the select item hands it on, in the XY plane of the layout given.
        private static void Pick(Command command, SelectPoint select, Point point, Layout layout = null)
        {
            select.Items.Add(new SelectedPoint { Point = point, Normal = Point.ZVector, Vector = Point.XVector, Layout = layout });
            command.OnSelectChangedPoint();
        }

        // A layout of the drawing for the shapes that are selected as a pick in the view selects them.
        private static Layout NewLayout(Document doc)
        {
            Database db = doc.Database;
            db.BeginBackup("Test");
            var layout = (ValleLia.Entities.Drawing.Layout)db.CreateEntity(typeof(ValleLia.Entities.Drawing.Layout));
            db.EndBackup(false, false, false);
            return doc.get_Layout(layout.ID);
        }

        // The shapes selected before a command starts, as a pick in the view selects them (under the
        // command the document runs now); a selection apart from the document's own, which stays
        // with its property command when the started command ends.
        private static SelectEntity Preselect(Document doc, params DbEntity[] entities)
        {
            Layout layout = NewLayout(doc);
            var selection = new SelectEntity();
            typeof(SelectItem).GetProperty("Command", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(selection, TheProgram.ActiveCommand(doc));
            foreach (DbEntity entity in entities)
                selection.Add(entity, layout, null);
            return selection;
        }

        private static Line[] PlainLines(Database db)
        {
            return db.FindEntities(typeof(Line)).Values.Cast<Line>().Where(l => l.GetType() == typeof(Line)).ToArray();
        }

        /// <summary>
        /// Arrow to line (Cmd.General.ChangeLineArrowed.ToLine) with an arrow and a rectangle
        /// selected: the arrow becomes one line with its ends, and the rectangle adds no empty line.
        /// </summary>
        [Fact]
        public void ArrowToLineMakesNoLineForAnotherSelectedShape()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            db.BeginBackup("Test");
            LineArrowed arrow = (LineArrowed)db.CreateEntity(typeof(LineArrowed));
            arrow.StartPoint = new Point(0, 0, 0);
            arrow.EndPoint = new Point(100, 0, 0);
            var rectangle = (ValleLia.Entities.General.Rectangle)db.CreateEntity(typeof(ValleLia.Entities.General.Rectangle));
            db.EndBackup(false, false, false);
            SelectEntity selection = Preselect(doc, arrow, rectangle);

            ChangeLineArrowed command = StartCommand<ChangeLineArrowed>(doc, "Cmd.General.ChangeLineArrowed.ToLine", selection);
            command.OnSelectChangedEntity();

            Line[] lines = PlainLines(db);
            Assert.Equal(1, lines.Length);
            Line line = lines[0];
            Assert.True(line.StartPoint.IsNear(new Point(0, 0, 0)), line.StartPoint.ToString());
            Assert.True(line.EndPoint.IsNear(new Point(100, 0, 0)), line.EndPoint.ToString());
            Assert.Null(db.FindEntity(arrow.ID));
            command.End();
        }

        /// <summary>
        /// DivideTwoPoint on a line and an arrowed line: the first pick lies inside the line but
        /// before the arrowed line's start, the second inside both. The arrowed line's remaining
        /// piece keeps its end's arrowhead and size.
        /// </summary>
        [Fact]
        public void ArrowedPieceLeftByTwoPointDivideKeepsItsEndArrow()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            db.BeginBackup("Test");
            Line line = (Line)db.CreateEntity(typeof(Line));
            line.StartPoint = new Point(0, 10, 0);
            line.EndPoint = new Point(100, 10, 0);
            LineArrowed arrow = (LineArrowed)db.CreateEntity(typeof(LineArrowed));
            arrow.StartPoint = new Point(50, 0, 0);
            arrow.EndPoint = new Point(100, 0, 0);
            arrow.ArrowTypeS = EdgeMark.Type.Slash;
            arrow.ArrowTypeE = EdgeMark.Type.FillCircle;
            arrow.ArrowL = 7.5f;
            db.EndBackup(false, false, false);
            SelectEntity selection = Preselect(doc, line, arrow);

            DivideTwoPoint command = StartCommand<DivideTwoPoint>(doc, "Cmd.General.DivideTwoPoint", selection);
            command.OnEnter();
            SelectPoint select = Assert.IsType<SelectPoint>(command.SelectItem);
            Pick(command, select, new Point(20, 0, 0), selection[0].Layout);
            Pick(command, select, new Point(70, 0, 0), selection[0].Layout);

            LineArrowed piece = Assert.Single(db.FindEntities(typeof(LineArrowed)).Values.Cast<LineArrowed>());
            Assert.True(piece.StartPoint.IsNear(new Point(70, 0, 0)), piece.StartPoint.ToString());
            Assert.True(piece.EndPoint.IsNear(new Point(100, 0, 0)), piece.EndPoint.ToString());
            Assert.Equal(EdgeMark.Type.None, piece.ArrowTypeS);
            Assert.Equal(EdgeMark.Type.FillCircle, piece.ArrowTypeE);
            Assert.Equal(7.5f, piece.ArrowL);
            command.End();
        }

        /// <summary>
        /// LineCreate in continuous mode: a line drawn, the chain ended with Enter, a new chain
        /// whose first segment is refused (no length); Back then drops the new start point only
        /// and the earlier line stays.
        /// </summary>
        [Fact]
        public void BackAfterARefusedSegmentKeepsTheLineOfAnEarlierChain()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            LineCreate command = StartCommand<LineCreate>(doc, "Cmd.General.LineCreate");
            ((LineCreatePanel)Field(command, "panel")).Continuous = true;
            SelectPoint select = Assert.IsType<SelectPoint>(command.SelectItem);

            Pick(command, select, new Point(0, 0, 0));
            Pick(command, select, new Point(100, 0, 0));
            command.OnEnter();
            TheProgram.CloseMessageBoxes(() =>
            {
                Pick(command, select, new Point(200, 0, 0));
                Pick(command, select, new Point(200, 0, 0));
            });
            command.OnBack();

            Line[] lines = PlainLines(db);
            Assert.Equal(1, lines.Length);
            Assert.True(lines[0].EndPoint.IsNear(new Point(100, 0, 0)), lines[0].EndPoint.ToString());
            command.End();
        }

        /// <summary>
        /// CircleCreate by two rim points and the radius (method 3) turns point correction and
        /// search off while the side is picked; switching to another method then turns them back on.
        /// </summary>
        [Fact]
        public void CircleMethodChangeBringsBackPointCorrection()
        {
            Document doc = TheProgram.NewDrawing();
            CircleCreate command = StartCommand<CircleCreate>(doc, "Cmd.General.CircleCreate");
            CircleCreatePanel panel = (CircleCreatePanel)Field(command, "panel");
            panel.RadioType = 3;
            panel.Radius = 100;
            SelectPoint select = Assert.IsType<SelectPoint>(command.SelectItem);
            select.Panel.Revise = true;
            select.Panel.Search = true;

            Pick(command, select, new Point(0, 0, 0));
            Pick(command, select, new Point(50, 0, 0));
            Assert.False(select.Panel.Revise);
            panel.RadioType = 0;

            Assert.True(select.Panel.Revise);
            Assert.True(select.Panel.Search);
            command.End();
        }
    }
}
