/*
 * Edits division settings with one value box whose meaning switches with a mode combo box. In
 * elbow mode this is an angle or a count, plus a reverse flag; in hopper mode it is a single
 * count. The constructor's flag fixes the mode and rearranges the layout once. IsAngle, DivAngle
 * and DivCount are derived from the combo box and value box rather than kept in fields. A panel
 * linked through InitContextPanel forwards each edit to another ElbowToScurvePanel, while an
 * unlinked one raises OnPanelChanged instead. skipEvent silences these handlers while values are
 * loaded from code, and values are persisted under per-mode keys in Application.Parameters.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// ElbowToScurvePanel の概要の説明です。
	/// </summary>
	public class ElbowToScurvePanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
        private System.Windows.Forms.CheckBox checkBoxRev;
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxMode;
        private ValleLia.Forms.Controls.ValueBox textBoxWithUnitAngleAndNumber;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components;
        
        /// <summary>
        /// Fixed by the constructor; false means hopper mode, where the combo box and check box are
        /// hidden and IsAngle always reads false.
        /// </summary>
        private bool IsElbowMode;
        /// <summary>
        /// Set when this instance is a context copy of another panel; its handlers then write into
        /// that panel instead of raising OnPanelChanged.
        /// </summary>
        private ElbowToScurvePanel contextRibbon;
        /// <summary>
        /// True while values are set from code, so the change handlers neither push to
        /// contextRibbon nor raise OnPanelChanged.
        /// </summary>
        private bool skipEvent;

        public ElbowToScurvePanel(bool isElbow)
        {
            // この呼び出しはデザイナで必要です。
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.Text = "作図方法";
            IsElbowMode = isElbow;

            // Elbow layout: the value box moves onto the combo box's row, starting at its old X
            // plus the combo width, drops its title and shrinks by the combo width so its right
            // edge stays put; for example, a box at X 10 beside a combo 60 wide moves to X 70 and
            // loses 60 of width.
            if (isElbow)
            {
                Point p = textBoxWithUnitAngleAndNumber.Location;
                int width = flatComboBoxMode.Width;
                Point p_t = new Point(p.X + width, flatComboBoxMode.Location.Y);

                textBoxWithUnitAngleAndNumber.Location = p_t;
                textBoxWithUnitAngleAndNumber.Title = "";
                textBoxWithUnitAngleAndNumber.TitleWidth = -1;
                this.textBoxWithUnitAngleAndNumber.Width -= flatComboBoxMode.Width;
            }
            else
            {
                // Hopper layout: the value box keeps its X but moves up to the combo row and shows
                // only the value, since the mode and reverse controls are hidden.
                Point p = flatComboBoxMode.Location;
                Point p_t = textBoxWithUnitAngleAndNumber.Location;
                Point p_n = new Point(p_t.X, p.Y);

                textBoxWithUnitAngleAndNumber.Location = p_n;
                textBoxWithUnitAngleAndNumber.Style = ValueBoxStyle.ValueOnly;

                flatComboBoxMode.Visible = false;
                checkBoxRev.Visible = false;
            }

            skipEvent = false;
        }

        /// <summary>
        /// 使用されているすべてのリソースをクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElbowToScurvePanel));
            this.checkBoxRev = new System.Windows.Forms.CheckBox();
            this.flatComboBoxMode = new ValleLia.Forms.Controls.FlatComboBox();
            this.textBoxWithUnitAngleAndNumber = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            // 
            // checkBoxRev
            // 
            resources.ApplyResources(this.checkBoxRev, "checkBoxRev");
            this.checkBoxRev.Name = "checkBoxRev";
            this.checkBoxRev.UseVisualStyleBackColor = true;
            this.checkBoxRev.CheckedChanged += new System.EventHandler(this.checkBoxRev_CheckedChanged);
            // 
            // flatComboBoxMode
            // 
            resources.ApplyResources(this.flatComboBoxMode, "flatComboBoxMode");
            this.flatComboBoxMode.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.flatComboBoxMode.ItemImageKeyArray = new string[0];
            this.flatComboBoxMode.ItemWidth = 60;
            this.flatComboBoxMode.Name = "flatComboBoxMode";
            this.flatComboBoxMode.Selected = 0;
            this.flatComboBoxMode.ShowCheckMarginFlag = false;
            this.flatComboBoxMode.SelectedChanged += new System.EventHandler(this.flatComboBoxMode_SelectedChanged);
            // 
            // textBoxWithUnitAngleAndNumber
            // 
            resources.ApplyResources(this.textBoxWithUnitAngleAndNumber, "textBoxWithUnitAngleAndNumber");
            this.textBoxWithUnitAngleAndNumber.Name = "textBoxWithUnitAngleAndNumber";
            this.textBoxWithUnitAngleAndNumber.Style = ValueBoxStyle.UnitAndValue;
            this.textBoxWithUnitAngleAndNumber.ValueType = ValleLia.Forms.Controls.ValueType.Angle;
            this.textBoxWithUnitAngleAndNumber.SelectedIndexChanged += new System.EventHandler(this.textBoxWithUnitAngleAndNumber_SelectedIndexChanged);
            this.textBoxWithUnitAngleAndNumber.ValueChanged += new System.EventHandler(this.textBoxWithUnitAngleAndNumber_ValueChanged);
            // 
            // ElbowToScurvePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.textBoxWithUnitAngleAndNumber);
            this.Controls.Add(this.flatComboBoxMode);
            this.Controls.Add(this.checkBoxRev);
            this.Name = "ElbowToScurvePanel";
            this.ResumeLayout(false);

        }
        #endregion

        #region ICommandChildPanel メンバ
        public virtual void AcquireParameters()
        {
            // Stored values are loaded with handlers suppressed so they are not reported as user
            // edits.
            skipEvent = true;

            if (IsElbowMode)
            {
                string key = "CmdPanel.Facility.ElbowToScurve.IsAngle";
                IsAngle = Application.Parameters.GetBoolean(key, false);
                key = "CmdPanel.Facility.ElbowToScurve.Reverse";
                Reverse = Application.Parameters.GetBoolean(key, false);
                // IsAngle must be restored before this call so the matching value list is loaded;
                // the stored value falls back to 2.0 in either elbow mode.
                SetDivAngleORDivCount();
                key = "CmdPanel.Facility.ElbowToScurve.ElbowAngleAndNumber";
                textBoxWithUnitAngleAndNumber.ValueDouble =  Application.Parameters.GetDouble(key, 2.0);
            }
            else
            {
                SetDivAngleORDivCount();
                string key = "CmdPanel.Facility.ElbowToScurve.HopperNumber";
                textBoxWithUnitAngleAndNumber.ValueDouble = Application.Parameters.GetDouble(key, 2.0);
            }

            skipEvent = false;
        }

        /// <summary>
        /// Writes the same keys that AcquireParameters reads; in hopper mode IsAngle and Reverse
        /// are not saved.
        /// </summary>
        public virtual void UpdateParameters()
        {
            if (IsElbowMode)
            {
                string key = "CmdPanel.Facility.ElbowToScurve.IsAngle";
                Application.Parameters.set_Boolean(key, IsAngle);
                key = "CmdPanel.Facility.ElbowToScurve.Reverse";
                Application.Parameters.set_Boolean(key, Reverse);
                key = "CmdPanel.Facility.ElbowToScurve.ElbowAngleAndNumber";
                Application.Parameters.set_Double(key, textBoxWithUnitAngleAndNumber.ValueDouble);
            }
            else
            {
                string key = "CmdPanel.Facility.ElbowToScurve.HopperNumber";
                Application.Parameters.set_Double(key, textBoxWithUnitAngleAndNumber.ValueDouble);
            }
        }
        #endregion

        public bool IsAngle
        {
            get
            {
                // Hopper mode has no angle option, so this is false whatever the hidden combo box
                // holds; otherwise index 0 means angle and any other index means count.
                if (!IsElbowMode)
                    return false;
                return (flatComboBoxMode.Selected == 0);
            }
            set
            {
                if (value)
                    flatComboBoxMode.Selected = 0;
                else
                    flatComboBoxMode.Selected = 1;
            }
        }
        public bool Reverse
        {
            get
            {
                return checkBoxRev.Checked;
            }
            set
            {
                checkBoxRev.Checked = value;
            }
        }
        /// <summary>
        /// DivAngle and DivCount share the one value box: whichever does not match IsAngle reads
        /// 0.0 and ignores writes. For example, with IsAngle true and 30 in the box, DivAngle is
        /// 30, DivCount is 0.0, and setting DivCount changes nothing.
        /// </summary>
        public double DivAngle
        {
            get
            {
                if (!IsAngle)
                    return 0.0;
                return textBoxWithUnitAngleAndNumber.ValueDouble;
            }
            set
            {
                if (IsAngle)
                    textBoxWithUnitAngleAndNumber.ValueDouble = value;
            }
        }
        public double DivCount
        {
            get
            {
                if (IsAngle)
                    return 0.0;
                return textBoxWithUnitAngleAndNumber.ValueDouble;
            }
            set
            {
                if (!IsAngle)
                    textBoxWithUnitAngleAndNumber.ValueDouble = value;
            }
        }
        public bool ReverseCheckBoxEnabled
        {
            get
            {
                return this.checkBoxRev.Enabled;
            }
            set
            {
                checkBoxRev.Enabled = value;
            }
        }
        public event EventHandler OnPanelChanged;

        /// <summary>
        /// Refills the value box list for the current mode: the angle list when IsAngle is true,
        /// otherwise the elbow count list in elbow mode, or the hopper count list.
        /// </summary>
        private void SetDivAngleORDivCount()
        {
            this.textBoxWithUnitAngleAndNumber.Items.Clear();
            if (IsAngle)
                this.textBoxWithUnitAngleAndNumber.Items.AddRange(Application.ValueLists["ElbowDivAngle"]);
            else
                if (IsElbowMode)
                this.textBoxWithUnitAngleAndNumber.Items.AddRange(Application.ValueLists["ElbowDivNumber"]);
            else
                this.textBoxWithUnitAngleAndNumber.Items.AddRange(Application.ValueLists["HopperDivNumber"]);
        }

        /// <summary>
        /// contextRibbon is stored first, but skipEvent blocks the handlers, so copying the linked
        /// panel's values does not echo back. IsAngle is copied before the list and value are set
        /// because both depend on it.
        /// </summary>
        public void InitContextPanel(ElbowToScurvePanel control)
        {
            contextRibbon = control;
            skipEvent = true;
            if (IsElbowMode)
            {
                this.IsAngle = control.IsAngle;
                this.Reverse = control.Reverse;
                // The context copy loses one value-box row of height in elbow mode; in hopper mode
                // it shrinks to exactly one row.
                int height = this.textBoxWithUnitAngleAndNumber.Height;
                this.Height -= height;
            }
            else
                this.Height = this.textBoxWithUnitAngleAndNumber.Height;
            
            SetDivAngleORDivCount();
            // Only the setter matching the copied IsAngle takes effect, so the linked panel's
            // value lands in the box once.
            DivAngle = control.DivAngle;
            DivCount = control.DivCount;
            skipEvent = false;
        }

        /// <summary>
        /// Linked copies push the change to the linked panel; unlinked panels notify listeners
        /// through OnPanelChanged with null event arguments.
        /// </summary>
        private void checkBoxRev_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!skipEvent)
            {
                if (contextRibbon != null)
                {
                    contextRibbon.Reverse = this.Reverse;
                }
                else if (OnPanelChanged != null)
                    OnPanelChanged(this,null);
            }
        }

        private void textBoxWithUnitAngleAndNumber_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!skipEvent)
            {
                if (contextRibbon != null)
                {
                    // Both values are pushed; the one for the other mode is 0.0 here, and the
                    // linked panel's setter ignores it as long as both panels agree on IsAngle.
                    contextRibbon.DivAngle = this.DivAngle;
                    contextRibbon.DivCount = this.DivCount;
                }
                else if (OnPanelChanged != null)
                    OnPanelChanged(this, null);
            }
        }

        /// <summary>
        /// IsAngle already reflects the new selection here. In the unlinked case the box therefore
        /// still holds the previous mode's value, and it is saved under the other mode's key.
        /// Switching to angle, for example, saves the box as ElbowDivCount, then loads
        /// ElbowDivAngle with 45.0 as the fallback. These keys are separate from
        /// ElbowAngleAndNumber, which AcquireParameters and UpdateParameters use.
        /// </summary>
        private void flatComboBoxMode_SelectedChanged(object sender, System.EventArgs e)
        {
            if (!skipEvent)
            {
                // Linked case: switch the linked panel's mode, rebuild this list, then read back
                // the linked panel's value for the new mode.
                if (contextRibbon != null)
                {
                    contextRibbon.IsAngle = this.IsAngle;
                    SetDivAngleORDivCount();
                    DivAngle = contextRibbon.DivAngle;
                    DivCount = contextRibbon.DivCount;
                }
                else
                {
                    // 現在値を退避する
                    if (IsAngle)
                        Application.Parameters.set_Double("CmdPanel.Facility.ElbowToScurve.ElbowDivCount", textBoxWithUnitAngleAndNumber.ValueDouble);
                    else
                        Application.Parameters.set_Double("CmdPanel.Facility.ElbowToScurve.ElbowDivAngle", textBoxWithUnitAngleAndNumber.ValueDouble);
                    // 項目セットを切り替えなおす
                    SetDivAngleORDivCount();
                    // 切り替えたセットの値をロードする
                    if (IsAngle)
                        textBoxWithUnitAngleAndNumber.ValueDouble = Application.Parameters.GetDouble("CmdPanel.Facility.ElbowToScurve.ElbowDivAngle", 45.0);
                    else
                        textBoxWithUnitAngleAndNumber.ValueDouble = Application.Parameters.GetDouble("CmdPanel.Facility.ElbowToScurve.ElbowDivCount", 2.0);
                }
            }
        }

        /// <summary>
        /// Typed values take the same path as picks from the list.
        /// </summary>
        private void textBoxWithUnitAngleAndNumber_ValueChanged(object sender, EventArgs e)
        {
            textBoxWithUnitAngleAndNumber_SelectedIndexChanged(sender, e);
        }
    }
}
