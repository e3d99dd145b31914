#if VIEWER
#else
#if IMWALKER
#else
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Tools.MatchingExpressions;


namespace ValleLia.Tools
{
	/// <summary>
	/// ツリービューの区分設定
	/// </summary>
	public class EntityTreeSetting
	{
		/// <summary>
		/// バージョン
		/// </summary>
		/// <remarks>
		/// 2 5-1-5
		/// 3 5-1-5
		/// 4 5-1-6
		/// 5 5-2-1
		/// 6 5-8-2
		/// 7 7-0-5
		/// </remarks>
		private const int version = 7;


		/// <summary>
		/// 項目
		/// </summary>
		private List<EntityTreeItem> items;
		/// <summary>
		/// フォルダーに設定された集計条件のキー(項目の列のパラメータキー)
		/// </summary>
		private List<string> paramKeys;
		/// <summary>
		/// フォルダーに設定された集計条件のキー(項目の列のパラメータキー)
		/// </summary>
		private List<string> sumParamIDs;
		/// <summary>
		/// 集計に使用するパラメーターのキー
		/// </summary>
		private string selectedSumParamID;
		/// <summary>
		/// 不表示にするフロアの名前
		/// </summary>
		private StringCollection disableFloor;
		/// <summary>
		/// 不表示にするレイヤの名前
		/// </summary>
		private StringCollection disableLayer;
		/// <summary>
		/// 不表示にする要素のディレクトリー名
		/// </summary>
		private StringCollection disableEntity;
		/// <summary>
		/// 非ビュー表示を設定するか？
		/// </summary>
		private bool includePrivateViewportEntity;

		/// <summary>
		/// 外部参照として表示するか？
		/// </summary>
		private bool isExternal;

		/// <summary>
		/// 色を設定するフォルダー
		/// </summary>
		private Dictionary<string, uint> folderColorSettings;

		/// <summary>
		/// 表示を省略するツリーの場所
		/// </summary>
		private StringCollection collapseTreeNode;

		/// <summary>
		/// 項目の幅 key:ParamKey value:width
		/// </summary>
		private Dictionary<string, uint> columnWidths;

		/// <summary>
		/// ODA専用：Zoneを取得するための色のインデックス
		/// </summary>
		private uint indexOfZoneColor;


		//非保存データ
		/// <summary>
		/// 外部参照ID
		/// </summary>
		private uint externalID = 0;
		/// <summary>
		/// 外部参照ファイルパス
		/// </summary>
		private string externalFileName = null;
		/// <summary>
		/// 外部図面種別名
		/// </summary>
		private string externalKindName = null;



		#region 構築
		/// <summary>
		/// 新しいインスタンスを作成する
		/// </summary>
		/// <param name="newClear">true:何もしないクリア／false:初期値を設定する</param>
		public EntityTreeSetting(bool newClear)
		{
			items = new List<EntityTreeItem>();
			paramKeys = new List<string>();
			sumParamIDs = new List<string>();
			selectedSumParamID = string.Empty;
			columnWidths = new Dictionary<string, uint>();
			disableFloor = new StringCollection();
			disableLayer = new StringCollection();
			disableEntity = new StringCollection();
			includePrivateViewportEntity = false;
			isExternal = true;
			folderColorSettings = new Dictionary<string, uint>();
			collapseTreeNode = new StringCollection();
			indexOfZoneColor = 0;

			if (!newClear)
			{
				DefaultSet();
			}
		}
		/// <summary>
		/// 新しいインスタンスを作成する
		/// </summary>
		public EntityTreeSetting()
		{
			items = new List<EntityTreeItem>();
			paramKeys = new List<string>();
			sumParamIDs = new List<string>();
			selectedSumParamID = string.Empty;
			columnWidths = new Dictionary<string, uint>();
			disableFloor = new StringCollection();
			disableLayer = new StringCollection();
			disableEntity = new StringCollection();
			includePrivateViewportEntity = false;
			isExternal = true;
			folderColorSettings = new Dictionary<string, uint>();
			collapseTreeNode = new StringCollection();
			indexOfZoneColor = 0;
			DefaultSet();
		}
		#endregion 構築

		#region プロパティ
		/// <summary>
		/// 項目
		/// </summary>
		public List<EntityTreeItem> List
		{
			get
			{
				return items;
			}
			set
			{
				items = value;
			}
		}
		/// <summary>
		/// インデクサ
		/// </summary>
		/// <param name="index">添え字</param>
		/// <returns>インデックスの位置にあるツリーの項目</returns>
		/// <remarks>
		/// <list type="bullet">
		/// <item>値取得時にインデックスが範囲外の場合はNullが戻る</item>
		/// <item>値設定時にインデックスが範囲外の場合は何もしない</item>
		/// </list>
		/// </remarks>
		public EntityTreeItem this[int index]
		{
			get
			{
				if ((index >= 0) && (index < items.Count))
				{
					return items[index];
				}
				return null;
			}
			set
			{
				if ((index >= 0) && (index < items.Count))
				{
					items[index] = value;
				}
			}
		}
		/// <summary>
		/// 項目の個数
		/// </summary>
		public int Count
		{
			get
			{
				return items.Count;
			}
		}
		/// <summary>
		/// 不表示にするフロアの名前
		/// </summary>
		public StringCollection DisableFloor
		{
			get
			{
				return this.disableFloor;
			}
			set
			{
				this.disableFloor = value;
			}
		}
		/// <summary>
		/// 不表示にするレイヤの名前
		/// </summary>
		public StringCollection DisableLayer
		{
			get
			{
				return this.disableLayer;
			}
			set
			{
				this.disableLayer = value;
			}
		}
		/// <summary>
		/// 不表示にする要素のディレクトリー名
		/// </summary>
		public StringCollection DisableEntity
		{
			get
			{
				return this.disableEntity;
			}
			set
			{
				this.disableEntity = value;
			}
		}
		/// <summary>
		/// 非ビュー表示を設定するか？
		/// </summary>
		public bool IncludePrivateViewportEntity
		{
			get
			{
				return this.includePrivateViewportEntity;
			}
			set
			{
				this.includePrivateViewportEntity = value;
			}
		}

		/// <summary>
		/// 外部参照として表示するか？
		/// </summary>
		public bool IsExternal
		{
			get
			{
				return this.isExternal;
			}
			set
			{
				this.isExternal = value;
			}
		}

		/// <summary>
		/// 手動リスト作成するか？
		/// </summary>
		public bool IsManual
		{
			get
			{
				return ((this.items.Count >= 1) && string.IsNullOrEmpty(this.items[0].ParamKey));
			}
		}

		/// <summary>
		/// 色を設定するフォルダー
		/// </summary>
		public Dictionary<string, uint> FolderColorSettings
		{
			get
			{
				return this.folderColorSettings;
			}
		}

		/// <summary>
		/// 表示を省略するツリーの場所
		/// </summary>
		public StringCollection CollapseTreeNode
		{
			get
			{
				return this.collapseTreeNode;
			}
			set
			{
				this.collapseTreeNode = value;
			}
		}

		/// <summary>
		/// フォルダーに設定された集計条件のキー(項目の列のパラメータキー)
		/// </summary>
		public List<string> ParamKeys
		{
			get
			{
				return this.paramKeys;
			}
		}

		/// <summary>
		/// 項目の幅 key:ParamKey value:width
		/// </summary>
		public Dictionary<string, uint> ColumnWidths
		{
			get
			{
				return this.columnWidths;
			}
			set
			{
				this.columnWidths = value;
			}
		}

		/// <summary>
		/// ODA専用：Zoneを取得するための色のインデックス
		/// </summary>
		public uint IndexOfZoneColor
		{
			get
			{
				return this.indexOfZoneColor;
			}
			set
			{
				this.indexOfZoneColor = value;
			}
		}
		/// <summary>
		/// 外部参照IDを取得/設定します
		/// </summary>
		public uint ExternalID
		{
			get
			{
				return this.externalID;
			}
			set
			{
				this.externalID = value;
			}
		}
		/// <summary>
		/// 外部参照ファイルパスを取得/設定します
		/// </summary>
		public string ExternalFileName
		{
			get
			{
				return this.externalFileName;
			}
			set
			{
				this.externalFileName = value;
			}
		}
		/// <summary>
		/// 外部参照図面種別名を取得/設定します
		/// </summary>
		public string ExternalKindName
		{
			get
			{
				return this.externalKindName;
			}
			set
			{
				this.externalKindName = value;
			}
		}

