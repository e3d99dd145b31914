/*
 * A WinForms user control shows two display check boxes and a settings button for a piping command
 * panel. The constructor maps materialMode to a format name, and the settings button later hands
 * that name to the option dialog. AcquireParameters loads both check box states from application
 * parameters and UpdateParameters writes them back. Both methods use keys with a ".Plan" suffix
 * while PlanMode is on.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Facility
{
	public class PipingCreateDisplayPanel : UserControl, ICommandChildPanel
	{
		private CheckBox paintCheckBox;

		private CheckBox sizeTextCheckBox;

		private FlatButton settingsButton;

		private Container components = null;

		private string formatType;

		public bool Paint
		{
			get
			{
				bool result = paintCheckBox.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				paintCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool SizeText
		{
			get
			{
				int result;
				// SizeText reads true only when the box is both checked and enabled, so a ticked
				// but disabled box reports false.
				if (sizeTextCheckBox.Checked && sizeTextCheckBox.Enabled)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
				GC.KeepAlive(this);
				return (byte)result != 0;
			}
			set
			{
				sizeTextCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public PipingCreateDisplayPanel(int materialMode)
		{
			bool initialized = false;
			try
			{
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				base.Text = "表示";
				// Mode 0 gives "Pipe", mode 1 gives "Duct", and any other value, including a
				// negative one, gives "Electric".
				if (materialMode == 0)
				{
					formatType = "Pipe";
					initialized = true;
					return;
				}
				if (materialMode == 1)
				{
					formatType = "Duct";
					initialized = true;
					return;
				}
				formatType = "Electric";
				initialized = true;
			}
			finally
			{
				// initialized is set on every path that completes, so the control is disposed here
				// only if setup throws.
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Owned components are disposed only on an explicit dispose, and the finally block
			// disposes the base control even if that step throws.
			if (disposing)
			{
				try
				{
					Container container = components;
					if (container != null)
					{
						((IDisposable)container).Dispose();
					}
					GC.KeepAlive(this);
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

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(PipingCreateDisplayPanel));
			paintCheckBox = new System.Windows.Forms.CheckBox();
			sizeTextCheckBox = new System.Windows.Forms.CheckBox();
			settingsButton = new ValleLia.Forms.Controls.FlatButton();
			SuspendLayout();
			componentResourceManager.ApplyResources(paintCheckBox, "paintCheckBox");
			paintCheckBox.Name = "paintCheckBox";
			paintCheckBox.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(sizeTextCheckBox, "sizeTextCheckBox");
			sizeTextCheckBox.Name = "sizeTextCheckBox";
			sizeTextCheckBox.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(settingsButton, "settingsButton");
			settingsButton.ButtonImageKey = "Main.LocalSettings";
			settingsButton.FlatStyle = false;
			settingsButton.Name = "settingsButton";
			settingsButton.ShowImage = true;
			settingsButton.ButtonClick += new System.EventHandler(SettingsButton_ButtonClick);
			componentResourceManager.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.Controls.Add(settingsButton);
			base.Controls.Add(sizeTextCheckBox);
			base.Controls.Add(paintCheckBox);
			base.Name = "PipingCreateDisplayPanel";
			ResumeLayout(false);
			PerformLayout();
		}

		public virtual void AcquireParameters()
		{
			string text = "";
			// In plan mode the key becomes, for example,
			// "CmdPanel.General.PipingCreatePanel.Paint.Plan", so plan settings are stored apart
			// from the others; a missing key reads as false.
			if (ValleLia.Application.PlanMode)
			{
				text = ".Plan";
			}
			string option = "CmdPanel.General.PipingCreatePanel.SizeText";
			SizeText = ValleLia.Application.Parameters.GetBoolean(option + text, false);
			string option2 = "CmdPanel.General.PipingCreatePanel.Paint";
			Paint = ValleLia.Application.Parameters.GetBoolean(option2 + text, false);
			GC.KeepAlive(this);
		}

		public virtual void UpdateParameters()
		{
			string text = "";
			if (ValleLia.Application.PlanMode)
			{
				text = ".Plan";
			}
			string option = "CmdPanel.General.PipingCreatePanel.SizeText";
			// SizeText is saved through its getter, so a checked but disabled box is stored as
			// false.
			ValleLia.Application.Parameters.set_Boolean(option + text, SizeText);
			string option2 = "CmdPanel.General.PipingCreatePanel.Paint";
			ValleLia.Application.Parameters.set_Boolean(option2 + text, Paint);
			GC.KeepAlive(this);
		}

		public void SetSizeTextDisable()
		{
			// Hiding the box leaves it enabled, so the SizeText getter still follows its checked
			// state.
			sizeTextCheckBox.Visible = false;
			settingsButton.Visible = false;
			GC.KeepAlive(this);
		}

		private void SettingsButton_ButtonClick(object sender, EventArgs e)
		{
			// The format name chosen in the constructor is written to this option before the
			// dialog is shown.
			string option = "OptionPanel.OptionRouteInfomationFormatPanel2.TabPage";
			string format = formatType;
			ValleLia.Application.Parameters.set_String(option, format);
			ValleLia.Application.ShowOptionSettingsDialog("サイズ・名称記入", "ルート作図の仮表示");
			GC.KeepAlive(this);
		}
	}
}
