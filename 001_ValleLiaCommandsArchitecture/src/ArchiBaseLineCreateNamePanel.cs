/*
 * Hands out base line names one at a time and holds them back from the boxes until the command
 * commits them. Each CreateNext... call takes the pending name, or the box text when nothing is
 * pending, and stores the name after it from GetNextName. FlushUpdateBaseLineNames writes the
 * pending names into the boxes, and CancelUpdateBaseLineNames drops them. The settingNames flag
 * mutes Control_Changed while code writes the controls, so only typing marks a name as
 * user-changed. A context panel linked by InitContextPanel copies every change into the command
 * panel and raises that panel's events.
 */
using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 通り芯作成の名称パネルです。
	/// The drawing type (straight lines, arcs, or lines added beside a picked one at AdditionInterval), the next names
	/// (BaseLineName for drawn and added lines; X and Y names for vertical and horizontal lines made from entities; the
	/// A name for arcs), the numbering direction and whether the source entities stay. CreateNext... hands out a name and
	/// moves on to the next one (the trailing number counts up, or the trailing letter); FlushUpdateBaseLineNames shows
	/// the names still to come, CancelUpdateBaseLineNames goes back to the shown ones. The values persist in the
	/// document's settings under the command's mode.
	/// </summary>
	public class ArchiBaseLineCreateNamePanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// Settings key prefix; each mode key keeps its own set of stored values.
		/// </summary>
		private readonly string prefix;
		private readonly SettingsProvider databaseSettings;
		private readonly bool isAddOnlyMode;
		private readonly bool isEntityMode;

		private FlatComboBox radioTypeComboBox;
		private System.Windows.Forms.TextBox textBoxName;
		private System.Windows.Forms.TextBox textBoxXName;
		private System.Windows.Forms.TextBox textBoxYName;
		private System.Windows.Forms.TextBox textBoxAName;
		private ValueBox textBoxAdditionInterval;
		private System.Windows.Forms.CheckBox checkBoxKeepEntity;
		private System.Windows.Forms.CheckBox checkBoxReverse;
		private System.Windows.Forms.CheckBox checkBoxXReverse;
		private System.Windows.Forms.CheckBox checkBoxYReverse;

		/// <summary>The names still to come while entities are previewed (null: the shown one).</summary>
		private string nextName, nextXName, nextYName, nextAName;
		/// <summary>
		/// The A name returned by the last CreateNextBaseLineAName. SetPrevBaseLineAName reuses it,
		/// and it is cleared together with the pending names.
		/// </summary>
		private string lastAName;
		/// <summary>
		/// True while code writes the controls. Control_Changed then returns at once, so a loaded
		/// or copied value does not mark the name as typed, does not drop pending names and does
		/// not echo back to the other panel.
		/// </summary>
		private bool settingNames;
		/// <summary>
		/// The command panel that this context panel copies into; null on the command panel itself.
		/// </summary>
		private ArchiBaseLineCreateNamePanel linkedPanel;

		public event EventHandler RadioChanged;
		public event EventHandler ParamChanged;

		/// <param name="modeKey">"Entity" makes lines from picked entities; the values are kept per mode</param>
		/// <param name="isAddOnlyMode">only lines added beside a picked one</param>
		public ArchiBaseLineCreateNamePanel(string modeKey, SettingsProvider databaseSettings, bool isAddOnlyMode)
		{
			this.prefix = "CmdPanel.Architecture.ArchiBaseLineCreateNamePanel." + modeKey + ".";
			this.databaseSettings = databaseSettings;
			this.isAddOnlyMode = isAddOnlyMode;
			this.isEntityMode = modeKey == "Entity";
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			Text = "Name";
			SetEnableControl();
		}

		/// <summary>
		/// Add-only mode never draws arcs, whatever index was loaded into the combo box.
		/// </summary>
		public bool IsArcType { get { return !isAddOnlyMode && radioTypeComboBox.Selected == 1; } }
		/// <summary>
		/// Entity mode lists only two types, so index 2 counts as addition only in the drawing
		/// mode.
		/// </summary>
		public bool IsAddition { get { return isAddOnlyMode || (!isEntityMode && radioTypeComboBox.Selected == 2); } }
		public bool IsKeepEntity { get { return checkBoxKeepEntity.Checked; } }
		public bool IsReverse { get { return checkBoxReverse.Checked; } }
		public bool IsXReverse { get { return checkBoxXReverse.Checked; } }
		public bool IsYReverse { get { return checkBoxYReverse.Checked; } }
		public double AdditionInterval { get { return textBoxAdditionInterval.ValueDouble; } }

		/// <summary>名称を入力したか (since the panel was made)</summary>
		public bool IsUserChangedName { get; private set; }

		/// <summary>
		/// A name set from outside replaces any pending one, so the next name handed out is the one
		/// just set.
		/// </summary>
		public string BaseLineName { get { return textBoxName.Text; } set { SetName(textBoxName, value); nextName = null; } }
		public string BaseLineXName { get { return textBoxXName.Text; } set { SetName(textBoxXName, value); nextXName = null; } }
		public string BaseLineYName { get { return textBoxYName.Text; } set { SetName(textBoxYName, value); nextYName = null; } }
		public string BaseLineAName { get { return textBoxAName.Text; } set { SetName(textBoxAName, value); nextAName = null; } }

		public string CreateNextBaseLineName() { return TakeName(ref nextName, textBoxName); }
		public string CreateNextBaseLineXName() { return TakeName(ref nextXName, textBoxXName); }
		public string CreateNextBaseLineYName() { return TakeName(ref nextYName, textBoxYName); }
		/// <summary>
		/// Keeping the returned A name lets SetPrevBaseLineAName go back one step: after "A" is
		/// handed out (with "B" pending), it sets the pending name back to "A".
		/// </summary>
		public string CreateNextBaseLineAName() { return lastAName = TakeName(ref nextAName, textBoxAName); }

		/// <summary>The next arc gets the A name just handed out again (an arc of the same radius).</summary>
		public void SetPrevBaseLineAName()
		{
			if (lastAName != null)
				nextAName = lastAName;
		}

		public void FlushUpdateBaseLineNames()
		{
			if (nextName != null) BaseLineName = nextName;
			if (nextXName != null) BaseLineXName = nextXName;
			if (nextYName != null) BaseLineYName = nextYName;
			if (nextAName != null) BaseLineAName = nextAName;
		}

		public void CancelUpdateBaseLineNames()
		{
			// Afterwards the next CreateNext... call starts again from the box text: a box showing
			// "X1" hands out "X1" again. SetPrevBaseLineAName does nothing until a new A name is
			// handed out.
			nextName = nextXName = nextYName = nextAName = null;
			lastAName = null;
		}

		/// <summary>コンテキストパネル用: shows the command panel's values, and hands each change back to it.</summary>
		public void InitContextPanel(ArchiBaseLineCreateNamePanel panel)
		{
			CopyValues(panel, this);
			linkedPanel = panel;
		}

		/// <summary>名称の次の名称です: the trailing number counts up (keeping its width), a trailing letter moves on (Z to AA).</summary>
		public static string GetNextName(string name)
		{
			// Null and empty names come back unchanged, so a cleared box keeps handing out an
			// empty name.
			if (string.IsNullOrEmpty(name))
				return name;
			int start = name.Length;
			// Walks back over the trailing digits; start ends on the first of them, so "X09" gives
			// start 1.
			while (start > 0 && char.IsDigit(name[start - 1]))
				start--;
			if (start < name.Length)
			{
				string digits = name.Substring(start);
				// The width only pads and never trims: "X09" becomes "X10", "X99" becomes "X100",
				// and "007" becomes "008".
				return name.Substring(0, start) + (decimal.Parse(digits) + 1).ToString().PadLeft(digits.Length, '0');
			}
			char last = name[name.Length - 1];
			string head = name.Substring(0, name.Length - 1);
			// A letter below Z or z just steps up: "A" gives "B", and "Xa" gives "Xb".
			if ((last >= 'A' && last < 'Z') || (last >= 'a' && last < 'z'))
				return head + (char)(last + 1);
			if (last == 'Z' || last == 'z')
			{
				char first = last == 'Z' ? 'A' : 'a';
				// Only an ASCII letter before the Z carries. "AZ" gives "B" + "A" = "BA", and "ZZ"
				// gives "AA" + "A" = "AAA". "Z" and "1Z" get a new first letter after their head,
				// giving "AA" and "1AA".
				bool letterBefore = head.Length > 0 && char.IsLetter(head[head.Length - 1]) && head[head.Length - 1] < 128;
				return (letterBefore ? GetNextName(head) : head + first) + first;
			}
			// Any other last character, such as a symbol or a non-ASCII letter, gets a "1"
			// appended, so "X-" gives "X-1".
			return name + "1";
		}

		public virtual void AcquireParameters()
		{
			settingNames = true;
			radioTypeComboBox.Selected = databaseSettings.GetInt32(prefix + "RadioType", 0);
			textBoxName.Text = databaseSettings.GetString(prefix + "BaseLineName", "X1");
			textBoxXName.Text = databaseSettings.GetString(prefix + "BaseLineXName", "X1");
			textBoxYName.Text = databaseSettings.GetString(prefix + "BaseLineYName", "Y1");
			textBoxAName.Text = databaseSettings.GetString(prefix + "BaseLineAName", "A");
			textBoxAdditionInterval.ValueDouble = databaseSettings.GetDouble(prefix + "AdditionInterval", 6000);
			checkBoxKeepEntity.Checked = databaseSettings.GetBoolean(prefix + "IsKeepEntity", false);
			checkBoxReverse.Checked = databaseSettings.GetBoolean(prefix + "IsReverse", false);
			checkBoxXReverse.Checked = databaseSettings.GetBoolean(prefix + "IsXReverse", false);
			checkBoxYReverse.Checked = databaseSettings.GetBoolean(prefix + "IsYReverse", false);
			settingNames = false;
			// The pending names were counted from the old box texts, so they are dropped.
			CancelUpdateBaseLineNames();
			SetEnableControl();
		}

		public virtual void UpdateParameters()
		{
			databaseSettings.SetValue(prefix + "RadioType", radioTypeComboBox.Selected);
			databaseSettings.SetValue(prefix + "BaseLineName", BaseLineName);
			databaseSettings.SetValue(prefix + "BaseLineXName", BaseLineXName);
			databaseSettings.SetValue(prefix + "BaseLineYName", BaseLineYName);
			databaseSettings.SetValue(prefix + "BaseLineAName", BaseLineAName);
			databaseSettings.SetValue(prefix + "AdditionInterval", AdditionInterval);
			databaseSettings.SetValue(prefix + "IsKeepEntity", IsKeepEntity);
			databaseSettings.SetValue(prefix + "IsReverse", IsReverse);
			databaseSettings.SetValue(prefix + "IsXReverse", IsXReverse);
			databaseSettings.SetValue(prefix + "IsYReverse", IsYReverse);
		}

		private string TakeName(ref string next, System.Windows.Forms.TextBox box)
		{
			// The box text is read only when nothing is pending, and the box keeps showing the
			// first name until a flush. With a box showing "X1", two calls return "X1" and then
			// "X2", leaving "X3" pending.
			string name = next ?? box.Text;
			next = GetNextName(name);
			return name;
		}

		private void SetName(System.Windows.Forms.TextBox box, string name)
		{
			// Without the flag the TextChanged handler would treat a flush as typing and clear the
			// very names being flushed.
			settingNames = true;
			box.Text = name;
			settingNames = false;
		}

		private static void CopyValues(ArchiBaseLineCreateNamePanel from, ArchiBaseLineCreateNamePanel to)
		{
			// Muting the target stops its own Control_Changed from copying back and raising the
			// events a second time.
			to.settingNames = true;
			to.radioTypeComboBox.Selected = from.radioTypeComboBox.Selected;
			to.textBoxName.Text = from.textBoxName.Text;
			to.textBoxXName.Text = from.textBoxXName.Text;
			to.textBoxYName.Text = from.textBoxYName.Text;
			to.textBoxAName.Text = from.textBoxAName.Text;
			to.textBoxAdditionInterval.ValueDouble = from.textBoxAdditionInterval.ValueDouble;
			to.checkBoxKeepEntity.Checked = from.checkBoxKeepEntity.Checked;
			to.checkBoxReverse.Checked = from.checkBoxReverse.Checked;
			to.checkBoxXReverse.Checked = from.checkBoxXReverse.Checked;
			to.checkBoxYReverse.Checked = from.checkBoxYReverse.Checked;
			to.IsUserChangedName = from.IsUserChangedName;
			to.settingNames = false;
			to.SetEnableControl();
		}

		/// <summary>Entity mode names lines X, Y and A; drawing names them by BaseLineName, arcs by the A name.</summary>
		private void SetEnableControl()
		{
			radioTypeComboBox.Enabled = !isAddOnlyMode;
			textBoxName.Enabled = !isEntityMode && !IsArcType;
			textBoxXName.Enabled = isEntityMode && !IsArcType;
			textBoxYName.Enabled = isEntityMode && !IsArcType;
			textBoxAName.Enabled = IsArcType;
			textBoxAdditionInterval.Enabled = IsAddition;
			checkBoxKeepEntity.Enabled = isEntityMode;
			checkBoxReverse.Enabled = !isEntityMode || IsArcType;
			checkBoxXReverse.Enabled = isEntityMode && !IsArcType;
			checkBoxYReverse.Enabled = isEntityMode && !IsArcType;
		}

		private void Control_Changed(object sender, EventArgs e)
		{
			if (settingNames)
				return;
			// A typed name replaces the counted names, so the pending ones are dropped and the
			// next call starts from the box.
			if (sender is System.Windows.Forms.TextBox)
			{
				IsUserChangedName = true;
				CancelUpdateBaseLineNames();
			}
			SetEnableControl();
			if (linkedPanel != null)
				CopyValues(this, linkedPanel);
			// A context panel raises the linked command panel's events with that panel as sender,
			// so the command panel's listeners also see context changes. A combo box change raises
			// RadioChanged, and any other change raises ParamChanged.
			ArchiBaseLineCreateNamePanel owner = linkedPanel ?? this;
			EventHandler handler = sender == radioTypeComboBox ? owner.RadioChanged : owner.ParamChanged;
			if (handler != null)
				handler(owner, e);
		}

		/// <summary>
		/// Places the five boxes from x 66 in steps of 63 and the check boxes after them in steps
		/// of 80, so the panel width is the final x. Entity mode lists only the straight and arc
		/// types, and add-only mode starts on index 2.
		/// </summary>
		private void InitializeComponent()
		{
			this.radioTypeComboBox = new FlatComboBox();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.textBoxXName = new System.Windows.Forms.TextBox();
			this.textBoxYName = new System.Windows.Forms.TextBox();
			this.textBoxAName = new System.Windows.Forms.TextBox();
			this.textBoxAdditionInterval = new ValueBox();
			this.checkBoxKeepEntity = new System.Windows.Forms.CheckBox();
			this.checkBoxReverse = new System.Windows.Forms.CheckBox();
			this.checkBoxXReverse = new System.Windows.Forms.CheckBox();
			this.checkBoxYReverse = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			this.radioTypeComboBox.DropDownStyle = FlatComboBox.DropDownStyleFlags.DropDownList;
			this.radioTypeComboBox.FlatStyle = false;
			this.radioTypeComboBox.ItemImageKeyArray = isEntityMode ? new string[] { "ArchiBaseLine", "ArchiBaseLineArc" } : new string[] { "ArchiBaseLine", "ArchiBaseLineArc", "ArchiBaseLineAdd" };
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Location = new System.Drawing.Point(3, 3);
			this.radioTypeComboBox.Size = new System.Drawing.Size(60, 22);
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = isAddOnlyMode ? 2 : 0;
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new EventHandler(this.Control_Changed);
			int x = 66;
			foreach (Control box in new Control[] { this.textBoxName, this.textBoxXName, this.textBoxYName, this.textBoxAName, this.textBoxAdditionInterval })
			{
				box.Location = new System.Drawing.Point(x, 3);
				box.Size = new System.Drawing.Size(60, 22);
				if (box != this.textBoxAdditionInterval)
					box.TextChanged += new EventHandler(this.Control_Changed);
				this.Controls.Add(box);
				x += 63;
			}
			this.textBoxAdditionInterval.ValueChanged += new EventHandler(this.Control_Changed);
			this.textBoxName.Name = "textBoxName";
			this.textBoxXName.Name = "textBoxXName";
			this.textBoxYName.Name = "textBoxYName";
			this.textBoxAName.Name = "textBoxAName";
			this.textBoxAdditionInterval.Name = "textBoxAdditionInterval";
			this.textBoxAdditionInterval.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.checkBoxKeepEntity.Text = "Keep";
			this.checkBoxReverse.Text = "Reverse";
			this.checkBoxXReverse.Text = "Reverse X";
			this.checkBoxYReverse.Text = "Reverse Y";
			foreach (System.Windows.Forms.CheckBox check in new System.Windows.Forms.CheckBox[] { this.checkBoxKeepEntity, this.checkBoxReverse, this.checkBoxXReverse, this.checkBoxYReverse })
			{
				check.AutoSize = true;
				check.Location = new System.Drawing.Point(x, 5);
				check.Name = "checkBox" + check.Text.Replace(" ", "");
				check.CheckedChanged += new EventHandler(this.Control_Changed);
				this.Controls.Add(check);
				x += 80;
			}
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.radioTypeComboBox);
			this.Name = "ArchiBaseLineCreateNamePanel";
			this.Size = new System.Drawing.Size(x, 28);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
