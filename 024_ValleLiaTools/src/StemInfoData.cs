/*
 * Holds a name, a category and a unit category that are set once, and sorts the entry into hidden
 * or extension-file groups by comparing them with fixed strings.
 */
using System;

namespace ValleLia.Tools
{
   public class StemInfoData
   {
      private String name;
      private String category;
      private String unitCategory;

      public StemInfoData(String name, String category, String unitCategory)
      {
         this.category = category;
         this.name = name;
         this.unitCategory = unitCategory;
      }

      public string Name
      {
         get { return name; }
      }

      public string Category
      {
         get { return category; }
      }
      public string UnitCategory
      {
         get { return unitCategory; }
      }

      /// <summary>
      /// True when the category matches one of three fixed values or the name matches one of two.
      /// The comparison is exact, so another width or spelling of the same text does not match.
      /// </summary>
      public bool IsHideCategory()
      {
          var _result = category == "配管接続口情報" || category == "配管接続口仕様情報" || category == "ダクト接続口情報" || name == "仕様書バージョン" || name == "ﾃﾞｰﾀ作成ｿﾌﾄVer"; GC.KeepAlive(this); return _result;
      }

      /// <summary>
      /// Only the category is checked, against three fixed values.
      /// </summary>
      public bool IsExtFileCategory()
      {
          var _result = category == "拡張ファイル" || category == "図面データ" || category == "図面仕様情報"; GC.KeepAlive(this); return _result;
      }
   }
}
