using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility.Tests
{
    public class ChamberFlexiblePipeAndPurposeMarkTests
    {
        /// <summary>
        /// A box at (1000, 2000, 3000) facing up that grows 100 along its normal keeps its place
        /// and moves 50 down, rather than jumping to near the world origin.
        /// </summary>
        [Fact]
        public void ChamberGrowingAlongItsNormalShiftsTheBasePoint()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            Chamber chamber = (Chamber)db.CreateEntity(typeof(Chamber));
            chamber.Data = DuctParts.GetDataList(400.0, 300.0, 200.0, false, false, 0.0, 1, "", true,
                                                 Chamber.InsulationTypes.Inside, 0.0, false, 0, 0, 0.0, 0.0);
            PartsAlignmentInfo info = chamber.PartsAlignmentInfo;
            info.Point = new Point(1000, 2000, 3000);
            info.Vector = Point.XVector;
            info.Normal = Point.ZVector;
            chamber.PartsAlignmentInfo = info;

            Assert.True(chamber.ChangeBoxSize(Point.ZVector, 100.0));

            Point basePoint = chamber.BasePoint;
            Assert.Equal(1000.0, basePoint.X, 3);
            Assert.Equal(2000.0, basePoint.Y, 3);
            Assert.Equal(2950.0, basePoint.Z, 3);
        }

        /// <summary>
        /// A flexible pipe that has no end item yet answers its end heights without an error.
        /// </summary>
        [Fact]
        public void FlexiblePipeWithoutAnEndItemAnswersTheEndTopHeight()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            FlexiblePipe pipe = (FlexiblePipe)db.CreateEntity(typeof(FlexiblePipe));
            pipe.ChainedItems.Add(new ChainedItem { No = 1, Point = new Point(0, 0, 0), Vector = -Point.XVector, Normal = Point.ZVector });

            string value = "";
            Assert.True(pipe.GetParameter("TopHeight2", ref value));
        }

        /// <summary>
        /// Purpose marks added to a view that already has marks are kept beside the old ones.
        /// </summary>
        [Fact]
        public void PurposeMarksAddedToAViewAreKept()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            Pipe pipe = (Pipe)db.CreateEntity(typeof(Pipe));
            PointArray first = new PointArray();
            first.Add(new Point(100, 0, 0));
            pipe.SetPurposeMarkPoints(7, first);

            PointArray more = new PointArray();
            more.Add(new Point(300, 0, 0));
            pipe.AddPurposeMarkPoints(new Dictionary<uint, PointArray> { { 7, more } });

            Assert.Equal(2, pipe.get_PurposeMarkPoints(7).Count);
        }

        /// <summary>
        /// Purpose marks in two views on the line between the pipe's ends are both kept when they
        /// are refitted to it.
        /// </summary>
        [Fact]
        public void PurposeMarksInTwoViewsAreRefittedToThePipe()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            Pipe pipe = (Pipe)db.CreateEntity(typeof(Pipe));
            pipe.ChainedItems.Add(new ChainedItem { No = 1, Point = new Point(0, 0, 0), Vector = -Point.XVector, Normal = Point.ZVector });
            pipe.ChainedItems.Add(new ChainedItem { No = 2, Point = new Point(1000, 0, 0), Vector = Point.XVector, Normal = Point.ZVector });
            PointArray a = new PointArray();
            a.Add(new Point(200, 0, 0));
            PointArray b = new PointArray();
            b.Add(new Point(600, 0, 0));
            pipe.SetPurposeMarkPoints(7, a);
            pipe.SetPurposeMarkPoints(8, b);

            pipe.RevicePurposeMarkPoints();

            Assert.Equal(200.0, pipe.get_PurposeMarkPoints(7)[0].X, 3);
            Assert.Equal(600.0, pipe.get_PurposeMarkPoints(8)[0].X, 3);
        }

        /// <summary>
        /// A flexible pipe with purpose marks in two views refits them without an error.
        /// </summary>
        [Fact]
        public void FlexiblePipePurposeMarksInTwoViewsAreRefitted()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            FlexiblePipe pipe = (FlexiblePipe)db.CreateEntity(typeof(FlexiblePipe));
            pipe.ChainedItems.Add(new ChainedItem { No = 1, Point = new Point(0, 0, 0), Vector = -Point.XVector, Normal = Point.ZVector });
            pipe.ChainedItems.Add(new ChainedItem { No = 2, Point = new Point(1000, 0, 0), Vector = Point.XVector, Normal = Point.ZVector });
            PointArray a = new PointArray();
            a.Add(new Point(200, 0, 0));
            PointArray b = new PointArray();
            b.Add(new Point(600, 0, 0));
            pipe.SetPurposeMarkPoints(7, a);
            pipe.SetPurposeMarkPoints(8, b);

            pipe.RevicePurposeMarkPoints();

            Assert.NotNull(pipe.get_PurposeMarkPoints(7));
            Assert.NotNull(pipe.get_PurposeMarkPoints(8));
        }
    }
}
