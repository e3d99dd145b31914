/*
 * Box sleeve types: the two documented members take 0 and 1, and the caller-used members follow
 * one by one from 2 to 9.
 */
namespace ValleLia.Tools {
   /// <summary>
   /// 箱タイプの列挙型
   /// </summary>
	public enum SleeveTypeCube {
      /// <summary>すみ出し型</summary>
      SleeveTypesCorner,
      /// <summary>箱・桝型</summary>
      SleeveTypesCubeZitu
      ,
      // 呼び出し側が使う項目
      Box = 2,
      Boxing = 3,
      Duct = 4,
      Kaku = 5,
      RC = 6,
      RealPipeForDuct = 7,
      Square = 8,
      Zitu = 9,
   }
}
