/*
 * Room property kinds for room specification totals, valued 0 to 4; the caller-used members start
 * at 6 (Max), so no member takes 5.
 */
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
      ,
      // 呼び出し側が使う項目
      Max = 6,
      Sum = 7,
      SumWith二捨三入 = 8,
   }
}
