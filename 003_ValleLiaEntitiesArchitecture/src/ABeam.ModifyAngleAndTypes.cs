/*
 * Handles named-handle edits, shape comparison and geometry export for ABeam. ModifyAngle and
 * ModifyTilt take a handle name and a value, call base.Backup, then rewrite BasePoint, Length,
 * Vector, cut angles or offsets so the beam follows the dragged geometry. IsNearShape checks
 * whether two beams coincide by comparing placement, orientation and the dimensions that matter
 * for the beam's Type. The remaining members pass geometry to route, frame and fire-compartment
 * consumers. They read BasePoint, Vector, Normal, BackOfBeam and BreadthOfBeam, and add
 * ExternalBasePoint for external beams.
 */
using System;
using System.Collections.Generic;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Arc = ValleLia.Math.Arc;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Architecture
{
	public partial class ABeam : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList,
		IMeasure, IModifyOnAxis, IModifyAngle, IModifyTilt, IRoute, IRouteInfomation, IFrameRoute, IFrameArcRoute, IBaseFloorName,
		IBeamPenetrationAreaTarget, IBeamNumber, IBeamUnderDistance, IFireCompartmentArchitecture
	{
		/// <summary>
		/// Rectangular and Square share Cube's value, H shares HType's, and Arc shares ArcType's.
		/// Any test against BeamType.Cube, HType or ArcType therefore also matches these aliases.
		/// </summary>
		public enum BeamType
		{
			Cube = 0,
			HType = 1,
			ArcType = 2,
			Arc = ArcType,
			FloorRod = 3,
			FloorSlab = 4,
			H = HType,
			HTypeSted = 5,
			IBeamType = 6,
			Ibeam = 7,
			Normal = 8,
			Rectangular = Cube,
			SpecialH = 10,
			Square = Cube,
			Virtual = 12,
		}

		/// <summary>
		/// HAUNCH equals Haunch, and both Invalid and NONE equal None. IsNearShape treats None as
		/// an end with no haunch dimensions to compare.
		/// </summary>
		public enum HaunchStyle
		{
			None = 0,
			Haunch = 1,
			Drop = 2,
			LevelHaunch = 3,
			LevelDrop = 4,
			// Style whose ends take no end-point handles (CreateTrackers in ABeam.TrackersAndBounds.cs skips them).
			DirectMode = 5,
			Flat = 6,
			HAUNCH = Haunch,
			HORIZONTALHAUNCH = 7,
			HORIZONTALTAPER = 8,
			HideLine = 9,
			Horizontal = 10,
			Invalid = None,
			Level = 12,
			LevelBreadth = 13,
			NONE = None,
			Normal = 14,
			RateOfSlope = 15,
			TAPER = 16,
			Tapper = 17,
			TwoStep = 18,
			Vertical = 19,
			VerticalAndHorizontal = 20,
		}

		/// <summary>
		/// 編集
		/// </summary>
		public virtual void ModifyAngle(ModifyAngleArg arg)
		{
			// The upper-end point handles reshape an arc beam, and the four CutAngle handles
			// change an end cut. Backup runs first on every call, even when the name matches no
			// branch or the beam is not arc-shaped; in those cases nothing else changes.
			base.Backup();
			if ((arg.Name == "LeftPointOfUpper") || (arg.Name == "RightPointOfUpper"))
			{
				if (this.IsShapeArc())
				{
					// The first primitive is read as the CubeBend of the current arc. Below, its
					// Theta serves as the sweep in degrees and its Deflection as the radius.
					CubeBend objCubeBend = ((List<Primitive>)this.GetPrimitives(null))[0] as CubeBend;
					double offsetDegree = 0.0;
					// The left handle keeps the start at 0 and moves the end. The right handle
					// starts the arc Angle degrees earlier so the end stays at Theta. For example,
					// Theta 90 and Angle 30 on the right give StartAngle -30 and SweepAngle 120,
					// which still ends at 90.
					if (arg.Name == "LeftPointOfUpper")
					{
						offsetDegree = 0.0;
					}
					else
					{
						offsetDegree = -arg.Angle;
					}
					Arc arc = new Arc
					{
						StartAngle = offsetDegree,
						SweepAngle = objCubeBend.Theta + arg.Angle,
						Vector = objCubeBend.ShapeOfLower.Vector
					};
					Point normal = -objCubeBend.ShapeOfLower.YVector;
					// The arc's zero direction is the lower shape's Vector turned by Theta about
					// -YVector. Its center lies Deflection back along Vector and half the beam
					// depth up YVector from the lower shape's center.
					arc.Vector.RotateV(normal, objCubeBend.Theta);
					Point arcNormal = objCubeBend.ShapeOfLower.YVector;
					arc.Normal = arcNormal;
					arc.Radius = objCubeBend.Deflection;
					Point arcYVector = objCubeBend.ShapeOfLower.YVector * this.BackOfBeam / (2d);
					Point arcNormal2 = objCubeBend.ShapeOfLower.Vector * objCubeBend.Deflection;
					Point arcCenter = objCubeBend.ShapeOfLower.Center - arcNormal2 + arcYVector;
					arc.Center = arcCenter;
					// These are the sweep limits. minimumAngle is the angle whose sine times the
					// radius is 0.01, about 0.00057 degrees for radius 1000, and maximumAngle is
					// 360 minus it. This keeps the arc from collapsing to nothing or closing into
					// a full circle.
					double minimumAngle = Angle.ToDegree(System.Math.Asin(0.01d / arc.Radius));
					double maximumAngle = 360.0 - minimumAngle;
					// 変更する位置により、変更角度が違う
					if (arg.Name == "LeftPointOfUpper")
					{
						// Only the sweep is clamped here, because the start angle is the fixed
						// side.
						if (arc.SweepAngle > maximumAngle)
						{
							arc.SweepAngle = maximumAngle;
						}
						if (arc.SweepAngle < minimumAngle)
						{
							arc.SweepAngle = minimumAngle;
						}
					}
					else
					{
						// On the right handle the end must stay put, so any excess or shortfall of
						// sweep is moved into StartAngle. For example, Theta 90 and Angle 300 give
						// a sweep of 390; StartAngle becomes about -270 and the end remains at 90.
						double sweepAngle = arc.SweepAngle;
						if (sweepAngle > maximumAngle)
						{
							arc.StartAngle = arc.StartAngle + (sweepAngle - maximumAngle);
							arc.SweepAngle = maximumAngle;
						}
						// The value is re-read because the maximum clamp may have just changed it.
						sweepAngle = arc.SweepAngle;
						if (sweepAngle < minimumAngle)
						{
							arc.StartAngle = arc.StartAngle + (sweepAngle - minimumAngle);
							arc.SweepAngle = minimumAngle;
						}
					}
					Point arcCenterVector = arc.Center;
					Point arcStartVector = arc.S;
					Point arcEndVector = arc.E;
					Line arcOfVector1 = new Line(arcCenterVector, arcStartVector);
					Point arcOfLine1 = arcOfVector1.Vector;
					Line arcOfVector2 = new Line(arcCenterVector, arcEndVector);
					Point arcOfLine2 = arcOfVector2.Vector;
					double degree = arc.SweepAngle;
					double radius = arc.Radius;
					double halfDegree = degree * 0.5;
					// chord is the straight distance between the arc ends, 2·r·sin(sweep/2).
					// deltaX is the signed distance from the center to the chord midpoint,
					// r·cos(sweep/2). With r 1000 and sweep 90 they are about 1414.2 and 707.1.
					double chord = System.Math.Sin(Angle.ToRadian(halfDegree)) * radius * 2d;
					double deltaX = System.Math.Cos(Angle.ToRadian(halfDegree)) * radius;
					Point newArcCenterVector;
					// The two radius vectors add up to twice the center-to-chord-midpoint vector,
					// so both branches put BasePoint on the chord midpoint. Above 180 degrees the
					// cosine is negative, and subtracting turns the negative deltaX back toward
					// the chord.
					if (degree < 180.0)
					{
						// change center point.
						newArcCenterVector = arcOfLine1 + arcOfLine2;
						Point vectedOfLine = newArcCenterVector.UnitVector() * deltaX;
						Point arcLocationVector = arcCenterVector + vectedOfLine;
						// set this beam offset
						this.BasePoint = arcLocationVector;
					}
					else
					{
						// change center point.
						newArcCenterVector = arcOfLine1 + arcOfLine2;
						Point vectedOfLine = newArcCenterVector.UnitVector() * deltaX;
						Point arcLocationVector = arcCenterVector - vectedOfLine;
						// set this beam offset
						this.BasePoint = arcLocationVector;
					}

					// The beam now runs straight from the arc end to the arc start, with the chord
					// as its Length.
					Line arcVector = new Line(arcEndVector, arcStartVector);
					Point arcVectorUnit = arcVector.Vector;
					this.Vector = arcVectorUnit;

					this.Length = chord;
					// OffsetOfArc is the arc's rise over its chord. It is about 292.9 for r 1000
					// and sweep 90, and about 1707.1 for sweep 270, where deltaX is -707.1.
					this.OffsetOfArc = radius - deltaX;
				}
			}
			else if ((arg.Name == "CutAngleLeftTop") || (arg.Name == "CutAngleLeftBottom"))
			{
				// The requested angle is clamped to ±85 degrees, which keeps the tangent below
				// about 11.4 times the breadth.
				double angle = arg.Angle;
				if (angle > 85)
				{
					angle = 85;
				}
				else if (angle < -85)
				{
					angle = -85;
				}
				// 編集前の幅
				double currentWidth = 0d;
                // currentWidth is the length the existing cut removes, tan(angle)·BreadthOfBeam. A
                // positive CutAngle1 counts only for the top handle and a negative one only for
                // the bottom handle; any other pairing gives zero.
                if ((this.CutAngle1 > 0) && (arg.Name == "CutAngleLeftTop"))
                {
					currentWidth = System.Math.Tan(Angle.ToRadian(this.CutAngle1)) * this.BreadthOfBeam;
                }
                else if ((this.CutAngle1 < 0) && (arg.Name == "CutAngleLeftBottom"))
                {
					var tempdouble = -this.CutAngle1;
					currentWidth = System.Math.Tan(Angle.ToRadian(tempdouble)) * this.BreadthOfBeam;
				}
				// 編集後の幅
				double targetWidth = 0d;
				// Only a negative requested angle adds a width, and since its tangent is negative
				// it offsets currentWidth. For example, BreadthOfBeam 300 with CutAngle1 30,
				// dragged from the top to -20, gives 173.2 + (-109.2) = 64.0.
				if (angle < 0)
                {
					targetWidth = System.Math.Tan(Angle.ToRadian(angle)) * this.BreadthOfBeam;
				}
				// 梁長さが変える
				double currentLength = targetWidth + currentWidth;
				// Length shrinks by the net width, here 64.0, or grows when the net width is
				// negative.
				Length = Length - currentLength;
				// 変更位置を算出
				Point allSize = Vector * currentLength * 0.5;
				// The base point shifts along Vector by half the length change, 32.0 in the
				// example, keeping the sign of that change.
				basePoint = basePoint + allSize;
				// 現在の傾きを更新する
				if (arg.Name == "CutAngleLeftBottom")
				{
					// The bottom handle stores the clamped angle unchanged, and the top handle
					// stores its negation.
					this.CutAngle1 = angle;
				}
				else
				{
					this.CutAngle1 = -angle;
				}
			}
			else if ((arg.Name == "CutAngleRightTop") || (arg.Name == "CutAngleRightBottom"))
			{
				double angle = arg.Angle;
				if (angle > 85)
				{
					angle = 85;
				}
				else if (angle < -85)
				{
					angle = -85;
				}
				// 編集前の幅
				double currentWidth = 0d;
				// The right end mirrors the left. A negative CutAngle2 is read for the top handle
				// and a positive one for the bottom handle.
				if ((this.CutAngle2 < 0) && (arg.Name == "CutAngleRightTop"))
				{
					var tempdouble = - this.CutAngle2;
					currentWidth = System.Math.Tan(Angle.ToRadian(tempdouble)) * this.BreadthOfBeam;
				}
				else if ((this.CutAngle2 > 0) && (arg.Name == "CutAngleRightBottom"))
				{   
					currentWidth = System.Math.Tan(Angle.ToRadian(CutAngle2)) * this.BreadthOfBeam;
				}
				// 編集後の幅
				double targetWidth = 0d;
				if (angle < 0)
				{
					targetWidth = System.Math.Tan(Angle.ToRadian(angle)) * this.BreadthOfBeam;
				}
				// 梁長さが変える
				double currentLength = targetWidth + currentWidth;
				Length = Length - currentLength;
				// 変更位置を算出
				Point allSize = -Vector * currentLength * 0.5;
				// The base point moves the opposite way along Vector from the left-end case, still
				// by half the length change.
				basePoint = basePoint + allSize;
				// 現在の傾きを更新する
				if (arg.Name == "CutAngleRightBottom")
				{
					// The sign rule is the reverse of CutAngle1: the bottom handle stores the
					// negated angle and the top handle stores it unchanged.
					this.CutAngle2 = -angle;
				}
				else
				{
					this.CutAngle2 = angle;
				}
			}
		}

		public virtual void ModifyTilt(ModifyTiltArg arg)
		{
			// Both handles change OffsetOfBack by arg.Value with opposite signs, yet both move
			// BasePoint by half of it along Normal. For example, Value 100 on the left lowers
			// OffsetOfBack by 100, on the right raises it by 100, and either way BasePoint shifts
			// 50 along Normal. Names other than these two change nothing after Backup.
			base.Backup();
			if ((arg.Name == "LeftPointOfUpper"))
			{
				double currentWidth = arg.Value;
				double newOffsetOfBack = this.OffsetOfBack - currentWidth;
				Point unitVector = this.Normal * ((this.OffsetOfBack - newOffsetOfBack)) * 0.5;
				Point newBasePoint = this.BasePoint + unitVector;
				this.BasePoint = newBasePoint;
				this.OffsetOfBack = newOffsetOfBack;

			}
			else if ((arg.Name == "RightPointOfUpper"))
            {   
				double currentWidth = arg.Value;
				double newOffsetOfBack = this.OffsetOfBack + currentWidth;
				Point unitVector = this.Normal * ((this.OffsetOfBack - newOffsetOfBack)) * 0.5;
				Point newBasePoint = this.BasePoint - unitVector;
				this.BasePoint = newBasePoint;
				this.OffsetOfBack = newOffsetOfBack;
			}
		}

		public virtual Point GetRouteInfomationBasePoint(bool connectCenter)
		{
			// The anchor lies half the beam depth below BasePoint, against Normal; connectCenter
			// has no effect on it.
			Point vector = this.Normal * (this.BackOfBeam) * 0.5;
			Point basePointPoint = this.BasePoint - vector;
			// GC.KeepAlive only keeps this instance reachable up to this call; it does not affect
			// the returned point.
			GC.KeepAlive(this);
			return basePointPoint;
		}

		public virtual Point GetFrameRouteVector()
		{
			return this.Vector;
		}

		public virtual Point GetFrameRouteNormal()
		{
			return this.Normal;
		}
		
		public virtual double GetFrameShapeWidth()
		{
			return BreadthOfBeam;
		}

		public virtual double GetFrameShapeHeight()
		{
			return BackOfBeam;
		}

		public virtual Alignment GetFrameRouteInfomationTextAlignment()
		{
			return Alignment.Bottom;
		}

		public virtual double GetFrameRouteOffsetOfArc()
		{
			// Only ArcType, including its Arc alias, reports OffsetOfArc; every other type reports
			// 0 even if OffsetOfArc holds a value.
			if (this.Type == BeamType.ArcType)
            {
				return this.OffsetOfArc;
            }
			else
            {
				return 0d;
            }
		}

		public override bool IsNearShape(Entity entity)
		{
			// Anything that is not an ABeam gives false. Each later check returns false at its
			// first mismatch, and true means every check selected by this beam's Type passed.
			ABeam door = entity as ABeam;
			if (door == null)
				return false;
			// Positions are compared after adding ExternalBasePoint, applied only to whichever
			// beam is external, so an external beam and a local beam can still match.
			Point cell = this.BasePoint;
			Point cantBasePoint = door.BasePoint;
			if (this.IsExternal == true)
			{
				Point docBasePoint = this.ExternalBasePoint;
				cell = cell + docBasePoint;
			}
			if (door.IsExternal == true)
			{
				Point docBasePoint = door.ExternalBasePoint;
				cantBasePoint = cantBasePoint + docBasePoint;
			}
			if (cell.IsNear(cantBasePoint) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			Point vector = door.Vector;
			if (this.Vector.IsNear(vector) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			Point normal = door.Normal;
			if (this.Normal.IsNear(normal) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.Type != door.Type)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (Calc.IsNearValue(this.BreadthOfBeam, door.BreadthOfBeam) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (Calc.IsNearValue(this.BackOfBeam, door.BackOfBeam) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (Calc.IsNearValue(this.Length, door.Length) == false)
			{
				GC.KeepAlive(this);
				return false;
			}

			// Arc beams compare OffsetOfArc in place of OffsetOfBack.
			if (this.Type == BeamType.ArcType) {
				if (Calc.IsNearValue(this.OffsetOfArc, door.OffsetOfArc) == false)
				{
					GC.KeepAlive(this);
					return false;
				}
            } else {
				if (Calc.IsNearValue(this.OffsetOfBack, door.OffsetOfBack) == false)
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			if (this.Type == BeamType.HType)
			{
				Point cutVector1 = door.CutVector1;
				if (this.CutVector1.IsNear(cutVector1) == false)
				{
					GC.KeepAlive(this);
					return false;
				}
				Point cutVector2 = door.CutVector2;
				if (this.CutVector2.IsNear(cutVector2) == false)
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			// Cube, including Rectangular and Square, requires equal cut angles at both ends. An
			// end's haunch settings are compared only when its cut angle is near zero.
			if (this.Type == BeamType.Cube)
			{
				if (Calc.IsNearValue(this.CutAngle1, door.CutAngle1) == false)
				{
					GC.KeepAlive(this);
					return false;
				}
				if (Calc.IsNearValue(this.CutAngle2, door.CutAngle2) == false)
				{
					GC.KeepAlive(this);
					return false;
				}
				// shape 1
				if (Calc.IsNearValue(this.CutAngle1, door.CutAngle1) && Calc.IsNearZero(this.CutAngle1))
                {
					// shape 1 type
					if (this.HaunchStyle1 != door.HaunchStyle1)
					{
						GC.KeepAlive(this);
						return false;
					}
					// 無し以外
					if (this.HaunchStyle1 != HaunchStyle.None)
                    {
						// LevelDrop and LevelHaunch also compare OffsetOfBreadth1. Every other
						// style except None compares only Breadth1, Back1 and HaunchLength1.
						if ((this.HaunchStyle1 == HaunchStyle.LevelDrop) || (this.HaunchStyle1 == HaunchStyle.LevelHaunch))
						{
							if (Calc.IsNearValue(this.OffsetOfBreadth1, door.OffsetOfBreadth1) == false)
							{
								GC.KeepAlive(this);
								return false;
							}
						}
						// Breadth
						if (Calc.IsNearValue(this.Breadth1, door.Breadth1) == false)
						{
							GC.KeepAlive(this);
							return false;
						}
						// Back
						if (Calc.IsNearValue(this.Back1, door.Back1) == false)
						{
							GC.KeepAlive(this);
							return false;
						}
						// HaunchLength
						if (Calc.IsNearValue(this.HaunchLength1, door.HaunchLength1) == false)
						{
							GC.KeepAlive(this);
							return false;
						}
					}
				}
				// shape 2
				if (Calc.IsNearValue(this.CutAngle2, door.CutAngle2) && Calc.IsNearZero(this.CutAngle2))
				{
					// shape 2 type
					if (this.HaunchStyle2 != door.HaunchStyle2)
					{
						GC.KeepAlive(this);
						return false;
					}
					// 無し以外
					if (this.HaunchStyle2 != HaunchStyle.None)
					{
						if ((this.HaunchStyle2 == HaunchStyle.LevelDrop) || (this.HaunchStyle2 == HaunchStyle.LevelHaunch))
						{
							if (Calc.IsNearValue(this.OffsetOfBreadth2, door.OffsetOfBreadth2) == false)
							{
								GC.KeepAlive(this);
								return false;
							}
						}
						// Breadth
						if (Calc.IsNearValue(this.Breadth2, door.Breadth2) == false)
						{
							GC.KeepAlive(this);
							return false;
						}
						// Back
						if (Calc.IsNearValue(this.Back2, door.Back2) == false)
						{
							GC.KeepAlive(this);
							return false;
						}
						// HaunchLength
						if (Calc.IsNearValue(this.HaunchLength2, door.HaunchLength2)==false)
						{
							GC.KeepAlive(this);
							return false;
						}
					}
				}
			}
			// shape 3 hType
			if (this.Type == BeamType.HType)
			{	// WebThickness
				// For HType, cover thickness and shape are compared only when IsResistCover is
				// set. The check just before this has already required both beams to agree on that
				// flag.
				if (Calc.IsNearValue(this.WebThickness, door.WebThickness) == false)
				{
					GC.KeepAlive(this);
					return false;
				}
				// FlangeThickness
				if (Calc.IsNearValue(this.FlangeThickness, door.FlangeThickness) == false)
				{
					GC.KeepAlive(this);
					return false;
				}
				if (this.IsResistCover != door.IsResistCover) 
				{
					GC.KeepAlive(this);
					return false;
				}
				if (this.IsResistCover) 
				{
                    // ResistCoverThickness
                    var thicknesst = (double)door.ResistCoverThickness;
					if (Calc.IsNearValue(this.ResistCoverThickness, thicknesst) == false)
					{
						GC.KeepAlive(this);
						return false;
					}
                    // ResistCoverShape
                    if (this.ResistCoverShape != door.ResistCoverShape)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
			}
			return true;
		}

		public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
        {
			base.CopyViewportInfo(sourceViewportID, copyViewportID);
			// Base viewport data is always copied. Cover data is copied only when IsResistCover is
			// set and resistCoverSetting is non-null, after a shared-mode backup.
			if (this.IsResistCover) // 耐熱被覆有りの時に処理実行
			{
				base.Backup(BackupHiddenLinesMode.Shared);
				ResistCoverSetting resistCoverSetting = this.resistCoverSetting;
				if (resistCoverSetting != null)
				{
					resistCoverSetting.CopyViewportInfo(sourceViewportID, copyViewportID);
				}
			}
			GC.KeepAlive(this);
		}

        #region IFireCompartmentArchitecture メンバー

        public virtual FireCompartmentPenetrationArgs.ArchitectureItem[] GetFireCompartmentArchitectureItems()
		{
			// Arc beams give an arc item. Other beams give a polyface item when OffsetOfBack is
			// nonzero and a plane item otherwise. Every path returns a one-element array.
			if (this.IsShapeArc())
			{
                Arc arc = this.GetArc();
                // The arc drops one beam depth against its Normal before the external offset is
                // added. The bounds use its two ends, a point one depth above the center, and, for
                // each axis not parallel to the normal, the arc projections of center plus and
                // minus that axis.
                var move = -arc.Normal * this.BackOfBeam;
				arc.Move(move);

				// Arc変形時も外部基点の移動に対応
				if (this.IsExternal)
				{
					var externalbasePoint = this.ExternalBasePoint;
					arc.Move(externalbasePoint);
				}

				var points = new PointArray();
				points.Add(arc.S);
				points.Add(arc.E);
				points.Add(arc.Center + arc.Normal * BackOfBeam);
				if (!Point.IsParallel(arc.Normal, Point.XVector))
				{
					points.Add(arc.Center + Point.XVector);
					points.Add(arc.Project(arc.Center + Point.XVector));
					points.Add(arc.Project(arc.Center - Point.XVector));
				}
				if (!Point.IsParallel(arc.Normal, Point.YVector))
				{
					points.Add(arc.Center + Point.YVector);
					points.Add(arc.Project(arc.Center + Point.YVector));
					points.Add(arc.Project(arc.Center - Point.YVector));
				}
				if (!Point.IsParallel(arc.Normal, Point.ZVector))
				{
					points.Add(arc.Center + Point.ZVector);
					points.Add(arc.Project(arc.Center + Point.ZVector));
					points.Add(arc.Project(arc.Center - Point.ZVector));
				}
				var item = new FireCompartmentPenetrationArgs.ArchitectureArcPlaneItem();
				item.EntityKey = this.EntityKey;
				item.ArchitectureType = FireCompartmentArchitectureType.Beam;
				// One label is used for HType and the other for every other type, ArcType
				// included.
				item.ArchitectureMaterial = this.Type == BeamType.HType ? "H鋼梁" : "RC梁";
				item.FloorName = this.BaseFloorName;
				item.MinimumPoint = points.Minimum();
				item.MaximumPoint = points.Maximum();
				item.Arc = arc;
				item.Depth = this.BackOfBeam;

				return new FireCompartmentPenetrationArgs.ArchitectureItem[] { item };
			}
			var vector = this.Vector;
			var vectorOfYD = this.YVector; // normal × vector
			var normal = this.Normal;
			var depth = this.BackOfBeam;
			// A sloped top tilts the face: the normal becomes the direction of
			// YVector·OffsetOfBack + Normal·depth, and depth becomes its length. With unit
			// vectors, OffsetOfBack 100 and depth 600 give about 608.3.
			if (!Calc.IsNearZero(OffsetOfBack)) // 更にBeam上部の傾斜が存在した場合
			{
				var totalVector = vectorOfYD * this.OffsetOfBack + normal * depth;
				var newNormal = totalVector.UnitVector();
				vectorOfYD = Point.Cross(newNormal, vector);
				normal = newNormal;
				depth = totalVector.Length();
			}
			// The quad's two top corners sit at ±Length/2 along Vector, and its bottom corners lie
			// one depth down the tilted normal. One bottom corner then drops a further
			// |OffsetOfBack|: index 2 when the offset is positive, index 1 when it is negative.
			var item2 = new FireCompartmentPenetrationArgs.ArchitecturePolyfaceItem();
			if (!Calc.IsNearZero(OffsetOfBack)) // 更にBeam上部の傾斜が存在した場合
			{
				// 傾斜の面積の場合
				var allPoints = new PointArray(4);

				// 始点
				allPoints.Add(this.BasePoint + vector * this.Length / 2d);
				// 始点のU軸の傾斜位置 
				allPoints.Add(this.BasePoint + vector * this.Length / 2d - normal * depth);
				// 点のU軸の傾斜位置 
				allPoints.Add(this.BasePoint - vector * this.Length / 2d - normal * depth);
				// 終点
				allPoints.Add(this.BasePoint - vector * this.Length / 2d);

				// 傾斜位置
				if (OffsetOfBack > 0) // 上面の前方
				{
					// 終点のU軸の傾斜位置 
					allPoints[2] = allPoints[2] - normal * OffsetOfBack;
				}
				else if (OffsetOfBack < 0) // 上面の後方
				{
					// 始点のU軸の傾斜位置 
					allPoints[1] = allPoints[1] + normal * OffsetOfBack;
				}
				// 対象物品属性情報
				var ployface = new Polyface();
				// 法線ベクトル
				ployface.Normal = vectorOfYD;
				// Vector
				ployface.Vector = vector;
				// 図形全体の重心
				ployface.Point = allPoints.CenterPoint;
				// The points are set before the external move, so the move shifts them as well.
				ployface.SetPoints(allPoints);
				// 外部基点が存在した場合
				if (this.IsExternal)
				{
					var docBasePoint = this.ExternalBasePoint;
					ployface.Move(docBasePoint);
				}

				// The bounds are read after the move, so they already include ExternalBasePoint.
				var points = ployface.GetPoints();

				// EntityKey
				item2.EntityKey = this.EntityKey;
				// ArchitectureType
				item2.ArchitectureType = FireCompartmentArchitectureType.Beam;
				// ArchitectureMaterial
				item2.ArchitectureMaterial = Type == BeamType.HType ? "H鋼梁" : "RC梁";
				// FloorName
				item2.FloorName = this.BaseFloorName;
				// MinimumPoint
				item2.MinimumPoint = points.Minimum();
				// MaximumPoint
				item2.MaximumPoint = points.Maximum();
				// Plane
				item2.Polyface = ployface;

				GC.KeepAlive(this);
				return new FireCompartmentPenetrationArgs.ArchitectureItem[] { item2 };
			}

			// In the flat case the face is a Length-by-depth rectangle centered half a depth below
			// BasePoint, in the plane of Vector and Normal.
			var rectangle = new Rectangle();
			rectangle.Normal = vectorOfYD;
			rectangle.Vector = vector;
			rectangle.Center = BasePoint - normal * depth / 2.0;
			rectangle.Width = this.Length;
			rectangle.Height = depth;

			if (this.IsExternal == true)
			{
				var docBasePoint = this.ExternalBasePoint;
				rectangle.Move(docBasePoint);
			}

			var min = rectangle.Center;
			var max = rectangle.Center;
			// min and max start at the center and widen over the four get_Edge points, giving the
			// rectangle's axis-aligned bounds.
			for (int i = 0; i < 4; i++)
			{
				Point edge = rectangle.get_Edge(i);
				min.Minimize(edge);
				max.Maximize(edge);
			}

			{
				var item = new FireCompartmentPenetrationArgs.ArchitecturePlaneItem();
				item.EntityKey = this.EntityKey;
				item.ArchitectureType = FireCompartmentArchitectureType.Beam;
				item.ArchitectureMaterial = this.Type == BeamType.HType ? "H鋼梁" : "RC梁";
				item.FloorName = this.BaseFloorName;
				item.MinimumPoint = min;
				item.MaximumPoint = max;
				item.Plane = rectangle;

				return new FireCompartmentPenetrationArgs.ArchitectureItem[] { item };
			}
		}
        #endregion
        /// <summary>
        /// This is a serializable record of one haunch's style and dimensions, with no logic of its
        /// own.
        /// </summary>
        [Serializable]
        public class HaunchValues
        {
            public HaunchStyle style;
            public double length;
            public double straightLength;
            public double breadth;
            public double levelLength;
            public double back;
            public double offsetOfBreadth;
        }
    }
}
