/*
 * Shared base for duct systems whose data is a single StaticPressureSet. Every reported figure
 * (name, flow volume, total length, total pressure, maximum flow speed and the item where it
 * occurs) is read straight from that set. The entity keys at either end come from the first and
 * last intervals that carry IDs. The set belongs to each instance: the id-only constructor creates
 * an empty one, Copy stores a Clone of the source's set, and Load and Save nest it under baseKey +
 * "StaticPressureSet." after the base SimulationSystem data.
 */
using System;
using System.Linq;

namespace ValleLia.Tools
{
    /// <summary>
    /// 静圧／空調ダクト系統データ共通部クラス
    /// 定圧ダクト計算(旧)と給排気ダクト計算は、当クラスを親クラスとすること。
    /// </summary>
    /// <seealso cref="SimulationSystem" />
    public abstract class SimulationSystemDuct : SimulationSystem
    {
        //****************************************************************
        private StaticPressureSet staticPressureSet;

        //****************************************************************
        public SimulationSystemDuct(uint id, StaticPressureSet staticPressureSet) : base(id)
        {
            // The set behind every query in this class is stored by reference, not copied. It is
            // later replaced wholesale by SetStaticPressureSet or Copy, and Load reads into
            // whichever instance is held. The shown subclasses pass a new empty set in place of
            // null.
            this.staticPressureSet = staticPressureSet;
        }

        //****************************************************************
        public SimulationSystemDuct(uint id) : base(id)
        {
            // The id-only constructor gives each system its own empty set, so the queries below
            // have data to read from the start.
            this.staticPressureSet = new StaticPressureSet();
        }

        /*****************************************************************/
        /*	SimulationSystemの仮想関数群の実装                           */
        /*****************************************************************/
        /// <summary>
        /// シミュレーションの分類を取得する。
        /// </summary>
        /// <returns>
        /// We don't have an appropriate classification for
        /// a radiation resistance at the current time.
        /// </returns>
        public override SimulationClassification Classification
        {
            get
            {
                return SimulationClassification.Unknown;
            }
        }

        //****************************************************************
        /// <summary>
        /// 名称を取得する。
        /// </summary>
        /// <returns>名称</returns>
        public override string Name
        {
            get
            {
                string retval = staticPressureSet.Name;
                // GC.KeepAlive keeps this instance reachable until the set has been read; most
                // members below end the same way.
                GC.KeepAlive(this);
                return retval;
            }
        }

        //****************************************************************
        /// <summary>
        /// 指定装置の風量を取得する。
        /// </summary>
        /// <param name="purposeIsFlowReverse">trueなら始端側</param>
        /// <returns>指定装置の風量</returns>
        public override double get_FixtureFlowVolume(bool purposeIsFlowReverse)
        {
            // An empty set gives 0.0. Otherwise true reads the first interval and false the last;
            // with 3 intervals, false reads interval 2's AirVolume.
            double retval;
            if (staticPressureSet.IntervalCount == 0)
            {
                GC.KeepAlive(this);
                return 0.0;
            }

            if (purposeIsFlowReverse)
            {
                retval = staticPressureSet.get_Interval(0).AirVolume;

                GC.KeepAlive(this);
                return retval;
            }
            else
            {
                int rIndex = staticPressureSet.IntervalCount - 1;
                retval = staticPressureSet.get_Interval(rIndex).AirVolume;

                GC.KeepAlive(this);
                return retval;
            }
        }

        //****************************************************************
        /// <summary>
        /// 計算対象の総延長を取得する。
        /// </summary>
        /// <returns>計算対象の総延長</returns>
        public override double TotalLength
        {
            get
            {
                double retval = staticPressureSet.GetTotalLength();
                GC.KeepAlive(this);
                return retval;
            }
        }

        //****************************************************************
        /// <summary>
        /// 固定装置からマシン装置への使用圧力のシミュレーションで
        /// 消費された全圧を取得する。
        /// </summary>
        /// <returns>消費された全圧</returns>
        public override double TotalPressure
        {
            get
            {
                double retval = staticPressureSet.GetAllPressureIncludeCoefficients();
                GC.KeepAlive(this);
                return retval;
            }
        }

