using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// Lets the user choose which parameters of a picked (reference) entity are copied. Each
	/// ReferenceParameter is a row showing its name and value, grouped by GroupeNo; the tick of
	/// each row starts from the choice last made under the caller's prefix (ticked the first
	/// time), and on OK the ticks are written back to the parameters' Check and remembered.
	/// Cancel leaves Check as it was.
	/// </summary>
	public class ReferenceEntityParameterDialog : Form
	{
		private readonly string prefix;
		// The drawing's tables the parameters' values refer to (the display texts already name them).
		private readonly Colors colors;
		private readonly Widths widths;
		private readonly PatternsEx patterns;
		private readonly List<ReferenceParameter> parameters;
		private readonly ListView listView;
		private readonly Button buttonCheckAll;
		private readonly Button buttonUncheckAll;
		private readonly Button okButton;
		private readonly Button cancelButton;

		/// <param name="prefix">The caller's settings prefix, e.g. "TextCreate."; the ticks are kept under it.</param>
		/// <param name="colors">The drawing's colors.</param>
		/// <param name="widths">The drawing's line widths.</param>
		/// <param name="patterns">The drawing's line patterns.</param>
		/// <param name="parameters">The parameters of the picked entity.</param>
		public ReferenceEntityParameterDialog(string prefix, Colors colors, Widths widths, PatternsEx patterns, List<ReferenceParameter> parameters)
		{
			this.prefix = prefix ?? "";
			this.colors = colors;
			this.widths = widths;
			this.patterns = patterns;
			this.parameters = parameters ?? new List<ReferenceParameter>();

			Text = "スポイトする項目の選択";
			ShowIcon = false;
			ShowInTaskbar = false;
			MinimizeBox = false;
			MaximizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(400, 380);
			MinimumSize = new Size(300, 260);

			listView = new ListView
			{
				View = View.Details,
				CheckBoxes = true,
				FullRowSelect = true,
				HideSelection = false,
				HeaderStyle = ColumnHeaderStyle.Nonclickable,
				Location = new Point(12, 12),
				Size = new Size(376, 314),
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
			};
			listView.Columns.Add("項目", 160);
			listView.Columns.Add("値", 190);

			buttonCheckAll = new Button { Text = "全て選択", Size = new Size(80, 26), Location = new Point(12, 342), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
			buttonUncheckAll = new Button { Text = "全て解除", Size = new Size(80, 26), Location = new Point(98, 342), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
			okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(80, 26), Location = new Point(222, 342), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			cancelButton = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, Size = new Size(80, 26), Location = new Point(308, 342), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			AcceptButton = okButton;
			CancelButton = cancelButton;
			Controls.AddRange(new Control[] { listView, buttonCheckAll, buttonUncheckAll, okButton, cancelButton });

			buttonCheckAll.Click += (sender, e) => SetAllChecked(true);
			buttonUncheckAll.Click += (sender, e) => SetAllChecked(false);
			listView.ItemChecked += (sender, e) => okButton.Enabled = listView.CheckedItems.Count > 0;

			FillList();
			Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>The settings key the tick of a parameter is kept under.</summary>
		private string GetCheckKey(ReferenceParameter parameter)
		{
			return prefix + "ReferenceEntityParameterDialog." + parameter.Key;
		}

		private void FillList()
		{
			listView.BeginUpdate();
			Dictionary<int, ListViewGroup> groups = new Dictionary<int, ListViewGroup>();
			foreach (ReferenceParameter parameter in parameters)
			{
				ListViewItem item = new ListViewItem(parameter.Name ?? parameter.Key);
				item.SubItems.Add(GetValueText(parameter));
				item.Tag = parameter;
				item.Checked = Application.Parameters.GetBoolean(GetCheckKey(parameter), true);
				if (parameter.GroupeNo != 0)
				{
					ListViewGroup group;
					if (!groups.TryGetValue(parameter.GroupeNo, out group))
					{
						group = new ListViewGroup(parameter.ParentKey ?? parameter.GroupeNo.ToString());
						groups.Add(parameter.GroupeNo, group);
						listView.Groups.Add(group);
					}
					item.Group = group;
				}
				listView.Items.Add(item);
			}
			listView.EndUpdate();
			okButton.Enabled = listView.CheckedItems.Count > 0;
		}

		/// <summary>
		/// The value shown for a parameter: its display text (which already names the color,
		/// width or pattern), or the raw value when that is empty.
		/// </summary>
		private string GetValueText(ReferenceParameter parameter)
		{
			if (!string.IsNullOrEmpty(parameter.Value))
			{
				return parameter.Value;
			}
			return parameter.ParamValue ?? "";
		}

		private void SetAllChecked(bool check)
		{
			foreach (ListViewItem item in listView.Items)
			{
				item.Checked = check;
			}
		}

		/// <summary>On OK the ticks go to the parameters and are remembered for next time.</summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (DialogResult == DialogResult.OK)
			{
				foreach (ListViewItem item in listView.Items)
				{
					ReferenceParameter parameter = (ReferenceParameter)item.Tag;
					parameter.Check = item.Checked;
					Application.Parameters.set_Boolean(GetCheckKey(parameter), item.Checked);
				}
			}
			base.OnFormClosed(e);
		}
	}
}
