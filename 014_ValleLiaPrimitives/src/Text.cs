/*
 * Defines a text primitive that sits at a base point and may be reached from it by a leader made
 * of offset segments. Its glyph layout is a DrawingData built lazily from the Setting and dropped
 * whenever a setting, the standard scale or the axes change. The text's rectangle comes from
 * GetEdge(double) in local units. GetEdge(surface, scale) maps it into model space through Point,
 * Offset, Vector and YVector, turning billboard axes back with the reverse view matrix and
 * dividing screen-unit offsets by the surface scale. Drawing, shading, explosion, snap points,
 * bounds and every decoration start from these corners, and the offset-editing methods refresh
 * Offset from Offsets after changing them.
 */
namespace ValleLia.Primitives
{
	using ValleLia.Drawing;
	using ValleLia.Drawing.Text;
	using ValleLia.Math;
	using ValleLia.Shading;
	using ValleLia.Tools;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using Point = ValleLia.Math.Point;
	using Calc = ValleLia.Math.Calc;

	[Serializable]
	public partial class Text : Primitive
	{
		/// <summary>
		/// Selects the outline drawn round the text. Only Underline, Box, Cloud, Circle,
		/// SizedCircle, Capsule, Triangle and Diamond reach a drawing method in
		/// AddDrawItemsToDrawEntity, and the enclosing ones among them also move the leader's end
		/// onto their outline.
		/// </summary>
		public enum DecorationType
		{
			/// <summary>
			/// None is the only value for which UpdateBasedOnFirstLine lets
			/// setting.BasedOnFirstLine follow DecorationNoneIsBasedOnFirstLine; any other
			/// decoration forces that flag off.
			/// </summary>
			None = 0,
			Underline,
			Box,
			Cloud,
			Circle,
			Capsule,
			Triangle,
			Diamond,
			/// <summary>
			/// Unlike Circle, which passes through the text's four corners, SizedCircle takes its
			/// diameter from DecorationSize and draws nothing when that is below 0.001.
			/// </summary>
			SizedCircle,
			// decoration names that 010's text entity and the chart commands use; no decoration of
			// this part is drawn under them
			Outer = 9,
			Enclose,
			SideLine,
			Square,
			OuterUnderline,
			Enclosure,
			SquareCut,
			OverLine,		// compared with by 027's chart format dialog, set by 026's spiral duct chart
			// the leader (callout) styles of 007's route information text
			Straight, Pass, Right, Left, PassLeft, As, Arc, PassArc, ArcAs, Start, End, StartEnd, WhiteBackground, AcuteAngle,
			Color,		// a text marked by colour (026's viewport print setting)
			CircleLargeFill, DiamondFill, CircleSmallFill,	// filled marks round the debug numbers of 026's export commands
			Background = WhiteBackground,	// the filled background of 026's planimetry text format
		}

		/// <summary>
		/// Only Billboard and Plane are tested in this class, and not in the same places. GetEdge,
		/// the alignment points and the bounding box test for Billboard, while Rotate, Reverse,
		/// drawing and shading test for Plane. A value that is neither, such as Linear, keeps its
		/// axes unmapped by the reverse view matrix, is not turned by Rotate and is shaded on the
		/// billboard path.
		/// </summary>
		public enum DrawingType
		{
			Billboard = 0,	// 図面を基にした平面
			Plane,			// 設定した面に沿った平面
			Linear,			// section view mark text along its line (no paragraph angle)
			Vertical,		// section view mark text set upright (rotate trackers shown)
			// other names the callers use
			Viewport = Plane,	// axes set from the viewport in model space
			Flat = Billboard,	// plan text: offsets kept in the surface frame
			Paper = Billboard,
			BillboardPaper = Billboard,
			Unerase = Billboard,	// 001's beam frame labels, laid on the drawing like plan text
			Billboarding = Billboard,
			Normal = Billboard,		// the commands' text styles read Normal as billboard
			Text = Billboard,
			OnPlane = Plane,
			Revers = Plane,			// the other of Normal
			Elevation = Plane,	// text on an elevation viewport's plane
			BillboardSurface = Plane,
			/// <summary>
			/// From here on the names carry their own values, none equal to Billboard (0) or Plane
			/// (1), so they fall under the mixed handling described for the enum.
			/// </summary>
			Above = 4,
			BILLBOARD = Billboard,
			CenterCenter = 5,
			Character = 6,
			CircumscribedRectangle = 7,
			DifferenceSymbol = 8,
			Dynamic = 9,
			Filled = 10,
			First = 11,
			ForceGDI = 12,
			Front = 13,
			Horizontal = 14,
			InDrawing = 15,
			Internal = 16,
			Model = 17,
			MultiText = 18,
			NORMAL = Normal,
			NonGDI = 19,
			PaperDefine = 20,
			Parallel = 21,
			Regular = 22,
			RelativeCoordinatesTypes = 23,
			Replace = 24,
			RoomRegion = 25,
			ShapeFont = 26,
			Simple = 27,
			SimpleOuterLine = 28,
			SingleLine = 29,
			Solid = 30,
			SolidLetter = 31,
			Static = 32,
			Stroke = 33,
			User = 34,
			Valvavan = 35,
			ViewPoint = 36,
			ViewScale = 37,
			XY = 38,
			type6 = 39,
			// the kinds of 005's route information and machine number texts
			Entity = 40,
			Genko = 41,
			String = 42,
			Upper = 43,
		}

		/// <summary>
		/// Holds a base point and four offset points, each starting as a fresh Point; the field of
		/// Text that refers to it is not serialized and starts null.
		/// </summary>
		public class ShadingRouteBillboardInfo
		{
			public ValleLia.Math.Point BasePoint = new ValleLia.Math.Point();
			public ValleLia.Math.Point Offset1 = new ValleLia.Math.Point();
			public ValleLia.Math.Point Offset2 = new ValleLia.Math.Point();
			public ValleLia.Math.Point Offset3 = new ValleLia.Math.Point();
			public ValleLia.Math.Point Offset4 = new ValleLia.Math.Point();
		}

		//==========
		// メンバー

		[NonSerialized]
		private DrawingData drawingData;

		/// <summary>
		/// The font and layout settings from which DrawingData is built; the Setting and
		/// StandardScale setters and most editing methods set drawingData to null so that the next
		/// read of DrawingData rebuilds the layout from here.
		/// </summary>
		private Setting setting;
		/// <summary>
		/// Every place that scales by it falls back to 1.0 / TransformScale while it is zero, so on
		/// a surface at TransformScale 0.01 the factor is 100 unless a nonzero value fixes it.
		/// </summary>
		private double standardScale = 0.0;		// =0:図面のスケール値,=Ｎ：指定したスケール値

		/// <summary>
		/// PenColor is an index into Application.Colors, as Read shows when it derives CGColor from
		/// it; PenWidth and PenPattern go unchanged onto every line, arc and GDI item built here.
		/// </summary>
		public short PenColor;
		public short PenWidth;
		public short PenPattern;
		/// <summary>
		/// Packed ARGB colour given to the shading items; when no CGColor key is stored, Read takes
		/// it from the pen colour, or uses 0 when that index is not enabled.
		/// </summary>
		public uint CGColor;

		public DrawingType TypeOfText;			// 図形表示のタイプ
		public ValleLia.Math.Point Point = new ValleLia.Math.Point();		// 文字図形の基準位置
		public ValleLia.Math.Point Offset = new ValleLia.Math.Point();		// 基準位置のオフセット
		/// <summary>
		/// Segments of a bent leader, walked in order from Point by GetLinePoints. While not null,
		/// Offset is kept as their total by the offset methods; a single segment is held in Offset
		/// alone with Offsets null (see SetOffsets).
		/// </summary>
		public PointArray Offsets;
		public ValleLia.Math.Point Normal = new ValleLia.Math.Point();		// 平面に置くときの法線ベクトル （平面Focus）
		public ValleLia.Math.Point Vector = new ValleLia.Math.Point();		// 平面に置くときのX軸の取る方向（平面Focus）
		public DecorationType Decoration;
		/// <summary>
		/// When false, GetLinePoints returns an empty array, so no leader or mark is drawn, and
		/// SetAlignmentLeftBottomPoint moves Point instead of the offsets.
		/// </summary>
		public bool HaveLine;
		public bool EnableUnderlineAdjust;		// アンダーラインの調整の有効
		public ValleLia.Drawing.EdgeMark.Type MarkType;			// 方向マークのタイプ
		public ValleLia.Drawing.EdgeMark.Size MarkSize;			// 方向マークのサイズ
		public bool OffsetIsScaling;			// オフセットをスケールするか
		public bool Background;					// 背景を消去
		/// <summary>
		/// Diameter of the SizedCircle decoration before scaling; Scale(double) and
		/// ScaleExcludingOffsetIsScaling multiply it by the same factor as the text.
		/// </summary>
		public double DecorationSize;			// 装飾のサイズ
		/// <summary>
		/// Read by UpdateBasedOnFirstLine only while Decoration is None; stored as bit 8 of Bits1.
		/// </summary>
		public bool DecorationNoneIsBasedOnFirstLine;

		[NonSerialized]
		public ShadingRouteBillboardInfo ShadingRouteBillboard = null;

		/// <summary>
		/// These five values are copied onto the TextItem in AddDrawItemsToDrawEntity and used
		/// nowhere else here; they are not among the keys that Read and Write handle.
		/// </summary>
		public bool AvoidUnderline;
		public float AvoidUnderliningWidth;
		public bool AvoidOverline;
		public float AvoidOverliningWidth;
		public bool AvoidFrontAndRearline;

		public ValleLia.Math.Point BasePoint
		{
			get
			{
				return Point;
			}
		}

		/// <summary>
		/// Assigning through this setter drops the cached drawing data, so the layout is rebuilt
		/// from the new setting on next use.
		/// </summary>
		public Setting Setting
		{
			get
			{
				return setting;
			}
			set
			{
				setting = value;
				drawingData = null;
			}
		}

		/// <summary>
		/// Built on first read from setting.CreateDrawingData and reused until something sets
		/// drawingData back to null; setting must not be null at that moment.
		/// </summary>
		public DrawingData DrawingData
		{
			get
			{
				if (drawingData == null) {
					drawingData = setting.CreateDrawingData();
				}
				GC.KeepAlive(this);
				return drawingData;
			}
		}

		/// <summary>
		/// Setting it drops the cached drawing data, as assigning Setting does.
		/// </summary>
		public double StandardScale
		{
			get
			{
				return standardScale;
			}
			set
			{
				standardScale = value;
				drawingData = null;
			}
		}

		/// <summary>
		/// The text's upward axis, Normal × Vector: with Normal (0,0,1) and Vector (1,0,0) it is
		/// (0,1,0). It is derived on every read, so it always follows the two stored axes.
		/// </summary>
		public ValleLia.Math.Point YVector
		{
			get
			{
				ValleLia.Math.Point point = ValleLia.Math.Point.Cross(Normal, Vector);
				GC.KeepAlive(this);
				return point;
			}
		}

		/// <summary>
		/// Text always reports itself as 2D.
		/// </summary>
		public override bool Is2D
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Maps the local corners of GetEdge(1.0) into model space, each as Point + offset +
		/// Vector·x·k + YVector·y·k. With setting.Scaling, k is 1/shadingScale when that is
		/// nonzero, else standardScale when nonzero, else 1/TransformScale when a surface is given,
		/// else 1; without Scaling k is 1. Example: local corner (6, 2), standardScale 0 and
		/// TransformScale 0.01 give 600 along Vector and 200 along YVector from the anchor.
		/// </summary>
		public ValleLia.Math.Point[] GetEdge(IDrawingSurface drawingSurface, double shadingScale)
		{
			ValleLia.Math.Point[] points;
			int i;
			double costCharacterWidthHalf;
			ValleLia.Math.Point topBottomMarginVector;
			ValleLia.Math.Point leftRightMarginVector;
			double scale;
			points = GetEdge(1.0);

			ValleLia.Math.Point vector = Vector;
			ValleLia.Math.Point yVector = YVector;
			ValleLia.Math.Point offset = Offset;

			// Billboard axes and offsets are held in surface axes, so the reverse view matrix
			// brings them back into model space. Screen-unit offsets (OffsetIsScaling) are also
			// divided by the surface scale, so (5, 0) at TransformScale 0.01 becomes (500, 0).
			// With a null surface the stored values are used raw.
			if (drawingSurface != null)
			{
				if (TypeOfText == DrawingType.Billboard)
				{
					vector *= drawingSurface.TransformReverseMatrix;
					yVector *= drawingSurface.TransformReverseMatrix;
					offset *= drawingSurface.TransformReverseMatrix;
				}
				if (OffsetIsScaling)
				{
					offset /= drawingSurface.TransformScale;
				}
			}

			for (i = 0; i < 4; ++i)
			{
				// k is worked out inside the loop but depends only on the arguments and fields, so
				// all four corners get the same factor.
				if (setting.Scaling)
				{
					costCharacterWidthHalf = 1.0;
					if (shadingScale == 0.0)
					{
						scale = standardScale;
						if (scale != 0.0)
						{
							costCharacterWidthHalf = scale;
						}
						else if (drawingSurface != null)
						{
							costCharacterWidthHalf = 1.0 / drawingSurface.TransformScale;
						}
					}
					else
					{
						costCharacterWidthHalf = 1.0 / shadingScale;
					}

					topBottomMarginVector = yVector * points[i].Y * costCharacterWidthHalf;
					leftRightMarginVector = vector * points[i].X * costCharacterWidthHalf;

					points[i] = this.Point + offset + leftRightMarginVector + topBottomMarginVector;
				}
				else
				{
					// Without Scaling the local size is already a model length and is used as it
					// is.
					topBottomMarginVector = yVector * points[i].Y;
					leftRightMarginVector = vector * points[i].X;
					points[i] = this.Point + offset + leftRightMarginVector + topBottomMarginVector;
				}
			}

			GC.KeepAlive(this);
			return points;
		}

		/// <summary>
		/// Same as passing a shading scale of 0, so the factor comes from standardScale or from the
		/// surface.
		/// </summary>
		public ValleLia.Math.Point[] GetEdge(IDrawingSurface drawingSurface)
		{
			return GetEdge(drawingSurface, 0.0);
		}

		/// <summary>
		/// Returns the corners of DrawingData.Range in the text's own axes, turning range units
		/// into lengths with CharacterWidth/1000 across and CharacterHeight/1000 up. The range's Y
		/// is negated, so corners 0 and 1 lie at −Y−Height and corners 2 and 3 at −Y. Example:
		/// range (0, −1000, 3000, 1000) with both factors 0.002 gives (0,0), (6,0), (6,2), (0,2): 0
		/// bottom-left, 1 bottom-right, 2 top-right, 3 top-left when YVector points up.
		/// </summary>
		public ValleLia.Math.Point[] GetEdge(double viewScale)
		{
			ValleLia.Math.Point[] points;
			double costCharacterWidthHalf, costCharacterHeightHalf, x, y;
			RectangleF range = DrawingData.Range;
			costCharacterWidthHalf = (double)DrawingData.CharacterWidth / 1000.0;
			costCharacterHeightHalf = (double)DrawingData.CharacterHeight / 1000.0;
			// viewScale enters only when the drawing data is not scaling; every call in this class
			// passes 1.0.
			if (DrawingData.Scaling == false)
			{
				costCharacterWidthHalf *= viewScale;
				costCharacterHeightHalf *= viewScale;
			}

			points = new ValleLia.Math.Point[4];
			x = range.X * costCharacterWidthHalf;
			points[0].X = x;
			y = -range.Y;
			x = (y - range.Height) * costCharacterHeightHalf;
			points[0].Y = x;
			x = range.X;
			y = (range.Width + x) * costCharacterWidthHalf;
			points[1].X = y;
			x = -range.Y;
			y = (x - range.Height) * costCharacterHeightHalf;
			points[1].Y = y;
			x = range.X;
			y = (range.Width + x) * costCharacterWidthHalf;
			points[2].X = y;
			x = -range.Y * costCharacterHeightHalf;
			points[2].Y = x;
			x = range.X * costCharacterWidthHalf;
			points[3].X = x;
			y = -range.Y * costCharacterHeightHalf;
			points[3].Y = y;

			GC.KeepAlive(this);
			return points;
		}