        //****************************************************************
        /// <summary>
        /// 計算された最大流速を取得する。
        /// </summary>
        /// <returns>最大流速</returns>
        public override double MaxFlowSpeed
        {
            get
            {
                var dummy = 0;
                // GetMaxFlowSpeed also reports through the ref argument which interval held the
                // maximum; only the speed is needed here.
                double retval = staticPressureSet.GetMaxFlowSpeed(ref dummy);
                GC.KeepAlive(this);
                return retval;
            }
        }

        //****************************************************************
        /// <summary>
        /// 計算された最大流速が発生したアイテムの名称を取得する。
        /// </summary>
        /// <returns>アイテムの名称</returns>
        public override string MaxFlowSpeedItemName
        {
            get
            {
                // The interval index comes from GetMaxFlowSpeed, and a negative index yields an
                // empty name. Within that interval the result with the highest Velocity wins.
                // Because the comparison is strict, the earliest of several equal velocities is
                // kept.
                var index = 0;
                staticPressureSet.GetMaxFlowSpeed(ref index);
                if (index >= 0)
                {
                    var interval = staticPressureSet.get_Interval(index);
                    StaticPressureResult result = null;
                    foreach (var chkResult in interval.GetAllResultList())
                    {
                        if (result == null || result.Velocity < chkResult.Velocity)
                        {
                            result = chkResult;
                        }
                    }

                    var retval = result.DisplayName;
                    GC.KeepAlive(this);
                    return retval;
                }

                GC.KeepAlive(this);
                return "";
            }
        }

        //****************************************************************
        /// <summary>
        /// 指定された装置に対応するエンティティのキーを取得する。
        /// </summary>
        /// <param name="purposeIsFlowReverse">trueなら末端側</param>
        /// <returns>指定装置に対応するエンティティのキー</returns>
        public override EntityKey get_MachineEntityKey(bool purposeIsFlowReverse)
        {
            // The flag maps the opposite way from the indexer below: true selects the end-side key
            // here but the head-side key there.
            if (purposeIsFlowReverse)
            {
                return GetEndSideEntityKey();
            }
            else
            {
                return GetHeadSideEntityKey();
            }
        }

        //****************************************************************
        /// <summary>
        /// 指定された装置に対応するエンティティのキーを取得する。
        /// </summary>
        /// <param name="purposeIsFlowReverse">trueなら始端側</param>
        /// <returns>指定装置に対応するエンティティのキー</returns>
        public override EntityKey this[bool purposeIsFlowReverse]
        {
            get
            {
                if (purposeIsFlowReverse)
                {
                    return GetHeadSideEntityKey();
                }
                else
                {
                    return GetEndSideEntityKey();
                }
            }
        }

        //****************************************************************
        /// <summary>
        /// 名称を設定する。
        /// </summary>
        /// <param name="name">名称</param>
        public override void SetName(string name)
        {
            // The name lives only in the set, so it moves with the set whenever
            // SetStaticPressureSet or Copy replaces it.
            staticPressureSet.Name = name;
            GC.KeepAlive(this);
        }

        //****************************************************************
        /// <summary>
        /// {@link #CONSTANT_PRESSURE_DUCT}、
        /// {@link #CONSTANT_PRESSURE_DUCT_OLD}、
        /// {@link #DUCT_PRESSURE_LOSS}の場合は始端側に設置した風量調整ダンパの
        /// {@link EntityKey}を返す。
        /// 上記以外の場合は{@link EntityKey#isEmpty()}で真となる値を返す。
        /// 空調ダクトの場合は噴出し口の装置CADIDが返される。
        /// </summary>
        /// <returns>装置のキー</returns>
        public override EntityKey GetHeadSideEntityKey()
        {
            if (staticPressureSet.IntervalCount == 0)
            {
                GC.KeepAlive(this);
                return EntityKey.Empty;
            }

            // Intervals with no IDs are skipped from the front, and the first interval that has
            // any gives its ExternalID and its first ID. Example: ID counts [0, 0, 2] stop at
            // index 2 and use IDs[0]; if every count is zero, the result is EntityKey.Empty.
            var index = 0;
            while (index < staticPressureSet.IntervalCount && staticPressureSet.get_Interval(index).IDs.Count <= 0)
            {
                ++index;
            }
            if (index < staticPressureSet.IntervalCount)
            {
                EntityKey retval =
                        new EntityKey(staticPressureSet.get_Interval(index).ExternalID, staticPressureSet.get_Interval(index).IDs[0]);
                GC.KeepAlive(this);
                return retval;
            }

            GC.KeepAlive(this);
            return EntityKey.Empty;

        }

