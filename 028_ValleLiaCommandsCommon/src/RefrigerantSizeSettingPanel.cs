/*
 * A WinForms panel that edits one refrigerant size setting. Options at the top (size view order,
 * ascending or descending, name type for two- and three-tube entries, pipe order, auto-sort) and a
 * grid of size entries all read from and write to a single RefrigerantSizeSetting that the panel
 * creates and owns. Most control handlers write one value into that setting and then call
 * UpdateControls, which rebuilds every control and the grid from it. Grid rows carry cloned
 * entries in their Tag, and a drag-drop reorder copies those tags back into the setting in grid
 * order. ImportSettings and ExportSettings move the setting in and out of LocalSettingsData by
 * copying.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	public class RefrigerantSizeSettingPanel : System.Windows.Forms.UserControl
        , ILocalSettingsPanel
	{
		#region メンバ変数 Member Variables

		private System.ComponentModel.Container	components = null;

		/// <summary>
		/// Created once in the constructor and later changed only through Copy, AddRange and the
		/// edit calls, so the reference returned by the RefrigerantSizeSetting getter stays the
		/// same for the panel's lifetime.
		/// </summary>
		RefrigerantSizeSetting refrigerantSizeSetting;

		#endregion

		#region コントロール Controls

        private ValleLia.Forms.Controls.DataGridView patternGridView;
		private System.Windows.Forms.Panel nameTypePanel;
        private ComboBoxWithHeadline sizeViewTypeComboBox;
		private System.Windows.Forms.Panel sortMethodPanel;
		private System.Windows.Forms.RadioButton ascendingRadio;
		private System.Windows.Forms.RadioButton descendingRadio;
        private ComboBoxWithHeadline pipeOrderComboBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.CheckBox checkBoxUsedRefrigerantSize;
		private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn patternColumn;
        private FlatButton buttonUp;
        private FlatButton buttonDown;
        private ComboBoxWithHeadline threeTubeComboBoxWithHeadline;
        private ComboBoxWithHeadline twoTubeComboBoxWithHeadline;
		private System.Windows.Forms.CheckBox isAutoSortCheckBox;
        private FlatButton editButton;
        private FlatButton delButton;
        private FlatButton addButton;

        #endregion

        #region フラグ Flags

        public RefrigerantSizeSetting RefrigerantSizeSetting
        {
            get { return refrigerantSizeSetting; }
            set
            {
                // Copies the incoming content into the owned instance rather than taking the
                // reference; a null value skips the copy but still redraws the controls.
                if (value != null) refrigerantSizeSetting.Copy(value);
                UpdateControls();
            }
        }

        public RefrigerantSizeInfo RefrigerantSizeInfo
        {
            get
            {
                // Returns the Tag of the first selected row, which is a clone made in
                // UpdateControls, or null when no row is selected.
                var gridRows = patternGridView.SelectedRows;
                RefrigerantSizeInfo rslt = null;
                if (gridRows != null && gridRows.Count > 0)
                {
                    rslt = gridRows[0].Tag as RefrigerantSizeInfo;
                }
                return rslt;
            }
            set
            {
                // Selects the grid row at the entry's index in the setting, which relies on rows
                // being in setting order; ClearSelection runs first, so an index of -1 or one past
                // the last row leaves nothing selected.
                int index = refrigerantSizeSetting.IndexOf(value);
                patternGridView.ClearSelection();
                if (index != -1 && index < patternGridView.Rows.Count)
                {
                    patternGridView.Rows[index].Selected = true;
                    patternGridView.CurrentCell = patternGridView.Rows[index].Cells[0];
                }
            }
        }

        public void AddRefrigerantSizeSetting(RefrigerantSizeSetting setting)
        {
            // Appends the other setting's entries to the owned one; null only redraws.
            if (setting != null) refrigerantSizeSetting.AddRange(setting);
            UpdateControls();
        }

        private void EnabledControls()
        {
            // Delete and edit need at least one entry; the auto-sort options below are usable only
            // while auto-sort is checked.
            byte canDelete = (byte)((refrigerantSizeSetting.Count == 0) ? 0 : 1);
            delButton.Enabled = (canDelete != (byte)0);

            byte canEdit = (byte)((refrigerantSizeSetting.Count == 0) ? 0 : 1);
            editButton.Enabled = (canEdit != (byte)0);

            if (isAutoSortCheckBox.Checked)
            {
                pipeOrderComboBox.Enabled = true;
                sortMethodPanel.Enabled = true;
                nameTypePanel.Enabled = true;
            }
            else
            {
                pipeOrderComboBox.Enabled = false;
                sortMethodPanel.Enabled = false;
                nameTypePanel.Enabled = false;
            }
        }

        /// <summary>
        /// コントロールの更新
        /// </summary>
        private void UpdateControls()
        {
            #region 自動振り分けタブ Automatic Sorting Tab

            checkBoxUsedRefrigerantSize.Checked = refrigerantSizeSetting.IsUsedRouteInformationLocalSettingFormat;

            // Changing Checked here raises isAutoSortCheckBox_CheckedChanged, which calls
            // ToAutoSort or ToManual and then UpdateControls again.
            isAutoSortCheckBox.Checked = refrigerantSizeSetting.IsAutoSort;

            // Index 0 means Default and any other value 1, matching the order of items added in
            // the constructor.
            int sizeViewIndex = (int)((this.refrigerantSizeSetting.SizeViewType == RefrigerantSizeSetting.SizeViewTypeFlags.Default) ? 0 : 1);
            sizeViewTypeComboBox.SelectedIndex = sizeViewIndex;
            byte ascending = (byte)((this.refrigerantSizeSetting.SortMethod == RefrigerantSizeSetting.SortMethodFlags.Ascending) ? 1 : 0);
            ascendingRadio.Checked = (ascending != (byte)0);
            // Descending is always set to the opposite of ascending, so exactly one radio ends up
            // checked.
            byte descending = (byte)(!ascendingRadio.Checked ? 1 : 0);
            descendingRadio.Checked = (descending != (byte)0);

            // Both name-type combos were filled from this same list, so a position in the list is
            // also the combo index; the name type is matched by its ToString text.
            ValueList list = refrigerantSizeSetting.GetNameTypeValueList();
            var twoTubeTypeIndex = list.get_IndexOfValue(this.RefrigerantSizeSetting.TwoTubeNameType.ToString());
            twoTubeComboBoxWithHeadline.SelectedIndex = twoTubeTypeIndex;

            var threeTubeTypeIndex = list.get_IndexOfValue(this.RefrigerantSizeSetting.ThreeTubeNameType.ToString());
            threeTubeComboBoxWithHeadline.SelectedIndex = threeTubeTypeIndex;

            // A PipeOrder other than these two leaves the combo selection as it was.
            if (this.refrigerantSizeSetting.PipeOrder == RefrigerantSizeSetting.PipeOrders.OutToIn)
            {
                pipeOrderComboBox.SelectedIndex = 0;
            }
            else if (this.refrigerantSizeSetting.PipeOrder == RefrigerantSizeSetting.PipeOrders.InToOut)
            {
                pipeOrderComboBox.SelectedIndex = 1;
            }

            #endregion

            #region 先行型の手動振り分け画面 Advanced Manual Sorting Screen

            // Rows.Clear drops the selection, so the selected entry is read first and reselected
            // by index after the rows are rebuilt.
            RefrigerantSizeInfo selectedItem = this.RefrigerantSizeInfo;
            patternGridView.Rows.Clear();
            for (int n1 = 0; n1 < refrigerantSizeSetting.Count; n1++)
            {
                int newRow;
                // Auto-sort mode shows the name with its parenthesised text, manual mode the plain
                // name; the size column is the same in both.
                if (isAutoSortCheckBox.Checked)
                {
                    newRow = patternGridView.Rows.Add(refrigerantSizeSetting.get_NameTextWithParenthesis(n1),
                                                      refrigerantSizeSetting.get_SizeText(n1));
                }
                else
                {
                    newRow = patternGridView.Rows.Add(refrigerantSizeSetting.get_NameText(n1),
                                                      refrigerantSizeSetting.get_SizeText(n1));
                }

                if (newRow >= 0)
                {
                    // Each row holds a clone, so moving rows in the grid leaves the setting's
                    // entries alone until DataGridViewToSetting copies them back.
                    patternGridView.Rows[newRow].Tag = refrigerantSizeSetting.get_Item(n1).Clone();
                }
            }
            this.RefrigerantSizeInfo = selectedItem;

            // Dragging rows to reorder is allowed only in manual mode.
            byte manualOrder = (byte)(!isAutoSortCheckBox.Checked ? 1 : 0);
            patternGridView.EnabledRowsMoveInsertByDragDrop = (manualOrder != (byte)0);

            #endregion

            // コントロールの有効化 Enabling Controls
            EnabledControls();
        }

        /// <summary>
        /// 番号の更新
        /// </summary>
        private void UpdateNumbering()
        {
            // Only auto-sort mode shows the parenthesised name text, so manual mode has nothing to
            // rewrite.
            if (!isAutoSortCheckBox.Checked) return;

                for (int n1 = 0; n1 < refrigerantSizeSetting.Count; n1++)
                {
                    if (n1 < patternGridView.Rows.Count)
                    {
                        // Rewrites each name cell from the setting's entry at the same index, so
                        // rows that moved up after a removal get that index's text.
                        patternGridView.Rows[n1].Cells[0].Value = refrigerantSizeSetting.get_NameTextWithParenthesis(n1);
                    }
                }
            }

        /// <summary>
        /// グリッドから設定へコピー
        /// </summary>
        private void DataGridViewToSetting()
        {
            // Rebuilds the setting's entry list in the grid's current row order from the row Tags;
            // a Tag that is not a RefrigerantSizeInfo is passed on as null.
            refrigerantSizeSetting.ClearInfos();
            for (int n1 = 0; n1 < patternGridView.Rows.Count; n1++)
            {
                refrigerantSizeSetting.AddInfo(patternGridView.Rows[n1].Tag as RefrigerantSizeInfo);
            }
        }

        #endregion

        #region コンストラクタ・デストラクタ Constructors/Destructors

        public RefrigerantSizeSettingPanel()
		{
			// この呼び出しは、Windows.Forms コンポーネント クラス デザイナで必要です。
			InitializeComponent();

			DpiHelper.SetupDefaultFont(this);

			// The setting must exist before the name-type combos are filled, since their items
			// come from it.
			refrigerantSizeSetting = new RefrigerantSizeSetting();

            //サイズ表示形式
            sizeViewTypeComboBox.Items.Add("ガス管×液管");
            // Item 0 maps to Default and item 1 to Inverse in UpdateControls and
            // SizeViewTypeComboBox_SelectedIndexChanged.
            sizeViewTypeComboBox.Items.Add("液管×ガス管");

			//降順
			descendingRadio.Checked = false;

			//ごとに表示
            ValueList list = refrigerantSizeSetting.GetNameTypeValueList();
            // The two combos get the same items in the same order, which the index lookup in
            // UpdateControls depends on.
            twoTubeComboBoxWithHeadline.Items.AddRange(list.ToArray());
            threeTubeComboBoxWithHeadline.Items.AddRange(list.ToArray());

			//配管の順序
			pipeOrderComboBox.Items.Add("２管式→３管式");
			// Item 0 maps to OutToIn and item 1 to InToOut in UpdateControls and
			// pipeOrderComboBox_SelectedIndexChanged.
			pipeOrderComboBox.Items.Add("３管式→２管式");
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The finally block makes base.Dispose run even if disposing the components throws.
			try
			{
				if( disposing )
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose( disposing );
			}
		}

        #region Component Designer generated code

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(RefrigerantSizeSettingPanel));
            patternGridView = new ValleLia.Forms.Controls.DataGridView();
            nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            patternColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            buttonDown = new ValleLia.Forms.Controls.FlatButton();
            buttonUp = new ValleLia.Forms.Controls.FlatButton();
            nameTypePanel = new System.Windows.Forms.Panel();
            threeTubeComboBoxWithHeadline = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            twoTubeComboBoxWithHeadline = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            label1 = new System.Windows.Forms.Label();
            sizeViewTypeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            sortMethodPanel = new System.Windows.Forms.Panel();
            label2 = new System.Windows.Forms.Label();
            ascendingRadio = new System.Windows.Forms.RadioButton();
            descendingRadio = new System.Windows.Forms.RadioButton();
            pipeOrderComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            groupBox1 = new System.Windows.Forms.GroupBox();
            editButton = new ValleLia.Forms.Controls.FlatButton();
            delButton = new ValleLia.Forms.Controls.FlatButton();
            addButton = new ValleLia.Forms.Controls.FlatButton();
            isAutoSortCheckBox = new System.Windows.Forms.CheckBox();
            groupBox2 = new System.Windows.Forms.GroupBox();
            checkBoxUsedRefrigerantSize = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(patternGridView)).BeginInit();
            nameTypePanel.SuspendLayout();
            sortMethodPanel.SuspendLayout();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            SuspendLayout();
            // 
            // patternGridView
            // 
            patternGridView.AllowDrop = true;
            patternGridView.AllowUserToAddRows = false;
            patternGridView.AllowUserToDeleteRows = false;
            patternGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(patternGridView, "patternGridView");
            patternGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            patternGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            patternGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            nameColumn,
            patternColumn});
            patternGridView.DisplayDisabled = false;
            patternGridView.EnabledRowsMoveInsertByDragDrop = true;
            patternGridView.MultiSelect = false;
            patternGridView.Name = "patternGridView";
            patternGridView.NotSelectColumns = new int[0];
            patternGridView.RowHeadersVisible = false;
            patternGridView.RowsDownButton = buttonDown;
            patternGridView.RowsUpButton = buttonUp;
            patternGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            patternGridView.RowsMoveInserted += new DataGridViewRowsMoveInsertEventHandler(patternGridView_RowsMoveInserted);
            patternGridView.DoubleClick += new System.EventHandler(patternGridView_DoubleClick);
            // 
            // nameColumn
            // 
            nameColumn.FillWeight = 50.76142F;
            resources.ApplyResources(nameColumn, "nameColumn");
            nameColumn.Name = "nameColumn";
            nameColumn.ReadOnly = true;
            nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // patternColumn
            // 
            patternColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(patternColumn, "patternColumn");
            patternColumn.Name = "patternColumn";
            patternColumn.ReadOnly = true;
            patternColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // buttonDown
            // 
            resources.ApplyResources(buttonDown, "buttonDown");
            buttonDown.ButtonImageKey = "ArrowDown";
            buttonDown.FlatStyle = false;
            buttonDown.Name = "buttonDown";
            buttonDown.ShowImage = true;
            buttonDown.ShowText = false;
            // 
            // buttonUp
            // 
            resources.ApplyResources(buttonUp, "buttonUp");
            buttonUp.ButtonImageKey = "ArrowUp";
            buttonUp.FlatStyle = false;
            buttonUp.Name = "buttonUp";
            buttonUp.ShowImage = true;
            buttonUp.ShowText = false;
            // 
            // nameTypePanel
            // 
            resources.ApplyResources(nameTypePanel, "nameTypePanel");
            nameTypePanel.Controls.Add(threeTubeComboBoxWithHeadline);
            nameTypePanel.Controls.Add(twoTubeComboBoxWithHeadline);
            nameTypePanel.Controls.Add(label1);
            nameTypePanel.Name = "nameTypePanel";
            // 
            // threeTubeComboBoxWithHeadline
            // 
            resources.ApplyResources(threeTubeComboBoxWithHeadline, "threeTubeComboBoxWithHeadline");
            threeTubeComboBoxWithHeadline.MaxLength = 32766;
            threeTubeComboBoxWithHeadline.Name = "threeTubeComboBoxWithHeadline";
            threeTubeComboBoxWithHeadline.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownReadOnly;
            threeTubeComboBoxWithHeadline.SelectedIndexChanged += new System.EventHandler(threeTubeComboBoxWithHeadline_SelectedIndexChanged);
            // 
            // twoTubeComboBoxWithHeadline
            // 
            resources.ApplyResources(twoTubeComboBoxWithHeadline, "twoTubeComboBoxWithHeadline");
            twoTubeComboBoxWithHeadline.MaxLength = 32766;
            twoTubeComboBoxWithHeadline.Name = "twoTubeComboBoxWithHeadline";
            twoTubeComboBoxWithHeadline.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownReadOnly;
            twoTubeComboBoxWithHeadline.SelectedIndexChanged += new System.EventHandler(twoTubeComboBoxWithHeadline_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // sizeViewTypeComboBox
            // 
            resources.ApplyResources(sizeViewTypeComboBox, "sizeViewTypeComboBox");
            sizeViewTypeComboBox.MaxLength = 32766;
            sizeViewTypeComboBox.Name = "sizeViewTypeComboBox";
            sizeViewTypeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownReadOnly;
            sizeViewTypeComboBox.SelectedIndexChanged += new System.EventHandler(SizeViewTypeComboBox_SelectedIndexChanged);
            // 
            // sortMethodPanel
            // 
            resources.ApplyResources(sortMethodPanel, "sortMethodPanel");
            sortMethodPanel.Controls.Add(label2);
            sortMethodPanel.Controls.Add(ascendingRadio);
            sortMethodPanel.Controls.Add(descendingRadio);
            sortMethodPanel.Name = "sortMethodPanel";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // ascendingRadio
            // 
            resources.ApplyResources(ascendingRadio, "ascendingRadio");
            ascendingRadio.Checked = true;
            ascendingRadio.Name = "ascendingRadio";
            ascendingRadio.TabStop = true;
            ascendingRadio.UseVisualStyleBackColor = true;
            ascendingRadio.CheckedChanged += new System.EventHandler(AscendingDescendingRadio_CheckedChanged);
            // 
            // descendingRadio
            // 
            resources.ApplyResources(descendingRadio, "descendingRadio");
            descendingRadio.Name = "descendingRadio";
            descendingRadio.UseVisualStyleBackColor = true;
            descendingRadio.CheckedChanged += new System.EventHandler(AscendingDescendingRadio_CheckedChanged);
            // 
            // pipeOrderComboBox
            // 
            resources.ApplyResources(pipeOrderComboBox, "pipeOrderComboBox");
            pipeOrderComboBox.MaxLength = 32766;
            pipeOrderComboBox.Name = "pipeOrderComboBox";
            pipeOrderComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownReadOnly;
            pipeOrderComboBox.SelectedIndexChanged += new System.EventHandler(pipeOrderComboBox_SelectedIndexChanged);
            // 
            // groupBox1
            // 
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(editButton);
            groupBox1.Controls.Add(delButton);
            groupBox1.Controls.Add(addButton);
            groupBox1.Controls.Add(isAutoSortCheckBox);
            groupBox1.Controls.Add(buttonUp);
            groupBox1.Controls.Add(buttonDown);
            groupBox1.Controls.Add(pipeOrderComboBox);
            groupBox1.Controls.Add(patternGridView);
            groupBox1.Controls.Add(sortMethodPanel);
            groupBox1.Controls.Add(sizeViewTypeComboBox);
            groupBox1.Controls.Add(nameTypePanel);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // editButton
            // 
            resources.ApplyResources(editButton, "editButton");
            editButton.FlatStyle = false;
            editButton.Name = "editButton";
            editButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            editButton.ButtonClick += new System.EventHandler(editButton_ButtonClick);
            // 
            // delButton
            // 
            resources.ApplyResources(delButton, "delButton");
            delButton.FlatStyle = false;
            delButton.Name = "delButton";
            delButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            delButton.ButtonClick += new System.EventHandler(delButton_ButtonClick);
            // 
            // addButton
            // 
            resources.ApplyResources(addButton, "addButton");
            addButton.FlatStyle = false;
            addButton.Name = "addButton";
            addButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            addButton.ButtonClick += new System.EventHandler(addButton_ButtonClick);
            // 
            // isAutoSortCheckBox
            // 
            resources.ApplyResources(isAutoSortCheckBox, "isAutoSortCheckBox");
            isAutoSortCheckBox.Name = "isAutoSortCheckBox";
            isAutoSortCheckBox.UseVisualStyleBackColor = true;
            isAutoSortCheckBox.CheckedChanged += new System.EventHandler(isAutoSortCheckBox_CheckedChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(groupBox2, "groupBox2");
            groupBox2.Controls.Add(checkBoxUsedRefrigerantSize);
            groupBox2.Name = "groupBox2";
            groupBox2.TabStop = false;
            // 
            // checkBoxUsedRefrigerantSize
            // 
            resources.ApplyResources(checkBoxUsedRefrigerantSize, "checkBoxUsedRefrigerantSize");
            checkBoxUsedRefrigerantSize.Name = "checkBoxUsedRefrigerantSize";
            checkBoxUsedRefrigerantSize.UseVisualStyleBackColor = true;
            checkBoxUsedRefrigerantSize.CheckedChanged += new System.EventHandler(CheckBoxUsedRefrigerantSize_CheckedChanged);
            // 
            // RefrigerantSizeSettingPanel
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            Controls.Add(groupBox2);
            Controls.Add(groupBox1);
            Name = "RefrigerantSizeSettingPanel";
            ((System.ComponentModel.ISupportInitialize)(patternGridView)).EndInit();
            nameTypePanel.ResumeLayout(false);
            nameTypePanel.PerformLayout();
            sortMethodPanel.ResumeLayout(false);
            sortMethodPanel.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            ResumeLayout(false);

        }
        #endregion

        #endregion

        #region コントロールの操作 Control Operations

        private void SizeViewTypeComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Any index other than 0, including -1, is stored as Inverse.
            if(sizeViewTypeComboBox.SelectedIndex == 0)
            {
                refrigerantSizeSetting.SizeViewType = RefrigerantSizeSetting.SizeViewTypeFlags.Default;
            }
            else
            {
                refrigerantSizeSetting.SizeViewType = RefrigerantSizeSetting.SizeViewTypeFlags.Inverse;
            }

            UpdateControls();
        }

		private void AscendingDescendingRadio_CheckedChanged(object sender, System.EventArgs e)
		{
			if(ascendingRadio.Checked)
			{
                refrigerantSizeSetting.SortMethod = RefrigerantSizeSetting.SortMethodFlags.Ascending;
			}
			else
			{
                refrigerantSizeSetting.SortMethod = RefrigerantSizeSetting.SortMethodFlags.Descending;
			}

			UpdateControls();
		}

		/// <summary>
		/// An index other than 0 or 1 leaves PipeOrder unchanged, but the controls are still
		/// redrawn.
		/// </summary>
		private void pipeOrderComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//配管の順序
			if(pipeOrderComboBox.SelectedIndex == 0)
			{
                refrigerantSizeSetting.PipeOrder = RefrigerantSizeSetting.PipeOrders.OutToIn;
			}
			else if(pipeOrderComboBox.SelectedIndex == 1)
			{
                refrigerantSizeSetting.PipeOrder = RefrigerantSizeSetting.PipeOrders.InToOut;
			}

			UpdateControls();
		}

		private void CheckBoxUsedRefrigerantSize_CheckedChanged(object sender, System.EventArgs e)
		{
            // Unlike the other handlers, this one stores the flag without redrawing, since no
            // other control depends on it.
            refrigerantSizeSetting.IsUsedRouteInformationLocalSettingFormat = checkBoxUsedRefrigerantSize.Checked;
		}

        /// <summary>
        /// ボタン追加
        /// </summary>
        private void addButton_ButtonClick(object sender, System.EventArgs e)
        {
            var current = this.RefrigerantSizeInfo;
            var form = new RefrigerantSizeSettingAddDialog(refrigerantSizeSetting);
            form.RefrigerantSizeInfo = current;
            // The new entry is inserted just after the selected one: a selection at index 2
            // inserts at 3, and an IndexOf result of -1 inserts at 0, the top.
            int index = refrigerantSizeSetting.IndexOf(current);
            if (ValleLia.Application.ModalDialog.Show(form) == DialogResult.OK)
            {
                RefrigerantSizeInfo refrigerantSizeInfo;
                // A triple entry takes separate inner and outer gas sizes; otherwise a single gas
                // size is used.
                if (form.IsTriple)
                {
                    refrigerantSizeInfo = new RefrigerantSizeInfo(
                        form.InGasSize, form.OutGasSize, form.LiquidSize, form.SizeSymbol);
                }
                else
                {
                    refrigerantSizeInfo = new RefrigerantSizeInfo(
                        form.GasSize, form.LiquidSize, form.SizeSymbol);
                }
                var newRowIndex = index + 1;
                refrigerantSizeSetting.InsertInfo(newRowIndex, refrigerantSizeInfo);

                UpdateControls();

                // After the rebuild, the new entry is selected so the user sees where it landed.
                if (newRowIndex >= 0)
                {
                    this.RefrigerantSizeInfo = refrigerantSizeSetting.get_Item(newRowIndex);
                }
            }
        }

        /// <summary>
        /// ボタン編集
        /// </summary>
        private void editButton_ButtonClick(object sender, System.EventArgs e)
        {
            var current = this.RefrigerantSizeInfo;
            // Nothing happens when no row is selected.
            if (current != null)
            {
                var form = new RefrigerantSizeSettingAddDialog(refrigerantSizeSetting);
                form.RefrigerantSizeInfo = current;
                form.EditIndex = refrigerantSizeSetting.IndexOf(current);
                // The edit is applied only on OK and only while the dialog's EditIndex is
                // non-negative; that index then chooses the entry to reselect.
                if (ValleLia.Application.ModalDialog.Show(form) == DialogResult.OK && form.EditIndex >= 0)
                {
                    if (form.IsTriple)
                    {
                        refrigerantSizeSetting.EditInfo(form.EditIndex,
                            form.InGasSize, form.OutGasSize, form.LiquidSize, form.SizeSymbol);
                    }
                    else
                    {
                        refrigerantSizeSetting.EditInfo(form.EditIndex,
                            form.GasSize, form.LiquidSize, form.SizeSymbol);
                    }

                    UpdateControls();
                    this.RefrigerantSizeInfo = refrigerantSizeSetting.get_Item(form.EditIndex);
                }
            }
        }

        /// <summary>
        /// ボタン削除
        /// </summary>
        private void delButton_ButtonClick(object sender, System.EventArgs e)
        {
            if (this.RefrigerantSizeInfo != null)
            {
                // Removes the entry from the setting and the row from the grid at the same index
                // instead of rebuilding, so both lists stay in step without a full redraw.
                int i = refrigerantSizeSetting.IndexOf(this.RefrigerantSizeInfo);
                if (i >= 0)
                {
                    refrigerantSizeSetting.RemoveAt(i);
                    patternGridView.Rows.RemoveAt(i);
                }

                UpdateNumbering();

                // Recomputed here because this path does not go through UpdateControls; removing
                // the last entry disables the button.
                byte canDelete = (byte)((refrigerantSizeSetting.Count == 0) ? 0 : 1);
                delButton.Enabled = (canDelete != (byte)0);
            }
        }

		private void twoTubeComboBoxWithHeadline_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            // Items are ValueListItem objects from the name-type list; their Value is turned back
            // into a name type by GetNameType.
            var item = twoTubeComboBoxWithHeadline.Items[twoTubeComboBoxWithHeadline.SelectedIndex] as ValueListItem;
            if (item != null)
            {
                refrigerantSizeSetting.TwoTubeNameType = refrigerantSizeSetting.GetNameType(item.Value);
            }

            UpdateControls();
        }

		private void threeTubeComboBoxWithHeadline_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            var item = threeTubeComboBoxWithHeadline.Items[threeTubeComboBoxWithHeadline.SelectedIndex] as ValueListItem;
            if (item != null)
            {
                refrigerantSizeSetting.ThreeTubeNameType = refrigerantSizeSetting.GetNameType(item.Value);
            }

            UpdateControls();
        }

		private void isAutoSortCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// In auto-sort mode the up and down buttons are detached from the grid and disabled so
			// rows cannot be moved by hand; ToAutoSort reorders the setting itself.
			if (isAutoSortCheckBox.Checked)
			{
                patternGridView.RowsDownButton = null;
                patternGridView.RowsUpButton = null;
                buttonUp.Enabled = false;
                buttonDown.Enabled = false;

                refrigerantSizeSetting.ToAutoSort();
			}
			else
			{
                // Manual mode attaches the buttons to the grid again so it can drive them for
                // moving rows.
                patternGridView.RowsDownButton = buttonDown;
                patternGridView.RowsUpButton = buttonUp;

                refrigerantSizeSetting.ToManual();
			}

			UpdateControls();
		}

        private void patternGridView_DoubleClick(object sender, System.EventArgs e)
        {
            // Double-clicking a row opens the same edit dialog as the edit button.
            editButton_ButtonClick(sender, e);
        }

        private void patternGridView_RowsMoveInserted(object sender, DataGridViewRowsMoveInsertEventArgs e)
        {
            // After a drag-drop move the grid order is the new truth, so the setting's list is
            // rebuilt from the rows.
            this.DataGridViewToSetting();
        }

        #endregion

        #region データの操作 Data Operations

        public virtual void ImportSettings(LocalSettingsData data)
        {
            // Goes through the property setter, so the data is copied into the owned setting and
            // the controls are redrawn.
            this.RefrigerantSizeSetting = data.RefrigerantSizeSetting;

            // Setting Checked raises CheckBoxUsedRefrigerantSize_CheckedChanged, which writes the
            // same value back into the setting.
            checkBoxUsedRefrigerantSize.Checked = this.RefrigerantSizeSetting.IsUsedRouteInformationLocalSettingFormat;
        }

        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            // Copies the panel's setting into the caller's data and marks the status so this part
            // counts as exported.
            data.RefrigerantSizeSetting.Copy(this.RefrigerantSizeSetting);
            status.ExportRefrigerantSizeSetting = true;
        }

        /// <summary>
        /// This panel does nothing on dialog updates or action messages.
        /// </summary>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
        }

        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }

        #endregion
    }
}
