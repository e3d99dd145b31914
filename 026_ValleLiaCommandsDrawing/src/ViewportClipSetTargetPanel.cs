/*
 * Edits which elements a viewport clip targets. Two of the settings sit in check boxes, and three
 * cut flags sit in public fields that only the detail drop-down edits. Clicking the detail button
 * builds a new drop-down, places it by the button, seeds it from the fields and shows it. Each
 * toggle in the drop-down copies all three flags back and raises ParamChanged. Closing copies them
 * again and releases the drop-down, so every click starts with a fresh one. The parameter and clip
 * methods move all five values together and use editMode and skipEvent as the display panel does.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Drawing
{
    public class ViewportClipSetTargetPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
    /// <summary>
      	/// 必要なデザイナ変数です。
      	/// </summary>
      	private System.ComponentModel.Container components;
        private CheckBox viewExclusiveCheckBox;
        private CheckBox targetExternalCheckBox;
        private FlatButton detailButton;

        /// <summary>
        /// Non-null only between a button click and the drop-down's close.
        /// </summary>
        private ViewportClipSetTargetDetailDropDown detailDropDown;
        /// <summary>
        /// Set by SetClipPropertyToPanel and not cleared here; afterwards UpdateParameters stores
        /// nothing.
        /// </summary>
        private bool editMode;
        private bool skipEvent;

		/// <summary>
		/// These fields are not bound to controls, so setting them raises no ParamChanged and
		/// leaves skipEvent unused.
		/// </summary>
		public bool RouteCut = false;
		public bool SteelCut = false;
		public bool FrameCut = false;

		public ViewportClipSetTargetPanel()
      {
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.Text = "対象";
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
		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
		    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportClipSetTargetPanel));
		    this.viewExclusiveCheckBox = new System.Windows.Forms.CheckBox();
		    this.targetExternalCheckBox = new System.Windows.Forms.CheckBox();
		    this.detailButton = new ValleLia.Forms.Controls.FlatButton();
		    this.SuspendLayout();
		    // 
		    // viewExclusiveCheckBox
		    // 
		    resources.ApplyResources(this.viewExclusiveCheckBox, "viewExclusiveCheckBox");
		    this.viewExclusiveCheckBox.Name = "viewExclusiveCheckBox";
		    this.viewExclusiveCheckBox.UseVisualStyleBackColor = true;
		    this.viewExclusiveCheckBox.CheckedChanged += new System.EventHandler(this.TargetPanelCheckBox_CheckedChanged);
		    // 
		    // targetExternalCheckBox
		    // 
		    resources.ApplyResources(this.targetExternalCheckBox, "targetExternalCheckBox");
		    this.targetExternalCheckBox.Name = "targetExternalCheckBox";
		    this.targetExternalCheckBox.UseVisualStyleBackColor = true;
		    this.targetExternalCheckBox.CheckedChanged += new System.EventHandler(this.TargetPanelCheckBox_CheckedChanged);
		    // 
		    // detailButton
		    // 
		    resources.ApplyResources(this.detailButton, "detailButton");
		    this.detailButton.DropDownButton = true;
		    this.detailButton.FlatStyle = false;
		    this.detailButton.Name = "detailButton";
		    this.detailButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
		    this.detailButton.ButtonClick += new System.EventHandler(this.DetailButton_ButtonClick);
		    // 
		    // ViewportClipSetTargetPanel
		    // 
		    resources.ApplyResources(this, "$this");
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		    this.Controls.Add(this.detailButton);
		    this.Controls.Add(this.targetExternalCheckBox);
		    this.Controls.Add(this.viewExclusiveCheckBox);
		    this.Name = "ViewportClipSetTargetPanel";
		    this.ResumeLayout(false);
		    this.PerformLayout();
		}
		#endregion

		public event EventHandler ParamChanged;

		protected void OnParamChanged(object sender, EventArgs e)
		{
			EventHandler handler = ParamChanged;
			if (handler != null) handler(sender, e);
		}

		public bool TargetAll
		{
			get { return viewExclusiveCheckBox.Checked; }
			set { viewExclusiveCheckBox.Checked = value; }
		}

		public bool TargetExternal
        {
            get { return targetExternalCheckBox.Checked; }
            set { targetExternalCheckBox.Checked = value; }
        }

		public virtual void AcquireParameters()
		{
			skipEvent = true;
			// All targets default to off, while every cut flag and external targeting default to
			// on.
			TargetAll = Parameters.GetBoolean("Cmd.Drawing.ViewportClipSetTargetPanel.TargetAll", false);
			RouteCut = Parameters.GetBoolean("Cmd.Drawing.ViewportClipSetTargetPanel.RouteCut", true);
			SteelCut = Parameters.GetBoolean("Cmd.Drawing.ViewportClipSetTargetPanel.SteelCut", true);
			FrameCut = Parameters.GetBoolean("Cmd.Drawing.ViewportClipSetTargetPanel.FrameCut", true);
			TargetExternal = Parameters.GetBoolean("Cmd.Drawing.ViewportClipSetTargetPanel.TargetExternal", true);
			skipEvent = false;
		}

		public virtual void UpdateParameters()
		{
			// While a clip is being edited, its values are kept out of the stored defaults.
			if (this.editMode) return;
			Parameters.set_Boolean("Cmd.Drawing.ViewportClipSetTargetPanel.TargetAll", TargetAll);
			bool routeCut = this.RouteCut;
			Parameters.set_Boolean("Cmd.Drawing.ViewportClipSetTargetPanel.RouteCut", routeCut);
			bool steelCut = this.SteelCut;
			Parameters.set_Boolean("Cmd.Drawing.ViewportClipSetTargetPanel.SteelCut", steelCut);
			bool frameCut = this.FrameCut;
			Parameters.set_Boolean("Cmd.Drawing.ViewportClipSetTargetPanel.FrameCut", frameCut);
			Parameters.set_Boolean("Cmd.Drawing.ViewportClipSetTargetPanel.TargetExternal", TargetExternal);
		}

		/// <summary>
		/// Handles each toggle in the drop-down: it copies all three flags, not only the changed
		/// one, then raises ParamChanged with this panel as sender.
		/// </summary>
		private void DropDownDetailChanged(object sender, System.EventArgs e)
        {
			ViewportClipSetTargetDetailDropDown viewportClipSetTargetDetailDropDown = this.detailDropDown;
            if (viewportClipSetTargetDetailDropDown != null)
            {
                this.RouteCut = viewportClipSetTargetDetailDropDown.RouteCut;
                this.SteelCut = this.detailDropDown.SteelCut;
                this.FrameCut = this.detailDropDown.FrameCut;
                this.OnParamChanged(this, null);
            }
        }

        /// <summary>
        /// A final copy on close keeps the fields matching the drop-down. Clearing the reference
        /// makes the next click create a new instance, and later events from the old one are
        /// ignored by the null checks.
        /// </summary>
        private void DropDownClosed(object sender, System.EventArgs e)
        {
			ViewportClipSetTargetDetailDropDown viewportClipSetTargetDetailDropDown = this.detailDropDown;
            if (viewportClipSetTargetDetailDropDown != null)
            {
                this.RouteCut = viewportClipSetTargetDetailDropDown.RouteCut;
                this.SteelCut = this.detailDropDown.SteelCut;
                this.FrameCut = this.detailDropDown.FrameCut;
                this.detailDropDown = null;
            }
        }
		
		public void SetClipPropertyToPanel(ViewportClip clip)
		{
			// editMode is set before the values so that a later UpdateParameters does not
			// overwrite stored defaults with this clip.
			this.editMode = true;
			this.skipEvent = true;
			this.TargetAll = clip.TargetAll;
			this.TargetExternal = clip.TargetExternal;
			this.RouteCut = clip.RouteCut;
			this.SteelCut = clip.SteelCut;
			this.FrameCut = clip.FrameCut;
			this.skipEvent = false;
		}

		public void GetClipPropertyFromPanel(ViewportClip clip)
		{
			clip.TargetAll = this.TargetAll;
			clip.TargetExternal = this.TargetExternal;
			clip.RouteCut = this.RouteCut;
			clip.SteelCut = this.SteelCut;
			clip.FrameCut = this.FrameCut;
		}

        private void TargetPanelCheckBox_CheckedChanged(object sender, System.EventArgs e) {
            if (!skipEvent) OnParamChanged(this, null);
        }

        private void DetailButton_ButtonClick(object sender, System.EventArgs e) {
            // Handlers are attached before SetDetail, but SetDetail suppresses its own events, so
            // seeding does not call DropDownDetailChanged.
            detailDropDown = new ViewportClipSetTargetDetailDropDown();
            detailDropDown.DropDownClosed += DropDownClosed;
            detailDropDown.ParamChanged += DropDownDetailChanged;
            System.Drawing.Size size = detailDropDown.Size;
            System.Drawing.Rectangle bounds = this.detailButton.Bounds;
            // Converts the button's rectangle from panel coordinates to screen coordinates,
            // because the drop-down is a top-level form placed in screen space.
            System.Drawing.Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(bounds), size, true);
            detailDropDown.Bounds = dropDownBounds;
            detailDropDown.SetDetail(RouteCut, SteelCut, FrameCut);
            // The drop-down is shown modeless with this panel as owner, so the method returns at
            // once; results arrive later through the two handlers.
            detailDropDown.Show(this);
        }
    }
}
