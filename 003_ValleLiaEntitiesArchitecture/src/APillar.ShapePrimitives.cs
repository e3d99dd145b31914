/*
 * Builds the single drawing primitive for a pillar segment that a viewport has clipped, as a
 * cylinder, a leaning box or an H-steel section, for either a width-wise or a height-wise offset.
 * Each method copies the pillar's pen, hatch, paint and CG colour, derives the end angles from
 * theta and the pillar's CutAngle (ignored when noCutFlag is set), and builds the shape from the
 * pillar's Width, Height and axis vectors. It then corrects the tilted end, depending on whether
 * the clip moved the line's end point (IsNotChangeE or IsChangeE). Every method adds exactly one
 * primitive to prims.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;

namespace ValleLia.Entities.Architecture
{
	public partial class APillar : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyRadiusOfCircle, IModifyOnPlane, IModifyAngle, IRouteInfomation, IBaseFloorName, IBeamPenetrationAreaTarget
	{
		/// <summary>
		/// Builds a cylinder whose lower end is centred on clipBasePoint, with radius half the
		/// pillar width and depth equal to length; the lower end's angle comes from theta and the
		/// upper end's from theta plus the cut angle.
		/// </summary>
		protected void GetPrimitives_Cylinder_OffsetOfWidth(PrimitiveList prims, ViewportClipBox.ClipLineResult clipLineResult, Point clipBasePoint, Line clipDispLine, Point primNormal, Point primVector, double length, double clipDepth, double clipOffsetOfWidth, double theta, bool noCutFlag)
		{
			// upperTilt is the extra tilt of the upper end in degrees; zero means both ends are parallel
			// and no length correction is applied below.
			double upperTilt = this.CutAngle;
			if (noCutFlag)
			{
				upperTilt = 0.0;
			}
			// The end angles are set in degrees, the same unit as CutAngle, so theta is converted
			// first.
			double lowerAngle = Angle.ToDegree(theta);
			CylinderPenne cylinderPenne = new CylinderPenne();
			cylinderPenne.ShapeOfLower.Center = clipBasePoint;
			cylinderPenne.ShapeOfLower.Radius = this.Width * 0.5;
			cylinderPenne.Depth = length;
			cylinderPenne.ShapeOfLower.Vector = primVector;
			cylinderPenne.ShapeOfLower.Normal = primNormal;
			cylinderPenne.AngleOfLower = lowerAngle;
			// Example: theta 0 and CutAngle 10 give a lower angle of 0 and an upper angle of 10.
			cylinderPenne.AngleOfUpper = lowerAngle + upperTilt;
			cylinderPenne.PenColor = this.PenColor;
			cylinderPenne.PenPattern = this.PenPattern;
			cylinderPenne.PenWidth = this.PenWidth;
			cylinderPenne.HatchStyle = this.HatchStyle;
			cylinderPenne.HatchPitch = this.HatchPitch;
			cylinderPenne.HatchWidth = this.HatchWidth;
			((Primitive)cylinderPenne).Paint = this.Paint;
			cylinderPenne.CGColor = this.CGColor;
			// A tilted upper end makes one side of the cylinder longer than length. The excess is
			// measured between the edge points of the two end ellipses on the side the tilt
			// raises: +Vector for a positive tilt, -Vector for a negative one.
			bool hasCut = upperTilt != 0.0;
			if (hasCut)
			{
				double longSideExcess;
				if (upperTilt > 0.0)
				{
					Point point = cylinderPenne.ShapeOfUpperEllipse.Center + cylinderPenne.ShapeOfUpperEllipse.Vector * cylinderPenne.ShapeOfUpperEllipse.XRadius;
					Point point2 = cylinderPenne.ShapeOfLowerEllipse.Center + cylinderPenne.ShapeOfLowerEllipse.Vector * cylinderPenne.ShapeOfLowerEllipse.XRadius;
					longSideExcess = point.Distance(point2) - length;
				}
				else
				{
					Point point = cylinderPenne.ShapeOfUpperEllipse.Center + -cylinderPenne.ShapeOfUpperEllipse.Vector * cylinderPenne.ShapeOfUpperEllipse.XRadius;
					Point point2 = cylinderPenne.ShapeOfLowerEllipse.Center + -cylinderPenne.ShapeOfLowerEllipse.Vector * cylinderPenne.ShapeOfLowerEllipse.XRadius;
					longSideExcess = point.Distance(point2) - length;
				}
				// If the clip left the end point in place, the tilted end stays and the depth is
				// cut by the excess, so the long side measures exactly length. Otherwise the tilt
				// is removed and the upper end is parallel to the lower one again (in the example
				// above, the upper angle goes back from 10 to 0).
				bool endKept = clipLineResult.IsNotChangeE();
				if (endKept)
				{
					cylinderPenne.Depth -= longSideExcess;
				}
				else
				{
					cylinderPenne.AngleOfUpper -= upperTilt;
				}
			}
			prims.Add(cylinderPenne);
			// Keeps this pillar reachable by the garbage collector until the primitive has been
			// built and added.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds an H-shaped steel section for a width-wise cut. lowerAngle is the lower end's angle in
		/// degrees, upperAngle the upper end's angle including the cut angle unless noCutFlag is set.
		/// </summary>
		protected void GetPrimitives_HType_OffsetOfWidth(PrimitiveList prims, ViewportClipBox.ClipLineResult clipLineResult, Point clipBasePoint, Line clipDispLine, Point primNormal, Point primVector, double length, double clipDepth, double clipOffsetOfWidth, double theta, bool noCutFlag)
		{
			double lowerAngle = Angle.ToDegree(theta);
			double upperAngle = lowerAngle;
			bool applyCut = !noCutFlag;
			if (applyCut)
			{
				upperAngle = this.CutAngle + lowerAngle;
			}
			SteelOfHType steelOfHType = new SteelOfHType();
			// The base point is offset by half of clipDepth along Normal, half of Height along
			// YVector and half of clipOffsetOfWidth along Vector from clipBasePoint.
			Point point = this.Normal * clipDepth / 2.0;
			Point point2 = this.YVector * this.Height / 2.0;
			Point second = this.Vector * clipOffsetOfWidth / 2.0;
			Point basePoint = clipBasePoint + second + point2 + point;
			steelOfHType.BasePoint = basePoint;
			steelOfHType.HeightA = this.Height;
			// Example: theta 30°, Width 200 and length 1000 give HeightB ≈ 173.2 and Depth 100 +
			// 1000 = 1100. The edge checks further down trim the extra depth again.
			steelOfHType.HeightB = System.Math.Cos(theta) * this.Width;
			steelOfHType.Depth = System.Math.Abs(System.Math.Sin(theta)) * this.Width + length;
			steelOfHType.Vector = primVector;
			steelOfHType.Normal = primNormal;
			steelOfHType.ThicknessA = this.FlangeThickness;
			steelOfHType.ThicknessB = this.WebThickness;
			steelOfHType.PenColor = this.PenColor;
			steelOfHType.PenPattern = this.PenPattern;
			steelOfHType.PenWidth = this.PenWidth;
			steelOfHType.HatchStyle = this.HatchStyle;
			steelOfHType.HatchPitch = this.HatchPitch;
			steelOfHType.HatchWidth = this.HatchWidth;
			((Primitive)steelOfHType).Paint = this.Paint;
			steelOfHType.CGColor = this.CGColor;
			steelOfHType.HaveBrokenLine = this.HaveBrokenLine;
			// A flat lower end gets no cut. Otherwise the angle's magnitude is stored and its sign
			// picks the corner: negative gives LeftBottom, positive gives RightBottom. The upper
			// end below uses the opposite mapping.
			bool lowerFlat = lowerAngle == 0.0;
			if (lowerFlat)
			{
				steelOfHType.CutTypeOfLower = SteelOfHType.CutTypeFlag.None;
			}
			else
			{
				bool lowerNegative = lowerAngle < 0.0;
				if (lowerNegative)
				{
					steelOfHType.CutAngleOfLower = -lowerAngle;
					steelOfHType.CutTypeOfLower = SteelOfHType.CutTypeFlag.LeftBottom;
				}
				else
				{
					steelOfHType.CutAngleOfLower = lowerAngle;
					steelOfHType.CutTypeOfLower = SteelOfHType.CutTypeFlag.RightBottom;
				}
			}
			// Edges is read here with only the lower cut set. It is read again only when the upper
			// end is cut, so a flat upper end keeps this earlier set of edges.
			PointArray edges = steelOfHType.Edges;
			bool upperFlat = upperAngle == 0.0;
			if (upperFlat)
			{
				steelOfHType.CutTypeOfUpper = SteelOfHType.CutTypeFlag.None;
			}
			else
			{
				bool upperNegative = upperAngle < 0.0;
				if (upperNegative)
				{
					steelOfHType.CutAngleOfUpper = -upperAngle;
					steelOfHType.CutTypeOfUpper = SteelOfHType.CutTypeFlag.RightBottom;
				}
				else
				{
					steelOfHType.CutAngleOfUpper = upperAngle;
					steelOfHType.CutTypeOfUpper = SteelOfHType.CutTypeFlag.LeftBottom;
				}
				// When a cut angle exists but the clip moved the end point, the upper end copies
				// the lower end's cut and drops CutAngle. Example: lowerAngle 15 and CutAngle 10
				// first give an upper angle of 25 (LeftBottom), which this resets to 15, still
				// LeftBottom.
				bool endMoved = this.CutAngle != 0.0 && clipLineResult.IsChangeE();
				if (endMoved)
				{
					bool lowerFlat2 = lowerAngle == 0.0;
					if (lowerFlat2)
					{
						steelOfHType.CutAngleOfUpper = lowerAngle;
						steelOfHType.CutTypeOfUpper = SteelOfHType.CutTypeFlag.None;
					}
					else
					{
						bool lowerNegative2 = lowerAngle < 0.0;
						if (lowerNegative2)
						{
							steelOfHType.CutAngleOfUpper = -lowerAngle;
							steelOfHType.CutTypeOfUpper = SteelOfHType.CutTypeFlag.RightBottom;
						}
						else
						{
							steelOfHType.CutAngleOfUpper = lowerAngle;
							steelOfHType.CutTypeOfUpper = SteelOfHType.CutTypeFlag.LeftBottom;
						}
					}
				}
				edges = steelOfHType.Edges;
			}
			// If the distance between these two edge points exceeds length, the depth is reduced
			// by the excess and BasePoint moves back along Normal by half of it. Example: 1100
			// against 1000 cuts Depth by 100 and moves BasePoint by 50.
			Point point3 = edges[18];
			Point point4 = edges[6];
			double edgeLength = point4.Distance(point3);
			bool tooLong = edgeLength > length;
			if (tooLong)
			{
				double extra = edgeLength - length;
				steelOfHType.Depth -= extra;
				Point point5 = steelOfHType.Normal * extra / 2.0;
				steelOfHType.BasePoint -= point5;
			}
			// This second pair is checked against the same edges array, so both trims can apply
			// and they add up.
			Point point6 = edges[19];
			Point point7 = edges[7];
			edgeLength = point7.Distance(point6);
			bool tooLong2 = edgeLength > length;
			if (tooLong2)
			{
				double excess2 = edgeLength - length;
				steelOfHType.Depth -= excess2;
				Point point8 = steelOfHType.Normal * excess2 / 2.0;
				steelOfHType.BasePoint -= point8;
			}
			prims.Add(steelOfHType);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds a leaning box. Its lower face lies in the plane spanned by primNormal and
		/// primVector, with face width length and face height Width. The face Vector is primNormal
		/// and the face Normal is primVector, the reverse of how the cylinder uses them.
		/// </summary>
		protected void GetPrimitives_Cube_OffsetOfHeight(PrimitiveList prims, ViewportClipBox.ClipLineResult clipLineResult, Point clipBasePoint, Line clipDispLine, Point primNormal, Point primVector, double length, double clipDepth, double clipOffsetOfHeight, double theta, bool noCutFlag)
		{
			double upperTilt = this.CutAngle;
			if (noCutFlag)
			{
				upperTilt = 0.0;
			}
			CubeLean cubeLean = new CubeLean();
			Point point = this.Normal * clipDepth / 2.0;
			// The face centre sits half of (Height + clipOffsetOfHeight) along YVector and half of
			// clipDepth along Normal from clipBasePoint.
			Point point2 = this.YVector * (this.Height + clipOffsetOfHeight) / 2.0;
			Point center = clipBasePoint + point2 + point;
			cubeLean.ShapeOfLower.Center = center;
			cubeLean.ShapeOfLower.Width = length;
			cubeLean.ShapeOfLower.Height = this.Width;
			// Depth is the height projected by theta, and OffsetOfXVector shears the upper face
			// sideways. Example: theta 30° and Height 400 give Depth ≈ 346.4 and OffsetOfXVector
			// -200.
			cubeLean.Depth = System.Math.Cos(theta) * this.Height;
			cubeLean.ShapeOfLower.Vector = primNormal;
			cubeLean.ShapeOfLower.Normal = primVector;
			cubeLean.WidthOfUpper = length;
			cubeLean.HeightOfUpper = this.Width;
			cubeLean.PenColor = this.PenColor;
			cubeLean.PenPattern = this.PenPattern;
			cubeLean.PenWidth = this.PenWidth;
			cubeLean.HatchStyle = this.HatchStyle;
			cubeLean.HatchPitch = this.HatchPitch;
			cubeLean.HatchWidth = this.HatchWidth;
			((Primitive)cubeLean).Paint = this.Paint;
			cubeLean.CGColor = this.CGColor;
			double negHeight = -this.Height;
			cubeLean.OffsetOfXVector = System.Math.Sin(theta) * negHeight;
			cubeLean.OffsetOfYVector = 0.0;
			// The box is trimmed only when there is a cut and the clip left the end point in
			// place. A moved end keeps the untrimmed box.
			bool hasCut = upperTilt != 0.0;
			if (hasCut)
			{
				bool positiveCut = upperTilt > 0.0;
				if (positiveCut)
				{
					bool endKept = clipLineResult.IsNotChangeE();
					if (endKept)
					{
						// The cut direction is -YVector turned about Vector by the tilt.
						// Plane.Project uses it with the lower face's edge 1, and the distance
						// from the result to the upper face's edge 1 is the amount to trim.
						Point point3 = -this.YVector;
						Point vector = this.Vector;
						point3.RotateV(vector, upperTilt);
						Point edge = cubeLean.ShapeOfLower.get_Edge(1);
						Point point4 = Plane.Project(cubeLean.ShapeOfUpper.Center, cubeLean.ShapeOfLower.Normal, edge, point3);
						Point edge2 = cubeLean.ShapeOfUpper.get_Edge(1);
						double trim = point4.Distance(edge2);
						// The upper face is narrowed by the trim. OffsetOfXVector drops by half
						// the trim so that the upper face is narrowed from one side only.
						cubeLean.WidthOfUpper -= trim;
						cubeLean.OffsetOfXVector -= trim * 0.5;
					}
				}
				else
				{
					bool endKept2 = clipLineResult.IsNotChangeE();
					if (endKept2)
					{
						// For a negative tilt the roles swap: the upper face's edge 1 is projected
						// toward the lower face, and the lower face is trimmed instead.
						Point point5 = -this.YVector;
						Point vector2 = this.Vector;
						point5.RotateV(vector2, upperTilt);
						Point edge3 = cubeLean.ShapeOfUpper.get_Edge(1);
						Point point6 = Plane.Project(cubeLean.ShapeOfLower.Center, cubeLean.ShapeOfLower.Normal, edge3, point5);
						Point edge4 = cubeLean.ShapeOfLower.get_Edge(1);
						double trim2 = point6.Distance(edge4);
						// The lower face is narrowed and its centre moves back half the trim along
						// its Vector. OffsetOfXVector rises by half the trim, so the upper face
						// stays where it was.
						cubeLean.ShapeOfLower.Width -= trim2;
						Point second = cubeLean.ShapeOfLower.Vector * trim2 / 2.0;
						cubeLean.ShapeOfLower.Center -= second;
						cubeLean.OffsetOfXVector += trim2 * 0.5;
					}
				}
			}
			prims.Add(cubeLean);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same as the width-wise cylinder but with the signs mirrored. The lower angle is minus
		/// theta in degrees and the upper angle subtracts the tilt, so theta 0 with CutAngle 10
		/// gives 0 and -10.
		/// </summary>
		protected void GetPrimitives_Cylinder_OffsetOfHeight(PrimitiveList prims, ViewportClipBox.ClipLineResult clipLineResult, Point clipBasePoint, Line clipDispLine, Point primNormal, Point primVector, double length, double clipDepth, double clipOffsetOfHeight, double theta, bool noCutFlag)
		{
			double upperTilt = this.CutAngle;
			if (noCutFlag)
			{
				upperTilt = 0.0;
			}
			double lowerAngle;
			double thetaDegrees = Angle.ToDegree(theta);
			CylinderPenne cylinderPenne = new CylinderPenne();
			cylinderPenne.ShapeOfLower.Center = clipBasePoint;
			cylinderPenne.ShapeOfLower.Radius = this.Width * 0.5;
			cylinderPenne.Depth = length;
			cylinderPenne.ShapeOfLower.Vector = primVector;
			cylinderPenne.ShapeOfLower.Normal = primNormal;
			lowerAngle = -thetaDegrees;
			cylinderPenne.AngleOfLower = lowerAngle;
			cylinderPenne.AngleOfUpper = lowerAngle - upperTilt;
			cylinderPenne.PenColor = this.PenColor;
			cylinderPenne.PenPattern = this.PenPattern;
			cylinderPenne.PenWidth = this.PenWidth;
			cylinderPenne.HatchStyle = this.HatchStyle;
			cylinderPenne.HatchPitch = this.HatchPitch;
			cylinderPenne.HatchWidth = this.HatchWidth;
			((Primitive)cylinderPenne).Paint = this.Paint;
			cylinderPenne.CGColor = this.CGColor;
			bool hasCut = upperTilt != 0.0;
			if (hasCut)
			{
				double overshoot;
				// The excess is measured on the opposite side from the width-wise version: -Vector
				// for a positive tilt, +Vector for a negative one.
				if (upperTilt > 0.0)
				{
					Point point = cylinderPenne.ShapeOfUpperEllipse.Center + -cylinderPenne.ShapeOfUpperEllipse.Vector * cylinderPenne.ShapeOfUpperEllipse.XRadius;
					Point point2 = cylinderPenne.ShapeOfLowerEllipse.Center + -cylinderPenne.ShapeOfLowerEllipse.Vector * cylinderPenne.ShapeOfLowerEllipse.XRadius;
					overshoot = point.Distance(point2) - length;
				}
				else
				{
					Point point = cylinderPenne.ShapeOfUpperEllipse.Center + cylinderPenne.ShapeOfUpperEllipse.Vector * cylinderPenne.ShapeOfUpperEllipse.XRadius;
					Point point2 = cylinderPenne.ShapeOfLowerEllipse.Center + cylinderPenne.ShapeOfLowerEllipse.Vector * cylinderPenne.ShapeOfLowerEllipse.XRadius;
					overshoot = point.Distance(point2) - length;
				}
				bool endKept = clipLineResult.IsNotChangeE();
				if (endKept)
				{
					cylinderPenne.Depth -= overshoot;
				}
				else
				{
					// Adding the tilt back undoes its earlier subtraction, leaving the upper end
					// parallel to the lower one.
					cylinderPenne.AngleOfUpper += upperTilt;
				}
			}
			prims.Add(cylinderPenne);
			GC.KeepAlive(this);
		}

		protected void GetPrimitives_HType_OffsetOfHeight(PrimitiveList prims, ViewportClipBox.ClipLineResult clipLineResult, Point clipBasePoint, Line clipDispLine, Point primNormal, Point primVector, double length, double clipDepth, double clipOffsetOfHeight, double theta, bool noCutFlag)
		{
			double lowerAngle = Angle.ToDegree(theta);
			double upperAngle = lowerAngle;
			bool applyCut = !noCutFlag;
			if (applyCut)
			{
				upperAngle = this.CutAngle + lowerAngle;
			}
			SteelOfHType steelOfHType = new SteelOfHType();
			Point normal = this.Normal;
			double projectedHeight = System.Math.Cos(theta) * this.Height;
			// The base offsets take theta into account. Along Normal the offset is (clipDepth -
			// sin θ·cos θ·Height)/2, and along YVector it is (cos²θ·Height +
			// clipOffsetOfHeight)/2. At theta 0 these become clipDepth/2 and (Height +
			// clipOffsetOfHeight)/2.
			Point point = normal * (clipDepth - System.Math.Sin(theta) * projectedHeight) / 2.0;
			Point yVector = this.YVector;
			double projectedHeight2 = System.Math.Cos(theta) * this.Height;
			Point point2 = yVector * (System.Math.Cos(theta) * projectedHeight2 + clipOffsetOfHeight) / 2.0;
			Point basePoint = clipBasePoint + point2 + point;
			steelOfHType.BasePoint = basePoint;
			// Here the projected height becomes HeightA and the full Width becomes HeightB. Depth
			// gains |sin θ|·Height, and the edge checks trim it back.
			steelOfHType.HeightA = System.Math.Cos(theta) * this.Height;
			steelOfHType.HeightB = this.Width;
			steelOfHType.Depth = System.Math.Abs(System.Math.Sin(theta)) * this.Height + length;
			Point vector = this.Vector;
			// The section's Vector is the pillar's own Vector rather than primVector.
			steelOfHType.Vector = vector;
			steelOfHType.Normal = primNormal;
			steelOfHType.ThicknessA = this.FlangeThickness;
			steelOfHType.ThicknessB = this.WebThickness;
			steelOfHType.PenColor = this.PenColor;
			steelOfHType.PenPattern = this.PenPattern;
			steelOfHType.PenWidth = this.PenWidth;
			steelOfHType.HatchStyle = this.HatchStyle;
			steelOfHType.HatchPitch = this.HatchPitch;
			steelOfHType.HatchWidth = this.HatchWidth;
			((Primitive)steelOfHType).Paint = this.Paint;
			steelOfHType.CGColor = this.CGColor;
			steelOfHType.HaveBrokenLine = this.HaveBrokenLine;
			// The height-wise section uses the Top corners. A negative lower angle gives RightTop
			// and a positive one gives LeftTop, and the upper end again uses the opposite mapping.
			bool lowerFlat = lowerAngle == 0.0;
			if (lowerFlat)
			{
				steelOfHType.CutTypeOfLower = SteelOfHType.CutTypeFlag.None;
			}
			else
			{
				bool lowerNegative = lowerAngle < 0.0;
				if (lowerNegative)
				{
					steelOfHType.CutAngleOfLower = -lowerAngle;
					steelOfHType.CutTypeOfLower = SteelOfHType.CutTypeFlag.RightTop;
				}
				else
				{
					steelOfHType.CutAngleOfLower = lowerAngle;
					steelOfHType.CutTypeOfLower = SteelOfHType.CutTypeFlag.LeftTop;
				}
			}
			PointArray edges = steelOfHType.Edges;
			bool upperFlat = upperAngle == 0.0;
			if (upperFlat)
			{
				steelOfHType.CutTypeOfUpper = SteelOfHType.CutTypeFlag.None;
			}
			else
			{
				bool upperNegative = upperAngle < 0.0;
				if (upperNegative)
				{
					steelOfHType.CutAngleOfUpper = -upperAngle;
					steelOfHType.CutTypeOfUpper = SteelOfHType.CutTypeFlag.LeftTop;
				}
				else
				{
					steelOfHType.CutAngleOfUpper = upperAngle;
					steelOfHType.CutTypeOfUpper = SteelOfHType.CutTypeFlag.RightTop;
				}
				// As in the width-wise version, a moved end point makes the upper end copy the
				// lower end's cut, here with Top corners.
				bool endMoved = this.CutAngle != 0.0 && clipLineResult.IsChangeE();
				if (endMoved)
				{
					bool lowerFlat2 = lowerAngle == 0.0;
					if (lowerFlat2)
					{
						steelOfHType.CutAngleOfUpper = lowerAngle;
						steelOfHType.CutTypeOfUpper = SteelOfHType.CutTypeFlag.None;
					}
					else
					{
						bool lowerNegative2 = lowerAngle < 0.0;
						if (lowerNegative2)
						{
							steelOfHType.CutAngleOfUpper = -lowerAngle;
							steelOfHType.CutTypeOfUpper = SteelOfHType.CutTypeFlag.LeftTop;
						}
						else
						{
							steelOfHType.CutAngleOfUpper = lowerAngle;
							steelOfHType.CutTypeOfUpper = SteelOfHType.CutTypeFlag.RightTop;
						}
					}
				}
				edges = steelOfHType.Edges;
			}
			// The same depth trimming as the width-wise version, applied to the edge pairs 13/1
			// and 18/6, both measured against the same edges array.
			Point point3 = edges[13];
			Point point4 = edges[1];
			double edgeLength = point4.Distance(point3);
			bool tooLong = edgeLength > length;
			if (tooLong)
			{
				double excess = edgeLength - length;
				steelOfHType.Depth -= excess;
				Point point5 = steelOfHType.Normal * excess / 2.0;
				steelOfHType.BasePoint -= point5;
			}
			Point point6 = edges[18];
			Point point7 = edges[6];
			edgeLength = point7.Distance(point6);
			bool tooLong2 = edgeLength > length;
			if (tooLong2)
			{
				double excess2 = edgeLength - length;
				steelOfHType.Depth -= excess2;
				Point point8 = steelOfHType.Normal * excess2 / 2.0;
				steelOfHType.BasePoint -= point8;
			}
			prims.Add(steelOfHType);
			GC.KeepAlive(this);
		}
	}
}
