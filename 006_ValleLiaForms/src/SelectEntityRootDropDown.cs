/*
 * A drop-down tool window lists route-based and parts-based entity-selection commands, plus a
 * same-base-floor-only toggle. Each command button is tied to its action by a command string set
 * during initialization, and the buttons sit in four group boxes, with one placed directly on the
 * form. Once shown, the form registers with FormManager and refreshes the state of every command
 * button. Clicking any command button calls FormManager.CloseAll. Escape closes only this form,
 * and OnClosed removes it from FormManager again.
 */
namespace ValleLia.Forms {
    using static ValleLia.Application;
    using ValleLia.Tools;
    using System;
    using System.Windows.Forms;

    public class SelectEntityRootDropDown : Form, IHelpTopic {

        private GroupBox groupBox1;

        private ValleLia.Forms.Controls.CommandButton commandButton1;

        private GroupBox groupBox2;

        private GroupBox groupBox3;

        private Controls.CommandButton commandButton8;

        private Label label2;
        private Controls.CommandButton commandButton7;

        private Controls.CommandButton commandButton6;

        private Controls.CommandButton commandButton5;

        private Label label1;
        private Controls.CommandButton commandButton4;

        private Controls.CommandButton commandButton3;

        private Controls.CommandButton commandButton2;

        private Controls.CommandButton commandButton12;

        private Controls.CommandButton commandButton11;

        private Controls.CommandButton commandButton10;

        private Controls.CommandButton commandButton9;

        private Controls.CommandButton commandButton13;

        private Controls.CommandButton commandButton14;

        private Controls.CommandButton commandButton15;

        private Controls.CommandButton commandButton16;

        private Controls.CommandButton commandButton17;

        private GroupBox groupBox4;

        private Controls.FlatButton flatButtonSameBaseFloorOnly;

        private System.ComponentModel.Container components = null;

        public SelectEntityRootDropDown() {
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            // The toggle's check state is seeded from the shared setting. CheckOnClick flips the
            // check and the click handler flips the setting, so the two stay in step only if they
            // start out equal.
            this.flatButtonSameBaseFloorOnly.Checked = SelectEntitySettings.SameBaseFloorOnly;
            GC.KeepAlive(this);
        }

