/*
 * Places equipment parts into a drawing from arrangement rows read from a CSV file or an Excel
 * equipment table, either at given coordinates or spread evenly over named rooms. Arrangement is
 * the entry point: it snapshots rooms and coded entities, converts old design-symbol paths to IDs,
 * then ArrangementParts computes positions per row through GetArrangementPoints and creates
 * entities through CreateParts and CreateEntity, while ArrangementLibrary pastes library shortcut
 * content at positions computed the same way. Counters and name lists kept in fields across these
 * calls feed the summary dialog and message log at the end. Virtual members let subclasses choose
 * room-count modes, deletion of existing entities, height offsets and post-placement sorting.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms;
using ZoneCategory = ValleLia.Drawing.ZoneCategory;

namespace ValleLia.Commands.Parts {
	public partial class PartsArrangement : CommandCommon {
		/// <summary>
		/// Created in OnInitialize; its IsCsv flag decides which button Enter triggers, and its
		/// FileName and library sheet ID feed the two readers.
		/// </summary>
		private PartsArrangementPanel panel;

		/// <summary>
		/// Set by CreateParts for each row and read by CreateEntity(uint), so CreateParts must fill
		/// it, SpotPoint included, before every CreateEntity call; afterwards it still holds the
		/// last row's values.
		/// </summary>
		private SpotPartsCreateArg createArg;	// 創成中の部材引数

		/// <summary>
		/// True only when OnInitialize saw the debug flag and a fourth command word equal to
		/// FromSpotPartsCreate; OnStart then arranges from a fixed CSV file and ends the command.
		/// </summary>
		private bool isSpotPartsCreate;	// 単点部材作成からの呼び出し

		/// <summary>
		/// Refreshed at the start of each Arrangement call; GetRooms returns no rooms while it is
		/// null.
		/// </summary>
		private ZoneCategory zones;	// 部屋一覧

		/// <summary>
		/// Snapshot of facility entities grouped by non-empty parts code, taken before any
		/// placement, so entities created by the current run are not in it; GetArrangementPoints
		/// uses it to delete coded devices already inside a target room.
		/// </summary>
		private Dictionary<string, DbEntities> partsCodeEntities;	// 名称毎のエンティティ

		/// <summary>
		/// Lazy cache filled by GetEntityTypeEntities on the first request for each type ID; it is
		/// not cleared between Arrangement calls.
		/// </summary>
		private Dictionary<string, DbEntities> partsEntities;	// 機器種別ID毎のエンティティ

		/// <summary>
		/// Built only when IsIlluminanceCalculation is true; luminaires deleted from a room are
		/// removed from this set as well.
		/// </summary>
		private DbEntities luminaireEntities;	// 照明器具エンティティ

		/// <summary>
		/// These counters and the two name lists are reset at the start of Arrangement and read
		/// only when its summary is shown.
		/// </summary>
		private int completedCount;	// 自動配置済み部材数
		private int completedPointCount;	// 座標指定での自動配置済み部材数

		/// <summary>
		/// CreateParts adds a row's points here before trying and subtracts them again on success,
		/// so any early return leaves them counted as failed.
		/// </summary>
		private int failedCountByNoParts;	// 機器が見つかりませんでした。
		/// <summary>
		/// Starts as "(" so a length of 1 means no name yet; later names are joined with 、 and the
		/// closing bracket is added only when printed.
		/// </summary>
		private string noPartsName;	// 機器が見つかりませんでした。[部材番号]

		/// <summary>
		/// A row with no matching room adds its Count, or 1 when Count is zero, so every such row
		/// is counted at least once.
		/// </summary>
		private int failedCountByNoRoom;	// 部屋が見つかりませんでした。
		private string noRoomName;	// 部屋が見つかりませんでした。[部材番号]

		/// <summary>
		/// One line per successful room row, made by GetRoomCountString and printed after the
		/// summary message.
		/// </summary>
		private List<string> completedRoomCounts;	// 部屋に# #点

		/// <summary>
		/// Room distribution mode passed to GetArrangementPoints: 0 puts the row's full count in
		/// the first matched room only, 1 puts the full count in every matched room, 2 splits the
		/// count across all matched rooms.
		/// </summary>
		private int	dlg_roomArrangementType;

		/// <summary>
		/// Sheet ID to revision ID, recorded whenever a sheet that needs a revision is put into the
		/// cache; later lookups of that sheet ask the cache for the recorded revision instead of
		/// the default one.
		/// </summary>
		private Dictionary<string, string> userPartsRevisionDictionary;

		public PartsArrangement() {
			EnabledUpdateAutoWiringHiddenLine = true;

			userPartsRevisionDictionary = new Dictionary<string, string>();
		}

		/// <summary>
		/// Clears the incoming selection, docks the panel and wires both buttons; the spot-parts
		/// route is checked only under the debug flag and needs at least four command words.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
			selectEntity.Clear();

			panel = new PartsArrangementPanel();
			AddPanel(panel, 20);

			panel.SelectButtonClick += new EventHandler(SelectButtonClick);
			panel.EquipmentTableButtonClick += new EventHandler(EquipmentTableButtonClick);

			isSpotPartsCreate = false;
			if (Application.Debug) {
				if ((3 < cmd.Length) && ("FromSpotPartsCreate" == cmd[3])) {
					isSpotPartsCreate = true;
				}
			}

			return true;
		}

		public override void OnStart() {
			SelectItem = null;

			SetOperationMessage();

			// 単点部材作成からの呼び出し
			if (isSpotPartsCreate) {
				// Read from the develop parts directory; the command ends right after, without
				// waiting for a button.
				string fileName = @"FromSpotPartsCreate.csv";

				CSVToArrangement(Application.Directories.Parts.Develop + fileName);

				CommandEnd();
			}
		}

		public override void OnEnd() {
		}

		/// <summary>
		/// Enter repeats the action of the panel's current mode: CSV selection when IsCsv,
		/// otherwise the Excel equipment table.
		/// </summary>
		public override void OnEnter() {
			if (panel.IsCsv) {
				SelectButtonClick(null, null);
			} else {
				EquipmentTableButtonClick(null, null);
			}
		}

		// 部材自動配置リボンボタンの活性・非活性切り替え
		public override void OnEnterStatus(CommandStatus status) {
			status.Enabled = true;
		}



		// override
		// 部屋内で既に配置されている機器を削除指示
		protected virtual bool IsEnabledDeleteEntitiesAlreadyInRoom {
			// When true, GetArrangementPoints deletes coded devices, sprinklers or diffusers, and
			// luminaires already inside each target room before new positions are computed.
			get { return true; }
		}

		// override
		// 部材配置追従WIRINGCAD用の配置処理のみ行う
		protected virtual bool IsSimpleArrangementOnlyMode {
			// When true, Arrangement restores the cursor and returns right after placement,
			// skipping the debug spacing pass, FlushUpdateEntities and every message.
			get { return false; }
		}


		// 単線記号ツリーから旧パスの部材を検索
		protected PartsItem Arrangement_ConvertInfos_OldDesignSymbolPathToDesignSymbolID_FindPartsIDByTree(SpotPartsTree rootTree, PartsSheets partsSheets, string itemPath, string itemName) {
			// Walks from the design-symbol branch to the folder path, then returns the first item
			// named itemName in any folder of that node, in tree order; any missing step gives
			// null.
			if (rootTree == null) {
				return null;
			}

			SpotPartsTree designSymbolTree = rootTree.FindTreeByName(@"単線記号[部材]");
			if (designSymbolTree == null) {
				return null;
			}

			SpotPartsTree itemTree = designSymbolTree.FindTreeByFullName(itemPath);
			if (itemTree == null) {
				return null;
			}

			for (int pt1 = 0; pt1 < itemTree.TreeItemCount; pt1++) {
				PartsFolder folder = partsSheets.GetPartsFolder(itemTree.get_TreeItem(pt1).FolderFullID);
				if (folder == null) {
					continue;
				}

				foreach (string itemID in folder.ItemIDs) {
					PartsItem item = folder[itemID];
					if (item.ItemName == itemName) {
						return item;
					}
				}
			}

			return null;
		}

		// 旧単線記号パスを単線記号IDに変換
		protected void Arrangement_ConvertInfos_OldDesignSymbolPathToDesignSymbolID(PartsArrangementInfos infos) {
			// One sheet set per design-symbol source, made once and reused for every row.
			PartsSheets localSheets = new PartsSheets();
			localSheets.FileType = PartsSheetFileTypes.UserDesignSymbol;

			PartsSheets sharingSheets = new PartsSheets();
			sharingSheets.FileType = PartsSheetFileTypes.StandardDesignSymbol;

			PartsSheets systemSheets = new PartsSheets();
			systemSheets.FileType = PartsSheetFileTypes.SystemDesignSymbol;

			List<SpotPartsTreeLanguage> languages = new List<SpotPartsTreeLanguage>();
			foreach (SpotPartsTreeLanguage language in Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack()) {
				languages.Add(language);
			}

			// Only rows marked as old symbols with a backslash in their path are converted; the
			// text after the last backslash is the item name and the rest is the tree path.
			// Example: A\B\C gives path A\B and name C.
			foreach (PartsArrangementInfo info in infos) {
				if (!info.IsOldSymbol && !info.IsOldElSymbol) {
					continue;
				}
				if (string.IsNullOrEmpty(info.PartsPath)) {
					continue;
				}

				int index = info.PartsPath.LastIndexOf('\\');
				if (index < 0) {
					continue;
				}
				string itemPath = info.PartsPath.Substring(0, index);
				string itemName = info.PartsPath.Substring(index + 1);

				// ユーザー単線記号
				PartsItem item = Arrangement_ConvertInfos_OldDesignSymbolPathToDesignSymbolID_FindPartsIDByTree(Application.SpotPartsTreeUserDesignSymbolLocal, localSheets, itemPath, itemName);

				// 共有単線記号（新しい方を優先）
				if (Application.SharingSettings.EnabledSharingParts) {
					// When both local and sharing sources hold the item, the sharing one wins only
					// if its SheetUpdateDate string compares greater with string.Compare.
					PartsItem sharingItem = Arrangement_ConvertInfos_OldDesignSymbolPathToDesignSymbolID_FindPartsIDByTree(Application.SpotPartsTreeUserDesignSymbolSharing, sharingSheets, itemPath, itemName);
					if (item != null) {
						if ((sharingItem != null) && (0 > string.Compare(item.SheetUpdateDate, sharingItem.SheetUpdateDate))) {
							item = sharingItem;
						}
					} else {
						item = sharingItem;
					}
				}

				// システム単線記号
				if (item == null) {
					// System trees are tried per enabled language in pack order and the first hit
					// wins; rows found nowhere keep their old path.
					foreach (SpotPartsTreeLanguage language in languages) {
						PartsItem systemItem = Arrangement_ConvertInfos_OldDesignSymbolPathToDesignSymbolID_FindPartsIDByTree(Application.get_SpotPartsTreeSystem(language), systemSheets, itemPath, itemName);
						if (systemItem != null) {
							item = systemItem;
							break;
						}
					}
					if (item == null) {
						continue;
					}
				}

				// From here on the row's parts path is the found item's full ID.
				info.SetConvertPartsPath(item.FullID);
			}
		}

		// 配置情報から部材を自動配置
		protected void Arrangement(PartsArrangementInfos infos) {
			// The wait cursor stays until placement ends; the saved cursor is restored both on the
			// simple-mode return and on the normal path.
			Cursor cursor = Application.MainForm.Cursor;
			Application.MainForm.Cursor = Application.Cursors["WaitCursor"];

			// Rooms and coded entities are read once here, before any entity is created, so
			// entities placed by this run never appear in partsCodeEntities.
			zones = GetRoomCategoryWithExternal();
			partsCodeEntities = GetPartsCodeEntities();

			// 照明器具の取得
			if (IsIlluminanceCalculation()) {
				// Luminaires are recognised by AggregateGroupKey and later deleted from target
				// rooms in illuminance mode.
				luminaireEntities = new DbEntities();
				foreach (DbEntity ent in FindEntities()) {
					FacilityEntity facEnt = ent as FacilityEntity;
					if (facEnt == null) {
						continue;
					}

					if (facEnt.AggregateGroupKey == "Luminaire") {
						luminaireEntities.Add(ent);
					}
				}
			}

			completedCount = 0;
			completedPointCount = 0;
			failedCountByNoParts = 0;
			noPartsName = "(";
			failedCountByNoRoom = 0;
			noRoomName = "(";

			// Illuminance calculation always uses type 1, so each room gets the full count. NorleTia
			// and DradaVan use type 0. Otherwise the type chosen in the mode dialog applies.
			if (IsIlluminanceCalculation()) {
				dlg_roomArrangementType = 1;
			} else if (!IsNorleTiaPartsArrangement() && !IsDradaVanPartsArrangement()) {
				dlg_roomArrangementType = PartsArrangementModeDlg.RoomArrangementType;
			} else {
				dlg_roomArrangementType = 0;
			}

			completedRoomCounts = new List<string>();

			// Order matters: old symbol paths are rewritten first so both ArrangementParts and
			// ArrangementLibrary see converted paths; part rows are placed before library rows,
			// and both add to the same counters.
			Arrangement_ConvertInfos_OldDesignSymbolPathToDesignSymbolID(infos);
			ArrangementParts(infos);
			ArrangementLibrary(infos);

			if (IsSimpleArrangementOnlyMode) {
				Application.MainForm.Cursor = cursor;
				return;
			}

			// Debug-only pass that re-spaces created entities row by row along X; see
			// DebugBoundingBoxPitch.
			if (Application.Debug && Application.get_Debug("自動配置の制限解除")) {
				DebugBoundingBoxPitch();
			}

			FlushUpdateEntities();
			Application.MainForm.Cursor = cursor;

			if (IsNorleTiaPartsArrangement()) {
				string message = string.Format("{0}台の機器を自動配置しました。", completedCount.ToString());
				InfomationDialog.ShowMessage("機器の自動配置(DK-BIM連携)", message);
			} else if (IsDradaVanPartsArrangement()) {
				string message = string.Format("{0}台の機器を自動配置しました。", completedCount.ToString());
				InfomationDialog.ShowMessage(Name, message);
			} else {
				// The general report goes to a dialog and to the message log; the log also lists
				// per-room lines, coordinate placements and failures split by cause with the
				// collected names.
				string message = string.Format("機器を自動配置しました。({0}点)", completedCount.ToString());
				if (0 < failedCountByNoParts) {
					message += "\r\n" + string.Format("機器が見つかりませんでした。({0}点)", failedCountByNoParts.ToString());
					message += "\r\n" + "ユーザー部材、単線記号に登録されていない部材は配置できません。";
				}

				if (IsIlluminanceCalculation()) {
					InfomationDialog.ShowMessage("照明器具を部屋に配置", message);
				} else {
					InfomationDialog.ShowMessage("機器器具の自動配置", message);
				}

				Application.Message.Information(message);
				foreach (string roomCount in completedRoomCounts) {
					Application.Message.Information(roomCount);
				}

				if (0 < completedPointCount) {
					Application.Message.Information(string.Format("・座標指定での配置 ({0}点)", completedPointCount.ToString()));
				}

				// Example: two rows with no room, one with Count 3 and one with Count 0, plus 2
				// points of a missing part give failedCountByNoRoom 4 and a total failure line of
				// 6.
				int failedCount = failedCountByNoRoom + failedCountByNoParts;
				if (0 < failedCount) {
					Application.Message.Information(string.Format("・失敗\u3000({0}点)", failedCount.ToString()));
					if (0 < failedCountByNoParts) {
						Application.Message.Information(string.Format("機器が見つかりませんでした。({0}点)", failedCountByNoParts.ToString()));
						Application.Message.Information(noPartsName + ")");
					}
					if (0 < failedCountByNoRoom) {
						Application.Message.Information(string.Format("部屋が見つかりませんでした。({0}点)", failedCountByNoRoom.ToString()));
						Application.Message.Information(noRoomName + ")");
					}
				}
			}
		}

		// override
		// 照明器具の部屋配置
		protected virtual bool IsIlluminanceCalculation() {
			return false;
		}

		// override
		protected virtual bool IsNorleTiaPartsArrangement() {
			return false;
		}

		// override
		protected virtual bool IsDradaVanPartsArrangement() {
			return false;
		}


		// override
		protected virtual void UpdateMultiPartsRoomArrangementInfos(List<PartsPositionsInRoom> infoPointsList) {
			// Groups pairs by room (external ID plus entity ID), drops pairs with no room, and
			// refills the list group by group after UpdateRoomArrangementInfosXY has respaced each
			// group's XY positions together; group order follows dictionary enumeration.
			Dictionary<EntityKey, List<PartsPositionsInRoom>> roomKeys = new Dictionary<EntityKey, List<PartsPositionsInRoom>>();
			for (int pt1 = 0; pt1 < infoPointsList.Count; pt1++) {
				PartsPositionsInRoom roomPair = infoPointsList[pt1];
				DbEntity roomEntity = roomPair.RoomEntity;
				if (roomEntity == null) {
					continue;
				}

				EntityKey key = new EntityKey(roomEntity.ExternalID, roomEntity.ID);
				if (!roomKeys.ContainsKey(key)) {
					roomKeys[key] = new List<PartsPositionsInRoom>();
				}
				roomKeys[key].Add(roomPair);
			}

			infoPointsList.Clear();
			foreach (List<PartsPositionsInRoom> pairList in roomKeys.Values) {
				UpdateRoomArrangementInfosXY(pairList);
				infoPointsList.AddRange(pairList);
			}
		}


		// override
		// 自動配置終了時に仕訳処理を行う
		protected virtual void AssortParts(List<AssortPartsInfo> assortInfoList) {
		}

		// override
		protected virtual double GetHeightOffset(PartsArrangementInfo info) {
			// Read only for DradaVan arrangement when no shortcut room data applies; the value is
			// added to the height of the chosen plane.
			return 0d;
		}



		// protected method

		// 部材自動配置
		protected Dictionary<uint, DbEntities> GetRooms(string roomName, string baseFloorName, string roomGUID) {
			// The result is keyed by room external ID. It stays empty when zones is null or the
			// floor name is empty, so a row without a floor never matches a room. A room must
			// exist, have its base floor enabled and equal to baseFloorName, and match roomGUID
			// when one is given.
			Dictionary<uint, DbEntities> rooms = new Dictionary<uint, DbEntities>();
			if (zones == null) {
				return rooms;
			}

			if (string.IsNullOrEmpty(baseFloorName)) {
				return rooms;
			}

			foreach (Zone category in zones) {
				if (roomName == category.ZoneName) {
					DbEntity entity = FindEntity(category.ExternalID, category.ID);
					if ((entity == null) || (!entity.EnabledBaseFloor || (baseFloorName != entity.BaseFloor))) {
						continue;
					}
					if (!string.IsNullOrEmpty(roomGUID)) {
						if (entity.GUID != roomGUID) {
							continue;
						}
					}

					if (!rooms.ContainsKey(category.ExternalID)) {
						uint key = category.ExternalID;
						rooms.Add(key, new DbEntities());
					}
					rooms[category.ExternalID].Add(entity);
				}
			}

			return rooms;
		}

		// 指定した部材追従ファイルの参照部材IDを取得
		protected PartsID GetRefPartsID(PartsArrangementInfo info) {
			// Non-symbol rows use the path itself as the parts ID. Design-symbol rows read the
			// symbol's sheet, at the recorded revision if there is one, and return the ID the
			// symbol refers to; a missing sheet or item gives null.
			PartsID partsID = new PartsID(info.PartsPath);

			if (info.IsDesignSymbol) {
				string tempRevisionID = null;
				PartsSheet sheet = null;
				if (userPartsRevisionDictionary.TryGetValue(partsID.SheetID, out tempRevisionID)) {
					sheet = CachePartsSheets.GetPartsSheet(partsID.SheetID, tempRevisionID);
				} else {
					sheet = CachePartsSheets.GetPartsSheet(partsID.SheetID);
				}
				if (sheet == null) {
					return null;
				}

				PartsItem item = sheet.GetPartsItem(new PartsID(info.PartsPath).FolderID, new PartsID(info.PartsPath).ItemID);
				if (item == null) {
					return null;
				}
				partsID = item.GetDesignSymbolRefPartsID();
			}
			
			return partsID;
		}

		// 指定した部材追従ファイルの記号IDを取得
		private PartsID GetSymbolPartsID(PartsArrangementInfo info) {
			// The symbol's own ID is the row's path; only design-symbol rows have one.
			if (info.IsDesignSymbol) {
				PartsID id = new PartsID(info.PartsPath);
				return id;
			}
			return null;
		}

		// 配置情報から部材配置
		private void ArrangementParts(PartsArrangementInfos infos) {
			// 部屋の面積等に応じて配置された配置数を調整された配置情報リスト
			List <PartsPositionsInRoom> infoPointsList = new List<PartsPositionsInRoom>();

			// First pass: makes sure the needed sheets are cached and computes positions for every
			// part or symbol row; entities are created only after all positions are known, in the
			// second loop below.
			for (int pt1 = 0; pt1 < infos.Count; pt1++) {
				PartsArrangementInfo info = infos[pt1];
				if (info.IsParts || info.IsDesignSymbol) {

					// 現在指定中の部材
					string curEntityTypeID = "";

					if (!string.IsNullOrEmpty(info.PartsPath)) {
						// A symbol whose sheet needs a revision is copied into the drawing's
						// temporary parts, cached at that revision and recorded so later lookups
						// use it; a symbol missing from the cache is looked up in the sharing
						// data.
						if (info.IsDesignSymbol) {
							PartsID symbolPartsID = GetSymbolPartsID(info);
							if (symbolPartsID != null) {
								PartsItem item = CachePartsSheets.GetPartsItem(symbolPartsID);
								if (item != null) {
									if (item.IsNeedRevision()) {
										item.ParentSheet.SetCacheData(true);
										AddPartsItemToTemporary(item.FullID + @"\" + item.SheetRevisionID);
										CachePartsSheets.Add(item.ParentSheet, true);
										userPartsRevisionDictionary[item.SheetID] = item.SheetRevisionID;
									}
								} else {
									// 標準単線記号ロードして共有データID参照の標準部材を配置しようとする
									LoadSharingParts(new PartsID(info.PartsPath), true);
								}
							}
						}

						// The referenced part goes through the same caching, using the revision
						// state of its folder; a part whose folder is not cached is tried in the
						// sharing standard and pipe sheets.
						PartsID lastPartsID = GetRefPartsID(info);
						// 最終的な機器の追従参照を見る
						if (lastPartsID != null) {
							PartsFolder lastFolder = CachePartsSheets.GetPartsFolder(lastPartsID);
							if (lastFolder != null) {
								if (lastFolder.IsNeedRevision()) {
									PartsItem lastItem = lastFolder.GetPartsItem(lastPartsID.ItemID);
									if (lastItem != null) {
										lastItem.ParentSheet.SetCacheData(true);
										AddPartsItemToTemporary(lastItem.FullID + @"\" + lastItem.SheetRevisionID);
										CachePartsSheets.Add(lastItem.ParentSheet, true);
										userPartsRevisionDictionary[lastItem.SheetID] = lastItem.SheetRevisionID;
									}
								}
							} else {
								// 標準単線記号ロードして共有データID参照の標準部材を配置しようとする
								LoadSharingParts(lastPartsID, false);
							}
						}

						PartsFolder folder;
						PartsItem rootItem;
						folder = CachePartsSheets.GetPartsFolder(lastPartsID);
						if (folder != null) {
							rootItem = folder.GetPartsItem(lastPartsID.ItemID);
							if (rootItem != null) {
								// The type ID is kept only for sprinklers and diffusers;
								// GetArrangementPoints then deletes existing entities of that type
								// in each target room, and an empty ID turns that deletion off.
								curEntityTypeID = rootItem.ParentFolder.EntityTypeName;
								// スプリンクラーまたはディフューザ以外なら処理しない
								if ((curEntityTypeID != "Facility.Valve.Sprinkler") && !curEntityTypeID.Contains("Facility.Diffuser")) {
									curEntityTypeID = "";
								}
							}
						}
					}

					// Null or empty means no room or no usable coordinates; the row is counted as
					// failed and its floor and room name are recorded once.
					List<PartsPositionsInRoom> infoPoints = GetArrangementPoints(info, this.dlg_roomArrangementType, null, curEntityTypeID);
					if (infoPoints != null && infoPoints.Count != 0) {
						infoPointsList.AddRange(infoPoints);
					} else {
						failedCountByNoRoom += info.Count;
						if (0 == info.Count) {
							failedCountByNoRoom++;
						}
						if (1 == noRoomName.Length) {
							noRoomName += info.BaseFloorName + " " + info.RoomName;
						} else {
							if (!noRoomName.Contains(info.BaseFloorName + " " + info.RoomName)) {
								noRoomName += "、" + info.BaseFloorName + " " + info.RoomName;
							}
						}
					}
				}
			}


			// 対象とする部屋が複数件ある場合の部材指定位置を調整する処理
			if (IsNorleTiaPartsArrangement() || IsDradaVanPartsArrangement()) {
				// Only these modes merge rows that share a room, so such rows are spread over one
				// common grid sized to their total count.
				UpdateMultiPartsRoomArrangementInfos(infoPointsList);
			}


			// 部材作成
			List<AssortPartsInfo> assortInfoList = new List<AssortPartsInfo>();
			// Second pass: one CreateParts call per position list; the created entities of each
			// list go to AssortParts together at the end, including lists for which nothing was
			// created.
			for (int pt1 = 0; pt1 < infoPointsList.Count; pt1++) {
				List<FacilityEntity> partEnts = new List<FacilityEntity>();
				PointArray roomPoints = infoPointsList[pt1].PositionArray;
				CreateParts(infoPointsList[pt1].Info, roomPoints, partEnts);

				AssortPartsInfo assortPartsInfo = new AssortPartsInfo();
				assortPartsInfo.Info = infoPointsList[pt1].Info;
				assortPartsInfo.PartEnts = partEnts;
				assortInfoList.Add(assortPartsInfo);
			}

			// 仕訳処理
			AssortParts(assortInfoList);
		}

		/// <summary>
		/// Returns true only when sharing is enabled, ReadStartParts grants the read and the item
		/// is found; callers here ignore the result. Design symbols are searched in the standard
		/// design-symbol sheets, other parts in the standard sheets and then the pipe sharing
		/// sheets. A found item is cached at its revision and recorded in
		/// userPartsRevisionDictionary.
		/// </summary>
		private bool LoadSharingParts(PartsID partsFolderID, bool isDesignSymbol) {
			if (!Application.SharingSettings.EnabledSharingParts) {
				return false;
			}

			bool result = false;

			// 共有データの読込は１回だけ
			if (Application.SharingSettings.IsNeedReadParts()) {
				Application.ResetSpotPartsSharing();
			}
			// ReadEndParts is called only when ReadStartParts succeeded, closing the same read.
			if (Application.SharingSettings.ReadStartParts()) {
				// 共有部材単線記号検索
				if (isDesignSymbol) {
					// ユーザー単線記号(標準)
					PartsSheets designSymbolSharingSheets = new PartsSheets();	// → 標準部材
					designSymbolSharingSheets.FileType = PartsSheetFileTypes.StandardDesignSymbol;

					PartsFolder designSymbolSharingFolder = designSymbolSharingSheets.GetPartsFolder(partsFolderID);
					if (designSymbolSharingFolder != null) {
						PartsItem designSymbolSharingItem = designSymbolSharingFolder.GetPartsItem(partsFolderID.ItemID);
						if (designSymbolSharingItem != null) {
							designSymbolSharingItem.ParentSheet.SetCacheData(true);
							AddPartsItemToTemporary(designSymbolSharingItem.FullID + @"\" + designSymbolSharingItem.SheetRevisionID);
							CachePartsSheets.Add(designSymbolSharingItem.ParentSheet, true);
							userPartsRevisionDictionary[designSymbolSharingItem.SheetID] = designSymbolSharingItem.SheetRevisionID;
							result = true;
						}
					}
				} else {
					// 共有部材
					PartsSheets sharingSheets = new PartsSheets();	// → 共有データキャッシュ
					sharingSheets.FileType = PartsSheetFileTypes.Standard;

					PartsFolder sharingFolder = sharingSheets.GetPartsFolder(partsFolderID);
					if (sharingFolder == null) {
						// 共有配管部材
						PartsSheets pipeSharingSheets = new PartsSheets();	// → 共有データキャッシュ
						pipeSharingSheets.FileType = PartsSheetFileTypes.PipeSharing;
						sharingFolder = pipeSharingSheets.GetPartsFolder(partsFolderID);
					}

					if (sharingFolder != null) {
						PartsItem sharingItem = sharingFolder.GetPartsItem(partsFolderID.ItemID);
						if (sharingItem != null) {
							sharingItem.ParentSheet.SetCacheData(true);
							AddPartsItemToTemporary(sharingItem.FullID + @"\" + sharingItem.SheetRevisionID);
							CachePartsSheets.Add(sharingItem.ParentSheet, true);
							userPartsRevisionDictionary[sharingItem.SheetID] = sharingItem.SheetRevisionID;
							result = true;
						}
					}
				}

				Application.SharingSettings.ReadEndParts();
			}
			return result;
		}

		/// <summary>
		/// Decides whether a referenced part may be placed. Parts not found in the system tree of
		/// their language pass. A system part fails when that tree is missing or the part has no
		/// parent; unless the debug flag 自動配置の制限解除 is set, it passes only under the equipment
		/// dialog, except its header list, or under the duct air-outlet tab, except its hood list,
		/// and any other parent fails. Tab and list names are matched for CN, EN or the default
		/// language.
		/// </summary>
		private bool CreateParts_IsSupportSystemParts(PartsID partsFolderID) {
			// 機器類で、ラインHD、ドレンHD、ミキシングユニット、飲料用冷水ユニット、自動薬液注入装置、エアハンドリングユニットは非対応
			// 空調器機
			SpotPartsTreeLanguage curLanguage = partsFolderID.GetPartsLanguage();
			if (Application.get_SpotPartsTreeItemsSystem(curLanguage) == null) {
				return false;
			}

			SpotPartsTreeItem systemparts = Application.get_SpotPartsTreeItemsSystem(curLanguage).FindParts(partsFolderID.FolderFullID);
			if (systemparts != null) {
				SpotPartsTree parentTree = systemparts.Parent;
				if (parentTree == null) {
					return false;
				}

				string ignoreTreeTab;
				if (!Application.get_Debug("自動配置の制限解除")) {
					ignoreTreeTab = @"ダクト[部材]";
					switch (curLanguage) {
					case SpotPartsTreeLanguage.CN:
						ignoreTreeTab += @"\风口";
						break;
					case SpotPartsTreeLanguage.EN:
						ignoreTreeTab += @"\Air inlet / outlet";
						break;
					default:
						ignoreTreeTab += @"\制気口";
						break;
					}
					string ignoreTreeList = @"機器･器具[部材]";
					if (parentTree.ParentTreeDialog.FullPath == ignoreTreeList) {
						string ignoreTreeHeader = @"機器･器具[部材]";
						switch (curLanguage) {
						case SpotPartsTreeLanguage.CN:
							ignoreTreeHeader += @"\空调设备\分集水器";
							break;
						case SpotPartsTreeLanguage.EN:
							ignoreTreeHeader += @"\Air conditioning apparatus\Header";
							break;
						default:
							ignoreTreeHeader += @"\空調機器\ヘッダ";
							break;
						}
						if (parentTree.ParentTreeList.FullPath == ignoreTreeHeader) {
							return false;
						}
					} else if (parentTree.ParentTreeTab.FullPath == ignoreTreeTab) {
						string ignoreTreeFood;
						switch (curLanguage) {
						case SpotPartsTreeLanguage.CN:
							ignoreTreeFood = ignoreTreeTab + @"\排烟罩";
							break;
						case SpotPartsTreeLanguage.EN:
							ignoreTreeFood = ignoreTreeTab + @"\Hood";
							break;
						default:
							ignoreTreeFood = ignoreTreeTab + @"\フード";
							break;
						}

						if (parentTree.ParentTreeList.FullPath == ignoreTreeFood) {
							return false;
						}
					} else {
						string ignoreTreeDesignSymbol = @"単線記号[部材]";
						if (parentTree.ParentTreeDialog.FullPath == ignoreTreeDesignSymbol) {
							return false;
						}
						return false;
					}
				}
			}

			return true;
		}

		// A row naming a part that is in no library becomes a user part of the drawing: a new
		// item of the drawing's own parts sheets, named and coded as the row says and kept with
		// the drawing. Its full ID is the row's parts path from then on.
		private string SaveUserParts(PartsArrangementInfo info) {
			PartsItem partsItem = CachePartsSheets.CreateUserParts(GUID.NewID, true);
			partsItem.ItemName = info.PartsName;
			partsItem.PropertyDatasReferrer.SetData("名称", info.PartsName, "", PartsDataTypes.ReadWrite);
			if (!string.IsNullOrEmpty(info.PartsCode)) {
				partsItem.PropertyDatasReferrer.SetData("PartsCode", info.PartsCode, "", PartsDataTypes.ReadWrite);
			}
			this.Database.AddPartsItemToTemporary(partsItem);
			return partsItem.FullID;
		}

		// 指定した位置に指定した部材を配置する。
		// 引数
		//   info		配置部材情報
		//   roomPoints	配置指定点
		//   partsEntList	新規配置部材エンティティリスト
		private void CreateParts(PartsArrangementInfo info, PointArray roomPoints, List<FacilityEntity> partsEntList) {
			// Only part rows without a path become user parts; any other row without a path
			// creates nothing and is not counted at all.
			bool isUserParts = false;
			if (string.IsNullOrEmpty(info.PartsPath)) {
				// ユーザー部材
				if (!info.IsParts) {
					return;
				}
				info.PartsPath = SaveUserParts(info);
				isUserParts = true;
			}

			// Failure is booked before any check and undone at the end: every early return below
			// leaves all of this row's points counted as missing parts with its path in the name
			// list, while success subtracts them and restores the list saved here.
			string baseNoPartsName = noPartsName;
			failedCountByNoParts += roomPoints.Count;
			if (1 == noPartsName.Length) {
				noPartsName += info.PartsPath;
			} else {
				if (!noPartsName.Contains(info.PartsPath)) {
					noPartsName += "、" + info.PartsPath;
				}
			}

			// Unknown layer names fall back to the 部材 layer, which GetLayerID is asked to create
			// when it does not exist yet.
			Layer layer = Layers.FindLayer(info.LayerName);
			if (layer == null) {
				layer = Layers.FindLayer(@"部材");
				if (layer == null) {
					this.GetLayerID(@"部材");
					layer = Layers.FindLayer(@"部材");
				}
			}


			// 設置階を取得する。
			if (!this.FloorHeightSetting.Contains(info.BaseFloorName)) {
				// A floor name missing from the height settings is replaced by the floor nearest
				// the first point's Z, so at least one point is needed whenever the floor is
				// unknown.
				Point firstPoint = roomPoints[0];
				info.BaseFloorName = this.FloorHeightSetting.GetNearFloorName(firstPoint.Z);
			}


			// 部材
			PartsID refPartsID = GetRefPartsID(info);
			if (refPartsID == null) {
				return;
			}

			// User parts skip the system-tree check.
			if (!isUserParts && this.CreateParts_IsSupportSystemParts(refPartsID) == false) {
				return;
			}

			string tempRevisionID = null;
			PartsSheet refSheet = null;
			// The sheet is fetched at the revision recorded during caching, or at the default one.
			if (userPartsRevisionDictionary.TryGetValue(refPartsID.SheetID, out tempRevisionID)) {
				refSheet = CachePartsSheets.GetPartsSheet(refPartsID.SheetID, tempRevisionID);
			} else {
				refSheet = CachePartsSheets.GetPartsSheet(refPartsID.SheetID);
			}
			if (refSheet == null) {
				return;
			}


			// 記号
			PartsItem symbolItem = null;
			// Design-symbol rows must also resolve their own symbol item, again through a recorded
			// revision when present; any missing step ends the row as failed.
			if (info.IsDesignSymbol) {
				PartsID symbolPartsID = GetSymbolPartsID(info);
				if (symbolPartsID == null) {
					return;
				}

				if (userPartsRevisionDictionary.TryGetValue(symbolPartsID.SheetID, out tempRevisionID)) {
					PartsSheet symbolSheet = CachePartsSheets.GetPartsSheet(symbolPartsID.SheetID, tempRevisionID);
					if (symbolSheet == null) {
						return;
					}
					symbolItem = symbolSheet.GetPartsItem(symbolPartsID.FolderID, symbolPartsID.ItemID);
					if (symbolItem == null) {
						return;
					}
				} else {
					PartsSheet symbolSheet = CachePartsSheets.GetPartsSheet(symbolPartsID.SheetID);
					if (symbolSheet == null) {
						return;
					}
					symbolItem = symbolSheet.GetPartsItem(symbolPartsID.FolderID, symbolPartsID.ItemID);
					if (symbolItem == null) {
						return;
					}
				}
			}


			PartsFolder refFolder = refSheet.GetPartsFolder(refPartsID.FolderID);
			if (refFolder == null) {
				return;
			}

			// Folders whose type names end with DesignSymbol.DesignSymbol or Symbol.Symbol are not
			// placed as entities.
			if (!string.IsNullOrEmpty(refFolder.EntityTypeName)) {
				if (refFolder.EntityTypeName.EndsWith(@"DesignSymbol.DesignSymbol")) {
					return;
				}
			}

			if (!string.IsNullOrEmpty(refFolder.EntityTypeName)) {
				if (refFolder.EntityTypeName.EndsWith(@"Symbol.Symbol")) {
					return;
				}
			}

			PartsItem refItem = refFolder.GetPartsItem(refPartsID.ItemID);
			if (refItem == null) {
				return;
			}


			// arg and createArg are the same object, so settings made through either name reach
			// CreateEntity.
			SpotPartsCreateArg arg = new SpotPartsCreateArg();
			createArg = arg;
			arg.PartsItem = refItem;
			arg.FloorName = info.BaseFloorName;
			arg.PartsCode = info.PartsCode;
			// The row's normal and vector become the rotation that CreateEntity applies to each
			// entity about its spot point.
			arg.DefaultMatrix = Matrix.FromPlane(info.Normal, info.Vector);



			arg.Properties = new PartsDatas();
			{
				// 集約コード追加
				PartsFolder parentFolder = refItem.ParentFolder;
				// 機械設備の機器の時は追加
				if (null != parentFolder) {
					// Only Machine and UserPart folders get aggregation data: a dummy entity of
					// the part supplies the stem code, the NonAggregate flag and the three
					// aggregate groups, and the part's PartsInfo properties are copied in
					// GetPropertySortIDs order. AggregateMachineName, when present, becomes the 名称
					// value.
					if ((parentFolder.ClassName == "Machine") || (refItem.ParentFolder.ClassName == "UserPart")) {
						string stemCode = "";

						FacilityEntity tempEntity = CreateDummyPartsEntity(refItem) as FacilityEntity;
						if (tempEntity != null) {
							stemCode = Application.StemTable.GetLastCategoryNameWithCode(tempEntity.GetStemCodeNoDivide());
							createArg.NonAggregate = (tempEntity.NonAggregate) ? "TRUE" : "FALSE";

							// 集約グループキー 集約ｸﾞﾙｰﾌﾟ1 集約ｸﾞﾙｰﾌﾟ2 集約ｸﾞﾙｰﾌﾟ3
							arg.Properties.SetData("AggregateGroupKey", tempEntity.AggregateGroupKey, "", PartsDataTypes.Text);
							arg.Properties.SetData("AggregateGroup1", tempEntity.AggregateGroup1, "", PartsDataTypes.Text);
							arg.Properties.SetData("AggregateGroup2", tempEntity.AggregateGroup2, "", PartsDataTypes.Text);
							arg.Properties.SetData("AggregateGroup3", tempEntity.AggregateGroup3, "", PartsDataTypes.Text);
						}

						arg.Properties.SetData("PartsStemCode", stemCode, "", PartsDataTypes.Parts);


						PartsDatas datas = refItem.GetPropertyDatas();
						if (datas != null) {
							foreach (string itemID in GetPropertySortIDs(refItem)) {
								PartsDataBase dataBase = null;
								if (datas.TryGetDataBase(itemID, ref dataBase)) {
									arg.Properties.SetDataBase(itemID, dataBase);
								}
							}

							PartsDataBase machineName = null;
							if (datas.TryGetDataBase("AggregateMachineName", ref machineName)) {
								arg.Properties.SetDataBase("名称", machineName);
							}
						}
					}
				}
			}


			// 記号
			if (symbolItem != null) {
				// With a symbol the entity is created as Single and takes the symbol's properties
				// for this part; without one the symbol ID is empty and SingleType keeps its
				// default.
				arg.DesignSymbolPartsID = symbolItem.FullID;
				arg.DesignSymbolPartsItem = symbolItem;
				arg.DesignSymbolItemID = symbolItem.PartsID;
				arg.Properties.SetDatas(symbolItem.GetDesignSymbolPartsProperties(refItem));
				arg.SingleType = SpotPartsCommandArg.SingleTypes.Single;
			} else {
				arg.DesignSymbolPartsID = "";
			}

			// View-scale ratios come from the symbol for symbol rows and from the part otherwise,
			// and only in single paper mode; width and height ratios are set separately when the
			// item is sized that way.
			if (refItem.IsUseSymbolRatioByViewScaleEntityType()) {
				PartsItem useSymbolRatioItem;
				if (info.IsDesignSymbol) {
					useSymbolRatioItem = symbolItem;
				} else {
					useSymbolRatioItem = refItem;
				}

				if (useSymbolRatioItem.SinglePaperMode) {
					if (useSymbolRatioItem.IsDesignSymbolSizeWH()) {
						arg.SymbolRatioByViewScale = useSymbolRatioItem.GetDesignSymbolRatioByViewScaleW();
						arg.SymbolRatioByViewScaleH = useSymbolRatioItem.GetDesignSymbolRatioByViewScaleH();
					} else {
						arg.SymbolRatioByViewScale = useSymbolRatioItem.GetDesignSymbolRatioByViewScale();
					}
				}
			}

			// Row values override the name and model number taken from the part.
			if (!string.IsNullOrEmpty(info.PartsName)) {
				arg.Properties.SetValue("名称", info.PartsName);
			}
			if (!string.IsNullOrEmpty(info.PartsNumber)) {
				arg.Properties.SetValue("型番", info.PartsNumber);
			}

			// NorleTia rows also add every non-empty extra data value as a PartsInfo property.
			if (IsNorleTiaPartsArrangement()) {
				Dictionary<string, string> partsInfoData = info.PartsInfoData;
				foreach (string key in partsInfoData.Keys) {
					string value = partsInfoData[key];
					if (!string.IsNullOrEmpty(value)) {
						arg.Properties.SetData(key, value, "", PartsDataTypes.PartsInfo);
					}
				}
			}


			// One entity per point, all sharing createArg except SpotPoint. A null entity ends the
			// row at once: entities already made stay in partsEntList and the row keeps its
			// failure booking.
			for (int pt1 = 0; pt1 < roomPoints.Count; pt1++) {
				Point point = roomPoints[pt1];
				arg.SpotPoint = point;
				FacilityEntity ent = CreateEntity(layer.ID);
				if (ent == null) {
					return;
				}

				if (partsEntList != null) {
					partsEntList.Add(ent);
				}
			}

			// Example: 4 points in room R on floor F add 4 to completedCount, add the line ・F R
			// (4点) and take 4 back off failedCountByNoParts; without a room name they count as
			// coordinate placements instead.
			completedCount += roomPoints.Count;

			if(string.IsNullOrEmpty( info.RoomName )) {
				completedPointCount += roomPoints.Count;
			} else {
				completedRoomCounts.Add( GetRoomCountString( info.BaseFloorName, info.RoomName, roomPoints.Count ) );
			}
			failedCountByNoParts -= roomPoints.Count;

			noPartsName = baseNoPartsName;
		}

		// 機器台数種表で指定した部材の配置
		private FacilityEntity CreateEntity(uint layerID) {
			// Builds one entity for createArg at createArg.SpotPoint: alignment starts at scale 1
			// with X as vector and Z as normal, and the row's DefaultMatrix is applied afterwards
			// by rotating about the same point. Returns null when the part's DLL and class give no
			// facility entity.
			PartsAlignmentInfo align = new PartsAlignmentInfo();
			{
				SpotPartsCreateArg arg2 = createArg;
				align.Point = arg2.SpotPoint;
				align.Scale = 1.0;
				align.ReverseX = arg2.IsXReverse;
				align.Vector = Point.XVector;
				align.Normal = Point.ZVector;
			}

			PartsItem partsItem = createArg.PartsItem;
			PartsFolder partsFolder = partsItem.ParentFolder;
			// This CreateEntity overload, taking DLL and class names, is the inherited one, not
			// this method.
			FacilityEntity ent = CreateEntity(partsFolder.DllName, partsFolder.ClassName) as FacilityEntity;
			if (ent == null) {
				return null;
			}
			

			ent.EntityTypeName = partsItem.ParentFolder.EntityTypeName;

			// 図面パーツ変更前対応
			ent.SetPartsID(partsItem.PartsID, partsItem.SheetRevisionID);

			ent.BaseFloorName = createArg.FloorName;
			ent.PartsAlignmentInfo = align;
			ent.LayerID = layerID;
			ent.Single = (createArg.SingleType == SpotPartsCommandArg.SingleTypes.Single);
			ent.NonAggregate = (createArg.NonAggregate == "TRUE");

			PartsItem symbolItem = createArg.DesignSymbolPartsItem;
			// Subscript texts come from the symbol when there is one, otherwise from the part; the
			// symbol revision is stored only when its sheet needs one.
			if (symbolItem != null) {
				ent.DesignSymbolPartsID = symbolItem.FullID;
				if (symbolItem.IsNeedRevision()) {
					ent.DesignSymbolPartsRevID = symbolItem.SheetRevisionID;
				}
				foreach (ValleLia.Primitives.Text text in symbolItem.GetSubscriptPrimitives(true)) {
					ent.AddSymbolSubScript(text);
				}
			} else {
				foreach (ValleLia.Primitives.Text text in partsItem.GetSubscriptPrimitives(false)) {
					ent.AddSymbolSubScript(text);
				}
			}

			// IsSymbolSizeWH chooses separate width and height ratios; otherwise only the single
			// ratio is set, and null ratios are left untouched.
			if (createArg.IsSymbolSizeWH) {
				IUseSymbolRatioByViewScale useSymbolRatioEnt = ent as IUseSymbolRatioByViewScale;
				if (useSymbolRatioEnt != null) {
					if (createArg.SymbolRatioByViewScale != null) {
						useSymbolRatioEnt.SymbolRatioByViewScaleW = createArg.SymbolRatioByViewScale;
					}
					if (createArg.SymbolRatioByViewScaleH != null) {
						useSymbolRatioEnt.SymbolRatioByViewScaleH = createArg.SymbolRatioByViewScaleH;
					}
				}
			} else {
				IUseSymbolRatioByViewScale useSymbolRatioEnt = ent as IUseSymbolRatioByViewScale;
				if (useSymbolRatioEnt != null) {
					if (createArg.SymbolRatioByViewScale != null) {
						useSymbolRatioEnt.SymbolRatioByViewScale = createArg.SymbolRatioByViewScale;
					}
				}
			}

			RotateArg arg = new RotateArg();
			arg.BasePoint = createArg.SpotPoint;
			arg.RotateMatrix = createArg.DefaultMatrix;
			ent.Rotate(arg);

			PartsDatas properties = createArg.Properties;
			if (properties != null) {
				ent.SetPropertiesCache(properties);
			}

			ent.PartsCode = createArg.PartsCode;

			// 照明配置計画対応
			LightDistributionData lightData = ent.GetLightDistributionData();
			// Emergency lighting entities start with the range colour, width, paint and pattern
			// values set here.
			if ((lightData != null) && (lightData.EmergencyLighting)) {
				ent.IsEmergencyLighting = true;
				ent.EmergencyLightingRangeColor = 0;
				ent.EmergencyLightingRangeWidth = 1;
				ent.EmergencyLightingRangePaint = PaintFlags.None;
				ent.EmergencyLightingBrightestPattern = 0;
				ent.EmergencyLightingMiddlePattern = 0;
				ent.EmergencyLightingDarkestPattern = 0;
			}

			// Loads the light distribution data for the entity's Lp_Key from the standard and
			// common planner folders.
			string key = ent.GetPropertyValue(@"Lp_Key");
			this.LpLightDistributionDatas.GetLightDistributionDataFromFile(Application.Directories.Parts.ProgramLuminousPlannerStandard, Application.Directories.Parts.CommonLuminousPlanner, key);

			return ent;
		}

		// 指定した部材の配置情報を取得する。
		private List<PartsPositionsInRoom> GetArrangementPoints(PartsArrangementInfo info, int roomArrangementType, ShortcutInfo shortcutInfo, string entityTypeID) {
			// Returns one position list per target room. It returns null when a room row matches
			// no room or a coordinate row has neither normal nor vector, and an empty list when no
			// room yields positions; callers treat both as no room.
			List <PartsPositionsInRoom> arrangePointsList = new List<PartsPositionsInRoom>();

			// Rows without a room name are coordinate rows. DradaVan gives them a pair with no
			// room and no points; other modes place one point at BasePoint, whatever the row
			// count.
			if (string.IsNullOrEmpty(info.RoomName)) {
				// 部屋指定がない時は、指定された座標に直接配置する場合
				if(IsDradaVanPartsArrangement()) {
					// 総合ラック配置のときは nullに
					PartsPositionsInRoom ppRoom = new PartsPositionsInRoom();
					ppRoom.Info = info;
					ppRoom.RoomEntity = null;
					ppRoom.PositionArray = new PointArray();
					arrangePointsList.Add(ppRoom);
				} else {
					if (info.Vector.IsEmpty() && info.Normal.IsEmpty()) {
						return null;
					}
					PointArray pointArray = new PointArray();
					Point point = info.BasePoint;
					pointArray.Add(point);

					PartsPositionsInRoom ppRoom = new PartsPositionsInRoom();
					ppRoom.Info = info;
					ppRoom.RoomEntity = null;
					ppRoom.PositionArray = pointArray;
					arrangePointsList.Add(ppRoom);
				}
			} else {
				// 該当する部屋を探す。
				Dictionary<uint, DbEntities> rooms = GetRooms(info.RoomName, info.BaseFloorName, info.RoomGUID);
				if (rooms == null || rooms.Count == 0) {
					return null;
				}

				// Counts rooms across all external IDs; this total is the divisor for type 2.
				int roomCount = 0;
				foreach (uint key in rooms.Keys) {
					roomCount += rooms[key].Count;
				}
				if (roomCount == 0) {
					return null;
				}

				PartsArrangementInfo divideInfo = info.Clone();
				PartsArrangementInfo curInfo = info.Clone();
				int addCount = 0;
				// Type 2 example: Count 7 over 3 rooms gives 2 each with remainder 1, so the rooms
				// get 3, 2 and 2. Count 2 over 3 rooms gives 0 each with remainder 2, so the rooms
				// get 1 and 1 and the loop stops before the third.
				if (roomArrangementType == 2) {
					// 部材指定数＊部屋数を求め、小数点以下を切り捨て、ひとつあたりの指定数を求める。
					double value = (double)divideInfo.Count / (double)roomCount;
					value = Calc.RoundDown(value, 0);
					divideInfo.Count = (int)value;

					// 小数点以下に該当する部材数を切り分ける。
					int remainder = divideInfo.Count * roomCount;
					addCount = info.Count - remainder;
					curInfo = divideInfo.Clone();
					// ぴったりの数でない時は、数が合うまで1件単位で数を増やす
					if (addCount > 0) {
						curInfo.Count++;
						addCount--;
					}
				}

				bool outMenu = false;
				foreach (uint extKey in rooms.Keys) {
					foreach (DbEntity ent in rooms[extKey]) {
						// Deletion runs per room just before its positions are computed, so it
						// reaches only the rooms the loop visits; with type 0 that is the first
						// room only.
						if (IsEnabledDeleteEntitiesAlreadyInRoom) {
							// 部屋に入る既設の機器を削除
							if (partsCodeEntities.ContainsKey(curInfo.PartsCode)) {
								// 部材コードで機器を削除
								DbEntities insidePartsCodeEntities = GetRoomInsideEntities(ent, partsCodeEntities[curInfo.PartsCode]);
								// Coded devices are deleted together with the route entities
								// GetExpandRoute collects for them.
								DbEntities expandPartsCodeEntities = GetExpandRoute(insidePartsCodeEntities);
								DeleteEntities(expandPartsCodeEntities);
							}

							// 機器種別IDで機器を削除
							if (!string.IsNullOrEmpty(entityTypeID)) {
								DbEntities insideTypeIDEntities = GetRoomInsideEntities(ent, GetEntityTypeEntities(entityTypeID));
								DeleteEntities(insideTypeIDEntities);
							}

							// 照明器具の削除
							if (IsIlluminanceCalculation()) {
								DbEntities insideLumiEntities = GetRoomInsideEntities(ent, luminaireEntities);
								if ((insideLumiEntities != null) && (0 < insideLumiEntities.Count)) {
									luminaireEntities.Remove(insideLumiEntities);
								}
								DeleteEntities(insideLumiEntities);
							}
						}

						PointArray positions = GetRoomArrangementInfos(ent, curInfo, shortcutInfo);
						if (positions != null) {
							PartsPositionsInRoom ppRoom = new PartsPositionsInRoom();
							ppRoom.Info = curInfo;
							ppRoom.RoomEntity = ent;
							ppRoom.PositionArray = positions;
							arrangePointsList.Add(ppRoom);
						}
						// Type 0 stops after the first room.
						if (roomArrangementType == 0) {
							outMenu = true;
							break;
						}

						// Prepares the next room's info: the base share plus one while remainder
						// is left; a zero share with no remainder ends the loop.
						curInfo = divideInfo.Clone();
						if (addCount > 0) {
							curInfo.Count++;
							addCount--;
						} else if (0 == curInfo.Count) {
							outMenu =true;
							break;
						}
					}
					if (outMenu) {
						break;
					}
				}
			}

			return arrangePointsList;
		}

		// 部材配置情報取得
		private PointArray GetRoomArrangementInfos(DbEntity dbEntity, PartsArrangementInfo info, ShortcutInfo shortcutInfo) {
			// Computes positions for info.Count parts in one room, in drawing coordinates; null
			// for a zero count or a non-zone entity. It also writes the room's floor name, the
			// base point height and the corrected normal and vector back into info, which is a
			// clone made by GetArrangementPoints.
			if (0 == info.Count) {
				return null;
			}

			PointArray pointArray;
			ValleLia.Entities.General.Zone room = dbEntity as ValleLia.Entities.General.Zone;
			if (room == null) {
				return null;
			}

			info.BaseFloorName = room.BaseFloorName;

			Box boundingBox = room.GetBoundingBoxByLongSideReference();

			// 部材設置面の計算（天井伏図優先）
			bool isTop = false;
			double heightOffset = 0.0;

			// Shortcut room data, when present, decides the plane and offset. Otherwise a 天井 key
			// picks the top plane; NorleTia also treats 天井内 as top with the plan height setting as
			// offset, and DradaVan asks GetHeightOffset.
			if ((shortcutInfo != null) && (ShortcutInfo.GetRoomData(shortcutInfo.SubArg, ref isTop, ref heightOffset))) {
				// ショートカット設定優先
			} else {
				heightOffset = 0.0;
				isTop = (info.RoomHeightKey == @"天井");
				if (IsNorleTiaPartsArrangement()) {
					if (info.RoomHeightKey == @"天井") {
						isTop = true;
					} else if (info.RoomHeightKey == @"天井内") {
						isTop = true;
						heightOffset = Database.PlanHeightSettings[PlanHeightSettings.HeightKeys.FoorToLowest.ToString()];
					} else {
						isTop = false;
					}
				} else {
					if (IsDradaVanPartsArrangement()) {
						heightOffset = GetHeightOffset(info);
					}
				}
			}

			// Plane 0 of the bounding box is used for top placement and plane 1 otherwise; the
			// offset moves its centre height, and the row's base point takes that height.
			Rectangle planeFloor = boundingBox.get_Plane(1);
			if (isTop) {
				planeFloor = boundingBox.get_Plane(0);
			}
			planeFloor.Center.Z += heightOffset;

			Point basePoint = info.BasePoint;
			basePoint.Z = planeFloor.Center.Z;
			info.BasePoint = basePoint;

			// 部材設置面の向き設定
			if (0.0 > planeFloor.Normal.Z) {
				// Flips the plane so its normal points up; the next steps turn the vector toward
				// +X and, when the vector runs more along world Y than the Y vector does, swap the
				// two together with width and height.
				planeFloor.Normal.op_MultiplicationAssignment(-1.0);
			}

			if (0.0 > planeFloor.Vector.X) {
				planeFloor.Vector.op_MultiplicationAssignment(-1.0);
			}

			if (System.Math.Abs(planeFloor.YVector.ComponentsOfVector(Point.YVector)) < System.Math.Abs(planeFloor.Vector.ComponentsOfVector(Point.YVector))) {
				planeFloor.Vector = planeFloor.YVector;
				Calc.Swap(ref planeFloor.Width, ref planeFloor.Height);
				if (0.0 > planeFloor.Vector.X) {
					planeFloor.Vector.op_MultiplicationAssignment(-1.0);
				}
			}

			// 部材設置面はX,Y平面に対して回転している場合Vector,Normal,XVectorそれぞれを補正
			if (false == planeFloor.YVector.IsParallel(Point.YVector)) {
				// The rotation sign is tried both ways, and the one that maps world Y onto the
				// plane's Y vector is kept.
				double z = -Point.Angle(Point.YVector, planeFloor.YVector);
				Matrix matrix = Matrix.RotationV(planeFloor.Normal, z);
				if (planeFloor.YVector.IsParallel(Point.YVector * matrix) == false) {
					matrix = Matrix.RotationV(planeFloor.Normal, -z);
				}
				info.Normal = info.Normal * matrix;
				info.Vector = info.Vector * matrix;
			}


			// 方形の長辺を横にする。
			Rectangle rectangle = planeFloor;
			if (rectangle.Width < rectangle.Height) {
				rectangle.Vector = rectangle.YVector;
				Calc.Swap(ref rectangle.Height, ref rectangle.Width);
			}

			// 部材の数の配置可能位置を算出する。
			pointArray = rectangle.GetEvenlySpacePointArray(info.Count);

			// Wall lines are flattened to Z 0; the two passes below run first along the plane's
			// vector and then along its Y vector.
			PointArray lines = room.GetZoneLinePoint().GetZClear(0.0);
			Point curVector = planeFloor.Vector;

			for (int pt3 = 0; pt3 < 2; pt3++) {
				//　部材との重なりを調整する。

				// 部材位置を壁位置から部材の幅分外側にずらす。
				for (int pt1 = 0; pt1 < pointArray.Count; pt1++) {
					// For a point inside the room, the nearest wall crossing along curVector
					// within 500 is found. A point on the wall moves 500 along curVector;
					// otherwise it moves to the crossing plus one unit past it, which leaves it
					// outside for the next loop.
					if (!room.IsInSidePoint(pointArray[pt1])) {
						continue;
					}

					Point cross1, cross2;
					double distance = 1000.0;
					cross1 = pointArray[pt1] + curVector;
					cross2 = pointArray[pt1];
					PointArray points = lines.GetCrossPointXY(true, cross2, cross1, 0.001, false);
					foreach (Point cross in points) {
						cross2 = pointArray[pt1];
						double len = cross.DistanceXY(cross2);
						if (len < distance) {
							distance = len;
							cross2 = pointArray[pt1];
							cross1 = cross;
							cross1.Z = cross2.Z;
						}
					}
					if (distance < 500) {
						cross2 = pointArray[pt1];
						if (cross1.IsNearXY(cross2)) {
							pointArray[pt1] = cross1 + curVector * 500;
						} else {
							cross2 = pointArray[pt1];
							Point angle = cross1 - cross2;
							Point vector = angle.UnitVectorXY();
							pointArray[pt1] = cross1 + vector;
						}
					}
				}


				// 部材を離す。
				for (int pt1 = 0; pt1 < pointArray.Count; pt1++) {
					Point cross1, cross2;
					// Points outside the room, and inside points that lie on a wall line across
					// curVector, are moved; other inside points stay.
					if (room.IsInSidePoint(pointArray[pt1])) {
						bool isDup = false;
						cross1 = curVector.Vertical();
						cross2 = pointArray[pt1] + cross1;
						cross1 = pointArray[pt1];
						foreach (Point cross in lines.GetCrossPointXY(true, cross1, cross2, 0.001, false)) {
							cross1 = pointArray[pt1];
							if (cross.IsNearXY(cross1)) {
								isDup = true;
								break;
							}
						}

						if (!isDup) {
							continue;
						}
					}

					cross2 = pointArray[pt1] + curVector;
					cross1 = pointArray[pt1];
					PointArray points = lines.GetCrossPointXY(true, cross1, cross2, 0.001, false);
					if (points == null || 0 == points.Count) {
						continue;
					}

					// Takes the nearest wall crossing along curVector and puts the point 500
					// beyond it in the direction from the point to the crossing. Example: a point
					// 1 unit outside a wall lands 500 inside it.
					int index = -1;
					double distance = 0.0;
					for (int pt2 = 0; pt2 < points.Count; pt2++) {
						cross1 = pointArray[pt1];
						double len = (pointArray[pt1]).DistanceXY(points[pt2]);
						if (len < distance || index < 0) {
							index = pt2;
							distance = len;
						}
					}
					if (index < 0 || points.Count <= index) {
						continue;
					}

					cross2 = pointArray[pt1];
					cross1 = points[index] - cross2;
					Point unitVector = cross1.UnitVectorXY();
					cross1 = unitVector * 500;

					Point point = points[index] + cross1;
					// If another point sits at the same XY, the candidate steps 200 further and
					// the check restarts from the first point.
					for (int pt2 = 0; pt2 < pointArray.Count; pt2++) {
						if (pt1 == pt2) {
							continue;
						}

						cross2 = pointArray[pt2];
						if (!cross2.IsNearXY(point)) {
							continue;
						}

						cross2 = unitVector * 200;
						point.op_AdditionAssignment(cross2);

						// 再度重複チェック
						pt2 = -1;
					}

					cross2 = pointArray[pt1];
					point.Z = cross2.Z;
					// If the result is not inside the room, the point falls back to the crossing
					// itself; Z is taken from the point being moved.
					if (!room.IsInSidePoint(point)) {
						cross1 = pointArray[pt1];
						point = points[index];
						point.Z = cross1.Z;
					}

					pointArray[pt1] = point;
				}
				curVector = planeFloor.YVector;
			}

			// Room geometry is in the room's own coordinates, so the points are shifted by its
			// external base point.
			Point move = room.ExternalBasePoint;
			pointArray.Move(move);
			return pointArray;
		}

		// 指定点と指定部屋から人為的な配置点を求めて、指定数に対して、配置可能位置配列の多い点から少数で設定する。
		// 引数
		//	pairList	配置点とRoomDbEntity配列のペア情報
		//			Item1 配置点
		//			Item2 配置面
		private void UpdateRoomArrangementInfosXY(List<PartsPositionsInRoom> pairList) {
			// Respaces the rows of one room as a group; every pair must name the same room,
			// otherwise nothing changes. The grid is built for the sum of the rows' counts on the
			// floor plane, with no height offset or normal correction, and adjusted against the
			// walls as in GetRoomArrangementInfos.
			if (0 == pairList.Count) {
				return;
			}

			// 配置面の取得
			DbEntity dbEntity = null;
			for (int pt1 = 0; pt1 < pairList.Count; pt1++) {
				DbEntity curEntity = pairList[pt1].RoomEntity;
				if(curEntity == null) {
					return;
				}

				if (dbEntity == null) {
					dbEntity = curEntity;
				} else {
					if ((curEntity.ExternalID != dbEntity.ExternalID) || (curEntity.ID != dbEntity.ID)) {
						return;
					}
				}
			}

			ValleLia.Entities.General.Zone room = dbEntity as ValleLia.Entities.General.Zone;
			if (room == null) {
				return;
			}


			// 部材設置面の計算
			Box boundingBox = room.GetBoundingBoxByLongSideReference();
			Rectangle planeFloor = boundingBox.get_Plane(1);

			// 部材設置面の向き設定
			if (0.0 > planeFloor.Normal.Z) {
				planeFloor.Normal.op_MultiplicationAssignment(-1.0);
			}

			if (0.0 > planeFloor.Vector.X) {
				planeFloor.Vector.op_MultiplicationAssignment(-1.0);
			}

			if (System.Math.Abs(planeFloor.YVector.ComponentsOfVector(Point.YVector)) < System.Math.Abs(planeFloor.Vector.ComponentsOfVector(Point.YVector))) {
				planeFloor.Vector = planeFloor.YVector;
				Calc.Swap(ref planeFloor.Width, ref planeFloor.Height);
				if (0.0 > planeFloor.Vector.X) {
					planeFloor.Vector.op_MultiplicationAssignment(-1.0);
				}
			}



			// 方形の長辺を横にする。
			Rectangle rectangle = planeFloor;
			if (rectangle.Width < rectangle.Height) {
				rectangle.Vector = rectangle.YVector;
				Calc.Swap(ref rectangle.Height, ref rectangle.Width);
			}

			// 部材の数の配置可能位置を算出する。
			int totalCount = 0;
			for (int pt1 = 0; pt1 < pairList.Count; pt1++) {
				PartsPositionsInRoom ppRoom = pairList[pt1];
				totalCount += ppRoom.Info.Count;
			}

			PointArray pointArray = rectangle.GetEvenlySpacePointArray(totalCount);

			PointArray lines = room.GetZoneLinePoint().GetZClear(0.0);
			Point curVector = planeFloor.Vector;

			for (int pt3 = 0; pt3 < 2; pt3++) {
				//　部材との重なりを調整する。

				// 部材位置を壁位置から部材の幅分外側にずらす。
				for (int pt1 = 0; pt1 < pointArray.Count; pt1++) {
					if (!room.IsInSidePoint(pointArray[pt1])) {
						continue;
					}

					Point cross1, cross2;
					double distance = 1000.0;
					cross1 = pointArray[pt1] + curVector;
					cross2 = pointArray[pt1];
					PointArray points = lines.GetCrossPointXY(true, cross2, cross1, 0.001, false);
					foreach (Point cross in points) {
						cross2 = pointArray[pt1];
						double len = cross.DistanceXY(cross2);
						if (len < distance) {
							distance = len;
							cross2 = pointArray[pt1];
							cross1 = cross;
							cross1.Z = cross2.Z;
						}
					}
					if (distance < 500) {
						cross2 = pointArray[pt1];
						if (cross1.IsNearXY(cross2)) {
							pointArray[pt1] = cross1 + curVector * 500;
						} else {
							cross2 = pointArray[pt1];
							Point angle = cross1 - cross2;
							Point vector = angle.UnitVectorXY();
							pointArray[pt1] = cross1 + vector;
						}
					}
				}


				// 部材を離す。
				for (int pt1 = 0; pt1 < pointArray.Count; pt1++) {
					Point cross1, cross2;
					if (room.IsInSidePoint(pointArray[pt1])) {
						bool isDup = false;
						cross1 = curVector.Vertical();
						cross2 = pointArray[pt1] + cross1;
						cross1 = pointArray[pt1];
						foreach (Point cross in lines.GetCrossPointXY(true, cross1, cross2, 0.001, false)) {
							cross1 = pointArray[pt1];
							if (cross.IsNearXY(cross1)) {
								isDup = true;
								break;
							}
						}

						if (!isDup) {
							continue;
						}
					}

					cross2 = pointArray[pt1] + curVector;
					cross1 = pointArray[pt1];
					PointArray points = lines.GetCrossPointXY(true, cross1, cross2, 0.001, false);
					if (points == null || 0 == points.Count) {
						continue;
					}

					int index = -1;
					double distance = 0.0;
					for (int pt2 = 0; pt2 < points.Count; pt2++) {
						cross1 = pointArray[pt1];
						double len = (pointArray[pt1]).DistanceXY(points[pt2]);
						if (len < distance || index < 0) {
							index = pt2;
							distance = len;
						}
					}
					if (index < 0 || points.Count <= index) {
						continue;
					}

					cross2 = pointArray[pt1];
					Point unitVector = (points[index] - cross2).UnitVectorXY();
					cross1 = unitVector * 500;

					Point point = points[index] + cross1;
					for (int pt2 = 0; pt2 < pointArray.Count; pt2++) {
						if (pt1 == pt2) {
							continue;
						}

						cross2 = pointArray[pt2];
						if (!cross2.IsNearXY(point)) {
							continue;
						}

						cross2 = unitVector * 200;
						point.op_AdditionAssignment(cross2);

						// 再度重複チェック
						pt2 = -1;
					}

					cross2 = pointArray[pt1];
					point.Z = cross2.Z;
					if (!room.IsInSidePoint(point)) {
						cross1 = pointArray[pt1];
						point = points[index];
						point.Z = cross1.Z;
					}

					pointArray[pt1] = point;
				}
				curVector = planeFloor.YVector;
			}

			Point move = room.ExternalBasePoint;
			pointArray.Move(move);


			// Hands out the new grid in pair order: each pair's first Info.Count points take the
			// next XY values and keep their own Z. Example: counts 2 and 3 take grid points 0-1
			// and 2-4. Each pair's PositionArray must hold at least Info.Count points.
			int curCount = 0;
			for (int pt1 = 0; pt1 < pairList.Count; pt1++) {
				PartsPositionsInRoom ppRoom = pairList[pt1];
				PointArray roomPointArray = ppRoom.PositionArray;
				int infoCount = ppRoom.Info.Count;

				for (int pt2 = 0; pt2 < infoCount; pt2++) {
					Point cPoint = roomPointArray[pt2];
					cPoint.X = pointArray[curCount].X;
					cPoint.Y = pointArray[curCount].Y;
					roomPointArray[pt2] = cPoint;

					curCount++;
				}
			}
		}

		// 操作ヘルプ表示
		private void SetOperationMessage() {
			OperationMessage = @"配置方法を選択してください。";
		}

		// Excelファイルから機器配置情報の読込
		private PartsArrangementInfos ExcelToPartsArrangementInfos(string excelFilename, DataLinkExcelSetting dataLinkExcelSetting) {
			// Turns each data-link cell range into one comma line in the CSV layout, after the
			// infos title line, and parses them all with SetInfos.
			PartsArrangementInfos infos = new PartsArrangementInfos();
			SpreadsheetGear.IWorkbook workbook = null;

			try {
				// Key names go through GetDataLinkPropertyIDCommonKey before the setting is asked
				// for their cells.
				string[] addresModes = new string[4];
				addresModes[0] = "Parts.PartsCode";
				addresModes[1] = "PartsCode.Count";
				addresModes[2] = "FloorAndHeight.BaseFloorName";
				addresModes[3] = "Zone.RoomName";
				for (int pt1 = 0; pt1 < addresModes.Length; pt1++) {
					addresModes[pt1] = GetDataLinkPropertyIDCommonKey(addresModes[pt1]);
				}

				List<string> commandsList = new List<string>();
				commandsList.Add(infos.GetExcelTitle());
				workbook = SpreadsheetGear.Factory.GetWorkbook(excelFilename);
				for (int pt1 = 0; pt1 < dataLinkExcelSetting.CellRange.Count; pt1++) {
					DataLinkCellRange cellRange = dataLinkExcelSetting.CellRange.GetRange(pt1);
					if (cellRange == null) {
						continue;
					}

					SpreadsheetGear.IWorksheet worksheet = workbook.Worksheets[cellRange.LeftTopCell.SheetName];
					if (worksheet == null) {
						continue;
					}

					int col, row;
					DataLinkCellAddress cellAddress = dataLinkExcelSetting.GetAttrItemInRange(pt1, "PropertyName.Library");
					col = cellAddress.Column;
					row = cellAddress.Row;
					string fullName = worksheet.Cells[row, col].Text;
					// Ranges without a library name are skipped.
					if (string.IsNullOrEmpty(fullName)) {
						continue;
					}

					cellAddress = dataLinkExcelSetting.GetAttrItemInRange(pt1, addresModes[0]);
					col = cellAddress.Column;
					row = cellAddress.Row;
					string baseProperty = worksheet.Cells[row, col].Text;

					string append = "";
					for (int pt2 = 1; pt2 < addresModes.Length; pt2++) {
						cellAddress = dataLinkExcelSetting.GetAttrItemInRange(pt1, addresModes[pt2]);
						col = cellAddress.Column;
						row = cellAddress.Row;
						append += @"," + worksheet.Cells[row, col].Text;
					}

					// Line layout: code, count, floor and room cell texts, then a LibraryID path
					// built from the panel's library sheet ID and the name, then the fixed value
					// 床.
					string info = baseProperty + append + @"," + @"LibraryID" + @"\" + panel.GetLibrarySheetID() + @"\" + fullName + @"," + @"床";
					commandsList.Add(info);
				}
				infos.SetInfos(commandsList);
				workbook.Close();
			} catch (Exception) {
				if (workbook != null) {
					workbook.Close();
				}
			}

			return infos;
		}

		// CSVファイルから機器配置情報の読込
		private void CSVToArrangement(PartsArrangementInfos infos) {
			// Empty input arranges nothing and shows no message.
			if (infos == null || infos.Count == 0) {
				return;
			}

			Arrangement(infos);
		}

		// CSVファイルから機器配置情報の読込
		private void CSVToArrangement(string fileName) {
			PartsArrangementInfos infos = new PartsArrangementInfos();
			bool isCriticalError = false;
			// A failed load reports an error only when Load marks it critical.
			if (infos.Load(fileName, ref isCriticalError)) {
				CSVToArrangement(infos);
			} else {
				if (isCriticalError) {
					Application.Message.Error( "CSVﾌｧｲﾙのフォーマットが正しくありません。" );
				}
			}
		}


		// イベント

		// ＣＳＶファイル選択ボタンクリック時の処理
		private void SelectButtonClick(object sender, EventArgs e) {
			// The command ends only when a file was chosen; cancelling leaves it waiting for
			// another choice.
			if (panel.ShowFileDialog(true)) {
				CSVToArrangement(panel.FileName);
				this.CommandEnd();
			}
		}

		// データリンクで機器表データを指定するボタンクリック時の処理
		private void EquipmentTableButtonClick(object sender, EventArgs e) {
			// Settings for each Excel file are kept under PartsArrangement<n>, where n is the
			// file's index in a |-separated list of up to 30 names.
			if (panel.ShowFileDialog(false)) {
				DataLinkExcelSetting dataLinkExcelSetting = new DataLinkExcelSetting();
				DataLinkDefineExcelDialog dialog = new DataLinkDefineExcelDialog();
				string[] addresModes = new string[5];
				addresModes[0] = "Parts.PartsCode";
				addresModes[1] = "PropertyName.Library";
				addresModes[2] = "PartsCode.Count";
				addresModes[3] = "FloorAndHeight.BaseFloorName";
				addresModes[4] = "Zone.RoomName";

				string fileNames;
				string settingNext = "";
				string settingNextName = @"PartsArrangementExcelFileNames";
				string settingsNextCount = @"PartsArrangementExcelSettingNextCount";
				fileNames = Application.Settings.GetString(settingNextName, "");
				int settingNextCount = Application.Settings.GetInt32(settingsNextCount, 0);
				// First use: slot 0 and a list holding just this file.
				if (string.IsNullOrEmpty(fileNames)) {
					settingNext = @"PartsArrangement0";
					fileNames = panel.FileName;
				} else {
					// 最大リストサイズ
					const int MAX_LIST_SIZE = 30;

					char[] delimiter = { '|' };
					string[] split = fileNames.Split(delimiter);

					// A known file reuses its slot and its saved setting, read with its stored
					// version (4 when missing) and converted.
					for (int i = 0; i < split.Length; i++) {
						if (panel.FileName == split[i]) {
							int n = i;
							settingNext = @"PartsArrangement" + n.ToString();
							break;
						}
					}

					if (string.IsNullOrEmpty(settingNext)) {
						int listSize = split.Length;
						// A new file on a full list replaces the entry at the rotating index,
						// which wraps to 0 when out of range, and the index then advances.
						// Example: with 30 names and index 29, slot 29 is replaced and the index
						// becomes 30; the next new file resets it to 0 and takes slot 0.
						if (listSize >= MAX_LIST_SIZE) {
							if (settingNextCount < 0 || settingNextCount >= listSize) {
								settingNextCount = 0;
							}
							split[settingNextCount] = panel.FileName;
							int n = settingNextCount;
							settingNext = @"PartsArrangement" + n.ToString();
							settingNextCount++;
							fileNames = string.Join("|", split);
						} else {
							settingNext = @"PartsArrangement" + listSize.ToString();
							fileNames += @"|" + panel.FileName;
						}
					} else {
						float version = Application.Settings.GetSingle(settingNext + @".DataLinkExcelSettingVersion", 4f);
						dataLinkExcelSetting.Read(Application.Settings, settingNext, version);
						dataLinkExcelSetting.Convert(version);
					}
				}

				dialog.Command = this;
				StringCollection dialogTitleItemIDs = new StringCollection();
				dialogTitleItemIDs.Add(addresModes[0]);
				dialogTitleItemIDs.Add(addresModes[1]);

				List<StringCollection> nameDatas = new List<StringCollection>();
				nameDatas.Add(dialogTitleItemIDs);

				string excelErrorMessage = null;
				if (dialog.InitializePartsArrangementSetting(dataLinkExcelSetting, panel.FileName, addresModes[0], addresModes,
															 nameDatas, ref excelErrorMessage) == false) {
					Application.MessageBox.ShowError(string.Format(@"Excelブックの読み込みに失敗しました。" + "\n" + "({0})", excelErrorMessage));
					return;
				}

				// The setting with version 7, the file list and the rotating index are saved only
				// when the dialog ends with OK; the rows are then read with the edited setting and
				// arranged.
				if (Application.ModalDialog.Show(dialog, (object)this as Control, @"DataLink.DataLinkDefineExcelDialog.FormSize") == DialogResult.OK) {
					dialog.Setting.Write(Application.Settings, settingNext);
					Application.Settings.set_Single(settingNext + @".DataLinkExcelSettingVersion", 7f);

					Application.Settings.set_String(settingNextName, fileNames);
					Application.Settings.set_Int32(settingsNextCount, settingNextCount);

					// 機器配置情報取得
					string excelFilename = panel.FileName;
					PartsArrangementInfos excelInfos = ExcelToPartsArrangementInfos(excelFilename, dialog.Setting);
					CSVToArrangement(excelInfos);
					this.CommandEnd();
				}
			}
		}

		// ライブラリからの部材の自動配置
		private void ArrangementLibrary(PartsArrangementInfos infos) {
			// Library rows are pasted from shortcut library files at positions from
			// GetArrangementPoints; rows whose shortcut or library data cannot be used are only
			// counted as failures.
			ShortcutPanelInfo shortcutPanelInfo = Application.MainForm.ShortcutBar.GetShortcutPanelInfo();

			SelectedPoint point = GetSelectedPoint();

			if (point == null) {
				return;
			}
			for (int pt1 = 0; pt1 < infos.Count; pt1++) {
				PartsArrangementInfo info = infos[pt1].Clone();
				if (!info.IsLibrary) {
					continue;
				}

				string pdfTemporaryFolder = null;
				string imageTemporaryFolder = null;
				Matrix baseMatrix = new Matrix();
				double baseScale = 0;
				ShortcutInfo shortcutInfo = null;
				char[] delimiter = { '\\' };
				// A four-part path is resolved to a shortcut: an empty first part looks it up by
				// the other three, otherwise the first part is a tab index and the lookup may
				// rewrite the second part. The path is rebuilt without the first part, and a *
				// third part is dropped. Example: 2\L\*\N becomes L\N.
				string[] buf = info.PartsPath.Split(delimiter);
				if (buf != null && buf.Length == 4) {
					if (string.IsNullOrEmpty(buf[0])) {
						// タブ名称のみの場合
						shortcutInfo = shortcutPanelInfo.GetShortcutInfo(buf[1], buf[2], buf[3]);
					} else {
						int tabIndex = StringConvert.ToInt32(buf[0]);
						shortcutInfo = shortcutPanelInfo.GetShortcutInfo(tabIndex, buf[2], buf[3], ref buf[1]);
					}
					info.PartsPath = buf[1] + @"\";
					if (buf[2] != "*") {
						info.PartsPath += buf[2] + @"\";
					}
					info.PartsPath += buf[3];
				}


				if (shortcutInfo != null) {
					RotateArg arg = new RotateArg();
					CopyData copyData = LibraryLoad(shortcutInfo.Arg, ref pdfTemporaryFolder, ref imageTemporaryFolder, ref baseMatrix, ref baseScale);
					if (copyData != null) {
						// Empty or print-mode library data falls through to the failure path
						// below.
						if ((0 < copyData.Entities.Count) && (copyData.Mode != CopyData.ModeFlags.Print)) {
							// 機器種別特定
							string copyEntityType = "";
							// The last diffuser or sprinkler among the library entities sets the
							// type ID used to delete existing ones in each room.
							foreach (DbEntity copyEnt in copyData.Entities) {
								FacilityEntity copiedFacEnt = copyEnt as FacilityEntity;
								if (copiedFacEnt != null) {
									if (copiedFacEnt.IsDiffuser() || copiedFacEnt.IsPipe_Sprinkler()) {
										copyEntityType = copiedFacEnt.EntityType;
									}
								}
							}

							arg.BasePoint = copyData.BasePoint;
							List<PartsPositionsInRoom> baseInfoPointsList = GetArrangementPoints(info, this.dlg_roomArrangementType, shortcutInfo, copyEntityType);
							if (baseInfoPointsList != null && baseInfoPointsList.Count != 0) {
								for (int pt2 = 0; pt2 < baseInfoPointsList.Count; pt2++) {
									PointArray curPointArray = baseInfoPointsList[pt2].PositionArray;
									CreateLibrary(copyData, point, baseInfoPointsList[pt2].Info, curPointArray);
								}

								// ゾーン設定対応
								if (copyData.ZoneSetting != null) {
									this.Paste_ZoneSetting(copyData.ZoneSetting);
								}

								// PDF documents are closed and temporary PDF and image folders
								// deleted after a successful placement.
								if (copyData.PDFDocuments != null) {
									copyData.PDFDocuments.AllClose();
								}
								if (!string.IsNullOrEmpty(pdfTemporaryFolder)) {
									Application.Temporary.DeleteFolder(pdfTemporaryFolder);
								}
								if (!string.IsNullOrEmpty(imageTemporaryFolder)) {
									Application.Temporary.DeleteFolder(imageTemporaryFolder);
								}
							} else {
								failedCountByNoRoom += info.Count;
								if (0 == info.Count) {
									failedCountByNoRoom++;
								}
								if (1 == noRoomName.Length) {
									noRoomName += info.BaseFloorName + " " + info.RoomName;
								} else {
									if (!noRoomName.Contains(info.BaseFloorName + " " + info.RoomName)) {
										noRoomName += "、" + info.BaseFloorName + " " + info.RoomName;
									}
								}
							}

							continue;
						}
					}
				}


				// 部品棚使用
				List<PartsPositionsInRoom> infoPointsList;
				// Reaching here means no shortcut content was placed: positions are still
				// computed, so target rooms still lose coded devices as usual, and every position
				// is booked as a missing part.
				infoPointsList = GetArrangementPoints(info, this.dlg_roomArrangementType, null, "");
				if (infoPointsList != null && infoPointsList.Count != 0) {
					for (int pt2 = 0; pt2 < infoPointsList.Count; pt2++) {
						PartsPositionsInRoom infoPoints = infoPointsList[pt2];
						failedCountByNoParts += infoPoints.PositionArray.Count;
						if (1 == noPartsName.Length) {
							noPartsName += infoPoints.Info.PartsPath;
						} else {
							if (!noPartsName.Contains(infoPoints.Info.PartsPath)) {
								noPartsName += "、" + infoPoints.Info.PartsPath;
							}
						}
					}
				} else {
					failedCountByNoRoom += info.Count;
					if (0 == info.Count) {
						failedCountByNoRoom++;
					}
					if (1 == noRoomName.Length) {
						noRoomName += info.BaseFloorName + " " + info.RoomName;
					} else {
						if (!noRoomName.Contains(info.BaseFloorName + " " + info.RoomName)) {
							noRoomName += "、" + info.BaseFloorName + " " + info.RoomName;
						}
					}
				}
			}
		}

		// ライブラリの読込
		// 引数
		// filename		ライブラリファイル
		// pdfTemporaryFolder	PDF一時フォルダ
		// imageTemporaryFolder	画像一時フォルダ
		// baseMatrix	座標系変換
		// baseScale	スケール
		private CopyData LibraryLoad(string filename, ref string pdfTemporaryFolder, ref string imageTemporaryFolder,
										ref Matrix baseMatrix, ref double baseScale) {
			// Returns null for an empty file name; the temporary folder is passed in empty and its
			// result is discarded.
			string temporaryFolder = null;
			if (string.IsNullOrEmpty(filename)) {
				return null;
			}

			temporaryFolder = "";

			return this.LoadCopyData(PasteSourceType.LibraryFile, filename, ref pdfTemporaryFolder, ref imageTemporaryFolder, ref baseMatrix, ref baseScale, ref temporaryFolder);
		}

		// 点と印刷シートを取得する。
		// 戻り値
		// ポイント
		private SelectedPoint GetSelectedPoint() {
			// The paste target starts with Z as normal and X as vector and takes the current
			// viewport's when there is one; CreateLibrary sets Point per paste.
			SelectedPoint tempItemBak = new SelectedPoint();
			tempItemBak.Normal = Point.ZVector;
			tempItemBak.Vector = Point.XVector;
			tempItemBak.Layout = CurrentLayout;
			tempItemBak.Viewport = CurrentViewport;

			if (CurrentViewport != null) {
				Point vector = base.CurrentViewport.Normal;
				tempItemBak.Normal = vector;

				vector = base.CurrentViewport.Vector;
				tempItemBak.Vector = vector;
			}
			return tempItemBak;
		}

		// 指定したコピーデータセットを点へ貼り付ける。
		private DbEntities DoPaste(CopyData copyData, SelectedPoint point, Layer toLayer, string baseFloor, RotateArg rotateArg) {
			// Builds the ID and scale replacement maps for the copy data, creates copies, and
			// places them offset from the copy's base point to the target point with the given
			// rotation, floor and layer. The CreateEntity called here is the inherited paste
			// overload, not the one in this class.
			ReplacedInformation replacedInformation = null;
			Int16Dictionary viewScaleDictionary = null;
			UInt32Dictionary sheetIDDictionary = null;
			UInt32Dictionary layerIDDictionary = null;
			UInt32Dictionary styleIDDictionary = null;

			bool isMatchPlayMode = false;
			GetCreateEntityReplacedDatas(copyData, false, point, true, true, ref replacedInformation, ref viewScaleDictionary,
										ref sheetIDDictionary, ref layerIDDictionary, ref styleIDDictionary, ref isMatchPlayMode);

			DbEntities copies = CreateEntities(copyData.Entities, replacedInformation);

			ScaleArg scaleArg = null;
			RotateArg	defaultRotateArg = null;
			Point offset = point.Point - copyData.BasePoint;
			CreateEntity(copyData, copies, replacedInformation, viewScaleDictionary, sheetIDDictionary, layerIDDictionary, styleIDDictionary, offset, rotateArg, point, baseFloor, toLayer, false, 2, defaultRotateArg, scaleArg, true, false);

			return copies;
		}

		// ライブラリの部材を配置する。
		// 引数
		//	copyData	ライブラリファイルデータ
		//	tempItemBak	配置点
		//	info		部材情報
		//	points		配置指定点
		private void CreateLibrary(CopyData copyData, SelectedPoint tempItemBak, PartsArrangementInfo info, PointArray points) {
			// 部材の配置
			Layer layer = null;
			// Without a layer name, layer stays null for DoPaste.
			if (!string.IsNullOrEmpty(info.LayerName)) {
				layer = this.Layers.FindLayer(info.LayerName);
			}

			// Each paste rotates about the library base point by the row's normal and vector.
			RotateArg rotateArg = new RotateArg();
			rotateArg.BasePoint = copyData.BasePoint;
			rotateArg.RotateMatrix = Matrix.FromPlane(info.Normal, info.Vector);

			// 設置階を取得する。
			if (string.IsNullOrEmpty(info.RoomName)) {
				// Only coordinate rows get the nearest-floor lookup from the first point's Z.
				if (!FloorHeightSetting.Contains(info.BaseFloorName)) {
					Point firstPoint = points[0];
					info.BaseFloorName = FloorHeightSetting.GetNearFloorName(firstPoint.Z);
				}
			}

			for (int pt1 = 0; pt1 < points.Count; pt1++) {
				Point point = points[pt1];
				tempItemBak.Point = point;
				DbEntities copies = DoPaste(copyData, tempItemBak, layer, info.BaseFloorName, rotateArg);

				// 最初に見つけた機器要素にコードを埋め込む
				if(string.IsNullOrEmpty(info.PartsCode) == false) {
					// The row's parts code goes into the first pasted facility entity that accepts
					// one, once per point.
					foreach(DbEntity entity in copies) {
						FacilityEntity fe = entity as FacilityEntity;
						if(fe != null) {
							if(fe.EnablePartsCode) {
								fe.PartsCode = info.PartsCode;
								break;
							}
						}
					}
				}
			}

			// Coordinate rows add 1 to completedPointCount; room rows add a per-room line.
			this.completedCount += points.Count;

			if (string.IsNullOrEmpty(info.RoomName)) {
				this.completedPointCount++;
			} else {
				string str;
				str = this.GetRoomCountString(info.BaseFloorName, info.RoomName, points.Count);
				this.completedRoomCounts.Add(str);
			}
		}

		// 部材コード順の機器表取得
		private Dictionary<string, DbEntities> GetPartsCodeEntities() {
			Dictionary<string, DbEntities> dbEntities = new Dictionary<string, DbEntities>();
			foreach (DbEntity ent in FindEntities()) {
				FacilityEntity facEnt = ent as FacilityEntity;
				if (facEnt == null) {
					continue;
				}

				if (string.IsNullOrEmpty(facEnt.PartsCode)) {
					continue;
				}

				if (!dbEntities.ContainsKey(facEnt.PartsCode)) {
					dbEntities.Add(facEnt.PartsCode, new DbEntities());
				}
				dbEntities[facEnt.PartsCode].Add(ent);
			}

			return dbEntities;
		}

		// 部屋に存在するエンティティの取得
		private DbEntities GetRoomInsideEntities(DbEntity dbEntity, DbEntities dbEntities) {
			// Only zones have an inside, so other entities give an empty set; membership is tested
			// by each entity's base point.
			DbEntities roomInsideEntities = new DbEntities();

			ValleLia.Entities.General.Zone zone = dbEntity as ValleLia.Entities.General.Zone;
			if (zone == null) {
				return roomInsideEntities;
			}

			foreach (DbEntity ent in dbEntities) {
				FacilityEntity facEnt = ent as FacilityEntity;
				if(facEnt == null) {
					continue;
				}

				// 照明計画の切替前の図面対策（部材番号なし）
				if(IsIlluminanceCalculation()) {
					// In illuminance mode, when the zone's box has depth, the base point must also
					// lie in that box, adding a 3D box test to the plan test.
					Box bBox = zone.GetBoundingBox();
					if (!Calc.IsNearZero(bBox.Depth)) {
						Point basePoint = facEnt.BasePoint;
						Box rebar = zone.GetBoundingBox();
						if (!rebar.Contains(basePoint)) {
							continue;
						}
					}
				}

				Point point = facEnt.BasePoint;
				if (zone.IsInSidePoint(point)) {
					roomInsideEntities.Add(ent);
				}
			}

			return roomInsideEntities;
		}

		// 部材コードの多い系統も配置する
		private DbEntities GetExpandRoute(DbEntities junctionEntities) {
			// Groups the junction entities by container, adds the entities of each container's
			// first-level nodes for them, then the junction entities themselves; the caller
			// deletes the whole set.
			DbEntities nodeEntities = null;
			Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(junctionEntities);

			DbEntities expandRoute = new DbEntities();
			foreach (uint externalID in containerEntities.Keys) {
				Container container = FindEntity(externalID) as Container;
				if (container == null) {
					continue;
				}

				List<ContainerNode> nodes = container.GetNodesPartsArrangementFirstLevel(containerEntities[externalID]);
				if (nodes == null || 0 == nodes.Count) {
					continue;
				}

				nodeEntities = null;
				container.GetNodesEntities(nodes, ref nodeEntities);
				if (nodeEntities == null || 0 == nodeEntities.Count) {
					continue;
				}

				expandRoute.Add(nodeEntities);
			}
			expandRoute.Add(junctionEntities);
			return expandRoute;
		}

		// 機器種別ID毎のエンティティ取得
		private DbEntities GetEntityTypeEntities(string entityTypeID) {
			// Builds the list for a type ID on its first request by scanning the drawing; later
			// requests return the cached set, which entities created afterwards do not join.
			if (partsEntities == null) {
				partsEntities = new Dictionary<string, DbEntities>();
			}

			if (!partsEntities.ContainsKey(entityTypeID)) {
				partsEntities.Add(entityTypeID, new DbEntities());

				foreach (DbEntity ent in FindEntities()) {
					FacilityEntity facEnt = ent as FacilityEntity;
					if (facEnt == null) {
						continue;
					}

					if (facEnt.EntityType != entityTypeID) {
						continue;
					}
					partsEntities[entityTypeID].Add(ent);
				}
			}

			return partsEntities[entityTypeID];
		}

		// 配置台数ステートメント
		private string GetRoomCountString(string baseFloorName, string roomName, int count) {
			return string.Format(@"・{0} {1} ({2}点)", baseFloorName, roomName, count);
		}

		private StringCollection GetPropertySortIDs(PartsItem partsItem) {
			// Collects unique, non-empty property keys of type PartsInfo.
			StringCollection allPropertyNames = new StringCollection();
			foreach (string propertyName in partsItem.GetPropertyKeys()) {
				if (string.IsNullOrEmpty(propertyName)) {
					continue;
				}
				if (allPropertyNames.Contains(propertyName)) {
					continue;
				}
				if (partsItem.GetPropertyType(propertyName) != PartsDataTypes.PartsInfo) {
					continue;
				}
				allPropertyNames.Add(propertyName);
			}

			// コマンド塔項目分類順属性並び順属性対応
			List<string> tempPropertyNames = new List<string>();
			List<int> sortIndexs = new List<int>();
			// Basic identity keys are left out. For non-user parts, keys with an order index of 0
			// or more go to the front sorted by index, equal indexes keeping their order, and the
			// rest follow in collection order. Example: U, A(5), B(3) gives B, A, U. Under the
			// PropertyPartsOrder debug flag ordered names carry an index prefix.
			foreach (String str in allPropertyNames) {
				if (tempPropertyNames.Contains(str)) {
					continue;
				}
				// ユーザ部材向けには常に空文字
				if (str == "名称") continue;
				if (str == "型番") continue;
				if (str == "PartsCode") continue;
				if (str == "PartsSubCode") continue;
				if (str == "大分類") continue;
				if (str == "中分類") continue;
				if (str == "小分類") continue;

				int sortIndex = -1;

				if (partsItem.IsUserParts() == false) {
					sortIndex = Application.PropertyPartsOrder[str];

					if (0 <= sortIndex) {
						int i = 0;
						for (; i < sortIndexs.Count; i++) {
							if (sortIndex < sortIndexs[i]) {
								break;
							}
						}
						if (Application.Debug && Application.get_Debug("PropertyPartsOrder")) {
							tempPropertyNames.Insert(i, sortIndex + ": " + str);
						} else {
							tempPropertyNames.Insert(i, str);
						}
						sortIndexs.Insert(i, sortIndex);
						continue;
					}
				}
				tempPropertyNames.Add(str);
			}

			StringCollection result = new StringCollection();
			result.AddRange(tempPropertyNames.ToArray());

			return result;
		}

		/// <summary>
		/// Debug spacing pass over entities created in this run: groups them by exact base Y,
		/// orders each group by X and shifts each later one along X so its bounding-box centre sits
		/// half the two lengths plus 500 from the previous one. Example: lengths 600 and 400 with
		/// centres 300 apart give an offset of 700, leaving centres 1000 apart and 500 clear
		/// between boxes. Lengths use Height when the previous box's vector is parallel to Y.
		/// </summary>
		private void DebugBoundingBoxPitch() {
			DbEntities partsEntities = this.Database.FindCreateEntities();

			Dictionary<double, List<uint>> priorityEntities = new Dictionary<double, List<uint>>();
			foreach (DbEntity ent in partsEntities.Values) {
				FacilityEntity tempEnt = ent as FacilityEntity;
				if(null == tempEnt) {
					continue;
				}

				if (!priorityEntities.ContainsKey(tempEnt.BasePoint.Y)) {
					priorityEntities.Add(tempEnt.BasePoint.Y, new List<uint>());
				}
				List<uint> priorityance = priorityEntities[tempEnt.BasePoint.Y];

				// Insertion keeps each group sorted by X; equal X keeps arrival order.
				int index = priorityance.Count;
				for (int i = 0; i < priorityance.Count; i++) {
					FacilityEntity entI = partsEntities[priorityance[i]] as FacilityEntity;
					if (tempEnt.BasePoint.X < entI.BasePoint.X) {
						index = i;
						break;
					}
				}
				priorityance.Insert(index, tempEnt.ID);
			}

			foreach (List<uint> priorityance in priorityEntities.Values) {
				if (2 <= priorityance.Count) {
					FacilityEntity oldEnt = partsEntities[priorityance[0]] as FacilityEntity;
					for (int i = 1; i < priorityance.Count; i++) {
						Box oldBBox = oldEnt.GetBoundingBox();

						Point oldBpoint = oldBBox.Median;
						oldBpoint.Z = 0;

						double oldLen = oldBBox.Width;
						if (oldBBox.Vector.IsParallel(Point.YVector)) {
							oldLen = oldBBox.Height;
						}

						FacilityEntity nowEnt = partsEntities[priorityance[i]] as FacilityEntity;
						Box nowBBox = nowEnt.GetBoundingBox();
						Point nowBpoint = nowBBox.Median;
						nowBpoint.Z = 0;

						double nowLen = nowBBox.Width;
						if (oldBBox.Vector.IsParallel(Point.YVector)) {
							nowLen = nowBBox.Height;
						}

						double xLen = Point.ComponentsOfVector(nowBpoint - oldBpoint, Point.XVector);
						Point offset = Point.XVector *((nowLen + oldLen) * 0.5 + 500.0 - xLen);
						nowEnt.BasePoint += offset;
						oldEnt = nowEnt;
					}
				}
			}
		}

		/// <summary>
		/// One row's positions in one room: RoomEntity is null for coordinate rows, and
		/// PositionArray holds drawing coordinates after the room's base point shift.
		/// </summary>
		protected class PartsPositionsInRoom {
			public PartsArrangementInfo Info;
			public DbEntity RoomEntity;
			public PointArray PositionArray;
		}
	}
}
