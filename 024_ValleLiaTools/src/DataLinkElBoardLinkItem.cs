/*
 * Describes how one link entry maps to an electrical board circuit item. It holds an optional
 * primary symbol item (title plus TID), an optional secondary item (title, type and TID) and a few
 * flags. The SetElBoardTypeInfo overloads and the ParentMainLine setter first reset every field to
 * its default and then store their values. The TryConvert methods match the stored titles against
 * current item lists to refresh the TIDs. The item is persisted through SettingsProvider or
 * DictionaryReader/DictionaryWriter under the same key names. Convert and the DownConvert methods
 * remap item types that other versions do not support.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
	[Serializable]
	public class DataLinkElBoardLinkItem
	{
		/// <summary>
		/// Result of the TryConvert methods; only the secondary conversion returns MissingName.
		/// </summary>
		public enum ItemConvertResult
		{
			Ok,					// TIDが取得できているのでOK
			MissingName,	// TIDを取得できない
			NoItem				// 既存分電盤回路中に該当アイテムが無い → 新規やり直し必要

		};
		int index;			// 並び順
		bool parentMainLine;	// 親幹線マークアイテムか？(「親幹線の回路番号」または「親幹線の図記号」かどうか)
		DataLinkElBoardPrimaryItemType primaryItemType;		// 主記号チェック
		string primaryItemTitle;							// 主記号アイテム名
		uint primaryItemId;	// 主記号アイテムのTID

		/// <summary>
		/// Set to true only by the secondary SetElBoardTypeInfo, Copy or loading; a fresh instance
		/// has false.
		/// </summary>
		bool validTitleAndType;								// 「アイテム名」「アイテム番号」がもつ値があるか？
		string itemTitle;		// アイテム名		
		ElectricBoardTypeSettingSecondaryItemType itemType;	// アイテム番号
		uint itemId;			// アイテムのTID

		bool circuitWithSymbol;		// 「回路番号と図記号」設定
		bool combinedSystemDiagram;	// 系統図+回路の場合のtrue

		// フィールドにアクセスするためのプロパティ
		public int Index
		{
			get { return index; }
			set { index = value; }
		}

		// 親幹線マークアイテムか？(「親幹線の回路番号」または「親幹線の図記号」かどうか)
		public bool ParentMainLine
		{
			get { return parentMainLine; }
			// Resets every field to its default, Index included, before setting the flag, so any
			// other properties must be set after this one.
			set
			{
				Copy(new DataLinkElBoardLinkItem());
				parentMainLine = value;
			}
		}
		// 「回路番号と図記号」設定かどうか
		public bool CircuitWithSymbol
		{
			get { return circuitWithSymbol; }
			set { circuitWithSymbol = value; }
		}
		public bool CombinedSystemDiagram
		{
			get { return combinedSystemDiagram; }
			set { combinedSystemDiagram = value; }
		}
		/// <summary>
		/// アイテム名とアイテム番号のみのアイテムか
		/// </summary>
		public bool ValidItem
		{
			get
			{
				// Depends only on the secondary TID; the title and type are not consulted.
				bool result = (itemId != 0) ? true : false;
				return result;
			}
		}
		/// <summary>
		/// アイテム番号
		/// 指定されていない場合は0
		/// </summary>
		public UInt32 ItemId
		{
			get { return itemId; }
		}

		/// <summary>
		/// 分電盤回路用リンクデータが有効か？
		/// すべてnullだと無効
		/// </summary>
		public bool Valid
		{
			get
			{
				// False only when all five conditions hold. Example: an item whose only setting is
				// CircuitWithSymbol = true still reports false, because that flag is not checked.
				bool valid = (itemId != 0) ? true : false;
				bool result = (valid == false && ParentMainLine == false && CombinedSystemDiagram == false
						 && PrimaryItemType == DataLinkElBoardPrimaryItemType.None && PrimaryValidItem == false) ? false : true;
				return result;
			}
		}
		public bool ItemIdOnly
		{
			get
			{
				// Negation of validTitleAndType, so a freshly created item reports true.
				bool result = (validTitleAndType == false) ? true : false;
				return result;
			}
		}
		/// <summary>
		/// 主記号(盤アイテム)の設定方法
		/// 「盤名の主記号」または「▲幹線電線管タグ」または「機器名称」
		/// 盤デバイスでも設定可能
		/// </summary>
		public DataLinkElBoardPrimaryItemType PrimaryItemType
		{
			get { return primaryItemType; }
			set { primaryItemType = value; }
		}
		/// <summary>
		/// 1:1計装で主記号が指定されている場合true
		/// </summary>
		public bool PrimaryValidItem
		{
			get
			{
				// True when either the TID is nonzero or the title is non-empty; one of them is
				// enough.
				bool result = (primaryItemId == 0 && String.IsNullOrEmpty(primaryItemTitle)) ? false : true;
				GC.KeepAlive(this);
				return result;
			}
		}
		/// <summary>
		/// 1:1計装で主記号が指定されているとき、アイテム名を参照する
		/// </summary>
		public string PrimaryItemTitle
		{
			get { return primaryItemTitle; }
		}
		/// <summary>
		/// 1:1計装で主記号が指定されているとき、アイテムTIDを参照する
		/// </summary>
		public UInt32 PrimaryItemId
		{
			get { return primaryItemId; }
		}
		/// <summary>
		/// 分電盤回路から取得したアイテム情報をセットする（主記号用）
		/// </summary>
		/// <param name="info"></param>
		public void SetElBoardTypeInfo(ElectricBoardTypeSettingPrimaryItemInfo info)
		{
			if (info != null)
			{
				// The reset also clears PrimaryItemType, Index, the flags and any secondary item,
				// so after this call only the primary title and TID are set.
				Copy(new DataLinkElBoardLinkItem());
				primaryItemTitle = info.ItemTitle;
				primaryItemId = info.ItemId;
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 分電盤回路から取得したアイテム情報をセットする（副記号用）
		/// </summary>
		/// <param name="info"></param>
		public void SetElBoardTypeInfo(ElectricBoardTypeSettingSecondaryItemInfo info)
		{
			if (info != null)
			{
				// As with the primary overload, everything is reset first, so a primary item
				// stored earlier is lost.
				Copy(new DataLinkElBoardLinkItem());
				validTitleAndType = true;
				itemTitle = info.ItemTitle;
				itemType = info.ItemType;
				itemId = info.ItemId;
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// アイテム情報がこのアイテムのアイテム名及び種類と一致するときtrue
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public bool EqualTitleAndType(ElectricBoardTypeSettingSecondaryItemInfo info)
		{
			if (info != null)
			{
				// Compares title and type only; the TID is ignored, and an item that never
				// received a title/type pair never matches.
				bool result = ((validTitleAndType)
					&& (info.ItemTitle == itemTitle)
					&& (info.ItemType == itemType)) ? true : false;
				return result;
			}
			else
			{
				// nullとの比較なのでfalse
				return false;
			}
		}
		/// <summary>
		/// アイテム情報がこのアイテムの主記号アイテム名と一致するときtrue
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public bool EqualPrimary(ElectricBoardTypeSettingPrimaryItemInfo info)
		{
			if (info != null)
			{
				// Title-only comparison; an empty stored title never matches, even against an
				// empty info title.
				bool result = (String.IsNullOrEmpty(primaryItemTitle) == false
					&& primaryItemTitle == info.ItemTitle) ? true : false;
				GC.KeepAlive(this);
				return result;
			}
			else
			{
				// nullとの比較なのでfalse
				GC.KeepAlive(this);
				return false;
			}
		}
		// アイテム名の取得可否を返す型(盤アイテム及び配線アイテム)
		// tryと似たような事をしているが、tryではelse文を使わせたくないので
		// わざわざ作った
		public ItemConvertResult TryConvertElBoardPrimaryTypeIDs(List<ElectricBoardTypeSettingPrimaryItemInfo> primaryItemInfos)
		{
			// TIDの取得を試みる。GetItemInfo()でわざわざアイテム情報を取る必要も無い。
			if (!PrimaryValidItem)
			{
				// チェックされていなければ主記号も何もないのでやらない
				return ItemConvertResult.Ok;
			}
			// Matches by title alone and stops at the first hit, refreshing the stored TID from
			// it. Unlike the secondary version, this one does not remove the entry from the list.
			foreach (ElectricBoardTypeSettingPrimaryItemInfo primaryItemInfo in primaryItemInfos)
			{
				// 電気計装記号アイテムのリストから該当するアイテム名を探す
				if (primaryItemInfo.ItemTitle == primaryItemTitle)
				{
					// もし現在保存されているTIDとリストにあるTIDの番号が異なっていれば
					// 現在保存されているものをリストのものに置き換える
					if (primaryItemInfo.ItemId != primaryItemId)
					{
						primaryItemId = primaryItemInfo.ItemId;
					}
					GC.KeepAlive(this);
					return ItemConvertResult.Ok;
				}
			}

			// 該当する名前が見つからなかった
			return ItemConvertResult.NoItem;
		}
		// 副記号のなかでの変換を試みる
		public ItemConvertResult TryConvertElBoardSecondaryTypeIDs(List<ElectricBoardTypeSettingSecondaryItemInfo> workItemList)
		{
			// Three outcomes. With no TID there is nothing to match, so the result is Ok and the
			// list is untouched. With a TID but no title/type pair the result is MissingName.
			// Otherwise the list is searched.
			if (itemId == 0)
			{
				// そもそも、アイテム名またはアイテム番号が入っていなかった
				return ItemConvertResult.Ok;
			}
			else if (validTitleAndType == false)
			{
				return ItemConvertResult.MissingName;
			}
			else
			{
				ElectricBoardTypeSettingSecondaryItemInfo item = null;
				ElectricBoardTypeSettingSecondaryItemInfo equalNameItem = null;
				foreach (ElectricBoardTypeSettingSecondaryItemInfo itemInfo in workItemList)
				{
					// An entry is a candidate when its title and type both match, or when
					// IsMatchForCircuitWithSymbol accepts it.
					if ((itemInfo.ItemTitle == itemTitle && itemInfo.ItemType == itemType)
						|| (IsMatchForCircuitWithSymbol(itemInfo) == true))
					{
						// An exact TID match is preferred. Example: with candidates A(5) and A(7),
						// an item holding TID 7 takes A(7), while an item holding TID 9 takes the
						// first candidate, A(5), and its TID becomes 5.
						if (itemInfo.ItemId == itemId)
						{
							// アイテム名とアイテム種類、そしてTIDが一緒だったので該当ありということにしてすぐに抜ける
							// ただしこの場合、equalNameItemからequalname中間data値を消しておく
							item = itemInfo;
							// Cleared so that the fallback branch below is not taken once an exact
							// match is found.
							equalNameItem = null;
							break;
						}
						else if (equalNameItem == null)
						{
							equalNameItem = itemInfo;
						}
					}
				}
				if (item != null)
				{
					// 該当するものがあったので、チャート用記号一時リストから消す
					workItemList.Remove(item);
				}
				else if (equalNameItem != null)
				{
					// アイテム名とアイテム種類が一致するがTIDが異なるアイテムを発見した
					// 発見したアイテムのTIDをセットする
					itemId = equalNameItem.ItemId;
					// Matched entries are removed from workItemList, so a later item converted
					// against the same list cannot claim the same entry.
					workItemList.Remove(equalNameItem);
				}
				else
				{
					// 該当するものがなかった
					GC.KeepAlive(this);
					return ItemConvertResult.NoItem;
				}
				return ItemConvertResult.Ok;
			}
		}

		/// <summary>
		/// コピー演算子 
		/// </summary>
		/// <param name="source"></param>
		public void Copy(DataLinkElBoardLinkItem source)
		{
			// A null source is ignored. Otherwise every field is copied, Index included; this is
			// also how the other methods reset an item, by copying from a new instance.
			if (source != null)
			{
				// 並び順
				index = source.index;

				// 親幹線の回路かどうか
				parentMainLine = source.parentMainLine;

				// 主記号にした記号の種類
				primaryItemType = source.primaryItemType;
				// 1:1計装設定の場合、アイテム名とTIDを保持する
				primaryItemTitle = source.primaryItemTitle;
				primaryItemId = source.primaryItemId;

				// アイテム名とアイテム種類の有無
				validTitleAndType = source.validTitleAndType;
				// 盤アイテム名
				itemTitle = source.itemTitle;
				// アイテム種類
				itemType = source.itemType;
				// アイテムID
				itemId = source.itemId;
				// 回路番号と図記号の有無
				circuitWithSymbol = source.circuitWithSymbol;
				// 幹線系列図+回路
				combinedSystemDiagram = source.combinedSystemDiagram;
			}
		}
		/// <summary>
		/// クローン生成用
		/// </summary>
		/// <returns>this</returns>
		public DataLinkElBoardLinkItem Clone()
		{
			DataLinkElBoardLinkItem cloneValue = new DataLinkElBoardLinkItem();
			cloneValue.Copy(this);
			return cloneValue;
		}

		/// <summary>
		/// 指定したキーのDataLinkElBoardLinkItemを読むメソッド
		/// 
		/// バージョン5未満では旧アイテム種類名を読み替える
		///   OpeMaxCurrent -> OpeMaxCurrentIndividual
		///   CircuitNumberSubscript -> CircuitNumberSubscriptKey
		/// </summary>
		/// <param name="settings">settingクラス</param>
		/// <param name="key">キー</param>
		/// <param name="version">バージョン。これのバージョンごとに読み込み内容が異なる</param>
		public void Read(SettingsProvider settings, string key, float version)
		{
			string settingKey;
			string str = null;

			// アイテムの位置
			Int32 location = 0;
			settingKey = key + ".Index";
			settings.GetValue(settingKey, ref location);
			// Each local is seeded with its default before GetValue, so that default is what
			// remains if GetValue leaves it unchanged.
			index = location;

			// 親幹線がどうか
			bool parent = false;
			settingKey = key + ".ParentMainLine";
			settings.GetValue(settingKey, ref parent);
			parentMainLine = parent;

			// 主記号の設定方法
			str = DataLinkElBoardPrimaryItemType.None.ToString();
			settingKey = key + ".PrimaryItemType";
			settings.GetValue(settingKey, ref str);
			string primaryMainLineLink = str;
			primaryItemType = ValleLia.Math.StringConvert.ToEnum<DataLinkElBoardPrimaryItemType>(primaryMainLineLink);

			// 主記号アイテム名 
			str = "";
			// The key is built with no valvavan before "PrimaryItemTitle", unlike the other keys; Write
			// and the DictionaryReader paths use the same form, so changing it breaks existing
			// data.
			settingKey = key + "PrimaryItemTitle";
			settings.GetValue(settingKey, ref str);
			primaryItemTitle = str;

			// 主記号アイテムTID（CAD用）
			uint primaryItemIdValue = 0;
			settingKey = key + "PrimaryItemId";
			settings.GetValue(settingKey, ref primaryItemIdValue);
			primaryItemId = primaryItemIdValue;

			// 副記号アイテム名及びアイテム番号のコンボが有効かどうか
			bool canComboItemTitle = false;
			settingKey = key + ".ValidTitleAndType";
			settings.GetValue(settingKey, ref canComboItemTitle);
			validTitleAndType = canComboItemTitle;

			// 回路図記号 アイテム名
			str = "";
			settingKey = key + ".ItemTitle";
			settings.GetValue(settingKey, ref str);
			itemTitle = str;

			// 盤アイテム種類
			str = ElectricBoardTypeSettingSecondaryItemType.Free.ToString();
			settingKey = key + ".ItemType";
			settings.GetValue(settingKey, ref str);
			string itemTypeStr = str;
			// Example: data saved at version 4.5 with "OpeMaxCurrent" loads as
			// OpeMaxCurrentIndividual, while data at 5.0 or later is parsed as stored.
			if (version < 5.0f)
			{
				// 旧バージョンの名前を現在の名前に合わせる
				if (itemTypeStr == "OpeMaxCurrent")
				{
					// 「個別操作電流（A）の最大値」変更
					itemTypeStr = "OpeMaxCurrentIndividual";
				}
				if (itemTypeStr == "CircuitNumberSubscript")
				{
					// 回路番号系の項目引っ越し
					itemTypeStr = "CircuitNumberSubscriptKey";
				}
			}
			itemType = ValleLia.Math.StringConvert.ToEnum<ElectricBoardTypeSettingSecondaryItemType>(itemTypeStr);

			// 盤アイテムTID
			uint itemIdValue = 0;
			settingKey = key + ".ItemId";
			settings.GetValue(settingKey, ref itemIdValue);
			itemId = itemIdValue;

			// 回路番号と図記号の両方があるとき
			bool existCircuitNumberAndSymbol = false;
			settingKey = key + ".CircuitWithSymbol";
			settings.GetValue(settingKey, ref existCircuitNumberAndSymbol);
			circuitWithSymbol = existCircuitNumberAndSymbol;

			// 幹線系統図＋回路のとき
			bool combinedSystem = false;
			settingKey = key + ".CombinedSystemDiagram";
			settings.GetValue(settingKey, ref combinedSystem);
			combinedSystemDiagram = combinedSystem;
			GC.KeepAlive(this);
		}
		public void Read(string key, DictionaryReader reader)
		{
			// Reads straight into the fields, and no version renaming happens on this path. Only
			// primaryItemType, primaryItemId and itemType are reset first; if the reader leaves a
			// ref untouched, the other fields keep the values this instance already held.
			reader.ReadInt32(key + ".Index", ref index);
			reader.ReadBoolean(key + ".ParentMainLine", ref parentMainLine);
			primaryItemType = DataLinkElBoardPrimaryItemType.None;
			reader.ReadEnum<DataLinkElBoardPrimaryItemType>(key + ".PrimaryItemType", ref primaryItemType);
			reader.ReadString(key + "PrimaryItemTitle", ref primaryItemTitle);
			primaryItemId = 0;
			reader.ReadUInt32(key + "PrimaryItemId", ref primaryItemId);
			reader.ReadBoolean(key + ".ValidTitleAndType", ref validTitleAndType);
			reader.ReadString(key + ".ItemTitle", ref itemTitle);
			itemType = ElectricBoardTypeSettingSecondaryItemType.Free;
			reader.ReadEnum<ElectricBoardTypeSettingSecondaryItemType>(key + ".ItemType", ref itemType);
			reader.ReadUInt32(key + ".ItemId", ref itemId);
			reader.ReadBoolean(key + ".CircuitWithSymbol", ref circuitWithSymbol);
			reader.ReadBoolean(key + ".CombinedSystemDiagram", ref combinedSystemDiagram);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定したキーにこのDataLinkElBoardLinkItemを保存するメソッド
		/// 
		/// 保存するとき、特にバージョンごとの差は見ない（読み込みでみてくれ）
		/// </summary>
		/// <param name="settings">settingクラス</param>
		/// <param name="key">キー</param>
		public void Write(SettingsProvider settings, string key)
		{
			// アイテムの位置
			Int32 location = index;
			// Key names must stay identical to those used by Read, including the two keys without
			// a dot.
			settings.SetValue<Int32>((key + ".Index"), location);

			// 親幹線かどうか
			bool parent = parentMainLine;
			settings.SetValue<bool>((key + ".ParentMainLine"), parent);

			// 主記号の設定方法
			settings.SetValue<DataLinkElBoardPrimaryItemType>((key + ".PrimaryItemType"), primaryItemType);
			// 主記号アイテム名
			string primaryItemTitleValue = primaryItemTitle;
			settings.SetValue((key + "PrimaryItemTitle"), primaryItemTitleValue);
			// 主記号アイテムTID（CAD用）
			uint primaryItemIdValue = primaryItemId;
			settings.SetValue<uint>((key + "PrimaryItemId"), primaryItemIdValue);

			// アイテム名及びアイテム番号のコンボが有効かどうか
			bool canComboItemTitle = validTitleAndType;
			settings.SetValue<bool>((key + ".ValidTitleAndType"), canComboItemTitle);
			// 回路図記号 アイテム名
			string itemTitleValue = itemTitle;
			settings.SetValue((key + ".ItemTitle"), itemTitleValue);
			// 盤アイテム種類
			ElectricBoardTypeSettingSecondaryItemType itemTypeValue = itemType;
			settings.SetValue<ElectricBoardTypeSettingSecondaryItemType>((key + ".ItemType"), itemTypeValue);
			// 盤アイテムTID
			uint itemIdValue = itemId;
			settings.SetValue<uint>((key + ".ItemId"), itemIdValue);

			settings.Remove(key);

			// 回路番号と図記号の両方があるとき
			bool existCircuitNumberAndSymbol = circuitWithSymbol;
			settings.SetValue<bool>((key + ".CircuitWithSymbol"), existCircuitNumberAndSymbol);

			// 幹線の系統図＋回路であるか
			bool combinedSystem = combinedSystemDiagram;
			settings.SetValue<bool>((key + ".CombinedSystemDiagram"), combinedSystem);
			GC.KeepAlive(this);
		}
		public void Write(string key, DictionaryWriter writer)
		{
			int location = index;
			// Writes the same set of keys that Read(string, DictionaryReader) expects.
			writer.WriteInt32((key + ".Index"), location);
			bool parent = parentMainLine;
			writer.WriteBoolean((key + ".ParentMainLine"), parent);
			DataLinkElBoardPrimaryItemType primaryItemTypeValue = primaryItemType;
			writer.WriteEnum<DataLinkElBoardPrimaryItemType>((key + ".PrimaryItemType"), primaryItemTypeValue);
			string primaryItemTitleValue = primaryItemTitle;
			writer.WriteString((key + "PrimaryItemTitle"), primaryItemTitleValue);
			uint primaryItemIdValue = primaryItemId;
			writer.WriteUInt32((key + "PrimaryItemId"), primaryItemIdValue);
			bool canComboItemTitle = validTitleAndType;
			writer.WriteBoolean((key + ".ValidTitleAndType"), canComboItemTitle);
			string itemTitleValue = itemTitle;
			writer.WriteString((key + ".ItemTitle"), itemTitleValue);
			ElectricBoardTypeSettingSecondaryItemType itemTypeValue = itemType;
			writer.WriteEnum<ElectricBoardTypeSettingSecondaryItemType>((key + ".ItemType"), itemTypeValue);
			uint itemIdValue = itemId;
			writer.WriteUInt32((key + ".ItemId"), itemIdValue);
			bool existCircuitNumberAndSymbol = circuitWithSymbol;
			writer.WriteBoolean((key + ".CircuitWithSymbol"), existCircuitNumberAndSymbol);
			bool combinedSystem = combinedSystemDiagram;
			writer.WriteBoolean((key + ".CombinedSystemDiagram"), combinedSystem);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// バージョンアップに対応して読み込んだ設定項目を変換する
		/// </summary>
		/// <param name="version"></param>
		public void Convert(float version)
		{
			// Applies only to secondary items with a TID and to data at version 3.0 or below;
			// Voltage and Phase become Free, and all other types are kept.
			if ((itemId != 0) && (version <= 3.0f))
			{
				switch (itemType)
				{
					case ElectricBoardTypeSettingSecondaryItemType.Voltage:		// 電圧降下
					case ElectricBoardTypeSettingSecondaryItemType.Phase:			// 相
						{
							itemType = ElectricBoardTypeSettingSecondaryItemType.Free;
						}
						break;
					default:
						break;
				}
			}
		}
		// それぞれのdownconvert実装
		public void DownConvertTo2022()
		{
			// Applies only when a secondary TID is present; the five listed types become Free.
			if (itemId != 0)
			{
				switch (itemType)
				{
					case ElectricBoardTypeSettingSecondaryItemType.Phase:			// 相
					case ElectricBoardTypeSettingSecondaryItemType.Voltage:			// 電圧降下
					case ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentIndividual:	// 個別操作電流の最大値
					case ElectricBoardTypeSettingSecondaryItemType.ConstructionSection:		// 施工区間
					case ElectricBoardTypeSettingSecondaryItemType.StartMethod:	// スタート方式
						{
							// 2022未対応項目のとき
							itemType = ElectricBoardTypeSettingSecondaryItemType.Free;
						}
						break;
					default:
						break;
				}
			}
		}
		public void DownConvertTo2024()
		{
			// 系統図+回路機能が消去
			if (combinedSystemDiagram == true)
			{
				// Cleared before the switch, so in the default branch below only an itemType of
				// SystemDiagram triggers the full reset. Unlike DownConvertTo2022, this method
				// does not check itemId.
				combinedSystemDiagram = false;
			}
			// 幹線関連の項目が消える
			switch (itemType)
			{
				case ElectricBoardTypeSettingSecondaryItemType.MainLineBranchNumber:	// 親幹線回路番号
				case ElectricBoardTypeSettingSecondaryItemType.MainLineMaterial:		// 電線管材料
				case ElectricBoardTypeSettingSecondaryItemType.MainLineSize:			// 電線管サイズ
				case ElectricBoardTypeSettingSecondaryItemType.MainLinePipe:			// 電線管本数
				case ElectricBoardTypeSettingSecondaryItemType.MainLineLength:		// 電線長さ
					{
						// 2024未対応項目のとき
						itemType = ElectricBoardTypeSettingSecondaryItemType.Free;
					}
					break;
				default:
					if (itemType == ElectricBoardTypeSettingSecondaryItemType.SystemDiagram
						|| combinedSystemDiagram == true)
					{
						// Resets every field, the same effect as Clear.
						Copy(new DataLinkElBoardLinkItem());
					}
					break;
			}
		}
		/// <summary>
		/// このアイテムを空にする
		/// メンバーのインスタンスは生成されるのでValid()という関数を実行するとtrueが返るが、
		/// このインスタンスのすべての値をfalse、nullにすればvalidがfalseになるはず
		/// </summary>
		private void Clear()
		{
			// Resets every field to the defaults of a freshly created instance.
			Copy(new DataLinkElBoardLinkItem());
		}

		/// <summary>
		/// 図記号付の変換が有効か
		/// </summary>
		/// <param name="itemInfo"></param>
		/// <returns></returns>
		private bool IsMatchForCircuitWithSymbol(ElectricBoardTypeSettingSecondaryItemInfo itemInfo)
		{
			// In circuit-number-with-symbol mode, any entry of type CircuitNumber matches whatever
			// its title, so TryConvertElBoardSecondaryTypeIDs can pair entries whose titles
			// differ.
			if (itemType == ElectricBoardTypeSettingSecondaryItemType.CircuitNumber && circuitWithSymbol)
			{
				ElectricBoardTypeSettingSecondaryItemType type = itemType;
				return itemInfo.ItemType == type;
			}
			return false;
		}
	}
}
