namespace ValleLia.Commands.Parts
{
    partial class UserPartsCreateItemDialog
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPartsCreateItemDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.tabControlPartsItem = new System.Windows.Forms.TabControl();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.checkBoxMoveByRoute = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkBoxPlaneViewInOther = new System.Windows.Forms.CheckBox();
            this.labelTypeOther = new System.Windows.Forms.Label();
            this.pictureTypeOther2 = new System.Windows.Forms.PictureBox();
            this.buttonTypeOther = new ValleLia.Forms.Controls.FlatButton();
            this.buttonTypeOtherDel = new ValleLia.Forms.Controls.FlatButton();
            this.pictureTypeOther = new System.Windows.Forms.PictureBox();
            this.groupBoxS = new System.Windows.Forms.GroupBox();
            this.valueBoxRatioStandard = new ValleLia.Forms.Controls.ValueBox();
            this.flatButtonDetailSetting = new ValleLia.Forms.Controls.FlatButton();
            this.checkBoxPlaneViewInSingle = new System.Windows.Forms.CheckBox();
            this.radioButtonRealSize = new System.Windows.Forms.RadioButton();
            this.radioButtonPaperSize = new System.Windows.Forms.RadioButton();
            this.pictureTypeSingleTop2 = new System.Windows.Forms.PictureBox();
            this.buttonTypeSingleTopDel = new ValleLia.Forms.Controls.FlatButton();
            this.buttonTypeSingleTop = new ValleLia.Forms.Controls.FlatButton();
            this.pictureTypeSingleTop = new System.Windows.Forms.PictureBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.labelTypeBack = new System.Windows.Forms.Label();
            this.pictureTypeBottom2 = new System.Windows.Forms.PictureBox();
            this.labelDateTitle = new System.Windows.Forms.Label();
            this.labelRevID = new System.Windows.Forms.Label();
            this.labelID = new System.Windows.Forms.Label();
            this.pictureTypeBack2 = new System.Windows.Forms.PictureBox();
            this.labelTypeRight = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.labelTypeLeft = new System.Windows.Forms.Label();
            this.pictureTypeRight2 = new System.Windows.Forms.PictureBox();
            this.pictureTypeFront2 = new System.Windows.Forms.PictureBox();
            this.pictureTypeTop2 = new System.Windows.Forms.PictureBox();
            this.labelLastUpdate = new System.Windows.Forms.Label();
            this.pictureTypeLeft2 = new System.Windows.Forms.PictureBox();
            this.labelTypeBottom = new System.Windows.Forms.Label();
            this.labelTypeTop = new System.Windows.Forms.Label();
            this.labelTypeFront = new System.Windows.Forms.Label();
            this.buttonTypeRight = new ValleLia.Forms.Controls.FlatButton();
            this.buttonTypeBottom = new ValleLia.Forms.Controls.FlatButton();
            this.buttonTypeBack = new ValleLia.Forms.Controls.FlatButton();
            this.buttonTypeLeft = new ValleLia.Forms.Controls.FlatButton();
            this.buttonTypeFront = new ValleLia.Forms.Controls.FlatButton();
            this.buttonTypeTop = new ValleLia.Forms.Controls.FlatButton();
            this.buttonTypeBackDel = new ValleLia.Forms.Controls.FlatButton();
            this.buttonTypeRightDel = new ValleLia.Forms.Controls.FlatButton();
            this.buttonTypeLeftDel = new ValleLia.Forms.Controls.FlatButton();
            this.buttonTypeBottomDel = new ValleLia.Forms.Controls.FlatButton();
            this.buttonTypeTopDel = new ValleLia.Forms.Controls.FlatButton();
            this.buttonTypeFrontDel = new ValleLia.Forms.Controls.FlatButton();
            this.pictureTypeBack = new System.Windows.Forms.PictureBox();
            this.pictureTypeLeft = new System.Windows.Forms.PictureBox();
            this.pictureTypeTop = new System.Windows.Forms.PictureBox();
            this.pictureTypeFront = new System.Windows.Forms.PictureBox();
            this.pictureTypeBottom = new System.Windows.Forms.PictureBox();
            this.pictureTypeRight = new System.Windows.Forms.PictureBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.buttonChainDown = new ValleLia.Forms.Controls.FlatButton();
            this.buttonChainUp = new ValleLia.Forms.Controls.FlatButton();
            this.buttonChainEdit = new System.Windows.Forms.Button();
            this.dataGridViewChain = new ValleLia.Forms.Controls.DataGridView();
            this.columnChainID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnChainName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnChainSize = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnChainFlow = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.buttonPropertyDown = new ValleLia.Forms.Controls.FlatButton();
            this.buttonPropertyUp = new ValleLia.Forms.Controls.FlatButton();
            this.buttonPropertyAdd = new System.Windows.Forms.Button();
            this.dataGridViewProperty = new ValleLia.Forms.Controls.DataGridView();
            this.columnPropertyName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnPropertyValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnPropertyStem = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.textBoxPartsCode = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.buttonPropertyEdit = new System.Windows.Forms.Button();
            this.buttonPropertyDelete = new System.Windows.Forms.Button();
            this.valueBoxStem = new ValleLia.Forms.Controls.ValueBox();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelEntityType4 = new System.Windows.Forms.Label();
            this.labelEntityType4Title = new System.Windows.Forms.Label();
            this.valueBoxEntityClass4 = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            this.labelPartsName = new System.Windows.Forms.Label();
            this.comboBoxGroupType = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.label5 = new System.Windows.Forms.Label();
            this.labelPartsNo = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxGroup3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxGroup2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxGroup1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.radioButtonNonAggregate = new System.Windows.Forms.RadioButton();
            this.radioButtonAggregate = new System.Windows.Forms.RadioButton();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.valueBoxElOpeRatedCurrent = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxElStartMethod = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxElConstructionSection = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxElOpeMaxCurrent = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxElVoltage = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxElPhase = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxElLoadCapacityVA = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxElLoadCapacityKW = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxElExtraLength = new ValleLia.Forms.Controls.ValueBox();
            this.flatComboBoxUseElLoadCapacityKVA = new ValleLia.Forms.Controls.FlatComboBox();
            this.flatComboBoxUseElLoadCapacityW = new ValleLia.Forms.Controls.FlatComboBox();
            this.checkBoxIsAutoOffsetForElectricWire = new System.Windows.Forms.CheckBox();
            this.checkBoxMoveWithWire = new System.Windows.Forms.CheckBox();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.pictureBoxItem = new System.Windows.Forms.PictureBox();
            this.buttonPartsLoad = new System.Windows.Forms.Button();
            this.textBoxPartsName = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxItemName = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.contextMenuStripDetailSetting = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ToolStripMenuItemSymbolRatio = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemAdjustConnectingPort = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemHideArea = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemSymbolSubScript = new System.Windows.Forms.ToolStripMenuItem();
            this.tabControlPartsItem.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeOther2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeOther)).BeginInit();
            this.groupBoxS.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeSingleTop2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeSingleTop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeBottom2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeBack2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeRight2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeFront2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeTop2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeLeft2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeBack)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeTop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeFront)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeBottom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeRight)).BeginInit();
            this.tabPage3.SuspendLayout();
            this.groupBox6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewChain)).BeginInit();
            this.groupBox5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewProperty)).BeginInit();
            this.tabPage1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabPage5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxItem)).BeginInit();
            this.contextMenuStripDetailSetting.SuspendLayout();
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
            // tabControlPartsItem
            // 
            resources.ApplyResources(this.tabControlPartsItem, "tabControlPartsItem");
            this.tabControlPartsItem.Controls.Add(this.tabPage2);
            this.tabControlPartsItem.Controls.Add(this.tabPage3);
            this.tabControlPartsItem.Controls.Add(this.tabPage1);
            this.tabControlPartsItem.Controls.Add(this.tabPage5);
            this.tabControlPartsItem.Controls.Add(this.tabPage4);
            this.tabControlPartsItem.Name = "tabControlPartsItem";
            this.tabControlPartsItem.SelectedIndex = 0;
            // 
            // tabPage2
            // 
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.BackColor = System.Drawing.Color.White;
            this.tabPage2.Controls.Add(this.checkBoxMoveByRoute);
            this.tabPage2.Controls.Add(this.groupBox3);
            this.tabPage2.Controls.Add(this.groupBoxS);
            this.tabPage2.Controls.Add(this.label8);
            this.tabPage2.Controls.Add(this.label4);
            this.tabPage2.Controls.Add(this.label7);
            this.tabPage2.Controls.Add(this.label2);
            this.tabPage2.Controls.Add(this.labelTypeBack);
            this.tabPage2.Controls.Add(this.pictureTypeBottom2);
            this.tabPage2.Controls.Add(this.labelDateTitle);
            this.tabPage2.Controls.Add(this.labelRevID);
            this.tabPage2.Controls.Add(this.labelID);
            this.tabPage2.Controls.Add(this.pictureTypeBack2);
            this.tabPage2.Controls.Add(this.labelTypeRight);
            this.tabPage2.Controls.Add(this.label1);
            this.tabPage2.Controls.Add(this.labelTypeLeft);
            this.tabPage2.Controls.Add(this.pictureTypeRight2);
            this.tabPage2.Controls.Add(this.pictureTypeFront2);
            this.tabPage2.Controls.Add(this.pictureTypeTop2);
            this.tabPage2.Controls.Add(this.labelLastUpdate);
            this.tabPage2.Controls.Add(this.pictureTypeLeft2);
            this.tabPage2.Controls.Add(this.labelTypeBottom);
            this.tabPage2.Controls.Add(this.labelTypeTop);
            this.tabPage2.Controls.Add(this.labelTypeFront);
            this.tabPage2.Controls.Add(this.buttonTypeRight);
            this.tabPage2.Controls.Add(this.buttonTypeBottom);
            this.tabPage2.Controls.Add(this.buttonTypeBack);
            this.tabPage2.Controls.Add(this.buttonTypeLeft);
            this.tabPage2.Controls.Add(this.buttonTypeFront);
            this.tabPage2.Controls.Add(this.buttonTypeTop);
            this.tabPage2.Controls.Add(this.buttonTypeBackDel);
            this.tabPage2.Controls.Add(this.buttonTypeRightDel);
            this.tabPage2.Controls.Add(this.buttonTypeLeftDel);
            this.tabPage2.Controls.Add(this.buttonTypeBottomDel);
            this.tabPage2.Controls.Add(this.buttonTypeTopDel);
            this.tabPage2.Controls.Add(this.buttonTypeFrontDel);
            this.tabPage2.Controls.Add(this.pictureTypeBack);
            this.tabPage2.Controls.Add(this.pictureTypeLeft);
            this.tabPage2.Controls.Add(this.pictureTypeTop);
            this.tabPage2.Controls.Add(this.pictureTypeFront);
            this.tabPage2.Controls.Add(this.pictureTypeBottom);
            this.tabPage2.Controls.Add(this.pictureTypeRight);
            this.tabPage2.Name = "tabPage2";
            // 
            // checkBoxMoveByRoute
            // 
            resources.ApplyResources(this.checkBoxMoveByRoute, "checkBoxMoveByRoute");
            this.checkBoxMoveByRoute.Name = "checkBoxMoveByRoute";
            this.checkBoxMoveByRoute.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.checkBoxPlaneViewInOther);
            this.groupBox3.Controls.Add(this.labelTypeOther);
            this.groupBox3.Controls.Add(this.pictureTypeOther2);
            this.groupBox3.Controls.Add(this.buttonTypeOther);
            this.groupBox3.Controls.Add(this.buttonTypeOtherDel);
            this.groupBox3.Controls.Add(this.pictureTypeOther);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // checkBoxPlaneViewInOther
            // 
            resources.ApplyResources(this.checkBoxPlaneViewInOther, "checkBoxPlaneViewInOther");
            this.checkBoxPlaneViewInOther.Name = "checkBoxPlaneViewInOther";
            this.checkBoxPlaneViewInOther.UseVisualStyleBackColor = true;
            this.checkBoxPlaneViewInOther.CheckedChanged += new System.EventHandler(this.CheckBoxPlaneViewInOther_CheckedChanged);
            // 
            // labelTypeOther
            // 
            resources.ApplyResources(this.labelTypeOther, "labelTypeOther");
            this.labelTypeOther.Name = "labelTypeOther";
            // 
            // pictureTypeOther2
            // 
            resources.ApplyResources(this.pictureTypeOther2, "pictureTypeOther2");
            this.pictureTypeOther2.Name = "pictureTypeOther2";
            this.pictureTypeOther2.TabStop = false;
            // 
            // buttonTypeOther
            // 
            resources.ApplyResources(this.buttonTypeOther, "buttonTypeOther");
            this.buttonTypeOther.BackColor = System.Drawing.SystemColors.Control;
            this.buttonTypeOther.ButtonImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Add";
            this.buttonTypeOther.FlatStyle = false;
            this.buttonTypeOther.Name = "buttonTypeOther";
            this.buttonTypeOther.ShowImage = true;
            this.buttonTypeOther.ButtonClick += new System.EventHandler(this.buttonTypeOther_Click);
            // 
            // buttonTypeOtherDel
            // 
            resources.ApplyResources(this.buttonTypeOtherDel, "buttonTypeOtherDel");
            this.buttonTypeOtherDel.BackColor = System.Drawing.Color.White;
            this.buttonTypeOtherDel.ButtonImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Delete";
            this.buttonTypeOtherDel.FlatStyle = false;
            this.buttonTypeOtherDel.Name = "buttonTypeOtherDel";
            this.buttonTypeOtherDel.ShowImage = true;
            this.buttonTypeOtherDel.ButtonClick += new System.EventHandler(this.buttonTypeOtherDel_Click);
            // 
            // pictureTypeOther
            // 
            resources.ApplyResources(this.pictureTypeOther, "pictureTypeOther");
            this.pictureTypeOther.BackColor = System.Drawing.Color.White;
            this.pictureTypeOther.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureTypeOther.Name = "pictureTypeOther";
            this.pictureTypeOther.TabStop = false;
            // 
            // groupBoxS
            // 
            resources.ApplyResources(this.groupBoxS, "groupBoxS");
            this.groupBoxS.Controls.Add(this.valueBoxRatioStandard);
            this.groupBoxS.Controls.Add(this.flatButtonDetailSetting);
            this.groupBoxS.Controls.Add(this.checkBoxPlaneViewInSingle);
            this.groupBoxS.Controls.Add(this.radioButtonRealSize);
            this.groupBoxS.Controls.Add(this.radioButtonPaperSize);
            this.groupBoxS.Controls.Add(this.pictureTypeSingleTop2);
            this.groupBoxS.Controls.Add(this.buttonTypeSingleTopDel);
            this.groupBoxS.Controls.Add(this.buttonTypeSingleTop);
            this.groupBoxS.Controls.Add(this.pictureTypeSingleTop);
            this.groupBoxS.Name = "groupBoxS";
            this.groupBoxS.TabStop = false;
            // 
            // valueBoxRatioStandard
            // 
            resources.ApplyResources(this.valueBoxRatioStandard, "valueBoxRatioStandard");
            ((System.Collections.ArrayList)(this.valueBoxRatioStandard.Items)).Add(resources.GetString("valueBoxRatioStandard.Items"));
            ((System.Collections.ArrayList)(this.valueBoxRatioStandard.Items)).Add(resources.GetString("valueBoxRatioStandard.Items1"));
            ((System.Collections.ArrayList)(this.valueBoxRatioStandard.Items)).Add(resources.GetString("valueBoxRatioStandard.Items2"));
            this.valueBoxRatioStandard.Name = "valueBoxRatioStandard";
            this.valueBoxRatioStandard.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.valueBoxRatioStandard.SelectedIndexChanged += new System.EventHandler(this.ValueBoxRatioStandard_SelectedIndexChanged);
            // 
            // flatButtonDetailSetting
            // 
            resources.ApplyResources(this.flatButtonDetailSetting, "flatButtonDetailSetting");
            this.flatButtonDetailSetting.BackColor = System.Drawing.Color.White;
            this.flatButtonDetailSetting.DropDownButton = true;
            this.flatButtonDetailSetting.FlatStyle = false;
            this.flatButtonDetailSetting.Name = "flatButtonDetailSetting";
            this.flatButtonDetailSetting.ButtonClick += new System.EventHandler(this.FlatButtonDetailSetting_ButtonClick);
            // 
            // checkBoxPlaneViewInSingle
            // 
            resources.ApplyResources(this.checkBoxPlaneViewInSingle, "checkBoxPlaneViewInSingle");
            this.checkBoxPlaneViewInSingle.Name = "checkBoxPlaneViewInSingle";
            this.checkBoxPlaneViewInSingle.UseVisualStyleBackColor = true;
            this.checkBoxPlaneViewInSingle.CheckedChanged += new System.EventHandler(this.CheckBoxPlaneViewInSingle_CheckedChanged);
            // 
            // radioButtonRealSize
            // 
            resources.ApplyResources(this.radioButtonRealSize, "radioButtonRealSize");
            this.radioButtonRealSize.Name = "radioButtonRealSize";
            this.radioButtonRealSize.UseVisualStyleBackColor = true;
            this.radioButtonRealSize.CheckedChanged += new System.EventHandler(this.radioButtonRealSize_CheckedChanged);
            // 
            // radioButtonPaperSize
            // 
            resources.ApplyResources(this.radioButtonPaperSize, "radioButtonPaperSize");
            this.radioButtonPaperSize.Name = "radioButtonPaperSize";
            this.radioButtonPaperSize.UseVisualStyleBackColor = true;
            // 
            // pictureTypeSingleTop2
            // 
            resources.ApplyResources(this.pictureTypeSingleTop2, "pictureTypeSingleTop2");
            this.pictureTypeSingleTop2.Name = "pictureTypeSingleTop2";
            this.pictureTypeSingleTop2.TabStop = false;
            // 
            // buttonTypeSingleTopDel
            // 
            resources.ApplyResources(this.buttonTypeSingleTopDel, "buttonTypeSingleTopDel");
            this.buttonTypeSingleTopDel.BackColor = System.Drawing.Color.White;
            this.buttonTypeSingleTopDel.ButtonImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Delete";
            this.buttonTypeSingleTopDel.FlatStyle = false;
            this.buttonTypeSingleTopDel.Name = "buttonTypeSingleTopDel";
            this.buttonTypeSingleTopDel.ShowImage = true;
            this.buttonTypeSingleTopDel.ButtonClick += new System.EventHandler(this.buttonTypeSingleTopDel_Click);
            // 
            // buttonTypeSingleTop
            // 
            resources.ApplyResources(this.buttonTypeSingleTop, "buttonTypeSingleTop");
            this.buttonTypeSingleTop.BackColor = System.Drawing.SystemColors.Control;
            this.buttonTypeSingleTop.ButtonImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Add";
            this.buttonTypeSingleTop.FlatStyle = false;
            this.buttonTypeSingleTop.Name = "buttonTypeSingleTop";
            this.buttonTypeSingleTop.ShowImage = true;
            this.buttonTypeSingleTop.ButtonClick += new System.EventHandler(this.buttonTypeSingleTop_Click);
            // 
            // pictureTypeSingleTop
            // 
            resources.ApplyResources(this.pictureTypeSingleTop, "pictureTypeSingleTop");
            this.pictureTypeSingleTop.BackColor = System.Drawing.Color.White;
            this.pictureTypeSingleTop.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureTypeSingleTop.Name = "pictureTypeSingleTop";
            this.pictureTypeSingleTop.TabStop = false;
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // labelTypeBack
            // 
            resources.ApplyResources(this.labelTypeBack, "labelTypeBack");
            this.labelTypeBack.Name = "labelTypeBack";
            // 
            // pictureTypeBottom2
            // 
            resources.ApplyResources(this.pictureTypeBottom2, "pictureTypeBottom2");
            this.pictureTypeBottom2.Name = "pictureTypeBottom2";
            this.pictureTypeBottom2.TabStop = false;
            // 
            // labelDateTitle
            // 
            resources.ApplyResources(this.labelDateTitle, "labelDateTitle");
            this.labelDateTitle.Name = "labelDateTitle";
            // 
            // labelRevID
            // 
            resources.ApplyResources(this.labelRevID, "labelRevID");
            this.labelRevID.Name = "labelRevID";
            // 
            // labelID
            // 
            resources.ApplyResources(this.labelID, "labelID");
            this.labelID.Name = "labelID";
            // 
            // pictureTypeBack2
            // 
            resources.ApplyResources(this.pictureTypeBack2, "pictureTypeBack2");
            this.pictureTypeBack2.Name = "pictureTypeBack2";
            this.pictureTypeBack2.TabStop = false;
            // 
            // labelTypeRight
            // 
            resources.ApplyResources(this.labelTypeRight, "labelTypeRight");
            this.labelTypeRight.BackColor = System.Drawing.Color.White;
            this.labelTypeRight.Name = "labelTypeRight";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelTypeLeft
            // 
            resources.ApplyResources(this.labelTypeLeft, "labelTypeLeft");
            this.labelTypeLeft.BackColor = System.Drawing.Color.White;
            this.labelTypeLeft.Name = "labelTypeLeft";
            // 
            // pictureTypeRight2
            // 
            resources.ApplyResources(this.pictureTypeRight2, "pictureTypeRight2");
            this.pictureTypeRight2.Name = "pictureTypeRight2";
            this.pictureTypeRight2.TabStop = false;
            // 
            // pictureTypeFront2
            // 
            resources.ApplyResources(this.pictureTypeFront2, "pictureTypeFront2");
            this.pictureTypeFront2.Name = "pictureTypeFront2";
            this.pictureTypeFront2.TabStop = false;
            // 
            // pictureTypeTop2
            // 
            resources.ApplyResources(this.pictureTypeTop2, "pictureTypeTop2");
            this.pictureTypeTop2.Name = "pictureTypeTop2";
            this.pictureTypeTop2.TabStop = false;
            // 
            // labelLastUpdate
            // 
            resources.ApplyResources(this.labelLastUpdate, "labelLastUpdate");
            this.labelLastUpdate.Name = "labelLastUpdate";
            // 
            // pictureTypeLeft2
            // 
            resources.ApplyResources(this.pictureTypeLeft2, "pictureTypeLeft2");
            this.pictureTypeLeft2.Name = "pictureTypeLeft2";
            this.pictureTypeLeft2.TabStop = false;
            // 
            // labelTypeBottom
            // 
            resources.ApplyResources(this.labelTypeBottom, "labelTypeBottom");
            this.labelTypeBottom.BackColor = System.Drawing.Color.White;
            this.labelTypeBottom.Name = "labelTypeBottom";
            // 
            // labelTypeTop
            // 
            resources.ApplyResources(this.labelTypeTop, "labelTypeTop");
            this.labelTypeTop.BackColor = System.Drawing.Color.White;
            this.labelTypeTop.Name = "labelTypeTop";
            // 
            // labelTypeFront
            // 
            resources.ApplyResources(this.labelTypeFront, "labelTypeFront");
            this.labelTypeFront.BackColor = System.Drawing.Color.White;
            this.labelTypeFront.Name = "labelTypeFront";
            // 
            // buttonTypeRight
            // 
            resources.ApplyResources(this.buttonTypeRight, "buttonTypeRight");
            this.buttonTypeRight.BackColor = System.Drawing.SystemColors.Control;
            this.buttonTypeRight.ButtonImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Add";
            this.buttonTypeRight.FlatStyle = false;
            this.buttonTypeRight.Name = "buttonTypeRight";
            this.buttonTypeRight.ShowImage = true;
            this.buttonTypeRight.ButtonClick += new System.EventHandler(this.buttonTypeRight_Click);
            // 
            // buttonTypeBottom
            // 
            resources.ApplyResources(this.buttonTypeBottom, "buttonTypeBottom");
            this.buttonTypeBottom.BackColor = System.Drawing.SystemColors.Control;
            this.buttonTypeBottom.ButtonImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Add";
            this.buttonTypeBottom.FlatStyle = false;
            this.buttonTypeBottom.Name = "buttonTypeBottom";
            this.buttonTypeBottom.ShowImage = true;
            this.buttonTypeBottom.ButtonClick += new System.EventHandler(this.buttonTypeBottom_Click);
            // 
            // buttonTypeBack
            // 
            resources.ApplyResources(this.buttonTypeBack, "buttonTypeBack");
            this.buttonTypeBack.BackColor = System.Drawing.SystemColors.Control;
            this.buttonTypeBack.ButtonImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Add";
            this.buttonTypeBack.FlatStyle = false;
            this.buttonTypeBack.Name = "buttonTypeBack";
            this.buttonTypeBack.ShowImage = true;
            this.buttonTypeBack.ButtonClick += new System.EventHandler(this.buttonTypeBack_Click);
            // 
            // buttonTypeLeft
            // 
            resources.ApplyResources(this.buttonTypeLeft, "buttonTypeLeft");
            this.buttonTypeLeft.BackColor = System.Drawing.SystemColors.Control;
            this.buttonTypeLeft.ButtonImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Add";
            this.buttonTypeLeft.FlatStyle = false;
            this.buttonTypeLeft.Name = "buttonTypeLeft";
            this.buttonTypeLeft.ShowImage = true;
            this.buttonTypeLeft.ButtonClick += new System.EventHandler(this.buttonTypeLeft_Click);
            // 
            // buttonTypeFront
            // 
            resources.ApplyResources(this.buttonTypeFront, "buttonTypeFront");
            this.buttonTypeFront.BackColor = System.Drawing.SystemColors.Control;
            this.buttonTypeFront.ButtonImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Add";
            this.buttonTypeFront.FlatStyle = false;
            this.buttonTypeFront.Name = "buttonTypeFront";
            this.buttonTypeFront.ShowImage = true;
            this.buttonTypeFront.ButtonClick += new System.EventHandler(this.buttonTypeFront_Click);
            // 
            // buttonTypeTop
            // 
            resources.ApplyResources(this.buttonTypeTop, "buttonTypeTop");
            this.buttonTypeTop.BackColor = System.Drawing.SystemColors.Control;
            this.buttonTypeTop.ButtonImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Add";
            this.buttonTypeTop.FlatStyle = false;
            this.buttonTypeTop.Name = "buttonTypeTop";
            this.buttonTypeTop.ShowImage = true;
            this.buttonTypeTop.ButtonClick += new System.EventHandler(this.buttonTypeTop_Click);
            // 
            // buttonTypeBackDel
            // 
            resources.ApplyResources(this.buttonTypeBackDel, "buttonTypeBackDel");
            this.buttonTypeBackDel.BackColor = System.Drawing.Color.White;
            this.buttonTypeBackDel.ButtonImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Delete";
            this.buttonTypeBackDel.FlatStyle = false;
            this.buttonTypeBackDel.Name = "buttonTypeBackDel";
            this.buttonTypeBackDel.ShowImage = true;
            this.buttonTypeBackDel.ButtonClick += new System.EventHandler(this.buttonTypeBackDel_Click);
            // 
            // buttonTypeRightDel
            // 
            resources.ApplyResources(this.buttonTypeRightDel, "buttonTypeRightDel");
            this.buttonTypeRightDel.BackColor = System.Drawing.Color.White;
            this.buttonTypeRightDel.ButtonImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Delete";
            this.buttonTypeRightDel.FlatStyle = false;
            this.buttonTypeRightDel.Name = "buttonTypeRightDel";
            this.buttonTypeRightDel.ShowImage = true;
            this.buttonTypeRightDel.ButtonClick += new System.EventHandler(this.buttonTypeRightDel_Click);
            // 
            // buttonTypeLeftDel
            // 
            resources.ApplyResources(this.buttonTypeLeftDel, "buttonTypeLeftDel");
            this.buttonTypeLeftDel.BackColor = System.Drawing.Color.White;
            this.buttonTypeLeftDel.ButtonImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Delete";
            this.buttonTypeLeftDel.FlatStyle = false;
            this.buttonTypeLeftDel.Name = "buttonTypeLeftDel";
            this.buttonTypeLeftDel.ShowImage = true;
            this.buttonTypeLeftDel.ButtonClick += new System.EventHandler(this.buttonTypeLeftDel_Click);
            // 
            // buttonTypeBottomDel
            // 
            resources.ApplyResources(this.buttonTypeBottomDel, "buttonTypeBottomDel");
            this.buttonTypeBottomDel.BackColor = System.Drawing.Color.White;
            this.buttonTypeBottomDel.ButtonImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Delete";
            this.buttonTypeBottomDel.FlatStyle = false;
            this.buttonTypeBottomDel.Name = "buttonTypeBottomDel";
            this.buttonTypeBottomDel.ShowImage = true;
            this.buttonTypeBottomDel.ButtonClick += new System.EventHandler(this.buttonTypeBottomDel_Click);
            // 
            // buttonTypeTopDel
            // 
            resources.ApplyResources(this.buttonTypeTopDel, "buttonTypeTopDel");
            this.buttonTypeTopDel.BackColor = System.Drawing.Color.White;
            this.buttonTypeTopDel.ButtonImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Delete";
            this.buttonTypeTopDel.FlatStyle = false;
            this.buttonTypeTopDel.Name = "buttonTypeTopDel";
            this.buttonTypeTopDel.ShowImage = true;
            this.buttonTypeTopDel.ButtonClick += new System.EventHandler(this.buttonTypeTopDel_Click);
            // 
            // buttonTypeFrontDel
            // 
            resources.ApplyResources(this.buttonTypeFrontDel, "buttonTypeFrontDel");
            this.buttonTypeFrontDel.BackColor = System.Drawing.Color.White;
            this.buttonTypeFrontDel.ButtonImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Delete";
            this.buttonTypeFrontDel.FlatStyle = false;
            this.buttonTypeFrontDel.Name = "buttonTypeFrontDel";
            this.buttonTypeFrontDel.ShowImage = true;
            this.buttonTypeFrontDel.ButtonClick += new System.EventHandler(this.buttonTypeFrontDel_Click);
            // 
            // pictureTypeBack
            // 
            resources.ApplyResources(this.pictureTypeBack, "pictureTypeBack");
            this.pictureTypeBack.BackColor = System.Drawing.Color.White;
            this.pictureTypeBack.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureTypeBack.Name = "pictureTypeBack";
            this.pictureTypeBack.TabStop = false;
            // 
            // pictureTypeLeft
            // 
            resources.ApplyResources(this.pictureTypeLeft, "pictureTypeLeft");
            this.pictureTypeLeft.BackColor = System.Drawing.Color.White;
            this.pictureTypeLeft.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureTypeLeft.Name = "pictureTypeLeft";
            this.pictureTypeLeft.TabStop = false;
            // 
            // pictureTypeTop
            // 
            resources.ApplyResources(this.pictureTypeTop, "pictureTypeTop");
            this.pictureTypeTop.BackColor = System.Drawing.Color.White;
            this.pictureTypeTop.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureTypeTop.Name = "pictureTypeTop";
            this.pictureTypeTop.TabStop = false;
            // 
            // pictureTypeFront
            // 
            resources.ApplyResources(this.pictureTypeFront, "pictureTypeFront");
            this.pictureTypeFront.BackColor = System.Drawing.Color.White;
            this.pictureTypeFront.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureTypeFront.Name = "pictureTypeFront";
            this.pictureTypeFront.TabStop = false;
            // 
            // pictureTypeBottom
            // 
            resources.ApplyResources(this.pictureTypeBottom, "pictureTypeBottom");
            this.pictureTypeBottom.BackColor = System.Drawing.Color.White;
            this.pictureTypeBottom.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureTypeBottom.Name = "pictureTypeBottom";
            this.pictureTypeBottom.TabStop = false;
            // 
            // pictureTypeRight
            // 
            resources.ApplyResources(this.pictureTypeRight, "pictureTypeRight");
            this.pictureTypeRight.BackColor = System.Drawing.Color.White;
            this.pictureTypeRight.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureTypeRight.Name = "pictureTypeRight";
            this.pictureTypeRight.TabStop = false;
            // 
            // tabPage3
            // 
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.BackColor = System.Drawing.Color.White;
            this.tabPage3.Controls.Add(this.groupBox6);
            this.tabPage3.Controls.Add(this.groupBox5);
            this.tabPage3.Name = "tabPage3";
            // 
            // groupBox6
            // 
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Controls.Add(this.buttonChainDown);
            this.groupBox6.Controls.Add(this.buttonChainUp);
            this.groupBox6.Controls.Add(this.buttonChainEdit);
            this.groupBox6.Controls.Add(this.dataGridViewChain);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
            // 
            // buttonChainDown
            // 
            resources.ApplyResources(this.buttonChainDown, "buttonChainDown");
            this.buttonChainDown.ButtonImageKey = "ArrowDown";
            this.buttonChainDown.FlatStyle = false;
            this.buttonChainDown.Name = "buttonChainDown";
            this.buttonChainDown.ShowImage = true;
            this.buttonChainDown.ShowText = false;
            this.buttonChainDown.ButtonClick += new System.EventHandler(this.buttonChainDown_ButtonClick);
            // 
            // buttonChainUp
            // 
            resources.ApplyResources(this.buttonChainUp, "buttonChainUp");
            this.buttonChainUp.ButtonImageKey = "ArrowUp";
            this.buttonChainUp.FlatStyle = false;
            this.buttonChainUp.Name = "buttonChainUp";
            this.buttonChainUp.ShowImage = true;
            this.buttonChainUp.ShowText = false;
            this.buttonChainUp.ButtonClick += new System.EventHandler(this.buttonChainUp_ButtonClick);
            // 
            // buttonChainEdit
            // 
            resources.ApplyResources(this.buttonChainEdit, "buttonChainEdit");
            this.buttonChainEdit.Name = "buttonChainEdit";
            this.buttonChainEdit.UseVisualStyleBackColor = true;
            this.buttonChainEdit.Click += new System.EventHandler(this.buttonChainEdit_Click);
            // 
            // dataGridViewChain
            // 
            resources.ApplyResources(this.dataGridViewChain, "dataGridViewChain");
            this.dataGridViewChain.AllowUserToAddRows = false;
            this.dataGridViewChain.AllowUserToDeleteRows = false;
            this.dataGridViewChain.AllowUserToResizeRows = false;
            this.dataGridViewChain.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewChain.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewChain.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnChainID,
            this.columnChainName,
            this.columnChainSize,
            this.columnChainFlow});
            this.dataGridViewChain.DisplayDisabled = false;
            this.dataGridViewChain.MultiSelect = false;
            this.dataGridViewChain.Name = "dataGridViewChain";
            this.dataGridViewChain.RowHeadersVisible = false;
            this.dataGridViewChain.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.dataGridViewChain.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewChain.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewChain_CellDoubleClick);
            this.dataGridViewChain.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewChain_CellEndEdit);
            this.dataGridViewChain.CellParsing += new System.Windows.Forms.DataGridViewCellParsingEventHandler(this.dataGridViewChain_CellParsing);
            this.dataGridViewChain.SelectionChanged += new System.EventHandler(this.dataGridViewChain_SelectionChanged);
            // 
            // columnChainID
            // 
            resources.ApplyResources(this.columnChainID, "columnChainID");
            this.columnChainID.Name = "columnChainID";
            // 
            // columnChainName
            // 
            this.columnChainName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.columnChainName.FillWeight = 150F;
            resources.ApplyResources(this.columnChainName, "columnChainName");
            this.columnChainName.Name = "columnChainName";
            this.columnChainName.ReadOnly = true;
            this.columnChainName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // columnChainSize
            // 
            this.columnChainSize.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.columnChainSize, "columnChainSize");
            this.columnChainSize.Name = "columnChainSize";
            this.columnChainSize.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // columnChainFlow
            // 
            this.columnChainFlow.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.columnChainFlow, "columnChainFlow");
            this.columnChainFlow.Name = "columnChainFlow";
            this.columnChainFlow.ReadOnly = true;
            this.columnChainFlow.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.columnChainFlow.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // groupBox5
            // 
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Controls.Add(this.buttonPropertyDown);
            this.groupBox5.Controls.Add(this.buttonPropertyUp);
            this.groupBox5.Controls.Add(this.buttonPropertyAdd);
            this.groupBox5.Controls.Add(this.dataGridViewProperty);
            this.groupBox5.Controls.Add(this.textBoxPartsCode);
            this.groupBox5.Controls.Add(this.buttonPropertyEdit);
            this.groupBox5.Controls.Add(this.buttonPropertyDelete);
            this.groupBox5.Controls.Add(this.valueBoxStem);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // buttonPropertyDown
            // 
            resources.ApplyResources(this.buttonPropertyDown, "buttonPropertyDown");
            this.buttonPropertyDown.ButtonImageKey = "ArrowDown";
            this.buttonPropertyDown.FlatStyle = false;
            this.buttonPropertyDown.Name = "buttonPropertyDown";
            this.buttonPropertyDown.ShowImage = true;
            this.buttonPropertyDown.ShowText = false;
            // 
            // buttonPropertyUp
            // 
            resources.ApplyResources(this.buttonPropertyUp, "buttonPropertyUp");
            this.buttonPropertyUp.ButtonImageKey = "ArrowUp";
            this.buttonPropertyUp.FlatStyle = false;
            this.buttonPropertyUp.Name = "buttonPropertyUp";
            this.buttonPropertyUp.ShowImage = true;
            this.buttonPropertyUp.ShowText = false;
            // 
            // buttonPropertyAdd
            // 
            resources.ApplyResources(this.buttonPropertyAdd, "buttonPropertyAdd");
            this.buttonPropertyAdd.Name = "buttonPropertyAdd";
            this.buttonPropertyAdd.UseVisualStyleBackColor = true;
            this.buttonPropertyAdd.Click += new System.EventHandler(this.buttonPropertyAdd_Click);
            // 
            // dataGridViewProperty
            // 
            resources.ApplyResources(this.dataGridViewProperty, "dataGridViewProperty");
            this.dataGridViewProperty.AllowDrop = true;
            this.dataGridViewProperty.AllowUserToAddRows = false;
            this.dataGridViewProperty.AllowUserToDeleteRows = false;
            this.dataGridViewProperty.AllowUserToResizeRows = false;
            this.dataGridViewProperty.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewProperty.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewProperty.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnPropertyName,
            this.columnPropertyValue,
            this.columnPropertyStem});
            this.dataGridViewProperty.DisplayDisabled = false;
            this.dataGridViewProperty.EnabledRowsMoveInsertByDragDrop = true;
            this.dataGridViewProperty.MultiSelect = false;
            this.dataGridViewProperty.Name = "dataGridViewProperty";
            this.dataGridViewProperty.RowHeadersVisible = false;
            this.dataGridViewProperty.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.dataGridViewProperty.RowsDownButton = this.buttonPropertyDown;
            this.dataGridViewProperty.RowsUpButton = this.buttonPropertyUp;
            this.dataGridViewProperty.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewProperty.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewProperty_CellDoubleClick);
            this.dataGridViewProperty.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewProperty_CellEndEdit);
            this.dataGridViewProperty.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridViewProperty_CellMouseClick);
            this.dataGridViewProperty.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewProperty_CellMouseLeave);
            this.dataGridViewProperty.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridViewProperty_CellMouseMove);
            this.dataGridViewProperty.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.DataGridViewProperty_CellPainting);
            this.dataGridViewProperty.SelectionChanged += new System.EventHandler(this.dataGridViewProperty_SelectionChanged);
            // 
            // columnPropertyName
            // 
            this.columnPropertyName.FillWeight = 30F;
            resources.ApplyResources(this.columnPropertyName, "columnPropertyName");
            this.columnPropertyName.Name = "columnPropertyName";
            this.columnPropertyName.ReadOnly = true;
            this.columnPropertyName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // columnPropertyValue
            // 
            this.columnPropertyValue.FillWeight = 30F;
            resources.ApplyResources(this.columnPropertyValue, "columnPropertyValue");
            this.columnPropertyValue.Name = "columnPropertyValue";
            this.columnPropertyValue.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // columnPropertyStem
            // 
            this.columnPropertyStem.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.columnPropertyStem, "columnPropertyStem");
            this.columnPropertyStem.Name = "columnPropertyStem";
            this.columnPropertyStem.ReadOnly = true;
            this.columnPropertyStem.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // textBoxPartsCode
            // 
            resources.ApplyResources(this.textBoxPartsCode, "textBoxPartsCode");
            this.textBoxPartsCode.MaxLength = 32766;
            this.textBoxPartsCode.Name = "textBoxPartsCode";
            // 
            // buttonPropertyEdit
            // 
            resources.ApplyResources(this.buttonPropertyEdit, "buttonPropertyEdit");
            this.buttonPropertyEdit.Name = "buttonPropertyEdit";
            this.buttonPropertyEdit.UseVisualStyleBackColor = true;
            this.buttonPropertyEdit.Click += new System.EventHandler(this.buttonPropertyEdit_Click);
            // 
            // buttonPropertyDelete
            // 
            resources.ApplyResources(this.buttonPropertyDelete, "buttonPropertyDelete");
            this.buttonPropertyDelete.Name = "buttonPropertyDelete";
            this.buttonPropertyDelete.UseVisualStyleBackColor = true;
            this.buttonPropertyDelete.Click += new System.EventHandler(this.buttonPropertyDelete_Click);
            // 
            // valueBoxStem
            // 
            resources.ApplyResources(this.valueBoxStem, "valueBoxStem");
            this.valueBoxStem.Name = "valueBoxStem";
            this.valueBoxStem.OwnerDrawItem = true;
            this.valueBoxStem.OwnerDropDown = true;
            this.valueBoxStem.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.valueBoxStem.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ValueBoxStem_DrawItem);
            this.valueBoxStem.PrevItem += new System.EventHandler(this.ValueBoxStem_PrevItem);
            this.valueBoxStem.NextItem += new System.EventHandler(this.ValueBoxStem_NextItem);
            this.valueBoxStem.DropDown += new System.EventHandler(this.ValueBoxStem_DropDown);
            // 
            // tabPage1
            // 
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.BackColor = System.Drawing.Color.White;
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Controls.Add(this.groupBox2);
            this.tabPage1.Name = "tabPage1";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.labelEntityType4);
            this.groupBox1.Controls.Add(this.labelEntityType4Title);
            this.groupBox1.Controls.Add(this.valueBoxEntityClass4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // labelEntityType4
            // 
            resources.ApplyResources(this.labelEntityType4, "labelEntityType4");
            this.labelEntityType4.Name = "labelEntityType4";
            // 
            // labelEntityType4Title
            // 
            resources.ApplyResources(this.labelEntityType4Title, "labelEntityType4Title");
            this.labelEntityType4Title.Name = "labelEntityType4Title";
            // 
            // valueBoxEntityClass4
            // 
            resources.ApplyResources(this.valueBoxEntityClass4, "valueBoxEntityClass4");
            this.valueBoxEntityClass4.Name = "valueBoxEntityClass4";
            this.valueBoxEntityClass4.OwnerDropDown = true;
            this.valueBoxEntityClass4.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.valueBoxEntityClass4.DropDown += new System.EventHandler(this.ValueBoxEntityClass4_DropDown);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.helpIcon1);
            this.groupBox2.Controls.Add(this.labelPartsName);
            this.groupBox2.Controls.Add(this.comboBoxGroupType);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.labelPartsNo);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.comboBoxGroup3);
            this.groupBox2.Controls.Add(this.comboBoxGroup2);
            this.groupBox2.Controls.Add(this.comboBoxGroup1);
            this.groupBox2.Controls.Add(this.radioButtonNonAggregate);
            this.groupBox2.Controls.Add(this.radioButtonAggregate);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // helpIcon1
            // 
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "UserPartsCreateAggregateGroup";
            // 
            // labelPartsName
            // 
            resources.ApplyResources(this.labelPartsName, "labelPartsName");
            this.labelPartsName.AutoEllipsis = true;
            this.labelPartsName.Name = "labelPartsName";
            // 
            // comboBoxGroupType
            // 
            resources.ApplyResources(this.comboBoxGroupType, "comboBoxGroupType");
            this.comboBoxGroupType.MaxLength = 32766;
            this.comboBoxGroupType.Name = "comboBoxGroupType";
            this.comboBoxGroupType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxGroupType.SelectedIndexChanged += new System.EventHandler(this.comboBoxGroupType_SelectedIndexChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // labelPartsNo
            // 
            resources.ApplyResources(this.labelPartsNo, "labelPartsNo");
            this.labelPartsNo.AutoEllipsis = true;
            this.labelPartsNo.Name = "labelPartsNo";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // comboBoxGroup3
            // 
            resources.ApplyResources(this.comboBoxGroup3, "comboBoxGroup3");
            this.comboBoxGroup3.MaxLength = 32766;
            this.comboBoxGroup3.Name = "comboBoxGroup3";
            this.comboBoxGroup3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            // 
            // comboBoxGroup2
            // 
            resources.ApplyResources(this.comboBoxGroup2, "comboBoxGroup2");
            this.comboBoxGroup2.MaxLength = 32766;
            this.comboBoxGroup2.Name = "comboBoxGroup2";
            this.comboBoxGroup2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            // 
            // comboBoxGroup1
            // 
            resources.ApplyResources(this.comboBoxGroup1, "comboBoxGroup1");
            this.comboBoxGroup1.MaxLength = 32766;
            this.comboBoxGroup1.Name = "comboBoxGroup1";
            this.comboBoxGroup1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            // 
            // radioButtonNonAggregate
            // 
            resources.ApplyResources(this.radioButtonNonAggregate, "radioButtonNonAggregate");
            this.radioButtonNonAggregate.Name = "radioButtonNonAggregate";
            this.radioButtonNonAggregate.UseVisualStyleBackColor = true;
            this.radioButtonNonAggregate.CheckedChanged += new System.EventHandler(this.radioButtonAggregate_CheckedChanged);
            // 
            // radioButtonAggregate
            // 
            resources.ApplyResources(this.radioButtonAggregate, "radioButtonAggregate");
            this.radioButtonAggregate.Checked = true;
            this.radioButtonAggregate.Name = "radioButtonAggregate";
            this.radioButtonAggregate.TabStop = true;
            this.radioButtonAggregate.UseVisualStyleBackColor = true;
            this.radioButtonAggregate.CheckedChanged += new System.EventHandler(this.radioButtonAggregate_CheckedChanged);
            // 
            // tabPage5
            // 
            resources.ApplyResources(this.tabPage5, "tabPage5");
            this.tabPage5.Controls.Add(this.valueBoxElOpeRatedCurrent);
            this.tabPage5.Controls.Add(this.valueBoxElStartMethod);
            this.tabPage5.Controls.Add(this.valueBoxElConstructionSection);
            this.tabPage5.Controls.Add(this.valueBoxElOpeMaxCurrent);
            this.tabPage5.Controls.Add(this.valueBoxElVoltage);
            this.tabPage5.Controls.Add(this.valueBoxElPhase);
            this.tabPage5.Controls.Add(this.valueBoxElLoadCapacityVA);
            this.tabPage5.Controls.Add(this.valueBoxElLoadCapacityKW);
            this.tabPage5.Controls.Add(this.valueBoxElExtraLength);
            this.tabPage5.Controls.Add(this.flatComboBoxUseElLoadCapacityKVA);
            this.tabPage5.Controls.Add(this.flatComboBoxUseElLoadCapacityW);
            this.tabPage5.Controls.Add(this.checkBoxIsAutoOffsetForElectricWire);
            this.tabPage5.Controls.Add(this.checkBoxMoveWithWire);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // valueBoxElOpeRatedCurrent
            // 
            resources.ApplyResources(this.valueBoxElOpeRatedCurrent, "valueBoxElOpeRatedCurrent");
            this.valueBoxElOpeRatedCurrent.Name = "valueBoxElOpeRatedCurrent";
            this.valueBoxElOpeRatedCurrent.OwnerDropDown = true;
            this.valueBoxElOpeRatedCurrent.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
            this.valueBoxElOpeRatedCurrent.ValueChanged += new System.EventHandler(this.ValueBoxElOpeRatedCurrent_ValueChanged);
            // 
            // valueBoxElStartMethod
            // 
            resources.ApplyResources(this.valueBoxElStartMethod, "valueBoxElStartMethod");
            this.valueBoxElStartMethod.Name = "valueBoxElStartMethod";
            this.valueBoxElStartMethod.OwnerDropDown = true;
            this.valueBoxElStartMethod.ValueChanged += new System.EventHandler(this.ValueBoxElStartMethod_ValueChanged);
            // 
            // valueBoxElConstructionSection
            // 
            resources.ApplyResources(this.valueBoxElConstructionSection, "valueBoxElConstructionSection");
            this.valueBoxElConstructionSection.Name = "valueBoxElConstructionSection";
            this.valueBoxElConstructionSection.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            // 
            // valueBoxElOpeMaxCurrent
            // 
            resources.ApplyResources(this.valueBoxElOpeMaxCurrent, "valueBoxElOpeMaxCurrent");
            this.valueBoxElOpeMaxCurrent.Name = "valueBoxElOpeMaxCurrent";
            this.valueBoxElOpeMaxCurrent.OwnerDropDown = true;
            this.valueBoxElOpeMaxCurrent.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
            this.valueBoxElOpeMaxCurrent.ValueChanged += new System.EventHandler(this.ValueBoxElOpeMaxCurrent_ValueChanged);
            // 
            // valueBoxElVoltage
            // 
            resources.ApplyResources(this.valueBoxElVoltage, "valueBoxElVoltage");
            this.valueBoxElVoltage.Name = "valueBoxElVoltage";
            this.valueBoxElVoltage.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.valueBoxElVoltage.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
            this.valueBoxElVoltage.ValueChanged += new System.EventHandler(this.ValueBoxElVoltage_ValueChanged);
            // 
            // valueBoxElPhase
            // 
            resources.ApplyResources(this.valueBoxElPhase, "valueBoxElPhase");
            this.valueBoxElPhase.Name = "valueBoxElPhase";
            this.valueBoxElPhase.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.valueBoxElPhase.ValueChanged += new System.EventHandler(this.ValueBoxElPhase_ValueChanged);
            // 
            // valueBoxElLoadCapacityVA
            // 
            resources.ApplyResources(this.valueBoxElLoadCapacityVA, "valueBoxElLoadCapacityVA");
            this.valueBoxElLoadCapacityVA.Name = "valueBoxElLoadCapacityVA";
            this.valueBoxElLoadCapacityVA.OwnerDropDown = true;
            this.valueBoxElLoadCapacityVA.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
            this.valueBoxElLoadCapacityVA.ValueChanged += new System.EventHandler(this.ValueBoxElLoadCapacityVA_ValueChanged);
            // 
            // valueBoxElLoadCapacityKW
            // 
            resources.ApplyResources(this.valueBoxElLoadCapacityKW, "valueBoxElLoadCapacityKW");
            this.valueBoxElLoadCapacityKW.Name = "valueBoxElLoadCapacityKW";
            this.valueBoxElLoadCapacityKW.OwnerDropDown = true;
            this.valueBoxElLoadCapacityKW.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
            this.valueBoxElLoadCapacityKW.ValueChanged += new System.EventHandler(this.ValueBoxElLoadCapacityKW_ValueChanged);
            // 
            // valueBoxElExtraLength
            // 
            resources.ApplyResources(this.valueBoxElExtraLength, "valueBoxElExtraLength");
            this.valueBoxElExtraLength.Name = "valueBoxElExtraLength";
            this.valueBoxElExtraLength.OwnerDropDown = true;
            this.valueBoxElExtraLength.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
            // 
            // flatComboBoxUseElLoadCapacityKVA
            // 
            resources.ApplyResources(this.flatComboBoxUseElLoadCapacityKVA, "flatComboBoxUseElLoadCapacityKVA");
            this.flatComboBoxUseElLoadCapacityKVA.ItemImageKeyArray = new string[0];
            this.flatComboBoxUseElLoadCapacityKVA.ItemWidth = 60;
            this.flatComboBoxUseElLoadCapacityKVA.Name = "flatComboBoxUseElLoadCapacityKVA";
            this.flatComboBoxUseElLoadCapacityKVA.Selected = 0;
            this.flatComboBoxUseElLoadCapacityKVA.SelectedChanged += new System.EventHandler(this.FlatComboBoxUseElLoadCapacityKVA_SelectedChanged);
            // 
            // flatComboBoxUseElLoadCapacityW
            // 
            resources.ApplyResources(this.flatComboBoxUseElLoadCapacityW, "flatComboBoxUseElLoadCapacityW");
            this.flatComboBoxUseElLoadCapacityW.ItemImageKeyArray = new string[0];
            this.flatComboBoxUseElLoadCapacityW.ItemWidth = 60;
            this.flatComboBoxUseElLoadCapacityW.Name = "flatComboBoxUseElLoadCapacityW";
            this.flatComboBoxUseElLoadCapacityW.Selected = 1;
            this.flatComboBoxUseElLoadCapacityW.SelectedChanged += new System.EventHandler(this.FlatComboBoxUseElLoadCapacityW_SelectedChanged);
            // 
            // checkBoxIsAutoOffsetForElectricWire
            // 
            resources.ApplyResources(this.checkBoxIsAutoOffsetForElectricWire, "checkBoxIsAutoOffsetForElectricWire");
            this.checkBoxIsAutoOffsetForElectricWire.Name = "checkBoxIsAutoOffsetForElectricWire";
            this.checkBoxIsAutoOffsetForElectricWire.UseVisualStyleBackColor = true;
            // 
            // checkBoxMoveWithWire
            // 
            resources.ApplyResources(this.checkBoxMoveWithWire, "checkBoxMoveWithWire");
            this.checkBoxMoveWithWire.Name = "checkBoxMoveWithWire";
            this.checkBoxMoveWithWire.UseVisualStyleBackColor = true;
            // 
            // tabPage4
            // 
            resources.ApplyResources(this.tabPage4, "tabPage4");
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // pictureBoxItem
            // 
            resources.ApplyResources(this.pictureBoxItem, "pictureBoxItem");
            this.pictureBoxItem.Name = "pictureBoxItem";
            this.pictureBoxItem.TabStop = false;
            // 
            // buttonPartsLoad
            // 
            resources.ApplyResources(this.buttonPartsLoad, "buttonPartsLoad");
            this.buttonPartsLoad.Name = "buttonPartsLoad";
            this.buttonPartsLoad.UseVisualStyleBackColor = true;
            this.buttonPartsLoad.Click += new System.EventHandler(this.buttonPartsLoad_Click);
            // 
            // textBoxPartsName
            // 
            resources.ApplyResources(this.textBoxPartsName, "textBoxPartsName");
            this.textBoxPartsName.MaxLength = 32766;
            this.textBoxPartsName.Name = "textBoxPartsName";
            this.textBoxPartsName.TextChanged += new System.EventHandler(this.textBoxPartsName_TextChanged);
            // 
            // textBoxItemName
            // 
            resources.ApplyResources(this.textBoxItemName, "textBoxItemName");
            this.textBoxItemName.MaxLength = 32766;
            this.textBoxItemName.Name = "textBoxItemName";
            this.textBoxItemName.TextChanged += new System.EventHandler(this.textBoxItemName_TextChanged);
            // 
            // contextMenuStripDetailSetting
            // 
            resources.ApplyResources(this.contextMenuStripDetailSetting, "contextMenuStripDetailSetting");
            this.contextMenuStripDetailSetting.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStripDetailSetting.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemSymbolRatio,
            this.ToolStripMenuItemAdjustConnectingPort,
            this.ToolStripMenuItemHideArea,
            this.ToolStripMenuItemSymbolSubScript});
            this.contextMenuStripDetailSetting.Name = "contextMenuStripHideArea";
            // 
            // ToolStripMenuItemSymbolRatio
            // 
            resources.ApplyResources(this.ToolStripMenuItemSymbolRatio, "ToolStripMenuItemSymbolRatio");
            this.ToolStripMenuItemSymbolRatio.Name = "ToolStripMenuItemSymbolRatio";
            this.ToolStripMenuItemSymbolRatio.Click += new System.EventHandler(this.ToolStripMenuItemSymbolRatio_Click);
            // 
            // ToolStripMenuItemAdjustConnectingPort
            // 
            resources.ApplyResources(this.ToolStripMenuItemAdjustConnectingPort, "ToolStripMenuItemAdjustConnectingPort");
            this.ToolStripMenuItemAdjustConnectingPort.Name = "ToolStripMenuItemAdjustConnectingPort";
            this.ToolStripMenuItemAdjustConnectingPort.Click += new System.EventHandler(this.ToolStripMenuItemAdjustConnectingPort_Click);
            // 
            // ToolStripMenuItemHideArea
            // 
            resources.ApplyResources(this.ToolStripMenuItemHideArea, "ToolStripMenuItemHideArea");
            this.ToolStripMenuItemHideArea.Name = "ToolStripMenuItemHideArea";
            this.ToolStripMenuItemHideArea.Click += new System.EventHandler(this.ToolStripMenuItemHideArea_Click);
            // 
            // ToolStripMenuItemSymbolSubScript
            // 
            resources.ApplyResources(this.ToolStripMenuItemSymbolSubScript, "ToolStripMenuItemSymbolSubScript");
            this.ToolStripMenuItemSymbolSubScript.Name = "ToolStripMenuItemSymbolSubScript";
            this.ToolStripMenuItemSymbolSubScript.Click += new System.EventHandler(this.ToolStripMenuItemSymbolSubScript_Click);
            // 
            // UserPartsCreateItemDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonPartsLoad);
            this.Controls.Add(this.pictureBoxItem);
            this.Controls.Add(this.textBoxPartsName);
            this.Controls.Add(this.textBoxItemName);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.tabControlPartsItem);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserPartsCreateItemDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UserPartsCreateItemDialog_FormClosing);
            this.Shown += new System.EventHandler(this.UserPartsCreateItemDialog_Shown);
            this.tabControlPartsItem.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeOther2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeOther)).EndInit();
            this.groupBoxS.ResumeLayout(false);
            this.groupBoxS.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeSingleTop2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeSingleTop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeBottom2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeBack2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeRight2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeFront2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeTop2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeLeft2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeBack)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeTop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeFront)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeBottom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTypeRight)).EndInit();
            this.tabPage3.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewChain)).EndInit();
            this.groupBox5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewProperty)).EndInit();
            this.tabPage1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tabPage5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxItem)).EndInit();
            this.contextMenuStripDetailSetting.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
