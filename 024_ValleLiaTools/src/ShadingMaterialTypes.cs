namespace ValleLia.Tools {
   /// <summary> 影付き投影図作成の材質種別 </summary>
   public enum ShadingMaterialTypes {
      /// <summary>その他</summary>
      Other,
      /// <summary>建材</summary>
      Architecture,
      // 呼び出し側が使う項目
      AllTypeShadingModel = 2,
      TriangleShadingModel = 3,
   }
}
