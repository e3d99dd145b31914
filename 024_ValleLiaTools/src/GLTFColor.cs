/*
 * Wraps the four base colour factors that are written under a material's pbrMetallicRoughness key.
 */
using System.Runtime.Serialization;

namespace ValleLia.Tools
{
    [DataContract]
    public class GLTFColor
    {
        float[] baseColorFactor;
        public GLTFColor()
        {
            // The array is allocated with length four so GLTFDocument can assign indices 0 to 3
            // directly.
            baseColorFactor = new float[4];
        }
        [DataMember(Order = 0, Name = "baseColorFactor")]
        public float[] BaseColorFactor
        {
            get { return baseColorFactor; }
            set { baseColorFactor = value; }
        }
    }
}
