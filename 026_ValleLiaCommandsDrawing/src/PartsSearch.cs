/*
 * Runs the parts search command: OnInitialize reads the sub-command in cmd[3] and the args into
 * mode flags and key lists, and OnStart acts on whichever mode was set, then ends the command. The
 * plain path, which OnSetParameter also reruns when the search key changes, searches the own
 * drawing and each external reference through SearchParts and fills the search panel list. Select
 * mode takes the panel's selected items and, as flagged, fits the viewport, aims the 3D panel and
 * selects them. Other modes list given entity keys or the current selection, or flip a sleeve-hole
 * or fire-compartment check mark on one entity.
 */
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Tools;
using System.Collections.Generic;
using static ValleLia.Drawing.PartsSearchPanel;
using ValleLia.Entities.Drawing;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 部材検索コマンド。
	/// </summary>
	public partial class PartsSearch : Command
	{
		/// <summary>
		/// Select-mode options; each is set only when its exact word appears among args, and all
		/// stay false otherwise.
		/// </summary>
		bool selectMode = false;
		bool showViewport = false;
		bool viewportChengeDirection = false;
		bool showShading = false;
		bool shadingNonChengeDirection = false;
		bool shadingSelectCenterItem = false;

		/// <summary>
		/// Entity whose check mark OnStart flips; OnStart treats a zero EntityID as no flip
		/// request, and only the two condition-change modes set it.
		/// </summary>
		EntityKey changeModeID;

		EntityKey changeModeID2;  //階区画貫通部一覧専用
		SelectEntity cmdSelectEntity = null;

		Dictionary<string, bool> targetEntity = new Dictionary<string, bool>();
		Dictionary<string, bool> targetFloor = new Dictionary<string, bool>();
		Dictionary<string, bool> targetLayer = new Dictionary<string, bool>();

		/// <summary>
		/// Lists the entities of the selection passed to OnInitialize instead of running a search.
		/// </summary>
		bool debugAddMode = false;

		bool sceneTargetMode = false;
		ValleLia.Shading.SceneCommentTargets sceneTargets = null;

		//部材仕分けリストの部材の集合参照
		bool partsOutlineTargetMode = false;
		ValleLia.Tools.EntityKeys partsOutlineTargets = null;

		//部材仕分けの選択アイテムを部材仕分けリストに表示
		bool entityViewMode = false;
		/// <summary>
		/// Options read from cmd[4] onward in EntityView mode: Add is passed inverted as the last
		/// SetList argument, SelectAll checks every listed row, and Activate turns on the panel's
		/// show-selected state.
		/// </summary>
		bool isEntityViewModeAdd = false;
		bool isSelectAllItems = false;
		bool isActivatePanel = false;
		ValleLia.Tools.EntityKeys entityViewTargets = null;

		//スリーブ孔チェック専用
		bool sleeveCheckMode = false;
		//階区画貫通部一覧専用（スリーブ孔も可）
		bool fireCompartmentMode = false;

		//スクリプトからの設定か
		bool scriptMode = false;

		public PartsSearch()
		{
		}

		/// <summary>
		/// コマンドが開始された時に呼ばれます。
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Without a sub-command in cmd[3] every mode flag stays false and OnStart runs a plain
			// search.
			if (cmd.Length > 3)
			{
				if (cmd[3] == "Select")
				{
					// The selection is cleared so that SearchSelect in OnStart adds the results to
					// an empty selection.
					selectEntity.Clear();
					cmdSelectEntity = selectEntity;
					selectMode = true;
					for (int i = 0; i < args.Length; i++)
					{
						string id = args[i];
						if (id == "Viewport")
						{
							showViewport = true;
						}
						if (id == "Shading")
						{
							showShading = true;
						}
						if (id == "ViewportChengeDirection")
						{
							viewportChengeDirection = true;
						}
						if (id == "ShadingNonChengeDirection")
						{
							shadingNonChengeDirection = true;
						}
						if (id == "ShadingSelectCenterItem")
						{
							shadingSelectCenterItem = true;
						}
					}
				}
				else if (cmd[3] == "CG_SceneTarget")
				{
					selectEntity.Clear();
					cmdSelectEntity = selectEntity;
					sceneTargetMode = true;
					sceneTargets = new ValleLia.Shading.SceneCommentTargets();
					// args holds (external ID, entity ID) pairs from index 1, so args[0] is
					// skipped; for example {x, "3", "17"} gives the key (3, 17), and a trailing
					// unpaired value is dropped by the Length - 1 bound.
					for (int i = 1; i < args.Length - 1; i += 2)
					{
						uint externalID = StringConvert.ToUInt32(args[i]);
						uint entityID = StringConvert.ToUInt32(args[i + 1]);
						sceneTargets.Add(new ValleLia.Shading.SceneCommentTarget(externalID, entityID));
					}
				}
				else if (cmd[3] == "CG_PartsOutlineTarget")
				{
					selectEntity.Clear();
					cmdSelectEntity = selectEntity;
					partsOutlineTargetMode = true;
					partsOutlineTargets = new ValleLia.Tools.EntityKeys();
					for (int i = 1; i < args.Length - 1; i += 2)
					{
						uint externalID = StringConvert.ToUInt32(args[i]);
						uint entityID = StringConvert.ToUInt32(args[i + 1]);
						Tools.EntityKey EntityKey = new ValleLia.Tools.EntityKey(externalID, entityID);
						partsOutlineTargets.Add(EntityKey);
					}
				}
				else if (cmd[3] == "EntityView")
				{
					selectEntity.Clear();
					cmdSelectEntity = selectEntity;
					entityViewMode = true;
					int cnt = cmd.Length;
					if (cnt >= 5)
					{
						for (int j = 4; j < cmd.Length; j++)
						{
							if (cmd[j] == "Add")
							{
								isEntityViewModeAdd = true;
							}
							else if (cmd[j] == "SelectAll")
							{
								isSelectAllItems = true;
							}
							else if (cmd[j] == "Activate")
							{
								isActivatePanel = true;
							}
						}
					}
					entityViewTargets = new ValleLia.Tools.EntityKeys();
					// As with the other pair loops, a trailing unpaired value is ignored by the
					// Length - 1 bound.
					for (int i = 1; i < args.Length - 1; i += 2)
					{
						uint externalID = StringConvert.ToUInt32(args[i]);
						uint entityID = StringConvert.ToUInt32(args[i + 1]);
						Tools.EntityKey EntityKey = new ValleLia.Tools.EntityKey(externalID, entityID);
						entityViewTargets.Add(EntityKey);
					}
				}
				else if (cmd[3] == "BeamConditionChange")
				{
					//スリーブ孔チェックのチェックマーク反転
					sleeveCheckMode = true;
					// The selection is kept, not cleared, in this mode; if several pairs are
					// given, changeModeID keeps only the last.
					cmdSelectEntity = selectEntity;
					for (int i = 1; i < args.Length - 1; i += 2)
					{
						uint externalID = StringConvert.ToUInt32(args[i]);
						uint entityID = StringConvert.ToUInt32(args[i + 1]);
						changeModeID = new ValleLia.Tools.EntityKey(externalID, entityID);
					}
				}
				else if (cmd[3] == "FireCompartmentConditionChange")
				{
					//階区画貫通部一覧のチェックマーク反転
					fireCompartmentMode = true;
					cmdSelectEntity = selectEntity;
					// Groups of four from index 1: with i = 3 the first key is args[1], args[2]
					// and the second args[3], args[4], then i = 7 reads args[5] to args[8]; the
					// last complete group is the one kept.
					for (int i = 3; i < args.Length - 1; i += 4)
					{
						uint externalID = StringConvert.ToUInt32(args[i - 2]);
						uint entityID = StringConvert.ToUInt32(args[i - 1]);
						uint externalID2 = StringConvert.ToUInt32(args[i]);
						uint entityID2 = StringConvert.ToUInt32(args[i + 1]);
						changeModeID = new ValleLia.Tools.EntityKey(externalID, entityID);
						changeModeID2 = new ValleLia.Tools.EntityKey(externalID2, entityID2);
					}
				}
				else if (cmd[3] == "Script")
				{
					//スクリプトからの設定
					selectEntity.Clear();
					cmdSelectEntity = selectEntity;
					scriptMode = true;
				}
				else if (cmd[3] == "DebugAdd")
				{
					// The current selection is kept, since OnStart lists its entities.
					cmdSelectEntity = selectEntity;
					debugAddMode = true;
				}
			}
			return true;
		}

		/// <summary>
		/// コマンドが実行される時に最初に呼ばれます。
		/// </summary>
		public override void OnStart()
		{
			base.HideRubberOfPartsSearch(false);

			// Only one branch runs: select mode first, then the list modes in the order checked,
			// then the check-mark flip, then a plain search.
			if (selectMode)
			{
				ValleLia.Drawing.PartsSearchPanel.SearchItem[] items = PartsSearchPanel.GetSelectedItems();
				if (showViewport)
				{
					ShowViewport(items);
				}
				if (showShading)
				{
					ShowShading(items);
				}
				SearchSelect(items);
			}
			else
			{
				if (sceneTargetMode)
				{
					// Keys that CreateSearchItem cannot turn into an item are dropped without
					// notice.
					List<SearchItem> items = new List<SearchItem>();
					foreach (ValleLia.Shading.SceneCommentTarget target in sceneTargets)
					{
						SearchItem item = CreateSearchItem(target.ExternalID, target.EntityID);
						if (item != null)
						{
							items.Add(item);
						}
					}
					PartsSearchPanel.SetList(items);
				}
				else if (partsOutlineTargetMode)
				{
					List<SearchItem> items = new List<SearchItem>();
					foreach (Tools.EntityKey entity in partsOutlineTargets)
					{
						SearchItem item = CreateSearchItem(entity.ExternalID, entity.EntityID);
						if (item != null)
						{
							items.Add(item);
						}
					}
					PartsSearchPanel.SetList(items);
				}
				else if (entityViewMode)
				{
					if (isActivatePanel)
					{
						if (Document != null)
						{
							if (!Document.PartsSearchBar.IsShowSelected)
							{
								Document.PartsSearchBar.IsShowSelected = true;
							}
						}
					}
					List<SearchItem> items = new List<SearchItem>();
					foreach (Tools.EntityKey entity in entityViewTargets)
					{
						SearchItem item = CreateSearchItem(entity.ExternalID, entity.EntityID);
						if (item != null)
						{
							items.Add(item);
						}
					}
					PartsSearchPanel.SetList(items, false, false, !isEntityViewModeAdd);
					if (isSelectAllItems)
					{
						PartsSearchPanel.SetCheckedAll(true);
					}
				}
				else if (debugAddMode)
				{
					List<SearchItem> items = new List<SearchItem>();

					// Entities and IDs come from the selection kept by OnInitialize;
					// CreateListItem lists them in the order of the ID collection.
					ValleLia.Databases.DbEntities dbEntities = cmdSelectEntity.GetEntities();
					UInt32Collection ids = cmdSelectEntity.GetEntityIDs();

					CreateListItem(ids, dbEntities, items);
					PartsSearchPanel.SetList(items);
				}
				else if (changeModeID.EntityID != 0)
				{
					ReSelectOnEnd = true;
					Entity ent = FindEntity(changeModeID.ExternalID, changeModeID.EntityID) as Entity;
					if (ent != null)
					{
						// Entities of the own drawing (ExternalID 0) hold the check mark
						// themselves; for entities of an external reference the mark is kept in
						// the document's DocumentSettings, keyed by the entity's ExternalID and
						// ID.
						if (changeModeID.ExternalID == 0)
						{
							if (sleeveCheckMode)
							{
								//スリーブ孔チェックのチェックマーク反転
								ent.SearchPanelBeamComfirmed = !ent.SearchPanelBeamComfirmed;
							}
							else
							{
								//階区画貫通部一覧のチェックマーク反転
								ent.set_SearchPanelFirePenetrationComfirmed(changeModeID2, !ent.get_SearchPanelFirePenetrationComfirmed(changeModeID2));
							}
						}
						else
						{
							// DocumentSettings is created on first use so the mark has somewhere
							// to be stored.
							DocumentSettings setting = FindEntity(typeof(DocumentSettings)) as DocumentSettings;
							if (setting == null)
							{
								setting = CreateEntity(typeof(DocumentSettings)) as DocumentSettings;
							}
							if (sleeveCheckMode)
							{
								//スリーブ孔チェックのチェックマーク反転
								if (setting.IsBeamComfirmed(new EntityKey(ent.ExternalID, ent.ID)))
								{
									setting.RemoveBeamComfirmed(new EntityKey(ent.ExternalID, ent.ID));
								}
								else
								{
									setting.AddBeamComfirmed(new EntityKey(ent.ExternalID, ent.ID));
								}
							}
							else if (fireCompartmentMode)
							{
								//階区画貫通部一覧のチェックマーク反転
								if (setting.IsFirePenetrationComfirmed(new EntityKey(ent.ExternalID, ent.ID), changeModeID2))
								{
									setting.RemoveFirePenetrationComfirmed(new EntityKey(ent.ExternalID, ent.ID), changeModeID2);
								}
								else
								{
									setting.AddFirePenetrationComfirmed(new EntityKey(ent.ExternalID, ent.ID), changeModeID2);
								}
							}
						}
						// Runs only when the entity was found, so a key that finds no entity
						// changes nothing.
						FlushUpdateEntities();
					}
				}
				else
				{
					// In script mode this path returns before CommandEnd, so the command is not
					// ended here.
					if (scriptMode)
					{
						//スクリプトからのから呼ばれたならリストの操作は反映できない
						return;
					}
					SearchParts();
				}
			}

			CommandEnd();
		}

		/// <summary>
		/// コマンドが終了された時に呼ばれます。
		/// </summary>
		public override void OnEnd()
		{
		}

		/// <summary>
		/// フォームからのパラメータ変更時に呼ばれます。
		/// </summary>
		public override void OnSetParameter(string paramID, string value)
		{
			// Only the "key" parameter is handled; the new key is stored on the panel before
			// SearchParts reads it back.
			if (paramID == "key")
			{
				PartsSearchPanel.SearchKey = value;
				this.SearchParts();
			}
		}

		/// <summary>
		/// searchKey　に一致する検索オブジェクト名を取得する
		/// </summary>
		/// <returns>検索オブジェクト名が取得できた場合はtrue、できなかったときはfalse</returns>
		private bool GetSearchTargetBySearchKey(string searchKey, ref string targetName)
		{
			// Example: with SearchKey 要素名 = "柱" 階=1F and searchKey 要素名, the head is at 0 and '='
			// at 4, the trimmed head matches, the rest trims to "柱" 階=1F, is cut at the first
			// space to "柱", and the quotes are stripped to give 柱. Only the first occurrence of
			// searchKey is examined, and a quoted name containing a space is cut at that space.
			int wHeadIndex = this.PartsSearchPanel.SearchKey.IndexOf(searchKey);

			// 指定した文字列が含まれているか比較（あったら0以上、なかったら-１）
			if (wHeadIndex < 0)
			{
				return false;
			}
			// 検索先見出しの見出しキーの終わり文字'='のインデックスを取得
			int wEqualIndex = this.PartsSearchPanel.SearchKey.IndexOf('=', wHeadIndex);
			if (wEqualIndex < 0)
			{
				return false;
			}
			// 見出しキーを取得
			string wHeadKey = this.PartsSearchPanel.SearchKey.Substring(wHeadIndex, wEqualIndex - wHeadIndex);
			// スペースがあったら取り除く
			if (!string.IsNullOrEmpty(wHeadKey))
			{
				wHeadKey = wHeadKey.Trim();
			}
			// 見出しキーを比較
			if (!wHeadKey.Equals(searchKey))
			{
				return false;
			}
			// '='以降の要素名リストを取り出す
			string wTempSearchName = this.PartsSearchPanel.SearchKey.Substring(wEqualIndex + 1);
			// スペースがあったら取り除く
			if (!string.IsNullOrEmpty(wTempSearchName))
			{
				wTempSearchName = wTempSearchName.Trim();
			}
			// ' 'が出てくるまで取り出す
			int wBlankIndex = wTempSearchName.IndexOf(' ');
			if (wBlankIndex >= 0)
			{
				wTempSearchName = wTempSearchName.Substring(0, wBlankIndex);
			}
			// 空白行でない場合は'"'で囲まれている場合は、前後の'"'を取り除く
			if (!string.IsNullOrEmpty(wTempSearchName) && wTempSearchName[0] == '"')
			{
				wTempSearchName = wTempSearchName.Substring(1);
			}
			if (!string.IsNullOrEmpty(wTempSearchName) && wTempSearchName[wTempSearchName.Length - 1] == '"')
			{
				wTempSearchName = wTempSearchName.Substring(0, wTempSearchName.Length - 1);
			}
			targetName = wTempSearchName;

			return true;
		}

		/// <summary>
		/// 要素名の絞込み
		/// </summary>
		private ValleLia.Databases.DbEntities SpecializeSearchTargetEntitiesBySearchEditBox(ValleLia.Databases.DbEntities entities, ref bool isSpecialized)
		{
			string targetName = null;
			// isSpecialized tells the caller whether filtering by element name took place, which
			// decides whether invisible entities are kept.
			isSpecialized = false;

			// 要素名で絞込み
			targetName = null;
			bool ret = GetSearchTargetBySearchKey("要素名", ref targetName);
			// An empty name after 要素名= counts as no filter, so the entities are returned
			// unchanged.
			if (ret && !string.IsNullOrEmpty(targetName))
			{
				// 要素名で絞り込み
				isSpecialized = true;
				ValleLia.Databases.DbEntities es = new ValleLia.Databases.DbEntities();
				foreach (ValleLia.Databases.DbEntity entity in entities)
				{
					// 要素を探す
					ValleLia.Tools.EntityInfo ei = Application.EntityInfos[entity.EntityType];
					if (ei != null)
					{
						// Matching is exact equality with the EntityInfo name of the entity's
						// type; entities whose type has no EntityInfo are dropped.
						if (ei.Name == targetName)
						{
							// 要素名で絞り込んで部材リストを再構成する
							es.Add(entity);
						}
					}
				}
				return es;
			}

			// 要素名で絞り込まない(全部材検索)
			return entities;
		}

		/// <summary>
		/// 表示部材を検索する。
		/// </summary>
		private void SearchParts()
		{
			List<SearchItem> items = new List<SearchItem>();
			ValleLia.Databases.DbEntities dbEntities = null;
			ValleLia.Databases.DbEntities dbEntitiesAll = null;

			// The own drawing plus one per external reference; for example two references give 3,
			// while cntLayoutSearch numbers the searches 0 for the own drawing and 1 and 2 for the
			// references.
			int cntExternalReference = ExternalReferenceSetting.Count + 1;
			int cntLayoutSearch = 0;

			// 現時点での外部参照全図面部材のセットを取得
			dbEntities = FindEntities();

			const string p21 = "P21ID=";
			const string ID = "ID=";
			// A key starting with P21ID= or ID= bypasses word search and filtering; the two
			// prefixes differ at the first character, so at most one can match.
			bool searchP21 = this.PartsSearchPanel.SearchKey.StartsWith(p21);
			bool searchID = this.PartsSearchPanel.SearchKey.StartsWith(ID);
			if (!searchP21 && !searchID)
			{
				// 要素名での絞込みチェック
				bool isSpecialized = false;
				dbEntities = SpecializeSearchTargetEntitiesBySearchEditBox(dbEntities, ref isSpecialized);

				// 検索対象要素以外を取り除く
				if (scriptMode)
				{
					// removeInvisible is the inverse of isSpecialized: when a 要素名 filter narrowed
					// the set, invisible entities stay searchable.
					dbEntities = GetSearchTargetEntitiesForScript(dbEntities, /*removeViewPortIfAnyViewport*/false, /*removeInvisible*/!isSpecialized);
				}
				else
				{
					dbEntities = GetSearchTargetEntities(dbEntities, /*removeViewPortIfAnyViewport*/false, /*removeInvisible*/!isSpecialized);
				}

				string searchKey = PartsSearchPanel.SearchKey;
				List<string> leftWords = new List<string>();
				List<string> likeWords = new List<string>();
				// ConvertSQLWhere splits the key into the two word lists that every SearchEntities
				// call below shares.
				ConvertSQLWhere(searchKey, leftWords, likeWords);

				PartsSearchSettings partsSearchSetting = null;
				if (scriptMode)
				{
					// Script mode uses default search settings; otherwise null is passed.
					partsSearchSetting = PartsSearchSettings.CreateDefaultPartsSearchSettingsOfScript();
				}

				// 標準図面内の検索
				cntLayoutSearch = 1;
				items.AddRange(SearchEntities(0, cntExternalReference, dbEntities, leftWords, likeWords, null, partsSearchSetting));

				// 外部参照内の検索
				if (Application.PartsSearchSettings.OnExternal || scriptMode)
				{
					foreach (ExternalReferenceDatabases.Item item in this.ExternalReferenceDatabases)
					{
						// 中止なら終了
						if (SearchStop)
						{
							break;
						}

						// 外部参照内の検索
						isSpecialized = false;
						dbEntitiesAll = item.Database.FindEntities();
						// 要素名での絞込みチェック
						dbEntitiesAll = SpecializeSearchTargetEntitiesBySearchEditBox(dbEntitiesAll, ref isSpecialized);
						// 検索対象要素以外を取り除く
						if (scriptMode)
						{
							dbEntitiesAll = GetSearchTargetEntitiesForScript(dbEntitiesAll, /*removeViewPortIfAnyViewport*/false, /*removeInvisible*/!isSpecialized);
						}
						else
						{
							dbEntitiesAll = GetSearchTargetEntities(dbEntitiesAll, /*removeViewPortIfAnyViewport*/false, /*removeInvisible*/!isSpecialized);
						}
						// Post-increment: the first reference gets 1, the next 2, and so on.
						int cnt = cntLayoutSearch++;
						items.AddRange(SearchEntities(cnt, cntExternalReference, dbEntitiesAll, leftWords, likeWords, item.Database.CustomPropertySettings, partsSearchSetting));
					}
				}

				PartsSearchPanel.SetList(items);

				// In script mode every found item is also selected.
				if (scriptMode)
				{
					SearchSelect(items.ToArray());
				}
			}
			else
			{
				int indexOfSearchKey = 0;
				if (searchP21)
				{
					// The prefix length gives the start of the value, so ID=123 passes 123 and
					// P21ID=#45 passes #45.
					indexOfSearchKey = p21.Length;
				}
				else if (searchID)
				{
					indexOfSearchKey = ID.Length;
				}

				items.AddRange(SearchEntitiesByID(searchP21, dbEntities, this.PartsSearchPanel.SearchKey.Substring(indexOfSearchKey)));
				PartsSearchPanel.SetList(items);
				if (scriptMode)
				{
					SearchSelect(items.ToArray());
				}
			}
		}


		/// <summary>
		/// IDで検索する
		/// </summary>
		/// <param name="isP21ID"></param>
		/// <param name="dbEntities"></param>
		/// <param name="searchKey"></param>
		/// <returns></returns>
		private ValleLia.Drawing.PartsSearchPanel.SearchItem[] SearchEntitiesByID(bool isP21ID, ValleLia.Databases.DbEntities dbEntities, string searchKey)
		{
			List<SearchItem> tmp = new List<SearchItem>();
			if (isP21ID)
			{
				// P21ID search compares the whole remaining key with each entity's DebugP21ID and
				// may match several entities; entities without IFC information are skipped.
				foreach (ValleLia.Databases.DbEntity dbEntity in dbEntities.Values)
				{
					Entity ent = dbEntity as Entity;
					if (ent != null)
					{
						ValleLia.Entities.IfcInformation ii = ent.GetIfcInformation();
						if (ii != null)
						{
							if (ii.DebugP21ID == searchKey)
							{
								SearchItem item = CreateSearchItem(dbEntity.ExternalID, dbEntity.ID);
								if (item != null)
								{
									tmp.Add(item);
								}
							}
						}
					}
				}
			}
			else
			{
				// ID search converts the key to a number and looks up one entity, so the result
				// holds at most one item.
				ValleLia.Databases.DbEntity dbEntity = dbEntities[(uint)StringConvert.ToInt32(searchKey)];
				if (dbEntity != null)
				{
					SearchItem item = CreateSearchItem(dbEntity.ExternalID, dbEntity.ID);
					if (item != null)
					{
						tmp.Add(item);
					}
				}
			}
			return tmp.ToArray();
		}

		/// <summary>
		/// 選択状態にする。
		/// </summary>
		private void SearchSelect(ValleLia.Drawing.PartsSearchPanel.SearchItem[] items)
		{
			ValleLia.Drawing.Layout layout = this.CurrentLayout;
			ValleLia.Drawing.Viewport viewport = this.CurrentViewport;

			// Without a current layout and viewport nothing is selected.
			if (layout != null && viewport != null)
			{
				// Set even in comparison mode, where nothing is added.
				ReSelectOnEnd = true;

				// 図形ビューワー比較表示モードなら何もしない
				if (PartsSearchPanel.DrawingsComperisonMode)
				{
				}
				else
				{
					for (int i = 0; i < items.Length; i++)
					{
						ValleLia.Drawing.PartsSearchPanel.SearchItem item = items[i];

						// Items are skipped when their paper flag does not fit the drawing mode:
						// paper items in Sheet mode and non-paper items in Virtual mode.
						if (DrawingMode == ValleLia.Drawing.DrawingMode.Sheet && item.IsPaper)
						{
							// 図枠の検索前の図面に包含ならスルー
						}
						else if (DrawingMode == ValleLia.Drawing.DrawingMode.Virtual && !item.IsPaper)
						{
							// 実要素の検索前の図面以外ならスルー
						}
						else
						{
							// 複数選択に対応(接続部材一覧用)
							ValleLia.Databases.DbEntities dbEntities = new ValleLia.Databases.DbEntities();

							// 検索アイテムを選択状態にする
							ValleLia.Databases.DbEntity dbEntity = FindEntity(item.ExternalID, item.ID);
							if (dbEntity != null)
							{
								// 複数選択
								dbEntities.Add(dbEntity);
								// A module entity brings its member entities into the same
								// selection.
								if (dbEntity.IsModule)
								{
									dbEntities.Add(dbEntity.GetModuleEntities());
								}
							}
							// Connection inspection items also select their connect target entity
							// along with the item.
							if (item is ValleLia.Drawing.PartsSearchPanel.SearchItemOfConnectInspect)
							{
								ValleLia.Drawing.PartsSearchPanel.SearchItemOfConnectInspect inspectItem = item as ValleLia.Drawing.PartsSearchPanel.SearchItemOfConnectInspect;

								// マウスでクリックされた部材も選択状態にする
								dbEntity = FindEntity(inspectItem.ConnectTargetExternalID, inspectItem.ConnectTargetID);
								if (dbEntity != null)
								{
									// 複数選択
									dbEntities.Add(dbEntity);
									if (dbEntity.IsModule)
									{
										dbEntities.Add(dbEntity.GetModuleEntities());
									}
								}
							}

							// Only Sheet mode passes the viewport to the selection.
							if (DrawingMode == DrawingMode.Sheet)
							{
								// 選択
								cmdSelectEntity.Add(dbEntities, layout, viewport);
							}
							else
							{
								// 選択
								cmdSelectEntity.Add(dbEntities, layout, null);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// 表示枠を検索結果の図形に合わせる（自図の図形だけ。範囲が求まらなければそのまま）。
		/// </summary>
		private void ShowViewport(ValleLia.Drawing.PartsSearchPanel.SearchItem[] items)
		{
			// Nothing is done without a current viewport or with no items.
			if (this.CurrentViewport == null || items.Length == 0)
			{
				return;
			}

			ValleLia.Databases.DbEntities entities = new ValleLia.Databases.DbEntities();
			foreach (ValleLia.Drawing.PartsSearchPanel.SearchItem item in items)
			{
				// Only items of the own drawing (ExternalID 0) count toward the fit range;
				// external items are skipped.
				if (item.ExternalID != 0)
				{
					continue;
				}

				ValleLia.Databases.DbEntity dbEntity = FindEntity(item.ID);
				if (dbEntity != null)
				{
					entities.Add(dbEntity);
				}
			}

			System.Drawing.RectangleF range = new System.Drawing.RectangleF();
			// If no range can be computed, the viewport is left as it is.
			if (entities.Count > 0 && this.GetFitRange(entities, this.CurrentViewport, ref range))
			{
				ValleLia.Entities.Drawing.Viewport viewport = FindEntity(this.CurrentViewport.ID) as ValleLia.Entities.Drawing.Viewport;
				if (viewport != null)
				{
					viewport.Fit(range, 0.1, true);
					FlushUpdateEntities();
				}
			}
		}

		/// <summary>
		/// 指定の図形から一覧の項目を作る（作れない図形は飛ばす）。
		/// </summary>
		private void CreateListItem(UInt32Collection ids, ValleLia.Databases.DbEntities dbEntities, List<SearchItem> items)
		{
			foreach (uint id in ids)
			{
				// IDs missing from dbEntities and entities that yield no item are skipped.
				ValleLia.Databases.DbEntity dbEntity = dbEntities[id];
				if (dbEntity == null)
				{
					continue;
				}

				SearchItem item = CreateSearchItem(dbEntity.ExternalID, dbEntity.ID);
				if (item != null)
				{
					items.Add(item);
				}
			}
		}


		/// <summary>
		/// 部材が３Ｄパネルの中心になるように、３Ｄパネルを調整する。
		/// </summary>
		private void ShowShading(ValleLia.Drawing.PartsSearchPanel.SearchItem[] items)
		{
			if (items.Length > 0)
			{
				ValleLia.Drawing.PartsSearchPanel.SearchItem item = items[0];
				// The middle item is taken when requested: 5 items give index 2, and 4 items also
				// give index 2.
				if (shadingSelectCenterItem)
				{
					item = items[items.Length / 2];
				}

				// ３Ｄパネルを表示
				string command = "Main.ShadingForm|NoActivate";
				Application.MainForm.OnCommand(command);

				// Unless direction changes are turned off, the 3D panel is aimed at the chosen
				// item's box through ShadingPanelPartsSearch.
				if (!shadingNonChengeDirection)
				{
					// ３Ｄパネルの視点が部材中心で視線が影響するように調整する。
					Point dep = item.Box.Normal * item.Box.Depth * 0.5;
					Point vep = item.Box.Center + dep;

					Point longestPoint = item.Box.get_Edge(0);
					double longWidth = vep.Distance(longestPoint);

					ShadingPanelPartsSearch(item.Box, 1000);
				}
			}
		}
	}
}
