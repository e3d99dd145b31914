/*
 * Smoke-exhaust duct system that inherits all StaticPressureSet handling from SimulationSystemDuct
 * and adds only its DuctSmokeExhaust classification and a type-preserving Clone. A null set passed
 * to the two-argument constructor is replaced by a new empty one before it reaches the base.
 */
namespace ValleLia.Tools
{
    /// <summary>
    /// 静圧計算系統データSmokeExhaustクラス
    /// </summary>
    /// <seealso cref="SimulationSystemDuct" />
    public class SimulationSystemSmokeExhaust : SimulationSystemDuct
    {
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
        public SimulationSystemSmokeExhaust(uint id, StaticPressureSet staticPressureSet)
            : base(id, staticPressureSet ?? new StaticPressureSet())
        {
        }

        //****************************************************************
        public SimulationSystemSmokeExhaust(uint id) : base(id)
        {
        }

        //****************************************************************
        public override SimulationSystem Clone()
        {
            // Clone starts from an empty set with the same ID and lets the inherited Copy install
            // a Clone of this system's set.
            SimulationSystemSmokeExhaust retval = new SimulationSystemSmokeExhaust(this.ID);
            retval.Copy(this);
            return retval;
        }

    }
}
