/*
 * Carries a named point and the viewport it belongs to as one argument object.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using System;

namespace ValleLia.Entities
{
    public class AddPointArg
    {
        public string Name;
        public ValleLia.Math.Point Point;
        public ValleLia.Drawing.Viewport Viewport;
    }
}
