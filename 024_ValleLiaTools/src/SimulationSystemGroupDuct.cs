/*
 * Adds a fan code to each duct system group. It is stored under baseKey + "FanCode" after the base
 * group data and read back only if the base Load succeeds. Copy carries the code over only from
 * another duct group; otherwise this group keeps its own.
 */
namespace ValleLia.Tools
{
    public abstract class SimulationSystemGroupDuct : SimulationSystemGroup
    {
        #region Constructors

        public SimulationSystemGroupDuct(uint id) : base(id)
        {
        }

        #endregion

        #region Property

        public string FanCode
        {
            get
            {
                return fanCode;
            }
        }

        #endregion

        #region Implematation

        public void SetFanCode(string fanCode)
        {
            this.fanCode = fanCode;
        }

        #region load and save

        public override bool Load(string baseKey, SettingsProvider setting)
        {
            // If the base data fails to load, the fan code is left untouched and false is
            // returned.
            if (base.Load(baseKey, setting) == false) return false;

            string fanCode = "";
            setting.GetValue(baseKey + "FanCode", ref fanCode);
            this.fanCode = fanCode;

            return true;
        }

        public override bool Save(string baseKey, SettingsProvider setting)
        {
            if (base.Save(baseKey, setting) == false) return false;

            setting.SetValue(baseKey + "FanCode", fanCode);

            return true;
        }

        #endregion

        public override void Copy(SimulationSystemGroup sourceSystemGroup)
        {
            base.Copy(sourceSystemGroup);
            // A source that is not a duct group has no fan code to take over.
            if (sourceSystemGroup is SimulationSystemGroupDuct)
            {
                this.fanCode = (sourceSystemGroup as SimulationSystemGroupDuct).fanCode;
            }
        }

        #endregion

        #region Field

        private string fanCode;

        #endregion
    }
}
