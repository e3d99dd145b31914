using System.Windows.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Drawing
{
    public partial class LayersSettingDialog
    {
        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayersSettingDialog));
            this.mainSplitContainer = new ValleLia.Forms.Controls.SplitContainer();
            this.mainSplitContainerPanel1 = new System.Windows.Forms.Panel();
            this.treeViewMask = new ValleLia.Forms.Controls.TreeView();
            this.maskContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.MaskCopyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MaskPasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.StateRegisterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.StateReflectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.MaskDisplayReverseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.setFloorHideToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.flatButtonPaint6 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonPaint8 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonPaint5 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonPaint4 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonPaint2 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonPaint3 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonPaint1 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonPaint7 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonPrint6 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonPrint8 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonPrint5 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonPrint4 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonPrint2 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonPrint3 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonPrint1 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonPrint7 = new ValleLia.Forms.Controls.FlatButton();
            this.label2 = new System.Windows.Forms.Label();
            this.flatButtonSearch8 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonDisp8 = new ValleLia.Forms.Controls.FlatButton();
            this.label10 = new System.Windows.Forms.Label();
            this.flatButtonSearch7 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonDisp7 = new ValleLia.Forms.Controls.FlatButton();
            this.label9 = new System.Windows.Forms.Label();
            this.flatButtonSearch6 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonDisp6 = new ValleLia.Forms.Controls.FlatButton();
            this.label8 = new System.Windows.Forms.Label();
            this.flatButtonSearch5 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonDisp5 = new ValleLia.Forms.Controls.FlatButton();
            this.label7 = new System.Windows.Forms.Label();
            this.flatButtonSearch4 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonDisp4 = new ValleLia.Forms.Controls.FlatButton();
            this.label6 = new System.Windows.Forms.Label();
            this.flatButtonSearch3 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonDisp3 = new ValleLia.Forms.Controls.FlatButton();
            this.label5 = new System.Windows.Forms.Label();
            this.flatButtonSearch2 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonDisp2 = new ValleLia.Forms.Controls.FlatButton();
            this.label4 = new System.Windows.Forms.Label();
            this.flatButtonSearch1 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonDisp1 = new ValleLia.Forms.Controls.FlatButton();
            this.mainSplitContainerPanel2 = new System.Windows.Forms.Panel();
            this.splitFlatButtonExcelInOut = new ValleLia.Forms.Controls.SplitFlatButton();
            this.panelFilter = new System.Windows.Forms.Panel();
            this.textBoxFilter = new ValleLia.Forms.Controls.ValueBox();
            this.flatButtonClearFilter = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonFilter = new ValleLia.Forms.Controls.FlatButton();
            this.label1 = new ValleLia.Forms.Controls.Label();
            this.layerMaskStatesStoreButton = new ValleLia.Forms.Controls.FlatButton();
            this.layerMaskStatesRestoreButton = new ValleLia.Forms.Controls.SplitFlatButton();
            this.externalReferenceComboBox = new ValleLia.Forms.Controls.ExternalReferenceComboBox();
            this.radioButtonGeneral = new ValleLia.Forms.Controls.FlatRadioButton();
            this.flatButtonEtc = new ValleLia.Forms.Controls.FlatButton();
            this.radioButtonExternal = new ValleLia.Forms.Controls.FlatRadioButton();
            this.buttonMinus = new ValleLia.Forms.Controls.FlatButton();
            this.radioButtonAir = new ValleLia.Forms.Controls.FlatRadioButton();
            this.buttonPlus = new ValleLia.Forms.Controls.FlatButton();
            this.buttonSelectEntity = new ValleLia.Forms.Controls.FlatButton();
            this.helpIcon2 = new ValleLia.Forms.Controls.HelpIcon();
            this.buttonEditGroup = new ValleLia.Forms.Controls.FlatButton();
            this.checkBoxHideNoEntity = new System.Windows.Forms.CheckBox();
            this.radioButtonGroup = new ValleLia.Forms.Controls.FlatRadioButton();
            this.flatButtonPaint = new ValleLia.Forms.Controls.FlatButton();
            this.radioButtonSanitary = new ValleLia.Forms.Controls.FlatRadioButton();
            this.thumbnailButton = new ValleLia.Forms.Controls.SplitFlatButton();
            this.splitContainer1 = new ValleLia.Forms.Controls.SplitContainer();
            this.splitContainer1InnerPanel1 = new System.Windows.Forms.Panel();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewImageColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewImageColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column14 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column15 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column16 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column17 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column10 = new System.Windows.Forms.DataGridViewImageColumn();
            this.Column11 = new System.Windows.Forms.DataGridViewImageColumn();
            this.Column12 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column13 = new System.Windows.Forms.DataGridViewImageColumn();
            this.labelRedrawMask = new System.Windows.Forms.Label();
            this.splitContainer1Panel2 = new System.Windows.Forms.Panel();
            this.listView = new ValleLia.Forms.Controls.LayerThumbnailListView();
            this.dataGridViewContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.CopyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PastetoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editLayerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.editFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.ToolStripMenuItemFloor = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.GeneralToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ArchitectrueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AirPipeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AirDuctToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SanitaryPipeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ExtinctionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.GasToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ElectricToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.flatButtonPrint = new ValleLia.Forms.Controls.FlatButton();
            this.radioButtonElectric = new ValleLia.Forms.Controls.FlatRadioButton();
            this.createLayerButton = new ValleLia.Forms.Controls.FlatButton();
            this.radioButtonFacility = new ValleLia.Forms.Controls.FlatRadioButton();
            this.flatButtonSearch = new ValleLia.Forms.Controls.FlatButton();
            this.splitFlatButtonDelete = new ValleLia.Forms.Controls.SplitFlatButton();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.flatButtonDisplay = new ValleLia.Forms.Controls.FlatButton();
            this.checkBoxHideNoEntityFloor = new System.Windows.Forms.CheckBox();
            this.radioButtonArchitecture = new ValleLia.Forms.Controls.FlatRadioButton();
            this.thumbnailContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.thumbnailLargeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.thumbnailMediumMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.thumbnailSmallMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.contextMenuStripEtc = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.ToolStripMenuItemLoadMaster = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemSaveMaster = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.excelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripDelete = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemDeleteEmptyLayer = new System.Windows.Forms.ToolStripMenuItem();
            this.layerMaskStatesContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.layerMaskStatesDeleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.layerMaskStatesClearMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripExcelInOut = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuExcelOut = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuExcelIn = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).BeginInit();
            this.mainSplitContainer.Panel1.SuspendLayout();
            this.mainSplitContainer.Panel2.SuspendLayout();
            this.mainSplitContainer.SuspendLayout();
            this.mainSplitContainerPanel1.SuspendLayout();
            this.maskContextMenuStrip.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.mainSplitContainerPanel2.SuspendLayout();
            this.panelFilter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer1InnerPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.splitContainer1Panel2.SuspendLayout();
            this.dataGridViewContextMenuStrip.SuspendLayout();
            this.thumbnailContextMenuStrip.SuspendLayout();
            this.contextMenuStripEtc.SuspendLayout();
            this.contextMenuStripDelete.SuspendLayout();
            this.layerMaskStatesContextMenuStrip.SuspendLayout();
            this.contextMenuStripExcelInOut.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainSplitContainer
            // 
            resources.ApplyResources(this.mainSplitContainer, "mainSplitContainer");
            this.mainSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.mainSplitContainer.Name = "mainSplitContainer";
            // 
            // mainSplitContainer.Panel1
            // 
            resources.ApplyResources(this.mainSplitContainer.Panel1, "mainSplitContainer.Panel1");
            this.mainSplitContainer.Panel1.Controls.Add(this.mainSplitContainerPanel1);
            this.toolTip1.SetToolTip(this.mainSplitContainer.Panel1, resources.GetString("mainSplitContainer.Panel1.ToolTip"));
            // 
            // mainSplitContainer.Panel2
            // 
            resources.ApplyResources(this.mainSplitContainer.Panel2, "mainSplitContainer.Panel2");
            this.mainSplitContainer.Panel2.Controls.Add(this.mainSplitContainerPanel2);
            this.toolTip1.SetToolTip(this.mainSplitContainer.Panel2, resources.GetString("mainSplitContainer.Panel2.ToolTip"));
            this.toolTip1.SetToolTip(this.mainSplitContainer, resources.GetString("mainSplitContainer.ToolTip"));
            // 
            // mainSplitContainerPanel1
            // 
            resources.ApplyResources(this.mainSplitContainerPanel1, "mainSplitContainerPanel1");
            this.mainSplitContainerPanel1.Controls.Add(this.treeViewMask);
            this.mainSplitContainerPanel1.Controls.Add(this.groupBox3);
            this.mainSplitContainerPanel1.Name = "mainSplitContainerPanel1";
            this.toolTip1.SetToolTip(this.mainSplitContainerPanel1, resources.GetString("mainSplitContainerPanel1.ToolTip"));
            // 
            // treeViewMask
            // 
            resources.ApplyResources(this.treeViewMask, "treeViewMask");
            this.treeViewMask.ContextMenuStrip = this.maskContextMenuStrip;
            this.treeViewMask.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.treeViewMask.FullRowSelect = true;
            this.treeViewMask.HideSelection = false;
            this.treeViewMask.Name = "treeViewMask";
            this.treeViewMask.RowsDownButton = null;
            this.treeViewMask.RowsUpButton = null;
            this.treeViewMask.ShowRootLines = false;
            this.toolTip1.SetToolTip(this.treeViewMask, resources.GetString("treeViewMask.ToolTip"));
            this.treeViewMask.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeViewMask_AfterCollapse);
            this.treeViewMask.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeViewMask_AfterExpand);
            this.treeViewMask.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.treeViewMask_DrawNode);
            this.treeViewMask.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewMask_BeforeSelect);
            this.treeViewMask.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewMask_AfterSelect);
            this.treeViewMask.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeViewMask_MouseDown);
            this.treeViewMask.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeViewMask_MouseUp);
            // 
            // maskContextMenuStrip
            // 
            resources.ApplyResources(this.maskContextMenuStrip, "maskContextMenuStrip");
            this.maskContextMenuStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.maskContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MaskCopyToolStripMenuItem,
            this.MaskPasteToolStripMenuItem,
            this.toolStripSeparator6,
            this.StateRegisterToolStripMenuItem,
            this.StateReflectToolStripMenuItem,
            this.toolStripSeparator7,
            this.MaskDisplayReverseToolStripMenuItem,
            this.toolStripSeparator4,
            this.setFloorHideToolStripMenuItem});
            this.maskContextMenuStrip.Name = "maskContextMenuStrip";
            this.maskContextMenuStrip.ShowImageMargin = false;
            this.toolTip1.SetToolTip(this.maskContextMenuStrip, resources.GetString("maskContextMenuStrip.ToolTip"));
            this.maskContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.MaskContextMenuStrip_Opening);
            // 
            // MaskCopyToolStripMenuItem
            // 
            resources.ApplyResources(this.MaskCopyToolStripMenuItem, "MaskCopyToolStripMenuItem");
            this.MaskCopyToolStripMenuItem.Name = "MaskCopyToolStripMenuItem";
            this.MaskCopyToolStripMenuItem.Click += new System.EventHandler(this.MaskCopyToolStripMenuItem_Click);
            // 
            // MaskPasteToolStripMenuItem
            // 
            resources.ApplyResources(this.MaskPasteToolStripMenuItem, "MaskPasteToolStripMenuItem");
            this.MaskPasteToolStripMenuItem.Name = "MaskPasteToolStripMenuItem";
            this.MaskPasteToolStripMenuItem.Click += new System.EventHandler(this.MaskPasteToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            // 
            // StateRegisterToolStripMenuItem
            // 
            resources.ApplyResources(this.StateRegisterToolStripMenuItem, "StateRegisterToolStripMenuItem");
            this.StateRegisterToolStripMenuItem.Name = "StateRegisterToolStripMenuItem";
            this.StateRegisterToolStripMenuItem.Click += new System.EventHandler(this.StateRegisterToolStripMenuItem_Click);
            // 
            // StateReflectToolStripMenuItem
            // 
            resources.ApplyResources(this.StateReflectToolStripMenuItem, "StateReflectToolStripMenuItem");
            this.StateReflectToolStripMenuItem.Name = "StateReflectToolStripMenuItem";
            // 
            // toolStripSeparator7
            // 
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            // 
            // MaskDisplayReverseToolStripMenuItem
            // 
            resources.ApplyResources(this.MaskDisplayReverseToolStripMenuItem, "MaskDisplayReverseToolStripMenuItem");
            this.MaskDisplayReverseToolStripMenuItem.Name = "MaskDisplayReverseToolStripMenuItem";
            this.MaskDisplayReverseToolStripMenuItem.Click += new System.EventHandler(this.MaskDisplayReverseToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            // 
            // setFloorHideToolStripMenuItem
            // 
            resources.ApplyResources(this.setFloorHideToolStripMenuItem, "setFloorHideToolStripMenuItem");
            this.setFloorHideToolStripMenuItem.Name = "setFloorHideToolStripMenuItem";
            this.setFloorHideToolStripMenuItem.Click += new System.EventHandler(this.setFloorHideToolStripMenuItem_Click);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.flatButtonPaint6);
            this.groupBox3.Controls.Add(this.flatButtonPaint8);
            this.groupBox3.Controls.Add(this.flatButtonPaint5);
            this.groupBox3.Controls.Add(this.flatButtonPaint4);
            this.groupBox3.Controls.Add(this.flatButtonPaint2);
            this.groupBox3.Controls.Add(this.flatButtonPaint3);
            this.groupBox3.Controls.Add(this.flatButtonPaint1);
            this.groupBox3.Controls.Add(this.flatButtonPaint7);
            this.groupBox3.Controls.Add(this.flatButtonPrint6);
            this.groupBox3.Controls.Add(this.flatButtonPrint8);
            this.groupBox3.Controls.Add(this.flatButtonPrint5);
            this.groupBox3.Controls.Add(this.flatButtonPrint4);
            this.groupBox3.Controls.Add(this.flatButtonPrint2);
            this.groupBox3.Controls.Add(this.flatButtonPrint3);
            this.groupBox3.Controls.Add(this.flatButtonPrint1);
            this.groupBox3.Controls.Add(this.flatButtonPrint7);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.flatButtonSearch8);
            this.groupBox3.Controls.Add(this.flatButtonDisp8);
            this.groupBox3.Controls.Add(this.label10);
            this.groupBox3.Controls.Add(this.flatButtonSearch7);
            this.groupBox3.Controls.Add(this.flatButtonDisp7);
            this.groupBox3.Controls.Add(this.label9);
            this.groupBox3.Controls.Add(this.flatButtonSearch6);
            this.groupBox3.Controls.Add(this.flatButtonDisp6);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Controls.Add(this.flatButtonSearch5);
            this.groupBox3.Controls.Add(this.flatButtonDisp5);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.flatButtonSearch4);
            this.groupBox3.Controls.Add(this.flatButtonDisp4);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.flatButtonSearch3);
            this.groupBox3.Controls.Add(this.flatButtonDisp3);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.flatButtonSearch2);
            this.groupBox3.Controls.Add(this.flatButtonDisp2);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.flatButtonSearch1);
            this.groupBox3.Controls.Add(this.flatButtonDisp1);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            this.toolTip1.SetToolTip(this.groupBox3, resources.GetString("groupBox3.ToolTip"));
            // 
            // flatButtonPaint6
            // 
            resources.ApplyResources(this.flatButtonPaint6, "flatButtonPaint6");
            this.flatButtonPaint6.ButtonImageKey = "PaintOn";
            this.flatButtonPaint6.Name = "flatButtonPaint6";
            this.flatButtonPaint6.ShowImage = true;
            this.flatButtonPaint6.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonPaint6, resources.GetString("flatButtonPaint6.ToolTip"));
            this.flatButtonPaint6.ButtonClick += new System.EventHandler(this.flatButtonPaint6_Click);
            // 
            // flatButtonPaint8
            // 
            resources.ApplyResources(this.flatButtonPaint8, "flatButtonPaint8");
            this.flatButtonPaint8.ButtonImageKey = "PaintOn";
            this.flatButtonPaint8.Name = "flatButtonPaint8";
            this.flatButtonPaint8.ShowImage = true;
            this.flatButtonPaint8.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonPaint8, resources.GetString("flatButtonPaint8.ToolTip"));
            this.flatButtonPaint8.ButtonClick += new System.EventHandler(this.flatButtonPaint8_Click);
            // 
            // flatButtonPaint5
            // 
            resources.ApplyResources(this.flatButtonPaint5, "flatButtonPaint5");
            this.flatButtonPaint5.ButtonImageKey = "PaintOn";
            this.flatButtonPaint5.Name = "flatButtonPaint5";
            this.flatButtonPaint5.ShowImage = true;
            this.flatButtonPaint5.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonPaint5, resources.GetString("flatButtonPaint5.ToolTip"));
            this.flatButtonPaint5.ButtonClick += new System.EventHandler(this.flatButtonPaint5_Click);
            // 
            // flatButtonPaint4
            // 
            resources.ApplyResources(this.flatButtonPaint4, "flatButtonPaint4");
            this.flatButtonPaint4.ButtonImageKey = "PaintOn";
            this.flatButtonPaint4.Name = "flatButtonPaint4";
            this.flatButtonPaint4.ShowImage = true;
            this.flatButtonPaint4.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonPaint4, resources.GetString("flatButtonPaint4.ToolTip"));
            this.flatButtonPaint4.ButtonClick += new System.EventHandler(this.flatButtonPaint4_Click);
            // 
            // flatButtonPaint2
            // 
            resources.ApplyResources(this.flatButtonPaint2, "flatButtonPaint2");
            this.flatButtonPaint2.ButtonImageKey = "PaintOn";
            this.flatButtonPaint2.Name = "flatButtonPaint2";
            this.flatButtonPaint2.ShowImage = true;
            this.flatButtonPaint2.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonPaint2, resources.GetString("flatButtonPaint2.ToolTip"));
            this.flatButtonPaint2.ButtonClick += new System.EventHandler(this.flatButtonPaint2_Click);
            // 
            // flatButtonPaint3
            // 
            resources.ApplyResources(this.flatButtonPaint3, "flatButtonPaint3");
            this.flatButtonPaint3.ButtonImageKey = "PaintOn";
            this.flatButtonPaint3.Name = "flatButtonPaint3";
            this.flatButtonPaint3.ShowImage = true;
            this.flatButtonPaint3.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonPaint3, resources.GetString("flatButtonPaint3.ToolTip"));
            this.flatButtonPaint3.ButtonClick += new System.EventHandler(this.flatButtonPaint3_Click);
            // 
            // flatButtonPaint1
            // 
            resources.ApplyResources(this.flatButtonPaint1, "flatButtonPaint1");
            this.flatButtonPaint1.ButtonImageKey = "PaintOn";
            this.flatButtonPaint1.Name = "flatButtonPaint1";
            this.flatButtonPaint1.ShowImage = true;
            this.flatButtonPaint1.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonPaint1, resources.GetString("flatButtonPaint1.ToolTip"));
            this.flatButtonPaint1.ButtonClick += new System.EventHandler(this.flatButtonPaint1_Click);
            // 
            // flatButtonPaint7
            // 
            resources.ApplyResources(this.flatButtonPaint7, "flatButtonPaint7");
            this.flatButtonPaint7.ButtonImageKey = "PaintOn";
            this.flatButtonPaint7.Name = "flatButtonPaint7";
            this.flatButtonPaint7.ShowImage = true;
            this.flatButtonPaint7.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonPaint7, resources.GetString("flatButtonPaint7.ToolTip"));
            this.flatButtonPaint7.ButtonClick += new System.EventHandler(this.flatButtonPaint7_Click);
            // 
            // flatButtonPrint6
            // 
            resources.ApplyResources(this.flatButtonPrint6, "flatButtonPrint6");
            this.flatButtonPrint6.ButtonImageKey = "PrintOn";
            this.flatButtonPrint6.Name = "flatButtonPrint6";
            this.flatButtonPrint6.ShowImage = true;
            this.flatButtonPrint6.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonPrint6, resources.GetString("flatButtonPrint6.ToolTip"));
            this.flatButtonPrint6.ButtonClick += new System.EventHandler(this.flatButtonPrint6_Click);
            // 
            // flatButtonPrint8
            // 
            resources.ApplyResources(this.flatButtonPrint8, "flatButtonPrint8");
            this.flatButtonPrint8.ButtonImageKey = "PrintOn";
            this.flatButtonPrint8.Name = "flatButtonPrint8";
            this.flatButtonPrint8.ShowImage = true;
            this.flatButtonPrint8.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonPrint8, resources.GetString("flatButtonPrint8.ToolTip"));
            this.flatButtonPrint8.ButtonClick += new System.EventHandler(this.flatButtonPrint8_Click);
            // 
            // flatButtonPrint5
            // 
            resources.ApplyResources(this.flatButtonPrint5, "flatButtonPrint5");
            this.flatButtonPrint5.ButtonImageKey = "PrintOn";
            this.flatButtonPrint5.Name = "flatButtonPrint5";
            this.flatButtonPrint5.ShowImage = true;
            this.flatButtonPrint5.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonPrint5, resources.GetString("flatButtonPrint5.ToolTip"));
            this.flatButtonPrint5.ButtonClick += new System.EventHandler(this.flatButtonPrint5_Click);
            // 
            // flatButtonPrint4
            // 
            resources.ApplyResources(this.flatButtonPrint4, "flatButtonPrint4");
            this.flatButtonPrint4.ButtonImageKey = "PrintOn";
            this.flatButtonPrint4.Name = "flatButtonPrint4";
            this.flatButtonPrint4.ShowImage = true;
            this.flatButtonPrint4.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonPrint4, resources.GetString("flatButtonPrint4.ToolTip"));
            this.flatButtonPrint4.ButtonClick += new System.EventHandler(this.flatButtonPrint4_Click);
            // 
            // flatButtonPrint2
            // 
            resources.ApplyResources(this.flatButtonPrint2, "flatButtonPrint2");
            this.flatButtonPrint2.ButtonImageKey = "PrintOn";
            this.flatButtonPrint2.Name = "flatButtonPrint2";
            this.flatButtonPrint2.ShowImage = true;
            this.flatButtonPrint2.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonPrint2, resources.GetString("flatButtonPrint2.ToolTip"));
            this.flatButtonPrint2.ButtonClick += new System.EventHandler(this.flatButtonPrint2_Click);
            // 
            // flatButtonPrint3
            // 
            resources.ApplyResources(this.flatButtonPrint3, "flatButtonPrint3");
            this.flatButtonPrint3.ButtonImageKey = "PrintOn";
            this.flatButtonPrint3.Name = "flatButtonPrint3";
            this.flatButtonPrint3.ShowImage = true;
            this.flatButtonPrint3.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonPrint3, resources.GetString("flatButtonPrint3.ToolTip"));
            this.flatButtonPrint3.ButtonClick += new System.EventHandler(this.flatButtonPrint3_Click);
            // 
            // flatButtonPrint1
            // 
            resources.ApplyResources(this.flatButtonPrint1, "flatButtonPrint1");
            this.flatButtonPrint1.ButtonImageKey = "PrintOn";
            this.flatButtonPrint1.Name = "flatButtonPrint1";
            this.flatButtonPrint1.ShowImage = true;
            this.flatButtonPrint1.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonPrint1, resources.GetString("flatButtonPrint1.ToolTip"));
            this.flatButtonPrint1.ButtonClick += new System.EventHandler(this.flatButtonPrint1_Click);
            // 
            // flatButtonPrint7
            // 
            resources.ApplyResources(this.flatButtonPrint7, "flatButtonPrint7");
            this.flatButtonPrint7.ButtonImageKey = "PrintOn";
            this.flatButtonPrint7.Name = "flatButtonPrint7";
            this.flatButtonPrint7.ShowImage = true;
            this.flatButtonPrint7.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonPrint7, resources.GetString("flatButtonPrint7.ToolTip"));
            this.flatButtonPrint7.ButtonClick += new System.EventHandler(this.flatButtonPrint7_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.toolTip1.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
            // 
            // flatButtonSearch8
            // 
            resources.ApplyResources(this.flatButtonSearch8, "flatButtonSearch8");
            this.flatButtonSearch8.ButtonImageKey = "Search2";
            this.flatButtonSearch8.Name = "flatButtonSearch8";
            this.flatButtonSearch8.ShowImage = true;
            this.flatButtonSearch8.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonSearch8, resources.GetString("flatButtonSearch8.ToolTip"));
            this.flatButtonSearch8.ButtonClick += new System.EventHandler(this.flatButtonSearch8_Click);
            // 
            // flatButtonDisp8
            // 
            resources.ApplyResources(this.flatButtonDisp8, "flatButtonDisp8");
            this.flatButtonDisp8.ButtonImageKey = "DisplayOn";
            this.flatButtonDisp8.Name = "flatButtonDisp8";
            this.flatButtonDisp8.ShowImage = true;
            this.flatButtonDisp8.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonDisp8, resources.GetString("flatButtonDisp8.ToolTip"));
            this.flatButtonDisp8.ButtonClick += new System.EventHandler(this.flatButtonDisp8_Click);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            this.toolTip1.SetToolTip(this.label10, resources.GetString("label10.ToolTip"));
            // 
            // flatButtonSearch7
            // 
            resources.ApplyResources(this.flatButtonSearch7, "flatButtonSearch7");
            this.flatButtonSearch7.ButtonImageKey = "Search2";
            this.flatButtonSearch7.Name = "flatButtonSearch7";
            this.flatButtonSearch7.ShowImage = true;
            this.flatButtonSearch7.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonSearch7, resources.GetString("flatButtonSearch7.ToolTip"));
            this.flatButtonSearch7.ButtonClick += new System.EventHandler(this.flatButtonSearch7_Click);
            // 
            // flatButtonDisp7
            // 
            resources.ApplyResources(this.flatButtonDisp7, "flatButtonDisp7");
            this.flatButtonDisp7.ButtonImageKey = "DisplayOn";
            this.flatButtonDisp7.Name = "flatButtonDisp7";
            this.flatButtonDisp7.ShowImage = true;
            this.flatButtonDisp7.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonDisp7, resources.GetString("flatButtonDisp7.ToolTip"));
            this.flatButtonDisp7.ButtonClick += new System.EventHandler(this.flatButtonDisp7_Click);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            this.toolTip1.SetToolTip(this.label9, resources.GetString("label9.ToolTip"));
            // 
            // flatButtonSearch6
            // 
            resources.ApplyResources(this.flatButtonSearch6, "flatButtonSearch6");
            this.flatButtonSearch6.ButtonImageKey = "Search2";
            this.flatButtonSearch6.Name = "flatButtonSearch6";
            this.flatButtonSearch6.ShowImage = true;
            this.flatButtonSearch6.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonSearch6, resources.GetString("flatButtonSearch6.ToolTip"));
            this.flatButtonSearch6.ButtonClick += new System.EventHandler(this.flatButtonSearch6_Click);
            // 
            // flatButtonDisp6
            // 
            resources.ApplyResources(this.flatButtonDisp6, "flatButtonDisp6");
            this.flatButtonDisp6.ButtonImageKey = "DisplayOn";
            this.flatButtonDisp6.Name = "flatButtonDisp6";
            this.flatButtonDisp6.ShowImage = true;
            this.flatButtonDisp6.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonDisp6, resources.GetString("flatButtonDisp6.ToolTip"));
            this.flatButtonDisp6.ButtonClick += new System.EventHandler(this.flatButtonDisp6_Click);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            this.toolTip1.SetToolTip(this.label8, resources.GetString("label8.ToolTip"));
            // 
            // flatButtonSearch5
            // 
            resources.ApplyResources(this.flatButtonSearch5, "flatButtonSearch5");
            this.flatButtonSearch5.ButtonImageKey = "Search2";
            this.flatButtonSearch5.Name = "flatButtonSearch5";
            this.flatButtonSearch5.ShowImage = true;
            this.flatButtonSearch5.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonSearch5, resources.GetString("flatButtonSearch5.ToolTip"));
            this.flatButtonSearch5.ButtonClick += new System.EventHandler(this.flatButtonSearch5_Click);
            // 
            // flatButtonDisp5
            // 
            resources.ApplyResources(this.flatButtonDisp5, "flatButtonDisp5");
            this.flatButtonDisp5.ButtonImageKey = "DisplayOn";
            this.flatButtonDisp5.Name = "flatButtonDisp5";
            this.flatButtonDisp5.ShowImage = true;
            this.flatButtonDisp5.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonDisp5, resources.GetString("flatButtonDisp5.ToolTip"));
            this.flatButtonDisp5.ButtonClick += new System.EventHandler(this.flatButtonDisp5_Click);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            this.toolTip1.SetToolTip(this.label7, resources.GetString("label7.ToolTip"));
            // 
            // flatButtonSearch4
            // 
            resources.ApplyResources(this.flatButtonSearch4, "flatButtonSearch4");
            this.flatButtonSearch4.ButtonImageKey = "Search2";
            this.flatButtonSearch4.Name = "flatButtonSearch4";
            this.flatButtonSearch4.ShowImage = true;
            this.flatButtonSearch4.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonSearch4, resources.GetString("flatButtonSearch4.ToolTip"));
            this.flatButtonSearch4.ButtonClick += new System.EventHandler(this.flatButtonSearch4_Click);
            // 
            // flatButtonDisp4
            // 
            resources.ApplyResources(this.flatButtonDisp4, "flatButtonDisp4");
            this.flatButtonDisp4.ButtonImageKey = "DisplayOn";
            this.flatButtonDisp4.Name = "flatButtonDisp4";
            this.flatButtonDisp4.ShowImage = true;
            this.flatButtonDisp4.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonDisp4, resources.GetString("flatButtonDisp4.ToolTip"));
            this.flatButtonDisp4.ButtonClick += new System.EventHandler(this.flatButtonDisp4_Click);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            this.toolTip1.SetToolTip(this.label6, resources.GetString("label6.ToolTip"));
            // 
            // flatButtonSearch3
            // 
            resources.ApplyResources(this.flatButtonSearch3, "flatButtonSearch3");
            this.flatButtonSearch3.ButtonImageKey = "Search2";
            this.flatButtonSearch3.Name = "flatButtonSearch3";
            this.flatButtonSearch3.ShowImage = true;
            this.flatButtonSearch3.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonSearch3, resources.GetString("flatButtonSearch3.ToolTip"));
            this.flatButtonSearch3.ButtonClick += new System.EventHandler(this.flatButtonSearch3_Click);
            // 
            // flatButtonDisp3
            // 
            resources.ApplyResources(this.flatButtonDisp3, "flatButtonDisp3");
            this.flatButtonDisp3.ButtonImageKey = "DisplayOn";
            this.flatButtonDisp3.Name = "flatButtonDisp3";
            this.flatButtonDisp3.ShowImage = true;
            this.flatButtonDisp3.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonDisp3, resources.GetString("flatButtonDisp3.ToolTip"));
            this.flatButtonDisp3.ButtonClick += new System.EventHandler(this.flatButtonDisp3_Click);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            this.toolTip1.SetToolTip(this.label5, resources.GetString("label5.ToolTip"));
            // 
            // flatButtonSearch2
            // 
            resources.ApplyResources(this.flatButtonSearch2, "flatButtonSearch2");
            this.flatButtonSearch2.ButtonImageKey = "Search2";
            this.flatButtonSearch2.Name = "flatButtonSearch2";
            this.flatButtonSearch2.ShowImage = true;
            this.flatButtonSearch2.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonSearch2, resources.GetString("flatButtonSearch2.ToolTip"));
            this.flatButtonSearch2.ButtonClick += new System.EventHandler(this.flatButtonSearch2_Click);
            // 
            // flatButtonDisp2
            // 
            resources.ApplyResources(this.flatButtonDisp2, "flatButtonDisp2");
            this.flatButtonDisp2.ButtonImageKey = "DisplayOn";
            this.flatButtonDisp2.Name = "flatButtonDisp2";
            this.flatButtonDisp2.ShowImage = true;
            this.flatButtonDisp2.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonDisp2, resources.GetString("flatButtonDisp2.ToolTip"));
            this.flatButtonDisp2.ButtonClick += new System.EventHandler(this.flatButtonDisp2_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            this.toolTip1.SetToolTip(this.label4, resources.GetString("label4.ToolTip"));
            // 
            // flatButtonSearch1
            // 
            resources.ApplyResources(this.flatButtonSearch1, "flatButtonSearch1");
            this.flatButtonSearch1.ButtonImageKey = "Search2";
            this.flatButtonSearch1.Name = "flatButtonSearch1";
            this.flatButtonSearch1.ShowImage = true;
            this.flatButtonSearch1.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonSearch1, resources.GetString("flatButtonSearch1.ToolTip"));
            this.flatButtonSearch1.ButtonClick += new System.EventHandler(this.flatButtonSearch1_Click);
            // 
            // flatButtonDisp1
            // 
            resources.ApplyResources(this.flatButtonDisp1, "flatButtonDisp1");
            this.flatButtonDisp1.ButtonImageKey = "DisplayOn";
            this.flatButtonDisp1.Name = "flatButtonDisp1";
            this.flatButtonDisp1.ShowImage = true;
            this.flatButtonDisp1.ShowText = false;
            this.toolTip1.SetToolTip(this.flatButtonDisp1, resources.GetString("flatButtonDisp1.ToolTip"));
            this.flatButtonDisp1.ButtonClick += new System.EventHandler(this.flatButtonDisp1_Click);
            // 
            // mainSplitContainerPanel2
            // 
            resources.ApplyResources(this.mainSplitContainerPanel2, "mainSplitContainerPanel2");
            this.mainSplitContainerPanel2.Controls.Add(this.splitFlatButtonExcelInOut);
            this.mainSplitContainerPanel2.Controls.Add(this.panelFilter);
            this.mainSplitContainerPanel2.Controls.Add(this.label1);
            this.mainSplitContainerPanel2.Controls.Add(this.layerMaskStatesStoreButton);
            this.mainSplitContainerPanel2.Controls.Add(this.layerMaskStatesRestoreButton);
            this.mainSplitContainerPanel2.Controls.Add(this.externalReferenceComboBox);
            this.mainSplitContainerPanel2.Controls.Add(this.radioButtonGeneral);
            this.mainSplitContainerPanel2.Controls.Add(this.flatButtonEtc);
            this.mainSplitContainerPanel2.Controls.Add(this.radioButtonExternal);
            this.mainSplitContainerPanel2.Controls.Add(this.buttonMinus);
            this.mainSplitContainerPanel2.Controls.Add(this.radioButtonAir);
            this.mainSplitContainerPanel2.Controls.Add(this.buttonPlus);
            this.mainSplitContainerPanel2.Controls.Add(this.buttonSelectEntity);
            this.mainSplitContainerPanel2.Controls.Add(this.helpIcon2);
            this.mainSplitContainerPanel2.Controls.Add(this.buttonEditGroup);
            this.mainSplitContainerPanel2.Controls.Add(this.checkBoxHideNoEntity);
            this.mainSplitContainerPanel2.Controls.Add(this.radioButtonGroup);
            this.mainSplitContainerPanel2.Controls.Add(this.flatButtonPaint);
            this.mainSplitContainerPanel2.Controls.Add(this.radioButtonSanitary);
            this.mainSplitContainerPanel2.Controls.Add(this.thumbnailButton);
            this.mainSplitContainerPanel2.Controls.Add(this.splitContainer1);
            this.mainSplitContainerPanel2.Controls.Add(this.flatButtonPrint);
            this.mainSplitContainerPanel2.Controls.Add(this.radioButtonElectric);
            this.mainSplitContainerPanel2.Controls.Add(this.createLayerButton);
            this.mainSplitContainerPanel2.Controls.Add(this.radioButtonFacility);
            this.mainSplitContainerPanel2.Controls.Add(this.flatButtonSearch);
            this.mainSplitContainerPanel2.Controls.Add(this.splitFlatButtonDelete);
            this.mainSplitContainerPanel2.Controls.Add(this.okButton);
            this.mainSplitContainerPanel2.Controls.Add(this.cancelButton);
            this.mainSplitContainerPanel2.Controls.Add(this.flatButtonDisplay);
            this.mainSplitContainerPanel2.Controls.Add(this.checkBoxHideNoEntityFloor);
            this.mainSplitContainerPanel2.Controls.Add(this.radioButtonArchitecture);
            this.mainSplitContainerPanel2.Name = "mainSplitContainerPanel2";
            this.toolTip1.SetToolTip(this.mainSplitContainerPanel2, resources.GetString("mainSplitContainerPanel2.ToolTip"));
            // 
            // splitFlatButtonExcelInOut
            // 
            resources.ApplyResources(this.splitFlatButtonExcelInOut, "splitFlatButtonExcelInOut");
            this.splitFlatButtonExcelInOut.FlatStyle = false;
            this.splitFlatButtonExcelInOut.HelpTopic = null;
            this.splitFlatButtonExcelInOut.Name = "splitFlatButtonExcelInOut";
            this.toolTip1.SetToolTip(this.splitFlatButtonExcelInOut, resources.GetString("splitFlatButtonExcelInOut.ToolTip"));
            this.splitFlatButtonExcelInOut.DropDownButtonClick += new System.EventHandler(this.SplitFlatButtonExcelInOut_DropDownButtonClick);
            this.splitFlatButtonExcelInOut.ButtonClick += new System.EventHandler(this.ExcelOutBtn_ButtonClick);
            // 
            // panelFilter
            // 
            resources.ApplyResources(this.panelFilter, "panelFilter");
            this.panelFilter.Controls.Add(this.textBoxFilter);
            this.panelFilter.Controls.Add(this.flatButtonClearFilter);
            this.panelFilter.Controls.Add(this.flatButtonFilter);
            this.panelFilter.Name = "panelFilter";
            this.toolTip1.SetToolTip(this.panelFilter, resources.GetString("panelFilter.ToolTip"));
            // 
            // textBoxFilter
            // 
            resources.ApplyResources(this.textBoxFilter, "textBoxFilter");
            this.textBoxFilter.DropDownMaximumHeight = 440;
            this.textBoxFilter.Name = "textBoxFilter";
            this.textBoxFilter.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.toolTip1.SetToolTip(this.textBoxFilter, resources.GetString("textBoxFilter.ToolTip"));
            this.textBoxFilter.DropDownSelected += new System.EventHandler(this.TextBoxFilter_DropDownSelected);
            this.textBoxFilter.DropDown += new System.EventHandler(this.TextBoxFilter_DropDown);
            // 
            // flatButtonClearFilter
            // 
            resources.ApplyResources(this.flatButtonClearFilter, "flatButtonClearFilter");
            this.flatButtonClearFilter.FlatStyle = false;
            this.flatButtonClearFilter.Name = "flatButtonClearFilter";
            this.flatButtonClearFilter.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip1.SetToolTip(this.flatButtonClearFilter, resources.GetString("flatButtonClearFilter.ToolTip"));
            this.flatButtonClearFilter.ButtonClick += new System.EventHandler(this.FlatButtonClearFilter_ButtonClick);
            // 
            // flatButtonFilter
            // 
            resources.ApplyResources(this.flatButtonFilter, "flatButtonFilter");
            this.flatButtonFilter.FlatStyle = false;
            this.flatButtonFilter.Name = "flatButtonFilter";
            this.flatButtonFilter.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip1.SetToolTip(this.flatButtonFilter, resources.GetString("flatButtonFilter.ToolTip"));
            this.flatButtonFilter.ButtonClick += new System.EventHandler(this.FlatButtonFilter_ButtonClick);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.toolTip1.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
            // 
            // layerMaskStatesStoreButton
            // 
            resources.ApplyResources(this.layerMaskStatesStoreButton, "layerMaskStatesStoreButton");
            this.layerMaskStatesStoreButton.FlatStyle = false;
            this.layerMaskStatesStoreButton.Name = "layerMaskStatesStoreButton";
            this.layerMaskStatesStoreButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip1.SetToolTip(this.layerMaskStatesStoreButton, resources.GetString("layerMaskStatesStoreButton.ToolTip"));
            this.layerMaskStatesStoreButton.ButtonClick += new System.EventHandler(this.LayerMaskStatesStoreButton_ButtonClick);
            // 
            // layerMaskStatesRestoreButton
            // 
            resources.ApplyResources(this.layerMaskStatesRestoreButton, "layerMaskStatesRestoreButton");
            this.layerMaskStatesRestoreButton.FlatStyle = false;
            this.layerMaskStatesRestoreButton.HelpTopic = null;
            this.layerMaskStatesRestoreButton.Name = "layerMaskStatesRestoreButton";
            this.layerMaskStatesRestoreButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
            this.toolTip1.SetToolTip(this.layerMaskStatesRestoreButton, resources.GetString("layerMaskStatesRestoreButton.ToolTip"));
            this.layerMaskStatesRestoreButton.DropDownButtonClick += new System.EventHandler(this.LayerMaskStatesRestoreButton_DropDownButtonClick);
            this.layerMaskStatesRestoreButton.ButtonClick += new System.EventHandler(this.LayerMaskStatesRestoreButton_ButtonClick);
            // 
            // externalReferenceComboBox
            // 
            resources.ApplyResources(this.externalReferenceComboBox, "externalReferenceComboBox");
            this.externalReferenceComboBox.Name = "externalReferenceComboBox";
            this.externalReferenceComboBox.SelectedAllExternal = false;
            this.externalReferenceComboBox.ShowAllExternal = true;
            this.externalReferenceComboBox.ShowToolTipWhenOverflow = true;
            this.toolTip1.SetToolTip(this.externalReferenceComboBox, resources.GetString("externalReferenceComboBox.ToolTip"));
            this.externalReferenceComboBox.SelectedChanged += new System.EventHandler(this.externalReferenceComboBox_SelectedChanged);
            // 
            // radioButtonGeneral
            // 
            resources.ApplyResources(this.radioButtonGeneral, "radioButtonGeneral");
            this.radioButtonGeneral.Name = "radioButtonGeneral";
            this.radioButtonGeneral.TabStop = true;
            this.toolTip1.SetToolTip(this.radioButtonGeneral, resources.GetString("radioButtonGeneral.ToolTip"));
            this.radioButtonGeneral.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // flatButtonEtc
            // 
            resources.ApplyResources(this.flatButtonEtc, "flatButtonEtc");
            this.flatButtonEtc.DropDownButton = true;
            this.flatButtonEtc.FlatStyle = false;
            this.flatButtonEtc.Name = "flatButtonEtc";
            this.flatButtonEtc.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip1.SetToolTip(this.flatButtonEtc, resources.GetString("flatButtonEtc.ToolTip"));
            this.flatButtonEtc.ButtonClick += new System.EventHandler(this.flatButtonEtc_ButtonClick);
            // 
            // radioButtonExternal
            // 
            resources.ApplyResources(this.radioButtonExternal, "radioButtonExternal");
            this.radioButtonExternal.Name = "radioButtonExternal";
            this.radioButtonExternal.TabStop = true;
            this.toolTip1.SetToolTip(this.radioButtonExternal, resources.GetString("radioButtonExternal.ToolTip"));
            this.radioButtonExternal.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // buttonMinus
            // 
            resources.ApplyResources(this.buttonMinus, "buttonMinus");
            this.buttonMinus.ButtonImageKey = "FolderMinus";
            this.buttonMinus.FlatStyle = false;
            this.buttonMinus.Name = "buttonMinus";
            this.buttonMinus.ShowImage = true;
            this.buttonMinus.ShowText = false;
            this.buttonMinus.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonMinus.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip1.SetToolTip(this.buttonMinus, resources.GetString("buttonMinus.ToolTip"));
            this.buttonMinus.ButtonClick += new System.EventHandler(this.buttonMinus_Click);
            // 
            // radioButtonAir
            // 
            resources.ApplyResources(this.radioButtonAir, "radioButtonAir");
            this.radioButtonAir.Name = "radioButtonAir";
            this.radioButtonAir.TabStop = true;
            this.toolTip1.SetToolTip(this.radioButtonAir, resources.GetString("radioButtonAir.ToolTip"));
            this.radioButtonAir.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // buttonPlus
            // 
            resources.ApplyResources(this.buttonPlus, "buttonPlus");
            this.buttonPlus.ButtonImageKey = "FolderPlus";
            this.buttonPlus.FlatStyle = false;
            this.buttonPlus.Name = "buttonPlus";
            this.buttonPlus.ShowImage = true;
            this.buttonPlus.ShowText = false;
            this.buttonPlus.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip1.SetToolTip(this.buttonPlus, resources.GetString("buttonPlus.ToolTip"));
            this.buttonPlus.ButtonClick += new System.EventHandler(this.buttonPlus_Click);
            // 
            // buttonSelectEntity
            // 
            resources.ApplyResources(this.buttonSelectEntity, "buttonSelectEntity");
            this.buttonSelectEntity.FlatStyle = false;
            this.buttonSelectEntity.Name = "buttonSelectEntity";
            this.buttonSelectEntity.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip1.SetToolTip(this.buttonSelectEntity, resources.GetString("buttonSelectEntity.ToolTip"));
            this.buttonSelectEntity.ButtonClick += new System.EventHandler(this.buttonSelectEntity_Click);
            // 
            // helpIcon2
            // 
            resources.ApplyResources(this.helpIcon2, "helpIcon2");
            this.helpIcon2.Name = "helpIcon2";
            this.helpIcon2.PageName = "LayersSettingDialog3";
            this.toolTip1.SetToolTip(this.helpIcon2, resources.GetString("helpIcon2.ToolTip"));
            // 
            // buttonEditGroup
            // 
            resources.ApplyResources(this.buttonEditGroup, "buttonEditGroup");
            this.buttonEditGroup.FlatStyle = false;
            this.buttonEditGroup.Name = "buttonEditGroup";
            this.buttonEditGroup.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip1.SetToolTip(this.buttonEditGroup, resources.GetString("buttonEditGroup.ToolTip"));
            this.buttonEditGroup.ButtonClick += new System.EventHandler(this.buttonEditGroup_Click);
            // 
            // checkBoxHideNoEntity
            // 
            resources.ApplyResources(this.checkBoxHideNoEntity, "checkBoxHideNoEntity");
            this.checkBoxHideNoEntity.Name = "checkBoxHideNoEntity";
            this.toolTip1.SetToolTip(this.checkBoxHideNoEntity, resources.GetString("checkBoxHideNoEntity.ToolTip"));
            this.checkBoxHideNoEntity.UseVisualStyleBackColor = true;
            this.checkBoxHideNoEntity.CheckedChanged += new System.EventHandler(this.checkBoxGroupName_CheckedChanged);
            // 
            // radioButtonGroup
            // 
            resources.ApplyResources(this.radioButtonGroup, "radioButtonGroup");
            this.radioButtonGroup.ButtonImageKey = "Group";
            this.radioButtonGroup.Checked = true;
            this.radioButtonGroup.ImageOffset = 6;
            this.radioButtonGroup.Name = "radioButtonGroup";
            this.radioButtonGroup.ShowImage = true;
            this.radioButtonGroup.TabStop = true;
            this.radioButtonGroup.TextAlignmentedLeft = true;
            this.toolTip1.SetToolTip(this.radioButtonGroup, resources.GetString("radioButtonGroup.ToolTip"));
            this.radioButtonGroup.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // flatButtonPaint
            // 
            resources.ApplyResources(this.flatButtonPaint, "flatButtonPaint");
            this.flatButtonPaint.ButtonImageKey = "PaintOn";
            this.flatButtonPaint.Name = "flatButtonPaint";
            this.flatButtonPaint.ShowImage = true;
            this.flatButtonPaint.ShowText = false;
            this.flatButtonPaint.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip1.SetToolTip(this.flatButtonPaint, resources.GetString("flatButtonPaint.ToolTip"));
            this.flatButtonPaint.ButtonClick += new System.EventHandler(this.flatButtonPaint_ButtonClick);
            // 
            // radioButtonSanitary
            // 
            resources.ApplyResources(this.radioButtonSanitary, "radioButtonSanitary");
            this.radioButtonSanitary.Name = "radioButtonSanitary";
            this.radioButtonSanitary.TabStop = true;
            this.toolTip1.SetToolTip(this.radioButtonSanitary, resources.GetString("radioButtonSanitary.ToolTip"));
            this.radioButtonSanitary.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // thumbnailButton
            // 
            resources.ApplyResources(this.thumbnailButton, "thumbnailButton");
            this.thumbnailButton.ButtonImageKey = "Thumbnail";
            this.thumbnailButton.FlatStyle = false;
            this.thumbnailButton.HelpTopic = null;
            this.thumbnailButton.Name = "thumbnailButton";
            this.thumbnailButton.ShowImage = true;
            this.toolTip1.SetToolTip(this.thumbnailButton, resources.GetString("thumbnailButton.ToolTip"));
            this.thumbnailButton.DropDownButtonClick += new System.EventHandler(this.thumbnailButton_DropDownButtonClick);
            this.thumbnailButton.ButtonClick += new System.EventHandler(this.thumbnailButton_ButtonClick);
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer1InnerPanel1);
            this.toolTip1.SetToolTip(this.splitContainer1.Panel1, resources.GetString("splitContainer1.Panel1.ToolTip"));
            // 
            // splitContainer1.Panel2
            // 
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer1Panel2);
            this.toolTip1.SetToolTip(this.splitContainer1.Panel2, resources.GetString("splitContainer1.Panel2.ToolTip"));
            this.splitContainer1.Panel2Collapsed = true;
            this.toolTip1.SetToolTip(this.splitContainer1, resources.GetString("splitContainer1.ToolTip"));
            // 
            // splitContainer1InnerPanel1
            // 
            resources.ApplyResources(this.splitContainer1InnerPanel1, "splitContainer1InnerPanel1");
            this.splitContainer1InnerPanel1.Controls.Add(this.dataGridView);
            this.splitContainer1InnerPanel1.Controls.Add(this.labelRedrawMask);
            this.splitContainer1InnerPanel1.Name = "splitContainer1InnerPanel1";
            this.toolTip1.SetToolTip(this.splitContainer1InnerPanel1, resources.GetString("splitContainer1InnerPanel1.ToolTip"));
            // 
            // dataGridView
            // 
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToOrderColumns = true;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4,
            this.Column5,
            this.Column9,
            this.Column14,
            this.Column6,
            this.Column7,
            this.Column8,
            this.Column15,
            this.Column16,
            this.Column17,
            this.Column10,
            this.Column11,
            this.Column12,
            this.Column13});
            this.dataGridView.DisplayDisabled = false;
            this.dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridView.EnabledCellDrag = true;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = new int[] {
        1,
        2,
        PrintColumnIndex,
        PaintColumnIndex,
        16};
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.toolTip1.SetToolTip(this.dataGridView, resources.GetString("dataGridView.ToolTip"));
            this.dataGridView.CellDrag += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellDrag);
            this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_NotSelectColumnCellClick);
            this.dataGridView.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView_CellBeginEdit);
            this.dataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellDoubleClick);
            this.dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellEndEdit);
            this.dataGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseClick);
            this.dataGridView.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseDown);
            this.dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridView_CellPainting);
            this.dataGridView.ColumnDividerDoubleClick += new System.Windows.Forms.DataGridViewColumnDividerDoubleClickEventHandler(this.dataGridView_ColumnDividerDoubleClick);
            this.dataGridView.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_ColumnHeaderMouseClick);
            this.dataGridView.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridView_ColumnWidthChanged);
            this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
            this.dataGridView.DragDrop += new System.Windows.Forms.DragEventHandler(this.dataGridView_DragDrop);
            this.dataGridView.DragEnter += new System.Windows.Forms.DragEventHandler(this.dataGridView_DragEnter);
            this.dataGridView.DragOver += new System.Windows.Forms.DragEventHandler(this.dataGridView_DragOver);
            this.dataGridView.DragLeave += new System.EventHandler(this.dataGridView_DragLeave);
            this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView_KeyDown);
            this.dataGridView.Resize += new System.EventHandler(this.dataGridView_Resize);
            // 
            // Column1
            // 
            this.Column1.FillWeight = 11.66353F;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column2
            // 
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // Column3
            // 
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // Column4
            // 
            this.Column4.FillWeight = 5.831767F;
            resources.ApplyResources(this.Column4, "Column4");
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column5
            // 
            this.Column5.FillWeight = 5.831767F;
            resources.ApplyResources(this.Column5, "Column5");
            this.Column5.Name = "Column5";
            this.Column5.ReadOnly = true;
            this.Column5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column9
            // 
            resources.ApplyResources(this.Column9, "Column9");
            this.Column9.Name = "Column9";
            this.Column9.ReadOnly = true;
            this.Column9.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column14
            // 
            resources.ApplyResources(this.Column14, "Column14");
            this.Column14.Name = "Column14";
            this.Column14.ReadOnly = true;
            this.Column14.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column6
            // 
            this.Column6.FillWeight = 11.66353F;
            resources.ApplyResources(this.Column6, "Column6");
            this.Column6.Name = "Column6";
            this.Column6.ReadOnly = true;
            this.Column6.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column7
            // 
            this.Column7.FillWeight = 11.66353F;
            resources.ApplyResources(this.Column7, "Column7");
            this.Column7.Name = "Column7";
            this.Column7.ReadOnly = true;
            this.Column7.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column8
            // 
            this.Column8.FillWeight = 5F;
            resources.ApplyResources(this.Column8, "Column8");
            this.Column8.Name = "Column8";
            this.Column8.ReadOnly = true;
            this.Column8.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column15
            // 
            resources.ApplyResources(this.Column15, "Column15");
            this.Column15.Name = "Column15";
            this.Column15.ReadOnly = true;
            this.Column15.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column16
            // 
            resources.ApplyResources(this.Column16, "Column16");
            this.Column16.Name = "Column16";
            this.Column16.ReadOnly = true;
            this.Column16.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column17
            // 
            resources.ApplyResources(this.Column17, "Column17");
            this.Column17.Name = "Column17";
            this.Column17.ReadOnly = true;
            this.Column17.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column10
            // 
            resources.ApplyResources(this.Column10, "Column10");
            this.Column10.Name = "Column10";
            this.Column10.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // Column11
            // 
            resources.ApplyResources(this.Column11, "Column11");
            this.Column11.Name = "Column11";
            this.Column11.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // Column12
            // 
            resources.ApplyResources(this.Column12, "Column12");
            this.Column12.Name = "Column12";
            this.Column12.ReadOnly = true;
            this.Column12.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column13
            // 
            resources.ApplyResources(this.Column13, "Column13");
            this.Column13.Name = "Column13";
            this.Column13.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // labelRedrawMask
            // 
            resources.ApplyResources(this.labelRedrawMask, "labelRedrawMask");
            this.labelRedrawMask.BackColor = System.Drawing.SystemColors.Window;
            this.labelRedrawMask.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelRedrawMask.Name = "labelRedrawMask";
            this.toolTip1.SetToolTip(this.labelRedrawMask, resources.GetString("labelRedrawMask.ToolTip"));
            // 
            // splitContainer1Panel2
            // 
            resources.ApplyResources(this.splitContainer1Panel2, "splitContainer1Panel2");
            this.splitContainer1Panel2.Controls.Add(this.listView);
            this.splitContainer1Panel2.Name = "splitContainer1Panel2";
            this.toolTip1.SetToolTip(this.splitContainer1Panel2, resources.GetString("splitContainer1Panel2.ToolTip"));
            // 
            // listView
            // 
            resources.ApplyResources(this.listView, "listView");
            this.listView.ContextMenuStrip = this.dataGridViewContextMenuStrip;
            this.listView.HideSelection = false;
            this.listView.Name = "listView";
            this.listView.ShowItemToolTips = true;
            this.toolTip1.SetToolTip(this.listView, resources.GetString("listView.ToolTip"));
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.ItemDoubleClick += new ValleLia.Forms.Controls.LayerThumbnailListViewItemEventHandler(this.listView_ItemDoubleClick);
            this.listView.SearchClick += new ValleLia.Forms.Controls.LayerThumbnailListViewItemEventHandler(this.ListView_SearchClick);
            this.listView.DisplayClick += new ValleLia.Forms.Controls.LayerThumbnailListViewItemEventHandler(this.ListView_DisplayClick);
            this.listView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listView_ItemSelectionChanged);
            this.listView.SelectedIndexChanged += new System.EventHandler(this.ListView_SelectedIndexChanged);
            // 
            // dataGridViewContextMenuStrip
            // 
            resources.ApplyResources(this.dataGridViewContextMenuStrip, "dataGridViewContextMenuStrip");
            this.dataGridViewContextMenuStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.dataGridViewContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.CopyToolStripMenuItem,
            this.PastetoolStripMenuItem,
            this.editLayerMenuItem,
            this.ToolStripMenuItemGroup,
            this.editFileToolStripMenuItem,
            this.deleteMenuItem,
            this.toolStripSeparator3,
            this.ToolStripMenuItemFloor,
            this.toolStripSeparator5,
            this.GeneralToolStripMenuItem,
            this.ArchitectrueToolStripMenuItem,
            this.AirPipeToolStripMenuItem,
            this.AirDuctToolStripMenuItem,
            this.SanitaryPipeToolStripMenuItem,
            this.ExtinctionToolStripMenuItem,
            this.GasToolStripMenuItem,
            this.ElectricToolStripMenuItem});
            this.dataGridViewContextMenuStrip.Name = "contextMenuStrip";
            this.dataGridViewContextMenuStrip.ShowImageMargin = false;
            this.toolTip1.SetToolTip(this.dataGridViewContextMenuStrip, resources.GetString("dataGridViewContextMenuStrip.ToolTip"));
            this.dataGridViewContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.dataGridViewContextMenuStrip_Opening);
            // 
            // CopyToolStripMenuItem
            // 
            resources.ApplyResources(this.CopyToolStripMenuItem, "CopyToolStripMenuItem");
            this.CopyToolStripMenuItem.Name = "CopyToolStripMenuItem";
            this.CopyToolStripMenuItem.Click += new System.EventHandler(this.CopyToolStripMenuItem_Click);
            // 
            // PastetoolStripMenuItem
            // 
            resources.ApplyResources(this.PastetoolStripMenuItem, "PastetoolStripMenuItem");
            this.PastetoolStripMenuItem.Name = "PastetoolStripMenuItem";
            this.PastetoolStripMenuItem.Click += new System.EventHandler(this.PastetoolStripMenuItem_Click);
            // 
            // editLayerMenuItem
            // 
            resources.ApplyResources(this.editLayerMenuItem, "editLayerMenuItem");
            this.editLayerMenuItem.Name = "editLayerMenuItem";
            this.editLayerMenuItem.Click += new System.EventHandler(this.editLayerMenuItem_Click);
            // 
            // ToolStripMenuItemGroup
            // 
            resources.ApplyResources(this.ToolStripMenuItemGroup, "ToolStripMenuItemGroup");
            this.ToolStripMenuItemGroup.Name = "ToolStripMenuItemGroup";
            this.ToolStripMenuItemGroup.Click += new System.EventHandler(this.ToolStripMenuItemGroup_Click);
            // 
            // editFileToolStripMenuItem
            // 
            resources.ApplyResources(this.editFileToolStripMenuItem, "editFileToolStripMenuItem");
            this.editFileToolStripMenuItem.Name = "editFileToolStripMenuItem";
            this.editFileToolStripMenuItem.Click += new System.EventHandler(this.editFileToolStripMenuItem_Click);
            // 
            // deleteMenuItem
            // 
            resources.ApplyResources(this.deleteMenuItem, "deleteMenuItem");
            this.deleteMenuItem.Name = "deleteMenuItem";
            this.deleteMenuItem.Click += new System.EventHandler(this.deleteMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // ToolStripMenuItemFloor
            // 
            resources.ApplyResources(this.ToolStripMenuItemFloor, "ToolStripMenuItemFloor");
            this.ToolStripMenuItemFloor.Name = "ToolStripMenuItemFloor";
            this.ToolStripMenuItemFloor.Click += new System.EventHandler(this.ToolStripMenuItemFloor_Click);
            // 
            // toolStripSeparator5
            // 
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            // 
            // GeneralToolStripMenuItem
            // 
            resources.ApplyResources(this.GeneralToolStripMenuItem, "GeneralToolStripMenuItem");
            this.GeneralToolStripMenuItem.Name = "GeneralToolStripMenuItem";
            this.GeneralToolStripMenuItem.Click += new System.EventHandler(this.dataGridViewContextMenuStripDivision_Click);
            // 
            // ArchitectrueToolStripMenuItem
            // 
            resources.ApplyResources(this.ArchitectrueToolStripMenuItem, "ArchitectrueToolStripMenuItem");
            this.ArchitectrueToolStripMenuItem.Name = "ArchitectrueToolStripMenuItem";
            this.ArchitectrueToolStripMenuItem.Click += new System.EventHandler(this.dataGridViewContextMenuStripDivision_Click);
            // 
            // AirPipeToolStripMenuItem
            // 
            resources.ApplyResources(this.AirPipeToolStripMenuItem, "AirPipeToolStripMenuItem");
            this.AirPipeToolStripMenuItem.Name = "AirPipeToolStripMenuItem";
            this.AirPipeToolStripMenuItem.Click += new System.EventHandler(this.dataGridViewContextMenuStripDivision_Click);
            // 
            // AirDuctToolStripMenuItem
            // 
            resources.ApplyResources(this.AirDuctToolStripMenuItem, "AirDuctToolStripMenuItem");
            this.AirDuctToolStripMenuItem.Name = "AirDuctToolStripMenuItem";
            this.AirDuctToolStripMenuItem.Click += new System.EventHandler(this.dataGridViewContextMenuStripDivision_Click);
            // 
            // SanitaryPipeToolStripMenuItem
            // 
            resources.ApplyResources(this.SanitaryPipeToolStripMenuItem, "SanitaryPipeToolStripMenuItem");
            this.SanitaryPipeToolStripMenuItem.Name = "SanitaryPipeToolStripMenuItem";
            this.SanitaryPipeToolStripMenuItem.Click += new System.EventHandler(this.dataGridViewContextMenuStripDivision_Click);
            // 
            // ExtinctionToolStripMenuItem
            // 
            resources.ApplyResources(this.ExtinctionToolStripMenuItem, "ExtinctionToolStripMenuItem");
            this.ExtinctionToolStripMenuItem.Name = "ExtinctionToolStripMenuItem";
            this.ExtinctionToolStripMenuItem.Click += new System.EventHandler(this.dataGridViewContextMenuStripDivision_Click);
            // 
            // GasToolStripMenuItem
            // 
            resources.ApplyResources(this.GasToolStripMenuItem, "GasToolStripMenuItem");
            this.GasToolStripMenuItem.Name = "GasToolStripMenuItem";
            this.GasToolStripMenuItem.Click += new System.EventHandler(this.dataGridViewContextMenuStripDivision_Click);
            // 
            // ElectricToolStripMenuItem
            // 
            resources.ApplyResources(this.ElectricToolStripMenuItem, "ElectricToolStripMenuItem");
            this.ElectricToolStripMenuItem.Name = "ElectricToolStripMenuItem";
            this.ElectricToolStripMenuItem.Click += new System.EventHandler(this.dataGridViewContextMenuStripDivision_Click);
            // 
            // flatButtonPrint
            // 
            resources.ApplyResources(this.flatButtonPrint, "flatButtonPrint");
            this.flatButtonPrint.ButtonImageKey = "PrintOn";
            this.flatButtonPrint.Name = "flatButtonPrint";
            this.flatButtonPrint.ShowImage = true;
            this.flatButtonPrint.ShowText = false;
            this.flatButtonPrint.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip1.SetToolTip(this.flatButtonPrint, resources.GetString("flatButtonPrint.ToolTip"));
            this.flatButtonPrint.ButtonClick += new System.EventHandler(this.flatButtonPrint_ButtonClick);
            // 
            // radioButtonElectric
            // 
            resources.ApplyResources(this.radioButtonElectric, "radioButtonElectric");
            this.radioButtonElectric.Name = "radioButtonElectric";
            this.radioButtonElectric.TabStop = true;
            this.toolTip1.SetToolTip(this.radioButtonElectric, resources.GetString("radioButtonElectric.ToolTip"));
            this.radioButtonElectric.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // createLayerButton
            // 
            resources.ApplyResources(this.createLayerButton, "createLayerButton");
            this.createLayerButton.ButtonImageKey = "CreateLayer";
            this.createLayerButton.FlatStyle = false;
            this.createLayerButton.Name = "createLayerButton";
            this.createLayerButton.ShowImage = true;
            this.toolTip1.SetToolTip(this.createLayerButton, resources.GetString("createLayerButton.ToolTip"));
            this.createLayerButton.ButtonClick += new System.EventHandler(this.createLayerButton_Click);
            // 
            // radioButtonFacility
            // 
            resources.ApplyResources(this.radioButtonFacility, "radioButtonFacility");
            this.radioButtonFacility.Name = "radioButtonFacility";
            this.radioButtonFacility.TabStop = true;
            this.toolTip1.SetToolTip(this.radioButtonFacility, resources.GetString("radioButtonFacility.ToolTip"));
            this.radioButtonFacility.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // flatButtonSearch
            // 
            resources.ApplyResources(this.flatButtonSearch, "flatButtonSearch");
            this.flatButtonSearch.ButtonImageKey = "Search2";
            this.flatButtonSearch.Name = "flatButtonSearch";
            this.flatButtonSearch.ShowImage = true;
            this.flatButtonSearch.ShowText = false;
            this.flatButtonSearch.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip1.SetToolTip(this.flatButtonSearch, resources.GetString("flatButtonSearch.ToolTip"));
            this.flatButtonSearch.ButtonClick += new System.EventHandler(this.flatButtonSearch_ButtonClick);
            // 
            // splitFlatButtonDelete
            // 
            resources.ApplyResources(this.splitFlatButtonDelete, "splitFlatButtonDelete");
            this.splitFlatButtonDelete.ButtonImageKey = "Delete";
            this.splitFlatButtonDelete.FlatStyle = false;
            this.splitFlatButtonDelete.HelpTopic = null;
            this.splitFlatButtonDelete.Name = "splitFlatButtonDelete";
            this.splitFlatButtonDelete.ShowImage = true;
            this.toolTip1.SetToolTip(this.splitFlatButtonDelete, resources.GetString("splitFlatButtonDelete.ToolTip"));
            this.splitFlatButtonDelete.DropDownButtonClick += new System.EventHandler(this.splitFlatButtonDelete_DropDownButtonClick);
            this.splitFlatButtonDelete.ButtonClick += new System.EventHandler(this.splitFlatButtonDelete_ButtonClick);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.toolTip1.SetToolTip(this.okButton, resources.GetString("okButton.ToolTip"));
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.toolTip1.SetToolTip(this.cancelButton, resources.GetString("cancelButton.ToolTip"));
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // flatButtonDisplay
            // 
            resources.ApplyResources(this.flatButtonDisplay, "flatButtonDisplay");
            this.flatButtonDisplay.ButtonImageKey = "DisplayOn";
            this.flatButtonDisplay.Name = "flatButtonDisplay";
            this.flatButtonDisplay.ShowImage = true;
            this.flatButtonDisplay.ShowText = false;
            this.flatButtonDisplay.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip1.SetToolTip(this.flatButtonDisplay, resources.GetString("flatButtonDisplay.ToolTip"));
            this.flatButtonDisplay.ButtonClick += new System.EventHandler(this.flatButtonDisplay_ButtonClick);
            // 
            // checkBoxHideNoEntityFloor
            // 
            resources.ApplyResources(this.checkBoxHideNoEntityFloor, "checkBoxHideNoEntityFloor");
            this.checkBoxHideNoEntityFloor.Name = "checkBoxHideNoEntityFloor";
            this.toolTip1.SetToolTip(this.checkBoxHideNoEntityFloor, resources.GetString("checkBoxHideNoEntityFloor.ToolTip"));
            this.checkBoxHideNoEntityFloor.UseVisualStyleBackColor = true;
            this.checkBoxHideNoEntityFloor.CheckedChanged += new System.EventHandler(this.checkBoxHideNoEntityFloor_CheckedChanged);
            // 
            // radioButtonArchitecture
            // 
            resources.ApplyResources(this.radioButtonArchitecture, "radioButtonArchitecture");
            this.radioButtonArchitecture.Name = "radioButtonArchitecture";
            this.radioButtonArchitecture.TabStop = true;
            this.toolTip1.SetToolTip(this.radioButtonArchitecture, resources.GetString("radioButtonArchitecture.ToolTip"));
            this.radioButtonArchitecture.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // thumbnailContextMenuStrip
            // 
            resources.ApplyResources(this.thumbnailContextMenuStrip, "thumbnailContextMenuStrip");
            this.thumbnailContextMenuStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.thumbnailContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.thumbnailLargeMenuItem,
            this.thumbnailMediumMenuItem,
            this.thumbnailSmallMenuItem});
            this.thumbnailContextMenuStrip.Name = "thumbnailContextMenuStrip";
            this.thumbnailContextMenuStrip.ShowImageMargin = false;
            this.toolTip1.SetToolTip(this.thumbnailContextMenuStrip, resources.GetString("thumbnailContextMenuStrip.ToolTip"));
            this.thumbnailContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.thumbnailContextMenuStrip_Opening);
            // 
            // thumbnailLargeMenuItem
            // 
            resources.ApplyResources(this.thumbnailLargeMenuItem, "thumbnailLargeMenuItem");
            this.thumbnailLargeMenuItem.Name = "thumbnailLargeMenuItem";
            this.thumbnailLargeMenuItem.Click += new System.EventHandler(this.thumbnailLargeMenuItem_Click);
            // 
            // thumbnailMediumMenuItem
            // 
            resources.ApplyResources(this.thumbnailMediumMenuItem, "thumbnailMediumMenuItem");
            this.thumbnailMediumMenuItem.Name = "thumbnailMediumMenuItem";
            this.thumbnailMediumMenuItem.Click += new System.EventHandler(this.thumbnailMediumMenuItem_Click);
            // 
            // thumbnailSmallMenuItem
            // 
            resources.ApplyResources(this.thumbnailSmallMenuItem, "thumbnailSmallMenuItem");
            this.thumbnailSmallMenuItem.Name = "thumbnailSmallMenuItem";
            this.thumbnailSmallMenuItem.Click += new System.EventHandler(this.thumbnailSmallMenuItem_Click);
            // 
            // toolTip1
            // 
            this.toolTip1.ShowAlways = true;
            // 
            // contextMenuStripEtc
            // 
            resources.ApplyResources(this.contextMenuStripEtc, "contextMenuStripEtc");
            this.contextMenuStripEtc.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStripEtc.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.importToolStripMenuItem,
            this.exportToolStripMenuItem,
            this.toolStripSeparator2,
            this.ToolStripMenuItemLoadMaster,
            this.ToolStripMenuItemSaveMaster,
            this.toolStripSeparator1,
            this.excelToolStripMenuItem});
            this.contextMenuStripEtc.Name = "contextMenuStripEtc";
            this.contextMenuStripEtc.ShowImageMargin = false;
            this.toolTip1.SetToolTip(this.contextMenuStripEtc, resources.GetString("contextMenuStripEtc.ToolTip"));
            this.contextMenuStripEtc.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripEtc_Opening);
            // 
            // importToolStripMenuItem
            // 
            resources.ApplyResources(this.importToolStripMenuItem, "importToolStripMenuItem");
            this.importToolStripMenuItem.Name = "importToolStripMenuItem";
            this.importToolStripMenuItem.Click += new System.EventHandler(this.importToolStripMenuItem_Click);
            // 
            // exportToolStripMenuItem
            // 
            resources.ApplyResources(this.exportToolStripMenuItem, "exportToolStripMenuItem");
            this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            this.exportToolStripMenuItem.Click += new System.EventHandler(this.exportToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // ToolStripMenuItemLoadMaster
            // 
            resources.ApplyResources(this.ToolStripMenuItemLoadMaster, "ToolStripMenuItemLoadMaster");
            this.ToolStripMenuItemLoadMaster.Name = "ToolStripMenuItemLoadMaster";
            this.ToolStripMenuItemLoadMaster.Click += new System.EventHandler(this.ToolStripMenuItemLoadMaster_Click);
            // 
            // ToolStripMenuItemSaveMaster
            // 
            resources.ApplyResources(this.ToolStripMenuItemSaveMaster, "ToolStripMenuItemSaveMaster");
            this.ToolStripMenuItemSaveMaster.Name = "ToolStripMenuItemSaveMaster";
            this.ToolStripMenuItemSaveMaster.Click += new System.EventHandler(this.ToolStripMenuItemSaveMaster_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // excelToolStripMenuItem
            // 
            resources.ApplyResources(this.excelToolStripMenuItem, "excelToolStripMenuItem");
            this.excelToolStripMenuItem.Name = "excelToolStripMenuItem";
            this.excelToolStripMenuItem.Click += new System.EventHandler(this.excelToolStripMenuItem_Click);
            // 
            // contextMenuStripDelete
            // 
            resources.ApplyResources(this.contextMenuStripDelete, "contextMenuStripDelete");
            this.contextMenuStripDelete.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStripDelete.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemDeleteEmptyLayer});
            this.contextMenuStripDelete.Name = "contextMenuStripDelete";
            this.contextMenuStripDelete.ShowImageMargin = false;
            this.toolTip1.SetToolTip(this.contextMenuStripDelete, resources.GetString("contextMenuStripDelete.ToolTip"));
            // 
            // toolStripMenuItemDeleteEmptyLayer
            // 
            resources.ApplyResources(this.toolStripMenuItemDeleteEmptyLayer, "toolStripMenuItemDeleteEmptyLayer");
            this.toolStripMenuItemDeleteEmptyLayer.Name = "toolStripMenuItemDeleteEmptyLayer";
            this.toolStripMenuItemDeleteEmptyLayer.Click += new System.EventHandler(this.toolStripMenuItemDeleteEmptyLayer_Click);
            // 
            // layerMaskStatesContextMenuStrip
            // 
            resources.ApplyResources(this.layerMaskStatesContextMenuStrip, "layerMaskStatesContextMenuStrip");
            this.layerMaskStatesContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.layerMaskStatesDeleteMenuItem,
            this.layerMaskStatesClearMenuItem});
            this.layerMaskStatesContextMenuStrip.Name = "layerStatesContextMenuStrip";
            this.layerMaskStatesContextMenuStrip.ShowImageMargin = false;
            this.toolTip1.SetToolTip(this.layerMaskStatesContextMenuStrip, resources.GetString("layerMaskStatesContextMenuStrip.ToolTip"));
            // 
            // layerMaskStatesDeleteMenuItem
            // 
            resources.ApplyResources(this.layerMaskStatesDeleteMenuItem, "layerMaskStatesDeleteMenuItem");
            this.layerMaskStatesDeleteMenuItem.Name = "layerMaskStatesDeleteMenuItem";
            this.layerMaskStatesDeleteMenuItem.Click += new System.EventHandler(this.LayerMaskStatesDeleteMenuItem_Click);
            // 
            // layerMaskStatesClearMenuItem
            // 
            resources.ApplyResources(this.layerMaskStatesClearMenuItem, "layerMaskStatesClearMenuItem");
            this.layerMaskStatesClearMenuItem.Name = "layerMaskStatesClearMenuItem";
            this.layerMaskStatesClearMenuItem.Click += new System.EventHandler(this.LayerMaskStatesClearMenuItem_Click);
            // 
            // contextMenuStripExcelInOut
            // 
            resources.ApplyResources(this.contextMenuStripExcelInOut, "contextMenuStripExcelInOut");
            this.contextMenuStripExcelInOut.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStripExcelInOut.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuExcelOut,
            this.toolStripMenuExcelIn});
            this.contextMenuStripExcelInOut.Name = "contextMenuStripEtc";
            this.contextMenuStripExcelInOut.ShowImageMargin = false;
            this.toolTip1.SetToolTip(this.contextMenuStripExcelInOut, resources.GetString("contextMenuStripExcelInOut.ToolTip"));
            // 
            // toolStripMenuExcelOut
            // 
            resources.ApplyResources(this.toolStripMenuExcelOut, "toolStripMenuExcelOut");
            this.toolStripMenuExcelOut.Name = "toolStripMenuExcelOut";
            this.toolStripMenuExcelOut.Click += new System.EventHandler(this.ExcelOutBtn_ButtonClick);
            // 
            // toolStripMenuExcelIn
            // 
            resources.ApplyResources(this.toolStripMenuExcelIn, "toolStripMenuExcelIn");
            this.toolStripMenuExcelIn.Name = "toolStripMenuExcelIn";
            this.toolStripMenuExcelIn.Click += new System.EventHandler(this.ExcelInBtn_ButtonClick);
            // 
            // LayersSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.mainSplitContainer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MinimizeBox = false;
            this.Name = "LayersSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.mainSplitContainer.Panel1.ResumeLayout(false);
            this.mainSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).EndInit();
            this.mainSplitContainer.ResumeLayout(false);
            this.mainSplitContainerPanel1.ResumeLayout(false);
            this.maskContextMenuStrip.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.mainSplitContainerPanel2.ResumeLayout(false);
            this.panelFilter.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer1InnerPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.splitContainer1Panel2.ResumeLayout(false);
            this.dataGridViewContextMenuStrip.ResumeLayout(false);
            this.thumbnailContextMenuStrip.ResumeLayout(false);
            this.contextMenuStripEtc.ResumeLayout(false);
            this.contextMenuStripDelete.ResumeLayout(false);
            this.layerMaskStatesContextMenuStrip.ResumeLayout(false);
            this.contextMenuStripExcelInOut.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
