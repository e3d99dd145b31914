/*
 * Represents a markup rectangle with rounded corners that can be rotated about its center. It
 * stores a RectangleF, a corner radius clamped to 0.01 to 1000, an angle and a fill flag. Move and
 * Rotate reposition the rectangle, Rotate also adds to the angle, and Modify lets the shared
 * rectangle helper edit the fields in place. Draw builds a closed path of four lines and up to
 * four quarter arcs, turns the graphics when the angle is nonzero, and paints an optional back
 * pass under the front outline. Intersects approximates the same outline with edges and short
 * chords along each corner.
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
    ///     マークアップの角丸四角形アイテムのクラスです。
    /// </summary>
    [Serializable]
    public class MarkupRoundedRectangleItem : MarkupItem
    {
        #region Public Property

        /// <summary>
        ///     種類の名前を取得します。
        /// </summary>
        /// <value>
        ///     ItemNameプロパティ用。
        /// </value>
        public override string ItemName => "RoundedRectangle";

        /// <summary>
        ///     回転可能かどうかを取得します。
        /// </summary>
        /// <returns>回転可能ならtrue</returns>
        /// <value>
        ///     Rotatableプロパティ用。
        /// </value>
        public override bool Rotatable => true;

        /// <summary>
        ///     四角形を取得または設定します。
        /// </summary>
        /// <value>
        ///     Rectangleプロパティ用。
        /// </value>
        public RectangleF Rectangle
        {
            // Plain accessor with no check on width or height; CheckParameters reports a rectangle
            // that is not positive.
            get => _Rectangle;
            set => _Rectangle = value;
        }

        /// <summary>
        ///     半径を取得または設定します。
        /// </summary>
        /// <returns>半径</returns>
        /// <value>
        ///     Radiusプロパティ用。
        /// </value>
        public float Radius
        {
            get => _Radius;
            set
            {
                // Clamps to the range 0.01 to 1000, so 0 becomes 0.01 and 1500 becomes 1000. Draw
                // and Intersects further cap the radius at half the shorter side.
                if (value < 0.01)
                    value = 0.01f;
                else if (value > 1000)
                    value = 1000;
                _Radius = value;
            }
        }

        /// <summary>
        ///     角度を取得または設定します。
        /// </summary>
        /// <returns>角度</returns>
        /// <value>
        ///     Angleプロパティ用。
        /// </value>
        public float Angle
        {
            // Rotation about the rectangle center; Rotate adds to it and nothing wraps it into a
            // fixed range.
            get => _Angle;
            set => _Angle = value;
        }

        /// <summary>
        ///     オブジェクトを塗りつぶすかどうかを取得または設定します。
        /// </summary>
        /// <value>
        ///     Fillプロパティ用。
        /// </value>
        public bool Fill
        {
            // When true, the back pass fills the path with a brush instead of stroking it; the
            // front outline is drawn either way.
            get => _Fill;
            set => _Fill = value;
        }

        #endregion

        #region Public Method

        /// <summary>
        ///     このインスタンスのクローンを作成します。
        /// </summary>
        /// <returns>作成された新しいMarkupItem。</returns>
        public override MarkupItem Clone()
        {
            // Builds an empty item and lets Copy fill every base and rounded-rectangle field.
            var item = new MarkupRoundedRectangleItem();
            item.Copy(this);
            return item;
        }

        /// <summary>
        ///     指定されたアイテムのコピーを作成します。
        /// </summary>
        /// <param name="sourceItem">コピーを作成するアイテム。</param>
        public override void Copy(MarkupItem sourceItem)
        {
            // Base state first; the four rounded-rectangle fields are taken only when the source
            // is the same item type, otherwise they keep their current values.
            base.Copy(sourceItem);

            var item = sourceItem as MarkupRoundedRectangleItem;
            if (item != null)
            {
                _Rectangle = item._Rectangle;
                _Radius = item._Radius;
                _Angle = item._Angle;
                _Fill = item._Fill;
            }
        }

        /// <summary>
        ///     sourceItemがこのMarkupItemと等しいかどうかを取得します。
        /// </summary>
        /// <returns>等しい場合はtrue、等しくない場合はfalse。</returns>
        /// <param name="sourceItem">比較するMarkupItem。</param>
        public override bool Equals(MarkupItem sourceItem)
        {
            // After the base check, rectangle, radius, angle and fill are compared exactly; an
            // item of another type is never equal.
            if (!base.Equals(sourceItem))
                return false;

            var item = sourceItem as MarkupRoundedRectangleItem;
            if (item != null)
            {
                if (Rectangle != item.Rectangle)
                    return false;
                if (Radius != item.Radius)
                    return false;
                if (Angle != item.Angle)
                    return false;
                if (Fill != item.Fill)
                    return false;
                return true;
            }
            return false;
        }

        /// <summary>
        ///     指定された名前でパラメータを取得します。
        /// </summary>
        /// <param name="name">名前</param>
        /// <param name="value">パラメータのValueプロパティに変換された値</param>
        /// <returns>一致した場合にtrue、そうでなければfalse</returns>
        public override bool GetParameter(string name, ref string value)
        {
            // Base names take priority; of its own fields this class answers only Fill and Radius,
            // and any other name returns false with value unchanged.
            if (base.GetParameter(name, ref value))
                return true;

            bool result = false;
            if (name == "Fill")
            {
                var fill = Fill;
                // bool.ToString gives "True" or "False".
                value = fill.ToString();
                result = true;
            }
            else if (name == "Radius")
            {
                var radius = Radius;
                value = radius.ToString();
                result = true;
            }
            return result;
        }

        /// <summary>
        ///     指定された名前でパラメータを設定します。
        /// </summary>
        /// <param name="name">名前</param>
        /// <param name="value">値</param>
        /// <returns>一致した場合にtrue、そうでなければfalse</returns>
        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
                return true;

            bool result = false;
            if (name == "Fill")
            {
                Fill = StringConvert.ToBoolean(value);
                result = true;
            }
            else if (name == "Radius")
            {
                // Clamped to 0.01 to 1000 here, and the Radius setter then applies the same
                // bounds.
                var radius = StringConvert.ToSingle(value);
                if (radius < 0.01)
                    radius = 0.01f;
                else if (radius > 1000)
                    radius = 1000;
                Radius = radius;
                result = true;
            }
            return result;
        }

        #region MarkupItem Property

        /// <summary>
        ///     移動します。
        /// </summary>
        /// <param name="vector">移動するベクトル</param>
        public override void Move(SizeF vector)
        {
            // Only the location moves; size and angle stay as they are, so the rectangle shifts
            // without turning.
            var location = Rectangle.Location + vector;
            Rectangle = new RectangleF(location, Rectangle.Size);
        }

        /// <summary>
        ///     回転移動します。
        /// </summary>
        /// <param name="info">
        ///     回転情報
        /// </param>
        public override void Rotate(MarkupRotateInfo info)
        {
            // The item angle grows by the rotation angle, so 30 plus 45 gives 75.
            // RotateMoveRectangle then repositions the rectangle for the turn about
            // info.CenterPoint.
            Angle = (float)(info.Angle + Angle);
            var rectangle = RotateMoveRectangle(Rectangle, info.CenterPoint, info.Angle);
            Rectangle = rectangle;
        }

        /// <summary>
        ///     ユーザーの要求に応じて変形中です。
        /// </summary>
        /// <param name="info">
        ///     変形の情報。
        /// </param>
        public override void Modify(MarkupModifyInfo info)
        {
            // The fields are passed by reference because properties cannot be ref arguments; the
            // helper can change angle and rectangle in one call.
            ModifyOfRectangle(info, ref _Angle, ref _Rectangle);
        }

        /// <summary>
        ///     要素を描画します。
        /// </summary>
        /// <param name="markupGraphics">
        ///     描画の枠組み
        /// </param>
        public override void Draw(MarkupGraphics markupGraphics)
        {
            // Bounds and radius are converted to device units for the current drawing size before
            // the path is built.
            var bounds = RectangleFromMarkup(_Rectangle, markupGraphics.Size);
            var radius = ValueFromPaper(_Radius, markupGraphics.Size);

            // The radius is capped at half the shorter side so neighboring corners never overlap.
            // Bounds of 40 by 100 with radius 30 give maxRadius 20, so the top and bottom lines
            // shrink to zero length and the short ends become semicircles.
            var maxRadius = bounds.Width < bounds.Height ? bounds.Width / 2 : bounds.Height / 2;
            radius = radius <= maxRadius ? radius : maxRadius;

            // A box with zero width or zero height draws nothing.
            if (bounds.Width == 0 || bounds.Height == 0)
                return;

            var diameter = radius * 2;
            // The figure runs clockwise on screen from the top-left corner. Each arc sweeps 90
            // degrees, starting at 180, 270, 0 and 90 for the top-left, top-right, bottom-right
            // and bottom-left corners, with straight sides between them.
            var path = new System.Drawing.Drawing2D.GraphicsPath();
            path.StartFigure();
            // When the radius is not positive, every arc is skipped, leaving a plain rectangle of
            // four lines.
            if (radius > 0)
                path.AddArc(bounds.Left, bounds.Top, diameter, diameter, 180, 90);
            path.AddLine(bounds.Left + radius, bounds.Top, bounds.Right - radius, bounds.Top);
            if (radius > 0)
                path.AddArc(bounds.Right - diameter, bounds.Top, diameter, diameter, 270, 90);
            path.AddLine(bounds.Right, bounds.Top + radius, bounds.Right, bounds.Bottom - radius);
            if (radius > 0)
                path.AddArc(bounds.Right - diameter, bounds.Bottom - diameter, diameter, diameter, 0, 90);
            path.AddLine(bounds.Right - radius, bounds.Bottom, bounds.Left + radius, bounds.Bottom);
            if (radius > 0)
                path.AddArc(bounds.Left, bounds.Bottom - diameter, diameter, diameter, 90, 90);
            path.AddLine(bounds.Left, bounds.Bottom - radius, bounds.Left, bounds.Top + radius);
            path.CloseFigure();

            // The graphics state is saved before rotating about the box center and restored at the
            // end, so the rotation does not carry over to later drawing; with a zero angle nothing
            // is saved or restored.
            System.Drawing.Drawing2D.GraphicsState state = null;
            if (_Angle != 0)
            {
                state = markupGraphics.Graphics.Save();
                var center = GetCenterPoint((RectangleF)bounds);
                markupGraphics.RotateGraphics(center, _Angle);
            }

            // When BackColor is nonzero, a back pass is drawn under the front outline: a fill if
            // Fill is set, otherwise a back-colored outline.
            if (BackColor != 0)
            {
                if (Fill)
                {
                    var brush = CreateBrush(markupGraphics, true);
                    markupGraphics.Graphics.FillPath(brush, path);
                    brush?.Dispose();
                }
                else
                {
                    var backPen = CreatePen(markupGraphics, true);
                    markupGraphics.Graphics.DrawPath(backPen, path);
                    backPen?.Dispose();
                }
            }

            // The front outline is stroked every time, after any back pass, so it stays on top.
            var pen = CreatePen(markupGraphics, false);
            markupGraphics.Graphics.DrawPath(pen, path);
            pen?.Dispose();

            path.Dispose();
            if (state != null)
                markupGraphics.Graphics.Restore(state);
        }

        /// <summary>
        ///     トラッカーを描画します。
        /// </summary>
        /// <param name="markupGraphics">
        ///     描画の枠組み
        /// </param>
        public override void DrawTrackers(MarkupGraphics markupGraphics)
        {
            // Rectangle trackers follow the item angle, and the rotation tracker sits at the
            // rectangle center.
            DrawTrackersOfRectangle(markupGraphics, Rectangle, Angle);
            var center = GetCenterPoint(Rectangle);
            DrawTrackerForRotate(markupGraphics, center, Angle);
        }

        /// <summary>
        ///     ユーザーが掴むことができるマウスカーソルの座標をトラッカーが持っている場合は、
        ///     その文字列表現を返します。
        /// </summary>
        /// <param name="p">
        ///     描画の原点から見たマウスカーソルの相対的な位置。
        /// </param>
        /// <param name="size">
        ///     CAD図面の倍率。
        /// </param>
        /// <param name="largeRange">
        ///     広い範囲を使用して選択されたトラッカーが見つかっている場合はtrue。
        ///     そうでない場合はfalse。
        /// </param>
        /// <returns>
        ///     マウスカーソルの座標をトラッカーが保持している場合はその文字列表現。
        ///     そうでない場合は空の文字列（&quot;&quot;）。
        /// </returns>
        public override string FindTracker(Point p, Size size, bool largeRange)
        {
            // Tracker lookup is delegated to the shared rectangle helper, which takes the angle so
            // rotated corners can be grabbed.
            return FindTrackerOfRectangle(p, size, Rectangle, Angle, largeRange);
        }

        /// <summary>
        ///     パラメーター値が、有効な要素を描画ができるかどうか判定します。
        /// </summary>
        /// <returns>
        ///     要素を描画可能なパラメータ値であればtrueです。
        ///     そうでなければfalseです。
        /// </returns>
        public override bool CheckParameters()
        {
            // Rejects zero or negative width or height; radius and angle are not checked here.
            if (Rectangle.Width <= 0 || Rectangle.Height <= 0)
                return false;

            return true;
        }

        /// <summary>
        ///     マウスで要素を選択可能かどうか判定します。
        /// </summary>
        /// <param name="range">範囲</param>
        /// <returns>
        ///     選択可能ならtrue
        ///     違うならfalseです。
        /// </returns>
        public override bool Intersects(RectangleF range)
        {
            // Coarse test first: when the widened range misses the rotated rectangle, no part of
            // the outline can be hit.
            range = ExpandRange(range);
            if (!IntersectRotateRectangle(range, _Rectangle, _Angle))
                return false;

            var rect = _Rectangle;
            // The radius is divided by MarkupBaseValue and capped at half the shorter side, so a 4
            // by 10 rectangle caps it at 2.
            float radius = (float)(_Radius / MarkupBaseValue);

            float halfSide;
            if (rect.Width < rect.Height)
                halfSide = (float)(rect.Width * 0.5);
            else
                halfSide = (float)(rect.Height * 0.5);
            if (radius > halfSide)
                radius = halfSide;

            // Each straight side runs between the points where its two corner arcs end. Every
            // point is rotated about the center by the item angle, so the sides follow the rotated
            // outline.
            var center = GetCenterPoint(rect);
            var topStart = GetRotatePoint(new PointF(rect.Left + radius, rect.Top), center, _Angle);
            var topEnd = GetRotatePoint(new PointF(rect.Right - radius, rect.Top), center, _Angle);
            var rightStart = GetRotatePoint(new PointF(rect.Right, rect.Top + radius), center, _Angle);
            var rightEnd = GetRotatePoint(new PointF(rect.Right, rect.Bottom - radius), center, _Angle);
            var bottomStart = GetRotatePoint(new PointF(rect.Right - radius, rect.Bottom), center, _Angle);
            var bottomEnd = GetRotatePoint(new PointF(rect.Left + radius, rect.Bottom), center, _Angle);
            var leftStart = GetRotatePoint(new PointF(rect.Left, rect.Bottom - radius), center, _Angle);
            var leftEnd = GetRotatePoint(new PointF(rect.Left, rect.Top + radius), center, _Angle);
            if (Calc.Intersects(range, topStart, topEnd) || Calc.Intersects(range, rightStart, rightEnd) ||
                Calc.Intersects(range, bottomStart, bottomEnd) || Calc.Intersects(range, leftStart, leftEnd))
                return true;

            // One arc object serves all four corners. It is turned once by the item angle with its
            // center at the origin, and only its center and start angle change for each corner.
            var arc = new Arc { Vector = ValleLia.Math.Point.XVector, Normal = ValleLia.Math.Point.ZVector };
            if (_Angle != 0)
            {
                arc.Center = ValleLia.Math.Point.Empty;
                var rotation = Matrix.RotationZ(_Angle);
                arc *= rotation;
            }
            arc.Radius = radius;
            arc.SweepAngle = 90;

            // Corner centers lie one radius inward from each corner, listed top-right,
            // bottom-right, bottom-left and top-left, and paired in order with start angles 270,
            // 0, 90 and 180.
            var cornerCenters = new[]
            {
                new PointF(rect.Right - radius, rect.Top + radius),
                new PointF(rect.Right - radius, rect.Bottom - radius),
                new PointF(rect.Left + radius, rect.Bottom - radius),
                new PointF(rect.Left + radius, rect.Top + radius)
            };
            var startAngles = new double[] { 270, 0, 90, 180 };
            for (var corner = 0; corner < 4; corner++)
            {
                var cornerCenter = GetRotatePoint(cornerCenters[corner], center, _Angle);
                arc.Center = new ValleLia.Math.Point(cornerCenter.X, cornerCenter.Y, 0);
                arc.StartAngle = startAngles[corner];

                // Each quarter arc is approximated by chords between consecutive points from
                // arc.Divide(16); a hit on any chord selects the item.
                var points = arc.Divide(16);
                for (var i = 0; i < points.Count - 1; i++)
                {
                    PointF segmentEnd = (PointF)points[i + 1];
                    PointF segmentStart = (PointF)points[i];
                    if (Calc.Intersects(range, segmentStart, segmentEnd))
                        return true;
                }
            }
            // Neither a straight side nor any arc chord touches the range.
            return false;
        }

        /// <summary>
        ///     リーダーからデータを読み込みます。
        /// </summary>
        /// <param name="reader">リーダー</param>
        /// <param name="key">キー</param>
        public override void Read(DictionaryReader reader, string key)
        {
            // Base fields first; then the rectangle is rebuilt from three keys under the prefix.
            base.Read(reader, key);

            {
                var location = default(ValleLia.Math.PointF);
                // The RectangleCenter key carries Rectangle.Location, the value Write stores under
                // it, so reading and writing agree.
                reader.ReadPointF(key + "RectangleCenter", ref location);
                double width = 0;
                reader.ReadDouble(key + "RectangleSizeWidth", ref width);
                double height = 0;
                reader.ReadDouble(key + "RectangleSizeHeight", ref height);
                var rectangle = new RectangleF();
                PointF point = location;
                rectangle.Location = point;
                rectangle.Width = (float)width;
                rectangle.Height = (float)height;
                _Rectangle = rectangle;
            }
            // Radius and angle are stored as doubles and narrowed back to float, which returns
            // exactly the floats Write widened.
            double radius = 0;
            reader.ReadDouble(key + "Radius", ref radius);
            _Radius = (float)radius;
            double angle = 0;
            reader.ReadDouble(key + "Angle", ref angle);
            _Angle = (float)angle;
            // Fill is read straight into the field by reference.
            reader.ReadBoolean(key + "Fill", ref _Fill);
        }

        /// <summary>
        ///     ライターにデータを書き込みます。
        /// </summary>
        /// <param name="writer">ライター</param>
        /// <param name="key">キー</param>
        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);

            // Location, width and height go out as separate keys, the three keys Read combines
            // back into the rectangle.
            var location = (ValleLia.Math.PointF)Rectangle.Location;
            writer.WritePointF(key + "RectangleCenter", location);
            double width = Rectangle.Size.Width;
            writer.WriteDouble(key + "RectangleSizeWidth", width);
            double height = Rectangle.Size.Height;
            writer.WriteDouble(key + "RectangleSizeHeight", height);
            double radius = Radius;
            writer.WriteDouble(key + "Radius", radius);
            double angle = Angle;
            writer.WriteDouble(key + "Angle", angle);
            var fill = Fill;
            writer.WriteBoolean(key + "Fill", fill);
        }

        #endregion

        #endregion

        #region Private Field

        /// <summary>
        /// Unrotated rectangle in markup coordinates; Draw converts it with RectangleFromMarkup and
        /// applies _Angle separately.
        /// </summary>
        private RectangleF _Rectangle;
        /// <summary>
        /// Corner radius as set: Draw converts it with ValueFromPaper, and Intersects divides it by
        /// MarkupBaseValue.
        /// </summary>
        private float _Radius;
        /// <summary>
        /// Rotation angle passed to RotateGraphics when drawing and to GetRotatePoint when hit
        /// testing.
        /// </summary>
        private float _Angle;
        private bool _Fill;

        #endregion
    }
}
