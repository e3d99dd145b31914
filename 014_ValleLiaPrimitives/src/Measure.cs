/*
 * Models a dimension line as a center point, a unit direction (Vector), a plane normal and a
 * length, and derives from them the two measure ends, the start and end leader points, the gap and
 * offset points on each leader, and the text anchor. Setters for those points project the picked
 * point onto the relevant axis and store a signed distance back into the length fields, so the
 * getters and setters must stay sign-consistent. Most text settings write through properties that
 * clear the non-serialized DrawingData cache, which is rebuilt lazily from Setting.
 * CreatePrimitiveMeasure turns the measure into Text, Line and edge-mark primitives, which the
 * drawing, shading and 2D/3D explode paths consume. Read/Write and GetParameter/SetParameter
 * persist the fields under key-prefixed names, with the boolean flags packed into three bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Shading;
using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;

//	Measure
namespace ValleLia.Primitives
{
	/// <summary>
	///	Measure
	/// </summary>
	[Serializable]
	public class Measure : Primitive
	{
		#region Declare constant and variable

		// ドローイングデータ
		[NonSerialized]
		private ValleLia.Drawing.Text.DrawingData drawingData;

		/// <summary>
		/// Pen color, width and pattern are copied onto the measure line and leader lines this
		/// class creates; CGColor goes to the text, the measure line and every shading item.
		/// </summary>
		public short PenColor;							// 線色
		public short PenWidth;							// 線幅
		public short PenPattern;						// 線種
		public uint CGColor;                            // CG色
		/// <summary>
		/// Plane normal of the measure; YVector is Cross(Normal, Vector), so Normal and Vector
		/// together fix which side the leaders and text offsets lie on.
		/// </summary>
		public ValleLia.Math.Point Normal;				// 法線ベクトル
		/// <summary>
		/// Direction of the measure line from StartPoint to EndPoint; the end-point setters compare
		/// it against a unit vector, so it is expected to be unit length, and they flip it when an
		/// end is dragged past the other.
		/// </summary>
		public ValleLia.Math.Point Vector;				// 本線ベクトル
		/// <summary>
		/// Midpoint of the measure line; StartPoint and EndPoint are Center minus and plus Vector
		/// times half the length, so Move only needs to shift this point.
		/// </summary>
		public ValleLia.Math.Point Center;				// 寸法データ基準の中心点

		//-- ゲッター、セッター有り
		// 寸法線
		private double length;							// 寸法線Ｘ方向
		// 引出線
		public ValleLia.Drawing.EdgeMark.Type MarkTypeS;	// 始点側寸法線端末形状
		public ValleLia.Drawing.EdgeMark.Type MarkTypeE;	// 終点側寸法線端末形状
		public ValleLia.Drawing.EdgeMark.Size MarkSize;	// 端末形状サイズ
		/// <summary>
		/// Signed leader length on the start side: DragPoint0 is StartPoint minus YVector times
		/// this value, so a positive value puts the leader on the minus-YVector side.
		/// </summary>
		public double DragLengthS;						// 始点側引出線計測単位
		public double DragLengthE;						// 終点側引出線計測単位
		/// <summary>
		/// Signed gap between the measure point and the start of each leader, kept in text units
		/// and divided by the resolved scale in get_GapPoint0/1; the sign of DragLengthS or
		/// DragLengthE picks the side.
		/// </summary>
		public double DragGap;							// 引出線途切れ間隔
		/// <summary>
		/// Distance kept back from each drag point toward the measure line for the offset points,
		/// also divided by the resolved scale before use.
		/// </summary>
		public double DragOffset;						// 引出線オフセット

		// 各線
		public bool HideText;							// テキスト非表示
		public bool HideMeasure;						// 寸法線非表示
		public bool HideDragS;							// 始点側引出線非表示
		public bool HideDragE;							// 終点側引出線非表示
		/// <summary>
		/// When set, the DragPoint0 setter projects but leaves DragLengthS untouched, and
		/// Get3DDragPoint lets the other side's length drive the start-side drag point.
		/// </summary>
		public bool FixDragLengthS;						// 始点側引出線固定
		public bool FixDragLengthE;						// 終点側引出線固定
		// テキスト
		private double textDistanceX;					// 寸法線への代入文字Ｘ方向オフセット
		private double textDistanceY;					// 寸法線への代入文字Ｙ方向オフセット
		private bool textLowerSide;						// テキスト位置（下側）
		/// <summary>
		/// Number of decimals GetFormattedText rounds to and writes; zero gives an integer format
		/// with no decimal point.
		/// </summary>
		private int textDigitNumber;					// 小数点有効桁数
		private bool textShowZero;						// '0'自動表示
		/// <summary>
		/// True drops the digit-group separators: the format becomes "0" instead of "#,##0".
		/// </summary>
		private bool textCommaOff;						// 桁区切り表示
		// テキスト書式設定定義
		private string textFamilyName;					// フォント名
		private bool textBold;							// ボールド指定
		private bool textItalic;						// イタリック指定
		private short textColor;						// 文字色
		private double textSize;						// 文字の大きさ
		private double textMagnification;				// 横倍率
		private double textSpace;						// 字間の割増しスペース
		private double textLineSpace;					// 行間の割増しスペース
		private double textLeftRightMargin;				// 左右のマージンスペース
		private double textTopBottomMargin;				// テキストボックス内の上下のマージンスペース
		private ValleLia.Drawing.Text.Alignment textPosition;				// 配置位置
		private ValleLia.Drawing.Text.Alignment textFitting;				// 文字間の調整方法
		private string textString;					   	// 代入文字
		private string prefixString;					// 代入値の前に付加する文字列
		private string suffixString;					// 代入値の後に付加する文字列
		/// <summary>
		/// When true, Value and ValueWithAffix return textString as is, without the formatted
		/// length and without prefix or suffix.
		/// </summary>
		private bool manualed;							// 手動直接指定
		// 縮尺
		private double standardScale;					// スケーリングに対する基準となる縮尺
		public bool Background;							// 文字背景表示
		/// <summary>
		/// When set and the viewed normal is not reported vertical to the Z axis, text is laid in
		/// the XY plane with Z as its normal (see GetTextEdge and CreatePrimitiveMeasure).
		/// </summary>
		public bool Billboard;							// ビルボード表示
		/// <summary>
		/// Negates both text axes, so the text box is turned half a turn about its anchor point.
		/// </summary>
		public bool TextReverse;						// 文字反転
		#endregion

		#region Method constant and variable
		/// <summary>
		/// 寸法線始点座標
		/// </summary>
		public ValleLia.Math.Point StartPoint
		{
            get
            {
                ValleLia.Math.Point p;
                ValleLia.Math.Point start;
                // Example: Center (10,0,0), Vector (1,0,0), length 4 gives p = (2,0,0) and a start
                // point of (8,0,0); EndPoint gives (12,0,0).
                p = Vector * length / 2.0;
                start = Center - p;
                // GC.KeepAlive keeps this instance reachable up to this call; the same call recurs
                // throughout the class.
                GC.KeepAlive(this);
                return start;
            }
            set
			{
                ValleLia.Math.Point start;
                ValleLia.Math.Point end;
                double length;
                ValleLia.Math.Point vector1;
                ValleLia.Math.Point vector2;
                ValleLia.Math.Point p1;
                ValleLia.Math.Point p2;
                ValleLia.Math.Point point;

                // Both ends are read before anything changes, because the getters derive them from
                // Center and length, which are rewritten below; the end point stays fixed.
                start = this.StartPoint;
                end = this.EndPoint;
                point = start + Vector;
                // The new start is projected onto the line through the old start along Vector, so
                // dragging sideways only changes the length, never the direction.
                value = ValleLia.Math.Line.Project(start, point, value);
                length = end.Distance(value);
                vector2 = end - value;
                vector1 = vector2.UnitVector();
                // If the unit vector from the new start to the fixed end no longer equals Vector,
                // the start was dragged past the end: Vector is reversed, and both drag lengths
                // are negated so StartPoint minus YVector times the length stays on the same
                // physical side.
                if (!ValleLia.Math.Calc.IsNearZero(vector1.Distance(this.Vector)))
                {
                    Vector *= -1.0;
                    DragLengthS *= -1.0;
                    DragLengthE *= -1.0;
                }
                // Example: ends (8,0) and (12,0), start set to (14,0): length 2, end minus value
                // is (-2,0), so Vector flips to (-1,0); Center becomes 12 - (-1)*1 = 13, giving
                // StartPoint 14 and EndPoint 12.
                p2 = Vector * length / 2.0;
                p1 = end - p2;
                Center = p1;
                // The Length property is used instead of the field so the text cache is cleared
                // when the shown number depends on the length.
                Length = length;
            }
        }
        /// <summary>
        /// 寸法線終点座標
        /// </summary>
        public ValleLia.Math.Point EndPoint
        {
            get
            {
                ValleLia.Math.Point p;
                ValleLia.Math.Point end;
                p = Vector * length / 2.0;
                end = Center + p;
                GC.KeepAlive(this);
                return end;
            }
            set
            {
                ValleLia.Math.Point start;
                ValleLia.Math.Point end;
                double length;
                ValleLia.Math.Point vector1;
                ValleLia.Math.Point vector2;
                ValleLia.Math.Point p1;
                ValleLia.Math.Point p2;
                ValleLia.Math.Point point;

                // Mirror of the StartPoint setter: the start stays fixed, the new end is projected
                // along Vector, and Vector and both drag lengths are flipped when the end crosses
                // the start.
                start = this.StartPoint;
                end = this.EndPoint;
                point = end + Vector;
                value = ValleLia.Math.Line.Project(end, point, value);
                length = start.Distance(value);
                vector2 = value - start;
                vector1 = vector2.UnitVector();
                if (!ValleLia.Math.Calc.IsNearZero(vector1.Distance(this.Vector)))
                {
                    Vector *= -1.0;
                    DragLengthS *= -1.0;
                    DragLengthE *= -1.0;
                }
                p2 = Vector * length / 2.0;
                // Center is rebuilt forward from the fixed start by half the new length along the
                // possibly flipped Vector.
                p1 = start + p2;
                Center = p1;
                Length = length;
            }
        }
        /// <summary>
        ///	寸法線中心座標
        /// </summary>
        public Math.Point	MiddlePoint
		{
			get
			{
				return Center;
			}
		}
		/// <summary>
		///	計測点１
		/// </summary>
		public Math.Point MeasurePoint0
		{
			get
			{
				// The measured points are the measure line's ends themselves; the leader drag
				// points are separate (DragPoint0/DragPoint1).
				return StartPoint;
			}
		}
		/// <summary>
		///	引出線引き出し位置（始点側）
		/// </summary>
		public Math.Point	DragPoint0
		{
			get
			{
                Math.Point vector;
                Math.Point p;

                // Positive DragLengthS puts the drag point on the minus-YVector side; e.g. YVector
                // (0,1,0), StartPoint (8,0,0), DragLengthS 5 gives (8,-5,0).
                vector = YVector * DragLengthS;
                p = StartPoint - vector;
				GC.KeepAlive( this );
				return p;
			}
			set
			{
                Math.Point start;
                Math.Point end;
                Math.Point vector;
                double length;
                Math.Point vector1;
                Math.Point vector2;
                Math.Point point;

                Math.Point yvect = YVector;
                start = StartPoint;
                point = start + yvect;
                // The picked point is projected onto the line through StartPoint along YVector, so
                // only its distance across the measure line counts.
                value = ValleLia.Math.Line.Project(start, point, value);
                // With the length fixed, the projection is computed but nothing is stored.
                if (!FixDragLengthS)
                {
                    end = start;
                    length = end.Distance(value);
                    DragLengthS = length;
                    // A NaN distance is stored as zero so the later getters do not yield NaN
                    // coordinates.
                    if (Double.IsNaN(length))
                    {
                        DragLengthS = 0;
                    }
                    vector = yvect;
                    vector2 = start - value;
                    vector1 = vector2.UnitVector();
                    // start minus value points along +YVector when the point lies on the
                    // minus-YVector side; only then does the angle come out near zero and the
                    // length stay positive, matching the getter's sign.
                    if (!ValleLia.Math.Angle.IsNear(ValleLia.Math.Point.Angle(vector1, vector), 0.0))
                    {
                        DragLengthS *= -1.0;
                    }
                }
            }
        }
		/// <summary>
		///	計測点２
		/// </summary>
		public Math.Point	MeasurePoint1
		{
			get
			{
				return EndPoint;
			}
		}
		/// <summary>
		///	引出線引き出し位置（終点側）
		/// </summary>
		public Math.Point	DragPoint1
		{
			get
			{
                Math.Point vector;
                Math.Point p;

                vector = YVector * DragLengthE;
                p = EndPoint - vector;
				GC.KeepAlive( this );
				return p;
			}
			set
			{
                Math.Point start;
                Math.Point end;
                Math.Point vector;
                double length;
                Math.Point vector1;
                Math.Point vector2;
                Math.Point point;

                // Mirror of the DragPoint0 setter for the end side, writing DragLengthE unless
                // FixDragLengthE is set.
                Math.Point yvect = YVector;
                end = EndPoint;
                point = end + yvect;
                value = ValleLia.Math.Line.Project(end, point, value);
                if (!FixDragLengthE)
                {
                    start = end;
                    length =start.Distance(value);
                    DragLengthE = length;
                    if (Double.IsNaN(length))
                    {
                        DragLengthE = 0;
                    }
                    vector = yvect;
                    vector2 = end - value;
                    vector1 = vector2.UnitVector();
                    if (!ValleLia.Math.Angle.IsNear(ValleLia.Math.Point.Angle(vector1, vector), 0.0))
                    {
                        DragLengthE *= -1.0;
                    }
                }
            }
        }

		/// <summary>
		///		２次元のみ有効
		/// </summary>
		public override bool Is2D
		{
			get
			{
				// Always true for this class.
				return true;
			}
		}

		/// <summary>
		///	始点側引出線折り返し点
		///	<param name="drawingSurface">
		///	ドローイング表面
		///	</param>
		///	<returns>
		///	座標
		///	</returns>
		/// </summary>
		public Math.Point	get_GapPoint0( IDrawingSurface drawingSurface )
		{
			// Scale resolution used by all surface overloads: a nonzero standardScale gives
			// 1/standardScale (e.g. 0.01 gives 100), otherwise the surface's TransformScale, or 1
			// when the surface is null.
			double	scale = 1;
			double	standardScale = this.standardScale;
			if ( standardScale != 0 )
			{
				scale = 1 / standardScale;
			}
			else if ( drawingSurface != null )
			{
				scale = drawingSurface.TransformScale;
			}
			GC.KeepAlive( this );
			return get_GapPoint0( scale );
		}

		/// <summary>
		///	始点側引出線折り返し点
		///	<param name="scale">
		///	文字用スケール
		///	</param>
		///	<returns>
		///	座標
		///	</returns>
		/// </summary>
		public Math.Point	get_GapPoint0( double scale )
		{
			Math.Point	point;
			// DragGap/scale is added along YVector when DragLengthS is zero or positive and
			// subtracted when negative, so the sign of DragLengthS decides the direction of the
			// gap.
			if ( DragLengthS >= 0 )
			{
				point = YVector * DragGap / scale;
				point = StartPoint + point;
				GC.KeepAlive( this );
				return point;
			}
			point = YVector * DragGap / scale;
			point = StartPoint - point;
			GC.KeepAlive( this );
			return point;
		}
		/// <summary>
		///	始点側引出線折り返し点
		///	<param name="drawingSurface">
		///	ドローイング表面
		///	</param>
		///	<param name="point">
		///	座標
		///	</param>
		/// </summary>
		public void	set_GapPoint0( IDrawingSurface drawingSurface, Math.Point point )
		{
			double	scale = 1;
			double	standardScale = this.standardScale;
			if ( standardScale != 0 )
			{
				scale = 1 / standardScale;
			}
			else if ( drawingSurface != null )
			{
				scale = drawingSurface.TransformScale;
			}
			set_GapPoint0( scale, point );
		}
		/// <summary>
		///	始点側引出線折り返し点
		///	<param name="scale">
		///	文字用スケール
		///	</param>
		///	<param name="point">
		///	座標
		///	</param>
		/// </summary>
		public void	set_GapPoint0( double scale, Math.Point point )
		{
            Math.Point yvect = this.YVector;
            Math.Point t = this.StartPoint + yvect;
			point = ValleLia.Math.Line.Project( this.StartPoint, t, point );
			// The distance is multiplied by scale so DragGap is stored in the units the getter
			// divides back out; e.g. scale 100 and a point 2 units away store 200, and the getter
			// returns 200/100 = 2.
			this.DragGap = this.StartPoint.Distance( point ) * scale;
			Math.Point v_vect = yvect;
			Math.Point vect = this.StartPoint - point;
            Math.Point v = vect.UnitVector();
			// A point on the minus-YVector side makes start minus point point along YVector, so
			// DragGap is stored negative; with DragLengthS not negative the getter then adds a
			// negative offset and lands on that side again.
			if ( ValleLia.Math.Angle.IsNear( ValleLia.Math.Point.Angle( v, v_vect ), 0 ) )
			{
				this.DragGap *= -1;
			}
		}
		/// <summary>
		///	始点側引出線折り返し後座標（文字位置）
		///	<param name="drawingSurface">
		///	ドローイング表面
		///	</param>
		///	<returns>
		///	座標
		///	</returns>
		/// </summary>
		public Math.Point	get_OffsetPoint0( IDrawingSurface drawingSurface )
		{
			double	scale = 1;
			double	standardScale = this.standardScale;
			if ( standardScale != 0 )
			{
				scale = 1 / standardScale;
			}
			else if ( drawingSurface != null )
			{
				scale = drawingSurface.TransformScale;
			}
			GC.KeepAlive( this );
			return get_OffsetPoint0( scale );
		}
		/// <summary>
		///	始点側引出線折り返し後座標（文字位置）
		///	<param name="scale">
		///	縮尺
		///	</param>
		///	<returns>
		///	座標
		///	</returns>
		/// </summary>
		public Math.Point	get_OffsetPoint0( double scale )
		{
			Math.Point	point;
			if ( DragLengthS >= 0 )
			{
				// Example: DragLengthS 10, DragOffset 200, scale 100 gives YVector*8, a point 2
				// units short of DragPoint0 toward the measure line.
				point = YVector * ( DragLengthS - DragOffset / scale );
				point = StartPoint - point;
				GC.KeepAlive( this );
				return point;
			}
			// Example: DragLengthS -10 with the same offset gives YVector*(-8), again 2 units
			// short of DragPoint0, which lies at +10 along YVector.
			point = YVector * (( DragOffset / scale ) + DragLengthS );
			point = StartPoint - point;
			GC.KeepAlive( this );
			return point;
		}
		/// <summary>
		///	始点側引出線折り返し後座標（文字位置）
		///	<param name="drawingSurface">
		///	ドローイング表面
		///	</param>
		///	<param name="point">
		///	座標
		///	</param>
		/// </summary>
		public void	set_OffsetPoint0( IDrawingSurface drawingSurface, Math.Point point )
		{
			double	scale = 1;
			double	standardScale = this.standardScale;
			if ( standardScale != 0 )
			{
				scale = 1 / standardScale;
			}
			else if ( drawingSurface != null )
			{
				scale = drawingSurface.TransformScale;
			}
			set_OffsetPoint0( scale, point );
		}
		/// <summary>
		///	始点側引出線折り返し後座標（文字位置）
		///	<param name="scale">
		///	文字用スケール
		///	</param>
		///	<param name="point">
		///	座標
		///	</param>
		/// </summary>
		public void	set_OffsetPoint0( double scale, Math.Point point )
		{
            Math.Point yvect = this.YVector;
            Math.Point t = this.StartPoint + yvect;
			point = ValleLia.Math.Line.Project( this.StartPoint, t, point );
			// The point's side is not checked: DragLengthS becomes the unsigned projected distance
			// plus DragOffset/scale, and FixDragLengthS is not consulted.
			double	units = this.StartPoint.Distance( point );
			// Example: projected distance 8, DragOffset 200, scale 100 gives DragLengthS 10, which
			// the getter maps back to the same point.
			this.DragLengthS = ( this.DragOffset / scale ) + units;
		}

		/// <summary>
		///	終点側引出線折り返し点
		///	<param name="drawingSurface">
		///	ドローイング表面
		///	</param>
		///	<returns>
		///	座標
		///	</returns>
		/// </summary>
		public Math.Point	get_GapPoint1( IDrawingSurface drawingSurface )
		{
			double	scale = 1;
			double	standardScale = this.standardScale;
			if ( standardScale != 0 )
			{
				scale = 1 / standardScale;
			}
			else if ( drawingSurface != null )
			{
				scale = drawingSurface.TransformScale;
			}
			GC.KeepAlive( this );
			return get_GapPoint1( scale );
		}
		/// <summary>
		///	終点側引出線折り返し点
		///	<param name="scale">
		///	文字用スケール
		///	</param>
		///	<returns>
		///	座標
		///	</returns>
		/// </summary>
		public Math.Point	get_GapPoint1( double scale )
		{
			Math.Point	point;
			// End-side counterpart of get_GapPoint0, measured from EndPoint and signed by
			// DragLengthE.
			if ( DragLengthE >= 0 )
			{
				point = YVector * DragGap / scale;
				point = EndPoint + point;
				GC.KeepAlive( this );
				return point;
			}
			point = YVector * DragGap / scale;
			point = EndPoint - point;
			GC.KeepAlive( this );
			return point;
		}
		/// <summary>
		///	終点側引出線折り返し点
		///	<param name="drawingSurface">
		///	ドローイング表面
		///	</param>
		///	<param name="point">
		///	座標
		///	</param>
		/// </summary>
		public void	set_GapPoint1( IDrawingSurface drawingSurface, Math.Point point )
		{
			double	scale = 1;
			double	standardScale = this.standardScale;
			if ( standardScale != 0 )
			{
				scale = 1 / standardScale;
			}
			else if ( drawingSurface != null )
			{
				scale = drawingSurface.TransformScale;
			}
			set_GapPoint1( scale, point );
		}
		/// <summary>
		///	終点側引出線折り返し点
		///	<param name="scale">
		///	文字用スケール
		///	</param>
		///	<param name="point">
		///	座標
		///	</param>
		/// </summary>
		public void	set_GapPoint1( double scale, Math.Point point )
		{
            Math.Point yvect = this.YVector;
            Math.Point t = this.EndPoint + yvect;
			point = ValleLia.Math.Line.Project( this.EndPoint, t, point );
			// As in set_GapPoint0, the distance is stored multiplied by scale and negated when the
			// point lies on the minus-YVector side of EndPoint.
			this.DragGap = this.EndPoint.Distance( point ) * scale;
			Math.Point v_vect = yvect;
			Math.Point vect = this.EndPoint - point;
            Math.Point v = vect.UnitVector();
			if ( ValleLia.Math.Angle.IsNear( ValleLia.Math.Point.Angle( v, v_vect ), 0 ) )
			{
				this.DragGap *= -1;
			}
		}
		/// <summary>
		///	終点側引出線折り返し後座標（文字位置）
		///	<param name="drawingSurface">
		///	ドローイング表面
		///	</param>
		///	<returns>
		///	座標
		///	</returns>
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName( "OffsetPoint1" )]
		public Math.Point	this[ IDrawingSurface drawingSurface ]
		{
			get
			{
				// Same scale resolution as get_GapPoint0; the indexer is exposed under the name
				// OffsetPoint1 by the IndexerName attribute.
				double	scale = 1;
				double	standardScale = this.standardScale;
				if ( standardScale != 0 )
				{
					scale = 1 / standardScale;
				}
				else if ( drawingSurface != null )
				{
					scale = drawingSurface.TransformScale;
				}
				GC.KeepAlive( this );
				// Delegates to the double-keyed indexer, which holds the actual end-side offset
				// computation.
				return this[ scale ];
			}
			set
			{
				double	scale = 1;
				double	standardScale = this.standardScale;
				if ( standardScale != 0 )
				{
					scale = 1 / standardScale;
				}
				else if ( drawingSurface != null )
				{
					scale = drawingSurface.TransformScale;
				}
				this[ scale ] = value;
			}
		}
		/// <summary>
		///	終点側引出線折り返し後座標（文字位置）
		///	<param name="scale">
		///	縮尺
		///	</param>
		///	<returns>
		///	座標
		///	</returns>
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName( "OffsetPoint1" )]
		public Math.Point	this[ double scale ]
		{
			get
			{
				Math.Point	point;
				if ( DragLengthE >= 0 )
				{
					// End-side counterpart of get_OffsetPoint0: the result lies DragOffset/scale
					// short of DragPoint1 toward the measure line in both sign cases.
					point = YVector * ( DragLengthE - DragOffset / scale );
					point = EndPoint - point;
					GC.KeepAlive( this );
					return point;
				}
				point = YVector * ( DragOffset / scale + DragLengthE );
				point = EndPoint - point;
				GC.KeepAlive( this );
				return point;
			}
			set
			{
                Math.Point yvect = this.YVector;
                Math.Point t = this.EndPoint + yvect;
                value = ValleLia.Math.Line.Project(this.EndPoint, t, value);
                double units = this.EndPoint.Distance(value);
                // As in set_OffsetPoint0, DragLengthE becomes the unsigned projected distance plus
                // DragOffset/scale, whatever side the point is on.
                this.DragLengthE = (this.DragOffset / scale) + units;
            }
		}
		/// <summary>
		///	テキスト配置基点座標
		/// </summary>
		public Math.Point	TextPoint
		{
			get
			{
                // Text anchor = Center + Vector*textDistanceX + YVector*textDistanceY; e.g. Center
                // origin, distances -3 and 2 with Vector X and YVector Y give (-3,2,0).
                Math.Point vectory = YVector * textDistanceY;
                Math.Point vector = Vector * textDistanceX;
                Math.Point point = Center + vector + vectory;
                GC.KeepAlive(this);
                return point;
			}
			set
			{
                Math.Point ep;
                Math.Point t = Center + Vector;
                // The picked point is split into two components: first its projection on the
                // measure axis through Center.
                ep = ValleLia.Math.Line.Project(Center, t, value);
                textDistanceX = Center.Distance(ep);
                drawingData = null;
                Math.Point v_vector = Vector;
                Math.Point target = Center + v_vector;
                // A negative interpolation parameter is taken to mean the projection lies behind
                // Center along Vector, so the X offset is stored negative.
                if (ValleLia.Math.Line.GetProjectInterpolater(Center, target, ep) < 0.0)
                {
                    textDistanceX *= -1;
                    drawingData = null;
                }

                Math.Point p = Center + YVector;
                // Second component: projection on the YVector axis through Center, signed the same
                // way, so the getter rebuilds the same point.
                ep = ValleLia.Math.Line.Project(Center, p, value);
                textDistanceY = Center.Distance(ep);
                drawingData = null;
                Math.Point v_vvect = YVector;
                Math.Point v = Center + v_vvect;
                if (ValleLia.Math.Line.GetProjectInterpolater(Center, v, ep) < 0.0)
                {
                    textDistanceY *= -1;
                    drawingData = null;
                }
            }
		}

		/// <summary>
		///	寸法線のＸ方向寸法（上位で全方向寸法を指定可能）
		/// </summary>
		public double Length
		{
			get
			{
				return length;
			}
			set
			{
				// Stores the field directly; the end-point setters and Set3DDragPoint rely on this
				// to change the measured value.
				length = value;
				// The cache is kept only when manual text with a nonempty string is shown, since
				// that text does not depend on the length.
				if ( !manualed || String.IsNullOrEmpty( textString ) )
				{
					drawingData = null;
				}
			}
		}

		/// <summary>
		///	テキスト No.52       2012/11/13
		///	寸法線への代入文字Ｘ方向オフセット
		/// </summary>
		public double TextDistanceX {
			set {
				// Every text setter below clears drawingData so the next DrawingData read rebuilds
				// the glyph data from the new Setting.
				textDistanceX = value;
				drawingData = null;
			}
			get {
				return textDistanceX;
			}
		}

		/// <summary>
		///	テキスト No.52       2012/11/13
		///	寸法線への代入文字Ｙ方向オフセット
		/// </summary>
		public double TextDistanceY {
			set {
				textDistanceY = value;
				drawingData = null;
			}
			get {
				return textDistanceY;
			}
		}

		/// <summary>
		///	テキスト No.52                2012/11/13
		///	テキスト位置 （ 上側 ： false, 下側 ： true ）
		/// </summary>
		public bool TextLowerSide {
			set {
				textLowerSide = value;
				drawingData = null;
			}
			get {
				return textLowerSide;
			}
		}

		/// <summary>
		///	テキスト No.52       2012/11/13
		///	小数点有効桁数
		/// </summary>
		public int TextDigitNumber {
			set {
				// Takes effect through GetFormattedText, which rounds and formats to this many
				// decimals.
				textDigitNumber = value;
				drawingData = null;
			}
			get {
				return textDigitNumber;
			}
		}

		/// <summary>
		///	テキスト No.52                2012/11/13
		///	'0'自動表示（可 ： true, 不可 ： false）
		/// </summary>
		public bool TextShowZero {
			set {
				// True writes '0' placeholders after the decimal point so trailing zeros are
				// shown; false writes '#', which drops them.
				textShowZero = value;
				drawingData = null;
			}
			get {
				return textShowZero;
			}
		}

		/// <summary>
		///	テキスト No.52        2012/11/13
		///	桁区切り表示（可 ： false, 不可 ： true）
		/// </summary>
		public bool TextCommaOff {
			set {
				// The sense is inverted: true turns digit grouping off.
				textCommaOff = value;
				drawingData = null;
			}
			get {
				return textCommaOff;
			}
		}

		/// <summary>
		///	フォント名
		/// </summary>
		public string TextFamilyName {
			set {
				textFamilyName = value;
				drawingData = null;
			}
			get {
				return textFamilyName;
			}
		}

		/// <summary>
		///	ボールド指定（ボールドにする ： true, しない ： false）
		/// </summary>
		public bool TextBold {
			set {
				textBold = value;
				drawingData = null;
			}
			get {
				return textBold;
			}
		}

		/// <summary>
		///	イタリック指定（イタリックにする ： true, しない ： false）
		/// </summary>
		public bool TextItalic {
			set {
				textItalic = value;
				drawingData = null;
			}
			get {
				return textItalic;
			}
		}

		/// <summary>
		///	文字色
		/// </summary>
		public short TextColor {
			set {
				textColor = value;
				drawingData = null;
			}
			get {
				return textColor;
			}
		}

		/// <summary>
		///	文字の大きさ
		/// </summary>
		public double TextSize {
			set {
				textSize = value;
				drawingData = null;
			}
			get {
				return textSize;
			}
		}

		/// <summary>
		///	横倍率
		/// </summary>
		public double TextMagnification {
			set {
				textMagnification = value;
				drawingData = null;
			}
			get {
				return textMagnification;
			}
		}

		/// <summary>
		///	字間の割増しスペース
		/// </summary>
		public double TextSpace {
			set {
				textSpace = value;
				drawingData = null;
			}
			get {
				return textSpace;
			}
		}

		/// <summary>
		///	行間の割増しスペース
		/// </summary>
		public double TextLineSpace {
			set {
				textLineSpace = value;
				drawingData = null;
			}
			get {
				return textLineSpace;
			}
		}

		/// <summary>
		///	左右のマージンスペース
		/// </summary>
		public double TextLeftRightMargin {
			set {
				textLeftRightMargin = value;
				drawingData = null;
			}
			get {
				return textLeftRightMargin;
			}
		}

		/// <summary>
		///	上下のマージンスペース
		/// </summary>
		public double TextTopBottomMargin {
			set {
				textTopBottomMargin = value;
				drawingData = null;
			}
			get {
				return textTopBottomMargin;
			}
		}

		/// <summary>
		///	配置位置
		/// </summary>
		public Alignment TextPosition {
			set {
				textPosition = value;
				drawingData = null;
			}
			get {
				return textPosition;
			}
		}

		/// <summary>
		///	文字間の調整方法
		/// </summary>
		public Alignment TextFitting {
			set {
				textFitting = value;
				drawingData = null;
			}
			get {
				return textFitting;
			}
		}

		/// <summary>
		///	代入値の前に付加する文字列（数値の場合は切り上がる）
		/// </summary>
		public string PrefixString {
			set {
				prefixString = value;
				drawingData = null;
			}
			get {
				return prefixString;
			}
		}

		/// <summary>
		///	代入値の後に付加する文字列
		/// </summary>
		public string SuffixString {
			set {
				suffixString = value;
				drawingData = null;
			}
			get {
				return suffixString;
			}
		}

		/// <summary>
		///	表示テキスト（単体時）
		/// </summary>
		public string TextString {
			set {
				// Shown only when Manualed is true; otherwise Value formats the length instead.
				textString = value;
				drawingData = null;
			}
			get {
				return textString;
			}
		}

		/// <summary>
		/// 算出値（標準計測単位あたりの値）
		/// </summary>
		public string Value
		{
			set
			{
				// Writes the same field as TextString; the text shows only while Manualed is true.
				textString = value;
				drawingData = null;
			}
			get
			{
                string textValue;
				// Manual mode returns the stored text; otherwise the current length is formatted,
				// so the text follows geometry edits.
				if ( manualed )
				{
					textValue = textString;
				}
				else
				{
					double length = this.length;
					textValue = GetFormattedText( length );
				}
                return textValue;
			}
		}
		/// <summary>
		/// 算出値（標準計測単位あたりの値）
		/// </summary>
		public string ValueWithAffix
		{
			get
			{
                string textValue;
                // Affixes apply only in automatic mode, and null or empty affixes are skipped;
                // e.g. prefix "L=" and length 1234 with no decimals give "L=1,234" under a culture
                // using comma grouping.
                if ( !manualed )
				{
					textValue = "";
					if( !String.IsNullOrEmpty( prefixString ) )
					{
                        string temp = prefixString;
                        textValue = textValue + temp;
					}
					textValue = textValue + Value;
					if( !String.IsNullOrEmpty( suffixString ) )
					{
                        String temp = suffixString;
                        textValue = textValue + temp;
					}
				}
                else
				{
					// Manual text is returned without prefix or suffix.
					textValue = Value;
				}
                return textValue;
			}
		}

		/// <summary>
		///	手動直接指定（直接指定する ： true, しない ： false）
		/// </summary>
		public bool Manualed {
			set {
				// Switching mode changes which string Value returns, so the cache must be rebuilt.
				manualed = value;
				drawingData = null;
			}
			get {
				return manualed;
			}
		}

		/// <summary>
		///	スケーリングに対する基準となる縮尺
		/// </summary>
		public double StandardScale {
			set {
				// A nonzero value replaces the drawing surface's scale in every scale resolution
				// and turns off Setting.Scaling.
				standardScale = value;
				drawingData = null;
			}
			get {
				return standardScale;
			}
		}

		/// <summary>
		///	文字設定
		/// </summary>
		public Setting Setting {
			get
			{
                double scale;
                int scaling;
                Setting setting;

                // A new Setting is built on every read, so changing the returned object does not
                // affect this measure.
                setting = new Setting();
                setting.FamilyName = textFamilyName;
                setting.Bold = textBold;
                setting.Italic = textItalic;
                setting.Vertical = false;
                scale = standardScale;
                // Scaling is on only when standardScale is zero; the int detour ends as the bool
                // scale == 0.
                if (scale == 0)
                {
                    scaling = 1;
                }
                else
                {
                    scaling = 0;
                }
                setting.Scaling = (scaling != 0);
                setting.ScalingReviseNumber = 0;
                setting.Size = textSize;
                setting.Magnification = textMagnification;
                setting.Space = textSpace;
                setting.LineSpace = textLineSpace;
                setting.LeftRightMargin = textLeftRightMargin;
                setting.TopBottomMargin = textTopBottomMargin;
                // Setting.Scale is called with standardScale only when it is nonzero, after the
                // sizes and spaces are copied in.
                if (scale != 0)
                {
                    setting.Scale(scale);
                }
                setting.Position = textPosition;
                setting.Fitting = textFitting;
                // The displayed string includes prefix and suffix in automatic mode.
                setting.String = ValueWithAffix;
                return setting;
            }
		}
		/// <summary>
		///	ドローイングデータ
		/// </summary>
		public DrawingData DrawingData {
			get
			{
				// Lazy cache: built from Setting on first read after any invalidation; being
				// non-serialized, it is null after binary deserialization and is rebuilt here.
				if ( drawingData == null )
				{
                    Setting setting = Setting;
					drawingData = setting.CreateDrawingData();
				}
				GC.KeepAlive( this );
				return drawingData;
			}
		}
		/// <summary>
		///	垂直ベクトル
		/// </summary>
		public Math.Point YVector
		{
			get
			{
                // Perpendicular to the measure line in the measure plane; e.g. Normal (0,0,1) and
                // Vector (1,0,0) give (0,1,0).
                Math.Point vector = Math.Point.Cross(Normal, Vector);
                GC.KeepAlive( this );
				return vector;
			}
		}

        #endregion
		#region Implementation of class constants and variables

		#region Private method

        /// <summary>
		///	引出線描画情報追加
		///	<param name="points">
		///	座標配列
		///	</param>
		///	<param name="drawingSurface">
		///	ドローイング表面
		///	</param>
		///	<param name="drawEntity">
		///	描画情報
		///	</param>
		///	<param name="gdiItem">
		///	描画部品
		///	</param>
		/// </summary>
		private void CreateDrawItemsDragLine(
			Math.Point[]					points,
			IDrawingSurface			drawingSurface,
			DrawEntity				drawEntity,
			GdiItem					gdiItem )
		{
			// Circle radii start at zero, so non-circle marks let the leaders run all the way to
			// the measure points.
			double					scale = 0;
			double					markRadiusS = 0;
			double					markRadiusE = 0;
			if ( MarkTypeS == ValleLia.Drawing.EdgeMark.Type.CIRCLE )
			{
				markRadiusS = ( MarkSize.Diameter * 0.5 );
                scale = this.standardScale;
				// With a nonzero standardScale the half diameter is multiplied by surface scale
				// times standardScale; with zero it is used as is.
				if ( scale != 0 )
				{
					markRadiusS *= drawingSurface.TransformScale * scale;
				}
			}
			if ( MarkTypeE == ValleLia.Drawing.EdgeMark.Type.CIRCLE )
			{
				markRadiusE = ( MarkSize.Diameter * 0.5 );
                scale = this.standardScale;
				if ( scale != 0 )
				{
					markRadiusE *= drawingSurface.TransformScale * scale;
				}
			}

			//---	引出線始点側
			if ( !HideDragS )
			{
				// points follows GetMeasureLinePoint's layout: 0 and 1 are the measure ends, 4 and
				// 5 the start-side gap and offset points, 6 and 7 the end-side ones.
				if ( markRadiusS == 0 )
				{
					gdiItem.AddLine( points[ 4 ], points[ 0 ] );
					gdiItem.AddLine( points[ 5 ], points[ 0 ] );
				}
				else
				{
					Math.Point	vector;

                    // With a circle mark each leader stops at the circle's edge, and is skipped
                    // entirely when its far point is within the radius.
                    if ((points[ 4 ] - points[ 0 ]).Length() > markRadiusS)
					{
                        vector = ( points[ 4 ] - points[ 0 ]).UnitVector() * markRadiusS;
						Math.Point	edgePoint = points[ 0 ] + vector;
						gdiItem.AddLine( points[ 4 ], edgePoint );
					}
					if ((points[ 5 ] - points[ 0 ]).Length() > markRadiusS)
					{
                        vector = (points[ 5 ] - points[ 0 ]).UnitVector() * markRadiusS;
						Math.Point	edgePoint = points[ 0 ] + vector;
						gdiItem.AddLine( points[ 5 ], edgePoint );
					}
				}
			}
			//---	引出線終点側
			if ( !HideDragE )
			{
				if ( markRadiusE == 0 )
				{
					gdiItem.AddLine( points[ 6 ], points[ 1 ] );
					gdiItem.AddLine( points[ 7 ], points[ 1 ] );
				}
				else
				{
					Math.Point	vector;
                    
					if ((points[ 6 ] - points[ 1 ]).Length() > markRadiusE )
					{
                        vector = (points[ 6 ] - points[ 1 ]).UnitVector() * markRadiusE;
						Math.Point	edgePoint = points[ 1 ] + vector;
						gdiItem.AddLine( points[ 6 ], edgePoint );
					}
					if ((points[ 7 ] - points[ 1 ]).Length() > markRadiusE )
					{
                        vector = (points[ 7 ] - points[ 1 ]).UnitVector() * markRadiusE;
						Math.Point	edgePoint = points[ 1 ] + vector;
						gdiItem.AddLine( points[ 7 ], edgePoint );
					}
				}
			}

			// Drag points are brought into surface space (matrix, then scale) and added as search
			// ranges so the measure can be picked near its leaders.
			Math.Point dragPoint0 = this.DragPoint0;
			Math.Point dragPoint1 = this.DragPoint1;
			if ( drawingSurface != null )
			{
				dragPoint0.op_MultiplicationAssignment( drawingSurface.TransformMatrix );
				dragPoint1.op_MultiplicationAssignment( drawingSurface.TransformMatrix );
				dragPoint0.op_MultiplicationAssignment( drawingSurface.TransformScale );
				dragPoint1.op_MultiplicationAssignment( drawingSurface.TransformScale );
			}
			PointF	pt = dragPoint0.op_Implicit();
			drawEntity.AddSearchRange( pt );
			pt = dragPoint1.op_Implicit();
			drawEntity.AddSearchRange( pt );
			GC.KeepAlive( this );
		}

		/// <summary>
		///	寸法線とそれにおける引出線描画座標取得
		///	<param name="size">
		///	サイズ
		///	</param>
        ///	<param name="scaleDraw">
		///	ドローイング縮尺
		///	</param>
        ///	<param name="scalePaper">
		///	印刷縮尺
		///	</param>
		///	<param name="matrix">
		///	変形マトリクス
		///	</param>
		///	<param name="shadingFlag">
		///	シェーディングフラグ
		///	</param>
		///	<returns>
		///	座標配列
		///	</returns>
		/// </summary>
		private Math.Point[]	GetMeasureLinePoint(
			ValleLia.Drawing.EdgeMark.Size		size,
			double								scaleDraw,
            double                              scalePaper,
			ValleLia.Math.Matrix					matrix,
			bool								shadingFlag )
		{
			// Layout: 0/1 measure ends, 2/3 measure-line ends after edge-mark trimming, 4/5
			// start-side gap and offset points, 6/7 end-side gap and offset points.
			Math.Point[]		points = new Math.Point[ 8 ];
			// Returns null for a measure with NoneShowPart, before any point is computed.
			if ( NoneShowPart )
			{
				return null;
			}

            // The local named normal holds the measure direction, not the plane normal; it is
            // transformed like the points below.
            Math.Point normal = this.Vector;
            points[0] = this.StartPoint;
            points[1] = this.EndPoint;
            // Gap and offset points resolve their text-unit distances with scalePaper; points[7]
            // comes from the OffsetPoint1 indexer.
            points[4] = get_GapPoint0(scalePaper);
            points[5] = get_OffsetPoint0(scalePaper);
            points[6] = get_GapPoint1(scalePaper);
            points[7] = this[scalePaper];
            // All points are scaled by scaleDraw first and only then transformed by the matrix.
            points[0].op_MultiplicationAssignment( scaleDraw );
            points[1].op_MultiplicationAssignment( scaleDraw );
            points[4].op_MultiplicationAssignment( scaleDraw );
            points[5].op_MultiplicationAssignment( scaleDraw );
            points[6].op_MultiplicationAssignment( scaleDraw );
            points[7].op_MultiplicationAssignment( scaleDraw );

            normal.op_MultiplicationAssignment( matrix );
            points[0].op_MultiplicationAssignment( matrix );
            points[1].op_MultiplicationAssignment( matrix );
            points[4].op_MultiplicationAssignment(matrix);
            points[5].op_MultiplicationAssignment(matrix);
            points[6].op_MultiplicationAssignment(matrix);
            points[7].op_MultiplicationAssignment(matrix);

            // The line ends start as copies of the measure ends and are trimmed for circle marks
            // below.
            points[2] = points[0];
            points[3] = points[1];

            // For shading both scale arguments are scaleDraw, so the trimming radius is the plain
            // half diameter; otherwise it is scaled by scalePaper/scaleDraw.
            if ( shadingFlag )
			{
				ReviceOffsetOfEdgeMark( 
					size,
					normal, 
					scaleDraw, 
					scaleDraw, 
					ref points[ 2 ], 
					ref points[ 3 ] );
			}
			else
			{
				ReviceOffsetOfEdgeMark( 
					size,
					normal, 
					scaleDraw, 
					scalePaper, 
					ref points[ 2 ], 
					ref points[ 3 ] );
			}
			return points;
		}

		/// <summary>
		///	端末記号による寸法線端点の補正
		/// A circle end mark is drawn round its measure point, so the measure line stops at the
		/// circle's edge, as the leader lines do in CreateDrawItemsDragLine; other marks leave the
		/// ends where they are. The radius is the paper size brought to drawing units.
		/// </summary>
		private void ReviceOffsetOfEdgeMark(
			ValleLia.Drawing.EdgeMark.Size		size,
			Math.Point							normal,
			double								scaleDraw,
			double								scalePaper,
			ref Math.Point						startPoint,
			ref Math.Point						endPoint )
		{
			// Example: diameter 4, scalePaper 1, scaleDraw 2 gives radius 1; with ends (0,0) and
			// (10,0) and a circle at the start, the start moves to (1,0).
			double radius = size.Diameter * 0.5;
			if ( scaleDraw != 0 )
			{
				radius *= scalePaper / scaleDraw;
			}
			Math.Point s = startPoint;
			Math.Point e = endPoint;
			double length = ( e - s ).Length();
			// Both ends test the untrimmed length, so a line shorter than the radius keeps its
			// ends.
			if ( MarkTypeS == ValleLia.Drawing.EdgeMark.Type.CIRCLE && length > radius )
			{
				startPoint = s + ( e - s ).UnitVector() * radius;
			}
			if ( MarkTypeE == ValleLia.Drawing.EdgeMark.Type.CIRCLE && length > radius )
			{
				endPoint = e + ( s - e ).UnitVector() * radius;
			}
		}

		/// <summary>
		///	寸法線とそれにおける引出線描画座標取得
		///	<param name="drawingSurface">
		///	ドローイング表面
		///	</param>
		///	<returns>
		///	座標配列
		///	</returns>
		/// </summary>
		private Math.Point[]	GetMeasureLinePoint( IDrawingSurface drawingSurface )
		{
			// The scales and matrix default to 1, 1 and identity when the surface is null.
			double   scalePaper = 1;
			double   scaleDraw = 1;
			Matrix  matrix = Matrix.Identity;
			ValleLia.Drawing.EdgeMark.Size	size = MarkSize;
			if ( drawingSurface != null )
			{
				scalePaper = drawingSurface.TransformScale;
                double scale = this.standardScale;
                // With a surface, the local scaleDraw equals the surface scale when standardScale
                // is zero, otherwise 1/standardScale.
                if (scale == 0)
                {
                    scaleDraw = drawingSurface.TransformScale;
                }
                else
                {
                    scaleDraw = 1.0 / scale;
                }
                matrix = drawingSurface.TransformMatrix;
			}
			GC.KeepAlive( this );
			return GetMeasureLinePoint( 
				size, 
				scalePaper, 
				scaleDraw, 
				matrix,
				false );
		}

        /// <summary>
		///	寸法線のテキスト 上部描画情報追加
		///	<param name="points">
		///	座標配列
		///	</param>
		///	<param name="edge">
		///	描画範囲座標配列
		///	</param>
		///	<param name="drawingSurface">
		///	ドローイング表面
		///	</param>
		///	<param name="gdiItem">
		///	描画部品
		///	</param>
		/// </summary>
		private void CreateDrawItemsTextOverLine(
			Math.Point[]					points,
			Math.Point[]					edge,
			IDrawingSurface			drawingSurface,
			GdiItem					gdiItem )
		{
			// Radii are resolved as in CreateDrawItemsDragLine: half the diameter, times surface
			// scale and standardScale when standardScale is nonzero.
			double					markRadiusS = 0;
			double					markRadiusE = 0;
			if ( MarkTypeS == ValleLia.Drawing.EdgeMark.Type.CIRCLE )
			{
				markRadiusS = ( MarkSize.Diameter * 0.5 );
				double scale = this.standardScale;
                if ( scale != 0 )
				{
					markRadiusS *= drawingSurface.TransformScale * scale;
				}
			}
			if ( MarkTypeE == ValleLia.Drawing.EdgeMark.Type.CIRCLE )
			{
				markRadiusE = ( MarkSize.Diameter * 0.5 );
				double scale = this.standardScale;
                if ( scale != 0 )
				{
					markRadiusE *= drawingSurface.TransformScale * scale;
				}
			}

			// Parameters of two text corners along the line from points[1] toward points[0];
			// values above 1 lie past points[0].
			double	t1 = ValleLia.Math.Line.GetProjectInterpolater( points[ 1 ], points[ 0 ], edge[ 0 ] );
			double	t2 = ValleLia.Math.Line.GetProjectInterpolater( points[ 1 ], points[ 0 ], edge[ 1 ] );
			
			double	t = t1;
			if ( t < t2 )
			{
				t = t2;
			}
			// Example: points[1] (10,0), points[0] (0,0), corner x -3 gives t 1.3, and Lerp yields
			// (-3,0), so an extension line runs from there back to the start.
			if ( t > 1 )						//  文字領域が計測領域からはみ出る場合
			{
                Math.Point p = ValleLia.Math.Line.Lerp(points[1], points[0], t);
                points[2] = p;
				if ( markRadiusS == 0 )
				{
					gdiItem.AddLine( points[ 2 ], points[ 0 ] );
				}
				else
				{
					Math.Point	vector;
					if ((points[ 2 ] - points[ 0 ]).Length() > markRadiusS)
					{
                        vector = (points[ 2 ] - points[ 0]).UnitVector() * markRadiusS;
						Math.Point	edgePoint = points[ 0 ] + vector;
						gdiItem.AddLine( points[ 2 ], edgePoint );
					}
				}
			}
			// Reversing the parameters checks the other direction: a corner at x 12 gives t -0.2,
			// hence 1.2, and the line is extended past points[1] to (12,0).
			t1 = 1 - t1;
			t2 = 1 - t2;
			t = t1;
			if ( t < t2 )
			{
				t = t2;
			}
			if ( t > 1 )						//  文字領域が計測領域からはみ出る場合
			{
                Math.Point p = ValleLia.Math.Line.Lerp(points[0], points[1], t);
                points[3] = p;
                if ( markRadiusE == 0 )
				{
					gdiItem.AddLine( points[ 3 ], points[ 1 ] );
				}
				else
				{
					Math.Point	vector;
                    if ((points[ 3 ] - points[ 1 ]).Length() > markRadiusE)
					{
                        vector = (points[3] - points[1]).UnitVector() * markRadiusE;
						Math.Point edgePoint = points[ 1 ] + vector;
						gdiItem.AddLine( points[ 3 ], edgePoint );
					}
				}
			}
            GC.KeepAlive( this );
		}

		/// <summary>
		///	寸法線テキストの領域取得
		///	<param name="viewScale">
		///	表示スケール
		///	</param>
		///	<returns>
		///	領域座標（四点）
		///	</returns>
		/// </summary>
		private Math.Point[] GetEdge( double viewScale )
		{
			// Builds the text box corners in the text's own axes, as multiples of the character
			// width and height (per 1000 units of the range).
			Math.Point[]			pts = new Math.Point[ 4 ];

			double	textScale = DrawingData.CharacterWidth / 1000;
			double	textScale0 = DrawingData.CharacterHeight / 1000;
			// When DrawingData does not scale with the view, the box is multiplied by viewScale so
			// its size follows the caller's scale.
			if ( DrawingData.Scaling == false )
			{
				textScale *= viewScale;
				textScale0 *= viewScale;
			}

            RectangleF range = DrawingData.Range;
			// Y is negated: corners run left-bottom, right-bottom, right-top, left-top; e.g. range
			// (0,0,2000,1000) at factor 1 gives (0,-1000), (2000,-1000), (2000,0), (0,0).
			pts[ 0 ].X =  range.X * textScale;
			pts[ 0 ].Y = ( -range.Y - range.Height ) * textScale0;

			pts[ 1 ].X =  ( range.Width + range.X ) * textScale;
			pts[ 1 ].Y = ( -range.Y - range.Height ) * textScale0;

			pts[ 2 ].X =  ( range.Width + range.X ) * textScale;
			pts[ 2 ].Y = ( -range.Y ) * textScale0;

			pts[ 3 ].X =  range.X * textScale;
			pts[ 3 ].Y = ( -range.Y ) * textScale0;

		
			GC.KeepAlive( this );
			return pts;
		}

		/// <summary>
		///	ベクトルの符号が同じか検査
		///	<param name="value1">
		///	検査値１
		///	</param>
		///	<param name="value2">
		///	検査値２
		///	</param>
		///	<returns>
		///	判定結果（ true:同一符号, false:異符号 ）
		///	</returns>
		/// </summary>
		private bool	IsSameSign(
			double		value1,
			double		value2 )
		{
			int res;
			// True only when both values are strictly positive or both strictly negative; a zero
			// on either side gives false.
			if ( ( value1 > 0 && value2 > 0 ) || ( value1 < 0 && value2 < 0 ) )
			{
				res = 1;
			}
			else
			{
				res = 0;
			}
			return ( res != 0 );
		}

		/// <summary>
		///	指示点の調整
		///	<param name="dragPoint0">
		///	引出線始点側
		///	</param>
		///	<param name="dragPoint1">
		///	引出線終点側
		///	</param>
		///	<returns>
		///	引出線引き出し点算出間隔
		///	</returns>
		/// </summary>
		private double Get3DDragPoint(
			ref Math.Point dragPoint0,
			ref Math.Point dragPoint1 )
		{
			// Decides which leader length drives a 3D edit: with the start side free, DragLengthS
			// is returned, and if the end side is fixed its drag point is moved to the same
			// length.
			if ( !FixDragLengthS )
			{
				if ( FixDragLengthE )
				{
					Math.Point vector = YVector * DragLengthS;
					Math.Point p = EndPoint - vector;
					dragPoint1 = p;
				}
				GC.KeepAlive( this );
				return DragLengthS;
			}
			// Start fixed, end free: the start drag point is rebuilt from DragLengthE, which is
			// returned.
			if ( !FixDragLengthE )
			{
				Math.Point	vector = YVector * DragLengthE;
				Math.Point	p = StartPoint - vector;
				dragPoint0 = p;
				GC.KeepAlive( this );
				return DragLengthE;
			}
			// Both fixed: the side whose given drag point lies farther from its measure point
			// wins; a tie goes to the end side.
			Math.Point	start = this.StartPoint;
			Math.Point	end = this.EndPoint;
			double	d1 = start.Distance( dragPoint0 );
			double	 d2 = end.Distance( dragPoint1 );
			if ( d1 > d2 )
			{
				Math.Point	vector = YVector * DragLengthS;
				Math.Point	p = EndPoint - vector;
				dragPoint1 = p;
				GC.KeepAlive( this );
				return DragLengthS;
			}
			else
			{
				Math.Point	vector = YVector * DragLengthE;
				Math.Point	p = StartPoint - vector;
				dragPoint0 = p;
				GC.KeepAlive( this );
				return DragLengthE;
			}
		}

		/// <summary>
		/// 文字の外郭線を求める
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <returns></returns>
		public Math.Point[] GetTextEdge(IDrawingSurface drawingSurface)
		{
			// Returns the four text box corners in model coordinates, as CreatePrimitiveMeasure
			// lays out the text for the same orientation.
			Math.Point[]		edge;
			Math.Point 		textPoint = this.TextPoint;
			Math.Point 		normal = this.Normal;
			Math.Point 		vect = this.Vector;
			double		viewScale = 1;
			if( drawingSurface != null )
			{
				normal.op_MultiplicationAssignment( drawingSurface.TransformMatrix );
				vect.op_MultiplicationAssignment( drawingSurface.TransformMatrix );
				viewScale = drawingSurface.TransformScale;
				// The surface-transformed normal decides billboard flattening: if it is not
				// reported vertical to Z, the text is laid in the XY plane with a horizontal unit
				// direction.
				if( Billboard )
				{
                    Math.Point size = ValleLia.Math.Point.ZVector;
                    if ( !normal.IsVertical( size ) )
					{
						normal = ValleLia.Math.Point.ZVector;
						vect.Z = 0;
						vect = vect.UnitVector();
					}
				}
			}
            Math.Point g = this.Normal;
            Math.Point point = this.Vector;
            Math.Point point1 = new Math.Point();
			// In the billboard case the flattened axes are brought back to model space through the
			// reverse matrix.
			if ( drawingSurface != null && Billboard )
			{
                Math.Point q = ValleLia.Math.Point.ZVector;
				if ( !normal.IsVertical( q ) )
				{
                    Matrix matrix = drawingSurface.TransformReverseMatrix;
                    g = normal * matrix;
                    Matrix matrix2 = drawingSurface.TransformReverseMatrix;
                    point = vect * matrix2;
				}
			}
			// The text direction is reversed when the transformed direction would read backwards,
			// and the normal is flipped when it faces minus Z, so the text faces the viewer.
			if ( ValleLia.Drawing.Text.Calc.IsReverse( vect ) )
			{
                point.Reverse();
			}
			if( normal.Z < 0 )
			{
                g.Reverse();
			}

            // The text's up axis is the cross of the normal and the text direction; TextReverse
            // then turns both axes round.
            point1 = ValleLia.Math.Point.Cross( g, point );
			if ( TextReverse )
			{
				point = -point;
				point1 = -point1;
			}

            // GetEdge(1) returns unscaled box corners; the loop maps each corner to textPoint +
            // direction*x + up*y.
            edge = this.GetEdge( 1 );
			for ( int i = 0; i < 4; i++ )
			{
                Math.Point pt;
                // Text that scales with the view is divided by viewScale here so the corner stays
                // the same on screen.
                if ( Setting.Scaling && drawingSurface != null )
				{
                    Math.Point source = point1 * (edge[i].Y / viewScale);
                    Math.Point point2 = point * (edge[i].X / viewScale);
                    pt = textPoint + point2 + source;
					edge[ i ] = pt;
				}	
				else
				{
                    Math.Point target = point1 * edge[i].Y;
                    Math.Point point3 = point * edge[i].X;
                    pt = textPoint + point3 + target;
					edge[ i ] = pt;
				}
			}

			GC.KeepAlive( this );
			return edge;
		}

		#endregion
		#region Public method

		/// <summary>
		///	寸法線描画用プリミティブリスト取得
		///	<param name="scaleDraw">
		///	ドローイング縮尺
		///	</param>
        ///	<param name="scalePaper">
		///	印刷縮尺
		///	</param>
        ///	<param name="matrix">
		///	変形マトリクス
		///	</param>
		///	<param name="shadingFlag">
		///	シェーディングフラグ
		///	</param>
		///	<param name="is3D">
		/// ３次元モデリングフラグ
		///	</param>
		///	<returns>
		///	プリミティブリスト
		///	</returns>
		/// </summary>
		public PrimitiveList CreatePrimitiveMeasure(
			double				scaleDraw,
            double              scalePaper,
			ValleLia.Math.Matrix  matrix,
			bool				shadingFlag,
			bool				is3D )
		{
			int				i;
			double			markRadius;
			Math.Point[]			points;
			Text			text;
			Line			line;

			// The text anchor stays in model coordinates; the transformed normal and direction are
			// used only to choose the text's orientation.
			Math.Point			textPoint = TextPoint;
			Math.Point			transNormal = this.Normal;
			Math.Point			transVect = this.Vector;
			transNormal.op_MultiplicationAssignment( matrix );
			transVect.op_MultiplicationAssignment( matrix );
			Math.Point			normal = this.Normal;
			Math.Point			vect = this.Vector;
			Math.Point tx = new Math.Point();
			// In 3D mode the cross of normal and direction is checked: a Z component below -0.001
			// reverses the direction, and a near-zero one defers to the reading-direction test.
			if ( is3D )
			{
				tx = Math.Point.Cross( normal, vect );
				double dnm = tx.Z;
				if ( dnm < -0.001 )	// 逆向きなので符号反転
				{
					vect.Reverse();
				}
				else if ( ValleLia.Math.Calc.IsNearZero( dnm ) && ValleLia.Drawing.Text.Calc.IsReverse( transVect ) )
				{
					vect.Reverse();
				}
			}
			else if ( ValleLia.Drawing.Text.Calc.IsReverse( transVect ) )
			{
				vect.Reverse();
			}
			// A normal facing minus Z after transformation is reversed so the text is laid out
			// toward the viewer.
			if( transNormal.Z < 0 )
			{
				normal.Reverse();
			}
			// Billboard text in a plane not reported vertical to Z is laid flat with Z as its
			// normal and a horizontal unit direction.
			if ( Billboard )
			{
                Math.Point vector = ValleLia.Math.Point.ZVector;
                if ( !normal.IsVertical( vector ) )
				{
					normal = ValleLia.Math.Point.ZVector;
					vect.Z = 0;
					vect = vect.UnitVector();
				}
			}
			// tx is the text's up axis, recomputed after all the flips above.
			tx = Math.Point.Cross( normal, vect );
			if ( TextReverse )
			{
				vect = -vect;
				tx = -tx;
			}

			// The text box is sized with scalePaper and placed around textPoint, giving the
			// corners used for the overrun checks below.
			Math.Point[]	edge = GetEdge( scalePaper );
			for ( i = 0; i < 4; i++ )
			{
				Math.Point ty = tx * edge[ i ].Y;
				Math.Point point = vect * edge[ i ].X;
				Math.Point pt = textPoint + point + ty;
				edge[ i ] = pt;
			}
			PrimitiveList	primitiveList = new PrimitiveList();

			EdgeMark.Size	edgeMarkSize = MarkSize;
			// The mark size is divided by scalePaper, so marks keep the same paper size at any
			// drawing scale.
			edgeMarkSize.Scale( (float)( 1.0 / scalePaper ) );

			//---	テキスト追加
			text = new Text();
			short textColor = this.textColor;
			// A text color of zero means the text follows PenColor.
			if ( textColor == 0 )
			{
				text.PenColor = PenColor;
			}
			else
			{
				text.PenColor = textColor;
			}
			text.PenWidth = PenWidth;
			text.PenPattern = PenPattern;
			text.CGColor = CGColor;
            Setting setting = Setting;
            text.Setting = setting;
            text.TypeOfText = Text.DrawingType.Plane;
            text.Point = textPoint;
            text.Vector = vect;
            text.Normal = normal;
			primitiveList.Add( text );

			// Here the scale arguments go through in order, and shadingFlag selects the trimming
			// radius.
			points = GetMeasureLinePoint( edgeMarkSize, scaleDraw, scalePaper, matrix, shadingFlag );
			//---	寸法線追加
			line = new Line();
			line.PenColor = PenColor;
			line.PenWidth = PenWidth;
			line.PenPattern = PenPattern;
			line.CGColor = CGColor;
			// The main measure line uses the trimmed ends 2 and 3, not the measure points.
			line.Shape.S = points[ 2 ];
			line.Shape.E = points[ 3 ];
			primitiveList.Add( line );

			var	line2 = line;

			// One radius, from the already scaled mark size, is used for both ends.
			markRadius = ( edgeMarkSize.Diameter * 0.5 );

			// Circle marks give two leaders per side, each from a gap or offset point to the
			// circle's edge; other marks give one line from the gap point to the offset point.
			if ( !HideDragS )
			{
				//---	始点側引出線追加
				if ( MarkTypeS == ValleLia.Drawing.EdgeMark.Type.CIRCLE )
				{
                    if ((points[4] - points[0]).Length() > markRadius)
					{
						line = new Line();
						line.PenColor = PenColor;
						line.PenWidth = PenWidth;
						line.PenPattern = PenPattern;
						line.Shape.S = points[ 4 ];
                        Math.Point ty = points[4] - points[0];
                        Math.Point point = ty.UnitVector() * markRadius;
                        Math.Point pt = points[0] + point;
                        line.Shape.E = pt;
						primitiveList.Add( line );
					}
                    if ((points[5] - points[0]).Length() > markRadius)
					{
						line = new Line();
						line.PenColor = PenColor;
						line.PenWidth = PenWidth;
						line.PenPattern = PenPattern;
						line.Shape.S = points[ 5 ];
                        Math.Point ty = points[5] - points[0];
                        Math.Point point = ty.UnitVector() * markRadius;
                        Math.Point pt = points[0] + point;
                        line.Shape.E = pt;
						primitiveList.Add( line );
					}
				}
				else
				{
					line = new Line();
					line.PenColor = PenColor;
					line.PenWidth = PenWidth;
					line.PenPattern = PenPattern;
					line.Shape.S = points[ 4 ];
					line.Shape.E = points[ 5 ];
					primitiveList.Add( line );
				}
			}
			//---	終点側引出線追加
			if ( !HideDragE )
			{
				// Same as the start side, around points[1] with points 6 and 7.
				if ( MarkTypeE == ValleLia.Drawing.EdgeMark.Type.CIRCLE )
				{
                    if ((points[6] - points[1]).Length() > markRadius)
					{
						line = new Line();
						line.PenColor = PenColor;
						line.PenWidth = PenWidth;
						line.PenPattern = PenPattern;
						line.Shape.S = points[ 6 ];
                        Math.Point vector = points[6] - points[1];
                        Math.Point vect2 = vector.UnitVector() * markRadius;
                        Math.Point pt = points[1] + vect2;
                        line.Shape.E = pt;
                        primitiveList.Add( line );
					}
                    if ((points[7] - points[1]).Length() > markRadius)
					{
						line = new Line();
						line.PenColor = PenColor;
						line.PenWidth = PenWidth;
						line.PenPattern = PenPattern;
						line.Shape.S = points[ 7 ];
                        Math.Point vector = points[7] - points[1];
                        Math.Point vect2 = vector.UnitVector() * markRadius;
                        Math.Point pt = points[1] + vect2;
                        line.Shape.E = pt;
                        primitiveList.Add( line );
					}
				}
				else
				{
					line = new Line();
					line.PenColor = PenColor;
					line.PenWidth = PenWidth;
					line.PenPattern = PenPattern;
					line.Shape.S = points[ 6 ];
					line.Shape.E = points[ 7 ];
					primitiveList.Add( line );
				}
			}
            // Uses diagonal corners 0 and 2 of the text box; a parameter above 1 along points[1]
            // to points[0] means the text runs past the start.
            double t1 = ValleLia.Math.Line.GetProjectInterpolater(points[1], points[0], edge[0]);
            double t2 = ValleLia.Math.Line.GetProjectInterpolater(points[1], points[0], edge[2]);

            double t;
            if (t1 > t2)
            {
                t = t1;
            }
            else
            {
                t = t2;
            }
            // The extension reaches from the overrun point back to the start, stopping at the
            // circle's edge for a circle mark and skipped when within the radius.
            if (t > 1)                        //  文字領域が計測領域からはみ出る場合
            {
                Math.Point p = ValleLia.Math.Line.Lerp(points[1], points[0], t);
                points[2] = p;
                if (MarkTypeS != ValleLia.Drawing.EdgeMark.Type.CIRCLE)
                {
                    line = new Line();
                    line.PenColor = PenColor;
                    line.PenWidth = PenWidth;
                    line.PenPattern = PenPattern;
                    line.Shape.S = points[2];
                    line.Shape.E = points[0];
                    primitiveList.Add(line);
                }
                else if ((points[2] - points[0]).Length() > markRadius)
                {
                    line2 = new Line();
                    line2.PenColor = PenColor;
                    line2.PenWidth = PenWidth;
                    line2.PenPattern = PenPattern;
                    line2.Shape.S = points[2];
                    Math.Point p1 = points[2] - points[0];
                    Math.Point p2 = p1.UnitVector() * markRadius;
                    Math.Point p3 = points[0] + p2;
                    line2.Shape.E = p3;
                    primitiveList.Add(line2);
                }
            }
            // The same test toward the end side, using one minus each parameter.
            t1 = 1d - t1;
            t2 = 1d - t2;

            if (t1 > t2)
            {
                t = t1;
            }
            else
            {
                t = t2;
            }

            if (t > 1d)						 
            {
                Math.Point p = ValleLia.Math.Line.Lerp(points[0], points[1], t);
                points[3] = p;
                if (MarkTypeE != ValleLia.Drawing.EdgeMark.Type.CIRCLE)
                {
                    line = new Line();
                    line.PenColor = PenColor;
                    line.PenWidth = PenWidth;
                    line.PenPattern = PenPattern;
                    line.Shape.S = points[3];
                    line.Shape.E = points[1];
                    primitiveList.Add(line);
                }
                else if ((points[3] - points[1]).Length() > markRadius)
                {
                    line = new Line();
                    line.PenColor = PenColor;
                    line.PenWidth = PenWidth;
                    line.PenPattern = PenPattern;
                    line.Shape.S = points[3];
                    Math.Point p1 = points[3] - points[1];
                    Math.Point p2 = p1.UnitVector() * markRadius;
                    Math.Point p3 = points[1] + p2;
                    line.Shape.E = p3;
                    primitiveList.Add(line);
                }
            }
            // Start and end marks are added pointing outward along minus Vector and Vector at the
            // trimmed line ends.
            Math.Point tem = -Vector;
            primitiveList.AddRange(Primitive.ExplodeEdgeMark(MarkTypeS,
                EdgeMark.Direction.OUTSIDE,
				edgeMarkSize,
				points[ 0 ],
				tem,
                Normal,
                PenColor,
                PenWidth,
                PenPattern));

            primitiveList.AddRange(Primitive.ExplodeEdgeMark(MarkTypeE,
                EdgeMark.Direction.OUTSIDE,
                edgeMarkSize,
                points[1],
                Vector,
                Normal,
                PenColor,
                PenWidth,
                PenPattern));

            GC.KeepAlive( this );
			return primitiveList;
		}

		/// <summary>
		///	寸法線描画用プリミティブリスト取得
		///	<param name="drawingSurface">
		///	ドローイング表面
		///	</param>
		///	<returns>
		///	プリミティブリスト
		///	</returns>
		/// </summary>
		public PrimitiveList CreatePrimitiveMeasure( IDrawingSurface drawingSurface )
		{
			// Draw and paper scale are both the surface scale; neither shading trimming nor 3D
			// orientation is applied.
			double		scale = 1;
			Matrix	    matrix = Matrix.Identity;
			if ( drawingSurface != null )
			{
				scale = drawingSurface.TransformScale;
				matrix = drawingSurface.TransformMatrix;
			}
			GC.KeepAlive( this );
			return CreatePrimitiveMeasure( 
				scale, scale, matrix, false, false );
		}

		/// <summary>
		///	整形済みテキスト取得
		///	<param name="value">
		///	値
		///	</param>
		///	<returns>
		///	整形済みテキスト
		///	</returns>
		/// </summary>
		public string GetFormattedText( double value )
		{
			String	formatString;
			// Example: grouping on, 2 decimals, ShowZero on gives "#,##0.00", so 1234.5 becomes
			// "1,234.50"; with ShowZero off the format is "#,##0.##" and the result is "1,234.5".
			if ( textCommaOff )
			{
				formatString = "0";
			}
			else
			{
				formatString = "#,##0";
			}

			String temp, target;
            // The value is rounded with ValleLia.Math.Calc.Round to the same number of decimals
            // before formatting; ToString applies the current culture's separators.
            if (textDigitNumber == 0)
			{
                double number = ValleLia.Math.Calc.Round(value, 0);
                target = number.ToString(formatString);
			}
			else
			{
                formatString = formatString + "." ;
                for (int i = 0; i < textDigitNumber; i++)
                {
                    if (textShowZero)
                    {
                        temp = "0";
                    }
                    else
                    {
                        temp = "#";
                    }
                    formatString = formatString + temp;
                }
                int  textDigits = textDigitNumber;
                double numbers = ValleLia.Math.Calc.Round(value, textDigits);
                target = numbers.ToString( formatString );
			}
			GC.KeepAlive( this );
			return target;
		}

		/// <summary>
		///	寸法線描画用プリミティブリスト取得
		///	<param name="sPoint">
		///	計測点始点
		///	</param>
		///	<param name="ePoint">
		///	計測点終点
		///	</param>
		/// </summary>
		public void	Set3DDragPoint(
			Math.Point	sPoint,
			Math.Point	ePoint )
		{
			double	units;
			// Rebuilds the measure so its drag points land on the two given points, keeping the
			// leader length chosen by Get3DDragPoint.
			Math.Point	dragPoint0 = DragPoint0;
            Math.Point dragPoint1 = this.DragPoint1;
            double dragLength = Get3DDragPoint(ref dragPoint0, ref dragPoint1);
			// Nothing changes when both adjusted drag points already match the targets.
			if (dragPoint0.IsNear( sPoint ) && dragPoint1.IsNear( ePoint ))
			{
				GC.KeepAlive( this );
				return;
			}
			Math.Point st_pEpvect = ePoint - sPoint;
			Math.Point st_pEpvect_unit = st_pEpvect.UnitVector();
			// When the new direction is not parallel to Vector, the orientation is rebuilt; units
			// holds an angle in this block.
			if (!st_pEpvect_unit.IsParallel( Vector ))
			{
				units = 0;
				Math.Point carriedVector = new Math.Point();
                Math.Point point = ValleLia.Math.Point.ZVector;
                // The angle records how far the current YVector is turned about Vector from a
                // carried reference axis, Z in general.
                if ( !point.IsParallel( Vector ) )
				{
					carriedVector = ValleLia.Math.Point.ZVector;
					Math.Point v_yvect = YVector;
					Matrix matrix = ValleLia.Math.Matrix.ToPlane( Vector, v_yvect );
                    Math.Point pt = YVector * matrix;
                    point = ValleLia.Math.Point.ZVector * matrix;
                    units = ValleLia.Math.Point.AngleXY(point, pt);
                    Matrix matrix2 = ValleLia.Math.Matrix.RotationV( Vector, units );
                    Math.Point oP = ValleLia.Math.Point.ZVector * matrix2;
                    Math.Point carriedVector1 = YVector;
					if ( !oP.IsSameDirection( carriedVector1 ) )
					{
						units = -units;
					}
				}
				else
				{
					// When Vector is parallel to Z, the Y axis serves as the carried reference
					// instead.
					carriedVector = ValleLia.Math.Point.YVector;
					//	Ｘ軸ベクトルが鉛直の場合
					Math.Point yvect = YVector;
                    Math.Point point2 = ValleLia.Math.Point.YVector;
                    if (!point2.IsParallel(yvect))
					{
                        Math.Point matrix = YVector;
						units = ValleLia.Math.Point.AngleXY( ValleLia.Math.Point.YVector, matrix );
						Matrix matrix3 = ValleLia.Math.Matrix.RotationV( Vector, units );
						Math.Point pt = ValleLia.Math.Point.YVector * matrix3;
						Math.Point v = YVector;
						if ( !pt.IsSameDirection( v ) )
						{
							units = -units;
						}
					}
				}
				Math.Point carried_vec_X_yvect;
                Math.Point carried_vect = YVector;
				// The old YVector is saved before Vector changes, because YVector is derived from
				// Vector.
				Vector = st_pEpvect_unit;
				// If the carried axis is parallel to the new Vector it cannot define a plane, so
				// it is switched to the other of Y and Z.
				if ( carriedVector.IsParallel( Vector ) )
				{
					carried_vec_X_yvect = ValleLia.Math.Point.ZVector;
					if ( carried_vec_X_yvect.IsParallel( carriedVector ) )
					{
						carriedVector = ValleLia.Math.Point.YVector;
					}
					else
					{
						carriedVector = ValleLia.Math.Point.ZVector;
					}
				}
				// The carried axis is turned by the recorded angle about the new Vector, and the
				// new Normal is built from it, keeping the plane's tilt about the measure line.
				Matrix matrix4 = ValleLia.Math.Matrix.RotationV( Vector, units );
				Math.Point point3 = Math.Point.Cross( (carriedVector * matrix4), Vector );
				Math.Point point4 = point3.UnitVector();
				Normal = point4;
				// The Normal is flipped when the new YVector points against the old one or is
				// reported perpendicular to it, so leaders stay on the same side.
				if ( (carried_vect.ComponentsOfVector( YVector ) < 0)
					|| carried_vect.IsVertical( YVector ) )
				{
					Math.Point temp = -Normal;
					Normal = temp;
				}
			}	
			Math.Point t_p_v = YVector * dragLength;

            // The measure line runs through the midpoint of the drag points, shifted by dragLength
            // along YVector, matching DragPoint = end - YVector*length.
            Center = (sPoint + ePoint) * 0.5 + t_p_v;
			double st_pEplen = sPoint.Distance( ePoint );
			Length = st_pEplen;
			GC.KeepAlive( this );
		}

		/// <summary>
		///	寸法線描画用プリミティブリスト取得
		///	<param name="point">
		///	計測点始点
		///	</param>
		///	<param name="isStart">
		///	引出線引き出し点算出間隔
		///	</param>
		/// </summary>
		public void	Set3DDragPoint(
			Math.Point	point,
			bool	isStart )
		{
			// Single-point variant: both drag points are adjusted, one is replaced by the given
			// point, and the two-point overload does the rebuild.
			Math.Point	dragPoint0 = DragPoint0;
			Math.Point	dragPoint1 = DragPoint1;
			// Only the adjustments to the ref points matter here; the returned length is ignored.
			Get3DDragPoint( ref dragPoint0, ref dragPoint1 );
			if ( isStart )
			{
				if ( dragPoint0.IsNear( point ) )
				{
					GC.KeepAlive( this );
					return;
				}
				dragPoint0 = point;
			}
			else
			{
				if ( dragPoint1.IsNear( point ) )
				{
					GC.KeepAlive( this );
					return;
				}
				dragPoint1 = point;
			}
			Set3DDragPoint( dragPoint0, dragPoint1 );
		}

        /// <summary>
		///	３次元形活用寸法線の基本ベクトル取得
		///	<param name="viewport">
		///	ビューポート
		///	</param>
        ///	<param name="measureVector">
		///	寸法線ベクトル
		///	</param>
        ///	<param name="dragLengthVector">
		///	引出線ベクトル
		///	</param>
		///	<returns>
		///	法線
		///	</returns>
		/// </summary>
		public static Math.Point Get3DTypeNormal(
			Viewport viewport,
			Math.Point measureVector,
			Math.Point dragLengthVector )
		{
			double	elev;
			// The view counts as oblique only with a viewport whose elevation is not near 0, 90 or
			// 180.
			bool	oblique = false;
			Math.Point point;
			Math.Point	normal;
			if( viewport != null ) 
			{
				ValleLia.Math.View	view = viewport.View;
				elev = view.Elevation;
				if ( !ValleLia.Math.Calc.IsNearValue( elev, 0 ) && !ValleLia.Math.Calc.IsNearValue( elev, 90 ) )
				{
					if( !ValleLia.Math.Calc.IsNearValue( elev, 180 ) )
					{
						oblique = true;
					}
				}
			}
						
			Math.Point	point2 = new Math.Point();
			Math.Point[] point1 = new Math.Point[ 2 ];
			if( oblique )
			{
				point = ValleLia.Math.Point.ZVector;
				// Oblique view with a usable leader direction not parallel to Z: the normal comes
				// from the leader and measure directions.
				if( !dragLengthVector.IsEmpty() && !point.IsParallel( dragLengthVector ) )
				{
					point = ValleLia.Math.Point.ZVector;
					// A vertical measure gives the unit cross of the leader direction and the
					// measure direction.
					if( point.IsParallel( measureVector ) )
					{
						point = Math.Point.Cross( dragLengthVector, measureVector );
						point2 = point.UnitVector();
					}
					else
					{
						point = ValleLia.Math.Point.ZVector;
						point = Math.Point.Cross( point, measureVector );
						point1[ 1 ] = Math.Point.Cross( point.UnitVector(), measureVector );
						point2 = point1[ 1 ].UnitVector();
						point = ValleLia.Math.Point.ZVector;
						// Otherwise the normal is Z made perpendicular to the measure direction,
						// flipped when its Z component is negative.
						if ( point.ComponentsOfVector( point2 ) < 0 )
						{
							point2 = -point2;
						}
					}
				}
				else if( ValleLia.Math.Point.ZVector.IsParallel( measureVector ) )
				{
					// Without a usable leader direction: X crossed with a vertical measure, or Z
					// crossed with any other.
					point2 = Math.Point.Cross( ValleLia.Math.Point.XVector, measureVector );
					point2 = point2.UnitVector();
				}
				else
				{
					point2 = Math.Point.Cross( ValleLia.Math.Point.ZVector, measureVector );
					point2 = point2.UnitVector();
				}
			}
			else
			{
				normal = new Math.Point();
				// Not oblique: the reference axis is the viewport normal, or its Vector when that
				// normal is parallel to the measure; with no viewport it is Z or X.
				if( viewport == null )
				{
                    Math.Point vect = ValleLia.Math.Point.ZVector;
                    if ( vect.IsParallel( measureVector ) )
					{
                        normal = ValleLia.Math.Point.ZVector;
					}
					else
					{
                        normal = ValleLia.Math.Point.XVector;
					}
				}
				else
				{
					normal = viewport.Normal;
					if( normal.IsParallel( measureVector ) )
					{
						normal = viewport.Vector;
					}
				}
				// The double cross removes the measure-direction part of the reference; e.g.
				// reference Z and measure X give Y, then minus Z, flipped to Z.
				point1[ 0 ] = Math.Point.Cross( normal, measureVector );
				point = point1[ 0 ];
				point = point.UnitVector();
				point = Math.Point.Cross( point, measureVector );
				point1[ 1 ] = point;
				point = point1[ 1 ];
				point2 = point.UnitVector();
				if( normal.ComponentsOfVector( point2 ) < 0 )
				{
					point2 = -point2;
				}
			}
			return point2;
		}
		/// <summary>
		///	３次元形活用寸法線の基本ベクトル取得
		///	<param name="viewport">
		///	ビューポート
		///	</param>
		///	<param name="measureVector">
		///	寸法線ベクトル
		///	</param>
		///	<returns>
		///	法線
		///	</returns>
		/// </summary>
		public static Math.Point Get3DTypeNormal(
			Viewport viewport,
			Math.Point measureVector )
		{
			// Passes an empty leader direction, which sends oblique views to the Z- or X-based
			// branches.
			Math.Point dragLengthVector = Math.Point.Empty;
			return Get3DTypeNormal( viewport, measureVector, dragLengthVector );
		}

		public override Primitive Clone()
		{
            // A fresh instance filled by Copy, so the clone shares no cache.
            Measure result = new Measure();
			result.Copy( this );
			return result;
		}

		public override void Copy( Primitive sourcePrimitive )
		{
			// Base fields are copied first; a source that is not a Measure copies only those.
			base.Copy( sourcePrimitive );
			Measure src = sourcePrimitive as Measure;
			if ( src != null )
			{
				PenColor = src.PenColor;
				PenWidth = src.PenWidth;
				PenPattern = src.PenPattern;
				CGColor = src.CGColor;
				Normal = src.Normal;
				Vector = src.Vector;
				Center = src.Center;
				// Length is set through the property while manualed still holds this instance's
				// old value; the cache is cleared again at the end anyway.
				Length = src.length;
				MarkTypeS = src.MarkTypeS;
				MarkTypeE = src.MarkTypeE;
				MarkSize = src.MarkSize;
				HideMeasure = src.HideMeasure;
				DragLengthS = src.DragLengthS;
				DragLengthE = src.DragLengthE;
				DragGap = src.DragGap;
				DragOffset = src.DragOffset;
				HideDragS = src.HideDragS;
				HideDragE = src.HideDragE;
				textDistanceX = src.textDistanceX;
				drawingData = null;
				textDistanceY = src.textDistanceY;
				drawingData = null;
				textDigitNumber = src.textDigitNumber;
				drawingData = null;
				textShowZero = src.textShowZero;
				drawingData = null;
				textCommaOff = src.textCommaOff;
				drawingData = null;
				textLowerSide = src.textLowerSide;
				drawingData = null;
				textFamilyName = src.textFamilyName;
				drawingData = null;
				textBold = src.textBold;
				drawingData = null;
				textItalic = src.textItalic;
				drawingData = null;
				textColor = src.textColor;
				drawingData = null;
				textSize = src.textSize;
				drawingData = null;
				textMagnification = src.textMagnification;
				drawingData = null;
				textSpace = src.textSpace;
				drawingData = null;
				textLineSpace = src.textLineSpace;
				drawingData = null;
				textLeftRightMargin = src.textLeftRightMargin;
				drawingData = null;
				textTopBottomMargin = src.textTopBottomMargin;
				drawingData = null;
				textPosition = src.textPosition;
				drawingData = null;
				textFitting = src.textFitting;
				drawingData = null;

				textString = src.textString;
				drawingData = null;
				HideText = src.HideText;
				prefixString = src.prefixString;
				drawingData = null;
				suffixString = src.suffixString;
				drawingData = null;
				Background = src.Background;
				Billboard = src.Billboard;
				TextReverse = src.TextReverse;
				FixDragLengthS = src.FixDragLengthS;
				FixDragLengthE = src.FixDragLengthE;
				manualed = src.manualed;
				standardScale = src.standardScale;
				drawingData = null;
			}
		}
        /// <summary>
		///	読み込み
		///	プライベートフィールドを使わない
		///	<param name="reader">
		///	読込み
		///	</param>
		///	<param name="key">
		///	キー
		///	</param>
		/// </summary>
		public override void Read(
			DictionaryReader reader,
			string key )
		{
			// Reads each field under key plus its name, in the same order Write uses, and unpacks
			// the flags after all reads.
			base.Read( reader, key );

			byte	bits1 = 0;		//-- 表1
			byte	bits2 = 0;		//-- 表2
			reader.ReadInt16( key + "PenColor", ref PenColor );
			reader.ReadInt16( key + "PenWidth", ref PenWidth );
			reader.ReadInt16( key + "PenPattern", ref PenPattern );
			// When no CGColor is stored, it is taken from the palette entry for PenColor, or zero
			// when that index is not enabled.
			if ( reader.ReadUInt32( key + "CGColor", ref CGColor ) == false )
			{
				if ( Application.Colors.IsEnableIndex( PenColor ) )
				{
					CGColor = (uint)Application.Colors[ PenColor ].Color.ToArgb();
				}
				else
				{
					CGColor = 0;
				}
			}
			reader.ReadVector( key + "Normal", ref Normal );
			reader.ReadVector( key + "Vector", ref Vector );
			reader.ReadPoint( key + "Center", ref Center );
			reader.ReadEnum<ValleLia.Drawing.EdgeMark.Type>( key + "MarkTypeS", ref MarkTypeS );
			reader.ReadEnum<ValleLia.Drawing.EdgeMark.Type>( key + "MarkTypeE", ref MarkTypeE );
			reader.ReadSingle( key + "MarkSizeLength", ref MarkSize.Length );
			reader.ReadSingle( key + "MarkSizeWidth", ref MarkSize.Width );
			reader.ReadSingle( key + "MarkSizeDiameter", ref MarkSize.Diameter );
			reader.ReadDouble( key + "DragLengthS", ref DragLengthS );
			reader.ReadDouble( key + "DragLengthE", ref DragLengthE );
			reader.ReadDouble( key + "DragGap", ref DragGap );
			reader.ReadDouble( key + "DragOffset", ref DragOffset );
			reader.ReadByte( key + "Bits1", ref bits1 );

			// length and the text fields are read into the private fields, bypassing the setters.
			reader.ReadDouble( key + "Length", ref length );
			reader.ReadDouble( key + "TextDistanceX", ref textDistanceX );
			reader.ReadDouble( key + "TextDistanceY", ref textDistanceY );
			reader.ReadInt32( key + "TextDigitNumber", ref textDigitNumber );
			reader.ReadString( key + "TextFamilyName", ref textFamilyName );
			reader.ReadInt16( key + "TextColor", ref textColor );
			reader.ReadDouble( key + "TextSize", ref textSize );
			reader.ReadDouble( key + "TextMagnification", ref textMagnification );
			reader.ReadDouble( key + "TextSpace", ref textSpace );
			reader.ReadDouble( key + "TextLineSpace", ref textLineSpace );
			reader.ReadDouble( key + "TextLeftRightMargin", ref textLeftRightMargin );
			reader.ReadDouble( key + "TextTopBottomMargin", ref textTopBottomMargin );
			reader.ReadEnum<Alignment>( key + "TextPosition", ref textPosition );
			reader.ReadEnum<Alignment>( key + "TextFitting", ref textFitting );
			reader.ReadString( key + "TextString", ref textString );
			reader.ReadString( key + "PrefixString", ref prefixString );
			reader.ReadString( key + "SuffixString", ref suffixString );
			reader.ReadByte( key + "Bits2", ref bits2 );
			reader.ReadDouble( key + "StandardScale", ref standardScale );


			byte	bits3 = 0;		//-- 表3
			reader.ReadByte( key + "Bits3", ref bits3 );

			// The flag bytes start at zero, so a byte that is not filled leaves all its flags
			// false; e.g. bits1 0x21 sets HideText and FixDragLengthE.
			HideText = ( ( bits1 & 0x01 ) != 0 );
			HideMeasure = ( ( ( bits1 & 0x02 ) >> 1 ) != 0 );
			HideDragS = ( ( ( bits1 & 0x04 ) >> 2 ) != 0 );
			HideDragE = ( ( ( bits1 & 0x08 ) >> 3 ) != 0 );
			FixDragLengthS = ( ( ( bits1 & 0x10 ) >> 4 ) != 0 );
			FixDragLengthE = ( ( ( bits1 & 0x20 ) >> 5 ) != 0 );
			Background = ( ( ( bits1 & 0x40 ) >> 6 ) != 0 );

			textLowerSide = ( ( bits2 & 0x01 ) != 0 );
			textCommaOff = ( ( ( bits2 & 0x02 ) >> 1 ) != 0 );
			textBold = ( ( ( bits2 & 0x04 ) >> 2 ) != 0 );
			textItalic = ( ( ( bits2 & 0x08 ) >> 3 ) != 0 );
			manualed = ( ( ( bits2 & 0x10 ) >> 4 ) != 0 );
			textShowZero = ( ( ( bits2 & 0x20 ) >> 5 ) != 0 );
			Billboard = ( ( ( bits2 & 0x40 ) >> 6 ) != 0 );

			TextReverse = ( ( bits3 & 0x01 ) != 0 );
		}

		public override void Write(
			DictionaryWriter writer,
			string key )
		{
			// Keys and order match Read so a written measure reads back field for field.
			base.Write( writer, key );

			// Bits1, Bits2 and Bits3 are packed as Read unpacks them.
			byte	bits1 = 0;		//-- 表1
			if ( HideText ) bits1 |= 0x01;
			if ( HideMeasure ) bits1 |= 0x02;
			if ( HideDragS ) bits1 |= 0x04;
			if ( HideDragE ) bits1 |= 0x08;
			if ( FixDragLengthS ) bits1 |= 0x10;
			if ( FixDragLengthE ) bits1 |= 0x20;
			if ( Background ) bits1 |= 0x40;
			byte	bits2 = 0;		//-- 表2
			if ( textLowerSide ) bits2 |= 0x01;
			if ( textCommaOff ) bits2 |= 0x02;
			if ( textBold ) bits2 |= 0x04;
			if ( textItalic ) bits2 |= 0x08;
			if ( manualed ) bits2 |= 0x10;
			if ( textShowZero ) bits2 |= 0x20;
			if ( Billboard ) bits2 |= 0x40;
			byte	bits3 = 0;		//-- 表3
			if ( TextReverse ) bits3 |= 0x01;

			// The flag bytes are written among the fields at the same places Read takes them, with
			// Bits3 written last.
			writer.WriteInt16( key + "PenColor", PenColor );
			writer.WriteInt16( key + "PenWidth", PenWidth );
			writer.WriteInt16( key + "PenPattern", PenPattern );
			writer.WriteUInt32( key + "CGColor", CGColor );
			writer.WriteVector( key + "Normal", Normal );
			writer.WriteVector( key + "Vector", Vector );
			writer.WritePoint( key + "Center", Center );
			writer.WriteEnum<ValleLia.Drawing.EdgeMark.Type>( key + "MarkTypeS", MarkTypeS );
			writer.WriteEnum<ValleLia.Drawing.EdgeMark.Type>( key + "MarkTypeE", MarkTypeE );
			writer.WriteSingle( key + "MarkSizeLength", MarkSize.Length );
			writer.WriteSingle( key + "MarkSizeWidth", MarkSize.Width );
			writer.WriteSingle( key + "MarkSizeDiameter", MarkSize.Diameter );
			writer.WriteDouble( key + "DragLengthS", DragLengthS );
			writer.WriteDouble( key + "DragLengthE", DragLengthE );
			writer.WriteDouble( key + "DragGap", DragGap );
			writer.WriteDouble( key + "DragOffset", DragOffset );
			writer.WriteByte( key + "Bits1", bits1 );

			writer.WriteDouble( key + "Length", length );
			writer.WriteDouble( key + "TextDistanceX", textDistanceX );
			writer.WriteDouble( key + "TextDistanceY", textDistanceY );
			writer.WriteInt32( key + "TextDigitNumber", textDigitNumber );
			writer.WriteString( key + "TextFamilyName", textFamilyName );
			writer.WriteInt16( key + "TextColor", textColor );
			writer.WriteDouble( key + "TextSize", textSize );
			writer.WriteDouble( key + "TextMagnification", textMagnification );
			writer.WriteDouble( key + "TextSpace", textSpace );
			writer.WriteDouble( key + "TextLineSpace", textLineSpace );
			writer.WriteDouble( key + "TextLeftRightMargin", textLeftRightMargin );
			writer.WriteDouble( key + "TextTopBottomMargin", textTopBottomMargin );
			writer.WriteEnum<Alignment>( key + "TextPosition", textPosition );
			writer.WriteEnum<Alignment>( key + "TextFitting", textFitting );
			writer.WriteString( key + "TextString", textString );
			writer.WriteString( key + "PrefixString", prefixString );
			writer.WriteString( key + "SuffixString", suffixString );
			writer.WriteByte( key + "Bits2", bits2 );
			writer.WriteDouble( key + "StandardScale", standardScale );
			writer.WriteByte( key + "Bits3", bits3 );
		}
		/// <summary>
		///	描画情報追加
		///	<param name="drawEntity">
		///	描画情報
		///	</param>
		///	<param name="drawingSurface">
		///	ドローイング表面
		///	</param>
		/// </summary>
		public override void AddDrawItemsToDrawEntity(
			DrawEntity				drawEntity,
			IDrawingSurface			drawingSurface )
		{
			// A NoneShowPart measure adds nothing, not even search ranges.
			if ( NoneShowPart )
			{
				return;
			}
			// CreatePrimitiveMeasure already gives the measure line, leaders, end marks and text in
			// surface coordinates, so each part is drawn without the surface.
			PrimitiveList primitives = CreatePrimitiveMeasure( drawingSurface );
			for ( int i = 0; i < primitives.Count; i++ )
			{
				// Each child takes this measure's HideShowPart so it draws hidden or shown with
				// the whole measure.
				primitives[ i ].HideShowPart = HideShowPart;
				primitives[ i ].AddDrawItemsToDrawEntity( drawEntity, null );
			}
			// The drag points serve as pick ranges, as in CreateDrawItemsDragLine.
			Math.Point dragPoint0 = this.DragPoint0;
			Math.Point dragPoint1 = this.DragPoint1;
			if ( drawingSurface != null )
			{
				dragPoint0 *= drawingSurface.TransformMatrix;
				dragPoint1 *= drawingSurface.TransformMatrix;
				dragPoint0 *= drawingSurface.TransformScale;
				dragPoint1 *= drawingSurface.TransformScale;
			}
			drawEntity.AddSearchRange( dragPoint0.op_Implicit() );
			drawEntity.AddSearchRange( dragPoint1.op_Implicit() );
		}

		/// <summary>
		///	隠線処理用描画情報追加
		///	<param name="hiddenEntity">
		///	描画情報
		///	</param>
		///	<param name="drawingSurface">
		///	ドローイング表面
		///	</param>
		/// </summary>
		public override void AddHiddenItemsToHiddenEntity(
			HiddenEntity hiddenEntity,
			IDrawingSurface	drawingSurface )
		{
		}

		public override void AddShadingItemsToShadingEntity( 
			ShadingEntity shadingEntity,
			ShadingCreateSettings createSettings )
		{
			// Hidden or non-shown measures add no shading items.
			if ( NoneShowPart )
			{
				return;
			}
			if ( HideShowPart )
			{
				return;
			}

			var		faceItem = new ShadingFaceItem();
			faceItem.Color = CGColor;
			faceItem.AlphaType = ShadingAlphaType;
			var		lineItem = new ShadingLineItem();
			lineItem.Color = CGColor;
			lineItem.AlphaType = ShadingAlphaType;

            // A clone is scaled so the size changes below never touch this instance.
            Measure	measure = (Measure)Clone();
			double	scale = measure.standardScale;
			// With a nonzero standardScale, gap, offset and mark size are multiplied by the
			// shading scale times standardScale.
			if ( scale != 0 )
			{
				measure.DragGap = createSettings.Scale * scale * measure.DragGap;
				measure.DragOffset = createSettings.Scale * scale * measure.DragOffset;
				measure.MarkSize.Scale( (float)( createSettings.Scale * scale ) );
			}
			ValleLia.Math.Matrix	matrix = ValleLia.Math.Matrix.Identity;
			// Drawing scale 1, paper scale from the settings, identity matrix, shading trimming
			// and 3D orientation.
			PrimitiveList	primitives = measure.CreatePrimitiveMeasure( 1, createSettings.Scale, matrix, true, true );
			for ( int i = 0; i < primitives.Count; i++ )
			{
				Primitive	primitive = primitives[ i ];
				// Primitives are sorted by exact runtime type, so subclasses of these types are
				// not matched.
				if ( primitive.GetType() == typeof( Text ) )
				{
					if ( !HideText )
					{
						Text	text = (Text)primitive;
						ShadingTextItem		textItem = new ShadingTextItem();
						textItem.Color = CGColor;
						textItem.AlphaType = ShadingAlphaType;
						// The text item uses this measure's DrawingData, not the clone's.
						textItem.DrawingData = DrawingData;
						textItem.Point = text.Point;
						textItem.XVector = text.Vector;
                        Math.Point point = text.YVector;
						textItem.YVector = point;
						textItem.Scale = (float)( createSettings.Scale );
						textItem.Vertical = false;
						shadingEntity.Add( textItem );
					}
				}
                else if (primitive.GetType() == typeof(Line))
                {
                    Line line = (Line)primitive;
                    lineItem.AddPrimitive(line.Shape);
                }
                else if (primitive.GetType() == typeof(Circle))
                {
                    Circle circle = (Circle)primitive;
                    if (circle.ShowPaint)
                    {
                        faceItem.AddPrimitive(circle.Shape);
                    }
                    else
                    {
                        lineItem.AddPrimitive(circle.Shape);
                    }
                }
                else if (primitive.GetType() == typeof(Polyline))
                {
                    Polyline polyline = (Polyline)primitive;
                    // A painted three-point polyline becomes one filled triangle; other polylines
                    // go to the line item, closed or open as they are.
                    if (polyline.ShowPaint && (polyline.Points.Count == 3))
					{
                        // Indices are taken from the current vertex count before the vertices are
                        // appended; e.g. count 6 gives the triangle 6, 7, 8.
                        short item2 = (short)(faceItem.VertexCount + 2);
                        short item1 = (short)(faceItem.VertexCount + 1);
                        faceItem.AddTriangle((short)faceItem.VertexCount, item1, item2);
                        faceItem.AddVertex(polyline.Points);
                    }
                    else
                    {
                        bool	isClosed = polyline.Closed;
                        lineItem.AddPrimitive(polyline.Points, isClosed);
                    }
                }
            }

            // The shared line and face items are added once after all primitives are sorted.
            shadingEntity.Add( lineItem );
			shadingEntity.Add( faceItem );

			GC.KeepAlive( this );
		}
		/// <summary>
		///	２次元印刷情報用のプリミティブリスト取得
		///	<param name="explode2DSettings">
		///	展開情報
		///	</param>
		///	<param name="drawingSurface">
		///	ドローイング表面
		///	</param>
		///	<param name="envelopeData">
		///	展開情報
		///	</param>
		///	<returns>
		///	プリミティブリスト
		///	</returns>
		/// </summary>
		public override PrimitiveList Explode2D(
			Explode2DSettings explode2DSettings,
			IDrawingSurface drawingSurface, EnvelopeData envelopeData )
		{
			PrimitiveList	primitives = new PrimitiveList();
            // The clone is brought into surface space; Scale(double) moves geometry only, so text
            // and mark sizes are scaled separately below.
            Measure	measure = (Measure)Clone();
			measure.Rotate( drawingSurface.TransformMatrix );
			measure.Scale( drawingSurface.TransformScale );
			measure.Move( drawingSurface.TransformOffset );
            // Only with a nonzero standardScale are text sizes, spaces, margins, gap, offset and
            // mark size scaled by the surface scale (times standardScale for the last three).
            if (measure.standardScale != 0d)
            {
                double temp1 = measure.textSize;
                measure.textSize = drawingSurface.TransformScale * temp1;
                measure.drawingData = null;
                double temp2 = measure.textSpace;
                measure.textSpace = drawingSurface.TransformScale * temp2;
                measure.drawingData = null;
                double temp3 = measure.textLineSpace;
                measure.textLineSpace = drawingSurface.TransformScale * temp3;
                measure.drawingData = null;
                double temp4 = measure.textLeftRightMargin;
                measure.textLeftRightMargin = drawingSurface.TransformScale * temp4;
                measure.drawingData = null;
                double temp5 = measure.textTopBottomMargin;
                measure.textTopBottomMargin = drawingSurface.TransformScale * temp5;
                measure.drawingData = null;
                double temp6 = measure.standardScale;
                double temp7 = drawingSurface.TransformScale * temp6;
                measure.DragGap *= temp7;
                double temp8 = measure.standardScale;
                double temp9 = drawingSurface.TransformScale * temp8;
                measure.DragOffset *= temp9;
                double temp0 = measure.standardScale;
                measure.MarkSize.Scale((float)(drawingSurface.TransformScale * temp0));
            }
            // The text is frozen from this instance's pre-transform value, so the scaled length
            // does not change the printed number.
            measure.textString = ValueWithAffix;
			measure.manualed = true;

            //--  計測点が水平でない（Ｚ方向に）場合は省略
            if ( !ValleLia.Math.Calc.IsNearZero( measure.Normal.Z ) )
			{
                // Only a clone whose transformed normal has a Z component gets here; otherwise the
                // list stays empty.
                var range = measure.GetBoundingBox();
                var res = explode2DSettings.Range.Contains3D(range);
                switch (res)
                {
                    // Fully inside and fully outside results add nothing; only other results go
                    // on.
                    case ValleLia.Math.Rectangle.ContainsRes.INSIDE:
                        break;
                    case ValleLia.Math.Rectangle.ContainsRes.OUTSIDE:
                        break;
                    default:
                        if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly)
                        {
                            // With NotExplodeMeasure and a partial overlap, the transformed clone
                            // is returned whole, with manualed restored to this instance's value.
                            if (explode2DSettings.NotExplodeMeasure && res == ValleLia.Math.Rectangle.ContainsRes.PARTIALY)
                            {
                                measure.manualed = manualed;
                                measure.HL_NoneHiddenLine = true;
                                primitives.Add(measure);
                                GC.KeepAlive(this);
                                return primitives;
                            }
                            Matrix matrix = Matrix.Identity;
                            // Exploded at scale 1 with the identity matrix, since the clone is
                            // already in surface space.
                            PrimitiveList explode = measure.CreatePrimitiveMeasure(1, 1, matrix, false, false);
                            for (int i = 0; i < explode.Count; i++)
                            {
                                Primitive primitive = explode[i];
                                if (primitive.GetType() == typeof(Text))
                                {
                                    Text text = (Text)primitive;
                                    Setting setting = text.Setting;
                                    // Text is turned back from surface space (offset, then scale,
                                    // then rotation, the reverse order of the transform) so its
                                    // own Explode2D can apply the surface.
                                    setting.Scaling = false;
                                    text.Setting = setting;
                                    Math.Point temp = drawingSurface.TransformOffset * -1;
                                    text.Move(temp);
                                    text.Scale(1 / drawingSurface.TransformScale);
                                    Matrix temp1 = drawingSurface.TransformReverseMatrix;
                                    text.Rotate(temp1);
                                    text.HL_NoneHiddenLine = true;
                                    primitives.AddRange(text.Explode2D(explode2DSettings, drawingSurface, null));
                                }
                                else if (primitive.GetType() == typeof(Line))
                                {
                                    Line line = (Line)primitive;
                                    line.HL_NoneHiddenLine = true;
                                    // Lines, circles and polylines are already in surface space
                                    // and explode with no surface.
                                    primitives.AddRange(line.Explode2D(explode2DSettings, null));
                                }
                                else if (primitive.GetType() == typeof(Circle))
                                {
                                    Circle circle = (Circle)primitive;
                                    circle.HL_NoneHiddenLine = true;
                                    primitives.AddRange(circle.Explode2D(explode2DSettings, null));
                                }
                                else if (primitive.GetType() == typeof(Polyline))
                                {
                                    Polyline polyline = (Polyline)primitive;
                                    polyline.HL_NoneHiddenLine = true;
                                    primitives.AddRange(polyline.Explode2D(explode2DSettings, null));
                                }
                            }
                        }
                        break;
                }				
			}
            GC.KeepAlive( this );
			return primitives;
		}
		/// <summary>
		///	３次元印刷情報用のプリミティブリスト取得
		///	<param name="explode3DSettings">
		///	展開情報
		///	</param>
		///	<returns>
		///	プリミティブリスト
		///	</returns>
		/// </summary>
		public override PrimitiveList Explode3D( Explode3DSettings explode3DSettings )
		{
			// Hidden measures return null instead of an empty list.
			if ( NoneShowPart )
			{
				return null;
			}
			if ( HideShowPart )
			{
				return null;
			}
			PrimitiveList	primitives = new PrimitiveList();

            // As in the shading path, a clone carries the scaled gap, offset and mark size.
            Measure	measure = (Measure)Clone();
			double	scale = measure.standardScale;
			if ( scale != 0 )
			{
				measure.DragGap = explode3DSettings.Scale * scale * measure.DragGap;
				measure.DragOffset = explode3DSettings.Scale * scale * measure.DragOffset;
				measure.MarkSize.Scale( (float)( explode3DSettings.Scale * scale ) );
			}

            Matrix    matrix = Matrix.Identity;
			PrimitiveList	primArray = measure.CreatePrimitiveMeasure( 1, explode3DSettings.Scale, matrix, true, true );
			for ( int i = 0; i < primArray.Count; i++ )
			{
				Primitive	primitive = primArray[ i ];
				// Text is exploded further unless HideText is set; all other primitives are added
				// unchanged.
				if ( primitive.GetType() == typeof( Text ) )
				{
					if ( !HideText )
					{
						Text	text = (Text)primitive;
						primitives.AddRange( text.Explode3D( explode3DSettings ) );
					}
				}
				else
				{
					primitives.Add( primitive );
				}
			}
 	 		GC.KeepAlive( this );
			return primitives;
		}
		/// <summary>
		///	移動
		///	<param name="vector">
		///	ベクトル
		///	</param>
		/// </summary>
		public override void Move( ValleLia.Math.Point vector )
		{
			// Only Center moves; every other point is derived from it, so the whole measure
			// shifts.
			Center.op_AdditionAssignment( vector );
			GC.KeepAlive( this );
		}
		
		/// <summary>
		///	回転
		///	<param name="mat">
		///	変形マトリクス
		///	</param>
		/// </summary>
		public override void Rotate( ValleLia.Math.Matrix mat )
		{
			// Direction, normal and center go through the matrix; lengths and offsets stay as they
			// are.
			Normal.op_MultiplicationAssignment( mat );
			Vector.op_MultiplicationAssignment( mat );
			Center.op_MultiplicationAssignment( mat );
			GC.KeepAlive( this );
		}
		/// <summary>
		///	拡大／縮小
		///	<param name="scale">
		///	倍率
		///	</param>
		///	<param name="sizeScaling">
		///	サイズ等対象フラグ
		///	</param>
		/// </summary>
		public void	Scale(
			double		scale,
			bool		sizeScaling )
		{
			// Example: scale 2 turns Center (5,0,0) and length 4 into (10,0,0) and 8, so the ends
			// move from 3 and 7 to 8 and 12; Vector is not scaled.
			Center.op_MultiplicationAssignment( scale );
			textDistanceX *= scale;
			textDistanceY *= scale;
			length *= scale;
			DragLengthS *= scale;
			DragLengthE *= scale;
			// Gap, offset, text sizes and mark size change only with sizeScaling, so the overload
			// without it keeps text and marks the same size.
			if ( sizeScaling )
			{
				DragGap *= scale;
				DragOffset *= scale;
				textSize *= scale;
				textSpace *= scale;
				textLineSpace *= scale;
				textLeftRightMargin *= scale;
				textTopBottomMargin *= scale;
				MarkSize.Scale( (float)scale );
			}
			drawingData = null;
		}
		/// <summary>
		///	拡大／縮小
		///	<param name="scale">
		///	倍率
		///	</param>
		/// </summary>
		public override void Scale( double scale )
		{
			// Geometry-only scaling; text and mark sizes stay.
			Scale( scale, false );
		}
		/// <summary>
		///	反転
		///	<param name="x">
		///	Ｘ軸反転
		///	</param>
		///	<param name="y">
		///	Ｙ軸反転
		///	</param>
		///	<param name="z">
		///	Ｚ軸反転
		///	</param>
		/// </summary>
		public override void Reverse(
			bool x,
			bool y,
			bool z )
		{
            // YVector is read before Vector changes, since it is derived from Vector.
            this.Center.Reverse( x, y, z );
            Math.Point vector = YVector;
            this.Vector.Reverse( x, y, z );
			vector.Reverse( x, y, z );
            // Rebuilding Normal from the mirrored axes makes the new YVector equal the mirrored
            // old one; e.g. mirroring X turns Vector (1,0,0) into (-1,0,0), the normal into
            // (0,0,-1), and YVector stays (0,1,0).
            Normal = Math.Point.Cross(Vector, vector);

            GC.KeepAlive( this );
		}
		/// <summary>
		///	領域獲得
		///	<returns>
		///	領域
		///	</returns>
		/// </summary>
		public override ValleLia.Math.Box GetBoundingBox()
		{
			// Width is the measure length, depth is zero, and orientation comes from Normal and
			// Vector.
			ValleLia.Math.Box box = new ValleLia.Math.Box();
			Math.Point pt = StartPoint;
			Math.Point v_EndPt_pt = EndPoint;
			box.Width = pt.Distance( v_EndPt_pt );
			double	d2 = DragLengthS;
			// Leaders on the same side: the box height is the longer leader and spans from that
			// drag point to the opposite measure end.
			if ( IsSameSign( d2, DragLengthE ) )
			{
				// Example: DragLengthS 5, DragLengthE 3 gives height 5 and a center midway between
				// DragPoint0 and EndPoint.
				if ( System.Math.Abs( d2 ) > System.Math.Abs( DragLengthE ) )
				{
                    Math.Point start = StartPoint;
                    Math.Point v_pVect = DragPoint0;
					box.Height = v_pVect.Distance( start );
					box.Center = ( DragPoint0 + EndPoint ) * 0.5;
				}
				else
				{
                    Math.Point dpp_pVect = DragPoint1;
                    Math.Point point1 = EndPoint;
                    box.Height = dpp_pVect.Distance( point1 );
					box.Center = ( DragPoint1 + StartPoint ) * 0.5;
				}
			}
			else
			{
				// Opposite signs, or a zero length, give the sum of both leader lengths and a
				// center midway between the drag points.
				box.Height = DragPoint1.Distance( EndPoint ) + 
					DragPoint0.Distance( StartPoint );
				box.Center = ( DragPoint0 + DragPoint1 ) * 0.5;
			}
			box.Depth = 0;
			box.Normal = Normal;
			box.Vector = Vector;
			return box;
		}
		/// <summary>
		///	パラメータ取得 (the keys that SetParameter reads)
		///	<param name="targetName">
		///	目的名称
		///	</param>
		///	<param name="parameter">
		///	パラメータ
		///	</param>
		/// </summary>
		public override void GetParameter(
			String							targetName,
			ValleLia.Tools.SettingsProvider	parameter )
		{
			// Writes each field under targetName plus its name; SetParameter reads the same keys.
			parameter.SetValue( targetName + "PenColor", PenColor );
			parameter.SetValue( targetName + "PenWidth", PenWidth );
			parameter.SetValue( targetName + "PenPattern", PenPattern );
			parameter.SetValue( targetName + "CGColor", CGColor );
			parameter.SetValue( targetName + "Normal", Normal );
			parameter.SetValue( targetName + "Vector", Vector );
			parameter.SetValue( targetName + "Center", Center );
			parameter.SetValue( targetName + "Length", length );
			parameter.SetValue( targetName + "MarkTypeS", MarkTypeS );
			parameter.SetValue( targetName + "MarkTypeE", MarkTypeE );
			parameter.SetValue( targetName + "MarkSizeLength", MarkSize.Length );
			parameter.SetValue( targetName + "MarkSizeWidth", MarkSize.Width );
			parameter.SetValue( targetName + "MarkSizeDiameter", MarkSize.Diameter );
			parameter.SetValue( targetName + "HideMeasure", HideMeasure );
			parameter.SetValue( targetName + "DragLengthS", DragLengthS );
			parameter.SetValue( targetName + "DragLengthE", DragLengthE );
			parameter.SetValue( targetName + "DragGap", DragGap );
			parameter.SetValue( targetName + "DragOffset", DragOffset );
			parameter.SetValue( targetName + "HideDragS", HideDragS );
			parameter.SetValue( targetName + "HideDragE", HideDragE );
			parameter.SetValue( targetName + "TextDistanceX", textDistanceX );
			parameter.SetValue( targetName + "TextDistanceY", textDistanceY );
			parameter.SetValue( targetName + "TextLowerSide", textLowerSide );
			parameter.SetValue( targetName + "TextDigitNumber", textDigitNumber );
			parameter.SetValue( targetName + "TextShowZero", textShowZero );
			parameter.SetValue( targetName + "TextCommaOff", textCommaOff );
			parameter.SetValue( targetName + "TextFamilyName", textFamilyName );
			parameter.SetValue( targetName + "TextBold", textBold );
			parameter.SetValue( targetName + "TextItalic", textItalic );
			parameter.SetValue( targetName + "TextColor", textColor );
			parameter.SetValue( targetName + "TextSize", textSize );
			parameter.SetValue( targetName + "TextMagnification", textMagnification );
			parameter.SetValue( targetName + "TextSpace", textSpace );
			parameter.SetValue( targetName + "TextLineSpace", textLineSpace );
			parameter.SetValue( targetName + "TextLeftRightMargin", textLeftRightMargin );
			parameter.SetValue( targetName + "TextTopBottomMargin", textTopBottomMargin );
			parameter.SetValue( targetName + "TextPosition", textPosition );
			parameter.SetValue( targetName + "TextFitting", textFitting );
			parameter.SetValue( targetName + "TextString", textString );
			parameter.SetValue( targetName + "HideText", HideText );
			parameter.SetValue( targetName + "PrefixString", prefixString );
			parameter.SetValue( targetName + "SuffixString", suffixString );
			parameter.SetValue( targetName + "FixDragLengthS", FixDragLengthS );
			parameter.SetValue( targetName + "FixDragLengthE", FixDragLengthE );
			parameter.SetValue( targetName + "Manualed", manualed );
			parameter.SetValue( targetName + "StandardScale", standardScale );
		}
		/// <summary>
		///	パラメータ設定
		///	<param name="targetName">
		///	目的名称
		///	</param>
		///	<param name="parameter">
		///	パラメータ
		///	</param>
		/// </summary>
		public override void SetParameter(
			String							targetName,
			ValleLia.Tools.SettingsProvider	parameter )
		{
			// Fields are written directly, not through the setters.
			parameter.GetValue( targetName + "PenColor", ref PenColor );
			parameter.GetValue( targetName + "PenWidth", ref PenWidth );
			parameter.GetValue( targetName + "PenPattern", ref PenPattern );
			parameter.GetValue( targetName + "CGColor", ref CGColor );
			parameter.GetValue( targetName + "Normal", ref Normal );
			parameter.GetValue( targetName + "Vector", ref Vector );
			parameter.GetValue( targetName + "Center", ref Center );
			parameter.GetValue( targetName + "Length", ref length );
			parameter.GetValue<ValleLia.Drawing.EdgeMark.Type>( targetName + "MarkTypeS", ref MarkTypeS );
			parameter.GetValue<ValleLia.Drawing.EdgeMark.Type>( targetName + "MarkTypeE", ref MarkTypeE );
			parameter.GetValue( targetName + "MarkSizeLength", ref MarkSize.Length );
			parameter.GetValue( targetName + "MarkSizeWidth", ref MarkSize.Width );
			parameter.GetValue( targetName + "MarkSizeDiameter", ref MarkSize.Diameter );
			parameter.GetValue( targetName + "HideMeasure", ref HideMeasure );
			parameter.GetValue( targetName + "DragLengthS", ref DragLengthS );
			parameter.GetValue( targetName + "DragLengthE", ref DragLengthE );
			parameter.GetValue( targetName + "DragGap", ref DragGap );
			parameter.GetValue( targetName + "DragOffset", ref DragOffset );
			parameter.GetValue( targetName + "HideDragS", ref HideDragS );
			parameter.GetValue( targetName + "HideDragE", ref HideDragE );
			parameter.GetValue( targetName + "TextDistanceX", ref textDistanceX );
			parameter.GetValue( targetName + "TextDistanceY", ref textDistanceY );
			parameter.GetValue( targetName + "TextLowerSide", ref textLowerSide );
			parameter.GetValue( targetName + "TextDigitNumber", ref textDigitNumber );
			parameter.GetValue( targetName + "TextShowZero", ref textShowZero );
			parameter.GetValue( targetName + "TextCommaOff", ref textCommaOff );
			parameter.GetValue( targetName + "TextFamilyName", ref textFamilyName );
			parameter.GetValue( targetName + "TextBold", ref textBold );
			parameter.GetValue( targetName + "TextItalic", ref textItalic );
			parameter.GetValue( targetName + "TextColor", ref textColor );
			parameter.GetValue( targetName + "TextSize", ref textSize );
			parameter.GetValue( targetName + "TextMagnification", ref textMagnification );
			parameter.GetValue( targetName + "TextSpace", ref textSpace );
			parameter.GetValue( targetName + "TextLineSpace", ref textLineSpace );
			parameter.GetValue( targetName + "TextLeftRightMargin", ref textLeftRightMargin );
			parameter.GetValue( targetName + "TextTopBottomMargin", ref textTopBottomMargin );
			parameter.GetValue<Alignment>( targetName + "TextPosition", ref textPosition );
			parameter.GetValue<Alignment>( targetName + "TextFitting", ref textFitting );
			parameter.GetValue( targetName + "TextString", ref textString );
			parameter.GetValue( targetName + "HideText", ref HideText );
			parameter.GetValue( targetName + "PrefixString", ref prefixString );
			parameter.GetValue( targetName + "SuffixString", ref suffixString );
			parameter.GetValue( targetName + "FixDragLengthS", ref FixDragLengthS );
			parameter.GetValue( targetName + "FixDragLengthE", ref FixDragLengthE );
			parameter.GetValue( targetName + "Manualed", ref manualed );
			parameter.GetValue( targetName + "StandardScale", ref standardScale );
			// Clearing the cache once here covers every text field set above.
			drawingData = null;
		}
		/// <summary>
		///	パラメータ取得
		/// プライベートフィールドを使わない
		///	<param name="targetName">
		///	目的名称
		///	</param>
		///	<param name="parameter">
		///	パラメータ
		///	</param>
		/// </summary>
		public override void GetParametricPointParameter(
			String							targetName,
			ValleLia.Tools.SettingsProvider	parameter )
		{
		}
		/// <summary>
		///	パラメータ取得
		///	<param name="vectorBaseAxis">
		///	ベクトル配列
		///	</param>
		///	<param name="targetName">
		///	目的名称
		///	</param>
		///	<param name="parameter">
		///	パラメータ
		///	</param>
		/// </summary>
		public override void GetParametricAxisParameter(
			Math.Point[]							vectorBaseAxis,
			Primitive.ParameterAxis			axis,
			String							targetName,
			ValleLia.Tools.SettingsProvider	parameter )
		{
		}

		/// <summary>
		/// 描画色取得
		///	<returns>
		///	色
		///	</returns>
		/// </summary>
		public override short GetPenColor()
		{
			return PenColor;
		}
		/// <summary>
		/// 描画線幅取得
		///	<returns>
		///	線幅
		///	</returns>
		/// </summary>
		public override short GetPenWidth()
		{
			return PenWidth;
		}
		/// <summary>
		/// 描画線種取得
		///	<returns>
		///	線種
		///	</returns>
		/// </summary>
		public override short GetPenPattern()
		{
			return PenPattern;
		}

		/// <summary>
		///	ハッチングパターン取得
		///	<returns>
		///	値
		///	</returns>
		/// </summary>
		public override short GetHatchStyle()
		{
			// A measure has no hatching, so the hatch getters report zero and the hatch setters do
			// nothing.
			return 0;
		}
		/// <summary>
		///	ハッチング間隔取得
		///	<returns>
		///	値
		///	</returns>
		/// </summary>
		public override float GetHatchPitch()
		{
			return 0;
		}
		/// <summary>
		///	立体ハッチング角度取得
		///	<returns>
		///	値
		///	</returns>
		/// </summary>
		public override short GetHatchWidth()
		{
			return 0;
		}

		/// <summary>
		/// CG色取得
		///	<returns>
		///	色
		///	</returns>
		/// </summary>
		public override uint GetCGColor()
		{
			return CGColor;
		}

		/// <summary>
		/// 描画色設定
		///	<param name="color">
		///	色
		///	</param>
		/// </summary>
		public override void SetPenColor( Color color )
		{
			// Resetting textColor to zero makes the text follow PenColor in
			// CreatePrimitiveMeasure.
			textColor = 0;		// テキストは色取得位置が異なるので要注意／テキスト SetPenColor を参照
			drawingData = null;
			base.SetPenColor( color );
		}
		/// <summary>
		/// 描画色設定
		///	<param name="penColor">
		///	色
		///	</param>
		/// </summary>
		public override void SetPenColor( short penColor )
		{
			// Sets only the line color; a nonzero textColor still colors the text.
			PenColor = penColor;
		}
		/// <summary>
		/// 描画線幅設定
		///	<param name="penWidth">
		///	線幅
		///	</param>
		/// </summary>
		public override void SetPenWidth( short penWidth )
		{
			PenWidth = penWidth;
		}
		/// <summary>
		/// 描画線種設定
		///	<param name="penPattern">
		///	線種
		///	</param>
		/// </summary>
		public override void SetPenPattern( short penPattern )
		{
			PenPattern = penPattern;
		}

		/// <summary>
		///	ハッチングパターン設定
		///	<param name="hatchStyle">
		///	値
		///	</param>
		/// </summary>
		public override void SetHatchStyle( Int16 hatchStyle )
		{
		}
		/// <summary>
		///	ハッチング間隔設定
		///	<param name="hatchPitch">
		///	値
		///	</param>
		/// </summary>
		public override void SetHatchPitch( float hatchPitch )
		{
		}
		/// <summary>
		///	立体ハッチング角度設定
		///	<param name="hatchWidth">
		///	値
		///	</param>
		/// </summary>
		public override void SetHatchWidth( Int16 hatchWidth )
		{
		}

		/// <summary>
		/// CG色設定
		///	<param name="cgColor">
		///	値
		///	</param>
		/// </summary>
		public override void SetCGColor( uint cgColor )
		{
			CGColor = cgColor;
		}

		/// <summary>
		///	特定色のプロパティ設定
		///	<param name="pd">
		///	印刷設定
		///	</param>
        ///	<param name="usedSingle">
		///	同時使用
		///	</param>
		/// </summary>
		public override void SetPrintDesing( PrintDesignEx pd, bool usedSingle )
		{
			// Text color is handled here apart from the base class, which handles the line colors.
			base.SetPrintDesing( pd, usedSingle );

			//--  テキストの変更は PenColor ではなくテキスト色で行う
			switch ( textColor )
			{
				// With textColor zero the text takes the print design's pen color, but only when
				// that is positive.
				case 0:
					short pdpenColor = (short)( ( (PrintDesign)pd ).PenColor );
					if ( pdpenColor > 0 )
					{
						textColor = pdpenColor;
						drawingData = null;
					}
					break;
				// Text color 999 is left as is.
				case 999:
					break;
				// Any other text color is replaced by the override pen color when that is
				// positive.
				default:
					short pdoverridePenColor = (short)( pd.OverridePenColor );
					if ( pdoverridePenColor > 0 )
					{
						textColor = pdoverridePenColor;
						drawingData = null;
					}
					break;
			}
		}

		/// <summary>
		/// 基準点返還
		/// </summary>
		/// <returns></returns>
		public override Math.Point GetBasePoint()
		{
            // The base point is the measure line's midpoint.
            return Center;
		}
	
		#endregion

		#endregion
	}
}
