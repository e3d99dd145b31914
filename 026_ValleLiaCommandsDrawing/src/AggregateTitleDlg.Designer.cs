namespace ValleLia.Commands.Drawing
{
    partial class AggregateTitleDlg
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.Windows.Forms.TextBox textBoxTitle;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxBunrui;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.ListView listViewGroup;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private ValleLia.Forms.Controls.SplitContainer splitContainer1;
        private System.Windows.Forms.Label label4;
        private ValleLia.Forms.Controls.ThreeStateCheckTreeView treeViewPurpose;
        private ValleLia.Forms.Controls.FlatButton checkallButton;
        private ValleLia.Forms.Controls.FlatButton uncheckallButton;
        private ValleLia.Forms.Controls.FlatButton minusButton;
        private ValleLia.Forms.Controls.FlatButton plusButton;
        private ValleLia.Forms.Controls.FlatButton groupCheckallButton;
        private ValleLia.Forms.Controls.FlatButton groupUncheckallButton;

        private System.ComponentModel.IContainer components = null;

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AggregateTitleDlg));
            this.splitContainer1 = new ValleLia.Forms.Controls.SplitContainer();
            this.groupCheckallButton = new ValleLia.Forms.Controls.FlatButton();
            this.groupUncheckallButton = new ValleLia.Forms.Controls.FlatButton();
            this.listViewGroup = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.label3 = new System.Windows.Forms.Label();
            this.checkallButton = new ValleLia.Forms.Controls.FlatButton();
            this.treeViewPurpose = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            this.minusButton = new ValleLia.Forms.Controls.FlatButton();
            this.plusButton = new ValleLia.Forms.Controls.FlatButton();
            this.uncheckallButton = new ValleLia.Forms.Controls.FlatButton();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxTitle = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxBunrui = new System.Windows.Forms.ComboBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.groupCheckallButton);
            this.splitContainer1.Panel1.Controls.Add(this.groupUncheckallButton);
            this.splitContainer1.Panel1.Controls.Add(this.listViewGroup);
            this.splitContainer1.Panel1.Controls.Add(this.label3);
            this.splitContainer1.Panel2.Controls.Add(this.checkallButton);
            this.splitContainer1.Panel2.Controls.Add(this.treeViewPurpose);
            this.splitContainer1.Panel2.Controls.Add(this.uncheckallButton);
            this.splitContainer1.Panel2.Controls.Add(this.minusButton);
            this.splitContainer1.Panel2.Controls.Add(this.label4);
            this.splitContainer1.Panel2.Controls.Add(this.plusButton);
            // 
            // groupCheckallButton
            // 
            resources.ApplyResources(this.groupCheckallButton, "groupCheckallButton");
            this.groupCheckallButton.FlatStyle = false;
            this.groupCheckallButton.Name = "groupCheckallButton";
            this.groupCheckallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            this.groupCheckallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            this.groupCheckallButton.ButtonClick += new System.EventHandler(this.groupCheckallButton_ButtonClick);
            // 
            // groupUncheckallButton
            // 
            resources.ApplyResources(this.groupUncheckallButton, "groupUncheckallButton");
            this.groupUncheckallButton.FlatStyle = false;
            this.groupUncheckallButton.Name = "groupUncheckallButton";
            this.groupUncheckallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            this.groupUncheckallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            this.groupUncheckallButton.ButtonClick += new System.EventHandler(this.groupUncheckallButton_ButtonClick);
            // 
            // listViewGroup
            // 
            resources.ApplyResources(this.listViewGroup, "listViewGroup");
            this.listViewGroup.CheckBoxes = true;
            this.listViewGroup.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.columnHeader1 });
            this.listViewGroup.Name = "listViewGroup";
            this.listViewGroup.TileSize = new System.Drawing.Size(20, 5);
            this.listViewGroup.UseCompatibleStateImageBehavior = false;
            this.listViewGroup.View = System.Windows.Forms.View.SmallIcon;
            this.listViewGroup.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewGroup_ItemChecked);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // checkallButton
            // 
            resources.ApplyResources(this.checkallButton, "checkallButton");
            this.checkallButton.FlatStyle = false;
            this.checkallButton.Name = "checkallButton";
            this.checkallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            this.checkallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            // 
            // treeViewPurpose
            // 
            resources.ApplyResources(this.treeViewPurpose, "treeViewPurpose");
            this.treeViewPurpose.CheckAllButton = this.checkallButton;
            this.treeViewPurpose.CollapseAllButton = this.minusButton;
            this.treeViewPurpose.ExpandAllButton = this.plusButton;
            this.treeViewPurpose.Name = "treeViewPurpose";
            this.treeViewPurpose.UncheckAllButton = this.uncheckallButton;
            this.treeViewPurpose.UnCheckAllButtonClick += new System.EventHandler(this.allCheckBox_Changed);
            this.treeViewPurpose.CheckAllButtonClick += new System.EventHandler(this.allCheckBox_Changed);
            this.treeViewPurpose.CheckBoxClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeViewPurpose_CheckBoxClick);
            // 
            // minusButton
            // 
            resources.ApplyResources(this.minusButton, "minusButton");
            this.minusButton.ButtonImageKey = "FolderMinus";
            this.minusButton.FlatStyle = false;
            this.minusButton.Name = "minusButton";
            this.minusButton.ShowImage = true;
            this.minusButton.ShowText = false;
            this.minusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            this.minusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            // 
            // plusButton
            // 
            resources.ApplyResources(this.plusButton, "plusButton");
            this.plusButton.ButtonImageKey = "FolderPlus";
            this.plusButton.FlatStyle = false;
            this.plusButton.Name = "plusButton";
            this.plusButton.ShowImage = true;
            this.plusButton.ShowText = false;
            this.plusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            // 
            // uncheckallButton
            // 
            resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
            this.uncheckallButton.FlatStyle = false;
            this.uncheckallButton.Name = "uncheckallButton";
            this.uncheckallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            this.uncheckallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textBoxTitle
            // 
            resources.ApplyResources(this.textBoxTitle, "textBoxTitle");
            this.textBoxTitle.Name = "textBoxTitle";
            this.textBoxTitle.TextChanged += new System.EventHandler(this.textBoxTitle_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxBunrui
            // 
            resources.ApplyResources(this.comboBoxBunrui, "comboBoxBunrui");
            this.comboBoxBunrui.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxBunrui.FormattingEnabled = true;
            this.comboBoxBunrui.Name = "comboBoxBunrui";
            this.comboBoxBunrui.SelectedIndexChanged += new System.EventHandler(this.comboBoxBunrui_SelectedIndexChanged);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textBoxTitle);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBoxBunrui);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AggregateTitleDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.AggregateTitleDlg_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
