/*
 * Represents a markup line segment between two points, where each end can carry an arrowhead
 * decoration. It stores one ArrowType for each end and three size values, each clamped to the
 * range 0.01 to 100. Move, Rotate and Modify change only the two end points. GetParameter and
 * SetParameter expose the arrow styles as integer indexes and the sizes as strings. Draw renders
 * the line and its arrows, with an optional back pass first, and Read and Write persist every
 * field under keys built from the caller's prefix.
 */
using System;
using System.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;

namespace ValleLia.Shading
{
    /// <summary>
    ///     マークアップの矢じり付きの線アイテムのクラスです。
    /// </summary>
    [Serializable()]
    public class MarkupArrowItem : MarkupItem
    {
        #region Public Propety

        /// <summary>
        /// 種類の名前を取得します。
        /// </summary>
        /// <value>
        /// ItemNameプロパティ用。
        /// </value>
		public override string ItemName
		{
            // A constant type name, returned unchanged for every instance.
            get { return "Arrow"; }
		}

        /// <summary>
        /// 回転可能かどうかを取得します。
        /// </summary>
        /// <returns>回転可能ならtrue
        ///違うならfalse</returns>
        /// <value>
        /// Rotatableプロパティ用。
        /// </value>
        public override bool Rotatable
        {
            // Always true, so rotation requests for this item go to Rotate, which turns both end
            // points.
            get { return true; }
        }

        /// <summary>
        ///     始点を取得または設定します。
        /// </summary>
        /// <value>
        ///     パラメータ値。
        /// </value>
        public PointF StartPoint
        {
            // Plain accessor over _StartPoint with no validation; Modify edits the field directly
            // by reference rather than through this property.
            get { return _StartPoint; }
            set { _StartPoint = value; }
        }

        /// <summary>
        ///     終点を取得または設定します。
        /// </summary>
        /// <value>
        ///     パラメータ値。
        /// </value>
        public PointF EndPoint
        {
            // Same plain accessor as StartPoint, for the other end of the segment.
            get { return _EndPoint; }
            set { _EndPoint = value; }
        }

        /// <summary>
        /// 始点側の矢印のインデックスを取得または設定します。
        /// </summary>
        /// <value>
        /// パラメータ値。
        /// </value>
        public int StartArrowIndex
        {
            // Maps the stored style to an index: None gives 0, Arrow 1, Circle 2, HalfArrow 3 and
            // HalfTriangle 4. Any ArrowType member not listed also falls through to 0.
            get
            {
                int index = 0;
                switch (startArrow)
                {
                    case ArrowType.Arrow:
                        index = 1;
                        break;
                    case ArrowType.Circle:
                        index = 2;
                        break;
                    case ArrowType.HalfArrow:
                        index = 3;
                        break;
                    case ArrowType.HalfTriangle:
                        index = 4;
                        break;
                }
                return index;
            }
            set
            {
                // Reverse of the getter: 1 to 4 select a style, and every other value, including
                // 0, negatives and numbers above 4, selects None. For example, setting 7 stores
                // None, and reading back gives 0.
                if (value == 1)
                    startArrow = ArrowType.Arrow;
                else if (value == 2)
                    startArrow = ArrowType.Circle;
                else if (value == 3)
                    startArrow = ArrowType.HalfArrow;
                else if (value == 4)
                    startArrow = ArrowType.HalfTriangle;
                else
                    startArrow = ArrowType.None;
            }
        }

        /// <summary>
        /// 終点側の矢印のインデックスを取得または設定します。
        /// </summary>
        /// <value>
        /// パラメータ値。
        /// </value>
        public int EndArrowIndex
        {
            // Same index mapping as StartArrowIndex, read from the end-point style.
            get
            {
                int index = 0;
                switch (endArrow)
                {
                    case ArrowType.Arrow:
                        index = 1;
                        break;
                    case ArrowType.Circle:
                        index = 2;
                        break;
                    case ArrowType.HalfArrow:
                        index = 3;
                        break;
                    case ArrowType.HalfTriangle:
                        index = 4;
                        break;
                }
                return index;
            }
            set
            {
                // Same reverse mapping as the StartArrowIndex setter, so any value outside 1 to 4
                // stores None for the end point.
                if (value == 1)
                    endArrow = ArrowType.Arrow;
                else if (value == 2)
                    endArrow = ArrowType.Circle;
                else if (value == 3)
                    endArrow = ArrowType.HalfArrow;
                else if (value == 4)
                    endArrow = ArrowType.HalfTriangle;
                else
                    endArrow = ArrowType.None;
            }
        }

