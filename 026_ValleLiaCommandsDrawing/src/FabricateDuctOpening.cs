/*
 * Holds one duct opening's type, plane, three offsets, further numeric values and a method string
 * as public mutable fields, with no validation.
 */
using ValleLia.Entities.Drawing;

namespace ValleLia.Commands.Drawing
{
    public class FabricateDuctOpening
    {
        public FabricateDuctOpeningTypes Type;
        public FabricateDuctOpeningPlanes Plane;
        public double OffsetW;
        public double OffsetH;
        public double OffsetD;
        public double X;
        public double Y;
        public double W;
        public double H;
        public double D;
        /// <summary>
        /// Stays null until assigned, since no constructor or initializer sets it.
        /// </summary>
        public string Method;
    }
}
