/*
 * Builds small dialogs in code: some name chart templates or numbering-list entries, and one edits
 * a unit-chart template's row settings. The name dialogs share a base that stacks labelled rows
 * downward through nextTop with AddRow. LayoutButtons then places OK and Cancel under the last row
 * and sizes the form, so subclasses must add every row before calling it. OK is disabled while the
 * trimmed name is empty. On an OK close, the subclass's IsUsedName check can show an error and
 * cancel the close.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// テンプレート名を入力するダイアログの共通部分です。名前が空、または、他のテンプレートと同じ名前の時は OK で閉じません。
	/// </summary>
	public abstract class ChartCreateTemplateNameDialogBase : Form
	{
		protected TextBox nameTextBox;
		protected Button okButton;
		protected Button cancelButton;
		/// <summary>
		/// Top of the next row in client coordinates. It starts at 12 and each AddRow moves it down
		/// 30, so after two rows it is 72.
		/// </summary>
		protected int nextTop = 12;

		protected ChartCreateTemplateNameDialogBase(string caption)
		{
			this.Text = caption;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(360, 110);
			// The buttons get only a size here; LayoutButtons positions them once the number of
			// rows is known.
			this.okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(80, 26) };
			this.cancelButton = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, Size = new Size(80, 26) };
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			// The name box is created here but placed by each subclass through AddRow, so the
			// subclass decides which row it takes.
			this.nameTextBox = new TextBox { Width = 230 };
			// Runs on every edit, so whitespace-only text such as two spaces disables OK just like
			// an empty box.
			this.nameTextBox.TextChanged += (sender, e) => this.okButton.Enabled = this.nameTextBox.Text.Trim().Length != 0;
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormClosing += this.NameDialog_FormClosing;
		}

		/// <summary>
		/// 見出し付きの入力欄を次の行に置きます。
		/// </summary>
		protected void AddRow(string headline, Control control)
		{
			// The label sits 3 pixels below the row top to line up with the control's text. Every
			// control starts at x = 116, just right of the 100-wide label.
			this.Controls.Add(new Label { Text = headline, Left = 12, Top = this.nextTop + 3, Width = 100 });
			control.Left = 116;
			control.Top = this.nextTop;
			this.Controls.Add(control);
			this.nextTop += 30;
		}

		/// <summary>
		/// 入力欄の下に OK とキャンセルを置き、ダイアログの高さを合わせます。
		/// </summary>
		protected void LayoutButtons()
		{
			// Both buttons are 80 wide and right-aligned. With the 360 client width, OK goes to x
			// = 180 and Cancel to x = 268, each 8 below the last row.
			this.okButton.Location = new Point(this.ClientSize.Width - 180, this.nextTop + 8);
			this.cancelButton.Location = new Point(this.ClientSize.Width - 92, this.nextTop + 8);
			// The height is the rows plus 44 for the button strip. For example, two rows leave
			// nextTop at 72, giving a client height of 116.
			this.ClientSize = new Size(this.ClientSize.Width, this.nextTop + 44);
			// Sets the starting state, since TextChanged has not fired for a box that is still
			// empty; later edits are tracked by the handler.
			this.okButton.Enabled = this.nameTextBox.Text.Trim().Length != 0;
			// Called last, so every control added through AddRow is already on the form when the
			// font is set up.
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		/// 入力されたテンプレート名(前後の空白を除く)
		/// </summary>
		public string TemplateName
		{
			// Trimmed here, so IsUsedName and callers see " a " as "a". The setter stores the
			// value exactly as given.
			get { return this.nameTextBox.Text.Trim(); }
			set { this.nameTextBox.Text = value; }
		}

		/// <summary>
		/// 他のテンプレートがその名前を使っているか
		/// </summary>
		protected abstract bool IsUsedName(string name);

		/// <summary>
		/// Only an OK close is checked, so Cancel and Escape always close the dialog.
		/// </summary>
		private void NameDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.DialogResult != DialogResult.OK)
			{
				return;
			}
			if (this.IsUsedName(this.TemplateName))
			{
				ValleLia.Application.MessageBox.ShowError("同じ名前のテンプレートがあります。", this.Text);
				// Cancelling the close keeps the dialog open with the entered name, so it can be
				// changed and OK pressed again.
				e.Cancel = true;
			}
		}
	}

	/// <summary>
	/// 既存のテンプレートを元にテンプレートを新規作成するダイアログです。
	/// </summary>
	public class ChartCreateTemplateCreateNewDialog : ChartCreateTemplateNameDialogBase
	{
		private readonly ComboBox baseTemplateComboBox;
		/// <summary>
		/// The full list the new name is checked against, including the template chosen as the
		/// base, so a copy can never take its base's name.
		/// </summary>
		private readonly FabricateTemplateInfos templateInfos;

		public ChartCreateTemplateCreateNewDialog(FabricateTemplateInfos templateInfos) : base("テンプレートの新規作成")
		{
			this.templateInfos = templateInfos;
			this.baseTemplateComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 230 };
			// Each entry is the info object itself, so the list shows its ToString text and
			// BaseTemplateInfo hands back the same instance.
			foreach (FabricateTemplateInfo info in templateInfos)
			{
				this.baseTemplateComboBox.Items.Add(info);
			}
			// The base row is added first, so it sits at top 12 and the name row at 42.
			this.AddRow("元のテンプレート", this.baseTemplateComboBox);
			this.AddRow("テンプレート名", this.nameTextBox);
			this.LayoutButtons();
		}

		/// <summary>
		/// 元にするテンプレート
		/// </summary>
		public FabricateTemplateInfo BaseTemplateInfo
		{
			// The as cast gives null while nothing is selected, which a DropDownList allows until
			// a value is assigned.
			get { return this.baseTemplateComboBox.SelectedItem as FabricateTemplateInfo; }
			set { this.baseTemplateComboBox.SelectedItem = value; }
		}

		protected override bool IsUsedName(string name)
		{
			foreach (FabricateTemplateInfo info in this.templateInfos)
			{
				// The names are compared exactly, so "Abc" and "abc" count as different names.
				if (info.Name == name)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// ユーザーテンプレートの名前を変更するダイアログです。
	/// </summary>
	public class ChartCreateTemplateChangeNameDialog : ChartCreateTemplateNameDialogBase
	{
		/// <summary>
		/// Must hold every name but the one being renamed; otherwise keeping the current name would
		/// be refused as a duplicate.
		/// </summary>
		private readonly StringCollection otherNames;

		/// <param name="otherNames">変更するテンプレート以外のテンプレート名</param>
		public ChartCreateTemplateChangeNameDialog(StringCollection otherNames) : base("テンプレート名の変更")
		{
			this.otherNames = otherNames;
			this.AddRow("テンプレート名", this.nameTextBox);
			this.LayoutButtons();
		}

		protected override bool IsUsedName(string name)
		{
			return this.otherNames.Contains(name);
		}
	}

	/// <summary>
	/// ユニット図テンプレートの詳細(ブロック図の最大行数、1行の高さ)を設定するダイアログです。
	/// </summary>
	public class ChartCreateTemplateDetailDialog : Form
	{
		private readonly NumericUpDown blockRowCountUpDown;
		private readonly NumericUpDown rowHeightUpDown;

		public ChartCreateTemplateDetailDialog(FabricateTemplateCommandType commandType)
		{
			this.Text = "テンプレートの詳細";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(300, 116);
			// 0 rows means the block is not split into rows.
			this.blockRowCountUpDown = new NumericUpDown { Left = 160, Top = 12, Width = 120, Minimum = 0, Maximum = 1000 };
			// The row height keeps one decimal place and steps by 0.5 within 0.1 to 1000.
			this.rowHeightUpDown = new NumericUpDown { Left = 160, Top = 42, Width = 120, Minimum = 0.1m, Maximum = 1000m, DecimalPlaces = 1, Increment = 0.5m };
			this.Controls.Add(new Label { Text = "ブロック図の最大行数", Left = 12, Top = 15, Width = 145 });
			this.Controls.Add(this.blockRowCountUpDown);
			this.Controls.Add(new Label { Text = "１行の高さ", Left = 12, Top = 45, Width = 145 });
			this.Controls.Add(this.rowHeightUpDown);
			Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(112, 80), Size = new Size(80, 26) };
			Button cancelButton = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, Location = new Point(200, 80), Size = new Size(80, 26) };
			this.Controls.Add(okButton);
			this.Controls.Add(cancelButton);
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		/// ブロック図の最大行数
		/// </summary>
		public int UnitChartBlockRowCount
		{
			get { return (int)this.blockRowCountUpDown.Value; }
			// Clamps before assigning, because NumericUpDown throws on values outside its range.
			// For example, 1500 becomes 1000 and -3 becomes 0.
			set { this.blockRowCountUpDown.Value = System.Math.Max(this.blockRowCountUpDown.Minimum, System.Math.Min(this.blockRowCountUpDown.Maximum, value)); }
		}

		/// <summary>
		/// １行の高さ
		/// </summary>
		public double UnitChartRowHeight
		{
			get { return (double)this.rowHeightUpDown.Value; }
			// The double is converted to decimal and then clamped, so 0.05 becomes 0.1 and 2000
			// becomes 1000.
			set { this.rowHeightUpDown.Value = System.Math.Max(this.rowHeightUpDown.Minimum, System.Math.Min(this.rowHeightUpDown.Maximum, (decimal)value)); }
		}
	}

	/// <summary>
	/// 番号リストの名前(ユニット番号では名前と番号)を変更するダイアログです。他の名前と同じ時は OK で閉じません。
	/// </summary>
	public class NumberingListEditNameDialog : ChartCreateTemplateNameDialogBase
	{
		private readonly System.Collections.Generic.List<NumberingKey> otherKeys;
		private readonly bool isUnit;
		/// <summary>
		/// Created for every dialog but placed on the form only when isUnit is true.
		/// </summary>
		private readonly TextBox numberTextBox = new TextBox { Width = 80 };

		/// <param name="otherKeys">他の名前(ユニット番号以外は番号0)</param>
		/// <param name="isUnit">ユニット番号の名前か(番号も編集します)</param>
		public NumberingListEditNameDialog(System.Collections.Generic.List<NumberingKey> otherKeys, bool isUnit) : base("名前の変更")
		{
			this.otherKeys = otherKeys;
			this.isUnit = isUnit;
			this.AddRow("名前", this.nameTextBox);
			// The number row goes under the name row, so LayoutButtons makes the unit dialog 30
			// taller.
			if (isUnit)
			{
				this.AddRow("番号", this.numberTextBox);
			}
			this.LayoutButtons();
		}

		/// <summary>
		/// 名前
		/// </summary>
		public string EditName
		{
			get { return this.TemplateName; }
			set { this.TemplateName = value; }
		}

		/// <summary>
		/// 番号(ユニット番号のみ)
		/// </summary>
		public string EditNumber
		{
			get { return this.numberTextBox.Text.Trim(); }
			set { this.numberTextBox.Text = value; }
		}

		protected override bool IsUsedName(string name)
		{
			// With isUnit, name "A" and number "3" clash only with a key holding both "A" and 3,
			// so "A" with 4 is allowed. Without isUnit, any key named "A" clashes.
			int number = this.isUnit ? ValleLia.Math.StringConvert.ToInt32(this.EditNumber) : 0;
			return this.otherKeys.Exists(key => key.Name == name && (!this.isUnit || key.Number == number));
		}
	}
}
