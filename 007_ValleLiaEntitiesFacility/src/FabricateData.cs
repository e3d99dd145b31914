/*
 * Holds one unit's fabrication settings as public fields, starting from an empty name, both
 * numbers at -1 and the chart flag at NoSet. SetUnitChartUse turns two booleans into that flag,
 * and Clone copies every field into a new instance, giving it its own cloned Settings.
 */
using ValleLia.Tools;
using System;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// It has Fabrication detail data of a unit.
    /// </summary>
    [Serializable()]
    public class FabricateData
    {
        public FabricateData()
        {
            // SetUnitChartUse never yields NoSet, so NoSet remains until that method or a direct
            // assignment replaces it.
            this.UnitChartUse = UnitChartFlag.NoSet;
            this.Settings = new SettingsProvider();
            SystematicName = "";
            SystematicNumber = -1;
            SystematicJointNumber = -1;
        }
        public string SystematicName;
        public short SystematicNumber;
        public short SystematicJointNumber;
        public UnitChartFlag UnitChartUse;
        public Boolean DuctUnit;
        public Boolean SpiralDuctFabricate;
        public SettingsProvider Settings;

        public enum UnitChartFlag { NoSet, None, Before, Next, Both };
        /// <summary>
        /// For example, before true and next false gives Before, while both false gives None.
        /// </summary>
        public void SetUnitChartUse(bool before, bool next)
        {
            if (before)
            {
                if (next)
                    this.UnitChartUse = UnitChartFlag.Both;
                else
                    this.UnitChartUse = UnitChartFlag.Before;
            }
            else
            {
                if (next)
                    this.UnitChartUse = UnitChartFlag.Next;
                else
                    this.UnitChartUse = UnitChartFlag.None;
            }
        }
        /// <summary>
        /// Cloneインスタンスを作る
        /// </summary>
        /// <returns>Cloneインスタンス。シリアライズの問題を除外するためプロパティごとにディープコピーを作る</returns>
        public FabricateData Clone()
        {
            FabricateData candidate = new FabricateData();
            candidate.SystematicName = this.SystematicName;
            candidate.SystematicNumber = this.SystematicNumber;
            candidate.SystematicJointNumber = this.SystematicJointNumber;
            candidate.UnitChartUse = this.UnitChartUse;
            candidate.DuctUnit = this.DuctUnit;
            candidate.SpiralDuctFabricate = this.SpiralDuctFabricate;
            // If Settings was set to null, the copy keeps the new SettingsProvider from its
            // constructor instead of null.
            if( this.Settings != null)
            {
                candidate.Settings = this.Settings.Clone();
            }
            return candidate;
        }
    }
}
