/*
 * Computes the vertices of a thin-walled open section with angled lips, extruded along a normal
 * and then beveled at either end. GetPoints builds one 14-point outline offset from basePoint and
 * copies it depth along normal to form the second end. It then adds 20 helper points per end,
 * offset along the base and lip lines, and finally shifts each end's points along the normal to
 * apply a Left, Right, Top or Bottom cut. The result is a flat PointArray, and each point's
 * meaning comes only from its index. LipAngle is read from the class rather than passed in.
 */
using System;

using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;

namespace ValleLia.Primitives
{
	public partial class SteelOfDactorType : Primitive
	{
		/// <summary>
		/// Returns 68 points: 0–13 form the outline at the end behind basePoint, 14–27 the same
		/// outline moved by normal*depth, 28–47 helper points for the first end and 48–67 for the
		/// second. heightB is the side length along vector, heightA the base length along cg,
		/// thickness the wall, heightLip the lip reach, and depth the extrusion length split evenly
		/// about basePoint. These lengths come out in true units only when vector and normal are
		/// unit length and perpendicular, because cg is their cross product. Each end gets its own
		/// cut type and cut angle.
		/// </summary>
		private static PointArray GetPoints
		(
			Math.Point basePoint, Math.Point normal, Math.Point vector,
			double heightA, double heightB, double heightLip, double thickness, double depth,
			CutTypeFlag cutTypeOfLower, double cutAngleOfLower,
			CutTypeFlag cutTypeOfUpper, double cutAngleOfUpper
		)
		{
			var points = new PointArray();
			// cg is perpendicular to both normal and vector, so every outline offset is a mix of
			// vector and cg and the outline lies in a plane facing along normal.
			var cg = Math.Point.Cross(normal, vector);

			// First scaling: vec spans heightB along vector and hei spans heightA along cg. Both
			// names are reassigned below with thickness scaling, so these assignments must come
			// before the first six points are added.
			var vec = vector * heightB;
			var hei = cg * heightA;

			// Starting half the depth behind basePoint centers the extrusion, because the copy at
			// +normal*depth then ends half the depth in front of it.
			var p0 = basePoint - normal * (depth * 0.5);

			// Corners 1 and 4 are the far ends of the two sides, 2 and 3 the base corners heightA
			// apart along -cg, and 0 and 5 step a thickness back toward each other from 1 and 4.
			// Example with p0 at the origin, heightA 100, heightB 50, thickness 2: point 1 =
			// 50·vector, point 0 = 50·vector − 2·cg, point 3 = −100·cg, point 5 = 50·vector −
			// 98·cg.
			points.Add(p0 + vec - cg * thickness);
			points.Add(p0 + vec);
			points.Add(p0);
			points.Add(p0 - hei);
			points.Add(p0 + vec - hei);
			points.Add(p0 + vec - hei + cg * thickness);

			// From here vec and hei are thickness-long steps, used for inner corners 9 and 10 and
			// for every helper point.
			vec = vector * thickness;
			hei = cg * thickness;

			// v1 is how far the lip reaches beyond the wall, and v2 is how far the lip slopes back
			// along vector over that reach, v1/tan(LipAngle). A LipAngle of 0 or 180 degrees makes
			// tan and sin zero, so v2 and lasrreference become non-finite.
			var v1 = heightLip - thickness;
			// Example with heightLip 10, thickness 2 and LipAngle 45: v1 = 8, v2 = 8·vector,
			// greypen = 8·cg, v3 and v4 about 1.414 each, lasrreference about 2.828·vector. At 90
			// degrees v2 is nearly zero and lasrreference equals the thickness, so the lip runs
			// straight along cg.
			var v2 = vector * (v1 / System.Math.Tan(Angle.ToRadian(LipAngle)));

			var greypen = cg * v1;

			// v3 and v4 together make a step of exactly one thickness (sin²+cos² = 1)
			// perpendicular to the lip direction. The lip ends 6→7 and 12→13 are therefore each
			// one wall thickness across.
			var v3 = vector * (System.Math.Sin(Angle.ToRadian(LipAngle)) * thickness);
			var v4 = cg * (System.Math.Cos(Angle.ToRadian(LipAngle)) * thickness);

			// Dividing the thickness by sin(LipAngle) measures the wall thickness along vector
			// across a face slanted at LipAngle. This places points 8 and 11 where the inner lip
			// face meets the inner face of each side. Worked through, 7→8 comes out parallel to
			// 5→6, so the lip keeps a constant thickness.
			var lasrreference = vector * (thickness / System.Math.Sin(Angle.ToRadian(LipAngle)));

			// Points 6–8 form the lip at corner 5, and 11–13 mirror them at corner 0. greypen and
			// v4 flip sign between the two groups, so both lips slant toward the middle of the
			// section. Taken in index order, 0 to 13 step around the outline and close from 13
			// back to 0.
			points.Add(points[5] - v2 + greypen);
			points.Add(points[5] - v2 + greypen - v3 - v4);
			points.Add(points[5] - lasrreference);
			// Inner corners: 9 sits one thickness in from corner 3 along both vector and cg, and
			// 10 sits the same way from corner 2, so the inner base face 9→10 runs parallel to
			// 2→3.
			points.Add(points[3] + vec + hei);
			points.Add(points[2] + vec - hei);
			points.Add(points[0] - lasrreference);
			points.Add(points[0] - v2 - greypen - v3 + v4);
			points.Add(points[0] - v2 - greypen);

			// One depth-length step. Adding it to each of 0–13 gives points 14–27, so index k+14
			// is always the far-end copy of k.
			var v = normal * depth;

			for (var z = 0; z < 14; z++)
			{
				points.Add(points[z] + v);
			}

			// Adds 20 helper points per end: i=0 fills 28–47 for the first end and i=14 fills
			// 48–67 for the second. The cut code reaches them through ip, so their order within
			// each block is relied on below.
			for (var z = 0; z < 2; z++)
			{
				var i = z != 0 ? 14 : 0;

				// ip+0..2 lie one thickness in from corner 2 along -cg, and +1 and +2 reach a
				// further lip height in, with v4 added on +1. ip+3..5 mirror them in reverse order
				// from corner 3.
				points.Add(points[i + 2] - hei);
				points.Add(points[i + 2] - hei - greypen + v4);
				points.Add(points[i + 2] - hei - greypen);
				points.Add(points[i + 3] + hei + greypen);
				points.Add(points[i + 3] + hei + greypen - v4);
				points.Add(points[i + 3] + hei);
				// ip+6..8 repeat the pattern from corner 0, and ip+9..11 from corner 5, again in
				// reverse order. ip+k and ip+k+6 (k = 0..5) therefore share a cg position and
				// differ only by heightB along vector, which is the pairing the Left cut uses.
				// ip+6 and ip+11 are exact copies of points i and i+5.
				points.Add(points[i + 0]);
				points.Add(points[i + 0] - greypen + v4);
				points.Add(points[i + 0] - greypen);
				points.Add(points[i + 5] + greypen);
				points.Add(points[i + 5] + greypen - v4);
				points.Add(points[i + 5]);
				// ip+12..15 are inner points 8, 6, 7 and 9 moved a thickness along -cg, and
				// ip+16..19 are points 10, 12, 13 and 11 moved along +cg. ip+12+k and ip+19−k
				// share a vector position and differ only along cg, which the Top and Bottom cuts
				// rely on.
				points.Add(points[i + 8] - hei);
				points.Add(points[i + 6] - hei - greypen);
				points.Add(points[i + 7] - hei - greypen + v4);
				points.Add(points[i + 9] - hei);
				points.Add(points[i + 10] + hei);
				points.Add(points[i + 12] + hei + greypen - v4);
				points.Add(points[i + 13] + hei + greypen);
				points.Add(points[i + 11] + hei);
			}

			// Applies the end cuts. z=0 edits the first end (outline 0–13, helpers 28–47) and
			// pushes along +normal; z=1 edits the second end (14–27, 48–67) along -normal. For an
			// angle between 0 and 90 degrees, both ends therefore move toward the middle of the
			// extrusion.
			for (var z = 0; z < 2; z++)
			{
				Math.Point normalT;
				CutTypeFlag cutTypeT;
				var cutAngleT = 0.0;
				// ix and ip pick which outline block and helper block one pass edits. They must
				// match the offsets used when the helpers were added (0/28 and 14/48).
				var ix = 0;
				var ip = 0;

				if (z == 0)
				{
					normalT = normal;
					cutTypeT = cutTypeOfLower;
					cutAngleT = cutAngleOfLower;
					ix = 0;
					ip = 28;
				}
				else
				{
					normalT = -normal;
					cutTypeT = cutTypeOfUpper;
					cutAngleT = cutAngleOfUpper;
					ix = 14;
					ip = 48;
				}

				// Each cut keeps one side of the section fixed as a pivot and moves every other
				// point of the end along normalT by its Distance to a matching pivot point times
				// tan(cutAngle). Because each pair differs along one axis only, the end face tilts
				// into a plane. Pivot points are never written inside the same branch, so the
				// order of the steps does not change the result. A cut angle of 0 moves nothing.
				// Any cut type other than these four leaves that end as built.
				if (cutTypeT == CutTypeFlag.Left)
				{
					// Left pivots on the base side (corners ix+2 and ix+3 and helpers ip..ip+5)
					// and moves points by their reach along vector. Corner ix+1 moves by
					// heightB·tan(angle); for example, heightB 50 at 30 degrees gives about 28.9.
					var point2 = points[ix + 2];
					var point1 = points[ix + 1];
					var vector1 = point2;
					// vector1 is only the pivot point, and the offset always lies along normalT.
					// Its sign follows tan(cutAngle), so a negative angle moves the end away from
					// the middle.
					var cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 1] = point1 + cos;
					point2 = points[ip];
					point1 = points[ix];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix] = point1 + cos;
					point2 = points[ip];
					point1 = points[ip + 6];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 6] = point1 + cos;
					point2 = points[ip + 1];
					point1 = points[ip + 7];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 7] = point1 + cos;
					point2 = points[ip + 2];
					point1 = points[ip + 8];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 8] = point1 + cos;
					// The lip and side points ix+13, ix+6, ix+5 and ix+4, and the inner points
					// after them, each pivot on a base-side helper or corner at the same cg
					// position. Each one moves in proportion to its own reach along vector.
					point2 = points[ip + 2];
					point1 = points[ix + 13];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 13] = point1 + cos;
					point2 = points[ip + 3];
					point1 = points[ix + 6];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 6] = point1 + cos;
					point2 = points[ip + 3];
					point1 = points[ip + 9];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 9] = point1 + cos;
					point2 = points[ip + 4];
					point1 = points[ip + 10];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 10] = point1 + cos;
					point2 = points[ip + 5];
					point1 = points[ip + 11];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 11] = point1 + cos;
					point2 = points[ip + 5];
					point1 = points[ix + 5];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 5] = point1 + cos;
					point2 = points[ix + 3];
					point1 = points[ix + 4];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 4] = point1 + cos;
					point2 = points[ip];
					point1 = points[ix + 11];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 11] = point1 + cos;
					point2 = points[ip + 1];
					point1 = points[ix + 12];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 12] = point1 + cos;
					point2 = points[ip + 4];
					point1 = points[ix + 7];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 7] = point1 + cos;
					point2 = points[ip + 5];
					point1 = points[ix + 8];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 8] = point1 + cos;
					point2 = points[ip];
					point1 = points[ix + 10];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 10] = point1 + cos;
					point2 = points[ip + 5];
					point1 = points[ix + 9];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 9] = point1 + cos;
					// Helpers ip+16..19 pivot on corner ix+2 and ip+12..15 on corner ix+3. Each
					// helper is paired with the base corner on its own cg side, so the pair
					// differs only along vector.
					point2 = points[ix + 2];
					point1 = points[ip + 19];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 19] = point1 + cos;
					point2 = points[ix + 2];
					point1 = points[ip + 18];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 18] = point1 + cos;
					point2 = points[ix + 2];
					point1 = points[ip + 17];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 17] = point1 + cos;
					point2 = points[ix + 2];
					point1 = points[ip + 16];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 16] = point1 + cos;
					point2 = points[ix + 3];
					point1 = points[ip + 12];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 12] = point1 + cos;
					point2 = points[ix + 3];
					point1 = points[ip + 13];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 13] = point1 + cos;
					point2 = points[ix + 3];
					point1 = points[ip + 14];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 14] = point1 + cos;
					point2 = points[ix + 3];
					point1 = points[ip + 15];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 15] = point1 + cos;
				}
				else if (cutTypeT == CutTypeFlag.Right)
				{
					// Right mirrors Left. The far ends (ix, ix+1, ix+4, ix+5 and helpers ip+7..10)
					// stay fixed, and points nearer the base move by their distance back along
					// vector, so the same angle tilts the face the other way.
					var point2 = points[ix + 1];
					var point1 = points[ix + 2];
					var vector1 = point2;
					var cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 2] = point1 + cos;
					// ip pivots on ix because ip+6 was built as an exact copy of point ix;
					// likewise ip+5 pivots on ix+5 below, the copy source of ip+11.
					point2 = points[ix];
					point1 = points[ip];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip] = point1 + cos;
					point2 = points[ip + 7];
					point1 = points[ip + 1];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 1] = point1 + cos;
					point2 = points[ip + 8];
					point1 = points[ip + 2];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 2] = point1 + cos;
					point2 = points[ip + 9];
					point1 = points[ip + 3];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 3] = point1 + cos;
					point2 = points[ip + 10];
					point1 = points[ip + 4];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 4] = point1 + cos;
					// ix+5 is a pivot in this branch, so ip+5 takes a full heightB·tan(angle)
					// offset, the same as base corners ix+2 and ix+3.
					point2 = points[ix + 5];
					point1 = points[ip + 5];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 5] = point1 + cos;
					point2 = points[ix + 4];
					point1 = points[ix + 3];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 3] = point1 + cos;
					point2 = points[ix];
					point1 = points[ix + 10];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 10] = point1 + cos;
					point2 = points[ix + 5];
					point1 = points[ix + 9];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 9] = point1 + cos;
					point2 = points[ix];
					point1 = points[ix + 11];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 11] = point1 + cos;
					point2 = points[ip + 7];
					point1 = points[ix + 12];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 12] = point1 + cos;
					point2 = points[ip + 8];
					point1 = points[ix + 13];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 13] = point1 + cos;
					point2 = points[ix + 5];
					point1 = points[ix + 8];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 8] = point1 + cos;
					point2 = points[ip + 10];
					point1 = points[ix + 7];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 7] = point1 + cos;
					point2 = points[ip + 9];
					point1 = points[ix + 6];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 6] = point1 + cos;
					// The cg-side helpers ip+16..19 pivot on ix+1 and ip+12..15 on ix+4, mirroring
					// the Left branch's use of ix+2 and ix+3.
					point2 = points[ix + 1];
					point1 = points[ip + 16];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 16] = point1 + cos;
					point2 = points[ix + 1];
					point1 = points[ip + 17];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 17] = point1 + cos;
					point2 = points[ix + 1];
					point1 = points[ip + 18];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 18] = point1 + cos;
					point2 = points[ix + 1];
					point1 = points[ip + 19];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 19] = point1 + cos;
					point2 = points[ix + 4];
					point1 = points[ip + 15];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 15] = point1 + cos;
					point2 = points[ix + 4];
					point1 = points[ip + 14];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 14] = point1 + cos;
					point2 = points[ix + 4];
					point1 = points[ip + 13];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 13] = point1 + cos;
					point2 = points[ix + 4];
					point1 = points[ip + 12];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 12] = point1 + cos;
				}
				else if (cutTypeT == CutTypeFlag.Top)
				{
					// Top pivots on the ix+3/ix+4 side and on helpers ip+12..15, and moves the
					// remaining points by their distance across cg. Corner ix+1 is heightA from
					// ix+4, so it moves heightA·tan(angle); for example, 100 at 45 degrees gives
					// 100.
					var point2 = points[ix + 4];
					var point1 = points[ix + 1];
					var vector1 = point2;
					var cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 1] = point1 + cos;
					point2 = points[ip + 12];
					point1 = points[ip + 19];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 19] = point1 + cos;
					point2 = points[ip + 13];
					point1 = points[ip + 18];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 18] = point1 + cos;
					point2 = points[ip + 14];
					point1 = points[ip + 17];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 17] = point1 + cos;
					point2 = points[ip + 15];
					point1 = points[ip + 16];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 16] = point1 + cos;
					// ix+2 pivots on ix+3 across the base and gets the same heightA·tan(angle)
					// offset as ix+1, so the outer face of the first side stays flat.
					point2 = points[ix + 3];
					point1 = points[ix + 2];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 2] = point1 + cos;
					point2 = points[ip + 15];
					point1 = points[ix + 10];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 10] = point1 + cos;
					point2 = points[ip + 12];
					point1 = points[ix + 11];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 11] = point1 + cos;
					point2 = points[ix + 4];
					point1 = points[ip + 6];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 6] = point1 + cos;
					point2 = points[ix + 4];
					point1 = points[ip + 7];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 7] = point1 + cos;
					point2 = points[ix + 4];
					point1 = points[ip + 8];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 8] = point1 + cos;
					point2 = points[ip + 14];
					point1 = points[ix + 12];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 12] = point1 + cos;
					point2 = points[ip + 13];
					point1 = points[ix + 13];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 13] = point1 + cos;
					// Points near the pivot side move little. ix+5 is one thickness from ix+4, so
					// with thickness 2 at 45 degrees it moves 2, while ix moves heightA −
					// thickness.
					point2 = points[ix + 4];
					point1 = points[ix];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix] = point1 + cos;
					point2 = points[ix + 3];
					point1 = points[ip];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip] = point1 + cos;
					point2 = points[ix + 3];
					point1 = points[ip + 1];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 1] = point1 + cos;
					point2 = points[ix + 3];
					point1 = points[ip + 2];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 2] = point1 + cos;
					point2 = points[ix + 3];
					point1 = points[ip + 3];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 3] = point1 + cos;
					point2 = points[ix + 3];
					point1 = points[ip + 4];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 4] = point1 + cos;
					point2 = points[ix + 3];
					point1 = points[ip + 5];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 5] = point1 + cos;
					// Each remaining inner point pivots on the outer corner or helper that shares
					// its vector position on the ix+3/ix+4 side.
					point2 = points[ix + 4];
					point1 = points[ix + 5];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 5] = point1 + cos;
					point2 = points[ip + 13];
					point1 = points[ix + 6];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 6] = point1 + cos;
					point2 = points[ip + 14];
					point1 = points[ix + 7];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 7] = point1 + cos;
					point2 = points[ix + 4];
					point1 = points[ip + 9];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 9] = point1 + cos;
					point2 = points[ix + 4];
					point1 = points[ip + 10];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 10] = point1 + cos;
					point2 = points[ix + 4];
					point1 = points[ip + 11];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 11] = point1 + cos;
					point2 = points[ip + 12];
					point1 = points[ix + 8];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 8] = point1 + cos;
					point2 = points[ip + 15];
					point1 = points[ix + 9];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 9] = point1 + cos;
				}
				else if (cutTypeT == CutTypeFlag.Bottom)
				{
					// Bottom mirrors Top. It pivots on the ix+1/ix+2 side and on helpers
					// ip+16..19, so points farther toward ix+3 and ix+4 move more.
					var point2 = points[ix + 1];
					var point1 = points[ix + 4];
					var vector1 = point2;
					var cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 4] = point1 + cos;
					point2 = points[ip + 19];
					point1 = points[ip + 12];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 12] = point1 + cos;
					point2 = points[ip + 18];
					point1 = points[ip + 13];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 13] = point1 + cos;
					point2 = points[ip + 17];
					point1 = points[ip + 14];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 14] = point1 + cos;
					point2 = points[ip + 16];
					point1 = points[ip + 15];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 15] = point1 + cos;
					// ix+3 pivots on ix+2 and moves heightA·tan(angle), matching ix+4 so the
					// second side's outer face stays flat.
					point2 = points[ix + 2];
					point1 = points[ix + 3];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 3] = point1 + cos;
					point2 = points[ip + 16];
					point1 = points[ix + 9];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 9] = point1 + cos;
					point2 = points[ip + 19];
					point1 = points[ix + 8];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 8] = point1 + cos;
					point2 = points[ix + 1];
					point1 = points[ip + 11];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 11] = point1 + cos;
					point2 = points[ix + 1];
					point1 = points[ip + 10];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 10] = point1 + cos;
					point2 = points[ix + 1];
					point1 = points[ip + 9];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 9] = point1 + cos;
					point2 = points[ip + 17];
					point1 = points[ix + 7];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 7] = point1 + cos;
					point2 = points[ip + 18];
					point1 = points[ix + 6];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 6] = point1 + cos;
					point2 = points[ix + 1];
					point1 = points[ix + 5];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 5] = point1 + cos;
					point2 = points[ix + 2];
					point1 = points[ip];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip] = point1 + cos;
					point2 = points[ix + 2];
					point1 = points[ip + 1];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 1] = point1 + cos;
					point2 = points[ix + 2];
					point1 = points[ip + 2];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 2] = point1 + cos;
					point2 = points[ix + 2];
					point1 = points[ip + 3];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 3] = point1 + cos;
					point2 = points[ix + 2];
					point1 = points[ip + 4];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 4] = point1 + cos;
					point2 = points[ix + 2];
					point1 = points[ip + 5];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 5] = point1 + cos;
					// ix is one thickness from its pivot ix+1, so it moves only
					// thickness·tan(cutAngle).
					point2 = points[ix + 1];
					point1 = points[ix];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix] = point1 + cos;
					point2 = points[ip + 18];
					point1 = points[ix + 13];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 13] = point1 + cos;
					point2 = points[ip + 17];
					point1 = points[ix + 12];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 12] = point1 + cos;
					point2 = points[ix + 1];
					point1 = points[ip + 6];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 6] = point1 + cos;
					point2 = points[ix + 1];
					point1 = points[ip + 7];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 7] = point1 + cos;
					point2 = points[ix + 1];
					point1 = points[ip + 8];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ip + 8] = point1 + cos;
					point2 = points[ip + 19];
					point1 = points[ix + 11];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[ix + 11] = point1 + cos;
					// index1 is simply ix+10, which pivots on helper ip+16; that helper was built
					// one thickness along +cg from point ix+10.
					point2 = points[ip + 16];
					var index1 = ix + 10;
					point1 = points[index1];
					vector1 = point2;
					cos = normalT * vector1.Distance(point1) * System.Math.Tan(Angle.ToRadian(cutAngleT));
					points[index1] = point1 + cos;
				}
			}

			// Cuts only move points, so the array always holds 68 points in the same index layout.
			return points;
		}
	}
}
