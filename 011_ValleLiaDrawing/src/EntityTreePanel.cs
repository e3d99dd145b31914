/*
 * Builds element trees for the panel from the stored tree settings and keeps the panel's controls
 * in step with them. A setting is either automatic, built from the document's property values, or
 * manual, built from '|'-separated paths such as "A|B". The resulting nodes become TreeView nodes
 * whose Tag holds an IDs dictionary mapping external ID to entity IDs, with a count shown in each
 * label. Adding or removing IDs updates the target node and every ancestor up to the root. The
 * shared fields settings and document, plus the flags noSelectedIndexChanged,
 * noSetCollapseTreeNodes and noAfterSelect, connect these methods.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Tools;

using IDs = System.Collections.Generic.Dictionary<uint, System.Collections.Generic.List<uint>>;

namespace ValleLia.Drawing {
	public partial class EntityTreePanel : UserControl {
		#region メソッド
		#region 要素ツリーのノードの取得
		/// <summary>
		/// 設定ごとの要素ツリーのノードを取得
		/// </summary>
		/// <param name="isExternal">外部の設定を含めるか</param>
		/// <returns>種類名と要素ツリーのノード</returns>
		public EntityTreeNodes GetEntityTreeNodes(bool isExternal) {
			// Keyed by kind name, so when two settings share a kind name only the first one that
			// builds a node is kept; settings that yield a null node are skipped.
			EntityTreeNodes entityTreeNodes = new EntityTreeNodes();
			for (int i = 0; i < settings.Count; i++) {
				EntityTreeSetting entityTreeSetting = settings.get_ValueList(i);

				// A nonzero ExternalID marks a setting read from an external file, and such
				// settings are included only when isExternal is true.
				if (!isExternal && entityTreeSetting.ExternalID > (uint)0) {
					continue;
				}

				String kindName = settings.get_KindName(i);
				EntityTreeNode entityTreeNode = GetEntityTreeNode(entityTreeSetting);
				if (entityTreeNode != null && !entityTreeNodes.ContainsKey(kindName)) {
					entityTreeNodes.Add(kindName, entityTreeNode);
				}
			}
			// GC.KeepAlive keeps this control reachable until this point of the method; the same
			// call recurs throughout the class.
			GC.KeepAlive(this);
			return entityTreeNodes;
		}
		#endregion

		#region 要素ツリーのノードの作成
		/// <summary>
		/// 要素ツリーのノードを作成する
		/// </summary>
		/// <param name="entityTreeSetting">対象となる設定</param>
		/// <returns>要素ツリーのノード</returns>
		public EntityTreeNode GetEntityTreeNode(EntityTreeSetting entityTreeSetting) {
			// Manual settings carry their own paths and IDs, so they need no document query;
			// automatic ones read property values first.
			if (entityTreeSetting.IsManual) {
				GC.KeepAlive(this);
				return GetManualEntityTreeNode(entityTreeSetting);
			}
			EntityTreePropertyValues entityTreePropertyValues = document.GetEntityTreePropertyValues(entityTreeSetting, false);
			// The property value dictionary is prepared from the same values before the tree is
			// built from them.
			CreatePropertyValueDic(entityTreeSetting,entityTreePropertyValues);
			return GetAutoEntityTreeNode(entityTreeSetting, entityTreePropertyValues);
		}

		/// <summary>
		/// 要素ツリーのノードを作成する
		/// </summary>
		/// <param name="kindName">設定の種類名</param>
		/// <returns>要素ツリーのノード</returns>
		public EntityTreeNode GetEntityTreeNode(string kindName) {
			// Resolves the kind name to its setting and returns null when no setting has that
			// name.
			EntityTreeSetting entityTreeSetting = settings.GetValueList(kindName);
			if (entityTreeSetting != null) {
				GC.KeepAlive(this);
				return GetEntityTreeNode(entityTreeSetting);
			}
			return null;
		}

		/// <summary>
		/// 自動で要素ツリーのノードを作成する
		/// </summary>
		/// <param name="entityTreeSetting">対象となる設定</param>
		/// <param name="entityTreePropertyValues">対象となるプロパティ値</param>
		/// <returns>要素ツリーのノード</returns>
		public EntityTreeNode GetAutoEntityTreeNode(EntityTreeSetting entityTreeSetting, EntityTreePropertyValues entityTreePropertyValues) {
			// Returns null for a missing or empty setting or when the document returned no
			// property values, since no level could be built.
			if (entityTreeSetting == null || entityTreeSetting.Count == 0 || entityTreePropertyValues == null || entityTreePropertyValues.Count == 0) {
				GC.KeepAlive(this);
				return null;
			}
			// Starts recursion at level 0 with every key from the property values under a root
			// labelled "全体"; SetFolderIDs then runs over the finished tree.
			EntityTreeNode entityTreeNode = CreateEntityTreeNode(entityTreeSetting, 0, entityTreePropertyValues, new EntityKeys(entityTreePropertyValues.Keys), "全体", "");
			SetFolderIDs(entityTreeNode);
			return entityTreeNode;
		}

		/// <summary>
		/// 手動で要素ツリーのノードを作成する
		/// </summary>
		/// <param name="entityTreeSetting">対象となる設定</param>
		/// <returns>要素ツリーのノード</returns>
		public EntityTreeNode GetManualEntityTreeNode(EntityTreeSetting entityTreeSetting) {
			// Returns null when the setting has no entries.
			if (entityTreeSetting == null || entityTreeSetting.Count == 0) {
				GC.KeepAlive(this);
				return null;
			}
			EntityTreeNode parentNode = new EntityTreeNode("全体", "全体");
			EntityTreeNode entityTreeNode;
			int treeViewLevel = 1;
			bool endLoop;
			List<EntityTreeNode> folderList = new List<EntityTreeNode>();
			List<EntityTreeNode> tmpfolderList = new List<EntityTreeNode>();
			List<EntityTreeNode> parentNodes = parentNode.Nodes;
			// Builds one depth per pass, where depth is the number of '|' segments. For "A", "A|B"
			// and "A|B|C", pass 1 adds A under the root, pass 2 adds A|B under A, and pass 3 adds
			// A|B|C under A|B. The loop stops after a pass that found no deeper entry.
			do {
				endLoop = false;
				for (int i = 0; i < entityTreeSetting.Count; i++) {
					if (entityTreeSetting[i].TreeText.Split('|').Length == treeViewLevel) {
						string parentName;
						// The parent is chosen from the folders added in the previous pass by
						// matching its Name plus "|" as a prefix of this entry's path.
						foreach (EntityTreeNode folderNode in folderList) {
							parentName = folderNode.Name;
							if (entityTreeSetting[i].TreeText.StartsWith(parentName + "|")) {
								parentNodes = folderNode.Nodes;
							}
						}
						entityTreeNode = new EntityTreeNode {
							Text = entityTreeSetting[i].Text,
							Name = entityTreeSetting[i].TreeText,
						};
						// The IDs dictionary is created on the setting entry itself and the node
						// shares the same instance, so later changes through the node also change
						// the setting.
						if (entityTreeSetting[i].IDs == null) {
							entityTreeSetting[i].IDs = new Dictionary<uint, List<uint>>(); 
						}
						entityTreeNode.Ids = entityTreeSetting[i].IDs;
						tmpfolderList.Add(entityTreeNode);
						parentNodes.Add(entityTreeNode);
					} else if (entityTreeSetting[i].TreeText.Split('|').Length > treeViewLevel) {
						endLoop = true;
					}
				}
				// Only this pass's nodes can be parents in the next pass.
				folderList = tmpfolderList;
				tmpfolderList = new List<EntityTreeNode>();
				treeViewLevel++;
			} while (endLoop);
			SetFolderIDs(parentNode);
			return parentNode;
		}
		#endregion

		#region 要素ツリーの種類名の取得
		/// <summary>
		/// 現在選択されている要素ツリーの種類名を取得
		/// </summary>
		/// <returns>種類名</returns>
		public string GetEntityTreeSelectedKindName() {
			// Returns null while the panel is hidden.
			return IsShow ? GetSelectKindName() : null;
		}
		#endregion

		#region 選択した要素までのフォルダ名リスト取得
		/// <summary>
		/// 選択されている要素のIDに合致するLinkedListIDに対応したツリー要素の階層フォルダ名取得
		/// </summary>
		/// <returns>階層フォルダ名</returns>
		public List<string> GetEntityTreeFolderPathByEntityID(int entityID, int externalID) {
			// Returns null when the tree is empty or no setting name is shown; otherwise searches
			// from the root node and fills the list with folder names.
			if (treeView.Nodes != null && treeView.Nodes.Count != 0 && comboBoxWithHeadline.Text != string.Empty) {
				List<string> folder = new List<string>();
				GetSelectEntityHierarchy(folder, treeView.Nodes[0], entityID, externalID);
				GC.KeepAlive(this);
				return folder;
			}
			GC.KeepAlive(this);
			return null;
		}
		#endregion

		#region 要素ツリーのインデックスの取得
		/// <summary>
		/// 要素ツリーのフォルダ名とインデックス情報を取得
		/// </summary>
		/// <returns>要素ツリーのフォルダ名とインデックス情報</returns>
		public Dictionary<string, int> GetEntityTreeIndex() {
			// Numbers the nodes from the root, with one counter shared by reference through the
			// recursion; returns null under the same conditions as the folder path lookup.
			if (treeView.Nodes != null && treeView.Nodes.Count != 0 && comboBoxWithHeadline.Text != string.Empty) {
				Dictionary<string, int> entityIndex = new Dictionary<string, int>();
				int index = 0;
				CreateEntityTreeIndex(entityIndex, treeView.Nodes[0], ref index);
				GC.KeepAlive(this);
				return entityIndex;
			}
			GC.KeepAlive(this);
			return null;
		}
		#endregion

		#region 要素ツリー設定
		/// <summary>
		/// 要素ツリー設定する
		/// </summary>
		/// <param name="entityTreeNodes">要素ツリーのノード</param>
		public void SetEntityTreeNodes(EntityTreeNodes entityTreeNodes) {

			// A null or empty input leaves the settings and controls untouched.
			if (entityTreeNodes == null || entityTreeNodes.Count == 0) {
				GC.KeepAlive(this);
				return;
			}
			bool isKindNameNull;
			// The selected kind name is captured before external settings are dropped and
			// reloaded, because indexes can shift; the name is looked up again afterwards.
			string selectKindName = settings.GetKindName();

			// 外部の設定は一回クリアする。
			settings.RemoveExternalSettingValueList();

			// 受け取った要素ツリーのノードを設定リストに追加する。
			settings.AddValueLists(entityTreeNodes);

			// 外部ファイルを読み込んで設定リストに追加する。
			document.EntityTreeExternalSettingsLoad();
			isKindNameNull = string.IsNullOrEmpty(selectKindName);
			// With no earlier selection, the first setting is selected and the kind controls are
			// refreshed.
			if (isKindNameNull) {
				SetKindControlVisible();
				settings.SelectedIndex = 0;
				noSetCollapseTreeNodes = true;
			} else {
				settings.SelectedIndex = settings.FindKindNameIndex(selectKindName);
			}
			// The merged settings list is saved before the combo box is refilled.
			document.EntityTreeSettingsSave();

			// The flags are raised only while the combo box is cleared, refilled and given its
			// index, and both are reset at the end. noSelectedIndexChanged is raised only when
			// there was no earlier selection.
			noSelectedIndexChanged = isKindNameNull;
			comboBoxWithHeadline.Items.Clear();
			EntityTreeSettings settings_ = this.settings;
			comboBoxWithHeadline.Items.AddRange(settings_.GetSettingNamesWithExternalArray());

			comboBoxWithHeadline.SelectedIndex = settings.SelectedIndex;
			noSelectedIndexChanged = false;
			noSetCollapseTreeNodes = false;
		}
		#endregion

		#region ツリーノードの取得
		/// <summary>
		/// ツリーノードの取得
		/// </summary>
		/// <param name="entityTreeSetting">対象となる設定</param>
		/// <returns>ツリーノード</returns>
		public TreeNode GetTreeNode(EntityTreeSetting entityTreeSetting) {
			String rootNodeName = "全体";
			// The root always gets an empty IDs dictionary, so when no tree can be built an empty
			// root labelled "全体" is returned.
			TreeNode rootNode = CreateTreeNode(rootNodeName, rootNodeName, new IDs());

			EntityTreeNode entityTreeNode = GetEntityTreeNode(entityTreeSetting);
			if (entityTreeNode == null) {
				return rootNode;
			}

			int idsCount;
			// Manual trees find invalid IDs against the root's IDs and exclude them from display
			// and count; automatic trees pass null and count every ID.
			if (entityTreeSetting.IsManual) {
				UInt32CollectionDictionary invalidIDs = GetInvalidIDs(entityTreeNode.Ids);
				SetEntityTreeNodeToTreeView(entityTreeNode, rootNode, invalidIDs);
				rootNode.Tag = entityTreeNode.Ids;
				idsCount = GetValidIDsCount(entityTreeNode.Ids, invalidIDs);
			} else {
				SetEntityTreeNodeToTreeView(entityTreeNode, rootNode, null);
				rootNode.Tag = entityTreeNode.Ids;
				idsCount = IDsCount(entityTreeNode.Ids);
			}

			// ノード名称に" ("を含んでいたら、含まない箇所でノードの名称を再構築する。
			const string strStart = " (";
			// Strips an old " (n)" suffix before appending the new count. removeIndex must be at
			// least 1, so a label that starts with " (" is kept whole. Example: "全体 (3)" with 5
			// IDs becomes "全体 (5)" followed by the setting's ExternalFileName.
			int removeIndex = rootNode.Text.IndexOf(strStart);
			if (removeIndex >= 1) {
				rootNode.Text = rootNode.Text.Substring(0, removeIndex);
			}
			rootNode.Text += strStart + idsCount + ")" + entityTreeSetting.ExternalFileName;

			GC.KeepAlive(this);
			return rootNode;
		}
		#endregion

		#region プロパティキャッシュの取得
		public Dictionary<EntityKey, SettingsProvider> GetEntityPropertyCache() {
			Dictionary<EntityKey, SettingsProvider> cache = listPropertyCache;
			// Returns a new dictionary with the cache's entries, so callers can add or remove
			// entries without touching listPropertyCache; returns an empty dictionary when there
			// is no cache.
			return (cache != null) ? new Dictionary<EntityKey, SettingsProvider>(cache) : new Dictionary<EntityKey, SettingsProvider>();
		}
		#endregion

		#region スプリッターの調整
		public void ResetSplitter() {
			// 高さの8割にして、Panel1MinSizeとPanel2MinSizeを確認する。
			string splitterDistanceRatioName = "Cmd.EntityTreePanel.SplitterDistanceRatio";
			// Removing the stored ratio parameter discards any saved splitter position.
			Application.Parameters.Remove(splitterDistanceRatioName);
			int splitterDistance = (int)(splitContainer.Size.Height * 0.8);
			// Example: height 500 gives 400, which is applied only if Panel1MinSize is below 400
			// and Panel2MinSize fits in 500 - 400 - SplitterWidth; otherwise the splitter stays
			// where it is.
			if (splitContainer.Panel1MinSize < splitterDistance && splitContainer.Panel2MinSize <= splitContainer.Size.Height - splitterDistance - splitContainer.SplitterWidth) {
				splitContainer.SplitterDistance = splitterDistance;
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region 選択状態ツリーに反映する
		/// <summary>
		/// 選択した要素を反映させる。
		/// </summary>
		/// <param name="entityKey">選択した要素のID</param>
		public void SetSelectedNode(EntityKeys entityKey) {
			// With no keys, or no tree nodes and no selection, the grid's selected-key state is
			// cleared instead.
			if (entityKey != null && entityKey.Count != 0) {
				if (treeView.Nodes.Count != 0 || treeView.SelectedNode != null) {
					dataGridViewSelectedKeys.Clear();
					dataGridViewSelectedKeys.AddRange(entityKey);
					// noAfterSelect is raised while the tree selection is changed here and cleared
					// before returning.
					noAfterSelect = true;
					// Only the last key decides whether the selection is shown on the tree or
					// handled as outside it.
					EntityKey theLastKey = entityKey[entityKey.Count - 1];
					if (IsContainEntityOnEntityTree(treeView.Nodes[0], theLastKey)) {
						SetSelectedNode_IsContainOnEntityTree(entityKey);
					} else {
						SetSelectedNode_IsNotContainOnEntityTree();
					}
					noAfterSelect = false;
					return;
				}
			}
			RemoveSelectedKeyFordataGridViewSelectedRows();
		}
		#endregion

		#region 状態の確認
		/// <summary>
		/// 選択しているノードが一番下以下になっているか確認
		/// </summary>
		/// <returns></returns>
		public bool IsBottomSelectedNode() {
			// True when a node is selected and it has no child nodes.
			bool result = treeView.SelectedNode != null && (treeView.SelectedNode.Nodes == null || treeView.SelectedNode.Nodes.Count == 0);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 設定が空かを確認。isAllをfalseにすると、現在有効になっている設定の空が確認される。
		/// </summary>
		/// <param name="isAll">全種設定エリアの確認 true...全設定エリア、 false...現在有効な設定エリアのみ</param>
		/// <returns>空フラグ</returns>
		public bool IsEmptySettings(bool isAll) {
			bool result = settings.IsEmpty(isAll);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 設定が空かを確認。全設定エリアの空が確認される。
		/// </summary>
		/// <returns>空フラグ</returns>
		public bool IsEmptySettings() {
			return IsEmptySettings(true);
		}

		public bool ContainsBIMSetting(EntityTreeSettings.BimType bimType) {
			bool result = settings.ContainsBIM(bimType);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 選択中の設定にEntityIDの増減が手動設定されているかを判定する。
		/// </summary>
		public bool IsManual() {
			// Returns false when no setting is selected.
			EntityTreeSetting selectSettingList = settings.GetSelectSettingList();
			if (selectSettingList != null) {
				bool isManual = selectSettingList.IsManual;
				GC.KeepAlive(this);
				return isManual;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// ツリーが選択されているか確認
		/// </summary>
		/// <returns></returns>
		public bool IsSelectedNode() {
			int result = (treeView.SelectedNode != null) ? 1 : 0;
			GC.KeepAlive(this);
			return result != 0;
		}
		#endregion

		#region 設定の変更
		/// <summary>
		/// 拡張の要素ツリーの設定を行う
		/// </summary>
		/// <param name="selectKindName">選択する設定名</param>
		public void UpdateKindNameControl(string selectKindName) {
			// 外部の設定は一回クリアする。
			settings.RemoveExternalSettingValueList();
			// 外部ファイルを読み込んで設定リストに追加する。
			document.EntityTreeExternalSettingsLoad();
			// The selection changes only when the name is found; an unknown or empty name keeps
			// the current index. Unlike SetEntityTreeNodes, nothing is saved here.
			if (!string.IsNullOrEmpty(selectKindName)) {
				int index = settings.FindKindNameIndex(selectKindName);
				if (index >= 0) {
					settings.SelectedIndex = index;
				}
			}
			SetKindControlVisible();
			// noSetCollapseTreeNodes is raised only while the combo box is refilled and
			// reselected.
			noSetCollapseTreeNodes = true;
			comboBoxWithHeadline.Items.Clear();
			EntityTreeSettings settings_ = this.settings;
			comboBoxWithHeadline.Items.AddRange(settings_.GetSettingNamesWithExternalArray());
			comboBoxWithHeadline.SelectedIndex = this.settings.SelectedIndex;
			noSetCollapseTreeNodes = false;
		}
		#endregion

		#region ステータスの更新
		public void UpdateStatus() {
			byte b = (folderLinkButton.Checked ? (byte)1 : (byte)0);
			// Sets the button only when it differs from the static setting.
			if ((Application.StaticSettings.EntityTreeFolderLink ? 1 : 0) != b) {
				folderLinkButton.Checked = Application.StaticSettings.EntityTreeFolderLink;
			}
			GC.KeepAlive(this);
		}
		#endregion
		#region ユーザー定義設定の初期化
		/// <summary>
		/// 要素ツリーの状態を初期化する。
		/// </summary>
		/// <param name="newDocument"> 新規作成フラグ </param>
		public void InitializeEntityTreePanelSettings(bool newDocument, string importFileName) {
			// Old settings are removed from the document settings before a fresh set is built from
			// the "EntityTreeProperty" value list, and Initialize runs with that new set.
			EntityTreeSettings.RemoveSettings(Document.Settings);
			string resourceName = "EntityTreeProperty";
			settings = new EntityTreeSettings(Application.ValueLists[resourceName]);
			Initialize(newDocument, importFileName);
		}
		#endregion

		#region データグリッドビューの選択した要素
		public List<uint> GetSelectedEntitiesOnDataGridView() {
			List<uint> list = new List<uint>();
			for (int i = 0; i < dataGridView.Rows.Count; i++) {
				// Rows are read in index order; if any selected row has a nonzero ExternalID the
				// whole result is null, so the list holds only entities of the document itself.
				if (dataGridView.Rows.GetRowState(i).HasFlag(DataGridViewElementStates.Selected)) {
					EntityKey entityKeyFromDataGridView = GetEntityKeyFromDataGridView(i);
					if (entityKeyFromDataGridView.ExternalID != 0u) {
						return null;
					}
					list.Add(entityKeyFromDataGridView.EntityID);
				}
			}
			GC.KeepAlive(this);
			return list;
		}
		#endregion

		#region データ表示グリッドビュー テキストボックスのフォーム
		/// <summary>
		/// データ表示グリッドビューにテキストボックスのコントロールを表示します
		/// </summary>
		/// <param name="columnIndex">列インデックス</param>
		/// <param name="rowIndex">行インデックス</param>
		public void ShowTextBoxOnDataGridView(int columnIndex, int rowIndex) {
			Rectangle rectangle = dataGridView.DisplayRectangle;
			Rectangle rect = dataGridView.RectangleToScreen(rectangle);
			Rectangle cellDisplayRectangle;
			cellDisplayRectangle = dataGridView.GetCellDisplayRectangle(columnIndex, rowIndex, false);
			cellDisplayRectangle = dataGridView.RectangleToScreen(cellDisplayRectangle);
			EntityTreeTextBoxForm textBoxForm = new EntityTreeTextBoxForm();
			textBoxForm.EditText = GetValueFromDataGridView(columnIndex, rowIndex);
			// The cell rectangle is clipped to the grid's visible screen area, so a partly
			// scrolled-out cell gets only its visible part for the text box.
			Rectangle rectangle2 = Rectangle.Intersect(rect, cellDisplayRectangle);
			textBoxForm.Rectangle = rectangle2;
			textBoxForm.Closed += textBoxForm_Closed;
			// Shown without blocking and owned by this control; textBoxForm_Closed handles the
			// result.
			textBoxForm.Show(this);
		}
		#endregion

		#region モード状態 要素の解除モードのコントロール設定とブリンクの設定
		/// <summary>
		/// 要素の解除モードのコントロール設定とブリンクの設定
		/// </summary>
		public void SetRemoveEntityIDModeControlAndBlink() {
			addObjectSplitFlatButton.ButtonText = "要素の解除";
			addObjectSplitFlatButton.DropDownButtonEnabled = false;
			addObjectSplitFlatButton.Checked = true;
			// Makes all IDs of the selected node blink.
			document.SetBlinkEntities(GetSelectedNodeBlinkIDs(), true);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 要素の追加モードのコントロール設定とブリンクの解除
		/// </summary>
		public void ReSetModeControlAndBlink() {
			// Clears the removal-mode flag, restores the add button and stops all blinking.
			isRemoveEntityIDMode = false;
			addObjectSplitFlatButton.ButtonText = "要素の追加";
			addObjectSplitFlatButton.DropDownButtonEnabled = true;
			addObjectSplitFlatButton.Checked = false;
			document.ClearBlinkEntities();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 要素の解除モードのブリンク値の再設定
		/// </summary>
		/// <param name="selectIDs">選択しているID</param>
		public void ReSetBlinkEntitiesForRemoveEntityIDMode(List<EntityKey> selectIDs) {
			// Does nothing without a selection list or a selected node.
			if (selectIDs == null || treeView.SelectedNode == null) {
				GC.KeepAlive(this);
				return;
			}
			// An empty selection makes every ID of the selected node blink again.
			if (selectIDs.Count == 0) {
				document.SetBlinkEntities(GetSelectedNodeBlinkIDs(), true);
				return;
			}
			List<uint> tmpIDs;
			IDs newIDs = new IDs();

			IDs ids;
			ids = treeView.SelectedNode.Tag as IDs;
			if (ids == null) {
				GC.KeepAlive(this);
				return;
			}
			// Copies the node's IDs with duplicates removed per external ID and drops external IDs
			// left empty. Example: Tag {0:[5,5,7]} with (0,5) selected becomes {0:[5,7]} and then
			// {0:[7]}, so only 7 blinks.
			foreach (uint externalID in ids.Keys) {
				tmpIDs = new List<uint>();
				foreach (uint id in ids[externalID]) {
					if (!tmpIDs.Contains(id)) {
						tmpIDs.Add(id);
					}
				}
				if (tmpIDs.Count != 0) {
					newIDs.Add(externalID, tmpIDs);
				}
			}
			foreach (EntityKey ek in selectIDs) {
				if (IDsContains(ids, ek.ExternalID, ek.EntityID)) {
					IDsRemove(newIDs, ek.ExternalID, ek.EntityID);
				}
			}

			document.SetBlinkEntities(BlinkIDsToUInt32CollectionDictionary(newIDs), true);

			GC.KeepAlive(this);
		}
		#endregion

		#region 要素ツリーのチェックモードが分類の設定の場合、指定の連携要素のパラメータキーの判別
		/// <summary>
		/// 所属分類要素ツリーの移動の選択モードと同一かを判別する
		/// </summary>
		/// <param name="paramKey">判別対象の連携要素のパラメータキー</param>
		/// <returns>　真…判別対象と同じ分類の要素ツリーのチェックモードが移動と同じである　偽…判別対象と同じ分類の要素ツリーチェックモードが移動と同じでない</returns>
		public bool IsClassificationEntityTreeCheckModeLinkedEntity(string paramKey) {
			// selectLevel -1 means no level is selected, so nothing can match.
			if (selectLevel == -1) {
				return false;
			}
			int i;
			EntityTreeSetting entityTreeSetting = settings.GetSelectSettingList();
			// 分類で設定されている対象の個数をselectCountに格納する。
			int selectCount = entityTreeSetting.List.Count;
			// リンク対象の要素ツリーの階層数をlinkLevelに格納する。
			int linkLevel = selectLevel;
			if (linkLevel >= selectCount) {
				return false;
			}
			// Searches only from the selected level to the last entry, comparing each entry's
			// first parameter key. Example: with keys [a,b,c] and selectLevel 1, "c" stops at i=2
			// and gives true, while "a" runs to i=3 and gives false.
			for (i = linkLevel; i < selectCount; i++) {
				if (entityTreeSetting.List[i].GetParamKeys()[0] == paramKey) {
					break;
				}
			}
			GC.KeepAlive(this);
			if (i == selectCount) {
				return false;
			}
			return true;
		}
		#endregion

		#region リサイズ
		protected override void OnLayout(LayoutEventArgs e) {
			base.OnLayout(e);
			// A saved first row is restored once after layout when the grid has displayed rows,
			// then reset to -1 so later layouts do not scroll again.
			if (dataGridView.FirstDisplayedScrollingRowIndex >= 0) {
				int savedRowIndex = dataGridViewFirstDisplayedScrollingRowIndex;
				if (savedRowIndex >= 0) {
					dataGridView.SetFirstDisplayedScrollingRowIndex(savedRowIndex);
					dataGridViewFirstDisplayedScrollingRowIndex = -1;
				}
			}
		}
		#endregion

		#region 要素ツリーのノードに要素を追加
		/// <summary>
		/// ツリーノードに要素を追加する。
		/// </summary>
		/// <param name="targetTreeNode">ターゲットとなるツリーノード</param>
		/// <param name="ids">追加する対象のExternalIDと、追加する対象のEntityIDリスト</param>
		private bool SetIDsToAdd(TreeNode targetTreeNode, List<EntityKey> ids) {
			// Returns true only when at least one new ID was added.
			if (targetTreeNode == null || ids == null || ids.Count == 0) {
				GC.KeepAlive(this);
				return false;
			}
			TreeNode tmpTreeNode;
			IDs executeIDs = new IDs();
			IDs targetIDs = null;
			// IDs can be added only to a leaf node, and only keys the leaf does not already hold
			// are collected in executeIDs.
			if (targetTreeNode.Nodes == null || targetTreeNode.Nodes.Count == 0) {
				targetIDs = targetTreeNode.Tag as IDs;
				if (targetIDs == null) {
					targetIDs = new IDs();
				}
				foreach (EntityKey ek in ids) {
					if (!IDsContains(targetIDs, ek.ExternalID, ek.EntityID)) {
						IDsAdd(executeIDs, ek.ExternalID, ek.EntityID);
					}
				}
			}
			if (targetIDs != null && executeIDs.Count > 0 && treeView.Nodes != null && treeView.Nodes.Count > 0) {
				IDsAddRange(targetIDs, executeIDs);
				// Invalid IDs are found against the root node's IDs, so every count on this path
				// uses the same exclusion set.
				UInt32CollectionDictionary invalidIDs = GetInvalidIDs(treeView.Nodes[0].Tag as IDs);
				int validIDsCount = GetValidIDsCount(targetIDs, invalidIDs);
				// The label is rebuilt from the last path segment of Name. Example: Name "A|B"
				// with 3 valid IDs gives "B (3)".
				string[] splitText = targetTreeNode.Name.Split('|');
				if (splitText != null && splitText.Length > 0) {
					targetTreeNode.Text = splitText[splitText.Length - 1] + " (" + validIDsCount + ")";
				} else {
					targetTreeNode.Text = " (" + validIDsCount + ")";
				}
				// The list and folder colours are refreshed only when the changed leaf is the one
				// on display.
				if (treeView.SelectedNode == targetTreeNode) {
					SetList();
					SetFolderColorIDs();
				}
				tmpTreeNode = targetTreeNode;
				if (targetTreeNode.Parent != null) {
					// Walks every ancestor up to the root, adds the same new IDs to each, and
					// relabels it so that parent counts include the new IDs.
					do {
						tmpTreeNode = tmpTreeNode.Parent;
						IDs currentIDs = tmpTreeNode.Tag as IDs;
						if (currentIDs == null) {
							currentIDs = new IDs();
						}
						IDsAddRange(currentIDs, executeIDs);
						int IDsCount = GetValidIDsCount(currentIDs, invalidIDs);
						splitText = tmpTreeNode.Name.Split('|');
						if (splitText != null && splitText.Length > 0) {
							tmpTreeNode.Text = splitText[splitText.Length - 1] + " (" + IDsCount + ")";
						} else {
							tmpTreeNode.Text = " (" + IDsCount + ")";
						}
						tmpTreeNode.Tag = currentIDs;
					} while (tmpTreeNode.Parent != null);
				}
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}
		#endregion

		#region 要素ツリーのノードの要素の削除
		/// <summary>
		/// 要素ツリーのノードの要素の削除。
		/// </summary>
		/// <param name="targetTreeNode">ターゲットとなるツリーノード</param>
		/// <param name="ids">削除するID</param>
		private bool SetIDsToRemove(TreeNode targetTreeNode, List<EntityKey> ids) {
			TreeNode tmpTreeNode;
			List<TreeNode> toDoTreeNodes = null;
			if (targetTreeNode != null && ids != null && ids.Count != 0) {
				// BeginUpdate and EndUpdate group the many label changes into one redraw.
				treeView.BeginUpdate();
				toDoTreeNodes = new List<TreeNode>();
				// Collects the nodes to process, starting from the target node, according to the
				// IDs being removed.
				CreateNodeListWithUnderOfTargetNode(targetTreeNode, ids, ref toDoTreeNodes);
				IDs executeIds = new IDs();
				foreach (TreeNode tn in toDoTreeNodes) {
					IDs targetIDs;
					targetIDs = tn.Tag as IDs;
					if (targetIDs == null) {
						targetIDs = new IDs();
					}
					// Collects the requested keys that this node holds in executeIds; removal uses
					// this collected set.
					foreach (EntityKey ek in ids) {
						if (IDsContains(targetIDs, ek.ExternalID, ek.EntityID)) {
							IDsAdd(executeIds, ek.ExternalID, ek.EntityID);
						}
					}
					if (targetIDs != null && executeIds.Count > 0 && treeView.Nodes != null && treeView.Nodes.Count > 0) {
						IDs currentIDs = treeView.Nodes[0].Tag as IDs;
						UInt32CollectionDictionary invalidIDs = GetInvalidIDs(currentIDs);
						IDsRemoveRange(targetIDs, executeIds);
						int validIDsCount = GetValidIDsCount(targetIDs, invalidIDs);
						string[] splitText = tn.Name.Split('|');
						if (splitText != null && splitText.Length > 0) {
							tn.Text = splitText[splitText.Length - 1] + " (" + validIDsCount + ")";
						} else {
							tn.Text = " (" + validIDsCount + ")";
						}
						tmpTreeNode = tn;
						if (tn.Parent != null) {
							// Removes the same IDs from each ancestor up to the root and
							// recomputes its label, as SetIDsToAdd does for additions.
							do {
								tmpTreeNode = tmpTreeNode.Parent;
								IDs tmpIDs = tmpTreeNode.Tag as IDs;
								if (tmpIDs == null) {
									tmpIDs = new IDs();
								}
								IDsRemoveRange(tmpIDs, executeIds);
								int tmpIDsCount = GetValidIDsCount(tmpIDs, invalidIDs);
								splitText = tmpTreeNode.Name.Split('|');
								if (splitText != null && splitText.Length > 0) {
									tmpTreeNode.Text = splitText[splitText.Length - 1] + " (" + tmpIDsCount + ")";
								} else {
									tmpTreeNode.Text = " (" + tmpIDsCount + ")";
								}
								tmpTreeNode.Tag = tmpIDs;
							} while (tmpTreeNode.Parent != null);
						}
					}
				}

				treeView.EndUpdate();
				// The list and folder colours are refreshed after any removal, whether or not the
				// target node is the one selected.
				SetList();
				SetFolderColorIDs();
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}
		#endregion
		#endregion
	}
}
