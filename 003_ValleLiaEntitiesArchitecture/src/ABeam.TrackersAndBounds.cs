/*
 * Builds the interactive editing handles, the hidden-line and shading entities, the bounding boxes
 * and the viewport clip test for a beam. Most of these read the beam's geometry through
 * GetPrimitives. CreateTrackers picks its handles from the beam Type (ArcType, HType or another
 * type), the haunch style and cut angle of each end, OffsetOfBack and OffsetOfArc. For arc-shaped
 * beams, both CreateTrackers and IntersectsViewportClipBox expect the first primitive to be a
 * CubeBend and take the fan geometry from it. The methods that end with GC.KeepAlive(this) keep
 * the beam reachable until just before they return.
 */
using System;
using System.Windows.Forms;

using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Shading;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Arc = ValleLia.Math.Arc;

namespace ValleLia.Entities.Architecture
{
	/// <summary>架構図形：梁データ</summary>
	public partial class ABeam : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList,
		IMeasure, IModifyOnAxis, IModifyAngle, IModifyTilt, IRoute, IRouteInfomation, IFrameRoute,
		IFrameArcRoute, IBaseFloorName, IBeamPenetrationAreaTarget, IBeamNumber, IBeamUnderDistance, IFireCompartmentArchitecture
	{
		/// <summary>関連処理のためのトラッカーを作成する</summary>
		/// <param name="drawingSurface">図形が描かれる空間</param>
		/// <returns>トラッカー群</returns>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			// Handles are collected in the order they are created; any Create...Tracker call that
			// returns null is skipped, so the final set can be smaller than the branches suggest.
			Trackers trackers = new Trackers();
			
			//傾き変更トラッカー
			if (this.Type != BeamType.ArcType)
			{
				// Tilt handles sit on the left and right upper points and move along Normal; arc
				// beams get none.
				Tracker trkTilt = CreateModifyTiltTracker(drawingSurface, "LeftPointOfUpper", this.LeftPointOfUpper, this.LeftPointOfUpper, this.Normal);
				if (trkTilt != null)
				{
					trackers.Add(trkTilt);
				}
				trkTilt = CreateModifyTiltTracker(drawingSurface, "RightPointOfUpper", this.RightPointOfUpper, this.RightPointOfUpper, this.Normal);
				if (trkTilt != null)
				{
					trackers.Add(trkTilt);
				}
			}
			
			// Left-end haunch handles exist only when HaunchStyle1 is not DirectMode and CutAngle1
			// is near zero, so a cut end hides them; the right end below repeats this with
			// HaunchStyle2 and CutAngle2.
			if (this.HaunchStyle1 != HaunchStyle.DirectMode && this.CutAngle1.IsNearZero()){
				
				//左・左上・左下点
				if (this.Type != BeamType.HType)
				{
					// For beams other than HType, only LevelHaunch and LevelDrop get the upper top
					// and bottom handles, which move apart along +YVector and -YVector.
					if (this.HaunchStyle1 == HaunchStyle.LevelHaunch
					    || this.HaunchStyle1 == HaunchStyle.LevelDrop)
					{
						Tracker trkUpper = CreateModifyNoMenuOnAxisTracker(
							drawingSurface,
							"LeftTopPointOfUpper",
							this.LeftTopPointOfUpper,
							this.LeftTopPointOfUpper,
							this.YVector);
						if (trkUpper != null)
						{
							trackers.Add(trkUpper);
						}
						trkUpper = CreateModifyNoMenuOnAxisTracker(
							drawingSurface,
							"LeftBottomPointOfUpper",
							this.LeftBottomPointOfUpper,
							this.LeftBottomPointOfUpper,
							-this.YVector);
						if (trkUpper != null)
						{
							trackers.Add(trkUpper);
						}
						
					}
				}
				// The lower left point moves along -Normal, so dragging it changes the lower side
				// at this end.
				Tracker trk1 = CreateModifyNoMenuOnAxisTracker(
					drawingSurface,
					"LeftPointOfLower",
					this.LeftPointOfLower,
					this.LeftPointOfLower,
					-this.Normal);
				if (trk1 != null)
				{
					trackers.Add(trk1);
				}
				// The bend handle is the midpoint of the top and bottom bend points; for example,
				// top (100,50,0) and bottom (100,-50,0) give (100,0,0). It moves along Vector,
				// into the beam from the left end.
				Point p = (this.LeftTopPointOfBend + this.LeftBottomPointOfBend) * 0.5;
				Tracker trk2 = CreateModifyNoMenuOnAxisTracker(
					drawingSurface,
					"LeftPointOfBend",
					p,
					p,
					this.Vector);
				if (trk2 != null)
				{
					trackers.Add(trk2);
				}
 
				// HType beams also get the straight-part point, and with LevelHaunch the lower top
				// and bottom points plus the level haunch point.
				if (this.Type == BeamType.HType)
				{
					trk1 = CreateModifyNoMenuOnAxisTracker(
						drawingSurface,
						"HaunchStraightPoint1",
						this.HaunchStraightPoint1,
						this.HaunchStraightPoint1,
						this.Vector);
					if (trk1 != null)
					{
						trackers.Add(trk1);
					}
					if (this.HaunchStyle1 == HaunchStyle.LevelHaunch)
					{
						trk2 = CreateModifyNoMenuOnAxisTracker(
							drawingSurface,
							"LeftTopPointOfUpper",
							this.LeftTopPointOfLower,
							this.LeftTopPointOfLower,
							this.YVector);
						if (trk2 != null)
						{
							trackers.Add(trk2);
						}
						trk2 = CreateModifyNoMenuOnAxisTracker(
							drawingSurface,
							"LeftBottomPointOfUpper",
							this.LeftBottomPointOfLower,
							this.LeftBottomPointOfLower,
							-this.YVector);
						if (trk2 != null)
						{
							trackers.Add(trk2);
						}
						Tracker trk32 = CreateModifyNoMenuOnAxisTracker(
							drawingSurface,
							"LevelHaunchPoint1",
							this.LevelHaunchPoint1,
							this.LevelHaunchPoint1,
							this.Vector);
						if (trk32 != null)
						{
							// The level haunch point is limited to a single drag axis.
							trk32.Mode = TrackerMode.OnlyOneAxis;
							trackers.Add(trk32);
						}
					}
				}
			}
			// The right end mirrors the left: directions along the beam axis use -Vector, because
			// this end faces the opposite way.
			if (this.HaunchStyle2 != HaunchStyle.DirectMode && this.CutAngle2.IsNearZero()){
				
				//右・右上・右下点
				if (this.Type != BeamType.HType)
				{
					if (this.HaunchStyle2  == HaunchStyle.LevelHaunch
					    || this.HaunchStyle2  == HaunchStyle.LevelDrop)
					{
						Tracker trkUpper = CreateModifyNoMenuOnAxisTracker(
							drawingSurface,
							"RightTopPointOfUpper",
							this.RightTopPointOfUpper,
							this.RightTopPointOfUpper,
							this.YVector);
						if (trkUpper != null)
						{
							trackers.Add(trkUpper);
						}
						trkUpper = CreateModifyNoMenuOnAxisTracker(
							drawingSurface,
							"RightBottomPointOfUpper",
							this.RightBottomPointOfUpper,
							this.RightBottomPointOfUpper,
							-this.YVector);
						if (trkUpper != null)
						{
							trackers.Add(trkUpper);
						}
						
					}
				}

				Tracker trk1 = CreateModifyNoMenuOnAxisTracker(
					drawingSurface,
					"RightPointOfLower",
					this.RightPointOfLower,
					this.RightPointOfLower,
					-this.Normal);
				if (trk1 != null)
				{
					trackers.Add(trk1);
				}
				// Midpoint of the right bend points, dragged along -Vector toward the beam middle.
				Point p = (this.RightTopPointOfBend + this.RightBottomPointOfBend) * 0.5;
				Tracker trk2 = CreateModifyNoMenuOnAxisTracker(
					drawingSurface,
					"RightPointOfBend",
					p,
					p,
					-this.Vector);
				if (trk2 != null)
				{
					trackers.Add(trk2);
				}
				if (this.Type == BeamType.HType)
				{
					trk1 = CreateModifyNoMenuOnAxisTracker(
						drawingSurface,
						"HaunchStraightPoint2",
						this.HaunchStraightPoint2,
						this.HaunchStraightPoint2,
						-this.Vector);
					if (trk1 != null)
					{
						trackers.Add(trk1);
					}
					if (this.HaunchStyle2 == HaunchStyle.LevelHaunch)
					{
						trk2 = CreateModifyNoMenuOnAxisTracker(
							drawingSurface,
							"RightTopPointOfUpper",
							this.RightTopPointOfLower,
							this.RightTopPointOfLower,
							this.YVector);
						if (trk2 != null)
						{
							trackers.Add(trk2);
						}
						trk2 = CreateModifyNoMenuOnAxisTracker(
							drawingSurface,
							"RightBottomPointOfUpper", 
							this.RightBottomPointOfLower,
							this.RightBottomPointOfLower,
							-this.YVector);
						if (trk2 != null)
						{
							trackers.Add(trk2);
						}

						// The right level haunch point moves along -Vector and, like the left one,
						// is limited to one axis.
						Tracker trk3 = CreateModifyNoMenuOnAxisTracker(
							drawingSurface,
							"LevelHaunchPoint2",
							this.LevelHaunchPoint2,
							this.LevelHaunchPoint2,
							-this.Vector);
						if (trk3 != null)
						{
							trk3.Mode = TrackerMode.OnlyOneAxis;
							trackers.Add(trk3);
						}
					}
				}
			}
			
			//90型のために下のリブに調整トラッカーを追加
			if (this.Type == BeamType.ArcType) {
				//扇型の場合は、下リブの中心をつかんでドラッグして扇型の深さを指定する。
				Point p = (this.CenterPointOfLower + this.CenterPointOfUpper) / 2;
				// On arc beams a single grip at the midpoint of the upper and lower centre points
				// moves along YVector to set the fan depth; it uses the arc colour and SimpleGrip
				// mode.
				Tracker trkArc = CreateModifyNoMenuOnAxisTracker(
											drawingSurface,
											"CenterPointOfArc",
											p,
											p,
											this.YVector);
				if (trkArc != null) {
					trkArc.ClientColorNo = SystemColorNo.Arc;
					trkArc.Mode = TrackerMode.SimpleGrip;
					trackers.Add(trkArc);
				}

				// Assumes the first primitive is a CubeBend; its Theta, Deflection and
				// ShapeOfLower define the fan.
				if (this.IsShapeArc()) {
					//扇型のトラッカーを追加
					CubeBend cb = GetPrimitives(drawingSurface)[0] as CubeBend;

					//扇型の円弧
					Arc a = new Arc();
					// The arc starts at the lower shape's Vector rotated by Theta about -YVector
					// and sweeps Theta; this method only uses its Center later.
					a.StartAngle = 0;
					a.SweepAngle = cb.Theta;
					a.Vector = cb.ShapeOfLower.Vector;
					a.Vector.RotateV(-cb.ShapeOfLower.YVector, cb.Theta);
					a.Normal = cb.ShapeOfLower.YVector;
					// The radius reaches half a beam breadth past Deflection, and the centre lies
					// Deflection back along the lower Vector and half BackOfBeam down along
					// YVector.
					a.Radius = cb.Deflection + this.BreadthOfBeam * 0.5;

					Point v2 = cb.ShapeOfLower.YVector * this.BackOfBeam / 2;
					Point v3 = cb.ShapeOfLower.Vector * cb.Deflection;
					Point c = cb.ShapeOfLower.Center - v3 - v2;
					a.Center = c;
					
					Point ptRight = new Point();
					Point ptLeft = new Point();
					string rightName;
					string leftName;
					string rightTopName;
					string rightBottomName;
					string leftTopName;
					string leftBottomName;
					// A positive OffsetOfArc keeps the natural names and rotation axes. Zero or a
					// negative offset swaps left with right and top with bottom, and flips the
					// sign of Normal used as the axis. ptRight and ptLeft hold directions, not
					// positions.
					if (this.OffsetOfArc > 0) {
						//上端にオフセットがある
						rightName = "RightPointOfUpper";
						ptRight = -this.Normal;
						leftName = "LeftPointOfUpper";
						ptLeft = this.Normal;
						rightTopName = "RightTopPointOfUpper";
						rightBottomName = "RightBottomPointOfUpper";
						leftTopName = "LeftTopPointOfUpper";
						leftBottomName = "LeftBottomPointOfUpper";
					}else {
						//下端にオフセットがある
						rightName = "LeftPointOfUpper";
						ptRight = this.Normal;
						leftName = "RightPointOfUpper";
						ptLeft = -this.Normal;
						rightTopName = "LeftBottomPointOfUpper";
						rightBottomName = "LeftTopPointOfUpper";
						leftTopName = "RightBottomPointOfUpper";
						leftBottomName = "RightTopPointOfUpper";	
					}
					
					//ハンチを移動するトラッカー
					Point v = this.YVector;
					// The haunch drag direction is YVector tilted by half the fan angle about the
					// end's axis; for example, Theta 60 tilts it by 30, so the handle follows the
					// slanted end face.
					v.RotateV(ptRight, cb.Theta * 0.5);
					// The handle sits on RightTopPointOfUpper, but the name passed is whichever
					// one the offset branch chose.
					Tracker tr1 = CreateModifyOnAxisTracker(
												drawingSurface,
												rightTopName,
												this.RightTopPointOfUpper,
												this.RightTopPointOfUpper,
												v);
					if (tr1 != null) {
						tr1.Mode = TrackerMode.OnlyOneAxis;
						trackers.Add(tr1);
					}
					tr1 = CreateModifyOnAxisTracker(
						drawingSurface,
						rightBottomName,
						this.RightBottomPointOfUpper,
						this.RightBottomPointOfUpper,
						-v);
					if (tr1 != null) {
						tr1.Mode = TrackerMode.OnlyOneAxis;
						trackers.Add(tr1);
					}

					v = this.YVector;
					v.RotateV(ptLeft, cb.Theta * 0.5);
					tr1 = CreateModifyOnAxisTracker(
						drawingSurface,
						leftTopName,
						this.LeftTopPointOfUpper,
						this.LeftTopPointOfUpper,
						v);
					if (tr1 != null) {
						tr1.Mode = TrackerMode.OnlyOneAxis;
						trackers.Add(tr1);
					}
					tr1 = CreateModifyOnAxisTracker(
						drawingSurface,
						leftBottomName,
						this.LeftBottomPointOfUpper,
						this.LeftBottomPointOfUpper,
						-v);
					if (tr1 != null) {
						tr1.Mode = TrackerMode.OnlyOneAxis;
						trackers.Add(tr1);
					}

					//扇型の角度調整トラッカー
					Point pt1 = this.RightPointOfLower;
					// The angle handle for the right end rotates about ptRight around the arc
					// centre, with its reference direction running from the centre to the lower
					// right point.
					Line l = new Line(a.Center, pt1);
					Point v1 = l.Vector;
					Tracker tr2 = CreateModifyAngleTracker(
											drawingSurface,
											rightName,
											this.RightPointOfUpper,
											a.Center,
											ptRight,
											v1,
											0);
					if (tr2 != null) {
						tr2.Mode = TrackerMode.OnlyOneAxis;
						trackers.Add(tr2);
					}
					
					Point pt2 = this.LeftPointOfLower;
					l = new Line(a.Center, pt2);
					// v2 is reused here as the reference direction toward the lower left point.
					v2 = l.Vector;
					tr2 = CreateModifyAngleTracker(
											drawingSurface,
											leftName,
											this.LeftPointOfUpper,
											a.Center,
											ptLeft,
											v2,
											0);
					if (tr2 != null) {
						tr2.Mode = TrackerMode.OnlyOneAxis;
						trackers.Add(tr2);
					}
					
				}
			}
				
			//ハンチのカットのトラッカーを作る
			if (this.Type != BeamType.ArcType && this.OffsetOfBack == 0) {
				//扇型はカット無し
				double offset = this.BreadthOfBeam * 0.25;
				Point ptStart = this.LeftBottomPointOfUpper;
				Point ptEnd = this.LeftTopPointOfUpper;
				// The shift along the beam is offset times tan(CutAngle), so the grip follows the
				// cut line. For example, breadth 200 gives offset 50: at CutAngle1 0 the grip is
				// 50 below the bottom point, and at 45 it also moves 50 along Vector.
				Point v = this.Vector * offset * System.Math.Tan(Angle.ToRadian(this.CutAngle1));
				Point p = this.YVector * offset;
				Point pt = ptStart - p + v;
				Tracker tr1 = CreateModifyAngleTracker(
										drawingSurface,
										"CutAngleLeftBottom",
										pt,
										ptEnd,
										this.Normal,
										-this.YVector,
										0);
				if (tr1 != null) {
					tr1.ToolTipText = "端部の角度を変更します。";
					tr1.Mode = TrackerMode.SimpleGrip;
					trackers.Add(tr1);
				}
				v = this.Vector * offset * System.Math.Tan(Angle.ToRadian(this.CutAngle1));
				p = this.YVector * offset;
				// The top grip mirrors the bottom one: above the top point and shifted back along
				// -Vector, pivoting on the bottom point.
				pt = ptEnd + p - v;
				tr1 = CreateModifyAngleTracker(
										drawingSurface,
										"CutAngleLeftTop",
										pt,
										ptStart,
										-this.Normal,
										this.YVector,
										0);
				if (tr1 != null) {
					tr1.ToolTipText = "端部の角度を変更します。";
					tr1.Mode = TrackerMode.SimpleGrip;
					trackers.Add(tr1);
				}
				// The right end uses CutAngle2, and each handle's first direction has the opposite
				// Normal sign to its left counterpart.
				ptStart = this.RightBottomPointOfUpper;
				ptEnd = this.RightTopPointOfUpper;
				v = this.Vector * offset * System.Math.Tan(Angle.ToRadian(this.CutAngle2));
				p = this.YVector * offset;
				pt = ptStart - p + v;
				tr1 = CreateModifyAngleTracker(
										drawingSurface,
										"CutAngleRightBottom",
										pt,
										ptEnd,
										-this.Normal,
										-this.YVector,
										0);
				if (tr1 != null) {
					tr1.ToolTipText = "端部の角度を変更します。";
					tr1.Mode = TrackerMode.SimpleGrip;
					trackers.Add(tr1);
				}
				v = this.Vector * offset * System.Math.Tan(Angle.ToRadian(this.CutAngle2));
				p = this.YVector * offset;
				pt = ptEnd + p - v;
				tr1 = CreateModifyAngleTracker(
										drawingSurface,
										"CutAngleRightTop",
										pt,
										ptStart,
										this.Normal,
										this.YVector,
										0);
				if (tr1 != null) {
					tr1.ToolTipText = "端部の角度を変更します。";
					tr1.Mode = TrackerMode.SimpleGrip;
					trackers.Add(tr1);
				}
				
			}
			
			//左点トラッカー
			Tracker trk = CreateModifyOnAxisTracker(
					drawingSurface,
					"LeftPointOfUpper",
					this.LeftPointOfUpper,
					this.LeftPointOfUpper,
					-this.Vector);
			// An arc beam with a non-zero OffsetOfArc gets a SimpleGrip here. Other beam types get
			// one-axis dragging when Normal, transformed by the surface matrix, fails IsNearXY.
			// Arc beams with a zero offset keep the default mode.
			if (trk != null)
			{
				//アークタイプで、オフセットを与えていた場合は、いろいろと制約が発生するので、このトラッカーをいじれないようにした。
				if (this.Type == BeamType.ArcType && !this.OffsetOfArc.IsNearZero()) {
					trk.Mode = TrackerMode.SimpleGrip;
				}else if (this.Type != BeamType.ArcType) {
					//上の三つ以外の梁で、左右の点を処理
					Matrix  m = drawingSurface.TransformMatrix;
					Point b = this.Normal * m;
					if (!b.IsNearXY ()) {
					    trk.Mode = TrackerMode.OnlyOneAxis;
					}
				}

				trackers.Add(trk);
			}

			//右点トラッカー
			trk = CreateModifyOnAxisTracker(
					drawingSurface,
					"RightPointOfUpper",
					this.RightPointOfUpper,
					this.RightPointOfUpper,
					this.Vector);
			// Same mode rules as the left point handle, with the drag direction +Vector.
			if (trk != null)
			{
				//アークタイプで、オフセットを与えていた場合は、いろいろと制約が発生するので、このトラッカーをいじれないようにした。
				if (this.Type == BeamType.ArcType && !this.OffsetOfArc.IsNearZero()) {
					trk.Mode = TrackerMode.SimpleGrip;
				}else if (this.Type != BeamType.ArcType) {
					//上の三つ以外の梁で、左右の点を処理
					Matrix  m = drawingSurface.TransformMatrix;
					Point b = this.Normal * m;
					if (!b.IsNearXY ()) {
						trk.Mode = TrackerMode.OnlyOneAxis;
					}
				}
				trackers.Add(trk);
			}
			
			//上端中央点トラッカー
			trk = CreateModifyOnAxisTracker(
					drawingSurface,
					"CenterPointOfUpper",
					this.CenterPointOfUpper,
					this.CenterPointOfUpper,
					this.Normal);
			// The upper centre moves along Normal and the lower centre along -Normal.
			if (trk != null)
			{
				trackers.Add(trk);
			}
			
			//下端中央点トラッカー
			trk = CreateModifyOnAxisTracker(
					drawingSurface,
					"CenterPointOfLower",
					this.CenterPointOfLower,
					this.CenterPointOfLower,
					-this.Normal);
			if (trk != null)
			{
				trackers.Add(trk);
			}

			//アークタイプでオフセットを与えたときは、一度作ったデータはいじれないようにした。
			if (this.Type != BeamType.ArcType || this.OffsetOfArc.IsNearZero()){
				//上点トラッカー
				trk = CreateModifyOnAxisTracker(
						drawingSurface,
						"TopPointOfUpper",
						this.TopPointOfUpper,
						this.TopPointOfUpper,
						this.YVector);
				// Top and bottom handles are built only for non-arc beams or arc beams whose
				// OffsetOfArc is near zero; they move along +YVector and -YVector.
				if (trk != null)
				{
					trackers.Add(trk);
				}
				//下点トラッカー
				trk = CreateModifyOnAxisTracker(
						drawingSurface,
						"BottomPointOfUpper",
						this.BottomPointOfUpper,
						this.BottomPointOfUpper,
						-this.YVector);
				if (trk != null)
				{
					trackers.Add(trk);
				}
			}

			//移動トラッカー
			Tracker mt = CreateMoveTracker(drawingSurface, this.BasePoint);
			// Both the move handle and the rotate handle sit at BasePoint and are limited to one
			// axis; the rotate handle's angle comes from Normal and Vector.
			if (mt != null)
			{
				mt.Mode = TrackerMode.OnlyOneAxis;
				trackers.Add(mt);
			}
			//回転トラッカー
			Tracker rt = CreateRotateTracker(drawingSurface, this.BasePoint, GetRotateTrackerAngle(this.Normal, this.Vector, null));
			if (rt != null)
			{
				rt.Mode = TrackerMode.OnlyOneAxis;
				trackers.Add(rt);
			}

			GC.KeepAlive(this);

			return trackers;
		}

