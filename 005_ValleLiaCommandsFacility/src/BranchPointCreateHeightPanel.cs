/*
 * A WinForms panel that collects the height settings for creating a branch point. It reads the
 * level of a chosen floor from a FloorHeightSetting, and the branch height is that level plus the
 * route height in heightComboBox1. In plan mode it hides the floor and height controls and shows a
 * choice of start up, start down or same height, plus a pitch box. AcquireParameters loads stored
 * values from Parameters into the controls and UpdateParameters writes them back. Control changes
 * raise Height_Changed; the radio buttons raise it only when one becomes checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
#region ValleLia Namespace imports
using ValleLia;
using ValleLia.Math;
using ValleLia.Primitives;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Commands;
using ValleLia.Commands.Drawing;
using ValleLia.Commands.Fabricate;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
#endregion
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using FloorHeightSetting = ValleLia.Tools.FloorHeightSetting;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 分岐点作成の高さ設定パネル
    /// </summary>
    public class BranchPointCreateHeightPanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel
    {
        private FlatComboBox flatComboBox1;
        private HeightComboBox heightComboBox1;
        private CheckBox checkBox1;
        private RadioButton radioButtonStartUp;
        private RadioButton radioButtonStartDown;
        private RadioButton radioButtonSameHeight;
        private Panel panelPlan;
        private TextBoxWithUnit textBoxWithUnitPitch;

        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// When true, the panel shows the up/down/same-height controls instead of the floor and
        /// height controls, and UpdateParameters saves only those.
        /// </summary>
        private bool planMode = false;
        private FloorHeightSetting floorSetting = null;
        private SettingsProvider documentSettings;
        private int pipeKind = 0;
        /// <summary>
        /// Holds 1 for start up, -1 for start down and 0 for same height. The radio-button handlers
        /// and AcquireParameters set it, and UpDownFlag exposes it.
        /// </summary>
        private int upDownFlag = 0;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pipeKind">配管種別</param>
        /// <param name="setting">フロアの高さ設定</param>
        /// <param name="documentsettings">ドキュメント毎の記憶領域</param>
        /// <param name="planMode">平面図作成モード</param>
        public BranchPointCreateHeightPanel(int pipeKind, FloorHeightSetting setting, SettingsProvider documentsettings, bool planMode)
        {
            // Must run first, because every later line uses controls that are created here.
            this.InitializeComponent();

            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            // Going through the property instead of the field also sets AlignmentV on
            // heightComboBox1, so the combo must already exist.
            this.PipeKind = pipeKind;
            this.planMode = planMode;
            this.floorSetting = setting;
            this.documentSettings = documentsettings;
            // Height and BaseFloorName look floors up by their index in this list, so the list
            // order must match the names used by floorSetting.
            this.flatComboBox1.Items.AddRange(setting.GetNamesArray());
            // The same rule checkBox1_CheckedChanged keeps: both combos are usable only while the
            // checkbox is ticked.
            this.heightComboBox1.Enabled = this.checkBox1.Checked;
            this.flatComboBox1.Enabled = this.checkBox1.Checked;

            // The panel width is taken from panelPlan, so the plan controls decide the panel's
            // size in this mode.
            if (this.planMode)
            {
                Size size = this.panelPlan.Size;
                this.Width = size.Width;
                this.checkBox1.Visible = false;
                this.flatComboBox1.Visible = false;
                this.flatComboBox1.Visible = false;
                this.heightComboBox1.Visible = false;
                this.radioButtonStartUp.Visible = true;
                this.radioButtonStartDown.Visible = true;
                this.radioButtonSameHeight.Visible = true;
                this.textBoxWithUnitPitch.Visible = true;
                // The flag is set again from the radio buttons when AcquireParameters runs.
                this.upDownFlag = 0;
            }
            this.Text = "高さ";
        }

        #region Componenet Designer generated code
        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BranchPointCreateHeightPanel));
            this.flatComboBox1 = new ValleLia.Forms.Controls.FlatComboBox();
            this.heightComboBox1 = new ValleLia.Forms.Controls.HeightComboBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.radioButtonStartUp = new System.Windows.Forms.RadioButton();
            this.radioButtonStartDown = new System.Windows.Forms.RadioButton();
            this.radioButtonSameHeight = new System.Windows.Forms.RadioButton();
            this.panelPlan = new System.Windows.Forms.Panel();
            this.textBoxWithUnitPitch = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.panelPlan.SuspendLayout();
            this.SuspendLayout();
            // 
            // flatComboBox1
            // 
            resources.ApplyResources(this.flatComboBox1, "flatComboBox1");
            this.flatComboBox1.ItemImageKeyArray = new string[0];
            this.flatComboBox1.ItemWidth = 60;
            this.flatComboBox1.Name = "flatComboBox1";
            this.flatComboBox1.SelectedChanged += new System.EventHandler(this.flatComboBox1_SelectedChanged);
            // 
            // heightComboBox1
            // 
            resources.ApplyResources(this.heightComboBox1, "heightComboBox1");
            this.heightComboBox1.Name = "heightComboBox1";
            this.heightComboBox1.VerticalAlignmentChanged += new System.EventHandler(this.heightComboBox1_VerticalAlignmentChanged);
            this.heightComboBox1.TextChanged += new System.EventHandler(this.heightComboBox1_TextChanged);
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // radioButtonStartUp
            // 
            resources.ApplyResources(this.radioButtonStartUp, "radioButtonStartUp");
            this.radioButtonStartUp.Checked = true;
            this.radioButtonStartUp.Name = "radioButtonStartUp";
            this.radioButtonStartUp.TabStop = true;
            this.radioButtonStartUp.UseVisualStyleBackColor = true;
            this.radioButtonStartUp.CheckedChanged += new System.EventHandler(this.RadioButtonStartUp_CheckedChanged);
            // 
            // radioButtonStartDown
            // 
            resources.ApplyResources(this.radioButtonStartDown, "radioButtonStartDown");
            this.radioButtonStartDown.Name = "radioButtonStartDown";
            this.radioButtonStartDown.UseVisualStyleBackColor = true;
            this.radioButtonStartDown.CheckedChanged += new System.EventHandler(this.RadioButtonStartDown_CheckedChanged);
            // 
            // radioButtonSameHeight
            // 
            resources.ApplyResources(this.radioButtonSameHeight, "radioButtonSameHeight");
            this.radioButtonSameHeight.Name = "radioButtonSameHeight";
            this.radioButtonSameHeight.UseVisualStyleBackColor = true;
            this.radioButtonSameHeight.CheckedChanged += new System.EventHandler(this.RadioButtonSameHeight_CheckedChanged);
            // 
            // panelPlan
            // 
            resources.ApplyResources(this.panelPlan, "panelPlan");
            this.panelPlan.Controls.Add(this.textBoxWithUnitPitch);
            this.panelPlan.Name = "panelPlan";
            // 
            // textBoxWithUnitPitch
            // 
            resources.ApplyResources(this.textBoxWithUnitPitch, "textBoxWithUnitPitch");
            this.textBoxWithUnitPitch.Name = "textBoxWithUnitPitch";
            this.textBoxWithUnitPitch.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWithUnitPitch.TextChanged += new System.EventHandler(TextBoxWithUnitPitch_TextChanged);
            // 
            // BranchPointCreateHeightPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.flatComboBox1);
            this.Controls.Add(this.heightComboBox1);
            this.Controls.Add(this.radioButtonSameHeight);
            this.Controls.Add(this.radioButtonStartDown);
            this.Controls.Add(this.radioButtonStartUp);
            this.Controls.Add(this.panelPlan);
            this.Name = "BranchPointCreateHeightPanel";
            this.panelPlan.ResumeLayout(false);
            this.panelPlan.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        ///  高さの値
        /// </summary>
        public double Height
        {
            get
            {
                // Stays 0 when no valid floor is selected, so the height is then just the route
                // height.
                double baseHeight = 0.0;
                if (this.flatComboBox1.Selected >= 0 && this.flatComboBox1.Selected < this.flatComboBox1.Items.Count)
                {
                    this.floorSetting.GetFloorLevel(this.flatComboBox1.Items[this.flatComboBox1.Selected].ToString(), ref baseHeight);
                }
                // Example: floor level 3000 and route height 500 give 3500.
                return (this.heightComboBox1.RouteHeight + baseHeight);
            }
            set
            {
                double baseHeight = 0.0;
                if (this.flatComboBox1.Selected >= 0 && this.flatComboBox1.Selected < this.flatComboBox1.Items.Count)
                {
                    this.floorSetting.GetFloorLevel(this.flatComboBox1.Items[this.flatComboBox1.Selected].ToString(), ref baseHeight);
                }
                // Inverse of the getter. Setting 3500 with floor level 3000 stores 500, after
                // rounding by Calc.BasePointRound.
                double calcHeight = Calc.BasePointRound(value - baseHeight);

                // 高さを履歴に記憶
                if (calcHeight == (int)calcHeight)          // 整数の時、、、
                {
                    this.heightComboBox1.AddHistory(calcHeight);
                }
                this.heightComboBox1.RouteHeight = calcHeight;
            }
        }

        /// <summary>
        /// フロアの基準高さの名称文字列
        /// </summary>
        public string BaseFloorName
        {
            get
            {
                if (this.flatComboBox1.Selected >= 0 && this.flatComboBox1.Selected < this.flatComboBox1.Items.Count)
                {
                    return this.flatComboBox1.Items[this.flatComboBox1.Selected].ToString();
                }
                else
                {
                    // An empty string means no valid floor is selected.
                    return "";
                }
            }
            set
            {
                // A null or empty name leaves the current selection as it is. A name that is not
                // in the list also changes nothing, and the first matching entry wins.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                for (int i = 0; i < this.flatComboBox1.Items.Count; i++)
                {
                    if (this.flatComboBox1.Items[i].ToString() == value)
                    {
                        this.flatComboBox1.Selected = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 配管位置(0:上部標準、1:管中心標準 2:下部標準)
        /// </summary>
        public int AlignmentV
        {
            // Stored in heightComboBox1 itself, so the alignment and the route height live in the
            // same control.
            get { return this.heightComboBox1.VerticalAlignment; }
            set { this.heightComboBox1.VerticalAlignment = value; }
        }

        /// <summary>
        /// ドロップダウンを使って配管を作成する-使うかどうか
        /// </summary>
        public bool UseHeight
        {
            get { return this.checkBox1.Checked; }
            set { this.checkBox1.Checked = value; }
        }

        /// <summary>
        /// 配管種別
        /// </summary>
        public int PipeKind
        {
            get
            {
                return this.pipeKind;
            }
            set
            {
                this.pipeKind = value;
                // Pipe kind 1 defaults to alignment 2 (bottom, per the AlignmentV comment). Every
                // other kind gets 0.
                if (value == 1)
                {
                    this.AlignmentV = 2;
                }
                else
                {
                    this.AlignmentV = 0;
                }
            }
        }

        /// <summary>
        /// Read-only. It changes only through the radio buttons and AcquireParameters.
        /// </summary>
        public int UpDownFlag
        {
            get { return upDownFlag; }
        }
        /// <summary>
        /// ピッチ
        /// </summary>
        public double Pitch
        {
            get
            {
                // Reading this property has a side effect. A negative entry such as -150 is
                // rewritten as 150 in the box, which fires its TextChanged, and 150 is returned.
                double val = this.textBoxWithUnitPitch.ValueDouble;
                if (val < 0)
                { //常に正の数として戻り値を返す
                    this.textBoxWithUnitPitch.ValueDouble = -val;
                }
                return System.Math.Abs(val);
            }
            set { this.textBoxWithUnitPitch.ValueDouble = value; }
        }

        /// <summary>
        /// パラメータ名を取得する
        /// </summary>
        protected string GetHeightParameterName()
        {
            // Kinds 1 to 3 share one stored height key and every other kind uses the other. This
            // keeps separate height histories for the two groups.
            switch (this.pipeKind)
            {
                case 1:
                case 2:
                case 3:
                    return "CmdPanel.Facility.BranchPointCreateHeightPanel.DuctHeight";
                default:
                    return "CmdPanel.Facility.BranchPointCreateHeightPanel.PipeHeight";
            }
        }
        /// <summary>
        /// パラメータの値を値保存用の場所(レジストリやファイル)から取り出す
        /// </summary>
        public virtual void AcquireParameters()
        {
            string key = "CmdPanel.Facility.BranchPointCreateHeightPanel.";
            int index;
            string heightKey = GetHeightParameterName();

            var list = new List<double>();
            // Checks up to ten numbered keys and skips missing ones, so gaps close up. For
            // example, if only keys 0 and 2 exist, the history gets two entries.
            for (index = 0; index < 10; ++index)
            {
                if (Parameters.ContainsKey(heightKey + index))
                {
                    list.Add(Parameters.GetDouble(heightKey + index, 0.0));
                }
            }
            this.heightComboBox1.SetHistories(list.ToArray());
            // The current route height is stored under the unnumbered key.
            this.heightComboBox1.RouteHeight = Parameters.GetDouble(heightKey, 0.0);
            this.checkBox1.Checked = Parameters.GetBoolean(key + "UseHeight", true);

            // Kind 0 uses the Pipe keys, which default to start down. Every other kind uses the
            // Duct keys, which default to start up. The pitch defaults to 100 and is stored under
            // keys with the PipingCreateUpDnPanel prefix.
            if (this.PipeKind == 0)
            {
                Pitch = Parameters.GetDouble("CmdPanel.Facility.PipingCreateUpDnPanel.Pitch.Pipe", 100.0);
                // Setting Checked fires the radio handlers, which may raise Height_Changed while
                // the panel is still loading.
                this.radioButtonStartUp.Checked = Parameters.GetBoolean(key + "Pipe." + "StartUp", false);
                this.radioButtonStartDown.Checked = Parameters.GetBoolean(key + "Pipe." + "StartDown", true);
                this.radioButtonSameHeight.Checked = Parameters.GetBoolean(key + "Pipe." + "SameHeight", false);
            }
            else
            {
                Pitch = Parameters.GetDouble("CmdPanel.Facility.PipingCreateUpDnPanel.Pitch.Duct", 100.0);
                this.radioButtonStartUp.Checked = Parameters.GetBoolean(key + "Duct." + "StartUp", true);
                this.radioButtonStartDown.Checked = Parameters.GetBoolean(key + "Duct." + "StartDown", false);
                this.radioButtonSameHeight.Checked = Parameters.GetBoolean(key + "Duct." + "SameHeight", false);
            }
            // The pitch box is disabled only when same height is chosen.
            bool bFlag = this.radioButtonSameHeight.Checked ? false : true;
            this.textBoxWithUnitPitch.Enabled = bFlag;

            // Worked out after all three assignments, so the result matches the final radio state.
            // If none is checked, the flag falls to 0.
            if (this.radioButtonStartUp.Checked)
            {
                this.upDownFlag = 1;
            }
            else if (this.radioButtonStartDown.Checked)
            {
                this.upDownFlag = -1;
            }
            else
            {
                this.upDownFlag = 0;
            }
        }
        /// <summary>
        /// パラメータの値を値保存用の場所に保存する
        /// </summary>
        public virtual void UpdateParameters()
        {
            string key = "CmdPanel.Facility.BranchPointCreateHeightPanel.";

            // Plan mode saves only the pitch and direction choices, and the other mode saves only
            // the height settings. AcquireParameters, by contrast, loads both groups.
            if (this.planMode)
            {
                //ピッチ
                if (this.PipeKind == 0)
                {
                    // Reading Pitch here can also turn a negative entry in the box positive before
                    // it is stored.
                    Parameters.set_Double("CmdPanel.Facility.PipingCreateUpDnPanel.Pitch.Pipe", this.Pitch);
                    Parameters.set_Boolean(key + "Pipe." + "StartUp", this.radioButtonStartUp.Checked);
                    Parameters.set_Boolean(key + "Pipe." + "StartDown", this.radioButtonStartDown.Checked);
                    Parameters.set_Boolean(key + "Pipe." + "SameHeight", this.radioButtonSameHeight.Checked);
                }
                else
                {
                    Parameters.set_Double("CmdPanel.Facility.PipingCreateUpDnPanel.Pitch.Duct", this.Pitch);
                    //配管を上げる、下げるの処理方法
                    Parameters.set_Boolean(key + "Duct." + "StartUp", this.radioButtonStartUp.Checked);
                    Parameters.set_Boolean(key + "Duct." + "StartDown", this.radioButtonStartDown.Checked);
                    Parameters.set_Boolean(key + "Duct." + "SameHeight", this.radioButtonSameHeight.Checked);
                }
            }
            else
            {
                string heightKey = GetHeightParameterName();

                double[] histories = this.heightComboBox1.GetHistories();
                int startIndex = 0;
                // Keeps only the newest ten entries. With 13 histories, startIndex is 3 and
                // entries 3 to 12 are written to keys 0 to 9.
                if (histories.Length > 10)
                {
                    startIndex = histories.Length - 10;
                }
                // False only when the history is empty, in which case no numbered key is written.
                if (startIndex < histories.Length)
                {
                    for (int index = startIndex; index < histories.Length; index++)
                    {
                        var history = histories[index];
                        Parameters.set_Double(heightKey + (index - startIndex), history);
                    }
                }
                Parameters.set_Double(heightKey, this.heightComboBox1.RouteHeight);
                Parameters.set_Boolean(key + "UseHeight", this.checkBox1.Checked);
            }
        }

        /// <summary>
        /// 基準面の値を値保存用の場所(レジストリやファイル)から取り出す
        /// </summary>
        /// <param name="baseFloor">比較対象の基準面名</param>
        public virtual void AcquireBaseFloor(string baseFloor)
        {
            // Selects the floor by its name.
            this.flatComboBox1.SelectedItem = baseFloor;
        }

        /// <summary>
        /// 基準の値を値保存用の場所に保存する
        /// </summary>
        public virtual void UpdateBaseFloor(ref string baseFloor)
        {
            // Returns the current floor selection to the caller through the ref argument.
            baseFloor = this.flatComboBox1.SelectedItem;
        }

        /// <summary>
        ///  高さ寸法を履歴に記憶
        /// </summary>
        public void AddHistory(double height)
        {
            // 高さを履歴に記憶
            if (height == (int)height)          // 整数の時、、、
            {
                // Unlike the Height setter, this checks for a whole number before rounding, and it
                // does not change the route height.
                this.heightComboBox1.AddHistory(Calc.BasePointRound(height));
            }
        }

        /// <summary>
        /// Raised by the control handlers below so the owner can react to any height-related
        /// change.
        /// </summary>
        public event EventHandler Height_Changed;

        private void heightComboBox1_VerticalAlignmentChanged(object sender, EventArgs e)
        {
            this.Height_Changed?.Invoke(this, e);
        }

        private void heightComboBox1_TextChanged(object sender, EventArgs e)
        {
            this.Height_Changed?.Invoke(this, e);
        }

        private void flatComboBox1_SelectedChanged(object sender, EventArgs e)
        {
            this.Height_Changed?.Invoke(this, e);
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the combos' enabled state tied to the checkbox, as the constructor does.
            this.heightComboBox1.Enabled = this.checkBox1.Checked;
            this.flatComboBox1.Enabled = this.checkBox1.Checked;

            this.Height_Changed?.Invoke(this, e);
        }

        private void RadioButtonStartUp_CheckedChanged(object sender, EventArgs e)
        {
            // Each radio switch fires twice, once for the button losing its check and once for the
            // one gaining it. Acting only on the checked side sets the flag and raises the event
            // once per switch.
            if (this.radioButtonStartUp.Checked)
            {
                this.upDownFlag = 1;
                // The same-height button is unchecked at this point in a normal switch, so the
                // pitch box becomes enabled.
                bool bFlag = this.radioButtonSameHeight.Checked ? false : true;
                this.textBoxWithUnitPitch.Enabled = bFlag;
                this.Height_Changed?.Invoke(this, e);
            }
        }

        private void RadioButtonStartDown_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButtonStartDown.Checked)
            {
                this.upDownFlag = -1;
                // Like the start-up case, this enables the pitch box and records -1.
                bool bFlag = this.radioButtonSameHeight.Checked ? false : true;
                this.textBoxWithUnitPitch.Enabled = bFlag;
                this.Height_Changed?.Invoke(this, e);
            }
        }

        private void RadioButtonSameHeight_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButtonSameHeight.Checked)
            {
                this.upDownFlag = 0;
                // This is always false here, so choosing same height disables the pitch box.
                bool bFlag = this.radioButtonSameHeight.Checked ? false : true;
                this.textBoxWithUnitPitch.Enabled = bFlag;
                this.Height_Changed?.Invoke(this, e);
            }
        }
        private void TextBoxWithUnitPitch_TextChanged(object sender, EventArgs e)
        {
            // Pitch edits are reported like height edits, including the rewrite that the Pitch
            // getter makes.
            this.Height_Changed?.Invoke(this, e);
        }

        /// <summary> 
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer container when disposing explicitly, before the base control
            // cleans up.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
