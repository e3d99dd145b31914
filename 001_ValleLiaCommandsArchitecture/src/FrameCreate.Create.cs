/*
 * Builds or updates a preview beam, pillar or wall entity from the points already picked in
 * selectPoint plus the current pointer position or angle, taking sizes and attributes from
 * panelStyle and panelDisplay. Each method creates its entity field through CreateEntity only when
 * it is still null, so repeated calls while dragging overwrite the same object. Every method calls
 * SetEntityCommon before setting its own geometry and ends with CreateRouteInfomationText for the
 * latest point and entity. Beam methods force the picked points onto one floor height from
 * FloorHeightSetting, and Position values 0 and 2 move the beam edge by half its breadth to one
 * side or the other.
 */
using System;
using ValleLia.Databases;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Math;

namespace ValleLia.Commands.Architecture
{
	public partial class FrameCreate : Command
	{

		/// <summary>
		/// Treats p1 as the arc centre and p2 as one arc end, then gets the other end po by turning
		/// p2 about p1 by the picked angle in degrees; needs at least two entries in selectPoint.
		/// </summary>
		private void CreateBeamArcType1(SelectedAngleOnPlane moveAngle)
		{

			var p1 = selectPoint[0].Point;
			var p2 = selectPoint[1].Point;
			// Both ends get the same Z, so the distances and rotation below work in one horizontal
			// plane at the floor height.
			var zOffset = FloorHeightSetting.GetHeight(panelStyle.SelectedFloorName, panelStyle.IntervalFromTop);
			p1.Z = zOffset;
			p2.Z = zOffset;
			if (entityBeam == null)
			{
				// 新規エンティティの作成
				entityBeam = (ABeam)CreateEntity(typeof(ABeam));
			}

			var beta = moveAngle.Angle;

			// Subtracting p1, rotating about Z and adding p1 back turns p2 about p1 instead of
			// about the origin.
			var po = p2;
			po -= p1;

			po.RotateZ(beta);

			po += p1;

			// For a negative angle the two ends swap so the arc always sweeps from p2 to po by a
			// positive angle, which the sine and cosine formulas below rely on.
			if (beta < 0)
			{
				var swap = po;
				po = p2;
				p2 = swap;
				beta = beta * -1.0;
			}

			var trackNormal = selectPoint[0].Normal;

			// trackVector and beamVector point from the centre to each arc end; they set the
			// radial shift below and, summed, the direction of the chord midpoint.
			var line1 = new Line(p1, p2);
			var trackVector = line1.Vector;

			var line2 = new Line(p1, po);
			var beamVector = line2.Vector;

			// Position 0 pushes both ends outward along their radius by half the breadth and
			// Position 2 pulls them inward; p1 stays put, so l measured below is the radius of the
			// shifted edge.
			if (panelStyle.Position == 0)
			{
				// 開口でＨ形鋼
				p2 += trackVector * panelStyle.BreadthOfBeam / 2.0;
				po += beamVector * panelStyle.BreadthOfBeam / 2.0;
			}
			else if (panelStyle.Position == 2)
			{
				//　内側でＨ形鋼
				p2 -= trackVector * panelStyle.BreadthOfBeam / 2.0;
				po -= beamVector * panelStyle.BreadthOfBeam / 2.0;
			}

			SetEntityCommon();
			double l;
			double halfBeta;
			l = p2.Distance(p1);
			halfBeta = beta * 0.5;
			// Chord and centre-to-chord distance from radius l and half angle; for l = 1000 and
			// beta = 90 the chord is about 1414.2, wo about 707.1 and the arc offset l - wo about
			// 292.9.
			double aleng = System.Math.Sin(Angle.ToRadian(halfBeta)) * l * 2;
			double wo = System.Math.Cos(Angle.ToRadian(halfBeta)) * l;

			// The beam vector runs along the chord, from po towards p2.
			var line3 = new Line(po, p2);
			var va = line3.Vector;
			entityBeam.Vector = va;
			entityBeam.Normal = trackNormal;

			// wo turns negative once halfBeta passes 90, so the sign flip in the else branch keeps
			// BasePoint at distance |wo| from p1 along the summed end directions, which is the
			// chord midpoint in both cases.
			if (beta < 180)
			{
				var lv1 = trackVector + beamVector;
				var aaa = lv1.UnitVector() * wo;
				var bp = p1 + aaa;
				entityBeam.BasePoint = bp;
			}
			else
			{
				var lv = trackVector + beamVector;
				var aa = lv.UnitVector() * wo;
				var bp = p1 - aa;
				entityBeam.BasePoint = bp;
			}


			entityBeam.Length = aleng;
			entityBeam.OffsetOfArc = (l - wo);
			entityBeam.BreadthOfBeam = panelStyle.BreadthOfBeam;
			entityBeam.BackOfBeam = panelStyle.BackOfBeam;
			entityBeam.IntervalFromTop = panelStyle.IntervalFromTop;
			entityBeam.BaseFloorName = panelStyle.SelectedFloorName;
			entityBeam.WebThickness = panelStyle.WebThickness;
			entityBeam.FlangeThickness = panelStyle.FlangeThickness;
			var e = entityBeam;
			// Text is placed at the second picked point even when the ends were swapped above.
			CreateRouteInfomationText(selectPoint[1], e);

		}


