/*
 * Builds the rows of the opacity dialog into entityTypeItems, using the opacity and expand states
 * held in entityTypeOpacitySetting.
 */
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Forms
{
    public partial class EntityTypeOpacitySettingDialog
    {
        /// <summary>
        /// Builds the rows from Application.EntityInfos in SortNo order: for each display category
        /// (dot-separated levels) its category rows come first, then its entities. Entities of the
        /// same name in one category share a row, their IDs joined with '|'.
        /// </summary>
        private void InitEntityTypeItems()
        {
            // Unused entities are dropped and the rest sorted by SortNo, so categories come in the
            // order of their first entity.
            List<EntityInfo> infos = new List<EntityInfo>(Application.EntityInfos.Values);
            infos.RemoveAll(info => info.NotUse);
            infos.Sort((a, b) => a.SortNo.CompareTo(b.SortNo));

            // A missing category counts as the empty string, and each distinct category is kept
            // once, in first-seen order.
            List<string> categories = new List<string>();
            foreach (EntityInfo info in infos)
            {
                string category = info.DisplayCategory ?? string.Empty;
                if (!categories.Contains(category))
                    categories.Add(category);
            }

            foreach (string category in categories)
            {
                // Each dot-separated level gets a category row, so "A.B" adds "A" at level 1 and
                // "A.B" at level 2, and its entities go to level 3. An empty category gives one
                // level-1 row with an empty name and its entities at level 2.
                string[] parts = category.Split('.');
                string path = string.Empty;
                for (int level = 1; level <= parts.Length; level++)
                {
                    path = (level == 1) ? parts[0] : path + "." + parts[level - 1];
                    string categoryPath = path;
                    // A parent shared by several categories, such as "A" for "A.B" and "A.C", is
                    // added only once. Its expand state is read from the setting by its full path.
                    if (!entityTypeItems.Exists(item => item.IsCategory && item.CategoryName == categoryPath))
                    {
                        entityTypeItems.Add(new EntityTypeItem
                        {
                            Name = parts[level - 1],
                            CategoryName = categoryPath,
                            IsCategory = true,
                            Level = level,
                            IsExpand = entityTypeOpacitySetting[categoryPath],
                        });
                    }
                }
                foreach (EntityInfo info in infos)
                {
                    if ((info.DisplayCategory ?? string.Empty) != category)
                        continue;
                    // An entity whose name already has a row in this category is merged into that
                    // row. For example, IDs 3 and 7 with the same name give one row with
                    // EntityTypeID "3|7", keeping the first ID's opacity.
                    EntityTypeItem same = GetEntityTypeItem(info.Name, category);
                    if (same != null)
                    {
                        same.EntityTypeID += "|" + info.ID;
                        continue;
                    }
                    entityTypeItems.Add(new EntityTypeItem
                    {
                        Name = info.Name,
                        CategoryName = category,
                        EntityTypeID = info.ID,
                        Opacity = entityTypeOpacitySetting.get_Opacity(info.ID),
                        Level = parts.Length + 1,
                    });
                }
            }
        }
    }
}
