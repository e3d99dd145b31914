/*
 * Models a markup arrow whose head sits at the start point and whose shaft runs to the end point,
 * drawn as a seven-point polygon built from the two points and three size fields. Move, Rotate and
 * Modify change only the two points, and every draw or hit test rebuilds the polygon from them, so
 * the shape follows the latest points. Sizes are set through clamping properties or SetParameter,
 * compared in Equals, copied in Copy and saved by Read and Write under the given key prefix.
 * GetPoints has two forms with the same geometry: one returns item coordinates for Intersects, the
 * other converts each vertex through PointFromMarkup for Draw.
 */
namespace ValleLia.Shading
{
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using ValleLia.Math;
	using ValleLia.Tools;
	using PointF = System.Drawing.PointF;
	using Point = System.Drawing.Point;

	/// <summary>
	/// マークアップの大きい線矢印アイテムクラスです。
	/// </summary>
	[SerializableAttribute()]
	public class MarkupLargeArrowItem :
		MarkupItem
	{
		/// <summary>
		/// 画面表示用のスケールです。
		/// </summary>
		private const double DisplayScaleForScreen = 127.55000305175781;

		/// <summary>
		/// 始点です。
		/// </summary>
		private PointF startPoint = new PointF();
		/// <summary>
		/// 終点です。
		/// </summary>
		private PointF endPoint = new PointF();
		/// <summary>
		/// 塗りつぶすかどうか。
		/// </summary>
		private bool fill = false;
		/// <summary>
		/// 矢の長さです。
		/// </summary>
		private float arrowLength;
		/// <summary>
		/// 矢の幅です。
		/// </summary>
		private float arrowWidth;
		/// <summary>
		/// 線の幅です。
		/// </summary>
		private float lineWidth;


		/// <summary>
		/// アイテム名を取得します。
		/// </summary>
		public override string ItemName
		{
			get
			{
				// Fixed name for this kind of item; it does not depend on any field.
				string itemName = "LargeArrow";

				return itemName;
			}
		}

		/// <summary>
		/// 回転可能かどうかを取得します。
		/// </summary>
		public override bool Rotatable
		{
			[return: MarshalAsAttribute(UnmanagedType.U1)]
			get
			{
				// Always true, so callers may offer rotation; Rotate then turns both end points
				// about the given centre.
				bool rotatable = true;

				return rotatable;
			}
		}

		/// <summary>
		/// 始点を取得または設定します。
		/// mm 指定。
		/// </summary>
		public PointF StartPoint
		{
			get
			{
				PointF startPoint = this.startPoint;

				return startPoint;
			}
			set
			{
				this.startPoint = value;
			}
		}

		/// <summary>
		/// 終点を取得または設定します。
		/// mm 指定。
		/// </summary>
		public PointF EndPoint
		{
			get
			{
				PointF endPoint = this.endPoint;

				return endPoint;
			}
			set
			{
				this.endPoint = value;
			}
		}

		/// <summary>
		/// 塗りつぶすかどうか。
		/// </summary>
		public bool Fill
		{
			[return: MarshalAsAttribute(UnmanagedType.U1)]
			get
			{
				bool fill = this.fill;

				return fill;
			}
			[param: MarshalAsAttribute(UnmanagedType.U1)]
			set
			{
				this.fill = value;
			}
		}

		/// <summary>
		/// 矢の長さを取得または設定します。
		/// mm 指定。
		/// </summary>
		public float ArrowLength
		{
			get
			{
				float arrowLength = this.arrowLength;

				return arrowLength;
			}
			set
			{
				// Values below 0.01 or above 1000 are pulled to those limits, so 0 becomes 0.01
				// and 5000 becomes 1000; ArrowWidth and LineWidth keep the same rule.
				if (value < 0.01f)
					value = 0.01f;

				if (value > 1000)
					value = 1000;

				this.arrowLength = value;
			}
		}

		/// <summary>
		/// 矢の幅を取得または設定します。
		/// mm 指定。
		/// </summary>
		public float ArrowWidth
		{
			get
			{
				float arrowWidth = this.arrowWidth;

				return arrowWidth;
			}
			set
			{
				if (value < 0.01f)
					value = 0.01f;

				if (value > 1000)
					value = 1000;

				this.arrowWidth = value;
			}
		}

		/// <summary>
		/// 線の幅を取得または設定します。
		/// mm 指定。
		/// </summary>
		public float LineWidth
		{
			get
			{
				float lineWidth = this.lineWidth;

				return lineWidth;
			}
			set
			{
				if (value < 0.01f)
					value = 0.01f;

				if (value > 1000)
					value = 1000;

				this.lineWidth = value;
			}
		}


		/// <summary>
		/// 複製を作成します。
		/// </summary>
		/// <returns>複製。</returns>
		public override MarkupItem Clone(
			)
		{
			// The new instance gets every field through Copy, so a field added to Copy is picked
			// up by Clone as well.
			MarkupLargeArrowItem clone = new MarkupLargeArrowItem();
			clone.Copy(this);

			return clone;
		}

		/// <summary>
		/// アイテムを複写します。
		/// </summary>
		/// <param name="sourceItem">複写元アイテム。</param>
		public override void Copy(
			MarkupItem sourceItem
			)
		{
			// Base fields are copied first; when the source is another item type only those are
			// taken, and this arrow's own fields stay as they were.
			base.Copy(sourceItem);

			MarkupLargeArrowItem source = sourceItem as MarkupLargeArrowItem;
			if (source != null)
			{
				this.startPoint = source.startPoint;
				this.endPoint = source.endPoint;
				this.fill = source.fill;
				this.arrowLength = source.arrowLength;
				this.arrowWidth = source.arrowWidth;
				this.lineWidth = source.lineWidth;
			}
		}

		/// <summary>
		/// アイテムの内容が一致するかを調査します。
		/// </summary>
		/// <param name="sourceItem">比較元アイテム。</param>
		/// <returns>true：一致する、false：一致しない。</returns>
		[return: MarshalAsAttribute(UnmanagedType.U1)]
		public override bool Equals(
			MarkupItem sourceItem
			)
		{
			// Base equality is checked first, and an item of any other type counts as different;
			// the six fields are then compared exactly with ==, so floats that differ in the last
			// digit are unequal.
			if (!base.Equals(sourceItem))
				return false;

			MarkupLargeArrowItem source = sourceItem as MarkupLargeArrowItem;
			if (source != null)
			{
				if (this.startPoint != source.startPoint)
					return false;

				if (this.endPoint != source.endPoint)
					return false;

				if (this.fill != source.fill)
					return false;

				if (this.arrowLength != source.arrowLength)
					return false;

				if (this.arrowWidth != source.arrowWidth)
					return false;

				if (this.lineWidth != source.lineWidth)
					return false;
			}
			else
				return false;

			return true;
		}

		/// <summary>
		/// 設定項目の値を取得します。
		/// </summary>
		/// <param name="name">取得する設定項目の名前。</param>
		/// <param name="value">値。</param>
		/// <returns>true：設定項目あり、false：設定項目なし。</returns>
		[return: MarshalAsAttribute(UnmanagedType.U1)]
		public override bool GetParameter(
			string name,
			ref string value
			)
		{
			// Base names are tried first and win; value is changed only when one of the four names
			// here matches, otherwise it keeps what the caller passed and false is returned. The
			// start and end points are not reachable by name here.
			bool find = base.GetParameter(name, ref value);
			if (find)
				return true;

			find = false;

			if (name == "Fill")
			{
				value = this.Fill.ToString();
				find = true;
			}
			else if (name == "ArrowLength")
			{
				// The float values use ToString without arguments, so their text follows the
				// current culture's number format.
				value = this.ArrowLength.ToString();
				find = true;
			}
			else if (name == "ArrowWidth")
			{
				value = this.ArrowWidth.ToString();
				find = true;
			}
			else if (name == "LineWidth")
			{
				value = this.LineWidth.ToString();
				find = true;
			}

			return find;
		}

		/// <summary>
		/// 設定項目の値を設定します。
		/// </summary>
		/// <param name="name">設定する設定項目の名前。</param>
		/// <param name="value">値。</param>
		/// <returns>true：設定項目あり、false：設定項目なし。</returns>
		[return: MarshalAsAttribute(UnmanagedType.U1)]
		public override bool SetParameter(
			string name,
			string value
			)
		{
			bool find = base.SetParameter(name, value);
			if (find)
				return true;

			find = false;

			// Mirrors GetParameter: base names win, and for a name neither side knows the item is
			// left unchanged and false is returned.
			if (name == "Fill")
			{
				this.Fill = StringConvert.ToBoolean(value);
				find = true;
			}
			else if (name == "ArrowLength")
			{
				// The parsed value is clamped to 0.01 to 1000 here and again by the ArrowLength
				// setter, so a text of "0" stores 0.01.
				float arrowLength = StringConvert.ToSingle(value);
				if (arrowLength < 0.01f)
					arrowLength = 0.01f;

				if (arrowLength > 1000)
					arrowLength = 1000;

				this.ArrowLength = arrowLength;
				find = true;
			}
			else if (name == "ArrowWidth")
			{
				float arrowWidth = StringConvert.ToSingle(value);
				if (arrowWidth < 0.01f)
					arrowWidth = 0.01f;

				if (arrowWidth > 1000)
					arrowWidth = 1000;

				this.ArrowWidth = arrowWidth;
				find = true;
			}
			else if (name == "LineWidth")
			{
				float lineWidth = StringConvert.ToSingle(value);
				if (lineWidth < 0.01f)
					lineWidth = 0.01f;

				if (lineWidth > 1000)
					lineWidth = 1000;

				this.LineWidth = lineWidth;
				find = true;
			}

			return find;
		}

		/// <summary>
		/// 平行移動をします。
		/// </summary>
		/// <param name="vector">P1 から P2 のベクトル。</param>
		public override void Move(
			SizeF vector
			)
		{
			// Both points shift by the same vector, so length, direction and the arrow shape are
			// kept.
			this.startPoint += vector;
			this.endPoint += vector;
		}

		/// <summary>
		/// 回転をします。
		/// </summary>
		/// <param name="info">回転情報。</param>
		public override void Rotate(
			MarkupRotateInfo info
			)
		{
			// Each point turns about the same centre by the same angle; the polygon turns with
			// them because GetPoints derives it from these two points.
			this.startPoint = MarkupItem.GetRotatePoint(this.startPoint, info.CenterPoint, info.Angle);
			this.endPoint = MarkupItem.GetRotatePoint(this.endPoint, info.CenterPoint, info.Angle);
		}

		/// <summary>
		/// 図形を変更します。
		/// </summary>
		/// <param name="info">変更情報。</param>
		public override void Modify(
			MarkupModifyInfo info
			)
		{
			// The shared line logic writes straight into both fields through the ref arguments.
			this.ModifyOfLine(info, ref this.startPoint, ref this.endPoint);
		}

		/// <summary>
		/// 描画します。
		/// </summary>
		/// <param name="markupGraphics">マークアップグラフィックス。</param>
		public override void Draw(
			MarkupGraphics markupGraphics
			)
		{
			// A background is painted only when BackColor is non-zero: filled when fill is true,
			// otherwise as an outline with the pen created with true.
			if (this.BackColor != 0)
			{
				Point[] pts = this.GetPoints(markupGraphics);

				if (this.fill == true)
				{
					using (SolidBrush brush = this.CreateBrush(markupGraphics, true))
					{
						markupGraphics.Graphics.FillPolygon(brush, pts);
					}
				}
				else
				{
					using (Pen pen = this.CreatePen(markupGraphics, true))
					{
						markupGraphics.Graphics.DrawPolygon(pen, pts);
					}
				}
			}

			// The foreground outline is drawn last, after any background, so it stays visible over
			// a filled polygon.
			using (Pen pen = this.CreatePen(markupGraphics, false))
			{
				Point[] pts = this.GetPoints(markupGraphics);
				markupGraphics.Graphics.DrawPolygon(pen, pts);
			}
		}

		/// <summary>
		/// トラッカーを描画します。
		/// </summary>
		/// <param name="markupGraphics">マークアップグラフィックス。</param>
		public override void DrawTrackers(
			MarkupGraphics markupGraphics
			)
		{
			// End-point trackers come from the shared line logic; a rotate tracker is added at the
			// midpoint, oriented by the start-to-end angle.
			this.DrawTrackersOfLine(markupGraphics, this.startPoint, this.endPoint);

			{
				PointF middlePoint = MarkupItem.GetMiddlePoint(this.startPoint, this.endPoint);
				this.DrawTrackerForRotate(markupGraphics, middlePoint, this.GetAngleXY360(this.startPoint, this.endPoint));
			}
		}

		/// <summary>
		/// トラッカーを検索します。
		/// </summary>
		/// <param name="p">トラッカーの判定位置。</param>
		/// <param name="size">トラッカーのサイズ。</param>
		/// <param name="largeRange">比較的大きめの判定をしたい場合は true。</param>
		/// <returns>トラッカーの名前。（見つからない場合は string.Empty）</returns>
		public override string FindTracker(
			Point p,
			Size size,
			[MarshalAsAttribute(UnmanagedType.U1)] bool largeRange
			)
		{
			// Only the two end points are passed, so the arrowhead's width plays no part in
			// finding a tracker.
			return this.FindTrackerOfLine(p, size, this.startPoint, this.endPoint, largeRange);
		}

		/// <summary>
		/// パラメータをチェックします。
		/// </summary>
		/// <returns>true：正常、false：異常。</returns>
		[return: MarshalAsAttribute(UnmanagedType.U1)]
		public override bool CheckParameters(
			)
		{
			// Equal points leave no direction for the arrowhead to point in, so such an item is
			// reported as invalid.
			if (this.startPoint == this.endPoint)
				return false;

			return true;
		}

		/// <summary>
		/// 図形が指定された領域にかかるかを調査します。
		/// </summary>
		/// <param name="range">領域。</param>
		/// <returns>true：かかる、false：かからない。</returns>
		[return: MarshalAsAttribute(UnmanagedType.U1)]
		public override bool Intersects(
			RectangleF range
			)
		{
			// The range is widened first, then each polygon edge is tested as a segment against
			// it.
			range = this.ExpandRange(range);

			PointF[] pts = this.GetPoints();
			int ptNum = pts.Length;
			for (int i = 0; i < ptNum; i++)
			{
				// j wraps to 0 on the last vertex so the closing edge from pts[6] back to pts[0]
				// is tested too.
				int j = i + 1;
				if (j >= ptNum)
					j = 0;

				if (Calc.Intersects(range, pts[i], pts[j]))
					return true;
			}

			return false;
		}



		/// <summary>
		/// XML に書き込まれているパラメータを取得します。
		/// </summary>
		/// <param name="reader">辞書リーダー。</param>
		/// <param name="key">キー。</param>
		public override void Read(
			DictionaryReader reader,
			string key
			)
		{
			// 基底クラスの処理を行います。
			base.Read(reader, key);

			{
				// The reader fills its own PointF type, which is then assigned to the drawing
				// PointF field.
				ValleLia.Math.PointF point = new ValleLia.Math.PointF();
				reader.ReadPointF(key + "StartPoint", ref point);
				this.startPoint = point;
			}
			{
				ValleLia.Math.PointF point = new ValleLia.Math.PointF();
				reader.ReadPointF(key + "EndPoint", ref point);
				this.endPoint = point;
			}
			// Each key is formed by appending a fixed suffix to key, matching the names Write
			// uses.
			reader.ReadBoolean(key + "Fill", ref this.fill);
			{
				// Sizes are stored as doubles and narrowed to float; the fields are assigned
				// directly, so values read here are not clamped to 0.01 to 1000 by the setters.
				double value = 0;
				reader.ReadDouble(key + "ArrowLength", ref value);
				this.arrowLength = (float)value;
			}
			{
				double value = 0;
				reader.ReadDouble(key + "ArrowWidth", ref value);
				this.arrowWidth = (float)value;
			}
			{
				double value = 0;
				reader.ReadDouble(key + "LineWidth", ref value);
				this.lineWidth = (float)value;
			}
		}

		/// <summary>
		/// XML にパラメータを書き込みます。
		/// </summary>
		/// <param name="writer">辞書ライター。</param>
		/// <param name="key">キー。</param>
		public override void Write(
			DictionaryWriter writer,
			string key
			)
		{
			// 基底クラスの処理を行います。
			base.Write(writer, key);

			// The suffixes must stay identical to those in Read, or saved items will not load back
			// into the same fields.
			writer.WritePointF(key + "StartPoint", (ValleLia.Math.PointF)this.startPoint);
			writer.WritePointF(key + "EndPoint", (ValleLia.Math.PointF)this.endPoint);
			writer.WriteBoolean(key + "Fill", this.fill);
			writer.WriteDouble(key + "ArrowLength", this.arrowLength);
			writer.WriteDouble(key + "ArrowWidth", this.arrowWidth);
			writer.WriteDouble(key + "LineWidth", this.lineWidth);
		}



		/// <summary>
		/// 点の配列を取得します。
		/// </summary>
		/// <returns>点の配列。</returns>
		private PointF[] GetPoints(
			)
		{
			// Vertex order: 0 is the tip at the start point, 1 and 6 are the barbs, 2 and 5 are
			// where the shaft meets the head, 3 and 4 are the shaft's far end; the polygon closes
			// from 6 back to 0.
			PointF[] pts = new PointF[7];

			// Direction from start to end; its length also sets how far the shaft reaches.
			Point2D vector = new Point2D();
			vector.X = this.endPoint.X - this.startPoint.X;
			vector.Y = this.endPoint.Y - this.startPoint.Y;

			// unit ベクトルです。
			Point2D unit = new Point2D();
			// unit keeps the direction at length one and later becomes the head's length along the
			// line.
			unit = vector;
			unit.Normalize();

			// Normal ベクトルです。
			Point2D normal = new Point2D();
			// normal comes from Rotate(90) on unit and gives the sideways direction for the barbs
			// and shaft edges.
			normal = unit;
			normal.Rotate(90);

			// normalForLine starts equal to normal but is later scaled by lineWidth instead of
			// arrowWidth.
			Point2D normalForLine = new Point2D();
			normalForLine = normal;

			// 100% だと短いので、その場合は矢印を横に出します。
			if (vector.Length() < (this.arrowLength / DisplayScaleForScreen))
			{
				// When the line is shorter than the head, vector is stretched to head length: with
				// a line length of 1 and arrowLength over the scale equal to 2, vector becomes 2
				// long and equals unit, so pts[3] equals pts[2] and pts[4] equals pts[5], leaving
				// only the head.
				vector.Normalize();
				vector *= this.arrowLength / DisplayScaleForScreen;
			}

			// Each size is divided by DisplayScaleForScreen before use as an offset; widths are
			// halved because they spread equally to both sides of the line.
			unit *= this.arrowLength / DisplayScaleForScreen;
			normal *= this.arrowWidth / DisplayScaleForScreen * 0.5;
			normalForLine *= this.lineWidth / DisplayScaleForScreen * 0.5;

			pts[0] = this.startPoint;
			// Example with start (0,0), end (10,0), head length 2, arrow width 4 and line width 1
			// after scaling, n being the sideways unit vector: pts[1] is (2,0)+2n, pts[2] is
			// (2,0)+0.5n, pts[3] is (10,0)+0.5n, pts[4] is (10,0)-0.5n, pts[5] is (2,0)-0.5n and
			// pts[6] is (2,0)-2n.
			pts[1] = new PointF((float)(normal.X + unit.X + this.startPoint.X), (float)(normal.Y + unit.Y + this.startPoint.Y));
			pts[2] = new PointF((float)(normalForLine.X + unit.X + this.startPoint.X), (float)(normalForLine.Y + unit.Y + this.startPoint.Y));
			pts[3] = new PointF((float)(normalForLine.X + vector.X + this.startPoint.X), (float)(normalForLine.Y + vector.Y + this.startPoint.Y));
			pts[4] = new PointF((float)(vector.X - normalForLine.X + this.startPoint.X), (float)(vector.Y - normalForLine.Y + this.startPoint.Y));
			pts[5] = new PointF((float)(unit.X - normalForLine.X + this.startPoint.X), (float)(unit.Y - normalForLine.Y + this.startPoint.Y));
			pts[6] = new PointF((float)(unit.X - normal.X + this.startPoint.X), (float)(unit.Y - normal.Y + this.startPoint.Y));

			return pts;
		}

		/// <summary>
		/// 点の配列を取得します。
		/// </summary>
		/// <param name="markupGraphics">マークアップグラフィックス。</param>
		/// <returns>点の配列。</returns>
		private Point[] GetPoints(
			MarkupGraphics markupGraphics
			)
		{
			// Same geometry as the parameterless GetPoints; a change to the shape must be made in
			// both so drawing and Intersects agree.
			Point[] pts = new Point[7];

			Point2D vector = new Point2D();
			vector.X = this.endPoint.X - this.startPoint.X;
			vector.Y = this.endPoint.Y - this.startPoint.Y;

			// unit ベクトルです。
			Point2D unit = new Point2D();
			unit = vector;
			unit.Normalize();

			// Normal ベクトルです。
			Point2D normal = new Point2D();
			normal = unit;
			normal.Rotate(90);

			Point2D normalForLine = new Point2D();
			normalForLine = normal;

			// 100% だと短いので、その場合は矢印を横に出します。
			if (vector.Length() < (this.arrowLength / DisplayScaleForScreen))
			{
				vector.Normalize();
				vector *= this.arrowLength / DisplayScaleForScreen;
			}

			unit *= this.arrowLength / DisplayScaleForScreen;
			normal *= this.arrowWidth / DisplayScaleForScreen * 0.5;
			normalForLine *= this.lineWidth / DisplayScaleForScreen * 0.5;

			// Each vertex is finished in item coordinates, with all offsets added, and only then
			// converted with the graphics size.
			pts[0] = MarkupItem.PointFromMarkup(this.startPoint, markupGraphics.Size);
			pts[1] = MarkupItem.PointFromMarkup(new PointF((float)(normal.X + unit.X + this.startPoint.X), (float)(normal.Y + unit.Y + this.startPoint.Y)), markupGraphics.Size);
			pts[2] = MarkupItem.PointFromMarkup(new PointF((float)(normalForLine.X + unit.X + this.startPoint.X), (float)(normalForLine.Y + unit.Y + this.startPoint.Y)), markupGraphics.Size);
			pts[3] = MarkupItem.PointFromMarkup(new PointF((float)(normalForLine.X + vector.X + this.startPoint.X), (float)(normalForLine.Y + vector.Y + this.startPoint.Y)), markupGraphics.Size);
			pts[4] = MarkupItem.PointFromMarkup(new PointF((float)(vector.X - normalForLine.X + this.startPoint.X), (float)(vector.Y - normalForLine.Y + this.startPoint.Y)), markupGraphics.Size);
			pts[5] = MarkupItem.PointFromMarkup(new PointF((float)(unit.X - normalForLine.X + this.startPoint.X), (float)(unit.Y - normalForLine.Y + this.startPoint.Y)), markupGraphics.Size);
			pts[6] = MarkupItem.PointFromMarkup(new PointF((float)(unit.X - normal.X + this.startPoint.X), (float)(unit.Y - normal.Y + this.startPoint.Y)), markupGraphics.Size);

			return pts;
		}
	}
}
