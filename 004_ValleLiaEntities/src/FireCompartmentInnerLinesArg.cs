/*
 * Holds two public points, a start and an end, with no checks or behaviour.
 */
using ValleLia.Math;

namespace ValleLia.Entities {

    public class FireCompartmentInnerLinesArg {
        public Point StartPoint;
        public Point EndPoint;
    }
}
