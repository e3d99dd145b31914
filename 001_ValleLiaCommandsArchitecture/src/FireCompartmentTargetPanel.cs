/*
 * The target panel shared by the fire compartment commands through subclasses. The radio buttons
 * choose the target, the external reference check is written to Parameters at once on every
 * change, and Start is passed on. The target keys use the runtime class name, so each subclass
 * keeps its own stored target, while all of them share the external key.
 */
using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 防火区画の対象パネルです: the target of a fire compartment command (the whole drawing, the current view or the
	/// picked entities), whether external references' entities may be picked, and the start button. The target persists
	/// in Application.Parameters under the panel's class name, the external check under the key the commands read
	/// ("CmdPanel.FireComPartmentCreateDlg.CheckExternal", on by default).
	/// </summary>
	public class FireCompartmentTargetPanel : UserControl, ICommandChildPanel
	{
		private const string PARAM_EXTERNAL = "CmdPanel.FireComPartmentCreateDlg.CheckExternal";

		private System.Windows.Forms.RadioButton radioButtonAll;
		private System.Windows.Forms.RadioButton radioButtonView;
		private System.Windows.Forms.RadioButton radioButtonSelect;
		private System.Windows.Forms.CheckBox checkBoxExternal;
		private FlatButton buttonStart;

		public event EventHandler OnButtonStart_Click;
		public event EventHandler OnRadioButton_Changed;
		public event EventHandler External_CheckedChanged;

		/// <summary>
		/// Protected, so only subclasses are created; they add other names for the target
		/// properties.
		/// </summary>
		protected FireCompartmentTargetPanel()
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			Text = "Target";
		}

		/// <summary>図面内のすべてが対象か</summary>
		public bool IsAll
		{
			get { return radioButtonAll.Checked; }
			// Setting false on a checked button leaves no button checked, because a radio button
			// clears its siblings only when it becomes checked.
			set { radioButtonAll.Checked = value; }
		}

		/// <summary>現在のビューに見えるものが対象か</summary>
		public bool IsView
		{
			get { return radioButtonView.Checked; }
			set { radioButtonView.Checked = value; }
		}

		/// <summary>選択した図形が対象か</summary>
		public bool IsSelected
		{
			get { return radioButtonSelect.Checked; }
			set { radioButtonSelect.Checked = value; }
		}

		public void SetButtonEnable(bool enable)
		{
			buttonStart.Enabled = enable;
		}

		public virtual void AcquireParameters()
		{
			string prefix = "CmdPanel.Architecture." + GetType().Name + ".";
			// All is applied first, then View, so if both are stored as true, checking View clears
			// All. Selected is whatever is left: both stored as false gives Selected.
			IsAll = Parameters.GetBoolean(prefix + "IsAll", true);
			IsView = Parameters.GetBoolean(prefix + "IsView", false);
			IsSelected = !IsAll && !IsView;
			checkBoxExternal.Checked = Parameters.GetBoolean(PARAM_EXTERNAL, true);
		}

		public virtual void UpdateParameters()
		{
			// Selected is not stored; it is derived from the two stored values on load.
			string prefix = "CmdPanel.Architecture." + GetType().Name + ".";
			Parameters.SetValue(prefix + "IsAll", IsAll);
			Parameters.SetValue(prefix + "IsView", IsView);
			Parameters.SetValue(PARAM_EXTERNAL, checkBoxExternal.Checked);
		}

		private void InitializeComponent()
		{
			this.radioButtonAll = new System.Windows.Forms.RadioButton();
			this.radioButtonView = new System.Windows.Forms.RadioButton();
			this.radioButtonSelect = new System.Windows.Forms.RadioButton();
			this.checkBoxExternal = new System.Windows.Forms.CheckBox();
			this.buttonStart = new FlatButton();
			this.SuspendLayout();
			int x = 3;
			foreach (ButtonBase button in new ButtonBase[] { this.radioButtonAll, this.radioButtonView, this.radioButtonSelect, this.checkBoxExternal })
			{
				button.AutoSize = true;
				button.Location = new System.Drawing.Point(x, 5);
				x += button == this.checkBoxExternal ? 110 : 75;
				this.Controls.Add(button);
			}
			this.radioButtonAll.Name = "radioButtonAll";
			this.radioButtonAll.Text = "All";
			this.radioButtonAll.Checked = true;
			this.radioButtonView.Name = "radioButtonView";
			this.radioButtonView.Text = "Current view";
			this.radioButtonSelect.Name = "radioButtonSelect";
			this.radioButtonSelect.Text = "Selected";
			this.checkBoxExternal.Name = "checkBoxExternal";
			this.checkBoxExternal.Text = "External reference";
			this.checkBoxExternal.Checked = true;
			this.buttonStart.Location = new System.Drawing.Point(x, 3);
			this.buttonStart.Size = new System.Drawing.Size(60, 22);
			this.buttonStart.Name = "buttonStart";
			this.buttonStart.Text = "Start";
			this.buttonStart.Click += delegate { if (OnButtonStart_Click != null) OnButtonStart_Click(this, EventArgs.Empty); };
			this.radioButtonAll.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
			this.radioButtonView.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
			this.checkBoxExternal.CheckedChanged += new EventHandler(this.CheckBoxExternal_CheckedChanged);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonStart);
			this.Name = GetType().Name;
			this.Size = new System.Drawing.Size(x + 63, 28);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>The all and view buttons each raise it; picking the third clears one of them.</summary>
		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (OnRadioButton_Changed != null)
				OnRadioButton_Changed(this, e);
		}

		/// <summary>The commands read the key when told, so it is written at once.</summary>
		private void CheckBoxExternal_CheckedChanged(object sender, EventArgs e)
		{
			Parameters.SetValue(PARAM_EXTERNAL, checkBoxExternal.Checked);
			if (External_CheckedChanged != null)
				External_CheckedChanged(this, e);
		}
	}

	/// <summary>防火区画チェックのパネルです</summary>
	public class FireCompartmentCheckPanel : FireCompartmentTargetPanel
	{
		/// <summary>
		/// These read and write the same radio buttons as the base properties.
		/// </summary>
		public bool IsCurrentView { get { return IsView; } set { IsView = value; } }
		public bool IsSelectedEntity { get { return IsSelected; } set { IsSelected = value; } }
	}

	/// <summary>防火防煙区画貫通部自動作図のパネルです</summary>
	public class FireCompartmentPartsCreateAutoDrawingPanel : FireCompartmentTargetPanel
	{
		public bool IsSizeTypeSelected { get { return IsSelected; } set { IsSelected = value; } }
	}
}
