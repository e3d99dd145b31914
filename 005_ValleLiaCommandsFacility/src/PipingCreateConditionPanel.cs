/*
 * Holds the route-creation conditions for one material: the connect and route-base check boxes,
 * and a sub-panel with three alignment radio buttons and an offset length. These are saved under a
 * parameter key that differs per material. AcquireParameters and UpdateParameters both go through
 * the public properties, so loading stored values also raises RouteBaseChanged or AlignmentChanged
 * whenever a value actually changes. Callers switch EnabledAlignment and VisibleAlignment to suit
 * the route type, and hiding the sub-panel shrinks this panel by the sub-panel's height.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The "条件" child panel of PipingCreate: whether the new route connects to what it touches,
	/// whether it is laid along the route base, and (for duct and electric routes) the alignment
	/// of the route to the picked points with its offset length. The context panels mirror it.
	/// </summary>
	public class PipingCreateConditionPanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// Prefix of every stored value: MaterialKey and a value name are appended to it, so a duct
		/// route's alignment is stored under this prefix followed by "Duct.Alignment".
		/// </summary>
		private const string ParameterKey = "CmdPanel.Facility.PipingCreateConditionPanel.";

		private CheckBox noConnectCheckBox;

		private CheckBox routeBaseCheckBox;

		private Panel alignmentPanel;

		private RadioButton leftAlignmentRadioButton;

		private RadioButton middleAlignmentRadioButton;

		private RadioButton rightAlignmentRadioButton;

		private TextBoxWithHeadline offsetLengthTextBox;

		private Container components = null;

		/// <summary>
		/// Set once in the constructor and read only by MaterialKey, so pipe, duct and electric
		/// routes each keep their own stored settings.
		/// </summary>
		private int materialMode;

		public event EventHandler RouteBaseChanged;

		public event EventHandler AlignmentChanged;

		public PipingCreateConditionPanel(int materialMode)
		{
			// If InitializeComponent or the font setup throws, initialized stays false and the
			// finally block disposes the half-built control before the exception propagates.
			bool initialized = false;
			try
			{
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				base.Text = "条件";
				this.materialMode = materialMode;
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

		public bool NoConnect
		{
			get
			{
				// GC.KeepAlive(this) keeps the panel reachable until the child control has been
				// read; every accessor in this class follows the same pattern.
				bool result = noConnectCheckBox.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				noConnectCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool RouteBase
		{
			get
			{
				bool result = routeBaseCheckBox.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				routeBaseCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 0 middle, 1 right, 2 left, as the context panels' Alignment; -1 when none is checked.
		/// </summary>
		public int Alignment
		{
			get
			{
				int result = -1;
				// Buttons are tested middle, right, left, so the first checked one wins; with none
				// checked the result stays -1.
				if (middleAlignmentRadioButton.Checked)
				{
					result = 0;
				}
				else if (rightAlignmentRadioButton.Checked)
				{
					result = 1;
				}
				else if (leftAlignmentRadioButton.Checked)
				{
					result = 2;
				}
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				// All three buttons are assigned, so a value outside 0 to 2, for example 5,
				// unchecks every button and the getter then returns -1. Only a button that becomes
				// checked raises AlignmentChanged, so assigning the current value raises nothing.
				middleAlignmentRadioButton.Checked = (value == 0);
				rightAlignmentRadioButton.Checked = (value == 1);
				leftAlignmentRadioButton.Checked = (value == 2);
				GC.KeepAlive(this);
			}
		}

		public double OffsetLength
		{
			get
			{
				double result = offsetLengthTextBox.ValueDouble;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				offsetLengthTextBox.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Whether the alignment can be chosen now; the offset length goes with it.
		/// </summary>
		public bool EnabledAlignment
		{
			get
			{
				bool result = alignmentPanel.Enabled;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				alignmentPanel.Enabled = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Pipe routes have no alignment: hiding it also shortens the panel by its height.
		/// </summary>
		public bool VisibleAlignment
		{
			get
			{
				bool result = alignmentPanel.Visible;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				// The height changes only when visibility really changes, so repeated sets never
				// shrink the panel twice. With the panel at 100 and the sub-panel at 50, hiding
				// gives 50 and showing again gives 100.
				if (alignmentPanel.Visible != value)
				{
					alignmentPanel.Visible = value;
					base.Height += value ? alignmentPanel.Height : -alignmentPanel.Height;
				}
				GC.KeepAlive(this);
			}
		}

		private string MaterialKey
		{
			get
			{
				// Same mapping as the up/down panel: 0 pipe, 1 duct, any other electric.
				switch (materialMode)
				{
					case 0:
						return "Pipe";
					case 1:
						return "Duct";
					default:
						return "Elec";
				}
			}
		}

		public virtual void AcquireParameters()
		{
			// With materialMode 1 the key is the prefix plus "Duct", and the values are read from
			// that key plus ".NoConnect" and so on. When nothing is stored, the defaults are both
			// boxes unchecked, middle alignment and an offset of 0.
			string key = ParameterKey + MaterialKey;
			NoConnect = Parameters.GetBoolean(key + ".NoConnect", false);
			RouteBase = Parameters.GetBoolean(key + ".RouteBase", false);
			// A stored value outside 0 to 2 leaves no button checked, and UpdateParameters then
			// stores -1.
			Alignment = Parameters.GetInt32(key + ".Alignment", 0);
			OffsetLength = Parameters.GetDouble(key + ".OffsetLength", 0.0);
			GC.KeepAlive(this);
		}

		public virtual void UpdateParameters()
		{
			string key = ParameterKey + MaterialKey;
			Parameters.set_Boolean(key + ".NoConnect", NoConnect);
			Parameters.set_Boolean(key + ".RouteBase", RouteBase);
			Parameters.set_Int32(key + ".Alignment", Alignment);
			Parameters.set_Double(key + ".OffsetLength", OffsetLength);
			GC.KeepAlive(this);
		}

		protected override void Dispose(bool disposing)
		{
			// When disposing, the base Dispose runs in the finally block even if disposing the
			// container throws; on the finalizer path only the base class is called.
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

		private void RouteBaseCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Forwards with this panel as sender, not the check box. Setting RouteBase in code
			// also raises it whenever the checked state changes.
			RouteBaseChanged?.Invoke(this, e);
		}

		private void AlignmentRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Each change unchecks one button and checks another: only the checked one reports.
			if (((RadioButton)sender).Checked)
			{
				AlignmentChanged?.Invoke(this, e);
			}
		}

		/// <summary>
		/// No resource file goes with this panel: the controls are placed here, one row each.
		/// </summary>
		private void InitializeComponent()
		{
			noConnectCheckBox = new System.Windows.Forms.CheckBox();
			routeBaseCheckBox = new System.Windows.Forms.CheckBox();
			alignmentPanel = new System.Windows.Forms.Panel();
			leftAlignmentRadioButton = new System.Windows.Forms.RadioButton();
			middleAlignmentRadioButton = new System.Windows.Forms.RadioButton();
			rightAlignmentRadioButton = new System.Windows.Forms.RadioButton();
			offsetLengthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			alignmentPanel.SuspendLayout();
			SuspendLayout();
			noConnectCheckBox.AutoSize = true;
			noConnectCheckBox.Location = new System.Drawing.Point(6, 4);
			noConnectCheckBox.Name = "noConnectCheckBox";
			noConnectCheckBox.Text = "接続しない";
			noConnectCheckBox.UseVisualStyleBackColor = true;
			routeBaseCheckBox.AutoSize = true;
			routeBaseCheckBox.Location = new System.Drawing.Point(6, 26);
			routeBaseCheckBox.Name = "routeBaseCheckBox";
			routeBaseCheckBox.Text = "ルート基準";
			routeBaseCheckBox.UseVisualStyleBackColor = true;
			routeBaseCheckBox.CheckedChanged += new System.EventHandler(RouteBaseCheckBox_CheckedChanged);
			leftAlignmentRadioButton.AutoSize = true;
			leftAlignmentRadioButton.Location = new System.Drawing.Point(0, 2);
			leftAlignmentRadioButton.Name = "leftAlignmentRadioButton";
			leftAlignmentRadioButton.Text = "左";
			leftAlignmentRadioButton.CheckedChanged += new System.EventHandler(AlignmentRadioButton_CheckedChanged);
			middleAlignmentRadioButton.AutoSize = true;
			middleAlignmentRadioButton.Checked = true;
			middleAlignmentRadioButton.Location = new System.Drawing.Point(50, 2);
			middleAlignmentRadioButton.Name = "middleAlignmentRadioButton";
			middleAlignmentRadioButton.Text = "中心";
			middleAlignmentRadioButton.CheckedChanged += new System.EventHandler(AlignmentRadioButton_CheckedChanged);
			rightAlignmentRadioButton.AutoSize = true;
			rightAlignmentRadioButton.Location = new System.Drawing.Point(106, 2);
			rightAlignmentRadioButton.Name = "rightAlignmentRadioButton";
			rightAlignmentRadioButton.Text = "右";
			rightAlignmentRadioButton.CheckedChanged += new System.EventHandler(AlignmentRadioButton_CheckedChanged);
			offsetLengthTextBox.LabelText = "オフセット";
			offsetLengthTextBox.Location = new System.Drawing.Point(0, 26);
			offsetLengthTextBox.MaxLength = 23;
			offsetLengthTextBox.Name = "offsetLengthTextBox";
			offsetLengthTextBox.Size = new System.Drawing.Size(160, 22);
			alignmentPanel.Controls.Add(leftAlignmentRadioButton);
			alignmentPanel.Controls.Add(middleAlignmentRadioButton);
			alignmentPanel.Controls.Add(rightAlignmentRadioButton);
			alignmentPanel.Controls.Add(offsetLengthTextBox);
			alignmentPanel.Location = new System.Drawing.Point(6, 48);
			alignmentPanel.Name = "alignmentPanel";
			alignmentPanel.Size = new System.Drawing.Size(170, 50);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.Controls.Add(alignmentPanel);
			base.Controls.Add(routeBaseCheckBox);
			base.Controls.Add(noConnectCheckBox);
			base.Name = "PipingCreateConditionPanel";
			base.Size = new System.Drawing.Size(180, 100);
			alignmentPanel.ResumeLayout(false);
			alignmentPanel.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
