/*
 * Maintains the material names in the candidates and builds the key strings used by the wire-count
 * symbol conversion master. GetComparisonKey writes one key per symbol, optionally followed by one
 * "name|ID|name" rule per material. After those rules have been edited, ConvertMaterialCandidate
 * reads them back and renames the matching candidates.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    public partial class ArticleMarkSetting
    {
        /// <summary>
        /// 変換マスター（GetConvert06000008 の形式）のカンマの後ろの規則 "名称|ID|表示名" に従い、
        /// 材料候補のうちIDと名称が一致するものの名称を表示名にする。
        /// </summary>
        public void ConvertMaterialCandidate(List<string> convertList)
        {
            foreach (string line in convertList)
            {
                // Lines without a comma carry no rules; the key before the comma is ignored here.
                int comma = line.IndexOf(',');
                if (comma < 0) continue;
                foreach (string rule in line.Substring(comma + 1).Split(','))
                {
                    // A rule counts only with exactly three parts and a numeric ID, e.g. "A|12|B"
                    // renames candidate 12 from A to B.
                    string[] parts = rule.Split('|');
                    uint id;
                    if (parts.Length != 3 || !UInt32.TryParse(parts[1], out id)) continue;
                    WiringMaterialInfo info = materialCandidate.FindInfo(id);
                    // The old name must still match, so a rule written before a rename has no
                    // effect.
                    if (info != null && info.MaterialName == parts[0]) info.MaterialName = parts[2];
                }
            }
        }

        /// <summary>
        /// 条数記号コンバート用のキー（変換マスターのカンマより前の形式
        /// "グループ名_グループID_記号名_記号ID_材料名_材料ID_..._"）を返す。
        /// withRules が true なら、続けて材料ごとに一度 ",材料名|材料ID|材料名" の規則を付ける（表示名は後で書き換える）。
        /// グループの無い記号は null（書き出さない）。
        /// </summary>
        public string GetComparisonKey(ArticleMarkInfo info, bool withRules)
        {
            if (info == null) return null;
            ArticleMarkGroup group = groups[info.GroupID];
            if (group == null) return null;
            System.Text.StringBuilder key = new System.Text.StringBuilder();
            key.Append(group.DisplayName).Append('_').Append(group.ID).Append('_');
            key.Append(info.Name).Append('_').Append(info.ID).Append('_');
            System.Text.StringBuilder rules = new System.Text.StringBuilder();
            // Each ID gets one rule even when the material repeats: IDs {5, 5} named X give key
            // "…X_5_X_5_" and rules ",X|5|X".
            List<uint> ruled = new List<uint>();
            if (info.MaterialIDs != null)
            {
                foreach (uint id in info.MaterialIDs)
                {
                    WiringMaterialInfo material = materialCandidate.FindInfo(id);
                    // An ID with no candidate still appears in the key, with an empty name.
                    string name = material != null ? material.MaterialName : string.Empty;
                    key.Append(name).Append('_').Append(id).Append('_');
                    if (!ruled.Contains(id))
                    {
                        ruled.Add(id);
                        rules.Append(',').Append(name).Append('|').Append(id).Append('|').Append(name);
                    }
                }
            }
            if (withRules) key.Append(rules.ToString());
            return key.ToString();
        }
    }
}
