/*
 * A command child panel that chooses how wires are rearranged. Radio buttons pick numeric mode or
 * two-point mode. In numeric mode a combo box picks either a paper pitch (index 0) or a model
 * pitch, and only the matching ValueBox is shown. The panel works in two roles. Used alone,
 * AcquireParameters and UpdateParameters load and save its values in Parameters, and user edits
 * raise RearrangeModeChanged or PitchChanged. Bound to another panel through InitContextPanel, the
 * same edits are written into that panel's properties and no event is raised. The isInitializing
 * flag stops this forwarding while values are being set from code.
 */
using System;

using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// ElectricWireRearrangePanel
    /// </summary>
    public class ElectricWireRearrangePanel : UserControl, ICommandChildPanel
    {
        private FlatComboBox flatComboBoxPaperScale;
        private ValueBox valueBoxPitchOfPaper;
        private ValueBox valueBoxPitchOfModel;
        private RadioButton radioButtonNumeric;
        private RadioButton radioButton2Points;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// When this is set, edits are copied into this panel instead of raising this panel's
        /// events.
        /// </summary>
        private ElectricWireRearrangePanel ribbonPanel;
        /// <summary>
        /// True while values are set from code, so the change handlers do not forward or raise
        /// anything.
        /// </summary>
        private bool isInitializing;

        public ElectricWireRearrangePanel()
        {
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);

            this.Text = "Editing method";
            ValueList valueList;
            ValueList valueList2;

            string name = "ElectricWireRearrangePitchOfPaper";
            valueList = ValleLia.Application.ValueLists[name];
            // Both value lists are optional; if a list is missing, the matching box keeps an empty
            // preset list.
            if (valueList != null)
            {
                this.valueBoxPitchOfPaper.Items.AddRange(valueList.GetValueArray());
            }
            name = "ElectricWireRearrangePitchOfModel";
            valueList2 = ValleLia.Application.ValueLists[name];
            if (valueList2 != null)
            {
                this.valueBoxPitchOfModel.Items.AddRange(valueList2.GetValueArray());
            }
        }

        #region VS

        /// <summary>
        /// リソースのクリーンアップ
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region component

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElectricWireRearrangePanel));
            this.flatComboBoxPaperScale = new ValleLia.Forms.Controls.FlatComboBox();
            this.valueBoxPitchOfPaper = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxPitchOfModel = new ValleLia.Forms.Controls.ValueBox();
            this.radioButtonNumeric = new System.Windows.Forms.RadioButton();
            this.radioButton2Points = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // flatComboBoxPaperScale
            // 
            resources.ApplyResources(this.flatComboBoxPaperScale, "flatComboBoxPaperScale");
            this.flatComboBoxPaperScale.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.flatComboBoxPaperScale.FlatStyle = false;
            this.flatComboBoxPaperScale.ItemImageKeyArray = new string[0];
            this.flatComboBoxPaperScale.ItemWidth = 60;
            this.flatComboBoxPaperScale.Name = "flatComboBoxPaperScale";
            this.flatComboBoxPaperScale.SelectedChanged += new System.EventHandler(this.FlatComboBoxScaleSize_SelectedChanged);
            // 
            // valueBoxPitchOfPaper
            // 
            resources.ApplyResources(this.valueBoxPitchOfPaper, "valueBoxPitchOfPaper");
            this.valueBoxPitchOfPaper.Name = "valueBoxPitchOfPaper";
            this.valueBoxPitchOfPaper.Style = ValleLia.Forms.Controls.ValueBoxStyle.Comboable;
            this.valueBoxPitchOfPaper.ValueType = ValleLia.Forms.Controls.ValueType.Real;
            this.valueBoxPitchOfPaper.ValueChanged += new System.EventHandler(ValueBoxPitchOfPaper_ValueChanged);
            // 
            // valueBoxPitchOfModel
            // 
            resources.ApplyResources(this.valueBoxPitchOfModel, "valueBoxPitchOfModel");
            this.valueBoxPitchOfModel.Name = "valueBoxPitchOfModel";
            this.valueBoxPitchOfModel.Style = ValleLia.Forms.Controls.ValueBoxStyle.Comboable;
            this.valueBoxPitchOfModel.ValueType = ValleLia.Forms.Controls.ValueType.Real;
            this.valueBoxPitchOfModel.ValueChanged += new System.EventHandler(ValueBoxPitchOfModel_ValueChanged);
            // 
            // radioButtonNumeric
            // 
            resources.ApplyResources(this.radioButtonNumeric, "radioButtonNumeric");
            this.radioButtonNumeric.Checked = true;
            this.radioButtonNumeric.Name = "radioButtonNumeric";
            this.radioButtonNumeric.TabStop = true;
            this.radioButtonNumeric.UseVisualStyleBackColor = true;
            this.radioButtonNumeric.CheckedChanged += new System.EventHandler(this.RadioButtons_CheckedChanged);
            // 
            // radioButton2Points
            // 
            resources.ApplyResources(this.radioButton2Points, "radioButton2Points");
            this.radioButton2Points.Name = "radioButton2Points";
            this.radioButton2Points.UseVisualStyleBackColor = true;
            this.radioButton2Points.CheckedChanged += new System.EventHandler(this.RadioButtons_CheckedChanged);
            // 
            // ElectricWireRearrangePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButton2Points);
            this.Controls.Add(this.radioButtonNumeric);
            this.Controls.Add(this.valueBoxPitchOfModel);
            this.Controls.Add(this.valueBoxPitchOfPaper);
            this.Controls.Add(this.flatComboBoxPaperScale);
            this.Name = "ElectricWireRearrangePanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion component

        #endregion VS

        #region event

        /// <summary>
        /// 配置モード変更通知
        /// </summary>
        public event EventHandler RearrangeModeChanged;

        /// <summary>
        /// ピッチ変更通知
        /// </summary>
        public event EventHandler PitchChanged;

        #endregion event

        #region [I/F] Data access property

        /// <summary>
        /// 数値指定モードか
        /// </summary>
        public bool IsNumericMode {
            get{ return this.radioButtonNumeric.Checked; }
            set {
                // Both buttons are set directly, so the pair stays consistent even if the control
                // is not on a form yet.
                this.radioButtonNumeric.Checked = value;
                this.radioButton2Points.Checked = !value;
            }
        }

        /// <summary>
        /// 用紙・モデル間隔の選択
        /// </summary>
        public bool IsPaperScale {
            // Index 0 means paper; any other index, including none selected, reads as model pitch.
            get { return this.flatComboBoxPaperScale.Selected == 0; }
            set {
                if (value == false)
                {
                    this.flatComboBoxPaperScale.Selected = 1;
                }
                else
                {
                    this.flatComboBoxPaperScale.Selected = 0;
                }
            }
        }

        /// <summary>
        /// 用紙 ピッチ
        /// </summary>
        public double PitchOfPaper {
            get { return this.valueBoxPitchOfPaper.ValueDouble; }
            set { this.valueBoxPitchOfPaper.ValueDouble = value; }
        }

        /// <summary>
        /// モデル ピッチ
        /// </summary>
        public double PitchOfModel
        {
            get { return this.valueBoxPitchOfModel.ValueDouble; }
            set { this.valueBoxPitchOfModel.ValueDouble = value; }
        }
        #endregion [I/F] Data access property

        #region パネルの初期設定

        /// <summary>
        /// The four values are copied while isInitializing is true, and ribbonPanel is stored only
        /// afterwards, so copying the values never writes them back to the source panel.
        /// </summary>
        public void InitContextPanel(ElectricWireRearrangePanel panel)
        {
            this.isInitializing = true;

            this.IsNumericMode = panel.IsNumericMode;
            this.IsPaperScale  = panel.IsPaperScale;
            this.PitchOfModel  = panel.PitchOfModel;
            this.PitchOfPaper  = panel.PitchOfPaper;

            this.isInitializing = false;

            this.ribbonPanel = panel;
        }


        #region パラメータの取得・更新

        /// <summary>
        /// 値の取得
        /// </summary>
        public virtual void AcquireParameters()
        {
            this.isInitializing = true;

            {
                // Only this key uses this panel's own name; the other three use WiringPanel keys,
                // so they share stored values with any code that reads those keys.
                string key = "CmdPanel.Electric.ElectricWireRearrangePanel.IsNumericMode";
                // Defaults when nothing is stored: numeric mode on, paper pitch selected, model
                // pitch 100.0, paper pitch 4.0.
                bool isNumericMode = Parameters.GetBoolean(key, true);
                this.IsNumericMode = isNumericMode;
            }
            {
                string key = "CmdPanel.Electric.WiringPanel.IsPaperScale";
                bool isPaperScale = Parameters.GetBoolean(key, true);
                this.IsPaperScale = isPaperScale;
            }
            {
                string key = "CmdPanel.Electric.WiringPanel.PitchOfModel";
                double pitch = Parameters.GetDouble(key, 100.0);
                this.PitchOfModel = pitch;
            }
            {
                string key = "CmdPanel.Electric.WiringPanel.PitchOfPaper";
                double pitch = Parameters.GetDouble(key, 4.0);
                this.PitchOfPaper = pitch;
            }

            // Called directly so the enabled state of the inputs matches the loaded mode, because
            // setting a RadioButton to its current value raises no CheckedChanged. Forwarding
            // stays off here because isInitializing is still true.
            RadioButtons_CheckedChanged(this, null);

            this.isInitializing = false;
        }

        /// <summary>
        /// 値を指定
        /// </summary>
        public virtual void UpdateParameters()
        {
            {
                // Writes back the same four keys that AcquireParameters reads.
                string key = "CmdPanel.Electric.ElectricWireRearrangePanel.IsNumericMode";
                bool isNumericMode = this.IsNumericMode;
                Parameters.set_Boolean(key, isNumericMode);
            }
            {
                string key = "CmdPanel.Electric.WiringPanel.IsPaperScale";
                bool isPaperScale = this.IsPaperScale;
                Parameters.set_Boolean(key, isPaperScale);
            }
            {
                string key = "CmdPanel.Electric.WiringPanel.PitchOfModel";
                double pitch = this.PitchOfModel;
                Parameters.set_Double(key, pitch);
            }
            {
                string key = "CmdPanel.Electric.WiringPanel.PitchOfPaper";
                double pitch = this.PitchOfPaper;
                Parameters.set_Double(key, pitch);
            }
        }
        #endregion パラメータの取得・更新

        #endregion パネルの初期設定

        private void FlatComboBoxScaleSize_SelectedChanged(object sender, EventArgs e)
        {
            // Exactly one pitch box is visible: paper when index 0 is selected, model otherwise.
            // Unlike the other handlers, this one does not check isInitializing.
            this.valueBoxPitchOfModel.Visible = (this.IsPaperScale == false);
            this.valueBoxPitchOfPaper.Visible = (this.IsPaperScale == true);
            if (this.ribbonPanel != null)
            {
                this.ribbonPanel.IsPaperScale = this.IsPaperScale;
            }
            else
            {
                this.PitchChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void RadioButtons_CheckedChanged(object sender, EventArgs e)
        {
            // In two-point mode the unit choice and both pitch boxes are disabled; in numeric mode
            // they are all enabled.
            if (this.radioButtonNumeric.Checked == true)
            {
                this.flatComboBoxPaperScale.Enabled = true;
                this.valueBoxPitchOfModel.Enabled = true;
                this.valueBoxPitchOfPaper.Enabled = true;
            }
            else
            {
                this.flatComboBoxPaperScale.Enabled = false;
                this.valueBoxPitchOfModel.Enabled = false;
                this.valueBoxPitchOfPaper.Enabled = false;
            }
            // Both radio buttons share this handler. One user switch checks one button and clears
            // the other, so this code runs twice and the mode is forwarded or RearrangeModeChanged
            // is raised twice.
            if (!this.isInitializing)
            {
                if (this.ribbonPanel != null)
                {
                    this.ribbonPanel.IsNumericMode = this.IsNumericMode;
                }
                else
                {
                    this.RearrangeModeChanged?.Invoke(this, e);
                }
            }
        }

        private void ValueBoxPitchOfModel_ValueChanged(object sender, EventArgs e)
        {
            if (!this.isInitializing)
            {
                // A bound copy sends the new model pitch to its panel; an unbound panel tells its
                // listeners through PitchChanged.
                if (this.ribbonPanel != null)
                {
                    this.ribbonPanel.PitchOfModel = this.PitchOfModel;
                }
                else
                {
                    this.PitchChanged?.Invoke(this, e);
                }
            }
        }

        private void ValueBoxPitchOfPaper_ValueChanged(object sender, EventArgs e)
        {
            if (!this.isInitializing)
            {
                // Same routing as the model pitch handler, applied to the paper pitch.
                if (this.ribbonPanel != null)
                {
                    this.ribbonPanel.PitchOfPaper = this.PitchOfPaper;
                }
                else
                {
                    this.PitchChanged?.Invoke(this, e);
                }
            }
        }
    }
}
