/*
 * Gives a viewport entity its drawing-side operations, and most of them look up the database
 * viewport that has the same ID and return quietly when there is none. Some operations write
 * through to that viewport. Others change it only for the length of one query and then restore it
 * from this entity's own view, scale, offset and name fields, so those fields must stay in step
 * with the database copy. Other members remap hidden and shown entity IDs, keep margins inside the
 * range, and fit scale and offset to a region. The rest set stacking order through SortNo, build
 * the printable frame and name label, and load print or hidden-line settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime;
using System.Runtime.CompilerServices;

using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Entities.Drawing
{
    using Alignment = ValleLia.Drawing.Text.Alignment;
    using TextAlignment = ValleLia.Drawing.Text.Alignment;
    using Point = ValleLia.Math.Point;

    public partial class Viewport : SystemEntity, ILinkExternalEntity
    {
        /// <summary>
        /// ValleLia.Entities.Drawing.Viewport:図面ID置換。
        /// </summary>
        /// <param name="replaceIDs">置換対象の図面IDリスト</param>
        /// <param name="keepMissingID">置換先のIDが無くても残す場合は true</param>
        public void ReplaceEntityIDs(UInt32PairList replaceIDs, bool keepMissingID)
        {
            // Three new lists are built from the current hide, show and section-mark lists and
            // assigned back only at the end, so each old list stays readable while the pairs are
            // scanned. Example: hide {5, 7} with pairs (5→12) and (9→0) gives {12}, or {12, 7}
            // when keepMissingID is true.
            UInt32PairList.Item pair;
            UInt32Collection hideIDs = this.HideEntityIDs;
            UInt32Collection showIDs = this.ShowEntityIDs;
            UInt32Collection shonIDs = this.SectionViewMarkIDs;
            UInt32Collection togleIDs = new UInt32Collection();
            UInt32Collection shotIDs = new UInt32Collection();
            UInt32Collection saoiIDs = new UInt32Collection();
            UInt32Collection plainIDs = new UInt32Collection();

            // Every key is recorded in plainIDs, even when its value is zero. A zero value
            // therefore still marks the old ID as handled, which keeps it out of the keepMissingID
            // pass below.
            foreach (UInt32PairList.Item item in replaceIDs.List)
            {
                pair = item;

                if (!(plainIDs.Contains(pair.Key)))
                {
                    plainIDs.Add(pair.Key);
                }

                // A zero value has no replacement, so the old ID is simply dropped from all three
                // lists. A non-zero value is added to each list that held the key, and duplicate
                // targets are skipped.
                if (pair.Value != (UInt32)0)
                {
                    if ((hideIDs.Contains(pair.Key)) && (!(togleIDs.Contains(pair.Value))))
                    {
                        togleIDs.Add(pair.Value);
                    }

                    if ((showIDs.Contains(pair.Key)) && (!(shotIDs.Contains(pair.Value))))
                    {
                        shotIDs.Add(pair.Value);
                    }

                    if ((shonIDs.Contains(pair.Key)) && (!(saoiIDs.Contains(pair.Value))))
                    {
                        saoiIDs.Add(pair.Value);
                    }
                }
            }

            // Old IDs that no pair mentioned are carried over unchanged. IDs that did appear as a
            // key are not re-added here, because they were already mapped or dropped.
            if (keepMissingID)
            {
                foreach (uint item in hideIDs)
                {
                    if (!(plainIDs.Contains(item)))
                    {
                        togleIDs.Add(item);
                    }
                }

                foreach (uint item in showIDs)
                {
                    if (!(plainIDs.Contains(item)))
                    {
                        shotIDs.Add(item);
                    }
                }

                foreach (uint item in shonIDs)
                {
                    if (!(plainIDs.Contains(item)))
                    {
                        saoiIDs.Add(item);
                    }
                }
            }

            this.HideEntityIDs = togleIDs;
            this.ShowEntityIDs = shotIDs;
            this.SectionViewMarkIDs = saoiIDs;
            return;
        }

        /// <summary>
        /// ValleLia.Entities.Drawing.Viewport:不可視線消去設定を初期値から読み込みます。
        /// </summary>
        public void SetAutoHiddenLineFromSettings()
        {
            // The on/off flag defaults to true when the setting is absent, and the detailed
            // options are loaded from keys under the shown category prefix.
            bool defaultV = true;
            string defaultCategory = "AutoHiddenLine.Default";
            this.AutoHiddenLine = this.DrawingSettings.GetBoolean
                (defaultCategory, defaultV);

            AutoHiddenLineSettings settings = new AutoHiddenLineSettings();

            string category = "AutoHiddenLine.Settings.";
            settings.Load(this.DrawingSettings, category);

            this.AutoHiddenLineSettings = settings;

            return;
        }

        /// <summary>
        /// ValleLia.Entities.Drawing.Viewport:マージンが図領域の範囲を超えるような場合は図領域内に収まるよう再設定。
        /// </summary>
        public void ResetMarginRange()
        {
            // Margins that are zero or negative count as 0. If the opposite pair is wider than the
            // range, each side is cut to the range size minus the other side's original value.
            // Example: width 10, left 4 and right 8 sum to 12, so left becomes 10-8=2 and right
            // becomes 10-4=6.
            float defaultV = 0;
            float left, top, right, bottom;
            double value;

            left = ((this.marginLeft > 0) ? this.marginLeft : defaultV);
            right = ((this.marginRight > 0) ? this.marginRight : defaultV);

            value = ((double)(right) + (left));

            if (this.range.Width < (value))
            {
                // A margin larger than the whole range makes the other side negative, and that
                // side is then clamped to 0. Example: width 10, left 12 and right 3 give left 7
                // and right 0.
                float min = (float)((double)this.range.Width - (right));
                float max = (float)((double)this.range.Width - (left));

                left = ((min > 0) ? min : defaultV);
                right = ((max > 0) ? max : defaultV);
            }

            top = ((this.marginTop > 0) ? this.marginTop : defaultV);
            bottom = ((this.marginBottom > 0) ? this.marginBottom : defaultV);

            value = ((double)(top) + (bottom));

            // The vertical pass uses the same rule as the horizontal one, with top paired against
            // bottom and the range height.
            if (this.range.Height < (value))
            {
                float min = (float)((double)this.range.Height - (bottom));
                float max = (float)((double)this.range.Height - (top));

                top = ((min > 0) ? min : defaultV);
                bottom = ((max > 0) ? max : defaultV);
            }

            // The results are written through the public properties rather than the fields, so
            // whatever the setters do also happens here.
            this.MarginLeft = (left);
            this.MarginTop = (top);
            this.MarginRight = (right);
            this.MarginBottom = (bottom);

            return;
        }

        /// <summary>
        /// ValleLia.Entities.Drawing.Viewport:ビューポート長方形に範囲指定された図心が原点となるようにオフセット設定。
        /// </summary>
        /// <param name="range">フィットする図形の領域。</param>
        /// <param name="maxScale">図面縮尺の最大値。0以下の場合は無視されます。</param>
        /// <param name="revise">端数整理する場合は true。</param>
        public void Fit(RectangleF range, double maxScale, bool revise)
        {
            // The fit is skipped only when both dimensions are near zero. When one of them is
            // zero, its ratio divides by zero and becomes infinite, and Math.Min then picks the
            // finite ratio.
            bool enough = !((Calc.IsNearZero(range.Width))
                && (Calc.IsNearZero(range.Height)));

            if(enough)
            {
                double minScale = 0.0001;
                double rangeScale;

                Point rangeCenter = new Point(range.X + range.Width * 0.5,
                    range.Y + range.Height * 0.5, 0);

                Point vportCenter = new Point(this.RangeX + this.RangeWidth * 0.5,
                    this.RangeY + this.RangeHeight * 0.5, 0);

                // Each ratio compares the viewport size with the region size, and the smaller one
                // is used so that the whole region fits on both axes. Example: a 200x100 viewport
                // and a 400x100 region give ratios of 0.5 and 1, so at is 0.5 and the new scale is
                // Scale*0.5.
                float heightScale = (float)(this.RangeHeight / range.Height);
                float widthScale = (float)(this.RangeWidth / range.Width);

                double at = System.Math.Min(widthScale, heightScale);
                rangeScale = this.Scale * at;

                // A scale below 1/10000, or an infinite or NaN one, such as when Scale is 0, is
                // reported to the user, and the method returns with scale and offset unchanged.
                if ((System.Math.Abs((rangeScale)) < (minScale))
                    || double.IsInfinity(rangeScale) || double.IsNaN(rangeScale))
                {
                    Application.Message.Error("1/10000以下の縮尺になる図面はフィットできません。");
                    GC.KeepAlive(this);
                    return;
                }

                // When a positive cap is given, the scale is limited to it, and at is recomputed
                // so that it stays the ratio of the new scale to the old one.
                if(maxScale > 0)
                {
                    if(rangeScale > maxScale)
                    {
                        rangeScale = maxScale;
                        at = maxScale / this.Scale;
                    }
                }

                // Rounding works on the denominator. It is 1/scale rounded up to a whole number,
                // then replaced by the first entry of the ScaleDenominator list, in list order,
                // that is not smaller. Example: scale 0.5 gives 2, and that becomes the first
                // listed value of 2 or more.
                if(revise)
                {
                    double denominator = Calc.RoundUp(1 / (rangeScale), 0);
                    bool found = false;

                    ValueList denominators = Application.ValueLists["ScaleDenominator"];

                    if (!((object)denominators == null))
                    {
                        for (int index = 0; index < denominators.Count; index++)
                        {
                            double candidate = StringConvert.ToDouble(denominators.get_ValueOfIndex(index));

                            if (denominator <= candidate)
                            {
                                denominator = candidate;
                                found = true;
                                break;
                            }
                        }
                    }

                    // When no list entry is large enough, or the list is absent, the denominator
                    // is rounded up again with a digit argument of -2 instead.
                    if (!found)
                    {
                        denominator = Calc.RoundUp(denominator, -2);
                    }

                    // The scale is rebuilt from the chosen denominator, so at changes as well, and
                    // the centre scaling below uses the rounded ratio.
                    rangeScale = 1 / (denominator);
                    at = (rangeScale) / this.Scale;
                }

                // The region centre is multiplied by at, the ratio of new to old scale, so it
                // moves to where it lies at the new scale. The offset is then the shift that
                // places that point on the viewport's centre.
                rangeCenter.op_MultiplicationAssignment(at);
                this.Scale = rangeScale;

                Point offset = vportCenter - rangeCenter;
                this.Offset = offset;
            }

            // GC.KeepAlive keeps this object reachable up to this point, after the database calls
            // above.
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// ValleLia.Entities.Drawing.Viewport:ビューポート長方形に範囲指定された図心が原点となるようにオフセット設定。
        /// </summary>
        /// <param name="range">フィットする図形の領域。</param>
        /// <param name="revise">端数整理する場合は true。</param>
        public void Fit(RectangleF range, bool revise)
        {
            // A cap of 0 means no maximum scale, since the three-argument overload applies the cap
            // only when it is positive.
            this.Fit(range, 0, revise);
        }


        /// <summary>
        /// ValleLia.Entities.Drawing.Viewport:図枠内の中央が原点となるようにオフセット設定。
        /// </summary>
        /// <param name="revise">端数整理する場合は true。</param>
        public void Fit(bool revise)
        {
            // The region comes from the database viewport, and scrolling is started on it before
            // GetFitRange is asked for the range. Nothing changes when that viewport is missing or
            // when GetFitRange returns false.
            ValleLia.Drawing.Viewport vport = this.Database.Viewports[this.ID];

            if (!(vport == null))
            {
                this.Database.StartViewportScroll(vport, false);
                RectangleF range = new RectangleF();
                bool fit = vport.GetFitRange(0, 0, ref range);

                if (fit)
                {
                    this.Fit(range, revise);
                }
            }
        }

        /// <summary>
        /// ValleLia.Entities.Drawing.Viewport:最前面？
        /// </summary>
        /// <returns>最前面の場合 true</returns>
        public bool IsFront()
        {
            // The layout's ViewportList is ordered front first, so the front viewport is the one
            // at index 0. A missing layout or an empty list gives false.
            ValleLia.Drawing.Layout layout = this.Database.Layouts[this.LayoutID];

            if (!(layout == null))
            {
                if((layout.ViewportList.Count > 0)
                    && (layout.ViewportList[0].ID == this.ID))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ValleLia.Entities.Drawing.Viewport:最背面？
        /// </summary>
        /// <returns>最背面の場合 true</returns>
        public bool IsBack()
        {
            // The back viewport is the last entry of the same front-first list.
            ValleLia.Drawing.Layout layout = this.Database.Layouts[this.LayoutID];

            if (!(layout == null))
            {
                if (layout.ViewportList.Count > 0)
                {
                    int last = layout.ViewportList.Count - 1;

                    if ((layout.ViewportList[last].ID == this.ID))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// ValleLia.Entities.Drawing.Viewport:最前面に持ってくる。
        /// </summary>
        public void ToFront()
        {
            ValleLia.Drawing.Layout layout = this.Database.Layouts[this.LayoutID];

            if (layout == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // Nothing is done when the layout is missing, when it has fewer than two viewports, or
            // when this viewport is already at index 0.
            ValleLia.Drawing.Viewport[] vports = layout.ViewportList.List.ToArray();

            if (vports.Length < 2)
            {
                GC.KeepAlive(this);
                return;
            }

            if (vports[0].ID == this.ID)
            {
                GC.KeepAlive(this);
                return;
            }

            // A higher SortNo means nearer the front. This viewport gets the count and the others
            // get count-1 downward in their current order. Example: with [A, B, C] and C brought
            // forward, C is 3, A is 2 and B is 1.
            this.SortNo = vports.Length;

            int viewportCount = vports.Length;
            int sortNo = viewportCount - 1;
            int index = 0;

            if (0 < viewportCount)
            {
                do
                {
                    // List entries whose entity cannot be found, or is not a viewport, are skipped
                    // without using up a number.
                    ValleLia.Entities.Drawing.Viewport vp = base.FindEntity(vports[index].ID) as ValleLia.Entities.Drawing.Viewport;

                    if(! ((vp == null) || (vp.ID == this.ID)))
                    {
                        vp.SortNo = sortNo;
                        sortNo--;
                    }

                    ++index;

                } while (index < vports.Length);
            }

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// ValleLia.Entities.Drawing.Viewport:最背面に移動？
        /// </summary>
        public void ToBack()
        {
            int viewportCount;
            ValleLia.Drawing.Layout layout = this.Database.Layouts[this.LayoutID];

            if (layout == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // The early exits mirror ToFront, but the test is whether this viewport is already
            // last in the list.
            ValleLia.Drawing.Viewport[] vports = layout.ViewportList.List.ToArray();
            viewportCount = vports.Length;

            if (viewportCount < 2)
            {
                GC.KeepAlive(this);
                return;
            }

            if (vports[viewportCount - 1].ID == this.ID)
            {
                GC.KeepAlive(this);
                return;
            }

            // This viewport gets 1, the lowest number. The others keep their relative order,
            // numbered from the count downward. Example: with [A, B, C] and A sent back, B is 3, C
            // is 2 and A is 1.
            this.SortNo = 1;

            viewportCount = vports.Length;

            int sortNo = viewportCount;
            int index = 0;

            if (0 < viewportCount)
            {
                do
                {
                    ValleLia.Entities.Drawing.Viewport vp = base.FindEntity(vports[index].ID) as ValleLia.Entities.Drawing.Viewport;

                    if(! ((vp == null) || (vp.ID == this.ID)))
                    {
                        vp.SortNo = sortNo;
                        sortNo--;
                    }

                    ++index;

                } while (index < vports.Length);
            }

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// ValleLia.Entities.Drawing.Viewport:ユーザー指定角度をさらに指定方向へ回転させる。
        /// </summary>
        /// <param name="rotate">ラジアン角</param>
        /// <param name="range">描画範囲</param>
        /// <returns>表示ID</returns>
        public UInt32Collection GetDrawEntityIDs(double rotate, RectangleF range)
        {
            // Returns null when there is no database viewport. Otherwise the view is rotated by
            // rotate on top of the current angle, and the origin and scroll offsets are zeroed
            // only while the IDs are collected.
            ValleLia.Drawing.Viewport vport = this.Database.Viewports[this.ID];

            if(vport == null) 
            {
                GC.KeepAlive(this);
                return null;
            }


            // The scroll offset is saved before it is cleared, because nothing else holds it. View
            // and origin are restored afterwards from this entity's own view and offset fields.
            Point scrollOffset = vport.ScrollOffset;

            ValleLia.Math.View view = vport.View;
            view.Rotate = view.Rotate + rotate;
            vport.View = view;

            Point offset = Point.Empty;
            vport.OriginOffset = offset;

            Point zero = Point.Empty;
            vport.ScrollOffset = zero;

            // This query is the only call that sees the temporary rotation and the zeroed offsets.
            // Everything after it puts the database viewport back into its earlier state.
            UInt32Collection ids = base.Database.GetDrawEntityIDs(vport, range);

            vport.View = this.view;

            ref Point originRef = ref vport.OriginOffset;
            originRef = this.offset;

            vport.ScrollOffset = scrollOffset;

            return ids;
        }

        public RectangleF GetRange(ValleLia.Math.View view, double scale
            , UInt32Collection entityIDs)
        {
            ValleLia.Drawing.Viewport vport = this.Database.Viewports[this.ID];

            if (vport == null)
            {
                // A negative width and height mark the result as empty when no database viewport
                // exists.
                RectangleF emptyRange = new RectangleF(0, 0, -1, -1);

                GC.KeepAlive(this);
                return emptyRange;
            }

            // Every database entity except the requested ones goes into the hide list, so the draw
            // range measures only entityIDs. IDs in entityIDs that are not in the database are
            // removed harmlessly.
            UInt32Collection allIDs = Database.GetEntityIDs();

            foreach (uint id in entityIDs)
            {
                allIDs.Remove(id);
            }

            // The hide list, viewport names, scroll offset and name are saved before being
            // overridden. View, scale and origin are restored from this entity's fields instead.
            UInt32Collection hideID = vport.HideEntityIDs;
            string[] names = vport.ViewportNames;

            Point scrollOffset = vport.ScrollOffset;

            vport.View = view;
            vport.Scale = scale;
            Point originRef = Point.Empty;
            vport.OriginOffset = originRef;

            Point zero = Point.Empty;
            vport.ScrollOffset = zero;

            // Name and ViewportNames are cleared only for the measurement, so the range is taken
            // without the viewport's usual name settings.
            vport.Name = "";
            vport.HideEntityIDs = allIDs;
            vport.ViewportNames = null;

            RectangleF range = base.Database.GetDrawRange(vport, true);

            vport.View = this.view;
            vport.Scale = this.scale;

            ref Point offsetRef = ref vport.OriginOffset;
            offsetRef = this.offset;

            vport.ScrollOffset = scrollOffset;
            vport.Name = this.name;
            vport.HideEntityIDs = hideID;
            vport.ViewportNames = names;

            return range;
        }

        public void UpdateFromDatabase()
        {
            // A backup is taken before the members are refreshed from the database. The NoBackup
            // variant below performs the same refresh without it.
            base.Backup();

            this.UpdateMember();
            return;
        }


        public void UpdateFromDatabaseNoBackup()
        {
            this.UpdateMember();
            return;
        }

        public void UpdateOffset()
        {
            // Nothing happens when there is no database. Otherwise the database viewport's offset
            // is copied into the entity's offset field, bypassing the Offset property, and also
            // set as the origin offset. The scroll offset is then zeroed, so the view is no longer
            // scrolled away from that offset.
            if (!(this.Database == null))
            {
                ValleLia.Drawing.Viewport vport = this.Database.Viewports[this.ID];

                if (vport == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                Point offset = vport.Offset;

                this.offset = offset;

                ref Point originRef = ref vport.OriginOffset;
                originRef = offset;

                Point zero = Point.Empty;
                vport.ScrollOffset = zero;

                GC.KeepAlive(this);
                return;
            }
        }

        /// <summary>
        /// ValleLia.Entities.Drawing.Viewport:レイアウト名に依存するプロパティ変更時に呼び出し。
        /// </summary>
        public void UpdateNameDependOnLayout()
        {
            // The members are refreshed first and the backup is taken after the refresh. The name
            // then comes from the layout, and the name and title are pushed to the database
            // viewport. That viewport is flagged to rebuild its draw entities, and its layout is
            // marked for redraw.
            this.UpdateMember();
            base.Backup();

            ValleLia.Drawing.Layout layout = 
                this.Database.Layouts[this.layoutID];

            if (!(layout == null))
            {
                this.name = layout.Name;
            }

            ValleLia.Drawing.Viewport vport = 
                this.Database.Viewports[this.ID];

            if (!(vport == null))
            {
                vport.Name = this.name;
                vport.Title = this.Title;
                vport.UpdateDrawEntity = true;

                this.Database.SetRedrawLayout(this.LayoutID);
            }

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// ValleLia.Entities.Drawing.Viewport:枠線のプリミティブを取得。
        /// </summary>
        /// <returns>枠線のプリミティブ</returns>
        public PrimitiveList GetFramePrimitives()
        {
            // The list is empty unless the frame or the name label is enabled. When both are off,
            // an empty PrimitiveList is returned.
            PrimitiveList primitives = new PrimitiveList();

            if (this.EnablePrint)
            {
                Point2DArrayArray edges = new Point2DArrayArray();
                Point2DArrayArray points = new Point2DArrayArray();
                List<RectangleF> hollowRangeList = this.hollowRangeList;
                
                // A non-null hollow list is turned into closed outlines that go around the hollow
                // areas. When that yields no outline, the plain frame rectangle is used instead.
                if(!(hollowRangeList == null))
                {
                    ValleLia.Drawing.Viewport.CreateHollowEdgePoints(this.range, hollowRangeList, points, edges);
                }

                if (points.Count > 0)
                {
                    foreach (Point2DArray point in points)
                    {
                        // Each outline becomes a closed polyline drawn with the frame's pen
                        // colour, pattern and width.
                        ValleLia.Primitives.Polyline polyline = new ValleLia.Primitives.Polyline();

                        polyline.SetPenColor(this.FramePenColor);
                        polyline.SetPenPattern(this.FramePenPattern);
                        polyline.SetPenWidth(this.FramePenWidth);

                        polyline.Closed = true;
                        polyline.Points.Add(point.GetPointArray());
                        primitives.Add(polyline);
                    }
                }
                else
                {
                    ValleLia.Primitives.Rectangle frame = this.GetFrameRectPrimitive();
                    primitives.Add(frame);
                }
            }

            if (this.EnableViewportNamePrint)
            {
                // The text setting is built from the current Name and Scale. The label has a
                // background and lies flat in the XY plane, running along X.
                ValleLia.Drawing.Text.Setting setting = this.printViewportNameData2.GetTextSetting(Name, Scale);

                ValleLia.Primitives.Text text = new ValleLia.Primitives.Text();
                
                text.Setting = setting;
                text.PenColor = this.ViewportNameColor;
                text.Decoration = this.ViewportNameDecoration;
                text.Background = true;
                text.Normal = Point.ZVector;
                text.Vector = Point.XVector;

                ValleLia.Primitives.Rectangle frame = this.GetFrameRectPrimitive();

                // As used here, frame edge 0 is bottom-right, 1 is bottom-left, 2 is top-left and
                // 3 is top-right. The margin moves the label outward vertically and inward
                // horizontally. Example: a LeftBottom corner at (0,0) with margin 2 gives (2,-2).
                if (this.ViewportNamePosition == TextAlignment.LeftBottom)
                {
                    Point edge = frame.Shape.Edges[1];
                    text.Point = edge;
                    text.Point.X = this.ViewportNameMargin + text.Point.X;
                    text.Point.Y = text.Point.Y - this.ViewportNameMargin;
                }
                else if (this.ViewportNamePosition == TextAlignment.Bottom)
                {
                    Point edge1 = frame.Shape.Edges[0];
                    Point edge2 = frame.Shape.Edges[1];
                    Point edge = (edge1 + edge2) / 2;
                    text.Point = edge;
                    text.Point.Y = text.Point.Y - this.ViewportNameMargin;
                }
                else if (this.ViewportNamePosition == TextAlignment.RightBottom)
                {
                    Point edge = frame.Shape.Edges[0];
                    text.Point = edge;
                    text.Point.X = text.Point.X - this.ViewportNameMargin;
                    text.Point.Y = text.Point.Y - this.ViewportNameMargin;
                }
                else if (this.ViewportNamePosition == TextAlignment.LeftTop)
                {
                    Point edge = frame.Shape.Edges[2];
                    text.Point = edge;
                    text.Point.X = this.ViewportNameMargin + text.Point.X;
                    text.Point.Y = this.ViewportNameMargin + text.Point.Y;
                }
                else if (this.ViewportNamePosition == TextAlignment.Top)
                {
                    Point edge1 = frame.Shape.Edges[2];
                    Point edge2 = frame.Shape.Edges[3];
                    Point edge = (edge1 + edge2) / 2;
                    text.Point = edge;
                    text.Point.Y = this.ViewportNameMargin + text.Point.Y;
                }
                else if (this.ViewportNamePosition == TextAlignment.RightTop)
                {
                    Point edge = frame.Shape.Edges[3];
                    text.Point = edge;
                    text.Point.X = text.Point.X - this.ViewportNameMargin;
                    text.Point.Y = this.ViewportNameMargin + text.Point.Y;
                }

                // An alignment not matched above leaves the text point at its default, and the
                // label is still added.
                primitives.Add(text);
            }

            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// ValleLia.Entities.Drawing.Viewport:オフセットを保存。
        /// </summary>
        public void SaveOffsetByCurrentScrollPosition()
        {
            if (!(this.Database == null))
            {
                // The database viewport's current offset is applied through the Offset property.
                // The field value that results is then stored as the saved offset, which
                // ResetOffset uses later.
                ValleLia.Drawing.Viewport vport = this.Database.Viewports[this.ID];

                if (vport == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                Point offsetidou = vport.Offset;
                this.Offset = offsetidou;

                ref Point original = ref this.savedOffset;
                original = this.offset;
                this.hasSavedOffset = true;
            }
        }

        /// <summary>
        /// ValleLia.Entities.Drawing.Viewport:オフセットを保存しているオフセットにリセット。
        /// </summary>
        public void ResetOffset()
        {
            // With a saved offset, that offset is restored. Without one, the current database
            // offset is adopted and saved, so the first call acts as a save.
            if (this.hasSavedOffset)
            {
                this.Offset = this.savedOffset; 
                return;
            }

            this.SaveOffsetByCurrentScrollPosition();
            return;
        }

        /// <summary>
        /// ValleLia.Entities.Drawing.Viewport:枠縁？
        /// </summary>
        /// <param name="offsetx">枠縁の図形領域をオフセットするX方向の量。</param>
        /// <param name="offsety">枠縁の図形領域をオフセットするY方向の量。</param>
        public void OffsetViewportHollowEdges(float offsetx, float offsety)
        {
            // Each hollow rectangle is moved by the given amounts. The addition is done in double
            // before converting back to float. A new list is assigned through the property.
            List<RectangleF> edges = new List<RectangleF>();

            foreach (RectangleF range in this.HollowRangeList)
            {
                RectangleF edge = range;
                edge.X = (float)((double)edge.X + (double)offsetx);
                edge.Y = (float)((double)edge.Y + (double)offsety);
                edges.Add(edge);
            }

            this.HollowRangeList = edges;
        }

        /// <summary>
        /// ValleLia.Entities.Drawing.Viewport:テンプレート図面に展開する際に図面枠回転の場合90度回転。
        /// </summary>
        /// <param name="angle">図枠角度</param>
        public void Rotate90ViewportHollowEdges(double angle)
        {
            // Only exactly 90, -90 or 180 change anything, and for any other angle the hollow list
            // is left as it is.
            if (angle == 90d || angle == -90d || angle == 180d)
            {
                Matrix matrix = Matrix.RotationZ(angle);
                
                // The rotation centre is the centre of the viewport range, so the hollows turn
                // with the frame around its middle.
                Point center = new Point();
                center.X = this.range.X + this.range.Width * 0.5;
                center.Y = this.range.Y + this.range.Height * 0.5;
                center.Z = 0;

                List<RectangleF> hollows = new List<RectangleF>();

                foreach (RectangleF r in this.HollowRangeList)
                {
                    ValleLia.Math.Rectangle temp = new ValleLia.Math.Rectangle(r);
                    // Each rectangle is moved so the centre sits at the origin, rotated, and then
                    // moved back.
                    Point moveselectpointidou = -center;   
                    temp.Move(moveselectpointidou);
                    temp.Rotate(matrix);
                    temp.Move(center);

                    // An axis-aligned rectangle is rebuilt around the rotated centre. Width and
                    // height are swapped when the rotated direction is no longer parallel to X, as
                    // after a 90-degree turn.
                    ValleLia.Math.Rectangle rotated = new ValleLia.Math.Rectangle();
                    rotated.Center = temp.Center;
                    rotated.Normal = Point.ZVector;
                    rotated.Vector = Point.XVector;

                    if (Point.XVector.IsParallelXY(temp.Vector))
                    {
                        rotated.Width = temp.Width;
                        rotated.Height = temp.Height;
                    }
                    else
                    {
                        rotated.Width = temp.Height;
                        rotated.Height = temp.Width;
                    }

                    Point point0 = rotated.get_Edge(2);
                    Point point2 = rotated.get_Edge(2);

                    // The resulting RectangleF takes its position from edge 2 of the rebuilt
                    // rectangle, with the rebuilt width and height.
                    RectangleF range = new RectangleF((float)point2.X, (float)point0.Y
                        , (float)rotated.Width, (float)rotated.Height);
   
                    hollows.Add(range);
                }

                this.HollowRangeList = hollows;
            }
        }

        /// <summary>
        /// ValleLia.Entities.Drawing.Viewport:基本情報をコピー。
        /// </summary>
        /// <param name="srcViewport">コピーするビューポート</param>
        public void CopyBasicData(Viewport srcViewport)
        {
            // 名前、尺度、ビューポートの向きコピー
            if (srcViewport.DependOnLayout)
            {
                // A viewport that depends on its layout gets an empty name, because its name comes
                // from the layout.
                this.Name = "";
            }
            else
            {
                this.Name = srcViewport.Name;
            }

            this.Scale = srcViewport.Scale;
            this.View = srcViewport.View;

            // 基準位置とマージンコピー
            this.BaseAlignment = srcViewport.BaseAlignment;
            this.MarginLeft = srcViewport.MarginLeft;
            this.MarginTop = srcViewport.MarginTop;
            this.MarginRight = srcViewport.MarginRight;
            this.MarginBottom = srcViewport.MarginBottom;

            // 不可視線消去形状、グリッドコピー
            this.NonBackground = srcViewport.NonBackground;
            this.AutoHiddenLine = srcViewport.AutoHiddenLine;
            this.AutoHiddenLineSettings = srcViewport.AutoHiddenLineSettings;
            this.EnabledGrid = srcViewport.EnabledGrid;
            this.GridPitchPaperMode = srcViewport.GridPitchPaperMode;
            this.GridPitch = srcViewport.GridPitch;

            // The grid origin is copied through a local before it is assigned.
            Point origin = srcViewport.GridOrigin;
            this.GridOrigin = origin;

            // 平面図タイプコピー
            this.EnabledPlanBasePoint = srcViewport.EnabledPlanBasePoint;
            this.EnabledFloorHeightLine = srcViewport.EnabledFloorHeightLine;
            this.ReferenceViewportNames = srcViewport.ReferenceViewportNames;

            // レイヤーマスク、クリッピング状態コピー
            this.LayerMask = srcViewport.LayerMask;
            this.ExternalLayerMask = srcViewport.ExternalLayerMask;
            this.ExternalGroupMask = srcViewport.ExternalGroupMask;
            this.FloorMask = srcViewport.FloorMask;
            this.ExternalFloorMask = srcViewport.ExternalFloorMask;
            this.Clip = srcViewport.Clip;

            // 表示を制御する図形コピー
            this.HideEntityIDs = srcViewport.HideEntityIDs;
            this.ShowEntityIDs = srcViewport.ShowEntityIDs;
            this.HideExternalEntityIDs = srcViewport.HideExternalEntityIDs;
            this.ShowExternalEntityIDs = srcViewport.ShowExternalEntityIDs;
            this.LayerPrintDesigns = srcViewport.LayerPrintDesigns;
            this.ExternalLayerPrintDesigns = srcViewport.ExternalLayerPrintDesigns;
            this.Lock = srcViewport.Lock;

            // 印刷設定コピー
            this.EnablePrint = srcViewport.EnablePrint;
            this.FramePenColor = srcViewport.FramePenColor;
            this.FramePenWidth = srcViewport.FramePenWidth;
            this.FramePenPattern = srcViewport.FramePenPattern;

            // ビューポート名称印刷設定コピー
            this.EnableViewportNamePrint = srcViewport.EnableViewportNamePrint;
            this.ViewportNamePrint = srcViewport.ViewportNamePrint;
            this.ViewportNamePosition = srcViewport.ViewportNamePosition;
            this.ViewportNameColor = srcViewport.ViewportNameColor;
            this.ViewportNameFontName = srcViewport.ViewportNameFontName;
            this.ViewportNameSize = srcViewport.ViewportNameSize;
            this.ViewportNameFontRatio = srcViewport.ViewportNameFontRatio;
            this.ViewportNameBold = srcViewport.ViewportNameBold;
            this.ViewportNameItalic = srcViewport.ViewportNameItalic;
            this.ViewportNameDecoration = srcViewport.ViewportNameDecoration;
            this.ViewportNameMargin = srcViewport.ViewportNameMargin;

            // 多角形クリップコピー
            this.PolygonClip = srcViewport.PolygonClip;

            // 基準角度フリー設定、用紙面補正コピー
            this.EnabledPointReviseBaseAngle = srcViewport.EnabledPointReviseBaseAngle;
            this.PointReviseBaseAngle = srcViewport.PointReviseBaseAngle;
            this.PointReviseOnPaper = srcViewport.PointReviseOnPaper;

            // 共有マスク等でビュー毎に存在がなければ作成
            this.CopyViewportInfoOfEntity(srcViewport.ID, this.ID);
        }

        /// <summary>
        /// ValleLia.Entities.Drawing.Viewport:印刷設定のインポート。
        /// </summary>
        public void ImportPrintSetting(ValleLia.Tools.SettingsProvider databaseSetting)
        {
            // Each value comes from the database settings, and the literal given with each key is
            // used when that key is absent.
            this.EnablePrint = databaseSetting.GetBoolean
                ("PrintSettingViewPort.EnablePrint", false);

            this.FramePenColor = databaseSetting.GetInt16
                ("PrintSettingViewPort.EnablePrint.Color", 7);

            this.FramePenWidth = databaseSetting.GetInt16
                ("PrintSettingViewPort.EnablePrint.PenWidth", 22);

            this.FramePenPattern = databaseSetting.GetInt16
                ("PrintSettingViewPort.EnablePrint.PenPattern", 1);

            this.EnableViewportNamePrint = databaseSetting.GetBoolean
                ("PrintSettingViewPort.EnableViewportNamePrint", false);

            this.ViewportNamePrint = databaseSetting.GetEnum<ValleLia.Drawing.ViewportNamePrintType>
                ("PrintSettingViewPort.EnableViewportNamePrint.PrintType"
                , ValleLia.Drawing.ViewportNamePrintType.ViewportNameAndScale);

            this.ViewportNameColor = databaseSetting.GetInt16
                ("PrintSettingViewPort.EnableViewportNamePrint.Color", 7);

            TextFormatSetting viewportName = new TextFormatSetting();

            // When no text format is stored under the print key, the application's default text
            // format is loaded. Its index is read first, defaulting to 0, and forms the key
            // prefix.
            if(!viewportName.Load("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.", databaseSetting))
            {
                int index = ValleLia.Application.Settings.GetInt32("Default.TextFormatSettings.Index.Text", 0);
                string prefx = "Default.TextFormatSettings.";
                string suffx = ".";
                string category = prefx + index + suffx;
                viewportName.Load(category, ValleLia.Application.Settings);
            }

            // The font family name is converted by ControlPaint before it is stored.
            this.ViewportNameFontName = ControlPaint.GetFontFamilyName(viewportName.FamilyName);
            this.ViewportNameSize = viewportName.TextSize;
            // The magnification is stored as a percentage. Example: 0.8 becomes 80.
            this.ViewportNameFontRatio = viewportName.Magnification * 100;
            this.ViewportNameBold = viewportName.Bold;
            this.ViewportNameItalic = viewportName.Italic;

            this.ViewportNamePosition = databaseSetting.GetEnum<TextAlignment>
                ("PrintSettingViewPort.EnableViewportNamePrint.Position"
                , TextAlignment.LeftBottom);

            this.ViewportNameMargin = databaseSetting.GetDouble
                ("PrintSettingViewPort.EnableViewportNamePrint.Margin", 2);

            this.ViewportNameDecoration = databaseSetting.GetEnum
                <ValleLia.Primitives.Text.DecorationType>
                ("PrintSettingViewPort.EnableViewportNamePrint.Decoration"
                , ValleLia.Primitives.Text.DecorationType.None);

            GC.KeepAlive(this);
            return;
        }
    }
}
