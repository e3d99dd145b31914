/*
 * Keeps named sets of nine shading display values (lighting, reflection and edge-line options) and
 * stores them through a SettingsProvider under keys of the form
 * "ShadingIndicateSettings.<Field>.<index>". Load clears the collection, reads a count, then reads
 * each indexed entry. It skips entries with empty names and renames duplicates through
 * CreateUniqueName. Save writes the count and then every entry, numbered in the dictionary's
 * enumeration order. GetName builds a setting from a material and returns the first stored name
 * whose nine values all match, so a material's current look can be traced back to a saved name.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// デザイン表示効果設定クラス
    /// </summary>
    public class ShadingIndicateSetting
    {
        /// <summary>
        /// 線光源
        /// </summary>
        public bool LineLight;

        /// <summary>
        /// 環境光
        /// </summary>
        public short Ambient;

        /// <summary>
        /// うす映り
        /// </summary>
        public short Diffuse;

        /// <summary>
        /// 鏡映り
        /// </summary>
        public short Specular;

        /// <summary>
        /// 光の鋭さ
        /// </summary>
        public short SpecularSharpness;

        /// <summary>
        /// 輪郭線の明るさ
        /// </summary>
        public short EdgeLineBrightness;

        /// <summary>
        /// 縞の明るさ
        /// </summary>
        public short StripedBrightness;

        /// <summary>
        /// 輪郭線を表示する
        /// </summary>
        public bool ShowEdge;

        /// <summary>
        /// 輪郭線を真っ黒にする
        /// </summary>
        public bool ShowEdgeByBlack;

        /// <summary>
        /// 比較する
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        public bool Equals(ShadingIndicateSetting setting)
        {
            // 線光源
            if (LineLight != setting.LineLight)
            {
                // The first differing field ends the comparison with false; since every field must
                // match, the order of the checks does not change the result.
                return false;
            }

            // 環境光
            if (Ambient != setting.Ambient)
            {
                return false;
            }

            // うす映り
            if (Diffuse != setting.Diffuse)
            {
                return false;
            }

            // 鏡映り
            if (Specular != setting.Specular)
            {
                return false;
            }

            // 光の鋭さ
            if (SpecularSharpness != setting.SpecularSharpness)
            {
                return false;
            }

            // 輪郭線の明るさ
            if (EdgeLineBrightness != setting.EdgeLineBrightness)
            {
                return false;
            }

            // 縞の明るさ
            if (StripedBrightness != setting.StripedBrightness)
            {
                // In settings built by CreateMaterialSetting this value comes from the material's
                // LineBrightness, so it is that value being compared here.
                return false;
            }

            // 輪郭線を表示する
            if (ShowEdge != setting.ShowEdge)
            {
                return false;
            }

            // 輪郭線を真っ黒にする
            if (ShowEdgeByBlack != setting.ShowEdgeByBlack)
            {
                return false;
            }

            // Reached only when all nine fields match. This is an overload taking
            // ShadingIndicateSetting rather than an override of object.Equals, and a null argument
            // throws NullReferenceException at the first comparison.
            return true;
        }

        /// <summary>
        /// マテリアル設定を生成
        /// </summary>
        /// <param name="material"></param>
        /// <param name="isShowEdge"></param>
        /// <returns></returns>
        public static ShadingIndicateSetting CreateMaterialSetting(ShadingMaterial material, bool isShowEdge)
        {
            // With a null material the result keeps the type defaults (false flags and zero
            // values), not the values from CreateDefaultSetting, so it normally matches no stored
            // preset.
            var result = new ShadingIndicateSetting();
            if (material == null)
            {
                return result;
            }

            result.LineLight = material.LineLight;
            result.Ambient = material.Ambient;
            result.Diffuse = material.Diffuse;
            result.Specular = material.Specular;
            result.SpecularSharpness = material.SpecularSharpness;
            result.EdgeLineBrightness = material.EdgeLineBrightness;
            // The field names differ here: the material's LineBrightness fills StripedBrightness.
            result.StripedBrightness = material.LineBrightness;
            result.ShowEdge = isShowEdge;                       // 外部から提供
            // Inverted flag: a material that uses its edge line brightness gives ShowEdgeByBlack
            // false, and one that does not gives true.
            result.ShowEdgeByBlack = !material.UseEdgeLineBrightness;

            return result;
        }

        /// <summary>
        /// デフォルト設定を生成
        /// </summary>
        /// <returns></returns>
        public static ShadingIndicateSetting CreateDefaultSetting()
        {
            // These are the same values Load seeds its locals with before calling GetValue: 70,
            // 50, 50, 30, 50, 50, true and false.
            var result = new ShadingIndicateSetting();

            // 線光源
            result.LineLight = false;

            // 環境光
            result.Ambient = 70;

            // うす映り
            result.Diffuse = 50;

            // 鏡映り
            result.Specular = 50;

            // 光の鋭さ
            result.SpecularSharpness = 30;

            // 輪郭線の明るさ
            result.EdgeLineBrightness = 50;

            // 縞の明るさ
            result.StripedBrightness = 50;

            // 輪郭線を表示する
            result.ShowEdge = true;

            // 輪郭線を真っ黒にする
            result.ShowEdgeByBlack = false;

            return result;
        }
    }

    /// <summary>
    /// デザイン表示効果設定管理クラス
    /// </summary>
    public class ShadingIndicateSettings
    {
        /// <summary>
        /// Maps a setting name to its values. Save numbers the entries and GetName picks its match
        /// in this dictionary's enumeration order.
        /// </summary>
        private Dictionary<string, ShadingIndicateSetting> dict;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ShadingIndicateSettings()
        {
            dict = new Dictionary<string, ShadingIndicateSetting>();
        }

        /// <summary>
        /// 読込
        /// </summary>
        /// <param name="settingsProvider"></param>
        public void Load(SettingsProvider settingsProvider)
        {
            // Clearing first makes Load replace the current contents instead of merging into them.
            dict.Clear();

            // Starts at 0, so if GetValue leaves it unchanged the loop reads no entries.
            int count = 0;
            settingsProvider.GetValue("ShadingIndicateSettings.Count", ref count);

            for (int i = 0; i < count; i++)
            {
                string name = "";
                string itemName1 = "ShadingIndicateSettings.Name." + i;
                settingsProvider.GetValue(itemName1, ref name);
                string key = name;
                // An entry with an empty name is skipped, but i still advances, so the later
                // indexed keys are still read at their own indexes.
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }

                // Two stored entries both named "A" end up as "A" and "A(2)".
                key = CreateUniqueName(key);
                ShadingIndicateSetting setting = new ShadingIndicateSetting();

                bool lineLight = false;
                string itemName2 = "ShadingIndicateSettings.LineLight." + i;
                settingsProvider.GetValue(itemName2, ref lineLight);
                setting.LineLight = lineLight;

                // Each field local is seeded with its default before GetValue, matching
                // CreateDefaultSetting.
                short ambient = 70;
                string itemName3 = "ShadingIndicateSettings.Ambient." + i;
                settingsProvider.GetValue(itemName3, ref ambient);
                setting.Ambient = ambient;

                short diffuse = 50;
                string itemName4 = "ShadingIndicateSettings.Diffuse." + i;
                settingsProvider.GetValue(itemName4, ref diffuse);
                setting.Diffuse = diffuse;

                short specular = 50;
                string itemName5 = "ShadingIndicateSettings.Specular." + i;
                settingsProvider.GetValue(itemName5, ref specular);
                setting.Specular = specular;

                short specularSharpness = 30;
                string itemName6 = "ShadingIndicateSettings.SpecularSharpness." + i;
                settingsProvider.GetValue(itemName6, ref specularSharpness);
                setting.SpecularSharpness = specularSharpness;

                short edgeLineBrightness = 50;
                string itemName7 = "ShadingIndicateSettings.EdgeLineBrightness." + i;
                settingsProvider.GetValue(itemName7, ref edgeLineBrightness);
                setting.EdgeLineBrightness = edgeLineBrightness;

                short stripedBrightness = 50;
                string itemName8 = "ShadingIndicateSettings.StripedBrightness." + i;
                settingsProvider.GetValue(itemName8, ref stripedBrightness);
                setting.StripedBrightness = stripedBrightness;

                bool showEdge = true;
                string itemName9 = "ShadingIndicateSettings.ShowEdge." + i;
                settingsProvider.GetValue(itemName9, ref showEdge);
                setting.ShowEdge = showEdge;

                bool showEdgeByBlack = false;
                string itemName10 = "ShadingIndicateSettings.ShowEdgeByBlack." + i;
                settingsProvider.GetValue(itemName10, ref showEdgeByBlack);
                setting.ShowEdgeByBlack = showEdgeByBlack;

                // The key was made unique just above, so this Add does not meet a key that is
                // already present.
                dict.Add(key, setting);
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="settingsProvider"></param>
        public void Save(SettingsProvider settingsProvider)
        {
            // The count is written before the entries, and Load reads only indexes 0 to count-1.
            // For example, saving 2 entries over an earlier save of 5 leaves old keys at indexes 2
            // to 4 in the provider, but Load never reads them.
            int count = Count;
            settingsProvider.SetValue("ShadingIndicateSettings.Count", count);

            // A separate counter keeps the indexes contiguous from 0, independent of the key
            // strings.
            int i = 0;
            foreach (var key in dict.Keys)
            {
                string itemName1 = "ShadingIndicateSettings.Name." + i;
                settingsProvider.SetValue(itemName1, key);

                var setting = dict[key];
                bool lineLight = setting.LineLight;
                string itemName2 = "ShadingIndicateSettings.LineLight." + i;
                settingsProvider.SetValue(itemName2, lineLight);

                short ambient = setting.Ambient;
                string itemName3 = "ShadingIndicateSettings.Ambient." + i;
                settingsProvider.SetValue(itemName3, ambient);

                short diffuse = setting.Diffuse;
                string itemName4 = "ShadingIndicateSettings.Diffuse." + i;
                settingsProvider.SetValue(itemName4, diffuse);

                short specular = setting.Specular;
                string itemName5 = "ShadingIndicateSettings.Specular." + i;
                settingsProvider.SetValue(itemName5, specular);

                short specularSharpness = setting.SpecularSharpness;
                string itemName6 = "ShadingIndicateSettings.SpecularSharpness." + i;
                settingsProvider.SetValue(itemName6, specularSharpness);

                short edgeLineBrightness = setting.EdgeLineBrightness;
                string itemName7 = "ShadingIndicateSettings.EdgeLineBrightness." + i;
                settingsProvider.SetValue(itemName7, edgeLineBrightness);

                short stripedBrightness = setting.StripedBrightness;
                string itemName8 = "ShadingIndicateSettings.StripedBrightness." + i;
                settingsProvider.SetValue(itemName8, stripedBrightness);

                bool showEdge = setting.ShowEdge;
                string itemName9 = "ShadingIndicateSettings.ShowEdge." + i;
                settingsProvider.SetValue(itemName9, showEdge);

                bool showEdgeByBlack = setting.ShowEdgeByBlack;
                string itemName10 = "ShadingIndicateSettings.ShowEdgeByBlack." + i;
                settingsProvider.SetValue(itemName10, showEdgeByBlack);

                i++;
            }
        }

        /// <summary>
        /// デザイン表示効果設定オブジェクト
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ShadingIndicateSetting this[string name]
        {
            get
            {
                // An unknown name throws KeyNotFoundException; the setter below adds the name or
                // overwrites its entry without checking uniqueness.
                var result = dict[name];
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                dict[name] = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// デザイン表示効果設定数
        /// </summary>
        public int Count
        {
            get
            {
                var result = dict.Count;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// デザイン表示効果設定名
        /// </summary>
        public string[] Names
        {
            get
            {
                // Returns a new array copy of the keys, so changing the array does not change the
                // collection.
                var arrays = new string[Count];
                dict.Keys.CopyTo(arrays, 0);

                GC.KeepAlive(this);

                return arrays;
            }
        }

        /// <summary>
        /// 含むか否か
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool Contains(string name)
        {
            var result = dict.ContainsKey(name);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 追加
        /// </summary>
        /// <param name="name"></param>
        /// <param name="setting"></param>
        public void Add(string name, ShadingIndicateSetting setting)
        {
            // A name that is already present makes Dictionary.Add throw ArgumentException;
            // CreateUniqueName gives a free name to use instead.
            dict.Add(name, setting);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="name"></param>
        public void Remove(string name)
        {
            // Removing a name that is not present does nothing.
            dict.Remove(name);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// デザイン表示効果設定名を取得
        /// </summary>
        /// <param name="shadingSetting"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetName(ShadingSettings shadingSetting, ShadingMaterialTypes type)
        {
            // A null argument returns the same "" as a failed match, so callers cannot tell the
            // two cases apart.
            if (shadingSetting == null)
            {
                return "";
            }

            bool isShowEdge;
            // Only the Architecture type uses the architecture edge-line flag; every other type
            // uses the other edge-line flag.
            if (type == ShadingMaterialTypes.Architecture)
            {
                isShowEdge = shadingSetting.CreateArchitectureEdgeLine;
            }
            else
            {
                isShowEdge = shadingSetting.CreateOtherEdgeLine;
            }

            // If the indexer yields null, CreateMaterialSetting returns the zeroed setting, and
            // that is what gets compared.
            var setting = ShadingIndicateSetting.CreateMaterialSetting(shadingSetting[type], isShowEdge);
            var name = GetName(setting);

            GC.KeepAlive(this);
            return name;
        }

        /// <summary>
        /// デザイン表示効果設定名を取得
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        public string GetName(ShadingIndicateSetting setting)
        {
            if (setting == null)
            {
                return "";
            }

            // A linear scan that returns the first equal entry. When two names hold identical
            // values, the name returned depends on the dictionary's enumeration order.
            foreach (var key in dict.Keys)
            {
                var value = dict[key];
                var isEqual = value.Equals(setting);
                if (isEqual)
                {
                    GC.KeepAlive(this);
                    return key;
                }
            }

            // No stored entry equals the setting.
            return "";
        }

        /// <summary>
        /// 一意な名前を作成
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string CreateUniqueName(string name)
        {
            // Null or empty input returns null rather than a name.
            if (string.IsNullOrEmpty(name))
            {
                GC.KeepAlive(this);
                return null;
            }

            string result = name;
            // Suffixes start at 2, so a taken "A" is tried next as "A(2)", then "A(3)", and so on.
            int suffix = 2;
            bool contans = dict.ContainsKey(name);
            GC.KeepAlive(this);

            while (contans)
            {
                // The suffix is always added to the original name, giving "A(3)" and not
                // "A(2)(3)".
                result = name + "(" + suffix + ")";
                suffix++;
                // Once suffix passes 1000, meaning "(2)" through "(999)" are all taken, this gives up
                // and returns null.
                if (suffix > 1000)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                contans = dict.ContainsKey(result);
                GC.KeepAlive(this);
            }

            GC.KeepAlive(this);
            return result;
        }
    }
}
