/*
 * Plain data holder: an entity with PrevGUID, BendCount and Length; DradaVanPartsInfos matches
 * entries by entity key and PrevGUID.
 */
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Drawing
{
    public class DradaVanPartsInfo
    {
        public FacilityEntity fEntity;

        public string PrevGUID;

        public int BendCount;

        public double Length;
    }
}
