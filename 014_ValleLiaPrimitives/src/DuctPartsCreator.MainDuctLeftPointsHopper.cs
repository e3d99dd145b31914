/*
 * Builds the outline points for the left side of a hopper-type main duct. The points run from the
 * lower-left corner up to the bottom of the upper straight section, and then to the upper end when
 * that straight section has length. When the upper opening reaches past the lower edge and a left
 * part is attached, the outline follows the left ridge arc up to a tangent point. It also checks
 * whether the left edge runs into the right ridge arc or the right edge line, and clears okflag
 * when it does. The slanting start and end points are returned through ref parameters.
 */
using System;
using System.Linq;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
	public partial class DuctPartsCreator
	{
		private static PointArray GetMainDuctLeftPointsHopper(DivideSetting divideSetting, Math.Rectangle shapeOfLower, bool attachOfRight, double widthOfLowerRight, double straightOfLowerRight, bool attachOfLeft, double widthOfLowerLeft, double straightOfLowerLeft, Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double straightOfUpper, Math.Point centerOfRight, double widthOfRight, double heightOfRight, double angleOfRight, double straightOfRight, Math.Arc ridgeArcOutSideRight, PointArray ridgeArcOutSideRightPoints, Math.Point centerOfLeft, double widthOfLeft, double heightOfLeft, double angleOfLeft, double straightOfLeft, Math.Arc ridgeArcOutSideLeft, PointArray ridgeArcOutSideLeftPoints, ref Math.Point slantingStartPoint, ref Math.Point slantingEndPoint, ref bool straight, ref bool okflag)
		{
			// GetPointOfLowerCenter fills z with a width through ref; point ± Vector*z*0.5 then
			// gives the lower corners, minus for left and plus for right.
			double z = 0.0;
			Math.Point point = DuctPartsCreator.GetPointOfLowerCenter(shapeOfLower, attachOfRight, widthOfLowerRight, attachOfLeft, widthOfLowerLeft, widthOfUpper, widthOfRight, widthOfLeft, ref z);
			PointArray result;
			Math.Point rhs3;
			int i;
			Matrix mat2;
			bool blnLeftExtend;
			Math.Point start;
			double startHeight;
			Math.Point item5;
			double value5;
			Math.Point item3;
			Math.Point item4;
			Math.Point item2;
			Math.Point item7;
			Math.Circle circle2;
			double value6;
			double value7;
			Math.Point item24;
			Math.Point item25;
			bool upperSticksOut;
			// Points toward the left, so a positive valvavan product means the point lies further left.
			Math.Point rhs = -shapeOfLower.Vector;
			Math.Point vector = shapeOfLower.Vector * z * 0.5;
			Math.Point a = point - vector;
			Math.Point vector2 = shapeOfLower.Vector * widthOfUpper * 0.5;
			// Compares the upper-left corner with the lower-left corner along the leftward axis:
			// zero means the edge is vertical, and a positive value means the upper corner lies
			// further left.
			value5 = Math.Point.Valvavan(centerOfUpper - vector2 - a, rhs);
			upperSticksOut = value5 > 0.0;
			rhs3 = default(Math.Point);
			item7 = shapeOfLower.Normal * straightOfUpper;
			start = centerOfUpper - item7;
			straight = Calc.IsNearZero(value5);
			Math.Rectangle shapeOfLeft = DuctPartsCreator.GetShapeOfLeft(shapeOfLower, centerOfLeft, widthOfLeft, heightOfLeft, angleOfLeft);
			item5 = -shapeOfLower.Vector;
			Math.Point vector3 = shapeOfLower.Vector * z * 0.5;
			Math.Point point2 = point - vector3;
			// The threshold of 0.001 absorbs rounding, so a left shape whose Right point sits on
			// or inside the lower-left corner counts as extending it.
			blnLeftExtend = Math.Point.Valvavan(shapeOfLeft.Right - point2, item5) < 0.001;
			if (!straight)
			{
				if (attachOfLeft && upperSticksOut)
				{
					if (blnLeftExtend)
					{
						// This branch cannot use a tangent, so it clears okflag and takes the left
						// shape's Right point, rebuilt from its Vector and Normal components
						// relative to point.
						okflag = false;
						value7 = Math.Point.Valvavan(shapeOfLeft.Right - point, shapeOfLower.Vector);
						value6 = Math.Point.Valvavan(shapeOfLeft.Right - point, shapeOfLower.Normal);
						Math.Point vector5 = shapeOfLower.Normal * value6;
						Math.Point vector4 = shapeOfLower.Vector * value7;
						rhs3 = point + vector4 + vector5;
					}
					else
					{
						// The left arc and the upper-left start point are moved into a plane built
						// from -YVector and Normal, so the circle routines can work in XY.
						mat2 = ValleLia.Math.Matrix.ToPlane(-shapeOfLower.YVector, shapeOfLower.Normal);
						Math.Arc arcOfLeft = ridgeArcOutSideLeft;
						arcOfLeft *= mat2;
						Math.Point vector6 = shapeOfLower.Vector * z * 0.5;
						item24 = point - vector6;
						item24.op_MultiplicationAssignment(mat2);
						Math.Point vector7 = shapeOfLower.Vector * widthOfUpper * 0.5;
						item25 = start - vector7;
						item25.op_MultiplicationAssignment(mat2);
						circle2 = new Math.Circle();
						circle2.Center = arcOfLeft.Center;
						circle2.Vector = arcOfLeft.Vector;
						circle2.Normal = arcOfLeft.Normal;
						circle2.Radius = System.Math.Abs(arcOfLeft.Radius);
						Math.Line polarLineXY = circle2.GetPolarLineXY(item25);
						// A NaN endpoint means GetPolarLineXY found no usable points, so the
						// method returns early with only the upper points and leaves okflag and
						// the slanting points unchanged.
						if (!polarLineXY.S.IsNaN() && !polarLineXY.E.IsNaN())
						{
							Math.Point toArcStart = item25 - arcOfLeft.S;
							double angleToS = (item25 - polarLineXY.S).Angle(toArcStart);
							double angleToE = (item25 - polarLineXY.E).Angle(toArcStart);
							ValleLia.Math.Matrix matrix = ValleLia.Math.Matrix.FromPlane(-shapeOfLower.YVector, shapeOfLower.Normal);
							// Picks the candidate whose direction from item25 makes the smaller
							// angle with the direction from item25 to the arc start, then maps it
							// back with FromPlane.
							if (angleToS <= angleToE)
							{
								rhs3 = polarLineXY.S;
								rhs3.op_MultiplicationAssignment(matrix);
							}
							else
							{
								rhs3 = polarLineXY.E;
								rhs3.op_MultiplicationAssignment(matrix);
							}
						}
						else
						{
							result = new PointArray();
							Math.Point vector8 = shapeOfLower.Vector * widthOfUpper * 0.5;
							result.Add(start - vector8);
							if (straightOfUpper != 0.0)
							{
								Math.Point vector9 = shapeOfLower.Vector * widthOfUpper * 0.5;
								result.Add(centerOfUpper - vector9);
							}
							return result;
						}
					}
				}
				else
				{
					// When there is no left attachment, or the upper corner does not reach past
					// the lower edge, the edge is treated as straight.
					straight = true;
				}
			}
			Math.Circle circle = new Math.Circle();
			circle.Center = ridgeArcOutSideRight.Center;
			circle.Radius = System.Math.Abs(ridgeArcOutSideRight.Radius);
			circle.Vector = ridgeArcOutSideRight.Vector;
			circle.Normal = ridgeArcOutSideRight.Normal;
			ValleLia.Math.Matrix mat3 = ValleLia.Math.Matrix.ToPlane(ridgeArcOutSideRight.Normal, ridgeArcOutSideRight.Vector);
			Math.Arc arc = ridgeArcOutSideRight;
			double radius = arc.Radius;
			// Flips a negative radius or sweep into a positive one by reversing Vector or Normal,
			// so that the IsOnLineXY test below sees a positively oriented arc.
			if (radius < 0.0)
			{
				arc.Radius = -radius;
				Math.Point vector10 = -arc.Vector;
				arc.Vector = vector10;
			}
			double sweepAngle = arc.SweepAngle;
			if (sweepAngle < 0.0)
			{
				arc.SweepAngle = -sweepAngle;
				Math.Point normal = -arc.Normal;
				arc.Normal = normal;
			}
			Math.Point vector11 = shapeOfLower.Vector * widthOfUpper * 0.5;
			Math.Point vector12 = centerOfUpper - vector11;
			Math.Point vector13 = shapeOfLower.Vector * z * 0.5;
			Math.Point vector14 = point - vector13;
			Math.Line line = new Math.Line(vector14, vector12);
			Math.Point s = ridgeArcOutSideRight.S;
			Math.Point vector15 = shapeOfLower.Vector * z * 0.5;
			Math.Point vector16 = point + vector15;
			Math.Line line2 = new Math.Line(vector16, s);
			Math.Circle circle3 = circle;
			// The lines, arc and circle are all moved into the right arc's plane before the XY
			// intersection tests.
			line.op_MultiplicationAssignment(mat3);
			line2.op_MultiplicationAssignment(mat3);
			arc *= mat3;
			circle3.op_MultiplicationAssignment(mat3);
			// Sets okflag to false when the left edge line meets the right ridge arc within both
			// spans; okflag is never set to true here, so the caller's value is kept otherwise.
			foreach (Math.Point point4 in circle3.GetCrossPointXY(line.S, line.E))
			{
				if (arc.IsOnLineXY(point4) && line.IsOnLineXY(point4))
				{
					okflag = false;
				}
			}
			Math.Point point5 = default(Math.Point);
			// Also sets okflag to false when the left edge crosses the line from the lower-right
			// corner to the right arc start.
			if (line.GetCrossPointXY(line2.S, line2.E, ref point5) && line.IsOnLineXY(point5) && line2.IsOnLineXY(point5))
			{
				okflag = false;
			}
			result = new PointArray();
			Math.Point vector17 = shapeOfLower.Vector * z * 0.5;
			result.Add(point - vector17);
			Math.Point item;
			if (!straight)
			{
				if (!blnLeftExtend)
				{
					double tangentHeight = Math.Point.Valvavan(rhs3 - point, shapeOfLower.Normal);
					i = 0;
					// Adds the left arc points in order and stops at the first one higher than the
					// tangent point; with heights 0, 20, 40, 60 and a tangentHeight of 50, it adds
					// the first three.
					if (i < ridgeArcOutSideLeftPoints.Count)
					{
						do
						{
							item = ridgeArcOutSideLeftPoints[i];
							double value2 = Math.Point.Valvavan(item - point, shapeOfLower.Normal);
							if (value2 > tangentHeight)
							{
								break;
							}
							result.Add(item);
							i++;
						}
						while (i < ridgeArcOutSideLeftPoints.Count);
					}
				}
				result.Add(rhs3);
			}
			Math.Point vector18 = shapeOfLower.Vector * widthOfUpper * 0.5;
			result.Add(start - vector18);
			if (straightOfUpper != 0.0)
			{
				Math.Point vector19 = shapeOfLower.Vector * widthOfUpper * 0.5;
				result.Add(centerOfUpper - vector19);
			}
			if (!straight && !blnLeftExtend)
			{
				item2 = ridgeArcOutSideLeft.S;
				slantingStartPoint = item2;
			}
			else
			{
				item3 = shapeOfLower.Left;
				slantingStartPoint = item3;
			}
			// With start 250 above the lower centre along Normal, slantingEndPoint becomes Left +
			// Normal*250.
			startHeight = Math.Point.Valvavan(start - shapeOfLower.Center, shapeOfLower.Normal);
			Math.Point vector20 = shapeOfLower.Normal * startHeight;
			item4 = shapeOfLower.Left + vector20;
			slantingEndPoint = item4;
			return result;
		}
	}
}
