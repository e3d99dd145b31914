/*
 * Keeps named beam penetration area settings in a dictionary for lookup, plus a name list that
 * fixes their order. Add, Insert, Remove and Clear change both collections together so they stay
 * in step. Load rebuilds both from a settings provider: it seeds six defaults when no count key
 * exists, and otherwise reads entries by index. Save writes the entries in list order and then the
 * count, so a later Load gets them back in the same order. A comparer orders sleeve settings by
 * beam depth.
 */
using System;
using System.Collections.Generic;
namespace ValleLia.Tools
{
    // 梁貫通設定クラス
    public class BeamPenetrationAreaSettings
    {
        // 設定ディクショナリ
        private Dictionary<String, BeamPenetrationArea> settings;
        // 設定名称リスト
        private List<String> settingNameList;
        // コンストラクタ
        public BeamPenetrationAreaSettings()
        {
            // The dictionary holds the data, while the list keeps the display and save order,
            // which dictionary enumeration does not guarantee.
            settings = new Dictionary<String, BeamPenetrationArea>();    // 設定ディクショナリ
            settingNameList = new List<String>();                        // 設定名称リスト
        }
        // 設定名称リストの取得
        public List<String> SettingNameList
        {
            // Returns the internal list itself, so names should be added or removed through Add,
            // Insert and Remove to keep the dictionary in step.
            get { return settingNameList; }
        }
        // 梁貫通範囲設定のロード
        public void Load(SettingsProvider settingsProvider)
        {
            // A null provider leaves the current settings untouched.
            if (settingsProvider != null) {
                settings.Clear();
                settingNameList.Clear();
                // No saved count means nothing was stored yet, so six defaults are appended in
                // this order; the next Save gives them indices 0 to 5.
                if (settingsProvider.ContainsKey("BeamPenetrationArea.Count") == false) {
                    BeamPenetrationArea penetration = new BeamPenetrationArea();
                    penetration.SetDef1BeamPenetrationArea();
                    Add("S梁" + "(一般貫通+小径貫通)", penetration);
                    penetration = new BeamPenetrationArea();
                    penetration.SetDef2BeamPenetrationArea();
                    Add("S梁" + "(一般貫通のみ)", penetration);
                    penetration = new BeamPenetrationArea();
                    penetration.SetDef3BeamPenetrationArea();
                    Add("RC梁" + "(一般貫通+小径貫通)", penetration);
                    penetration = new BeamPenetrationArea();
                    penetration.SetDef4BeamPenetrationArea();
                    Add("RC梁" + "(一般貫通のみ)", penetration);
                    penetration = new BeamPenetrationArea();
                    penetration.SetDef5BeamPenetrationArea();
                    Add("SRC梁" + "(一般貫通+小径貫通)", penetration);
                    penetration = new BeamPenetrationArea();
                    penetration.SetDef6BeamPenetrationArea();
                    Add("SRC梁" + "(一般貫通のみ)", penetration);

                } else {
                    // 個数取得
                    UInt32 settingCount = 0;
                    settingsProvider.GetValue("BeamPenetrationArea.Count", ref settingCount);
                    // 情報取得
                    for (Int32 index = 0; index < (Int32)settingCount; index++) {
                        // A missing name at one index is skipped and later indices are still read,
                        // so fewer entries than the count may load.
                        if (settingsProvider.ContainsKey("BeamPenetrationArea.SettingName" + index) == false) {
							continue;
						}
                        String keyName = settingsProvider.get_String("BeamPenetrationArea.SettingName" + index);
                        // If a name repeats, the first index wins; for example, "A" at indices 0
                        // and 2 loads only index 0.
                        if (settings.ContainsKey(keyName) == false) {
                            BeamPenetrationArea setting = new BeamPenetrationArea();
                            setting.Load(settingsProvider, index);
                            Add(keyName, setting);
                        }
                    }
                }
            }
        }
        // 梁貫通範囲設定のセーブ
        public void Save(SettingsProvider settingsProvider)
        {
            if (settingsProvider != null) {
                Int32 index = 0;
                // Indices are renumbered from the list position, so entries loaded from indices 0
                // and 2 are saved as 0 and 1.
                foreach(String settingString in this.settingNameList) {
                    String keyName = "BeamPenetrationArea.SettingName" + index;
                    settingsProvider.SetValue(keyName, settingString);
                    settings[settingString].Save(settingsProvider ,index);
                    index++;
                }
                // The count is written last and equals the number of entries just written.
                settingsProvider.SetValue("BeamPenetrationArea.Count", index);
                GC.KeepAlive(this);
            }
        }
        // クリア
        public void Clear()
        {
            settings.Clear();
            settingNameList.Clear();
            GC.KeepAlive(this);
        }
        // 設定の追加
        public void Add(String keyName, BeamPenetrationArea setting)
        {
            // A null or empty name is ignored.
            if (String.IsNullOrEmpty(keyName)) {
                GC.KeepAlive(this);
                return;
            }
            // An existing name has its setting replaced but keeps its place in the list.
            if (settings.ContainsKey(keyName)) {
                settings[keyName] = setting;
            } else {
                settings.Add(keyName, setting);
                settingNameList.Add(keyName);
            }
            GC.KeepAlive(this);
        }
        // 設定の挿入
        public void Insert(Int32 index, String keyName, BeamPenetrationArea setting)
        {
            // An existing name makes this a no-op; index must lie between 0 and the list count, or
            // List.Insert throws ArgumentOutOfRangeException.
            if (settingNameList.Contains(keyName)) {
                GC.KeepAlive(this);
                return;
            }
            settings.Add(keyName, setting);
            settingNameList.Insert(index, keyName);
            GC.KeepAlive(this);
        }
        // 設定の削除
        public void Remove(String keyName)
        {
            if (settings.ContainsKey(keyName)) {
                settings.Remove(keyName);
                settingNameList.Remove(keyName);
            }
            GC.KeepAlive(this);
        }
        // 梁貫通範囲設定の取得
        public BeamPenetrationArea GetBeamPenetrationArea(String keyName)
        {
            // An unknown name returns null instead of throwing.
            if (settings.ContainsKey(keyName) == false) {
                GC.KeepAlive(this);
                return null;
            }
            BeamPenetrationArea setting = settings[keyName];
            GC.KeepAlive(this);
            return setting;
        }
    }
    public class BeamPenetrationSleeveSettingComparer : IComparer<BeamPenetrationSleeveSetting>
    {
        public BeamPenetrationSleeveSettingComparer()
        {
        }

        /// <summary>
        /// Orders ascending by BeamDepthSize, so depths 300 and 450 return -1 and equal depths
        /// return 0.
        /// </summary>
        public virtual Int32 Compare(BeamPenetrationSleeveSetting settingX, BeamPenetrationSleeveSetting settingY)
        {
            var x = settingX.BeamDepthSize;
            var y = settingY.BeamDepthSize;
            if ( x == y)
            {
                return 0;
            }
            else if (x > y)
            {
                return 1;
            }
            else
            {
                return -1;
            }

        }
    }
}
