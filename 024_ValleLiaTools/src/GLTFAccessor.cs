/*
 * Holds one glTF accessor entry that GLTFDocument fills in and DataContractJsonSerializer writes
 * out. The DataMember names and Order values fix the JSON keys and their order; every member is
 * written even at its default value except Min and Max, which are dropped when null.
 */
using System;
using System.Runtime.Serialization;

namespace ValleLia.Tools
{
    [DataContract]
    public class GLTFAccessor
    {
        int bufferView;
        long byteOffset;
        int componentType;
        int count;
        string type;
        float[] min;
        float[] max;

        public GLTFAccessor()
        {
        }
        [DataMember(Order = 0, Name = "bufferView")]
        public int BufferView
        {
            get { return bufferView; }
            set { bufferView = value; }
        }
        [DataMember(Order = 1, Name = "byteOffset")]
        public long ByteOffset
        {
            get { return byteOffset; }
            set { byteOffset = value; }
        }
        [DataMember(Order = 2, Name = "componentType")]
        public int ComponentType
        {
            get { return componentType; }
            set { componentType = value; }
        }
        /// <summary>
        /// This is a count of elements, not of bytes: GLTFDocument divides the view's byte length
        /// by the element size, so 36 bytes of VEC3 data give 3.
        /// </summary>
        [DataMember(Order = 3, Name = "count")]
        public int Count
        {
            get { return count; }
            set { count = value; }
        }
        [DataMember(Order = 4, Name = "type")]
        public string Type
        {
            get { return type; }
            set { type = value; }
        }
        /// <summary>
        /// Normal and index accessors never set this, and EmitDefaultValue = false then leaves the
        /// key out instead of writing null.
        /// </summary>
        [DataMember(Order = 5, Name = "min", EmitDefaultValue = false)]
        public float[] Min
        {
            get { return min; }
            set { min = value; }
        }
        [DataMember(Order = 6, Name = "max", EmitDefaultValue = false)]
        public float[] Max
        {
            get { return max; }
            set { max= value; }
        }
    }
}
