/*
 * Holds a name and a drag value, compares two instances by both, and reads or writes them in a
 * SettingsProvider under the keys baseKey+"Name" and baseKey+"Drag".
 */
namespace ValleLia.Tools
{
    public class CalcMachineData
    {
        public string Name;

        public double Drag;

        public override bool Equals(object obj)
        {
            CalcMachineData calcMachineData = obj as CalcMachineData;
            if (calcMachineData == null)
            {
                return false;
            }
            if (Name != calcMachineData.Name)
            {
                return false;
            }
            // Drag is compared exactly, so values that differ only by rounding count as unequal.
            if (Drag != calcMachineData.Drag)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only Name decides emptiness; a set Drag with a null or empty Name still counts as empty.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(Name);
        }

        /// <summary>
        /// Returns a new instance filled through Copy, so both fields match the source.
        /// </summary>
        public CalcMachineData Clone()
        {
            CalcMachineData calcMachineData = new CalcMachineData();
            calcMachineData.Copy(this);
            return calcMachineData;
        }

        public void Copy(CalcMachineData source)
        {
            Name = source.Name;
            Drag = source.Drag;
        }

        /// <summary>
        /// The values read are put into the "" and 0.0 locals passed by ref before being stored,
        /// and the method always returns true.
        /// </summary>
        public bool Load(string baseKey, SettingsProvider setting, int version)
        {
            string str = "";
            string valueName = baseKey + "Name";
            setting.GetValue(valueName, ref str);
            Name = str;
            double value = 0.0;
            valueName = baseKey + "Drag";
            setting.GetValue(valueName, ref value);
            Drag = value;
            return true;
        }

        /// <summary>
        /// Uses the same key suffixes as Load, so a saved instance reads back under the same
        /// baseKey.
        /// </summary>
        public bool Save(string baseKey, SettingsProvider setting)
        {
            string value = Name;
            string valueName = baseKey + "Name";
            setting.SetValue(valueName, value);
            double value2 = Drag;
            valueName = baseKey + "Drag";
            setting.SetValue(valueName, value2);
            return true;
        }
    }
}
