/*
 * Works on its own copy of the groups. originalNames runs parallel to that copy and holds the name
 * each row had when the dialog opened. Add, rename, delete and move change both lists at the same
 * index, then UpdateList rebuilds the list box and selects the affected row. After OK the caller
 * reads LayerGroups, Dels and Renames; all three are computed against the opening names, so a
 * group renamed twice reports only its first and final names.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Edits the layer group list: add, rename, delete and reorder. LayerGroups gives the edited
	/// copy; Dels holds the deleted names and Renames maps old names to new ones (by the names the
	/// groups had when the dialog opened), so that the caller can move its layers along.
	/// </summary>
	public class LayersSettingGroupEditDialog : Form
	{
		private ListBox listBoxGroups;
		private TextBox textBoxName;
		private Button buttonAdd;
		private Button buttonRename;
		private Button buttonDelete;
		private Button buttonUp;
		private Button buttonDown;
		private Button okButton;
		private Button cancelButton;
		private LayerGroups layerGroups = new LayerGroups();
		// The name each listed group had when the dialog opened; null for added groups.
		private List<string> originalNames = new List<string>();
		/// <summary>
		/// Opening names of deleted groups; a group added and then deleted again leaves no entry.
		/// </summary>
		private List<string> dels = new List<string>();

		public LayersSettingGroupEditDialog()
		{
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
		}

		private void InitializeComponent()
		{
			this.listBoxGroups = new ListBox();
			this.textBoxName = new TextBox();
			this.buttonAdd = new Button();
			this.buttonRename = new Button();
			this.buttonDelete = new Button();
			this.buttonUp = new Button();
			this.buttonDown = new Button();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			this.listBoxGroups.Location = new Point(12, 12);
			this.listBoxGroups.Size = new Size(240, 220);
			this.listBoxGroups.SelectedIndexChanged += (s, e) => {
				if (listBoxGroups.SelectedIndex >= 0) textBoxName.Text = layerGroups[listBoxGroups.SelectedIndex].Name;
			};
			this.textBoxName.Location = new Point(12, 240);
			this.textBoxName.Size = new Size(240, 22);
			Button[] buttons = { buttonAdd, buttonRename, buttonDelete, buttonUp, buttonDown };
			string[] texts = { "追加", "名前変更", "削除", "上へ", "下へ" };
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].Location = new Point(264, 12 + i * 30);
				buttons[i].Size = new Size(84, 24);
				buttons[i].Text = texts[i];
				this.Controls.Add(buttons[i]);
			}
			this.buttonAdd.Click += (s, e) => AddGroup(textBoxName.Text);
			this.buttonRename.Click += (s, e) => RenameGroup(listBoxGroups.SelectedIndex, textBoxName.Text);
			this.buttonDelete.Click += (s, e) => DeleteGroup(listBoxGroups.SelectedIndex);
			this.buttonUp.Click += (s, e) => MoveGroup(listBoxGroups.SelectedIndex, -1);
			this.buttonDown.Click += (s, e) => MoveGroup(listBoxGroups.SelectedIndex, 1);
			this.okButton.Location = new Point(192, 276);
			this.okButton.Size = new Size(75, 24);
			this.okButton.Text = "OK";
			this.okButton.DialogResult = DialogResult.OK;
			this.cancelButton.Location = new Point(273, 276);
			this.cancelButton.Size = new Size(75, 24);
			this.cancelButton.Text = "キャンセル";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(360, 312);
			this.Controls.Add(this.listBoxGroups);
			this.Controls.Add(this.textBoxName);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "LayersSettingGroupEditDialog";
			this.Text = "グループの編集";
			this.ResumeLayout(false);
		}

		public LayerGroups LayerGroups
		{
			get { return layerGroups; }
			set
			{
				layerGroups = new LayerGroups();
				// Clearing both lists starts rename and delete tracking fresh for the newly given
				// groups.
				originalNames.Clear();
				dels.Clear();
				if (value != null)
				{
					// Copies of the groups, so that a cancelled edit leaves the caller's groups as they were.
					foreach (LayerGroup group in value)
					{
						layerGroups.Add(group.Name, group.Visible);
						originalNames.Add(group.Name);
					}
				}
				UpdateList(-1);
			}
		}

		public List<string> Dels
		{
			get { return dels; }
		}

		// Old name to new name of the groups renamed since the dialog opened.
		public Dictionary<string, string> Renames
		{
			get
			{
				Dictionary<string, string> renames = new Dictionary<string, string>();
				for (int i = 0; i < layerGroups.Count; i++)
				{
					// Added groups (null) are skipped, and a group renamed back to its opening
					// name gives no entry. For example, "A" renamed to "B" and then to "C" yields
					// only A to C.
					if (originalNames[i] != null && originalNames[i] != layerGroups[i].Name)
					{
						renames[originalNames[i]] = layerGroups[i].Name;
					}
				}
				return renames;
			}
		}

		private void UpdateList(int selectedIndex)
		{
			listBoxGroups.Items.Clear();
			foreach (LayerGroup group in layerGroups)
			{
				listBoxGroups.Items.Add(group.Name);
			}
			if (selectedIndex >= 0 && selectedIndex < listBoxGroups.Items.Count)
			{
				listBoxGroups.SelectedIndex = selectedIndex;
			}
		}

		private bool CheckName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				MessageBox.ShowWarning("グループ名を入力してください。", Text);
				return false;
			}
			// The name is checked against the edited groups, not the opening names, so the name of
			// a deleted group can be used again.
			if (layerGroups.Contains(name))
			{
				MessageBox.ShowWarning("すでに同じグループ名があります。", Text);
				return false;
			}
			return true;
		}

		private void AddGroup(string name)
		{
			if (!CheckName(name))
			{
				return;
			}
			layerGroups.Add(name, true);
			// Keeps originalNames the same length as layerGroups; null marks the group as new.
			originalNames.Add(null);
			UpdateList(layerGroups.Count - 1);
		}

		private void RenameGroup(int index, string name)
		{
			if (index < 0 || !CheckName(name))
			{
				return;
			}
			layerGroups[index].Name = name;
			UpdateList(index);
		}

		private void DeleteGroup(int index)
		{
			if (index < 0)
			{
				return;
			}
			// Only groups that existed at opening are reported, by their opening name even if they
			// were renamed first.
			if (originalNames[index] != null)
			{
				dels.Add(originalNames[index]);
			}
			layerGroups.RemoveAt(index);
			originalNames.RemoveAt(index);
			// Selects the row that moved into the deleted position, or the new last row; when the
			// list is now empty, Count - 1 is -1 and nothing is selected.
			UpdateList(System.Math.Min(index, layerGroups.Count - 1));
		}

		private void MoveGroup(int index, int step)
		{
			int target = index + step;
			// Moving the first row up (target -1) or the last row down (target Count) does
			// nothing, and so does a click with no selection.
			if (index < 0 || target < 0 || target >= layerGroups.Count)
			{
				return;
			}
			LayerGroup group = layerGroups[index];
			// The opening name moves with its group, so Renames still pairs each group with its
			// own old name.
			string originalName = originalNames[index];
			layerGroups.RemoveAt(index);
			originalNames.RemoveAt(index);
			layerGroups.Insert(target, group);
			originalNames.Insert(target, originalName);
			UpdateList(target);
		}
	}
}
