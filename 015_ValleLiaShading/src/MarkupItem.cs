/*
 * Provides the shared base for markup shapes: three style fields (ARGB color, background color,
 * pen width in paper units), access to them by name, dictionary persistence, and geometry helpers.
 * Shapes live in markup coordinates whose origin is the bitmap centre and whose unit is half the
 * bitmap height. The static PointFromMarkup, PointToMarkup and Value* methods convert between
 * these coordinates and pixels for a given bitmap Size. Subclasses draw, hit-test and edit
 * themselves and can delegate to the line and rectangle helpers here. FindTrackerOf* turns a pixel
 * into a command string such as "ModifyS", "ModifyLT" or "ModifyRotate", and ModifyOf* applies a
 * MarkupModifyInfo whose Command uses the same strings, either to two endpoints or to an unrotated
 * rectangle plus an angle. Tracker positions for drawing, hit-testing and rotation all come from
 * the same PointFromMarkup and GetRotateTrackerPoint calls, so handles are hit where they are
 * drawn.
 */
#region Using directives

using System;
using ValleLia;
using ValleLia.Math;
using ValleLia.Tools;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using Point = System.Drawing.Point;
using Enum = System.Enum;
using Char = System.Char;
using String = System.String;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;

#endregion

namespace ValleLia.Shading
{
	/// <summary>
	/// マークアップ図形の基底クラス
	/// </summary>
	[Serializable()]
	public abstract class MarkupItem
	{
		//==============================================================================
		// 列挙値

		/// <summary>
		/// 矢印種類
		/// </summary>
		public enum ArrowType
		{
			/// <summary>
			/// DrawArrow draws only for Arrow, HalfArrow, HalfTriangle and Circle; None matches no
			/// case of its switch, so nothing is drawn.
			/// </summary>
			None = 0,								// なし
			Arrow = 1,								// 矢印
			Circle = 2,								// 丸矢印
			HalfArrow = 3,							// ハーフ矢印
			HalfTriangle = 4,						// ハーフ三角
		}

		//==============================================================================
		// フィールド

		[NonSerialized]
		internal bool selected;						// 選択中
		/// <summary>
		/// These three fields are NonSerialized, so binary serialization skips selection state and
		/// the backup copy; color, backColor and penWidth are carried.
		/// </summary>
		[NonSerialized]
		internal bool selecting;					// 選択目印表示中
		[NonSerialized]
		internal MarkupItem backup;					// バックアップ

		/// <summary>
		/// Colors are 32-bit ARGB values; CreatePen and CreateBrush cast them to int for
		/// Color.FromArgb, so the top byte is alpha.
		/// </summary>
		private uint color;							// 色
		private uint backColor;						// 背景色
		/// <summary>
		/// Pen width is in paper linear units: MarkupBaseValue paper units equal one markup unit,
		/// i.e. half the bitmap height (see ValueFromPaper).
		/// </summary>
		private float penWidth;						// ペン太さ

		/// <summary>
		/// 用紙枠リニアサイズに対応するMarkupItemの基本値
		/// </summary>
		public const float MarkupBaseValue = 127.55f;		   

		//==============================================================================
		// プロパティ

		/// <summary>
		/// 図形名称
		/// </summary>
		public abstract string ItemName
		{
			get;
		}

		/// <summary>
		/// 回転図形を判定
		/// </summary>
		public abstract bool Rotatable
		{
			get;
		}

		/// <summary>
		/// 色
		/// </summary>
		public uint Color 
		{
			get { return this.color; }
			set { this.color = value; }
		}

		/// <summary>
		/// 背景色
		/// </summary>
		public uint BackColor 
		{
			get { return this.backColor; }
			set { this.backColor = value; }
		}

		/// <summary>
		/// ペン太さ
		/// </summary>
		public float PenWidth 
		{
			get { return this.penWidth; }
			set
			{
				// Clamps to the range 0.01 to 100; for example 0 becomes 0.01 and 250 becomes 100.
				if (value < 0.01f)
					value = 0.01f;
				else if (value > 100f)
					value = 100f;

				this.penWidth = value;
			}
		}

		//==============================================================================
		// メソッド

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MarkupItem()
		{
		}

		/// <summary>
		/// コピー
		/// </summary>
		public abstract MarkupItem Clone();

		/// <summary>
		/// 移動
		/// </summary>
		/// <param name="vector">座標ベクトル</param>
		public abstract void Move(SizeF vector);

		/// <summary>
		/// 回転
		/// </summary>
		/// <param name="info">回転情報</param>
		public abstract void Rotate(MarkupRotateInfo info);

		/// <summary>
		/// 修正
		/// </summary>
		/// <param name="info">修正情報</param>
		public abstract void Modify(MarkupModifyInfo info);

		/// <summary>
		/// 描画
		/// </summary>
		/// <param name="markupGraphics">マークアップグラフィック</param>
		public abstract void Draw(MarkupGraphics markupGraphics);

		/// <summary>
		/// トラッカー描画
		/// </summary>
		/// <param name="markupGraphics">マークアップグラフィック</param>
		public abstract void DrawTrackers(MarkupGraphics markupGraphics);

		/// <summary>
		/// トラッカー検査
		/// </summary>
		/// <param name="p">座標</param>
		/// <param name="size">枠サイズ</param>
		/// <param name="largeRange">大きな検査範囲フラグ</param>
		public abstract string FindTracker(Point p, Size size, bool largeRange);

		/// <summary>
		/// パラメータ検査
		/// </summary>
		/// <returns>検査結果</returns>
		public abstract bool CheckParameters();

		/// <summary>
		/// 交差判定
		/// </summary>
		/// <param name="range">交差方形</param>
		public abstract bool Intersects(RectangleF range);

		/// <summary>
		/// 複製
		/// </summary>
		/// <param name="sourceItem">複製元</param>
		public virtual void Copy(MarkupItem sourceItem)
		{
			// Copies only the three style fields; subclasses override to add their geometry, and
			// Clone implementations can use this.
			this.color = sourceItem.color;
			this.backColor = sourceItem.backColor;
			this.penWidth = sourceItem.penWidth;
		}

		/// <summary>
		/// 比較
		/// </summary>
		/// <param name="sourceItem">比較元</param>
		public virtual bool Equals(MarkupItem sourceItem)
		{
			// This overload takes a MarkupItem and does not override object.Equals; pen width is
			// compared with exact float equality.
			if (this.color != sourceItem.color)
				return false;

			if (this.backColor != sourceItem.backColor)
				return false;

			if (this.penWidth != sourceItem.penWidth)
				return false;

			return true;
		}

		/// <summary>
		/// パラメータ取得
		/// </summary>
		/// <param name="name">名称</param>
		/// <param name="value">値:R/W</param>
		public virtual bool GetParameter(string name, ref string value)
		{
			// Returns false for names other than Color, BackColor and PenWidth, so an override can
			// call the base first and then try its own names.
			bool hit = false;

			if (name == "Color")
			{
				value = this.color.ToString();

				hit = true;
			}
			else if (name == "BackColor")
			{
				value = this.backColor.ToString();

				hit = true;
			}
			else if (name == "PenWidth")
			{
				value = this.penWidth.ToString();

				hit = true;
			}

			// Keeps this instance reachable until this point; it does not change the result.
			GC.KeepAlive(this);
			return hit;
		}

