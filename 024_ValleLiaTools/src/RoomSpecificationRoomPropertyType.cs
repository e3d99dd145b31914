namespace ValleLia.Tools {
   /// <summary>室仕様集計の室プロパティ種別列挙</summary>
   public enum RoomSpecificationRoomPropertyType {
      /// <summary>階名</summary>
      Floor = 0,
      /// <summary>室名</summary>
      RoomName = 1,
      /// <summary>室天高</summary>
      RoomHeight = 2,
      /// <summary>室面積</summary>
      RoomArea = 3,
      /// <summary>室容積</summary>
      RoomVolume = 4
   }
}
