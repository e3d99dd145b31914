/*
 * Manages a list of construction divisions held in one ConstructDivisionSetting, shown as grid
 * rows whose Tag holds each ConstructDivisionInfo. The host settings dialog drives it through
 * ImportSettings, UpdatePanel and ExportSettings. UpdatePanel pulls in the article mark setting
 * and custom patterns, resets pattern IDs that point to missing custom patterns, and rebuilds the
 * grid. Add and edit go through ConstructDivisionSettingEditDialog, and each result is written to
 * both the setting and its row. Delete is refused while a division is in use. Drag or button moves
 * are mirrored into the setting's Order, and the pattern column is painted by hand from the
 * patterns field.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using MessageBox = ValleLia.Application.MessageBox;
using ControlPaint = ValleLia.Forms.ControlPaint;
using ButtonState = ValleLia.Forms.ButtonState;
using DataGridView = ValleLia.Forms.Controls.DataGridView;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Electric
{
    public partial class ConstructDivisionSettingPanel : UserControl, ILocalSettingsPanel,
                                                         ILocalSettingsConstructDivisionSetting
    {
        /// <summary>
        /// Builds the controls and creates an empty setting plus a PatternsEx over the application
        /// patterns. If any step throws, the control is disposed before the exception is rethrown,
        /// so a half-built panel does not keep its handles.
        /// </summary>
        public ConstructDivisionSettingPanel()
        {
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                this.constructDivisionSetting = new ValleLia.Tools.ConstructDivisionSetting();
                this.patterns = new PatternsEx(Application.Patterns);

                // -1 marks that no row's pattern drop-down is being edited.
                this.editingRowIndex = -1;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Sets up the grid so users cannot add, delete or resize rows. It allows a single full-row
        /// selection, supports reordering by drag-drop, and moves rows through the up and down
        /// buttons. All three columns are read-only and unsortable, so rows change only through the
        /// handlers below.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ConstructDivisionSettingPanel));
            this.addButton = new System.Windows.Forms.Button();
            this.delButton = new System.Windows.Forms.Button();
            this.upButton = new ValleLia.Forms.Controls.FlatButton();
            this.downButton = new ValleLia.Forms.Controls.FlatButton();
            this.patternGridView = new ValleLia.Forms.Controls.DataGridView();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.patternColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnHeight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonEdit = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.patternGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // delButton
            // 
            resources.ApplyResources(this.delButton, "delButton");
            this.delButton.Name = "delButton";
            this.delButton.UseVisualStyleBackColor = true;
            this.delButton.Click += new System.EventHandler(this.DelButton_Click);
            // 
            // upButton
            // 
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            this.upButton.ShowText = false;
            // 
            // downButton
            // 
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.ButtonImageKey = "ArrowDown";
            this.downButton.FlatStyle = false;
            this.downButton.Name = "downButton";
            this.downButton.ShowImage = true;
            this.downButton.ShowText = false;
            // 
            // patternGridView
            // 
            this.patternGridView.AllowDrop = true;
            this.patternGridView.AllowUserToAddRows = false;
            this.patternGridView.AllowUserToDeleteRows = false;
            this.patternGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.patternGridView, "patternGridView");
            this.patternGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.patternGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.patternGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.patternGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.nameColumn,
            this.patternColumn,
            this.columnHeight});
            this.patternGridView.EnabledDragAutoFillMode = ((ValleLia.Forms.Controls.DataGridViewDragAutoFillMode)(0));
            this.patternGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.patternGridView.MultiSelect = false;
            this.patternGridView.Name = "patternGridView";
            this.patternGridView.NotSelectColumns = new int[0];
            this.patternGridView.RowHeadersVisible = false;
            this.patternGridView.RowsDownButton = this.downButton;
            this.patternGridView.RowsUpButton = this.upButton;
            this.patternGridView.RowTemplate.Height = 20;
            this.patternGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.patternGridView.RowsMoveInsert += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.PatternGridView_RowsMoveInsert);
            this.patternGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.PatternGridView_CellDoubleClick);
            this.patternGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.PatternGridView_CellEndEdit);
            this.patternGridView.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.PatternGridView_CellMouseEnter);
            this.patternGridView.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.PatternGridView_CellMouseLeave);
            this.patternGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.PatternGridView_CellPainting);
            this.patternGridView.SelectionChanged += new System.EventHandler(this.PatternGridView_SelectionChanged);
            // 
            // nameColumn
            // 
            this.nameColumn.FillWeight = 50.76142F;
            resources.ApplyResources(this.nameColumn, "nameColumn");
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.ReadOnly = true;
            this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // patternColumn
            // 
            this.patternColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.patternColumn, "patternColumn");
            this.patternColumn.Name = "patternColumn";
            this.patternColumn.ReadOnly = true;
            this.patternColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // columnHeight
            // 
            this.columnHeight.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.columnHeight.FillWeight = 36F;
            resources.ApplyResources(this.columnHeight, "columnHeight");
            this.columnHeight.Name = "columnHeight";
            this.columnHeight.ReadOnly = true;
            this.columnHeight.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // buttonEdit
            // 
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.ButtonEdit_Click);
            // 
            // ConstructDivisionSettingPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.delButton);
            this.Controls.Add(this.patternGridView);
            this.Name = "ConstructDivisionSettingPanel";
            this.Load += new System.EventHandler(this.ConstructDivisionSettingPanel_Load);
            ((System.ComponentModel.ISupportInitialize)(this.patternGridView)).EndInit();
            this.ResumeLayout(false);
        }

        #region public properties

        /// <summary>
        /// The getter returns the live instance, not a copy, so callers' edits affect the panel
        /// directly.
        /// </summary>
        public ValleLia.Tools.ConstructDivisionSetting ConstructDivisionSetting
        {
            get
            {
                var result = this.constructDivisionSetting;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Copies into the existing object instead of replacing the field, so every holder
                // of the instance returned by the getter sees the new content.
                this.constructDivisionSetting.Copy(value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The setter also passes the value into patterns, so the grid painting and the edit dialog
        /// see the same custom patterns that ArrangementCustomPatternLinkIDs checks against.
        /// </summary>
        public CustomPatterns CustomPatterns
        {
            get
            {
                return this.customPatterns;
            }
            set
            {
                this.customPatterns = value;
                this.patterns.SetCustomPatterns(value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Returns the ID of the first selected row, or 0 when nothing is selected. MultiSelect is
        /// off, so there is at most one such row.
        /// </summary>
        public uint SelectedInfoID
        {
            get
            {
                foreach (DataGridViewRow row in this.patternGridView.SelectedRows)
                {
                    var result = ((ConstructDivisionInfo)row.Tag).ID;
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return 0;
            }
        }

        /// <summary>
        /// IDs already used elsewhere. DeleteConstructDivision refuses to delete any of them, and a
        /// null value skips that check.
        /// </summary>
        public UInt32Collection UsingIDs
        {
            set
            {
                this.usingIDs = value;
            }
        }

        /// <summary>
        /// Consulted on delete to refuse divisions referenced by an article mark. Null skips that
        /// check.
        /// </summary>
        public ArticleMarkSetting ArticleMarkSetting
        {
            get
            {
                return this.articleMarkSetting;
            }
            set
            {
                this.articleMarkSetting = value;
            }
        }

        #endregion

        #region ILocalSettingsPanel members

        /// <summary>
        /// Only copies the data in. The grid is rebuilt later by UpdatePanel or the Load handler.
        /// </summary>
        public virtual void ImportSettings(LocalSettingsData data)
        {
            this.constructDivisionSetting.Copy(data.ConstructDivisionSetting);
            GC.KeepAlive(this);
        }

        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            // Resets dangling custom pattern references first, so exported data never names a
            // custom pattern that is absent.
            this.ArrangementCustomPatternLinkIDs();
            data.ConstructDivisionSetting.Copy(this.constructDivisionSetting);
            status.ExportConstructDivisionSetting = true;
            GC.KeepAlive(this);
        }

        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
            // The order matters here. CustomPatterns must be set before
            // ArrangementCustomPatternLinkIDs, which reads the customPatterns field, and the grid
            // is rebuilt last from the corrected data.
            this.ArticleMarkSetting = dialog.GetArticleMarkSetting();
            this.CustomPatterns = dialog.GetCustomPatterns();
            this.ArrangementCustomPatternLinkIDs();
            this.SetConstructDivisionListView();
        }

        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }

        #endregion

        #region ILocalSettingsConstructDivisionSetting members

        public virtual ValleLia.Tools.ConstructDivisionSetting GetConstructDivisionSetting()
        {
            // Returns a clone, so the caller cannot change the panel's state through it.
            var result = this.ConstructDivisionSetting.Clone();
            GC.KeepAlive(this);
            return result;
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Merges divisions read from a file into the panel's setting. overWrite replaces
        /// same-named divisions with the file's; otherwise the existing ones are kept. Pattern
        /// references are checked again and the list redrawn, as UpdatePanel does.
        /// </summary>
        internal void AddConstructDivisions(ValleLia.Tools.ConstructDivisionSetting setting, bool overWrite)
        {
            this.constructDivisionSetting.AddRange(setting, overWrite ? ValleLia.Tools.ConstructDivisionSetting.AdditionMode.Overwrite : ValleLia.Tools.ConstructDivisionSetting.AdditionMode.Keep);
            this.ArrangementCustomPatternLinkIDs();
            this.SetConstructDivisionListView();
            this.UpdateButtonStatus();
        }

        // 接続方式情報のうち、不正な参照のパターンIDを解消する
        // 不正な参照とは、存在しないカスタムパターンIDを持つインスタンス
        internal void ArrangementCustomPatternLinkIDs()
        {
            ConstructDivisionInfo info;
            var removeList = new List<ConstructDivisionInfo>();

            // 接続方式情報をリストアップする
            foreach (KeyValuePair<uint, ConstructDivisionInfo> pair in this.constructDivisionSetting.Infos.Dictionary)
            {
                info = pair.Value;
                // Only custom pattern IDs are checked. Built-in pattern IDs are left untouched.
                if (CustomPatterns.IsCustomPattern(info.PatternID))
                {
                    // カスタムパターン参照の場合
                    if (!this.customPatterns.Contains(info.PatternID))
                    {
                        // カスタムパターンに存在しないパターンIDだったら、デフォルトに置換
                        info.PatternID = 1;
                        removeList.Add(info);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Collects the names of all divisions, in dictionary order. These are passed to the edit
        /// dialog and used in CellEndEdit to detect duplicate names.
        /// </summary>
        private StringCollection GetUsingNames()
        {
            var result = new StringCollection();
            ConstructDivisionInfo info;
            foreach (KeyValuePair<uint, ConstructDivisionInfo> pair in this.constructDivisionSetting.Infos.Dictionary)
            {
                info = pair.Value;
                result.Add(info.Name);
            }
            GC.KeepAlive(this);
            return result;
        }

        // 接続方式情報リストビューの更新
        private void SetConstructDivisionListView()
        {
            // Rebuilds every row from GetInfoList. Column 1 gets no value because
            // PatternGridView_CellPainting draws it from the row's Tag.
            this.patternGridView.Rows.Clear();
            foreach (ConstructDivisionInfo info in this.constructDivisionSetting.GetInfoList())
            {
                int index = this.patternGridView.Rows.Add();
                this.patternGridView.Rows[index].Tag = info;
                this.patternGridView.Rows[index].Cells[0].Value = info.Name;
                string heightStr = info.Height.ToString();
                // Floor-type heights are shown as an offset with the sign inverted. FloorHeight
                // 300 shows "Floor height -300", FloorHeight -150 shows "Floor height +150", and 0
                // shows "Floor height +0". Other types show Height as is.
                if (info.Type == ConstructDivisionInfo.HeightType.Floor)
                {
                    string offsetHeight;
                    if (info.FloorHeight > 0)
                    {
                        offsetHeight = "-" + info.FloorHeight.ToString();
                    }
                    else
                    {
                        offsetHeight  = "+" + System.Math.Abs(info.FloorHeight).ToString();
                    }
                    heightStr = "Floor height " + offsetHeight;
                }
                this.patternGridView.Rows[index].Cells[2].Value = heightStr;

                // SelectedInfoID reads the grid's selection as it stands while rows are being
                // added, and the row whose ID matches it is selected.
                if (info.ID == this.SelectedInfoID)
                {
                    this.patternGridView.Rows[index].Selected = true;
                }
            }
            GC.KeepAlive(this);
        }

        // 接続方式情報の追加
        private void AddConstructDivision(ConstructDivisionSettingEditDialog dialog)
        {
            ConstructDivisionInfo info;

            // AddInfo assigns the new ID. The info is read back through that ID so the row's Tag
            // is the stored instance itself.
            uint id = this.constructDivisionSetting.AddInfo(
                dialog.Name, dialog.PatternID, dialog.Height, dialog.LinesFlag, dialog.Width, dialog.HeightType, dialog.FloorHeight);
            info = this.constructDivisionSetting.Infos[id];

            // Appends one row instead of rebuilding the grid, using the same height formatting as
            // SetConstructDivisionListView, and selects the new row.
            int index = this.patternGridView.Rows.Add();
            this.patternGridView.Rows[index].Tag = info;
            this.patternGridView.Rows[index].Cells[0].Value = info.Name;
            string heightStr = info.Height.ToString();
            if (dialog.HeightType == ConstructDivisionInfo.HeightType.Floor)
            {
                string offsetHeight;
                if (info.FloorHeight > 0)
                {
                    offsetHeight = "-" + info.FloorHeight.ToString();
                }
                else
                {
                    offsetHeight = "+" + System.Math.Abs(info.FloorHeight).ToString();
                }
                heightStr = "Floor height " + offsetHeight;
            }
            this.patternGridView.Rows[index].Cells[2].Value = heightStr;

            this.patternGridView.Rows[index].Selected = true;
            GC.KeepAlive(this);
        }

        // 接続方式情報の設定
        private void SetConstructDivision(ConstructDivisionSettingEditDialog dialog)
        {
            // Acts only when exactly one row is selected. That row's info is updated in place in
            // the setting, and only that row's Tag and cells are refreshed.
            if (this.patternGridView.SelectedRows.Count == 1)
            {
                this.constructDivisionSetting.SetInfo(this.SelectedInfoID,
                    dialog.Name, dialog.PatternID, dialog.Height, dialog.LinesFlag, dialog.Width, dialog.HeightType, dialog.FloorHeight);
                ConstructDivisionInfo info = this.constructDivisionSetting.Infos[this.SelectedInfoID];
                this.patternGridView.SelectedRows[0].Tag = info;
                this.patternGridView.SelectedRows[0].Cells[0].Value = info.Name;
                string heightStr = info.Height.ToString();
                if (dialog.HeightType == ConstructDivisionInfo.HeightType.Floor)
                {
                    string offsetHeight;
                    if (info.FloorHeight > 0)
                    {
                        offsetHeight = "-" + info.FloorHeight.ToString();
                    }
                    else
                    {
                        offsetHeight = "+" + System.Math.Abs(info.FloorHeight).ToString();
                    }
                    heightStr = "Floor height " + offsetHeight;
                }
                this.patternGridView.SelectedRows[0].Cells[2].Value = heightStr;
            }
            GC.KeepAlive(this);
        }

        // 本数符号 (物品記号) のどれかがこの施工区分を使っているか
        private bool FindArticleMarkReferenceID(uint id)
        {
            // Scans every article mark for a ConstructionID equal to id. A null setting counts as
            // no reference.
            if (this.articleMarkSetting != null)
            {
                foreach (ArticleMarkInfo info in this.articleMarkSetting.Infos.Values)
                {
                    if (info.ConstructionID == id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // 接続方式情報の削除
        private void DeleteConstructDivision(uint id)
        {
            // Finds the row whose Tag has the given ID by linear search. If no row matches,
            // nothing is removed and no message is shown.
            int index = 0;
            if (index < this.patternGridView.RowCount)
            {
                do
                {
                    if (id == ((ConstructDivisionInfo)this.patternGridView.Rows[index].Tag).ID)
                    {
                        // 使われている接続方式は削除を拒否する
                        if (this.usingIDs != null && this.usingIDs.Contains(id))
                        {
                            MessageBox.ShowWarning(
                                "\"" + this.constructDivisionSetting.Infos[id].Name + "\" cannot be deleted because it is used in drawing.",
                                "Deletion of installation method");
                            // Stops at the first matching row whether it was deleted or refused,
                            // since IDs are unique per row.
                            break;
                        }
                        // 企図記号で使われている接続方式は削除を拒否する
                        if (FindArticleMarkReferenceID(id))
                        {
                            MessageBox.ShowWarning(
                                "\"" + this.constructDivisionSetting.Infos[id].Name + "\" cannot be deleted because it is used in number of articles symbol.",
                                "Deletion of installation method");
                            break;
                        }
                        // The row is removed before the info, while the row still matches a live
                        // entry in the setting.
                        this.patternGridView.Rows.RemoveAt(index);
                        this.constructDivisionSetting.RemoveInfo(id);
                        break;
                    }

                    index++;
                } while (index < this.patternGridView.RowCount);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies a pattern picked from a drop-down to the row saved in editingRowIndexBak. This
        /// relies on DropDownListBox_Closed having run first to save that index. Index 0 is
        /// accepted without a lookup, and any other index only if patterns contains it.
        /// </summary>
        private void DropDownListBox_Selected(int index)
        {
            if (index == 0 || this.patterns.Contains((short)index))
            {
                var row = this.patternGridView.Rows[this.editingRowIndexBak];
                var info = (ConstructDivisionInfo)row.Tag;
                if (info != null)
                {
                    info.PatternID = (short)index;
                }
                this.patternGridView.InvalidateRow(this.editingRowIndexBak);
            }
            // Cleared after use, so a repeated selection does not apply to a stale row.
            this.editingRowIndexBak = -1;
        }

        private void DropDownListBox_Closed(object sender, EventArgs e)
        {
            // Keeps the row index after the drop-down closes, because the selection callback
            // arrives after editingRowIndex has been reset.
            this.editingRowIndexBak = this.editingRowIndex;
            this.editingRowIndex = -1;
        }

        #endregion

        /// <summary>
        /// The first display of the grid and button states happens on Load, after any settings
        /// imported before the panel was shown.
        /// </summary>
        private void ConstructDivisionSettingPanel_Load(object sender, EventArgs e)
        {
            this.SetConstructDivisionListView();
            this.UpdateButtonStatus();
        }

        /// <summary>
        /// The Edit button is enabled only with exactly one selected row, matching the precondition
        /// of ButtonEdit_Click and SetConstructDivision.
        /// </summary>
        private void UpdateButtonStatus()
        {
            if (this.patternGridView.SelectedRows.Count == 1)
            {
                this.buttonEdit.Enabled = true;
                GC.KeepAlive(this);
                return;
            }
            this.buttonEdit.Enabled = false;
            GC.KeepAlive(this);
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            var usingNames = this.GetUsingNames();
            // The dialog starts with an empty name, pattern 1, width 2, manual height type and
            // zero heights. Its third argument is true here and false in ButtonEdit_Click.
            var dialog = new ConstructDivisionSettingEditDialog(this.patterns, usingNames, true);
            dialog.Name = "";
            dialog.PatternID = 1;
            dialog.LinesFlag = false;
            dialog.Width = 2;
            dialog.HeightType = ConstructDivisionInfo.HeightType.Manual;
            dialog.Height = 0;
            dialog.FloorHeight = 0;
            if (ModalDialog.Show(dialog) == DialogResult.OK)
            {
                AddConstructDivision(dialog);
                this.patternGridView.Invalidate();
            }
            GC.KeepAlive(this);
        }

        private void DelButton_Click(object sender, EventArgs e)
        {
            // With no selection, SelectedInfoID is 0, and only a row whose ID equals 0 could be
            // deleted.
            this.DeleteConstructDivision(this.SelectedInfoID);
        }

        private void PatternGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Only data cells of the pattern column are painted here. Other cells fall through to
            // default painting.
            if (e.RowIndex >= 0 && e.ColumnIndex == 1)
            {
                var foreColor = e.CellStyle.ForeColor;
                if ((e.State & DataGridViewElementStates.Selected) != 0)
                {
                    foreColor = e.CellStyle.SelectionForeColor;
                }

                var backColor = e.CellStyle.BackColor;
                if ((e.State & DataGridViewElementStates.Selected) != 0)
                {
                    backColor = e.CellStyle.SelectionBackColor;
                }

                var bounds = e.CellBounds;
                e.PaintBackground(bounds, false);

                var info = (ConstructDivisionInfo)patternGridView.Rows[e.RowIndex].Tag;
                var itemBounds = e.CellBounds;
                // Shrinks the drawing area by one pixel on the right and bottom, so the item stops
                // short of those cell edges.
                itemBounds.Width -= 1;
                itemBounds.Height -= 1;

                ControlPaint.DrawPatternItem(e.Graphics, this.patterns, info.PatternID, 1, this.patternGridView.Font, itemBounds, foreColor, backColor, info.LinesFlag);
                // Marks the cell as painted so the grid does not draw its own content over the
                // item.
                e.Handled = true;
                GC.KeepAlive(this);
                return;
            }
            GC.KeepAlive(this);
        }

        private void PatternGridView_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                GC.KeepAlive(this);
                return;
            }
            // Acts only when the hovered row is the selected row. The combo button state is set to
            // Normal over the pattern column and to Pushed over other columns, and the row is
            // repainted.
            foreach (DataGridViewCell cell in this.patternGridView.SelectedCells)
            {
                if (cell.RowIndex == e.RowIndex)
                {
                    if (e.ColumnIndex == 1)
                    {
                        this.comboButtonState = ButtonState.Normal;
                    }
                    else
                    {
                        this.comboButtonState = ButtonState.Pushed;
                    }
                    this.patternGridView.InvalidateRow(e.RowIndex);
                    break;
                }
            }
            GC.KeepAlive(this);
        }

        private void PatternGridView_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                GC.KeepAlive(this);
                return;
            }
            foreach (DataGridViewCell cell in this.patternGridView.SelectedCells)
            {
                if (cell.RowIndex == e.RowIndex)
                {
                    // Leaving any cell of the selected row sets the combo button state back to
                    // Pushed.
                    this.comboButtonState = ButtonState.Pushed;
                    this.patternGridView.InvalidateRow(e.RowIndex);
                    break;
                }
            }
            GC.KeepAlive(this);
        }

        private void PatternGridView_SelectionChanged(object sender, EventArgs e)
        {
            // Repaints the whole grid, because selection colors in the hand-drawn pattern column
            // change with the selection.
            this.patternGridView.Invalidate();
            this.UpdateButtonStatus();
        }

        private void PatternGridView_RowsMoveInsert(object sender, DataGridViewRowsMoveInsertEventArgs e)
        {
            // Takes the IDs of the moved rows and inserts them into Order at the target row index.
            // This keeps the saved order equal to the order the user sees.
            var idList = new UInt32Collection();
            foreach (var index in e.RowIndexes)
            {
                idList.Add(((ConstructDivisionInfo)this.patternGridView.Rows[index].Tag).ID);
            }
            this.constructDivisionSetting.Order.InsertOrders(idList, e.TargetRowIndex);
            GC.KeepAlive(this);
        }

        private void PatternGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex == 0)
            {
                var name = (string)this.patternGridView[e.ColumnIndex, e.RowIndex].Value;
                var usingNames = this.GetUsingNames();
                // Drops the row's own current name first, so keeping a name unchanged is not
                // reported as a duplicate.
                usingNames.Remove(((ConstructDivisionInfo)this.patternGridView.Rows[e.RowIndex].Tag).Name);

                if (string.IsNullOrEmpty(name))
                {
                    // An empty name restores the previous name from the Tag.
                    this.patternGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = ((ConstructDivisionInfo)this.patternGridView.Rows[e.RowIndex].Tag).Name;
                }
                else if (usingNames.Contains(name))
                {
                    MessageBox.ShowError("\"" + name + "\" has been already used.", "Change of name");
                    // After a duplicate-name error the cell is put back into edit mode instead of
                    // being accepted.
                    this.patternGridView.BeginEdit(true);
                }
                else
                {
                    ((ConstructDivisionInfo)this.patternGridView.Rows[e.RowIndex].Tag).Name = name;
                }
                
                GC.KeepAlive(this);
                return;
            }
            GC.KeepAlive(this);
        }

        private void ButtonEdit_Click(object sender, EventArgs e)
        {
            var usingNames = this.GetUsingNames();
            var dialog = new ConstructDivisionSettingEditDialog(this.patterns, usingNames, false);
            // Loads the selected division's current values into the dialog. This needs a selected
            // row, which UpdateButtonStatus and CellDoubleClick ensure.
            dialog.Name = this.constructDivisionSetting.Infos[this.SelectedInfoID].Name;
            dialog.PatternID = this.constructDivisionSetting.Infos[this.SelectedInfoID].PatternID;
            dialog.LinesFlag = this.constructDivisionSetting.Infos[this.SelectedInfoID].LinesFlag;
            dialog.Width = this.constructDivisionSetting.Infos[this.SelectedInfoID].Width;
            dialog.HeightType = this.ConstructDivisionSetting.Infos[this.SelectedInfoID].Type;
            dialog.Height = this.constructDivisionSetting.Infos[this.SelectedInfoID].Height;
            dialog.FloorHeight = this.constructDivisionSetting.Infos[this.SelectedInfoID].FloorHeight;
            if (ModalDialog.Show(dialog) == DialogResult.OK)
            {
                this.SetConstructDivision(dialog);
                this.patternGridView.Invalidate();
            }
            GC.KeepAlive(this);
        }

        private void PatternGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Opens the same edit dialog as the Edit button, under the same single-selection
            // condition.
            if (this.patternGridView.SelectedRows.Count == 1)
            {
                this.ButtonEdit_Click(sender, e);
            }
        }

        #region Dispose

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // On explicit disposal, the components container is disposed if present.
            // base.Dispose(true) runs in a finally block, so it runs even if that throws.
            // Finalizer-path disposal goes straight to base.Dispose(false).
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                    GC.KeepAlive(this);
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }

        #endregion

        #region private fields

        private FlatButton upButton;
        private FlatButton downButton;
        private Button addButton;
        private Button delButton;
        private DataGridView patternGridView;
        private Button buttonEdit;
        private DataGridViewTextBoxColumn nameColumn;
        private DataGridViewTextBoxColumn patternColumn;
        private DataGridViewTextBoxColumn columnHeight;
        private IContainer components;

        private CustomPatterns customPatterns;
        private PatternsEx patterns;
        /// <summary>
        /// Set by the mouse enter and leave handlers for the selected row.
        /// </summary>
        private ButtonState comboButtonState;

        /// <summary>
        /// Created once in the constructor and only copied into afterwards, so its reference stays
        /// the same for the panel's lifetime.
        /// </summary>
        private ValleLia.Tools.ConstructDivisionSetting constructDivisionSetting;
        private ArticleMarkSetting articleMarkSetting;
        private UInt32Collection usingIDs;
        /// <summary>
        /// Row whose pattern drop-down is open, or -1 when none is open.
        /// </summary>
        private int editingRowIndex;
        /// <summary>
        /// Row saved when the drop-down closes, for DropDownListBox_Selected to use, then reset to
        /// -1.
        /// </summary>
        private int editingRowIndexBak;

        #endregion
    }
}
