/*
 * A DataGridView text cell that can draw up to three buttons (text, image, drop-down) along its
 * right edge, shrink the editing control and content area to make room for them, and raise click
 * events when they are pressed. Each display setting is a nullable per-cell override that falls
 * back to the owning DataGridViewCustomTextColumn when unset. Paint, HitTest and
 * PositionEditingPanel all use the same layout. The text button sits rightmost, then the image
 * button, then the drop-down button, and each is ButtonWidth wide, or as wide as the cell height
 * minus one device unit. The mouse handlers store press and hover state in fields that Paint
 * reads, and on release over a button they raise the matching cell event and forward it to the
 * column. When the column has a ValueList, the drop-down button opens a list that writes the
 * chosen value into the cell, and content painting shows the mapped name instead of the raw value.
 */
using ValleLia.Tools;

using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// DataGridView上でカスタムテキストセルを表す機能を提供します。
    /// </summary>
    public class DataGridViewCustomTextCell
        : DataGridViewTextBoxCell
    {
        #region メンバ変数

        /// <summary>
        /// Per-cell overrides for the matching public properties. Null means the value comes from
        /// the owning DataGridViewCustomTextColumn, or is false, null or 0 when the column is of
        /// another type.
        /// </summary>
        private bool? showDropDownButton;
        private bool? showImageButton;
        private bool? showTextButton;
        private string buttonImageKey;
        private string buttonText;
        private int? buttonWidth;
        private string formatString;
        /// <summary>
        /// True from a plain left press on a button until the next left release or mouse leave.
        /// While it is set, hovering over a button shows it pressed and the base click handling is
        /// skipped.
        /// </summary>
        private bool mouseDowning;
        /// <summary>
        /// Visual states of the three buttons, read by Paint and updated by the mouse handlers.
        /// Clone does not copy them.
        /// </summary>
        private ButtonState dropDownButtonState;
        private ButtonState imageButtonState;
        private ButtonState textButtonState;

        #endregion //メンバ変数

        #region ヘルパー列挙体

        /// <summary>
        /// Which part of the cell a point falls on: None outside the displayed cell, and Text
        /// anywhere inside it that no shown button covers.
        /// </summary>
        private enum HitTestResult
            : int
        {
            None,
            Text,
            DropDownButton,
            ImageButton,
            TextButton,
        }

        #endregion //ヘルパー列挙体

        #region 公開プロパティ

        /// <summary>
        /// ドロップダウンボタンの表示可能性の値を取得又は設定します。
        /// 設定した場合、カレントの値は上書きされます。
        /// </summary>
        public bool ShowDropDownButton
        {
            get
            {
                // An explicit per-cell value wins. Otherwise the column's setting is used, so
                // changing the column affects every cell that was never set.
                if (showDropDownButton.HasValue) { return showDropDownButton.Value; }
                if (OwningColumn is DataGridViewCustomTextColumn gridViewTextColumn)
                { return gridViewTextColumn.ShowDropDownButton; }
                return false;
            }
            set
            {
                // Skips only when an override already holds the same value. The first assignment
                // always stores an override, even if it equals the inherited column value, and
                // this property has no way back to inheriting.
                if ((showDropDownButton.HasValue) && (value == showDropDownButton.Value)) { return; }
                showDropDownButton = value;
                // Repaints the cell, and does nothing while the cell is not attached to a grid.
                DataGridView?.InvalidateCell(this);
            }
        }

        /// <summary>
        /// 画像ボタンの表示可能性の値を取得又は設定します。
        /// 設定した場合、カレントの値は上書きされます。
        /// </summary>
        public bool ShowImageButton
        {
            get
            {
                if (showImageButton.HasValue) { return showImageButton.Value; }
                if (OwningColumn is DataGridViewCustomTextColumn gridViewTextColumn)
                { return gridViewTextColumn.ShowImageButton; }
                return false;
            }
            set
            {
                if ((showImageButton.HasValue) && (value == showImageButton.Value)) { return; }
                showImageButton = value;
                DataGridView?.InvalidateCell(this);
            }
        }

        /// <summary>
        /// テキストボタンの表示可能性の値を取得又は設定します。
        /// 設定した場合、カレントの値は上書きされます。
        /// </summary>
        public bool ShowTextButton
        {
            get
            {
                if (showTextButton.HasValue) { return showTextButton.Value; }
                if (OwningColumn is DataGridViewCustomTextColumn gridViewTextColumn)
                { return gridViewTextColumn.ShowTextButton; }
                return false;
            }
            set
            {
                if ((showTextButton.HasValue) && (value == showTextButton.Value)) { return; }
                showTextButton = value;
                DataGridView?.InvalidateCell(this);
            }
        }

        /// <summary>
        /// ボタンの画像のキーを取得又は設定します。
        /// 設定した場合、カレントの値は上書きされます。
        /// </summary>
        public string ButtonImageKey
        {
            get
            {
                if (buttonImageKey != null) { return buttonImageKey; }
                if (OwningColumn is DataGridViewCustomTextColumn gridViewTextColumn)
                { return gridViewTextColumn.ButtonImageKey; }
                return null;
            }
            set
            {
                // Assigning null removes the override, so the getter falls back to the column
                // again. Assigning an equal string is ignored without a repaint.
                if (value == buttonImageKey) { return; }
                buttonImageKey = value;
                DataGridView?.InvalidateCell(this);
            }
        }

        /// <summary>
        /// ボタンのテキストを取得又は設定します。
        /// 設定した場合、カレントの値は上書きされます。
        /// </summary>
        public string ButtonText
        {
            get
            {
                if (buttonText != null) { return buttonText; }
                if (OwningColumn is DataGridViewCustomTextColumn gridViewTextColumn)
                { return gridViewTextColumn.ButtonText; }
                return null;
            }
            set
            {
                if (value == buttonText) { return; }
                buttonText = value;
                DataGridView?.InvalidateCell(this);
            }
        }

        /// <summary>
        /// ボタンの幅を取得又は設定します。
        /// 設定した場合、カレントの値は上書きされます。
        /// </summary>
        public int ButtonWidth
        {
            get
            {
                // 0 is the fallback when nothing is set. The layout code treats 0 as the cell
                // height minus one device unit.
                if (buttonWidth.HasValue) { return buttonWidth.Value; }
                if (OwningColumn is DataGridViewCustomTextColumn gridViewTextColumn)
                { return gridViewTextColumn.ButtonWidth; }
                return 0;
            }
            set
            {
                if ((buttonWidth.HasValue) && (value == buttonWidth.Value)) { return; }
                buttonWidth = value;
                DataGridView?.InvalidateCell(this);
            }
        }

        /// <summary>
        /// 書式設定指定文字列を取得又は設定します。
        /// 設定した場合、カレントの値は上書きされます。
        /// </summary>
        public string FormatString
        {
            get
            {
                // Paint passes this to string.Format as a composite format, so it needs a
                // placeholder such as {0}. Null or empty keeps the grid's own formatted value.
                if (formatString != null) { return formatString; }
                if (OwningColumn is DataGridViewCustomTextColumn gridViewTextColumn)
                { return gridViewTextColumn.FormatString; }
                return null;
            }
            set
            {
                if (value == formatString) { return; }
                formatString = value;
                DataGridView?.InvalidateCell(this);
            }
        }

        #endregion //公開プロパティ

        #region 公開メソッド

        /// <summary>
        /// このセルを複製するメソッドを提供します。
        /// </summary>
        /// <returns>
        /// このセルを複製したクローン
        /// </returns>
        public override object Clone()
        {
            // Returns null when the base clone is not of this type. Otherwise only the override
            // fields are copied here, not the press and hover fields.
            if (!(base.Clone() is DataGridViewCustomTextCell cell)) { return null; }
            cell.showDropDownButton = showDropDownButton;
            cell.showImageButton = showImageButton;
            cell.showTextButton = showTextButton;
            cell.buttonImageKey = buttonImageKey;
            cell.buttonText = buttonText;
            cell.buttonWidth = buttonWidth;
            cell.formatString = formatString;
            return cell;
        }

        /// <summary>Supports the .NET Framework infrastructure and is not intended to be used directly from your code.</summary>
        /// <returns>A <see cref="T:System.Drawing.Rectangle" /> that represents the bounds of the formatting area for the cell's editing control.</returns>
        /// <param name="cellBounds">A System.Drawing.Rectangle that contains the bounds of the cell. </param>
        /// <param name="cellClip">A System.Drawing.Rectangle that contains the visible bounds of the cell. </param>
        /// <param name="cellStyle">A System.Windows.Forms.DataGridViewCellStyle that contains the style characteristics of the cell. </param>
        /// <param name="singleVerticalBorderAdded">
        /// true to add a System.Windows.Forms.DataGridViewAdvancedBorderStyle.All value to the
        /// System.Windows.Forms.DataGridViewCell.AdjustedLeftInheritedBorderStyle property for the resized column; otherwise, false.
        /// </param>
        /// <param name="singleHorizontalBorderAdded">
        /// true to add a System.Windows.Forms.DataGridViewAdvancedBorderStyle.All value to the
        /// System.Windows.Forms.DataGridViewCell.AdjustedLeftInheritedBorderStyle property for the resized row; otherwise, false.
        /// </param>
        /// <param name="isFirstDisplayedColumn">true if cell to be painted resides in the first displayed column; otherwise, false. </param>
        /// <param name="isFirstDisplayedRow">true if cell to be painted resides in the first displayed row; otherwise, false.</param>
        public override Rectangle PositionEditingPanel(
            Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle,
            bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded,
            bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
        {
            // The editing control is narrowed by one button width per shown button, so the buttons
            // stay visible while editing.
            var buttonWidth = ButtonWidth;
            // Uses the same width rule as Paint and HitTest. For example, a cell 22 pixels high
            // with ToDevice(1) returning 1 gives buttons 21 pixels wide.
            if (buttonWidth == 0) { buttonWidth = cellBounds.Height - Application.DpiHelper.ToDevice(1); }

            //セルの幅から表示するボタンの幅を差し引く。
            var editingPanelBounds = cellBounds;
            // In that example, showing all three buttons makes the panel 63 pixels narrower. The
            // reduction depends only on the three Show properties, not on IsButtonShow or the
            // per-cell read-only attribute.
            if (ShowDropDownButton) { editingPanelBounds.Width -= buttonWidth; }
            if (ShowImageButton) { editingPanelBounds.Width -= buttonWidth; }
            if (ShowTextButton) { editingPanelBounds.Width -= buttonWidth; }

            // The narrowed rectangle is passed as both bounds and clip, so the editing control is
            // placed and clipped to the area left of the buttons.
            return base.PositionEditingPanel(editingPanelBounds, editingPanelBounds, cellStyle,
                singleVerticalBorderAdded, singleHorizontalBorderAdded,
                isFirstDisplayedColumn, isFirstDisplayedRow);
        }

        #endregion //公開メソッド

        #region 保護メソッド 継承

        /// <summary>
        /// 指定されたデバイス コンテキストにコンポジションの指定部分を描画します。
        /// </summary>
        /// <param name="graphics">
        /// このセルの描画に使用する System.Drawing.Graphics。
        /// </param>
        /// <param name="clipBounds">グリッドの系列領域 (grid scroll rectangle)。</param>
        /// <param name="cellBounds">描画するセル。</param>
        /// <param name="rowIndex">セルの行のインデックス。</param>
        /// <param name="cellState">セルの状態。</param>
        /// <param name="value">セルの値。</param>
        /// <param name="formattedValue">書式設定されたセルの値。</param>
        /// <param name="errorText">このセルに関連付けられているエラーメッセージ。</param>
        /// <param name="cellStyle">セルの書式設定とスタイルの情報。</param>
        /// <param name="advancedBorderStyle">行標準の高度に境界スタイルを指定する属性。</param>
        /// <param name="paintParts">セルの描画方法を指定する System.Windows.Forms.DataGridViewPaintParts の値のビットごとの組み合わせ。</param>
        protected override void Paint(
            Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle,
            DataGridViewPaintParts paintParts)
        {
            // Replaces the grid-supplied formatted value with string.Format(FormatString, value).
            // A format string that does not parse throws FormatException during painting.
            if (!string.IsNullOrEmpty(FormatString)) { formattedValue = string.Format(FormatString, value); }
            // The first pass masks out only ContentForeground, so background, selection and border
            // are painted before the buttons and content are drawn on top.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText,
                cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);
            if (paintParts.HasFlag(DataGridViewPaintParts.ContentForeground))
            {
                // Starts as the whole cell and is narrowed only when buttons are actually drawn.
                var contentBounds = cellBounds;
                // Reserved at the right and bottom edges so the buttons stop one device unit short
                // of the cell edges.
                var dashWidth = Application.DpiHelper.ToDevice(1);

                //ボタンが表示されるか。
                if (IsButtonShow(ColumnIndex, rowIndex))
                {
                    //プロパティにReadOnlyを揃えないので、ここに追加した。
                    var individualAttributeEventArgs = new DataGridViewCellIndividualAttributeEventArgs(
                        ColumnIndex, RowIndex, ReadOnly);
                    // Handlers may report a per-cell read-only state. Buttons are drawn unless a
                    // handler both sets Handled and reports ReadOnly, which is the same test
                    // HitTest uses to ignore button presses.
                    OnCellIndividualAttribute(individualAttributeEventArgs);
                    if ((!individualAttributeEventArgs.Handled) || (!individualAttributeEventArgs.ReadOnly))
                    {
                        var buttonHeight = cellBounds.Height - dashWidth;
                        var buttonWidth = 0;
                        if (ButtonWidth != 0) { buttonWidth = ButtonWidth; }
                        else { buttonWidth = buttonHeight; }
                        // Counts the buttons already placed from the right edge, so each further
                        // button starts one more width to the left.
                        var count = 0;
                        if (ShowTextButton)
                        {
                            count++;
                            // The text button is always rightmost. With Right 200, width 21 and
                            // dash 1 it starts at x 178; an image button then starts at 157 and a
                            // drop-down button at 136.
                            var buttonX = cellBounds.Right - buttonWidth - dashWidth;
                            var buttonBounds = new Rectangle(buttonX, cellBounds.Top, buttonWidth, buttonHeight);
                            var buttonBackColor = cellStyle.SelectionBackColor; ;
                            var buttonState = textButtonState;
                            ControlPaint.DrawButton(graphics, buttonBounds, ButtonText, buttonBackColor, buttonState);
                        }
                        if (ShowImageButton)
                        {
                            count++;
                            var buttonX = cellBounds.Right - count * buttonWidth - dashWidth;
                            var buttonBounds = new Rectangle(buttonX, cellBounds.Top, buttonWidth, buttonHeight);
                            var imageBackColor = cellStyle.SelectionBackColor; ;
                            var buttonState = imageButtonState;
                            ControlPaint.DrawImageButton(graphics, buttonBounds, ButtonImageKey, imageBackColor, buttonState);
                        }
                        if (ShowDropDownButton)
                        {
                            count++;
                            var buttonX = cellBounds.Right - count * buttonWidth - dashWidth;
                            var buttonBounds = new Rectangle(buttonX, cellBounds.Top, buttonWidth, buttonHeight);
                            // When Application.MachineSpec.IsWindows10Later is true, the button
                            // area is first filled with the system control color as the background
                            // for DrawComboButton.
                            if (Application.MachineSpec.IsWindows10Later)
                            { graphics.FillRectangle(SystemBrushes.Control, buttonBounds); }
                            ControlPaint.DrawComboButton(graphics, buttonBounds, dropDownButtonState);
                        }
                        // The content area keeps the cell's left edge and loses one button width
                        // per drawn button. The dash unit is not subtracted here.
                        var contentWidth = cellBounds.Width - count * buttonWidth;
                        contentBounds = new Rectangle(cellBounds.Left, cellBounds.Top, contentWidth, cellBounds.Height);
                    }
                }
                var cellContentPaintingEventArgs = new DataGridViewCellContentPaintingEventArgs(
                    graphics, ColumnIndex, rowIndex, contentBounds,
                    cellBounds, clipBounds, cellStyle, cellState, value, formattedValue, errorText);
                // Cell handlers, then the column, then the ValueList name drawing may each paint
                // the content. The base text is painted into contentBounds only if none of them
                // marked the event handled.
                OnCellContentPainting(cellContentPaintingEventArgs);
                if (!cellContentPaintingEventArgs.Handled)
                {
                    base.Paint(graphics, clipBounds, contentBounds, rowIndex, cellState, value, formattedValue, errorText,
                    cellStyle, advancedBorderStyle, DataGridViewPaintParts.ContentForeground);
                }
            }
            // The border is painted once more, last, on top of the buttons and content. The first
            // pass had already included it.
            if (paintParts.HasFlag(DataGridViewPaintParts.Border))
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText,
                cellStyle, advancedBorderStyle, DataGridViewPaintParts.Border);
            }
        }

        /// <summary>
        /// カーソルがあるセルの部分にマウス ダウンが発生するときに発生する System.Windows.Forms.DataGridViewCell.MouseDown
        /// イベントを処理します。 このメソッドを使用して、マウス ダウン イベントを処理するユーザー コードを指定できます。
        /// </summary>
        /// <param name="e">
        /// 実行時にメソッドを呼び出すと、イベント データを含む System.Windows.Forms.DataGridViewCellMouseEventArgs
        /// を指定します。
        /// </param>
        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only a plain left press starts a button press. Other mouse buttons and any held
            // Shift, Ctrl or Alt key leave the states untouched.
            if (e.Button != MouseButtons.Left) { return; }
            if (Control.ModifierKeys != Keys.None) { return; }
            var point = e.Location;
            // e.Location is relative to the cell, which is the coordinate space HitTest expects.
            var hitTestResult = HitTest(e.ColumnIndex, e.RowIndex, point);
            switch (hitTestResult)
            {
                case HitTestResult.DropDownButton:
                    mouseDowning = true;
                    dropDownButtonState = ButtonState.Pressed;
                    break;
                case HitTestResult.ImageButton:
                    mouseDowning = true;
                    imageButtonState = ButtonState.Pressed;
                    break;
                case HitTestResult.TextButton:
                    mouseDowning = true;
                    textButtonState = ButtonState.Pressed;
                    break;
            }
            // Repaints even when the press landed on the text area. This needs the cell to be
            // attached to a grid.
            DataGridView.InvalidateCell(this);
        }

        /// <summary>
        /// System.Windows.Forms.DataGridView.MouseDoubleClick イベントまたは System.Windows.Forms.DataGridView.MouseUp
        /// イベントを発生させたマウス ボタンが System.Windows.Forms.MouseButtons.Left でない場合に発生する System.Windows.Forms.DataGridViewCell.MouseClick
        /// イベントを処理します。
        /// </summary>
        /// <param name="e">実行時にメソッドを呼び出すと、イベント データを含む System.Windows.Forms.DataGridViewCellMouseEventArgs を指定します。 </param>
        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            // While a button press is tracked, the base click handling is not run, so a press on a
            // button is not also handled as a click on the cell.
            if (!mouseDowning)
            {
                base.OnMouseClick(e);
            }
        }

        /// <summary>
        /// カーソルがあるセルの部分にマウス ボタンが解放されるときに発生する System.Windows.Forms.DataGridViewCell.MouseUp
        /// イベントを処理します。
        /// </summary>
        /// <param name="e">
        /// 実行時にメソッドを呼び出すと、イベント データを含む System.Windows.Forms.DataGridViewCellMouseEventArgs
        /// を指定します。
        /// </param>
        protected override void OnMouseUp(DataGridViewCellMouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Left) { return; }
            // A release not preceded by a press on a button does nothing beyond the base handling.
            if (mouseDowning)
            {
                // All states are reset first, then the button under the pointer at release is
                // marked Hot, so the cell shows hover feedback right after the release.
                mouseDowning = false;
                dropDownButtonState = ButtonState.Normal;
                imageButtonState = ButtonState.Normal;
                textButtonState = ButtonState.Normal;
                var point = e.Location;
                var hitTestResult = HitTest(e.ColumnIndex, e.RowIndex, point);
                switch (hitTestResult)
                {
                    case HitTestResult.DropDownButton:
                        dropDownButtonState = ButtonState.Hot;
                        break;
                    case HitTestResult.ImageButton:
                        imageButtonState = ButtonState.Hot;
                        break;
                    case HitTestResult.TextButton:
                        textButtonState = ButtonState.Hot;
                        break;
                }
                DataGridView.InvalidateCell(this);
                // The click is raised for the button under the pointer at release, whichever
                // button was pressed. Releasing over text, or holding a modifier key, raises
                // nothing. At most one event fires, because the hit test marks only one button
                // Hot.
                if (Control.ModifierKeys != Keys.None) { return; }
                if (dropDownButtonState == ButtonState.Hot)
                {
                    OnDropDownButtonClicked(new DataGridViewCellEventArgs(
                        e.ColumnIndex, e.RowIndex));
                }
                else if (imageButtonState == ButtonState.Hot)
                {
                    OnImageButtonClicked(new DataGridViewCellEventArgs(
                        e.ColumnIndex, e.RowIndex));
                }
                else if (textButtonState == ButtonState.Hot)
                {
                    OnTextButtonClicked(new DataGridViewCellEventArgs(
                        e.ColumnIndex, e.RowIndex));
                }
            }
        }

        /// <summary>
        /// マウス ポインターが System.Windows.Forms.DataGridView 内で移動されるときに発生する System.Windows.Forms.DataGridView.MouseMove
        /// イベントを処理します。
        /// </summary>
        /// <param name="e">実行時にメソッドを呼び出すと、イベント データを含む System.Windows.Forms.DataGridViewCellMouseEventArgs。 </param>
        protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
        {
            base.OnMouseMove(e);
            // The previous states are kept so the cell is repainted only when a state changes, not
            // on every mouse move.
            var dropDownButtonSave = dropDownButtonState;
            var imageButtonSave = imageButtonState;
            var textButtonSave = textButtonState;
            dropDownButtonState = ButtonState.Normal;
            imageButtonState = ButtonState.Normal;
            textButtonState = ButtonState.Normal;
            var point = e.Location;
            var hitTestResult = HitTest(e.ColumnIndex, e.RowIndex, point);
            switch (hitTestResult)
            {
                case HitTestResult.DropDownButton:
                    // During a press, whichever button the pointer is over shows Pressed. Moving
                    // off it returns it to Normal until the pointer comes back.
                    dropDownButtonState = mouseDowning ? ButtonState.Pressed : ButtonState.Hot;
                    break;
                case HitTestResult.ImageButton:
                    imageButtonState = mouseDowning ? ButtonState.Pressed : ButtonState.Hot;
                    break;
                case HitTestResult.TextButton:
                    textButtonState = mouseDowning ? ButtonState.Pressed : ButtonState.Hot;
                    break;
            }
            // One invalidation repaints the whole cell, so the first changed state is enough to
            // trigger it.
            if (dropDownButtonState != dropDownButtonSave)
            {
                DataGridView.InvalidateCell(this);
            }
            else if (imageButtonState != imageButtonSave)
            {
                DataGridView.InvalidateCell(this);
            }
            else if (textButtonState != textButtonSave)
            {
                DataGridView.InvalidateCell(this);
            }
        }

        /// <summary>
        /// カーソルがレイアウトあるいは描画エリアの境界内に移動した一番最近のセルから現在のセルに移動したときに発生する
        /// System.Windows.Forms.DataGridView.CellMouseLeave イベントを処理します。
        /// </summary>
        /// <param name="rowIndex">
        /// カーソルが物理列にある場合は、カーソルが入っている現在のセルの行インデックス。 そうでない場合は、-1。
        /// </param>
        protected override void OnMouseLeave(int rowIndex)
        {
            base.OnMouseLeave(rowIndex);
            // Leaving the cell cancels a press in progress, so a later release finds mouseDowning
            // false and raises no click.
            mouseDowning = false;
            dropDownButtonState = ButtonState.Normal;
            imageButtonState = ButtonState.Normal;
            textButtonState = ButtonState.Normal;
            DataGridView.InvalidateCell(this);
        }

        #endregion //保護メソッド 継承

        #region 公開イベント

        /// <summary>ドロップダウンボタンがクリックされた時に発生します。</summary>
        public event DataGridViewCellEventHandler DropDownButtonClicked;

        /// <summary>画像ボタンがクリックされた時に発生します。</summary>
        public event DataGridViewCellEventHandler ImageButtonClicked;

        /// <summary>テキストボタンがクリックされた時に発生します。</summary>
        public event DataGridViewCellEventHandler TextButtonClicked;

        /// <summary>セルの内容を描画する時に発生します。</summary>
        public event System.EventHandler<DataGridViewCellContentPaintingEventArgs> CellContentPainting;

        /// <summary>セルの個別の属性を取得する時に発生します。</summary>
        public event System.EventHandler<DataGridViewCellIndividualAttributeEventArgs> CellIndividualAttribute;

        #endregion //公開イベント

        #region protected メソッド

        /// <summary>
        /// Raises the cell's own event first, then forwards to the column. Only then, if the column
        /// has a ValueList, is a list popup opened at the cell.
        /// </summary>
        protected virtual void OnDropDownButtonClicked(DataGridViewCellEventArgs e)
        {
            raise_DropDownButtonClicked(this, e);
            if (OwningColumn is DataGridViewCustomTextColumn column)
            {
                column.OnDropDownButtonClicked(e);
                if (column.ValueList != null)
                {
                    var dropDown = new DropDownFormListBox();
                    dropDown.SetDropDownItems(column.ValueList);
                    // Preselects the entry that matches the current value. A value that is not a
                    // string reaches the indexer as null.
                    dropDown.SelectedIndex = column.ValueList[Value as string];
                    // The cell's display rectangle is converted to screen coordinates because the
                    // list is a separate form positioned on the screen.
                    var rectangle = DataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                    var screenRectangle = DataGridView.RectangleToScreen(rectangle);
                    dropDown.CalcBounds(screenRectangle);
                    // The choice comes back through DropDownFormListBox_Selected, which writes it
                    // into this cell.
                    dropDown.Selected += DropDownFormListBox_Selected;
                    dropDown.Show();
                    return;
                }
            }
        }

        /// <summary>
        /// Subscribers on the cell are notified before the column's handler runs.
        /// </summary>
        protected virtual void OnImageButtonClicked(DataGridViewCellEventArgs e)
        {
            raise_ImageButtonClicked(this, e);
            if (OwningColumn is DataGridViewCustomTextColumn column)
            {
                column.OnImageButtonClicked(e);
            }
        }

        protected virtual void OnTextButtonClicked(DataGridViewCellEventArgs e)
        {
            raise_TextButtonClicked(this, e);
            if (OwningColumn is DataGridViewCustomTextColumn column)
            {
                column.OnTextButtonClicked(e);
            }
        }

        /// <summary>
        /// Runs three stages in order: cell subscribers, then the column while the event is not
        /// handled, then a built-in fallback that draws the ValueList name.
        /// </summary>
        protected virtual void OnCellContentPainting(DataGridViewCellContentPaintingEventArgs e)
        {
            raise_CellContentPainting(this, e);
            if (!e.Handled)
            {
                if (OwningColumn is DataGridViewCustomTextColumn column)
                {
                    column.OnCellContentPainting(e);
                }
            }
            if (!e.Handled)
            {
                if (OwningColumn is DataGridViewCustomTextColumn column)
                {
                    if (column.ValueList != null)
                    {
                        // Looks up the display name for the stored string value. When no name is
                        // found, the event stays unhandled and Paint draws the formatted value
                        // instead.
                        var name = column.ValueList.get_NameOfValue(Value as string);
                        if (name != null)
                        {
                            // Selected cells use the style's selection colors so the drawn name
                            // matches the grid's selection highlight.
                            if (e.State.HasFlag(DataGridViewElementStates.Selected))
                            {
                                var backColor = e.Style.SelectionBackColor;
                                var foreColor = e.Style.SelectionForeColor;
                                var rectangle = e.Bounds;
                                ControlPaint.DrawTextItem(e.Graphics, name, e.Style.Font, rectangle, foreColor, backColor);
                            }
                            else
                            {
                                var backColor = e.Style.BackColor;
                                var foreColor = e.Style.ForeColor;
                                var rectangle = e.Bounds;
                                ControlPaint.DrawTextItem(e.Graphics, name, e.Style.Font, rectangle, foreColor, backColor);
                            }
                            // Marking the event handled makes Paint skip the base content drawing,
                            // which would otherwise draw the raw value over the name.
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The column runs after the cell subscribers whether or not they set Handled, so the
        /// column has the last word on the reported attributes.
        /// </summary>
        protected virtual void OnCellIndividualAttribute(DataGridViewCellIndividualAttributeEventArgs e)
        {
            raise_CellIndividualAttribute(this, e);
            if (OwningColumn is DataGridViewCustomTextColumn column)
            {
                column.OnCellIndividualAttribute(e);
            }
        }

        #endregion //protected メソッド

        #region private メソッド

        /// <summary>
        /// Decides whether buttons appear for a cell according to the grid's SelectionMode. It
        /// reads DataGridView directly, so the cell must be attached to a grid.
        /// </summary>
        private bool IsButtonShow(int columnIndex, int rowIndex)
        {
            switch (DataGridView.SelectionMode)
            {
                default:
                    // CellSelect and any mode not listed below: only the current cell shows
                    // buttons.
                    return (DataGridView.CurrentCellAddress.X == columnIndex) &&
                        (DataGridView.CurrentCellAddress.Y == rowIndex);
                case DataGridViewSelectionMode.FullRowSelect:
                    // Every cell of a selected row shows buttons.
                    return DataGridView.Rows.GetRowState(rowIndex).HasFlag(DataGridViewElementStates.Selected);
                case DataGridViewSelectionMode.FullColumnSelect:
                    return DataGridView.Columns[columnIndex].Selected;
                // The header-select modes combine two rules: every cell of a selected row (or
                // column) shows buttons, and so does the current cell.
                case DataGridViewSelectionMode.RowHeaderSelect:
                    if (!DataGridView.Rows.GetRowState(rowIndex).HasFlag(DataGridViewElementStates.Selected))
                    {
                        return (DataGridView.CurrentCellAddress.X == columnIndex) &&
                            (DataGridView.CurrentCellAddress.Y == rowIndex);
                    }
                    return true;
                case DataGridViewSelectionMode.ColumnHeaderSelect:
                    if (!DataGridView.Columns[columnIndex].Selected)
                    {
                        return (DataGridView.CurrentCellAddress.X == columnIndex) &&
                            (DataGridView.CurrentCellAddress.Y == rowIndex);
                    }
                    return true;
            }
        }

        /// <summary>
        /// Repeats Paint's button layout in cell-relative coordinates to find which button, if any,
        /// lies under p.
        /// </summary>
        private HitTestResult HitTest(int columnIndex, int rowIndex, Point p)
        {
            // Only the size of the displayed, clipped rectangle is used. The origin is set to zero
            // because mouse locations are relative to the cell.
            var cellRectangle = DataGridView.GetCellDisplayRectangle(columnIndex, rowIndex, true);
            var size = cellRectangle.Size;
            var cellBounds = new Rectangle(Point.Empty, size);
            if (!cellBounds.Contains(p)) { return HitTestResult.None; }
            // When buttons are not shown, or a handler reports the cell read-only, every point
            // inside the cell counts as text, so no button press can start.
            if (!IsButtonShow(columnIndex, rowIndex)) { return HitTestResult.Text; }

            //プロパティにReadOnlyを揃えないので、ここに追加した。
            var individualAttributeEventArgs = new DataGridViewCellIndividualAttributeEventArgs(
                ColumnIndex, RowIndex, ReadOnly);
            OnCellIndividualAttribute(individualAttributeEventArgs);
            if ((individualAttributeEventArgs.Handled) && (individualAttributeEventArgs.ReadOnly))
                { return HitTestResult.Text; }

            var dashWidth = Application.DpiHelper.ToDevice(1);

            var buttonHeight = cellBounds.Height - dashWidth;
            int buttonWidth;
            if (ButtonWidth != 0) { buttonWidth = ButtonWidth; }
            else { buttonWidth = buttonHeight; }
            var count = 0;
            if (ShowTextButton)
            {
                count++;
                var buttonX = cellBounds.Right - buttonWidth - dashWidth;
                var buttonBounds = new Rectangle(buttonX, cellBounds.Top, buttonWidth, buttonHeight);
                if (buttonBounds.Contains(p)) { return HitTestResult.TextButton; }
            }
            if (ShowImageButton)
            {
                count++;
                var buttonX = cellBounds.Right - count * buttonWidth - dashWidth;
                var buttonBounds = new Rectangle(buttonX, cellBounds.Top, buttonWidth, buttonHeight);
                if (buttonBounds.Contains(p)) { return HitTestResult.ImageButton; }
            }
            if (ShowDropDownButton)
            {
                // For a read-only cell the drop-down test does not check position. Any point not
                // already claimed by the text or image button counts as the drop-down button, so
                // clicking on the text also opens the list.
                if (ReadOnly)
                { return HitTestResult.DropDownButton; }
                else
                {
                    // Editable cells use the normal position, count + 1 widths from the right,
                    // which matches where Paint draws the button.
                    var buttonX = cellBounds.Right - (count + 1) * buttonWidth - dashWidth;
                    var buttonBounds = new Rectangle(buttonX, cellBounds.Top, buttonWidth, buttonHeight);
                    if (buttonBounds.Contains(p)) { return HitTestResult.DropDownButton; }
                }
            }
            return HitTestResult.Text;
        }

        /// <summary>
        /// Ignores indexes outside the column's ValueList. For a valid index, the column's
        /// OnValueListSelecting can cancel the change before the cell's Value is set.
        /// </summary>
        private void DropDownFormListBox_Selected(object sender, SelectedIndexEventArgs e)
        {
            if (OwningColumn is DataGridViewCustomTextColumn column)
            {
                if (column.ValueList != null)
                {
                    if (e.Index >= 0)
                    {
                        var count = column.ValueList.Count;
                        if (e.Index < count)
                        {
                            var valueList = column.ValueList;
                            // args starts with the selected entry's Value, and the value written
                            // to the cell is read back from args after the column has seen it.
                            var args = new SelectingIndexEventArgs(e.Index, valueList[e.Index].Value);
                            column.OnValueListSelecting(this, args);
                            if (!args.Cancel)
                            {
                                Value = args.Value;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>このイベントハンドラーのメソッドを呼び出します。</summary>
        /// <param name="value0">実引数 'value0' をメソッドのパラメーター 'sender' に渡します。</param>
        /// <param name="value1">実引数 'value1' をメソッドのパラメーター 'e' に渡します。</param>
        protected void raise_DropDownButtonClicked(object value0, DataGridViewCellEventArgs value1)
        {
            // Invokes only the handlers attached to this cell, passing value0 as the sender and
            // value1 as the event data. Nothing happens when no handlers are attached.
            if (DropDownButtonClicked != null) { DropDownButtonClicked(value0, value1); }
        }

        /// <summary>このイベントハンドラーのメソッドを呼び出します。</summary>
        /// <param name="value0">実引数 'value0' をメソッドのパラメーター 'sender' に渡します。</param>
        /// <param name="value1">実引数 'value1' をメソッドのパラメーター 'e' に渡します。</param>
        protected void raise_ImageButtonClicked(object value0, DataGridViewCellEventArgs value1)
        {
            if (ImageButtonClicked != null) { ImageButtonClicked(value0, value1); }
        }

        /// <summary>このイベントハンドラーのメソッドを呼び出します。</summary>
        /// <param name="value0">実引数 'value0' をメソッドのパラメーター 'sender' に渡します。</param>
        /// <param name="value1">実引数 'value1' をメソッドのパラメーター 'e' に渡します。</param>
        protected void raise_TextButtonClicked(object value0, DataGridViewCellEventArgs value1)
        {
            if (TextButtonClicked != null) { TextButtonClicked(value0, value1); }
        }

        /// <summary>このイベントハンドラーのメソッドを呼び出します。</summary>
        /// <param name="value0">実引数 'value0' をメソッドのパラメーター 'sender' に渡します。</param>
        /// <param name="value1">実引数 'value1' をメソッドのパラメーター 'e' に渡します。</param>
        protected void raise_CellContentPainting(object value0, DataGridViewCellContentPaintingEventArgs value1)
        {
            // Handlers called here can set Handled on value1, and OnCellContentPainting checks
            // that flag afterwards.
            if (CellContentPainting != null) { CellContentPainting(value0, value1); }
        }

        /// <summary>このイベントハンドラーのメソッドを呼び出します。</summary>
        /// <param name="value0">実引数 'value0' をメソッドのパラメーター 'sender' に渡します。</param>
        /// <param name="value1">実引数 'value1' をメソッドのパラメーター 'e' に渡します。</param>
        protected void raise_CellIndividualAttribute(object value0, DataGridViewCellIndividualAttributeEventArgs value1)
        {
            // Handlers can set Handled and ReadOnly on value1, and Paint and HitTest read both
            // after the call.
            if (CellIndividualAttribute != null) { CellIndividualAttribute(value0, value1); }
        }
    #endregion //private メソッド
    }
}