		/// <summary>
		/// Builds an arc beam whose chord runs from the first pick to the pointer and whose bulge
		/// is panelStyle.OffsetOfArc; a zero offset gives a straight beam.
		/// </summary>
		private void CreateBeamArcType2(SelectedPoint movePoint)
		{
			var p1 = selectPoint[0].Point; // ポイント番号順にする
			var p2 = movePoint.Point;
			var zOffset = FloorHeightSetting.GetHeight(panelStyle.SelectedFloorName, panelStyle.IntervalFromTop);
			p1.Z = zOffset;
			p2.Z = zOffset;
			if (entityBeam == null)
			{
				// 新規エンティティの作成
				entityBeam = (ABeam)CreateEntity(typeof(ABeam));
			}

			SetEntityCommon();

			Point p = p2 - p1;
			var vector = p.UnitVector();
			entityBeam.Vector = vector;

			var normal = Point.ZVector;
			entityBeam.Normal = normal;
			entityBeam.BreadthOfBeam = panelStyle.BreadthOfBeam;
			entityBeam.BackOfBeam = panelStyle.BackOfBeam;
			entityBeam.Length = p1.Distance(p2);
			entityBeam.BasePoint = (p1 + p2) / 2;
			entityBeam.IntervalFromTop = panelStyle.IntervalFromTop;
			entityBeam.BaseFloorName = panelStyle.SelectedFloorName;
			entityBeam.WebThickness = panelStyle.WebThickness;
			entityBeam.FlangeThickness = panelStyle.FlangeThickness;
			// A negative offset sets inout, which reverses the direction of the Position shifts
			// below.
			entityBeam.OffsetOfArc = panelStyle.OffsetOfArc; // 曲げ具合
			var inout = false;
			if (entityBeam.OffsetOfArc < 0)
			{
				inout = true;
			}

			var bwidth = entityBeam.Length;
			var bheight = entityBeam.OffsetOfArc;
			// rangle is half the arc's central angle from half-chord and sagitta, and radius
			// follows from the half chord; for Length 2000 and offset 500, atan(0.5) is about
			// 26.57, rangle about 53.13 degrees, sin 0.8 and radius 1250.
			var rangle = System.Math.Atan2(bheight * 2, bwidth) * 2;
			var radius = bwidth / (System.Math.Sin(rangle) * 2);

			var lv1 = entityBeam.Vector * entityBeam.Length / 2; //左右の線間
			var p4 = entityBeam.BasePoint - lv1;
			var lv = entityBeam.Vector * entityBeam.Length / 2; //左右の線間
			var p3 = entityBeam.BasePoint + lv;
			// The centre lies at BasePoint + YVector * (radius - offset), which is 750 from the
			// chord midpoint in the example above.
			var cp4 = entityBeam.YVector * (radius - bheight); //直下の弧の円心
			var cp = entityBeam.BasePoint + cp4;

			var line4 = new Line(cp, p4);
			var yoko2 = line4.Vector; //円に対して４までの横要素 単位ベクトル
			var line3 = new Line(cp, p3);
			var yoko1 = line3.Vector; //円に対して３までの横要素 単位ベクトル

			// Moving both ends along their centre-to-end directions changes the radius by half the
			// breadth while keeping the angle, so Length becomes the chord at the new radius; with
			// radius 1250, breadth 200 and Position 2, r is 1350 and Length 2160, while
			// OffsetOfArc keeps the panel value.
			if (entityBeam.OffsetOfArc != 0)
			{
				var r = radius; //半径
				if (panelStyle.Position == 2)
				{
					if (inout)
					{
						p4 += yoko2 * entityBeam.BreadthOfBeam / 2;
						p3 += yoko1 * entityBeam.BreadthOfBeam / 2;
					}
					else
					{
						p4 += -yoko2 * entityBeam.BreadthOfBeam / 2;
						p3 += -yoko1 * entityBeam.BreadthOfBeam / 2;
					}
					r = entityBeam.BreadthOfBeam * 0.5 + radius; //半径
				}
				else if (panelStyle.Position == 0)
				{
					if (inout)
					{
						p4 += -yoko2 * entityBeam.BreadthOfBeam / 2;
						p3 += -yoko1 * entityBeam.BreadthOfBeam / 2;
					}
					else
					{
						p4 += yoko2 * entityBeam.BreadthOfBeam / 2;
						p3 += yoko1 * entityBeam.BreadthOfBeam / 2;
					}
					r = radius - entityBeam.BreadthOfBeam * 0.5; //半径
				}

				var h = System.Math.Sin(rangle) * r * 2;
				entityBeam.Length = h;

				var cp2 = (p4 + p3) / 2;
				entityBeam.BasePoint = cp2;

			}
			else
			{
				if (panelStyle.Position == 2)
				{
					var bp = entityBeam.BasePoint + entityBeam.YVector * entityBeam.BreadthOfBeam / 2;
					entityBeam.BasePoint = bp;
				}
				else if (panelStyle.Position == 0)
				{
					var bp = entityBeam.BasePoint - entityBeam.YVector * entityBeam.BreadthOfBeam / 2;
					entityBeam.BasePoint = bp;
				}
			}

			CreateRouteInfomationText(movePoint, entityBeam);

		}