        private void InitializeComponent() {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectEntityRootDropDown));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.commandButton16 = new ValleLia.Forms.Controls.CommandButton();
            this.commandButton17 = new ValleLia.Forms.Controls.CommandButton();
            this.label2 = new System.Windows.Forms.Label();
            this.commandButton7 = new ValleLia.Forms.Controls.CommandButton();
            this.commandButton6 = new ValleLia.Forms.Controls.CommandButton();
            this.commandButton5 = new ValleLia.Forms.Controls.CommandButton();
            this.label1 = new System.Windows.Forms.Label();
            this.commandButton4 = new ValleLia.Forms.Controls.CommandButton();
            this.commandButton3 = new ValleLia.Forms.Controls.CommandButton();
            this.commandButton2 = new ValleLia.Forms.Controls.CommandButton();
            this.commandButton1 = new ValleLia.Forms.Controls.CommandButton();
            this.commandButton14 = new ValleLia.Forms.Controls.CommandButton();
            this.commandButton8 = new ValleLia.Forms.Controls.CommandButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.commandButton12 = new ValleLia.Forms.Controls.CommandButton();
            this.commandButton11 = new ValleLia.Forms.Controls.CommandButton();
            this.commandButton10 = new ValleLia.Forms.Controls.CommandButton();
            this.commandButton9 = new ValleLia.Forms.Controls.CommandButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.commandButton13 = new ValleLia.Forms.Controls.CommandButton();
            this.commandButton15 = new ValleLia.Forms.Controls.CommandButton();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.flatButtonSameBaseFloorOnly = new ValleLia.Forms.Controls.FlatButton();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.commandButton16);
            this.groupBox1.Controls.Add(this.commandButton17);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.commandButton7);
            this.groupBox1.Controls.Add(this.commandButton6);
            this.groupBox1.Controls.Add(this.commandButton5);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.commandButton4);
            this.groupBox1.Controls.Add(this.commandButton3);
            this.groupBox1.Controls.Add(this.commandButton2);
            this.groupBox1.Controls.Add(this.commandButton1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // commandButton16
            // 
            resources.ApplyResources(this.commandButton16, "commandButton16");
            this.commandButton16.Command = "Cmd.Operation.RouteAll";
            this.commandButton16.Name = "commandButton16";
            this.commandButton16.ShowImage = true;
            this.commandButton16.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
            // 
            // commandButton17
            // 
            resources.ApplyResources(this.commandButton17, "commandButton17");
            this.commandButton17.Command = "Cmd.Operation.RouteAllNoJunction";
            this.commandButton17.Name = "commandButton17";
            this.commandButton17.ShowImage = true;
            this.commandButton17.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label2.Name = "label2";
            // 
            // commandButton7
            // 
            resources.ApplyResources(this.commandButton7, "commandButton7");
            this.commandButton7.Command = "Cmd.Operation.RouteSameTilt";
            this.commandButton7.Name = "commandButton7";
            this.commandButton7.ShowImage = true;
            this.commandButton7.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
            // 
            // commandButton6
            // 
            resources.ApplyResources(this.commandButton6, "commandButton6");
            this.commandButton6.Command = "Cmd.Operation.RouteSameHeight";
            this.commandButton6.Name = "commandButton6";
            this.commandButton6.ShowImage = true;
            this.commandButton6.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
            // 
            // commandButton5
            // 
            resources.ApplyResources(this.commandButton5, "commandButton5");
            this.commandButton5.Command = "Cmd.Operation.RouteSameSize";
            this.commandButton5.Name = "commandButton5";
            this.commandButton5.ShowImage = true;
            this.commandButton5.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label1.Name = "label1";
            // 
            // commandButton4
            // 
            resources.ApplyResources(this.commandButton4, "commandButton4");
            this.commandButton4.Command = "Cmd.Operation.RouteSamePurpose";
            this.commandButton4.Name = "commandButton4";
            this.commandButton4.ShowImage = true;
            this.commandButton4.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
            // 
            // commandButton3
            // 
            resources.ApplyResources(this.commandButton3, "commandButton3");
            this.commandButton3.Command = "Cmd.Operation.RouteNoVertical";
            this.commandButton3.Name = "commandButton3";
            this.commandButton3.ShowImage = true;
            this.commandButton3.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
            // 
            // commandButton2
            // 
            resources.ApplyResources(this.commandButton2, "commandButton2");
            this.commandButton2.Command = "Cmd.Operation.RouteNoBranch";
            this.commandButton2.Name = "commandButton2";
            this.commandButton2.ShowImage = true;
            this.commandButton2.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
            // 
            // commandButton1
            // 
            resources.ApplyResources(this.commandButton1, "commandButton1");
            this.commandButton1.Command = "Cmd.Operation.RouteStraight";
            this.commandButton1.Name = "commandButton1";
            this.commandButton1.ShowImage = true;
            this.commandButton1.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
            // 
            // commandButton14
            // 
            resources.ApplyResources(this.commandButton14, "commandButton14");
            this.commandButton14.Command = "Cmd.Operation.SameCircuitNumberWithEquipment";
            this.commandButton14.Name = "commandButton14";
            this.commandButton14.ShowImage = true;
            this.commandButton14.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
            // 
            // commandButton8
            // 
            resources.ApplyResources(this.commandButton8, "commandButton8");
            this.commandButton8.Command = "Cmd.Operation.SameCircuitNumber";
            this.commandButton8.Name = "commandButton8";
            this.commandButton8.ShowImage = true;
            this.commandButton8.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.commandButton12);
            this.groupBox2.Controls.Add(this.commandButton11);
            this.groupBox2.Controls.Add(this.commandButton10);
            this.groupBox2.Controls.Add(this.commandButton9);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // commandButton12
            // 
            resources.ApplyResources(this.commandButton12, "commandButton12");
            this.commandButton12.Command = "Cmd.Operation.SamePartsKindContainer";
            this.commandButton12.Name = "commandButton12";
            this.commandButton12.ShowImage = true;
            this.commandButton12.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
            // 
            // commandButton11
            // 
            resources.ApplyResources(this.commandButton11, "commandButton11");
            this.commandButton11.Command = "Cmd.Operation.SamePartsKind";
            this.commandButton11.Name = "commandButton11";
            this.commandButton11.ShowImage = true;
            this.commandButton11.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
            // 
            // commandButton10
            // 
            resources.ApplyResources(this.commandButton10, "commandButton10");
            this.commandButton10.Command = "Cmd.Operation.SamePartsContainer";
            this.commandButton10.Name = "commandButton10";
            this.commandButton10.ShowImage = true;
            this.commandButton10.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
            // 
            // commandButton9
            // 
            resources.ApplyResources(this.commandButton9, "commandButton9");
            this.commandButton9.Command = "Cmd.Operation.SameParts";
            this.commandButton9.Name = "commandButton9";
            this.commandButton9.ShowImage = true;
            this.commandButton9.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.commandButton13);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // commandButton13
            // 
            resources.ApplyResources(this.commandButton13, "commandButton13");
            this.commandButton13.Command = "Cmd.Operation.RouteBetween";
            this.commandButton13.Name = "commandButton13";
            this.commandButton13.ShowImage = true;
            this.commandButton13.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
            // 
            // commandButton15
            // 
            resources.ApplyResources(this.commandButton15, "commandButton15");
            this.commandButton15.ButtonImageKey = "Cmd.Operation.RouteSamePurpose";
            this.commandButton15.Command = "Cmd.Operation.RouteSamePurposeAcrossJunction";
            this.commandButton15.Name = "commandButton15";
            this.commandButton15.ShowImage = true;
            this.commandButton15.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.commandButton8);
            this.groupBox4.Controls.Add(this.commandButton14);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // flatButtonSameBaseFloorOnly
            // 
            resources.ApplyResources(this.flatButtonSameBaseFloorOnly, "flatButtonSameBaseFloorOnly");
            this.flatButtonSameBaseFloorOnly.ButtonImageKey = "ChangeSameBaseFloorOnly";
            this.flatButtonSameBaseFloorOnly.CheckOnClick = true;
            this.flatButtonSameBaseFloorOnly.Name = "flatButtonSameBaseFloorOnly";
            this.flatButtonSameBaseFloorOnly.ShowImage = true;
            this.flatButtonSameBaseFloorOnly.ButtonClick += new System.EventHandler(this.CommandButtonSameBaseFloorOnly_ButtonClick);
            // 
            // SelectEntityRootDropDown
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.flatButtonSameBaseFloorOnly);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.commandButton15);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "SelectEntityRootDropDown";
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        public virtual string GetHelpTopic() {
            return "Guide.SelectEntity#Route";
        }

        /// <summary>
        /// Escape closes just this drop-down and reports the key as handled; every other key goes
        /// to the base dialog-key processing.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData) {
            if (keyData == Keys.Escape) {
                this.Close();
                return true;
            } else {
                return base.ProcessDialogKey(keyData);
            }
        }

        /// <summary>
        /// Registration and the state refresh happen once the form is visible. A command button
        /// added to the form must also be listed here, or its state is never refreshed.
        /// </summary>
        protected override void OnShown(EventArgs e) {
            base.OnShown(e);
            FormManager.AddDropDown(this);
            this.commandButton1.UpdateState();
            this.commandButton2.UpdateState();
            this.commandButton3.UpdateState();
            this.commandButton4.UpdateState();
            this.commandButton5.UpdateState();
            this.commandButton6.UpdateState();
            this.commandButton7.UpdateState();
            this.commandButton8.UpdateState();
            this.commandButton9.UpdateState();
            this.commandButton10.UpdateState();
            this.commandButton11.UpdateState();
            this.commandButton12.UpdateState();
            this.commandButton13.UpdateState();
            this.commandButton14.UpdateState();
            this.commandButton15.UpdateState();
            this.commandButton16.UpdateState();
            this.commandButton17.UpdateState();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// This pairs with AddDropDown in OnShown, so a closed drop-down is taken back out of
        /// FormManager.
        /// </summary>
        protected override void OnClosed(EventArgs e) {
            base.OnClosed(e);
            FormManager.Remove(this);
        }

        /// <summary>
        /// All seventeen command buttons share this handler. It runs no selection itself; it only
        /// calls FormManager.CloseAll.
        /// </summary>
        private void CommandButton_ButtonClick(object sender, EventArgs e) {
            FormManager.CloseAll();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The handler inverts the stored setting rather than reading the button's Checked value,
        /// so any earlier mismatch between the two persists.
        /// </summary>
        private void CommandButtonSameBaseFloorOnly_ButtonClick(object sender, EventArgs e) {
            SelectEntitySettings.SameBaseFloorOnly = !SelectEntitySettings.SameBaseFloorOnly;
        }

        /// <summary>
        /// The finally block makes base disposal run even if releasing the components throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                try {
                    this.DisposeResourcesInternal();
                } finally {
                    base.Dispose(disposing);
                }
            } else {
                base.Dispose(disposing);
            }
        }

        private void DisposeResourcesInternal() {
            if (this.components != null) {
                this.components.Dispose();
            }
            GC.KeepAlive(this);
        }
    }
}
