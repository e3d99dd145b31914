/*
 * Round-trips an IfcInformation that holds only a name through DictionaryWriter and
 * DictionaryReader, with the values and the buffer kept in two memory streams.
 */
using System.IO;
using ValleLia.Entities;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Entities.Tests
{
    public class IfcInformationTests
    {
        /// <summary>
        /// Exposes the writer's two outputs in one call, writing the values first and then the
        /// buffer.
        /// </summary>
        private class Writer : DictionaryWriter
        {
            public void Save(BinaryWriter values, BinaryWriter buffer) { WriteValues(values); WriteBuffer(buffer); }
        }

        private class Reader : DictionaryReader
        {
            /// <summary>
            /// Reads the buffer before the values, the reverse of the order Save writes them.
            /// </summary>
            public void Load(BinaryReader values, BinaryReader buffer) { ReadBuffer(buffer); ReadValues(values); }
        }

        // IFC information given a name but no entity class yet, saved with its entity's drawing and opened again.
        [Fact]
        public void InformationWithoutAnEntityClassSavesAndOpens()
        {
            var saved = new IfcInformation { Name = "AHU-1" };
            var writer = new Writer();
            saved.Write(writer);
            MemoryStream values = new MemoryStream(), buffer = new MemoryStream();
            writer.Save(new BinaryWriter(values), new BinaryWriter(buffer));
            // Both streams sit at their end after writing. Rewinding them lets the reader start
            // from the first byte.
            values.Position = buffer.Position = 0;
            var reader = new Reader();
            reader.Load(new BinaryReader(values), new BinaryReader(buffer));

            var opened = new IfcInformation();
            opened.Read(reader);

            Assert.Equal("AHU-1", opened.Name);
        }
    }
}
