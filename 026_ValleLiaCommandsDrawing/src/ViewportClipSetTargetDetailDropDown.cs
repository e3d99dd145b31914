/*
 * Implements a borderless tool-window drop-down with three check boxes for route, steel and frame
 * cut. The owner seeds the boxes through SetDetail without triggering events. It then receives
 * ParamChanged on each user toggle and DropDownClosed once the window closes. Return or Escape
 * closes it. Showing the window registers it with FormManager as a drop-down, and closing removes
 * it before DropDownClosed is raised, so handlers run after the form has already left FormManager.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
    
    public class ViewportClipSetTargetDetailDropDown : System.Windows.Forms.Form
    {



      private System.ComponentModel.Container components;

      private System.Windows.Forms.GroupBox groupBox8;

      private System.Windows.Forms.CheckBox frameCutCheckBox;

      private System.Windows.Forms.CheckBox steelCutCheckBox;

      private System.Windows.Forms.CheckBox routeCutCheckBox;
      
      /// <summary>
      /// True only inside SetDetail, so seeding the boxes does not echo back as ParamChanged.
      /// </summary>
      private bool skipEvent;

      public ViewportClipSetTargetDetailDropDown()
      {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
      }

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


		private void InitializeComponent()
		{
		    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportClipSetTargetDetailDropDown));
		    this.groupBox8 = new System.Windows.Forms.GroupBox();
		    this.frameCutCheckBox = new System.Windows.Forms.CheckBox();
		    this.steelCutCheckBox = new System.Windows.Forms.CheckBox();
		    this.routeCutCheckBox = new System.Windows.Forms.CheckBox();
		    this.groupBox8.SuspendLayout();
		    this.SuspendLayout();
		    // 
		    // groupBox8
		    // 
		    resources.ApplyResources(this.groupBox8, "groupBox8");
		    this.groupBox8.Controls.Add(this.frameCutCheckBox);
		    this.groupBox8.Controls.Add(this.steelCutCheckBox);
		    this.groupBox8.Controls.Add(this.routeCutCheckBox);
		    this.groupBox8.Name = "groupBox8";
		    this.groupBox8.TabStop = false;
		    // 
		    // frameCutCheckBox
		    // 
		    resources.ApplyResources(this.frameCutCheckBox, "frameCutCheckBox");
		    this.frameCutCheckBox.Name = "frameCutCheckBox";
		    this.frameCutCheckBox.UseVisualStyleBackColor = true;
		    this.frameCutCheckBox.CheckedChanged += new System.EventHandler(this.FrameCutCheckBox_CheckedChanged);
		    // 
		    // steelCutCheckBox
		    // 
		    resources.ApplyResources(this.steelCutCheckBox, "steelCutCheckBox");
		    this.steelCutCheckBox.Name = "steelCutCheckBox";
		    this.steelCutCheckBox.UseVisualStyleBackColor = true;
		    this.steelCutCheckBox.CheckedChanged += new System.EventHandler(this.SteelCutCheckBox_CheckedChanged);
		    // 
		    // routeCutCheckBox
		    // 
		    resources.ApplyResources(this.routeCutCheckBox, "routeCutCheckBox");
		    this.routeCutCheckBox.Name = "routeCutCheckBox";
		    this.routeCutCheckBox.UseVisualStyleBackColor = true;
		    this.routeCutCheckBox.CheckedChanged += new System.EventHandler(this.RouteCutCheckBox_CheckedChanged);
		    // 
		    // ViewportClipSetTargetDetailDropDown
		    // 
		    resources.ApplyResources(this, "$this");
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		    this.ControlBox = false;
		    this.Controls.Add(this.groupBox8);
		    this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
		    this.MaximizeBox = false;
		    this.MinimizeBox = false;
		    this.Name = "ViewportClipSetTargetDetailDropDown";
		    this.ShowIcon = false;
		    this.ShowInTaskbar = false;
		    this.groupBox8.ResumeLayout(false);
		    this.groupBox8.PerformLayout();
		    this.ResumeLayout(false);
		}

        public event System.EventHandler ParamChanged;

        protected void OnParamChanged(object sender, System.EventArgs e)
        {
            System.EventHandler handler = ParamChanged;
            if (handler != null) handler(sender, e);
        }

        public bool RouteCut
        {
            get { return routeCutCheckBox.Checked; }
            set { routeCutCheckBox.Checked = value; }
        }

        public bool SteelCut
        {
            get { return steelCutCheckBox.Checked; }
            set { steelCutCheckBox.Checked = value; }
        }

        public bool FrameCut
        {
            get { return frameCutCheckBox.Checked; }
            set { frameCutCheckBox.Checked = value; }
        }

        /// <summary>
        /// Raised from OnClosed with null sender and args; handlers read the final values from the
        /// cut properties.
        /// </summary>
        public event System.EventHandler DropDownClosed;

        protected void OnDropDownClosed(object sender, System.EventArgs e)
        {
            System.EventHandler handler = DropDownClosed;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Return and Escape both close the window and report the key as handled; neither one
        /// restores earlier values, so changes already made remain.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            switch (keyData)
            {
            	case Keys.Return:
            	case Keys.Escape:
            		Close();
            		return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Registration happens on OnShown rather than in the constructor, so only a displayed
            // drop-down is tracked.
            FormManager.AddDropDown(this);
        }

		protected override void OnClosed(EventArgs e)
        {
            base.OnClosed (e);
            // The form is removed before DropDownClosed fires, so a handler that drops its
            // reference to the form sees it already unregistered.
            FormManager.Remove(this);
            OnDropDownClosed(null, null);
        }

        /// <summary>
        /// Assigns the three boxes in route, steel, frame order; no event fires because skipEvent
        /// is set.
        /// </summary>
        public void SetDetail(bool isRoute, bool isSteel, bool isFrame)
        {
            skipEvent = true;
            RouteCut = isRoute;
            SteelCut = isSteel;
            FrameCut = isFrame;
            skipEvent = false;
        }
        
        private void RouteCutCheckBox_CheckedChanged(object sender, System.EventArgs e) {
            // Each box reports separately, so toggling one box raises exactly one ParamChanged
            // with this form as sender.
            if (!skipEvent) OnParamChanged(this, null);
        }

        private void SteelCutCheckBox_CheckedChanged(object sender, System.EventArgs e) {
            if (!skipEvent) OnParamChanged(this, null);
        }

        private void FrameCutCheckBox_CheckedChanged(object sender, System.EventArgs e) {
            if (!skipEvent) OnParamChanged(this, null);
        }
    }
}
