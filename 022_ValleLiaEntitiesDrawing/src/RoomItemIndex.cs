namespace ValleLia.Entities.Drawing
{
    /// <summary>
    /// 部屋仕様書の部屋項目リスト(RoomSpecificationSetting.RoomItemList)で決まった位置にある項目
    /// </summary>
    public enum RoomItemIndex
    {
        /// <summary>グループ(先頭の項目)</summary>
        Group = 0,
        /// <summary>階</summary>
        Floor = 1,
        /// <summary>室</summary>
        RoomValue = 2,
    }
}
