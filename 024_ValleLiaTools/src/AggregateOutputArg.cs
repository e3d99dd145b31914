/*
 * Carries the settings and name lists used for an aggregate output, and derives zone combinations
 * and custom property names from the first aggregate file's data. Both derivations start at the
 * root node and walk down by always following the first child, reading each node's Key prefix.
 * GetAggregateZones first collects the zone categories it finds. It then expands them level by
 * level into every combination of zone values.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using SpreadsheetGear;

namespace ValleLia.Tools
{
    public class AggregateOutputArg
    {
        /// <summary>
        /// The methods here read only AggregateFile; the other fields are carried for callers.
        /// </summary>
        public AggregateInfos AggregateInfos;
        public AggregateFile AggregateFile;
        public FloorHeightSetting FloorHeightSetting;
        public AggregateCustomPropertySortNumberList AggregateCustomPropertySortNumberList;
        public ZoneSetting AggregateZoneSetting;
        public ArticleMarkSetting ArticleMarkSetting;
        public ConstructDivisionSetting ConstructDivisionSetting;
        public string[] PipeMaterials;
        public string[] DuctMaterials;
        public string[] ElectricMaterials;
        public string[] BoardNameList;
        public string[] PartsCodeList;
        public string[] CircuitNumberList;
        public string[] BlinkPartitionList;
        public string[] ArticleMarkList;
        public StringCollection WeightFolderFullIDs;

        //
        //数量拾い出し結果に出力できるゾーン区分情報一覧を返します
        //
        public AggregateZones GetAggregateZones(ZoneSetting zoneSetting)
        {
            AggregateZones zones = new AggregateZones();


            // With no aggregate file there is nothing to scan, so an empty zone list is returned.
            if (this.AggregateFile.Count > 0)
            {
                List<string> categoryList = new List<string>();

                GetZoneData(zoneSetting, categoryList, this.AggregateFile[0].Data);
                AggregateZone zone = new AggregateZone();
                GetZoneCategoryData(zoneSetting, zones, zone, categoryList, 0, categoryList.Count);
            }

            return zones;
        }

        //集計データからゾーン情報を取得する
        public void GetZoneData(ZoneSetting zoneSetting, List<string> categoryList, AggregateFileData data)
        {
            // A node counts only when its Name is non-empty. Its Key minus the prefix is a
            // category name, kept once, in the order met, and only if zoneSetting defines it.
            if (!string.IsNullOrEmpty(data.Name) && data.Key.StartsWith("ZoneProperty."))
            {
                //ゾーン名一時プロパティに格納
                string key = data.Key.Substring("ZoneProperty.".Length);

                if (zoneSetting.Contains(key) && (!categoryList.Contains(key)))
                {
                    categoryList.Add(key);
                }
            }
            // Only the first child is followed, so sibling nodes are never examined.
            if (data.Count != 0)
            {
                GetZoneData(zoneSetting, categoryList, data[0]);
            }
        }

        //
        //集計データに定義されているカスタムプロパティ情報一覧を返します
        //
        public StringCollection GetAggregateCustomProperties(CustomPropertySettings settings)
        {
            StringCollection propertyList = new StringCollection();

            if (this.AggregateFile.Count > 0)
            {
                GetAggregateCustomProperty(propertyList, this.AggregateFile[0].Data);
            }
            return propertyList;
        }

        //集計データからカスタムプロパティ情報を取得する
        public void GetAggregateCustomProperty(StringCollection propertyList, AggregateFileData data)
        {
            // Unlike zone categories, these names are not checked against any setting and are not
            // de-duplicated.
            if (!string.IsNullOrEmpty(data.Name) && data.Key.StartsWith("CustomProperty_"))
            {
                //ゾーン名一時プロパティに格納
                string key = data.Key.Substring("CustomProperty_".Length);
                propertyList.Add(key);
            }
            if (data.Count != 0)
            {
                GetAggregateCustomProperty(propertyList, data[0]);
            }
        }

        //集計するゾーン情報一覧を返します
        public void GetZoneCategoryData(ZoneSetting zoneSetting, AggregateZones zones, AggregateZone sourceZone,
                                        List<string> categoryList, int count, int maxCount)
        {
            // Each level count handles categoryList[count]. Every value of that category, plus one
            // blank value, yields a clone of sourceZone, which is either emitted at the last level
            // or passed down. Example: category A with 2 values, then room category B with 1
            // value, gives 3 branches for A, each with 1 value + blank + 1 suffixed variant for B,
            // so 9 zones. An empty categoryList adds nothing.
            if (categoryList.Count <= count)
            {
                return;
            }
            ZoneCategory category = zoneSetting[categoryList[count]];
            // The category is set on sourceZone before cloning, so every clone made at this level
            // carries it.
            sourceZone.SetCategory(category.Name);
            // The bound is inclusive: the extra pass where i equals Count produces the
            // blank-valued zone.
            for (int i = 0; i <= category.Count; i++)
            {
                AggregateZone newZone = sourceZone.Clone();
                if (i == category.Count)
                {
                    //空白ゾーン名
                    string name = "";
                    newZone.SetZoneValue(category.Name, name);
                }
                else
                {
                    newZone.SetZoneValue(category.Name, category[i].Name);
                }
                if ((maxCount - 1) == count)
                {
                    zones.Add(newZone);
                }
                else
                {
                    GetZoneCategoryData(zoneSetting, zones, newZone, categoryList, count + 1, maxCount);
                }
            }
            //天井裏情報
            if (category.IsRoomCategory)
            {
                for (int i = 0; i < category.Count; i++)
                {
                    AggregateZone newZone = sourceZone.Clone();
                    string text = "(天井裏)";
                    newZone.SetZoneValue(category.Name, category[i].Name + text);
                    if ((maxCount - 1) == count)
                    {
                        zones.Add(newZone);
                    }
                    else
                    {
                        GetZoneCategoryData(zoneSetting, zones, newZone, categoryList, count + 1, maxCount);
                    }
                }
            }
        }
    }
}
