/*
 * Builds a sizing options panel for water temperature, pressure loss and keep-size settings that
 * mirrors panel1 and panel3 and writes user edits back to them. The constructor stores the panels
 * and fills the water temperature list. It then calls InitParam, which copies the panels' values
 * into the controls before setting bStarted. Every change handler does nothing until bStarted is
 * true, which keeps InitParam's own control updates from being written back. Afterwards the scope
 * buttons drive panel1, and the temperature, pressure loss and keep-size controls drive panel3.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// SizingContextPanel2 の概要の説明です。
    /// </summary>
    public class SizingContextPanel2 : System.Windows.Forms.UserControl
    {
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxUpDown;
        private RadioButton radioButtonAll;
        private RadioButton radioButtonArea;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadline1;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineWater;
        private CheckBox checkBoxKeepSizeConstant;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Either panel may be null; the controls tied to a null panel keep their designer
        /// defaults, and the handlers skip that panel.
        /// </summary>
        public SizingContextPanel2(SizingPanel panel1, SizingPanel3 panel3)
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();

            Application.DpiHelper.SetupDefaultFont(this);

            // bStarted stays false and the panels are stored before InitParam, since the handlers
            // it triggers check bStarted and InitParam reads the panels.
            this.bStarted = false;
            this.panel1 = panel1;
            this.panel3 = panel3;
            ValueList values;
            // The items are the values of the WaterTemperature value list, not its names; if that
            // list is missing the combo box gets no items.
            values = Application.ValueLists["WaterTemperature"];
            if (values != null)
            {
                comboBoxWithHeadlineWater.Items.AddRange(values.GetValueArray());
            }
            InitParam();

        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose([MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] [In] bool disposing)
        {
            // base.Dispose(true) runs in finally even if disposing components throws;
            // InitializeComponent does not assign components, so the call is null-conditional.
            if (disposing)
            {
                try
                {
                    components?.Dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
            base.Dispose(false);
            }
        }

        #region コンポーネント デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SizingContextPanel2));
            this.radioButtonAll = new System.Windows.Forms.RadioButton();
            this.radioButtonArea = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBoxKeepSizeConstant = new System.Windows.Forms.CheckBox();
            this.comboBoxWithHeadlineWater = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.textBoxWithHeadline1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioButtonAll
            // 
            resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.TabStop = true;
            this.radioButtonAll.UseVisualStyleBackColor = true;
            // 
            // radioButtonArea
            // 
            resources.ApplyResources(this.radioButtonArea, "radioButtonArea");
            this.radioButtonArea.Name = "radioButtonArea";
            this.radioButtonArea.TabStop = true;
            this.radioButtonArea.UseVisualStyleBackColor = true;
            this.radioButtonArea.CheckedChanged += new System.EventHandler(this.radioButtonArea_CheckedChanged);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.radioButtonAll);
            this.groupBox1.Controls.Add(this.radioButtonArea);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.checkBoxKeepSizeConstant);
            this.groupBox2.Controls.Add(this.comboBoxWithHeadlineWater);
            this.groupBox2.Controls.Add(this.textBoxWithHeadline1);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // checkBoxKeepSizeConstant
            // 
            resources.ApplyResources(this.checkBoxKeepSizeConstant, "checkBoxKeepSizeConstant");
            this.checkBoxKeepSizeConstant.Name = "checkBoxKeepSizeConstant";
            this.checkBoxKeepSizeConstant.UseVisualStyleBackColor = true;
            this.checkBoxKeepSizeConstant.CheckedChanged += new System.EventHandler(this.CheckBoxKeepSizeConstant_CheckedChanged);
            // 
            // comboBoxWithHeadlineWater
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineWater, "comboBoxWithHeadlineWater");
            this.comboBoxWithHeadlineWater.MaxLength = 23;
            this.comboBoxWithHeadlineWater.Name = "comboBoxWithHeadlineWater";
            this.comboBoxWithHeadlineWater.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithHeadlineWater.ValueType = ValleLia.Forms.Controls.ValueType.ValueString;
            this.comboBoxWithHeadlineWater.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineWater_TextChanged);
            // 
            // textBoxWithHeadline1
            // 
            resources.ApplyResources(this.textBoxWithHeadline1, "textBoxWithHeadline1");
            this.textBoxWithHeadline1.MaxLength = 23;
            this.textBoxWithHeadline1.Name = "textBoxWithHeadline1";
            this.textBoxWithHeadline1.ValueType = ValleLia.Forms.Controls.ValueType.ValueString;
            this.textBoxWithHeadline1.TextChanged += new System.EventHandler(this.textBoxWithHeadline1_TextChanged);
            // 
            // SizingContextPanel2
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "SizingContextPanel2";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Works through ValueDouble, while WaterTemperatureString works on the text of the same
        /// combo box. InitParam loads the text, but the change handler sends panel3 this numeric
        /// value.
        /// </summary>
        public double WaterTemperature
        {
            get
            {
                return this.comboBoxWithHeadlineWater.ValueDouble;
            }
            set
            {
                this.comboBoxWithHeadlineWater.ValueDouble = value;
            }
        }

        public string WaterTemperatureString
        {
            get
            {
                return comboBoxWithHeadlineWater.Text;
            }
            set
            {
                comboBoxWithHeadlineWater.Text = value;
            }
        }

        /// <summary>
        /// Reads and writes the text box through ValueDouble rather than its text.
        /// </summary>
        public double PressureLossUnit
        {
            get
            {
                return this.textBoxWithHeadline1.ValueDouble;
            }
            set
            {
                this.textBoxWithHeadline1.ValueDouble = value;
            }
        }

        /// <summary>
        /// A change of Checked raises CheckedChanged, which copies the value to panel3 after
        /// start-up.
        /// </summary>
        public bool IsKeepSizeConstant
        {
            [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return checkBoxKeepSizeConstant.Checked;
            }
            [param: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                checkBoxKeepSizeConstant.Checked = value;
            }
        }

        /// <summary>
        /// Only sets whether the user can toggle the check box; no panel is told.
        /// </summary>
        public bool EnabledKeepSizeConstant
        {
            [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return checkBoxKeepSizeConstant.Enabled;
            }
            [param: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                checkBoxKeepSizeConstant.Enabled = value;
            }
        }

        /// <summary>
        /// False until InitParam finishes; while it is false every handler returns without effect.
        /// </summary>
        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool bStarted;
        /// <summary>
        /// Either panel may be null, and each use checks for that.
        /// </summary>
        SizingPanel panel1;
        SizingPanel3 panel3;

        /// <summary>
        /// Copies in the scope from panel1, and the temperature text, pressure loss, combo enabled
        /// state and keep-size settings from panel3.
        /// </summary>
        private void InitParam()
        {
            if (panel1 != null)
            {
                // Area is checked exactly when panel1.IsAll returns false, and All gets the
                // opposite value.
                radioButtonArea.Checked = !panel1.IsAll();
                radioButtonAll.Checked = panel1.IsAll();
            }

            if (panel3 != null)
            {
                // The events these assignments raise are ignored because bStarted is still false.
                WaterTemperatureString = panel3.WaterTemperatureString;
                PressureLossUnit = panel3.PressureLossUnit;
                // Whether the temperature can be edited is taken from panel3 only here; no handler
                // in this control changes it later.
                comboBoxWithHeadlineWater.Enabled = panel3.WaterTemperatureEnabled;
                IsKeepSizeConstant = panel3.IsKeepSizeConstant;
                EnabledKeepSizeConstant = panel3.EnabledKeepSizeConstant;
            }
            this.bStarted = true;
        }


        /// <summary>
        /// radioButtonAll has no handler of its own; selecting it clears radioButtonArea in the
        /// same group box and raises this event. Area maps to panel1.RadioNo 0 and All to 1, and
        /// the keep-size check box then follows the value panel1 reports back.
        /// </summary>
        private void radioButtonArea_CheckedChanged(object sender, System.EventArgs e)
        {
            if (bStarted)
            {
                if (panel1 != null)
                {
                    int radioNo = (!radioButtonArea.Checked) ? 1 : 0;
                    panel1.RadioNo = radioNo;
                    // The keep-size check box is enabled only for the area scope (RadioNo 0).
                    EnabledKeepSizeConstant = (panel1.RadioNo == 0) ? true : false;
                }
            }
        }
       
        /// <summary>
        /// On each text change, panel3 is sent the numeric value, not the text.
        /// </summary>
        private void textBoxWithHeadline1_TextChanged(object sender, System.EventArgs e)
        {
            if (bStarted)
            {
                if (panel3 != null)
                {
                    panel3.PressureLossUnit = PressureLossUnit;
                }
            }
        }

        /// <summary>
        /// The text is converted through ValueDouble before it is passed on, so panel3 receives a
        /// number.
        /// </summary>
        private void comboBoxWithHeadlineWater_TextChanged(object sender, System.EventArgs e)
        {
            if (bStarted)
            {
                if (panel3 != null)
                {
                    panel3.WaterTemperature = WaterTemperature;
                }
            }
        }

        /// <summary>
        /// Only the checked state is passed on; the enabled state set by the area handler stays
        /// local to this control.
        /// </summary>
        private void CheckBoxKeepSizeConstant_CheckedChanged(object sender, System.EventArgs e)
        {
            if (bStarted)
            {
                if (panel3 != null)
                {
                    panel3.IsKeepSizeConstant = IsKeepSizeConstant;
                }
            }
        }
    }
}
