/*
 * Builds a sizing options panel whose controls mirror two other panel objects and write user edits
 * back to them. The constructor stores the two panels and fills the aspect ratio list. It then
 * calls InitParam, which copies the panels' current values into the controls and only afterwards
 * sets bStarted. Each change handler does nothing until bStarted is true, so the copying in
 * InitParam is not echoed back into the panels. After start-up, the scope radio buttons drive
 * panel1, while the width, height or aspect choice, the pressure loss value, the aspect text and
 * the keep-size check box drive panel2.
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
    /// SizingContextPanel の概要の説明です。
    /// </summary>
    public class SizingContextPanel : System.Windows.Forms.UserControl
    {
        private FlatComboBox flatComboBoxUpDown;
        private RadioButton radioButtonAll;
        private RadioButton radioButtonArea;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private RadioButton radioButtonAspect;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineAspect;
        private RadioButton radioButtonHeight;
        private RadioButton radioButtonWidth;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadline1;
        private CheckBox checkBoxKeepSizeConstant;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Either panel may be null; each later use checks for null, and the controls tied to a
        /// null panel keep their designer defaults.
        /// </summary>
        public SizingContextPanel(SizingPanel panel1, SizingPanel2 panel2)
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();

            Application.DpiHelper.SetupDefaultFont(this);

            // Handlers raised while InitParam sets the controls test bStarted first, so it has to
            // stay false until InitParam ends; the panels must be stored before that call because
            // InitParam reads them.
            this.bStarted = false;
            this.panel1 = panel1;
            this.panel2 = panel2;
            ValueList values;
            // The items are the names from the AspectRatio value list; if that list is missing the
            // combo box gets no items.
            values = Application.ValueLists["AspectRatio"];
            if (values != null)
            {
                comboBoxWithHeadlineAspect.Items.AddRange(values.GetNameArray());
            }
            InitParam();
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose([MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] [In] bool disposing)
        {
            // components is disposed inside try so that base.Dispose(true) in finally still runs
            // if that call throws; InitializeComponent never assigns components, hence the
            // null-conditional call.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SizingContextPanel));
            this.radioButtonAll = new System.Windows.Forms.RadioButton();
            this.radioButtonArea = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBoxKeepSizeConstant = new System.Windows.Forms.CheckBox();
            this.textBoxWithHeadline1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.radioButtonHeight = new System.Windows.Forms.RadioButton();
            this.radioButtonWidth = new System.Windows.Forms.RadioButton();
            this.comboBoxWithHeadlineAspect = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.radioButtonAspect = new System.Windows.Forms.RadioButton();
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
            this.groupBox2.Controls.Add(this.textBoxWithHeadline1);
            this.groupBox2.Controls.Add(this.radioButtonHeight);
            this.groupBox2.Controls.Add(this.radioButtonWidth);
            this.groupBox2.Controls.Add(this.comboBoxWithHeadlineAspect);
            this.groupBox2.Controls.Add(this.radioButtonAspect);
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
            // textBoxWithHeadline1
            // 
            resources.ApplyResources(this.textBoxWithHeadline1, "textBoxWithHeadline1");
            this.textBoxWithHeadline1.MaxLength = 23;
            this.textBoxWithHeadline1.Name = "textBoxWithHeadline1";
            this.textBoxWithHeadline1.ValueType = ValleLia.Forms.Controls.ValueType.ValueString;
            this.textBoxWithHeadline1.TextChanged += new System.EventHandler(this.textBoxWithHeadline1_TextChanged);
            // 
            // radioButtonHeight
            // 
            resources.ApplyResources(this.radioButtonHeight, "radioButtonHeight");
            this.radioButtonHeight.Name = "radioButtonHeight";
            this.radioButtonHeight.TabStop = true;
            this.radioButtonHeight.UseVisualStyleBackColor = true;
            this.radioButtonHeight.CheckedChanged += new System.EventHandler(this.radioButtonHeight_CheckedChanged);
            // 
            // radioButtonWidth
            // 
            resources.ApplyResources(this.radioButtonWidth, "radioButtonWidth");
            this.radioButtonWidth.Name = "radioButtonWidth";
            this.radioButtonWidth.TabStop = true;
            this.radioButtonWidth.UseVisualStyleBackColor = true;
            this.radioButtonWidth.CheckedChanged += new System.EventHandler(this.radioButtonWidth_CheckedChanged);
            // 
            // comboBoxWithHeadlineAspect
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineAspect, "comboBoxWithHeadlineAspect");
            this.comboBoxWithHeadlineAspect.MaxLength = 23;
            this.comboBoxWithHeadlineAspect.Name = "comboBoxWithHeadlineAspect";
            this.comboBoxWithHeadlineAspect.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithHeadlineAspect.ValueType = ValleLia.Forms.Controls.ValueType.ValueString;
            this.comboBoxWithHeadlineAspect.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineAspect_TextChanged);
            // 
            // radioButtonAspect
            // 
            resources.ApplyResources(this.radioButtonAspect, "radioButtonAspect");
            this.radioButtonAspect.Name = "radioButtonAspect";
            this.radioButtonAspect.TabStop = true;
            this.radioButtonAspect.UseVisualStyleBackColor = true;
            this.radioButtonAspect.CheckedChanged += new System.EventHandler(this.radioButtonAspect_CheckedChanged);
            // 
            // SizingContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "SizingContextPanel";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Encodes the size choice as 1 for width, 2 for height and 0 otherwise, which covers both
        /// the aspect button and the case where none is checked; panel2.RadioNo is read and written
        /// with the same codes.
        /// </summary>
        public int RadioNo
        {
            get
            {
                if (radioButtonWidth.Checked)
                {
                    return 1;
                }
                else
                if (radioButtonHeight.Checked)
                {
                    return 2;
                }
                else
                {
                    return 0;
                }
            }
            // Any value other than 1 or 2, such as 0 or -1, selects the aspect button. Changing a
            // Checked property raises that button's CheckedChanged, so once bStarted is true these
            // assignments also push RadioNo to panel2.
            set
            {
                switch (value)
                {
                    case 1:
                        radioButtonWidth.Checked = true;
                        radioButtonHeight.Checked = false;
                        radioButtonAspect.Checked = false;
                        break;
                    case 2:
                        radioButtonHeight.Checked = true;
                        radioButtonWidth.Checked = false;
                        radioButtonAspect.Checked = false;
                        break;
                    default:
                        radioButtonAspect.Checked = true;
                        radioButtonWidth.Checked = false;
                        radioButtonHeight.Checked = false;
                        break;
                }
            }
        }
        /// <summary>
        /// Reads and writes the text box through its ValueDouble property rather than its text.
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
        /// Exposes the combo box text itself rather than an item index.
        /// </summary>
        public string AspectRatioString
        {
            get
            {
                return comboBoxWithHeadlineAspect.Text;
            }
            set
            {
                comboBoxWithHeadlineAspect.Text = value;
            }
        }

        /// <summary>
        /// A change of Checked raises CheckedChanged, which copies the value to panel2 once
        /// bStarted is true.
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
        /// Only sets whether the user can toggle the check box; nothing is copied to any panel.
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
        /// False from construction until the end of InitParam; every change handler returns without
        /// effect while it is false.
        /// </summary>
        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool bStarted;
        /// <summary>
        /// The two panels this control reflects; either may be null.
        /// </summary>
        SizingPanel panel1;
        SizingPanel2 panel2;

        /// <summary>
        /// Copies state in from the panels: the scope from panel1, and the size choice, pressure
        /// loss, aspect text and keep-size settings from panel2.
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

            if (panel2 != null)
            {
                // These assignments raise change events, but bStarted is still false, so nothing
                // is written back to panel2.
                RadioNo = panel2.RadioNo;
                PressureLossUnit = panel2.PressureLossUnit;
                AspectRatioString = panel2.AspectRatioString;
                IsKeepSizeConstant = panel2.IsKeepSizeConstant;
                EnabledKeepSizeConstant = panel2.EnabledKeepSizeConstant;
            }
            // The aspect combo box is usable only while the aspect button is checked; with panel2
            // null the button stays unchecked and the box disabled. After start-up
            // radioButtonAspect_CheckedChanged keeps this in step.
            this.comboBoxWithHeadlineAspect.Enabled = radioButtonAspect.Checked;

            this.bStarted = true;
        }

        /// <summary>
        /// radioButtonAll has no handler of its own; selecting it clears radioButtonArea in the
        /// same group box, which raises this event, so one handler covers both buttons. Area maps
        /// to 0 and All to 1: choosing All writes 1, and if panel1 then reports 1 the keep-size
        /// check box is disabled.
        /// </summary>
        private void radioButtonArea_CheckedChanged(object sender, System.EventArgs e)
        {
            if (bStarted)
            {
                if(panel1 != null)
                {
                    int radioNo = (!radioButtonArea.Checked) ? 1 : 0;
                    panel1.RadioNo = radioNo;
                    // The keep-size check box is enabled only while panel1 reports RadioNo 0, the
                    // area scope.
                    EnabledKeepSizeConstant = (panel1.RadioNo == 0) ? true : false;
                }
            }
        }

        /// <summary>
        /// Runs both when the aspect button becomes checked and when it is cleared, so the combo
        /// box is enabled or disabled to match and panel2 gets the current RadioNo.
        /// </summary>
        private void radioButtonAspect_CheckedChanged(object sender, System.EventArgs e)
        {
            if (bStarted)
            {
                this.comboBoxWithHeadlineAspect.Enabled = radioButtonAspect.Checked;
                if(panel2 != null)
                {
                    panel2.RadioNo = RadioNo;
                }
            }
        }

        /// <summary>
        /// Each text change is copied to panel2 as a string.
        /// </summary>
        private void comboBoxWithHeadlineAspect_TextChanged(object sender, System.EventArgs e)
        {
            if (bStarted)
            {
                if(panel2 != null)
                {
                    panel2.AspectRatioString = AspectRatioString;
                }
            }
        }
        
        /// <summary>
        /// Runs for both checking and clearing; RadioNo is computed from all three buttons at the
        /// time of the event, so whichever size handler runs last leaves panel2 with the final
        /// choice.
        /// </summary>
        private void radioButtonWidth_CheckedChanged(object sender, System.EventArgs e)
        {
            if (bStarted)
            {
                if (panel2 != null)
                { 
                    panel2.RadioNo = RadioNo;
                }
            }
        }

        /// <summary>
        /// Same write-back as the width handler, so a change to any of the three size buttons
        /// reaches panel2.
        /// </summary>
        private void radioButtonHeight_CheckedChanged(object sender, System.EventArgs e)
        {
            if (bStarted)
            {
                if (panel2 != null)
                {
                    panel2.RadioNo = RadioNo;
                }
            }
        }

        /// <summary>
        /// The value is read back through ValueDouble, so panel2 gets a number, not the text.
        /// </summary>
        private void textBoxWithHeadline1_TextChanged(object sender, System.EventArgs e)
        {
            if (bStarted)
            {
                if (panel2 != null)
                {
                    panel2.PressureLossUnit = PressureLossUnit;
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
                if (panel2 != null)
                {
                    panel2.IsKeepSizeConstant = IsKeepSizeConstant;
                }
            }
        }
    }
}
