using System.Linq;
using System.Reflection;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tests;
using Xunit;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Entities.General.Rectangle;

namespace ValleLia.Commands.General.Tests
{
    public class CreateTests
    {
        // The viewer edition's Document.CreateCommand drops the general create commands
        // (IsInvalidCommandForViewer); this starts one as CreateCommand does after that check:
        // Command.CreateInstance, Initialize on the program's Document and Database with the
        // selection it hands on, then Start.
        private static T StartCommand<T>(Document doc, string id) where T : Command
        {
            string[] cmd = id.Split('.');
            T command = Assert.IsType<T>(Command.CreateInstance(cmd));
            Assert.True(command.Initialize(cmd, new[] { id }, doc, doc.Database, TheProgram.Selection(doc)));
            command.Start();
            return command;
        }

        // The line patterns the design panel lists. Nothing in the program's start loads
        // Application.Patterns (no patterns file ships), so the test loads the 29 as a file would hold them.
        private static void LoadPatterns()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ValleLia.Commands.General.Tests.Patterns.xml");
            System.IO.File.WriteAllText(file, "<Patterns>" + string.Concat(Enumerable.Range(1, 29).Select(i => "<Pattern ID=\"" + i + "\" Name=\"P" + i + "\"/>")) + "</Patterns>");
            Assert.True(Application.Patterns.Load(file));
        }

        // A pick in the view as the select item hands it on (its point in the XY plane, then the
        // command's own handler), in the XY plane whatever viewport the window shows.
        private static void Pick(Command command, SelectPoint select, Point point)
        {
            select.Items.Add(new SelectedPoint { Point = point, Normal = Point.ZVector, Vector = Point.XVector });
            command.OnSelectChangedPoint();
        }

        private static Rectangle[] Rectangles(Database db)
        {
            return db.FindEntities(typeof(Rectangle)).Values.Cast<Rectangle>().ToArray();
        }

        /// <summary>
        /// RectangleCreate makes a rectangle from two picked points: with the first method they are
        /// opposite corners (centre between them, full spans); with the second the first is the
        /// centre and the second a corner (spans doubled). A rectangle of no width is refused (its
        /// parameters' check) and none is kept.
        /// </summary>
        [Fact]
        public void RectangleFromTwoPointsByEachMethod()
        {
            LoadPatterns();
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            RectangleCreate command = StartCommand<RectangleCreate>(doc, "Cmd.General.RectangleCreate");
            SelectPoint select = Assert.IsType<SelectPoint>(command.SelectItem);

            Pick(command, select, new Point(0, 0, 0));
            Pick(command, select, new Point(40, 20, 0));
            Rectangle corners = Assert.Single(Rectangles(db));
            Assert.True(corners.BasePoint.IsNear(new Point(20, 10, 0)), corners.BasePoint.ToString());
            Assert.Equal(40, corners.Width, 6);
            Assert.Equal(20, corners.Height, 6);

            RectangleCreatePanel panel = (RectangleCreatePanel)typeof(RectangleCreate).GetField("panel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(command);
            panel.ProssessType = 1;
            Pick(command, select, new Point(100, 100, 0));
            Pick(command, select, new Point(115, 105, 0));
            Rectangle centred = Assert.Single(Rectangles(db), r => r.ID != corners.ID);
            Assert.True(centred.BasePoint.IsNear(new Point(100, 100, 0)), centred.BasePoint.ToString());
            Assert.Equal(30, centred.Width, 6);
            Assert.Equal(10, centred.Height, 6);

            TheProgram.CloseMessageBoxes(() =>
            {
                Pick(command, select, new Point(200, 0, 0));
                Pick(command, select, new Point(200, 0, 0));
            });
            Assert.Equal(2, Rectangles(db).Length);
            command.End();
        }
    
        /// <summary>
        /// Measure2PointsCreate: two picks make a linear measure between them, its length the
        /// distance and its value that length as the format gives it (digits grouped); the picks then start over.
        /// </summary>
        [Fact]
        public void MeasureBetweenTwoPicksShowsTheirDistance()
        {
            LoadPatterns();
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            Measure2PointsCreate command = StartCommand<Measure2PointsCreate>(doc, "Cmd.General.Measure2PointsCreate");
            SelectPoint select = Assert.IsType<SelectPoint>(command.SelectItem);

            Pick(command, select, new Point(0, 0, 0));
            Pick(command, select, new Point(3000, 4000, 0));
            ValleLia.Entities.General.Measure measure = Assert.Single(db.FindEntities(typeof(ValleLia.Entities.General.Measure)).Values.Cast<ValleLia.Entities.General.Measure>());
            Assert.Equal(5000, measure.Length, 6);
            Assert.True(measure.Center.IsNear(new Point(1500, 2000, 0)), measure.Center.ToString());
            Assert.Equal("5,000", measure.Value);
            Assert.Equal(0, select.Count);
            command.End();
        }

        /// <summary>
        /// A pin marker (Cmd.General.PinCreate.Marker|marker ID, one of the create commands the viewer
        /// starts from its window) is placed at the pick and linked to its marker both ways: the pin
        /// under "Marker", the marker under "MarkerToPin(pin ID)".
        /// </summary>
        [Fact]
        public void PinMarkerIsPlacedAtThePickAndLinkedToItsMarker()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            db.BeginBackup("Test");
            ValleLia.Entities.Drawing.Marker marker = (ValleLia.Entities.Drawing.Marker)db.CreateEntity(typeof(ValleLia.Entities.Drawing.Marker));
            db.EndBackup(false, false, false);

            doc.OnCommand("Cmd.General.PinCreate.Marker|" + marker.ID);
            PinCreate command = Assert.IsType<PinCreate>(TheProgram.ActiveCommand(doc));
            Pick(command, Assert.IsType<SelectPoint>(command.SelectItem), new Point(10, 20, 0));

            ValleLia.Entities.General.Pin pin = Assert.Single(db.FindEntities(typeof(ValleLia.Entities.General.Pin)).Values.Cast<ValleLia.Entities.General.Pin>());
            Assert.True(pin.BasePoint.IsNear(new Point(10, 20, 0)), pin.BasePoint.ToString());
            Assert.Equal(marker.ID, pin.GetLinkageItem("Marker").ID);
            Assert.Equal(pin.ID, marker.GetLinkageItem("MarkerToPin(" + pin.ID + ")").ID);
        }

