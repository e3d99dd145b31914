/*
 * A modal dialog that collects text formatting: font family, text size, percent magnification,
 * bold and italic, character and line spacing, margins and a scale mode. Callers set the public
 * properties before showing it and read them back after it closes. Each property maps to one
 * control; Ratio converts the shown percent to a fraction, and StandardScale folds two radio
 * buttons and a scale combo into one number. The Is...Enable methods report whether a field was
 * left blank. Choice lists come from the application's named value lists at construction, and the
 * drawing mode decides whether the scale group can be edited.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// TextResizeDialog の概要の説明です。
    /// </summary>
    public class TextResizeDialog : System.Windows.Forms.Form, IMoveFocusByEnterKey
    {
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        /// <summary>
        /// Shows magnification as a percent; the Ratio property converts it to and from a fraction.
        /// </summary>
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineRatio;
        private ValleLia.Forms.Controls.FontComboBox comboBoxFont;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineVerticalMargin;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineCharVacancy;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineLineVacancy;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineHorizontalMargin;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineBold;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineItalic;
        private System.Windows.Forms.Label label5;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineSize;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private ValleLia.Forms.Controls.FlatButton buttonSizeSet;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripSizeSet;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.Label labelPaperScale;
        private System.Windows.Forms.Label label6;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxStandardScale;
        private System.Windows.Forms.Label labelManualScale;
        private System.Windows.Forms.RadioButton radioButtonManualScale;
        private System.Windows.Forms.RadioButton radioButtonPaperScale;
        private ValleLia.Forms.Controls.FlatButton spuitButton;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components;

        private bool init = false;
        public double ViewScale;

        /// <summary>
        /// Builds the controls, then fills the combos from the shared value lists before any
        /// property is set. The Bold and Italic setters select by index, so they only work once
        /// those lists have loaded.
        /// </summary>
        public TextResizeDialog( DrawingMode drawingMode)
        {
            // Windows フォーム デザイナ サポートに必要です。
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);

            this.init = false;

            // 倍率コンボボックスの設定
            var valueList = ValleLia.Application.ValueLists["Percent"];
            // A missing list leaves its combo with no items. Free-text combos still accept typed
            // values, but the Bold and Italic combos are drop-down lists and then have nothing to
            // select.
            if( valueList != null)
            {
                this.comboBoxWithHeadlineRatio.Items.AddRange(valueList.GetValueArray());
            }

            // Bold and Italic show the names of the same list. The Bold and Italic properties
            // treat index 0 as true and index 1 as false, so the order of that list decides the
            // meaning.
            valueList = ValleLia.Application.ValueLists["BooleanDoCancel"];
            if( valueList != null)
            {
                this.comboBoxWithHeadlineBold.Items.AddRange(valueList.GetNameArray());
            }

            valueList = ValleLia.Application.ValueLists["BooleanDoCancel"];
            if( valueList != null)
            {
                this.comboBoxWithHeadlineItalic.Items.AddRange(valueList.GetNameArray());
            }

            // Size, percent and scale combos list the values, not the names, so the text a user
            // picks is a number that ValueDouble can read.
            valueList = ValleLia.Application.ValueLists["TextSizePaper"];
            if( valueList != null)
            {
                this.comboBoxWithHeadlineSize.Items.AddRange(valueList.GetValueArray());
            }
            valueList = ValleLia.Application.ValueLists["ScaleDenominator"];
            if( valueList != null)
            {
                this.comboBoxStandardScale.Items.AddRange(valueList.GetValueArray());
            }

            this.ViewScale = 1.0;
            ValleLia.Application.ToolTip.Set( this.spuitButton, "TextResizeDialog.spuitButton");

            // 図面データで縮尺を使うかどうかで『文字の大きさの変更』の用紙文字寸法を
            // 入力必須にするかどうかを切り替える
            bool exceptScale = drawingMode == DrawingMode.MODE_DRAWING ? true: false;
            // When the group is disabled the user cannot change the radios, but StandardScale
            // still reads whatever the property setter put there.
            this.groupBox6.Enabled = exceptScale;

            // 用紙文字寸法ボタンは使っていないので消す
            this.buttonSizeSet.Visible = false;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Disposes the designer container that owns the context menu. Dispose(bool) calls it
        /// before the base form's cleanup.
        /// </summary>
        new private void Dispose()
        {
            // クリーンアップ処理
            if( this.components != null)
            {
                this.components.Dispose();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextResizeDialog));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.comboBoxWithHeadlineRatio = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxFont = new ValleLia.Forms.Controls.FontComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxWithHeadlineVerticalMargin = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineCharVacancy = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineLineVacancy = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineHorizontalMargin = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.comboBoxWithHeadlineBold = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlineItalic = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBoxWithHeadlineSize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.buttonSizeSet = new ValleLia.Forms.Controls.FlatButton();
            this.contextMenuStripSizeSet = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.labelPaperScale = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBoxStandardScale = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.labelManualScale = new System.Windows.Forms.Label();
            this.radioButtonManualScale = new System.Windows.Forms.RadioButton();
            this.radioButtonPaperScale = new System.Windows.Forms.RadioButton();
            this.spuitButton = new ValleLia.Forms.Controls.FlatButton();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // comboBoxWithHeadlineRatio
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineRatio, "comboBoxWithHeadlineRatio");
            this.comboBoxWithHeadlineRatio.Name = "comboBoxWithHeadlineRatio";
            this.comboBoxWithHeadlineRatio.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadlineRatio.TextChanged += new System.EventHandler(this.formatChanged);
            // 
            // comboBoxFont
            // 
            resources.ApplyResources(this.comboBoxFont, "comboBoxFont");
            this.comboBoxFont.Name = "comboBoxFont";
            this.comboBoxFont.SelectedIndexChanged += new System.EventHandler(this.formatChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textBoxWithHeadlineVerticalMargin
            // 
            resources.ApplyResources(this.textBoxWithHeadlineVerticalMargin, "textBoxWithHeadlineVerticalMargin");
            this.textBoxWithHeadlineVerticalMargin.Name = "textBoxWithHeadlineVerticalMargin";
            this.textBoxWithHeadlineVerticalMargin.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineVerticalMargin.TextChanged += new System.EventHandler(this.formatChanged);
            // 
            // textBoxWithHeadlineCharVacancy
            // 
            resources.ApplyResources(this.textBoxWithHeadlineCharVacancy, "textBoxWithHeadlineCharVacancy");
            this.textBoxWithHeadlineCharVacancy.Name = "textBoxWithHeadlineCharVacancy";
            this.textBoxWithHeadlineCharVacancy.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineCharVacancy.TextChanged += new System.EventHandler(this.formatChanged);
            // 
            // textBoxWithHeadlineLineVacancy
            // 
            resources.ApplyResources(this.textBoxWithHeadlineLineVacancy, "textBoxWithHeadlineLineVacancy");
            this.textBoxWithHeadlineLineVacancy.Name = "textBoxWithHeadlineLineVacancy";
            this.textBoxWithHeadlineLineVacancy.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineLineVacancy.TextChanged += new System.EventHandler(this.formatChanged);
            // 
            // textBoxWithHeadlineHorizontalMargin
            // 
            resources.ApplyResources(this.textBoxWithHeadlineHorizontalMargin, "textBoxWithHeadlineHorizontalMargin");
            this.textBoxWithHeadlineHorizontalMargin.Name = "textBoxWithHeadlineHorizontalMargin";
            this.textBoxWithHeadlineHorizontalMargin.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineHorizontalMargin.TextChanged += new System.EventHandler(this.formatChanged);
            // 
            // comboBoxWithHeadlineBold
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineBold, "comboBoxWithHeadlineBold");
            this.comboBoxWithHeadlineBold.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlineBold.Name = "comboBoxWithHeadlineBold";
            this.comboBoxWithHeadlineBold.TextChanged += new System.EventHandler(this.formatChanged);
            // 
            // comboBoxWithHeadlineItalic
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineItalic, "comboBoxWithHeadlineItalic");
            this.comboBoxWithHeadlineItalic.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlineItalic.Name = "comboBoxWithHeadlineItalic";
            this.comboBoxWithHeadlineItalic.TextChanged += new System.EventHandler(this.formatChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // comboBoxWithHeadlineSize
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineSize, "comboBoxWithHeadlineSize");
            this.comboBoxWithHeadlineSize.Name = "comboBoxWithHeadlineSize";
            this.comboBoxWithHeadlineSize.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineSize_TextChanged);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.comboBoxFont);
            this.groupBox1.Controls.Add(this.comboBoxWithHeadlineRatio);
            this.groupBox1.Controls.Add(this.comboBoxWithHeadlineBold);
            this.groupBox1.Controls.Add(this.comboBoxWithHeadlineItalic);
            this.groupBox1.Controls.Add(this.comboBoxWithHeadlineSize);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineHorizontalMargin);
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineLineVacancy);
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineCharVacancy);
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineVerticalMargin);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // buttonSizeSet
            // 
            resources.ApplyResources(this.buttonSizeSet, "buttonSizeSet");
            this.buttonSizeSet.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonSizeSet.DropDownButton = true;
            this.buttonSizeSet.FlatStyle = false;
            this.buttonSizeSet.Name = "buttonSizeSet";
            this.buttonSizeSet.ButtonClick += new System.EventHandler(this.buttonSizeSet_ButtonClick);
            // 
            // contextMenuStripSizeSet
            // 
            resources.ApplyResources(this.contextMenuStripSizeSet, "contextMenuStripSizeSet");
            this.contextMenuStripSizeSet.Name = "contextMenuStripSizeSet";
            // 
            // groupBox6
            // 
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Controls.Add(this.labelPaperScale);
            this.groupBox6.Controls.Add(this.label6);
            this.groupBox6.Controls.Add(this.comboBoxStandardScale);
            this.groupBox6.Controls.Add(this.labelManualScale);
            this.groupBox6.Controls.Add(this.radioButtonManualScale);
            this.groupBox6.Controls.Add(this.radioButtonPaperScale);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
            // 
            // labelPaperScale
            // 
            resources.ApplyResources(this.labelPaperScale, "labelPaperScale");
            this.labelPaperScale.Name = "labelPaperScale";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // comboBoxStandardScale
            // 
            resources.ApplyResources(this.comboBoxStandardScale, "comboBoxStandardScale");
            this.comboBoxStandardScale.Name = "comboBoxStandardScale";
            this.comboBoxStandardScale.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxStandardScale.Leave += new System.EventHandler(this.comboBoxStandardScale_Leave);
            // 
            // labelManualScale
            // 
            resources.ApplyResources(this.labelManualScale, "labelManualScale");
            this.labelManualScale.Name = "labelManualScale";
            // 
            // radioButtonManualScale
            // 
            resources.ApplyResources(this.radioButtonManualScale, "radioButtonManualScale");
            this.radioButtonManualScale.Name = "radioButtonManualScale";
            this.radioButtonManualScale.TabStop = true;
            this.radioButtonManualScale.UseVisualStyleBackColor = true;
            this.radioButtonManualScale.CheckedChanged += new System.EventHandler(this.radioButtonScale_CheckedChanged);
            // 
            // radioButtonPaperScale
            // 
            resources.ApplyResources(this.radioButtonPaperScale, "radioButtonPaperScale");
            this.radioButtonPaperScale.Name = "radioButtonPaperScale";
            this.radioButtonPaperScale.TabStop = true;
            this.radioButtonPaperScale.UseVisualStyleBackColor = true;
            this.radioButtonPaperScale.CheckedChanged += new System.EventHandler(this.radioButtonScale_CheckedChanged);
            // 
            // spuitButton
            // 
            resources.ApplyResources(this.spuitButton, "spuitButton");
            this.spuitButton.ButtonImageKey = "Dropper";
            this.spuitButton.CheckOnClick = true;
            this.spuitButton.FlatStyle = false;
            this.spuitButton.Name = "spuitButton";
            this.spuitButton.ShowImage = true;
            this.spuitButton.ShowText = false;
            this.spuitButton.ButtonClick += new System.EventHandler(this.SpuitButton_ButtonClick);
            // 
            // TextResizeDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.spuitButton);
            this.Controls.Add(this.buttonSizeSet);
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TextResizeDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.ResumeLayout(false);

        }

        public string FontName
        {
            get
            {
                string s = this.comboBoxFont.FamilyName;
                GC.KeepAlive(this);
                return s;
            }
            set
            {
                this.comboBoxFont.FamilyName = value;
                GC.KeepAlive(this);
            }
        }


        public double TextSize
        {
            get
            {
                double s = this.comboBoxWithHeadlineSize.ValueDouble;
                GC.KeepAlive(this);
                return s;
            }
            // Both scale labels are rebuilt from the getter, so they show the value as the combo
            // reads it back rather than the raw argument.
            set
            {
                this.comboBoxWithHeadlineSize.ValueDouble = value;
                this.labelPaperScale.Text = String.Format("( どの縮尺でも {0}mmの大きさで表示 )", TextSize);
                this.labelManualScale.Text = String.Format("で {0}mmの大きさで表示 )", TextSize);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Converts between the percent in the combo and a fraction: a shown 150 reads as 1.5, and
        /// setting 0.8 shows 80.
        /// </summary>
        public double Ratio
        {
            get
            {
                double s = this.comboBoxWithHeadlineRatio.ValueDouble * 0.01;
                GC.KeepAlive(this);
                return s;
            }
            set
            {
                this.comboBoxWithHeadlineRatio.ValueDouble = value * 100.0;
                GC.KeepAlive(this);
            }
        }
        public bool Bold
        {
            get
            {
                // With no selection, SelectedIndex is -1 and this returns false. IsBoldEnable
                // tells that case apart from an explicit false.
                bool s = this.comboBoxWithHeadlineBold.SelectedIndex == 0 ? true : false;
                GC.KeepAlive(this);
                return s;
            }
            set
            {
                // Index 0 is true and index 1 is false, matching the getter. Selecting an index
                // raises TextChanged on the combo.
                if (value == true)
                {
                    this.comboBoxWithHeadlineBold.SelectedIndex = 0;
                }
                else
                {
                    this.comboBoxWithHeadlineBold.SelectedIndex = 1;
                }
                GC.KeepAlive(this);
            }
        }
        public bool Italic
        {
            get
            {
                // Same index mapping as Bold: 0 is true, anything else, including no selection, is
                // false.
                bool s = this.comboBoxWithHeadlineItalic.SelectedIndex == 0 ? true : false;
                GC.KeepAlive(this);
                return s;
            }
            set
            {
                if (value == true)
                {
                    this.comboBoxWithHeadlineItalic.SelectedIndex = 0;
                }
                else
                {
                    this.comboBoxWithHeadlineItalic.SelectedIndex = 1;
                }
                GC.KeepAlive(this);
            }
        }
        public double CharVacancy
        {
            get
            {
                double s = this.textBoxWithHeadlineCharVacancy.ValueDouble;
                GC.KeepAlive(this);
                return s;
            }
            set
            {
                this.textBoxWithHeadlineCharVacancy.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }
        public double LineVacancy
        {
            get
            {
                double s = this.textBoxWithHeadlineLineVacancy.ValueDouble;
                GC.KeepAlive(this);
                return s;
            }
            set
            {
                this.textBoxWithHeadlineLineVacancy.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }
        public double HorizontalMargin
        {
            get
            {
                double s = this.textBoxWithHeadlineHorizontalMargin.ValueDouble;
                GC.KeepAlive(this);
                return s;
            }
            set
            {
                this.textBoxWithHeadlineHorizontalMargin.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }
        public double VerticalMargin
        {
            get
            {
                double s = this.textBoxWithHeadlineVerticalMargin.ValueDouble;
                GC.KeepAlive(this);
                return s;
            }
            set
            {
                this.textBoxWithHeadlineVerticalMargin.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        // 0:図面の縮尺を使う
        // 50:図面の縮尺として50を使う(数値があれば大丈夫)
        // 負の値:使わない
        public double StandardScale
        {
            // Reads the radios in order. A checked paper radio gives 0 whatever the combo holds. A
            // checked manual radio with a positive combo value gives that value. If neither radio
            // is checked, it gives -1.
            get
            {
                if (this.radioButtonPaperScale.Checked == true)
                {
                    GC.KeepAlive(this);
                    return 0.0;
                }
                else if (this.radioButtonManualScale.Checked == true)
                {
                    if (this.comboBoxStandardScale.ValueDouble <= 0.0)
                    {
                        GC.KeepAlive(this);
                        // 0以下の値は不正値なので図面の縮尺を使うを返します
                        return 0.0;
                    }
                    else
                    {
                        double s = this.comboBoxStandardScale.ValueDouble;
                        GC.KeepAlive(this);
                        return s;
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return -1.0;
                }
            }
            // Inverse of the getter. For example, 0 checks the paper radio, 50 checks the manual
            // radio and writes 50 to the combo, and -1 clears both so IsStandardScaleEnable
            // returns false. Each change raises CheckedChanged, which enables the combo only for
            // manual.
            set
            {
                if (value == 0.0)
                {
                    this.radioButtonPaperScale.Checked = true;
                    this.radioButtonManualScale.Checked = false;
                }
                else if (value > 0.0)
                {
                    this.radioButtonPaperScale.Checked = false;
                    this.radioButtonManualScale.Checked = true;
                    this.comboBoxStandardScale.ValueDouble = value;
                }
                else
                {
                    this.radioButtonPaperScale.Checked = false;
                    this.radioButtonManualScale.Checked = false;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// CheckOnClick is set on this button, so a click also changes this state. The caller reads
        /// it after the dialog closes through the button.
        /// </summary>
        public bool SpuitChecked
        {
            get
            {
                bool s = this.spuitButton.Checked;
                GC.KeepAlive(this);
                return s;
            }
            set
            {
                this.spuitButton.Checked = value;
                GC.KeepAlive(this);
            }
        }

        public bool IsBoldEnable()
        {
            // Returns false when the combo text is empty, for example before any index is set.
            // Callers can thus tell a blank field from a chosen value.
            bool s = (String.IsNullOrEmpty( this.comboBoxWithHeadlineBold.Text) ? false : true);
            GC.KeepAlive(this);
            return s;
        }

        public bool IsItalicEnable()
        {
            bool s = (String.IsNullOrEmpty(this.comboBoxWithHeadlineItalic.Text) ? false : true);
            GC.KeepAlive(this);
            return s;
        }

        public bool IsLineVacancyEnable()
        {
            // The same blank-text test as IsBoldEnable. A text box holding text that ValueDouble
            // cannot parse still counts as enabled here.
            bool s = (String.IsNullOrEmpty(this.textBoxWithHeadlineLineVacancy.Text) ? false : true);
            GC.KeepAlive(this);
            return s;
        }

        public bool IsCharVacancyEnable()
        {
            bool s = (String.IsNullOrEmpty(this.textBoxWithHeadlineCharVacancy.Text) ? false : true);
            GC.KeepAlive(this);
            return s;
        }

        public bool IsVerticalMarginEnable()
        {
            bool s = (String.IsNullOrEmpty(this.textBoxWithHeadlineVerticalMargin.Text) ? false : true);
            GC.KeepAlive(this);
            return s;
        }

        public bool IsHorizontalMarginEnable()
        {
            bool s = (String.IsNullOrEmpty(this.textBoxWithHeadlineHorizontalMargin.Text) ? false : true);
            GC.KeepAlive(this);
            return s;
        }

        public bool IsStandardScaleEnable()
        {
            // False only when neither radio is checked, which is the case where StandardScale
            // returns -1.
            bool s = (this.radioButtonPaperScale.Checked || this.radioButtonManualScale.Checked);
            GC.KeepAlive(this);
            return s;
        }

        /// <summary>
        /// Registers the four spacing and margin boxes in group 0 in this order: line spacing,
        /// character spacing, vertical margin, horizontal margin.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.textBoxWithHeadlineLineVacancy, 0);
            list.Add(this.textBoxWithHeadlineCharVacancy, 0);
            list.Add(this.textBoxWithHeadlineVerticalMargin, 0);
            list.Add(this.textBoxWithHeadlineHorizontalMargin, 0);
            GC.KeepAlive(this);
        }

        private void formatChanged(object sender, EventArgs e)
        {
        }

        /////////////////////////////////////////////////////////////////////
        private void buttonSizeSet_ButtonClick(object sender, EventArgs e)
        {
            // メニューアイテムとして書式の名称を登録する
            this.contextMenuStripSizeSet.Items.Clear();
            int index;
            TextFormatSetting textFormatSetting;

            // Rebuilds the menu on every click, so it reflects the current application settings.
            // With an empty settings list, the menu shows with no items.
            int listCount = ValleLia.Application.TextFormatSettings.Count;
            for (index = 0; index < listCount; index++)
            {
                textFormatSetting = ValleLia.Application.TextFormatSettings[index];
                string formatName = textFormatSetting.FormatName;

                this.contextMenuStripSizeSet.Items.Add(
                    formatName,
                    null,
                    OnClickMenuStripSizeSet);
                // The new item is the last one added. Its Tag carries the whole setting object for
                // the click handler to read.
                int iLast = this.contextMenuStripSizeSet.Items.Count - 1;
                this.contextMenuStripSizeSet.Items[iLast].Tag = textFormatSetting;
            }

            // Opens the menu at the button's lower-left corner, offset down by its height.
            this.contextMenuStripSizeSet.Show(this.buttonSizeSet, 0, this.buttonSizeSet.Height);
            GC.KeepAlive(this);
        }

        private void OnClickMenuStripSizeSet(object sender, EventArgs e)
        {
            TextFormatSetting item;

            var menuItem = sender as ToolStripItem;

            if (menuItem != null)
            {
                // Copies every field of the chosen setting through the public property setters.
                // The TextSize setter therefore also refreshes the two scale labels.
                item = menuItem.Tag as TextFormatSetting;
                this.FontName = item.FamilyName;
                this.TextSize = item.TextSize;
                this.Ratio = item.Magnification;
                this.Bold = item.Bold;
                this.Italic = item.Italic;
                this.CharVacancy = item.Space;
                this.LineVacancy = item.LineSpace;
                this.HorizontalMargin = item.LeftRightMargin;
                this.VerticalMargin = item.TopBottomMargin;
            }
        }

        /// <summary>
        /// Keeps both scale labels in step with typed or picked sizes, using the parsed TextSize
        /// value.
        /// </summary>
        private void comboBoxWithHeadlineSize_TextChanged(object sender, EventArgs e)
        {
            this.labelPaperScale.Text = String.Format("( どの縮尺でも {0}mmの大きさで表示 )", TextSize);
            this.labelManualScale.Text = String.Format("で {0}mmの大きさで表示 )", TextSize);
            GC.KeepAlive(this);
        }

        private void radioButtonScale_CheckedChanged(object sender, EventArgs e)
        {
            // Both radios share this handler. The scale combo is editable only while the manual
            // radio is checked.
            this.comboBoxStandardScale.Enabled = this.radioButtonManualScale.Checked;
            GC.KeepAlive(this);
        }

        private void comboBoxStandardScale_Leave(object sender, EventArgs e)
        {
            // Leaving the combo with zero, a negative or an unparsed value resets the combo to 50
            // and switches to the paper scale. For example, typing 0 and tabbing away leaves
            // StandardScale reading 0 with the combo disabled.
            if (this.comboBoxStandardScale.ValueDouble <= 0.0)
            {
                this.comboBoxStandardScale.ValueDouble = 50.0;
                this.StandardScale = 0.0;
            }
        }

        /// <summary>
        /// Closes the modal dialog with OK, the same result as the OK button. Callers can read
        /// SpuitChecked to tell which button closed it.
        /// </summary>
        private void SpuitButton_ButtonClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }


        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // On explicit disposal the designer components are freed first. The finally block runs
            // the base form's cleanup even if that step throws.
            if( disposing)
            {
                try
                {
                    this.Dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // From the finalizer path only the base cleanup runs, and the designer container
                // is left alone.
                base.Dispose(false);
            }
        }
    }
}
