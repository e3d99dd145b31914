/*
 * Holds one wall material name with its FireProofStructure value, copies it, and stores it in the
 * settings provider as two keys under a prefix the caller chooses. The text methods map the value
 * to and from its display label.
 */
namespace ValleLia.Tools{
    using System;
    public class WallInfo {

        private string wallMaterialName;
        private FireProofStructure fireProofType;
		
        public String WallMaterialName
        {
            get
            {
                return wallMaterialName;
            }
            set
            {
                 wallMaterialName= value;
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

        public void Copy(WallInfo info)
        {
            // With a null source nothing is copied.
            if (null != info)
            {
                wallMaterialName = info.wallMaterialName;
                fireProofType = info.fireProofType;
            }
        }

        public WallInfo Clone()
        {
            WallInfo info = new WallInfo();
            info.Copy(this);
            return info;
        }
        public void Load(SettingsProvider settingsProvider, string key)
        {
            String value = null;
            // Preset to the empty string, so the name is "" rather than null unless the provider
            // supplies one.
            value = string.Empty;
            settingsProvider.GetValue(
                key + ".WallMaterialName",
                ref value);
            wallMaterialName = value;
            // Same ".FireProofStructure" suffix that Save uses, with No as the fallback, so Save
            // followed by Load with one key restores both fields.
            this.fireProofType = settingsProvider.GetEnum("" + key + ".FireProofStructure", FireProofStructure.No);
        }

        public void Save(SettingsProvider settingsProvider, string key)
        {
            settingsProvider.SetValue(key + ".WallMaterialName", wallMaterialName);
            settingsProvider.SetValue(key + ".FireProofStructure", fireProofType);
        }


        public String GetFireProofStructureText(FireProofStructure index)
        {
            switch (index)
            {
                case FireProofStructure.No: 
                    return "いいえ";
                case FireProofStructure.FireProof: 
                    return "耐火";
                case FireProofStructure.SemiFireProof: 
                    return "準耐火";
                // Enum values without a label give an empty string.
                default: return string.Empty;
            }
        }
        public String GetFireProofStructureText()
        {
            return GetFireProofStructureText(fireProofType);
        }

        public FireProofStructure GetFireProofStructureIndex(String text)
        {
            // Exact match against the three labels; empty, null and unknown text all map to No, so
            // passing a label from GetFireProofStructureText back here returns the same value for
            // No, FireProof and SemiFireProof.
            if (string.IsNullOrEmpty(text))
            {
                return FireProofStructure.No;
            }
            if (text == "いいえ")
                return FireProofStructure.No;
            if (text == "耐火")
                return FireProofStructure.FireProof;
            if (text == "準耐火")
                return FireProofStructure.SemiFireProof;
            else
                return FireProofStructure.No;
        }
    }
}
