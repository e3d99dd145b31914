/*
 * Static pressure duct document. Factory overrides make the duct document base build
 * SimulationSystemStaticPressure systems and SimulationSystemGroupStaticPressure groups, with a
 * default group of ID 0 carrying FanCodeOfDefaultGroup. When the base Load fails, Load falls back
 * to a flat Version/SetCount/Set.{n}. layout, turning each stored StaticPressureSet into a system.
 * For databases below 0x0A010000, the three-argument Save writes that same layout next to the
 * regular one, tagging each set name with its group name.
 */
using System;

namespace ValleLia.Tools
{
    /// <summary>
    /// 静圧シミュレーション文書（クラス）
    /// 定圧ダクト計算(e_ductz.exe)と空調ダクト計算(e_airduct.exe)は、本クラスを親クラスとする。
    /// </summary>
    /// <seealso cref="SimulationDocumentDuct" />
    public partial class SimulationDocumentStaticPressure : SimulationDocumentDuct
    {
        //****************************************************************
        internal override SimulationSystem NewSystem(uint id)
        {
            return new SimulationSystemStaticPressure(id);
        }

        //****************************************************************
        internal override SimulationSystemGroup NewSystemGroup(uint id)
        {
            return new SimulationSystemGroupStaticPressure(id);
        }

        //****************************************************************
        internal override SimulationSystemGroup NewDefaultSystemGroup()
        {
            SimulationSystemGroupStaticPressure retval = new SimulationSystemGroupStaticPressure(0);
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
                return SimulationClassification.DuctPressureLoss;
            }
        }

        //****************************************************************
        public override bool Load(string baseKey, SettingsProvider setting)
        {
            // When base Load returns false, the flat layout is read: Version starts at 1 and is
            // passed by ref, SetCount bounds the loop, and a set that fails to load is skipped.
            // The method returns true on both paths.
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
                    StaticPressureSet set = new StaticPressureSet();
                    setBaseKey = string.Format(baseKey + "Set.{0}.", index);
                    if (set.Load(setBaseKey, setting, version))
                    {
                        // The cast relies on NewSystem returning SimulationSystemStaticPressure.
                        // The loaded set replaces the empty one created by the constructor.
                        SimulationSystemStaticPressure system =
                                (SimulationSystemStaticPressure)AddSystem(set.Name);
                        system.SetStaticPressureSet(set);
                    }
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        //****************************************************************
        public bool Save(string baseKey, SettingsProvider setting, uint databaseVersion)
        {
            // Unlike the lifting height document, this calls base.Save directly. The regular data
            // must save successfully before any flat keys are written.
            if (!base.Save(baseKey, setting))
            {
                return false;
            }

            if (databaseVersion < 0x0A010000u)
            {
                //Versionが2の場合，定圧ダクト計算は格納ファイル名が変更されるが，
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
                    var system = (SimulationSystemStaticPressure)systemBase;

                    // Cloning keeps the appended group suffix out of the live system's name. A set
                    // "B" in group "G2" is stored as "B - G2", while a default-group set stays
                    // "B".
                    StaticPressureSet set = system.GetStaticPressureSet().Clone();
                    var group = this[system.GroupID];

                    string name = set.Name;
                    if (!group.IsDefaultGroup)
                    {
                        string temp = " - ";

                        name += temp + group.Name;
                    }

                    set.Name = name;
                    set.Save(string.Format(baseKey + "Set.{0}.", position), setting);
                    ++position;
                }
                // SetCount is the number of sets written, matching the Set.0. to Set.{count-1}.
                // keys that Load iterates over.
                string tk3 = baseKey + "SetCount";
                setting.SetValue(tk3, position);
            }
            GC.KeepAlive(this);
            return true;
        }

        //****************************************************************
        public override SimulationDocument Clone()
        {
            SimulationDocumentStaticPressure retval = new SimulationDocumentStaticPressure();
            retval.Copy(this);
            return retval;
        }
    }
}
