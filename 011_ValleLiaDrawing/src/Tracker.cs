/*
 * Represents one small clickable handle drawn over a drawing panel, placed from a logical point,
 * an alignment and an offset. Placement runs from Point through the optional Viewport to paper
 * coordinates, then through the panel to window pixels in GetLocation. GetRectangle turns that
 * location into a DPI-scaled box, which Contains, Draw and AddOffsetY all share. A tracker takes
 * part only on a panel whose nonzero LayoutID equals its own, and it stops hit-testing and drawing
 * once the space key has hidden it. A click either raises Clicked or, when Command is set, sends
 * the command text to the main form instead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ValleLia.Drawing
{
    /// <summary>トラッカーを表現するクラスです。</summary>
    public class Tracker
    {
        /// <summary>表示状態を取得または設定します。</summary>
        public bool Visible = true;

        /// <summary>使用可能性を取得または設定します。</summary>
        public bool Enabled = true;

        /// <summary>レイアウトIDを取得または設定します。</summary>
        public uint LayoutID;

        /// <summary>ビューポートを取得または設定します。</summary>
        public Viewport Viewport;

        /// <summary>点を取得または設定します。(論理座標)</summary>
        public Math.Point Point;

        /// <summary>位置合わせを取得または設定します。</summary>
        public TrackerAlignment Alignment;

        /// <summary>オフセットを取得または設定します。</summary>
        public Size Offset;

        /// <summary>タイプを取得または設定します。</summary>
        public TrackerType Type;

        /// <summary>モードを取得または設定します。</summary>
        public TrackerMode Mode;

        /// <summary>カーソル名を取得または設定します。</summary>
        public string CursorName;

        /// <summary>名前を取得または設定します。</summary>
        public string Name;

        /// <summary>ダブルクリックの有効性を取得または設定します。</summary>
        public bool EnabledDoubleClick;

        /// <summary>縁の色番号を取得または設定します。</summary>
        public Tools.SystemColorNo EdgeColorNo = Tools.SystemColorNo.TrackerEdge;

        /// <summary>クライアントの色番号を取得または設定します。</summary>
        public Tools.SystemColorNo ClientColorNo = Tools.SystemColorNo.TrackerClient;

        /// <summary>ツールチップ文字列を取得または設定します。</summary>
        public string ToolTipText;

        /// <summary>コマンドを取得または設定します。</summary>
        public string Command;

        /// <summary>モジュールで使用する状態でしょうか。</summary>
        public bool UseInModule;

        /// <summary>空白キーによる機能の停止が有効でしょうか。</summary>
        public bool EnabledHiddenBySpaceKey = true;

        /// <summary>スペースキーによって機能の非表示でしょうか。</summary>
        public bool HiddenBySpaceKey;

        /// <summary>クリック時のイベントを設定または解除します。</summary>
        public event TrackerEventHandler Clicked;

        /// <summary>紙面のコマンド位置を取得します。</summary>
        public PointF PaperPoint
        {
            get
            {
                Viewport viewport = Viewport;
                // Without a viewport the logical point is used unchanged as the paper point;
                // otherwise the viewport maps it to paper coordinates.
                if (viewport == null)
                    return (PointF)Point;
                Math.Point paperPoint = viewport.PointToPaper(Point);
                PointF result = (PointF)paperPoint;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>フルサイズです。</summary>
        public virtual bool FullSize => false;

        /// <summary>コマンドを設定します。</summary>
        public virtual void SetCommand(string cmd, string arg)
        {
            // Command holds the command and its argument joined by a bar, e.g. SetCommand("Move",
            // "1") stores "Move|1"; OnClicked later hands this whole string to the main form.
            Command = cmd + "|" + arg;
            // The tooltip takes the explanation of the command registered under cmd; when none is
            // found, ToolTipText keeps its earlier value.
            Tools.CommandInfo info = Application.CommandInfos[cmd];
            if (info != null)
            {
                ToolTipText = info.Explanation;
            }
        }

        /// <summary>相対位置を訂正する回転座標をセットします。</summary>
        public void SetOffset(int x, int y, double angle, bool revise)
        {
            Math.Point offset = new Math.Point(x, y, 0);
            // With revise set, the angle is normalized by Revise360, and angles above 105 and up
            // to 285 are turned half a circle, so for example 200 becomes 20 and 285 becomes 105.
            if (revise)
            {
                angle = Math.Angle.Revise360(angle);
                if (angle > 105 && angle <= 285)
                    angle -= 180;
            }
            // The offset vector is rotated about Z and rounded to whole units before being cast to
            // int.
            offset.RotateZ(angle);
            offset.Round(0);
            Offset.Width = (int)offset.X;
            // Y is stored negated, so a positive rotated Y moves the tracker upward once
            // GetRectangle adds Offset to the window location, where Y grows downward.
            Offset.Height = (int)-offset.Y;
            GC.KeepAlive(this);
        }

        /// <summary>重なり防止の相対位置を訂正するセットします。</summary>
        public void AddOffsetY(DrawingPanel drawingPanel, Trackers trackers)
        {
            // Repeats until a full pass over trackers finds no overlap: each hit grows the offset
            // and restarts the scan from the first tracker with the moved rectangle, so the
            // tracker only ever moves down.
            bool moved = true;
            while (moved)
            {
                moved = false;
                Rectangle rectangle = GetRectangle(drawingPanel);
                foreach (Tracker tracker in trackers.List)
                {
                    Rectangle r = tracker.GetRectangle(drawingPanel);
                    if (rectangle.IntersectsWith(r))
                    {
                        // Overlap is measured in device pixels and converted back to logical units
                        // because GetRectangle scales Offset to device pixels; e.g. Top 100 and
                        // r.Bottom 110 give 10, which at a scale where ToLogical keeps 10 raises
                        // Offset.Height by 11 and puts the top just below r.
                        int y = Application.DpiHelper.ToLogical(r.Bottom - rectangle.Top);
                        Offset.Height += (y + 1);
                        moved = true;
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>クリック時のイベントを発生させます。</summary>
        protected void RaiseClicked(Tracker sender, TrackerEventArgs e)
        {
            // Lets derived classes raise Clicked, which as an event can only be invoked from this
            // class; nothing happens when no handler is attached.
            Clicked?.Invoke(sender, e);
        }

        #region コマンドのイベント処理をするメソッド

        /// <summary>矩形領域に完全に含まれるかを取得します。</summary>
        public virtual bool Contains(DrawingPanel drawingPanel, Rectangle range)
        {
            bool result;
            // A tracker qualifies only on a panel with a nonzero LayoutID equal to its own, and
            // only while it is visible, enabled and not hidden by the space key; every other case
            // returns false.
            if (drawingPanel.LayoutID != 0 && drawingPanel.LayoutID == LayoutID)
            {
                if (!HiddenBySpaceKey && Visible && Enabled)
                {
                    // With a viewport, a tracker whose paper point lies outside the viewport clip
                    // range cannot be selected, even if its box is inside range.
                    if (Viewport != null)
                    {
                        PointF paperPoint = GetPaperPoint(drawingPanel);
                        if (!Viewport.ContainsClipRange(paperPoint))
                            return false;
                    }
                    Rectangle rectangle = GetRectangle(drawingPanel);
                    // The whole box must lie within range, so a selection rectangle that only
                    // partly covers the handle does not pick it.
                    result = range.Contains(rectangle);
                    GC.KeepAlive(this);
                    return result;
                }
            }
            return false;
        }

        /// <summary>ウィンドウの座標位置を含むかを取得します。</summary>
        public virtual bool Contains(DrawingPanel drawingPanel, Point point)
        {
            bool result;
            // Same gating as the range overload; only the final test differs, checking the window
            // point against the tracker's box.
            if (drawingPanel.LayoutID != 0 && drawingPanel.LayoutID == LayoutID)
            {
                if (!HiddenBySpaceKey && Visible && Enabled)
                {
                    if (Viewport != null)
                    {
                        PointF paperPoint = GetPaperPoint(drawingPanel);
                        if (!Viewport.ContainsClipRange(paperPoint))
                            return false;
                    }
                    Rectangle rectangle = GetRectangle(drawingPanel);
                    result = rectangle.Contains(point);
                    GC.KeepAlive(this);
                    return result;
                }
            }
            return false;
        }

        /// <summary>マウスの移動を調べます。</summary>
        public virtual void MouseMove(DrawingPanel drawingPanel, Point mousePoint)
        {
            ShowToolTip(drawingPanel);
        }

        /// <summary>マウスの押下を調べます。</summary>
        public virtual void MouseDown(DrawingPanel drawingPanel, Point mousePoint)
        {
            // Hides the tooltip first, then handles the click through OnClicked, which either
            // raises Clicked or sends Command.
            HideToolTip(drawingPanel);
            OnClicked(drawingPanel);
        }

        /// <summary>マウスの解除を調べます。</summary>
        public virtual void MouseUp(DrawingPanel drawingPanel, Point mousePoint)
        {
        }

        /// <summary>マウスが入ってきたかを調べます。</summary>
        public virtual void MouseEnter(DrawingPanel drawingPanel)
        {
            ShowToolTip(drawingPanel);
        }

        /// <summary>マウスが出て行ったかを調べます。</summary>
        public virtual void MouseLeave(DrawingPanel drawingPanel)
        {
            HideToolTip(drawingPanel);
        }

        /// <summary>クリック時のカーソルを設定します。</summary>
        public virtual void SetCursor(DrawingPanel drawingPanel)
        {
            string name;
            // A null or empty CursorName falls back to the cursor registered as "Default".
            if (!string.IsNullOrEmpty(CursorName))
            {
                name = CursorName;
                drawingPanel.Cursor = Application.Cursors[name];
            }
            else
            {
                name = "Default";
                drawingPanel.Cursor = Application.Cursors[name];
            }
            GC.KeepAlive(this);
        }

        /// <summary>空白キーが押されたかを処理します。</summary>
        /// <returns>非表示でしょうか。</returns>
        public virtual bool SpaceKeyDown()
        {
            // Returns true only on the press that hides the tracker; further presses return false
            // until Trackers.ResetHiddenBySpaceKey clears the flag, and a tracker with
            // EnabledHiddenBySpaceKey false is never hidden this way.
            if (EnabledHiddenBySpaceKey && !HiddenBySpaceKey)
            {
                HiddenBySpaceKey = true;
                return true;
            }
            return false;
        }

        /// <summary>トラッカーを描画します。</summary>
        public virtual void Draw(DrawingPanel drawingPanel, Graphics graphics)
        {
            // Uses the same layout, space-key and viewport clip checks as Contains but does not
            // require Enabled, so a disabled tracker is still drawn although it cannot be hit.
            if (drawingPanel.LayoutID != 0 && drawingPanel.LayoutID == LayoutID)
            {
                if (!HiddenBySpaceKey && Visible)
                {
                    if (Viewport != null)
                    {
                        PointF paperPoint = GetPaperPoint(drawingPanel);
                        if (!Viewport.ContainsClipRange(paperPoint))
                            return;
                    }
                    // The pen is one logical pixel wide scaled to device pixels; both colors come
                    // from the application's system color table by number.
                    Pen pen = new Pen(Application.SystemColors[EdgeColorNo], Application.DpiHelper.ToDevice(1));
                    SolidBrush solidBrush = new SolidBrush(Application.SystemColors[ClientColorNo]);
                    Rectangle rectangle = GetRectangle(drawingPanel);
                    // The outline rectangle is one pixel smaller because GDI+ outlines cover width
                    // plus one pixels; e.g. a 9 by 9 box at x 96 is filled over x 96 to 104 and
                    // outlined over the same pixels.
                    Rectangle rectangle2 = rectangle;
                    rectangle2.Width--;
                    rectangle2.Height--;
                    try
                    {
                        if (Type == TrackerType.Circle)
                        {
                            // For circles the fill rectangle is shrunk as well, so the filled and
                            // outlined ellipses share the same bounds.
                            rectangle.Width--;
                            rectangle.Height--;
                            graphics.FillEllipse(solidBrush, rectangle);
                            graphics.DrawEllipse(pen, rectangle2);
                        }
                        else
                        {
                            graphics.FillRectangle(solidBrush, rectangle);
                            graphics.DrawRectangle(pen, rectangle2);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Exceptions from the drawing calls are swallowed, and the brush and pen are
                    // disposed after the try block in either case.
                    solidBrush?.Dispose();
                    pen?.Dispose();
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>描画位置を取得します。(紙面の座標位置)</summary>
        public virtual PointF GetPaperPoint(DrawingPanel drawingPanel)
        {
            // The base tracker's paper point does not depend on the panel; overrides can compute
            // it from the panel instead.
            return PaperPoint;
        }

        /// <summary>描画位置を取得します。</summary>
        public virtual Point GetLocation(DrawingPanel drawingPanel)
        {
            // The panel maps the paper point to window pixels; Alignment and Offset are not
            // applied here but in GetRectangle.
            PointF paperPoint = PaperPoint;
            Point result = drawingPanel.PointToWindow(paperPoint);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>描画の幅と高さを取得します。</summary>
        public virtual Size GetSize(DrawingPanel drawingPanel)
        {
            // Handles are 9 by 9 logical pixels, scaled to device pixels for the current DPI.
            Size result = new Size(9, 9);
            result = Application.DpiHelper.ToDevice(result);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>範囲を取得します。</summary>
        public virtual Rectangle GetRectangle(DrawingPanel drawingPanel)
        {
            Size size = GetSize(drawingPanel);
            Point location = GetLocation(drawingPanel);
            // Alignment picks which part of the box sits on the location: Center, Top and Bottom
            // shift X by half the width, Center, Left and Right shift Y by half the height, the
            // Right variants shift by the full width and the Bottom variants by the full height. A
            // 9 by 9 Center box at (100, 50) starts at (96, 46), since 9 / 2 is 4.
            if (Alignment == TrackerAlignment.Center || Alignment == TrackerAlignment.Top || Alignment == TrackerAlignment.Bottom)
            {
                int halfWidth = size.Width / 2;
                location.X -= halfWidth;
            }
            if (Alignment == TrackerAlignment.Center || Alignment == TrackerAlignment.Left || Alignment == TrackerAlignment.Right)
            {
                int halfHeight = size.Height / 2;
                location.Y -= halfHeight;
            }
            if (Alignment == TrackerAlignment.Right || Alignment == TrackerAlignment.RightTop || Alignment == TrackerAlignment.RightBottom)
            {
                location.X -= size.Width;
            }
            if (Alignment == TrackerAlignment.Bottom || Alignment == TrackerAlignment.LeftBottom || Alignment == TrackerAlignment.RightBottom)
            {
                location.Y -= size.Height;
            }
            // Offset is kept in logical units and scaled only here, after alignment, so it moves
            // the box the same visual distance at any DPI.
            Size offset = Application.DpiHelper.ToDevice(Offset);
            location += offset;
            Rectangle result = new Rectangle(location, size);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>ツールチップを表示します。</summary>
        protected virtual void ShowToolTip(DrawingPanel drawingPanel)
        {
            string text = ToolTipText;
            // With space-key hiding enabled, a hint line is appended, after a newline only if text
            // already exists, so a tracker without ToolTipText still shows the hint; with hiding
            // disabled and no text, nothing is shown.
            if (EnabledHiddenBySpaceKey)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    text += "\n";
                }
                text += "(Space=ハンドルの非表示)";
            }
            if (!string.IsNullOrEmpty(text))
            {
                drawingPanel.ShowToolTip(text);
            }
            GC.KeepAlive(this);
        }

        /// <summary>ツールチップを非表示にします。</summary>
        protected virtual void HideToolTip(DrawingPanel drawingPanel)
        {
            // Hides only under the same conditions in which ShowToolTip could have shown
            // something.
            if (!string.IsNullOrEmpty(ToolTipText) || EnabledHiddenBySpaceKey)
            {
                drawingPanel.HideToolTip();
            }
            GC.KeepAlive(this);
        }

        /// <summary>クリック時のイベント処理をする</summary>
        protected virtual void OnClicked(DrawingPanel drawingPanel)
        {
            // With no Command, the Clicked event is raised with the panel as its argument; with a
            // Command, the main form runs it and Clicked is not raised.
            if (string.IsNullOrEmpty(Command))
            {
                TrackerEventArgs e = new TrackerEventArgs(drawingPanel);
                Clicked?.Invoke(this, e);
            }
            else
            {
                string command = Command;
                Application.MainForm.OnCommand(command);
            }
            GC.KeepAlive(this);
        }

        #endregion
    }
}
