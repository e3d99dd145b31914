/*
 * A WinForms child panel holds the insulation and flow-direction settings of the piping commands
 * and keeps, for each material mode, a history of at most ten thicknesses that were typed in by
 * hand. The command reads and writes the settings through the properties. A change to any of the
 * six controls runs Control_Changed, which works out again which controls are enabled and then
 * raises PanelChanged. AcquireParameters loads the history from the shared Parameters store as a
 * comma-separated list, AddHistoryFromCurrent moves the current thickness to the front, and
 * UpdateParameters writes the list back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The "保温・流れ" child panel of the piping commands: insulation of the new route (attached,
	/// automatic or a given thickness, shown or not) and the display of its flow direction. The
	/// commands keep the values per layer in their own parameters; this panel keeps the list of
	/// thicknesses used before, which the context panels offer as choices.
	/// </summary>
	public class PipingCreateInsulationAndFlowPanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// HistoryKey adds "ThicknessHistory." and the mode to this prefix, so each material mode
		/// keeps its own history; mode 1 ends in "ThicknessHistory.1".
		/// </summary>
		private const string ParameterKey = "CmdPanel.Facility.PipingCreateInsulationAndFlowPanel.";

		/// <summary>How many used thicknesses are kept, the latest first.</summary>
		private const int MaxHistory = 10;

		private CheckBox insulationCheckBox;

		private CheckBox autoInsulationCheckBox;

		private ComboBoxWithHeadline insulationThicknessValueBox;

		private CheckBox insulationDisplayCheckBox;

		private CheckBox flowDisplayCheckBox;

		private CheckBox flowReverseCheckBox;

		private Container components = null;

		/// <summary>
		/// Set once by the constructor; values of 2 and above make FlowEnable false.
		/// </summary>
		private int materialMode;

		/// <summary>
		/// When false, UpdateEnabled disables every insulation control, whatever the check boxes
		/// hold.
		/// </summary>
		private bool insulationEnable = true;

		private readonly List<double> thicknessHistories = new List<double>();

		public event EventHandler PanelChanged;

		public PipingCreateInsulationAndFlowPanel(int materialMode)
		{
			// If InitializeComponent or the setup after it throws, the flag stays false and the
			// half-built control is disposed before the exception leaves the constructor.
			bool initialized = false;
			try
			{
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				base.Text = "保温・流れ";
				this.materialMode = materialMode;
				// Electric routes carry no flow.
				flowDisplayCheckBox.Enabled = FlowEnable;
				UpdateEnabled();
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

		/// <summary>Pipe (0) and duct (1) routes have a flow direction; electric routes do not.</summary>
		public bool FlowEnable
		{
			get
			{
				return materialMode < 2;
			}
		}

		public bool FlowDisplay
		{
			get
			{
				bool result = flowDisplayCheckBox.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				flowDisplayCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool FlowReverse
		{
			get
			{
				bool result = flowReverseCheckBox.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				flowReverseCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>Whether the chosen parts can carry insulation at all (the command sets it).</summary>
		public bool InsulationEnable
		{
			get
			{
				return insulationEnable;
			}
			set
			{
				insulationEnable = value;
				UpdateEnabled();
				GC.KeepAlive(this);
			}
		}

		public bool InsulationAttach
		{
			get
			{
				bool result = insulationCheckBox.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				insulationCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool IsAutoInsulation
		{
			get
			{
				bool result = autoInsulationCheckBox.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				autoInsulationCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public double InsulationThickness
		{
			get
			{
				double result = insulationThicknessValueBox.ValueDouble;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				insulationThicknessValueBox.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		public bool InsulationDisplay
		{
			get
			{
				bool result = insulationDisplayCheckBox.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				insulationDisplayCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>The thicknesses used before, the latest first, as combo box items.</summary>
		public string[] GetThicknessHistories()
		{
			string[] result = new string[thicknessHistories.Count];
			for (int i = 0; i < result.Length; i++)
			{
				// Invariant culture keeps the stored text parseable by AcquireParameters on any
				// locale.
				result[i] = thicknessHistories[i].ToString(CultureInfo.InvariantCulture);
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Puts the current thickness first in the history (once) when insulation is attached
		/// with a given thickness, and drops the oldest beyond the limit.
		/// </summary>
		public void AddHistoryFromCurrent()
		{
			if (InsulationAttach && !IsAutoInsulation)
			{
				double thickness = InsulationThickness;
				// Remove drops an equal earlier entry, so each thickness appears once; with [50,
				// 25, 40] and a current 25 the list becomes [25, 50, 40]. Only the eleventh entry
				// onward is cut by RemoveRange.
				thicknessHistories.Remove(thickness);
				thicknessHistories.Insert(0, thickness);
				if (thicknessHistories.Count > MaxHistory)
				{
					thicknessHistories.RemoveRange(MaxHistory, thicknessHistories.Count - MaxHistory);
				}
				ResetThicknessItems();
			}
			GC.KeepAlive(this);
		}

		private string HistoryKey
		{
			get
			{
				return ParameterKey + "ThicknessHistory." + materialMode;
			}
		}

		public virtual void AcquireParameters()
		{
			thicknessHistories.Clear();
			// A missing key gives an empty string, which splits to nothing and leaves the history
			// empty. Unparsable items and repeated values are skipped, and the stored order,
			// latest first, is kept. The list is not cut to MaxHistory here.
			string text = Parameters.GetString(HistoryKey, "");
			foreach (string item in text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				double value;
				if (double.TryParse(item, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && !thicknessHistories.Contains(value))
				{
					thicknessHistories.Add(value);
				}
			}
			ResetThicknessItems();
			GC.KeepAlive(this);
		}

		public virtual void UpdateParameters()
		{
			Parameters.set_String(HistoryKey, string.Join(",", GetThicknessHistories()));
			GC.KeepAlive(this);
		}

		private void ResetThicknessItems()
		{
			// The text is saved first and put back after the item list is rebuilt, so the
			// thickness shown in the box stays the same.
			string text = insulationThicknessValueBox.Text;
			insulationThicknessValueBox.Items.Clear();
			insulationThicknessValueBox.Items.AddRange(GetThicknessHistories());
			insulationThicknessValueBox.Text = text;
		}

		/// <summary>
		/// Type, thickness and display follow "attached"; thickness is also locked while the
		/// thickness is automatic; flow reverse follows flow display. The context panels use
		/// the same rules.
		/// </summary>
		private void UpdateEnabled()
		{
			insulationCheckBox.Enabled = insulationEnable;
			// With insulation enabled, attached checked and auto checked, the type and display
			// boxes are enabled and the thickness box is disabled.
			bool attach = insulationEnable && insulationCheckBox.Checked;
			autoInsulationCheckBox.Enabled = attach;
			insulationThicknessValueBox.Enabled = attach && !autoInsulationCheckBox.Checked;
			insulationDisplayCheckBox.Enabled = attach;
			flowReverseCheckBox.Enabled = FlowEnable && flowDisplayCheckBox.Checked;
		}

		private void Control_Changed(object sender, EventArgs e)
		{
			UpdateEnabled();
			// The enabled states are updated before PanelChanged is raised, so listeners see the
			// new states.
			PanelChanged?.Invoke(this, e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The try ensures that base.Dispose still runs when disposing the components
				// throws.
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
			insulationCheckBox = new System.Windows.Forms.CheckBox();
			autoInsulationCheckBox = new System.Windows.Forms.CheckBox();
			insulationThicknessValueBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			insulationDisplayCheckBox = new System.Windows.Forms.CheckBox();
			flowDisplayCheckBox = new System.Windows.Forms.CheckBox();
			flowReverseCheckBox = new System.Windows.Forms.CheckBox();
			SuspendLayout();
			insulationCheckBox.AutoSize = true;
			insulationCheckBox.Location = new System.Drawing.Point(6, 4);
			insulationCheckBox.Name = "insulationCheckBox";
			insulationCheckBox.Text = "保温";
			insulationCheckBox.UseVisualStyleBackColor = true;
			insulationCheckBox.CheckedChanged += new System.EventHandler(Control_Changed);
			autoInsulationCheckBox.AutoSize = true;
			autoInsulationCheckBox.Checked = true;
			autoInsulationCheckBox.Location = new System.Drawing.Point(70, 4);
			autoInsulationCheckBox.Name = "autoInsulationCheckBox";
			autoInsulationCheckBox.Text = "自動";
			autoInsulationCheckBox.UseVisualStyleBackColor = true;
			autoInsulationCheckBox.CheckedChanged += new System.EventHandler(Control_Changed);
			insulationThicknessValueBox.LabelText = "厚さ";
			insulationThicknessValueBox.Location = new System.Drawing.Point(6, 26);
			insulationThicknessValueBox.Name = "insulationThicknessValueBox";
			insulationThicknessValueBox.Size = new System.Drawing.Size(120, 22);
			insulationThicknessValueBox.TextChanged += new System.EventHandler(Control_Changed);
			insulationDisplayCheckBox.AutoSize = true;
			insulationDisplayCheckBox.Checked = true;
			insulationDisplayCheckBox.Location = new System.Drawing.Point(6, 52);
			insulationDisplayCheckBox.Name = "insulationDisplayCheckBox";
			insulationDisplayCheckBox.Text = "保温表示";
			insulationDisplayCheckBox.UseVisualStyleBackColor = true;
			insulationDisplayCheckBox.CheckedChanged += new System.EventHandler(Control_Changed);
			flowDisplayCheckBox.AutoSize = true;
			flowDisplayCheckBox.Location = new System.Drawing.Point(6, 76);
			flowDisplayCheckBox.Name = "flowDisplayCheckBox";
			flowDisplayCheckBox.Text = "流れ方向表示";
			flowDisplayCheckBox.UseVisualStyleBackColor = true;
			flowDisplayCheckBox.CheckedChanged += new System.EventHandler(Control_Changed);
			flowReverseCheckBox.AutoSize = true;
			flowReverseCheckBox.Location = new System.Drawing.Point(110, 76);
			flowReverseCheckBox.Name = "flowReverseCheckBox";
			flowReverseCheckBox.Text = "逆";
			flowReverseCheckBox.UseVisualStyleBackColor = true;
			flowReverseCheckBox.CheckedChanged += new System.EventHandler(Control_Changed);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.Controls.Add(flowReverseCheckBox);
			base.Controls.Add(flowDisplayCheckBox);
			base.Controls.Add(insulationDisplayCheckBox);
			base.Controls.Add(insulationThicknessValueBox);
			base.Controls.Add(autoInsulationCheckBox);
			base.Controls.Add(insulationCheckBox);
			base.Name = "PipingCreateInsulationAndFlowPanel";
			base.Size = new System.Drawing.Size(180, 100);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
