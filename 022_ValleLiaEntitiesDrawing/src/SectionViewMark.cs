/*
 * Models a section-view mark in the XY plane: two mirrored arrow polylines and two labels placed
 * either side of a base point along a direction vector, spaced by a horizontal distance. All
 * geometry is computed on demand from the stored base point, vector and sizes plus four
 * per-viewport offset dictionaries, with sizes divided by the drawing surface's TransformScale.
 * GetPrimitives feeds drawing, export, bounding box and primitive-list output, and returns an
 * empty list for a surface whose transform does not map the Z normal to Z near 1. Trackers built
 * in CreateTrackers carry names that ModifyOnPlane matches to write the offset dictionaries, which
 * Copy, Read, Write, ReplacedEntityID and CopyViewportInfo all carry along. Label text comes from
 * an explicit string or is derived from the target viewport's name.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;
using Line = ValleLia.Math.Line;
using DrawingType = ValleLia.Primitives.Text.DrawingType;
using TextSetting = ValleLia.Drawing.Text.Setting;
using Alignment = ValleLia.Drawing.Text.Alignment;

namespace ValleLia.Entities.Drawing
{
	/// <summary>
	/// 断面表示記号
	/// </summary>
	[Serializable]
	public partial class SectionViewMark: CommonEntity, IModifyOnPlane, IModifyPieceRotate, ICreatePrimitiveList
	{
		/// <summary>
		/// 指定点
		/// </summary>
		private Point basePoint;

		/// <summary>
		/// 方向
		/// </summary>
		private Point vector;

		/// <summary>
		/// 図寸法（水平方向）
		/// </summary>
		private double distanceOfHorizon;

		/// <summary>
		/// 図寸法（垂直方向）
		/// </summary>
		private double distanceOfVertical;

		/// <summary>
		/// 長さ
		/// </summary>
		private double markLength;

		/// <summary>
		/// 矢印の幅
		/// </summary>
		private double markArrowW;

		/// <summary>
		/// 矢印の長さ
		/// </summary>
		private double markArrowL;

		/// <summary>
		/// 表示色
		/// </summary>
		private short penColor;

		/// <summary>
		/// 線の太さ
		/// </summary>
		private short penWidth;

		/// <summary>
		/// 線のパターン
		/// </summary>
		private short penPattern;

		/// <summary>
		/// 書体
		/// </summary>
		private string textFamilyName;

		/// <summary>
		/// サイズ
		/// </summary>
		private double textSize;

		/// <summary>
		/// 倍率
		/// </summary>
		private double textMagnification;

		/// <summary>
		/// 文字間隔
		/// </summary>
		private double textSpace;

		/// <summary>
		/// 太字
		/// </summary>
		private bool textBold;

		/// <summary>
		/// 斜体
		/// </summary>
		private bool textItalic;

		/// <summary>
		/// 下引き
		/// </summary>
		private bool textBackground;

		/// <summary>
		/// テキスト種類
		/// </summary>
		private DrawingType textType;

		/// <summary>
		/// 角度
		/// </summary>
		private double textAngle;

		/// <summary>
		/// 対象ビューポートID
		/// </summary>
		private uint targetViewportID;

		/// <summary>
		/// 対象ビューポート名称
		/// </summary>
		private string targetViewportName;

		/// <summary>
		/// 文字列
		/// </summary>
		private string textString;

		/// <summary>
		/// 寸法線のオフセットの辞書（左側）
		///  ビューポートIDの昇順で寸法値の点オフセットの辞書
		/// </summary>
		private Dictionary<uint, Point2D> markOffsetsL;

		/// <summary>
		/// 寸法線のオフセットの辞書（右側）
		/// ビューポートIDの昇順で寸法値の点オフセットの辞書
		/// </summary>
		private Dictionary<uint, Point2D> markOffsetsR;

		/// <summary>
		/// 文字のオフセットの辞書（左側）
		/// ビューポートIDの昇順で寸法値の点オフセットの辞書
		/// </summary>
		private Dictionary<uint, Point2D> textOffsetsL;

		/// <summary>
		/// 文字のオフセットの辞書（右側）
		/// ビューポートIDの昇順で寸法値の点オフセットの辞書
		/// </summary>
		private Dictionary<uint, Point2D> textOffsetsR;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SectionViewMark()
		{
			// All four offset dictionaries are keyed by viewport ID and must exist before Copy,
			// Read or ModifyOnPlane run, because those fill them in place. Mark offsets hold X
			// along Vector (positive moves the point away from BasePoint) and Y along YVector,
			// unscaled; text offsets use the same axes but are stored multiplied by the surface
			// TransformScale. Other fields keep their type defaults until set.
			this.markOffsetsL = new Dictionary<uint, Point2D>();
			this.markOffsetsR = new Dictionary<uint, Point2D>();
			this.textOffsetsL = new Dictionary<uint, Point2D>();
			this.textOffsetsR = new Dictionary<uint, Point2D>();
		}

		#region プロパティ

		/// <summary>
		/// 指定点
		/// </summary>
		public override Point BasePoint
		{
			get { return this.basePoint; }
			set
			{
				// Every setter here follows one pattern: an equal value returns early, otherwise
				// Backup runs before the field is overwritten, so Backup is called only for a real
				// change and always before the old value is lost.
				if (this.basePoint == value) { return; }
				this.Backup();

				this.basePoint = value;
			}
		}

		/// <summary>
		/// 法線ベクトル
		/// </summary>
		public Point Normal
		{
			// Always the Z unit vector, so the mark lies in planes perpendicular to Z;
			// GetPrimitives and CreateTrackers push this normal through the surface transform to
			// decide whether to produce anything.
			get { return Point.ZVector; }
		}

		/// <summary>
		/// 方向
		/// </summary>
		public Point Vector
		{
			get { return this.vector; }
			set
			{
				if (this.vector == value) { return; }
				this.Backup();

				this.vector = value;
			}
		}

		/// <summary>
		/// 垂直面ベクトル
		/// </summary>
		public Point YVector
		{
			get
			{
				// Perpendicular to Vector within the mark's plane, from Point.Cross of Normal and
				// Vector made unit length; offset Y components, the top ticks and the label
				// spacing are all measured along it.
				Point vector = this.Vector;
				Point cross = Point.Cross(this.Normal, vector);
				Point yVector = cross.UnitVector();
				return yVector;
			}
		}

		/// <summary>
		/// 図寸法（水平方向）
		/// </summary>
		public double DistanceOfHorizon
		{
			get { return this.distanceOfHorizon; }
			set
			{
				if (this.distanceOfHorizon == value) { return; }
				this.Backup();

				this.distanceOfHorizon = value;
			}
		}

		/// <summary>
		/// 図寸法（垂直方向）
		/// </summary>
		public double DistanceOfVertical
		{
			get { return this.distanceOfVertical; }
			set
			{
				if (this.distanceOfVertical == value) { return; }
				this.Backup();

				this.distanceOfVertical = value;
			}
		}

		/// <summary>
		/// 長さ
		/// </summary>
		public double MarkLength
		{
			get { return this.markLength; }
			set
			{
				// Rounded with Calc.RoundEntity before the equality test, so a value that rounds
				// to the current length counts as unchanged and does not trigger Backup;
				// MarkArrowW, MarkArrowL and TextAngle do the same.
				value = Calc.RoundEntity(value);
				if (this.markLength == value) { return; }
				this.Backup();

				this.markLength = value;
			}
		}

		/// <summary>
		/// 矢印の幅
		/// </summary>
		public double MarkArrowW
		{
			get { return this.markArrowW; }
			set
			{
				value = Calc.RoundEntity(value);
				if (this.markArrowW == value) { return; }
				this.Backup();

				this.markArrowW = value;
			}
		}

		/// <summary>
		/// 矢印の長さ
		/// </summary>
		public double MarkArrowL
		{
			get { return this.markArrowL; }
			set
			{
				value = Calc.RoundEntity(value);
				if (this.markArrowL == value) { return; }
				this.Backup();

				this.markArrowL = value;
			}
		}

		/// <summary>
		/// 表示色
		/// </summary>
		public override short PenColor
		{
			get { return this.penColor; }
			set
			{
				if (this.penColor == value) { return; }
				this.Backup();

				this.penColor = value;
			}
		}

		/// <summary>
		/// 線の太さ
		/// </summary>
		public override short PenWidth
		{
			get { return this.penWidth; }
			set
			{
				if (this.penWidth == value) { return; }
				this.Backup();

				this.penWidth = value;
			}
		}

		/// <summary>
		/// 線のパターン
		/// </summary>
		public override short PenPattern
		{
			get { return this.penPattern; }
			set
			{
				if (this.penPattern == value) { return; }
				this.Backup();

				this.penPattern = value;
			}
		}

		/// <summary>
		/// 書体
		/// </summary>
		public string TextFamilyName
		{
			get { return this.textFamilyName; }
			set
			{
				if (this.textFamilyName == value) { return; }
				this.Backup();

				this.textFamilyName = value;
			}
		}

		/// <summary>
		/// サイズ
		/// </summary>
		public double TextSize
		{
			get { return this.textSize; }
			set
			{
				if (this.textSize == value) { return; }
				this.Backup();

				this.textSize = value;
			}
		}

		/// <summary>
		/// 倍率
		/// </summary>
		public double TextMagnification
		{
			get { return this.textMagnification; }
			set
			{
				if (this.textMagnification == value) { return; }
				this.Backup();

				this.textMagnification = value;
			}
		}

		/// <summary>
		/// 文字間隔
		/// </summary>
		public double TextSpace
		{
			get { return this.textSpace; }
			set
			{
				if (this.textSpace == value) { return; }
				this.Backup();

				this.textSpace = value;
			}
		}

		/// <summary>
		/// 太字
		/// </summary>
		public bool TextBold
		{
			get { return this.textBold; }
			set
			{
				if (this.textBold == value) { return; }
				this.Backup();

				this.textBold = value;
			}
		}

		/// <summary>
		/// 斜体
		/// </summary>
		public bool TextItalic
		{
			get { return this.textItalic; }
			set
			{
				if (this.textItalic == value) { return; }
				this.Backup();

				this.textItalic = value;
			}
		}

		/// <summary>
		/// 下引き
		/// </summary>
		public bool TextBackground
		{
			get { return this.textBackground; }
			set
			{
				if (this.textBackground == value) { return; }
				this.Backup();

				this.textBackground = value;
			}
		}

		/// <summary>
		/// テキスト種類
		/// </summary>
		public DrawingType TextType
		{
			get { return this.textType; }
			set
			{
				if (this.textType == value) { return; }
				this.Backup();

				this.textType = value;
			}
		}

		/// <summary>
		/// 角度
		/// </summary>
		public double TextAngle
		{
			get { return this.textAngle; }
			set
			{
				// ModifyPieceRotate adds rotation deltas through this setter, so every accumulated
				// angle is rounded as well.
				value = Calc.RoundEntity(value);
				if (this.textAngle == value) { return; }
				this.Backup();

				this.textAngle = value;
			}
		}

		/// <summary>
		/// 対象ビューポートID
		/// </summary>
		public uint TargetViewportID
		{
			get { return this.targetViewportID; }
			set
			{
				if (this.targetViewportID == value) { return; }
				this.Backup();

				this.targetViewportID = value;
			}
		}

		/// <summary>
		/// 対象ビューポート名称
		/// </summary>
		public string TargetViewportName
		{
			get { return this.targetViewportName; }
			set
			{
				if (this.targetViewportName == value) { return; }
				this.Backup();

				this.targetViewportName = value;
			}
		}

		/// <summary>
		/// 表示文字列
		/// </summary>
		public string TextString
		{
			get
			{
				// An explicit textString wins; otherwise the label is built from the left and
				// right parts parsed out of TargetViewportName, joined with '-', and only when
				// both parts are non-empty. A viewport named "Part A-B" gives "A-B"; "Part A"
				// gives an empty string.
				if (!string.IsNullOrEmpty(this.textString)) { return this.textString; }

				string left = this.TextStringL;
				string right = this.TextStringR;

				if (!string.IsNullOrEmpty(left) && !string.IsNullOrEmpty(right))
				{
					string s = left + "-" + right;
					return s;
				}
				return "";
			}
			set
			{
				if (this.textString == value) { return; }
				this.Backup();

				this.textString = value;
			}
		}

		/// <summary>
		/// 左側の表示文字列
		/// </summary>
		public string TextStringL
		{
			get
			{
				// With an explicit string set, its own text before the first '-' (after the last
				// space) becomes the left label, so "C-D" gives "C", and an explicit string with
				// no '-' gives an empty left label even though TextString shows the whole string.
				if (!string.IsNullOrEmpty(this.textString)) { return SectionViewMark.GetAutoTextStringL(this.textString); }

				return SectionViewMark.GetAutoTextStringL(this.TargetViewportName);
			}
		}

		/// <summary>
		/// 右側の表示文字列
		/// </summary>
		public string TextStringR
		{
			get
			{
				// Takes the part after the last '-' instead, so an explicit "C-D" gives "D" on the
				// right.
				if (!string.IsNullOrEmpty(this.textString)) { return SectionViewMark.GetAutoTextStringR(this.textString); }

				return SectionViewMark.GetAutoTextStringR(this.TargetViewportName);
			}
		}

		/// <summary>
		/// 対象ビューポートを取得する
		/// </summary>
		public ValleLia.Drawing.Viewport TargetViewport
		{
			get
			{
				// Looked up by targetViewportID in the owning Database's Viewports collection, so
				// this needs Database to be set.
				ValleLia.Drawing.Viewport tv = this.Database.Viewports[this.targetViewportID];
				if (tv == null) { return null; }
				return tv;
			}
		}

		/// <summary>
		/// 左側の点を取得する
		/// </summary>
		public Point DefaultLeftPoint
		{
			get
			{
				// The default end points sit half of DistanceOfHorizon either side of BasePoint
				// along Vector: BasePoint (0,0), Vector (1,0) and DistanceOfHorizon 100 give
				// (-50,0) on the left and (50,0) on the right. No per-viewport offset is applied
				// here.
				double half = this.DistanceOfHorizon * 0.5;
				Point vector = this.Vector * half;
				Point p = this.BasePoint - vector;
				return p;
			}
		}

		/// <summary>
		/// 右側の点を取得する
		/// </summary>
		public Point DefaultRightPoint
		{
			get
			{
				double half = this.DistanceOfHorizon * 0.5;
				Point vector = this.Vector * half;
				Point p = this.BasePoint + vector;
				return p;
			}
		}

		/// <summary>
		/// 左側の点を取得する
		/// </summary>
		public Point get_LeftPoint(IDrawingSurface drawingSurface)
		{
			#region オフセット

			Point2D offset = Point2D.Empty;
			// Only a surface whose ViewportID has an entry in markOffsetsL moves the point; this
			// offset is not divided by TransformScale, unlike the text offsets.
			if (drawingSurface != null) { this.markOffsetsL.TryGetValue(drawingSurface.ViewportID, out offset); }

			Point yVector = this.YVector * offset.Y;
			Point vector = this.Vector * offset.X;

			// X is subtracted along Vector, so a positive X pushes the left point further from
			// BasePoint, and Y is added along YVector: with offset (10,5) and YVector (0,1) the
			// default (-50,0) becomes (-60,5).
			Point p = this.DefaultLeftPoint - vector + yVector;
			return p;

			#endregion
		}

		/// <summary>
		/// 右側の点を取得する
		/// </summary>
		public Point get_RightPoint(IDrawingSurface drawingSurface)
		{
			#region オフセット

			Point2D offset = Point2D.Empty;
			if (drawingSurface != null) { this.markOffsetsR.TryGetValue(drawingSurface.ViewportID, out offset); }

			Point yVector = this.YVector * offset.Y;
			Point vector = this.Vector * offset.X;

			// The right side adds Vector times X, so a positive X also moves this point away from
			// BasePoint; ModifyOnPlane negates the tracker X only for the left side to match.
			Point p = this.DefaultRightPoint + vector + yVector;
			return p;

			#endregion
		}

		/// <summary>
		/// 左下の点を取得する
		/// </summary>
		public Point get_LeftBottomPoint(IDrawingSurface drawingSurface)
		{
			#region ポイント

			double s = this.MarkLength;
			// MarkLength is divided by TransformScale, so MarkLength 10 at scale 2 gives a tick of
			// 5 units; without a surface the raw length is used. The bottom point lies from the
			// left point along +Vector, back toward BasePoint.
			if (drawingSurface != null) { s = s / drawingSurface.TransformScale; }

			Point vector = this.Vector * s;

			Point point = this.get_LeftPoint(drawingSurface) + vector;
			return point;

			#endregion
		}

		/// <summary>
		/// 右下の点を取得する
		/// </summary>
		public Point get_RightBottomPoint(IDrawingSurface drawingSurface)
		{
			#region ポイント

			double s = this.MarkLength;
			if (drawingSurface != null) { s = s / drawingSurface.TransformScale; }

			Point vector = this.Vector * s;

			// Subtracting Vector keeps the right bottom tick pointing back toward BasePoint,
			// mirroring get_LeftBottomPoint.
			Point point = this.get_RightPoint(drawingSurface) - vector;
			return point;

			#endregion
		}

		/// <summary>
		/// 左上の点を取得する
		/// </summary>
		public Point get_LeftTopPoint(IDrawingSurface drawingSurface)
		{
			#region ポイント

			double s = this.MarkLength;
			if (drawingSurface != null) { s = s / drawingSurface.TransformScale; }

			// Top points run along YVector, perpendicular to the section line, by the same scaled
			// MarkLength as the bottom points; GetPrimitivePolyline puts the arrowhead at this
			// end.
			Point vector = this.YVector * s;

			Point point = this.get_LeftPoint(drawingSurface) + vector;
			return point;

			#endregion
		}

		/// <summary>
		/// 右上の点を取得する
		/// </summary>
		public Point get_RightTopPoint(IDrawingSurface drawingSurface)
		{
			#region ポイント

			double s = this.MarkLength;
			if (drawingSurface != null) { s = s / drawingSurface.TransformScale; }

			Point vector = this.YVector * s;

			Point point = this.get_RightPoint(drawingSurface) + vector;
			return point;

			#endregion
		}

		/// <summary>
		/// 左側の文字列の初期位置の点を取得する
		/// </summary>
		public Point get_DefaultLeftTextPoint(IDrawingSurface drawingSurface)
		{
			#region 文字の寸法

			double s;
			Point vector;
			double half = this.TextSize * 0.5;
			// The label sits MarkLength plus the fixed 2 plus half the text size out along YVector
			// from the left point, all divided by TransformScale: MarkLength 10 and TextSize 4
			// give 14, or 7 at scale 2.
			s = this.MarkLength + 2.0 + half;
			if (drawingSurface != null) { s = s / drawingSurface.TransformScale; }
			vector = this.YVector * s;
			Point point = this.get_LeftPoint(drawingSurface) + vector;
			return point;

			#endregion
		}

		/// <summary>
		/// 右側の文字列の初期位置の点を取得する
		/// </summary>
		public Point get_DefaultRightTextPoint(IDrawingSurface drawingSurface)
		{
			#region 文字の寸法

			double s;
			Point vector;
			double half = this.TextSize * 0.5;
			s = this.MarkLength + 2.0 + half;
			if (drawingSurface != null) { s = s / drawingSurface.TransformScale; }
			vector = this.YVector * s;

			Point point = this.get_RightPoint(drawingSurface) + vector;
			return point;

			#endregion
		}

		/// <summary>
		/// 左側の文字列の先頭位置の点を取得する
		/// </summary>
		public Point get_LeftTextPoint(IDrawingSurface drawingSurface)
		{
			#region オフセット

			Point2D offset = Point2D.Empty;
			if (drawingSurface != null)
			{
				// A stored text offset is divided by TransformScale because ModifyOnPlane
				// multiplied it by the scale when storing. It is measured from get_LeftPoint
				// rather than from the default label point, so ModifyOnPlane folds a term derived
				// from the default point into the stored Y. Without an entry the default position
				// is returned.
				if (this.textOffsetsL.TryGetValue(drawingSurface.ViewportID, out offset))
				{
					offset /= drawingSurface.TransformScale;

					Point yVector = this.YVector * offset.Y;
					Point vector = this.Vector * offset.X;

					Point p = this.get_LeftPoint(drawingSurface) - vector + yVector;
					return p;
				}
			}
			return this.get_DefaultLeftTextPoint(drawingSurface);

			#endregion
		}

		/// <summary>
		/// 右側の文字列の先頭位置の点を取得する
		/// </summary>
		public Point get_RightTextPoint(IDrawingSurface drawingSurface)
		{
			#region オフセット

			Point2D offset = Point2D.Empty;
			if (drawingSurface != null)
			{
				if (this.textOffsetsR.TryGetValue(drawingSurface.ViewportID, out offset))
				{
					offset /= drawingSurface.TransformScale;

					Point yVector = this.YVector * offset.Y;
					Point vector = this.Vector * offset.X;

					Point p = this.get_RightPoint(drawingSurface) + vector + yVector;
					return p;
				}
			}
			return this.get_DefaultRightTextPoint(drawingSurface);

			#endregion
		}

		/// <summary>
		/// 左下の線上にある指定係数の値を持つ点（0～1）を取得する
		/// </summary>
		public Point get_OnLineLeftBottomPoint(IDrawingSurface drawingSurface, double interpolater)
		{
			// The bottom line runs from the bottom point to the left point, so the interpolater
			// counts from the bottom end; the top lines run from the left or right point out to
			// the top point. CreateSearchPoints builds the same four lines in the same
			// orientations.
			Point p0 = this.get_LeftPoint(drawingSurface);
			Point p1 = this.get_LeftBottomPoint(drawingSurface);
			Line line = new Line(p1, p0);
			Point target = line.Lerp(interpolater);
			return target;
		}

		/// <summary>
		/// 左上の線上にある指定係数の値を持つ点（0～1）を取得する
		/// </summary>
		public Point get_OnLineLeftTopPoint(IDrawingSurface drawingSurface, double interpolater)
		{
			Point p0 = this.get_LeftPoint(drawingSurface);
			Point p1 = this.get_LeftTopPoint(drawingSurface);
			Line line = new Line(p0, p1);
			Point target = line.Lerp(interpolater);
			return target;
		}

		/// <summary>
		/// 右下の線上にある指定係数の値を持つ点（0～1）を取得する
		/// </summary>
		public Point get_OnLineRightBottomPoint(IDrawingSurface drawingSurface, double interpolater)
		{
			Point p0 = this.get_RightPoint(drawingSurface);
			Point p1 = this.get_RightBottomPoint(drawingSurface);
			Line line = new Line(p1, p0);
			Point target = line.Lerp(interpolater);
			return target;
		}

		/// <summary>
		/// 右上の線上にある指定係数の値を持つ点（0～1）を取得する
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("OnLineRightTopPoint")]
		public Point this[IDrawingSurface drawingSurface, double interpolater]
		{
			get
			{
				// Compiled as an indexer named OnLineRightTopPoint and read in C# as mark[surface,
				// t]; the line runs from the right point to the top point, matching the left top
				// line.
				Point p0 = this.get_RightTopPoint(drawingSurface);
				Point p1 = this.get_RightPoint(drawingSurface);
				Line line = new Line(p1, p0);
				Point target = line.Lerp(interpolater);
				return target;
			}
		}

		#endregion

		#region データ取得

		/// <summary>
		/// 左側の属性の表示文字列を取得する
		/// </summary>
		public static string GetAutoTextStringL(string viewportName)
		{
			// Takes the text after the last space (the whole name if there is none), then
			// everything before the first '-' in it, trimmed. "Part A-B" and "Part A-B-C" both
			// give "A"; a last word with no '-', or a name ending in a space, gives an empty
			// string.
			if (!string.IsNullOrEmpty(viewportName))
			{
				// XXXX部 AA'-AA'
				string vn = viewportName;
				int i = viewportName.LastIndexOf(' ');
				if (0 <= i)
				{
					vn = viewportName.Substring(i + 1);
				}

				// AA'-AA'
				if (!string.IsNullOrEmpty(vn))
				{
					int j = vn.IndexOf('-');
					if (0 <= j)
					{
						string s = vn.Substring(0, j);
						if (!string.IsNullOrEmpty(s)) { s = s.Trim(); }
						return s;
					}
				}
			}
			return "";
		}

		/// <summary>
		/// 右側の属性の表示文字列を取得する
		/// </summary>
		public static string GetAutoTextStringR(string viewportName)
		{
			// Uses the last '-' instead of the first, so "Part A-B-C" gives "C" here while
			// GetAutoTextStringL gives "A"; both return an empty string when the last word has no
			// '-'.
			if (!string.IsNullOrEmpty(viewportName))
			{
				// XXXX部 AA'-AA'
				string vn = viewportName;
				int i = viewportName.LastIndexOf(' ');
				if (0 <= i)
				{
					vn = viewportName.Substring(i + 1);
				}

				// AA'-AA'
				if (!string.IsNullOrEmpty(vn))
				{
					int j = vn.LastIndexOf('-');
					if (0 <= j)
					{
						string s = vn.Substring(j + 1);
						if (!string.IsNullOrEmpty(s)) { s = s.Trim(); }
						return s;
					}
				}
			}
			return "";
		}
		
		#endregion

		#region プリミティブ

		/// <summary>
		/// 左右の矢印と矢印線のポリープリミティブを取得する
		/// </summary>
		private Polyline GetPrimitivePolyline(IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool isRight)
		{
			#region 表示タイプ

			// Arrowhead width and length are divided by TransformScale only when a surface is
			// supplied, the same scaling used for MarkLength.
			double w = this.MarkArrowW;
			double l = this.MarkArrowL;
		
			if (drawingSurface != null)
			{
				w = w / drawingSurface.TransformScale;
				l = l / drawingSurface.TransformScale;
			}

			#endregion

			/*
				o---+
				 \   \
				  \   \
				   \   \
			O-------o    \
			|        >    >
			O-------o    /
				   /    /	o:輪郭 O:探査点
				  /    /	+:寸法線またはその端点
				 /    /
				o---+
			*/

			PointArray points = new PointArray();
			// Five points in order: bottom tick end, corner point, top tick end (the arrow tip),
			// then the barb, then the point on the tick a distance l back from the tip. With the
			// top point at (0,20), YVector (0,1), Vector (1,0), w 3 and l 5, the right barb is
			// (-3,15) and the last point (0,15).
			if (isRight)
			{
				Point b = this.get_RightBottomPoint(drawingSurface);
				points.Add(b);

				Point p = this.get_RightPoint(drawingSurface);
				points.Add(p);

				Point t = this.get_RightTopPoint(drawingSurface);
				points.Add(t);

				Point vector = this.YVector * l;
				Point v = this.Vector * w;

				Point s1, s2, s3;
				// On the right the barb is offset by minus Vector times w and on the left by plus
				// Vector times w, so with a positive DistanceOfHorizon both barbs lie on the
				// BasePoint side.
				s3 = t - v - vector;
				points.Add(s3);

				s2 = this.YVector * l;
				s1 = t - s2;
				points.Add(s1);
			}
			else
			{
				Point b = this.get_LeftBottomPoint(drawingSurface);
				points.Add(b);

				Point p = this.get_LeftPoint(drawingSurface);
				points.Add(p);

				Point t = this.get_LeftTopPoint(drawingSurface);
				points.Add(t);

				Point vector = this.YVector * l;
				Point v = this.Vector * w;

				Point s1, s2, s3;
				// Here s1 is the barb and s3 the shaft point, the reverse of the right-hand names,
				// but the points are added in the same order.
				s1 = t + v - vector;
				points.Add(s1);

				s2 = this.YVector * l;
				s3 = t - s2;
				points.Add(s3);
			}

			// Pen settings come from the entity so the polyline uses the mark's own colour, width
			// and pattern; the whole point array goes into Points as one entry.
			Polyline primitive = new Polyline();
			primitive.PenColor = this.PenColor;
			primitive.PenWidth = this.PenWidth;
			primitive.PenPattern = this.PenPattern;
			primitive.Points.Add(points);
			return primitive;
		}

		/// <summary>
		/// 左側の矢印と矢印線のポリープリミティブを取得する
		/// </summary>
		private Polyline GetPrimitivePolylineL(IDrawingSurface drawingSurface)
		{
			// The left and right wrappers differ only in the isRight flag, which picks the side's
			// points and the sign of the barb offset.
			return this.GetPrimitivePolyline(drawingSurface, false);
		}

		/// <summary>
		/// 右側の矢印と矢印線のポリープリミティブを取得する
		/// </summary>
		private Polyline GetPrimitivePolylineR(IDrawingSurface drawingSurface)
		{
			return this.GetPrimitivePolyline(drawingSurface, true);
		}

		/// <summary>
		/// 文字の描画設定を取得する
		/// </summary>
		private TextSetting GetTextSetting([MarshalAs(UnmanagedType.U1)] bool isRight)
		{
			TextSetting st = new TextSetting();
			st.Scaling = true;
			string s;

			// Only the string differs between the two labels, so an empty side part yields an
			// empty label while font and size settings stay shared.
			if (isRight)
			{
				s = this.TextStringR;
			}
			else
			{
				s = this.TextStringL;
			}

			st.String = s;

			st.FamilyName = this.TextFamilyName;
			st.Size = this.TextSize;
			st.Magnification = this.TextMagnification;
			st.Space = this.TextSpace;
			st.Position = Alignment.LeftBottom;
			st.Fitting = Alignment.LeftBottom;
			st.Bold = this.TextBold;
			st.Italic = this.TextItalic;

			return st;
		}

		/// <summary>
		/// 文字のプリミティブを取得する
		/// </summary>
		private Text GetPrimitiveText(IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool isRight)
		{
			Text primitive = new Text();
			primitive.Setting = this.GetTextSetting(isRight);
			primitive.PenColor = this.PenColor;
			primitive.PenWidth = this.PenWidth;
			primitive.PenPattern = this.PenPattern;
			primitive.Background = this.TextBackground;
			primitive.TypeOfText = this.TextType;
			primitive.Normal = this.Normal;
			// The text runs along the mark's direction turned by TextAngle about the normal, as
			// the rotate trackers show it.
			primitive.Vector = this.Vector * Matrix.RotationV(this.Normal, this.TextAngle);
			// The insertion point includes any per-viewport text offset for this surface and
			// otherwise falls back to the default label position.
			primitive.Point = isRight ? this.get_RightTextPoint(drawingSurface) : this.get_LeftTextPoint(drawingSurface);
			return primitive;
		}

		/// <summary>
		/// 左側の文字のスティップリミティブを取得する
		/// </summary>
		private Text GetPrimitiveTextL(IDrawingSurface drawingSurface)
		{
			return this.GetPrimitiveText(drawingSurface, false);
		}

		/// <summary>
		/// 右側の文字のスティップリミティブを取得する
		/// </summary>
		private Text GetPrimitiveTextR(IDrawingSurface drawingSurface)
		{
			return this.GetPrimitiveText(drawingSurface, true);
		}

		/// <summary>
		/// プリミティブのリストを取得する
		/// </summary>
		private PrimitiveList GetPrimitives(IDrawingSurface drawingSurface)
		{
			// Returns an empty list when the surface transform does not map Normal to a vector
			// with Z near 1; with a null surface all four primitives are always built. The order
			// is left arrow, right arrow, left text, right text.
			PrimitiveList result = new PrimitiveList();

			// 2次元（XY）の場合のみ、矢印線と矢印の作画処理を行う
			if (drawingSurface != null)
			{
				Matrix matrix = drawingSurface.TransformMatrix;
				Point n = this.Normal * matrix;
				if (!Calc.IsNearValue(n.Z, 1)) { return result; }
			}

			result.Add(this.GetPrimitivePolylineL(drawingSurface));
			result.Add(this.GetPrimitivePolylineR(drawingSurface));
			result.Add(this.GetPrimitiveTextL(drawingSurface));
			result.Add(this.GetPrimitiveTextR(drawingSurface));

			return result;
		}

		#endregion

		/// <summary>
		/// ビューポートクリップ矩形に補正する
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool UpdateForViewportClip(IDrawingSurface viewport)
		{
			#region 再計算

			// The old Vector and default end points are captured before the viewport supplies new
			// values, because the comparisons below need both the old and the new state.
			Point vector = this.Vector;

			Point defaultLeftPoint = this.DefaultLeftPoint;
			Point defaultRightPoint = this.DefaultRightPoint;

			// 所属しているビューポート
			ValleLia.Drawing.Viewport tv = this.TargetViewport;

			// Without a target viewport, or when GetSectionViewMarkRange fails, nothing changes
			// and false is returned.
			if (tv == null) { return false; }

			Point basePoint = new Point();
			Point vector2 = new Point();
			double hor = 0;
			double vert = 0;
			if (!tv.GetSectionViewMarkRange(viewport, ref basePoint, ref vector2, ref hor, ref vert)) { return false; }
			// These go through the property setters, so each changed value calls Backup on its
			// own.
			this.BasePoint = basePoint;
			this.Vector = vector2;
			this.DistanceOfHorizon = hor;
			this.DistanceOfVertical = vert;

			// When the direction is unchanged, stored left offsets survive only if the default
			// left point still has the same XY position; any change of direction clears them. The
			// right side is handled the same way below, and text offsets are never reset here.
			if (vector.IsNear(this.Vector))
			{
				#region 回転なし

				Point p = this.DefaultLeftPoint;
				if (!defaultLeftPoint.IsNearXY(p))
				{
					this.Backup();
					this.markOffsetsL.Clear(); // 値を初期化する
				}

				#endregion
			}
			else
			{
				this.Backup();
				this.markOffsetsL.Clear(); // 値を初期化する
			}

			if (vector.IsNear(this.Vector))
			{
				#region 回転なし

				Point p = this.DefaultRightPoint;
				if (!defaultRightPoint.IsNearXY(p))
				{
					this.Backup();
					this.markOffsetsR.Clear(); // 値を初期化する
				}

				#endregion
			}
			else
			{
				this.Backup();
				this.markOffsetsR.Clear(); // 値を初期化する
			}

			return true;

			#endregion
		}

		/// <summary>
		/// ビューポートクリップ矩形に補正する
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool UpdateForViewportClip()
		{
			// Passes a null surface through to GetSectionViewMarkRange.
			return this.UpdateForViewportClip(null);
		}
		
		/// <summary>
		/// エンティティ型文字列
		/// </summary>
		public override string EntityType
		{
			get { return "General.SectionViewMark.SectionViewMark"; }
		}

		/// <summary>
		/// ツールチップの文字列を取得する
		/// </summary>
		public override string ToolTipMessage
		{
			get
			{
				string s = base.ToolTipMessage;
				// Uses the derived TextString, so a mark with no explicit string still shows the
				// viewport-based label, and nothing is appended when both are empty.
				if (!string.IsNullOrEmpty(this.TextString)) { s += this.TextString; }
				return s;
			}
		}

		#region ICloneable

		/// <summary>
		/// ディープコピーを作成します
		/// </summary>
		public override DbEntity Clone()
		{
			// Copy fills the new instance, including its own copies of the four offset
			// dictionaries.
			SectionViewMark clone = new SectionViewMark();
			clone.Copy(this);
			return clone;
		}

		/// <summary>
		/// このﾃﾞｨｸｼｮﾅﾘを指定された DbEntity のﾃﾞｨｸｼｮﾅﾘの内容で置き換える
		/// </summary>
		public override void Copy(DbEntity sourceEntity)
		{
			// Base fields are always copied; this class's fields only when the source is also a
			// SectionViewMark.
			base.Copy(sourceEntity);

			SectionViewMark source = sourceEntity as SectionViewMark;
			if (source != null)
			{
				// Backing fields are assigned directly, so copying never calls Backup or rounds
				// values.
				this.basePoint = source.basePoint;
				this.vector = source.vector;
				this.distanceOfHorizon = source.distanceOfHorizon;
				this.distanceOfVertical = source.distanceOfVertical;
				this.markLength = source.markLength;
				this.markArrowW = source.markArrowW;
				this.markArrowL = source.markArrowL;
				this.penColor = source.penColor;
				this.penWidth = source.penWidth;
				this.penPattern = source.penPattern;
				this.textFamilyName = source.textFamilyName;
				this.textSize = source.textSize;
				this.textMagnification = source.textMagnification;
				this.textSpace = source.textSpace;
				this.textBold = source.textBold;
				this.textItalic = source.textItalic;
				this.textBackground = source.textBackground;
				this.textType = source.textType;
				this.textAngle = source.textAngle;
				this.targetViewportID = source.targetViewportID;
				this.targetViewportName = source.targetViewportName;
				this.textString = source.textString;
			
				// Each dictionary is cleared and refilled instead of reassigned, so the two
				// entities never share a dictionary instance and later offset edits on one leave
				// the other alone.
				this.markOffsetsL.Clear();
				foreach (uint key in source.markOffsetsL.Keys)
				{
					Point2D value = source.markOffsetsL[key];
					this.markOffsetsL[key] = value;
				}
				this.markOffsetsR.Clear();
				foreach (uint key in source.markOffsetsR.Keys)
				{
					Point2D value = source.markOffsetsR[key];
					this.markOffsetsR[key] = value;
				}
				this.textOffsetsL.Clear();
				foreach (uint key in source.textOffsetsL.Keys)
				{
					Point2D value = source.textOffsetsL[key];
					this.textOffsetsL[key] = value;
				}
				this.textOffsetsR.Clear();
				foreach (uint key in source.textOffsetsR.Keys)
				{
					Point2D value = source.textOffsetsR[key];
					this.textOffsetsR[key] = value;
				}
			}
		}
		#endregion

		#region IReadWrite

		/// <summary>
		/// 各プロパティの値を読み込む
		/// </summary>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);

			// Fields are read by the same keys Write uses, through ref parameters straight into
			// the fields, so loading bypasses the setters and neither rounds nor calls Backup.
			reader.ReadPoint("BasePoint", ref this.basePoint);
			reader.ReadPoint("Vector", ref this.vector);
			reader.ReadDouble("DistanceOfHorizon", ref this.distanceOfHorizon);
			reader.ReadDouble("DistanceOfVertical", ref this.distanceOfVertical);
			reader.ReadDouble("MarkLength", ref this.markLength);
			reader.ReadDouble("MarkArrowW", ref this.markArrowW);
			reader.ReadDouble("MarkArrowL", ref this.markArrowL);
			reader.ReadInt16("PenColor", ref this.penColor);
			reader.ReadInt16("PenWidth", ref this.penWidth);
			reader.ReadInt16("PenPattern", ref this.penPattern);
			reader.ReadString("TextFamilyName", ref this.textFamilyName);
			reader.ReadDouble("TextSize", ref this.textSize);
			reader.ReadDouble("TextMagnification", ref this.textMagnification);
			reader.ReadDouble("TextSpace", ref this.textSpace);
			reader.ReadBoolean("TextBold", ref this.textBold);
			reader.ReadBoolean("TextItalic", ref this.textItalic);
			reader.ReadBoolean("TextBackground", ref this.textBackground);
			reader.ReadEnum<DrawingType>("TextType", ref this.textType);
			reader.ReadDouble("TextAngle", ref this.textAngle);
			reader.ReadUInt32("TargetViewportID", ref this.targetViewportID);
			reader.ReadString("TargetViewportName", ref this.targetViewportName);
			reader.ReadString("TextString", ref this.textString);
			// The four offset dictionaries share one key scheme: a prefix such as "MarkOffsetsL.",
			// a Count, then for each index i the keys prefix + i + ".ViewportID", ".Offset.X" and
			// ".Offset.Y", for example "TextOffsetsR.2.Offset.Y".
			Dictionary<string, Dictionary<uint, Point2D>> pointsList = new Dictionary<string, Dictionary<uint, Point2D>>();
			pointsList["MarkOffsetsL."] = this.markOffsetsL;
			pointsList["MarkOffsetsR."] = this.markOffsetsR;
			pointsList["TextOffsetsL."] = this.textOffsetsL;
			pointsList["TextOffsetsR."] = this.textOffsetsR;
			foreach (string key in pointsList.Keys)
			{
				Dictionary<uint, Point2D> values = pointsList[key];
				int c = 0;
				reader.ReadInt32(key + "Count", ref c);
				for (int i = 0; i < c; i++)
				{
					string f = i + ".";
					uint viewportID = 0;
					reader.ReadUInt32(key + f + "ViewportID", ref viewportID);
					Point2D offset = new Point2D();
					reader.ReadDouble(key + f + "Offset.X", ref offset.X);
					reader.ReadDouble(key + f + "Offset.Y", ref offset.Y);
					// Entries are merged into the existing dictionaries instead of replacing them,
					// and a repeated viewport ID keeps the last value read.
					values[viewportID] = offset;
				}
			}
		}

		/// <summary>
		/// 各プロパティの値を書き込む
		/// </summary>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);

			writer.WritePoint("BasePoint", this.basePoint);
			writer.WritePoint("Vector", this.vector);
			writer.WriteDouble("DistanceOfHorizon", this.distanceOfHorizon);
			writer.WriteDouble("DistanceOfVertical", this.distanceOfVertical);
			writer.WriteDouble("MarkLength", this.markLength);
			writer.WriteDouble("MarkArrowW", this.markArrowW);
			writer.WriteDouble("MarkArrowL", this.markArrowL);
			writer.WriteInt16("PenColor", this.penColor);
			writer.WriteInt16("PenWidth", this.penWidth);
			writer.WriteInt16("PenPattern", this.penPattern);
			writer.WriteString("TextFamilyName", this.textFamilyName);
			writer.WriteDouble("TextSize", this.textSize);
			writer.WriteDouble("TextMagnification", this.textMagnification);
			writer.WriteDouble("TextSpace", this.textSpace);
			writer.WriteBoolean("TextBold", this.textBold);
			writer.WriteBoolean("TextItalic", this.textItalic);
			writer.WriteBoolean("TextBackground", this.textBackground);
			writer.WriteEnum<DrawingType>("TextType", this.textType);
			writer.WriteDouble("TextAngle", this.textAngle);
			writer.WriteUInt32("TargetViewportID", this.targetViewportID);
			writer.WriteString("TargetViewportName", this.targetViewportName);
			writer.WriteString("TextString", this.textString);
			// Indexes follow the dictionary's enumeration order; Read relies only on each index
			// carrying its own ViewportID, so that order does not matter.
			Dictionary<string, Dictionary<uint, Point2D>> pointsList = new Dictionary<string, Dictionary<uint, Point2D>>();
			pointsList["MarkOffsetsL."] = this.markOffsetsL;
			pointsList["MarkOffsetsR."] = this.markOffsetsR;
			pointsList["TextOffsetsL."] = this.textOffsetsL;
			pointsList["TextOffsetsR."] = this.textOffsetsR;
			foreach (string key in pointsList.Keys)
			{
				Dictionary<uint, Point2D> values = pointsList[key];
				writer.WriteInt32(key + "Count", values.Count);
				int i = 0;
				foreach (uint viewportID in values.Keys)
				{
					Point2D offset = values[viewportID];
					string f = i + ".";
					writer.WriteUInt32(key + f + "ViewportID", viewportID);
					writer.WriteDouble(key + f + "Offset.X", offset.X);
					writer.WriteDouble(key + f + "Offset.Y", offset.Y);
					i++;
				}
			}
		}

		#endregion

		#region IParameterLinkable

		/// <summary>
		/// 指定された属性名（アクセス可能プロパティ名）に対応する値を文字列で参照する
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool GetParameter(string name, ref string value)
		{
			// The base class answers first; names it handles never reach the lookups here.
			if (base.GetParameter(name, ref value)) { return true; }

			// Matching uses the name after StringConvert.GetParameterName, whereas SetParameter
			// compares the raw name.
			string pname = StringConvert.GetParameterName(name);
			StringConvert.GetParameterBracketToDouble(name, 0);

			if (pname == "PenColor")
			{
				value = this.PenColor.ToString();
			}
			else if (pname == "PenWidth")
			{
				value = this.PenWidth.ToString();
			}
			else if (pname == "PenPattern")
			{
				value = this.PenPattern.ToString();
			}
			else if (pname == "Length")
			{
				value = this.MarkLength.ToString();
			}
			else if (pname == "StringLine")
			{
				value = this.TextString;
			}
			else if (pname == "StringLineAuto")
			{
				// StringLineAuto yields the marker " (自動)" only when no explicit string is set but
				// a label can be derived from the viewport name, and an empty string otherwise;
				// SetParameter has no case for it.
				string tar = "";
				if (string.IsNullOrEmpty(this.textString) && !string.IsNullOrEmpty(this.TextString))
				{
					tar = " (自動)";
				}
				value = tar;
			}
			else if (pname == "FontName")
			{
				value = this.TextFamilyName;
			}
			else if (pname == "Bold")
			{
				value = this.TextBold.ToString();
			}
			else if (pname == "Italic")
			{
				value = this.TextItalic.ToString();
			}
			else if (pname == "Size")
			{
				value = this.TextSize.ToString();
			}
			else if (pname == "FontRatio")
			{
				// Magnification is shown as a percentage: 0.8 becomes "80", and SetParameter
				// divides by 100 to reverse it.
				value = (this.TextMagnification * 100).ToString();
			}
			else if (pname == "TextType")
			{
				value = this.TextType.ToString();
			}
			else if (pname == "Angle")
			{
				value = this.TextAngle.ToString();
			}
			else if (pname == "CharVacancy")
			{
				value = this.TextSpace.ToString();
			}
			else if (pname == "Background")
			{
				value = this.TextBackground.ToString();
			}
			else if (pname == "ArrowW")
			{
				value = this.MarkArrowW.ToString();
			}
			else if (pname == "ArrowL")
			{
				value = this.MarkArrowL.ToString();
			}
			else
			{
				// Unknown names return false so the caller can tell they were not handled.
				return false;
			}
			return true;
		}

		/// <summary>
		/// 指定された属性名（アクセス可能プロパティ名）に対応する値を文字列で設定する
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SetParameter(string name, string value)
		{
			if (base.SetParameter(name, value)) { return true; }

			// Values go through the property setters, so each change calls Backup, and Length,
			// ArrowW, ArrowL and Angle are rounded on the way in.
			if (name == "PenColor")
			{
				this.PenColor = StringConvert.ToInt16(value);
			}
			else if (name == "PenWidth")
			{
				this.PenWidth = StringConvert.ToInt16(value);
			}
			else if (name == "PenPattern")
			{
				this.PenPattern = StringConvert.ToInt16(value);
			}
			else if (name == "Length")
			{
				this.MarkLength = StringConvert.ToDouble(value);
			}
			else if (name == "StringLine")
			{
				this.TextString = value;
			}
			else if (name == "FontName")
			{
				this.TextFamilyName = value;
			}
			else if (name == "Bold")
			{
				this.TextBold = StringConvert.ToBoolean(value);
			}
			else if (name == "Italic")
			{
				this.TextItalic = StringConvert.ToBoolean(value);
			}
			else if (name == "Size")
			{
				this.TextSize = StringConvert.ToDouble(value);
			}
			else if (name == "FontRatio")
			{
				// "80" stores 0.8, the inverse of GetParameter's FontRatio conversion.
				this.TextMagnification = StringConvert.ToDouble(value) * 0.01;
			}
			else if (name == "TextType")
			{
				this.TextType = StringConvert.ToEnum<DrawingType>(value);
			}
			else if (name == "Angle")
			{
				this.TextAngle = StringConvert.ToDouble(value);
			}
			else if (name == "CharVacancy")
			{
				this.TextSpace = StringConvert.ToDouble(value);
			}
			else if (name == "Background")
			{
				this.TextBackground = StringConvert.ToBoolean(value);
			}
			else if (name == "ArrowW")
			{
				this.MarkArrowW = StringConvert.ToDouble(value);
			}
			else if (name == "ArrowL")
			{
				this.MarkArrowL = StringConvert.ToDouble(value);
			}
			else
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 値をチェック（修正）する
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool CheckParameters(System.Collections.Specialized.StringCollection errs)
		{
			bool result = base.CheckParameters(errs);
			return result;
		}

		/// <summary>
		/// 連動パラメータに必要な属性名（アクセス可能プロパティ名）を設定する
		/// </summary>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			StringCollection names = base.GetParameterNamesOfParameterLink();

			// Angle is listed only for text types other than Linear, so the list changes with
			// TextType; StringLineAuto is left out here but appears in GetPropertyIDs.
			names.Add("Common.PaperModel");
			names.Add("Design.PenColor");
			names.Add("Design.PenWidth");
			names.Add("Design.PenPattern");
			names.Add("Shape.Length");
			names.Add("Text.StringLine");
			names.Add("Text.FontName");
			names.Add("Text.Bold");
			names.Add("Text.Italic");
			names.Add("Text.Size");
			names.Add("Text.FontRatio");
			names.Add("Paragraph.TextType");
			if (this.TextType != DrawingType.Linear) { names.Add("Paragraph.Angle"); }
			names.Add("Paragraph.CharVacancy");
			names.Add("Paragraph.Background");
			names.Add("Arrow.ArrowW");
			names.Add("Arrow.ArrowL");
			return names;
		}
		
		#endregion

		#region IPropertyEntityID

		/// <summary>
		/// 表に表示する属性の名前を返す
		/// </summary>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection names = base.GetPropertyIDs(arg);

			names.Add("Common.PaperModel");
			names.Add("Design.PenColor");
			names.Add("Design.PenWidth");
			names.Add("Design.PenPattern");
			names.Add("Shape.Length");
			names.Add("Text.StringLine");
			// StringLineAuto is display-only, read through GetParameter and never set.
			names.Add("Text.StringLineAuto");
			names.Add("Text.FontName");
			names.Add("Text.Bold");
			names.Add("Text.Italic");
			names.Add("Text.Size");
			names.Add("Text.FontRatio");
			names.Add("Paragraph.TextType");
			if (this.TextType != DrawingType.Linear) { names.Add("Paragraph.Angle"); }
			names.Add("Paragraph.CharVacancy");
			names.Add("Paragraph.Background");
			names.Add("Arrow.ArrowW");
			names.Add("Arrow.ArrowL");
			return names;
		}

		#endregion

		#region IResolvable

		/// <summary>
		/// 終了通知
		/// </summary>
		public override void ReplacedEntityID(ReplacedInformation info)
		{
			base.ReplacedEntityID(info);

			// A single Backup covers both the viewport ID remap and the rebuilt offset
			// dictionaries below.
			this.Backup();

			{
				uint b = this.targetViewportID;
				uint k;
				// The target viewport is remapped whenever the old ID has an entry, even if the
				// new ID is 0, unlike the offset keys below.
				if (info.Dictionary.TryGetValue(b, out k))
				{
					this.targetViewportID = k;
				}
			}

			Dictionary<string, Dictionary<uint, Point2D>> pointsList = new Dictionary<string, Dictionary<uint, Point2D>>();
			pointsList["MarkOffsetsL."] = this.markOffsetsL;
			pointsList["MarkOffsetsR."] = this.markOffsetsR;
			pointsList["TextOffsetsL."] = this.textOffsetsL;
			pointsList["TextOffsetsR."] = this.textOffsetsR;
			foreach (string key in pointsList.Keys)
			{
				// Each dictionary is rebuilt into a new one because keys cannot change while the
				// old one is enumerated. A key moves only when the map gives a non-zero new ID and
				// otherwise stays; when two old keys land on the same new ID, the one enumerated
				// later wins.
				Dictionary<uint, Point2D> dic = new Dictionary<uint, Point2D>();
				Dictionary<uint, Point2D> values = pointsList[key];
				foreach (uint before in values.Keys)
				{
					Point2D value = values[before];
					uint after = 0;
					if (info.Dictionary.TryGetValue(before, out after) && 0 < after)
					{
						dic[after] = value;
					}
					else
					{
						dic[before] = value;
					}
				}
				// The rebuilt dictionary replaces the field, so a reference to the old dictionary
				// taken before this call no longer reflects the entity.
				if (key == "MarkOffsetsL.")
				{
					this.markOffsetsL = dic;
				}
				else if (key == "MarkOffsetsR.")
				{
					this.markOffsetsR = dic;
				}
				else if (key == "TextOffsetsL.")
				{
					this.textOffsetsL = dic;
				}
				else if (key == "TextOffsetsR.")
				{
					this.textOffsetsR = dic;
				}
			}
		}

		#endregion

		#region IViewportable

		/// <summary>
		/// 指定したビューポートの情報を、別のビューポートにコピーする
		/// </summary>
		public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
		{
			base.CopyViewportInfo(sourceViewportID, copyViewportID);

			// Backup runs with BackupHiddenLinesMode.Shared before any dictionary is touched.
			this.Backup(BackupHiddenLinesMode.Shared);

			Dictionary<string, Dictionary<uint, Point2D>> pointsList = new Dictionary<string, Dictionary<uint, Point2D>>();
			pointsList["MarkOffsetsL."] = this.markOffsetsL;
			pointsList["MarkOffsetsR."] = this.markOffsetsR;
			pointsList["TextOffsetsL."] = this.textOffsetsL;
			pointsList["TextOffsetsR."] = this.textOffsetsR;
			foreach (string key in pointsList.Keys)
			{
				Dictionary<uint, Point2D> dic = pointsList[key];
				Point2D value;
				// Each offset for the source viewport is duplicated under the copy ID, overwriting
				// what the copy already had; dictionaries without a source entry are left as they
				// are.
				if (dic.TryGetValue(sourceViewportID, out value))
				{
					dic[copyViewportID] = value;
				}
			}
		}
		
		#endregion

		#region IDrawable
		
		/// <summary>
		/// 作画エンティティを作成する
		/// </summary>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
			// A null basic entity or an external entity yields no drawing; the external check
			// comes after the base entity is created.
			if (drawEntity == null) { return null; }
			if (this.IsExternal) { return null; }

			foreach (Primitive primitive in this.GetPrimitives(drawingSurface))
			{
				// In check mode each primitive is cloned and recoloured with the check colour, so
				// the pen colours set by GetPrimitives stay untouched.
				if (this.CheckMode)
				{
					Primitive primitive2 = primitive.Clone();
					Color col = this.GetDisplayCheckColor();
					primitive2.SetPenColor(col);
					primitive2.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
				}
				else
				{
					primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
				}
			}

			// The search range is the base point alone, mapped by the surface matrix, scaled by
			// TransformScale and converted to PointF; it is added even when GetPrimitives returned
			// nothing for this surface.
			Point p = this.BasePoint;
			if (drawingSurface != null)
			{
				Matrix m = drawingSurface.TransformMatrix;
				p *= m;
				p *= drawingSurface.TransformScale;
			}
			PointF sr = (PointF)p;
			drawEntity.AddSearchRange(sr);

			return drawEntity;
		}
		
		#endregion

		#region ISearchPointable

		/// <summary>
		/// OBJECT SNAPのための探査点を作成する
		/// </summary>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// Each named point uses the surface's current per-viewport offsets, so snapping
			// follows moved ticks and labels.
			SearchPoints searchPoints = new SearchPoints();

			// 左側の点
			Point p0 = this.get_LeftPoint(drawingSurface);
			searchPoints.AddPoint("LeftPoint", p0, drawingSurface);

			// 右側の点
			Point p1 = this.get_RightPoint(drawingSurface);
			searchPoints.AddPoint("RightPoint", p1, drawingSurface);

			// 左側文字列の先頭位置の点
			Point p2 = this.get_LeftTextPoint(drawingSurface);
			searchPoints.AddPoint("LeftTextPoint", p2, drawingSurface);

			// 右側文字列の先頭位置の点
			Point p3 = this.get_RightTextPoint(drawingSurface);
			searchPoints.AddPoint("RightTextPoint", p3, drawingSurface);

			// 左下の点
			Point p4 = this.get_LeftBottomPoint(drawingSurface);
			searchPoints.AddPoint("LeftBottomPoint", p4, drawingSurface);

			// 右下の点
			Point p5 = this.get_RightBottomPoint(drawingSurface);
			searchPoints.AddPoint("RightBottomPoint", p5, drawingSurface);

			// 左下の点
			Point p6 = this.get_LeftBottomPoint(drawingSurface);
			searchPoints.AddPoint("LeftBottomPoint", p6, drawingSurface);

			// 右下の点
			Point p7 = this.get_RightBottomPoint(drawingSurface);
			searchPoints.AddPoint("RightBottomPoint", p7, drawingSurface);

			// 左上の点
			Point p8 = this.get_LeftTopPoint(drawingSurface);
			searchPoints.AddPoint("LeftTopPoint", p8, drawingSurface);

			// 右上の点
			Point p9 = this.get_RightTopPoint(drawingSurface);
			searchPoints.AddPoint("RightTopPoint", p9, drawingSurface);

			// 左下の線
			Point lb0 = this.get_LeftPoint(drawingSurface);
			Point lb1 = this.get_LeftBottomPoint(drawingSurface);
			// The on-line snaps use the same start and end order as get_OnLineLeftBottomPoint and
			// its siblings: bottom lines start at the bottom point, top lines at the left or right
			// point.
			Line l0 = new Line(lb1, lb0);
			searchPoints.AddOnLine("OnLineLeftBottom", l0, drawingSurface);

			// 左上の線
			Point lt0 = this.get_LeftPoint(drawingSurface);
			Point lt1 = this.get_LeftTopPoint(drawingSurface);
			Line l1 = new Line(lt0, lt1);
			searchPoints.AddOnLine("OnLineLeftTop", l1, drawingSurface);

			// 右下の線
			Point rb0 = this.get_RightPoint(drawingSurface);
			Point rb1 = this.get_RightBottomPoint(drawingSurface);
			Line l2 = new Line(rb1, rb0);
			searchPoints.AddOnLine("OnLineRightBottom", l2, drawingSurface);

			// 右上の線
			Point rt0 = this.get_RightPoint(drawingSurface);
			Point rt1 = this.get_RightTopPoint(drawingSurface);
			Line l3 = new Line(rt0, rt1);
			searchPoints.AddOnLine("OnLineRightTop", l3, drawingSurface);

			return searchPoints;
		}
		
		#endregion

		#region ITrackable

		/// <summary>
		/// トラッカーを作成する
		/// </summary>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			// Same transform test as GetPrimitives: when the surface does not map the normal to Z
			// near 1, no trackers are offered.
			Trackers trackers = new Trackers();

			// 2次元（XY）の場合のみ、トラッカーを作成する
			if (drawingSurface != null)
			{
				Matrix matrix = drawingSurface.TransformMatrix;
				Point n = this.Normal * matrix;
				if (!Calc.IsNearValue(n.Z, 1)) { return trackers; }
			}

			#region 垂直面移動トラッカー

			// 左側の基準点の垂直面移動
			{
				// These names are exactly those ModifyOnPlane compares against arg.Name; the
				// second point given is the position get_LeftPoint or get_RightPoint returns
				// without a stored offset.
				Tracker tracker = base.CreateModifyOnPlaneTracker(
					drawingSurface, "LeftPoint", this.get_LeftPoint(drawingSurface), this.DefaultLeftPoint, this.Normal, this.Vector, false, true);
				trackers.Add(tracker);
			}

			// 右側の基準点の垂直面移動
			{
				Tracker tracker = base.CreateModifyOnPlaneTracker(
					drawingSurface, "RightPoint", this.get_RightPoint(drawingSurface), this.DefaultRightPoint, this.Normal, this.Vector, false, true);
				trackers.Add(tracker);
			}

			#endregion

			#region 部品整列回転移動

			// Rotation trackers exist only for Vertical text, although the Angle parameter is
			// listed for every type other than Linear.
			if (this.TextType == DrawingType.Vertical)
			{
				// 左側の文字列の回転
				// 表示位置の角度を取得する
				double textAngle;
				{
					// Both rotate trackers share this one computed angle, since the two labels
					// always share one direction.
					Matrix angleM = Matrix.RotationV(this.Normal, this.TextAngle);
					Point v = this.Vector * angleM;						// 表示位置補正後の方向
					Point n = this.Normal;
					textAngle = this.GetRotateTrackerAngle(n, v, drawingSurface);
				}

				#region 整列回転

				// ModifyPieceRotate ignores the tracker name and adds the angle to the shared
				// TextAngle, so turning either label turns both.
				Tracker tracker = base.CreateModifyPieceRotateTracker(
					drawingSurface, "LeftTextPoint", this.get_LeftTextPoint(drawingSurface), this.get_LeftTextPoint(drawingSurface), this.Normal, this.Vector, this.TextAngle, textAngle);
				tracker.Mode = TrackerMode.OnObject;
				trackers.Add(tracker);

				#endregion

				tracker = base.CreateModifyPieceRotateTracker(
					drawingSurface, "RightTextPoint", this.get_RightTextPoint(drawingSurface), this.get_RightTextPoint(drawingSurface), this.Normal, this.Vector, this.TextAngle, textAngle);
				tracker.Mode = TrackerMode.OnObject;
				trackers.Add(tracker);
			}

			#endregion

			#region 垂直面移動トラッカー

			// 左側文字列の先頭位置の垂直面移動
			{
				// The default label point is passed as the tracker's reference; ModifyOnPlane then
				// stores the result relative to get_LeftPoint or get_RightPoint, adding a term
				// from the default point.
				Tracker tracker = base.CreateModifyOnPlaneTracker(
					drawingSurface, "LeftTextPoint", this.get_LeftTextPoint(drawingSurface), this.get_DefaultLeftTextPoint(drawingSurface), this.Normal, this.Vector, false, true);
				trackers.Add(tracker);
			}
			
			// 右側文字列の先頭位置の垂直面移動
			{
				Tracker tracker = base.CreateModifyOnPlaneTracker(
					drawingSurface, "RightTextPoint", this.get_RightTextPoint(drawingSurface), this.get_DefaultRightTextPoint(drawingSurface), this.Normal, this.Vector, false, true);
				trackers.Add(tracker);
			}

			#endregion

			return trackers;
		}
		
		#endregion

		#region IHiddenlineable

		/// <summary>
		/// 隠線エンティティを作成する
		/// </summary>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
		{
			// The mark contributes no hidden-line geometry.
			return null;
		}
				
		#endregion
		  
		#region IShadingable

		/// <summary>
		/// シェーディングエンティティを作成する
		/// </summary>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			// The mark contributes no shading geometry either.
			return null;
		}
		
		#endregion

		#region IBoundable

		/// <summary>
		/// 境界矩形を取得する
		/// </summary>
		public override Box GetBoundingBox()
		{
			Box result = new Box();

			// Uses the owner surface, so the box reflects that viewport's offsets and scale; when
			// no primitive is produced, the freshly constructed Box is returned.
			foreach (Primitive primitive in this.GetPrimitives(this.OwnerDrawingSurface))
			{
				if(result.IsEmpty())
				{
					Point v = this.Vector;
					Point n = this.Normal;
					// The first primitive's box, taken in the frame of Normal and Vector, seeds
					// the result; later boxes are merged through their edges.
					result = primitive.GetBoundingBox(n, v);
				}
				else
				{
					Point v = this.Vector;
					Point n = this.Normal;
					Box box2 = primitive.GetBoundingBox(n, v);
					result.ExpandArea(box2.GetEdges());
				}
			}

			return result;
		}

		#endregion

		/// <summary>
		/// クリップ矩形を通過するかどうかを判定する
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			/*
				o---+
				 \   \
				  \   \
				   \   \
			O-------o    \
			|        >    >
			O-------o    /
				   /    /	o:輪郭 O:探査点
				  /    /	+:寸法線またはその端点
				 /    /
				o---+
			*/

			// 左矢印
			IDrawingSurface drawingSurface = this.OwnerDrawingSurface;
			{
				Polyline primitive = this.GetPrimitivePolylineL(drawingSurface);
				if (primitive != null)
				{
					Point vector = this.Normal;
					// Each polyline segment, including the closing one from the last point back to
					// the first, is swept along the normal by half of DistanceOfVertical on both
					// sides to form a quad, so DistanceOfVertical 200 gives plus and minus 100. A
					// zero depth is replaced by 1000000 so the quad never collapses to a line.
					double v = this.distanceOfVertical * 0.5;
					if (v == 0) { v = 1000000; }
					PointArray points = primitive.Points;
					for (int sp = 0; sp < points.Count; sp++)
					{
						int ep = sp + 1;
						if ((sp + 1) >= points.Count) { ep = 0; }

						Point p0 = points[sp] - vector * v;
						Point p1 = points[sp] + vector * v;
						Point p2 = points[ep] + vector * v;
						Point p3 = points[ep] - vector * v;

						if (clipBox.Intersects(p0, p1, p2, p3)) { return true; }
					}
				}
			}

			// 右矢印
			{
				Polyline primitive = this.GetPrimitivePolylineR(drawingSurface);
				if (primitive != null)
				{
					Point vector = this.Normal;
					// Same sweep for the right arrow's segments.
					double v = this.distanceOfVertical * 0.5;
					if (v == 0) { v = 1000000; }
					PointArray points = primitive.Points;
					for (int sp = 0; sp < points.Count; sp++)
					{
						int ep = sp + 1;
						if ((sp + 1) >= points.Count) { ep = 0; }

						Point p0 = points[sp] - vector * v;
						Point p1 = points[sp] + vector * v;
						Point p2 = points[ep] + vector * v;
						Point p3 = points[ep] - vector * v;

						if (clipBox.Intersects(p0, p1, p2, p3)) { return true; }
					}
				}
			}

			// 左側文字列
			{
				Text primitive = this.GetPrimitiveTextL(drawingSurface);
				if (primitive != null)
				{
					Point vector = this.Normal;
					// Labels are tested only as the segment through their BasePoint along the
					// normal, using the same half depth, not by the extent of the text.
					double v = this.distanceOfVertical * 0.5;
					if (v == 0) { v = 1000000; }
					Point p0 = primitive.BasePoint - vector * v;
					Point p1 = primitive.BasePoint + vector * v;

					if (clipBox.Intersects(p0, p1)) { return true; }
				}
			}

			// 右側文字列
			{
				Text primitive = this.GetPrimitiveTextR(drawingSurface);
				if (primitive != null)
				{
					Point vector = this.Normal;
					double v = this.distanceOfVertical * 0.5;
					if (v == 0) { v = 1000000; }
					Point p0 = primitive.BasePoint - vector * v;
					Point p1 = primitive.BasePoint + vector * v;

					if (clipBox.Intersects(p0, p1)) { return true; }
				}
			}

			// False only when no arrow segment and neither label point meets the box.
			return false;
		}

		#region IModifyOnPlane

		/// <summary>
		/// 垂直面を移動する
		/// </summary>
		public virtual void ModifyOnPlane(ModifyOnPlaneArg arg)
		{
			IDrawingSurface surface = this.OwnerDrawingSurface;
			// Without an owner surface there is no viewport ID to key the offsets by, so the call
			// does nothing.
			if (surface != null)
			{
				uint viewportID = surface.ViewportID;
				// Names containing "Text" are label moves and the rest are tick-point moves; a
				// name matching none of the four cases leaves the entity unchanged.
				if (arg.Name.Contains("Text"))
				{
					#region 文字

					// X is negated for the left label because get_LeftTextPoint subtracts Vector
					// times X, while the right side adds it.
					if (arg.Name == "LeftTextPoint")
					{
						// 軌跡点
						Point2D p0 = new Point2D(-arg.XValue, arg.YValue);

						this.Backup();

						// A movement near zero removes the entry, so the label returns to its
						// default position; Backup has already run either way.
						if (p0.IsNear())
						{
							this.textOffsetsL.Remove(viewportID);
						}
						else
						{
							// オフセット
							Point yVector = this.YVector;

							Point p1 = this.get_LeftPoint(surface);
							Point p2 = this.get_DefaultLeftTextPoint(surface);
							Point p3 = p2 - p1;
							double t = p0.Y;
							// get_LeftTextPoint measures from get_LeftPoint, not from the default
							// label point, so the tracker Y is increased by Point.Valvavan of
							// (default label point minus left point) and YVector. If that gives 7
							// and the tracker Y is 3, Y becomes 10.
							p0.Y = Point.Valvavan(p3, yVector) + t;

							// Multiplied by TransformScale because get_LeftTextPoint divides by
							// it: at scale 2 a Y of 10 is stored as 20 and reads back as 10.
							p0 = p0 * surface.TransformScale;
							this.textOffsetsL[viewportID] = p0;
						}
					}
					else if (arg.Name == "RightTextPoint")
					{
						// 軌跡点
						Point2D p0 = new Point2D(arg.XValue, arg.YValue);

						// The right label keeps X as given, since get_RightTextPoint adds Vector
						// times X; otherwise it follows the left-label steps.
						this.Backup();

						if (p0.IsNear())
						{
							this.textOffsetsR.Remove(viewportID);
						}
						else
						{
							// オフセット
							Point yVector = this.YVector;

							Point p1 = this.get_RightPoint(surface);
							Point p2 = this.get_DefaultRightTextPoint(surface);
							Point p3 = p2 - p1;
							double t = p0.Y;
							p0.Y = Point.Valvavan(p3, yVector) + t;

							p0 = p0 * surface.TransformScale;
							this.textOffsetsR[viewportID] = p0;
						}
					}

					#endregion
				}
				else
				{
					#region 点

					// Tick points store the tracker values as they come, apart from the left X
					// sign, and are not scaled, because get_LeftPoint and get_RightPoint apply
					// them without dividing by TransformScale.
					if (arg.Name == "LeftPoint")
					{
						// 軌跡点
						Point2D p = new Point2D(-arg.XValue, arg.YValue);

						this.Backup();
						// A near-zero move removes the entry, so the point returns to its default
						// position.
						if (p.IsNear())
						{
							this.markOffsetsL.Remove(viewportID);
						}
						else
						{
							this.markOffsetsL[viewportID] = p;
						}
					}
					else if (arg.Name == "RightPoint")
					{
						// 軌跡点
						Point2D p = new Point2D(arg.XValue, arg.YValue);

						this.Backup();
						if (p.IsNear())
						{
							this.markOffsetsR.Remove(viewportID);
						}
						else
						{
							this.markOffsetsR[viewportID] = p;
						}
					}

					#endregion
				}
			}
		}

		#endregion

		#region IModifyPieceRotate

		/// <summary>
		/// 部品整列点を回転整列する
		/// </summary>
		public virtual void ModifyPieceRotate(ModifyPieceRotateArg arg)
		{
			// Adds the rotation delta to the shared TextAngle, so both labels turn together; the
			// setter rounds the sum and calls Backup only when it changes.
			double na = arg.Angle;
			// 文字列の表示角度の調整を行う
			this.TextAngle = this.TextAngle + na;
		}

		#endregion
		
		#region ICreatePrimitiveList

		/// <summary>
		/// プリミティブのリストを作成する
		/// </summary>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			// Built against the owner surface, so an owner surface that fails the normal test
			// yields an empty list.
			return this.GetPrimitives(this.OwnerDrawingSurface);
		}
		
		#endregion

		#region IExportable

		/// <summary>
		/// エクスポートオブジェクトを作成する
		/// </summary>
		public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
		{
			// Returns null when the base class provides no export container.
			ExportPrimitives exportItems = base.CreateBasicExportPrimitives(drawingSurface);
			if (exportItems == null) { return null; }

			foreach (Primitive primitive in this.GetPrimitives(drawingSurface))
			{
				if (this.CheckMode)
				{
					// With zone properties enabled the check colour is looked up at
					// CheckModePoint, otherwise the general check colour is used; primitives are
					// cloned before recolouring, as in CreateDrawEntity.
					Color c;
					if (this.EnableZoneProperty)
					{
						Point p = this.CheckModePoint;
						c = this.GetDisplayCheckColor(p);
					}
					else
					{
						c = this.GetDisplayCheckColor();
					}
					Primitive primitive2 = primitive.Clone();
					primitive2.SetPenColor(c);
					exportItems.Add(primitive2);
				}
				else
				{
					exportItems.Add(primitive);
				}
			}
			return exportItems;
		}
		
		#endregion
	}
}
