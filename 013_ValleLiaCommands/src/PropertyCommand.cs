/*
 * Runs as the resident property command: it follows a selection through a SelectEntity handler and
 * a list of explicit entity IDs, and feeds the entity types from whichever source applies into an
 * editable property panel. OnInitialize creates the selection handler and the ID list, and most
 * other methods use them, so it has to run before those methods. Selection changes, mode changes,
 * Restart and SetEntityID all end in ResetPropertyPanel. That method prefers the live selection
 * and otherwise falls back to the explicit IDs or to the document settings entity. A second,
 * read-only panel shows the properties of one entity picked by object snap, possibly taken from an
 * external reference database. End disposes both panels and sets them to null, so it must be the
 * last call.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// 常駐コマンドのプロパティを表示するパネルをもつコマンドです
	/// </summary>
	public partial class PropertyCommand : Command, IMainFormSelectBarValueListCreator
	{
		#region フィールド
		private PropertyPanel panel;														//常駐コマンドのプロパティを表示するパネル
		/// <summary>
		/// Fed only by SetReadOnlyProperty, and its current database may differ from the command's
		/// own Database.
		/// </summary>
		private PropertyPanel readOnlyPropertyPanel;										//オブジェクトスナップで選択したエンティティの構成要素のプロパティを表示する読み取り専用パネル
		private SelectEntity selectEntity;													//選択ハンドラ
		/// <summary>
		/// Explicit target IDs; when non-empty they take priority over the live selection in
		/// ResetPropertyPanel. The list is null until OnInitialize creates it.
		/// </summary>
		private UInt32Collection entityIDs;												//処理の対象となるエンティティID
		private EntityTypeInfos entityTypeInfos;											//エンティティタイプの情報
		private int entityTypeInfosIndex = 0;												//エンティティタイプビュー上で選択されているアイテムの位置
		private string commandArg;															//コマンド引数
		/// <summary>
		/// Null means no mask; otherwise OnSelectingEntity refuses any entity whose
		/// TargetEntityType is listed here.
		/// </summary>
		private ValleLia.Tools.StringCollection maskEntityTypes;								//選択マスクするエンティティ型名
		public bool NotUpdateSelectedItemsOfLayersPanel = false;							//選択要素レイヤパネルを更新しない
		#endregion

		#region コンストラクタ
		/// <summary>
		/// PropertyCommandのコンストラクタです
		/// </summary>
		public PropertyCommand()
		{
			// The second argument tells the two panels apart: false gives the editable panel and
			// true gives the read-only one.
			panel = new PropertyPanel(this, false);
			readOnlyPropertyPanel = new PropertyPanel(this, true);
		}
		#endregion

		#region プロパティ
		/// <summary>
		/// プロパティコマンドかどうか
		/// </summary>
		public override bool IsProperty
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// 現在選択している要素のセレクトエンティティオブジェクトです
		/// </summary>
		public SelectEntity SelectEntity
		{
			get
			{
				return selectEntity;
			}
		}

		/// <summary>
		/// プロパティパネルの有効・無効
		/// </summary>
		public bool EnabledPanel
		{
			get
			{
				return panel.Enabled;
			}
			set
			{
				panel.Enabled = value;
			}
		}

		/// <summary>
		/// パネルを取得します
		/// </summary>
		public System.Windows.Forms.Control Panel
		{
			get
			{
				return panel;
			}
		}

		/// <summary>
		/// オブジェクトスナップで選択したエンティティの構成要素のプロパティを表示する読み取り専用パネルを取得します
		/// </summary>
		public System.Windows.Forms.Control ReadOnlyPropertyPanel
		{
			get
			{
				return readOnlyPropertyPanel;
			}
		}

		/// <summary>
		/// コマンド引数
		/// </summary>
		public string CommandArg
		{
			get
			{
				return commandArg;
			}
		}

		/// <summary>
		/// エンティティタイプビュー上で選択されているアイテムの位置
		/// </summary>
		public int EntityTypeInfosIndex
		{
			get
			{
				return entityTypeInfosIndex;
			}
		}
		#endregion

		#region メソッド
		/// <summary>
		/// データベースに関連付ける
		/// </summary>
		/// <param name="document">ドキュメント</param>
		/// <param name="database">データベース</param>
		public void Initialize(ValleLia.Databases.Document document, ValleLia.Databases.Database database)
		{
			// Registers the command under the tokens "Cmd" and "Property", with no arguments,
			// selection or extra value.
			Initialize(new string[] { "Cmd", "Property" }, null, document, database, null);
		}

		/// <summary>
		/// コマンドを再開します
		/// </summary>
		/// <param name="reselect">再選択かどうか</param>
		public void Restart(bool reselect)
		{
			Application.MainForm.SetStateChanged();
			ResetSelectEntity();
			// Stop sets SelectItem to null, so the handler is registered again as the tracked item
			// before it reselects.
			SelectItem = selectEntity;

			//選択し直し
			selectEntity.ReSelect(!reselect);

			//エンティティ選択時
			SelectEntity selected = this.selectEntity;
			// Explicit IDs are dropped only when something is selected, internally or externally;
			// with an empty selection, the IDs set earlier still drive the panel.
			if (selected.Count + selected.ExternalCount > 0)
			{
				entityIDs.Clear();
			}

			//追跡の表示
			ShowTracker();

			//プロパティパネルにデータを設定する
			ResetPropertyPanel(false, ResetProperty);

			//選択要素レイヤパネルを更新
			UpdateSelectedItemsOfLayersPanel(true);

			// Turns the panel back on after Disable has switched it off.
			panel.Enabled = true;
		}

		/// <summary>
		/// コマンドを停止します
		/// </summary>
		public void Stop()
		{
			// Leaves any spuit (pick) mode and stops tracking before the tracker display is
			// cleared.
			CancelSpuit();
			SelectItem = null;

			ClearTracker();

			//インプレイス編集をキャンセル
			panel.CancelEditValue();
		}

		/// <summary>
		/// コマンドを終了します
		/// </summary>
		public void End()
		{
			// Stop calls panel.CancelEditValue, so it has to run while the panel still exists.
			Stop();

			if (panel != null)
				((IDisposable)panel).Dispose();

			// From here on, EnabledPanel, UpdateButton, EndEditValue and the other panel users
			// would dereference null.
			panel = null;
			if (readOnlyPropertyPanel != null)
				((IDisposable)readOnlyPropertyPanel).Dispose();

			readOnlyPropertyPanel = null;
		}

		/// <summary>
		/// 無効化する
		/// </summary>
		public void Disable()
		{
			panel.Enabled = false;
			// Refreshes only when neither selected entities nor explicit IDs exist, so the
			// disabled panel falls back to the document settings entity.
			if (selectEntity.Count == 0 && entityIDs.Count == 0)
				ResetPropertyPanel(false, ResetProperty);
		}

		/// <summary>
		/// OKボタンの有効・無効を更新します
		/// </summary>
		public void UpdateButton()
		{
			//OKボタンの有効・無効を更新します
			panel.UpdateButton();
		}

		/// <summary>
		/// 選択マスクの設定ダイアログを表示します
		/// </summary>
		public void SetEntityMask()
		{
			//ダイアログを表示します
			EntityTypeMaskDialog entityMaskDialog = new EntityTypeMaskDialog();
			// Pre-checks the dialog with the current mask; a null mask is passed as is.
			entityMaskDialog.SetChecked(maskEntityTypes);
			// Cancelling the dialog keeps the previous mask unchanged.
			if (Application.ModalDialog.Show(entityMaskDialog) != DialogResult.OK)
				return;

			//設定値を保存します
			maskEntityTypes = entityMaskDialog.GetChecked();
		}

		/// <summary>
		/// 選択ハンドラの機能の設定を標準にする
		/// </summary>
		public void ResetSelectEntity()
		{
			//選択モードの設定デフォルト
			selectEntity.SelectMode = SelectEntity.SelectModeFlags.Auto;

			// Turns every optional selection feature back on: external, range, group, mini bar and
			// module selection.
			selectEntity.EnabledSelectExternal = true;
			selectEntity.EnabledSelectRange = true;
			selectEntity.EnabledSelectGroup = true;
			selectEntity.EnabledMiniBar = true;
			selectEntity.EnabledSelectModule = true;

			//自動追加モードにする
			selectEntity.SetAutoAppendMode();
		}

		/// <summary>
		/// 選択エンティティをクリアします
		/// </summary>
		public void Clear()
		{
			CancelSpuit();

			//指定値を保持
			Back(true);
			// Does nothing when no explicit IDs are held; otherwise it goes through SetEntityID
			// with an empty list.
			ResetEntityID();
		}

		/// <summary>
		/// プロパティパネルのデータを設定する
		/// </summary>
		/// <param name="resetIndex">再設定するかどうか</param>
		/// <param name="resetProperty">リセットプロパティを使用するかどうか</param>
		public void ResetPropertyPanel(bool resetIndex, bool resetProperty)
		{
			// Stores the flag in the inherited ResetProperty, and the shorter overloads read it
			// back from there.
			ResetProperty = resetProperty;

			//エンティティタイプの情報
			if (entityIDs.Count == 0 && selectEntity.Count + selectEntity.ExternalCount > 0)
			{
				// Uses the selection only when no explicit IDs exist. For example, with IDs {7}
				// and three selected entities, the else branch runs and only entity 7 is listed.
				entityTypeInfos = selectEntity.GetEntityTypeInfosAndCategory(true);
			}
			//IDが指定された場合、または選択要素がない場合
			else
			{
				// Entity types built from IDs are registered with a second value of 0, unlike
				// SetReadOnlyProperty, which passes the external ID.
				entityTypeInfos = new EntityTypeInfos();

				//IDが指定されていない場合
				if (entityIDs.Count == 0)
				{
					//図面設定情報
					DocumentSettings documentSettings = FindDocumentSettingsEntity();
					// The document settings ID is written into entityIDs itself. The next call
					// therefore takes this branch again with that ID, until something clears the
					// list.
					if (documentSettings != null)
						entityIDs.Add(documentSettings.ID);
				}

				//エンティティタイプ
				foreach (uint entityID in entityIDs)
				{
					// IDs that no longer resolve to an entity are skipped silently, so the type
					// list can be empty.
					DbEntity entity = FindEntity(entityID);
					if (entity != null)
						entityTypeInfos.Add(entity.EntityType, 0);
				}
			}

			//パネルの更新
			if (resetIndex)
				panel.SetEntityTypeList(entityTypeInfos, 0);
			else
				panel.SetEntityTypeList(entityTypeInfos, -1);
		}

		/// <summary>
		/// プロパティパネルのデータを設定する
		/// </summary>
		/// <param name="resetIndex">再設定するかどうか</param>
		public void ResetPropertyPanel(bool resetIndex)
		{
			//プロパティパネルのデータを設定する
			ResetPropertyPanel(resetIndex, ResetProperty);
		}

		/// <summary>
		/// プロパティパネルのデータを設定する
		/// </summary>
		public void ResetPropertyPanel()
		{
			//プロパティパネルのデータを設定する
			ResetPropertyPanel(false, ResetProperty);
		}

		/// <summary>
		/// IDを設定します
		/// </summary>
		/// <param name="ids">IDのリスト</param>
		public void SetEntityID(UInt32Collection ids)
		{
			//追跡中でない場合
			if (SelectItem == null)
			{
				//設定値を保持
				entityIDs.Clear();
				// When nothing is being tracked there is no selection or edit to undo, so only the
				// stored IDs are replaced.
				entityIDs.AddRange(ids);
			}
			else
			{
				//選択エンティティをクリア
				selectEntity.Clear();

				//追跡表示をクリア
				ClearTracker();

				//インプレイス編集をキャンセル
				panel.CancelEditValue();

				//設定値を保持
				entityIDs.Clear();
				// While tracking, the selection is cleared first so that ResetPropertyPanel takes
				// the ID branch. If ids is empty, it then falls back to the document settings
				// entity.
				entityIDs.AddRange(ids);
			}

			//プロパティパネルのデータを設定する
			ResetPropertyPanel(false, ResetProperty);
		}

		/// <summary>
		/// IDをクリアにします
		/// </summary>
		public void ResetEntityID()
		{
			// Returning early keeps an active selection and tracker from being cleared when there
			// are no IDs to reset.
			if (entityIDs.Count == 0)
				return;
			SetEntityID(new UInt32Collection());
		}

		/// <summary>
		/// 編集を確定します
		/// </summary>
		public void EndEditValue()
		{
			panel.EndEditValue();
		}

		/// <summary>
		/// オブジェクトスナップで選択したエンティティの構成要素のプロパティを表示する
		/// </summary>
		/// <param name="externalID">外部参照ID</param>
		/// <param name="entityID">エンティティID</param>
		/// <param name="isShading">陰影図かどうか</param>
		/// <param name="isPartsInfoDisp">部材情報を表示するかどうか</param>
		public void SetReadOnlyProperty(uint externalID, uint entityID, bool isShading, bool isPartsInfoDisp)
		{
			//エンティティタイプの情報
			EntityTypeInfos tInfos = new EntityTypeInfos();
			// Looks the entity up by the pair of external ID and entity ID, so entities inside
			// external references can be shown.
			DbEntity entity = FindEntity(externalID, entityID);
			if (entity != null)
			{
				// A module member is replaced by its module base entity. GetModuleBaseEntity can
				// give null, which is why the entity is checked again below.
				if (entity.IsModule && !entity.IsModuleBase)
				{
					//モジュール要素の場合は、モジュール基本要素を取得
					entity = entity.GetModuleBaseEntity();
				}
				if (entity != null)
					tInfos.Add(entity.TargetEntityType, externalID);
			}
			// The list index is always 0, even when tInfos is empty because the entity could not
			// be found.
			readOnlyPropertyPanel.SetEntityTypeList(tInfos, 0);

			//プロパティ情報
			PropertyDataInfos propertyDataInfos = null;
			if (entity != null)
			{
				DbEntities entities = new DbEntities();
				entities.Add(entity);
				// Property data is gathered from a one-entity collection; the true flag matches
				// the read-only use.
				propertyDataInfos = GetPropertyDataInfos(entities, true);
			}

			//カレントデータベース
			if (externalID != 0)
			{
				// An external ID of 0 means the command's own database. An unknown external ID
				// also falls back to it rather than leaving the previous database set.
				ValleLia.Databases.ExternalReferenceDatabases.Item item = Database.ExternalReferenceDatabases.Find(externalID);
				if (item != null)
				{
					readOnlyPropertyPanel.CurrentDatabase = item.Database;
				}
				else
				{
					readOnlyPropertyPanel.CurrentDatabase = Database;
				}
			}
			else
			{
				readOnlyPropertyPanel.CurrentDatabase = Database;
			}

			//プロパティパネルにデータを設定する
			if (propertyDataInfos == null)
			{
				// Missing entity: the panel is given no data and is cleared.
				readOnlyPropertyPanel.SetPropertyData(null, false, null);
			}
			else
			{
				PropertyDataList tList = new PropertyDataList();
				foreach (PropertyDataInfo tInfo in propertyDataInfos)
				{
					if (tInfo != null)
					{
						PropertyInfo info = tInfo.PropertyInfo;
						// Entries without a PropertyInfo and disabled entries are never shown.
						if (info != null && !tInfo.Disabled)
						{
							if (isPartsInfoDisp)
							{
								// In parts mode only entries in category "Parts" remain. For
								// example, of three entries in "General", "Parts" and "Parts", two
								// are kept.
								if (info.CategoryID != "Parts")
									continue;
							}
							tList.Add(tInfo.PropertyInfo, tInfo.Value, true, tInfo.PropertyInfoPerEntityKey);
						}
					}
				}
				
				readOnlyPropertyPanel.SetPropertyData(tList, true, null);
			}
			//固有リンクデータの更新
			if (isShading)
			{
				// Refreshes the link data that suits the view: shading links for the shading view,
				// data links otherwise.
				readOnlyPropertyPanel.SetShadingLinkProperty();
			}
			else
			{
				readOnlyPropertyPanel.SetDataLinkProperty();
			}
		}
		/// <summary>
		/// オブジェクトスナップで選択したエンティティの構成要素のプロパティを表示する
		/// </summary>
		/// <param name="externalID">外部参照ID</param>
		/// <param name="entityID">エンティティID</param>
		/// <param name="isShading">陰影図かどうか</param>
		public void SetReadOnlyProperty(uint externalID, uint entityID, bool isShading)
		{
			// Without the parts flag, all enabled properties are shown.
			SetReadOnlyProperty(externalID, entityID, isShading, false);
		}

		/// <summary>
		/// 読み取り専用のプロパティパネルの折りたたみ状態を保存する
		/// </summary>
		/// <param name="key">保存キー</param>
		public void SaveReadOnlyPropertyPanelCollapse(string key)
		{
			readOnlyPropertyPanel.SaveReadOnlyPropertyPanelCollapse(key);
		}

		/// <summary>
		/// 読み取り専用のプロパティパネルの折りたたみ状態を読込む
		/// </summary>
		/// <param name="key">保存キー</param>
		public void LoadReadOnlyPropertyPanelCollapse(string key)
		{
			readOnlyPropertyPanel.LoadReadOnlyPropertyPanelCollapse(key);
		}

		/// <summary>
		/// 処理対象となるエンティティを取得
		/// </summary>
		/// <returns>エンティティのリスト</returns>
		public DbEntities GetTargetEntities()
		{
			DbEntities entities = new DbEntities();
			// A null or empty argument gives an empty collection, never null.
			if(commandArg == null || commandArg == "")
				return entities;

			// The argument is split on '|'. Field 0 is ignored, field 1 picks the mode and field 2
			// holds the value, and any further fields are ignored. For example, "Cmd|ID|15"
			// resolves entity 15.
			string[] value = commandArg.Split(new char[] { '|' });
			if (value.Length < 3)
				return entities;

			if (value[1] == "ID")
			{
				//エンティティID
				uint id = StringConvert.ToUInt32(value[2]);
				// An ID of 0 is treated as no entity and yields an empty collection.
				if (id != 0)
				{
					DbEntity entity = FindEntity(id);
					if (entity != null)
						entities.Add(entity);
				}
			}
			else if(value[1] == "Type")
			{
				//エンティティ型
				System.Collections.Specialized.StringCollection entityTypes = new System.Collections.Specialized.StringCollection();
				// Field 2 holds a comma-separated list of type names, for example "A,B" gives the
				// two types A and B.
				entityTypes.AddRange(value[2].Split(new char[] { ',' }));
				// Type, Category and empty-category modes all filter the current selection after
				// modules are excluded, not the whole database.
				entities = selectEntity.GetEntities().ExcludeModule(true).NarrowedDownWithEntityTypes(entityTypes);
			}
			else if (value[1] == "Category")
			{
				//エンティティ型分類
				if (string.IsNullOrEmpty(value[2]) || (value[2] == "現在の図面"))
				{
					entities = selectEntity.GetEntities().ExcludeModule(true);
				}
				else
				{
					string category = value[2];
					entities = selectEntity.GetEntities().ExcludeModule(true).NarrowedDownWithEntityTypeCategory(category);
				}
			}
			else if (value[1] == "IDs")
			{
				//エンティティIDのリスト
				uint[] ids = StringConvert.ToUInt32Array(value[2]);
				// An unparsable or empty ID list leaves the result empty, and IDs that cannot be
				// found are skipped. An unknown mode in field 1 also returns an empty collection.
				if (ids != null)
				{
					int num = ids.Length;
					if (num > 0)
					{
						for (int i = 0; i < ids.Length; i++)
						{
							uint id = ids[i];
							DbEntity entity = FindEntity(id);
							if (entity != null)
								entities.Add(entity);
						}
					}
				}
			}

			return entities;
		}
		#endregion

		#region 継承メソッド
		/// <summary>
		/// コマンドを初期化する
		/// </summary>
		/// <param name="cmd">コマンドの解析結果</param>
		/// <param name="args">コマンド引数</param>
		/// <param name="selectEntity">SelectEntity</param>
		/// <returns>コマンドを続行するかどうか</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			OperationMessage = "Ctrl＋左クリックで要素を追加選択､Shift＋左クリックで選択要素の解除。(要素選択後のShiftキーでハンドルの表示切り替え)";

			//選択ハンドラを生成
			this.selectEntity = new SelectEntity();

			//選択モードの設定
			this.selectEntity.SetAutoAppendMode();

			//対象となるエンティティのID
			entityIDs = new UInt32Collection();

			// Initialization always continues.
			return true;
		}

		/// <summary>
		/// コマンドを開始する時に呼び出されるメソッドです
		/// </summary>
		public override void OnStart()
		{
			//追跡対象を設定
			SelectItem = selectEntity;
		}

		/// <summary>
		/// コマンド実行中に、操作モード(オブジェクトスナップ・追跡)の使用状態が変更された時に発行されます
		/// </summary>
		public override void OnModeChanged()
		{
			//キャンセル
			selectEntity.Clear();

			//追跡表示をクリア
			ClearTracker();

			// Clearing the IDs as well as the selection makes the following ResetPropertyPanel
			// fall back to the document settings entity.
			entityIDs.Clear();

			//プロパティパネルにデータを設定する
			ResetPropertyPanel(false, ResetProperty);

			//図面外をクリック
			UpdateSelectedItemsOfLayersPanel(false);
		}

		/// <summary>
		/// コマンド実行中にダブルクリックされた時に発行されます
		/// </summary>
		/// <param name="drawingPanel">ドローイングパネル</param>
		/// <param name="point">座標</param>
		public override void OnDoubleClick(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			#region 図面パネルを開くのダブルクリック機能
			// A double click runs the context menu's default command, if one exists, through the
			// drawing document.
			string reference = GetDefaultCommandInContextMenu();
			if (!string.IsNullOrEmpty(reference))
				((ValleLia.Drawing.Document)Document).OnCommand(reference);
			#endregion
		}

		/// <summary>
		/// コンテキストメニューが開かれる時に呼ばれます
		/// </summary>
		/// <param name="drawingPanel">ドローイングパネル</param>
		/// <param name="point">座標</param>
		public override void OnContext(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			//要素選択モードで得た点（要素が選択された場合は、この限りではない）
			if (IsSpuiting())
				base.OnContext(drawingPanel, point);
			else
				ShowContext(drawingPanel, point);
		}

		/// <summary>
		/// 追跡要素が更新された時に発行されます
		/// </summary>
		public override void OnUpdateTracker()
		{
			//追跡の表示
			ShowTracker();

			//ちらつき防止のみの再描画
			SetRedrawRubber();
		}

		/// <summary>
		/// 干渉チェックパネルを更新　(干渉チェック画面、画像比較画面に、選択要素を反映する)
		/// </summary>
		public override void OnUpdateInterferencePanel()
		{
			// Only exact Interference instances are collected, because GetType is compared, so
			// derived types are excluded. An empty list is still passed when no interference is
			// selected.
			if (0 < InterferencePanel.InterferenceCount)
			{
				List<uint> itemIDs = new List<uint>();
				foreach (SelectedEntity selectedEntity in selectEntity.Items)
				{
					//干渉要素か確認
					if (selectedEntity.Entity.GetType() == typeof(Interference))
						itemIDs.Add(selectedEntity.Entity.ID);
				}
				//干渉チェックリストアイテムの選択
				InterferencePanel.SelectInterferenceList(itemIDs);
			}
		}

		/// <summary>
		/// マーカー一覧パネルを更新　(アンカーボルト図面のマーカー要素選択した時、マーカー一覧の該当項目を反映する)
		/// </summary>
		public override void OnUpdateMarkerPanel()
		{
			// Runs only when the marker list has items.
			if (0 < MarkerPanel.MarkerCount)
			{
				List<uint> itemIDs = new List<uint>();
				foreach (SelectedEntity selectedEntity in selectEntity.Items)
				{
					IMarker marker = selectedEntity.Entity as IMarker;
					if (marker != null && marker.IsMarkerShape)
					{
						//該当マーカーを含むリンク項目のIDを取得
						LinkageItem linkageItem = selectedEntity.Entity.GetLinkageItem("Marker");

						// Several selected markers that share one linkage item add its ID only
						// once.
						if (linkageItem != null && !itemIDs.Contains(linkageItem.ID))
							itemIDs.Add(linkageItem.ID);
					}
				}
				// Unlike the interference panel, the marker list is left untouched when no marker
				// is selected.
				if (itemIDs.Count > 0)
				{
					//個別線番選択
					MarkerPanel.SelectList(itemIDs);

				}
			}
		}

		/// <summary>
		/// 要素の選択を行った時のイベントメソッド
		/// </summary>
		/// <param name="entity">選択要素</param>
		/// <returns>続行かどうか</returns>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			// The check matches by prefix, so every type name starting with this string follows
			// the application setting and skips the selection mask.
			string tTypeAreaBaseLine = "Architecture.ArchiBaseLine";

			if(entity.EntityType.StartsWith(tTypeAreaBaseLine))
				return Application.SelectEntitySettings.SelectArchiBaseLine;

			//「選択マスク」を使用する場合
			if (maskEntityTypes == null)
				return true;
			// Rejects the entity when its target type is masked.
			return !maskEntityTypes.Contains(entity.TargetEntityType);
		}

		/// <summary>
		/// 要素の選択が変更された時のイベントメソッド
		/// </summary>
		public override void OnSelectChangedEntity()
		{
			//表示しているエンティティが変わったので、メインフォームに状態変化を通知
			Application.MainForm.SetStateChanged();

			//プロパティパネルにデータを設定する
			entityIDs.Clear();
			// IDs are cleared so the new selection drives the panel, and true resets the type list
			// index to 0.
			ResetPropertyPanel(true, ResetProperty);

			//選択要素レイヤパネルを更新
			UpdateSelectedItemsOfLayersPanel(true);

			// エンティティ一覧を更新
			UpdateSelectedItemsOfEntityTreePanelAndSmokeExhaustAreaSettingPanel();

			//検索パネルを更新
			UpdateSelectedItemsOfSearchPanel();

			//「開発」メニュー必要分
			if(Application.get_Debug("[開発.DumpDatabase]パネルの表示"))
			{
				// The dump panel runs only under its debug switch and is skipped if no such panel
				// exists.
				DumpDatabasePanel dumpPanel = get_DebugPanel("DumpDatabase") as DumpDatabasePanel;
				if (dumpPanel != null)
				{
					dumpPanel.SelectEntities(selectEntity.GetEntityIDs(), true);
				}
			}

			//開発者のみ：試験パネルにデータを設定する
			if (Application.get_Debug("[開発.SupportSelectionTable]パネルの表示"))
			{
				// Also a debug-only step, which passes the selected entities to the
				// support-selection test panel.
				UpdateSupportSelectionTablePanel(selectEntity.GetEntities());
			}
		}

		/// <summary>
		/// 追跡のパラメータが変更された時に発行されます
		/// </summary>
		public override void OnChangedTrackerParam()
		{
			//追跡の表示
			ShowTracker();

			//ちらつき防止のみの再描画
			SetRedrawRubber();

			//陰影図の視線参照を更新・再描画する
			//ShadingDocumentがnullでないときのみ処理する
			if (ShadingDocument != null && ShadingDocument.ShadingPanel != null && ShadingDocument.ShadingPanel.SelectMode)
			{
				// Redraws the shading view only when the shading document and its panel both exist
				// and the panel is in select mode.
				ShadingDocument.ShadingPanel.InvalidateAndRedraw(true);
			}
		}

		/// <summary>
		/// 図面空白部分をクリックした時に発行されます
		/// </summary>
		public override void OnBlankClicked()
		{
			//選択要素レイヤパネルを更新
			UpdateSelectedItemsOfLayersPanel(false);
		}

		/// <summary>
		/// カレントレイアウトが変更された時に発行されます
		/// </summary>
		public override void OnCurrentLayoutChanged()
		{
			//プロパティパネルのデータを設定する
			if (panel.IsShowDrawingInfoTarget())
				ResetPropertyPanel(false, ResetProperty);
		}
		#endregion
	}
}
