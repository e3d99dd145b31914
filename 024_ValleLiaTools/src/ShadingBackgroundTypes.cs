namespace ValleLia.Tools {
   /// <summary> 影付き投影図作成の背景種別 </summary>
   public enum ShadingBackgroundTypes {
      /// <summary> グラデーション </summary>
      Gradation,
      /// <summary> 空 </summary>
      Sky,
      /// <summary> 画像 </summary>
      Image
      ,
      // 呼び出し側が使う項目
      ImageFile = 3,
      SkyGroundColor = 4,
   }
}
