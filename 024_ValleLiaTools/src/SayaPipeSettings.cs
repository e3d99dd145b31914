/*
 * Holds saya pipe settings per pipe part. Each SayaPipeSetting carries a pipe ID, two saya part
 * IDs and a Subtractions value. SayaPipeSettings keeps two dictionaries of them, hot and cold,
 * both keyed by the pipe's full ID. Persistence runs from SayaPipeSettings.Load/Save, which handle
 * an Output flag and a count per dictionary, down to SayaPipeSetting.Load/Save for each indexed
 * entry. The outer class stores the pipe ID itself; SayaPipeSetting does not. The dictionary
 * properties hand out and take in copies built by CloneDictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace ValleLia.Tools
{
    /// <summary>
    /// 鞘管の設定。
    /// 製品ID、サイズ1の鞘管、サイズ2の鞘管、余長を管理する。
    /// </summary>
    public class SayaPipeSetting
    {
        /// <summary>
        /// These fields are only filled with a Clone result or a newly constructed PartsID, never
        /// with a caller's instance.
        /// </summary>
        private PartsID pipeID = null;
        private PartsID sayaPipeID = null;
        private PartsID sayaOptionID = null;
        private double subtractions = 0;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public SayaPipeSetting() { }

        #region プロパティ

        /// <summary>
        /// 製品IDを取得設定する。
        /// </summary>
        public PartsID PipeID
        {
            get
            {
                // A null field yields null; otherwise the result of Clone is returned instead of
                // the field itself.
                if (this.pipeID != null)
                {
                    var id = this.pipeID.Clone();
                    GC.KeepAlive(this);
                    return id;
                }
                GC.KeepAlive(this);
                return null;
            }
            set
            {
                // A null value clears the field; otherwise the field holds what Clone returns
                // rather than value itself.
                if (value != null)
                {
                    this.pipeID = value.Clone();
                }
                else
                    this.pipeID = null;
            }
        }

        /// <summary>
        /// 鞘管(1)のIDを取得設定する。
        /// </summary>
        public PartsID SayaPipeID
        {
            get
            {
                if (this.sayaPipeID != null)
                {
                    var id = this.sayaPipeID.Clone();
                    GC.KeepAlive(this);
                    return id;
                }
                GC.KeepAlive(this);
                return null;
            }
            set
            {
                if (value != null)
                {
                    this.sayaPipeID = value.Clone();
                }
                else
                    this.sayaPipeID = null;
            }
        }

        /// <summary>
        /// 鞘管(2)のIDを取得設定する。
        /// </summary>
        public PartsID SayaOptionID
        {
            get
            {
                if (this.sayaOptionID != null)
                {
                    var id = this.sayaOptionID.Clone();
                    GC.KeepAlive(this);
                    return id;
                }
                GC.KeepAlive(this);
                return null;
            }
            set
            {
                if (value != null)
                {
                    this.sayaOptionID = value.Clone();
                }
                else
                    this.sayaOptionID = null;
            }
        }

        /// <summary>
        /// 鞘管の余長を取得設定する。
        /// </summary>
        public double Subtractions
        {
            get
            {
                return this.subtractions;
            }
            set
            {
                this.subtractions = value;
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 複製を作成する。
        /// </summary>
        /// <returns>複製を返す</returns>
        public SayaPipeSetting Clone()
        {
            var setting = new SayaPipeSetting();
            setting.Copy(this);
            return setting;
        }

        /// <summary>
        /// コピーを行う。
        /// </summary>
        /// <param name="source">コピー元のデータを指定する。</param>
        public void Copy(SayaPipeSetting source)
        {
            // Reads the IDs through the public getters, so each stored ID is a Clone result and
            // not the source's field reference. Subtractions is copied by value. source must not
            // be null.
            this.pipeID = source.PipeID;
            this.sayaPipeID = source.SayaPipeID;
            this.sayaOptionID = source.SayaOptionID;
            this.subtractions = source.subtractions;
        }
        /// <summary>
        /// ファイルから直接取り込みます。
        /// </summary>
        /// <param name="base"></param>
        /// <param name="settings"></param>
        public void Load(string @base, SettingsProvider settings)
        {
            // Reads "<base>.SayaPipeID", "<base>.SayaOptionID" and "<base>.Subtractions";
            // SayaPipeSettings passes a base such as "SayaPipeSettings.Hots.0". pipeID is not read
            // here, so the caller sets PipeID after this call.
            string SayaOption = null;
            string sayaPipe = null;
            var str = "";
            settings.GetValue(@base + "." + nameof(SayaPipeID), ref str);
            sayaPipe = str;
            // An empty result clears the ID to null instead of constructing a PartsID from it.
            if (!string.IsNullOrEmpty(sayaPipe))
            {
                this.sayaPipeID = new PartsID(sayaPipe);
            }
            else
                this.sayaPipeID = null;

            str = "";
            settings.GetValue(@base + "." + nameof(SayaOptionID), ref str);
            SayaOption = str;
            if (!string.IsNullOrEmpty(SayaOption))
            {
                this.sayaOptionID = new PartsID(SayaOption);
            }
            else
                this.sayaOptionID = null;

            // sb starts at 0.0, the same default the field has.
            var sb = 0.0;
            settings.GetValue(@base + "." + nameof(Subtractions), ref sb);
            this.subtractions = sb;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Xmlから取り込みます。
        /// </summary>
        /// <param name="xmlElement"></param>
        public void Load(XmlElement xmlElement)
        {
            // GetAttribute returns an empty string for a missing attribute, so an absent
            // SayaPipeID or SayaOptionID attribute becomes null. This matches Save(XmlElement),
            // which omits null IDs.
            var sayaPipe = xmlElement.GetAttribute(nameof(SayaPipeID));
            if (!string.IsNullOrEmpty(sayaPipe))
            {
                this.sayaPipeID = new PartsID(sayaPipe);
            }
            else
                this.sayaPipeID = null;

            var SayaOption = xmlElement.GetAttribute(nameof(SayaOptionID));
            if (!string.IsNullOrEmpty(SayaOption))
            {
                this.sayaOptionID = new PartsID(SayaOption);
            }
            else
                this.sayaOptionID = null;

            this.subtractions = ValleLia.Math.StringConvert.ToDouble(xmlElement.GetAttribute(nameof(Subtractions)));
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ファイルに直接書き込みます。
        /// </summary>
        /// <param name="base"></param>
        /// <param name="settings"></param>
        public void Save(string @base, SettingsProvider settings)
        {
            // A null ID is saved as an empty string, which Load(string, SettingsProvider) turns
            // back into null.
            if (this.sayaPipeID != null)
            {
                string sayaPipe = this.sayaPipeID.FullID;
                settings.SetValue(@base + "." + nameof(SayaPipeID), sayaPipe);
            }
            else
            {
                string sayaPipe = "";
                settings.SetValue(@base + "." + nameof(SayaPipeID), sayaPipe);
            }

            if (this.sayaOptionID != null)
            {
                string sayaOption = this.sayaOptionID.FullID;
                settings.SetValue(@base + "." + nameof(this.SayaOptionID), sayaOption);
            }
            else
            {
                string sayaOption = "";
                settings.SetValue(@base + "." + nameof(this.SayaOptionID), sayaOption);
            }

            double distance = this.subtractions;
            settings.SetValue(@base + "." + nameof(Subtractions), distance);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Xml用に書き込みます。
        /// </summary>
        /// <param name="xmlElement"></param>
        public void Save(XmlElement xmlElement)
        {
            // Unlike the provider Save, null IDs leave the attribute unset rather than empty, and
            // Load(XmlElement) reads both cases as null. pipeID is not written here either.
            if (this.sayaPipeID != null)
            {
                xmlElement.SetAttribute(nameof(SayaPipeID), this.sayaPipeID.FullID);
            }

            if (this.sayaOptionID != null)
            {
                xmlElement.SetAttribute(nameof(this.SayaOptionID), this.sayaOptionID.FullID);
            }

            //余長
            xmlElement.SetAttribute(nameof(this.Subtractions), this.subtractions.ToString());
            GC.KeepAlive(this);
        }
        #endregion
    }
    /// <summary>
    /// 鞘管の設定管理クラス。
    /// </summary>
    public class SayaPipeSettings
    {
        /// <summary>
        /// output defaults to true; hots and colds map a pipe's PartsID.FullID to its setting.
        /// </summary>
        bool output = true;
        Dictionary<string, SayaPipeSetting> hots;
        Dictionary<string, SayaPipeSetting> colds;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public SayaPipeSettings()
        {
            this.hots = new Dictionary<string, SayaPipeSetting>();
            this.colds = new Dictionary<string, SayaPipeSetting>();
        }

        #region プロパティ

        public bool Output { get => this.output; set => this.output = value; }

        /// <summary>
        /// ホット側の設定を取得設定する。
        /// </summary>
        public Dictionary<string, SayaPipeSetting> Hots
        {
            get
            {
                // Returns a new dictionary built by CloneDictionary, so adding, removing or
                // replacing entries in the result leaves this.hots unchanged.
                var result = CloneDictionary(this.hots);
                return result;
            }
            set
            {
                // Stores a copy of value; a null value leaves an empty dictionary.
                var result = CloneDictionary(value);
                this.hots = result;
            }
        }

        /// <summary>
        /// ホット側の設定を取得する。
        /// </summary>
        /// <param name="partsID">部材IDを指定する。</param>
        /// <returns>設定を返す。</returns>
        public SayaPipeSetting get_Hots(PartsID partsID)
        {
            // Unlike the Hots property, this returns the stored instance itself, so changes made
            // to it show in this object. An unknown ID yields null, and partsID must not be null.
            if (this.hots.ContainsKey(partsID.FullID))
            {
                var result = this.hots[partsID.FullID];
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// ホット側の設定を設定する。
        /// </summary>
        /// <param name="partsID">部材IDを指定する。</param>
        /// <param name="value">設定を指定する。</param>
        public void set_Hots(PartsID partsID, SayaPipeSetting value)
        {
            // Stores value by reference under partsID.FullID, replacing any existing entry.
            this.hots[partsID.FullID] = value;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コールド側の設定を取得設定する。
        /// </summary>
        public Dictionary<string, SayaPipeSetting> Colds
        {
            get
            {
                var result = CloneDictionary(this.colds);
                return result;
            }
            set
            {
                var result = CloneDictionary(value);
                this.colds = result;
            }
        }

        /// <summary>
        /// コールド側の設定を取得設定する。
        /// </summary>
        /// <param name="partsID">部材IDを指定する。</param>
        /// <returns>設定を返す。</returns>
        public SayaPipeSetting this[PartsID partsID]
        {
            get
            {
                // Indexer for the cold side, with the same lookup and storage as get_Hots and
                // set_Hots but applied to colds.
                if (this.colds.ContainsKey(partsID.FullID))
                {
                    var result = this.colds[partsID.FullID];
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return null;
            }
            set
            {
                this.colds[partsID.FullID] = value;
                GC.KeepAlive(this);
            }
        }

        #endregion

        #region 初期化

        /// <summary>
        /// クリアを行う。
        /// </summary>
        public void Clear()
        {
            // Output is left unchanged.
            this.hots.Clear();
            this.colds.Clear();
            GC.KeepAlive(this);
        }

        #endregion

        #region ユーティリティ

        /// <summary>
        /// 複製を作成する。
        /// </summary>
        /// <param name="dic">複製元の辞書を指定する。</param>
        /// <returns>複製した辞書を返す。</returns>
        private Dictionary<string, SayaPipeSetting> CloneDictionary(Dictionary<string, SayaPipeSetting> dic)
        {
            var dic2 = new Dictionary<string, SayaPipeSetting>();
            // Each value gets a new SayaPipeSetting filled by Copy, so keys are shared but setting
            // objects are not. Each value must be non-null because Copy reads its members. A null
            // or empty input gives an empty dictionary.
            if (dic != null && dic.Count > 0)
            {
                foreach (var key in dic.Keys)
                {
                    var sayaPipeSetting = dic[key];
                    var sayaPipeSetting2 = new SayaPipeSetting();
                    sayaPipeSetting2.Copy(sayaPipeSetting);
                    dic2[key] = sayaPipeSetting2;
                }
            }
            GC.KeepAlive(this);
            return dic2;
        }

        #endregion

        #region 複製

        /// <summary>
        /// 複製を作成する。
        /// </summary>
        /// <returns>複製を返す。</returns>
        public SayaPipeSettings Clone()
        {
            var settings = new SayaPipeSettings();
            settings.Copy(this);
            return settings;
        }

        /// <summary>
        /// コピーを作成する。
        /// </summary>
        /// <param name="source">コピー元を指定する。</param>
        public void Copy(SayaPipeSettings source)
        {
            // The dictionaries are rebuilt through CloneDictionary rather than assigned, so the
            // two objects do not share setting instances.
            this.output = source.output;
            this.hots = this.CloneDictionary(source.hots);
            this.colds = this.CloneDictionary(source.colds);
        }
        
        private void Load(string settingType, ref Dictionary<string, SayaPipeSetting> dic, SettingsProvider settings)
        {
            string partsID = null;
            // A null dictionary is replaced through ref with a new one; otherwise existing entries
            // are removed, so entries absent from the provider are not kept.
            if (dic == null)
            {
                dic = new Dictionary<string, SayaPipeSetting>();
            }
            else
                dic.Clear();
            // Entries are read for indexes 0 to Count-1. With Count 2 under
            // "SayaPipeSettings.Hots.", the keys are "SayaPipeSettings.Hots.0.PipeID" and
            // "SayaPipeSettings.Hots.1.PipeID", plus the keys SayaPipeSetting.Load reads under
            // each index.
            int count = 0;
            settings.GetValue(settingType + "Count", ref count);
            for (int index = 0; index < count; ++index)
            {
                partsID = "";
                settings.GetValue(settingType + index + ".PipeID", ref partsID);
                var id = partsID;
                // An index with an empty PipeID is skipped, and a PipeID seen twice keeps the
                // later setting.
                if (!string.IsNullOrEmpty(id))
                {
                    var setting = new SayaPipeSetting();
                    setting.Load(settingType + index, settings);
                    // PipeID is set after Load because SayaPipeSetting.Load does not read it; the
                    // value comes from the outer ".PipeID" key.
                    setting.PipeID = new PartsID(id);
                    dic[id] = setting;
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ファイルから直接取り込みます。
        /// </summary>
        /// <param name="settings"></param>
        public void Load(SettingsProvider settings)
        {
            // value starts at true, the same as the field's default.
            var value = true;
            settings.GetValue("SayaPipeSettings.Output", ref value);
            this.output = value;
            // Hots and Colds use separate prefixes, so the two dictionaries never share keys.
            this.Load("SayaPipeSettings.Hots.", ref this.hots, settings);
            this.Load("SayaPipeSettings.Colds.", ref this.colds, settings);
        }
        
        private void Save(string settingType, ref Dictionary<string, SayaPipeSetting> dic, SettingsProvider settings)
        {
            // Indexes follow the dictionary's enumeration order and restart at 0 for each call.
            // The dictionary key, not the setting's own PipeID, is written as ".PipeID", and Load
            // later uses it both as the key and as PipeID.
            if (dic != null && dic.Count != 0)
            {
                settings.SetValue(settingType + "Count", dic.Count);
                int index = 0;
                foreach (var key in dic.Keys)
                {
                    var id = key;
                    settings.SetValue(settingType + index + ".PipeID", id);
                    dic[key].Save(settingType + index, settings);
                    ++index;
                }
                GC.KeepAlive(this);
            }
            else
            {
                // An empty or null dictionary still writes Count 0, so a later Load reads no
                // entries for it.
                settings.SetValue(settingType + "Count", 0);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ファイルに直接書き込みます。
        /// </summary>
        /// <param name="settings"></param>
        public void Save(SettingsProvider settings)
        {
            // Writes the same keys that Load reads, in the same order: Output, then Hots, then
            // Colds.
            settings.SetValue("SayaPipeSettings.Output", this.output);
            this.Save("SayaPipeSettings.Hots.", ref this.hots, settings);
            this.Save("SayaPipeSettings.Colds.", ref this.colds, settings);
        }
        #endregion
    }
}
