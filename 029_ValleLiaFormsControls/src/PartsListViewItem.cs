/*
 * A WinForms user control that shows one part as a picture above a read-only two-column grid of
 * property names and values. SetPartsData binds a PartsData object, and the TableMode flag decides
 * which of its property lists is bound and whether column headers show. Mouse events on the
 * picture are passed on to the control's own events, so the image acts as part of the item. A
 * header-row mouse press marks the following column-width changes as user-driven. Those changes
 * are turned into a name-column percentage, written back into the PartsData, and announced through
 * PropertyNameFillWeightChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using static ValleLia.Application;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms.Controls;

/// <summary>
///     部品リストのアイテムを表す。
/// </summary>
internal class PartsListViewItem : UserControl
{
    /// <summary>
    ///     列のインデックス。
    /// </summary>
    private static int NameColumnIndex = 0;

    /// <summary>
    ///     プロパティ名と値のハイライト時の色。
    /// </summary>
    private static readonly Color HighlightNameColor = Color.FromArgb(221, 255, 221);

    /// <summary>
    /// Background for value cells whose PropertyData has HighlightValue set; like the name colour,
    /// it is applied only outside table mode.
    /// </summary>
    private static readonly Color HighlightValueColor = Color.FromArgb(221, 255, 255);

    /// <summary>
    ///     列のインデックス。
    /// </summary>
    private static int ValueColumnIndex = 1;

    /// <summary>
    /// Released through DisposeComponents, whose null-conditional call does nothing when this is
    /// null.
    /// </summary>
    private readonly Container components;
    private DataGridViewTextBoxColumn nameColumn;
    private DataGridViewTextBoxColumn valueColumn;
    /// <summary>
    /// The PartsData most recently passed to SetPartsData, or null after SetPartsData(null); the
    /// column-width handler writes the name-column fill weight back into it.
    /// </summary>
    private PartsData partsData;
    private PictureBox imagePictureBox;
    private DataGridView propertyDataGridView;
    private bool selected;
    /// <summary>
    /// Decides column-header visibility and which property list SetPartsData binds; changing it
    /// does not rebind the current DataSource, so SetPartsData must be called again to switch
    /// lists.
    /// </summary>
    private bool tableMode;
    /// <summary>
    /// True between a mouse press on the grid's header row and the next CellMouseUp; only while it
    /// is true are width changes stored in partsData.
    /// </summary>
    private bool userColumnWidthChanged;


    /// <summary>
    ///     <see cref="PartsListViewItem" /> クラスの新しいインスタンスを初期化する。
    /// </summary>
    public PartsListViewItem()
    {
        // Becomes true only once every setup step has finished, so the finally block can tell a
        // failed construction from a successful one.
        var recreate = false;
        try
        {
            // Must run first: every following line dereferences the grid created here.
            InitializeComponent();

            // 列ヘッダーは中央揃えにする。
            propertyDataGridView.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            DpiHelper.SetupDefaultFont(this);

            // 初期状態を確実に保持するように設定する。
            tableMode = false;
            selected = false;
            userColumnWidthChanged = false;

            // 列は自動生成しない。
            propertyDataGridView.AutoGenerateColumns = false;
            GC.KeepAlive(this);
            // Reached only if nothing above threw.
            recreate = true;
        }
        finally
        {
            if (!recreate)
            {
                // On failure the partly built control is released before the exception continues
                // to propagate; the base method is called, so DisposeComponents is not run here.
                base.Dispose(true);
            }
        }
    }


    /// <summary>
    ///     コンポーネントに割り当てられているリソースを解放する。
    /// </summary>
    private void DisposeComponents()
    {
        // Copied to a local so the null check and the Dispose call use the same reference.
        var local = components;
        local?.Dispose();
        GC.KeepAlive(this);
    }

    /// <summary>
    ///     子コントロールを生成して初期化する。
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(PartsListViewItem));
        imagePictureBox = new PictureBox();
        propertyDataGridView = new DataGridView();
        nameColumn = new DataGridViewTextBoxColumn();
        valueColumn = new DataGridViewTextBoxColumn();
        ((ISupportInitialize)imagePictureBox).BeginInit();
        ((ISupportInitialize)propertyDataGridView).BeginInit();
        SuspendLayout();

        // imagePictureBox
        var systemColorsControl = Color.FromArgb(224, 229, 215);
        imagePictureBox.BackColor = systemColorsControl;
        resources.ApplyResources(imagePictureBox, "imagePictureBox");
        imagePictureBox.Name = "imagePictureBox";
        imagePictureBox.TabStop = false;
        imagePictureBox.Click += new EventHandler(ImagePictureBox_Click);
        imagePictureBox.DoubleClick += new EventHandler(ImagePictureBox_DoubleClick);
        imagePictureBox.MouseClick += new MouseEventHandler(ImagePictureBox_MouseClick);
        imagePictureBox.MouseDoubleClick += new MouseEventHandler(ImagePictureBox_MouseDoubleClick);
        imagePictureBox.MouseDown += new MouseEventHandler(ImagePictureBox_MouseDown);
        imagePictureBox.MouseEnter += new EventHandler(ImagePictureBox_MouseEnter);
        imagePictureBox.MouseLeave += new EventHandler(ImagePictureBox_MouseLeave);
        imagePictureBox.MouseHover += new EventHandler(ImagePictureBox_MouseHover);
        imagePictureBox.MouseMove += new MouseEventHandler(ImagePictureBox_MouseMove);
        imagePictureBox.MouseUp += new MouseEventHandler(ImagePictureBox_MouseUp);
        imagePictureBox.MouseWheel += new MouseEventHandler(ImagePictureBox_MouseWheel);

        // propertyDataGridView
        propertyDataGridView.AllowUserToAddRows = false;
        propertyDataGridView.AllowUserToDeleteRows = false;
        propertyDataGridView.AllowUserToResizeRows = false;
        propertyDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        var window = SystemColors.Window;
        propertyDataGridView.BackgroundColor = window;
        DataGridViewColumn[] columns =
        {
            nameColumn,
            valueColumn
        };
        propertyDataGridView.Columns.AddRange(columns);
        resources.ApplyResources(propertyDataGridView, "propertyDataGridView");
        propertyDataGridView.MultiSelect = false;
        propertyDataGridView.Name = "propertyDataGridView";
        propertyDataGridView.RowHeadersVisible = false;
        propertyDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        propertyDataGridView.CellFormatting +=
            new DataGridViewCellFormattingEventHandler(PropertyDataGridView_CellFormatting);
        propertyDataGridView.CellMouseDown +=
            new DataGridViewCellMouseEventHandler(PropertyDataGridView_CellMouseDown);
        propertyDataGridView.CellMouseUp += new DataGridViewCellMouseEventHandler(PropertyDataGridView_CellMouseUp);
        propertyDataGridView.ColumnWidthChanged +=
            new DataGridViewColumnEventHandler(PropertyDataGridView_ColumnWidthChanged);

        // nameColumn
        nameColumn.DataPropertyName = "Name";
        nameColumn.FillWeight = 100.5348f;
        resources.ApplyResources(nameColumn, "nameColumn");
        nameColumn.Name = "nameColumn";
        nameColumn.ReadOnly = true;
        nameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;

        // valueColumn
        valueColumn.DataPropertyName = "Value";
        valueColumn.FillWeight = 99.46526f;
        resources.ApplyResources(valueColumn, "valueColumn");
        valueColumn.Name = "valueColumn";
        valueColumn.ReadOnly = true;
        valueColumn.SortMode = DataGridViewColumnSortMode.NotSortable;

        // PartsListViewItem
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Dpi;
        var local = propertyDataGridView;
        Controls.Add(local);
        var local1 = imagePictureBox;
        Controls.Add(local1);
        DoubleBuffered = true;
        Name = "PartsListViewItem";
        ((ISupportInitialize)imagePictureBox).EndInit();
        ((ISupportInitialize)propertyDataGridView).EndInit();
        ResumeLayout(false);
    }


    /// <summary>
    ///     部品プロパティ情報リストのコンテキストメニューを取得または設定する。
    /// </summary>
    public System.Windows.Forms.ContextMenuStrip PropertyContextMenuStrip
    {
        get
        {
            // The menu belongs to the grid only, so right-clicking the picture does not show it.
            var local = propertyDataGridView.ContextMenuStrip;
            GC.KeepAlive(this);
            return local;
        }
        set
        {
            propertyDataGridView.ContextMenuStrip = value;
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    ///     テーブルモードで表示するかどうかを取得または設定する。
    /// </summary>
    public bool TableMode
    {
        get => tableMode;
        set
        {
            // Returning early on an unchanged value avoids needless header toggling and
            // repainting.
            if (value == tableMode)
            {
                return;
            }

            tableMode = value;
            var local = !value;
            // Headers are visible only when not in table mode.
            propertyDataGridView.ColumnHeadersVisible = local;
            // Repaints the value column so CellFormatting runs again; in table mode that handler
            // applies no highlight.
            propertyDataGridView.InvalidateColumn(ValueColumnIndex);
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    ///     部品リストのアイテムの選択状態を取得または設定する。
    /// </summary>
    public bool Selected
    {
        get => selected;
        internal set
        {
            // Invalidates only on a real change, which repaints the background with or without the
            // selection colour.
            if (value == selected)
            {
                return;
            }

            selected = value;
            Invalidate();
        }
    }

    /// <summary>
    ///     テーブルモード時の表示に使用するアイテムの高さを取得する。
    /// </summary>
    public static int TableModeHeight => DpiHelper.ToDevice(216) + 3;

    /// <summary>
    ///     プロパティ名と値の列幅が変更された時に発生する。
    /// </summary>
    public event EventHandler PropertyNameFillWeightChanged;

    /// <summary>
    ///     部品表示用情報クラスのオブジェクトを設定する。
    /// </summary>
    /// <param name="partsData">部品表示用情報クラスのオブジェクト。</param>
    /// <param name="defaultImage">部品の画像情報が存在しない場合に使用するデフォルトの画像。</param>
    public void SetPartsData(PartsData partsData, Image defaultImage)
    {
        // A null argument clears the stored data, the image and the grid's DataSource.
        if (partsData != null)
        {
            this.partsData = partsData;

            // 同じ画像が設定済みの場合は設定し直さない。
            var image = partsData.Image;
            Image img;
            // Uses the part's own image when it has one, otherwise defaultImage, which may itself
            // be null.
            if (image != null)
            {
                img = image;
            }
            else
            {
                img = defaultImage;
            }

            if (!ReferenceEquals(img, imagePictureBox.Image))
            {
                imagePictureBox.Image = img;
            }

            // The list is chosen by tableMode at the moment of this call.
            if (tableMode)
            {
                propertyDataGridView.DataSource = partsData.PropertiesForTableMode;
            }
            else
            {
                propertyDataGridView.DataSource = partsData.Properties;
            }

            // The two weights always sum to 100; a name weight of 40 gives the value column 60, so
            // in Fill mode the widths split 40:60. Width changes caused here are not stored back
            // unless a header press is in progress.
            nameColumn.FillWeight = partsData.PropertyNameFillWeight;
            valueColumn.FillWeight = (float)(100d - partsData.PropertyNameFillWeight);
        }
        else
        {
            this.partsData = null;
            imagePictureBox.Image = null;
            propertyDataGridView.DataSource = null;
        }

        // 再描画する。
        Invalidate();
    }

    /// <summary>
    ///     子コントロールのサイズを更新する。
    /// </summary>
    public void UpdateChildControlSize()
    {
        // Batches the three size changes into one layout pass.
        SuspendLayout();

        // The picture height is fixed at 150 units passed through DpiHelper.ToDevice; the grid
        // takes whatever height remains.
        imagePictureBox.Height = DpiHelper.ToDevice(150);

        int gridHeight;
        int gridWidth;

        /* フレームはコントロール自体の大きさにすると隙間が見えるので、子コントロールは少し小さくして隙間を隠す。 */
        var pictureWidth = Width - DpiHelper.ToDevice(6);
        imagePictureBox.Width = pictureWidth;

        // The grid gets the same width as the picture so both line up under the frame.
        gridWidth = Width - DpiHelper.ToDevice(6);
        propertyDataGridView.Width = gridWidth;

        var pictureHeight = imagePictureBox.Height;
        // If ToDevice returned its argument unchanged, a table-mode height of 219 would give a
        // grid of 219 - 150 - 6 = 63 pixels.
        gridHeight = Height - pictureHeight - DpiHelper.ToDevice(6);
        propertyDataGridView.Height = gridHeight;
        ResumeLayout();
    }

    /// <summary>
    ///     <see cref="PartsListViewItem" /> の描画時に発生する <see cref="Control.Paint" /> イベントを発生させる。
    /// </summary>
    /// <param name="e">
    ///     イベント データを含む <see cref="PaintEventArgs" />。
    /// </param>
    protected override void OnPaint(PaintEventArgs e)
    {
        // 枠線を描く。
        var height = Height - 1;
        // DrawRectangle with a one-pixel pen covers width + 1 pixels, so subtracting 1 keeps the
        // right and bottom edges inside the control; Width 200 draws x from 0 to 199.
        var width = Width - 1;
        e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, width, height);
        // Called after the border is drawn, so Paint subscribers draw on top of it.
        base.OnPaint(e);
    }

    /// <summary>
    ///     <see cref="PartsListViewItem" /> の背景を描画する。
    /// </summary>
    /// <param name="e">
    ///     イベント ハンドラーのイベント データを含む PaintEventArgs。
    /// </param>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
        // Only the clip rectangle is filled, because that is the area being repainted.
        if (Selected)
        {
            // 部品リスト選択時の背景色。アクティブウインドウのタイトルバーの背景色。
            var clientRectangle = e.ClipRectangle;
            e.Graphics.FillRectangle(SystemBrushes.ActiveCaption, clientRectangle);
        }
        else
        {
            base.OnPaintBackground(e);
        }
    }

    /// <summary>
    ///     部品画像コントロールでマウスのボタンが押された時に発生する <see cref="Control.MouseDown" /> イベントのハンドラ。
    /// </summary>
    /// <param name="sender">イベントの送信元。</param>
    /// <param name="e">
    ///     イベント ハンドラーのイベント データを含む MouseEventArgs。
    /// </param>
    private void ImagePictureBox_MouseDown(object sender, MouseEventArgs e)
    {
        // Each picture-box handler passes its event arguments on unchanged, so subscribers to this
        // control receive the picture's events; mouse coordinates stay relative to the picture
        // box, not the item.
        OnMouseDown(e);
    }

    /// <summary>
    ///     部品画像コントロールでマウスのボタンが解除された時に発生する <see cref="Control.MouseUp" /> イベントのハンドラ。
    /// </summary>
    /// <param name="sender">イベントの送信元。</param>
    /// <param name="e">
    ///     イベント ハンドラーのイベント データを含む MouseEventArgs。
    /// </param>
    private void ImagePictureBox_MouseUp(object sender, MouseEventArgs e)
    {
        OnMouseUp(e);
    }

    /// <summary>
    ///     部品画像コントロール上でマウス ポインタが移動した時に発生する <see cref="Control.MouseMove" /> イベントのハンドラ。
    /// </summary>
    /// <param name="sender">イベントの送信元。</param>
    /// <param name="e">
    ///     イベント ハンドラーのイベント データを含む MouseEventArgs。
    /// </param>
    private void ImagePictureBox_MouseMove(object sender, MouseEventArgs e)
    {
        OnMouseMove(e);
    }

    /// <summary>
    ///     部品画像コントロールでマウスのボタンがクリックされた時に発生する <see cref="Control.MouseClick" /> イベントのハンドラ。
    /// </summary>
    /// <param name="sender">イベントの送信元。</param>
    /// <param name="e">
    ///     イベント ハンドラーのイベント データを含む MouseEventArgs。
    /// </param>
    private void ImagePictureBox_MouseClick(object sender, MouseEventArgs e)
    {
        // Click and MouseClick are both forwarded, so a subscriber to both sees two events for one
        // click, as on an ordinary control.
        OnMouseClick(e);
    }

    /// <summary>
    ///     部品画像コントロールでマウスのボタンがダブルクリックされた時に発生する <see cref="Control.MouseDoubleClick" /> イベントのハンドラ。
    /// </summary>
    /// <param name="sender">イベントの送信元。</param>
    /// <param name="e">
    ///     イベント ハンドラーのイベント データを含む MouseEventArgs。
    /// </param>
    private void ImagePictureBox_MouseDoubleClick(object sender, MouseEventArgs e)
    {
        OnMouseDoubleClick(e);
    }

    /// <summary>
    ///     部品画像コントロール上でマウスのホイールが移動された時に発生する <see cref="Control.MouseWheel" /> イベントのハンドラ。
    /// </summary>
    /// <param name="sender">イベントの送信元。</param>
    /// <param name="e">
    ///     イベント ハンドラーのイベント データを含む MouseEventArgs。
    /// </param>
    private void ImagePictureBox_MouseWheel(object sender, MouseEventArgs e)
    {
        OnMouseWheel(e);
    }

    /// <summary>
    ///     マウス ポインタが部品画像コントロールの境界内に入った時に発生する <see cref="Control.MouseEnter" />
    ///     イベントのハンドラ。
    /// </summary>
    /// <param name="sender">イベントの送信元。</param>
    /// <param name="e">
    ///     イベント ハンドラーのイベント データを含む EventArgs。
    /// </param>
    private void ImagePictureBox_MouseEnter(object sender, EventArgs e)
    {
        // Enter and leave are forwarded for the picture only; the grid's own mouse events are not
        // passed on.
        OnMouseEnter(e);
    }

    /// <summary>
    ///     マウス ポインタが部品画像コントロールの境界から出た時に発生する <see cref="Control.MouseLeave" /> イベントのハンドラ。
    /// </summary>
    /// <param name="sender">イベントの送信元。</param>
    /// <param name="e">
    ///     イベント ハンドラーのイベント データを含む EventArgs。
    /// </param>
    private void ImagePictureBox_MouseLeave(object sender, EventArgs e)
    {
        OnMouseLeave(e);
    }

    /// <summary>
    ///     マウス ポインタが部品画像コントロール上にしばらくの間置かれた時に発生する <see cref="Control.MouseHover" /> イベントのハンドラ。
    /// </summary>
    /// <param name="sender">イベントの送信元。</param>
    /// <param name="e">
    ///     イベント ハンドラーのイベント データを含む EventArgs。
    /// </param>
    private void ImagePictureBox_MouseHover(object sender, EventArgs e)
    {
        OnMouseHover(e);
    }

    /// <summary>
    ///     部品画像コントロールがクリックされた時に発生する <see cref="Control.Click" /> イベントのハンドラ。
    /// </summary>
    /// <param name="sender">イベントの送信元。</param>
    /// <param name="e">
    ///     イベント ハンドラーのイベント データを含む EventArgs。
    /// </param>
    private void ImagePictureBox_Click(object sender, EventArgs e)
    {
        OnClick(e);
    }

    /// <summary>
    ///     部品画像コントロールがダブルクリックされた時に発生する <see cref="Control.DoubleClick" /> イベントのハンドラ。
    /// </summary>
    /// <param name="sender">イベントの送信元。</param>
    /// <param name="e">
    ///     イベント ハンドラーのイベント データを含む EventArgs。
    /// </param>
    private void ImagePictureBox_DoubleClick(object sender, EventArgs e)
    {
        OnDoubleClick(e);
    }

    /// <summary>
    ///     プロパティ名と値の背景色に対するハイライトを更新する。
    /// </summary>
    /// <param name="sender">イベントの送信元。</param>
    /// <param name="e">
    ///     イベント ハンドラーのイベント データを含む DataGridViewCellFormattingEventArgs。
    /// </param>
    private void PropertyDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
    {
        // RowIndex is -1 for header cells, which keep their default style.
        if (e.RowIndex < 0)
        {
            // ヘッダーを飛ばす。
            GC.KeepAlive(this);
            return;
        }

        // Table mode applies no highlighting at all.
        if (!tableMode)
        {
            // Rows whose bound item is not a PropertyData keep the default style.
            if (!(propertyDataGridView.Rows[e.RowIndex].DataBoundItem is PropertyData propertyData))
            {
                GC.KeepAlive(this);
            }
            else
            {
                // The column indices 0 and 1 match the order the columns were added in
                // InitializeComponent; reordering the columns would move the highlights.
                if (e.ColumnIndex == NameColumnIndex)
                {
                    // The back colour is set only when the flag is true; otherwise the grid's
                    // default style stays in place.
                    if (propertyData.HighlightName)
                    {
                        e.CellStyle.BackColor = HighlightNameColor;
                    }

                    GC.KeepAlive(this);
                }
                else
                {
                    if (e.ColumnIndex == ValueColumnIndex)
                    {
                        if (propertyData.HighlightValue)
                        {
                            e.CellStyle.BackColor = HighlightValueColor;
                        }

                        GC.KeepAlive(this);
                    }
                }
            }
        }
    }

    /// <summary>
    ///     列の幅が変更された時に発生する <see cref="DataGridView.ColumnWidthChanged" /> イベントのハンドラ。
    /// </summary>
    /// <param name="sender">イベントの送信元。</param>
    /// <param name="e">
    ///     イベント ハンドラーのイベント データを含む DataGridViewColumnEventArgs。
    /// </param>
    private void PropertyDataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
    {
        // ユーザー操作時のみ処理を行う。
        if (userColumnWidthChanged)
        {
            // Only width changes of the name column are handled; the value width is read just to
            // form the total.
            var column = nameColumn;
            // Without bound data there is nowhere to store the weight.
            if (ReferenceEquals(e.Column, column) && partsData != null)
            {
                double nameWidth = column.Width;
                var valueWidth = valueColumn.Width;
                var total = nameWidth + valueWidth;

                // The name column's share as a percentage rounded to one decimal: widths 130 and
                // 270 give 32.5, and 100 and 200 give 33.3.
                var fillWeight = (float)System.Math.Round(nameWidth / total * 100, 1);
                var data = partsData;
                // Comparing after rounding keeps tiny drags that round to the same value from
                // raising the event.
                if (fillWeight != data.PropertyNameFillWeight)
                {
                    data.PropertyNameFillWeight = fillWeight;
                    // Listeners receive this control as sender and can read the new weight from
                    // the PartsData.
                    PropertyNameFillWeightChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }

    /// <summary>
    ///     セル上でマウスのボタンが押された時に発生する <see cref="DataGridView.CellMouseDown" /> イベントのハンドラ。
    /// </summary>
    /// <param name="sender">イベントの送信元。</param>
    /// <param name="e">
    ///     イベント ハンドラーのイベント データを含む DataGridViewCellMouseEventArgs。
    /// </param>
    private void PropertyDataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
    {
        // 行の中以外はユーザーの操作によるもの。
        if (e.RowIndex >= 0)
        {
            // Presses inside data rows leave the flag unchanged.
            GC.KeepAlive(this);
        }
        else
        {
            // A press on the header row, for example on a column divider, marks the width changes
            // that follow as user-driven.
            userColumnWidthChanged = true;
        }
    }

    /// <summary>
    ///     マウスのボタンが放された時に発生する <see cref="DataGridView.CellMouseUp" /> イベントのハンドラ。
    /// </summary>
    /// <param name="sender">イベントの送信元。</param>
    /// <param name="e">
    ///     イベント ハンドラーのイベント データを含む DataGridViewCellMouseEventArgs。
    /// </param>
    private void PropertyDataGridView_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
    {
        // Any mouse release in the grid ends the drag, so later programmatic width changes are not
        // written back.
        userColumnWidthChanged = false;
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
        // When disposing, components are released first; the finally block still disposes the base
        // control if that throws.
        if (disposing)
        {
            try
            {
                DisposeComponents();
            }
            finally
            {
                base.Dispose(true);
            }

            return;
        }

        // On the finalizer path only the base class is disposed.
        base.Dispose(false);
    }
}
