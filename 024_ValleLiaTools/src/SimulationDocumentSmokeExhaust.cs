/*
 * Smoke-exhaust duct document. Its factory overrides make the SimulationDocumentDuct machinery
 * create SimulationSystemSmokeExhaust systems and SimulationSystemGroupSmokeExhaust groups, and it
 * reports the DuctSmokeExhaust classification. The default group has ID 0 and takes the fan code
 * held by FanCodeOfDefaultGroup when it is built. Clone builds an empty document and fills it
 * through Copy.
 */
using System;

namespace ValleLia.Tools
{
    /// <summary>
    /// ダクト(排煙)シミュレーション文書（クラス）
    /// </summary>
    /// <seealso cref="SimulationDocumentDuct" />
    public partial class SimulationDocumentSmokeExhaust : SimulationDocumentDuct
    {
        //****************************************************************
        internal override SimulationSystem NewSystem(uint id)
        {
            return new SimulationSystemSmokeExhaust(id);
        }

        //****************************************************************
        internal override SimulationSystemGroup NewSystemGroup(uint id)
        {
            return new SimulationSystemGroupSmokeExhaust(id);
        }

        //****************************************************************
        internal override SimulationSystemGroup NewDefaultSystemGroup()
        {
            // The fan code is read at construction, so later changes to FanCodeOfDefaultGroup do
            // not reach a group already created.
            SimulationSystemGroupSmokeExhaust retval = new SimulationSystemGroupSmokeExhaust(0);
            retval.SetName("グループ未設定");
            retval.SetFanCode(FanCodeOfDefaultGroup);
            GC.KeepAlive(this);
            return retval;
        }

        //****************************************************************
        /// <summary>
        /// シミュレーションの分類を取得する。
        /// </summary>
        /// <returns>シミュレーションの分類</returns>
        public override SimulationClassification Classification
        {
            get
            {
                return SimulationClassification.DuctSmokeExhaust;
            }
        }

        //****************************************************************
        public override SimulationDocument Clone()
        {
            SimulationDocumentSmokeExhaust retval = new SimulationDocumentSmokeExhaust();
            retval.Copy(this);
            return retval;
        }

    }
}
