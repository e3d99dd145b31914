/*
 * A Windows Forms panel for picking a pipe or duct size from scrolling lists. The ductMode flag
 * passed to the constructor fixes what the three radio buttons mean: plain pipe, copper
 * refrigerant pipe or 2/3-pipe refrigerant sets in one case, and rectangular or round duct in the
 * other. Each time the checked radio button changes, SetPanel rebuilds the lists and the layout.
 * The selection handlers record the choice for each mode in fields, which AcquireParameters loads
 * from Application.Parameters and UpdateParameters writes back. Callers read the result through
 * Size1–Size3 and PropertyName1–PropertyName3, and SetSize inserts a size the list lacks into both
 * the list box and its backing list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// SetSizePanel の概要の説明です。
    /// </summary>
    public class SetSizePanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
    {
        #region フィールド

        /// <summary>
        /// Main size list. In RefrigerantPipeMode its items are formatted strings, and its
        /// SelectedIndex is used directly as an index into refrigerantSetting.
        /// </summary>
        private ValleLia.Forms.Controls.WheelableNormalListBox listBoxSize1;
        private System.Windows.Forms.Label labelCross;
        /// <summary>
        /// Second size list, holding the height. It is filled and shown only in RectDuctMode and is
        /// left empty in every other mode.
        /// </summary>
        private ValleLia.Forms.Controls.WheelableNormalListBox listBoxSize2;
        /// <summary>
        /// What radioButton1–radioButton3 mean depends on ductMode (see the mode properties).
        /// radioButton3 is hidden in duct mode.
        /// </summary>
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.RadioButton radioButton2;
        private ValleLia.Forms.Controls.FlatButton flatButtonSwap;
        private ValleLia.Forms.Controls.FlatButton refrigerantPipeSizeflatButton;
        private ValleLia.Forms.Controls.FlatButton flatButtonNum;
        private System.Windows.Forms.RadioButton radioButton3;
        private ValleLia.Forms.Controls.FlatButton ductulatorButton;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Fixed at construction. It picks the pipe family (false) or the duct family (true) for
        /// the whole life of the panel.
        /// </summary>
        private bool ductMode;
        /// <summary>
        /// Source of the rows shown in RefrigerantPipeMode and of the sizes those rows return. It
        /// is replaced only through SetRefrigerantSetting.
        /// </summary>
        private Tools.RefrigerantSizeSetting refrigerantSetting;
        /// <summary>
        /// Last selected list indexes for the three pipe modes. A value of -1, the default in
        /// AcquireParameters, makes SetPanel fall back to the middle entry.
        /// </summary>
        private int pipeIndex;
        private int copperRefrigerantPipeIndex;
        private int refrigerantPipeIndex;
        /// <summary>
        /// Last chosen duct sizes, stored as sizes rather than indexes, because SetSize may insert
        /// entries and shift indexes. Passing -1 to SetSize selects the middle entry, and passing 0
        /// selects the trailing "size undecided" entry.
        /// </summary>
        private double rectDuctW;
        private double rectDuctH;
        private double circleDuct;
        /// <summary>
        /// Per-panel working lists built from the application value lists. SetSize inserts custom
        /// sizes into them, so those sizes are still present after SetPanel refills the list boxes.
        /// Width and height are separate List objects, so a value inserted into one does not appear
        /// in the other.
        /// </summary>
        private List<ValueListItem> valueListDuctW;
        private List<ValueListItem> valueListDuctH;
        private List<ValueListItem> valueListCircleDuct;
        /// <summary>
        /// While true, radioButton_CheckedChanged does nothing. RadioButtonSelectedIndex sets it so
        /// that clearing all three buttons does not rebuild the panel once per button.
        /// </summary>
        private bool initializing = false;

        #endregion フィールド

        /// <summary>
        /// Builds the controls, then loads the duct value lists. If any step throws, the control is
        /// disposed before the exception is rethrown, so a half-built control is not left holding
        /// its components.
        /// </summary>
        public SetSizePanel(bool ductMode, Tools.RefrigerantSizeSetting refrigerantSetting)
        {
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                this.Text = "サイズ";
                Application.ToolTip.Set(this.flatButtonSwap, "PipingCreate.WHChange", 2);
                this.ductMode = ductMode;
                this.refrigerantSetting = refrigerantSetting.Clone();

                // W and H both start from "Duct_WH" and round duct starts from "Duct_Phi". The
                // lists copy the item references into new List instances.
                this.valueListDuctW = new List<ValueListItem>();
                this.valueListDuctH = new List<ValueListItem>();
                ValueList valueList = Application.ValueLists["Duct_WH"];
                this.valueListDuctW.AddRange(valueList);
                this.valueListDuctH.AddRange(valueList);
                this.valueListCircleDuct = new List<ValueListItem>();
                ValueList valueList2 = Application.ValueLists["Duct_Phi"];
                this.valueListCircleDuct.AddRange(valueList2);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// コントロールが便われている資源に後始末をします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer component container, then always lets the base class finish
            // disposal, even if that release throws.
            try
            {
                if (disposing)
                {
                    {
                        if (components != null)
                        {
                            components.Dispose();
                        }
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
            return;
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (SetSizePanel));
            this.labelCross = new System.Windows.Forms.Label();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.flatButtonNum = new ValleLia.Forms.Controls.FlatButton();
            this.refrigerantPipeSizeflatButton = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonSwap = new ValleLia.Forms.Controls.FlatButton();
            this.listBoxSize2 = new ValleLia.Forms.Controls.WheelableNormalListBox();
            this.listBoxSize1 = new ValleLia.Forms.Controls.WheelableNormalListBox();
            this.ductulatorButton = new ValleLia.Forms.Controls.FlatButton();
            SuspendLayout();
            resources.ApplyResources(this.labelCross, "labelCross");
            this.labelCross.Name = "labelCross";
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.TabStop = true;
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(radioButton_CheckedChanged);
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.TabStop = true;
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(radioButton_CheckedChanged);
            resources.ApplyResources(this.radioButton3, "radioButton3");
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.TabStop = true;
            this.radioButton3.UseVisualStyleBackColor = true;
            this.radioButton3.CheckedChanged += new System.EventHandler(radioButton_CheckedChanged);
            resources.ApplyResources(this.flatButtonNum, "flatButtonNum");
            this.flatButtonNum.FlatStyle = false;
            this.flatButtonNum.Name = "flatButtonNum";
            this.flatButtonNum.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonNum.ButtonClick += new System.EventHandler(flatButtonNum_ButtonClick);
            resources.ApplyResources(this.refrigerantPipeSizeflatButton, "refrigerantPipeSizeflatButton");
            this.refrigerantPipeSizeflatButton.FlatStyle = false;
            this.refrigerantPipeSizeflatButton.Name = "refrigerantPipeSizeflatButton";
            this.refrigerantPipeSizeflatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.refrigerantPipeSizeflatButton.ButtonClick += new System.EventHandler(refrigerantPipeSizeflatButton_ButtonClick);
            resources.ApplyResources(this.flatButtonSwap, "flatButtonSwap");
            this.flatButtonSwap.ButtonImageKey = "WHChange";
            this.flatButtonSwap.FlatStyle = false;
            this.flatButtonSwap.Name = "flatButtonSwap";
            this.flatButtonSwap.ShowImage = true;
            this.flatButtonSwap.ShowText = false;
            this.flatButtonSwap.ButtonClick += new System.EventHandler(flatButtonSwap_ButtonClick);
            resources.ApplyResources(this.listBoxSize2, "listBoxSize2");
            this.listBoxSize2.Name = "listBoxSize2";
            this.listBoxSize2.SelectedIndexChanged += new System.EventHandler(listBoxSize2_SelectedIndexChanged);
            resources.ApplyResources(this.listBoxSize1, "listBoxSize1");
            this.listBoxSize1.Name = "listBoxSize1";
            this.listBoxSize1.SelectedIndexChanged += new System.EventHandler(listBoxSize1_SelectedIndexChanged);
            resources.ApplyResources(this.ductulatorButton, "ductulatorButton");
            this.ductulatorButton.ButtonImageKey = "Ductulator";
            this.ductulatorButton.FlatStyle = false;
            this.ductulatorButton.Name = "ductulatorButton";
            this.ductulatorButton.ShowImage = true;
            this.ductulatorButton.ShowText = false;
            this.ductulatorButton.ButtonClick += new System.EventHandler(ductulatorButton_ButtonClick);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.ductulatorButton);
            this.Controls.Add(this.radioButton3);
            this.Controls.Add(this.flatButtonNum);
            this.Controls.Add(this.refrigerantPipeSizeflatButton);
            this.Controls.Add(this.flatButtonSwap);
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.radioButton1);
            this.Controls.Add(this.listBoxSize2);
            this.Controls.Add(this.labelCross);
            this.Controls.Add(this.listBoxSize1);
            this.Name = "SetSizePanel";
            this.Load += new System.EventHandler(this.SetSizePanel_Load);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion コンポーネント デザイナで生成されたコード

        #region プロパティ

        /// <summary>
        /// True only in the pipe family with radioButton1 checked. The same button means a
        /// rectangular duct in RectDuctMode.
        /// </summary>
        public bool PipeMode
        {
            get
            {
                byte value;
                if ((!this.ductMode) && this.radioButton1.Checked)
                {
                    value = 1;
                }
                else
                {
                    value = 0;
                }
                return value != 0;
            }
        }     

        /// <summary>
        /// True only in the pipe family with radioButton2 checked. The same button means a round
        /// duct in CircleDuctMode.
        /// </summary>
        public bool CopperRefrigerantPipeMode
        {
            get
            {
                byte value;
                if ((!this.ductMode) && (this.radioButton2.Checked))
                {
                    value = 1;
                }
                else
                {
                    value = 0;
                }
                return value != 0;
            }
        }

        /// <summary>
        /// True only in the pipe family with radioButton3 checked. That button is hidden in duct
        /// mode, so this is never true there.
        /// </summary>
        public bool RefrigerantPipeMode
        {
            get
            {
                byte value;
                if ((!this.ductMode) && (this.radioButton3.Checked))
                {
                    value = 1;
                }
                else
                {
                    value = 0;
                }
                return value != 0;
            }
        }

        /// <summary>
        /// Duct family with radioButton1 checked: width and height come from two lists.
        /// </summary>
        public bool RectDuctMode
        {
            get
            {
                byte value;
                if ((this.ductMode) && (this.radioButton1.Checked))
                {
                    value = 1;
                }
                else
                {
                    value = 0;
                }
                return value != 0;
            }
        }

        /// <summary>
        /// Duct family with radioButton2 checked: a single diameter list whose inserted entries
        /// carry the "φ" unit.
        /// </summary>
        public bool CircleDuctMode
        {
            get
            {
                byte value;
                if ((this.ductMode) && (this.radioButton2.Checked))
                {
                    value = 1;
                }
                else
                {
                    value = 0;
                }
                return value != 0;
            }
        }

        /// <summary>
        /// In the four ValueListItem-backed modes, this parses the selected item's Value. In
        /// RefrigerantPipeMode the list holds strings, so the index is looked up in
        /// refrigerantSetting instead. The trailing "size undecided" row sits at index Count, so it
        /// fails the bounds check and yields 0; for example, with 3 settings the list has 4 rows
        /// and row 3 returns 0.
        /// </summary>
        public double Size1
        {
            get
            {
                if (((((this.PipeMode || this.CopperRefrigerantPipeMode)) || this.RectDuctMode)) || this.CircleDuctMode)
                {
                    ValueListItem listItem = this.listBoxSize1.SelectedItem as ValueListItem;
                    if (listItem != null)
                    {
                        return ValleLia.Math.StringConvert.ToDouble(listItem.Value);
                    }
                    return 0;
                }
                else if (this.RefrigerantPipeMode)
                {
                    if ((this.refrigerantSetting != null) && (this.listBoxSize1.SelectedIndex >= 0) && (this.listBoxSize1.SelectedIndex < this.refrigerantSetting.Count))
                    {
                        RefrigerantSizeInfo info = this.refrigerantSetting.get_Item(this.listBoxSize1.SelectedIndex);
                        if (info != null)
                        {
                            // Single-line entries give their single size. Pair and triple entries
                            // both report their liquid line here.
                            if ((!info.IsTriple) && (!info.IsPair))
                            {
                                return info.SingleSize;
                            }
                            else
                            {
                                return info.LiquidSize;
                            }
                        }
                    }
                    return 0;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Holds the duct height in RectDuctMode. In RefrigerantPipeMode it is the gas line:
        /// InGasSize for triples and GasSize otherwise, so a single entry also returns its GasSize.
        /// Every other mode gives 0.
        /// </summary>
        public double Size2
        {
            get
            {
                if (RectDuctMode)
                {
                    ValueListItem listItem = this.listBoxSize2.SelectedItem as ValueListItem;
                    if (listItem != null)
                    {
                        return ValleLia.Math.StringConvert.ToDouble(listItem.Value);
                    }
                    return 0;
                }
                else if (RefrigerantPipeMode)
                {
                    if ((refrigerantSetting != null) && (listBoxSize1.SelectedIndex >= 0) && (listBoxSize1.SelectedIndex < refrigerantSetting.Count))
                    {
                        RefrigerantSizeInfo info = refrigerantSetting.get_Item(listBoxSize1.SelectedIndex);
                        if (info != null)
                        {
                            if (info.IsTriple)
                            {
                                return info.InGasSize;
                            }
                            else
                            {
                                return info.GasSize;
                            }
                        }
                    }
                    return 0;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Non-zero only for a triple refrigerant entry, where it gives the outgoing gas size.
        /// </summary>
        public double Size3
        {
            get
            {
                if (this.RefrigerantPipeMode)
                {
                    if ((this.refrigerantSetting != null) && (this.listBoxSize1.SelectedIndex >= 0) && (this.listBoxSize1.SelectedIndex < this.refrigerantSetting.Count))
                    {
                        RefrigerantSizeInfo info = this.refrigerantSetting.get_Item(this.listBoxSize1.SelectedIndex);
                        if ((info != null) && info.IsTriple)
                        {
                            return info.OutGasSize;
                        }
                    }
                    return 0;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Property name that pairs with Size1 for the current mode. In RefrigerantPipeMode, a
        /// triple entry gives "Pipe_3Liquid", and every other case, including an out-of-range
        /// selection, gives "Pipe_Liquid".
        /// </summary>
        public string PropertyName1
        {
            get
            {
                if (this.PipeMode)
                {
                    return "PipeSize";
                }
                else if (this.CopperRefrigerantPipeMode)
                {
                    return "Pipe_CopperRefrigerant";
                }
                else if (this.RefrigerantPipeMode)
                {
                    if ((this.refrigerantSetting != null) && (this.listBoxSize1.SelectedIndex >= 0) && (this.listBoxSize1.SelectedIndex < this.refrigerantSetting.Count))
                    {
                        RefrigerantSizeInfo info = this.refrigerantSetting.get_Item(this.listBoxSize1.SelectedIndex);
                        if (info != null)
                        {
                            if (info.IsTriple)
                            {
                                return "Pipe_3Liquid";
                            }
                            else
                            {
                                return "Pipe_Liquid";
                            }
                        }
                    }
                    return "Pipe_Liquid";
                }
                else if (this.RectDuctMode)
                {
                    return "Duct_W";
                }
                else if (this.CircleDuctMode)
                {
                    return "Duct_Phi";
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Property name that pairs with Size2. It is empty whenever Size2 is 0 because of the mode
        /// or because the refrigerant selection is out of range.
        /// </summary>
        public string PropertyName2
        {
            get
            {
                if (this.RefrigerantPipeMode)
                {
                    if ((this.refrigerantSetting != null) && (this.listBoxSize1.SelectedIndex >= 0) && (this.listBoxSize1.SelectedIndex < this.refrigerantSetting.Count))
                    {
                        RefrigerantSizeInfo info = this.refrigerantSetting.get_Item(this.listBoxSize1.SelectedIndex);
                        if (info != null)
                        {
                            if (info.IsTriple)
                            {
                                return "Pipe_InGas";
                            }
                            else
                            {
                                return "Pipe_Gas";
                            }
                        }
                    }
                    return "";
                }
                else if (this.RectDuctMode)
                {
                    return "Duct_H";
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Property name that pairs with Size3. It is set only for triple refrigerant entries.
        /// </summary>
        public string PropertyName3
        {
            get
            {
                if (this.RefrigerantPipeMode)
                {
                    if ((this.refrigerantSetting != null) && (this.listBoxSize1.SelectedIndex >= 0) && (this.listBoxSize1.SelectedIndex < this.refrigerantSetting.Count))
                    {
                        RefrigerantSizeInfo info = this.refrigerantSetting.get_Item(this.listBoxSize1.SelectedIndex);
                        if ((info != null) && info.IsTriple)
                        {
                            return "Pipe_OutGas";
                        }
                    }
                    return "";
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// The getter returns 2 whenever neither of the first two buttons is checked, including
        /// when no button is checked.
        /// </summary>
        public int RadioButtonSelectedIndex
        {
            get
            {
                if (this.radioButton1.Checked)
                {
                    return 0;
                }
                else if (this.radioButton2.Checked)
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
            // All three buttons are cleared while events are suppressed. Checking the target
            // button then fires CheckedChanged normally, which raises RadioButtonCheckedChanged
            // and runs SetPanel once. A value outside 0–2 leaves every button unchecked, and the
            // panel is not rebuilt.
            set
            {
                this.initializing = true;
                this.radioButton1.Checked = false;
                this.radioButton2.Checked = false;
                this.radioButton3.Checked = false;
                this.initializing = false;
                switch (value)
                {
                    case 0:
                        {
                            this.radioButton1.Checked = true;
                            break;
                        }
                    case 1:
                        {
                            this.radioButton2.Checked = true;
                            break;
                        }
                    case 2:
                        {
                            this.radioButton3.Checked = true;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Setting the index fires listBoxSize1_SelectedIndexChanged, which stores the per-mode
        /// index or size. The list is then scrolled so that the selection is not at the top edge.
        /// </summary>
        public int ListBox1Index
        {
            get
            {
                return this.listBoxSize1.SelectedIndex;
            }
            set
            {
                this.listBoxSize1.SelectedIndex = value;
                ScrollToCenter();
            }
        }

        public int ListBox2Index
        {
            get
            {
                return this.listBoxSize2.SelectedIndex;
            }
            set
            {
                this.listBoxSize2.SelectedIndex = value;
                ScrollToCenter();
            }
        }

        public ValleLia.Forms.Controls.WheelableNormalListBox ListBoxSize1
        {
            get { return this.listBoxSize1; }
        }

        public ValleLia.Forms.Controls.WheelableNormalListBox ListBoxSize2
        {
            get { return this.listBoxSize2; }
        }

        #endregion プロパティ

        #region イベント

        public event EventHandler RefrigerantSettingClicked;

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed concurrently
        /// cannot cause a null call.
        /// </summary>
        protected void raise_RefrigerantSettingClicked(object value0, EventArgs value1)
        {
            var handler = RefrigerantSettingClicked;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        public event EventHandler DuctulatorButtonClick;

        protected void raise_DuctulatorButtonClick(object value0, EventArgs value1)
        {
            var handler = DuctulatorButtonClick;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        public event EventHandler RadioButtonCheckedChanged;

        protected void raise_RadioButtonCheckedChanged(object value0, EventArgs value1)
        {
            var handler = RadioButtonCheckedChanged;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        #endregion イベント


        #region メソッド - インターフェースの実装

        /// <summary>
        /// Loads the saved indexes and sizes, with -1 meaning "none", then restores the radio
        /// buttons. Setting Checked already triggers SetPanel through the change handler. The final
        /// SetPanel call covers the case where no Checked value actually changed.
        /// </summary>
        public virtual void AcquireParameters()
        {
            this.pipeIndex = Application.Parameters.GetInt32("SetSizePanel.SizeIndex.Pipe", -1);
            this.copperRefrigerantPipeIndex = Application.Parameters.GetInt32("SetSizePanel.SizeIndex.CopperRefrigerantPipe", -1);
            this.refrigerantPipeIndex = Application.Parameters.GetInt32("SetSizePanel.SizeIndex.RefrigerantPipe", -1);
            this.rectDuctW = Application.Parameters.GetDouble("SetSizePanel.Size.RectDuctW", -1);
            this.rectDuctH = Application.Parameters.GetDouble("SetSizePanel.Size.RectDuctH", -1);
            this.circleDuct = Application.Parameters.GetDouble("SetSizePanel.Size.CircleDuct", -1);
            if (!this.ductMode)
            {
                // The saved index is used when present. Otherwise the boolean key chooses between
                // radioButton1 and radioButton3, and radioButton2 is never chosen on that path.
                if (Application.Parameters.ContainsKey("SetSizePanel.RadioButtonSelectedIndex.Pipe"))
                {
                    this.RadioButtonSelectedIndex = Application.Parameters.GetInt32("SetSizePanel.RadioButtonSelectedIndex.Pipe", 0);
                }
                else
                {
                    this.radioButton1.Checked = Application.Parameters.GetBoolean("SetSizePanel.Radio1.Pipe", true);
                    this.radioButton2.Checked = false;
                    this.radioButton3.Checked = (byte)((!this.radioButton1.Checked) ? 1 : 0) != 0;
                }
            }
            else
            {
                // Duct mode saves only radioButton1's state, so radioButton2 is derived as its
                // opposite.
                this.radioButton1.Checked = Application.Parameters.GetBoolean("SetSizePanel.Radio1.Duct", true);
                this.radioButton2.Checked = (byte)((!this.radioButton1.Checked) ? 1 : 0) != 0;
                this.radioButton3.Checked = false;
            }
            SetPanel();
        }

        /// <summary>
        /// Writes only the keys for this panel's family. Each stored value is the one last recorded
        /// by the selection handlers, not re-read from the lists.
        /// </summary>
        public virtual void UpdateParameters()
        {
            if (!this.ductMode)
            {
                Application.Parameters.set_Int32("SetSizePanel.SizeIndex.Pipe", this.pipeIndex);
                Application.Parameters.set_Int32("SetSizePanel.SizeIndex.CopperRefrigerantPipe", this.copperRefrigerantPipeIndex);
                Application.Parameters.set_Int32("SetSizePanel.SizeIndex.RefrigerantPipe", this.refrigerantPipeIndex);
                Application.Parameters.set_Int32("SetSizePanel.RadioButtonSelectedIndex.Pipe", this.RadioButtonSelectedIndex);
            }
            else
            {
                Application.Parameters.set_Double("SetSizePanel.Size.RectDuctW", this.rectDuctW);
                Application.Parameters.set_Double("SetSizePanel.Size.RectDuctH", this.rectDuctH);
                Application.Parameters.set_Double("SetSizePanel.Size.CircleDuct", this.circleDuct);
                Application.Parameters.set_Boolean("SetSizePanel.Radio1.Duct", this.radioButton1.Checked);
            }
        }

        /// <summary>
        /// Registers both size lists in group 0 for Enter-key focus movement. listBoxSize2 is
        /// registered even in modes where it is hidden.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.listBoxSize1, 0);
            list.Add(this.listBoxSize2, 0);
        }

        #endregion メソッド - インターフェースの実装

        #region メソッド

        /// <summary>
        /// Records the current three sizes before the setting is replaced and the list rebuilt. It
        /// then steps through every row until all three sizes match again. Example: if a pair with
        /// liquid 6.35 and gas 12.7 was selected and the new setting lists that pair at row 2, the
        /// loop stops at 2. If nothing matches, the loop ends on the last row, the "size undecided"
        /// entry. Each step also updates refrigerantPipeIndex through the change handler.
        /// </summary>
        public void SetRefrigerantSetting(Tools.RefrigerantSizeSetting setting)
        {
            double key1 = this.Size1;
            double key2 = this.Size2;
            double key3 = this.Size3;
            this.refrigerantSetting = setting.Clone();
            SetPanel();
            for (int i = 0; i < this.listBoxSize1.Items.Count; i++)
            {
                this.ListBox1Index = i;
                if ((key1 == this.Size1) && (key2 == this.Size2) && (key3 == this.Size3))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// In RectDuctMode this sets the width list. Every other mode is treated as round duct and
        /// inserts entries with the "φ" unit.
        /// </summary>
        public void SetSize1(double size)
        {
            if (this.RectDuctMode)
            {
                this.SetSize(this.listBoxSize1, this.valueListDuctW, size, "");
            }
            else
            {
                this.SetSize(this.listBoxSize1, this.valueListCircleDuct, size, "φ");
            }
        }

        public void SetSize2(double size)
        {
            this.SetSize(this.listBoxSize2, this.valueListDuctH, size, "");
        }

        /// <summary>
        /// Exchanges width and height through SetSize, so each value is inserted into the other
        /// list if it is missing. For example, W 300 and H 200 become SetSize1(200) and
        /// SetSize2(300). The swap button is shown only in RectDuctMode, the only mode where Size2
        /// is a list value.
        /// </summary>
        public void Swap()
        {
            double size2 = this.Size1;
            double size1 = this.Size2;
            this.SetSize1(size1);
            this.SetSize2(size2);
            ScrollToCenter();
        }
        #endregion メソッド

        /// <summary>
        /// SetPanel turns this button off in the copper and 2/3-pipe refrigerant modes.
        /// </summary>
        public bool IsDuctulatorButtonEnabled()
        {
            return this.ductulatorButton.Enabled;
        }

        #region メソッド - private

        /// <summary>
        /// Enter pressed anywhere inside the panel is sent to the main form as the Enter command.
        /// The key still goes on to the base processing.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if ((keyData == Keys.Return) && (this.ContainsFocus))
            {
                string command = "Cmd.Operation.Enter";
                Application.MainForm.OnCommand(command);
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Lays out the controls and refills both lists for the current mode, then restores the
        /// saved selection. The pipe modes restore by index, and the duct modes restore by size
        /// through SetSize.
        /// </summary>
        private void SetPanel()
        {
            if (this.RectDuctMode)
            {
                this.listBoxSize1.Width = this.listBoxSize2.Width;
                this.labelCross.Visible = true;
                this.listBoxSize2.Visible = true;
                this.flatButtonSwap.Visible = true;
            }
            else
            {
                // Stretches listBoxSize1 so that its right edge lines up with the swap button's
                // right edge. For example, with the swap button at X=150, width 30 and
                // listBoxSize1 at X=10, the width becomes 150 + (30 − 10) = 170, and the list then
                // ends at 180.
                System.Drawing.Point listBox1Pos = this.flatButtonSwap.Location;
                System.Drawing.Point listBox2Pos = this.listBoxSize1.Location;
                int listBoxSize = this.flatButtonSwap.Width - listBox2Pos.X;
                this.listBoxSize1.Width = listBox1Pos.X + listBoxSize;
                this.labelCross.Visible = false;
                this.listBoxSize2.Visible = false;
                this.flatButtonSwap.Visible = false;
            }
            if (this.ductMode)
            {
                this.radioButton1.Text = "矩形ダクト";
                this.radioButton2.Text = "スパイラル、フレキシブルダクト";
                this.radioButton3.Visible = false;
                this.flatButtonNum.Visible = true;
            }
            else
            {
                this.radioButton1.Text = "配管";
                this.radioButton2.Text = "冷媒用銅管";
                this.radioButton3.Text = "冷媒用銅管 (2、3管式)";
                this.radioButton3.Visible = true;
                this.flatButtonNum.Visible = false;
            }
            // Enabled again on every rebuild, so that only the two refrigerant branches below
            // leave it disabled.
            this.ductulatorButton.Enabled = true;

            // Every list ends with this "size undecided" entry. SetSize relies on it: size 0
            // selects the last row, and the insertion scan stops at this entry.
            ValueListItem unknownSize = new ValueListItem("サイズ未定", "サイズ未定");
            int listBoxIndex1 = 0;
            this.listBoxSize1.Items.Clear();
            this.listBoxSize2.Items.Clear();
            if (this.PipeMode)
            {
                this.listBoxSize1.Items.AddRange(Application.ValueLists["Pipe"].ToArray());
                this.listBoxSize1.Items.Add(unknownSize);
                listBoxIndex1 = this.pipeIndex;
            }
            else if (this.CopperRefrigerantPipeMode)
            {
                this.listBoxSize1.Items.AddRange(Application.ValueLists["Pipe_CopperRefrigerant"].ToArray());
                this.listBoxSize1.Items.Add(unknownSize);
                listBoxIndex1 = this.copperRefrigerantPipeIndex;
                this.ductulatorButton.Enabled = false;
            }
            else if (this.RefrigerantPipeMode)
            {
                // Refrigerant rows are strings with a tab between the name and the size text, not
                // ValueListItems. That is why Size1–Size3 read them by index.
                for (int i = 0; i < this.refrigerantSetting.Count; i++)
                {
                    this.listBoxSize1.Items.Add(string.Format("{0}\t{1}", this.refrigerantSetting.get_NameTextWithParenthesis(i), this.refrigerantSetting.get_SizeText(i)));
                }
                this.listBoxSize1.Items.Add(unknownSize);
                listBoxIndex1 = this.refrigerantPipeIndex;
                this.ductulatorButton.Enabled = false;
            }
            else if (this.RectDuctMode)
            {
                // Duct lists come from the working lists, so sizes inserted earlier survive. The
                // selection is made by size, and SetSize may insert a size that is missing.
                List<ValueListItem> valueList = this.valueListDuctW;
                this.listBoxSize1.Items.AddRange(valueList.ToArray());
                this.listBoxSize1.Items.Add(unknownSize);
                List<ValueListItem> valueList2 = this.valueListDuctH;
                this.listBoxSize2.Items.AddRange(valueList2.ToArray());
                this.listBoxSize2.Items.Add(unknownSize);
                this.SetSize1(this.rectDuctW);
                this.SetSize2(this.rectDuctH);
            }
            else if (this.CircleDuctMode)
            {
                List<ValueListItem> valueList = this.valueListCircleDuct;
                this.listBoxSize1.Items.AddRange(valueList.ToArray());
                this.listBoxSize1.Items.Add(unknownSize);
                this.SetSize1(this.circleDuct);
            }
            // The refrigerant settings button sits 2 pixels right of listBoxSize1 and is visible
            // only in RefrigerantPipeMode. Its Left is still set when it is hidden.
            this.refrigerantPipeSizeflatButton.Visible = this.RefrigerantPipeMode;
            int x = this.listBoxSize1.Right + 2;
            this.refrigerantPipeSizeflatButton.Left = x;

            // In the pipe family the radio buttons are placed to the right of the refrigerant
            // button's position.
            if (this.PipeMode || this.CopperRefrigerantPipeMode || this.RefrigerantPipeMode)
            {
                var space = Application.DpiHelper.ToDevice(6);
                this.radioButton1.Left = this.refrigerantPipeSizeflatButton.Right + space;
                this.radioButton2.Left = this.refrigerantPipeSizeflatButton.Right + space;
                this.radioButton3.Left = this.refrigerantPipeSizeflatButton.Right + space;

                // Restores the saved index when it is in range, and otherwise picks the middle
                // row. For example, 9 rows with a saved index of -1 give row 4.
                if (this.listBoxSize1.Items.Count > 0)
                {
                    if ((listBoxIndex1 >= 0) && (listBoxIndex1 < this.listBoxSize1.Items.Count))
                    {
                        this.listBoxSize1.SelectedIndex = listBoxIndex1;
                    }
                    else
                    {
                        this.listBoxSize1.SelectedIndex = (this.listBoxSize1.Items.Count / 2);
                    }
                }
                if (this.listBoxSize2.Items.Count > 0)
                {
                    if (this.listBoxSize2.Items.Count > 0)
                    {
                        this.listBoxSize2.SelectedIndex = 0;
                    }
                    else
                    {
                        this.listBoxSize2.SelectedIndex = this.listBoxSize2.Items.Count / 2;
                    }
                }
            }
            ScrollToCenter();
        }

        /// <summary>
        /// Keeps the selected row third from the top once its index is above 2; for example, index
        /// 7 sets TopIndex to 5. Lower indexes leave the scroll position unchanged.
        /// </summary>
        private void ScrollToCenter()
        {
            int index1 = this.listBoxSize1.SelectedIndex;
            int index2 = this.listBoxSize2.SelectedIndex;

            if (index1 > 2)
            {
                this.listBoxSize1.TopIndex = index1 - 2;
            }
            if (index2 > 2)
            {
                this.listBoxSize2.TopIndex = index2 - 2;
            }
        }

        /// <summary>
        /// Selects the given size in listBox, inserting it when it is missing. The same index is
        /// used in valueList, which stays aligned because the list box was filled from valueList in
        /// order, followed by the trailing entry.
        /// </summary>
        private void SetSize(ValleLia.Forms.Controls.WheelableNormalListBox listBox, List<ValueListItem> valueList, double size, string unit)
        {
            // An empty list is left untouched. A size of 0 selects the last row, the "size
            // undecided" entry. A negative size, such as the -1 default, selects the middle row.
            if (listBox.Items.Count == 0)
            {
                return;
            }
            if (size == 0)
            {
                listBox.SelectedIndex = listBox.Items.Count - 1;
                return;
            }
            if (size < 0)
            {
                listBox.SelectedIndex = listBox.Items.Count / 2;
                return;
            }
            // Scans for an exact match, or else for the first row that is larger or is the "size
            // undecided" entry, which marks the insertion point. Rows that are not ValueListItems
            // are skipped.
            int beforeIndex = -1;
            int i = -1;
            foreach (object item in listBox.Items)
            {
                i++;
                ValueListItem valueListItem = item as ValueListItem;
                if (valueListItem == null)
                {
                    continue;
                }
                double value = StringConvert.ToDouble(valueListItem.Value);
                if (value == size)
                {
                    listBox.SelectedIndex = i;
                    return;
                }
                if ((size < value) || (valueListItem.Value == "サイズ未定"))
                {
                    beforeIndex = i;
                    break;
                }
            }
            // Example: for rows 100, 150, 200 and the "size undecided" entry, size 175 is inserted
            // at index 2 as "175" plus the unit, then selected. If no insertion point was found,
            // the selection stays as it was.
            if (beforeIndex >= 0)
            {
                string text = string.Concat(size.ToString(), unit);
                string value = size.ToString();
                ValueListItem valueListItem = new ValueListItem(text, value);
                listBox.Items.Insert(beforeIndex, valueListItem);
                valueList.Insert(beforeIndex, valueListItem);
                listBox.SelectedIndex = beforeIndex;
            }
        }

        /// <summary>
        /// CheckedChanged fires for both the button being unchecked and the one being checked. A
        /// single switch therefore raises the event and rebuilds the panel twice, unless
        /// initializing is set.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.initializing)
            {
                raise_RadioButtonCheckedChanged(sender, e);
                SetPanel();
            }
        }

        /// <summary>
        /// Scrolls once the control has loaded, so that a selection made before then is shown.
        /// </summary>
        private void SetSizePanel_Load(object sender, EventArgs e)
        {
            ScrollToCenter();
        }

        /// <summary>
        /// Pipe modes store the row index. Duct modes store the parsed size, so that a later
        /// SetPanel can find the row again, or re-insert it, through SetSize.
        /// </summary>
        private void listBoxSize1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.PipeMode)
            {
                this.pipeIndex = this.listBoxSize1.SelectedIndex;
            }
            else if (this.CopperRefrigerantPipeMode)
            {
                this.copperRefrigerantPipeIndex = this.listBoxSize1.SelectedIndex;
            }
            else if (this.RefrigerantPipeMode)
            {
                this.refrigerantPipeIndex = this.listBoxSize1.SelectedIndex;
            }
            else if (this.RectDuctMode)
            {
                this.rectDuctW = this.Size1;
            }
            else if (this.CircleDuctMode)
            {
                this.circleDuct = this.Size1;
            }
        }

        /// <summary>
        /// Records Size2 on every change. Outside RectDuctMode, Size2 gives 0.
        /// </summary>
        private void listBoxSize2_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.rectDuctH = this.Size2;
        }

        private void flatButtonSwap_ButtonClick(object sender, EventArgs e)
        {
            this.Swap();
        }

        /// <summary>
        /// Raised with the panel itself as the sender and null event arguments.
        /// </summary>
        private void refrigerantPipeSizeflatButton_ButtonClick(object sender, EventArgs e)
        {
            this.raise_RefrigerantSettingClicked(this, null);
        }

        /// <summary>
        /// The dialog's values go through SetSize, so a typed size the lists lack is inserted. The
        /// height is applied only in RectDuctMode.
        /// </summary>
        private void flatButtonNum_ButtonClick(object sender, EventArgs e)
        {
            SetSizeDialog dialog = new SetSizeDialog(this.RectDuctMode);
            if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
            {
                this.SetSize1(dialog.Size1);
                if (this.RectDuctMode)
                {
                    this.SetSize2(dialog.Size2);
                }
                ScrollToCenter();
            }
        }

        /// <summary>
        /// Forwards the click with the original sender and arguments.
        /// </summary>
        private void ductulatorButton_ButtonClick(object sender, EventArgs e)
        {
            this.raise_DuctulatorButtonClick(sender, e);
        }

        #endregion メソッド - private
    }
}
