/*
 * Keeps the item customizations for one sheet and folder pair and saves them to a file in the
 * PartsSheet format. Load lets the reader run ReadOld, then Read takes the IDs, the folder's
 * property definitions and a counted list of items. Each item is registered through Add, which
 * keys it by ItemID and makes this folder its Parent. Save writes the same keys through Write,
 * then calls WriteOld.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace ValleLia.Databases
{
    /// <summary>
    /// パーツフォルダの情報
    /// </summary>
    public class PartsFolderCustom
    {
        /// <summary>
        /// 部材
        /// </summary>
        private Dictionary<string, PartsItemCustom> customs;

        /// <summary>
        /// シートID
        /// </summary>
        public string SheetID;

        /// <summary>
        /// フォルダID
        /// </summary>
        public string FolderID;

        /// <summary>
        /// 属性定義
        /// </summary>
        public PartsDatas PropertyDatas;

        /// <summary>
        /// キーを求める
        /// </summary>
        public string Key
        {
            get
            {
                //キー情報
                string folderID = FolderID;
                // Example: SheetID "S1" and FolderID "F2" give "S1_F2"; a null part joins as an
                // empty string.
                string key = SheetID + "_" + folderID;
                return key;
            }
        }

        public PartsFolderCustom()
        {
            customs = new Dictionary<string, PartsItemCustom>();
            PropertyDatas = new PartsDatas();
        }

        /// <summary>
        /// 読込む
        /// </summary>
        /// <param name="reader"></param>
        public void Read(PartsSheetReader reader, string key)
        {
            // SheetID, FolderID and Count are read under fixed names without the key prefix; only
            // the property block and the items use it.
            reader.ReadString("SheetID", ref this.SheetID);
            reader.ReadString("FolderID", ref this.FolderID);

            //属性定義
            this.PropertyDatas.Read(reader, key + "Property.");

            //部材使用を調べる
            int count = 0;
            reader.ReadInt32("Count", ref count);
            for (int index = 0; index < count; ++index)
            {
                PartsItemCustom custom = new PartsItemCustom();
                // With an empty key the first item's entries sit under "0.", such as "0.ItemID",
                // which matches what Write produces for position 0.
                custom.Read(reader, key + index + ".");
                // An item whose ItemID repeats an earlier one replaces it, so Count() can end up
                // lower than the stored Count.
                this.Add(custom);
            }
        }

        /// <summary>
        /// 書込む
        /// </summary>
        /// <param name="writer"></param>
        public void Write(PartsSheetWriter writer, string key)
        {
            writer.WriteString("SheetID", SheetID);
            writer.WriteString("FolderID", FolderID);

            //属性定義
            PropertyDatas.Write(writer, key + "Property.");

            //部材使用を調べる
            int index = 0;
            // Item positions follow dictionary enumeration and run from 0 to Count-1 with no gaps,
            // which is the range Read's loop expects.
            writer.WriteInt32("Count", customs.Count);
            foreach (string itemID in customs.Keys)
            {
                PartsItemCustom custom = customs[itemID];
                custom.Write(writer, key + index + ".");
                ++index;
            }
        }
        /// <summary>
        /// ファイルから読込む
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool Load(string fileName)
        {
            // A missing file returns false and leaves this object unchanged.
            if (!File.Exists(fileName))
                return false;
            //ファイルを開く
            FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            Databases.PartsSheetReader reader = new Databases.PartsSheetReader(file);
            // ReadOld runs before any named read, just as Save calls WriteOld only after every
            // value has been written.
            reader.ReadOld();
            this.Read(reader, "");
            file.Close();
            file.Dispose();
            return true;
        }

        /// <summary>
        /// ファイルに書込む
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool Save(string fileName)
        {
            //ファイルを開く
            FileStream file = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            PartsSheetWriter writer = new PartsSheetWriter(file);
            this.Write(writer, "");
            writer.WriteOld();
            file.Close();
            file.Dispose();
            return true;
        }

        /// <summary>
        /// 部材カスタム数を求める
        /// </summary>
        /// <returns></returns>
        public int Count()
        {
            return customs.Count;
        }

        /// <summary>
        /// 部材カスタムを追加する
        /// </summary>
        /// <param name="custom"></param>
        public void Add(PartsItemCustom custom)
        {
            // Parent is set here and not in PartsItemCustom.Read, so an item learns its folder
            // only through Add; a null ItemID makes the dictionary throw.
            custom.Parent = this;
            customs[custom.ItemID] = custom;
        }

        /// <summary>
        /// 部材カスタムを削除する
        /// </summary>
        /// <param name="itemID"></param>
        public void RemoveAt(string itemID)
        {
            // An ID that is not present is ignored.
            customs.Remove(itemID);
        }

        /// <summary>
        /// 部材カスタムを求める
        /// </summary>
        /// <param name="itemID"></param>
        /// <returns></returns>
        public PartsItemCustom GetPartsItemCustom(string itemID)
        {
            PartsItemCustom custom = null;
            // TryGetValue leaves custom null when the ID is absent, so callers get null instead of
            // an exception.
            customs.TryGetValue(itemID, out custom);
            return custom;
        }
        public virtual IEnumerator GetEnumerator()
        {
            return customs.Values.GetEnumerator();
        }

    }
}