		/// <summary>
		/// Builds an arc beam through picked points: the first two picks are the chord ends and the
		/// pointer sets the bulge; with only one pick the pointer is the chord end and the bulge
		/// point sits on the chord midpoint, giving zero offset and a straight beam.
		/// </summary>
		private void CreateBeamArcType3(SelectedPoint movePoint)
		{
			var p1 = selectPoint[0].Point;
			Point p2;
			if (selectPoint.Count >= 2)
			{
				p2 = selectPoint[1].Point;
			}
			else
			{
				p2 = movePoint.Point;
			}
			Point arcPoint;
			if (selectPoint.Count >= 2)
			{
				arcPoint = movePoint.Point;
			}
			else
			{
				arcPoint = (p1 + p2) / 2;
			}
			var zOffset = FloorHeightSetting.GetHeight(panelStyle.SelectedFloorName, panelStyle.IntervalFromTop);
			p1.Z = zOffset;
			p2.Z = zOffset;
			arcPoint.Z = zOffset;
			if (entityBeam == null)
			{
				// 新規エンティティの作成
				entityBeam = (ABeam)CreateEntity(typeof(ABeam));
			}

			SetEntityCommon();

			var p = p2 - p1;
			var vector = p.UnitVector();
			entityBeam.Vector = vector;

			var normal = Point.ZVector;
			entityBeam.Normal = normal;
			entityBeam.BreadthOfBeam = panelStyle.BreadthOfBeam;
			entityBeam.BackOfBeam = panelStyle.BackOfBeam;
			entityBeam.Length = p1.Distance(p2);
			entityBeam.BasePoint = (p1 + p2) / 2;
			entityBeam.IntervalFromTop = panelStyle.IntervalFromTop;
			entityBeam.BaseFloorName = panelStyle.SelectedFloorName;
			entityBeam.WebThickness = panelStyle.WebThickness;
			entityBeam.FlangeThickness = panelStyle.FlangeThickness;
			var chord = new Line(p1, p2);
			// The offset is the plan distance from the chord line to the bulge point, made
			// negative when the bulge point lies more than 90 degrees away from YVector as seen
			// from the chord midpoint.
			var offset = chord.DistanceXY(arcPoint);
			var inout = false;
			var yVector = entityBeam.YVector;
			var midPoint = (p1 + p2) / 2;
			var line2 = new Line(midPoint, arcPoint);
			var arcDirection = line2.Vector;
			if (arcDirection.Angle(yVector) > 90)
			{
				offset = -offset;
				inout = true;
			}
			entityBeam.OffsetOfArc = offset;
			var length = entityBeam.Length;
			var offsetOfArc = entityBeam.OffsetOfArc;
			// Same half-angle and radius formulas as the arc with a panel offset, here fed by the
			// measured offset.
			var radian = System.Math.Atan2(offsetOfArc * 2, length) * 2;
			var radius = length / (System.Math.Sin(radian) * 2);

			var lv1 = entityBeam.Vector * entityBeam.Length / 2;
			Point startSide = entityBeam.BasePoint - lv1;
			var lv = entityBeam.Vector * entityBeam.Length / 2;
			Point endSide = entityBeam.BasePoint + lv;
			var cp4 = entityBeam.YVector * (radius - offsetOfArc);
			Point cp = entityBeam.BasePoint + cp4;

			var line5 = new Line(cp, startSide);
			var side1 = line5.Vector;
			var line6 = new Line(cp, endSide);
			var side2 = line6.Vector;
			// After shifting the ends by half the breadth, both Length and OffsetOfArc are
			// recomputed for the new radius r at the same angle; with radius 1250, angle about
			// 53.13 degrees, breadth 200 and Position 2, r is 1350, Length 2160 and OffsetOfArc
			// 1350 - 810 = 540.
			if (entityBeam.OffsetOfArc != 0)
			{
				var r = radius;
				if (panelStyle.Position == 2)
				{
					if (inout)
					{
						startSide += side1 * entityBeam.BreadthOfBeam / 2;
						endSide += side2 * entityBeam.BreadthOfBeam / 2;
					}
					else
					{
						startSide += -side1 * entityBeam.BreadthOfBeam / 2;
						endSide += -side2 * entityBeam.BreadthOfBeam / 2;
					}
					r = entityBeam.BreadthOfBeam * 0.5 + radius;
				}
				else if (panelStyle.Position == 0)
				{
					if (inout)
					{
						startSide += -side1 * entityBeam.BreadthOfBeam / 2;
						endSide += -side2 * entityBeam.BreadthOfBeam / 2;
					}
					else
					{
						startSide += side1 * entityBeam.BreadthOfBeam / 2;
						endSide += side2 * entityBeam.BreadthOfBeam / 2;
					}
					r = radius - entityBeam.BreadthOfBeam * 0.5;
				}
				var w = System.Math.Cos(radian) * r;
				var h = System.Math.Sin(radian) * r * 2;
				entityBeam.Length = h;
				entityBeam.OffsetOfArc = r - w;
				Point basePoint = (startSide + endSide) / 2;
				entityBeam.BasePoint = basePoint;
			}
			else if (panelStyle.Position == 2)
			{
				var shift = entityBeam.YVector * entityBeam.BreadthOfBeam / 2;
				Point basePoint = entityBeam.BasePoint + shift;
				entityBeam.BasePoint = basePoint;
			}
			else if (panelStyle.Position == 0)
			{
				var shift = -entityBeam.YVector * entityBeam.BreadthOfBeam / 2;
				Point basePoint = entityBeam.BasePoint + shift;
				entityBeam.BasePoint = basePoint;
			}
			CreateRouteInfomationText(movePoint, entityBeam);
		}


