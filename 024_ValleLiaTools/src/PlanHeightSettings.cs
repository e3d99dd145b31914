/*
 * Keeps a table of plan heights keyed by height-kind name, each entry holding a floor height and
 * an offset height in one PlanHeightSettingItem. Load or PipingLoad clears the table and refills
 * it from a SettingsProvider under "PlanHeightSettings.PlanHeight.<name>" and
 * "PlanHeightSettings.PlanOffsetHeight.<name>", seeding each read with a built-in default. Save
 * writes back every key present. get_Item/set_Item reach the floor height and the string indexer
 * reaches the offset. The remaining methods pick keys or heights from whatever the last load or
 * set left in the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Web;

namespace ValleLia.Tools
{
    /// <summary>
    /// 図面上の高さの設定値
    /// </summary>
    public class PlanHeightSettings
    {
        /// <summary>
        /// 高さの種別
        /// </summary>
        public enum HeightKeys
        {
            /// <summary>
            /// Member names, not their numbers, act as keys: Load and GetNearHeightKey walk
            /// Enum.GetNames, and the default tables compare against ToString(). Renaming a member
            /// therefore changes the settings key it is stored under.
            /// </summary>
            UpperCeiling,
            Ceiling,
            WallH,
            WallM,
            WallL,
            Floor,
            UnderFloor,
            // 呼び出し側が使う項目
            AboveCeilingHeightOffSet = 7,
            /// <summary>
            /// Load also iterates these three trailing names. Neither default table matches them,
            /// so each starts at 0 height and 0 offset unless the settings hold a value, and at 0
            /// height GetNearHeightKey can pick them.
            /// </summary>
            FoorToLowest = 8,
            UpFacilityHeightOffSet = 9,
        }

        /// <summary>
        /// 高さの種別(設備)
        /// </summary>
        public enum PipingHeightKeys
        {
            /// <summary>
            /// These names equal HeightKeys names, so PipingLoad gets the same defaults as Load for
            /// them: UpperCeiling 2500/200, Floor 0/0, UnderFloor -500/-500.
            /// </summary>
            UpperCeiling,
            Floor,
            UnderFloor,
        }

        /// <summary>
        /// 高さの設定値
        /// </summary>
        private Dictionary<string, PlanHeightSettingItem> heights;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PlanHeightSettings()
        {
            // The default string comparer is ordinal and case-sensitive, so "floor" and "Floor"
            // would be separate entries.
            heights = new Dictionary<string, PlanHeightSettingItem>();
        }

        /// <summary>
        /// 高さ設定値を取得
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public double get_Item(string key)
        {
            // A missing key reads as 0.0 rather than throwing, so a lookup before any load, or of
            // a kind PipingLoad did not load such as Ceiling, returns 0.
            if (heights.ContainsKey(key))
                return heights[key].FloorHeight;
            return 0.0;
        }

        /// <summary>
        /// 高さ設定値を取得
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void set_Item(string key, double value)
        {
            if (heights.ContainsKey(key))
                heights[key].FloorHeight = value;
            else
            {
                // An unknown key creates an entry whose offset is 0. Entries are never removed
                // here, so any key written through this method is later written out by Save.
                PlanHeightSettingItem item = new PlanHeightSettingItem(value, 0);
                heights[key] = item;
            }
        }
        /// <summary>
        /// オフセット高さ設定値を取得
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.IndexerName("OffSetHeights")]
        public double this[ string key ]
        {
            // IndexerName renames this indexer's accessors to get_OffSetHeights/set_OffSetHeights,
            // which keeps them from colliding with the get_Item/set_Item methods above that carry
            // the floor height. An absent key reads as 0.0.
            get
            {
                if (heights.ContainsKey(key))
                    return heights[key].OffsetHeight;
                return 0.0;
            }
            set
            {
                if (heights.ContainsKey(key))
                    heights[key].OffsetHeight = value;
                else
                {
                    // A new entry gets floor height 0, mirroring set_Item, which zeroes the offset
                    // instead.
                    PlanHeightSettingItem item = new PlanHeightSettingItem(0, value);
                    heights[key] = item;
                }
            }
        }

        /// <summary>
        /// 設定値の取得：標準：高さ
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private static double GetDefaultHeight(string key)
        {
            // Each test is an ordinal string comparison against a member name. A key matching none
            // of the seven, including the three trailing HeightKeys members, falls through to 0.0.
            if (key == HeightKeys.UpperCeiling.ToString())
                return 2500.0; // 上部天井
            if (key == HeightKeys.Ceiling.ToString())
                return 2300.0; // 天井
            if (key == HeightKeys.WallH.ToString())
                return 1900.0; // 壁（高）
            if (key == HeightKeys.WallM.ToString())
                return 1300.0; // 壁（中）
            if (key == HeightKeys.WallL.ToString())
                return 300.0; // 壁（低）
            if (key == HeightKeys.Floor.ToString())
                return 0.0; // 床
            if (key == HeightKeys.UnderFloor.ToString())
                return -500.0; // 床下

            return 0.0;
        }

        /// <summary>
        /// 設定値の取得：標準：高さオフセット
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private static double GetDefaultOffsetHeight(string key)
        {
            if (key == HeightKeys.UpperCeiling.ToString())
                return 200.0; // 上部天井
            if (key == HeightKeys.Ceiling.ToString())
                return 0.0; // 天井

            // The three wall offsets default to the same numbers as their heights.
            if (key == HeightKeys.WallH.ToString())
                return 1900.0; // 壁（高・基準高さではコンバート時の高さが格納される）
            if (key == HeightKeys.WallM.ToString())
                return 1300.0; // 壁（中・基準高さではコンバート時の高さが格納される）
            if (key == HeightKeys.WallL.ToString())
                return 300.0; // 壁（低・基準高さではコンバート時の高さが格納される）
            if (key == HeightKeys.Floor.ToString())
                return 0.0; // 床
            if (key == HeightKeys.UnderFloor.ToString())
                return -500.0; // 床下

            return 0.0;
        }

        /// <summary>
        /// 設定値を読み込む
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public bool Load(SettingsProvider settings )
        {
            string section;

            // Clearing first means that entries added through the setters, or left by PipingLoad,
            // do not survive a reload.
            heights.Clear();

            string[] enums = Enum.GetNames(typeof(HeightKeys));
            foreach (string key in enums)
            {
                // Each local holds its default before being passed by ref, so the default is what
                // remains unless GetValue writes a stored value into it. For example, WallM with
                // nothing stored becomes 1300 height and 1300 offset.
                double height = GetDefaultHeight(key);
                section = "PlanHeightSettings.PlanHeight." + key;
                settings.GetValue(section, ref height);

                double offsetHeight = GetDefaultOffsetHeight(key);
                section = "PlanHeightSettings.PlanOffsetHeight." + key;
                settings.GetValue(section, ref offsetHeight);

                PlanHeightSettingItem item = new PlanHeightSettingItem(height, offsetHeight);
                heights[key] = item;
            }

            // Returns true on every path.
            return true;
        }

        /// <summary>
        /// 設定値を保存する
        /// </summary>
        /// <param name="settings"></param>
        public void Save(SettingsProvider settings)
        {
            string section;

            // Walks whatever keys the table holds. After PipingLoad only its three kinds are
            // written, and extra keys added through the setters are written as well.
            foreach (string key in heights.Keys)
            {
                // Both values go through the public accessors. Because the key comes from the
                // table itself, neither read falls back to 0.0.
                double height = get_Item(key);
                section = "PlanHeightSettings.PlanHeight." + key;
                settings.SetValue(section, height);

                double offsetHeight = this[key];
                section = "PlanHeightSettings.PlanOffsetHeight." + key;
                settings.SetValue(section, offsetHeight);
            }
        }
        /// <summary>
        /// 設定値を読み込む(設備)
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public bool PipingLoad(SettingsProvider settings)
        {
            string section;

            // Like Load, this replaces the whole table. Afterwards, kinds that exist only in
            // HeightKeys, such as Ceiling or WallH, read as 0 until set or reloaded.
            heights.Clear();

            string[] enums = Enum.GetNames(typeof(PipingHeightKeys));
            foreach (string key in enums)
            {
                double height = GetDefaultHeight(key);
                // The sections are the same strings Load builds, so a piping key and its
                // HeightKeys twin share one stored value.
                section = "PlanHeightSettings.PlanHeight." + key;
                settings.GetValue(section, ref height);

                double offsetHeight = GetDefaultOffsetHeight(key);
                section = "PlanHeightSettings.PlanOffsetHeight." + key;
                settings.GetValue(section, ref offsetHeight);

                PlanHeightSettingItem item = new PlanHeightSettingItem(height, offsetHeight);
                heights[key] = item;
            }

            return true;
        }

        /// <summary>
        /// 設定値の存在チェック
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ContainsKey(string key)
        {
            return heights.ContainsKey(key);
        }

        /// <summary>
        /// Returns the name of the loaded HeightKeys kind whose floor height is closest to height,
        /// scanning in declaration order; an empty table gives "". With Load defaults and height
        /// 1500, WallH differs by 400 and WallM by 200, so WallM wins. With height 0 and nothing
        /// stored for the trailing kinds, Floor ties with them and wins because it comes first.
        /// </summary>
        public string GetNearHeightKey(double height)
        {
            string key;
            double minHeight = 0;
            double _height;
            // first makes the first key found set the baseline, so minHeight's starting 0 never
            // takes part in a comparison.
            bool first = true;

            key = "";
            string[] enums = Enum.GetNames(typeof(HeightKeys));
            foreach (string _key in enums)
            {
                // Kinds absent from the table are skipped, so after PipingLoad only UpperCeiling,
                // Floor or UnderFloor can be returned.
                if (heights.ContainsKey(_key))
                {
                    _height = System.Math.Abs(get_Item(_key) - height);
                    if (first)
                    {
                        minHeight = _height;
                        key = _key;
                        first = false;
                    }
                    else if (_height < minHeight)
                    {
                        minHeight = _height;
                        key = _key;
                    }
                }
            }

            return key;
        }

        /// <summary>
        /// 天井(上部を含む)判定
        /// </summary>
        /// <param name="key"></param>
        /// <param name="offsetHeight"></param>
        /// <returns></returns>
        public bool IsCeiling(string key, ref double offsetHeight)
        {
            // key must be non-null, since Contains is called on it. Any name containing "Ceiling"
            // counts as a ceiling: UpperCeiling and AboveCeilingHeightOffSet return true with
            // their stored offset, and Ceiling itself returns true with the offset left at 0.
            offsetHeight = 0;
            if (key.Contains(HeightKeys.Ceiling.ToString()) == true)
            {
                if (key != HeightKeys.Ceiling.ToString())
                    offsetHeight = this[key];
                return true;
            }
            // Non-ceiling kinds other than Floor report their stored offset, and Floor keeps 0.
            // With Load defaults, UnderFloor gives false and -500, and WallH gives false and 1900.
            if( key != HeightKeys.Floor.ToString())
                offsetHeight = this[key];
            return false;
        }

        /// <summary>
        /// 機器間ルート生成変換時の高さを取得
        /// </summary>
        /// <param name="isCeiling"></param>
        /// <returns></returns>
        public double GetMachineToMachineRouteCreate(bool isCeiling)
        {
            // Reads the floor height of Ceiling or Floor. With Load defaults that is 2300 or 0;
            // after PipingLoad the ceiling case reads 0 because Ceiling is not loaded.
            if (isCeiling)
                return get_Item(HeightKeys.Ceiling.ToString());
            else
                return get_Item(HeightKeys.Floor.ToString());
        }

    }
}
