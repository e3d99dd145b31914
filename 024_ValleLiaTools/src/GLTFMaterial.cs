/*
 * One material: a name and its colour block, serialized under pbrMetallicRoughness.
 */
using System.Runtime.Serialization;

namespace ValleLia.Tools
{
    [DataContract]
    public class GLTFMaterial
    {
        string name;
        GLTFColor color;
        public GLTFMaterial()
        {
            // The colour is created here so callers can write Color.BaseColorFactor without a null
            // check.
            color = new GLTFColor();
        }
        [DataMember(Order = 0, Name = "name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        [DataMember(Order = 1, Name = "pbrMetallicRoughness")]
        public GLTFColor Color
        {
            get { return color; }
            set { color = value; }
        }
    }
}
