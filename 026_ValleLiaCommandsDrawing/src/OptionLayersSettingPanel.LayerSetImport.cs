/*
 * Holds the private helpers of the layer settings panel. They edit layer groups, keep sort keys in
 * step across the facility tabs, recompute each layer item's division, decide whether copy and
 * paste are enabled, convert between grid rows and LayerInfo, and switch tabs. The import path
 * starts in the reader overload of ImportLayerSetFile, which fills fresh collections from the
 * file's sections, strips layers that carry a Filename, and names a single unnamed set. The second
 * overload then lets the user pick sets and merges the purposes, parts subsets and custom line
 * patterns they reference into copies of the parent dialog's collections. It merges the sets by
 * name, reports what was added, and rebuilds the combo box and grid. The panel's fields
 * layerItems, layerCreateItems, purposeInfos, partsSubSetInfos, tabSettings and currentTabIndex
 * are shared by all these methods.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Specialized;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using DataGridViewColumnCollection = System.Windows.Forms.DataGridViewColumnCollection;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 図面プロパティー画面のレイヤーの対比表アイテム編集
	/// </summary>
	public partial class OptionLayersSettingPanel : UserControl, ValleLia.Forms.ILocalSettingsLayerCreateItemsPanel, ValleLia.Forms.ISharingSettingsPanel
	{
		#region プライベートメソッド
		/// <summary>
		/// Does nothing unless the parent dialog agrees to enter edit mode. UpdateGroupNames runs
		/// first so the group dialog starts from the grid's current groups. On OK the new group
		/// list is stored, and only local items (ExternalID 0) have their group names fixed up.
		/// </summary>
		private void EditGroupOrder()
		{
			if (parentDialog.EnterEditMode() == false)
			{
				GC.KeepAlive(this);
				return;
			}

			UpdateGroupNames();

			LayersSettingGroupEditDialog dlg = new LayersSettingGroupEditDialog();
			dlg.LayerGroups = CurrentLayerGroups;
			if (Application.ModalDialog.Show(dlg, this) == DialogResult.OK)
			{
				CurrentLayerGroups = dlg.LayerGroups;

				// Deletions are applied before renames, and each item is matched by its group name
				// as it stood before the dialog's result was applied.
				if (dlg.Dels.Count > 0)
				{
					foreach (LayerItem item in layerItems)
					{
						if (item.ExternalID == 0
							&& !string.IsNullOrEmpty(item.GroupName)
							&& dlg.Dels.Contains(item.GroupName))
						{
							// Items whose group was deleted are moved to the fixed group name
							// "Unset group" rather than being left with an empty name.
							item.GroupName = "Unset group";
						}
					}
				}

				if (dlg.Renames.Count > 0)
				{
					foreach (LayerItem item in layerItems)
					{
						if (item.ExternalID == 0
							&& !string.IsNullOrEmpty(item.GroupName)
							&& dlg.Renames.ContainsKey(item.GroupName))
						{
							item.GroupName = dlg.Renames[item.GroupName];
						}
					}
				}

				// The expand state is saved before InitDataGridView and restored after it, so
				// rebuilding the grid keeps the same folders open.
				SaveExpandFolder(TabIndex);
				InitDataGridView();
				LoadExpandFolder(TabIndex);
			}
		}

		/// <summary>
		/// Tabs 2, 4, 5 and 6 share one sort order; any other index does nothing. The base tab's
		/// sort keys and reverse flag are copied to the other three. For example, base 5 copies to
		/// tabs 2, 4 and 6, and base 2 copies to 4, 5 and 6.
		/// </summary>
		private void SyncFacilitySorter(int baseTabIndex)
		{
			if (baseTabIndex == 2 || (baseTabIndex >= 4 && baseTabIndex <= 6))
			{
				List<string> sortKeys;
				// When the base is tab 2 itself, the copy into tab 2 is skipped.
				if (baseTabIndex != 2)
				{
					sortKeys = tabSettings[baseTabIndex].SortKeys;
					tabSettings[2].CopySortKeys(sortKeys);
					tabSettings[2].SortReverse = tabSettings[baseTabIndex].SortReverse;
				}

				for (int n = 4; n < 7; n++)
				{
					if (n != baseTabIndex)
					{
						sortKeys = tabSettings[baseTabIndex].SortKeys;
						tabSettings[n].CopySortKeys(sortKeys);
						tabSettings[n].SortReverse = tabSettings[baseTabIndex].SortReverse;
					}
				}
			}
		}

		/// <summary>
		/// Recomputes the division of every layer item and then redraws the grid, sort glyphs,
		/// focus and button states, because divisions feed the displayed grouping.
		/// </summary>
		private void UpdateDivision()
		{
			foreach (LayerItem item in layerItems)
			{
				UpdateDivision(item);
			}

			// 表示更新
			InitDataGridView();
			SetColumnSortGlyph();

			dataGridView.Focus();

			// ボタン有効・無効
			SetButtonEnable();
		}

		// 区分設定更新
		private void UpdateDivision(LayerItem item)
		{
			// External items (nonzero ExternalID) are never altered.
			if (item.ExternalID != 0)
			{
				return;
			}

			if (item.Category == LayerInfo.LayerCategory.FacilityEquipment)
			{
				// A facility-equipment item whose purpose is not registered has its division and
				// purpose chosen again. The choice uses the Kind of the PurposeCategory whose
				// GroupName equals the item's current Division. If no category matches, kind stays
				// null and this block changes nothing.
				if (!purposeInfos.Infos.ContainsKey(item.PurposeName))
				{
					// 用途が取得できない場合、用途と部材構成の再定義および、
					// 区分設定するようにする。
					string kind = null;

					// item.division を見て、配管用途、ダクト用途、電気用途で初期化
					foreach (PurposeCategory category in Application.PurposeList)
					{
						if (category.GroupName == item.Division)
						{
							kind = category.Kind;
							break;
						}
					}

					if (!string.IsNullOrEmpty(kind))
					{
						if (kind == "配管")
						{
							item.Division = "衛生－給排水";
							// The boolean argument selects between the pipe purpose (true) and the
							// duct purpose (false).
							item.PurposeName = purposeInfos.FindNameByUnestablishedPipeOrDuct(true);
						}
						else if (kind == "ダクト")
						{
							item.Division = "空調－ダクト";
							item.PurposeName = purposeInfos.FindNameByUnestablishedPipeOrDuct(false);
						}
						else if (kind == "電気")
						{
							item.Division = "電気";
							item.PurposeName = purposeInfos.FindNameByElectricSubSetName(
								PartsSubSetFunctions.GetElectricSubSetNames(item.PartsSubSetName));
						}
						else // 汎用であれば未定義として扱う
						{
							// Any other kind demotes the item to an undefined layer with no
							// purpose or subset. The early return also skips the final division
							// step.
							item.Division = "汎用";
							item.PurposeName = "";
							item.PartsSubSetName = "";
							item.Category = LayerInfo.LayerCategory.Undefined;
							return;
						}
					}
				}

				// もし部材構成が未定義であれば、部材構成を再定義する。
				if (partsSubSetInfos.Infos.ContainsKey(item.PartsSubSetName) == false
					&& purposeInfos.Infos.ContainsKey(item.PurposeName))
				{
					PurposeInfo info = purposeInfos.Infos[item.PurposeName];
					if (info.IsElectric())
					{
						List<string> subSetNames = PartsSubSetFunctions.GetElectricSubSetNames(item.PartsSubSetName);
						// Electric purposes use the three subset names derived from the current
						// subset name. The first registered one, in order 0 to 2, wins. With any
						// other count, or none registered, the subset is left as it was.
						if (subSetNames != null && subSetNames.Count == 3)
						{
							// 用途名3パターンのサブセット名のうち設定されているものを最優先に採用
							for (int n = 0; n < 3; n++)
							{
								// 用途名3パターンのサブセット名は登録チェック など必要なし
								if (partsSubSetInfos.Infos.ContainsKey(subSetNames[n]))
								{
									PartsSubSetInfo subSetInfo = partsSubSetInfos.Infos[subSetNames[n]];
									item.PartsSubSetName = subSetInfo.Name;
									break;
								}
							}
						}
					}
					else
					{
						// For pipe or duct purposes, the first entry in partsSubSetOrder that is
						// registered and matches the purpose's kind against the sheets is chosen.
						// A purpose that is neither pipe nor duct matches nothing here.
						bool found = false;
						for (int n = 0; n < partsSubSetOrder.Count; n++)
						{
							string subSetName = partsSubSetOrder[n];
							if (partsSubSetInfos.Infos.ContainsKey(subSetName) == false)
							{
								continue;
							}

							PartsSubSetInfo subSetInfo = partsSubSetInfos.Infos[subSetName];
							if ((info.IsPipe() && PartsSubSetFunctions.IsPipe(subSetInfo, sheets))
								|| (info.IsDuct() && PartsSubSetFunctions.IsDuct(subSetInfo, sheets)))
							{
								item.PartsSubSetName = subSetInfo.Name;
								found = true;
								break;
							}
						}

						// 優先度のないもの
						if (found == false)
						{
							// The fallback scans every registered subset in the dictionary's key
							// order and takes the first one of the right kind.
							foreach (string subSetName in partsSubSetInfos.Infos.Keys)
							{
								PartsSubSetInfo subSetInfo = partsSubSetInfos.Infos[subSetName];
								if ((info.IsPipe() && PartsSubSetFunctions.IsPipe(subSetInfo, sheets))
									|| (info.IsDuct() && PartsSubSetFunctions.IsDuct(subSetInfo, sheets)))
								{
									item.PartsSubSetName = subSetInfo.Name;
									break;
								}
							}
						}
					}
				}
			}

			// The division is taken from the purpose's Category through Application.PurposeList.
			// Without a registered purpose, architectural outline layers get "建築" and everything
			// else gets "汎用".
			if (!string.IsNullOrEmpty(item.PurposeName)
				&& purposeInfos.Infos.ContainsKey(item.PurposeName))
			{
				// 区分設定("配管", "ダクト", "電気")
				string division = purposeInfos.Infos[item.PurposeName].Category;
				PurposeCategory category = Application.PurposeList[division];
				// If PurposeList has no category for that name, the division is left unchanged.
				if (category != null)
				{
					item.Division = category.GroupName;
				}
			}
			else if (item.Category == LayerInfo.LayerCategory.ArchitecturalOutline)
			{
				item.Division = "建築";
			}
			else
			{
				// 用途未設定区分「汎用」
				item.Division = "汎用";
			}
		}

		/// <summary>
		/// Copy is refused when any visible selected row is a folder or an external item. Hidden
		/// selected rows are ignored, so a selection with no visible rows still returns true.
		/// </summary>
		private bool CanCopy()
		{
			int folderCount = 0;
			int libCount = 0;
			foreach (DataGridViewRow row in dataGridView.SelectedRows)
			{
				if (!row.Visible)
				{
					continue;
				}
				Item item = row.Tag as Item;
				if (item.IsFolder)
				{
					++folderCount;
				}
				if (item.ExternalID != 0)
				{
					++libCount;
				}
			}
			if (libCount > 0 || folderCount > 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Uses the same folder and external-item test as CanCopy. It also needs a paste
		/// destination from GetPasteFolder and copied data that holds at least one item.
		/// </summary>
		private bool CanPaste()
		{
			int folderCount = 0;
			int libCount = 0;
			foreach (DataGridViewRow row in dataGridView.SelectedRows)
			{
				if (!row.Visible)
				{
					continue;
				}
				Item item = row.Tag as Item;
				if (item.IsFolder)
				{
					++folderCount;
				}
				if (item.ExternalID != 0)
				{
					++libCount;
				}
			}
			if (libCount > 0 || folderCount > 0)
			{
				return false;
			}
			FolderItem pasteFolder = GetPasteFolder();
			if (pasteFolder == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (copyData == null || copyData.Items.Count == 0)
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Builds a new LayerInfo from a grid item, or returns null for a null item or an empty
		/// name. The single group name is stored in GroupNames under the key "グループ". An empty group
		/// leaves that dictionary empty.
		/// </summary>
		private LayerInfo GetLayerInfo(LayerItem item)
		{
			if (item != null && !string.IsNullOrEmpty(item.Name))
			{
				LayerInfo info = new LayerInfo();
				info.Name = item.Name;
				info.PenColor = item.PenColor;
				info.PenWidth = item.PenWidth;
				info.PenPattern = item.PenPattern;
				info.CgColor = item.CGColor;
				info.PurposeName = item.PurposeName;
				info.PartsSubSetName = item.PartsSubSetName;
				info.SinglePenWidth = item.SinglePenWidth;
				info.SinglePenPattern = item.SinglePenPattern;
				info.Category = item.Category;
				info.UseNotSearchColor = item.UseNotSearchColor;
				info.NotSearchColor = item.NotSearchColor;
				info.SearchPoint = item.SearchPoint;
				info.HideOfCreateLayout = item.HideOfCreateLayout;
				info.GroupNames = new Dictionary<string, string>();
				if (!string.IsNullOrEmpty(item.GroupName))
				{
					info.GroupNames["グループ"] = item.GroupName;
				}
				info.Division = item.Division;
				GC.KeepAlive(this);
				return info;
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// Copies the fields of a LayerInfo back onto a grid item. It returns false, and changes
		/// nothing, if either argument is null.
		/// </summary>
		private bool SetLayerInfo(LayerInfo info, LayerItem item)
		{
			if (info != null && item != null)
			{
				item.Name = info.Name;
				item.PenColor = info.PenColor;
				item.PenWidth = info.PenWidth;
				item.PenPattern = info.PenPattern;
				item.SinglePenWidth = info.SinglePenWidth;
				item.SinglePenPattern = info.SinglePenPattern;
				item.CGColor = info.CgColor;
				item.PurposeName = info.PurposeName;
				item.PartsSubSetName = info.PartsSubSetName;
				item.Category = info.Category;
				item.Division = info.Division;
				item.GroupName = info.GroupName;
				item.UseNotSearchColor = info.UseNotSearchColor;
				item.NotSearchColor = info.NotSearchColor;
				item.SearchPoint = info.SearchPoint;
				item.HideOfCreateLayout = info.HideOfCreateLayout;
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Rebuilds CurrentLayerInfos from the grid items, keyed by layer name. The dictionary is
		/// cleared even when there are no items. Items with empty names are skipped, and a later
		/// item with the same name overwrites an earlier one.
		/// </summary>
		private void UpdateLayerInfos()
		{
			CurrentLayerInfos.Infos.Clear();
			if (layerItems == null || layerItems.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}
			for (int n = 0; n < layerItems.Count; n++)
			{
				LayerInfo info = GetLayerInfo(layerItems[n]);
				if (info != null)
				{
					string name = info.Name;
					CurrentLayerInfos.Infos[name] = info;
				}
			}
			GC.KeepAlive(this);
		}

		private void UpdateTab()
		{
			// Saves the outgoing tab's column layout and expand state before currentTabIndex
			// changes. Doing it afterwards would write them into the new tab's settings. On the
			// first call (-1) only tab 0's expand state is stored.
			if (currentTabIndex >= 0 && currentTabIndex < tabSettings.Count)
			{
				tabSettings[currentTabIndex].Set(dataGridView.Columns);
				SaveExpandFolder(currentTabIndex);
			}
			else if (currentTabIndex == -1)
			{
				// 初回の格納
				SaveExpandFolder(0);
			}
			// Switches to the control's TabIndex, applies that tab's columns and folder key, then
			// rebuilds the grid and restores its expand state.
			currentTabIndex = TabIndex;
			DataGridViewColumnCollection columns = dataGridView.Columns;
			tabSettings[currentTabIndex].Apply(ref columns);
			folderKey1 = tabSettings[currentTabIndex].FolderKey;
			InitDataGridView();
			LoadExpandFolder(currentTabIndex);
			SetColumnSortGlyph();
			dataGridView.Focus();
			SetButtonEnable();
			ScrollToFirstSelectedRow();
		}

		private void SelectChangedLayerSetIndex()
		{
			// Takes the set chosen in the combo box, loads its tree data, then refreshes the
			// current tab with it.
			SelectedLayerSetIndex = comboBoxWithHeadline1.SelectedIndex;
			SetTreeData();
			UpdateTab();
		}

		/// <summary>
		/// Returns true if any layer set already uses the name. The comparison is exact and
		/// case-sensitive.
		/// </summary>
		private bool IsExistSettingName(string name)
		{
			foreach (LayerCreateItem item in layerCreateItems.Items)
			{
				if (item.Name == name)
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		private StringCollection GetExistSettingNames()
		{
			StringCollection names = new StringCollection();

			foreach (LayerCreateItem item in layerCreateItems.Items)
			{
				string name = item.Name;
				names.Add(name);
			}

			GC.KeepAlive(this);
			return names;
		}

		/// <summary>
		/// The selection dialog starts with every set from the file selected. Cancelling, or
		/// confirming with nothing selected, leaves the panel unchanged.
		/// </summary>
		private void ImportLayerSetFile(LayerCreateItems layerCreateItems, PurposeInfos purposeInfos, PartsSubSetInfos partsSubSetInfos, ValleLia.Tools.CustomPatterns customPatterns)
		{
			SelectLayerSetsDialog dialog = new SelectLayerSetsDialog(true);
			dialog.LayerCreateItems = layerCreateItems;
			dialog.SelectedLayerCreateItems = layerCreateItems;
			DialogResult result = Application.ModalDialog.Show(dialog);
			if (result != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}
			LayerCreateItems targets = GetLayerCreateItems();
			LayerCreateItems src = dialog.SelectedLayerCreateItems;
			if (src.Items.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}
			// Each accumulator starts as a copy of the parent dialog's current collection. A
			// firstN flag stays true until that category gains an entry, and it also decides
			// whether a ", " separator is needed before the next name.
			ValleLia.Tools.CustomPatterns customPatternsAdded = new ValleLia.Tools.CustomPatterns();
			string addedCustomPatternNames = "[Line class]\n";
			customPatternsAdded.Copy(parentDialog.GetCustomPatterns());
			bool first1 = true;
			PurposeInfos purposeInfosAdded = new PurposeInfos();
			string addedPurposeInfoNames = "[Use]\n";
			purposeInfosAdded.Copy(parentDialog.GetPurposeInfos());
			bool first2 = true;
			PartsSubSetInfos partsSubSetInfosAdded = new PartsSubSetInfos();
			string addedmPartsSubSetInfosNames = "[Materials]\n";
			partsSubSetInfosAdded.Copy(parentDialog.GetPartsSubSetInfos());
			bool first3 = true;
			UpdateLayerInfos();
			UpdateGroupNames();
			int SelectedLayerCreateItems = -1;
			foreach (LayerCreateItem item in src.Items)
			{
				//区分設定
				foreach (string key in item.LayerInfos.Infos.Keys)
				{
					LayerInfo layerInfo = item.LayerInfos.Infos[key];

					if (!string.IsNullOrEmpty(layerInfo.PurposeName))
					{
						// Purposes are looked up in the file's own collection. A purpose whose
						// name already exists locally is kept as is, and the file's version is not
						// used.
						PurposeInfo purposeInfo = purposeInfos.Infos[layerInfo.PurposeName];
						if (purposeInfosAdded.Infos.ContainsKey(purposeInfo.Name) == false)
						{
							purposeInfosAdded.Infos.Add(purposeInfo.Name, purposeInfo);
							if (first2)
							{
								first2 = false;
							}
							else
							{
								addedPurposeInfoNames += ", ";
							}
							addedPurposeInfoNames += purposeInfo.Name;
							// A custom pattern index from the file is mapped to the accumulated
							// set by pattern name. Find returning 0 means the name is absent, so
							// the pattern is added and its new index is used instead.
							if (ValleLia.Tools.CustomPatterns.IsCustomPattern(purposeInfo.SinglePenPattern))
							{
								short customPatternIndex = customPatternsAdded.Find(customPatterns[purposeInfo.SinglePenPattern].Name);
								if (customPatternIndex == 0)
								{
									float[] f = customPatterns[purposeInfo.SinglePenPattern].Pattern;
									customPatternIndex = customPatternsAdded.Add(customPatterns[purposeInfo.SinglePenPattern].Name, f);
									if (first1)
									{
										first1 = false;
									}
									else
									{
										addedCustomPatternNames += ", ";
									}
									addedCustomPatternNames += customPatternsAdded[customPatternIndex].Name;
								}
								purposeInfosAdded.Infos[purposeInfo.Name].SinglePenPattern = customPatternIndex;
							}
						}
					}

					// Parts subsets are added by name only. Existing names keep the local
					// definition.
					if (!string.IsNullOrEmpty(layerInfo.PartsSubSetName))
					{
						PartsSubSetInfo partsSubSetInfo = partsSubSetInfos.Infos[layerInfo.PartsSubSetName];
						if (partsSubSetInfosAdded.Infos.ContainsKey(partsSubSetInfo.Name) == false)
						{
							partsSubSetInfosAdded.Infos.Add(partsSubSetInfo.Name, partsSubSetInfo);
							if (first3)
							{
								first3 = false;
							}
							else
							{
								addedmPartsSubSetInfosNames += ", ";
							}
							addedmPartsSubSetInfosNames += partsSubSetInfo.Name;
						}
					}

					// The layer's own pen patterns are remapped the same way. For example, file
					// pattern "A" missing locally is added at new index k, and PenPattern becomes
					// k.
					if (ValleLia.Tools.CustomPatterns.IsCustomPattern(layerInfo.PenPattern))
					{
						short customPatternIndex = customPatternsAdded.Find(customPatterns[layerInfo.PenPattern].Name);
						if (customPatternIndex == 0)
						{
							float[] f = customPatterns[layerInfo.PenPattern].Pattern;
							customPatternIndex = customPatternsAdded.Add(customPatterns[layerInfo.PenPattern].Name, f);
							if (first1)
							{
								first1 = false;
							}
							else
							{
								addedCustomPatternNames += ", ";
							}
							addedCustomPatternNames += customPatternsAdded[customPatternIndex].Name;
						}
						layerInfo.PenPattern = customPatternIndex;
					}
					if (ValleLia.Tools.CustomPatterns.IsCustomPattern(layerInfo.SinglePenPattern))
					{
						short customPatternIndex = customPatternsAdded.Find(customPatterns[layerInfo.SinglePenPattern].Name);
						if (customPatternIndex == 0)
						{
							float[] f = customPatterns[layerInfo.SinglePenPattern].Pattern;
							customPatternIndex = customPatternsAdded.Add(customPatterns[layerInfo.SinglePenPattern].Name, f);
							if (first1)
							{
								first1 = false;
							}
							else
							{
								addedCustomPatternNames += ", ";
							}
							addedCustomPatternNames += customPatternsAdded[customPatternIndex].Name;
						}
						layerInfo.SinglePenPattern = customPatternIndex;
					}
				}

				// 置換設定
				int index = -1;
				for (int n = 0; n < targets.Items.Count; n++)
				{
					if (item.Name == targets.Items[n].Name)
					{
						index = n;
						break;
					}
				}
				if (index != -1)
				{
					// Overwrite replaces the existing set in place. SelectedLayerCreateItems
					// remembers the position of the first imported set so it can be selected
					// afterwards.
					if (dialog.Overwrite)
					{
						targets.Items[index] = item;
						if (SelectedLayerCreateItems == -1)
						{
							SelectedLayerCreateItems = index;
						}
					}
					else
					{
						// Without overwrite, the name gets the first unused suffix starting at
						// (2). For example, if "Plan" and "Plan(2)" exist, the import becomes
						// "Plan(3)" and is appended.
						int duplicateCount = 1;
						for (;;)
						{
							++duplicateCount;
							string newName = item.Name + "(" + duplicateCount + ")";
							int n;
							for (n = 0; n < targets.Items.Count; n++)
							{
								if (newName == targets.Items[n].Name)
								{
									break;
								}
							}
							if (n < targets.Items.Count)
							{
								continue;
							}
							item.Name = newName;
							targets.Items.Add(item);
							if (SelectedLayerCreateItems == -1)
							{
								SelectedLayerCreateItems = targets.Items.Count - 1;
							}
							break;
						}
					}
				}
				else
				{
					targets.Items.Add(item);
					if (SelectedLayerCreateItems == -1)
					{
						SelectedLayerCreateItems = targets.Items.Count - 1;
					}
				}
			}

			addedPurposeInfoNames += "\n";
			addedmPartsSubSetInfosNames += "\n";
			addedCustomPatternNames += "\n";
			// A message is shown only if something was added. Its header joins the categories in
			// the order Use, Materials, Line class with "・", and the name list of each added
			// category follows.
			if (!(first1 && first2 && first3))
			{
				string s = "";
				if (first2 == false)
				{
					s += "Use";
				}
				if (first3 == false)
				{
					if (s.Length > 0)
					{
						s += "・";
					}
					s += "Materials";
				}
				if (first1 == false)
				{
					if (s.Length > 0)
					{
						s += "・";
					}
					s += "Line class";
				}
				string disp = $"Added {s} which layer referred to.\n";
				if (first2 == false)
				{
					disp += addedPurposeInfoNames;
				}
				if (first3 == false)
				{
					disp += addedmPartsSubSetInfosNames;
				}
				if (first1 == false)
				{
					disp += addedCustomPatternNames;
				}
				Application.MessageBox.ShowInformation(disp);
				if (first1 == false)
				{
					// The merged patterns are set globally and also handed to the custom patterns
					// page so it shows the same list.
					Patterns.SetCustomPatterns(customPatternsAdded);
					ILocalSettingsCustomPatternsPanel panel = parentDialog.GetPagePanel("Commands.Drawing.CustomPatternsSettingPanel") as ILocalSettingsCustomPatternsPanel;
					if (panel == null)
					{
						GC.KeepAlive(this);
						return;
					}
					else
					{
						panel.SetCustomPatterns(customPatternsAdded);
					}
				}
				if (first3 == false)
				{
					// The panel switches to the merged subset and purpose collections and passes
					// them to their own settings pages, so later division updates can resolve the
					// imported names.
					this.partsSubSetInfos = partsSubSetInfosAdded;
					ILocalSettingsPartsSubSetInfosPanel panel = parentDialog.GetPagePanel("Commands.OptionPartsSubsetPanel") as ILocalSettingsPartsSubSetInfosPanel;
					if (panel == null)
					{
						GC.KeepAlive(this);
						return;
					}
					else
					{
						panel.SetPartsSubSetInfos(partsSubSetInfosAdded);
					}
				}
				if (first2 == false)
				{
					this.purposeInfos = purposeInfosAdded;
					ILocalSettingsPurposeInfosPanel panel = parentDialog.GetPagePanel("Commands.Facility.OptionPurposeConfigurePanel") as ILocalSettingsPurposeInfosPanel;
					if (panel == null)
					{
						GC.KeepAlive(this);
						return;
					}
					else
					{
						panel.SetPurposeInfos(purposeInfosAdded);
					}
				}
			}

			// The merged sets replace the panel's sets, and the combo box is refilled with their
			// names in order.
			this.layerCreateItems.Copy(targets);
			UpdatePanel(this.parentDialog);
			comboBoxWithHeadline1.Items.Clear();
			for (int n = 0; n < this.layerCreateItems.Items.Count; n++)
			{
				string text = this.layerCreateItems.Items[n].Name;
				comboBoxWithHeadline1.Items.Add(text);
			}

			// layerItems is cleared and the selection is set while initializing is true.
			// SelectChangedLayerSetIndex is then called directly to load the chosen set's tree and
			// tab.
			layerItems = null;
			initializing = true;
			comboBoxWithHeadline1.SelectedIndex = SelectedLayerCreateItems;
			SelectChangedLayerSetIndex();
			initializing = false;
		}

		/// <summary>
		/// 図面プロパティーの共有設定タイプインポート
		/// </summary>
		private void ImportLayerSetFile(SectionFileReader reader, string defaultLayerSetName)
		{
			// Reads sections until BeginSection returns null. Sections with unrecognized names are
			// skipped but still closed with EndSection.
			LayerCreateItems layerCreateItems = new LayerCreateItems();
			PurposeInfos purposeInfos = new PurposeInfos();
			PartsSubSetInfos partsSubSetInfos = new PartsSubSetInfos();
			ValleLia.Tools.CustomPatterns customPatterns = new ValleLia.Tools.CustomPatterns();
			for (;;)
			{
				string s = reader.BeginSection();
				if (s == null)
				{
					break;
				}
				try
				{
					if (s == "LayerInfos")
					{
						layerCreateItems.Read(reader.Stream);
					}
					else if (s == "PurposeInfos")
					{
						purposeInfos.Read(reader.Stream);
					}
					else if (s == "PartsSubSetInfos")
					{
						partsSubSetInfos.Read(reader.Stream);
					}
					else if (s == "CustomPatterns")
					{
						customPatterns.Read(reader.Stream);
					}
				}
				catch (Exception)
				{
					// Any exception while reading a section ends the import without applying
					// anything.
					return;
				}
				reader.EndSection();
			}

			//取り込んだパレットにフロアパレットでの図面レイヤーが含まれている場合は、削除する
			//（取り込んだパレットは、施設配置パレットでの利用を想定しているため）   2021.8.24
			foreach (LayerCreateItem item in layerCreateItems.Items)
			{
				// Layers that carry a Filename are removed from every imported set. Their keys are
				// collected first because removing entries while enumerating Values would break
				// the enumeration.
				List<string> ignoreLayerKeyNames = new List<string>();		//除去レイヤー名一時保存リスト
				foreach (LayerInfo info in item.LayerInfos.Infos.Values)
				{
					if (string.IsNullOrEmpty(info.Filename) == false)
					{
						ignoreLayerKeyNames.Add(info.KeyName);				//除去レイヤー名の保存
					}
				}
				if (ignoreLayerKeyNames.Count > 0)
				{
					foreach (string keyName in ignoreLayerKeyNames)			//キーに対する除去
					{
						item.LayerInfos.Infos.Remove(keyName);
					}
				}
			}

			// A file holding a single unnamed set gets the caller's default name, so it can be
			// shown and matched by name.
			if (layerCreateItems.Items.Count == 1
				&& string.IsNullOrEmpty(layerCreateItems.Items[0].Name))
			{
				layerCreateItems.Items[0].Name = defaultLayerSetName;
			}

			ImportLayerSetFile(layerCreateItems, purposeInfos, partsSubSetInfos, customPatterns);
		}
		#endregion
	}
}