		/// <summary>
		/// パラメータ設定
		/// </summary>
		/// <param name="name">名称</param>
		/// <param name="value">値</param>
		public virtual bool SetParameter(string name, string value)
		{
			bool hit = false;

			// Same three names as GetParameter; a false return leaves every field unchanged.
			if (name == "Color")
			{
				this.color = StringConvert.ToUInt32(value);

				hit = true;
			}
			else if (name == "BackColor")
			{
				this.backColor = StringConvert.ToUInt32(value);

				hit = true;
			}
			else if (name == "PenWidth")
			{
				// Same 0.01 to 100 clamp as the PenWidth setter, so both paths keep the field in
				// range.
				float w = StringConvert.ToSingle(value);
				
				if (w < 0.01f)
					w = 0.01f;
				else if (w > 100f)
					w = 100f;

				this.penWidth = w;

				hit = true;
			}

			GC.KeepAlive(this);
			return hit;
		}

		/// <summary>
		/// ペン作成
		/// </summary>
		/// <param name="markupGraphics">マークアップグラフィック</param>
		/// <param name="back">背景フラグ</param>
		public Pen CreatePen(MarkupGraphics markupGraphics, bool back)
		{
			// ペン太さ
			int w = ValueFromPaper(this.penWidth, markupGraphics.Size);

			// Thin pens can round to zero pixels; for example width 0.1 at bitmap height 600 gives
			// 0.1/127.55*300 ≈ 0.24, which rounds to 0 and is raised to 1.
			if (w <= 0)		w = 1;

			// The background stroke is 2 pixels wider than the foreground stroke of the same item
			// at the same scale.
			if (back)		w += 2;

			// ペン色
			Color color = new Color();

			// A nonzero FixColor from the graphics overrides both item colors; zero means no
			// override, so fully transparent black cannot be used as a fixed color.
			uint fixColor = markupGraphics.FixColor;
			if (fixColor != 0)
				color = System.Drawing.Color.FromArgb((int)fixColor);
			else if (back)
				color = System.Drawing.Color.FromArgb((int)this.backColor);
			else
				color = System.Drawing.Color.FromArgb((int)this.color);

			GC.KeepAlive(this);
			return new Pen(color, w);
		}

		/// <summary>
		/// ブラシ作成
		/// </summary>
		/// <param name="markupGraphics">マークアップグラフィック</param>
		/// <param name="back">背景フラグ</param>
		public SolidBrush CreateBrush(MarkupGraphics markupGraphics, bool back)
		{
			// ペン色
			Color color = new Color();

			// Uses the same color choice as CreatePen, so a fill matches the outline of the same
			// item.
			uint fixColor = markupGraphics.FixColor;
			if (fixColor != 0)
				color = System.Drawing.Color.FromArgb((int)fixColor);
			else if (back)
				color = System.Drawing.Color.FromArgb((int)this.backColor);
			else
				color = System.Drawing.Color.FromArgb((int)this.color);

			GC.KeepAlive(this);
			return new SolidBrush(color);
		}

		/// <summary>
		/// 方形拡張
		/// </summary>
		/// <param name="range">保有方形</param>
		public RectangleF ExpandRange(RectangleF range)
		{
			// Pen width is turned into markup units and split over both sides; for example
			// penWidth 12.755 gives v = 0.1, so X and Y shrink by 0.05 and Width and Height grow
			// by 0.1.
			float v = this.penWidth / MarkupBaseValue;
			double e = v * 0.5;

			range.X      -= (float)e;
			range.Y		 -= (float)e;
			range.Width  += v;
			range.Height += v;

			GC.KeepAlive(this);
			return range;
		}

		/// <summary>
		/// マークアップからの場所変換
		/// </summary>
		/// <param name="p">マークアップ上の場所</param>
		/// <param name="size">ビットマップサイズ</param>
		public static Point PointFromMarkup(PointF p, Size size)
		{
			Point pp = new Point();

			// Both axes are scaled by half the height, so markup units are square in pixels and X
			// is shifted by half the width; for 800x600, markup (0.5, -0.5) becomes pixel (550,
			// 150).
			float hw = size.Width * 0.5f;
			float hh = size.Height * 0.5f;

			// Rounding to whole pixels means PointToMarkup(PointFromMarkup(p)) can differ from p
			// by up to half a pixel.
			pp.X = (int)Calc.Round((double)p.X * hh + hw, 0);
			pp.Y = (int)Calc.Round((double)p.Y * hh + hh, 0);

			return pp;
		}

		/// <summary>
		/// マークアップへの場所変換
		/// </summary>
		/// <param name="p">マークアップ上の場所</param>
		/// <param name="size">ビットマップサイズ</param>
		public static PointF PointToMarkup(Point p, Size size)
		{
			PointF pp = new PointF();

			float hw = size.Width * 0.5f;
			float hh = size.Height * 0.5f;

			// Inverse of PointFromMarkup: for 800x600, pixel (550, 150) gives markup (0.5, -0.5).
			pp.X = (float)((float)p.X - hw) / hh;
			pp.Y = (float)((float)p.Y - hh) / hh;

			return pp;
		}

		/// <summary>
		/// マークアップからの方形変換
		/// </summary>
		/// <param name="rect">マークアップ上の方形</param>
		/// <param name="size">ビットマップサイズ</param>
		public static Rectangle RectangleFromMarkup(RectangleF rect, Size size)
		{
			Point location;
			Rectangle rr = new Rectangle();

			// The location goes through the point conversion, which includes the centre offset;
			// width and height only scale by half the height.
			location = PointFromMarkup(rect.Location, size);

			rr.Location = location;
			rr.Width  = ValueFromMarkup(rect.Width, size);
			rr.Height = ValueFromMarkup(rect.Height, size);

			return rr;
		}

		/// <summary>
		/// マークアップへの方形変換
		/// </summary>
		/// <param name="rect">ビットマップ上の方形</param>
		/// <param name="size">ビットマップサイズ</param>
		public static RectangleF RectangleToMarkup(Rectangle rect, Size size)
		{
			PointF location;
			RectangleF rr = new RectangleF();

			location = PointToMarkup(rect.Location, size);

			rr.Location = location;
			// Sizes are divided by half the height with no offset, matching ValueFromMarkup in
			// reverse.
			rr.Width  = (float)((float)rect.Width / (size.Height * 0.5f));
			rr.Height = (float)((float)rect.Height / (size.Height * 0.5f));

			return rr;
		}

		/// <summary>
		/// マークアップからのサイズ変換
		/// </summary>
		/// <param name="value">寸法</param>
		/// <param name="size">ビットマップサイズ</param>
		public static int ValueFromMarkup(float value, Size size)
		{
			float h = size.Height * 0.5f;

			// For bitmap height 600, a markup length of 0.1 gives 30 pixels.
			return (int)Calc.Round((double)h * value, 0);
		}

		/// <summary>
		/// マークアップへのサイズ変換
		/// </summary>
		/// <param name="value">寸法</param>
		/// <param name="size">ビットマップサイズ</param>
		public static float ValueToMarkup(float value, Size size)
		{
			float h = size.Height * 0.5f;

			// For bitmap height 600, 30 pixels gives 0.1 markup units.
			return (float)(value / h);
		}

		/// <summary>
		/// マークアップへのサイズ変換
		/// </summary>
		/// <param name="value">寸法</param>
		/// <param name="size">ビットマップサイズ</param>
		public static float ValueToMarkup(int value, Size size)
		{
			float h = size.Height * 0.5f;

			// Integer overload of the same conversion; the int is cast to float before dividing so
			// the result is not truncated.
			return (float)((float)value / h);
		}

		/// <summary>
		/// 用紙枠リニアサイズ値の変換
		/// </summary>
		/// <param name="value">マーク上リニアサイズ値</param>
		/// <param name="size">ビットマップサイズ</param>
		/// <returns>ビットマップのリニアサイズ</returns>
		public static int ValueFromPaper(float value, Size size)
		{
			float h = size.Height * 0.5f;

			// Paper units become pixels through MarkupBaseValue: for height 600, value 127.55
			// gives 300 pixels, i.e. one markup unit.
			return (int)Calc.Round((double)value / MarkupBaseValue * h, 0);
		}

