namespace ValleLia.Tools {
   /// <summary>室仕様集計の設備プロパティ種別列挙</summary>
   public enum RoomSpecificationEquipmentPropertyType {
      /// <summary>品番</summary>
      PartsCode = 0,
      /// <summary>整理番号</summary>
      PartsNo = 1,
      /// <summary>品名</summary>
      PartsName = 2,
      /// <summary>風量</summary>
      AirVolume = 3,
      /// <summary>個数</summary>
      PartsCount = 4
      ,
      // 呼び出し側が使う項目
      Count = 5,
   }
}
