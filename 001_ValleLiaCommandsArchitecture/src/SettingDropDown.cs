using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 設定のドロップダウンです: a borderless form shown under a panel's button (Show(owner) with Bounds from
	/// ControlPaint.GetDropDownBounds) holding one setting; it closes when it loses focus and then raises DialogClosed.
	/// </summary>
	public class SettingDropDown : Form
	{
		/// <summary>ドロップダウンが閉じた時に発生します</summary>
		public event EventHandler DialogClosed;

		protected SettingDropDown(string text, Control setting)
		{
			this.SuspendLayout();
			System.Windows.Forms.Label label = new System.Windows.Forms.Label();
			label.AutoSize = true;
			label.Location = new System.Drawing.Point(8, 10);
			label.Text = text;
			setting.Location = new System.Drawing.Point(setting is ButtonBase ? 8 : 160, 8);
			setting.Name = "setting";
			if (!(setting is ButtonBase))
				this.Controls.Add(label);
			else
				setting.Text = text;
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(setting is ButtonBase ? 240 : 250, 38);
			this.Controls.Add(setting);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.ControlBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Name = GetType().Name;
			this.ResumeLayout(false);
			this.PerformLayout();
			DpiHelper.SetupDefaultFont(this);
		}

		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			Close();
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			if (DialogClosed != null)
				DialogClosed(this, e);
		}
	}

	/// <summary>防火区画貫通部設定の詳細設定です: the distance within which dampers are checked.</summary>
	public class OptionFireCompartmentPenetrationSettingDetailPanel : SettingDropDown
	{
		private readonly ValueBox distanceBox;

		public OptionFireCompartmentPenetrationSettingDetailPanel() : this(new ValueBox())
		{
		}

		private OptionFireCompartmentPenetrationSettingDetailPanel(ValueBox box) : base("Damper check distance", box)
		{
			distanceBox = box;
			distanceBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			distanceBox.Size = new System.Drawing.Size(80, 22);
		}

		public double CheckDamperDistance
		{
			get { return distanceBox.ValueDouble; }
			set { distanceBox.ValueDouble = value; }
		}
	}

	/// <summary>
	/// 梁貫通可能範囲作成のオプションです: whether entities of external references may be picked; the check persists in
	/// Parameters and each change raises External_CheckedChanged.
	/// </summary>
	public class BeamPenetrationAreaCreateDlg : SettingDropDown
	{
		private const string PARAM_EXTERNAL = "CmdPanel.Architecture.BeamPenetrationAreaCreateDlg.External";

		public event EventHandler External_CheckedChanged;

		public BeamPenetrationAreaCreateDlg() : this(new System.Windows.Forms.CheckBox())
		{
		}

		private BeamPenetrationAreaCreateDlg(System.Windows.Forms.CheckBox checkBox) : base("Include external references", checkBox)
		{
			checkBox.AutoSize = true;
			checkBox.Checked = Parameters.GetBoolean(PARAM_EXTERNAL, true);
			checkBox.CheckedChanged += delegate(object sender, EventArgs e)
			{
				Parameters.SetValue(PARAM_EXTERNAL, checkBox.Checked);
				if (External_CheckedChanged != null)
					External_CheckedChanged(this, e);
			};
		}
	}
}
