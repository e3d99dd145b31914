/*
 * Aggregation kinds for room specification totals; None through Average take 0 to 4, and the
 * caller-used members continue at 5 to 7.
 */
namespace ValleLia.Tools {
   /// <summary>室仕様集計の集計項目種別列挙</summary>
   public enum RoomSpecificationAggregateType {
      /// <summary>なし</summary>
      None = 0,
      /// <summary>和</summary>
      Sum = 1,
      /// <summary>最小値</summary>
      Min = 2,
      /// <summary>最大値</summary>
      Max = 3,
      /// <summary>平均</summary>
      Average = 4
      ,
      // 呼び出し側が使う項目
      EachRoom = 5,
      ThrowError = 6,
      Total = 7,
   }
}
