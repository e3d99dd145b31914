/*
 * Describes aggregation categories, with their groups and items, read from an XML definition. It
 * also holds the settings for one aggregation run and a tree of output entries.
 * AggregateInfos.Load parses the root's Bunrui elements, and each AggregateInfosBunrui reads its
 * own Group and Item children. Load then numbers every group and indexes it by key, so
 * GetOrderIndex and GetUnit can find a group without knowing its category. The name lookups join
 * and split category and group names in the form "category / group". AggregateFileData is a
 * parent-linked tree, and its Add, Remove, MoveUp and MoveDown methods keep at most one child per
 * node.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ValleLia.Math;
using System.Windows.Forms;

namespace ValleLia.Tools
{
	#region 集計処理引数クラス
  /// <summary>
  /// 集計処理引数クラス
  /// </summary>
  public class AggregateArg
  {
    /// <summary>配管の場合に中心長を採用するかどうかのフラグ</summary>
    public bool IsLengthCenterPipe;
    /// <summary>スパイラルダクトの場合に中心長を採用するかどうかのフラグ</summary>
    public bool IsLengthCenterSpiral; // V1.13.11.0
    /// <summary>電線の場合に中心長を採用するかどうかのフラグ</summary>
    public bool IsLengthCenterElectric;

    /// <summary>電線の場合に管中心長とスリーブ延長の合計を残管長として採用する場合はtrue</summary>
    public bool IsSleeveLength = false;

    /// <summary>プロパティ情報集計のflg</summary>
    public bool IsProperty = false;
    /// <summary>出力対象の管要素ID配列</summary>
    public UInt32Collection OutputIDs = null;
    /// <summary>表示されているフィルタ集計対象のオブジェクト群</summary>
    public UInt32Collection SelectIDs = null;

    /// <summary>
    /// 略称置き換え用データ
    /// </summary>
    public ExchangeNameSettings ExchangeNameSettings = null;

    /// <summary>
    /// 外部データが存在しているか（いないか）のフラグ
    /// </summary>
    public bool IsContainExternal = false;

    /// <summary>
    /// 荷重管理が存在するのかどうかのフラグ true=存在する
    /// </summary>
    public bool ExistsWeightOutOfSetting = false;

    /// <summary>
    /// カスタムプロパティをエクセル出力の対象外にするフラグ
    /// </summary>
    public bool SkipCustomProperty=false;

    /// <summary>
    /// ゾーンデータをエクセルの対象外にするフラグ
    /// </summary>
    public bool SkipZoneData=false;

    /// <summary>
    /// 部品表用情報を表示対象外
    /// </summary>
    public bool SkipPartsInformation=false;

    /// <summary>コンストラクタ</summary>
    public AggregateArg()
    {
      // Starting with empty collections lets callers add IDs and read ExchangeNameSettings without
      // null checks; every flag keeps its field default.
      OutputIDs = new UInt32Collection();
      SelectIDs = new UInt32Collection();
      ExchangeNameSettings = new ExchangeNameSettings();
    }
  }
	#endregion
	#region 集計アイテムクラス
	/// <summary>
	/// 集計アイテムクラス
	/// </summary>
	[Serializable]
  public class AggregateInfosItem
  {
    #region ItemTypes列挙型
    /// <summary>
    /// ItemTypes列挙型
    /// </summary>
    public enum ItemTypes
    {
      /// <summary>階層用</summary>
      Folder = 0,
      /// <summary>アイテム用</summary>
      Item = 1,
      /// <summary>データ用（直下のアイテム名は使用しない）</summary>
      Data = 2,
    }
    #endregion
    /// <summary>タイプ</summary>
    public ItemTypes ItemType;
    /// <summary>キー項目</summary>
    public string Key;
    /// <summary>アイテム名称</summary>
    public string Name;
    /// <summary>
    /// Clone
    /// </summary>
    /// <returns></returns>
    public AggregateInfosItem Clone()
    {
      // Field-by-field copy; the strings are shared, which is harmless because .NET strings are
      // immutable.
      AggregateInfosItem item = new AggregateInfosItem();
      item.ItemType = ItemType;
      item.Key = Key;
      item.Name = Name;
      return item;
    }
  }
	#endregion
	#region 集計グループクラス
	/// <summary>
	/// 集計グループクラス
	/// </summary>
	[Serializable]
  public class AggregateInfosGroup
  {
    /// <summary>表示順</summary>
    public int OrderIndex;
    /// <summary>キー項目</summary>
    public string Key;
    /// <summary>表示名称</summary>
    public string Name;
    /// <summary>単位</summary>
    public string Unit;
    /// <summary>プレビュー画面で項目を切り替えて表示する場合の端子色、0以下の場合は端子色ではない</summary>
    public uint PreviewCGColor;
    /// <summary>階層下のグループ</summary>
    public bool Child;
    /// <summary>
    /// Clone
    /// </summary>
    /// <returns></returns>
    public AggregateInfosGroup Clone()
    {
      // Builds a separate group object so edits to the copy leave the loaded definition untouched.
      AggregateInfosGroup group = new AggregateInfosGroup();
      group.OrderIndex = OrderIndex;
      group.Key = Key;
      group.Name = Name;
      group.Unit = Unit;
      group.Child = Child;
      return group;
    }

    /// <summary>
    /// ToString
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      // Returning Name makes list controls that call ToString show the group's display name.
      return Name;
    }
  }
	#endregion
	#region 内訳集計クラス
	/// <summary>
	/// 内訳集計クラス
	/// </summary>
	[Serializable]
  public class AggregateInfosBunrui
  {
    /// <summary>グループのリストクラス</summary>
    private List<AggregateInfosGroup> groups;
    /// <summary>アイテムのリストクラス</summary>
    private List<AggregateInfosItem> items;
    /// <summary>キー項目</summary>
    public string Key;
    /// <summary>表示名称</summary>
    public string Name;
    /// <summary>表示上のグループ</summary>
    public StringCollection GroupsKeys;

    /// <summary>コンストラクタ</summary>
    public AggregateInfosBunrui()
    {
      // A category keeps its groups and items in load order; GroupsKeys separately records the
      // group keys added by LoadInfo, and RemoveGroup and ClearGroup leave it as it is.
      items = new List<AggregateInfosItem>();
      groups = new List<AggregateInfosGroup>();
      GroupsKeys = new StringCollection();
    }

    /// <summary>
    /// グループ数
    /// </summary>
    public int GroupCount
    {
      get
      {
        return groups.Count;
      }
    }
    /// <summary>
    /// アイテム数
    /// </summary>
    public int ItemCount
    {
      get { return items.Count; }
    }
    /// <summary>
    /// グループを取得 配管のK記号取得のエラーが発生するため
    /// </summary>
    /// <param name="groupKey">グループキー名称</param>
    /// <returns></returns>
    public AggregateInfosGroup get_Group(string groupKey)
    {
      // Linear search that returns the first group whose key matches exactly, or null when none
      // does; the BunruiGroup indexer passes that null on to its caller.
      for (int i = 0; i < groups.Count; i++)
      {
        if (groups[i].Key == groupKey) return groups[i];
      }
      return null;
    }
    /// <summary>
    /// グループを取得
    /// </summary>
    /// <param name="index">インデックス</param>
    /// <returns></returns>
    public AggregateInfosGroup get_Group(int index)
    {
      // No range check of its own, so an index outside 0..GroupCount-1 throws from the list.
      return groups[index];
    }
    /// <summary>
    /// 内訳のインデクサ
    /// </summary>
    /// <param name="index">インデックス</param>
    /// <returns></returns>
    public AggregateInfosItem this[int index]
    {
      get
      {
        // Hands back the stored item itself, so changes made through this indexer alter the
        // category; GetItems returns copies instead.
        return items[index];
      }
    }
    /// <summary>
    /// グループを追加
    /// </summary>
    /// <param name="group">AggregateInfosGroup</param>
    public void AddGroup(AggregateInfosGroup group)
    {
      groups.Add(group);
    }
    /// <summary>
    /// アイテムを追加
    /// </summary>
    /// <param name="item">AggregateInfosItem</param>
    public void AddItem(AggregateInfosItem item)
    {
      items.Add(item);
    }
    /// <summary>
    /// グループを削除
    /// </summary>
    /// <param name="group">AggregateInfosGroup</param>
    public void RemoveGroup(AggregateInfosGroup group)
    {
      // Removes by reference; a group not in the list is ignored, and in either case its key stays
      // in GroupsKeys.
      groups.Remove(group);
    }
    /// <summary>
    /// グループの全削除
    /// </summary>
    public void ClearGroup()
    {
      groups.Clear();
    }
    /// <summary>
    /// xml情報から設定
    /// </summary>
    /// <param name="xmlElement"></param>
    public void LoadInfo(XmlElement xmlElement)
    {
      // Only direct element children are read: comments and text nodes are skipped, and elements
      // other than Group and Item are ignored.
      foreach (XmlNode node in xmlElement.ChildNodes)
      {
        System.Xml.XmlElement element = node as XmlElement;
        if (element == null) continue;
        if (element.Name == "Group")
        {
          AggregateInfosGroup group = new AggregateInfosGroup();
          // GetAttribute yields an empty string, not null, when an attribute is absent, so Key,
          // Name and Unit are never null after loading.
          group.Key = element.GetAttribute("Key");
          group.Name = element.GetAttribute("Name");
          group.Unit = element.GetAttribute("Unit");
          group.Child = StringConvert.ToBoolean(element.GetAttribute("Child"));
          // プレビュー画面で項目を切り替えて表示する場合の端子色、0以下の場合は端子色ではない
          if (element.HasAttribute("PreviewCGColor")) group.PreviewCGColor = StringConvert.ToUInt32Hex(element.GetAttribute("PreviewCGColor"));
          // OrderIndex stays 0 here; AggregateInfos.Load assigns it once every category has been
          // read.
          AddGroup(group);
          // Kept in the same order as the group list, with one entry per Group element even when
          // keys repeat.
          GroupsKeys.Add(group.Key);
        }
        else if (element.Name == "Item")
        {
          AggregateInfosItem item = new AggregateInfosItem();
          item.ItemType = StringConvert.ToEnum<AggregateInfosItem.ItemTypes>(element.GetAttribute("ItemType"));
          item.Key = element.GetAttribute("Key");
          item.Name = element.GetAttribute("Name");
          AddItem(item);
        }
      }
    }

    /// <summary>
    /// コピー処理
    /// </summary>
    /// <returns></returns>
    public AggregateInfosBunrui Clone()
    {
      // Deep copy: each item and group is cloned, so the new category shares no item or group
      // objects with this one, and GroupsKeys is copied through its own Clone.
      AggregateInfosBunrui bunrui = new AggregateInfosBunrui();
      bunrui.Key = Key;
      bunrui.Name = Name;
      for (int i = 0; i < ItemCount; i++)
      {
        AggregateInfosItem item = items[i].Clone();
        bunrui.items.Add(item);
      }
      for (int i = 0; i < GroupCount; i++)
      {
        AggregateInfosGroup group = groups[i].Clone();
        bunrui.groups.Add(group);
      }
      bunrui.GroupsKeys = this.GroupsKeys.Clone();
      return bunrui;
    }
  }
	#endregion
	#region AggregateInfosクラス
	/// <summary>
	/// AggregateInfosクラス
	/// </summary>
	public class AggregateInfos
  {
    /// <summary>内訳のリストクラス</summary>
    private List<AggregateInfosBunrui> bunruis;
    /// <summary>グループキーをキー名にしたディクショナリ</summary>
    private Dictionary<string, AggregateInfosGroup> groups;
    /// <summary>コンストラクタ</summary>
    public AggregateInfos()
    {
      // The group dictionary stays null until Load builds it, which is why GetOrderIndex and
      // GetUnit check it for null.
      bunruis = new List<AggregateInfosBunrui>();
    }
    /// <summary>
    /// 集計内訳数
    /// </summary>
    public int Count
    {
      get { return bunruis.Count; }
    }

    /// <summary>
    /// 内訳を取得
    /// </summary>
    /// <param name="bunruiKey">内訳キー名称</param>
    /// <returns></returns>
    public AggregateInfosBunrui get_Bunrui(string bunruiKey)
    {
      // The first category with an exactly matching key wins; null means not found, and the
      // indexer and the Get...Name methods turn that into null or an empty string.
      foreach (AggregateInfosBunrui bunrui in bunruis)
      {
        if (bunrui.Key == bunruiKey) return bunrui;
      }
      return null;
    }
    /// <summary>
    /// 内訳を取得
    /// </summary>
    /// <param name="index">インデックス</param>
    /// <returns></returns>
    public AggregateInfosBunrui get_Bunrui(int index)
    {
      return bunruis[index];
    }
    /// <summary>
    /// 内訳＋グループのインデクサ
    /// </summary>
    /// <param name="bunruiKey">内訳キー名称</param>
    /// <param name="groupKey">グループキー名称</param>
    /// <returns></returns>
    [System.Runtime.CompilerServices.IndexerName("BunruiGroup")]
    public AggregateInfosGroup this[string bunruiKey, string groupKey]
    {
      get
      {
        // Returns null rather than throwing when either the category key or the group key is
        // unknown.
        AggregateInfosBunrui bun = get_Bunrui(bunruiKey);
        if (bun == null) return null;
        return bun.get_Group(groupKey);
      }
    }
    /// <summary>
    /// 単位情報の取得（共通処理）
    /// </summary>
    /// <param name="xmlElement">Xml要素</param>
    private void LoadInfo(XmlElement xmlElement)
    {
      // Only Bunrui elements directly under the root are read; each reads its own Group and Item
      // children before being appended, so categories keep document order.
      foreach (XmlNode node in xmlElement.ChildNodes)
      {
        System.Xml.XmlElement element = node as System.Xml.XmlElement;
        if (element == null) continue;
        if (element.Name == "Bunrui")
        {
          AggregateInfosBunrui bunrui = new AggregateInfosBunrui();
          bunrui.Key = element.GetAttribute("Key");
          bunrui.Name = element.GetAttribute("Name");
          bunrui.LoadInfo(element);
          AddBunrui(bunrui);
        }
      }
    }
    /// <summary>
    /// 内訳を追加
    /// </summary>
    /// <param name="bunrui">AggregateInfosBunrui</param>
    public void AddBunrui(AggregateInfosBunrui bunrui)
    {
      // No duplicate check: after adding a category whose key already exists, get_Bunrui still
      // finds the earlier one.
      bunruis.Add(bunrui);
    }

    /// <summary>
    /// 表示順を取得
    /// </summary>
    /// <param name="groupKey"></param>
    /// <returns></returns>
    public int GetOrderIndex(string bunruiKey)
    {
      // The argument is looked up as a group key in the dictionary that Load built across all
      // categories; before Load, or for an unknown key, the result is 0, the same as the first
      // group's index.
      int orderIndex = 0;
      if (this.groups != null && this.groups.ContainsKey(bunruiKey)) orderIndex = groups[bunruiKey].OrderIndex;
      return orderIndex;
    }

		/// <summary>
		/// 内訳アイテム配列を取得
		/// </summary>
		/// <param name="groupKey"></param>
		/// <returns></returns>
		public AggregateInfosItem[] GetItems(string bunruiKey)
    {
      // Items are cloned so callers can edit the returned array without changing the loaded
      // definition; an unknown category yields an empty array, not null.
      List<AggregateInfosItem> lis = new List<AggregateInfosItem>();
      AggregateInfosBunrui bunrui = get_Bunrui(bunruiKey);
      if (bunrui != null)
      {
        for (int i = 0; i < bunrui.ItemCount; i++)
        {
          lis.Add(bunrui[i].Clone()); // V1.14.4.0
        }
      }
      return lis.ToArray();
    }
    /// <summary>
    /// 単位文字列を取得
    /// </summary>
    /// <param name="groupKey"></param>
    /// <returns></returns>
    public string GetUnit(string bunruiKey)
    {
      string unit = "";
      // The null check matters because Dictionary.ContainsKey throws on a null key; as in
      // GetOrderIndex, the argument is a group key and the fallback is an empty string.
      if (this.groups != null && bunruiKey != null && this.groups.ContainsKey(bunruiKey))
      {
        unit = groups[bunruiKey].Unit;
      }
      return unit;
    }
    /// <summary>
    /// 集計項目キーが存在するかどうか
    /// </summary>
    /// <param name="key">集計項目キー</param>
    /// <returns>存在する場合はtrue</returns>
    public bool ContainsBunrui(string key)
    {
      // Same exact-match scan as get_Bunrui, returning only whether a match exists.
      for (int i = 0; i < bunruis.Count; i++)
      {
        if (bunruis[i].Key == key) return true;
      }
      return false;
    }
    /// <summary>
    /// グループ表示値を取得
    /// </summary>
    /// <param name="groupKey">keyを指定</param>
    /// <returns>「配管 / 直管　管長(ｍ)」などの分類名</returns>
    public string GetGroupName(string bunruiKey, string groupKey)
    {
      AggregateInfosGroup group;
      // Joins the category name and the group name with " / ", so category "A" and group "B" give
      // "A / B"; the two name-to-key methods below split that form apart again. Empty when either
      // key is unknown.
      AggregateInfosBunrui bunrui = get_Bunrui(bunruiKey);
      if (bunrui != null)
      {
        group = bunrui.get_Group(groupKey);
				if (group != null)
				{
          string name = group.Name;
          return bunrui.Name + " / " + name;
        }
      }
      return "";
    }
    /// <summary>
    /// グループ名称文字列を取得
    /// </summary>
    /// <param name="bunruiKey"></param>
    /// <param name="groupKey"></param>
    /// <returns>「直管　管長(ｍ)」などのグループ名称，単位なしのやり方</returns>
    public string GetOnlyGroupName(string bunruiKey, string groupKey)
    {
      AggregateInfosGroup group;
      // Same lookup as GetGroupName, but returns the group's Name alone, or an empty string.
      AggregateInfosBunrui bunrui = get_Bunrui(bunruiKey);
      if (bunrui != null)
      {
        group = bunrui.get_Group(groupKey);
        if (group != null)
        {
          return group.Name;
        }
      }
      return "";
    }
    /// <summary>
    /// グループ単位文字列を取得
    /// </summary>
    /// <param name="bunruiKey"></param>
    /// <param name="groupKey"></param>
    /// <returns>空または"kg"などの単位文字列</returns>
    public string GetGroupUnit(string bunruiKey, string groupKey)
    {
      AggregateInfosGroup group;
      // Same lookup, returning the group's Unit; a group loaded without a Unit attribute also
      // gives an empty string, so the caller can't tell that case from an unknown key.
      AggregateInfosBunrui bunrui = get_Bunrui(bunruiKey);
      if (bunrui != null)
      {
        group = bunrui.get_Group(groupKey);
        if (group != null)
        {
          return group.Unit;
        }
      }
      return "";
    }
    /// <summary>
    /// 内訳アイテム表示値を取得
    /// </summary>
    /// <param name="itemKey">keyを指定</param>
    /// <returns>「総数量」などの名称</returns>
    public string GetItemName(string bunruiKey, string itemKey)
    {
      string name = "";
      AggregateInfosBunrui bunrui = get_Bunrui(bunruiKey);
      if (bunrui != null)
      {
        // The loop doesn't stop at a match, so if several items share the key the last one's name
        // is returned; the result is empty when none match.
        for (int i = 0; i < bunrui.ItemCount; i++)
        {
          AggregateInfosItem item = bunrui[i];
          if (item != null && item.Key == itemKey) name = item.Name;
        }
      }
      return name;
    }


    /// <summary>
    /// グループ名からグループキーを取得
    /// </summary>
    /// <param name="groupName">グループ名称キー</param>
    /// <returns>グループキー</returns>
    public string GetGroupKeyByGroupName(string groupName)
    {
      string groupKey = "";
      // Reverses GetGroupName: "A / B" splits into "A " and " B", which are trimmed to "A" and
      // "B". A name with no slash or with more than one yields an empty key, so a category or
      // group name that itself contains '/' can't be found this way.
      string[] s = groupName.Split('/');
      if (s.Length == 2)
      {
        string bunName = s[0].Trim();
        string groupItemName = s[1].Trim();
        foreach (var bunruiInfo in bunruis)
        {
          if (bunruiInfo.Name == bunName)
          {
            for (int i = 0; i < bunruiInfo.GroupCount; i++)
            {
              if (bunruiInfo.get_Group(i).Name == groupItemName)
              {
                groupKey= bunruiInfo.get_Group(i).Key;
                // This break leaves only the group loop; later categories with the same name are
                // still searched, so the group key from the last matching category is returned.
                break;
              }
            }
          }
        }
      }
      return groupKey;
    }

    /// <summary>
    /// グループ名からグループキーを取得
    /// 荷重管理のキーは、Jyuryouとなっていた為。Jyuuryouへ変更する為、用意。
    /// </summary>
    /// <param name="groupName"></param>
    /// <param name="bunruiKey"></param>
    /// <param name="groupKey"></param>
    /// <returns></returns>
    public bool TryGetKeysByGroupName(string groupName, ref string bunruiKey, ref string groupKey)
    {
      groupKey = "";
      bunruiKey = "";
      // Same split and match as GetGroupKeyByGroupName, but it returns at the first match and also
      // reports the category key; both outputs are reset to empty first, so they are empty
      // whenever the result is false.
      string[] s = groupName.Split('/');
      if (s.Length == 2)
      {
        string bunName = s[0].Trim();
        string groupItemName = s[1].Trim();
        foreach (var bunruiInfo in bunruis)
        {
          if (bunruiInfo.Name == bunName)
          {
            for (int i = 0; i < bunruiInfo.GroupCount; i++)
            {
              if (bunruiInfo.get_Group(i).Name == groupItemName)
              {
                bunruiKey = bunruiInfo.Key;
                groupKey = bunruiInfo.get_Group(i).Key;
                return true;
              }
            }
          }
        }
      }
      return false;
    }
    #region Loadメソッド


    /// <summary>
    /// ロード
    /// </summary>
    /// <param name="fileName">ファイル名</param>
    /// <returns></returns>
    public bool Load(string fileName)
    {
      XmlDocument xmlDocument = new XmlDocument();
      // A missing file or malformed XML throws from XmlDocument.Load rather than producing false.
      xmlDocument.Load(fileName);
      XmlElement element = xmlDocument.DocumentElement;
      if (element == null) return false;
      LoadInfo(element);
      // The lookup by group key and OrderIndex are rebuilt from every category in load order, so
      // OrderIndex counts up across categories, for example 0,1 for the first category's two
      // groups and 2 for the next. A group key that appears twice makes Load return false. A
      // second Load appends categories without clearing the earlier ones.
      groups = new Dictionary<string, AggregateInfosGroup>();
      int index = 0;
      for (int i = 0; i < Count; i++)
      {
        AggregateInfosBunrui bunrui = get_Bunrui(i);
        for (int j = 0; j < bunrui.GroupCount; j++)
        {
          AggregateInfosGroup group = bunrui.get_Group(j);
          group.OrderIndex = index++;
          // When this returns false, the groups already added stay in the dictionary with their
          // new OrderIndex, while the remaining groups keep the values they had.
          if (groups.ContainsKey(group.Key)) return false;
          groups.Add(group.Key, group);
        }
      }
      return true;
    }
    #endregion
    #region IsElectricScaleGroupKeyメソッド
    /// <summary>照明器具・コンセント・電気機器・スピーカー・分電盤・トランス・発電機・自火報・電箱グループキー？</summary>
    /// <param name="aggregateGroupKey">集計グループキー</param>
    /// <returns>照明器具・コンセント・電気機器・スピーカー・分電盤・トランス・発電機・自火報・電箱グループキーならばtrue</returns>
    public static bool IsElectricScaleGroupKey(string aggregateGroupKey)
    {
      // ScaleTypeByClassNameメソッドを参照し，どれもスケールならばtrue
      return aggregateGroupKey == "Luminaire"
          || aggregateGroupKey == "Outlet"
          || aggregateGroupKey == "Switch"
          || aggregateGroupKey == "ElectricalAppliances"
          || aggregateGroupKey == "Speaker"
          || aggregateGroupKey == "Switchboard"
          || aggregateGroupKey == "Transformer"
          || aggregateGroupKey == "ElectricGenerator"
          || aggregateGroupKey == "FireAlarmSystem"
          || aggregateGroupKey == "ElBox"; // V5.1.1.0
    }
    #endregion
    #region IsElectricGroupKeyメソッド
    /// <summary>照明器具・コンセント・電気機器・スピーカー・分電盤・トランス・発電機・自火報グループキー？</summary>
    /// <param name="aggregateGroupKey">集計グループキー</param>
    /// <returns>照明器具・コンセント・電気機器・スピーカー・分電盤・トランス・発電機・自火報グループキーならばtrue</returns>
    public static bool IsElectricGroupKey(string aggregateGroupKey)
    {
      // Exact, case-sensitive comparison; the list matches IsElectricScaleGroupKey except that
      // ElBox is left out, so an ElBox key counts as a scale group but not as an electric group.
      return aggregateGroupKey == "Luminaire"
          || aggregateGroupKey == "Outlet"
          || aggregateGroupKey == "Switch"
          || aggregateGroupKey == "ElectricalAppliances"
          || aggregateGroupKey == "Speaker"
          || aggregateGroupKey == "Switchboard"
          || aggregateGroupKey == "Transformer"
          || aggregateGroupKey == "ElectricGenerator"
          || aggregateGroupKey == "FireAlarmSystem";
    }
    #endregion
  }
	#endregion
  #region 集計情報のコピー

	#region класс AggregateFileData

	/// <summary>
	/// サポートリストクラス
	/// </summary>
	[Serializable]
  public class AggregateFileData
  {
    // AggregateDataクラスを作成し、エクセルと同じ構造を作る為の配列
    private List<AggregateFileData> list;
    // 親
    public AggregateFileData Parent;   // V5.1.7.0
    /// <summary>キー名称</summary>
    public string Key;
    /// <summary>表示名称</summary>
    public string Name;
    public string ValueRound; // V5.1.7.0 値の丸め指定がある場合 ex) "######.####"

    public AggregateFileData()
    {
      // Each node keeps its children in list, but Add replaces them with the single node being
      // added and pushes the old children beneath it. Every node therefore has at most one child
      // and the data forms a chain: adding B to a root whose child is A gives root → B → A.
      list = new List<AggregateFileData>();
    }

    /// <summary>
    /// Indexes the direct children; since a node holds at most one child, only index 0 can be
    /// valid.
    /// </summary>
    public AggregateFileData this[int index]
    {
      get { return this.list[index]; }
    }

    public int Count
    {
      get { return list.Count; }
    }

    /// <summary>
    /// 下位階層にキーが含まれているかどうか
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool ContainsKey(string key)
    {
      // Searches descendants only, depth first, and not this node's own Key; ContainsItemKey also
      // checks the node itself.
      for (int i = 0; i < list.Count; i++)
      {
        if (list[i].Key == key) return true;
        if (list[i].ContainsKey(key)) return true;
      }
      return false;
    }
    /// <summary>
    /// データクラスを追加
    /// </summary>
    /// <param name="data"></param>
    public void Add(AggregateFileData data)
    {
      // Parent is set first because MoveUp, MoveDown and Add(string, ...) walk upward through it.
      // Each old child is then added to data, which recursively pushes data's own children further
      // down. For this → A and a data node B with child C, B.Add(A) moves C under A, giving this →
      // B → A → C.
      data.Parent = this;   // V5.1.7.0
      for (int i = 0; i < list.Count; i++)
      {
        data.Add(list[i]);
      }
      list.Clear();
      list.Add(data);
    }

    /// <summary>
    /// Finds the first node at any depth whose Key equals lowerHierarchyKey and inserts addData
    /// directly above it through its parent's Add; with root → A → K and key K the result is root →
    /// A → new → K. Returns true as soon as the key is found, and false if no node has it.
    /// </summary>
    public bool Add(string lowerHierarchyKey, AggregateFileData addData)
    {
      for (int i = 0; i < list.Count; i++)
      {
        if (list[i].Key == lowerHierarchyKey)
        {
          if (list[i].Parent != null)   // V5.1.7.0
          {
            list[i].Parent.Add(addData);
          }
          return true;
        }
        else
        {
          if (list[i].Add(lowerHierarchyKey, addData)) return true;
        }
      }
      return false;
    }

    public void RemoveAt(int index)
    {
      list.RemoveAt(index);
    }

    public void Remove(AggregateFileData data)
    {
      // Compares by reference. After data is unlinked, its children are re-added here through Add,
      // so its single child takes its place: root → data → C becomes root → C.
      for (int i = 0; i < Count; i++)
      {
        if (list[i] == data)
        {
          list.RemoveAt(i);
          for (int j = 0; j < data.Count; j++)
          {
            this.Add(data.list[j]);
          }
          break;
        }
      }
    }

    public void Clear()
    {
      list.Clear();
    }


    /// <summary>
    /// Copy用Clone
    /// </summary>
    /// <returns></returns>
    public AggregateFileData Clone()
    {
      // Children are copied recursively and attached through Add, so each Parent inside the copy
      // points to a node of the copy, never to the original; the returned root's own Parent is
      // left null.
      AggregateFileData clone = new AggregateFileData();
      clone.Key = Key;
      clone.Name = Name;
      clone.ValueRound = ValueRound;
      for (int i = 0; i < Count; i++)
      {
        AggregateFileData item = list[i].Clone();
        clone.Add(item);
      }
      return clone;
    }


    // V5.1.7.0 表示順上げ
    public void MoveUp()
    {
      // Moves this node one step toward the root. Among siblings it swaps with the previous one.
      // As a first child it swaps places with its parent when that parent has a parent:
      // grandparent → P → this → C becomes grandparent → this → P → C through the re-linking done
      // by Add.
      if (Parent != null && Parent.Count > 0)
      {
        for (int i = 0; i < Parent.Count; i++)
        {
          if (Parent.list[i] == this)
          {
            if (i > 0)
            {
              Parent.list.RemoveAt(i);
              Parent.list.Insert(i - 1, this);
            }
            else
            {
              if (Parent.Parent != null)
              {
                Parent.list.RemoveAt(i);
                Parent.Parent.Add(this);
              }
            }
            break;
          }
        }
      }
    }

    // V5.1.7.0 表示順下げ
    public void MoveDown()
    {
      // Moves this node one step away from the root. If it is its parent's last child and has a
      // child of its own, it swaps places with that child: P → this → C → D becomes P → C → this →
      // D. A node with no child stays where it is.
      if (Parent != null && Parent.Count > 0)
      {
        for (int i = 0; i < Parent.Count; i++)
        {
          if (Parent.list[i] == this)
          {
            if (i < Parent.Count - 1)
            {
              Parent.list.RemoveAt(i);
              Parent.list.Insert(i + 1, this);
            }
            else
            {
              if (this.Count > 0)
              {
                AggregateFileData child = this.list[0];
                Parent.list.RemoveAt(i);
                Parent.Add(child);
                // This node has to drop C before child.Add(this) runs; otherwise Add would push C
                // beneath its own child and the chain would loop back on itself.
                this.list.RemoveAt(0);
                child.Add(this);
              }
            }
            break;
          }
        }
      }
    }

    /// <summary>
    /// ItemKeyが含まれているかどうか
    /// </summary>
    /// <param name="itemKey"></param>
    /// <returns></returns>
    public bool ContainsItemKey(string itemKey)
    {
      // Unlike ContainsKey, this node's own Key counts, and then every descendant is searched
      // depth first.
      if (this.Key == itemKey) return true;
      for (int i = 0; i < Count; i++)
      {
        if (this[i].ContainsItemKey(itemKey)) return true;
      }
      return false;
    }
    /// <summary>
    /// 翻訳処理
    /// </summary>
    /// <param name="names"></param>
    public void Translation(Dictionary<string, string> words, System.Collections.Specialized.StringCollection errorWords)
    {
      string val;
      // A Name with no entry in words becomes "++Name++" and is listed once in errorWords, so
      // untranslated text stays visible; null or empty names are left unchanged.
      if (!string.IsNullOrEmpty(Name))
      {
        val = null;
        if(!words.TryGetValue(Name, out val))
        {
          if (!errorWords.Contains(Name))
          {
            errorWords.Add(Name);
          }
          val = "++" + Name + "++";
        }
        Name = val;
      }
      // V7.3.8.0 「属性.」の接頭語が導入された為、sub部分のみを切り出して、翻訳処理を行う。
      int valvavanIndex;
      string sub;
      // Only keys starting with "ZoneProperty" that have a dot after the first character are
      // changed. The text after the first dot is translated and the prefix is kept, so
      // "ZoneProperty.X" with X mapped to Y becomes "ZoneProperty.Y". A missing word is still
      // recorded in errorWords, but the key keeps it unmarked.
      if (!string.IsNullOrEmpty(Key) && Key.StartsWith("ZoneProperty"))
      {
        valvavanIndex = Key.IndexOf('.');
        if (valvavanIndex > 0)
        {
          sub=Key.Substring(valvavanIndex+1);
          val = null;
          if (!words.TryGetValue(sub, out val))
          {
            if (!errorWords.Contains(sub))
            {
              errorWords.Add(sub);
            }
            val = sub;
          }
          Key = Key.Substring(0, valvavanIndex) + "." + val;
        }
      }
      // Recurses into every child, so the whole subtree below this node is translated with the
      // same error list.
      foreach (var tmp in list)
      {
        tmp.Translation(words, errorWords);
      }
    }

    /// <summary>IEnumerator取得</summary>
    /// <returns>foreach対応IEnumerator</returns>
    public virtual System.Collections.IEnumerator GetEnumerator()
    {
      // Enumerates the direct children only, not the whole subtree.
      return list.GetEnumerator();
    }
	}

	#endregion
  #endregion
}
