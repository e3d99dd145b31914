/*
 * Pipe-system group that adds a pump code to the base SimulationSystemGroup. Load and Save handle
 * the code under baseKey + "PumpCode" after the base data. Copy transfers it only from another
 * group of the same type, and Clone keeps the ID and copies the rest. The lifting height document
 * uses SetPumpCode to give its default group the document-level code.
 */
using System;

namespace ValleLia.Tools
{
    /// <summary>
    /// 配管系シミュレーション系統グループクラス
    /// </summary>
    /// <seealso cref="SimulationSystemGroup" />
    public class SimulationSystemGroupLiftingHeight : SimulationSystemGroup
    {
        //****************************************************************
        public SimulationSystemGroupLiftingHeight(uint id) : base(id)
        {
        }

        //****************************************************************
        private string pumpCode;

        /// <summary>
        /// ポンプの機器コードを取得する。
        /// </summary>
        /// <returns>ポンプの機器コード</returns>
        public string PumpCode
        {
            get
            {
                return pumpCode;
            }
        }

        /// <summary>
        /// ポンプの機器コードを設定する。
        /// </summary>
        /// <param name="pumpCode">ポンプの機器コード</param>
        public void SetPumpCode(string pumpCode)
        {
            this.pumpCode = pumpCode;
        }

        //****************************************************************
        public override bool Load(string baseKey, SettingsProvider setting)
        {
            string loadPumpCode = null;

            // The pump code is read only when the base data loaded; on failure the field keeps its
            // previous value.
            if (!base.Load(baseKey, setting))
                return false;

            // PUMP CODE
            loadPumpCode = "";
            string KEY_PUMP_CODE = baseKey + "PumpCode";
            setting.GetValue(KEY_PUMP_CODE, ref loadPumpCode);
            pumpCode = loadPumpCode;

            GC.KeepAlive(this);
            return true;
        }

        //****************************************************************
        public override bool Save(string baseKey, SettingsProvider setting)
        {
            // Same order as Load: the pump code is written only after the base data has saved.
            if (!base.Save(baseKey, setting))
                return false;
            string temp1 = pumpCode;
            string KEY_PUMP_CODE = baseKey + "PumpCode";
            setting.SetValue(KEY_PUMP_CODE, temp1);
            GC.KeepAlive(this);
            return true;
        }

        //****************************************************************
        public override void Copy(SimulationSystemGroup sourceSystemGroup)
        {
            base.Copy(sourceSystemGroup);

            // A source of another group type copies only base state and leaves pumpCode unchanged.
            SimulationSystemGroupLiftingHeight systemGroup = sourceSystemGroup as SimulationSystemGroupLiftingHeight;
            if (systemGroup != null)
            {
                this.pumpCode = systemGroup.pumpCode;
            }

        }

        //****************************************************************
        public override SimulationSystemGroup Clone()
        {
            // The new group keeps this group's ID before Copy fills in the rest.
            SimulationSystemGroupLiftingHeight retval = new SimulationSystemGroupLiftingHeight(this.ID);
            retval.Copy(this);
            return retval;
        }
    }
}
