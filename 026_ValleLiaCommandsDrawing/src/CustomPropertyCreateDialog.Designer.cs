using System;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    partial class CustomPropertyCreateDialog
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null) {
                        components.Dispose();
                    }
                    GC.KeepAlive(this);
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomPropertyCreateDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.checkallButton = new ValleLia.Forms.Controls.FlatButton();
            this.minusButton = new ValleLia.Forms.Controls.FlatButton();
            this.plusButton = new ValleLia.Forms.Controls.FlatButton();
            this.uncheckallButton = new ValleLia.Forms.Controls.FlatButton();
            this.labelValue = new System.Windows.Forms.Label();
            this.labelTargetEntity = new System.Windows.Forms.Label();
            this.textBoxValue = new ValleLia.Forms.Controls.MultilineTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.radioButtonText = new System.Windows.Forms.RadioButton();
            this.radioButtonExpression = new System.Windows.Forms.RadioButton();
            this.valueBoxName = new ValleLia.Forms.Controls.ValueBox();
            this.panelText = new System.Windows.Forms.Panel();
            this.valueBoxInitKey = new ValleLia.Forms.Controls.ValueBox();
            this.panelCombination = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.editCombinationButton = new ValleLia.Forms.Controls.FlatButton();
            this.deleteCombinationButton = new ValleLia.Forms.Controls.FlatButton();
            this.addCombinationButton = new ValleLia.Forms.Controls.FlatButton();
            this.downButton = new ValleLia.Forms.Controls.FlatButton();
            this.upButton = new ValleLia.Forms.Controls.FlatButton();
            this.dataGridViewForCombination = new ValleLia.Forms.Controls.DataGridView();
            this.ColumnValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnEntity = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.treeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            this.radioButtonCombination = new System.Windows.Forms.RadioButton();
            this.panelExpression = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.dataGridViewForExpression = new ValleLia.Forms.Controls.DataGridView();
            this.ColumnValueName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnExpression = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonMoveDown = new ValleLia.Forms.Controls.FlatButton();
            this.buttonMoveUp = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonDeleteExpression = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonEditExpression = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonNewExpression = new ValleLia.Forms.Controls.FlatButton();
            this.valueBoxCategoryName = new ValleLia.Forms.Controls.ValueBox();
            this.radioButtonCalculation = new System.Windows.Forms.RadioButton();
            this.panelCalculation = new System.Windows.Forms.Panel();
            this.propertySpuitButton = new ValleLia.Forms.Controls.FlatButton();
            this.roundListValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.addItemButton = new ValleLia.Forms.Controls.FlatButton();
            this.maxButton = new ValleLia.Forms.Controls.FlatButton();
            this.minButton = new ValleLia.Forms.Controls.FlatButton();
            this.closeParenthesesButton = new ValleLia.Forms.Controls.FlatButton();
            this.openParenthesesButton = new ValleLia.Forms.Controls.FlatButton();
            this.divideButton = new ValleLia.Forms.Controls.FlatButton();
            this.multiplyButton = new ValleLia.Forms.Controls.FlatButton();
            this.subtractButton = new ValleLia.Forms.Controls.FlatButton();
            this.addButton = new ValleLia.Forms.Controls.FlatButton();
            this.formulaTextLinkBox = new ValleLia.Forms.Controls.TextLinkBox();
            this.label3 = new System.Windows.Forms.Label();
            this.panelText.SuspendLayout();
            this.panelCombination.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewForCombination)).BeginInit();
            this.panelExpression.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewForExpression)).BeginInit();
            this.panelCalculation.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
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
            // labelValue
            // 
            resources.ApplyResources(this.labelValue, "labelValue");
            this.labelValue.Name = "labelValue";
            // 
            // labelTargetEntity
            // 
            resources.ApplyResources(this.labelTargetEntity, "labelTargetEntity");
            this.labelTargetEntity.Name = "labelTargetEntity";
            // 
            // textBoxValue
            // 
            this.textBoxValue.AcceptsReturn = true;
            resources.ApplyResources(this.textBoxValue, "textBoxValue");
            this.textBoxValue.Name = "textBoxValue";
            this.textBoxValue.TextChanged += new System.EventHandler(this.TextBoxValue_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // radioButtonText
            // 
            this.radioButtonText.Checked = true;
            resources.ApplyResources(this.radioButtonText, "radioButtonText");
            this.radioButtonText.Name = "radioButtonText";
            this.radioButtonText.TabStop = true;
            this.radioButtonText.UseVisualStyleBackColor = true;
            this.radioButtonText.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // radioButtonExpression
            // 
            resources.ApplyResources(this.radioButtonExpression, "radioButtonExpression");
            this.radioButtonExpression.Name = "radioButtonExpression";
            this.radioButtonExpression.UseVisualStyleBackColor = true;
            this.radioButtonExpression.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // valueBoxName
            // 
            resources.ApplyResources(this.valueBoxName, "valueBoxName");
            this.valueBoxName.Name = "valueBoxName";
            // 
            // panelText
            // 
            resources.ApplyResources(this.panelText, "panelText");
            this.panelText.Controls.Add(this.valueBoxInitKey);
            this.panelText.Controls.Add(this.labelValue);
            this.panelText.Controls.Add(this.textBoxValue);
            this.panelText.Controls.Add(this.label1);
            this.panelText.Name = "panelText";
            // 
            // valueBoxInitKey
            // 
            resources.ApplyResources(this.valueBoxInitKey, "valueBoxInitKey");
            this.valueBoxInitKey.Name = "valueBoxInitKey";
            this.valueBoxInitKey.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // panelCombination
            // 
            resources.ApplyResources(this.panelCombination, "panelCombination");
            this.panelCombination.Controls.Add(this.label5);
            this.panelCombination.Controls.Add(this.editCombinationButton);
            this.panelCombination.Controls.Add(this.deleteCombinationButton);
            this.panelCombination.Controls.Add(this.addCombinationButton);
            this.panelCombination.Controls.Add(this.downButton);
            this.panelCombination.Controls.Add(this.upButton);
            this.panelCombination.Controls.Add(this.dataGridViewForCombination);
            this.panelCombination.Name = "panelCombination";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // editCombinationButton
            // 
            resources.ApplyResources(this.editCombinationButton, "editCombinationButton");
            this.editCombinationButton.FlatStyle = false;
            this.editCombinationButton.Name = "editCombinationButton";
            this.editCombinationButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.editCombinationButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.editCombinationButton.ButtonClick += new System.EventHandler(this.EditCombinationButton_ButtonClick);
            // 
            // deleteCombinationButton
            // 
            resources.ApplyResources(this.deleteCombinationButton, "deleteCombinationButton");
            this.deleteCombinationButton.FlatStyle = false;
            this.deleteCombinationButton.Name = "deleteCombinationButton";
            this.deleteCombinationButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.deleteCombinationButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.deleteCombinationButton.ButtonClick += new System.EventHandler(this.DeleteCombinationButton_ButtonClick);
            // 
            // addCombinationButton
            // 
            resources.ApplyResources(this.addCombinationButton, "addCombinationButton");
            this.addCombinationButton.FlatStyle = false;
            this.addCombinationButton.Name = "addCombinationButton";
            this.addCombinationButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.addCombinationButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.addCombinationButton.ButtonClick += new System.EventHandler(this.AddCombinationButton_ButtonClick);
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
            // upButton
            // 
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            this.upButton.ShowText = false;
            // 
            // dataGridViewForCombination
            // 
            this.dataGridViewForCombination.AllowDrop = true;
            this.dataGridViewForCombination.AllowUserToAddRows = false;
            this.dataGridViewForCombination.AllowUserToDeleteRows = false;
            this.dataGridViewForCombination.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridViewForCombination, "dataGridViewForCombination");
            this.dataGridViewForCombination.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewForCombination.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewForCombination.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnValue,
            this.ColumnEntity});
            this.dataGridViewForCombination.DisplayDisabled = false;
            this.dataGridViewForCombination.EnabledRowsMoveInsertByDragDrop = true;
            this.dataGridViewForCombination.MultiSelect = false;
            this.dataGridViewForCombination.Name = "dataGridViewForCombination";
            this.dataGridViewForCombination.ReadOnly = true;
            this.dataGridViewForCombination.RowHeadersVisible = false;
            this.dataGridViewForCombination.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridViewForCombination.RowsDownButton = this.downButton;
            this.dataGridViewForCombination.RowsUpButton = this.upButton;
            this.dataGridViewForCombination.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewForCombination.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.DataGridViewForCombination_RowsAdded);
            this.dataGridViewForCombination.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.DataGridViewForCombination_RowsRemoved);
            // 
            // ColumnValue
            // 
            this.ColumnValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.ColumnValue, "ColumnValue");
            this.ColumnValue.Name = "ColumnValue";
            this.ColumnValue.ReadOnly = true;
            // 
            // ColumnEntity
            // 
            this.ColumnEntity.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.ColumnEntity, "ColumnEntity");
            this.ColumnEntity.Name = "ColumnEntity";
            this.ColumnEntity.ReadOnly = true;
            // 
            // treeView
            // 
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.CheckAllButton = this.checkallButton;
            this.treeView.CollapseAllButton = this.minusButton;
            this.treeView.ExpandAllButton = this.plusButton;
            this.treeView.KeepSelectAfterCollapseAll = false;
            this.treeView.Name = "treeView";
            this.treeView.UncheckAllButton = this.uncheckallButton;
            // 
            // radioButtonCombination
            // 
            resources.ApplyResources(this.radioButtonCombination, "radioButtonCombination");
            this.radioButtonCombination.Name = "radioButtonCombination";
            this.radioButtonCombination.UseVisualStyleBackColor = true;
            this.radioButtonCombination.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // panelExpression
            // 
            resources.ApplyResources(this.panelExpression, "panelExpression");
            this.panelExpression.Controls.Add(this.label6);
            this.panelExpression.Controls.Add(this.dataGridViewForExpression);
            this.panelExpression.Controls.Add(this.buttonMoveDown);
            this.panelExpression.Controls.Add(this.buttonMoveUp);
            this.panelExpression.Controls.Add(this.flatButtonDeleteExpression);
            this.panelExpression.Controls.Add(this.flatButtonEditExpression);
            this.panelExpression.Controls.Add(this.flatButtonNewExpression);
            this.panelExpression.Name = "panelExpression";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // dataGridViewForExpression
            // 
            this.dataGridViewForExpression.AllowDrop = true;
            this.dataGridViewForExpression.AllowUserToAddRows = false;
            this.dataGridViewForExpression.AllowUserToDeleteRows = false;
            this.dataGridViewForExpression.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridViewForExpression, "dataGridViewForExpression");
            this.dataGridViewForExpression.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewForExpression.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewForExpression.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnValueName,
            this.ColumnExpression});
            this.dataGridViewForExpression.DisplayDisabled = false;
            this.dataGridViewForExpression.EnabledRowsMoveInsertByDragDrop = true;
            this.dataGridViewForExpression.MultiSelect = false;
            this.dataGridViewForExpression.Name = "dataGridViewForExpression";
            this.dataGridViewForExpression.ReadOnly = true;
            this.dataGridViewForExpression.RowHeadersVisible = false;
            this.dataGridViewForExpression.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridViewForExpression.RowsDownButton = this.buttonMoveDown;
            this.dataGridViewForExpression.RowsUpButton = this.buttonMoveUp;
            this.dataGridViewForExpression.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewForExpression.RowsMoveInserted += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridViewForExpression_RowsMoveInserted);
            this.dataGridViewForExpression.RowsMove += new ValleLia.Forms.Controls.DataGridViewRowsMoveEventHandler(this.DataGridViewForExpression_RowsMove);
            this.dataGridViewForExpression.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewForExpression_CellDoubleClick);
            this.dataGridViewForExpression.SelectionChanged += new System.EventHandler(this.DataGridViewForExpression_SelectionChanged);
            // 
            // ColumnValueName
            // 
            this.ColumnValueName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.ColumnValueName, "ColumnValueName");
            this.ColumnValueName.Name = "ColumnValueName";
            this.ColumnValueName.ReadOnly = true;
            this.ColumnValueName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnExpression
            // 
            this.ColumnExpression.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.ColumnExpression, "ColumnExpression");
            this.ColumnExpression.Name = "ColumnExpression";
            this.ColumnExpression.ReadOnly = true;
            this.ColumnExpression.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // buttonMoveDown
            // 
            resources.ApplyResources(this.buttonMoveDown, "buttonMoveDown");
            this.buttonMoveDown.ButtonImageKey = "ArrowDown";
            this.buttonMoveDown.FlatStyle = false;
            this.buttonMoveDown.Name = "buttonMoveDown";
            this.buttonMoveDown.ShowImage = true;
            this.buttonMoveDown.ShowText = false;
            // 
            // buttonMoveUp
            // 
            resources.ApplyResources(this.buttonMoveUp, "buttonMoveUp");
            this.buttonMoveUp.ButtonImageKey = "ArrowUp";
            this.buttonMoveUp.FlatStyle = false;
            this.buttonMoveUp.Name = "buttonMoveUp";
            this.buttonMoveUp.ShowImage = true;
            this.buttonMoveUp.ShowText = false;
            // 
            // flatButtonDeleteExpression
            // 
            resources.ApplyResources(this.flatButtonDeleteExpression, "flatButtonDeleteExpression");
            this.flatButtonDeleteExpression.FlatStyle = false;
            this.flatButtonDeleteExpression.Name = "flatButtonDeleteExpression";
            this.flatButtonDeleteExpression.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonDeleteExpression.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonDeleteExpression.ButtonClick += new System.EventHandler(this.FlatButtonDeleteExpression_ButtonClick);
            // 
            // flatButtonEditExpression
            // 
            resources.ApplyResources(this.flatButtonEditExpression, "flatButtonEditExpression");
            this.flatButtonEditExpression.FlatStyle = false;
            this.flatButtonEditExpression.Name = "flatButtonEditExpression";
            this.flatButtonEditExpression.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonEditExpression.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonEditExpression.ButtonClick += new System.EventHandler(this.FlatButtonEditExpression_ButtonClick);
            // 
            // flatButtonNewExpression
            // 
            resources.ApplyResources(this.flatButtonNewExpression, "flatButtonNewExpression");
            this.flatButtonNewExpression.FlatStyle = false;
            this.flatButtonNewExpression.Name = "flatButtonNewExpression";
            this.flatButtonNewExpression.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonNewExpression.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonNewExpression.ButtonClick += new System.EventHandler(this.FlatButtonNewExpression_ButtonClick);
            // 
            // valueBoxCategoryName
            // 
            resources.ApplyResources(this.valueBoxCategoryName, "valueBoxCategoryName");
            this.valueBoxCategoryName.Name = "valueBoxCategoryName";
            this.valueBoxCategoryName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // radioButtonCalculation
            // 
            resources.ApplyResources(this.radioButtonCalculation, "radioButtonCalculation");
            this.radioButtonCalculation.Name = "radioButtonCalculation";
            this.radioButtonCalculation.UseVisualStyleBackColor = true;
            this.radioButtonCalculation.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // panelCalculation
            // 
            resources.ApplyResources(this.panelCalculation, "panelCalculation");
            this.panelCalculation.Controls.Add(this.propertySpuitButton);
            this.panelCalculation.Controls.Add(this.roundListValueBox);
            this.panelCalculation.Controls.Add(this.addItemButton);
            this.panelCalculation.Controls.Add(this.maxButton);
            this.panelCalculation.Controls.Add(this.minButton);
            this.panelCalculation.Controls.Add(this.closeParenthesesButton);
            this.panelCalculation.Controls.Add(this.openParenthesesButton);
            this.panelCalculation.Controls.Add(this.divideButton);
            this.panelCalculation.Controls.Add(this.multiplyButton);
            this.panelCalculation.Controls.Add(this.subtractButton);
            this.panelCalculation.Controls.Add(this.addButton);
            this.panelCalculation.Controls.Add(this.formulaTextLinkBox);
            this.panelCalculation.Controls.Add(this.label3);
            this.panelCalculation.Name = "panelCalculation";
            // 
            // propertySpuitButton
            // 
            resources.ApplyResources(this.propertySpuitButton, "propertySpuitButton");
            this.propertySpuitButton.ButtonImageKey = "Dropper";
            this.propertySpuitButton.FlatStyle = false;
            this.propertySpuitButton.Name = "propertySpuitButton";
            this.propertySpuitButton.ShowImage = true;
            this.propertySpuitButton.ButtonClick += new System.EventHandler(this.PropertySpuitButton_ButtonClick);
            // 
            // roundListValueBox
            // 
            resources.ApplyResources(this.roundListValueBox, "roundListValueBox");
            this.roundListValueBox.Name = "roundListValueBox";
            this.roundListValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.FixedList;
            // 
            // addItemButton
            // 
            resources.ApplyResources(this.addItemButton, "addItemButton");
            this.addItemButton.FlatStyle = false;
            this.addItemButton.Name = "addItemButton";
            this.addItemButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.addItemButton.ButtonClick += new System.EventHandler(this.AddItemButton_ButtonClick);
            // 
            // maxButton
            // 
            resources.ApplyResources(this.maxButton, "maxButton");
            this.maxButton.FlatStyle = false;
            this.maxButton.Name = "maxButton";
            this.maxButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.maxButton.ButtonClick += new System.EventHandler(this.MaxButton_ButtonClick);
            // 
            // minButton
            // 
            resources.ApplyResources(this.minButton, "minButton");
            this.minButton.FlatStyle = false;
            this.minButton.Name = "minButton";
            this.minButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.minButton.ButtonClick += new System.EventHandler(this.MinButton_ButtonClick);
            // 
            // closeParenthesesButton
            // 
            resources.ApplyResources(this.closeParenthesesButton, "closeParenthesesButton");
            this.closeParenthesesButton.FlatStyle = false;
            this.closeParenthesesButton.Name = "closeParenthesesButton";
            this.closeParenthesesButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.closeParenthesesButton.ButtonClick += new System.EventHandler(this.CloseParenthesesButton_ButtonClick);
            // 
            // openParenthesesButton
            // 
            resources.ApplyResources(this.openParenthesesButton, "openParenthesesButton");
            this.openParenthesesButton.FlatStyle = false;
            this.openParenthesesButton.Name = "openParenthesesButton";
            this.openParenthesesButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.openParenthesesButton.ButtonClick += new System.EventHandler(this.OpenParenthesesButton_ButtonClick);
            // 
            // divideButton
            // 
            resources.ApplyResources(this.divideButton, "divideButton");
            this.divideButton.FlatStyle = false;
            this.divideButton.Name = "divideButton";
            this.divideButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.divideButton.ButtonClick += new System.EventHandler(this.DivideButton_ButtonClick);
            // 
            // multiplyButton
            // 
            resources.ApplyResources(this.multiplyButton, "multiplyButton");
            this.multiplyButton.FlatStyle = false;
            this.multiplyButton.Name = "multiplyButton";
            this.multiplyButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.multiplyButton.ButtonClick += new System.EventHandler(this.MultiplyButton_ButtonClick);
            // 
            // subtractButton
            // 
            resources.ApplyResources(this.subtractButton, "subtractButton");
            this.subtractButton.FlatStyle = false;
            this.subtractButton.Name = "subtractButton";
            this.subtractButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.subtractButton.ButtonClick += new System.EventHandler(this.SubtractButton_ButtonClick);
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.FlatStyle = false;
            this.addButton.Name = "addButton";
            this.addButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.addButton.ButtonClick += new System.EventHandler(this.AddButton_ButtonClick);
            // 
            // formulaTextLinkBox
            // 
            this.formulaTextLinkBox.AddBrace = false;
            resources.ApplyResources(this.formulaTextLinkBox, "formulaTextLinkBox");
            this.formulaTextLinkBox.DetectUrls = false;
            this.formulaTextLinkBox.Name = "formulaTextLinkBox";
            this.formulaTextLinkBox.NonAltEnter = false;
            this.formulaTextLinkBox.NotLink = false;
            this.formulaTextLinkBox.ScrollPosition = new System.Drawing.Point(0, 0);
            this.formulaTextLinkBox.StringFormat = "";
            this.formulaTextLinkBox.LinkParameterClicked += new System.EventHandler(this.FormulaTextLinkBox_LinkParameterClicked);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.radioButtonCalculation);
            this.Controls.Add(this.valueBoxCategoryName);
            this.Controls.Add(this.treeView);
            this.Controls.Add(this.radioButtonCombination);
            this.Controls.Add(this.valueBoxName);
            this.Controls.Add(this.radioButtonExpression);
            this.Controls.Add(this.radioButtonText);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.checkallButton);
            this.Controls.Add(this.uncheckallButton);
            this.Controls.Add(this.minusButton);
            this.Controls.Add(this.plusButton);
            this.Controls.Add(this.labelTargetEntity);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.panelText);
            this.Controls.Add(this.panelExpression);
            this.Controls.Add(this.panelCombination);
            this.Controls.Add(this.panelCalculation);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomPropertyCreateDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.panelText.ResumeLayout(false);
            this.panelText.PerformLayout();
            this.panelCombination.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewForCombination)).EndInit();
            this.panelExpression.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewForExpression)).EndInit();
            this.panelCalculation.ResumeLayout(false);
            this.panelCalculation.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private ValleLia.Forms.Controls.ThreeStateCheckTreeView treeView;
        private System.Windows.Forms.Label labelValue;
        private System.Windows.Forms.Label labelTargetEntity;
        private ValleLia.Forms.Controls.MultilineTextBox textBoxValue;
        private System.Windows.Forms.Label label1;
        private ValleLia.Forms.Controls.FlatButton checkallButton;
        private ValleLia.Forms.Controls.FlatButton uncheckallButton;
        private ValleLia.Forms.Controls.FlatButton minusButton;
        private ValleLia.Forms.Controls.FlatButton plusButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton radioButtonText;
        private System.Windows.Forms.RadioButton radioButtonExpression;
        private ValleLia.Forms.Controls.ValueBox valueBoxName;
        private System.Windows.Forms.Panel panelText;
        private ValleLia.Forms.Controls.ValueBox valueBoxInitKey;
        private System.Windows.Forms.Panel panelCombination;
        private System.Windows.Forms.RadioButton radioButtonCombination;
        private ValleLia.Forms.Controls.DataGridView dataGridViewForCombination;
        private ValleLia.Forms.Controls.FlatButton editCombinationButton;
        private ValleLia.Forms.Controls.FlatButton deleteCombinationButton;
        private ValleLia.Forms.Controls.FlatButton addCombinationButton;
        private ValleLia.Forms.Controls.FlatButton downButton;
        private ValleLia.Forms.Controls.FlatButton upButton;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnEntity;
        private System.Windows.Forms.Panel panelExpression;
        private ValleLia.Forms.Controls.FlatButton flatButtonDeleteExpression;
        private ValleLia.Forms.Controls.FlatButton flatButtonEditExpression;
        private ValleLia.Forms.Controls.FlatButton flatButtonNewExpression;
        private ValleLia.Forms.Controls.FlatButton buttonMoveUp;
        private ValleLia.Forms.Controls.FlatButton buttonMoveDown;
        private ValleLia.Forms.Controls.DataGridView dataGridViewForExpression;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnValueName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnExpression;
        private ValleLia.Forms.Controls.ValueBox valueBoxCategoryName;
        private System.Windows.Forms.RadioButton radioButtonCalculation;
        private System.Windows.Forms.Panel panelCalculation;
        private ValleLia.Forms.Controls.TextLinkBox formulaTextLinkBox;
        private System.Windows.Forms.Label label3;
        private ValleLia.Forms.Controls.ValueBox roundListValueBox;
        private ValleLia.Forms.Controls.FlatButton addItemButton;
        private ValleLia.Forms.Controls.FlatButton maxButton;
        private ValleLia.Forms.Controls.FlatButton minButton;
        private ValleLia.Forms.Controls.FlatButton closeParenthesesButton;
        private ValleLia.Forms.Controls.FlatButton openParenthesesButton;
        private ValleLia.Forms.Controls.FlatButton divideButton;
        private ValleLia.Forms.Controls.FlatButton multiplyButton;
        private ValleLia.Forms.Controls.FlatButton subtractButton;
        private ValleLia.Forms.Controls.FlatButton addButton;
        private ValleLia.Forms.Controls.FlatButton propertySpuitButton;
    }
}