        /// <summary>
        /// A text marker (Cmd.General.TextCreate.Marker|marker ID, the add dialog's text shape button):
        /// the text in its panel's box is the text the pick places, linked to its marker.
        /// </summary>
        [Fact]
        public void TextMarkerTakesTheBoxTextAndIsLinkedToItsMarker()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            db.BeginBackup("Test");
            ValleLia.Entities.Drawing.Marker marker = (ValleLia.Entities.Drawing.Marker)db.CreateEntity(typeof(ValleLia.Entities.Drawing.Marker));
            db.EndBackup(false, false, false);

            doc.OnCommand("Cmd.General.TextCreate.Marker|" + marker.ID);
            TextCreate command = Assert.IsType<TextCreate>(TheProgram.ActiveCommand(doc));
            var box = (TextCreatePanelTextBox)typeof(TextCreate).GetField("panelTextBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(command);
            box.StringFormat = "配管確認";
            Pick(command, Assert.IsType<SelectPoint>(command.SelectItem), new Point(10, 20, 0));

            ValleLia.Entities.General.Text text = Assert.Single(db.FindEntities(typeof(ValleLia.Entities.General.Text)).Values.Cast<ValleLia.Entities.General.Text>());
            Assert.Equal("配管確認", text.StringFormat);
            Assert.Equal(marker.ID, text.GetLinkageItem("Marker").ID);
        }

        /// <summary>
        /// The link drop-down of the right-click panel in Cmd.General.TextCreate: the dropper and
        /// link items each store their own mode, which the main button then repeats.
        /// </summary>
        [Fact]
        public void TextContextDropDownItemStoresItsOwnLinkMode()
        {
            TextCreate command = StartCommand<TextCreate>(TheProgram.NewDrawing(), "Cmd.General.TextCreate.Text");
            object Field(System.Type t, object o, string name) => t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
            foreach (var mode in new[] { TextCreatePanelTextBox.SelectedDropDownButtons.Spuit, TextCreatePanelTextBox.SelectedDropDownButtons.Link })
            {
                var context = new TextCreateContext(command);
                context.InitContextPanel((TextCreatePanelTextBox)Field(typeof(TextCreate), command, "panelTextBox"), (TextCreatePanelFormat1)Field(typeof(TextCreate), command, "panelFormat"), (TextCreatePanelArrow)Field(typeof(TextCreate), command, "panelArrow"));
                new System.Windows.Forms.Form().Controls.Add(context);
                typeof(TextCreateContext).GetMethod(mode == TextCreatePanelTextBox.SelectedDropDownButtons.Spuit ? "SpoitClick" : "LinkClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(context, new object[] { null, System.EventArgs.Empty });
                Assert.Equal(mode, Field(typeof(TextCreateContext), context, "linkMode"));
            }
        }
    }
}
