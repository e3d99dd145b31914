/*
 * Lists the purposes to be imported, grouped by category, and lets the user choose whether to
 * overwrite. The owner calls SetPurpose to fill the list, and each row's Tag holds its
 * PurposeInfo. When the dialog is shown, the overwrite checkbox is loaded from settings, and it is
 * saved back under the same key when the dialog closes. Pressing OK with an empty list shows an
 * error and keeps the dialog open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	partial class PurposeConfigureImportDialog
	{
		public PurposeConfigureImportDialog()
		{
			// If InitializeComponent or the font setup throws, the finally block disposes the
			// half-built form before the exception moves on.
			bool initialized = false;
			try
			{
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				okButton.Focus();
				GC.KeepAlive(this);
				initialized = true;
			}
			finally
			{
				if (!initialized)
					base.Dispose(true);
			}
		}

		public void SetPurpose(PurposeInfos infos, PurposeOrder purposeOrder)
		{
			listView1.Items.Clear();
			if (infos != null)
			{
				Dictionary<string, PurposeInfo> infos2 = infos.Infos;
				if (infos2 != null && infos2.Count != 0)
				{
					List<PurposeInfo> list = new List<PurposeInfo>();
					Dictionary<string, string> dictionary = new Dictionary<string, string>();
					// Entries named in purposeOrder come first, in that order, and the dictionary
					// records their keys so they are not added twice. For example, order [B, A]
					// with infos {A, B, C} adds B and then A, and C is handled below.
					for (int orderIndex = 0; orderIndex < purposeOrder.Count; orderIndex++)
					{
						string key = purposeOrder[orderIndex];
						if (infos.Infos.ContainsKey(key))
						{
							list.Add(infos.Infos[key]);
							dictionary[key] = key;
						}
					}
					int count = infos.Infos.Count;
					if (dictionary.Count < count)
					{
						foreach (string current in infos.Infos.Keys)
						{
							if (dictionary.ContainsKey(current))
								continue;
							bool found = false;
							// A leftover entry is kept only if its PurposeType matches the Name of
							// an item in some category of the application's purpose list;
							// otherwise it is not shown.
							for (int categoryIndex = 0; categoryIndex < ValleLia.Application.PurposeList.Count && !found; categoryIndex++)
							{
								for (int itemIndex = 0; itemIndex < ValleLia.Application.PurposeList[categoryIndex].Count; itemIndex++)
								{
									if (infos.Infos[current].PurposeType == ValleLia.Application.PurposeList[categoryIndex][itemIndex].Name)
									{
										found = true;
										break;
									}
								}
							}
							if (found)
							{
								list.Add(infos.Infos[current]);
							}
						}
					}
					foreach (PurposeInfo item in list)
					{
						ListViewItem value = listView1.Items.Add(item.Name, "    " + item.Name, "PurposeListItem");
						value.Tag = item;
						string category = item.Category;
						string name;
						// The group key and header fall back to the raw category unless the
						// category is known.
						string headerText = name = category;
						PurposeCategory purposeCategory = ValleLia.Application.PurposeList[category];
						if (purposeCategory != null)
						{
							name = purposeCategory.GroupName;
							headerText = purposeCategory.DisplayGroupName;
						}
						listView1.Groups.Add(name, headerText);
						listView1.Groups[name].Items.Add(value);
					}
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			// Only OK is checked, so Cancel still closes the dialog when the list is empty.
			if (DialogResult == DialogResult.OK && listView1.Items.Count == 0)
			{
				ValleLia.Application.MessageBox.ShowError("読み込む用途がありません。", Text);
				e.Cancel = true;
				GC.KeepAlive(this);
			}
		}

		private void Load()
		{
			string name = "PurposeConfigureImportDialog.OverWrite";
			// The checkbox defaults to checked when no setting has been stored.
			OverWrite = ValleLia.Application.Settings.GetBoolean(name, true);
			GC.KeepAlive(this);
		}

		private void Save()
		{
			string name = "PurposeConfigureImportDialog.OverWrite";
			ValleLia.Application.Settings.set_Boolean(name, OverWrite);
			GC.KeepAlive(this);
		}

		private void PurposeConfigureImportDialog_Shown(object sender, EventArgs e)
		{
			Load();
		}

		private void PurposeConfigureImportDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			Save();
		}
	}
}