		/// <summary>
		/// Sizes a pillar from two opposite corners: both are mapped into the plane of the
		/// pointer's normal and vector, and the absolute X and Y differences become Width and
		/// Height, with BasePoint at the midpoint of the two world points.
		/// </summary>
		private void CreatePillar1(SelectedPoint movePoint)
		{

			var firstPoint = selectPoint[0];
			var vector = movePoint.Vector;
			var normal = movePoint.Normal;

			if (entityPillar == null)
			{
				// 新規エンティティの作成
				entityPillar = (APillar)CreateEntity(typeof(APillar));
			}

			SetEntityCommon();

			entityPillar.Vector = vector;
			entityPillar.Normal = normal;

			var matrix = Matrix.ToPlane(normal, vector);

			var start = firstPoint.Point * matrix;
			var end = movePoint.Point * matrix;
			start.Z = end.Z;
			entityPillar.Height = System.Math.Abs(start.Y - end.Y);
			entityPillar.Width = System.Math.Abs(start.X - end.X);
			entityPillar.Depth = panelStyle.Depth;
			Point basePoint = (firstPoint.Point + movePoint.Point) * 0.5;
			entityPillar.BasePoint = basePoint;
			entityPillar.IntervalFromBottom = panelStyle.IntervalFromBottom;
			entityPillar.BaseFloorName = panelStyle.SelectedFloorName;
			entityPillar.WebThickness = panelStyle.WebThickness;
			entityPillar.FlangeThickness = panelStyle.FlangeThickness;
			entityPillar.Thickness = panelStyle.Thickness;
			entityPillar.HaveBrokenLine = panelStyle.HaveBrokenLine;

			// Swaps the two extents and turns Vector by 90 degrees about Normal.
			if (panelStyle.IsRotate90)
			{
				var depth2 = entityPillar.Height;
				var width2 = entityPillar.Width;
				entityPillar.Width = depth2;
				entityPillar.Height = width2;
				var rotated = entityPillar.Vector;
				var normal2 = entityPillar.Normal;
				rotated.RotateV(normal2, 90);
				entityPillar.Vector = rotated;
			}

			// Only H and O type pillars set cover fields; O type is always given a round cover,
			// while H type takes the shape chosen on the panel.
			switch (frameStyle)
			{
				case FrameCreateStyles.PillarHType:
				case FrameCreateStyles.PillarOType:
					entityPillar.IsResistCover = panelStyle.IsResistCover; // CoverOn

					if (panelStyle.IsResistCover)
					{

						if (frameStyle == FrameCreateStyles.PillarHType)
						{
							entityPillar.ResistCoverShape = panelStyle.ResistCoverShape;
						}
						else
						{
							entityPillar.ResistCoverShape = ResistCoverSetting.Shape.Round;
						}
						entityPillar.ResistCoverThickness = panelStyle.ResistThickness;
						entityPillar.ResistCoverColor = panelDisplay.CoverColor;
						entityPillar.ResistCoverWidth = panelDisplay.CoverWidth;
						entityPillar.ResistCoverPattern = panelDisplay.CoverPattern;
						entityPillar.ResistCoverPaint = panelDisplay.CoverPaint;
					}
					break;
			}
			CreateRouteInfomationText(movePoint, entityPillar);
		}

