/*
 * Holds a list of parts infos and appends new entries while skipping any that match an existing
 * entry by both entity key and PrevGUID.
 */
using System.Collections.Generic;

namespace ValleLia.Commands.Drawing
{
    public class DradaVanPartsInfos : List<DradaVanPartsInfo>
    {
        /// <summary>
        /// Each existing item filters the incoming copy, so incoming entries that duplicate each
        /// other are all kept. Example: existing (E1,"g") with incoming (E1,"g"),(E1,"h") appends
        /// only (E1,"h").
        /// </summary>
        public void AddUniqueRange(List<DradaVanPartsInfo> list)
        {
            DradaVanPartsInfos dradaVanPartsInfos = new DradaVanPartsInfos();
            dradaVanPartsInfos.AddRange(list);
            foreach (DradaVanPartsInfo item in this)
            {
                ValleLia.Tools.EntityKey key = item.fEntity.EntityKey;
                string prevGUID = item.PrevGUID;
                DradaVanPartsInfos dradaVanPartsInfos2 = new DradaVanPartsInfos();
                foreach (DradaVanPartsInfo item2 in dradaVanPartsInfos)
                {
                    if (item2.fEntity.EntityKey == key && item2.PrevGUID == prevGUID)
                    {
                        continue;
                    }
                    dradaVanPartsInfos2.Add(item2);
                }
                dradaVanPartsInfos = dradaVanPartsInfos2;
            }
            AddRange(dradaVanPartsInfos);
        }
    }
}
