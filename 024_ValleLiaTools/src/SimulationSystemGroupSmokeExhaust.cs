/*
 * Smoke-exhaust group variant whose Clone builds a new group with the same ID and fills it through
 * the inherited Copy, so the clone keeps its concrete type.
 */
namespace ValleLia.Tools
{
    /// <summary>
    /// ダクト(排煙)シミュレーション系統グループ（クラス）
    /// </summary>
    /// <seealso cref="SimulationSystemGroupDuct" />
    public partial class SimulationSystemGroupSmokeExhaust : SimulationSystemGroupDuct
    {
        //****************************************************************
        public override SimulationSystemGroup Clone()
        {
            SimulationSystemGroupSmokeExhaust retval = new SimulationSystemGroupSmokeExhaust(this.ID);
            retval.Copy(this);
            return retval;
        }
    }
}
