/*
 * Reduced port record holding only a number and a position. SetData fills it from the same layered
 * property data as PartsChainedItem, but under a different position key. Clone and Copy duplicate
 * both fields, and Read and Write store them under key + "No" and key + "Point".
 */
using ValleLia.Math;
using ValleLia.Tools;
using System;

namespace ValleLia.Databases
{
    [Serializable()]
    public class SinglePartsChainedItem
    {
        public int No;
        public Point Point;
        public SinglePartsChainedItem()
        {
        }

        /// <summary>
        /// Same lookup as in PartsChainedItem: the character at index no of nos goes between key1
        /// and key2, so no must be 0 to 20. A missing numbered key falls back to the plain key and
        /// sets existData to false.
        /// </summary>
        string GetData(PartsDatas datas, string key1, int no, string key2, ref bool existData)
        {
            string nos = "0①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳";
            if (datas.Contains(key1 + nos[no] + key2))
            {
                existData = true;
                return datas.GetValue(key1 + nos[no] + key2);
            }
            existData = false;
            return datas.GetValue(key1 + key2);
        }

        /// <summary>
        /// Returns true only when the numbered position key exists; otherwise Point still comes
        /// from the plain key's value. Sources are added in order: folder data, then a parametric
        /// base item unless it is "NONE" or the item itself, then the item's own data.
        /// </summary>
        public Boolean SetData(int no, PartsItem partsItem)
        {
            PartsDatas datas = new PartsDatas();
            datas.SetDatas(partsItem.ParentFolder.PropertyDatasReferrer);
            if (partsItem.IsParametric)
            {
                //親図形のデータを取得（タイプ選択、親専用には使用しない）
                string name = "基本図形";
                string value = partsItem.ParentFolder.ParametricDatas.GetValue(name);
                if (value != "NONE" && value != partsItem.ItemID)
                {
                    PartsItem baseItem = partsItem.ParentFolder.GetPartsItem(value);
                    if (baseItem != null)
                    {
                        datas.SetDatas(baseItem.PropertyDatasReferrer);
                    }
                }
            }
            datas.SetDatas(partsItem.PropertyDatasReferrer);
            bool existData = false;
            this.No = no;
            string key;
            key = "単線接続口座標";
            Point = Point.Parse(GetData(datas, key, no, "", ref existData));
            return existData;
        }
        public SinglePartsChainedItem Clone()
        {
            SinglePartsChainedItem result = new SinglePartsChainedItem();
            result.Copy(this);
            return result;
        }
        public void Copy(SinglePartsChainedItem @base)
        {
            No = @base.No;
            Point = @base.Point;
        }
        public void Read(DictionaryReader reader, string key)
        {
            reader.ReadInt32(key + "No", ref No);
            reader.ReadPoint(key + "Point", ref Point);
        }

        public void Write(DictionaryWriter writer, string key)
        {
            writer.WriteInt32(key + "No", No);
            writer.WritePoint(key + "Point", Point);
        }
    }
}
