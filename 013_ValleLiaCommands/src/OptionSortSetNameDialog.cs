/*
 * Lets the user reorder a list of items by moving the selected one a step up or down, and gives
 * them back in the new order. Callers fill it with SetItems or SetNames, show it, and read
 * GetItems or GetNames. The list box is the only store, so the getters return whatever order it
 * holds when they are called.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using static ValleLia.Application;

namespace ValleLia.Commands
{
	/// <summary>
	/// 設定名の並び替えダイアログです: the named sets (shown by their text) in a list, moved one place up or down with
	/// the buttons; GetItems (GetNames for a name list) gives them in the new order.
	/// </summary>
	public class OptionSortSetNameDialog : Form
	{
		private ListBox listBoxItems;
		private Button buttonUp;
		private Button buttonDown;
		private Button buttonOK;
		private Button buttonCancel;

		public OptionSortSetNameDialog()
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			Text = "Sort";
		}

		/// <summary>
		/// Replaces the current contents and selects the first item when there is one, so Up and
		/// Down work without a click.
		/// </summary>
		public void SetItems(List<object> items)
		{
			listBoxItems.Items.Clear();
			listBoxItems.Items.AddRange(items.ToArray());
			if (listBoxItems.Items.Count > 0)
				listBoxItems.SelectedIndex = 0;
		}

		public List<object> GetItems()
		{
			List<object> items = new List<object>();
			foreach (object item in listBoxItems.Items)
				items.Add(item);
			return items;
		}

		public void SetNames(System.Collections.Specialized.StringCollection names)
		{
			List<object> items = new List<object>();
			foreach (string name in names)
				items.Add(name);
			SetItems(items);
		}

		/// <summary>
		/// Each item is returned as its ToString text, so objects passed in through SetItems come
		/// back here as strings.
		/// </summary>
		public System.Collections.Specialized.StringCollection GetNames()
		{
			System.Collections.Specialized.StringCollection names = new System.Collections.Specialized.StringCollection();
			foreach (object item in listBoxItems.Items)
				names.Add(item.ToString());
			return names;
		}

		/// <summary>
		/// For example, with three items and the last one selected, Down gives to = 3, which is out
		/// of range, so nothing moves. With no selection, index is -1 and nothing moves either.
		/// After a move the item stays selected at its new place.
		/// </summary>
		private void MoveSelected(int step)
		{
			int index = listBoxItems.SelectedIndex;
			int to = index + step;
			if (index < 0 || to < 0 || to >= listBoxItems.Items.Count)
				return;
			object item = listBoxItems.Items[index];
			listBoxItems.Items.RemoveAt(index);
			listBoxItems.Items.Insert(to, item);
			listBoxItems.SelectedIndex = to;
		}

		private void InitializeComponent()
		{
			this.listBoxItems = new ListBox();
			this.buttonUp = new Button();
			this.buttonDown = new Button();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			this.listBoxItems.Location = new System.Drawing.Point(10, 10);
			this.listBoxItems.Size = new System.Drawing.Size(220, 200);
			this.listBoxItems.Name = "listBoxItems";
			this.buttonUp.Text = "Up";
			this.buttonUp.Location = new System.Drawing.Point(240, 10);
			this.buttonUp.Name = "buttonUp";
			this.buttonUp.Click += delegate { MoveSelected(-1); };
			this.buttonDown.Text = "Down";
			this.buttonDown.Location = new System.Drawing.Point(240, 40);
			this.buttonDown.Name = "buttonDown";
			this.buttonDown.Click += delegate { MoveSelected(1); };
			this.buttonOK.DialogResult = DialogResult.OK;
			this.Controls.AddRange(new Control[] { this.listBoxItems, this.buttonUp, this.buttonDown });
			// OK and Cancel at the bottom right, a fixed dialog centred on its owner.
			this.buttonOK.Text = "OK";
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Location = new System.Drawing.Point(159, 221);
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(240, 221);
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(325, 255);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "OptionSortSetNameDialog";
			this.ResumeLayout(false);
		}
	}
}