		/// <summary>
		/// 中点座標
		/// </summary>
		/// <param name="s">始点</param>
		/// <param name="e">終点</param>
		/// <returns>中点座標</returns>
		public static PointF GetMiddlePoint(PointF s, PointF e)
		{
			// Move handles and the rotation pivot for lines use this midpoint.
			PointF p = new PointF
				((float)((e.X + s.X) * 0.5), (float)((e.Y + s.Y) * 0.5));

			return p;
		}

		/// <summary>
		/// 図心座標
		/// </summary>
		/// <param name="rect">方形</param>
		/// <returns>図心座標</returns>
		public static PointF GetCenterPoint(RectangleF rect)
		{
			// Rectangles rotate about this point in the rotation-aware helpers, tracker drawing
			// and hit-testing below.
			PointF p = new PointF
				((float)(rect.X + rect.Width * 0.5), (float)(rect.Y + rect.Height * 0.5));

			return p;
		}

		/// <summary>
		/// 左中座標
		/// </summary>
		/// <param name="rect">方形</param>
		/// <returns>左中座標</returns>
		public static PointF GetLeftPoint(RectangleF rect)
		{
			PointF p = new PointF(rect.X, (float)(rect.Y + rect.Height * 0.5));

			return p;
		}

		/// <summary>
		/// 右中座標
		/// </summary>
		/// <param name="rect">方形</param>
		/// <returns>右中座標</returns>
		public static PointF GetRightPoint(RectangleF rect)
		{
			PointF p = new PointF
				((float)(rect.X + rect.Width), (float)(rect.Y + rect.Height * 0.5));

			return p;
		}

		/// <summary>
		/// 上中座標
		/// </summary>
		/// <param name="rect">方形</param>
		/// <returns>上中座標</returns>
		public static PointF GetTopPoint(RectangleF rect)
		{
			// Markup Y has the same sign as pixel Y, so rect.Y is the upper edge on screen and Y +
			// Height the lower one.
			PointF p = new PointF((float)(rect.X + rect.Width * 0.5), rect.Y);

			return p;
		}

		/// <summary>
		/// 下中座標
		/// </summary>
		/// <param name="rect">方形</param>
		/// <returns>下中座標</returns>
		public static PointF GetBottomPoint(RectangleF rect)
		{
			PointF p = new PointF
				((float)(rect.X + rect.Width * 0.5), (float)(rect.Y + rect.Height));

			return p;
		}

		/// <summary>
		/// 左上座標
		/// </summary>
		/// <param name="rect">方形</param>
		/// <returns>左上座標</returns>
		public static PointF GetLeftTopPoint(RectangleF rect)
		{
			PointF p = new PointF(rect.X, rect.Y);

			return p;
		}

		/// <summary>
		/// 左下座標
		/// </summary>
		/// <param name="rect">方形</param>
		/// <returns>左下座標</returns>
		public static PointF GetLeftBottomPoint(RectangleF rect)
		{
			PointF p = new PointF(rect.X, (float)(rect.Y + rect.Height));

			return p;
		}

		/// <summary>
		/// 右上座標
		/// </summary>
		/// <param name="rect">方形</param>
		/// <returns>右上座標</returns>
		public static PointF GetRightTopPoint(RectangleF rect)
		{
			PointF p = new PointF((float)(rect.X + rect.Width), rect.Y);

			return p;
		}

		/// <summary>
		/// 右下座標
		/// </summary>
		/// <param name="rect">方形</param>
		/// <returns>右下座標</returns>
		public static PointF GetRightBottomPoint(RectangleF rect)
		{
			PointF p = new PointF
				((float)(rect.X + rect.Width), (float)(rect.Y + rect.Height));

			return p;
		}

		/// <summary>
		/// 回転座標
		/// </summary>
		/// <param name="p">座標</param>
		/// <param name="centerPoint">中心座標</param>
		/// <param name="angle">角度</param>
		public static PointF GetRotatePoint(PointF p, PointF centerPoint, float angle)
		{
			// The point is shifted so the centre is the origin, rotated by Point2D.Rotate, then
			// shifted back; a zero angle returns p unchanged without the Point2D round trip.
			if (angle != 0)
			{
				Point2D pp = new Point2D(p);

				Point2D ct = new Point2D(centerPoint);
				pp -= ct;
				pp.Rotate(angle);
				pp += ct;

				return (PointF)pp;
			}
			else
				return p;
		}

		//==============================================================================
		// ユーティリティ

		/// <summary>
		/// 読込
		/// </summary>
		/// <param name="reader">ディクショナリ読込オブジェクト</param>
		public virtual void Read(DictionaryReader reader, string key)
		{
			// Keys are the caller's prefix plus a fixed field name, so Read needs the same prefix
			// that Write used.
			reader.ReadUInt32 (key + "Color", ref this.color);
			reader.ReadUInt32 (key + "BackColor", ref this.backColor);

			// Pen width is read as double and narrowed to float, matching Write, which widens it
			// to double.
			double penWidth = 0;
			reader.ReadDouble(key + "PenWidth", ref penWidth);
			this.penWidth = (float)penWidth;
		}

