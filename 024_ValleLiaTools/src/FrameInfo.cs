/*
 * Reads and writes the header of a frame file with BinaryReader and BinaryWriter: a fixed version
 * string, the frame name, the paper name, then a count followed by that many ID, title and text
 * triples. Neither Load(Stream) nor Save closes the stream, so the caller can carry on to the
 * frame entities that follow. Load(string) opens the file, reads only the header and records the
 * file name. Clone gives a copy whose text list and entries are separate from the original.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ValleLia.Tools
{
    /// <summary>
    /// 図枠ファイル（Frames\frameN.dat）の見出し：図枠名、用紙名、置き換えできる文字の一覧。
    /// ファイルではこの見出しの後に図枠の要素が続く（LayoutInfo と同じ作り）。
    /// </summary>
    public class FrameInfo
    {
        /// <summary>置き換えできる文字</summary>
        public class TextInfo
        {
            public uint ID;          // 文字の要素ID
            public string Title;     // 項目名
            public string Text;      // 文字列

            public TextInfo Clone()
            {
                // MemberwiseClone is enough here because ID is a value type and the two strings
                // are immutable.
                return (TextInfo)MemberwiseClone();
            }
        }

        public string Name;                 // 図枠名
        public string PaperName;            // 用紙名
        public List<TextInfo> TextInfos = new List<TextInfo>();
        public string FileName;             // ファイル名

        public FrameInfo Clone()
        {
            FrameInfo newObject = new FrameInfo();
            newObject.Name = Name;
            newObject.PaperName = PaperName;
            newObject.FileName = FileName;
            foreach (TextInfo textInfo in TextInfos)
            {
                newObject.TextInfos.Add(textInfo.Clone());
            }
            return newObject;
        }

        /// <summary>見出しを読む（見出しが違えば false）</summary>
        public bool Load(Stream stream)
        {
            try
            {
                BinaryReader reader = new BinaryReader(stream);
                // A different first string means a different format, so false is returned before
                // any field is changed.
                if (reader.ReadString() != "RebroFrame Ver1.0")
                {
                    return false;
                }
                Name = reader.ReadString();
                PaperName = reader.ReadString();
                int count = reader.ReadInt32();
                // The list is replaced rather than appended to, so loading twice does not
                // duplicate entries. If reading fails part way, the fields read up to that point
                // stay changed.
                TextInfos = new List<TextInfo>();
                for (int index = 0; index < count; index++)
                {
                    TextInfo textInfo = new TextInfo();
                    textInfo.ID = reader.ReadUInt32();
                    textInfo.Title = reader.ReadString();
                    textInfo.Text = reader.ReadString();
                    TextInfos.Add(textInfo);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool Load(string filename)
        {
            bool ret = false;
            try
            {
                using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    ret = Load(fileStream);
                }
                // FileName is set whenever the file opened and Load returned without throwing,
                // even when the header did not match.
                FileName = filename;
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>見出しを書く（ストリームは閉じない）</summary>
        public bool Save(Stream stream)
        {
            try
            {
                BinaryWriter writer = new BinaryWriter(stream);
                writer.Write("RebroFrame Ver1.0");
                // Null names are written as empty strings, so loading them back yields empty
                // strings rather than null.
                writer.Write(Name ?? string.Empty);
                writer.Write(PaperName ?? string.Empty);
                writer.Write(TextInfos.Count);
                foreach (TextInfo textInfo in TextInfos)
                {
                    writer.Write(textInfo.ID);
                    writer.Write(textInfo.Title ?? string.Empty);
                    writer.Write(textInfo.Text ?? string.Empty);
                }
                writer.Flush();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
