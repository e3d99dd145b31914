using System.Linq;
using System.Reflection;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tests;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General.Tests
{
    /// <summary>
    /// Repairs: the offset command's trimmed arcs and ellipse arcs that cross 0 degrees,
    /// the base point command's pick of a four-sided various solid, and
    /// an opening placed by size from its top left corner.
    /// </summary>
    public class TrimArcSolidAndOpeningTests
    {
        private static Arc CircularArc(double start, double sweep)
        {
            return new Arc { Center = new Point(0, 0, 0), Normal = Point.ZVector, Vector = Point.XVector, Radius = 10, StartAngle = start, SweepAngle = sweep };
        }

        private static EllipseArc EllipticArc(double start, double sweep)
        {
            return new EllipseArc { Center = new Point(0, 0, 0), Normal = Point.ZVector, Vector = Point.XVector, XRadius = 20, YRadius = 10, StartAngle = start, SweepAngle = sweep };
        }

        /// <summary>
        /// A trimmed arc from 330 degrees sweeping 60 holds the point at 10 degrees 40 degrees past
        /// its start: the point lies at 40/60 of it, for a circular arc and an elliptic one.
        /// </summary>
        [Fact]
        public void TrimmedArcsAcrossZeroDegreesPlaceTheirPointsInside()
        {
            Arc arc = CircularArc(330, 60);
            var tieArc = new Offset.TieArc(typeof(ValleLia.Entities.General.Arc), arc, false);
            Assert.Equal(40.0 / 60.0, tieArc.GetProjectInterpolatorXY(arc.GetPointInCircumference(10), true), 6);

            EllipseArc ellipseArc = EllipticArc(330, 60);
            var tieEllipseArc = new Offset.TieEllipseArc(typeof(ValleLia.Entities.General.EllipseArc), ellipseArc, false);
            Assert.Equal(40.0 / 60.0, tieEllipseArc.GetProjectInterpolatorXY(ellipseArc.GetPointInCircumference(10), true), 6);
        }

        /// <summary>
        /// Picking a four-sided various solid in the base point command places a point on it
        /// (the nearer of its end face centres) instead of failing on the solid's type.
        /// </summary>
        [Fact]
        public void APickedFourSidedVariousSolidGetsABasePoint()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            db.BeginBackup("Test");
            var solid = (ValleLia.Entities.General.CubeVarious)db.CreateEntity(typeof(ValleLia.Entities.General.CubeVarious));
            db.EndBackup(false, false, false);

            string[] cmd = "Cmd.General.PartsSearchPointCreate".Split('.');
            var command = Assert.IsType<PartsSearchPointCreate>(Command.CreateInstance(cmd));
            Assert.True(command.Initialize(cmd, new[] { "Cmd.General.PartsSearchPointCreate" }, doc, db, new SelectEntity()));
            command.Start();
            var select = Assert.IsType<SelectEntity>(command.SelectItem);
            select.Add(solid);
            command.OnSelectChangedEntity();

            var point = Assert.Single(db.FindEntities(typeof(ValleLia.Entities.General.PartsSearchPoint)).Values.Cast<ValleLia.Entities.General.PartsSearchPoint>());
            Assert.True(point.Location.IsNear(solid.CenterPointOfLower) || point.Location.IsNear(solid.CenterPointOfUpper), point.Location.ToString());
            command.End();
        }

        /// <summary>
        /// An opening placed by size with its anchor at the top left lies right of and below the
        /// picked point: the point is the opening's top left corner.
        /// </summary>
        [Fact]
        public void AnOpeningAnchoredTopLeftHangsBelowThePickedPoint()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            db.BeginBackup("Test");
            var solid = (ValleLia.Entities.General.PolyfaceSolid)db.CreateEntity(typeof(ValleLia.Entities.General.PolyfaceSolid));
            solid.Normal = Point.ZVector;
            solid.Vector = Point.XVector;
            solid.Add(new PointArray { new Point(-1000, -1000, 0), new Point(1000, -1000, 0), new Point(1000, 1000, 0), new Point(-1000, 1000, 0) });
            solid.Height = 100;
            db.EndBackup(false, false, false);

            var selection = new SelectEntity();
            selection.Items.Add(new SelectedEntity { Entity = solid });
            string[] cmd = "Cmd.General.OpeningEdit".Split('.');
            var command = Assert.IsType<OpeningEdit>(Command.CreateInstance(cmd));
            Assert.True(command.Initialize(cmd, new[] { "Cmd.General.OpeningEdit" }, doc, db, selection));
            var panel = (OpeningCreatePanel)typeof(OpeningEdit).GetField("panelCreate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(command);
            panel.RadioType = 1;
            panel.Position = ValleLia.Drawing.Text.Alignment.LeftTop;
            panel.Width = 100;
            panel.Height = 50;
            var center = new SelectedPoint { Point = new Point(200, 300, 0), Normal = Point.ZVector, Vector = Point.XVector };
            typeof(OpeningEdit).GetMethod("SetOpening", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(SelectedPoint) }, null).Invoke(command, new object[] { center });

            PointArray opening = solid.GetOpeningPoints(solid.GetOpeningCount() - 1, solid.Polyface.Point, Point.ZVector);
            Assert.Equal(4, opening.Count);
            var corners = opening.Cast<Point>().Select(c => (System.Math.Round(c.X, 3), System.Math.Round(c.Y, 3))).OrderBy(c => c).ToArray();
            Assert.Equal(new[] { (200.0, 250.0), (200.0, 300.0), (300.0, 250.0), (300.0, 300.0) }, corners);
        }
    }
}
