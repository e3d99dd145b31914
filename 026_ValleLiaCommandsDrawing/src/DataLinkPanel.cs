/*
 * Collects placement options for a data-link table: the page to place on (1 to MaxPage), the
 * electric-board classification (for tables linked to board management), and whether the
 * background is transparent. Classification IDs are held in a list that runs parallel to the combo
 * items, so selection is mapped through their shared index. Transparency is written to Parameters
 * on every toggle, and PageChanged is raised on any page change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// データリンクの表を配置するときのパネル: 配置するページ (1 から MaxPage)、盤の管理の分類
	/// (盤の管理にリンクする表だけ)、背景を透明にするか。透明の指定は Parameters に残す。
	/// </summary>
	public class DataLinkPanel : UserControl, ICommandChildPanel
	{
		private const string KEY = "CmdPanel.Drawing.DataLinkPanel.";

		private System.Windows.Forms.Label labelPage;
		private NumericUpDown numericPage;
		private System.Windows.Forms.Label labelMaxPage;
		private System.Windows.Forms.Label labelElBoard;
		private System.Windows.Forms.ComboBox comboBoxElBoard;
		private System.Windows.Forms.CheckBox checkBoxTransparent;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Parallel to comboBoxElBoard.Items: the ID at index i belongs to the name at index i.
		/// </summary>
		private List<uint> classificationIDs = new List<uint>();

		/// <summary>ページが変わった</summary>
		public event EventHandler PageChanged;

		public DataLinkPanel()
		{
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			this.Text = "配置";
			// Read before the handler is attached, so loading does not write the same value back.
			this.checkBoxTransparent.Checked = ValleLia.Application.Parameters.GetBoolean(KEY + "Transparent", false);
			this.checkBoxTransparent.CheckedChanged += new EventHandler(this.checkBoxTransparent_CheckedChanged);
			this.numericPage.ValueChanged += new EventHandler(this.numericPage_ValueChanged);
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
			this.labelPage = new System.Windows.Forms.Label();
			this.numericPage = new NumericUpDown();
			this.labelMaxPage = new System.Windows.Forms.Label();
			this.labelElBoard = new System.Windows.Forms.Label();
			this.comboBoxElBoard = new System.Windows.Forms.ComboBox();
			this.checkBoxTransparent = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			this.labelPage.AutoSize = true;
			this.labelPage.Location = new System.Drawing.Point(6, 9);
			this.labelPage.Text = "ページ";
			this.numericPage.Location = new System.Drawing.Point(80, 6);
			this.numericPage.Minimum = 1;
			this.numericPage.Maximum = 1;
			this.numericPage.Size = new System.Drawing.Size(60, 20);
			this.labelMaxPage.AutoSize = true;
			this.labelMaxPage.Location = new System.Drawing.Point(146, 9);
			this.labelMaxPage.Text = "/ 1";
			this.labelElBoard.AutoSize = true;
			this.labelElBoard.Location = new System.Drawing.Point(6, 37);
			this.labelElBoard.Text = "盤の分類";
			this.comboBoxElBoard.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxElBoard.Location = new System.Drawing.Point(80, 34);
			this.comboBoxElBoard.Size = new System.Drawing.Size(130, 21);
			this.checkBoxTransparent.AutoSize = true;
			this.checkBoxTransparent.Location = new System.Drawing.Point(6, 62);
			this.checkBoxTransparent.Text = "背景を透明にする";
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.labelPage);
			this.Controls.Add(this.numericPage);
			this.Controls.Add(this.labelMaxPage);
			this.Controls.Add(this.labelElBoard);
			this.Controls.Add(this.comboBoxElBoard);
			this.Controls.Add(this.checkBoxTransparent);
			this.Name = "DataLinkPanel";
			this.Size = new System.Drawing.Size(220, 86);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>ページの数 (1 以上に切り上げる)</summary>
		public int MaxPage
		{
			get { return (int)this.numericPage.Maximum; }
			set
			{
				// Zero or negative counts become 1; the label is built from the stored Maximum, so
				// MaxPage = 0 shows "/ 1".
				this.numericPage.Maximum = System.Math.Max(1, value);
				this.labelMaxPage.Text = "/ " + this.numericPage.Maximum;
			}
		}

		/// <summary>配置するページ (1 から MaxPage)</summary>
		public int CurrentPage
		{
			get { return (int)this.numericPage.Value; }
			// Clamped into Minimum..Maximum before assignment, because NumericUpDown rejects
			// values outside that range: with Maximum 5, a value of 9 gives 5 and 0 gives 1.
			set { this.numericPage.Value = System.Math.Min(this.numericPage.Maximum, System.Math.Max(this.numericPage.Minimum, value)); }
		}

		/// <summary>背景を透明にする場合に true</summary>
		public bool Transparent { get { return this.checkBoxTransparent.Checked; } }

		/// <summary>選んでいる盤の管理の分類の ID。分類がなければ 0</summary>
		public uint ElBoardClassificationID
		{
			get
			{
				int index = this.comboBoxElBoard.SelectedIndex;
				// With nothing selected, or no classifications, the result is 0.
				return (index >= 0 && index < classificationIDs.Count) ? classificationIDs[index] : 0u;
			}
			set
			{
				// An ID not in the list gives −1, which clears the selection; the getter then
				// returns 0.
				this.comboBoxElBoard.SelectedIndex = classificationIDs.IndexOf(value);
			}
		}

		/// <summary>
		/// 盤の管理の分類を一覧にする (盤の管理にリンクする表のとき)
		/// </summary>
		public void IntializeElBoardClassification(DataLinkExcelSetting setting, ElectricBoardManagementInfo info)
		{
			// The list and combo are rebuilt together on every call so their indices stay aligned.
			this.comboBoxElBoard.Items.Clear();
			classificationIDs.Clear();
			if (info != null)
			{
				foreach (ElectricBoardClassificationItem item in info.BoardClassificationItems)
				{
					classificationIDs.Add(item.ID);
					this.comboBoxElBoard.Items.Add(item.Name);
				}
			}
			// When any classification exists, the first one is preselected.
			if (classificationIDs.Count > 0)
			{
				this.comboBoxElBoard.SelectedIndex = 0;
			}
		}

		/// <summary>分類を変えられなくする (表の分類は決まっている)</summary>
		public void DisableElBoardClassification()
		{
			this.comboBoxElBoard.Enabled = false;
		}

		/// <summary>分類の欄を隠す (盤の管理にリンクしない表)</summary>
		public void HideElBoardClassification()
		{
			this.labelElBoard.Visible = false;
			this.comboBoxElBoard.Visible = false;
		}

		/// <summary>
		/// 次のページにする (最後のページでは変わらない)
		/// </summary>
		public void IncrementPage()
		{
			// On the last page nothing changes: page 3 of 3 stays 3.
			if (this.CurrentPage < this.MaxPage)
			{
				this.CurrentPage = this.CurrentPage + 1;
			}
		}

		public virtual void AcquireParameters() { }

		public virtual void UpdateParameters() { }

		private void numericPage_ValueChanged(object sender, EventArgs e)
		{
			// Raised for programmatic changes too, including IncrementPage and clamping when
			// MaxPage is lowered.
			PageChanged?.Invoke(this, e);
		}

		private void checkBoxTransparent_CheckedChanged(object sender, EventArgs e)
		{
			// Stored immediately on each toggle rather than through UpdateParameters, which is
			// empty.
			ValleLia.Application.Parameters.set_Boolean(KEY + "Transparent", this.Transparent);
		}
	}
}
