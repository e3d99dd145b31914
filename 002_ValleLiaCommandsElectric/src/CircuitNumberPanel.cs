/*
 * Holds the values the circuit number command writes, and tracks which of them the user has really
 * set. Values come in four ways: AcquireParameters reloads the last saved set, the
 * CircuitNumberInfo setter takes a spuit pick, InitContextPanel copies another panel, and the user
 * types or picks. Every setter raises SetValueByProgram and then puts back its earlier value, so
 * nested setters inside a bulk load stay quiet; only user edits flip a valid flag and raise
 * ParamChanged. The two check boxes are saved as soon as the user toggles them, but the six values
 * are saved only when UpdateParameters is called.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 回路番号パネル: the board name, circuit type, circuit number and three subscripts that the
	/// CircuitNumber command writes to the chosen entities. A field is written only while it is valid:
	/// set from values the targets share, or edited by the user (ValidXxx). The board name is written
	/// only with "Change board name" checked. Edits raise ParamChanged unless SetValueByProgram is set.
	/// </summary>
	public class CircuitNumberPanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// Application parameter keys for the two check boxes. The constructor reads them and the
		/// CheckedChanged handlers write them.
		/// </summary>
		private const string ChangeBoardNameKey = "Cmd.Electric.CircuitNumber.ChangeBoardName";
		private const string ChangeSameCircuitNumberKey = "Cmd.Electric.CircuitNumber.ChangeSameCircuitNumber";
		/// <summary>
		/// Prefix for the six saved values; the field name is appended to it, for example ValuesKey
		/// + "BoardName".
		/// </summary>
		private const string ValuesKey = "Cmd.Electric.CircuitNumber.";
		/// <summary>
		/// Most names the history keeps; adding a 21st name drops the oldest.
		/// </summary>
		private const int HistoryCount = 20;

		// The circuit numbers entered with Enter, newest first, kept while the program runs.
		private static readonly List<string> circuitNumberNameHistory = new List<string>();

		private readonly Command command;
		/// <summary>
		/// Circuit type names read from the document settings under the prefix
		/// "ElectricCircuitTypeSetting."; they label the items of the circuit type list.
		/// </summary>
		private readonly ElectricCircuitTypeSetting circuitTypeSetting;
		private CheckBox changeBoardNameCheckBox;
		private ComboBox boardNameComboBox;
		private ComboBox circuitTypeComboBox;
		private ComboBox circuitNumberNameComboBox;
		private TextBox subScriptTextBox;
		private TextBox subScript2TextBox;
		private TextBox subScript3TextBox;
		private CheckBox changeSameCircuitNumberCheckBox;
		private ValleLia.Forms.Controls.FlatButton spuitButton;

		public event EventHandler ParamChanged;
		public event EventHandler ChangeSameCircuitNumberChanged;
		public event EventHandler SpuitClicked;

		public CircuitNumberPanel(Command command)
		{
			try
			{
				this.command = command;
				this.circuitTypeSetting = new ElectricCircuitTypeSetting(ValleLia.Application.ValueLists["ExtendedDecoration"]);
				this.circuitTypeSetting.Load(command.DocumentSettings, "ElectricCircuitTypeSetting.");
				this.InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				// Every member of the enum gets an item, so Empty is also a choice in the list.
				foreach (ElectricCircuitType type in Enum.GetValues(typeof(ElectricCircuitType)))
				{
					this.circuitTypeComboBox.Items.Add(new CircuitTypeItem(type, this.circuitTypeSetting.get_Name(type)));
				}
				// The shared history is copied once here. Names that other panels add later show
				// up only after this panel's own AddCircuiteNumberNameHistory rebuilds the list.
				this.circuitNumberNameComboBox.Items.AddRange(circuitNumberNameHistory.ToArray());
				this.changeBoardNameCheckBox.Checked = ValleLia.Application.Parameters.GetBoolean(ChangeBoardNameKey, false);
				this.changeSameCircuitNumberCheckBox.Checked = ValleLia.Application.Parameters.GetBoolean(ChangeSameCircuitNumberKey, false);
				// Set directly because CheckedChanged, whose handler also sets Enabled, does not
				// fire when the stored value is the default false.
				this.boardNameComboBox.Enabled = this.changeBoardNameCheckBox.Checked;
				// All fields start blank and valid: the command writes the blank values until the
				// targets' own values are read in.
				this.ValidBoardName = true;
				this.ValidCircuitType = true;
				this.ValidCircuitNumberName = true;
				this.ValidCircuitNumberSubScript = true;
				this.ValidCircuitNumberSubScript2 = true;
				this.ValidCircuitNumberSubScript3 = true;
			}
			catch
			{
				this.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Item of the circuit type list: keeps the enum value and shows the configured name, or
		/// the enum name when that name is null or empty.
		/// </summary>
		private class CircuitTypeItem
		{
			public readonly ElectricCircuitType Type;
			private readonly string name;
			public CircuitTypeItem(ElectricCircuitType type, string name) { this.Type = type; this.name = string.IsNullOrEmpty(name) ? type.ToString() : name; }
			public override string ToString() { return this.name; }
		}

		/// <summary>While true, setting the values raises no ParamChanged and leaves the valid flags alone.</summary>
		public bool SetValueByProgram { get; set; }

		/// <summary>
		/// The panel sets these flags to true on a user edit or a spuit pick, and copies them in
		/// InitContextPanel; it never sets one to false itself.
		/// </summary>
		public bool ValidBoardName { get; set; }
		public bool ValidCircuitType { get; set; }
		public bool ValidCircuitNumberName { get; set; }
		public bool ValidCircuitNumberSubScript { get; set; }
		public bool ValidCircuitNumberSubScript2 { get; set; }
		public bool ValidCircuitNumberSubScript3 { get; set; }

		public bool IsChangeBoardName { get { return this.changeBoardNameCheckBox.Checked; } }
		public bool IsChangeSameCircuitNumber { get { return this.changeSameCircuitNumberCheckBox.Checked; } }

		public List<string> BoardNameList
		{
			set
			{
				// The shown text is read before the items are replaced and written back
				// afterwards, so replacing the list keeps it. A null list leaves the list empty.
				string text = this.boardNameComboBox.Text;
				this.boardNameComboBox.Items.Clear();
				if (value != null)
				{
					this.boardNameComboBox.Items.AddRange(value.ToArray());
				}
				this.boardNameComboBox.Text = text;
			}
		}

		public string BoardName
		{
			get { return this.boardNameComboBox.Text; }
			set { this.SetText(this.boardNameComboBox, value); }
		}

		public ElectricCircuitType CircuitType
		{
			get
			{
				CircuitTypeItem item = this.circuitTypeComboBox.SelectedItem as CircuitTypeItem;
				// With nothing selected the getter gives Empty.
				return item != null ? item.Type : ElectricCircuitType.Empty;
			}
			set
			{
				// The earlier flag is put back afterwards rather than cleared. This way a call
				// made inside a bulk load such as CircuitNumberInfo does not end that load's quiet
				// mode early.
				bool byProgram = this.SetValueByProgram;
				this.SetValueByProgram = true;
				// Clearing the selection first means a value with no matching item leaves nothing
				// selected, and the getter then reads Empty.
				this.circuitTypeComboBox.SelectedIndex = -1;
				foreach (CircuitTypeItem item in this.circuitTypeComboBox.Items)
				{
					if (item.Type == value)
					{
						this.circuitTypeComboBox.SelectedItem = item;
					}
				}
				this.SetValueByProgram = byProgram;
			}
		}

		public string CircuitNumberName
		{
			get { return this.circuitNumberNameComboBox.Text; }
			set { this.SetText(this.circuitNumberNameComboBox, value); }
		}

		public string CircuitNumberSubScript
		{
			get { return this.subScriptTextBox.Text; }
			set { this.SetText(this.subScriptTextBox, value); }
		}

		public string CircuitNumberSubScript2
		{
			get { return this.subScript2TextBox.Text; }
			set { this.SetText(this.subScript2TextBox, value); }
		}

		public string CircuitNumberSubScript3
		{
			get { return this.subScript3TextBox.Text; }
			set { this.SetText(this.subScript3TextBox, value); }
		}

		/// <summary>All six values at once (the spuit's pick): every field becomes valid, and ParamChanged is raised once.</summary>
		public ElectricCircuitNumberInfoEx CircuitNumberInfo
		{
			set
			{
				// value must not be null. The six fields are set quietly, then every flag becomes
				// true and a single ParamChanged goes out instead of one per field.
				bool byProgram = this.SetValueByProgram;
				this.SetValueByProgram = true;
				this.BoardName = value.ParentBoardName;
				this.CircuitType = value.CircuitType;
				this.CircuitNumberName = value.CircuitNumberName;
				this.CircuitNumberSubScript = value.CircuitNumberSubScript;
				this.CircuitNumberSubScript2 = value.CircuitNumberSubScript2;
				this.CircuitNumberSubScript3 = value.CircuitNumberSubScript3;
				this.SetValueByProgram = byProgram;
				this.ValidBoardName = true;
				this.ValidCircuitType = true;
				this.ValidCircuitNumberName = true;
				this.ValidCircuitNumberSubScript = true;
				this.ValidCircuitNumberSubScript2 = true;
				this.ValidCircuitNumberSubScript3 = true;
				this.OnParamChanged();
			}
		}

		public bool FlatButtonSpuitChecked
		{
			get { return this.spuitButton.Checked; }
			set { this.spuitButton.Checked = value; }
		}

		/// <summary>Puts the entered circuit number at the top of the history of this and later panels.</summary>
		public void AddCircuiteNumberNameHistory()
		{
			string name = this.CircuitNumberName;
			// Empty or null names are not recorded.
			if (string.IsNullOrEmpty(name))
			{
				return;
			}
			// Moves an existing name to the front instead of listing it twice. For example, with
			// history B, A and the name A, the list becomes A, B.
			circuitNumberNameHistory.Remove(name);
			circuitNumberNameHistory.Insert(0, name);
			// A single insert can push the count over the limit by only one, so removing index 20
			// brings it back to 20.
			if (circuitNumberNameHistory.Count > HistoryCount)
			{
				circuitNumberNameHistory.RemoveAt(HistoryCount);
			}
			bool byProgram = this.SetValueByProgram;
			this.SetValueByProgram = true;
			// Rebuilding the items can change the combo text, so the name is written back quietly.
			// This keeps it shown without another ParamChanged.
			this.circuitNumberNameComboBox.Items.Clear();
			this.circuitNumberNameComboBox.Items.AddRange(circuitNumberNameHistory.ToArray());
			this.circuitNumberNameComboBox.Text = name;
			this.SetValueByProgram = byProgram;
		}

		/// <summary>The values last entered, as the command bar shows them again.</summary>
		public virtual void AcquireParameters()
		{
			ValleLia.Tools.SettingsProvider parameters = ValleLia.Application.Parameters;
			bool byProgram = this.SetValueByProgram;
			// Loaded values neither mark fields valid nor raise ParamChanged; the valid flags keep
			// whatever they held.
			this.SetValueByProgram = true;
			this.BoardName = parameters.GetString(ValuesKey + "BoardName", "");
			ElectricCircuitType type;
			// A missing or unreadable stored type gives Empty. UpdateParameters stores the enum
			// name, which TryParse reads back.
			this.CircuitType = Enum.TryParse(parameters.GetString(ValuesKey + "CircuitType", ""), out type) ? type : ElectricCircuitType.Empty;
			this.CircuitNumberName = parameters.GetString(ValuesKey + "CircuitNumberName", "");
			this.CircuitNumberSubScript = parameters.GetString(ValuesKey + "CircuitNumberSubScript", "");
			this.CircuitNumberSubScript2 = parameters.GetString(ValuesKey + "CircuitNumberSubScript2", "");
			this.CircuitNumberSubScript3 = parameters.GetString(ValuesKey + "CircuitNumberSubScript3", "");
			this.SetValueByProgram = byProgram;
		}

		public virtual void UpdateParameters()
		{
			// Writes the shown values whatever their valid flags are, under the same keys that
			// AcquireParameters reads.
			ValleLia.Tools.SettingsProvider parameters = ValleLia.Application.Parameters;
			parameters.set_String(ValuesKey + "BoardName", this.BoardName);
			parameters.set_String(ValuesKey + "CircuitType", this.CircuitType.ToString());
			parameters.set_String(ValuesKey + "CircuitNumberName", this.CircuitNumberName);
			parameters.set_String(ValuesKey + "CircuitNumberSubScript", this.CircuitNumberSubScript);
			parameters.set_String(ValuesKey + "CircuitNumberSubScript2", this.CircuitNumberSubScript2);
			parameters.set_String(ValuesKey + "CircuitNumberSubScript3", this.CircuitNumberSubScript3);
		}

		/// <summary>The context form's copy: the main panel's values, lists and valid flags.</summary>
		public void InitContextPanel(CircuitNumberPanel panel)
		{
			// The flag is cleared at the end rather than restored, so after the copy this panel
			// reports user edits. The board names are appended to whatever the list already holds.
			this.SetValueByProgram = true;
			foreach (object item in panel.boardNameComboBox.Items)
			{
				this.boardNameComboBox.Items.Add(item);
			}
			// Copying the board name check runs its handler. The handler still updates Enabled
			// before the flag stops the save and the event.
			this.changeBoardNameCheckBox.Checked = panel.changeBoardNameCheckBox.Checked;
			this.changeSameCircuitNumberCheckBox.Checked = panel.changeSameCircuitNumberCheckBox.Checked;
			this.BoardName = panel.BoardName;
			this.CircuitType = panel.CircuitType;
			this.CircuitNumberName = panel.CircuitNumberName;
			this.CircuitNumberSubScript = panel.CircuitNumberSubScript;
			this.CircuitNumberSubScript2 = panel.CircuitNumberSubScript2;
			this.CircuitNumberSubScript3 = panel.CircuitNumberSubScript3;
			// Flags are copied after the values because the quiet value setters leave the flags
			// alone.
			this.ValidBoardName = panel.ValidBoardName;
			this.ValidCircuitType = panel.ValidCircuitType;
			this.ValidCircuitNumberName = panel.ValidCircuitNumberName;
			this.ValidCircuitNumberSubScript = panel.ValidCircuitNumberSubScript;
			this.ValidCircuitNumberSubScript2 = panel.ValidCircuitNumberSubScript2;
			this.ValidCircuitNumberSubScript3 = panel.ValidCircuitNumberSubScript3;
			this.FlatButtonSpuitChecked = panel.FlatButtonSpuitChecked;
			this.SetValueByProgram = false;
		}

		private void SetText(Control control, string value)
		{
			bool byProgram = this.SetValueByProgram;
			this.SetValueByProgram = true;
			// Null is shown as an empty string. The change events fire while the flag is raised,
			// so OnFieldChanged ignores them.
			control.Text = value ?? "";
			this.SetValueByProgram = byProgram;
		}

		private void OnParamChanged()
		{
			if (this.ParamChanged != null)
			{
				this.ParamChanged(this, EventArgs.Empty);
			}
		}

		// A user edit makes the field valid and is handed to the command.
		private void OnFieldChanged(Action setValid)
		{
			// setValid picks which flag the edit makes valid; writes made by the program stop
			// here.
			if (this.SetValueByProgram)
			{
				return;
			}
			setValid();
			this.OnParamChanged();
		}

		private void ChangeBoardNameCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Enabled follows the check box before the flag check, so program changes update it
			// too.
			this.boardNameComboBox.Enabled = this.changeBoardNameCheckBox.Checked;
			if (this.SetValueByProgram)
			{
				return;
			}
			ValleLia.Application.Parameters.set_Boolean(ChangeBoardNameKey, this.changeBoardNameCheckBox.Checked);
			this.OnParamChanged();
		}

		private void ChangeSameCircuitNumberCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (this.SetValueByProgram)
			{
				return;
			}
			// This check box raises its own event, not ParamChanged.
			ValleLia.Application.Parameters.set_Boolean(ChangeSameCircuitNumberKey, this.changeSameCircuitNumberCheckBox.Checked);
			if (this.ChangeSameCircuitNumberChanged != null)
			{
				this.ChangeSameCircuitNumberChanged(this, EventArgs.Empty);
			}
		}

		private void SpuitButton_ButtonClick(object sender, EventArgs e)
		{
			if (this.SpuitClicked != null)
			{
				this.SpuitClicked(this, EventArgs.Empty);
			}
		}

		private Label AddLabel(string text, int y)
		{
			Label label = new Label();
			label.Text = text;
			// The label sits 3 px lower than its row so its text lines up with the 22 px input
			// placed at y.
			label.SetBounds(4, y + 3, 100, 18);
			this.Controls.Add(label);
			return label;
		}

		/// <summary>
		/// Rows are 26 px apart, starting at y 28, and the three subscript boxes share one row. The
		/// circuit type list is a drop-down list, so only its items can be chosen. Each input's
		/// change event goes to OnFieldChanged together with the flag it makes valid.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.changeBoardNameCheckBox = new CheckBox();
			this.changeBoardNameCheckBox.Text = "Change board name";
			this.changeBoardNameCheckBox.SetBounds(4, 4, 200, 22);
			this.changeBoardNameCheckBox.CheckedChanged += this.ChangeBoardNameCheckBox_CheckedChanged;
			this.AddLabel("Board name", 28);
			this.boardNameComboBox = new ComboBox();
			this.boardNameComboBox.SetBounds(108, 28, 120, 22);
			this.boardNameComboBox.TextChanged += (s, e) => this.OnFieldChanged(() => this.ValidBoardName = true);
			this.AddLabel("Circuit type", 54);
			this.circuitTypeComboBox = new ComboBox();
			this.circuitTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.circuitTypeComboBox.SetBounds(108, 54, 120, 22);
			this.circuitTypeComboBox.SelectedIndexChanged += (s, e) => this.OnFieldChanged(() => this.ValidCircuitType = true);
			this.AddLabel("Circuit number", 80);
			this.circuitNumberNameComboBox = new ComboBox();
			this.circuitNumberNameComboBox.SetBounds(108, 80, 120, 22);
			this.circuitNumberNameComboBox.TextChanged += (s, e) => this.OnFieldChanged(() => this.ValidCircuitNumberName = true);
			this.AddLabel("Subscript", 106);
			this.subScriptTextBox = new TextBox();
			this.subScriptTextBox.SetBounds(108, 106, 38, 22);
			this.subScriptTextBox.TextChanged += (s, e) => this.OnFieldChanged(() => this.ValidCircuitNumberSubScript = true);
			this.subScript2TextBox = new TextBox();
			this.subScript2TextBox.SetBounds(149, 106, 38, 22);
			this.subScript2TextBox.TextChanged += (s, e) => this.OnFieldChanged(() => this.ValidCircuitNumberSubScript2 = true);
			this.subScript3TextBox = new TextBox();
			this.subScript3TextBox.SetBounds(190, 106, 38, 22);
			this.subScript3TextBox.TextChanged += (s, e) => this.OnFieldChanged(() => this.ValidCircuitNumberSubScript3 = true);
			this.changeSameCircuitNumberCheckBox = new CheckBox();
			this.changeSameCircuitNumberCheckBox.Text = "Change the same circuit number";
			this.changeSameCircuitNumberCheckBox.SetBounds(4, 132, 224, 22);
			this.changeSameCircuitNumberCheckBox.CheckedChanged += this.ChangeSameCircuitNumberCheckBox_CheckedChanged;
			this.spuitButton = new ValleLia.Forms.Controls.FlatButton();
			this.spuitButton.ButtonImageKey = "Spuit";
			this.spuitButton.ShowImage = true;
			this.spuitButton.ShowText = false;
			this.spuitButton.SetBounds(206, 2, 24, 24);
			this.spuitButton.ButtonClick += this.SpuitButton_ButtonClick;
			this.Controls.AddRange(new Control[] { this.changeBoardNameCheckBox, this.boardNameComboBox, this.circuitTypeComboBox, this.circuitNumberNameComboBox,
				this.subScriptTextBox, this.subScript2TextBox, this.subScript3TextBox, this.changeSameCircuitNumberCheckBox, this.spuitButton });
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Size = new Size(232, 158);
			this.Text = "Circuit number";
			this.ResumeLayout(false);
		}
	}
}
