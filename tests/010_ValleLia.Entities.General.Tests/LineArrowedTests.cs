using System.IO;
using ValleLia.Databases;
using Xunit;

namespace ValleLia.Entities.General.Tests
{
    // Inside this namespace a bare Point means 010's entity, so the Math point is aliased here.
    using Point = ValleLia.Math.Point;

    /// <summary>
    /// A marker arrow saved and opened through the writer and reader a drawing's entity section uses.
    /// </summary>
    public class LineArrowedTests
    {
        [Fact]
        public void AnArrowedLineReadsBackWhatWasSaved()
        {
            LineArrowed saved = TestDatabase.Create<LineArrowed>();
            saved.StartPoint = new Point(100, 200, 0);
            saved.EndPoint = new Point(1100, 200, 0);
            saved.PenColor = 3;
            saved.StandardScale = 0.5;

            DbEntities entities = new DbEntities();
            entities.Add(saved);
            MemoryStream stream = new MemoryStream();
            new EntityWriter(1, stream, null, null).Write(entities, false);
            stream.Position = 0;
            DbEntities read = new EntityReader(1, stream, null, null).Read(false);

            LineArrowed line = Assert.IsType<LineArrowed>(Assert.Single(read.Values));
            Assert.True(line.StartPoint.IsNear(new Point(100, 200, 0)));
            Assert.True(line.EndPoint.IsNear(new Point(1100, 200, 0)));
            Assert.Equal(3, line.PenColor);
            Assert.Equal(0.5, line.StandardScale);
        }
    }
}
