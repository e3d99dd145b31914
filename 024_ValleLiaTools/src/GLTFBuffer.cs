/*
 * Describes one external binary buffer by its URI and total byte length; buffer views point at it
 * by its index in the document's Buffers list.
 */
using System;
using System.Runtime.Serialization;

namespace ValleLia.Tools
{
    [DataContract]
    public class GLTFBuffer
    {
        string uri;
        long byteLength;
        public GLTFBuffer()
        {
        }
        [DataMember(Order = 0, Name = "uri")]
        public string Uri
        {
            get { return uri; }
            set { uri = value; }
        }
        [DataMember(Order = 1, Name = "byteLength")]
        public long ByteLength
        {
            get { return byteLength; }
            set { byteLength = value; }
        }
    }
}
