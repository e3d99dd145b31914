/*
 * Lets the user edit three property lists for an Excel data link: result items, key properties and
 * sort order. Candidate libraries are built from searchResultsPropertyIDs and the grid, and the
 * chosen lists are written back into dgvResultManager, keyPropertyIDs and valueOrder. A sub-dialog
 * closed with Abort is kept in spuitingDialog while a picking panel sits over the spreadsheet
 * view, and the next ShowPropertySettingDialog call reuses it. The file also manages
 * search-control and item-button state, hit-tests the grid's cell image, and runs searches that
 * refill the grid and can seed it with initial items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	public partial class DataLinkDefineExcelDialog : Form, IHelpTopic, IMoveFocusByEnterKey
	{
		#region メソッド(イベント処理)


		/// <summary>
		/// Picks a layout key (xmlName), the current list and the allowable library for the
		/// requested type; any other type returns without showing anything. A suspended dialog in
		/// spuitingDialog is reused, with addItem appended or cellText passed on, instead of a new
		/// one being built. OK writes the edited list back, and Abort suspends the dialog again for
		/// picking.
		/// </summary>
		private void ShowPropertySettingDialog(DataLinkDefineExcelPropertySettingDialog.DialogType type,
			PropertyIDItem addItem, string cellText, FlatButton button)
		{
			string xmlName;
			List<DataLinkDefineExcelPropertySettingDialog.PropertyInfo> properties = null;
			DataLinkPropertyLibrary library;

			if (type == DataLinkDefineExcelPropertySettingDialog.DialogType.Item)
			{
				xmlName = "CmdPanel.DataLinkDefineExcelDialog.DataLinkDefineExcelPropertySettingDialog.item.Size";

				properties = this.GetSearchResultPropertyInfoList();

				// Only IDs with the "Marker." prefix are dropped here; on OK the entries of
				// DataLinkFixedProperties are put ahead of whatever the dialog returns.
				if (isDrawingMarkerDesignMode)
				{
					properties.RemoveAll(MatchMakerProperty);
				}

				if(this.isDrawingMarkerDesignMode)
				{
					library = CreateDrawingMarkerAllowableProperties();
				}
				else
				{
					library = this.CreateAllowableProperties(DataLinkDefineExcelPropertySettingDialog.DialogType.Item);
				}
			}
			else if (type == DataLinkDefineExcelPropertySettingDialog.DialogType.Key)
			{
				xmlName = "CmdPanel.DataLinkDefineExcelDialog.DataLinkDefineExcelPropertySettingDialog.key.Size";

				// The key library combines the grid's current properties with any key IDs not yet
				// in the grid.
				properties = GetKeyPropertyInfoList();
				library = CreatePropertyListProperties(properties);
			}
			else if (type == DataLinkDefineExcelPropertySettingDialog.DialogType.Order)
			{
				// Order leaves properties null; the dialog is given valueOrder instead of a
				// Properties list.
				xmlName = "CmdPanel.DataLinkDefineExcelDialog.DataLinkDefineExcelPropertySettingDialog.sort.Size";

				library = this.CreateAllowableProperties(DataLinkDefineExcelPropertySettingDialog.DialogType.Order);
			}
			else
			{
				return;
			}

			DataLinkDefineExcelPropertySettingDialog dialog;

			// 既存のダイアログが存在するかどうかを確認
			if (spuitingDialog == null)
			{
				// Copies the view's attribute item IDs into a new set, so the dialog holds its own
				// collection rather than the view's map.
				var attrItemPropertyIDs = new HashSet<string>();
				foreach (var serialId in spreadsheetGearView.AttrItemPropertyIDs.Keys)
				{
					if (!attrItemPropertyIDs.Contains(serialId))
					{
						attrItemPropertyIDs.Add(serialId);
					}
				}

				dialog = new DataLinkDefineExcelPropertySettingDialog
				{
					Text = button.ButtonText,
					Type = type,
					Command = Command,
					LoadedExternalPropertyNames = LoadedExternalPropertyNames,
					CustomPropertySettings = CustomPropertySettings,
					AllowableProperties = library,
					ReservedProperties = GetReservedPropertiesNoInnerProperty(),
					AttrItemPropertyIDs = attrItemPropertyIDs
				};

				// Order edits valueOrder and listens for added rows. Item and Key receive the list
				// directly, and Key also gets the grid's items minus electric board IDs as its
				// pick source.
				if (type == DataLinkDefineExcelPropertySettingDialog.DialogType.Order)
				{
					dialog.ValueOrder = valueOrder;
					dialog.PropertySelectRowsAdded += PropertyExportPropertySelectDialog_RowsAdded;
				}
				else
				{
					dialog.Properties = properties;
					if (type == DataLinkDefineExcelPropertySettingDialog.DialogType.Key)
					{
						var existProperies = GetSearchResultPropertyInfoList();
						existProperies.RemoveAll(MatchElBoardTypeProperty);
						dialog.ItemPropertiesForKey = existProperies;
					}
				}

				// Only a newly built dialog gets the default height; a reused one keeps its
				// current size.
				dialog.SetDefaultHeight();
			}
			else
			{
				// Cleared before showing, so the field only holds a dialog again if this show also
				// ends in Abort.
				dialog = spuitingDialog;
				spuitingDialog = null;

				if (addItem != null)
				{
					var item = new DataLinkDefineExcelPropertySettingDialog.PropertyInfo
					{
						ID = addItem.ID,
						Category = addItem.Category,
						Name = addItem.Name
					};

					dialog.Add(item);
				}

				if (cellText != null)
				{
					dialog.SetPropertyNameToSelectDlg(cellText);
				}
			}

			// xmlName is passed along with the dialog and differs per type (item, key, sort), so
			// each type uses its own key.
			var dialogResult = Application.ModalDialog.Show(dialog, xmlName);
			if (dialogResult == DialogResult.OK)
			{
				this.spuitingDialog = null;

				if (type == DataLinkDefineExcelPropertySettingDialog.DialogType.Item)
				{
					var items = new List<DataLinkDefineExcelPropertySettingDialog.PropertyInfo>();

					// In marker mode each fixed value-list entry is resolved through
					// Application.PropertyInfos and placed first, so the fixed properties always
					// lead the item list ahead of the dialog's own entries.
					if(isDrawingMarkerDesignMode)
					{
						var valueListName = "DataLinkFixedProperties";

						foreach (var value in (IEnumerable<ValueListItem>) Application.ValueLists[valueListName])
						{
							var propInfo = Application.PropertyInfos[value.Name];

							var item = new DataLinkDefineExcelPropertySettingDialog.PropertyInfo
							{
								ID = value.Name,
								Category = propInfo.Category,
								Name = propInfo.Name
							};

							items.Add(item);
						}
					}
					items.AddRange(dialog.Properties);
					SetSearchResultPropertyInfoList(items);
				}
				else if (type == DataLinkDefineExcelPropertySettingDialog.DialogType.Key)
				{
					this.SetKeyPropertyInfoList(dialog.Properties);
				}
				else if (type == DataLinkDefineExcelPropertySettingDialog.DialogType.Order)
				{
					SetOrderPropertyInfoList(dialog.Properties);
				}
			}
			else if (dialogResult == DialogResult.Abort)
			{
				// Keeps the dialog for later reuse. Clicks on spreadsheetGearView go to
				// SpuitablePanel_SpreadsheetGearViewMouseClick, while the scroll bar, mouse wheel
				// and panelZoom stay usable under the panel.
				spuitingDialog = dialog;
				var panel = new SpuitablePanel();
				panel.SpuitableControl = spreadsheetGearView;
				panel.UseScrollBar = true;
				panel.UseMouseWheel = true;
				panel.UseControls.Add(panelZoom);
				panel.MouseClick += SpuitablePanel_SpreadsheetGearViewMouseClick;

				panel.Attach(this);
			}
		}

		/// <summary>
		/// These overloads forward to the full version, passing null for the arguments they omit.
		/// </summary>
		private void ShowPropertySettingDialog(DataLinkDefineExcelPropertySettingDialog.DialogType type, FlatButton button)
		{
			ShowPropertySettingDialog(type, null, null, button);
		}

		private void ShowPropertySettingDialog(DataLinkDefineExcelPropertySettingDialog.DialogType type, string cellText)
		{
			ShowPropertySettingDialog(type, null, cellText, null);
		}

		private void ShowPropertySettingDialog(DataLinkDefineExcelPropertySettingDialog.DialogType type, PropertyIDItem addItem)
		{
			ShowPropertySettingDialog(type, addItem, null, null);
		}

		private void ShowPropertySettingDialog(DataLinkDefineExcelPropertySettingDialog.DialogType type)
		{
			ShowPropertySettingDialog(type, null, null, null);
		}

		/// <summary>
		/// Builds a new list from the grid's properties, so callers can RemoveAll from it without
		/// touching the grid.
		/// </summary>
		private List<DataLinkDefineExcelPropertySettingDialog.PropertyInfo> GetSearchResultPropertyInfoList()
		{
			var result = new List<DataLinkDefineExcelPropertySettingDialog.PropertyInfo>();

			foreach (var item in dgvResultManager.GetProperties())
			{
				var info = new DataLinkDefineExcelPropertySettingDialog.PropertyInfo
				{
					ID = item.ID,
					Category = item.Category,
					Name = item.Name
				};
				result.Add(info);
			}

			return result;
		}

		/// <summary>
		/// Used as a RemoveAll predicate to take "Marker." properties out of the item list.
		/// </summary>
		private bool MatchMakerProperty(DataLinkDefineExcelPropertySettingDialog.PropertyInfo item)
		{
			return item.ID.StartsWith("Marker.");
		}

		private bool MatchElBoardTypeProperty(DataLinkDefineExcelPropertySettingDialog.PropertyInfo item)
		{
			return ElectricBoardManagementInfo.IsElBoardPropertyID(item.ID);
		}

		/// <summary>
		/// Rebuilds the grid in the given order and takes each row's IsKey flag from
		/// keyPropertyIDs. The settings are saved only after the rebuild so they match the new
		/// rows, and then the rows for displayPartsInfoIndex are refreshed.
		/// </summary>
		private void SetSearchResultPropertyInfoList(IEnumerable<DataLinkDefineExcelPropertySettingDialog.PropertyInfo> list)
		{
			dgvResultManager.ClearProperties();

			foreach (var item in list)
			{
				var property = new PropertyIDItem
				{
					IsKey = keyPropertyIDs.Contains(item.ID),
					ID = item.ID,
					Category = item.Category,
					Name = item.Name
				};

				dgvResultManager.AddPropertyInfo(property, "");
			}

			SaveItemSettingParameter();
			ReflectSearchResultsToDataGridViewResult(displayPartsInfoIndex);
		}

		/// <summary>
		/// Each key ID is resolved through Application.PropertyInfos to get its category and
		/// display name.
		/// </summary>
		private List<DataLinkDefineExcelPropertySettingDialog.PropertyInfo> GetKeyPropertyInfoList()
		{
			var result = new List<DataLinkDefineExcelPropertySettingDialog.PropertyInfo>();

			foreach (var id in keyPropertyIDs)
			{
				var propertyInfo = Application.PropertyInfos[id];

				var info = new DataLinkDefineExcelPropertySettingDialog.PropertyInfo
				{
					ID = id,
					Category = propertyInfo.Category,
					Name = propertyInfo.Name
				};
				result.Add(info);
			}

			return result;
		}

		/// <summary>
		/// Replaces the key set and keeps the grid's key marks in step with it. Example: old keys
		/// {A,B} and new list [B,C] mark B and C as keys and clear the mark on A, which is the only
		/// leftover ID.
		/// </summary>
		private void SetKeyPropertyInfoList(IEnumerable<DataLinkDefineExcelPropertySettingDialog.PropertyInfo> list)
		{
			var unknownKeyPropertyIDs = new StringCollection();
			foreach (var id in keyPropertyIDs)
			{
				if (! unknownKeyPropertyIDs.Contains(id))
				{
					unknownKeyPropertyIDs.Add(id);
				}
			}
			keyPropertyIDs.Clear();

			foreach (var item in list)
			{
				keyPropertyIDs.Add(item.ID);
				dgvResultManager.UpdateCellKey(item.ID, true);

				unknownKeyPropertyIDs.Remove(item.ID);
			}

			foreach (var ID in unknownKeyPropertyIDs)
			{
				dgvResultManager.UpdateCellKey(ID, false);
			}
		}

		/// <summary>
		/// Rebuilds valueOrder from scratch, mapping each ID to its Type in list order.
		/// </summary>
		private void SetOrderPropertyInfoList(IEnumerable<DataLinkDefineExcelPropertySettingDialog.PropertyInfo> list)
		{
			valueOrder.Clear();

			foreach (var item in list)
			{
				valueOrder.Add(item.ID, item.Type);
			}
		}

		/// <summary>
		/// Library of properties offered for Item or Order. Order skips image-type IDs, and any
		/// type other than Item skips electric board IDs. IDs found in the view's value list take
		/// their category from GetDataLinkCategory and their name from that list, with
		/// "ElBoardLink" skipped; other IDs use Application.PropertyInfos. The union set is all of
		/// searchResultsPropertyIDs.
		/// </summary>
		private DataLinkPropertyLibrary CreateAllowableProperties(DataLinkDefineExcelPropertySettingDialog.DialogType type)
		{
			var library = new DataLinkPropertyLibrary();

			var spreadsheetGearView = this.spreadsheetGearView;
			var valueList = Application.ValueLists[spreadsheetGearView.ValueListID];
			foreach (var id in searchResultsPropertyIDs)
			{
				if (type == DataLinkDefineExcelPropertySettingDialog.DialogType.Order)
				{
					if (IsImageTypePropertyID(id))
						continue;
				}

				if (type != DataLinkDefineExcelPropertySettingDialog.DialogType.Item &&
					ElectricBoardManagementInfo.IsElBoardPropertyID(id))
					continue;

				string category, name;
				if (valueList != null && valueList.ContainsName(id))
				{
					if (id == "ElBoardLink") continue;
					category = GetDataLinkCategory(id);
					name = valueList.get_ValueOfName(id);
				}
				else
				{
					var propertyInfo = Application.PropertyInfos[id];
					category = propertyInfo.Category;
					name = propertyInfo.Name;
				}
				library.Add(category, id, name);
			}

			// Electric board properties from the management info are merged in only for Item, and
			// only when an electric board cell frame exists.
			if (type == DataLinkDefineExcelPropertySettingDialog.DialogType.Item && ExistsElBoardCellFrame)
			{
				var elBoardLibrary = GetElBoardPropertyIDsFromElectricBoardManagement();
				library.Union(elBoardLibrary);
			}

			library.SetUnionPropertyIDs(searchResultsPropertyIDs);

			var category1 = new List<string>(); // 表示時にソートされるため、 ID を付加する必要はない
			// These category names are added on every call; "イメージ" is added only for Item.
			category1.Add("カスタム");
			category1.Add("部材情報");
			category1.Add("部材情報(BLCJ標準 仕様属性項目)");
			category1.Add("ハイパーリンク");
			if (type == DataLinkDefineExcelPropertySettingDialog.DialogType.Item)
			{
				category1.Add("イメージ");
			}

			library.AddRangeCategory(category1);

			return library;
		}

		/// <summary>
		/// Marker-mode library: only search-result IDs absent from DataLinkFixedProperties are
		/// offered, or all of them if that list is missing. Unlike CreateAllowableProperties, the
		/// union set is limited to the IDs actually added.
		/// </summary>
		private DataLinkPropertyLibrary CreateDrawingMarkerAllowableProperties()
		{
			var library = new DataLinkPropertyLibrary();

			var valueListName = "DataLinkFixedProperties";
			var valueList = Application.ValueLists[valueListName];
			var addedIDs = new HashSet<string>();
			foreach (var id in searchResultsPropertyIDs)
			{
				if (valueList == null || ! valueList.ContainsName(id))
				{
					var propertyInfo = Application.PropertyInfos[id];
					library.Add(propertyInfo.Category, id, propertyInfo.Name);
					addedIDs.Add(id);
				}
			}

			library.SetUnionPropertyIDs(addedIDs);

			return library;
		}

		/// <summary>
		/// Key candidates are the grid's properties plus each key not already in the grid, added
		/// once even if keylist repeats it. Electric board IDs are then dropped. Example: grid
		/// [A,B] and keys [B,C,C] give candidates A, B and C, with C marked IsKey.
		/// </summary>
		private DataLinkPropertyLibrary CreatePropertyListProperties(List<DataLinkDefineExcelPropertySettingDialog.PropertyInfo> keylist)
		{
			var existKeys = new HashSet<string>();
			var propertiesAllowable = new List<PropertyIDItem>(dgvResultManager.GetProperties());
			{
				foreach (var info in keylist)
				{
					if (! existKeys.Contains(info.ID))
					{
						if (!dgvResultManager.ContainsProperty(info.ID))
						{
							var property = new PropertyIDItem
							{
								IsKey = true,
								ID = info.ID,
								Category = info.Category,
								Name = info.Name
							};
							propertiesAllowable.Add(property);

							existKeys.Add(info.ID);
						}
					}
				}
			}

			var library = new DataLinkPropertyLibrary();

			var manually = new HashSet<string>();
			foreach (var item in propertiesAllowable)
			{
				if (!ElectricBoardManagementInfo.IsElBoardPropertyID(item.ID))
				{
					library.Add(item.Category, item.ID, item.Name);

					if (!manually.Contains(item.ID))
					{
						manually.Add(item.ID);
					}
				}
			}
			library.SetUnionPropertyIDs(manually);

			return library;
		}
		#endregion メソッド(イベント処理)

		/// <summary>
		/// Enabling recomputes and shows the parts count; disabling hides the count label and the
		/// increment panel.
		/// </summary>
		private void EnableSearchParts(bool enable)
		{
			textBoxSearchWord.Enabled         = enable;
			flatButtonSearch.Enabled          = enable;
			flatButtonKeyword.Enabled         = enable;
			comboBoxSearchMethod.Enabled      = enable;

			if (enable)
			{
				ShowPartsCount(GetPartsCount());
			}
			else
			{
				labelCount.Visible            = false;
				searchEntityIncrementPanel.Visible = false;
			}
		}

		/// <summary>
		/// Edit and delete are both disabled as soon as any selected row is an attribute item of
		/// the view or, in marker mode, a reserved property. Otherwise delete needs at least one
		/// selected row. Edit needs exactly one, and outside parts arrangement mode that row's
		/// category must also be offered.
		/// </summary>
		private void UpdateButtonsUnderDataGridViewResult()
		{
			ValueList reservedProperties = null;
			if (isDrawingMarkerDesignMode)
			{
				reservedProperties = GetReservedPropertiesNoInnerProperty();
			}

			foreach (var item in dgvResultManager.GetSelectedPropertyInfoList())
			{
				var itemId = item.ID;

				if (spreadsheetGearView.AttrItemPropertyIDs.ContainsKey(itemId) ||
					(reservedProperties != null && reservedProperties.ContainsName(itemId)))
				{
					buttonItemEdit.Enabled   = false;
					buttonItemDelete.Enabled = false;
					return;
				}
			}

			var count = dgvResultManager.GetSelectedPropertyInfoList().Count;

			if (PartsArrangementMode)
			{
				this.buttonItemEdit.Enabled   = count == 1 ;
			}
			else
			{
				this.buttonItemEdit.Enabled   = count == 1 && this.ExistsTargetEntitiesPropertyCategory(dgvResultManager.GetSelectedPropertyInfoList()[0].Category,true);
			}

			this.buttonItemDelete.Enabled = count > 0;

		}

		private bool ExistsTargetEntitiesPropertyCategory(string category,bool excludeManualEditable)
		{
			// パーツ配置図モード時は検出された対象エンティティ無しでも、
			// 手入力可能カテゴリの項目を編集可能とする
			if(PartsArrangementMode)return true;

			// 手入力可能カテゴリの場合は常に true を返す
			if(excludeManualEditable && DataLinkDefineExcelPropertySelectDialog.IsManualableCategory(category))
				return true;

			// Rebuilds the full item library on every call and looks for an exact match among its
			// categories.
			DataLinkPropertyLibrary library;

			if(isDrawingMarkerDesignMode)
			{
				library = CreateDrawingMarkerAllowableProperties();
			}
			else
			{
				library = this.CreateAllowableProperties(DataLinkDefineExcelPropertySettingDialog.DialogType.Item);
			}

			foreach(string id in library.Categories)
			{
				if(id == category)return true;
			}

			return false;
		}

		/// <summary>
		/// Reports a left click on the image area of the "ColumnCell" column. e.Location is
		/// relative to the cell, so it is shifted into grid coordinates before testing it against
		/// dgvImageRect. isDropper is true only when dgvImageKey is "Dropper".
		/// </summary>
		private bool ClickedPropertyListIcon(DataGridViewCellMouseEventArgs e,ref bool isDropper)
		{
			isDropper = false;

			if (e.Button != MouseButtons.Left ) return false;

			// セルのイメージボタン (Image または Drop) がクリックされた
			if (e.RowIndex >= 0 && e.RowIndex < dataGridViewResult.Rows.Count)
			{
				if (dataGridViewResult.Columns[e.ColumnIndex].Name != "ColumnCell" ) return false;

				var location = e.Location;

				// Adds the widths of all columns to the left of the clicked one. Example: widths
				// 100 and 80 with a click at X=5 in column 2 give X=185.
				for(int i = 0 ; i < e.ColumnIndex ; i++)
				{
					location.X += dataGridViewResult.Columns[i].Width;
				}

				location.Y += dataGridViewResult.ColumnHeadersHeight;

				// Rows above the first displayed row are scrolled out, so only rows from
				// FirstDisplayedScrollingRowIndex up to the clicked row add their heights.
				for(int i = dataGridViewResult.FirstDisplayedScrollingRowIndex ; i < e.RowIndex ; i++)
				{
					location.Y += dataGridViewResult.Rows[i].Height;
				}

				if (dgvImageRect.Contains(location))
				{
					isDropper = (dgvImageKey == "Dropper");
					return true;
				}
			}

			return false;
		}

		#region メソッド


		/// <summary>
		/// Saves the keyword and method index to the search settings, clears the grid and runs the
		/// mode's search. Initial items are added when a start-up flag is set. The flags are
		/// cleared only once ExistItemSettingParameter reports saved items, so a search that adds
		/// none tries again next time.
		/// </summary>
		private void SearchEntitiesToDataGridViewResult()
		{
			textBoxSearchWord.Text = textBoxSearchWord.Text.Trim(); // 両端の空白を除去

			dataLinkSetting.RebroSearch.SearchKeyWord   = textBoxSearchWord.Text;
			dataLinkSetting.RebroSearch.SearchTypeIndex = (uint)comboBoxSearchMethod.SelectedIndex;


			dgvResultManager.ClearProperties();

			if (this.isDrawingMarkerDesignMode)
			{
				SearchDrawingMarkerEntities();
			}
			else
			{
				SearchEntities();
			}
			
			if (initializeAddPartsPropertyInfoOnly || initializeLoadBeforeSetting)
			{
				AddPropertyItemsForBeginner();
				this.SaveItemSettingParameter();
				if (ExistItemSettingParameter())
				{
					// 図記号取決め図の属性表示項目並びに初期表示パーツ選択項目を追加オプションの指定にもとづいて
					// 追加した後は、追加オプションの指定にもとづく追加処理は実行させない
					initializeAddPartsPropertyInfoOnly = false;
					initializeLoadBeforeSetting = false;
				}

			}
			ShowFirstSearchResultsToDataGridViewResult();
		}

		/// <summary>
		/// Replays the cached results for dataLinkTypeName and does nothing if there are none.
		/// searchResultsPropertyIDs restarts from the reserved property names before the entities
		/// are fetched again.
		/// </summary>
		private void PreviousSearchEntitiesToDataGridViewResult()
		{
			if (! this.searchResults.Contains(dataLinkTypeName)) return;

			searchResultsPropertyIDs.Clear();

			searchResultsPropertyIDs.UnionWith(GetReservedPropertiesNoInnerProperty().GetNameArray());

			var results = searchResults.get_Item(dataLinkTypeName);
			searchEntities = Command.GetEntities(results);

			var propertyIDs = new StringCollection();
			if(isDrawingMarkerDesignMode)
			{
				var markerTargetEntitiesDictionary = this.markerTargetEntitiesDict;
				if(null == markerTargetEntitiesDictionary)
				{
					this.markerTargetEntitiesDict = new DbEntitiesDictionary();
				}
				else
				{
					markerTargetEntitiesDictionary.Clear();
				}

				foreach(var serialId in this.searchEntities.Keys)
				{
					// Reads the field, not the earlier local, because the local is null when the
					// dictionary was created just above.
					var markerTargetEntitiesDict = this.markerTargetEntitiesDict;

					foreach (DbEntity entity in GetDrawingMarkerTargetEntities(this.searchEntities[serialId],markerTargetEntitiesDict))
					{
						UnionPropertyIDs(entity, propertyIDs);
					}
				}
			}

			else
			{

				foreach(var serialId in this.searchEntities.Keys)
				{
					foreach (DbEntity entity in this.searchEntities[serialId])
					{
						UnionPropertyIDs(entity, propertyIDs);
					}
				}
			}

			ShowFirstSearchResultsToDataGridViewResult();
		}

		/// <summary>
		/// With initializeAddPartsPropertyInfoOnly, marker mode takes "Marker." IDs and other modes
		/// take "Identification.EntityName" and "Parts." IDs. With only
		/// initializeLoadBeforeSetting, it takes "Common.Appellation" and "Parts." IDs, and with
		/// neither flag it adds nothing.
		/// </summary>
		private void AddPropertyItemsForBeginner()
		{
			foreach(string id in searchResultsPropertyIDs)
			{
				if(initializeAddPartsPropertyInfoOnly)
				{
					if(isDrawingMarkerDesignMode)
					{
						if(!id.StartsWith("Marker."))continue;
					}
					else
					{
						if (!(id == "Identification.EntityName" ||
							  id.StartsWith("Parts.")))
							continue;
					}
				}
				// パーツ配置図で初期読み込みする場合
				else if(initializeLoadBeforeSetting)
				{
					if(!(id == "Common.Appellation" ||
						id.StartsWith("Parts.")))
						continue;

				}
				// 上記以外はスルー
				else continue;

				// IDs already in the grid are skipped, so repeated searches never add duplicate
				// rows.
				var info = dgvResultManager.GetPropertyInfo(id);
				if(info == null)
				{
					var propertyInfo = Application.PropertyInfos[id];
					var propertyID = new PropertyIDItem
					{
						IsKey    = keyPropertyIDs.Contains(id),
						ID       = id,
						Category = propertyInfo.Category,
						Name     = propertyInfo.Name
					};

					dgvResultManager.AddPropertyInfo(propertyID, "");
				}
			}
		}
		#endregion メソッド
	}
}
