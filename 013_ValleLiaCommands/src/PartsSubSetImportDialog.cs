using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands
{
	/// <summary>
	/// Chooses what to read from a parts subset file: which subsets (a check tree grouped as
	/// "group\kind\name"), whether the different-connection settings come too, and how the
	/// subsets meet the drawing's own: added beside them (same names skipped), written over the
	/// same names, or written after deleting the drawing's subsets of the groups read.
	/// PipeNames and DuctNames come in as the pipe and duct subsets of the file; on OK they keep
	/// only the ones still checked, so an empty list tells the caller that group is not read.
	/// </summary>
	public class PartsSubSetImportDialog : Form
	{
		private readonly ThreeStateCheckTreeView threeStateCheckTreeView;
		private readonly CheckBox checkBoxPartsSubset;
		private readonly CheckBox checkBoxDifferentConnections;
		private readonly GroupBox groupBoxSubsets;
		private readonly RadioButton radioButtonAdd;
		private readonly RadioButton radioButtonOverWrite;
		private readonly RadioButton radioButtonDeleteWrite;
		private readonly Button okButton;
		private readonly Button cancelButton;

		/// <summary>The prefix of the keys this dialog keeps its last choices under.</summary>
		protected virtual string SettingsKey
		{
			get { return "PartsSubSetImportDialog"; }
		}

		/// <summary>The pipe subsets of the file; on OK only the checked ones are left.</summary>
		public StringCollection PipeNames = new StringCollection();

		/// <summary>The duct subsets of the file; on OK only the checked ones are left.</summary>
		public StringCollection DuctNames = new StringCollection();

		public PartsSubSetImportDialog()
		{
			Text = "材料サブセットの読み込み";
			ShowIcon = false;
			ShowInTaskbar = false;
			MinimizeBox = false;
			MaximizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 460);
			MinimumSize = new Size(300, 360);

			checkBoxPartsSubset = new CheckBox { Text = "材料サブセット", AutoSize = true, Location = new Point(12, 12) };
			groupBoxSubsets = new GroupBox
			{
				Location = new Point(12, 36),
				Size = new Size(336, 270),
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
			};
			threeStateCheckTreeView = new ThreeStateCheckTreeView
			{
				Location = new Point(8, 16),
				Size = new Size(320, 246),
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
			};
			groupBoxSubsets.Controls.Add(threeStateCheckTreeView);

			radioButtonAdd = new RadioButton { Text = "追加（同じ名前のサブセットは読み込まない）", AutoSize = true, Location = new Point(20, 314), Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Checked = true };
			radioButtonOverWrite = new RadioButton { Text = "上書き（同じ名前のサブセットを置き換える）", AutoSize = true, Location = new Point(20, 336), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
			radioButtonDeleteWrite = new RadioButton { Text = "削除して読み込み（読み込む分類の既存サブセットを削除）", AutoSize = true, Location = new Point(20, 358), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
			checkBoxDifferentConnections = new CheckBox { Text = "異なる接続方法", AutoSize = true, Location = new Point(12, 388), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };

			okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(80, 26), Location = new Point(180, 424), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			cancelButton = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, Size = new Size(80, 26), Location = new Point(268, 424), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			AcceptButton = okButton;
			CancelButton = cancelButton;

			Controls.AddRange(new Control[] { checkBoxPartsSubset, groupBoxSubsets, radioButtonAdd, radioButtonOverWrite, radioButtonDeleteWrite, checkBoxDifferentConnections, okButton, cancelButton });

			checkBoxPartsSubset.CheckedChanged += (sender, e) => UpdateSubsetEnabled();
			Shown += PartsSubSetImportDialog_Shown;
			FormClosed += PartsSubSetImportDialog_FormClosed;
			Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>Whether subsets are read.</summary>
		public bool PartsSubsetChecked
		{
			get { return checkBoxPartsSubset.Checked; }
			set { checkBoxPartsSubset.Checked = value; }
		}

		/// <summary>Whether the different-connection settings are read.</summary>
		public bool DifferentConnectionsChecked
		{
			get { return checkBoxDifferentConnections.Checked; }
			set { checkBoxDifferentConnections.Checked = value; }
		}

		/// <summary>Subsets of the same name are replaced by the ones read.</summary>
		public bool PartsSubsetOverWrite
		{
			get { return radioButtonOverWrite.Checked; }
		}

		/// <summary>The drawing's subsets of the groups read are deleted before reading.</summary>
		public bool PartsSubsetDeleteWrite
		{
			get { return radioButtonDeleteWrite.Checked; }
		}

		/// <summary>Fills the tree with the subset keys ("group\kind\name"), all checked.</summary>
		public void SetSubSets(StringCollection names, IComparer sorter)
		{
			threeStateCheckTreeView.TreeViewNodeSorter = sorter;
			threeStateCheckTreeView.InitImageList("Folder", "File");
			threeStateCheckTreeView.SetNodes(names, '\\');
			threeStateCheckTreeView.SetCheckBoxOfAll(true);
			threeStateCheckTreeView.ExpandAll();
		}

		/// <summary>The names of the subsets the user unticked.</summary>
		public StringCollection GetUnCheckedSubSetNames()
		{
			return threeStateCheckTreeView.GetUnCheckedChildNames();
		}

		/// <summary>Whether the file has subsets; without any, the subset choices are off.</summary>
		public void SetPartsSubsetExist(bool exist)
		{
			checkBoxPartsSubset.Enabled = exist;
			checkBoxPartsSubset.Checked = exist;
			UpdateSubsetEnabled();
		}

		/// <summary>Whether the file has different-connection settings; without them the choice is off.</summary>
		public void SetDifferentConnectionsExist(bool exist)
		{
			checkBoxDifferentConnections.Enabled = exist;
			checkBoxDifferentConnections.Checked = exist;
		}

		private void UpdateSubsetEnabled()
		{
			bool enabled = checkBoxPartsSubset.Enabled && checkBoxPartsSubset.Checked;
			groupBoxSubsets.Enabled = enabled;
			radioButtonAdd.Enabled = enabled;
			radioButtonOverWrite.Enabled = enabled;
			radioButtonDeleteWrite.Enabled = enabled;
		}

		/// <summary>
		/// On OK, closing is refused when nothing is chosen, or only subsets are chosen and none
		/// is checked. Otherwise the pipe and duct lists are cut down to the checked subsets
		/// (to nothing when subsets are not read).
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			if (DialogResult != DialogResult.OK)
			{
				return;
			}
			bool subsets = checkBoxPartsSubset.Enabled && PartsSubsetChecked;
			bool connections = checkBoxDifferentConnections.Enabled && DifferentConnectionsChecked;
			if (!subsets && !connections)
			{
				Application.MessageBox.ShowError("読み込む項目が選択されていません。", Text);
				e.Cancel = true;
				return;
			}
			StringCollection unchecked_ = GetUnCheckedSubSetNames();
			if (subsets && !connections && !threeStateCheckTreeView.ContainsChecked())
			{
				Application.MessageBox.ShowError("読み込む材料サブセットがありません。", Text);
				e.Cancel = true;
				return;
			}
			PipeNames = KeepChecked(PipeNames, subsets, unchecked_);
			DuctNames = KeepChecked(DuctNames, subsets, unchecked_);
		}

		private static StringCollection KeepChecked(StringCollection names, bool subsets, StringCollection uncheckedNames)
		{
			StringCollection result = new StringCollection();
			if (names == null || !subsets)
			{
				return result;
			}
			foreach (string name in names)
			{
				if (!uncheckedNames.Contains(name))
				{
					result.Add(name);
				}
			}
			return result;
		}

		/// <summary>The last way of reading is offered again; the caller's exist flags decide the checks.</summary>
		private void PartsSubSetImportDialog_Shown(object sender, EventArgs e)
		{
			string mode = Application.Settings.GetString(SettingsKey + ".ReadMode", "Add");
			radioButtonOverWrite.Checked = mode == "OverWrite";
			radioButtonDeleteWrite.Checked = mode == "DeleteWrite";
			radioButtonAdd.Checked = !radioButtonOverWrite.Checked && !radioButtonDeleteWrite.Checked;
			UpdateSubsetEnabled();
			threeStateCheckTreeView.Focus();
		}

		private void PartsSubSetImportDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			string mode = PartsSubsetOverWrite ? "OverWrite" : PartsSubsetDeleteWrite ? "DeleteWrite" : "Add";
			Application.Settings.set_String(SettingsKey + ".ReadMode", mode);
		}
	}
}