		/// <summary>
		/// Places a pillar of panel size at the pointer; BasePoint is the pillar centre, so each
		/// Alignment moves it by half the width along Vector and/or half the height along YVector
		/// until the chosen edge or corner sits on the pointer, and other values leave it centred.
		/// </summary>
		private void CreatePillar2(SelectedPoint movePoint)
		{
			// 移動ポイント上に配置(中心合わせ基準)
			// エンティティの移動ポイントの向きに柱を配置
			// 寸法に合わせて配置

			if (entityPillar == null)
			{
				// 新規エンティティの作成
				entityPillar = (APillar)CreateEntity(typeof(APillar));
			}

			SetEntityCommon();
			entityPillar.Vector = movePoint.Vector;
			entityPillar.Normal = movePoint.Normal;
			entityPillar.Height = panelStyle.Height;
			entityPillar.Width = panelStyle.Width;
			entityPillar.Depth = panelStyle.Depth;
			entityPillar.BasePoint = movePoint.Point;

			if (panelStyle.Alignment == Alignment.LeftBottom)
			{
				// LeftBottom example: width 400 and height 300 move the centre +200 along Vector
				// and +150 along YVector, so the pointer ends up on the corner at the -Vector,
				// -YVector side.
				var shiftY = entityPillar.YVector * entityPillar.Height * 0.5;
				var shiftX = entityPillar.Vector * entityPillar.Width * 0.5;
				var moved = entityPillar.BasePoint + (shiftX + shiftY);
				entityPillar.BasePoint = moved;
			}
			else if (panelStyle.Alignment == Alignment.LeftTop)
			{
				var shiftY = entityPillar.YVector * entityPillar.Height * 0.5;
				var shift = entityPillar.Vector * entityPillar.Width * 0.5 - shiftY;
				var moved = entityPillar.BasePoint + shift;
				entityPillar.BasePoint = moved;
			}
			else if (panelStyle.Alignment == Alignment.RightBottom)
			{
				var shiftY = entityPillar.YVector * entityPillar.Height * 0.5;
				var shift = -entityPillar.Vector * entityPillar.Width * 0.5 + shiftY;
				var moved = entityPillar.BasePoint + shift;
				entityPillar.BasePoint = moved;
			}
			else if (panelStyle.Alignment == Alignment.RightTop)
			{
				var shiftY = entityPillar.YVector * entityPillar.Height * 0.5;
				var shift = -entityPillar.Vector * entityPillar.Width * 0.5 - shiftY;
				var moved = entityPillar.BasePoint + shift;
				entityPillar.BasePoint = moved;
			}
			else if (panelStyle.Alignment == Alignment.Bottom)
			{
				var shift = entityPillar.YVector * entityPillar.Height * 0.5;
				var moved = entityPillar.BasePoint + shift;
				entityPillar.BasePoint = moved;
			}
			else if (panelStyle.Alignment == Alignment.Top)
			{
				var shift = -entityPillar.YVector * entityPillar.Height * 0.5;
				var moved = entityPillar.BasePoint + shift;
				entityPillar.BasePoint = moved;
			}
			else if (panelStyle.Alignment == Alignment.Left)
			{
				var shift = entityPillar.Vector * entityPillar.Width * 0.5;
				var moved = entityPillar.BasePoint + shift;
				entityPillar.BasePoint = moved;
			}
			else if (panelStyle.Alignment == Alignment.Right)
			{
				var shift = -entityPillar.Vector * entityPillar.Width * 0.5;
				var moved = entityPillar.BasePoint + shift;
				entityPillar.BasePoint = moved;
			}

			entityPillar.IntervalFromBottom = panelStyle.IntervalFromBottom;
			entityPillar.BaseFloorName = panelStyle.SelectedFloorName;
			entityPillar.WebThickness = panelStyle.WebThickness;
			entityPillar.FlangeThickness = panelStyle.FlangeThickness;
			entityPillar.Thickness = panelStyle.Thickness;
			entityPillar.HaveBrokenLine = panelStyle.HaveBrokenLine;

			double len;
			double wid;
			Point inter;
			Point normal;
			// The swap runs after the alignment shift, so that shift used the extents from before
			// the swap.
			if (panelStyle.IsRotate90)
			{
				len = entityPillar.Height;
				wid = entityPillar.Width;
				entityPillar.Width = len;
				entityPillar.Height = wid;
				inter = entityPillar.Vector;
				normal = entityPillar.Normal;
				inter.RotateV(normal, 90);
				entityPillar.Vector = inter;
			}

			switch (frameStyle)
			{
				case FrameCreateStyles.PillarHType:
				case FrameCreateStyles.PillarOType:
					entityPillar.IsResistCover = panelStyle.IsResistCover; // CoverOn

					if (panelStyle.IsResistCover)
					{

						if (frameStyle == FrameCreateStyles.PillarHType)
						{
							entityPillar.ResistCoverShape = panelStyle.ResistCoverShape;
						}
						else
						{
							entityPillar.ResistCoverShape = ResistCoverSetting.Shape.Round;
						}
						entityPillar.ResistCoverThickness = panelStyle.ResistThickness;
						entityPillar.ResistCoverColor = panelDisplay.CoverColor;
						entityPillar.ResistCoverWidth = panelDisplay.CoverWidth;
						entityPillar.ResistCoverPattern = panelDisplay.CoverPattern;
						entityPillar.ResistCoverPaint = panelDisplay.CoverPaint;
					}
					break;
			}

			CreateRouteInfomationText(movePoint, entityPillar);

		}

