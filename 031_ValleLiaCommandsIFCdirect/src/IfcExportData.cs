/*
 * Carries the geometry and attributes of one exported item in public fields with no behaviour of
 * its own.
 */
using System;
using ValleLia.Entities;
using ValleLia.Math;
using System.Drawing;
using ValleLia.Primitives;
using ValleLia.Drawing;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.IFCdirect
{
    public class IfcExportData
    {
        public Point BasePoint;
        public uint ExternalID;
        public Point ExternalBasePoint;
        /// <summary>
        /// Normal starts as Point.ZVector and Vector as Point.XVector, BaseFloorName starts empty,
        /// and the lists and Divide start null.
        /// </summary>
        public Point Normal = Point.ZVector;
        public Point Vector = Point.XVector;
        public string BaseFloorName = "";
        public PrimitiveList PrimList;
        public PrimitiveList PrimOpeningList;
        public DivideSetting Divide;
        public Color Color;
        public bool IsOpening = false; 
    }
}
