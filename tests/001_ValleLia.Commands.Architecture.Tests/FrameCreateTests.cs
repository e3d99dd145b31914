using System.Linq;
using System.Reflection;
using ValleLia.Commands.Architecture;
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using ValleLia.Tests;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Architecture.Tests
{
    public class FrameCreateTests
    {
        // The line patterns the display panel lists. Nothing in the program's start loads
        // Application.Patterns (no patterns file ships), so the test loads the 29 as a file would hold them.
        private static void LoadPatterns()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ValleLia.Commands.Architecture.Tests.Patterns.xml");
            System.IO.File.WriteAllText(file, "<Patterns>" + string.Concat(Enumerable.Range(1, 29).Select(i => "<Pattern ID=\"" + i + "\" Name=\"P" + i + "\"/>")) + "</Patterns>");
            Assert.True(Application.Patterns.Load(file));
        }

        // A pick in the view as the select item hands it on (a point in the XY plane, then the
        // command's own handler), in the XY plane whatever viewport the window shows.
        private static void Pick(Command command, SelectPoint select, Point point)
        {
            select.Items.Add(new SelectedPoint { Point = point, Normal = Point.ZVector, Vector = Point.XVector });
            command.OnSelectChangedPoint();
        }

        /// <summary>
        /// FrameCreate.WallNormal, "both ends": a wall runs along the line between the two picks,
        /// its length the distance, its thickness the panel's; the alignment puts the line on the
        /// wall's centre or on either face (the centre half a thickness aside).
        /// </summary>
        [Fact]
        public void WallRunsAlongTheLineBetweenTwoPicks()
        {
            LoadPatterns();
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            // The viewer edition's Document.CreateCommand drops the architecture commands
            // (IsInvalidCommandForViewer); this starts one as CreateCommand does after that check.
            string id = "Cmd.Architecture.FrameCreate.WallNormal";
            string[] cmd = id.Split('.');
            FrameCreate command = Assert.IsType<FrameCreate>(Command.CreateInstance(cmd));
            Assert.True(command.Initialize(cmd, new[] { id }, doc, db, TheProgram.Selection(doc)));
            command.Start();
            SelectPoint select = Assert.IsType<SelectPoint>(command.SelectItem);
            FrameCreateStylePanel style = (FrameCreateStylePanel)typeof(FrameCreate).GetField("panelStyle", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(command);
            WallNormalCreatePanel panel = style.wallNormalCreatePanel;
            panel.RadioType = 1;
            panel.Thickness = 200;
            panel.Depth = 3000;

            panel.Position = 1;
            Pick(command, select, new Point(0, 0, 0));
            Pick(command, select, new Point(0, 4000, 0));
            AWall centred = Assert.Single(db.FindEntities(typeof(AWall)).Values.Cast<AWall>());
            Assert.Equal(4000, centred.BreadthOfWall, 6);
            Assert.Equal(200, centred.ThicknessOfWall, 6);
            Assert.True(centred.Vector.IsNear(Point.YVector), centred.Vector.ToString());
            Assert.True(centred.BasePoint.IsNear(new Point(0, 2000, 0)), centred.BasePoint.ToString());

            panel.Position = 0;
            Pick(command, select, new Point(0, 0, 0));
            Pick(command, select, new Point(0, 4000, 0));
            AWall onFace = Assert.Single(db.FindEntities(typeof(AWall)).Values.Cast<AWall>(), w => w.ID != centred.ID);
            Assert.Equal(4000, onFace.BreadthOfWall, 6);
            Assert.Equal(2000, onFace.BasePoint.Y, 6);
            Assert.Equal(100, System.Math.Abs(onFace.BasePoint.X), 6);
            command.End();
        }
    }
}