		// 回転も含め、シェーディングの座標系で文字の４点取得。
		// カーソルサイズから、文字図形の左右にマージンをつけて、
		// それを含めたビルボードを作る。
		public ValleLia.Math.Point[] GetTextEdge(IDrawingSurface drawingSurface)
		{
			ValleLia.Math.Point[] points;
			int i;
			double scale;
			double topBottomMargin, leftRightMargin;
			ValleLia.Math.Point LeftRightMarginVector, TopBottomMarginVector;
			ValleLia.Math.Point temp;
			ValleLia.Math.Point vector, yVector, offset;

			// Builds the same model-space corners as GetEdge(surface, 0), then shifts them by the
			// margins at the end.
			points = GetEdge(1.0);
			vector = Vector;
			yVector = YVector;
			offset = Offset;
			leftRightMargin = setting.LeftRightMargin;
			topBottomMargin = setting.TopBottomMargin;
			if (drawingSurface != null)
			{
				if (TypeOfText == DrawingType.Billboard)
				{
					vector *= drawingSurface.TransformReverseMatrix;
					yVector *= drawingSurface.TransformReverseMatrix;
					offset *= drawingSurface.TransformReverseMatrix;
				}
				if (OffsetIsScaling)
				{
					offset /= drawingSurface.TransformScale;
				}
				// Margins are scaled only when a surface is given; with a null surface the raw
				// setting values are used even when Scaling is on.
				if (setting.Scaling)
				{
					scale = standardScale;
					if (scale == 0.0)
					{
						scale = 1.0 / drawingSurface.TransformScale;
					}
					leftRightMargin = scale * leftRightMargin;
					topBottomMargin = scale * topBottomMargin;
				}
			}

			for (i = 0; i < 4; ++i)
			{
				if (setting.Scaling)
				{
					double linearValue = 1.0;
					scale = standardScale;
					if (scale != 0.0)
					{
						linearValue = scale;
					}
					else if (drawingSurface != null)
					{
						linearValue = 1.0 / drawingSurface.TransformScale;
					}

					TopBottomMarginVector = (yVector * points[i].Y) * linearValue;
					LeftRightMarginVector = (vector * points[i].X) * linearValue;
					points[i] = this.Point + offset + LeftRightMarginVector + TopBottomMarginVector;
				}
				else
				{
					TopBottomMarginVector = yVector * points[i].Y;
					LeftRightMarginVector = vector * points[i].X;
					points[i] = this.Point + offset + LeftRightMarginVector + TopBottomMarginVector;
				}
			}

			// Each corner moves one margin step along each axis with these signs: corner 0 by +x
			// +y, 1 by −x +y, 2 by −x −y, 3 by +x −y. Example: corner 0 at (0,0) with unit axes
			// and margins 1 and 0.5 ends at (1, 0.5). The steps use Vector and YVector as they
			// are, after any billboard mapping, so their lengths scale the margins too.
			vector *= leftRightMargin;
			yVector *= topBottomMargin;
			temp = points[0] + vector + yVector;
			points[0] = temp;
			temp = points[1] - vector + yVector;
			points[1] = temp;
			temp = points[2] - vector - yVector;
			points[2] = temp;
			temp = points[3] + vector - yVector;
			points[3] = temp;

			GC.KeepAlive(this);
			return points;
		}
		/// <summary>
		/// Returns the string with "\n" inserted wherever a line of the current layout runs past
		/// width. The width is first turned into layout units. Example: width 10 and CharacterWidth
		/// 2000 give 5; characters at X 0, 2, 4, 6, each 2 wide, start a check at 0 + 5, the third
		/// ends at 6 &gt; 5 and becomes a break, and the check moves to 4 + 5 = 9, which the fourth
		/// (ending at 8) stays inside.
		/// </summary>
		public string GetLineBreakString(double width)
		{
			DrawingData drawingData;
			int index;
			int endIndex;
			int i;
			List<int> insertIndices = new List<int>();
			string resultString;

			drawingData = this.DrawingData;
			// Vertical text is measured down its Y positions and character heights, with the width
			// turned into layout units by CharacterHeight/1000.
			if (setting.Vertical)
			{
				width /= ((double)drawingData.CharacterHeight / 1000.0);
				foreach (LineWidth lw in drawingData.LineWidths)
				{
					// Only lines longer than the limit are examined, and a line's first character
					// is never a break point because the walk starts at StartIndex + 1.
					if (lw.Width > width)
					{
						int count = lw.Count;
						if (count > 0)
						{
							int lwIndex = lw.StartIndex;
							double checkPointY = drawingData.Points[lwIndex].Y + width;
							int wcount = count;
							if (1 < wcount)
							{
								index = lwIndex + 1;
								endIndex = wcount - 1;
								do
								{
									double characterHeight = drawingData.Ranges[index].Height;
									// A break goes before the character whose far edge passes the
									// limit, and the limit restarts from that character's own
									// position.
									if (drawingData.Points[index].Y + characterHeight > checkPointY)
									{
										insertIndices.Add(index);
										checkPointY = drawingData.Points[index].Y + width;
									}
									index++;
									endIndex--;
								} while (endIndex > 0);
							}
						}
					}
				}
			}
			else
			{
				width /= ((double)drawingData.CharacterWidth / 1000.0);
				foreach (LineWidth lw in drawingData.LineWidths)
				{
					if (lw.Width > width)
					{
						int count = lw.Count;
						if (count > 0)
						{
							int lwIndex = lw.StartIndex;
							double checkPointX = drawingData.Points[lwIndex].X + width;
							int wcount = count;
							if (1 < wcount)
							{
								index = lwIndex + 1;
								endIndex = wcount - 1;
								do
								{
									double characterWidth = drawingData.Ranges[index].Width;
									if (drawingData.Points[index].X + characterWidth > checkPointX)
									{
										insertIndices.Add(index);
										checkPointX = drawingData.Points[index].X + width;
									}
									index++;
									endIndex--;
								} while (endIndex > 0);
							}
						}
					}
				}
			}
			resultString = drawingData.String;
			// Inserting from the last index backwards keeps the earlier indices valid, since each
			// insertion shifts only the characters after it. The indices are positions in
			// drawingData.Points, used here as positions in drawingData.String.
			for (i = insertIndices.Count - 1; i >= 0; i--)
			{
				string insertString = "\n";
				resultString = resultString.Insert(insertIndices[i], insertString);
			}
			GC.KeepAlive(this);
			return resultString;
		}

		/// <summary>
		/// Stretches the text across its reading direction by scale, along with the left/right
		/// margin; the layout cache is dropped.
		/// </summary>
		public void ScaleX(double scale)
		{
			double sizeBase;
			double size;
			double magScale;
			// A near-zero factor returns at once and leaves the text unchanged.
			if (Calc.IsNearZero(scale))
			{
				GC.KeepAlive(this);
				return;
			}

			setting.LeftRightMargin *= scale;
			// Across horizontal text the factor goes to Magnification and Space.
			if (setting.Vertical == false)
			{
				setting.Magnification *= scale;
				setting.Space *= scale;

				drawingData = null;
			}
			else
			{
				// Across vertical text the factor goes to Size and LineSpace, and Magnification is
				// divided by it so that Magnification × Size stays unchanged. Example: Size 3,
				// Magnification 1 and factor 2 give Size 6 and Magnification 0.5, product 3.
				sizeBase = setting.Size;
				magScale = setting.Magnification * sizeBase;
				size = sizeBase * scale;
				setting.Size = size;
				setting.Magnification = magScale / size;
				setting.LineSpace *= scale;

				drawingData = null;
			}
		}
		/// <summary>
		/// Counterpart of ScaleX along the other axis: for horizontal text it changes Size (keeping
		/// Magnification × Size) and LineSpace, for vertical text Magnification and Space; the
		/// top/bottom margin scales in both cases.
		/// </summary>
		public void ScaleY(double scale)
		{
			double size;
			double magScale;
			if (Calc.IsNearZero(scale))
			{
				GC.KeepAlive(this);
				return;
			}

			setting.TopBottomMargin *= scale;
			if (setting.Vertical == false)
			{
				double sizeBase = setting.Size;
				magScale = setting.Magnification * sizeBase;
				size = sizeBase * scale;
				setting.Size = size;
				setting.Magnification = magScale / size;
				setting.LineSpace *= scale;

				drawingData = null;
			}
			else
			{
				setting.Magnification *= scale;
				setting.Space *= scale;

				drawingData = null;
			}
		}

		/// <summary>
		/// Model-space anchor of the text: Point plus Offset, with Offset converted by the same
		/// billboard and screen-unit rules as GetEdge; with no surface the stored offset is used
		/// raw.
		/// </summary>
		public ValleLia.Math.Point GetAlignmentPoint(IDrawingSurface drawingSurface)
		{
			ValleLia.Math.Point offset;
			offset = Offset;

			if (drawingSurface != null)
			{
				if (TypeOfText == DrawingType.Billboard)
				{
					offset *= drawingSurface.TransformReverseMatrix;
				}

				if (OffsetIsScaling)
				{
					offset /= drawingSurface.TransformScale;
				}
			}
			ValleLia.Math.Point point = this.Point + offset;
			GC.KeepAlive(this);
			return point;
		}
		/// <summary>
		/// Recomputes corner 0 of GetEdge(1.0) and maps it like GetEdge. Unlike GetEdge, the scale
		/// factor is applied only when a surface is given, so with Scaling on and a null surface
		/// the local corner is added unscaled even when standardScale is set.
		/// </summary>
		public ValleLia.Math.Point GetAlignmentLeftBottomPoint(IDrawingSurface drawingSurface)
		{
			DrawingData drawingData;
			double scale;
			double characterWidthHalf;
			double characterHeightHalf;
			double rightBottomY;
			ValleLia.Math.Point temp;
			double LineSpace;
			RectangleF range;
			ValleLia.Math.Point point;
			ValleLia.Math.Point vector, yVector, offset;

			drawingData = DrawingData;
			range = drawingData.Range;
			characterWidthHalf = (double)drawingData.CharacterWidth / 1000.0;
			characterHeightHalf = (double)drawingData.CharacterHeight / 1000.0;
			rightBottomY = -range.Y;
			// LineSpace here holds the y of the bottom edge, (−Y − Height) × CharacterHeight/1000.
			LineSpace = (rightBottomY - range.Height) * characterHeightHalf;
			point = new ValleLia.Math.Point(range.X * characterWidthHalf, LineSpace, 0.0);
			vector = Vector;
			yVector = YVector;
			offset = Offset;

			if (drawingSurface != null)
			{
				if (TypeOfText == DrawingType.Billboard)
				{
					vector *= drawingSurface.TransformReverseMatrix;
					yVector *= drawingSurface.TransformReverseMatrix;
					offset *= drawingSurface.TransformReverseMatrix;
				}

				if (OffsetIsScaling)
				{
					offset /= drawingSurface.TransformScale;
				}
			}

			// The factor is standardScale when set, else 1/TransformScale, so at TransformScale
			// 0.01 a local corner (0, −1) lands 100 units down YVector from the anchor.
			if (setting.Scaling && drawingSurface != null)
			{
				double linearValue = 1.0;
				scale = standardScale;
				if (scale == 0.0)
				{
					linearValue = 1.0 / drawingSurface.TransformScale;
				}
				else
				{
					linearValue = scale;
				}

				temp = (yVector * point.Y) * linearValue;
				ValleLia.Math.Point temp2 = (vector * point.X) * linearValue;
				point = Point + offset + temp2 + temp;
			}
			else
			{
				temp = yVector * point.Y;
				ValleLia.Math.Point temp2 = vector * point.X;
				point = Point + offset + temp2 + temp;
			}

			GC.KeepAlive(this);
			return point;
		}

		// 左下座標を設定。
		public void SetAlignmentLeftBottomPoint(IDrawingSurface drawingSurface, ValleLia.Math.Point point)
		{
			// Moves the text so that GetAlignmentLeftBottomPoint(surface) returns point. The
			// model-space shift is the difference from the current corner; where it is stored
			// depends on HaveLine.
			ValleLia.Math.Point shift;
			int endIndex;
			PointArray offsets;
			ValleLia.Math.Point temp;
			ValleLia.Math.Point temp2;
			Matrix matrix;
			ValleLia.Math.Point currentAlignmentLeftBottomPoint = GetAlignmentLeftBottomPoint(drawingSurface);
			shift = point - currentAlignmentLeftBottomPoint;

			if (HaveLine)
			{
				// The shift must be stored in the offsets' own frame, so this undoes GetEdge's
				// conversion: TransformMatrix reverses the reverse matrix for billboard text, and
				// multiplying by TransformScale reverses the division for screen-unit offsets.
				// Example: 500 model units at TransformScale 0.01 become 5 screen units.
				if (drawingSurface != null)
				{
					if (TypeOfText == DrawingType.Billboard)
					{
						matrix = drawingSurface.TransformMatrix;
						shift *= matrix;
					}
					if (OffsetIsScaling)
					{
						shift *= drawingSurface.TransformScale;
					}
				}

				temp = new ValleLia.Math.Point();
				offsets = Offsets;
				// Only the last leader segment changes, so earlier bends stay where they are, and
				// Offset is then refreshed to the new total.
				if (offsets != null && offsets.Count > 0)
				{
					endIndex = Offsets.Count - 1;
					temp2 = Offsets[endIndex] + shift;
					Offsets[endIndex] = temp2;
					temp = Offsets.GetTotalPoint();
					Offset = temp;
				}
				else
				{
					Offset += shift;
				}
			}
			else
			{
				// Without a leader the base point itself moves, by the unconverted model-space
				// shift.
				Point += shift;
			}
			GC.KeepAlive(this);
		}

