/*
 * Static pressure group variant whose Clone creates a group with the same ID and copies into it
 * through Copy, keeping the concrete type SimulationSystemGroupStaticPressure.
 */
namespace ValleLia.Tools
{
    /// <summary>
    /// 静圧計算系統グループクラス
    /// </summary>
    /// <seealso cref="SimulationSystemGroupDuct" />
    public partial class SimulationSystemGroupStaticPressure : SimulationSystemGroupDuct
    {
        //****************************************************************
        public override SimulationSystemGroup Clone()
        {
            SimulationSystemGroupStaticPressure retval = new SimulationSystemGroupStaticPressure(this.ID);
            retval.Copy(this);
            return retval;
        }
    }
}
