/*
 * Context panel that edits the settings held by two other panels: a YFabricateNumberingDuctPanel
 * (name, number, overlap and overwrite flags) and a YFabricateNumberingDuctTargetPanel (radio
 * choice and entity types). The constructor stores both references and calls InitParam, which
 * copies their values into the controls and only then sets bStarted. After that, each control's
 * handler writes its new value straight back to the panel that owns it. The target button opens a
 * YFabricateNumberingDuctMaskDialog to edit the entity-type list. Most handlers skip their write
 * when the panel they use is null.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Drawing
{
    // YFabricateNumberingDuctContextPanel
    public class YFabricateNumberingDuctContextPanel : UserControl
    {
        private RadioButton radioButtonArea;
        private RadioButton radioButtonOne;
        private ValueBox numericUpDownNumber;
        private ValueBox comboBoxWithHeadlineName;
        private CheckBox checkBoxOverlap;
        private RadioButton radioButtonAll;
        private Button buttonPlus;
        private CheckBox checkBoxOverwrite;
        private FlatButton flatButtonTarget;
        private IContainer components;
        private YFabricateNumberingDuctPanel panel;
        private YFabricateNumberingDuctTargetPanel panelTarget;
        /// <summary>
        /// False until InitParam has copied the panel values into the controls; every handler
        /// except the target button's checks it, so the assignments made while loading are not
        /// written back into the panels.
        /// </summary>
        private bool bStarted;

        // コンストラクタ
        public YFabricateNumberingDuctContextPanel(YFabricateNumberingDuctPanel panel, YFabricateNumberingDuctTargetPanel panelTarget)
        {
            // If any step below throws, the finally block disposes the half-built control before
            // the exception leaves the constructor.
            bool bSucceeded = false;
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                bStarted = false;
                this.panel = panel;
                this.panelTarget = panelTarget;
                // Runs after both panel references are stored, because it reads from them.
                InitParam();
                bSucceeded = true; // 成功した
            }
            finally
            {
                if (!bSucceeded)
                {
                    base.Dispose(true);
                }
            }
        }

        // Clean up any resources being used.
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // components 
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    GC.KeepAlive(this);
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
        #region Windows フォーム デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(YFabricateNumberingDuctContextPanel));
            this.radioButtonArea = new RadioButton();
            this.radioButtonOne = new RadioButton();
            this.numericUpDownNumber = new ValueBox();
            this.comboBoxWithHeadlineName = new ValueBox();
            this.checkBoxOverlap = new CheckBox();
            this.radioButtonAll = new RadioButton();
            this.buttonPlus = new Button();
            this.checkBoxOverwrite = new CheckBox();
            this.flatButtonTarget = new FlatButton();
            this.SuspendLayout();
            // 
            // radioButtonArea
            // 
            resources.ApplyResources(this.radioButtonArea, "radioButtonArea");
            this.radioButtonArea.Name = "radioButtonArea";
            this.radioButtonArea.TabStop = true;
            this.radioButtonArea.UseVisualStyleBackColor = true;
            this.radioButtonArea.CheckedChanged += new System.EventHandler(this.radioButtonOne_CheckedChanged);
            // 
            // radioButtonOne
            // 
            resources.ApplyResources(this.radioButtonOne, "radioButtonOne");
            this.radioButtonOne.Name = "radioButtonOne";
            this.radioButtonOne.TabStop = true;
            this.radioButtonOne.UseVisualStyleBackColor = true;
            this.radioButtonOne.CheckedChanged += new System.EventHandler(this.radioButtonOne_CheckedChanged);
            // 
            // numericUpDownNumber
            // 
            resources.ApplyResources(this.numericUpDownNumber, "numericUpDownNumber");
            this.numericUpDownNumber.Name = "numericUpDownNumber";
            this.numericUpDownNumber.Style = ValueBoxStyle.UpDown;
            this.numericUpDownNumber.UpDownMinimum = 1;
            this.numericUpDownNumber.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.numericUpDownNumber.ValueChanged += new System.EventHandler(this.numericUpDownNumber_ValueChanged);
            // 
            // comboBoxWithHeadlineName
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineName, "comboBoxWithHeadlineName");
            this.comboBoxWithHeadlineName.Name = "comboBoxWithHeadlineName";
            this.comboBoxWithHeadlineName.Style = ValueBoxStyle.Combo;
            this.comboBoxWithHeadlineName.ValueChanged += new System.EventHandler(this.comboBoxWithHeadlineName_TextChanged);
            // 
            // checkBoxOverlap
            // 
            resources.ApplyResources(this.checkBoxOverlap, "checkBoxOverlap");
            this.checkBoxOverlap.Name = "checkBoxOverlap";
            this.checkBoxOverlap.CheckedChanged += new System.EventHandler(this.checkBoxOverlap_CheckedChanged);
            // 
            // radioButtonAll
            // 
            resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.TabStop = true;
            this.radioButtonAll.UseVisualStyleBackColor = true;
            this.radioButtonAll.CheckedChanged += new System.EventHandler(this.radioButtonOne_CheckedChanged);
            //
            // buttonPlus
            //
            resources.ApplyResources(this.buttonPlus, "buttonPlus");
            this.buttonPlus.Name = "buttonPlus";
            this.buttonPlus.Click += new System.EventHandler(this.buttonPlus_Click);
            //
            // checkBoxOverwrite
            //
            resources.ApplyResources(this.checkBoxOverwrite, "checkBoxOverwrite");
            this.checkBoxOverwrite.Name = "checkBoxOverwrite";
            this.checkBoxOverwrite.CheckedChanged += new System.EventHandler(this.checkBoxOverwrite_CheckedChanged);
            //
            // flatButtonTarget
            // 
            resources.ApplyResources(this.flatButtonTarget, "flatButtonTarget");
            this.flatButtonTarget.FlatStyle = false;
            this.flatButtonTarget.Name = "flatButtonTarget";
            this.flatButtonTarget.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.flatButtonTarget.ButtonClick += new System.EventHandler(this.flatButtonTarget_ButtonClick);
            // 
            // YFabricateNumberingDuctContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.flatButtonTarget);
            this.Controls.Add(this.checkBoxOverwrite);
            this.Controls.Add(this.buttonPlus);
            this.Controls.Add(this.radioButtonAll);
            this.Controls.Add(this.checkBoxOverlap);
            this.Controls.Add(this.numericUpDownNumber);
            this.Controls.Add(this.comboBoxWithHeadlineName);
            this.Controls.Add(this.radioButtonArea);
            this.Controls.Add(this.radioButtonOne);
            this.Name = "YFabricateNumberingDuctContextPanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        // RadioNo
        private int RadioNo
        {
            // Maps the checked button to a code: Area gives 1, All gives 2, and One, or no checked
            // button at all, gives 0.
            get
            {
                if (radioButtonArea.Checked) { GC.KeepAlive(this); return 1; }
                if (radioButtonAll.Checked) { GC.KeepAlive(this); return 2; }
                return 0;
            }
            set
            {
                // Codes outside 0 to 2 fall back to One; for example, 5 checks One and the getter
                // then reads 0.
                switch (value)
                {
                    case 0: radioButtonOne.Checked = true; break;
                    case 1: radioButtonArea.Checked = true; break;
                    case 2: radioButtonAll.Checked = true; break;
                    default: radioButtonOne.Checked = true; break;
                }

                GC.KeepAlive(this);
            }
        }
        // InitParam
        private void InitParam()
        {
            YFabricateNumberingDuctTargetPanel panelTarget = this.panelTarget;
            if (panelTarget != null)
            {
                // Setting RadioNo raises CheckedChanged, but bStarted is still false here, so the
                // value is not sent back to panelTarget.
                this.RadioNo = panelTarget.RadioNo;
                // The target button is enabled only for Area and All; with One it stays disabled.
                bool targetEnabled = this.RadioNo != 0;
                this.flatButtonTarget.Enabled = targetEnabled;
            }

            YFabricateNumberingDuctPanel panel = this.panel;
            if (panel != null)
            {
                this.comboBoxWithHeadlineName.Items.Clear();
                // The combo lists the YSystematicDuct objects themselves, rebuilt from the
                // dictionary values on each call.
                foreach (YSystematicDuct i in panel.SystematicsData.SystematicsDic.Values)
                {
                    this.comboBoxWithHeadlineName.Items.Add(i);
                }
                this.comboBoxWithHeadlineName.Value = panel.SystematicName;
                int systematicNumber = panel.SystematicNumber;
                this.numericUpDownNumber.ValueInteger = systematicNumber;
                this.checkBoxOverlap.Checked = panel.Overlap;
                this.checkBoxOverwrite.Checked = panel.OverWrite;
            }

            // Set last, so that from here on control changes are written to the panels.
            this.bStarted = true;
        }

        // ラジオボタン_CheckedChanged
        private void radioButtonOne_CheckedChanged(object sender, EventArgs e)
        {
            // All three radio buttons share this handler, and it runs both for the button being
            // unchecked and for the one being checked; RadioNo reads the state after the change
            // either way.
            if (this.bStarted)
            {
                YFabricateNumberingDuctTargetPanel panelTarget = this.panelTarget;
                if (panelTarget != null)
                {
                    panelTarget.RadioNo = this.RadioNo;
                    bool targetEnabled = this.RadioNo != 0;
                    this.flatButtonTarget.Enabled = targetEnabled;
                }
                GC.KeepAlive(this);
            }
        }

        // コンボボックス_TextChanged
        private void comboBoxWithHeadlineName_TextChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                YFabricateNumberingDuctPanel panel = this.panel;
                if (panel != null)
                {
                    // After the name changes, the panel supplies the number for that name, which
                    // is then shown in the up-down box.
                    panel.SystematicName = this.comboBoxWithHeadlineName.Value;
                    int systematicNumber = panel.SystematicNumber;
                    this.numericUpDownNumber.ValueInteger = systematicNumber;
                }

                GC.KeepAlive(this);
            }
        }

        // 数値アップダウン_ValueChanged
        private void numericUpDownNumber_ValueChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                YFabricateNumberingDuctPanel panel = this.panel;
                if (panel != null)
                {
                    // In an unchecked context the cast keeps only the low 16 bits, so 40000 would
                    // reach the panel as -25536; the box's minimum is 1.
                    short value = (short)this.numericUpDownNumber.ValueInteger;
                    panel.SystematicNumber = value;
                }

                GC.KeepAlive(this);
            }
        }

        // チェックボックス_CheckedChanged
        private void checkBoxOverlap_CheckedChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                YFabricateNumberingDuctPanel panel = this.panel;
                if (panel != null)
                {
                    panel.Overlap = this.checkBoxOverlap.Checked;
                }
                GC.KeepAlive(this);
            }
        }

        // 背番号ボタン(+)_Click
        private void buttonPlus_Click(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                YFabricateNumberingDuctPanel panel = this.panel;
                if (panel != null)
                {
                    // The panel's own plus handler does the work, called with null sender and
                    // arguments; the combo is then refreshed with whatever name the panel now
                    // holds.
                    panel.buttonPlus_Click(null, null);
                    this.comboBoxWithHeadlineName.Value = panel.SystematicName;
                }
                GC.KeepAlive(this);
            }
        }

        // ボタン_ButtonClick
        private void flatButtonTarget_ButtonClick(object sender, EventArgs e)
        {
            // The dialog starts from panelTarget.EntityTypes; only OK replaces them with the
            // dialog's checked types, and Cancel leaves them as they were.
            YFabricateNumberingDuctMaskDialog yFabricateNumberingDuctMaskDialog = new YFabricateNumberingDuctMaskDialog();
            yFabricateNumberingDuctMaskDialog.SetChecked(this.panelTarget.EntityTypes);
            if (ModalDialog.Show(yFabricateNumberingDuctMaskDialog) == DialogResult.OK)
            {
                this.panelTarget.EntityTypes = yFabricateNumberingDuctMaskDialog.GetChecked();
            }

            GC.KeepAlive(this);
        }

        // 見出し重複を上書き確認チェックボックス
        private void checkBoxOverwrite_CheckedChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                YFabricateNumberingDuctPanel panel = this.panel;
                if (panel != null)
                {
                    panel.OverWrite = this.checkBoxOverwrite.Checked;
                }
                GC.KeepAlive(this);
            }
        }
    }
}
