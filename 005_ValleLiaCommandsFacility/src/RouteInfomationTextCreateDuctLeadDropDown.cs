/*
 * Drop-down form where the user picks Center, Side or Both for five values (pipe, duct, spiral,
 * cablerack, tube) spread over three tabs. The caller first calls SetCellData with the cell
 * bounds, a command that picks the tab, the current values and a callback, and then shows the
 * form. Once it is shown, any radio change or the Return key closes it. On close, the form reads
 * all five radio groups back and passes the results to the callback, unless Escape was pressed.
 * The started flag keeps the initial checks made in SetCellData from closing the form, and the
 * closed flag lets the callback run at most once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Forms;

namespace ValleLia.Commands.Facility {
    /// <summary>
    /// RouteInfomationTextCreateDuctLeadDropDown の概要の説明です。
    /// </summary>
    public partial class RouteInfomationTextCreateDuctLeadDropDown : System.Windows.Forms.Form {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        private TabControl tabControl1;
        private TabPage tabPage1;
        private GroupBox groupBox3;
        private RadioButton radioButtonPipeCenter;
        private RadioButton radioButtonPipeBoth;
        private RadioButton radioButtonPipeSide;
        private TabPage tabPage2;
        private GroupBox groupBox1;
        private RadioButton radioButtonDuctCenter1;
        private RadioButton radioButtonDuctBoth1;
        private RadioButton radioButtonDuctSide1;
        private GroupBox groupBox2;
        private RadioButton radioButtonDuctCenter2;
        private RadioButton radioButtonDuctBoth2;
        private RadioButton radioButtonDuctSide2;
        private TabPage tabPage3;
        private GroupBox groupBox4;
        private RadioButton radioButtonElectricCenter1;
        private RadioButton radioButtonElectricBoth1;
        private RadioButton radioButtonElectricSide1;

        private GroupBox groupBox5;
        private RadioButton radioButtonElectricCenter2;
        private RadioButton radioButtonElectricBoth2;
        private RadioButton radioButtonElectricSide2;


        /// <summary>
        /// Set on the first OnClosed. It keeps the callback from running a second time and stops
        /// later CheckedChanged events from calling Close again.
        /// </summary>
        private bool closed;
        /// <summary>
        /// Set only by the Escape key. When true, OnClosed skips the callback, so the user's
        /// choices are discarded.
        /// </summary>
        private bool escape;
        /// <summary>
        /// The callback receives the values in this fixed order, and after a normal close each one
        /// is "Center", "Side" or "Both".
        /// </summary>
        public delegate void EventHandler(string valuePipe, string valueDuct, string valueSpiral, string valueCablerack, string valueTube);
        private RouteInfomationTextCreateDuctLeadDropDown.EventHandler eventHandler;

        /// <summary>
        /// Stays false until OnShown. Radio buttons checked by SetCellData before the form is shown
        /// therefore raise CheckedChanged without closing the form.
        /// </summary>
        private bool started;

        /// <summary>
        /// Each value starts as the caller's string from SetCellData and is replaced by the
        /// radio-derived string when the form closes.
        /// </summary>
        private string valuePipe;
        private string valueDuct;
        private string valueSpiral;
        private string valueCablerack;
        private string valueTube;
        private string cmd;

        public RouteInfomationTextCreateDuctLeadDropDown()
            : base() {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
        }
        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RouteInfomationTextCreateDuctLeadDropDown));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.radioButtonPipeCenter = new System.Windows.Forms.RadioButton();
            this.radioButtonPipeBoth = new System.Windows.Forms.RadioButton();
            this.radioButtonPipeSide = new System.Windows.Forms.RadioButton();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButtonDuctCenter1 = new System.Windows.Forms.RadioButton();
            this.radioButtonDuctBoth1 = new System.Windows.Forms.RadioButton();
            this.radioButtonDuctSide1 = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.radioButtonDuctCenter2 = new System.Windows.Forms.RadioButton();
            this.radioButtonDuctBoth2 = new System.Windows.Forms.RadioButton();
            this.radioButtonDuctSide2 = new System.Windows.Forms.RadioButton();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.radioButtonElectricCenter1 = new System.Windows.Forms.RadioButton();
            this.radioButtonElectricBoth1 = new System.Windows.Forms.RadioButton();
            this.radioButtonElectricSide1 = new System.Windows.Forms.RadioButton();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.radioButtonElectricCenter2 = new System.Windows.Forms.RadioButton();
            this.radioButtonElectricBoth2 = new System.Windows.Forms.RadioButton();
            this.radioButtonElectricSide2 = new System.Windows.Forms.RadioButton();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Controls.Add(this.groupBox3);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.radioButtonPipeCenter);
            this.groupBox3.Controls.Add(this.radioButtonPipeBoth);
            this.groupBox3.Controls.Add(this.radioButtonPipeSide);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // radioButtonPipeCenter
            // 
            resources.ApplyResources(this.radioButtonPipeCenter, "radioButtonPipeCenter");
            this.radioButtonPipeCenter.Name = "radioButtonPipeCenter";
            this.radioButtonPipeCenter.TabStop = true;
            this.radioButtonPipeCenter.UseVisualStyleBackColor = true;
            this.radioButtonPipeCenter.CheckedChanged += new System.EventHandler(this.radioButtonCenter_CheckedChanged);
            // 
            // radioButtonPipeBoth
            // 
            resources.ApplyResources(this.radioButtonPipeBoth, "radioButtonPipeBoth");
            this.radioButtonPipeBoth.Name = "radioButtonPipeBoth";
            this.radioButtonPipeBoth.TabStop = true;
            this.radioButtonPipeBoth.UseVisualStyleBackColor = true;
            this.radioButtonPipeBoth.CheckedChanged += new System.EventHandler(this.radioButtonBoth_CheckedChanged);
            // 
            // radioButtonPipeSide
            // 
            resources.ApplyResources(this.radioButtonPipeSide, "radioButtonPipeSide");
            this.radioButtonPipeSide.Name = "radioButtonPipeSide";
            this.radioButtonPipeSide.TabStop = true;
            this.radioButtonPipeSide.UseVisualStyleBackColor = true;
            this.radioButtonPipeSide.CheckedChanged += new System.EventHandler(this.radioButtonSide_CheckedChanged);
            // 
            // tabPage2
            // 
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Controls.Add(this.groupBox1);
            this.tabPage2.Controls.Add(this.groupBox2);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.radioButtonDuctCenter1);
            this.groupBox1.Controls.Add(this.radioButtonDuctBoth1);
            this.groupBox1.Controls.Add(this.radioButtonDuctSide1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // radioButtonDuctCenter1
            // 
            resources.ApplyResources(this.radioButtonDuctCenter1, "radioButtonDuctCenter1");
            this.radioButtonDuctCenter1.Name = "radioButtonDuctCenter1";
            this.radioButtonDuctCenter1.TabStop = true;
            this.radioButtonDuctCenter1.UseVisualStyleBackColor = true;
            this.radioButtonDuctCenter1.CheckedChanged += new System.EventHandler(this.radioButtonCenter_CheckedChanged);
            // 
            // radioButtonDuctBoth1
            // 
            resources.ApplyResources(this.radioButtonDuctBoth1, "radioButtonDuctBoth1");
            this.radioButtonDuctBoth1.Name = "radioButtonDuctBoth1";
            this.radioButtonDuctBoth1.TabStop = true;
            this.radioButtonDuctBoth1.UseVisualStyleBackColor = true;
            this.radioButtonDuctBoth1.CheckedChanged += new System.EventHandler(this.radioButtonBoth_CheckedChanged);
            // 
            // radioButtonDuctSide1
            // 
            resources.ApplyResources(this.radioButtonDuctSide1, "radioButtonDuctSide1");
            this.radioButtonDuctSide1.Name = "radioButtonDuctSide1";
            this.radioButtonDuctSide1.TabStop = true;
            this.radioButtonDuctSide1.UseVisualStyleBackColor = true;
            this.radioButtonDuctSide1.CheckedChanged += new System.EventHandler(this.radioButtonSide_CheckedChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.radioButtonDuctCenter2);
            this.groupBox2.Controls.Add(this.radioButtonDuctBoth2);
            this.groupBox2.Controls.Add(this.radioButtonDuctSide2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // radioButtonDuctCenter2
            // 
            resources.ApplyResources(this.radioButtonDuctCenter2, "radioButtonDuctCenter2");
            this.radioButtonDuctCenter2.Name = "radioButtonDuctCenter2";
            this.radioButtonDuctCenter2.TabStop = true;
            this.radioButtonDuctCenter2.UseVisualStyleBackColor = true;
            this.radioButtonDuctCenter2.CheckedChanged += new System.EventHandler(this.radioButtonCenter_CheckedChanged);
            // 
            // radioButtonDuctBoth2
            // 
            resources.ApplyResources(this.radioButtonDuctBoth2, "radioButtonDuctBoth2");
            this.radioButtonDuctBoth2.Name = "radioButtonDuctBoth2";
            this.radioButtonDuctBoth2.TabStop = true;
            this.radioButtonDuctBoth2.UseVisualStyleBackColor = true;
            this.radioButtonDuctBoth2.CheckedChanged += new System.EventHandler(this.radioButtonBoth_CheckedChanged);
            // 
            // radioButtonDuctSide2
            // 
            resources.ApplyResources(this.radioButtonDuctSide2, "radioButtonDuctSide2");
            this.radioButtonDuctSide2.Name = "radioButtonDuctSide2";
            this.radioButtonDuctSide2.TabStop = true;
            this.radioButtonDuctSide2.UseVisualStyleBackColor = true;
            this.radioButtonDuctSide2.CheckedChanged += new System.EventHandler(this.radioButtonSide_CheckedChanged);
            // 
            // tabPage3
            // 
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Controls.Add(this.groupBox4);
            this.tabPage3.Controls.Add(this.groupBox5);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.radioButtonElectricCenter1);
            this.groupBox4.Controls.Add(this.radioButtonElectricBoth1);
            this.groupBox4.Controls.Add(this.radioButtonElectricSide1);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // radioButtonElectricCenter1
            // 
            resources.ApplyResources(this.radioButtonElectricCenter1, "radioButtonElectricCenter1");
            this.radioButtonElectricCenter1.Name = "radioButtonElectricCenter1";
            this.radioButtonElectricCenter1.TabStop = true;
            this.radioButtonElectricCenter1.UseVisualStyleBackColor = true;
            this.radioButtonElectricCenter1.CheckedChanged += new System.EventHandler(this.radioButtonCenter_CheckedChanged);
            // 
            // radioButtonElectricBoth1
            // 
            resources.ApplyResources(this.radioButtonElectricBoth1, "radioButtonElectricBoth1");
            this.radioButtonElectricBoth1.Name = "radioButtonElectricBoth1";
            this.radioButtonElectricBoth1.TabStop = true;
            this.radioButtonElectricBoth1.UseVisualStyleBackColor = true;
            this.radioButtonElectricBoth1.CheckedChanged += new System.EventHandler(this.radioButtonBoth_CheckedChanged);
            // 
            // radioButtonElectricSide1
            // 
            resources.ApplyResources(this.radioButtonElectricSide1, "radioButtonElectricSide1");
            this.radioButtonElectricSide1.Name = "radioButtonElectricSide1";
            this.radioButtonElectricSide1.TabStop = true;
            this.radioButtonElectricSide1.UseVisualStyleBackColor = true;
            this.radioButtonElectricSide1.CheckedChanged += new System.EventHandler(this.radioButtonSide_CheckedChanged);
            // 
            // groupBox5
            // 
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Controls.Add(this.radioButtonElectricCenter2);
            this.groupBox5.Controls.Add(this.radioButtonElectricBoth2);
            this.groupBox5.Controls.Add(this.radioButtonElectricSide2);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // radioButtonElectricCenter2
            // 
            resources.ApplyResources(this.radioButtonElectricCenter2, "radioButtonElectricCenter2");
            this.radioButtonElectricCenter2.Name = "radioButtonElectricCenter2";
            this.radioButtonElectricCenter2.TabStop = true;
            this.radioButtonElectricCenter2.UseVisualStyleBackColor = true;
            this.radioButtonElectricCenter2.CheckedChanged += new System.EventHandler(this.radioButtonCenter_CheckedChanged);
            // 
            // radioButtonElectricBoth2
            // 
            resources.ApplyResources(this.radioButtonElectricBoth2, "radioButtonElectricBoth2");
            this.radioButtonElectricBoth2.Name = "radioButtonElectricBoth2";
            this.radioButtonElectricBoth2.TabStop = true;
            this.radioButtonElectricBoth2.UseVisualStyleBackColor = true;
            this.radioButtonElectricBoth2.CheckedChanged += new System.EventHandler(this.radioButtonBoth_CheckedChanged);
            // 
            // radioButtonElectricSide2
            // 
            resources.ApplyResources(this.radioButtonElectricSide2, "radioButtonElectricSide2");
            this.radioButtonElectricSide2.Name = "radioButtonElectricSide2";
            this.radioButtonElectricSide2.TabStop = true;
            this.radioButtonElectricSide2.UseVisualStyleBackColor = true;
            this.radioButtonElectricSide2.CheckedChanged += new System.EventHandler(this.radioButtonSide_CheckedChanged);
            // 
            // RouteInfomationTextCreateDuctLeadDropDown
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "RouteInfomationTextCreateDuctLeadDropDown";
            this.ShowInTaskbar = false;
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Must be called before the form is shown. It stores the values and the callback, selects
        /// a tab, sizes and positions the form under the cell, then checks one radio button per
        /// group.
        /// </summary>
        public void SetCellData(
            Rectangle cellBounds,
            string cmd,
            string valuePipe,
            string valueDuct,
            string valueSpiral,
            string valueCablerack,
            string valueTube,
            RouteInfomationTextCreateDuctLeadDropDown.EventHandler eventHandlerSpiral) {

            this.cmd = cmd;
            this.valuePipe = valuePipe;
            this.valueDuct = valueDuct;
            this.valueSpiral = valueSpiral;
            this.valueCablerack = valueCablerack;
            this.valueTube = valueTube;

            this.eventHandler = eventHandlerSpiral;

            // Any cmd other than these three leaves the tab index unchanged, which is 0 as set in
            // InitializeComponent.
            if (cmd == "Pipe") {
                tabControl1.SelectedIndex = 0;
            } else if (cmd == "Duct") {
                tabControl1.SelectedIndex = 1;
            } else if (cmd == "Electric") {
                tabControl1.SelectedIndex = 2;
            } 

            // The form only grows to match the cell, never shrinks. For example, a 200-wide cell
            // widens a 150-wide form to 200, while a 100-wide cell leaves it at 150.
            if (cellBounds.Width > this.Width) {
                this.Width = cellBounds.Width;
            }
            // Bounds are computed after the width change so the drop-down placement uses the final
            // size.
            Rectangle rectangle = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, this.Size);
            Bounds = rectangle;
            // An empty pipe value defaults to Center, but the four other groups default to Both.
            // In every group, a non-empty string that is neither "Center" nor "Side" also selects
            // Both.
            if (string.IsNullOrEmpty(valuePipe)) {
                this.radioButtonPipeCenter.Checked = true;
            } else {
                if (valuePipe == "Center") {
                    this.radioButtonPipeCenter.Checked = true;
                } else if (valuePipe == "Side") {
                    this.radioButtonPipeSide.Checked = true;
                } else {
                    this.radioButtonPipeBoth.Checked = true;
                }
            }
            // The duct tab holds two groups: the duct value drives group 1 and the spiral value
            // drives group 2.
            if (string.IsNullOrEmpty(this.valueDuct)) {
                this.radioButtonDuctBoth1.Checked = true;
            } else {
                if (this.valueDuct == "Center") {
                    this.radioButtonDuctCenter1.Checked = true;
                } else if (this.valueDuct == "Side") {
                    this.radioButtonDuctSide1.Checked = true;
                } else {
                    this.radioButtonDuctBoth1.Checked = true;
                }
            }
            if (string.IsNullOrEmpty(this.valueSpiral)) {
                this.radioButtonDuctBoth2.Checked = true;
            } else {
                if (this.valueSpiral == "Center") {
                    this.radioButtonDuctCenter2.Checked = true;
                } else if (this.valueSpiral == "Side") {
                    this.radioButtonDuctSide2.Checked = true;
                } else {
                    this.radioButtonDuctBoth2.Checked = true;
                }
            }
            // On the electric tab, the cablerack value drives group 1 and the tube value drives
            // group 2.
            if (string.IsNullOrEmpty(valueCablerack)) {
                this.radioButtonElectricBoth1.Checked = true;
            } else {
                if (valueCablerack == "Center") {
                    this.radioButtonElectricCenter1.Checked = true;
                } else if (valueCablerack == "Side") {
                    this.radioButtonElectricSide1.Checked = true;
                } else {
                    this.radioButtonElectricBoth1.Checked = true;
                }
            }
            if (string.IsNullOrEmpty(valueTube)) {
                this.radioButtonElectricBoth2.Checked = true;
            } else {
                if (valueTube == "Center") {
                    this.radioButtonElectricCenter2.Checked = true;
                } else if (valueTube == "Side") {
                    this.radioButtonElectricSide2.Checked = true;
                } else {
                    this.radioButtonElectricBoth2.Checked = true;
                }
            }
        }

        /// <summary>
        /// Return closes the form and keeps the selection, so the callback fires. Escape sets
        /// escape before Close so OnClosed skips the callback. All other keys go to the base
        /// handling.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData) {
            if (keyData == Keys.Return) {
                this.Close();
                return true;
            } else if (keyData == Keys.Escape) {
                this.escape = true;
                this.Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Setting started after registering with FormManager turns on close-on-select for every
        /// later radio change.
        /// </summary>
        protected override void OnShown(EventArgs e) {
            base.OnShown(e);
            FormManager.AddDropDown(this);
            this.started = true;
        }

        /// <summary>
        /// The form is removed from FormManager on every close, but the values are read back only
        /// the first time.
        /// </summary>
        protected override void OnClosed(EventArgs e) {
            base.OnClosed(e);
            FormManager.Remove(this);
            if (!this.closed) {
                this.closed = true;
                // Each group maps to Center or Side by its checked button and to Both otherwise.
                // All five values are sent, including those on tabs that were never visible.
                if (!this.escape && this.eventHandler != null) {
                    if (this.radioButtonPipeCenter.Checked) {
                        this.valuePipe = "Center";
                    } else if (this.radioButtonPipeSide.Checked) {
                        this.valuePipe = "Side";
                    } else {
                        this.valuePipe = "Both";
                    }
                    if (this.radioButtonDuctCenter1.Checked) {
                        this.valueDuct = "Center";
                    } else if (this.radioButtonDuctSide1.Checked) {
                        this.valueDuct = "Side";
                    } else {
                        this.valueDuct = "Both";
                    }
                    if (this.radioButtonDuctCenter2.Checked) {
                        this.valueSpiral = "Center";
                    } else if (this.radioButtonDuctSide2.Checked) {
                        this.valueSpiral = "Side";
                    } else {
                        this.valueSpiral = "Both";
                    }
                    if (this.radioButtonElectricCenter1.Checked) {
                        this.valueCablerack = "Center";
                    } else if (this.radioButtonElectricSide1.Checked) {
                        this.valueCablerack = "Side";
                    } else {
                        this.valueCablerack = "Both";
                    }
                    if (this.radioButtonElectricCenter2.Checked) {
                        this.valueTube = "Center";
                    } else if (this.radioButtonElectricSide2.Checked) {
                        this.valueTube = "Side";
                    } else {
                        this.valueTube = "Both";
                    }
                    this.eventHandler(this.valuePipe, this.valueDuct, this.valueSpiral, this.valueCablerack, this.valueTube);
                }
            }
        }

        /// <summary>
        /// One click commits the choice, because checking a button closes the form right away. All
        /// three handlers behave the same way, and the closed flag stops the second CheckedChanged
        /// event (from the button being unchecked) from closing again.
        /// </summary>
        private void radioButtonCenter_CheckedChanged(Object sender, EventArgs e) {
            if (this.started && !this.closed) {
                this.Close();
            }
        }

        /// <summary>
        /// Same close-on-select rule as for the Center buttons.
        /// </summary>
        private void radioButtonSide_CheckedChanged(Object sender, EventArgs e) {
            if (this.started && !this.closed) {
                this.Close();
            }
        }

        /// <summary>
        /// Same close-on-select rule as for the Center buttons.
        /// </summary>
        private void radioButtonBoth_CheckedChanged(Object sender, EventArgs e) {
            if (this.started && !this.closed) {
                this.Close();
            }
        }


    }
}
