/*
 * Holds a floor name, a room name and an equipment index, taken either from a FloorAndRoomKeyPair
 * or from separate strings.
 */
namespace ValleLia.Tools
{
    public class RoomSpecificationEquipmentKey
    {
        public string Floor;
        public string Room;
        /// <summary>
        /// Stored as given, since neither constructor checks its range.
        /// </summary>
        public int EquipmentIndex;
        public RoomSpecificationEquipmentKey(FloorAndRoomKeyPair roomKey, int equipmentIndex)
        {
            this.Floor = roomKey.Floor;
            this.Room = roomKey.Room;
            this.EquipmentIndex = equipmentIndex;
        }
        public RoomSpecificationEquipmentKey(string floor, string room, int equipmentIndex)
        {
            this.Floor = floor;
            this.Room = room;
            this.EquipmentIndex = equipmentIndex;
        }
    }
}
