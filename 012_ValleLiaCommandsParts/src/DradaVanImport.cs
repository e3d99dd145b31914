/*
 * Imports an equipment workbook, read with SpreadsheetGear, in one of two modes chosen on the
 * panel. One mode places air-conditioning and ventilation parts listed one per row; the other
 * updates refrigerant pipe diameters and model-name properties on entities matched by GUID. Two
 * internal XML files describe the workbook layouts, and the workbook's format version, kept in
 * excelFileVersion, selects either a fixed layout or a column map from those files. In placement
 * mode each row becomes a PartsArrInfoEx and its part is looked up in local and shared maker parts
 * trees. The user then confirms the rows in a selection dialog and the base arrangement code
 * places them, calling the overrides here for height offsets, for positions of parts outside rooms
 * and for entity tree folders. Each start-button press runs one mode once and then ends the
 * command.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.XPath;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using SpreadsheetGear;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// メルBIM連携 コマンド
	/// </summary>
	public partial class DradaVanImport : BimPartsArrangementCommon
	{
        #region == 定数 ==

        /// <summary>
        /// 空調設備 : 記号
        /// </summary>
        private const string ColumnAirCondSymbol = "A";

        /// <summary>
        /// 空調設備 : 系統記号
        /// </summary>
        private const string ColumnAirCondSystem = "B";

        /// <summary>
        /// 空調設備 : 階
        /// </summary>
        private const string ColumnAirCondFloor = "C";

        /// <summary>
        /// 空調設備 : 室名
        /// </summary>
        private const string ColumnAirCondRoom = "E";

        /// <summary>
        /// 空調設備 : 室GUID
        /// </summary>
        private const string ColumnAirCondRoomGUID = "F";

        /// <summary>
        /// 空調設備 : 設備名称
        /// </summary>
        private const string ColumnAirCondPartsName = "G";

        /// <summary>
        /// 空調設備 : 台数
        /// </summary>
        private const string ColumnAirCondCount = "I";

        /// <summary>
        /// 空調設備 : 記号BIMファミリ符号
        /// </summary>
        private const string ColumnAirCondFrequency = "J";

        /// <summary>
        /// 空調設備 : 機器符号
        /// </summary>
        private const string ColumnAirCondModel = "N";

        /// <summary>
        /// 換気設備 : 系統記号
        /// </summary>
        private const string ColumnVentSystem = "A";

        /// <summary>
        /// 換気設備 : 階
        /// </summary>
        private const string ColumnVentFloor = "B";

        /// <summary>
        /// 換気設備 : 室名
        /// </summary>
        private const string ColumnVentRoom = "D";

        /// <summary>
        /// 換気設備 : 室GUID
        /// </summary>
        private const string ColumnVentRoomGUID = "E";

        /// <summary>
        /// 換気設備 : 設備名称
        /// </summary>
        private const string ColumnVentPartsName = "F";

        /// <summary>
        /// 換気設備 : 台数
        /// </summary>
        private const string ColumnVentCount = "G";

        /// <summary>
        /// 換気設備 : 記号
        /// </summary>
        private const string ColumnVentFrequency = "H";

        /// <summary>
        /// 換気設備 : 機器分類1
        /// </summary>
        private const string ColumnVentClass1 = "I";

        /// <summary>
        /// 換気設備 : 機器分類2
        /// </summary>
        private const string ColumnVentClass2 = "J";

        /// <summary>
        /// 換気設備 : 機器分類3
        /// </summary>
        private const string ColumnVentClass3 = "K";

		#endregion

		#region == クラス == 高さ情報

		/// <summary>
		/// 高さ情報
		/// </summary>
		private class PartsArrInfoEx : PartsArrangementInfo
		{
			#region == 列挙体 ==

			/// <summary>
			/// パーツの種類
			/// </summary>
			public enum PartsType
			{
				/// <summary>
				/// 未知
				/// </summary>
				Unknown,

				/// <summary>
				/// 空調
				/// </summary>
				AirConditioning,

				/// <summary>
				/// 換気
				/// </summary>
				Ventilation,
			}

			#endregion

			#region == 公開フィールド ==

			/// <summary>
			/// 空調/換気
			/// </summary>
			public PartsType Type;

			/// <summary>
			/// システム名
			/// </summary>
			public string SystemName;

			/// <summary>
			/// BIMFamId/記号
			/// </summary>
			public string Frequency;

			/// <summary>
			/// 高さオフセット
			/// </summary>
			public double HeightOffset;

			#endregion

			#region == 非公開フィールド ==

			/// <summary>
			/// 室GUID
			/// </summary>
			private string roomGUID;

			#endregion

			#region == コンストラクタ ==

			/// <summary>
			/// 引数には<paramref name="infoEx"/> を指定します。
			/// </summary>
			/// <param name="infoEx"></param>
			public PartsArrInfoEx(PartsArrInfoEx infoEx) : base(infoEx)
			{
				// Copies the fields this subclass adds on top of what the base constructor copies.
				// A null source leaves Type as Unknown, the strings null and HeightOffset 0.0,
				// which is how the parameterless constructor builds a blank row record.
				if (infoEx != null)
				{
					Type = infoEx.Type;
					SystemName = infoEx.SystemName;
					Frequency = infoEx.Frequency;
					HeightOffset = infoEx.HeightOffset;
					roomGUID = infoEx.roomGUID;
				}
			}

			/// <summary>
			/// 引数を持たない場合は<c>null</c>を指定します。
			/// </summary>
			public PartsArrInfoEx() : base(null)
			{
			}

			#endregion

			#region == プロパティ ==

			/// <summary>
			/// 室GUID
			/// </summary>
			public override string RoomGUID
			{
				// Backed by a field of this class, so the GUID set by LoadFloorRoom is carried
				// across by the copy constructor into clones.
				get { return roomGUID; }
				set { roomGUID = value; }
			}

			#endregion

			#region == 公開メソッド ==

			/// <summary>
			/// 複製を作成します。
			/// </summary>
			/// <returns>複製</returns>
			public override PartsArrangementInfo Clone()
			{
				// Returning the subclass copy keeps Type, SystemName, Frequency, HeightOffset and
				// the room GUID on clones; GetHeightOffset and the tree builder cast infos back to
				// PartsArrInfoEx and would otherwise find nothing.
				return new PartsArrInfoEx(this);
			}

			#endregion
		}

		#endregion

		#region == クラス == Excel部屋情報

		/// <summary>
		/// 部屋情報
		/// </summary>
		private class ExcelFloorRoomInfo
		{
			/// <summary>
			/// Holds column letters, not values: LoadFloorRoom appends the row number to each, so
			/// GuidColumn "F" on row 7 reads cell F7.
			/// </summary>
			public string GuidColumn;
			public string FloorColumn;
			public string RoomColumn;
		}

		#endregion

		#region == 設定値 ==

		/// <summary>
		/// 設定値をまとめるクラス。
		/// </summary>
		private class SettingStrings
		{
			/// <summary>
			/// Each registered key set is one inner list. Sets of different lengths never match one
			/// another, so the one-string air-conditioning keys and the three-string ventilation
			/// keys can use the same type.
			/// </summary>
			private List<List<string>> list;

			/// <summary>
			/// インスタンスを初期化します。
			/// </summary>
			public SettingStrings()
			{
				list = new List<List<string>>();
			}

			/// <summary>
			/// リストを検索し、引数と一致するものがあれば<c>true</c>を返します。
			/// 一致したリストの<paramref name="heightKey"/>に高さの設定状態を表す文字列を返します。
			/// </summary>
			/// <param name="strA">検索キー 機器分類</param>
			/// <param name="strB">検索キー 型式</param>
			/// <param name="strC">検索キー 種類</param>
			/// <param name="heightKey">発見したキー文字列を返します。</param>
			/// <remarks><paramref name="heightKey"/>には標準パーツを配置して良いかの目安となる文字列「天井」「壁」「床」などを返します。</remarks>
			/// <returns></returns>
			public bool Find(string strA, string strB, string strC, ref string heightKey)
			{
				// The three keys are compared position by position, and only against entries
				// registered with three strings.
				return FindStrs(ref heightKey, strA, strB, strC);
			}

			/// <summary>
			/// リストを検索し、引数と一致するものがあれば<c>true</c>を返します。
			/// 一致したリストの<paramref name="heightKey"/>に高さの設定状態を表す文字列を返します。
			/// </summary>
			/// <param name="str">検索キー</param>
			/// <param name="heightKey">発見したキー文字列を返します。</param>
			/// <remarks><paramref name="heightKey"/>には標準パーツを配置して良いかの目安となる文字列「天井」「壁」「床」などを返します。</remarks>
			/// <returns></returns>
			public bool Find(string str, ref string heightKey)
			{
				// A single key can only match entries registered through Add(string).
				return FindStrs(ref heightKey, str);
			}

			/// <summary>
			/// リストに追加します。
			/// </summary>
			/// <param name="strA">機器分類</param>
			/// <param name="strB">型式</param>
			/// <param name="strC">種類</param>
			public void Add(string strA, string strB, string strC)
			{
				AddStrs(strA, strB, strC);
			}

			/// <summary>
			/// リストに文字列を追加します。
			/// </summary>
			/// <param name="str">文字列</param>
			public void Add(string str)
			{
				AddStrs(str);
			}

			/// <summary>
			/// リストに項目を追加します。
			/// </summary>
			/// <param name="strs">追加した文字列のセット</param>
			private void AddStrs(params string[] strs)
			{
				// Stores the argument array as a new key set without checking for duplicates, so
				// adding the same set twice just makes a second identical entry.
				list.Add(new List<string>(strs));

				if (Application.get_Debug("DradaVanImportDebug"))
				{
					StringCollection coll = new StringCollection();
					foreach (List<string> strings in list)
					{
						coll.Add(String.Join("\n", strings));
					}
				}
				GC.KeepAlive(this);
			}

			/// <summary>
			/// 検索文字列のセットが、登録したリストと一致するかどうかを調べます。
			/// </summary>
			/// <param name="heightKey">発見したキー文字列を返します。</param>
			/// <param name="strs">検索する文字列のセット</param>
			/// <returns>検索したセットと、登録したリストのセットが一致していれば<c>true</c>、相異があれば<c>false</c></returns>
			/// <remarks><paramref name="heightKey"/>には標準パーツを配置して良いかの目安となる文字列「天井」「壁」「床」などを返します。</remarks>
			private bool FindStrs(ref string heightKey, params string[] strs)
			{
				string target;
				int strsCount, matchCount;
				String str;
				List<string> halfChars;
				int i, j;
				List<string> hList;
				int count, j2;
				string space;
				string full;

				// full and space are parallel strings: a character found at index j in space is
				// replaced by the character at index j in full. This turns half-width digits, the
				// space and both parentheses into the full-width forms that the registered keys
				// are written in.
				full = "０１２３４５６７８９" + "　（）";
				space = "0123456789" + " ()";

				halfChars = new List<string>();
				strsCount = 0;

				// 全角半角を調整する
				for (j2 = 0; j2 < strs.Length; j2++)
				{
					target = strs[j2];
					// Leading and trailing white space is dropped before the empty check, so a
					// cell holding only spaces counts as an empty key.
					target = target.Trim();

					str = "";

					// 文字がない。
					if (string.IsNullOrEmpty(target))
					{
						// 空文字の数を数える
						strsCount++;
					}
					else
					{
						for (i = 0; i < target.Length; i++)
						{
							// Characters not found in space are copied unchanged. Example:
							// "カセット形(4方向)" becomes "カセット形（４方向）" and then equals a registered
							// air-conditioning key.
							j = space.IndexOf(target[i]);
							if (0 <= j)
								str += full[j];
							else
								str += target[i];
						}
					}

					// 検索文字列を半角から全角に置き換える。
					halfChars.Add(str);
				}
				// An empty key still takes its position in halfChars as "". When every key is
				// empty, the lookup fails at once and heightKey keeps its incoming value.
				if (halfChars.Count == strsCount)
				{
					GC.KeepAlive(this);
					return false;
				}

				foreach (List<string> strings in list)
				{
					hList = strings;

					// The length check makes a three-key search skip every one-key entry, and the
					// other way round.
					if (hList.Count != halfChars.Count)
						continue;

					matchCount = 0;
					count = hList.Count;
					for (j = 0; j < count; j++)
					{
						// Uses ordinal string equality after normalization, so letter case and any
						// width difference other than the converted characters still count as a
						// mismatch.
						if (hList[j] == halfChars[j])
							matchCount++;
					}

					// 一致した
					if (matchCount == count)
					{
						// Every match yields the same key "天井", whichever entry matched; both
						// callers store it in RoomHeightKey.
						heightKey = "天井";
						GC.KeepAlive(this);
						return true;
					}
				}

				// When nothing matches, heightKey is left as it was; both callers preset it to ""
				// and so return "" in that case.
				return false;
			}
		}

		#endregion

		#region == 構造体 ==

        /// <summary>
        /// 冷媒径の情報を持つ
        /// </summary>
		private partial struct RefrigerantSize
		{
			/// <summary>
			/// 液管径 mm単位
			/// </summary>
			public double Liquid;
			/// <summary>
			/// 低圧ガス管径 mm単位
			/// </summary>
			public double OutGas;
			/// <summary>
			/// 高圧ガス管径 mm単位 nullの場合2管式
			/// </summary>
			public double? InGas;

			/// <summary>
			/// 等しいかどうか
			/// </summary>
			/// <param name="other">比較するサイズ情報</param>
			/// <returns><paramref name="other"/>と等しければ<c>true</c>。</returns>
			public bool IsEqual(RefrigerantSize other)
			{
				// Each diameter is compared with Calc.IsNearValue rather than ==, so values parsed
				// from entity properties and from sheet text can differ slightly and still count
				// as equal.
				if (Calc.IsNearValue(Liquid, other.Liquid) == false)
					return false;
				if (Calc.IsNearValue(OutGas, other.OutGas) == false)
					return false;
				// InGas decides the pipe type. Two values are compared with tolerance, and two
				// nulls (both two-pipe) are equal. One null and one value means a two-pipe size
				// against a three-pipe size, which is never equal.
				if (InGas.HasValue && other.InGas.HasValue)
				{
					if (Calc.IsNearValue(InGas.Value, other.InGas.Value))
						return true;
					return false;
				}
				if (InGas.HasValue == false && other.InGas.HasValue == false)
					return true;
				
				return false;
			}
		}

		#endregion

		#region == クラス == 冷媒Excel情報

		/// <summary>
		/// Excel読み込み用の情報
		/// </summary>
		private class RefrigerantInfo
		{
			#region == 非公開フィールド ==

			/// <summary>
			/// GUID/冷媒管径情報
			/// </summary>
			public Dictionary<string, RefrigerantSize> sizeDict;
			/// <summary>
			/// GUID/型番情報
			/// </summary>
			public Dictionary<string, string> modelNameDict;

			#endregion

			#region == コンストラクタ ==

			/// <summary>
			/// 初期状態のインスタンスを構築します。
			/// </summary>
			public RefrigerantInfo()
			{
				// Both dictionaries are keyed by the GUID text exactly as read from the sheet.
				// RunSelectRefrigerant matches entity GUIDs with ContainsKey under the default
				// comparer, so the match is case-sensitive.
				sizeDict = new Dictionary<string, RefrigerantSize>();
				modelNameDict = new Dictionary<string, string>();
			}

			#endregion

			#region == プロパティ ==

            /// <summary>
            /// 冷媒径の情報
            /// <para>辞書プロパティ キー GUID</para>
            /// <para>辞書プロパティ 値 冷媒径の情報</para>
            /// </summary>
			public Dictionary<string, RefrigerantSize> SizeDict
			{
				get { return sizeDict; }
			}

            /// <summary>
            /// 型番の情報
            /// <para>辞書プロパティ キー GUID</para>
            /// <para>辞書プロパティ 値 型番の情報</para>
            /// </summary>
            public Dictionary<string, string> ModelNameDict
			{
				get { return modelNameDict; }
			}

			/// <summary>
			/// 情報がないかどうか
			/// </summary>
			/// <remarks>冷媒径情報と型番情報がすべて空の場合<c>true</c>を返す。</remarks>
			public bool IsEmpty
			{
				get
				{
					// True only when neither dictionary has an entry, that is, when no row of the
					// sheet carried a GUID.
					if (sizeDict.Count == 0 && modelNameDict.Count == 0)
					{
						GC.KeepAlive(this);
						return true;
					}
					GC.KeepAlive(this);
					return false;
				}
			}

			#endregion
		}

		#endregion

		#region == クラス == 質問配管情報

		/// <summary>
        /// 質問配管情報
		/// </summary>
		private class QuestionPartInfo
		{
			/// <summary>
			/// 質問配管
			/// </summary>
			public FacilityEntity fEntity;

            /// <summary>
            /// ルートのDictionary
            /// </summary>
			public DbEntitiesDictionary RouteDict;

			/// <summary>
			/// ピックアップ配管全部のリスト
			/// </summary>
			/// <returns>ピックアップされた配管一覧</returns>
			public List<FacilityEntity> PickupRouteEntityList()
			{
				// Each value in RouteDict is a collection of entities. From each collection only
				// the first FacilityEntity that reports IsRoute is taken, so the result holds at
				// most one route entity per collection.
				FacilityEntity rEntity;
                List<FacilityEntity> result;

				result = new List<FacilityEntity>();
				foreach (var val in RouteDict.Values)
				{
					foreach (DbEntity entity in val)
					{
						
						rEntity = entity as FacilityEntity;
						if (rEntity == null)
							continue;
						if (rEntity.IsRoute() == false)
							continue;

						// ルート分類される配管をピックアップします
						result.Add(rEntity);
						// Leaves the inner loop after the first route, so later entities of the
						// same collection are not added.
						break;
					}
				}
				GC.KeepAlive(this);
                return result;
			}
		}

		#endregion

		#region == クラス == 質問配管情報のリスト

        /// <summary>
        /// 質問配管情報のリスト
        /// </summary>
		[DefaultMember("Item")]
		private class QuestionPartInfos : List<QuestionPartInfo>
		{
			/// <summary>
			/// 含む配管を持っている<see cref="QuestionPartInfo"/> を見つけます。
			/// </summary>
			/// <param name="fentity">配管</param>
			/// <returns>見つかれば <see cref="QuestionPartInfo"/>、見つからなければ <c>null</c></returns>
			public QuestionPartInfo FindContainsRoute(FacilityEntity fentity)
			{
                // Returns the first question part in list order that has any route collection
                // holding the entity's ID. The refrigerant update treats null as "not on a
                // question-part route" and then updates only the pipe itself.
                foreach (QuestionPartInfo qInfo in this)
				{
					foreach (DbEntities val in qInfo.RouteDict.Values)
					{
						if (val.Contains(fentity.ID))
							return qInfo;
					}
				}
				return null;
			}
		}

		#endregion

		#region == クラス == 冷媒系統

		/// <summary>
		/// 冷媒系統
		/// <para><see cref="DbEntities"/> から継承しています。</para>
		/// </summary>
		[DefaultMember("Item")]
		private class RefrigerantSystem : DbEntities
		{
            #region == 非公開フィールド ==

            /// <summary>
            /// 質問部品群
            /// </summary>
			private QuestionPartInfos questionPartInfos;

			#endregion

			#region == クリエータ ==

			/// <summary>
			/// 配管からインスタンスを構築します。
			/// </summary>
			/// <param name="fentity">対象の配管</param>
			/// <returns></returns>
			public static RefrigerantSystem CreateInstance(FacilityEntity fentity)
			{
                DbEntities fEntities;
                RefrigerantSystem sys;

                fEntities = null;
				// When the pipe has a container, the container supplies every entity of its
				// refrigerant system; the second argument is passed as true.
				var container = fentity.GetContainer();
				if (container != null)
				{
					fEntities = container.GetRefrigerantSystemEntities(fentity, true);
				}
				// Without a container, or when the container returns null, the system is made of
				// the given pipe alone, so a later Find for that pipe still matches it.
				if (fEntities == null)
				{
					fEntities = new DbEntities();
					fEntities.Add(fentity);
				}
				sys = new RefrigerantSystem();
				// The whole collection is added in one call, so Contains can test membership by ID
				// for every pipe of the system.
				sys.Add(fEntities);
				return sys;
			}

			#endregion

			#region == 公開メソッド ==

			/// <summary>
			/// 配管がこの系統に含まれているかどうかを調べます。
			/// </summary>
			/// <param name="fentity">チェックする配管</param>
			/// <returns>含まれていれば<c>true</c>、含まれていなければ<c>false</c></returns>
			public bool Contains(FacilityEntity fentity)
			{
				// Membership is tested by entity ID only, through the base DbEntities.Contains.
				bool result = base.Contains(fentity.ID);
				GC.KeepAlive(this);
				return result;
			}

			/// <summary>
			/// インスタンスの質問部品リストを取得します。
			/// </summary>
			/// <returns></returns>
			public QuestionPartInfos GetQuestionPartInfos()
			{
				// Built on the first call and cached. Later changes to the system's members or to
				// their question parts are not seen by this instance.
				if (questionPartInfos == null)
				{
					questionPartInfos = new QuestionPartInfos();

					foreach (DbEntity val in this)
					{
						FacilityEntity fEnt = val as FacilityEntity;
						if (fEnt == null)
							continue;
						// Only entities that report IsQuestionParts get an entry, each holding the
						// routes that GetRoutesWithQuestionParts returns for it.
						if (fEnt.IsQuestionParts())
						{
							QuestionPartInfo qInfo = new QuestionPartInfo();
							qInfo.fEntity = fEnt;
							qInfo.RouteDict = fEnt.GetRoutesWithQuestionParts();

							questionPartInfos.Add(qInfo);
						}
					}
				}
				GC.KeepAlive(this);
				return questionPartInfos;
			}

			#endregion
		}

		#endregion

		#region == クラス == 冷媒系統のリスト

		/// <summary>
		/// 冷媒系統のリスト
		/// </summary>
		[DefaultMember("Item")]
		private class RefrigerantSystems : List<RefrigerantSystem>
		{
            #region == 公開メソッド ==

            /// <summary>
            /// 指定した冷媒管に接続している <see cref="RefrigerantSystem"/> インスタンスを取得します。
            /// </summary>
            /// <param name="fent">冷媒管</param>
            /// <returns>見つからない場合 <c>null</c>、見つかれば <see cref="RefrigerantSystem"/> インスタンス</returns>
            public RefrigerantSystem Find(FacilityEntity fent)
			{
				// Searches in insertion order; the first system containing the pipe is returned.
				foreach (RefrigerantSystem val in this)
				{
					if (val.Contains(fent))
						return val;
				}
				return null;
			}
            /// <summary>
            /// <see cref="RefrigerantSystem"/> を追加します。
            /// </summary>
            /// <param name="fent">冷媒管</param>
            /// <returns>追加された <see cref="RefrigerantSystem"/></returns>
            public RefrigerantSystem AddSystem(FacilityEntity fent)
			{
				RefrigerantSystem sys;
				
				// Builds the system from the given pipe and appends it. RunSelectRefrigerant calls
				// Find first, so each refrigerant system is built at most once per run.
				sys = RefrigerantSystem.CreateInstance(fent);
				Add(sys);
				return sys;
			}

            #endregion
        }

		#endregion

        #region == 非公開フィールド ==

        /// <summary>
        /// 空調機設定キー
        /// </summary>
        private SettingStrings acSettingKeys;

        /// <summary>
        /// 換気設定キー
        /// </summary>
        private SettingStrings ventSettingKeys;

        /// <summary>
        /// インポート用Excel書式の内部XMLファイルを読み込むリーダー
        /// </summary>
        private DradaVanXmlReader xmlImportReader;

        /// <summary>
        /// エクスポート用Excel書式の内部XMLファイルを読み込むリーダー
        /// </summary>
        private DradaVanXmlReader xmlExportReader;

        /// <summary>
        /// パネル
        /// </summary>
        private DradaVanImportPanel panel;

        /// <summary>
        /// Excel書式Version（Excelから読み込む）
        /// </summary>
        private string excelFileVersion;

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        private string errormessage;

        #endregion

		#region == コンストラクタ ==

		/// <summary>
		/// インスタンスの初期化をします。
		/// </summary>
		public DradaVanImport()
		{
            // 空調設定を作成する
            acSettingKeys = new SettingStrings();
            // Single-string keys compared with the model text in column N of 1.0-equivalent
            // air-conditioning sheets. Digits and parentheses are full-width here because FindStrs
            // converts the input to that form.
            acSettingKeys.Add("カセット形（１方向）");
            acSettingKeys.Add("カセット形（２方向）");
            acSettingKeys.Add("カセット形（４方向）");
            acSettingKeys.Add("天井吊り（露出）");
            acSettingKeys.Add("天井吊り（厨房）");
            acSettingKeys.Add("天井吊り（隠ぺい片ダクト）");
            acSettingKeys.Add("天井吊り（隠ぺい両ダクト）");
            acSettingKeys.Add("直膨コイル付全熱交換ユニット");
            acSettingKeys.Add("外気処理エアコン（給気のみ）");
            acSettingKeys.Add("室温サーモ形給気処理ユニット（天井）");
            acSettingKeys.Add("クリーンルーム");
            acSettingKeys.Add("壁掛（露出）");
            acSettingKeys.Add("直膨コイル付全熱交換ユニット（外気選定）");

            // 換気設定を作成する
            ventSettingKeys = new SettingStrings();
            // Three-string keys compared with the class columns I, J and K of 1.0-equivalent
            // ventilation sheets, in that order.
            ventSettingKeys.Add("全熱交換器", "全熱交換ユニット", "天井カセット");
            ventSettingKeys.Add("全熱交換器", "全熱交換ユニット", "天井埋込");
            ventSettingKeys.Add("全熱交換器", "全熱交換ユニット", "天井埋込耐湿形");
            ventSettingKeys.Add("全熱交換器", "全熱交換ユニット", "天吊露出");
            ventSettingKeys.Add("全熱交換器", "外気処理機", "天井埋込");
            ventSettingKeys.Add("顕熱交換器", "顕熱交換ユニット", "天井カセット");
            ventSettingKeys.Add("顕熱交換器", "顕熱交換ユニット", "天井埋込");
            ventSettingKeys.Add("顕熱交換器", "顕熱交換ユニット", "天井埋込耐湿形");
            ventSettingKeys.Add("遠心送風機（多翼形送風機）", "天井扇（ダクト用換気扇）", "サニタリー用");
            ventSettingKeys.Add("遠心送風機（多翼形送風機）", "天井扇（ダクト用換気扇）", "台所用");
            ventSettingKeys.Add("遠心送風機（多翼形送風機）", "天井扇（ダクト用換気扇）", "居室用");
            ventSettingKeys.Add("遠心送風機（多翼形送風機）", "天井扇（ダクト用換気扇）", "中間ダクト用");
            ventSettingKeys.Add("遠心送風機（多翼形送風機）", "ストレートシロッコファン", "標準");
            ventSettingKeys.Add("遠心送風機（多翼形送風機）", "ストレートシロッコファン", "消音形");
            ventSettingKeys.Add("遠心送風機（多翼形送風機）", "ストレートシロッコファン", "厨房");
            ventSettingKeys.Add("遠心送風機（多翼形送風機）", "ストレートシロッコファン", "高静圧");
            ventSettingKeys.Add("遠心送風機（多翼形送風機）", "ストレートシロッコファン", "耐湿");
            ventSettingKeys.Add("遠心送風機（多翼形送風機）", "浴室乾燥暖房換気扇", "天井設置形");
            ventSettingKeys.Add("遠心送風機（多翼形送風機）", "浴室乾燥暖房換気扇", "壁掛形");
            ventSettingKeys.Add("軸流送風機", "有圧換気扇", "有圧換気扇");

            GC.KeepAlive(this);
		}

		#endregion

        #region == 公開メソッド ==

        /// <summary>
        /// 初期化した後の処理を記述します。
        /// </summary>
        /// <param name="cmd">起動されたコマンド名</param>
        /// <param name="args">起動されたコマンド後ろに入力された文字列</param>
        /// <param name="selectEntity">コマンドの起動時に選択されていたEntity</param>
        /// <returns>コマンドが実行可能な場合はtrue、実行不可能ならfalse</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // 事前チェック
            if (Application.Info.DradaVanAddin == false)
            {
                // Without the add-in flag the command reports an error and returns false, so it
                // never starts.
                Application.Message.Error("アドインの追加を行ってください。");
                GC.KeepAlive(this);
                return false;
            }
            // XMLの読み込みを準備します。
            string xmlFilePath;
            // インポート
            string confRoot = "root";
            string confFileName = "DradaVanImport.xml";
            // Both format files are read from the application's Files directory with the same root
            // prefix. The import file describes the placement workbook and the export file
            // describes the refrigerant workbook.
            xmlFilePath = Application.Directories.Files + confFileName;
            this.xmlImportReader = new DradaVanXmlReader(xmlFilePath, confRoot);

            // エクスポート
            confRoot = "root";
            confFileName = "DradaVanExport.xml";
            xmlFilePath = Application.Directories.Files + confFileName;
            this.xmlExportReader = new DradaVanXmlReader(xmlFilePath, confRoot);

            // The panel's start button is the only entry to the import work; OnEnter routes the
            // Enter key to the same handler.
            this.panel = new DradaVanImportPanel();
            this.panel.ButtonStartClick += new EventHandler(this.OnButtonStartClick);
            this.AddPanel(this.panel, 10);
            return true;
        }

        /// <summary>
        /// コマンドを実行可能になった後に実行する処理
        /// </summary>
        public override void OnStart()
        {
            this.OperationMessage = "[開始する]ボタンを押します。";
        }

        /// <summary>
        /// パネルの[開始する]ボタンを押すのと同じ処理を実行します。
        /// </summary>
        public override void OnEnter()
        {
            // Runs the same handler as the button, so pressing Enter also ends the command after
            // one run.
            this.OnButtonStartClick(this, EventArgs.Empty);
        }    

		#endregion

        #region == 非公開メソッド ==

		/// <summary>
		/// メルBIM作業時 かどうか
		/// </summary>
		/// <returns>メルBIM作業時なら<c>true</c>、そうでなければ<c>false</c>。</returns>
		protected override bool IsDradaVanPartsArrangement()
		{
			// Always true for this command; the base arrangement class reads it through this
			// override.
			return true;
		}

		/// <summary>
		/// 室内の配置情報の部品配置位置を更新します。
		/// </summary>
		protected override void UpdateMultiPartsRoomArrangementInfos(List<PartsArrangement.PartsPositionsInRoom> infoPointsList)
		{
			// Entries outside rooms are grouped by the elevation of their base floor. A group is
			// keyed by the first elevation seen that IsNearValue treats as equal, so nearly equal
			// floor heights share one group.
			Dictionary<double, List<PartsArrangement.PartsPositionsInRoom>> elevationEntitiesDict = new Dictionary<double, List<PartsArrangement.PartsPositionsInRoom>>();
			
			int count = infoPointsList.Count;
			for (int i = 0; i < count; i++)
			{
				var infoPoint = infoPointsList[i];
				// Entries that have a room are left to the base implementation.
				if (infoPoint.RoomEntity != null)
					continue;

				// 室外のEntity
				string floorName = infoPoint.Info.BaseFloorName;
				double elevation = this.GetFloorHeight(floorName);
				bool exists = false;
				foreach (double evk in elevationEntitiesDict.Keys)
				{
					// Example: with a key of 3000.0 already present, an elevation that IsNearValue
					// treats as equal to it is filed under 3000.0 instead of opening a new group.
					if (Calc.IsNearValue(evk, elevation))
					{
						// 存在した。
						elevation = evk;
						exists = true;
						break;
					}
				}
				// 見つからなかった
				if (exists == false)
					elevationEntitiesDict[elevation] = new List<PartsArrangement.PartsPositionsInRoom>();

				// The groups are collected before the base call below, and each group's entries
				// are appended to infoPointsList after they are laid out.
				elevationEntitiesDict[elevation].Add(infoPoint);
			}

			// 室内のEntityの配置情報を分けておく
			base.UpdateMultiPartsRoomArrangementInfos(infoPointsList);

			// 室外のEntity
			Rectangle areaBoundingRect = new Rectangle();
			// When the drawing has no measurable entities, the reference is a zero-size rectangle,
			// and outside parts are laid out from its edge 0 plus the margin.
			if (this.TryGetBoundingRectXY(ref areaBoundingRect) == false)
			{
				// 範囲がないので、ぜろぜろを基点とした長方形
				areaBoundingRect.Normal = Point.ZVector;
				areaBoundingRect.Vector = Point.XVector;
				areaBoundingRect.Width = 0.0;
				areaBoundingRect.Height = 0.0;
			}

			// Outside parts start 1000 units along +X from edge 0 of the drawing's XY bounding
			// rectangle.
			Point margin = Point.XVector * 1000.0;
			Point elevationPoint = areaBoundingRect.get_Edge(0) + margin;
			// 同じ高さの部品を集めて配置します。
			foreach (double evkey in elevationEntitiesDict.Keys)
			{
				// Every group uses the same X and Y start but takes its own elevation as Z, so
				// groups from different floors are laid out at their floor heights.
				var infoPointsInRoomList = elevationEntitiesDict[evkey];

				// 配置します
				elevationPoint.Z = evkey;
				// The layout writes each entry's PositionArray, one point per copy.
				this.UpdateNoRoomArrangementInfosXY(elevationPoint, infoPointsInRoomList);

				// 再度リストに登録します。
				infoPointsList.AddRange(infoPointsInRoomList);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 機器をレイアウトするために仕分けします。
		/// </summary>
		protected override void AssortParts(List<AssortPartsInfo> assortInfoList)
		{
			// A null or empty list leaves the entity tree untouched; otherwise the DradaVan kind
			// in the tree is filled from the list.
			if (assortInfoList != null && assortInfoList.Count != 0)
				this.AddEntityTree(assortInfoList);
			else
				GC.KeepAlive(this);
		}

		/// <summary>
		/// パーツ情報から高さオフセットを取得します。
		/// </summary>
		/// <param name="info">パーツ情報</param>
		/// <returns>高さ</returns>
		protected override double GetHeightOffset(PartsArrangementInfo info)
		{
			// Only rows read by this importer carry an offset, and any other info type gets 0.0.
			// On versioned sheets the value comes from LoadHeightOffsetText; on 1.0-equivalent
			// sheets it stays 0.0.
			PartsArrInfoEx infoEx = info as PartsArrInfoEx;
			if (infoEx != null)
				return infoEx.HeightOffset;

			return 0.0;
		}

        /// <summary>
        /// [開始する]ボタンを押した時の処理を記述します。
        /// </summary>
        /// <param name="sender">ボタンオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void OnButtonStartClick(object sender, EventArgs e)
        {
            // Cleared so that a message left by an earlier run is not shown for this one; the
            // loaders set it only for unsupported versions.
            this.errormessage = null;
			// Any function other than refrigerant selection, including an unlisted value, runs the
			// parts placement.
			switch (this.panel.FunctionType)
			{
				case DradaVanImportPanel.Function.SelectRefrigerant:
					this.RunSelectRefrigerant();
					break;

				case DradaVanImportPanel.Function.Replacement:
				default:
					this.RunPartsPlacement();
					break;
			}
            // Messages stocked during the run are flushed, and the command ends whether the run
            // succeeded, failed or was cancelled.
            Application.Message.Stock.Flush();
            this.CommandEnd();
        }
        /// <summary>
        /// Excelファイルを開くダイアログでファイルを選択します。
        /// </summary>
        /// <param name="excelPath">選択したExcelファイルのパスを返します。</param>
        /// <param name="key">履歴保存用キー</param>
        /// <param name="type">処理の種類</param>
        /// <returns><c>true</c>ならファイルを選択した、<c>false</c>なら選択しなかった</returns>
        private bool ShowOpenFileDialog(out string excelPath, string key, DradaVanImportPanel.Function type)
        {
            // key names the stored folder for this function, so placement and refrigerant
            // selection each reopen the folder last used for them.
            string beforeFolder = Application.Parameters.GetDirectory(key);
            OpenFileDialog fileDialog = new OpenFileDialog();

            fileDialog.InitialDirectory = beforeFolder;
			// Refrigerant workbooks are chosen as .xlsx and placement workbooks as .xlsm; the
			// filter is the only file check made before loading.
			if (type == DradaVanImportPanel.Function.SelectRefrigerant)
				fileDialog.Filter = "Microsoft Excelファイル" + "(*.xlsx)|*.xlsx";
			else
				fileDialog.Filter = "Microsoft Excelファイル" + "(*.xlsm)|*.xlsm";
            fileDialog.RestoreDirectory = true;
            fileDialog.Multiselect = false;

            if (Application.ModalDialog.Show(fileDialog) == DialogResult.OK)
            {
                string selectedFile = fileDialog.FileName;
				excelPath = selectedFile;
                // The folder is saved only after OK, so cancelling keeps the previous folder.
                Application.Parameters.set_String(key,System.IO.Path.GetDirectoryName(selectedFile));

				GC.KeepAlive(this);
                return true;
            }
			// Cancel yields a null path and false, and the callers then do nothing.
			excelPath = null;
            return false;
        }

        /// <summary>
        /// 部品の配置
        /// </summary>
        private void RunPartsPlacement()
        {
            // Flow: pick a workbook and load its rows, then resolve each row's frequency and parts
            // number to a maker parts item and report the rows that could not be resolved. After
            // that, let the user confirm the rows in the selection dialog, register the chosen
            // items, and call Arrangement.
            PartsArrInfoEx infoExFalser;
            int count;

            PartsArrangementInfos infos = null;

            string frequency, partsNumber;

            PartsItem mitsubishiPartsItem;
            string mitsubishiLayerName;

            mitsubishiPartsItem = null;
            mitsubishiLayerName = null;

            string excelFilePath = null;

            DradavanPartsSet mitsubishiPartsSet;
            NorleTiaPartsArrangementSelectDialog form;
            string systemName;
            
            // Excelファイルを開くダイアログでファイルを開く
            if (this.ShowOpenFileDialog(out excelFilePath, "DradaVanImport.OpenFolder", DradaVanImportPanel.Function.Replacement))
            {

                // Excelファイルを読み込む
                infos = this.LoadExcelFile(excelFilePath);
                // A null result covers both unreadable files and rejected content. The stored
                // errormessage, when set, is more specific than the generic format message.
                if (infos == null)
                {
                    if (string.IsNullOrEmpty(this.errormessage))
                    {
                        Application.MessageBox.ShowError("ファイル書式が不正です。破損している可能性があります。", this.Name);
                    }
                    else
                    {
                        Application.MessageBox.ShowError(this.errormessage);
                    }
                    GC.KeepAlive(this);
                    return;
                }

                // The progress bar surrounds the parts lookup, which can search both the local and
                // the shared parts trees.
                Application.ProgressBar.Start(false, null, 0, 100, 1, 1);
                // 形名をキーにしてパーツを探す
                mitsubishiPartsSet = this.LookupMitsubishiPartsID(infos);
                Application.ProgressBar.End();

                StringCollection excludePartsFullIDs;
                StringCollection notFoundPartsArray;

                excludePartsFullIDs = new StringCollection();
                notFoundPartsArray = new StringCollection();

                // キーから三菱パーツセットの部品とレイヤ名を抜き出す
                count = infos.Count;
                for (int i = 0; i < count; i++)
                {
                    // Rows are checked in order, and each distinct parts number is listed at most
                    // once in the exclude collection and in the not-found collection.
                    infoExFalser = infos[i] as PartsArrInfoEx;
                    if (infoExFalser == null)
                        continue;

                    partsNumber = infoExFalser.PartsNumber;
                    // パーツの紐付けが壊れていたら、除く
                    frequency = infoExFalser.Frequency;
                    // A row with a missing frequency or parts number, or with a non-ASCII
                    // character in its parts number, is excluded but not reported as not found.
                    if (this.IsInvalidKeys(frequency, partsNumber))
                    {
                        if (!excludePartsFullIDs.Contains(partsNumber))
                            excludePartsFullIDs.Add(partsNumber);
                        continue;
                    }

                    mitsubishiPartsItem = null;
                    mitsubishiLayerName = null;

                    // A hit sets the row's parts path to the item's FullID and its layer to the
                    // layer name returned by the parts set.
                    if (mitsubishiPartsSet.TryGetPartsInfo(frequency, partsNumber, ref mitsubishiPartsItem, ref mitsubishiLayerName))
                    {
                        infoExFalser.SetCsvPartsPath(mitsubishiPartsItem.FullID);
                        infoExFalser.LayerName = mitsubishiLayerName;
                        continue;
                    }

                    // A parts number that is not found is both reported in the dialog and excluded
                    // from placement.
                    if (!notFoundPartsArray.Contains(partsNumber))
                        notFoundPartsArray.Add(partsNumber);
                    if (!excludePartsFullIDs.Contains(partsNumber))
                        excludePartsFullIDs.Add(partsNumber);
                }

                // 見つからなかったパーツの表示
                if (notFoundPartsArray.Count > 0)
                {
                    var dialog = new NorleTiaPartsArrangementNotFoundDialog();

                    dialog.Text = Name;
                    dialog.NotFoundPartsArray = notFoundPartsArray.ToArray();
                    dialog.MakerName = "三菱電機";

					// The dialog's link text comes from the import XML. A missing node throws, and
					// the exception is rethrown (wrapped with the xpath in debug mode) and ends
					// the run.
					string xpath = "//root:Excel[@name='DradaVanImport']/root:MakerInfo/root:url";
					try
					{
						XPathNavigator navi = this.xmlImportReader.SelectSingleNode(xpath);
						dialog.Url = navi.Value;
					}
					catch (Exception ex)
					{
						if (Application.get_Debug("DradaVanImportDebug"))
							throw new KeyNotFoundException(string.Format("内部XMLへのキーが見つかりません({0})。", xpath), ex);
						else
							throw;
					}

                    Application.ModalDialog.Show(dialog);
                }

                // 配置ダイアログを表示する
                form = new NorleTiaPartsArrangementSelectDialog();
                // The dialog receives the rows, a system name for each row in the same order, and
                // the excluded parts numbers.
                form.IsDradaVan = true;
                form.Infos = infos;
                form.SystemNames = this.GetSystemNameList(infos);
                form.NotFoundPartsNumbers = excludePartsFullIDs;
                form.SetFloorAndRooms(this);
                form.Text = Name;

                // The command stops unless the dialog is closed with OK.
                if (Application.ModalDialog.Show(form, "Cmd.Parts.NorleTiaPartsArrangementSelectDialog.DradaVanImport.Size") != DialogResult.OK)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // ここで部品を補足する
                count = form.Infos.Count;
                // From here on the rows are read from form.Infos, the rows the dialog holds after
                // it closes.
                for (int i = 0; i < count; i++)
                {
                    infoExFalser = form.Infos[i] as PartsArrInfoEx;
                    if (infoExFalser == null)
                        continue;

                    mitsubishiPartsItem = null;
                    systemName = null;

                    string keys;
                    frequency = infoExFalser.Frequency;
                    if (mitsubishiPartsSet.TryGetPartsInfo(frequency, infoExFalser.PartsNumber, ref mitsubishiPartsItem, ref systemName))
                    {
                        // The item's sheet is marked with SetCacheData(true) before it is added to
                        // CachePartsSheets.
                        mitsubishiPartsItem.ParentSheet.SetCacheData(true);
                        // Items needing a revision are registered as FullID plus "\\" plus the
                        // sheet revision ID, and their sheet is added with the extra true
                        // argument.
                        if (mitsubishiPartsItem.IsNeedRevision())
                        {
                            base.AddPartsItemToTemporary(mitsubishiPartsItem.FullID + "\\" + mitsubishiPartsItem.SheetRevisionID);
                            base.CachePartsSheets.Add(mitsubishiPartsItem.ParentSheet, true);
                        }
                        else
                        {
                            base.AddPartsItemToTemporary(mitsubishiPartsItem.FullID);
                            base.CachePartsSheets.Add(mitsubishiPartsItem.ParentSheet);
                        }
                        // 残りの探す対象の部品
                        keys = infoExFalser.Frequency;
                        // The resolved key pair is removed from the parts set after registering,
                        // and once the set reports Count 0 the loop ends early.
                        mitsubishiPartsSet.Remove(keys, infoExFalser.PartsNumber);
                        if (mitsubishiPartsSet.Count == 0)
                            break;
                    }
                }
                // Placement runs on the rows held by the dialog.
                this.Arrangement(form.Infos);

            }
        }

		/// <summary>
		/// EXCELファイルを開く
		/// </summary>
		/// <param name="excelPath">エクセルパス</param>
		/// <returns>パーツのシェイプ配置情報</returns>
		private PartsArrangementInfos LoadExcelFile(string excelPath)
		{
			// Returns null on every failure path: a sheet that fails to load, neither sheet
			// present, or any exception. The workbook is closed in finally in every case.
			PartsArrangementInfos infos = null;
			SpreadsheetGear.IWorkbook workBook = null;

            try
            {
                // ExcelのPartsArrangementInfosのリストを作成するところ
                infos = new PartsArrangementInfos();

                SpreadsheetGear.IWorksheet sheet;

                workBook = SpreadsheetGear.Factory.GetWorkbook(excelPath, CultureInfo.DefaultThreadCurrentUICulture);

				// Excelからファイルバージョンを取得する
				this.excelFileVersion = this.GetExcelFileVersion(workBook);

				// excelFileVersion, set just above, is shared state that the sheet loaders read to
				// choose their layout, so it must be set before them.
				bool loadComplete = false;

                // ここから空調のデータを吸い出す
                sheet = this.GetSheet(workBook, "AirCondition");
				// The air-conditioning sheet is optional. The ventilation sheet is optional too,
				// but at least one of the two must load.
				if (sheet != null)
				{
					if (this.LoadAirConditioningSheet(infos, sheet) == false)
					{
						// One failing sheet aborts the whole file, even if the other sheet would
						// load, and the rows read so far are discarded.
						infos = null;
                        // ダメだったので、早く帰る
                        return infos;
                    }
					loadComplete = true;
				}
				else
				{
					Application.Message.Stock.Debug("DradaVanImportDebug", "空調 : シート名がありません。");
				}

				// ここから換気のデータを吸い出す
				sheet = this.GetSheet(workBook, "Ventilation");
				if (sheet != null)
				{
					if (this.LoadVentilationSheet(infos, sheet) == false)
					{
						infos = null;
						// ダメだったので、早く帰る
						return infos;
					}
					loadComplete = true;
				}
				else
				{
					Application.Message.Stock.Debug("DradaVanImportDebug", "換気 : シート名がありません。");
					// Example: a workbook with only the ventilation sheet loads; one with only the
					// air-conditioning sheet loads because loadComplete is already true; one with
					// neither returns null.
					if (loadComplete == false)
					{
						infos = null;
						// ダメだったので、早く帰る
						return infos;
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions, including those the XML helpers rethrow, become a null result; the
				// message is stocked only in debug mode.
				if (Application.Debug)
					Application.Message.Stock.Debug("DradaVanImportDebug", ex.Message);
                infos = null;
            }
			finally
			{
                if (workBook != null)
                    workBook.Close();
            }
			GC.KeepAlive(this);
            return infos;
        }

        /// <summary>
        /// ワークシートを取得します。
        /// <para>XML内部書式ファイルから シート名プロパティを参照して、ワークブック内からシートを探します。</para>
        /// <para>シートがなければnullを返します。</para>
        /// </summary>
        /// <param name="workBook">対象のワークブック</param>
        /// <param name="tagName">XMLのルートにあるタグ名</param>
        /// <returns>シートが見つかったら、ワークシート。見つからなかったら、null</returns>
        private IWorksheet GetSheet(IWorkbook workBook, string tagName)
        {
            // The import XML can list several names for the same sheet. The first name present in
            // the workbook is used, and null means none of them exists.
            string xpath = string.Format("//root:Excel[@name='DradaVanImport']/root:{0}/root:Sheet/root:Name", tagName);
            try
            {
                string[] xpathValues = this.GetImportXmlSettingTexts(xpath);
                for (int i = 0; i < xpathValues.Length; i++)
                {
                    string xpathValue = xpathValues[i];
                    // A name not present in the workbook gives null and the next candidate is
                    // tried.
                    IWorksheet sheet = workBook.Worksheets[xpathValue];

                    if (sheet == null)
                        continue;

                    GC.KeepAlive(this);
                    return sheet;
                }
                GC.KeepAlive(this);
                return null;
            }
            catch (Exception ex)
            {
                // XML errors are not swallowed: in debug mode they are rethrown wrapped with the
                // xpath, otherwise rethrown as they are.
                if (Application.get_Debug("DradaVanImportDebug"))
                    throw new KeyNotFoundException(string.Format("内部XMLへのキーが見つかりません({0})。", xpath), ex);
                else
                    throw;
            }
        }

        /// <summary>
        /// 空調設備シートを読み込む
        /// </summary>
        /// <param name="infos">取得した配置情報</param>
        /// <param name="sheet">対象のワークシート</param>
        /// <returns>成功したら、<c>true</c>。シートに記載がないかエラーが起きたら<c>false</c>。</returns>
        /// <remarks>シートにエラーを検知したら<c>false</c>を返す。</remarks>
        private bool LoadAirConditioningSheet(PartsArrangementInfos infos, IWorksheet sheet)
        {
            PartsArrInfoEx info;
            int row;
            string versionString;
            // A version from GetExcelFileVersion always starts with "FileVer:", so it never passes
            // the "Ver." test below and is resolved through the XML map. Only workbooks without a
            // version sheet fall back to the older per-sheet version cell.
            if (!string.IsNullOrEmpty(this.excelFileVersion))
            {
                versionString = excelFileVersion;
            }
            else
            {
                // 互換性を取るため、従来の位置から値を取得
                versionString = this.GetVersionObsolute(sheet, "AirCondition");
            }
            
            // 1.0か1.0相当であることを判定する。
            if (IsVer100orEquivalent(versionString))
            {
                // Versions Ver.1.0 to Ver.2.6 share the fixed column layout read by
                // LoadAirConditioningSheet0100.
                return LoadAirConditioningSheet0100(infos, sheet);
            }

			// Other versions need a Map entry in the import XML. Without one, errormessage is set
			// so the caller shows it instead of the generic format message.
			XPathNavigator historyMapNavi = this.GetMatchVersionImportXML("AirCondition", versionString);
			if (historyMapNavi == null)
			{
				this.errormessage = "未対応のバージョンのため、読み込むことができません。";
				return false;
			}

			// 列名情報を格納
			Dictionary<string, string> columnDict = this.GetImportXmlSettingColumnNames(historyMapNavi);
			// Every configured column takes part in finding the last data row.
			string[] strings = columnDict.Values.ToArray();

			// The first data row comes from the history entry; a missing or non-integer value
			// throws from GetImportXmlSettingInt.
			int firstRow = this.GetImportXmlSettingInt(historyMapNavi, "./root:Sheet/root:Row/root:Begin");
				
			int lastRow = this.GetLastRow(sheet, strings, firstRow);
			for (row = firstRow; row <= lastRow; row++)
			{
				info = new PartsArrInfoEx();
				info.Type = PartsArrInfoEx.PartsType.AirConditioning;

				// 記号
				string columnName = "Symbol";
				// An ID missing from the history entry makes the dictionary indexer throw
				// KeyNotFoundException, which LoadExcelFile turns into a null result.
				info.PartsCode = this.LoadText(sheet, columnDict[columnName], row);

				// 階、 室名、 室GUID
				ExcelFloorRoomInfo excelInfo = new ExcelFloorRoomInfo();
				excelInfo.GuidColumn = columnDict["RoomGUID"];
				excelInfo.FloorColumn = columnDict["Floor"];
				excelInfo.RoomColumn = columnDict["Room"];
				// Floor and room come from the drawing when the GUID cell matches a room there,
				// and from the floor and room cells otherwise.
				this.LoadFloorRoom(sheet, row, excelInfo, info);

				// 設備名称
				columnName = "PartsName";
				info.PartsNumber = this.LoadText(sheet, columnDict[columnName], row);

				// 台数
				columnName = "Count";
				// A bad count is remembered while the rest of the row is still read; the check
				// after reading then stops the sheet.
				bool error = false;
				// 台数
				info.Count = this.LoadInt(sheet, columnDict[columnName], row, out error);

				// 系統記号
				columnName = "System";
				info.SystemName = this.LoadText(sheet, columnDict[columnName], row);

				// BimFamId
				columnName = "Frequency";
				info.Frequency = this.LoadText(sheet, columnDict[columnName], row);

				// 高さオフセットを探す
				if (string.IsNullOrEmpty(info.RoomName) == false)
				{
					// Height key and offset are read only for rows that have a room name; other
					// rows keep a null key and an offset of 0.0.
					Tuple <string, double> setting = this.LoadHeightOffsetText(historyMapNavi, sheet, row);
					info.RoomHeightKey = setting.Item1;
					info.HeightOffset = setting.Item2;
				}

				// One bad count fails the whole sheet. Rows added before it stay in infos, but
				// LoadExcelFile discards infos when this returns false.
				if (error)
					return false;

				infos.Add(info);
			}

			GC.KeepAlive(this);
			return true;
        }

        /// <summary>
        /// 空調設備シートを読み込む バージョン1.0相当
        /// </summary>
        /// <param name="infos">取得した配置情報</param>
        /// <param name="sheet">対象のワークシート</param>
        /// <returns>成功したら、<c>true</c>。シートに記載がないかエラーが起きたら<c>false</c>。</returns>
        /// <remarks>シートにエラーを検知したら<c>false</c>を返す。</remarks>
        private bool LoadAirConditioningSheet0100(PartsArrangementInfos infos, IWorksheet sheet)
        {
            PartsArrInfoEx info;
            int row;
            string[] strings;
            // These columns decide the last row: a row counts as data if any of them is non-empty.
            // The model column N is not among them.
            strings = new string[] { ColumnAirCondSymbol,
                                    ColumnAirCondSystem,
                                    ColumnAirCondFloor,
                                    ColumnAirCondRoom,
                                    ColumnAirCondRoomGUID,
                                    ColumnAirCondPartsName,
                                    ColumnAirCondCount,
                                    ColumnAirCondFrequency,
            };
            ExcelFloorRoomInfo excelInfo;
            // In the fixed layout, data starts on row 3.
            int firstRow = 3;

            int lastRow = this.GetLastRow(sheet, strings, firstRow);
            for (row = firstRow; row <= lastRow; row++)
            {
                info = new PartsArrInfoEx();
                info.Type = PartsArrInfoEx.PartsType.AirConditioning;

                // 記号
                info.PartsCode = this.LoadText(sheet, ColumnAirCondSymbol, row);

                
                excelInfo = new ExcelFloorRoomInfo();
                excelInfo.GuidColumn = ColumnAirCondRoomGUID;
                excelInfo.FloorColumn = ColumnAirCondFloor;
                excelInfo.RoomColumn = ColumnAirCondRoom;
                this.LoadFloorRoom(sheet, row, excelInfo, info);

                // 設備名称
                info.PartsNumber = this.LoadText(sheet, ColumnAirCondPartsName, row);

                bool error = false;
                // 台数
                info.Count = this.LoadInt(sheet, ColumnAirCondCount, row, out error);

                // 系統記号
                info.SystemName = this.LoadText(sheet, ColumnAirCondSystem, row);

                // BimFamId
                info.Frequency = this.LoadText(sheet, ColumnAirCondFrequency, row);

                // 高さオフセットを探す
                if (string.IsNullOrEmpty(info.RoomName) == false)
                {
                    // Only the height key is set here; HeightOffset stays 0.0 for this layout.
                    info.RoomHeightKey = this.LoadAirCondHeightText0100(sheet, row);
                }

                if (error)
                    return false;

                infos.Add(info);
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 換気設備シートを読み込む
        /// </summary>
        /// <param name="infos">取得した配置情報</param>
        /// <param name="sheet">対象のワークシート</param>
        /// <returns>成功したら、<c>true</c>。シートに記載がないかエラーが起きたなら<c>false</c>。</returns>
        /// <remarks>シートにエラーを検知したら<c>false</c>を返す。</remarks>
        private bool LoadVentilationSheet(PartsArrangementInfos infos, IWorksheet sheet)
        {
            PartsArrInfoEx info;
            int row;

            string versionString;
            // The same version rules as the air-conditioning sheet apply: a footer version goes
            // through the XML map, and the old per-sheet cell is read only without one.
            if (!string.IsNullOrEmpty(this.excelFileVersion))
            {
                versionString = excelFileVersion;
            }
            else
            {
                // 互換性を取るため、従来の位置から値を取得
                versionString = this.GetVersionObsolute(sheet, "Ventilation");
            }
            // 1.0か1.0相当であることを判定する。
            if (IsVer100orEquivalent(versionString))
            {
                // Versions Ver.1.0 to Ver.2.6 use the fixed ventilation layout.
                return LoadVentilationSheet0100(infos, sheet);
            }

            XPathNavigator historyMapNavi = this.GetMatchVersionImportXML("Ventilation", versionString);
            if (historyMapNavi == null)
            {
                this.errormessage = "未対応のバージョンのため、読み込むことができません。";
                return false;
            }

            // 列名情報を格納
            Dictionary<string, string> columnDict = this.GetImportXmlSettingColumnNames(historyMapNavi);
            string[] strings = columnDict.Values.ToArray();

			int firstRow = this.GetImportXmlSettingInt(historyMapNavi, "./root:Sheet/root:Row/root:Begin");

			int lastRow = this.GetLastRow(sheet, strings, firstRow);
            for (row = firstRow; row <= lastRow; row++)
            {
                info = new PartsArrInfoEx();
                info.Type = PartsArrInfoEx.PartsType.Ventilation;

				// 記号
				string columnName = "PartsCode";
				// Ventilation history entries name the code column "PartsCode", where
				// air-conditioning entries use "Symbol".
				info.PartsCode = this.LoadText(sheet, columnDict[columnName], row);

				// 階、 室名、 室GUID
				ExcelFloorRoomInfo excelInfo = new ExcelFloorRoomInfo();
				excelInfo.GuidColumn = columnDict["RoomGUID"];
				excelInfo.FloorColumn = columnDict["Floor"];
				excelInfo.RoomColumn = columnDict["Room"];
				this.LoadFloorRoom(sheet, row, excelInfo, info);

				// 設備名称
				columnName = "PartsName";
				info.PartsNumber = this.LoadText(sheet, columnDict[columnName], row);

				// 台数
				columnName = "Count";
				bool error = false;

				info.Count = this.LoadInt(sheet, columnDict[columnName], row, out error);

				// 系統記号
				columnName = "System";
				info.SystemName = this.LoadText(sheet, columnDict[columnName], row);

				// BimFamId
				columnName = "Frequency";
				info.Frequency = this.LoadText(sheet, columnDict[columnName], row);

				// 高さオフセットを探す
				if (string.IsNullOrEmpty(info.RoomName) == false)
				{
					Tuple<string, double> setting = this.LoadHeightOffsetText(historyMapNavi, sheet, row);
					info.RoomHeightKey = setting.Item1;
					info.HeightOffset = setting.Item2;
				}

				if (error)
                    return false;

                infos.Add(info);
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 換気設備シートを読み込む バージョン1.0相当
        /// </summary>
        /// <param name="infos">取得した配置情報</param>
        /// <param name="sheet">対象のワークシート</param>
        /// <returns>成功したら、<c>true</c>。シートに記載がないかエラーが起きたなら<c>false</c>。</returns>
        /// <remarks>シートにエラーを検知したら<c>false</c>を返す。</remarks>
        private bool LoadVentilationSheet0100(PartsArrangementInfos infos, IWorksheet sheet)
        {
            PartsArrInfoEx info;
            int row;
            string[] strings = new string[] { ColumnVentSystem, // A
                ColumnVentFloor, // B
                
                ColumnVentRoom, // D
                ColumnVentRoomGUID, // E
                ColumnVentPartsName, // F
                ColumnVentCount,
                ColumnVentFrequency, // H
            };
            ExcelFloorRoomInfo excelInfo;
            int firstRow = 3;
            int lastRow = this.GetLastRow(sheet, strings, firstRow);
            for (row = firstRow; row <= lastRow; row++)
            {
                info = new PartsArrInfoEx();
                info.Type = PartsArrInfoEx.PartsType.Ventilation;
                
                excelInfo = new ExcelFloorRoomInfo();
                excelInfo.GuidColumn = ColumnVentRoomGUID;
                excelInfo.FloorColumn = ColumnVentFloor;
                excelInfo.RoomColumn = ColumnVentRoom;
                this.LoadFloorRoom(sheet, row, excelInfo, info);

                // 設備名称
                info.PartsNumber = this.LoadText(sheet, ColumnVentPartsName, row);

                bool error = false;

                // 台数
                info.Count = this.LoadInt(sheet, ColumnVentCount, row, out error);

                // 分類
                string infoClasses = LoadText(sheet, ColumnVentSystem, row);

                // 系統記号
                info.SystemName = infoClasses;

                // 記号
                info.PartsCode = infoClasses;

                // BimFamId
                info.Frequency = this.LoadText(sheet, ColumnVentFrequency, row);

                // 高さオフセットを探す
                if (string.IsNullOrEmpty(info.RoomName) == false)
                {
                    // The three class cells decide the height key; HeightOffset stays 0.0 for this
                    // layout.
                    info.RoomHeightKey = this.LoadVentHeightText0100(sheet, row);
                }

                if (error)
                    return false;

                infos.Add(info);
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 行数を探す
        /// </summary>
		/// <param name="sheet">対象のシート</param>
		/// <param name="columns">列のリスト</param>
		/// <param name="beginRowNumber">データが始まる行</param>
		/// <returns>いずれかの列にデータが格納されている最終の行数</returns>
		private int GetLastRow(IWorksheet sheet, string[] columns, int beginRowNumber)
		{
			// Scans upward from UsedRange.RowCount and returns the first row where any listed
			// column is non-empty. Example: begin 3, RowCount 10 and last data in A8 give 8. All
			// rows from 3 to 10 empty gives 2, and a RowCount below begin is returned unchanged;
			// either way the callers' loop from begin runs zero times.
			int row = sheet.UsedRange.RowCount;

            // 列名に値がない場合はnull
            if (columns != null && row >= beginRowNumber)
			{
				for (; ; )
				{
					// - * ここは配列の数だけループする
					int i;
					// Each cell is read through LoadText, which logs a failed read.
					for (i = 0; i < columns.Length; i++)
					{
						string column = columns[i];
						string cell = this.LoadText(sheet, column, row);
						if (string.IsNullOrEmpty(cell) == false)
						{
							// ここから上の行は有効な値がある
							GC.KeepAlive(this);
							return row;
						}
					}

					// 行の管理
					row--;
					if (row < beginRowNumber)
						break;
				}
			}
            return row;
        }

        /// <summary>
        /// 文字列取得
        /// </summary>
        /// <param name="sheet">Excelのシート</param>
        /// <param name="cellByA1Notation">A1状態で表現したセル表記</param>
        /// <returns>文字列</returns>
        private string LoadText(IWorksheet sheet, string cellByA1Notation)
		{
			string text = "";
			// A failed read is only logged in the debug stock, and the caller still receives text,
			// which starts as "".
			if (TryGetCellText(sheet.Cells[cellByA1Notation], ref text) == false)
            {
				Application.Message.Stock.Debug("DradaVanImportDebug", string.Format("ERROR: {0}/{1} : 読み込みに失敗しました。", sheet.Name, cellByA1Notation));
			}
            GC.KeepAlive(this);
            return text;
		}

        /// <summary>
        /// 文字列取得
        /// </summary>
        /// <param name="sheet">Excelのシート</param>
        /// <param name="column">列名</param>
        /// <param name="row">行番号</param>
        /// <returns>文字列</returns>
        private string LoadText(IWorksheet sheet, string column, int row)
		{
            // Builds the A1 address by concatenation: column "G" and row 12 give "G12".
            string text = LoadText(sheet, column + row);
			GC.KeepAlive(this);
			return text;
        }

        /// <summary>
        /// 設定値のIntを返す
        /// </summary>
        /// <param name="sheet">対象のシート</param>
        /// <param name="column">対象の列</param>
        /// <param name="row">対象の行</param>
        /// <param name="error">意図しない値が入っていたら<c>true</c></param>
        /// <returns></returns>
        private int LoadInt(IWorksheet sheet, string column, int row, out bool error)
		{
			string text = "";
			// Empty and unreadable cells give 0 with error false. Only text that is not an int, or
			// is negative, sets error. Example: "3" gives 3, "-2" gives -2 with error, and "2.5"
			// gives 0 with error because int.TryParse rejects it.
			error = false;

			int result = 0;
			if (TryGetCellText(sheet.Cells[column + row], ref text))
			{
				if (string.IsNullOrEmpty(text) == false)
				{
					if (int.TryParse(text, out result) == false || result < 0)
					{
                        Application.Message.Stock.Debug("DradaVanImportDebug", string.Format("ERROR: {0}/{1} : int値が不正です: {2}", sheet.Name, column + row, text));
						error = true;
					}
				}
			}
			else
			{
				Application.Message.Stock.Debug("DradaVanImportDebug", string.Format("ERROR: {0}/{1} : int値の読み込みに失敗しました。", sheet.Name, column + row));
			}
			GC.KeepAlive(this);
			return result;
        }

        /// <summary>
        /// 階、 室名、 室GUID を取得する
        /// </summary>
        /// <param name="sheet">対象のシート</param>
        /// <param name="row">行番号</param>
		/// <param name="excelInfo">Excelファイルから読み込む列の情報</param>
        /// <param name="info">パーツ情報</param>
		private void LoadFloorRoom(IWorksheet sheet, int row, ExcelFloorRoomInfo excelInfo, PartsArrInfoEx info)
        {
            string guid;
            // All three values start empty; roomName is set from baseFloorName while that is still
            // empty.
            guid = string.Empty;
            string baseFloorName = string.Empty;
            string roomName = baseFloorName;

            bool isFindGUID = false;
			// A non-empty GUID that matches a room in the drawing supplies the floor and room
			// names, and the GUID is kept.
			string columnName = excelInfo.GuidColumn;

			// 部屋GUID
			if (this.TryGetCellText(sheet.Cells[columnName + row], ref guid) && !string.IsNullOrEmpty(guid))
            {
                // 図面から部屋を見つける
                isFindGUID = this.FindRoom(guid, ref baseFloorName, ref roomName);
            }

            // Otherwise the names come from the sheet and the GUID is cleared, so RoomGUID is
            // non-empty only for rooms found in the drawing.
            if (isFindGUID == false)
            {
                // 階
                columnName = excelInfo.FloorColumn;
                baseFloorName = this.LoadText(sheet, columnName, row);

                // 室名
                columnName = excelInfo.RoomColumn;
                roomName = this.LoadText(sheet, columnName, row);
                guid = "";
            }

            info.BaseFloorName = baseFloorName;
            info.RoomName = roomName;
            info.RoomGUID = guid;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 空調設定の部屋設定文字列を返す
        /// </summary>
        /// <param name="sheet">対象のシート</param>
        /// <param name="row">検索する行</param>
        /// <returns>見つかった空調設定の部屋設定文字列</returns>
        private string LoadAirCondHeightText0100(IWorksheet sheet, int row)
        {
            string text = null;
            // The model text in column N is compared with the air-conditioning keys; the result is
            // "天井" on a match and "" otherwise.
            string symbolText = this.LoadText(sheet, ColumnAirCondModel, row);
            text = "";
            if (this.acSettingKeys.Find(symbolText, ref text))
            {
                GC.KeepAlive(this);
                return text;
            }
            else
            {
                return "";
            }
        }

		/// <summary>
		/// 換気設定の部屋設定文字列を返す
		/// </summary>
		/// <param name="sheet">対象のシート</param>
		/// <param name="row">検索する行</param>
		/// <returns>見つかった換気設定の部屋設定文字列</returns>
		private string LoadVentHeightText0100(IWorksheet sheet, int row)
        {
            string text = null;
            string textA, textB, textC;
            // The class cells are passed in column order I, J, K, which is the order the
            // ventilation key sets were registered in.
            textA = LoadText(sheet, ColumnVentClass1, row);
            textB = LoadText(sheet, ColumnVentClass2, row);
            textC = LoadText(sheet, ColumnVentClass3, row);
            text = "";
            if (this.ventSettingKeys.Find(textA, textB, textC, ref text))
            {
                GC.KeepAlive(this);
                return text;
            }
            else
            {
                return "";
            }
        }

		/// <summary>
		/// 高さ基準値
		/// </summary>
		/// <param name="navi">XMLナビゲーター</param>
		/// <param name="sheet">対象のシート</param>
		/// <param name="row">行数</param>
		/// <returns></returns>
		private Tuple<string, double> LoadHeightOffsetText(XPathNavigator navi, IWorksheet sheet, int row)
		{
			// The history entry's HeightInfo element names the position and offset columns and
			// lists Values groups, each with a HeightKey attribute and Value children.
			XPathNavigator heightInfoNavi = this.xmlImportReader.SelectSingleNode(navi, "./root:HeightInfo");

			// 値を探す
			var posNavi = this.xmlImportReader.SelectSingleNode(heightInfoNavi, "./root:Column[@ID=\"Pos\"]/root:Name");
			// HeightInfo without a Pos or Offset column makes .Value throw, and LoadExcelFile
			// turns that into a null result.
			string posStr = this.LoadText(sheet, posNavi.Value, row);

			// 値がなければ、""を入れたままにする
			string heightKey = "";
			// The first Values group that has a Value whose text equals the position cell supplies
			// the key; when none matches, the key stays "".
			foreach (XPathNavigator searchNavi in this.xmlImportReader.Select(heightInfoNavi, "./root:Values"))
			{
				var escape = this.EscapeForXPath(posStr);
				// テキストノードにあったら、その属性を取り出す
				string xpath = string.Format("./root:Value[text()=\"{0}\"]", escape);
				if (null != this.xmlImportReader.SelectSingleNode(searchNavi, xpath))
				{
					heightKey = searchNavi.GetAttribute("HeightKey", "");
					break;
				}
			}

			// 高さオフセット
			var ofpath = this.xmlImportReader.SelectSingleNode(heightInfoNavi, "./root:Column[@ID=\"Offset\"]/root:Name");
			double offsetValue = StringConvert.ToDouble(this.LoadText(sheet, ofpath.Value, row));

			GC.KeepAlive(this);
			return new Tuple<string, double>(heightKey, offsetValue);
		}

        /// <summary>
        /// 部屋を検索し、見つかれば階と部屋名に名前をセットし true を返します。
        /// </summary>
        /// <param name="guid">GUID</param>
        /// <param name="floor">階</param>
        /// <param name="room">部屋</param>
        /// <returns>見つかったら、<c>true</c>。見つからなかったら、<c>false</c>。</returns>
        private bool FindRoom(string guid, ref string floor, ref string room)
        {
            // Zones come from the room category, including external references. Each zone is
            // resolved to a general Zone entity by its external ID and ID before its GUID is
            // compared.
            ValleLia.Drawing.ZoneCategory category = this.GetRoomCategoryWithExternal();
            if (category != null)
            {
                foreach (ValleLia.Drawing.Zone dZone in category)
                {
                    ValleLia.Entities.General.Zone gZone = this.FindEntity(dZone.ExternalID, dZone.ID) as ValleLia.Entities.General.Zone;
                    if (gZone == null)
                        continue;

                    // GUIDs are compared with ordinal string equality, so a difference in case or
                    // braces between the sheet and the drawing gives no match.
                    if (gZone.GUID != guid)
                        continue;

                    // The first matching zone supplies the floor and room names.
                    floor = gZone.BaseFloorName;
                    room = gZone.ZoneName;

                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

		/// <summary>
		/// 三菱に用意されているパーツを検索する
		/// </summary>
		/// <param name="infos">配置情報のリスト</param>
		/// <returns>三菱電機のパーツを登録したリスト</returns>
		private DradavanPartsSet LookupMitsubishiPartsID(PartsArrangementInfos infos)
        {
			// Every PartsArrInfoEx row adds its frequency and parts number pair, including rows
			// that IsInvalidKeys later excludes.
			DradavanPartsSet mitsubishiPartsset = new DradavanPartsSet();
            int count = infos.Count;

            for (int i = 0; i < count; i++)
            {
                PartsArrInfoEx infoEx = infos[i] as PartsArrInfoEx;
                if (infoEx == null)
                    continue;

                string frequency = infoEx.Frequency;
                mitsubishiPartsset.Add(frequency, infoEx.PartsNumber);
            }

			// 大量に見つけるので、一連の流れを待ち状態にする
			Cursor oldCursor = SetWaitCursor();
			// The wait cursor is restored in finally even if a collection throws. When
			// CollectMakerParts reports true for the local maker tree, the shared server is not
			// searched.
			try
			{
				// ローカルキャッシュから吸い出す
				if (CollectMakerParts(mitsubishiPartsset, Application.SpotPartsTreeMakerLocal,  this.CachePartsSheets) == true)
					return mitsubishiPartsset;

				// Otherwise, and only when parts sharing is enabled, the shared maker tree is
				// searched into a separate PartsSheets of Spot file type, not into
				// CachePartsSheets.
				if (Application.SharingSettings.EnabledSharingParts)
				{
					// 共用サーバーから吸い出す
					PartsSheets auxiliaryCache = new PartsSheets();
					auxiliaryCache.debug_isSpotPartsLoad = true;
					auxiliaryCache.FileType = PartsSheetFileTypes.Spot;
					CollectMakerParts(mitsubishiPartsset, Application.SpotPartsTreeMakerSharing, auxiliaryCache);
				}
			}
			finally
			{
				this.RestoreCursor(oldCursor);
			}
			return mitsubishiPartsset;
		}

		/// <summary>
		/// キーが無効かどうか
		/// </summary>
		/// <param name="frequency"></param>
		/// <param name="partsNumber"></param>
		/// <returns></returns>
		private bool IsInvalidKeys(string frequency, string partsNumber)
		{
			// An empty frequency or parts number makes the row invalid, as does any parts number
			// character with a code of 128 or more. Example: "AB-12" is valid, while a parts
			// number with a full-width hyphen is invalid and is logged.
			if (string.IsNullOrEmpty(frequency) || string.IsNullOrEmpty(partsNumber))
			{
				GC.KeepAlive(this);
				return true;
			}

            for (int i = 0; i < partsNumber.Length; i++)
            {
                if ((int)partsNumber[i] < 128)
					continue;

                Application.Message.Stock.Debug("DradaVanImportDebug", string.Format("\"{0}\" : 無効な形名と見なされました。", partsNumber));

				GC.KeepAlive(this);
				return true;
            }

			return false;
		}

		/// <summary>
		/// システムの名前リストを取得する
		/// </summary>
		/// <param name="infos">読み込んだパーツ配置情報</param>
		/// <returns></returns>
		private IList<string> GetSystemNameList(PartsArrangementInfos infos)
		{
			// Holds one entry per info in the same order, with "" for infos of other types, so
			// index i belongs to infos[i].
			List<string> systemNameList = new List<string>();

			foreach (PartsArrangementInfo info in infos)
			{
				PartsArrInfoEx infoEx = info as PartsArrInfoEx;
				if (infoEx != null)
				{
					systemNameList.Add(infoEx.SystemName);
					continue;
				}
				systemNameList.Add("");
			}

			GC.KeepAlive(this);
			return systemNameList;
		}

        /// <summary>
        /// ツリーに追加します。
        /// </summary>
        /// <param name="assortInfoList">集計情報</param>
        private void AddEntityTree(List<AssortPartsInfo> assortInfoList)
        {
            EntityTreeSettings treeSettings;
            string addKind;
            EntityTreeSetting addSetting;

            // ツリーの設定
            treeSettings = this.Document.EntityTreePanel.Settings;

            // The DradaVan kind node is replaced with the folders built from this arrangement,
            // saved, and the tree panel is refreshed to that kind.
            addKind = treeSettings.GetBIMKindName(EntityTreeSettings.BimType.DradaVan);
            // メルBIMの情報
            addSetting = this.CreateFoldersForEntityTree(assortInfoList);
            treeSettings.AddValueList(addKind, addSetting);
            this.Document.EntityTreeSettingsSave();
            this.Document.EntityTreePanel.UpdateKindNameControl(addKind);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ツリーに追加するフォルダを作ります。
        /// </summary>
        /// <param name="assortInfoList">仕訳情報</param>
        /// <returns>メルBIMのツリー<see cref="EntityTreeSetting"/> を返します</returns>
        private EntityTreeSetting CreateFoldersForEntityTree(List<AssortPartsInfo> assortInfoList)
        {
            // Tree items are kept in one flat list, and the hierarchy is encoded in TreeText with
            // "|": "空調" or "換気" at the top, then "<kind>|<system name>" items that hold the parts.
            EntityTreeSetting settingDradaVan = new EntityTreeSetting();

            string firstKey;
            foreach (AssortPartsInfo assortInfo in assortInfoList)
            {
                // 要素は仕訳だから、部品の集合体
                PartsArrInfoEx infoExDradaVan = assortInfo.Info as PartsArrInfoEx;
                if (infoExDradaVan == null)
                    continue;

                // Rows of Unknown type are skipped and add no folder.
                switch (infoExDradaVan.Type)
                {
                    case PartsArrInfoEx.PartsType.AirConditioning:
                        firstKey = "空調";
                        break;
                    case PartsArrInfoEx.PartsType.Ventilation:
                        firstKey = "換気";
                        break;
                    default:
                        continue;
                } // end switch

                // -- ファーストノード 先に作る
                EntityTreeItem falserNodeValue2 = null;
                // Uses a linear search for an existing top item, so each kind gets one top item
                // however many rows share it.
                foreach (EntityTreeItem etItem in settingDradaVan.List)
                {
                    if (etItem.TreeText != firstKey)
                        continue;

                    falserNodeValue2 = etItem;
                    break;
                }

                if (falserNodeValue2 == null)
                {
                    falserNodeValue2 = new EntityTreeItem(firstKey, null);
                    settingDradaVan.Add(falserNodeValue2);
                }
                // -- ファーストノード ここまで

                // -- 指名された部品のあるノードを作る
                EntityTreeItem falserNodeValue = null;

                // [ 空調 ] [ <システム名> ]

                string systemName = infoExDradaVan.SystemName;

                // 指名された部品のあるノードを作る
                string secondKey = firstKey + "|" + systemName;

                // Example: an air-conditioning row with system "AC-1" goes into the item
                // "空調|AC-1", and an empty system name gives "空調|".
                falserNodeValue = null;
                foreach (EntityTreeItem etItem in settingDradaVan.List)
                {
                    if (etItem.TreeText != secondKey)
                        continue;

                    falserNodeValue = etItem;
                    break;
                }

                if (falserNodeValue == null)
                {
                    // 見つからなかったので、作ります
                    falserNodeValue = new EntityTreeItem(secondKey, null);
                    settingDradaVan.Add(falserNodeValue);
                }
                // -- 指名された部品のあるノードを作る ここまで

                // -- 部品のあるノードができたので、ノードの中身を充填する
                foreach (FacilityEntity ent in assortInfo.PartEnts)
                {
                    // IDs maps each external reference ID to the entity IDs in that folder; a list
                    // is created the first time an external ID is used.
                    if (falserNodeValue.IDs.ContainsKey(ent.ExternalID) == false)
                    {
                        // キーが見つからないから追加する。
                        falserNodeValue.IDs[ent.ExternalID] = new List<UInt32>();
                    }
                    falserNodeValue.IDs[ent.ExternalID].Add(ent.ID);
                }
            }

            // この部分で順番を整える
            settingDradaVan.List.Sort(EntityTreeItemComparison);

			GC.KeepAlive(this);
            return settingDradaVan;
        }

        /// <summary>
        /// ツリー項目の並び順を比較します。
        /// </summary>
        /// <param name="a">ノードA</param>
        /// <param name="b">ノードB</param>
        /// <returns>比較結果</returns>
        private int EntityTreeItemComparison(EntityTreeItem a, EntityTreeItem b)
        {
            // Items with fewer segments sort first, so both top items come before every system
            // item.
            string[] aTexts, bTexts;

            // 分割
            aTexts = a.TreeText.Split('|');
            bTexts = b.TreeText.Split('|');

            int aTextCount = aTexts.Length;
            int bTextCount = bTexts.Length;

            if (aTextCount != bTextCount)
            {
                GC.KeepAlive(this);
                // ノード数が違う
                return aTexts.Length - bTexts.Length;
            }
            else
            {
                // Between top items the result is -1 when a is "空調" and 1 otherwise, which puts
                // "空調" before "換気".
                if (aTextCount == 1)
                {
                    int flippEnd = -1;
                    if (aTexts[0] != "空調")
                        flippEnd = -flippEnd;

					GC.KeepAlive(this);
                    return flippEnd;
				}
				else
				{
					// ここから数字解析
					int i = StringConvert.CompareDivideNumber(aTexts[1], bTexts[1]);

					// Between system items only the system-name segment is compared, through
					// StringConvert.CompareDivideNumber; the kind segment takes no part.
					GC.KeepAlive(this);
					return i;
				}
            }
        }

		#region == Entity取得を行う ==

		/// <summary>
		/// 配置されているEntityのBoundingRectを取得します。
		/// </summary>
		/// <param name="rectXY">取得した矩形情報</param>
		/// <returns>図面情報から取得できたら<c>true</c>、取得できなかったら<c>false</c></returns>
		private bool TryGetBoundingRectXY(ref Rectangle rectXY)
		{
			// Combines the extents of this database with those of each external reference database
			// that has measurable entities. False means none had any, and rectXY is then left
			// unchanged.
			double maxX = 0.0, maxY = 0.0;
			double minX = 0.0, minY = 0.0;

			bool result = this.TryGetEntitiesMinMaxXYValue(this.Database, ref minX, ref minY, ref maxX, ref maxY);

			double extMaxX = 0.0, extMaxY = 0.0;
			double extMinX = 0.0, extMinY = 0.0;
			foreach (ExternalReferenceDatabases.Item dbItem in this.ExternalReferenceDatabases)
			{
				if (this.TryGetEntitiesMinMaxXYValue(dbItem.Database, ref extMinX, ref extMinY, ref extMaxX, ref extMaxY) == false)
					continue;

				// The first source that yields extents seeds them, and later sources only widen
				// them.
				if (result)
				{
					// 外側に広げる
					minX = System.Math.Min(minX, extMinX);
					minY = System.Math.Min(minY, extMinY);
					maxX = System.Math.Max(maxX, extMaxX);
					maxY = System.Math.Max(maxY, extMaxY);
				}
				else
				{
					minX = extMinX;
					minY = extMinY;
					maxX = extMaxX;
					maxY = extMaxY;
					result = true;
				}
			}

			if (result)
			{
				// The rectangle is axis-aligned in XY: centred on the extents, with width and
				// height equal to their spans. X from -500 to 1500 gives a centre X of 500 and a
				// width of 2000.
				Point center = new Point((minX + maxX) * 0.5, (minY + maxY) * 0.5, 0.0);
				rectXY.Center = center;
				rectXY.Normal = Point.ZVector;
				rectXY.Vector = Point.XVector;
				rectXY.Width = maxX - minX;
				rectXY.Height = maxY - minY;
			}

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 配置されているEntityの XY の最大最小を取得します。
		/// </summary>
		/// <param name="database">対象のデータベース</param>
		/// <param name="minX"></param>
		/// <param name="minY"></param>
		/// <param name="maxX"></param>
		/// <param name="maxY"></param>
		/// <returns>取得に成功したら<c>true</c>、失敗なら<c>false</c></returns>
		private bool TryGetEntitiesMinMaxXYValue(Database database, ref double minX, ref double minY, ref double maxX, ref double maxY)
		{
			// initialized stays true until the first usable entity seeds all four values from its
			// first edge point, so incoming values are overwritten, not widened. The method
			// returns true only if some entity was used.
			bool initialized = true;

			foreach (Entity ent in database.get_Entities(typeof(Entity)))
			{
				if (this.IsIgnoreEntity(ent))
					continue;

				var box = ent.GetBoundingBox();

				var poses = box.GetEdges();
				// Entities whose bounding box yields no edge points are skipped.
				if (poses.Count == 0)
					continue;

				if (initialized)
				{
					Point temp = poses[0];
					minX = temp.X;
					minY = temp.Y;
					maxX = temp.X;
					maxY = temp.Y;
					initialized = false;
				}
				this.GetMinMaxXYValue(poses, ref minX, ref minY, ref maxX, ref maxY);
			}
			GC.KeepAlive(this);
			return !initialized;
		}

		/// <summary>
		/// 最大最小を取得します。
		/// </summary>
		/// <param name="points">取得したい Point が含まれる配列。</param>
		/// <param name="minX">X軸の最小を返します</param>
		/// <param name="minY">Y軸の最小を返します</param>
		/// <param name="maxX">X軸の最大を返します</param>
		/// <param name="maxY">Y軸の最大を返します</param>
		private void GetMinMaxXYValue(PointArray points, ref double minX, ref double minY, ref double maxX, ref double maxY)
		{
			// Only widens the four values, so the caller must seed them first; otherwise the
			// initial values take part in the result.
			foreach (Point point in points)
			{
				double x = point.X;
				double y = point.Y;
				minX = System.Math.Min(minX, x);
				minY = System.Math.Min(minY, y);
				maxX = System.Math.Max(maxX, x);
				maxY = System.Math.Max(maxY, y);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 無視するEntityかどうかをチェックします。
		/// </summary>
		/// <param name="ent">Entity</param>
		/// <returns>無視するなら<c>true</c></returns>
		private bool IsIgnoreEntity(Entity ent)
		{
			// Non-model common entities and entities flagged NotFit are left out of the extents.
			if (ent is CommonEntity && (ent as CommonEntity).IsModel == false)
			{
				GC.KeepAlive(this);
				return true;
			}
			if (ent.NotFit == true)
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 階の高さ
		/// </summary>
		/// <param name="floorName">階の名前</param>
		/// <returns>一致した高さ</returns>
		private double GetFloorHeight(string floorName)
		{
			// Returns 0.0 for an empty name and for a name that no database knows.
			double result = 0.0;

			if (string.IsNullOrEmpty(floorName))
			{
				GC.KeepAlive(this);
				return result;
			}

			// 自分のデータベースを優先する
			if (this.FloorHeightSetting.Contains(floorName) == true)
			{
				// The current database's floor table is checked first, and its level is used
				// unchanged.
				this.FloorHeightSetting.GetFloorLevel(floorName, ref result);
			}
			else
			{
				// 他のデータべースから情報を探す
				foreach (ExternalReferenceDatabases.Item item in this.ExternalReferenceDatabases)
				{
					if (item.Database.FloorHeightSetting.Contains(floorName) == false)
						continue;

					// A level from an external database is shifted by that database's reference
					// base point Z, so level 3500 with base Z 1000 gives 4500. The first database
					// that has the floor is used.
					item.Database.FloorHeightSetting.GetFloorLevel(floorName, ref result);
					Point basePoint = item.Database.ExternalReferenceBasePoint;
					result = basePoint.Z + result;
					break;
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		#endregion

		/// <summary>
		/// 室外の部品の配置位置を設定します。
		/// </summary>
		/// <param name="basePoint">基準位置</param>
		/// <param name="pairList">配置情報リスト</param>
		private void UpdateNoRoomArrangementInfosXY(Point basePoint, List<PartsArrangement.PartsPositionsInRoom> pairList)
		{
			// An empty list has nothing to place.
			if (pairList.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			FacilityEntity fEntity;
			PartsArrangement.PartsPositionsInRoom inRoom;
			int i, j, count, partsCount;
			PointArray points;

			// yPlus accumulates how far below basePoint the next entry's row starts.
			double yPlus = 0.0;

			count = pairList.Count;
			for (i = 0; i < count; i++)
			{
				// 部品ごとにY方向へずらした位置から並べる
				Point rowPoint = basePoint - Point.YVector * yPlus;

				points = new PointArray();
				inRoom = pairList[i];

				Rectangle partsShapeRect = new Rectangle();
				partsShapeRect.Normal = Point.ZVector;
				partsShapeRect.Vector = Point.XVector;
				Point partsShapeDiff;
				partsShapeDiff = new Point();

				// A throwaway entity of the row's part supplies the shape size, taken from the XY
				// extents of its bounding box, and partsShapeDiff, the offset from the box centre
				// to the entity's base point. If no entity can be made, both stay zero.
				fEntity = this.CreateDummyUserEntity(inRoom.Info);
				if (null != fEntity)
				{
					var vector = fEntity.Vector;
					var normal = fEntity.Normal;
					var bbox = fEntity.GetBoundingBox(new ValleLia.Drawing.InterferenceDrawingSurface(), normal, vector, false, false);
					var edges = bbox.GetEdges();
					if (edges.Count > 0)
					{
						Point temp = edges[0];
						double minX, minY, maxX, maxY;
						minX = maxX = temp.X;
						minY = maxY = temp.Y;
						this.GetMinMaxXYValue(edges, ref minX, ref minY, ref maxX, ref maxY);
						var centerPoint = new Point((maxX + minX) * 0.5, (maxY + minY) * 0.5, 0.0);
						partsShapeRect.Center = centerPoint;
						partsShapeRect.Width = maxX - minX;
						partsShapeRect.Height = maxY - minY;
						partsShapeDiff = fEntity.BasePoint - partsShapeRect.Center;
					}
				}

				partsCount = inRoom.Info.Count;
				double height = partsShapeRect.Height;
				double width = partsShapeRect.Width;
				// Copies of one entry go along +X with pitch = width + 1000. Each point lies half
				// the width right and half the height down from the row point, plus
				// partsShapeDiff. Example: width 600 and height 400 give copy centres at x+300,
				// x+1900 and so on, at y-200.
				double pitch = width + 1000.0;
				for (j = 0; j < partsCount; j++)
				{
					Point deltaY = Point.YVector * height * 0.5;
					Point deltaX = Point.XVector * width * 0.5;
					Point newPoint = rowPoint + deltaX - deltaY + partsShapeDiff;
					points.Add(newPoint);
					rowPoint = rowPoint + Point.XVector * pitch;
				}

				// PositionArray is replaced with one point per copy; an Info.Count of 0 gives an
				// empty array.
				inRoom.PositionArray = points;
				// The next entry's row starts lower by this entry's height plus 1000; a height of
				// 400 moves the next row down by 1400.
				yPlus = partsShapeRect.Height + 1000.0 + yPlus;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 使い捨てEntityを作ります。
		/// </summary>
		/// <param name="info">パーツID情報</param>
		/// <returns>作られたEntity</returns>
		private FacilityEntity CreateDummyUserEntity(PartsArrangementInfo info)
		{
			// シートファイルのIDを取得
			PartsID refPartsID = this.GetRefPartsID(info);
			// Each lookup step can fail: no referenced parts ID, no folder for it in
			// CachePartsSheets, or no item in that folder. Each failure gives null, and the layout
			// then uses a zero-size shape.
			if (refPartsID == null)
			{
				GC.KeepAlive(this);
				return null;
			}

			PartsFolder partsFolder;
			partsFolder = this.CachePartsSheets.GetPartsFolder(refPartsID);
			if (partsFolder == null)
			{
				GC.KeepAlive(this);
				return null;
			}
			PartsItem pdItem;
			pdItem = partsFolder.GetPartsItem(refPartsID.ItemID);
			if (pdItem == null)
			{
				GC.KeepAlive(this);
				return null;
			}
			return this.CreateDummyPartsEntity(pdItem) as FacilityEntity;
		}

        /// <summary>
        /// XML内部Excel書式情報ファイルから従来のバージョンセル位置を参照して、シートからバージョン文字列を取得します。
        /// </summary>
        /// <param name="sheet">Excelシート</param>
        /// <param name="xmlTag">XMLのルートにあるタグ名</param>
        /// <returns>従来XMLのファイル書式バージョン</returns>
		private string GetVersionObsolute(IWorksheet sheet, string xmlTag)
		{
			// 従来バージョン用
			string xpath = string.Format("//root:Excel[@name='DradaVanImport']/root:{0}/root:Version/root:Cell", xmlTag);

            // The import XML gives the A1 address of the version cell for this sheet type, and
            // that cell's text is returned as it is, for example "Ver.2.0".
            string adr = this.GetImportXmlSettingText(xpath);
			return LoadText(sheet, adr);
		}

        /// <summary>
        /// ファイルバージョン文字列が<c>1.0</c>相当か判定します。
        /// <para>元のバージョンとの互換性が保たれているので、ここで指定する</para>
        /// </summary>
        /// <param name="version">内部XML形式のファイルバージョン</param>
        /// <returns><c>1.0</c>相当なら<c>true</c>、違うなら<c>false</c></returns>
		private bool IsVer100orEquivalent(string version)
		{
			// Example: "Ver.2.5" and "Ver. 1.0" pass, while "Ver.3.0" and "2.0" do not. The text
			// after the prefix is trimmed and parsed by float.TryParse with the current culture.
			string prefix = "Ver.";
			if (version.StartsWith(prefix))
			{
				string verStr = version.Substring(prefix.Length).Trim();
				float verf = 0.0f;

				if (float.TryParse(verStr, out verf))
				{
					GC.KeepAlive(this);
					return (1.0f <= verf && verf <= 2.6f) ? true : false;
				}
			}

			return false;
		}

        /// <summary>
        /// XML内部Excel書式情報ファイルから列名の設定を取得する
        /// </summary>
        /// <param name="xmlNavi">内部XML形式の部品導入情報が格納されたバージョン情報ナビゲーター</param>
        /// <returns></returns>
		private Dictionary<string, string> GetImportXmlSettingColumnNames(XPathNavigator xmlNavi)
		{
			// Maps each Column's ID attribute to its Name text, the column letter in the sheet. A
			// repeated ID makes Add throw and a Column without Name makes .Value throw; both are
			// rethrown.
			string xpath = "./root:Sheet/root:Column";
			try
			{
				Dictionary<string, string> columnNames = new Dictionary<string, string>();
				foreach (XPathNavigator navi in this.xmlImportReader.Select(xmlNavi, xpath))
				{
					string id = navi.GetAttribute("ID", "");
					var elm = this.xmlImportReader.SelectSingleNode(navi, "root:Name");
					columnNames.Add(id, elm.Value);
				}
				return columnNames;
			}
			catch (Exception ex)
			{
				if (Application.get_Debug("DradaVanImportDebug"))
					throw new KeyNotFoundException(string.Format("内部XMLへのキーが見つかりません({0})。", xpath), ex);
				else
					throw;
			}
		}

        /// <summary>
        /// XML内部Excel書式情報ファイル の「Excel側の書式バージョン情報」を参照し、対象のExcelのバージョンと一致する
        /// 「導入処理Excelの書式バージョン情報」を参照します。
        /// </summary>
        /// <param name="xmlTag">xmlのXPathで使うタグ名</param>
        /// <param name="version">Excelのバージョン情報</param>
        /// <returns>見つからなければ <c>null</c></returns>
        private XPathNavigator GetMatchVersionImportXML(string xmlTag, string version)
        {
            // Two-step lookup: the Map whose ExcelVer equals the workbook version gives a
            // HistoryVer, and the History element with that Ver is then returned. A missing Map or
            // an empty HistoryVer returns null.
            string historyVer;
			string xpath;
			XPathNavigator historyVerNavi;
			// The version text is placed in a double-quoted XPath literal after EscapeForXPath
			// doubles each double quote in it.
			string escape = this.EscapeForXPath(version);

			xpath = string.Format("//root:Excel[@name='DradaVanImport']/root:{0}/root:Version/root:Map[@ExcelVer=\"{1}\"]/@HistoryVer", xmlTag, escape);
			try
			{
				historyVerNavi = this.xmlImportReader.SelectSingleNode(xpath);
				if (historyVerNavi != null)
				{
					historyVer = historyVerNavi.Value;
					if (string.IsNullOrEmpty(historyVer) == false)
					{
						string xpath2 = string.Format("//root:Excel[@name='DradaVanImport']/root:{0}/root:History[@Ver=\"{1}\"]", xmlTag, historyVer);
						XPathNavigator xmlNavi = this.xmlImportReader.SelectSingleNode(xpath2);
						GC.KeepAlive(this);
						return xmlNavi;
					}
				}

				GC.KeepAlive(this);
				return null;
			}
			catch (Exception ex)
			{
				if (Application.get_Debug("DradaVanImportDebug"))
					throw new KeyNotFoundException(string.Format("内部XMLへのキーが見つかりません({0})。", xpath), ex);
				else
					throw;
			}

        }
		#endregion

		#region == 冷媒配管 ==

		/// <summary>
		/// 冷媒配管を選択する処理を実行します。
		/// </summary>
		private void RunSelectRefrigerant()
        {
            // Flow: read the GUID-keyed diameters and model names, find the drawing entities with
            // those GUIDs, and update diameters one refrigerant system at a time. Then write the
            // model names to a property and flush the updates.
            RefrigerantInfo refrigerantInfo;
            List<FacilityEntity> sizes;
            List<FacilityEntity> models;
            int progressCounter;

            FacilityEntity exFEntity;

            int maxSizeCount;
            int foundSize;

            string guid;

            string excelFilePath = null;
            if (this.ShowOpenFileDialog(out excelFilePath, "DradaVanImport.SelectRefrigerant.OpenFolder", DradaVanImportPanel.Function.SelectRefrigerant))
            {
                refrigerantInfo = this.LoadExcelFile2(excelFilePath);
                if (refrigerantInfo == null)
                {
                    if (string.IsNullOrEmpty(this.errormessage))
                    {
                        Application.MessageBox.ShowError("ファイル書式が不正です。破損している可能性があります。", this.Name);
                    }
                    else
                    {
                        Application.MessageBox.ShowError(this.errormessage);
                    }
                    GC.KeepAlive(this);
                    return;
                }

                // 進捗の最大値
                maxSizeCount = (refrigerantInfo.SizeDict.Count + refrigerantInfo.ModelNameDict.Count)*2;
                // Each found entity advances progress twice, once when found and once when
                // updated, which is why the sum is doubled. Example: 3 size rows and 2 model rows
                // give 10; progress reaches 50 after finding all five, 80 after the three sizes
                // and 100 after the two models.
                Application.ProgressBar.Start(false, null, 0, 100, 1, 1);

                #region == 変更対象のEntityを絞り込む ==

                sizes = new List<FacilityEntity>();
                models = new List<FacilityEntity>();
                foreach (DbEntity entity in this.get_Entities(typeof(FacilityEntity)))
                {
                    // The scan stops once every dictionary entry has a matching entity. With both
                    // dictionaries empty this holds at the first entity, so the progress division
                    // is never reached with a zero maximum.
                    if (refrigerantInfo.SizeDict.Count == sizes.Count && refrigerantInfo.ModelNameDict.Count == models.Count)
                        break;

                    exFEntity = entity as FacilityEntity;
                    if (exFEntity == null)
                        continue;
                    // EXCELでは必ずGUIDを持っている
                    if (exFEntity.EnableGUID == false)
                        continue;

                    // Entities without a GUID are skipped above. One entity can be both a size
                    // target and a model target.
                    guid = exFEntity.GUID;
                    // Excelから情報がくるので、絞り込む
                    if (refrigerantInfo.SizeDict.ContainsKey(guid))
                        sizes.Add(exFEntity);

                    // Excelから情報がくるので、絞り込む
                    if (refrigerantInfo.ModelNameDict.ContainsKey(guid))
                        models.Add(exFEntity);

                    Application.ProgressBar.Set((models.Count + sizes.Count) * 100 / maxSizeCount);
                }
                #endregion            

                #region == 配管情報更新 ==
                RefrigerantSystem system;

                // 冷媒径処理
                // 冷媒系統ごとに配管を更新します
                foundSize = models.Count + sizes.Count;
                // Systems are built during the run: the first pipe of a system builds it, and
                // later pipes of the same system reuse it.
                RefrigerantSystems syses = new RefrigerantSystems();
                if (sizes.Count > 0)
                {
                    progressCounter = foundSize * 100;
                    foreach (FacilityEntity entity in sizes)
                    {
                        system = syses.Find(entity);
                        if (system == null)
                        {
                            // システムが見つからないので、作る
                            system = syses.AddSystem(entity);
                        }

                        // システムの中にあるQuestionPart情報に、entityが含まれるかを調べる
                        QuestionPartInfo qInfo = system.GetQuestionPartInfos().FindContainsRoute(entity);
                        // If the pipe lies on a route behind a question part, the size goes to one
                        // route entity from each route collection of that question part instead of
                        // only to this pipe.
                        List<FacilityEntity> updateTargetRoutes = new List<FacilityEntity>();
                        if (qInfo != null)
                        {
                            // ピックアップされた配管を更新対象にする
                            updateTargetRoutes.AddRange(qInfo.PickupRouteEntityList());
                        }

                        if (updateTargetRoutes.Count == 0)
                        {
                            // 見つからない場合は対象だけ更新
                            updateTargetRoutes.Add(entity);
                        }

                        // 指名された冷媒管の径の情報で処理を行う
                        var targetSize = refrigerantInfo.SizeDict[entity.GUID];

                        // 冷媒管配管径を更新する
                        this.UpdateRefrigerantSize(updateTargetRoutes, targetSize);
                        // foundSize continues from the found count, so the model phase starts its
                        // progress where the size phase ended.
                        foundSize++;
                        progressCounter += 100;
                        Application.ProgressBar.Set(progressCounter / maxSizeCount);
                    }
                }
                // 型番
                if (models.Count > 0)
                {
                    progressCounter = foundSize * 100;
                    foreach (FacilityEntity modelEntity in models)
                    {
                        // 型番情報と関連づける
                        string refName;
                        string replaceWithText;

                        refName = "型番(DRADAVAN)";
                        guid = modelEntity.GUID;
                        replaceWithText = refrigerantInfo.ModelNameDict[guid];

                        // The model number is written to the "型番(DRADAVAN)" property; an empty
                        // Excel cell writes "".
                        modelEntity.SetPropertyValue(refName, replaceWithText, true);
                        progressCounter += 100;
                        Application.ProgressBar.Set(progressCounter / maxSizeCount);
                    }
                }
                #endregion

                Application.ProgressBar.End();

                // FlushUpdateEntities runs once after both phases, and the information message
                // appears even if some pipes failed; those failures are in the message stock.
                this.FlushUpdateEntities();
                Application.MessageBox.ShowInformation("冷媒配管の結果を反映しました。", this.Name);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Excelファイル読込み
        /// </summary>
        /// <param name="excelPath">Excelのパス</param>
        /// <returns>成功時は冷媒情報。失敗時は <c>null</c></returns>
        private RefrigerantInfo LoadExcelFile2(string excelPath)
		{
            // Returns null when the version is unsupported, when the route sheet is missing, or
            // when an exception occurs; only the unsupported case sets errormessage.
            RefrigerantInfo refInfo;
            IWorksheet sheet;
			IWorkbook workBook = null;
			try
			{
				workBook = Factory.GetWorkbook(excelPath, CultureInfo.DefaultThreadCurrentUICulture);

				// Excelからファイルバージョンを取得する
				string exFileVersion = this.GetExcelFileVersion(workBook);
				// The version is kept in excelFileVersion without its "FileVer:" prefix. The
				// export XML helpers below read it, so it must be set before they are called.
				this.excelFileVersion = exFileVersion;
				// A version sheet with an empty cell yields "FileVer:", which becomes "" once the
				// prefix is stripped, not "(Debut)".
				if (string.IsNullOrEmpty(exFileVersion))
				{
					// ファイルバージョンを取得できなかったので、最初のバージョンとする
					this.excelFileVersion = "(Debut)";
				}
				else
				{
					this.excelFileVersion = this.excelFileVersion.Replace("FileVer:", "");
				}

				// まず、Excelの書式を判定する
				if (IsKnownExportExcelVersion() == false)
                {
					this.errormessage = "未対応のバージョンのため、読み込むことができません。";
					return null;
                }

				// 冷媒配管の情報を含むシートを開く
				string xpath = this.GetTextFromExportXML("/root:Sheet/root:Name");
				// The route sheet name comes from the export XML; a missing sheet returns null
				// without a specific message.
				sheet = workBook.Worksheets[xpath];
				if (sheet == null)
					return null;

				refInfo = new RefrigerantInfo();

				// 配管の径のデータを取得する
				this.LoadRefrigerantSizes(sheet, refInfo);

				// 型番データを取得する
				this.LoadModelNames(sheet, "Controller.ModelName", "Controller.GUID", refInfo);
				// The three model groups share one dictionary, so when a GUID appears in more than
				// one group, the group read later overwrites the earlier model name.
				this.LoadModelNames(sheet, "Header.ModelName", "Header.GUID", refInfo);
				this.LoadModelNames(sheet, "Separator.ModelName", "Separator.GUID", refInfo);

				return refInfo;
			}
			catch (Exception ex)
            {
                if (Application.Debug)
					Application.Message.Stock.Debug("DradaVanImportDebug", ex.Message);

                // CancelUpdateEntities is called on any exception before null is returned.
                this.CancelUpdateEntities();

                return null;
            }
			finally
			{
				if (workBook != null)
					workBook.Close();
			}
        }


        /// <summary>
        /// Excelから配管の径のデータを取得する
        /// </summary>
        /// <param name="sheet">対象のシート</param>
        /// <param name="info">対象の情報</param>
        private void LoadRefrigerantSizes(IWorksheet sheet, RefrigerantInfo info)
        {
            int beginRowNumber;
            int lastRowNumber;
            string guid;

            RefrigerantSize pSize;

            // 形式
            string sizedLiquidIdC, sizedHighPressGasIdC, sizedLowPressGasIdC, guidIdC, terminateIdC;

            // The column letters and the first row come from the History entry for
            // excelFileVersion in the export XML.
            sizedLiquidIdC = this.GetColumnNameFromExportXML("Pipe.Diameter.Liquid");
            sizedHighPressGasIdC = this.GetColumnNameFromExportXML("Pipe.Diameter.HighPress");
            sizedLowPressGasIdC = this.GetColumnNameFromExportXML("Pipe.Diameter.LowPress");
            guidIdC = this.GetColumnNameFromExportXML("Pipe.GUID");

            beginRowNumber = this.GetBeginRowFromExportXML();
            // 終端の列
            terminateIdC = this.GetColumnNameFromExportXML("Terminate");

            string terminateColumnRowCoord;
            string guidColumnRowCoord;

            // 最終行の取得
            lastRowNumber = sheet.UsedRange.RowCount;
            // Rows are read from the begin row while the terminate column is not "end" and the row
            // number stays below UsedRange.RowCount. Begin 5 with RowCount 20 reads at most rows 5
            // to 19, and a begin row of 20 or more reads nothing.
            if (beginRowNumber < lastRowNumber)
            {
                // 「end」になるまで、以下の処理を行う
                while ((terminateColumnRowCoord = this.LoadText(sheet, terminateIdC + beginRowNumber)) != "end")
                {
                    guidColumnRowCoord = this.LoadText(sheet, guidIdC + beginRowNumber);
                    // Rows without a GUID are skipped; a GUID that appears on several rows keeps
                    // the values of its last row.
                    if (!string.IsNullOrEmpty(guidColumnRowCoord))
                    {
                        guid = guidColumnRowCoord;

                        // 管径を取得する
                        string liquid = this.LoadText(sheet, sizedLiquidIdC + beginRowNumber);
                        string highPress = this.LoadText(sheet, sizedHighPressGasIdC + beginRowNumber);
                        string lowPress = this.LoadText(sheet, sizedLowPressGasIdC + beginRowNumber);
                        // The three diameter texts are passed to CreateInstance as liquid,
                        // low-pressure, high-pressure.
                        pSize = RefrigerantSize.CreateInstance(liquid, lowPress, highPress);

                        // Infoに情報を入れる
                        info.SizeDict[guid] = pSize;
                    }

                    beginRowNumber++;
                    // 行数情報が途切れていたら、抜ける
                    if (beginRowNumber >= lastRowNumber)
                        break;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Excelから型番のデータを取得する
        /// </summary>
        /// <param name="sheet">対象のシート</param>
        /// <param name="modelColumnXMLID">モデル名を取得するための名前</param>
        /// <param name="guidColumnXMLID">GUIDに対応するフィールドを取得するための値</param>
        /// <param name="info">書き込み先</param>
        private void LoadModelNames(IWorksheet sheet, string modelColumnXMLID, string guidColumnXMLID, RefrigerantInfo info)
        {
            int beginRowNumber;
            int lastRowNumber;
            string guidColumnRowCoord;

            // 形式
            string modelIdC, guidIdC, terminateIdC;

            modelIdC = this.GetColumnNameFromExportXML(modelColumnXMLID);
            guidIdC = this.GetColumnNameFromExportXML(guidColumnXMLID);

            beginRowNumber = this.GetBeginRowFromExportXML();
            // 終端の列
            terminateIdC = this.GetColumnNameFromExportXML("Terminate");


            string terminateColumnRowCoord;
            string modelNameColumnRowCoord;

            // 最終行の取得
            lastRowNumber = sheet.UsedRange.RowCount;
            // Uses the same row rules as LoadRefrigerantSizes, with the GUID and model columns
            // chosen by the given XML IDs.
            if (beginRowNumber < lastRowNumber)
            {
                // 「end」になるまで、以下の処理を行う
                while ((terminateColumnRowCoord = this.LoadText(sheet, terminateIdC + beginRowNumber)) != "end")
                {
                    guidColumnRowCoord = this.LoadText(sheet, guidIdC + beginRowNumber);
                    if (!string.IsNullOrEmpty(guidColumnRowCoord))
                    {
                        modelNameColumnRowCoord = this.LoadText(sheet, modelIdC + beginRowNumber);
                        // An empty model cell still creates an entry holding "", so the property
                        // is later overwritten with an empty value.
                        if (string.IsNullOrEmpty(modelNameColumnRowCoord))
                            modelNameColumnRowCoord = "";
                        info.ModelNameDict[guidColumnRowCoord] = modelNameColumnRowCoord;
                    }

                    beginRowNumber++;
                    // 行数情報が途切れていたら、抜ける
                    if (beginRowNumber >= lastRowNumber)
                        break;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// XMLから項目を探す
        /// </summary>
        /// <param name="xpathsnippet">対象のキー</param>
        /// <returns>XMLの設定値</returns>
        private string GetTextFromExportXML(string xpathsnippet)
        {
            string xpath;
            // All refrigerant workbook settings live under the DradaVanExport2 RouteInfo element of
            // the export XML.
            xpath = "//root:Excel[@name='DradaVanExport2']/root:RouteInfo" + xpathsnippet;

            try
            {
                // A missing node makes navi.Value throw. The exception is rethrown, wrapped with
                // the xpath in debug mode, and ends in LoadExcelFile2's catch.
                var navi = this.xmlExportReader.SelectSingleNode(xpath);
                string text;
                text = navi.Value;

                GC.KeepAlive(this);
                return text;
            }
            catch (Exception ex)
            {
                if (Application.get_Debug("DradaVanImportDebug"))
					throw new FormatException(string.Format("内部XMLに設定した値が見つからないか値ではありません({0})。", xpath), ex);
				else
					throw;
			}
		}

		/// <summary>
		/// Excelファイルのバージョンに対応する開始行を返します
		/// </summary>
		/// <returns>Excelファイルのバージョンに対応する開始行</returns>
		private int GetBeginRowFromExportXML()
		{
			string errXPath;
			int verCount;
			string xpath;

			// Depends on excelFileVersion having been set by LoadExcelFile2; version "2" is looked
			// up under History[@Ver="2"]/Row/Begin.
			xpath = string.Format("/root:History[@Ver=\"{0}\"]", this.EscapeForXPath(this.excelFileVersion));
			errXPath = "/root:Row/root:Begin";
			string text = this.GetTextFromExportXML(xpath + errXPath);
			try
			{
				// int.Parse throws on non-numeric text, and the error is rethrown.
				verCount = int.Parse(text);
				GC.KeepAlive(this);
				return verCount;
			}
			catch (Exception ex)
			{
				if (Application.get_Debug("DradaVanImportDebug"))
					throw new FormatException(string.Format("内部XMLに設定した値が見つからないか数値ではありません({0})。", errXPath), ex);
				else
					throw;
			}
		}

		/// <summary>
		/// Excelファイルのバージョンに対応する列名を返します
		/// </summary>
		/// <param name="id">Excelと紐付けした列のID</param>
		/// <returns>Excelファイルのバージョンに対応する列名</returns>
		private string GetColumnNameFromExportXML(string id)
		{
			string errXPath;
			string xpath;

			// Example: id "Pipe.GUID" reads History[@Ver=version]/Column[@ID='Pipe.GUID']/Name.
			xpath = string.Format("/root:History[@Ver=\"{0}\"]", this.EscapeForXPath(this.excelFileVersion));
			errXPath = string.Format("/root:Column[@ID='{0}']/root:Name", id);
			string text = this.GetTextFromExportXML(xpath + errXPath);
			GC.KeepAlive(this);
			return text;
		}

		/// <summary>
		/// 図形の冷媒配管の径を更新します。
		/// </summary>
		/// <param name="fent">図形</param>
		/// <param name="size">冷媒配管情報</param>
		/// <returns>成功なら<c>true</c>、失敗なら<c>false</c>。</returns>
		private bool UpdateRefrigerantSize(FacilityEntity fent, RefrigerantSize size)
		{
			string s = "";

			// Returns true only when the size differed and SetSize succeeded. An already equal
			// size returns false with no message, while a missing container, a non-refrigerant
			// pipe or a failed SetSize stocks an error.
			var container = fent.GetContainer();

			if (container == null)
			{
				s = "コンテナが見つかりません。";
			}
			else
			{
				RefrigerantSize entSize = new RefrigerantSize();
				bool isRefrigerant = true;
				// The entity's current diameters are read from its properties in the layout its
				// Size reports: two-pipe with liquid and gas, or three-pipe with liquid,
				// low-pressure and high-pressure gas.
				if (fent.Size == null)
				{
					isRefrigerant = false;
				}
				else if (fent.Size.IsRefrigerantPipe2Type())
				{
					// 液管径, ガス管
					entSize = RefrigerantSize.CreateInstance(fent.GetPropertyText("Route.Pipe_Liquid", "c2"), fent.GetPropertyText("Route.Pipe_Gas", "ax"), null);
				}
				else if (fent.Size.IsRefrigerantPipe3Type())
				{
					// 液管径, 低圧ガス管, 高圧ガス管
					entSize = RefrigerantSize.CreateInstance(fent.GetPropertyText("Route.Pipe_3Liquid", "c2"), fent.GetPropertyText("Route.Pipe_OutGas", "ax"), fent.GetPropertyText("Route.Pipe_InGas", "ax"));
				}
				else
				{
					isRefrigerant = false;
				}

				if (isRefrigerant == false)
				{
					s = "冷媒管ではありません。";
				}
				else if (entSize.IsEqual(size) == false)
				{
					// Reached only when the sizes differ beyond tolerance. The container's
					// CommandName is set before every SetSize call.
					DbEntities dbs = new DbEntities();
					dbs.Add(fent);

					// 実行情報は常に登録しておく
					container.CommandName = "SetParameterForRefrigerantSize";
					bool result;
					// The target size, not the entity's current type, chooses the call. A value in
					// InGas writes the three-pipe properties; without one, the two-pipe properties
					// are written with an empty third name and 0.0.
					if (size.InGas.HasValue)
					{
						result = container.SetSize(dbs, "Pipe_3Liquid", "Pipe_InGas", "Pipe_OutGas", size.Liquid, size.InGas.Value, size.OutGas, false);
					}
					else
					{
						result = container.SetSize(dbs, "Pipe_Liquid", "Pipe_Gas", "", size.Liquid, size.OutGas, 0.0, false);
					}
					if (result == true)
					{
						GC.KeepAlive(this);
						return true;
					}

					s = "材料の更新に失敗しました。";
				}
			}

			if (string.IsNullOrEmpty(s) == false)
			{
				// Debug mode appends the GUID, external ID and ID to the detailed reason;
				// otherwise a generic message with the GUID is stocked.
				if (Application.get_Debug("DradaVanImportDebug"))
				{
					string ss = "{0}(ID:{1}-{2})";
					s = string.Format(s + ss, fent.GUID, fent.ExternalID, fent.ID);
				}
				else
				{
					s = string.Format("冷媒管のサイズ変更に失敗しました（{0}）。", fent.GUID);
				}
				Application.Message.Stock.Error(s);

			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 図形の冷媒配管の径を更新します。
		/// </summary>
		/// <param name="fents">冷媒管</param>
		/// <param name="size">径情報</param>
		/// <returns>更新に成功したら、<c>true</c>。更新しなかったか失敗したら <c>false</c></returns>
		private bool UpdateRefrigerantSize(List<FacilityEntity> fents, RefrigerantSize size)
		{
			// Every pipe is tried even after a success, and the result is true if at least one was
			// changed.
			bool result = false;
			foreach (FacilityEntity fent in fents)
			{
				// 1つでもいいから冷媒管を更新していればいい
				if (this.UpdateRefrigerantSize(fent, size) == true)
					result = true;
			}
			return result;
		}

        #endregion

        #region == 共通メソッド ==

        /// <summary>
        /// 内部XMLから探す
        /// </summary>
        /// <param name="xpath">XPath</param>
        /// <returns></returns>
        private string[] GetImportXmlSettingTexts(string xpath)
        {
            try
            {
                // Collects the value of every node the XPath selects; no match gives an empty
                // array.
                List<string> xpathValues = new List<string>();
                foreach (XPathNavigator navi in this.xmlImportReader.Select(xpath)) 
                {
                    xpathValues.Add(navi.Value);
                }

                var strs = xpathValues.ToArray();
                GC.KeepAlive(this);
                return strs;
            }
            catch (Exception ex)
            {
                if (Application.get_Debug("DradaVanImportDebug"))
                    throw new KeyNotFoundException(string.Format("内部XMLへのキーが見つかりません({0})。", xpath), ex);
                else
                    throw;
            }
        }

        /// <summary>
        /// XMLから探す
        /// </summary>
        /// <param name="xpath">XMLパス</param>
        /// <returns>見つかったキーから設定値を返す</returns>
        private string GetImportXmlSettingText(string xpath)
        {
            string text;

            try
            {
                // A missing node makes .Value throw; it is rethrown, wrapped with the xpath in
                // debug mode.
                string value = this.xmlImportReader.SelectSingleNode(xpath).Value;
                GC.KeepAlive(this);
                text = value;
            }
            catch (Exception ex)
            {
                if (Application.get_Debug("DradaVanImportDebug"))
                    throw new KeyNotFoundException(string.Format("内部XMLへのキーが見つかりません({0})。", xpath), ex);
                else
                    throw;
            }
            return text;
        }

        /// <summary>
        /// 内部XMLから探す
        /// </summary>
        /// <param name="xmlNavi">XMLルートのナビゲータ</param>
        /// <param name="xpath">XPath</param>
        /// <returns></returns>
        private int GetImportXmlSettingInt(XPathNavigator xmlNavi, string xpath)
        {
            int value;

            try
            {
                // The XPath is relative to xmlNavi, such as a History entry; ValueAsInt throws on
                // non-integer text.
                value = this.xmlImportReader.SelectSingleNode(xmlNavi, xpath).ValueAsInt;
                GC.KeepAlive(this);
                return value;
            }
            catch (Exception ex)
            {
                if (Application.get_Debug("DradaVanImportDebug"))
                    throw new FormatException(string.Format("内部XMLに設定した値が見つからないか数値ではありません({0})。", xpath), ex);
                else
                    throw;
            }
        }

		/// <summary>
		/// "を""に変更する
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private string EscapeForXPath(string value)
		{
			// Example: a"b becomes a""b.
			string s = value.Replace("\"", "\"\"");
			GC.KeepAlive(this);
			return s;
		}


        /// <summary>
        /// Excelファイルから書式バージョンを取得します。
        /// </summary>
        /// <param name="workBook">ワークブック</param>
        /// <returns>Excelファイルのバージョン情報</returns>
        private string GetExcelFileVersion(IWorkbook workBook)
        {
            string xpath = null;
			string versionWSName;
			string versionColoumn;
			DradaVanXmlReader xReader;
            string xVersionRoot;

            // The refrigerant function reads the version description from the export XML's
            // DradaVanExport2 entry and every other function reads it from the import XML, so
            // panel.FunctionType must be set before loading.
            if (this.panel.FunctionType == DradaVanImportPanel.Function.SelectRefrigerant)
            {
                xVersionRoot = "//root:Excel[@name='DradaVanExport2']/root:Version";
                xReader = this.xmlExportReader;
            }
            else
            {
                xVersionRoot = "//root:Excel[@name='DradaVanImport']/root:Version";
                xReader = this.xmlImportReader;
            }
            try
            {

                xpath = xVersionRoot + "/root:Sheet/root:Name";
				// Lookup errors for the sheet name and cell address are rethrown.
				versionWSName = xReader.SelectSingleNode(xpath).Value;

				xpath = xVersionRoot + "/root:Cell[@type='FileVer.Major']/root:Addr";
				versionColoumn = xReader.SelectSingleNode(xpath).Value;

			}
			catch (Exception ex)
            {
                if (Application.get_Debug("DradaVanImportDebug"))
                    throw new FormatException(string.Format("内部XMLに設定した値が見つからないか値ではありません({0})。", xpath), ex);
                else
                    throw;
            }

			// Results are "FileVer:" plus the cell text, "FileVer:" alone for an empty cell, and
			// "" when the version sheet is absent. The callers treat only "" as having no version.
			IWorksheet footerSheet = workBook.Worksheets[versionWSName];
			if (footerSheet != null)
			{
				string rest = LoadText(footerSheet, versionColoumn);
				if (string.IsNullOrEmpty(rest) == false)
				{
					string result = "FileVer:" + rest;
					GC.KeepAlive(this);
					return result;
				}

				GC.KeepAlive(this);
				return "FileVer:";
			}

			return "";
        }

		#endregion
	}
}
