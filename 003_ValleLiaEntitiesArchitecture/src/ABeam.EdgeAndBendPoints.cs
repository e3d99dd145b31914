/*
 * Derives a beam's lower-face corners, haunch bend points and interpolated edge points from its
 * upper-face points, the Normal, Vector and YVector directions and its shape flags. Lower corners
 * are upper corners moved back along Normal by a depth picked by shape. The Bend and Bend2 points
 * place haunch ends HaunchLength1 or HaunchLength2 in from each end, and the OfUpper variants lift
 * those points back along Normal. The get_OnLine methods interpolate along edges built from these
 * points; for arc beams they rebuild a circle from Length and OffsetOfArc. Every member is a
 * getter with no stored state, so results follow the base properties at call time.
 */
using System;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Databases;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Arc = ValleLia.Math.Arc;

namespace ValleLia.Entities.Architecture
{
	public partial class ABeam : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyAngle,
		IModifyTilt, IRoute, IRouteInfomation, IFrameRoute, IFrameArcRoute, IBaseFloorName, IBeamPenetrationAreaTarget, IBeamNumber, IBeamUnderDistance, IFireCompartmentArchitecture
	{
		/// <summary>
		/// 由基準點推導出的梁底 右上
		/// </summary>
		public Point RightTopPointOfLower
		{
			// The branch order matters: the arc test wins over everything, and the offset-of-back
			// test wins over the cut and haunch tests. Only the haunch cases use Back2 instead of
			// BackOfBeam as the depth.
			get
			{
				if (this.IsShapeArc())
				{
					return this.RightTopPointOfUpper - this.Normal * this.BackOfBeam;
				}
				else if (this.IsShapeOffsetOfBack())
				{
					// Inside the offset-of-back case, a right haunch uses the haunch depth with
					// offset (Back2WithOffsetOfBack); otherwise the plain beam depth with offset
					// is used.
					if (this.IsShapeRightHaunch())
					{

						return this.RightTopPointOfUpper - this.Normal * this.Back2WithOffsetOfBack;
					}
					else
					{
						return this.RightTopPointOfUpper - this.Normal * this.BackOfBeamWithOffsetOfBack;
					}
				}
				else if (this.IsShapeRightCut())
				{
					return this.RightTopPointOfUpper - this.Normal * this.BackOfBeam;
				}
				else if (this.IsShapeRightHaunch())
				{

					return this.RightTopPointOfUpper - this.Normal * this.Back2;
				}
				else
				{
					return this.RightTopPointOfUpper - this.Normal * this.BackOfBeam;
				}
			}
		}
		/// <summary>
		/// 由基準點推導出的梁底 右下
		/// </summary>
		public Point RightBottomPointOfLower
		{
			// Same branch order and depth choice as RightTopPointOfLower, applied to the bottom
			// corner, so the two right lower corners always share one depth.
			get
			{
				if (this.IsShapeArc())
				{
					return this.RightBottomPointOfUpper - this.Normal * this.BackOfBeam;
				}
				else if (this.IsShapeOffsetOfBack())
				{
					if (this.IsShapeRightHaunch())
					{
						return this.RightBottomPointOfUpper - this.Normal * this.Back2WithOffsetOfBack;
					}
					else
					{
						return this.RightBottomPointOfUpper - this.Normal * this.BackOfBeamWithOffsetOfBack;
					}
				}
				else if (this.IsShapeRightCut())
				{
					return this.RightBottomPointOfUpper - this.Normal * this.BackOfBeam;
				}
				else if (this.IsShapeRightHaunch())
				{
					return this.RightBottomPointOfUpper - this.Normal * this.Back2;
				}
				else
				{
					return this.RightBottomPointOfUpper - this.Normal * this.BackOfBeam;
				}
			}
		}

		/// <summary>
		/// Point on the right end edge of the upper face, interpolating from the right bottom
		/// corner toward the right top corner.
		/// </summary>
		public Point get_OnLineRightOfUpperPoint(double interpolater)
		{
			return Line.Lerp(this.RightBottomPointOfUpper, this.RightTopPointOfUpper, interpolater);
		}
		/// <summary>
		/// 直線梁上線點(是右上到左上)
		/// 圓弧梁上圓弧點
		/// </summary>
		/// <param name="interpolater"></param>
		/// <returns></returns>
		public Point get_OnLineTopOfUpperPoint(double interpolater)
		{
			if (this.IsShapeArc())
			{
				// For arc beams, half the chord (Length / 2) and the rise OffsetOfArc give the
				// half-sweep angle. Example: Length 10 and OffsetOfArc 2 give atan2(5, 2) ≈ 1.190
				// and sweepAngle ≈ π − 2.381 ≈ 0.761 rad.
				var a = this.Length * 0.5;
				var sweepAngle = System.Math.PI - System.Math.Atan2(a, this.OffsetOfArc) * 2;

				var b = this.Length * 0.5;
				// The radius is half-chord over the sine of the half-sweep. Continuing the
				// example: 5 / sin(0.761) ≈ 5 / 0.690 ≈ 7.25, which matches (5² + 2²) / (2·2).
				var radius = b / System.Math.Sin(sweepAngle);
				// The center lies radius − OffsetOfArc behind BasePoint along YVector (7.25 − 2 =
				// 5.25 in the example), so the arc's apex sits OffsetOfArc ahead of BasePoint.
				var diffYVector = this.YVector * (radius - this.OffsetOfArc);

				var centerPoint = this.BasePoint - diffYVector;
				// The arc starts at angle 0 on the direction from the center to the right upper
				// point, so interpolation begins at the right end.
				var vector = (this.RightPointOfUpper - centerPoint).UnitVector();

				// A negative OffsetOfArc bends the arc the other way, so the normal is flipped to
				// keep the sweep turning from the right end toward the left.
				var normal = (this.OffsetOfArc < 0.0) ? -this.Normal : this.Normal;
				// The arc sweeps twice the half-angle, and Abs keeps it positive when a negative
				// OffsetOfArc makes sweepAngle negative. With OffsetOfArc equal to half the
				// Length, the half-angle is π/2, which gives a 180-degree semicircle.
				var sweepAngleInDegree = System.Math.Abs(Angle.ToDegree(sweepAngle * 2));

				// The radius is measured from the rebuilt center to TopPointOfUpper, not taken
				// from the computed radius value. For this edge the arc therefore passes through
				// that point.
				var arc = new Arc
				{
					Center = centerPoint,
					Vector = vector,
					Normal = normal,
					StartAngle = 0.0,
					SweepAngle = sweepAngleInDegree,
					Radius = this.TopPointOfUpper.Distance(centerPoint)
				};

				return arc.GetPointInCircumference(interpolater);
			}
			else
			{
				// For straight beams the top edge runs between the Bend2 points lifted to the
				// upper face (right to left, as the summary states). It therefore stops at the
				// haunch ends rather than at the beam corners.
				var leftTopPointOfBendOfUpper = this.LeftTopPointOfBend2OfUpper;

				return Line.Lerp(this.RightTopPointOfBend2OfUpper, leftTopPointOfBendOfUpper, interpolater);
			}
		}
		public Point get_OnLineLeftOfUpperPoint(double interpolater)
		{
			// Interpolates along the left end edge of the upper face, from the left top corner to
			// the left bottom corner.
			var rightBottomPointOfUpper = this.LeftBottomPointOfUpper;
			return Line.Lerp(this.LeftTopPointOfUpper, rightBottomPointOfUpper, interpolater);
		}
		public Point get_OnLineBottomOfUpperPoint(double interpolater)
		{
			// Same circle as the top edge, but it starts from the left upper point, uses the
			// opposite normal and takes BottomPointOfUpper for the radius. It traces the other
			// side of the beam width, starting from the left end.
			if (this.IsShapeArc())
			{
				var a = this.Length * 0.5;
				var sweepAngle = System.Math.PI - System.Math.Atan2(a, this.OffsetOfArc) * 2;

				var b = this.Length * 0.5;
				var radius = b / System.Math.Sin(sweepAngle);
				var diffYVector = this.YVector * (radius - this.OffsetOfArc);

				var centerPoint = this.BasePoint - diffYVector;
				var vector = (this.LeftPointOfUpper - centerPoint).UnitVector();
				var normal = (this.OffsetOfArc < 0.0) ? this.Normal : -this.Normal;
				var sweepAngleInDegree = System.Math.Abs(Angle.ToDegree(sweepAngle * 2));

				var arc = new Arc
				{
					Center = centerPoint,
					Vector = vector,
					Normal = normal,
					StartAngle = 0.0,
					SweepAngle = sweepAngleInDegree,
					Radius = this.BottomPointOfUpper.Distance(centerPoint)
				};

				return arc.GetPointInCircumference(interpolater);
			}
			else
			{
				// The straight bottom edge runs from the left Bend2-on-upper point to the right
				// one, so its direction is the reverse of the top edge.
				var leftTopPointOfBendOfUpper = this.RightBottomPointOfBend2OfUpper;

				return Line.Lerp(this.LeftBottomPointOfBend2OfUpper, leftTopPointOfBendOfUpper, interpolater);
			}
		}

		/// <summary>
		/// Point on the right end edge of the lower face. It interpolates from
		/// RightBottomPointOfLower toward RightTopPointOfLower, so it inherits their
		/// shape-dependent depth.
		/// </summary>
		public Point get_OnLineRightOfLowerPoint(double interpolater)
		{
			var rightTopPointOfLower = this.RightTopPointOfLower;

			return Line.Lerp(this.RightBottomPointOfLower, rightTopPointOfLower, interpolater);
		}
		/// <summary>
		/// 直線梁下線點(是右上到左上)
		/// 圓弧梁下圓弧點
		/// </summary>
		/// <param name="interpolater"></param>
		/// <returns></returns>
		public Point get_OnLineTopOfLowerPoint(double interpolater)
		{
			// The lower arc reuses the upper top-arc setup and only shifts the center.
			if (this.IsShapeArc())
			{
				var a = this.Length * 0.5;
				var sweepAngle = System.Math.PI - System.Math.Atan2(a, this.OffsetOfArc) * 2;

				var b = this.Length * 0.5;
				var radius = b / System.Math.Sin(sweepAngle);
				var diffYVector = this.YVector * (radius - this.OffsetOfArc);

				var centerPoint = this.BasePoint - diffYVector;
				var vector = (this.RightPointOfUpper - centerPoint).UnitVector();
				var normal = (this.OffsetOfArc < 0.0) ? -this.Normal : this.Normal;
				var sweepAngleInDegree = System.Math.Abs(Angle.ToDegree(sweepAngle * 2));

				// The whole circle is moved back by BackOfBeam along Normal. Radius and start
				// direction are still measured from the unshifted center, so the lower arc is a
				// parallel copy of the upper one, BackOfBeam below it.
				var diff = this.Normal * this.BackOfBeam;
				var offsetCenterPoint = centerPoint - diff;

				var arc = new Arc
				{
					Center = offsetCenterPoint,
					Vector = vector,
					Normal = normal,
					StartAngle = 0.0,
					SweepAngle = sweepAngleInDegree,
					Radius = this.TopPointOfUpper.Distance(centerPoint)
				};

				return arc.GetPointInCircumference(interpolater);
			}
			else
			{
				// The straight lower top edge runs between the Bend2 points themselves, not their
				// upper-face lifts.
				var leftTopPointOfBendOfLower = this.LeftTopPointOfBend2;

				return Line.Lerp(this.RightTopPointOfBend2, leftTopPointOfBendOfLower, interpolater);
			}
		}
		/// <summary>
		/// Interpolates along the left end edge of the lower face, from its top corner to its
		/// bottom corner.
		/// </summary>
		public Point get_OnLineLeftOfLowerPoint(double interpolater)
		{
			var rightBottomPointOfLower = this.LeftBottomPointOfLower;

			return Line.Lerp(this.LeftTopPointOfLower, rightBottomPointOfLower, interpolater);
		}

		/// <summary>
		/// Lower-face point where the left haunch meets the beam bottom. Arc beams, left cuts, and
		/// beams without a left haunch fall back to the lower corner itself.
		/// </summary>
		public Point LeftTopPointOfBend
		{
			get
			{
				if (this.IsShapeArc())
					return this.LeftTopPointOfLower;

				double diffHaunchLength;
				if (this.IsShapeOffsetOfBack())
				{
					if (this.IsShapeLeftHaunch())
					{
						// In offset-of-back beams the beam depth changes linearly over the Length,
						// so the change across the haunch is scaled by the same ratio. Example:
						// OffsetOfBack 100, Length 5000 and HaunchLength1 1000 give a ratio of
						// 0.02 and a diffHaunchLength of 20.
						var offsetOfBackRatio = this.OffsetOfBack / this.Length;
						diffHaunchLength = this.HaunchLength1 * offsetOfBackRatio;

						// Haunch styles other than Haunch and LevelHaunch start from the upper
						// corner and drop by the haunch depth (Back1 variants). Haunch and
						// LevelHaunch instead start from the center line plus half the breadth and
						// drop by the beam depth.
						if (this.HaunchStyle1 != HaunchStyle.Haunch && this.HaunchStyle1 != HaunchStyle.LevelHaunch)
						{
							// On the left side the scaled difference is subtracted from the depth.
							// The right-side getters add it instead, so the two ends follow the
							// same slope in opposite directions.
							var backOfLower = this.Normal * (this.Back1WithOffsetOfBack - diffHaunchLength);
							var vector = this.Vector * this.HaunchLength1;

							return this.LeftTopPointOfUpper + vector - backOfLower;
						}
						else
						{
							var backOfBeam = this.Normal * (this.BackOfBeamWithOffsetOfBack - diffHaunchLength);
							var yVector = this.YVector * this.BreadthOfBeam * 0.5;
							var vector = this.Vector * this.HaunchLength1;

							// Center line point, then HaunchLength1 along the beam, then half the
							// breadth toward the top side along YVector, then down by the adjusted
							// depth.
							return this.LeftPointOfUpper + vector + yVector - backOfBeam;
						}
					}
					else
					{
						return this.LeftTopPointOfLower;
					}
				}
				else if (this.IsShapeLeftCut())
				{
					return this.LeftTopPointOfLower;
				}
				else if (this.IsShapeLeftHaunch())
				{
					// Same split as the offset case, but without the offset-of-back depth
					// correction.
					if (this.HaunchStyle1 != HaunchStyle.Haunch && this.HaunchStyle1 != HaunchStyle.LevelHaunch)
					{
						var backOfLower = this.Normal * this.Back1;
						var vector = this.Vector * this.HaunchLength1;

						return this.LeftTopPointOfUpper + vector - backOfLower;
					}
					else
					{
						var backOfBeam = this.Normal* this.BackOfBeam;
						var yVector = this.YVector * this.BreadthOfBeam * 0.5;
						var vector = this.Vector * this.HaunchLength1;

						return this.LeftPointOfUpper + vector + yVector - backOfBeam;
					}
				}
				else
				{
					return this.LeftTopPointOfLower;
				}
			}
		}

		public Point LeftBottomPointOfBend
		{
			get
			{
				// Mirrors LeftTopPointOfBend for the bottom side, and keeps the same fallbacks.
				if (this.IsShapeArc())
					return this.LeftBottomPointOfLower;

				{
					double diffHaunchLength;
					if (this.IsShapeOffsetOfBack())
					{
						if (this.IsShapeLeftHaunch())
						{
							// Same ratio correction as the top side. Example: a ratio of 0.02 with
							// HaunchLength1 1000 removes 20 from the depth.
							var offsetOfBackRatio = this.OffsetOfBack / this.Length;
							diffHaunchLength = this.HaunchLength1 * offsetOfBackRatio;

							if (this.HaunchStyle1 != HaunchStyle.Haunch && this.HaunchStyle1 != HaunchStyle.LevelHaunch)
							{
								var backOfLower = this.Normal * (this.Back1WithOffsetOfBack - diffHaunchLength);
								var vector = this.Vector * this.HaunchLength1;

								return this.LeftBottomPointOfUpper + vector - backOfLower;
							}
							else
							{
								var backOfBeam = this.Normal* (this.BackOfBeamWithOffsetOfBack - diffHaunchLength);
								var yVector = this.YVector * this.BreadthOfBeam * 0.5;
								var vector = this.Vector * this.HaunchLength1;

								// For Haunch and LevelHaunch, half the breadth is subtracted along
								// YVector, which places the point on the bottom side of the center
								// line.
								return this.LeftPointOfUpper + vector - yVector - backOfBeam;
							}
						}
						else
						{
							return this.LeftBottomPointOfLower;
						}
					}
					else if (this.IsShapeLeftCut())
					{

						return this.LeftBottomPointOfLower;
					}
					else if (this.IsShapeLeftHaunch())
					{
						if (this.HaunchStyle1 != HaunchStyle.Haunch && this.HaunchStyle1 != HaunchStyle.LevelHaunch)
						{
							var backOfLower = this.Normal * this.Back1;
							var vector = this.Vector * this.HaunchLength1;

							return this.LeftBottomPointOfUpper + vector - backOfLower;
						}
						else
						{
							var backOfBeam = this.Normal* this.BackOfBeam;
							var yVector = this.YVector * this.BreadthOfBeam * 0.5;
							var vector = this.Vector * this.HaunchLength1;


							return this.LeftPointOfUpper + vector - yVector - backOfBeam;
						}
					}
					else
					{
						return this.LeftBottomPointOfLower;
					}
				}
			}
		}

		public Point RightTopPointOfBend
		{
			get
			{
				// Right-end counterpart of LeftTopPointOfBend. Points step back from the right end
				// by HaunchLength2, and the right haunch fields (HaunchStyle2, Back2) are used.
				if (this.IsShapeArc())
					return this.RightTopPointOfLower;

				double diffHaunchLength;
				if (this.IsShapeOffsetOfBack())
				{
					if (this.IsShapeRightHaunch())
					{
						var offsetOfBackRatio = this.OffsetOfBack / this.Length;
						// Example: with a ratio of 0.02 and HaunchLength2 500, diffHaunchLength is
						// 10, which is added to the depth here rather than subtracted as on the
						// left.
						diffHaunchLength = this.HaunchLength2 * offsetOfBackRatio;

						if (this.HaunchStyle2 != HaunchStyle.Haunch && this.HaunchStyle2 != HaunchStyle.LevelHaunch)
						{
							var backOfLower = this.Normal * (this.Back2WithOffsetOfBack + diffHaunchLength);
							var vector = this.Vector * this.HaunchLength2;


							return this.RightTopPointOfUpper - vector - backOfLower;
						}
						else
						{
							var backOfBeam = this.Normal* (this.BackOfBeamWithOffsetOfBack + diffHaunchLength);
							var yVector = this.YVector * this.BreadthOfBeam * 0.5;
							var vector = this.Vector * this.HaunchLength2;

							// Starts from the right center line point, steps back along Vector by
							// HaunchLength2, then moves half the breadth to the top side and down
							// by the depth.
							return this.RightPointOfUpper - vector + yVector - backOfBeam;
						}
					}
					else
					{
						return this.RightTopPointOfLower;
					}
				}
				else if (this.IsShapeRightCut())
				{
					return this.RightTopPointOfLower;
				}
				else if (this.IsShapeRightHaunch())
				{
					if (this.HaunchStyle2 != HaunchStyle.Haunch && this.HaunchStyle2 != HaunchStyle.LevelHaunch)
					{
						var backOfLower = this.Normal * this.Back2;
						var vector = this.Vector * this.HaunchLength2;

						return this.RightTopPointOfUpper - vector - backOfLower;
					}
					else
					{
						var backOfBeam = this.Normal* this.BackOfBeam;
						var yVector = this.YVector * this.BreadthOfBeam * 0.5;
						var vector = this.Vector * this.HaunchLength2;

						return this.RightPointOfUpper - vector + yVector - backOfBeam;
					}
				}
				else
				{
					return this.RightTopPointOfLower;
				}
			}
		}

		public Point RightBottomPointOfBend
		{
			get
			{
				// Bottom-side counterpart of RightTopPointOfBend, with the same fallbacks and
				// depth corrections.
				if (this.IsShapeArc())
					return this.RightBottomPointOfLower;

				double diffHaunchLength;
				if (this.IsShapeOffsetOfBack())
				{
					if (this.IsShapeRightHaunch())
					{
						var offsetOfBackRatio = this.OffsetOfBack / this.Length;
						diffHaunchLength = this.HaunchLength2 * offsetOfBackRatio;

						if (this.HaunchStyle2 != HaunchStyle.Haunch && this.HaunchStyle2 != HaunchStyle.LevelHaunch)
						{
							var backOfLower = this.Normal * (this.Back2WithOffsetOfBack + diffHaunchLength);
							var vector = this.Vector * this.HaunchLength2;


							return this.RightBottomPointOfUpper - vector - backOfLower;
						}
						else
						{
							var backOfBeam = this.Normal * (this.BackOfBeamWithOffsetOfBack + diffHaunchLength);
							var yVector = this.YVector * this.BreadthOfBeam * 0.5;
							var vector = this.Vector * this.HaunchLength2;


							// Half the breadth is subtracted along YVector here, which puts the
							// point on the bottom side.
							return this.RightPointOfUpper - vector - yVector - backOfBeam;
						}
					}
					else
					{
						return this.RightBottomPointOfLower;
					}
				}
				else if (this.IsShapeRightCut())
				{
					return this.RightBottomPointOfLower;
				}
				else if (this.IsShapeRightHaunch())
				{
					if (this.HaunchStyle2 != HaunchStyle.Haunch && this.HaunchStyle2 != HaunchStyle.LevelHaunch)
					{
						var backOfLower = this.Normal * this.Back2;
						var vector = this.Vector * this.HaunchLength2;

						return this.RightBottomPointOfUpper - vector - backOfLower;
					}
					else
					{
						var backOfBeam = this.Normal*this.BackOfBeam;
						var yVector = this.YVector * this.BreadthOfBeam * 0.5;
						var vector = this.Vector * this.HaunchLength2;

						return this.RightPointOfUpper - vector - yVector - backOfBeam;
					}
				}
				else
				{
					return this.RightBottomPointOfLower;
				}
			}
		}

		/// <summary>
		/// Unlike LeftTopPointOfBend, the Bend2 points ignore HaunchStyle1. Every left haunch uses
		/// the center-line construction with the beam depth. These points delimit the straight top
		/// and bottom edges used by the get_OnLine methods.
		/// </summary>
		public Point LeftTopPointOfBend2
		{
			get
			{
				if (this.IsShapeArc())
					return this.LeftTopPointOfLower;

				if (this.IsShapeOffsetOfBack())
				{
					if (this.IsShapeLeftHaunch())
					{
						// The same offset-of-back correction applies: the depth is reduced by
						// HaunchLength1 × OffsetOfBack / Length.
						var offsetOfBackRatio = this.OffsetOfBack / this.Length;
						var diffHaunchLength = this.HaunchLength1 * offsetOfBackRatio;
						var backOfBeam = this.Normal * (this.BackOfBeamWithOffsetOfBack - diffHaunchLength);
						var yVector = this.YVector * this.BreadthOfBeam * 0.5;
						var vector = this.Vector * this.HaunchLength1;

						return this.LeftPointOfUpper + vector + yVector - backOfBeam;
					}
					else
					{
						return this.LeftTopPointOfLower;
					}
				}
				else if (this.IsShapeLeftCut())
				{

					return this.LeftTopPointOfLower;
				}
				else if (this.IsShapeLeftHaunch())
				{

					var backOfBeam = this.Normal* this.BackOfBeam;
					var yVector = this.YVector * this.BreadthOfBeam * 0.5;
					var vector = this.Vector * this.HaunchLength1;

					return this.LeftPointOfUpper + vector + yVector - backOfBeam;
				}
				else
				{
					return this.LeftTopPointOfLower;
				}
			}
		}

		/// <summary>
		/// Bottom-side counterpart of LeftTopPointOfBend2, with half the breadth subtracted along
		/// YVector.
		/// </summary>
		public Point LeftBottomPointOfBend2
		{
			get
			{
				if (this.IsShapeArc())
					return this.LeftBottomPointOfLower;

				if (this.IsShapeOffsetOfBack())
				{
					if (this.IsShapeLeftHaunch())
					{
						var offsetOfBackRatio = this.OffsetOfBack / this.Length;
						var diffHaunchLength = this.HaunchLength1 * offsetOfBackRatio;
						var backOfBeam = this.Normal * (this.BackOfBeamWithOffsetOfBack - diffHaunchLength);
						var yVector = this.YVector * this.BreadthOfBeam * 0.5;
						var vector = this.Vector * this.HaunchLength1;


						return this.LeftPointOfUpper + vector - yVector - backOfBeam;
					}
					else
					{
						return this.LeftBottomPointOfLower;
					}
				}
				else if (this.IsShapeLeftCut())
				{

					return this.LeftBottomPointOfLower;
				}
				else if (this.IsShapeLeftHaunch())
				{

					var backOfBeam = this.Normal*this.BackOfBeam;
					var yVector = this.YVector * this.BreadthOfBeam * 0.5;
					var vector = this.Vector * this.HaunchLength1;


					return this.LeftPointOfUpper + vector - yVector - backOfBeam;
				}
				else
				{
					return this.LeftBottomPointOfLower;
				}
			}
		}

		/// <summary>
		/// Right-end Bend2 point. The depth is increased by the scaled haunch difference, and
		/// HaunchStyle2 is not consulted.
		/// </summary>
		public Point RightTopPointOfBend2
		{
			get
			{
				if (this.IsShapeArc())
					return this.RightTopPointOfLower;

				if (this.IsShapeOffsetOfBack())
				{
					if (this.IsShapeRightHaunch())
					{
						var offsetOfBackRatio = this.OffsetOfBack / this.Length;
						var diffHaunchLength = this.HaunchLength2 * offsetOfBackRatio;
						var backOfBeam = this.Normal * (this.BackOfBeamWithOffsetOfBack + diffHaunchLength);
						var yVector = this.YVector * this.BreadthOfBeam * 0.5;
						var vector = this.Vector * this.HaunchLength2;


						return this.RightPointOfUpper - vector + yVector - backOfBeam;
					}
					else
					{
						return this.RightTopPointOfLower;
					}
				}
				else if (this.IsShapeRightCut())
				{

					return this.RightTopPointOfLower;
				}
				else if (this.IsShapeRightHaunch())
				{

					var backOfBeam = this.Normal*this.BackOfBeam;
					var yVector = this.YVector * this.BreadthOfBeam * 0.5;
					var vector = this.Vector * this.HaunchLength2;


					return this.RightPointOfUpper - vector + yVector - backOfBeam;
				}
				else
				{
					return this.RightTopPointOfLower;
				}
			}
		}

		/// <summary>
		/// Bottom-side counterpart of RightTopPointOfBend2, with the same depth rule.
		/// </summary>
		public Point RightBottomPointOfBend2
		{
			get
			{
				if (this.IsShapeArc())
					return this.RightBottomPointOfLower;

				if (this.IsShapeOffsetOfBack())
				{
					if (this.IsShapeRightHaunch())
					{
						var offsetOfBackRatio = this.OffsetOfBack / this.Length;
						var diffHaunchLength = this.HaunchLength2 * offsetOfBackRatio;
						var backOfBeam = this.Normal * (this.BackOfBeamWithOffsetOfBack + diffHaunchLength);
						var yVector = this.YVector * this.BreadthOfBeam * 0.5;
						var vector = this.Vector * this.HaunchLength2;


						return this.RightPointOfUpper - vector - yVector - backOfBeam;
					}
					else
					{
						return this.RightBottomPointOfLower;
					}
				}
				else if (this.IsShapeRightCut())
				{

					return this.RightBottomPointOfLower;
				}
				else if (this.IsShapeRightHaunch())
				{

					var backOfBeam = this.Normal*this.BackOfBeam;
					var yVector = this.YVector * this.BreadthOfBeam * 0.5;
					var vector = this.Vector * this.HaunchLength2;


					return this.RightPointOfUpper - vector - yVector - backOfBeam;
				}
				else
				{
					return this.RightBottomPointOfLower;
				}
			}
		}

		/// <summary>
		/// Lifts LeftTopPointOfBend back along Normal. Drop and LevelDrop left haunches lift by
		/// Back1WithOffsetOfBack; every other case, including beams without a left haunch, lifts by
		/// BackOfBeamWithOffsetOfBack.
		/// </summary>
		public Point LeftTopPointOfBendOfUpper
		{
			get
			{
				if (this.IsShapeLeftHaunch())
				{
					if (this.HaunchStyle1 == HaunchStyle.Drop || this.HaunchStyle1 == HaunchStyle.LevelDrop)
					{
						var offset = this.Normal * this.Back1WithOffsetOfBack;

						return this.LeftTopPointOfBend + offset;
					}
				}
				{
					// This fallback block is reached whenever the Drop test above did not return.
					var offset = this.Normal * this.BackOfBeamWithOffsetOfBack;

					return this.LeftTopPointOfBend + offset;
				}
			}
		}

		/// <summary>
		/// Same lift rule as LeftTopPointOfBendOfUpper, applied to LeftBottomPointOfBend.
		/// </summary>
		public Point LeftBottomPointOfBendOfUpper
		{
			get
			{
				if (this.IsShapeLeftHaunch())
				{
					if (this.HaunchStyle1 == HaunchStyle.Drop || this.HaunchStyle1 == HaunchStyle.LevelDrop)
					{
						var offset = this.Normal * this.Back1WithOffsetOfBack;

						return this.LeftBottomPointOfBend + offset;
					}
				}
				{
					var offset = this.Normal * this.BackOfBeamWithOffsetOfBack;

					return this.LeftBottomPointOfBend + offset;
				}
			}
		}

		/// <summary>
		/// Right-side lift. It uses Back2WithOffsetOfBack for Drop and LevelDrop right haunches,
		/// and BackOfBeamWithOffsetOfBack otherwise.
		/// </summary>
		public Point RightTopPointOfBendOfUpper
		{
			get
			{
				if (this.IsShapeRightHaunch())
				{
					if (this.HaunchStyle2 == HaunchStyle.Drop || this.HaunchStyle2 == HaunchStyle.LevelDrop)
					{
						var offset = this.Normal * this.Back2WithOffsetOfBack;

						return this.RightTopPointOfBend + offset;
					}
				}
				{
					var offset = this.Normal * this.BackOfBeamWithOffsetOfBack;

					return this.RightTopPointOfBend + offset;
				}
			}
		}

		/// <summary>
		/// Same lift rule as RightTopPointOfBendOfUpper, applied to RightBottomPointOfBend.
		/// </summary>
		public Point RightBottomPointOfBendOfUpper
		{
			get
			{
				if (this.IsShapeRightHaunch())
				{
					if (this.HaunchStyle2 == HaunchStyle.Drop || this.HaunchStyle2 == HaunchStyle.LevelDrop)
					{
						var offset = this.Normal * this.Back2WithOffsetOfBack;

						return this.RightBottomPointOfBend + offset;
					}
				}
				{
					var offset = this.Normal * this.BackOfBeamWithOffsetOfBack;

					return this.RightBottomPointOfBend + offset;
				}
			}
		}

		/// <summary>
		/// The Bend2 points are always lifted by the beam depth with offset, whatever the haunch
		/// style. The straight top and bottom upper edges in get_OnLineTopOfUpperPoint and
		/// get_OnLineBottomOfUpperPoint run between these lifted points.
		/// </summary>
		public Point LeftTopPointOfBend2OfUpper
		{
			get
			{
				{
					var offset = this.Normal * this.BackOfBeamWithOffsetOfBack;


					return this.LeftTopPointOfBend2 + offset;
				}
			}
		}

		public Point LeftBottomPointOfBend2OfUpper
		{
			get
			{
				{
					var offset = this.Normal * this.BackOfBeamWithOffsetOfBack;


					return this.LeftBottomPointOfBend2 + offset;
				}
			}
		}

		public Point RightTopPointOfBend2OfUpper
		{
			get
			{
				{
					var offset = this.Normal * this.BackOfBeamWithOffsetOfBack;


					return this.RightTopPointOfBend2 + offset;
				}
			}
		}

		public Point RightBottomPointOfBend2OfUpper
		{
			get
			{
				{
					var offset = this.Normal * this.BackOfBeamWithOffsetOfBack;


					return this.RightBottomPointOfBend2 + offset;
				}
			}
		}


		/// <summary>
		/// 水平傾斜點1
		/// </summary>
		public Point LevelHaunchPoint1
		{
			get
			{
				// Moves LevelHaunchLength1 along the beam from the left upper center point, plus
				// the matching rise along Normal from the offset-of-back slope. Example: a ratio
				// of 0.02 and LevelHaunchLength1 500 give 10 along Normal.
				var offsetOfBackRatio = this.OffsetOfBack / this.Length;
				var offset = this.Normal * this.LevelHaunchLength1 * offsetOfBackRatio;
				var vector = this.Vector * this.LevelHaunchLength1;

				return this.LeftPointOfUpper + vector + offset;
			}
		}


		/// <summary>
		/// 水平傾斜點2
		/// </summary>
		public Point LevelHaunchPoint2
		{
			get
			{
				// Mirror of LevelHaunchPoint1 from the right end, with both the along-beam step
				// and the Normal offset subtracted.
				var offsetOfBackRatio = this.OffsetOfBack / this.Length;
				var offset = this.Normal * this.LevelHaunchLength2 * offsetOfBackRatio;
				var vector = this.Vector * this.LevelHaunchLength2;

				return this.RightPointOfUpper - vector - offset;
			}
		}


		/// <summary>
		/// 傾斜點1
		/// </summary>
		public Point HaunchStraightPoint1
		{
			get
			{
				// Same construction as the level haunch points, but measured from the lower-face
				// left center point with HaunchStraightLength1.
				var offsetOfBackRatio = this.OffsetOfBack / this.Length;
				var offset = this.Normal * this.HaunchStraightLength1 * offsetOfBackRatio;
				var vector = this.Vector * this.HaunchStraightLength1;

				return this.LeftPointOfLower + vector + offset;
			}
		}

		/// <summary>
		/// 傾斜點2
		/// </summary>
		public Point HaunchStraightPoint2
		{
			get
			{
				// Right-end counterpart, stepping back from RightPointOfLower by
				// HaunchStraightLength2 and subtracting the slope offset.
				var offsetOfBackRatio = this.OffsetOfBack / this.Length;
				var offset = this.Normal * this.HaunchStraightLength2 * offsetOfBackRatio;
				var vector = this.Vector * this.HaunchStraightLength2;

				return this.RightPointOfLower - vector - offset;
			}
		}
	}
}
