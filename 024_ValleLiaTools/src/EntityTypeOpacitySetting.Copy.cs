/*
 * Copy makes this setting match another by building new dictionaries from the source's, so later
 * edits to either setting stay separate.
 */
using System.Collections.Generic;

namespace ValleLia.Tools
{
  public partial class EntityTypeOpacitySetting
  {
    /// <summary>内容を指定の設定と同じにする</summary>
    public void Copy(EntityTypeOpacitySetting source)
    {
      entityTypeDictionary = new Dictionary<string, short>(source.entityTypeDictionary);
      entityCategoryDictionary = new Dictionary<string, bool>(source.entityCategoryDictionary);
    }
  }
}
