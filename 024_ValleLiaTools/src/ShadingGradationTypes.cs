namespace ValleLia.Tools {
   /// <summary> 影付き投影図作成の背景グラデーション種別 </summary>
   public enum ShadingGradationTypes {
      /// <summary> 上 => 下 </summary>
      TopToBottom,
      /// <summary> 右上 => 左下 </summary>
      RightTopToLeftBottom,
      /// <summary> 右 => 左 </summary>
      RightToLeft,
      /// <summary> 右下 => 左上 </summary>
      RightBottomToLeftTop,
      /// <summary> 下 => 上 </summary>
      BottomToTop,
      /// <summary> 左下 => 右上 </summary>
      LeftBottomToRightTop,
      /// <summary> 左 => 右 </summary>
      LeftToRight,
      /// <summary> 左上 => 右下 </summary>
      LeftTopToRightBottom
   }
}
