/*
 * Carries the settings of one duct opening as public fields, with no logic or checks.
 */
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
    public class FabricateDuctOpening
    {
        public RectDuctOpeningTypes Type;
        public RectDuctOpeningPlanes Plane;
        public double OffsetW;
        public double OffsetH;
        public double OffsetD;
        public double X;
        public double Y;
        public double W;
        public double H;
        public double D;
        /// <summary>
        /// Free-form text that stays null until assigned; nothing here limits its values.
        /// </summary>
        public string Method;
    }
}
