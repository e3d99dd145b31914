/*
 * Lets a beam be resized and moved by its dimension handles. MeasureMove turns a measured pair of
 * named points into a new length, breadth or depth. ModifyOnAxis applies a typed value to the
 * handle named in its argument. Both call Backup() and then edit the same fields: BasePoint,
 * Length, BreadthOfBeam, the per-end Back and Breadth values, the haunch lengths and OffsetOfArc.
 * As a rule the edge opposite the dragged handle keeps its place, so BasePoint shifts by all or
 * half of the change. Left-end fields carry suffix 1, right-end fields suffix 2.
 */
using System;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Forms.Controls;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Arc = ValleLia.Math.Arc;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Architecture
{
	public partial class ABeam : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyAngle, IModifyTilt, IRoute, IRouteInfomation, IFrameRoute, IFrameArcRoute, IBaseFloorName, IBeamPenetrationAreaTarget, IBeamNumber, IBeamUnderDistance, IFireCompartmentArchitecture
	{
		#region IMove
		#region IMove メソッド

		/// <summary>
		/// Returns false when both handles name the same point, when a point's parameter cannot be
		/// read, when the X/Y branch rejects its handles or rectangle, or for any other axis type.
		/// When MeasureMoveDepth does not succeed, the Z branch breaks out and returns true without
		/// changing a field.
		/// </summary>
		public virtual Boolean MeasureMove(MeasureArg arg)
		{
			// Receives the measured depth from MeasureMoveDepth in the Z branch.
			Double l = 0d;

			if (arg.BasePointName == arg.MovePointName)
				return false;

			// Runs after the same-point check but before any parameter lookup, so every later
			// false return comes after it.
			Backup();

			String s = null;
			// The same string s is reused for both lookups, and each result is parsed with
			// Point.Parse.
			if (!GetParameter(arg.BasePointName, ref s))
				return false;

			Point baseValue = Point.Parse(s);

			if (!GetParameter(arg.MovePointName, ref s))
				return false;

			Point moveValue = Point.Parse(s);

			// The working rectangle is Length wide and BreadthOfBeam high, centred
			// BackOfBeamWithOffsetOfBack along -Normal from BasePoint; both axis branches measure
			// against it.
			Rectangle r = new Rectangle();
			r.Center = BasePoint - Normal * BackOfBeamWithOffsetOfBack;
			r.Vector = Vector;
			r.Normal = Normal;
			r.Width = Length;
			r.Height = BreadthOfBeam;
			// Measuring from a resist-cover point adds the cover on both sides, hence twice the
			// thickness: breadth 300 with cover 25 gives height 350.
			if (CheckMeasureResistCoverName(arg.BasePointName) && resistCover == true)
			{
				Double thickness = ResistCoverThickness * 2;
				r.Height = BreadthOfBeam + thickness;
			}

			switch (arg.GetAxisType(Normal, Vector))
			{
				case MeasureArg.AxisTypes.AXIS_X:
				case MeasureArg.AxisTypes.AXIS_Y:
					// Cover points and plain points measure different faces, so a pair mixing the
					// two is rejected here.
					if (CheckMeasureResistCoverName(arg.BasePointName) != CheckMeasureResistCoverName(arg.MovePointName))
						return false;
					// This centre, shifted back by BackOfBeam, is what ends up in BasePoint below.
					r.Center += Normal * BackOfBeam;

					MeasureMoveOption option1 = new MeasureMoveOption();
					// The minimum breadth also grows by both cover layers when either handle is a
					// cover point.
					option1.MinHeight = GetModifyBreadthLimit();
					if (this.resistCover == true)
					{
						if (CheckMeasureResistCoverName(arg.BasePointName) || CheckMeasureResistCoverName(arg.MovePointName))
						{
							Double thickness = ResistCoverThickness * 2;
							option1.MinHeight += thickness;
						}
					}
					if (!arg.MeasureMoveRectangle(ref r, baseValue, moveValue, option1))
						return false;
					Length = r.Width;
					Double height = r.Height;

					// The cover is taken off again so BreadthOfBeam keeps the bare breadth: a
					// measured 350 minus 50 gives 300.
					if (CheckMeasureResistCoverName(arg.BasePointName) && resistCover == true)
					{
						Double thickness = ResistCoverThickness * 2;
						height = r.Height - thickness;
					}
					BreadthOfBeam = height;
					BasePoint = r.Center;
					break;

				case MeasureArg.AxisTypes.AXIS_Z:
					MeasureMoveOption option2 = new MeasureMoveOption();
					// The depth minimum adds a single ResistCoverThickness, whereas the breadth
					// minimum added two.
					option2.MinDepth = GetModifyBackLimit();
					if (this.resistCover == true)
					{
						if (CheckMeasureResistCoverName(arg.BasePointName) || CheckMeasureResistCoverName(arg.MovePointName))
						{
							Double thickness = ResistCoverThickness;
							option2.MinDepth += thickness;
						}
					}
					if (arg.MeasureMoveDepth(r, ref l, baseValue, moveValue, false, option2))
					{
						// A negative measured depth is replaced by 0.01 so the depth stays
						// positive.
						if (l < 0)
							l = 0.01;

						if (CheckMeasureResistCoverName(arg.BasePointName) || CheckMeasureResistCoverName(arg.MovePointName))
						{
							if (IsResistCover)
								l = l - ResistCoverThickness;
						}
						// The move handle is tested first against the left and right haunch labels
						// ("Left"/"1", "Right"/"2"), then the base handle. The first match decides
						// which depth field receives l, and the last branch handles the beam body.
						if (IsShapeLeftHaunch() && (arg.MovePointLabel.StartsWith("Left") || arg.MovePointLabel.EndsWith("1")))
						{
							// 左反り天端付近を指定して、論理値下の奥行を指定した場合は移動情報に格納
							// 左反り天端を中心にして、論理値下が移動
							Boolean isLeftHaunch = HaunchStyle1 == ABeam.HaunchStyle.Haunch || HaunchStyle1 == ABeam.HaunchStyle.LevelHaunch;
							// The upper face is dragged from a bend point of a Haunch or
							// LevelHaunch end, so the body depth changes. BasePoint moves by old
							// minus new depth so the lower face stays put. Example: depth 600 and
							// l 700 move BasePoint +100 along Normal, and BasePoint - Normal*700
							// equals the old BasePoint - Normal*600.
							if (arg.MovePointLabel.EndsWith("OfUpper") && (arg.BasePointLabel.EndsWith("OfBend") || arg.BasePointLabel.EndsWith("OfBend2")) && isLeftHaunch)
							{
								BasePoint -= Normal * (BackOfBeamWithOffsetOfBack - l);
								BackOfBeamWithOffsetOfBack = l;
							}
							else if (arg.MovePointLabel.EndsWith("OfUpper"))
							{
								// The same trade is applied to the left end depth instead of the
								// body depth.
								BasePoint -= Normal * (Back1WithOffsetOfBack - l);
								Back1WithOffsetOfBack = l;
							}
							else if (!arg.BasePointLabel.EndsWith("OfUpper"))
							{
								// With neither handle on the upper face there is no face to hold,
								// so the measurement is rejected.
								return false;
							}
							else if ((arg.MovePointLabel.EndsWith("OfBend") || arg.MovePointLabel.EndsWith("OfBend2")) && isLeftHaunch)
							{
								// Here the upper face is the base, so BasePoint stays and only the
								// lower side moves.
								BackOfBeamWithOffsetOfBack = l;
							}
							else
							{
								Back1WithOffsetOfBack = l;
							}
						}
						else if (IsShapeRightHaunch() && (arg.MovePointLabel.StartsWith("Right") || arg.MovePointLabel.EndsWith("2")))
						{
							// 右反り天端付近を指定して、論理値下の奥行を指定した場合は移動情報に格納
							// 右反り天端を中心にして、論理値下が移動
							Boolean isRightHaunch = HaunchStyle2 == ABeam.HaunchStyle.Haunch || HaunchStyle2 == ABeam.HaunchStyle.LevelHaunch;
							// Mirrors the left-end block, using HaunchStyle2 and
							// Back2WithOffsetOfBack.
							if (arg.MovePointLabel.EndsWith("OfUpper") && (arg.BasePointLabel.EndsWith("OfBend") || arg.BasePointLabel.EndsWith("OfBend2")) && isRightHaunch)
							{
								BasePoint -= Normal * (BackOfBeamWithOffsetOfBack - l);
								BackOfBeamWithOffsetOfBack = l;
							}
							else if (arg.MovePointLabel.EndsWith("OfUpper"))
							{
								BasePoint -= Normal * (Back2WithOffsetOfBack - l);
								Back2WithOffsetOfBack = l;
							}
							else if (!arg.BasePointLabel.EndsWith("OfUpper"))
							{
								return false;
							}
							else if ((arg.MovePointLabel.EndsWith("OfBend") || arg.MovePointLabel.EndsWith("OfBend2")) && isRightHaunch)
							{
								BackOfBeamWithOffsetOfBack = l;
							}
							else
							{
								Back2WithOffsetOfBack = l;
							}
						}
						else if (IsShapeLeftHaunch() && (arg.BasePointLabel.StartsWith("Left") || arg.BasePointLabel.EndsWith("1")))
						{
							// 左反り天端付近を指定して、論理値下の奥行を指定した場合は移動情報に格納
							// 左反り天端を基点にして、論理値下が移動
							Boolean isLeftHaunch = HaunchStyle1 == ABeam.HaunchStyle.Haunch || HaunchStyle1 == ABeam.HaunchStyle.LevelHaunch;
							if (arg.MovePointLabel.EndsWith("OfUpper") && (arg.BasePointLabel.EndsWith("OfBend") || arg.BasePointLabel.EndsWith("OfBend2")) && isLeftHaunch)
							{
								BasePoint -= Normal * (BackOfBeamWithOffsetOfBack - l);
								BackOfBeamWithOffsetOfBack = l;
							}
							else if (arg.MovePointLabel.EndsWith("OfUpper"))
							{
								BasePoint -= Normal * (Back1WithOffsetOfBack - l);
								Back1WithOffsetOfBack = l;
							}
							else
								return false;
						}
						else if (IsShapeRightHaunch() && (arg.BasePointLabel.StartsWith("Right") || arg.BasePointLabel.EndsWith("2")))
						{
							// 右反り天端付近を指定して、論理値下の奥行を指定した場合は移動情報に格納
							// 右反り天端を基点にして、論理値下が移動
							Boolean isRightHaunch = HaunchStyle2 == ABeam.HaunchStyle.Haunch || HaunchStyle2 == ABeam.HaunchStyle.LevelHaunch;
							if (arg.MovePointLabel.EndsWith("OfUpper") && (arg.BasePointLabel.EndsWith("OfBend") || arg.BasePointLabel.EndsWith("OfBend2")) && isRightHaunch)
							{
								BasePoint -= Normal * (BackOfBeamWithOffsetOfBack - l);
								BackOfBeamWithOffsetOfBack = l;
							}
							else if (arg.MovePointLabel.EndsWith("OfUpper"))
							{
								BasePoint -= Normal * (Back2WithOffsetOfBack - l);
								Back2WithOffsetOfBack = l;
							}
							else
								return false;
						}
						else
						{
							// 天端芯付近を指定して、論理値下の奥行を指定した場合は移動情報に格納
							// 天端芯を中心にして、論理値下が移動

							if (arg.MovePointLabel.EndsWith("OfUpper"))
								BasePoint -= Normal * (BackOfBeamWithOffsetOfBack - l);

							// The body depth always becomes l here; BasePoint was shifted above
							// only when the upper face was the moved handle.
							BackOfBeamWithOffsetOfBack = l;
						}
						// Returns at once, because the Z branch sets its fields directly and needs
						// no rectangle write-back.
						return true;
					}
					break;

				default:
					return false;
			}

			return true;
		}
		#endregion
		#endregion

		#region IModifyOnAxis

		#region IModifyOnAxis メソッド
		/// <summary>
		/// Applies arg.Value to the dimension picked by arg.Name; a name that matches no branch
		/// changes nothing after Backup(). With basePointIsCenter the value is doubled and the
		/// change is spread evenly about the centre. Otherwise the value is the full new size and
		/// the edge opposite the handle keeps its place.
		/// </summary>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			Backup();

			Double l, b;
			if (arg.Name == "TopPointOfUpper" || arg.Name == "BottomPointOfUpper")
			{
				// 天端水下値を変更
				b = BreadthOfBeam;
				if (arg.basePointIsCenter)
				{
					Double v = arg.Value * 2;
					l = Calc.GetAboveMinimumValue(false, BreadthOfBeam, v);

					BreadthOfBeam = GetModifyBreadth(l);
				}
				else
				{
					l = arg.Value;
					l = Calc.GetAboveMinimumValue(false, BreadthOfBeam, l);
					l = GetModifyBreadth(l);

					if (arg.Name == "TopPointOfUpper")
					{
						// Half the change is shifted so the far edge stays: breadth 300 to 400 via
						// TopPointOfUpper gives t = YVector*-50, and BasePoint moves +50 along
						// YVector.
						Point t = YVector * ((BreadthOfBeam - l) * 0.5);
						BasePoint = BasePoint - t;
					}
					else
					{
						Point t = YVector * ((BreadthOfBeam - l) * 0.5);
						BasePoint = BasePoint + t;
					}
					BreadthOfBeam = l;
				}

				// Both end breadths keep their difference from the body breadth: 300 to 400 adds
				// 100 to Breadth1 and Breadth2.
				Breadth1 += BreadthOfBeam - b;
				Breadth2 += BreadthOfBeam - b;
			}
			else if (arg.Name == "RightPointOfUpper" || arg.Name == "LeftPointOfUpper")
			{
				// Kept so the arc check below can restore position and length.
				Point pt = BasePoint;
				Double len = Length;
				// 天端水長を変更
				if (arg.basePointIsCenter)
				{
					Double v = arg.Value * 2;
					l = Calc.GetAboveMinimumValue(false, Length, v);
				}
				else
				{
					l = arg.Value;
					l = Calc.GetAboveMinimumValue(false, Length, l);
				}

				// 反り下に収まる値にする
				if (HaunchLength1 + HaunchLength2 > l)
					l = HaunchLength1 + HaunchLength2;

				if (arg.basePointIsCenter == false)
				{
					if (arg.Name == "RightPointOfUpper")
					{
						// Shifts half the length change along Vector so the opposite end stays
						// where it was.
						Point t = Vector * ((Length - l) * 0.5);
						BasePoint = BasePoint - t;
					}
					else
					{
						Point t = Vector * ((Length - l) * 0.5);
						BasePoint = BasePoint + t;
					}
				}
				Length = l;

				// For an arch the new length is checked on a fresh primitive. If the deflection
				// drops below half the breadth plus 1, BasePoint and Length revert while the other
				// edits stay.
				if (IsShapeArc())
				{
					CubeBend arc = (CubeBend)GetPrimitives(null)[0];
					if (arc.Deflection < BreadthOfBeam * 0.5 + 1)
					{
						// アーチ補正位置寸法になってしまったら
						// 元に戻す
						BasePoint = pt;
						Length = len;
					}
				}
			}
			else if (arg.Name == "CenterPointOfUpper" || arg.Name == "CenterPointOfLower")
			{//中心
				// Old depth, used below to carry the change into Back1 and Back2.
				Double b1 = BackOfBeam;
				if (!arg.basePointIsCenter)
				{
					b = arg.Value;
					b = Calc.GetAboveMinimumValue(false, BackOfBeam, b);
					b = GetModifyBack(b);

					// Dragging the upper face moves BasePoint by the depth change so the lower
					// face stays; dragging the lower face leaves BasePoint alone.
					if (arg.Name == "CenterPointOfUpper")
					{
						Point v1 = Normal * (BackOfBeam - b);
						Point pt1 = BasePoint - v1;
						BasePoint = pt1;
					}
					BackOfBeam = b;
				}
				else
				{
					Double v = arg.Value * 2;
					b = Calc.GetAboveMinimumValue(false, BackOfBeam, v);
					b = GetModifyBack(b);

					// Centred edits shift by half the change, so the middle of the depth keeps its
					// place.
					Point v1 = Normal * ((BackOfBeam - b) * 0.5);
					Point pt1 = BasePoint - v1;
					BasePoint = pt1;

					BackOfBeam = b;
				}

				Back1 += BackOfBeam - b1;
				Back2 += BackOfBeam - b1;
			}
			else if (arg.Name == "RightBottomPointOfUpper" || arg.Name == "LeftBottomPointOfUpper" || arg.Name == "RightTopPointOfUpper" || arg.Name == "LeftTopPointOfUpper")
			{   // 反りの頂点
				// An arch is rebuilt from its CubeBend: start angle 0, sweep Theta, and the start
				// vector rotated by Theta about -YVector of the lower shape.
				if (IsShapeArc())
				{
					CubeBend arc = (CubeBend)GetPrimitives(null)[0];

					Arc temp = new Arc();
					temp.StartAngle = 0;
					temp.SweepAngle = arc.Theta;
					temp.Vector = arc.ShapeOfLower.Vector;
					temp.Vector.RotateV(-arc.ShapeOfLower.YVector, arc.Theta);
					temp.Normal = arc.ShapeOfLower.YVector;

					// The centred value is doubled and then kept between 1 and the arc diameter
					// minus 1.
					if (arg.basePointIsCenter)
					{
						temp.Radius = arc.Deflection;
						l = arg.Value * 2;
						l = Calc.GetAboveMinimumValue(false, BreadthOfBeam, l);
						if (l < 1)
						{
							l = 1;
						}
						Double t = temp.Radius * 2;
						if (l >= t)
						{
							l = t - 1;
						}
					}
					else
					{
						l = arg.Value;

						// Half the change, never below minus half the breadth, enlarges the radius
						// for top handles and shrinks it for bottom ones.
						if (BreadthOfBeam + l < 0)
							b = -BreadthOfBeam * 0.5;
						else
							b = l * 0.5;

						if (arg.Name == "RightTopPointOfUpper" || arg.Name == "LeftTopPointOfUpper")
							temp.Radius = arc.Deflection + b;
						else
							temp.Radius = arc.Deflection - b;

						l = arg.Value;
						l = Calc.GetAboveMinimumValue(false, BreadthOfBeam, l);
						if (l < 1)
						{
							l = 1;
						}
						// If the breadth no longer fits, the radius is reset to the mean of the
						// deflection and half the breadth, and the breadth to just under that
						// diameter.
						if (l >= temp.Radius * 2)
						{
							Double a = BreadthOfBeam * 0.5;
							Double r = (arc.Deflection + a) * 0.5;
							temp.Radius = r;
							l = (r * 2) - 1;
						}
					}

					Point pt1 = arc.ShapeOfLower.YVector * BackOfBeam / 2;
					Point pt2 = arc.ShapeOfLower.Vector * arc.Deflection;
					Point pt3 = arc.ShapeOfLower.Center - pt2 + pt1;
					temp.Center = pt3;

					Point center = temp.Center;
					Point s = temp.S;
					Point e = temp.E;
					Point vectorS = new Line(center, s).Vector;
					Point vectorE = new Line(center, e).Vector;

					Double deg = temp.SweepAngle;
					Double r1 = temp.Radius;
					Double deg1 = deg * 0.5;

					// Chord = 2·r·sin(sweep/2); length1 is the distance from centre to chord,
					// r·cos(sweep/2). For r 1000 and sweep 60: chord 1000, distance 866.0.
					Double length = System.Math.Sin(Angle.ToRadian(deg1)) * r1 + System.Math.Sin(Angle.ToRadian(deg1)) * r1;
					Double length1 = System.Math.Cos(Angle.ToRadian(deg1)) * r1;

					// Under 180° the sum of the two radial vectors points toward the chord
					// midpoint, and otherwise away from it, hence the sign flip. Either way
					// BasePoint lands on the chord midpoint.
					if (deg < 180)
					{
						Point tVector = vectorS + vectorE;
						Point st = tVector.UnitVector() * length1;
						Point newCp = center + st;
						BasePoint = newCp;
					}
					else
					{
						Point tVector = vectorS + vectorE;
						Point st = tVector.UnitVector() * length1;
						Point newCp = center - st;
						BasePoint = newCp;
					}

					Point v = new Line(e, s).Vector;
					Vector = v;

					BreadthOfBeam = l;
					Length = length;

					// The arch rise is radius minus chord distance: 1000 - 866.0 gives 134.0.
					OffsetOfArc = r1 - length1;

					return;
				}

				if (arg.Name == "LeftTopPointOfUpper" || arg.Name == "LeftBottomPointOfUpper")
				{
					// 左反りの上端
					l = arg.Value;
					b = Calc.GetAboveMinimumValue(false, Breadth1, l);

					b = GetModifyBreadth(b);

					Double d;
					if (arg.Name == "LeftTopPointOfUpper")
					{
						// The offset moves by half the change so the far edge (d - b/2) stays:
						// Breadth1 400, offset 0 to 500 gives d 50, and the far edge stays at
						// -200.
						d = (Breadth1 - b) * 0.5;
						d = OffsetOfBreadth1 - d;

						// If the dragged edge b/2 + d would sit below BreadthOfBeam/2, b is
						// recomputed so that edge lands exactly there while the far edge keeps its
						// place.
						if (((b * 0.5) + d) < (BreadthOfBeam * 0.5))
						{
							Double e = Breadth1 * 0.5;
							Double c = e - OffsetOfBreadth1;
							b = (BreadthOfBeam * 0.5) + c;

							d = -((b * 0.5) - (BreadthOfBeam * 0.5));
						}
					}
					else
					{
						d = (Breadth1 - b) * 0.5;
						d = OffsetOfBreadth1 + d;

						// Mirror case for the bottom handle, where the dragged edge is b/2 - d.
						if (((b * 0.5) - d) < (BreadthOfBeam * 0.5))
						{
							Double e = Breadth1 * 0.5;
							Double c = OffsetOfBreadth1 + e;
							b = (BreadthOfBeam * 0.5) + c;

							d = ((b * 0.5) - (BreadthOfBeam * 0.5));
						}
					}
					Breadth1 = b;
					OffsetOfBreadth1 = d;
				}
				else
				{
					// 右反りの上端
					l = arg.Value;

					// The right end repeats the left-end rules on Breadth2 and OffsetOfBreadth2.
					b = Calc.GetAboveMinimumValue(false, Breadth2, l);

					b = GetModifyBreadth(b);

					Double d;
					if (arg.Name == "RightTopPointOfUpper")
					{
						d = (Breadth2 - b) * 0.5;
						d = OffsetOfBreadth2 - d;

						if (((b * 0.5) + d) < (BreadthOfBeam * 0.5))
						{
							Double e = Breadth2 * 0.5;
							Double c = e - OffsetOfBreadth2;
							b = (BreadthOfBeam * 0.5) + c;

							d = -((b * 0.5) - (BreadthOfBeam * 0.5));
						}
					}
					else
					{
						d = (Breadth2 - b) * 0.5;
						d = OffsetOfBreadth2 + d;

						if (((b * 0.5) - d) < (BreadthOfBeam * 0.5))
						{
							Double e = Breadth2 * 0.5;
							Double c = OffsetOfBreadth2 + e;
							b = (BreadthOfBeam * 0.5) + c;

							d = ((b * 0.5) - (BreadthOfBeam * 0.5));
						}
					}
					Breadth2 = b;
					OffsetOfBreadth2 = d;
				}
			}
			else if (arg.Name == "CenterPointOfArc")
			{
				// アーチの高さを調整
				l = arg.Value;
				// The value is added to the current arch offset rather than replacing it.
				Double o = OffsetOfArc + l;

				OffsetOfArc = o;
				if (IsShapeArc())
				{
					CubeBend arc = (CubeBend)GetPrimitives(null)[0];
					Double deg = arc.Theta;
					Double deflection = arc.Deflection;

					// If the arch gets too tight, the radius is forced to half the breadth plus 1.
					// The sweep is derived from the chord, and OffsetOfArc becomes r -
					// r·cos(sweep/2) with its sign kept.
					if (deflection < BreadthOfBeam * 0.5 + 1)
					{
						// アーチ補正位置寸法になってしまったら
						Double radius = BreadthOfBeam * 0.5 + 1;

						Point s = StartPoint;
						Point e = EndPoint;

						// Asin gives half the sweep in radians; it is doubled in degrees, and the
						// reflex angle is used when the current Theta exceeds 180.
						Double deg1 = System.Math.Asin(s.Distance(e) * 0.5 / radius);
						deg1 = Angle.ToDegree(deg1) * 2;
						deg1 = Angle.Revise360(deg1);
						if (deg > 180)
							deg1 = 360 - deg1;

						Double l1 = System.Math.Cos(Angle.ToRadian(deg1 * 0.5)) * radius;
						if (OffsetOfArc < 0)
							OffsetOfArc = -(radius - l1);
						else
							OffsetOfArc = (radius - l1);
					}
				}
			}
			else if (arg.Name == "LeftPointOfBend" || arg.Name == "RightPointOfBend")
			{
				Double v = arg.Value;

				if (arg.Name == "LeftPointOfBend")
				{
					l = Calc.GetAboveMinimumValue(false, HaunchLength1, v);

					// A haunch cannot exceed the length left after the other end's haunch.
					if (l > Length - HaunchLength2)
						l = Length - HaunchLength2;
					HaunchLength1 = l;

					// The straight length is never longer than the haunch length.
					if (l < HaunchStraightLength1)
						HaunchStraightLength1 = l;

					// The level length follows the haunch length unless the style is LevelHaunch
					// and the level length is still shorter.
					if (HaunchStyle1 != ABeam.HaunchStyle.LevelHaunch || l < LevelHaunchLength1)
						LevelHaunchLength1 = l;
				}
				else
				{
					l = Calc.GetAboveMinimumValue(false, HaunchLength2, v);

					if (l > Length - HaunchLength1)
						l = Length - HaunchLength1;
					HaunchLength2 = l;

					if (l < HaunchStraightLength2)
						HaunchStraightLength2 = l;

					if (HaunchStyle2 != ABeam.HaunchStyle.LevelHaunch || l < LevelHaunchLength2)
						LevelHaunchLength2 = l;
				}
			}
			else if (arg.Name == "LeftPointOfLower" || arg.Name == "RightPointOfLower")
			{   // 下部レベル長
				Double v = arg.Value;

				if (arg.Name == "LeftPointOfLower")
				{
					// 左奥行
					l = Calc.GetAboveMinimumValue(false, Back1, v);

					// An end depth is never smaller than the body depth.
					if (l < BackOfBeam)
						l = BackOfBeam;

					Back1 = l;
				}
				else
				{
					// 右奥行
					l = Calc.GetAboveMinimumValue(false, Back2, v);

					if (l < BackOfBeam)
						l = BackOfBeam;

					Back2 = l;
				}
			}
			else if (arg.Name == "HaunchStraightPoint1" || arg.Name == "HaunchStraightPoint2" ||
				arg.Name == "LevelHaunchPoint1" || arg.Name == "LevelHaunchPoint2")
			{   // 直天端長、アゴ長
				Double v;
				// Takes the end-1 value first; for end 2 it is recomputed from
				// HaunchStraightLength2.
				if (arg.Name == "HaunchStraightPoint1" || arg.Name == "HaunchStraightPoint2")
				{
					// 直天端長
					v = Calc.GetAboveMinimumValue(true, HaunchStraightLength1, arg.Value);

					if (arg.Name == "HaunchStraightPoint2")
						v = Calc.GetAboveMinimumValue(true, HaunchStraightLength2, arg.Value);

					// 最大値が梁下値以内に収まる値にする
					Double max = Length - HaunchLength2;
					if (arg.Name == "HaunchStraightPoint2")
						max = Length - HaunchLength1;
					if (v > max)
						v = max;

					if (arg.Name == "HaunchStraightPoint1")
						HaunchStraightLength1 = v;
					else
						HaunchStraightLength2 = v;

					// 自身より短い場合
					if (arg.Name == "HaunchStraightPoint1")
					{
						// The haunch and level lengths are pushed up to at least the new straight
						// length.
						if (v > HaunchLength1)
							HaunchLength1 = v;

						if (v > LevelHaunchLength1)
							LevelHaunchLength1 = v;
					}
					else
					{
						if (v > HaunchLength2)
							HaunchLength2 = v;

						if (v > LevelHaunchLength2)
							LevelHaunchLength2 = v;
					}
				}
				else
				{
					// アゴ長
					v = Calc.GetAboveMinimumValue(true, LevelHaunchLength1, arg.Value);

					if (arg.Name == "LevelHaunchPoint2")
						v = Calc.GetAboveMinimumValue(true, LevelHaunchLength2, arg.Value);

					// 最大値が梁下値以内に収まる値にする
					Double max = Length - HaunchLength2;
					if (arg.Name == "LevelHaunchPoint2")
						max = Length - HaunchLength1;
					if (v > max)
						v = max;

					if (arg.Name == "LevelHaunchPoint1")
					{
						// 自身より短い場合
						if (v > HaunchLength1)
							HaunchLength1 = v;

						// The haunch length stays at least the level length and the straight
						// length at most it, so straight ≤ level ≤ haunch holds.
						if (v < HaunchStraightLength1)
							HaunchStraightLength1 = v;

						LevelHaunchLength1 = v;
					}
					else
					{
						// 自身より短い場合
						if (v > HaunchLength2)
							HaunchLength2 = v;

						if (v < HaunchStraightLength2)
							HaunchStraightLength2 = v;

						LevelHaunchLength2 = v;
					}
				}
			}
		}
		#endregion
		#endregion
	}
}
