/*
 * Keeps the list of wall material entries, answers the fire-proof setting for a material name, and
 * persists the list as "WallInfos.Count" plus entries prefixed "WallInfos.i", the layout that Load
 * reads back. Copy and Clone give entries that are new objects.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    public class WallInfos
    {
        private List<WallInfo> wallinfos;

		public WallInfos()
        {
            wallinfos = new List<WallInfo>();
        }

        /// <summary>
        /// Returns the live list; Load replaces it with another instance, so references taken
        /// earlier go stale.
        /// </summary>
        public List<WallInfo> Infos
        {
            get
            {
                return wallinfos;
            }
        }

        public void Copy(WallInfos infos)
        {
            if (null != infos)
            {
                // The target list is emptied before the copy, which builds new WallInfo objects;
                // null input is ignored.
                wallinfos.Clear();
                WallInfo newInfo;
                foreach (WallInfo info in infos.wallinfos)
                {
                    newInfo = new WallInfo();
                    newInfo.Copy(info);
                    wallinfos.Add(newInfo);
                }

            }
        }

        public WallInfos Clone()
        {
            WallInfos infos = new WallInfos();
            infos.Copy(this);
            return infos;
        }


        public void AddWallInfo(string wallMaterialName, FireProofStructure fireProofType)
        {
            WallInfo wallInfo = new WallInfo();
            wallInfo.WallMaterialName = wallMaterialName;
            wallInfo.FireProofType = fireProofType;
            wallinfos.Add(wallInfo);
        }

        /// <summary>
        /// Returns on the first entry with an equal name; with no match, fireProof keeps the
        /// caller's value and the result is false.
        /// </summary>
        public bool GetFireProofStructureByWallMaterialName(String floorMaterialName, ref FireProofStructure fireProof)
        {
            foreach (WallInfo info in this.wallinfos)
            {
                if (floorMaterialName == info.WallMaterialName)
                {
                    fireProof = info.FireProofType;
                    return true;
                }
            }
            return false;

        }
        public FireProofStructure GetFireProofStructureByWallMaterialName(String wallMaterialName) {
            // Starts from No, so a name missing from the list yields No.
            FireProofStructure fireproof = FireProofStructure.No;
            this.GetFireProofStructureByWallMaterialName(wallMaterialName, ref fireproof);
            return fireproof;
        }

        public bool Load(SettingsProvider settingsProvider)
        {
            // This local list shares the field's name, so "this." is what stores it at the end; a
            // count of 0 or below leaves it empty.
            List<WallInfo> wallinfos = new List<WallInfo>();
            int orgCount = 0;
            settingsProvider.GetValue(
                "WallInfos.Count",
                ref orgCount);
            for (int i = 0; i < orgCount; i++)
            {
                WallInfo wallInfo = new WallInfo();
                wallInfo.Load(settingsProvider, "WallInfos." + i.ToString());
                wallinfos.Add(wallInfo);
            }

            this.wallinfos = wallinfos;
            return true;
        }
        public bool Save(SettingsProvider settingsProvider)
        {
            // Deleting every "WallInfos." key before writing keeps entries from a longer earlier
            // save from staying under indices past the new count.
            settingsProvider.RemoveStartsWith("WallInfos.");
            int WallInfoCount = wallinfos.Count;
            settingsProvider.SetValue(
                "WallInfos.Count",
                WallInfoCount);
            for (int i = 0; i < WallInfoCount; i++)
            {
                wallinfos[i].Save(settingsProvider, "WallInfos." + i.ToString());
            }
            return true;
        }
    }
}
