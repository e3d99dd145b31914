/*
 * Supplies the pipe-system (lifting height) kind of simulation document. Its factory overrides
 * make the base document build SimulationSystemLiftingHeight systems and matching groups, plus a
 * default group whose pump code comes from this document's pumpCodeOfDefaultGroup field. Load and
 * Save extend the base persistence with that pump code under the key suffix
 * PumpCodeOfDefaultGroup. When the base Load fails, Load reads the flat Version/SetCount/Set.{n}.
 * layout instead, rebuilding one system per stored set. The three-argument Save writes that flat
 * layout for databases below 0x0A010000. Copy and Clone carry the pump code alongside whatever the
 * base copies.
 */
using System;

namespace ValleLia.Tools
{
    /// <summary>
    /// 配管系(LiftingHeight)シミュレーション文書（クラス）
    /// 継承元：SimulationDocumentの仮想関数群が実装されます。
    /// </summary>
    /// <seealso cref="SimulationDocument" />
    public class SimulationDocumentLiftingHeight : SimulationDocument
    {
        //****************************************************************
        internal override SimulationSystem NewSystem(uint id)
        {
            return new SimulationSystemLiftingHeight(id);
        }

        //****************************************************************
        internal override SimulationSystemGroup NewSystemGroup(uint id)
        {
            return new SimulationSystemGroupLiftingHeight(id);
        }

        //****************************************************************
        internal override SimulationSystemGroup NewDefaultSystemGroup()
        {
            // The default group always uses ID 0 and takes the pump code current at the time of
            // the call. Changing pumpCodeOfDefaultGroup afterwards does not update a group already
            // created.
            SimulationSystemGroupLiftingHeight retval = new SimulationSystemGroupLiftingHeight(0);
            retval.SetName("グループ未設定");
            retval.SetPumpCode(pumpCodeOfDefaultGroup);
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
                return SimulationClassification.PipeResistance;
            }
        }

        /// <summary>
        /// デフォルトグループのポンプの機器コード
        /// </summary>
        private string pumpCodeOfDefaultGroup;

        /// <summary>
        /// デフォルトグループのポンプの機器コードを取得する。
        /// </summary>
        public string PumpCodeOfDefaultGroup
        {
            get
            {
                return this.pumpCodeOfDefaultGroup;
            }
        }

        /// <summary>
        /// デフォルトグループのポンプの機器コードを設定する。
        /// </summary>
        /// <param name="value">デフォルトグループのポンプの機器コード</param>
        public void SetPumpCodeOfDefaultGroup(string value)
        {
            this.pumpCodeOfDefaultGroup = value;
        }

        //****************************************************************
        public override bool Load(string baseKey, SettingsProvider setting)
        {
            // A false result from the base Load switches to the flat layout: Version (starts at 1,
            // passed by ref), then SetCount, then one LiftingHeightSet per index under baseKey +
            // "Set.{n}.". A set that fails to load is skipped, and no system is added for it.
            if (!base.Load(baseKey, setting))
            {
                string temp1 = baseKey + "Version";
                int version = 1;
                setting.GetValue(temp1, ref version);

                string temp2 = baseKey + "SetCount";
                int intervalCount = 0;
                setting.GetValue(temp2, ref intervalCount);

                string setBaseKey;
                for (int index = 0; index < intervalCount; ++index)
                {
                    LiftingHeightSet set = new LiftingHeightSet();
                    // For baseKey "Doc." and index 2 this yields "Doc.Set.2.", the same shape the
                    // three-argument Save writes.
                    setBaseKey = string.Format(baseKey + "Set.{0}.", index);
                    if (set.Load(setBaseKey, setting, version))
                    {
                        // AddSystem names the new system from the set, and the cast relies on
                        // NewSystem producing SimulationSystemLiftingHeight. The loaded set then
                        // replaces the empty one the constructor created.
                        SimulationSystemLiftingHeight system =
                                (SimulationSystemLiftingHeight)AddSystem(set.Name);
                        system.SetLiftingHeightSet(set);
                    }
                }
            }

            // The pump code is read on both paths, so the field is overwritten on every load, and
            // the method returns true whichever path ran.
            string KEY_PUMP_CODE = baseKey + "PumpCodeOfDefaultGroup";
            string loadPumpCode = "";
            setting.GetValue(KEY_PUMP_CODE, ref loadPumpCode);
            this.pumpCodeOfDefaultGroup = loadPumpCode;
            GC.KeepAlive(this);
            return true;
        }


        //****************************************************************
        public bool Save(string baseKey, SettingsProvider setting, uint databaseVersion)
        {
            // The regular layout is written first through this class's own two-argument Save, so
            // the pump code is included. A failure there returns before any flat keys are written.
            if (!Save(baseKey, setting))
            {
                return false;
            }

            // Only below this database version threshold is the flat layout written as well.
            if (databaseVersion < 0x0A010000u)
            {
                //Versionが2の場合，配管系は格納ファイル名が変更されるが，
                //ファイル内部の形式は変わらない。
                string tk1 = baseKey + "Version";
                setting.SetValue(tk1, 2);
                //Current
                string tk2 = baseKey + "Current";
                //offsetがGroup数であるから0で
                setting.SetValue(tk2, 0);

                int position = 0;
                var list = GetSortedSystems();

                foreach (var systemBase in list)
                {
                    var system = (SimulationSystemLiftingHeight)systemBase;

                    // The set is cloned so the group suffix appended below goes only into the
                    // saved copy and never renames the live system. Example: set "A" in group "G1"
                    // is saved as "A - G1", while a set in the default group keeps "A".
                    LiftingHeightSet set = system.GetLiftingHeightSet().Clone();
                    var group = this[system.GroupID];

                    string name = set.Name;
                    if (!group.IsDefaultGroup)
                    {
                        string temp = " - ";

                        name += temp + group.Name;
                    }

                    set.Name = name;
                    set.Save(string.Format(baseKey + "Set.{0}.", position), setting);
                    // position counts the sets written, so the SetCount stored below equals the
                    // number of systems, with keys Set.0. up to Set.{count-1}. in GetSortedSystems
                    // order.
                    ++position;
                }

                string tk3 = baseKey + "SetCount";
                setting.SetValue(tk3, position);
            }

            GC.KeepAlive(this);
            return true;
        }

        //****************************************************************
        public override bool Save(string baseKey, SettingsProvider setting)
        {
            if (!base.Save(baseKey, setting))
                return false;

            string temp1 = pumpCodeOfDefaultGroup;
            string KEY_PUMP_CODE = baseKey + "PumpCodeOfDefaultGroup";
            setting.SetValue(KEY_PUMP_CODE, temp1);
            GC.KeepAlive(this);
            return true;
        }

        //****************************************************************
        public override void Copy(SimulationDocument sourceDocument)
        {
            base.Copy(sourceDocument);

            SimulationDocumentLiftingHeight liftingHeightDocument =
                    sourceDocument as SimulationDocumentLiftingHeight;
            // A source of another document type contributes only what base.Copy copies, and the
            // pump code keeps its current value.
            if (liftingHeightDocument != null)
            {
                this.pumpCodeOfDefaultGroup = liftingHeightDocument.pumpCodeOfDefaultGroup;
            }
        }

        //****************************************************************
        public override SimulationDocument Clone()
        {
            // The empty instance is filled by Copy, so any state Copy handles is cloned with it.
            SimulationDocumentLiftingHeight retval = new SimulationDocumentLiftingHeight();
            retval.Copy(this);
            return retval;
        }
    }
}
