/*
 * Shows a fixed-size modal dialog that lists layer set names with check boxes, and maps each
 * checked row back to the LayerCreateItem at the same index. The caller assigns LayerCreateItems
 * first, which fills the list. It may then preset checks through SelectedLayerCreateItems, show
 * the dialog, and read SelectedLayerCreateItems and Overwrite after OK. Row i always stands for
 * Items[i], so the item collection must not change between assigning it and reading the selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Picks layer sets from a list (the sets of a file being imported, or the panel's own sets
	/// being saved). On import, Overwrite tells whether a set replaces an existing one of the
	/// same name or is added under a new name.
	/// </summary>
	public class SelectLayerSetsDialog : Form
	{
		private CheckedListBox checkedListBoxSets;
		private CheckBox checkBoxOverwrite;
		private Button okButton;
		private Button cancelButton;
		private LayerCreateItems layerCreateItems;

		public SelectLayerSetsDialog(bool import)
		{
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
			// In save mode the box is hidden and nothing here checks it, so Overwrite then reads
			// its unchecked state.
			this.checkBoxOverwrite.Visible = import;
			this.Text = import ? "レイヤーセットの読み込み" : "レイヤーセットの保存";
		}

		private void InitializeComponent()
		{
			this.checkedListBoxSets = new CheckedListBox();
			this.checkBoxOverwrite = new CheckBox();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			this.checkedListBoxSets.Location = new Point(12, 12);
			this.checkedListBoxSets.Size = new Size(296, 200);
			this.checkedListBoxSets.CheckOnClick = true;
			this.checkBoxOverwrite.Location = new Point(12, 218);
			this.checkBoxOverwrite.Size = new Size(296, 22);
			this.checkBoxOverwrite.Text = "同じ名前のレイヤーセットを上書きする";
			this.okButton.Location = new Point(152, 248);
			this.okButton.Size = new Size(75, 24);
			this.okButton.Text = "OK";
			this.okButton.DialogResult = DialogResult.OK;
			this.cancelButton.Location = new Point(233, 248);
			this.cancelButton.Size = new Size(75, 24);
			this.cancelButton.Text = "キャンセル";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(320, 284);
			this.Controls.Add(this.checkedListBoxSets);
			this.Controls.Add(this.checkBoxOverwrite);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "SelectLayerSetsDialog";
			this.ResumeLayout(false);
		}

		// The sets to choose from.
		public LayerCreateItems LayerCreateItems
		{
			get { return layerCreateItems; }
			set
			{
				layerCreateItems = value;
				checkedListBoxSets.Items.Clear();
				if (value != null)
				{
					foreach (LayerCreateItem item in value.Items)
					{
						// A null name still adds an empty row rather than skipping it, which keeps
						// row indexes aligned with Items.
						checkedListBoxSets.Items.Add(item.Name ?? "", false);
					}
				}
			}
		}

		// The checked sets; setting it checks the listed sets that it holds.
		public LayerCreateItems SelectedLayerCreateItems
		{
			get
			{
				LayerCreateItems selected = new LayerCreateItems();
				// Clearing makes the result start empty, whatever the new collection holds when it
				// is created.
				selected.Items.Clear();
				if (layerCreateItems != null)
				{
					// The loop stops at the shorter of the two counts, so indexes stay valid even
					// if the counts differ.
					for (int i = 0; i < layerCreateItems.Items.Count && i < checkedListBoxSets.Items.Count; i++)
					{
						if (checkedListBoxSets.GetItemChecked(i))
						{
							selected.Items.Add(layerCreateItems.Items[i]);
						}
					}
				}
				return selected;
			}
			set
			{
				// With no list loaded or a null value, the current checks are left as they are.
				if (layerCreateItems == null || value == null)
				{
					return;
				}
				for (int i = 0; i < layerCreateItems.Items.Count && i < checkedListBoxSets.Items.Count; i++)
				{
					// Each row is checked exactly when value contains its item, using the
					// collection's own Contains equality. For example, passing back the getter's
					// result re-checks the same rows and unchecks all the others.
					checkedListBoxSets.SetItemChecked(i, value.Items.Contains(layerCreateItems.Items[i]));
				}
			}
		}

		public bool Overwrite
		{
			get { return checkBoxOverwrite.Checked; }
		}
	}
}
