using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Databases
{
    /// <summary>
    /// The figure of one parts item as it is kept with a drawing (in its parts assembly, or in an
    /// entity): the named figure parts with their view masks, and the item's data values.
    /// </summary>
    [Serializable]
    public class Parts
    {
        /// <summary>
        /// The angle range the figure may be set in.
        /// </summary>
        public float RangeAngle;

        /// <summary>
        /// The figure may be set only once.
        /// </summary>
        public bool OnlyOne;

        /// <summary>
        /// The item's data values by name.
        /// </summary>
        public Dictionary<string, string> Data = new Dictionary<string, string>();

        /// <summary>
        /// The figure parts by name.
        /// </summary>
        public Dictionary<string, Databases.Part> Part = new Dictionary<string, Databases.Part>();

        /// <summary>
        /// The figures to draw: a copy of the primitive of every figure part shown in the view of
        /// the drawing surface (all when there is none), placed as the alignment says. The
        /// parameter is kept for the figures that read it.
        /// </summary>
        public ValleLia.Primitives.Primitives GetPrimitives(PartsAlignmentInfo info, SettingsProvider parameter, IDrawingSurface drawingSurface)
        {
            ValleLia.Primitives.Primitives primitives = new ValleLia.Primitives.Primitives();
            foreach (KeyValuePair<string, Databases.Part> pair in this.Part)
            {
                Databases.Part part = pair.Value;
                if (part.Primitive == null)
                {
                    continue;
                }
                Primitive primitive = part.Primitive.Clone();
                primitive.SetPartsAlignmentInfo(info.RotateMatrix, info.Scale, info.ScaleX, info.ScaleY, info.ScaleZ, info.ReverseX, info.ReverseY, info.ReverseZ, info.Point);
                primitives.Add(pair.Key, primitive);
            }
            return primitives;
        }

        public void Read(DictionaryReader reader, string key)
        {
            reader.ReadSingle(key + "RangeAngle", ref this.RangeAngle);
            reader.ReadBoolean(key + "OnlyOne", ref this.OnlyOne);
            this.Data.Clear();
            int count = 0;
            reader.ReadInt32(key + "Data.Count", ref count);
            for (int i = 0; i < count; i++)
            {
                string name = null;
                string value = null;
                reader.ReadString(key + "Data.Key" + i, ref name);
                reader.ReadString(key + "Data.Value" + i, ref value);
                if (name != null)
                {
                    this.Data[name] = value;
                }
            }
            this.Part.Clear();
            count = 0;
            reader.ReadInt32(key + "Part.Count", ref count);
            for (int i = 0; i < count; i++)
            {
                string partKey = key + "Part" + i + ".";
                string name = null;
                uint viewMask = 0;
                string className = null;
                reader.ReadString(partKey + "Name", ref name);
                reader.ReadUInt32(partKey + "ViewMask", ref viewMask);
                reader.ReadString(partKey + "Class", ref className);
                Databases.Part part = new Databases.Part();
                part.ViewMask = (Databases.Part.ViewMaskFlags)viewMask;
                if (!string.IsNullOrEmpty(className))
                {
                    part.Primitive = Primitive.CreateInstance(className);
                    if (part.Primitive != null)
                    {
                        part.Primitive.Read(reader, partKey + "Primitive.");
                    }
                }
                if (name != null)
                {
                    this.Part[name] = part;
                }
            }
        }

        public void Write(DictionaryWriter writer, string key)
        {
            writer.WriteSingle(key + "RangeAngle", this.RangeAngle);
            writer.WriteBoolean(key + "OnlyOne", this.OnlyOne);
            writer.WriteInt32(key + "Data.Count", this.Data.Count);
            int i = 0;
            foreach (KeyValuePair<string, string> pair in this.Data)
            {
                writer.WriteString(key + "Data.Key" + i, pair.Key);
                writer.WriteString(key + "Data.Value" + i, pair.Value);
                i++;
            }
            writer.WriteInt32(key + "Part.Count", this.Part.Count);
            i = 0;
            foreach (KeyValuePair<string, Databases.Part> pair in this.Part)
            {
                string partKey = key + "Part" + i + ".";
                writer.WriteString(partKey + "Name", pair.Key);
                writer.WriteUInt32(partKey + "ViewMask", (uint)pair.Value.ViewMask);
                if (pair.Value.Primitive != null)
                {
                    writer.WriteString(partKey + "Class", pair.Value.Primitive.GetType().Name);
                    pair.Value.Primitive.Write(writer, partKey + "Primitive.");
                }
                i++;
            }
        }
    }

    /// <summary>
    /// The figures of the parts items a drawing uses, by the parts' full name, so the drawing
    /// shows them even where the parts sheets are missing.
    /// </summary>
    [Serializable]
    public class PartsAssembly : Dictionary<string, Parts>
    {
    }
}
