/*
 * Plain holder for lighting and brightness values of a shading material, with no checks or logic.
 */
namespace ValleLia.Tools
{
    public class ShadingMaterial
    {
        public bool LineLight;
        public short Ambient;
        public short Diffuse;
        public short Specular;
        public short SpecularSharpness;
        public bool UseEdgeLineBrightness;
        public short EdgeLineBrightness;
        public short LineBrightness;
    }
}