        /// <summary>
        /// 矢印のX方向の長さを取得または設定します。
        /// </summary>
        /// <value>
        /// ArrowLengthプロパティ用。
        /// </value>
        public float ArrowLength
        {
            get { return _ArrowLength; }
            set
            {
                // Clamps to the range 0.01 to 100 before storing: -5 is stored as 0.01, 250 as
                // 100, and 3.5 unchanged.
                if (value < 0.01f)
                    value = 0.01f;
                else if (value > 100)
                    value = 100;
                _ArrowLength = value;
            }
        }

        /// <summary>
        /// 矢印のY方向の長さを取得または設定します。
        /// </summary>
        /// <value>
        /// ArrowWidthプロパティ用。
        /// </value>
        public float ArrowWidth
        {
            get { return _ArrowWidth; }
            set
            {
                // Same 0.01 to 100 clamp as ArrowLength.
                if (value < 0.01f)
                    value = 0.01f;
                else if (value > 100)
                    value = 100;
                _ArrowWidth = value;
            }
        }

        /// <summary>
        /// 矢印のXY方向線の先の円の直径を取得または設定します。
        /// </summary>
        /// <value>
        /// ArrowDiameterプロパティ用。
        /// </value>
        public float ArrowDiameter
        {
            get { return _ArrowDiameter; }
            set
            {
                // Same 0.01 to 100 clamp as ArrowLength and ArrowWidth.
                if (value < 0.01f)
                    value = 0.01f;
                else if (value > 100)
                    value = 100;
                _ArrowDiameter = value;
            }
        }

        /// <summary>
        /// このインスタンスのクローンを作成します。
        /// </summary>
        /// <returns>作成された新しいMarkupItem。</returns>
        public override MarkupItem Clone()
        {
            // Builds an empty item and lets Copy fill every base and arrow field, so Clone always
            // produces what Copy would.
            MarkupArrowItem item = new MarkupArrowItem();
            item.Copy(this);
            return item;
        }

        /// <summary>
        /// アイテムのコピーを作成します。
        /// </summary>
        /// <param name="sourceItem">コピーを作成する対象。</param>
        public override void Copy(MarkupItem sourceItem)
        {
            // Shared MarkupItem state is copied first. The arrow fields follow only when the
            // source is also a MarkupArrowItem; otherwise this item keeps its current points,
            // styles and sizes.
            base.Copy(sourceItem);

            MarkupArrowItem item = sourceItem as MarkupArrowItem;
            if (item != null)
            {
                StartPoint = item.StartPoint;
                EndPoint = item.EndPoint;
                startArrow = item.startArrow;
                endArrow = item.endArrow;
                // Sizes are copied field to field, so they arrive exactly as the source holds them
                // without passing through the setters again.
                _ArrowLength = item._ArrowLength;
                _ArrowWidth = item._ArrowWidth;
                _ArrowDiameter = item._ArrowDiameter;
            }
        }

