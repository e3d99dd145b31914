/*
 * Holds a set of context menu definitions keyed by ID and moves them between XML files, a binary
 * stream and memory. Load parses ContextMenu elements into ContextMenuInfo objects, with
 * CreateMenuItem and CreatePopupItem building each item tree, and Save writes the same trees back
 * out through SaveContext. The entry under the key "None" is treated specially: the binary Write,
 * SaveNone, CopyNone, Remove and both 2017 conversions act on that entry alone. GetContextMenuInfo
 * picks the highest-Level menus among a list of IDs and merges their enable state into the first
 * of them. Translation and the Convert methods rewrite labels and items in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml;
using System.IO;

using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// コンテキストメニュー情報
    /// </summary>
    public class ContextMenuInfos
    {
        /// <summary>
        /// データバージョン
        /// </summary>
        public const int Version = 1;

        // メニュー情報一覧
        private Dictionary<string, ContextMenuInfo> dictionary;
        // データバージョン
        private int loadVersion;

        public ContextMenuInfos()
        {
            // Keys are menu IDs. Load and Read overwrite an existing key rather than adding a
            // duplicate, so the last definition read for an ID wins.
            dictionary = new Dictionary<string, ContextMenuInfo>();
        }

        // インデックサ
        public ContextMenuInfo this[string id]
        {
            get
            {
                // A null or empty ID returns null before the dictionary is consulted, because a
                // dictionary lookup with a null key would throw. An unknown ID also returns null,
                // so callers such as GetContextMenuInfo only need a null check.
                if (string.IsNullOrEmpty(id))
                {
                    return null;
                }
                ContextMenuInfo info = null;
                if (!this.dictionary.TryGetValue(id, out info))
                {
                    info = null;
                }

                return info;
            }
        }

        // データバージョン
        public int LoadVersion
        {
            get
            {
                return loadVersion;
            }
        }

        /// <summary>
        /// 作成
        /// </summary>
        /// <returns></returns>
        public ContextMenuInfos CloneNone()
        {
            // The result holds a copy of the "None" entry and nothing else. If this instance has
            // no "None" entry, the result is empty.
            ContextMenuInfos infos = new ContextMenuInfos();
            infos.CopyNone(this);
            return infos;
        }

        public void CopyNone(ContextMenuInfos infos)
        {
            // Only the source's "None" entry is taken, and entries already here are kept. When the
            // source has no "None" entry, this instance is left unchanged.
            if (!infos.dictionary.ContainsKey("None"))
            {
                return;
            }
            ContextMenuInfo info = infos.dictionary["None"];
            // A fresh ContextMenuInfo filled by Copy is stored, rather than the source's own info
            // object.
            ContextMenuInfo value = new ContextMenuInfo();
            value.Copy(info);
            dictionary["None"] = value;
        }

        /// <summary>
        /// ファイルから読込
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool Load(string filename)
        {
            // A missing file returns false without touching the dictionary. A file that is not
            // well-formed XML makes XmlDocument.Load throw instead.
            if (!File.Exists(filename))
            {
                return false;
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(filename);
            XmlElement xmlElement = doc.DocumentElement;
            if (null == xmlElement)
            {
                return false;
            }

            // Entries are merged into the current dictionary rather than replacing it. Only direct
            // ContextMenu child elements with a non-empty ID attribute become entries; comments,
            // text and other element names are skipped.
            foreach (XmlNode child in xmlElement.ChildNodes)
            {
                XmlElement xmlChild = child as XmlElement;
                if (null == xmlChild)
                {
                    continue;
                }
                string xmlName = "ContextMenu";
                if (xmlChild.Name != xmlName)
                {
                    continue;
                }

                string id = xmlChild.GetAttribute("ID");
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }
                ContextMenuInfo info = new ContextMenuInfo();
                info.ID = id;
                // GetAttribute returns an empty string for an absent attribute, so a missing Name
                // gives an empty name rather than null.
                info.Name = xmlChild.GetAttribute("Name");
                info.Level = StringConvert.ToInt32(xmlChild.GetAttribute("Level"));
                // Each child element becomes an item through CreateMenuItem. Unrecognised element
                // names, and popups with neither children nor an ID, come back null and are
                // dropped.
                foreach (XmlNode child1 in xmlChild.ChildNodes)
                {
                    XmlElement xmlChild1 = child1 as XmlElement;
                    if (null == xmlChild1)
                    {
                        continue;
                    }
                    ContextMenuItem item = CreateMenuItem(xmlChild1);
                    if (null != item)
                    {
                        info.Items.Add(item);
                    }
                }
                // A later ContextMenu element with the same ID replaces the earlier one.
                dictionary[id] = info;
            }

            return true;
        }

        /// <summary>
        /// ファイルへ保存
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool Save(string filename)
        {
            // The document and its root element come from Xml.CreateXmlDocument. If either is
            // missing, nothing is written and false is returned.
            XmlDocument doc = Xml.CreateXmlDocument();
            if (null == doc)
            {
                return false;
            }

            XmlElement docElement = doc.DocumentElement;
            if (null == docElement)
            {
                return false;
            }

            // One ContextMenu element is written per entry, in dictionary enumeration order, and
            // SaveContext nests the entry's items beneath it.
            foreach (ContextMenuInfo info in this.dictionary.Values)
            {
                string xmlName = "ContextMenu";
                XmlElement xmlChild = doc.CreateElement(xmlName, docElement.NamespaceURI);
                xmlChild.SetAttribute("Name", info.Name);
                xmlChild.SetAttribute("ID", info.ID);
                int level = info.Level;
                // Level is written only when it is non-zero, so a level-0 menu carries no Level
                // attribute in the file.
                if (level != 0)
                {
                    string xmlLevel = "Level";
                    xmlChild.SetAttribute(xmlLevel, level.ToString());
                }
                docElement.AppendChild(xmlChild);

                SaveContext(doc, xmlChild, info.Items);
            }
            // doc.Save overwrites the target file. IO errors surface as exceptions rather than as
            // a false return.
            doc.Save(filename);
            return true;
        }

        /// <summary>
        /// ファイルへ保存
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool SaveNone(string filename)
        {
            // Writes a file containing just the "None" menu, and returns false before any file
            // work if that entry does not exist. Unlike Save, it writes no Level attribute for the
            // entry.
            if (!this.dictionary.ContainsKey("None"))
            {
                return false;
            }

            XmlDocument doc = Xml.CreateXmlDocument();
            if (null == doc)
            {
                return false;
            }

            XmlElement xmlElement = doc.DocumentElement;
            if (null == xmlElement)
            {
                return false;
            }

            string xmlName = "ContextMenu";
            XmlElement xmlChild = doc.CreateElement(xmlName, xmlElement.NamespaceURI);
            string xmlName1 = this["None"].Name;
            xmlChild.SetAttribute("Name", xmlName1);
            string xmlName2 = this["None"].ID;
            xmlChild.SetAttribute("ID", xmlName2);
            xmlElement.AppendChild(xmlChild);

            SaveContext(doc, xmlChild, this["None"].Items);

            doc.Save(filename);
            return true;
        }

        /// <summary>
        /// バイナリからの読込
        /// </summary>
        /// <param name="stream"></param>
        public void Read(Stream stream)
        {
            // The binary layout read here is an Int32 entry count followed, for each entry, by a
            // length-prefixed string key and the data that ContextMenuInfo.Read consumes. The
            // reader is not disposed, so the caller's stream stays open.
            BinaryReader reader = new BinaryReader(stream);
            int count = reader.ReadInt32();
            // The loop counts count down to zero while i counts up, so it runs exactly count
            // times; a zero or negative count reads nothing. Each key read overwrites any existing
            // entry with that key.
            for (int i = 0; 0 < count; i = i + 1, count = count - 1)
            {
                string Id = reader.ReadString();
                ContextMenuInfo info = new ContextMenuInfo();
                info.Read(reader);
                dictionary[Id] = info;
            }
        }

        /// <summary>
        /// バイナリへの書込
        /// </summary>
        /// <param name="stream"></param>
        public void Write(Stream stream)
        {
            // Emits the layout that Read expects, but only for the "None" entry: count 1, the key
            // "None" and then its data, or just count 0 when there is no "None" entry. Other
            // entries are never written to the stream.
            BinaryWriter writer = new BinaryWriter(stream);
            if (dictionary.ContainsKey("None"))
            {
                writer.Write(1);
                writer.Write("None");
                dictionary["None"].Write(writer);
            }
            else
            {
                writer.Write(0);
            }
            // Flushing pushes buffered bytes into the stream. The writer is not disposed, because
            // disposing it would also close the caller's stream.
            writer.Flush();
        }

        /// <summary>
        /// 指定したIDがあるか
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool Contains(string id)
        {
            return this.dictionary.ContainsKey(id);
        }

        /// <summary>
        /// 指定したIDのメニューを削除する
        /// </summary>
        /// <param name="item"></param>
        /// <param name="index"></param>
        /// <param name="itemList"></param>
        /// <param name="removeIndexList"></param>
        private void Remove(ContextMenuCommandItem item, int index, List<ContextMenuItem> itemList, List<int> removeIndexList)
        {
            // Examines one item of itemList. A matching command only has its index recorded in
            // removeIndexList for the caller to delete afterwards, because removing it here would
            // shift the indices of the caller's running loop.
            ContextMenuItem childMeniItem = itemList[index];
            if (childMeniItem.IsCommand)
            {
                ContextMenuCommandItem commandItem = childMeniItem as ContextMenuCommandItem;
                if (null != commandItem && commandItem.ID == item.ID)
                {
                    removeIndexList.Add(index);
                }
            }
            else if (childMeniItem.IsPopup)
            {
                ContextMenuPopupItem popupItem = childMeniItem as ContextMenuPopupItem;
                if (null != popupItem)
                {
                    // When a popup's own command has the target ID, only that command is cleared;
                    // the popup and its children stay.
                    ContextMenuCommandItem commandItem = popupItem.CommandItem;
                    if (null != commandItem && commandItem.ID == item.ID)
                    {
                        popupItem.CommandItem = null;
                    }
                    // Children are searched recursively with their own index list, then removed
                    // from the highest index down so each RemoveAt leaves the remaining recorded
                    // indices valid. Example: with recorded indices 1 and 3 in a four-item list,
                    // item 3 is removed first and then item 1.
                    List<int> removeIndex2List = new List<int>();
                    int count = popupItem.Items.Count;
                    for (int i = 0; i < count; i = i + 1)
                    {
                        Remove(item, i, popupItem.Items, removeIndex2List);
                    }
                    removeIndex2List.Sort();
                    for (int i = removeIndex2List.Count - 1; 0 <= i; i = i - 1)
                    {
                        popupItem.Items.RemoveAt(removeIndex2List[i]);
                    }
                }
            }
        }
        /// <summary>
        /// 指定したIDのメニューを削除する
        /// </summary>
        /// <param name="id"></param>
        public void Remove(string id)
        {
            // Only the "None" menu is searched, so other entries keep any command with this ID. A
            // throwaway command item carries the ID for comparison.
            if (this.dictionary.ContainsKey("None"))
            {
                ContextMenuInfo info = this["None"];
                if (null == info)
                {
                    return;
                }
                ContextMenuCommandItem item = new ContextMenuCommandItem();
                item.ID = id;
                List<int> removeIndex2List = new List<int>();
                int count = info.Items.Count;
                // Uses the same collect-then-delete pattern as the private overload: indices are
                // gathered over the whole top level, sorted ascending, then removed from the end
                // backward.
                for (int i = 0; i < count; i = i + 1)
                {
                    Remove(item, i, info.Items, removeIndex2List);
                }
                removeIndex2List.Sort();
                for (int i = removeIndex2List.Count - 1; 0 <= i; i = i - 1)
                {
                    info.Items.RemoveAt(removeIndex2List[i]);
                }
            }
        }

        /// <summary>
        /// ウィンドウ開いているIDリストで使用するメニュー情報一覧を獲得
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public ContextMenuInfo GetContextMenuInfo(StringCollection ids)
        {
            // Keeps only the infos with the highest Level among the given IDs and skips unknown
            // IDs. Example: IDs with levels 0, 2, 2 and 1 keep the two level-2 infos, because the
            // first level 2 clears the list and the later level 1 is ignored.
            List<ContextMenuInfo> infos = new List<ContextMenuInfo>();
            // Because max starts at 0, an info with a negative Level is never selected.
            int max = 0;
            foreach (string id in ids)
            {
                ContextMenuInfo Info = this[id];
                if (null == Info)
                {
                    continue;
                }

                int level = Info.Level;
                if (level == max)
                {
                    infos.Add(Info);
                    continue;
                }
                if (level > max)
                {
                    max = level;
                    infos.Clear();
                    infos.Add(Info);
                    continue;
                }
            }

            // Null is returned when no ID is known or every known ID has a negative level.
            if (infos.Count <= 0)
            {
                return null;
            }

            // 使用可能設定初期化
            infos[0].ResetEnable();
            // After the reset, ResetEnable is called with each of the other kept infos. The first
            // kept info is changed in place and returned, not a copy of it.
            for (int i = 1; i < infos.Count; i = i + 1)
            {
                infos[0].ResetEnable(infos[i]);
            }

            return infos[0];
        }

        /// <summary>
        /// 翻訳
        /// </summary>
        /// <param name="words"></param>
        /// <param name="errorWords"></param>
        /// <param name="item"></param>
        private void Translation(Dictionary<string, string> words, StringCollection errorWords, ContextMenuItem item)
        {
            string name = null;
            // Translates one item's label through words. A missing label is recorded once in
            // errorWords and replaced by the label wrapped in "++" markers, so "Copy" becomes
            // "++Copy++". Popups also translate all their descendants, while separators and other
            // item kinds are left unchanged.
            if (typeof(ContextMenuCommandItem).IsInstanceOfType(item))
            {
                ContextMenuCommandItem commandItem = (ContextMenuCommandItem)item;
                name = null;
                if (!words.TryGetValue(commandItem.Name, out name))
                {
                    if (!errorWords.Contains(commandItem.Name))
                    {
                        errorWords.Add(commandItem.Name);
                    }
                    name = "++" + commandItem.Name + "++";
                }
                commandItem.Name = name;
            }
            else if (typeof(ContextMenuPopupItem).IsInstanceOfType(item))
            {
                ContextMenuPopupItem popupItem = (ContextMenuPopupItem)item;
                name = null;
                if (!words.TryGetValue(popupItem.Name, out name))
                {
                    if (!errorWords.Contains(popupItem.Name))
                    {
                        errorWords.Add(popupItem.Name);
                    }
                    name = "++" + popupItem.Name + "++";
                }
                popupItem.Name = name;
                foreach (ContextMenuItem child in popupItem.Items)
                {
                    Translation(words, errorWords, child);
                }
            }
        }
        /// <summary>
        /// 翻訳
        /// </summary>
        /// <param name="words"></param>
        /// <returns></returns>
        public StringCollection Translation(Dictionary<string, string> words)
        {
            string name = null;
            StringCollection errorWords = new StringCollection();
            // Translates every menu's own Name and all of its items in place, and returns each
            // untranslated label once. Labels are overwritten, so a second run looks up the
            // already translated text.
            foreach (string id in this.dictionary.Keys)
            {
                ContextMenuInfo Info = this.dictionary[id];
                name = null;
                if (!words.TryGetValue(Info.Name, out name))
                {
                    if (!errorWords.Contains(Info.Name))
                    {
                        errorWords.Add(Info.Name);
                    }
                    name = "++" + Info.Name + "++";
                }
                Info.Name = name;

                foreach (ContextMenuItem Item in Info.Items)
                {
                    Translation(words, errorWords, Item);
                }
            }
            return errorWords;
        }

        /// <summary>
        /// バージョン比較
        /// </summary>
        /// <param name="infos"></param>
        /// <param name="noContains"></param>
        /// <param name="extra"></param>
        /// <param name="difference"></param>
        public void Compair(ContextMenuInfos infos, List<string> noContains, List<string> extra, List<string> difference)
        {
            // Results are appended to the caller's lists, which are not cleared first. Keys found
            // only here go to noContains, keys in both whose Count values differ go to difference,
            // and keys found only in infos go to extra.
            foreach (string key in dictionary.Keys)
            {
                if (!infos.dictionary.ContainsKey(key))
                {
                    noContains.Add(key);
                    continue;
                }
                ContextMenuInfo info1 = this[key];
                ContextMenuInfo info2 = infos[key];
                if (info1.Count != info2.Count)
                {
                    difference.Add(key);
                }
            }
            foreach (string key in infos.dictionary.Keys)
            {
                if (!dictionary.ContainsKey(key))
                {
                    extra.Add(key);
                }
            }
        }

        /// <summary>
        /// バージョン2017の場合の変更
        /// </summary>
        public void Add2017ContextMenuInfos()
        {
            // Applies ConvertContextMenuInfoPopup, with isAddCommand true, to each top-level item
            // of the "None" menu.
            if (dictionary.ContainsKey("None"))
            {
                ContextMenuInfo info = this["None"];
                if (null == info)
                {
                    return;
                }
                for (int i = 0; i < info.Items.Count; i = i + 1)
                {
                    List<ContextMenuItem> items = info.Items;
                    // A true result means a new command was inserted at i + 1, and the extra
                    // increment skips it so it is not visited. Items.Count is read on every pass,
                    // so the loop still reaches the end of the grown list.
                    if (ConvertContextMenuInfoPopup(i, items, info.Items[i], true))
                    {
                        i = i + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the "None" menu the same way but with isAddCommand false, so labels are renamed
        /// and nothing is inserted. The return value can be ignored because the list never grows.
        /// </summary>
        public void Add2017ContextMenuInfosFormLocalSetting()
        {
            if (dictionary.ContainsKey("None"))
            {
                ContextMenuInfo info = this["None"];
                if (null == info)
                {
                    return;
                }
                for (int i = 0; i < info.Items.Count; i = i + 1)
                {
                    List<ContextMenuItem> items = info.Items;
                    ConvertContextMenuInfoPopup(i, items, info.Items[i], false);
                }
            }
        }

        /// <summary>
        /// ポップアップメニューを2017用に変換
        /// </summary>
        /// <param name="parentMenuInfos"></param>
        /// <param name="ChildMenuItem"></param>
        public bool ConvertContextMenuInfoPopup(int index, List<ContextMenuItem> parentMenuInfos, ContextMenuItem ChildMenuItem, bool isAddCommand)
        {
            // Returns true only when a command was inserted into parentMenuInfos directly after
            // index; the caller must then skip that slot.
            bool hit = false;
            if (ChildMenuItem.IsCommand)
            {
                ContextMenuCommandItem commandItem = ChildMenuItem as ContextMenuCommandItem;
                if (null != commandItem)
                {
                    // 2017追加の処理
                    ContextMenuCommandItem markItem = null;
                    // Only a command that matches both this label and this ID is changed. It is
                    // relabelled with the delete-all wording and, when isAddCommand is true, a new
                    // command with the DeleteInterimLineOfDesignation ID takes over the old label
                    // just after it.
                    if (commandItem.Name == "仮線の削除" && commandItem.ID == "Cmd.General.DeleteInterimLine")
                    {
                        commandItem.Name = "仮線をすべて削除";
                        if (isAddCommand)
                        {
                            markItem = new ContextMenuCommandItem();
                            markItem.ID = "Cmd.General.DeleteInterimLineOfDesignation";
                            markItem.Name = "仮線の削除";
                        }
                    }

                    if (null != markItem)
                    {
                        parentMenuInfos.Insert(index + 1, markItem);
                        hit = true;
                    }
                }
            }
            else if (ChildMenuItem.IsPopup)
            {
                ContextMenuPopupItem popupItem = ChildMenuItem as ContextMenuPopupItem;
                if (null != popupItem)
                {
                    ContextMenuCommandItem markItem = null;
                    // A popup with the old label is converted only if its own command matches the
                    // same label and ID. In that case the popup and its command both get the new
                    // label.
                    if (popupItem.Name == "仮線の削除")
                    {
                        ContextMenuCommandItem commandItem = popupItem.CommandItem;
                        if (null != commandItem)
                        {
                            if (commandItem.Name == "仮線の削除" && commandItem.ID == "Cmd.General.DeleteInterimLine")
                            {
                                popupItem.Name = "仮線をすべて削除";
                                popupItem.CommandItem.Name = "仮線をすべて削除";
                                if (isAddCommand)
                                {
                                    markItem = new ContextMenuCommandItem();
                                    markItem.ID = "Cmd.General.DeleteInterimLineOfDesignation";
                                    markItem.Name = "仮線の削除";
                                }
                            }
                        }
                    }

                    // Children are converted recursively whether or not the popup itself matched,
                    // with the same skip-after-insert rule as the top-level loops.
                    for (int i = 0; i < popupItem.Items.Count; i = i + 1)
                    {
                        List<ContextMenuItem> items = popupItem.Items;
                        if (ConvertContextMenuInfoPopup(i, items, popupItem.Items[i], isAddCommand))
                        {
                            i = i + 1;
                        }
                    }

                    // The new sibling is inserted after the children are processed, so it lands
                    // next to the popup in the parent list.
                    if (null != markItem)
                    {
                        parentMenuInfos.Insert(index + 1, markItem);
                        hit = true;
                    }
                }
            }

            return hit;
        }

        /// <summary>
        /// 2020の場合の変更
        /// </summary>
        public void Convert2020ContextMenuInfos()
        {
            // Removes every command with this ID from the "None" menu, including a popup's own
            // command.
            Remove("Main.DocInfoPropertyBar");
        }

        public void Convert2024ContextMenuInfos()
        {
            // Delegates to each ContextMenuInfo in turn; no entries are added or removed here.
            foreach (string key in this.dictionary.Keys)
            {
                this.dictionary[key].Convert2024();
            }
        }

        public void Convert2026ContextMenuInfos()
        {
            // Same per-entry delegation as Convert2024ContextMenuInfos.
            foreach (string key in this.dictionary.Keys)
            {
                this.dictionary[key].Convert2026();
            }
        }

        #region 保存・読込
        /// <summary>
        /// ポップアップメニュー情報作成
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        private ContextMenuPopupItem CreatePopupItem(XmlElement xmlElement)
        {
            ContextMenuPopupItem item = new ContextMenuPopupItem();
            item.Name = xmlElement.GetAttribute("Name");
            // A popup element with a non-empty ID also gets its own command. That command's Name
            // is copied from the popup's Name, because SaveContext never writes a separate command
            // name.
            string cmdId = xmlElement.GetAttribute("ID");
            if (!string.IsNullOrEmpty(cmdId))
            {
                ContextMenuCommandItem commandItem = new ContextMenuCommandItem();
                item.CommandItem = commandItem;
                commandItem.Name = item.Name;
                item.CommandItem.ID = cmdId;
                item.CommandItem.Arg = xmlElement.GetAttribute("Arg");
                string xmlDefault = "True";
                // Only the exact text "True" sets Default or HideDisable, which matches what
                // bool.ToString writes in SaveContext. "true" or any other value gives false.
                item.CommandItem.Default = (xmlElement.GetAttribute("Default") == xmlDefault);
                string xmlHideDisble = "True";
                item.CommandItem.HideDisable = (xmlElement.GetAttribute("HideDisable") == xmlHideDisble);
            }

            foreach (XmlNode child1 in xmlElement.ChildNodes)
            {
                XmlElement xmlChild1 = child1 as XmlElement;
                if (null == xmlChild1)
                {
                    continue;
                }
                ContextMenuItem item1 = CreateMenuItem(xmlChild1);
                if (null != item1)
                {
                    item.Items.Add(item1);
                }
            }

            // A popup with no usable children and no command is discarded by returning null, so
            // empty popups do not survive a load.
            if (item.Items.Count <= 0 && null == item.CommandItem)
            {
                return null;
            }

            return item;
        }

        /// <summary>
        /// オブジェクトのコンテキストメニュー情報作成
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        private ContextMenuItem CreateMenuItem(XmlElement xmlElement)
        {
            ContextMenuItem item = null;
            string xmlSeparator = "Separator";
            // Maps element names to item kinds: Separator, Popup and Item. Any other name returns
            // null, and the callers drop it.
            if (xmlElement.Name == xmlSeparator)
            {
                item = new ContextMenuSeparatorItem();
            }
            else
            {
                string xmlPopup = "Popup";
                if (xmlElement.Name == xmlPopup)
                {
                    item = CreatePopupItem(xmlElement);
                }
                else
                {
                    string xmlItem = "Item";
                    if (xmlElement.Name == xmlItem)
                    {
                        ContextMenuCommandItem item1 = new ContextMenuCommandItem();
                        item1.Name = xmlElement.GetAttribute("Name");
                        item1.ID = xmlElement.GetAttribute("ID");
                        item1.Arg = xmlElement.GetAttribute("Arg");
                        string xmlDefault = "True";
                        item1.Default = (xmlElement.GetAttribute("Default") == xmlDefault);
                        string xmlHideDisble = "True";
                        item1.HideDisable = (xmlElement.GetAttribute("HideDisable") == xmlHideDisble);
                        item = item1;
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// コンテキストメニュー情報作成
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="xmlElement"></param>
        /// <param name="Items"></param>
        private void SaveContext(XmlDocument doc, XmlElement xmlElement, List<ContextMenuItem> Items)
        {
            // Writes items in list order as Separator, Item or Popup elements under xmlElement,
            // recursing into popup children. An item that is neither a separator nor a command is
            // tried as a popup, and anything else writes nothing.
            foreach (ContextMenuItem item in Items)
            {
                if (item.IsSeparator)
                {
                    string xmlSeparator = "Separator";
                    XmlElement child = doc.CreateElement(xmlSeparator, doc.DocumentElement.NamespaceURI);
                    xmlElement.AppendChild(child);
                }
                else if (item.IsCommand)
                {
                    ContextMenuCommandItem commandItem = item as ContextMenuCommandItem;
                    if (null != commandItem)
                    {
                        string xmlItem = "Item";
                        XmlElement child = doc.CreateElement(xmlItem, doc.DocumentElement.NamespaceURI);
                        xmlElement.AppendChild(child);
                        child.SetAttribute("Name", commandItem.Name);
                        child.SetAttribute("ID", commandItem.ID);
                        // Arg, Default and HideDisable are written only when set, so empty args
                        // and false flags are absent from the file. CreateMenuItem reads absent
                        // flags back as false.
                        if (!string.IsNullOrEmpty(commandItem.Arg))
                        {
                            child.SetAttribute("Arg", commandItem.Arg);
                        }
                        bool Default = commandItem.Default;
                        if (Default)
                        {
                            string xmlDefault = "Default";
                            child.SetAttribute(xmlDefault, Default.ToString());
                        }
                        bool HideDisable = commandItem.HideDisable;
                        if (HideDisable)
                        {
                            string xmlHideDisble = "HideDisable";
                            child.SetAttribute(xmlHideDisble, HideDisable.ToString());
                        }
                    }
                }
                else
                {
                    ContextMenuPopupItem popupItem = item as ContextMenuPopupItem;
                    if (null != popupItem)
                    {
                        string xmlPopup = "Popup";
                        XmlElement child = doc.CreateElement(xmlPopup, doc.DocumentElement.NamespaceURI);
                        xmlElement.AppendChild(child);
                        child.SetAttribute("Name", popupItem.Name);
                        // The popup's command contributes its ID, Arg and flags as attributes on
                        // the Popup element itself. Its name is not written, and on load
                        // CreatePopupItem reuses the popup Name for it.
                        ContextMenuCommandItem commandItem = popupItem.CommandItem;
                        if (null != commandItem)
                        {
                            // A command with an empty ID writes no ID attribute, so
                            // CreatePopupItem will not recreate that command on load.
                            if (!string.IsNullOrEmpty(commandItem.ID))
                            {
                                child.SetAttribute("ID", commandItem.ID);
                            }
                            if (!string.IsNullOrEmpty(commandItem.Arg))
                            {
                                child.SetAttribute("Arg", commandItem.Arg);
                            }
                            bool Default = commandItem.Default;
                            if (Default)
                            {
                                string xmlDefault = "Default";
                                child.SetAttribute(xmlDefault, Default.ToString());
                            }
                            bool HideDisable = commandItem.HideDisable;
                            if (HideDisable)
                            {
                                string xmlHideDisble = "HideDisable";
                                child.SetAttribute(xmlHideDisble, HideDisable.ToString());
                            }
                        }
                        SaveContext(doc, child, popupItem.Items);
                    }
                }
            }
        }
        #endregion
    }
}
