namespace ValleLia.Tools {
   /// <summary>
   /// プロパティーバーに設定する前置文字列の種類
   /// </summary>
	public enum PropertyBarItemType {

      /// <summary>なし プロパティバー用前置文字列を持たないプロパティのテキストボックスの列とする。</summary>
      None,

         /// <summary>サイズ１ 設定値に対を成す前置文字列を、一つ持つプロパティ入力欄の列とする。</summary>
         /// <remarks>
         /// 「[はり間]×[桁行の長さ]」など１条件の対の値に使用する。
         /// </remarks>
      Size1,

         /// <summary>サイズ２ 設定値に対を成す前置文字列を、二つ持つプロパティ入力欄の列とする。↘</summary>
         /// <remarks>
         /// 「[はり間]×[桁行の長さ]×[高さ]」など３条件の対の値に使用する。
         /// </remarks>
      Size2,

         /// <summary>サイズ３ 設定値に対を成す前置文字列を、三つ持つプロパティ入力欄の列とする。↘</summary>
         /// <remarks>
         /// 「[はり間]×[桁行の長さ]×[高さ]×[厚さ]」など４条件の対の値に使用する。
         /// </remarks>
      Size3,

         /// <summary>冷媒配管のサイズ 液管と吸入管の２つの設定値が対となるプロパティ入力欄の列とする。</summary>
      RefrigerantSize,
   }
}
