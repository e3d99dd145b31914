/*
 * Keeps an ordered list of FireCompartmentPartsInfo entries and stores it in a SettingsProvider
 * under the fixed prefix "FireCompartmentPartsInfos.". Each entry's keys are that prefix plus its
 * list index, passed to the entry's own Save and Load. The Count key does two jobs. A non-negative
 * value is the entry count in the older layout, which has no certification numbers. A negative
 * value marks the newer layout, whose real count sits in InfoCount. Save always writes the newer
 * layout, so a Load followed by a Save converts stored data forward.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    [Serializable]
    public class FireCompartmentPartsInfos
    {
        private const int version = 1;

        private List<FireCompartmentPartsInfo> partsInfos;

        public FireCompartmentPartsInfos()
        {
            partsInfos = new List<FireCompartmentPartsInfo>();
        }

        /// <summary>
        /// Returns the live list, not a copy, so changes made by callers are saved on the next
        /// Save. After Load this property returns a different list object.
        /// </summary>
        public List<FireCompartmentPartsInfo> PartsInfos
        {
            get
            {
                return partsInfos;
            }
        }

        /// <summary>
        /// Deep copy: every entry is rebuilt through FireCompartmentPartsInfo.Copy, so the two
        /// collections share no entries. A null source leaves the current list untouched.
        /// </summary>
        public void Copy(FireCompartmentPartsInfos infos)
        {
            FireCompartmentPartsInfo fireCompartmentPartsInfo;
            if (infos != null)
            {
                partsInfos.Clear();
                foreach (FireCompartmentPartsInfo fireCompartmentPartsInfo1 in infos.partsInfos)
                {
                    fireCompartmentPartsInfo = new FireCompartmentPartsInfo();
                    fireCompartmentPartsInfo.Copy(fireCompartmentPartsInfo1);
                    partsInfos.Add(fireCompartmentPartsInfo);
                }
                GC.KeepAlive(this);
            }
        }

        public FireCompartmentPartsInfos Clone()
        {
            FireCompartmentPartsInfos fireCompartmentPartsInfo = new FireCompartmentPartsInfos();
            fireCompartmentPartsInfo.Copy(this);
            return fireCompartmentPartsInfo;
        }

        /// <summary>
        /// Always appends, even when an equal entry is already present. Callers that want
        /// uniqueness must check Exists first.
        /// </summary>
        public void AddPartsInfo(string partsType, string partsName, string certificationNumber)
        {
            FireCompartmentPartsInfo fireCompartmentPartsInfo = new FireCompartmentPartsInfo();
            fireCompartmentPartsInfo.PartsType = partsType;
            fireCompartmentPartsInfo.PartsName = partsName;
            fireCompartmentPartsInfo.CertificationNumber = certificationNumber;
            partsInfos.Add(fireCompartmentPartsInfo);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Removes every entry that is value-equal to srcInfo, not just the first one. Matches are
        /// gathered into a separate list first because List&lt;T&gt; throws if it is modified while
        /// a foreach is enumerating it.
        /// </summary>
        public void RemovePartsInfo(FireCompartmentPartsInfo srcInfo)
        {
            FireCompartmentPartsInfo item;
            List<FireCompartmentPartsInfo> fireCompartmentPartsInfos = new List<FireCompartmentPartsInfo>();
            foreach (FireCompartmentPartsInfo partsInfo in partsInfos)
            {
                if (!partsInfo.Equals(srcInfo))
                {
                    continue;
                }
                fireCompartmentPartsInfos.Add(partsInfo);
            }
            IEnumerator<FireCompartmentPartsInfo> enumerator = fireCompartmentPartsInfos.GetEnumerator();
            while (enumerator.MoveNext())
            {
                item = enumerator.Current;
                partsInfos.Remove(item);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reads Count first. For example, -1 gives recordVersion 1, and the entry count then comes
        /// from InfoCount. A stored 3 means version 0 and three entries. A missing or zero count
        /// gives an empty list, and the method returns true in every case.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Load(SettingsProvider settingsProvider)
        {
            int index, count, storedCount;
            FireCompartmentPartsInfo fireCompartmentPartsInfo;
            List<FireCompartmentPartsInfo> fireCompartmentPartsInfos;
            int recordVersion = 0;
            storedCount = 0;
            settingsProvider.GetValue("FireCompartmentPartsInfos.Count", ref storedCount);
            count = storedCount;
            if (storedCount < 0)
            {
                recordVersion = -storedCount;
                int infoCount = 0;
                settingsProvider.GetValue("FireCompartmentPartsInfos.InfoCount", ref infoCount);
                count = infoCount;
            }
            fireCompartmentPartsInfos = new List<FireCompartmentPartsInfo>();
            index = 0;
            if (0 < count)
            {
                do
                {
                    fireCompartmentPartsInfo = new FireCompartmentPartsInfo();
                    int keyIndex = index;
                    string str = "FireCompartmentPartsInfos.";
                    fireCompartmentPartsInfo.Load(settingsProvider, recordVersion, string.Concat(str, keyIndex.ToString()));
                    fireCompartmentPartsInfos.Add(fireCompartmentPartsInfo);
                    index++;
                } while (index < count);
            }
            // The newly built list replaces the field, so references taken from PartsInfos before
            // the call keep pointing at the old contents.
            partsInfos = fireCompartmentPartsInfos;
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Save(SettingsProvider settingsProvider)
        {
            int index;
            string str;
            // Every key under the prefix is deleted first. Without this, entries from an earlier,
            // longer list would stay in the store at higher indexes. Writing -1 to Count then
            // marks the data as version 1 for Load.
            settingsProvider.RemoveStartsWith("FireCompartmentPartsInfos.");
            settingsProvider.SetValue("FireCompartmentPartsInfos.Count", -1);
            int count = partsInfos.Count;
            settingsProvider.SetValue("FireCompartmentPartsInfos.InfoCount", count);
            index = 0;
            if (0 < partsInfos.Count)
            {
                do
                {
                    int keyIndex = index;
                    str = "FireCompartmentPartsInfos.";
                    partsInfos[index].Save(settingsProvider, string.Concat(str, keyIndex.ToString()));
                    index++;
                } while (index < partsInfos.Count);
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Uses value equality, so a separate instance with the same three strings counts as
        /// present.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Exists(FireCompartmentPartsInfo srcInfo)
        {
            foreach (FireCompartmentPartsInfo partsInfo in partsInfos)
            {
                if (partsInfo.Equals(srcInfo))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Loading accepts either layout, and saving always writes the negative-count layout with
        /// certification keys. The pair rewrites older stored data in place.
        /// </summary>
        public static void ConvertLocalDataFiles2022(SettingsProvider settingsProvider)
        {
            FireCompartmentPartsInfos fireCompartmentPartsInfo = new FireCompartmentPartsInfos();
            fireCompartmentPartsInfo.Load(settingsProvider);
            fireCompartmentPartsInfo.Save(settingsProvider);
        }
    }
}
