/*
 * Treats a duct joint as a hopper when any one of seven shape checks reports true, from the plain
 * hopper through the cardboard rectangle and polygon hoppers.
 */
namespace ValleLia.Entities.Facility
{
    public partial class DuctJoint
    {
        /// <summary>
        /// ホッパー類(ホッパー、バンプホッパー、丸ホッパー、角丸ホッパー、ダンボールの角ホッパー・多角ホッパー)かどうか
        /// </summary>
        public bool IsHopperCategory()
        {
            return IsHopper() || IsBumpHopper() || IsCircleHopper() || IsCubeCylinderHopper() || IsCubeCylinderBumpHopper()
                || IsCardboardRectHopper() || IsCardboardRectPolygonHopper();
        }
    }
}