		/// <summary>
		/// 書込
		/// </summary>
		/// <param name="writer">ディクショナリ書込オブジェクト</param>
		public virtual void Write(DictionaryWriter writer, string key)
		{
			{
				// Writes the same three keys that Read reads, each under the given prefix.
				uint _v = this.color;
				writer.WriteUInt32(key + "Color", _v);
			}

			{
				uint _v = this.backColor;
				writer.WriteUInt32(key + "BackColor", _v);
			}

			{
				float _v = this.penWidth;
				writer.WriteDouble(key + "PenWidth", (double)_v);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// XY平面上の角度取得360度方向
		/// </summary>
		/// <param name="sp">始点</param>
		/// <param name="ep">終点</param>
		/// <returns>角度</returns>
		protected float GetAngleXY360(PointF sp, PointF ep)
		{
			// Gives the direction angle from sp to ep after Angle.Revise360; it is used as
			// degrees, as the 360 checks in ModifyOfLine show.
			Point2D v = new Point2D(ep.X - sp.X, ep.Y - sp.Y);
			v.Normalize();

			// A zero-length segment gives no direction, so the angle falls back to 0.
			if (v.Length() > 0)
			{
				float angle = (float)Angle.Revise360(v.Angle());
				GC.KeepAlive(this);
				return angle;
			}
			else
			{
				GC.KeepAlive(this);
				return 0f;
			}
		}

		/// <summary>
		/// 伸縮方形交差判定
		/// </summary>
		/// <param name="range">保有方形</param>
		/// <param name="rectangle">伸縮方形</param>
		/// <param name="angle">伸縮角度</param>
		protected bool IntersectRotateRectangle
			(RectangleF range, RectangleF rectangle, float angle)
		{
			// With a nonzero angle, the rectangle is rotated about its own centre and tested as a
			// polygon against range; with zero angle an axis-aligned test is enough.
			if (angle != 0)
			{
				// 方形中心
				PointF centerPoint = GetCenterPoint(rectangle);
	
				// 伸縮方形の頂点
				List<PointF> rp = new List<PointF>();
				{
					// Corners are taken in the order top-left, bottom-left, bottom-right,
					// top-right, and range below uses the same order, so both polygons have the
					// same winding.
					PointF s = GetRotatePoint(new PointF(rectangle.X, rectangle.Y)
						, centerPoint, angle);
					rp.Add(s);

					PointF e = GetRotatePoint(GetLeftBottomPoint(rectangle), centerPoint, angle);
					rp.Add(e);

					PointF p = GetRotatePoint(GetRightBottomPoint(rectangle), centerPoint, angle);
					rp.Add(p);

					PointF t = GetRotatePoint(GetRightTopPoint(rectangle), centerPoint, angle);
					rp.Add(t);
				}
				
				// 保有方形の頂点
				List<PointF> sp = new List<PointF>();
				{
					PointF s = new PointF(range.X, range.Y);
					sp.Add(s);

					PointF e = GetLeftBottomPoint(range);
					sp.Add(e);

					PointF p = GetRightBottomPoint(range);
					sp.Add(p);

					PointF t = GetRightTopPoint(range);
					sp.Add(t);
				}

				bool crossing = Calc.Intersects(rp, sp);
				GC.KeepAlive(this);
				return crossing;
			}
			else
			{
				// RectangleF.IntersectsWith is the plain axis-aligned overlap test.
				bool crossing = range.IntersectsWith(rectangle);
				GC.KeepAlive(this);
				return crossing;
			}
		}

		/// <summary>
		/// 矢印描画
		/// </summary>
		/// <param name="markupGraphics">マークアップグラフィック</param>
		/// <param name="s">始点</param>
		/// <param name="e">終点</param>
		/// <param name="arrow">矢印種類</param>
		/// <param name="length">矢印長さ(用紙リニア)</param>
		/// <param name="width">矢印幅(用紙リニア)</param>
		/// <param name="diameter">丸矢印径(用紙リニア)</param>
		/// <param name="back">背景フラグ</param>
		protected void DrawArrow(MarkupGraphics markupGraphics, Point s, Point e
			, ArrowType arrow, float length, float width, float diameter, bool back)
		{
			// Round caps keep the joined barb lines from showing notches at the tip.
			Pen pen = this.CreatePen(markupGraphics, back);
			pen.StartCap = LineCap.Round;
			pen.EndCap = LineCap.Round;

			switch (arrow)
			{
				case ArrowType.Arrow:
				case ArrowType.HalfArrow:
				case ArrowType.HalfTriangle:
				{
					// 方向ベクトル
					Point2D v = new Point2D(e.X - s.X, e.Y - s.Y);
					// The tip is at s and the barbs lead back toward e, so the head sits at the
					// start of the line.
					v.Normalize();
					Point2D vt = new Point2D((PointF)v);

					// 垂直ベクトル
					vt.Rotate(90);
					// The perpendicular is forced to have Y ≤ 0 so the single barb of a half arrow
					// is always on the upper side; for s=(0,0), e=(10,0) it becomes (0,-1).
					if (vt.Y > 0)
						vt.Reverse();

					// 矢印方向
					v *= ValueFromPaper(length, markupGraphics.Size);

					// 矢印幅
					vt *= ValueFromPaper(width * 0.5f, markupGraphics.Size);

					// 矢印根元
					Point bp = new Point();
					// bp is the point on the line one arrow length from the tip; with length 20 px
					// and half width 5 px, the example above gives bp = (20,0).
					bp.X = s.X + (int)Calc.Round(v.X, 0);
					bp.Y = s.Y + (int)Calc.Round(v.Y, 0);

					// 左線
					Point p1 = new Point();
					p1.X = bp.X + (int)Calc.Round(vt.X, 0);
					p1.Y = bp.Y + (int)Calc.Round(vt.Y, 0);
					// p1 is bp moved along the perpendicular, (20,-5) in the example; HalfArrow
					// draws only this barb.
					markupGraphics.Graphics.DrawLine(pen, s, p1);

					// 矢印
					if (arrow == ArrowType.Arrow)
					{
						// 右線
						Point p2 = new Point();
						// Mirror barb on the other side, (20,5) in the example, giving a full
						// arrow head.
						p2.X = bp.X - (int)Calc.Round(vt.X, 0);
						p2.Y = bp.Y - (int)Calc.Round(vt.Y, 0);
						markupGraphics.Graphics.DrawLine(pen, s, p2);
					}
					else
						if (arrow == ArrowType.HalfTriangle)
					{
						// 斜辺
						markupGraphics.Graphics.DrawLine(pen, bp, p1);
                    }

					// HalfTriangle has also drawn the side from bp to p1, which closes the half
					// head into a triangle.
					break;
				}

				case ArrowType.Circle:
				{
					// The circle is centred on s with radius half the diameter in pixels, and d =
					// 2r keeps the box square.
					int r = ValueFromPaper(diameter * 0.5f, markupGraphics.Size);
					int d = r * 2;
					Rectangle rect = new Rectangle(s.X - r, s.Y - r, d, d);
					markupGraphics.Graphics.DrawEllipse(pen, rect);

					// 丸印内部を塗りつぶす
					if (!back)
					{
						// Only the foreground pass fills the circle, with the item's main color;
						// the background pass draws just the wider outline.
						SolidBrush brush = this.CreateBrush(markupGraphics, false);

						markupGraphics.Graphics.FillEllipse(brush, rect);

						if (brush != null)
							brush.Dispose();
					}

					break;
				}
			}

			// The pen is disposed once, after every branch of the switch.
			if (pen != null)
				pen.Dispose();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 移動用トラッカー描画
		/// </summary>
		/// <param name="graphics">描画オブジェクト</param>
		/// <param name="p">座標</param>
		protected void DrawMoveTracker(Graphics graphics, Point p)
		{
			// Move trackers are squares filled with the Tracker system color and outlined with
			// Highlight.
			Pen linePen = new Pen
				(Application.SystemColors.get_Color(SystemColorNo.Highlight));
			 
			SolidBrush brush = new SolidBrush
				(Application.SystemColors.get_Color(SystemColorNo.Tracker));

			Rectangle r = this.GetTrackerRectangle(p, false);

			// GDI+ DrawRectangle covers Width+1 by Height+1 pixels, so the outline rectangle is
			// shrunk by one to stay inside the filled area.
			Rectangle lr = r;
			lr.Width--;
			lr.Height--;

			try
			{
				graphics.FillRectangle(brush, r);
				graphics.DrawRectangle(linePen, lr);
			}
			catch (Exception)
			{
				// トラッカーの位置がずれるとGDI+例外発生が相次ぎ.NET FrameWorkを再起動を
				// 要求される。
			}

			if (brush != null)
				brush.Dispose();

			if (linePen != null)
				linePen.Dispose();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 修正用トラッカー描画
		/// </summary>
		/// <param name="graphics">描画オブジェクト</param>
		/// <param name="p">座標</param>
		protected void DrawModifyTracker(Graphics graphics, Point p)
		{
			Pen linePen = new Pen
				(Application.SystemColors.get_Color(SystemColorNo.Highlight));

			SolidBrush brush = new SolidBrush
				(Application.SystemColors.get_Color(SystemColorNo.ModifyTracker));

			// Same layout as the move tracker; only the fill color differs, which tells modify
			// handles apart.
			Rectangle r = this.GetTrackerRectangle(p, false);

			Rectangle lr = r;
			lr.Width--;
			lr.Height--;

			try
			{
				graphics.FillRectangle(brush, r);
				graphics.DrawRectangle(linePen, lr);
			}
			catch (Exception)
			{
				// トラッカーの位置がずれるとGDI+例外発生が相次ぎ.NET FrameWorkを再起動を
				// 要求される。
			}

			if (brush != null)
				brush.Dispose();

			if (linePen != null)
				linePen.Dispose();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 回転用トラッカー描画
		/// </summary>
		/// <param name="graphics">描画オブジェクト</param>
		/// <param name="p">座標</param>
		protected void DrawRotateTracker(Graphics graphics, Point p)
		{
			Pen linePen = new Pen
				(Application.SystemColors.get_Color(SystemColorNo.Highlight));
			SolidBrush brush = new SolidBrush
				(Application.SystemColors.get_Color(SystemColorNo.RotateTracker));

			// Rotation trackers use the same square but are drawn as a filled and outlined
			// ellipse.
			Rectangle r = this.GetTrackerRectangle(p, false);

			Rectangle lr = r;
			lr.Width--;
			lr.Height--;

			try
			{
				graphics.FillEllipse(brush, r);
				graphics.DrawEllipse(linePen, lr);
			}
			catch (Exception)
			{
				// トラッカーの位置がずれるとGDI+例外発生が相次ぎ.NET FrameWorkを再起動を
				// 要求される。
			}

			if (brush != null)
				brush.Dispose();

			if (linePen != null)
				linePen.Dispose();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// トラッカー方形取得
		/// </summary>
		/// <param name="p">座標</param>
		/// <param name="large">大きなトラッカーフラグ</param>
		protected Rectangle GetTrackerRectangle(Point p, bool large)
		{
			int v;
			// Normal trackers are 9 logical units and large hit areas 45; both go through
			// DpiHelper.ToDevice.
			if (!large)
				v = 9;
			else
				v = 45;

			int wh = Application.DpiHelper.ToDevice(v);
			// The half size is an integer shift; if ToDevice returns 9, h is 4 and
			// Rectangle.Contains accepts pixels from p.X-4 to p.X+4.
			int h = wh >> 1;

			Rectangle rect = new Rectangle(p.X - h, p.Y - h, wh, wh);

			GC.KeepAlive(this);
			return rect;
		}

		/// <summary>
		/// 回転目印の座標取得
		/// </summary>
		/// <param name="p">座標</param>
		/// <param name="angle">角度</param>
		/// <param name="size">枠サイズ</param>
		protected PointF GetRotateTrackerPoint(PointF p, float angle, Size size)
		{
			// 配置用の目印点
			Point2D p2 = new Point2D(0, Application.DpiHelper.ToDevice(-24.0));

			// The handle offset is 24 device units straight up (negative Y), rotated with the
			// shape and rounded to whole pixels.
			if (angle != 0)
			{
				p2.Rotate(angle);
				p2.Round(0);
			}

			// The offset is applied in pixels, so the rotation handle stays a fixed screen
			// distance from the shape at any bitmap size.
			Point pp = PointFromMarkup(p, size);
			pp.Offset((int)p2.X, (int)p2.Y);
			
			// Converted back to markup so callers can use it like any other shape point.
			PointF pf = PointToMarkup(pp, size);

			GC.KeepAlive(this);
			return pf;
		}

		/// <summary>
		/// 線分から垂線の交点を算出
		/// </summary>
		/// <param name="s">始点</param>
		/// <param name="e">終点</param>
		/// <param name="p">制御点</param>
		/// <returns></returns>
		protected PointF ProjectPoint(PointF s, PointF e, PointF p)
		{
			// 線分の方向ベクトル
			ValleLia.Math.Point ep = new ValleLia.Math.Point(e.X - s.X, e.Y - s.Y, 0);
			// The line direction is made unit length so the value from Valvavan directly sets the
			// distance along it.
			ep.Normalize();

			// 参照制御点までのベクトル
			ValleLia.Math.Point vp = new ValleLia.Math.Point(p.X - s.X, p.Y - s.Y, 0);

			// 参照制御点までのベクトルの線分へのプロジェクションベクトル
			ep *= ValleLia.Math.Point.Valvavan(ep, vp);

			// The result is s plus the scaled direction, so it lies on the line through s and e.
			PointF pp = new PointF((float)(ep.X + s.X), (float)(ep.Y + s.Y));

			GC.KeepAlive(this);
			return pp;
		}

		/// <summary>
		/// 線分から一番遠い最大比の点を伸縮点に算出
		/// </summary>
		/// <param name="s">線分始点</param>
		/// <param name="e">線分終点</param>
		/// <param name="p">制御点</param>
		/// <returns></returns>
		protected PointF MaxRevisePoint(PointF s, PointF e, PointF p)
		{
			// 線分の方向ベクトル
			ValleLia.Math.Point sp = new ValleLia.Math.Point(p.X - s.X, p.Y - s.Y, 0);
			// The unit direction s→e is stretched until it matches p's larger axis extent; for
			// s=(0,0), e=(1,1), p=(0.2,0.5): xScale ≈ 0.28 and yScale ≈ 0.71, giving (0.5,0.5).
			ValleLia.Math.Point ep = new ValleLia.Math.Point(e.X - s.X, e.Y - s.Y, 0);
			ep.Normalize();

			// 典形ベクトルの伸縮に必要なスケール比
			double xScale = System.Math.Abs(sp.X / ep.X);
			double yScale = System.Math.Abs(sp.Y / ep.Y);

			// 最大スケール比の伸縮ベクトル
			if (xScale > yScale)
				ep *= xScale;
			else
				ep *= yScale;

			// 方向を合わせる
			if ((ep.X > 0 && sp.X < 0) || (ep.X < 0 && sp.X > 0))
				ep.X = -ep.X;

			// Component signs are copied from s→p, so the point lands in p's quadrant around s
			// while keeping the slope magnitude of s→e.
			if ((ep.Y > 0 && sp.Y < 0) || (ep.Y < 0 && sp.Y > 0))
				ep.Y = -ep.Y;

			PointF pp = new PointF((float)(ep.X + s.X), (float)(ep.Y + s.Y));

			GC.KeepAlive(this);
			return pp;
		}

		/// <summary>
		/// 方形を正規化
		/// </summary>
		/// <param name="rect">方形</param>
		protected RectangleF NormalizeRectangle(RectangleF rect)
		{
			// A negative size is flipped and the origin moved back by it; for example X=0.5,
			// Width=-0.2 becomes X=0.3, Width=0.2, the same span.
			if (rect.Width < 0)
			{
				rect.Width = -rect.Width;
				rect.X -= rect.Width;
			}

			if (rect.Height < 0)
			{
				rect.Height = -rect.Height;
				rect.Y -= rect.Height;
			}

			GC.KeepAlive(this);
			return rect;
		}

		/// <summary>
		/// 一版方形フレームの回転中心指定移動
		/// </summary>
		/// <param name="rect">方形</param>
		/// <param name="bp">回転中心</param>
		/// <param name="angle">回転角度</param>
		/// <returns>回転した方形</returns>
		protected RectangleF RotateMoveRectangle(RectangleF rect, PointF bp, float angle)
		{
			// Only the centre is rotated, about bp; the size is kept and the location recomputed
			// from the new centre.
			PointF p = GetRotatePoint(GetCenterPoint(rect), bp, angle);
			PointF pt = new PointF((float)(p.X - 0.5 * rect.Width)
				, (float)(p.Y - 0.5 * rect.Height));

			rect.Location = pt;

			GC.KeepAlive(this);
			return rect;
		}

		/// <summary>
		/// 線＆右上がり対角線の修正
		/// </summary>
		/// <param name="info">修正情報</param>
		/// <param name="s">修正対象図形始点</param>
		/// <param name="e">修正対象図形終点</param>
		protected bool ModifyOfLine(MarkupModifyInfo info, ref PointF s, ref PointF e)
		{
			// Move places the midpoint on the pointer; for midpoint (0,0) and pointer (0.3,-0.1)
			// with Hold, the shift becomes (0.3,0), along the dominant axis only.
			if (info.Command == "Move")
			{
				// 座標差ベクトル
				PointF cp = GetMiddlePoint(s, e);
				SizeF size = new SizeF(info.Point.X - cp.X, info.Point.Y - cp.Y);

				// 上下左右の移動
				if (info.Hold)
				{
					// Ｘ長さがＹ長さ以上なら、
					if (System.Math.Abs(size.Width) >= System.Math.Abs(size.Height))
						size.Height = 0;
					else
						size.Width = 0;
				}

				// Both endpoints get the same offset, so length and direction are kept.
				s = s + size;
				e = e + size;
			}
			else
				if (info.Command == "ModifyS")
			{
				// Without Free, the pointer is projected onto the current line, so dragging the
				// start changes only the length, not the direction.
				if (!info.Free)			// 図形に吸着を希望
				{
					// 始点の修正後垂線を算出
					PointF p = this.ProjectPoint(s, e, info.Point);
					s = p;
				}
				else					// ズレ防止
					s = info.Point;	
			}
			else
				if (info.Command == "ModifyE")
			{
				// Same rule as ModifyS, applied to the end point.
				if (!info.Free)			// 図形に吸着を希望
				{
					// 終点の修正後垂線を算出
					PointF p = this.ProjectPoint(s, e, info.Point);
					e = p;
				}
				else					// ズレ防止
					e = info.Point;
			}
			else
				if (info.Command == "ModifyRotate")
			{
				// 回転角度
				float angle = GetAngleXY360(s, e);

				// 線の中点
				PointF p = GetMiddlePoint(s, e);

				// 回転目印の座標、マークアップ座標
				PointF mp = GetRotateTrackerPoint(p, angle, info.Size);

				// 移動点の角度のためのベクトルを算出
				ValleLia.Math.Point vc = new ValleLia.Math.Point(mp.X - p.X, mp.Y - p.Y, 0);
				// The angle is measured at the midpoint from the rotation handle, which already
				// sits at the current direction, to the pointer, so a1 is the extra rotation.
				ValleLia.Math.Point v1 = new ValleLia.Math.Point(info.Point.X - p.X, info.Point.Y - p.Y, 0);
				ValleLia.Math.Point vz = ValleLia.Math.Point.ZVector;
				double a1 = ValleLia.Math.Point.AngleXY360(vc, v1, vz);
				// The measured angle goes through Calc.Revise with 5, then values of 360 or more
				// are wrapped back by one turn.
				a1 = Calc.Revise(a1, 5);
				if (a1 >= 360)
					a1 -= 360;

				angle = (float)a1;

				// 回転後の始点座標
				PointF s0 = GetRotatePoint(s, p, angle);

				// 回転後の終点座標
				PointF e0 = GetRotatePoint(e, p, angle);

				// Both ends are rotated about the midpoint by the same angle, so length and
				// midpoint are kept.
				s = s0;
				e = e0;
			}
			else
			{
				// Unknown commands return false and leave s and e untouched, so a caller can try
				// other handling.
				GC.KeepAlive(this);
				return false;
			}

			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 線＆右上がり対角線のトラッカー描画
		/// </summary>
		/// <param name="markupGraphics">マークアップグラフィック</param>
		/// <param name="s">始点</param>
		/// <param name="e">終点</param>
		protected void DrawTrackersOfLine(MarkupGraphics markupGraphics, PointF s, PointF e)
		{
			// 線の中点
			PointF p = GetMiddlePoint(s, e);

			// 線中点
			{
				// マークアップ座標から座標を算出
				Point pp = PointFromMarkup(p, markupGraphics.Size);
				
				// Line trackers are the midpoint move handle and two endpoint modify handles; the
				// rotation handle is not drawn here.
				this.DrawMoveTracker(markupGraphics.Graphics, pp);
			}

			// 始点
			{
				// マークアップ座標から座標を算出
				Point pp = PointFromMarkup(s, markupGraphics.Size);

				this.DrawModifyTracker(markupGraphics.Graphics, pp);
			}

			// 終点
			{
				// マークアップ座標から座標を算出
				Point pp = PointFromMarkup(e, markupGraphics.Size);

				this.DrawModifyTracker(markupGraphics.Graphics, pp);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 線＆右上がり対角線のトラッカー検査
		/// </summary>
		/// <param name="p">座標</param>
		/// <param name="size">枠サイズ</param>
		/// <param name="s">始点</param>
		/// <param name="e">終点</param>
		/// <param name="largeRange">大きな検査範囲フラグ</param>
		protected string FindTrackerOfLine(Point p, Size size, PointF s, PointF e, bool largeRange)
		{
			// Handles are checked in order end, start, middle, rotation, and the first hit wins,
			// so on short lines where squares overlap the end point has priority.
			Rectangle item = new Rectangle();

			{
				// マークアップ座標から座標を算出
				Point pp = PointFromMarkup(e, size);

				item = this.GetTrackerRectangle(pp, largeRange);

				if (item.Contains(p))
				{
					GC.KeepAlive(this);
					return "ModifyE";
				}
			}

			{
				// マークアップ座標から座標を算出
				Point pp = PointFromMarkup(s, size);

				item = this.GetTrackerRectangle(pp, largeRange);

				if (item.Contains(p))
				{
					GC.KeepAlive(this);
					return "ModifyS";
				}
			}

			{
				Point pp = PointFromMarkup(GetMiddlePoint(s, e), size);

				item = this.GetTrackerRectangle(pp, largeRange);

				if (item.Contains(p))
				{
					GC.KeepAlive(this);
					return "Move";
				}
			}

			string name;
			{
				// 回転角度
				PointF mp = GetMiddlePoint(s, e);
				// The rotation handle position comes from the line direction angle, which matches
				// ModifyOfLine.
				float angle = GetAngleXY360(s, e);

				// 回転目印の座標、座標
				PointF rp = GetRotateTrackerPoint(mp, angle, size);
				Point pp = PointFromMarkup(rp, size);

				Rectangle rect = this.GetTrackerRectangle(pp, largeRange);

				if (rect.Contains(p))
				{
					name = "ModifyRotate";
					GC.KeepAlive(this);
				}
				else
					name = null;
			}

			// Returns "ModifyRotate" on a hit and null when the pointer is on no handle.
			if (!String.IsNullOrEmpty(name))
			{
				GC.KeepAlive(this);
				return name;
			}

			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// 長方形＆正方形の修正
		/// </summary>
		/// <param name="info">修正情報</param>
		/// <param name="angle">回転角度</param>
		/// <param name="rect">修正対象図形矩形</param>
		protected bool ModifyOfRectangle(MarkupModifyInfo info, ref float angle, ref RectangleF rect)
		{
			// Move centres the rectangle on the pointer, with the same dominant-axis Hold rule as
			// for lines.
			if (info.Command == "Move")
			{
				// 座標差ベクトル
				PointF cp = GetCenterPoint(rect);
				SizeF size = new SizeF(info.Point.X - cp.X, info.Point.Y - cp.Y);

				// 上下左右の移動
				if (info.Hold)
				{
					// Ｘ長さがＹ長さ以上なら、
					if (System.Math.Abs(size.Width) >= System.Math.Abs(size.Height))
						size.Height = 0;
					else
						size.Width = 0;
				}

				rect.Location = rect.Location + size;
			}
			else
				if (info.Command == "ModifyL")
			{
				// 方形中心
				PointF p = GetCenterPoint(rect);

				// 回転座標の移動位置
				PointF cp = GetRotatePoint(info.Point, p, -angle);
				// The pointer is first rotated by -angle into the rectangle's unrotated frame; the
				// right edge stays fixed, e.g. X=0, Width=1, cp.X=0.2 gives X=0.2, Width=0.8.
				rect.Width = (float)(rect.Width - (cp.X - rect.X));
				rect.X = cp.X;

				// 回転Ａ
				if (angle != 0f)
				{
					// Editing moved the centre in the unrotated frame; rotating the new centre
					// about the old one keeps the unedited edges where they appear on screen.
					RectangleF nr = this.RotateMoveRectangle(rect, p, angle);
					rect = nr;
				}
			}
			else
				if (info.Command == "ModifyR")
			{
				// 方形中心
				PointF p = GetCenterPoint(rect);

				// 回転座標の移動位置
				PointF cp = GetRotatePoint(info.Point, p, -angle);
				// Only the width changes, so the left edge stays fixed.
				rect.Width = (float)(cp.X - rect.X);

				// 回転Ａ
				if (angle != 0f)
				{
					RectangleF nr = this.RotateMoveRectangle(rect, p, angle);
					rect = nr;
				}
			}
			else
				if (info.Command == "ModifyT")
			{
				// 方形中心
				PointF p = GetCenterPoint(rect);

				// 回転座標の移動位置
				PointF cp = GetRotatePoint(info.Point, p, -angle);
				// Mirror of ModifyL on the vertical axis: the bottom edge stays fixed.
				rect.Height = (float)(rect.Height - (cp.Y - rect.Y));
				rect.Y = cp.Y;

				// 回転Ａ
				if (angle != 0f)
				{
					RectangleF nr = this.RotateMoveRectangle(rect, p, angle);
					rect = nr;
				}
			}
			else
				if (info.Command == "ModifyB")
			{
				// 方形中心
				PointF p = GetCenterPoint(rect);

				// 回転座標の移動位置
				PointF cp = GetRotatePoint(info.Point, p, -angle);
				// Only the height changes, so the top edge stays fixed.
				rect.Height = (float)(cp.Y - rect.Y);

				// 回転Ａ
				if (angle != 0f)
				{
					RectangleF nr = this.RotateMoveRectangle(rect, p, angle);
					rect = nr;
				}
			}
			else
				if (info.Command == "ModifyLT")
			{
				// 方形中心
				PointF p = GetCenterPoint(rect);

				// 回転座標の移動位置
				PointF cp = GetRotatePoint(info.Point, p, -angle);
				PointF pp = new PointF();

				// 修正対象方形と座標位置から、修正後線分始点を一番比が大きい点内に収める
				if (info.Hold)
				{
					PointF s = GetRightBottomPoint(rect);
					PointF e = new PointF(rect.X, rect.Y);

					// With Hold, the new corner is pushed onto the diagonal from the fixed
					// opposite corner (bottom-right), which keeps the aspect ratio.
					pp = MaxRevisePoint(s, e, cp);
				}
				else
					pp = cp;

				// Width and height shrink by how far the top-left corner moved, so the
				// bottom-right corner stays fixed.
				rect.Width = (float)(rect.Width - (pp.X - rect.X));
				rect.Height = (float)(rect.Height - (pp.Y - rect.Y));
				rect.X = pp.X;
				rect.Y = pp.Y;

				// 回転Ａ
				if (angle != 0f)
				{
					RectangleF nr = this.RotateMoveRectangle(rect, p, angle);
					rect = nr;
				}
			}
			else
				if (info.Command == "ModifyLB")
			{
				// 方形中心
				PointF p = GetCenterPoint(rect);

				// 回転座標の移動位置
				PointF cp = GetRotatePoint(info.Point, p, -angle);
				PointF pp = new PointF();

				// 修正対象方形と座標位置から、修正後線分始点を一番比が大きい点内に収める
				if (info.Hold)
				{
					PointF s = GetLeftBottomPoint(rect);
					PointF e = GetRightTopPoint(rect);

					// The arguments run from the fixed top-right corner toward bottom-left, so the
					// kept diagonal starts at the corner that does not move.
					pp = MaxRevisePoint(e, s, cp);
				}
				else
					pp = cp;

				// Right and top edges stay fixed; the height runs from the old top to the new
				// corner.
				rect.Width = (float)(rect.Width - (pp.X - rect.X));
				rect.Height = (float)(pp.Y - rect.Y);
				rect.X = pp.X;

				// 回転Ａ
				if (angle != 0f)
				{
					RectangleF nr = this.RotateMoveRectangle(rect, p, angle);
					rect = nr;
				}
			}
			else
				if (info.Command == "ModifyRT")
			{
				// 方形中心
				PointF p = GetCenterPoint(rect);

				// 回転座標の移動位置
				PointF cp = GetRotatePoint(info.Point, p, -angle);
				PointF pp = new PointF();

				// 修正対象方形と座標位置から、修正後線分始点を一番比が大きい点内に収める
				if (info.Hold)
				{
					PointF s = GetRightTopPoint(rect);
					PointF e = GetLeftBottomPoint(rect);

					// The diagonal starts at the fixed bottom-left corner and runs toward
					// top-right.
					pp = MaxRevisePoint(e, s, cp);
				}
				else
					pp = cp;

				// Left and bottom edges stay fixed.
				rect.Width = (float)(pp.X - rect.X);
				rect.Height = (float)(rect.Height - (pp.Y - rect.Y));
				rect.Y = pp.Y;

				// 回転Ａ
				if (angle != 0f)
				{
					RectangleF nr = this.RotateMoveRectangle(rect, p, angle);
					rect = nr;
				}
			}
			else
				if (info.Command == "ModifyRB")
			{
				// 方形中心
				PointF p = GetCenterPoint(rect);

				// 回転座標の移動位置
				PointF cp = GetRotatePoint(info.Point, p, -angle);
				PointF pp = new PointF();

				// 修正対象方形と座標位置から、修正後線分始点を一番比が大きい点内に収める
				if (info.Hold)
				{
					PointF s = GetRightBottomPoint(rect);
					PointF e = new PointF(rect.X, rect.Y);

					// The diagonal starts at the fixed top-left corner, so only Width and Height
					// change.
					pp = MaxRevisePoint(e, s, cp);
				}
				else
					pp = cp;

				// Dragging past the opposite corner gives a negative size, which the final
				// NormalizeRectangle turns back into a positive one.
				rect.Width = (float)(pp.X - rect.X);
				rect.Height = (float)(pp.Y - rect.Y);

				// 回転Ａ
				if (angle != 0f)
				{
					RectangleF nr = this.RotateMoveRectangle(rect, p, angle);
					rect = nr;
				}
			}
			else
				if (info.Command == "ModifyRotate")
			{
				// 方形中心
				PointF sp = GetCenterPoint(rect);

				// 回転座標
				PointF bp = GetRotateTrackerPoint(sp, angle, info.Size);

				// 移動点の角度のためのベクトルを算出
				ValleLia.Math.Point vc = new ValleLia.Math.Point(bp.X - sp.X, bp.Y - sp.Y, 0);
				ValleLia.Math.Point v1 = new ValleLia.Math.Point(info.Point.X - sp.X, info.Point.Y - sp.Y, 0);
				ValleLia.Math.Point vz = ValleLia.Math.Point.ZVector;

				// The measured angle is added to the current angle, because a rectangle keeps its
				// rotation as a separate value and its corners are not changed.
				double a1 = angle + ValleLia.Math.Point.AngleXY360(vc, v1, vz);
				a1 = Calc.Revise(a1, 5);
				if (a1 >= 360)
					a1 -= 360;

				angle = (float)a1;
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}

			// Runs after every handled command, so a rectangle returned with true never has a
			// negative width or height.
			rect = NormalizeRectangle(rect);
			
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 長方形＆正方形のトラッカー描画
		/// </summary>
		/// <param name="markupGraphics">マークアップグラフィック</param>
		/// <param name="rect">方形</param>
		/// <param name="angle">回転角度</param>
		protected void DrawTrackersOfRectangle(MarkupGraphics markupGraphics
			, RectangleF rect, float angle)
		{
			// Draws one move handle at the centre and eight modify handles at edge midpoints and
			// corners, each rotated about the centre so they sit on the shape as drawn.
			PointF center = GetCenterPoint(rect);

			// 各インタフェース位置の表示
			{
				// マークアップ座標から座標を算出
				Point p = PointFromMarkup(center, markupGraphics.Size);

				this.DrawMoveTracker(markupGraphics.Graphics, p);
			}

			{
				// マークアップ座標から座標を算出
				Point p = PointFromMarkup(GetRotatePoint(GetLeftPoint(rect), center, angle), markupGraphics.Size);

				this.DrawModifyTracker(markupGraphics.Graphics, p);
			}

			{
				// マークアップ座標から座標を算出
				Point p = PointFromMarkup(GetRotatePoint(GetRightPoint(rect), center, angle), markupGraphics.Size);

				this.DrawModifyTracker(markupGraphics.Graphics, p);
			}

			{
				// マークアップ座標から座標を算出
				Point p = PointFromMarkup(GetRotatePoint(GetTopPoint(rect), center, angle), markupGraphics.Size);

				this.DrawModifyTracker(markupGraphics.Graphics, p);
			}

			{
				// マークアップ座標から座標を算出
				Point p = PointFromMarkup(GetRotatePoint(GetBottomPoint(rect), center, angle), markupGraphics.Size);

				this.DrawModifyTracker(markupGraphics.Graphics, p);
			}

			{
				// マークアップ座標から座標を算出
				PointF lp = new PointF(rect.X, rect.Y);
				Point p = PointFromMarkup(GetRotatePoint(lp, center, angle), markupGraphics.Size);

				this.DrawModifyTracker(markupGraphics.Graphics, p);
			}

			{
				// マークアップ座標から座標を算出
				Point p = PointFromMarkup(GetRotatePoint
					(GetLeftBottomPoint(rect), center, angle), markupGraphics.Size);

				this.DrawModifyTracker(markupGraphics.Graphics, p);
			}

			{
				// マークアップ座標から座標を算出
				Point p = PointFromMarkup(GetRotatePoint
					(GetRightTopPoint(rect), center, angle), markupGraphics.Size);

				this.DrawModifyTracker(markupGraphics.Graphics, p);
			}

			{
				// マークアップ座標から座標を算出
				Point p = PointFromMarkup(GetRotatePoint
					(GetRightBottomPoint(rect), center, angle), markupGraphics.Size);

				this.DrawModifyTracker(markupGraphics.Graphics, p);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 回転用トラッカーの位置
		/// </summary>
		/// <param name="markupGraphics">マークアップグラフィック</param>
		/// <param name="bp">回転盤座標</param>
		/// <param name="angle">回転角度</param>
		protected void DrawTrackerForRotate(MarkupGraphics markupGraphics, PointF bp, float angle)
		{
			// 配置用の目印点算定、ビットマップ座標
			Point p = PointFromMarkup(this.GetRotateTrackerPoint(bp, angle, markupGraphics.Size)
				, markupGraphics.Size);

			// Places a rotation handle at the same spot that FindTrackerForRotate tests, for any
			// pivot bp the subclass chooses.
			this.DrawRotateTracker(markupGraphics.Graphics, p);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 長方形＆正方形のトラッカー検査
		/// </summary>
		/// <param name="p">座標</param>
		/// <param name="size">枠サイズ</param>
		/// <param name="rect">伸縮方形のマーク座標</param>
		/// <param name="angle">回転角度</param>
		/// <param name="largeRange">大きな検査範囲フラグ</param>
		protected string FindTrackerOfRectangle(Point p, Size size, RectangleF rect
			, float angle, bool largeRange)
		{
			// Corners are tested before edges and the centre last, so when handles overlap on a
			// small rectangle a corner resize wins over an edge or a move.
			Rectangle item = new Rectangle();

			// 伸縮方形の中心
			PointF center = GetCenterPoint(rect);

			{
				// マークアップ座標から座標を算出
				Point pp = PointFromMarkup(GetRotatePoint(GetRightBottomPoint
					(rect), center, angle), size);

				item = this.GetTrackerRectangle(pp, largeRange);

				if (item.Contains(p))
					return "ModifyRB";
			}

			{
				// マークアップ座標から座標を算出
				Point pp = PointFromMarkup(GetRotatePoint
					(GetRightTopPoint(rect), center, angle), size);

				item = this.GetTrackerRectangle(pp, largeRange);

				if (item.Contains(p))
					return "ModifyRT";
			}

			{
				// マークアップ座標から座標を算出
				Point pp = PointFromMarkup(GetRotatePoint
					(GetLeftBottomPoint(rect), center, angle), size);

				item = this.GetTrackerRectangle(pp, largeRange);

				if (item.Contains(p))
					return "ModifyLB";
			}

			{
				// マークアップ座標から座標を算出
				PointF lp = new PointF(rect.X, rect.Y);
				Point pp = PointFromMarkup(GetRotatePoint(lp, center, angle), size);

				item = this.GetTrackerRectangle(pp, largeRange);

				if (item.Contains(p))
					return "ModifyLT";
			}

			{
				// マークアップ座標から座標を算出
				Point pp = PointFromMarkup(GetRotatePoint
					(GetBottomPoint(rect), center, angle), size);

				item = this.GetTrackerRectangle(pp, largeRange);

				if (item.Contains(p))
					return "ModifyB";
			}

			{
				// マークアップ座標から座標を算出
				Point pp = PointFromMarkup(GetRotatePoint
					(GetTopPoint(rect), center, angle), size);

				item = this.GetTrackerRectangle(pp, largeRange);

				if (item.Contains(p))
					return "ModifyT";
			}

			{
				// マークアップ座標から座標を算出
				Point pp = PointFromMarkup(GetRotatePoint
					(GetRightPoint(rect), center, angle), size);

				item = this.GetTrackerRectangle(pp, largeRange);

				if (item.Contains(p))
					return "ModifyR";
			}

			{
				// マークアップ座標から座標を算出
				Point pp = PointFromMarkup(GetRotatePoint
					(GetLeftPoint(rect), center, angle), size);

				item = this.GetTrackerRectangle(pp, largeRange);

				if (item.Contains(p))
					return "ModifyL";
			}

			{
				// マークアップ座標から座標を算出
				Point pp = PointFromMarkup(GetRotatePoint
					(GetCenterPoint(rect), center, angle), size);

				// Rotating the centre about itself gives the centre, so this handle does not
				// depend on the angle.
				item = this.GetTrackerRectangle(pp, largeRange);

				if (item.Contains(p))
					return "Move";
			}

			{
				PointF cp = GetCenterPoint(rect);

				// The rotation handle is tested last, from the same centre and angle that
				// DrawTrackersOfRectangle callers would use.
				string name = this.FindTrackerForRotate(p, size, cp, angle, largeRange);

				if (!String.IsNullOrEmpty(name))
				{
					GC.KeepAlive(this);
					return name;
				}
			}

			// Null means the pointer is on none of the ten handles.
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// 回転用トラッカーの検査
		/// </summary>
		/// <param name="p">座標</param>
		/// <param name="size">枠サイズ</param>
		/// <param name="bp">回転盤座標</param>
		/// <param name="angle">回転角度</param>
		/// <param name="largeRange">大きな検査範囲フラグ</param>
		protected string FindTrackerForRotate
			(Point p, Size size, PointF bp, float angle, bool largeRange)
		{
			// 配置用の目印点算定、ビットマップ座標
			Point pp = PointFromMarkup(GetRotateTrackerPoint(bp, angle, size), size);

			// Uses the same handle position as DrawTrackerForRotate, so hits match what is drawn;
			// largeRange only widens the tested square.
			Rectangle rect = this.GetTrackerRectangle(pp, largeRange);

			if (rect.Contains(p))
			{
				GC.KeepAlive(this);
				return "ModifyRotate";
			}

			GC.KeepAlive(this);
			return null;
		}
	}
}
