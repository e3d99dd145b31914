/*
 * Holds a dictionary of purpose entries keyed by name, plus an ordering of purpose names and
 * category names, and moves both to and from a key-value SettingsProvider. PurposeInfos loads and
 * saves its entries under flat numbered keys, optionally together with a PartsSubSetInfos that the
 * caller owns. Its stream and file methods wrap those calls by reading or writing a whole
 * SettingsProvider, and every settings load ends by running ConvertElSubsetName. Its other methods
 * look up entries by type, key or sub-set name, and rewrite fields in place for format
 * conversions. PurposeOrder keeps two ordered string lists that it saves under PurposeOrder keys
 * and can top up with category names from a PurposeList. Many methods end with GC.KeepAlive(this),
 * which only keeps the instance reachable up to that call.
 */
using System ;
using System.Collections.Generic ;
using System.IO ;

namespace ValleLia.Tools {

    /// <summary>
    /// Entries are stored under their Name, so two loaded entries with the same Name collapse into
    /// one and the later one wins. Save then writes Infos.Count and renumbers the entries from 0 in
    /// dictionary enumeration order.
    /// </summary>
    public class PurposeInfos {

        /// <summary>
        /// Only Save(SettingsProvider, PartsSubSetInfos) writes this as the "Version" key, and no
        /// Load overload here reads it back.
        /// </summary>
        public const int        Version = 1 ;
		
        /// <summary>
        /// H 系統名をキー
        /// V 系統格納データ
        /// </summary>
        public Dictionary<string, PurposeInfo>  Infos ;

        public PurposeInfos() {
            Infos = new Dictionary<string, PurposeInfo>() ;
        }

        /// <summary>
        /// 設定からのロード
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        public bool Load(SettingsProvider setting, int index, PartsSubSetInfos partsSubSetInfos) {
            // Clearing in place means any other holder of this same dictionary object sees the
            // reload. A null Infos is replaced with a new, empty dictionary.
            if ( Infos != null ) {
                Infos.Clear() ;
            }
            else {
                Infos = new Dictionary<string, PurposeInfo>() ;
            }

            // Sub-sets are read only when the caller passes a PartsSubSetInfos whose dictionary is
            // not null. They are merged into that dictionary without clearing it, so existing
            // sub-sets stay and same-named ones are replaced.
            if ( partsSubSetInfos != null  &&  partsSubSetInfos.Infos != null ) {
                int subCount = 0 ;
                // Key naming: index 0 uses bare keys, and any other index adds the prefix
                // "Item{index}.". For index 2, the count comes from "Item2.SubSetCount" and the
                // fourth sub-set from "Item2.SubSet3".
                if ( index == 0 )
                    setting.GetValue("SubSetCount", ref subCount);
                else {
                    setting.GetValue("Item" + index + ".SubSetCount", ref subCount);
                }
                for ( int index1 = 0 ; index1 < subCount ; index1++ ) {
                    PartsSubSetInfo   partsSubSetInfo = new PartsSubSetInfo() ;
                    if ( index == 0 ) {
                        // A sub-set whose own Load returns false is skipped, so the dictionary can
                        // end up with fewer new entries than SubSetCount.
                        if ( partsSubSetInfo.Load("SubSet" + index1, setting) ) {
                            partsSubSetInfos.Infos[partsSubSetInfo.Name] = partsSubSetInfo ;
                        }
                    }
                    else {
                        if ( partsSubSetInfo.Load("Item" + index + ".SubSet" + index1, setting) ) {
                            partsSubSetInfos.Infos[partsSubSetInfo.Name] = partsSubSetInfo ;
                        }
                    }
                }
            }

            // Purposes use the same prefix scheme. For example, index 3, entry 0 is read from
            // "Item3.Purpose0", and index 0, entry 0 from "Purpose0".
            int count = 0 ;
            if ( index == 0 )
                setting.GetValue("PurposeCount", ref count);
            else {
                setting.GetValue("Item" + index + ".PurposeCount", ref count);
            }
            for ( int index2 = 0 ; index2 < count ; index2++ ) {
                PurposeInfo   purposeInfo = new PurposeInfo() ;
                if ( index == 0 ) {
                    // Indexer assignment is used instead of Add, so a duplicate Name overwrites
                    // rather than throws. Loading names "A", "B", "A" leaves two entries, and the
                    // "A" entry is the third one read.
                    if ( purposeInfo.Load("Purpose" + index2, setting) ) {
                        Infos[purposeInfo.Name] = purposeInfo ;
                    }
                }
                else {
                    if ( purposeInfo.Load("Item" + index + ".Purpose" + index2, setting) ) {
                        Infos[purposeInfo.Name] = purposeInfo ;
                    }
                }
            }

            // Runs after every settings load, so entries come back with the electric sub-set names
            // already swapped whenever the trigger name is present.
            ConvertElSubsetName();

            // Always true: entries that fail to load are skipped, not reported.
            return true ;
        }

