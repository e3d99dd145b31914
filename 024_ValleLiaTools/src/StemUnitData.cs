/*
 * Holds a name and a category that are set once in the constructor and only read afterwards.
 * Neither value is checked, so either may be null.
 */
using System;

namespace ValleLia.Tools
{
   public class StemUnitData
   {
      private String name;
      private String category;

      public StemUnitData(String name, String category)
      {
         this.category = category;
         this.name = name;
      }

      public string Name
      {
         get { return name; }
      }
      public string Category
      {
         get { return category; }
      }
   }
}
