/*
 * Keeps an ordered list of floor material entries, finds the fire-proof setting of a material by
 * its name, and stores the whole list in the settings provider as a count plus numbered entries.
 * Save writes "FloorMaterialInfos.Count" and gives entry i the prefix "FloorMaterialInfos.i", and
 * Load reads that layout back into a fresh list. Copy and Clone produce entries that are separate
 * objects from the source.
 */
namespace ValleLia.Tools
{
    using System;
    using System.Collections.Generic;

    public class FloorMaterialInfos
    {
        private List<FloorMaterialInfo> floorMaterialInfos;

		public FloorMaterialInfos()
        {
            floorMaterialInfos = new List<FloorMaterialInfo>();
        }

        /// <summary>
        /// Returns the live list; Load swaps in a new list, so a reference taken before Load no
        /// longer shows the loaded entries.
        /// </summary>
        public List<FloorMaterialInfo> Infos
        {
            get
            {
                return floorMaterialInfos;
            }
        }

        /// <summary>
        /// Clears this list, then adds a new entry per source entry, so edits to the copies never
        /// reach the source objects; a null argument changes nothing.
        /// </summary>
        public void Copy(FloorMaterialInfos infos)
        {
            if (null != infos)
            {
                this.floorMaterialInfos.Clear();
                FloorMaterialInfo newFloorInfo;
                foreach (FloorMaterialInfo floorInfo in infos.floorMaterialInfos)
                {
                    newFloorInfo = new FloorMaterialInfo();
                    newFloorInfo.Copy(floorInfo);
                    this.floorMaterialInfos.Add(newFloorInfo);
                }
            }

        }

        public FloorMaterialInfos Clone()
        {
            FloorMaterialInfos infos = new FloorMaterialInfos();
            infos.Copy(this);
            return infos;
        }

        public void AddFloorInfo(string FloorMaterialName, FireProofStructure fireProofType)
        {
            FloorMaterialInfo floorInfo = new FloorMaterialInfo();
            floorInfo.FloorMaterialName = FloorMaterialName;
            floorInfo.FireProofType = fireProofType;
            floorMaterialInfos.Add(floorInfo);
        }


        /// <summary>
        /// Linear search in which the first entry with an equal name wins; with no match it returns
        /// false and leaves fireProof as the caller set it.
        /// </summary>
        public bool GetFireProofStructureByFloorMaterialName(String floorMaterialName, ref FireProofStructure fireProof)
        {
            foreach (FloorMaterialInfo info in this.floorMaterialInfos)
            {
                if (floorMaterialName == info.FloorMaterialName)
                {
                    fireProof = info.FireProofType;
                    return true;
                }
            }
            return false;

        }
        public FireProofStructure GetFireProofStructureByFloorMaterialName(String floorMaterialName)
        {
            // Starts from No so that an unknown name yields No.
            FireProofStructure fireproof = FireProofStructure.No;
            this.GetFireProofStructureByFloorMaterialName(floorMaterialName, ref fireproof);
            return fireproof;
        }
		
        public Boolean Load(SettingsProvider settingsProvider)
        {
            List<FloorMaterialInfo> floorInfos = new List<FloorMaterialInfo>();
            int orgCount = 0;
            settingsProvider.GetValue(
                "FloorMaterialInfos.Count",
                ref orgCount);
            // A count of 0 or below skips the loop; entries go into a new list that replaces the
            // field only after all are read.
            for (int i = 0; i < orgCount; i++)
            {
                FloorMaterialInfo floorInfo = new FloorMaterialInfo();
                floorInfo.Load(settingsProvider, "FloorMaterialInfos." + i.ToString());
                floorInfos.Add(floorInfo);
            }

            this.floorMaterialInfos = floorInfos;
            return true;
        }

        public Boolean Save(SettingsProvider settingsProvider)
        {
            // Removing every key under this prefix, including the old count, keeps stale entries
            // out: saving 2 entries after an earlier save of 5 also deletes indices 2 to 4.
            settingsProvider.RemoveStartsWith("FloorMaterialInfos.");
            int FloorInfoCount = floorMaterialInfos.Count;
            settingsProvider.SetValue(
                "FloorMaterialInfos.Count",
                FloorInfoCount);
            for (int i = 0; i < FloorInfoCount; i++)
            {
                floorMaterialInfos[i].Save(settingsProvider, "FloorMaterialInfos." + i.ToString());
            }
            return true;
        }
    }
}
