/*
 * A named mesh holding the primitives that GLTFDocument.AddPrimitive appends; nodes and
 * AddPrimitive refer to it by its index in Meshes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ValleLia.Tools
{
    [DataContract]
    public class GLTFMesh
    {
        string name;
        List<GLTFPrimitive> primitives;

        public GLTFMesh()
        {
            // The list starts empty so AddPrimitive can add to it right after AddMesh.
            primitives = new List<GLTFPrimitive>();
        }
        [DataMember(Order = 0, Name = "name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        [DataMember(Order = 1, Name = "primitives")]
        public List<GLTFPrimitive> Primitives
        {
            get { return primitives; }
            set { primitives = value; }
        }
    }
}
