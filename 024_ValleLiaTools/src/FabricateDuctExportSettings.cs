/*
 * Holds the filter settings of the duct export and moves them to and from a SettingsProvider under
 * dotted keys. OutputFilterSettings keeps an ordered list of named Item filters. Its Load reads
 * KEY.Count and then fills one Item each from KEY.0, KEY.1 and so on. Its Save clears the key
 * prefix and then writes the count and every item back. Each Item seeds its flags with values that
 * depend on the export mode and on the entity type list it is given, so one key should be loaded
 * and saved with the same list. OutputOrderSettings and OutputSteelMaterialSettings only hold
 * fields; nothing here loads or saves them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Tools
{
    /// <summary>
    /// Serves only as a container for the nested settings types and holds no state of its own.
    /// </summary>
    public class FabricateDuctExportSettings
    {
        //＜エクスポート方法＞
        public enum ExportModes
        {
            /// <summary>
            /// LinkFile through FlangeList take the values 0 to 3 in declaration order, and Drain
            /// is pinned to 4 right after them.
            /// </summary>
            LinkFile,   //リンクファイル出力
            Chart,      //単位図出力
            StraightList,   //直管リスト出力
            FlangeList,     //フランジリスト出力
            // 呼び出し側が使う項目
            Drain = 4,
            // The export dialog's names for the four modes above, which the commands pass by name
            FabricateDuctChart = Chart,
            /// <summary>
            /// Each alias has the same numeric value as its target, so the two compare equal. A
            /// switch cannot list both names, and formatting such a value as text may give either
            /// name.
            /// </summary>
            FabricateDuctFlangeList = FlangeList,
            FabricateDuctStraightList = StraightList,
            FabricationPipingCamLink = LinkFile,
            /// <summary>
            /// The values 5 to 8 have no name, and FPC onward are fixed explicitly at 9 to 16.
            /// </summary>
            FPC = 9,
            OneSideList = 10,
            Parameter = 11,
            Parts = 12,
            Pipe = 13,
            イメージ = 14,
            フランジ管理表 = 15,
            板金加工 = 16,
        }


        /// <summary>
        /// Ordered list of Item filters for one export mode that can be looked up by name and is
        /// stored as one block under a single settings key.
        /// </summary>
        public class OutputFilterSettings
        {
            /// <summary>
            /// One named filter: which duct kinds and thickness classes to output, and which part
            /// entity types to include.
            /// </summary>
            public class Item
            {
                //[フィルタ名]
                public string Name;
                //[リンクファイル]
                public bool OutputDuctMaxLengthNotHaveOpening;
                //全長丸のみを出力する
                public bool OutputDuctMaxLengthHaveOpening;
                //全長丸以外を出力する
                public bool OutputDuctNotMaxLengthNotHaveOpening;
                //短管を出力する
                public bool OutputDuctNotMaxLengthHaveOpening;
                //板厚々を出力する
                public bool OutputDuctThicknessNormal;
                //t1.6を出力する
                public bool OutputDuctT16;

                //[形鋼][チャンバー][ダクト名][分野別]
                //形鋼、チャンバー、ダクト名、分野別の種類（IntelliCAD上の形状を示すもの）
                public StringCollection OutputPartsTargetEntities;

                //[パーツ][短管も出力する]
                public bool OutputShortPipe;
                //[パーツ][板厚に[厚物]を付ける]
                public bool OutputPartsThicknessNormal;
                //[パーツ][t1.6はそのまま出力する　　板厚に[相手が厚い]を付ける]
                public bool OutputPartsT16;


                //コンストラクタ

                public Item()
                {
                    // A new Item starts with an empty name and a non-null entity collection, so
                    // ToString and Save already work before any Load.
                    this.Name = "";
                    this.OutputPartsTargetEntities = new StringCollection();
                }


                //メソッド

                public void Load(SettingsProvider settingsProvider, string key, ExportModes exportMode, List<string> entityTypeList)
                {
                    //[フィルタ名]
                    System.String textValue = "";
                    // Every field is read from KEY plus its field name, so with KEY "Filter.0" the
                    // name comes from "Filter.0.Name".
                    settingsProvider.GetValue(key + ".Name", ref textValue);
                    this.Name = textValue;

                    // The value passed by ref depends on the mode: in Chart mode this flag starts
                    // false, and in every other mode it starts true.
                    System.Boolean checkedValue = (exportMode != ExportModes.Chart);
                    settingsProvider.GetValue(key + ".OutputDuctMaxLengthNotHaveOpening", ref checkedValue);
                    this.OutputDuctMaxLengthNotHaveOpening = checkedValue;

                    // In StraightList mode these three flags start false, and in every other mode
                    // they start true; FlangeList, for example, seeds all three true.
                    System.Boolean checkedValue2 = (exportMode != ExportModes.StraightList);
                    settingsProvider.GetValue(key + ".OutputDuctMaxLengthHaveOpening", ref checkedValue2);
                    this.OutputDuctMaxLengthHaveOpening = checkedValue2;
                    System.Boolean checkedValue3 = (exportMode != ExportModes.StraightList);
                    settingsProvider.GetValue(key + ".OutputDuctNotMaxLengthNotHaveOpening", ref checkedValue3);
                    this.OutputDuctNotMaxLengthNotHaveOpening = checkedValue3;
                    //短管を出力する
                    System.Boolean checkedValue4 = (exportMode != ExportModes.StraightList);
                    settingsProvider.GetValue(key + ".OutputDuctNotMaxLengthHaveOpening", ref checkedValue4);
                    this.OutputDuctNotMaxLengthHaveOpening = checkedValue4;

                    //板厚々を出力する
                    System.Boolean checkedValue5 = true;
                    settingsProvider.GetValue(key + ".OutputDuctThicknessNormal", ref checkedValue5);
                    this.OutputDuctThicknessNormal = checkedValue5;

                    //t1.6を出力する
                    System.Boolean checkedValue6 = true;
                    settingsProvider.GetValue(key + ".OutputDuctT16", ref checkedValue6);
                    this.OutputDuctT16 = checkedValue6;

                    // The collection is rebuilt from scratch, so entity names from an earlier Load
                    // or Copy do not carry over.
                    this.OutputPartsTargetEntities = new StringCollection();
                    foreach (var entityName in entityTypeList)
                    {
                        // Each entity in the caller's list is its own flag under KEY.EntityName,
                        // seeded true, and only names whose flag ends up true are kept. For the
                        // list [A, B], with A read back false and B true, the result is [B].
                        System.Boolean checkedValue9 = true;
                        settingsProvider.GetValue(key + "." + entityName, ref checkedValue9);
                        if (checkedValue9)
                        {
                            this.OutputPartsTargetEntities.Add(entityName);
                        }
                    }
                    {
                        // The canvas entity is handled outside the list, so it is read and added
                        // even when entityTypeList is empty. If the list also holds that name, it
                        // can be added twice.
                        System.Boolean checkedValue12 = true;
                        settingsProvider.GetValue(key + ".Facility.Canvas.CubeCylinderCanvas", ref checkedValue12);
                        if (checkedValue12)
                        {
                            this.OutputPartsTargetEntities.Add("Facility.Canvas.CubeCylinderCanvas");
                        }
                    }

                    //短管も出力する
                    System.Boolean checkedValue2_ = false;
                    // Unlike the other flags, OutputShortPipe is seeded false.
                    settingsProvider.GetValue(key + ".OutputShortPipe", ref checkedValue2_);
                    this.OutputShortPipe = checkedValue2_;

                    //[厚物]を付ける
                    System.Boolean checkedValue7 = true;
                    settingsProvider.GetValue(key + ".OutputPartsThicknessNormal", ref checkedValue7);
                    this.OutputPartsThicknessNormal = checkedValue7;

                    //t1.6はそのまま出力する
                    System.Boolean checkedValue8 = true;
                    settingsProvider.GetValue(key + ".OutputPartsT16", ref checkedValue8);
                    this.OutputPartsT16 = checkedValue8;
                }

                public void Save(SettingsProvider settingsProvider, string key, ExportModes exportMode, List<string> entityTypeList)
                {
                    //[フィルタ名]
                    var name = this.Name;
                    // Save writes the same keys that Load reads, so one key round-trips an Item;
                    // exportMode plays no part in what is written.
                    settingsProvider.SetValue(key + ".Name", name);

                    var outputDuctMaxLengthNotHaveOpening = this.OutputDuctMaxLengthNotHaveOpening;
                    settingsProvider.SetValue(key + ".OutputDuctMaxLengthNotHaveOpening", outputDuctMaxLengthNotHaveOpening);
                    var outputDuctMaxLengthHaveOpening = this.OutputDuctMaxLengthHaveOpening;
                    settingsProvider.SetValue(key + ".OutputDuctMaxLengthHaveOpening", outputDuctMaxLengthHaveOpening);
                    var outputDuctNotMaxLengthNotHaveOpening = this.OutputDuctNotMaxLengthNotHaveOpening;
                    settingsProvider.SetValue(key + ".OutputDuctNotMaxLengthNotHaveOpening", outputDuctNotMaxLengthNotHaveOpening);
                    var outputDuctNotMaxLengthHaveOpening = this.OutputDuctNotMaxLengthHaveOpening;
                    settingsProvider.SetValue(key + ".OutputDuctNotMaxLengthHaveOpening", outputDuctNotMaxLengthHaveOpening);
                    var outputDuctThicknessNormal = this.OutputDuctThicknessNormal;
                    settingsProvider.SetValue(key + ".OutputDuctThicknessNormal", outputDuctThicknessNormal);
                    var outputDuctT16 = this.OutputDuctT16;
                    settingsProvider.SetValue(key + ".OutputDuctT16", outputDuctT16);

                    // Only the names in entityTypeList, plus the canvas name, are written, each as
                    // true or false. A name that is in OutputPartsTargetEntities but not in the
                    // list is not written, so a later Load with that list will not bring it back.
                    foreach (var entityName in entityTypeList)
                    {
                        var isTarget = this.OutputPartsTargetEntities.Contains(entityName);
                        settingsProvider.SetValue(key + "." + entityName, isTarget);
                    }
                    {
                        var isCanvasTarget = this.OutputPartsTargetEntities.Contains("Facility.Canvas.CubeCylinderCanvas");
                        settingsProvider.SetValue(key + ".Facility.Canvas.CubeCylinderCanvas", isCanvasTarget);
                    }

                    //短管も出力する
                    var outputShortPipe = this.OutputShortPipe;
                    settingsProvider.SetValue(key + ".OutputShortPipe", outputShortPipe);

                    //厚物を付ける
                    var outputPartsThicknessNormal = this.OutputPartsThicknessNormal;
                    settingsProvider.SetValue(key + ".OutputPartsThicknessNormal", outputPartsThicknessNormal);
                    //t1.6はそのまま出力する
                    var outputPartsT16 = this.OutputPartsT16;
                    settingsProvider.SetValue(key + ".OutputPartsT16", outputPartsT16);
                }

                /// <summary>
                /// Overwrites every field of this Item with the values from source; a null source
                /// throws NullReferenceException on the first access.
                /// </summary>
                public void Copy(Item source)
                {
                    //[フィルタ名]
                    this.Name = source.Name;
                    this.OutputDuctMaxLengthNotHaveOpening = source.OutputDuctMaxLengthNotHaveOpening;
                    this.OutputDuctMaxLengthHaveOpening = source.OutputDuctMaxLengthHaveOpening;
                    this.OutputDuctNotMaxLengthNotHaveOpening = source.OutputDuctNotMaxLengthNotHaveOpening;
                    this.OutputDuctNotMaxLengthHaveOpening = source.OutputDuctNotMaxLengthHaveOpening;
                    this.OutputDuctThicknessNormal = source.OutputDuctThicknessNormal;
                    this.OutputDuctT16 = source.OutputDuctT16;

                    // The entity collection is taken from source's Clone() instead of reusing
                    // source's reference.
                    this.OutputPartsTargetEntities = source.OutputPartsTargetEntities.Clone();
                    //短管も出力する
                    this.OutputShortPipe = source.OutputShortPipe;
                    //厚物を付ける
                    this.OutputPartsThicknessNormal = source.OutputPartsThicknessNormal;
                    //t1.6はそのまま出力する
                    this.OutputPartsT16 = source.OutputPartsT16;
                }

                /// <summary>
                /// Creates an empty Item and fills it through Copy, so any field that Copy handles
                /// is carried into the clone as well.
                /// </summary>
                public Item Clone()
                {
                    Item ret = new Item();
                    ret.Copy(this);
                    return ret;
                }

                /// <summary>
                /// Turning an Item into text gives only its filter name, which is empty for a fresh
                /// Item.
                /// </summary>
                public override String ToString()
                {
                    return this.Name;
                }
            }

            /// <summary>
            /// Item order matches the order of KEY.0, KEY.1 and so on in storage. Load swaps in a
            /// new list instead of clearing this one.
            /// </summary>
            private List<Item> itemList;

            public int Count
            {
                get
                {
                    return itemList.Count;
                }
            }
            /// <summary>
            /// IndexerName makes this indexer show up as ItemAt rather than Item to reflection and
            /// to other .NET languages.
            /// </summary>
            [System.Runtime.CompilerServices.IndexerName("ItemAt")]
            public Item this[int index]
            {
                get
                {
                    // An index at or past Count returns null instead of throwing. A negative index
                    // passes this test, and List<T> then throws ArgumentOutOfRangeException.
                    if(index < this.Count)
                    {
                        return itemList[index];
                    }
                    else
                    {
                        return null;
                    }
                }
            }


            public OutputFilterSettings()
            {
                this.itemList = new List<Item>();
            }


            public void Clear()
            {
                this.itemList.Clear();
            }
            public void Add(Item item)
            {
                this.itemList.Add(item);
            }
            /// <summary>
            /// Item does not override Equals, so Remove matches by reference; removing an item that
            /// is not in the list does nothing.
            /// </summary>
            public void Remove(Item item)
            {
                this.itemList.Remove(item);
            }

            /// <summary>
            /// Searches by exact, case-sensitive name from the start of the list. When names
            /// repeat, the first match wins, and -1 means nothing matched.
            /// </summary>
            public int IndexOf(string name)
            {
                for(int i = 0; i < this.itemList.Count; ++i)
                {
                    var item = this.itemList[i];
                    if (item.Name == name)
                    {
                        return i;
                    }
                }
                return -1;
            }

            /// <summary>
            /// Names are returned in list order, including duplicates and empty names.
            /// </summary>
            public List<string> GetUsedNameList()
            {
                //使用フィルタ名称の一覧を得る
                var ret = new List<string>();
                foreach (var item in this.itemList)
                {
                    ret.Add(item.Name);
                }
                return ret;
            }

            public void Load(SettingsProvider settingsProvider, string key, ExportModes exportMode, List<string> entityTypeList)
            {
                // The old list is dropped first. With a stored count of 0, or a count the provider
                // leaves at its seed of 0, the filter list ends up empty.
                this.itemList = new List<Item>();
                int index;
                int defaultValue = 0;
                settingsProvider.GetValue(key + ".Count", ref defaultValue);
                // index always equals i, so the loop steps by one: a count of 3 loads items from
                // KEY.0, KEY.1 and KEY.2.
                for (int i = 0; i < defaultValue; i = index + 1)
                {
                    Item item = new Item();
                    index = i;
                    item.Load(settingsProvider, key + "." + index.ToString(), exportMode, entityTypeList);
                    this.itemList.Add(item);
                }
            }

            public void Save(SettingsProvider settingsProvider, string key, ExportModes exportMode, List<string> entityTypeList)
            {
                // Entries under the key prefix are removed first, so entries of items deleted
                // since the last save, such as KEY.2.* after the count drops from 3 to 2, are not
                // left behind.
                settingsProvider.RemoveStartsWith(key);
                int count = this.itemList.Count;
                // The count is written before the items because Load reads it first to know how
                // many KEY.n sub-keys to visit.
                settingsProvider.SetValue(key + ".Count", count);
                for (int i = 0; i < count; i++)
                {
                    int index = i;
                    this.itemList[i].Save(settingsProvider, key + "." + index.ToString(), exportMode, entityTypeList);
                }
            }

            /// <summary>
            /// Lets foreach walk the filters in list order. The enumerator is non-generic, so
            /// elements arrive as object and need an Item loop variable or a cast.
            /// </summary>
            public virtual System.Collections.IEnumerator GetEnumerator()
            {
                return this.itemList.GetEnumerator();
            }
        }

        /// <summary>
        /// Two flags for the output order that nothing in this file reads, sets or stores.
        /// </summary>
        public class OutputOrderSettings
        {
            //出力順
            public bool OutputSystemOrder;
            public bool OutputNotMaxLengthLater;
        }

        /// <summary>
        /// Four material strings for fittings, one per material; they have no defaults and are not
        /// loaded or saved here.
        /// </summary>
        public class OutputSteelMaterialSettings
        {
            //継手の材質指定の文字列 鉄
            public string SteelMaterial_GalvanizedIron;
            //継手の材質指定の文字列 ステン
            public string SteelMaterial_StainlessSteel;
            //継手の材質指定の文字列 ガリ
            public string SteelMaterial_GalvalumeSteel;
            //継手の材質指定の文字列 塩ビ
            public string SteelMaterial_PVCLiningSteel;
        }
    }
}
