/*
 * Describes one shaft route flow by name, pen color, layer ID and parts subset ID. Read and Write
 * store each field under the given key followed by the field's own name, and Equals compares all
 * four fields. Copy overwrites every field from another instance, and Clone builds a new instance
 * and fills it through Copy.
 */
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    public class AutomaticShaftRouteCreateFlowAttribute
    {
        public string Name;
        public short PenColor;
        public uint LayerID;
        public uint PartsSubSetID;

        /// <summary>
        /// Keys are the prefix plus the field name, e.g. prefix "Flow.0." gives "Flow.0.Name"; each
        /// field is passed by ref so the reader writes into it.
        /// </summary>
        internal void Read(DictionaryReader reader, string key)
        {
            reader.ReadString(key + nameof(Name), ref this.Name);
            reader.ReadUInt32(key + nameof(LayerID), ref this.LayerID);
            reader.ReadUInt32(key + nameof(PartsSubSetID), ref this.PartsSubSetID);
            reader.ReadInt16(key + nameof(PenColor), ref this.PenColor);
            GC.KeepAlive(this);
        }
        internal void Write(DictionaryWriter writer, string key)
        {
            writer.WriteString(key + nameof(Name), this.Name);
            writer.WriteUInt32(key + nameof(LayerID), this.LayerID);
            writer.WriteUInt32(key + nameof(PartsSubSetID), this.PartsSubSetID);
            writer.WriteInt16(key + nameof(PenColor), this.PenColor);
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object obj)
        {
            AutomaticShaftRouteCreateFlowAttribute flowAttribute = obj as AutomaticShaftRouteCreateFlowAttribute;
            if (flowAttribute == null)
            {
                return false;
            }

            // String inequality here compares text, so two distinct string objects with the same
            // characters count as equal.
            if (this.Name != flowAttribute.Name)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (this.PenColor != flowAttribute.PenColor)
            {
                return false;
            }
            if (this.LayerID != flowAttribute.LayerID)
            {
                return false;
            }

            // Reaching this line means name, pen color and layer match, so the parts subset ID
            // alone decides the result.
            return (this.PartsSubSetID == flowAttribute.PartsSubSetID);
        }

        public void Copy(AutomaticShaftRouteCreateFlowAttribute flowAttribute)
        {
            this.Name = flowAttribute.Name;
            this.PenColor = flowAttribute.PenColor;
            this.LayerID = flowAttribute.LayerID;
            this.PartsSubSetID = flowAttribute.PartsSubSetID;
        }

        public AutomaticShaftRouteCreateFlowAttribute Clone()
        {
            AutomaticShaftRouteCreateFlowAttribute clone = new AutomaticShaftRouteCreateFlowAttribute();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// Returns the name as is, which may be null if none was set or read.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
