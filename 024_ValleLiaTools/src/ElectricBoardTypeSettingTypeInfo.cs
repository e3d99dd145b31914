/*
 * Holds one board-type setting: a name, an ID, an ordered list of primary items and an ordered
 * list of secondary items, plus two counters that hand out fresh item IDs. New items get their ID
 * from a counter that then advances. UpdateNextItemID rebuilds the counters from the highest
 * stored IDs, because Save and Write do not store them. Lookups scan the lists in order and return
 * the first match. Load/Save and Read/Write use the same key layout: type fields, then a count,
 * then one indexed sub-key per item, so each pair must stay in step. The ItemInfo-based members
 * present the secondary list as table items.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
	/// 盤種類設定種類情報を表すクラスです。
	/// </summary>
    [Serializable]
    public class ElectricBoardTypeSettingTypeInfo
    {
        #region プロパティメンバ

        /// <summary>
        /// Display name of the type; ToString returns it, so it is null until TypeName is set or
        /// loaded.
        /// </summary>
        private string typeName;
        /// <summary>
        /// Order matters: each item's position becomes the index in its saved key, and the title
        /// lookups return the first match in this order.
        /// </summary>
        private List <ElectricBoardTypeSettingPrimaryItemInfo> primaryItemList;
        /// <summary>
        /// Order matters here too: the type checks and lookups take the first match, and
        /// GetDataLinkAutomateSecondaryItemList groups neighbouring items by position.
        /// </summary>
        private List <ElectricBoardTypeSettingSecondaryItemInfo> secondaryItemList;
        private UInt32 typeId;
        /// <summary>
        /// ID given to the next primary item added without an explicit ID; it is not saved and is
        /// rebuilt by UpdateNextItemID after loading.
        /// </summary>
        private UInt32 nextPrimaryItemId;
        /// <summary>
        /// Same as nextPrimaryItemId, for secondary items; the two counters run independently, so a
        /// primary and a secondary item can share an ID value.
        /// </summary>
        private UInt32 nextSecondaryItemId;
        #endregion

        
        #region コンストラクタ

		/// <summary>
		/// 新しいインスタンスを作成します（初期設定コンストラクタ）
		/// </summary>
        public ElectricBoardTypeSettingTypeInfo ()
        {
            // Fresh instances start numbering at 1000; UpdateNextItemID later keeps each counter
            // at 1001 or above.
            nextPrimaryItemId = 1000;
            nextSecondaryItemId = 1000;
            
            // Both lists are created once here and never replaced; Copy, Load and Read fill them
            // in place, and the list properties return these same objects, so callers editing
            // PrimaryItemList change this instance directly.
            primaryItemList = new List <ElectricBoardTypeSettingPrimaryItemInfo> ();
            secondaryItemList = new List <ElectricBoardTypeSettingSecondaryItemInfo> ();
        }
        #endregion


        #region プロパティ
        
        /// <summary>
        /// 名称を取得または設定します。
        /// </summary>
        public string TypeName
        {
            get
            {
                return typeName;
            }
        
            set
            {
                typeName = value;
            }
        }
        
        /// <summary>
        /// 一次選択項目リストを取得します。
        /// </summary>
        public List <ElectricBoardTypeSettingPrimaryItemInfo> PrimaryItemList
        {
            get
            {
                return primaryItemList;
            }
        }
        
        /// <summary>
        /// 二次選択項目リストを取得します。
        /// </summary>
        public List <ElectricBoardTypeSettingSecondaryItemInfo> SecondaryItemList
        {
            get
            {
                return secondaryItemList;
            }
        }
        
        /// <summary>
        /// IDを取得または設定します。
        /// </summary>
        public UInt32 TypeId
        {
            get
            {
                return typeId;
            }
        
            set
            {
                typeId = value;
            }
        }

        /// <summary>
        /// 一次選択情報新規追加時のIDを取得または設定します。
        /// </summary>
        public UInt32 NextPrimaryItemId
        {
            get
            {
                return nextPrimaryItemId;
            }
        
            set
            {
                nextPrimaryItemId = value;
            }
        }

        /// <summary>
        /// 二次選択情報新規追加時のIDを取得または設定します。
        /// </summary>
        public UInt32 NextSecondaryItemId
        {
            get
            {
                return nextSecondaryItemId;
            }
        
            set
            {
                nextSecondaryItemId = value;
            }
        }

        /// <summary>
        /// スイッチボード用の盤種類であるか否かを返します。
        /// </summary>
        public bool IsSwitchBoardType
        {
            get
            {
                // True as soon as any secondary item has the MainLineNumber type; an empty list
                // gives false. The check is independent of IsDistributionBoardType, so both can be
                // true for one type.
                foreach(ElectricBoardTypeSettingSecondaryItemInfo itemInfo in secondaryItemList)
                {
                    if(itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.MainLineNumber)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        
        /// <summary>
        /// 動力盤用の盤種類であるか否かを返します。
        /// </summary>
        public bool IsDistributionBoardType
        {
            get
            {
                // True as soon as any secondary item has the CircuitNumber type; an empty list
                // gives false.
                foreach(ElectricBoardTypeSettingSecondaryItemInfo itemInfo in secondaryItemList)
                {
                    if(itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitNumber)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        #endregion

        
        #region メソッド
        /// <summary>
		/// コピーします。
		/// </summary>
		/// <param name="source">コピー元</param>
        public void Copy(ElectricBoardTypeSettingTypeInfo source)
        {
            // Scalar fields are overwritten first; the lists are then rebuilt item by item.
            typeName = source.typeName;
            typeId = source.typeId;
            
            // Clearing first means the source's items replace the current ones rather than being
            // appended after them. Each primary item is a new instance filled by its own Copy, so
            // this list does not hold the source's item objects.
            primaryItemList.Clear ();
            foreach(ElectricBoardTypeSettingPrimaryItemInfo sourceItemInfo in source.primaryItemList)
            {
                ElectricBoardTypeSettingPrimaryItemInfo copyItemInfo = new ElectricBoardTypeSettingPrimaryItemInfo ();
                copyItemInfo.Copy (sourceItemInfo);
                primaryItemList.Add (copyItemInfo);
            }
            // The counter is copied as well, so both instances go on numbering from the same
            // value; with source counter 1005, the next auto-ID item in either one gets 1005.
            nextPrimaryItemId = source.nextPrimaryItemId;
            
            
            secondaryItemList.Clear ();
            foreach(ElectricBoardTypeSettingSecondaryItemInfo sourceItemInfo in source.secondaryItemList)
            {
                // Secondary items are duplicated through their Clone method rather than new plus
                // Copy.
                secondaryItemList.Add (sourceItemInfo.Clone ());
            }
            nextSecondaryItemId = source.nextSecondaryItemId;
        }

        /// <summary>
		/// クローンを作成して返します。
		/// </summary>
        public ElectricBoardTypeSettingTypeInfo Clone()
        {
            // The constructor's counters and empty lists are all overwritten by Copy, so the clone
            // ends up with the source's counters.
            ElectricBoardTypeSettingTypeInfo clone = new ElectricBoardTypeSettingTypeInfo();
            clone.Copy (this);
            return clone;
        }
        


        /// <summary>
		/// 指定された文字情報で、新しい一次選択情報を指定の位置に挿入します。
		/// </summary>
		/// <param name="index">挿入位置</param>
		/// <param name="title">文字情報</param>
        public void AddPrimaryItemInfo (int index, string title)
        {
            // The item takes the current counter value and the counter then advances; with the
            // counter at 1003 the item gets 1003 and the counter becomes 1004.
            ElectricBoardTypeSettingPrimaryItemInfo itemInfo = new ElectricBoardTypeSettingPrimaryItemInfo ();
            itemInfo.ItemTitle = title;
            itemInfo.ItemId = nextPrimaryItemId;
            nextPrimaryItemId++;
            
            // Insert accepts 0 through Count; the counter has already advanced, so an index
            // outside that range throws ArgumentOutOfRangeException after the ID number is used
            // up.
            primaryItemList.Insert (index, itemInfo);
        }

        /// <summary>
		/// 指定された文字情報で、新しい一次選択情報をリストに挿入します。
		/// </summary>
		/// <param name="title">文字情報</param>
        public void AddPrimaryItemInfo (string title, UInt32 id)
        {
            // The ID is taken as given and the counter is left as it is, so this overload suits
            // rebuilding items whose IDs are already known; UpdateNextItemID moves the counter
            // past such IDs afterwards.
            ElectricBoardTypeSettingPrimaryItemInfo itemInfo = new ElectricBoardTypeSettingPrimaryItemInfo ();
            itemInfo.ItemTitle = title;
            itemInfo.ItemId = id;
            
            primaryItemList.Add (itemInfo);
        }
        
        /// <summary>
		/// 指定された文字情報で、新しい一次選択情報をリストに挿入します。
		/// </summary>
		/// <param name="title">文字情報</param>
        public void AddPrimaryItemInfo (string title)
        {
            // Appends at the end with an auto ID and advances the counter, as in the index
            // overload.
            ElectricBoardTypeSettingPrimaryItemInfo itemInfo = new ElectricBoardTypeSettingPrimaryItemInfo ();
            itemInfo.ItemTitle = title;
            itemInfo.ItemId = nextPrimaryItemId;
            nextPrimaryItemId++;
            
            primaryItemList.Add (itemInfo);
        }

        /// <summary>
        /// 指定されたIDに対応する一次選択情報を返します。
        /// </summary>
        /// <param name="itemId">一次選択ID</param>
        /// <param name="itemInfo">一次選択情報</param>
        /// <returns>一次選択情報が見つかった場合はtrue</returns>
        public bool TryGetPrimaryItemInfo(UInt32 itemId, ref ElectricBoardTypeSettingPrimaryItemInfo itemInfo)
        {
            // Returns the first item whose ID matches; on a miss itemInfo is left untouched, so
            // the caller's starting value survives.
            foreach(ElectricBoardTypeSettingPrimaryItemInfo selectedItemInfo in primaryItemList)
            {
                if(selectedItemInfo.ItemId == itemId)
                {
                    itemInfo = selectedItemInfo;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 指定された一次選択情報を含んでいるか否かを返します。
        /// </summary>
        /// <param name="itemTitle">一次選択情報のタイトル</param>
        /// <returns>一次選択情報を含む場合はtrue、含んでいない場合はfalse</returns>
        public bool ContainsPrimaryItem(string itemTitle)
        {
            // Only the bool result is needed; the dummy just receives the found ID.
            UInt32 exceptIdForDummy = 0;
            return TryGetPrimaryItemID(itemTitle, ref exceptIdForDummy);
        }

        /// <summary>
        /// 指定された一次選択情報を含んでいるか否かを返します。
        /// </summary>
        /// <param name="itemId">一次選択ID</param>
        /// <returns>一次選択情報を含む場合はtrue、含んでいない場合はfalse</returns>
        public bool ContainsPrimaryItem(UInt32 itemId)
        {
            // Scans by ID only and stops at the first hit; an empty list gives false.
            foreach(ElectricBoardTypeSettingPrimaryItemInfo selectedItemInfo in primaryItemList)
            {
                if(selectedItemInfo.ItemId == itemId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 指定の名称と一致する一次選択情報の情報を返します。除外ID群内の名称は検索から除外します（省く）。
        /// </summary>
        /// <param name="itemTitle">一次選択情報のタイトル</param>
        /// <param name="itemId">一次選択ID</param>
        /// <param name="exclusionItemIDs">除外する一次選択ID群</param>
        /// <returns>一次選択情報が見つかった場合はtrue</returns>
        public bool TryGetPrimaryItemID(string itemTitle, ref UInt32 itemId, List<UInt32> exclusionItemIDs)
        {
            // Titles are compared with string ==, which is ordinal and case-sensitive. A match
            // whose ID is excluded is skipped and the scan goes on, so the first match not
            // excluded wins: titles A(1000) and A(1005) with exclusions [1000] give 1005 and true.
            // A null exclusion list excludes nothing.
            foreach(ElectricBoardTypeSettingPrimaryItemInfo selectedItemInfo in primaryItemList)
            {
                if(selectedItemInfo.ItemTitle == itemTitle)
                {
                    if(exclusionItemIDs != null)
                    {
                        if(exclusionItemIDs.Contains(selectedItemInfo.ItemId))
                        {
                            continue;
                        }
                    }
                    itemId = selectedItemInfo.ItemId;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 指定の名称と一致する一次選択情報の情報を返します。
        /// </summary>
        /// <param name="itemTitle">一次選択情報のタイトル</param>
        /// <param name="itemId">一次選択ID</param>
        /// <returns>一次選択情報が見つかった場合はtrue</returns>
        public bool TryGetPrimaryItemID(string itemTitle, ref UInt32 itemId)
        {
            // Passing null for the exclusions makes this the plain first-match-by-title search.
            return TryGetPrimaryItemID(itemTitle, ref itemId, null);
        }

        /// <summary>
        /// 指定のIDと一致する一次選択情報の名称を返します。
        /// </summary>
        /// <param name="itemId">一次選択情報ID</param>
        /// <param name="itemTitle">一次選択情報のタイトル</param>
        /// <returns>一次選択情報が見つかった場合はtrue</returns>
        public bool TryGetPrimaryItemTitle(UInt32 itemId, ref string itemTitle)
        {
            // On a miss itemTitle is left as the caller passed it.
            foreach(ElectricBoardTypeSettingPrimaryItemInfo selectedItemInfo in primaryItemList)
            {
                if(selectedItemInfo.ItemId == itemId)
                {
                    itemTitle = selectedItemInfo.ItemTitle;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 使用されている一次選択IDのリストを返します。
        /// </summary>
        /// <returns>使用されている一次選択IDのリスト</returns>
        public List<UInt32> GetUsedPrimaryItemIDs()
        {
            // IDs come out in list order, and repeated IDs stay repeated, so the result can be
            // compared with other ID lists item by item.
            List<UInt32> usedIDList = new List<UInt32>();
            foreach(ElectricBoardTypeSettingPrimaryItemInfo selectedItemInfo in primaryItemList)
            {
                usedIDList.Add(selectedItemInfo.ItemId);
            }
            
            return usedIDList;
        }
        
        /// <summary>
        /// 一次選択情報に登録されている名称の重複している名称とそのIDリストの辞書を返します。
        /// </summary>
        /// <returns>一次選択情報に登録されている名称の重複している名称とそのIDコレクションの辞書</returns>
        public Dictionary<string, UInt32Collection> GetMultiplePrimaryItemTitleIDs()
        {
            // First pass groups every primary ID under its title, in list order.
            Dictionary<string, UInt32Collection> tempTitleIDCollectionDictionary = new Dictionary<string, UInt32Collection>();
            
            foreach(ElectricBoardTypeSettingPrimaryItemInfo selectedItemInfo in primaryItemList)
            {
                // A null title would make ContainsKey throw ArgumentNullException, since
                // Dictionary does not accept null keys.
                if(!tempTitleIDCollectionDictionary.ContainsKey(selectedItemInfo.ItemTitle))
                {
                    tempTitleIDCollectionDictionary[selectedItemInfo.ItemTitle] = new UInt32Collection();
                }
                tempTitleIDCollectionDictionary[selectedItemInfo.ItemTitle].Add(selectedItemInfo.ItemId);
            }
            
            Dictionary<string, UInt32Collection> titleIDCollectionDictionary = new Dictionary<string, UInt32Collection>();
            // Second pass keeps only titles used at least twice; titles A(1000), B(1001), A(1002)
            // give one entry, A with [1000, 1002].
            foreach(string title in tempTitleIDCollectionDictionary.Keys)
            {
                if(tempTitleIDCollectionDictionary[title].Count >= 2)
                {
                    titleIDCollectionDictionary[title] = tempTitleIDCollectionDictionary[title];
                }
            }
            
            return titleIDCollectionDictionary;
        }
        
        /// <summary>[1.2.0以前との互換用]一次選択リストの情報のIDを別名で保存されていたものも含めて2024α迄保存されているIDと重複が無い値に修正して、最後に選択した一次選択項目IDを含めて割り当て済みとなっているIDの修正を行います。
        /// </summary>
        public void RevisePrimaryItemIDsFor2024Alpha()
        {
            // Step one lifts the counter above every stored primary ID, so the renumbering below
            // cannot hand out an ID already in use.
            UInt32 roundedMaxId = 0;
            foreach(ElectricBoardTypeSettingPrimaryItemInfo itemInfo in primaryItemList)
            {
                if(roundedMaxId < itemInfo.ItemId)
                {
                    roundedMaxId = itemInfo.ItemId;
                }
            }
            // With IDs 1000, 1001 and 1000 the maximum is 1001, so roundedMaxId is 1002; the
            // counter only rises and is never lowered. With no items roundedMaxId is 1, which
            // lifts only a counter of 0.
            ++roundedMaxId;
            if(nextPrimaryItemId < roundedMaxId)
            {
                nextPrimaryItemId = roundedMaxId;
            }
            
            
            // Step two walks the list in order, remembering each ID already seen.
            HashSet<UInt32> usedValueHashSet = new HashSet<uint>();
            foreach(ElectricBoardTypeSettingPrimaryItemInfo itemInfo in primaryItemList)
            {
                // The first item with an ID keeps it and each later repeat gets the next counter
                // value; for IDs 1000, 1001, 1000 and counter 1002, the third item becomes 1002
                // and the counter 1003.
                if(usedValueHashSet.Contains(itemInfo.ItemId))
                {
                    itemInfo.ItemId = nextPrimaryItemId;
                    nextPrimaryItemId++;
                }
                usedValueHashSet.Add(itemInfo.ItemId);
            }
        }
        
        /// <summary>
		/// 指定された文字情報で、新しい二次選択情報を指定の位置に挿入します。
		/// </summary>
		/// <param name="index">挿入位置</param>
		/// <param name="title">文字情報</param>
		/// <param name="type">二次選択情報の種類</param>
        public void AddSecondaryItemInfo (int index, string title, ElectricBoardTypeSettingSecondaryItemType type)
        {
            // Same numbering as the primary index overload: the item takes the counter value and
            // the counter advances before Insert runs.
            ElectricBoardTypeSettingSecondaryItemInfo itemInfo = ElectricBoardTypeSettingSecondaryItemInfo.CreateInstance (title, type, nextSecondaryItemId);
            nextSecondaryItemId++;
            secondaryItemList.Insert (index, itemInfo);
        }

        /// <summary>
		/// 指定された文字情報で、新しい二次選択情報をリストに挿入します。
		/// </summary>
		/// <param name="title">文字情報</param>
		/// <param name="type">二次選択情報の種類</param>
        public void AddSecondaryItemInfo (string title, ElectricBoardTypeSettingSecondaryItemType type, UInt32 id)
        {
            // Caller-supplied ID; the counter is not touched.
            ElectricBoardTypeSettingSecondaryItemInfo itemInfo =  ElectricBoardTypeSettingSecondaryItemInfo.CreateInstance (title, type, id);
            secondaryItemList.Add (itemInfo);
        }
        
        /// <summary>
		/// 指定された文字情報で、新しい二次選択情報をリストに挿入します。
		/// </summary>
		/// <param name="title">文字情報</param>
		/// <param name="type">二次選択情報の種類</param>
        public void AddSecondaryItemInfo (string title, ElectricBoardTypeSettingSecondaryItemType type)
        {
            // Appends at the end with an auto ID and advances the counter.
            ElectricBoardTypeSettingSecondaryItemInfo itemInfo =  ElectricBoardTypeSettingSecondaryItemInfo.CreateInstance (title, type, nextSecondaryItemId);
            nextSecondaryItemId++;
            secondaryItemList.Add (itemInfo);
        }

        /// <summary>
        /// 指定された名称と二次選択情報の種類が一致する二次選択情報の情報を返します。除外ID群内のIDは検索から除外します（省く）。
        /// </summary>
        /// <param name="itemTitle">二次選択情報のタイトル</param>
        /// <param name="itemType">二次選択情報の項目種類</param>
        /// <param name="itemInfo">二次選択情報</param>
        /// <param name="exclusionItemIDs">除外する項目ID群</param>
        /// <returns>二次選択情報が見つかった場合はtrue</returns>
        public bool TryGetSecondaryItemInfo(string itemTitle, ElectricBoardTypeSettingSecondaryItemType itemType, ref ElectricBoardTypeSettingSecondaryItemInfo itemInfo, List<UInt32> exclusionItemIDs)
        {
            // Title and type must both match; title A typed Free and title A typed CircuitNumber
            // are different items here. Excluded IDs are skipped and the scan continues, as in the
            // primary ID search.
            foreach(ElectricBoardTypeSettingSecondaryItemInfo selectedItemInfo in secondaryItemList)
            {
                if(selectedItemInfo.ItemTitle == itemTitle && selectedItemInfo.ItemType == itemType)
                {
                    if(exclusionItemIDs != null)
                    {
                        if(exclusionItemIDs.Contains(selectedItemInfo.ItemId))
                        {
                            continue;
                        }
                    }
                    itemInfo = selectedItemInfo;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 指定された二次選択情報の種類の二次選択情報の情報を返します。
        /// </summary>
        /// <param name="itemType">二次選択情報の項目種類</param>
        /// <param name="itemInfo">二次選択情報</param>
        /// <returns>二次選択情報が見つかった場合はtrue</returns>
        public bool TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType itemType, ref ElectricBoardTypeSettingSecondaryItemInfo itemInfo)
        {
            // Returns the first item of the type in list order; later items of the same type are
            // not reachable through this overload.
            foreach(ElectricBoardTypeSettingSecondaryItemInfo selectedItemInfo in secondaryItemList)
            {
                if(selectedItemInfo.ItemType == itemType)
                {
                    itemInfo = selectedItemInfo;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 指定のIDと一致する二次選択情報情報を返します。
        /// </summary>
        /// <param name="itemId">二次選択情報ID</param>
        /// <param name="itemInfo">二次選択情報</param>
        /// <returns>二次選択情報が見つかった場合はtrue</returns>
        public bool TryGetSecondaryItemInfo(UInt32 itemId, ref ElectricBoardTypeSettingSecondaryItemInfo itemInfo)
        {
            // First item with this ID; itemInfo is left untouched on a miss.
            foreach(ElectricBoardTypeSettingSecondaryItemInfo selectedItemInfo in secondaryItemList)
            {
                if(selectedItemInfo.ItemId == itemId)
                {
                    itemInfo = selectedItemInfo;
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// 指定された二次選択情報を含んでいるか否かを返します。
        /// </summary>
        /// <param name="itemTitle">二次選択情報のタイトル</param>
        /// <returns>二次選択情報を含む場合はtrue、含んでいない場合はfalse</returns>
        public bool ContainsSecondaryItem(string itemTitle)
        {
            // This title check goes through TryGetSecondaryItemID, which ignores the item type, so
            // a title under any type counts.
            UInt32 exceptIdForDummy = 0;
            return TryGetSecondaryItemID(itemTitle, ref exceptIdForDummy);
        }

        /// <summary>
        /// 指定された二次選択情報を含んでいるか否かを返します。
        /// </summary>
        /// <param name="itemType">二次選択情報の項目種類</param>
        /// <returns>二次情報を含む場合はtrue、含んでいない場合はfalse</returns>
        public bool ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType itemType)
        {
            // Type only; the title is not looked at.
            foreach(ElectricBoardTypeSettingSecondaryItemInfo itemInfo in secondaryItemList)
            {
                if(itemInfo.ItemType == itemType)
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// 指定された二次選択情報を含んでいるか否かを返します。
        /// </summary>
        /// <param name="itemId">二次選択情報の項目ID</param>
        /// <returns>二次情報を含む場合はtrue、含んでいない場合はfalse</returns>
        public bool ContainsSecondaryItem(UInt32 itemId)
        {
            // ID only; an empty list gives false.
            foreach(ElectricBoardTypeSettingSecondaryItemInfo itemInfo in secondaryItemList)
            {
                if(itemInfo.ItemId == itemId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 指定の名称と一致する二次選択情報のIDを返します。除外ID群内の名称は検索から除外します（省く）。
        /// </summary>
        /// <param name="itemTitle">二次選択情報のタイトル</param>
        /// <param name="itemId">二次選択情報ID</param>
        /// <param name="exclusionItemIDs">除外するIDのリスト</param>
        /// <returns>二次選択情報が見つかった場合はtrue</returns>
        public bool TryGetSecondaryItemID(string itemTitle, ref UInt32 itemId, List<UInt32> exclusionItemIDs)
        {
            // Matches on title alone, ignoring type, so the first item with this title of any type
            // is returned unless its ID is excluded.
            foreach(ElectricBoardTypeSettingSecondaryItemInfo selectedItemInfo in secondaryItemList)
            {
                if(selectedItemInfo.ItemTitle == itemTitle)
                {
                    if(exclusionItemIDs != null)
                    {
                        if(exclusionItemIDs.Contains(selectedItemInfo.ItemId))
                        {
                            continue;
                        }
                    }
                    itemId = selectedItemInfo.ItemId;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 指定の名称と一致する二次選択情報のIDを返します。
        /// </summary>
        /// <param name="itemTitle">二次選択情報のタイトル</param>
        /// <param name="itemId">二次選択情報ID</param>
        /// <returns>二次選択情報が見つかった場合はtrue</returns>
        public bool TryGetSecondaryItemID(string itemTitle, ref UInt32 itemId)
        {
            // Null exclusions make this a plain first-match-by-title search.
            return TryGetSecondaryItemID(itemTitle, ref itemId, null);
        }

        /// <summary>
        /// 指定のIDと一致する二次選択情報の名称を返します。
        /// </summary>
        /// <param name="itemId">二次選択情報ID</param>
        /// <param name="itemTitle">二次選択情報のタイトル</param>
        /// <returns>二次選択情報が見つかった場合はtrue</returns>
        public bool TryGetSecondaryItemTitle(UInt32 itemId, ref string itemTitle)
        {
            // On a miss itemTitle keeps the caller's value.
            foreach(ElectricBoardTypeSettingSecondaryItemInfo selectedItemInfo in secondaryItemList)
            {
                if(selectedItemInfo.ItemId == itemId)
                {
                    itemTitle = selectedItemInfo.ItemTitle;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 使用されている二次選択IDのリストを返します。
        /// </summary>
        /// <returns>使用されている二次選択IDのリスト</returns>
        public List<UInt32> GetUsedSecondaryItemIDs()
        {
            // List order, repeats kept, as in GetUsedPrimaryItemIDs.
            List<UInt32> usedIDList = new List<UInt32>();
            foreach(ElectricBoardTypeSettingSecondaryItemInfo selectedItemInfo in secondaryItemList)
            {
                usedIDList.Add(selectedItemInfo.ItemId);
            }
            
            return usedIDList;
        }
        
        /// <summary>
        /// 二次選択情報に登録されている項目の種類と名称の重複している名称とそのIDコレクションの辞書を返します。
        /// </summary>
        /// <returns>二次選択情報に登録されている項目の種類と名称の重複している名称とそのIDコレクションの辞書</returns>
        public Dictionary<(string title, ElectricBoardTypeSettingSecondaryItemType type), UInt32Collection> GetMultipleSecondaryItemTitleTypeIDs()
        {
            // The key is a (title, type) tuple; tuples compare field by field, so the same title
            // under two types forms two groups, and a null title is an ordinary key here.
            Dictionary<(string title, ElectricBoardTypeSettingSecondaryItemType type), UInt32Collection> tempTitleTypeIDCollectionDictionary = new Dictionary<(string title, ElectricBoardTypeSettingSecondaryItemType type), UInt32Collection>();
            
            (string title, ElectricBoardTypeSettingSecondaryItemType type) titleType;
            foreach(ElectricBoardTypeSettingSecondaryItemInfo selectedItemInfo in secondaryItemList)
            {
                // Each item is filed under its own title and type pair.
                titleType = (selectedItemInfo.ItemTitle, selectedItemInfo.ItemType);
                if(!tempTitleTypeIDCollectionDictionary.ContainsKey(titleType))
                {
                    tempTitleTypeIDCollectionDictionary[titleType] = new UInt32Collection();
                }
                tempTitleTypeIDCollectionDictionary[titleType].Add(selectedItemInfo.ItemId);
            }
            
            Dictionary<(string title, ElectricBoardTypeSettingSecondaryItemType type), UInt32Collection> titleTypeIDCollectionDictionary = new Dictionary<(string title, ElectricBoardTypeSettingSecondaryItemType type), UInt32Collection>();
            // Only pairs seen at least twice are returned; A/Free(1000), A/CircuitNumber(1001) and
            // A/Free(1002) give one entry, A/Free with [1000, 1002].
            foreach(var temp in tempTitleTypeIDCollectionDictionary.Keys)
            {
                if(tempTitleTypeIDCollectionDictionary[temp].Count >= 2)
                {
                    titleTypeIDCollectionDictionary[temp] = tempTitleTypeIDCollectionDictionary[temp];
                }
            }
            
            return titleTypeIDCollectionDictionary;
        }
        
        /// <summary>旧以前のバージョンとの互換用。システム図の複数連続はシステム図欄への出力時の並べにて対応するものとして、隣り合ったシステム図欄を連続したものに修正した二次選択項目のリストを返します。
        /// </summary>
        public List<ElectricBoardTypeSettingSecondaryItemInfo> GetDataLinkAutomateSecondaryItemList()
        {
            // Consecutive SystemDiagram items are buffered in tempSecondaryItemList until another
            // item type ends the run.
            List<ElectricBoardTypeSettingSecondaryItemInfo> tempSecondaryItemList;
            List<ElectricBoardTypeSettingSecondaryItemInfo> currentSecondaryItemList = new List<ElectricBoardTypeSettingSecondaryItemInfo>();
            tempSecondaryItemList = new List<ElectricBoardTypeSettingSecondaryItemInfo>();
            
            foreach(ElectricBoardTypeSettingSecondaryItemInfo oldItemInfo in secondaryItemList)
            {
                // A SystemDiagram item only joins the current run; it is written out when the run
                // ends.
                if(oldItemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.SystemDiagram)
                {
                    tempSecondaryItemList.Add(oldItemInfo);
                    continue;
                }
                
                // A non-diagram item closes any open run: a run of two or more becomes one new
                // combined item in place of all its members, and a run of one keeps its original
                // item.
                if(tempSecondaryItemList.Count > 0)
                {
                    if(tempSecondaryItemList.Count >= 2)
                    {
                        currentSecondaryItemList.Add(new ElectricBoardTypeSettingSecondaryCombinedSystemDiagramItemInfo());
                    }
                    else
                    {
                        currentSecondaryItemList.Add(tempSecondaryItemList[0]);
                    }
                    tempSecondaryItemList.Clear();
                }
                
                // The non-diagram item itself is always kept, after whatever its preceding run
                // produced.
                currentSecondaryItemList.Add(oldItemInfo);
            }
            
            // A run that reaches the end of the list is never closed inside the loop, so it is
            // flushed here with the same rule. Free, SD, SD, SD, CircuitNumber, SD becomes Free,
            // Combined, CircuitNumber, SD.
            if(tempSecondaryItemList.Count >= 2)
            {
                currentSecondaryItemList.Add(new ElectricBoardTypeSettingSecondaryCombinedSystemDiagramItemInfo());
            }
            else if(tempSecondaryItemList.Count == 1)
            {
                currentSecondaryItemList.Add(tempSecondaryItemList[0]);
            }
            
            // The result is a new list and secondaryItemList is left unchanged; apart from the
            // combined items, the entries are the same objects as in the stored list.
            return currentSecondaryItemList;
        }
        
        
        /// <summary>
        /// 分電盤編集表（ElectricBoardManagementTable）向けに、二次選択情報を項目情報として返します。
        /// </summary>
        public bool TryGetItemInfo(UInt32 itemId, ref ElectricBoardTypeSettingItemInfo itemInfo)
        {
            // Initialised because a ref argument must be definitely assigned; only a successful
            // lookup replaces it.
            ElectricBoardTypeSettingSecondaryItemInfo secondaryItemInfo = null;
            if (!TryGetSecondaryItemInfo(itemId, ref secondaryItemInfo))
            {
                return false;
            }
            // The result is a new item info built from the secondary item, not the stored object.
            itemInfo = ToItemInfo(secondaryItemInfo);
            return true;
        }

        /// <summary>
        /// 分電盤編集表向けに、項目種類が一致する最初の二次選択情報を項目情報として返します。
        /// </summary>
        public bool TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem itemType, ref ElectricBoardTypeSettingItemInfo itemInfo)
        {
            // Each item is converted before the type comparison, so the match is on the mapped
            // type; asking for Normal finds the first item whose type name has no SystemItem
            // counterpart.
            foreach (ElectricBoardTypeSettingSecondaryItemInfo selectedItemInfo in secondaryItemList)
            {
                ElectricBoardTypeSettingItemInfo candidate = ToItemInfo(selectedItemInfo);
                if (candidate.ItemType == itemType)
                {
                    itemInfo = candidate;
                    return true;
                }
            }
            return false;
        }

        /// <summary>分電盤編集表の列：二次選択情報を並び順のまま項目情報にしたリストを返します（毎回新しいリスト）。</summary>
        public List<ElectricBoardTypeSettingItemInfo> ItemList
        {
            get
            {
                // A new list with new item infos is built on every get, so adding, removing or
                // editing entries does not reach secondaryItemList.
                List<ElectricBoardTypeSettingItemInfo> itemList = new List<ElectricBoardTypeSettingItemInfo>();
                foreach (ElectricBoardTypeSettingSecondaryItemInfo secondaryItemInfo in secondaryItemList)
                {
                    itemList.Add(ToItemInfo(secondaryItemInfo));
                }
                return itemList;
            }
        }

        /// <summary>分電盤編集表向けに、項目種類の二次選択情報を含むか否かを返します。</summary>
        public bool ContainsItem(ElectricBoardTypeSettingItemInfo.SystemItem itemType)
        {
            // Only the bool is used; the found item info is thrown away.
            ElectricBoardTypeSettingItemInfo itemInfo = null;
            return TryGetItemInfo(itemType, ref itemInfo);
        }

        /// <summary>分電盤編集表向けの TryGetSecondaryItemTitle です。</summary>
        public bool TryGetItemTitle(UInt32 itemId, ref string itemTitle)
        {
            // Looks up by ID in the secondary list, the same list ItemList is built from.
            return TryGetSecondaryItemTitle(itemId, ref itemTitle);
        }

        /// <summary>分電盤編集表向けの TryGetSecondaryItemID です。</summary>
        public bool TryGetItemID(string itemTitle, ref UInt32 itemId)
        {
            // Matches on title alone, ignoring type, as TryGetSecondaryItemID does.
            return TryGetSecondaryItemID(itemTitle, ref itemId);
        }

        /// <summary>
        /// 二次選択情報を項目情報に写します。種類は同じ名前の項目に（添え字キーは添え字に）、無ければ Normal にします。
        /// </summary>
        private static ElectricBoardTypeSettingItemInfo ToItemInfo(ElectricBoardTypeSettingSecondaryItemInfo secondaryItemInfo)
        {
            // Title and ID are carried over unchanged; only the type needs a conversion.
            ElectricBoardTypeSettingItemInfo itemInfo = new ElectricBoardTypeSettingItemInfo();
            itemInfo.ItemTitle = secondaryItemInfo.ItemTitle;
            itemInfo.ItemId = secondaryItemInfo.ItemId;
            // Only CircuitNumberSubscriptKey is renamed, to CircuitNumberSubscript; every other
            // secondary type is looked up under its own enum name.
            string name = secondaryItemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptKey
                ? ElectricBoardTypeSettingItemInfo.SystemItem.CircuitNumberSubscript.ToString()
                : secondaryItemInfo.ItemType.ToString();
            ElectricBoardTypeSettingItemInfo.SystemItem itemType;
            // This TryParse overload is case-sensitive, so the names must match exactly;
            // CircuitNumberSubscriptKey maps to CircuitNumberSubscript, and a name missing from
            // SystemItem falls back to Normal.
            itemInfo.ItemType = Enum.TryParse(name, out itemType) ? itemType : ElectricBoardTypeSettingItemInfo.SystemItem.Normal;
            return itemInfo;
        }

        /// <summary>
		/// 文字列に変換して返します。
		/// </summary>
		/// <returns>名称</returns>
        public override string ToString ()
        {
            return typeName;
        }

        /// <summary>
        /// 一次選択情報と二次選択情報で最大のIDよりプラスしたIDで次の新規追加時のIDを更新します。
        /// </summary>
        public void UpdateNextItemID()
        {
            // The highest primary ID is found by a linear scan; an empty list leaves it at 0.
            UInt32 maxPrimaryID = 0;
            foreach(ElectricBoardTypeSettingPrimaryItemInfo itemInfo in primaryItemList)
            {
                if(maxPrimaryID < itemInfo.ItemId)
                {
                    maxPrimaryID = itemInfo.ItemId;
                }
            }

            // The floor keeps the counter at 1001 or above: IDs 5 and 12 give 1001, IDs 5 and 1003
            // give 1004, and an empty list gives 1001.
            if (maxPrimaryID < 1000)
            {
                maxPrimaryID = 1000;
            }
            
            nextPrimaryItemId = maxPrimaryID + 1;

            
            // Secondary IDs are scanned separately and follow the same floor rule, so the two
            // counters do not affect each other.
            UInt32 maxSecondaryID = 0;
            foreach(ElectricBoardTypeSettingSecondaryItemInfo itemInfo in secondaryItemList)
            {
                if(maxSecondaryID < itemInfo.ItemId)
                {
                    maxSecondaryID = itemInfo.ItemId;
                }
            }

            if (maxSecondaryID < 1000)
            {
                maxSecondaryID = 1000;
            }
            
            nextSecondaryItemId = maxSecondaryID + 1;

        }
        
        /// <summary>
        /// 保存されたデータを読み込みます。
        /// </summary>
        /// <param name="settingsProvider">プロパティプロバイダー</param>
        /// <param name="key">キー</param>
        /// <param name="version">version1:1.2.0以前, version2:2024 α－ζ, version3:2024 η－, </param>
        public void Load(SettingsProvider settingsProvider, string key, int version)
        {
            // Every temporary is initialised first because it is passed by ref.
            string tempTypeName = "";
            string typeNameKey = key + ("TypeName");
            settingsProvider.GetValue(typeNameKey, ref tempTypeName);
            typeName = tempTypeName;
            
            UInt32 tempTypeId = 0;
            string typeIdKey = key + ("TypeId");
            settingsProvider.GetValue(typeIdKey, ref tempTypeId);
            typeId = tempTypeId;
            
            
            // The count comes before the item blocks, so the loop below knows how many indexed
            // sub-keys to read.
            int primaryItemCount = 0;
            string primaryItemCountKey = key + ("PrimaryItemCount");
            settingsProvider.GetValue(primaryItemCountKey, ref primaryItemCount);
            
            for(int primaryItemIndex = 0; primaryItemIndex < primaryItemCount; primaryItemIndex++)
            {
                // The key layout must match Save. For example, key "B0." and index 3 give
                // "B0.PrimaryItemInfo3.". The trailing valvavan separates the item's own field names.
                string primaryItemInfoKey = key + ("PrimaryItemInfo") + primaryItemIndex + ("" + ".");
                
                // Loaded items are appended to the current list, so on an instance that already
                // holds items the loaded ones come after them.
                ElectricBoardTypeSettingPrimaryItemInfo primaryItem = new ElectricBoardTypeSettingPrimaryItemInfo ();
                primaryItem.Load (settingsProvider, primaryItemInfoKey, version);
                primaryItemList.Add (primaryItem);
            }
            
            
            int itemCount = 0;
            string itemCountKey = key + ("ItemCount");
            settingsProvider.GetValue(itemCountKey, ref itemCount);
            
            for(int itemIndex = 0; itemIndex < itemCount; itemIndex++)
            {
                string itemInfoKey = key + ("ItemInfo") + itemIndex + ("" + ".");
                
                // A placeholder item is created and then overwritten by its own Load; the version
                // is passed down so the item can read older layouts.
                ElectricBoardTypeSettingSecondaryItemInfo item = ElectricBoardTypeSettingSecondaryItemInfo.CreateInstance("", ElectricBoardTypeSettingSecondaryItemType.Free, 0);
                item.Load (settingsProvider, itemInfoKey, version);
                secondaryItemList.Add (item);
            }
            
            // Save does not store the counters, so they are rebuilt from the loaded IDs; this has
            // to come after both lists are filled.
            UpdateNextItemID();
            
            // Renumbering runs only for version 3, and after the counter update, so any reassigned
            // ID starts above every loaded primary ID.
            if(version == 3)
            {
                RevisePrimaryItemIDsFor2024Alpha();
            }
        }

        /// <summary>
        /// 設定内容を保存します。
        /// </summary>
        /// <param name="settingsProvider">プロパティプロバイダー</param>
        /// <param name="key">キー</param>
        public void Save(SettingsProvider settingsProvider, string key)
        {
            {
                // Key layout: key plus TypeName, TypeId, PrimaryItemCount, PrimaryItemInfo{i}.,
                // ItemCount and ItemInfo{i}.; Load reads the same names, so a rename here must be
                // made there too.
                string itemKey = key + ("TypeName");
                settingsProvider.SetValue(itemKey, typeName);
            }
            
            {
                string itemKey = key + ("TypeId");
                settingsProvider.SetValue<UInt32>(itemKey, typeId);
            }
            
            {
                // The count is written before the items so Load knows how many item blocks follow.
                string itemKey = key + ("PrimaryItemCount");
                settingsProvider.SetValue(itemKey, primaryItemList.Count);
            }
            
            // Each item's list position becomes its key index, so items are saved and reloaded in
            // the same order.
            for(int primaryItemIndex = 0; primaryItemIndex < primaryItemList.Count; primaryItemIndex++)
            {
                string primaryItemInfoKey = key + ("PrimaryItemInfo") + primaryItemIndex + ("" + ".");
                
                primaryItemList[primaryItemIndex].Save(settingsProvider, primaryItemInfoKey);
            }
            
            
            {
                string itemKey = key + ("ItemCount");
                settingsProvider.SetValue(itemKey, secondaryItemList.Count);
            }
            
            // Secondary items follow the same indexed pattern under ItemInfo{i}.
            for(int itemIndex = 0; itemIndex < secondaryItemList.Count; itemIndex++)
            {
                string itemInfoKey = key + ("ItemInfo") + itemIndex + ("" + ".");
                
                secondaryItemList[itemIndex].Save(settingsProvider, itemInfoKey);
            }
        }

        /// <summary>
        /// 保存されたデータを読み込みます。
        /// </summary>
        /// <param name="reader">辞書読み込みクラス</param>
        /// <param name="key">キー</param>
        public void Read(DictionaryReader reader, string key)
        {
            {
                // Read mirrors Write. It takes no version and does not renumber primary IDs; it
                // only rebuilds the counters at the end.
                string tempTypeName = "";
                reader.ReadString(key + ("TypeName"), ref tempTypeName);
                typeName = tempTypeName;
            }
            
            {
                UInt32 tempTypeId = 0;
                reader.ReadUInt32(key + ("TypeId"), ref tempTypeId);
                typeId = tempTypeId;
            }
            
            int primaryItemCount = 0;
            reader.ReadInt32(key + ("PrimaryItemCount"), ref primaryItemCount);
            
            for(int primaryItemIndex = 0; primaryItemIndex < primaryItemCount; primaryItemIndex++)
            {
                // string.Format yields the same text as the concatenation used by Save and Load;
                // key B0. and index 3 give B0.PrimaryItemInfo3.
                string primaryItemInfoKey = key + (string.Format("PrimaryItemInfo{0}", primaryItemIndex)) + ("" + ".");
                
                ElectricBoardTypeSettingPrimaryItemInfo primaryItem = new ElectricBoardTypeSettingPrimaryItemInfo ();
                primaryItem.Read (reader, primaryItemInfoKey);
                primaryItemList.Add (primaryItem);
            }
            
            
            int itemCount = 0;
            reader.ReadInt32(key + ("ItemCount"), ref itemCount);
            
            for(int itemIndex = 0; itemIndex < itemCount; itemIndex++)
            {
                string itemInfoKey = key + (string.Format("ItemInfo{0}", itemIndex)) + ("" + ".");
                
                // Same placeholder-then-read pattern as Load; items are appended after any already
                // present.
                ElectricBoardTypeSettingSecondaryItemInfo item = ElectricBoardTypeSettingSecondaryItemInfo.CreateInstance("", ElectricBoardTypeSettingSecondaryItemType.Free, 0);
                item.Read (reader, itemInfoKey);
                secondaryItemList.Add (item);
            }
            
            // Counters are not part of the written data, so they are derived from the IDs just
            // read.
            UpdateNextItemID();
        }

        /// <summary>
        /// 設定内容を保存します。
        /// </summary>
        /// <param name="writer">テキスト保存クラス</param>
        /// <param name="key">キー</param>
        public void Write(DictionaryWriter writer, string key)
        {
            {
                // The key names match those used by Read, in the same order: type fields, count,
                // then indexed items.
                string itemKey = key + ("TypeName");
                string itemValue = typeName;
                writer.WriteString(itemKey, itemValue);
            }
            
            {
                string itemKey = key + ("TypeId");
                UInt32 itemValue = typeId;
                writer.WriteUInt32(itemKey, itemValue);
            }
            
            {
                // The count key is assembled in two steps but ends up as key plus
                // PrimaryItemCount, the name Read looks for.
                string itemKey = ("PrimaryItemCount");
                int itemValue = primaryItemList.Count;
                writer.WriteInt32(key + (itemKey), itemValue);
            }
            
            for(int primaryItemIndex = 0; primaryItemIndex < primaryItemList.Count; primaryItemIndex++)
            {
                string primaryItemInfoKey = key + (string.Format("PrimaryItemInfo{0}", primaryItemIndex)) + ("" + ".");
                
                primaryItemList[primaryItemIndex].Write(writer, primaryItemInfoKey);
            }
            
            
            {
                string itemKey = ("ItemCount");
                int itemValue = secondaryItemList.Count;
                writer.WriteInt32(key + (itemKey), itemValue);
            }
            
            // Secondary items are written under ItemInfo{i}. in list order, after their count.
            for(int itemIndex = 0; itemIndex < secondaryItemList.Count; itemIndex++)
            {
                string itemInfoKey = key + (string.Format("ItemInfo{0}", itemIndex)) + ("" + ".");
                
                secondaryItemList[itemIndex].Write(writer, itemInfoKey);
            }
        }
        #endregion
    }
}
