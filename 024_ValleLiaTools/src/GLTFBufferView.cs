/*
 * Describes a byte range inside one buffer, which an accessor refers to by index. Buffer is an
 * index into the document's Buffers list, and ByteOffset and ByteLength mark the slice that the
 * accessor reads.
 */
using System;
using System.Runtime.Serialization;

namespace ValleLia.Tools
{
    [DataContract]
    public class GLTFBufferView
    {
        int buffer;
        long byteOffset;
        long byteLength;
        int target;
        public GLTFBufferView()
        {
        }
        [DataMember(Order = 0, Name = "buffer")]
        public int Buffer
        {
            get { return buffer; }
            set { buffer = value; }
        }
        [DataMember(Order = 1, Name = "byteOffset")]
        public long ByteOffset
        {
            get { return byteOffset; }
            set { byteOffset = value; }
        }
        [DataMember(Order = 2, Name = "byteLength")]
        public long ByteLength
        {
            get { return byteLength; }
            set { byteLength = value; }
        }
        /// <summary>
        /// GLTFDocument sets one value here for vertex data and another for index data.
        /// </summary>
        [DataMember(Order = 3, Name = "target")]
        public int Target
        {
            get { return target; }
            set { target = value; }
        }
    }
}
