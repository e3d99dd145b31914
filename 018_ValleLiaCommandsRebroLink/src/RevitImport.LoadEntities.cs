/*
 * Imports Revit content into the drawing in ordered stages. LoadEntities first caches two text
 * format settings, then has LoadEntities_Elements build the content items, levels, grids and
 * entities, and then matches attributes and creates layouts. After that it gathers the containers
 * of the created facility and machine entities to revise route gaps and overlaps, collects GUIDs,
 * updates quantity data and flushes pending updates. LoadEntities_Elements runs a first pass over
 * every content item so the progress total is known before the bar starts. Fields such as
 * ceqLayerGrpName and purposeEntities are set there before the CEQ files are built, and the cancel
 * flag is passed by ref through every stage.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Databases;
using ValleLia.Primitives;
using static ValleLia.Application;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Elements;
using RebroLinkForRevit.Geometries;

namespace ValleLia.Commands.RebroLink {
	/// <summary>
	///  Revitファイルを読み込む機能
	/// </summary>
	public partial class RevitImport : FacilityCommand {

		/// <summary>
		///  RevitファイルからBLにインポートする機能
		/// </summary>
		/// <param name="cancel">ユーザがキャンセルした場合はtrueが返されます</param>
		/// <returns>成功時はtrueが返されます</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		bool LoadEntities(ref bool cancel) {

			// 読込コンテンツ一覧
			Dictionary<int, ContentsItem> contentsItems = null;		// ※ initialize は後ほど LoadEntities_Elements() で行う

			// キャッシュを取る
			this.roomTextSetting = new TextFormatSetting();
			// When the document has no saved room text format, the application default is used
			// instead, picked by a stored index that defaults to 0.
			if(!this.roomTextSetting.Load("Cmd.TextCreatePanelFormat.Text.", this.DocumentSettings)) {
				int index = Application.Settings.GetInt32("Default.TextFormatSettings.Index.Text", 0);
				this.roomTextSetting.Load("Default.TextFormatSettings." + index + ".", Application.Settings);
			}
			this.archiBaseLineTextSetting = new TextFormatSetting();
			// The baseline balloon format falls back the same way, but its default is picked by a
			// string key whose default is "0".
			if(!this.archiBaseLineTextSetting.Load("Cmd.TextCreatePanelFormat.ArchiBaseLineBalloon.", this.Settings)) {
				string key = Application.Settings.GetString("Default.TextFormatSettings.StringKey.ArchiBaseLineBalloon", "0");
				archiBaseLineTextSetting.Load("Default.TextFormatSettings." + key + ".", Application.Settings);
			}

			// 読込済み設備エンティティと置き換え失敗エンティティの置き場
			DbEntities loadedFacilityEntities = new DbEntities();
			// LoadEntities_MEPElements fills this list; it is only shown to the user when the
			// ListupFailedReplaceEntities debug flag is on.
			DbEntities failedReplaceEntities = new DbEntities();

			// 3次元形状を読み込む
			Dictionary<string, Dictionary<string, int>> entitiesInLevel = null;	// ※ initialize は後ほど LoadEntities_Elements() で行う
			contentsItems = null;
			// LoadEntities_Elements creates both dictionaries through the ref parameters and
			// returns false when the user cancels, which ends the import here.
			if(!LoadEntities_Elements(ref contentsItems, ref entitiesInLevel, loadedFacilityEntities, failedReplaceEntities, ref cancel)) {
				return false;
			}
			// 属性情報の付き合わせ
			if(!LoadEntities_Relations(contentsItems, ref cancel)) {
				return false;
			}
			LoadEntities_CreateLayout(contentsItems, entitiesInLevel);

			// Containers are keyed by their ID, so a container shared by many items is revised
			// only once. Machine items get their container from their UserPart entity, and other
			// items look up the facility entity by their node's ID.
			Dictionary<uint, Container> containers = new Dictionary<uint, Container>();
			foreach(ContentsItem contentsItem in contentsItems.Values) {
				foreach(CEQItem ceqItem in contentsItem.CeqItemOfElements.Values) {
					if(ceqItem.IsMachineItem) {
						UserPart machine = ceqItem.Machine.Entity;
						if(machine != null) {
							Container machineCtr = machine.GetContainer();
							if(machineCtr != null) containers[machineCtr.ID] = machineCtr;
						}
					} else {
						ContainerNode node = ceqItem.Facility.Node;
						if(node != null) {
							FacilityEntity facilityEntity = FindEntity(node.ID) as FacilityEntity;
							if(facilityEntity != null) {
								Container ctr = facilityEntity.GetContainer();
								if(ctr != null) containers[ctr.ID] = ctr;
							}
						}
					}
				}
			}
			// When no container was found, both route revisions are skipped.
			if(containers.Count > 0) {

				// ルート部分の接合ひがみ解消
				if(!importSettingsDialog.get_DebugFlag("NotReviseRouteGap")) {
					Application.ProgressBar.Start(false, "ルートを補正中", 0, containers.Count, 1, 100);
					if(importSettingsDialog.get_DebugFlag("ReviseCEQDoe")) {
						// 設備データ出力後に元の図面データをPurgeするとControlPointやControlLineが飛ぶため、連結線や箱型ルート、フランジ類が正しく作れない
						// それを回避するために、図面データをPurgeさせておく。
						this.FlushUpdateEntities();					// 接合を再作成すると削除されたエンティティが残ってDataRecovery.xmlが大量に吐かれるようになったため処理位置変更
						this.thisDatabase.Purge(false);
						this.thisDatabase.SetDirty();

						// 未使用データ削除フラグを変更
						Application.DebugFlags.set_Flag("ValleLia.Document.ManualPurge", true);
					}
					foreach(Container container in containers.Values) {
						Application.ProgressBar.PerformStep();
						container.ReviseRouteGap();
					}
					Application.ProgressBar.End();
				}

				// ルート干渉部分の重なり調整
				if(importSettingsDialog.ReviseCEQParts) {
					Application.ProgressBar.Start(false, "部材の重なりを調整中", 0, containers.Count, 1, 100);
					if(importSettingsDialog.get_DebugFlag("ReviseCEQDoe")) {
						// ReviseRouteGapで変更した残りの分を再作成
						this.FlushUpdateEntities();
					}
					foreach(Container container in containers.Values) {
						Application.ProgressBar.PerformStep();
						container.ReviseRouteBite();
					}
					Application.ProgressBar.End();
				}
			}

			// 読込エンティティからGUIDを回収
			StringCollection guids = new StringCollection();
			// Every imported entity with EnableGUID adds its GUID once; the Contains check drops
			// duplicates across elements and content items.
			foreach(ContentsItem ctx in contentsItems.Values) {
				foreach(int elementID in ctx.ImportedEntities.Keys) {
					foreach(DbEntity entity in ctx.ImportedEntities[elementID]) {
						if(entity.EnableGUID && !guids.Contains(entity.GUID)) {
							guids.Add(entity.GUID);
						}
					}
				}
			}
			SetAutoGenerationJointGUID(guids);

			// 数量精算情報の更新
			this.Calc_UpdateVolumeData(
				1,
				loadedFacilityEntities
			);
			// The volume data update above comes before this flush, so its changes are written out
			// together with the remaining pending updates.
			this.FlushUpdateEntities();

			// CEQメッセージを表示する
			if(importSettingsDialog.get_DebugFlag("ShowCEQMessage")) {
				foreach(ContentsItem ctx in contentsItems.Values) {
					this.CEQImport_ShowMsg(ctx.CEQFile);
				}
			}

			// 置き換え失敗エンティティのリストアップ
			if(importSettingsDialog.get_DebugFlag("ListupFailedReplaceEntities")) {

				// The debug listing first cancels the current operation, then selects each failed
				// entity by external ID and ID, then opens the parts list.
				string action;

				// リアルタイム作図が途中まで失効しているのでキャンセルさせておく
				action = "Cmd.Operation.Cancel";
				thisDatabase.Document.OnCommand(action);

				// 失敗エンティティのIDを設備部材選択対象に登録
				foreach(DbEntity dbEntity in failedReplaceEntities) {
					UInt32 id = dbEntity.ID;
					UInt32 externalID = dbEntity.ExternalID;
					// For example, an entity with ExternalID 12 and ID 34 produces
					// "Cmd.Operation.SelectID|12,34".
					action = "Cmd.Operation.SelectID|" + externalID.ToString() + "," + id.ToString();
					thisDatabase.Document.OnCommand(action);
				}

				// 設備部材一覧を表示
				action = "Cmd.Drawing.PartsSearch.DebugAdd";
				thisDatabase.Document.OnCommand(action);
			}

			// リターン
			GC.KeepAlive(this);
			return true;

		}

		// ルートを読み込む
		[return: MarshalAs(UnmanagedType.U1)]
		private bool LoadEntities_Elements(
			ref Dictionary<int, ContentsItem> contentsItems,
			ref Dictionary<string, Dictionary<string, int>> entitiesInLevel,
			DbEntities loadedFacilityEntities,
			DbEntities failedReplaceEntities,
			ref bool cancel
		) {
			// The wall and floor material tables loaded here are applied to each wall or floor
			// element in the loop below.
			WallInfos wallInfos = new WallInfos();
			wallInfos.Load(Application.Settings);
			FloorMaterialInfos floorMaterialInfos = new FloorMaterialInfos();
			floorMaterialInfos.Load(Application.Settings);

			contentsItems = LoadEntities_Elements_CreateContentsItems(revitFile);

			#region コネクタ寸法の補正（デバッグ用）

			// Debug-only correction: a connector of Type 0 whose Size1 is 225 is changed to 250;
			// every other connector keeps its size.
			if(importSettingsDialog.get_DebugFlag("Revise225to250")) {
				foreach(ContentsItem contentsItem in contentsItems.Values) {
					foreach(RevitElement e in contentsItem.Contents.Elements) {
						if(e.Connectors != null && e.Connectors.Count > 0) {
							foreach(RevitConnector connector in e.Connectors) {
								if(connector.Type == 0 && 225 == connector.Size.Size1) {
									connector.Size.Size1 = 250;
								}
							}
						}
					}
				}
			}

			#endregion

			// These fields are read by LoadEntities_Elements_AssortmentElementsAndCreateCEQFile,
			// so they must be set before the first loop below.
			layerGrpName = layoutGroupName + ".RebroLinkFromRevit";
			ceqLayerGrpName = layoutGroupName;
			purposeEntities = FindEntities(typeof(Purpose));
			partsSubSetEntities = FindEntities(typeof(PartsSubSet));

			userPartsOfGeneralIDs = new UInt32Collection();

			FloorHeightSetting floorHeightSetting;
			// A new document starts with an empty floor setting. Otherwise a clone is used, so the
			// document's own setting is only replaced through SetSetting below.
			if(this.isNewDocument) {
				floorHeightSetting = new FloorHeightSetting();
			} else {
				floorHeightSetting = this.FloorHeightSetting.Clone();
			}
			entitiesInLevel = new Dictionary<string, Dictionary<string, int>>();


			#region 最初に作るべきものを作る
			#region レベル情報初期化
			int totalFacilityProgressCount = 0;
			int totalArchitectureProgressCount = 0;
			foreach(ContentsItem contentsItem in contentsItems.Values) {
				LoadEntities_Elements_LoadLevelAndGrid(contentsItem, floorHeightSetting);
				SetReverseConnectorElements(contentsItem);

				LoadEntities_Elements_AssortmentElementsAndCreateCEQFile(contentsItem, entitiesInLevel, ref totalArchitectureProgressCount, ref totalFacilityProgressCount);
			}
			// The merged levels are written back only if there is at least one floor. The current
			// floor is added to a second clone, so floorHeightSetting used later keeps the merged
			// levels without that default floor.
			if(floorHeightSetting.FloorCount > 0) {
				FloorHeight floorHeight = GetFloorHeightEntity();
				if(floorHeight != null) {
					FloorHeightSetting rememberFloorHeightSetting = floorHeightSetting.Clone();
					// カレント階層の追加
					if(!rememberFloorHeightSetting.EnableCurrentFloor) {
						rememberFloorHeightSetting.AddDefaultCurrentFloor();
					}
					floorHeight.SetSetting(rememberFloorHeightSetting);
				}
			}
			#endregion レベル情報初期化
			// The total comes from the first pass, which is why element sorting runs in its own
			// loop before any entity is created.
			Application.ProgressBar.Start(true, "読み込み", 0, totalFacilityProgressCount + totalArchitectureProgressCount, 1, 1000);


			DbEntities archiEntities = new DbEntities();		// 建築形状
			foreach(ContentsItem contentsItem in contentsItems.Values) {
				#region 建築系エレメントを処理
				// After the architecture elements are created, common data is applied to every
				// entity made from each element. Walls and floors get their extra attributes, and
				// any element that produced two or more entities is grouped.
				LoadEntities_ArchitectureElements(ref cancel, contentsItem, archiEntities);
				if(!cancel) {
					foreach(int elementID in contentsItem.ImportedEntities.Keys) {
						DbEntities importedEntities = contentsItem.ImportedEntities[elementID];
						RevitElement element = contentsItem.Contents.Elements[elementID];
						if(element != null) {
							foreach(DbEntity dbEntity in importedEntities) {
								LoadEntities_SetCommonData(contentsItem, dbEntity as Entity, element, false, floorHeightSetting);
							}
							if(element.ElementType == ElementTypes.Wall) {
								SetWallInfo(element, importedEntities, importSettingsDialog.WallInfoList, wallInfos);
							}
							if(element.ElementType == ElementTypes.Floor) {
								SetFloorMaterialInfos(element, importedEntities, importSettingsDialog.FloorMaterialInfoList, floorMaterialInfos);
							}
							if(element.ElementType == ElementTypes.Wall || element.ElementType == ElementTypes.Floor) {
								SetFireProofStructure(element, importedEntities, importSettingsDialog.FireProofStructureList);
							}
							if(element.ElementType == ElementTypes.Wall || element.ElementType == ElementTypes.Floor) {
								CreateFireCompartment(element, importedEntities, importSettingsDialog.FireCompartmentList);
							}
							if(importedEntities.Count >= 2) {
								Grouping(importedEntities);
							}
						}
					}
				}
				#endregion

				#region メカ系エレメントを処理
				// LoadEntities_MEPElements fills this dictionary, and it is then passed to
				// LoadEntities_Elements_SetManageProperties.
				Dictionary<int, UInt32Collection> advanceRebuildPurposeEntityID = null;
				LoadEntities_MEPElements(ref cancel, contentsItem, floorHeightSetting, ref advanceRebuildPurposeEntityID, loadedFacilityEntities, failedReplaceEntities);
				// Cancelling stops the remaining content items; the envelope and project info
				// steps are skipped, and the method returns false.
				if(cancel) break;
				#endregion

				// ダクト・機器類の処理の最後に確認の意味で設備マネージャーのプロパティを出力
				LoadEntities_Elements_SetManageProperties(contentsItem, advanceRebuildPurposeEntityID);
				if(cancel) break;
			}
			#endregion
			#region 後で作るべきものを作る
			#region 意匠のエンベロープ再設定
			if(!cancel) {
				SetupAutoEnvelope(false, false, archiEntities);
				if(!cancel) {
					#region 情報の読込
					LoadEntities_Elements_LoadProjectInfos();
					#endregion
				}
			}
			#endregion
			#endregion

			Application.ProgressBar.End();

			// リターン
			GC.KeepAlive(this);
			return !cancel;
		}

		/// <summary>
		/// Level names are merged into floorHeightSetting. If a name already exists at a different
		/// rounded height, "Name(2)", "Name(3)" and so on are tried until the name is free or one
		/// with the same height is found. For example, level 1F at 3000 with an existing 1F at 0
		/// becomes 1F(2), unless 1F(2) already exists at 3000, in which case it is reused and no
		/// floor is added.
		/// </summary>
		private void LoadEntities_Elements_LoadLevelAndGrid(ContentsItem contentsItem, FloorHeightSetting floorHeightSetting) {
			#region レベルを読み込む

			List<Double> floorHeights = new List<double>();
			foreach(RevitLevel level in contentsItem.Contents.Levels.Values) {

				if(!String.IsNullOrEmpty(level.Name)) {
					String levelName = level.Name;
					Double elevation = Calc.Round(level.Elevation);
					floorHeights.Add(elevation);
					Int32 duplicateCount = 1;
					Boolean sameFloorExists = false;
					if(floorHeightSetting.Contains(levelName)) {
						Double height = 0;
						do {
							// The stored height of the candidate name is rounded, just like the
							// elevation, so the two can be compared exactly.
							floorHeightSetting.GetFloorLevel(levelName, ref height);
							height = Calc.Round(height);
							if(height == elevation) {
								sameFloorExists = true;
								break;
							}
							levelName =
								level.Name +
								"(" +
								(++duplicateCount).ToString() +
								")"
							;
						} while(floorHeightSetting.Contains(levelName));
					}
					if(!sameFloorExists) floorHeightSetting.AddFloor(levelName, elevation, true);

					contentsItem.LevelNames[level.ID] = levelName;
				}
			}
			#region レベルの高さを算出する
			// Each level's height is the distance up to the next higher named elevation.
			// Differences below 0.001, which include the level itself, are skipped, and the top
			// level gets 0. For example, elevations 0, 3000 and 6000 give heights 3000, 3000 and
			// 0.
			floorHeights.Sort();
			foreach(RevitLevel level in contentsItem.Contents.Levels.Values) {
				Double nextFloorHeight = 0;
				foreach(Double floorHeight in floorHeights) {
					Double h = floorHeight - level.Elevation;
					if(h < 0.001) continue;
					nextFloorHeight = h;
					break;
				}
				contentsItem.LevelHeights[level.ID] = nextFloorHeight;
			}
			#endregion

			#endregion

			#region グリッドを作成する
			// Grids are created only when base lines are chosen in the import settings.
			if(importSettingsDialog.LoadBaseLine) {
				foreach(RevitGrid grid in contentsItem.Contents.Grids.Values) {
					CreateGrid(contentsItem, grid);
				}
			}
			#endregion
		}

		/// <summary>
		/// Sets the CEQ file header and then sorts each element of an imported category into a CEQ
		/// item, a wire or an architecture element. It also counts elements per level, splits the
		/// CEQ items by data class and adds this item's counts to the progress totals.
		/// </summary>
		private void LoadEntities_Elements_AssortmentElementsAndCreateCEQFile(ContentsItem contentsItem
			, Dictionary<string, Dictionary<string, int>> entitiesInLevel
			, ref int totalArchitectureProgressCount
			, ref int totalFacilityProgressCount
		) {
			Dictionary<string, bool> importClasses = importSettingsDialog.GetImportClasses();
			contentsItem.CEQFile.Version = 6.1;
			contentsItem.CEQFile.PsetVersion = 1.2;
			contentsItem.CEQFile.IsLayerPurpose = true;
			contentsItem.CEQFile.IsRevitLoad = true;
			contentsItem.CEQFile.LayerGrpName = ceqLayerGrpName;

			List<Purpose> entityPurposes = new List<Purpose>();
			foreach(Purpose entityPurpose in purposeEntities) {
				entityPurposes.Add(entityPurpose);
			}
			contentsItem.CEQFile.Purposes = entityPurposes;
			contentsItem.CEQFile.PartsSubSets = partsSubSetEntities;

			// The count advances only when CreateCEQItem returns an item, so CEQ items are
			// numbered 1, 2, 3 and so on with no gaps.
			Int32 idCount = 1;

			RevitCategory category = null;
			foreach(RevitElement e in contentsItem.Contents.Elements) {
				#region 作成単位（カテゴリ）の有無チェック
				Boolean importValue = false;
				category = null;
				// An element whose category is unknown or not enabled in importClasses is skipped
				// entirely; it gets no entity list and no level count.
				if(contentsItem.Contents.Categories.TryGetValue(e.CategoryID, out category)) {
					importClasses.TryGetValue(category.Name, out importValue);
				}
				if(!importValue) {
					continue;
				}
				#endregion
				#region CEQ作成
				// デバッグ用
				if(importSettingsDialog.get_DebugFlag("EntityBreak") && importSettingsDialog.get_DebugFlag("EntityBreakSegregation")) {
					String guidStringWithBrackets = importSettingsDialog["EntityBreakGUID"];
					if(!String.IsNullOrEmpty(guidStringWithBrackets)) {
						String guidString = null;
						if(RevitImportUtility.UniqueidToGuid(e.UniqueID, ref guidString) && guidString == guidStringWithBrackets) {
							System.Diagnostics.Debugger.Break();
						}
					}
				}

				// 読込エンティティ置き場を用意
				contentsItem.ImportedEntities[e.ID] = new DbEntities();

				#region 設備エンティティ
				if(CreateCEQItem(contentsItem, e, idCount) != null) {
					++idCount;
				} else if(e is RevitMEPWire) {
					contentsItem.WireElements.Add((RevitMEPWire)e);
				} else {
					#region 意匠エンティティ
					contentsItem.ArchitectureElements.Add(e);
					#endregion
				}
				#endregion
				#endregion

				String levelName = null;
				if(contentsItem.LevelNames.TryGetValue(e.LevelID, out levelName)) {
					Dictionary<String, int> namedEntities = null;
					if(!entitiesInLevel.TryGetValue(levelName, out namedEntities)) {
						namedEntities = new Dictionary<String, int>();
						entitiesInLevel[levelName] = namedEntities;
					}

					// Counts are keyed by the element's runtime type name. The first occurrence
					// stores 0, so the value is one less than the number found; for example, three
					// walls on a level give 2.
					string description = e.GetType().ToString();
					if(namedEntities.ContainsKey(description)) {
						int entityCount = namedEntities[description]; ++entityCount;
						namedEntities[description] = entityCount;
					} else {
						namedEntities[description] = 0;
					}
				}
			}
			CreateConnectItemDictionary(contentsItem);

			// データ種別ごとに振り分け
			Dictionary<int, CEQItem> eqDic = contentsItem.CeqItemOfElements;
			// Items are added to the pipe, duct, electric or machine list by DataClass P, D, E or
			// K, and each list's DataCount is raised with every add. Items with any other class go
			// into none of the lists.
			foreach(uint firstID in eqDic.Keys) {
				if(eqDic[(int)firstID].DataClass == "P") {
					contentsItem.CEQFile.PipeItems.Add(eqDic[(int)firstID]);
					ValleLia.Entities.FacilityItems.CEQItems eQItems = contentsItem.CEQFile.PipeItems;
					eQItems.DataCount++;
				} else if(eqDic[(int)firstID].DataClass == "D") {
					contentsItem.CEQFile.DuctItems.Add(eqDic[(int)firstID]);
					ValleLia.Entities.FacilityItems.CEQItems eQItems = contentsItem.CEQFile.DuctItems;
					eQItems.DataCount++;
				} else if(eqDic[(int)firstID].DataClass == "E") {
					contentsItem.CEQFile.ElectricItems.Add(eqDic[(int)firstID]);
					ValleLia.Entities.FacilityItems.CEQItems eQItems = contentsItem.CEQFile.ElectricItems;
					eQItems.DataCount++;
				} else if(eqDic[(int)firstID].DataClass == "K") {
					contentsItem.CEQFile.MachineItems.Add(eqDic[(int)firstID]);
					ValleLia.Entities.FacilityItems.CEQItems eQItems = contentsItem.CEQFile.MachineItems;
					eQItems.DataCount++;
				}
			}


			// 進捗バー用
			int total = contentsItem.ArchitectureElements.Count;
			// The architecture total includes rooms only when rooms are loaded, and the facility
			// total includes the CEQ data count only when CEQ shapes are loaded. Both totals add
			// up across all content items.
			if(this.importSettingsDialog.IsLoadRooms) total += contentsItem.Contents.RoomCompatibles.Count;
			totalArchitectureProgressCount += total;
			total = contentsItem.WireElements.Count + eqDic.Count;
			if(this.importSettingsDialog.LoadCEQShape) total += contentsItem.CEQFile.TotalDataCount;
			totalFacilityProgressCount += total;

			GC.KeepAlive(this);
		}

	}

}
