/*
 * Edits the parts of a sequential custom-property number: number type, starting number, prefix and
 * suffix. The prefix and suffix combo boxes keep most-recent-first histories of up to HistoryCount
 * entries in Parameters. The constructor loads the stored values before it attaches the change
 * handlers, so loading raises no events. GetNextNumberText advances a number within the range of
 * its type, and UpdateHistories saves everything when the entry is confirmed. A context copy sends
 * each edit back to the source panel, whose own handlers then raise the source's events.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// カスタムプロパティの連番の番号パネル: 番号の種類 (数字/英大文字/英小文字)、開始番号、
	/// 前に付ける文字と後に付ける文字。番号の種類と、付けた文字の履歴は Parameters に残す。
	/// </summary>
	public class CustomPropertyNumberPanel : UserControl, ICommandChildPanel
	{
		private const string KEY = "CmdPanel.Drawing.CustomPropertyNumberPanel.";
		/// <summary>
		/// Upper limit on history entries, applied both when histories are loaded and when they are
		/// saved.
		/// </summary>
		private const int HistoryCount = 10;

		/// <summary>番号の種類 (NumberType の値)</summary>
		public const string TypeNumber = "Number";
		public const string TypeUpperAlphabet = "UpperAlphabet";
		public const string TypeLowerAlphabet = "LowerAlphabet";
		/// <summary>
		/// typeValues and typeNames are parallel: the combo shows typeNames, and its SelectedIndex
		/// indexes typeValues, so both arrays must keep the same order.
		/// </summary>
		private static readonly string[] typeValues = { TypeNumber, TypeUpperAlphabet, TypeLowerAlphabet };
		private static readonly string[] typeNames = { "数字 (1, 2, 3...)", "英大文字 (A, B, C...)", "英小文字 (a, b, c...)" };

		private System.Windows.Forms.ComboBox comboBoxNumberType;
		private System.Windows.Forms.ComboBox comboBoxPrefix;
		private System.Windows.Forms.TextBox textBoxNumber;
		private System.Windows.Forms.ComboBox comboBoxSuffix;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// 設定されているとき (コンテキストの写し)、変更はこのパネルに書き戻され、イベントは起きない
		/// </summary>
		private CustomPropertyNumberPanel contextRibbon;

		/// <summary>開始番号が変わった</summary>
		public event EventHandler NumberChanged;
		/// <summary>番号の種類が変わった</summary>
		public event EventHandler NumberTypeChanged;
		/// <summary>前に付ける文字が変わった</summary>
		public event EventHandler PrefixChanged;
		/// <summary>後に付ける文字が変わった</summary>
		public event EventHandler SuffixChanged;

		public CustomPropertyNumberPanel()
		{
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			this.Text = "番号";
			this.comboBoxNumberType.Items.AddRange(typeNames);
			var parameters = ValleLia.Application.Parameters;
			// A stored type that is not in typeValues gives −1, which falls back to index 0
			// (Number).
			int typeIndex = Array.IndexOf(typeValues, parameters.GetString(KEY + "NumberType", TypeNumber));
			this.comboBoxNumberType.SelectedIndex = typeIndex < 0 ? 0 : typeIndex;
			this.textBoxNumber.Text = parameters.GetString(KEY + "Number", "1");
			LoadHistory(this.comboBoxPrefix, "Prefix");
			LoadHistory(this.comboBoxSuffix, "Suffix");
			// Handlers are attached only after the initial values are set, so loading fires none
			// of the change events.
			this.comboBoxNumberType.SelectedIndexChanged += new EventHandler(this.comboBoxNumberType_SelectedIndexChanged);
			this.textBoxNumber.TextChanged += new EventHandler(this.textBoxNumber_TextChanged);
			this.comboBoxPrefix.TextChanged += new EventHandler(this.comboBoxPrefix_TextChanged);
			this.comboBoxSuffix.TextChanged += new EventHandler(this.comboBoxSuffix_TextChanged);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.comboBoxNumberType = new System.Windows.Forms.ComboBox();
			this.comboBoxPrefix = new System.Windows.Forms.ComboBox();
			this.textBoxNumber = new System.Windows.Forms.TextBox();
			this.comboBoxSuffix = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			this.comboBoxNumberType.DropDownStyle = ComboBoxStyle.DropDownList;
			int y = 6;
			AddRow("種類", this.comboBoxNumberType, "comboBoxNumberType", ref y);
			AddRow("前に付ける文字", this.comboBoxPrefix, "comboBoxPrefix", ref y);
			AddRow("開始番号", this.textBoxNumber, "textBoxNumber", ref y);
			AddRow("後に付ける文字", this.comboBoxSuffix, "comboBoxSuffix", ref y);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Name = "CustomPropertyNumberPanel";
			this.Size = new System.Drawing.Size(220, y + 4);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Each row is 26 pixels tall, and y is advanced for the next row: four rows starting at 6
		/// end at 110, which gives a panel height of 114.
		/// </summary>
		private void AddRow(string label, Control control, string name, ref int y)
		{
			System.Windows.Forms.Label text = new System.Windows.Forms.Label();
			text.AutoSize = true;
			text.Location = new System.Drawing.Point(6, y + 3);
			text.Text = label;
			control.Location = new System.Drawing.Point(100, y);
			control.Name = name;
			control.Size = new System.Drawing.Size(112, 21);
			this.Controls.Add(text);
			this.Controls.Add(control);
			y += 26;
		}

		/// <summary>番号の種類 (TypeNumber, TypeUpperAlphabet, TypeLowerAlphabet)</summary>
		public string NumberType
		{
			// Max guards against SelectedIndex −1, which would otherwise index outside the array.
			get { return typeValues[System.Math.Max(0, this.comboBoxNumberType.SelectedIndex)]; }
			set
			{
				int index = Array.IndexOf(typeValues, value);
				this.comboBoxNumberType.SelectedIndex = index < 0 ? 0 : index;
			}
		}

		/// <summary>開始番号 (次に付ける番号)</summary>
		public string Number
		{
			get { return this.textBoxNumber.Text; }
			set { this.textBoxNumber.Text = value; }
		}

		/// <summary>番号の前に付ける文字</summary>
		public string NumberPrefix
		{
			get { return this.comboBoxPrefix.Text; }
			set { this.comboBoxPrefix.Text = value; }
		}

		/// <summary>番号の後に付ける文字</summary>
		public string NumberSuffix
		{
			get { return this.comboBoxSuffix.Text; }
			set { this.comboBoxSuffix.Text = value; }
		}

		/// <summary>
		/// 番号が種類に合っていれば true: 数字は 0-9 だけ、英大文字は A-Z だけ、英小文字は a-z だけ (空は不可)
		/// </summary>
		public bool IsFormatType(string number, string numberType)
		{
			// The range check compares character codes; for example, "12a" fails for Number and
			// "AB" passes for UpperAlphabet.
			if (string.IsNullOrEmpty(number))
			{
				return false;
			}
			char first, last;
			GetRange(numberType, out first, out last);
			foreach (char c in number)
			{
				if (c < first || c > last)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 次の番号: 数字は桁数を保って 1 足す ("009" → "010")、英字は繰り上がる ("Z" → "AA", "AZ" → "BA")。
		/// 種類に合わない番号はそのまま返す
		/// </summary>
		public string GetNextNumberText(string numberType, string number)
		{
			// A number that does not fit its type is returned unchanged, so "A1" with
			// UpperAlphabet stays "A1".
			if (!IsFormatType(number, numberType))
			{
				return number;
			}
			char first, last;
			GetRange(numberType, out first, out last);
			StringBuilder text = new StringBuilder(number);
			int i = text.Length - 1;
			// Walks from the last character to the first: a character below the top of its range
			// is raised by one and the walk stops; a character at the top is reset to the bottom
			// and the carry moves left. "199" becomes "200", and "AZ" becomes "BA".
			while (i >= 0)
			{
				if (text[i] < last)
				{
					text[i] = (char)(text[i] + 1);
					return text.ToString();
				}
				text[i] = first;
				--i;
			}
			// すべての桁が繰り上がった: 数字は先頭に 1、英字は先頭に A (a) を足す
			text.Insert(0, numberType == TypeNumber ? '1' : first);
			return text.ToString();
		}

		/// <summary>
		/// Any type other than the two alphabets, including null or an unknown string, gets the
		/// digit range.
		/// </summary>
		private static void GetRange(string numberType, out char first, out char last)
		{
			if (numberType == TypeUpperAlphabet)
			{
				first = 'A';
				last = 'Z';
			}
			else if (numberType == TypeLowerAlphabet)
			{
				first = 'a';
				last = 'z';
			}
			else
			{
				first = '0';
				last = '9';
			}
		}

		/// <summary>
		/// 確定したときに、種類と番号を残し、前後に付けた文字を履歴の先頭に入れる
		/// </summary>
		public void UpdateHistories()
		{
			var parameters = ValleLia.Application.Parameters;
			// The type and number are stored as plain strings; the constructor reads the same keys
			// back.
			parameters.set_String(KEY + "NumberType", this.NumberType);
			parameters.set_String(KEY + "Number", this.Number);
			UpdateHistory(this.comboBoxPrefix, "Prefix");
			UpdateHistory(this.comboBoxSuffix, "Suffix");
		}

		private void LoadHistory(System.Windows.Forms.ComboBox comboBox, string name)
		{
			var parameters = ValleLia.Application.Parameters;
			// Entries beyond Count, or beyond HistoryCount, are never read; a missing entry comes
			// back as an empty string.
			int count = parameters.GetInt32(KEY + name + ".Count", 0);
			for (int i = 0; i < count && i < HistoryCount; i++)
			{
				comboBox.Items.Add(parameters.GetString(KEY + name + "." + i, ""));
			}
			// Shows the most recent entry; when Count is positive, at least one item has been
			// added, so Items[0] exists.
			comboBox.Text = count > 0 ? (string)comboBox.Items[0] : "";
		}

		private void UpdateHistory(System.Windows.Forms.ComboBox comboBox, string name)
		{
			// Builds the new list with the current text first, then the older entries except any
			// equal to it, up to HistoryCount in total: items [a, b, c] with text "b" become [b,
			// a, c]. An empty text is stored as an entry too.
			string text = comboBox.Text;
			List<string> items = new List<string>();
			items.Add(text);
			foreach (object item in comboBox.Items)
			{
				if ((string)item != text && items.Count < HistoryCount)
				{
					items.Add((string)item);
				}
			}
			comboBox.Items.Clear();
			comboBox.Items.AddRange(items.ToArray());
			// Text is reassigned after the list is rebuilt so the box still shows the value that
			// was just saved.
			comboBox.Text = text;
			var parameters = ValleLia.Application.Parameters;
			// Count is rewritten every time, so leftover entries from a longer earlier list are
			// ignored by LoadHistory.
			parameters.set_Int32(KEY + name + ".Count", items.Count);
			for (int i = 0; i < items.Count; i++)
			{
				parameters.set_String(KEY + name + "." + i, items[i]);
			}
		}

		/// <summary>
		/// Left empty; storing is done by UpdateHistories when the entry is confirmed.
		/// </summary>
		public virtual void AcquireParameters() { }

		public virtual void UpdateParameters() { }

		/// <summary>
		/// コンテキストの写しを作る: 種類、番号、前後の文字と履歴を写し、以後の変更は control に書き戻す
		/// </summary>
		public void InitContextPanel(CustomPropertyNumberPanel control)
		{
			// Histories are copied first so the copy's dropdowns match the source. The values are
			// set before contextRibbon, so these assignments raise the copy's own events rather
			// than writing back.
			foreach (object item in control.comboBoxPrefix.Items)
			{
				this.comboBoxPrefix.Items.Add(item);
			}
			foreach (object item in control.comboBoxSuffix.Items)
			{
				this.comboBoxSuffix.Items.Add(item);
			}
			this.NumberType = control.NumberType;
			this.Number = control.Number;
			this.NumberPrefix = control.NumberPrefix;
			this.NumberSuffix = control.NumberSuffix;
			this.contextRibbon = control;
		}

		private void comboBoxNumberType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Setting the source's property fires the source's handler, which raises the source's
			// NumberTypeChanged; the other three handlers work the same way.
			if (contextRibbon != null) contextRibbon.NumberType = this.NumberType;
			else NumberTypeChanged?.Invoke(this, e);
		}

		private void textBoxNumber_TextChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null) contextRibbon.Number = this.Number;
			else NumberChanged?.Invoke(this, e);
		}

		private void comboBoxPrefix_TextChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null) contextRibbon.NumberPrefix = this.NumberPrefix;
			else PrefixChanged?.Invoke(this, e);
		}

		private void comboBoxSuffix_TextChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null) contextRibbon.NumberSuffix = this.NumberSuffix;
			else SuffixChanged?.Invoke(this, e);
		}
	}
}