		/// <summary>
		/// Sizes a pillar from three picks and the pointer: the first two give one edge and its
		/// length, while the third pick and the pointer are projected onto a line through the edge
		/// midpoint at right angles to the edge, and their separation becomes Height.
		/// </summary>
		private void CreatePillar3(SelectedPoint movePoint)
		{

			var norm = movePoint.Normal;
			var point1 = selectPoint[0];
			var point2 = selectPoint[1];
			var linept1 = point1.Point - point2.Point;
			var normalvector = linept1.UnitVector();
			var test1 = movePoint.Normal;
			var test2 = Point.Cross(test1, normalvector);

			if (entityPillar == null)
			{
				// 新規エンティティの作成
				entityPillar = (APillar)CreateEntity(typeof(APillar));
			}

			SetEntityCommon();
			entityPillar.Vector = normalvector;
			entityPillar.Normal = norm;
			entityPillar.Width = point1.Point.Distance(point2.Point);
			entityPillar.Depth = panelStyle.Depth;

			Line track = new Line();

			Point basePosition = (point1.Point + point2.Point) / 2.0;

			track.S = basePosition;

			var vector2 = test2 * 1;

			// The track line is one unit long and serves only as a direction to project onto, and
			// BasePoint is the midpoint of the two projected points.
			track.E = track.S + vector2;
			var projected1 = track.Project(selectPoint[2].Point);
			var projected2 = track.Project(movePoint.Point);
			entityPillar.Height = projected1.Distance(projected2);

			Point basePoint = (projected1 + projected2) / 2;
			entityPillar.BasePoint = basePoint;

			entityPillar.IntervalFromBottom = panelStyle.IntervalFromBottom;
			entityPillar.BaseFloorName = panelStyle.SelectedFloorName;
			entityPillar.WebThickness = panelStyle.WebThickness;
			entityPillar.FlangeThickness = panelStyle.FlangeThickness;
			entityPillar.HaveBrokenLine = panelStyle.HaveBrokenLine;
			entityPillar.Thickness = panelStyle.Thickness;

			// |angle(edge, v) - angle(edge, -v)| is smallest when the edge is at right angles to
			// v; when the edge is nearer to right angles with the pointer vector than with its
			// cross vector, extents are swapped and Vector turned, for example an edge lying along
			// the cross vector gives 0 against 180 and swaps.
			var vector = Point.Cross(movePoint.Normal, movePoint.Vector);
			var b = -movePoint.Vector;
			var b2 = -vector;
			var angleDiff = System.Math.Abs(normalvector.Angle(movePoint.Vector) - normalvector.Angle(b));
			if (angleDiff < System.Math.Abs(normalvector.Angle(vector) - normalvector.Angle(b2)))
			{
				var height = entityPillar.Height;
				var width = entityPillar.Width;
				entityPillar.Width = height;
				entityPillar.Height = width;
				var rotated = entityPillar.Vector;
				var normal = entityPillar.Normal;
				rotated.RotateV(normal, 90);
				entityPillar.Vector = rotated;
			}

			// The panel option swaps again on top of the automatic choice above.
			if (panelStyle.IsRotate90)
			{
				var len = entityPillar.Height;
				var wid = entityPillar.Width;
				entityPillar.Width = len;
				entityPillar.Height = wid;
				var lDirection = entityPillar.Vector;
				Point normal = entityPillar.Normal;
				lDirection.RotateV(normal, 90);
				entityPillar.Vector = lDirection;
			}

			switch (frameStyle)
			{
				case FrameCreateStyles.PillarHType:
				case FrameCreateStyles.PillarOType:
					entityPillar.IsResistCover = panelStyle.IsResistCover; // CoverOn

					if (panelStyle.IsResistCover)
					{

						if (frameStyle == FrameCreateStyles.PillarHType)
						{
							entityPillar.ResistCoverShape = panelStyle.ResistCoverShape;
						}
						else
						{
							entityPillar.ResistCoverShape = ResistCoverSetting.Shape.Round;
						}
						entityPillar.ResistCoverThickness = panelStyle.ResistThickness;
						entityPillar.ResistCoverColor = panelDisplay.CoverColor;
						entityPillar.ResistCoverWidth = panelDisplay.CoverWidth;
						entityPillar.ResistCoverPattern = panelDisplay.CoverPattern;
						entityPillar.ResistCoverPaint = panelDisplay.CoverPaint;
					}
					break;
			}
			CreateRouteInfomationText(movePoint, entityPillar);
		}

