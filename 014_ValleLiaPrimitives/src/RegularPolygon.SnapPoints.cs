/*
 * The center is the base point for snapping, and the XY crossings of segment s–e with the
 * polygon's edges are projected onto that segment.
 */
using ValleLia.Math;
using System;

namespace ValleLia.Primitives
{
	partial class RegularPolygon
	{
		public override Math.Point GetBasePoint() { return Shape.Center; }
		public override PointArray GetCrossPointXY(Math.Point s, Math.Point e)
		{
			var result = Math.Line.ProjectXY(s, e, Shape.GetEdgePointArray().GetCrossPointXY(true, s, e, 0.001d, false));
			GC.KeepAlive(this);
			return result;
		}
	};
}
