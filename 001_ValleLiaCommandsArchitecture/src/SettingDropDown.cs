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

		/// <param name="text">the setting's caption: a check box's text, or a label beside other controls; null for none</param>
		protected SettingDropDown(string text, Control setting)
		{
			this.SuspendLayout();
			setting.Location = new System.Drawing.Point(8, 8);
			if (setting is ButtonBase)
				setting.Text = text;
			else if (text != null)
			{
				System.Windows.Forms.Label label = new System.Windows.Forms.Label();
				label.AutoSize = true;
				label.Location = new System.Drawing.Point(8, 10);
				label.Text = text;
				this.Controls.Add(label);
				setting.Left = 160;
			}
			setting.Name = "setting";
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(System.Math.Max(setting.Right, 232) + 8, setting.Bottom + 8);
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

		public OptionFireCompartmentPenetrationSettingDetailPanel() : this(new ValueBox { ValueType = ValleLia.Forms.Controls.ValueType.Length, Size = new System.Drawing.Size(80, 22) })
		{
		}

		private OptionFireCompartmentPenetrationSettingDetailPanel(ValueBox box) : base("Damper check distance", box)
		{
			distanceBox = box;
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

		public BeamPenetrationAreaCreateDlg() : this(new System.Windows.Forms.CheckBox { AutoSize = true })
		{
		}

		private BeamPenetrationAreaCreateDlg(System.Windows.Forms.CheckBox checkBox) : base("Include external references", checkBox)
		{
			checkBox.Checked = Parameters.GetBoolean(PARAM_EXTERNAL, true);
			checkBox.CheckedChanged += delegate(object sender, EventArgs e)
			{
				Parameters.SetValue(PARAM_EXTERNAL, checkBox.Checked);
				if (External_CheckedChanged != null)
					External_CheckedChanged(this, e);
			};
		}
	}

	/// <summary>
	/// 軽量鉄骨作成の種類選択ドロップダウンです: the light gauge steel types (1 single bar, 2 double bar, 3 C channel,
	/// 4 runner, 5 stud joint, 6 square stud joint, 7 sway bracing); a pick sets LightGaugeSteelTypeIndex and closes it,
	/// raising DropDownClosed.
	/// </summary>
	public class LightGaugeSteelCreateStylePanelDropDown : SettingDropDown
	{
		private static readonly string[] TypeNames = { "Single bar", "Double bar", "C channel", "Runner", "Stud joint", "Square stud joint", "Sway bracing" };

		private readonly System.Windows.Forms.ListBox listTypes;

		public event EventHandler DropDownClosed;

		public LightGaugeSteelCreateStylePanelDropDown() : this(new System.Windows.Forms.ListBox { IntegralHeight = false, Size = new System.Drawing.Size(160, 110) })
		{
		}

		private LightGaugeSteelCreateStylePanelDropDown(System.Windows.Forms.ListBox list) : base(null, list)
		{
			listTypes = list;
			listTypes.Items.AddRange(TypeNames);
			listTypes.SelectedIndex = 0;
			listTypes.Click += delegate { Close(); };
			DialogClosed += delegate(object sender, EventArgs e) { if (DropDownClosed != null) DropDownClosed(this, e); };
		}

		/// <summary>選択された種類 (1 to 7)</summary>
		public int LightGaugeSteelTypeIndex
		{
			get { return listTypes.SelectedIndex + 1; }
			set { listTypes.SelectedIndex = value >= 1 && value <= TypeNames.Length ? value - 1 : 0; }
		}
	}
}
