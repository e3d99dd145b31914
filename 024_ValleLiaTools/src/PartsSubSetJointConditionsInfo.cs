/*
 * Describes joint combination conditions as a list of single comparisons plus a flag that says
 * whether all or any must hold, and stores them in a SettingsProvider under keys added to a
 * caller's baseKey. PartsSubSetJointConditionsInfo owns the list and writes ".ConditionCount"
 * followed by ".Condition0", ".Condition1" and so on. Under each of those prefixes an entry saves
 * its two targets, two numbers, limit and operator. The container's Load, Save, Copy and equality
 * methods each call the matching method of every entry in list order.
 */
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// 継手の組み合わせ条件
    /// </summary>
    public class PartsSubSetJointConditionsInfo
    {
        /// <summary>
        /// 条件を全て満たす（Falce=条件を１つでも満たす）
        /// </summary>
        public bool AndCondition;

        /// <summary>
        /// 条件
        /// </summary>
        public List<PartsSubSetJointConditionInfo> Conditions;

        /// <summary>
        /// constructor
        /// </summary>
        public PartsSubSetJointConditionsInfo()
        {
            // Starts with an empty list, so two freshly constructed instances compare as equal.
            this.Conditions = new List<PartsSubSetJointConditionInfo>();
        }

        /// <summary>
        /// 文書をロードする
        /// </summary>
        /// <param name="baseKey">キーの名称</param>
        /// <param name="settings">記述元</param>
        /// <returns>処理ステータス</returns>
        public bool Load(string baseKey, SettingsProvider settings)
        {
            // AndCondition is seeded with true before GetValue, whereas a freshly constructed
            // instance holds false.
            bool orcondition = true;
            settings.GetValue(baseKey + ".AndCondition", ref orcondition);
            this.AndCondition = orcondition;
            int condcount = 0;
            // ConditionCount is seeded with 0; when it still reads 0 no entries are loaded and the
            // list stays empty.
            settings.GetValue(baseKey + ".ConditionCount", ref condcount);
            this.Conditions = new List<PartsSubSetJointConditionInfo>();
            for (var loop = 0; loop < condcount; loop++)
            {
                var condinfo = new PartsSubSetJointConditionInfo();
                // Entries whose Load returns false are skipped. PartsSubSetJointConditionInfo.Load
                // returns true on every path, so each index from 0 to ConditionCount − 1 is added
                // in order.
                if (condinfo.Load(baseKey + ".Condition" + loop, settings) == true)
                {
                    this.Conditions.Add(condinfo);
                }
            }
            return (true);
        }

        /// <summary>
        /// 文書に保存する
        /// </summary>
        /// <param name="baseKey">キーの名称</param>
        /// <param name="settings">記述元</param>
        public void Save(string baseKey, SettingsProvider settings)
        {
            {
                var worklist = this.AndCondition;
                // AndCondition is written even when the list has no conditions.
                settings.SetValue(baseKey + ".AndCondition", worklist);
            }

            {
                var condinfos = this.Conditions;
                // A null or empty list writes only ConditionCount 0, which a later Load turns back
                // into an empty list.
                if (condinfos != null && condinfos.Count > 0)
                {
                    int concondcount = this.Conditions.Count;
                    settings.SetValue(baseKey + ".ConditionCount", concondcount);
                    for (int loop = 0; loop < this.Conditions.Count; loop++)
                    {
                        string workstr = ".Condition";
                        var condinfo = this.Conditions[loop];
                        // Entry i goes under baseKey + ".Condition" + i, the key Load reads for
                        // index i.
                        condinfo.Save(baseKey + workstr + loop, settings);
                    }
                }
                else
                {
                    settings.SetValue(baseKey + ".ConditionCount", 0);
                }
                //ここまで
            }
            return;
        }

        /// <summary>
        /// 情報を複製する
        /// </summary>
        /// <param name="source">複製情報</param>
        public void Copy(PartsSubSetJointConditionsInfo source)
        {
            this.AndCondition = source.AndCondition;
            // The list is rebuilt with a new PartsSubSetJointConditionInfo for each source entry,
            // so the copy can be edited without changing the source's entries.
            this.Conditions = new List<PartsSubSetJointConditionInfo>();
            var condinfos = source.Conditions;
            if (condinfos != null && condinfos.Count > 0)
            {
                for (int loop = 0; loop < source.Conditions.Count; loop++)
                {
                    var condinfo = source.Conditions[loop];
                    var workinfo = new PartsSubSetJointConditionInfo();
                    workinfo.Copy(condinfo);
                    this.Conditions.Add(workinfo);
                }
            }
            return;
        }

        /// <summary>
        /// オブジェクトを複製する
        /// </summary>
        /// <returns>複製オブジェクト</returns>
        public PartsSubSetJointConditionsInfo Clone()
        {
            // Clone is a new instance filled through Copy.
            var newinfo = new PartsSubSetJointConditionsInfo();
            newinfo.Copy(this);
            return newinfo;
        }

        /// <summary>
        /// オブジェクトを比較する
        /// </summary>
        /// 
        /// <param name="object">比較対象</param>
        ///
        /// <returns>比較結果</returns>
        public bool IsEqualsForObjectCompare(object? @object)
        {
            var jointupdateinfo = @object as PartsSubSetJointConditionsInfo;
            if (jointupdateinfo == null) return (false);
            {
                // Comparison order is AndCondition, then count, then each entry by index; the same
                // conditions in a different order compare as unequal.
                var summarydata1 = this.AndCondition;
                var summarydata2 = jointupdateinfo.AndCondition;
                if (summarydata1 != summarydata2)
                {
                    return (false);
                }
            }

            {
                var cat1count = this.Conditions!.Count;
                var cat2count = jointupdateinfo.Conditions!.Count;
                if (cat1count != cat2count)
                {
                    return (false);
                }
                for (int loop = 0; loop < cat1count; loop++)
                {
                    var cond1 = this.Conditions[loop];
                    var cond2 = jointupdateinfo.Conditions[loop];
                    if (cond1.IsEqualsForObjectCompare(cond2) != true)
                    {
                        return (false);
                    }
                }
            }
            return (true);
        }
    }

    /// <summary>
    /// 継手の組み合わせ条件
    /// </summary>
    public class PartsSubSetJointConditionInfo
    {
        /// <summary>
        /// 判定対象A
        /// </summary>
        public DataType TargetA;

        /// <summary>
        /// 番号A
        /// </summary>
        public int NumberA;

        /// <summary>
        /// 判定対象B
        /// </summary>
        public DataType TargetB;

        /// <summary>
        /// 番号B
        /// </summary>
        public int NumberB;

        /// <summary>
        /// 値
        /// </summary>
        public double Limit;

        /// <summary>
        /// 比較演算子
        /// </summary>
        public string? ComparisonOperator;

        /// <summary>
        /// 判定対象の種類
        /// </summary>
        public enum DataType
        {
            /// <summary>
            /// 番号
            /// </summary>
            Number,

            /// <summary>
            /// 口径
            /// </summary>
            Size,

            /// <summary>
            /// 口径１ .Size1 
            /// </summary>
            Size1,

            /// <summary>
            /// 口径２ .Size2
            /// </summary>
            Size2,

            /// <summary>
            /// 接続区分 .U
            /// </summary>
            ConnectedType,
        }

        /// <summary>
        /// 文書をロードする
        /// </summary>
        /// <param name="baseKey">キーの名称</param>
        /// <param name="settings">記述元</param>
        /// <returns>処理ステータス</returns>
        public bool Load(string baseKey, SettingsProvider settings)
        {
            string? str0 = null;

            // Both targets pass Size as the fallback to GetEnum, while a constructed instance
            // holds Number, the enum's first value.
            this.TargetA = settings.GetEnum(baseKey + ".TargetA", DataType.Size);

            this.TargetB = settings.GetEnum(baseKey + ".TargetB", DataType.Size);
            {
                // NumberA and NumberB are seeded with 1, not 0.
                int worknint = 1;
                settings.GetValue(baseKey + ".NumberA", ref worknint);
                this.NumberA = worknint;
            }

            {
                int worknint = 1;
                settings.GetValue(baseKey + ".NumberB", ref worknint);
                this.NumberB = worknint;
            }

            // Limit is seeded with 0 and the operator with an empty string.
            double worklimit = 0d;
            settings.GetValue(baseKey + ".Limit", ref worklimit);
            this.Limit = worklimit;

            str0 = "";
            settings.GetValue(baseKey + ".ComparisonOperator", ref str0);
            this.ComparisonOperator = str0;
            //2021/09/23 ここまで
            return true;
        }

        /// <summary>
        /// 文書に保存する
        /// </summary>
        /// <param name="baseKey">キーの名称</param>
        /// <param name="settings">記述元</param>
        public void Save(string baseKey, SettingsProvider settings)
        {
            {
                // Writes the six keys Load reads, each a suffix on baseKey.
                var work = this.TargetA;
                settings.SetValue(baseKey + ".TargetA", work);
            }

            {
                var work = this.TargetB;
                settings.SetValue(baseKey + ".TargetB", work);
            }

            {
                var work = this.NumberA;
                settings.SetValue(baseKey + ".NumberA", work);
            }

            {
                var work = this.NumberB;
                settings.SetValue(baseKey + ".NumberB", work);
            }

            {
                var work = this.Limit;
                settings.SetValue(baseKey + ".Limit", work);
            }

            {
                string? work = this.ComparisonOperator;
                settings.SetValue(baseKey + ".ComparisonOperator", work);
            }
            //2021/09/23 ここまで
            return;
        }

        /// <summary>
        /// 情報を複製する
        /// </summary>
        /// <param name="source">複製情報</param>
        public void Copy(PartsSubSetJointConditionInfo source)
        {
            // All six fields are enums, ints, a double or a string, so plain assignment gives an
            // independent copy.
            this.TargetA = source.TargetA;
            this.NumberA = source.NumberA;
            this.TargetB = source.TargetB;
            this.NumberB = source.NumberB;
            this.Limit = source.Limit;
            this.ComparisonOperator = source.ComparisonOperator;
            //2021/09/23 ここまで
            return;
        }

        /// <summary>
        /// オブジェクトを複製する
        /// </summary>
        /// <returns>複製オブジェクト</returns>
        public PartsSubSetJointConditionInfo Clone()
        {
            var newinfo = new PartsSubSetJointConditionInfo();
            newinfo.Copy(this);
            return newinfo;
        }

        /// <summary>
        /// オブジェクトを比較する
        /// </summary>
        /// 
        /// <param name="object">比較対象</param>
        ///
        /// <returns>比較結果</returns>
        public bool IsEqualsForObjectCompare(object? @object)
        {
            var conditon = @object as PartsSubSetJointConditionInfo;
            if (conditon == null) return (false);
            // All six fields must match. Limit uses exact double equality, so 1.0 and 1.0000001
            // differ, and ComparisonOperator uses ordinal string equality.
            if (this.TargetA != conditon.TargetA)
            {
                return (false);
            }
            if (this.NumberA != conditon.NumberA)
            {
                return (false);
            }
            if (this.TargetB != conditon.TargetB)
            {
                return (false);
            }
            if (this.NumberB != conditon.NumberB)
            {
                return (false);
            }
            if (this.Limit != conditon.Limit)
            {
                return (false);
            }
            if (this.ComparisonOperator != conditon.ComparisonOperator)
            {
                return (false);
            }
            return (true);
        }
    }
}
