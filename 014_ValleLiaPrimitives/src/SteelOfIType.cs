using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using ValleLia.Math;

using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
	/// <summary>
	/// Iステールオブジェクト
	/// </summary>
	[Serializable]
	public class SteelOfIType : Primitive
	{
		/// <summary>
		/// Pen colour index used for every outline, hatch and fill item built here; Read also uses
		/// it to derive CGColor when that key is absent.
		/// </summary>
		public short PenColor;
		/// <summary>
		/// Pen width for outline items; hatch items take their width from GetDrawingHatchPenWidth
		/// applied to HatchWidth instead.
		/// </summary>
		public short PenWidth;
		/// <summary>
		/// Line pattern for visible and hidden outlines; broken-line items use BrokenLinePenPattern
		/// and hatch items use pattern 1 instead.
		/// </summary>
		public short PenPattern;
		/// <summary>
		/// Hatch style number; 0 turns hatching off in the drawing, hidden-line and 2D-explode
		/// paths, otherwise it is looked up together with HatchPitch.
		/// </summary>
		public short HatchStyle;
		/// <summary>
		/// Pitch passed with HatchStyle to Application.HatchStyles.GetHatchStyle.
		/// </summary>
		public float HatchPitch;
		/// <summary>
		/// Hatch line width, converted through GetDrawingHatchPenWidth before it is used as a pen
		/// width.
		/// </summary>
		public short HatchWidth;
		/// <summary>
		/// Colour given to the shading item; when Read derives it from the palette it holds a
		/// packed ARGB value.
		/// </summary>
		public uint CGColor;
		/// <summary>
		/// Lies on the outer face of one flange, centred across HeightB and halfway along Depth;
		/// the profile extends HeightA from it toward -YVector, and the two caps sit Depth/2 to
		/// each side along Normal.
		/// </summary>
		public Math.Point BasePoint;
		/// <summary>
		/// Sweep direction of the profile; it is also the outward normal of the upper cap, with
		/// -Normal for the lower cap.
		/// </summary>
		public Math.Point Normal;
		/// <summary>
		/// Direction across the flanges, the span measured by HeightB; together with Normal it
		/// defines YVector.
		/// </summary>
		public Math.Point Vector;
		/// <summary>
		/// Overall profile height, measured along -YVector from the flange face through BasePoint
		/// to the opposite flange face.
		/// </summary>
		public double HeightA;
		/// <summary>
		/// Flange width along Vector, centred on BasePoint.
		/// </summary>
		public double HeightB;
		/// <summary>
		/// Mean flange thickness: each flange is ThicknessA thick at its tip and ThicknessA +
		/// ThicknessLean at the web, and these two average to Thickness.
		/// </summary>
		public double Thickness;
		/// <summary>
		/// Web width along Vector, centred on the same line as HeightB.
		/// </summary>
		public double ThicknessB;
		/// <summary>
		/// Length of the sweep along Normal.
		/// </summary>
		public double Depth;
		/// <summary>
		/// When set, low bytes 4, 5, 6, 8, 9 and 10 of the direction flag emit the two web edges
		/// behind the facing flange as a separate item in BrokenLinePenPattern. Cases 4 and 8 of
		/// AddDrawItemTo then leave those edges out of the hidden item.
		/// </summary>
		public bool HaveBrokenLine;

		/// <summary>
		/// Tan8, Cos8 and Sin8 are the tangent, cosine and sine of 8 degrees. Tan8 sets the slope
		/// of the inner flange faces in GetPoints, and Cos8 and Sin8 build the normals of those
		/// sloped faces in GetDirectionFlag and the shading code.
		/// </summary>
		public const double Tan8 = 0.14054083470239145;
		public const double Cos8 = 0.9902680687415704;
		public const double Sin8 = 0.13917310096006544;

		#region アクセスメソッド
		/// <summary>
		/// Third axis of the local frame, Cross(Normal, Vector); the profile height runs along it,
		/// so its sign decides on which side of BasePoint the rest of the profile lies.
		/// </summary>
		public Math.Point YVector
		{
			get
			{
				Math.Point yVector = Math.Point.Cross(Normal, Vector);
				// GC.KeepAlive(this) only keeps this instance reachable until here and does not
				// change the returned value.
				GC.KeepAlive(this);
				return yVector;
			}
		}

		/// <summary>
		/// 下矩形の中心点を返します
		/// </summary>
		public Math.Point CenterOfLower
		{
			get
			{
				// Moves BasePoint half of HeightA toward -YVector and half of Depth toward
				// -Normal, giving the centre of the lower cap's outer rectangle. For example
				// HeightA = 200 and Depth = 1000 put it 100 along -YVector and 500 along -Normal
				// from BasePoint.
				Math.Point normalVector = Normal * (Depth * 0.5);
				Math.Point heightVector = YVector * (HeightA * 0.5);
				Math.Point centerOfLower = BasePoint - heightVector - normalVector;
				GC.KeepAlive(this);
				return centerOfLower;
			}
		}

		/// <summary>
		/// 下矩形の図形を返します
		/// </summary>
		public Math.Rectangle ShapeOfLower
		{
			get
			{
				// Outer rectangle of the lower cap: centred on CenterOfLower, Height HeightA and
				// Width HeightB, in the plane set by Normal and Vector; the flange taper and web
				// are not part of it.
				Math.Rectangle rect = new Math.Rectangle();
				rect.Normal = Normal;
				rect.Vector = Vector;
				Math.Point cp = CenterOfLower;
				rect.Center = cp;
				rect.Height = HeightA;
				rect.Width = HeightB;
				return rect;
			}
		}
		#endregion

		#region PointArray get List
		/// <summary>
		/// 四角形のポイント配列を返します
		/// </summary>
		public PointArray Edges
		{
			get
			{
				// Full 24-point array from the current fields: indices 0–11 are the lower cap ring
				// and 12–23 the same ring moved Depth along Normal; AddSearchPoints indexes
				// straight into it.
				PointArray points = GetPoints(BasePoint, Normal, Vector, HeightA, HeightB, Thickness, ThicknessB, Depth);
				GC.KeepAlive(this);
				return points;
			}
		}
		#endregion


		#region private -----------------------------------------------------
		/// <summary>
		/// 上段の腹板の厚みを返します
		/// </summary>
		public double ThicknessA
		{
			get
			{
				// Flange thickness at the tip, by the same formula as thicknessA in GetPoints:
				// Thickness less half of ThicknessLean. Example: HeightB = 100, ThicknessB = 6 and
				// Thickness = 8 give ThicknessLean = 47 * 0.1405 ≈ 6.61 and ThicknessA ≈ 4.70.
				return Thickness - (HeightB - ThicknessB) * 0.5 * Tan8 * 0.5;
			}
		}

		/// <summary>
		/// 左右の傾きの一辺を返します
		/// </summary>
		public double ThicknessLean
		{
			get
			{
				// How much thicker a flange is at the web root than at its tip: the flange
				// overhang (HeightB - ThicknessB)/2 times Tan8. With HeightB = 100 and ThicknessB
				// = 6 the overhang is 47 and the lean about 6.61. With Thickness = 8 the flange is
				// then about 4.70 at the tip and 11.30 at the root.
				return (HeightB - ThicknessB) * 0.5 * Tan8;
			}
		}

		/// <summary>
		/// 2D図形かどうか
		/// </summary>
		public override bool Is2D => false;
		#endregion

		/// <summary>
		/// ブロークンラインソリッドパターン
		/// </summary>
		public const short BrokenLinePenPattern = 2;

		#region Range Type -----------------------------------------------------



		/// <summary>
		/// Reports a swept shape for every instance, whatever its dimensions;
		/// IsIfcSurfaceModelShape can report true at the same time for small sizes.
		/// </summary>
		public override bool IsIfcSweptShape()
		{
			return true;
		}

		public override bool IsIfcSurfaceModelShape()
		{
			// Any dimension below 0.1, for example a web of 0.05, selects the surface-model form;
			// zero and negative values also pass this test.
			if (HeightA < 0.1 || HeightB < 0.1 || Thickness < 0.1 || ThicknessB < 0.1 || Depth < 0.1) return true;
			return false;
		}

		public override Math.Point GetBasePoint()
		{
			// Returns BasePoint unchanged, which lies on a flange face rather than at the centre
			// of the solid.
			return BasePoint;
		}

		/// <summary>
		/// プリミティブが近い値を持つかどうか
		/// </summary>
		/// <param name="primitive">プリミティブ</param>
		/// <returns>近い値を持つかどうか</returns>
		public override bool IsNear(Primitive primitive, double epsilon)
		{
			// Only another SteelOfIType can match. Only the frame and the five dimensions are
			// compared, so pens, hatch, colours and HaveBrokenLine have no effect on the result.
			if (!(primitive is SteelOfIType obj)) return false;
			if (!BasePoint.IsNear(obj.BasePoint, epsilon)) return false;
			if (!Normal.IsNear(obj.Normal, epsilon)) return false;
			if (!Vector.IsNear(obj.Vector, epsilon)) return false;
			if (Calc.IsNearValue(HeightA, obj.HeightA, epsilon) == false) return false;
			if (Calc.IsNearValue(HeightB, obj.HeightB, epsilon) == false) return false;
			if (Calc.IsNearValue(Thickness, obj.Thickness, epsilon) == false) return false;
			if (Calc.IsNearValue(ThicknessB, obj.ThicknessB, epsilon) == false) return false;
			if (Calc.IsNearValue(Depth, obj.Depth, epsilon) == false) return false;
			return true;
		}
		#endregion

		/// <summary>
		/// 指定したインデックスの組ごとに線分をアイテムへ追加します
		/// </summary>
		/// <param name="item">追加先のアイテム</param>
		/// <param name="points">ポイント配列</param>
		/// <param name="indices">始点と終点のインデックスの並び</param>
		private static void AddEdges(IAddDrawItem item, PointArray points, params int[] indices)
		{
			// Reads the indices as start/end pairs, so (6, 7, 7, 19) adds 6–7 and 7–19; an odd
			// trailing index is ignored because the loop needs i + 1 to be in range.
			for (int i = 0; i + 1 < indices.Length; i += 2)
			{
				item.AddLine(points[indices[i]], points[indices[i + 1]]);
			}
		}

		/// <summary>
		/// 下面 (offset = 0) または上面 (offset = 12) の外周線をアイテムへ追加します
		/// </summary>
		/// <param name="item">追加先のアイテム</param>
		/// <param name="points">ポイント配列</param>
		/// <param name="offset">先頭のインデックス</param>
		private static void AddLoopEdges(IAddDrawItem item, PointArray points, int offset)
		{
			// Closes a 12-point ring starting at offset: i = 11 wraps to 0, so offset 12 adds
			// 12–13 through 22–23 and then 23–12.
			for (int i = 0; i < 12; i++)
			{
				int ji = (i != 11) ? i + 1 : 0;
				item.AddLine(points[offset + i], points[offset + ji]);
			}
		}

		/// <summary>
		/// 方向フラグに応じて表示線と隠れ線をアイテムへ追加します
		/// </summary>
		/// <param name="showItem">表示線のアイテム</param>
		/// <param name="hideItem">隠れ線のアイテム</param>
		/// <param name="points">ポイント配列</param>
		/// <param name="direction">方向フラグ</param>
		private void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, PointArray points, ushort direction)
		{
			// The high byte holds the four sloped-face bits from GetDirectionFlag: 0x0100 for face
			// 10–11, 0x0200 for 2–3, 0x0400 for 4–5 and 0x0800 for 8–9. The lean flags decide
			// whether the edges of those faces go to the visible or the hidden item.
			bool lean1 = (direction & 0x0100) != 0;
			bool lean2 = (direction & 0x0200) != 0;
			bool lean3 = (direction & 0x0400) != 0;
			bool lean4 = (direction & 0x0800) != 0;

			// The low byte holds at most one of 1/2 (lower or upper cap faces +Z), one of 4/8
			// (outer face of the -YVector or +YVector flange) and one of 16/32 (the -Vector or
			// +Vector sides). The 26 cases cover every non-zero combination, and a low byte of 0
			// adds nothing. Either item may be null and is then skipped.
			switch (direction & 0x00ff)
			{
				// Only a cap faces +Z: its whole ring is drawn and nothing goes to the hidden
				// item.
				case 1:
					if (showItem != null)
					{
						AddLoopEdges(showItem, points, 0);
					}
					break;
				case 2:
					if (showItem != null)
					{
						AddLoopEdges(showItem, points, 12);
					}
					break;
				// Only the -YVector flange face faces +Z: its four edges are drawn, and web edges
				// 4–16 and 9–21 are hidden unless HaveBrokenLine, in which case the callers'
				// broken-line item carries them.
				case 4:
					if (showItem != null)
					{
						AddEdges(showItem, points, 6, 7, 7, 19, 19, 18, 18, 6);
					}
					if (hideItem != null && !HaveBrokenLine)
					{
						AddEdges(hideItem, points, 4, 16, 9, 21);
					}
					break;
				// Lower cap plus the -YVector flange face: the lower ring and four depth edges are
				// drawn. The upper ring is split between visible segments 14–15, 18–19, 22–23 and
				// hidden segments 12–13, 16–17, 20–21.
				case 5:
					if (showItem != null)
					{
						AddLoopEdges(showItem, points, 0);
						AddEdges(showItem, points, 2, 14, 6, 18, 7, 19, 11, 23, 14, 15, 18, 19, 22, 23);
					}
					if (hideItem != null)
					{
						AddEdges(hideItem, points, 4, 16, 9, 21, 12, 13, 16, 17, 20, 21);
					}
					break;
				case 6:
					if (showItem != null)
					{
						AddLoopEdges(showItem, points, 12);
						AddEdges(showItem, points, 2, 14, 6, 18, 7, 19, 11, 23, 2, 3, 6, 7, 10, 11);
					}
					if (hideItem != null)
					{
						AddEdges(hideItem, points, 4, 16, 9, 21, 0, 1, 4, 5, 8, 9);
					}
					break;
				// Counterpart of case 4 for the +YVector flange face 0–1–13–12; web edges 3–15 and
				// 10–22 are hidden unless HaveBrokenLine.
				case 8:
					if (showItem != null)
					{
						AddEdges(showItem, points, 0, 1, 1, 13, 13, 12, 12, 0);
					}
					if (hideItem != null && !HaveBrokenLine)
					{
						AddEdges(hideItem, points, 3, 15, 10, 22);
					}
					break;
				case 9:
					if (showItem != null)
					{
						AddLoopEdges(showItem, points, 0);
						AddEdges(showItem, points, 0, 12, 1, 13, 5, 17, 8, 20, 12, 13, 16, 17, 20, 21);
					}
					if (hideItem != null)
					{
						AddEdges(hideItem, points, 3, 15, 10, 22, 14, 15, 18, 19, 22, 23);
					}
					break;
				case 10:
					if (showItem != null)
					{
						AddLoopEdges(showItem, points, 12);
						AddEdges(showItem, points, 0, 12, 1, 13, 5, 17, 8, 20, 0, 1, 4, 5, 8, 9);
					}
					if (hideItem != null)
					{
						AddEdges(hideItem, points, 3, 15, 10, 22, 2, 3, 6, 7, 10, 11);
					}
					break;
				// Only the -Vector sides face +Z: the flange tips and web side between ring points
				// 1 and 6 are drawn on both rings with their depth edges, and nothing is hidden.
				case 16:
					if (showItem != null)
					{
						AddEdges(showItem, points, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 13, 14, 14, 15, 15, 16, 16, 17, 17, 18,
							1, 13, 2, 14, 3, 15, 4, 16, 5, 17, 6, 18);
					}
					break;
				case 17:
					if (showItem != null)
					{
						AddLoopEdges(showItem, points, 0);
						AddEdges(showItem, points, 1, 13, 2, 14, 3, 4, 4, 5, 5, 17, 6, 18, 13, 14, 14, 15, 15, 16, 16, 17, 17, 18);
					}
					if (hideItem != null)
					{
						AddEdges(hideItem, points, 9, 21, 10, 22, 19, 20, 20, 21, 21, 22, 22, 23, 23, 12);
					}
					break;
				case 18:
					if (showItem != null)
					{
						AddLoopEdges(showItem, points, 12);
						AddEdges(showItem, points, 1, 13, 2, 14, 3, 4, 4, 5, 5, 17, 6, 18, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6);
					}
					if (hideItem != null)
					{
						AddEdges(hideItem, points, 9, 21, 10, 22, 7, 8, 8, 9, 9, 10, 10, 11, 11, 0);
					}
					break;
				// -YVector flange face together with the -Vector sides. Depth edge 4–16 and the
				// 4–5/16–17 segments of the sloped face are visible only when bit 0x0400 is set;
				// otherwise 4–16 goes to the hidden item.
				case 20:
					if (showItem != null)
					{
						AddEdges(showItem, points, 1, 13, 2, 14, 3, 15, 5, 17, 6, 18, 7, 19, 1, 2, 2, 3, 3, 4, 5, 6, 6, 7,
							13, 14, 14, 15, 15, 16, 17, 18, 18, 19);
						if (lean3)
						{
							AddEdges(showItem, points, 4, 16, 4, 5, 16, 17);
						}
					}
					if (hideItem != null)
					{
						AddEdges(hideItem, points, 0, 12, 8, 20, 9, 21, 10, 22, 11, 23);
						if (!lean3)
						{
							AddEdges(hideItem, points, 4, 16);
						}
					}
					break;
				// As case 20 with the lower cap also facing +Z; the sloped faces 10–11 (0x0100)
				// and 4–5 (0x0400) each move their depth edge and upper-ring segment between the
				// visible and hidden item.
				case 21:
					if (showItem != null)
					{
						AddLoopEdges(showItem, points, 0);
						AddEdges(showItem, points, 1, 13, 2, 14, 3, 15, 5, 17, 6, 18, 7, 19, 13, 14, 14, 15, 15, 16, 17, 18, 18, 19);
						if (lean1)
						{
							AddEdges(showItem, points, 11, 23, 22, 23);
						}
						if (lean3)
						{
							AddEdges(showItem, points, 4, 16, 16, 17);
						}
					}
					if (hideItem != null)
					{
						AddEdges(hideItem, points, 0, 12, 8, 20, 9, 21, 10, 22, 12, 13, 19, 20, 20, 21, 21, 22, 23, 12);
						if (!lean1)
						{
							AddEdges(hideItem, points, 11, 23, 22, 23);
						}
						if (!lean3)
						{
							AddEdges(hideItem, points, 4, 16, 16, 17);
						}
					}
					break;
				case 22:
					if (showItem != null)
					{
						AddLoopEdges(showItem, points, 12);
						AddEdges(showItem, points, 1, 13, 2, 14, 3, 15, 5, 17, 6, 18, 7, 19, 1, 2, 2, 3, 3, 4, 5, 6, 6, 7);
						if (lean1)
						{
							AddEdges(showItem, points, 11, 23, 10, 11);
						}
						if (lean3)
						{
							AddEdges(showItem, points, 4, 16, 4, 5);
						}
					}
					if (hideItem != null)
					{
						AddEdges(hideItem, points, 0, 12, 8, 20, 9, 21, 10, 22, 0, 1, 7, 8, 8, 9, 9, 10, 11, 0);
						if (!lean1)
						{
							AddEdges(hideItem, points, 11, 23, 10, 11);
						}
						if (!lean3)
						{
							AddEdges(hideItem, points, 4, 16, 4, 5);
						}
					}
					break;
				// +YVector flange face with the -Vector sides; bit 0x0200 for the sloped face 2–3
				// decides where 3–15 and its ring segments go.
				case 24:
					if (showItem != null)
					{
						AddEdges(showItem, points, 0, 12, 1, 13, 2, 14, 4, 16, 5, 17, 6, 18, 0, 1, 1, 2, 3, 4, 4, 5, 5, 6,
							12, 13, 13, 14, 15, 16, 16, 17, 17, 18);
						if (lean2)
						{
							AddEdges(showItem, points, 3, 15, 2, 3, 14, 15);
						}
					}
					if (hideItem != null)
					{
						AddEdges(hideItem, points, 7, 19, 8, 20, 9, 21, 10, 22, 11, 23);
						if (!lean2)
						{
							AddEdges(hideItem, points, 3, 15);
						}
					}
					break;
				case 25:
					if (showItem != null)
					{
						AddLoopEdges(showItem, points, 0);
						AddEdges(showItem, points, 0, 12, 1, 13, 2, 14, 4, 16, 5, 17, 6, 18, 12, 13, 13, 14, 15, 16, 16, 17, 17, 18);
						if (lean2)
						{
							AddEdges(showItem, points, 3, 15, 14, 15);
						}
						if (lean4)
						{
							AddEdges(showItem, points, 8, 20, 20, 21);
						}
					}
					if (hideItem != null)
					{
						AddEdges(hideItem, points, 7, 19, 9, 21, 10, 22, 11, 23, 18, 19, 19, 20, 21, 22, 22, 23, 23, 12);
						if (!lean2)
						{
							AddEdges(hideItem, points, 3, 15, 14, 15);
						}
						if (!lean4)
						{
							AddEdges(hideItem, points, 8, 20, 20, 21);
						}
					}
					break;
				case 26:
					if (showItem != null)
					{
						AddLoopEdges(showItem, points, 12);
						AddEdges(showItem, points, 0, 12, 1, 13, 2, 14, 4, 16, 5, 17, 6, 18, 0, 1, 1, 2, 3, 4, 4, 5, 5, 6);
						if (lean2)
						{
							AddEdges(showItem, points, 3, 15, 2, 3);
						}
						if (lean4)
						{
							AddEdges(showItem, points, 8, 20, 8, 9);
						}
					}
					if (hideItem != null)
					{
						AddEdges(hideItem, points, 7, 19, 9, 21, 10, 22, 11, 23, 6, 7, 7, 8, 9, 10, 10, 11, 11, 0);
						if (!lean2)
						{
							AddEdges(hideItem, points, 3, 15, 2, 3);
						}
						if (!lean4)
						{
							AddEdges(hideItem, points, 8, 20, 8, 9);
						}
					}
					break;
				// Counterpart of case 16 for the +Vector sides, ring points 7 to 11 and 0 on both
				// rings.
				case 32:
					if (showItem != null)
					{
						AddEdges(showItem, points, 7, 8, 8, 9, 9, 10, 10, 11, 11, 0, 19, 20, 20, 21, 21, 22, 22, 23, 23, 12,
							7, 19, 8, 20, 9, 21, 10, 22, 11, 23, 0, 12);
					}
					break;
				case 33:
					if (showItem != null)
					{
						AddLoopEdges(showItem, points, 0);
						AddEdges(showItem, points, 0, 12, 7, 19, 8, 20, 9, 21, 10, 22, 11, 23, 19, 20, 20, 21, 21, 22, 22, 23, 23, 12);
					}
					if (hideItem != null)
					{
						AddEdges(hideItem, points, 2, 14, 3, 15, 4, 16, 5, 17, 13, 14, 14, 15, 15, 16, 16, 17, 17, 18);
					}
					break;
				case 34:
					if (showItem != null)
					{
						AddLoopEdges(showItem, points, 12);
						AddEdges(showItem, points, 0, 12, 7, 19, 8, 20, 9, 21, 10, 22, 11, 23, 7, 8, 8, 9, 9, 10, 10, 11, 11, 0);
					}
					if (hideItem != null)
					{
						AddEdges(hideItem, points, 2, 14, 3, 15, 4, 16, 5, 17, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6);
					}
					break;
				case 36:
					if (showItem != null)
					{
						AddEdges(showItem, points, 0, 12, 6, 18, 7, 19, 8, 20, 10, 22, 11, 23, 6, 7, 7, 8, 9, 10, 10, 11, 11, 0,
							18, 19, 19, 20, 21, 22, 22, 23, 23, 12);
						if (lean4)
						{
							AddEdges(showItem, points, 9, 21, 8, 9, 20, 21);
						}
					}
					if (hideItem != null)
					{
						AddEdges(hideItem, points, 1, 13, 2, 14, 3, 15, 4, 16, 5, 17);
						if (!lean4)
						{
							AddEdges(hideItem, points, 9, 21);
						}
					}
					break;
				case 37:
					if (showItem != null)
					{
						AddLoopEdges(showItem, points, 0);
						AddEdges(showItem, points, 0, 12, 6, 18, 7, 19, 8, 20, 10, 22, 11, 23, 18, 19, 19, 20, 21, 22, 22, 23, 23, 12);
						if (lean2)
						{
							AddEdges(showItem, points, 2, 14, 14, 15);
						}
						if (lean4)
						{
							AddEdges(showItem, points, 9, 21, 20, 21);
						}
					}
					if (hideItem != null)
					{
						AddEdges(hideItem, points, 1, 13, 3, 15, 4, 16, 5, 17, 12, 13, 13, 14, 15, 16, 16, 17, 17, 18);
						if (!lean2)
						{
							AddEdges(hideItem, points, 2, 14, 14, 15);
						}
						if (!lean4)
						{
							AddEdges(hideItem, points, 9, 21, 20, 21);
						}
					}
					break;
				case 38:
					if (showItem != null)
					{
						AddLoopEdges(showItem, points, 12);
						AddEdges(showItem, points, 0, 12, 6, 18, 7, 19, 8, 20, 10, 22, 11, 23, 6, 7, 7, 8, 9, 10, 10, 11, 11, 0);
						if (lean2)
						{
							AddEdges(showItem, points, 2, 14, 2, 3);
						}
						if (lean4)
						{
							AddEdges(showItem, points, 9, 21, 8, 9);
						}
					}
					if (hideItem != null)
					{
						AddEdges(hideItem, points, 1, 13, 3, 15, 4, 16, 5, 17, 0, 1, 1, 2, 3, 4, 4, 5, 5, 6);
						if (!lean2)
						{
							AddEdges(hideItem, points, 2, 14, 2, 3);
						}
						if (!lean4)
						{
							AddEdges(hideItem, points, 9, 21, 8, 9);
						}
					}
					break;
				// +YVector flange face with the +Vector sides; bit 0x0100 for the sloped face
				// 10–11 decides whether 10–22 and its ring segments are visible or 10–22 is
				// hidden.
				case 40:
					if (showItem != null)
					{
						AddEdges(showItem, points, 0, 12, 1, 13, 7, 19, 8, 20, 9, 21, 11, 23, 0, 1, 7, 8, 8, 9, 9, 10, 11, 0,
							12, 13, 19, 20, 20, 21, 21, 22, 23, 12);
						if (lean1)
						{
							AddEdges(showItem, points, 10, 22, 10, 11, 22, 23);
						}
					}
					if (hideItem != null)
					{
						AddEdges(hideItem, points, 2, 14, 3, 15, 4, 16, 5, 17, 6, 18);
						if (!lean1)
						{
							AddEdges(hideItem, points, 10, 22);
						}
					}
					break;
				case 41:
					if (showItem != null)
					{
						AddLoopEdges(showItem, points, 0);
						AddEdges(showItem, points, 0, 12, 1, 13, 7, 19, 8, 20, 9, 21, 11, 23, 12, 13, 19, 20, 20, 21, 21, 22, 23, 12);
						if (lean1)
						{
							AddEdges(showItem, points, 10, 22, 22, 23);
						}
						if (lean3)
						{
							AddEdges(showItem, points, 5, 17, 16, 17);
						}
					}
					if (hideItem != null)
					{
						AddEdges(hideItem, points, 2, 14, 3, 15, 4, 16, 6, 18, 13, 14, 14, 15, 15, 16, 17, 18, 18, 19);
						if (!lean1)
						{
							AddEdges(hideItem, points, 10, 22, 22, 23);
						}
						if (!lean3)
						{
							AddEdges(hideItem, points, 5, 17, 16, 17);
						}
					}
					break;
				case 42:
					if (showItem != null)
					{
						AddLoopEdges(showItem, points, 12);
						AddEdges(showItem, points, 0, 12, 1, 13, 7, 19, 8, 20, 9, 21, 11, 23, 0, 1, 7, 8, 8, 9, 9, 10, 11, 0);
						if (lean1)
						{
							AddEdges(showItem, points, 10, 22, 10, 11);
						}
						if (lean3)
						{
							AddEdges(showItem, points, 5, 17, 4, 5);
						}
					}
					if (hideItem != null)
					{
						AddEdges(hideItem, points, 2, 14, 3, 15, 4, 16, 6, 18, 1, 2, 2, 3, 3, 4, 5, 6, 6, 7);
						if (!lean1)
						{
							AddEdges(hideItem, points, 10, 22, 10, 11);
						}
						if (!lean3)
						{
							AddEdges(hideItem, points, 5, 17, 4, 5);
						}
					}
					break;
			}
		}

		/// <summary>
		/// 方向フラグに応じて見える面のインデックスを返します
		/// </summary>
		/// <param name="direction">方向フラグ</param>
		/// <returns>面ごとの4つのインデックス</returns>
		private static List<int[]> GetVisibleFaces(ushort direction)
		{
			// Tests the direction value bit by bit, so each set bit adds its faces. Bit 1 adds the
			// five quads tiling the lower cap and bit 2 those of the upper cap. Bits 4 and 8 add
			// one flange outer face each, bits 16 and 32 three side faces each, and each high bit
			// one sloped face. Every entry holds four indices into the GetPoints array.
			List<int[]> faces = new List<int[]>();
			int dir = direction & 0x00ff;

			if ((direction & 1) != 0)
			{
				faces.Add(new[] { 0, 11, 2, 1 });
				faces.Add(new[] { 11, 10, 3, 2 });
				faces.Add(new[] { 8, 7, 6, 5 });
				faces.Add(new[] { 9, 8, 5, 4 });
				faces.Add(new[] { 10, 9, 4, 3 });
			}
			if ((direction & 2) != 0)
			{
				faces.Add(new[] { 12, 13, 14, 23 });
				faces.Add(new[] { 23, 14, 15, 22 });
				faces.Add(new[] { 17, 18, 19, 20 });
				faces.Add(new[] { 16, 17, 20, 21 });
				faces.Add(new[] { 15, 16, 21, 22 });
			}
			if ((direction & 4) != 0)
			{
				faces.Add(new[] { 6, 7, 19, 18 });
			}
			// The two sloped faces under the +YVector flange are skipped when the low byte is
			// exactly 4, even if their bits are set. Example: YVector.Z = -1 with Normal and
			// Vector level gives 0x0304, so only face 6–7–19–18 is returned.
			if ((direction & 0x0100) != 0 && dir != 4)
			{
				faces.Add(new[] { 10, 11, 23, 22 });
			}
			if ((direction & 0x0200) != 0 && dir != 4)
			{
				faces.Add(new[] { 2, 3, 15, 14 });
			}
			if ((direction & 8) != 0)
			{
				faces.Add(new[] { 0, 1, 13, 12 });
			}
			// Likewise the sloped faces under the -YVector flange are skipped when the low byte is
			// exactly 8.
			if ((direction & 0x0400) != 0 && dir != 8)
			{
				faces.Add(new[] { 4, 5, 17, 16 });
			}
			if ((direction & 0x0800) != 0 && dir != 8)
			{
				faces.Add(new[] { 8, 9, 21, 20 });
			}
			if ((direction & 16) != 0)
			{
				faces.Add(new[] { 1, 2, 14, 13 });
				faces.Add(new[] { 3, 4, 16, 15 });
				faces.Add(new[] { 5, 6, 18, 17 });
			}
			if ((direction & 32) != 0)
			{
				faces.Add(new[] { 7, 8, 20, 19 });
				faces.Add(new[] { 9, 10, 22, 21 });
				faces.Add(new[] { 11, 0, 12, 23 });
			}
			return faces;
		}

		/// <summary>
		/// 見える面のハッチングをアイテムへ追加します
		/// </summary>
		private void AddHatchItemTo(IAddDrawItem item, HatchStyle hatchStyle, PointArray points, ushort direction)
		{
			foreach (int[] face in GetVisibleFaces(direction))
			{
				// One hatch per visible face, built from its four corners in face order, so
				// hatching covers exactly the faces GetVisibleFaces reports.
				item.AddHatch(points[face[0]], points[face[1]], points[face[2]], points[face[3]], hatchStyle);
			}
		}

		/// <summary>
		/// 見える面の塗りつぶしをプリミティブ作成器へ追加します
		/// </summary>
		private void AddPaintItemTo(PrimitiveCreator items, PointArray points, ushort direction)
		{
			foreach (int[] face in GetVisibleFaces(direction))
			{
				// Same face set as the hatching, each added to the creator as a four-corner paint;
				// Explode2D uses this overload.
				items.AddPaint(points[face[0]], points[face[1]], points[face[2]], points[face[3]]);
			}
		}

		/// <summary>
		/// 見える面の塗りつぶしをアイテムへ追加します
		/// </summary>
		private void AddPaintItemTo(FillItem item, PointArray points, ushort direction)
		{
			foreach (int[] face in GetVisibleFaces(direction))
			{
				// Same face set again, each added as a four-point polyline of the fill item;
				// AddDrawItemsToDrawEntity uses this overload.
				item.AddPolyline(points[face[0]], points[face[1]], points[face[2]], points[face[3]]);
			}
		}

		/// <summary>
		/// 法線とベクトルの向きから方向フラグを返します
		/// </summary>
		/// <param name="normal">法線</param>
		/// <param name="vector">ベクトル</param>
		/// <returns>方向フラグ</returns>
		private ushort GetDirectionFlag(Math.Point normal, Math.Point vector)
		{
			// The ±0.001 band treats a nearly level axis as edge-on, so for each axis at most one
			// of its two bits is set and a level axis sets neither. Example: Normal.Z = -1 with
			// Vector and YVector level sets only bit 1. The lower cap's outward normal -Normal
			// then points to +Z, and every lean test below sees a Z of 0.
			Math.Point yVector = Math.Point.Cross(normal, vector);
			ushort direction = 0;

			double z = normal.Z;
			if (z <= -0.001)
			{
				direction = 1;
			}
			else if (z >= 0.001)
			{
				direction = 2;
			}
			// Bit 4 means the outer face of the flange on the -YVector side faces +Z, bit 8 the
			// outer face on the +YVector side.
			z = yVector.Z;
			if (z <= -0.001)
			{
				direction |= 4;
			}
			else if (z >= 0.001)
			{
				direction |= 8;
			}
			// Bits 16 and 32 cover the -Vector and +Vector sides, that is the flange tips and web
			// sides.
			z = vector.Z;
			if (z <= -0.001)
			{
				direction |= 16;
			}
			else if (z >= 0.001)
			{
				direction |= 32;
			}

			// Each combination is the outward normal of one sloped inner flange face, as in the
			// shading code: 0x0100 for face 10–11, 0x0200 for 2–3, 0x0400 for 4–5, 0x0800 for 8–9.
			// Example: YVector.Z = -1 and Vector.Z = 0 give Z = 0.990 for -xLean ± yLean, so the
			// result is 0x0304.
			Math.Point xLean = yVector * Cos8;
			Math.Point yLean = vector * Sin8;
			if ((-xLean + yLean).Z >= 0.001)
			{
				direction |= 0x0100;
			}
			if ((-xLean - yLean).Z >= 0.001)
			{
				direction |= 0x0200;
			}
			if ((xLean - yLean).Z >= 0.001)
			{
				direction |= 0x0400;
			}
			if ((xLean + yLean).Z >= 0.001)
			{
				direction |= 0x0800;
			}
			return direction;
		}

		/// <summary>
		/// ポイント配列を作成します
		/// </summary>
		/// <param name="basePoint"></param>
		/// <param name="normal"></param>
		/// <param name="vector"></param>
		/// <param name="heightA"></param>
		/// <param name="heightB"></param>
		/// <param name="thickness"></param>
		/// <param name="thicknessB"></param>
		/// <param name="depth"></param>
		/// <returns></returns>
		static PointArray GetPoints(
			Math.Point basePoint, 
			Math.Point normal, 
			Math.Point vector, 
			double heightA, 
			double heightB, 
			double thickness, 
			double thicknessB, 
			double depth)
		{
			PointArray points = new PointArray();

			Math.Point yVector = Math.Point.Cross(normal, vector);

			double d = (heightB - thicknessB) * 0.5;
			double lean = d * Tan8;

			double thicknessA = thickness - lean * 0.5;
			Math.Point hVector = vector * (heightB * 0.5);
			Math.Point yLenVector = yVector * heightA;

			// Unlike the CenterOfLower property, this point is moved only along Normal, so it is
			// the midpoint of the lower cap's edge on the flange face through BasePoint.
			Math.Point centerOfLower = basePoint - normal * (depth * 0.5);

			// v3 and v2 are the +Vector and -Vector ends of the flange face through BasePoint; v0
			// and v1 are the matching ends of the opposite flange face, HeightA away along
			// -YVector.
			Math.Point v3 = centerOfLower + hVector;
			Math.Point v2 = centerOfLower - hVector;
			Math.Point v1 = centerOfLower - hVector - yLenVector;
			Math.Point v0 = centerOfLower + hVector - yLenVector;

			// v8 moves from a flange edge to the web side, heightB/2 - d = thicknessB/2 from the
			// centre line, so the web comes out thicknessB wide; v9 reaches the inner flange face
			// at the tip and v10 the inner face at the web root.
			Math.Point v8 = vector * d;
			Math.Point v9 = yVector * thicknessA;

			Math.Point v10 = yVector * (thicknessA + lean);

			// Ring order: 0–1 is the outer face of the BasePoint flange, and 2 and 3 are its inner
			// tip and root on the -Vector side. 4 and 5 are the root and tip on the opposite
			// flange, 6–7 that flange's outer face, and 8–11 run back up the +Vector side. Faces,
			// edges and normals elsewhere in this class depend on this order.
			points.Add(v3);
			points.Add(v2);
			points.Add(v2 - v9);
			points.Add(v2 - v10 + v8);
			points.Add(v1 + v10 + v8);
			points.Add(v1 + v9);
			points.Add(v1);
			points.Add(v0);
			points.Add(v0 + v9);
			points.Add(v0 + v10 - v8);
			points.Add(v3 - v10 - v8);
			points.Add(v3 - v9);

			Math.Point newLenVector = normal * depth;

			// Indices 12–23 repeat 0–11 in order, so point i + 12 lies Depth along Normal from
			// point i and the depth edge of ring point i is i to i + 12.
			for (int i = 0; i < 12; i++)
			{
				Math.Point v = points[i] + newLenVector;
				points.Add(v);
			}
			return points;
		}

		/// <summary>
		/// 下矩形ポイント配列を返します
		/// </summary>
		/// <returns>下矩形ポイント配列</returns>
		public PointArray GetLowerEdges()
		{
			// Recomputes the first 12 points of GetPoints from the fields, with the ThicknessA
			// property and an inline ThicknessLean, so it returns only the lower cap ring; vlh2,
			// vlv2 and vlv3 play the roles of v8, v9 and v10.
			PointArray points = new PointArray();

			Math.Point center = BasePoint - Normal * (Depth * 0.5);

			Math.Point hVector = Vector * (HeightB * 0.5);
			Math.Point yLenVector = YVector * HeightA;

			Math.Point v3 = center + hVector;
			Math.Point v2 = center - hVector;
			Math.Point v1 = center - hVector - yLenVector;
			Math.Point v0 = center + hVector - yLenVector;

			Math.Point vlh2 = Vector * ((HeightB - ThicknessB) * 0.5);
			Math.Point vlv2 = YVector * ThicknessA;
			Math.Point vlv3 = YVector * (ThicknessA + (HeightB - ThicknessB) * 0.5 * Tan8);

			points.Add(v3);
			points.Add(v2);
			points.Add(v2 - vlv2);
			points.Add(v2 - vlv3 + vlh2);
			points.Add(v1 + vlv3 + vlh2);
			points.Add(v1 + vlv2);
			points.Add(v1);
			points.Add(v0);
			points.Add(v0 + vlv2);
			points.Add(v0 + vlv3 - vlh2);
			points.Add(v3 - vlv3 - vlh2);
			points.Add(v3 - vlv2);

			return points;
		}

		/// <summary>
		/// グローバル座標の Mesh を返します
		/// </summary>
		/// <returns></returns>
		public override Math.Mesh CreateMesh(DivideSetting divideSetting)
		{
			double depth = Depth;
			double thicknessB = ThicknessB;
			double heightB = HeightB;
			double heightA = HeightA;
			// Builds the mesh from the stored fields with no gap, in the primitive's own
			// coordinates rather than a drawing surface's.
			return CreateMesh(BasePoint, Normal, Vector, heightA, heightB, Thickness, thicknessB, depth, 0);
		}

		/// <summary>
		/// グローバル座標の Mesh を返します
		/// </summary>
		/// <returns></returns>
		public static Math.Mesh CreateMesh(Math.Point basePoint, Math.Point normal, Math.Point vector, double heightA, double heightB, double thickness, double thicknessB, double depth, double gap)
		{
			// A non-zero gap grows the solid by gap on every side. Each dimension grows by 2 * gap
			// about its centre. Because the profile hangs HeightA from BasePoint toward -YVector,
			// BasePoint moves gap along +YVector as well. Example: gap = 1 and HeightA = 200 move
			// the BasePoint face to +1 and the opposite face from -200 to -201.
			if (gap != 0)
			{
				Math.Point vector2 = Math.Point.Cross(normal, vector) * gap;
				basePoint += vector2;
				double gap2 = gap * 2;
				heightA = gap2 + heightA;
				heightB = gap2 + heightB;
				depth = gap2 + depth;
				thickness = gap2 + thickness;
				thicknessB = gap2 + thicknessB;
			}
			PointArray points = GetPoints(basePoint, normal, vector, heightA, heightB, thickness, thicknessB, depth);
			Math.Mesh mesh = new Math.Mesh();
			mesh.AddVertex(points);
			mesh.AddLoopFace(0, 12, 12);
			// The lower cap is tiled by five quads: 0–11–2–1 and 11–10–3–2 over the BasePoint
			// flange, 8–7–6–5 and 9–8–5–4 over the opposite flange, and 10–9–4–3 over the web. The
			// upper cap repeats these with 12 added and the winding reversed.
			mesh.AddFace(0, 11, 2, 1);
			mesh.AddFace(11, 10, 3, 2);

			mesh.AddFace(8, 7, 6, 5);
			mesh.AddFace(9, 8, 5, 4);
			mesh.AddFace(10, 9, 4, 3);

			mesh.AddFace(12, 13, 14, (short)(23));
			mesh.AddFace(23, 14, 15, (short)(22));

			mesh.AddFace(17, 18, 19, (short)(20));
			mesh.AddFace(16, 17, 20, (short)(21));
			mesh.AddFace(15, 16, 21, (short)(22));
			return mesh;
		}

		public override Primitive Clone()
		{
			// Creates an empty instance and fills it through Copy, so a field only survives
			// cloning if Copy assigns it.
			SteelOfIType obj = new SteelOfIType();
			obj.Copy(this);
			return obj;
		}

		/// <summary>
		/// プリミティブをコピーします
		/// </summary>
		/// <param name="sourcePrimitive">ソースプリミティブ</param>
		public override void Copy(Primitive sourcePrimitive)
		{
			// base.Copy runs first for the shared primitive state; a source of another type
			// returns here and leaves this class's own fields unchanged.
			base.Copy(sourcePrimitive);
			if (!(sourcePrimitive is SteelOfIType obj)) return;
			PenColor = obj.PenColor;
			PenWidth = obj.PenWidth;
			PenPattern = obj.PenPattern;

			HatchStyle = obj.HatchStyle;
			HatchPitch = obj.HatchPitch;
			HatchWidth = obj.HatchWidth;
			CGColor = obj.CGColor;

			BasePoint = obj.BasePoint;
			Normal = obj.Normal;
			Vector = obj.Vector;
			HeightA = obj.HeightA;
			HeightB = obj.HeightB;
			Thickness = obj.Thickness;
			ThicknessB = obj.ThicknessB;
			Depth = obj.Depth;
			HaveBrokenLine = obj.HaveBrokenLine;
		}
		/// <summary>
		/// プリミティブを読み込みます
		/// </summary>
		/// <param name="reader">リーダー</param>
		/// <param name="key">キー</param>
		public override void Read(DictionaryReader reader, string key)
		{
			// Keys are the given prefix plus the field name, the same keys Write, GetParameter and
			// SetParameter use.
			base.Read(reader, key);
			reader.ReadInt16(key + "PenColor", ref PenColor);
			reader.ReadInt16(key + "PenWidth", ref PenWidth);
			reader.ReadInt16(key + "PenPattern", ref PenPattern);
			reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
			reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
			reader.ReadInt16(key + "HatchWidth", ref HatchWidth);
			// When CGColor is not read, it is taken as packed ARGB from the palette entry for
			// PenColor, or set to 0 when PenColor is not a valid palette index; PenColor therefore
			// has to be read before this step.
			if (reader.ReadUInt32(key + "CGColor", ref CGColor) == false)
			{
				if (Application.Colors.IsEnableIndex(PenColor))
				{
					int index = PenColor;
					CGColor = (uint)Application.Colors[index].Color.ToArgb();
				}
				else
				{
					CGColor = 0;
				}
			}
			reader.ReadPoint(key + "BasePoint", ref BasePoint);
			reader.ReadVector(key + "Normal", ref Normal);
			reader.ReadVector(key + "Vector", ref Vector);
			reader.ReadDouble(key + "HeightA", ref HeightA);
			reader.ReadDouble(key + "HeightB", ref HeightB);
			reader.ReadDouble(key + "Thickness", ref Thickness);
			reader.ReadDouble(key + "ThicknessB", ref ThicknessB);
			reader.ReadDouble(key + "Depth", ref Depth);
			reader.ReadBoolean(key + "HaveBrokenLine", ref HaveBrokenLine);
		}
		/// <summary>
		/// プリミティブを書き込みます
		/// </summary>
		/// <param name="writer">ライター</param>
		/// <param name="key">キー</param>
		public override void Write(DictionaryWriter writer, string key)
		{
			// Writes every field Read reads, in the same order and under the same keys, including
			// CGColor, so the colour is stored explicitly instead of being derived again from
			// PenColor.
			base.Write(writer, key);

			short penColor = PenColor;
			short penWidth = PenWidth;
			short penPattern = PenPattern;

			short hatchStyle = HatchStyle;
			float hatchPitch = HatchPitch;
			short hatchWidth = HatchWidth;
			uint cgColor = CGColor;

			writer.WriteInt16(key + "PenColor", penColor);
			writer.WriteInt16(key + "PenWidth", penWidth);
			writer.WriteInt16(key + "PenPattern", penPattern);
			writer.WriteInt16(key + "HatchStyle", hatchStyle);
			writer.WriteSingle(key + "HatchPitch", hatchPitch);
			writer.WriteInt16(key + "HatchWidth", hatchWidth);
			writer.WriteUInt32(key + "CGColor", cgColor);
			writer.WritePoint(key + "BasePoint", BasePoint);
			writer.WriteVector(key + "Normal", Normal);
			writer.WriteVector(key + "Vector", Vector);

			double heightA = HeightA, heightB = HeightB, thickness = Thickness, thicknessB = ThicknessB, depth = Depth;

			writer.WriteDouble(key + "HeightA", heightA);
			writer.WriteDouble(key + "HeightB", heightB);
			writer.WriteDouble(key + "Thickness", thickness);
			writer.WriteDouble(key + "ThicknessB", thicknessB);
			writer.WriteDouble(key + "Depth", depth);
			bool haveBrokenLine = HaveBrokenLine;

			writer.WriteBoolean(key + "HaveBrokenLine", haveBrokenLine);
		}

		/// <summary>
		/// Drawing GDI アイテムを下位のエンティティに追加します
		/// </summary>
		/// <param name="drawEntity">ターゲットエンティティ</param>
		/// <param name="drawingSurface">描画サーフェイス</param>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			PointArray points;
			GdiItem showItem, hideItem;

			ushort direction;

			// Works on copies of the fields moved into drawing-surface coordinates, so the
			// direction flag reflects the displayed orientation; the point array and direction are
			// then shared by the outline, broken-line, hatch and paint items.
			Math.Point basePoint = BasePoint;
			Math.Point normal = Normal;
			Math.Point vector = Vector;
			double depth = Depth;
			double thickness = Thickness;
			double thicknessB = ThicknessB;
			double heightA = HeightA;
			double heightB = HeightB;

			if (drawingSurface != null)
			{
				// BasePoint is transformed by the matrix and then scaled, directions only by the
				// matrix, and lengths only by the scale, so the profile keeps its proportions.
				basePoint *= drawingSurface.TransformMatrix;
				basePoint *= drawingSurface.TransformScale;
				normal *= drawingSurface.TransformMatrix;
				vector *= drawingSurface.TransformMatrix;
				depth *= drawingSurface.TransformScale;
				thickness *= drawingSurface.TransformScale;
				thicknessB *= drawingSurface.TransformScale;
				heightA *= drawingSurface.TransformScale;
				heightB *= drawingSurface.TransformScale;
			}

			direction = GetDirectionFlag(normal, vector);

			points = GetPoints(basePoint, normal, vector, heightA, heightB, thickness, thicknessB, depth);
			showItem = null;
			if (NoneShowPart == false)
			{
				// Visible lines come from this entity only while hidden-line removal has not
				// finished, or when this primitive opts out of it or is drawn hidden; otherwise
				// the hidden-line path supplies them.
				if (drawEntity.FinishedHiddenLine == false || HL_NoneHiddenLine || HideShowPart)
				{
					showItem = new GdiItem();
					showItem.Hide = HideShowPart;
					showItem.PenColor = PenColor;
					showItem.PenWidth = PenWidth;
					showItem.PenPattern = PenPattern;
					ushort dir = (ushort)(direction & 0x00ff);
					// The broken-line item is added to the entity before the outline items; the
					// low bytes that create it, 4, 5, 6, 8, 9 and 10, each contain bit 4 or bit 8.
					if (HaveBrokenLine)
					{
						switch (dir)
						{
							case 4:
							case 5:
							case 6:
							case 8:
							case 9:
							case 10:
								{
									var brokenLineItem = new GdiItem();
									brokenLineItem.Hide = HideShowPart;
									brokenLineItem.PenColor = PenColor;
									brokenLineItem.PenWidth = PenWidth;
									brokenLineItem.PenPattern = BrokenLinePenPattern;
									// Bit 4 selects web edges 4–16 and 9–21 at the root of the
									// -YVector flange; bit 8 selects 3–15 and 10–22 at the root of
									// the BasePoint flange.
									if ((dir & 4) != 0)
									{
										var v0 = points[4];
										var v1 = points[16];
										brokenLineItem.AddLine(v0, v1);
										var v2 = points[9];
										var v3 = points[21];
										brokenLineItem.AddLine(v2, v3);
									}
									else if ((dir & 8) != 0)
									{
										var v0 = points[3];
										var v1 = points[15];
										brokenLineItem.AddLine(v0, v1);
										var v2 = points[10];
										var v3 = points[22];
										brokenLineItem.AddLine(v2, v3);
									}

									drawEntity.AddGdiItem(brokenLineItem);
								}
								break;
						}
					}
				}
			}
			hideItem = null;
			if (NoneHidePart == false)
			{
				// The hidden item is created whenever NoneHidePart is false, regardless of
				// NoneShowPart and the hidden-line state, and is always marked Hide.
				hideItem = new GdiItem();
				hideItem.Hide = true;
				hideItem.PenColor = PenColor;
				hideItem.PenWidth = PenWidth;
				hideItem.PenPattern = PenPattern;
			}
			if (showItem != null || hideItem != null)
			{
				// AddDrawItemTo fills both items in one pass; an item that stayed null is not
				// added to the entity.
				AddDrawItemTo(showItem, hideItem, points, direction);
				if (showItem != null)
				{
					drawEntity.AddGdiItem(showItem);
				}
				if (hideItem != null)
				{
					drawEntity.AddGdiItem(hideItem);
				}
			}

			// Hatching follows the same visibility rule as the visible outline and is skipped for
			// style 0 or when the style lookup returns null; its pen pattern is fixed at 1.
			if (!NoneShowPart && (HatchStyle != 0))
			{
				if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
				{
					var hatchPitch = HatchPitch;
					var hatchStyle = HatchStyle;

					HatchStyle hatchstyle = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
					if (hatchstyle != null)
					{
						var item = new GdiItem();
						item.Hide = HideShowPart;
						item.PenColor = PenColor;
						item.PenWidth = (short)GetDrawingHatchPenWidth(hatchstyle, HatchWidth);
						item.PenPattern = 1;

						AddHatchItemTo(item, hatchstyle, points, direction);
						drawEntity.AddGdiItem(item);
					}
				}
			}
			// Paint needs ShowPaint and an entity that allows paint, and covers the same faces as
			// the hatching.
			if (ShowPaint && !drawEntity.NonePaint)
			{
				var item = new FillItem
				{
					PenColor = PenColor,
					Alpha = AlphaPaint,
					Always = AlwaysPaint
				};
				AddPaintItemTo(item, points, direction);
				drawEntity.AddFillItem(item);
			}
		}

		/// <summary>
		/// Hidden アイテムをターゲットエンティティに追加します
		/// </summary>
		/// <param name="hiddenEntity">ターゲットエンティティ</param>
		/// <param name="drawingSurface">描画サーフェイス</param>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			HiddenEntityItem item;
			PointArray points;
			HiddenLine line;
			ushort direction;

			// Builds one HiddenEntityItem holding the visible outline and hatch lines plus the
			// meshes used in hidden-line processing, after moving the fields into drawing-surface
			// coordinates exactly as AddDrawItemsToDrawEntity does.
			Math.Point basePoint = BasePoint;
			Math.Point normal = Normal;
			Math.Point vector = Vector;
			double depth = Depth;
			double thickness = Thickness;
			double thicknessB = ThicknessB;
			double heightA = HeightA;
			double heightB = HeightB;

			if (drawingSurface != null)
			{
				basePoint *= drawingSurface.TransformMatrix;
				basePoint *= drawingSurface.TransformScale;
				normal *= drawingSurface.TransformMatrix;
				vector *= drawingSurface.TransformMatrix;
				depth *= drawingSurface.TransformScale;
				thickness *= drawingSurface.TransformScale;
				thicknessB *= drawingSurface.TransformScale;
				heightA *= drawingSurface.TransformScale;
				heightB *= drawingSurface.TransformScale;
			}
			item = new HiddenEntityItem();
			item.HiddenLineInEntity = !HL_NotHiddenInEntity;
			item.Insulation = InsulationMesh;
			item.CrossLinePenColor = PenColor;
			item.CrossLinePenWidth = PenWidth;
			item.CrossLinePenPattern = PenPattern;

			// The do/while(false) block lets break skip line generation while the mesh code after
			// it still runs, so a primitive that draws no lines here still contributes its meshes.
			do
			{
				if (NoneShowPart || HideShowPart || HL_NoneHiddenLine || hiddenEntity.FinishedHiddenLine) break;

				direction = GetDirectionFlag(normal, vector);

				points = GetPoints(basePoint, normal, vector, heightA, heightB, thickness, thicknessB, depth);

				// A single-bit low byte, where only one face group faces +Z, leaves
				// HiddenLineInItem unset; any combination of face groups sets it to true.
				switch (direction & 0x00ff)
				{
					case 1:
					case 2:
					case 4:
					case 8:
					case 16:
					case 32:
						break;
					default:
						item.HiddenLineInItem = true;
						break;
				}

				ushort dir = (ushort)(direction & 0x00ff);
				// The broken web edges go into their own item, with HiddenLineInEntity and
				// HiddenLineInItem false, which is added to hiddenEntity before the main item.
				if (HaveBrokenLine)
				{
					switch (dir)
					{
						case 4:
						case 5:
						case 6:
						case 8:
						case 9:
						case 10:
							{
								HiddenLine brokenLine = new HiddenLine();
								brokenLine.PenColor = PenColor;
								brokenLine.PenWidth = PenWidth;
								brokenLine.PenPattern = BrokenLinePenPattern;
								if ((dir & 4) != 0)
								{
									var v0 = points[4];
									var v1 = points[16];
									brokenLine.AddLine(v0, v1);
									var v2 = points[9];
									var v3 = points[21];
									brokenLine.AddLine(v2, v3);
								}
								else
								{
									var v0 = points[3];
									var v1 = points[15];
									brokenLine.AddLine(v0, v1);
									var v2 = points[10];
									var v3 = points[22];
									brokenLine.AddLine(v2, v3);
								}
								var item2 = new HiddenEntityItem();
								item2.HiddenLineInEntity = false;
								item2.HiddenLineInItem = false;
								item2.CrossLinePenColor = PenColor;
								item2.CrossLinePenWidth = PenWidth;
								item2.CrossLinePenPattern = PenPattern;
								item2.HiddenLines.Add(brokenLine);
								hiddenEntity.Add(item2);
							}
							break;
					}
				}

				line = new HiddenLine();
				line.PenColor = PenColor;
				line.PenWidth = PenWidth;
				line.PenPattern = PenPattern;
				// Only visible edges are generated here because the hidden-item argument is null.
				AddDrawItemTo(line, null, points, direction);
				item.HiddenLines.Add(line);

				var hatchStyle = HatchStyle;
				if (hatchStyle != 0)
				{
					var hatchPitch = HatchPitch;
					HatchStyle hatchstyle = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
					if (hatchstyle != null)
					{
						line = new HiddenLine();
						line.PenColor = PenColor;
						line.PenWidth = (short)GetDrawingHatchPenWidth(hatchstyle, HatchWidth);
						line.PenPattern = 1;

						AddHatchItemTo(line, hatchstyle, points, direction);
						item.HiddenLines.Add(line);
					}
				}
			} while (false);

			// The mesh is built from the transformed values, stripped of back faces and unused
			// vertices, and the same instance is then shared by up to four lists.
			Math.Mesh mesh = CreateMesh(basePoint, normal, vector, heightA, heightB, thickness, thicknessB, depth, 0);
			mesh.DeleteBackFace();
			mesh.PurgeVertex();
			if (!HL_NoneHideMesh)
			{
				item.HideMeshes.Add(mesh);

				// A gap mesh is built only when hide meshes are enabled, gap meshes are not
				// disabled and the entity gap is positive; it is a separate mesh grown by the gap
				// on every side.
				if (!HL_NoneGapHideMesh)
				{
					float gap = hiddenEntity.Gap;
					if (gap > 0)
					{
						Math.Mesh gapMesh = CreateMesh(basePoint, normal, vector, heightA, heightB, thickness, thicknessB, depth, gap);
						gapMesh.DeleteBackFace();
						gapMesh.PurgeVertex();
						item.GapHideMeshes.Add(gapMesh);
					}
				}
			}
			if (!HL_NoneCrossLineMesh)
			{
				item.CrossLineMeshes.Add(mesh);
			}
			if (!HL_NoneHideMeshInEntity)
			{
				item.HideMeshesInEntity.Add(mesh);
			}
			if (!HL_NoneCrossLineMeshInEntity)
			{
				item.CrossLineMeshesInEntity.Add(mesh);
			}
			hiddenEntity.Add(item);
		}

		/// <summary>
		/// シェーディング用のアイテムをシェーディングエンティティへ追加します
		/// </summary>
		/// <param name="shadingEntity">シェーディングエンティティ</param>
		/// <param name="createSettings">シェーディング様のアイテム作成の設定</param>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			// Nothing is produced for parts that are not shown or are drawn hidden. Vertices 0–23
			// are the two rings with cap normals -Normal and Normal. Each of the 12 side quads
			// then gets four vertices of its own from 24 on, so side faces carry flat normals
			// independent of the caps.
			if (NoneShowPart || HideShowPart) return;
			var item = new ShadingItem();
			item.Color = CGColor;
			item.AlphaType = ShadingAlphaType;

			// These locals only rename the fields; they reach GetPoints in the same order Edges
			// uses, so the geometry matches the drawn outline.
			double height = Depth;
			double bottomWidth = ThicknessB;
			double topWidth = HeightB;
			double depth = HeightA;

			var mesh = GetPoints(BasePoint, Normal, Vector, depth, topWidth, Thickness, bottomWidth, height);

			Math.Point yVector = YVector;

			// xVector and yyVector form the outward normals of the four sloped inner flange faces,
			// the same combinations GetDirectionFlag tests.
			Math.Point xVector = yVector * Cos8, yyVector = Vector * Sin8;

			Math.Point normal;
			for (int i = 0; i < 12; i++)
			{
				Math.Point point = mesh[i];
				normal = -Normal;
				item.AddVertex(point, normal);
			}
			for (int i = 12; i < 24; i++)
			{
				Math.Point point = mesh[i];
				normal = Normal;
				item.AddVertex(point, normal);
			}
			for (int i = 0; i < 12; i++)
			{
				int ji;
				if (i != 11)
				{
					ji = i + 1;
				}
				else
				{
					ji = 0;
				}
				int i12 = i + 12;
				int j12 = ji + 12;
				// Side i runs from ring point i to i + 1. Sides 0 and 6 are the outer flange
				// faces. Sides 1, 3, 5 are the flange tips and web side on the -Vector side, and
				// 7, 9, 11 those on the +Vector side. Sides 2, 4, 8 and 10 are the sloped inner
				// faces.
				switch (i)
				{
					case 0:
						normal = yVector;
						break;
					case 1:
					case 3:
					case 5:
						normal = -Vector;
						break;
					case 6:
						normal = -yVector;
						break;
					case 7:
					case 9:
					case 11:
						normal = Vector;
						break;
					case 2:
						normal = -xVector - yyVector;
						break;
					case 4:
						normal = xVector - yyVector;
						break;
					case 8:
						normal = xVector + yyVector;
						break;
					case 10:
						normal = -xVector + yyVector;
						break;
					default:
						normal = Vector;
						break;
				}
				// Quad vertices are lower i, lower i + 1, upper i + 1 and upper i, so side i
				// occupies vertices 24 + 4i to 27 + 4i; for i = 11 they are 11, 0, 12 and 23.
				Math.Point p1 = mesh[i], p2 = mesh[ji], p3 = mesh[j12], p4 = mesh[i12];
				item.AddVertex(p1, normal);
				item.AddVertex(p2, normal);
				item.AddVertex(p3, normal);
				item.AddVertex(p4, normal);
			}
			// The cap quads use the same indices as CreateMesh and refer to vertices 0–23.
			item.AddTriangle(0, 11, 2, 1);
			item.AddTriangle(11, 10, 3, 2);

			item.AddTriangle(8, 7, 6, 5);
			item.AddTriangle(9, 8, 5, 4);
			item.AddTriangle(10, 9, 4, 3);

			item.AddTriangle(12, 13, 14, 23);
			item.AddTriangle(23, 14, 15, 22);

			item.AddTriangle(17, 18, 19, 20);
			item.AddTriangle(16, 17, 20, 21);
			item.AddTriangle(15, 16, 21, 22);

			// i - 2 starts at 24 and steps by 4, so i = 26 to 70 yields the 12 side quads 24–27
			// through 68–71.
			for (int i = 26; i < 73; i += 4)
			{
				item.AddTriangle((short)(i - 2), (short)(i - 1), (short)i, (short)(i + 1));
			}

			// Edge lines refer only to vertices 0–23: for each ring point its depth edge and its
			// next segment on both rings, 36 lines in all.
			if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
			{
				for (int i = 0; i < 12; i++)
				{
					int ji;
					if (i != 11)
					{
						ji = i + 1;
					}
					else
					{
						ji = 0;
					}
					int i12 = i + 12;
					short index = (short)i;
					item.AddLine(index, (short)i12);
					item.AddLine(index, (short)ji);
					item.AddLine((short)i12, (short)(ji + 12));
				}
			}
			shadingEntity.Add(item);
		}
		/// <summary>
		/// 指定した範囲で図形を 2D に分解します。
		/// </summary>
		/// <param name="explode2DSettings">2D化のパラメータ</param>
		/// <param name="envelopeData">包絡線用データ</param>
		/// <returns>分解した図形</returns>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
		{
			PrimitiveCreator creator;
			PrimitiveCreator list;
			PrimitiveList explodedItems;
			ushort direction;
			PointArray points;

			// Works in the primitive's own coordinates, with no drawing surface. Outlines, broken
			// lines, hatching and paint are built as temporary primitives through
			// PrimitiveCreator, and each is exploded in turn. A bounding box wholly outside the
			// range gives an empty list.
			var box = GetBoundingBox();
			explodedItems = new PrimitiveList();

			if (explode2DSettings.Range.Contains3D(box) == Math.Rectangle.ContainsRes.Out) return explodedItems;

			Math.Point normal = Normal;
			Math.Point vector = Vector;
			double depth = Depth;
			double thickness = Thickness;
			double thicknessB = ThicknessB;
			double heightA = HeightA;
			double heightB = HeightB;
			direction = GetDirectionFlag(normal, vector);

			points = GetPoints(BasePoint, normal, vector, heightA, heightB, thickness, thicknessB, depth);

			// Outline, broken-line and hatch output need a shown, non-hidden part, a request that
			// is not paint-only, and either unfinished hidden-line removal or HL_NoneHiddenLine;
			// each generated primitive inherits HL_NoneHiddenLine before it is exploded.
			if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly)
			{
				if (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine)
				{
					list = new PrimitiveCreator();
					list.PenColor = PenColor;
					list.PenWidth = PenWidth;
					list.PenPattern = PenPattern;
					AddDrawItemTo(list, null, points, direction);
					foreach (Primitive primitive2 in list.List)
					{
						primitive2.HL_NoneHiddenLine = HL_NoneHiddenLine;
						explodedItems.AddRange(primitive2.Explode2D(explode2DSettings, (EnvelopeData)null));
					}

					uint dir = (uint)(direction & 0x00ff);
					if (HaveBrokenLine)
					{
						switch (dir)
						{
							case 4:
							case 5:
							case 6:
							case 8:
							case 9:
							case 10:
								{
									var brokenLine = new PrimitiveCreator();
									brokenLine.PenColor = PenColor;
									brokenLine.PenWidth = PenWidth;
									brokenLine.PenPattern = BrokenLinePenPattern;
									if ((dir & 4) != 0)
									{
										var v0 = points[4];
										var v1 = points[16];
										brokenLine.AddLine(v0, v1);
										var v2 = points[9];
										var v3 = points[21];
										brokenLine.AddLine(v2, v3);
									}
									else
									{
										var v0 = points[3];
										var v1 = points[15];
										brokenLine.AddLine(v0, v1);
										var v2 = points[10];
										var v3 = points[22];
										brokenLine.AddLine(v2, v3);
									}
									foreach (Primitive primitive3 in brokenLine.List)
									{
										primitive3.HL_NoneHiddenLine = HL_NoneHiddenLine;
										explodedItems.AddRange(primitive3.Explode2D(explode2DSettings, (EnvelopeData)null));
									}
								}
								break;
						}
					}
					short hatchStyle;
					hatchStyle = HatchStyle;
					if (hatchStyle != 0)
					{
						var hatchPitch = HatchPitch;
						HatchStyle hatchstyle = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
						if (hatchstyle != null)
						{
							creator = new PrimitiveCreator();
							creator.PenColor = PenColor;
							creator.PenWidth = (short)GetDrawingHatchPenWidth(hatchstyle, HatchWidth);
							creator.PenPattern = 1;

							AddHatchItemTo(creator, hatchstyle, points, direction);
							foreach (Primitive primitive4 in creator.List)
							{
								primitive4.HL_NoneHiddenLine = HL_NoneHiddenLine;
								explodedItems.AddRange(primitive4.Explode2D(explode2DSettings, (EnvelopeData)null));
							}
						}
					}
				}
			}

			// Example: ShowPaint with NonePaint = false, PaintOnly = true and AlwaysPaint = false
			// yields paint, while the same request with AlwaysPaint = true yields none because of
			// the inner test.
			if (ShowPaint && (!explode2DSettings.NonePaint || AlwaysPaint))
			{
				if (!explode2DSettings.PaintOnly || !AlwaysPaint)
				{
					list = new PrimitiveCreator();
					list.PenColor = PenColor;
					list.AlphaPaint = AlphaPaint;
					list.AlwaysPaint = AlwaysPaint;
					AddPaintItemTo(list, points, direction);
					foreach (Primitive primitive in list.List)
					{
						explodedItems.AddRange(primitive.Explode2D(explode2DSettings, (EnvelopeData)null));
					}
				}
			}
			return explodedItems;
		}
		/// <summary>
		/// サーチポイント（マウスで吸着するポイント）を SearchPoints へ登録します
		/// </summary>
		/// <param name="searchPoints">サーチポイント</param>
		/// <param name="drawingSurface">描画サーフェイス</param>
		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
		{
			// Uses the untransformed Edges array and passes the drawing surface to every call.
			// Snap points are the ends and midpoints of the four outer flange edges: 18–19 and 6–7
			// on the -YVector flange, 12–13 and 0–1 on the BasePoint flange.
			PointArray l = Edges;
			Math.Point p;

			p = l[18];
			searchPoints.AddPrimitivePoint(p, drawingSurface);
			p = (l[18] + l[19]) * 0.5;
			searchPoints.AddPrimitivePoint(p, drawingSurface);
			p = l[19];
			searchPoints.AddPrimitivePoint(p, drawingSurface);

			p = l[7];
			searchPoints.AddPrimitivePoint(p, drawingSurface);
			p = (l[7] + l[6]) * 0.5;
			searchPoints.AddPrimitivePoint(p, drawingSurface);
			p = l[6];
			searchPoints.AddPrimitivePoint(p, drawingSurface);

			p = l[13];
			searchPoints.AddPrimitivePoint(p, drawingSurface);
			p = (l[13] + l[12]) * 0.5;
			searchPoints.AddPrimitivePoint(p, drawingSurface);
			p = l[12];
			searchPoints.AddPrimitivePoint(p, drawingSurface);

			p = l[0];
			searchPoints.AddPrimitivePoint(p, drawingSurface);
			p = (l[0] + l[1]) * 0.5;
			searchPoints.AddPrimitivePoint(p, drawingSurface);
			p = l[1];
			searchPoints.AddPrimitivePoint(p, drawingSurface);


			// These groups trace the outer envelope: the rectangles of the two flange faces and
			// the four edges joining them across HeightA.
			searchPoints.AddPrimitiveLine(l[18], l[19], drawingSurface);
			searchPoints.AddPrimitiveLine(l[19], l[7], drawingSurface);
			searchPoints.AddPrimitiveLine(l[7], l[6], drawingSurface);
			searchPoints.AddPrimitiveLine(l[6], l[18], drawingSurface);

			searchPoints.AddPrimitiveLine(l[13], l[12], drawingSurface);
			searchPoints.AddPrimitiveLine(l[12], l[0], drawingSurface);
			searchPoints.AddPrimitiveLine(l[0], l[1], drawingSurface);
			searchPoints.AddPrimitiveLine(l[1], l[13], drawingSurface);

			searchPoints.AddPrimitiveLine(l[18], l[13], drawingSurface);
			searchPoints.AddPrimitiveLine(l[19], l[12], drawingSurface);
			searchPoints.AddPrimitiveLine(l[7], l[0], drawingSurface);
			searchPoints.AddPrimitiveLine(l[6], l[1], drawingSurface);

			{
				// Each line joins the midpoint of the two web-root corners on the lower ring to
				// the matching midpoint on the upper ring, giving a web centre line along Depth at
				// each flange junction.
				p = (l[9] + l[4]) * 0.5;
				Math.Point p0 = (l[16] + l[21]) * 0.5;
				searchPoints.AddPrimitiveLine(p0, p, drawingSurface);

				p = (l[10] + l[3]) * 0.5;
				p0 = (l[15] + l[22]) * 0.5;
				searchPoints.AddPrimitiveLine(p0, p, drawingSurface);

				searchPoints.AddPrimitiveLine(l[17], l[16], drawingSurface);
				searchPoints.AddPrimitiveLine(l[21], l[20], drawingSurface);
				searchPoints.AddPrimitiveLine(l[20], l[8], drawingSurface);
				searchPoints.AddPrimitiveLine(l[8], l[9], drawingSurface);

				searchPoints.AddPrimitiveLine(l[4], l[5], drawingSurface);
				searchPoints.AddPrimitiveLine(l[5], l[17], drawingSurface);

				searchPoints.AddPrimitiveLine(l[14], l[15], drawingSurface);
				searchPoints.AddPrimitiveLine(l[22], l[23], drawingSurface);
				searchPoints.AddPrimitiveLine(l[23], l[11], drawingSurface);
				searchPoints.AddPrimitiveLine(l[11], l[10], drawingSurface);

				searchPoints.AddPrimitiveLine(l[3], l[2], drawingSurface);
				searchPoints.AddPrimitiveLine(l[2], l[14], drawingSurface);
			}

			// The web's depth edges and its sides on both rings complete the snap lines.
			searchPoints.AddPrimitiveLine(l[4], l[16], drawingSurface);
			searchPoints.AddPrimitiveLine(l[21], l[9], drawingSurface);

			searchPoints.AddPrimitiveLine(l[3], l[15], drawingSurface);
			searchPoints.AddPrimitiveLine(l[22], l[10], drawingSurface);

			searchPoints.AddPrimitiveLine(l[16], l[15], drawingSurface);
			searchPoints.AddPrimitiveLine(l[21], l[22], drawingSurface);
			searchPoints.AddPrimitiveLine(l[9], l[10], drawingSurface);
			searchPoints.AddPrimitiveLine(l[4], l[3], drawingSurface);
		}
		/// <summary>
		/// 移動コピーします
		/// </summary>
		/// <param name="vector">ベクトル</param>
		public override void Move(Math.Point vector)
		{
			// Only BasePoint moves; the directions and sizes do not depend on position.
			BasePoint += vector;
		}
		/// <summary>
		/// 回転コピーします
		/// </summary>
		/// <param name="mat">変換行列</param>
		public override void Rotate(Matrix mat)
		{
			// BasePoint is rotated about the matrix origin together with both directions, and
			// YVector follows through the cross product.
			BasePoint *= mat;
			Normal *= mat;
			Vector *= mat;
		}
		/// <summary>
		/// 拡縮コピーします
		/// </summary>
		/// <param name="scale">倍率</param>
		public override void Scale(double scale)
		{
			// Scales about the origin: BasePoint and every length are multiplied and the
			// directions stay as they are. Example: scale 2 turns HeightA 200 into 400 and moves
			// BasePoint (10, 0, 0) to (20, 0, 0).
			BasePoint *= scale;
			HeightA = HeightA * scale;
			HeightB = HeightB * scale;
			Thickness = Thickness * scale;
			ThicknessB = ThicknessB * scale;
			Depth = Depth * scale;
		}
		/// <summary>
		/// 反転します
		/// </summary>
		/// <param name="x">X軸反転フラグ</param>
		/// <param name="y">Y軸反転フラグ</param>
		/// <param name="z">Z軸反転フラグ</param>
		public override void Reverse(bool x, bool y, bool z)
		{
			// Nothing changes when no axis is given. Normal gets an extra Reverse() before the
			// axis mirror, while BasePoint and Vector get only the mirror. YVector comes from
			// Cross(Normal, Vector), and the solid spans Depth/2 on both sides of BasePoint along
			// Normal. The sign of Normal thus sets which side of BasePoint the profile lies on,
			// not the extent along the sweep.
			if (x || y || z)
			{
				BasePoint.Reverse(x, y, z);
				Vector.Reverse(x, y, z);
				Normal.Reverse();
				Normal.Reverse(x, y, z);
			}
		}
		/// <summary>
		/// バウンディングボックスを返します
		/// </summary>
		/// <returns>バウンディングボックス</returns>
		public override Box GetBoundingBox()
		{
			// Sized HeightB by HeightA by Depth and oriented by Normal and Vector, with
			// CenterOfLower as Center; Explode2D uses it to drop primitives outside its range.
			Box box = new Box();
			box.Width = HeightB;
			box.Height = HeightA;
			box.Depth = Depth;
			Math.Point cp = CenterOfLower;
			box.Center = cp;
			box.Normal = Normal;
			box.Vector = Vector;
			return box;
		}
		/// <summary>
		/// パラメータを設定します
		/// </summary>
		/// <param name="targetName">ターゲット名</param>
		/// <param name="parameter">パラメータ郡</param>
		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			// Publishes every stored field under targetName plus the field name; SetParameter
			// reads the same keys back.
			short penColor = PenColor;
			short penWidth = PenWidth;
			short penPattern = PenPattern;

			short hatchStyle = HatchStyle;
			float hatchPitch = HatchPitch;
			short hatchWidth = HatchWidth;
			uint cgColor = CGColor;

			parameter.SetValue<short>(targetName + "PenColor", penColor);
			parameter.SetValue<short>(targetName + "PenWidth", penWidth);
			parameter.SetValue<short>(targetName + "PenPattern", penPattern);
			parameter.SetValue<short>(targetName + "HatchStyle", hatchStyle);
			parameter.SetValue<float>(targetName + "HatchPitch", hatchPitch);
			parameter.SetValue<short>(targetName + "HatchWidth", hatchWidth);
			parameter.SetValue<uint>(targetName + "CGColor", cgColor);
			parameter.SetValue<Math.Point>(targetName + "BasePoint", BasePoint);
			parameter.SetValue<Math.Point>(targetName + "Normal", Normal);
			parameter.SetValue<Math.Point>(targetName + "Vector", Vector);

			double heightA = HeightA, heightB = HeightB, thickness = Thickness, thicknessB = ThicknessB, depth = Depth;

			parameter.SetValue<double>(targetName + "HeightA", heightA);
			parameter.SetValue<double>(targetName + "HeightB", heightB);
			parameter.SetValue<double>(targetName + "Thickness", thickness);
			parameter.SetValue<double>(targetName + "ThicknessB", thicknessB);
			parameter.SetValue<double>(targetName + "Depth", depth);
			bool haveBrokenLine = HaveBrokenLine;

			parameter.SetValue<bool>(targetName + "HaveBrokenLine", haveBrokenLine);
		}
		/// <summary>
		/// パラメータを読み込みます
		/// </summary>
		/// <param name="targetName">ターゲット名</param>
		/// <param name="parameter">パラメータ郡</param>
		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			// Reads the keys GetParameter writes; unlike Read, CGColor is not derived from
			// PenColor here.
			parameter.GetValue(targetName + "PenColor", ref PenColor);
			parameter.GetValue(targetName + "PenWidth", ref PenWidth);
			parameter.GetValue(targetName + "PenPattern", ref PenPattern);
			parameter.GetValue(targetName + "HatchStyle", ref HatchStyle);
			parameter.GetValue(targetName + "HatchPitch", ref HatchPitch);
			parameter.GetValue(targetName + "HatchWidth", ref HatchWidth);
			parameter.GetValue(targetName + "CGColor", ref CGColor);
			parameter.GetValue(targetName + "BasePoint", ref BasePoint);
			parameter.GetValue(targetName + "Normal", ref Normal);
			parameter.GetValue(targetName + "Vector", ref Vector);
			parameter.GetValue(targetName + "HeightA", ref HeightA);
			parameter.GetValue(targetName + "HeightB", ref HeightB);
			parameter.GetValue(targetName + "Thickness", ref Thickness);
			parameter.GetValue(targetName + "ThicknessB", ref ThicknessB);
			parameter.GetValue(targetName + "Depth", ref Depth);
			parameter.GetValue(targetName + "HaveBrokenLine", ref HaveBrokenLine);
		}
		/// <summary>
		/// pパラメータを返します（ParametricPoint の集合として返します）
		/// </summary>
		/// <param name="targetName">ターゲット名</param>
		/// <param name="parameter">パラメータ配列</param>
		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
			// BasePoint is the only parametric point this primitive offers.
			parameter.SetValue<Math.Point>(targetName + "BasePoint", BasePoint);
		}
		/// <summary>
		/// パラメトリック軸のパラメータを返します
		/// </summary>
		/// <param name="vectorBaseAxis">基準軸配列</param>
		/// <param name="axis">パラメトリック軸</param>
		/// <param name="targetName">ターゲット名</param>
		/// <param name="parameter">パラメータ配列</param>
		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
			// Matches the requested axis against this member's frame (X = Vector, Y = YVector, Z =
			// Normal) and reports the size along the nearest one: HeightB, HeightA or Depth; any
			// other result writes nothing.
			Math.Point[] workAxis = new Math.Point[3];
			workAxis[0] = Vector;
			workAxis[1] = YVector;
			workAxis[2] = Normal;
			ParameterAxis nearAxis = GetNearAxis(axis, vectorBaseAxis, workAxis);
			switch (nearAxis)
			{
				case ParameterAxis.X:
					{
						var heightB = HeightB;
						parameter.SetValue<double>(targetName + "HeightB", heightB);
					}
					break;
				case ParameterAxis.Y:
					{
						var heightA = HeightA;
						parameter.SetValue<double>(targetName + "HeightA", heightA);
					}
					break;
				case ParameterAxis.Z:
					{
						var depth = Depth;
						parameter.SetValue<double>(targetName + "Depth", depth);
					}
					break;
			}
		}
		/// <summary>
		/// ペン色を返します
		/// </summary>
		/// <returns>ペン色</returns>
		public override short GetPenColor()
		{
			// Returns the stored index; CGColor is only derived from it when Read finds no CGColor
			// key.
			return PenColor;
		}
		/// <summary>
		/// ペン幅を返します
		/// </summary>
		/// <returns>ペン幅</returns>
		public override short GetPenWidth()
		{
			return PenWidth;
		}
		/// <summary>
		/// ペンパターンを返します
		/// </summary>
		/// <returns>ペンパターン</returns>
		public override short GetPenPattern()
		{
			return PenPattern;
		}
		/// <summary>
		/// ハッチスタイルを返します
		/// </summary>
		/// <returns>ハッチスタイル</returns>
		public override short GetHatchStyle()
		{
			return HatchStyle;
		}
		/// <summary>
		/// ハッチピッチを返します
		/// </summary>
		/// <returns>ハッチピッチ</returns>
		public override float GetHatchPitch()
		{
			return HatchPitch;
		}
		/// <summary>
		/// ハッチ線の太さ返します
		/// </summary>
		/// <returns>ハッチ線の太さ</returns>
		public override short GetHatchWidth()
		{
			return HatchWidth;
		}
		/// <summary>
		/// C.G.色を返します
		/// </summary>
		/// <returns>C.G.色</returns>
		public override uint GetCGColor()
		{
			// The shading item takes this value directly as its colour.
			return CGColor;
		}

		/// <summary>
		/// ペン色を設定します
		/// </summary>
		/// <param name="penColor">ペン色</param>
		public override void SetPenColor(short penColor)
		{
			// Setting PenColor leaves CGColor unchanged.
			PenColor = penColor;
		}

		/// <summary>
		/// ペン幅を設定します
		/// </summary>
		/// <param name="penWidth">ペン幅</param>
		public override void SetPenWidth(short penWidth)
		{
			PenWidth = penWidth;
		}

		/// <summary>
		/// ペンパターンを設定します
		/// </summary>
		/// <param name="penPattern">ペンパターン</param>
		public override void SetPenPattern(short penPattern)
		{
			PenPattern = penPattern;
		}

		/// <summary>
		/// ハッチスタイルを設定します
		/// </summary>
		/// <param name="hatchStyle">ハッチスタイル</param>
		public override void SetHatchStyle(short hatchStyle)
		{
			HatchStyle = hatchStyle;
		}

		/// <summary>
		/// ハッチピッチを設定します
		/// </summary>
		/// <param name="hatchPitch">ハッチピッチ</param>
		public override void SetHatchPitch(float hatchPitch)
		{
			HatchPitch = hatchPitch;
		}

		/// <summary>
		/// ハッチ線の太さを設定として返します
		/// </summary>
		/// <param name="hatchWidth">ハッチ線の太さ</param>
		public override void SetHatchWidth(short hatchWidth)
		{
			HatchWidth = hatchWidth;
		}

		/// <summary>
		/// C.G.色を設定します
		/// </summary>
		/// <param name="cgColor">C.G.色</param>
		public override void SetCGColor(uint cgColor)
		{
			// Within this class only the shading path uses CGColor, so changing it affects shading
			// but not lines, hatching or paint.
			CGColor = cgColor;
		}
	}
}