		/// <summary>隠れ線削除用の実体を作成する</summary>
		/// <param name="drawingSurface">図形が描かれる空間</param>
		/// <param name="gap">間隔</param>
		/// <returns>隠れ線実体</returns>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			// If the base entity cannot be made, the method returns null without reading any
			// primitives.
			HiddenEntity ent = CreateBasicHiddenEntity(drawingSurface, gap);
			if (ent == null)
			{
				return null;
			}
		
			// The envelope data is converted to local coordinates before each primitive adds its
			// hidden items; a null envelope is passed to them as it is.
			EnvelopeData envelopeData = GetEnvelopeData(drawingSurface);	//包絡ソリッドデータのリストを取得
			if (envelopeData != null)
			{
				envelopeData.Transform(drawingSurface, false);	//包絡図形の頂点座標リストをローカル座標系に変換
			}

			bool updated = false;
			// This overload takes three true flags and an updated reference, unlike the plain call
			// used for shading.
			PrimitiveList plst = GetPrimitives(drawingSurface, true, true, true, ref updated);
			if (plst != null && plst.Count > 0)
			{
				foreach (Primitive p in plst)
				{
					p.AddHiddenItemsToHiddenEntity(ent, drawingSurface, envelopeData); 
				}
			}

			GC.KeepAlive(this);
			
