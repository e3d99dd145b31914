/*
 * Two plain data holders with public fields and no behavior. ExpandRouteInfo groups a point, three
 * direction vectors and W, H and L values. ExpandRouteArg groups a mode, upper and lower flags, a
 * port number and a viewport.
 */
using System;
using DCD = ValleLia.Drawing;
using DCM = ValleLia.Math;

namespace ValleLia.Entities.Facility
{
    public class ExpandRouteInfo
    {
        public DCM.Point Point;
        public DCM.Point UpperVector;
        public DCM.Point WVector;
        public DCM.Point HVector;
        public double W;
        public double H;
        public double L;
    };

    public class ExpandRouteArg
    {
        public ExpandRouteMode Mode;
        public bool Upper;
        public bool Lower;
        public short PortNo;

        public DCD.Viewport Viewport;
    };
}
