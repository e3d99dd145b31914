/*
 * Holds the numeric and flag parameters used to place inserts, with one InsertCreateSetting per
 * InsertTarget value, gathered in InsertCreateSettings. Each per-target setting persists itself
 * through a SettingsProvider under keys prefixed with its target name, and falls back to
 * target-specific defaults when loading. The collection creates every entry up front in its
 * constructor, so Save, Load and Copy can simply walk the dictionary. Target-based switches decide
 * whether distances and the base point are measured from the centre, and whether inserts are
 * placed in a single line.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    // 差し込み作成設定クラス
    public class InsertCreateSetting
    {
        /// <summary>
        /// Fixed at construction and never reassigned, so Copy transfers only the six public values
        /// and each object stays bound to one target.
        /// </summary>
        private InsertTarget target;            // 設定対象
        public double Pitch;                    // ピッチ
        public double EdgeDistance;             // 縁の距離
        public double JointDistance;            // 間の距離
        public bool IsSide;                     // 横並びか
        public double Offset;                   // 配置距離
        public int Count;                       // 点数

        // コンストラクタ
        public InsertCreateSetting(InsertTarget target)
        {
            // 初期化
            this.target = target;
        }

        // 設定対象プロパティ
        public InsertTarget Target { get { return target; } }

        // め 中心は基軸上か
        public bool IsDistanceCenter()
        {
            // The same target grouping also chooses the larger JointDistance default in Load, and
            // matches IsBaseCenterPoint; targets listed in neither group return false.
            switch (target)
            {
                case InsertTarget.Pipe:
                case InsertTarget.RefrigerantPipe:
                case InsertTarget.SpiralDuct:
                case InsertTarget.FlexibleDuct:
                case InsertTarget.Laceway:
                case InsertTarget.ElPipe:
                    return true;
                case InsertTarget.Duct:
                case InsertTarget.CircleDuct:
                case InsertTarget.CableRack:
                case InsertTarget.BusDuct:
                case InsertTarget.CableDuct:
                    return false;
                default:
                    return false;
            }
        }

        // め 保存
        public void Save(SettingsProvider setting)
        {
            // Keys take the form "InsertCreateSetting.<target>.<name>", for example
            // "InsertCreateSetting.Pipe.Pitch", so each target's values are stored separately and
            // Load must build the same prefix to find them.
            string root = "InsertCreateSetting." + target.ToString() + ".";
            // ピッチの保存
            double pitch = Pitch;
            setting.SetValue(root + "Pitch", pitch);
            // 端のせ客の距離
            double edgeDistance = EdgeDistance;
            setting.SetValue(root + "EdgeDistance", edgeDistance);
            // 間の距離
            double jointDistance = JointDistance;
            setting.SetValue(root + "JointDistance", jointDistance);
            // 横並びか
            bool isSide = IsSide;
            setting.SetValue(root + "IsSide", isSide);
            // 配置距離
            double offset = Offset;
            setting.SetValue(root + "Offset", offset);
            // 点数
            int count = Count;
            setting.SetValue(root + "Count", count);
        }

        // め 読み込み
        public void Load(SettingsProvider setting)
        {
            // Each value below is preset to a default and passed by ref, so the default is what
            // remains whenever GetValue leaves the variable unchanged.
            string root = "InsertCreateSetting." + target.ToString() + ".";
            // ピッチの読み込み      
            double pitch = (target == InsertTarget.RefrigerantPipe) ? 2000 : 3000;
            // The default pitch is 2000 for RefrigerantPipe and 3000 for every other target.
            setting.GetValue(root + "Pitch", ref pitch);
            Pitch = pitch;
            // 端のせ客の距離
            double edgeDistance = (target == InsertTarget.DamperRect) ||
                (target == InsertTarget.DamperCircle) ? 50 : 200;
            // The default edge distance is 50 for both damper targets and 200 for all others.
            setting.GetValue(root + "EdgeDistance", ref edgeDistance);
            EdgeDistance = edgeDistance;
            // 間の距離
            double jointDistance;
            // Targets in the centred group default to 400; all remaining targets, listed or not,
            // default to 200.
            switch (target)
            {
                case InsertTarget.Pipe:
                case InsertTarget.RefrigerantPipe:
                case InsertTarget.SpiralDuct:
                case InsertTarget.FlexibleDuct:
                case InsertTarget.Laceway:
                case InsertTarget.ElPipe:
                    jointDistance = 400;
                    break;
                case InsertTarget.Duct:
                case InsertTarget.CircleDuct:
                case InsertTarget.CableRack:
                case InsertTarget.BusDuct:
                case InsertTarget.CableDuct:
                default:
                    jointDistance = 200;
                    break;
            }
            setting.GetValue(root + "JointDistance", ref jointDistance);
            JointDistance = jointDistance;
            // 横並びか
            bool isSide = false;
            // Only BusDuct and CableDuct default to side-by-side placement, which IsSingleLinePos
            // in the collection turns into a non-single-line layout.
            switch (target)
            {
                case InsertTarget.BusDuct:
                case InsertTarget.CableDuct:
                    isSide = true;
                    break;
                default:
                    isSide = false;
                    break;
            }
            setting.GetValue(root + "IsSide", ref isSide);
            IsSide = isSide;
            // 配置距離
            double offset = 50;
            // The offset default is 50 and the count default is 4 for every target.
            setting.GetValue(root + "Offset", ref offset);
            Offset = offset;
            // 点数
            int count = 4;
            setting.GetValue(root + "Count", ref count);
            Count = count;
        }

        // め コピー
        public void Copy(InsertCreateSetting setting)
        {
            // Copies values only; the target of this object is kept, so copying from a setting for
            // a different target mixes its values into this target.
            Pitch = setting.Pitch;
            EdgeDistance = setting.EdgeDistance;
            JointDistance = setting.JointDistance;
            IsSide = setting.IsSide;
            Offset = setting.Offset;
            Count = setting.Count;
        }
    }

    // 差し込み作成設定集クラス
    public class InsertCreateSettings
    {
        /// <summary>
        /// Filled in the constructor with one entry per InsertTarget value, keyed by that value.
        /// </summary>
        private Dictionary<InsertTarget, InsertCreateSetting> insertSettings;
        /// <summary>
        /// Stored and loaded under keys without a target segment, beside the per-target keys.
        /// </summary>
        public bool IsUseFlexibleDuct;
        public bool IsBaseReverse;

        // コンストラクタ
        public InsertCreateSettings()
        {
            // 初期化
            insertSettings =
                   new Dictionary<InsertTarget, InsertCreateSetting>();
            // Creating an entry for every enum value means the indexer and Copy find any defined
            // target; a value outside the enum is not present and makes the indexer throw.
            InsertTarget[] targets = (InsertTarget[])Enum.GetValues(typeof(InsertTarget));
            foreach (InsertTarget ins in targets)
            {
                InsertCreateSetting setting = new InsertCreateSetting(ins);
                insertSettings[ins] = setting;
            }
            this.IsUseFlexibleDuct = true;
            this.IsBaseReverse = false;
        }

        #region プロパティ

        // めコレクションプロパティ
        public Dictionary<InsertTarget, InsertCreateSetting> InsertSettings { get { return insertSettings; } }

        // め 値コレクションプロパティ
        public Dictionary<InsertTarget, InsertCreateSetting>.ValueCollection Values
        {
            // Returns the live value collection of the internal dictionary, so it reflects later
            // changes to it.
            get
            {
                Dictionary<InsertTarget, InsertCreateSetting>.ValueCollection values =
                    this.insertSettings.Values;
                GC.KeepAlive(this);
                return values;
            }
        }

        // め 添字アクセスプロパティ
        public InsertCreateSetting this[InsertTarget target]
        {
            get
            {
                // Uses the dictionary indexer directly, so an absent target throws
                // KeyNotFoundException rather than returning null.
                InsertCreateSetting setting =
                    this.insertSettings[target];
                GC.KeepAlive(this);
                return setting;
            }
        }

        #endregion

        #region メソッド

        // め 保存
        public void Save(SettingsProvider setting)
        {
            // Each per-target setting writes its own prefixed keys; the two collection-wide flags
            // are written after them.
            foreach (InsertCreateSetting insetting in
                this.insertSettings.Values)
            {
                insetting.Save(setting);
            }
            setting.SetValue("InsertCreateSetting.IsUseFlexibleDuct",
                this.IsUseFlexibleDuct);
            setting.SetValue("InsertCreateSetting.IsBaseReverse",
                this.IsBaseReverse);
            GC.KeepAlive(this);
        }

        // め 読み込み
        public void Load(SettingsProvider setting)
        {
            // Loads every target first; the flags then default to true for IsUseFlexibleDuct and
            // false for IsBaseReverse.
            foreach (InsertCreateSetting insetting in this.insertSettings.Values)
            {
                insetting.Load(setting);
            }
            bool use = true;
            setting.GetValue("InsertCreateSetting.IsUseFlexibleDuct", ref use);
            this.IsUseFlexibleDuct = use;
            bool reverse = false;
            setting.GetValue("InsertCreateSetting.IsBaseReverse", ref reverse);
            this.IsBaseReverse = reverse;
            GC.KeepAlive(this);
        }

        // め コピー
        public void Copy(InsertCreateSettings settings)
        {
            // Matches entries by Target, so only targets present in both collections are copied,
            // and existing objects here are updated in place rather than replaced.
            foreach (InsertCreateSetting setting in settings.insertSettings.Values)
            {
                if (insertSettings.ContainsKey(setting.Target))
                {
                    insertSettings[setting.Target].Copy(setting);
                }
            }
            this.IsUseFlexibleDuct = settings.IsUseFlexibleDuct;
            this.IsBaseReverse = settings.IsBaseReverse;
        }

        // め 一列配置か
        public bool IsSingleLinePos(InsertTarget target)
        {
            // Pipe-like targets are always single-line and Duct and CableRack never are, whatever
            // IsSide holds.
            switch (target)
            {
                case InsertTarget.Pipe:
                case InsertTarget.RefrigerantPipe:
                case InsertTarget.SpiralDuct:
                case InsertTarget.FlexibleDuct:
                case InsertTarget.ElPipe:
                    return true;
                case InsertTarget.Duct:
                case InsertTarget.CableRack:
                    return false;
                default:
                    // Every other target follows its IsSide flag inverted; for example BusDuct
                    // with its loaded default IsSide true gives false, while Laceway with default
                    // false gives true.
                    if (insertSettings.ContainsKey(target))
                    {
                        bool ret = !insertSettings[target].IsSide;
                        GC.KeepAlive(this);
                        return ret;
                    }
                    GC.KeepAlive(this);
                    return true;
            }
        }

        // め 基準点は中心か
        public static bool IsBaseCenterPoint(InsertTarget target)
        {
            // Static, so it cannot consult stored settings; the result depends on the target
            // alone.
            switch (target)
            {
                case InsertTarget.Pipe:
                case InsertTarget.RefrigerantPipe:
                case InsertTarget.SpiralDuct:
                case InsertTarget.FlexibleDuct:
                case InsertTarget.Laceway:
                case InsertTarget.ElPipe:
                    return true;
                case InsertTarget.Duct:
                case InsertTarget.CircleDuct:
                case InsertTarget.CableRack:
                case InsertTarget.BusDuct:
                case InsertTarget.CableDuct:
                    return false;
                default:
                    return false;
            }
        }
        #endregion
    }
}
