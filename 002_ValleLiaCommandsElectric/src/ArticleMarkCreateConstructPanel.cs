/*
 * Shows an installation-method choice for an article mark as a checkbox and a construct-division
 * combo box. When checked, the user picks the division. When cleared, the combo is disabled and
 * follows defaultConstructDivisionID or the ConstructionID stored for the selected mark in
 * markPanel.ArticleMarkSetting. AcquireParameters restores the check state and the ID from
 * command.Settings, and UpdateParameters writes them back. Each selection change is passed to
 * markPanel.UpdateMarkComboBox, and check or selection changes raise ParamChanged.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Commands;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Entities.Drawing;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Electric
{
	public class ArticleMarkCreateConstructPanel :  UserControl, ICommandChildPanel
	{
		#region フィールド
		CheckBox constructCheckBox;
		ConstructDivisionComboBox constructComboBox;
		System.ComponentModel.Container components;
		Command command;
		ArticleMarkCreatePanel markPanel;
		/// <summary>
		/// Construction ID the combo falls back to while the checkbox is cleared; AcquireParameters
		/// fills it from the selected mark's info.
		/// </summary>
		uint defaultConstructDivisionID;
		/// <summary>
		/// True only while a programmatic change to the check state or the selected ID is in
		/// progress; it is read only through IsConstructChangedByProgram.
		/// </summary>
		bool isConstructChangedByProgram;
		#endregion

		#region プロパティ
		public bool ConstructChecked
		{
			get
			{
				return constructCheckBox.Checked;
			}
			set
			{
				// Acts only on a real change, then runs the check handler with the program flag
				// raised so the combo is enabled or reset and ParamChanged fires.
				if (ConstructChecked != value)
				{
					constructCheckBox.Checked = value;
					IsConstructChangedByProgram = true;
					ConstructCheckBox_CheckedChanged(this, null);
					IsConstructChangedByProgram = false;
				}
			}
		}
		public uint DefaultConstructDivisionID
		{
			get
			{
				return defaultConstructDivisionID;
			}
			set
			{
				if (value != this.defaultConstructDivisionID)
				{
					this.defaultConstructDivisionID = value;
					// While the checkbox is set, the user's own choice is kept; only an unchecked
					// panel moves its combo to the new default.
					if (!ConstructChecked)
					{
						constructComboBox.SelectedID = defaultConstructDivisionID;
					}
				}
			}
		}
		public uint ConstructionID
		{
			get
			{
				return constructComboBox.SelectedID;
			}
			set
			{
				IsConstructChangedByProgram = true;
				// uint.MaxValue means no division: it clears the selection rather than looking up
				// an ID.
				if (value == uint.MaxValue)
				{ constructComboBox.SelectedIndex = -1; }
				else
				{ constructComboBox.SelectedID = value; }
				IsConstructChangedByProgram = false;
			}
		}
		public bool IsConstructChangedByProgram
		{
			get
			{
				return this.isConstructChangedByProgram;
			}
			set
			{
				this.isConstructChangedByProgram = value;
			}
		}
		#endregion

		#region パブリック イベント
		public event EventHandler SubscriptAlignmentButtonClicked;
		public event EventHandler ParamChanged;
		#endregion
		#region コンストラクタ
		public ArticleMarkCreateConstructPanel(Command command,ArticleMarkCreatePanel panel)
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			Text = "Installation method";
			this.command=command;
			markPanel = panel;
			// The combo gets its patterns and division list from the command, so IDs can be
			// selected from then on.
			constructComboBox.Patterns=command.Patterns;
			constructComboBox.ConstructDivisionSetting = command.ConstructDivisionSetting;
			GC.KeepAlive(this);
		}
		#endregion

		#region パブリック メソッド
		public virtual void AcquireParameters()
		{
			string name="Cmd.Facility.ArticleMarkCreateConstructPanel.ConstructEnable";
			// Check state is restored first so the unchecked branch below sees the stored value;
			// the stored ID defaults to the current selection, widened to long for storage.
			ConstructChecked=command.Settings.GetBoolean(name, true);
			string name2="Cmd.Facility.ArticleMarkCreateConstructPanel.ConstructID";
			long current=(long)ConstructionID;
			ConstructionID=(uint)command.Settings.GetInt64(name2, current);
			// When unchecked, the default comes from the selected mark's info; if the mark has no
			// entry, the previous default stays.
			if (!ConstructChecked && markPanel.ArticleMarkSetting.Infos.Contains(markPanel.ArticleMarkID))
			{
				DefaultConstructDivisionID= markPanel.ArticleMarkSetting.Infos[markPanel.ArticleMarkID].ConstructionID;
			}
			GC.KeepAlive(this);
		}
		public virtual void UpdateParameters()
		{
			// With no selection, both keys are left untouched, so a cleared combo does not
			// overwrite the saved state.
			if (constructComboBox.SelectedIndex != -1) {
				string name="Cmd.Facility.ArticleMarkCreateConstructPanel.ConstructEnable";
				command.Settings.set_Boolean(name, ConstructChecked);
				long id=(long)ConstructionID;
				string name2="Cmd.Facility.ArticleMarkCreateConstructPanel.ConstructID";
				command.Settings.set_Int64(name2, id);
			}
			GC.KeepAlive(this);
		}
		public void OnMarkParamChanged(object sender,EventArgs e)
		{
			// Only a change of the selected mark is acted on; other mark parameter changes leave
			// the division as it is.
			if (!markPanel.IsMarkSelectChanged)
			{
				GC.KeepAlive(this);
				return;
			}
			if (!ConstructChecked)
			{
				if (markPanel.ArticleMarkSetting.Infos.Contains(markPanel.ArticleMarkID))
				{
					ConstructionID= markPanel.ArticleMarkSetting.Infos[markPanel.ArticleMarkID].ConstructionID;
				}
			}
			GC.KeepAlive(this);
		}
		public void SetConstructDivisionSetting(ValleLia.Tools.ConstructDivisionSetting setting)
		{
			// The selection is read before the setting is swapped, because replacing the list may
			// change it.
			uint selectedID=constructComboBox.SelectedID;
			constructComboBox.ConstructDivisionSetting=setting;
			// Unchecked always resets to the first entry; checked keeps the old ID only if the new
			// setting still contains it, otherwise it also takes the first entry.
			if (!ConstructChecked)
			{
				constructComboBox.SelectedIndex=0;
			}
			else if (constructComboBox.ConstructDivisionSetting.Contains(selectedID))
			{
				constructComboBox.SelectedID=selectedID;
			}
			else
			{
				constructComboBox.SelectedIndex=0;
			}
			GC.KeepAlive(this);
		}
		public bool SetConstructDivisionID(uint constructID)
		{
			// Returns false when the ID exists and is now selected, true when it is absent and the
			// selection is unchanged.
			if (constructComboBox.ConstructDivisionSetting.Contains(constructID))
			{
				constructComboBox.SelectedID=constructID;
				GC.KeepAlive(this);
				bool result=false;
				return result;
			}
			return true;
		}
		#endregion

		#region プライベート メソッド
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArticleMarkCreateConstructPanel));
			constructCheckBox = new CheckBox();
			constructComboBox = new ConstructDivisionComboBox();
			SuspendLayout();
			resources.ApplyResources(constructCheckBox, "constructCheckBox");
			constructCheckBox.Checked = true;
			constructCheckBox.CheckState = CheckState.Checked;
			constructCheckBox.Name = "constructCheckBox";
			constructCheckBox.UseVisualStyleBackColor = true;
			constructCheckBox.CheckedChanged += new EventHandler(ConstructCheckBox_CheckedChanged);
			resources.ApplyResources(constructComboBox, "constructComboBox");
			constructComboBox.Name = "constructComboBox";
			constructComboBox.SelectedIndexChanged += new EventHandler(ConstructComboBox_SelectedIndexChanged);
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			Controls.Add(constructComboBox);
			Controls.Add(constructCheckBox);
			Name = "ArticleMarkCreateConstructPanel";
			ResumeLayout(false);
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		void ConstructCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// The combo is editable only while checked; on unchecking with a mark chosen
			// (ArticleMarkID not uint.MaxValue), it moves to the default ID.
			constructComboBox.Enabled = constructCheckBox.Checked;
			if (!constructCheckBox.Checked && markPanel.ArticleMarkID != uint.MaxValue) {
				constructComboBox.SelectedID = defaultConstructDivisionID;
			}
			ParamChanged?.Invoke(this, null);
		}
		void ConstructComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Every selection change, from code or from the user, is pushed to the mark panel
			// along with the current ID.
			markPanel.UpdateMarkComboBox(ConstructionID);
			ParamChanged?.Invoke(this, null);
		}
		#endregion
	}
}
