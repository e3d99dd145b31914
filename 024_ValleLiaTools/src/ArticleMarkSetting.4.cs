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
                int comma = line.IndexOf(',');
                if (comma < 0) continue;
                foreach (string rule in line.Substring(comma + 1).Split(','))
                {
                    string[] parts = rule.Split('|');
                    uint id;
                    if (parts.Length != 3 || !UInt32.TryParse(parts[1], out id)) continue;
                    WiringMaterialInfo info = materialCandidate.FindInfo(id);
                    if (info != null && info.MaterialName == parts[0]) info.MaterialName = parts[2];
                }
            }
        }
    }
}
