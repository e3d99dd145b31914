/*
 * Builds a tree of aggregated part data, sorted for display, and flattens it into output rows.
 * AggregateOutput holds one classification level, with one item for each distinct value of its Key
 * among the parts it receives, kept in display order. Each AggregateOutputItem holds the child
 * outputs for the next level of the aggregate file, so the tree alternates between the two types.
 * A part enters through AggregateOutput.Add with its group key, which picks the matching
 * classification and pushes the part down every level, recording it on each item it passes. The
 * public GetOutputData first lifts the children of placeholder "nullptr" items one level up, then
 * walks the tree depth first, emitting a name row per branch and a quantity row per last-level
 * item. AggregateSumKey is a key that compares by value, built from a unit and sub-keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Tools;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// AggregateOutput.Key に分類された項目です。
    /// </summary>
    public partial class AggregateOutputItem : List<AggregateOutput>
	{
		/// <summary>
		/// 集約項目を登録する辞書です。
		/// </summary>
		private Dictionary<string, AggregateOutput> dictionary;

		/// <summary>
		/// 集約ファイルです。
		/// </summary>
		private AggregateFile aggregateFile;

		/// <summary>
		/// 単重が設定された部材情報のフォルダのIDリストです。
		/// </summary>
		private StringCollection weightFolderFullIDs;

		/// <summary>
		/// 集約情報の作成条件です。
		/// </summary>
		public AggregateArg Arg;

		/// <summary>
		/// 表示順２
		/// </summary>
		public int OrderIndex;

		/// <summary>
		/// 集約項目の値です。
		/// </summary>
		public string ItemValue;

		/// <summary>
		/// 集約項目の値の出力時の書式です。
		/// </summary>
		public string ItemValueFormat;

		/// <summary>
		/// 集約項目の値が丸められた値の場合の丸め精度です。
		/// </summary>
		public string ValueRound;

		/// <summary>
		/// 集約項目の補足です。
		/// </summary>
		public string Note;

		/// <summary>
		/// 集約データのリストです。
		/// </summary>
		public List<AggregateData> AggregateDatas;

		/// <summary>
		/// 親出力項目です。
		/// </summary>
		public AggregateOutput Parent;

		/// <summary>
		/// 項目を作成します。
		/// </summary>
		public AggregateOutputItem()
		{
			// The dictionary finds an existing child output by key, while the List base keeps the
			// child outputs in creation order for output.
			dictionary = new Dictionary<string, AggregateOutput>();
			// Every part that passes through this item is recorded here, so a last-level item's
			// list is exactly the parts it counts in GetOutputSize.
			AggregateDatas = new List<AggregateData>();
		}

		/// <summary>
		/// 単重の値を取得します。
		/// </summary>
		/// <param name="aggregateData">集約データです。</param>
		/// <param name="unitWeight">単重の値です。</param>
		private bool TryGetUnitWeight(AggregateData aggregateData, ref double unitWeight)
		{
			// 戻り値の初期化
			unitWeight = 0;

			// 単重の文字列を取得
			string workText = aggregateData.GetData(AggregateData.Key_UnitWeight);

			// 単重の値が未設定の場合はfalse
			if (string.IsNullOrEmpty(workText))
				return false;

			// 単重の値
			double workWeight = 0;

			// 単重の値が不正な場合はfalse
			if (!double.TryParse(workText, out workWeight) || workWeight == 0)
				return false;

			// フォルダの部材IDを取得
			PartsID workID = new PartsID(aggregateData.GetData(AggregateData.Key_FullID));

			// 設定対象のフォルダの部材IDでない場合、以前に単重対象外が存在したとして、weight単位表記不可
			if (!weightFolderFullIDs.Contains(workID.FolderFullID)) {
                // 単重外の部材を検出
                Arg.ExistsWeightOutOfSetting = true;
				// Reached when a part has a valid unit weight but its folder is not one of the
				// weight folders. The shared Arg flag records this, and the part gets no weight,
				// which makes the whole item fall back from a weight note.
				return false;
			}

            // 単重の値
            unitWeight = workWeight;

            // Only a parsed, non-zero weight on a part from a listed folder gets here.
            // weightFolderFullIDs is assigned in Add, so this works only after an Add, which is
            // also the only way AggregateDatas becomes non-empty.
            return true;
		}

		/// <summary>
		/// 数量の情報を取得します: the quantity row of a last-level item. When every part of the
		/// item has a numeric length (routes), the quantity is their total length in m, otherwise
		/// the number of parts. The note column gives the weight when every part has a unit weight
		/// (unit weight by the metre for lengths, by the piece otherwise), else the thickness, else
		/// the note. Under a group key the item's value names the row, otherwise it is the item.
		/// </summary>
		/// <param name="isGroupKey">上位の出力項目が GroupKey か</param>
		/// <param name="level">集約情報を作成する階層レベルです。</param>
		private List<AggregateOutputRow> GetOutputSize(bool isGroupKey, int level)
		{
			// An item with no recorded parts yields null, and the caller then adds no row for it.
			if (AggregateDatas.Count == 0)
				return null;

			// byLength starts true and is cleared by the first part whose length does not parse,
			// so one part without a length switches the whole item to a piece count.
			bool byLength = true;
			double totalLength = 0;
			foreach (AggregateData aggregateData in AggregateDatas) {
				double length;
				if (!double.TryParse(aggregateData.GetData(AggregateData.Key_Length), out length)) {
					byLength = false;
					break;
				}
				totalLength += length;
			}
			// Lengths are summed in mm and divided by 1000, so parts of 1500, 2000 and 500 give a
			// quantity of 4 m. If any length fails to parse, three parts give 3.
			double quantity = byLength ? totalLength / 1000.0 : AggregateDatas.Count;

			double weight = 0;
			bool hasWeight = true;
			// The loop stops at the first part without a usable unit weight, so later parts are
			// not checked and do not set the out-of-setting flag.
			foreach (AggregateData aggregateData in AggregateDatas) {
				double unitWeight = 0;
				if (!TryGetUnitWeight(aggregateData, ref unitWeight)) {
					hasWeight = false;
					break;
				}
				double length;
				// By length, each part adds its unit weight times its length in m, so a unit
				// weight of 2 with lengths 1500, 2000 and 500 gives 3 + 4 + 1 = 8. Otherwise each
				// part adds its unit weight once.
				weight += byLength && double.TryParse(aggregateData.GetData(AggregateData.Key_Length), out length) ? unitWeight * length / 1000.0 : unitWeight;
			}

			string unit = byLength ? "m" : "個";
			// Under a group key, the item value moves to the second constructor argument and the
			// third is left null. Otherwise the value fills the third argument and can carry the
			// length format.
			string value = isGroupKey ? null : ItemValue;
			AggregateOutputRow row = new AggregateOutputRow(level, isGroupKey ? ItemValue : null, value, quantity.ToString(), unit, null);
			if (!isGroupKey && !string.IsNullOrEmpty(ItemValueFormat))
				row.Col1_TypeFormat = ItemValueFormat;
			// The thickness comes from the first recorded part only, and it is used only when no
			// weight was found.
			string thickness = AggregateDatas[0].GetData(AggregateData.Key_Thickness);
			// The note column takes the first that applies: total weight, then thickness, then the
			// item note. With none of them it stays unset.
			if (hasWeight) {
				row.Col4_Note = weight.ToString();
				row.Col4_Type = "KG";
				row.Col4_ValueType = typeof(double);
			} else if (!string.IsNullOrEmpty(thickness)) {
				row.Col4_Note = thickness;
				row.Col4_Type = "T";
				row.Col4_ValueType = typeof(double);
			} else if (!string.IsNullOrEmpty(Note)) {
				row.Col4_Note = Note;
				row.Col4_ValueType = typeof(string);
			}
			return new List<AggregateOutputRow> { row };
		}

		/// <summary>
		/// 集約項目へ出力する情報を取得します。
		/// </summary>
        /// <param name="level">集約情報を作成する階層レベルです。</param>
		internal List<AggregateOutputRow> GetOutputData(int level)
		{
			// 戻り値の初期化
			List<AggregateOutputRow> outputRows = null;

            // 集約項目の情報を取得
            if (Count <= 0)
            {
                // 子出力項目がない場合は数量の情報を取得
                AggregateOutput grandParent = Parent.Parent;
                // An item directly under the root output has no grandparent and yields null.
                // isGroupKey is true only when the output two levels up has the literal key
                // "GroupKey".
                if (grandParent != null)
                    outputRows = GetOutputSize(grandParent.Key == "GroupKey", level);
            }
            else
            {
                // Child outputs are visited in creation order. Each receives the same level, and
                // its own items are emitted at level + 1.
                foreach (AggregateOutput child in this)
                {
                    // Children that return null or no rows are skipped, so a branch with no data
                    // adds no header.
                    List<AggregateOutputRow> workRows = child.GetOutputData(level);
                    if (workRows != null && workRows.Count > 0)
                    {
                        if (outputRows == null)
                        {
                            outputRows = new List<AggregateOutputRow>();
                            // The header row for this item is created lazily when the first child
                            // produces rows, and it carries the item value at this level.
                            outputRows.Add(new AggregateOutputRow(level, this.ItemValue, null, null, null, null));
                        }

                        // 名称が設定されていて、子集約情報に情報行がない場合、その集約項目は出力しないので階層を一つ戻す
                        if (0 < outputRows.Count
                           && outputRows[outputRows.Count - 1].Col1_Type == null
                           && Parent.Key != "GroupKey"
                           && workRows[0].Col0_Name == null
                        )
                        {
                            // When the last row has no Col1_Type, the parent key is not "GroupKey"
                            // and the child's first row has no Col0_Name, the two rows are merged.
                            // The last row takes the child's values and a level one below the
                            // child's, and the child's first row is dropped.
                            int workLevel = workRows[0].Level - 1;
                            outputRows[outputRows.Count - 1].Level = workLevel;
                            outputRows[outputRows.Count - 1].Col1_Type = workRows[0].Col1_Type;
                            outputRows[outputRows.Count - 1].Col1_TypeFormat = workRows[0].Col1_TypeFormat;
                            outputRows[outputRows.Count - 1].Col2_Value = workRows[0].Col2_Value;
                            outputRows[outputRows.Count - 1].Col3_Unit = workRows[0].Col3_Unit;
                            outputRows[outputRows.Count - 1].Col4_Note = workRows[0].Col4_Note;
                            outputRows[outputRows.Count - 1].Col4_Type = workRows[0].Col4_Type;
                            outputRows[outputRows.Count - 1].Col4_ValueType = workRows[0].Col4_ValueType;
                            // Only the merged first row is removed. Any remaining child rows
                            // follow unchanged.
                            workRows.RemoveAt(0);
                        }

                        if (workRows.Count > 0)
                            outputRows.AddRange(workRows);
                    }
                }
            }
            // Returns null when no child produced rows. For a last-level item it returns the
            // single quantity row, or null.
            return outputRows;
		}

		/// <summary>
		/// 集約項目へ辞書を用いて認識しやすい形で部材を追加します。
		/// </summary>
		/// <param name="arg">集約情報の作成条件です。</param>
		/// <param name="data">集約ファイルの集約データです。</param>
		/// <param name="aggregateData">集約対象の集約データです。</param>
		internal void Add(AggregateOutputArg arg, AggregateFileData data, AggregateData aggregateData)
		{
			// These are copied on every call. TryGetUnitWeight reads weightFolderFullIDs later,
			// during output.
			aggregateFile = arg.AggregateFile;
			weightFolderFullIDs = arg.WeightFolderFullIDs;

			// 集約データを作成
			AggregateDatas.Add(aggregateData);

			// 子出力項目へ格納
			for (int i = 0; i < data.Count; i++) {
				AggregateFileData AggregateFileData = data[i];
				// The key prefixes the position in the file data, as in "0001_" + name, so nodes
				// with equal names at different positions get separate child outputs.
				string workKey = i.ToString("0000") + "_" + AggregateFileData.Name;

				AggregateOutput output;
				if (dictionary.ContainsKey(workKey)) {
					output = dictionary[workKey];
				} else {
					output = new AggregateOutput();
					output.Arg = this.Arg;
					// A child output's Parent is the output that owns this item, not the item
					// itself, so Parent chains link outputs only. GetOutputData reads
					// Parent.Parent to find the output two levels up.
					output.Parent = this.Parent;
					output.Key = AggregateFileData.Key;
					output.Name = AggregateFileData.Name;
					dictionary.Add(workKey, output);
					this.Add(output);
				}

				// A file data node with no children marks the last level. There, the output adds
				// the part note to the item key and the item becomes a quantity row.
				bool isLeafData = (AggregateFileData.Count == 0);
				output.Add(arg, AggregateFileData, aggregateData, isLeafData);
			}
		}

        /// <summary>
        /// 指定の集約項目を削除します。
        /// </summary>
        /// <param name="output">削除対象の集約項目です。</param>
        internal void RemoveAt(AggregateOutput output)
        {
            // The search compares by reference, and only the first matching child output is
            // removed from the list.
            for (int i = 0; i < this.Count; i++) {
                if (this[i] == output) {
                    // 辞書から削除
                    this.dictionary.Remove(output.Key);
                    // リストから削除
                    this.RemoveAt(i);
                    break;
                }
            }
        }
        
    }
	/// <summary>
	/// 集約項目に出力するデータを保持するクラス
	/// </summary>
	public class AggregateOutput
	{
		#region プロパティ

		/// <summary>
		/// 配管集約項目を取得します。
		/// </summary>
		public static string[] PipeMaterials
		{
			// Rebuilt on every read from two part trees, with the first tree's names before the
			// second's. Each name is mapped through the aggregate material value list.
			get
			{
				// 従来のファイルで使用されている集約項目で且つ変換テーブルに存在していない場合の互換処理
				// データセットの配管で定義されていない配管材が、変換テーブル上にないので、定義を取得する。
				string pipeFolderID = "PartssubsetPipe";
				SpotPartsTree pipeTree = Application.SpotPartsTreeSystem.FindTreeByCmdIDAll(pipeFolderID);
				List<string> pipeItemList = new List<string>();
				for (int i = 0; i < pipeTree.Count; i++) {
					pipeItemList.Add(pipeTree[i].Name);
				}
				string pipeFolderIDSaya = "PartssubsetPipeSaya";
				SpotPartsTree pipeTreeSaya = Application.SpotPartsTreeSystem.FindTreeByCmdIDAll(pipeFolderIDSaya);
				for (int i = 0; i < pipeTreeSaya.Count; i++) {
					pipeItemList.Add(pipeTreeSaya[i].Name);
				}

				List<string> workList = new List<string>();
				string keyValue = AggregateFile.AggregateMaterial;
				ValueList valueList = Application.ValueLists[keyValue];
				foreach (string workName in pipeItemList) {
					string workValue = valueList.get_ValueOfName(workName);
					// A name with no mapped value is kept as it is, so every tree entry yields
					// exactly one material.
					if (string.IsNullOrEmpty(workValue))
                        workValue = workName;
					workList.Add(workValue);
				}
				return workList.ToArray();
			}
		}

        /// <summary>
        /// ダクト集約項目を取得します。
        /// </summary>
        public static string[] DuctMaterials
        {
            get
            {
                // A new array is created on every read, so a caller can change it without
                // affecting other callers.
                string[] ductMaterials = {"円形ダクト", "スパイラルダクト", "換気用配管", "ダンボールダクト"};
                return ductMaterials;
            }
        }

        /// <summary>
        /// 電気集約項目を取得します。
        /// </summary>
        public static string[] ElectricMaterials
		{
			get
			{
				return AggregateFile.ElectricMaterialList;
			}
		}

        /// <summary>
        /// 配管単位を取得します。
        /// </summary>
        public static ValueList PipeUnits
        {
            get
            {
                // Each read builds a new list whose display text and value are the same string.
                // DuctUnits and ElectricUnits build the same three entries.
                ValueList list = new ValueList();

                string workValue0 = "長さ ( mm )";
                list.Add(workValue0, workValue0);
                
                string workValue1 = "長さ ( m )";
                list.Add(workValue1, workValue1);
                
                string workValue2 = "本数 ( 本 )";
                list.Add(workValue2, workValue2);

                return list;
            }
        }

        /// <summary>
        /// ダクト単位を取得します。
        /// </summary>
        public static ValueList DuctUnits
        {
            get
            {
                ValueList list = new ValueList();
                string workValue0 = "長さ ( mm )";
                list.Add(workValue0, workValue0);

                string workValue1 = "長さ ( m )";
                list.Add(workValue1, workValue1);

                string workValue2 = "本数 ( 本 )";
                list.Add(workValue2, workValue2);

                return list;
            }
        }

        /// <summary>
        /// 電気単位を取得します。
        /// </summary>
        public static ValueList ElectricUnits
        {
            get
            {
                ValueList list = new ValueList();

                string workValue0 = "長さ ( mm )";
                list.Add(workValue0, workValue0);

                string workValue1 = "長さ ( m )";
                list.Add(workValue1, workValue1);

                string workValue2 = "本数 ( 本 )";
                list.Add(workValue2, workValue2);

                return list;
            }
        }

        /// <summary>
        /// 値の丸め単位を取得します。
        /// </summary>
        public static ValueList ValueRounds
        {
            get
            {
                return AggregateFile.ValueRoundList;
            }
        }

		#endregion

		#region フィールド

		/// <summary>
		/// 集約項目一覧です。
		/// </summary>
		private List<AggregateOutputItem> itemList;

		/// <summary>
		/// 集約項目を登録する辞書です。
		/// </summary>
		private Dictionary<string, AggregateOutputItem> dictionary;

		/// <summary>
		/// 階層キーです。
		/// </summary>
		public string Key;

		/// <summary>
		/// 階層名です。
		/// </summary>
		public string Name;

		/// <summary>
		/// 集約情報の作成条件です。
		/// </summary>
		public AggregateArg Arg;

		/// <summary>
		/// 親出力項目です。
		/// </summary>
		public AggregateOutput Parent;

		#endregion

		#region コンストラクタ

		/// <summary>
		/// 出力項目を作成します。
		/// </summary>
		public AggregateOutput()
		{
			// itemList holds the items in display order, while the dictionary finds an item by its
			// composite value key. Both are filled together by the private Add.
			itemList = new List<AggregateOutputItem>();
			dictionary = new Dictionary<string, AggregateOutputItem>();
		}

		#endregion

		#region メソッド

		/// <summary>
		/// 集約項目へ出力する情報を取得します。
		/// </summary>
		/// <param name="arg">集約情報の作成条件です。</param>
		/// <param name="aggregateData">集約対象の集約データです。</param>
		/// <param name="index">表示順です。</param>
		public void Add(AggregateOutputArg arg, AggregateData aggregateData, int index)
		{
			// 部材のグループキーを取得
			string workKey = aggregateData.GetData(AggregateData.Key_GroupKey);

			// グループキーが存在しない場合、順序情報のデータが存在していない為、順序情報作成時にエラーとなった箇所
			if (String.IsNullOrEmpty(workKey))
				return;

            // グループキーからグループキーへ含まれる紐付け部材のグループキーを除去
            string[] workKeys = workKey.Split('.');
            // Only the text before the first valvavan is kept, which drops the group keys of linked
            // parts.
            workKey = workKeys[0];

			// 集約ファイルの分類を取得
			AggregateFileBunrui bunrui = arg.AggregateFile[0];

			// グループキーの件数分繰り返し
			int count = bunrui.Bunrui.GroupCount;
			// Only the first classification group whose key matches is used, because of the break
			// after storing.
			for (int i = 0; i < count; i++) {
				AggregateInfosGroup group = bunrui.Bunrui.get_Group(i);

				// 集約データのグループキーと一致する場合
				if (workKey == group.Key) {

					#region 電気部材を配管ダクトに改変

					// A "PipeOrDuct" part with no purpose gets a default unset pipe or duct
					// purpose written back into its data, including the purpose order that
					// GetIndex later reads.
					if (aggregateData.GetData(AggregateData.Key_BunruiKey) == "PipeOrDuct") {
						// 電気部材で且つ用途未設定の場合、配管、ダクトの所属を判定。
						string workPipePurpose = aggregateData.GetData(AggregateData.Key_PurposeKey);
						if (string.IsNullOrEmpty(workPipePurpose)) {
							if (aggregateData.IsPipe) {
								workPipePurpose = "その他の配管|未設定の配管";
								aggregateData.SetData(AggregateData.Key_SystemPurpose, "未設定の配管");
								aggregateData.SetData(AggregateData.Key_Purpose, "未設定の配管");
								aggregateData.SetData(AggregateData.Key_PurposeKey, workPipePurpose);
								// 電気部材で用途未設定の場合の用途順インデックスを設定(用途未設定)
								int purposeOrder = Application.PurposeList.GetOrderIndex("その他の配管", "未設定の配管");
								aggregateData.SetData(AggregateData.Key_PurposeOrder, purposeOrder.ToString());
							} else {
								workPipePurpose = "その他のダクト|未設定のダクト";
								aggregateData.SetData(AggregateData.Key_SystemPurpose, "未設定のダクト");
								aggregateData.SetData(AggregateData.Key_Purpose, "未設定のダクト");
								aggregateData.SetData(AggregateData.Key_PurposeKey, workPipePurpose);
								// 電気部材で用途未設定の場合の用途順インデックスを設定(用途未設定)
								int purposeOrder = Application.PurposeList.GetOrderIndex("その他のダクト", "未設定のダクト");
								aggregateData.SetData(AggregateData.Key_PurposeOrder, purposeOrder.ToString());
							}
						}
						// 分類の用途に含まれない場合はスキップ
						bool isPipe = bunrui.Purpose.Contains(workPipePurpose);
						// A part whose purpose is not in this classification's purpose list is
						// dropped entirely and adds nothing to the tree.
						if (!isPipe) {
							return;
						}
					}

					#endregion

					// 分類の集約データを集約項目へ格納
					AggregateOutputItem item;
					// The item key joins the caller's index and the classification title, as in
					// "0003_" + title, so the same title at another index forms a separate item.
					string workData = index.ToString("0000") + "_" + bunrui.Title;
					if (dictionary.ContainsKey(workData)) {
						item = dictionary[workData];
					} else {
						item = new AggregateOutputItem();
						item.Arg = this.Arg;
						item.Parent = this;
						item.ItemValue = bunrui.Title;
						item.OrderIndex = index;
                        // The output marks itself as the group key level whenever it creates a
                        // classification item.
                        this.Key = AggregateData.Key_GroupKey;
                        this.Name = "分類";
						Add(workData, item);
					}

					// The part then descends into the classification's file data, which defines
					// the next levels.
					item.Add(arg, bunrui.Data, aggregateData);
					break;
				}
			}
		}

		/// <summary>
		/// 集約項目へ出力する情報を取得します。
		/// </summary>
		/// <param name="arg">集約情報の作成条件です。</param>
		/// <param name="data">集約ファイルです。</param>
		/// <param name="aggregateData">集約対象の集約データです。</param>
		/// <param name="isLastTreeData">集約ファイルの集約データの末端であるかどうかの値です。</param>
		internal void Add(AggregateOutputArg arg, AggregateFileData data, AggregateData aggregateData, bool isLastTreeData)
		{
			// 集約データの集約項目に格納されている値を取得
			string workItemValue = aggregateData.GetData(this.Key);

            // 集約項目に存在しない項目の場合、データにnullを格納
		    if (workItemValue == null) {
                // A part with no value for this key is grouped under the "nullptr" marker.
                // CheckOutputData later lifts the children of such items or blanks the value.
                workItemValue = "nullptr";
		    }

            string workValue = workItemValue;

            // 集約項目がサイズの場合は厚みを追加した値をキーとする
		    if (this.Key == AggregateData.Key_Size) {
                string workThickness = aggregateData.GetData(AggregateData.Key_Thickness);
		        if (!string.IsNullOrEmpty(workThickness)) {
		            workValue = workItemValue + "|" + workThickness;
		        }
		    }

            // 備考欄の内容をキーに格納
			string workNote = "";
			// The note joins the key only at the last level, so parts that differ only in their
			// note become separate quantity rows.
			if (isLastTreeData) {
				workNote = aggregateData.GetData(AggregateData.Key_Note);
				if (!string.IsNullOrEmpty(workNote)) {
					workValue = workValue + "|" + workNote;
				}
			}
            if (string.IsNullOrEmpty(workNote))
                workNote = "";

            AggregateOutputItem item;
			// The dictionary key is the composite value, while ItemValue keeps only the raw value.
			if (dictionary.ContainsKey(workValue)) {
				item = dictionary[workValue];
			} else {
				item = new AggregateOutputItem();
				item.Arg = this.Arg;
				item.Parent = this;
                // The display order is taken from the part that creates the item, and later parts
                // merged into the item do not change it.
                item.OrderIndex = GetIndex(arg, aggregateData, this.Key);
                item.ItemValue = workItemValue;
				item.Note = workNote;
				// 集約項目が距離で数値の場合、出力時は距離書式とする
                double len = 0;
				// A length value that parses as a number is marked for output in length format.
				if (this.Key == AggregateData.Key_Length && !string.IsNullOrEmpty(workItemValue) && double.TryParse(workItemValue, out len)) {
					item.ItemValueFormat = "#L";
				}
				item.ValueRound = data.ValueRound;
				Add(workValue, item);
			}

			// 子出力項目へ格納
			item.Add(arg, data, aggregateData);
		}

		/// <summary>
		/// 指定のキーで指定の集約項目をオブジェクトに追加します。
		/// </summary>
		/// <param name="key">登録対象の辞書型のキーです。</param>
		/// <param name="item">登録対象の集約項目です。</param>
		private void Add(string key, AggregateOutputItem item)
		{
			// Dictionary.Add throws on a duplicate key, so both callers check ContainsKey before
			// creating an item.
			dictionary.Add(key, item);
			// Insertion sort: the item goes before the first existing item that should follow it,
			// which keeps itemList ordered.
			for (int i = 0; i < itemList.Count; i++) {
				// 集約項目の値と比較
				int workResult = 0;
                string targetKey1 = itemList[i].ItemValue;
                string targetKey2 = item.ItemValue;

                // カスタムプロパティとゾーン情報は値を比較せず表示順のみで並べる
                if (!this.Key.StartsWith(AggregateData.Key_CustomProperty) && !this.Key.StartsWith(AggregateData.Key_ZoneProperty))
                {
                    // Sizes compare as lists of numbers, and other keys compare their leading
                    // numeric part first. Custom property and zone keys keep a result of 0.
                    if (this.Key == AggregateData.Key_Size || this.Key == AggregateData.Key_DuctSize)
                    {
                        // サイズはそのまま文字列ではなく数字として文字列比較
                        workResult = ValueCompare2(targetKey1, targetKey2);
                    }
                    else
                    {
                        // 集約項目の値と比較
                        workResult = ValueCompare(targetKey1, targetKey2);
                    }
                }

				// 表示順を加味して挿入位置
				if (itemList[i].OrderIndex > item.OrderIndex || (itemList[i].OrderIndex == item.OrderIndex && 0 <= workResult)) {
					itemList.Insert(i, item);
					return;
				}
			}
			// The item is appended when it sorts after every existing item, and also when the list
			// is empty.
			itemList.Add(item);
		}

		/// <summary>
		/// 指定の集約データを表示順序に用いる順位を取得します。
		/// </summary>
		/// <param name="arg">集約情報の作成条件です。</param>
		/// <param name="aggregateData">集約データです。</param>
		/// <param name="key">データの項目キーです。</param>
		private int GetIndex(AggregateOutputArg arg, AggregateData aggregateData, string key)
		{
			// 戻り値の初期化
			int workIndex = 0;

			if (key == AggregateData.Key_Item
				|| key == AggregateData.Key_Construction
				|| key == AggregateData.Key_Group1
				|| key == AggregateData.Key_Group2
				|| key == AggregateData.Key_Group3) {

                // The group order is scaled by 1000 so that pipe materials can be added within one
                // group. Group order 2 with material index 5 gives 3000 + 5 = 3005.
                workIndex = (arg.AggregateInfos.GetOrderIndex(aggregateData.GetData(AggregateData.Key_GroupKey)) + 1) * 1000;

                // 配管の場合は配管材の順序を加える
                string workGroupKey = aggregateData.GetData(AggregateData.Key_GroupKey);
                // Only pipe group keys add a material offset. A material that is not found adds
                // nothing.
                if (workGroupKey == "Pipe" || workGroupKey == "FlexiblePipe") {
                    string workMaterial = aggregateData.GetData(AggregateData.Key_PipeMaterial);
                    for (int index = 0; index < arg.PipeMaterials.Length; index++) {
                        if (workMaterial == arg.PipeMaterials[index]) {
                            workIndex += index;
                            break;
                        }
                    }
                }
			} else if (key == AggregateData.Key_Floor) {

				workIndex = arg.FloorHeightSetting.GetOrderIndex(aggregateData.GetData(AggregateData.Key_Floor));

			} else if (key == AggregateData.Key_Purpose || key == AggregateData.Key_SystemPurpose) {

				#region 用途分類

                // Uses the purpose order stored on the part, which Add fills in for parts whose
                // pipe or duct purpose was unset.
                workIndex = StringConvert.ToInt32(aggregateData.GetData(AggregateData.Key_PurposeOrder));
                #endregion
            } else if (key == AggregateData.Key_AssortGroup) {

                workIndex = aggregateData.GetAssortSortIndex();

            } else if (key == AggregateData.Key_ItemCategory) {
                #region 電気材質分類

                // 材質カテゴリ
                string electricMaterialCategoryTag = aggregateData.GetData(AggregateData.Key_ElectricMaterial);

                // 配線材質分類の一覧
                string[] electricItemCategoryTags = arg.ElectricMaterials;

                // 分類を探してヒットしたらそのインデックスとする
                for (int index = 0; index < electricItemCategoryTags.Length; index++) {
                    // A material category that is not in the list keeps index 0, which sorts it
                    // with the first category.
                    string workItemCategoryTag = electricItemCategoryTags[index];
                    if (electricMaterialCategoryTag == workItemCategoryTag) {
                        workIndex = index;
                        break;
                    }
                }
                #endregion
            } else if (key.StartsWith(AggregateData.Key_CustomProperty)) {
                #region カスタムプロパティ
                // カスタムプロパティ名を取得
                string workPropName = key.Substring(AggregateData.Key_CustomProperty.Length);

                // 集約データから取得できる カスタムプロパティの値
                string workPropValue = aggregateData.GetData(key);

                AggregateCustomPropertySortNumberList workOrderList = arg.AggregateCustomPropertySortNumberList;
                // The custom property name is the key after the prefix, and the sort number list
                // ranks the part's value for that property.
                workIndex = workOrderList.GetIndex(workPropName, workPropValue);

#endregion
            } else if (key.StartsWith(AggregateData.Key_ZoneProperty)) {
                #region ゾーン情報

                // ゾーンプロパティ名を取得
                string workPropName = key.Substring(AggregateData.Key_ZoneProperty.Length);

                // 指定ゾーンが分類設定しているゾーン一覧に含まれている場合のみ
                if (arg.AggregateZoneSetting.Contains(workPropName)) {

                    // A zone property not in the zone setting keeps index 0.
                    ZoneCategory workCategory = arg.AggregateZoneSetting[workPropName];

                    // 集約データから取得できる ゾーンの値
                    string workPropValue = aggregateData.GetData(key);

                    // この集約度数の部材の見た目上のゾーン名が外部の場合はリスト最後尾とする
                    if (workPropValue == StringConvert.AddOutsideZoneName(workCategory.ToString(), null)) {
                        // The outside-zone name sorts after every listed zone, and after twice the
                        // zone count for room categories. With 4 zones, a room category places it
                        // at 8.
                        workIndex = workCategory.Count;
                        // 壁系ゾーン場合
                        if (ZoneCategory.IsRoomCategoryName(workPropName)) {
                            workIndex += workCategory.Count;
                        }
                    } else {
                        // 指定の順序で並んでいる場合は順序番号を返す
                        workIndex = workCategory.IndexOf(workPropValue);

                        // 部材のゾーン名が天井裏をつけている場合の対応
                        if (workIndex == -1 && ZoneCategory.IsRoomCategoryName(workPropName) && workPropValue != null && workPropValue.EndsWith("(天井裏)")) {
                            int ceilingLength = "(天井裏)".Length;
                            // For a room value ending in the ceiling suffix, the suffix is removed
                            // and the base name is looked up. If the base is at index 1 of 4
                            // zones, the order is 5, after every plain zone.
                            workIndex = workCategory.IndexOf(workPropValue.Remove(workPropValue.Length - ceilingLength));
                            if (workIndex != -1) {
                                workIndex += workCategory.Count;
                            }
                        }
                    }
                }
                #endregion
            } else if (key == AggregateData.Key_BoardName) {
                // This pattern repeats for the next list keys. A value not found in the list takes
                // the list length, which places it after every listed value.
                int workIndex1 = Array.IndexOf(arg.BoardNameList, aggregateData.GetData(key));

                workIndex = (workIndex1 >= 0) ? workIndex1 : arg.BoardNameList.Length;

            } else if (key == AggregateData.Key_PartsCode) {
                int workIndex1 = Array.IndexOf(arg.PartsCodeList, aggregateData.GetData(key));

                workIndex = (workIndex1 >= 0) ? workIndex1 : arg.PartsCodeList.Length;

            } else if (key == AggregateData.Key_CircuitNumber) {
                int workIndex1 = Array.IndexOf(arg.CircuitNumberList, aggregateData.GetData(key));

                workIndex = (workIndex1 >= 0) ? workIndex1 : arg.CircuitNumberList.Length;

            } else if (key == AggregateData.Key_BlinkPartition) {
                int workIndex1 = Array.IndexOf(arg.BlinkPartitionList, aggregateData.GetData(key));

                workIndex = (workIndex1 >= 0) ? workIndex1 : arg.BlinkPartitionList.Length;

            } else if (key == AggregateData.Key_ArticleMark) {
                int workIndex1 = Array.IndexOf(arg.ArticleMarkList, aggregateData.GetData(key));

                workIndex = (workIndex1 >= 0) ? workIndex1 : arg.ArticleMarkList.Length;

            }  else if (key == AggregateData.Key_LengthCategorize) {

                string[] workDistanceList = { "平面", "断面", "余長" };

                // A value not in the three categories gets -1 and sorts before them.
                workIndex = Array.IndexOf(workDistanceList, aggregateData.GetData(key));

            } else if (key == AggregateData.Key_ConstructDivision) {

                List<ConstructDivisionInfo> workList = arg.ConstructDivisionSetting.GetInfoList();

                string workRange = aggregateData.GetData(key);
                // The index is the position of the matching named range. A range that is not found
                // keeps 0.
                for (int i = 0; i < workList.Count; i++) {
                    if (workRange == workList[i].Name) {
                        workIndex = i;
                        break;
                    }
                }

			} else if (key == AggregateData.Key_WiringMaterial) {

                #region 配線種類

                List<WiringMaterialInfo> wiringList = arg.ArticleMarkSetting.MaterialCandidate.MaterialInfos;

                string workRange = aggregateData.GetData(key);
                int i = 0;
                for (; i < wiringList.Count; i++) {
                    if (workRange == wiringList[i].MaterialName) {
                        workIndex = i;
                        break;
                    }
                }
                // A material not found among the candidates is ranked after all of them by its
                // running position across the article mark groups. With 3 candidates, the second
                // mark of the first group gives 4.
                if (i == wiringList.Count) {
                    // 記号設定のユーザ指定があった場合
                    workIndex = workIndex + wiringList.Count;
                    foreach (ArticleMarkGroup group in arg.ArticleMarkSetting.GetGroupList()) {
                        List<ArticleMarkInfo> markList = arg.ArticleMarkSetting.GetInfoList(group.ID);
                        foreach (ArticleMarkInfo info in markList) {
                            if (info.Name == workRange) {
                                // The first mark whose name matches returns at once. If none
                                // matches, the index ends as the candidate count plus the total
                                // number of marks.
                                return workIndex;
                            }
                            workIndex++;
                        }
                    }
                }

                #endregion
            }

			return workIndex;
		}

		/// <summary>
		/// 文字列を、文字単位で拾い、数字部分を数値として比較します。
		/// </summary>
		/// <param name="val1">比較する値です。</param>
		/// <param name="val2">比較する値です。</param>
		private int ValueCompare(string val1, string val2)
		{
			// どちらかが空の場合、空である方を大きいとする
			if (string.IsNullOrEmpty(val1)) {
				// An empty or null value sorts after any non-empty one, and two empty values are
				// equal.
				return string.IsNullOrEmpty(val2) ? 0 : 1;
			} else if (string.IsNullOrEmpty(val2)) {
				return -1;
			}

			string result1, result2;

			// 数値比較
			const string numChars = "0123456789.";

            // num部分の初期化
		    result1 = result2 = string.Empty;
			int index1 = 0;
			// Collects the leading run of digits and dots. For "10A" the run is "10", and for
			// "A10" it is empty.
			for (; index1 < val1.Length; index1++) {
				string str = val1.Substring(index1, 1);
				int workIndex = numChars.IndexOf(str);
				// num文字ではなかった場合
				if (0 > workIndex) {
					break;
				}
				result1 += str;
		    }

            int index2 = 0;
            for (; index2 < val2.Length; index2++) {
                string str = val2.Substring(index2, 1);
				int workIndex = numChars.IndexOf(str);
				// num文字ではなかった場合
				if (0 > workIndex) {
					break;
				}
				result2 += str;
            }

            // いずれもが数値だった場合
			double number1, number2;
			// A numeric comparison is used only when both runs parse and the numbers differ, so
			// "8A" sorts before "10A". Equal or unparsable numbers fall back to String.Compare on
			// the whole strings.
			if (0 < result1.Length && 0 < result2.Length && double.TryParse(result1, out number1) && double.TryParse(result2, out number2)) {
				if (number1 > number2) {
					return 1;
				} else if (number1 < number2) {
					return -1;
				}
			}

			// 数値でない場合は文字列比較
			return String.Compare(val1, val2);
		}

		private int ValueCompare2(string val1, string val2)
		{
			// どちらかが空の場合、空である方を大きいとする
			if (string.IsNullOrEmpty(val1)) {
				return string.IsNullOrEmpty(val2) ? 0 : 1;
			} else if (string.IsNullOrEmpty(val2)) {
				return -1;
			}

			// Commas are removed and the numbers are extracted from each size. A size whose parse
			// does not start with a number gives an empty array, which falls through to string
			// comparison.
			double[] t1 = this.SizeTextToDoubleArray(val1);
			double[] t2 = this.SizeTextToDoubleArray(val2);
			int len = System.Math.Min(t1.Length, t2.Length);

			// The first number that differs decides, so "100x50" sorts before "100x75".
			for (int i = 0; i < len; ++i) {
				// リストの中の項目が異なる
				if (t1[i] != t2[i]) 
					return t1[i].CompareTo(t2[i]);
			}

			// 共通部分が存在している
			if (0 != len) {
				int t2Len = t2.Length;
				int t1Len = t1.Length;

				// 共通部分より長い方が、大きい
				if (t1Len != t2Len) {
					// When the shared numbers are equal, the size with more numbers sorts later,
					// so "100" comes before "100x50".
					return t1Len.CompareTo(t2Len);
				}
			}

			// 文字列として比較
			return string.Compare(val1, val2);
		}

		private double[] SizeTextToDoubleArray(string sizeText)
		{
			sizeText = sizeText.Replace(",","");
			var values = StringConvert.DivideStringToDecimal(sizeText);
			// The numbers are returned only when the first element parsed is a double. Any
			// non-double elements are dropped by OfType.
			if (values.Count > 0 && values[0].GetType() == typeof(double)) {
				return values.OfType<double>().ToArray();
			}
			return new double[0];
		}

        /// <summary>
        /// 集約に情報がない集約項目を削除します。
        /// </summary>
        /// <param name="index">削除対象の集約項目です。</param>
        /// <param name="itemParent">削除対象の集約項目の親集約項目です。</param>
        private void CheckOutputData(int index, AggregateOutputItem itemParent)
        {
            // 子集約項目を確認
            for (int i = this.itemList.Count - 1; i >= 0; i--) {
                AggregateOutputItem item = this.itemList[i];
                for (int j = item.Count - 1; j >= 0; j--) {
                    // Children are processed first, from last to first, so nested "nullptr" items
                    // are resolved before their parents are checked.
                    item[j].CheckOutputData(i, item);
                }
            }

            // 子集約項目を確認
            for (int i = this.itemList.Count - 1; i >= 0; i--) {
                AggregateOutputItem item = this.itemList[i];
                // A "nullptr" item with children is replaced in place by the items of its child
                // outputs, which moves that subtree one level up.
                if (item.ItemValue == "nullptr") {
                    // 子出力項目があるか
                    if (item.Count > 0) {
                        // itemList から削除
                        this.itemList.RemoveAt(i);
                        bool isStep = false;
                        for (int j = item.Count - 1; j >= 0; j--) {
                            AggregateOutput output = item[j];
                            // 子集約項目を繰り上げ
                            for (int k = output.itemList.Count - 1; k >= 0; k--) {
                                // 集約項目リストに追加
                                if (i < this.itemList.Count) {
                                    // The moved items are inserted at the removed item's position,
                                    // walking backward so that their original order is kept. They
                                    // are appended only when that position is past the end of the
                                    // list.
                                    this.itemList.Insert(i, output.itemList[k]);
                                } else {
                                    // 末尾に追加
                                    this.itemList.Add(output.itemList[k]);
                                }

                                isStep = true;
                            }
                        }

                        // 子集約項目を移動した後、集約項目リストが空であり、Parentがいる場合、自分自身を削除
                        if (isStep &&this.itemList.Count == 0 && itemParent != null) {
                            itemParent.RemoveAt(this);
                        }
                    } else {
                        // 子出力項目が無い場合は値を空にして残しておく
                        item.ItemValue = "";
                        // A "nullptr" item with no children stays in place with an empty value, so
                        // its quantity row is still produced.
                        continue;
                    }
                }
            }
        }

        /// <summary>
		/// 集約情報を取得します。
		/// </summary>
		public List<AggregateOutputRow> GetOutputData()
        {
            // 集約に情報がない集約項目を削除
            this.CheckOutputData(0, null);

            // CheckOutputData changes the tree, so it must run before the rows are collected, and
            // a second call works on the already-flattened tree.
            return this.GetOutputData(0);
        }
        
		/// <summary>
		/// 集約項目へ出力する情報を取得します。
		/// </summary>
        /// <param name="level">集約情報を作成する階層レベルです。</param>
		internal List<AggregateOutputRow> GetOutputData(int level)
		{
			// 戻り値の初期化
			List<AggregateOutputRow> outputRows = null;
            // 集約項目の情報を取得
            int workLevel;
            // Each item emits its rows one level below this output.
            foreach (AggregateOutputItem item in this.itemList) {
                workLevel = level + 1;
				List<AggregateOutputRow> workRows = item.GetOutputData(workLevel);
				if (workRows != null && workRows.Count > 0) {
					if (outputRows == null) {
						outputRows = new List<AggregateOutputRow>();
					} else if(level == 0) {
						string workString = "";
						// At the top level only, a blank separator row at level 1 goes between the
						// row blocks of consecutive items, and none is added before the first
						// block.
						outputRows.Add(new AggregateOutputRow(1, workString, workString, workString, workString, workString));
					}
					outputRows.AddRange(workRows);					
				}
			}
			// Returns null when no item produced rows, so callers must check for null and not only
			// for an empty list.
			return outputRows;
		}
		#endregion

        ///<summary>
        ///集約項目の数を取得します。
        ///</summary>
        internal int ItemCount()
        {
            int count = this.itemList.Count;
            return count;
        }

    }

    /// <summary>
	/// 集約１項目ごとに数量の計算結果を合算するデータを管理するクラスです。
	/// </summary>
	public class AggregateSumKey : IEquatable<AggregateSumKey>
	{
		/// <summary>
		/// 単位です。
		/// </summary>
		public string Unit;

		/// <summary>
		/// サブキーです。
		/// </summary>
		private Dictionary<string, string> subkeys;

		/// <summary>
		/// 初期化処理です。
		/// </summary>
		public AggregateSumKey()
		{
			// An empty unit and no sub-keys is the starting state. Two new keys are equal and hash
			// the same.
			this.Unit = "";
			this.subkeys = new Dictionary<string, string>();
		}

		/// <summary>
		/// サブキーを取得します。
		/// </summary>
		public Dictionary<string, string> SubKeys
		{
			get
			{
				return this.subkeys;
			}
		}

		/// <summary>
		/// 指定したオブジェクトと等しいかどうか判定を行います。
		/// </summary>
		/// <param name="other">比較対象です。</param>
		/// <returns>判定結果です。</returns>
		public virtual bool Equals(AggregateSumKey other)
		{
			// This resolves to the static AggregateSumKey overload below, not to object.Equals.
			return Equals(this, other);
		}

		/// <summary>
		/// 指定したオブジェクトと等しいかどうか判定を行います。
		/// </summary>
		/// <param name="obj">比較対象です。</param>
		/// <returns>判定結果です。</returns>
		public override bool Equals(object obj)
		{
			// An object of another type becomes null here, and comparing with null gives false.
			return this.Equals(obj as AggregateSumKey);
		}

		/// <summary>
		/// 指定したオブジェクトと等しいかどうか判定を行います。
		/// </summary>
		/// <param name="x">比較対象です。</param>
		/// <param name="y">比較対象です。</param>
		/// <returns>判定結果です。</returns>
		public static bool Equals(AggregateSumKey x, AggregateSumKey y)
		{
			// 判定処理
			if (x == null && y == null) {
				// Two nulls count as equal, and exactly one null as unequal.
				return true;
			} else if (x == null || y == null) {
				return false;
			} else {
				if (x.Unit != y.Unit)
					return false;
				if (x.subkeys.Count != y.subkeys.Count)
					return false;
				// The counts are already equal, so finding every key of x in y with an equal value
				// proves that both sets of sub-keys match.
				foreach (string key in x.subkeys.Keys) {
					if (!y.subkeys.ContainsKey(key)) {
						return false;
					} else {
						if (x.subkeys[key] != y.subkeys[key])
							return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// ハッシュ値を取得します。
		/// </summary>
		/// <returns>ハッシュコードです。</returns>
		public override int GetHashCode()
		{
			return GetHashCode(this);
		}

        /// <summary>
        /// 指定のオブジェクトから取得したハッシュ値を取得します。
        /// </summary>
        /// <param name="obj">対象のオブジェクトです。</param>
        /// <returns>ハッシュコードです。</returns>
        public static int GetHashCode(AggregateSumKey obj)
		{
			// The hash is rebuilt from the current contents on every call, so changing the unit or
			// the sub-keys of a key held in a dictionary changes its hash.
			string key = obj.Unit;
			List<string> keys = new List<string>(obj.subkeys.Keys);
			// 並び順を強制的に一定にする
			keys.Sort();
			foreach (string workKey in keys) {
				// Keys are sorted so that insertion order does not matter. Unit "m" with sub-keys
				// b=2 and a=1 builds "m\na\n1\nb\n2", and equal keys produce equal strings and
				// therefore equal hashes.
				key += "\n" + workKey + "\n" + obj.subkeys[workKey];
			}
			return key.GetHashCode();
		}
	}
}
