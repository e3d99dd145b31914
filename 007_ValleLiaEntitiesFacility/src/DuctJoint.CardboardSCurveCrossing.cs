/*
 * Computes a straight length for a cardboard S-curve duct joint between two chained items. It gets
 * four arc pairs from GetScurveParametersArcs, one per flag combination. It builds four guide
 * lines from the first item's face toward the second item's outline and splits each line in half.
 * It then asks GetCardBoardSCurveCrossStraight for the first arc and half-line whose end tangents
 * cross, and returns that crossing's distance to a base point plus straight1. When nothing
 * matches, the clamped straight1 is returned unchanged.
 */
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
	public partial class DuctJoint : DuctParts, IMeasure, IModifyOnAxis, IDordeNoExport, ISmokeExhaustDiffuser, IIFCExportInsulationThickness
	{
		private double GetCardBoardSCurveStraight2(double length, double straight1, ChainedItem chain1, ChainedItem chain2)
		{
			// A negative straight1 is clamped to zero, so the normal offsets below and the
			// fallback return never use a negative length.
			if (straight1 < 0.0)
			{
				straight1 = 0.0;
			}
			bool arcsOk = true;
			// The rectangle models chain1's end face. It is centred at chain1's point, faces
			// against chain1's vector, has its Vector perpendicular to both chain1's vector and
			// normal, and is sized by the outside width and height. Of chain2's rectangle, only
			// its centre is used.
			Math.Rectangle rectangle = default(Math.Rectangle);
			rectangle.Center = chain1.Point;
			Math.Point point = -chain1.Vector;
			rectangle.Normal = point;
			point = Math.Point.Cross(-chain1.Vector, chain1.Normal);
			Math.Point point2 = point.UnitVector();
			rectangle.Vector = point2;
			rectangle.Width = chain1.Size.WOutside;
			rectangle.Height = chain1.Size.HOutside;
			Math.Rectangle rectangle2 = chain2.GetRectangle();
			Math.Point center = rectangle2.Center;
			double width = rectangle.Width;
			double height = rectangle.Height;
			// The pairs arc/arc2, arc3/arc4, arc5/arc6 and arc7/arc8 belong to the flag
			// combinations (false,false), (false,true), (true,false) and (true,true). All four
			// calls share one arcsOk.
			Math.Arc arc = default(Math.Arc);
			Math.Arc arc2 = default(Math.Arc);
			// GetScurveParametersArcs may clear arcsOk. When any combination has its second arc
			// starting more than 0.001 behind the first arc's end along the normal, arcsOk is set
			// back to that call's success.
			bool scurveParametersArcs = GetScurveParametersArcs(false, false, rectangle, center, rectangle.Width, rectangle.Height, straight1, straight1, ref arc, ref arc2, ref arcsOk);
			if (scurveParametersArcs)
			{
				Math.Point e = arc.E;
				e = arc2.S - e;
				if (Math.Point.Valvavan(e, rectangle.Normal) < -0.001)
				{
					arcsOk = scurveParametersArcs;
				}
			}
			Math.Arc arc3 = default(Math.Arc);
			Math.Arc arc4 = default(Math.Arc);
			bool scurveParametersArcs2 = GetScurveParametersArcs(false, true, rectangle, center, rectangle.Width, rectangle.Height, straight1, straight1, ref arc3, ref arc4, ref arcsOk);
			if (scurveParametersArcs2)
			{
				Math.Point e3 = arc3.E;
				e3 = arc4.S - e3;
				if (Math.Point.Valvavan(e3, rectangle.Normal) < -0.001)
				{
					arcsOk = scurveParametersArcs2;
				}
			}
			Math.Arc arc5 = default(Math.Arc);
			Math.Arc arc6 = default(Math.Arc);
			bool scurveParametersArcs3 = GetScurveParametersArcs(true, false, rectangle, center, rectangle.Width, rectangle.Height, straight1, straight1, ref arc5, ref arc6, ref arcsOk);
			if (scurveParametersArcs3)
			{
				Math.Point e5 = arc5.E;
				e5 = arc6.S - e5;
				if (Math.Point.Valvavan(e5, rectangle.Normal) < -0.001)
				{
					arcsOk = scurveParametersArcs3;
				}
			}
			Math.Arc arc7 = default(Math.Arc);
			Math.Arc arc8 = default(Math.Arc);
			bool scurveParametersArcs4 = GetScurveParametersArcs(true, true, rectangle, center, rectangle.Width, rectangle.Height, straight1, straight1, ref arc7, ref arc8, ref arcsOk);
			if (scurveParametersArcs4)
			{
				Math.Point e7 = arc7.E;
				e7 = arc8.S - e7;
				if (Math.Point.Valvavan(e7, rectangle.Normal) < -0.001)
				{
					arcsOk = scurveParametersArcs4;
				}
			}
			// If arcsOk ends false, every combination is discarded and the method returns straight1.
			if (!arcsOk)
			{
				scurveParametersArcs = false;
				scurveParametersArcs2 = false;
				scurveParametersArcs3 = false;
				scurveParametersArcs4 = false;
			}
			// Each guide line starts at an Edge point of the first face, pushed forward by
			// straight1 along the normal. It ends at chain2's centre offset by half the width and
			// height, pulled back by straight1. Edge 0 pairs with +Vector +YVector, Edge 1 with
			// -Vector +YVector, Edge 2 with -Vector -YVector, and Edge 3 with +Vector -YVector.
			Math.Line line = default(Math.Line);
			Math.Point p = rectangle.Normal * straight1;
			Math.Point p2 = rectangle.get_Edge(0) + p;
			line.S = p2;
			p = rectangle.Normal * straight1;
			Math.Point p3 = rectangle.YVector * height * 0.5;
			Math.Point p4 = rectangle.Vector * width * 0.5;
			Math.Point point3 = center + p4 + p3 - p;
			line.E = point3;
			Math.Line line2 = default(Math.Line);
			p = rectangle.Normal * straight1;
			Math.Point p5 = rectangle.get_Edge(1) + p;
			line2.S = p5;
			p = rectangle.Normal * straight1;
			Math.Point p6 = rectangle.YVector * height * 0.5;
			Math.Point p7 = rectangle.Vector * width * 0.5;
			Math.Point point4 = center - p7 + p6 - p;
			line2.E = point4;
			Math.Line line3 = default(Math.Line);
			p = rectangle.Normal * straight1;
			Math.Point p8 = rectangle.get_Edge(2) + p;
			line3.S = p8;
			p = rectangle.Normal * straight1;
			Math.Point p9 = rectangle.YVector * height * 0.5;
			Math.Point p10 = rectangle.Vector * width * 0.5;
			Math.Point point5 = center - p10 - p9 - p;
			line3.E = point5;
			Math.Line line4 = default(Math.Line);
			p = rectangle.Normal * straight1;
			Math.Point p11 = rectangle.get_Edge(3) + p;
			line4.S = p11;
			p = rectangle.Normal * straight1;
			Math.Point p12 = rectangle.YVector * height * 0.5;
			Math.Point p13 = rectangle.Vector * width * 0.5;
			Math.Point point6 = center + p13 - p12 - p;
			line4.E = point6;
			// line5 to line8 are the first halves (S to middle) and line9 to line12 the second
			// halves (middle to E). The calls below measure first halves from their S and second
			// halves from their E.
			Math.Point middle = line.Middle;
			Math.Line line5 = new Math.Line(line.S, middle);
			Math.Point middle2 = line2.Middle;
			Math.Line line6 = new Math.Line(line2.S, middle2);
			Math.Point middle3 = line3.Middle;
			Math.Line line7 = new Math.Line(line3.S, middle3);
			Math.Point middle4 = line4.Middle;
			Math.Line line8 = new Math.Line(line4.S, middle4);
			Math.Point middle5 = line.Middle;
			Math.Line line9 = new Math.Line(middle5, line.E);
			Math.Point middle6 = line2.Middle;
			Math.Line line10 = new Math.Line(middle6, line2.E);
			Math.Point middle7 = line3.Middle;
			Math.Line line11 = new Math.Line(middle7, line3.E);
			Math.Point middle8 = line4.Middle;
			Math.Line line12 = new Math.Line(middle8, line4.E);
			// singleAxis is true only when chain2's centre is offset from chain1's along exactly
			// one axis and in that axis's positive direction. For example, offsets of 100 along
			// Vector and 0 along YVector give true, while -100 and 0 give false, as do 100 and 30.
			double scalar = Math.Point.Valvavan(center - rectangle.Center, rectangle.YVector);
			double scalar2 = Math.Point.Valvavan(center - rectangle.Center, rectangle.Vector);
			bool singleAxis = scalar2 > 0.0 && !Math.Calc.IsNearZero(scalar2) && Math.Calc.IsNearZero(scalar) || scalar > 0.0 && !Math.Calc.IsNearZero(scalar) && Math.Calc.IsNearZero(scalar2);
			double result;
			if (scurveParametersArcs2)
			{
				if (!scurveParametersArcs3)
				{
					// Pair (false,true) must have the opposite start-angle state from singleAxis,
					// whereas pair (true,false) on the same lines below must match singleAxis.
					if (GetCardBoardSCurveCrossStraight(arc3, line8, line8.S, !singleAxis, rectangle, straight1, out result) || GetCardBoardSCurveCrossStraight(arc4, line12, line12.E, !singleAxis, rectangle, straight1, out result))
					{
						return result;
					}
				}
				if (!scurveParametersArcs4)
				{
					if (GetCardBoardSCurveCrossStraight(arc3, line5, line5.S, !singleAxis, rectangle, straight1, out result) || GetCardBoardSCurveCrossStraight(arc4, line9, line9.E, !singleAxis, rectangle, straight1, out result))
					{
						return result;
					}
				}
			}
			else
			{
				if (scurveParametersArcs3)
				{
					if (GetCardBoardSCurveCrossStraight(arc5, line8, line8.S, singleAxis, rectangle, straight1, out result) || GetCardBoardSCurveCrossStraight(arc6, line12, line12.E, singleAxis, rectangle, straight1, out result))
					{
						return result;
					}
				}
				if (scurveParametersArcs4)
				{
					if (GetCardBoardSCurveCrossStraight(arc7, line5, line5.S, !singleAxis, rectangle, straight1, out result) || GetCardBoardSCurveCrossStraight(arc8, line9, line9.E, !singleAxis, rectangle, straight1, out result))
					{
						return result;
					}
				}
			}
			if (scurveParametersArcs)
			{
				if (!scurveParametersArcs3)
				{
					if (GetCardBoardSCurveCrossStraight(arc, line7, line7.S, singleAxis, rectangle, straight1, out result) || GetCardBoardSCurveCrossStraight(arc2, line11, line11.E, singleAxis, rectangle, straight1, out result))
					{
						return result;
					}
				}
				if (!scurveParametersArcs4)
				{
					if (GetCardBoardSCurveCrossStraight(arc, line6, line6.S, singleAxis, rectangle, straight1, out result) || GetCardBoardSCurveCrossStraight(arc2, line10, line10.E, singleAxis, rectangle, straight1, out result))
					{
						return result;
					}
				}
			}
			else
			{
				if (scurveParametersArcs3)
				{
					if (GetCardBoardSCurveCrossStraight(arc5, line7, line7.S, singleAxis, rectangle, straight1, out result) || GetCardBoardSCurveCrossStraight(arc6, line11, line11.E, singleAxis, rectangle, straight1, out result))
					{
						return result;
					}
				}
				if (scurveParametersArcs4)
				{
					if (GetCardBoardSCurveCrossStraight(arc7, line6, line6.S, !singleAxis, rectangle, straight1, out result) || GetCardBoardSCurveCrossStraight(arc8, line10, line10.E, !singleAxis, rectangle, straight1, out result))
					{
						return result;
					}
				}
			}
			// Reached when arcsOk ended false, or when no tried arc had the required start-angle
			// state and a tangent crossing.
			return straight1;
		}

		private bool GetCardBoardSCurveCrossStraight(Math.Arc arc, Math.Line line, Math.Point basePoint, bool nearZeroStart, Math.Rectangle rectangle, double straight1, out double result)
		{
			// result is zeroed first so the out parameter is assigned on every false return.
			result = 0.0;
			// DividePoints runs before the start-angle check, and only its first and last points
			// are read below.
			Math.PointArray points = DividePoints(arc, line, rectangle.Normal, rectangle.Vector, 1);
			// The arc is rejected when whether its StartAngle is near zero differs from
			// nearZeroStart. With nearZeroStart true, only arcs with a near-zero start angle pass.
			if (Math.Calc.IsNearZero(arc.StartAngle) != nearZeroStart)
			{
				return false;
			}
			Math.Line crossLine = default(Math.Line);
			// Tangent directions at the arc's start and end come from crossing arc.Normal with the
			// unit radius vector. Each one is added to a point only to give a second point on a
			// line, so only its direction matters.
			Math.Point startDirection = arc.S - arc.Center;
			Math.Point startUnit = startDirection.UnitVector();
			Math.Point startTangent = Math.Point.Cross(arc.Normal, startUnit);
			Math.Point endDirection = arc.E - arc.Center;
			Math.Point endUnit = endDirection.UnitVector();
			Math.Point endTangent = Math.Point.Cross(arc.Normal, endUnit);
			Math.Point last = points[points.Count - 1];
			Math.Point lastEnd = last + endTangent;
			Math.Point firstEnd = points[0] + startTangent;
			// The tangent line through the first divided point is crossed with the tangent line
			// through the last. If GetCrossPoint reports no crossing, the helper fails and the
			// caller tries its next option.
			if (!Math.Line.GetCrossPoint(points[0], firstEnd, last, lastEnd, ref crossLine))
			{
				return false;
			}
			// For example, a crossing 120 from basePoint with straight1 at 50 gives 170.
			result = crossLine.E.Distance(basePoint) + straight1;
			return true;
		}
	}
}
