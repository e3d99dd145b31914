/*
 * Adds, copies, edits, deletes, reorders, imports and exports the classifications held by the
 * document's RoomSpecification entity. Four stores are kept in step: the settings list, the
 * per-name property data, the per-index room key lists and parts codes, and the name-keyed grid
 * and text-creation settings. OnInitialize records the sub-command from cmd[3] and the arguments,
 * and OnStart dispatches to one private method per sub-command. After a change, each method writes
 * back through the Set/Insert/Remove calls, calls FlushUpdateEntities and reinitializes the room
 * specification panel with the index to select. The add and edit dialogs can return Abort to start
 * an element pick; the dialog is then parked in abortForm, the command stays open, and the pick
 * callbacks rerun OnStart so the same dialog reappears.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ValleLia.Shading;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Entities;
using static ValleLia.Application;
using ValleLia.Entities.Drawing;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Commands;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 部屋諸元設定コマンド
	/// </summary>
	public class RoomSpecificationSetting : RoomSpecificationCommon
	{
		/// <summary>
		/// コマンドタイプ
		/// </summary>
		private string commandType;

		/// <summary>
		/// コマンド引数
		/// </summary>
		private string[] commandArgs;

		/// <summary>
		/// 設定ダイアログ
		/// </summary>
		private System.Windows.Forms.Form abortForm;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RoomSpecificationSetting()
		{
		}

		/// <summary>
		/// Stores the sub-command name and the arguments for OnStart. It returns false, refusing
		/// the command, when cmd has fewer than four entries, because the sub-command is read from
		/// cmd[3]; args is kept as given and its length is checked later for each sub-command.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			if (cmd.Length < 4)
			{
				return false;
			}

			this.commandType = cmd[3];

			this.commandArgs = args;

			return true;
		}

		/// <summary>
		/// Runs the sub-command named by commandType; a name matching none of the branches does
		/// nothing. Copy reads args[2] as the database ID and args[3] as the index, so it needs
		/// four arguments; edit, delete and sort read the index from args[1] and need two. When the
		/// arguments are too short the branch is skipped and the command just ends.
		/// </summary>
		public override void OnStart()
		{
			if (this.commandType == "AddClassification")
			{
				AddClassification();
			}
			else if (this.commandType == "CopyClassification")
			{
				if (this.commandArgs.Length >= 4)
				{
					CopyClassification(StringConvert.ToInt32(this.commandArgs[3]), StringConvert.ToUInt32(this.commandArgs[2]), StringConvert.ToInt32(this.commandArgs[3]));
				}
			}
			else if (this.commandType == "EditClassification")
			{
				if (this.commandArgs.Length >= 2)
				{
					EditClassification(StringConvert.ToInt32(this.commandArgs[1]));
				}
			}
			else if (this.commandType == "DeleteClassification")
			{
				if (this.commandArgs.Length >= 2)
				{
					DeleteClassification(StringConvert.ToInt32(this.commandArgs[1]));
				}
			}
			else if (this.commandType == "SortClassification")
			{
				if (this.commandArgs.Length >= 2)
				{
					SortClassification(StringConvert.ToInt32(this.commandArgs[1]));
				}
			}
			else if (this.commandType == "Load")
			{
				Load();
			}
			else if (this.commandType == "Save")
			{
				Save();
			}

			// The command ends unless a dialog was parked in abortForm by an Abort result. In that
			// case an element pick is running, and the command must stay alive so OnSpuitedEntity
			// or OnCancelSpuitEntity can call OnStart again. When the rerun dialog closes with OK
			// or Cancel, abortForm is reset to null and this check ends the command.
			if (this.abortForm == null)
			{
				CommandEnd();
			}
		}

		public override void OnEnd()
		{
		}

		/// <summary>
		/// Decides which elements the "EquipmentProperties" pick accepts: entity types whose
		/// EntityInfo has IsMachine set, and facility entities that are sprinkler pipes, diffusers
		/// or edge woven wire. Unknown entity types, non-facility entities, other facility entities
		/// and any other key give false.
		/// </summary>
		public override bool OnSpuitingEntity(string key, DbEntity entity)
		{
			if (key == "EquipmentProperties")
			{
				EntityInfo entityInfo = Application.EntityInfos[entity.EntityType];

				if (entityInfo == null)
				{					
					// GC.KeepAlive(this) keeps this command object reachable up to the call; the
					// class places it before returns.
					GC.KeepAlive(this);
					return false;
				}

				// Machine types are accepted before the facility cast, so they need not be
				// FacilityEntity instances.
				if (entityInfo.IsMachine)
				{
					GC.KeepAlive(this);
					return true;
				}

				ValleLia.Entities.Facility.FacilityEntity facilityEntity = entity as ValleLia.Entities.Facility.FacilityEntity;
				if (facilityEntity == null)
				{
					return false;
				}

				if (facilityEntity.IsPipe_Sprinkler())
				{
					GC.KeepAlive(this);
					return true;
				}


				if (facilityEntity.IsDiffuser())
				{
					GC.KeepAlive(this);
					return true;
				}


				if (facilityEntity.IsEdgeWovenWire())
				{
					GC.KeepAlive(this);
					return true;

				}
			}

			return false;
		}

		/// <summary>
		/// Runs after an element is picked and lets the user choose among that element's property
		/// IDs, shown with their CSV-export text as preview values. On OK the chosen IDs are
		/// appended to the parked settings dialog. OnStart is then called whatever the key, which
		/// reshows that dialog through the same sub-command.
		/// </summary>
		public override void OnSpuitedEntity(string key, DbEntity entity)
		{
			if (key == "EquipmentProperties")
			{
				System.Collections.Specialized.StringCollection entityPropertyIDs = entity.GetPropertyIDs();

				System.Collections.Specialized.StringCollection propertyIDs = new System.Collections.Specialized.StringCollection();
				Dictionary<string, string> propertyValues = new Dictionary<string, string>();

				// Only IDs starting with "Parts.", "Custom.CustomProperty_" or "ExternalProperty"
				// are offered; the element's other properties are left out.
				foreach (string propertyID in entityPropertyIDs)
				{
					if (propertyID.StartsWith("Parts.") ||
						propertyID.StartsWith("Custom.CustomProperty_") ||
						propertyID.StartsWith("ExternalProperty"))
					{
						propertyIDs.Add(propertyID);
						propertyValues.Add(propertyID, entity.GetPropertyTextForCSVExport(propertyID));
					}
				}

				ValleLia.Commands.PropertyExportPropertySelectDialog dialog = new ValleLia.Commands.PropertyExportPropertySelectDialog();
				dialog.AddPropertyValueColumn();
				dialog.OneSelectMode = key == "Property";
				dialog.PropertyIDs = propertyIDs;
				dialog.PropertyValues = propertyValues;

				if (ModalDialog.Show(dialog) == System.Windows.Forms.DialogResult.OK)
				{
					// abortForm holds the dialog that returned Abort; when no such dialog is
					// parked, the chosen IDs are dropped.
					RoomSpecificationSettingDialog targetDialog = abortForm as RoomSpecificationSettingDialog;

					if (targetDialog != null)
					{
						targetDialog.AddEquipmentProperties(dialog.GetSelectPropertyIDs());
					}
				}
			}
			
			// Rerunning OnStart reenters AddClassification or EditClassification, which reuse
			// abortForm instead of building a fresh dialog, so input entered before the pick is
			// kept.
			this.OnStart();
		}

		public override void OnCancelSpuitEntity(string key)
		{
			// Cancelling the pick reshows the parked dialog unchanged.
			this.OnStart();
		}

		/// <summary>
		/// 分類追加
		/// </summary>
		private void AddClassification()
		{
			// Shows the settings dialog for a new classification and, on OK, appends the result to
			// the end of the settings list.
			RoomSpecification roomSpecification = GetRoomSpecificationEntity();

			RoomSpecificationSettings sttings = roomSpecification.GetRoomSpecificationSettings();

			RoomSpecificationSettingDialog targetDialog = abortForm as RoomSpecificationSettingDialog;

			// A dialog is built only when none is parked. When the method is reentered after a
			// pick, the parked dialog keeps its state and is shown as is.
			if (targetDialog == null)
			{
				targetDialog = new RoomSpecificationSettingDialog();
				targetDialog.Document = this.Document;
				// Each name source merges this database with every external reference database.
				// The dialog is then initialized with a null setting, unlike EditClassification,
				// which passes the one being edited.
				targetDialog.RoomCustomPropertyDictionary = GetRoomCustomPropertyDictionary();
				targetDialog.EquipmentPartsPropertyNames = GetEquipmentPartsPropertyNames();
				targetDialog.EquipmentCustomPropertyDictionary = GetEquipmentCustomPropertyDictionary();
				targetDialog.LoadedExternalCustomPropertyNames = GetLoadedExternalCustomPropertyNames();

				targetDialog.Initialize((ValleLia.Tools.RoomSpecificationSetting)null, sttings.GetAllClassifications());
			}

			System.Windows.Forms.DialogResult result = ModalDialog.Show(targetDialog, "Cmd.Drawing.RoomSpecificationSetting.RoomSpecificationSettingDialog");

			if (result == System.Windows.Forms.DialogResult.OK)
			{
				// The new classification is appended, so an empty room key list and an empty parts
				// code lookup are appended too. This keeps those per-index lists aligned with the
				// settings list.
				sttings.Add(targetDialog.GetRoomSpecificationSetting());
				roomSpecification.SetRoomSpecificationSettings(sttings);
				roomSpecification.AddFloorAndRoomKeyList(new List<FloorAndRoomKeyPair>());
				roomSpecification.AddPartsCodes(new Lookup<FloorAndRoomKeyPair, string>());

				FlushUpdateEntities();

				// The new entry is last, so the panel selects Count - 1; with two existing
				// classifications the new one is selected at index 2.
				int insertIndex = sttings.Count - 1;

				Document.RoomSpecificationPanel.Initialize(Document.GetAllRoomSpecificationClassificationsWithExternal(), insertIndex);

				abortForm = null;
			}
			else if (result == System.Windows.Forms.DialogResult.Abort)
			{
				// Abort starts an element pick filtered by OnSpuitingEntity and parks the dialog
				// in abortForm, so OnStart keeps the command open and the dialog can be reshown
				// later.
				StartSpuit("EquipmentProperties", "追加するプロパティを参照する要素を選択します", "Dropper", true);

				abortForm = targetDialog;
			}
			else
			{
				// Cancel or any other result discards the dialog so that OnStart ends the command.
				abortForm = null;
			}
		}

		/// <summary>
		/// 分類複写
		/// </summary>
		private void CopyClassification(int classificationIndex,uint externalID, int classificationIndexOnEachDatabase)
		{
			// Finds the source by database ID and by its index within that database; ID 0 is
			// handled below as this document's own database. A missing source ends the copy
			// without change.
			ValleLia.Tools.RoomSpecificationSetting target = Document.GetRoomSpecificationSettingWithExternal(externalID, classificationIndexOnEachDatabase);

			if (target == null )
			{
				GC.KeepAlive(this);
				return;
			}

			RoomSpecification roomSpecification = GetRoomSpecificationEntity();

			RoomSpecificationSettings sttings = roomSpecification.GetRoomSpecificationSettings();

			RoomSpecificationData roomSpecificationData = roomSpecification.GetRoomSpecificationData();

			List<string> classificationList = new List<string>(sttings.GetAllClassifications());

			string inputClassification = null;

			// The proposed name is made unique against the current names. The name entered in the
			// dialog, not the proposal, becomes the copy's name.
			string inputClassificationName = StringConvert.GetUniqueName(target.Classification, classificationList);

            // Names already in use and names containing a valvavan are refused. A valvavan would break the
            // valvavan-separated setting keys.
            if (NameInputDialog.Show("分類の複写", "分類", inputClassificationName, classificationList.ToArray(), ref inputClassification, new char[] { '.' }) != System.Windows.Forms.DialogResult.OK) 
			{
				GC.KeepAlive(this);
                return;
            }
                       
			int copyIndex;

			// The copy goes right after the source index, or at the end when the index is past the
			// list. With three classifications, index 1 inserts at 2 and index 5 inserts at 3.
			if (classificationIndex >= sttings.Count)
			{
				copyIndex = sttings.Count;
			}
			else
			{
				copyIndex = classificationIndex + 1;
			}

			ValleLia.Tools.RoomSpecificationSetting classification = target.Clone();
			classification.Classification = inputClassification;
			classification.ReferenceFileName = null;
			// This insert changes only the local list. It reaches the entity through
			// SetRoomSpecificationSettings below, and only when every source lookup succeeds.
			sttings.Insert(copyIndex, classification);

			string sourceClassificationSetting;
			string distClassificationSetting;
			List < FloorAndRoomKeyPair>  sourceFloorAndRoomKeyList;
			Lookup<FloorAndRoomKeyPair, string> sourcePartsCodes;

			RoomSpecificationData sourceClassificationData;

			SettingsProvider sourceSetting;

			RoomSpecificationDataGridViewSettings sourceClassificationDataGridViewSettings;

			// For the local database, room keys, parts codes, data, settings and grid settings
			// come from this document, and the panel's filter settings are copied under the new
			// name. For an external database they come from that database's RoomSpecification
			// entity, and a missing database or entity ends the copy with nothing written.
			if (externalID == 0)
			{				
				sourceFloorAndRoomKeyList = roomSpecification.GetFloorAndRoomKeyList(classificationIndexOnEachDatabase);
				sourcePartsCodes = roomSpecification.GetPartsCodes(classificationIndexOnEachDatabase);
				sourceClassificationData = roomSpecificationData;

				sourceSetting = Settings;
				sourceClassificationDataGridViewSettings = Database.RoomSpecificationDataGridViewSettings;

				Document.RoomSpecificationPanel.CopyFilterSettings(target.Classification, classification.Classification);
			}
			else
			{
				Databases.ExternalReferenceDatabases.Item item = Database.ExternalReferenceDatabases.Find(externalID);

				if (item == null)
				{
					GC.KeepAlive(this);
					return;
				}

				RoomSpecification targetRoomSpecification = item.Database.FindEntity(typeof(RoomSpecification)) as RoomSpecification;

				if (targetRoomSpecification == null)
				{
					GC.KeepAlive(this);
					return;
				}

				sourceFloorAndRoomKeyList = targetRoomSpecification.GetFloorAndRoomKeyList(classificationIndexOnEachDatabase);
				sourcePartsCodes = targetRoomSpecification.GetPartsCodes(classificationIndexOnEachDatabase);
				sourceClassificationData = targetRoomSpecification.GetRoomSpecificationData();

				sourceSetting = item.Database.Settings;
				sourceClassificationDataGridViewSettings = item.Database.RoomSpecificationDataGridViewSettings;
			}
			
			if (sourceFloorAndRoomKeyList != null && sourceClassificationData != null && sourceSetting != null)
			{
				roomSpecification.SetRoomSpecificationSettings(sttings);

				// Grid column settings are copied only when the source has them for that name;
				// they are then saved to the panel under the new name.
				if (sourceClassificationDataGridViewSettings.ContainsKey(target.Classification))
				{
					Database.RoomSpecificationDataGridViewSettings[classification.Classification] = sourceClassificationDataGridViewSettings[target.Classification].Clone();
					Document.RoomSpecificationPanel.SaveDataGridViewColumnWidth(Database.RoomSpecificationDataGridViewSettings[classification.Classification]);
				}

				// The trailing valvavan keeps one name from matching another that starts with it; for
				// example, "A." does not match keys under "AB.".
				sourceClassificationSetting = "RoomSpecificationTextCreateContentPanel.Bulk.Settings." + target.Classification + ".";
				distClassificationSetting = "RoomSpecificationTextCreateContentPanel.Bulk.Settings." + classification.Classification + ".";

				// Matching keys are gathered in a separate provider first, so Settings is not
				// written while its own Keys are enumerated, as happens when the source is the
				// local database. For a copy named B of A, a key "...Bulk.Settings.A.X" becomes
				// "...Bulk.Settings.B.X".
				SettingsProvider copySetting = new SettingsProvider();

				foreach (string settingKey in sourceSetting.Keys)
				{
					if (settingKey.StartsWith(sourceClassificationSetting))
					{
						string copyKey = settingKey.Replace(sourceClassificationSetting, distClassificationSetting);
						copySetting[copyKey] = sourceSetting[settingKey];
					}
				}

				foreach (string settingKey in copySetting.Keys)
				{
					Settings[settingKey] = copySetting[settingKey];
				}
				
				// Property data is cloned only when the source has data under its name; otherwise
				// the copy starts with none.
				if (sourceClassificationData[target.Classification] != null)
				{
					roomSpecificationData.Add(classification.Classification, sourceClassificationData[target.Classification].Clone());
					roomSpecification.SetRoomSpecificationData(roomSpecificationData);
				}

				// The room key list and parts codes go in at copyIndex, the setting's own
				// position, keeping the per-index stores aligned.
				roomSpecification.InsertFloorAndRoomKeyList(copyIndex, sourceFloorAndRoomKeyList);
				roomSpecification.InsertPartsCodes(copyIndex, sourcePartsCodes);

				FlushUpdateEntities();

				Document.RoomSpecificationPanel.Initialize(Document.GetAllRoomSpecificationClassificationsWithExternal(), copyIndex);

				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 分類編集
		/// </summary>
		private void EditClassification(int classificationIndex)
		{
			// Shows the settings dialog for the classification at the index and applies the result
			// on OK. When reentered after a pick, it reuses the parked dialog. An out-of-range
			// index ends without change.
			RoomSpecification roomSpecification = GetRoomSpecificationEntity();

			RoomSpecificationSettings sttings = roomSpecification.GetRoomSpecificationSettings();

			if (classificationIndex < 0 || classificationIndex >= sttings.Count)
			{
				GC.KeepAlive(this);
				return;
			}

			RoomSpecificationSettingDialog targetDialog = abortForm as RoomSpecificationSettingDialog;

			if (targetDialog == null)
			{
				targetDialog = new RoomSpecificationSettingDialog();
				targetDialog.Document = this.Document;
				targetDialog.RoomCustomPropertyDictionary = GetRoomCustomPropertyDictionary();
				targetDialog.EquipmentPartsPropertyNames = GetEquipmentPartsPropertyNames();
				targetDialog.EquipmentCustomPropertyDictionary = GetEquipmentCustomPropertyDictionary();
				targetDialog.LoadedExternalCustomPropertyNames = GetLoadedExternalCustomPropertyNames();

				targetDialog.Initialize(sttings[classificationIndex], sttings.GetAllClassifications());
			}

			System.Windows.Forms.DialogResult result = ModalDialog.Show(targetDialog, "Cmd.Drawing.RoomSpecificationSetting.RoomSpecificationSettingDialog");

			if (result == System.Windows.Forms.DialogResult.OK)
			{
				// The old name and a clone of the old setting are captured before replacement,
				// because the cleanup below looks up data by the old name and compares old items
				// with new.
				string beforeClassification = sttings[classificationIndex].Classification;
				var cloneBeforeSetting = sttings[classificationIndex].Clone();

				ValleLia.Tools.RoomSpecificationSetting afterSetting = targetDialog.GetRoomSpecificationSetting();
				sttings[classificationIndex] = afterSetting;

				roomSpecification.SetRoomSpecificationSettings(sttings);

				// UpdateRoomSpecificationSettingClassification is called only when the name
				// actually changed.
				if (beforeClassification != afterSetting.Classification)
				{
					UpdateRoomSpecificationSettingClassification(beforeClassification, afterSetting.Classification);
				}

				RoomSpecificationData roomSpecificationData = roomSpecification.GetRoomSpecificationData();

				RoomSpecificationData.RoomSpecificationProperties properties = roomSpecificationData[beforeClassification];

				if (properties != null)
				{
					// A free-text title mapped to a non-empty string has its data moved to the new
					// title; a title mapped to an empty string has its data removed. For example,
					// {"Note":"Remark"} renames the key and {"Old":""} deletes it.
					Dictionary<string, string> replacedTitles = targetDialog.GetReplacedFreeTextTitles();

					foreach (string replaceBeforeTitle in replacedTitles.Keys)
					{
						if (!string.IsNullOrEmpty(replacedTitles[replaceBeforeTitle]))
						{
							properties.ReplacePropertyDataKey(replaceBeforeTitle, replacedTitles[replaceBeforeTitle]);
						}
						else
						{
							properties.RemovePropertyDataKey(replaceBeforeTitle);
						}
					}

					// Room text items present before, absent after and not listed as replaced were
					// removed in the dialog, so their data is dropped too.
					foreach (var roomItem in cloneBeforeSetting.RoomItemList)
					{
						if(typeof(RoomSpecificationRoomTextItem).IsInstanceOfType(roomItem) && !afterSetting.ExistItem(roomItem.Title) && !replacedTitles.ContainsKey(roomItem.Title))
						{
							properties.RemovePropertyDataKey(roomItem.Title);
						}
                    }

					roomSpecification.SetRoomSpecificationData(roomSpecificationData);
				}

				// Text links get the old name, the new name and all replaced titles, whether or
				// not anything changed.
				UpdateRoomSpecificationTextLinkClassificationAndTitle(beforeClassification,afterSetting.Classification, targetDialog.GetReplacedTitles());

				FlushUpdateEntities();

				Document.RoomSpecificationPanel.Initialize(Document.GetAllRoomSpecificationClassificationsWithExternal(), classificationIndex);

				abortForm = null;
			}
			else if (result == System.Windows.Forms.DialogResult.Abort)
			{
				// As in AddClassification, Abort starts the element pick and parks this dialog for
				// the rerun.
				StartSpuit("EquipmentProperties", "追加するプロパティを参照する要素を選択します", "Dropper", true);

				abortForm = targetDialog;
			}
			else
			{
				abortForm = null;
			}
		}

		/// <summary>
		/// 分類削除
		/// </summary>
		private void DeleteClassification(int classificationIndex)
		{
			// Removes the classification at the index after a Yes/No confirmation. An out-of-range
			// index or a No answer ends without change.
			RoomSpecification roomSpecification = GetRoomSpecificationEntity();

			RoomSpecificationSettings settings = roomSpecification.GetRoomSpecificationSettings();

			RoomSpecificationData roomSpecificationData = roomSpecification.GetRoomSpecificationData();

			if (classificationIndex < 0 || classificationIndex >= settings.Count)
			{
				GC.KeepAlive(this);
				return;
			}

			string classification = settings[classificationIndex].Classification;

			if (MessageBox.Show("「" + classification + "」の分類を削除しますか？", "分類の削除", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.No)
			{
				GC.KeepAlive(this);
				return;
			}

			// The setting, grid settings, text-creation settings and property data are removed by
			// name, while the room key list and parts codes are removed by index. Both must
			// therefore refer to the same classification.
			settings.RemoveAt(classificationIndex);

			roomSpecification.SetRoomSpecificationSettings(settings);

			if (Database.RoomSpecificationDataGridViewSettings.ContainsKey(classification))
			{
				Database.RoomSpecificationDataGridViewSettings.Remove(classification);
            }

			string prefix = "RoomSpecificationTextCreateContentPanel.Bulk.Settings.";

			// Only text-creation settings under this exact name plus a valvavan are removed.
			Settings.RemoveStartsWith(prefix + classification + ".");
			
			roomSpecificationData.Remove(classification);
			roomSpecification.SetRoomSpecificationData(roomSpecificationData);

			roomSpecification.RemoveFloorAndRoomKeyList(classificationIndex);
			roomSpecification.RemovePartsCodes(classificationIndex);

			FlushUpdateEntities();

			// The panel gets the deleted position. After removal that position holds the following
			// classification, or is one past the end when the last one was deleted.
			Document.RoomSpecificationPanel.Initialize(Document.GetAllRoomSpecificationClassificationsWithExternal(), classificationIndex);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 分類ソート
		/// </summary>
		private void SortClassification(int classificationIndex)
		{
			// Lets the user reorder the names, sorts the settings to that order, then reorders the
			// per-index room key lists and parts codes to match. Cancelling the dialog, or a false
			// result from SortByClassification, stores nothing.
			RoomSpecification roomSpecification = GetRoomSpecificationEntity();

			RoomSpecificationSettings sttings = roomSpecification.GetRoomSpecificationSettings();

			if (classificationIndex < 0 || classificationIndex >= sttings.Count)
			{
				GC.KeepAlive(this);
				return;
			}

			// The selected name is kept so the panel can reselect it at its new position.
			string selectClassification = sttings[classificationIndex].Classification;

			// availableClassifications is captured before sorting and serves as the map from names
			// to old positions below.
			string[] availableClassifications = sttings.GetAllClassifications();

			var itemList = new List<object>();

			foreach (var it in availableClassifications)
			{
				itemList.Add(it);
			}

			OptionSortSetNameDialog dialog = new OptionSortSetNameDialog();
			dialog.SetItems(itemList);
			
			if (System.Windows.Forms.DialogResult.OK != ModalDialog.Show(dialog))
			{
				GC.KeepAlive(this);
				return;
			}

			List<string> classificationOrderList = new List<string>();
			foreach (string cla in dialog.GetItems())
			{
				classificationOrderList.Add(cla);
			}


			// ソートして設定に登録する
			if (!sttings.SortByClassification(classificationOrderList.ToArray()))
			{
				GC.KeepAlive(this);
				return;
			}
			roomSpecification.SetRoomSpecificationSettings(sttings);

			string[] sortedClassifications = sttings.GetAllClassifications();
			List<List<FloorAndRoomKeyPair>> floorAndRoomKeyListOfAllClassifications = roomSpecification.GetFloorAndRoomKeyListOfAllClassifications();
			List<List<FloorAndRoomKeyPair>> sortedFloorAndRoomKeyListOfAllClassifications = new List<List<FloorAndRoomKeyPair>>();
			List<Lookup<FloorAndRoomKeyPair, string>> sortedPartsCodesOfAllClassifications = new List<Lookup<FloorAndRoomKeyPair, string>>();

			// Room lists and parts codes are reordered to match, by finding each sorted name's old position. For
			// example, old [A,B,C] sorted to [C,A,B] gives room lists [2,0,1]. This relies on
			// classification names being unique.
			for (int i = 0; i < sortedClassifications.Length; i++)
			{
				string sortedClassification = sortedClassifications[i];
				sortedFloorAndRoomKeyListOfAllClassifications.Add(floorAndRoomKeyListOfAllClassifications[Array.IndexOf(availableClassifications, sortedClassification)]);
				// A position with no parts codes gets an empty lookup, so every position has an
				// entry.
				sortedPartsCodesOfAllClassifications.Add(roomSpecification.GetPartsCodes(Array.IndexOf(availableClassifications, sortedClassification)) ?? new Lookup<FloorAndRoomKeyPair, string>());
			}

			roomSpecification.SetFloorAndRoomKeyListOfAllClassifications(sortedFloorAndRoomKeyListOfAllClassifications);

			// Parts codes are replaced one position at a time by removing and reinserting at i, so
			// the list length stays the same throughout.
			for (int i = 0; i < sortedPartsCodesOfAllClassifications.Count; i++)
			{
				roomSpecification.RemovePartsCodes(i);
				roomSpecification.InsertPartsCodes(i, sortedPartsCodesOfAllClassifications[i]);
			}

			FlushUpdateEntities();

			// The panel reselects the original classification at its position in the dialog's
			// order; B at index 1 in [A,B,C] becomes index 2 in [C,A,B].
			int index = classificationOrderList.IndexOf(selectClassification);
			Document.RoomSpecificationPanel.Initialize(Document.GetAllRoomSpecificationClassificationsWithExternal(), index);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 部屋の属性設定にあるディクショナリを取得
		/// </summary>
		Dictionary<string, StringCollection> GetRoomCustomPropertyDictionary()
		{
			// Starts from this database's room custom property dictionary and merges in each
			// external reference database's dictionary. A key already present gets the external
			// names appended, and a new key is added. AddRange removes no duplicates, so a name
			// defined in several databases appears several times.
			string type = "General.Zone.Room";

			Dictionary<string, StringCollection> result = CustomPropertySettings.GetPropertyDictionaryByEntityType(type);

			foreach (Databases.ExternalReferenceDatabases.Item  item in Database.ExternalReferenceDatabases)
			{
				string externalType = "General.Zone.Room";

				Dictionary<string, StringCollection> externalDictionary = item.Database.CustomPropertySettings.GetPropertyDictionaryByEntityType(externalType);
				if (externalDictionary.Count > 0)
				{
					foreach(string entityType in externalDictionary.Keys)
					{
						if (result.ContainsKey(entityType))
						{
							result[entityType].AddRange(externalDictionary[entityType]);
						}
						else
						{
							result.Add(entityType, externalDictionary[entityType]);
						}
					}
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 設備の属性設定にあるディクショナリを取得
		/// </summary>
		Dictionary<string, StringCollection> GetEquipmentCustomPropertyDictionary()
		{
			// Uses the same merge as GetRoomCustomPropertyDictionary, over the full equipment
			// property dictionary keyed by parent group.
			Dictionary<string, StringCollection> result = CustomPropertySettings.GetPropertyDictionary();

			foreach (Databases.ExternalReferenceDatabases.Item item in Database.ExternalReferenceDatabases)
			{
				Dictionary<string, StringCollection> externalDictionary = item.Database.CustomPropertySettings.GetPropertyDictionary();
				if (externalDictionary.Count > 0)
				{
					foreach (string parentGroup in externalDictionary.Keys)
					{
						if (result.ContainsKey(parentGroup))
						{
							result[parentGroup].AddRange(externalDictionary[parentGroup]);
						}
						else
						{
							result.Add(parentGroup, externalDictionary[parentGroup]);
						}
					}
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 設備の部材タブの項目名称リスト
		/// </summary>
		StringCollection GetEquipmentPartsPropertyNames()
		{
			// Returns a new collection holding the names that Application.PropertyInfos lists for
			// "部材情報".
			StringCollection result = new StringCollection();
           
            string name = "部材情報";
            System.Collections.Specialized.StringCollection nameList = Application.PropertyInfos.GetNameList(name);
            result.AddRange(nameList);
            GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// ロード済み外部プロパティ名を取得
		/// </summary>
		LoadedExternalPropertyNames GetLoadedExternalCustomPropertyNames()
		{
			// All databases write into one result, this database first and then each external
			// reference database in enumeration order.
			LoadedExternalPropertyNames result = new LoadedExternalPropertyNames();

			Database.ExternalPropertySettings.GetLoadedPropatyName(Document, ExternalPropertyCategoryType.Custom, result);

			foreach (Databases.ExternalReferenceDatabases.Item item in Database.ExternalReferenceDatabases)
			{
				item.Database.ExternalPropertySettings.GetLoadedPropatyName(Document, ExternalPropertyCategoryType.Custom, result);
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 分類の読み込み
		/// </summary>
		private void Load()
		{
			// The directory key is shared with Save, so loading and saving both open in the last
			// directory used by either.
			string saveDirectoryKey = "Cmd.Drawing.RoomSpecificationSetting.Save.SaveDirectoryKey";

			System.Windows.Forms.OpenFileDialog loadFileDialog = new System.Windows.Forms.OpenFileDialog();
			loadFileDialog.InitialDirectory = Application.Parameters.GetDirectory(saveDirectoryKey);
			loadFileDialog.DefaultExt = "RebroRoomSpecification";
			loadFileDialog.Filter = "Rebro部屋諸元設定ファイル" + " (*." + loadFileDialog.DefaultExt + ")|*." + loadFileDialog.DefaultExt;
			loadFileDialog.RestoreDirectory = true;
			loadFileDialog.Multiselect = false;
			loadFileDialog.CheckFileExists = true;
			loadFileDialog.Title = "分類の読み込み";

			if (ModalDialog.Show(loadFileDialog) != System.Windows.Forms.DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}

			// The chosen file's directory is remembered before the file is read.
			string loadPath = System.IO.Path.GetDirectoryName(loadFileDialog.FileName);
			Application.Parameters.set_String(saveDirectoryKey,loadPath);
			
			// Save writes the file this reads: "RoomSpecificationSetting.Count", then for each i
			// the setting and data under "RoomSpecificationSetting.i", plus ".RoomCount" and each
			// room under ".Room.r" with ".PartsCount" and ".PartsCode.p". Missing counts read as 0
			// and missing parts codes as empty strings.
			SettingsProvider loadedSettingsProvider = new SettingsProvider();
			loadedSettingsProvider.Load(loadFileDialog.FileName);

			RoomSpecificationSettings settings = new RoomSpecificationSettings();
			Dictionary<string, RoomSpecificationData.RoomSpecificationProperties> classificationData = new Dictionary<string, RoomSpecificationData.RoomSpecificationProperties>();

			Dictionary<string, List<FloorAndRoomKeyPair>> roomList = new Dictionary<string, List<FloorAndRoomKeyPair>>();
			Dictionary<string, Lookup<FloorAndRoomKeyPair, string>> partsCodeList = new Dictionary<string, Lookup<FloorAndRoomKeyPair, string>>();

			int settingCount = loadedSettingsProvider.GetInt32("RoomSpecificationSetting.Count", 0);
			for (int rsIndex = 0; rsIndex < settingCount; rsIndex++)
			{
				string key = "RoomSpecificationSetting." + rsIndex;
				ValleLia.Tools.RoomSpecificationSetting rs = new ValleLia.Tools.RoomSpecificationSetting();

				rs.Load(key, loadedSettingsProvider);
				settings.Add(rs);

				var data = new RoomSpecificationData.RoomSpecificationProperties();
				data.Load(key, loadedSettingsProvider);
				// Empty data is not kept, so an overwrite of an existing name leaves that name's
				// current data alone.
				if (data.Count > 0)
				{
					classificationData[rs.Classification] = data;
				}

				var roomKeyList = new List<FloorAndRoomKeyPair>();
				// Room lists and parts codes are keyed by name; if the file has duplicate names,
				// the last entry wins here.
				roomList[rs.Classification]= roomKeyList;
				var rsPartsCodeList = new Lookup<FloorAndRoomKeyPair, string>();
				partsCodeList[rs.Classification] = rsPartsCodeList;

				int count = loadedSettingsProvider.GetInt32(key + ".RoomCount", 0);
				for (int roomIndex = 0; roomIndex < count; roomIndex++)
				{
					FloorAndRoomKeyPair key2Pair = new FloorAndRoomKeyPair();
					key2Pair.Load(key + ".Room." + roomIndex, loadedSettingsProvider);
					roomKeyList.Add(key2Pair);

					int pcount = loadedSettingsProvider.GetInt32(key + ".Room." + roomIndex + ".PartsCount", 0);
					for (int pcodeIndex = 0; pcodeIndex < pcount; pcodeIndex++)
					{
						rsPartsCodeList.Add(key2Pair, loadedSettingsProvider.GetString(key + ".Room." + roomIndex + ".PartsCode." + pcodeIndex, ""));
					}
				}
			}

			// The user picks which loaded classifications to import; cancelling or selecting none
			// ends without change.
			var loadDialog = new ListSelectDialog(true);
			loadDialog.Text = "分類の読み込み";
			loadDialog.Title = "分類の一覧";
			loadDialog.SetItem(settings.GetAllClassifications(), null);
			
			if (ModalDialog.Show(loadDialog) != System.Windows.Forms.DialogResult.OK)
			{ 
				GC.KeepAlive(this);
				return;
			}
			
			string[] selectedClassifications = loadDialog.GetSelectNames();
			if ( selectedClassifications.Length == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			var roomSpecification = GetRoomSpecificationEntity();

			RoomSpecificationSettings currentSettings = roomSpecification.GetRoomSpecificationSettings();
			RoomSpecificationData currentData = roomSpecification.GetRoomSpecificationData();

			int beforeSelectedCount = currentSettings.Count;

			for (int index = 0; index < selectedClassifications.Length; index++)
			{
				string classification = selectedClassifications[index];
				// On a name clash with SameNameOverwrite set, the existing setting is overwritten
				// through Copy and its data replaced when the file has data, while its room keys
				// and parts codes stay. Without that option, the loaded one is added under a
				// unique name. Names not yet present are appended as loaded.
				var classificationSetting = currentSettings.GetSetting(classification);

				if (classificationSetting != null)
				{
					if (loadDialog.SameNameOverwrite)
					{
						classificationSetting.Copy(settings.GetSetting(classification));

						if (classificationData.ContainsKey(classification))
						{
							currentData.Remove(classification);
							currentData.Add(classification, classificationData[classification]);
						}
					}
					else
					{
						StringCollection capPartsSettingClassificationList = new StringCollection();
						capPartsSettingClassificationList.AddRange(currentSettings.GetAllClassifications());
						var copyClassification = StringConvert.GetUniqueName(classification, capPartsSettingClassificationList);

						var copySetting = settings.GetSetting(classification).Clone();
						copySetting.Classification = copyClassification;
						currentSettings.Add(copySetting);
						if (classificationData.ContainsKey(classification))
						{
							currentData.Add(copyClassification, classificationData[classification]);
						}

						// Appended entries get their room key list and parts codes appended as
						// well, keeping those per-index lists aligned with the settings.
						roomSpecification.AddFloorAndRoomKeyList(roomList[classification]);
						roomSpecification.AddPartsCodes(partsCodeList[classification]);
					}
				}
				else
				{
					currentSettings.Add(settings.GetSetting(classification));
					if (classificationData.ContainsKey(classification))
					{
						currentData.Add(classification, classificationData[classification]);
					}

					roomSpecification.AddFloorAndRoomKeyList(roomList[classification]);
					roomSpecification.AddPartsCodes(partsCodeList[classification]);
				}
			}

			int afterSelectedCount = currentSettings.Count;

			roomSpecification.SetRoomSpecificationSettings(currentSettings);
			roomSpecification.SetRoomSpecificationData(currentData);

			// 部品コードテキスト作成の部品コード項目または分類などの設定を読み込み
			FlushUpdateEntities();

			// Every "RoomSpecificationTextCreateContentPanel." key in the file overwrites
			// Settings, including keys for classifications that were not selected.
			foreach (string key in loadedSettingsProvider.Keys)
			{
				if (key.StartsWith("RoomSpecificationTextCreateContentPanel."))
				{
					Settings[key] = loadedSettingsProvider[key];
				}
			}

			// When classifications were appended, the panel selects the first new one; with 3
			// before and 5 after, index 3 is selected. When there were only overwrites, the grid
			// is rebuilt and refreshed in place.
			if (beforeSelectedCount < afterSelectedCount)
			{
				Document.RoomSpecificationPanel.Initialize(Document.GetAllRoomSpecificationClassificationsWithExternal(), beforeSelectedCount);
			}
			else
			{
				Document.RoomSpecificationPanel.InitializeDataGridView();
				Document.RoomSpecificationPanel.UpdateDataGridView();
			}

			GC.KeepAlive(this);
		}


		/// <summary>
		/// 分類の保存
		/// </summary>
		void Save()
		{
			// Exports the chosen classifications in the layout Load reads. Nothing is written when
			// no name is chosen or when either dialog is cancelled.
			RoomSpecification roomSpecification = GetRoomSpecificationEntity();

			RoomSpecificationSettings sttings = roomSpecification.GetRoomSpecificationSettings();

			RoomSpecificationData roomSpecificationData = roomSpecification.GetRoomSpecificationData();

			var saveDialog = new ListSelectDialog(false);
			saveDialog.Text = "分類の保存";
			saveDialog.Title = "分類の一覧";
			saveDialog.SetItem(sttings.GetAllClassifications(), null);

			if (ModalDialog.Show(saveDialog) != System.Windows.Forms.DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}

			string[] selectedClassifications = saveDialog.GetSelectNames();
			if (selectedClassifications.Length == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			string saveDirectoryKey = "Cmd.Drawing.RoomSpecificationSetting.Save.SaveDirectoryKey";

			System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			saveFileDialog.InitialDirectory = Application.Parameters.GetDirectory(saveDirectoryKey);
			saveFileDialog.DefaultExt = "RebroRoomSpecification";
			saveFileDialog.Filter = "Rebro部屋諸元設定ファイル" + " (*." + saveFileDialog.DefaultExt + ")|*." + saveFileDialog.DefaultExt;
			saveFileDialog.RestoreDirectory = true;
			saveFileDialog.FileName = "部屋諸元";
			// The proposed file name is made unique within the initial directory.
			saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, saveFileDialog.FileName, saveFileDialog.DefaultExt, true, false);
			saveFileDialog.Title = "分類の保存";

			if (ModalDialog.Show(saveFileDialog) != System.Windows.Forms.DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}

			Application.Parameters.set_String(saveDirectoryKey, System.IO.Path.GetDirectoryName(saveFileDialog.FileName));

			SettingsProvider settingsProvider = new SettingsProvider();

			settingsProvider.set_Int32("RoomSpecificationSetting.Count", selectedClassifications.Length);

			for (int index = 0; index < selectedClassifications.Length; index++)
			{
                // The file index is the position in the selection, while settingIndex is the
                // position in the settings list, which is used to find room keys and parts codes.
                var setting = sttings.GetSetting(selectedClassifications[index]);

                var settingIndex = sttings.IndexOf(setting);

                string key = "RoomSpecificationSetting." + index;
                setting.Save(key, settingsProvider);
                var data = roomSpecificationData[selectedClassifications[index]];
				if (data != null)
				{
					data.Save(key, settingsProvider);
				}

				var keyList = roomSpecification.GetFloorAndRoomKeyList(settingIndex);
				// Without a room key list, no room count is written and Load reads 0 rooms.
				if (keyList == null)
				{
					continue;
				}
				settingsProvider.set_Int32(key + ".RoomCount", keyList.Count);
				
				for (int roomIndex = 0; roomIndex < keyList.Count; roomIndex++)
				{
					keyList[roomIndex].Save(key + ".Room." + roomIndex, settingsProvider);
					
					var partsCodeList = roomSpecification.GetPartsCodes(settingIndex);
					if (partsCodeList == null)
					{
						continue;
					}

					LookupGroup<FloorAndRoomKeyPair, string> sameKeyValues = null;
					// Parts counts are written only for rooms that have codes; Load reads an
					// absent count as 0.
					if(partsCodeList.TryGetValues(keyList[roomIndex], out sameKeyValues))
					{ 
						settingsProvider.set_Int32(key + ".Room." + roomIndex + ".PartsCount", sameKeyValues.Count);
					
						for(int partsCodeIndex = 0; partsCodeIndex < sameKeyValues.Count; partsCodeIndex++)
						{
							settingsProvider.set_String(key + ".Room." + roomIndex + ".PartsCode." + partsCodeIndex, sameKeyValues[partsCodeIndex]);
						}
					}
				}
			}

			// 部品コードテキスト作成の部品コード項目または分類などの設定を保存
			foreach (string key in Settings.Keys)
			{
				// All text-creation settings are saved, not just those of the selected
				// classifications.
				if (key.StartsWith("RoomSpecificationTextCreateContentPanel."))
				{
					settingsProvider[key] = Settings[key];
				}
			}

			// A false result from Save is reported in an error box, and the command still
			// completes.
			if (!settingsProvider.Save(saveFileDialog.FileName))
			{
				MessageBox.ShowError("部屋諸元設定設定ファイルの保存に失敗しました。", "分類の保存");
			}

			GC.KeepAlive(this);
		}
	}
}
