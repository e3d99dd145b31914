using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// The panel of the placing commands with the choice to connect the part placed to the route
	/// it is placed on. The ribbon's panel (for hangers placed one by one, HangerArate) keeps the
	/// choice in the parameters; the context menu's panel (Create) shows the ribbon panel's
	/// choice and hands its changes back to it (SetRibbonPanel).
	/// </summary>
	public class PartsConnectPanel : UserControl, ICommandChildPanel
	{
		public enum KindCommand
		{
			Create,
			HangerArate
		}

		private readonly KindCommand kind;
		private readonly CheckBox checkBoxConnect;
		private PartsConnectPanel ribbonPanel;
		private bool suppressEvent;

		public PartsConnectPanel(KindCommand kind)
		{
			this.kind = kind;
			this.checkBoxConnect = new CheckBox();
			this.checkBoxConnect.Text = "ルートに接続する";
			this.checkBoxConnect.AutoSize = true;
			this.checkBoxConnect.Location = new System.Drawing.Point(DpiHelper.ToDevice(3), DpiHelper.ToDevice(3));
			this.checkBoxConnect.CheckedChanged += CheckBoxConnect_CheckedChanged;
			this.Controls.Add(this.checkBoxConnect);
			this.Text = "接続";
			this.Height = DpiHelper.ToDevice(22);
			DpiHelper.SetupDefaultFont(this);
			AcquireParameters();
		}

		private string ParameterKey
		{
			get { return "CmdPanel.Parts.PartsConnectPanel." + this.kind.ToString() + ".IsConnect"; }
		}

		/// <summary>The part placed is connected to the route.</summary>
		public bool IsConnect
		{
			get { return this.checkBoxConnect.Enabled && this.checkBoxConnect.Checked; }
			set
			{
				this.suppressEvent = true;
				this.checkBoxConnect.Checked = value;
				this.suppressEvent = false;
				UpdateParameters();
			}
		}

		/// <summary>Whether connecting can be chosen (only for some ways of placing).</summary>
		public bool EnabledConnect
		{
			set { this.checkBoxConnect.Enabled = value; }
		}

		/// <summary>Shows the ribbon panel's choice here and hands the changes made here back to it.</summary>
		public void SetRibbonPanel(PartsConnectPanel panel)
		{
			this.ribbonPanel = null;
			if (panel != null)
			{
				this.suppressEvent = true;
				this.checkBoxConnect.Checked = panel.checkBoxConnect.Checked;
				this.checkBoxConnect.Enabled = panel.checkBoxConnect.Enabled;
				this.suppressEvent = false;
			}
			this.ribbonPanel = panel;
		}

		public void AcquireParameters()
		{
			this.suppressEvent = true;
			this.checkBoxConnect.Checked = Parameters.GetBoolean(ParameterKey, false);
			this.suppressEvent = false;
		}

		public void UpdateParameters()
		{
			if (this.kind != KindCommand.Create)
				Parameters.set_Boolean(ParameterKey, this.checkBoxConnect.Checked);
		}

		private void CheckBoxConnect_CheckedChanged(object sender, EventArgs e)
		{
			if (this.suppressEvent)
				return;
			if (this.ribbonPanel != null)
				this.ribbonPanel.IsConnect = this.checkBoxConnect.Checked;
			UpdateParameters();
		}
	}
}
