/*
 * An owner-drawn tile list of layer thumbnails, together with event-argument and designer types
 * for list views. Each ListViewItem carries a LayerThumbnailListViewItem in its Tag and has empty
 * text. OnDrawItem paints everything from that object, and WndProc hit-tests left clicks against
 * the same rectangles from GetItemBounds and GetInfoBounds, so clicks on the display and search
 * icon slots raise DisplayClick and SearchClick instead of reaching the base list. SizeType picks
 * the thumbnail size, which feeds both TileSize and the image rectangle. NormalListView rescales
 * its tile size and column widths when scaled as a whole.
 */
namespace ValleLia.Forms.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using static ValleLia.Application;
    using Application = ValleLia.Application;
    using Message = System.Windows.Forms.Message;
    using SystemColors = System.Drawing.SystemColors;
    using ControlPaint = ValleLia.Forms.ControlPaint;

    /// <summary>
    /// レイヤサムネイル用のリストビューのクラスです。
    /// </summary>
    [Designer(typeof(LayerThumbnailListViewDesigner))]
    public class LayerThumbnailListView : ListView
    {
        /// <summary>
        /// サムネイルのサイズ
        /// </summary>
        public enum ThumbnailSizeType
        {
            Small, // 小 180x128
            Medium, // 中 360x256
            Large, // 大 540x384
        }

        /// <summary>
        /// ドロップ対象のアイテム
        /// </summary>
        private LayerThumbnailListViewItem dropTargetItem;

        /// <summary>
        /// サムネイルのサイズタイプ
        /// </summary>
        private ThumbnailSizeType sizeType;
#pragma warning disable CS1591

        /// <summary>
        /// These three events are raised from WndProc, not from the standard ListView click events.
        /// </summary>
        [Category("LayerThumbnailListView"), Description("表示アイコンがクリックされた場合のイベント")]
        public event LayerThumbnailListViewItemEventHandler DisplayClick;
        
        [Category("LayerThumbnailListView"), Description("検索アイコンがクリックされた場合のイベント")]
        public event LayerThumbnailListViewItemEventHandler SearchClick;
        
        [Category("LayerThumbnailListView"), Description("アイテムがダブルクリックされた場合のイベント")]
        public event LayerThumbnailListViewItemEventHandler ItemDoubleClick;
#pragma warning restore CS1591

        /// <summary>
        /// <see cref="LayerThumbnailListView"/> クラスのインスタンスを初期化します。
        /// </summary>
        public LayerThumbnailListView()
            : base()
        {
            DoubleBuffered = true;   // ちらつき防止
            OwnerDraw = true;        // 表示内容を自分で描く
            View = View.Tile;        // 表示方法をタイルアイコンにする
            // The tile is the image size plus OffsetSize, which leaves room for margins and the
            // 22-unit info strip. Before ToDevice scaling the small tile is 180x128 + 18x48 =
            // 198x176.
            TileSize = SmallImageSize + OffsetSize;    // タイルの大きさを変更
        }

        /// <summary>
        /// アイテムのオフセットサイズを取得します。
        /// </summary>
        public static Size OffsetSize
        {
            // Extra width and height added to each thumbnail size to get the tile size. The
            // private rectangle helpers carve the margins, image and info strip out of that tile.
            get { return Application.DpiHelper.ToDevice(new Size(18, 48)); }
        }

        /// <summary>
        /// サムネイルの画像サイズを取得します。
        /// </summary>
        public static Size SmallImageSize
        {
            get { return Application.DpiHelper.ToDevice(new Size(180, 128)); }
        }

        /// <summary>
        /// サムネイルの画像サイズを取得します。
        /// </summary>
        public static Size MediumImageSize
        {
            get { return Application.DpiHelper.ToDevice(new Size(360, 256)); }
        }

        /// <summary>
        /// サムネイルの画像サイズを取得します。
        /// </summary>
        public static Size LargeImageSize
        {
            get { return Application.DpiHelper.ToDevice(new Size(540, 384)); }
        }

        /// <summary>
        /// サムネイルの画像サイズを取得します。
        /// </summary>
        public Size ImageSize
        {
            get
            {
                // Any value other than Medium or Large, including an integer cast outside the
                // enum, falls back to the small size, matching the SizeType setter.
                switch (this.sizeType)
                {
                    case ThumbnailSizeType.Medium:
                        return LayerThumbnailListView.MediumImageSize;
                    case ThumbnailSizeType.Large:
                        return LayerThumbnailListView.LargeImageSize;
                    default:
                        return LayerThumbnailListView.SmallImageSize;
                }
            }
        }

        /// <summary>
        /// サムネイルのサイズタイプを取得または設定します。
        /// </summary>
        public ThumbnailSizeType SizeType
        {
            get { return this.sizeType; }
            set
            {
                // Stores the type read by ImageSize, then resizes tiles to the matching image size
                // plus OffsetSize, so the tile and the drawn image change together.
                this.sizeType = value;
                if (value == ThumbnailSizeType.Medium)
                {
                    TileSize = LayerThumbnailListView.MediumImageSize + LayerThumbnailListView.OffsetSize;    // タイルの大きさを変更
                }
                else if (value == ThumbnailSizeType.Large)
                {
                    TileSize = LayerThumbnailListView.LargeImageSize + LayerThumbnailListView.OffsetSize;    // タイルの大きさを変更
                }
                else
                {
                    TileSize = LayerThumbnailListView.SmallImageSize + LayerThumbnailListView.OffsetSize;    // タイルの大きさを変更
                }
            }
        }
        
        /// <summary>
        /// ドロップ対象のアイテムを取得または設定します。
        /// </summary>
        public LayerThumbnailListViewItem DropTarget
        {
            get { return dropTargetItem; }
            set
            {
                // Repaints only when the target changes. Setting null removes the WindowText frame
                // drawn around the previous target.
                if (dropTargetItem != value)
                {
                    dropTargetItem = value;
                    Invalidate();
                }
            }
        }
        
        /// <summary>
        /// 項目を追加します。
        /// </summary>
        /// <param name="item">アイテム</param>
        /// <param name="groupName">グループ名</param>
        /// <param name="selected">選択状態</param>
        public void Add(LayerThumbnailListViewItem item, string groupName, bool selected)
        {
            var group = Groups[groupName];
            // Groups are looked up by key and created on first use, with the name serving as both
            // key and header.
            if (group == null) group = Groups.Add(groupName, groupName);

            // Text and image key stay empty because OnDrawItem draws everything from the Tag
            // object, and only selected items are scrolled into view.
            var lvi = Items.Add("", "", "");
            lvi.Tag = item;
            if (group != null) lvi.Group = group;
            lvi.Selected = selected;
            if (selected) EnsureVisible(lvi.Index);
        }

        /// <summary>
        /// 項目を追加します。
        /// </summary>
        /// <param name="item">アイテム</param>
        /// <param name="selected">選択状態</param>
        public void Add(LayerThumbnailListViewItem item, bool selected)
        {
            var lvi = Items.Add("", "", "");
            lvi.Tag = item;
            lvi.Selected = selected;
            if (selected) EnsureVisible(lvi.Index);
        }

        /// <summary>
        /// 項目を削除します。
        /// </summary>
        /// <param name="item">アイテム</param>
        public void Remove(LayerThumbnailListViewItem item)
        {
            // Removes the first list item whose Tag is this exact object, and does nothing when no
            // such item exists.
            int i = IndexOf(item);
            if (i >= 0) Items.RemoveAt(i);
        }

        /// <summary>
        /// 指定したアイテムをスクロールして表示します。
        /// </summary>
        /// <param name="item"></param>
        public void EnsureVisible(LayerThumbnailListViewItem item)
        {
            int i = this.IndexOf(item);
            if (i >= 0) this.EnsureVisible(i);
        }

        /// <summary>
        /// すべてのアイテムを選択します。
        /// </summary>
        public void SelectAll()
        {
            foreach (ListViewItem item in Items)
            {
                item.Selected = true;
            }
        }

        /// <summary>
        /// 選択状態をクリアします。
        /// </summary>
        public void ClearSelection()
        {
            foreach (ListViewItem item in Items)
            {
                item.Selected = false;
            }
        }

        /// <summary>
        /// すべてのアイテムからの項目のインデックスを返します。見つからない場合は -1 を返します。
        /// </summary>
        /// <param name="item">項目</param>
        /// <returns>インデックス</returns>
        public int IndexOf(LayerThumbnailListViewItem item)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                // Compares the Tag by reference, so an equal but different object is not found.
                // The scan is linear in the item count.
                if (Items[i].Tag != item) continue;
                return i;
            }
            return -1;
        }

        /// <summary>
        /// 指定した点のアイテムを検索します。見つからない場合は null を返します。
        /// </summary>
        /// <param name="point">点</param>
        /// <returns>アイテム</returns>
        public LayerThumbnailListViewItem Find(Point point)
        {
            // Hit-tests through GetItem's scan of item bounds. Returns null both for empty space
            // and for an item whose Tag is not a layer item.
            var lvi = this.GetItem(point);
            if (lvi == null) return null;
            return lvi.Tag as LayerThumbnailListViewItem;
        }
        
        /// <summary>
        /// アイテムを描画するとき用のメソッドです。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            int offset;

            // アイテムの境界線を描画する
            var itemBounds = this.GetItemBounds(e.Bounds);
            // Width and height are reduced by one because DrawRectangle strokes one pixel beyond
            // the given size, which keeps the frame within itemBounds.
            e.Graphics.DrawRectangle(SystemPens.Highlight, itemBounds.X, itemBounds.Y, itemBounds.Width - 1, itemBounds.Height - 1);

            // レイヤ情報の境界線を描画する
            var infoBounds = this.GetInfoBounds(e.Bounds);
            // A line just above the info strip separates it from the thumbnail area.
            e.Graphics.DrawLine(SystemPens.Highlight, infoBounds.X, infoBounds.Y - 1, infoBounds.X + infoBounds.Width, infoBounds.Y - 1);

            // 選択されているとき用の描画処理
            if (e.Item.Selected)
            {
                // Selection adds two more rings, one and two pixels outside the item frame, giving
                // a three-pixel border.
                e.Graphics.DrawRectangle(SystemPens.Highlight, itemBounds.X - 1, itemBounds.Y - 1, itemBounds.Width + 1, itemBounds.Height + 1);
                e.Graphics.DrawRectangle(SystemPens.Highlight, itemBounds.X - 2, itemBounds.Y - 2, itemBounds.Width + 3, itemBounds.Height + 3);
            }
            
            // アイテムがない場合は何もしない
            var item = e.Item.Tag as LayerThumbnailListViewItem;
            // Items whose Tag is not a layer item get only the frame, separator and selection
            // rings.
            if (item == null) return;

            // アイテムのドロップターゲットを描画する
            if (this.dropTargetItem == item)
            {
                // Drawn after the selection rings, so on the drop target it replaces the outermost
                // ring with the window text colour.
                e.Graphics.DrawRectangle(SystemPens.WindowText, itemBounds.X - 2, itemBounds.Y - 2, itemBounds.Width + 3, itemBounds.Height + 3);
            }

            // フォルダのアイコンを描画する
            var thumbnailBounds = this.GetThumbnailBounds(e.Bounds);
            // Folder items get an outline drawn into the thumbnail rectangle. The thumbnail or
            // highlight fill is then painted over it at the smaller image rectangle, so mainly the
            // tab and edges of the folder stay visible.
            if (item.ImageKey == "Folder")
            {
                offset = Application.DpiHelper.ToDevice(1);
                var lineOffset = Application.DpiHelper.ToDevice(3);
                int lineOffset2 = Application.DpiHelper.ToDevice(5);
                int lineOffset3 = Application.DpiHelper.ToDevice(7);
                int lineOffset4 = Application.DpiHelper.ToDevice(10);
                var left = thumbnailBounds.X + offset;
                var right = thumbnailBounds.X + thumbnailBounds.Width - offset * 2;
                var top = thumbnailBounds.Y + offset;
                var bottom = thumbnailBounds.Y + thumbnailBounds.Height - offset * 2;
                var w = thumbnailBounds.Width / 3;

                var pen = new Pen(Color.FromArgb(197, 140, 0), offset);
                var brush = new SolidBrush(Color.FromArgb(255, 247, 151));

                // The ten points trace the outline clockwise: a slanted top-left corner, a tab one
                // third of the width wide that steps down by lineOffset2, the right edge, and a
                // bottom edge with bevelled corners one offset deep.
                var points = new Point[10];
                points[0] = new Point(left, top + lineOffset3);
                points[1] = new Point(left + lineOffset3, top);
                points[2] = new Point(left + lineOffset3 + w, top);
                points[3] = new Point(left + lineOffset3 + w + lineOffset2, top + lineOffset2);
                points[4] = new Point(right - offset * 2, top + lineOffset2);
                points[5] = new Point(right, top + lineOffset3);
                points[6] = new Point(right, bottom - offset);
                points[7] = new Point(right - offset, bottom);
                points[8] = new Point(left + offset, bottom);
                points[9] = new Point(left, bottom - offset);

                e.Graphics.FillPolygon(brush, points);
                e.Graphics.DrawPolygon(pen, points);
                // These three lines draw the front flap edge at top + lineOffset3, with slanted
                // ends reaching down to top + lineOffset4. top2 holds an x coordinate.
                e.Graphics.DrawLine(pen, left, top + lineOffset4, left + lineOffset, top + lineOffset3);
                var top2 = right - lineOffset;
                e.Graphics.DrawLine(pen, left + lineOffset, top + lineOffset3, top2, top + lineOffset3);
                e.Graphics.DrawLine(pen, top2, top + lineOffset3, right, top + lineOffset4);

                pen.Dispose();
                brush.Dispose();
            }
            
            // イメージを描画する
            var imageBounds = this.GetImageBounds(e.Bounds);
            // Without a thumbnail the image area is filled with the highlight colour so the slot
            // still shows.
            var image = item.ThumbnailImage;
            if (image != null)
            {
                e.Graphics.DrawImage(image, imageBounds);
            }
            else
            {
                e.Graphics.FillRectangle(SystemBrushes.Highlight, imageBounds);
            }

            // アイコンの幅
            int adjustSize = Application.DpiHelper.ToDevice(22);
            int elementSize = Application.DpiHelper.ToDevice(16);
            // Centres the 16-unit icons vertically in the info strip; at unscaled sizes a 22-unit
            // strip starts them 3 units down.
            int offsetY = (infoBounds.Height - elementSize) / 2;

            // サブアイテム数を描画する
            var subCountText = string.Format("({0})", item.EntityCount);
            var text2Rect = ControlPaint.MeasureTextItem(subCountText, e.Item.Font);
            var rect2 = new Rectangle(infoBounds.X + infoBounds.Width - text2Rect.Width, infoBounds.Y, text2Rect.Width, infoBounds.Height);
            ControlPaint.DrawTextItem(e.Graphics, subCountText, e.Item.Font, rect2, SystemColors.WindowText);
            // The entity count is right-aligned in the strip. The strip is then narrowed by the
            // count's width so the name drawn later cannot overlap it.
            infoBounds.Width -= text2Rect.Width;

            // アイコンの背景を描画する
            rect2 = new Rectangle(infoBounds.X, infoBounds.Y, 2 * adjustSize, infoBounds.Height);
            // Fills the background of the two 22-unit icon slots (display and search) with the
            // item's MaskBackColor.
            ControlPaint.FillRectangle(e.Graphics, rect2, item.MaskBackColor);

            // 画像の描画位置のオフセットを設定する
            offset = Application.DpiHelper.ToDevice(3);
            int pointX = infoBounds.X + offset;
            int pointY = infoBounds.Y + offsetY;

            // 表示
            string imageKey;
            // A disabled display shows the off icon greyed out. Otherwise Checked and Checked2
            // choose the on icons, and an unchecked item whose parent is not displayed gets the
            // invalid variant.
            if (item.DisabledDisplay) imageKey = "DisplayOff";
            else if (item.Display == LayerItemState.Checked) imageKey = "DisplayOn";
            else if (item.Display == LayerItemState.Checked2) imageKey = "DisplayOn_Question";
            else if (!item.ParentDisplay) imageKey = "DisplayOff_Invalid";
            else imageKey = "DisplayOff";
            image = Application.SmallImages[imageKey];
            if (image != null)
            {
                // Fully qualified because ControlPaint in this file refers to the application's
                // own class.
                if (item.DisabledDisplay) System.Windows.Forms.ControlPaint.DrawImageDisabled(e.Graphics, image, pointX, pointY, item.MaskBackColor);
                else e.Graphics.DrawImage(image, pointX, pointY, image.Width, image.Height);
            }
            // The slot advances even if the image was missing, so the search icon always sits in
            // the second slot.
            pointX += adjustSize;

            // 参照
            if (item.DisabledSearch) imageKey = "Search0";
            else if (item.Search == LayerItemState.Checked) imageKey = "Search2";
            else if (item.Search == LayerItemState.Checked2) imageKey = "Search2_Question";
            else if (!item.ParentSearch) imageKey = "Search0_Invalid";
            else imageKey = "Search0";
            image = Application.SmallImages[imageKey];
            if (image != null)
            {
                if (item.DisabledSearch) System.Windows.Forms.ControlPaint.DrawImageDisabled(e.Graphics, image, pointX, pointY, item.MaskBackColor);
                else e.Graphics.DrawImage(image, pointX, pointY, image.Width, image.Height);
            }
            
            // アイテム名を描画する
            offset = adjustSize * 2;
            infoBounds.X += offset;
            infoBounds.Width -= offset;
            ControlPaint.DrawImageItem(e.Graphics, item.ImageKey, item.Name, e.Item.Font, infoBounds, SystemColors.WindowText);
            
            var notText = ControlPaint.MeasureImageItem(item.ImageKey, item.Name, e.Item.Font);
            // The full name becomes the tooltip only when its measured width exceeds the remaining
            // space; otherwise any earlier tooltip text is cleared.
            if (notText.Width > infoBounds.Width)
            {
                e.Item.ToolTipText = item.Name;
            }
            else
            {
                e.Item.ToolTipText = string.Empty;
            }
        }

        /// <summary>
        /// WindowProcedure メソッドをオバーライドします。
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // Left-button down and double-click messages that land on an icon slot, or a
            // double-click inside an item frame, raise this control's events and return without
            // calling base.WndProc, so the list does not also act on them. Every other message
            // falls through to the base handler.
            switch (m.Msg)
            {
                case 0x201: //WM_LBUTTONDOWN
                case 0x203: //WM_LBUTTONDBLCLK
                    {
                        // LParam carries the client x in its low 16 bits and y in the next 16,
                        // each read as unsigned. For example, 0x00500020 gives (32, 80).
                        Point point = new Point((int)m.LParam.ToInt64() & 0xffff, (int)(m.LParam.ToInt64() >> 16) & 0xffff);
                        var lvi = GetItem(point);
                        if (lvi == null) break;

                        int adjustSize = Application.DpiHelper.ToDevice(22);

                        var bounds = lvi.Bounds;
                        var infoBounds = GetInfoBounds(bounds);
                        // The first hit area is the display slot: the full strip height, 22 units
                        // wide, starting at the strip's left edge. The search slot is then tested
                        // by shifting that area right by the same width.
                        infoBounds.Width = adjustSize;

                        if (infoBounds.Contains(point))
                        {
                            DisplayClick?.Invoke(this, new LayerThumbnailListViewItemEventArgs(lvi.Index, (LayerThumbnailListViewItem)lvi.Tag));
                            return;
                        }

                        infoBounds.X += adjustSize;
                        if (infoBounds.Contains(point))
                        {
                            SearchClick?.Invoke(this, new LayerThumbnailListViewItemEventArgs(lvi.Index, (LayerThumbnailListViewItem)lvi.Tag));
                            return;
                        }
                        
                        // A double-click outside both slots raises ItemDoubleClick only inside the
                        // inset item frame; on the two-unit margin it goes to the base control. A
                        // double-click on a slot raises that slot's event instead.
                        if (m.Msg == 0x203)
                        {                        
                            bounds = lvi.Bounds;
                            var itemBounds = GetItemBounds(bounds);
                            if (itemBounds.Contains(point))
                            {
                                ItemDoubleClick?.Invoke(this, new LayerThumbnailListViewItemEventArgs(lvi.Index, (LayerThumbnailListViewItem)lvi.Tag));
                                return;
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

            // コントロール本来の処理を行う
            base.WndProc(ref m);
        }

        /// <summary>
        /// 指定した境界ボックスの領域を実際の境界ボックスの領域に変換して返します。
        /// </summary>
        /// <param name="bounds"></param>
        /// <returns></returns>
        private Rectangle GetItemBounds(Rectangle bounds)
        {
            // Insets the tile by two units on every side. At unscaled sizes a tile at (0,0) sized
            // 198x176 becomes (2,2) sized 194x172.
            int offset = Application.DpiHelper.ToDevice(2);
            bounds.X += offset;
            bounds.Y += offset;
            offset *= 2;
            bounds.Width -= offset;
            bounds.Height -= offset;
            return bounds;
        }

        /// <summary>
        /// 指定した境界ボックスの領域を実際の境界ボックスの領域に変換して返します。
        /// </summary>
        /// <param name="bounds"></param>
        /// <returns></returns>
        private Rectangle GetInfoBounds(Rectangle bounds)
        {
            // Returns the bottom strip of the item frame, 22 units high and one unit in from the
            // frame's sides and bottom. From the 194x172 frame at (2,2) this gives (3,151) sized
            // 192x22.
            int offset = Application.DpiHelper.ToDevice(1);
            int calendarWidth = Application.DpiHelper.ToDevice(22);
            bounds = GetItemBounds(bounds);
            bounds.X += offset;
            bounds.Y += bounds.Height - calendarWidth - offset;
            bounds.Width -= offset * 2;
            bounds.Height = calendarWidth;
            return bounds;
        }

        /// <summary>
        /// 指定した境界ボックスの領域を実際の境界ボックスの領域に変換して返します。
        /// </summary>
        /// <param name="bounds"></param>
        /// <returns></returns>
        private Rectangle GetImageBounds(Rectangle bounds)
        {
            // Places the thumbnail 5 units right and 12 units down from the frame, sized by
            // ImageSize and not clipped to the frame. For the small type this gives (7,14) sized
            // 180x128.
            int offsetX = Application.DpiHelper.ToDevice(5);
            int offsetY = Application.DpiHelper.ToDevice(12);
            bounds = GetItemBounds(bounds);
            bounds.X += offsetX;
            bounds.Y += offsetY;
            var size = this.ImageSize;
            bounds.Size = size;
            return bounds;
        }

        /// <summary>
        /// 指定した境界ボックスの領域を実際の境界ボックスの領域に変換して返します。
        /// </summary>
        /// <param name="bounds"></param>
        /// <returns></returns>
        private Rectangle GetThumbnailBounds(Rectangle bounds)
        {
            // Returns the frame inset by one unit at the top and sides, with 25 units taken off
            // the height so it ends above the info strip. This gives (3,3) sized 192x147.
            int offset = Application.DpiHelper.ToDevice(1);
            int offset2 = Application.DpiHelper.ToDevice(25);
            bounds = GetItemBounds(bounds);
            bounds.X += offset;
            bounds.Y += offset;
            bounds.Width -= offset * 2;
            bounds.Height -= offset2;
            return bounds;
        }

        /// <summary>
        /// 指定した点のアイテムを検索します。
        /// </summary>
        /// <param name="point">点</param>
        /// <returns>アイテム</returns>
        private ListViewItem GetItem(Point point)
        {
            // Scans every item's Bounds linearly, and the first item containing the point wins.
            foreach (ListViewItem item in Items)
            {
                var bounds = item.Bounds;
                if (bounds.Contains(point)) return item;
            }
            return null;
        }
    }

    /// <summary>
    /// ListView イベントのデータを定義します。
    /// </summary>
    public class ListViewRowsMoveInsertEventArgs : EventArgs
    {
        /// <summary>
        /// 項目の行インデックス配列
        /// </summary>
        private int[] rowIndexes;

        /// <summary>
        /// 目的地の行インデックス
        /// </summary>
        private int targetRowIndex;

        /// <summary>
        /// プログラムによる描画行であるかどうかの値
        /// </summary>
        private bool manually;

        /// <summary>
        /// 指定した項目の行インデックス配列を使用して、<see cref="ListViewRowsMoveInsertEventArgs" />クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="rowIndexes">項目の行インデックス配列</param>
        /// <param name="targetRowIndex">目的地の行インデックス</param>
        public ListViewRowsMoveInsertEventArgs(int[] rowIndexes, int targetRowIndex)
            : base()
        {
            // Stores the caller's array itself, not a copy. Manually stays false until a handler
            // sets it.
            this.rowIndexes = rowIndexes;
            this.targetRowIndex = targetRowIndex;
        }

        /// <summary>
        /// 項目の行インデックス配列を取得します。
        /// </summary>
        public int[] RowIndexes
        {
            get { return rowIndexes; }
        }

        /// <summary>
        /// 目的地の行インデックスを取得します。
        /// </summary>
        public int TargetRowIndex
        {
            get { return targetRowIndex; }
        }

        /// <summary>
        /// プログラムによる描画行であるかどうかの値を取得または設定します。
        /// </summary>
        public bool Manually
        {
            get { return manually; }
            set { manually = value; }
        }
    }

    /// <summary>
    /// ListView イベントのデータを定義します。
    /// </summary>
    public class ListViewRowsMoveEventArgs : EventArgs
    {
        /// <summary>
        /// 項目
        /// </summary>
        private int[] rowIndexes;

        /// <summary>
        /// 目的地のポイント
        /// </summary>
        private Point targetPoint;

        /// <summary>
        /// 移動後に項目を削除するかどうかの値
        /// </summary>
        private bool rowsMove;

        /// <summary>
        /// 指定した項目の行インデックス配列と目的地を使用して、<see cref="ListViewRowsMoveEventArgs" />クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="rowIndexes">項目の行インデックス配列</param>
        /// <param name="targetPoint">目的地のポイント</param>
        public ListViewRowsMoveEventArgs(int[] rowIndexes, Point targetPoint)
            : base()
        {
            this.rowIndexes = rowIndexes;
            this.targetPoint = targetPoint;
            // RowsMove reads true unless a handler clears it.
            this.rowsMove = true;
        }

        /// <summary>
        /// 項目の行インデックスを取得します。
        /// </summary>
        public int[] RowIndexes
        {
            get { return rowIndexes; }
        }

        /// <summary>
        /// 目的地のポイントを取得します。
        /// </summary>
        public Point TargetPoint
        {
            get { return targetPoint; }
        }

        /// <summary>
        /// 移動後に項目を削除するかどうかの値を取得または設定します。
        /// </summary>
        public bool RowsMove
        {
            get { return rowsMove; }
            set { rowsMove = value; }
        }
    }

    /// <summary>
    /// ListView イベントのデータを定義します。
    /// </summary>
    public class ListViewScrollableEventArgs : EventArgs
    {
        /// <summary>
        /// 項目のインデックス
        /// </summary>
        private int index;

        /// <summary>
        /// 有効なグループの先頭インデックス
        /// </summary>
        private int startGroupIndex;

        /// <summary>
        /// 有効なグループの最後のインデックス
        /// </summary>
        private int endGroupIndex;

        /// <summary>
        /// スクロールを制限するかどうかの値
        /// </summary>
        private bool limitScroll;

        /// <summary>
        /// 項目ををスクロールより可能かどうかの値
        /// </summary>
        private bool scrollable;

        /// <summary>
        /// 指定した項目の行インデックスを使用して、<see cref="ListViewScrollableEventArgs" />クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="index">項目のインデックス</param>
        public ListViewScrollableEventArgs(int index)
            : base()
        {
            this.index = index;
            // Scrollable starts as true, while the group indexes start at zero and LimitScroll at
            // false until a handler sets them.
            this.scrollable = true;
        }

        /// <summary>
        /// 項目のインデックスを取得します。
        /// </summary>
        public int Index
        {
            get { return index; }
        }

        /// <summary>
        /// 有効なグループの先頭インデックスを取得または設定します。
        /// </summary>
        public int StartGroupIndex
        {
            get { return startGroupIndex; }
            set { startGroupIndex = value; }
        }

        /// <summary>
        /// 有効なグループの最後のインデックスを取得または設定します。
        /// </summary>
        public int EndGroupIndex
        {
            get { return endGroupIndex; }
            set { endGroupIndex = value; }
        }

        /// <summary>
        /// スクロールを制限するかどうかの値を取得または設定します。
        /// </summary>
        public bool LimitScroll
        {
            get { return limitScroll; }
            set { limitScroll = value; }
        }

        /// <summary>
        /// 項目ををスクロールより可能かどうかの値を取得または設定します。
        /// </summary>
        public bool Scrollable
        {
            get { return scrollable; }
            set { scrollable = value; }
        }
    }

    /// <summary>
    /// 標準の ListView デザイナのクラスです。
    /// </summary>
    public class NormalListViewDesigner : ControlDesigner
    {
        /// <summary>
        /// PostFilterProperties メソッドをオーバーライドします。
        /// </summary>
        /// <param name="Properties"></param>
        protected override void PostFilterProperties(System.Collections.IDictionary Properties)
        {
            // Only the base filtering runs; no property is removed.
            base.PostFilterProperties(Properties);
        }
    }

    /// <summary>
    /// 標準の ListView クラスです。
    /// </summary>
    [Designer(typeof(NormalListViewDesigner))]
    public class NormalListView : System.Windows.Forms.ListView
    {
        /// <summary>
        /// ScaleControl メソッドをオーバーライドします。
        /// </summary>
        /// <param name="factor"></param>
        /// <param name="specified"></param>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            // Tile and column sizes are scaled only when every bounds part is being scaled, as in
            // a whole-control rescale.
            if ((specified & System.Windows.Forms.BoundsSpecified.All) == System.Windows.Forms.BoundsSpecified.All)
            {
                double width, height, width2;
                var tileSize = this.TileSize;
                width = (float)tileSize.Width;
                // Math.Round rounds halves to even, so a width of 75 scaled by 1.5 gives 112.5,
                // which becomes 112.
                tileSize.Width = (int)System.Math.Round(factor.Width * width);
                height = (float)tileSize.Height;
                tileSize.Height = (int)System.Math.Round(factor.Height * height);
                TileSize = tileSize;

                foreach (ColumnHeader column in this.Columns)
                {
                    width2 = (float)column.Width;
                    // Column widths use only the horizontal factor; for example, 100 becomes 150
                    // at factor 1.5.
                    column.Width = (int)System.Math.Round(factor.Width * width2);
                }
            }
        }
    }

    /// <summary>
    /// 標準の ListView デザイナのクラスです。
    /// </summary>
    public class ListViewDesigner : ControlDesigner
    {
        /// <summary>
        /// PostFilterProperties メソッドをオーバーライドします。
        /// </summary>
        /// <param name="Properties"></param>
        protected override void PostFilterProperties(System.Collections.IDictionary Properties)
        {
            base.PostFilterProperties(Properties);
        }
    }
}