        /// <summary>
        /// 二つのアイテムが等しいかどうかを判定します
        /// </summary>
        /// <param name="sourceItem">アイテム。</param>
        /// <returns>一致するときはtrue、違うときはfalse。</returns>
        public override bool Equals(MarkupItem sourceItem)
        {
            // A base mismatch ends the comparison at once; after it, a source of any other item
            // type is unequal even when the base parts match.
            if (!base.Equals(sourceItem))
                return false;

            MarkupArrowItem item = sourceItem as MarkupArrowItem;
            if (item != null)
            {
                if (StartPoint != item.StartPoint)
                    return false;
                if (EndPoint != item.EndPoint)
                    return false;
                if (startArrow != item.startArrow)
                    return false;
                if (endArrow != item.endArrow)
                    return false;
                // Sizes are compared with exact float equality, so two items that differ only by a
                // rounding step are unequal.
                if (_ArrowLength != item._ArrowLength)
                    return false;
                if (_ArrowWidth != item._ArrowWidth)
                    return false;
                if (_ArrowDiameter != item._ArrowDiameter)
                    return false;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 指定された名前パラメータの値を取得します。
        /// </summary>
        /// <param name="name">名前。</param>
        /// <param name="value">パラメタにより変換した値。</param>
        /// <returns>パラメタの取得を行ったかどうかの結果。</returns>
        public override bool GetParameter(string name, ref string value)
        {
            // Base names take priority: when the base class handles the name, its result is
            // returned and the arrow names are never checked.
            if (base.GetParameter(name, ref value))
                return true;

            bool result = false;
            // An unmatched name leaves value untouched and returns false; the index names return
            // the 0 to 4 codes from the mapping above.
            if (name == "StartArrowIndex")
            {
                int index = StartArrowIndex;
                value = index.ToString();
                result = true;
            }
            else if (name == "EndArrowIndex")
            {
                int index = EndArrowIndex;
                value = index.ToString();
                result = true;
            }
            else if (name == "ArrowLength")
            {
                var length = ArrowLength;
                // float.ToString() without a format provider uses the current culture, so the
                // decimal separator in the returned text follows the machine settings.
                value = length.ToString();
                result = true;
            }
            else if (name == "ArrowWidth")
            {
                var width = ArrowWidth;
                value = width.ToString();
                result = true;
            }
            else if (name == "ArrowDiameter")
            {
                var diameter = ArrowDiameter;
                value = diameter.ToString();
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 指定された名前パラメータの値を設定します。
        /// </summary>
        /// <param name="name">名前。</param>
        /// <param name="value">値。</param>
        /// <returns>パラメタの設定を行ったかどうかの結果。</returns>
        public override bool SetParameter(string name, string value)
        {
            // Mirrors GetParameter: base names are tried first, then the five arrow names, and an
            // unmatched name changes nothing and returns false.
            if (base.SetParameter(name, value))
                return true;

            bool result = false;
            if (name == "StartArrowIndex")
            {
                // The converted integer goes through the index setter, so any number outside 1 to
                // 4 becomes None.
                StartArrowIndex = StringConvert.ToInt32(value);
                result = true;
            }
            else if (name == "EndArrowIndex")
            {
                EndArrowIndex = StringConvert.ToInt32(value);
                result = true;
            }
            else if (name == "ArrowLength")
            {
                float length = StringConvert.ToSingle(value);
                // Clamped to 0.01 to 100 here, and the ArrowLength setter then applies the same
                // bounds, so 0.001 ends up as 0.01 and 500 as 100.
                if (length < 0.01)
                    length = 0.01f;
                else if (length > 100)
                    length = 100;
                ArrowLength = length;
                result = true;
            }
            else if (name == "ArrowWidth")
            {
                float width = StringConvert.ToSingle(value);
                if (width < 0.01)
                    width = 0.01f;
                else if (width > 100)
                    width = 100;
                ArrowWidth = width;
                result = true;
            }
            else if (name == "ArrowDiameter")
            {
                float diameter = StringConvert.ToSingle(value);
                if (diameter < 0.01)
                    diameter = 0.01f;
                else if (diameter > 100)
                    diameter = 100;
                ArrowDiameter = diameter;
                result = true;
            }
            return result;
        }

        #region MarkupItem Function

        /// <summary>
        /// 移動します。
        /// </summary>
        /// <param name="vector">移動するベクトル</param>
        public override void Move(SizeF vector)
        {
            // Adding a SizeF to a PointF offsets both coordinates. Both ends shift by the same
            // vector, so the segment keeps its length and direction.
            PointF p = StartPoint + vector;
            this.StartPoint = p;
            p = EndPoint + vector;
            this.EndPoint = p;
        }

        /// <summary>
        /// 回転移動します。
        /// </summary>
        /// <param name="info">回転情報。</param>
        public override void Rotate(MarkupRotateInfo info)
        {
            // Both ends are passed to GetRotatePoint with the same center and angle taken from
            // info, and the results replace the stored points.
            PointF p = GetRotatePoint(StartPoint, info.CenterPoint, info.Angle);
            this.StartPoint = p;
            p = GetRotatePoint(EndPoint, info.CenterPoint, info.Angle);
            this.EndPoint = p;
        }

        /// <summary>
        /// ユーザーの要求に応じて変形します。
        /// </summary>
        /// <param name="info">変形の情報。</param>
        public override void Modify(MarkupModifyInfo info)
        {
            // The backing fields are passed by reference because properties cannot be ref
            // arguments; ModifyOfLine writes the new end points straight into them.
            ModifyOfLine(info, ref _StartPoint, ref _EndPoint);
        }

        /// <summary>
        ///     アイテムを描画します。
        /// </summary>
        /// <param name="markupGraphics">描画の枠組み。</param>
        public override void Draw(MarkupGraphics markupGraphics)
        {
            // Converts both ends from markup coordinates to device points for the current drawing
            // size; these points feed every DrawLine and DrawArrow call below.
            Point start = PointFromMarkup(StartPoint, markupGraphics.Size);
            var end = PointFromMarkup(EndPoint, markupGraphics.Size);

            // A nonzero BackColor adds a back pass drawn first, a back-colored line and arrows,
            // which the front pass then draws over.
            if (BackColor != 0)
            {
                var backPen = CreatePen(markupGraphics, true);
                backPen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                backPen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                markupGraphics.Graphics.DrawLine(backPen, start, end);
                if (backPen != null) ((IDisposable)(backPen)).Dispose();

                // The start arrow receives start first and end second, while the end arrow
                // receives them swapped, so each call gets its own end first and the far end
                // second. The last argument is true here, matching the CreatePen call of this
                // pass.
                if (startArrow != ArrowType.None)
                    DrawArrow(markupGraphics, start, end, startArrow, this._ArrowLength, this._ArrowWidth, this._ArrowDiameter,
                        true);

                if (endArrow != ArrowType.None)
                    DrawArrow(markupGraphics, end, start, endArrow, this._ArrowLength, this._ArrowWidth, this._ArrowDiameter,
                        true);
            }
            {
                // The front pass runs every time, whatever BackColor is, and comes after the back
                // pass so it lies on top.
                var pen = CreatePen(markupGraphics, false);
                pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                markupGraphics.Graphics.DrawLine(pen, start, end);
                if (pen != null) ((IDisposable)(pen)).Dispose();
            }

            // Front arrows are drawn after the front line, with the same argument order as in the
            // back pass but false as the last argument.
            if (startArrow != ArrowType.None)
                DrawArrow(markupGraphics, start, end, startArrow, this._ArrowLength, this._ArrowWidth,
                    this._ArrowDiameter,
                    false);

            if (endArrow != ArrowType.None)
                DrawArrow(markupGraphics, end, start, endArrow, this._ArrowLength, this._ArrowWidth,
                    this._ArrowDiameter,
                    false);
        }

        /// <summary>
        ///     トラッカーを描画します。
        /// </summary>
        /// <param name="markupGraphics">描画の枠組み。</param>
        public override void DrawTrackers(MarkupGraphics markupGraphics)
        {
            // Line trackers go on the two end points; the rotation tracker sits at the midpoint,
            // oriented by the start-to-end angle from GetAngleXY360.
            DrawTrackersOfLine(markupGraphics, StartPoint, EndPoint);
            PointF p = GetMiddlePoint(StartPoint, EndPoint);
            DrawTrackerForRotate(markupGraphics, p, GetAngleXY360(StartPoint, EndPoint));
        }

        /// <summary>
        ///     ユーザーのマウスカーソルが掴むことができる点を示す、
        ///     トラッカーの文字列表現を取得します。
        /// </summary>
        /// <param name="p">
        ///     マウスカーソルの座標。
        /// </param>
        /// <param name="size">
        ///     CAD図面の縮小の倍率。
        /// </param>
        /// <param name="largeRange">
        ///     広い範囲を使用して選択されたトラッカーが見つかった場合はtrue。
        ///     そうでない場合はfalse。
        /// </param>
        /// <returns>
        ///     トラッカーの文字列表現。
        ///     もし、ユーザーが掴める点が存在しない場合は空文字列を返します。
        /// </returns>
        public override string FindTracker(Point p, Size size, bool largeRange)
        {
            // Tracker lookup is delegated to the shared line helper with the two end points; an
            // empty string means no tracker lies under the cursor.
            return FindTrackerOfLine(p, size, StartPoint, EndPoint, largeRange);
        }

        /// <summary>
        ///     パラメーター値が、アイテムを意図したものする為に十分な
        ///     値を保持しているか確認します。
        /// </summary>
        /// <returns>
        ///     アイテムを意図したならtrue。
        ///     そうでなければfalse。
        /// </returns>
        public override bool CheckParameters()
        {
            // A segment whose ends coincide has zero length and is rejected; any two distinct
            // points pass, however close they are.
            if (StartPoint == this.EndPoint)
                return false;
            return true;
        }

        /// <summary>
        ///     マウスの選択指定がアイテムの境界ボックスと交差しているか確認します。
        /// </summary>
        /// <param name="range">境界ボックス。</param>
        /// <returns>範囲が交差したときはtrue、違うときはfalse。</returns>
        public override bool Intersects(RectangleF range)
        {
            // The selection box is first widened by ExpandRange, and the item counts as hit when
            // the segment meets the widened box.
            range = ExpandRange(range);
            if (Calc.Intersects(range, StartPoint, EndPoint))
                return true;

            return false;
        }

        /// <summary>
        /// 指定されたリーダーから値を読み込みます。
        /// </summary>
        /// <param name="reader">Dictionary読み込みクラス。</param>
        /// <param name="key">キー。</param>
        public override void Read(DictionaryReader reader, string key)
        {
            // Base fields are read first under the same prefix. Each arrow field uses the prefix
            // plus its own name, matching Write, so a prefix "Item0" reads "Item0StartPoint".
            base.Read(reader, key);

            {
                // The reader works with ValleLia.Math.PointF, so the value is read into that type
                // and converted to System.Drawing.PointF on assignment.
                var point = default(ValleLia.Math.PointF);
                reader.ReadPointF(key + "StartPoint", ref point);
                PointF start = point;
                this.StartPoint = start;
            }
            {
                var point = default(ValleLia.Math.PointF);
                reader.ReadPointF(key + "EndPoint", ref point);
                PointF end = point;
                this.EndPoint = end;
            }
            // Arrow styles are persisted as the enum itself, not as the 0 to 4 index used by the
            // parameter methods.
            reader.ReadEnum<ArrowType>(key + "StartArrow", ref startArrow);
            reader.ReadEnum<ArrowType>(key + "EndArrow", ref endArrow);

            // Sizes are stored as doubles and narrowed back to float. Write widens the same
            // floats, so a write followed by a read returns identical values.
            double length = 0;
            reader.ReadDouble(key + "ArrowLength", ref length);
            this._ArrowLength = (float)length;
            double width = 0;
            reader.ReadDouble(key + "ArrowWidth", ref width);
            this._ArrowWidth = (float)width;
            double diameter = 0;
            reader.ReadDouble(key + "ArrowDiameter", ref diameter);
            this._ArrowDiameter = (float)diameter;
        }

        /// <summary>
        /// 指定されたライターに、値を書き込みます。
        /// </summary>
        /// <param name="writer">Dictionary書き込みクラス。</param>
        /// <param name="key">キー。</param>
        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);

            // Explicit conversions to ValleLia.Math.PointF, the point type the writer accepts.
            var start = (ValleLia.Math.PointF)StartPoint;
            writer.WritePointF(key + "StartPoint", start);
            var end = (ValleLia.Math.PointF)EndPoint;
            writer.WritePointF(key + "EndPoint", end);
            ArrowType arrow = startArrow;
            writer.WriteEnum<ArrowType>(key + "StartArrow", arrow);
            arrow = endArrow;
            writer.WriteEnum<ArrowType>(key + "EndArrow", arrow);

            double length = this._ArrowLength;
            writer.WriteDouble(key + "ArrowLength", length);
            double width = this._ArrowWidth;
            writer.WriteDouble(key + "ArrowWidth", width);
            double diameter = this._ArrowDiameter;
            writer.WriteDouble(key + "ArrowDiameter", diameter);
        }
        #endregion

        #endregion

        #region Private Field

        /// <summary>
        /// End points in markup coordinates; Draw converts them with PointFromMarkup for each
        /// drawing size.
        /// </summary>
        private PointF _StartPoint;
        private PointF _EndPoint;
        /// <summary>
        /// Decoration style at each end; None means that end is drawn without an arrow.
        /// </summary>
        private ArrowType startArrow;
        private ArrowType endArrow;
        /// <summary>
        /// Arrow sizes; the properties and SetParameter keep them within 0.01 to 100.
        /// </summary>
        private float _ArrowLength;
        private float _ArrowWidth;
        private float _ArrowDiameter;

        #endregion
    }
}
