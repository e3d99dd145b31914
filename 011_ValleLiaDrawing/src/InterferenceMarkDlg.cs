#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using InterferenceSettings = ValleLia.Tools.InterferenceSettings;
using Message = System.Windows.Forms.Message;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;

#endregion

namespace ValleLia.Drawing
{
    public class InterferenceMarkDlg : System.Windows.Forms.Form, IMoveFocusByEnterKey
    {
        private GroupBox groupBox2;
        private RadioButton radioButtonShowTypeShow;
        private RadioButton radioButtonShowTypeSelect;
        private RadioButton radioButtonShowTypeHide;
        private GroupBox groupBox1;
        private RadioButton radioButtonMarkTypeShow;
        private RadioButton radioButtonMarkTypePrint;
        private PictureBox pictureBoxMarkTypePrint;
        private PictureBox pictureBoxMarkTypeShow;
        private GroupBox groupBox3;
        private TextBoxWithHeadline textBoxMarkArrowHeight;
        private TextBoxWithHeadline textBoxMarkArrowWidth;
        private TextBoxWithHeadline textBoxMarkTextSize;
        private CheckBox checkBoxSelectViewFit;
        private GroupBox groupBox4;
        private CheckBox checkBoxSelectArroundView;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components;

        #region CTOR

        /// <summary>
        /// If setup throws, the half-built form is disposed before the exception is rethrown, so no
        /// partly created window is left behind. FormBorderStyle is set after InitializeComponent,
        /// which sets None, so the FixedToolWindow frame is what the user sees.
        /// </summary>
        public InterferenceMarkDlg()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            try
            {
                InitializeComponent();

                Application.DpiHelper.SetupDefaultFont(this);
                this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The try/finally lets base.Dispose run even if disposing the components throws.
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InterferenceMarkDlg));

            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.radioButtonShowTypeShow = new System.Windows.Forms.RadioButton();
            this.radioButtonShowTypeSelect = new System.Windows.Forms.RadioButton();
            this.radioButtonShowTypeHide = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pictureBoxMarkTypePrint = new System.Windows.Forms.PictureBox();
            this.pictureBoxMarkTypeShow = new System.Windows.Forms.PictureBox();
            this.radioButtonMarkTypeShow = new System.Windows.Forms.RadioButton();
            this.radioButtonMarkTypePrint = new System.Windows.Forms.RadioButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.textBoxMarkArrowHeight = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxMarkArrowWidth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxMarkTextSize = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.checkBoxSelectViewFit = new System.Windows.Forms.CheckBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.checkBoxSelectArroundView = new System.Windows.Forms.CheckBox();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMarkTypePrint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMarkTypeShow)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.radioButtonShowTypeShow);
            this.groupBox2.Controls.Add(this.radioButtonShowTypeSelect);
            this.groupBox2.Controls.Add(this.radioButtonShowTypeHide);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // radioButtonShowTypeShow
            // 
            resources.ApplyResources(this.radioButtonShowTypeShow, "radioButtonShowTypeShow");
            this.radioButtonShowTypeShow.Checked = true;
            this.radioButtonShowTypeShow.Name = "radioButtonShowTypeShow";
            this.radioButtonShowTypeShow.TabStop = true;
            this.radioButtonShowTypeShow.UseVisualStyleBackColor = true;
            this.radioButtonShowTypeShow.CheckedChanged += new System.EventHandler(this.RadioButtonShow_CheckedChanged);
            // 
            // radioButtonShowTypeSelect
            // 
            resources.ApplyResources(this.radioButtonShowTypeSelect, "radioButtonShowTypeSelect");
            this.radioButtonShowTypeSelect.Name = "radioButtonShowTypeSelect";
            this.radioButtonShowTypeSelect.UseVisualStyleBackColor = true;
            this.radioButtonShowTypeSelect.CheckedChanged += new System.EventHandler(this.RadioButtonShow_CheckedChanged);
            // 
            // radioButtonShowTypeHide
            // 
            resources.ApplyResources(this.radioButtonShowTypeHide, "radioButtonShowTypeHide");
            this.radioButtonShowTypeHide.Name = "radioButtonShowTypeHide";
            this.radioButtonShowTypeHide.UseVisualStyleBackColor = true;
            this.radioButtonShowTypeHide.CheckedChanged += new System.EventHandler(this.RadioButtonShow_CheckedChanged);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.pictureBoxMarkTypePrint);
            this.groupBox1.Controls.Add(this.pictureBoxMarkTypeShow);
            this.groupBox1.Controls.Add(this.radioButtonMarkTypeShow);
            this.groupBox1.Controls.Add(this.radioButtonMarkTypePrint);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // pictureBoxMarkTypePrint
            // 
            resources.ApplyResources(this.pictureBoxMarkTypePrint, "pictureBoxMarkTypePrint");
            this.pictureBoxMarkTypePrint.BackColor = System.Drawing.Color.White;
            this.pictureBoxMarkTypePrint.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxMarkTypePrint.Name = "pictureBoxMarkTypePrint";
            this.pictureBoxMarkTypePrint.TabStop = false;
            this.pictureBoxMarkTypePrint.Click += new System.EventHandler(this.PictureBoxMark1_Click);
            // 
            // pictureBoxMarkTypeShow
            // 
            resources.ApplyResources(this.pictureBoxMarkTypeShow, "pictureBoxMarkTypeShow");
            this.pictureBoxMarkTypeShow.BackColor = System.Drawing.Color.White;
            this.pictureBoxMarkTypeShow.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxMarkTypeShow.Name = "pictureBoxMarkTypeShow";
            this.pictureBoxMarkTypeShow.TabStop = false;
            this.pictureBoxMarkTypeShow.Click += new System.EventHandler(this.PictureBoxMark0_Click);
            // 
            // radioButtonMarkTypeShow
            // 
            resources.ApplyResources(this.radioButtonMarkTypeShow, "radioButtonMarkTypeShow");
            this.radioButtonMarkTypeShow.Checked = true;
            this.radioButtonMarkTypeShow.Name = "radioButtonMarkTypeShow";
            this.radioButtonMarkTypeShow.TabStop = true;
            this.radioButtonMarkTypeShow.UseVisualStyleBackColor = true;
            this.radioButtonMarkTypeShow.CheckedChanged += new System.EventHandler(this.RadioButtonMark_CheckedChanged);
            // 
            // radioButtonMarkTypePrint
            // 
            resources.ApplyResources(this.radioButtonMarkTypePrint, "radioButtonMarkTypePrint");
            this.radioButtonMarkTypePrint.Name = "radioButtonMarkTypePrint";
            this.radioButtonMarkTypePrint.UseVisualStyleBackColor = true;
            this.radioButtonMarkTypePrint.CheckedChanged += new System.EventHandler(this.RadioButtonMark_CheckedChanged);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.textBoxMarkArrowHeight);
            this.groupBox3.Controls.Add(this.textBoxMarkArrowWidth);
            this.groupBox3.Controls.Add(this.textBoxMarkTextSize);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // textBoxMarkArrowHeight
            // 
            resources.ApplyResources(this.textBoxMarkArrowHeight, "textBoxMarkArrowHeight");
            this.textBoxMarkArrowHeight.MaxLength = 23;
            this.textBoxMarkArrowHeight.Name = "textBoxMarkArrowHeight";
            this.textBoxMarkArrowHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxMarkArrowHeight.TextChanged += new System.EventHandler(this.TextBoxMarkArrowHeight_TextChanged);
            // 
            // textBoxMarkArrowWidth
            // 
            resources.ApplyResources(this.textBoxMarkArrowWidth, "textBoxMarkArrowWidth");
            this.textBoxMarkArrowWidth.MaxLength = 23;
            this.textBoxMarkArrowWidth.Name = "textBoxMarkArrowWidth";
            this.textBoxMarkArrowWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxMarkArrowWidth.TextChanged += new System.EventHandler(this.TextBoxMarkArrowWidth_TextChanged);
            // 
            // textBoxMarkTextSize
            // 
            resources.ApplyResources(this.textBoxMarkTextSize, "textBoxMarkTextSize");
            this.textBoxMarkTextSize.MaxLength = 23;
            this.textBoxMarkTextSize.Name = "textBoxMarkTextSize";
            this.textBoxMarkTextSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxMarkTextSize.TextChanged += new System.EventHandler(this.TextBoxMarkTextSize_TextChanged);
            // 
            // checkBoxSelectViewFit
            // 
            resources.ApplyResources(this.checkBoxSelectViewFit, "checkBoxSelectViewFit");
            this.checkBoxSelectViewFit.Name = "checkBoxSelectViewFit";
            this.checkBoxSelectViewFit.UseVisualStyleBackColor = true;
            this.checkBoxSelectViewFit.CheckedChanged += new System.EventHandler(this.CheckBoxSelectViewFit_CheckedChanged);
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.checkBoxSelectArroundView);
            this.groupBox4.Controls.Add(this.checkBoxSelectViewFit);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // checkBoxSelectArroundView
            // 
            resources.ApplyResources(this.checkBoxSelectArroundView, "checkBoxSelectArroundView");
            this.checkBoxSelectArroundView.Name = "checkBoxSelectArroundView";
            this.checkBoxSelectArroundView.UseVisualStyleBackColor = true;
            this.checkBoxSelectArroundView.CheckedChanged += new System.EventHandler(this.CheckBoxSelectArroundView_CheckedChanged);
            // 
            // InterferenceMarkDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "InterferenceMarkDlg";
            this.ShowInTaskbar = false;
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMarkTypePrint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMarkTypeShow)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Raised with null EventArgs after each accepted change to InterferenceSettings; the two
        /// check boxes never raise it.
        /// </summary>
        public event EventHandler MarkDlgRedrawLayout;

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            Application.FormManager.Remove(this);
        }

        /// <summary>
        /// ControlBox is off, so the title bar has no close button. Returning true marks Escape as
        /// handled, so the focused control never receives it.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // エスケープキー
            if (keyData == (Keys.Escape))
            {
                this.Close();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        #region IMoveFocusByEnterKey メンバ

        /// <summary>
        /// Adds the three size text boxes under key 0, in the order text size, arrow height, arrow
        /// width.
        /// </summary>
        public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.textBoxMarkTextSize, 0);
            list.Add(this.textBoxMarkArrowHeight, 0);
            list.Add(this.textBoxMarkArrowWidth, 0);
        }

        #endregion

        /// <summary>
        /// CheckedChanged fires for the button being cleared as well as the one being checked, and
        /// the early return drops the cleared one. Without it, a single switch would write the
        /// setting twice. For example, moving from Show to Hide runs this handler for Show, which
        /// returns, and then for Hide, which stores Hide and raises the event. If no button reads
        /// as checked, the value falls back to Show.
        /// </summary>
        private void RadioButtonShow_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (!rb.Checked)
            {
                return;
            }

            InterferenceSettings.MarkShowTypes newMarkShowType = InterferenceSettings.MarkShowTypes.Show;
            if (radioButtonShowTypeShow.Checked)
            {
                newMarkShowType = InterferenceSettings.MarkShowTypes.Show;
            }
            else if (radioButtonShowTypeSelect.Checked)
            {
                newMarkShowType = InterferenceSettings.MarkShowTypes.Select;
            }
            else if (radioButtonShowTypeHide.Checked)
            {
                newMarkShowType = InterferenceSettings.MarkShowTypes.Hide;
            }

            if (newMarkShowType != Application.InterferenceSettings.MarkShowType)
            {
                Application.InterferenceSettings.MarkShowType = newMarkShowType;
                MarkDlgRedrawLayout?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Uses the same unchecked-sender skip as the show-type handler, so one switch produces one
        /// settings write.
        /// </summary>
        private void RadioButtonMark_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (!rb.Checked)
            {
                return;
            }

            InterferenceSettings.MarkBalloonTypes newMarkBalloonType = InterferenceSettings.MarkBalloonTypes.ScreenBalloon;
            if (radioButtonMarkTypeShow.Checked)
            {
                newMarkBalloonType = InterferenceSettings.MarkBalloonTypes.ScreenBalloon;
            }
            else if (radioButtonMarkTypePrint.Checked)
            {
                newMarkBalloonType = InterferenceSettings.MarkBalloonTypes.PrintBalloon;
            }

            if (newMarkBalloonType != Application.InterferenceSettings.MarkBalloonType)
            {
                Application.InterferenceSettings.MarkBalloonType = newMarkBalloonType;
                MarkDlgRedrawLayout?.Invoke(this, null);
            }

            // Text and arrow sizes apply only to the print balloon, so their group is editable
            // only while that style is selected. This line runs even when the stored type was
            // already equal.
            groupBox3.Enabled = radioButtonMarkTypePrint.Checked;
        }

        /// <summary>
        /// Checking the radio button routes through RadioButtonMark_CheckedChanged, so clicking the
        /// preview has the same effect as clicking its button.
        /// </summary>
        private void PictureBoxMark0_Click(object sender, EventArgs e)
        {
            radioButtonMarkTypeShow.Checked = true;
        }

        private void PictureBoxMark1_Click(object sender, EventArgs e)
        {
            radioButtonMarkTypePrint.Checked = true;
        }

        /// <summary>
        /// TextChanged fires on every edit. Values not above 0.01 are ignored, and the setting
        /// keeps its last accepted value. For example, entering 0.005 changes nothing, while
        /// changing 2.5 to 3 stores 3 and raises the redraw event.
        /// </summary>
        private void TextBoxMarkTextSize_TextChanged(object sender, EventArgs e)
        {
            if (0.01 < textBoxMarkTextSize.ValueDouble)
            {
                if (textBoxMarkTextSize.ValueDouble != Application.InterferenceSettings.MarkTextSize)
                {
                    Application.InterferenceSettings.MarkTextSize = textBoxMarkTextSize.ValueDouble;

                    MarkDlgRedrawLayout?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Same threshold and change check as the text size handler, applied to the arrow height.
        /// </summary>
        private void TextBoxMarkArrowHeight_TextChanged(object sender, EventArgs e)
        {
            if (0.01 < textBoxMarkArrowHeight.ValueDouble)
            {
                if (textBoxMarkArrowHeight.ValueDouble != Application.InterferenceSettings.MarkArrowHeight)
                {
                    Application.InterferenceSettings.MarkArrowHeight = textBoxMarkArrowHeight.ValueDouble;

                    MarkDlgRedrawLayout?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Same threshold and change check as the text size handler, applied to the arrow width.
        /// </summary>
        private void TextBoxMarkArrowWidth_TextChanged(object sender, EventArgs e)
        {
            if (0.01 < textBoxMarkArrowWidth.ValueDouble)
            {
                if (textBoxMarkArrowWidth.ValueDouble != Application.InterferenceSettings.MarkArrowWidth)
                {
                    Application.InterferenceSettings.MarkArrowWidth = textBoxMarkArrowWidth.ValueDouble;

                    MarkDlgRedrawLayout?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Stores the check state straight into Application.Parameters under its own key and raises
        /// no redraw event.
        /// </summary>
        private void CheckBoxSelectViewFit_CheckedChanged(object sender, EventArgs e)
        {
            Application.Parameters.set_Boolean("Drawing.InterferencePanel.IsSelectViewFit", this.checkBoxSelectViewFit.Checked);
        }

        private void CheckBoxSelectArroundView_CheckedChanged(object sender, EventArgs e)
        {
            Application.Parameters.set_Boolean("Drawing.InterferencePanel.IsSelectArroundView", this.checkBoxSelectArroundView.Checked);
        }
    }
}
