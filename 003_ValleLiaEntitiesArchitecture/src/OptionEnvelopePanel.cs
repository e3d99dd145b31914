/*
 * Shows a single check box for the AutoEnvelope flag and moves its state between the panel and the
 * database settings of a LocalSettingsData object. ImportSettings reads the flag into the check
 * box, and ExportSettings writes it back. The constructor builds the control, applies the default
 * DPI font and sets the caption. If any of these steps throws, the constructor disposes the
 * half-built control.
 */
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System.ComponentModel;
using System.Data;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using CheckBox = System.Windows.Forms.CheckBox;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Entities.Architecture
{
	public class OptionEnvelopePanel : UserControl, ILocalSettingsPanel
	{
		private CheckBox autoEnvelopeCheckBox;
		private Container components;
		public OptionEnvelopePanel()
		{
			bool succeeded = false;
			try
			{
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				base.Text = "建筑-包络";
				succeeded = true;
			}
			finally
			{
				// The flag is still false only if a step above threw, so the partly built control
				// is released before the exception propagates.
				if (!succeeded)
				{
					base.Dispose(true);
				}
			}
		}

		private void _Dispose()
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResources = new ComponentResourceManager(typeof(OptionEnvelopePanel));
			this.autoEnvelopeCheckBox = new CheckBox();
			base.SuspendLayout();
			componentResources.ApplyResources(this.autoEnvelopeCheckBox, "autoEnvelopeCheckBox");
			this.autoEnvelopeCheckBox.Name = "autoEnvelopeCheckBox";
			this.autoEnvelopeCheckBox.UseVisualStyleBackColor = true;
			componentResources.ApplyResources(this, "$this");
			base.AutoScaleMode = AutoScaleMode.Dpi;
			base.Controls.Add(this.autoEnvelopeCheckBox);
			base.Name = "OptionEnvelopePanel";
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		public virtual void ImportSettings(LocalSettingsData data)
		{
			// If the AutoEnvelope key is missing, the box starts checked because the default is
			// true.
			this.autoEnvelopeCheckBox.Checked = data.DatabaseSettings.GetBoolean("AutoEnvelope", true);
		}

		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			data.DatabaseSettings.set_Boolean("AutoEnvelope", this.autoEnvelopeCheckBox.Checked);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this._Dispose();
					return;
				}
				finally
				{
					// Running this in finally means the base cleanup happens even if disposing
					// components throws, and the early return prevents a second call to
					// base.Dispose.
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}

		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}

		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}
	}
}
