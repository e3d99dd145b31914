/*
 * Pairs a floor material name with a FireProofStructure value and moves both to and from the
 * settings provider under a key prefix given by the caller. Copy and Clone duplicate the two
 * fields, and the text methods convert the value to and from its display label.
 */
namespace ValleLia.Tools{
    using System;

    public class FloorMaterialInfo{

        private string floorMaterialName;
        private FireProofStructure fireProofType;
		
        public String FloorMaterialName
        {
            get
            {
                return floorMaterialName;
            }
            set
            {
                floorMaterialName = value;
            }
        }

        public FireProofStructure FireProofType
        {
            get
            {
                return fireProofType;
            }
            set
            {
                fireProofType = value;
            }
        }

        public void Copy(FloorMaterialInfo info)
        {
            // A null source leaves this object unchanged.
            if (null != info)
            {

            
            floorMaterialName = info.floorMaterialName;
            fireProofType = info.fireProofType;
            }
        }

        public FloorMaterialInfo Clone()
        {
            FloorMaterialInfo info = new FloorMaterialInfo();
            info.Copy(this);
            return info;
        }

        public void Load(SettingsProvider settingsProvider, string key)
        {
            String value = null;
            // Starts as the empty string, so unless the provider writes a value the name becomes
            // "" rather than null.
            value = string.Empty;
            settingsProvider.GetValue(
                key + ".FloorMaterialName",
                ref value);
            floorMaterialName = value;
            // Uses the same ".FireProofStructure" suffix that Save writes, with No as the
            // fallback, so Save and then Load with one key restores both fields.
            this.fireProofType = settingsProvider.GetEnum("" + key + ".FireProofStructure", FireProofStructure.No);
        }

        public void Save(SettingsProvider settingsProvider, string key)
        {
            settingsProvider.SetValue(key + ".FloorMaterialName", floorMaterialName);
            settingsProvider.SetValue(key + ".FireProofStructure", fireProofType);

        }

        public String GetFireProofStructureText(FireProofStructure index) {
            switch (index)
            {
                case FireProofStructure.No: return "いいえ";
                case FireProofStructure.FireProof: return "耐火";
                case FireProofStructure.SemiFireProof: return "準耐火";
                // Values without a label give an empty string, which GetFireProofStructureIndex
                // maps back to No.
                default : return string.Empty;
            }
        }
        public String GetFireProofStructureText()
        {
            return GetFireProofStructureText(fireProofType);
        }

        public FireProofStructure GetFireProofStructureIndex(String text) {
            // Matching is exact and case-sensitive; null, empty and unknown labels all yield No,
            // the same result as the "いいえ" label.
            if (string.IsNullOrEmpty(text)) {
                return FireProofStructure.No;
            }
            if (text == "いいえ") return FireProofStructure.No;
            if (text == "耐火") return FireProofStructure.FireProof;
            if (text == "準耐火") return FireProofStructure.SemiFireProof;
            else return FireProofStructure.No;
        }
    }
}
