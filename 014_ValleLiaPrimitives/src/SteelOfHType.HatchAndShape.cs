/*
 * Builds the 32 vertex positions of an H-shaped steel member and turns selected faces of that
 * solid into hatch, paint or fill polyline items. GetPoints lays out one 12-point end section half
 * the depth behind basePoint and copies it along the normal. For each end it then applies an
 * optional tilted cut (hinged at the Left, Right, Top or Bottom edge), followed by the top, bottom
 * and centre offsets. GetDirectionFlag reduces the normal and horizontal vector to a bit set
 * naming the faces whose outward side points toward +Z. The three Add…To methods walk one shared
 * face table and emit a quadrilateral for every face those bits select.
 */
using System;

using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
	/// <summary>形鋼(Ｈ型)
	/// </summary>
	public partial class SteelOfHType : Primitive
	{
		/// <summary>方向キー:上方
		/// </summary>
		private const byte DirectionTop = 1;

		/// <summary>方向キー:下方
		/// </summary>
		private const byte DirectionBottom = 2;

		/// <summary>方向キー:右方
		/// </summary>
		private const byte DirectionRight = 4;

		/// <summary>方向キー:左方
		/// </summary>
		private const byte DirectionLeft = 8;

		/// <summary>方向キー:前方
		/// </summary>
		private const byte DirectionFront = 16;

		/// <summary>方向キー:後方
		/// </summary>
		private const byte DirectionBack = 32;

		/// <summary>方向判定の許容誤差
		/// </summary>
		private const double DirectionTolerance = 0.001;


		/// <summary>ハッチ線図作成
		/// </summary>
		/// <param name="item">作成先
		/// </param>
		/// <param name="hatchStyle">ハッチ種別
		/// </param>
		/// <param name="points">頂点座標群
		/// </param>
		/// <param name="direction">方向
		/// </param>
		private void AddHatchItemTo(IAddDrawItem item, HatchStyle hatchStyle, PointArray points, byte direction)
		{
			// Each block tests one bit and emits quads from the shared face table. Indices 0–11
			// are one end outline and 12–23 the same outline moved by the depth along the normal,
			// so points[n] and points[n+12] are the two ends of one side edge. Only indices 0–23
			// are read, so the web-end points 24–31 never appear in these faces. The Top bit draws
			// the 0–11 end cap as three quads: one flange, the other flange and the web between
			// them.
			if((direction & DirectionTop) != 0){
				// 上方ハッチ作成
				item.AddHatch( points[ 0], points[11], points[ 2], points[ 1], hatchStyle);
				item.AddHatch( points[ 8], points[ 7], points[ 6], points[ 5], hatchStyle);
				item.AddHatch( points[10], points[ 9], points[ 4], points[ 3], hatchStyle);
			}
			// The Bottom bit draws the 12–23 end cap using the Top corners plus 12, listed in the
			// opposite winding (Top 0,11,2,1 becomes 12,13,14,23).
			if((direction & DirectionBottom) != 0){
				// 下方ハッチ作成
				item.AddHatch( points[12], points[13], points[14], points[23], hatchStyle);
				item.AddHatch( points[17], points[18], points[19], points[20], hatchStyle);
				item.AddHatch( points[15], points[16], points[21], points[22], hatchStyle);
			}
			// Left covers faces looking along cross(normal, vector). Quad 0-1-13-12 is the outer
			// face of the flange on the p0/p1 edge and is always drawn for this bit.
			if((direction & DirectionLeft) != 0){
				// 左方ハッチ作成
				item.AddHatch( points[ 0], points[ 1], points[13], points[12], hatchStyle);
				// When Left is the only bit set, the normal and vector have near-zero Z. The inner
				// faces of the far flange (4-5 and 8-9) then face the same way as the outer face
				// in front of them, so they are added only when another bit is also set.
				if(direction != DirectionLeft){
					item.AddHatch( points[ 4], points[ 5], points[17], points[16], hatchStyle);
					item.AddHatch( points[ 8], points[ 9], points[21], points[20], hatchStyle);
				}
			}
			// Front covers the three faces on the -vector side of the outline: the flange edge
			// 1-2, the web face 3-4 and the flange edge 5-6.
			if((direction & DirectionFront) != 0){
				// 前方ハッチ作成
				item.AddHatch( points[ 1], points[ 2], points[14], points[13], hatchStyle);
				item.AddHatch( points[ 3], points[ 4], points[16], points[15], hatchStyle);
				item.AddHatch( points[ 5], points[ 6], points[18], points[17], hatchStyle);
			}
			// Right mirrors Left. Quad 6-7-19-18 is the outer face of the far flange and is always
			// drawn for this bit. The inner faces 2-3 and 10-11 of the near flange are added only
			// when Right is combined with another bit.
			if((direction & DirectionRight) != 0){
				// 右方ハッチ作成
				item.AddHatch( points[ 6], points[ 7], points[19], points[18], hatchStyle);
				if(direction != DirectionRight){
					item.AddHatch( points[ 2], points[ 3], points[15], points[14], hatchStyle);
					item.AddHatch( points[10], points[11], points[23], points[22], hatchStyle);
				}
			}
			// Back covers the three +vector faces 7-8, 9-10 and 11-0. The last quad wraps from
			// index 11 back to 0 to close the outline.
			if((direction & DirectionBack) != 0){
				// 後方ハッチ作成
				item.AddHatch( points[ 7], points[ 8], points[20], points[19], hatchStyle);
				item.AddHatch( points[ 9], points[10], points[22], points[21], hatchStyle);
				item.AddHatch( points[11], points[ 0], points[12], points[23], hatchStyle);
			}
		}

		/// <summary>塗りつぶし面図作成
		/// </summary>
		/// <param name="points">頂点座標群
		/// </param>
		/// <param name="direction">方向
		/// </param>
		/// <param name="items">図形作成先
		/// </param>
		private void AddPaintItemTo(PrimitiveCreator items, PointArray points, byte direction)
		{
			// Uses the same bit tests, face table and order as AddHatchItemTo, but hands each quad
			// to PrimitiveCreator.AddPaint without a style. Hatch, paint and fill only stay
			// matched if a change to the table is made in all three methods.
			if((direction & DirectionTop) != 0){
				// 上方面塗り作成
				items.AddPaint( points[ 0], points[11], points[ 2], points[ 1]);
				items.AddPaint( points[ 8], points[ 7], points[ 6], points[ 5]);
				items.AddPaint( points[10], points[ 9], points[ 4], points[ 3]);
			}
			if((direction & DirectionBottom) != 0){
				// 下方面塗り作成
				items.AddPaint( points[12], points[13], points[14], points[23]);
				items.AddPaint( points[17], points[18], points[19], points[20]);
				items.AddPaint( points[15], points[16], points[21], points[22]);
			}
			if((direction & DirectionLeft) != 0){
				// 左方面塗り作成
				items.AddPaint( points[ 0], points[ 1], points[13], points[12]);
				// The same exception as for hatching: the far flange's inner faces are painted
				// only when Left is combined with another bit.
				if(direction != DirectionLeft){
					items.AddPaint( points[ 4], points[ 5], points[17], points[16]);
					items.AddPaint( points[ 8], points[ 9], points[21], points[20]);
				}
			}
			if((direction & DirectionFront) != 0){
				// 前方面塗り作成
				items.AddPaint( points[ 1], points[ 2], points[14], points[13]);
				items.AddPaint( points[ 3], points[ 4], points[16], points[15]);
				items.AddPaint( points[ 5], points[ 6], points[18], points[17]);
			}
			if((direction & DirectionRight) != 0){
				// 右方面塗り作成
				items.AddPaint( points[ 6], points[ 7], points[19], points[18]);
				// The near flange's inner faces are painted only when Right is combined with
				// another bit.
				if(direction != DirectionRight){
					items.AddPaint( points[ 2], points[ 3], points[15], points[14]);
					items.AddPaint( points[10], points[11], points[23], points[22]);
				}
			}
			if((direction & DirectionBack) != 0){
				// 後方面塗り作成
				items.AddPaint( points[ 7], points[ 8], points[20], points[19]);
				items.AddPaint( points[ 9], points[10], points[22], points[21]);
				items.AddPaint( points[11], points[ 0], points[12], points[23]);
			}
		}

		/// <summary>塗りつぶし面図作成
		/// </summary>
		/// <param name="item">図形作成先
		/// </param>
		/// <param name="points">頂点座標群
		/// </param>
		/// <param name="direction">方向
		/// </param>
		private void AddPaintItemTo(FillItem item, PointArray points, byte direction)
		{
			// Walks the same face table once more, adding each selected quad to the FillItem as a
			// four-point polyline.
			if((direction & DirectionTop) != 0){
				// 上方面塗り作成
				item.AddPolyline( points[ 0], points[11], points[ 2], points[ 1]);
				item.AddPolyline( points[ 8], points[ 7], points[ 6], points[ 5]);
				item.AddPolyline( points[10], points[ 9], points[ 4], points[ 3]);
			}
			if((direction & DirectionBottom) != 0){
				// 下方面塗り作成
				item.AddPolyline( points[12], points[13], points[14], points[23]);
				item.AddPolyline( points[17], points[18], points[19], points[20]);
				item.AddPolyline( points[15], points[16], points[21], points[22]);
			}
			if((direction & DirectionLeft) != 0){
				// 左方面塗り作成
				item.AddPolyline( points[ 0], points[ 1], points[13], points[12]);
				if(direction != DirectionLeft){
					item.AddPolyline( points[ 4], points[ 5], points[17], points[16]);
					item.AddPolyline( points[ 8], points[ 9], points[21], points[20]);
				}
			}
			if((direction & DirectionFront) != 0){
				// 前方面塗り作成
				item.AddPolyline( points[ 1], points[ 2], points[14], points[13]);
				item.AddPolyline( points[ 3], points[ 4], points[16], points[15]);
				item.AddPolyline( points[ 5], points[ 6], points[18], points[17]);
			}
			if((direction & DirectionRight) != 0){
				// 右方面塗り作成
				item.AddPolyline( points[ 6], points[ 7], points[19], points[18]);
				if(direction != DirectionRight){
					item.AddPolyline( points[ 2], points[ 3], points[15], points[14]);
					item.AddPolyline( points[10], points[11], points[23], points[22]);
				}
			}
			if((direction & DirectionBack) != 0){
				// 後方面塗り作成
				item.AddPolyline( points[ 7], points[ 8], points[20], points[19]);
				item.AddPolyline( points[ 9], points[10], points[22], points[21]);
				item.AddPolyline( points[11], points[ 0], points[12], points[23]);
			}
		}

		/// <summary>TをＨの方向キーに変換
		/// </summary>
		/// <param name="normal">法線ベクトル
		/// </param>
		/// <param name="vector">水平ベクトル
		/// </param>
		/// <returns>方向キー
		/// </returns>
		private byte GetDirectionFlag(Math.Point normal, Math.Point vector)
		{
			// Builds the result one axis pair at a time, and each pair adds at most one bit. A
			// component within ±DirectionTolerance adds none, so an axis lying in the XY plane
			// contributes nothing and the result can be 0.
			byte normalDirection = 0;

			// This cross product is the same second section axis that GetPoints uses for heightA,
			// so its Z decides between Left and Right.
			Math.Point zerovector = Math.Point.Cross(normal, vector);

			// The 0–11 end cap lies on the -normal side, so a negative normal Z turns it toward +Z
			// and sets Top. A positive normal Z turns the 12–23 cap toward +Z instead and sets
			// Bottom. Example: normal (0,0,-1) with vector (1,0,0) gives cross (0,-1,0) and vector
			// Z 0, so the result is Top only (1).
			if( normal.Z <= -DirectionTolerance ){
				normalDirection = DirectionTop;
			}else if( normal.Z >= DirectionTolerance ){
				normalDirection = DirectionBottom;
			}

			// Example: normal (0,1,0) with vector (1,0,0) gives cross (0,0,-1). Normal Z and
			// vector Z are both 0, so the result is Right alone (4), the case in which the Add…To
			// methods skip the near flange's inner faces.
			if( zerovector.Z <= -DirectionTolerance ){
				normalDirection |= DirectionRight;
			}else if( zerovector.Z >= DirectionTolerance ){
				normalDirection |= DirectionLeft;
			}

			// A negative vector Z turns the -vector side faces (Front) toward +Z; a positive one
			// turns the +vector side faces (Back) toward +Z.
			if( vector.Z <= -DirectionTolerance ){
				normalDirection |= DirectionFront;
			}else if( vector.Z >= DirectionTolerance ){
				normalDirection |= DirectionBack;
			}

			return (byte)normalDirection;
		}

		/// <summary>座標群作成
		/// </summary>
		/// <param name="basePoint">基点座標
		/// </param>
		/// <param name="normal">法線ベクトル
		/// </param>
		/// <param name="vector">水平ベクトル
		/// </param>
		/// <param name="heightA">全高
		/// </param>
		/// <param name="heightB">Ｈ全高
		/// </param>
		/// <param name="thicknessA">フランジ厚みＡ
		/// </param>
		/// <param name="thicknessB">フランジ厚みＢ
		/// </param>
		/// <param name="depth">奥行き
		/// </param>
		/// <param name="cutTypeOfLower">下部カットの種別
		/// </param>
		/// <param name="cutAngleOfLower">下部カット角度
		/// </param>
		/// <param name="cutTopOfLower">下部上部カット本数
		/// </param>
		/// <param name="cutCenterOfLower">下部中央カット本数
		/// </param>
		/// <param name="cutBottomOfLower">下部下部カット本数
		/// </param>
		/// <param name="cutTypeOfUpper">上部カットの種別
		/// </param>
		/// <param name="cutAngleOfUpper">上部カット角度
		/// </param>
		/// <param name="cutTopOfUpper">上部上部カット本数
		/// </param>
		/// <param name="cutCenterOfUpper">上部中央カット本数
		/// </param>
		/// <param name="cutBottomOfUpper">上部下部カット本数
		/// </param>
		/// <returns>32個の座標群
		/// <p>
		/// 0～11:下部断面<br />
		/// 12～23:上部断面<br />
		/// 24～27:下部中央部<br />
		/// 28～31:上部中央部<br />
		/// </p>
		/// </returns>
		private static PointArray GetPoints(Math.Point basePoint, Math.Point normal, Math.Point vector,
			 double heightA, double heightB, double thicknessA, double thicknessB, double depth,
			 CutTypeFlag cutTypeOfLower, double cutAngleOfLower, double cutTopOfLower, double cutCenterOfLower, double cutBottomOfLower,
			 CutTypeFlag cutTypeOfUpper, double cutAngleOfUpper, double cutTopOfUpper, double cutCenterOfUpper, double cutBottomOfUpper)
		{
			// Points are appended in a fixed order and then addressed by index here and in the
			// face tables, so the order of the Add calls below defines the whole layout.
			PointArray points = new PointArray();

			// vector2 is the second in-plane axis of the section. heightB is measured along vector
			// and heightA along vector2.
			Math.Point vector2 = Math.Point.Cross(normal, vector);

			// 下部座標作成
			Math.Point minusHalfVectorH = vector * (heightB * 0.5);
			Math.Point fullVectorA = vector2 * heightA;

			Math.Point minusHalfNomal = normal * (depth * 0.5);
			// centerStart lies half the depth behind basePoint along the normal. After the depth
			// copy below, the two ends sit at basePoint ± depth/2.
			Math.Point centerStart = basePoint - minusHalfNomal;

			// p0 to p3 are the corners of the heightB by heightA bounding rectangle. p0 and p1 lie
			// ±heightB/2 along vector, and p3 and p2 are the same corners shifted by -heightA
			// along vector2.
			Math.Point p0 = centerStart + minusHalfVectorH;
			Math.Point p1 = centerStart - minusHalfVectorH;
			Math.Point p2 = centerStart - minusHalfVectorH - fullVectorA;
			Math.Point p3 = centerStart + minusHalfVectorH - fullVectorA;

			// subVectorAB runs from a flange tip to the web face. With heightB 100 and thicknessB
			// 10 it is 45 along vector, so point 3 ends 5 from the centre line and the web is 10
			// wide.
			Math.Point subVectorAB = vector * ((heightB - thicknessB) * 0.5);
			// thicknessA is the flange thickness. It is taken inward along vector2 from p0/p1 and
			// from p2/p3.
			Math.Point subVectorA = vector2 * thicknessA;

			// The twelve points run round the H in order. 0 and 1 are the outer face of the first
			// flange and 2 and 11 its inner corners. 3 and 10 are where the web meets that flange,
			// and 4 and 9 where it meets the second flange. 5 and 8 are the second flange's inner
			// corners and 6 and 7 its outer face.
			points.Add(p0);
			points.Add(p1);
			points.Add(p1 - subVectorA);
			points.Add(p1 - subVectorA + subVectorAB);
			points.Add(p2 + subVectorA + subVectorAB);
			points.Add(p2 + subVectorA);
			points.Add(p2);
			points.Add(p3);
			points.Add(p3 + subVectorA);
			points.Add(p3 + subVectorA - subVectorAB);
			points.Add(p0 - subVectorA - subVectorAB);
			points.Add(p0 - subVectorA);

			// 奥行タイプ
			Math.Point l_vector = normal * depth;
			// Indices 12–23 are 0–11 moved by the full depth along the normal, which keeps the n /
			// n+12 pairing the face tables rely on.
			for(int c = 0; c < 12; c++){
				Math.Point newPoint = points[c] + l_vector;
				points.Add(newPoint);
			}

			// 表面タイプ
			points.Add(points[3]);
			points.Add(points[4]);
			points.Add(points[9]);
			points.Add(points[10]);
			points.Add(points[15]);
			points.Add(points[16]);
			points.Add(points[21]);
			points.Add(points[22]);

			// Pass 0 handles the lower end (0–11) with the normal, and pass 1 the upper end
			// (12–23) with the negated normal. As a result, positive tilts and offsets move each
			// end toward the other.
			for(int counter = 0; counter < 2; counter++){
				Math.Point normal_work;
				CutTypeFlag planeType;
				double cutAngle;
				double cutTop;
				double cutCenter;
				double cutBottom;
				// 点チェック
				if(counter == 0){
					// 下部パラメータ設定
					normal_work = normal;
					planeType = cutTypeOfLower;
					cutAngle = cutAngleOfLower;
					cutTop = cutTopOfLower;
					cutCenter = cutCenterOfLower;
					cutBottom = cutBottomOfLower;
				}else{
					// 上部パラメータ設定
					normal_work = -normal;
					planeType = cutTypeOfUpper;
					cutAngle = cutAngleOfUpper;
					cutTop = cutTopOfUpper;
					cutCenter = cutCenterOfUpper;
					cutBottom = cutBottomOfUpper;
				}
				// indexStart is 0 or 12, so the same index arithmetic serves both ends.
				int indexStart = counter * 12;

				// カットタイプがあれば面調整
				if(planeType == CutTypeFlag.Left){
					// A Left cut hinges on the edge through points 1, 2, 5 and 6, which stay put.
					// Every other point moves along normal_work by its distance from the hinge
					// point in its own row times tan(cutAngle). Example: with heightB 100,
					// thicknessB 10 and a tangent of 0.5, point 0 moves 50 and web point 3 (45
					// from point 2) moves 22.5. The hinge points never move, so the order of these
					// statements does not change the result.
					Math.Point no1 = (normal_work * points[indexStart + 1].Distance(points[indexStart]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point = points[indexStart];
					points[indexStart] = point  + no1;
					Math.Point no2 = (normal_work * points[indexStart + 2].Distance(points[indexStart + 11]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point2 = points[indexStart + 11];
					points[indexStart + 11] = point2  + no2;
					Math.Point no3 = (normal_work * points[indexStart + 5].Distance(points[indexStart + 8]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point3 = points[indexStart + 8];
					points[indexStart + 8] = point3  + no3;
					Math.Point no4 = (normal_work * points[indexStart + 6].Distance(points[indexStart + 7]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point4 = points[indexStart + 7];
					points[indexStart + 7] = point4  + no4;
					Math.Point no5 = (normal_work * points[indexStart + 2].Distance(points[indexStart + 10]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point5 = points[indexStart + 10];
					points[indexStart + 10] = point5  + no5;
					Math.Point no6 = (normal_work * points[indexStart + 5].Distance(points[indexStart + 9]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point6 = points[indexStart + 9];
					points[indexStart + 9] = point6  + no6;
					Math.Point no7 = (normal_work * points[indexStart + 2].Distance(points[indexStart + 3]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point7 = points[indexStart + 3];
					points[indexStart + 3] = point7  + no7;
					Math.Point no8 = (normal_work * points[indexStart + 5].Distance(points[indexStart + 4]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point8 = points[indexStart + 4];
					points[indexStart + 4] = point8  + no8;
				} else if(planeType == CutTypeFlag.Right){
					// A Right cut mirrors Left. Points 0, 7, 8 and 11 on the other edge stay put,
					// and the rest move by their distance from that edge times the tangent. For
					// example, web point 10 lies (heightB - thicknessB)/2 from point 11.
					Math.Point no1 = (normal_work * points[indexStart].Distance(points[indexStart + 1]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point = points[indexStart + 1];
					points[indexStart + 1] = point  + no1;
					Math.Point no2 = (normal_work * points[indexStart + 11].Distance(points[indexStart + 2]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point2 = points[indexStart + 2];
					points[indexStart + 2] = point2  + no2;
					Math.Point no3 = (normal_work * points[indexStart + 8].Distance(points[indexStart + 5]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point3 = points[indexStart + 5];
					points[indexStart + 5] = point3  + no3;
					Math.Point no4 = (normal_work * points[indexStart + 7].Distance(points[indexStart + 6]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point4 = points[indexStart + 6];
					points[indexStart + 6] = point4  + no4;
					Math.Point no5 = (normal_work * points[indexStart + 11].Distance(points[indexStart + 3]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point5 = points[indexStart + 3];
					points[indexStart + 3] = point5  + no5;
					Math.Point no6 = (normal_work * points[indexStart + 8].Distance(points[indexStart + 4]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point6 = points[indexStart + 4];
					points[indexStart + 4] = point6 + no6;
					Math.Point no7 = (normal_work * points[indexStart + 11].Distance(points[indexStart + 10]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point7 = points[indexStart + 10];
					points[indexStart + 10] = point7  + no7;
					Math.Point no8 = (normal_work * points[indexStart + 8].Distance(points[indexStart + 9]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point8 = points[indexStart + 9];
					points[indexStart + 9] = point8  + no8;
				} else if(planeType == CutTypeFlag.Top){
					/* 表面タイプ */
					Math.Point no_0 = points[indexStart + 8];
					// A Top cut hinges on the outer face of the second flange (points 6 and 7,
					// unmoved) and moves the rest by their distance along vector2 from it. Web
					// corners 9 and 4 have no point of their own on that face, so hingeRefA and
					// hingeRefB project them onto it by adding the flange step 7-8 or 6-5. Both
					// are taken before 8 and 5 move later in this branch.
					Math.Point point10 = points[indexStart + 7] - no_0;
					Math.Point hingeRefA = points[indexStart + 9] + point10;
					Math.Point no_2 = points[indexStart + 5];
					Math.Point point11 = points[indexStart + 6] - no_2;
					Math.Point hingeRefB = points[indexStart + 4] + point11;
					// Example: with heightA 200, thicknessA 15 and a tangent of 0.5, points 0 and
					// 1 (200 from the hinge) move 100. Points 2, 3, 10 and 11 (185) move 92.5, and
					// points 4, 5, 8 and 9 (15) move 7.5.
					Math.Point no1 = (normal_work * points[indexStart + 7].Distance(points[indexStart]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point0 = points[indexStart];
					points[indexStart] = point0  + no1;
					Math.Point no2 = (normal_work * points[indexStart + 6].Distance(points[indexStart + 1]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point = points[indexStart + 1];
					points[indexStart + 1] = point  + no2;
					Math.Point no3 = (normal_work * points[indexStart + 7].Distance(points[indexStart + 11]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point2 = points[indexStart + 11];
					points[indexStart + 11] = point2  + no3;
					Math.Point no4 = (normal_work * hingeRefA.Distance(points[indexStart + 10]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point3 = points[indexStart + 10];
					points[indexStart + 10] = point3 + no4;
					Math.Point no5 = (normal_work * hingeRefB.Distance(points[indexStart + 3]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point4 = points[indexStart + 3];
					points[indexStart + 3] = point4  + no5;
					Math.Point no6 = (normal_work * points[indexStart + 6].Distance(points[indexStart + 2]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point5 = points[indexStart + 2];
					points[indexStart + 2] = point5  + no6;
					Math.Point no7 = (normal_work * points[indexStart + 7].Distance(points[indexStart + 8]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point6 = points[indexStart + 8];
					points[indexStart + 8] = point6  + no7;
					Math.Point no8 = (normal_work * hingeRefA.Distance(points[indexStart + 9]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point7 = points[indexStart + 9];
					points[indexStart + 9] = point7 + no8;
					Math.Point no9 = (normal_work * hingeRefB.Distance(points[indexStart + 4]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point8 = points[indexStart + 4];
					points[indexStart + 4] = point8 + no9;
					Math.Point no10 = (normal_work * points[indexStart + 6].Distance(points[indexStart + 5]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point9 = points[indexStart + 5];
					points[indexStart + 5] = point9 + no10;
				} else if(planeType == CutTypeFlag.Bottom){
					/* 裏表面タイプ */
					Math.Point no_0 = points[indexStart + 11];
					Math.Point point10 = points[indexStart] - no_0;
					Math.Point hingeRefA = points[indexStart + 10] + point10;
					Math.Point corner2 = points[indexStart + 2];
					Math.Point point11 = points[indexStart + 1] - corner2;
					Math.Point hingeRefB2 = points[indexStart + 3] + point11;
					Math.Point no1 = (normal_work * points[indexStart].Distance(points[indexStart + 7]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point0 = points[indexStart + 7];
					points[indexStart + 7] = point0  + no1;
					Math.Point no2 = (normal_work * points[indexStart + 1].Distance(points[indexStart + 6]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point = points[indexStart + 6];
					points[indexStart + 6] = point  + no2;
					Math.Point no3 = (normal_work * points[indexStart].Distance(points[indexStart + 8]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point2 = points[indexStart + 8];
					points[indexStart + 8] = point2  + no3;
					Math.Point no4 = (normal_work * hingeRefA.Distance(points[indexStart + 9]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point3 = points[indexStart + 9];
					points[indexStart + 9] = point3 + no4;
					Math.Point no5 = (normal_work * hingeRefB2.Distance(points[indexStart + 4]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point4 = points[indexStart + 4];
					points[indexStart + 4] = point4 + no5;
					Math.Point no6 = (normal_work * points[indexStart + 1].Distance(points[indexStart + 5]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point5 = points[indexStart + 5];
					points[indexStart + 5] = point5 + no6;
					Math.Point no7 = (normal_work * points[indexStart].Distance(points[indexStart + 11]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point6 = points[indexStart + 11];
					points[indexStart + 11] = point6  + no7;
					Math.Point no8 = (normal_work * hingeRefA.Distance(points[indexStart + 10]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point7 = points[indexStart + 10];
					points[indexStart + 10] = point7 + no8;
					Math.Point no9 = (normal_work * hingeRefB2.Distance(points[indexStart + 3]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point8 = points[indexStart + 3];
					points[indexStart + 3] = point8 + no9;
					Math.Point no10 = (normal_work * points[indexStart + 1].Distance(points[indexStart + 2]) * System.Math.Tan(Angle.ToRadian(cutAngle)));
					Math.Point point9 = points[indexStart + 2];
					points[indexStart + 2] = point9 + no10;
				}

				// 座標チェック
				if(counter == 0){
					// 下部カット中央チェック
					points[24] = points[3];
					points[25] = points[4];
					points[26] = points[9];
					points[27] = points[10];
				}else{
					// 上部カット中央チェック
					points[28] = points[15];
					points[29] = points[16];
					points[30] = points[21];
					points[31] = points[22];
				}

				// 移動っと
				bool checkM = false;
				// tanHalfThicknessB is how far the tilt changes across half the web thickness;
				// with thicknessB 10 and a tangent of 0.5 it is 2.5. It is computed for every cut
				// type but only applied when checkM is set.
				double tanHalfThicknessB = System.Math.Tan(Angle.ToRadian(cutAngle)) * thicknessB * 0.5;
				Math.Point point_v;
				// point_v is chosen so that, for Left and Right, adding it to the 3/4 copies and
				// subtracting it from the 9/10 copies moves both toward the tilt at the web centre
				// line.
				if(planeType == CutTypeFlag.Left){
					point_v = normal_work;
				}else{
					point_v = -normal_work;
				}
				// checkM can only become true for Left and Right cuts. It also needs both the top
				// and the bottom offset to differ from the centre offset by more than
				// tanHalfThicknessB, and a near-equal gap (Calc.IsNearZero) counts as not more.
				// Example: cutTop 20, cutCenter 0, cutBottom 20 and tanHalfThicknessB 2.5 give
				// gaps of 20, so checkM is true.
				if(planeType == CutTypeFlag.Left || planeType == CutTypeFlag.Right){
					double abs_top = System.Math.Abs(cutTop - cutCenter);
					double abs_bottom = System.Math.Abs(cutBottom - cutCenter);
					if(abs_top > tanHalfThicknessB && !Calc.IsNearZero(abs_top - tanHalfThicknessB) && abs_bottom > tanHalfThicknessB){
						checkM = !Calc.IsNearZero(abs_bottom - tanHalfThicknessB);
					}
				}
				// Points 0–3, 10 and 11 (the first flange and the web corners at it) move by
				// cutTop along normal_work. Points 4–9 (the second flange and its web corners)
				// move by cutBottom. A zero offset leaves points where the tilt put them.
				points[indexStart] = points[indexStart] + normal_work * cutTop;
				points[indexStart + 1] = points[indexStart + 1] + normal_work * cutTop;
				points[indexStart + 2] = points[indexStart + 2] + normal_work * cutTop;
				points[indexStart + 3] = points[indexStart + 3] + normal_work * cutTop;
				points[indexStart + 10] = points[indexStart + 10] + normal_work * cutTop;
				points[indexStart + 11] = points[indexStart + 11] + normal_work * cutTop;

				points[indexStart + 4] = points[indexStart + 4] + normal_work * cutBottom;
				points[indexStart + 5] = points[indexStart + 5] + normal_work * cutBottom;
				points[indexStart + 6] = points[indexStart + 6] + normal_work * cutBottom;
				points[indexStart + 7] = points[indexStart + 7] + normal_work * cutBottom;
				points[indexStart + 8] = points[indexStart + 8] + normal_work * cutBottom;
				points[indexStart + 9] = points[indexStart + 9] + normal_work * cutBottom;

				// 座標チェック
				if(counter == 0){
					// 下部カット中央チェック
					points[24] = points[24] + normal_work * cutCenter;
					points[25] = points[25] + normal_work * cutCenter;
					points[26] = points[26] + normal_work * cutCenter;
					points[27] = points[27] + normal_work * cutCenter;
					// For a Left cut the tilt leaves web corners 9/10 thicknessB × tangent further
					// along than 3/4. Shifting the two pairs by tanHalfThicknessB in opposite
					// directions cancels that gap, so the web end becomes square to normal_work.
					// Example: with heightB 100, thicknessB 10 and a tangent of 0.5, points 3 and
					// 10 were tilted by 22.5 and 27.5, and both end at 25.
					if(checkM){
						points[24] = points[24] + point_v * tanHalfThicknessB;
						points[25] = points[25] + point_v * tanHalfThicknessB;
						points[26] = points[26] - point_v * tanHalfThicknessB;
						points[27] = points[27] - point_v * tanHalfThicknessB;
					}
				}else{
					// 上部カット中央チェック
					points[28] = points[28] + normal_work * cutCenter;
					points[29] = points[29] + normal_work * cutCenter;
					points[30] = points[30] + normal_work * cutCenter;
					points[31] = points[31] + normal_work * cutCenter;
					if(checkM){
						points[28] = points[28] + point_v * tanHalfThicknessB;
						points[29] = points[29] + point_v * tanHalfThicknessB;
						points[30] = points[30] - point_v * tanHalfThicknessB;
						points[31] = points[31] - point_v * tanHalfThicknessB;
					}
				}
			}

			// The array always holds 32 entries: 12 lower, 12 upper and 8 web-end points.
			return points;
		}

		/// <summary>Meshのインスタンスを作る
		/// </summary>
		/// <param name="divideSetting">分割設定
		/// </param>
		public override Math.Mesh CreateMesh(DivideSetting divideSetting)
		{
			// Forwards the stored shape and cut properties to the CreateMesh overload in
			// GetPoints' parameter order, with 0.0 as the final argument.
			return CreateMesh(BasePoint, Normal, Vector, HeightA, HeightB, ThicknessA, ThicknessB, Depth, CutTypeOfLower, CutAngleOfLower, CutTopOfLower, CutCenterOfLower, CutBottomOfLower, CutTypeOfUpper, CutAngleOfUpper, CutTopOfUpper, CutCenterOfUpper, CutBottomOfUpper, 0.0);
		}
	}
}
