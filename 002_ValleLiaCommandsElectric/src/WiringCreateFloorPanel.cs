/*
 * Shows a construct division combo box and a check box that allows choosing the division by hand.
 * AcquireParameters loads the combo from the command and picks a starting selection from several
 * sources, and UpdateParameters saves the choice back to settings. While the check box is cleared,
 * ConstructDivisionComboBoxReNew makes the selection follow the article mark panel's current mark.
 * Selection changes raise ParamChanged and ConstructChanged, and also LinesChanged when the
 * division's LinesFlag flips. A linked panel set by InitContextPanel is kept in step with this
 * panel's selection and check state.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Electric
{
	public class WiringCreateFloorPanel : UserControl, ICommandChildPanel
	{
		private ConstructDivisionComboBox constructDivisionComboBox;
		private CheckBox checkBoxConstructDivision;
		private Label labelConstructDivision;
		private IContainer components = null;
		private ElectricCommand command;
		/// <summary>
		/// Null until InitContextPanel runs; after that, the event handlers copy selection and
		/// check state into it.
		/// </summary>
		private WiringCreateFloorPanel contextRibbon;
		private WiringCreateArticleMarkPanel articleMarkPanel;
		/// <summary>
		/// Set from the selected division's LinesFlag on each selection change; comparing old and
		/// new values decides whether LinesChanged fires.
		/// </summary>
		public bool IsLinesConstructDivision;

		public uint ConstructDivisionID
		{
			get
			{
				uint selectedID = constructDivisionComboBox.SelectedID;
				GC.KeepAlive(this);
				return selectedID;
			}
			set
			{
				constructDivisionComboBox.SelectedID = value;
				GC.KeepAlive(this);
			}
		}

		public bool IsConstructDivision
		{
			get
			{
				bool checked1 = checkBoxConstructDivision.Checked;
				GC.KeepAlive(this);
				return checked1;
			}
			set
			{
				checkBoxConstructDivision.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public event EventHandler ParamChanged;

		public event EventHandler ConstructChanged;

		public event EventHandler LinesChanged;

		public WiringCreateFloorPanel(ElectricCommand command, WiringCreateArticleMarkPanel panel)
		{
			// Set only after every setup step succeeds, so the finally block disposes the base
			// control when any step throws.
			bool first = false;

			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				Text = "Installation method";
				this.command = command;
				articleMarkPanel = panel;
				contextRibbon = null;
				first = true;
			}
			finally
			{
				if (!first)
				{
					base.Dispose(true);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The return inside try still runs the finally, so base disposal happens even if
				// components.Dispose throws.
				try
				{
					if (this.components != null)
					{
						this.components.Dispose();
					}
					GC.KeepAlive(this);
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(WiringCreateFloorPanel));
			constructDivisionComboBox = new ConstructDivisionComboBox();
			checkBoxConstructDivision = new System.Windows.Forms.CheckBox();
			labelConstructDivision = new System.Windows.Forms.Label();
			SuspendLayout();
			resources.ApplyResources(constructDivisionComboBox, "constructDivisionComboBox");
			constructDivisionComboBox.Name = "constructDivisionComboBox";
			constructDivisionComboBox.SelectedIndexChanged += new System.EventHandler(ConstructDivisionComboBox_SelectedIndexChanged);
			resources.ApplyResources(checkBoxConstructDivision, "checkBoxConstructDivision");
			checkBoxConstructDivision.Checked = true;
			checkBoxConstructDivision.CheckState = System.Windows.Forms.CheckState.Checked;
			checkBoxConstructDivision.Name = "checkBoxConstructDivision";
			checkBoxConstructDivision.UseVisualStyleBackColor = true;
			checkBoxConstructDivision.CheckedChanged += new System.EventHandler(CheckBoxConstructDivision_CheckedChanged);
			resources.ApplyResources(labelConstructDivision, "labelConstructDivision");
			labelConstructDivision.Name = "labelConstructDivision";
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			Controls.Add(labelConstructDivision);
			Controls.Add(checkBoxConstructDivision);
			Controls.Add(constructDivisionComboBox);
			Name = "WiringCreateFloorPanel";
			ResumeLayout(false);
		}

		/// <summary>
		/// Each step can overwrite the one before, so the last matching source wins. For example,
		/// the mark gives 3, the command-saved ID 5 is in the setting, and the check box is saved
		/// as checked with ID 7 also present: the result is 7.
		/// </summary>
		public virtual void AcquireParameters()
		{
			constructDivisionComboBox.Patterns = command.Patterns;
			constructDivisionComboBox.ConstructDivisionSetting = command.ConstructDivisionSetting;
			// The indexer result is checked for null before its ConstructionID is read.
			if (articleMarkPanel.MarkChecked && articleMarkPanel.ArticleMarkSetting.Infos[articleMarkPanel.ArticleMarkID] != null)
			{
				ConstructDivisionID = articleMarkPanel.ArticleMarkSetting.Infos[articleMarkPanel.ArticleMarkID].ConstructionID;
			}
			else if (constructDivisionComboBox.Items.Count > 0)
			{
				constructDivisionComboBox.SelectedIndex = 0;
				ConstructDivisionID = constructDivisionComboBox.SelectedID;
			}
			string key = "CmdPanel.Electric.WiringPanel2.ConstructDivisionID";
			uint savedDivisionID = command.Settings.GetUInt32(key, 0u);
			// The saved default of 0 is applied only if the setting contains 0.
			if (command.ConstructDivisionSetting.Contains(savedDivisionID))
			{
				ConstructDivisionID = savedDivisionID;
			}
			string key2 = "CmdPanel.Electric.FloorPanel2.ConstructDivison";
			// Setting Checked raises CheckedChanged, and clearing it re-syncs the selection from
			// the article mark.
			checkBoxConstructDivision.Checked = Settings.GetBoolean(key2, false);
			if (checkBoxConstructDivision.Checked)
			{
				string key3 = "CmdPanel.Electric.FloorPanel2.ConstructDivisonID";
				savedDivisionID = Settings.GetUInt32(key3, 0u);
				if (command.ConstructDivisionSetting.Contains(savedDivisionID))
				{
					ConstructDivisionID = savedDivisionID;
				}
			}
		}

		/// <summary>
		/// The command-level ID is always written, but the second ID is written only while checked,
		/// so clearing the box leaves the last checked ID stored.
		/// </summary>
		public virtual void UpdateParameters()
		{
			string key = "CmdPanel.Electric.WiringPanel2.ConstructDivisionID";
			command.Settings.set_UInt32(key, ConstructDivisionID);
			string key1 = "CmdPanel.Electric.FloorPanel2.ConstructDivison";
			Settings.set_Boolean(key1, checkBoxConstructDivision.Checked);
			if (checkBoxConstructDivision.Checked)
			{
				string key2 = "CmdPanel.Electric.FloorPanel2.ConstructDivisonID";
				Settings.set_UInt32(key2, ConstructDivisionID);
			}
			GC.KeepAlive(this);
		}

		public void InitContextPanel(WiringCreateFloorPanel control)
		{
			AcquireParameters();
			ConstructDivisionID = control.ConstructDivisionID;
			checkBoxConstructDivision.Checked = control.checkBoxConstructDivision.Checked;
			// Assigned last, so the copies above are not pushed back into the source panel through
			// the change handlers.
			contextRibbon = control;
		}

		public void SetEnabledCheckBoxConstructisonDivision(bool isEnabled)
		{
			// Forcing checked when disabling never triggers the re-sync, because the handler calls
			// it only on unchecking.
			if (!isEnabled)
			{
				checkBoxConstructDivision.Checked = true;
			}
			checkBoxConstructDivision.Enabled = isEnabled;
			GC.KeepAlive(this);
		}

		public void SetConstructDivisionSetting(ValleLia.Tools.ConstructDivisionSetting setting)
		{
			// Captured before the setting is replaced, because replacing the setting may change
			// the combo's selection.
			uint selectedID = constructDivisionComboBox.SelectedID;
			constructDivisionComboBox.ConstructDivisionSetting = setting;
			if (IsConstructDivision)
			{
				if (constructDivisionComboBox.ConstructDivisionSetting.Contains(selectedID))
				{
					constructDivisionComboBox.SelectedID = selectedID;
				}
				else
				{
					constructDivisionComboBox.SelectedIndex = 0;
				}
			}
			else
			{
				constructDivisionComboBox.SelectedIndex = 0;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns false and leaves the selection unchanged when the ID is not in the current
		/// setting.
		/// </summary>
		public bool SetConstructDivisionID(uint constructID)
		{
			if (constructDivisionComboBox.ConstructDivisionSetting.Contains(constructID))
			{
				constructDivisionComboBox.SelectedID = constructID;
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		private void ConstructDivisionComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				contextRibbon.ConstructDivisionID = ConstructDivisionID;
			}
			this.ParamChanged?.Invoke(this, null);
			this.ConstructChanged?.Invoke(this, null);
			// ID 0 counts as no division, so the flag stays false. Example: previous flag true,
			// new division's LinesFlag false, so LinesChanged is raised.
			bool isLinesConstructDivision = IsLinesConstructDivision;
			IsLinesConstructDivision = false;
			uint constructDivisionID = ConstructDivisionID;
			if (constructDivisionID != 0)
			{
				IsLinesConstructDivision = constructDivisionComboBox.ConstructDivisionSetting.Infos[constructDivisionID].LinesFlag;
			}
			if (isLinesConstructDivision != IsLinesConstructDivision)
			{
				this.LinesChanged?.Invoke(this, null);
			}
		}

		/// <summary>
		/// The enable rule requires a checked mark, a mark ID other than 0, and a non-empty info
		/// list.
		/// </summary>
		public void ConstructDivisionComboBoxReNew(object sender, EventArgs e)
		{
			if (sender is WiringCreateArticleMarkPanel wiringCreateArticleMarkPanel)
			{
				bool isEnabled = wiringCreateArticleMarkPanel.MarkChecked && wiringCreateArticleMarkPanel.ArticleMarkID != 0 && wiringCreateArticleMarkPanel.ArticleMarkSetting.Infos.Count > 0;
				SetEnabledCheckBoxConstructisonDivision(isEnabled);
			}
			// While checked, the user's own choice is kept and only listeners are notified.
			if (checkBoxConstructDivision.Checked)
			{
				this.ParamChanged?.Invoke(this, null);
				this.ConstructChanged?.Invoke(this, null);
			}
			else
			{
				if (sender is WiringCreateArticleMarkPanel wiringCreateArticleMarkPanel2)
				{
					if (wiringCreateArticleMarkPanel2.ArticleMarkID != uint.MaxValue)
					{
						if (wiringCreateArticleMarkPanel2.ArticleMarkSetting.Infos.Contains(wiringCreateArticleMarkPanel2.ArticleMarkID))
						{
							ConstructDivisionID = wiringCreateArticleMarkPanel2.ArticleMarkSetting.Infos[wiringCreateArticleMarkPanel2.ArticleMarkID].ConstructionID;
						}
					}
					else
					{
						// A mark ID of uint.MaxValue selects division 1.
						ConstructDivisionID = 1u;
					}
				}
				else if (articleMarkPanel != null)
				{
					if (articleMarkPanel.ArticleMarkSetting.Infos.Contains(articleMarkPanel.ArticleMarkID))
					{
						ConstructDivisionID = articleMarkPanel.ArticleMarkSetting.Infos[articleMarkPanel.ArticleMarkID].ConstructionID;
					}
				}
				else
				{
					ConstructDivisionID = 1u;
				}
				// Repaints the combo so the changed selection shows at once.
				constructDivisionComboBox.Invalidate();
				GC.KeepAlive(this);
			}
		}

		private void CheckBoxConstructDivision_CheckedChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				contextRibbon.checkBoxConstructDivision.Checked = checkBoxConstructDivision.Checked;
			}
			// The combo can be edited only while the box is checked.
			constructDivisionComboBox.Enabled = checkBoxConstructDivision.Checked;
			if (!checkBoxConstructDivision.Checked)
			{
				ConstructDivisionComboBoxReNew(this, null);
			}
		}

		/// <summary>
		/// Uses the same enable rule as ConstructDivisionComboBoxReNew but does not re-sync the
		/// selection.
		/// </summary>
		public void EnableConstructDivisionCheck(object sender, EventArgs e)
		{
			if (sender is WiringCreateArticleMarkPanel wiringCreateArticleMarkPanel)
			{
				bool isEnabled = wiringCreateArticleMarkPanel.MarkChecked && wiringCreateArticleMarkPanel.ArticleMarkID != 0 && wiringCreateArticleMarkPanel.ArticleMarkSetting.Infos.Count > 0;
				SetEnabledCheckBoxConstructisonDivision(isEnabled);
			}
			GC.KeepAlive(this);
		}
	}
}
