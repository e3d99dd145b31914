/*
 * Holds conversion steps for article mark settings: several forward conversions delegated to the
 * materialCandidate field, plus two passes that align each mark's construction division ID and
 * name with a ConstructDivisionSetting. SetConstructionName copies names by matching IDs.
 * UpdateConstructionID works the other way, resolving IDs by name and falling back to a default
 * division. Neither pass adds or removes marks; they only rewrite the ID and name fields.
 */
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools
{
    public partial class ArticleMarkSetting
    {
        //
        //2020 SP1以前のバージョンで保管されている情報を
        //2020 SP1以降のバージョンへ移行するための処理を行います
        //ArticleMarkSetting source:こちらへはまだ変換後の情報が保管されています
        //
        public void ConvertUnitWeight2020SP1(ArticleMarkSetting source)
        {
            materialCandidate.ConvertUnitWeight2020SP1(source.materialCandidate);
        }
        //
        //2021 以前の物性情報を2022以降の物性情報に移行するための処理を行います
        //
        public void ConvertWiringMaterialProperty2021()
        {
            materialCandidate.ConvertWiringMaterialProperty2021();
        }
        //
        //2020以前の電線仕様はyworksデータベースを検査してデフォルトの型番に置き換え
        //2020の電線仕様は選択されている型番を持つように修正
        //
        public void ConvertWiringMaterialProperty2020(ArticleMarkSetting source)
        {
            materialCandidate.ConvertWiringMaterialProperty2020(source.materialCandidate);
        }
        //2021 付加情報：設備(ｻﾌﾞｼｽﾃﾑ)
        public void SetConstructionName(ConstructDivisionSetting constructSetting)
        {
            // Each mark takes the name of the first division with the same ID. A mark whose ID
            // matches no division keeps its current name.
            foreach (ArticleMarkInfo markInfo in infos.Values)
            {
                foreach (ConstructDivisionInfo division in constructSetting.Infos.Values)
                {
                    if (markInfo.ConstructionID == division.ID)
                    {
                        markInfo.ConstructionName = division.Name;
                        break;
                    }
                }
            }
        }

        //
        //付加情報：設備を更新
        //
        public void UpdateConstructionID(ConstructDivisionSetting constructSetting)
        {
            uint defaultID = 0;
            uint useID = 0;
            // Chooses the fallback ID: the first division with PatternID 1; otherwise the first
            // non-zero division ID met. With no divisions it stays 0.
            foreach (ConstructDivisionInfo division in constructSetting.Infos.Values)
            {
                if (defaultID == 0)
                {
                    defaultID = division.ID;
                }
                if (division.PatternID == 1)
                {
                    useID = division.ID;
                    break;
                }
            }
            if (useID == 0)
            {
                useID = defaultID;
            }

            foreach (ArticleMarkInfo markInfo in infos.Values)
            {
                bool found = false;
                // Marks that have a name and a non-zero ID are matched by name, so the result
                // depends on the name, not on the old ID. Marks without a name, with ID 0, or with
                // a name no division has get the fallback. Example: divisions 5 'A' and 7 'B'
                // (PatternID 1) turn a mark 'A' with ID 3 into 5, and a mark with ID 0 into 7.
                if (!string.IsNullOrEmpty(markInfo.ConstructionName) && markInfo.ConstructionID != 0)
                {
                    foreach (ConstructDivisionInfo division in constructSetting.Infos.Values)
                    {
                        if (markInfo.ConstructionName == division.Name)
                        {
                            markInfo.ConstructionID = division.ID;
                            found = true;
                            break;
                        }
                    }
                }
                if (!found)
                {
                    markInfo.ConstructionID = useID;
                }
            }
        }

        //
        //付加情報：付加情報を引数の型番情報配列に変更する
        //
        public List<uint> GetReplacedMaterialIDs(UInt32Dictionary replacedMaterialID, List<uint> ids)
        {
            List<uint> replacedIDs = new List<uint>();
            for (int i = 0; i < ids.Count; i++)
            {
                replacedIDs.Add(replacedMaterialID[ids[i]]);
            }
            return replacedIDs;
        }
        /********************************************************/

        public enum AdditionMode
        {
            /// <summary>
            /// Each member has an explicit number, so reordering the members would not change their
            /// values.
            /// </summary>
            Keep = 0,
            Overwrite = 1,
            Rename = 2
            ,
            // 呼び出し側が使う項目
            NewID = 3,
            Replace = 4,
        }
        /********************************************************/

        //Wiring単位重量ｻﾍﾟｰﾄ「2021 SP1」前のバージョンを「2020 SP1」または「2021 SP1」の仕様に変換する
        public void AddWiringUnitWeight06000100(ArticleMarkSetting source)
        {
            materialCandidate.AddWiringUnitWeight06000100(source.materialCandidate);
        }
    }
}
