/*
 * Writes a PartsAssembly in the block layout PartsAssemblyReader reads. Begin reserves an offset,
 * the version, count and keyed Parts bodies follow, and End points the offset at the dictionary
 * table written after them.
 */
using ValleLia.Primitives;
using ValleLia.Shading;
using System;
using System.IO;
using ValleLia.Tools;

namespace ValleLia.Databases
{
    public partial class PartsAssemblyWriter : DictionaryWriter
    {
        private Stream stream;
        /// <summary>
        /// Start of the block, where Begin's placeholder offset sits until End overwrites it.
        /// </summary>
        private long bakupPosition;

        public PartsAssemblyWriter(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Writes the current position as an 8-byte placeholder for the table offset.
        /// </summary>
        protected void Begin()
        {
            bakupPosition = stream.Position;
            new BinaryWriter(stream).Write(bakupPosition);

            GC.KeepAlive(this);
        }

        protected void End()
        {
            // Data ends here and the table goes here too, so this is the offset the reader seeks
            // to.
            long position = stream.Position;

            stream.Seek(bakupPosition, SeekOrigin.Begin);

            if (stream.Position != bakupPosition)
            {
                throw new IOException("シークエラー");
            }

            BinaryWriter normalWriter = new BinaryWriter(stream);

            normalWriter.Write(position);

            stream.Seek(position, SeekOrigin.Begin);

            if (stream.Position != position)
            {
                throw new IOException("シークエラー");
            }

            WriteBuffer(normalWriter);
        }

        public void Write(PartsAssembly partsAssembly)
        {
            Begin();

            BinaryWriter normalWriter = new BinaryWriter(stream);

            // Always stamps the application's current version.
            this.version = Application.Info.Version;

            var count = partsAssembly.Count;

            normalWriter.Write(this.version);
            normalWriter.Write(count);

            foreach (string key in partsAssembly.Keys)
            {
                // Uses BinaryWriter's length-prefixed string, matching ReadString on the reading
                // side.
                normalWriter.Write(key);
                Write(normalWriter, partsAssembly[key]);
            }

            End();
        }

        /// <summary>
        /// Writes one Parts body in the order PartsAssemblyReader reads it: angle, flag, data
        /// pairs as index-table references, then the parts, each with a name, view mask, type
        /// name ("nullptr" without a primitive) and the primitive's values.
        /// </summary>
        protected void Write(BinaryWriter writer, Parts parts)
        {
            writer.Write(parts.RangeAngle);
            writer.Write(parts.OnlyOne);

            writer.Write(parts.Data.Count);
            foreach (var pair in parts.Data)
            {
                WriteIndex(writer, Value3ToIndex(pair.Key));
                WriteIndex(writer, Value4ToIndex(pair.Value));
            }

            writer.Write(parts.Part.Count);
            foreach (var pair in parts.Part)
            {
                WriteIndex(writer, Value2ToIndex(pair.Key));
                writer.Write((uint)pair.Value.ViewMask);
                Primitive primitive = pair.Value.Primitive;
                // The type's simple name is what Primitive.CreateInstance receives on reading.
                WriteIndex(writer, Value1ToIndex(primitive != null ? primitive.GetType().Name : "nullptr"));
                if (primitive != null)
                {
                    // The primitive loads its fields into this writer's values, and WriteValues
                    // puts them after the type index.
                    primitive.Write(this, "");
                    WriteValues(writer);
                }
            }

            GC.KeepAlive(this);
        }
    }
}
