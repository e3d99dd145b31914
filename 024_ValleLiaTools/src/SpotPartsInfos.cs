/*
 * Holds the top-level list of SpotPartsGroup objects, each of which enumerates tabs, which in turn
 * enumerate SpotPartsInfo entries, and loads or saves that hierarchy as SpotPartsGroup elements
 * under an XML root. The string indexers look up groups, tabs and infos by ID and widen the search
 * when a narrower key misses. GetNearInfo maps a path to the info whose item paths equal it, or
 * whose base paths are a prefix of it, and records the matched sub ID on that info. CreateTab and
 * CreateInfo build children with fresh IDs and the first unused numbered title.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ValleLia.Tools
{
    #region SpotPartsInfos
    [Serializable()]
    public class SpotPartsInfos
    {
        private List<SpotPartsGroup> groups;

        /// <summary>
        /// Set by the second constructor. The parameterless constructor leaves it null.
        /// </summary>
        public SpotPartsItems Items;

        public SpotPartsInfos()
        {
            groups = new List<SpotPartsGroup>();
        }

        public SpotPartsInfos(SpotPartsItems items)
        {
            Items = items;
            groups = new List<SpotPartsGroup>();
        }

        // インデクサの宣言
        public SpotPartsGroup this[int index]
        {

            // 取得アクセサ：添字が指す要素を返す
            get { return (groups[index]); }
        }

        // stringのindexer
        public SpotPartsInfo this[string grpid, string tabid, string id]
        {

            // 取得アクセサ：添字が指す要素を返す
            get
            {
                // A null or empty id gives null. The named tab is tried first; if it lacks the
                // entry, each tab of the named group is scanned in order.
                if (string.IsNullOrEmpty(id)) return (null);
                SpotPartsTab tabinfo = this[grpid, tabid];
                if (tabinfo != null)
                {
                    SpotPartsInfo info = tabinfo[id];
                    if (info != null) return (info);
                }
                SpotPartsGroup grpinfo = this[grpid];
                if (grpinfo != null)
                {
                    foreach (SpotPartsTab tinfo in grpinfo)
                    {
                        SpotPartsInfo info = tinfo[id];
                        if (info != null) return (info);
                    }
                }
                return (null);
            }
        }

        public SpotPartsTab this[string grpid, string tabid]
        {
            get
            {
                // When the group ID is missing or unknown, the tab is looked up by TabID across
                // all groups and the first hit is returned. Otherwise only the named group is
                // searched, through its own indexer.
                if (string.IsNullOrEmpty(tabid)) return (null);
                SpotPartsGroup grpinfo = this[grpid];
                if (grpinfo == null)
                {
                    foreach (SpotPartsGroup grpinfo2 in this)
                    {
                        foreach (SpotPartsTab tinfo in grpinfo2)
                        {
                            if (tinfo.TabID == tabid) return (tinfo);
                        }
                    }
                    return (null);
                }
                return (grpinfo[tabid]);
            }
        }

        public SpotPartsGroup this[string grpid]
        {
            // 取得アクセサ：添字が指す要素を返す
            get
            {
                // Linear scan in which the first group with an equal GroupID wins. A null or empty
                // ID matches nothing.
                if (string.IsNullOrEmpty(grpid)) return (null);
                foreach (SpotPartsGroup grpinfo in this)
                {
                    if (grpinfo.GroupID == grpid)
                    {
                        return (grpinfo);
                    }
                }
                return (null);
            }
        }

        public int Count { get { return (groups.Count); } }
        public bool Load(string fileName)
        {
            // A missing file or a document without a root returns false, while malformed XML makes
            // XmlDocument.Load throw. The list is not cleared, so loaded groups are added after
            // any already held.
            if (!File.Exists(fileName)) return (false);
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(fileName);
            XmlElement xmldocelement = xmldoc.DocumentElement;
            if (xmldocelement == null) return (false);
            SpotPartsGroup group;
            XmlElement element;
            foreach (XmlNode node in xmldocelement.ChildNodes)
            {
                if (node is XmlElement)
                {
                    element = node as XmlElement;
                    // Reads only direct root children named SpotPartsGroup. The ID attribute is
                    // set before the group's children are loaded and before AddGroup attaches it.
                    if (element.Name == "SpotPartsGroup")
                    {
                        group = new SpotPartsGroup();
                        group.GroupID = element.GetAttribute("ID");
                        group.Load(element.ChildNodes);
                        AddGroup(group);
                    }
                }
            }
            return (true);
        }
        public bool Save(string filename)
        {
            // Returns false if the helper yields no document or no root. Otherwise each group is
            // written in list order as a child element in the root's namespace, and the file is
            // overwritten.
            XmlDocument xmldoc = Xml.CreateXmlDocument();
            if (xmldoc == null) return (false);
            XmlElement xmldocelement = xmldoc.DocumentElement;
            if (xmldocelement == null) return (false);
            foreach (SpotPartsGroup grp in this)
            {
                XmlElement xmlElement = xmldoc.CreateElement("SpotPartsGroup", xmldocelement.NamespaceURI);
                grp.Save(xmldoc, xmlElement);
                xmldocelement.AppendChild(xmlElement);
            }
            xmldoc.Save(filename);
            return (true);
        }
        public SpotPartsInfo GetNearInfo(string path)
        {
            if (string.IsNullOrEmpty(path)) return (null);
            // Paths under this prefix keep searching after a prefix match, so an exact item path
            // later in the order can still win.
            bool trylastone = path.StartsWith("記号\\図示記号\\");
            SpotPartsInfo lastone = null;
            foreach (SpotPartsGroup group in this)
            {
                foreach (SpotPartsTab tab in group)
                {
                    foreach (SpotPartsInfo info in tab)
                    {
                        foreach (string pth in info.itemPaths)
                        {
                            // An exact item path match returns at once and clears SubKey on that
                            // info.
                            if (path == pth)
                            {
                                info.SubKey = "";
                                return (info);
                            }
                        }
                        // Once a candidate is held, base paths are no longer checked, so the
                        // candidate is the first prefix match in group, tab and info order.
                        if (lastone != null) continue;
                        foreach (SpotPartsPath basepath in info.basePaths)
                        {
                            // A base path counts when it is a prefix of path and the info does not
                            // exclude path. SubKey takes that base path's SubID; under the special
                            // prefix, later matching base paths of the same info overwrite it.
                            // Example: with base path A\ on an earlier info and item path A\B\c on
                            // a later one, A\B\c returns the earlier info, unless it starts with
                            // the special prefix, in which case the later exact match is returned.
                            if (path.StartsWith(basepath.Path) && !info.IsInvalidateBasePath(path))
                            {
                                info.SubKey = basepath.SubID;
                                if (trylastone)
                                {
                                    lastone = info;
                                }
                                else
                                {
                                    return (info);
                                }
                            }
                        }
                    }
                }
            }
            // Returns null when nothing matched, and otherwise the held prefix candidate.
            return (lastone);
        }
        public SpotPartsInfo FindInfo(string id)
        {
            foreach (SpotPartsGroup group in this)
            {
                // The first group whose own search succeeds wins, in group order.
                SpotPartsInfo info = group.FindInfo(id);
                if (info != null) return (info);
            }
            return (null);
        }
        public SpotPartsTab FindTab(string tabid)
        {
            foreach (SpotPartsGroup group in this)
            {
                // The first group whose own tab search succeeds wins, in group order.
                SpotPartsTab info = group.FindTab(tabid);
                if (info != null) return (info);
            }
            return (null);
        }
        public void AddGroup(SpotPartsGroup group)
        {

            groups.Add(group);
            // Sets the back-reference so the group can reach this collection.
            group.Infos = this;

        }

        public void RemoveGroup(SpotPartsGroup group)
        {
            for (int i = 0; i < groups.Count; i++)
            {
                // Matches by GroupID, not by reference, and removes only the first match. An
                // unknown group leaves the list unchanged.
                if (groups[i].GroupID == group.GroupID)
                {

                    groups.RemoveAt(i);

                    return;
                }
            }
            return;
        }

        public void InsertGroup(int index, SpotPartsGroup group)
        {
            groups.Insert(index, group);
            group.Infos = this;
        }


        // 汎用のＩＥｎｕｍｅｒａｔｏｒの取得
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            // ListのＩＥｎｕｍｅｒａｔｏｒを返す
            return ((System.Collections.IEnumerator)(groups.GetEnumerator()));
        }

        public static SpotPartsTab CreateTab(SpotPartsGroup grpParnt)
        {
            // Only the tab's Group back-reference is set, and nothing here adds the tab to
            // grpParnt. A null parent gives the title タブ(1).
            SpotPartsTab dset = new SpotPartsTab();
            dset.Group = grpParnt;
            dset.TabID = Math.GUID.NewID;

            StringCollection tabtitles = new StringCollection();
            if (grpParnt != null)
                foreach (SpotPartsTab tab in grpParnt)
                {
                    if (!tabtitles.Contains(tab.TabTitle))
                        tabtitles.Add(tab.TabTitle);
                }
            // Picks the smallest unused suffix: existing titles タブ(1) and タブ(3) stop the loop at
            // タブ(2). If every suffix from 1 to 999 is taken, the title ends as タブ(999), which
            // duplicates an existing one.
            for (int suffix = 1; suffix < 1000; suffix++)
            {
                string title = "タブ" + "(" + suffix + ")";
                dset.TabTitle = title;
                if (!tabtitles.Contains(title)) break;
            }

            return (dset);
        }

        public static SpotPartsInfo CreateInfo(SpotPartsTab tabParnt)
        {
            SpotPartsInfo info = new SpotPartsInfo();
            // The info only points at its tab; nothing here adds it to the tab.
            info.Tab = tabParnt;
            info.ID = Math.GUID.NewID;

            StringCollection titles = new StringCollection();
            if (tabParnt != null)
                foreach (SpotPartsInfo info2 in tabParnt)
                {
                    if (!titles.Contains(info2.Title))
                        titles.Add(info2.Title);
                }
            // Numbers titles the same way as CreateTab, checked against titles of infos already in
            // the tab: existing リスト(1) and リスト(2) give リスト(3).
            for (int suffix = 1; suffix < 1000; suffix++)
            {
                string title = "リスト" + "(" + suffix + ")";
                info.Title = title;
                if (!titles.Contains(title)) break;
            }

            return (info);
        }

    }
    #endregion

}
