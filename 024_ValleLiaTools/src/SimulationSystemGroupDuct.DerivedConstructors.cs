/*
 * Gives the static pressure and smoke exhaust system groups an id constructor that only passes the
 * id to their base.
 */
namespace ValleLia.Tools
{
    public partial class SimulationSystemGroupStaticPressure
    {
        public SimulationSystemGroupStaticPressure(uint id) : base(id)
        {
        }
    }

    public partial class SimulationSystemGroupSmokeExhaust
    {
        public SimulationSystemGroupSmokeExhaust(uint id) : base(id)
        {
        }
    }
}