		/// <summary>
		/// 配管経路の回路種別が含まれているか
		/// </summary>
		public bool IsExistenceCircuitType
		{
			get
			{
				foreach (EntityTreeItem item in this.items)
				{
					if (item.IsCircuitTypeParamKey())
					{
						return true;
					}
				}

				foreach (string paramKey in this.paramKeys)
				{
					string propertyNameOrKey = paramKey;
					int index = propertyNameOrKey.IndexOf(".");
					if (index >= 0)
					{
						propertyNameOrKey = propertyNameOrKey.Substring(index + 1);
					}
					if (EntityTreeItem.IsCircuitTypeParamKey(propertyNameOrKey))
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// フォルダーに設定された集計条件のキー(項目の列のパラメータキー)
		/// </summary>
		public List<string> SumParamIDs
		{
			get
			{
				return this.sumParamIDs;
			}
		}

		/// <summary>
		/// 集計に使用するパラメーターのキー
		/// </summary>
		public String SelectedSumParamID
		{
			get
			{
				return this.selectedSumParamID;
			}
			set
			{
				this.selectedSumParamID = value;
			}
		}
		#endregion プロパティ

		#region メソッド

#region 読み書き

		/// <summary>
		/// デフォルトの設定を行う
		/// </summary>
		private void DefaultSet()
		{
			paramKeys.Add("Parts.PartsCode");
			paramKeys.Add("Common.Appellation");

			disableEntity.AddRange(DefaultArray());
		}
		/// <summary>
		/// 複製を生成する
		/// </summary>
		/// <returns>設定の複製</returns>
		public EntityTreeSetting Clone()
		{
			EntityTreeSetting newSetting = new EntityTreeSetting(true);
			foreach (EntityTreeItem item in this.items)
			{
				newSetting.items.Add(item.Clone());
			}
			foreach (string paramKey in this.paramKeys)
			{
				newSetting.paramKeys.Add(paramKey);
			}
			foreach (string paramKey in this.sumParamIDs)
			{
				newSetting.sumParamIDs.Add(paramKey);
			}
			newSetting.selectedSumParamID = this.selectedSumParamID;
			newSetting.disableFloor = this.disableFloor.Clone();
			newSetting.disableLayer = this.disableLayer.Clone();
			newSetting.disableEntity = this.disableEntity.Clone();
			newSetting.includePrivateViewportEntity = this.includePrivateViewportEntity;
			newSetting.isExternal = this.isExternal;
			foreach (var key in this.folderColorSettings.Keys)
			{
				newSetting.folderColorSettings[key] = this.folderColorSettings[key];
			}
			newSetting.collapseTreeNode = this.collapseTreeNode.Clone();
			foreach (var key in this.columnWidths.Keys)
			{
				newSetting.columnWidths[key] = this.columnWidths[key];
			}
			newSetting.indexOfZoneColor = this.indexOfZoneColor;
			newSetting.externalID = this.externalID;
			return newSetting;
		}


		/// <summary>
		/// 設定を保存する
		/// </summary>
		/// <param name="databaseSettings">保存先</param>
		/// <param name="strKey">保存に使用するキー名</param>
		/// <param name="isFileSave">別名保存の場合はtrue</param>
		/// <param name="layerDictionary">レイヤ情報でファイル外部参照では不変なレイヤIDキーと外部参照で指定された可変なレイヤIDキーのディクショナリ</param>
		public void Save(SettingsProvider databaseSettings, string strKey, bool isFileSave, EntityKeyDictionary<string> layerDictionary)
		{
			string wStrKey = null;
			databaseSettings.SetValue(strKey + "Version", version);
			databaseSettings.SetValue<int>(strKey + "ListCount", this.items.Count);
			for (int i = 0 ; i < this.items.Count ; i++)
			{
				string key = strKey + i.ToString() + ".";
				databaseSettings.SetValue(key + "TreeText", this[i].TreeText);
				databaseSettings.SetValue(key + "ParamKey", this[i].ParamKey);
				if (this[i].Filter != null)
				{
					databaseSettings.SetValue(key + "Filter", this[i].Filter.ToString());
				}
				databaseSettings.SetValue(key + "ShowAll", this[i].ShowAll);
				databaseSettings.SetValue(key + "HideUnset", this[i].HideUnset);
				databaseSettings.SetValue(key + "HideUnsupported", this[i].HideUnsupported);
				if (!isFileSave)
				{
					int j = 0;
					foreach (uint sheetID in this[i].IDs.Keys)
					{
						string s = sheetID.ToString();
						foreach (uint id in this[i].IDs[sheetID])
						{
							s += ("," + id.ToString());
						}
						databaseSettings.SetValue(key + "IDs" + j.ToString(), s);
						j++;
					}
					databaseSettings.SetValue(key + "IDsCount", j.ToString());
				}
			}
			databaseSettings.SetValue<int>(strKey + "ParamKeysCount", this.paramKeys.Count);
			for (int i = 0 ; i < paramKeys.Count ; i++)
			{
				string key = strKey + i.ToString() + ".";
				databaseSettings.SetValue(key + "ParamKeys", paramKeys[i]);
				if (columnWidths.ContainsKey(paramKeys[i]))
				{
					databaseSettings.SetValue(key + "ColumnWidth", columnWidths[paramKeys[i]]);
				}
				else
				{
					string s = "0";
					databaseSettings.SetValue(key + "ColumnWidth", s);
				}
			}
			for (int i = 0 ; i < sumParamIDs.Count ; i++)
			{
				string key = strKey + i.ToString() + ".";
				databaseSettings.SetValue(key + "SumParamID", sumParamIDs[i]);
			}
			databaseSettings.SetValue(strKey + "SelectedSumParamID", this.selectedSumParamID);
			string[] entitiesArray = this.disableEntity.ToArray();
			databaseSettings.SetValue<int>(strKey + "DisableEntityCount", entitiesArray.Length);
			for (int i = 0 ; i < entitiesArray.Length ; i++)
			{
				string key = strKey + i.ToString() + ".";
				string entityName = entitiesArray[i];
				databaseSettings.SetValue(key + "DisableEntity", entityName);
			}
			string[] floorsArray = this.disableFloor.ToArray();
			databaseSettings.SetValue<int>(strKey + "DisableFloorCount", floorsArray.Length);
			for (int i = 0 ; i < floorsArray.Length ; i++)
			{
				string key = strKey + i.ToString() + ".";
				string floorName = floorsArray[i];
				databaseSettings.SetValue(key + "DisableFloor", floorName);
			}
			string[] layersArray = this.disableLayer.ToArray();
			databaseSettings.SetValue<int>(strKey + "DisableLayerCount", layersArray.Length);
			for (int i = 0 ; i < layersArray.Length ; i++)
			{
				string key = strKey + i.ToString() + ".";
				string layerIDKey = layersArray[i];
				databaseSettings.SetValue(key + "DisableLayer", layerIDKey);
				if (layerDictionary != null)
				{
					string[] splits = layersArray[i].Split('.');
					if (splits.Length == 2)
					{
						uint externalID = Math.StringConvert.ToUInt32(splits[0]);
						uint entityID = Math.StringConvert.ToUInt32(splits[1]);
						string layerName = null;
						if (layerDictionary.TryGetValue(externalID, entityID, out layerName))
						{
							databaseSettings.SetValue(key + "DisableLayerName", layerName);
						}
					}
				}
			}

			bool wBool = this.includePrivateViewportEntity;
			databaseSettings.SetValue<bool>(strKey + "IncludePrivateViewportEntity", wBool);
			wBool = this.isExternal;
			databaseSettings.SetValue<bool>(strKey + "IsExternal", wBool);
			uint wUInt = indexOfZoneColor;
			databaseSettings.SetValue<uint>(strKey + "IndexOfZoneColor", wUInt);
			databaseSettings.SetValue(strKey + "FolderColorCount", folderColorSettings.Count);
			int index = 0;
			foreach (string path in folderColorSettings.Keys)
			{
				wStrKey = strKey + index.ToString() + ".";
				databaseSettings.SetValue(wStrKey + "FolderColorPath", path);
				wUInt = folderColorSettings[path];
				databaseSettings.SetValue(wStrKey + "FolderColorData", wUInt);
				index++;
			}
			if (!isFileSave)
			{
				string[] collapseTreeNodeArray = this.collapseTreeNode.ToArray();
				databaseSettings.SetValue<int>(strKey + "CollapseTreeNodeCount", collapseTreeNodeArray.Length);
				for (int i = 0 ; i < collapseTreeNodeArray.Length ; i++)
				{
					string key = strKey + i.ToString() + ".";
					string path = collapseTreeNodeArray[i];
					databaseSettings.SetValue(key + "CollapseTreeNode", path);
				}
			}
		}
		/// <summary>
		/// 設定を読み込む
		/// </summary>
		/// <param name="databaseSettings">保存先</param>
		/// <param name="list">項目</param>
		/// <param name="strKey">保存先のキー名</param>
		/// <param name="settingsEexternalID">
		/// 新規図面もしくは旧バージョンの設定登録時の外部参照ID
		/// (IDが0の場合に本値を使用する)
		/// (0:保存済みのIDがそのまま有効)
		/// </param>
		/// <param name="layerLookup">レイヤ情報でレイヤ名キーで外部参照を含まない構成要素IDキーのディクショナリ</param>
		public void Load(SettingsProvider databaseSettings, ValueList list, string strKey, uint settingsEexternalID, Lookup<string, EntityKey> layerLookup)
		{
			int version = 1;
			databaseSettings.GetValue(strKey + "Version", ref version);
			int nAllocCount = 0;
			databaseSettings.GetValue(strKey + "ListCount", ref nAllocCount);
			for (int j = 0 ; j < nAllocCount ; j++)
			{
				string key = strKey + j.ToString() + ".";
				EntityTreeItem item = new EntityTreeItem();
				string buf = "";
				databaseSettings.GetValue(key + "TreeText", ref buf);
				item.TreeText = buf;
				buf = "";
				databaseSettings.GetValue(key + "ParamKey", ref buf);
				item.ParamKey = buf;
				buf = "";
				databaseSettings.GetValue(key + "Filter", ref buf);
				string filterText = buf;
				if (!String.IsNullOrEmpty(filterText))
				{
					item.Filter = MatchingExpression.Parse(filterText);
				}
				bool showAll = false;
				databaseSettings.GetValue(key + "ShowAll", ref showAll);
				item.ShowAll = showAll;
				bool hideUnset = false;
				databaseSettings.GetValue(key + "HideUnset", ref hideUnset);
				item.HideUnset = hideUnset;
				bool hideUnsupported = false;
				databaseSettings.GetValue(key + "HideUnsupported", ref hideUnsupported);
				item.HideUnsupported = hideUnsupported;
				int iDsCount = 0;
				databaseSettings.GetValue(key + "IDsCount", ref iDsCount);
				for (int k = 0 ; k < iDsCount ; k++)
				{
					string s = "";
					databaseSettings.GetValue(key + "IDs" + k.ToString(), ref s);
					string[] sArray = s.Split(',');
					if ((sArray != null) && (sArray.Length > 0))
					{
						uint sheetID = Math.StringConvert.ToUInt32(sArray[0]);
						if (settingsEexternalID != 0)
						{
							if (sheetID != 0)
							{
								continue;
							}
							else
							{
								sheetID = settingsEexternalID;
							}
						}
						List<uint> idList = new List<uint>();
						for (int i = 1 ; i < sArray.Length ; i++)
						{
							uint id = Math.StringConvert.ToUInt32(sArray[i]);
							idList.Add(id);
						}
						item.IDs.Add(sheetID, idList);
					}
				}
				items.Add(item);
			}

			// 配置項目
			int nParamKeyCount = 0;
			databaseSettings.GetValue(strKey + "ParamKeysCount", ref nParamKeyCount);
			for (int j = 0 ; j < nParamKeyCount ; j++)
			{
				string key = strKey + j.ToString() + ".";
				string buf = "";
				databaseSettings.GetValue(key + "ParamKeys", ref buf);
				string s = buf;
				if (!string.IsNullOrEmpty(s))
				{
					paramKeys.Add(s);

					uint wColumnWidth = uint.MaxValue;
					databaseSettings.GetValue(key + "ColumnWidth", ref wColumnWidth);
					if (wColumnWidth != uint.MaxValue)
					{
						columnWidths.Add(s, wColumnWidth);
					}
				}
			}

			for (int j = 0 ; j < nParamKeyCount ; j++)
			{
				string key = strKey + j.ToString() + ".";
				string buf = "";
				databaseSettings.GetValue(key + "SumParamID", ref buf);
				string s = buf;
				if (!string.IsNullOrEmpty(s))
				{
					sumParamIDs.Add(s);
				}
			}
			string buf2 = "";
			databaseSettings.GetValue(strKey + "SelectedSumParamID", ref buf2);
			selectedSumParamID = buf2;

			int nDisableEntityCount = 0;
			databaseSettings.GetValue(strKey + "DisableEntityCount", ref nDisableEntityCount);
			List<string> entityList = new List<string>();
			for (int j = 0 ; j < nDisableEntityCount ; j++)
			{
				string key = strKey + j.ToString() + ".";
				string buf1 = "";
				databaseSettings.GetValue(key + "DisableEntity", ref buf1);
				string s = buf1;
				if (!string.IsNullOrEmpty(s))
				{
					entityList.Add(s);
				}
			}
			this.disableEntity.AddRange(entityList.ToArray());

			int nDisableFloorCount = 0;
			databaseSettings.GetValue(strKey + "DisableFloorCount", ref nDisableFloorCount);
			List<string> floorList = new List<string>();
			for (int j = 0 ; j < nDisableFloorCount ; j++)
			{
				string key = strKey + j.ToString() + ".";
				string buf1 = "";
				databaseSettings.GetValue(key + "DisableFloor", ref buf1);
				string s = buf1;
				if (!string.IsNullOrEmpty(s))
				{
					floorList.Add(s);
				}
			}
			this.disableFloor.AddRange(floorList.ToArray());

			int nDisableLayerCount = 0;
			databaseSettings.GetValue(strKey + "DisableLayerCount", ref nDisableLayerCount);
			List<string> listAdd = new List<string>();
			for (int j = 0 ; j < nDisableLayerCount ; j++)
			{
				// キー
				string key = strKey + j.ToString() + ".";

				// レイヤ名で保存されていた場合
				if (layerLookup != null)
				{
					string bufName = "";
					databaseSettings.GetValue(key + "DisableLayerName", ref bufName);
					string wName = bufName;
					if (!string.IsNullOrEmpty(wName))
					{
						IReadOnlyList<EntityKey> layerKeys = null;
						if (layerLookup.TryGetValues(wName, ref layerKeys))
						{
							foreach (var key3 in layerKeys)
							{
								listAdd.Add(key3.ExternalID + "." + key3.EntityID);
							}
						}
						continue;
					}
				}

				// 旧式の形式だった場合
				{
					string buf1 = "";
					databaseSettings.GetValue(key + "DisableLayer", ref buf1);
					string layerIDKey = buf1;
					if (!string.IsNullOrEmpty(layerIDKey))
					{
						// 自身の図面専用設定の場合の補正
						if (settingsEexternalID != 0)
						{
							string[] splits = layerIDKey.Split('.');
							if (splits.Length == 2)
							{
								if (Math.StringConvert.ToUInt32(splits[0]) == 0)
								{
									layerIDKey = settingsEexternalID + "." + splits[1];
								}
								else
								{
									continue;
								}
							}
						}

						listAdd.Add(layerIDKey);
					}
				}
			}
			this.disableLayer.AddRange(listAdd.ToArray());

			bool includePrivate = false;
			databaseSettings.GetValue(strKey + "IncludePrivateViewportEntity", ref includePrivate);
			this.includePrivateViewportEntity = includePrivate;
			bool buf5 = true;
			databaseSettings.GetValue(strKey + "IsExternal", ref buf5);
			this.isExternal = buf5;
			uint wUInt = 0;
			databaseSettings.GetValue(strKey + "IndexOfZoneColor", ref wUInt);
			this.indexOfZoneColor = wUInt;
			int wFolderColorCount = 0;
			databaseSettings.GetValue(strKey + "FolderColorCount", ref wFolderColorCount);
			for (int i = 0 ; i < wFolderColorCount ; i++)
			{
				string wStrKey = strKey + i.ToString() + ".";
				string path = "";
				databaseSettings.GetValue(wStrKey + "FolderColorPath", ref path);
				uint colorCode = 0;
				databaseSettings.GetValue(wStrKey + "FolderColorData", ref colorCode);
				folderColorSettings[path] = colorCode;
			}
			int collapseTreeNodeCount = 0;
			databaseSettings.GetValue(strKey + "CollapseTreeNodeCount", ref collapseTreeNodeCount);
			List<string> tmpCollapseTreeNodeList = new List<string>();
			for (int j = 0 ; j < collapseTreeNodeCount ; j++)
			{
				string key = strKey + j.ToString() + ".";
				string buf0 = "";
				databaseSettings.GetValue(key + "CollapseTreeNode", ref buf0);
				string s = buf0;
				if (!string.IsNullOrEmpty(s))
				{
					tmpCollapseTreeNodeList.Add(s);
				}
			}
			this.collapseTreeNode.AddRange(tmpCollapseTreeNodeList.ToArray());


			if (!IsManual && (Count != 0) && (list != null))
			{
				for (int i = 0 ; i < Count ; i++)
				{
					EntityTreeItem item = items[i];
					if (item != null)
					{
						string name = list.get_NameOfValue(item.ParamKey);
						if (!string.IsNullOrEmpty(name))
						{
							for (int j = 0 ; j < Count ; j++)
							{
								string[] names = item.TreeText.Split('|');
								if (names != null)
								{
									int upper = names.Length;
									if ((upper > 0) && (upper > i))
									{
										names[i] = name;
										item.TreeText = (names[0]);
										for (int k = 1 ; k < names.Length ; k++)
										{
											item.TreeText += ("|" + names[k]);
										}
									}
								}
							}
						}
					}
				}
			}

				if (version <= 1)
				{
					// 4ビットコードで非表示の場合の設定で廃止した機器を除く
					ConvertDisableEntity();
				}
				if (version <= 2)
				{
					// 4ビットコードで非表示の場合の設定で新規追加のレイヤを除く
					ConvertDisableEntity2021();
				}
				if (version <= 3)
				{
					// リンク部屋対策で追加した旧キーを部屋の存在しないキーに変更
					ConvertInvalidRoomKey();
				}
				if (version <= 4)
				{
					// 2024対応でParamKeyがセットされていた場合位置・区画・Z座標は置換が必要
					ConvertParamKeyTo2024();
				}
				if (version <= 5)
				{
					// 2025対応の非表示要素
					ConvertDisableEntity2025();
				}
				if (version <= 6)
				{
					// 2026対応でParamKeyの重複ラベルリスト不正対応
					ConvertParamKeyTo2026();
				}
		}

		/// <summary>
		/// 項目を追加する
		/// </summary>
		/// <param name="treeText">ツリーに表示するテキスト</param>
		/// <param name="paramKey">パラメータのキー</param>
		public void Add(string treeText, string paramKey)
		{
			EntityTreeItem item = new EntityTreeItem(treeText, paramKey);
			items.Add(item);
		}
		/// <summary>
		/// 項目を追加する
		/// </summary>
		/// <param name="item">項目</param>
		public void Add(EntityTreeItem item)
		{
			items.Add(item);
		}
		/// <summary>
		/// 全ての項目を削除する
		/// </summary>
		public void Clear()
		{
			items.Clear();
		}

		/// <summary>
		/// テキストが含まれているか
		/// </summary>
		/// <param name="treeText">テキスト</param>
		/// <returns>true:含まれる／false:含まれない</returns>
		public bool Contains(string treeText)
		{
			foreach (EntityTreeItem item in this.items)
			{
				if (item.TreeText == treeText)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 色を設定する
		/// </summary>
		/// <param name="path">フォルダーパス</param>
		/// <param name="color">色</param>
		public void SetColor(String path, uint color)
		{
			folderColorSettings[path] = color;
		}

		/// <summary>
		/// 指定された色が存在するか？
		/// </summary>
		/// <param name="path">フォルダーパス</param>
		/// <param name="color">指定された色</param>
		/// <returns>true:存在する/false:存在しない</returns>
		public bool GetColor(String path, ref uint color)
		{
			return folderColorSettings.TryGetValue(path, out color);
		}

		/// <summary>
		/// フォルダー情報から色情報を削除する
		/// </summary>
		/// <param name="paths">フォルダーパスの一覧</param>
		public void RemoveFolderColors(StringCollection paths)
		{
			if (paths == null || paths.Count == 0)
			{
				return;
			}
			StringCollection wKeys = new StringCollection();
			foreach (string key in this.folderColorSettings.Keys)
			{
				if (!paths.Contains(key))
				{
					wKeys.Add(key);
				}
			}
			foreach (string wKey in wKeys)
			{
				this.folderColorSettings.Remove(wKey);
			}
		}
		/// <summary>
		/// パラメーターの配列を払い出す
		/// </summary>
		/// <returns>パラメーター配列</returns>
		public string[] GetTreeParams()
		{
			List<string> paramList = new List<string>();
			for (int i = 0 ; i < Count ; i++)
			{
				paramList.AddRange(this[i].GetParamKeys());
			}
			return paramList.ToArray();
		}

		/// <summary>
		/// フィルターの配列を払い出す
		/// </summary>
		/// <returns>フィルター配列</returns>
		public MatchingExpression[] GetTreeFilters()
		{
			List<MatchingExpression> filters = new List<MatchingExpression>();
			for (int i = 0 ; i < Count ; i++)
			{
				string[] paramKeys = this[i].GetParamKeys();
				for (int j = 0 ; j < paramKeys.Length ; j++)
				{
					filters.Add(this[i].Filter);
				}
			}
			return filters.ToArray();
		}


		/// <summary>
		/// ツリー展開のリストをクリアする
		/// </summary>
		public void ClearCollapseTreeNode()
		{
			this.collapseTreeNode.Clear();
		}

		/// <summary>
		/// ツリー展開の追加
		/// </summary>
		/// <param name="path">パス</param>
		public void AddCollapseTreeNode(string path)
		{
			if (!this.collapseTreeNode.Contains(path))
			{
				this.collapseTreeNode.Add(path);
			}
		}

		/// <summary>
		/// 対象のパスは表示を省略すべきか
		/// </summary>
		/// <param name="path">パス</param>
		/// <returns>true:省略する/false:省略しない</returns>
		public bool IsCollapseTreeNode(string path)
		{
			return (this.collapseTreeNode.Contains(path));
		}
#endregion

#region 設定修正

		/// <summary>
		/// 廃止機器を非表示要素から除く
		/// </summary>
		public void ConvertDisableEntity()
		{
			if ((this.disableEntity == null) || (this.disableEntity.Count == 0))
			{
				return;
			}

			if (this.disableEntity.Contains("機器・器具.支持金物") && !this.disableEntity.Contains("機器・器具.Uボルト"))
			{
				this.disableEntity.Add("機器・器具.Uボルト");
			}

			if (this.disableEntity.Contains("鋼材.ブラケット")
				&& this.disableEntity.Contains("鋼材.竪管支持金具")
				&& this.disableEntity.Contains("鋼材.支持金具")
				&& this.disableEntity.Contains("鋼材.吊り金具")
				&& !this.disableEntity.Contains("鋼材.支持鋼材"))
			{
				this.disableEntity.Add("鋼材.支持鋼材");
			}

			if (this.disableEntity.Contains("鋼材.ガセットプレート")
				&& this.disableEntity.Contains("鋼材.リブプレート(四角)")
				&& this.disableEntity.Contains("鋼材.リブプレート(三角)")
				&& !this.disableEntity.Contains("鋼材.プレート"))
			{
				this.disableEntity.Add("鋼材.プレート");
			}

			this.disableEntity.Remove("鋼材.ブラケット");
			this.disableEntity.Remove("鋼材.竪管支持金具");
			this.disableEntity.Remove("鋼材.支持金具");
			this.disableEntity.Remove("鋼材.吊り金具");
			this.disableEntity.Remove("鋼材.ガセットプレート");
			this.disableEntity.Remove("鋼材.リブプレート(四角)");
			this.disableEntity.Remove("鋼材.リブプレート(三角)");
		}

		/// <summary>
		/// 4ビットコードで非表示の場合の設定で新規追加のレイヤを除く
		/// </summary>
		public void ConvertDisableEntity2021()
		{
			if (this.disableEntity == null)
			{
				return;
			}

			if (!this.disableEntity.Contains("建築.防火区画"))
			{
				this.disableEntity.Add("建築.防火区画");
			}

			if (this.disableEntity.Contains("ダクト.消音エルボ") && !this.disableEntity.Contains("ダクト.消音器"))
			{
				this.disableEntity.Add("ダクト.消音器");
			}
		}

		/// <summary>
		/// 4ビットコードで非表示の場合の設定で新規追加のレイヤを除く
		/// </summary>
		public void ConvertDisableEntity2025()
		{
			if (!this.disableEntity.Contains("仮線.仮線")) { this.disableEntity.Add("仮線.仮線"); }
			if (!this.disableEntity.Contains("画像.画像")) { this.disableEntity.Add("画像.画像"); }
			if (!this.disableEntity.Contains("表.表")) { this.disableEntity.Add("表.表"); }
			if (!this.disableEntity.Contains("表.桝リスト")) { this.disableEntity.Add("表.桝リスト"); }
			if (!this.disableEntity.Contains("表.制気口リスト")) { this.disableEntity.Add("表.制気口リスト"); }
			if (!this.disableEntity.Contains("表.冷媒サイズ表")) { this.disableEntity.Add("表.冷媒サイズ表"); }
			if (!this.disableEntity.Contains("表.配線注記表")) { this.disableEntity.Add("表.配線注記表"); }
			if (!this.disableEntity.Contains("表.表(データリンク)")) { this.disableEntity.Add("表.表(データリンク)"); }
			if (!this.disableEntity.Contains("表.表(要素リンク)")) { this.disableEntity.Add("表.表(要素リンク)"); }
			if (!this.disableEntity.Contains("記号.断面図記号")) { this.disableEntity.Add("記号.断面図記号"); }
			if (!this.disableEntity.Contains("記号.竪管記号")) { this.disableEntity.Add("記号.竪管記号"); }
			if (!this.disableEntity.Contains("記号.記号")) { this.disableEntity.Add("記号.記号"); }
			if (!this.disableEntity.Contains("形状データ.形状データ(配管)")) { this.disableEntity.Add("形状データ.形状データ(配管)"); }
			if (!this.disableEntity.Contains("形状データ.形状データ(継手)")) { this.disableEntity.Add("形状データ.形状データ(継手)"); }
			if (!this.disableEntity.Contains("形状データ.形状データ(弁類)")) { this.disableEntity.Add("形状データ.形状データ(弁類)"); }
			if (!this.disableEntity.Contains("形状データ.形状データ(バーリング)")) { this.disableEntity.Add("形状データ.形状データ(バーリング)"); }
			if (!this.disableEntity.Contains("形状データ.形状データ(可とう管)")) { this.disableEntity.Add("形状データ.形状データ(可とう管)"); }
			if (!this.disableEntity.Contains("形状データ.形状データ(ベンド)")) { this.disableEntity.Add("形状データ.形状データ(ベンド)"); }
			if (!this.disableEntity.Contains("形状データ.形状データ(セパレーター)")) { this.disableEntity.Add("形状データ.形状データ(セパレーター)"); }
			if (!this.disableEntity.Contains("形状データ.形状データ(パッキン・溶接箇所)")) { this.disableEntity.Add("形状データ.形状データ(パッキン・溶接箇所)"); }
			if (!this.disableEntity.Contains("ゾーン.ゾーン")) { this.disableEntity.Add("ゾーン.ゾーン"); }
			if (!this.disableEntity.Contains("ゾーン.部屋")) { this.disableEntity.Add("ゾーン.部屋"); }
			if (!this.disableEntity.Contains("ゾーン.盤の管理範囲")) { this.disableEntity.Add("ゾーン.盤の管理範囲"); }
		}

		/// <summary>
		/// ParamKeyがセットされていた場合位置・区画・Z座標は置換が必要
		/// </summary>
		public void ConvertParamKeyTo2024()
		{
			Dictionary<string, string> dic = new Dictionary<string, string>();
			string[] vs = "基準フロア|シャフト|高さ|天端高さ|天端高さ(上側)|天端高さ(下側)|下端高さ|天端高さ(保温含む)|下端高さ(保温含む)|下端高さ(耐火被覆含む)|基準フロア(上流側)|高さ(上流側)|天端高さ(上流側)|下端高さ(上流側)|天端高さ(保温含む)(上流側)|下端高さ(保温含む)(上流側)|基準フロア(下流側)|高さ(下流側)|天端高さ(下流側)|下端高さ(下流側)|天端高さ(保温含む)(下流側)|下端高さ(保温含む)(下流側)|梁下の高さ|梁下の高さ(上側)|梁下の高さ(下側)|梁下の最低高さ|梁下の最低高さ(上側)|梁下の最低高さ(下側)|高さ[ｍ]|天端高さ[ｍ]|下端高さ[ｍ]|天端高さ(保温含む)[ｍ]|下端高さ(保温含む)[ｍ]|下端高さ(耐火被覆含む)[ｍ]|ボックス天端高さ|ボックス下端高さ|FL高さ|FL天端高さ|FL下端高さ|FL天端高さ(保温含む)|FL下端高さ(保温含む)|基準フロア高さ|基準フロア天端高さ|基準フロア下端高さ|基準フロア天端高さ(保温含む)|基準フロア下端高さ(保温含む)".Split('|');
			for (int i = 0 ; i < vs.Length ; i++)
			{
				string item = vs[i];
				dic.Add((item + "(" + "サイズとルート" + ")"), (item + "(" + "フロアと高さ" + ")"));
			}

			foreach (EntityTreeItem item in this.items)
			{
				string v1 = "Route.Depth";
				if (item.ParamKey == v1)
				{
					item.ParamKey = "FloorAndHeight.FloorHeight";
				}

				for (int n = 0 ; n < paramKeys.Count ; n++)
				{
					string v2 = "Route.Depth";
					if (paramKeys[n] == v2)
					{
						paramKeys[n] = "FloorAndHeight.FloorHeight";
					}
				}

				string[] items2 = item.TreeText.Split('|');
				for (int m = 0 ; m < items2.Length ; m++)
				{
					if (dic.ContainsKey(items2[m]))
					{
						items2[m] = dic[items2[m]];
					}
				}
				item.TreeText = String.Join("|", items2);
			}
		}
		/// <summary>
		/// 2026対応でParamKeyの重複ラベルリスト不正対応
		/// </summary>
		public void ConvertParamKeyTo2026()
		{
			for (int i = 0 ; i < this.items.Count ; i++)
			{
				string hit = "CustomProperty_";
				if (items[i].ParamKey.StartsWith(hit))
				{
					string value2 = string.Empty;
					string[] vs = items[i].ParamKey.Split('|');
					for (int j = 0 ; j < vs.Length ; j++)
					{
						if (!vs[j].Substring("CustomProperty_".Length).Contains("__"))
						{
							string v2 = vs[j].Substring("CustomProperty_".Length);
							string v3 = "__";
							string v4 = "UnCategorizedKey";
							string v1 = "CustomProperty_";
							value2 += v1 + v4 + v3 + CustomPropertySetting.ToPropertyName(v2);
						}
						else
						{
							value2 += vs[j];
						}
						if (j < vs.Length - 1)
						{
							value2 += "|";
						}
					}
					items[i].ParamKey = value2;
				}
			}

			int m = "Custom.CustomProperty_".Length;
			for (int i = 0 ; i < this.paramKeys.Count ; i++)
			{
				string hit = "Custom.CustomProperty_";
				if (paramKeys[i].StartsWith(hit))
				{
					string total = paramKeys[i].Substring(m);
					if (!total.Contains("__"))
					{
						string separator = "__";
						string category = "UnCategorizedKey";
						string prefix = "Custom.CustomProperty_";
						paramKeys[i] = prefix + category + separator + CustomPropertySetting.ToPropertyName(total);
					}
				}
			}

			for (int i = 0 ; i < this.sumParamIDs.Count ; i++)
			{
				string hit = "Custom.CustomProperty_";
				if (sumParamIDs[i].StartsWith(hit))
				{
					string total = sumParamIDs[i].Substring(m);
					if (!total.Contains("__"))
					{
						string separator = "__";
						string category = "UnCategorizedKey";
						string prefix = "Custom.CustomProperty_";
						sumParamIDs[i] = prefix + category + separator + CustomPropertySetting.ToPropertyName(total);
					}
				}
			}

			if (selectedSumParamID.StartsWith("Custom.CustomProperty_") && !selectedSumParamID.Substring(m).Contains("__"))
			{
				string total = selectedSumParamID.Substring(m);
				string separator = "__";
				string category = "UnCategorizedKey";
				string prefix = "Custom.CustomProperty_";
				selectedSumParamID = prefix + category + separator + CustomPropertySetting.ToPropertyName(total);
			}
		}
		/// <summary>
		/// 項目のキーを2025形式のIDに戻す（同じ名前は連番を付けて区別する）
		/// </summary>
		public void DownConvertTo2025()
		{
			string separator = "__";
			string category = "UnCategorizedKey";
			string prefix = "CustomProperty_";
			int subLen = (prefix + category + separator).Length;
			List<string> usedKeys = new List<string>();
			for (int i = 0 ; i < items.Count ; i++)
			{
				string newParamKey = null;
				string newText = null;
				string[] vs = items[i].ParamKey.Split('|');
				if ((vs != null) && (vs.Length >= 2))
				{
					List<string> keys = new List<string>();
					string sub = null;
					for (int j = 0 ; j < vs.Length ; j++)
					{
						if (vs[j].StartsWith(prefix))
						{
							if (vs[j].StartsWith(prefix + category + separator))
							{
								sub = vs[j].Substring(subLen, vs[j].Length - subLen);
							}
							else
							{
								sub = vs[j].Substring(prefix.Length, vs[j].Length - prefix.Length);
							}
						}
						string key = sub;
						int n = 2;
						if (usedKeys.Contains(sub))
						{
							do
							{
								key = sub + "(" + n + ")";
								n++;
							}
							while (usedKeys.Contains(key));
						}

						usedKeys.Add(key);
						keys.Add(key);
					}
					for (int j = 0 ; j < keys.Count ; j++)
					{
						if (j == 0)
						{
							newParamKey = prefix + keys[0];
							newText = keys[0];
						}
						else
						{
							newParamKey += ("|" + prefix + keys[j]);
							newText += ("," + keys[j]);
						}
					}
				}
				else
				{
					string sub;
					if (!items[i].ParamKey.StartsWith(prefix))
					{
						continue;
					}

					if (items[i].ParamKey.StartsWith(prefix + category + separator))
					{
						sub = items[i].ParamKey.Substring(subLen, items[i].ParamKey.Length - subLen);
					}
					else
					{
						sub = items[i].ParamKey.Substring(prefix.Length, items[i].ParamKey.Length - prefix.Length);
					}
					string key = sub;
					int n = 2;
					if (usedKeys.Contains(sub))
					{
						do
						{
							key = sub + "(" + n + ")";
							n++;
						}
						while (usedKeys.Contains(key));
					}

					usedKeys.Add(key);
					newParamKey = prefix + key;
					newText = key;
				}

				items[i].ParamKey = newParamKey;
				char[] charSeparators = new char[] { '|' };
				string[] iDStrs = items[i].TreeText.Split(charSeparators);
				if (iDStrs != null)
				{
					int iIDTotal = iDStrs.Length;
					if (iIDTotal >= 2)
					{
						iDStrs[iIDTotal - 1] = newText;
						items[i].TreeText = String.Join("|", iDStrs);
						continue;
					}
				}
				items[i].TreeText = newText;
			}

			string customPrefix = "Custom.CustomProperty_";
			string uncategorizedPrefix = customPrefix + category + separator;
			int subLen3 = uncategorizedPrefix.Length;
			List<string> paramKeysClone = new List<string>();
			for (int i = 0 ; i < paramKeys.Count ; i++)
			{
				if (paramKeys[i].StartsWith(customPrefix))
				{
					string tmp = paramKeys[i];
					if (tmp.StartsWith(uncategorizedPrefix))
					{
						tmp = customPrefix + tmp.Substring(subLen3, tmp.Length - subLen3);
					}

					string key = tmp;
					int n = 2;
					if (paramKeysClone.Contains(tmp))
					{
						do
						{
							key = tmp + "(" + n + ")";
							n++;
						}
						while (paramKeysClone.Contains(key));
					}

					paramKeysClone.Add(key);
					this.paramKeys[i] = key;
				}
			}
			List<string> sumParamIDsClone = new List<string>();
			for (int i = 0 ; i < this.sumParamIDs.Count ; i++)
			{
				if (sumParamIDs[i].StartsWith(customPrefix))
				{
					string tmp = sumParamIDs[i];
					if (tmp.StartsWith(uncategorizedPrefix))
					{
						tmp = customPrefix + tmp.Substring(subLen3, tmp.Length - subLen3);
					}

					string key = tmp;
					int n = 2;
					if (sumParamIDsClone.Contains(tmp))
					{
						do
						{
							key = tmp + "(" + n + ")";
							n++;
						}
						while (sumParamIDsClone.Contains(key));
					}

					sumParamIDsClone.Add(key);
					this.sumParamIDs[i] = key;
				}
			}

			if (selectedSumParamID.StartsWith(uncategorizedPrefix))
			{
				int length = this.selectedSumParamID.Length - subLen3;
				this.selectedSumParamID = customPrefix + this.selectedSumParamID.Substring(subLen3, length);
			}
		}
		/// <summary>
		/// 部屋の幼少の過ちで設定された部屋キーを部屋の存在しないキーにする
		/// </summary>
		public void ConvertInvalidRoomKey()
		{
			HashSet<string> invalidRoom = new HashSet<string>();
			invalidRoom.Add("Zone.ZoneProperty_部屋");
			invalidRoom.Add("Zone.ZoneProperty_房间");
			invalidRoom.Add("Zone.ZoneProperty_Room");

			string roomKey = "Zone.ZoneProperty____ROOM___";

			for (int n = 0 ; n < this.paramKeys.Count ; n++)
			{
				if (invalidRoom.Contains(this.paramKeys[n]))
				{
					this.paramKeys[n] = roomKey;
				}
			}

			for (int n = 0 ; n < this.sumParamIDs.Count ; n++)
			{
				if (invalidRoom.Contains(this.sumParamIDs[n]))
				{
					this.sumParamIDs[n] = roomKey;
				}
			}

			if (invalidRoom.Contains(this.selectedSumParamID))
			{
				this.selectedSumParamID = roomKey;
			}
		}


		/// <summary>
		/// 指定されたパラメーターを削除する
		/// </summary>
		/// <param name="sameIDs">指定されたパラメーターのキー</param>
		public void DeleteSystemPurpose(IEnumerable<string> sameIDs)
		{
			String oldValue = "";
			List<EntityTreeItem> items2 = new List<EntityTreeItem>();
			foreach (EntityTreeItem item in this.items)
			{
				string v1 = "SystemPurpose";
				if (item.ParamKey == v1)
				{
					oldValue = item.Text;
					continue;
				}
				EntityTreeItem newItem = item.Clone();
				if (!String.IsNullOrEmpty(oldValue))
				{
					List<string> strings = new List<string>();
					char[] charSeparators = new char[] { '|' };
					string[] items3 = newItem.TreeText.Split(charSeparators);
					for (int i = 0 ; i < items3.Length ; i++)
					{
						string text = items3[i];
						if (text != oldValue)
						{
							strings.Add(text);
						}
					}
					newItem.TreeText = String.Join("|", strings);
				}
				items2.Add(newItem);
			}
			if (!String.IsNullOrEmpty(oldValue))
			{
				items.Clear();
				items.AddRange(items2);
			}

			foreach (string key in sameIDs)
			{
				paramKeys.Remove(key);
				sumParamIDs.Remove(key);
				if (selectedSumParamID == key)
				{
					selectedSumParamID = string.Empty;
				}
			}
			if (paramKeys.Count == 0)
			{
				paramKeys.Add("Parts.PartsCode");
				paramKeys.Add("Common.Appellation");
			}
			if ((sumParamIDs.Count > 0) && string.IsNullOrEmpty(selectedSumParamID))
			{
				selectedSumParamID = sumParamIDs[0];
			}
		}

		/// <summary>
		/// デフォルトの非表示項目の配列
		/// </summary>
		/// <returns>非表示項目の配列</returns>
		public static string[] DefaultArray()
		{
			string[] array = new string[] {
				"文字.文字" ,
				"文字.サイズ記入文字" ,
				"文字.機器番号" ,
				"文字.加工番号" ,
				"文字.桝番号" ,
				"文字.回路番号" ,
				"文字.点滅区分記号" ,
				"文字.長さ記入文字" ,
				"寸法線.寸法線" ,
				"寸法線.角度寸法線" ,
				"仮線.仮線" ,
				"画像.画像" ,
				"表.表" ,
				"表.桝リスト" ,
				"表.制気口リスト" ,
				"表.冷媒サイズ表" ,
				"表.配線注記表" ,
				"表.表(データリンク)",
				"表.表(要素リンク)" ,
				"２Ｄ図形.点" ,
				"２Ｄ図形.線" ,
				"２Ｄ図形.ポリライン" ,
				"２Ｄ図形.スプライン" ,
				"２Ｄ図形.ベジェ" ,
				"２Ｄ図形.構築線" ,
				"２Ｄ図形.円" ,
				"２Ｄ図形.円弧" ,
				"２Ｄ図形.楕円" ,
				"２Ｄ図形.楕円弧" ,
				"２Ｄ図形.矩形" ,
				"２Ｄ図形.正多角形" ,
				"２Ｄ図形.雲マーク" ,
				"２Ｄ図形.矢印" ,
				"２Ｄ図形.塗り領域" ,
				"２Ｄ図形.網掛け" ,
				"２Ｄ図形.複合線" ,
				"２Ｄ図形.複合点" ,
				"２Ｄ図形.特殊形状(照明器具)" ,
				"３Ｄ図形.直方体" ,
				"３Ｄ図形.面取り角柱" ,
				"３Ｄ図形.台形体" ,
				"３Ｄ図形.曲折体" ,
				"３Ｄ図形.任意曲折体" ,
				"３Ｄ図形.三角柱" ,
				"３Ｄ図形.正多角形柱" ,
				"３Ｄ図形.多角形柱" ,
				"３Ｄ図形.角丸体" ,
				"３Ｄ図形.円柱" ,
				"３Ｄ図形.台形円柱" ,
				"３Ｄ図形.膨形円柱" ,
				"３Ｄ図形.樽形円柱" ,
				"３Ｄ図形.ペン先円柱" ,
				"３Ｄ図形.楕円柱" ,
				"３Ｄ図形.曲折円柱" ,
				"３Ｄ図形.任意曲折円柱" ,
				"３Ｄ図形.半円柱" ,
				"３Ｄ図形.球" ,
				"３Ｄ図形.レンズ形" ,
				"３Ｄ図形.半楕円体" ,
				"３Ｄ図形.面" ,
				"３Ｄ図形.面(４点)" ,
				"３Ｄ図形.ポリメッシュ" ,
				"３Ｄ図形.複合面" ,
				"３Ｄ図形.特殊形状" ,

				"記号.断面図記号" ,
				"記号.竪管記号" ,
				"記号.記号" ,

				"鋼材.山形鋼" ,
				"鋼材.溝形鋼" ,
				"鋼材.リップ溝形鋼" ,
				"鋼材.H形鋼" ,
				"鋼材.T形鋼" ,
				"鋼材.I形鋼" ,
				"鋼材.角パイプ" ,
				"鋼材.角鋼" ,
				"鋼材.丸鋼" ,
				"鋼材.平鋼" ,
				"鋼材.ダクター" ,
				"鋼材.プレート" ,
				"鋼材.ボルト穴" ,
				"鋼材.支持鋼材" ,

				"建築.躯体" ,
				"建築.軽量鉄骨" ,
				"建築.建具" ,
				"建築.点検口" ,

				"形状データ.形状データ(配管)" ,
				"形状データ.形状データ(継手)" ,
				"形状データ.形状データ(弁類)" ,
				"形状データ.形状データ(バーリング)" ,
				"形状データ.形状データ(可とう管)" ,
				"形状データ.形状データ(ベンド)" ,
				"形状データ.形状データ(セパレーター)" ,
				"形状データ.形状データ(パッキン・溶接箇所)",

				"ゾーン.ゾーン" ,
				"ゾーン.部屋" ,
				"ゾーン.盤の管理範囲"
			};
			return array;
		}
		/// <summary>
		/// 機器・器具の配列
		/// </summary>
		/// <returns>機器・器具配列</returns>
		public static string[] MachineArray()
		{
			string[] array = new string[] {
				"機器・器具.熱源機器" ,
				"機器・器具.冷却塔" ,
				"機器・器具.ファン類" ,
				"機器・器具.ポンプ類" ,
				"機器・器具.防振架台" ,
				"機器・器具.空調機" ,
				"機器・器具.ファンコイルユニット" ,
				"機器・器具.パッケージエアコン" ,
				"機器・器具.タンク類" ,
				"機器・器具.衛生器具" ,
				"機器・器具.給水給湯器具" ,
				"機器・器具.湯沸器" ,
				"機器・器具.ガスメータ" ,
				"機器・器具.消火器具" ,
				"機器・器具.ヘッダ" ,
				"機器・器具.照明器具" ,
				"機器・器具.電気器具" ,
				"機器・器具.盤類" ,
				"機器・器具.受変電設備" ,
				"機器・器具.発電機" ,
				"機器・器具.自動火災報知設備" ,
				"機器・器具.スピーカー",
				"機器・器具.機械基礎" ,
				"機器・器具.Uボルト" ,
				"機器・器具.支持金物" ,
				"機器・器具.メータユニット" ,

				"機器・器具.ユーザー部材.熱源機器（ユーザー部材）" ,
				"機器・器具.ユーザー部材.冷却塔（ユーザー部材）" ,
				"機器・器具.ユーザー部材.ファン類（ユーザー部材）" ,
				"機器・器具.ユーザー部材.ポンプ類（ユーザー部材）" ,
				"機器・器具.ユーザー部材.防振架台（ユーザー部材）" ,
				"機器・器具.ユーザー部材.空調機（ユーザー部材）" ,
				"機器・器具.ユーザー部材.ファンコイルユニット（ユーザー部材）" ,
				"機器・器具.ユーザー部材.パッケージエアコン（ユーザー部材）" ,
				"機器・器具.ユーザー部材.タンク類（ユーザー部材）" ,
				"機器・器具.ユーザー部材.衛生器具（ユーザー部材）" ,
				"機器・器具.ユーザー部材.集合管（ユーザー部材）" ,
				"機器・器具.ユーザー部材.給水給湯器具（ユーザー部材）" ,
				"機器・器具.ユーザー部材.湯沸器（ユーザー部材）" ,
				"機器・器具.ユーザー部材.排水設備（ユーザー部材）" ,
				"機器・器具.ユーザー部材.ガス器具（ユーザー部材）" ,
				"機器・器具.ユーザー部材.ガスメータ（ユーザー部材）" ,
				"機器・器具.ユーザー部材.消火器具（ユーザー部材）" ,
				"機器・器具.ユーザー部材.濾過設備（ユーザー部材）" ,
				"機器・器具.ユーザー部材.ヘッダ（ユーザー部材）" ,
				"機器・器具.ユーザー部材.照明器具（ユーザー部材）" ,
				"機器・器具.ユーザー部材.電気器具（ユーザー部材）" ,
				"機器・器具.ユーザー部材.盤類（ユーザー部材）" ,
				"機器・器具.ユーザー部材.受変電設備（ユーザー部材）" ,
				"機器・器具.ユーザー部材.発電機（ユーザー部材）" ,
				"機器・器具.ユーザー部材.自動火災報知設備（ユーザー部材）" ,
				"機器・器具.ユーザー部材.スピーカー（ユーザー部材）" ,
				"機器・器具.ユーザー部材.機械基礎（ユーザー部材）" ,
				"機器・器具.ユーザー部材.支持金物（ユーザー部材）" ,
				"機器・器具.ユーザー部材.吊ボルト（ユーザー部材）" ,
				"機器・器具.ユーザー部材.メータユニット（ユーザー部材）" ,
				"機器・器具.ユーザー部材.冷媒管ラック（ユーザー部材）" ,
				"機器・器具.ユーザー部材.配管化粧カバー（ユーザー部材）" ,
				"機器・器具.ユーザー部材.トラップ（ユーザー部材）" ,
				"機器・器具.ユーザー部材.制気口(丸)（ユーザー部材）" ,
				"機器・器具.ユーザー部材.制気口(角)（ユーザー部材）" ,
				"機器・器具.ユーザー部材.その他（ユーザー部材）" ,

				"機器・器具.設備機器ライブラリ部材.熱源機器（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.冷却塔（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.ファン類（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.ポンプ類（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.防振架台（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.空調機（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.ファンコイルユニット（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.パッケージエアコン（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.タンク類（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.衛生器具（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.集合管（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.給水給湯器具（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.湯沸器（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.排水設備（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.ガス器具（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.ガスメータ（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.消火器具（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.濾過設備（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.ヘッダ（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.照明器具（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.電気器具（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.盤類（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.受変電設備（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.発電機（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.自動火災報知設備（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.機械基礎（設備機器ライブラリ部材）",
				"機器・器具.設備機器ライブラリ部材.スピーカー（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.支持金物（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.吊ボルト（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.メータユニット（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.冷媒管ラック（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.配管化粧カバー（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.トラップ（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.制気口(丸)（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.制気口(角)（設備機器ライブラリ部材）" ,
				"機器・器具.設備機器ライブラリ部材.その他（設備機器ライブラリ部材）" ,

				"機器・器具.未設定の部材" ,
				"機器・器具.ユーザー接続口" ,
				"機器・器具.ユーザー有意点" ,
				"機器・器具.単線記号用接続口" ,
				"機器・器具.単線記号用有意点" ,
			};
			return array;
		}
		/// <summary>
		/// その他の配列
		/// </summary>
		/// <returns>その他配列</returns>
		public static string[] OthserDefaultArray()
		{
			string[] array = new string[] {
				"配管.配管" ,
				"配管.配管(曲部)" ,
				"配管.継手" ,
				"配管.未設定継手" ,
				"配管.弁類" ,
				"配管.特殊継手" ,
				"配管.計器類" ,
				"配管.排水金具・防虫綱" ,
				"配管.給水・給湯ヘッダー" ,
				"配管.給水・給湯ヘッダー継手" ,
				"配管.水道メータ" ,
				"配管.ガスメータ(配管)",
				"配管.スプリンクラーヘッド" ,
				"配管.パッキン" ,
				"配管.溶接箇所" ,
				"配管.セパレータ" ,
				"配管.バーリング" ,
				"配管.ＢＳユニット" ,
				"配管.冷媒ヘッダー" ,
				"配管.分流コントローラー" ,
				"配管.コンクリート桝(角)" ,
				"配管.コンクリート桝(丸)" ,
				"配管.人孔桝" ,
				"配管.小口径塩ビ桝" ,
				"配管.集合管" ,
				"配管.冷媒管ラック" ,
				"配管.配管化粧カバー" ,
				"配管.トラップ" ,

				"ダクト.ダクト" ,
				"ダクト.スパイラルダクト" ,
				"ダクト.円形ダクト" ,
				"ダクト.換気用配管" ,
				"ダクト.フレキシブルダクト(直部)" ,
				"ダクト.フレキシブルダクト(曲部)" ,
				"ダクト.ダンボールダクト(矩形)" ,
				"ダクト.ダンボールダクト(多角形)" ,
				"ダクト.矩形ネック" ,
				"ダクト.円形ネック" ,
				"ダクト.ダクト局部" ,
				"ダクト.スパイラルダクト継手" ,
				"ダクト.円形ダクト継手" ,
				"ダクト.ダンボールダクト局部" ,
				"ダクト.チャンバー" ,
				"ダクト.ボックス" ,
				"ダクト.羽子板" ,
				"ダクト.消音エルボ" ,
				"ダクト.消音器" ,
				"ダクト.ダンパー" ,
				"ダクト.VAV" ,
				"ダクト.CAV" ,
				"ダクト.キャンバス" ,
				"ダクト.短管" ,
				"ダクト.ガスケット" ,
				"ダクト.フランジ止め" ,
				"ダクト.金網" ,
				"ダクト.風量測定口" ,
				"ダクト.未設定継手" ,
				"ダクト.制気口" ,
				"ダクト.換気用配管継手" ,
				"ダクト.換気用配管ダンパー" ,

				"電気.ケーブルラック" ,
				"電気.ケーブルダクト" ,
				"電気.レースウェイ" ,
				"電気.バスダクト" ,
				"電気.ケーブル" ,
				"電気.ボックス" ,
				"電気.電線管" ,
				"電気.電気配線" ,

				"スリーブ・インサート.スリーブ" ,
				"スリーブ・インサート.スリーブ(角)" ,
				"スリーブ・インサート.インサート" ,
				"スリーブ・インサート.梁貫通可能領域",

				"建築.防火区画" ,
			};
			return array;
		}
#endregion

#region BIMIDs

		/// <summary>
		/// BIMの特別なIDを持つオブジェクトの中でツリーの項目に同じIDを持つオブジェクトがあった場合IDを追加する
		/// </summary>
		/// <param name="keyIDs">BIMの特別なIDを持つオブジェクト</param>
		/// <param name="addIDs">特別なIDを持つSchemaと同じ値のPropertiesのオブジェクト</param>
		/// <returns>オブジェクトを追加した場合はtrue</returns>
		public bool SetBIMIDs(List<List<EntityKey>> keyIDs, List<List<EntityKey>> addIDs)
		{
			bool result = false;
			foreach (EntityTreeItem item in this.items)
			{
				for (int i = 0 ; i < keyIDs.Count ; i++)
				{
					List<EntityKey> keyID = keyIDs[i];
					if (item.ContainsID(keyID))
					{
						item.AddIDs(addIDs[i]);
						result = true;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// BIMの特別なIDを持つオブジェクトの中で属性で実装されたBIMオブジェクトに所属しないIDを取得する
		/// </summary>
		/// <param name="keyIDs">BIMの特別なIDを持つオブジェクト</param>
		/// <returns>属性で実装されたBIMオブジェクトに所属しないIDの一覧</returns>
		public List<EntityKey> NoBelongBIMIDs(List<List<EntityKey>> keyIDs)
		{
			List<EntityKey> noBelongList = new List<EntityKey>();
			for (int i = 0 ; i < keyIDs.Count ; i++)
			{
				bool belong = false;
				foreach (EntityTreeItem item in this.items)
				{
					if (item.ContainsID(keyIDs[i]))
					{
						belong = true;
						break;
					}
				}
				if (!belong)
				{
					noBelongList.AddRange(keyIDs[i]);
				}
			}
			return noBelongList;
		}
#endregion
#endregion
	}
}
#endif 
#endif
