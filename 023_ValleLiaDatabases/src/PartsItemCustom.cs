/*
 * Describes one item's customization inside a folder: its ID, the ID it came from, its name, and
 * two PartsDatas blocks for property definitions and parametric values. Read and Write use the
 * same key layout under a caller prefix. Parent is not stored; it is set when the folder adds the
 * item.
 */
using ValleLia.Tools;
using System.Data.OleDb;
using System.Windows.Forms;

namespace ValleLia.Databases
{
    /// <summary>
    /// 部材属性
    /// </summary>
    public class PartsItemCustom
    {
        /// <summary>
        /// 親フォルダ
        /// </summary>
        public PartsFolderCustom Parent;

        /// <summary>
        /// 部材ID
        /// </summary>
        public string ItemID;

        /// <summary>
        /// 部材ID(元)
        /// </summary>
        public string ItemIDOriginal;

        /// <summary>
        /// 部材名
        /// </summary>
        public string ItemName;

        /// <summary>
        /// 属性定義
        /// </summary>
        public PartsDatas PropertyDatas;

        /// <summary>
        /// パラメトリック値
        /// </summary>
        public PartsDatas ParametricValues;

        /// <summary>
        /// 初期化
        /// </summary>
        public PartsItemCustom()
        {
            // Both blocks exist from construction, so Read can fill them and Write can write them
            // even when no data was ever set.
            PropertyDatas = new PartsDatas();
            ParametricValues = new PartsDatas();
        }

        /// <summary>
        /// データを読込む
        /// </summary>
        /// <param name="reader"></param>
        public void Read(DictionaryReader reader, string key)
        {
            // Nested prefixes keep the blocks apart: with key "0." they sit under "0.Property."
            // and "0.Parametric.".
            reader.ReadString(key + "ItemID", ref ItemID);
            reader.ReadString(key + "ItemIDOriginal", ref ItemIDOriginal);
            reader.ReadString(key + "ItemName", ref ItemName);

            //属性定義
            PropertyDatas.Read(reader, key + "Property.");

            //パラメトリック
            ParametricValues.Read(reader, key + "Parametric.");
        }

        /// <summary>
        /// データを書込む
        /// </summary>
        /// <param name="writer"></param>
        public void Write(DictionaryWriter writer, string key)
        {
            string itemName = ItemName;
            string itemIDOriginal = ItemIDOriginal;
            string itemID = ItemID;

            // Key names here must match Read exactly, or files already saved will no longer read
            // back.
            writer.WriteString(key + "ItemID", itemID);
            writer.WriteString(key + "ItemIDOriginal", itemIDOriginal);
            writer.WriteString(key + "ItemName", itemName);

            //属性定義
            PropertyDatas.Write(writer, key + "Property.");

            //パラメトリック
            ParametricValues.Write(writer, key + "Parametric.");
        }
    }
}
