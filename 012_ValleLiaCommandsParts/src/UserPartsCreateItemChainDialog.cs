/*
 * Dialog that edits one connection port. A two-column table pairs a label with an editor on each
 * row. The public properties read and write those editors directly, converting numbers and the
 * comma-separated size list to and from text. OK closes the form only when the numeric fields are
 * empty or numeric.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ComboBox = System.Windows.Forms.ComboBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// ユーザー部材の接続口の編集ダイアログ（UserPartsCreateItemDialog.EditChain が開く）。
	/// 用途・サイズ・差込・流れ方向・管種・接続方法・キャンバス・長さを編集します。サイズは
	/// カンマ区切りで、サイズ系統（コンストラクタの sizeCategory）の並び順です。
	/// </summary>
	public class UserPartsCreateItemChainDialog : Form
	{
		private readonly TableLayoutPanel table = new TableLayoutPanel();
		private readonly TextBox textPurpose;
		private readonly TextBox textSizeList;
		private readonly TextBox textInsertType;
		private readonly TextBox textInsertLength;
		private readonly ComboBox comboFlow;
		private readonly TextBox textPipeType;
		private readonly TextBox textConnectType;
		private readonly TextBox textCanvasType;
		private readonly TextBox textLength;

		public UserPartsCreateItemChainDialog(string sizeCategory)
		{
			this.SuspendLayout();
			this.Text = "接続口の編集";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(380, 330);
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			table.Location = new System.Drawing.Point(8, 8);
			table.Size = new Size(364, 280);
			table.ColumnCount = 2;
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120F));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.Controls.Add(table);

			Label category = new Label();
			// A null size category shows as an empty label.
			category.Text = sizeCategory ?? "";
			category.AutoSize = true;
			AddRow("サイズ系統", category);
			textPurpose = AddText("用途");
			textSizeList = AddText("サイズ");
			textInsertType = AddText("差込方法");
			textInsertLength = AddText("差込長さ");
			comboFlow = new ComboBox();
			comboFlow.DropDownStyle = ComboBoxStyle.DropDownList;
			// Every FlowDirections value is offered, so any stored value can be selected.
			foreach (PartsChainedItem.FlowDirections flow in Enum.GetValues(typeof(PartsChainedItem.FlowDirections)))
				comboFlow.Items.Add(flow);
			AddRow("流れ方向", comboFlow);
			textPipeType = AddText("管種");
			textConnectType = AddText("接続方法");
			textCanvasType = AddText("キャンバス");
			textLength = AddText("長さ");

			Button buttonOK = new Button();
			buttonOK.Text = "OK";
			buttonOK.Location = new System.Drawing.Point(200, 296);
			buttonOK.Size = new Size(80, 26);
			buttonOK.Click += new EventHandler(OnOKClick);
			Button buttonCancel = new Button();
			buttonCancel.Text = "キャンセル";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new System.Drawing.Point(290, 296);
			buttonCancel.Size = new Size(80, 26);
			this.Controls.Add(buttonOK);
			this.Controls.Add(buttonCancel);
			this.AcceptButton = buttonOK;
			this.CancelButton = buttonCancel;
			this.ResumeLayout(false);
		}

		public string Purpose { get { return textPurpose.Text; } set { textPurpose.Text = value; } }

		/// <summary>サイズの並び（カンマ区切りで表示・入力）</summary>
		public List<double> SizeList
		{
			get
			{
				List<double> sizes = new List<double>();
				// Entries that do not parse are dropped without warning and order is kept: "20,
				// ,x,25" gives 20 and 25.
				foreach (string text in textSizeList.Text.Split(','))
				{
					double size;
					if (double.TryParse(text.Trim(), out size))
						sizes.Add(size);
				}
				return sizes;
			}
			set
			{
				List<string> texts = new List<string>();
				if (value != null)
				{
					foreach (double size in value)
						texts.Add(ValleLia.Math.StringConvert.ToString(size));
				}
				// A null list shows as empty text.
				textSizeList.Text = string.Join(",", texts.ToArray());
			}
		}

		public string InsertType { get { return textInsertType.Text; } set { textInsertType.Text = value; } }
		public double InsertLength { get { return GetDouble(textInsertLength); } set { textInsertLength.Text = ValleLia.Math.StringConvert.ToString(value); } }
		public PartsChainedItem.FlowDirections Flow
		{
			// No selection reads as FlowDirections.None.
			get { return comboFlow.SelectedItem is PartsChainedItem.FlowDirections ? (PartsChainedItem.FlowDirections)comboFlow.SelectedItem : PartsChainedItem.FlowDirections.None; }
			set { comboFlow.SelectedItem = value; }
		}
		public string PipeType { get { return textPipeType.Text; } set { textPipeType.Text = value; } }
		public string ConnectType { get { return textConnectType.Text; } set { textConnectType.Text = value; } }
		public string CanvasType { get { return textCanvasType.Text; } set { textCanvasType.Text = value; } }
		public double Length { get { return GetDouble(textLength); } set { textLength.Text = ValleLia.Math.StringConvert.ToString(value); } }

		private static double GetDouble(TextBox textBox)
		{
			double value;
			// Empty or non-numeric text reads as 0, so an empty numeric field that OK accepts
			// becomes 0.
			return double.TryParse(textBox.Text, out value) ? value : 0.0;
		}

		private void AddRow(string label, Control control)
		{
			// The post-increment gives the current count as the row index and then grows the
			// table: the first call uses row 0.
			int row = table.RowCount++;
			Label text = new Label();
			text.Text = label;
			text.AutoSize = true;
			text.Anchor = AnchorStyles.Left;
			table.Controls.Add(text, 0, row);
			// Left and right anchoring stretches the editor across the second column.
			control.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			table.Controls.Add(control, 1, row);
		}

		private TextBox AddText(string label)
		{
			TextBox textBox = new TextBox();
			AddRow(label, textBox);
			return textBox;
		}

		// 数値の欄は数値でなければ閉じない
		private void OnOKClick(object sender, EventArgs e)
		{
			double value;
			foreach (TextBox textBox in new TextBox[] { textInsertLength, textLength })
			{
				// Empty text is allowed; other text must parse, and otherwise the field is focused
				// and the dialog stays open.
				if (textBox.Text.Length != 0 && !double.TryParse(textBox.Text, out value))
				{
					ValleLia.Application.MessageBox.Show("数値を入力してください。", this.Text);
					textBox.Focus();
					return;
				}
			}
			this.DialogResult = DialogResult.OK;
			Close();
		}
	}
}
