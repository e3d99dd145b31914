/*
 * Shows one ElectricCircuitNumberInfoButton laid out from resources under a fixed panel title.
 * Every ILocalSettingsPanel member is empty, so import and export leave the settings data
 * unchanged.
 */
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Forms
{
	public class LocalSettingPanel : UserControl, ILocalSettingsPanel
	{
		private ElectricCircuitNumberInfoButton panel1;

		private Container components = null;

		/// <summary>
		/// The title is set after InitializeComponent; a throw before constructed becomes true
		/// disposes the panel before propagating.
		/// </summary>
		public LocalSettingPanel()
		{
			bool constructed = false;
			try
			{
				InitializeComponent();
				base.Text = "その他";
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					Dispose(disposing: true);
				}
			}
		}

		private void DisposeComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The finally block runs base.Dispose even if disposing the component container throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					DisposeComponents();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		private void InitializeComponent()
		{
		    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Forms.LocalSettingPanel));
		    this.panel1 = new ValleLia.Forms.Controls.ElectricCircuitNumberInfoButton();
		    this.SuspendLayout();

		    resources.ApplyResources(this.panel1, "panel1");
		    this.panel1.Name = "panel1";

		    resources.ApplyResources(this, "$this");
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		    this.Controls.Add(this.panel1);
		    this.Name = "LocalSettingPanel";
		    this.ResumeLayout(false);
		}

		public virtual void ImportSettings(LocalSettingsData data)
		{
		}

		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
		}

		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}

		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}
	}
}
