namespace ValleLia.Tools {
   /// <summary>
   /// 箱タイプの列挙型
   /// </summary>
	public enum SleeveTypeCube {
      /// <summary>すみ出し型</summary>
      SleeveTypesCorner,
      /// <summary>箱・桝型</summary>
      SleeveTypesCubeZitu
   }
}
