using System.IO;
using ValleLia.Databases;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Entities.Drawing.Tests
{
    /// <summary>
    /// Drawing entity repairs: an interference's CG colour kept through saving and
    /// copying, the systematic order's lists read back from a drawing, and an interference
    /// exclusion deleted where no panel is open.
    /// </summary>
    public class InterferenceColourTests
    {
        private class Writer : DictionaryWriter
        {
            public void Save(BinaryWriter values, BinaryWriter buffer) { WriteValues(values); WriteBuffer(buffer); }
        }

        private class Reader : DictionaryReader
        {
            public void Load(BinaryReader values, BinaryReader buffer) { ReadBuffer(buffer); ReadValues(values); }
        }

        private static Reader Reopen(Writer writer)
        {
            MemoryStream values = new MemoryStream(), buffer = new MemoryStream();
            writer.Save(new BinaryWriter(values), new BinaryWriter(buffer));
            values.Position = buffer.Position = 0;
            Reader reader = new Reader();
            reader.Load(new BinaryReader(values), new BinaryReader(buffer));
            return reader;
        }

        private static T Create<T>() where T : DbEntity
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            return (T)db.CreateEntity(typeof(T));
        }

        /// <summary>
        /// An interference's CG colour with alpha comes back whole when the drawing is saved and
        /// opened again.
        /// </summary>
        [Fact]
        public void InterferenceCGColorIsKeptThroughSaving()
        {
            Interference saved = Create<Interference>();
            saved.CGColor = 0xFF3366CCu;
            Writer writer = new Writer();
            saved.Write(writer);

            Interference opened = new Interference();
            opened.Read(Reopen(writer));

            Assert.Equal(0xFF3366CCu, opened.CGColor);
        }

        /// <summary>
        /// A copy of an interference, as undo and copying make it, has the source's CG colour.
        /// </summary>
        [Fact]
        public void InterferenceCopyHasTheSourceCGColor()
        {
            Interference source = Create<Interference>();
            source.CGColor = 0xFF3366CCu;

            Assert.Equal(0xFF3366CCu, ((Interference)source.Clone()).CGColor);
        }

        /// <summary>
        /// A systematic order saved with only its main order set reads back with the other lists
        /// empty, not filled with blanks as long as the main order.
        /// </summary>
        [Fact]
        public void SystematicOrderListsNotSavedReadBackEmpty()
        {
            SystematicOrder saved = Create<SystematicOrder>();
            saved.Order = new[] { "A", "B" };
            Writer writer = new Writer();
            saved.Write(writer);

            SystematicOrder opened = new SystematicOrder();
            opened.Read(Reopen(writer));

            Assert.Equal(new[] { "A", "B" }, opened.Order);
            Assert.Empty(opened.DuctOrder);
            Assert.Empty(opened.SpiralDuctOrderForFlexibleDuctList);
        }

        /// <summary>
        /// An interference exclusion is deleted from a database that no document shows, as the
        /// chart loads make, without an interference panel to take its row out.
        /// </summary>
        [Fact]
        public void ExclusionIsDeletedWithoutAnInterferencePanel()
        {
            InterferenceExclude exclude = Create<InterferenceExclude>();
            Database db = exclude.Database;

            db.DeleteEntity(exclude.ID);

            Assert.Null(db.FindEntity(exclude.ID));
        }
    }
}
