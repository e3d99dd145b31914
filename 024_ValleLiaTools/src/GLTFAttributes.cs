/*
 * Names the accessors that supply vertex positions and normals for one primitive, serialized under
 * the upper-case keys POSITION and NORMAL.
 */
using System.Runtime.Serialization;

namespace ValleLia.Tools
{
    [DataContract]
    public class GLTFAttributes
    {
        int position;
        int normal;
        public GLTFAttributes()
        {
        }
        [DataMember(Order = 0, Name = "POSITION")]
        public int Position
        {
            get { return position; }
            set { position = value; }
        }
        [DataMember(Order = 1, Name = "NORMAL")]
        public int Normal
        {
            get { return normal; }
            set { normal = value; }
        }
    }
}
