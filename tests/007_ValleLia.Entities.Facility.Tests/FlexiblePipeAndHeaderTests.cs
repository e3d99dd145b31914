using System.Collections.Generic;
using System.Reflection;
using ValleLia.Databases;
using ValleLia.Tools;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility.Tests
{
    public class FlexiblePipeAndHeaderTests
    {
        private static FlexiblePipe Flexible(Database db, params Point[] points)
        {
            FlexiblePipe pipe = (FlexiblePipe)db.CreateEntity(typeof(FlexiblePipe));
            List<FlexibleVertex> vertexs = new List<FlexibleVertex>();
            foreach (Point p in points)
            {
                vertexs.Add(new FlexibleVertex(p));
            }
            pipe.Set(vertexs);
            return pipe;
        }

        /// <summary>
        /// A flexible pipe starting at the origin whose first run folds back on itself at the second
        /// vertex: only that vertex goes, the start of the pipe stays.
        /// </summary>
        [Fact]
        public void FlexiblePipeFoldedSecondVertexGoesAndTheStartAtTheOriginStays()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            FlexiblePipe pipe = Flexible(db, new Point(0, 0, 0), new Point(100, 0, 0), new Point(50, 0, 0), new Point(50, 100, 0));

            typeof(FlexiblePipe).GetMethod("RemoveSamePoints", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pipe, null);

            Assert.Equal(3, pipe.VertexCount);
            Assert.True(pipe.GetVertexPoint(0).IsNear(new Point(0, 0, 0)));
            Assert.True(pipe.GetVertexPoint(1).IsNear(new Point(50, 0, 0)));
        }

        /// <summary>
        /// Dragging a straight run of a flexible pipe 20 sideways, where the run before it comes in
        /// at 45 degrees: the run moves 20 the way it is dragged and its start slides along the
        /// 45 degree run, which keeps its angle.
        /// </summary>
        [Fact]
        public void FlexiblePipeRunDraggedSidewaysSlidesAlongTheSlantedRunBeforeIt()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            FlexiblePipe up = Flexible(db, new Point(0, 0, 0), new Point(100, 100, 0), new Point(300, 100, 0), new Point(300, 300, 0));
            FlexiblePipe down = Flexible(db, new Point(0, 0, 0), new Point(100, 100, 0), new Point(300, 100, 0), new Point(300, 300, 0));

            up.ModifyPoint(new ModifyPointArg { Name = "PassCenterPoint(1)", Vector = new Point(0, 20, 0) });
            down.ModifyPoint(new ModifyPointArg { Name = "PassCenterPoint(1)", Vector = new Point(0, -20, 0) });

            Assert.True(up.GetVertexPoint(1).IsNear(new Point(120, 120, 0)), up.GetVertexPoint(1).ToString());
            Assert.True(down.GetVertexPoint(1).IsNear(new Point(80, 80, 0)), down.GetVertexPoint(1).ToString());
        }

        /// <summary>
        /// The header height is among the linked route parameters, and setting it through the
        /// parameters changes the header.
        /// </summary>
        [Fact]
        public void HeaderTakesTheHeaderHeightParameter()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            Header header = (Header)db.CreateEntity(typeof(Header));

            Assert.True(header.SetParameter("HeaderHeight", "900"));
            Assert.Equal(900.0, header.Height, 3);
        }

        /// <summary>
        /// A mark linked to entity 12 of external drawing 12: when entity 12 there becomes 34, the
        /// link name keeps the drawing number and takes the new entity number.
        /// </summary>
        [Fact]
        public void MachineNumberLinkedReplacesOnlyTheEntityPartOfTheLinkName()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            MachineNumberLinked mark = (MachineNumberLinked)db.CreateEntity(typeof(MachineNumberLinked));
            var links = new Dictionary<uint, List<LinkageItem>>
            {
                [12] = new List<LinkageItem> { new LinkageItem { ID = 12, Name = "LinkageParts(12-12)" } },
            };
            typeof(MachineNumberLinked).GetField("externalLinkageItemDict", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(mark, links);
            UInt32Dictionary replace = new UInt32Dictionary();
            replace[12] = 34;

            Assert.True(mark.ReplaceExternalEntityIDs(12, replace));

            var now = (Dictionary<uint, List<LinkageItem>>)typeof(MachineNumberLinked).GetField("externalLinkageItemDict", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mark);
            Assert.Equal("LinkageParts(12-34)", now[12][0].Name);
            Assert.Equal(34u, now[12][0].ID);
        }
    }
}