		// 参照しているオフセットは絶対に書き換えないように
		public PointArray GetOffsets()
		{
			// Returns a clone of Offsets, or a one-element array holding Offset, so the result
			// always has at least one segment; GetLinePoints relies on that to produce a leader
			// whenever HaveLine is set.
			PointArray offsetArray;
			PointArray offsets = Offsets;
			if (offsets != null && offsets.Count != 0)
			{
				offsetArray = Offsets.Clone();
			}
			else
			{
				offsetArray = new PointArray();
				offsetArray.Add(Offset);
			}
			GC.KeepAlive(this);
			return offsetArray;
		}
		/// <summary>
		/// Puts the offsets into their stored form: null or empty clears the array and sets Offset
		/// to Point.Empty, one segment is kept in Offset alone with Offsets null, and two or more
		/// are cloned with Offset set to their total. Example: (1,0), (0,2) stores both and gives
		/// Offset (1,2).
		/// </summary>
		public void SetOffsets(PointArray offsets)
		{
			PointArray cloneOffsets;
			ValleLia.Math.Point point;
			if (offsets != null && offsets.Count != 0)
			{
				if (offsets.Count == 1)
				{
					Offsets = null;
					ValleLia.Math.Point FirstOffset = offsets[0];
					Offset = FirstOffset;
				}
				else
				{
					cloneOffsets = offsets.Clone();
					Offsets = cloneOffsets;
					point = cloneOffsets.GetTotalPoint();
					Offset = point;
				}
			}
			else
			{
				Offsets = null;
				ValleLia.Math.Point EmptyOffset = ValleLia.Math.Point.Empty;
				Offset = EmptyOffset;
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Applies the matrix to each segment, or to Offset alone, and refreshes Offset from the
		/// segments so the two stay in step; Point is not touched.
		/// </summary>
		public void TransformOffsets(Matrix mat)
		{
			if (Offsets != null)
			{
				Offsets *= mat;
				ValleLia.Math.Point point = Offsets.GetTotalPoint();
				Offset = point;
			}
			else
			{
				Offset *= mat;
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Scalar form of the same; UnifyScale uses it to turn screen-unit offsets into model
		/// units.
		/// </summary>
		public void TransformOffsets(double scale)
		{
			if (Offsets != null)
			{
				Offsets *= scale;
				ValleLia.Math.Point point = Offsets.GetTotalPoint();
				Offset = point;
			}
			else
			{
				Offset *= scale;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Flattens the leader onto Z = 0 and refreshes Offset from the flattened segments.
		/// </summary>
		public void ZClearOffsets()
		{
			if (Offsets != null)
			{
				Offsets.ZClear();
				ValleLia.Math.Point point = Offsets.GetTotalPoint();
				Offset = point;
			}
			else
			{
				Offset.Z = 0;
			}
		}

		/// <summary>
		/// Sets the total offset. With two or more segments only the last one takes the difference:
		/// segments (1,0), (0,2) and a target (3,3) give a difference (2,1), a last segment (2,3)
		/// and Offset (3,3). One segment or none drops the array and stores the target directly.
		/// </summary>
		public void SetOffset(ValleLia.Math.Point offset)
		{
			PointArray offsets = Offsets;
			if (offsets != null)
			{
				if (offsets.Count <= 1)
				{
					Offsets = null;
					Offset = offset;
				}
				else
				{
					// Offset is first refreshed from the segments so the difference is measured
					// from their actual total.
					ValleLia.Math.Point point = Offsets.GetTotalPoint();
					Offset = point;
					int endIndex = Offsets.Count - 1;
					ValleLia.Math.Point temp = offset - Offset;
					ValleLia.Math.Point temp2 = Offsets[endIndex] + temp;
					Offsets[endIndex] = temp2;
					ValleLia.Math.Point temp3 = Offsets.GetTotalPoint();
					Offset = temp3;
				}
			}
			else
			{
				Offset = offset;
			}
		}
		/// <summary>
		/// Returns the last leader segment, the one that ends at the text; Offset stands in for it
		/// when there is no array or it is empty.
		/// </summary>
		public ValleLia.Math.Point GetLastOffset()
		{
			ValleLia.Math.Point point = new ValleLia.Math.Point();
			PointArray offsets = Offsets;
			if (offsets != null && offsets.Count > 0)
			{
				int endIndex = Offsets.Count - 1;
				point = Offsets[endIndex];
			}
			else
			{
				point = Offset;
			}
			return point;
		}

		/// <summary>
		/// Like Scale(double), except that offsets held in screen units (OffsetIsScaling) keep
		/// their length, since GetEdge sizes those by the surface scale instead.
		/// </summary>
		public void ScaleExcludingOffsetIsScaling(double scale)
		{
			setting.Scale(scale);
			drawingData = null;
			Point *= scale;
			if (OffsetIsScaling == false)
			{
				if (Offsets != null)
				{
					Offsets *= scale;
					ValleLia.Math.Point point = Offsets.GetTotalPoint();
					Offset = point;
				}
				else
				{
					Offset *= scale;
				}
			}
			DecorationSize *= scale;
		}

		/// <summary>
		/// Keeps setting.BasedOnFirstLine consistent with the decoration and drops the drawing data
		/// only when the flag actually changes, so repeated calls do not rebuild the layout.
		/// </summary>
		public void UpdateBasedOnFirstLine()
		{
			if (Decoration == DecorationType.None)
			{
				bool basedOnFirstLine = DecorationNoneIsBasedOnFirstLine;
				if (setting.BasedOnFirstLine != basedOnFirstLine)
				{
					setting.BasedOnFirstLine = basedOnFirstLine;
					drawingData = null;
				}
			}
			else
			{
				if (setting.BasedOnFirstLine == true)
				{
					setting.BasedOnFirstLine = false;
					drawingData = null;
				}
			}
		}

		// 文字図形を反転する場合を扱う
		public void ReversePosition([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
		{
			ValleLia.Math.Point yVector;
			ValleLia.Math.Point normal;
			ValleLia.Math.Point vector;
			ValleLia.Math.Point crossVector;
			// Vector and Normal are saved before mirroring, and TextLockRotate sets them back
			// through the identity matrix. After the call the position and offsets are mirrored,
			// the axes equal the saved ones, and the drawing data is dropped.
			Matrix rotateMatrix = Matrix.Identity;
			vector = Vector;
			normal = Normal;

			if (TypeOfText == DrawingType.Billboard)
			{
				Reverse(x, y, z);
				yVector = YVector;
				Vector.Reverse(x, y, z);
				yVector.Reverse(x, y, z);
				crossVector = ValleLia.Math.Point.Cross(Vector, yVector);
				Normal = crossVector;
			}
			else
			{
				Reverse(x, y, z);
			}
			TextLockRotate(rotateMatrix, vector, normal);
		}

		// 文字図形の処理で使うスケールを行列の値と同期させる
		public void UnifyScale(IDrawingSurface drawingSurface)
		{
			// Fixes the scale-dependent parts to the surface's current scale so the text no longer
			// follows it: a zero standardScale becomes 1/TransformScale, and screen-unit offsets
			// are divided by TransformScale and marked as model units. Example: at TransformScale
			// 0.01, standardScale 0 becomes 100 and an offset (5,0) becomes (500,0). When both are
			// already fixed, or the surface is null, nothing changes.
			if (drawingSurface != null)
			{
				double scale = standardScale;
				if (scale == 0.0 && OffsetIsScaling == false)
				{
					standardScale = 1.0 / drawingSurface.TransformScale;
					drawingData = null;
				}
				else if (scale != 0.0 && OffsetIsScaling == true)
				{
					TransformOffsets(1.0 / drawingSurface.TransformScale);
					OffsetIsScaling = false;
				}
				else if (scale == 0.0 && OffsetIsScaling == true)
				{
					standardScale = 1.0 / drawingSurface.TransformScale;
					drawingData = null;
					TransformOffsets(1.0 / drawingSurface.TransformScale);
					OffsetIsScaling = false;
				}
			}
			GC.KeepAlive(this);
		}

		//##########
		// 追加装飾

		private PointArray CreateDecorationOfUnderline(IDrawingSurface drawingSurface, double lrMargin)
		{
			// The underline runs along the bottom edge, corner 0 to corner 1, in surface
			// coordinates: corners are turned by TransformMatrix and multiplied by TransformScale,
			// but not shifted by TransformOffset.
			ValleLia.Math.Point[] points = GetEdge(drawingSurface, 0);

			if (drawingSurface != null)
			{
				for (int i = 0; i < points.Length; ++i)
				{
					points[i] *= drawingSurface.TransformMatrix;
					points[i] *= drawingSurface.TransformScale;
				}
			}
			// With the adjustment on, the margin comes off the end away from the alignment side:
			// left alignments pull corner 1 back, right alignments push corner 0 forward, and
			// centre or other alignments keep the whole edge. lrMargin is in surface units, as
			// GetLeftRightMargin returns it.
			if (EnableUnderlineAdjust)
			{
				ValleLia.Math.Point lrDiff = points[1] - points[0];
				ValleLia.Math.Point lrMarginPoint = new ValleLia.Math.Point();
				lrMarginPoint = lrDiff.UnitVector();
				if (setting.Position == Alignment.LeftTop ||
					setting.Position == Alignment.LeftBottom ||
					setting.Position == Alignment.Left)
				{
					ValleLia.Math.Point workPoint = lrMarginPoint * lrMargin;
					points[1] -= workPoint;
				}
				else if (setting.Position == Alignment.RightTop ||
						 setting.Position == Alignment.RightBottom ||
						 setting.Position == Alignment.Right)
				{
					ValleLia.Math.Point workPoint = lrMarginPoint * lrMargin;
					points[0] += workPoint;
				}
			}
			PointArray pointList = new PointArray();
			pointList.Add(points[0]);
			pointList.Add(points[1]);
			GC.KeepAlive(this);
			return pointList;
		}
		/// <summary>
		/// The four text corners in surface coordinates, in GetEdge's order.
		/// AddDrawItemsToDrawEntity hands this one array to every corner-based decoration, and the
		/// underline, triangle and diamond methods rewrite it in place.
		/// </summary>
		private PointArray CreateDecorationOfBox(IDrawingSurface drawingSurface)
		{
			ValleLia.Math.Point[] points = GetEdge(drawingSurface, 0.0);
			if (drawingSurface != null)
			{
				for (int i = 0; i < points.Length; ++i)
				{
					points[i] *= drawingSurface.TransformMatrix;
					points[i] *= drawingSurface.TransformScale;
				}
			}
			PointArray pointList = new PointArray();
			pointList.Add(points);
			GC.KeepAlive(this);
			return pointList;
		}
		/// <summary>
		/// Builds a cloud of elliptic arcs round the text in surface coordinates: a row along the
		/// edge from corner 0 to 1, a matching row along the opposite edge from corner 2 back, an
		/// arc near each corner and one at the middle of each short side. Arc counts, radii and
		/// angles come from fixed tables chosen by the side ratio.
		/// </summary>
		private List<ValleLia.Math.EllipseArc> CreateDecorationOfCloud(IDrawingSurface drawingSurface)
		{
			int i, arcCount;
			double divisionValue;
			ValleLia.Math.Point[] points;
			int j;
			ValleLia.Math.EllipseArc ellipseArc;
			double baseRadius;
			double[] xRadii;
			double baseRadiusY;
			double[] yRadii;
			double tempArcCount;
			int modeValue;
			double newAngle1;
			double newAngle2;
			ValleLia.Math.Point hvVector;
			ValleLia.Math.Point vvVector;
			List<ValleLia.Math.EllipseArc> ellipseArcList = new List<ValleLia.Math.EllipseArc>();
			points = GetEdge(drawingSurface, 0.0);
			if (drawingSurface != null)
			{
				for (j = 0; j < points.Length; j++)
				{
					points[j] *= drawingSurface.TransformMatrix;
					points[j] *= drawingSurface.TransformScale;
				}
			}
			// hvVector runs along edge 0→1 and vvVector along 0→3; normal2, their cross product,
			// is the plane of every arc.
			hvVector = points[1] - points[0];
			vvVector = points[3] - points[0];
			hvVector.Normalize();
			vvVector.Normalize();
			ValleLia.Math.Point normal2 = ValleLia.Math.Point.Cross(hvVector, vvVector);

			// Despite the names, height is half of edge 0→1 and width half of edge 0→3; with
			// GetEdge's corner order that is half the text's length and half its thickness.
			double height = points[0].Distance(points[1]) * 0.5;
			double width = points[0].Distance(points[3]) * 0.5;

			ellipseArc = new ValleLia.Math.EllipseArc();
			// baseRadiusY is a quarter of edge 0→3 and baseRadius 1.5 times that; table entries 1
			// to 5 are 1.25 times these, with entries 2 and 3 given 1.5 times in Y. Example: edge
			// 0→3 of 4 gives baseRadiusY 1, baseRadius 1.5, entry 1 (1.875, 1.25) and entry 2
			// (1.875, 1.5).
			baseRadiusY = width * 0.5;
			baseRadius = width * 0.25 + baseRadiusY;
			xRadii = new double[6];
			yRadii = new double[6];
			xRadii[0] = baseRadius;
			yRadii[0] = baseRadiusY;
			for (j = 1; j < 6; j++)
			{
				xRadii[j] = baseRadius * 1.25;
				yRadii[j] = baseRadiusY * 1.25;
				if (j == 2 || j == 3)
				{
					yRadii[j] = baseRadiusY * 1.5;
				}
			}

			// Arcs per row follow the ratio of the half edges, integer part n and fraction f: f <
			// 0.5 gives (n+1)·1.25 truncated with 3 raised to 4, f ≥ 0.5 gives (n+2)·1.25
			// truncated, and the lower fractions of each half shrink the X radii of entries 1 to 5
			// by 0.9. Example: ratio 2.5 gives n 2, f 0.5, 5 arcs and the shrink. A text no longer
			// than thick gets 2.
			if (height > width)
			{
				double ratio = height / width;
				int divideValue = (int)ratio;
				divisionValue = ratio - divideValue;
				if (divisionValue < 0.5)
				{
					arcCount = (int)((divideValue + 1) * 1.25);
					if (divisionValue < 0.25)
					{
						for (int j1 = 1; j1 < 6; j1++)
						{
							xRadii[j1] = xRadii[j1] * 0.9;
						}
					}
					if (arcCount == 3)
					{
						arcCount = 4;
					}
				}
				else
				{
					arcCount = (int)((divideValue + 2) * 1.25);
					if (divisionValue < 0.75)
					{
						for (int j1 = 1; j1 < 6; j1++)
						{
							xRadii[j1] = xRadii[j1] * 0.9;
						}
					}
				}
			}
			else
			{
				arcCount = 2;
			}

			// Centres are spaced by the whole edge length divided by the arc count: row one from
			// corner 0 forward, row two from corner 2 backward.
			ValleLia.Math.Point[] centers2 = new ValleLia.Math.Point[arcCount];
			ValleLia.Math.Point[] centers = new ValleLia.Math.Point[arcCount];
			for (j = 0; j < arcCount; j++)
			{
				double correctionValue = j * height * 2 / (double)arcCount;
				ValleLia.Math.Point workPoint;
				centers[j] = points[0] + (hvVector * correctionValue);
				workPoint = hvVector * correctionValue;
				centers2[j] = points[2] - workPoint;
			}

			// Both rows start at index 1, so each holds at most arcCount − 1 arcs, the first one
			// spacing in from its corner.
			int arcLoop = 1;
			if (arcLoop < arcCount)
			{
				double baseRadiusX = baseRadiusY * 1.5;

				int maxIndex = arcCount - 1;
				double ratio = height / width;
				divisionValue = ratio - (int)ratio;
				for (int j0 = arcLoop; j0 < arcCount; j0++)
				{
					if (divisionValue < 0.5)
					{
						double correctionValue = divisionValue * 30;
						ellipseArc.StartAngle = 207 - correctionValue;
						tempArcCount = correctionValue * 2 + 120;
						ellipseArc.SweepAngle = tempArcCount;
						if (arcCount != 2)
						{
							if (divisionValue < 0.25)
							{
								ellipseArc.StartAngle -= 7;
								ellipseArc.SweepAngle += 20;
							}
							else
							{
								ellipseArc.SweepAngle = tempArcCount + 2;
							}
						}
					}
					else
					{
						ellipseArc.StartAngle = 206;
						ellipseArc.SweepAngle = 124;
						if (arcCount != 3)
						{
							if (divisionValue < 0.75)
							{
								ellipseArc.StartAngle -= 7;
								ellipseArc.SweepAngle += 20;
							}
							else
							{
								ellipseArc.SweepAngle = 126;
							}
						}
					}

					// modeValue cycles 1 to 5 for indices up to 15 (6 and 11 map to 1), and any
					// higher index uses 1, so the radius table repeats along long texts.
					if (j0 <= 5)
					{
						modeValue = j0;
					}
					else if (j0 <= 10)
					{
						modeValue = j0 - 5;
					}
					else if (j0 <= 15)
					{
						modeValue = j0 - 10;
					}
					else
					{
						modeValue = 1;
					}
					ellipseArc.Center = centers[j0];
					ellipseArc.XRadius = xRadii[modeValue];
					ellipseArc.YRadius = yRadii[modeValue];

					// Only entries 2 and 3 have a Y radius of 1.5 × baseRadiusY, so only they get
					// two extra degrees of sweep.
					if (ellipseArc.YRadius == baseRadiusX)
					{
						ellipseArc.SweepAngle += 2;
					}
					// The first and last arcs of a row are widened to 1.3 × baseRadius and, beyond
					// four arcs, trimmed by ten degrees.
					if (j0 == arcLoop)
					{
						ellipseArc.XRadius = baseRadius * 1.3;
						if (arcCount > 4)
						{
							ellipseArc.StartAngle += 10;
							ellipseArc.SweepAngle -= 10;
						}
					}
					if (j0 == maxIndex)
					{
						ellipseArc.XRadius = baseRadius * 1.3;
						if (arcCount > 4)
						{
							ellipseArc.SweepAngle -= 10;
						}
					}
					// For two arcs on a text no longer than thick, the arc takes fixed radii and
					// angles, and the row stays empty when 0.8 × its X radius exceeds the half
					// length, because break leaves the loop before the arc is added.
					if (arcCount == 2)
					{
						if (height > width)
						{
							ellipseArc.StartAngle += 13;
							ellipseArc.SweepAngle -= 28;
						}
						else
						{
							ellipseArc.XRadius = baseRadius;
							ellipseArc.YRadius = baseRadiusY * 1.25;
							ellipseArc.StartAngle = 238;
							ellipseArc.SweepAngle = 62;
							if ((ellipseArc.XRadius * 0.8) > height) break;
						}
					}
					else if (arcCount == 3)
					{
						ellipseArc.StartAngle += 8;
						ellipseArc.SweepAngle -= 18;
					}
					else if (arcCount == 4)
					{
						ellipseArc.StartAngle += 23;
						ellipseArc.SweepAngle -= 48;
					}
					else if (arcCount == 5 || arcCount == 6)
					{
						ellipseArc.StartAngle += 9;
						newAngle1 = ellipseArc.SweepAngle - 13;
						ellipseArc.SweepAngle = newAngle1;
						if (divisionValue < 0.25 || (divisionValue > 0.5 && divisionValue < 0.75))
						{
							if (arcCount == 6)
							{
								ellipseArc.SweepAngle = newAngle1 - 10;
							}
							else
							{
								ellipseArc.SweepAngle = newAngle1 - 17;
							}
						}
					}
					ellipseArc.Vector = hvVector;
					ellipseArc.Normal = normal2;
					ValleLia.Math.Point workPoint = (vvVector.UnitVector() * baseRadiusY * 0.5);
					// Row one sits half a base Y radius along vvVector from its edge; row two
					// below is shifted the other way by the same amount.
					ellipseArc.Center = ellipseArc.Center + workPoint;
					ellipseArcList.Add(ellipseArc);
				}
			}

			int arcLoop2 = 1;
			if (arcLoop2 < arcCount)
			{
				double baseRadiusX = baseRadiusY * 1.5;

				int maxIndex = arcCount - 1;
				double ratio = height / width;
				divisionValue = ratio - (int)ratio;
				// Same rules as row one, with start angles 180 degrees lower so these arcs face
				// the opposite way.
				for (int j1 = arcLoop2; j1 < arcCount; j1++)
				{
					if (divisionValue < 0.5)
					{
						double correctionValue = divisionValue * 30;
						ellipseArc.StartAngle = 27 - correctionValue;
						tempArcCount = correctionValue * 2 + 120;
						ellipseArc.SweepAngle = tempArcCount;
						if (arcCount != 2)
						{
							if (divisionValue < 0.25)
							{
								ellipseArc.StartAngle -= 7;
								ellipseArc.SweepAngle += 20;
							}
							else
							{
								ellipseArc.SweepAngle = tempArcCount + 2;
							}
						}
					}
					else
					{
						ellipseArc.StartAngle = 26;
						ellipseArc.SweepAngle = 124;
						if (arcCount != 3)
						{
							if (divisionValue < 0.75)
							{
								ellipseArc.StartAngle -= 7;
								ellipseArc.SweepAngle += 20;
							}
							else
							{
								ellipseArc.SweepAngle = 126;
							}
						}
					}

					if (j1 <= 5)
					{
						modeValue = j1;
					}
					else if (j1 <= 10)
					{
						modeValue = j1 - 5;
					}
					else if (j1 <= 15)
					{
						modeValue = j1 - 10;
					}
					else
					{
						modeValue = 1;
					}
					ellipseArc.Center = centers2[j1];
					ellipseArc.XRadius = xRadii[modeValue];
					ellipseArc.YRadius = yRadii[modeValue];

					if (ellipseArc.YRadius == baseRadiusX)
					{
						ellipseArc.SweepAngle += 2;
					}
					if (j1 == arcLoop2)
					{
						ellipseArc.XRadius = baseRadius * 1.3;
						if (arcCount > 4)
						{
							ellipseArc.StartAngle += 10;
							ellipseArc.SweepAngle -= 10;
						}
					}
					if (j1 == maxIndex)
					{
						ellipseArc.XRadius = baseRadius * 1.3;
						if (arcCount > 4)
						{
							ellipseArc.SweepAngle -= 10;
						}
					}
					if (arcCount == 2)
					{
						if (height > width)
						{
							ellipseArc.StartAngle += 13;
							ellipseArc.SweepAngle -= 28;
						}
						else
						{
							ellipseArc.XRadius = baseRadius;
							ellipseArc.YRadius = baseRadiusY * 1.25;
							ellipseArc.StartAngle = 56;
							ellipseArc.SweepAngle = 62;
							if ((ellipseArc.XRadius * 0.8) > height) break;
						}
					}
					else if (arcCount == 3)
					{
						ellipseArc.StartAngle += 8;
						ellipseArc.SweepAngle -= 18;
					}
					else if (arcCount == 4)
					{
						ellipseArc.StartAngle += 23;
						ellipseArc.SweepAngle -= 48;
					}
					else if (arcCount == 5 || arcCount == 6)
					{
						ellipseArc.StartAngle += 9;
						newAngle2 = ellipseArc.SweepAngle - 13;
						ellipseArc.SweepAngle = newAngle2;
						if (divisionValue < 0.25 || (divisionValue > 0.5 && divisionValue < 0.75))
						{
							if (arcCount == 6)
							{
								ellipseArc.SweepAngle = newAngle2 - 10;
							}
							else
							{
								ellipseArc.SweepAngle = newAngle2 - 17;
							}
						}
					}
					ellipseArc.Vector = hvVector;
					ellipseArc.Normal = normal2;
					ValleLia.Math.Point workPoint = (vvVector.UnitVector() * baseRadiusY * 0.5);
					ellipseArc.Center = ellipseArc.Center - workPoint;
					ellipseArcList.Add(ellipseArc);
				}
			}

			// Six more arcs: indices 0 to 3 sit at the corners with axes turned ±20 degrees and
			// centres moved half a radius inward along both axes; 4 and 5 sit at the middles of
			// edges 0–3 and 1–2, moved along hvVector toward each other, with 1.5× radii and
			// 90-degree sweeps.
			for (j = 0; j < 6; j++)
			{
				ValleLia.Math.Point center;
				ellipseArc = new ValleLia.Math.EllipseArc();
				ellipseArc.Vector = hvVector;
				ellipseArc.Normal = normal2;
				if (j < 4)
				{
					ellipseArc.Center = points[j];
					ellipseArc.XRadius = baseRadius;
					ellipseArc.YRadius = baseRadiusY * 1.2;
					if (j == 0)
					{
						Matrix rotateMatrix = Matrix.RotationV(ellipseArc.Normal, -20);
						ellipseArc.Vector *= rotateMatrix;
						ellipseArc.StartAngle = 175;
						ellipseArc.SweepAngle = 165;
						// The sweep is trimmed by arc count; counts above 5 keep the base sweep.
						if (arcCount == 2)
						{
							ellipseArc.SweepAngle = 159;
						}
						else if (arcCount == 3)
						{
							ellipseArc.SweepAngle = 155;
						}
						else if (arcCount == 4)
						{
							ellipseArc.SweepAngle = 150;
						}
						else if (arcCount == 5)
						{
							ellipseArc.SweepAngle = 157;
						}
						center = hvVector.UnitVector() * baseRadius * 0.5;
						ellipseArc.Center += center;
						center = vvVector.UnitVector() * baseRadiusY * 0.5;
						ellipseArc.Center += center;
					}
					else if (j == 1)
					{
						Matrix rotateMatrix = Matrix.RotationV(ellipseArc.Normal, 20);
						ellipseArc.Vector *= rotateMatrix;
						ellipseArc.StartAngle = 197;
						ellipseArc.SweepAngle = 157;
						if (arcCount == 2)
						{
							ellipseArc.StartAngle += 11;
							ellipseArc.SweepAngle -= 11;
						}
						else if (arcCount == 3)
						{
							ellipseArc.StartAngle += 13;
							ellipseArc.SweepAngle -= 13;
						}
						else if (arcCount == 4)
						{
							ellipseArc.StartAngle += 19;
							ellipseArc.SweepAngle -= 19;
						}
						else if (arcCount == 5)
						{
							ellipseArc.StartAngle += 8;
							ellipseArc.SweepAngle -= 8;
						}
						center = hvVector.UnitVector() * baseRadius * 0.5;
						ellipseArc.Center -= center;
						center = vvVector.UnitVector() * baseRadiusY * 0.5;
						ellipseArc.Center += center;
					}
					else if (j == 2)
					{
						Matrix rotateMatrix = Matrix.RotationV(ellipseArc.Normal, -20);
						ellipseArc.Vector *= rotateMatrix;
						ellipseArc.StartAngle = 355;
						ellipseArc.SweepAngle = 164;
						if (arcCount == 2)
						{
							ellipseArc.SweepAngle = 158;
						}
						else if (arcCount == 3)
						{
							ellipseArc.SweepAngle = 154;
						}
						else if (arcCount == 4)
						{
							ellipseArc.SweepAngle = 149;
						}
						else if (arcCount == 5)
						{
							ellipseArc.SweepAngle = 156;
						}
						center = hvVector.UnitVector() * baseRadius * 0.5;
						ellipseArc.Center -= center;
						center = vvVector.UnitVector() * baseRadiusY * 0.5;
						ellipseArc.Center -= center;
					}
					else if (j == 3)
					{
						Matrix rotateMatrix = Matrix.RotationV(ellipseArc.Normal, 20);
						ellipseArc.Vector *= rotateMatrix;
						ellipseArc.StartAngle = 20;
						ellipseArc.SweepAngle = 152;
						if (arcCount == 2)
						{
							ellipseArc.StartAngle += 7;
							ellipseArc.SweepAngle -= 7;
						}
						else if (arcCount == 3)
						{
							ellipseArc.StartAngle += 13;
							ellipseArc.SweepAngle -= 13;
						}
						else if (arcCount == 4)
						{
							ellipseArc.StartAngle += 19;
							ellipseArc.SweepAngle -= 19;
						}
						else if (arcCount == 5)
						{
							ellipseArc.StartAngle += 8;
							ellipseArc.SweepAngle -= 8;
						}
						center = hvVector.UnitVector() * baseRadius * 0.5;
						ellipseArc.Center += center;
						center = vvVector.UnitVector() * baseRadiusY * 0.5;
						ellipseArc.Center -= center;
					}
					// On a text thicker than long the corner angles are replaced, and where half
					// the X radius exceeds the half length they are cut further and turned another
					// 17 degrees.
					if (height < width)
					{
						if (j == 0 || j == 2)
						{
							ellipseArc.SweepAngle -= 3;
						}
						if (j == 1)
						{
							ellipseArc.StartAngle = 222;
							ellipseArc.SweepAngle = 135;
						}
						else if (j == 3)
						{
							ellipseArc.StartAngle = 42;
							ellipseArc.SweepAngle = 135;
						}
						if (ellipseArc.XRadius * 0.5 > height)
						{
							if (j == 0 || j == 2)
							{
								ellipseArc.StartAngle -= 2;
								ellipseArc.SweepAngle -= 58;
								Matrix rotateMatrix = Matrix.RotationV(ellipseArc.Normal, 17);
								ellipseArc.Vector *= rotateMatrix;
							}
							else if (j == 1)
							{
								ellipseArc.StartAngle = 275;
								ellipseArc.SweepAngle = 95;
								Matrix rotateMatrix = Matrix.RotationV(ellipseArc.Normal, -17);
								ellipseArc.Vector *= rotateMatrix;
							}
							else if (j == 3)
							{
								ellipseArc.StartAngle = 95;
								ellipseArc.SweepAngle = 95;
								Matrix rotateMatrix = Matrix.RotationV(ellipseArc.Normal, -17);
								ellipseArc.Vector *= rotateMatrix;
							}
						}
					}
				}
				else
				{
					ellipseArc.XRadius = baseRadius * 1.5;
					ellipseArc.YRadius = baseRadiusY * 1.5;
					if (j == 4)
					{
						center = hvVector.UnitVector() * baseRadius * 0.5;
						ValleLia.Math.Point workPoint = (points[0] + points[3]) * 0.5;
						center = workPoint + center;
						ellipseArc.Center = center;
						ellipseArc.StartAngle = 130;
						ellipseArc.SweepAngle = 90;
					}
					else if (j == 5)
					{
						center = hvVector.UnitVector() * baseRadius * 0.5;
						ValleLia.Math.Point workPoint = (points[1] + points[2]) * 0.5;
						center = workPoint - center;
						ellipseArc.Center = center;
						ellipseArc.StartAngle = 310;
						ellipseArc.SweepAngle = 90;
					}
				}
				ellipseArcList.Add(ellipseArc);
			}
			GC.KeepAlive(this);
			return ellipseArcList;
		}

		/// <summary>
		/// Adds the mark at the leader's start to shading items: the mark is exploded into
		/// primitives with the text's pen, sized for the shading scale, and each piece is sent to
		/// the line item or the face item.
		/// </summary>
		private void SetEdgeMark(ShadingCreateSettings createSettings, ShadingFaceItem itemFace, ShadingLineItem itemLine)
		{
			Primitive primitive;
			Polyline polyline;
			PrimitiveList list = new PrimitiveList();
			int index;
			ValleLia.Math.Point vector;
			Circle circle;
			PointArray offsets;
			double scale;
			double scale2;

			ValleLia.Drawing.EdgeMark.Size size = MarkSize;

			// The mark size is scaled by standardScale, or by 1/createSettings.Scale when that is
			// zero, so a shading scale of 0.01 makes it 100 times larger.
			scale = standardScale;
			if (scale == 0.0)
			{
				scale2 = (double)(1.0 / createSettings.Scale);
			}
			else
			{
				scale2 = scale;
			}
			size.Scale((float)scale2);

			vector = new ValleLia.Math.Point();
			// The mark points from the first leader bend back toward the base point, hence the
			// negated first segment.
			offsets = Offsets;
			if (offsets != null && offsets.Count > 0)
			{
				vector = -(Offsets[0]);
			}
			else
			{
				vector = -(Offset);
			}
			vector.Normalize();

			// Plane marks are built at Point in model space; billboard marks at the origin,
			// because the billboard items they join are placed at Point by AddBillboard.
			if (TypeOfText == DrawingType.Plane)
			{
				list.AddRange(ExplodeEdgeMark(MarkType, ValleLia.Drawing.EdgeMark.Direction.Text, size,
										 Point, vector, Normal, PenColor, PenWidth, PenPattern));
			}
			else
			{
				ValleLia.Math.Point point = new ValleLia.Math.Point(0.0, 0.0, 0.0);
				list.AddRange(ExplodeEdgeMark(MarkType, ValleLia.Drawing.EdgeMark.Direction.Text, size,
										 point, vector, Normal, PenColor, PenWidth, PenPattern));
			}

			// Pieces are sorted by exact type: lines to the line item, painted circles to the face
			// item and other circles to the line item, three-point painted polylines become one
			// triangle, other polylines are added as outlines with their closed flag; any other
			// type is not added.
			for (index = 0; index < list.Count; index++)
			{
				primitive = list[index];
				if (primitive.GetType() == typeof(Line))
				{
					Line line = (Line)primitive;
					itemLine.AddPrimitive(line.Shape);
				}
				else if (primitive.GetType() == typeof(Circle))
				{
					circle = (Circle)primitive;
					if (circle.ShowPaint)
					{
						itemFace.AddPrimitive(circle.Shape);
					}
					else
					{
						itemLine.AddPrimitive(circle.Shape);
					}
				}
				else if (primitive.GetType() == typeof(Polyline))
				{
					polyline = (Polyline)primitive;
					if (polyline.ShowPaint && polyline.Points.Count == 3)
					{
						short baseShort;
						short firstVertice;
						short secondVertice;
						// The triangle's indices are taken from the vertex count before its three
						// vertices are appended, so they name the vertices added next.
						int baseCount = itemFace.VertexCount;
						baseShort = (short)baseCount;
						firstVertice = (short)(baseCount + 1);
						secondVertice = (short)(baseCount + 2);
						itemFace.AddTriangle(baseShort, firstVertice, secondVertice);
						itemFace.AddVertex(polyline.Points);
					}
					else
					{
						bool isClosed = polyline.Closed;
						itemLine.AddPrimitive(polyline.Points, isClosed);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// GDI underline: the same margin trimming as CreateDecorationOfUnderline, applied in place
		/// to the points passed in, then one line from corner 0 to corner 1. The item takes the
		/// text's hidden state and pen.
		/// </summary>
		private void AddDecorationDrawItemsOfUnderline(TextItem textItem, PointArray points, double lrMargin)
		{
			GdiItem decorationItem = new GdiItem();
			decorationItem.Hide = HideShowPart;
			decorationItem.PenColor = PenColor;
			decorationItem.PenWidth = PenWidth;
			decorationItem.PenPattern = PenPattern;

			if (EnableUnderlineAdjust)
			{
				ValleLia.Math.Point lrDiff = points[1] - points[0];
				ValleLia.Math.Point lrMarginPoint = lrDiff.UnitVector();
				if (setting.Position == Alignment.LeftTop ||
					setting.Position == Alignment.LeftBottom ||
					setting.Position == Alignment.Left)
				{
					ValleLia.Math.Point workPoint = lrMarginPoint * lrMargin;
					points[1] -= workPoint;
				}
				else if (setting.Position == Alignment.RightTop ||
						 setting.Position == Alignment.RightBottom ||
						 setting.Position == Alignment.Right)
				{
					ValleLia.Math.Point workPoint = lrMarginPoint * lrMargin;
					points[0] += workPoint;
				}
			}
			ValleLia.Math.Point pointX = points[1];
			ValleLia.Math.Point pointY = points[0];

			decorationItem.AddLine(pointY, pointX);
			textItem.AddDecorationItem(decorationItem);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// A closed polyline through the four corners.
		/// </summary>
		private void AddDecorationDrawItemsOfBox(TextItem textItem, PointArray points)
		{
			GdiItem decorationItem = new GdiItem();
			decorationItem.Hide = HideShowPart;
			decorationItem.PenColor = PenColor;
			decorationItem.PenWidth = PenWidth;
			decorationItem.PenPattern = PenPattern;

			decorationItem.AddPolyline(points, true);
			textItem.AddDecorationItem(decorationItem);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Draws the circle through all four corners, centred on the middle of diagonal 0–2 with
		/// half its length as radius, then moves the leader's end onto it: the circle is cut by the
		/// line from its centre to point, the crossing nearest point is taken, and offset becomes
		/// that crossing minus point. With no crossing offset is left as it was.
		/// </summary>
		private void AddDecorationDrawItemsOfCircle(TextItem textItem, PointArray points, ValleLia.Math.Point point, ref ValleLia.Math.Point offset)
		{
			PointArray crossPoints;
			GdiItem decorationItem = new GdiItem();
			decorationItem.Hide = HideShowPart;
			decorationItem.PenColor = PenColor;
			decorationItem.PenWidth = PenWidth;
			decorationItem.PenPattern = PenPattern;
			int index;
			ValleLia.Math.Circle circle;
			circle = new ValleLia.Math.Circle();
			circle.Center = (points[0] + points[2]) * 0.5;
			circle.Vector = points[1] - points[0]; circle.Vector.Normalize();
			circle.Normal = ValleLia.Math.Point.Cross(circle.Vector, ((points[3] - points[0]).UnitVector()));
			circle.Radius = (points[0] - points[2]).Length() * 0.5;
			decorationItem.AddCircle(circle);
			textItem.AddDecorationItem(decorationItem);
			crossPoints = circle.GetCrossPoint(circle.Center, point);

			if (crossPoints != null && crossPoints.Count > 0)
			{
				ValleLia.Math.Point shortPoint = crossPoints[0];
				for (index = 1; index < crossPoints.Count; index++)
				{
					ValleLia.Math.Point work2Point = crossPoints[index];
					if (point.Distance(shortPoint) > point.Distance(work2Point))
					{
						shortPoint = crossPoints[index];
					}
				}
				offset = shortPoint - point;
				// Billboard leaders are kept flat, so the crossing's depth is not carried into the
				// offset.
				if (TypeOfText == DrawingType.Billboard)
				{
					offset.Z = 0;
				}
			}
		}
		/// <summary>
		/// Same leader handling as the circle, but the radius is half of DecorationSize, times
		/// standardScale or 1/TransformScale when Scaling and a surface apply, times TransformScale
		/// when a surface is given. Example: size 10, Scaling, standardScale 0 and TransformScale
		/// 0.01 give 5 × 100 × 0.01 = 5; without Scaling it is 0.05.
		/// </summary>
		private void AddDecorationDrawItemsOfSizedCircle(TextItem textItem, IDrawingSurface drawingSurface, PointArray points, ValleLia.Math.Point point, ref ValleLia.Math.Point offset)
		{
			PointArray crossPoints;
			GdiItem decorationItem = new GdiItem();
			decorationItem.Hide = HideShowPart;
			decorationItem.PenColor = PenColor;
			decorationItem.PenWidth = PenWidth;
			decorationItem.PenPattern = PenPattern;
			int index;
			double scale, angle;
			if (DecorationSize >= (1.0 / 1000.0))
			{
				scale = 1.0;
				if (setting.Scaling && drawingSurface != null)
				{
					double linearScale;
					angle = standardScale;
					// The variable named angle holds standardScale here.
					if (angle == 0.0)
					{
						linearScale = 1.0 / drawingSurface.TransformScale;
					}
					else
					{
						linearScale = angle;
					}
					scale = linearScale;
				}
				ValleLia.Math.Circle circle = new ValleLia.Math.Circle();
				circle.Center = (points[0] + points[2]) * 0.5;
				circle.Vector = points[1] - points[0]; circle.Vector.Normalize();
				circle.Normal = ValleLia.Math.Point.Cross(circle.Vector, ((points[3] - points[0]).UnitVector()));
				if (drawingSurface != null)
				{
					scale *= DecorationSize * 0.5;
					circle.Radius = drawingSurface.TransformScale * scale;
				}
				else
				{
					scale *= DecorationSize * 0.5;
					circle.Radius = scale;
				}
				decorationItem.AddCircle(circle);
				textItem.AddDecorationItem(decorationItem);
				crossPoints = circle.GetCrossPoint(circle.Center, point);
				if (crossPoints != null && crossPoints.Count > 0)
				{
					ValleLia.Math.Point shortPoint = crossPoints[0];
					for (index = 1; index < crossPoints.Count; index++)
					{
						ValleLia.Math.Point work2Point = crossPoints[index];
						if (point.Distance(shortPoint) > point.Distance(work2Point))
						{
							shortPoint = crossPoints[index];
						}
					}
					offset = shortPoint - point;
					if (TypeOfText == DrawingType.Billboard)
					{
						offset.Z = 0;
					}
				}
			}
		}
		/// <summary>
		/// Draws two long sides and a half-circle at each end whose radius is half the short side.
		/// Horizontal text uses sides 0–1 and 2–3 with ends at the middles of 0–3 and 1–2; vertical
		/// text uses sides 1–2 and 3–0 with ends at the middles of 0–1 and 2–3. The leader's end
		/// moves to the middle of the end arc matching the alignment; other alignments leave offset
		/// unchanged.
		/// </summary>
		private void AddDecorationDrawItemsOfCapsule(TextItem textItem, PointArray points, ValleLia.Math.Point point, ref ValleLia.Math.Point offset)
		{
			GdiItem decorationItem = new GdiItem();
			decorationItem.Hide = HideShowPart;
			decorationItem.PenColor = PenColor;
			decorationItem.PenWidth = PenWidth;
			decorationItem.PenPattern = PenPattern;
			if (setting.Vertical == false)
			{
				ValleLia.Math.Point pointX = points[1];
				ValleLia.Math.Point pointY = points[0];
				decorationItem.AddLine(pointY, pointX);
				ValleLia.Math.Point pointX2 = points[3];
				ValleLia.Math.Point pointY2 = points[2];
				decorationItem.AddLine(pointY2, pointX2);

				ValleLia.Math.Arc arc = new ValleLia.Math.Arc();
				arc.Center = (points[0] + points[3]) * 0.5;
				arc.Vector = points[1] - points[0]; arc.Vector.Normalize();
				arc.Normal = ValleLia.Math.Point.Cross(arc.Vector, ((points[3] - points[0]).UnitVector()));
				arc.Radius = (points[0] - points[3]).Length() * 0.5;
				arc.StartAngle = 90;
				arc.SweepAngle = 180;
				decorationItem.AddArc(arc);
				if (setting.Position == Alignment.Left)
				{
					offset = arc.Middle - point;
				}
				arc.Center = (points[1] + points[2]) * 0.5;
				arc.StartAngle = 270;
				decorationItem.AddArc(arc);
				if (setting.Position == Alignment.Right)
				{
					offset = arc.Middle - point;
				}
			}
			else
			{
				ValleLia.Math.Point pointX = points[2];
				ValleLia.Math.Point pointY = points[1];
				decorationItem.AddLine(pointY, pointX);
				ValleLia.Math.Point pointX2 = points[0];
				ValleLia.Math.Point pointY2 = points[3];
				decorationItem.AddLine(pointY2, pointX2);

				ValleLia.Math.Arc arc = new ValleLia.Math.Arc();
				arc.Center = (points[0] + points[1]) * 0.5;
				arc.Vector = points[1] - points[0]; arc.Vector.Normalize();
				arc.Normal = ValleLia.Math.Point.Cross(arc.Vector, ((points[3] - points[0]).UnitVector()));
				arc.Radius = (points[0] - points[1]).Length() * 0.5;
				arc.StartAngle = 180;
				arc.SweepAngle = 180;
				decorationItem.AddArc(arc);
				if (setting.Position == Alignment.Top)
				{
					offset = arc.Middle - point;
				}
				arc.Center = (points[2] + points[3]) * 0.5;
				arc.StartAngle = 0;
				decorationItem.AddArc(arc);
				if (setting.Position == Alignment.Bottom)
				{
					offset = arc.Middle - point;
				}
			}
			textItem.AddDecorationItem(decorationItem);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Draws a triangle round the text: two lines along vVector turned −30 and +30 degrees,
		/// through corners 3 and 2, meet at the apex, and their crossings with the line of edge 0–1
		/// give the other two vertices. The three vertices replace the contents of points, and the
		/// leader ends at whichever vertex or side midpoint is nearest point.
		/// </summary>
		private void AddDecorationDrawItemsOfTriangle(TextItem textItem, PointArray points, ValleLia.Math.Point point, ref ValleLia.Math.Point offset)
		{
			GdiItem decorationItem = new GdiItem();
			decorationItem.Hide = HideShowPart;
			decorationItem.PenColor = PenColor;
			decorationItem.PenWidth = PenWidth;
			decorationItem.PenPattern = PenPattern;
			int index;
			ValleLia.Math.Line topLine, rightRotateLine, leftRotateLine;
			ValleLia.Math.Line apexLine, leftCrossLine, rightCrossLine;
			ValleLia.Math.Point firstPoint, thirdPoint;
			ValleLia.Math.Point hVector, vVector, normal, reverseVVector;
			Matrix matrix, symmetricMatrix;
			ValleLia.Math.Point newPoint;
			ValleLia.Math.Point tempPoint;
			ValleLia.Math.Point referencePoint;

			referencePoint = points[0];
			hVector = points[1] - referencePoint;
			hVector = hVector.UnitVector();
			thirdPoint = points[0];
			vVector = points[3] - thirdPoint;
			vVector = vVector.UnitVector();
			normal = ValleLia.Math.Point.Cross(hVector, vVector);
			topLine = new ValleLia.Math.Line(points[0], points[1]);
			reverseVVector = -vVector;
			// Each line starts through the points vVector and −vVector, that is along vVector
			// through the origin, and Move with a corner then shifts it onto that corner after the
			// rotation.
			rightRotateLine = new ValleLia.Math.Line(vVector, reverseVVector);
			leftRotateLine = new ValleLia.Math.Line(vVector, reverseVVector);
			matrix = Matrix.RotationV(normal, -30);
			rightRotateLine.Rotate(matrix);
			symmetricMatrix = Matrix.RotationV(normal, 30);
			leftRotateLine.Rotate(symmetricMatrix);

			newPoint = points[3];
			rightRotateLine.Move(newPoint);
			tempPoint = points[2];
			leftRotateLine.Move(tempPoint);

			apexLine = new ValleLia.Math.Line();
			leftCrossLine = new ValleLia.Math.Line();
			rightCrossLine = new ValleLia.Math.Line();
			rightRotateLine.GetCrossPoint(leftRotateLine, ref apexLine);
			topLine.GetCrossPoint(leftRotateLine, ref leftCrossLine);
			topLine.GetCrossPoint(rightRotateLine, ref rightCrossLine);
			points.Clear();
			points.Add(apexLine.S);
			points.Add(leftCrossLine.S);
			points.Add(rightCrossLine.S);

			decorationItem.AddPolyline(points, true);
			textItem.AddDecorationItem(decorationItem);

			// Side midpoints join the vertices as candidates for the leader end; unlike the
			// circle, the offset keeps its Z for billboard text.
			points.Add((points[0] + points[1]) * 0.5);
			points.Add((points[0] + points[2]) * 0.5);
			points.Add((points[1] + points[2]) * 0.5);

			firstPoint = points[0];
			for (index = 1; index < points.Count; index++)
			{
				ValleLia.Math.Point secondTempoint = points[index];
				if (point.Distance(firstPoint) > point.Distance(secondTempoint))
				{
					firstPoint = points[index];
				}
			}
			offset = firstPoint - point;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Four lines along vVector turned +60, −60, +60 and −60 degrees pass through corners 0, 1,
		/// 2 and 3; the crossings of consecutive lines give the four vertices, which replace the
		/// contents of points. The leader ends at the nearest vertex or side midpoint.
		/// </summary>
		private void AddDecorationDrawItemsOfDiamond(TextItem textItem, PointArray points, ValleLia.Math.Point point, ref ValleLia.Math.Point offset)
		{
			GdiItem decorationItem = new GdiItem();
			decorationItem.Hide = HideShowPart;
			decorationItem.PenColor = PenColor;
			decorationItem.PenWidth = PenWidth;
			decorationItem.PenPattern = PenPattern;
			int index;
			ValleLia.Math.Line line0, line1, line2, line3, tempLine;
			ValleLia.Math.Point shortPoint;

			ValleLia.Math.Point referencePoint = points[0];
			ValleLia.Math.Point hVector = points[1] - referencePoint;
			hVector = hVector.UnitVector();
			ValleLia.Math.Point point2 = points[0];
			ValleLia.Math.Point vVector = points[3] - point2;
			vVector = vVector.UnitVector();
			ValleLia.Math.Point normal = ValleLia.Math.Point.Cross(hVector, vVector);
			ValleLia.Math.Point vVectorR = -vVector;
			line3 = new ValleLia.Math.Line(vVector, vVectorR);
			ValleLia.Math.Point vVectorL = -vVector;
			line2 = new ValleLia.Math.Line(vVector, vVectorL);
			ValleLia.Math.Point vVectorR2 = -vVector;
			line1 = new ValleLia.Math.Line(vVector, vVectorR2);
			ValleLia.Math.Point vVectorL2 = -vVector;
			line0 = new ValleLia.Math.Line(vVector, vVectorL2);

			Matrix matrix3 = Matrix.RotationV(normal, 60);
			line3.Rotate(matrix3);
			Matrix matrix2 = Matrix.RotationV(normal, -60);
			line2.Rotate(matrix2);
			Matrix matrix1 = Matrix.RotationV(normal, 60);
			line1.Rotate(matrix1);
			Matrix matrix0 = Matrix.RotationV(normal, -60);
			line0.Rotate(matrix0);

			ValleLia.Math.Point point3 = points[0];
			line3.Move(point3);
			ValleLia.Math.Point point2b = points[1];
			line2.Move(point2b);
			ValleLia.Math.Point point1 = points[2];
			line1.Move(point1);
			ValleLia.Math.Point point0 = points[3];
			line0.Move(point0);

			points.Clear();
			tempLine = new ValleLia.Math.Line();
			line3.GetCrossPoint(line2, ref tempLine);
			points.Add(tempLine.S);
			line2.GetCrossPoint(line1, ref tempLine);
			points.Add(tempLine.S);
			line1.GetCrossPoint(line0, ref tempLine);
			points.Add(tempLine.S);
			line0.GetCrossPoint(line3, ref tempLine);
			points.Add(tempLine.S);

			decorationItem.AddPolyline(points, true);
			textItem.AddDecorationItem(decorationItem);

			ValleLia.Math.Point workPoint = points[1];
			ValleLia.Math.Point workPoint2 = (points[0] + workPoint) * 0.5;
			points.Add(workPoint2);
			workPoint = points[2];
			workPoint2 = (points[1] + workPoint) * 0.5;
			points.Add(workPoint2);
			workPoint = points[3];
			workPoint2 = (points[2] + workPoint) * 0.5;
			points.Add(workPoint2);
			workPoint = points[0];
			workPoint2 = (points[3] + workPoint) * 0.5;
			points.Add(workPoint2);
			shortPoint = points[0];
			for (index = 1; index < points.Count; index++)
			{
				ValleLia.Math.Point workPoint3 = points[index];
				if (point.Distance(shortPoint) > point.Distance(workPoint3))
				{
					shortPoint = points[index];
				}
			}
			offset = shortPoint - point;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// All cloud arcs go into one GDI item; the cloud does not move the leader's end.
		/// </summary>
		private void AddDecorationDrawItemsOfCloud(TextItem textItem, IDrawingSurface drawingSurface)
		{
			GdiItem decorationItem;
			decorationItem = new GdiItem();
			decorationItem.Hide = HideShowPart;
			decorationItem.PenColor = PenColor;
			decorationItem.PenWidth = PenWidth;
			decorationItem.PenPattern = PenPattern;
			foreach (ValleLia.Math.EllipseArc ellipseArc in CreateDecorationOfCloud(drawingSurface))
			{
				decorationItem.AddEllipseArc(ellipseArc);
			}
			textItem.AddDecorationItem(decorationItem);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Primitive version of the underline, with the same in-place margin trimming, appended to
		/// list as a two-point polyline.
		/// </summary>
		private void AddDecorationExplodeOfUnderline(PrimitiveList list, PointArray points, double lrMargin)
		{
			Polyline pl = new Polyline();
			pl.PenColor = PenColor;
			pl.PenWidth = PenWidth;
			pl.PenPattern = PenPattern;

			if (EnableUnderlineAdjust)
			{
				ValleLia.Math.Point lrDiff = points[1] - points[0];
				ValleLia.Math.Point lrMarginPoint = lrDiff.UnitVector();
				if (setting.Position == Alignment.LeftTop ||
					setting.Position == Alignment.LeftBottom ||
					setting.Position == Alignment.Left)
				{
					ValleLia.Math.Point workPoint = lrMarginPoint * lrMargin;
					points[1] -= workPoint;
				}
				else if (setting.Position == Alignment.RightTop ||
						 setting.Position == Alignment.RightBottom ||
						 setting.Position == Alignment.Right)
				{
					ValleLia.Math.Point workPoint = lrMarginPoint * lrMargin;
					points[0] += workPoint;
				}
			}

			ValleLia.Math.Point point = points[0];
			pl.Points.Add(point);

			point = points[1];
			pl.Points.Add(point);

			list.Add(pl);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// The first corner is appended again so the open polyline closes the box.
		/// </summary>
		private void AddDecorationExplodeOfBox(PrimitiveList list, PointArray points)
		{
			Polyline pl = new Polyline();
			pl.PenColor = PenColor;
			pl.PenWidth = PenWidth;
			pl.PenPattern = PenPattern;

			pl.Points.Add(points);
			ValleLia.Math.Point point = points[0];
			pl.Points.Add(point);
			list.Add(pl);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Like AddDecorationDrawItemsOfCircle, but the resulting offset is multiplied by scale and
		/// then transformed by matrix, in that order, and its Z is kept.
		/// </summary>
		private void AddDecorationExplodeOfCircle(PrimitiveList list, PointArray points, ValleLia.Math.Point point, ref ValleLia.Math.Point offset, double scale, Matrix matrix)
		{
			PointArray crossPoints;
			Circle circle = new Circle();
			circle.PenColor = PenColor;
			circle.PenWidth = PenWidth;
			circle.PenPattern = PenPattern;
			ValleLia.Math.Circle circleShape = new ValleLia.Math.Circle();

			circleShape.Center = (points[0] + points[2]) * 0.5;
			circleShape.Vector = points[1] - points[0]; circleShape.Vector.Normalize();
			circleShape.Normal = ValleLia.Math.Point.Cross(circleShape.Vector, ((points[3] - points[0]).UnitVector()));
			circleShape.Radius = (points[0] - points[2]).Length() * 0.5;
			circle.Shape = circleShape;
			list.Add(circle);

			crossPoints = circleShape.GetCrossPoint(circleShape.Center, point);

			if (crossPoints != null && crossPoints.Count > 0)
			{
				int index;

				ValleLia.Math.Point shortPoint = crossPoints[0];
				for (index = 1; index < crossPoints.Count; index++)
				{
					ValleLia.Math.Point work2Point = crossPoints[index];
					if (point.Distance(shortPoint) > point.Distance(work2Point))
					{
						shortPoint = crossPoints[index];
					}
				}
				offset = shortPoint - point;
				offset *= scale;
				offset *= matrix;
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Each end arc is added through arc.Clone() before arcShape is moved to the other end, and
		/// the second side line is a clone of the first with its points replaced; offsets are
		/// scaled and transformed as in the circle.
		/// </summary>
		private void AddDecorationExplodeOfCapsule(PrimitiveList list, PointArray points, ValleLia.Math.Point point, ref ValleLia.Math.Point offset, double scale, Matrix matrix)
		{
			if (setting.Vertical == false)
			{
				Polyline pl;
				pl = new Polyline();
				pl.PenColor = PenColor;
				pl.PenWidth = PenWidth;
				pl.PenPattern = PenPattern;
				ValleLia.Math.Point point0 = points[0];
				pl.Points.Add(point0);
				ValleLia.Math.Point point1 = points[1];
				pl.Points.Add(point1);
				list.Add(pl);

				pl = (Polyline)pl.Clone();
				pl.Points.Clear();
				ValleLia.Math.Point point2 = points[2];
				pl.Points.Add(point2);
				ValleLia.Math.Point point3 = points[3];
				pl.Points.Add(point3);
				list.Add(pl);

				Arc arc = new Arc();
				arc.PenColor = PenColor;
				arc.PenWidth = PenWidth;
				arc.PenPattern = PenPattern;

				ValleLia.Math.Arc arcShape = new ValleLia.Math.Arc();
				arcShape.Center = (points[0] + points[3]) * 0.5;
				arcShape.Vector = points[1] - points[0]; arcShape.Vector.Normalize();
				arcShape.Normal = ValleLia.Math.Point.Cross(arcShape.Vector, ((points[3] - points[0]).UnitVector()));
				arcShape.Radius = (points[0] - points[3]).Length() * 0.5;
				arcShape.StartAngle = 90;
				arcShape.SweepAngle = 180;
				arc.Shape = arcShape;
				list.Add(arc.Clone());
				if (setting.Position == Alignment.Left)
				{
					offset = arcShape.Middle - point;
					offset *= scale;
					offset *= matrix;
				}
				arcShape.Center = (points[1] + points[2]) * 0.5;
				arcShape.StartAngle = 270;
				arc.Shape = arcShape;
				list.Add(arc.Clone());
				if (setting.Position == Alignment.Right)
				{
					offset = arcShape.Middle - point;
					offset *= scale;
					offset *= matrix;
				}
			}
			else
			{
				Polyline pl;
				pl = new Polyline();
				pl.PenColor = PenColor;
				pl.PenWidth = PenWidth;
				pl.PenPattern = PenPattern;
				ValleLia.Math.Point point2 = points[1];
				pl.Points.Add(point2);
				ValleLia.Math.Point point3 = points[2];
				pl.Points.Add(point3);
				list.Add(pl);

				pl = (Polyline)pl.Clone();
				pl.Points.Clear();
				ValleLia.Math.Point point0 = points[3];
				pl.Points.Add(point0);
				ValleLia.Math.Point point1 = points[0];
				pl.Points.Add(point1);
				list.Add(pl);

				Arc arc = new Arc();
				arc.PenColor = PenColor;
				arc.PenWidth = PenWidth;
				arc.PenPattern = PenPattern;

				ValleLia.Math.Arc arcShape = new ValleLia.Math.Arc();
				arcShape.Center = (points[1] + points[0]) * 0.5;
				arcShape.Vector = points[1] - points[0]; arcShape.Vector.Normalize();
				arcShape.Normal = ValleLia.Math.Point.Cross(arcShape.Vector, ((points[3] - points[0]).UnitVector()));
				arcShape.Radius = (points[0] - points[1]).Length() * 0.5;
				arcShape.StartAngle = 180;
				arcShape.SweepAngle = 180;
				arc.Shape = arcShape;
				list.Add(arc.Clone());
				if (setting.Position == Alignment.Top)
				{
					offset = arcShape.Middle - point;
					offset *= scale;
					offset *= matrix;
				}
				ValleLia.Math.Point workPoint2 = ((points[2] + points[3]) * 0.5);
				arcShape.Center = workPoint2;
				arcShape.StartAngle = 0;
				arc.Shape = arcShape;
				list.Add(arc.Clone());
				if (setting.Position == Alignment.Bottom)
				{
					offset = arcShape.Middle - point;
					offset *= scale;
					offset *= matrix;
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// This triangle finds the apex as the drawn one does, then reflects it through corners 2
		/// and 3, so each base vertex lies as far beyond its corner as the apex lies before it.
		/// Example: apex (3,5) and corner 3 at (2,2) give (1,−1).
		/// </summary>
		private void AddDecorationExplodeOfTriangle(PrimitiveList list, PointArray points, ValleLia.Math.Point point, ref ValleLia.Math.Point offset, double scale, Matrix matrix)
		{
			int index;
			ValleLia.Math.Point referencePoint;
			ValleLia.Math.Point hVector;

			Polyline pl;
			pl = new Polyline();
			pl.PenColor = PenColor;
			pl.PenWidth = PenWidth;
			pl.PenPattern = PenPattern;
			ValleLia.Math.Point point2;
			ValleLia.Math.Line line;
			ValleLia.Math.Line right, left;
			Matrix rotateMatrix, symmetricMatrix;
			ValleLia.Math.Point thirdPoint;
			ValleLia.Math.Point normal;
			ValleLia.Math.Point setPoint;

			referencePoint = points[0];
			hVector = points[1] - referencePoint;
			hVector = hVector.UnitVector();
			thirdPoint = points[0];
			point2 = points[3] - thirdPoint;
			point2 = point2.UnitVector();
			normal = ValleLia.Math.Point.Cross(hVector, point2);
			ValleLia.Math.Point point2R = -point2;
			right = new ValleLia.Math.Line(point2, point2R);
			ValleLia.Math.Point point2L = -point2;
			left = new ValleLia.Math.Line(point2, point2L);

			rotateMatrix = Matrix.RotationV(normal, -30);
			right.Rotate(rotateMatrix);
			symmetricMatrix = Matrix.RotationV(normal, 30);
			left.Rotate(symmetricMatrix);

			ValleLia.Math.Point point3 = points[3];
			right.Move(point3);
			ValleLia.Math.Point point2N = points[2];
			left.Move(point2N);

			line = new ValleLia.Math.Line();
			right.GetCrossPoint(left, ref line);
			ValleLia.Math.Point workPoint = points[2];
			ValleLia.Math.Point workPoint2 = workPoint - line.S;
			ValleLia.Math.Point farPoint2 = points[2] + workPoint2;
			ValleLia.Math.Point farPoint3 = points[3] + (points[3] - line.S);
			left = new ValleLia.Math.Line(farPoint3, farPoint2);
			// The polyline repeats the apex to close; the line named left is reused only to carry
			// the two base vertices.
			points.Clear();
			points.Add(line.S);
			points.Add(left.S);
			points.Add(left.E);
			points.Add(line.S);
			pl.Points.Add(points);

			list.Add(pl);

			// points now holds apex, base, base, apex, so the three midpoints are those of the two
			// sides from the apex and of the base.
			workPoint = points[1];
			points.Add((points[0] + workPoint) * 0.5);
			workPoint = points[2];
			points.Add((points[0] + workPoint) * 0.5);
			workPoint = points[2];
			points.Add((points[1] + workPoint) * 0.5);

			setPoint = points[0];
			for (index = 1; index < points.Count; index++)
			{
				ValleLia.Math.Point work2Point = points[index];
				if (point.Distance(setPoint) > point.Distance(work2Point))
				{
					setPoint = points[index];
				}
			}
			offset = setPoint - point;
			offset *= scale;
			offset *= matrix;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Same vertices as the drawn diamond; the first vertex is repeated to close the polyline,
		/// and that copy is also among the nearest-point candidates.
		/// </summary>
		private void AddDecorationExplodeOfDiamond(PrimitiveList list, PointArray points, ValleLia.Math.Point point, ref ValleLia.Math.Point offset, double scale, Matrix matrix)
		{
			int index;

			Polyline pl;
			pl = new Polyline();
			pl.PenColor = PenColor;
			pl.PenWidth = PenWidth;
			pl.PenPattern = PenPattern;
			ValleLia.Math.Point referencePoint = points[0];
			ValleLia.Math.Point hVector = points[1] - referencePoint;
			hVector = hVector.UnitVector();
			ValleLia.Math.Point point2 = points[0];
			ValleLia.Math.Point vVector2 = points[3] - point2;
			ValleLia.Math.Point vVector = vVector2.UnitVector();
			ValleLia.Math.Point normal = ValleLia.Math.Point.Cross(hVector, vVector);
			ValleLia.Math.Point vVectorD = -vVector;
			ValleLia.Math.Line line3 = new ValleLia.Math.Line(vVector, vVectorD);
			ValleLia.Math.Point vVectorR = -vVector;
			ValleLia.Math.Line line2 = new ValleLia.Math.Line(vVector, vVectorR);
			ValleLia.Math.Point vVectorRR = -vVector;
			ValleLia.Math.Line line1 = new ValleLia.Math.Line(vVector, vVectorRR);
			ValleLia.Math.Point vVectorL = -vVector;
			ValleLia.Math.Line line0 = new ValleLia.Math.Line(vVector, vVectorL);

			Matrix matrix3 = Matrix.RotationV(normal, 60);
			line3.Rotate(matrix3);
			Matrix matrix2 = Matrix.RotationV(normal, -60);
			line2.Rotate(matrix2);
			Matrix matrix1 = Matrix.RotationV(normal, 60);
			line1.Rotate(matrix1);
			Matrix matrix0 = Matrix.RotationV(normal, -60);
			line0.Rotate(matrix0);

			ValleLia.Math.Point point3 = points[0];
			line3.Move(point3);
			ValleLia.Math.Point point2b = points[1];
			line2.Move(point2b);
			ValleLia.Math.Point point1 = points[2];
			line1.Move(point1);
			ValleLia.Math.Point point0 = points[3];
			line0.Move(point0);

			points.Clear();
			ValleLia.Math.Line tempLine = new ValleLia.Math.Line();
			line3.GetCrossPoint(line2, ref tempLine);
			points.Add(tempLine.S);
			line2.GetCrossPoint(line1, ref tempLine);
			points.Add(tempLine.S);
			line1.GetCrossPoint(line0, ref tempLine);
			points.Add(tempLine.S);
			line0.GetCrossPoint(line3, ref tempLine);
			points.Add(tempLine.S);

			ValleLia.Math.Point temp = points[0];
			points.Add(temp);
			pl.Points.Add(points);
			list.Add(pl);

			ValleLia.Math.Point workPoint = points[1];
			ValleLia.Math.Point workPoint2 = (points[0] + workPoint) * 0.5;
			points.Add(workPoint2);
			workPoint = points[2];
			workPoint2 = (points[1] + workPoint) * 0.5;
			points.Add(workPoint2);
			workPoint = points[3];
			workPoint2 = (points[2] + workPoint) * 0.5;
			points.Add(workPoint2);
			workPoint = points[0];
			workPoint2 = (points[3] + workPoint) * 0.5;
			points.Add(workPoint2);
			ValleLia.Math.Point shortPoint = points[0];
			for (index = 1; index < points.Count; index++)
			{
				ValleLia.Math.Point work2Point = points[index];
				if (point.Distance(shortPoint) > point.Distance(work2Point))
				{
					shortPoint = points[index];
				}
			}
			offset = shortPoint - point;
			offset *= scale;
			offset *= matrix;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Wraps each cloud arc in an EllipseArc primitive with the text's pen.
		/// </summary>
		private void AddDecorationExplodeOfCloud(PrimitiveList list, IDrawingSurface drawingSurface)
		{
			EllipseArc ellipseArc;
			foreach (ValleLia.Math.EllipseArc arc in CreateDecorationOfCloud(drawingSurface))
			{
				ellipseArc = new EllipseArc();
				ellipseArc.PenColor = PenColor;
				ellipseArc.PenWidth = PenWidth;
				ellipseArc.PenPattern = PenPattern;
				ellipseArc.Shape = arc;
				list.Add(ellipseArc);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The radius is half of DecorationSize times standardScale/scale when standardScale is
		/// set, else divided by drawingSurfaceScale; example: size 10 with no standardScale and
		/// drawingSurfaceScale 0.01 gives 500.
		/// </summary>
		private void AddDecorationExplodeOfSizedCircle(PrimitiveList list, double drawingSurfaceScale, PointArray points, ValleLia.Math.Point point, ref ValleLia.Math.Point offset, double scale, Matrix matrix)
		{
			PointArray crossPoints;
			Circle circle = new Circle();
			circle.PenColor = PenColor;
			circle.PenWidth = PenWidth;
			circle.PenPattern = PenPattern;
			double linearValue;
			ValleLia.Math.Circle circleShape = new ValleLia.Math.Circle();

			circleShape.Center = (points[0] + points[2]) * 0.5;
			circleShape.Vector = points[1] - points[0]; circleShape.Vector.Normalize();
			circleShape.Normal = ValleLia.Math.Point.Cross(circleShape.Vector, ((points[3] - points[0]).UnitVector()));
			linearValue = standardScale;
			if (linearValue != 0.0)
			{
				circleShape.Radius = DecorationSize * 0.5 * (linearValue / scale);
			}
			else
			{
				circleShape.Radius = DecorationSize * 0.5 / drawingSurfaceScale;
			}
			circle.Shape = circleShape;
			list.Add(circle);

			crossPoints = circleShape.GetCrossPoint(circleShape.Center, point);

			if (crossPoints != null && crossPoints.Count > 0)
			{
				int index;

				ValleLia.Math.Point shortPoint = crossPoints[0];
				for (index = 1; index < crossPoints.Count; index++)
				{
					ValleLia.Math.Point work2Point = crossPoints[index];
					if (point.Distance(shortPoint) > point.Distance(work2Point))
					{
						shortPoint = crossPoints[index];
					}
				}
				offset = shortPoint - point;
				offset *= scale;
				offset *= matrix;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns the left/right margin in surface units: scaled by standardScale or
		/// 1/TransformScale under Scaling, then by TransformScale when a surface is given. Example:
		/// margin 1 at TransformScale 0.01 gives 1 with Scaling and standardScale 0, 0.5 with
		/// standardScale 50, and 0.01 without Scaling.
		/// </summary>
		private double GetLeftRightMargin(IDrawingSurface drawingSurface)
		{
			double lrMargin, scale;
			lrMargin = setting.LeftRightMargin;
			if (setting.Scaling)
			{
				double linearValue = 1.0;
				scale = standardScale;
				if (scale != 0.0)
				{
					linearValue = scale;
				}
				else if (drawingSurface != null)
				{
					linearValue = 1.0 / drawingSurface.TransformScale;
				}
				lrMargin = linearValue * lrMargin;
			}
			if (drawingSurface != null)
			{
				lrMargin = drawingSurface.TransformScale * lrMargin;
			}
			GC.KeepAlive(this);
			return lrMargin;
		}

		/// <summary>
		/// A new Text filled by Copy, so Clone and Copy share one definition of what is carried
		/// over.
		/// </summary>
		public override Primitive Clone()
		{
			Text text = new Text();
			text.Copy(this);
			return text;
		}

		/// <summary>
		/// Takes the base fields, then, for a Text source, its pen, placement, flags, setting,
		/// scale and offsets; Offsets is cloned, and the source's cached drawing data is taken over
		/// after the cache was cleared. A source that is not a Text gives only the base fields.
		/// </summary>
		public override void Copy(Primitive sourcePrimitive)
		{
			PointArray sourcePoints;

			base.Copy(sourcePrimitive);

			Text sourceText = sourcePrimitive as Text;
			if (sourceText != null)
			{
				PenColor = sourceText.PenColor;
				PenWidth = sourceText.PenWidth;
				PenPattern = sourceText.PenPattern;
				CGColor = sourceText.CGColor;

				Background = sourceText.Background;
				Decoration = sourceText.Decoration;
				TypeOfText = sourceText.TypeOfText;
				Point = sourceText.Point;
				Offset = sourceText.Offset;
				OffsetIsScaling = sourceText.OffsetIsScaling;
				HaveLine = sourceText.HaveLine;
				EnableUnderlineAdjust = sourceText.EnableUnderlineAdjust;
				MarkType = sourceText.MarkType;
				MarkSize = sourceText.MarkSize;
				Normal = sourceText.Normal;
				Vector = sourceText.Vector;
				setting = sourceText.setting;
				standardScale = sourceText.standardScale;
				drawingData = null;
				DecorationSize = sourceText.DecorationSize;
				DecorationNoneIsBasedOnFirstLine = sourceText.DecorationNoneIsBasedOnFirstLine;

				sourcePoints = sourceText.Offsets;
				if (sourcePoints != null)
				{
					Offsets = sourcePoints.Clone();
				}
				else
				{
					Offsets = null;
				}

				drawingData = sourceText.drawingData;
			}
		}

		/// <summary>
		/// Reads each field under key plus a fixed name; the flags come packed in the Bits1 and
		/// Bits2 bytes and are unpacked after all reads into the text and its setting, so a missing
		/// Bits key leaves its byte 0 and clears those flags.
		/// </summary>
		public override void Read(DictionaryReader reader, string key)
		{
			int count;
			PointArray pointArray;
			string s2;
			bool BasedOnFirstLine;
			bool Scaling;
			bool Vertical;
			bool Italic;
			bool Bold;
			ValleLia.Math.Point point;

			base.Read(reader, key);

			byte bit1 = 0;
			byte bit2 = 0;
			reader.ReadInt16(key + "PenColor", ref PenColor);
			reader.ReadInt16(key + "PenWidth", ref PenWidth);
			reader.ReadInt16(key + "PenPattern", ref PenPattern);
			// Without a stored CGColor, the pen colour's ARGB is taken from the application colour
			// table, or 0 when that index is not enabled.
			if (!reader.ReadUInt32(key + "CGColor", ref CGColor))
			{
				if (Application.Colors.IsEnableIndex(PenColor))
				{
					CGColor = (uint)Application.Colors[PenColor].Color.ToArgb();
				}
				else
				{
					CGColor = 0;
				}
			}
			reader.ReadEnum(key + "TypeOfText", ref TypeOfText);
			reader.ReadPoint(key + "Point", ref Point);
			reader.ReadPoint(key + "Offset", ref Offset);
			reader.ReadVector(key + "Normal", ref Normal);
			reader.ReadVector(key + "Vector", ref Vector);
			reader.ReadEnum(key + "Decoration", ref Decoration);
			reader.ReadEnum(key + "MarkType", ref MarkType);
			reader.ReadSingle(key + "MarkSizeLength", ref MarkSize.Length);
			reader.ReadSingle(key + "MarkSizeWidth", ref MarkSize.Width);
			reader.ReadSingle(key + "MarkSizeDiameter", ref MarkSize.Diameter);
			reader.ReadByte(key + "Bits1", ref bit1);

			reader.ReadString(key + "FamilyName", ref setting.FamilyName);
			reader.ReadInt32(key + "ScalingReviseNumber", ref setting.ScalingReviseNumber);
			reader.ReadDouble(key + "Size", ref setting.Size);
			reader.ReadDouble(key + "Magnification", ref setting.Magnification);
			reader.ReadDouble(key + "Space", ref setting.Space);
			reader.ReadDouble(key + "LineSpace", ref setting.LineSpace);
			reader.ReadDouble(key + "LeftRightMargin", ref setting.LeftRightMargin);
			reader.ReadDouble(key + "TopBottomMargin", ref setting.TopBottomMargin);
			reader.ReadEnum(key + "Position", ref setting.Position);
			reader.ReadEnum(key + "Fitting", ref setting.Fitting);
			reader.ReadString(key + "String", ref setting.String);
			reader.ReadByte(key + "Bits2", ref bit2);
			reader.ReadDouble(key + "StandardScale", ref standardScale);
			reader.ReadDouble(key + "DecorationSize", ref DecorationSize);

			s2 = key + "Offsets.";
			count = 0;
			// A stored count recreates the array and reads points keyed "Offsets." plus the index;
			// without a count Offsets is null. Offset is read on its own key, not taken from the
			// segments.
			if (reader.ReadInt32(s2 + "Count", ref count))
			{
				pointArray = new PointArray();
				Offsets = pointArray;
				pointArray.Capacity = count;
				point = new ValleLia.Math.Point();
				int index = 0;
				for (; index < count; index++)
				{
					reader.ReadPoint(s2 + index, ref point);
					Offsets.Add(point);
				}
			}
			else
			{
				Offsets = null;
			}

			// Bits1: 1 HaveLine, 2 OffsetIsScaling, 4 Background, 8
			// DecorationNoneIsBasedOnFirstLine, 16 EnableUnderlineAdjust.
			HaveLine = ((byte)(bit1 & 1)) != 0;
			OffsetIsScaling = ((byte)(bit1 & 2) >> 1) != 0;
			Background = ((byte)(bit1 & 4) >> 2) != 0;
			DecorationNoneIsBasedOnFirstLine = ((byte)(bit1 & 8) >> 3) != 0;
			EnableUnderlineAdjust = ((byte)(bit1 & 16) >> 4) != 0;

			// Bits2: 1 Bold, 2 Italic, 4 Vertical, 8 Scaling, 16 BasedOnFirstLine.
			Bold = ((byte)(bit2 & 1)) != 0;
			setting.Bold = Bold;
			Italic = ((byte)(bit2 & 2) >> 1) != 0;
			setting.Italic = Italic;
			Vertical = ((byte)(bit2 & 4) >> 2) != 0;
			setting.Vertical = Vertical;
			Scaling = ((byte)(bit2 & 8) >> 3) != 0;
			setting.Scaling = Scaling;
			BasedOnFirstLine = ((byte)(bit2 & 16) >> 4) != 0;
			setting.BasedOnFirstLine = BasedOnFirstLine;
		}

		/// <summary>
		/// Writes the same keys as Read, so a key added or renamed in one must be matched in the
		/// other.
		/// </summary>
		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);

			// Bits1 and Bits2 are packed as Read unpacks them.
			byte bit1 = 0;
			if (HaveLine) bit1 |= 1;
			if (OffsetIsScaling) bit1 |= 2;
			if (Background) bit1 |= 4;
			if (DecorationNoneIsBasedOnFirstLine) bit1 |= 8;
			if (EnableUnderlineAdjust) bit1 |= 16;
			byte bit2 = 0;
			if (setting.Bold) bit2 |= 1;
			if (setting.Italic) bit2 |= 2;
			if (setting.Vertical) bit2 |= 4;
			if (setting.Scaling) bit2 |= 8;
			if (setting.BasedOnFirstLine) bit2 |= 16;

			writer.WriteInt16(key + "PenColor", PenColor);
			writer.WriteInt16(key + "PenWidth", PenWidth);
			writer.WriteInt16(key + "PenPattern", PenPattern);
			writer.WriteUInt32(key + "CGColor", CGColor);
			writer.WriteEnum(key + "TypeOfText", TypeOfText);
			writer.WritePoint(key + "Point", Point);
			writer.WritePoint(key + "Offset", Offset);
			writer.WriteVector(key + "Normal", Normal);
			writer.WriteVector(key + "Vector", Vector);
			writer.WriteEnum(key + "Decoration", Decoration);
			writer.WriteEnum(key + "MarkType", MarkType);
			writer.WriteSingle(key + "MarkSizeLength", MarkSize.Length);
			writer.WriteSingle(key + "MarkSizeWidth", MarkSize.Width);
			writer.WriteSingle(key + "MarkSizeDiameter", MarkSize.Diameter);
			writer.WriteByte(key + "Bits1", bit1);

			writer.WriteString(key + "FamilyName", setting.FamilyName);
			writer.WriteInt32(key + "ScalingReviseNumber", setting.ScalingReviseNumber);
			writer.WriteDouble(key + "Size", setting.Size);
			writer.WriteDouble(key + "Magnification", setting.Magnification);
			writer.WriteDouble(key + "Space", setting.Space);
			writer.WriteDouble(key + "LineSpace", setting.LineSpace);
			writer.WriteDouble(key + "LeftRightMargin", setting.LeftRightMargin);
			writer.WriteDouble(key + "TopBottomMargin", setting.TopBottomMargin);
			writer.WriteEnum(key + "Position", setting.Position);
			writer.WriteEnum(key + "Fitting", setting.Fitting);
			writer.WriteString(key + "String", setting.String);
			writer.WriteByte(key + "Bits2", bit2);
			writer.WriteDouble(key + "StandardScale", standardScale);
			writer.WriteDouble(key + "DecorationSize", DecorationSize);

			// Offsets is written only when present; Read leaves it null when no count was saved.
			if (Offsets != null)
			{
				string s2 = key + "Offsets.";
				writer.WriteInt32(s2 + "Count", Offsets.Count);
				for (int index = 0; index < Offsets.Count; index++)
				{
					writer.WritePoint(s2 + index, Offsets[index]);
				}
			}
		}

		/// <summary>
		/// Text adds nothing to hidden-line entities.
		/// </summary>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
		}

		/// <summary>
		/// The leader line from the base point through each offset to the text, in model space
		/// with the offset rules of GetEdge (billboard offsets are in screen axes, scaling offsets
		/// in screen units). Empty when the text has no leader line.
		/// </summary>
		public PointArray GetLinePoints(IDrawingSurface drawingSurface)
		{
			// Each converted segment is added to a running point, so segments (1,0), (0,2) give
			// Point, Point+(1,0), Point+(1,2); GetOffsets gives at least one segment, so a leader
			// always has two or more points.
			PointArray points = new PointArray();
			if (!HaveLine)
			{
				return points;
			}
			PointArray offsets = GetOffsets();
			ValleLia.Math.Point point = this.Point;
			points.Add(point);
			for (int i = 0; i < offsets.Count; i++)
			{
				ValleLia.Math.Point offset = offsets[i];
				if (drawingSurface != null)
				{
					if (TypeOfText == DrawingType.Billboard)
					{
						offset *= drawingSurface.TransformReverseMatrix;
					}
					if (OffsetIsScaling)
					{
						offset /= drawingSurface.TransformScale;
					}
				}
				point += offset;
				points.Add(point);
			}
			GC.KeepAlive(this);
			return points;
		}

		/// <summary>
		/// After a mirror, the text keeps its reading direction: Vector and Normal go back to the
		/// given ones turned by rotateMatrix, while the position stays mirrored.
		/// </summary>
		private void TextLockRotate(Matrix rotateMatrix, ValleLia.Math.Point vector, ValleLia.Math.Point normal)
		{
			// The caller's matrix applies to the given axes, not the current ones; ReversePosition
			// passes the identity so the saved axes come back unchanged.
			Vector = vector * rotateMatrix;
			Normal = normal * rotateMatrix;
			drawingData = null;
		}

		/// <summary>
		/// The text, its decoration, its leader line and the mark at the leader's start, in
		/// surface coordinates. A decoration round the text cuts the leader at its outline.
		/// </summary>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			// Parts marked as not shown add nothing; hidden parts are still built, with Hide set
			// on each item.
			if (NoneShowPart)
			{
				return;
			}
			double viewScale = 1.0;
			Matrix matrix = Matrix.Identity;
			if (drawingSurface != null)
			{
				viewScale = drawingSurface.TransformScale;
				matrix = drawingSurface.TransformMatrix;
			}

			TextItem textItem = new TextItem();
			textItem.Hide = HideShowPart;
			textItem.PenColor = PenColor;
			textItem.Background = Background;
			textItem.AvoidUnderline = AvoidUnderline;
			textItem.AvoidUnderliningWidth = AvoidUnderliningWidth;
			textItem.AvoidOverline = AvoidOverline;
			textItem.AvoidOverliningWidth = AvoidOverliningWidth;
			textItem.AvoidFrontAndRearline = AvoidFrontAndRearline;

			// Billboard axes are already screen axes; plane axes turn with the view.
			ValleLia.Math.Point point = GetAlignmentPoint(drawingSurface) * matrix * viewScale;
			ValleLia.Math.Point xVector = Vector;
			ValleLia.Math.Point yVector = YVector;
			if (TypeOfText == DrawingType.Plane)
			{
				xVector *= matrix;
				yVector *= matrix;
			}
			textItem.Set(DrawingData, (System.Drawing.PointF)point, xVector, yVector, (float)viewScale, (float)standardScale);

			// Leader points come back in model space and are mapped into the same surface
			// coordinates as the text.
			PointArray linePoints = GetLinePoints(drawingSurface);
			for (int i = 0; i < linePoints.Count; i++)
			{
				linePoints[i] = linePoints[i] * matrix * viewScale;
			}
			// The leader's last segment runs from the point before the text; a decoration that
			// encloses the text moves its end onto the outline.
			int last = linePoints.Count - 1;
			// Example: leader Point, P1, P2 gives from P1 and offset P2 − P1. With no leader last
			// is −1, from is the anchor and offset is empty, and whatever a decoration writes into
			// offset is not used.
			ValleLia.Math.Point from = last > 0 ? linePoints[last - 1] : point;
			ValleLia.Math.Point offset = last > 0 ? linePoints[last] - from : ValleLia.Math.Point.Empty;
			// The corners are built once and handed to every corner-based decoration; decorations
			// outside the switch draw no outline and leave the leader end unchanged.
			PointArray box = CreateDecorationOfBox(drawingSurface);
			switch (Decoration)
			{
				case DecorationType.Underline:
					AddDecorationDrawItemsOfUnderline(textItem, box, GetLeftRightMargin(drawingSurface));
					break;
				case DecorationType.Box:
					AddDecorationDrawItemsOfBox(textItem, box);
					break;
				case DecorationType.Cloud:
					AddDecorationDrawItemsOfCloud(textItem, drawingSurface);
					break;
				case DecorationType.Circle:
					AddDecorationDrawItemsOfCircle(textItem, box, from, ref offset);
					break;
				case DecorationType.SizedCircle:
					AddDecorationDrawItemsOfSizedCircle(textItem, drawingSurface, box, from, ref offset);
					break;
				case DecorationType.Capsule:
					AddDecorationDrawItemsOfCapsule(textItem, box, from, ref offset);
					break;
				case DecorationType.Triangle:
					AddDecorationDrawItemsOfTriangle(textItem, box, from, ref offset);
					break;
				case DecorationType.Diamond:
					AddDecorationDrawItemsOfDiamond(textItem, box, from, ref offset);
					break;
			}
			drawEntity.AddTextItem(textItem);

			if (last > 0)
			{
				// The last leader point becomes from + offset, which is the outline point when a
				// decoration moved it and the original end otherwise.
				linePoints[last] = from + offset;
				GdiItem lineItem = new GdiItem();
				lineItem.Hide = HideShowPart;
				lineItem.PenColor = PenColor;
				lineItem.PenWidth = PenWidth;
				lineItem.PenPattern = PenPattern;
				lineItem.AddPolyline(linePoints, false);
				drawEntity.AddGdiItem(lineItem);

				// The mark sits on the base point and points back along the first segment; its
				// size is on paper unless the text has a standard scale.
				ValleLia.Drawing.EdgeMark.Size size = MarkSize;
				// With a standard scale the mark size is multiplied by viewScale × standardScale,
				// e.g. 0.01 × 100 = 1 at the scale the text was fixed for; without one it is used
				// as it is.
				if (standardScale != 0.0)
				{
					size.Scale((float)(viewScale * standardScale));
				}
				ValleLia.Math.Point markVector = (linePoints[0] - linePoints[1]).UnitVector();
				// The mark lies in the text's plane for Plane text and in the screen plane
				// otherwise, and is drawn with a null surface because its points are already
				// surface coordinates.
				ValleLia.Math.Point markNormal = TypeOfText == DrawingType.Plane ? Normal * matrix : ValleLia.Math.Point.ZVector;
				PrimitiveList marks = ExplodeEdgeMark(MarkType, ValleLia.Drawing.EdgeMark.Direction.Text, size, linePoints[0], markVector, markNormal, PenColor, PenWidth, PenPattern);
				for (int i = 0; i < marks.Count; i++)
				{
					marks[i].HideShowPart = HideShowPart;
					marks[i].AddDrawItemsToDrawEntity(drawEntity, null);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The text as a shading text item, with its leader line and mark. Billboard text is built
		/// round the origin and placed at the base point, so it keeps facing the viewer.
		/// </summary>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			// Hidden text is skipped entirely for shading, unlike the GDI path, which draws it
			// marked as hidden.
			if (NoneShowPart || HideShowPart)
			{
				return;
			}
			ShadingTextItem textItem = new ShadingTextItem();
			textItem.Color = CGColor;
			textItem.AlphaType = ShadingAlphaType;
			textItem.DrawingData = DrawingData;
			textItem.XVector = Vector;
			textItem.YVector = YVector;
			textItem.Scale = (float)createSettings.Scale;
			textItem.Vertical = setting.Vertical;

			ShadingLineItem lineItem = new ShadingLineItem();
			lineItem.Color = CGColor;
			lineItem.AlphaType = ShadingAlphaType;
			ShadingFaceItem faceItem = new ShadingFaceItem();
			faceItem.Color = CGColor;
			faceItem.AlphaType = ShadingAlphaType;

			PointArray linePoints = GetLinePoints(null);
			// Plane text is placed in model space at its anchor; the line and face items are added
			// even when there is no leader, empty in that case.
			if (TypeOfText == DrawingType.Plane)
			{
				textItem.Point = GetAlignmentPoint(null);
				shadingEntity.Add(textItem);
				if (linePoints.Count > 1)
				{
					lineItem.AddPrimitive(linePoints, false);
					SetEdgeMark(createSettings, faceItem, lineItem);
				}
				shadingEntity.Add(lineItem);
				shadingEntity.Add(faceItem);
			}
			else
			{
				// Billboard text is built relative to Point: leader points are shifted by −Point,
				// the text sits at Offset, and each item is added with Point as its billboard
				// origin; line and face items are added only when there is a leader.
				for (int i = 0; i < linePoints.Count; i++)
				{
					linePoints[i] = linePoints[i] - Point;
				}
				textItem.Point = Offset;
				shadingEntity.AddBillboard(textItem, Point);
				if (linePoints.Count > 1)
				{
					lineItem.AddPrimitive(linePoints, false);
					SetEdgeMark(createSettings, faceItem, lineItem);
					shadingEntity.AddBillboard(lineItem, Point);
					shadingEntity.AddBillboard(faceItem, Point);
				}
			}
			GC.KeepAlive(this);
		}


		/// <summary>
		/// 2D分離: the text is kept whole (a copy) when its box lies inside the range or crosses it,
		/// unless it is hidden or the run is paint-only; a text wholly outside gives an empty list.
		/// </summary>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
		{
			PrimitiveList result = new PrimitiveList();
			// The box tested is the model-space bounding box built without a surface.
			ValleLia.Math.Rectangle.ContainsRes contains = explode2DSettings.Range.Contains3D(GetBoundingBox());
			if ((contains == ValleLia.Math.Rectangle.ContainsRes.InSide || contains == ValleLia.Math.Rectangle.ContainsRes.OnLine)
				&& !NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly)
			{
				result.Add(Clone());
			}
			GC.KeepAlive(this);
			return result;
		}

		public override PrimitiveList CuttingForExplode2D(Explode2DSettings explode2DSettings, PointArray cuttingPoints)
		{
			// Delegates to DeleteRange with inside set, so the text is returned whole or not at
			// all.
			return DeleteRange(cuttingPoints, true);
		}

		public override PrimitiveList DeleteRange(PointArray rangePoints, [MarshalAs(UnmanagedType.U1)] bool inside)
		{
			// Text is never cut: its model-space outline is tested as a closed polyline, and if
			// that test leaves any piece a whole clone of the text is returned, otherwise an empty
			// list.
			Polyline pl = new Polyline();
			pl.PenColor = PenColor;
			pl.PenWidth = PenWidth;
			pl.PenPattern = PenPattern;
			pl.CGColor = CGColor;
			pl.Closed = true;

			ValleLia.Math.Point[] points;
			PrimitiveList resultList;

			points = GetEdge(null, 0.0);
			pl.Points.Add(points);

			resultList = new PrimitiveList();
			if (pl.DeleteRange(rangePoints, inside).Count > 0)
			{
				Primitive prim = Clone();
				resultList.Add(prim);
			}
			GC.KeepAlive(this);
			return resultList;
		}

		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
		{
			ValleLia.Math.Point[] points;
			// Ten snap points: the base point, the four corners, the four edge midpoints and the
			// middle of diagonal 0–2.
			searchPoints.AddPrimitivePoint(Point, drawingSurface);
			points = GetEdge(drawingSurface, 0.0);
			searchPoints.AddPrimitivePoint(points[0], drawingSurface);
			searchPoints.AddPrimitivePoint(points[1], drawingSurface);
			searchPoints.AddPrimitivePoint(points[2], drawingSurface);
			searchPoints.AddPrimitivePoint(points[3], drawingSurface);

			ValleLia.Math.Point center;
			center = (points[2] + points[3]) * 0.5;
			searchPoints.AddPrimitivePoint(center, drawingSurface);
			center = (points[0] + points[1]) * 0.5;
			searchPoints.AddPrimitivePoint(center, drawingSurface);
			center = (points[0] + points[3]) * 0.5;
			searchPoints.AddPrimitivePoint(center, drawingSurface);
			center = (points[1] + points[2]) * 0.5;
			searchPoints.AddPrimitivePoint(center, drawingSurface);
			center = (points[0] + points[2]) * 0.5;
			searchPoints.AddPrimitivePoint(center, drawingSurface);
			GC.KeepAlive(this);
		}
		public override void Move(ValleLia.Math.Point vector)
		{
			// Only Point moves; the offsets are relative to it, so the leader and text follow.
			Point += vector;
			GC.KeepAlive(this);
		}
		public override void Rotate(Matrix mat)
		{
			// Position and offsets turn with the matrix, but only Plane text turns its axes; other
			// types keep their stored axes.
			Point *= mat;
			if (Offsets != null)
			{
				Offsets *= mat;
				ValleLia.Math.Point point = Offsets.GetTotalPoint();
				Offset = point;
			}
			else
			{
				Offset *= mat;
			}
			if (TypeOfText == DrawingType.Plane)
			{
				Normal *= mat;
				Vector *= mat;
			}
			GC.KeepAlive(this);
		}
		public override void Scale(double scaleX, double scaleY, double scaleZ)
		{
			// Non-uniform scaling moves the base point and offsets only; the font setting and
			// DecorationSize stay as they are, though the drawing data is still dropped.
			drawingData = null;
			Point.Scale(scaleX, scaleY, scaleZ);
			if (Offsets != null)
			{
				Offsets.Scale(scaleX, scaleY, scaleZ);
				ValleLia.Math.Point point = Offsets.GetTotalPoint();
				Offset = point;
			}
			else
			{
				Offset.Scale(scaleX, scaleY, scaleZ);
			}
			GC.KeepAlive(this);
		}
		public override void Scale(double scale)
		{
			// Uniform scaling also scales the font setting and DecorationSize, and scales offsets
			// in screen units too, unlike ScaleExcludingOffsetIsScaling.
			setting.Scale(scale);
			drawingData = null;
			Point *= scale;
			if (Offsets != null)
			{
				Offsets *= scale;
				ValleLia.Math.Point point = Offsets.GetTotalPoint();
				Offset = point;
			}
			else
			{
				Offset *= scale;
			}
			DecorationSize *= scale;
		}
		public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
		{
			Point.Reverse(x, y, z);
			if (Offsets != null)
			{
				Offsets.Reverse(x, y, z);
				ValleLia.Math.Point point = Offsets.GetTotalPoint();
				Offset = point;
			}
			else
			{
				Offset.Reverse(x, y, z);
			}
			// Normal is rebuilt as the cross product of the mirrored axes, so for unit
			// perpendicular axes YVector (Normal × Vector) comes out as the mirrored up axis
			// again.
			if (TypeOfText == DrawingType.Plane)
			{
				ValleLia.Math.Point yVector = YVector;
				Vector.Reverse(x, y, z);
				yVector.Reverse(x, y, z);
				ValleLia.Math.Point normal = ValleLia.Math.Point.Cross(Vector, yVector);
				Normal = normal;
			}
			GC.KeepAlive(this);
		}

		public Box GetBoundingBox(IDrawingSurface drawingSurface, double shadingScale)
		{
			ValleLia.Math.Point[] points;
			Box box;
			ValleLia.Math.Point center;
			// A flat box over GetEdge's corners: width along edge 0–1, height along 0–3, centre at
			// the middle of diagonal 0–2, and the stored axes, mapped back to model space for
			// billboard text when a surface is given.
			points = GetEdge(drawingSurface, shadingScale);

			box = new Box();
			box.Width = points[0].Distance(points[1]);
			box.Height = points[0].Distance(points[3]);
			box.Depth = 0.0;
			center = (points[0] + points[2]) * 0.5;
			box.Center = center;
			box.Normal = Normal;
			box.Vector = Vector;

			if (TypeOfText == DrawingType.Billboard && drawingSurface != null)
			{
				box.Normal *= drawingSurface.TransformReverseMatrix;
				box.Vector *= drawingSurface.TransformReverseMatrix;
			}
			GC.KeepAlive(this);
			return box;
		}
		public Box GetBoundingBox(IDrawingSurface drawingSurface)
		{
			// With no surface the box is in model space and the offsets are used unconverted.
			return GetBoundingBox(drawingSurface, 0.0);
		}

		public override Box GetBoundingBox()
		{
			return GetBoundingBox(null, 0.0);
		}

		public override RectangleF GetDrawRange(IDrawingSurface drawingSurface)
		{
			ValleLia.Math.Point[] points;
			int index;
			IEnumerator pointEnumerator;
			double width, height;
			IDisposable disposable;

			// Corners are taken to device coordinates with TransformMatrix, TransformScale and
			// TransformOffset and reduced to their minimum and maximum; leader points go through
			// the same mapping, so the range covers the leader as well. Decoration outlines are
			// not included.
			points = GetEdge(drawingSurface, 0.0);
			if (drawingSurface != null)
			{
				index = 0;
				do
				{
					points[index] *= drawingSurface.TransformMatrix;
					points[index] *= drawingSurface.TransformScale;
					points[index] += drawingSurface.TransformOffset;
					++index;
				} while (index < 4);
			}

			ValleLia.Math.Point minimumPoint;
			ValleLia.Math.Point maximumPoint;
			minimumPoint = points[0];
			maximumPoint = points[0];
			index = 1;
			do
			{
				minimumPoint.Minimize(points[index]);
				maximumPoint.Maximize(points[index]);
				++index;
			} while (index < 4);

			// The enumerator is disposed in finally when it is disposable, as a foreach would do.
			pointEnumerator = GetLinePoints(drawingSurface).GetEnumerator();
			try
			{
				while (pointEnumerator.MoveNext())
				{
					ValleLia.Math.Point workPoint = (ValleLia.Math.Point)pointEnumerator.Current;
					workPoint *= drawingSurface.TransformMatrix;
					workPoint *= drawingSurface.TransformScale;
					workPoint += drawingSurface.TransformOffset;
					minimumPoint.Minimize(workPoint);
					maximumPoint.Maximize(workPoint);
				}
			}
			finally
			{
				disposable = pointEnumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			height = minimumPoint.Y;
			width = minimumPoint.X;

			RectangleF productRect = new RectangleF(
				(float)width,
				(float)height,
				(float)(maximumPoint.X - width),
				(float)(maximumPoint.Y - height));
			GC.KeepAlive(this);
			return productRect;
		}

		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			// The keys that SetParameter reads, the offsets as "Offsets0", "Offsets1" and so on.
			parameter.SetValue(targetName + "PenColor", PenColor);
			parameter.SetValue(targetName + "PenWidth", PenWidth);
			parameter.SetValue(targetName + "PenPattern", PenPattern);
			parameter.SetValue(targetName + "CGColor", CGColor);
			parameter.SetValue(targetName + "FamilyName", setting.FamilyName);
			parameter.SetValue(targetName + "Bold", setting.Bold);
			parameter.SetValue(targetName + "Italic", setting.Italic);
			parameter.SetValue(targetName + "Vertical", setting.Vertical);
			parameter.SetValue(targetName + "Scaling", setting.Scaling);
			parameter.SetValue(targetName + "ScalingReviseNumber", setting.ScalingReviseNumber);
			parameter.SetValue(targetName + "StandardScale", standardScale);
			parameter.SetValue(targetName + "Size", setting.Size);
			parameter.SetValue(targetName + "Magnification", setting.Magnification);
			parameter.SetValue(targetName + "Space", setting.Space);
			parameter.SetValue(targetName + "LineSpace", setting.LineSpace);
			parameter.SetValue(targetName + "LeftRightMargin", setting.LeftRightMargin);
			parameter.SetValue(targetName + "TopBottomMargin", setting.TopBottomMargin);
			parameter.SetValue(targetName + "BasedOnFirstLine", setting.BasedOnFirstLine);
			parameter.SetValue(targetName + "Position", setting.Position);
			parameter.SetValue(targetName + "Fitting", setting.Fitting);
			parameter.SetValue(targetName + "String", setting.String);
			parameter.SetValue(targetName + "TypeOfText", TypeOfText);
			parameter.SetValue(targetName + "Point", Point);
			parameter.SetValue(targetName + "Offset", Offset);
			parameter.SetValue(targetName + "Normal", Normal);
			parameter.SetValue(targetName + "Vector", Vector);
			parameter.SetValue(targetName + "Decoration", Decoration);
			parameter.SetValue(targetName + "OffsetIsScaling", OffsetIsScaling);
			parameter.SetValue(targetName + "Background", Background);
			parameter.SetValue(targetName + "MarkType", MarkType);
			parameter.SetValue(targetName + "MarkSizeLength", MarkSize.Length);
			parameter.SetValue(targetName + "MarkSizeWidth", MarkSize.Width);
			parameter.SetValue(targetName + "MarkSizeDiameter", MarkSize.Diameter);
			parameter.SetValue(targetName + "DecorationSize", DecorationSize);
			parameter.SetValue(targetName + "DecorationNoneIsBasedOnFirstLine", DecorationNoneIsBasedOnFirstLine);
			// Offsets are written only when the array exists, one key per segment; Offset itself
			// goes under its own key above.
			if (Offsets != null)
			{
				for (int index = 0; index < Offsets.Count; index++)
				{
					parameter.SetValue(targetName + "Offsets" + index.ToString(), Offsets[index]);
				}
			}
		}

		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			parameter.GetValue(targetName + "PenColor", ref PenColor);
			parameter.GetValue(targetName + "PenWidth", ref PenWidth);
			parameter.GetValue(targetName + "PenPattern", ref PenPattern);

			parameter.GetValue(targetName + "CGColor", ref CGColor);
			parameter.GetValue(targetName + "FamilyName", ref setting.FamilyName);
			parameter.GetValue(targetName + "Bold", ref setting.Bold);
			parameter.GetValue(targetName + "Italic", ref setting.Italic);
			parameter.GetValue(targetName + "Vertical", ref setting.Vertical);
			parameter.GetValue(targetName + "Scaling", ref setting.Scaling);
			parameter.GetValue(targetName + "ScalingReviseNumber", ref setting.ScalingReviseNumber);
			parameter.GetValue(targetName + "StandardScale", ref standardScale);
			parameter.GetValue(targetName + "Size", ref setting.Size);
			parameter.GetValue(targetName + "Magnification", ref setting.Magnification);
			parameter.GetValue(targetName + "Space", ref setting.Space);
			parameter.GetValue(targetName + "LineSpace", ref setting.LineSpace);
			parameter.GetValue(targetName + "LeftRightMargin", ref setting.LeftRightMargin);
			parameter.GetValue(targetName + "TopBottomMargin", ref setting.TopBottomMargin);
			parameter.GetValue(targetName + "BasedOnFirstLine", ref setting.BasedOnFirstLine);
			parameter.GetValue(targetName + "Position", ref setting.Position);
			parameter.GetValue(targetName + "Fitting", ref setting.Fitting);
			parameter.GetValue(targetName + "String", ref setting.String);
			parameter.GetValue(targetName + "TypeOfText", ref TypeOfText);			
			parameter.GetValue(targetName + "Point", ref Point);
			parameter.GetValue(targetName + "Offset", ref Offset);
			parameter.GetValue(targetName + "Normal", ref Normal);
			parameter.GetValue(targetName + "Vector", ref Vector);
			parameter.GetValue(targetName + "Decoration", ref Decoration);
			parameter.GetValue(targetName + "OffsetIsScaling", ref OffsetIsScaling);			
			parameter.GetValue(targetName + "Background", ref Background);			
			parameter.GetValue(targetName + "MarkType", ref MarkType);
			parameter.GetValue(targetName + "MarkSizeLength", ref MarkSize.Length);
			parameter.GetValue(targetName + "MarkSizeWidth", ref MarkSize.Width);
			parameter.GetValue(targetName + "MarkSizeDiameter", ref MarkSize.Diameter);
			parameter.GetValue(targetName + "DecorationSize", ref DecorationSize);
			parameter.GetValue(targetName + "DecorationNoneIsBasedOnFirstLine", ref DecorationNoneIsBasedOnFirstLine);
			// Offsets are only overwritten, never created or resized: entries are filled from
			// "Offsets0" upward until a key is missing or the array is full.
			if (Offsets != null)
			{
				int index;
				string sourceString, destinationString;
				int argsValue;
				ValleLia.Math.Point offset;

				index = 0;
				offset = new ValleLia.Math.Point();
				argsValue = 0;
				destinationString = "Offsets";
				if (parameter.GetValue(targetName + destinationString + argsValue.ToString(), ref offset))
				{
					while (index < Offsets.Count)
					{
						Offsets[index] = offset;
						++index;
						argsValue = index;
						sourceString = "Offsets";
						if (parameter.GetValue(targetName + sourceString + argsValue.ToString(), ref offset) == false)
						{
							break;
						}
					}
				}
			}
			// The layout is rebuilt on next use from the values just read.
			drawingData = null;
		}

		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
			// Only the base point is exposed as a parametric point.
			parameter.SetValue(targetName + "Point", Point);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Text exposes no axis parameters.
		/// </summary>
		public override void GetParametricAxisParameter(ValleLia.Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
		}

		public override short GetPenColor()
		{
			return PenColor;
		}
		public override short GetPenWidth()
		{
			return PenWidth;
		}
		public override short GetPenPattern()
		{
			return PenPattern;
		}
		/// <summary>
		/// Text has no hatch: the hatch getters return zero and the hatch setters ignore their
		/// input.
		/// </summary>
		public override short GetHatchStyle()
		{
			return 0;
		}
		public override float GetHatchPitch()
		{
			return 0f;
		}
		public override short GetHatchWidth()
		{
			return (short)0;
		}
		public override uint GetCGColor()
		{
			return CGColor;
		}
		public override void SetPenColor(short penColor)
		{
			PenColor = penColor;
		}
		public override void SetPenWidth(short penWidth)
		{
			PenWidth = penWidth;
		}
		public override void SetPenPattern(short penPattern)
		{
			PenPattern = penPattern;
		}
		public override void SetHatchStyle(short hatchStyle)
		{
		}
		public override void SetHatchPitch(float hatchPitch)
		{
		}
		public override void SetHatchWidth(short hatchWidth)
		{
		}
		public override void SetCGColor(uint cgColor)
		{
			CGColor = cgColor;
		}
		public override ValleLia.Math.Point GetBasePoint()
		{
			return Point;
		}

		/// <summary>
		/// Two texts are near when their strings are equal, their base points agree in X and Y
		/// within epsilonPoint (Z is not compared), and Normal and Vector pass IsParallel within
		/// epsilonAngle; epsilonSize, pens, offsets and decoration are not compared, and a
		/// primitive that is not a Text never matches.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNear(Primitive primitive, double epsilonPoint, double epsilonAngle, double epsilonSize)
		{
			Text otherText;

			otherText = primitive as Text;
			if (otherText == null) return false;
			if (setting.String != otherText.setting.String)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Point.IsNearXY(otherText.Point, epsilonPoint))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!ValleLia.Math.Point.IsParallel(Normal, otherText.Normal, epsilonAngle))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!ValleLia.Math.Point.IsParallel(Vector, otherText.Vector, epsilonAngle))
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Uses one tolerance for position and angle alike.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNear(Primitive primitive, double epsilon)
		{
			return IsNear(primitive, epsilon, epsilon, epsilon);
		}

		/// <summary>
		/// For overlap detection the near test runs with 0.001 for every tolerance, and the
		/// character width and height of both layouts must also match; reading DrawingData builds
		/// either layout if it is not cached.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNearPrimitiveForOverlapEntity(Primitive prim)
		{
			const double epsilon = 0.001;
			Text targetText;
			float targetWidth, targetHeight;

			if (IsNear(prim, epsilon, epsilon, epsilon) == false)
			{
				return false;
			}
			targetText = prim as Text;
			if (targetText == null)
			{
				return false;
			}
			targetWidth = targetText.DrawingData.CharacterWidth;
			if (Calc.IsNearValue(DrawingData.CharacterWidth, targetWidth) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			targetHeight = targetText.DrawingData.CharacterHeight;
			if (Calc.IsNearValue(DrawingData.CharacterHeight, targetHeight) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}
	}
}
