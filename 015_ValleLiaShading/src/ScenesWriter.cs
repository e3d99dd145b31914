/*
 * Serializes a Scenes collection to a seekable stream as one block. Begin records the start
 * position and writes an 8-byte placeholder there. Write then adds the integer 2, the scene count,
 * each scene, the collection's own data and, optionally, the converters. Each part is written
 * through the DictionaryWriter base and flushed with WriteValues. End goes back to fill the
 * placeholder with the position where the data ended, returns to that position and appends the
 * remaining buffer.
 */
using System;
using System.IO;
using ValleLia.Tools;

namespace ValleLia.Shading
{
    public class ScenesWriter : DictionaryWriter
    {
        private Stream stream;
        private long bakupPosition;

        public ScenesWriter(Stream stream)
        {
            this.stream = stream;
        }

        protected void Begin()
        {
            this.bakupPosition = this.stream.Position;
            // Writes the start position as a long, which reserves the 8 bytes that End later
            // overwrites.
            new BinaryWriter(this.stream).Write(this.bakupPosition);
            GC.KeepAlive((object)this);
        }

        protected void End()
        {
            // For example, with a block started at 100 and data running to 500, End writes 500
            // into bytes 100 to 107 and then continues at 500.
            long position1 = this.stream.Position;
            this.stream.Seek(this.bakupPosition, SeekOrigin.Begin);
            long position2 = this.bakupPosition;
            // Confirms the seek really landed at the placeholder, and throws IOException if it did
            // not. A stream that cannot seek fails earlier, in Seek.
            if (this.stream.Position != position2)
                throw new IOException("シークエラー");
            BinaryWriter binaryWriter = new BinaryWriter(this.stream);
            binaryWriter.Write(position1);
            binaryWriter.Flush();
            this.stream.Seek(position1, SeekOrigin.Begin);
            if (this.stream.Position != position1)
                throw new IOException("シークエラー");
            // Runs after returning to the end position, so the buffered output follows the data
            // and does not overwrite it.
            this.WriteBuffer(binaryWriter);
        }

        public void Write(Scenes scenes, NameToIdConverterDictionary converters)
        {
            this.Begin();
            BinaryWriter writer = new BinaryWriter(this.stream);
            int num1 = scenes.Count;
            writer.Write(2);
            writer.Write(num1);
            foreach (Scene scene in scenes)
            {
                this.Write(writer, scene);
                ++num1;
            }
            this.Write(writer, scenes);
            if (converters != null)
                this.Write(writer, converters);
            this.End();
        }

        public void Write(Scenes scenes)
        {
            this.Write(scenes, (NameToIdConverterDictionary)null);
        }

        protected void Write(BinaryWriter writer, NameToIdConverterDictionary converters)
        {
            // Converters are written through a new, empty Scenes instance rather than the scenes
            // being saved.
            new Scenes().WriteConverter(this, converters);
            this.WriteValues(writer);
        }

        protected void Write(BinaryWriter writer, Scenes scenes)
        {
            scenes.Write(this);
            this.WriteValues(writer);
        }

        protected void Write(BinaryWriter writer, Scene scene)
        {
            scene.Write(this);
            this.WriteValues(writer);
        }
    }
}
