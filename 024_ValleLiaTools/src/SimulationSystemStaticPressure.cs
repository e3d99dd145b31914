/*
 * Static pressure duct system built on SimulationSystemDuct. Its two-argument constructor
 * substitutes a new empty StaticPressureSet for null. Clone creates a system with the same ID,
 * which the inherited Copy fills with a Clone of this system's set.
 */
namespace ValleLia.Tools
{
    /// <summary>
    /// 静圧計算系統データStaticPressureクラス
    /// </summary>
    /// <seealso cref="SimulationSystemDuct" />
    public class SimulationSystemStaticPressure : SimulationSystemDuct
    {
        //****************************************************************
        public SimulationSystemStaticPressure(uint id, StaticPressureSet staticPressureSet)
            : base(id, staticPressureSet ?? new StaticPressureSet())
        {
        }

        //****************************************************************
        public SimulationSystemStaticPressure(uint id) : base(id)
        {
        }

        //****************************************************************
        public override SimulationSystem Clone()
        {
            SimulationSystemStaticPressure retval = new SimulationSystemStaticPressure(this.ID);
            retval.Copy(this);
            return retval;
        }
    }
}
