/*
 * Reads a PartsAssembly block with the same offset-and-table framing as EntityReader. Begin loads
 * the dictionary table, then keyed Parts entries are read, with names, data pairs and primitive
 * type names resolved through the table. End leaves the stream past the table.
 */
using ValleLia.Primitives;
using ValleLia.Shading;
using System;
using System.IO;
using ValleLia.Tools;

namespace ValleLia.Databases
{
    public class PartsAssemblyReader : DictionaryReader
    {
        private Stream stream;
        private long bakupPosition;

        public PartsAssemblyReader(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Loads the table at the stored offset, remembers where it ends, and returns to just after
        /// the offset.
        /// </summary>
        protected void Begin()
        {
            long backup;
            long position;

            BinaryReader reader = new BinaryReader(stream);

            position = reader.ReadInt64();

            backup = stream.Position;

            stream.Seek(position, SeekOrigin.Begin);

            if (stream.Position != position)
            {
                throw new IOException("シークエラー");
            }

            ReadBuffer(reader);

            bakupPosition = stream.Position;

            stream.Seek(backup, SeekOrigin.Begin);

            if (stream.Position != backup)
            {
                throw new IOException("シークエラー");
            }

            GC.KeepAlive(this);
        }

        protected void End()
        {
            stream.Seek(bakupPosition, SeekOrigin.Begin);

            if (stream.Position != bakupPosition)
            {
                throw new IOException("シークエラー");
            }
        }

        public PartsAssembly Read()
        {
            Begin();

            PartsAssembly partsAssembly = new PartsAssembly();

            BinaryReader normalReader = new BinaryReader(stream);

            version = normalReader.ReadUInt32();

            // Each entry is a length-prefixed key string followed by one Parts body.
            var count = normalReader.ReadInt32();

            for (int index = 0; index < count; index++)
            {
                string key = normalReader.ReadString();

                Parts parts = Read(normalReader);

                if (parts != null)
                {
                    partsAssembly.Add(key, parts);
                }
            }

            End();

            return partsAssembly;
        }

        protected Parts Read(BinaryReader reader)
        {
            Parts parts = new Parts();

            parts.RangeAngle = reader.ReadSingle();
            parts.OnlyOne = reader.ReadBoolean();

            int count1 = reader.ReadInt32();

            for (int index = 0; index < count1; index++)
            {
                var key1Index = ReadIndex(reader);
                var key2Index = ReadIndex(reader);

                string value3 = IndexToValue3(key1Index);
                string value4 = IndexToValue4(key2Index);

                // Uses indexer assignment, so a repeated key keeps the last value.
                parts.Data[value3] = value4;
            }

            int count2 = reader.ReadInt32();

            for (int index = 0; index < count2; index++)
            {
                var key3Index = ReadIndex(reader);

                string value2 = IndexToValue2(key3Index);

                Part part = new Part();

                // ViewMask is stored as a raw uint and cast back to the flags type.
                part.ViewMask = (Part.ViewMaskFlags)reader.ReadUInt32();

                var value1Index = ReadIndex(reader);

                string value1 = IndexToValue1(value1Index);

                // "nullptr" marks a part without a primitive, and no values follow it in the
                // stream.
                if (value1 != "nullptr")
                {
                    // Values are read before the type is resolved, so they are consumed even when
                    // CreateInstance returns null, and the next part starts in the right place.
                    ReadValues(reader);

                    var primitive = Primitive.CreateInstance(value1);

                    part.Primitive = primitive;

                    if (primitive != null)
                    {
                        // The primitive reads its fields from the values just loaded.
                        primitive.Read(this,"");
                    }
                }

                parts.Part.Add(value2, part);
            }

            GC.KeepAlive(this);

            return parts;
        }
    }
}
