/*
 * Lets the user choose a duct system name and a number for duct numbering, with Overlap and
 * OverWrite options. The name combo is filled from the SystematicDuct entries of the
 * SystematicsDuct it is given. Choosing a name that is in the list sets the number to that entry's
 * MaxNo plus one; a name not in the list resets the number to 1. AcquireParameters and
 * UpdateParameters load and store the name and both options in the application parameters. The
 * list button edits a clone of the systems in a dialog and hands the result out through
 * UpdateSystematics, but the panel keeps its own data until SetSystematics is called.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ValleLia.Forms;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing {
    /// <summary>
    /// ダクト番号書き込みパネル クラス
    /// </summary>
    public class FabricateNumberingDuctPanel : System.Windows.Forms.UserControl, ValleLia.Commands.ICommandChildPanel
    {
        private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadlineName;
        private ValleLia.Forms.Controls.ValueBox numericUpDownNumber;
        private System.Windows.Forms.CheckBox checkBoxOverlap;
        private ValleLia.Forms.Controls.FlatButton buttonListUp;
        private ValleLia.Forms.Controls.FlatButton buttonPlus;
        private System.Windows.Forms.CheckBox checkBoxOverWrite;

        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Source of the combo entries. It may be null, and then the combo stays empty and the list
        /// button does nothing.
        /// </summary>
        private SystematicsDuct systematics = null;
        /// <summary>
        /// Last name seen by the change handler. The number is recomputed only when the name moves
        /// to a different listed entry, so a number the user typed survives repeated change events
        /// for the same name.
        /// </summary>
        private string comboTextBak;

        #region Constructor
        /// <summary>
        /// ダクト番号書き込みパネル クラス
        /// </summary>
        public FabricateNumberingDuctPanel(SystematicsDuct systematics)
        {
            //
            // Windows フォーム デザイナ サンポート
            //
            InitializeComponent();

            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            this.Text = "绘图设置";

            this.systematics = systematics;
            // This only fills the combo. The number is set later, by AcquireParameters or
            // SetSystematics through UpdateNumber.
            SetComboBox();
        }
        #endregion

        /// <summary> 
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer 生成コード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Drawing.FabricateNumberingDuctPanel));
            this.comboBoxWithHeadlineName = new ValleLia.Forms.Controls.ValueBox();
            this.numericUpDownNumber = new ValleLia.Forms.Controls.ValueBox();
            this.checkBoxOverlap = new System.Windows.Forms.CheckBox();
            this.buttonListUp = new ValleLia.Forms.Controls.FlatButton();
            this.buttonPlus = new ValleLia.Forms.Controls.FlatButton();
            this.checkBoxOverWrite = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // comboBoxWithHeadlineName
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineName, "comboBoxWithHeadlineName");
            this.comboBoxWithHeadlineName.Name = "comboBoxWithHeadlineName";
            this.comboBoxWithHeadlineName.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
            this.comboBoxWithHeadlineName.ValueChanged += new System.EventHandler(this.comboBoxWithHeadlineName_TextChanged);
            // 
            // numericUpDownNumber
            // 
            resources.ApplyResources(this.numericUpDownNumber, "numericUpDownNumber");
            this.numericUpDownNumber.Name = "numericUpDownNumber";
            this.numericUpDownNumber.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumericUpDown;
            this.numericUpDownNumber.UpDownMinimum = 1;
            this.numericUpDownNumber.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            // 
            // checkBoxOverlap
            // 
            resources.ApplyResources(this.checkBoxOverlap, "checkBoxOverlap");
            this.checkBoxOverlap.Name = "checkBoxOverlap";
            // 
            // buttonListUp
            // 
            resources.ApplyResources(this.buttonListUp, "buttonListUp");
            this.buttonListUp.FlatStyle = false;
            this.buttonListUp.Name = "buttonListUp";
            this.buttonListUp.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
            this.buttonListUp.ButtonClick += new System.EventHandler(this.buttonListUp_Click);
            // 
            // buttonPlus
            // 
            resources.ApplyResources(this.buttonPlus, "buttonPlus");
            this.buttonPlus.FlatStyle = false;
            this.buttonPlus.Name = "buttonPlus";
            this.buttonPlus.ButtonClick += new System.EventHandler(this.buttonPlus_Click);
            // 
            // checkBoxOverWrite
            // 
            resources.ApplyResources(this.checkBoxOverWrite, "checkBoxOverWrite");
            this.checkBoxOverWrite.Name = "checkBoxOverWrite";
            // 
            // FabricateNumberingDuctPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxOverWrite);
            this.Controls.Add(this.buttonPlus);
            this.Controls.Add(this.buttonListUp);
            this.Controls.Add(this.checkBoxOverlap);
            this.Controls.Add(this.numericUpDownNumber);
            this.Controls.Add(this.comboBoxWithHeadlineName);
            this.Name = "FabricateNumberingDuctPanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Public Properties
        /// <summary>
        /// 系统名称
        /// </summary>
        public string SystematicName {
            set {
                comboBoxWithHeadlineName.Value = value;
            }
            get {
                return (comboBoxWithHeadlineName.Value);
            }
        }
        /// <summary>
        /// 系统编号
        /// </summary>
        public short SystematicNumber {
            set {
                numericUpDownNumber.ValueInteger = value;
            }
            get {
                // The control's integer is narrowed to short on read.
                return ((short)numericUpDownNumber.ValueInteger);
            }
        }
        /// <summary>
        /// 配管编号写入
        /// </summary>
        public bool WriteNumber {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get {
                return (false);
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set {
            }
        }
        /// <summary>
        /// 重叠
        /// </summary>
        public bool Overlap {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return checkBoxOverlap.Checked; }
            set { checkBoxOverlap.Checked = value; }
        }
        /// <summary>
        /// 存在时覆盖
        /// </summary>
        public bool OverWrite {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return checkBoxOverWrite.Checked; }
            set { checkBoxOverWrite.Checked = value; }
        }
        /// <summary>
        /// 系统信息
        /// </summary>
        public SystematicsDuct SystematicsData {
            get {
                return (this.systematics);
            }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// 系统编号定型
        /// </summary>
        protected void UpdateNumber()
        {
            // Works from the selected index, not the typed text. For example, a selected entry
            // with MaxNo 4 gives 5, and no selection gives 1.
            if (comboBoxWithHeadlineName.SelectedIndex >= 0) {
                // An item that is not a SystematicDuct casts to null and also falls back to 1.
                SystematicDuct systematic = ((ArrayList)comboBoxWithHeadlineName.Items)[comboBoxWithHeadlineName.SelectedIndex] as SystematicDuct;
                if (systematic != null) {
                    numericUpDownNumber.Text = (systematic.MaxNo + 1).ToString();
                }
                else {
                    numericUpDownNumber.Text = "1";
                }
            }
            else {
                numericUpDownNumber.Text = "1";
            }
        }
        #endregion
        #region Public Event
        public delegate void UpdateSystematicsEventHandler(SystematicsDuct sms);
        public event UpdateSystematicsEventHandler UpdateSystematics;
        #endregion

        #region ICommandChildPanel 成员
        /// <summary>
        /// 参数获取
        /// </summary>
        public virtual void AcquireParameters()
        {
            // The name is restored first so that UpdateNumber can derive the number from it. The
            // number itself is not stored, only recomputed.
            comboBoxWithHeadlineName.Value = ValleLia.Application.Parameters.GetString("CmdPanel.Drawing.FabricateNumberingDuctPanel.SystematicName", "");
            Overlap = ValleLia.Application.Parameters.GetBoolean("CmdPanel.Drawing.FabricateNumberingDuctPanel.Overlap", false);
            OverWrite = ValleLia.Application.Parameters.GetBoolean("CmdPanel.Drawing.FabricateNumberingDuctPanel.OverWrite", false);

            UpdateNumber();
        }
        /// <summary>
        /// 参数书き出し
        /// </summary>
        public virtual void UpdateParameters()
        {
            ValleLia.Application.Parameters.set_String("CmdPanel.Drawing.FabricateNumberingDuctPanel.SystematicName", comboBoxWithHeadlineName.Value);
            ValleLia.Application.Parameters.set_Boolean("CmdPanel.Drawing.FabricateNumberingDuctPanel.Overlap", Overlap);
            ValleLia.Application.Parameters.set_Boolean("CmdPanel.Drawing.FabricateNumberingDuctPanel.OverWrite", OverWrite);
        }
        #endregion

        /// <summary>
        /// ナンバーのカウントアップ
        /// </summary>
        public void Increment()
        {
            // Steps the number up through the control's own up button, so the control's limits and
            // step apply.
            numericUpDownNumber.UpButton();
        }

        /// <summary>
        /// 系统更新
        /// </summary>
        public void SystematicsUpdate()
        {
            // Unlike SetSystematics, this rebuilds the list without renumbering, so the current
            // number is kept.
            SetComboBox();
        }

        /// <summary>
        /// 系统设置
        /// </summary>
        /// <param name="sms">系统</param>
        public void SetSystematics(SystematicsDuct sms)
        {
            // The new data must be in place before the combo is rebuilt, and the combo before
            // UpdateNumber, because UpdateNumber reads the selected item.
            systematics = sms;
            SetComboBox();

            // 编号设置
            UpdateNumber();
        }

        /// <summary>
        /// 系统名称ComboBox设置
        /// </summary>
        public void SetComboBox()
        {
            // The current text is saved before Clear so the user's name survives the rebuild and
            // can be reselected.
            string val = comboBoxWithHeadlineName.Value;
            comboBoxWithHeadlineName.Items.Clear();
            if (systematics != null) {
                // List order follows the dictionary's Values enumeration.
                foreach (SystematicDuct sms in systematics.SystematicsDic.Values) {
                    comboBoxWithHeadlineName.Items.Add(sms);
                }
                comboBoxWithHeadlineName.Value = (val);
                for (int i = 0; i < comboBoxWithHeadlineName.Items.Count; i++) {
                    // An entry matches when its ToString equals the text exactly; the first match
                    // becomes the selection.
                    if (comboBoxWithHeadlineName.Items[i].ToString() == comboBoxWithHeadlineName.Value) {
                        comboBoxWithHeadlineName.SelectedIndex = i;
                        break;
                    }
                }
            }
        }
        private void buttonListUp_Click(object sender, System.EventArgs e)
        {
            if (systematics == null) {
                return;
            }
            // The dialog works on a clone, so cancelling it leaves the panel's systems untouched.
            FabricateNumberingDuctDialog dlg = new FabricateNumberingDuctDialog((SystematicsDuct)(systematics.Clone()));
            dlg.SetName(comboBoxWithHeadlineName.Value);
            if (ValleLia.Application.ModalDialog.Show(dlg, this) == DialogResult.OK) {
                if (UpdateSystematics != null) {
                    // Only the edited copy is raised. A subscriber must call SetSystematics or
                    // SystematicsUpdate for the combo to show it.
                    UpdateSystematics(dlg.EditedSystematics);
                }
            }
        }

        private void comboBoxWithHeadlineName_TextChanged(object sender, System.EventArgs e)
        {
            // There are three outcomes. A listed name that differs from the last one recomputes
            // the number. The same listed name changes nothing. A name not in the list resets the
            // number to 1.
            for (int i = 0; i < comboBoxWithHeadlineName.Items.Count; i++) {
                if (comboBoxWithHeadlineName.Items[i].ToString() == comboBoxWithHeadlineName.Value) {
                    if (comboTextBak != comboBoxWithHeadlineName.Value) {
                        UpdateNumber();
                        comboTextBak = comboBoxWithHeadlineName.Value;
                    }
                    return;
                }
            }
            numericUpDownNumber.Text = "1";
            comboTextBak = comboBoxWithHeadlineName.Value;
        }

        /// <summary>
        /// '+' 按钮按下事件
        /// </summary>
        public void buttonPlus_Click(object sender, System.EventArgs e)
        {
            // The current name is replaced by the count-up text that StringConvert.GetCountupText
            // derives from it.
            comboBoxWithHeadlineName.Value = StringConvert.GetCountupText(comboBoxWithHeadlineName.Value);
        }
    }
}