		/// <summary>
		/// Makes a round pillar centred on the first pick; the plan distance from the pick to the
		/// pointer is the radius, and twice it is stored as both Width and Height, so offsets of
		/// 300 and 400 give 1000.
		/// </summary>
		private void CreatePillarCylinder1(SelectedPoint movePoint)
		{
			SelectedPoint point;
			point = selectPoint[0];
			Point vector2;
			Point normal;
			vector2 = movePoint.Vector;
			normal = movePoint.Normal;

			if (entityPillar == null)
			{
				// 新規エンティティの作成
				entityPillar = (APillar)CreateEntity(typeof(APillar));
			}

			SetEntityCommon();
			entityPillar.Vector = vector2;
			entityPillar.Normal = normal;
			Matrix coordinateMatrix;
			coordinateMatrix = Matrix.ToPlane(normal, vector2);
			Point p5;
			Point p4;
			p5 = point.Point * coordinateMatrix;
			p4 = movePoint.Point * coordinateMatrix;
			p5.Z = p4.Z;
			double width2;
			double height;
			height = System.Math.Abs(p5.X - p4.X);
			width2 = System.Math.Abs(p5.Y - p4.Y);
			double ra1;
			ra1 = width2 * width2 + height * height;
			double r;
			r = System.Math.Sqrt(ra1) * 2;
			entityPillar.Width = r;
			double r2;
			r2 = System.Math.Sqrt(ra1) * 2;
			entityPillar.Height = r2;

			entityPillar.Depth = panelStyle.Depth;
			entityPillar.BasePoint = point.Point;
			entityPillar.IntervalFromBottom = panelStyle.IntervalFromBottom;
			entityPillar.BaseFloorName = panelStyle.SelectedFloorName;

			CreateRouteInfomationText(movePoint, entityPillar);
		}
		/// <summary>
		/// Makes a round pillar at the pointer whose Width and Height both equal twice the panel
		/// radius.
		/// </summary>
		private void CreatePillarCylinder2(SelectedPoint movePoint)
		{

			if (entityPillar == null)
			{
				// 新規エンティティの作成
				entityPillar = (APillar)CreateEntity(typeof(APillar));
			}

			SetEntityCommon();
			entityPillar.Vector = movePoint.Vector;
			entityPillar.Normal = movePoint.Normal;
			var len = panelStyle.Radius * 2;
			entityPillar.Width = len;
			var wid = panelStyle.Radius * 2;
			entityPillar.Height = wid;
			entityPillar.Depth = panelStyle.Depth;
			entityPillar.BasePoint = movePoint.Point;

			entityPillar.IntervalFromBottom = panelStyle.IntervalFromBottom;
			entityPillar.BaseFloorName = panelStyle.SelectedFloorName;
			CreateRouteInfomationText(movePoint, entityPillar);
		}


