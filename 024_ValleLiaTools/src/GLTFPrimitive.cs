/*
 * One drawable piece of a mesh: accessor indices for positions, normals and indices, a material
 * index and a mode, all written as integers.
 */
using System.Runtime.Serialization;

namespace ValleLia.Tools
{
    [DataContract]
    public class GLTFPrimitive
    {
        GLTFAttributes attributes;
        int mode;
        int material;
        int indices;
        public GLTFPrimitive()
        {
            // Created here so GLTFDocument can set Attributes.Position and Attributes.Normal
            // directly.
            attributes = new GLTFAttributes();
        }
        [DataMember(Order = 0, Name ="attributes")]
        public GLTFAttributes Attributes
        {
            get { return attributes; }
            set { attributes = value; }
        }
        [DataMember(Order = 1, Name = "mode")]
        public int Mode
        {
            get { return mode; }
            set { mode = value; }
        }
        /// <summary>
        /// Material and Indices are indexes into the document's Materials and Accessors lists. A
        /// default of 0 is still written, so an unset value refers to the first entry.
        /// </summary>
        [DataMember(Order = 2, Name = "material")]
        public int Material
        {
            get { return material; }
            set { material = value; }
        }
        [DataMember(Order = 3, Name = "indices")]
        public int Indices
        {
            get { return indices; }
            set { indices = value; }
        }
    }
}
