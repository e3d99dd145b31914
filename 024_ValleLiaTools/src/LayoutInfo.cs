/*
 * Describes paper layouts and their display order. LayoutInfo holds a layout's name, size and
 * viewport names. It is read back either by binary deserialization (Create, which LayoutInfos.Load
 * calls for each "*.dat" file in a folder) or from a stream that begins with a fixed identifier
 * string (Load/Save). Image and FileName are not serialized; FileName is set from the path after
 * loading. LayoutOrder keeps a list of unique layout names stored as "Layout" elements in an XML
 * file and, as an IComparer, sorts LayoutInfo objects by their position in that list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;

using System.Reflection;

namespace ValleLia.Tools
{
    [Serializable]
    public class LayoutInfo : IComparable
    {
        public string Name;               // ﾚｲｱｳﾄ名
        public SizeF Size;                // ｻｲｽﾞ
        public string ViewportNames;      // ﾋﾞｭｰﾎﾟｰﾄ名
        [NonSerialized]
        public Image Image;               // イメージ画像
        [NonSerialized]
        public string FileName;           // ﾌｧｲﾙ名

        /// <summary>
        /// Resolves only LayoutInfo and SizeF by full type name, ignoring the assembly name, and
        /// throws SerializationException for any other type named in the stream.
        /// </summary>
        private sealed class LayoutInfoBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(LayoutInfo).FullName) return typeof(LayoutInfo);
                if (typeName == typeof(SizeF).FullName) return typeof(SizeF);
                throw new SerializationException(typeName);
            }
        }

        /// <summary>
        /// Orders by Name using string.CompareTo, which is culture-sensitive. A null argument sorts
        /// before this instance, and an object of another type throws InvalidCastException at the
        /// cast.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            LayoutInfo l = (LayoutInfo)obj;
            if (l == null)
                return 1;

            int ret = Name.CompareTo(l.Name);
            return ret;
        }

        /// <summary>
        /// Any failure while opening or deserializing is caught and yields null. FileName is
        /// NonSerialized, so it is filled in from the path only after a successful read.
        /// </summary>
        public static LayoutInfo Create(string filename)
        {
            LayoutInfo layoutInfo = null;

            try
            {
                FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                // フォーマッタ(復元クラス)の作成
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new LayoutInfoBinder();
                // レイアウトの復元
                layoutInfo = (LayoutInfo)formatter.Deserialize(fileStream);
                // ストリームを破棄
                fileStream.Close();
            }

            catch (System.Exception)
            {
            }

            // ﾌｧｲﾙ名を設定
            if (layoutInfo != null)
            {
                layoutInfo.FileName = filename;
            }

            return layoutInfo;
        }

        /// <summary>
        /// Image is cloned so the copy gets its own image object; the other fields are assigned
        /// directly.
        /// </summary>
        public LayoutInfo Clone()
        {
            LayoutInfo newObject = new LayoutInfo();
            newObject.Name = Name;                   // ﾚｲｱｳﾄ名
            newObject.Size = Size;                   // ｻｲｽﾞ
            newObject.ViewportNames = ViewportNames; // ﾋﾞｭｰﾎﾟｰﾄ名
            newObject.Image = Image?.Clone() as Image; // イメージ画像
            newObject.FileName = FileName;      // ﾌｧｲﾙ名
            return newObject;
        }

        /// <summary>
        /// Reads the fields only when the first string equals the identifier that Save writes;
        /// otherwise it returns false and leaves the fields unchanged. A read error after the
        /// identifier returns false, with any fields read so far already assigned.
        /// </summary>
        public bool Load(Stream stream)
        {
            bool ret = false;

            try
            {
                BinaryReader reader = new BinaryReader(stream);
                string id = reader.ReadString();

                if (id == "RebroLayout Ver1.0")
                {
                    Name = reader.ReadString();
                    Size.Width = reader.ReadSingle();
                    Size.Height = reader.ReadSingle();
                    ViewportNames = reader.ReadString();
                    ret = true;
                }

            }
            catch (System.Exception)
            {
            }

            return ret;
        }

        /// <summary>
        /// Load(Stream) catches its own errors, so FileName is set once the file opens even if the
        /// result is false. Failure to open the file leaves FileName unchanged and returns false.
        /// </summary>
        public bool Load(string filename)
        {
            FileStream fileStream;
            bool ret = false;

            try
            {
                fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                ret = Load(fileStream);
                FileName = filename;
                fileStream.Close();
            }
            catch (System.Exception)
            {
            }

            return ret;
        }

        /// <summary>
        /// Writes the identifier, then the fields in the order Load reads them: Name, Width,
        /// Height, ViewportNames. A null Name or ViewportNames makes BinaryWriter.Write throw, and
        /// the method then returns false.
        /// </summary>
        public bool Save(Stream stream)
        {
            BinaryWriter writer;
            bool ret = false;

            try
            {
                writer = new BinaryWriter(stream);
                String id = "RebroLayout Ver1.0";
                writer.Write(id);
                writer.Write(Name);
                writer.Write(Size.Width);
                writer.Write(Size.Height);
                writer.Write(ViewportNames);
                ret = true;

            }
            catch (System.Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// FileMode.Create replaces an existing file.
        /// </summary>
        public bool Save(string filename)
        {
            FileStream fileStream;
            bool ret = false;

            try
            {
                fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
                ret = Save(fileStream);
                fileStream.Close();
            }
            catch (System.Exception)
            {
            }
            return ret;
        }
    }

    /// <summary>
    /// List of LayoutInfo with name lookups that return the first match in list order.
    /// </summary>
    [DefaultMember("Item")]
    public class LayoutInfos : List<LayoutInfo>
    {
        /// <summary>
        ///  指定された名前をもつレイアウトを返します
        /// </summary>
        public LayoutInfo FindByName(string name)
        {
            foreach (LayoutInfo info in this)
            {
                if (info.Name == name)
                    return info;
            }
            return null;
        }

        /// <summary>
        ///	指定された名前のレイアウトをもつかを返します
        /// </summary>
        /// <returns></returns>
        public bool ContainsName(string name)
        {
            foreach (LayoutInfo info in this)
            {
                if (info.Name == name)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Appends to the list without clearing it first. Every "*.dat" file in the folder that
        /// Create can deserialize is added; files that fail are skipped, and a missing folder adds
        /// nothing.
        /// </summary>
        public void Load(String folderName)
        {
            if (System.IO.Directory.Exists(folderName) == false)
            {
                return;
            }

            string[] files = System.IO.Directory.GetFiles(folderName, "*.dat");

            for (int fileIndex = 0; fileIndex < files.Length; ++fileIndex)
            {
                LayoutInfo layoutInfo = LayoutInfo.Create(files[fileIndex]);
                if (layoutInfo != null)
                {
                    Add(layoutInfo);
                }
            }
        }

        /// <summary>
        /// Copies element by element through LayoutInfo.Clone.
        /// </summary>
        public LayoutInfos Clone()
        {
            LayoutInfos newObject = new LayoutInfos();
            foreach (LayoutInfo info in this)
            {
                newObject.Add(info.Clone());
            }
            return newObject;
        }
    }


    /// <summary>
    /// Names in the order layouts should appear. As an IComparer it sorts listed layouts first in
    /// list order and the unlisted ones after them by name.
    /// </summary>
    [Serializable]
    public class LayoutOrder : IComparer<LayoutInfo>
    {
        private List<string> order;

        public LayoutOrder()
        {
            order = new List<string>();
        }


        public int Count
        {
            get { return order.Count; }
        }

        /// <summary>
        /// Rejects null, empty and already present names, so the list holds unique non-empty names.
        /// </summary>
        private bool CanAdd(string layoutName)
        {
            if (string.IsNullOrEmpty(layoutName)) return false;
            if (order.Contains(layoutName)) return false;
            return true;
        }

        /// <summary>
        /// Null sorts before any LayoutInfo. Equal indices, meaning the same listed name or both
        /// unlisted (-1), fall back to name order. For example, with order [B, A]: A (1) vs B (0)
        /// returns 1, so B comes first; C (-1) vs A (1) returns 1, so the unlisted C comes after A.
        /// </summary>
        public virtual int Compare(LayoutInfo x, LayoutInfo y)
        {
            if (x == null)
            {
                if (y == null)
                    return 0;
                else
                    return -1;
            }
            if (y == null) return 1;

            int xIndex = order.IndexOf(x.Name);
            int yIndex = order.IndexOf(y.Name);

            if (xIndex == yIndex)
                return x.Name.CompareTo(y.Name);
            if (xIndex == -1) 
                return 1;
            if (yIndex == -1) 
                return -1;
            return xIndex.CompareTo(yIndex);
        }


        /// <summary>
        /// Appends the other order's names through Add, so duplicates are dropped.
        /// </summary>
        public void Add(LayoutOrder layoutOrder)
        {
            if (layoutOrder != null && layoutOrder.Count != 0)
            {
                foreach (string layoutName in layoutOrder.order)
                    Add(layoutName);
            }
        }

        public void Add(string layoutName)
        {
            if (CanAdd(layoutName))
                order.Add(layoutName);
        }

        public void Clear()
        {
            order.Clear();
        }
        

        /// <summary>
        /// Clears the list first, so a failed load leaves the order empty. Each child element named
        /// "Layout" contributes its text through Add; other nodes are ignored.
        /// </summary>
        public bool Load(string filename)
        {
            order.Clear();
            XmlDocument doc = Xml.OpenXmlDocument(filename);
            if (doc == null)
                return false;

            XmlElement rootElem = doc.DocumentElement;

            if (rootElem == null)
            {
                (doc as IDisposable)?.Dispose();
                return false;
            }

            foreach (XmlNode node in rootElem.ChildNodes)
            {
                XmlElement layoutElem = node as XmlElement;
                if (layoutElem != null && layoutElem.Name == "Layout")
                {
                    Add(layoutElem.InnerText);
                }
            }
            (doc as IDisposable)?.Dispose();
            return true;
        }
        
        /// <summary>
        /// Writes one "Layout" element per name, in list order, under the root element and in the
        /// root's namespace. Returns false if the document or its root cannot be obtained, or if
        /// the save throws.
        /// </summary>
        public bool Save(string filename)
        {
            XmlDocument doc = Xml.CreateXmlDocument();
            if (doc == null)
                return false;

            XmlElement root = doc.DocumentElement;

            if (root == null)
            {
                (doc as IDisposable)?.Dispose();
                return false;
            }
            foreach (string layoutName in order)
            {
                XmlElement elem = doc.CreateElement("Layout", root.NamespaceURI);
                if (elem != null)
                {
                    root.AppendChild(elem);
                    elem.InnerText = layoutName;
                }
            }

            try
            {
                doc.Save(filename);
            }
            catch (Exception)
            {
                (doc as IDisposable)?.Dispose();
                return false;
            }
            (doc as IDisposable)?.Dispose();
            return true;
        }
    }
}
