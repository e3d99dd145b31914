/*
 * Supplies the constructors of the room-table item classes. Each parameterless one leaves fields
 * at their defaults, to be filled by a later load; each titled one passes the title to the base,
 * and the property items also keep the given property type.
 */
namespace ValleLia.Tools
{
    /// <summary>
    /// 室表のアイテムの室の項目（室ごとの列）。設備の項目は RoomSpecificationEquipmentItem。
    /// </summary>
    public abstract class RoomSpecificationRoomItem : RoomSpecificationItem
    {
        /// <summary>
        /// Protected, so only derived item classes can construct this abstract base.
        /// </summary>
        protected RoomSpecificationRoomItem()
        {
        }

        protected RoomSpecificationRoomItem(string title)
            : base(title)
        {
        }
    }

    public partial class RoomSpecificationRoomGroupItem
    {
        public RoomSpecificationRoomGroupItem()
        {
        }

        public RoomSpecificationRoomGroupItem(string title)
            : base(title)
        {
        }
    }

    public partial class RoomSpecificationRoomTextItem
    {
        public RoomSpecificationRoomTextItem()
        {
        }

        public RoomSpecificationRoomTextItem(string title)
            : base(title)
        {
        }
    }

    public partial class RoomSpecificationRoomPropertyItem
    {
        /// <summary>Load で室タイプを読み込む前提のコンストラクタ</summary>
        public RoomSpecificationRoomPropertyItem()
        {
        }

        public RoomSpecificationRoomPropertyItem(string title, RoomSpecificationRoomPropertyType propertyType)
            : base(title)
        {
            this.propertyType = propertyType;
        }
    }

    public partial class RoomSpecificationEquipmentPropertyItem
    {
        /// <summary>Load でプロパティの種類を読み込む前提のコンストラクタ</summary>
        public RoomSpecificationEquipmentPropertyItem()
        {
        }

        public RoomSpecificationEquipmentPropertyItem(string title, RoomSpecificationEquipmentPropertyType propertyType)
        {
            // The title is set through the Title property after the base's parameterless
            // constructor runs, not through a base(title) call.
            this.Title = title;
            this.propertyType = propertyType;
        }
    }
}
