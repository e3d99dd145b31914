using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The "角度" child panel of PipingCreate: the slope of the route (a ratio such as 1/100, with
	/// its direction) and the bend of a vertical route in degrees. The command keeps the slope in
	/// its own parameters; this panel keeps the bend per pipe kind. The context panels mirror
	/// both combo boxes through the Copy/Reset/ChangeEnabled methods.
	/// </summary>
	public class PipingCreateAngleSettingPanel : UserControl, ICommandChildPanel
	{
		private const string ParameterKey = "CmdPanel.Facility.PipingCreateAngleSettingPanel.";

		/// <summary>Bend text that leaves the angle to the picked points.</summary>
		private const string FreeBendText = "自由";

		private const string DefaultBendText = "0";

		private static readonly string[] SlopeItems = { "0", "1/50", "1/100", "1/150", "1/200", "1/250", "1/300" };

		private static readonly string[] BendItems = { "0", "15", "30", "45", "60", "90", FreeBendText };

		private ComboBoxWithHeadline slopeComboBox;

		private CheckBox slopeReverseCheckBox;

		private ComboBoxWithHeadline bendComboBox;

		private Container components = null;

		private int pipeKind;

		private bool planMode;

		private bool enabledBend = true;

		/// <summary>True while SetSlopeByUserOperation writes the slope text.</summary>
		private bool userOperation;

		/// <summary>Raised on every slope change; UserOperation tells a user's edit from code's.</summary>
		public event EventHandler<UserOperationEventArgs> SlopeChanged;

		public event EventHandler BendTextChanged;

		public event EventHandler BendEnabledChanged;

		public PipingCreateAngleSettingPanel(int pipeKind, bool planMode)
		{
			bool initialized = false;
			try
			{
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				base.Text = "角度";
				this.planMode = planMode;
				slopeComboBox.Items.AddRange(SlopeItems);
				bendComboBox.Items.AddRange(BendItems);
				slopeComboBox.Text = "0";
				bendComboBox.Text = DefaultBendText;
				// A plan has no heights, so the slope cannot be set there.
				slopeComboBox.Enabled = !planMode;
				slopeReverseCheckBox.Enabled = !planMode;
				SetUpPipeKind(pipeKind);
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		public string SlopeText
		{
			get
			{
				string result = slopeComboBox.Text;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				SetSlope(value, false);
			}
		}

		public bool SlopeReverse
		{
			get
			{
				bool result = slopeReverseCheckBox.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				slopeReverseCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The slope as a ratio: "1/100" gives 0.01, a plain number is taken as it is, and text
		/// that is neither gives 0 (level).
		/// </summary>
		public double Slope
		{
			get
			{
				double result = ParseSlope(slopeComboBox.Text);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>The bend in degrees; 0 while the bend is free or not a number.</summary>
		public double Bend
		{
			get
			{
				double result;
				if (IsFreeBend() || !double.TryParse(bendComboBox.Text, out result))
				{
					result = 0.0;
				}
				GC.KeepAlive(this);
				return result;
			}
		}

		public bool EnabledBend
		{
			get
			{
				return enabledBend;
			}
			set
			{
				if (enabledBend != value)
				{
					enabledBend = value;
					bendComboBox.Enabled = value;
					BendEnabledChanged?.Invoke(this, EventArgs.Empty);
				}
				GC.KeepAlive(this);
			}
		}

		public bool IsFreeBend()
		{
			bool result = bendComboBox.Text == FreeBendText;
			GC.KeepAlive(this);
			return result;
		}

		public void SetDefaultBend()
		{
			bendComboBox.Text = DefaultBendText;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Changes the route kind the bend belongs to: its label and its stored value follow the
		/// kind (0 pipe, 1 to 3 duct, above 3 other vertical routes, as the context panels label it).
		/// </summary>
		public void SetUpPipeKind(int pipeKind)
		{
			this.pipeKind = pipeKind;
			if (pipeKind == 0)
			{
				bendComboBox.LabelText = "竪管の角度";
			}
			else if (pipeKind > 3)
			{
				bendComboBox.LabelText = "竪ルートの角度";
			}
			else
			{
				bendComboBox.LabelText = "竪ダクトの角度";
			}
			GC.KeepAlive(this);
		}

		public void SetSlopeByUserOperation(string text)
		{
			SetSlope(text, true);
		}

		public void SetBendByUserOperation(string text)
		{
			if (bendComboBox.Text != text)
			{
				bendComboBox.Text = text;
			}
			GC.KeepAlive(this);
		}

		/// <summary>Fills a context panel's combo box with the slope choices and the current slope.</summary>
		public void CopyToSlopeComboBox(ValueBox comboBox)
		{
			comboBox.Items.Clear();
			comboBox.Items.AddRange(SlopeItems);
			comboBox.Text = slopeComboBox.Text;
			GC.KeepAlive(this);
		}

		public void CopyToBendComboBox(ValueBox comboBox)
		{
			comboBox.Items.Clear();
			comboBox.Items.AddRange(BendItems);
			comboBox.Text = bendComboBox.Text;
			GC.KeepAlive(this);
		}

		/// <summary>Writes only the current slope back into a context panel's combo box.</summary>
		public void ResetToSlopeComboBox(ValueBox comboBox)
		{
			if (comboBox.Text != slopeComboBox.Text)
			{
				comboBox.Text = slopeComboBox.Text;
			}
			GC.KeepAlive(this);
		}

		public void ResetToBendComboBox(ValueBox comboBox)
		{
			if (comboBox.Text != bendComboBox.Text)
			{
				comboBox.Text = bendComboBox.Text;
			}
			GC.KeepAlive(this);
		}

		/// <summary>A context panel's combo boxes can be edited when this panel's can.</summary>
		public void ChangeEnabledComboBox(ValueBox slope, ValueBox bend)
		{
			slope.Enabled = slopeComboBox.Enabled;
			bend.Enabled = enabledBend;
			GC.KeepAlive(this);
		}

		public virtual void AcquireParameters()
		{
			string text = Parameters.GetString(ParameterKey + "Bend." + pipeKind, DefaultBendText);
			bendComboBox.Text = text;
			GC.KeepAlive(this);
		}

		public virtual void UpdateParameters()
		{
			Parameters.set_String(ParameterKey + "Bend." + pipeKind, bendComboBox.Text);
			GC.KeepAlive(this);
		}

		private static double ParseSlope(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return 0.0;
			}
			int index = text.IndexOf('/');
			double numerator;
			if (index < 0)
			{
				return double.TryParse(text, out numerator) ? numerator : 0.0;
			}
			double denominator;
			if (double.TryParse(text.Substring(0, index), out numerator)
				&& double.TryParse(text.Substring(index + 1), out denominator) && denominator != 0.0)
			{
				return numerator / denominator;
			}
			return 0.0;
		}

		private void SetSlope(string text, bool byUser)
		{
			if (slopeComboBox.Text != text)
			{
				userOperation = byUser;
				try
				{
					slopeComboBox.Text = text;
				}
				finally
				{
					userOperation = false;
				}
			}
			GC.KeepAlive(this);
		}

		private void SlopeComboBox_TextChanged(object sender, EventArgs e)
		{
			SlopeChanged?.Invoke(this, new UserOperationEventArgs(userOperation || slopeComboBox.Focused));
		}

		private void SlopeReverseCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			SlopeChanged?.Invoke(this, new UserOperationEventArgs(slopeReverseCheckBox.Focused));
		}

		private void BendComboBox_TextChanged(object sender, EventArgs e)
		{
			BendTextChanged?.Invoke(this, e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						((IDisposable)components).Dispose();
					}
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

		/// <summary>
		/// No resource file goes with this panel: the controls are placed here, one row each.
		/// </summary>
		private void InitializeComponent()
		{
			slopeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			slopeReverseCheckBox = new System.Windows.Forms.CheckBox();
			bendComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			SuspendLayout();
			slopeComboBox.LabelText = "勾配";
			slopeComboBox.Location = new System.Drawing.Point(4, 4);
			slopeComboBox.Name = "slopeComboBox";
			slopeComboBox.Size = new System.Drawing.Size(120, 22);
			slopeComboBox.TextChanged += new System.EventHandler(SlopeComboBox_TextChanged);
			slopeReverseCheckBox.AutoSize = true;
			slopeReverseCheckBox.Location = new System.Drawing.Point(128, 6);
			slopeReverseCheckBox.Name = "slopeReverseCheckBox";
			slopeReverseCheckBox.Text = "逆";
			slopeReverseCheckBox.UseVisualStyleBackColor = true;
			slopeReverseCheckBox.CheckedChanged += new System.EventHandler(SlopeReverseCheckBox_CheckedChanged);
			bendComboBox.LabelText = "竪管の角度";
			bendComboBox.Location = new System.Drawing.Point(4, 30);
			bendComboBox.Name = "bendComboBox";
			bendComboBox.Size = new System.Drawing.Size(170, 22);
			bendComboBox.TextChanged += new System.EventHandler(BendComboBox_TextChanged);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.Controls.Add(bendComboBox);
			base.Controls.Add(slopeReverseCheckBox);
			base.Controls.Add(slopeComboBox);
			base.Name = "PipingCreateAngleSettingPanel";
			base.Size = new System.Drawing.Size(180, 58);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
