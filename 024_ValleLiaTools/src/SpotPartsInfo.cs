/*
 * Models a tree of folders holding parts items, saved as nested SpotPartsFolder and SpotPartsItem
 * XML elements. Each folder keeps its subfolders in a private list, reached through Count, the
 * indexer and the enumerator, and keeps its items in ItemList. Every add, insert or load sets the
 * child's ParentFolder back-reference. AssemblyPath, RootFolderID and Delete walk upward through
 * those links: an item's assembly file path comes from the nearest folder, itself or above, that
 * has ParentItems set, and deleting a node removes files below it and then unlinks it from its
 * parent. Lookups and ID collection search the tree depth first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ValleLia.Tools
{
    /// <summary>
    /// A leaf entry identified by ID. AssemblyPath and Delete only reach a folder once ParentFolder
    /// has been set by AddItem, InsertItem or SpotPartsFolder.Load.
    /// </summary>
    [Serializable()]
    public class SpotPartsItem
    {
        public string ID;
        public string Name;
        public string LastUpdate;

        public SpotPartsFolder ParentFolder;

        /// <summary>
        /// Starts with a fresh ID and the current local time in yyyy/MM/dd HH:mm:ss form.
        /// SpotPartsFolder.Load overwrites both values with the XML attributes.
        /// </summary>
        public SpotPartsItem()
        {
            ID = Math.GUID.NewID;
            LastUpdate = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
        }

        /// <summary>
        /// アセンブリファイル名
        /// </summary>
        public string AssemblyPath
        {
            get
            {
                // Stays empty when there is no parent folder or the folder resolves no path, so a
                // file name is never added to an empty base. Example: a folder path P and ID x
                // give P\x.PartsAssembly.
                string path = "";
                SpotPartsFolder folder = ParentFolder;
                if (folder != null)
                {
                    path = folder.AssemblyPath;
                    if (!string.IsNullOrEmpty(path))
                    {
                        path += "\\" + ID + ".PartsAssembly";
                    }
                }
                return (path);
            }
        }

        public void Load(XmlNodeList nodes)
        {
        }

        public void Save(XmlDocument doc, XmlElement xmlElement)
        {

            // Writes only the three attributes onto an element that the caller created and
            // appends. The parent folder's Save supplies the element name.
            xmlElement.SetAttribute("ID", ID);
            xmlElement.SetAttribute("Name", Name);
            xmlElement.SetAttribute("LastUpdate", LastUpdate);

        }

        public void Delete()
        {
            // With no resolved path the value is empty, File.Exists returns false and no delete is
            // tried. A failing delete is ignored, and the item is still unlinked from its folder
            // below.
            string pth = AssemblyPath;
            if (File.Exists(pth))
            {
                try
                {
                    File.Delete(pth);
                }
                catch (Exception)
                {
                }
            }
            SpotPartsFolder folder = ParentFolder;
            if (folder != null)
            {
                folder.RemoveItem(this);
            }
        }

    }

    [Serializable()]
    public class SpotPartsFolder
    {
        /// <summary>
        /// Subfolders only. A foreach over a folder walks this list, not ItemList.
        /// </summary>
        private List<SpotPartsFolder> folders;

        /// <summary>
        /// When set, it takes precedence over ParentFolder in AssemblyPath, and Delete unlinks from
        /// it too.
        /// </summary>
        public SpotPartsItems ParentItems;
        public SpotPartsFolder ParentFolder;
        public string FolderID;
        public string FolderName;

        public List<SpotPartsItem> ItemList;

        public SpotPartsFolder()
        {
            FolderID = Math.GUID.NewID;
            folders = new List<SpotPartsFolder>();
            ItemList = new List<SpotPartsItem>();
        }

        public string RootFolderID
        {
            get
            {
                // Climbs ParentFolder links only and returns the topmost folder's ID. A folder
                // with no parent is its own root.
                SpotPartsFolder folder = ParentFolder;
                if (folder != null)
                {
                    return (folder.RootFolderID);
                }
                return (FolderID);
            }
        }

        /// <summary>
        /// アセンブリフォルダ名
        /// </summary>
        public string AssemblyPath
        {
            get
            {
                // Resolution order is this folder's ParentItems, then the parent folder's path
                // found recursively, and otherwise an empty string.
                SpotPartsItems items = ParentItems;
                if (items != null)
                {
                    return (items.AssemblyPath);
                }
                SpotPartsFolder folder = ParentFolder;
                if (folder != null)
                {
                    return (folder.AssemblyPath);
                }
                return ("");
            }
        }

        public int Count { get { return (folders.Count); } }

        public SpotPartsFolder this[int index] { get { return (folders[index]); } }

        public void Load(XmlNodeList nodes)
        {
            foreach (XmlNode xmlNode in nodes)
            {
                // Skips non-element nodes such as whitespace or comments, and ignores elements
                // with other names.
                XmlElement xmlElement = xmlNode as XmlElement;
                if (xmlElement == null) continue;
                if (xmlElement.Name == "SpotPartsFolder")
                {
                    // The ID from the constructor is replaced by the ID attribute, which is an
                    // empty string if absent. Children are loaded recursively before the folder is
                    // attached.
                    SpotPartsFolder folder = new SpotPartsFolder();
                    folder.ParentFolder = this;
                    folder.FolderID = xmlElement.GetAttribute("ID");
                    folder.FolderName = xmlElement.GetAttribute("Name");
                    folder.Load(xmlElement.ChildNodes);
                    AddFolder(folder);
                }
                if (xmlElement.Name == "SpotPartsItem")
                {
                    SpotPartsItem item = new SpotPartsItem();
                    item.ParentFolder = this;
                    item.ID = xmlElement.GetAttribute("ID");
                    item.Name = xmlElement.GetAttribute("Name");
                    item.LastUpdate = xmlElement.GetAttribute("LastUpdate");
                    AddItem(item);
                }
            }
        }
        public void Save(XmlDocument doc, XmlElement xmlElement)
        {
            // Subfolders are written before items, and Load reads them back in document order, so
            // each list keeps its order after a round trip. New elements use the root's namespace,
            // so doc must already have a DocumentElement.
            xmlElement.SetAttribute("ID", FolderID);
            xmlElement.SetAttribute("Name", FolderName);
            foreach (SpotPartsFolder folder in this)
            {
                XmlElement xmlelement2 = doc.CreateElement("SpotPartsFolder", doc.DocumentElement.NamespaceURI);
                folder.Save(doc, xmlelement2);
                xmlElement.AppendChild(xmlelement2);
            }
            foreach (SpotPartsItem item in ItemList)
            {
                XmlElement xmlelement2 = doc.CreateElement("SpotPartsItem", doc.DocumentElement.NamespaceURI);
                item.Save(doc, xmlelement2);
                xmlElement.AppendChild(xmlelement2);
            }
        }

        public SpotPartsFolder FindFolder(string id)
        {
            SpotPartsFolder folder = null;
            // Depth first: this folder is tested before its subtree, and the first match in
            // subfolder order wins.
            if (FolderID == id)
            {
                folder = this;
            }
            else
            {
                foreach (SpotPartsFolder fld in this)
                {
                    folder = fld.FindFolder(id);
                    if (folder != null) break;
                }
            }
            return (folder);
        }

        public void AddFolder(SpotPartsFolder folder)
        {
            folders.Add(folder);
            folder.ParentFolder = this;
        }

        public void RemoveFolder(SpotPartsFolder folder)
        {
            // Matches by FolderID, not by reference, and removes only the first match. An unknown
            // folder leaves the list unchanged.
            for (int i = 0; i < folders.Count; i++)
            {
                if (folders[i].FolderID == folder.FolderID)
                {
                    folders.RemoveAt(i);
                    return;
                }
            }
            return;
        }

        public void InsertFolder(int index, SpotPartsFolder folder)
        {
            folders.Insert(index, folder);
            folder.ParentFolder = this;
        }

        public void Delete()
        {
            // Iterates backwards because each child's Delete calls RemoveFolder or RemoveItem on
            // this folder, which shrinks the list during the loop. Item deletes also remove their
            // assembly files. Clear then empties whatever remains.
            for (int i = folders.Count - 1; i >= 0; i--)
                folders[i].Delete();
            folders.Clear();

            for (int i = ItemList.Count - 1; i >= 0; i--)
                ItemList[i].Delete();
            ItemList.Clear();

            // Unlinks from both kinds of parent, since a folder may hold either reference.
            if (ParentFolder != null)
            {
                ParentFolder.RemoveFolder(this);
            }
            if (ParentItems != null)
            {
                ParentItems.RemoveFolder(this);
            }
        }

        public SpotPartsFolder CreateFolder()
        {
            return (SpotPartsItems.CreateFolder(this));
        }



        public SpotPartsItem FindItem(string id)
        {
            // Searches subfolders first, but a matching item held directly in this folder replaces
            // any result from the subtree, so a direct item wins when IDs repeat. Returns null
            // when nothing matches.
            SpotPartsItem item = null;
            foreach (SpotPartsFolder fld in this)
            {
                item = fld.FindItem(id);
                if (item != null) break;
            }
            foreach (SpotPartsItem itm in ItemList)
            {
                if (itm.ID == id)
                {
                    item = itm;
                    break;
                }
            }
            return (item);
        }

        public void AddItem(SpotPartsItem item)
        {
            ItemList.Add(item);
            item.ParentFolder = this;
        }

        public void RemoveItem(SpotPartsItem item)
        {
            // Matches by ID and removes only the first match. An unknown item leaves the list
            // unchanged.
            for (int i = 0; i < ItemList.Count; i++)
            {
                if (ItemList[i].ID == item.ID)
                {
                    ItemList.RemoveAt(i);
                    return;
                }
            }
            return;
        }

        public void InsertItem(int index, SpotPartsItem item)
        {
            ItemList.Insert(index, item);
            item.ParentFolder = this;
        }


        public SpotPartsItem CreateItem()
        {
            return (SpotPartsItems.CreateItem(this));
        }

        // 汎用のＩＥｎｕｍｅｒａｔｏｒの取得
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            // ListのＩＥｎｕｍｅｒａｔｏｒを返す
            return ((System.Collections.IEnumerator)(folders.GetEnumerator()));
        }

        public StringCollection GetAllItemIDs()
        {
            // Collects IDs depth first: each subfolder's IDs, found recursively, come before this
            // folder's own items, so a call on the root yields every item ID in the tree.
            StringCollection ids = new StringCollection();
            foreach (SpotPartsFolder fld in this)
            {
                using (System.Collections.Generic.IEnumerator<string> e = fld.GetAllItemIDs().GetEnumerator())
                {
                    while (e.MoveNext())
                    {
                        string id = e.Current;
                        ids.Add(id);
                    }
                }
            }
            foreach (SpotPartsItem item in ItemList)
            {
                ids.Add(item.ID);
            }
            return (ids);
        }

    }

}