        //****************************************************************
        /// <summary>
        /// {@link #CONSTANT_PRESSURE_DUCT}、
        /// {@link #CONSTANT_PRESSURE_DUCT_OLD}場合は排気口の装置の
        /// {@link EntityKey}を返す。
        /// {@link #DUCT_PRESSURE_LOSS}の場合は始端側に設置した風量調整ダンパの
        /// {@link EntityKey}を返す。
        /// 上記以外の場合は{@link EntityKey#isEmpty()}で真となる値を返す。
        /// 空調ダクトの場合は吸込口の装置CADIDが返される。
        /// </summary>
        /// <returns>装置のキー</returns>
        public override EntityKey GetEndSideEntityKey()
        {
            if (staticPressureSet.IntervalCount == 0)
            {
                GC.KeepAlive(this);
                return EntityKey.Empty;
            }

            // Mirror of the head-side search: scanning backward, the last interval with IDs
            // supplies its last ID. Example: counts [3, 0, 0] stop at index 0 and use IDs[2].
            var index = staticPressureSet.IntervalCount - 1;
            while (index >= 0 && staticPressureSet.get_Interval(index).IDs.Count <= 0)
            {
                --index;
            }
            if (index >= 0)
            {
                var elementIndex = staticPressureSet.get_Interval(index).IDs.Count - 1;
                EntityKey retval =
                        new EntityKey(staticPressureSet.get_Interval(index).ExternalID, staticPressureSet.get_Interval(index).IDs[elementIndex]);
                GC.KeepAlive(this);
                return retval;
            }

            GC.KeepAlive(this);
            return EntityKey.Empty;
        }

        //****************************************************************
        /// <summary>
        /// 静圧計算セットを取得する。
        /// </summary>
        /// <returns>静圧計算セット</returns>
        public virtual StaticPressureSet GetStaticPressureSet()
        {
            // Returns the held instance itself, so changes a caller makes to it alter this
            // system's data.
            return staticPressureSet;
        }

        //****************************************************************
        /// <summary>
        /// 静圧計算セットを設定する。
        /// </summary>
        /// <param name="set">静圧計算セット</param>
        public virtual void SetStaticPressureSet(StaticPressureSet set)
        {
            this.staticPressureSet = set;
        }

        //****************************************************************
        public override bool Load(string baseKey, SettingsProvider setting)
        {
            if (!base.Load(baseKey, setting))
                return false;

            // The set is always loaded with format version 2 here, whereas the documents' flat
            // layout passes the stored Version. A failure returns false after the base data has
            // already been read.
            if (!staticPressureSet.Load(baseKey + "StaticPressureSet.", setting, 2))
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        //****************************************************************
        public override bool Save(string baseKey, SettingsProvider setting)
        {
            if (!base.Save(baseKey, setting))
                return false;

            // Saved under the same sub-prefix Load reads, so the two must change together.
            if (!staticPressureSet.Save(baseKey + "StaticPressureSet.", setting))
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        //****************************************************************
        public override void Copy(SimulationSystem sourceSystem)
        {
            base.Copy(sourceSystem);

            // A source of another type leaves the current set untouched. A matching source
            // supplies a Clone, so the two systems no longer hold the same set reference.
            SimulationSystemDuct systemDuct = sourceSystem as SimulationSystemDuct;
            if (systemDuct != null)
            {
                staticPressureSet = systemDuct.staticPressureSet.Clone();
            }
            GC.KeepAlive(this);
        }
    }
}
