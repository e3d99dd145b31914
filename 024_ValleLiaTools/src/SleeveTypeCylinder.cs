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
   }
}