			return ent;
		}
		
		/// <summary>陰影データを作成する</summary>
		/// <param name="shadingDocument">ドキュメントの陰影付け用のデータ</param>
		/// <returns>見えなくなる陰影付け用の実体の配列</returns>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			// Returns null when the base shading entity is null.
			ShadingEntity ent = CreateBasicShadingEntity(shadingDocument);
			if (ent == null)
			{
				return null;
			}

			// The colour stays Transparent unless CheckMode is on; then every primitive gets the
			// check colour before it adds its shading items.
			System.Drawing.Color col = System.Drawing.Color.Transparent;
			if (this.CheckMode)
			{
				col = GetDisplayCheckColor();
			}
			
			// The primitives are fetched without a drawing surface.
			PrimitiveList plst = GetPrimitives(null);	//プリミティブデータのリストを取得
			if (plst != null && plst.Count > 0)
			{
				foreach (Primitive p in plst)
				{
					if (this.CheckMode)
					{
						p.SetCGColor(col);
					}
					
					p.AddShadingItemsToShadingEntity(ent, shadingDocument.Settings);
				}
			}


			ShadingSettings shadingSetting = shadingDocument.Settings;
			
			//スリーブ穴の処理
			if (shadingSetting.CreatePerforateSleeve)
			{
				// Sleeve drill holes are added after all primitives, and only when the settings
				// request them.
				AddDrillToShadingEntity(ent, shadingSetting);
			}
			return ent;
		}
		
		/// <summary>領域計算を行なう</summary>
		/// <param name="drawingSurface">図形が描かれる空間</param>
		/// <returns>領域計算後の包含境界</returns>
		public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
		{
			// The surface overload returns a box centred on BasePoint, with all other box members
			// left at their defaults.
			Box box = new Box();
			Point p = this.BasePoint;
			box.Center = p;
			return box;
		}
		
		/// <summary>領域計算を行なう</summary>
		/// <returns>領域計算後の包含境界</returns>
		public override Box GetBoundingBox()
		{
			PrimitiveList plst = GetPrimitives(null);
			// With exactly one primitive, that primitive's own box is returned; otherwise a box
			// aligned to the beam is built.
			if (plst.Count == 1)
			{
				Box ret1 = plst[0].GetBoundingBox();
				GC.KeepAlive(this);
				
				return ret1;
			}
			
			//耐火被覆のスクリーン上の表示がおかしかったので、Zoom時に存在範囲が作られていないことを修正するためのもの
			Box ret =new Box();
			if (this.IsShapeHType() && this.IsResistCover) {
				// For HType beams with a fire cover, the box grows by the cover thickness. For
				// example, breadth 200 and thickness 50 give width 300, back 600 gives height 650,
				// and the centre sits 325 behind along Normal.
				double dmbk = this.ResistCoverThickness / 2d;
				Point v2 = this.Normal * (this.BackOfBeamWithOffsetOfBack / 2 + dmbk);
				Point v3 = this.Vector * this.Length / 2;
				Point c = this.BasePoint - v3 - v2;
				ret.Center = c;
				Point v = this.Vector;
				ret.Normal = v;
				v = this.YVector;
				ret.Vector = v;
				double width = this.ResistCoverThickness * 2;
				ret.Width = this.BreadthOfBeam + width;
				double height = this.ResistCoverThickness;
				ret.Height =this.BackOfBeamWithOffsetOfBack  + height;
				ret.Depth = this.Length;
			}else {
				// The centre is BasePoint moved back half the length along Vector and half the
				// depth along Normal. For example, Length 6000 and depth 600 give BasePoint -
				// 3000·Vector - 300·Normal. The box Normal is the beam Vector and its Depth is the
				// length.
				Point v2 = this.Normal * this.BackOfBeamWithOffsetOfBack / 2;
				Point v3 = this.Vector * this.Length / 2;
				Point c = this.BasePoint - v3 - v2;
				ret.Center = c;
				Point v = this.Vector;
				ret.Normal = v;
				v = this.YVector;
				ret.Vector = v;
				ret.Width = this.BreadthOfBeam;
				ret.Height =this.BackOfBeamWithOffsetOfBack;
				ret.Depth = this.Length;
			}
			
			return ret;
		}

		/// <summary>計測用のトラッカー用領域計算を行なう</summary>
		/// <param name="viewport">ビューポート</param>
		/// <param name="point">メニューを開いたポイント</param>
		/// <returns>領域計算後の包含境界</returns>
		public override Box GetBoundingBoxForMeasureTracker(Viewport viewport, Point point)
		{
			Box ret = new Box();
			Point e = EndPoint;
			Point s = StartPoint;
			// The centre is the menu point projected onto the start-to-end line through the paper
			// matrix; Depth is left unset, so the box covers only the cross-section.
			Point p = Line.Project(viewport.ToPaperMatrix, s, e, point);
			ret.Center = p;
			Point v = this.Vector;
			ret.Normal = v;
			v = this.YVector;
			ret.Vector = v;
			ret.Width = this.BreadthOfBeam;
			ret.Height =this.BackOfBeamWithOffsetOfBack;
			return ret;
		}
		
		/// <summary>ビューポートのクリッピング範囲にあるかどうか</summary>
		/// <param name="viewport">ビューポート</param>
		/// <returns>ビューポートに表示できるかどうか表示できる場合はtrue</returns>
		public override bool IntersectsViewportClipBox(Viewport viewport)
		{
			// Arc-shaped beams are tested with an arc rebuilt from the CubeBend. Here the radius
			// is Deflection alone and the centre is moved only along the lower Vector, unlike the
			// handle arc, which adds half the breadth and half the back.
			if (this.IsShapeArc()) {
				//隠れ線を作るときの扇型の存在範囲を計算するとだめだったので、
				//多分存在範囲でバグが取れないだけと思われるので、円弧で判定する
				CubeBend cb = GetPrimitives(null) [0]as CubeBend;
				Arc a = new Arc();
				a.StartAngle = 0;
				a.SweepAngle = cb.Theta;
				a.Vector = cb.ShapeOfLower.Vector;
				a.Vector.RotateV(-cb.ShapeOfLower.YVector, cb.Theta);
				a.Normal = cb.ShapeOfLower.YVector;
				a.Radius = cb.Deflection;
				
				Point v2 = cb.ShapeOfLower.Vector * cb.Deflection;
				Point c = cb.ShapeOfLower.Center - v2;
				a.Center = c;
				
				bool q = viewport.ClipBox.Intersects(a);
				GC.KeepAlive(this);
				
				return q;
			}
			// Other shapes are tested with the line from GetClipBaseLine.
			Line l = GetClipBaseLine();
			bool ret =  viewport.ClipBox.Intersects(l);
			GC.KeepAlive(this);
			
			return ret;
		}
	}
}
