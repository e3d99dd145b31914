/*
 * Defines one back-data column setting (type, title, sort number) and a list of them stored in a
 * SettingsProvider under PolyBackDataSettings keys. PolyBackDataSettings.Load reads a count and
 * then each entry's Type, Title and SortOrderNo under an indexed prefix, falling back to a fixed
 * default list when no count is stored, and Save writes the same layout. Sort numbers are ranks
 * where 0 means the column takes no part in sorting; UpdateSortOrderNo keeps non-zero ranks unique
 * by shifting collisions upward, and GetBackDataSortColumnOrder turns the ranked entries into
 * output data indices in rank order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing
{
    public class PolyBackDataSetting
    {
        public enum DataTypes
        {
            None = 0,
            No,     //1
            Key,    //2
            SystemPurpose,  //3
            Purpose,    //4
            Destination,    //5
            Kind,   //6
            Name,   //7
            Code,   //8
            Size,   //9
            Count,  //10
            LengthReal,  //11
            LengthCenter,  //12
            JointBefore,  //13
            JointNext,  //14
        }

        public DataTypes Type;  //データタイプ
        public string Title;   //列名
        /// <summary>
        /// 0 means unranked; non-zero values are ranks that UpdateSortOrderNo keeps unique.
        /// </summary>
        public int SortOrderNo;     //ソート順

        public PolyBackDataSetting(DataTypes type, string title, int sortOrderNo)
        {
            Type = type;
            Title = title;
            SortOrderNo = sortOrderNo;
        }

        public PolyBackDataSetting()
        {
        }

        public string TypeString
        {
            get
            {
                return Type.ToString();
            }
            set
            {
                // Parses the enum member name, the same form the getter produces, so the panel can
                // pass the type through the dialog's ColumnType and back.
                Type = StringConvert.ToEnum<DataTypes>(value);
            }
        }

        //ソート順を表示用
        public string SortOrderNoString
        {
            get
            {
                int n = SortOrderNo;
                // 0 is shown as an empty cell so unranked columns appear blank in the grid.
                if (n == 0) return "";
                return n.ToString();
            }
        }
        //出力データ配列番号を取得する
        public int GetOutputDataIndex()
        {
            // Fixed map from type to a position in the output data array; Key gives -1 and None or
            // any other value -2, and these reach GetBackDataSortColumnOrder as they are if such a
            // setting has a non-zero rank.
            switch (Type)
            {
                case DataTypes.No:
                    return 9;
                case DataTypes.Key:
                    return -1;
                case DataTypes.SystemPurpose:
                    return 0;
                case DataTypes.Purpose:
                    return 1;
                case DataTypes.Destination:
                    return 2;
                case DataTypes.Kind:
                    return 3;
                case DataTypes.Name:
                    return 4;
                case DataTypes.Code:
                    return 5;
                case DataTypes.Size:
                    return 6;
                case DataTypes.Count:
                    return 8;
                case DataTypes.LengthReal:
                    return 7;
                case DataTypes.LengthCenter:
                    return 10;
                case DataTypes.JointBefore:
                    return 11;
                case DataTypes.JointNext:
                    return 12;
                default:
                    return -2;
            }
        }     
        //Load
        public bool Load(SettingsProvider setting, string prefix)
        {
            // A missing or None type marks the entry unusable; returning false makes the list
            // loader skip it, so the loaded list can be shorter than the stored count.
            Type = setting.GetEnum<DataTypes>(prefix + "Type", DataTypes.None);
            if(Type == DataTypes.None)
            {
                return false;
            }
            string typeName = "";
            // A missing title loads as the empty string and a missing sort number as 0, unranked.
            Title = setting.GetString(prefix + "Title", typeName);
            SortOrderNo = setting.GetInt32(prefix + "SortOrderNo", 0);
            return true;
        }
        //Save
        public void Save(SettingsProvider setting, string prefix)
        {
            var type = Type;
            // Uses the same prefix keys Load reads, so a saved entry loads back with equal fields
            // unless its Type is None, which Load drops.
            setting.SetValue<DataTypes>(prefix + "Type", type);
            var title = Title;
            setting[prefix + "Title"] = title;
            var sortOrderNo = SortOrderNo;
            setting.Int32[prefix + "SortOrderNo"] = sortOrderNo;
        }
    }

    public class PolyBackDataSettings : List<PolyBackDataSetting>
    {
        //指定インデックスのソート順を変更し重複があれば再調整する
        public void UpdateSortOrderNo(int index, int newOrderNo)
        {
            // Out-of-range indices and unchanged numbers are ignored; setting 0 just unranks the
            // entry without touching others.
            if (index >= this.Count || index < 0) return;
            if (this[index].SortOrderNo == newOrderNo) return;

            if (newOrderNo == 0)
            {
                this[index].SortOrderNo = 0;
                return;
            }
            int orderNo = newOrderNo;
            PolyBackDataSetting setting = this[index];
            // Cascading shift: the current holder of orderNo is found before the assignment, then
            // takes orderNo+1, and so on until a number is free. Example: A=1, B=2, C=3, D=5;
            // setting D to 2 gives D=2, B=3, C=4 and stops because 4 was unused.
            while (setting != null)
            {
                PolyBackDataSetting setting2 = FindBySortOrderNo(orderNo);
                setting.SortOrderNo = orderNo;
                setting = setting2;
                ++orderNo;
            }
        }
        //ソート順番号まで評価したソートリストを取得する
        public List<PolyBackDataSetting> GetSortedListBySortOrderNo()
        {
            // Sorts a copy so the list's own order, which mirrors the grid rows, stays untouched.
            var settings = new List<PolyBackDataSetting>();
            settings.AddRange(this);
            settings.Sort(CompareSortOrderNo);
            return settings;
        }
        //指定のソート番号に一致するソートを探し出す
        public PolyBackDataSetting FindBySortOrderNo(int orderNo)
        {
            foreach(var setting  in this)
            {
                if (setting.SortOrderNo == orderNo) return setting;
            }
            return null;
        }

        //ソート順設定で保存されているバックデータインデックスのリストを取得する
        public List<int> GetBackDataSortColumnOrder()
        {
            var list = new List<int>();
            foreach (var setting in GetSortedListBySortOrderNo())
            {
                // Unranked entries are skipped and ranked ones taken in ascending rank. Example
                // with the defaults: Key is skipped and SystemPurpose through Count give 0, 1, 2,
                // 3, 4, 5, 6, 7, 8.
                if (setting.SortOrderNo != 0)
                {
                    list.Add(setting.GetOutputDataIndex());
                }
            }
            return list;
        }

        //設定にロードする
        public void Load(SettingsProvider setting)
        {
            Clear();
            // Only a missing count key triggers the defaults; a stored count of 0 loads an empty
            // list.
            if (!setting.ContainsKey("PolyBackDataSettings.Count"))
            {
                SetDefaultSettings();
                return;
            }
            int count = setting.GetInt32("PolyBackDataSettings.Count", 0);
            for (int i = 0; i < count; i++)
            {
                var newSetting = new PolyBackDataSetting();
                if (newSetting.Load(setting, "PolyBackDataSettings." + i + "."))
                {
                    Add(newSetting);
                }
            }
        }

        //設定に保存する
        public void Save(SettingsProvider setting)
        {
            // The count is written first; Load reads entries 0 to Count-1 under the same indexed
            // prefix.
            setting.Int32["PolyBackDataSettings.Count"] = Count;
            for (int i = 0; i < Count; i++)
            {
                this[i].Save(setting, "PolyBackDataSettings." + i + ".");
            }
        }
        public static int CompareSortOrderNo(PolyBackDataSetting setting1, PolyBackDataSetting setting2)
        {
            // Ascending by SortOrderNo, so unranked entries with 0 come first.
            return (setting1.SortOrderNo).CompareTo(setting2.SortOrderNo);
        }
        public void SetDefaultSettings()
        {
            Clear();
            // Key starts unranked (0); the other nine get ranks 1 to 9 in the listed order.
            Add(new PolyBackDataSetting(PolyBackDataSetting.DataTypes.Key, "キー", 0));
            Add(new PolyBackDataSetting(PolyBackDataSetting.DataTypes.SystemPurpose, "システム用途", 1));
            Add(new PolyBackDataSetting(PolyBackDataSetting.DataTypes.Purpose, "用途", 2));
            Add(new PolyBackDataSetting(PolyBackDataSetting.DataTypes.Destination, "行き先", 3));
            Add(new PolyBackDataSetting(PolyBackDataSetting.DataTypes.Kind, "種類", 4));
            Add(new PolyBackDataSetting(PolyBackDataSetting.DataTypes.Name, "名称", 5));
            Add(new PolyBackDataSetting(PolyBackDataSetting.DataTypes.Code, "略号", 6));
            Add(new PolyBackDataSetting(PolyBackDataSetting.DataTypes.Size, "サイズ", 7));
            Add(new PolyBackDataSetting(PolyBackDataSetting.DataTypes.LengthReal, "長さ", 8));
            Add(new PolyBackDataSetting(PolyBackDataSetting.DataTypes.Count, "個数", 9));
        }
    }
}
