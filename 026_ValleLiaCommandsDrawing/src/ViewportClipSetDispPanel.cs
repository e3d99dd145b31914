/*
 * Shows three display options of a viewport clip as check boxes and raises ParamChanged whenever
 * the user toggles one. AcquireParameters loads the boxes from stored parameters, and
 * UpdateParameters writes them back. SetClipPropertyToPanel and GetClipPropertyFromPanel copy the
 * options to and from a ViewportClip. Code that sets the boxes turns skipEvent on for the
 * duration, so those changes raise no event.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;

namespace ValleLia.Commands.Drawing
{
    public class ViewportClipSetDispPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
    	/// <summary>
      	/// 必要なデザイナ変数です。
      	/// </summary>
      	private System.ComponentModel.Container components;
    	private CheckBox showHideAreaMarkCheckBox;
    	private HelpIcon helpIcon1;
    	private CheckBox includeBottomCheckBox;
    	private CheckBox includeTopCheckBox;
    	
    	/// <summary>
    	/// SetClipPropertyToPanel sets this flag and nothing here clears it; from then on,
    	/// UpdateParameters on this instance writes nothing, so stored defaults stay as they were.
    	/// </summary>
    	private bool editMode;
    	/// <summary>
    	/// While true, CheckedChanged caused by code setting the boxes does not raise ParamChanged.
    	/// </summary>
    	private bool skipEvent;

		public ViewportClipSetDispPanel()
      	{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.Text = "表現";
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportClipSetDispPanel));
			this.showHideAreaMarkCheckBox = new System.Windows.Forms.CheckBox();
			this.includeBottomCheckBox = new System.Windows.Forms.CheckBox();
			this.includeTopCheckBox = new System.Windows.Forms.CheckBox();
			this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
			this.SuspendLayout();
			// 
			// showHideAreaMarkCheckBox
			// 
			resources.ApplyResources(this.showHideAreaMarkCheckBox, "showHideAreaMarkCheckBox");
			this.showHideAreaMarkCheckBox.Name = "showHideAreaMarkCheckBox";
			this.showHideAreaMarkCheckBox.UseVisualStyleBackColor = true;
			this.showHideAreaMarkCheckBox.CheckedChanged += new System.EventHandler(this.DispPanelCheckBox_CheckedChanged);
			// 
			// includeBottomCheckBox
			// 
			resources.ApplyResources(this.includeBottomCheckBox, "includeBottomCheckBox");
			this.includeBottomCheckBox.Name = "includeBottomCheckBox";
			this.includeBottomCheckBox.UseVisualStyleBackColor = true;
			this.includeBottomCheckBox.CheckedChanged += new System.EventHandler(this.DispPanelCheckBox_CheckedChanged);
			// 
			// includeTopCheckBox
			// 
			resources.ApplyResources(this.includeTopCheckBox, "includeTopCheckBox");
			this.includeTopCheckBox.Name = "includeTopCheckBox";
			this.includeTopCheckBox.UseVisualStyleBackColor = true;
			this.includeTopCheckBox.CheckedChanged += new System.EventHandler(this.DispPanelCheckBox_CheckedChanged);
			// 
			// helpIcon1
			// 
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "ViewportClipDispPanel";
			// 
			// ViewportClipSetDispPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.helpIcon1);
			this.Controls.Add(this.includeBottomCheckBox);
			this.Controls.Add(this.includeTopCheckBox);
			this.Controls.Add(this.showHideAreaMarkCheckBox);
			this.Name = "ViewportClipSetDispPanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion


		public event EventHandler ParamChanged;

		protected void OnParamChanged(object sender, EventArgs e)
		{
			// The handler is copied to a local first, so one unsubscribed after the null check is
			// still called safely.
			EventHandler handler = ParamChanged;
			if (handler != null) handler(sender, e);
		}

		public bool ShowHideAreaMark
		{
			get { return showHideAreaMarkCheckBox.Checked; }
			set { showHideAreaMarkCheckBox.Checked = value; }
		}

		/// <summary>
		/// Stored parameters keep the check box state as it is, but the clip exchange negates it,
		/// so the clip's ExcludeTop is always the opposite of this value.
		/// </summary>
		public bool ExcludeTop
		{
			get { return includeTopCheckBox.Checked; }
			set { includeTopCheckBox.Checked = value; }
		}

		public bool ExcludeBottom
		{
			get { return includeBottomCheckBox.Checked; }
			set { includeBottomCheckBox.Checked = value; }
		}

		public virtual void AcquireParameters()
		{
			skipEvent = true;
			ShowHideAreaMark = Parameters.GetBoolean("Cmd.Drawing.ViewportClipSetPanel.ShowHideAreaMark", false);
			// When no stored value exists, top defaults to checked and bottom to unchecked.
			ExcludeTop = Parameters.GetBoolean("Cmd.Drawing.ViewportClipSetPanel.ExcludeTop", true);
			ExcludeBottom = Parameters.GetBoolean("Cmd.Drawing.ViewportClipSetPanel.ExcludeBottom", false);
			skipEvent = false;
		}

		public virtual void UpdateParameters()
		{
			// Once a clip has been loaded for editing, skipping here keeps that clip's values out
			// of the stored defaults.
			if (this.editMode) return;
			Parameters.set_Boolean("Cmd.Drawing.ViewportClipSetPanel.ShowHideAreaMark", ShowHideAreaMark);
			Parameters.set_Boolean("Cmd.Drawing.ViewportClipSetPanel.ExcludeTop", ExcludeTop);
			Parameters.set_Boolean("Cmd.Drawing.ViewportClipSetPanel.ExcludeBottom", ExcludeBottom);
		}
		
		public void SetClipPropertyToPanel(ViewportClip clip)
		{
			editMode = true;
			skipEvent = true;
			ShowHideAreaMark = clip.ShowHideAreaMark;
			// For example, clip.ExcludeTop = true leaves includeTopCheckBox unchecked.
			ExcludeTop = !clip.ExcludeTop;
			ExcludeBottom = !clip.ExcludeBottom;
			skipEvent = false;
		}

		public void GetClipPropertyFromPanel(ViewportClip clip)
		{
			clip.ShowHideAreaMark = ShowHideAreaMark;
			// Unchecked gives clip.ExcludeTop = true, which mirrors SetClipPropertyToPanel.
			clip.ExcludeTop = !ExcludeTop;
			clip.ExcludeBottom = !ExcludeBottom;
		}
		
		private void DispPanelCheckBox_CheckedChanged(object sender, System.EventArgs e) 
		{
            // Sender is the panel and the event args are null.
            if (!skipEvent) OnParamChanged(this, null);
        }
    }
}
