/*
 * Lets the user reorder a folder's parts in a list box with up and down buttons. The Items setter
 * fills the list and selects the first entry; each button moves the selected entry by one place,
 * and the Items getter reads the entries back in their shown order. OK and Cancel close the form
 * through DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// Puts the parts of the parts tree's selected folder in order: the parts are moved up and
	/// down in the list, and Items gives them back in the order shown (SpotPartsCtrlTree's sort
	/// button re-adds them to the folder in that order).
	/// </summary>
	public class SpotPartsCtrlTreeSortDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox listBoxPartsItem;
		private FlatButton buttonItemUp;
		private FlatButton buttonItemDown;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public SpotPartsCtrlTreeSortDlg()
		{
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			this.buttonItemUp.Image = ValleLia.Application.SmallImages["ArrowUp"];
			this.buttonItemDown.Image = ValleLia.Application.SmallImages["ArrowDown"];
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.listBoxPartsItem = new System.Windows.Forms.ListBox();
			this.listBoxPartsItem.IntegralHeight = false;
			this.listBoxPartsItem.SetBounds(12, 12, 240, 260);
			this.listBoxPartsItem.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.buttonItemUp = new FlatButton();
			this.buttonItemUp.SetBounds(258, 12, 24, 24);
			this.buttonItemUp.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.buttonItemUp.ButtonClick += new EventHandler(this.buttonItemUp_Click);
			this.buttonItemDown = new FlatButton();
			this.buttonItemDown.SetBounds(258, 42, 24, 24);
			this.buttonItemDown.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.buttonItemDown.ButtonClick += new EventHandler(this.buttonItemDown_Click);
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonOK.Text = "OK";
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.SetBounds(126, 282, 75, 23);
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonCancel.Text = "キャンセル";
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.SetBounds(207, 282, 75, 23);
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.Controls.AddRange(new Control[] { this.listBoxPartsItem, this.buttonItemUp, this.buttonItemDown, this.buttonOK, this.buttonCancel });
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(294, 317);
			this.FormBorderStyle = FormBorderStyle.Sizable;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "並べ替え";
			this.ResumeLayout(false);
		}

		/// <summary>The parts in the order shown.</summary>
		public List<SpotPartsCtrlTree.ListPartsItem> Items
		{
			get
			{
				List<SpotPartsCtrlTree.ListPartsItem> items = new List<SpotPartsCtrlTree.ListPartsItem>();
				// The cast holds because the setter only ever adds ListPartsItem entries.
				foreach (object item in this.listBoxPartsItem.Items)
					items.Add((SpotPartsCtrlTree.ListPartsItem)item);
				return items;
			}
			set
			{
				this.listBoxPartsItem.Items.Clear();
				// A null value leaves the list empty.
				if (value != null)
				{
					foreach (SpotPartsCtrlTree.ListPartsItem item in value)
						this.listBoxPartsItem.Items.Add(item);
				}
				// The first entry is selected so the buttons work straight away.
				if (this.listBoxPartsItem.Items.Count > 0)
					this.listBoxPartsItem.SelectedIndex = 0;
			}
		}

		private void MoveSelected(int offset)
		{
			int index = this.listBoxPartsItem.SelectedIndex;
			int target = index + offset;
			// Does nothing when there is no selection or the move would leave the list; for
			// example, index 0 moved by -1 gives target -1.
			if (index < 0 || target < 0 || target >= this.listBoxPartsItem.Items.Count)
				return;
			object item = this.listBoxPartsItem.Items[index];
			// The remove and insert give the right position for a ±1 move: index 2 moved down
			// removes it, then inserting at 3 puts it after the entry that slid from 3 to 2.
			this.listBoxPartsItem.Items.RemoveAt(index);
			this.listBoxPartsItem.Items.Insert(target, item);
			// The moved entry stays selected, so repeated clicks keep moving the same part.
			this.listBoxPartsItem.SelectedIndex = target;
		}

		private void buttonItemUp_Click(object sender, EventArgs e)
		{
			MoveSelected(-1);
		}

		private void buttonItemDown_Click(object sender, EventArgs e)
		{
			MoveSelected(1);
		}
	}
}
