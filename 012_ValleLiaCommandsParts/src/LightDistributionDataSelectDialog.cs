/*
 * Shows the standard lighting-fixture data files as a one-column-per-field pick list and returns
 * the chosen fixture's UniqueKey through Value. The constructor only builds the list view and the
 * OK/Cancel buttons. The Load handler fills the list from the standard folder, preselects any item
 * whose key matches a Value set before showing, and then attaches a FormClosing handler. That
 * handler copies the selected row's key into Value on OK, or turns OK into Cancel when nothing is
 * selected.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 標準の照明器具データの選択ダイアログ（照明器具データパネルの「標準」ボタンが開く）。
	/// 標準フォルダの照明器具データ（UniqueKey.xml）を品番・器具名で一覧にし、選んだ器具の
	/// UniqueKey を Value に返します。標準フォルダはここでは言語に関わらず一つです
	/// （Directories.Parts.ProgramLuminousPlannerStandard）。
	/// </summary>
	public class LightDistributionDataSelectDialog : Form
	{
		/// <summary>
		/// Each row shows the part number and fixture name, and carries the fixture's UniqueKey in
		/// Tag; the closing handler reads the key back from there.
		/// </summary>
		private readonly ListView listView = new ListView();

		public LightDistributionDataSelectDialog(SpotPartsTreeLanguage language)
		{
			this.SuspendLayout();
			this.Text = "照明器具データの選択";
			this.MinimizeBox = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(520, 400);
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			listView.Location = new System.Drawing.Point(8, 8);
			listView.Size = new Size(504, 346);
			listView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			listView.View = System.Windows.Forms.View.Details;
			listView.FullRowSelect = true;
			listView.MultiSelect = false;
			listView.HideSelection = false;
			listView.Columns.Add("品番", 160);
			listView.Columns.Add("器具名", 320);
			// A double-click with no row selected does nothing. Otherwise the dialog closes as OK,
			// and the FormClosing handler set up in OnLoad copies the key.
			listView.DoubleClick += delegate { if (listView.SelectedItems.Count > 0) { DialogResult = DialogResult.OK; Close(); } };
			this.Controls.Add(listView);

			Button buttonOK = new Button();
			buttonOK.Text = "OK";
			buttonOK.Size = new Size(80, 26);
			buttonOK.Location = new System.Drawing.Point(342, 366);
			buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonOK.DialogResult = DialogResult.OK;
			Button buttonCancel = new Button();
			buttonCancel.Text = "キャンセル";
			buttonCancel.Size = new Size(80, 26);
			buttonCancel.Location = new System.Drawing.Point(432, 366);
			buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonCancel.DialogResult = DialogResult.Cancel;
			this.Controls.Add(buttonOK);
			this.Controls.Add(buttonCancel);
			// Enter and Esc map to these buttons, so both closing paths pass through the same
			// FormClosing handler.
			this.AcceptButton = buttonOK;
			this.CancelButton = buttonCancel;
			this.ResumeLayout(false);
			this.Load += new EventHandler(OnLoad);
		}

		/// <summary>選ばれた器具の UniqueKey（開く前に渡すと、その器具を選んで開く）</summary>
		public string Value { get; set; }

		/// <summary>
		/// Runs on Load, so a Value assigned after construction but before ShowDialog can still
		/// drive the preselection below.
		/// </summary>
		private void OnLoad(object sender, EventArgs e)
		{
			string folder = ValleLia.Application.Directories.Parts.ProgramLuminousPlannerStandard;
			// A missing folder leaves the list empty; pressing OK then returns Cancel through the
			// closing handler.
			if (!Directory.Exists(folder))
				return;
			listView.BeginUpdate();
			foreach (string path in Directory.GetFiles(folder, "*.xml"))
			{
				LightDistributionData data = new LightDistributionData();
				// Files that fail to load or have an empty UniqueKey are skipped, so every row's
				// Tag is a non-empty key.
				if (!data.LoadXml(path) || string.IsNullOrEmpty(data.UniqueKey))
					continue;
				ListViewItem item = new ListViewItem(new string[] { data.H_Name, data.Name1 });
				item.Tag = data.UniqueKey;
				listView.Items.Add(item);
				// A null or unmatched Value selects nothing.
				if (data.UniqueKey == Value)
				{
					item.Selected = true;
					item.EnsureVisible();
				}
			}
			listView.EndUpdate();
			// Attached once per Load. Only an OK result changes Value, so Cancel or the close box
			// leaves Value as the caller passed it.
			this.FormClosing += delegate
			{
				if (DialogResult == DialogResult.OK)
				{
					// Demoting OK to Cancel here means a caller never sees OK while Value still
					// holds the key it passed in.
					if (listView.SelectedItems.Count == 0)
						DialogResult = DialogResult.Cancel;
					else
						Value = (string)listView.SelectedItems[0].Tag;
				}
			};
		}
	}
}
