/*
 * Writes one pipe with EntityWriter into a MemoryStream, reads it back with EntityReader, and
 * checks that both of its ends survive.
 */
using System.IO;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility.Tests
{
    public class PipeFileTests
    {
        /// <summary>
        /// A pipe saved and opened through the writer and reader of a drawing's entity section
        /// comes back with its two ends.
        /// </summary>
        [Fact]
        public void APipeReadsBackWithItsEnds()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            Pipe saved = (Pipe)db.CreateEntity(typeof(Pipe));
            saved.ChainedItems.Add(new ChainedItem { No = 1, Point = new Point(0, 0, 0), Vector = -Point.XVector });
            saved.ChainedItems.Add(new ChainedItem { No = 2, Point = new Point(2000, 0, 0), Vector = Point.XVector });

            DbEntities entities = new DbEntities();
            entities.Add(saved);
            MemoryStream stream = new MemoryStream();
            new EntityWriter(1, stream, null, null).Write(entities, false);
            // The stream is rewound after writing so that the reader starts from the first byte
            // rather than from the end.
            stream.Position = 0;
            // Assert.Single requires exactly one entity back, and IsType requires that entity to
            // be exactly a Pipe.
            Pipe pipe = Assert.IsType<Pipe>(Assert.Single(new EntityReader(1, stream, null, null).Read(false).Values));

            Assert.Equal(2, pipe.ChainedItems.Count);
            // ChainedItems is indexed by the short end number No, not by list position: with only
            // two items, [(short)2] is the end at x 2000.
            Assert.True(pipe.ChainedItems[(short)2].Point.IsNear(new Point(2000, 0, 0)));
        }
    }
}