        public bool Load(SettingsProvider setting, int index) {
            // Passing null skips the sub-set block entirely, so only purposes are read.
            return Load(setting, index, null) ;
        }

        /// <summary>
        /// 設定からのロード
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        public bool Load(SettingsProvider setting, PartsSubSetInfos partsSubSetInfos) {
            // Behaves like Load(setting, 0, partsSubSetInfos): the same bare keys, the same merge
            // into the caller's sub-set dictionary and the same duplicate-name rule.
            if ( Infos != null ) {
                Infos.Clear() ;
            }
            else {
                Infos = new Dictionary<string, PurposeInfo>() ;
            }


            if ( partsSubSetInfos != null  &&  partsSubSetInfos.Infos != null ) {
                int subCount = 0 ;
                setting.GetValue("SubSetCount", ref subCount);
                for ( int index1 = 0 ; index1 < subCount ; index1++ ) {
                    PartsSubSetInfo   partsSubSetInfo = new PartsSubSetInfo() ;
                    if ( partsSubSetInfo.Load("SubSet" + index1, setting) ) {
                        partsSubSetInfos.Infos[partsSubSetInfo.Name] = partsSubSetInfo ;
                    }
                }
            }

            int count = 0 ;
            setting.GetValue("PurposeCount", ref count);
            for ( int index = 0 ; index < count ; index++ ) {
                PurposeInfo   purposeInfo = new PurposeInfo() ;
                if ( purposeInfo.Load("Purpose" + index, setting) ) {
                    Infos[purposeInfo.Name] = purposeInfo ;
                }
            }

            ConvertElSubsetName();

            return true ;
        }

        /// <summary>
        /// 設定からのロード
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        public bool Load(SettingsProvider setting) {
            // Loads purposes only; any sub-set keys present in the settings are ignored.
            return Load(setting, null) ;
        }

		
		/// <summary>
        /// ファイルからのロード
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool  Load(string filename, PartsSubSetInfos partsSubSetInfos) {
            // Returns false when the file cannot be opened or reading fails. Exceptions are
            // swallowed here, so the caller sees only the flag.
            bool   rc = false ;
            FileStream   file ;
            try {
                file = new FileStream(filename, FileMode.Open, FileAccess.Read) ;
                // Always reads with index 0, so the file is expected to use the bare key names.
                rc = Read(file, 0, partsSubSetInfos) ;
                file.Close() ;
            }
            catch (Exception) {
            }
            GC.KeepAlive(this) ;
            return rc  ;
        }

        public bool  Load(string filename) {
            return Load(filename, null) ;
        }


        /// <summary>
        /// 設定への保存
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        public bool Save(SettingsProvider setting, int index, PartsSubSetInfos partsSubSetInfos) {
            // The count is taken from the dictionary size, and the loop renumbers from 0 in
            // enumeration order, so the numbering written need not match the numbering that was
            // loaded. A null or empty sub-set collection writes a count of 0.
            if ( partsSubSetInfos != null  &&  partsSubSetInfos.Infos != null  &&  partsSubSetInfos.Infos.Count > 0 ) {
                if ( index == 0 )
                    setting.SetValue("SubSetCount", partsSubSetInfos.Infos.Count);
                else {
                    setting.SetValue("Item" + index + ".SubSetCount", partsSubSetInfos.Infos.Count);
                }
                int count1 = 0 ;
                foreach ( PartsSubSetInfo  partsSubSetInfo in partsSubSetInfos.Infos.Values ) {
                    if ( index == 0 )
                        partsSubSetInfo.Save("SubSet" + count1, setting);
                    else {
                        partsSubSetInfo.Save("Item" + index + ".SubSet" + count1, setting);
                    }
                    count1++ ;
                }
            }
            else {
                if ( index == 0 )
                    setting.SetValue("SubSetCount", 0);
                else {
                    setting.SetValue("Item" + index + ".SubSetCount", 0);
                }
            }

            // Purposes follow the same pattern. For index 1 with two entries, this writes
            // "Item1.PurposeCount"=2, then "Item1.Purpose0" and "Item1.Purpose1".
            if ( Infos != null  &&  Infos.Count > 0 ) {
                if ( index == 0 )
                    setting.SetValue("PurposeCount", Infos.Count);
                else {
                    setting.SetValue("Item" + index + ".PurposeCount", Infos.Count);
                }
				
                int count2 = 0 ;
                foreach ( PurposeInfo purposeInfo in Infos.Values ) {
                    if ( index == 0 )
                        purposeInfo.Save("Purpose" + count2, setting);
                    else {
                        purposeInfo.Save("Item" + index + ".Purpose" + count2,
                                         setting);
                    }
                    count2++ ;
                }
            }
			else {
                // An explicit 0 is written here, so a later Load of this index reads a count of
                // zero and loads no purposes.
                if ( index == 0 )
                    setting.SetValue("PurposeCount", 0);
                else {
                    setting.SetValue("Item" + index + ".PurposeCount", 0);
                }
            }

            GC.KeepAlive(this) ;
            return true ;
        }

