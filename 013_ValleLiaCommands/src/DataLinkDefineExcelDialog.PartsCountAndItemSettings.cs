/*
 * Drives the search-results side of the Excel data-link dialog. It shows the hit count and the
 * "current / total" pager, gathers property IDs and distinct value candidates from the found
 * entities, decides which drop icon the result grid shows over the spreadsheet, and runs the
 * property picker. It also stores and restores the grid's item list in
 * dataLinkSetting.RebroSearch. On an OK or Abort close it validates the layout and writes the
 * Excel link setting back. The methods share searchResults, searchResultsPropertyIDs,
 * keyPropertyIDs, dgvResultManager and propertySelectData.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Shading;

namespace ValleLia.Commands
{
	public partial class DataLinkDefineExcelDialog : System.Windows.Forms.Form, IHelpTopic, IMoveFocusByEnterKey
	{
		
		/// <summary>
		/// Returns the total count of the entry for dataLinkTypeName in searchResults. Returns 0
		/// when searchResults is null or has no such entry.
		/// </summary>
		private int GetPartsCount()
		{
			if (searchResults != null && searchResults.Contains(dataLinkTypeName))
			{
				int n = searchResults[dataLinkTypeName].TotalCount();
				GC.KeepAlive(this);
				return n;
			}
			GC.KeepAlive(this);
			return 0;
		}
		
		private void ShowPartsCount(int count)
		{
			// The count label and the pager stay hidden while elBoardLink is set. The pager is
			// also hidden when there are no hits.
			labelCount.Text = string.Format("{0} 件", count);
			labelCount.Visible = (elBoardLink == null);
			if (count > 0)
			{
				searchEntityIncrementPanel.Visible = (elBoardLink == null);
				ShowCurrentDisplayPartsCount(count);
			}
			else
			{
				searchEntityIncrementPanel.Visible = false;
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Draws "current / total" for the 1-based position displayPartsInfoIndex + 1. The current
		/// number is left-padded by the difference in digit counts plus one space. Example: count
		/// 120 gives n1 = 3, and index 4 gives current 5 with n2 = 1, so three spaces are added: "
		/// 5 / 120".
		/// </summary>
		private void ShowCurrentDisplayPartsCount(int count)
		{
			// This guard is needed because Log10(0) is negative infinity, so the digit math below
			// would be meaningless for zero.
			if (count == 0)
			{
				searchEntityIncrementPanel.Visible = false;
				GC.KeepAlive(this);
				return;
			}
			searchEntityIncrementPanel.Visible = (elBoardLink == null);
			int n1 = (int)System.Math.Log10(count) + 1;
			int n2 = (int)System.Math.Log10(displayPartsInfoIndex + 1) + 1;
			string space = new string(' ', n1 - n2 + 1);
			searchEntityCount.Text = space + string.Format("{0} / {1}", displayPartsInfoIndex + 1, count);
			// Decrement is enabled from the second item on, and increment up to the next-to-last
			// item.
			buttonDecrement.Enabled = ((displayPartsInfoIndex + 1) >= 2);
			buttonIncrement.Enabled = ((displayPartsInfoIndex + 1) < count);
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Adds the common key of each usable property on the entity to searchResultsPropertyIDs,
		/// at most once per key. checkedIDs is shared across calls, so an ID accepted once is not
		/// re-examined for later entities. IDs that are skipped, or that have no PropertyInfo, are
		/// not recorded and get checked again.
		/// </summary>
		private void UnionPropertyIDs(DbEntity dbentity, StringCollection checkedIDs)
		{
			foreach (string item in dbentity.GetPropertyIDs())
			{
				if (!checkedIDs.Contains(item) && dbentity.GetPropertyState(item) != DbEntity.PropertyState.Nothing)
				{
					PropertyInfo property = Application.PropertyInfos[item];
					if (property != null)
					{
						// Drawing-type cells are excluded, except the one phase-voltage ID and the
						// PartsStemValue./PartsStemItem. families.
						if (property.CellType == PropertyCellType.Drawing && item != "ElBoardManagementPrimaryTable.ElParentPhaseVoltage" && !item.StartsWith("PartsStemValue.") && !item.StartsWith("PartsStemItem."))
						{
							continue;
						}
						// Several raw IDs can map to one common key, so duplicates are checked on
						// the key, not on the raw ID.
						string newID = Command.GetDataLinkPropertyIDCommonKey(item);
						if (!searchResultsPropertyIDs.Contains(newID))
						{
							searchResultsPropertyIDs.Add(newID);
						}
						checkedIDs.Add(item);
					}
				}
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Resolves each search item's ID in dbentities and merges the properties of each match. It
		/// returns the matches in searchItemArray order; IDs that are not found are skipped.
		/// </summary>
		private DbEntities UnionPropertyIDs(DbEntities dbentities, PartsSearchPanel.SearchItem[] searchItemArray, StringCollection checkedIDs)
		{
			DbEntities results = new DbEntities();
			for (int i = 0; i < searchItemArray.Length; i++)
			{
				PartsSearchPanel.SearchItem item = searchItemArray[i];
				DbEntity dbentity = dbentities.Find(item.ID);
				if (dbentity != null)
				{
					UnionPropertyIDs(dbentity, checkedIDs);
					results.Add(dbentity);
				}
			}
			GC.KeepAlive(this);
			return results;
		}
		
		/// <summary>
		/// Returns whether the result grid should show a drop icon and writes the icon through
		/// iconType. Every path returning false leaves iconType unchanged. Parts arrangement mode,
		/// or the absence of a main cell range frame, gives false.
		/// </summary>
		private bool IsShowIconDatagridViewResult(ref IconType iconType)
		{
			if (PartsArrangementMode)
			{
				return false;
			}
			else if (spreadsheetGearView.FrameList.GetMainCellRangeFrame() == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			else
			{
				iconType = IconType.Both;
				switch (Mode)
				{
					// With two or more selected properties, the icon becomes Cancel in two cases.
					// In marker design mode, that is any selection that is not a "Marker." ID, or
					// is Marker.Comments, or is a marker pin ID. Otherwise it is any image-type
					// ID. A single selection always keeps Both.
					case DialogMode.PropertyIDToCell:
						{
							var list = dgvResultManager.GetSelectedPropertyInfoList();
							if (isDrawingMarkerDesignMode)
							{
								if (list.Count >= 2)
								{
									foreach (var item in list)
									{
										if ((item.ID.StartsWith("Marker.") && (item.ID != "Marker.Comments")) && !IsMarkerPinPropertyID(item.ID))
										{
											continue;
										}
										else
										{
											iconType = IconType.Cancel;
											GC.KeepAlive(this);
											return true;
										}
									}
								}
							}
							else if (list.Count >= 2)
							{
								foreach (var item in list)
								{
									if (IsImageTypePropertyID(item.ID))
									{
										iconType = IconType.Cancel;
										GC.KeepAlive(this);
										return true;
									}
								}
							}
							GC.KeepAlive(this);
							return true;
						}
					// With mapping, Cancel is shown when the selected cell is outside the main
					// range frame or more than one row is selected. It is also shown when a single
					// selection has the image-type prefix; otherwise Both is kept.
					case DialogMode.PropertyIDToCellWithMapping:
						if (!spreadsheetGearView.IsSelectedCellInMainRangeFrame())
						{
							iconType = IconType.Cancel;
							GC.KeepAlive(this);
							return true;
						}
						else if (dataGridViewResult.SelectedRows.Count <= 1)
						{
							if (dgvResultManager.ContainsSelectedPropertyIDsStartsWith(GetImageTypePropertyPrefix()))
							{
								iconType = IconType.Cancel;
							}
							GC.KeepAlive(this);
							return true;
						}
						else
						{
							iconType = IconType.Cancel;
							return true;
						}
					// Any other dialog mode shows no icon.
					default:
						return false;
				}
			}
		}
		
		/// <summary>
		/// Runs the property picker. It returns (true, item) on OK. It returns (true, null) on OK
		/// when the picked non-reserved ID has no PropertyInfo. It returns (false, null) on any
		/// other result. A null editItem means adding.
		/// </summary>
		private Tuple<bool, PropertyIDItem> ShowSelectDialog(PropertyIDItem editItem)
		{
			DataLinkDefineExcelPropertySelectDialog dialog = new DataLinkDefineExcelPropertySelectDialog(LoadedExternalPropertyNames, CustomPropertySettings);
			// Every ID already in the result grid is passed once in UsedPropertyIDs.
			foreach (var item in dgvResultManager.GetProperties())
			{
				string ID = item.ID;
				if (!dialog.UsedPropertyIDs.Contains(ID))
				{
					dialog.UsedPropertyIDs.Add(item.ID);
				}
			}
			dialog.IsAdd = editItem == null;
			dialog.Command = Command;
			DataLinkExcelPropertySelectData tmpData;
			if (isDrawingMarkerDesignMode)
			{
				dialog.CategoryDict = CreateDrawingMarkerAllowableProperties().CategoryDict;
			}
			else
			{
				dialog.CategoryDict = CreateAllowableProperties(DataLinkDefineExcelPropertySettingDialog.DialogType.Item).CategoryDict;
			}
			// State saved by a previous Abort wins over editItem. It is consumed here, so it is
			// restored at most once.
			if ((tmpData = propertySelectData) != null)
			{
				dialog.SetResumeData(tmpData);
				propertySelectData = null;
			}
			else if (editItem != null)
			{
				dialog.PropertyCategoryName = editItem.Category;
				dialog.PropertyKey = editItem.Name;
			}
			DialogResult result = Application.ModalDialog.Show(dialog, this, "Cmd.DataLinkDefineExcelPropertySelectDialog.Size");
			if (result == DialogResult.OK)
			{
				string ID = dialog.PropertyID;
				// Reserved value-list IDs keep the dialog's own category and name. Other IDs are
				// reduced to their common key, and their category and name are taken from
				// PropertyInfos.
				if (GetReservedPropertiesNoInnerProperty().ContainsName(ID))
				{
					PropertyIDItem newItem = new PropertyIDItem();
					newItem.IsKey = keyPropertyIDs.Contains(ID);
					newItem.ID = ID;
					newItem.Category = dialog.PropertyCategoryName;
					newItem.Name = dialog.PropertyKey;
					GC.KeepAlive(this);
					return new Tuple<bool, PropertyIDItem>(true, newItem);
				}
				else
				{
					string commonKey = Command.GetDataLinkPropertyIDCommonKey(ID);
					PropertyInfo propertyInfo = Application.PropertyInfos[commonKey];
					if (propertyInfo != null)
					{
						PropertyIDItem newItem = new PropertyIDItem();
						newItem.IsKey = keyPropertyIDs.Contains(propertyInfo.ID);
						newItem.ID = propertyInfo.ID;
						newItem.Category = propertyInfo.Category;
						newItem.Name = propertyInfo.Name;
						GC.KeepAlive(this);
						return new Tuple<bool, PropertyIDItem>(true, newItem);
					}
					return new Tuple<bool, PropertyIDItem>(true, null);
				}
			}
			else if (result == DialogResult.Abort)
			{
				// On Abort the picker's state is saved so that the next ShowSelectDialog call
				// resumes from it. A SpuitablePanel is then attached over the spreadsheet view,
				// with its own mouse-click handler.
				propertySelectData = dialog.GetResumeData();
				SpuitablePanel panel = new SpuitablePanel();
				panel.SpuitableControl = spreadsheetGearView;
				panel.UseScrollBar = true;
				panel.UseMouseWheel = true;
				panel.UseControls.Add(panelZoom);
				panel.MouseClick += SpuitablePanel_SpreadsheetGearViewMouseClick;
				panel.Attach(this);
			}
			return new Tuple<bool, PropertyIDItem>(false, null);
		}
		
		/// <summary>
		/// Builds, for the current data-link type, a map from each Parts./Custom./HyperLink. common
		/// key to the sorted distinct property texts found on the hit entities. If there are no
		/// hits, the map is empty.
		/// </summary>
		private Dictionary<string, List<string>> CreateCandidateDict()
		{
			Dictionary<string, List<string>> tmpCandidateDict = new Dictionary<string, List<string>>();
			if (!searchResults.Contains(dataLinkTypeName))
			{
				GC.KeepAlive(this);
				return tmpCandidateDict;
			}
			else
			{
				// The entry maps a DbEntities container ID to the entity IDs inside it. Containers
				// missing from searchEntities, and IDs that do not resolve to an Entity, are
				// skipped.
				UInt32CollectionDictionary partsIDDict = searchResults[dataLinkTypeName];
				foreach (uint dbentitiesID in partsIDDict.Keys)
				{
					DbEntities dbentities = searchEntities.Find(dbentitiesID);
					if (dbentities != null)
					{
						foreach (uint dbentityID in partsIDDict[dbentitiesID])
						{
							Entity entity = dbentities.Find(dbentityID) as Entity;
							if (entity == null)
							{
								continue;
							}
							else
							{
								foreach (string propertyID in entity.GetPropertyIDs())
								{
									if (propertyID.StartsWith("Parts.") || propertyID.StartsWith("Custom.") || propertyID.StartsWith("HyperLink."))
									{
										// Unknown IDs, IDs with state Nothing and Drawing-type
										// cells contribute no candidates.
										if (!Application.PropertyInfos.Contains(propertyID))
										{
											continue;
										}
										else
										{
											if (entity.GetPropertyState(propertyID) == DbEntity.PropertyState.Nothing)
											{
												continue;
											}
											else
											{
												if (Application.PropertyInfos[propertyID].CellType == PropertyCellType.Drawing)
												{
													continue;
												}
												else
												{
													string propertyText = entity.GetPropertyText(propertyID);
													// Texts from raw IDs sharing a common key merge into
													// one list. Example: texts "B", "A" and "B" end up
													// as ["A", "B"] after the sort below.
													string key = Command.GetDataLinkPropertyIDCommonKey(propertyID);
													if (!tmpCandidateDict.ContainsKey(key))
													{
														tmpCandidateDict[key] = new List<string>();
													}
													if (!tmpCandidateDict[key].Contains(propertyText))
													{
														tmpCandidateDict[key].Add(propertyText);
													}
													continue;
												}
											}
										}
									}
								}
							}
						}
					}
				}
				foreach (var item in tmpCandidateDict.Keys)
				{
					tmpCandidateDict[item].Sort();
				}
				GC.KeepAlive(this);
				return tmpCandidateDict;
			}
		}
		
		/// <summary>
		/// Rebuilds the grid rows from the category/name pairs saved by SaveItemSettingParameter.
		/// IDs and key flags are recomputed from the current value list and PropertyInfos. Each
		/// added ID is also registered in searchResultsPropertyIDs.
		/// </summary>
		private void LoadItemSettingParameter()
		{
			DataLinkRebro rebro = dataLinkSetting.RebroSearch;
			DataLinkSpreadsheetGearView spreadsheetGeatView = spreadsheetGearView;
			ValueList valueList = Application.ValueLists[spreadsheetGeatView.ValueListID];
			StringCollection existIDs = new StringCollection();
			foreach (DataLinkRebro.PropertyItem item in rebro.PrevPropertyItems)
			{
				// These two categories are the non-property items returned by GetDataLinkCategory.
				// They are resolved by name through the spreadsheet's value list. A name not in
				// the list, a missing list, or ElBoardLink is dropped.
				if (item.Category == "プロパティ以外の項目" || item.Category == "プロパティ以外の項目(イメージ)")
				{
					if (valueList != null && valueList.ContainsValue(item.Name))
					{
						string propertyID = valueList.get_NameOfValue(item.Name);
						if (propertyID != "ElBoardLink")
						{
							var temp = new PropertyIDItem();
							temp.IsKey = keyPropertyIDs.Contains(propertyID);
							temp.ID = propertyID;
							temp.Category = item.Category;
							temp.Name = item.Name;
							dgvResultManager.AddPropertyInfo(temp, "");
							if (!searchResultsPropertyIDs.Contains(propertyID))
							{
								searchResultsPropertyIDs.Add(propertyID);
							}
						}
					}
				}
				else
				{
					string name = item.Name;
					string category = item.Category;
					// Ordinary properties resolve by category and name. Only the first match's
					// common key is used, and existIDs keeps each key once. Pairs that match
					// nothing are dropped.
					System.Collections.Specialized.StringCollection ids = Application.PropertyInfos.GetIDs(category, name);
					if (ids.Count != 0)
					{
						string ID = Command.GetDataLinkPropertyIDCommonKey(ids[0]);
						if (!existIDs.Contains(ID))
						{
							existIDs.Add(ID);
							var temp = new PropertyIDItem();
							temp.IsKey = keyPropertyIDs.Contains(ID);
							temp.ID = ID;
							temp.Category = item.Category;
							temp.Name = item.Name;
							dgvResultManager.AddPropertyInfo(temp, "");
							if (!searchResultsPropertyIDs.Contains(ID))
							{
								searchResultsPropertyIDs.Add(ID);
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Replaces the stored list with the grid's current rows. Only category and name are kept.
		/// </summary>
		private void SaveItemSettingParameter()
		{
			DataLinkRebro rebro = dataLinkSetting.RebroSearch;
			rebro.PrevPropertyItems.Clear();
			foreach (PropertyIDItem IL in dgvResultManager.GetProperties())
			{
				DataLinkRebro.PropertyItem pItem = new DataLinkRebro.PropertyItem();
				pItem.Category = IL.Category;
				pItem.Name = IL.Name;
				rebro.PrevPropertyItems.Add(pItem);
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// True when any previous item setting is stored.
		/// </summary>
		private bool ExistItemSettingParameter()
		{
			bool isExist = (dataLinkSetting.RebroSearch.PrevPropertyItems.Count > 0);
			GC.KeepAlive(this);
			return isExist;
		}
		
		private void ClearItemSettingParameter()
		{
			DataLinkRebro rebro = dataLinkSetting.RebroSearch;
			rebro.PrevPropertyItems.Clear();
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Picks the reserved value list. Parts arrangement and normal mode use the spreadsheet's
		/// list, and marker design mode uses "DataLinkFixedProperties". Only normal mode filters:
		/// it copies the list without ElBoardLink and Marker.-prefixed names. The other modes
		/// return the looked-up list as is, and a missing list yields an empty new one.
		/// </summary>
		private ValueList GetReservedPropertiesNoInnerProperty()
		{
			ValueList org;
			if (PartsArrangementMode)
			{
				var ssg = spreadsheetGearView;
				org = Application.ValueLists[ssg.ValueListID];
			}
			else if (isDrawingMarkerDesignMode)
			{
				string markerListName = "DataLinkFixedProperties";
				org = Application.ValueLists[markerListName];
			}
			else
			{
				var ssg = spreadsheetGearView;
				org = Application.ValueLists[ssg.ValueListID];
			}
			ValueList results = new ValueList();
			if (org == null)
			{
				GC.KeepAlive(this);
				return results;
			}
			if (!PartsArrangementMode && !isDrawingMarkerDesignMode)
			{
				foreach (ValueListItem item in org)
				{
					string nameElBoardLink = "ElBoardLink";
					if (item.Name == nameElBoardLink)
					{
						continue;
					}
					if (!isDrawingMarkerDesignMode)
					{
						string namePrefixMarker = "Marker.";
						if (item.Name.StartsWith(namePrefixMarker))
						{
							continue;
						}
					}
					results.Add(item);
				}
				GC.KeepAlive(this);
				return results;
			}
			else
			{
				return org;
			}
		}
		
		/// <summary>
		/// Viewpoint and Expression IDs go to the image variant of the non-property category; all
		/// other IDs go to the plain one.
		/// </summary>
		private string GetDataLinkCategory(string propertyID)
		{
			if (propertyID.StartsWith("DataLink.Viewpoint") || propertyID.StartsWith("DataLink.Expression"))
			{
				GC.KeepAlive(this);
				return "プロパティ以外の項目(イメージ)";
			}
			else
			{
				return "プロパティ以外の項目";
			}
		}
		
		/// <summary>
		/// Reads the spuit value cache from TemporaryParameters in two passes. First, each key
		/// shaped "DataLinkSpuitCache|&lt;key&gt;|…" gets a fresh empty collection, which discards
		/// anything already cached for it. Then the values stored under "&lt;prefix&gt;0" up to
		/// "&lt;prefix&gt;Count-1" are read. cachePropValues stays null when no such key exists.
		/// </summary>
		private void LoadPropertyValuesCache()
		{
			foreach (var key in Application.TemporaryParameters.Keys)
			{
				if (key.StartsWith("DataLinkSpuitCache"))
				{
					char[] tmpChars = new char[] { '|' };
					string[] splited = key.Split(tmpChars);
					if (splited.Length >= 2)
					{
						if (cachePropValues == null)
						{
							cachePropValues = new Dictionary<string, StringCollection>();
						}
						string orgKey = splited[1];
						cachePropValues[orgKey] = new StringCollection();
					}
				}
			}
			if (cachePropValues != null)
			{
				foreach (var key in cachePropValues.Keys)
				{
					string tmpKey = string.Format("DataLinkSpuitCache|{0}|", key);
					int tmpCount = Application.TemporaryParameters.GetInt32(tmpKey + "Count", 0);
					for (int i = 0; i < tmpCount; i++)
					{
						// Empty values and repeats are skipped. Example: Count 2 with values "x"
						// and "x" caches just ["x"].
						string value = Application.TemporaryParameters.GetString($"{tmpKey}{i}", "");
						if (!string.IsNullOrEmpty(value) && !cachePropValues[key].Contains(value))
						{
							cachePropValues[key].Add(value);
						}
					}
				}
			}
			GC.KeepAlive(this);
		}
		
		public virtual string GetHelpTopic()
		{
			// A null help topic is returned as an empty string.
			return string.IsNullOrEmpty(helpTopic) ? "" : helpTopic;
		}
		
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this, -1);
		}
		
		// フォームを表示します。
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// The saved splitter width is kept per mode under this prefix. Parts arrangement first
			// sets DPI-scaled defaults, so that a saved width (default -1 means none) can override
			// them.
			string prefix = "CmdPanel.DataLinkDefineExcelDialog.";
			if (PartsArrangementMode)
			{
				prefix += "PartsArrangement.";
				splitContainer.Panel1MinSize = Application.DpiHelper.ToDevice(80);
				splitContainer.SplitterDistance = Application.DpiHelper.ToDevice(189);
			}
			else
			{
				prefix += "DataLink.";
			}
			string name = "PropertyPain.Width";
			int prevWidth = Application.Parameters.GetInt32(prefix + name, -1);
			if (prevWidth >= 0)
			{
				splitContainer.SplitterDistance = prevWidth;
			}
			spreadsheetGearView.ShowHiddenCells = ShowHiddenCells;
			if (isShowStaticItemWarning)
			{
				Application.MessageBox.ShowWarning("手動で入力した固定文字のセルがロックされているため、手動で入力した固定文字が表現できません。緑枠のみ表示します。", Text);
			}
			if (isShowAddedSheetsWarning)
			{
				Application.MessageBox.ShowInformation("設定を反映するシートが見つかりません。仮のシートを追加し、設定を退避しました。\n※Excelファイルにシートは追加されません。", Text);
			}
			// The search is queued with BeginInvoke after Refresh. The form is painted first, and
			// the search runs after OnShown returns.
			if (!isPartsArrangementMode)
			{
				Refresh();
				if (isShownWithSearch)
				{
					BeginInvoke(new Action(SearchEntitiesToDataGridViewResult));
				}
				else
				{
					BeginInvoke(new Action(PreviousSearchEntitiesToDataGridViewResult));
				}
			}
		}
		
		// フォームが閉じられています。
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// The ElBoardLink dialog is closed on every close. Settings are written only when the
			// result is OK or Abort.
			base.OnFormClosing(e);
			CloseElBoardLinkDialog();
			if (DialogResult == DialogResult.OK || DialogResult == DialogResult.Abort)
			{
				// 設定クラスに情報を記録する
				if (dataLinkSetting != null)
				{
					// A changed keyword or search method marks the search result dirty so that it
					// is redone.
					string tmpSearchKeyWord = textBoxSearchWord.Text.Trim();
					if (dataLinkSetting.RebroSearch.SearchKeyWord != tmpSearchKeyWord)
					{
						isDirtySearchResult = true;
						dataLinkSetting.RebroSearch.SearchKeyWord = tmpSearchKeyWord;
					}
					if ((int)dataLinkSetting.RebroSearch.SearchTypeIndex != comboBoxSearchMethod.SelectedIndex)
					{
						isDirtySearchResult = true;
						dataLinkSetting.RebroSearch.SearchTypeIndex = (uint)comboBoxSearchMethod.SelectedIndex;
					}
					// The key IDs are replaced, not merged. Marker design mode uses its own fixed
					// set.
					dataLinkSetting.RebroSearch.KeyPropertyIDs.Clear();
					if (isDrawingMarkerDesignMode)
					{
						dataLinkSetting.RebroSearch.SetDrawingMarkerKeyPropertyIDs();
					}
					else
					{
						var tmpKeys = keyPropertyIDs;
						dataLinkSetting.RebroSearch.KeyPropertyIDs.AddRange(tmpKeys);
					}
				}
				var cellRange = GetCellRange();
				bool isShowErrorLog = false;
				var tmpAttrItemList = new List<DataLinkAttrItem>();
				// A failed attribute list cancels the close. isShowErrorLog chooses between the
				// floor-value error and the count/room cell mismatch error.
				if (!TryGetAttrItemList(tmpAttrItemList, ref isShowErrorLog))
				{
					if (isShowErrorLog == true)
					{
						Application.MessageBox.ShowError("フロアの値が正しく取得できません。フロアの設定を確認してください。", Text);
						e.Cancel = true;
					}
					else
					{
						Application.MessageBox.ShowError("台数と部屋のセルが一致しません。セルの結合の状態を確認してください。", Text);
						e.Cancel = true;
					}
					GC.KeepAlive(this);
					return;
				}
				if (PartsArrangementMode)
				{
					// In parts arrangement, every key property must appear among the attribute
					// items, and there must be at least as many items as grid rows. Example: keys
					// {A, B} with items A and C leave B unmatched, so the close is cancelled.
					var tmpKeyIds = new List<string>(this.keyPropertyIDs);
					foreach (var item in tmpAttrItemList)
					{
						foreach (var propID in tmpKeyIds)
						{
							if (item.PropertyID == propID)
							{
								tmpKeyIds.Remove(propID);
								break;
							}
						}
						if (tmpKeyIds.Count == 0) { break; }
					}
					if (tmpKeyIds.Count > 0 || tmpAttrItemList.Count < this.dgvResultManager.Count)
					{
						Application.MessageBox.ShowError("プロパティ項目がすべて設定されていません。", Text);
						e.Cancel = true;
						GC.KeepAlive(this);
						return;
					}
				}
				// Static items are appended after that check, so they do not count toward it.
				var tmpStaticAttrItemList = GetStaticItemList();
				tmpAttrItemList.AddRange(tmpStaticAttrItemList);
				cellRange.CellLength = wkCellLength;
				setting.CellRange = cellRange;
				setting.AttrItemList = tmpAttrItemList;
				setting.IsDirLeftRight = IsDirLeftRight;
				setting.IsUseFloor = isUseFloor;
				setting.IsRoomFloorFromDrawing = isRoomFloorFromDrawing;
				// On OK, ElBoardLink validation errors cancel the close. On Abort, validation is
				// called with false and its result is ignored.
				if (elBoardLink != null)
				{
					if (DialogResult == DialogResult.OK)
					{
						var errors = ValidateElBoardLinkData(true);
						if (errors != null)
						{
							Application.MessageBox.ShowError(errors.Item2, errors.Item1);
							e.Cancel = true;
							GC.KeepAlive(this);
							return;
						}
					}
					else
					{
						ValidateElBoardLinkData(false);
					}
				}
				// Adding or removing the ElBoardLink changes what is searched, so the result is
				// marked dirty.
				if ((setting.ElBoardLink == null && elBoardLink != null) || (setting.ElBoardLink != null && elBoardLink == null))
				{
					isDirtySearchResult = true;
				}
				setting.ElBoardLink = elBoardLink;
				var tmpDataLinkSetting = dataLinkSetting;
				if (tmpDataLinkSetting != null)
				{
					// Marker design mode always orders values by Marker.MarkerGUID as a decimal,
					// ignoring valueOrder.
					if (isDrawingMarkerDesignMode)
					{
						var tmpValueOrder = new DataLinkValueOrder();
						tmpValueOrder.Add("Marker.MarkerGUID", DataLinkValueOrder.Type.Decimal);
						dataLinkSetting.ValueOrder = tmpValueOrder;
					}
					else
					{
						tmpDataLinkSetting.ValueOrder = valueOrder;
					}
					dataLinkSetting.DrawingMarkerOrder = markerOrder;
					dataLinkSetting.ExcelSetting = setting;
				}
				// Direction and hidden-cell display are stored as application parameters, shared
				// by every mode.
				string tmpPrefix = "CmdPanel.DataLinkDefineExcelDialog.";
				string tmpIsDirLeftRight = "IsDirLeftRight";
				Application.Parameters.set_Boolean(tmpPrefix + tmpIsDirLeftRight, IsDirLeftRight);
				string tmpShowHiddenCells = "ShowHiddenCells";
				Application.Parameters.set_Boolean(tmpPrefix + tmpShowHiddenCells, ShowHiddenCells);
				// The property value cache is saved only on Abort.
				if (DialogResult == DialogResult.Abort)
				{
					SavePropertyValuesCache();
				}
			}
		}
	}
}