		/// <summary>
		/// Sizes a wall from two opposite corners in the pointer's plane, like the first pillar
		/// method, but keeps BreadthOfWall as the larger extent.
		/// </summary>
		private void CreateWall1(SelectedPoint movePoint)
		{

			var point1 = selectPoint[0];
			var central = movePoint.Vector;
			var normal = movePoint.Normal;
			var wall1 = Point.Cross(central, normal);
			if (entityWall == null)
			{
				// 新規エンティティの作成
				entityWall = (AWall)CreateEntity(typeof(AWall));
			}

			SetEntityCommon();
			entityWall.Vector = central;
			entityWall.Normal = normal;
			Matrix matrix;
			matrix = Matrix.ToPlane(normal, central);
			Point stPoint2;
			Point p4;
			stPoint2 = point1.Point * matrix;
			p4 = movePoint.Point * matrix;
			stPoint2.Z = p4.Z;
			double thickness;
			double breadth;
			Point wall2;
			thickness = System.Math.Abs(stPoint2.Y - p4.Y);
			breadth = System.Math.Abs(stPoint2.X - p4.X);
			entityWall.ThicknessOfWall = thickness;
			entityWall.BreadthOfWall = breadth;
			// When the Y extent is larger, the extents swap and Vector becomes the cross product
			// of the pointer vector and normal; for X 200 and Y 3000 the wall gets breadth 3000
			// and thickness 200, while equal extents keep the pointer vector.
			if (entityWall.BreadthOfWall < entityWall.ThicknessOfWall)
			{
				entityWall.Vector = wall1;
				entityWall.ThicknessOfWall = breadth;
				entityWall.BreadthOfWall = thickness;
			}
			entityWall.Depth = panelStyle.Depth;
			wall2 = (point1.Point + movePoint.Point) * 0.5;
			entityWall.BasePoint = wall2;
			entityWall.IntervalFromBottom = panelStyle.IntervalFromBottom;
			entityWall.BaseFloorName = panelStyle.SelectedFloorName;
			entityWall.WallMaterialName = panelStyle.WallMaterialName;
			entityWall.FireProof = panelStyle.FireProof;

			CreateRouteInfomationText(movePoint, entityWall);
		}
	}
}
