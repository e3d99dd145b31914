/*
 * Wraps a paint-area primitive as a drawing entity. It passes pen, hatch, paint, frame, point and
 * opening data through to that primitive, and calls Backup before it changes them. Three display
 * fields keep the frame attributes the user chose; a value of 0 means the frame follows the pen
 * attribute, and the pen and frame setters keep the primitive's effective frame values in line
 * with that rule. Move, rotate, scale and reverse shift the shape to the base point, transform it,
 * then shift it back. The static DividePolyface splits a polygon recursively so each piece holds
 * fewer overlapping openings, and the debug drawing path uses it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// ペイント図面要素
    /// </summary>
    [Serializable]
    public class PaintArea : CommonEntity,
                            IMove,
                            IRotate,
                            IScale,
                            IReverse,
                            ICreatePrimitiveList,
                            IPrimitiveHL_Flags,
                            IShadingAlphaType,
                            IDeleteRange,
                            IStretch,
                            IOpeningEdit
    {
        /// <summary>
        /// プリミティブ(書込み要求時にアクセス排他制御を呼出して読み書きします)
        /// </summary>
        private ValleLia.Primitives.PaintArea primitive;

        /// <summary>
        /// 表示用枠線色(0の場合はprimitive.FrameColor?primitive.PenColorを使用してください)
        /// </summary>
        private short displayFrameColor;

        /// <summary>
        /// 表示用枠線幅(0の場合はprimitive.FrameWidth?primitive.PenWidthを使用してください)
        /// </summary>
        private short displayFrameWidth;

        /// <summary>
        /// 表示用枠線種類(0の場合はprimitive.FramePattern?primitive.PenPatternを使用してください)
        /// </summary>
        private short displayFramePattern;

        /// <summary>
        /// 図面要素を初期化します。
        /// </summary>
        public PaintArea()
        {
            // Every member below uses primitive without a null check, so it must exist from
            // construction on. Copy and Read fill this same instance rather than replacing it.
            primitive = new ValleLia.Primitives.PaintArea();
        }

        /// <summary>
        /// 紙空間かどうかを取得または設定します
        /// </summary>
        public bool PaperModel
        {
            // Paper model is simply the negation of IsModel. MarshalAs(UnmanagedType.U1) makes
            // interop callers see the bool as a one-byte value.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return !IsModel; }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Setting the value the entity already has does nothing at all, not even Backup.
                if (PaperModel != value)
                {
                    // Backup runs before the branch. If no drawing surface or viewport is found
                    // below, the backup is still taken even though the points stay unchanged.
                    Backup();

                    // Model-to-paper conversion: each point is transformed by the owning surface's
                    // matrix and scale. The openings are then transformed around their own center,
                    // and finally the whole shape is moved by the surface offset.
                    if (value)
                    {
                        // 展開図に変換

                        // 所属する図面面を取得し、変換行列と移動・拡大縮小を適用します
                        IDrawingSurface drawingSurface = OwnerDrawingSurface;
                        // When there is no owning drawing surface, the coordinates stay as they
                        // are, but LayoutID is still switched to the current layout further down.
                        if (drawingSurface != null)
                        {
                            // 元の座標
                            PointArray srcPointArray = primitive.GetDividedVertices();

                            // 変換行列と拡大縮小を適用します
                            for (int index = 0; index < primitive.Points.Count; ++index)
                            {
                                // The matrix is applied first and the scale second, each on the
                                // point just written back. Example: with an identity matrix and
                                // TransformScale 2, the point (10,0) becomes (20,0).
                                Matrix shapeMatrix = drawingSurface.TransformMatrix;
                                Math.Point point = primitive.Points[index];
                                primitive.Points[index] = point * shapeMatrix;

                                // The point is read again so that the scale multiplies the already
                                // transformed point rather than the original one.
                                point = primitive.Points[index];
                                primitive.Points[index] = point * drawingSurface.TransformScale;
                            }

                            // 変換行列と拡大縮小を適用した後
                            PointArray tmpPointArray = primitive.GetDividedVertices();

                            // 回転・拡大縮小前に基準点が原点に移動されている
                            primitive.OpeningMove(-srcPointArray.CenterPoint);

                            // 回転
                            Matrix matrix = drawingSurface.TransformMatrix;
                            // The Opening* calls act in this order: shift by the negated
                            // pre-transform center, rotate by the same matrix, scale, then shift
                            // to the post-transform center. Example: old center (5,5) and new
                            // center (10,10) give a shift of (-5,-5), rotation and scaling about
                            // the origin, and a shift of (10,10).
                            primitive.OpeningRotate(matrix);

                            // 拡大縮小
                            primitive.OpeningScale(drawingSurface.TransformScale);
                            
                            // 基準点を回転・拡大縮小前の位置に戻す
                            primitive.OpeningMove(tmpPointArray.CenterPoint);

                            // 移動
                            Math.Point moveVector = drawingSurface.TransformOffset;
                            // The offset is applied last, after rotation and scaling, so the
                            // offset itself is not scaled or rotated.
                            primitive.Move(moveVector);
                        }

                        // 現在表示中のレイアウトに移動
                        LayoutID = CurrentLayoutID;
                    }
                    else
                    {
                        // 射影図に変換

                        // 現在のビューポートを取得し、変換行列と移動・拡大縮小を適用し直します
                        Viewport viewport = CurrentViewport;
                        // Without a current viewport the shape keeps its coordinates, its LayoutID
                        // and its ViewportName. Only the earlier Backup has taken effect.
                        if (viewport != null)
                        {
                            // 移動を取り消す
                            Math.Point moveVector = -viewport.TransformOffset;
                            // Paper-to-model runs the paper conversion backwards. The offset is
                            // removed first, then the reverse matrix is applied, then the points
                            // are divided by the viewport scale.
                            primitive.Move(moveVector);

                            // 元の座標
                            PointArray srcPointArray = primitive.GetDividedVertices();

                            // 変換行列と拡大縮小を適用します
                            for (int index = 0; index < primitive.Points.Count; ++index)
                            {
                                Matrix shapeMatrix = viewport.TransformReverseMatrix;
                                Math.Point point = primitive.Points[index];
                                primitive.Points[index] = point * shapeMatrix;

                                point = primitive.Points[index];
                                // Dividing by the viewport scale undoes the earlier
                                // multiplication. Example: a viewport Scale of 0.5 multiplies each
                                // point by 2.
                                double scale = 1 / viewport.Scale;
                                primitive.Points[index] = point * scale;
                            }

                            // 変換行列と拡大縮小を適用した後
                            PointArray tmpPointArray = primitive.GetDividedVertices();

                            // 拡大縮小・回転前に基準点が原点に移動される
                            primitive.OpeningMove(-srcPointArray.CenterPoint);

                            // 回転
                            Matrix matrix = viewport.TransformReverseMatrix;
                            // Opening geometry gets the same inverse rotation and scale around the
                            // vertex centers captured before and after the point loop, as in the
                            // paper conversion.
                            primitive.OpeningRotate(matrix);

                            // 拡大縮小
                            double scaleValue = 1 / viewport.Scale;
                            // The same inverse factor as in the point loop, so the openings and
                            // the outline end up at one scale.
                            primitive.OpeningScale(scaleValue);

                            // 基準点を拡大縮小・回転前の座標に戻す
                            primitive.OpeningMove(tmpPointArray.CenterPoint);

                            // 射影図に移動
                            LayoutID = 0;
                            // Clearing LayoutID to 0 and recording the viewport name ties the
                            // entity to that viewport's projection. Both happen only when a
                            // viewport was found.
                            ViewportName = viewport.Name;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 線色を取得または設定します。
        /// </summary>
        public override short PenColor
        {
            // The pen color is stored only in the primitive; this entity keeps no copy of it.
            get { return primitive.PenColor; }
            set
            {
                // An unchanged value skips Backup and leaves the frame color alone.
                if (PenColor != value)
                {
                    Backup();
                    primitive.PenColor = value;

                    // 表示用色が0であればペン属性に合わせて設定します
                    if (displayFrameColor == 0)
                    {
                        // While the display frame color is 0, the primitive's frame color follows
                        // the pen. Example: display color 0 and pen set to 3 gives a frame color
                        // of 3; display color 5 keeps the frame color at 5.
                        primitive.FrameColor = value;
                    }
                }
            }
        }

        /// <summary>
        /// 線の太さを取得または設定します。
        /// </summary>
        public override short PenWidth
        {
            // The pen width is read straight from the primitive.
            get { return primitive.PenWidth; }
            set
            {
                // Same pattern as PenColor: an unchanged value does nothing.
                if (PenWidth != value)
                {
                    Backup();
                    primitive.PenWidth = value;

                    // 表示用幅が0であればペン属性に合わせて設定します
                    if (displayFrameWidth == 0)
                    {
                        // The frame width follows the pen width only while the display frame width
                        // is 0. Otherwise the explicit width stays on the primitive.
                        primitive.FrameWidth = value;
                    }
                }
            }
        }

        /// <summary>
        /// 線の種類を取得または設定します。
        /// 0:直線
        /// </summary>
        public override short PenPattern
        {
            // The pen pattern is read straight from the primitive.
            get { return primitive.PenPattern; }
            set
            {
                // Equal values return without Backup.
                if (PenPattern != value)
                {
                    Backup();
                    primitive.PenPattern = value;

                    // 表示用種類が0であればペン属性に合わせて設定します
                    if (displayFramePattern == 0)
                    {
                        // The frame pattern is kept in step with the pen pattern only while the
                        // display frame pattern is 0.
                        primitive.FramePattern = value;
                    }
                }
            }
        }

        /// <summary>
        /// ハッチングスタイルを取得または設定します。
        /// </summary>
        public override short HatchStyle
        {
            // The hatch style id as stored on the primitive. HatchStyleType and HatchPitch are
            // derived from it or tied to it.
            get { return primitive.HatchStyle; }
            set
            {
                if (primitive.HatchStyle != value)
                {
                    // Changing the style always replaces the pitch with that style's default from
                    // HatchStyles. Any custom pitch is discarded.
                    Backup();
                    primitive.HatchStyle = value;
                    primitive.HatchPitch =
                        ValleLia.Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
                    // GC.KeepAlive(this) keeps this entity reachable until the primitive calls
                    // above have finished. The same call closes many members of this class.
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// ハッチングスタイルタイプを取得または設定します。
        /// </summary>
        public override short HatchStyleType
        {
            get
            {
                // The type is not stored; it is worked out from the current style id on each read.
                short result = ValleLia.Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // The requested type is combined with the current HatchPitch getter value to find
                // the nearest style id. That getter falls back to the style default when the
                // stored pitch is below 0.1.
                short nearID =
                    ValleLia.Application.HatchStyles.GetNearID(value, HatchPitch);
                // If the nearest id is already the current style, nothing changes and no Backup is
                // taken.
                if (primitive.HatchStyle != nearID)
                {
                    Backup();

                    primitive.HatchStyle = nearID;
                    ValleLia.Primitives.PaintArea prm = primitive;
                    short hatchStyle = prm.HatchStyle;
                    // The pitch is reset only when the new style is positive and the stored pitch
                    // is under 0.1. Example: stored pitch 0.05 and new style 4 loads style 4's
                    // default pitch; stored pitch 2.0 is kept.
                    if (hatchStyle > 0 && prm.HatchPitch < 0.1f)
                    {
                        primitive.HatchPitch =
                            ValleLia.Application.HatchStyles.GetHatchPitch(hatchStyle);
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// ハッチングスタイルのピッチを取得または設定します。
        /// </summary>
        public override float HatchPitch
        {
            get
            {
                float result = primitive.HatchPitch;
                // A stored pitch below 0.1 is treated as unset, and the style's default pitch is
                // reported instead. So the getter can return a different value than the primitive
                // holds.
                if (result < 0.1f)
                {
                    result =
                        ValleLia.Application.HatchStyles.GetHatchPitch(
                        primitive.HatchStyle);
                }
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Pitches below 0.1 and unchanged pitches are ignored. An accepted pitch then
                // re-derives the style id from the current type and the new pitch, so setting the
                // pitch can change HatchStyle too.
                if (primitive.HatchPitch != value &&
                    !(value < 0.1f))
                {
                    Backup();
                    primitive.HatchPitch = value;
                    // The HatchStyleType read here still comes from the old style, because
                    // HatchStyle is assigned only after GetNearID returns. HatchPitch already
                    // returns the new value.
                    primitive.HatchStyle =
                        ValleLia.Application.HatchStyles.GetNearID(
                            HatchStyleType, HatchPitch);
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// ハッチングスタイルの太さを取得または設定します。
        /// </summary>
        public override short HatchWidth
        {
            get
            {
                int hatchWidth;
                // A stored width of 0 is reported as 1, so this getter never returns 0.
                if (primitive.HatchWidth == 0) hatchWidth = 1;
                else hatchWidth = primitive.HatchWidth;
                return (short)(hatchWidth);
            }
            set
            {
                // Zero and unchanged widths are ignored; any other short value, negative included,
                // is stored.
                if (primitive.HatchWidth != value &&
                    value != 0)
                {
                    Backup();
                    primitive.HatchWidth = value;
                }
            }
        }

        /// <summary>
        /// ペイントフラグを取得または設定します。
        /// </summary>
        public override PaintFlags Paint
        {
            get
            {
                // The paint flags come straight from the primitive.
                PaintFlags value = primitive.Paint;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                // 値が変わらなければ何もしない
                if (primitive.Paint != value)
                {
                    // Backup is called only when the flags actually change. Both branches end with
                    // KeepAlive.
                    Backup();
                    primitive.Paint = value;
                    GC.KeepAlive(this);
                }
                else
                {
                    // With an equal value there is no write and no backup.
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 常に通常線で描画するかどうかを取得または設定します。
        /// </summary>
        public override bool AlwaysPaint
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // The always-paint flag is read straight from the primitive.
                bool value = primitive.AlwaysPaint;
                GC.KeepAlive(this);
                return value;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // 値が変わらなければ何もしない
                if (primitive.AlwaysPaint != value)
                {
                    // Backup and the write happen only on a real change.
                    Backup();
                    primitive.AlwaysPaint = value;
                    GC.KeepAlive(this);
                }
                else
                {
                    // An equal value returns without touching the primitive.
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 作図基準面を使用するかどうかを取得します。
        /// </summary>
        public override bool UsedBaseFloor
        {
            // True exactly when the entity is in model space, which is always the opposite of
            // PaperModel.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return IsModel; }
        }

        /// <summary>
        /// 通過点の数を取得します。
        /// </summary>
        public int Count
        {
            get
            {
                // This is the number of pass points. The add, insert, remove and clear methods
                // here change IsSplines together with Points, so the list of spline flags is kept
                // the same length as the point list.
                int value = primitive.Points.Count;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// ペイント領域の長さを取得します。
        /// </summary>
        public double Length
        {
            get
            {
                // The length is calculated by the primitive from its current points; nothing is
                // cached here.
                double value = primitive.Length;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// ペイント領域の面積を取得します。
        /// </summary>
        public double Areas
        {
            get
            {
                // The area is calculated by the primitive on each read.
                double value = primitive.Areas;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// ペイント枠線を表示するかどうかを取得または設定します。
        /// </summary>
        public bool FrameDisplay
        {
            // The flag lives on the primitive. The frame property IDs and search lines below
            // depend on it.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return primitive.FrameDisplay; }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // An unchanged value does nothing.
                if (primitive.FrameDisplay != value)
                {
                    Backup();
                    primitive.FrameDisplay = value;

                    // trueになった場合は、display属性が0ならペン属性にあわせて設定します
                    if (primitive.FrameDisplay)
                    {
                        if (displayFrameColor == 0)
                        {
                            // On switching the frame on, each display field that is 0 pulls its
                            // effective value from the current pen attribute. Switching it off
                            // leaves the primitive's frame attributes as they were.
                            primitive.FrameColor = PenColor;
                        }
                        if (displayFrameWidth == 0)
                        {
                            primitive.FrameWidth = PenWidth;
                        }
                        if (displayFramePattern == 0)
                        {
                            primitive.FramePattern = PenPattern;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ペイント枠線の色を取得または設定します（0のときペン属性にあわせます）
        /// </summary>
        public short FrameColor
        {
            // Returns the display field, not the primitive's effective frame color. A frame that
            // follows the pen therefore reads as 0.
            get { return displayFrameColor; }
            set
            {
                // The setter updates both the display field and the effective color. Example:
                // setting 0 while PenColor is 7 stores 0 here and 7 on the primitive; setting 9
                // stores 9 in both.
                if (displayFrameColor != value)
                {
                    Backup();
                    displayFrameColor = value;

                    if (value == 0)
                    {
                        // 0はペン属性にあわせる
                        primitive.FrameColor = PenColor;
                    }
                    else
                    {
                        // それ以外の値はペン属性にかわらず、その値にあわせる
                        primitive.FrameColor = value;
                    }
                }
            }
        }

        /// <summary>
        /// ペイント枠線の幅を取得または設定します（0のときペン属性にあわせます）
        /// </summary>
        public short FrameWidth
        {
            // Returns the display width, where 0 means the frame follows the pen width.
            get { return displayFrameWidth; }
            set
            {
                // As with FrameColor: 0 copies the current PenWidth to the primitive; any other
                // value is stored as given.
                if (displayFrameWidth != value)
                {
                    Backup();
                    displayFrameWidth = value;

                    if (value == 0)
                    {
                        // 0はペン属性にあわせる
                        primitive.FrameWidth = PenWidth;
                    }
                    else
                    {
                        // それ以外の値はペン属性にかわらず、その値にあわせる
                        primitive.FrameWidth = value;
                    }
                }
            }
        }

        /// <summary>
        /// ペイント枠線の種類を取得または設定します（0のときペン属性にあわせます）
        /// </summary>
        public short FramePattern
        {
            // Returns the display pattern, where 0 means the frame follows the pen pattern.
            get { return displayFramePattern; }
            set
            {
                // As with FrameColor: 0 copies the current PenPattern; any other value becomes the
                // frame pattern directly.
                if (displayFramePattern != value)
                {
                    Backup();
                    displayFramePattern = value;

                    if (value == 0)
                    {
                        // 0はペン属性にあわせる
                        primitive.FramePattern = PenPattern;
                    }
                    else
                    {
                        // それ以外の値はペン属性にかわらず、その値にあわせる
                        primitive.FramePattern = value;
                    }
                }
            }
        }

        /// <summary>
        /// 基点を取得または設定します。
        /// </summary>
        public override Math.Point BasePoint
        {
            get
            {
                // The base point is the primitive's CenterPoint, so it moves whenever the points
                // change; there is no stored base point.
                Math.Point result = primitive.CenterPoint;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // 値が変わらなければ何もしない
                if (BasePoint != value)
                {
                    Backup();
                    // Setting the base point moves the whole shape by the difference. Example:
                    // center (10,10) set to (15,10) calls Move with (5,0).
                    Math.Point vector = value - BasePoint;
                    primitive.Move(vector);
                    GC.KeepAlive(this);
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 指定した通過点の位置を取得します。
        /// </summary>
        /// <param name="index">インデックス</param>
        public Math.Point get_PassPoint(int index)
        {
            // An index outside 0..Count-1 returns Point.Empty instead of throwing.
            // GetParameter("PassPoint…") depends on this for bad indices.
            if (primitive.Points.Count > index && 0 <= index)
            {
                Math.Point value = primitive.Points[index];
                GC.KeepAlive(this);
                return value;
            }
            else
            {
                Math.Point value = Math.Point.Empty;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// 指定した通過点の位置を設定します。
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="value">位置</param>
        public void set_PassPoint(int index, Math.Point value)
        {
            // Out-of-range indices and equal values are ignored without Backup. A real change is
            // followed by UpdateOpening.
            if (primitive.Points.Count > index && 0 <= index &&
                primitive.Points[index] != value)
            {
                Backup();
                primitive.Points[index] = value;
                primitive.UpdateOpening();
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 指定したインデックスの直線/スプライン線属性を取得または設定します。
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <remarks>
        /// true:スプライン属性、false:直線属性
        /// </remarks>
        [System.Runtime.CompilerServices.IndexerName("IsSpline")]
        public bool this[int index]
        {
            // IndexerName("IsSpline") gives this indexer that name in metadata, so other languages
            // see it as IsSpline.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // The index is not range-checked here; it goes straight to the primitive's
                // IsSplines list.
                bool value = primitive.IsSplines[index];
                GC.KeepAlive(this);
                return value;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // The current flag is read through the getter, and Backup runs only when the flag
                // differs.
                if (this[index] != value)
                {
                    Backup();
                    primitive.IsSplines[index] = value;
                    GC.KeepAlive(this);
                }
            }
        }

        // 開口を編集するときに基準点として認識する点
        public virtual Math.Point OpeningEditBasePoint
        {
            get
            {
                // The opening-edit base point is the same as BasePoint, which is the primitive's
                // center.
                return BasePoint;
            }
        }

        /// <summary>
        /// 通過点を全て削除します
        /// </summary>
        public void ClearPoints()
        {
            // Backup is called even when there are no points. Both parallel lists are cleared
            // before the openings are updated.
            Backup();
            primitive.Points.Clear();
            primitive.IsSplines.Clear();
            primitive.UpdateOpening();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定したインデックスの通過点を削除します
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAtPoint(int index)
        {
            // The index is checked against Count. The point and its spline flag are removed at the
            // same index so the lists stay aligned.
            if (0 <= index && Count > index)
            {
                Backup();
                primitive.Points.RemoveAt(index);
                primitive.IsSplines.RemoveAt(index);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 直線/スプライン線属性を指定して、通過点を末尾に追加します
        /// </summary>
        /// <param name="point"></param>
        /// <param name="isSpline"></param>
        public void AddPoint(Math.Point point,
            [MarshalAs(UnmanagedType.U1)] bool isSpline)
        {
            // The point and its flag are appended together, then the openings are updated against
            // the new outline.
            Backup();
            primitive.Points.Add(point);
            primitive.IsSplines.Add(isSpline);
            primitive.UpdateOpening();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 直線/スプライン線属性を指定して、指定したインデックスに通過点を挿入します
        /// </summary>
        /// <param name="index"></param>
        /// <param name="point"></param>
        /// <param name="isSpline"></param>
        public void InsertPoint(int index, Math.Point point,
            [MarshalAs(UnmanagedType.U1)] bool isSpline)
        {
            // The index is not checked here. The point and its flag go in at the same position,
            // followed by UpdateOpening.
            Backup();
            primitive.Points.Insert(index, point);
            primitive.IsSplines.Insert(index, isSpline);
            primitive.UpdateOpening();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 通過点が近い位置にある場合、前の通過点に統合して取り除きます
        /// </summary>
        public void RemoveNearPoint()
        {
            // Backup is called before the near-point merge, even when no point ends up removed.
            Backup();
            List<int> indexList = new List<int>();
            // RemoveNearPoint fills indexList with the removed positions. The spline flags are
            // then removed at those positions in the order the list gives them.
            if (primitive.Points.RemoveNearPoint(true, indexList))
            {
                for (int index = 0; index < indexList.Count; ++index)
                {
                    primitive.IsSplines.RemoveAt(indexList[index]);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定したペイント領域の通過点を、このペイント領域の通過点に結合します
        /// </summary>
        /// <param name="paintArea"></param>
        /// <param name="epsilon"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Join(PaintArea paintArea, double epsilon)
        {
            // Backup runs before the join, so a failed join still records a backup.
            Backup();

            ValleLia.Primitives.PaintArea other = paintArea.primitive;
            // A negative result means the point lists could not be joined. Otherwise the result is
            // the position where the spline flags for the new points are inserted.
            int tempResult = primitive.Points.Join(other.Points, epsilon);
            if (tempResult < 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            // The other area's point count minus 2 is used as the number of straight flags
            // inserted at the join position. Example: 5 points give 3 false flags.
            for (int index = 0; index < paintArea.primitive.Points.Count - 2; ++index)
            {
                primitive.IsSplines.Insert(tempResult, false);
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 図形線分を簡素化し、同時に属性情報も維持する
        /// </summary>
        /// <param name="epsilon"></param>
        public void Simplification(double epsilon)
        {
            // Simplification can remove points, so the old spline flags can no longer be matched
            // to points.
            Backup();
            primitive.Points.Simplification(epsilon);

            // The flags are rebuilt as one false flag per remaining point, so every segment
            // becomes straight after simplification.
            primitive.IsSplines.Clear();
            for (int index = 0; index < primitive.Points.Count; ++index)
            {
                primitive.IsSplines.Add(false);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定したポリフェイスで、指定した開口を開口を切り分け、ポリフェイスと開口をそれぞれ再構築する
        /// </summary>
        /// <param name="clipPolyface"></param>
        /// <param name="openingVtxsList"></param>
        public static Dictionary<Polyface, Point2DArrayArray> DividePolyface(
            Polyface clipPolyface, Point2DArrayArray openingVtxsList)
        {
            // Maps each resulting polyface piece to the openings whose bounding rectangles overlap
            // it. Pieces come from recursive halving of clipPolyface.
            Dictionary<Polyface, Point2DArrayArray> addPolyfaceList =
                new Dictionary<Polyface, Point2DArrayArray>();

            // 開口頂点座標リストの最小矩形リストを作成
            List<RectangleF> openingRectList = new List<RectangleF>();
            foreach (Point2DArray openingVtxs in openingVtxsList)
            {
                // Each opening is reduced to its 2D bounding rectangle for a quick overlap test
                // against the polyface's rectangle.
                RectangleF openingRect = openingVtxs.GetRange();
                openingRectList.Add(openingRect);
            }

            // ポリフェイス頂点座標リストの最小矩形リストを作成
            RectangleF polyfaceRect = clipPolyface.Vertexs.GetRange();

            // 最小矩形を比較して、ポリフェイスと開口が重なれば重複開口のリストを保持
            Point2DArrayArray overlapOpenings = new Point2DArrayArray();
            // The do/while behind a count check walks the rectangle list in step with
            // openingVtxsList, so the same index picks the matching vertex array.
            int index = 0;
            if (0 < openingRectList.Count)
            {
                do
                {
                    RectangleF openingRect = openingRectList[index];

                    // ポリフェイスの最小矩形と開口の最小矩形とが重なっているならば
                    if (RectangleF.Intersect(polyfaceRect, openingRect) !=
                        RectangleF.Empty)
                    {
                        // 開口の座標リストを重複開口の座標リスト配列に追加
                        overlapOpenings.Add(openingVtxsList[index]);
                    }
                    ++index;
                } while (index < openingRectList.Count);
            }

            // 重複開口で処理
            if (overlapOpenings.Count > 10)
            {
                // 重複開口数が10個を超える

                // 重複開口を含むポリフェイスのサイズが1メートル以上あったら
                if (polyfaceRect.Width >= 1000 || polyfaceRect.Height >= 1000)
                {
                    // 再帰分割して切り分ける

                    Double halfY = polyfaceRect.Height * 0.5;
                    // Example: a rectangle at (0,0) sized 3000×800 with 25 overlapping openings
                    // has centerY 400 and centerX 1500, and is cut across its longer x side.
                    Double centerY = polyfaceRect.Y + halfY;

                    // 切り分け面を算出する
                    Double halfX = polyfaceRect.Width * 0.5;
                    // centerPoint is in the polyface's local 2D coordinates. Point + Vector·x +
                    // YVector·y turns it into a 3D point on the polyface.
                    Point2D centerPoint = new Point2D(polyfaceRect.X + halfX,
                        centerY);
                    Plane clipPlane = default(Plane);
                    clipPlane.Point = clipPolyface.Point +
                        (clipPolyface.Vector * centerPoint.X) +
                        (clipPolyface.YVector * centerPoint.Y);
                    // The cut plane's normal runs along the longer side, so the longer dimension
                    // is halved. A square uses YVector.
                    if (polyfaceRect.Width > polyfaceRect.Height)
                    {
                        clipPlane.Normal = clipPolyface.Vector;
                    }
                    else
                    {
                        clipPlane.Normal = clipPolyface.YVector;
                    }

                    // 切り分け面でポリフェイスをクリッピングして、切り口の線分リストを取得
                    List<Math.Line> intersectsLines = new List<Math.Line>();
                    // The first Cliping gives the pieces on one side of the cut plane.
                    List<Polyface> polyfaces = clipPolyface.Cliping(clipPlane, intersectsLines);

                    // 切り分け面の法線ベクトルを反転してクリッピング
                    // (切り分け面の反対側のクリッピングも行い、全て取得)
                    clipPlane.Normal.Reverse();
                    // The second Cliping uses the flipped normal, and its pieces are added to the
                    // same list, so both halves are recursed.
                    polyfaces.AddRange(clipPolyface.Cliping(clipPlane));

                    // 切り分けたポリフェイスで再帰処理
                    foreach (Polyface polyface in polyfaces)
                    {
                        // Each piece gets only the openings that overlapped the parent. The list
                        // shrinks at each level, and recursion ends once pieces fall under the
                        // size limit or the overlap count.
                        Dictionary<Polyface, Point2DArrayArray> tmpResult =
                            DividePolyface(polyface, overlapOpenings);

                        Dictionary<Polyface, Point2DArrayArray>.KeyCollection keys = tmpResult.Keys;
                        foreach (Polyface addPolyface in keys)
                        {
                            // Indexer assignment puts the pieces into one dictionary; a repeated
                            // key would overwrite its entry rather than throw.
                            addPolyfaceList[addPolyface] =
                                tmpResult[addPolyface];
                        }
                    }
                }
                else
                {
                    // 分割終了
                    addPolyfaceList[clipPolyface] = overlapOpenings;
                }
            }
            else
            {
                // 重複開口数が10個以下ならば

                // 分割終了
                addPolyfaceList[clipPolyface] = overlapOpenings;
            }

            // For the non-split case the dictionary holds exactly one entry, the input polyface.
            return addPolyfaceList;
        }

        /// <summary>
        /// 指定したペイント領域の開口に、このペイント領域の全ての開口の情報をコピーし、
        /// 両者の閉領域外の開口を削除する
        /// </summary>
        /// <param name="other"></param>
        public void DivideOpening(PaintArea other)
        {
            // Only this entity is backed up, although other is changed too. This primitive's
            // openings are copied onto other, then each area drops openings outside its own
            // outline.
            Backup();
            other.primitive.CopyOpening(primitive);
            primitive.RemoveOutSideOpening();
            other.primitive.RemoveOutSideOpening();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 開口属性を論理和してコピーする
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="other"></param>
        public void JoinOpening(IDrawingSurface drawingSurface, PaintArea other)
        {
            Backup();
            // The merging of openings is done by the primitive, using the drawing surface passed
            // in.
            primitive.JoinOpening(drawingSurface, other.primitive);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 開口属性リストを複製して返す
        /// </summary>
        /// <returns></returns>
        public PaintAreaOpeningList CloneOpening()
        {
            // The returned list comes from the primitive's CloneOpening; this entity keeps no
            // reference to it.
            PaintAreaOpeningList result = primitive.CloneOpening();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 指定した開口属性リストをコピーする
        /// </summary>
        /// <param name="openingList"></param>
        public void CopyOpening(PaintAreaOpeningList openingList)
        {
            // A null list is ignored and no backup is taken.
            if (openingList != null)
            {
                Backup();
                primitive.CopyOpening(openingList);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 通過点が一平面上にあるかどうかを返す
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsVerticesCoplanar()
        {
            // The coplanarity test is done by the primitive on its pass points.
            bool result = primitive.IsVerticesCoplanar();
            GC.KeepAlive(this);
            return result;
        }

        #region ICADEntity メンバ

        /// <summary>
        /// 図面要素タイプを表す文字列を取得します。
        /// </summary>
        public override string EntityType
        {
            // A constant type identifier returned for every instance.
            get { return "General.PaintArea.PaintArea"; }
        }

        /// <summary>
        /// 3Dエクスポート時に参照するソート順を取得します
        /// </summary>
        public override int SortNoForExport3D
        {
            // The export sort number is the constant 1 for every paint area.
            get { return 1; }
        }

        /// <summary>
        /// 図面要素の複製を作成し、
        /// 複製の参照を返します。
        /// </summary>
        /// <returns>複製の参照</returns>
        public override DbEntity Clone()
        {
            // The clone is built empty and then filled through Copy, so base data, primitive data
            // and the three display fields all come across.
            PaintArea entity = new PaintArea();
            entity.Copy(this);
            return entity;
        }

        /// <summary>
        /// 指定された図面要素を複写します。
        /// </summary>
        /// <param name="sourceEntity">複写元の図面要素の参照</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // Base data is copied first. A source that is not a PaintArea copies only the base
            // part and leaves the primitive and display fields untouched.
            base.Copy(sourceEntity);
            PaintArea entity = sourceEntity as PaintArea;
            if (entity != null)
            {
                primitive.Copy(entity.primitive);
                displayFrameColor = entity.displayFrameColor;
                displayFrameWidth = entity.displayFrameWidth;
                displayFramePattern = entity.displayFramePattern;
            }
        }

        /// <summary>
        /// 辞書 から図面要素の情報を取得します。
        /// </summary>
        /// <param name="reader">辞書</param>
        public override void Read(DictionaryReader reader)
        {
            // Base data is read first, then the primitive with an empty key prefix. The display
            // fields depend on the primitive's frame and pen values having been loaded.
            base.Read(reader);

            primitive.Read(reader, "");
            // 枠線の色が読み込めなければ、ペン属性と同じなら0を保存する
            if (!reader.ReadInt16("DisplayFrameColor", ref displayFrameColor))
            {
                // When DisplayFrameColor is missing, it is inferred. Example: frame color 4 with
                // pen color 4 stores 0 (follow the pen); frame color 6 with pen color 4 stores 6.
                short color = primitive.FrameColor;
                if (color == PenColor)
                {
                    displayFrameColor = 0;
                }
                else
                {
                    displayFrameColor = color;
                }
            }
            // 枠線の幅が読み込めなければ、ペン属性と同じなら0を保存する
            if (!reader.ReadInt16("DisplayFrameWidth", ref displayFrameWidth))
            {
                // The same inference for width: a frame width equal to the pen width becomes 0,
                // any other width is kept as an explicit value.
                short width = primitive.FrameWidth;
                if (width == PenWidth)
                {
                    displayFrameWidth = 0;
                }
                else
                {
                    displayFrameWidth = width;
                }
            }
            // 枠線の種類が読み込めなければ、ペン属性と同じなら0を保存する
            if (!reader.ReadInt16("DisplayFramePattern", ref displayFramePattern))
            {
                // The same inference for pattern: equal to the pen pattern means 0, otherwise the
                // stored frame pattern.
                short pattern = primitive.FramePattern;
                if (pattern == PenPattern)
                {
                    displayFramePattern = 0;
                }
                else
                {
                    displayFramePattern = pattern;
                }
            }
        }

        /// <summary>
        /// 辞書 へ図面要素の情報を設定します。
        /// </summary>
        /// <param name="writer">辞書</param>
        public override void Write(DictionaryWriter writer)
        {
            // Write always emits all three display keys, so Read's inference only runs for data
            // that lacks them.
            base.Write(writer);

            primitive.Write(writer, "");
            writer.WriteInt16("DisplayFrameColor", displayFrameColor);
            writer.WriteInt16("DisplayFrameWidth", displayFrameWidth);
            writer.WriteInt16("DisplayFramePattern", displayFramePattern);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定した名前のパラメータを取得します。
        /// </summary>
        /// <param name="name">名前</param>
        /// <param name="value">値</param>
        /// <returns>処理が成功した場合は、 true を返します。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
        {
            // The base class gets the first chance; a name it handles never reaches the checks
            // below.
            if (base.GetParameter(name, ref value))
            {
                return true;
            }

            // Names are normalized before comparison, which lets an indexed PassPoint name reach
            // the PassPoint branch. The index is taken from the original name further down.
            string parameterName = StringConvert.GetParameterName(name);

            if (parameterName == "PenColor")
            {
                value = PenColor.ToString();
            }
            else if (parameterName == "PenWidth")
            {
                value = PenWidth.ToString();
            }
            else if (parameterName == "PenPattern")
            {
                value = PenPattern.ToString();
            }
            else if (parameterName == "HatchStyleType")
            {
                value = HatchStyleType.ToString();
            }
            else if (parameterName == "HatchPitch")
            {
                // This goes through the HatchPitch getter, so a stored pitch below 0.1 is reported
                // as the style's default pitch.
                value = HatchPitch.ToString();
            }
            else if (parameterName == "HatchWidth")
            {
                // Through the getter, a stored width of 0 is reported as 1.
                value = HatchWidth.ToString();
            }
            else if (parameterName == "Paint")
            {
                value = Paint.ToString();
            }
            else if (parameterName == "PaperModel")
            {
                value = PaperModel.ToString();
            }
            else if (parameterName == "Count")
            {
                int entryValue = Count;
                value = entryValue.ToString();
            }
            else if (parameterName == "Length")
            {
                double entryValue = Length;
                value = entryValue.ToString();
            }
            else if (parameterName == "Areas")
            {
                double entryValue = Areas;
                value = entryValue.ToString();
            }
            else if (parameterName == "FrameDisplay")
            {
                bool entryValue = FrameDisplay;
                value = entryValue.ToString();
            }
            else if (parameterName == "FrameColor")
            {
                short entryValue = FrameColor;
                value = entryValue.ToString();
            }
            else if (parameterName == "FrameWidth")
            {
                short entryValue = FrameWidth;
                value = entryValue.ToString();
            }
            else if (parameterName == "FramePattern")
            {
                short entryValue = FramePattern;
                value = entryValue.ToString();
            }
            else if (parameterName == "BasePoint")
            {
                Math.Point entryValue = BasePoint;
                // BasePoint and CenterPoint both report the primitive's center point.
                value = entryValue.ToString();
            }
            else if (parameterName == "CenterPoint")
            {
                Math.Point entryValue = BasePoint;
                value = entryValue.ToString();
            }
            else if (parameterName == "PassPoint")
            {
                int itemNumber =
                    StringConvert.GetParameterParenthesisToInt(name, 0);
                // The index comes from the original name. An out-of-range index yields Point.Empty
                // as text rather than a failure.
                Math.Point entryValue = get_PassPoint(itemNumber);
                value = entryValue.ToString();
            }
            else
            {
                GC.KeepAlive(this);
                // Unknown names return false and leave value as the caller passed it.
                return false;
            }

            return true;
        }

        /// <summary>
        /// 指定した名前のパラメータへ値を設定します。
        /// </summary>
        /// <param name="name">名前</param>
        /// <param name="value">値</param>
        /// <returns>処理が成功した場合は、 true を返します。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetParameter(string name, string value)
        {
            // Unlike GetParameter, names are compared raw, without GetParameterName. Read-only
            // values such as Count, Length, Areas and PassPoint have no branch here.
            if (base.SetParameter(name, value))
            {
                return true;
            }
            //基本パラメータ

            if (name == "PenColor")
            {
                PenColor = StringConvert.ToInt16(value);
            }
            else if (name == "PenWidth")
            {
                PenWidth = StringConvert.ToInt16(value);
            }
            else if (name == "PenPattern")
            {
                PenPattern = StringConvert.ToInt16(value);
            }
            else if (name == "HatchStyleType")
            {
                // Assigning through the property runs the nearest-style lookup, so the stored
                // style can differ from a direct mapping of the value.
                HatchStyleType = StringConvert.ToInt16(value);
            }
            else if (name == "HatchPitch")
            {
                // The HatchPitch setter ignores values below 0.1, yet this method still reports
                // true.
                HatchPitch = StringConvert.ToSingle(value);
            }
            else if (name == "HatchWidth")
            {
                // Zero is ignored by the HatchWidth setter, yet this branch still returns true.
                HatchWidth = StringConvert.ToInt16(value);
            }
            else if (name == "Paint")
            {
                Paint = StringConvert.ToEnum<PaintFlags>(value);
            }
            else if (name == "PaperModel")
            {
                // Setting PaperModel here runs the full coordinate conversion in the property
                // setter.
                PaperModel = StringConvert.ToBoolean(value);
            }
            else if (name == "FrameDisplay")
            {
                FrameDisplay = StringConvert.ToBoolean(value);
            }
            else if (name == "FrameColor")
            {
                // The text is parsed as UInt16 and cast to short. In an unchecked context, "65535"
                // becomes -1.
                FrameColor = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "FrameWidth")
            {
                FrameWidth = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "FramePattern")
            {
                FramePattern = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "BasePoint")
            {
                Math.Point point = Math.Point.Parse(value);
                // BasePoint moves the whole shape so its center lands on the parsed point.
                BasePoint = point;
            }
            else if (name == "CenterPoint")
            {
                Math.Point point = Math.Point.Parse(value);
                // CenterPoint is an alias: it moves the shape the same way BasePoint does.
                BasePoint = point;
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 図面要素の属性に矛盾がないかどうかを検査します。
        /// </summary>
        /// <param name="errs">矛盾がなければnull、あったらエラーメッセージリスト</param>
        /// <returns>処理が成功した場合は、 true を返します。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CheckParameters(StringCollection errs)
        {
            // All checks run and each failure adds its own message, so errs can collect several
            // errors. A null errs still gives the correct result.
            bool result = true;

            // 点が2点以下ならエラー
            if (Count <= 2)
            {
                // Two or fewer pass points fail, so at least three are required. Stretch deletes
                // the entity under the same threshold.
                result = false;
                if (errs != null)
                {
                    errs.Add("通過する位置が2点以上指定されていません");
                }
            }

            // どちらの属性も「なし」であるかどうか
            if (Paint == PaintFlags.None && HatchStyleType == 0)
            {
                // Having neither paint nor hatch is rejected only when both the show-paint-area
                // option and the preview parameter are false. GetBoolean returns false when that
                // parameter is missing.
                if (ValleLia.Application.PartsOptionSettings.ShowPaintArea == false &&
                    ValleLia.Application.Parameters.GetBoolean("PartsRegistPreview.Paint", false) == false)
                {
                    // 両方の属性を「なし」に変更できないようになっている
                    // ペイント属性全表示==false
                    // プレビュー要素を表示==false
                    result = false;
                    if (errs != null)
                    {
                        errs.Add("ペイントとハッチングの両方を｢なし｣にすることはできません");
                    }
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// このパラメータデータが参照を取得するパラメータ名のコレクションを返します
        /// </summary>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // These names are added to the base list. The frame entries appear only while the
            // frame is shown, and the geometry link uses CenterPoint.
            StringCollection result =
                base.GetParameterNamesOfParameterLink();

            result.Add("Common.PaperModel");
            result.Add("Design.PenColor");
            result.Add("Design.PenWidth");
            result.Add("Design.PenPattern");
            result.Add("Design.HatchStyleType");
            result.Add("Design.HatchPitch");
            result.Add("Design.HatchWidth");
            result.Add("Design.Paint");
            result.Add("Shape.Length");
            result.Add("Shape.Count");
            result.Add("Shape.FrameDisplay");
            if (FrameDisplay)
            {
                result.Add("Shape.FrameColor");
                result.Add("Shape.FrameWidth");
                result.Add("Shape.FramePattern");
            }
            result.Add("Geometry.CenterPoint");

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 図面要素プロパティ一覧に項目として表示させる、プロパティを識別する名前のコレクションを取得します。
        /// </summary>
        /// <param name="arg">取得元の状態</param>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // The property list matches the link list except that geometry is exposed as
            // BasePoint. Frame color, width and pattern appear only when FrameDisplay is true.
            StringCollection result =
                base.GetPropertyIDs(arg);

            result.Add("Common.PaperModel");
            result.Add("Design.PenColor");
            result.Add("Design.PenWidth");
            result.Add("Design.PenPattern");
            result.Add("Design.HatchStyleType");
            result.Add("Design.HatchPitch");
            result.Add("Design.HatchWidth");
            result.Add("Design.Paint");
            result.Add("Shape.Length");
            result.Add("Shape.Count");
            result.Add("Shape.FrameDisplay");
            if (FrameDisplay)
            {
                result.Add("Shape.FrameColor");
                result.Add("Shape.FrameWidth");
                result.Add("Shape.FramePattern");
            }
            result.Add("Geometry.BasePoint");

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 識別名で指定した図面要素プロパティの、指定した操作に対する動作状態を取得します。
        /// </summary>
        /// <param name="propertyID">プロパティの識別名</param>
        /// <returns>動作状態</returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            // This class decides a state only when the base class returned 0. Property IDs not
            // listed below keep 0.
            PropertyState entry = base.GetPropertyState(propertyID);
            if (entry == 0)
            {
                if (propertyID == "Common.PaperModel")
                {
                    entry = PropertyState.Normal;
                }
                else
                    if (propertyID == "Design.PenColor")
                    {
                        entry = PropertyState.Normal;
                    }
                    else
                        if (propertyID == "Design.PenWidth")
                        {
                            entry = PropertyState.Normal;
                        }
                        else
                            if (propertyID == "Design.PenPattern")
                            {
                                entry = PropertyState.Normal;
                            }
                            else
                                if (propertyID == "Design.Paint")
                                {
                                    entry = PropertyState.Normal;
                                }
                                else
                                    if (propertyID == "Design.HatchStyleType")
                                    {
                                        entry = PropertyState.Normal;
                                    }
                                    else
                                        if (propertyID == "Design.HatchPitch")
                                        {
                                            // Pitch can be edited only while a hatch type is set;
                                            // with type 0 it shows read-only.
                                            entry = HatchStyleType > 0
                                                ? PropertyState.Normal
                                                : PropertyState.ReadOnly;
                                        }
                                        else
                                            if (propertyID == "Design.HatchWidth")
                                            {
                                                // Hatch width follows the same rule as pitch:
                                                // editable only when HatchStyleType is positive.
                                                entry = HatchStyleType > 0
                                                    ? PropertyState.Normal
                                                    : PropertyState.ReadOnly;
                                            }
                                            else
                                                if (propertyID == "Shape.Length")
                                                {
                                                    entry = PropertyState.ReadOnly;
                                                }
                                                else
                                                    if (propertyID == "Shape.Count")
                                                    {
                                                        entry = PropertyState.ReadOnly;
                                                    }
                                                    else
                                                        if (propertyID == "Shape.FrameDisplay")
                                                        {
                                                            entry = PropertyState.Normal;
                                                        }
                                                        else
                                                            if (propertyID == "Shape.FrameColor")
                                                            {
                                                                // With the frame hidden, the frame properties report
                                                                // None, which matches their absence from
                                                                // GetPropertyIDs.
                                                                entry = FrameDisplay
                                                                    ? PropertyState.Normal
                                                                    : PropertyState.None;
                                                            }
                                                            else
                                                                if (propertyID == "Shape.FrameWidth")
                                                                {
                                                                    entry = FrameDisplay
                                                                        ? PropertyState.Normal
                                                                        : PropertyState.None;
                                                                }
                                                                else
                                                                    if (propertyID == "Shape.FramePattern")
                                                                    {
                                                                        entry = FrameDisplay
                                                                            ? PropertyState.Normal
                                                                            : PropertyState.None;
                                                                    }
                                                                    else if (propertyID == "Geometry.BasePoint")
                                                                    {
                                                                        entry = PropertyState.Normal;
                                                                    }
            }

            GC.KeepAlive(this);
            return entry;
        }

        /// <summary>
        /// 指定したリンク名の図面要素から、パラメータ編集を通知する
        /// </summary>
        /// <param name="linkageName">インスタンスリンク名</param>
        /// <param name="senderEntity">リンクリストに格納された対象図面要素</param>
        /// <param name="parameter1">任意パラメータ 1</param>
        /// <param name="parameter2">任意パラメータ 2</param>
        /// <returns>影響を受けて編集が発生したなら、true を返します</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool NotifyLinkage(string linkageName,
            DbEntity senderEntity, string parameter1, string parameter2)
        {
            // The base result is returned unchanged; the extra work here is only the Backup for
            // opening links.
            bool result = base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2);

            // 開口の折線から通知された場合はバックアップする
            if (linkageName.StartsWith("Opening"))
            {
                // linkageName must not be null, since StartsWith is called on it. A sender that is
                // not a Polyline returns the base result without a backup.
                Polyline polyline = senderEntity as Polyline;
                if (polyline == null)
                {
                    GC.KeepAlive(this);
                    return result;
                }
                Backup();
            }

            return result;
        }

        /// <summary>
        /// 表示用要素リストを作成します。
        /// </summary>
        /// <param name="drawingSurface">表示先</param>
        /// <returns>作成された表示用図面要素</returns>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // No draw entity from the base means nothing is drawn and null is returned.
            DrawEntity result = CreateBasicDrawEntity(drawingSurface);
            if (result == null)
            {
                return null;
            }

            // The debug flag switches to a path that cuts openings out of the fill and draws marks
            // and an outline. Without it, the primitive draws itself.
            if (Application.get_Debug("開口テスト"))
            {
                // ペイント領域の通過点リストを取得する
                PointArray passPointList = new PointArray();

                // ペイント領域の通過点を取得する
                for (int index = 0; index < Count; ++index)
                {
                    // The pass points are copied in their stored order; basePolyface is built from
                    // this order before any reversal.
                    Math.Point point = get_PassPoint(index);
                    passPointList.Add(point);
                }

                // 開口の通過点の変換に使用するポリフェイスを作成する
                Polyface basePolyface = new Polyface();
                // basePolyface uses the X axis, the Z normal and the base point as origin. It
                // converts opening polylines into the same local 2D coordinates as the paint
                // outline.
                basePolyface.Vector = Math.Point.XVector;
                basePolyface.Normal = Math.Point.ZVector;
                basePolyface.Point = BasePoint;
                basePolyface.SetPoints(passPointList);

                // ペイント領域に設定されている開口の通過点リストを取得する
                Point2DArrayArray openingList = new Point2DArrayArray();

                // このペイント領域のリンクのうち、
                // 識別名が"Opening"で始まる折線のリストを取得する
                List<LinkageItem> linkageItemList =
                    GetLinkageItems();
                // Only linkage items whose name starts with "Opening" and whose entity is a closed
                // Polyline drawn on this surface become openings.
                if (linkageItemList != null)
                {
                    foreach (LinkageItem linkageItem in linkageItemList)
                    {
                        // リンク識別名が存在して、かつ、開口から始まるならば、
                        if (!String.IsNullOrEmpty(linkageItem.Name) &&
                            linkageItem.Name.StartsWith("Opening"))
                        {
                            // ペイント領域の開口に使用される折線が存在して、かつ、
                            // 閉折線ならば
                            Polyline polyline = FindEntity(linkageItem.ID)
                                as Polyline;
                            if (polyline != null && polyline.Closed)
                            {
                                if (polyline.IsDraw(drawingSurface))
                                {
                                    // 開口リストに追加する
                                    openingList.Add(
                                        basePolyface.CreateOpeningPoints(polyline.Points));
                                }
                            }
                        }
                    }
                }

                // ペイント領域の通過点リストが時計回りであれば、
                // 反時計回りに座標を並び換え直す
                if (passPointList.IsClockwiseXY())
                {
                    // The reversal changes passPointList in place, so the fill polyface below gets
                    // counterclockwise points while basePolyface kept the earlier order.
                    passPointList.Reverse();
                }

                // 開口無しのペイント領域のポリフェイスを作成する
                Polyface polyface = new Polyface();
                polyface.Vector = Math.Point.XVector;
                polyface.Normal = Math.Point.ZVector;
                polyface.Point = BasePoint;
                polyface.SetPoints(passPointList);

                // With openings, the polygon is split into pieces that each carry only nearby
                // openings, and each piece is cut by Opening before drawing.
                if (openingList.Count > 0)
                {
                    // 開口情報があるならば
                    Dictionary<Polyface, Point2DArrayArray> tmpResult =
                        DividePolyface(polyface, openingList);
                    Dictionary<Polyface, Point2DArrayArray>.KeyCollection keys = tmpResult.Keys;
                    foreach (Polyface polygon in keys)
                    {
                        foreach (Polyface polygon2 in
                            polygon.Opening(tmpResult[polygon], null))
                        {
                            // ペイント要素に、通過点を登録してポリゴンに使用できる形にして、
                            // 表示用要素リストに追加する
                            ValleLia.Primitives.PaintArea prim = new ValleLia.Primitives.PaintArea();
                            // The temporary primitive takes this primitive's attributes, but its
                            // points are replaced by the cut piece's vertices, all marked
                            // straight.
                            prim.Copy(primitive);
                            prim.Points.Clear();
                            prim.IsSplines.Clear();
                            foreach (Math.Point cursor in polygon2.GetPoints())
                            {
                                prim.Points.Add(cursor);
                                prim.IsSplines.Add(false);
                            }
                            prim.AddDrawItemsToDrawEntity(result,
                                drawingSurface);

                            // ペイントの頂点座標にはポイントマークを描画
                            foreach (Math.Point cursor in prim.Points)
                            {
                                // Each vertex mark copies the primitive's attributes and uses the
                                // Aster mark type at that vertex.
                                ValleLia.Primitives.Point point = new ValleLia.Primitives.Point();
                                point.Copy(primitive);
                                point.Type = PointMark.Type.Aster;
                                point.Location = cursor;
                                point.AddDrawItemsToDrawEntity(result,
                                    drawingSurface);
                            }
                        }
                    }

                    // 確認用にペイント領域の外形を閉折線で表示する
                    ValleLia.Primitives.Polyline polyline = new ValleLia.Primitives.Polyline();
                    // The outline is drawn as a closed polyline with width 1, pattern 25 and no
                    // paint, built from the original pass points.
                    polyline.Copy(primitive);
                    // ペイント領域の通過点を取得する
                    for (int index = 0; index < Count; ++index)
                    {
                        Math.Point point = get_PassPoint(index);
                        polyline.Points.Add(point);
                    }
                    // 折線の線の太さを1にして、線のパターンを25に、
                    // ペイント属性を0に設定して、
                    // 表示用要素リストに追加する
                    polyline.Closed = true;
                    polyline.PenWidth = 1;
                    polyline.PenPattern = 25;
                    polyline.Paint = PaintFlags.None;
                    polyline.AddDrawItemsToDrawEntity(result,
                        drawingSurface);
                }
                else
                {
                    // 開口情報が無いならば、
                    // ペイント要素を、図面要素の表示用要素リストに追加する
                    primitive.AddDrawItemsToDrawEntity(result,
                        drawingSurface);
                }
            }
            else
            {
                // ペイント要素を、図面要素の表示用要素リストに追加する
                if (CheckMode)
                {
                    // チェッカモードでは表示用のチェック色で描画する
                    ValleLia.Primitives.Primitive tempPrimitive = primitive.Clone();
                    // In check mode a clone is recolored, so the stored primitive keeps its own
                    // pen color.
                    Color applyColor = GetDisplayCheckColor();
                    tempPrimitive.SetPenColor(applyColor);
                    tempPrimitive.AddDrawItemsToDrawEntity(result,
                        drawingSurface);
                }
                else
                {
                    primitive.AddDrawItemsToDrawEntity(result,
                        drawingSurface);
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// サーチ対象頂点リストを作成します。
        /// </summary>
        /// <param name="drawingSurface">表示先</param>
        /// <returns>作成されたサーチ対象頂点リスト</returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // An area without pass points returns an empty result, even if openings exist.
            SearchPoints result = new SearchPoints();
            if (primitive.Points.Count <= 0)
            {
                GC.KeepAlive(this);
                return result;
            }

            for (int index = 0; index < primitive.GetOpeningCount(); ++index)
            {
                // A circular opening adds its center as a snap point, and adds the circle as an
                // on-line target only when the frame is shown.
                if (primitive.IsOpeningCircle(index))
                {
                    // 円からサーチ頂点リストを作成
                    Math.Circle circle =
                        primitive.GetOpeningCircle(index);
                    if (FrameDisplay)
                    {
                        result.AddOnLine(
                            String.Format("{0}({1})", "OnLineOpening", index),
                            circle, drawingSurface);
                    }
                    result.AddPoint(
                        String.Format("OpeningCenter({0})", index),
                        circle.Center, drawingSurface);
                }
                else
                {
                    // 折線からサーチ頂点リストを作成
                    Math.Line[] lines = primitive.GetOpeningPoints(index).ToLines(true);
                    // Each segment adds both of its end points, so shared vertices are added twice
                    // under the same name. Example: a triangular opening gives 3 lines and 6
                    // points.
                    for (int lineIdx = 0; lineIdx < lines.Length; ++lineIdx)
                    {
                        Math.Line line = lines[lineIdx];
                        Math.Line cursor = line;
                        if (FrameDisplay)
                        {
                            result.AddOnLine(
                                String.Format("{0}({1})", "OnLineOpening", index),
                                line, drawingSurface);
                        }
                        result.AddPoint(
                            String.Format("OpeningPassPoint({0})", index),
                            cursor.S, drawingSurface);
                        result.AddPoint(
                            String.Format("OpeningPassPoint({0})", index),
                            cursor.E, drawingSurface);
                    }
                }
            }

            // ペイント領域の枠線リストを作成
            if (FrameDisplay)
            {
                // The border comes as mixed value types. Bezier and Line entries are added as
                // on-line targets, and any other type is skipped.
                ValueType[] primitives =
                    primitive.GetRoundedBorderLine();
                for (int index = 0; index < primitives.Length; ++index)
                {
                    ValueType entity = primitives[index];
                    if (typeof(Bezier).IsInstanceOfType(entity))
                    {
                        // スプライン線なら識別名を"OnLine"にする
                        result.AddOnLine("OnLine", (Math.Bezier)entity, drawingSurface);
                    }
                    else if (typeof(Line).IsInstanceOfType(entity))
                    {
                        // 直線なら識別名を"OnLine"にする
                        result.AddOnLine("OnLine", (Math.Line)entity, drawingSurface);
                    }
                }
            }

            // 開口の交点リストを作成
            PointArray openingPointList =
                primitive.GetOpeningCrossedPoints(drawingSurface,
                (drawingSurface == null
                ? Application.ShadingSettings.DivideSetting
                : Calc.GetModelDivideSetting(drawingSurface.TransformScale)));
            // Opening crossings use the shading divide setting when there is no surface; otherwise
            // the setting is derived from the surface's TransformScale.
            foreach (Math.Point openingPoint in openingPointList)
            {
                result.AddPoint("OpeningPassPoint", openingPoint, drawingSurface);
            }

            // ペイント領域の通過点リストを作成
            for (int index = 0; index < primitive.Points.Count; ++index)
            {
                // Each pass point is registered under the same parameter name that
                // GetNewParameterOfMeasureLink builds for matching.
                Math.Point point = get_PassPoint(index);
                result.AddPoint(
                    PrmName.get_PassPoints(index),
                    point, drawingSurface);
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// トラッカーリストを作成します。
        /// </summary>
        /// <param name="drawingSurface">表示先</param>
        /// <returns>作成されたトラッカーリスト</returns>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            // Two trackers are made: rotation by 90 about the base point, and a move tracker at
            // the same point.
            Trackers result = new Trackers();
            // 指定された点を中心に90度回転というトラッカを追加
            // 移動というトラッカを追加
            Math.Point basePoint = BasePoint;
            result.Add(CreateRotateTracker(
                drawingSurface, basePoint, 90));
            result.Add(CreateMoveTracker(
                drawingSurface, BasePoint));

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 図面要素の影表現データを作成します
        /// </summary>
        /// <param name="drawingSurface">表示先</param>
        /// <param name="hiddenLineSettings">作成設定</param>
        /// <returns>作成された影表現データ</returns>
        public override HiddenEntity CreateHiddenEntity(
            IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
        {
            HiddenEntity hiddenEntity = CreateBasicHiddenEntity(drawingSurface, 0);
            if (hiddenEntity == null)
            {
                return null;
            }

            // HL_NoneHideMesh is switched on only around AddHiddenItemsToHiddenEntity and then set
            // to false, not back to its previous value.
            primitive.HL_NoneHideMesh = true;
            primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
            primitive.HL_NoneHideMesh = false;

            GC.KeepAlive(this);
            return hiddenEntity;
        }

        /// <summary>
        /// 3Dエクスポート用のプリミティブを取得する
        /// </summary>
        public override ValleLia.Primitives.ExportPrimitives GetExportPrimitives(
            IDrawingSurface drawingSurface)
        {
            // A null base result means nothing is exported, and null is returned.
            ValleLia.Primitives.ExportPrimitives result = CreateBasicExportPrimitives(drawingSurface);
            if (result == null)
            {
                return null;
            }

            // The export works on a clone, so recoloring in check mode does not change the stored
            // primitive.
            ValleLia.Primitives.Primitive cloneEntity = primitive.Clone();

            // チェッカモードならば
            if (CheckMode)
            {
                Color applyColor = GetDisplayCheckColor();
                cloneEntity.SetPenColor(applyColor);
            }

            result.Add(cloneEntity);

            // The flag asks the export to divide splines inside this paint area.
            result.DivideSplineInPaintArea = true;

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 図面要素のバウンディングボックスを取得します。
        /// </summary>
        /// <returns>バウンディングボックス</returns>
        public override Box GetBoundingBox()
        {
            // The box comes from the primitive's current geometry.
            Box result = primitive.GetBoundingBox();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// ビューポートクリップ矩形に交差するかどうかを取得します。
        /// </summary>
        /// <param name="clipBox">ビューポートクリップ矩形</param>
        /// <returns>交差するなら true を返します。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            // Only the pass points are tested against the clip box, with the flag set to true.
            bool result = clipBox.Intersects(primitive.Points, true);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 指定した図面要素にオーバーラップしているかどうかを返します
        /// </summary>
        /// <param name="dbEntity"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
        {
            // Only another PaintArea in the same viewport can count as overlapping; anything else
            // gives false.
            PaintArea entity = dbEntity as PaintArea;
            if (entity == null)
            {
                return false;
            }
            if (ViewportName != entity.ViewportName)
            {
                GC.KeepAlive(this);
                return false;
            }

            ValleLia.Primitives.PaintArea prm1 = primitive;
            ValleLia.Primitives.PaintArea prm2 = entity.primitive;
            // External references are compared on clones shifted by their ExternalBasePoint, so
            // both shapes are checked in common coordinates and the stored primitives stay
            // unchanged.
            if (IsExternal)
            {
                // 外部参照であれば外部参照基点で移動する
                prm1 = (ValleLia.Primitives.PaintArea)prm1.Clone();
                Math.Point moveVector = ExternalBasePoint;
                prm1.Move(moveVector);
            }
            if (entity.IsExternal)
            {
                // 外部参照であれば外部参照基点で移動する
                prm2 = (ValleLia.Primitives.PaintArea)prm2.Clone();
                Math.Point moveVector = entity.ExternalBasePoint;
                prm2.Move(moveVector);
            }

            // All three tolerances passed to IsNear are 0.001.
            bool result = prm1.IsNear(prm2, 0.001, 0.001, 0.001);

            GC.KeepAlive(this);
            return result;
        }

        #endregion

        #region IMove メンバ

        /// <summary>
        /// 移動操作をします。
        /// </summary>
        /// <param name="arg">図面要素操作の引数</param>
        public virtual void Move(MoveArg arg)
        {
            // The move vector is applied to the primitive in a single call.
            Backup();

            primitive.Move(arg.MoveVector);
            GC.KeepAlive(this);
        }

        #endregion

        #region IRotate メンバ

        /// <summary>
        /// 回転操作をします。
        /// </summary>
        /// <param name="arg">図面要素操作の引数</param>
        public virtual void Rotate(RotateArg arg)
        {
            Backup();

            // Rotation is done about the base point: shift to the origin, rotate, shift back.
            // Example: base (10,0), point (11,0), and a matrix turning (1,0) into (0,1) give
            // (10,1).
            primitive.Move(-arg.BasePoint);
            primitive.Rotate(arg.RotateMatrix);
            primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        #endregion

        #region IScale メンバ

        /// <summary>
        /// 拡大縮小操作をします。
        /// </summary>
        /// <param name="arg">図面要素操作の引数</param>
        public virtual void Scale(ScaleArg arg)
        {
            Backup();

            // Scaling is done about the base point. Example: base (10,0), point (12,0) and a
            // uniform factor 2 give (2,0), then (4,0), then (14,0).
            primitive.Move(-arg.BasePoint);
            primitive.Scale(arg.Scale);
            primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        #endregion

        #region IReverse メンバ

        /// <summary>
        /// 左右反転操作をします。
        /// </summary>
        /// <param name="arg">図面要素操作の引数</param>
        public virtual void Reverse(ReverseArg arg)
        {
            Backup();

            // The mirror is applied about the base point, using the per-axis flags ReverseX,
            // ReverseY and ReverseZ.
            primitive.Move(-arg.BasePoint);
            primitive.Reverse(
                arg.ReverseX,
                arg.ReverseY,
                arg.ReverseZ);
            primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        #endregion

        #region ICreatePrimitiveList メンバ

        /// <summary>
        /// プリミティブリストを作成します。
        /// </summary>
        public virtual ValleLia.Primitives.PrimitiveList CreatePrimitiveList()
        {
            // The list holds exactly one entry, a clone of the primitive, so callers cannot change
            // this entity through it.
            ValleLia.Primitives.PrimitiveList result = new ValleLia.Primitives.PrimitiveList();
            result.Add(primitive.Clone());
            GC.KeepAlive(this);
            return result;
        }

        #endregion

        #region IStretch メンバ

        /// <summary>
        /// 指定した範囲で図面要素を伸ばして、指定した移動ベクトルで移動します。
        /// </summary>
        /// <param name="arg">図面要素操作の引数</param>
        public virtual void Stretch(StretchArg arg)
        {
            // The stretch is tried on a clone of the points. If StretchShape reports no change,
            // nothing is backed up or written.
            PointArray workList = primitive.Points.Clone();
            if (arg.SelectRange.StretchShape(workList, arg.MoveVector)) //ストレッチ
            {
                Backup();

                // The stretched points replace the stored ones in place. The spline flags are not
                // touched by this copy.
                primitive.Points.Copy(workList);

                // Points that collapse together after the stretch are merged; RemoveNearPoint
                // takes a Backup of its own.
                RemoveNearPoint();

                // An area left with two or fewer points is deleted, the same limit CheckParameters
                // rejects.
                if (Count <= 2) Delete();
            }
        }

        #endregion

        #region IPrimitiveHL_Flags メンバ

        public virtual ushort PrimitiveHL_Flags
        {
            get
            {
                ushort value = primitive.HL_Flags;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                // Backup and the write happen only when the flags differ from the current ones.
                if (PrimitiveHL_Flags != value)
                {
                    Backup();
                    primitive.HL_Flags = value;
                }
                GC.KeepAlive(this);
            }
        }

        #endregion

        #region IShadingAlphaType メンバ

        public virtual ShadingSettings.AlphaTypes ShadingAlphaType
        {
            get
            {
                ShadingSettings.AlphaTypes value = primitive.ShadingAlphaType;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                // The alpha type is written, with Backup, only on a real change.
                if (primitive.ShadingAlphaType != value)
                {
                    Backup();
                    primitive.ShadingAlphaType = value;
                }
                GC.KeepAlive(this);
            }
        }

        #endregion

        #region ILinkage

        /// <summary>
        /// 計測リンクの点と一致する通過点のパラメータ名を返します
        /// </summary>
        /// <param name="item"></param>
        /// <returns>一致する通過点がない場合は null を返します</returns>
        public override string GetNewParameterOfMeasureLink(MeasureLinkItem item)
        {
            string result = null;

            // The candidate names come from PrmName.get_PassPoints, one per current pass point.
            StringCollection passPointNameList = new StringCollection();
            for (int index = 0; index < Count; ++index)
            {
                // 通過点のパラメータ識別名を取得する
                passPointNameList.Add(PrmName.get_PassPoints(index));
            }
            foreach (string passPointName in passPointNameList)
            {
                // ペイントの通過点のパラメータを取得
                result = null;
                // Each point is fetched through GetParameter, which maps an indexed pass-point
                // name back to get_PassPoint.
                if (!GetParameter(passPointName, ref result))
                {
                    continue;
                }

                // 頂点座標を作成
                Math.Point passPoint = Math.Point.Parse(result);

                // The first pass point within 0.0001 of the measured point wins, and its parameter
                // name is returned; if none matches, the result is null.
                if (item.Point.IsNear(passPoint, 0.0001))
                {
                    GC.KeepAlive(this);
                    return passPointName;
                }
            }

            // 該当の点がない場合は未定義
            GC.KeepAlive(this);
            return null;
        }

        #endregion

        #region IOpeningEdit


        #region IOpeningEdit メンバー

        /// <summary>
        /// ペイント領域に開口を追加するための追加ベクトルを作成します
        /// </summary>
        /// <param name="drawingSurface">図面面</param>
        /// <returns>作成された追加ベクトル、ビューポートでない場合は <see cref="Point.XVector"/> が返されます</returns>
        public virtual Math.Point GetOpeningEditVector(IDrawingSurface drawingSurface)
        {
            Viewport viewport = drawingSurface as Viewport;
            if (viewport != null)
            {
                Math.Point normal = viewport.Normal;
                Math.Point drawingPlaneVector = viewport.DrawingPlaneVector;
                // For a viewport, Plane.Project receives Point.Empty, the viewport normal and
                // DrawingPlaneVector, and its result is scaled to unit length.
                Math.Point newVector = Plane.Project(Math.Point.Empty, normal, drawingPlaneVector);
                Math.Point unit = newVector.UnitVector();
                GC.KeepAlive(this);
                return unit;
            }
            else
            {
                Math.Point entry = Math.Point.XVector;
                GC.KeepAlive(this);
                return entry;
            }
        }

        /// <summary>
        /// ペイント領域に開口を追加するための追加法線を作成します
        /// </summary>
        /// <param name="drawingSurface">図面面</param>
        /// <returns>作成された追加法線、ビューポートでない場合は <see cref="Point.ZVector"/> が返されます</returns>
        public virtual Math.Point GetOpeningEditNormal(IDrawingSurface drawingSurface)
        {
            Viewport viewport = drawingSurface as Viewport;
            if (viewport != null)
            {
                // A viewport supplies its own normal; any other surface gets ZVector.
                Math.Point normal = viewport.Normal;
                GC.KeepAlive(this);
                return normal;
            }
            else
            {
                Math.Point entry = Math.Point.ZVector;
                GC.KeepAlive(this);
                return entry;
            }
        }

        /// <summary>
        /// ペイント領域の開口情報を表示面に対して編集できるかどうかを調べます
        /// </summary>
        /// <param name="drawingSurface">図面面</param>
        /// <returns>ペイント領域の開口情報を表示面に対して編集できるなら <c>true</c> を返します</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool CanOpeningSurface(IDrawingSurface drawingSurface)
        {
            // Whether openings can be edited on this surface is decided by the primitive.
            bool result = primitive.CanOpeningSurface(drawingSurface);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// モデル空間ペイント領域の開口情報を編集する面を取得します
        /// </summary>
        /// <returns>ペイント領域の開口情報を編集する面</returns>
        public virtual Plane[] GetOpeningEditSurface()
        {
            // The result holds zero or one plane; it is empty when the primitive has no opening
            // plane.
            Plane? plane = primitive.GetOpeningPlane(false);
            if (plane != null)
            {
                Plane[] result = new Plane[] { plane.Value };
                GC.KeepAlive(this);
                return result;
            }
            else
            {
                return new Plane[0];
            }
        }

        /// <summary>
        /// モデル空間ペイント領域の開口の指定されたインデックスの編集に使用される通過点配列を取得します
        /// </summary>
        /// <param name="index">ペイント領域の開口リスト インデックス</param>
        /// <returns>通過点配列</returns>
        public virtual ValleLia.Math.PointArray GetOpeningEditPoints(
            int index)
        {
            // The index is passed to the primitive unchecked.
            ValleLia.Math.PointArray result = primitive.GetOpeningPoints(index);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// モデル空間ペイント領域の開口の指定されたインデックスの編集に使用される円情報を取得します
        /// </summary>
        /// <param name="index">ペイント領域の開口リスト インデックス</param>
        /// <returns>円情報</returns>
        public virtual ValleLia.Math.Circle GetOpeningEditCircle(
            int index)
        {
            // The index is passed through without a range check.
            ValleLia.Math.Circle result = primitive.GetOpeningCircle(index);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// モデル空間ペイント領域の開口の指定されたインデックスの編集に使用される通過点配列を設定します
        /// </summary>
        /// <param name="drawingSurface">図面面</param>
        /// <param name="index">ペイント領域の開口リスト インデックス</param>
        /// <param name="points">通過点配列</param>
        /// <param name="pointsDetail">通過点配列の編集詳細</param>
        public virtual void SetOpeningEditPoints(IDrawingSurface drawingSurface,
            int index, ValleLia.Math.PointArray points, IOpeningEdit.PointsDetail pointsDetail)
        {
            // Editing needs an editable surface, a valid opening index and an opening plane;
            // otherwise nothing changes and no backup is taken.
            if (CanOpeningSurface(drawingSurface) && primitive.IsValidOpeningIndex(index))
            {
                Plane? plane = primitive.GetOpeningPlane(false);
                if (plane != null)
                {
                    // Backup comes before the validity check, so both the update and the removal
                    // of the opening are recorded.
                    Backup();
                    if (primitive.IsValidOpeningPointArray(drawingSurface, points))
                    {
                        // 編集された座標を開口編集面へ投影して点を補正する
                        ValleLia.Math.Plane myPlane = plane.Value;
                        // The edited points are projected onto the opening plane before they are
                        // stored, so they lie on that plane.
                        primitive.SetOpeningPoints(drawingSurface, index,
                            myPlane.Project(points));
                    }
                    else
                    {
                        // 編集結果が開口として無効な場合は、
                        // 開口を削除する
                        primitive.RemoveOpeningAt(index);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// モデル空間ペイント領域の開口の指定されたインデックスの編集に使用される円情報を設定します
        /// </summary>
        /// <param name="drawingSurface">図面面</param>
        /// <param name="index">ペイント領域の開口リスト インデックス</param>
        /// <param name="center">円の中央の点</param>
        /// <param name="radius">円の半径</param>
        public virtual void SetOpeningEditCircle(IDrawingSurface drawingSurface,
            int index, ValleLia.Math.Point center, double radius)
        {
            // The same guards as SetOpeningEditPoints: an editable surface, a valid index and an
            // opening plane.
            if (CanOpeningSurface(drawingSurface) && primitive.IsValidOpeningIndex(index))
            {
                Plane? plane = primitive.GetOpeningPlane(false);
                if (plane != null)
                {
                    Backup();
                    // A valid radius keeps the circle with its center projected onto the plane; an
                    // invalid radius removes the whole opening.
                    if (primitive.IsValidOpeningRadius(radius))
                    {
                        ValleLia.Math.Plane myPlane = plane.Value;
                        ValleLia.Math.Point projectedCenter = myPlane.Project(center);
                        primitive.SetOpeningCircle(drawingSurface, index,
                            projectedCenter, radius);
                    }
                    else
                    {
                        // 編集結果が開口として無効な場合は、
                        // 開口を削除する
                        primitive.RemoveOpeningAt(index);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// モデル空間ペイント領域の開口リストの末尾に指定された円を追加します
        /// </summary>
        /// <param name="drawingSurface">図面面</param>
        /// <param name="center">円の中央の点</param>
        /// <param name="radius">円の半径</param>
        public virtual void AddOpeningEdit(IDrawingSurface drawingSurface,
            ValleLia.Math.Point center, double radius)
        {
            // Unlike SetOpeningEditCircle, an invalid radius here adds nothing and takes no
            // backup.
            if (CanOpeningSurface(drawingSurface) && primitive.IsValidOpeningRadius(radius))
            {
                Plane? plane = primitive.GetOpeningPlane(false);
                if (plane != null)
                {
                    Backup();
                    ValleLia.Math.Plane myPlane = plane.Value;
                    ValleLia.Math.Point projectedCenter = myPlane.Project(center);
                    // The center is projected onto the opening plane; the radius is stored as
                    // given.
                    primitive.AddOpening(drawingSurface, projectedCenter, radius);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// モデル空間ペイント領域の開口リストの末尾に指定された通過点配列を追加します
        /// </summary>
        /// <param name="drawingSurface">図面面</param>
        /// <param name="points">通過点配列</param>
        public virtual void AddOpeningEdit(IDrawingSurface drawingSurface,
            ValleLia.Math.PointArray points)
        {
            // The point array is validated before the plane lookup; an invalid array adds nothing.
            if (CanOpeningSurface(drawingSurface) && primitive.IsValidOpeningPointArray(drawingSurface, points))
            {
                Plane? plane = primitive.GetOpeningPlane(false);
                if (plane != null)
                {
                    Backup();
                    ValleLia.Math.Plane myPlane = plane.Value;
                    // The points are projected onto the opening plane before the primitive appends
                    // them.
                    primitive.AddOpening(drawingSurface, myPlane.Project(points));
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// モデル空間ペイント領域の開口リストにエラーがあるかどうかを調べます
        /// </summary>
        /// <returns>ペイント領域の開口リストにエラーがあるなら <c>true</c> を返します</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsOpeningEditError()
        {
            // The primitive reports whether any opening is in error.
            bool entry = primitive.IsOpeningError();
            GC.KeepAlive(this);
            return entry;
        }

        /// <summary>
        /// モデル空間ペイント領域の開口リストの指定されたインデックスにある開口を削除します
        /// </summary>
        /// <param name="index">ペイント領域の開口リスト インデックス</param>
        public virtual void RemoveOpeningEditAt(int index)
        {
            // An invalid index is ignored without Backup.
            if (primitive.IsValidOpeningIndex(index))
            {
                Backup();
                primitive.RemoveOpeningAt(index);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// モデル空間ペイント領域の開口リストに登録された個数を取得します
        /// </summary>
        /// <returns>ペイント領域の開口リストに登録された個数</returns>
        public virtual int GetOpeningEditCount()
        {
            // The count comes from the primitive and includes circle and polyline openings.
            int entry = primitive.GetOpeningCount();
            GC.KeepAlive(this);
            return entry;
        }

        /// <summary>
        /// モデル空間ペイント領域の開口リストの指定されたインデックスの編集が円かどうかを調べます
        /// </summary>
        /// <param name="index">ペイント領域の開口リスト インデックス</param>
        /// <returns>円なら <c>true</c> を返します</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsOpeningEditCircle(int index)
        {
            // This tells callers whether to use GetOpeningEditCircle or GetOpeningEditPoints for
            // the index.
            bool entry = primitive.IsOpeningCircle(index);
            GC.KeepAlive(this);
            return entry;
        }

        /// <summary>
        /// モデル空間ペイント領域の開口リストに円があれば分割数を基に折線に変換します
        /// </summary>
        /// <remarks>
        /// <see cref="Calc.DefaultDivideSetting"/>で指定した数で、折線に変換されます
        /// </remarks>
        public virtual void OpeningCircleToRect()
        {
            // Backup runs only when at least one circular opening exists. Those circles are then
            // turned into polylines using Calc.DefaultDivideSetting.
            if (primitive.ExistsOpeningCircle())
            {
                Backup();
                primitive.UpdateOpeningCircleToRect(Calc.DefaultDivideSetting);
            }
            GC.KeepAlive(this);
        }

        #endregion

        #endregion
    }
}
