/*
 * Shows the size controls for the selected facility item and writes the user's choices back to a
 * SizeChangePanel and a SelectFacilityModePanel. The constructor builds the controls, fills the
 * base-height list and calls InitParam, which picks one of three layouts: a list of refrigerant
 * pipe sizes (panel2), a list of fixed busduct sizes, or free entry of up to three sizes (both on
 * panel1). The bStarted flag is set only at the end of InitParam, so the change handlers ignore
 * the values filled in during setup. After that, every edit is pushed straight into the shared
 * panels. Enter moves focus through the size boxes and then issues the "Cmd.Operation.Enter"
 * command, and several buttons close the hosting form or raise events for subscribers.
 */
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// サイズ変更するＵＩが選択された時の表示
    /// </summary>
    public class SizeChangeContextPanel : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// The three ComboBoxWithUnit boxes map to SizePanel.Size1, Size2 and Size3 in that order.
        /// panel1 holds the size entry and busduct controls, and panel2 holds the refrigerant pipe
        /// list.
        /// </summary>
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSize1;
        private System.Windows.Forms.Label label2;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSize2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox checkBoxSelectedOnly;
        private System.Windows.Forms.Label label1;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSize3;
        private ValleLia.Forms.Controls.FlatButton flatButton1;
        private ValleLia.Forms.Controls.FlatButton ductulatorButton;
        private System.Windows.Forms.Panel panel2;
        private ValleLia.Forms.Controls.FlatButton refrigerantPipeSizeflatButton;
        private System.Windows.Forms.Label label4;
        private ValleLia.Forms.Controls.ComboBoxWithUnit sizeRefrigerantPipeComboBox;
        private System.Windows.Forms.Panel panel1;
        private ValleLia.Forms.Controls.FlatButton flatButtonCalc;
        private ValleLia.Forms.Controls.ValueBox baseComboBox;
        private ValleLia.Forms.Controls.ValueBox sizeBusductCombobox;
        private ValleLia.Forms.Controls.FlatButton flatButtonRouteDivide;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// False until InitParam finishes. Each change handler checks this flag, so that setting
        /// the initial Text, SelectedIndex and Checked values does not write back into sizePanel or
        /// fmodePanel.
        /// </summary>
        private bool bStarted;
        /// <summary>
        /// The shared size model: its sizes are read to fill the controls, and each user edit is
        /// written back to it.
        /// </summary>
        private SizeChangePanel sizePanel;
        /// <summary>
        /// Source of the refrigerant size entries listed in sizeRefrigerantPipeComboBox. It is read
        /// by index from 0 up to Count - 1.
        /// </summary>
        private Tools.RefrigerantSizeSetting refrigerantSizeSetting;

        /// <summary>
        /// A list entry that pairs a display name with refrigerant sizes. ToString supplies the
        /// text the combo box shows, and a null SizeInfo marks the entry for an undecided size.
        /// </summary>
        class RefrigerantSizeSettingItem
        {
            public string Name;
            public Tools.RefrigerantSizeInfo SizeInfo;

            public override string ToString()
            {
                return this.Name;
            }
        }

        /// <summary>
        /// A list entry for sizeBusductCombobox. It shows the busduct size name and carries the
        /// full size info, which is handed to sizePanel when the entry is selected.
        /// </summary>
        class BusductSizeSettingItem
        {
            public Tools.BusductSizeInfo sizeInfo;
            public override string ToString()
            {
                string name;
                name = sizeInfo.Name;
                return name;
            }
        }

        /// <summary>
        /// Holds the ExpandEntity flag that checkBoxSelectedOnly mirrors.
        /// </summary>
        SelectFacilityModePanel fmodePanel;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="panel"></param>
        public SizeChangeContextPanel(SizeChangePanel panel,SelectFacilityModePanel panel1,[MarshalAs(UnmanagedType.U1)] bool isUsedRefrigerantSize,Tools.RefrigerantSizeSetting setting)
        {
            // Stays false unless every setup step finishes, so the finally block can release the
            // partly built control. The exception still propagates to the caller.
            bool constructed = false;
            checked
            {
                try
                {
                    // 設計ツールのUIを構築
                    InitializeComponent();
                    ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                    ValleLia.Application.ToolTip.Set(flatButton1, "PipingCreate.WHChange", 2);
                    // The calc button's tooltip depends on the item category: cable rack or
                    // conduit. Its visibility set here is overridden a few lines below by
                    // IsFlatButtonCalcVisible.
                    if (ValleLia.Entities.FacilityItems.Size.IsElRackCategory(panel.SizeType))
                    {
                        ValleLia.Application.ToolTip.Set(flatButtonCalc, "ケーブルラックサイズの計算", "ケーブルラックに敷設したケーブルに併せて、ラックサイズを計算します。", 2);
                        flatButtonCalc.Visible = true;
                    }
                    else
                    {
                        if (ValleLia.Entities.FacilityItems.Size.IsElPipeCategory(panel.SizeType))
                        {
                            ValleLia.Application.ToolTip.Set(flatButtonCalc, "電線管サイズの計算", "電線管に敷設したケーブルに併せて、管サイズを計算します。", 2);
                            flatButtonCalc.Visible = true;
                        }
                    }
                    // 設計ツールの配管パネルを固有値に保管
                    this.sizePanel = panel;
                    this.fmodePanel = panel1;
                    this.refrigerantSizeSetting = setting;
                    // 基準値の文言セット
                    System.Windows.Forms.Panel value = this.panel1;
                    ValleLia.Forms.Controls.FlatButton value2 = this.flatButtonCalc;
                    value.Controls.Add(value2);
                    this.flatButtonCalc.Top = this.ductulatorButton.Top;
                    this.flatButtonCalc.Visible = this.sizePanel.IsFlatButtonCalcVisible();
                    this.flatButtonCalc.Enabled = this.sizePanel.IsFlatButtonCalcEnabled();
                    // The six entries are added in a fixed order. A list index 0..5 is the
                    // BaseHeight value stored on sizePanel, so a new entry must go at the end to
                    // keep existing values meaningful.
                    string item = "自動";
                    this.baseComboBox.Items.Add(item);
                    string item2 = "天端";
                    this.baseComboBox.Items.Add(item2);
                    string item3 = "中心";
                    this.baseComboBox.Items.Add(item3);
                    string item4 = "下端";
                    this.baseComboBox.Items.Add(item4);
                    string item5 = "天端(保温含む)";
                    this.baseComboBox.Items.Add(item5);
                    string item6 = "下端(保温含む)";
                    this.baseComboBox.Items.Add(item6);
                    // Set before bStarted is true, so baseComboBox_SelectedIndexChanged does not
                    // write the same value back.
                    this.baseComboBox.SelectedIndex = panel.BaseHeight;
                    // サイズ選択を反映
                    this.InitParam(isUsedRefrigerantSize);
                    constructed = true;
                }
                finally
                {
                    // Only a failed construction reaches this point, and it disposes the controls
                    // that InitializeComponent has already created.
                    if (!constructed)
                    {
                        base.Dispose(true);
                    }
                }
            }
        }

        #region "デザイナ管理のコード"

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Disposes the designer's component container (when one exists) before the base
            // control. The finally block makes sure the base dispose runs even if the container
            // throws.
            if (disposing)
            {
                try
                {
                    // マネージ リソースを破棄する場合は、ここで破棄します。
                    // コンポーネント デザイナで生成されたコードは、ここで
                    // クリーンアップを実行します。
                    System.ComponentModel.IContainer components = this.components;
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Facility.SizeChangeContextPanel));
            this.comboBoxWithUnitSize1 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSize2 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.label3 = new System.Windows.Forms.Label();
            this.checkBoxSelectedOnly = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxWithUnitSize3 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.flatButton1 = new ValleLia.Forms.Controls.FlatButton();
            this.ductulatorButton = new ValleLia.Forms.Controls.FlatButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.refrigerantPipeSizeflatButton = new ValleLia.Forms.Controls.FlatButton();
            this.label4 = new System.Windows.Forms.Label();
            this.sizeRefrigerantPipeComboBox = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.panel1 = new System.Windows.Forms.Panel();
            this.sizeBusductCombobox = new ValleLia.Forms.Controls.ValueBox();
            this.flatButtonCalc = new ValleLia.Forms.Controls.FlatButton();
            this.baseComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.flatButtonRouteDivide = new ValleLia.Forms.Controls.FlatButton();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxWithUnitSize1
            // 
            resources.ApplyResources(this.comboBoxWithUnitSize1, "comboBoxWithUnitSize1");
            this.comboBoxWithUnitSize1.BoxOnly = true;
            this.comboBoxWithUnitSize1.Name = "comboBoxWithUnitSize1";
            this.comboBoxWithUnitSize1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSize1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithUnitSize1.TextChanged += new System.EventHandler(this.comboBoxWithUnitSize1_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBoxWithUnitSize2
            // 
            resources.ApplyResources(this.comboBoxWithUnitSize2, "comboBoxWithUnitSize2");
            this.comboBoxWithUnitSize2.BoxOnly = true;
            this.comboBoxWithUnitSize2.Name = "comboBoxWithUnitSize2";
            this.comboBoxWithUnitSize2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSize2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithUnitSize2.TextChanged += new System.EventHandler(this.comboBoxWithUnitSize2_TextChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // checkBoxSelectedOnly
            // 
            resources.ApplyResources(this.checkBoxSelectedOnly, "checkBoxSelectedOnly");
            this.checkBoxSelectedOnly.Name = "checkBoxSelectedOnly";
            this.checkBoxSelectedOnly.UseVisualStyleBackColor = true;
            this.checkBoxSelectedOnly.CheckedChanged += new System.EventHandler(this.checkBoxSelectedOnly_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxWithUnitSize3
            // 
            resources.ApplyResources(this.comboBoxWithUnitSize3, "comboBoxWithUnitSize3");
            this.comboBoxWithUnitSize3.BoxOnly = true;
            this.comboBoxWithUnitSize3.Name = "comboBoxWithUnitSize3";
            this.comboBoxWithUnitSize3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSize3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithUnitSize3.TextChanged += new System.EventHandler(this.comboBoxWithUnitSize3_TextChanged);
            // 
            // flatButton1
            // 
            resources.ApplyResources(this.flatButton1, "flatButton1");
            this.flatButton1.ButtonImageKey = "WHChange";
            this.flatButton1.FlatStyle = false;
            this.flatButton1.Name = "flatButton1";
            this.flatButton1.ShowImage = true;
            this.flatButton1.ShowText = false;
            this.flatButton1.ButtonClick += new System.EventHandler(this.flatButton1_ButtonClick);
            // 
            // ductulatorButton
            // 
            resources.ApplyResources(this.ductulatorButton, "ductulatorButton");
            this.ductulatorButton.ButtonImageKey = "Ductulator";
            this.ductulatorButton.FlatStyle = false;
            this.ductulatorButton.Name = "ductulatorButton";
            this.ductulatorButton.ShowImage = true;
            this.ductulatorButton.ShowText = false;
            this.ductulatorButton.ButtonClick += new System.EventHandler(this.ductulatorButton_ButtonClick);
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.refrigerantPipeSizeflatButton);
            this.panel2.Controls.Add(this.label4);
            this.panel2.Controls.Add(this.sizeRefrigerantPipeComboBox);
            this.panel2.Name = "panel2";
            // 
            // refrigerantPipeSizeflatButton
            // 
            resources.ApplyResources(this.refrigerantPipeSizeflatButton, "refrigerantPipeSizeflatButton");
            this.refrigerantPipeSizeflatButton.FlatStyle = false;
            this.refrigerantPipeSizeflatButton.Name = "refrigerantPipeSizeflatButton";
            this.refrigerantPipeSizeflatButton.ButtonClick += new System.EventHandler(this.RefrigerantPipeSizeflatButton_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // sizeRefrigerantPipeComboBox
            // 
            resources.ApplyResources(this.sizeRefrigerantPipeComboBox, "sizeRefrigerantPipeComboBox");
            this.sizeRefrigerantPipeComboBox.BoxOnly = true;
            this.sizeRefrigerantPipeComboBox.DropDownHeight = 400;
            this.sizeRefrigerantPipeComboBox.DropDownMaximumHeight = 400;
            this.sizeRefrigerantPipeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sizeRefrigerantPipeComboBox.Name = "sizeRefrigerantPipeComboBox";
            this.sizeRefrigerantPipeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.sizeRefrigerantPipeComboBox.SelectedIndexChanged += new System.EventHandler(this.SizeRefrigerantPipeComboBox_SelectedIndexChanged);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.sizeBusductCombobox);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.comboBoxWithUnitSize2);
            this.panel1.Controls.Add(this.ductulatorButton);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.flatButton1);
            this.panel1.Controls.Add(this.comboBoxWithUnitSize1);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.comboBoxWithUnitSize3);
            this.panel1.Name = "panel1";
            // 
            // sizeBusductCombobox
            // 
            resources.ApplyResources(this.sizeBusductCombobox, "sizeBusductCombobox");
            this.sizeBusductCombobox.Name = "sizeBusductCombobox";
            this.sizeBusductCombobox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.sizeBusductCombobox.SelectedIndexChanged += new System.EventHandler(this.sizeBusductCombobox_SelectedIndexChanged);
            // 
            // flatButtonCalc
            // 
            resources.ApplyResources(this.flatButtonCalc, "flatButtonCalc");
            this.flatButtonCalc.FlatStyle = false;
            this.flatButtonCalc.Name = "flatButtonCalc";
            this.flatButtonCalc.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
            this.flatButtonCalc.ButtonClick += new System.EventHandler(this.flatButtonCalc_ButtonClick);
            // 
            // baseComboBox
            // 
            resources.ApplyResources(this.baseComboBox, "baseComboBox");
            this.baseComboBox.Name = "baseComboBox";
            this.baseComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.baseComboBox.SelectedIndexChanged += new System.EventHandler(this.baseComboBox_SelectedIndexChanged);
            // 
            // flatButtonRouteDivide
            // 
            resources.ApplyResources(this.flatButtonRouteDivide, "flatButtonRouteDivide");
            this.flatButtonRouteDivide.FlatStyle = false;
            this.flatButtonRouteDivide.Name = "flatButtonRouteDivide";
            this.flatButtonRouteDivide.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
            this.flatButtonRouteDivide.ButtonClick += new System.EventHandler(this.FlatButtonRouteDivide_ButtonClick);
            // 
            // SizeChangeContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.flatButtonRouteDivide);
            this.Controls.Add(this.baseComboBox);
            this.Controls.Add(this.flatButtonCalc);
            this.Controls.Add(this.checkBoxSelectedOnly);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Name = "SizeChangeContextPanel";
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #endregion

        /// <summary>
        /// サイズの取りうる値を表示するプロパティの初期化
        /// </summary>
        private void InitParam([MarshalAs(UnmanagedType.U1)] bool isUsedRefrigerantSize)
        {
            // Integer arithmetic in this method is overflow-checked, including the sizeIndex + 1
            // loop step.
            checked
            {
                // Refrigerant mode shows only panel2 with a single list of preset sizes, and hides
                // the free size entry on panel1.
                if (isUsedRefrigerantSize)
                {
                    // サイズ切替のパネルを表示
                    this.panel1.Visible = false;
                    this.panel2.Visible = true;
                    // ダクチュレータを使用できるかのフラグ取得(冷媒配管は使用しない)
                    if (this.sizePanel != null)
                    {
                        if (!ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipeCategory(this.sizePanel.SizeType) && !ValleLia.Entities.FacilityItems.Size.IsElCategory(this.sizePanel.SizeType))
                        {
                            this.ductulatorButton.Visible = true;
                        }
                        else
                        {
                            this.ductulatorButton.Visible = false;
                        }
                        // 変更前のサイズを割出
                        double inGasSize = -1.0;
                        double outGasSize = -1.0;
                        double liquidSize = -1.0;
                        RefrigerantSizeInfo refrigerantSizeInfo = this.sizePanel.GetChangeToRefrigerantSizeInfo();
                        if (refrigerantSizeInfo != null)
                        {
                            inGasSize = refrigerantSizeInfo.InGasSize;
                            outGasSize = refrigerantSizeInfo.OutGasSize;
                            liquidSize = refrigerantSizeInfo.LiquidSize;
                        }
                        // サイズ設定からリストアイテムを作り、現在と一致する物を選択
                        bool found = false;
                        RefrigerantSizeInfo refrigerantSizeInfo2 = default;
                        // A do-while guarded by the Count check, so an empty setting adds no items
                        // and selects nothing. Each preset is added in order, so list index equals
                        // setting index at this stage.
                        if (0 < this.refrigerantSizeSetting.Count)
                        {
                            int sizeIndex = 0;
                            int nextIndex = default;
                            do
                            {
                                RefrigerantSizeSettingItem refrigerantSizeSettingItem = new RefrigerantSizeSettingItem();
                                // The display text is the parenthesized name, a space and the size
                                // text.
                                refrigerantSizeSettingItem.Name = this.refrigerantSizeSetting.get_NameTextWithParenthesis(sizeIndex) + " " + this.refrigerantSizeSetting.get_SizeText(sizeIndex);
                                refrigerantSizeSettingItem.SizeInfo = this.refrigerantSizeSetting.get_Item(sizeIndex);
                                this.sizeRefrigerantPipeComboBox.Items.Add(refrigerantSizeSettingItem);
                                RefrigerantSizeInfo refrigerantSizeInfo3 = this.refrigerantSizeSetting.get_Item(sizeIndex);
                                // Triple entries must match inlet gas, outlet gas and liquid.
                                // Other entries compare their single GasSize against the inlet gas
                                // size, plus the liquid size. If several presets match, the last
                                // one stays selected because SelectedIndex is overwritten each
                                // time.
                                if (refrigerantSizeInfo3.IsTriple)
                                {
                                    if (Calc.IsNearValue(refrigerantSizeInfo3.InGasSize, inGasSize) && Calc.IsNearValue(refrigerantSizeInfo3.OutGasSize, outGasSize) && Calc.IsNearValue(refrigerantSizeInfo3.LiquidSize, liquidSize))
                                    {
                                        this.sizeRefrigerantPipeComboBox.SelectedIndex = sizeIndex;
                                        found = true;
                                    }
                                }
                                else
                                {
                                    if (Calc.IsNearValue(refrigerantSizeInfo3.GasSize, inGasSize) && Calc.IsNearValue(refrigerantSizeInfo3.LiquidSize, liquidSize))
                                    {
                                        this.sizeRefrigerantPipeComboBox.SelectedIndex = sizeIndex;
                                        found = true;
                                    }
                                }
                                nextIndex = sizeIndex + 1;
                                sizeIndex = nextIndex;
                            } while (nextIndex < this.refrigerantSizeSetting.Count);
                        }
                        // In plan mode an undecided-size entry with a null SizeInfo is appended at
                        // the end. It is selected when sizePanel reported no size. For example,
                        // with 5 presets it sits at index 5.
                        if ((bool)Application.PlanMode)
                        {
                            // 配管モードの設計の場合、サイズ未定という選択項目を追加
                            RefrigerantSizeSettingItem refrigerantSizeSettingItem2 = new RefrigerantSizeSettingItem();
                            refrigerantSizeSettingItem2.Name = "サイズ未定";
                            refrigerantSizeSettingItem2.SizeInfo = null;
                            this.sizeRefrigerantPipeComboBox.Items.Add(refrigerantSizeSettingItem2);
                            if (refrigerantSizeInfo == null)
                            {
                                int selectedIndex = this.sizeRefrigerantPipeComboBox.Items.Count - 1;
                                this.sizeRefrigerantPipeComboBox.SelectedIndex = selectedIndex;
                                found = true;
                            }
                        }
                        // When no preset matched and a non-zero inlet gas size exists, an entry is
                        // built from the current sizes. The liquid size chooses the three-argument
                        // or two-argument constructor.
                        if (!found && !Calc.IsNearZero(inGasSize))
                        {
                            if (!Calc.IsNearZero(liquidSize))
                            {
                                refrigerantSizeInfo2 = new RefrigerantSizeInfo(inGasSize, outGasSize, liquidSize);
                            }
                            else
                            {
                                refrigerantSizeInfo2 = new RefrigerantSizeInfo(inGasSize, outGasSize);
                            }
                            RefrigerantSizeSettingItem refrigerantSizeSettingItem3 = new RefrigerantSizeSettingItem();
                            refrigerantSizeSettingItem3.Name = "    " + this.refrigerantSizeSetting.get_SizeText(refrigerantSizeInfo2);
                            refrigerantSizeSettingItem3.SizeInfo = refrigerantSizeInfo2;
                            // Inserting at index 0 shifts every preset down by one. The selection
                            // handler reads SizeInfo from the item itself, not from the index, so
                            // the shift does not change what is applied.
                            this.sizeRefrigerantPipeComboBox.Items.Insert(0, refrigerantSizeSettingItem3);
                            this.sizeRefrigerantPipeComboBox.SelectedIndex = 0;
                        }
                    }
                }
                else
                {
                    // Busduct mode applies when the parts subset has fixed busduct sizes. The user
                    // then picks only from sizeBusductCombobox, while the width and height boxes
                    // stay hidden and disabled.
                    if (!((this.sizePanel == null) || (this.sizePanel.PartsSubSet == null)) && this.sizePanel.PartsSubSet.IsElFixSizeBusduct())
                    {

                        this.panel1.Visible = true;
                        this.panel2.Visible = false;
                        this.ductulatorButton.Visible = false;
                        this.flatButton1.Visible = false;
                        this.label1.Visible = false;
                        this.label2.Visible = false;
                        this.label3.Visible = false;
                        this.comboBoxWithUnitSize1.Visible = false;
                        this.comboBoxWithUnitSize1.Enabled = false;
                        this.comboBoxWithUnitSize2.Visible = false;
                        this.comboBoxWithUnitSize2.Enabled = false;
                        this.comboBoxWithUnitSize3.Visible = false;
                        this.comboBoxWithUnitSize3.Enabled = false;

                        this.comboBoxWithUnitSize1.Items.Clear();
                        this.comboBoxWithUnitSize2.Items.Clear();
                        this.comboBoxWithUnitSize3.Items.Clear();
                        sizeBusductCombobox.Items.Clear();

                        // ﾊﾟｰﾂから選択肢可能な母線ﾀﾞｸﾄのｻｲｽﾞ情報を取得
                        List<BusductSizeInfo> BusductSizeInfoList = this.sizePanel.PartsSubSet.GetBusductSizeList();
                        // Defaults to the first entry when no size matches. It uses exact equality
                        // on both width and height, and the last match wins. For example, with
                        // sizes (100,50) and (200,50) and sizePanel sizes 200 and 50, Reference
                        // becomes 1.
                        int Reference = 0; // 基準位置
                        int n = 0;
                        foreach (BusductSizeInfo info in BusductSizeInfoList)
                        {
                            double W = info.Width;
                            this.comboBoxWithUnitSize1.Items.Add(W.ToString());

                            double H = info.Height;
                            this.comboBoxWithUnitSize2.Items.Add(H.ToString());

                            // 選択肢をコンボボックスに追加
                            BusductSizeSettingItem newSizeInfo = new BusductSizeSettingItem();
                            newSizeInfo.sizeInfo = info;
                            this.sizeBusductCombobox.Items.Add(newSizeInfo);

                            // 配管パネルの幅、高さと一致する物を基準位置とする
                            if (this.sizePanel.Size1 == info.Width && this.sizePanel.Size2 == info.Height)
                            {
                                Reference = n;
                            }
                            n++;
                        }

                        double Size1 = this.sizePanel.Size1;
                        this.comboBoxWithUnitSize1.Text = Size1.ToString();
                        double Size2 = this.sizePanel.Size2;
                        this.comboBoxWithUnitSize2.Text = Size2.ToString();

                        // Runs before bStarted is set, so SetSelectedBusductSizeInfo is not called
                        // for this initial selection.
                        this.sizeBusductCombobox.SelectedIndex = Reference;

                    }
                    else
                    {
                        // サイズ入力のパネルを表示
                        this.panel1.Visible = true;
                        this.panel2.Visible = false;
                        this.sizeBusductCombobox.Visible = false;
                        // ダクチュレータを使用できるかのフラグ取得(冷媒配管、電気は表示しない)
                        if (this.sizePanel != null && (ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipeCategory(this.sizePanel.SizeType) || ValleLia.Entities.FacilityItems.Size.IsElCategory(this.sizePanel.SizeType)))
                        {
                            this.ductulatorButton.Visible = false;
                        }
                        else
                        {
                            this.ductulatorButton.Visible = true;
                        }
                        if (this.sizePanel != null)
                        {
                            List<string> sizeList1 = null;
                            List<string> sizeList2 = null;
                            List<string> sizeList3 = null;
                            // Each list comes back through a ref parameter. A null list disables
                            // its box, and for boxes 2 and 3 also their label.
                            this.sizePanel.GetSizeList(ref sizeList1, ref sizeList2, ref sizeList3);
                            if (sizeList1 != null)
                            {
                                this.comboBoxWithUnitSize1.Items.AddRange(sizeList1.ToArray());
                                // Clears any selection first. The current size is then shown only
                                // when it is positive, so zero or a negative size leaves the box
                                // blank.
                                this.comboBoxWithUnitSize1.SelectedIndex = -1;
                                if (this.sizePanel.Size1 > 0.0)
                                {
                                    double size1 = this.sizePanel.Size1;
                                    this.comboBoxWithUnitSize1.Text = size1.ToString();
                                }
                            }
                            else
                            {
                                this.comboBoxWithUnitSize1.Enabled = false;
                            }
                            if (sizeList2 != null)
                            {
                                this.comboBoxWithUnitSize2.Items.AddRange(sizeList2.ToArray());
                                this.comboBoxWithUnitSize2.SelectedIndex = -1;
                                if (this.sizePanel.Size2 > 0.0)
                                {
                                    double size2 = this.sizePanel.Size2;
                                    this.comboBoxWithUnitSize2.Text = size2.ToString();
                                }
                            }
                            else
                            {
                                this.comboBoxWithUnitSize2.Enabled = false;
                                this.label2.Enabled = false;
                            }
                            if (sizeList3 != null)
                            {
                                this.comboBoxWithUnitSize3.Items.AddRange(sizeList3.ToArray());
                                this.comboBoxWithUnitSize3.SelectedIndex = -1;
                                if (this.sizePanel.Size3 > 0.0)
                                {
                                    double size3 = this.sizePanel.Size3;
                                    this.comboBoxWithUnitSize3.Text = size3.ToString();
                                }
                            }
                            else
                            {
                                this.comboBoxWithUnitSize3.Enabled = false;
                                this.label1.Enabled = false;
                            }
                            // Visibility comes from sizePanel, and label2 and label1 follow boxes
                            // 2 and 3 respectively.
                            this.comboBoxWithUnitSize1.Visible = this.sizePanel.IsSize1Visible();
                            this.comboBoxWithUnitSize2.Visible = this.sizePanel.IsSize2Visible();
                            this.label2.Visible = this.comboBoxWithUnitSize2.Visible;
                            this.comboBoxWithUnitSize3.Visible = this.sizePanel.IsSize3Visible();
                            this.label1.Visible = this.comboBoxWithUnitSize3.Visible;
                            this.flatButton1.Visible = this.sizePanel.IsExchangeButtonVisible();

                            // The swap button exchanges boxes 1 and 2, so it is enabled only when
                            // it is visible and both of those boxes are enabled.
                            if (this.flatButton1.Visible && comboBoxWithUnitSize1.Enabled && comboBoxWithUnitSize2.Enabled)
                            {
                                this.flatButton1.Enabled = true;
                            }
                            else
                            {
                                this.flatButton1.Enabled = false;
                            }
                        }
                    }

                }
                // Also set before bStarted is true, so the initial Checked value is not written
                // back to fmodePanel.
                if (this.fmodePanel != null)
                {
                    this.checkBoxSelectedOnly.Checked = this.fmodePanel.ExpandEntity;
                }
                // From here on, user edits are forwarded to sizePanel and fmodePanel.
                this.bStarted = true;
            }
        }

        /// <summary>
        /// プロシージャ
        /// </summary>
        /// <param name="msg">メッセージ</param>
        /// <param name="keyData">キーコード</param>
        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Only Return pressed while focus is inside this control is handled. Other keys, and
            // Return elsewhere, go straight to the base handling.
            if (keyData == Keys.Return && base.ContainsFocus)
            {
                // On panel1, Return moves from box 1 to box 2 and from box 2 to box 3, each time
                // only if the next box is enabled, and then returns true to consume the key.
                // Otherwise it issues the Enter command. For example, with box 2 disabled, Return
                // in box 1 runs the command at once, even if box 3 is enabled.
                if (this.panel1.Visible)
                {
                    if (this.comboBoxWithUnitSize1.ContainsFocus)
                    {
                        if (this.comboBoxWithUnitSize2.Enabled)
                        {
                            this.comboBoxWithUnitSize2.Focus();
                            this.comboBoxWithUnitSize2.SelectAll();
                            return true;
                        }
                        // Once the command is issued, control falls through to base.ProcessCmdKey,
                        // so the key still gets default processing.
                        string commandName = "Cmd.Operation.Enter";
                        Application.MainForm.OnCommand(commandName);
                    }
                    else
                    {
                        if (this.comboBoxWithUnitSize2.ContainsFocus)
                        {
                            if (this.comboBoxWithUnitSize3.Enabled)
                            {
                                this.comboBoxWithUnitSize3.Focus();
                                this.comboBoxWithUnitSize3.SelectAll();
                                return true;
                            }
                            string commandName2 = "Cmd.Operation.Enter";
                            Application.MainForm.OnCommand(commandName2);
                        }
                        else
                        {
                            if (this.comboBoxWithUnitSize3.ContainsFocus)
                            {
                                string commandName3 = "Cmd.Operation.Enter";
                                Application.MainForm.OnCommand(commandName3);
                            }
                        }
                    }
                }
                else
                {
                    // In refrigerant mode, Return in the size list runs the Enter command
                    // directly.
                    if (this.panel2.Visible && this.sizeRefrigerantPipeComboBox.ContainsFocus)
                    {
                        string commandName4 = "Cmd.Operation.Enter";
                        Application.MainForm.OnCommand(commandName4);
                    }
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Declared with 'new', so it hides Control.SizeChanged. Code that references this type
        /// gets this event, while a reference typed as Control still gets the resize event.
        /// </summary>
        public new event EventHandler SizeChanged;

        protected void raise_SizeChanged(object sender, EventArgs e)
        {
            // Copies the delegate to a local first, so a handler removed between the null check
            // and the call cannot cause a null invocation.
            EventHandler handler = this.SizeChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private void comboBoxWithUnitSize1_TextChanged(object sender, EventArgs e)
        {
            // Forwards the parsed value of box 1 to sizePanel.Size1 on every text change, once
            // setup has finished.
            if (this.bStarted && this.sizePanel != null)
            {
                this.sizePanel.Size1 = this.comboBoxWithUnitSize1.ValueDouble;
            }
        }

        private void comboBoxWithUnitSize2_TextChanged(object sender, EventArgs e)
        {
            // Forwards the parsed value of box 2 to sizePanel.Size2 on every text change, once
            // setup has finished.
            if (this.bStarted && this.sizePanel != null)
            {
                this.sizePanel.Size2 = this.comboBoxWithUnitSize2.ValueDouble;
            }
        }

        private void checkBoxSelectedOnly_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps fmodePanel.ExpandEntity in step with the check box after setup.
            if (this.bStarted && this.fmodePanel != null)
            {
                this.fmodePanel.ExpandEntity = this.checkBoxSelectedOnly.Checked;
            }
        }

        private void comboBoxWithUnitSize3_TextChanged(object sender, EventArgs e)
        {
            // Forwards the parsed value of box 3 to sizePanel.Size3 on every text change, once
            // setup has finished.
            if (this.bStarted && this.sizePanel != null)
            {
                this.sizePanel.Size3 = this.comboBoxWithUnitSize3.ValueDouble;
            }
        }

        /// <summary>
        /// 交換ボタンクリック
        /// </summary>
        private void flatButton1_ButtonClick(object sender, EventArgs e)
        {
            // Does nothing when box 2 is disabled. Otherwise it swaps through a temporary: with
            // box 1 at 100 and box 2 at 50, box 1 ends at 50 and box 2 at 100.
            if (!this.comboBoxWithUnitSize2.Enabled)
            {
                return;
            }
            double valueDouble = this.comboBoxWithUnitSize2.ValueDouble;
            this.comboBoxWithUnitSize2.ValueDouble = this.comboBoxWithUnitSize1.ValueDouble;
            this.comboBoxWithUnitSize1.ValueDouble = valueDouble;
        }

        /// <summary>
        /// ダクチュレータボタンのクリックイベント
        /// </summary>
        private void ductulatorButton_ButtonClick(object sender, EventArgs e)
        {
            // Closes the hosting form first and only then notifies DuctulatorButtonClick
            // subscribers, passing the original sender and arguments.
            this.ParentForm.Close();
            raise_DuctulatorButtonClick(sender, e);

        }

        /// <summary>
        /// 冷媒配管サイズ変更のイベント
        /// </summary>
        private void SizeRefrigerantPipeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                // Ignores changes during setup and cleared selections. For the undecided-size
                // entry, the value passed to sizePanel is a null SizeInfo.
                if (this.sizeRefrigerantPipeComboBox.SelectedIndex != -1)
                {
                    RefrigerantSizeSettingItem refrigerantSizeSettingItem = this.sizeRefrigerantPipeComboBox.Items[this.sizeRefrigerantPipeComboBox.SelectedIndex] as RefrigerantSizeSettingItem;
                    if (refrigerantSizeSettingItem != null)
                    {
                        this.sizePanel.SetSelectedRefrigerantSizeInfo(refrigerantSizeSettingItem.SizeInfo);
                    }
                }
            }
        }

        /// <summary>
        /// 冷媒配管用サイズ入力のクリックイベント
        /// </summary>
        private void RefrigerantPipeSizeflatButton_Click(object sender, EventArgs e)
        {
            // Closes the hosting form, then raises RefrigerantPipeSizeflatButtonClick with a null
            // sender and null arguments.
            this.ParentForm.Close();
            raise_RefrigerantPipeSizeflatButtonClick(null, null);
        }

        private void flatButtonCalc_ButtonClick(object sender, EventArgs e)
        {
            // The calculation itself is done by sizePanel. Afterwards boxes 1 and 2 are refreshed
            // from its Size1 and Size2 so they show the computed sizes.
            this.sizePanel.CalcButton_ButtonClick(sender, e);
            double size1 = this.sizePanel.Size1;
            this.comboBoxWithUnitSize1.Text = size1.ToString();
            double size2 = this.sizePanel.Size2;
            this.comboBoxWithUnitSize2.Text = size2.ToString();
        }

        /// <summary>
        /// Raised after the hosting form is closed, when the refrigerant size input button is
        /// clicked.
        /// </summary>
        public event EventHandler RefrigerantPipeSizeflatButtonClick;

        /// <summary>
        /// Copies the delegate to a local before invoking it, so a handler removed between the null
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected void raise_RefrigerantPipeSizeflatButtonClick(object sender, EventArgs e)
        {
            EventHandler handler = this.RefrigerantPipeSizeflatButtonClick;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Raised after the hosting form is closed, when the ductulator button is clicked.
        /// </summary>
        public event EventHandler DuctulatorButtonClick;

        /// <summary>
        /// Copies the delegate to a local before invoking it, so a handler removed between the null
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected void raise_DuctulatorButtonClick(object sender, EventArgs e)
        {
            EventHandler handler = this.DuctulatorButtonClick;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Raised when the route divide button is clicked. Unlike the other button events, the form
        /// is left open.
        /// </summary>
        public event EventHandler RouteDivide;

        /// <summary>
        /// Copies the delegate to a local before invoking it, so a handler removed between the null
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected void raise_RouteDivide(object sender, EventArgs e)
        {
            EventHandler handler = this.RouteDivide;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// 基準高さのプロパティ変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void baseComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stores the list index 0..5 as BaseHeight, matching the order of the entries added in
            // the constructor.
            if (this.bStarted && this.sizePanel != null)
            {
                this.sizePanel.BaseHeight = this.baseComboBox.SelectedIndex;
            }
        }

        private void sizeBusductCombobox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores changes during setup and cleared selections. Otherwise it hands the chosen
            // busduct size info to sizePanel.
            if (this.bStarted)
            {
                if (this.sizeBusductCombobox.SelectedIndex != -1)
                {
                    BusductSizeSettingItem busductSizeSettingItem = this.sizeBusductCombobox.Items[this.sizeBusductCombobox.SelectedIndex] as BusductSizeSettingItem;
                    if (busductSizeSettingItem != null)
                    {
                        this.sizePanel.SetSelectedBusductSizeInfo(busductSizeSettingItem.sizeInfo);
                    }
                }
            }
        }

        private void FlatButtonRouteDivide_ButtonClick(object sender, EventArgs e)
        {
            // Passes this panel, not the clicked button, as the sender.
            raise_RouteDivide(this, e);
        }
    }
}
