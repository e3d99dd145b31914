/*
 * Shows three check boxes that choose whether pen color, pen pattern and pen width apply, and
 * exposes their states as read-only properties. AcquireParameters fills the boxes from the shared
 * Parameters store, defaulting each to true when nothing is stored. UpdateParameters writes the
 * current states back under the same three keys, so a choice lasts between uses when the host
 * calls the two in that order.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using Label = System.Windows.Forms.Label;
namespace ValleLia.Commands.Parts
{
	public class DesignSymbolCreatePanel : UserControl, ICommandChildPanel
	{
		private Label label1;
		private CheckBox checkBoxPenColor;
		private CheckBox checkBoxPenWidth;
		private CheckBox checkBoxPenPattern;
		private HelpIcon helpIconUserParts;
		private Container components = null;
		/// <summary>
		/// The property is read-only, so the state changes only through the user or
		/// AcquireParameters.
		/// </summary>
		public bool CheckPenColor
		{
			get
			{
				return this.checkBoxPenColor.Checked;
			}
		}
		public bool CheckPenPattern
		{
			get
			{
				return this.checkBoxPenPattern.Checked;
			}
		}
		public bool CheckPenWidth
		{
			get
			{
				return this.checkBoxPenWidth.Checked;
			}
		}
		public DesignSymbolCreatePanel()
		{
			bool constructed = false;
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				base.Text = "部材の登録";
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}
		public virtual void AcquireParameters()
		{
			string name = "CmdPanel.Parts.DesignSymbolCreatePanel.CheckPenColor";
			// With a default of true, a first use with no stored values starts with all three
			// boxes checked.
			this.checkBoxPenColor.Checked = Parameters.GetBoolean(name, true);
			string name2 = "CmdPanel.Parts.DesignSymbolCreatePanel.CheckPenPattern";
			this.checkBoxPenPattern.Checked = Parameters.GetBoolean(name2, true);
			string name3 = "CmdPanel.Parts.DesignSymbolCreatePanel.CheckPenWidth";
			this.checkBoxPenWidth.Checked = Parameters.GetBoolean(name3, true);
		}
		public virtual void UpdateParameters()
		{
			// These keys must match those in AcquireParameters exactly, or the saved states would
			// not be read back.
			string name = "CmdPanel.Parts.DesignSymbolCreatePanel.CheckPenColor";
			Parameters.set_Boolean(name, this.checkBoxPenColor.Checked);
			string name2 = "CmdPanel.Parts.DesignSymbolCreatePanel.CheckPenPattern";
			Parameters.set_Boolean(name2, this.checkBoxPenPattern.Checked);
			string name3 = "CmdPanel.Parts.DesignSymbolCreatePanel.CheckPenWidth";
			Parameters.set_Boolean(name3, this.checkBoxPenWidth.Checked);
		}
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (this.components != null)
					{
						this.components.Dispose();
					}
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
		/// <summary>
		/// Each control's text, size and position come from resources looked up by the name passed
		/// to ApplyResources, so changing that name loses the control's stored appearance.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(DesignSymbolCreatePanel));
			this.checkBoxPenColor = new CheckBox();
			this.label1 = new Label();
			this.checkBoxPenPattern = new CheckBox();
			this.checkBoxPenWidth = new CheckBox();
			this.helpIconUserParts = new HelpIcon();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.checkBoxPenColor, "checkBoxPenColor");
			this.checkBoxPenColor.Name = "checkBoxPenColor";
			this.checkBoxPenColor.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			componentResourceManager.ApplyResources(this.checkBoxPenPattern, "checkBoxPenPattern");
			this.checkBoxPenPattern.Name = "checkBoxPenPattern";
			this.checkBoxPenPattern.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxPenWidth, "checkBoxPenWidth");
			this.checkBoxPenWidth.Name = "checkBoxPenWidth";
			this.checkBoxPenWidth.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.helpIconUserParts, "helpIconUserParts");
			this.helpIconUserParts.Name = "helpIconUserParts";
			this.helpIconUserParts.PageName = "DesignSymbolCreatePanelClear";
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.helpIconUserParts);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.checkBoxPenWidth);
			this.Controls.Add(this.checkBoxPenPattern);
			this.Controls.Add(this.checkBoxPenColor);
			this.Name = "DesignSymbolCreatePanel";
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
