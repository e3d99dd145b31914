/*
 * Converts text typed for electric board, wiring and appliance properties into stored IDs or
 * value-list values, and computes per-circuit load totals. The name lookups prefer the match that
 * agrees with another property already set on the entity. If none agrees, they fall back to the
 * first record with the typed name. The capacity code gathers facility entities from this database
 * and every external reference database and groups them by board, circuit type, circuit number and
 * subscript. It then sums the VA capacity of each group. The last method brings board and
 * main-line management records into line with the boards that currently exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;

using ValleLia.Forms;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands
{
	public abstract partial class Command
	{
		/// <summary>
		/// 指定した集計グル－プ名キ－名を各言語のリストから探し、指定した集計区分キ－以下に属する集計グル－プであれば
		/// 集計グル－プ名キ－名を変数orgLangNameへ格納する。
		/// </summary>
		/// <param name="aggregateBunruiKey">集計区分キ－値</param>
		/// <param name="groupKeyName">集計グル－プ名キ－名</param>
		/// <param name="orgLangName">集計グル－プ名検定集合名</param>
		/// <returns>変数orgLangNameへデ－タ格納できたか</returns>
		protected bool TranslateAggregateGroupKeyName(string aggregateBunruiKey, string groupKeyName, ref string orgLangName)

		{

			// Cleared first so that every false return leaves the output empty.
			orgLangName = "";
			SpotPartsTreeLanguage[] langs = {
					SpotPartsTreeLanguage.JP, SpotPartsTreeLanguage.EN, SpotPartsTreeLanguage.CN
				};
			string key = groupKeyName;
			// The name is tried in the Japanese, then English, then Chinese lists; the first language
			// with a value wins, and if none has one the entered name is used as the key.
			for (int i = 0; i < langs.Length; ++i) {
				SpotPartsTreeLanguage lang = langs[i];
				// A language without this list is skipped rather than ending the search.
				ValueList vl = Application.get_ValueLists(lang)["AggregateGroupKeyName"];
				if (vl != null) {
					string v = vl.get_ValueOfName(groupKeyName);
					if (!string.IsNullOrEmpty(v)) {
						key = v;
						break;
					}
				}
			}
			// The resolved key is turned back into its Japanese name, because the aggregate infos
			// are searched by that name.
			string name = Application.get_ValueLists(SpotPartsTreeLanguage.JP)["AggregateGroupKeyName"].get_NameOfValue(key);
			if (string.IsNullOrEmpty(name)) {
				name = groupKeyName;
			}

			string bk = null, gn = null;
			// The group must exist, and its category key must equal the requested one, or the name
			// is rejected.
			if (Application.AggregateInfos.TryGetKeysByGroupName(name, ref bk, ref gn) == false) {
				return false;
			}
			if (aggregateBunruiKey != bk) {
				return false;
			}

			object bg = Application.AggregateInfos[bk, gn];
			if (bg == null) {
				return false;
			}

			// The output is the language-independent key, not the display name: an English name
			// that maps to key X yields X.
			orgLangName = key;
			return true;
		}

		//< 電気配置部選択モード用 開始 >
		protected bool TryReplaceElBoardConnectMainLineValue(ref string value)
		{
			// ElParentBoard.ConnectMainLine用
			string replaceValue;

			string valueListID;
			// The property's own value list decides the translation; when the name has no value
			// there, the text is left unchanged and false is returned.
			PropertyInfo pI = (PropertyInfo)Application.PropertyInfos["ElParentBoard.ConnectMainLine"];
			if (pI != null) {
				valueListID = pI.ValueListID;

				ValueList v = Application.ValueLists[valueListID];
				if (v != null) {
					replaceValue = v.get_ValueOfName(value);
					if (string.IsNullOrEmpty(replaceValue) == false) {
						value = replaceValue;
						return true;
					}
				}
			}
			return false;
		}

		protected ValleLia.Tools.ValueList CreateElCircuitTypeList()
		{
			// Circuit type names come from the ExtendedDecoration list, overridden by document
			// settings whose keys start with "ElectricCircuitTypeSetting.".
			ElectricCircuitTypeSetting SpecialCircuitNames = new ElectricCircuitTypeSetting(Application.ValueLists["ExtendedDecoration"]);
			
			SpecialCircuitNames.Load(this.Database.DocumentSettings, "ElectricCircuitTypeSetting.");

			ValleLia.Tools.ValueList vl = new ValueList();

			// Adds one entry per enum member, with the display name as the name and the enum
			// member name as the value, so the list maps displayed names back to member names.
			foreach (ElectricCircuitType t in Enum.GetValues(typeof(ElectricCircuitType))) {
				string text;
				text = SpecialCircuitNames.get_Name(t);
				vl.Add(text, t.ToString());
			}
			return vl;
		}
		//< 電気配置部選択モード用 終了 >

		protected bool TryGetMainLineIDForBoardNameOfBoard(DbEntity ent, string value, ref uint mainLineID)
		{

			// Needs an entity whose main-line property holds a value; otherwise no ID is chosen.
			if (ent == null)
			{
				return false;
			}

			if (ent.GetPropertyState("ElParentBoard.MainLineNumberName") != DbEntity.PropertyState.ValueExists)
			{
				return false;
			}

			string str;
			string mainLineName = null;
			uint targetMainLineID;

			str = null;
			PropertyInfo prop = Application.PropertyInfos.GetInfo("ElParentBoard.MainLineNumberName");
			if (prop == null)
			{
				return false;
			}
			if (ent.GetParameter(prop.ParameterName, ref str))
			{
				// The parameter is read as a main-line ID; its name is what the new board's main
				// lines are matched against.
				targetMainLineID = StringConvert.ToUInt32(str);
				ElectricBoardManagementInfoMainLineItem mainLine;

				mainLine = null;
				if (this.Database.ElectricBoardManagementInfo.TryGetMainLineItem(targetMainLineID, ref mainLine))
				{
					mainLineName = mainLine.Name;
				}
			}

			// Boxed so that null can mean no candidate yet; it keeps the first main line of the
			// first board named value.
			object tmp = null;

			foreach (ElectricBoardManagementInfoBoardItem item in this.Database.ElectricBoardManagementInfo.BoardItems)
			{
				if (item.Name != value)
				{
					continue;
				}
				foreach (uint id in item.GetChildMainLineIDs())
				{
					if (tmp == null)
					{
						tmp = id;
					}

					// If the current main line has no known name, the first child of the first
					// matching board is returned at once.
					if (string.IsNullOrEmpty(mainLineName))
					{
						mainLineID = id;
						return true;
					}

					ElectricBoardManagementInfoMainLineItem mainLine;
					mainLine = null;
					if (ElectricBoardManagementInfo.TryGetMainLineItem(id, ref mainLine))
					{
						if (mainLine.Name == mainLineName)
						{
							mainLineID = id;
							return true;
						}
					}
				}
			}

			if (tmp != null)
			{
				mainLineID = (uint)tmp;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Works like the board-name lookup in reverse: value is a main-line name, and the board
		/// name comes from the parent board of the main line stored on the entity.
		/// </summary>
		protected bool TryGetMainLineIDForMainLineNumberName(DbEntity ent, string value, ref uint mainLineID)
		{

			if (ent == null)
			{
				return false;
			}

			if (ent.GetPropertyState("ElParentBoard.BoardNameOfBoard") != DbEntity.PropertyState.ValueExists)
			{
				return false;
			}

			string str;
			string boardName = null;
			uint targetMainLineID;

			str = null;
			PropertyInfo prop = Application.PropertyInfos.GetInfo("ElParentBoard.BoardNameOfBoard");
			if (prop == null)
			{
				return false;
			}
			if (ent.GetParameter(prop.ParameterName, ref str))
			{
				// The board-name property's parameter is parsed as a main-line ID, and that line's
				// parent board supplies the name to prefer.
				targetMainLineID = StringConvert.ToUInt32(str);
				ElectricBoardManagementInfoMainLineItem mainLine;

				mainLine = null;
				if (this.Database.ElectricBoardManagementInfo.TryGetMainLineItem(targetMainLineID, ref mainLine))
				{
					ElectricBoardManagementInfoBoardItem board;
					board = null;
					if (this.Database.ElectricBoardManagementInfo.TryGetBoardItem(mainLine.ParentBoardID, ref board))
					{
						boardName = board.Name;
					}
				}
			}

			object tmp = null;

			foreach (ElectricBoardManagementInfoMainLineItem item in this.Database.ElectricBoardManagementInfo.MainLineItems)
			{
				if (item.Name != value)
				{
					continue;
				}
				if (tmp == null)
				{
					tmp = item.ID;
				}

				if (string.IsNullOrEmpty(boardName))
				{
					// With no board name to compare, the loop stops and the first name match
					// stored in tmp is returned.
					break;
				}

				ElectricBoardManagementInfoBoardItem board;
				board = null;
				uint id = item.ParentBoardID;

				if (ElectricBoardManagementInfo.TryGetBoardItem(id, ref board))
				{
					// A main line whose parent board has the entity's current board name wins over
					// earlier name matches.
					if (board.Name == boardName)
					{
						mainLineID = item.ID;
						return true;
					}
				}
			}

			if (tmp != null)
			{
				mainLineID = (uint)tmp;
				return true;
			}

			return false;
		}

		protected bool TryGetArticleMarkID(DbEntity ent, string value, ref uint articleMarkID)
		{
			if (ent == null)
			{
				return false;
			}

			if (ent.GetPropertyState("ElWire.ConstructDivisionID") != DbEntity.PropertyState.ValueExists)
			{
				return false;
			}

			PropertyInfo prop = Application.PropertyInfos.GetInfo("ElWire.ConstructDivisionID");
			if (prop == null)
			{
				return false;
			}
			string str;
			UInt32 ConstructionID = 0;
			bool existConstructDivisionID;
			str = null;
			existConstructDivisionID = false;

			// If the entity has no construction division value, the first article mark with the
			// typed name is taken.
			if (ent.GetParameter(prop.ParameterName, ref str))
			{
				ConstructionID = StringConvert.ToUInt32(str);
				existConstructDivisionID = true;
			}
			object tmp = null;
			// "First" follows the key order of the article mark dictionary.
			foreach (uint key in this.Database.ArticleMarkSetting.Infos.Keys)
			{
				ArticleMarkInfo articleMark = this.Database.ArticleMarkSetting.Infos[key];

				if (articleMark.Name != value)
				{
					continue;
				}

				if (tmp == null)
				{
					tmp = key;
				}

				if (!existConstructDivisionID)
				{
					articleMarkID = key;
					return true;
				}
				// A mark whose construction ID equals the entity's construction division is
				// preferred; otherwise the first name match is used.
				if (articleMark.ConstructionID == ConstructionID)
				{
					articleMarkID = key;
					return true;
				}
			}
			if (tmp != null)
			{
				articleMarkID = (uint)tmp;
				return true;
			}
			return false;
		}

		protected bool TryGetConstructionID(string value, ref uint constructionID)
		{
			uint id = this.Database.ConstructDivisionSetting.Infos.Find(value);
			// Find returns 0 for an unknown name, so 0 counts as no match and the output is left
			// untouched.
			if (id != 0)
			{
				constructionID =id;
				return true;
			}
			return false;
		}

		protected bool TryReplaceElLoadCapacity(DbEntity ent, ref string key, ref string value)
		{
			double tmp;
			// When the typed unit is not a property of the entity but its thousandfold partner is,
			// both the key and the value are moved to the partner.
			StringCollection parameterIDs = ent.GetPropertyIDs();
			// 容量単位がVAの場合、定格消費電力[kVA]に設定されている場合にのみ設定できる。
			if ((key == "ElAppliances.ElLoadCapacityVA") &&
				(parameterIDs.Contains("ElAppliances.ElLoadCapacityKVA")
				))
			{
				key = "ElAppliances.ElLoadCapacityKVA";
				// Example: "1500" for the VA key becomes "1.5" under the kVA key; text that does
				// not parse keeps its wording but still has its key switched, and true is
				// returned.
				if (double.TryParse(value, out tmp))
				{
					// KVAへ変換
					tmp = (tmp) / 1000;
					value = tmp.ToString();
				}
				return true;
			}
			if ((key == "ElAppliances.ElLoadCapacityKVA") &&
				(parameterIDs.Contains("ElAppliances.ElLoadCapacityVA")
				))
			{
				key = "ElAppliances.ElLoadCapacityVA";
				if (double.TryParse(value, out tmp))
				{
					// VAへ変換
					tmp = (tmp) * 1000;
					value = tmp.ToString();
				}
				return true;
			}

			// 容量単位がWの場合、定格消費電力[kW]に設定されている場合にのみ設定できる。
			if ((key == "ElAppliances.ElLoadCapacityW") &&
				(parameterIDs.Contains("ElAppliances.ElLoadCapacityKW")
				))
			{
				key = "ElAppliances.ElLoadCapacityKW";
				if (double.TryParse(value, out tmp))
				{
					// kWへ変換
					tmp = (tmp) / 1000;
					value = tmp.ToString();
				}
				return true;
			}
			if ((key == "ElAppliances.ElLoadCapacityKW") &&
				(parameterIDs.Contains("ElAppliances.ElLoadCapacityW")
				))
			{
				key = "ElAppliances.ElLoadCapacityW";
				if (double.TryParse(value, out tmp))
				{
					// Wへ変換
					tmp = (tmp) * 1000;
					value = tmp.ToString();
				}
				return true;
			}

			// False means the key was not one of the four capacity keys or no partner property
			// exists; key and value are left unchanged.
			return false;
		}

//< 設置場所毎使用容量計算 開始 >

		/// <summary>
		/// 指定した図形要素の要素ツリ－のパラメ－タを取得して返す。
		/// </summary>
		/// <param name="settingToExternal">保管先切り替え形式</param>
		/// <param name="externalID">外部参照ID</param>
		/// <param name="entityID">図形要素ID</param>
		/// <param name="strParamKeys"></param>
		/// <param name="circuitTypeSetting"></param>
		/// <returns>要素ツリ－のパラメ－タ</returns>
		public SettingsProvider GetEntityTreeParameters(bool settingToExternal, uint externalID, uint entityID, string[] strParamKeys, ElectricCircuitTypeSetting circuitTypeSetting)
		{
			// Delegates to the drawing document, so this command's document must be a
			// ValleLia.Drawing.Document or the cast throws.
			SettingsProvider params2 =
				((ValleLia.Drawing.Document)this.document).GetEntityTreeParameters(settingToExternal, externalID, entityID, strParamKeys, circuitTypeSetting);

			return params2;
		}
		private Dictionary<ElectricCircuitNumberInfo, List<FacilityEntity>> GetElBoardConnectingMachines(List<DbEntities> allEntities)
		{
			Dictionary<ElectricCircuitNumberInfo, List<FacilityEntity>> machineLists = new Dictionary<ElectricCircuitNumberInfo, List<FacilityEntity>>();
			foreach (DbEntities allEntity in allEntities)
			{
				foreach (DbEntity ent in allEntity)
				{
					FacilityEntity machine = ent as FacilityEntity;
					if (machine == null)
					{
						continue;
					}

					if (machine.EnablePropertyElParentBoard == false)
					{
						continue;
					}
					
					// 電気設備取付器具枠,電気設備取付器具枠(複数),
					// 計画空間,分電装置一覧枠,電気設備内容枠,ブリンクパーティション
					// のいずれかに該当するか
					if ((machine.IsElectricDesignSymbol() == false) && (!(machine.IsBlinkPartitionEntity())))
					{
						continue;
					}
					
					// 分電盤の名称、回路の種別、回路番号、枝番を取得する。
					string boardName = machine.ElParentBoardName;
					// Entities without a board name or circuit number belong to no circuit and are
					// dropped.
					if (string.IsNullOrEmpty(boardName))
					{
						continue;
					}
					string numberName = machine.ElCircuitNumberName;
					if (string.IsNullOrEmpty(numberName))
					{
						continue;
					}
					string subscript = machine.ElCircuitNumberSubScript;
					// A null subscript is normalized to empty so that null and empty give the same
					// key.
					if (string.IsNullOrEmpty(machine.ElCircuitNumberSubScript))
					{
						subscript = "";
					}
					ElectricCircuitType circuitType = machine.ElCircuitType;
					
					// ディクショナリのKeyを分電盤名称、回路の種別、回路番号、枝番で設定する。
					ElectricCircuitNumberInfo key = new ElectricCircuitNumberInfo(boardName, circuitType, numberName, subscript);
					
					// ディクショナリのKeyの回路番号毎に、出力対象リストを追加する。
					List<FacilityEntity> targetList = null;
					// Creates the group list the first time a key is seen, then appends each
					// further entity with that key.
					if (!machineLists.TryGetValue(key, out targetList))
					{
						targetList = new List<FacilityEntity>();
						machineLists[key] = targetList;
					} // end of if [targetList null]
					targetList.Add(machine);
				} // end of foreach [DbEntity at allEntity]
			} // end of foreach [DbEntities entities in entitiesPallet]

			return machineLists;
		}
		public Dictionary<ElectricCircuitNumberInfo, Tuple<string, string, int>> GetElBoardLoadCapacityAutoSumInfos()
		{
			List<DbEntities> enents = new List<DbEntities>();
			DbEntities ents;
			Type t = typeof(FacilityEntity);
			// The current database comes first, then every external reference database, so the
			// sums cover referenced drawings too.
			ents = this.database.FindEntities(t);

			enents.Add(ents);
			foreach (ExternalReferenceDatabases.Item v in this.Database.ExternalReferenceDatabases)
			{
				Database extdb = v.Database;

				enents.Add(extdb.FindEntities(typeof(FacilityEntity)));
			}

			return GetElBoardLoadCapacityAutoSumInfos(GetElBoardConnectingMachines(enents));
		}
		private Dictionary<ElectricCircuitNumberInfo, Tuple<string, string, int>> GetElBoardLoadCapacityAutoSumInfos(Dictionary<ElectricCircuitNumberInfo, List<FacilityEntity>> machineLists)
		{
			Dictionary<ElectricCircuitNumberInfo, Tuple<string, string, int>> sumInfos = new Dictionary<ElectricCircuitNumberInfo, Tuple<string, string, int>>();
			string co = null;
			foreach (ElectricCircuitNumberInfo numberName in machineLists.Keys)
			{
				List<FacilityEntity> machinesInCircuitTree = null;
				if (!machineLists.TryGetValue(numberName, out machinesInCircuitTree))
				{
					continue;
				}
				// Per group, sumLoadCapacity totals the VA values, sumReqCapacity holds the first
				// value read, and isLesserValueFromInputValueExists turns on when any later value
				// differs from it.
				double sumLoadCapacity = 0.0;
				double sumReqCapacity = 0.0;
				int count = 0;
				bool isLesserValueFromInputValueExists = false;
				bool isSameCapacity = false;
				foreach (FacilityEntity machine in machinesInCircuitTree)
				{
					co = null;
					if (machine.GetParameter("ElLoadCapacityVA", ref co))
					{
						double loadCapacityTmp = 0;
						if (!string.IsNullOrEmpty(co))
						{
							// An empty parameter counts as 0 VA, but it still takes part in the
							// sameness check.
							loadCapacityTmp = StringConvert.ToDouble(co);
						}
						sumLoadCapacity += loadCapacityTmp;
						// 入力値優先回避閾値計算用
						if (!isSameCapacity)
						{
							sumReqCapacity = loadCapacityTmp;
							isSameCapacity = true;
						}
						else
						{
							if (sumReqCapacity != loadCapacityTmp)
							{
								isLesserValueFromInputValueExists = true;
							}
						}
					}
					// Every entity in the group is counted, including ones without a VA parameter.
					count++;
				} // end of foreach [FacilityEntity machine in machinesAtCircuitNumber] (by numberAndSubscriptList)
				// reqCapacity : 電気設備取付器具枠の容量が全て同じ場合のその容量
				string tmpString;
				// Example: 100, 100 and 100 give ("300", "100", 3); 100 and 200 give ("300", "",
				// 2); a group with no VA parameters gives ("0", "0", n).
				if (isLesserValueFromInputValueExists)
				{
					tmpString = "";
				}
				else
				{
					tmpString = sumReqCapacity.ToString();
				}
				var p = new Tuple<string, string, int>(sumLoadCapacity.ToString(), tmpString, count);
				sumInfos[numberName] = p;
			}
			return sumInfos;
		}

		//< 設置場所毎使用容量計算 終了 >
		protected void GetUpdatedElectricBoardManagementInfoAndMainLineManagementInfo(ref ValleLia.Tools.ElectricBoardManagementInfo boardManagementInfo, ref ValleLia.Tools.ElectricMainLineManagementInfo mainLineManagementInfo)
		{
			// Both outputs stay null unless both management entities exist.
			boardManagementInfo = null;
			mainLineManagementInfo = null;

			ValleLia.Entities.Facility.ElectricBoardManagementInfo infoEntity = GetElectricBoardManagementInfoEntity();
			if (infoEntity == null)
			{
				return;
			}

			ValleLia.Entities.Facility.ElectricMainLineManagementInfo infoEntity2 = GetElectricMainLineManagementInfoEntity();
			if (infoEntity2 == null)
			{
				return;
			}

			boardManagementInfo = infoEntity.GetElectricBoardManagementInfo();
			mainLineManagementInfo = infoEntity2.GetElectricMainLineManagementInfo();

			// Each board of this database that connects to a parent main line and has no board
			// item yet gets a new item with its board name, linked by an entity key without an
			// external ID.
			foreach (DbEntity ent in this.database.FindEntities())
			{
				FacilityEntity fe = ent as FacilityEntity;
				if (fe == null)
				{
					continue;
				}
				if (fe.IsElBoard() == false)
				{
					continue;
				}
				if (fe.ConnectElParentMainLine == false)
				{
					continue;
				}

				EntityKey key = new EntityKey(ent.ID);
				UInt32Collection boardIDs = null;

				if (boardManagementInfo.TryGetBoardIDs(key, ref boardIDs) == false)
				{
					uint newBoardItemID = boardManagementInfo.AddBoardItem(fe.ElBoardName);
					ElectricBoardManagementInfoBoardItem item = null;
					if (boardManagementInfo.TryGetBoardItem(newBoardItemID, ref item))
					{
						item.LinkEntity(key);
					}
				}
			}
			EntityKeys enKeys = new EntityKeys();
			foreach (ExternalReferenceDatabases.Item v in this.database.ExternalReferenceDatabases)
			{
				foreach (DbEntity ent in v.Database.FindEntities())
				{
					FacilityEntity fe = ent as FacilityEntity;
					if (fe == null)
					{
						continue;
					}
					if (fe.IsElBoard() == false)
					{
						continue;
					}
					if (fe.ConnectElParentMainLine == false)
					{
						continue;
					}

					// External boards are keyed by their database's external ID, and every such
					// key is recorded in enKeys so that the sweep below can tell current boards
					// from stale ones.
					EntityKey key = new EntityKey(v.Database.ExternalID, ent.ID);
					enKeys.Add(key);

					UInt32Collection boardIDs = null;

					if (boardManagementInfo.TryGetBoardIDs(key, ref boardIDs) == false)
					{

						uint newBoardItemID = boardManagementInfo.AddBoardItem(fe.ElBoardName);
						ElectricBoardManagementInfoBoardItem item = null;
						if (boardManagementInfo.TryGetBoardItem(newBoardItemID, ref item))
						{
							item.LinkEntity(key);
						}
					}
				}
			}

			// Taken as a snapshot array so the loop walks a fixed set of keys while DeleteEntity
			// changes the management info.
			EntityKey[] keys = boardManagementInfo.BoardIDsOfEntityKeys.Keys.ToArray();
			for (int i = 0; i < keys.Length; ++i)
			{
				EntityKey key = keys[i];
				// Keys with external ID 0 belong to this database and are never removed here.
				if (key.ExternalID == 0)
				{
					continue;
				}
				if (enKeys.Contains(key))
				{
					continue;
				}

				// 外部参照に存在しなくなった分電盤を分電装置記録情報から削除する
				uint[] lineIDs = null;
				uint boardItemID = 0;
				uint branchID = 0;
				int branchIndex = -1;
				if (boardManagementInfo.DeleteEntity(key,
					ref lineIDs, ref boardItemID, ref branchID, ref branchIndex))
				{
					// The main lines that belonged to the deleted board are removed as well, so
					// the main-line info refers only to boards that remain.
					foreach (uint id in lineIDs)
					{
						mainLineManagementInfo.RemoveMainLines(id);
					}
					// A board item ID of 0 means no branch was attached, so there is no branch to
					// remove.
					if (boardItemID != 0)
					{
						mainLineManagementInfo.RemoveBranch(boardItemID, branchID, branchIndex);						
					}
				}
			}
			// Runs last, after the board items are added and removed, and stores the document's
			// freshly built auto-sum equipment infos.
			boardManagementInfo.SetAutoSumEquipmentInfos(this.document.CreateElectricBoardAutoSumEquipmentInfos());
		}
	}
}
