/*
 * Holds the choices for what a shaded view builds: flags for each kind of element, plus a scale
 * and insert sizes. Callers ask for the edge-line flag of a material type through the indexer or
 * get_CreateEdgeLine, which reads only the two edge-line flags.
 */
using System.Runtime.CompilerServices;

namespace ValleLia.Tools
{
    public class ShadingCreateSettings
    {
        public bool CreateOtherEdgeLine;   //その他の形状線を作成するか
        public bool CreateArchitectureEdgeLine; //建築形状線を作成するか

        /// <summary>
        /// Plain public fields that default to false; nothing in this class reads them.
        /// </summary>
        public bool CreateBillboardText;
        public bool CreatePlaneText;
        public bool CreateLine;
        public bool CreateMeasure;
        public bool CreatePoint;
        public bool CreateImage;

        public bool CreateGridLineMark;
        public bool CreateRoom;
        public bool CreateZone;

        public bool CreateInsert;
        public bool CreatePerforateSleeve;
        /// <summary>
        /// Scale, the insert diameters and the depth are stored as given, with no unit or range
        /// check here.
        /// </summary>
        public double Scale;
        public double InsertDiameterM8;
        public double InsertDiameterM10;
        public double InsertDiameterM12;
        public double InsertDiameterM16;
        public double InsertDiameterM20;
        public double InsertDepth;

        /// <summary>
        /// get_CreateEdgeLine is the form callers write. Architecture maps to the
        /// architecture flag, every other type to the other flag.
        /// </summary>
        public bool get_CreateEdgeLine(ShadingMaterialTypes smt) { return this[smt]; }

        public bool this[ShadingMaterialTypes smt]
        {
            get
            {
                if (smt == ShadingMaterialTypes.Architecture)
                    return CreateArchitectureEdgeLine;
                else
                    return CreateOtherEdgeLine;
            }
        }
    }
}
