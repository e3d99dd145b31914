/*
 * Edits, for one route family at a time, which sleeve size table each purpose uses against each
 * structure target. An Init*Page call must come first, because it fixes the row keys and
 * table-name list that Set*Allocation and Get*Allocation rely on; row i is always keys[i]. Set
 * copies allocation indexes into the grid cells, and Get turns the chosen names back into indexes.
 * The four Set variants behave alike, and so do the four Get variants.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// スリーブサイズ表の用途割り当てダイアログです。
	/// One row a purpose (for the refrigerant page, a pipe type), one column a structure the
	/// sleeve passes (SleeveSizeListTarget); each cell picks the size table used, or none (-1).
	/// Init*Page fills the table names and rows, Set*Allocation shows an allocation and
	/// Get*Allocation writes the choices back into it.
	/// </summary>
	public class SleevePurposeSettingDialog : Form
	{
		/// <summary>
		/// Enum declaration order gives the column order: target t is grid column t+1.
		/// </summary>
		private static readonly SleeveSizeListTarget[] Targets =
			(SleeveSizeListTarget[])Enum.GetValues(typeof(SleeveSizeListTarget));

		private DataGridView dataGridView;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>Row keys, as the allocation stores them.</summary>
		private readonly List<string> keys = new List<string>();
		/// <summary>
		/// Entry 0 is always the empty "none" choice, so table-list index i sits at
		/// tableNames[i+1].
		/// </summary>
		private readonly List<string> tableNames = new List<string>();

		public SleevePurposeSettingDialog()
		{
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>配管: the purposes of the air-conditioning pipe, water, fire and gas groups.</summary>
		public void InitPipePage(List<string> sleeveSizeListNames)
		{
			Text = "Pipe";
			// No row texts are given, so each row shows its purpose name, which is also its key.
			InitPage(sleeveSizeListNames, GetPurposeNames(LanguageText.SleevePurposeSettingDialog.Key01,
				LanguageText.SleevePurposeSettingDialog.Key02, LanguageText.SleevePurposeSettingDialog.Key03,
				LanguageText.SleevePurposeSettingDialog.Key04), null);
		}

		/// <summary>冷媒配管: one row a refrigerant pipe type, keyed by the type's name.</summary>
		public void IniRefrigerantPipePage(List<string> sleeveSizeListNames)
		{
			Text = LanguageText.SleevePurposeSettingDialog.Text01;
			// The keys are the refrigerant type names, while the rows show the language texts. The
			// two lists must stay the same length and order.
			InitPage(sleeveSizeListNames,
				new List<string> { SleeveSizeListSettings.RefrigerantType.SinglePipe.ToString(), SleeveSizeListSettings.RefrigerantType.TwoPipe.ToString(), SleeveSizeListSettings.RefrigerantType.ThreePipe.ToString() },
				new List<string> { LanguageText.SleevePurposeSettingDialog.Text01, LanguageText.SleevePurposeSettingDialog.Text02, LanguageText.SleevePurposeSettingDialog.Text03 });
		}

		/// <summary>ダクト: the purposes of the air-conditioning duct group.</summary>
		public void InitDuctPage(List<string> sleeveSizeListNames)
		{
			Text = "Duct";
			InitPage(sleeveSizeListNames, GetPurposeNames(LanguageText.SleevePurposeSettingDialog.Key05), null);
		}

		/// <summary>スパイラルダクト: the same purposes as the duct page.</summary>
		public void InitSpiralDuctPage(List<string> sleeveSizeListNames)
		{
			Text = "Spiral duct";
			InitPage(sleeveSizeListNames, GetPurposeNames(LanguageText.SleevePurposeSettingDialog.Key05), null);
		}

		public void SetPipeAllocation(SleeveSizeListAllocation allocation) { SetAllocation(allocation); }
		public void SetRefrigerantPipeAllocation(SleeveSizeListAllocation allocation) { SetAllocation(allocation); }
		public void SetDuctAllocation(SleeveSizeListAllocation allocation) { SetAllocation(allocation); }
		public void SetSpiralDuctAllocation(SleeveSizeListAllocation allocation) { SetAllocation(allocation); }

		public void GetPipeAllocation(SleeveSizeListAllocation allocation) { GetAllocation(allocation); }
		public void GetRefrigerantPipeAllocation(SleeveSizeListAllocation allocation) { GetAllocation(allocation); }
		public void GetDuctAllocation(SleeveSizeListAllocation allocation) { GetAllocation(allocation); }
		public void GetSpiralDuctAllocation(SleeveSizeListAllocation allocation) { GetAllocation(allocation); }

		/// <summary>The names of the purposes whose category belongs to one of the groups.</summary>
		private static List<string> GetPurposeNames(params string[] groupNames)
		{
			// Names are merged across the given groups in first-seen order, so a name found in two
			// categories gives one row. A missing PurposeList yields no rows.
			List<string> names = new List<string>();
			if (Application.PurposeList == null)
				return names;
			foreach (PurposeCategory category in Application.PurposeList)
			{
				if (Array.IndexOf(groupNames, category.GroupName) < 0)
					continue;
				foreach (PurposeItem item in category)
				{
					if (!names.Contains(item.Name))
						names.Add(item.Name);
				}
			}
			return names;
		}

		private void InitPage(List<string> sleeveSizeListNames, List<string> rowKeys, List<string> rowTexts)
		{
			tableNames.Clear();
			tableNames.Add(string.Empty);
			tableNames.AddRange(sleeveSizeListNames);
			keys.Clear();
			keys.AddRange(rowKeys);
			// Old rows are cleared before the item lists change, and every new cell starts at the
			// empty entry. Each cell value is therefore one of its column's items.
			dataGridView.Rows.Clear();
			foreach (DataGridViewComboBoxColumn column in GetTargetColumns())
			{
				column.Items.Clear();
				column.Items.AddRange(tableNames.ToArray());
			}
			for (int i = 0; i < keys.Count; i++)
			{
				int row = dataGridView.Rows.Add();
				dataGridView[0, row].Value = rowTexts != null ? rowTexts[i] : keys[i];
				for (int c = 1; c <= Targets.Length; c++)
					dataGridView[c, row].Value = tableNames[0];
			}
		}

		/// <summary>Index -1 or one past the table list shows as none.</summary>
		private void SetAllocation(SleeveSizeListAllocation allocation)
		{
			for (int row = 0; row < keys.Count; row++)
			{
				for (int t = 0; t < Targets.Length; t++)
				{
					int index = allocation.GetIndex(keys[row], Targets[t]);
					// Example with tables A and B, so tableNames is "", A, B: index 1 shows B,
					// while -1 or 2 show the empty entry.
					dataGridView[t + 1, row].Value = (index >= 0 && index + 1 < tableNames.Count) ? tableNames[index + 1] : tableNames[0];
				}
			}
		}

		private void GetAllocation(SleeveSizeListAllocation allocation)
		{
			// Commits a cell that is still being edited, so its choice is read below.
			dataGridView.EndEdit();
			for (int row = 0; row < keys.Count; row++)
			{
				for (int t = 0; t < Targets.Length; t++)
				{
					// Reverse of SetAllocation: B at position 2 stores 1, and the empty entry or a
					// null cell stores -1. A name listed twice maps to its first position.
					int index = tableNames.IndexOf(dataGridView[t + 1, row].Value as string ?? string.Empty);
					allocation.SetIndex(keys[row], Targets[t], index - 1);
				}
			}
		}

		private IEnumerable<DataGridViewComboBoxColumn> GetTargetColumns()
		{
			// Column 0 is the purpose text column. Every later column is a combo column that
			// InitializeComponent adds for each target.
			for (int c = 1; c < dataGridView.Columns.Count; c++)
				yield return (DataGridViewComboBoxColumn)dataGridView.Columns[c];
		}

		private void InitializeComponent()
		{
			this.dataGridView = new DataGridView();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.Location = new System.Drawing.Point(8, 8);
			this.dataGridView.Size = new System.Drawing.Size(520, 300);
			this.dataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Purpose", ReadOnly = true, Width = 160 });
			foreach (SleeveSizeListTarget target in Targets)
				this.dataGridView.Columns.Add(new DataGridViewComboBoxColumn { HeaderText = target.ToString(), Width = 88 });
			this.buttonOK.DialogResult = DialogResult.OK;
			this.Controls.Add(this.dataGridView);
			DialogLayout.SetUp(this, this.buttonOK, this.buttonCancel, new System.Drawing.Size(536, 346), true);
			this.ResumeLayout(false);
		}
	}
}
