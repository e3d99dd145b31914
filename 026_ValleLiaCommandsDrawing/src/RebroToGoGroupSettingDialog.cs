/*
 * Edits one export group: a process name, an object-tree kind chosen from the tree panel's setting
 * names, and a node of that kind's tree. The EntityTreePanel setter fills the kinds and the
 * OutputEntityTreeInfo setter takes a copy of the given group. Both setters refresh the controls
 * through ShowInfo and FillHierarchy. On OK the inputs are validated and written into the dialog's
 * copy; the object passed to the setter is not changed by the dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Tools;
using ComboBox = System.Windows.Forms.ComboBox;
using Label = System.Windows.Forms.Label;
using TextBox = System.Windows.Forms.TextBox;
using Button = System.Windows.Forms.Button;
using EntityTreeNode = ValleLia.Tools.EntityTreeNode;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// One group of the Rebro-to-Go export: its process name, the object tree kind it is taken
	/// from and the node of that tree whose branches become the groups (none: the whole tree).
	/// OK refuses an empty process name and one that another group already uses.
	/// </summary>
	public class RebroToGoGroupSettingDialog : Form
	{
		private Label labelProcessName;
		private TextBox textBoxProcessName;
		private Label labelKindName;
		private ComboBox comboBoxKindName;
		private Label labelHierarchy;
		private ComboBox comboBoxHierarchy;
		private Button okButton;
		private Button cancelButton;
		private EntityTreePanel entityTreePanel;
		/// <summary>
		/// Always a private copy; the setter replaces it rather than writing into the caller's
		/// object.
		/// </summary>
		private ToRebroToGoInfo.EntityTreeInfo outputEntityTreeInfo = new ToRebroToGoInfo.EntityTreeInfo();
		/// <summary>
		/// Runs parallel to the comboBoxHierarchy items: index 0 is "" for the whole tree, and the
		/// rest are node names in listed order.
		/// </summary>
		private readonly List<string> hierarchyNames = new List<string>();

		public RebroToGoGroupSettingDialog()
		{
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>種類と階層を取る系統管理パネル</summary>
		public EntityTreePanel EntityTreePanel
		{
			get { return this.entityTreePanel; }
			set
			{
				this.entityTreePanel = value;
				this.comboBoxKindName.Items.Clear();
				if (value != null)
				{
					this.comboBoxKindName.Items.AddRange(value.Settings.GetSettingNamesWithExternalArray());
				}
				this.ShowInfo();
			}
		}

		/// <summary>ほかのグループが使っている工程名</summary>
		public StringCollection UsingProcessNames { get; set; }

		/// <summary>編集するグループ。OK のあとは入力した値を持つ新しいもの</summary>
		public ToRebroToGoInfo.EntityTreeInfo OutputEntityTreeInfo
		{
			get { return this.outputEntityTreeInfo; }
			set
			{
				this.outputEntityTreeInfo = new ToRebroToGoInfo.EntityTreeInfo();
				if (value != null)
				{
					this.outputEntityTreeInfo.Copy(value);
				}
				this.ShowInfo();
			}
		}

		private void ShowInfo()
		{
			this.textBoxProcessName.Text = this.outputEntityTreeInfo.ProcessName ?? "";
			// A saved kind name that is not in the list falls back to the first kind; with no
			// kinds the selection stays at -1.
			int index = this.comboBoxKindName.Items.IndexOf(this.outputEntityTreeInfo.KindName ?? "");
			if (index < 0 && this.comboBoxKindName.Items.Count > 0)
			{
				index = 0;
			}
			this.comboBoxKindName.SelectedIndex = index;
			// Called directly because setting SelectedIndex to its current value raises no change
			// event.
			this.FillHierarchy();
		}

		/// <summary>選んだ種類の木の節をすべて (字下げして) 並べる。先頭の空欄は木全体</summary>
		private void FillHierarchy()
		{
			this.comboBoxHierarchy.Items.Clear();
			this.hierarchyNames.Clear();
			this.comboBoxHierarchy.Items.Add("(すべて)");
			this.hierarchyNames.Add("");
			int kind = this.comboBoxKindName.SelectedIndex;
			if (this.entityTreePanel != null && kind >= 0)
			{
				// The selected kind's index is used as the position in the panel's settings value
				// list.
				EntityTreeNode root = this.entityTreePanel.GetEntityTreeNode(this.entityTreePanel.Settings.get_ValueList(kind));
				if (root != null)
				{
					this.AddNodes(root, 0);
				}
			}
			int index = this.hierarchyNames.IndexOf(this.outputEntityTreeInfo.HierarchyPath ?? "");
			// A stored path that no longer exists selects the whole tree.
			this.comboBoxHierarchy.SelectedIndex = index < 0 ? 0 : index;
		}

		private void AddNodes(EntityTreeNode node, int depth)
		{
			if (node.Nodes == null)
			{
				return;
			}
			foreach (EntityTreeNode child in node.Nodes)
			{
				// Nodes are listed depth-first with two spaces per level, so children A (holding
				// A1) and B list as "A", "  A1", "B".
				this.comboBoxHierarchy.Items.Add(new string(' ', depth * 2) + child.Text);
				this.hierarchyNames.Add(child.Name);
				this.AddNodes(child, depth + 1);
			}
		}

		private void comboBoxKindName_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.FillHierarchy();
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// Surrounding spaces are trimmed before the checks and are not stored.
			string name = this.textBoxProcessName.Text.Trim();
			if (name.Length == 0)
			{
				ValleLia.Application.MessageBox.ShowError("工程名を入力してください。", this.Text);
				return;
			}
			if (this.UsingProcessNames != null && this.UsingProcessNames.Contains(name))
			{
				ValleLia.Application.MessageBox.ShowError("工程名「" + name + "」はすでに使われています。", this.Text);
				return;
			}
			if (this.comboBoxKindName.SelectedIndex < 0)
			{
				ValleLia.Application.MessageBox.ShowError("種類を選択してください。", this.Text);
				return;
			}
			this.outputEntityTreeInfo.ProcessName = name;
			this.outputEntityTreeInfo.KindName = (string)this.comboBoxKindName.SelectedItem;
			// Max falls back to the whole tree when nothing is selected.
			this.outputEntityTreeInfo.HierarchyPath = this.hierarchyNames[System.Math.Max(0, this.comboBoxHierarchy.SelectedIndex)];
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void InitializeComponent()
		{
			this.labelProcessName = new Label();
			this.textBoxProcessName = new TextBox();
			this.labelKindName = new Label();
			this.comboBoxKindName = new ComboBox();
			this.labelHierarchy = new Label();
			this.comboBoxHierarchy = new ComboBox();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			this.labelProcessName.Location = new System.Drawing.Point(10, 13);
			this.labelProcessName.Size = new System.Drawing.Size(80, 20);
			this.labelProcessName.Text = "工程名";
			this.textBoxProcessName.Location = new System.Drawing.Point(95, 10);
			this.textBoxProcessName.Size = new System.Drawing.Size(235, 20);
			this.labelKindName.Location = new System.Drawing.Point(10, 43);
			this.labelKindName.Size = new System.Drawing.Size(80, 20);
			this.labelKindName.Text = "種類";
			this.comboBoxKindName.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxKindName.Location = new System.Drawing.Point(95, 40);
			this.comboBoxKindName.Size = new System.Drawing.Size(235, 20);
			this.comboBoxKindName.SelectedIndexChanged += new EventHandler(this.comboBoxKindName_SelectedIndexChanged);
			this.labelHierarchy.Location = new System.Drawing.Point(10, 73);
			this.labelHierarchy.Size = new System.Drawing.Size(80, 20);
			this.labelHierarchy.Text = "階層";
			this.comboBoxHierarchy.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxHierarchy.Location = new System.Drawing.Point(95, 70);
			this.comboBoxHierarchy.Size = new System.Drawing.Size(235, 20);
			this.okButton.Location = new System.Drawing.Point(164, 105);
			this.okButton.Size = new System.Drawing.Size(80, 26);
			this.okButton.Text = "OK";
			this.okButton.Click += new EventHandler(this.okButton_Click);
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(250, 105);
			this.cancelButton.Size = new System.Drawing.Size(80, 26);
			this.cancelButton.Text = "キャンセル";
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(340, 141);
			this.Controls.Add(this.labelProcessName);
			this.Controls.Add(this.textBoxProcessName);
			this.Controls.Add(this.labelKindName);
			this.Controls.Add(this.comboBoxKindName);
			this.Controls.Add(this.labelHierarchy);
			this.Controls.Add(this.comboBoxHierarchy);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RebroToGoGroupSettingDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "グループ設定";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
