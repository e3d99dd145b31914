/*
 * Pipe-system (lifting height) system that reports everything from one LiftingHeightSet: name, end
 * flow volumes, total length, total drag as the pressure figure, maximum flow speed and a display
 * name for where that speed occurs. Entity keys at each end come from the first and last intervals
 * that hold IDs, using the same search as the duct systems. The set belongs to this instance: the
 * id-only constructor creates it, SetLiftingHeightSet and Copy replace it, and Load and Save nest
 * it under baseKey + "LiftingHeightSet." after the base system data. Clone builds a system with
 * the same ID and copies into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Tools
{
    /// <summary>
    /// 配管系計算系統データLiftingHeightクラス
    /// </summary>
    /// <seealso cref="SimulationSystem" />
    public class SimulationSystemLiftingHeight : SimulationSystem
    {
        //****************************************************************
        private LiftingHeightSet liftingHeightSet;

        //****************************************************************
        public SimulationSystemLiftingHeight(uint id, LiftingHeightSet staticPressureSet) : base(id)
        {
            // The given set is stored by reference, not copied. Every query reads this field, so
            // replacing it changes all reported values and the name at once.
            this.liftingHeightSet = staticPressureSet;
        }

        //****************************************************************
        public SimulationSystemLiftingHeight(uint id) : base(id)
        {
            this.liftingHeightSet = new LiftingHeightSet();
        }

        /*****************************************************************/
        /*	SimulationSystemの仮想関数群の実装                           */
        /*****************************************************************/
        /// <summary>
        /// シミュレーションの分類を取得する。
        /// </summary>
        /// <returns>シミュレーションの分類</returns>
        public override SimulationClassification Classification
        {
            get
            {
                return SimulationClassification.PipeResistance;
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
                string retval = liftingHeightSet.Name;
                // GC.KeepAlive holds this instance reachable until the set has been read; most
                // members below end the same way.
                GC.KeepAlive(this);
                return retval;
            }
        }

        //****************************************************************
        /// <summary>
        /// 指定装置の流量を取得する。
        /// </summary>
        /// <param name="purposeIsFlowReverse">trueなら始端側</param>
        /// <returns>指定装置の流量</returns>
        public override double get_FixtureFlowVolume(bool purposeIsFlowReverse)
        {
            double retval;
            // An empty set gives 0.0. Otherwise true reads FlowVolume from the first interval and
            // false from the last; with 4 intervals, false reads index 3.
            if (liftingHeightSet.IntervalCount == 0)
            {
                GC.KeepAlive(this);
                return 0.0;
            }

            if (purposeIsFlowReverse)
            {
                retval = liftingHeightSet.get_Interval(0).FlowVolume;

                GC.KeepAlive(this);
                return retval;
            }
            else
            {
                int rIndex = liftingHeightSet.IntervalCount - 1;
                retval = liftingHeightSet.get_Interval(rIndex).FlowVolume;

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
                double retval = liftingHeightSet.GetTotalLength();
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
                // Unlike the duct systems, the pressure figure here is taken from GetAllDrag.
                double retval = liftingHeightSet.GetAllDrag();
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
                int dummyIndex = 0;
                // Only the speed is used; the interval index returned through the ref argument is
                // discarded.
                double retval = liftingHeightSet.GetMaxFlowSpeed(ref dummyIndex);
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
                // Despite its name, dummyIndex carries the interval where the maximum speed
                // occurred. A negative value means there is no such interval and leads to an empty
                // name.
                int dummyIndex = 0;
                liftingHeightSet.GetMaxFlowSpeed(ref dummyIndex);
                if (dummyIndex >= 0)
                {
                    LiftingHeightInterval seg = liftingHeightSet.get_Interval(dummyIndex);
                    List<LiftingHeightResult> vec = seg.GetAllResultList();

                    // 突き当りの丸三角のように管径の大きい寸法未定管が先にソートされるため
                    // 寸法未定管を除外した名称を返す
                    for (int i = 0; i < vec.Count; ++i)
                    {
                        // Results of kind Exclusion or with an empty ObjectName are skipped, and
                        // the first remaining result in list order names the item. This differs
                        // from the duct systems, which pick the highest Velocity.
                        if (vec[i].ObjectKind == LiftingHeightResult.ResultKinds.Exclusion ||
                                String.IsNullOrEmpty(vec[i].ObjectName))
                        {
                            continue;
                        }
                        else
                        {
                            // Pipes get a pipe-size prefix, with an extra unfixed-size marker when
                            // the interval's UnfixedSize is set. For DisplayName D the result is
                            // "管径 D" or "管径 (サイズ未定)D", the latter with no space before D. Other
                            // results return DisplayName alone.
                            if (vec[i].IsPipe())
                            {
                                if (seg.UnfixedSize)
                                {
                                    var retval = "管径 (サイズ未定)" + vec[i].DisplayName;
                                    GC.KeepAlive(this);
                                    return retval;
                                }
                                else
                                {
                                    var retval = "管径 " + vec[i].DisplayName;
                                    GC.KeepAlive(this);
                                    return retval;
                                }
                            }
                            else
                            {
                                var retval = vec[i].DisplayName;
                                GC.KeepAlive(this);
                                return retval;
                            }
                        }
                    }
                }

                // Reached when the index is negative or every result was skipped.
                GC.KeepAlive(this);
                return "";
            }
        }

        //****************************************************************
        /// <summary>
        /// 指定された装置に対応するエンティティのキーを取得する。
        /// </summary>
        /// <param name="isReverseFlow">trueなら末端側</param>
        /// <returns>指定装置に対応するエンティティのキー</returns>
        public override EntityKey get_MachineEntityKey(bool isReverseFlow)
        {
            // Opposite mapping from the indexer below: true here picks the end side, while true
            // there picks the head side.
            if (isReverseFlow)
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
        /// <param name="isReverseFlow">trueなら始端側</param>
        /// <returns>指定装置に対応するエンティティのキー</returns>
        public override EntityKey this[bool isReverseFlow]
        {
            get
            {
                if (isReverseFlow)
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
            // The name is held by the set, so replacing the set also replaces the name.
            liftingHeightSet.Name = name;
            GC.KeepAlive(this);
        }

        //****************************************************************
        /// <summary>
        /// 計算開始側装置のキーを取得する。
        /// </summary>
        /// <returns>装置のキー</returns>
        public override EntityKey GetHeadSideEntityKey()
        {
            if (liftingHeightSet.IntervalCount == 0)
            {
                GC.KeepAlive(this);
                return EntityKey.Empty;
            }

            // Leading intervals with no IDs are skipped, and the first interval with any supplies
            // its ExternalID and IDs[0]. Example: ID counts [0, 1, 3] stop at index 1 and use its
            // only ID; if every count is zero, the result is EntityKey.Empty.
            int index = 0;
            while (index < liftingHeightSet.IntervalCount && liftingHeightSet.get_Interval(index).IDs.Count <= 0)
            {
                ++index;
            }
            if (index < liftingHeightSet.IntervalCount)
            {
                EntityKey retval =
                        new EntityKey(liftingHeightSet.get_Interval(index).ExternalID, liftingHeightSet.get_Interval(index).IDs[0]);
                GC.KeepAlive(this);
                return retval;
            }

            GC.KeepAlive(this);
            return EntityKey.Empty;
        }

        //****************************************************************
        /// <summary>
        /// 計算終了側装置のキーを取得する。
        /// </summary>
        /// <returns>装置のキー</returns>
        public override EntityKey GetEndSideEntityKey()
        {
            if (liftingHeightSet.IntervalCount == 0)
            {
                GC.KeepAlive(this);
                return EntityKey.Empty;
            }

            // Backward scan: the last interval with IDs supplies its final ID. Example: counts [2,
            // 5, 0] stop at index 1 and use IDs[4].
            int index = liftingHeightSet.IntervalCount - 1;
            while (index >= 0 && liftingHeightSet.get_Interval(index).IDs.Count <= 0)
            {
                --index;
            }
            if (index >= 0)
            {
                int elementIndex = liftingHeightSet.get_Interval(index).IDs.Count - 1;
                EntityKey retval =
                        new EntityKey(liftingHeightSet.get_Interval(index).ExternalID, liftingHeightSet.get_Interval(index).IDs[elementIndex]);
                GC.KeepAlive(this);
                return retval;
            }

            GC.KeepAlive(this);
            return EntityKey.Empty;
        }

        //****************************************************************
        /// <summary>
        /// 配管系計算モデル。
        /// </summary>
        /// <returns>配管系計算モデル</returns>
        public LiftingHeightSet GetLiftingHeightSet()
        {
            // Returns the held set itself, so caller edits alter this system; the document Save
            // methods clone it before changing its name.
            return liftingHeightSet;
        }

        //****************************************************************
        /// <summary>
        /// 配管系計算モデルを設定する。
        /// </summary>
        /// <param name="set">配管系計算モデル</param>
        public void SetLiftingHeightSet(LiftingHeightSet set)
        {
            this.liftingHeightSet = set;
        }

        //****************************************************************
        public override bool Load(string baseKey, SettingsProvider setting)
        {
            if (!base.Load(baseKey, setting))
            {
                return false;
            }

            // The set is always loaded as format version 2 under its own sub-prefix. A failure
            // returns false after the base data has already been read.
            if (!liftingHeightSet.Load(baseKey + "LiftingHeightSet.", setting, 2))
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
            // Written under the same sub-prefix Load reads, so the two must change together.
            if (!liftingHeightSet.Save(baseKey + "LiftingHeightSet.", setting))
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

            // A source of another system type leaves the current set in place. A matching source
            // supplies a Clone rather than its own set reference.
            SimulationSystemLiftingHeight systemLiftingHeight =
                    sourceSystem as SimulationSystemLiftingHeight;
            if (systemLiftingHeight != null)
            {
                this.liftingHeightSet = systemLiftingHeight.liftingHeightSet.Clone();
            }

            GC.KeepAlive(this);
        }

        //****************************************************************
        public override SimulationSystem Clone()
        {
            // Created with this ID and an empty set, which Copy then replaces with a Clone of this
            // system's set.
            SimulationSystemLiftingHeight retval = new SimulationSystemLiftingHeight(this.ID);
            retval.Copy(this);
            return retval;
        }
    }
}
