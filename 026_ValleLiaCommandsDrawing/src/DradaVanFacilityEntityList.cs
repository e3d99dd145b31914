/*
 * Holds facility entities and sorts them by GUID text, using String.Compare, which is
 * culture-sensitive and places null GUIDs first.
 */
using System;
using System.Collections.Generic;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Drawing
{
    public class DradaVanFacilityEntityList : List<FacilityEntity>
    {
        public void SortByGUID()
        {
            Sort(GUIDComparison);
        }
        private int GUIDComparison(FacilityEntity x, FacilityEntity y)
        {
            return String.Compare(x.GUID, y.GUID);
        }
    }
}
