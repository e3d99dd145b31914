/*
 * Lets the user pick a pipe template from a combo box, shows key/value pairs in a two-column grid,
 * and holds an Excel-output check box. ListInit fills the combo box and the templates list side by
 * side: template i sits at combo item 2i, with separator items at the odd positions. SelectIndex
 * and CurrentTemplate convert between the two by halving or doubling. Selection and the check box
 * are saved and restored through Application.Parameters. The edit button reopens the template
 * dialog and then rebuilds both lists.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using Message = System.Windows.Forms.Message;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// ポリパイプ情報一覧渡すコントロール
	/// </summary>
	public partial class PolyPipeListupPanel2 : UserControl, ICommandChildPanel
	{
		private List<PolyPipeTemplate> customTemplates;
		/// <summary>
		/// Indexed in step with the non-separator items of buttonList; ListInit must rebuild both
		/// together.
		/// </summary>
		private List<PolyPipeTemplate> templates;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PolyPipeListupPanel2()
		{
			// このコールは、Windows フォーム デザイナで必要です。
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			this.Text = "テンプレート";
			this.templates = new List<PolyPipeTemplate>();
			this.customTemplates = new List<PolyPipeTemplate>();
			this.ListInit();
		}

		#region Properties

		/// <summary>
		/// 選択中インデックスを取得または設定します。
		/// </summary>
		public int SelectIndex {
			// Integer division maps a combo item back to its template; separators sit at odd
			// positions, so only even positions are real entries.
			get { return this.buttonList.Selected / 2; }
			set {
				// Out-of-range values are clamped to the last item, which is always a template.
				// For example, 7 templates give 13 items, so value 9 (item 18) becomes item 12,
				// which is template 6.
				int index = value * 2;
				if (index >= this.buttonList.Items.Count) {
					this.buttonList.Selected = this.buttonList.Items.Count - 1;
				} else {
					this.buttonList.Selected = index;
				}
			}
		}

		/// <summary>
		/// Excel出力の有無を取得します。
		/// </summary>
		public bool ShowExcel {
			get { return this.checkBoxExcel.Checked; }
		}

		/// <summary>
		/// 現在のテンプレート情報を取得します。
		/// </summary>
		public PolyPipeTemplate? CurrentTemplate {
			get {
				int index = this.SelectIndex;
				// Returns null only when SelectIndex is negative.
				if (0 <= index) {
					return this.templates[index];
				} else {
					return null;
				}
			}
		} 

		#endregion

		public event EventHandler? TemplateChanged;

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// On Return, selection moves one row down in the same column, unless the selected cell
			// is already in the last row.
			if (keyData == (Keys.Return)) {
				DataGridViewSelectedCellCollection cells = this.dataGridView1.SelectedCells;
				if (cells != null && 1 <= cells.Count) {
					if (dataGridView1.RowCount > cells[0].RowIndex + 1)
					{
						// Handles the case where the grid itself has focus.
						if (msg.HWnd == dataGridView1.Handle)
						{
							DataGridViewCell cell0 = this.dataGridView1[cells[0].ColumnIndex, cells[0].RowIndex + 1];
							dataGridView1.CurrentCell = cell0;
							dataGridView1.CurrentCell.Selected = true;
							return true;
						}
						// Column2セルで一行下に移動状態がセルを選択中で値編集中のとき
						// TAB以外でリターンだとここにのみ抜ける処理。
						if (cells[0].ColumnIndex == 1 &&
						    this.dataGridView1.EditingControl != null &&
						    msg.HWnd == this.dataGridView1.EditingControl.Handle)
						{
							// Handles the case where a Column2 cell is being edited. Focus goes
							// back to the grid, so the edit box is left.
							DataGridViewCell cell0 = this.dataGridView1[cells[0].ColumnIndex, cells[0].RowIndex + 1];
							this.dataGridView1.CurrentCell = cell0;
							this.dataGridView1.CurrentCell.Selected = true;
							this.dataGridView1.Focus();
							return true;
						}
					}
				}
				
			}
			// Any other key, or Return on the last row, gets the default handling.
			return base.ProcessCmdKey(ref msg, keyData);
		}

		#region ICommandChildPanel メンバ

		public virtual void AcquireParameters()
		{
			string pkey = "CmdPanel.Drawing.PolyPipeListupPanel2.SelectIndex";
			// The stored value is a template index, not a combo item index. It defaults to 0, the
			// first system template.
			this.SelectIndex = Application.Parameters.GetInt32(pkey, 0);
			pkey = "CmdPanel.Drawing.PolyPipeListupPanel2.Excel";
			this.checkBoxExcel.Checked = Application.Parameters.GetBoolean(pkey, true);
		}

		public virtual void UpdateParameters()
		{
			string pkey = "CmdPanel.Drawing.PolyPipeListupPanel2.SelectIndex";
			Application.Parameters.set_Int32(pkey, this.SelectIndex);
			pkey = "CmdPanel.Drawing.PolyPipeListupPanel2.Excel";
			Application.Parameters.set_Boolean(pkey, this.checkBoxExcel.Checked);
		}

		#endregion

		/// <summary>
		/// ボタン情報を初期化します。
		/// </summary>
		private void ListInit()
		{
			// Both collections are cleared first, so the pairing between combo items and templates
			// starts from scratch.
			this.buttonList.Items.Clear();
			this.templates.Clear();

			// システムテンプレート１を追加
			PolyPipeTemplate SystemTemplate1 = PolyPipeTemplate.GetSystemTemplate1();
			{
				string name = SystemTemplate1.Name;
				string comment = SystemTemplate1.Comment;
				this.buttonList.Items.Add(name + "\r\n" + comment);
				// Separators follow system templates 1 to 4 only. Each custom template adds its
				// own leading separator, which keeps every template at an even position.
				this.buttonList.Items.Add("<Separator>");
			}
			this.templates.Add(SystemTemplate1);

			// システムテンプレート2を追加
			PolyPipeTemplate SystemTemplate2 = PolyPipeTemplate.GetSystemTemplate2();
			{
				string name = SystemTemplate2.Name;
				string comment = SystemTemplate2.Comment;
				this.buttonList.Items.Add(name + "\r\n" + comment);
				this.buttonList.Items.Add("<Separator>");
			}
			this.templates.Add(SystemTemplate2);

			// システムテンプレート3を追加
			PolyPipeTemplate SystemTemplate3 = PolyPipeTemplate.GetSystemTemplate3();
			{
				string name = SystemTemplate3.Name;
				string comment = SystemTemplate3.Comment;
				this.buttonList.Items.Add(name + "\r\n" + comment);
				this.buttonList.Items.Add("<Separator>");
			}
			this.templates.Add(SystemTemplate3);

			// システムテンプレート4を追加
			PolyPipeTemplate SystemTemplate4 = PolyPipeTemplate.GetSystemTemplate4();
			{
				string name = SystemTemplate4.Name;
				string comment = SystemTemplate4.Comment;
				this.buttonList.Items.Add(name + "\r\n" + comment);
				this.buttonList.Items.Add("<Separator>");
			}
			this.templates.Add(SystemTemplate4);

			// システムテンプレート5を追加
			PolyPipeTemplate SystemTemplate5 = PolyPipeTemplate.GetSystemTemplate5();
			{
				string name = SystemTemplate5.Name;
				string comment = SystemTemplate5.Comment;
				this.buttonList.Items.Add(name + "\r\n" + comment);
			}
			this.templates.Add(SystemTemplate5);

			this.customTemplates = PolyPipeTemplate.GetCustomTemplates();
			this.templates.AddRange(this.customTemplates);
			foreach (PolyPipeTemplate item in this.customTemplates)
			{
				this.buttonList.Items.Add("<Separator>");
				this.buttonList.Items.Add(item.Name + "\r\n" + item.Comment);
			}
		}

		/// <summary>
		/// 指定の値が存在するインデックスを選択状態にします。
		/// </summary>
		/// <param name="value">値</param>
		private void FindIndex(PolyPipeTemplate value)
		{
			int findIndex = -1;
			int index = 0;
			foreach (PolyPipeTemplate item in this.templates) {
				// A template matches only when name, comment and file name are all equal; the
				// first match wins.
				if (item.Name == value.Name
				    && item.Comment == value.Comment
				    && item.Filename == value.Filename) {
					findIndex = index;
					break;
				}
				index++;
			}

			// If no template matches, selection falls back to the first template.
			if (findIndex == -1)
				this.buttonList.Selected = 0;
			else
				this.buttonList.Selected = findIndex * 2;
		}

		#region DataGridView用
		/// <summary>
		/// グリッドのデータを取得します。
		/// </summary>
		/// <param name="inputData">取得するデータ</param>
		public void GetDataGridData(Dictionary<string, string> inputData)
		{
			// Commits the pending edit first, so text still being typed is included.
			if (dataGridView1.IsCurrentCellInEditMode) {
				// 編集中であったら、確定
				dataGridView1.EndEdit();
			}

			foreach (DataGridViewRow row in dataGridView1.Rows) {
				// Rows with a null key are skipped. A null value becomes an empty string, and a
				// repeated key is overwritten by the later row.
				if (2 <= row.Cells.Count && row.Cells[0].Value != null) {
					string value = "";
					if (row.Cells[1].Value != null)
						value = row.Cells[1].Value.ToString();
					inputData[row.Cells[0].Value.ToString()] = value;
				}
			}
		}
		
		/// <summary>
		/// グリッドにデータを設定します。
		/// </summary>
		/// <param name="inputData">設定するデータ</param>
		public void SetDataGridData(Dictionary<string, string> inputData)
		{
			// Existing rows are removed, then one row is added per dictionary entry, in the
			// dictionary's enumeration order.
			this.dataGridView1.Rows.Clear();

			foreach (string key in inputData.Keys) {
				this.dataGridView1.Rows.Add(new object[]{ key, inputData[key] });
			}
		}
		#endregion

		#region EventHandler

		void buttonList_SelectedChanged(object sender, EventArgs e)
		{
			// Raised with null sender and arguments, so handlers must read the state from this
			// panel.
			this.TemplateChanged?.Invoke(null, null);
		}

		void buttonEdit_Click(object sender, EventArgs e)
		{
			PolyPipeListupDlg dlg = new PolyPipeListupDlg();
			
			dlg.SelectIndex = SelectIndex;
			// Captured before the dialog opens, because the dialog may change the template files.
			PolyPipeTemplate currentTemplate = this.templates[SelectIndex];
			if (ModalDialog.Show(dlg, "Cmd.Drawing.PolyPipeListupDlg.Size") == System.Windows.Forms.DialogResult.OK) {
				// 保存をしました。編集リストに取り込みます。
				// テンプレートをロード
				ListInit();
				// カスタムテンプレート最後の位置で選択変更するように調整します。
				if (this.customTemplates.Count + 5 <= dlg.SelectIndex)	// システムテンプレート分、要素位置を加えて指定がされた場合
					dlg.SelectIndex = this.customTemplates.Count + 4;
				SelectIndex = dlg.SelectIndex;

			} else {
				// The list is rebuilt even on cancel, and the earlier template is found again by
				// content, because its position may have moved.
				ListInit();
				FindIndex(currentTemplate);
			}
		}
		#endregion
	}
}
