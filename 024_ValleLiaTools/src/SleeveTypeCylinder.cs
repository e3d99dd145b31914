/*
 * Cylinder sleeve types: the five documented members take 0 to 4, and the caller-used members
 * follow one by one from 5 to 25.
 */
namespace ValleLia.Tools {
   /// <summary>
   /// 円筒型スリーブタイプの列挙型
   /// </summary>
	public enum SleeveTypeCylinder {
      /// <summary>紙製</summary>
      SleeveTypesKami,
      /// <summary>実型</summary>
      SleeveTypesZitu,
      /// <summary>実・管貫通配管型</summary>
      SleeveTypesZituTuba,
      /// <summary>帖型</summary>
      SleeveTypesTetu,
      /// <summary>VU配管型</summary>
      SleeveTypesVU
      ,
      // 呼び出し側が使う項目
      ActualPipeWithBrim = 5,
      Circle = 6,
      DryConduitPipe = 7,
      /// <summary>
      /// Kami (8), Tetu (20), VU (22), Zitu (24) and ZituTuba (25) are distinct values from
      /// SleeveTypesKami (0) through SleeveTypesVU (4), so matching by value never pairs them.
      /// </summary>
      Kami = 8,
      Octagon = 9,
      PC = 10,
      RC = 11,
      RealPipe = 12,
      RealPipe2 = 13,
      Rect = 14,
      SC = 15,
      Slot = 16,
      SN = 17,
      Square = 18,
      SteelFrameSleeve = 19,
      Tetu = 20,
      Void = 21,
      VU = 22,
      VUPipe = 23,
      Zitu = 24,
      ZituTuba = 25,
   }
}
