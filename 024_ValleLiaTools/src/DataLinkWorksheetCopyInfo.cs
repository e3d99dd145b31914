/*
 * Names a worksheet to copy, its source and a wide-expand flag, with field-by-field copying and
 * keyed reading and writing through DictionaryReader and DictionaryWriter.
 */
using System;

namespace ValleLia.Tools
{
    [Serializable]
    public class DataLinkWorksheetCopyInfo
    {
        public string SheetName;
        public string SourceName;
        public bool ForWideExpand;

        public void Copy(DataLinkWorksheetCopyInfo source)
        {
            SheetName = source.SheetName;
            SourceName = source.SourceName;
            ForWideExpand = source.ForWideExpand;
        }

        public DataLinkWorksheetCopyInfo Clone()
        {
            DataLinkWorksheetCopyInfo dataLinkWorksheetCopyInfo = new DataLinkWorksheetCopyInfo();
            dataLinkWorksheetCopyInfo.Copy(this);
            return dataLinkWorksheetCopyInfo;
        }

        /// <summary>
        /// The field names are appended straight to key with no separator, so a key of "Copy0."
        /// reads Copy0.SheetName and so on. Each field is reset first, so it holds "", "" or false
        /// if the reader leaves it unchanged.
        /// </summary>
        public void Read(string key, DictionaryReader reader)
        {
            SheetName = "";
            reader.ReadString(key + "SheetName", ref SheetName);
            SourceName = "";
            reader.ReadString(key + "SourceName", ref SourceName);
            ForWideExpand = false;
            reader.ReadBoolean(key + "ForWideExpand", ref ForWideExpand);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Uses the same three key names as Read, so writing and then reading with one key restores
        /// the fields.
        /// </summary>
        public void Write(string key, DictionaryWriter writer)
        {
            string sheetName = SheetName;
            writer.WriteString(key + "SheetName", sheetName);
            string sourceName = SourceName;
            writer.WriteString(key + "SourceName", sourceName);
            bool forWideExpand = ForWideExpand;
            writer.WriteBoolean(key + "ForWideExpand", forWideExpand);
            GC.KeepAlive(this);
        }
    }
}