		public bool Save(SettingsProvider setting, int index) {
            return Save(setting, index, null) ;
        }

        /// <summary>
        /// 設定への保存
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        public bool Save(SettingsProvider setting, PartsSubSetInfos partsSubSetInfos) {
            // Only this overload writes "Version". The indexed overload does not, and neither do
            // Write and the file Save, which go through it.
            setting.SetValue("Version", Version);

            // Same layout as Save(setting, 0, partsSubSetInfos), with bare keys and a 0 count for
            // a missing or empty collection.
            if ( partsSubSetInfos != null  &&  partsSubSetInfos.Infos != null  &&  partsSubSetInfos.Infos.Count > 0 ) {
                setting.SetValue("SubSetCount", partsSubSetInfos.Infos.Count);
                int count1 = 0 ;
                foreach ( PartsSubSetInfo  partsSubSetInfo in partsSubSetInfos.Infos.Values ) {
                    partsSubSetInfo.Save("SubSet" + count1, setting);
                    count1++ ;
                }
            }
			else {
                setting.SetValue("SubSetCount", 0);
            }

            if ( Infos != null  &&  Infos.Count > 0 ) {
                setting.SetValue("PurposeCount", Infos.Count);
                int count2 = 0 ;
                foreach ( PurposeInfo purposeInfo in Infos.Values ) {
                    purposeInfo.Save("Purpose" + count2, setting);
                    count2++ ;
                }
            }
			else {
                setting.SetValue("PurposeCount", 0);
            }
			
			GC.KeepAlive(this) ;
            return true ;
        }

		
		public bool Save(SettingsProvider setting) {
            return Save(setting, null) ;
        }

		
		/// <summary>
        /// ファイルへの保存
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool  Save(string filename, PartsSubSetInfos partsSubSetInfos) {
            // FileMode.Create replaces an existing file. The result is false if the file cannot be
            // created or Write fails, and exceptions are swallowed.
            bool   rc = false ;
            FileStream   file ;
            try {
                file = new FileStream(filename, FileMode.Create, FileAccess.Write) ;
                // Index 0 is used here, matching the file Load, so files always use the bare key
                // names.
                rc = Write(file, 0, partsSubSetInfos) ;
                file.Close() ;
            }
            catch (Exception) {
            }
            GC.KeepAlive(this) ;
            return rc ;
        }

        public bool  Save(string filename) {
            return Save(filename, null) ;
        }

        /// <summary>
        /// ストリームからのロード
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public bool  Read(Stream stream, int index, PartsSubSetInfos partsSubSetInfos) {
            // Parses the whole stream into a fresh SettingsProvider first, then loads from it. A
            // parse or load exception yields false instead of propagating.
            bool   rc = false ;
            SettingsProvider  setting ;
            setting = new SettingsProvider();
            try {
                setting.Read(stream) ;
                rc = Load(setting, index, partsSubSetInfos) ;
            }
            catch (Exception) {
                rc = false ;
            }
            return rc ;
        }

        public bool  Read(Stream stream, int index) {
            return Read(stream, index, null) ;
        }

        public bool  Read(Stream stream, PartsSubSetInfos partsSubSetInfos) {
            // Stream overloads that take no index use 0, which means the bare key names.
            return Read(stream, 0, partsSubSetInfos) ;
        }

        public bool  Read(Stream stream) {
            return Read(stream, null) ;
        }

