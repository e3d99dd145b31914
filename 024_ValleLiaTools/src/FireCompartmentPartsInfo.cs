/*
 * Models one fire-compartment part as three strings: a type, a name and a certification number. It
 * can copy itself, be compared by value, and be saved to or loaded from a SettingsProvider. Each
 * field is stored under its own key, built by appending a fixed suffix to a caller-supplied
 * prefix. Load takes a version number, so data written before certification numbers existed still
 * loads. In that case the certification number comes back as an empty string.
 */
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    [Serializable]
    public class FireCompartmentPartsInfo
    {
        private string partsType;

        private string partsName;

        private string certificationNumber;

        public FireCompartmentPartsInfo(string partsType, string partsName, string certificationNumber)
        {
            this.partsType = partsType;
            this.partsName = partsName;
            this.certificationNumber = certificationNumber;
        }

        public FireCompartmentPartsInfo()
        {
        }

        public string CertificationNumber
        {
            get
            {
                return certificationNumber;
            }
            set
            {
                certificationNumber = value;
            }
        }

        public string PartsName
        {
            get
            {
                return partsName;
            }
            set
            {
                partsName = value;
            }
        }

        public string PartsType
        {
            get
            {
                return partsType;
            }
            set
            {
                partsType = value;
            }
        }

        /// <summary>
        /// Overwrites all three fields from the given instance. A null argument leaves this object
        /// unchanged rather than clearing it.
        /// </summary>
        public void Copy(FireCompartmentPartsInfo info)
        {
            if (info != null)
            {
                partsType = info.partsType;
                partsName = info.partsName;
                certificationNumber = info.certificationNumber;
            }
        }

        /// <summary>
        /// Builds an empty instance and fills it through Copy. Strings are immutable, so the result
        /// shares no mutable state with this object.
        /// </summary>
        public FireCompartmentPartsInfo Clone()
        {
            FireCompartmentPartsInfo fireCompartmentPartsInfo = new FireCompartmentPartsInfo();
            fireCompartmentPartsInfo.Copy(this);
            return fireCompartmentPartsInfo;
        }

        /// <summary>
        /// Reads each field from key plus a suffix. For example, key "FireCompartmentPartsInfos.0"
        /// reads "FireCompartmentPartsInfos.0.PartsType" and
        /// "FireCompartmentPartsInfos.0.PartsName". Each ref variable starts as an empty string
        /// before the lookup.
        /// </summary>
        public void Load(SettingsProvider settingsProvider, int version, string key)
        {
            string str;
            string name = null;
            str = null;
            string generatedString;
            string item;
            string str1;
            string item1 = "";
            string[] strArrays = new string[] { key, ".PartsType" };
            string str2 = string.Concat(strArrays);
            settingsProvider.GetValue(str2, ref item1);
            item = item1;
            partsType = item;
            name = "";
            strArrays = new string[] { key, ".PartsName" };
            str1 = string.Concat(strArrays);
            settingsProvider.GetValue(str1, ref name);
            partsName = name;
            // Version 0 data has no certification key, so the field is set to empty instead of
            // being looked up. Any version of 1 or more reads "<key>.CertificationNumber".
            if (version < 1)
            {
                generatedString = string.Empty;
                certificationNumber = generatedString;
            }
            else
            {
                str = "";
                strArrays = new string[] { key, ".CertificationNumber" };
                generatedString = string.Concat(strArrays);
                settingsProvider.GetValue(generatedString, ref str);
                certificationNumber = str;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes all three fields under the same suffixes that Load reads, always including
        /// CertificationNumber. What it writes therefore matches the version 1 layout.
        /// </summary>
        public void Save(SettingsProvider settingsProvider, string key)
        {
            string str, str1, str2, str3, str4;
            str4 = partsType;
            string[] strArrays = new string[] { key, ".PartsType" };
            str3 = string.Concat(strArrays);
            settingsProvider.SetValue(str3, str4);
            str3 = partsName;
            strArrays = new string[] { key, ".PartsName" };
            str2 = string.Concat(strArrays);
            settingsProvider.SetValue(str2, str3);
            str1 = certificationNumber;
            strArrays = new string[] { key, ".CertificationNumber" };
            str = string.Concat(strArrays);
            settingsProvider.SetValue(str, str1);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Two instances are equal only when all three strings match with ordinal, case-sensitive
        /// comparison. Two null fields count as equal. FireCompartmentPartsInfos relies on this
        /// value equality in Exists and RemovePartsInfo.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            FireCompartmentPartsInfo fireCompartmentPartsInfo = obj as FireCompartmentPartsInfo;
            if (fireCompartmentPartsInfo == null)
            {
                return false;
            }
            string str;
            string str1 = fireCompartmentPartsInfo.partsType;
            if (partsType != str1)
            {
                GC.KeepAlive(this);
                return false;
            }
            str1 = fireCompartmentPartsInfo.partsName;
            if (partsName != str1)
            {
                GC.KeepAlive(this);
                return false;
            }
            str = fireCompartmentPartsInfo.certificationNumber;
            if (certificationNumber != str)
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
    }
}
