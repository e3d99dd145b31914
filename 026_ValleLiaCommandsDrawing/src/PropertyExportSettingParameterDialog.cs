/*
 * Edits a list of named property-export settings in a modal form. A drop-down picks one setting;
 * its export properties show as grid rows, its target entity types as checks in a category tree,
 * and its output options as check boxes and radio buttons. Items in comboBoxSetting stay
 * index-aligned with PropertySettings, and selectSetting points at the entry being edited.
 * Changing the selection first writes the controls back into the old entry through
 * SaveDialogSettingData, then loads the new entry through SetSelectSettingData. The caller fills
 * the public fields before showing the form, and OK writes the whole list to a local data file.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Math;
using StringCollection = System.Collections.Specialized.StringCollection;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Drawing {
	/// <summary>
	/// 出力パラメータ設定ダイアログ。
	/// </summary>
	public partial class PropertyExportSettingParameterDialog : System.Windows.Forms.Form {
        /// <summary>
        /// Remembers the user's answer about duplicate rows while one batch runs through
        /// AddPropertyInfos. Unknown means the question has not been asked yet. Ok means duplicates
        /// are accepted and no further checks run. No means every later duplicate in the batch is
        /// skipped without asking again.
        /// </summary>
        private enum OverlappingFlag {
            Unknown,
            Ok,
            No,
        }
		/// <summary>
		/// 設定ファイルのファイル名の取得
		/// </summary>
		/// <returns>設定ファイルのファイル名</returns>
		protected virtual string GetFileName(){return "PropertyExport.dat";}
		/// <summary>
		/// プロパティ履歴キーの取得
		/// </summary>
		/// <returns>プロパティ履歴キー</returns>
		protected virtual string GetHistoryKey(){return "Cmd.Drawing.PropertyExport.History";}
		/// <summary>
		/// ディレクトリキーの取得
		/// </summary>
		/// <returns>ディレクトリキー</returns>
		protected virtual string GetLoadDir(){return "RebroPropertyExportParameterDlg.SaveFolder";}
		/// <summary>
		/// フィルター文字列データを返す
		/// </summary>
		/// <returns>フィルター文字列データ</returns>
		protected virtual string GetFilter(){return "Rebro プロパティの出力設定ファイル (*.RebroPropertyExport)|*.RebroPropertyExport";}
		/// <summary>
		/// 拡張子データを返す
		/// </summary>
		/// <returns>拡張子データ</returns>
		protected virtual string GetDefaultExt(){return "RebroPropertyExport";}

		/// <summary>
		/// Builds the controls, adjusts them for DPI, and fills the entity tree once. The tree's
		/// check states are set later, each time a setting is selected.
		/// </summary>
		public PropertyExportSettingParameterDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必須です。
			//
			InitializeComponent();
            // The default font is applied before the size is read on the next lines, so the
            // minimum size below is taken from the already adjusted layout.
            Application.DpiHelper.SetupDefaultFont(this);
            // The designer code sets FormBorderStyle to None. This line runs after
            // InitializeComponent, so it overrides that and makes the form resizable.
            this.FormBorderStyle = FormBorderStyle.Sizable;
            // Stops the user from shrinking the form below the size it has at construction, which
            // is the size the designed layout needs.
            this.MinimumSize = this.Size;

            // The tooltip is attached by a resource key rather than by literal text; its text is
            // looked up by Application.ToolTip.
            Application.ToolTip.Set(this.spuitButton, "PropertyExportSettingParameterDialog.SpuitButton", 2);

			// The tree must be filled here, before Load, because selecting a setting during Load
			// calls SetChecked, which walks the existing nodes.
			InitEntityTreeView();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container only on an explicit Dispose. The controls themselves
			// are released by base.Dispose.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyExportSettingParameterDialog));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.labelComment = new System.Windows.Forms.Label();
            this.entityTreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            this.checkallButton = new ValleLia.Forms.Controls.FlatButton();
            this.minusButton = new ValleLia.Forms.Controls.FlatButton();
            this.plusButton = new ValleLia.Forms.Controls.FlatButton();
            this.uncheckallButton = new ValleLia.Forms.Controls.FlatButton();
            this.labelAggregateEntity = new System.Windows.Forms.Label();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.categoryNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.propertyNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.exportValueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.downButton = new ValleLia.Forms.Controls.FlatButton();
            this.upButton = new ValleLia.Forms.Controls.FlatButton();
            this.spuitButton = new ValleLia.Forms.Controls.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxZoneSplit = new System.Windows.Forms.CheckBox();
            this.comboBoxSetting = new ValleLia.Forms.Controls.ValueBox();
            this.buttonSettingNew = new ValleLia.Forms.Controls.FlatButton();
            this.buttonSettingImp = new ValleLia.Forms.Controls.FlatButton();
            this.buttonSettingExp = new ValleLia.Forms.Controls.FlatButton();
            this.buttonSettingEdit = new ValleLia.Forms.Controls.FlatButton();
            this.buttonSettingDel = new ValleLia.Forms.Controls.FlatButton();
            this.buttonSettingCopy = new ValleLia.Forms.Controls.FlatButton();
            this.buttonPropertyAdd = new ValleLia.Forms.Controls.FlatButton();
            this.buttonPropertyEdit = new ValleLia.Forms.Controls.FlatButton();
            this.buttonPropertyDel = new ValleLia.Forms.Controls.FlatButton();
            this.buttonPropertyList = new ValleLia.Forms.Controls.FlatButton();
            this.checkBoxSplitByBendRoute = new System.Windows.Forms.CheckBox();
            this.groupBoxItem = new System.Windows.Forms.GroupBox();
            this.checkBoxLink = new System.Windows.Forms.CheckBox();
            this.checkBoxTogether = new System.Windows.Forms.CheckBox();
            this.radioButtonPropertyStem = new System.Windows.Forms.RadioButton();
            this.radioButtonStem = new System.Windows.Forms.RadioButton();
            this.radioButtonProperty = new System.Windows.Forms.RadioButton();
            this.checkBoxDrawingInfo = new System.Windows.Forms.CheckBox();
            this.flatButtonDrawingSetting = new ValleLia.Forms.Controls.FlatButton();
            this.checkBoxNull = new System.Windows.Forms.CheckBox();
            this.helpIconNull = new ValleLia.Forms.Controls.HelpIcon();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.groupBoxItem.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.ButtonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // labelComment
            // 
            resources.ApplyResources(this.labelComment, "labelComment");
            this.labelComment.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelComment.Name = "labelComment";
            // 
            // entityTreeView
            // 
            resources.ApplyResources(this.entityTreeView, "entityTreeView");
            this.entityTreeView.CheckAllButton = this.checkallButton;
            this.entityTreeView.CollapseAllButton = this.minusButton;
            this.entityTreeView.ExpandAllButton = this.plusButton;
            this.entityTreeView.KeepSelectAfterCollapseAll = false;
            this.entityTreeView.Name = "entityTreeView";
            this.entityTreeView.UncheckAllButton = this.uncheckallButton;
            this.entityTreeView.EnabledChanged += new System.EventHandler(this.EntityTreeView_EnabledChanged);
            // 
            // checkallButton
            // 
            resources.ApplyResources(this.checkallButton, "checkallButton");
            this.checkallButton.FlatStyle = false;
            this.checkallButton.Name = "checkallButton";
            this.checkallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.checkallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // minusButton
            // 
            resources.ApplyResources(this.minusButton, "minusButton");
            this.minusButton.ButtonImageKey = "FolderMinus";
            this.minusButton.FlatStyle = false;
            this.minusButton.Name = "minusButton";
            this.minusButton.ShowImage = true;
            this.minusButton.ShowText = false;
            this.minusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.minusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // plusButton
            // 
            resources.ApplyResources(this.plusButton, "plusButton");
            this.plusButton.ButtonImageKey = "FolderPlus";
            this.plusButton.FlatStyle = false;
            this.plusButton.Name = "plusButton";
            this.plusButton.ShowImage = true;
            this.plusButton.ShowText = false;
            this.plusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.plusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // uncheckallButton
            // 
            resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
            this.uncheckallButton.FlatStyle = false;
            this.uncheckallButton.Name = "uncheckallButton";
            this.uncheckallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.uncheckallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // labelAggregateEntity
            // 
            resources.ApplyResources(this.labelAggregateEntity, "labelAggregateEntity");
            this.labelAggregateEntity.Name = "labelAggregateEntity";
            // 
            // dataGridView
            // 
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.categoryNameColumn,
            this.propertyNameColumn,
            this.exportValueColumn});
            this.dataGridView.DisplayDisabled = false;
            this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowsDownButton = this.downButton;
            this.dataGridView.RowsUpButton = this.upButton;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellDoubleClick);
            this.dataGridView.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
            this.dataGridView.EnabledChanged += new System.EventHandler(this.DataGridView_EnabledChanged);
            // 
            // categoryNameColumn
            // 
            resources.ApplyResources(this.categoryNameColumn, "categoryNameColumn");
            this.categoryNameColumn.Name = "categoryNameColumn";
            this.categoryNameColumn.ReadOnly = true;
            this.categoryNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // propertyNameColumn
            // 
            this.propertyNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.propertyNameColumn, "propertyNameColumn");
            this.propertyNameColumn.Name = "propertyNameColumn";
            this.propertyNameColumn.ReadOnly = true;
            this.propertyNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // exportValueColumn
            // 
            resources.ApplyResources(this.exportValueColumn, "exportValueColumn");
            this.exportValueColumn.Name = "exportValueColumn";
            this.exportValueColumn.ReadOnly = true;
            this.exportValueColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // downButton
            // 
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.ButtonImageKey = "ArrowDown";
            this.downButton.FlatStyle = false;
            this.downButton.Name = "downButton";
            this.downButton.ShowImage = true;
            // 
            // upButton
            // 
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            // 
            // spuitButton
            // 
            resources.ApplyResources(this.spuitButton, "spuitButton");
            this.spuitButton.ButtonImageKey = "Dropper";
            this.spuitButton.FlatStyle = false;
            this.spuitButton.Name = "spuitButton";
            this.spuitButton.ShowImage = true;
            this.spuitButton.ButtonClick += new System.EventHandler(this.SpuitButton_ButtonClick);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // checkBoxZoneSplit
            // 
            resources.ApplyResources(this.checkBoxZoneSplit, "checkBoxZoneSplit");
            this.checkBoxZoneSplit.Name = "checkBoxZoneSplit";
            this.checkBoxZoneSplit.UseVisualStyleBackColor = true;
            // 
            // comboBoxSetting
            // 
            resources.ApplyResources(this.comboBoxSetting, "comboBoxSetting");
            this.comboBoxSetting.Name = "comboBoxSetting";
            this.comboBoxSetting.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxSetting.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSetting_SelectedIndexChanged);
            // 
            // buttonSettingNew
            // 
            resources.ApplyResources(this.buttonSettingNew, "buttonSettingNew");
            this.buttonSettingNew.FlatStyle = false;
            this.buttonSettingNew.Name = "buttonSettingNew";
            this.buttonSettingNew.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonSettingNew.ButtonClick += new System.EventHandler(this.ButtonSettingNew_Click);
            // 
            // buttonSettingImp
            // 
            resources.ApplyResources(this.buttonSettingImp, "buttonSettingImp");
            this.buttonSettingImp.FlatStyle = false;
            this.buttonSettingImp.Name = "buttonSettingImp";
            this.buttonSettingImp.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonSettingImp.ButtonClick += new System.EventHandler(this.ButtonSettingImp_Click);
            // 
            // buttonSettingExp
            // 
            resources.ApplyResources(this.buttonSettingExp, "buttonSettingExp");
            this.buttonSettingExp.FlatStyle = false;
            this.buttonSettingExp.Name = "buttonSettingExp";
            this.buttonSettingExp.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonSettingExp.ButtonClick += new System.EventHandler(this.ButtonSettingExp_Click);
            // 
            // buttonSettingEdit
            // 
            resources.ApplyResources(this.buttonSettingEdit, "buttonSettingEdit");
            this.buttonSettingEdit.FlatStyle = false;
            this.buttonSettingEdit.Name = "buttonSettingEdit";
            this.buttonSettingEdit.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonSettingEdit.ButtonClick += new System.EventHandler(this.ButtonSettingEdit_Click);
            // 
            // buttonSettingDel
            // 
            resources.ApplyResources(this.buttonSettingDel, "buttonSettingDel");
            this.buttonSettingDel.FlatStyle = false;
            this.buttonSettingDel.Name = "buttonSettingDel";
            this.buttonSettingDel.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonSettingDel.ButtonClick += new System.EventHandler(this.ButtonSettingDel_Click);
            // 
            // buttonSettingCopy
            // 
            resources.ApplyResources(this.buttonSettingCopy, "buttonSettingCopy");
            this.buttonSettingCopy.FlatStyle = false;
            this.buttonSettingCopy.Name = "buttonSettingCopy";
            this.buttonSettingCopy.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonSettingCopy.ButtonClick += new System.EventHandler(this.ButtonSettingCopy_Click);
            // 
            // buttonPropertyAdd
            // 
            resources.ApplyResources(this.buttonPropertyAdd, "buttonPropertyAdd");
            this.buttonPropertyAdd.FlatStyle = false;
            this.buttonPropertyAdd.Name = "buttonPropertyAdd";
            this.buttonPropertyAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonPropertyAdd.ButtonClick += new System.EventHandler(this.ButtonPropertyAdd_Click);
            // 
            // buttonPropertyEdit
            // 
            resources.ApplyResources(this.buttonPropertyEdit, "buttonPropertyEdit");
            this.buttonPropertyEdit.FlatStyle = false;
            this.buttonPropertyEdit.Name = "buttonPropertyEdit";
            this.buttonPropertyEdit.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonPropertyEdit.ButtonClick += new System.EventHandler(this.ButtonPropertyEdit_Click);
            // 
            // buttonPropertyDel
            // 
            resources.ApplyResources(this.buttonPropertyDel, "buttonPropertyDel");
            this.buttonPropertyDel.FlatStyle = false;
            this.buttonPropertyDel.Name = "buttonPropertyDel";
            this.buttonPropertyDel.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonPropertyDel.ButtonClick += new System.EventHandler(this.ButtonPropertyDel_Click);
            // 
            // buttonPropertyList
            // 
            resources.ApplyResources(this.buttonPropertyList, "buttonPropertyList");
            this.buttonPropertyList.FlatStyle = false;
            this.buttonPropertyList.Name = "buttonPropertyList";
            this.buttonPropertyList.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonPropertyList.ButtonClick += new System.EventHandler(this.ButtonPropertyList_ButtonClick);
            // 
            // checkBoxSplitByBendRoute
            // 
            resources.ApplyResources(this.checkBoxSplitByBendRoute, "checkBoxSplitByBendRoute");
            this.checkBoxSplitByBendRoute.Name = "checkBoxSplitByBendRoute";
            this.checkBoxSplitByBendRoute.UseVisualStyleBackColor = true;
            // 
            // groupBoxItem
            // 
            resources.ApplyResources(this.groupBoxItem, "groupBoxItem");
            this.groupBoxItem.Controls.Add(this.checkBoxLink);
            this.groupBoxItem.Controls.Add(this.checkBoxTogether);
            this.groupBoxItem.Controls.Add(this.radioButtonPropertyStem);
            this.groupBoxItem.Controls.Add(this.radioButtonStem);
            this.groupBoxItem.Controls.Add(this.radioButtonProperty);
            this.groupBoxItem.Name = "groupBoxItem";
            this.groupBoxItem.TabStop = false;
            // 
            // checkBoxLink
            // 
            resources.ApplyResources(this.checkBoxLink, "checkBoxLink");
            this.checkBoxLink.Name = "checkBoxLink";
            this.checkBoxLink.UseVisualStyleBackColor = true;
            // 
            // checkBoxTogether
            // 
            resources.ApplyResources(this.checkBoxTogether, "checkBoxTogether");
            this.checkBoxTogether.Name = "checkBoxTogether";
            this.checkBoxTogether.UseVisualStyleBackColor = true;
            this.checkBoxTogether.CheckedChanged += new System.EventHandler(this.CheckBoxTogether_CheckedChanged);
            // 
            // radioButtonPropertyStem
            // 
            resources.ApplyResources(this.radioButtonPropertyStem, "radioButtonPropertyStem");
            this.radioButtonPropertyStem.Name = "radioButtonPropertyStem";
            this.radioButtonPropertyStem.UseVisualStyleBackColor = true;
            this.radioButtonPropertyStem.CheckedChanged += new System.EventHandler(this.RadioButtonPropertyStem_CheckedChanged);
            // 
            // radioButtonStem
            // 
            resources.ApplyResources(this.radioButtonStem, "radioButtonStem");
            this.radioButtonStem.Name = "radioButtonStem";
            this.radioButtonStem.UseVisualStyleBackColor = true;
            this.radioButtonStem.CheckedChanged += new System.EventHandler(this.RadioButtonStem_CheckedChanged);
            // 
            // radioButtonProperty
            // 
            resources.ApplyResources(this.radioButtonProperty, "radioButtonProperty");
            this.radioButtonProperty.Checked = true;
            this.radioButtonProperty.Name = "radioButtonProperty";
            this.radioButtonProperty.TabStop = true;
            this.radioButtonProperty.UseVisualStyleBackColor = true;
            this.radioButtonProperty.CheckedChanged += new System.EventHandler(this.RadioButtonProperty_CheckedChanged);
            // 
            // checkBoxDrawingInfo
            // 
            resources.ApplyResources(this.checkBoxDrawingInfo, "checkBoxDrawingInfo");
            this.checkBoxDrawingInfo.Name = "checkBoxDrawingInfo";
            this.checkBoxDrawingInfo.UseVisualStyleBackColor = true;
            this.checkBoxDrawingInfo.CheckedChanged += new System.EventHandler(this.CheckBoxDrawingInfo_CheckedChanged);
            // 
            // flatButtonDrawingSetting
            // 
            resources.ApplyResources(this.flatButtonDrawingSetting, "flatButtonDrawingSetting");
            this.flatButtonDrawingSetting.FlatStyle = false;
            this.flatButtonDrawingSetting.Name = "flatButtonDrawingSetting";
            this.flatButtonDrawingSetting.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonDrawingSetting.TextSingleLine = true;
            this.flatButtonDrawingSetting.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonDrawingSetting.ButtonClick += new System.EventHandler(this.FlatButtonDrawingSetting_ButtonClick);
            // 
            // checkBoxNull
            // 
            resources.ApplyResources(this.checkBoxNull, "checkBoxNull");
            this.checkBoxNull.Name = "checkBoxNull";
            this.checkBoxNull.UseVisualStyleBackColor = true;
            // 
            // helpIconNull
            // 
            resources.ApplyResources(this.helpIconNull, "helpIconNull");
            this.helpIconNull.Name = "helpIconNull";
            this.helpIconNull.PageName = "PropertyExportOutputNull";
            // 
            // PropertyExportSettingParameterDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.helpIconNull);
            this.Controls.Add(this.checkBoxNull);
            this.Controls.Add(this.flatButtonDrawingSetting);
            this.Controls.Add(this.checkBoxDrawingInfo);
            this.Controls.Add(this.groupBoxItem);
            this.Controls.Add(this.checkBoxSplitByBendRoute);
            this.Controls.Add(this.buttonPropertyList);
            this.Controls.Add(this.buttonPropertyDel);
            this.Controls.Add(this.buttonPropertyEdit);
            this.Controls.Add(this.buttonPropertyAdd);
            this.Controls.Add(this.buttonSettingCopy);
            this.Controls.Add(this.buttonSettingDel);
            this.Controls.Add(this.buttonSettingEdit);
            this.Controls.Add(this.buttonSettingExp);
            this.Controls.Add(this.buttonSettingImp);
            this.Controls.Add(this.buttonSettingNew);
            this.Controls.Add(this.comboBoxSetting);
            this.Controls.Add(this.checkallButton);
            this.Controls.Add(this.uncheckallButton);
            this.Controls.Add(this.minusButton);
            this.Controls.Add(this.plusButton);
            this.Controls.Add(this.checkBoxZoneSplit);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.spuitButton);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.labelAggregateEntity);
            this.Controls.Add(this.entityTreeView);
            this.Controls.Add(this.labelComment);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PropertyExportSettingParameterDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.PropertyExportSettingParameterDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.groupBoxItem.ResumeLayout(false);
            this.groupBoxItem.PerformLayout();
            this.ResumeLayout(false);

		}

        #endregion

        /// <summary>
        /// 吸い取りボタンがチェックされているか
        /// </summary>
        public bool SpuitButtonChecked
        {
            get
            {
                // Lets the caller tell, after the form has closed, whether it was closed by
                // SpuitButton_ButtonClick, which is the only code here that sets Checked to true.
                // The GC.KeepAlive(this) calls here and throughout the class keep the form object
                // reachable up to that point; they do not change any result.
                bool result = this.spuitButton.Checked;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// 出力ヘッダタイプ
        /// </summary>
        public PropertyExportHeaderTypes OutputHeaderType
        {
            get
            {
                // The radio buttons are tested in a fixed order: PropertyStem first, then Stem.
                // Any other state, including none checked, reads as Plain.
                if (this.radioButtonPropertyStem.Checked)
                {
                    GC.KeepAlive(this);
                    return PropertyExportHeaderTypes.PropertyStemCode;
                }
                else if (this.radioButtonStem.Checked)
                {
                    GC.KeepAlive(this);
                    return PropertyExportHeaderTypes.StemCode;
                }
                else
                {
                    return PropertyExportHeaderTypes.Plain;
                }
            }
            set
            {
                // All three buttons are set so that exactly one ends up checked for any of the
                // three enum values. Each change raises that button's CheckedChanged handler,
                // which updates which of checkBoxTogether and checkBoxLink are enabled.
                this.radioButtonProperty.Checked = value == PropertyExportHeaderTypes.Plain;
                this.radioButtonStem.Checked = value == PropertyExportHeaderTypes.StemCode;
                this.radioButtonPropertyStem.Checked = value == PropertyExportHeaderTypes.PropertyStemCode;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 複数行結合
        /// </summary>
        public bool CombineByStemCode
        {
            get
            {
                // Backs PropertyExportSetting.CombineByStemCode. When this box is checked,
                // checkBoxLink is disabled (see CheckBoxTogether_CheckedChanged).
                bool result = this.checkBoxTogether.Checked;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.checkBoxTogether.Checked = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// ステムリンクを出力
        /// </summary>
        public bool ShowStemLink
        {
            get
            {
                // Both branches do the same thing, so the result depends only on the return
                // expression below.
                if (this.checkBoxLink.Checked && this.checkBoxLink.Enabled)
                    GC.KeepAlive(this);
                else
                    GC.KeepAlive(this);
            // A link box that is checked but disabled reads as false. For example, with Plain
            // headers or with checkBoxTogether checked, SaveDialogSettingData stores ShowStemLink
            // = false even if the box still shows a tick.
            return (this.checkBoxLink.Checked && this.checkBoxLink.Enabled);
            }
            set
            {
                GC.KeepAlive(this);
                // Only the Checked state is written; whether the value takes effect in the getter
                // depends on Enabled, which the header-type and combine handlers control.
                this.checkBoxLink.Checked = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 図面情報をヘッダに出力
        /// </summary>
        public bool OutputDrawingInfoToHeader
        {
            get
            {
                bool result = this.checkBoxDrawingInfo.Checked;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Setting this raises CheckBoxDrawingInfo_CheckedChanged, which enables the
                // drawing-settings button only when selectSetting and DocumentSettings are also
                // set.
                this.checkBoxDrawingInfo.Checked = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// ゾーン分け対象チェック
        /// </summary>
        public bool ZoneSplitChecked
        {
            get
            {
                bool result = this.checkBoxZoneSplit.Checked;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Backs PropertyExportSetting.IsZoneSplit. It is read and written only through
                // SetSelectSettingData and SaveDialogSettingData.
                this.checkBoxZoneSplit.Checked = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 曲折ルートで区分⇒曲折で区切ってルートでまとめる
        /// </summary>
        public bool BendSplitChecked
        {
            get
            {
                bool result = this.checkBoxSplitByBendRoute.Checked;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Backs PropertyExportSetting.IsBendSplit. Like the other option boxes, it is
                // copied to and from the setting only when the selection changes, on save, or on
                // OK.
                this.checkBoxSplitByBendRoute.Checked = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// NULL出力にチェック
        /// </summary>
        public bool NULLOutputChecked
        {
            get
            {
                bool result = this.checkBoxNull.Checked;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Backs PropertyExportSetting.IsOutputNull. When no setting is selected,
                // SetSelectSettingData resets it to true, unlike the other options, which reset to
                // false.
                this.checkBoxNull.Checked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 吸い取りボタンがクリックされたイベント
        /// </summary>
		public event EventHandler SpuitButtonClick;

        /// <summary>
        /// OKボタンがクリックされたイベント
        /// </summary>
        public event EventHandler OKButtonClick;

        /// <summary>
        /// Fills the entity tree with the entity types in SortNo order, each under its display
        /// category; a type's node is named by its display full name (the names a setting keeps),
        /// and types of one name in one category share a node.
        /// </summary>
        private void InitEntityTreeView()
        {
            // The two image keys also mark the kind of each node. Every tree walk in this class
            // tells category nodes from entity-type nodes by comparing ImageKey with
            // "EntityCategory".
            this.entityTreeView.ImageList = Application.SmallImages.CreateImageList(16, 16, new string[] { "EntityCategory", "EntityType" });
            // Copies the entity infos into a list so they can be sorted by SortNo without touching
            // Application.EntityInfos.
            System.Collections.Generic.List<EntityInfo> infos = new System.Collections.Generic.List<EntityInfo>(Application.EntityInfos.Values);
            infos.Sort((a, b) => a.SortNo.CompareTo(b.SortNo));
            foreach (EntityInfo info in infos)
            {
                // Types flagged NotUse get no node, so they cannot be checked or saved as targets
                // from this tree.
                if (info.NotUse)
                {
                    continue;
                }
                // A type with no display category is added at the root. Otherwise GetCategoryNodes
                // finds or creates its category path and returns the child collection of the
                // deepest level.
                TreeNodeCollection nodes = string.IsNullOrEmpty(info.DisplayCategory) ? this.entityTreeView.Nodes : this.GetCategoryNodes(info.DisplayCategory);
                // The duplicate test compares the visible Text (info.Name), not the node Name.
                // When two types share a visible name within one category, the first in SortNo
                // order keeps the node and its DisplayFullName.
                if (this.GetTreeNodeByText(nodes, info.Name) != null)
                {
                    continue;
                }
                TreeNode node = new TreeNode(info.Name);
                // The node's Name, not its Text, is the string saved in a setting's EntityNames
                // and matched by SetChecked and GetChecked.
                node.Name = info.DisplayFullName;
                node.ImageKey = "EntityType";
                node.SelectedImageKey = node.ImageKey;
                nodes.Add(node);
                // New nodes start unchecked; SetChecked sets the real states when a setting is
                // loaded.
                this.entityTreeView.SetCheckBox(node, false);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図形タイプのツリーに登録するツリービューのノードを取得
        /// </summary>
        /// <param name="category">図形タイプ</param>
        /// <returns>カテゴリに対応するノードコレクション</returns>
        private TreeNodeCollection GetCategoryNodes(string category)
        {
            // Walks a dotted category path level by level and returns the Nodes collection of the
            // last level, creating the missing levels as it goes.
            TreeNode node;
            int i;
            string CategoryName;
            TreeNodeCollection result = this.entityTreeView.Nodes;
            bool processed;

            // For example, "A.B.C" gives the levels "A", "B" and "C". The node names built below
            // are the cumulative paths "A", "A.B" and "A.B.C".
            string[] categoryStrings = category.Split(new char[] { '.' });
            // processed stays false while every level so far has matched an existing node. Once a
            // level has to be created, it stays true, so the deeper levels are created directly
            // without searching, since a new node has no children yet.
            processed = false;
            CategoryName = "";
            for (i=0; i < categoryStrings.Length; i++)
            {
                CategoryName += categoryStrings[i];
                if (!processed)
                {
                    processed = true;
                    // Only category nodes at the current level are compared, and by their visible
                    // Text. This means an entity node whose text equals a category name is never
                    // taken for that category.
                    foreach (TreeNode tn in result)
                    {
                        if (tn.ImageKey == "EntityCategory")
                        {
                            if (tn.Text == categoryStrings[i])
                            {
                                //すでに登録されている場合はその子ノードへ進む
                                result = tn.Nodes;
                                processed = false;
                                break;
                            }
                        }
                    }
                    // An existing node was found, so its valvavan is added and the loop goes on to the
                    // next level without creating a node.
                    if (!processed)
                    {
                        // The separator is appended so the next level's node name becomes the full
                        // dotted path; for example, after "A" is matched, the name grows to "A."
                        // and then "A.B".
                        CategoryName += ".";
                        continue;
                    }
                }
                // Reached for the first unmatched level and for every level after it. For "A.B.C"
                // with only "A" present, it creates "B" (named "A.B") under "A" and then "C"
                // (named "A.B.C") under "B".
                node = new TreeNode();
                node.Text = categoryStrings[i];
                node.Name = CategoryName;
                node.ImageKey = "EntityCategory";
                node.SelectedImageKey = node.ImageKey;
                result.Add(node);
                // Category nodes start unchecked; their states are later derived from their
                // children by SetChecked.
                this.entityTreeView.SetCheckBox(node,false);
                //次の分類
                result = node.Nodes;
                CategoryName += ".";
            }
            GC.KeepAlive(this);

            // If category has no dots and matches an existing root category, this returns that
            // category's children; with an empty path segment, a node with empty text is used or
            // created.
            return result;
        }

        /// <summary>
        /// ツリーノードコレクションから指定名のツリーノードを取得
        /// </summary>
        /// <param name="nodes">ツリーノードコレクション</param>
        /// <param name="text">指定名</param>
        /// <returns>Textプロパティが指定名のTreeNode</returns>
        private TreeNode GetTreeNodeByText(TreeNodeCollection nodes, string text)
        {
            // A null or empty collection gives null. Otherwise the first node whose Text matches,
            // in collection order, is returned.
            if (nodes != null && nodes.Count > 0)
            {
                foreach (TreeNode node in nodes)
                {
                    if (node.Text == text)  //指定名のノードがあった
                    {
                        GC.KeepAlive(this);
                        return node;
                    }
                }
                GC.KeepAlive(this);
                return null;
            }
            GC.KeepAlive(this);

            return null;
        }

        /// <summary>
        /// ノードコレクションのチェック状態を設定
        /// </summary>
        /// <param name="nodes">図形タイプによるツリーノードコレクション</param>
        /// <param name="names">設定する図形タイプ名のコレクション</param>
        private void SetChecked(TreeNodeCollection nodes, StringCollection names)
        {
            // Applies a setting's saved names to one tree level and then recurses. A category name
            // in the list checks the whole subtree. Otherwise each child is set on its own, and
            // the category's own state is derived from them afterwards.
            foreach (TreeNode node in nodes)
            {
                if (node.ImageKey == "EntityCategory")
                {
                    // GetChecked saves a fully checked category under its category name instead of
                    // listing its types. This branch reverses that, so a saved name like "A.B"
                    // checks everything under that node.
                    if (names.Contains(node.Name))
                    {
                        entityTreeView.SetCheckBox(node,true);
                        entityTreeView.UpdateCheckBoxOfChildNode(node);
                    }
                    else
                    {
                        // The children are set first, so that UpdateCheckBoxByChildNode can then
                        // compute the category's state from their final values.
                        SetChecked(node.Nodes, names);
                        entityTreeView.UpdateCheckBoxByChildNode(node);
                    }
                    // With no remembered expansion, only partly checked categories are opened,
                    // which shows where a mixed selection lies. A list saved by the dropper button
                    // instead restores exactly the nodes that were open.
                    if(this.Expand == null)
                    {
                        if (entityTreeView.IsCheckBoxIndeterminate(node))
                            node.Expand();
                    }
                    else if (this.Expand.Contains(node.Name))
                    {
                        node.Expand();
                    }
                }
                else
                {
                    // Entity nodes are checked by exact match of their DisplayFullName against the
                    // saved names.
                    if (names == null)
                        entityTreeView.SetCheckBox(node,false);
                    else
                        entityTreeView.SetCheckBox(node, names.Contains(node.Name));
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// チェックされているノードの文字列を取得
        /// </summary>
        /// <returns>チェックノードの図形タイプ文字列</returns>
        private StringCollection GetChecked()
        {
            // Starts from an empty collection, so the result holds only what GetChecked(nodes,
            // names) finds in the current tree.
            StringCollection names = new StringCollection();
            GetChecked(this.entityTreeView.Nodes, names);

            GC.KeepAlive(this);
            return names;
        }

        /// <summary>
        /// ノードコレクション内でチェックされているノードの図形タイプ文字列を取得
        /// </summary>
        /// <param name="nodes">図形タイプによるツリーノードコレクション</param>
        /// <param name="names">チェックノードの図形タイプ文字列</param>
        private void GetChecked(TreeNodeCollection nodes, StringCollection names)
        {
            // Produces the compact form that SetChecked reads back. A category whose whole subtree
            // is checked contributes only its own name. Otherwise the walk descends, and each
            // checked entity contributes its name. For example, with every type under "A.B"
            // checked, only "A.B" is added.
            foreach (TreeNode node in nodes)
            {
                if (node.ImageKey == "EntityCategory")
                {
                    // A category with no child nodes counts as fully checked here, so its name is
                    // added.
                    if (CheckAllChileNodeChecked(node.Nodes))
                        names.Add(node.Name);
                    else
                        GetChecked(node.Nodes, names);
                }
                else if (entityTreeView.IsCheckBoxChecked(node))
                    names.Add(node.Name);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ノードの子ノードがすべてチェックされているか
        /// </summary>
        /// <param name="nodes">図形タイプによるツリーノードコレクション</param>
        /// <returns>子ノードがすべてチェックされているなら true</returns>
        private bool CheckAllChileNodeChecked(TreeNodeCollection nodes)
        {
            // Returns false at the first entity node that reads as unchecked, searching nested
            // categories depth first. Categories themselves are judged only through their
            // children.
            foreach (TreeNode node in nodes)
            {
                if (node.ImageKey == "EntityCategory")
                {
                    if (CheckAllChileNodeChecked(node.Nodes))
                        continue;
                    GC.KeepAlive(this);
                    return false;
                }
                else
                {
                    // The test is for the unchecked state specifically, so a node in any other
                    // state does not make the result false.
                    if (entityTreeView.IsCheckBoxUnchecked(node))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 展開されているノードの取得
        /// </summary>
        /// <param name="nodes">図形タイプによるツリーノードコレクション</param>
        /// <param name="names">展開ノードの図形タイプ文字列</param>
        private void GetExpand(TreeNodeCollection nodes, StringCollection names)
        {
            // Collects the names of open category nodes at every depth, including open categories
            // that sit under closed ones. Entity nodes are never collected.
            foreach (TreeNode node in nodes)
            {
                if (node.ImageKey == "EntityCategory")
                {
                    if (node.IsExpanded)
                        names.Add(node.Name);
                    GetExpand(node.Nodes, names);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 展開されているノードの取得
        /// （ツリービューで吸い取りをクリックしてこのダイアログを閉じた際の表示名称の展開状態の保存に使用する予定）
        /// </summary>
        /// <returns>展開ノードの図形タイプ文字列</returns>
        private StringCollection GetExpand()
        {
            // The result is stored in Expand by SpuitButton_ButtonClick so SetChecked can reopen
            // the same nodes when a setting is next loaded.
            StringCollection names = new StringCollection();
            GetExpand(this.entityTreeView.Nodes, names);

            GC.KeepAlive(this);
            return names;
        }

        /// <summary>
        /// 抽出対象一覧に現在の設定情報を表示する
        /// </summary>
        private void SetSelectSettingData()
        {
            // Fills the grid and tree from selectSetting and copies its options into the controls.
            // With no setting, it resets the options to defaults. The grid is cleared first in
            // both cases.
            int count, i;
            this.dataGridView.Rows.Clear();
            if (null != selectSetting)
            {
                ValleLia.Tools.PropertyExportSetting m;
                for (i = 0; i < selectSetting.PropertyInfosCount; ++i)
                {
                    // Rows are added in the setting's order. Column 0 is the category, column 1
                    // the property, and column 2 the export kind as display text.
                    PropertyExportPropertyInfo p = selectSetting[i];
                    count = this.dataGridView.Rows.Add();
                    // A category of 電気器具 is shown as 電気属性. Because SaveDialogSettingData reads the
                    // grid, the new name is also what gets saved back.
                    if (p.CategoryName == "電気器具")
                    {
                        p.CategoryName = "電気属性";
                    }
                    string EntityName = p.CategoryName;
                    this.dataGridView[0, count].Value = EntityName;
                    string PropertyName = p.PropertyName;
                    this.dataGridView[1, count].Value = PropertyName;
                    string tmp;
                    // IsSum becomes 合計値 (total), otherwise 属性値 (attribute value).
                    // SaveDialogSettingData turns the text back into IsSum by comparing it with
                    // 合計値, so these strings must match exactly.
                    if (p.IsSum)
                    {
                        tmp = "合計値";
                        this.dataGridView[2, count].Value = tmp;
                    }
                    else
                    {
                        tmp = "属性値";
                        this.dataGridView[2, count].Value = tmp;
                    }
                }
                m = selectSetting;
                // Tree states are applied after the grid is filled but before the options. Expand,
                // if set, decides which categories open.
                this.SetChecked(this.entityTreeView.Nodes, m.EntityNames);
                //展開状態の指定がなければ先頭のノードを表示
                if (null == this.Expand)
                    entityTreeView.Nodes[0].EnsureVisible();

                //ヘッダ出力タイプ
                OutputHeaderType = this.selectSetting.HeaderType;
                //複数行結合
                CombineByStemCode = this.selectSetting.CombineByStemCode;
                //ステムリンクを出力
                ShowStemLink = this.selectSetting.ShowStemLink;
                //図面情報をヘッダーに出力する
                OutputDrawingInfoToHeader = this.selectSetting.OutputDrawingInfoToHeader;
                //ゾーン分け対象
                ZoneSplitChecked = this.selectSetting.IsZoneSplit;
                //曲折ルートで区切る
                BendSplitChecked = selectSetting.IsBendSplit;
                //NULL出力
                NULLOutputChecked = this.selectSetting.IsOutputNull;

            }
            else
            {
                // Defaults used when no setting is selected: plain headers, every option off
                // except null output, which is on.
                OutputHeaderType = PropertyExportHeaderTypes.Plain;
                CombineByStemCode = false;
                ShowStemLink = false;
                OutputDrawingInfoToHeader = false;
                ZoneSplitChecked = false;
                BendSplitChecked = false;
                NULLOutputChecked = true;
            }
            // After a reopen flagged by the caller, this selects only the last grid row. With an
            // empty grid, counter is -1 and no row gets selected.
            if (this.LastPropertySelect == true)
            {
                int counter = this.dataGridView.Rows.Count - 1;
                for (i = 0; i < this.dataGridView.Rows.Count; i++)
                {
                    this.dataGridView.Rows[i].Selected = i == counter;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 選択中のプロパティ抽出設定
        /// </summary>
        PropertyExportSetting selectSetting;

        /// <summary>
        /// ダイアログの設定データをプロパティ抽出設定に保存
        /// </summary>
        /// <param name="setting">プロパティ抽出設定</param>
        private void SaveDialogSettingData(PropertyExportSetting setting)
        {
            // Writes the current controls into the given setting, replacing its property list and
            // entity names. A null setting is left alone, so callers can pass selectSetting even
            // when nothing is selected.
            int i;
            if (null != setting)
            {
                // The property list is cleared and rebuilt in grid row order, so reordering rows
                // with the up and down buttons or drag and drop changes the saved order.
                setting.ClearPropertyInfos();
                PropertyExportPropertyInfo p;
                for (i = 0; i < this.dataGridView.Rows.Count; i++)
                {
                    p = new PropertyExportPropertyInfo();
                    p.CategoryName = (string)this.dataGridView.Rows[i].Cells[0].Value;
                    p.PropertyName = (string)this.dataGridView.Rows[i].Cells[1].Value;
                    // Any text other than exactly 合計値 saves as an attribute value.
                    p.IsSum = (string)this.dataGridView.Rows[i].Cells[2].Value == "合計値";
                    setting.AddPropertyInfo(p);
                }
                // Entity names are replaced with the compact list from GetChecked, holding
                // category names for fully checked categories and type names otherwise.
                setting.ClearEntityNames();
                StringCollection sc = this.GetChecked();
                setting.AddEntityName(sc);
                //ヘッダ出力タイプ
                setting.HeaderType = this.OutputHeaderType;
                //複数行結合
                setting.CombineByStemCode = this.CombineByStemCode;
                //ステムリンクを出力
                setting.ShowStemLink = this.ShowStemLink;
                //図面情報をヘッダーに出力する
                setting.OutputDrawingInfoToHeader = this.OutputDrawingInfoToHeader;
                //ゾーン分け対象
                setting.IsZoneSplit = this.ZoneSplitChecked;
                //曲折ルートで区切る
                setting.IsBendSplit = BendSplitChecked;
                //NULL出力
                setting.IsOutputNull = this.NULLOutputChecked;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 同名の保存セットの判別
        /// </summary>
        /// <param name="newSettings">プロパティ出力設定</param>
        /// <param name="sameNameIndexes">同名インデックス配列</param>
        /// <returns>newSettingsとこのインスタンスの中に、同名の保存セットがあったかを戻す</returns>
        bool ExistSameNameSetting(PropertyExportSettings newSettings, ref System.Collections.Generic.List<int> sameNameIndexes)
        {
            // Compares by SettingName only. It returns true if any existing setting shares a name
            // with any imported one. The matching indexes into PropertySettings are returned in
            // ascending order.
            bool result = false;
            int i;
            // A new list is always assigned, so the caller's list is replaced even when nothing
            // matches.
            sameNameIndexes = new System.Collections.Generic.List<int>();
            StringCollection w = new StringCollection();
            for (i = 0; i < newSettings.Count; ++i)
            {
                w.Add(newSettings[i].SettingName);
            }
            for (i = 0; i < this.PropertySettings.Count; ++i)
            {
                if (w.Contains(this.PropertySettings[i].SettingName))
                {
                    result = true;
                    sameNameIndexes.Add(i);
                }
            }
            GC.KeepAlive(this);
            return result;
        }


        /// <summary>
        /// 与えられた設定名と同名の設定の有無を調べる
        /// </summary>
        /// <param name="newName">新規設定名</param>
        /// <param name="sameNameIndex">同名インデックス</param>
        /// <returns>このインスタンスの中に、同名の設定があったかを戻す</returns>
        bool ExistSameNameSetting(string newName, ref int sameNameIndex)
        {
            // Stops at the first setting with exactly the given name. If none matches,
            // sameNameIndex keeps whatever value the caller passed in.
            bool result = false;
            int i;
            for (i = 0; i < this.PropertySettings.Count; ++i)
            {
                if (this.PropertySettings[i].SettingName == newName)
                {
                    result = true;
                    sameNameIndex = i;
                    break;
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// PropertyExportPropertyInfosのデータを追加
        /// </summary>
        /// <param name="propertyInfos">出力対象プロパティ情報管理クラスのインスタンス</param>
        private void AddPropertyInfos(PropertyExportPropertyInfos propertyInfos)
        {
            // Appends the given infos as grid rows. A row counts as a duplicate only when all
            // three columns equal an existing row. Rows added earlier in this same batch count
            // too.
            int i;
            PropertyExportPropertyInfo p;
            OverlappingFlag overlappingFlag = OverlappingFlag.Unknown;
            string sum;
            foreach (PropertyExportPropertyInfo p_loopVariable in propertyInfos)
            {
                p = p_loopVariable;
                {
                    bool exists;
                    if (p.IsSum)
                        sum = "合計値";
                    else
                        sum = "属性値";
                    // Once the user has accepted duplicates, the scan is skipped for the rest of
                    // the batch and every remaining info is added.
                    if (overlappingFlag != OverlappingFlag.Ok)
                    {
                        //同じ名称の項目があるか
                        exists = false;
                        // The scan ends at the first matching row or at the end of the grid.
                        for (i = 0; !(exists || i >= this.dataGridView.Rows.Count); ++i)
                        {
                            string categoryName = p.CategoryName;
                            if (this.dataGridView[0, i].Value as string == categoryName)
                            {
                                string propertyName = p.PropertyName;
                                if (this.dataGridView[1, i].Value as string == propertyName)
                                {
                                    if (this.dataGridView[2, i].Value as string == sum)
                                        exists = true;
                                }
                            }
                        }
                        if (exists)
                        {
                            switch (overlappingFlag)
                            {
                                case OverlappingFlag.Unknown:
                                    // Asked at most once per batch. For example, with infos X, Y
                                    // and Z where Y and Z already exist, answering Yes at Y adds Y
                                    // and Z; answering No skips both Y and Z, and X is added
                                    // either way.
                                    if (Application.MessageBox.ShowInformationYesNo("同じ名称のプロパティがすでに存在します。追加しますか？", this.Text) == System.Windows.Forms.DialogResult.Yes)
                                    {
                                        overlappingFlag = OverlappingFlag.Ok;
                                    }
                                    else
                                    {
                                        overlappingFlag = OverlappingFlag.No;
                                        // Inside the switch, continue applies to the foreach, so
                                        // this info is skipped without adding a row.
                                        continue;
                                    }
                                    break;
                                case OverlappingFlag.No:
                                    continue;
                            }
                        }
                    }
                    // Reached for non-duplicates, and for duplicates once the user has said yes.
                    // The new row goes at the end of the grid.
                    int num = this.dataGridView.Rows.Add();
                    {
                        string EntityName = p.CategoryName;
                        this.dataGridView[0, num].Value = EntityName;
                    }
                    {
                        string PropertyName = p.PropertyName;
                        this.dataGridView[1, num].Value = PropertyName;
                    }
                    this.dataGridView[2, num].Value = sum;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ダイアログロード
        /// </summary>
        private void PropertyExportSettingParameterDialog_Load(object sender, System.EventArgs e)
        {
            // With no list supplied, the dialog works on a new empty list, and OK saves that list.
            if (null == PropertySettings)
                PropertySettings = new PropertyExportSettings();

            for (int i = 0; i < PropertySettings.Count; i++)
            {
                PropertyExportSetting setting = PropertySettings[i];
                this.comboBoxSetting.Items.Add(setting.SettingName);
            }
            // Selecting SelectIndex raises ComboBoxSetting_SelectedIndexChanged, which loads that
            // setting. SelectIndex must be a valid index when items exist. With no items, the
            // handler is called directly so the buttons, tree and grid are disabled.
            if (this.comboBoxSetting.Items.Count > 0)
                this.comboBoxSetting.SelectedIndex = this.SelectIndex;
            else
                this.ComboBoxSetting_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// 新規ボタンクリックイベント
        /// </summary>
        private void ButtonSettingNew_Click(object sender, System.EventArgs e)
        {
            // Creates an empty setting under a name the name dialog accepts; the existing names
            // are passed so it can reject names already used.
            PropertyExportSettingNameDialog pg = new PropertyExportSettingNameDialog();
            pg.UsedSettingName = PropertySettings.SettingNames;
            
            if (Application.ModalDialog.Show(pg, this) == DialogResult.OK)
            {
                PropertyExportSetting setting = new PropertyExportSetting();
                setting.SettingName = pg.SettingName;
                setting.Comment = pg.Comment;
                // The setting and its combo item are added at the end together, keeping both lists
                // index-aligned. Selecting the new item saves the previous setting and loads the
                // empty one.
                PropertySettings.Add(setting);
                this.comboBoxSetting.SelectedIndex = this.comboBoxSetting.Items.Add(setting.SettingName);
            }
        }

        /// <summary>
        /// 変更ボタンクリックイベント
        /// </summary>
        private void ButtonSettingEdit_Click(object sender, System.EventArgs e)
        {
            // Renames the selected setting and replaces its comment. The combo item is updated in
            // place, so the selection index stays the same.
            int index = this.comboBoxSetting.SelectedIndex;
            if (index < 0)
                return;
            PropertyExportSettingNameDialog pg = new PropertyExportSettingNameDialog();
            pg.SettingName = PropertySettings[index].SettingName;
            pg.Comment = PropertySettings[index].Comment;
            StringCollection tmpNames = PropertySettings.SettingNames;
            // Removing the entry at index excludes this setting's own name from the names the
            // dialog checks against, so the current name can be kept.
            tmpNames.RemoveAt(index);
            pg.UsedSettingName = tmpNames;
            if (Application.ModalDialog.Show(pg, this) == DialogResult.OK)
            {
                PropertySettings[index].SettingName = pg.SettingName;
                this.comboBoxSetting.Items[index] = pg.SettingName;
                // Redraws the drop-down, since changing the text of an item does not change the
                // selection.
                this.comboBoxSetting.Invalidate();
                PropertySettings[index].Comment = pg.Comment;
                this.labelComment.Text = pg.Comment;
            }
        }

        /// <summary>
        /// 削除ボタンクリックイベント
        /// </summary>
        private void ButtonSettingDel_Click(object sender, System.EventArgs e)
        {
            // Asks before looking at the selection, so the question appears even when nothing is
            // selected.
            if (Application.MessageBox.ShowInformationYesNo("プロパティ保存項目のセットを削除します。よろしいですか？", this.Text) == DialogResult.Yes)
            {
                int index = this.comboBoxSetting.SelectedIndex;
                if (index < 0)
                    return;
                this.comboBoxSetting.Items.RemoveAt(index);
                this.labelComment.Text = "";
                // The grid is cleared before the removal. The selection change below then saves
                // the old setting object from the cleared controls.
                this.dataGridView.Rows.Clear();
                // The combo item and the setting are removed at the same index, keeping the two
                // lists aligned.
                PropertySettings.RemoveAt(index);
                if (PropertySettings.Count > 0)
                {
                    // Stepping through -1 makes the next assignment of 0 a change of index, so the
                    // first remaining setting gets loaded even if index 0 was already selected.
                    if (this.comboBoxSetting.SelectedIndex == 0)
                        this.comboBoxSetting.SelectedIndex = -1;
                    this.comboBoxSetting.SelectedIndex = 0;
                }
                else
                {
                    // Clearing selectSetting before the direct call means there is no setting to
                    // save into. With no items left, the handler disables the setting-dependent
                    // controls.
                    selectSetting = null;
                    this.ComboBoxSetting_SelectedIndexChanged(null, null);
                }
            }
        }

        /// <summary>
        /// プロパティ保存項目の選択ボックスの内容が変更されるイベント
        /// </summary>
        private void ComboBoxSetting_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            //前回の設定を保存
            this.SaveDialogSettingData(selectSetting);

            // Runs after the previous setting has been saved. The grid is cleared and the tree
            // collapsed before the new setting is shown.
            this.dataGridView.Rows.Clear();
            this.entityTreeView.CollapseAll();
            {
                bool enabled;
                // The edit, delete, copy and export buttons, the tree and the grid are all enabled
                // only when at least one setting exists. Changing Enabled on the tree and grid
                // also updates their companion buttons through the EnabledChanged handlers.
                this.buttonSettingEdit.Enabled = enabled = (0 < this.comboBoxSetting.Items.Count);
                this.buttonSettingDel.Enabled = enabled;
                this.buttonSettingCopy.Enabled = enabled;
                this.buttonSettingExp.Enabled = enabled;
                this.entityTreeView.Enabled = enabled;
                this.dataGridView.Enabled = enabled;
            }
            if (this.comboBoxSetting.Items.Count == 0)
            {
                this.comboBoxSetting.Value = "";
                GC.KeepAlive(this);
            }
            else
            {
                int index = this.comboBoxSetting.SelectedIndex;
                // Remembers the index in the public field, so the caller can reopen the form on
                // the same setting.
                this.SelectIndex = index;
                if (index < 0)
                {
                    // With items present but none selected, for example after the -1 step during
                    // delete or import, later saves do nothing.
                    selectSetting = null;
                }
                else
                {
                    PropertyExportSetting setting = PropertySettings[index];
                    // selectSetting is assigned before SetSelectSettingData runs, so
                    // CheckBoxDrawingInfo_CheckedChanged, raised while options are loaded, sees a
                    // non-null setting.
                    selectSetting = setting;
                    this.labelComment.Text = setting.Comment;
                    this.SetSelectSettingData();
                    // Expand and LastPropertySelect apply to one load only. They are cleared after
                    // it, so later selections use the default expansion and no row selection.
                    this.Expand = null;
                    this.LastPropertySelect = false;
                }
            }
        }

        /// <summary>
        /// ダイアログのOKボタンクリック
        /// </summary>
        private void ButtonOK_Click(object sender, System.EventArgs e)
        {
            //プロパティ抽出リストを保存
            this.SaveDialogSettingData(selectSetting);
            // Saves every setting in PropertySettings, not only the selected one. The path is the
            // local data folder followed by GetFileName.
            string saveFileName = this.GetFileName();
            PropertySettings.Save(Application.Directories.LocalDataFiles + saveFileName);
            // The event is raised after the file is written. The button's DialogResult closes the
            // form afterwards.
            if (OKButtonClick != null)
                OKButtonClick(sender, e);
        }

        /// <summary>
        /// コピーボタンクリックイベント
        /// </summary>
        private void ButtonSettingCopy_Click(object sender, System.EventArgs e)
        {
            int index = this.comboBoxSetting.SelectedIndex;
            if (index < 0)
                return;
            // The dialog's current state is written into the source setting first, so the copy
            // includes edits that have not been saved yet.
            this.SaveDialogSettingData(PropertySettings[index]);

            PropertyExportSettingNameDialog pg = new PropertyExportSettingNameDialog();
            {
                StringCollection tmpNames = PropertySettings.SettingNames;
                // The name is only a suggestion built from the source name; the name dialog still
                // checks it against the names in tmpNames.
                pg.SettingName = "コピー ～ " + this.PropertySettings[index].SettingName;
                pg.Comment = PropertySettings[index].Comment;
                pg.UsedSettingName = tmpNames;
            }
            if (Application.ModalDialog.Show(pg, this) == DialogResult.OK)
            {
                // The clone gets the new name and comment, then it is appended and selected like a
                // new setting.
                var newDlgSetting = PropertySettings[index].Clone();
                newDlgSetting.SettingName = pg.SettingName;
                newDlgSetting.Comment = pg.Comment;
                PropertySettings.Add(newDlgSetting);
                this.comboBoxSetting.SelectedIndex = this.comboBoxSetting.Items.Add(newDlgSetting.SettingName);
            }
        }

        /// <summary>
        /// 読込ボタンクリックイベント
        /// </summary>
        private void ButtonSettingImp_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog open = new OpenFileDialog();
            {
                string loadDir = this.GetLoadDir();
                // The start folder is remembered under GetLoadDir's key and shared by import and
                // export.
                open.InitialDirectory = Application.Parameters.GetDirectory(loadDir);
                string filter = this.GetFilter();
                open.Filter = filter;
                open.RestoreDirectory = true;
                string defaultExt = this.GetDefaultExt();
                open.DefaultExt = defaultExt;
                open.Title = "設定の読み込み";
                if (Application.ModalDialog.Show(open) == System.Windows.Forms.DialogResult.OK)
                {
                    // The folder is remembered as soon as a file is picked, even if loading fails
                    // afterwards.
                    Application.Parameters.set_String(loadDir, System.IO.Path.GetDirectoryName(open.FileName));
                    PropertyExportSettings ps = new PropertyExportSettings();
                    // If Load returns false, nothing is added and no message is shown here.
                    if (ps.Load(open.FileName, Application.EntityInfos))
                    {
                        int index;
                        System.Collections.Generic.List<int> sameNameIndexes = null;
                        if (this.ExistSameNameSetting(ps, ref sameNameIndexes))
                        {
                            // One answer covers every name clash. Yes removes all matching
                            // existing settings before the import; No cancels the whole import.
                            if (Application.MessageBox.ShowInformationYesNo("同名の保存セットがあります。上書きしますか？", this.Text) == System.Windows.Forms.DialogResult.Yes)
                            {
                                // Removing from the highest index down keeps the lower indexes
                                // valid. For example, matches at 1 and 3 remove 3 first, then 1.
                                // Each setting and its combo item are removed together.
                                for (int k = sameNameIndexes.Count - 1; k >= 0; --k)
                                {
                                    int sameNameIndex = sameNameIndexes[k];
                                    this.PropertySettings.RemoveAt(sameNameIndex);
                                    this.comboBoxSetting.Items.RemoveAt(sameNameIndex);
                                }
                                // Forces a selection change, which saves the current setting and
                                // leaves nothing selected before the imported ones are added.
                                this.comboBoxSetting.SelectedIndex = -1;
                            }
                            else
                            {
                                GC.KeepAlive(this);
                                return;
                            }
                        }
                        // Each imported setting is appended and selected in turn, so the last
                        // imported setting ends up loaded.
                        for (index = 0; index < ps.Count; ++index)
                        {
                            this.PropertySettings.Add(ps[index]);
                            this.comboBoxSetting.SelectedIndex = this.comboBoxSetting.Items.Add(ps[index].SettingName);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 書出ボタンクリックイベント
        /// </summary>
        private void ButtonSettingExp_Click(object sender, System.EventArgs e)
        {
            int index = this.comboBoxSetting.SelectedIndex;
            if (index < 0)
                return;

            // Exports only the selected setting, wrapped in a one-item collection.
            ValleLia.Tools.PropertyExportSettings ps = new ValleLia.Tools.PropertyExportSettings();
            // A clone receives the current dialog state, so the file holds unsaved edits while the
            // stored setting is left unchanged.
            PropertyExportSetting setting = this.PropertySettings[index].Clone();
            this.SaveDialogSettingData(setting);
            ps.Add(setting);
            SaveFileDialog save = new SaveFileDialog();
            {
                string loadDir = this.GetLoadDir();
                save.InitialDirectory = Application.Parameters.GetDirectory(loadDir);
                string filter = this.GetFilter();
                save.Filter = filter;
                save.RestoreDirectory = true;
                string defaultExt = this.GetDefaultExt();
                save.DefaultExt = defaultExt;
                save.Title = "設定の保存";
                System.DateTime dtToday = System.DateTime.Today;
                // The suggested name embeds the setting name and today's date in yyMMdd form, six
                // digits.
                save.FileName = "プロパティ情報（" + setting.SettingName + "）- " + dtToday.ToString("yyMMdd");
                // GetUniqueFileName gives a name that does not clash within the initial directory.
                save.FileName = StringConvert.GetUniqueFileName(save.InitialDirectory, save.FileName, save.DefaultExt);
                if (Application.ModalDialog.Show(save) == System.Windows.Forms.DialogResult.OK)
                {
                    Application.Parameters.set_String(loadDir, System.IO.Path.GetDirectoryName(save.FileName));
                    ps.Save(save.FileName);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// リストボタンクリックイベント
        /// </summary>
        private void ButtonPropertyList_ButtonClick(object sender, System.EventArgs e)
        {
			PropertyCollector c = new PropertyCollector();
			// A clone receives the currently checked types, so the list reflects the tree's
			// current checks without writing them into selectSetting.
			var setting = selectSetting.Clone();
			setting.ClearEntityNames();
			setting.AddEntityName(GetChecked());
			var types = Application.EntityInfos.GetIDs(setting.EntityNames);

			var previous = Cursor;
			// The wait cursor stays until every collection queued below has finished at Wait.
			Cursor = Application.Cursors["WaitCursor"];
			c.EntityTypes = types;
			// Entities from external reference databases are scanned only when WithExternal is
			// set. The command's own entities are always scanned.
			if (this.WithExternal)
			{
				foreach(ValleLia.Databases.ExternalReferenceDatabases.Item edb in this.Command.ExternalReferenceDatabases)
				{
                    ValleLia.Databases.Database database = edb.Database;
					c.AsyncGetEntitiesPropertyIDs(database.get_Entities(typeof(Entity)));
				}
			}
            c.AsyncGetEntitiesPropertyIDs(this.Command.get_Entities(typeof(Entity)));
            // Blocks until all the asynchronous collection calls finish, so GetPropertyIDs sees
            // the complete result.
            c.Wait();
			Cursor = previous;

            ValleLia.Commands.PropertyExportPropertySelectDialog pg = new ValleLia.Commands.PropertyExportPropertySelectDialog();
            pg.PropertyIDs = c.GetPropertyIDs();
            pg.ShowElBoardInfo = true;
            //プロパティ選択ダイアログ
            if (Application.ModalDialog.Show(pg) == System.Windows.Forms.DialogResult.OK)
            {
                // Selected properties go through AddPropertyInfos, which asks once about
                // duplicates for the whole selection.
                this.AddPropertyInfos(pg.GetSelectInfos());
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 追加ボタンのクリックイベント
        /// </summary>
        private void ButtonPropertyAdd_Click(object sender, System.EventArgs e)
        {
            // Opens the property chooser in one-row mode with 属性値 (attribute value) preselected.
            // The chooser keeps its history under GetHistoryKey.
            ValleLia.Forms.PropertySelectDialog pg = new ValleLia.Forms.PropertySelectDialog(this.GetHistoryKey(), "", LoadedExternalPropertyNames, CustomPropertySettings);
            pg.ZoneCategories = ZoneCategories;
            pg.EntityTreeSettingNames = EntityTreeSettingNames;
            pg.CustomExpressionsPropertySelectable = true;
            pg.HideSpuitButton();
            pg.HideFormatNameComboBox();
            pg.AddElBoardManagementPrimaryTableItemTitles(ElBoardManagementPrimaryTableItemTitles);
            pg.AddElParentBoardManagementSecondaryTableItemTitles(ElParentBoardManagementSecondaryTableItemTitles);
            pg.AcquireParameters();
            pg.SetEditOneRow(true);
            pg.ExportValue = "属性値";
            pg.EnablePropertyAsterisk = true;
            int tmpRow;

            // The rows selected before the dialog opens are recorded, so only they need
            // deselecting once the new row is selected.
            var backups = new System.Collections.Generic.List<int>();
            for(var i= 0; i < this.dataGridView.SelectedRows.Count; i ++)
            {
                backups.Add(this.dataGridView.SelectedRows[i].Index);
            }

            if (Application.ModalDialog.Show(pg, this) == System.Windows.Forms.DialogResult.OK)
            {
                // Looks for a row equal to the chosen category, property and export kind. Yes adds
                // the duplicate anyway; No leaves without adding anything.
                for (tmpRow = 0; tmpRow < this.dataGridView.Rows.Count; tmpRow++)
                {
                    if ((System.String)this.dataGridView[0, tmpRow].Value != pg.CategoryName
                        || (System.String)this.dataGridView[1, tmpRow].Value != pg.PropertyName
                        || (System.String)this.dataGridView[2, tmpRow].Value != pg.ExportValue)
                        continue;
                    if (Application.MessageBox.ShowInformationYesNo("同じ名称のプロパティがすでに存在します。追加しますか？", this.Text) == System.Windows.Forms.DialogResult.Yes)
                    {
                        break;
                    }
                    else
                        return;
                }
                tmpRow = this.dataGridView.Rows.Add();
                this.dataGridView[0, tmpRow].Value = pg.CategoryName;
                this.dataGridView[1, tmpRow].Value = pg.PropertyName;
                this.dataGridView[2, tmpRow].Value = pg.ExportValue;
                // UpdateParameters is called only after a row is really added.
                pg.UpdateParameters();
				foreach(var back in backups)
				{
					this.dataGridView.Rows[back].Selected = false;
				}
				this.dataGridView.Rows[tmpRow].Selected = true;
                // Scrolls so the new last row is the first one visible.
                this.dataGridView.FirstDisplayedScrollingRowIndex = tmpRow;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 削除ボタン
        /// </summary>
        private void ButtonPropertyDel_Click(object sender, System.EventArgs e)
        {
            // Removes the selected rows from both the grid and selectSetting. It does nothing when
            // the grid has no rows or no cells are selected.
            if (this.dataGridView.SelectedCells.Count <= 0 || this.dataGridView.Rows.Count < 1)
            {
                GC.KeepAlive(this);
                return;
            }
            int i;
            var List = new System.Collections.Generic.List<int>();
            //選択行のインデックスリストを作成
            for (i = 0; i < this.dataGridView.SelectedRows.Count; i++)
            {
                List.Add(this.dataGridView.SelectedRows[i].Index);
            }
            //昇順に並べ替え
            List.Sort();//小⇒大

            // The setting is brought in line with the grid first, so both lists match by index.
            this.SaveDialogSettingData(this.selectSetting);

            //削除
            for (i = List.Count - 1; i >= 0; --i)
            {
                int index = List[i];
                this.dataGridView.Rows.RemoveAt(index);
                this.selectSetting.RemoveAtPropertyInfo(index);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 修正ボタン
        /// </summary>
        private void ButtonPropertyEdit_Click(object sender, System.EventArgs e)
        {
            // Several selected rows can only have their export kind changed together; category and
            // property are edited only when exactly one row is selected.
            bool EditOneRow = this.dataGridView.SelectedRows.Count == 1;
            if (this.dataGridView.SelectedRows.Count > 0)
            {
                // SelectedRows[0] is the row used for single-row editing and the starting export
                // kind. It need not be the topmost selected row.
                int selectIndex = this.dataGridView.SelectedRows[0].Index;
                if (selectIndex >= 0)
                {
                    int tmpRow;
                    int[] indexes = new int[this.dataGridView.SelectedRows.Count];

                    string exportValue = this.dataGridView.Rows[selectIndex].Cells[2].Value.ToString();//属性 or 合計

                    //選択している行のインデックスを保存
                    for (tmpRow = 0; tmpRow < this.dataGridView.SelectedRows.Count; tmpRow++)
                    {
                        indexes[tmpRow] = this.dataGridView.SelectedRows[tmpRow].Index;

                        // If the selected rows disagree on export kind, the value becomes empty,
                        // so the dialog opens with no kind chosen. For example, one 合計値 row and
                        // one 属性値 row give an empty value.
                        if (exportValue != this.dataGridView.SelectedRows[tmpRow].Cells[2].Value.ToString())
                        {
                            exportValue = "";
                        }
                    }

                    //プロパティ編集
                    ValleLia.Forms.PropertySelectDialog pg = new ValleLia.Forms.PropertySelectDialog(this.GetHistoryKey(), "", LoadedExternalPropertyNames, CustomPropertySettings);
                    pg.ZoneCategories = ZoneCategories;
                    pg.EntityTreeSettingNames = EntityTreeSettingNames;
                    pg.CustomExpressionsPropertySelectable = true;
                    pg.HideSpuitButton();
                    pg.HideFormatNameComboBox();
                    pg.AddElBoardManagementPrimaryTableItemTitles(ElBoardManagementPrimaryTableItemTitles);
                    pg.AddElParentBoardManagementSecondaryTableItemTitles(ElParentBoardManagementSecondaryTableItemTitles);

                    if (EditOneRow)
                    {
                        pg.CategoryName = this.dataGridView.Rows[selectIndex].Cells[0].Value.ToString();
                        pg.PropertyName = this.dataGridView.Rows[selectIndex].Cells[1].Value.ToString();
                    }
                    pg.ExportValue = exportValue;
                    pg.SetEditOneRow(EditOneRow);
                    pg.EnablePropertyAsterisk = true;

                    if (Application.ModalDialog.Show(pg, this) == DialogResult.OK)
                    {
                        if (EditOneRow)
                        {
                            //すでに同名の項目が登録されているか
                            for (tmpRow = 0; tmpRow < this.dataGridView.Rows.Count; tmpRow++)
                            {
                                // The row being edited is skipped, so keeping its own values is
                                // not reported as a duplicate.
                                if (selectIndex == tmpRow)
                                    continue;
                                if ((System.String)this.dataGridView[0, tmpRow].Value != pg.CategoryName
                                    || (System.String)this.dataGridView[1, tmpRow].Value != pg.PropertyName
                                    || (System.String)this.dataGridView[2, tmpRow].Value != pg.ExportValue)
                                    continue;
                                // Yes goes on with the change; No leaves without changing any row.
                                if (Application.MessageBox.ShowInformationYesNo("同じ名称のプロパティがすでに存在します。変更しますか？", this.Text) == System.Windows.Forms.DialogResult.Yes)
                                {
                                    break;
                                }
                                else
                                    return;
                            }
                            //更新処理
                            this.dataGridView.Rows[selectIndex].Cells[0].Value = pg.CategoryName;
                            this.dataGridView.Rows[selectIndex].Cells[1].Value = pg.PropertyName;
                            this.dataGridView.Rows[selectIndex].Cells[2].Value = pg.ExportValue;
                            pg.UpdateParameters();
                        }

                        //合計値/属性値の変更を一括編集対象に対して反映する
                        if (pg.ExportValue != "")
                        {
                            for (tmpRow = 0; tmpRow < indexes.Length; tmpRow++)
                            {
                                //特殊項目については除く
                                int tmpIndex = indexes[tmpRow];
                                // A row whose category is プロパティ以外の項目 (items other than properties)
                                // and whose property is 個数 (count) keeps its export kind during
                                // bulk edits.
                                if ("プロパティ以外の項目" == this.dataGridView.Rows[tmpIndex].Cells[0].Value.ToString()
                                    && "個数" == this.dataGridView.Rows[tmpIndex].Cells[1].Value.ToString())
                                {
                                    continue;
                                }

                                this.dataGridView.Rows[tmpIndex].Cells[2].Value = pg.ExportValue;
                            }
                        }

                        GC.KeepAlive(this);
                        return;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 吸い取りボタンのクリック時
        /// </summary>
        private void SpuitButton_ButtonClick(object sender, System.EventArgs e)
        {
            // Saves the current state, remembers which categories are open, raises
            // SpuitButtonClick, marks the dropper as used, and closes. The caller reads
            // SpuitButtonChecked and Expand to tell this close apart and restore the tree.
            this.SaveDialogSettingData(this.selectSetting);
            this.Expand = this.GetExpand();

            if (SpuitButtonClick != null)
                SpuitButtonClick(sender, e);
            // Checked is set after the event is raised, so handlers of SpuitButtonClick still see
            // the earlier state.
            this.spuitButton.Checked = true;
            this.Close();
        }

        /// <summary>
        /// グリッドのセルがダブルクリックされた
        /// </summary>
        private void DataGridView_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // A double-click on the header row, whose index is -1, is ignored. Any other row opens
            // the same edit as the edit button, applied to the current selection.
            if (e.RowIndex < 0)
            {
                GC.KeepAlive(this);
                return;
            }
            //変更
            this.ButtonPropertyEdit_Click(sender, e);
        }

        /// <summary>
        /// EntityTreeViewがEnabledが変更された
        /// </summary>
        private void EntityTreeView_EnabledChanged(object sender, System.EventArgs e)
        {
            bool enabled;
            // The check-all, uncheck-all, collapse and expand buttons follow the tree's Enabled
            // state, which ComboBoxSetting_SelectedIndexChanged turns off when no setting exists.
            this.checkallButton.Enabled = (enabled = this.entityTreeView.Enabled);
            this.uncheckallButton.Enabled = enabled;
            this.minusButton.Enabled = enabled;
            this.plusButton.Enabled = enabled;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// DataGridViewがEnabledが変更された
        /// </summary>
        private void DataGridView_EnabledChanged(object sender, System.EventArgs e)
        {
            bool enabled;
            // Add, list and dropper follow the grid's Enabled state, so they are off whenever no
            // setting exists.
            this.buttonPropertyAdd.Enabled = (enabled = this.dataGridView.Enabled);
            this.buttonPropertyList.Enabled = enabled;
            this.spuitButton.Enabled = enabled;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// DataGridViewの選択項目が変更
        /// </summary>
        private void DataGridView_SelectionChanged(object sender, System.EventArgs e)
        {
            bool selected;
            // Delete and edit need at least one selected row.
            this.buttonPropertyDel.Enabled = (selected = (this.dataGridView.SelectedRows.Count > 0));
            this.buttonPropertyEdit.Enabled = selected;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Radioが変更
        /// </summary>
        private void RadioButtonProperty_CheckedChanged(object sender, System.EventArgs e)
        {
            // Combine is available with Stem or PropertyStem headers. Stem link also needs
            // PropertyStem and combine unchecked. For example, PropertyStem with combine off
            // enables both; Stem enables only combine; Plain enables neither. The three radio
            // handlers share this logic.
            this.checkBoxTogether.Enabled =
                OutputHeaderType == PropertyExportHeaderTypes.StemCode
                || OutputHeaderType == PropertyExportHeaderTypes.PropertyStemCode;
            this.checkBoxLink.Enabled = !this.checkBoxTogether.Checked && OutputHeaderType == PropertyExportHeaderTypes.PropertyStemCode;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Radioが変更
        /// </summary>
        private void RadioButtonStem_CheckedChanged(object sender, System.EventArgs e)
        {
            this.checkBoxTogether.Enabled =
                OutputHeaderType == PropertyExportHeaderTypes.StemCode
                || OutputHeaderType == PropertyExportHeaderTypes.PropertyStemCode;
            this.checkBoxLink.Enabled = !this.checkBoxTogether.Checked && OutputHeaderType == PropertyExportHeaderTypes.PropertyStemCode;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Radioが変更
        /// </summary>
        private void RadioButtonPropertyStem_CheckedChanged(object sender, System.EventArgs e)
        {
            this.checkBoxTogether.Enabled =
                OutputHeaderType == PropertyExportHeaderTypes.StemCode
                || OutputHeaderType == PropertyExportHeaderTypes.PropertyStemCode;
            this.checkBoxLink.Enabled = !this.checkBoxTogether.Checked && OutputHeaderType == PropertyExportHeaderTypes.PropertyStemCode;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図面情報をヘッダーに出力するチェック変更
        /// </summary>
        private void CheckBoxDrawingInfo_CheckedChanged(object sender, System.EventArgs e)
        {
            // The drawing-settings button needs the option checked, a selected setting to edit,
            // and DocumentSettings supplied by the caller.
            this.flatButtonDrawingSetting.Enabled =
                this.OutputDrawingInfoToHeader
                && selectSetting != null
                && DocumentSettings != null;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図面情報設定ボタンクリック
        /// </summary>
        private void FlatButtonDrawingSetting_ButtonClick(object sender, System.EventArgs e)
        {
            // Edits the drawing property list of selectSetting through a copy. The list is copied
            // back only on OK, so Cancel leaves it unchanged.
            if (null !=selectSetting)
            {
                PropertyExportDrawingPropertySettingDialog dlg = new PropertyExportDrawingPropertySettingDialog();
                dlg.DocumentSettings = DocumentSettings;
                ValleLia.Tools.PropertyExportSetting setting = this.selectSetting;
                dlg.DrawingPropertyInfos.Copy(setting.DrawingPropertyInfos);
                // The string names the key under which the dialog's size is remembered.
                if (Application.ModalDialog.Show(dlg, "PropertyExportDrawingPropertySettingDialog.DialogSize.") == DialogResult.OK)
                {
                    this.selectSetting.DrawingPropertyInfos.Copy(dlg.DrawingPropertyInfos);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 複数行結合ボタンクリック
        /// </summary>
        private void CheckBoxTogether_CheckedChanged(object sender, System.EventArgs e)
        {
            // Checking combine disables stem link. ShowStemLink then reads false even if its box
            // stays ticked.
            this.checkBoxLink.Enabled = !this.checkBoxTogether.Checked && OutputHeaderType == PropertyExportHeaderTypes.PropertyStemCode;
            GC.KeepAlive(this);
        }

        #region プロパティ属性値抽出設定ダイアログ のプロパティ

        /// <summary>
        /// 親コマンド
        /// </summary>
        public Command Command;

        /// <summary>
        /// プロパティ抽出設定
        /// </summary>
        public PropertyExportSettings PropertySettings;

        /// <summary>
        /// 保存セットのインデックス
        /// </summary>
        public int SelectIndex;

        /// <summary>
        /// カスタムプロパティ設定
        /// </summary>
        public CustomPropertySettings CustomPropertySettings;

        /// <summary>
        /// Externalプロパティ名
        /// </summary>
        public LoadedExternalPropertyNames LoadedExternalPropertyNames;

        /// <summary>
        /// ゾーン分類プロパティ名
        /// </summary>
        public StringCollection ZoneCategories;

        /// <summary>
        /// 図面設定
        /// </summary>
        public ValleLia.Entities.Drawing.DocumentSettings DocumentSettings;

        /// <summary>
        /// EntityTreeViewのリストボックス表示保存名称
        /// </summary>
        public System.Collections.Generic.List<string> EntityTreeSettingNames;

        /// <summary>
        /// ElParentBoardManagementSecondaryTableItemTitles
        /// </summary>
        public System.Collections.Generic.List<string> ElParentBoardManagementSecondaryTableItemTitles;

        /// <summary>
        /// ElBoardManagementPrimaryTableItemTitles
        /// </summary>
        public System.Collections.Generic.List<string> ElBoardManagementPrimaryTableItemTitles;

        /// <summary>
        /// ExpandNodeNames
        /// </summary>
        public StringCollection Expand;

        /// <summary>
        /// 最終体のプロパティを選択
        /// </summary>
        public bool LastPropertySelect;

        /// <summary>
        /// 出力対象外部参照プロパティの取得
        /// </summary>
        public bool WithExternal;

        #endregion

        /// <summary>
        /// Designer container disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelComment;
        /// <summary>
        /// Three-state tree of categories and entity types. Node ImageKey marks the kind, and node
        /// Name holds the saved name.
        /// </summary>
        private ValleLia.Forms.Controls.ThreeStateCheckTreeView entityTreeView;
        private System.Windows.Forms.Label labelAggregateEntity;
        /// <summary>
        /// Grid with columns 0 category, 1 property and 2 export-kind text. Its row order is the
        /// order saved into the setting.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private ValleLia.Forms.Controls.FlatButton downButton;
        private ValleLia.Forms.Controls.FlatButton upButton;
        /// <summary>
        /// Its Checked state is set only when the dropper closes the form, and read through
        /// SpuitButtonChecked.
        /// </summary>
        private ValleLia.Forms.Controls.FlatButton spuitButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkBoxZoneSplit;
        private System.Windows.Forms.DataGridViewTextBoxColumn categoryNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn propertyNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn exportValueColumn;
        private FlatButton checkallButton;
        private FlatButton uncheckallButton;
        private FlatButton minusButton;
        private FlatButton plusButton;
        /// <summary>
        /// Item i names PropertySettings[i]. Every add, remove and rename here changes both at the
        /// same index.
        /// </summary>
        private ValueBox comboBoxSetting;
        private FlatButton buttonSettingNew;
        private FlatButton buttonSettingImp;
        private FlatButton buttonSettingExp;
        private FlatButton buttonSettingEdit;
        private FlatButton buttonSettingDel;
        private FlatButton buttonSettingCopy;
        private FlatButton buttonPropertyAdd;
        private FlatButton buttonPropertyEdit;
        private FlatButton buttonPropertyDel;
        /// <summary>
        /// Lists properties found on entities of the checked types; its Enabled follows the grid.
        /// </summary>
        private FlatButton buttonPropertyList;
        private CheckBox checkBoxSplitByBendRoute;
        private GroupBox groupBoxItem;
        private RadioButton radioButtonProperty;
        private CheckBox checkBoxTogether;
        private RadioButton radioButtonPropertyStem;
        private RadioButton radioButtonStem;
        private CheckBox checkBoxDrawingInfo;
        private FlatButton flatButtonDrawingSetting;
        private CheckBox checkBoxNull;
        private HelpIcon helpIconNull;
        /// <summary>
        /// Enabled only for PropertyStem headers with combine off; see the radio handlers.
        /// </summary>
        private CheckBox checkBoxLink;
    }
}
