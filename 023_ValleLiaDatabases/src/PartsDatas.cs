/*
 * Keeps a string-keyed table of PartsDataBase entries, each holding a value, unit, access type,
 * stem info code and link flag, and offers get, try-get and set accessors for each field. Read and
 * Write move the whole table through a DictionaryReader or DictionaryWriter as a count followed by
 * indexed field entries. SetDatas, Copy and Clone duplicate tables, and ConvertGUID with
 * AddFromOldKey turn prefixed keys into typed entries. GetParametricParameter builds a tag table
 * from caller input, expands every "Parm." entry into it, then resolves "[name]" references in
 * each "Prim." entry through the recursive GetReplaceParameter and computes numbers. The one
 * dictionary is the only state: setters for a single field act only on existing keys, while
 * SetValue, SetDataBase and the SetData overloads insert or replace entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Math;
using ValleLia.Tools;

using StringCollection = System.Collections.Specialized.StringCollection;
namespace ValleLia.Databases
{
    /// <summary>
    /// パーツデータ管理クラス
    /// </summary>
    [Serializable]
    public class PartsDatas
    {
        /// <summary>
        /// パーツデータ
        /// </summary>
        private Dictionary<string, PartsDataBase> partsDatas;

        /// <summary>
        /// 生成処理
        /// </summary>
        public PartsDatas()
        {
            // パーツデータを作成
            partsDatas = new Dictionary<string, PartsDataBase>();
        }

        /// <summary>
        /// 設定プロパイダーの取得
        /// </summary>
        public SettingsProvider Settings
        {
            // Each read creates a new SettingsProvider that maps every stored key to its Value
            // string, so a provider already returned is a separate object from this table.
            get
            {
                SettingsProvider settings = new SettingsProvider();

                // パーツデータの取得
                string key = null;
                string value = null;
                foreach (string _key in this.partsDatas.Keys)
                {
                    key = _key;
                    value = "";
                    // The key comes from this table's own Keys, so the lookup finds the entry and
                    // the key receives its stored Value.
                    if (this.TryGetValue(key, ref value))
                    {
                        settings[key] = value;
                    }
                    else
                    {
                        settings[key] = "";
                    }
                }

                // インスタンスが抹消されないようにする
                GC.KeepAlive(this);

                // 取得
                return settings;
            }
        }

        /// <summary>
        /// キーの取得
        /// </summary>
        public Dictionary<string, PartsDataBase>.KeyCollection Keys => partsDatas.Keys;

        /// <summary>
        /// 件数
        /// </summary>
        public int Count
        {
            // The field is read into a local and a null dictionary yields 0; Write stores this
            // number as its "Count" entry.
            get
            {
                // 設定プロバイダの取得
                var partsDatas = this.partsDatas;
                if (partsDatas == null)
                {
                    return 0;
                }

                // 設定の取得
                int count = partsDatas.Count;

                // インスタンスが抹消されないようにする
                GC.KeepAlive(this);

                // 取得
                return count;
            }
        }

        /// <summary>
        /// 読み込み
        /// </summary>
        /// <param name="reader">辞書リーダー</param>
        /// <param name="key">キー</param>
        public void Read(DictionaryReader reader, string key)
        {
            // 件数の取得
            int count = 0;
            // Expects the layout Write produces: "<key>Count" holds N, then "<key>0.Key" through
            // "<key>(N-1).IsStemLinkProperties". With key "Parts" and N of 2, the entries Parts0.*
            // and Parts1.* are read. count starts at 0, so if ReadInt32 leaves it unchanged the
            // loop reads nothing.
            reader.ReadInt32(key + "Count", ref count);

            // 件数分ループ
            string newKey = null;
            PartsDataBase _base;
            // The table is not cleared first, so read entries are merged in, and a key that is
            // already present or read twice is overwritten by the later one.
            for (int i = 0; i < count; i++)
            {
                // 送信データを取得
                newKey = "";
                // newKey is reset to "" on each pass, so if the reader leaves it untouched the
                // entry is stored under the empty key and not under the previous index's key.
                reader.ReadString(key + i + ".Key", ref newKey);

                // A new PartsDataBase is made for each index, and its fields are filled in place
                // through ref arguments.
                _base = new PartsDataBase();
                reader.ReadString(key + i + ".Unit", ref _base.Unit);
                reader.ReadEnum(key + i + ".Type", ref _base.Type);
                reader.ReadString(key + i + ".Value", ref _base.Value);
                reader.ReadString(key + i + ".StemInfoCode", ref _base.StemInfoCode);
                reader.ReadBoolean(key + i + ".IsStemLinkProperties", ref _base.IsStemLinkProperties);

                partsDatas[newKey] = _base;
            }

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 書き込み
        /// </summary>
        /// <param name="write">辞書ライター</param>
        /// <param name="key">キー</param>
        public void Write(DictionaryWriter write, string key)
        {
            // 件数の設定
            write.WriteInt32(key + "Count", Count);

            // パーツデータの取り出し
            Dictionary<string, PartsDataBase> partsDatas = this.partsDatas;
            // Count is written first. Each entry then gets a dense index from 0 to Count-1, which
            // lets Read's loop address entries by number. The index follows the dictionary's
            // enumeration order, so keys are renumbered on every write.
            if (partsDatas != null)
            {
                // 件数分ループ
                int index = 0;

                // 各キーのループ
                Dictionary<string, PartsDataBase>.KeyCollection keys = partsDatas.Keys;

                // インスタンスが抹消されないようにする
                GC.KeepAlive(this);
                string _key;
                PartsDataBase _base;
                string unit;
                PartsDataTypes type;
                string value;
                string stemInfoCode;
                bool isStemLinkProperties;
                foreach (string writeKey in keys)
                {
                    // 値の取得
                    _key = writeKey;
                    // The keys come from the same dictionary, so the indexer finds each one.
                    _base = partsDatas[_key];

                    // 各要素を書き込み
                    write.WriteString(key + index + ".Key", _key);
                    // Each field is written under its own suffix (.Unit, .Type, .Value,
                    // .StemInfoCode, .IsStemLinkProperties), matching the names Read looks up.
                    unit = _base.Unit;
                    write.WriteString(key + index + ".Unit", unit);
                    type = _base.Type;
                    write.WriteEnum(key + index + ".Type", type);
                    value = _base.Value;
                    write.WriteString(key + index + ".Value", value);
                    stemInfoCode = _base.StemInfoCode;
                    write.WriteString(key + index + ".StemInfoCode", stemInfoCode);
                    isStemLinkProperties = _base.IsStemLinkProperties;
                    write.WriteBoolean(key + index + ".IsStemLinkProperties", isStemLinkProperties);

                    // カウントアップ
                    index++;
                }
            }

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);
        }

        /// <summary>
        /// パーツデータの基底を取得
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <param name="partsDataBase">抽出結果</param>
        public bool TryGetDataBase(string key, ref PartsDataBase partsDataBase)
        {
            // Dictionary.TryGetValue sets the out variable to null on a miss, so here the caller's
            // variable is overwritten with null on failure; TryGetData instead leaves its argument
            // alone.
            bool ret = this.partsDatas.TryGetValue(key, out partsDataBase);

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);

            return ret;
        }

        /// <summary>
        /// パーツデータの基底を取得
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <returns>検索結果。見つからない場合はヌルを返す。</returns>
        public PartsDataBase GetDataBase(string key)
        {
            // 取得を試みる
            bool find;

            PartsDataBase partsDataBase = null;
            // Returns the stored object itself, or null for a missing key. A null key makes the
            // dictionary throw ArgumentNullException here, as in every other lookup of this class.
            find = this.partsDatas.TryGetValue(key, out partsDataBase);

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);

            // 結果を返す
            if (find)
            {
                return partsDataBase;
            }

            // ここにきたら見つからなかった
            return null;
        }

        /// <summary>
        /// パーツデータの基底を設定
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <param name="partsDataBase">パーツデータの基底</param>
        public void SetDataBase(string key, PartsDataBase partsDataBase)
        {
            // Stores the caller's object as it is under key and replaces any existing entry;
            // unlike the SetData overloads, no new PartsDataBase is built.
            this.partsDatas[key] = partsDataBase;

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);
        }

        /// <summary>
        /// パーツデータを取得
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <param name="partsData">抽出結果</param>
        public bool TryGetData(string key, ref PartsData partsData)
        {
            // 取得を試みる
            PartsDataBase partsDataBase = null;
            // On a miss the method returns false before touching partsData, so the caller's
            // previous value remains.
            bool find = this.partsDatas.TryGetValue(key, out partsDataBase);

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);

            // 取得に失敗したら失敗を返す
            if (!find)
            {
                return false;
            }

            // パーツデータの作成
            partsData = new PartsData();

            // 抽出結果を引数に格納
            partsData.Key = key;
            // On success each call creates a new PartsData that carries the key and the stored
            // PartsDataBase.
            partsData.Base = partsDataBase;

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);

            // パーツデータの取得
            return true;
        }

        /// <summary>
        /// パーツデータを取得
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <returns>検索結果。</returns>
        public PartsData GetData(string key)
        {
            PartsData partsData = null;
            // Wraps TryGetData and turns a miss into null.
            if (this.TryGetData(key, ref partsData))
            {
                return partsData;
            }

            // ここにきたらヌルを返す
            return null;
        }

        /// <summary>
        /// パーツデータの設定
        /// </summary>
        /// <param name="partsDatas">パーツデータ</param>
        public void SetDatas(PartsDatas partsDatas)
        {
            PartsData partsData = null;

            // 全てのデータをコピー
            if (partsDatas != null)
            {
                // Reads the other instance's private dictionary directly. Entries are merged into
                // this table without clearing it, so keys present only here remain; Copy clears
                // first.
                Dictionary<string, PartsDataBase>.KeyCollection keys = partsDatas.partsDatas.Keys;

                // インスタンスが抹消されないようにする
                GC.KeepAlive(partsDatas);


                string key;
                foreach (string _key in keys)
                {
                    key = _key;
                    partsData = null;
                    // TryGetData succeeds for keys taken from the source's own Keys.
                    // SetData(PartsData) then stores the entry here as a newly built PartsDataBase
                    // filled from the wrapper's fields, not as the source's object.
                    if (partsDatas.TryGetData(key, ref partsData))
                    {
                        this.SetData(partsData);
                    }
                    else
                    {
                        // SetData(PartsData) ignores null, so this branch adds nothing.
                        this.SetData(null);
                    }
                }
            }

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);
        }

        /// <summary>
        /// パーツデータの設定
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="value">値</param>
        /// <param name="type">種類</param>
        /// <param name="unit">単位</param>
        public void SetData(string key, string value, string unit, PartsDataTypes type, string stemInfoCode, bool isStemLinkProperties)
        {
            // パーツデータを作成する
            PartsDataBase partsDataBase = new PartsDataBase();

            // Every call builds a new PartsDataBase and replaces any existing entry for key, so an
            // object a caller obtained earlier is no longer the one in the table.
            partsDataBase.Value = value;
            partsDataBase.Type = type;
            partsDataBase.Unit = unit;
            partsDataBase.StemInfoCode = stemInfoCode;
            partsDataBase.IsStemLinkProperties = isStemLinkProperties;
            this.partsDatas[key] = partsDataBase;

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);
        }


        /// <summary>
        /// パーツデータの設定
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="value">値</param>
        /// <param name="type">種類</param>
        /// <param name="unit">単位</param>
        public void SetData(string key, string value, string unit, PartsDataTypes type, string stemInfoCode)
        {
            // パーツデータを作成する
            PartsDataBase partsDataBase = new PartsDataBase();

            // Same as the six-argument overload, except that IsStemLinkProperties is forced to
            // false.
            partsDataBase.Value = value;
            partsDataBase.Type = type;
            partsDataBase.Unit = unit;
            partsDataBase.StemInfoCode = stemInfoCode;
            partsDataBase.IsStemLinkProperties = false;
            this.partsDatas[key] = partsDataBase;

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);
        }

        /// <summary>
        /// パーツデータの設定
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="value">値</param>
        /// <param name="type">種類</param>
        /// <param name="unit">単位</param>
        public void SetData(string key, string value, string unit, PartsDataTypes type)
        {
            // パーツデータを作成する
            PartsDataBase partsDataBase = new PartsDataBase();

            // StemInfoCode becomes "" and IsStemLinkProperties false; AddFromOldKey stores entries
            // through this overload.
            partsDataBase.Value = value;
            partsDataBase.Type = type;
            partsDataBase.Unit = unit;
            partsDataBase.StemInfoCode = "";
            partsDataBase.IsStemLinkProperties = false;
            this.partsDatas[key] = partsDataBase;

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);
        }

        /// <summary>
        /// パーツデータの設定
        /// </summary>
        /// <param name="partsData">パーツデータ</param>
        public void SetData(PartsData partsData)
        {
            // A null argument is ignored. Otherwise all six fields are forwarded and the data is
            // stored under partsData.Key.
            if (partsData != null)
            {
                // パーツデータを設定
                this.SetData(
                    partsData.Key,
                    partsData.Value,
                    partsData.Unit,
                    partsData.Type,
                    partsData.StemInfoCode,
                    partsData.IsStemLinkProperties);
            }
        }

        /// <summary>
        /// 値の取得
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <param name="value">抽出結果</param>
        /// <returns>取得結果</returns>
        public bool TryGetValue(string key, ref string value)
        {
            // 取得を試みる
            PartsDataBase partsDataBase = null;
            // Settings, GetValue and GetParametricParameter all use this lookup. A hit copies the
            // stored Value, which may itself be null or empty; a miss yields "" and false.
            bool find = this.partsDatas.TryGetValue(key, out partsDataBase);

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);

            // 取得結果を返す
            if (find)
            {
                value = partsDataBase.Value;
                return true;
            }

            // ここにきたら失敗
            value = "";
            return false;
        }

        /// <summary>
        /// 値の取得
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <param name="defaultValue">デフォルト値</param>
        /// <returns>抽出結果。見つからない場合はデフォルト値を返す。</returns>
        public string GetValue(string key, string defaultValue)
        {
            // ディフォールト値を取得
            string value;
            value = null;
            bool find;
            // The result of find is not consulted, so a missing key and a stored null or empty
            // Value both fall back to defaultValue. Example: a stored "" with default "0" returns
            // "0".
            find = this.TryGetValue(key, ref value);

            // キーや値が空の場合は初期値に変更
            if (string.IsNullOrEmpty(value))
            {
                value = defaultValue;
            }

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);

            // 抽出結果を返す
            return value;
        }

        /// <summary>
        /// 値の取得
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <returns>抽出結果。見つからない場合は空白を返す。</returns>
        public string GetValue(string key)
        {
            // 値を取得
            string value = "";
            // Unlike the two-argument overload, a stored empty or null Value is returned as it is;
            // only a missing key gives "".
            bool find = this.TryGetValue(key, ref value);

            // 値を返す
            if (find)
            {
                return value;
            }

            // ここにきたら見つからなかった
            return "";
        }

        /// <summary>
        /// 値の設定
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <param name="value">値</param>
        public void SetValue(string key, string value)
        {
            // 取得を試みる
            PartsDataBase partsDataBase = null;
            // This is the only single-field setter that creates missing entries. A new key gets
            // Type SystemOnly, an empty Unit and StemInfoCode and a false link flag before its
            // Value is set.
            bool find = partsDatas.TryGetValue(key, out partsDataBase);

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);

            // 値を設定
            if (!find)
            {
                // 新規に値を作成する
                partsDataBase = new PartsDataBase();

                // 値を初期化
                partsDataBase.Type = Databases.PartsDataTypes.SystemOnly;
                partsDataBase.Unit = "";
                partsDataBase.StemInfoCode = "";
                partsDataBase.IsStemLinkProperties = false;

                // 作成した値を設定
                partsDatas[key] = partsDataBase;
            }

            // For an existing key only Value changes; Type, Unit and the other fields keep their
            // stored values.
            partsDataBase.Value = value;

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 種類の取得
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <param name="type">抽出結果</param>
        /// <returns>取得結果</returns>
        public bool TryGetType(string key, ref PartsDataTypes type)
        {
            // 取得を試みる
            PartsDataBase partsDataBase = null;
            bool find = this.partsDatas.TryGetValue(key, out partsDataBase);

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);

            // 取得結果を返す
            if (find)
            {
                // A miss sets type to PartsDataTypes.None, which is also what GetType returns for
                // a missing key.
                type = partsDataBase.Type;
                return true;
            }

            // ここにきたら失敗
            type = PartsDataTypes.None;
            return false;
        }

        /// <summary>
        /// 種類の取得
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <returns>抽出結果。見つからない場合はPartsDataTypes.None</returns>
        public PartsDataTypes GetType(string key)
        {
            PartsDataTypes value = PartsDataTypes.None;
            // This overload takes a key and returns the entry's PartsDataTypes, not a System.Type.
            return this.TryGetType(key, ref value) ? value : PartsDataTypes.None;
        }

        /// <summary>
        /// 種類の設定
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <param name="type">種類</param>
        public void SetType(string key, PartsDataTypes type)
        {
            // 取得を試みる
            PartsDataBase partsDataBase = null;
            // A missing key is ignored and no entry is created; SetUnit, SetStemInfoCode and
            // SetIsStemLinkProperties behave the same way.
            bool find = this.partsDatas.TryGetValue(key, out partsDataBase);

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);

            // 値を設定
            if (find)
            {
                partsDataBase.Type = type;
            }
        }

        /// <summary>
        /// 単位の取得
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <param name="unit">抽出結果</param>
        /// <returns>取得結果</returns>
        public bool TryGetUnit(string key, ref string unit)
        {
            // 取得を試みる
            PartsDataBase partsDataBase = null;
            bool find = this.partsDatas.TryGetValue(key, out partsDataBase);

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);

            // 取得結果を返す
            if (find)
            {
                unit = partsDataBase.Unit;
                return true;
            }

            // ここにきたら失敗
            unit = null;
            // A miss reports unit as null, whereas GetUnit maps a miss to "".
            return false;
        }

        /// <summary>
        /// 単位の取得
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <returns>抽出結果。見つからない場合は空白を返す。</returns>
        public string GetUnit(string key)
        {
            // 値を取得
            string unit = "";
            bool find = this.TryGetUnit(key, ref unit);

            // 値を返す
            if (find)
            {
                return unit;
            }

            // ここにきたら見つからなかった
            return "";
        }

        /// <summary>
        /// 単位の設定
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <param name="unit">単位</param>
        public void SetUnit(string key, string unit)
        {
            // 取得を試みる
            PartsDataBase partsDataBase = null;
            bool find = this.partsDatas.TryGetValue(key, out partsDataBase);

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);

            // 値を設定
            if (find)
            {
                partsDataBase.Unit = unit;
            }
        }

        /// <summary>
        /// 伏図情報コードの取得
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <param name="code">抽出結果</param>
        /// <returns>取得結果</returns>
        public bool TryGetStemInfoCode(string key, ref string code)
        {
            // 取得を試みる
            PartsDataBase partsDataBase = null;
            bool find = this.partsDatas.TryGetValue(key, out partsDataBase);

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);

            // 取得結果を返す
            if (find)
            {
                // An entry whose StemInfoCode is null counts as a failure, so callers see false
                // both for a missing key and for a key without a code. An empty string still
                // counts as success.
                if (null == partsDataBase.StemInfoCode)
                {
                    code = null;
                    // インスタンスが抹消されないようにする
                    GC.KeepAlive(this);
                    return false;
                }
                code = partsDataBase.StemInfoCode;
                return true;
            }

            // ここにきたら失敗
            code = null;
            return false;
        }

        /// <summary>
        /// 伏図情報コードの取得
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <returns>抽出結果。見つからない場合は空白を返す。</returns>
        public string GetStemInfoCode(string key)
        {
            // 値を取得
            string code = "";
            // Both failure cases of TryGetStemInfoCode come back as "".
            bool find = this.TryGetStemInfoCode(key, ref code);

            // 値を返す
            if (find)
            {
                return code;
            }

            // ここにきたら見つからなかった
            return "";
        }

        /// <summary>
        /// 伏図情報コードの設定
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <param name="code">伏図情報コード</param>
        public void SetStemInfoCode(string key, string code)
        {
            // 取得を試みる
            PartsDataBase partsDataBase = null;
            bool find = this.partsDatas.TryGetValue(key, out partsDataBase);

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);

            // 値を設定
            if (find)
            {
                partsDataBase.StemInfoCode = code;
            }
        }

        /// <summary>
        /// 伏図情報コードからキーワードを検索
        /// </summary>
        /// <param name="code">伏図情報コード</param>
        public StringCollection LookupKeysByStemInfoCode(string code)
        {
            var keys = new StringCollection();

            string key = null;
            // Scans every entry and collects the keys whose StemInfoCode matches code by
            // StringConvert.IsEqualString, in enumeration order. With no match the collection is
            // empty, not null.
            foreach (string _key in this.partsDatas.Keys)
            {
                key = _key;
                if (StringConvert.IsEqualString(this.partsDatas[key].StemInfoCode, code))
                {
                    keys.Add(key);
                }
            }

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);
            return keys;
        }

        /// <summary>
        /// 次の伏図の情報コードの設定の取得
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <param name="isStemLinkProperties">抽出結果</param>
        /// <returns>取得結果</returns>
        public bool TryGetIsStemLinkProperties(string key, ref bool isStemLinkProperties)
        {
            // 取得を試みる
            PartsDataBase partsDataBase = null;
            bool find = this.partsDatas.TryGetValue(key, out partsDataBase);

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);

            // 取得結果を返す
            if (find)
            {
                isStemLinkProperties = partsDataBase.IsStemLinkProperties;
                return true;
            }

            // ここにきたら失敗
            isStemLinkProperties = false;
            // A miss reports false, the same value an entry with the flag cleared would give; only
            // the return value tells the two apart.
            return false;
        }

        /// <summary>
        /// 次の伏図の情報コードの設定
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <returns>抽出結果。見つからない場合はfalseを返す。</returns>
        public bool GetIsStemLinkProperties(string key)
        {
            // 値を取得
            bool isStemLinkProperties = false;
            return this.TryGetIsStemLinkProperties(key, ref isStemLinkProperties) ? isStemLinkProperties : false;
        }

        /// <summary>
        /// 次の伏図の情報コードの設定
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <param name="isStemLinkProperties">設定値</param>
        public void SetIsStemLinkProperties(string key, bool isStemLinkProperties)
        {
            // 取得を試みる
            PartsDataBase partsDataBase = null;
            bool find = this.partsDatas.TryGetValue(key, out partsDataBase);

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);

            // 値を設定
            if (find)
            {
                partsDataBase.IsStemLinkProperties = isStemLinkProperties;
            }
        }

        /// <summary>
        /// 要素の有無
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <returns>検索結果</returns>
        public bool Contains(string key)
        {
            // Checks only whether the key is present; a key stored with a null object through
            // SetDataBase still counts.
            bool find = this.partsDatas.ContainsKey(key);

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);

            return find;
        }

        /// <summary>
        /// 削除処理
        /// </summary>
        /// <param name="key">検索キー</param>
        public void Remove(string key)
        {
            // Removing an absent key does nothing, because Dictionary.Remove then just returns
            // false.
            this.partsDatas.Remove(key);

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 全削除処理
        /// </summary>
        public void Clear()
        {
            this.partsDatas.Clear();

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コピー処理
        /// </summary>
        public void Copy(PartsDatas @base)
        {
            // 全て削除
            this.partsDatas.Clear();

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);

            // 選択先からコピー
            if (@base != null)
            {
                // Clearing first makes Copy a replacement, whereas SetDatas alone merges. A null
                // source leaves this table empty.
                SetDatas(@base);
            }
        }

        /// <summary>
        /// クローン
        /// </summary>
        public PartsDatas Clone()
        {
            // 複製を作成
            PartsDatas partsDatas = new PartsDatas();

            // コピー
            partsDatas.Copy(this);

            // 複製を返す
            return partsDatas;
        }

        /// <summary>
        /// 、2011.09バージョンまでのキーでの読み込みを行う
        /// </summary>
        /// <param name="exchangeDic">置き換えリスト。StemInfoCode、InherentIDを登録すること</param>
        public bool AddFromOldKey(string oldKey, string value, Dictionary<string, string> exchangeDic)
        {
            // Null or empty old keys are rejected with false; any other key is stored, and true is
            // returned.
            if (string.IsNullOrEmpty(oldKey))
            {
                // インスタンスが抹消されないようにする
                GC.KeepAlive(this);
                return false;
            }
            //	パーツデータの取得
            PartsDataTypes type = PartsDataTypes.ReadWrite;
            string unit = "";
            // ConvertGUID turns the prefix into the type and strips a bracketed unit. For example,
            // "/Depth[mm]" gives key "Depth", unit "mm" and type ReadOnly.
            string key = PartsDatas.ConvertGUID(oldKey, ref unit, ref type);

            if (exchangeDic != null)
            {
                // The lookup uses the converted key, not the raw oldKey, so exchangeDic must be
                // keyed by the stripped name.
                if (exchangeDic.ContainsKey(key))
                {
                    key = exchangeDic[key];
                }
            }
            // Entries created this way get an empty StemInfoCode and a false link flag.
            SetData(key, value, unit, type);

            return true;
        }

        /// <summary>
        /// キーの変換
        /// </summary>
        static public string ConvertGUID(string key, ref string unit, ref PartsDataTypes type)
        {
            // 入出力モードを初期化
            type = PartsDataTypes.ReadWrite;

            // システム変数の場合はシステム変数と空白
            if (key.StartsWith("_"))
            {
                // Only the first character decides the type: "_" gives SystemOnly, "/" ReadOnly,
                // "$" ImportOnly, and anything else keeps ReadWrite.
                type = PartsDataTypes.SystemOnly;
            }

            // ユーザーが入力できない場合
            else if (key.StartsWith("/"))
            {
                type = PartsDataTypes.ReadOnly;
            }
            // 組込装置要素パーツの場合
            else if (key.StartsWith("$"))
            {
                type = PartsDataTypes.ImportOnly;
            }

            // キーの余分な文字を先頭から除外する
            key = key.TrimStart(new char[] { '_', '/', '$' });

            // 単位の取得を試みる
            int start = key.LastIndexOf('[');
            // TrimStart has just removed every leading '_', '/' or '$' in any mix, so "_$X"
            // becomes "X" with type SystemOnly. start must be above 0, so a key that begins with
            // '[' keeps its brackets.
            if (start > 0)
            {
                // Example "Width[mm]": start is 5, the length 9, offset -7, so the unit length is
                // 2, giving unit "mm" and key "Width". For "Width[]" the length works out to 0, so
                // unit keeps the caller's value and the key becomes "Width". A key not ending in
                // "]" is returned without a unit change.
                if (key.EndsWith("]"))
                {
                    // 単位分のサイズを減らす
                    int offset = -2 - start;

                    // 文字列長がプラスの場合
                    if (key.Length + offset > 0)
                    {
                        // 抽出結果を引数に格納
                        unit = key.Substring(start + 1, key.Length + offset);
                    }

                    // 単位を除外
                    key = key.Substring(0, start);
                }
            }

            return key;
        }

        /// <summary>
        /// パーツデータのソート
        /// </summary>
        /// <param name="order">順序</param>
        public void Sort(PropertyPartsOrder order)
        {
            // 条件を満たす場合のみ処理
            if (partsDatas != null && order != null)
            {
                // キーを一時格納する
                List<PartsData> keys = new List<PartsData>();

                PartsData partsDataBase;
                // Every entry is copied into a PartsData wrapper, the dictionary is cleared, the
                // wrappers are sorted with a PartsDataComparer built from order, and they are
                // inserted again in that order. This is how the table that Write and Settings
                // enumerate gets reordered.
                foreach (string key in this.partsDatas.Keys)
                {
                    // 登録
                    partsDataBase = new PartsData();

                    partsDataBase.Base = this.partsDatas[key];
                    partsDataBase.Key = key;

                    // キーを登録
                    keys.Add(partsDataBase);
                }

                // 辞書を削除
                this.partsDatas.Clear();

                // ソート
                PartsDataComparer comparer = new PartsDataComparer(order);
                // The dictionary is already empty at this point, so if the comparer throws, the
                // entries are not put back.
                keys.Sort(comparer);

                // データを追加
                string _key;
                foreach (PartsData partsData in keys)
                {
                    _key = partsData.Key;

                    // Keys were unique in the dictionary, so the indexer never merges two
                    // wrappers.
                    this.partsDatas[_key] = partsData.Base;
                }

                // インスタンスが抹消されないようにする
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// パラメトリックパラメータを取得
        /// </summary>
        /// <param name="valueParameter">入力値</param>
        /// <returns>パラメトリックパラメータ</returns>
        public SettingsProvider GetParametricParameter(SettingsProvider valueParameter)
        {
            // パラメトリックパラメータを作成
            SettingsProvider paramParameter = new SettingsProvider();

            // 値パラメータが与えられている場合
            if (valueParameter != null)
            {
                // 作業用の配列を定義
                Dictionary<string, string> tmpData = new Dictionary<string, string>();

                // パラメトリックパラメータをコピー
                string[] largeKeys = PartsData.ParametricKeysLarge;
                // With a null valueParameter all work is skipped and an empty provider is
                // returned. ParametricKeysLarge and ParametricKeysSmall are paired by index: the
                // caller's value under "パラメータ" plus the large name is stored under the tag "<" +
                // small name + ">". smallKeys must be at least as long as largeKeys.
                string[] smallKeys = PartsData.ParametricKeysSmall;

                // ラージキーの数分ループ
                string largeKey = null;
                string smallKey = null;
                string value = null;
                string newValue = null;
                // Commas are removed from input values, so "1,200" enters the tag table as "1200"
                // and the "Prim." step cannot later split it as coordinates.
                for (int i = 0; i < largeKeys.Length; i++)
                {
                    // ラージキーを作成
                    largeKey = "パラメータ" + largeKeys[i];

                    // キーと値が有効な場合
                    if (!string.IsNullOrEmpty(largeKey) && valueParameter.ContainsKey(largeKey))
                    {
                        // 値を取得
                        value = valueParameter[largeKey];

                        // 値が有効な場合
                        if (!string.IsNullOrEmpty(value))
                        {
                            // 値をコンマを除去に

                            value = value.Replace(",", "");

                            // タグを作成
                            smallKey = "<" + smallKeys[i] + ">";

                            // データを追加
                            tmpData[smallKey] = value;
                        }
                    }
                }

                // 全てのキーをループ
                Dictionary<string, PartsDataBase>.KeyCollection keys = this.partsDatas.Keys;

                // インスタンスが抹消されないようにする
                GC.KeepAlive(this);
                string newKey = null;
                // In this pass each "Parm." value first has its "[name]" references resolved, then
                // its "<tag>" references replaced from the tag table. The result is registered
                // under "<name>" and "[name]", where name is the key after the five-character
                // "Parm." prefix. Entries run in dictionary enumeration order, so a tag defined by
                // a later "Parm." entry is still unknown to an earlier one and becomes "0".
                foreach (string _key in keys)
                {
                    // キーを取得
                    string key = _key;

                    // 「Parm.」ならば
                    if (key.StartsWith("Parm."))
                    {
                        // 値を取得
                        value = "";
                        if (this.TryGetValue(key, ref value))
                        {
                            newValue = value;
                        }
                        else
                        {
                            newValue = "";
                        }
                        // Resolving "[name]" first means bracket references inside a "Parm." value
                        // are settled before its angle-bracket tags are replaced.
                        newValue = GetReplaceParameter(tmpData, newValue, 0);

                        // 新値のチェック
                        value = null;
                        int loopCount = 0;
                        // Example: with the tag table {"<W>":"1200"} and the value "<W>/2", the
                        // first pass finds start 0 and end 2 and replaces "<W>" to give "1200/2";
                        // the next pass finds no '<' and stops.
                        while (true)
                        {
                            // 見つかった場合
                            int start = newValue.IndexOf('<');
                            if (start >= 0)
                            {
                                int end = newValue.IndexOf('>', start);
                                // A "<>" or a '<' with no later '>' is logged and ends the
                                // expansion, leaving the rest of the string as it is.
                                if ((end >= 0) && (start + 1 < end))
                                {
                                    int tmpLength = end - start + 1;
                                    string tmpStr = newValue.Substring(start, tmpLength);

                                    value = "";
                                    if (tmpData.TryGetValue(tmpStr, out value))
                                    {
                                        // Replace swaps every occurrence of the tag at once. If
                                        // the tag is still there afterwards, the tag's own value
                                        // contains it and further passes could not finish, so the
                                        // loop stops.
                                        newValue = newValue.Replace(tmpStr, value);
                                        // 置き換え後も残る場合は二重に呼出ている
                                        if (newValue.Contains(tmpStr))
                                        {
                                            Application.Message.Debug("パラメトリック値が不正です。 " + key + " : " + newValue);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // An unknown tag is logged and replaced by "0" so the loop
                                        // can move on to the next '<'.
                                        Application.Message.Debug("パラメトリック値が不正です。 " + key + " : " + newValue);
                                        newValue = newValue.Replace(tmpStr, "0");
                                    }

                                    loopCount ++;
                                    // At most 1000 substitutions are made for each entry, which
                                    // also stops values that keep producing new tags.
                                    if (loopCount >= 1000)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    Application.Message.Debug("パラメトリック値が不正です。 " + key + " : " + newValue);
                                    break;
                                }
                            }
                            else
                            {
                                break;
                            }

                        }

                        // タグを作成
                        newKey = "<" + key.Substring(5) + ">";

                        // 値を登録
                        if (!tmpData.ContainsKey(newKey))
                        {
                            // An existing "<name>" is kept, so a tag supplied through
                            // valueParameter wins over a "Parm." entry with the same name.
                            // "[name]" is always overwritten, which also replaces any value
                            // GetReplaceParameter cached for it.
                            tmpData[newKey] = newValue;
                        }

                        // 角括弧付きで登録
                        newKey = "[" + key.Substring(5) + "]";
                        tmpData[newKey] = newValue;
                    }
                }

                // キーと対応づいた計算式をループ
                foreach (string _key in this.partsDatas.Keys)
                {
                    // キー名を取得
                    string key = _key;
                    // In this pass each "Prim." value has only its "[name]" references resolved,
                    // not "<tag>" ones. The result is split on commas, each part goes through
                    // StringConvert.Calculate, and the provider receives the scalar or the "x,y,z"
                    // string under the full "Prim." key.
                    string newValue3 = "";

                    // 「Prim.」ならば
                    if (key.StartsWith("Prim."))
                    {
                        // 値を取得
                        value = "";
                        if (this.TryGetValue(key, ref value))
                        {
                            newValue = value;
                        }
                        else
                        {
                            newValue = "";
                        }

                        // 数値編集
                        newValue = GetReplaceParameter(tmpData, newValue, 0);

                        // 数値を分離を行う
                        string[] values = newValue.Split(new char[] { ',' });
                        // Three parts form a point and one part a scalar; any other count, such as
                        // "1,2", is logged and the entry is left out. Example: "[Half],0,5", with
                        // "[Half]" holding "1200/2", becomes "(1200/2),0,5", which splits into
                        // three parts.
                        int valueCount = values.Length;

                        // 数値パターンが３つの場合はポイントとして登録する
                        if (valueCount == 3)
                        {
                            // ３次元の値から作成
                            double x = StringConvert.Calculate(values[0]);
                            double y = StringConvert.Calculate(values[1]);
                            double z = StringConvert.Calculate(values[2]);

                            // 値の文字列を作成
                            newValue3 = x + "," + y + "," + z;

                        }
                        // １つの場合
                        else if (valueCount == 1)
                        {
                            // 計算結果を取得
                            double a = StringConvert.Calculate(values[0]);

                            // 値の文字列を作成
                            newValue3 = a + "";
                        }
                        // ここにきたら失敗
                        else
                        {
                            Application.Message.Debug("パラメトリック値が不正です。 " + key + " : " + newValue);
                            // This continue skips only the bad entry, so later "Prim." entries
                            // are still evaluated.
                            continue;
                        }

                        // 値を登録
                        paramParameter[key] = newValue3;
                    }
                }
            }

            // メモリーが開放されないようにする
            GC.KeepAlive(this);

            // パラメトリックパラメータを返す
            return paramParameter;
        }

        /// <summary>
        /// 置き換えパラメータの取得
        /// </summary>
        /// <param name="replaceData">数値パラメータ</param>
        /// <param name="dataValue">数値</param>
        /// <returns>置き換えた結果</returns>
        private string GetReplaceParameter(Dictionary<string, string> replaceData, string dataValue, int loopCount)
        {
            // 無限ループ抑制
            if (loopCount > 100)
            {
                // The counter grows by one for each nested lookup and for each substitution in the
                // same string. A self-referring value such as A = "[A]", or a string needing more
                // than about 100 steps, therefore becomes "0" at the level where the cap is hit.
                Application.Message.Debug("パラメトリック値が不正です。 " + "LoopCount " + dataValue);
                GC.KeepAlive(this);
                return "0";
            }

            // キーを取得する前に「[」を検出する
            int start = dataValue.IndexOf('[');
            int end = -1;
            // Only '[' starts a reference. A string without one, such as "3+4", is returned
            // unchanged and ends the recursion.
            if (start < 0)
            {
                // 直接数値が入っているとして返す
                GC.KeepAlive(this);
                return dataValue;
            }

            end = dataValue.IndexOf(']', start);
            // Only the first '[' and the next ']' after it are examined. A "[]" or an unclosed '['
            // turns the whole string into "0", not just that part.
            if (end >= 0 && start + 1 < end)
            {
                // 有効な値を抽出する
                string key = dataValue.Substring(start + 1, end - start - 1);
                if (String.IsNullOrEmpty( key ))
                {
                    dataValue.Replace("[]", "0" );
                    GC.KeepAlive(this);
                    return dataValue;
                }
                //角括弧付きキーの完成
                string newKey = "[" + key + "]";

                // 置き換えパラメータを数値として「」付で取得する
                string oldStr = null;
                // The tag table doubles as a cache. A "[key]" already in it, from the "Parm." pass
                // or an earlier lookup, is used directly. Otherwise the stored Value of key, or ""
                // if the key is missing, is resolved recursively and cached under "[key]".
                if (!replaceData.TryGetValue(newKey, out oldStr))
                {
                    // 値を取得
                    string value = null;
                    value = "";
                    if (this.TryGetValue(key, ref value))
                    {
                        value = value;
                    }
                    else
                    {
                        value = "";
                    }

                    // 【】でくくらない
                    oldStr = GetReplaceParameter(replaceData, value, loopCount + 1);

                    // データマップに登録
                    replaceData[newKey] = oldStr;
                }

                // 置き換えを行う
                dataValue = dataValue.Replace(newKey, "(" + oldStr + ")");

                // 再帰呼出しで再置き換えを行う
                GC.KeepAlive(this);
                // Each reference is replaced inside parentheses so the inserted expression keeps
                // its grouping, and the recursion then handles the next '['. Example: with A =
                // "3+[B]" and B = "4", "[A]*2" caches "[B]" as "4" and "[A]" as "3+(4)", and the
                // result is "(3+(4))*2". A missing key X turns "[X]+1" into "()+1".
                return GetReplaceParameter(replaceData, dataValue, loopCount + 1);
            }

            GC.KeepAlive(this);
            return "0";
        }

    }
}