        /// <summary>
        /// ストリームへの保存
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public bool  Write(Stream stream, int index, PartsSubSetInfos partsSubSetInfos) {
            // The settings are built in memory by Save before setting.Write is called, so this
            // method writes nothing to the stream if Save throws. Any exception yields false.
            bool   rc = false ;
            try {
                SettingsProvider  setting = new SettingsProvider() ;
                Save(setting, index, partsSubSetInfos) ;
                setting.Write(stream) ;
                rc = true ;
            }
            catch (Exception) {
                rc = false ;
            }
            GC.KeepAlive(this) ;
            return rc ;
        }

        public bool  Write(Stream stream, int index) {
            return Write(stream, index, null) ;
        }

        public bool  Write(Stream stream, PartsSubSetInfos partsSubSetInfos) {
            return Write(stream, 0, partsSubSetInfos) ;
        }

        public bool  Write(Stream stream) {
            return Write(stream, null) ;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="source"></param>
        public void Copy(PurposeInfos source) {
            // Always starts from a new dictionary and does not touch the old one. A null source,
            // or one with no entries, leaves this instance empty.
            Infos = new Dictionary<string, PurposeInfo>() ;
            if ( source != null  &&  source.Infos != null ) {
                if ( source.Infos.Count != 0 ) {
                    // Each entry is duplicated into a new PurposeInfo through PurposeInfo.Copy and
                    // stored under the source's key, so later edits to either side's entries stay
                    // separate.
                    foreach ( string name in source.Infos.Keys ) {
                        PurposeInfo   sourcePurposeInfo = source.Infos[name] ;
                        PurposeInfo   purposeInfo = new PurposeInfo() ;
                        purposeInfo.Copy(sourcePurposeInfo) ;
                        Infos[name] = purposeInfo ;
                    }
                    GC.KeepAlive(this) ;
                    return ;
                }
            }
            GC.KeepAlive(this) ;
        }

        /// <summary>
        /// 電気の部位名から該当する系統名を探す
        /// </summary>
        /// <param name="electricSubSetNames"></param>
        /// <returns></returns>
        public string FindNameByElectricSubSetName(List<string>  electricSubSetNames) {
            // Works only when exactly three candidate names are given; null or any other count
            // returns "". Among entries where IsElectric is true, the first in enumeration order
            // whose SubSetName equals any candidate supplies the result. That result is the
            // entry's Name, not its key.
            if ( electricSubSetNames != null  &&  electricSubSetNames.Count == 3 ) {
                foreach ( string key in Infos.Keys ) {
                    if ( Infos[key].IsElectric() ) {
                        foreach ( string electricSubSetName in electricSubSetNames ) {
                            if ( Infos[key].SubSetName == electricSubSetName ) {
                                string   result = Infos[key].Name ;
                                GC.KeepAlive(this) ;
                                return result ;
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this) ;
            return "" ;
        }

        /// <summary>
        /// 配管／ダクトの未設定名称の系統名を探す
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public string FindNameByUnestablishedPipeOrDuct(bool pipe) {
            // Chooses one of two fixed type names from the flag. It returns the Name of the first
            // purpose whose PurposeType matches, and if none matches it returns the type name
            // itself rather than "".
            string   unestablished ;
            if ( pipe )
                unestablished = "未設定の配管";
            else {
                unestablished = "未設定のダクト";
            }
            PurposeInfo   purposeInfo = FindPurposeType(unestablished) ;
            if ( purposeInfo != null )
                return purposeInfo.Name ;
            return unestablished ;
        }

        /// <summary>
        /// 系統種別から、系統名を検索する
        /// </summary>
        /// <param name="purposeType"></param>
        /// <returns></returns>
        public PurposeInfo FindPurposeType(string purposeType) {
            // Linear scan in dictionary enumeration order, where the first exact PurposeType match
            // wins.
            foreach ( string key in Infos.Keys ) {
                if ( Infos[key].PurposeType == purposeType ) {
                    PurposeInfo   result = Infos[key] ;     // 取得した結果をコピーしてリターンする
                    // Because a separate object is returned, changes to it do not reach the stored
                    // entry. A null return means no entry has that type.
                    PurposeInfo   purposeInfo = new PurposeInfo() ;
                    purposeInfo.Copy(result) ;
                    GC.KeepAlive(this) ;
                    return purposeInfo ;
                }
            }
            GC.KeepAlive(this) ;
            return null ;
        }

        /// <summary>
        /// 系統名から、系統種別の名前を取得する
        /// </summary>
        /// <param name="purposeName"></param>
        /// <returns></returns>
        public string GetPurposeType(string purposeName) {
            // Looks up by dictionary key, not by the entry's Name field. An unknown name returns
            // "" instead of throwing.
            if ( Infos.ContainsKey(purposeName) ) {
                string result = Infos[purposeName].PurposeType ;
                GC.KeepAlive(this) ;
                return result ;
            }
            GC.KeepAlive(this) ;
            return "" ;
        }

        /// <summary>
        /// バージョ3時点の仕様に変換する
        /// </summary>
        public void ConvertVersion3() {
            // Any JointMarkSubSet that starts with the prefix is replaced whole by the prefix plus
            // "3". So prefix+"2", or the prefix alone, both become prefix+"3", and other values
            // are left unchanged. Only entry properties change, so assigning inside the key loop
            // does not alter the dictionary being enumerated.
            string   prefix = "スパイラル" ;
            foreach ( string key in Infos.Keys ) {
                if ( Infos[key].JointMarkSubSet.StartsWith(prefix) ) {
                    string   convertText = "スパイラル3" ;
                    Infos[key].JointMarkSubSet = convertText ;
                }
            }
            GC.KeepAlive(this) ;
        }

        /// <summary>
        /// 系統名の区分を、コードで直接入力、形式適用へ変更
        /// </summary>
        public void ConvertPurposeCodeSetup() {
            // QuoteCode is recomputed for every entry from ManualCode alone: a non-empty
            // ManualCode gives true, and null or "" gives false. Any earlier QuoteCode value is
            // overwritten.
            foreach ( PurposeInfo purposeInfo in Infos.Values ) {
                if ( ! string.IsNullOrEmpty(purposeInfo.ManualCode) ) {
                    purposeInfo.QuoteCode = true ;
                }
                else {
                    purposeInfo.QuoteCode = false ;
                }
            }
            GC.KeepAlive(this) ;
        }

        /// <summary>
        /// 部位名称の半角「＋」を、全角に変換する。2022/08/08
        /// </summary>
        public void DebugSubSetConvertPlusToWideChar() {
            foreach ( string key in Infos.Keys ) {
                PurposeInfo purposeInfo = Infos[key] ;

                // Only a plus with one space on each side is replaced, spaces included. "A + B"
                // becomes "A＋B", while "A+B" and "A +B" stay as they are.
                purposeInfo.SubSetName = purposeInfo.SubSetName.Replace(" + ", "＋") ;
            }
            GC.KeepAlive(this) ;
        }

        /// <summary>
        /// 電気の部位名称のチェック、ケーブルトレイ＆ケーブルラックの入れ替え
        /// </summary>
        public void ConvertElSubsetName() {
            // The swap runs only if at least one entry with Category "電気" has SubSetName "电缆槽".
            // Data without that name passes through unchanged.
            bool   bConvert = false ;
            foreach ( PurposeInfo purposeInfo in Infos.Values ) {
                if ( purposeInfo.Category == "電気"  &&  purposeInfo.SubSetName == "电缆槽" ) {       // 独自で対策したからないと思うが、念のため
                    bConvert = true ;
                    break ;
                }
            }
            if ( bConvert ) {
                // One pass with else-if visits each electric entry once, so a name just set to
                // "电缆桥架" is not moved on again. Trace: electric entries "电缆桥架" and "电缆槽" become
                // "电缆梯架" and "电缆桥架". After a run, no electric entry keeps "电缆槽", so a repeat call
                // finds no trigger and changes nothing.
                foreach ( PurposeInfo purposeInfo in Infos.Values ) {
                    if ( purposeInfo.Category != "電気" ) {
                        continue ;
                    }

                    if ( purposeInfo.SubSetName == "电缆桥架" ) {
                        purposeInfo.SubSetName = "电缆梯架" ;
                    }
                    else if ( purposeInfo.SubSetName == "电缆槽" ) {
                        purposeInfo.SubSetName = "电缆桥架" ;
                    }
                }
            }
            GC.KeepAlive(this) ;
        }
    }


	
	/// <summary>
    /// 系統名の順序を管理(AIUE順)
    /// </summary>
    public class PurposeOrder {
	
        /// <summary>
        /// (内部処理用)
        /// </summary>
        List<string>    list ;

        /// <summary>
        /// Category names in order. AddCategory and InsertCategory keep it free of duplicates, and
        /// unlike list it is not emptied by ClearPurpose.
        /// </summary>
        List<string>    categoryList ;
        /// <summary>
        /// Source of default category names for Load and Clone. It is null after the parameterless
        /// constructor, in which case SetDefaultCategories adds nothing.
        /// </summary>
        PurposeList     purposeList ;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PurposeOrder() {
            list = new List<string>() ;

            categoryList = new List<string>() ;
            purposeList = null ;
        }

        /// <summary>
        /// Only the reference is kept; the PurposeList is read later, when defaults are added
        /// during Load, not at construction.
        /// </summary>
        public PurposeOrder(PurposeList purposeList) {
            list = new List<string>() ;

            categoryList = new List<string>() ;
            this.purposeList = purposeList ;
        }

        /// <summary>
        /// 系統名の個数
        /// </summary>
        public int Count {
            get {
                int   result = list.Count ;
                GC.KeepAlive(this) ;
                return result ;
            }
        }

        /// <summary>
        /// 系統名のインデクサー
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public string this[int i] {
            get {
                // An out-of-range i throws from List<T>, since there is no bounds check here.
                string   result = list[i] ;
                GC.KeepAlive(this) ;
                return result ;
            }
        }

        public int CategoryCount {
            get {
                int   result = categoryList.Count ;
                GC.KeepAlive(this) ;
                return result ;
            }
        }

        public string Category(int i) {
            // Same indexing rule as the indexer, applied to the category list; an out-of-range i
            // throws.
            string   result = categoryList[i] ;
            GC.KeepAlive(this) ;
            return result ;
        }

        /// <summary>
        /// 設定からのロード
        /// </summary>
        /// <param name="setting"></param>
        public bool Load(SettingsProvider setting, int index, bool loadDefaultOrder) {
            string   name = null ;
            string   categoryName = null ;

            // Both lists are emptied before the null check, so a null setting returns false and
            // leaves the order empty.
            list.Clear() ;

            categoryList.Clear() ;

            if ( setting == null ) {
                GC.KeepAlive(this) ;
                return false ;
            }
            int   count = 0 ;
            // Same key scheme as PurposeInfos. Index 0 reads "PurposeOrder.Count" and
            // "PurposeOrder.Name0", while index 2 reads "Item2.PurposeOrder.Count" and
            // "Item2.PurposeOrder.Name0".
            if ( index == 0 )
                setting.GetValue("PurposeOrder.Count", ref count);
            else {
                setting.GetValue("Item" + index + ".PurposeOrder.Count", ref count);
            }
            for ( int i = 0 ; i < count ; i++ ) {
                if ( index == 0 ) {
                    // Reset before each read, so the previous entry's value is never what gets
                    // passed in.
                    name = "" ;
                    setting.GetValue("PurposeOrder.Name" + i, ref name) ;
                    // Names are added exactly as read, without the empty or duplicate checks that
                    // Add applies.
                    list.Add(name) ;
                }
                else {
                    name = "" ;
                    setting.GetValue("Item" + index + ".PurposeOrder.Name" + i, ref name) ;
                    list.Add(name) ;
                }
            }
            int   countCategory = 0 ;
            if ( index == 0 )
                setting.GetValue("PurposeOrder.CategoryCount", ref countCategory);
            else {
                setting.GetValue("Item" + index + ".PurposeOrder.CategoryCount", ref countCategory);
            }
            for ( int i2 = 0 ; i2 < countCategory ; i2++ ) {
                if ( index == 0 ) {
                    categoryName = "" ;
                    setting.GetValue("PurposeOrder.CategoryName" + i2, ref categoryName) ;
                    categoryList.Add(categoryName) ;
                }
                else {
                    categoryName = "" ;
                    setting.GetValue("Item" + index + ".PurposeOrder.CategoryName" + i2, ref categoryName) ;
                    categoryList.Add(categoryName) ;
                }
            }
            // Appends, after the stored categories, any category name from the constructor's
            // PurposeList that is not yet present. With loadDefaultOrder false, the stored
            // category list is used as it is.
            if ( loadDefaultOrder ) {
                SetDefaultCategories(purposeList) ;
            }
            return true ;
        }

        public bool Load(SettingsProvider setting, int index) {
            // This overload always appends default categories.
            return Load(setting, index, true) ;
        }

        /// <summary>
        /// 設定からのロード
        /// </summary>
        /// <param name="setting"></param>
        public bool Load(SettingsProvider setting) {
            string   name = null ;
            string   categoryName = null ;
            
            // Behaves like Load(setting, 0, true): the same bare keys, and defaults are always
            // appended.
            list.Clear() ;
            categoryList.Clear() ;
            if ( setting == null ) {
                GC.KeepAlive(this) ;
                return false ;
            }
            int count = 0 ;
            setting.GetValue("PurposeOrder.Count", ref count);
            for ( int i = 0 ; i < count ; i++ ) {
                name = "" ;
                setting.GetValue("PurposeOrder.Name" + i, ref name) ;
                list.Add(name) ;
            }
            
            int countCategory = 0 ;
            setting.GetValue("PurposeOrder.CategoryCount", ref countCategory);
            for ( int i = 0 ; i < countCategory ; i++ ) {
                categoryName = "" ;
                setting.GetValue("PurposeOrder.CategoryName" + i, ref categoryName) ;
                categoryList.Add(categoryName) ;
            }
            SetDefaultCategories(purposeList) ;
            return true ;
        }


        /// <summary>
        /// 設定への保存
        /// </summary>
        /// <param name="setting"></param>
        public bool Save(SettingsProvider setting, int index) {
            // Writes each count, then entries numbered from 0, in the exact layout Load reads
            // back. A Save and Load with the same index restore both lists, apart from any default
            // categories that Load appends.
            if ( setting == null ) {
                return false ;
            }
            int   stringCount ;
            if ( index == 0 ) {
                stringCount = list.Count ;
                setting.SetValue("PurposeOrder.Count", stringCount) ;
            }
            else {
                stringCount = list.Count ;
                setting.SetValue("Item" + index + ".PurposeOrder.Count",
                                 stringCount) ;
            }
            for ( int i = 0 ; i < list.Count ; i++ ) {
                if ( index == 0 ) {
                    string   name = list[i] ;
                    setting.SetValue("PurposeOrder.Name" + i, name) ;
                }
                else {
                    string   name = list[i] ;
                    setting.SetValue("Item" + index + ".PurposeOrder.Name" + i,
                                     name) ;
                }
            }
            int   categoryStringCount ;
            if ( index == 0 ) {
                categoryStringCount = categoryList.Count ;
                setting.SetValue("PurposeOrder.CategoryCount", categoryStringCount) ;
            }
            else {
                categoryStringCount = categoryList.Count ;
                setting.SetValue("Item" + index + ".PurposeOrder.CategoryCount",
                                 categoryStringCount) ;
            }
            for ( int i = 0 ; i < categoryList.Count ; i++ ) {
                if ( index == 0 ) {
                    string   name = categoryList[i] ;
                    setting.SetValue("PurposeOrder.CategoryName" + i, name) ;
                }
                else {
                    string   name = categoryList[i] ;
                    setting.SetValue("Item" + index + ".PurposeOrder.CategoryName" + i,
                                     name) ;
                }
            }
            GC.KeepAlive(this) ;
            return true ;
        }

        /// <summary>
        /// 設定への保存
        /// </summary>
        /// <param name="setting"></param>
        public bool Save(SettingsProvider setting) {
            // Bare-key form, equivalent to Save(setting, 0).
            if ( setting == null ) {
                return false ;
            }
            int    stringCount ;
            
            stringCount = list.Count ;
            setting.SetValue("PurposeOrder.Count", stringCount) ;
            for ( int i = 0 ; i < list.Count ; i++ ) {
                string   name = list[i] ;
                setting.SetValue("PurposeOrder.Name" + i, name) ;
            }
            int   categoryStringCount ;

            categoryStringCount = categoryList.Count ;
            setting.SetValue("PurposeOrder.CategoryCount", categoryStringCount) ;
            for ( int i = 0 ; i < categoryList.Count ; i++ ) {
                string   name = categoryList[i] ;
                setting.SetValue("PurposeOrder.CategoryName" + i, name) ;
            }
            GC.KeepAlive(this) ;
            return true ;
        }

        /// <summary>
        /// 系統名を追加する
        /// </summary>
        /// <param name="partsSubSetName"></param>
        public void Add(string partsSubSetName) {
            // Null or empty names, and names already present, are ignored, so this path never adds
            // a duplicate. List.Contains on strings compares ordinally and is case-sensitive.
            if ( string.IsNullOrEmpty(partsSubSetName) ) {
                GC.KeepAlive(this) ;
                return ;
            }
            bool   bContain = list.Contains(partsSubSetName) ;
            GC.KeepAlive(this) ;
            if ( bContain ) {
                return ;        // 文字列がかぶるものはダメにする
            }
            list.Add(partsSubSetName) ;
            GC.KeepAlive(this) ;
        }

        /// <summary>
        /// 系統区分名を追加する
        /// </summary>
        /// <param name="categoryName"></param>
        public void AddCategory(string categoryName) {
            if ( string.IsNullOrEmpty(categoryName) ) {
                GC.KeepAlive(this) ;
                return ;
            }
            // ContainsCategory uses string ==, which is the same ordinal comparison that
            // List.Contains uses.
            if ( ContainsCategory(categoryName) ) {
                return ;
            }
            categoryList.Add(categoryName) ;
            GC.KeepAlive(this) ;
        }

        /// <summary>
        /// 系統名を挿入する
        /// </summary>
        /// <param name="index"></param>
        /// <param name="purposeName"></param>
        public void Insert(int index, string purposeName) {
            if ( string.IsNullOrEmpty(purposeName) ) {
                GC.KeepAlive(this) ;
                return ;
            }
            if ( list.Contains(purposeName) ) {
                GC.KeepAlive(this) ;
                return ;
            }

            // An index greater than Count still throws ArgumentOutOfRangeException from
            // List.Insert, while an index equal to Count appends at the end.
            if ( index < 0 ) {          // ここに入る可能性はほぼないとは思うが、念のため
                GC.KeepAlive(this) ;
                return ;
            }
            list.Insert(index, purposeName) ;
            GC.KeepAlive(this) ;
        }

        public void InsertCategory(int index, string categoryName) {
            if ( string.IsNullOrEmpty(categoryName) ) {
                GC.KeepAlive(this) ;
                return ;
            }
            if ( categoryList.Contains(categoryName) ) {
                GC.KeepAlive(this) ;
                return ;
            }

            // Same rules as Insert: empty, duplicate or negative-index input is ignored, and an
            // index past Count throws.
            if ( index < 0 ) {
                GC.KeepAlive(this) ;
                return ;
            }
            categoryList.Insert(index, categoryName) ;
            GC.KeepAlive(this) ;
        }

        /// <summary>
        /// 系統名が含まれているかどうか
        /// </summary>
        /// <param name="partsSubSetName"></param>
        /// <returns></returns>
        public bool Contains(string partsSubSetName) {
            bool   result = list.Contains(partsSubSetName) ;
            GC.KeepAlive(this) ;
            return result ;
        }

        public bool ContainsCategory(string categoryName) {
            // Linear scan with string ==, returning true at the first match.
            for ( int i = 0 ; i < categoryList.Count ; i++ ) {
                if ( categoryName == categoryList[i] ) {
                    return true ;
                }
            }
            GC.KeepAlive(this) ;
            return false ;
        }

        /// <summary>
        /// 系統名を含むリスト上のインデックスを取得する
        /// </summary>
        /// <param name="partsSubSetName"></param>
        /// <returns></returns>
        public int IndexOf(string partsSubSetName) {
            // Returns the first position of the name, or -1 when it is absent.
            if ( list.Contains(partsSubSetName) ) {
                int   result = list.IndexOf(partsSubSetName) ;
                GC.KeepAlive(this) ;
                return result ;
            }
            GC.KeepAlive(this) ;
            return -1 ;
        }

        public int IndexOfCategory(string categoryName) {
            // Position in categoryList, or -1 when the name is absent.
            for ( int i = 0 ; i < categoryList.Count ; i++ ) {
                if ( categoryName == categoryList[i] ) {
                    return i ;
                }
            }
            GC.KeepAlive(this) ;
            return - 1 ;
        }

        /// <summary>
        /// 系統区分のデフォルトのセットアップ
        /// </summary>
        /// <param name="purposeList"></param>
        public void SetDefaultCategories(PurposeList purposeList) {
            // Adds the PurposeList entry names in that list's order through AddCategory, so names
            // already present keep their place and are not repeated. For existing categories [X]
            // and a list of X, Y, the result is [X, Y].
            if ( purposeList != null ) {
                for ( int i = 0 ; i < purposeList.Count ; i++ ) {
                    AddCategory(purposeList[i].Name) ;
                }
                GC.KeepAlive(this) ;
            }
        }

        /// <summary>
        /// クリア
        /// </summary>
        public void ClearPurpose() {
            // Empties only the purpose names; the categories stay.
            list.Clear() ;
            GC.KeepAlive(this) ;
        }

        public void ExchangeName(string oldName, string newName) {
            // Renames in place, so the entry keeps its position in the order. An unknown oldName
            // changes nothing.
            int   i = IndexOf(oldName) ;
            if ( i >= 0 ) {
                list[i] = newName ;
            }
            GC.KeepAlive(this) ;
        }

        public PurposeOrder Clone() {
            // The clone shares the same PurposeList reference but gets its own lists, so a later
            // Add or Insert on either copy does not affect the other.
            PurposeOrder   purposeOrder = new PurposeOrder(purposeList) ;

            purposeOrder.list.AddRange(list) ;

            purposeOrder.categoryList.AddRange(categoryList) ;

            GC.KeepAlive(this) ;
            return purposeOrder ;
        }
    }
}
