/*
 * Reads route information format definitions from an XML file and keeps per-item format settings
 * that can be loaded from XML, edited and saved back to it. RouteInfomationFormats.Load fills
 * dictionaries keyed by each node's Name attribute, and ToLegitimateFormat checks the link tokens
 * in a format string against the link IDs loaded for a group, rewriting some combined IDs into
 * fixed link sequences. RouteInformationLocalSetting owns a RouteInformationLocalSettingItems
 * list; each item holds an active format, an alignment, a deleted flag and an original format.
 * Deleted items are compared by their original format, so that only one deleted entry per original
 * is kept when loading and saving. Positions used by the alignment methods count only items that
 * are not deleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml;


namespace ValleLia.Tools
{
    /// <summary>
    /// Holds four collections loaded together by Load: system format groups, user format groups,
    /// one shared stand-pipe mark list and link lists. All of them stay null until Load runs, and
    /// the lookups below treat that as empty.
    /// </summary>
    public class RouteInfomationFormats : IEnumerable
    {
        /// <summary>
        /// System format lists keyed by the Name attribute of each SystemFormat node. These entries
        /// are what Count, get_Item and GetEnumerator expose.
        /// </summary>
        private Dictionary<string, RouteInfomationFormatList> formats;
        /// <summary>
        /// User format lists keyed by the Name attribute of each UserFormat2022 node. They are read
        /// only through GetUserFormats.
        /// </summary>
        private Dictionary<string, RouteInfomationFormatList> userformats;
        /// <summary>
        /// One list that collects every StandPipeMarkFormat node rather than one list per name.
        /// </summary>
        private RouteInfomationFormatList standpipemarkformats;

        /// <summary>
        /// Link lists keyed by group name. The LinkList indexer, GetLinkIDs and ToLegitimateFormat
        /// use them.
        /// </summary>
        private Dictionary<string, RouteInfomationLinkList> links;


        public RouteInfomationFormats()
        {
        }

        public int Count
        {
            
            // Returns 0 before Load has run. GC.KeepAlive here and below keeps the instance
            // reachable until the value has been read.
            get
            {
                Dictionary<string, RouteInfomationFormatList> dictionary = this.formats;
                if (dictionary == null)
                {
                    return 0;
                }
                int count = dictionary.Count;
                GC.KeepAlive(this);
                return count;
            }
        }

        /// <summary>
        /// Declared as an ordinary method because the indexer below is renamed LinkList, so its
        /// accessor is get_LinkList and the names do not clash. Returns null when Load has not run
        /// or the group is unknown.
        /// </summary>
        public RouteInfomationFormatList get_Item(string group)
        {
            Dictionary<string, RouteInfomationFormatList> dictionary = this.formats;
            if (dictionary != null && dictionary.ContainsKey(group))
            {
                RouteInfomationFormatList item = this.formats[group];
                GC.KeepAlive(this);
                return item;
            }
            GC.KeepAlive(this);
            return null;
        }
        

        /// <summary>
        /// Collects the distinct Format strings of one user format group in first-seen order. An
        /// unknown group, or a call before Load, gives an empty collection rather than null.
        /// </summary>
        public StringCollection GetUserFormats(string group)
        {
            StringCollection userFormats = new StringCollection();
            IEnumerator enumerator = null;
            Dictionary<string, RouteInfomationFormatList> dictionary = this.userformats;

            if (dictionary != null && dictionary.ContainsKey(group))
            {
                enumerator = this.userformats[group].GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        RouteInfomationFormat routeInfomationFormat = (RouteInfomationFormat)enumerator.Current;
                        // StringCollection.Contains is a linear search, so duplicate formats
                        // within a group are dropped one by one.
                        if (!userFormats.Contains(routeInfomationFormat.Format))
                        {
                            userFormats.Add(routeInfomationFormat.Format);
                        }
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                GC.KeepAlive(this);
                return userFormats;
            }
            GC.KeepAlive(this);
            return userFormats;
        }

        /// <summary>
        /// Reading starts by replacing all four collections, so data from an earlier Load is
        /// discarded even when this call fails.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Load(string filename)
        {
            this.formats = new Dictionary<string, RouteInfomationFormatList>();
            this.userformats = new Dictionary<string, RouteInfomationFormatList>();
            this.standpipemarkformats = new RouteInfomationFormatList();

            this.links = new Dictionary<string, RouteInfomationLinkList>();

            XmlDocument document = Xml.OpenXmlDocument(filename);
            if (document == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Walks two levels: each top-level node of the document, such as the root element, and
            // then that node's direct children. Deeper nodes are not examined.
            IEnumerator documentEnumerator = document.ChildNodes.GetEnumerator();
            try
            {
                while (documentEnumerator.MoveNext())
                {
                    IEnumerator nodeEnumerator = ((XmlNode)documentEnumerator.Current).ChildNodes.GetEnumerator();
                    try
                    {
                        while (nodeEnumerator.MoveNext())
                        {
                            XmlNode node = (XmlNode)nodeEnumerator.Current;
                            if (node.ChildNodes == null)
                            {
                                continue;
                            }
                            if (node.Name == "SystemFormat")
                            {
                                RouteInfomationFormatList systemFormatList = new RouteInfomationFormatList();
                                if (systemFormatList.Load(node))
                                {
                                    // Each SystemFormat, UserFormat2022 and LinkList node needs a
                                    // Name attribute. A later node with the same name overwrites
                                    // an earlier one, and a list whose own Load fails is not
                                    // stored.
                                    this.formats[node.Attributes["Name"].InnerText] = systemFormatList;
                                }
                            }
                            else if (node.Name == "UserFormat2022")
                            {
                                RouteInfomationFormatList userFormatList = new RouteInfomationFormatList();
                                if (userFormatList.Load(node))
                                {
                                    this.userformats[node.Attributes["Name"].InnerText] = userFormatList;
                                }
                            }
                            else if (node.Name == "StandPipeMarkFormat")
                            {
                                // All StandPipeMarkFormat nodes load into the same list whatever
                                // their result, so several such nodes accumulate.
                                this.standpipemarkformats.Load(node);
                            }
                            else if (node.Name == "LinkList")
                            {
                                RouteInfomationLinkList routeInfomationLinkList = new RouteInfomationLinkList();
                                if (routeInfomationLinkList.Load(node))
                                {
                                    this.links[node.Attributes["Name"].InnerText] = routeInfomationLinkList;
                                }
                            }
                        }
                    }
                    finally
                    {
                        IDisposable disposable = nodeEnumerator as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            }
            finally
            {
                IDisposable disposable1 = documentEnumerator as IDisposable;
                if (disposable1 != null)
                {
                    disposable1.Dispose();
                }
            }
            // Success depends only on system formats. A file holding only user formats or link
            // lists still returns false, although those collections stay filled.
            if (this.formats.Count > 0)
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Yields the boxed KeyValuePair entries of the system format dictionary. Load must have
        /// run first so that formats is not null.
        /// </summary>
        public virtual IEnumerator GetEnumerator()
        {
            IEnumerator dictionaryEnumerator = this.formats.GetEnumerator();
            GC.KeepAlive(this);
            return dictionaryEnumerator;
        }

        public RouteInfomationFormatList StandPipeMarkFormats
        {
            get
            {
                return this.standpipemarkformats;
            }
        }

        /// <summary>
        /// Because of IndexerName, other .NET languages see this indexer as a property named
        /// LinkList. Like get_Item, it returns null for unknown groups or before Load.
        /// </summary>
        [IndexerName("LinkList")]
        public RouteInfomationLinkList this[string group]
        {
            get {
                Dictionary<string, RouteInfomationLinkList> dictionary = this.links;
                if (dictionary != null && dictionary.ContainsKey(group))
                {
                    RouteInfomationLinkList item = this.links[group];
                    GC.KeepAlive(this);
                    return item;
                }
                GC.KeepAlive(this);
                return null;
            }
        }
        
        /// <summary>
        /// Returns null, not an empty list, when the group has no link list. ToLegitimateFormat
        /// relies on that null to accept only the combined IDs handled below.
        /// </summary>
        public List<string> GetLinkIDs(string group)
        {
            List<string> linkIDs = new List<string>();
            RouteInfomationLinkList item = this[group];
            if (item == null)
            {
                return null;
            }
            using (Dictionary<string, RouteInfomationLink>.KeyCollection.Enumerator enumerator = item.Keys.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string current = enumerator.Current;
                    linkIDs.Add(current);
                }
            }
            GC.KeepAlive(this);
            return linkIDs;
        }
        
        /// <summary>
        /// Scans format for link tokens shaped as header, ID, colon, option, colon, label, closing
        /// tag. A format with no header comes back unchanged. Any malformed token or unknown ID
        /// makes the whole result null. Text outside the tokens is copied through as it is.
        /// </summary>
        public string ToLegitimateFormat(string group, string format)
        {
            int endIndex;
            List<string> linkIDs = this.GetLinkIDs(group);
            // The header is 23 characters long, which is how idStart below reaches the first
            // character of the ID.
            string linkHeader = "{#Link#}:{#EntityID/#}:";
            string result = "";
            int startIndex = format.IndexOf(linkHeader);
            if (startIndex < 0)
            {
                GC.KeepAlive(this);
                return format;
            }
            result = format.Substring(0, startIndex);
            while (true)
            {
                // The closing tag is searched from the token start. Adding 9, the length of
                // "{#/Link#}", moves endIndex just past it, so the text between tokens begins
                // there.
                endIndex = format.IndexOf("{#/Link#}", startIndex);
                if (endIndex == -1)
                {
                    return null;
                }
                endIndex = endIndex + 9;
                int idStart = linkHeader.Length + startIndex;
                int idEnd = format.IndexOf(":", idStart);
                if (idEnd == -1)
                {
                    return null;
                }
                // Example: "A{#Link#}:{#EntityID/#}:Route.Height:b:H{#/Link#}Z" gives startIndex
                // 1, idStart 24, linkID "Route.Height" and option "b". If that ID is in the
                // group's link list, the token is rebuilt unchanged, and the trailing "Z" is
                // appended after the loop.
                string linkID = format.Substring(idStart, idEnd - idStart);
                int optionStart = idEnd + 1;
                int optionEnd = format.IndexOf(":", optionStart);
                if (optionEnd == -1)
                {
                    return null;
                }
                string option = format.Substring(optionStart, optionEnd - optionStart);
                // An empty option, as in "ID::label", is normalised to "a".
                if (string.IsNullOrEmpty(option))
                {
                    option = "a";
                }

                // A known ID is rebuilt from its own parts. The Substring from optionEnd up to
                // endIndex keeps the original ":label{#/Link#}" tail.
                if (linkIDs != null && linkIDs.Contains(linkID))
                {
                    object[] parts = new object[] { "{#Link#}:{#EntityID/#}:", linkID, ":", option, format.Substring(optionEnd, endIndex - optionEnd) };
                    result = string.Concat(result, string.Concat(parts));
                }
                else if (linkID == "Route.FL+Height")
                {
                    object[] parts = new object[] { "FL{#Link#}:{#EntityID/#}:Route.Height:", option, ":", "高さ", "{#/Link#}" };
                    result = string.Concat(result, string.Concat(parts));
                }
                else if (linkID == "Route.FL+TopHeight")
                {
                    object[] parts = new object[] { "FL{#Link#}:{#EntityID/#}:Route.TopHeight:", option, ":", "天端高さ", "{#/Link#}" };
                    result = string.Concat(result, string.Concat(parts));
                }
                else if (linkID == "Route.FL+BottomHeight")
                {
                    object[] parts = new object[] { "FL{#Link#}:{#EntityID/#}:Route.BottomHeight:", option, ":", "下端高さ", "{#/Link#}" };
                    result = string.Concat(result, string.Concat(parts));
                }
                else if (linkID == "Route.FL+TopHeightWithInsulation" && (group == "Pipe" || group == "Duct"))
                {
                    object[] parts = new object[] { "FL{#Link#}:{#EntityID/#}:Route.TopHeightWithInsulation:", option, ":", "天端高さ(保温含む)", "{#/Link#}" };
                    result = string.Concat(result, string.Concat(parts));
                }
                else if (linkID == "Route.FL+BottomHeightWithInsulation" && (group == "Pipe" || group == "Duct"))
                {
                    object[] parts = new object[] { "FL{#Link#}:{#EntityID/#}:Route.BottomHeightWithInsulation:", option, ":", "下端高さ(保温含む)", "{#/Link#}" };
                    result = string.Concat(result, string.Concat(parts));
                }
                else if (linkID == "Route.BaseFloor+Height")
                {
                    object[] parts = new object[] { "{#Link#}:{#EntityID/#}:Route.BaseFloorName:a:", "基準フロア", "{#/Link#}{#Link#}:{#EntityID/#}:Route.Height:", option, ":", "高さ", "{#/Link#}" };
                    result = string.Concat(result, string.Concat(parts));
                }
                else if (linkID == "Route.BaseFloor+TopHeight")
                {
                    object[] parts = new object[] { "{#Link#}:{#EntityID/#}:Route.BaseFloorName:a:", "基準フロア", "{#/Link#}{#Link#}:{#EntityID/#}:Route.TopHeight:", option, ":", "天端高さ", "{#/Link#}" };
                    result = string.Concat(result, string.Concat(parts));
                }
                else if (linkID == "Route.BaseFloor+BottomHeight")
                {
                    object[] parts = new object[] { "{#Link#}:{#EntityID/#}:Route.BaseFloorName:a:", "基準フロア", "{#/Link#}{#Link#}:{#EntityID/#}:Route.BottomHeight:", option, ":", "下端高さ", "{#/Link#}" };
                    result = string.Concat(result, string.Concat(parts));
                }
                else if (linkID == "Route.BaseFloor+TopHeightWithInsulation" && (group == "Pipe" || group == "Duct"))
                {
                    object[] parts = new object[] { "{#Link#}:{#EntityID/#}:Route.BaseFloorName:a:", "基準フロア", "{#/Link#}{#Link#}:{#EntityID/#}:Route.TopHeightWithInsulation:", option, ":", "天端高さ(保温含む)", "{#/Link#}" };
                    result = string.Concat(result, string.Concat(parts));
                }
                else if (linkID == "Route.BaseFloor+BottomHeightWithInsulation" && (group == "Pipe" || group == "Duct"))
                {
                    object[] parts = new object[] { "{#Link#}:{#EntityID/#}:Route.BaseFloorName:a:", "基準フロア", "{#/Link#}{#Link#}:{#EntityID/#}:Route.BottomHeightWithInsulation:", option, ":", "下端高さ(保温含む)", "{#/Link#}" };
                    result = string.Concat(result, string.Concat(parts));
                }
                else
                {
                    return null;
                }

                // The next search starts past the closing tag just handled. The literal text
                // between the two tokens is appended before the loop processes the next token.
                startIndex = format.IndexOf(linkHeader, endIndex);
                if (startIndex == -1)
                {
                    break;
                }
                result = string.Concat(result, format.Substring(endIndex, startIndex - endIndex));
            }

            // After the last token, everything past its closing tag is appended as it is.
            result = string.Concat(result, format.Substring(endIndex));
            GC.KeepAlive(this);
            return result;
        }
    }

    /// <summary>
    /// One format entry of a local setting. format is the current text and orgFormat the baseline
    /// it came from. deleted marks an entry removed by the user that is kept so that its original
    /// can still be matched.
    /// </summary>
    public class RouteInformationLocalSettingItem
    {
        private string format;

        private string alignment;

        private bool deleted;

        private string orgFormat;

        public RouteInformationLocalSettingItem()
        {
        }

        /// <summary>
        /// An empty stored format reads back as a fixed label, not an empty string. Copy and Save
        /// use the raw field, so the emptiness itself is preserved.
        /// </summary>
        public string Format
        {
            get
            {
                if (string.IsNullOrEmpty(this.format))
                {
                    return "未設定";
                }
                string currentFormat = this.format;
                GC.KeepAlive(this);
                return currentFormat;
            }
            set
            {
                this.format = value;
            }
        }

        /// <summary>
        /// An empty alignment reads as "LeftTop", which is the value every alignment fallback in
        /// this file uses.
        /// </summary>
        public string Alignment
        {
            get
            {
                if (string.IsNullOrEmpty(this.alignment))
                {
                    return "LeftTop";
                }
                string currentAlignment = this.alignment;
                GC.KeepAlive(this);
                return currentAlignment;
            }
            set
            {
                this.alignment = value;
            }
        }

        public bool Deleted
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.deleted;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.deleted = value;
            }
        }

        /// <summary>
        /// True when no original format was loaded or set. Deleted items in that state skip the
        /// duplicate filtering in Load and Save.
        /// </summary>
        public bool EmptyOrgFormat
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool isEmpty = string.IsNullOrEmpty(this.orgFormat);
                GC.KeepAlive(this);
                return isEmpty;
            }
        }

        /// <summary>
        /// Uses ordinal string equality and never matches when this item has no original, so two
        /// items with empty originals are not equal. item must be non-null whenever this item has
        /// an original.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEqualOrgFormat(RouteInformationLocalSettingItem item)
        {
            bool isEqual;
            bool hasOrgFormat = !string.IsNullOrEmpty(this.orgFormat);
            GC.KeepAlive(this);
            if (!hasOrgFormat || !(this.orgFormat == item.orgFormat))
            {
                isEqual = false;
            }
            else
            {
                isEqual = true;
            }
            GC.KeepAlive(this);
            return isEqual;
        }


        /// <summary>
        /// Copies the raw fields, not the property values, so empty format and alignment stay empty
        /// instead of becoming their defaults.
        /// </summary>
        public void Copy(RouteInformationLocalSettingItem source)
        {
            this.format = source.format;
            this.alignment = source.alignment;
            this.deleted = source.deleted;
            this.orgFormat = source.orgFormat;
        }

        public RouteInformationLocalSettingItem Clone()
        {
            RouteInformationLocalSettingItem routeInformationLocalSettingItem = new RouteInformationLocalSettingItem();
            routeInformationLocalSettingItem.Copy(this);
            return routeInformationLocalSettingItem;
        }

        /// <summary>
        /// Fills the item from an Item element. A missing Alignment attribute gives an empty
        /// string, which reads as "LeftTop".
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Load(XmlElement xmlElement)
        {
            this.alignment = xmlElement.GetAttribute("Alignment");
            XmlElement childElement = null;
            string status;
            IEnumerator enumerator;
            bool loaded;
            IDisposable disposable;
            bool noStatus = false;

            status = xmlElement.GetAttribute("Status");
            if (string.IsNullOrEmpty(status))
            {
                noStatus = true;
            }
            else
            {
                // Status is compared case-insensitively. Any value other than "deleted" leaves the
                // deleted flag as it was, which is false on a new item.
                status = status.ToLower();
                if (status == "deleted")
                {
                    this.deleted = true;
                }
            }
            loaded = false;
            enumerator = xmlElement.ChildNodes.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    childElement = enumerator.Current as XmlElement;
                    if (childElement == null)
                    {
                        continue;
                    }
                    // When an Active or Original child appears more than once, the last one wins.
                    // Finding either child is what makes Load return true.
                    if (childElement.Name == "Active")
                    {
                        this.format = childElement.InnerText;
                        loaded = true;
                    }
                    else if (childElement.Name == "Original")
                    {
                        this.orgFormat = childElement.InnerText;
                        loaded = true;
                    }
                }
            }
            finally
            {
                disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // An item with no Status attribute, an Active text and no Original takes its current
            // format as its original. Example: Active "X" with no Status gives an orgFormat of
            // "X". Save always writes Status, so this only applies to data that lacks it.
            if (!string.IsNullOrEmpty(this.format) && string.IsNullOrEmpty(this.orgFormat) && noStatus)
            {
                this.orgFormat = this.format;
            }
            return loaded;
        }

        /// <summary>
        /// Builds an Item element and appends it to xmlElement only when it carries something worth
        /// keeping. A false return means an element could not be created, and then nothing is
        /// appended.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Save(XmlDocument doc, XmlElement xmlElement, string namespaceuri)
        {
            XmlElement itemElement = doc.CreateElement("Item", namespaceuri);
            if (itemElement == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            bool hasContent = false;
            // IsDefaultAlignment decides whether the attribute is written. An alignment it treats
            // as default is left out and reads back as "LeftTop".
            if (!RouteInformationLocalSettings.IsDefaultAlignment(this.alignment))
            {
                itemElement.SetAttribute("Alignment", this.alignment);
                hasContent = true;
            }

            // Status is always written, but only "Deleted" counts as content. A plain "Normal"
            // item with nothing else is not saved.
            if (this.deleted)
            {
                itemElement.SetAttribute("Status", "Deleted");
                hasContent = true;
            }
            else
            {
                itemElement.SetAttribute("Status", "Normal");
            }

            XmlElement activeElement = doc.CreateElement("Active", namespaceuri);
            if (activeElement == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!string.IsNullOrEmpty(this.format))
            {
                activeElement.InnerText = this.format;
                hasContent = true;
            }
            // Active is appended even when empty, so the reader always finds the element. Its text
            // is set only when a format exists.
            itemElement.AppendChild(activeElement);
            bool emptyOrgFormat = string.IsNullOrEmpty(this.orgFormat);
            GC.KeepAlive(this);

            // An item with an original is always saved. Without one, the item is kept only if
            // alignment, deletion or format gave it content; otherwise true is returned and
            // nothing is appended.
            if (!emptyOrgFormat)
            {
                XmlElement originalElement = doc.CreateElement("Original", namespaceuri);
                if (originalElement == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                originalElement.InnerText = this.orgFormat;
                itemElement.AppendChild(originalElement);
            }
            else if (!hasContent)
            {
                GC.KeepAlive(this);
                return true;
            }
            xmlElement.AppendChild(itemElement);

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Makes the current format the new baseline, so IsEqualOrgFormat and the deleted-item
        /// filtering compare against it from now on.
        /// </summary>
        internal void SetOrgFormat()
        {
            this.orgFormat = this.format;
        }

        internal void ConvertFormatFrom2022()
        {
        }
    }

    [DefaultMember("Item")]
    public class RouteInformationLocalSettingItems : List<RouteInformationLocalSettingItem>
    {
        public RouteInformationLocalSettingItems()
        {
        }

        /// <summary>
        /// Adds only when no non-deleted item already has this format. New items get the "LeftTop"
        /// alignment and no original.
        /// </summary>
        public void Add(string format)
        {
            if (!this.Contains(format))
            {
                RouteInformationLocalSettingItem routeInformationLocalSettingItem = new RouteInformationLocalSettingItem();
                routeInformationLocalSettingItem.Format = format;

                routeInformationLocalSettingItem.Alignment = "LeftTop";
                this.Add(routeInformationLocalSettingItem);
            }
        }

        /// <summary>
        /// Rewrites every non-deleted item whose format equals oldFormat. Deleted items keep their
        /// text.
        /// </summary>
        public void Replace(string oldFormat, string newFormat)
        {
            List<RouteInformationLocalSettingItem>.Enumerator enumerator = GetEnumerator();
            while (enumerator.MoveNext())
            {
                RouteInformationLocalSettingItem current = enumerator.Current;
                if (!current.Deleted && current.Format == oldFormat)
                {
                    current.Format = newFormat;
                }
            }
        }

        /// <summary>
        /// Removes every deleted item whose original matches item's. Indexes are collected first
        /// and removed from the highest down, so that earlier indexes stay valid; for example, [1,
        /// 3] removes 3 and then 1.
        /// </summary>
        public void RemoveDeletedItemByOrgFormat(RouteInformationLocalSettingItem item)
        {
            List<int> indexes = new List<int>();
            for (int index = 0; index < this.Count; index++)
            {
                RouteInformationLocalSettingItem routeInformationLocalSettingItem = this[index];
                if (routeInformationLocalSettingItem.Deleted && routeInformationLocalSettingItem.IsEqualOrgFormat(item))
                {
                    indexes.Add(index);
                }
            }
            for (int position = indexes.Count - 1; position >= 0; position--)
            {
                this.RemoveAt(indexes[position]);
            }
        }

        /// <summary>
        /// Returns the visible formats in list order. Position i in the result is display index i,
        /// as used by GetAlignment and SetAlignment.
        /// </summary>
        public List<string> GetFormatList()
        {
            List<string> formatList = new List<string>();
            List<RouteInformationLocalSettingItem>.Enumerator enumerator = GetEnumerator();
            while (enumerator.MoveNext())
            {
                RouteInformationLocalSettingItem current = enumerator.Current;
                if (current.Deleted)
                {
                    continue;
                } 
                formatList.Add(current.Format);
            }
            return formatList;
        }

        /// <summary>
        /// dispIndex counts only non-deleted items. For example, with [A, B deleted, C], dispIndex
        /// 1 gives C's alignment. A dispIndex past the visible items gives "LeftTop".
        /// </summary>
        public string GetAlignment(int dispIndex)
        {
            int displayIndex = 0;
            List<RouteInformationLocalSettingItem>.Enumerator enumerator = GetEnumerator();
            while (enumerator.MoveNext())
            {
                RouteInformationLocalSettingItem current = enumerator.Current;
                if (current.Deleted)
                {
                    continue;
                }
                if (displayIndex == dispIndex)
                {
                    string alignment = current.Alignment;
                    GC.KeepAlive(this);
                    return alignment;
                }
                displayIndex = displayIndex + 1;
            }
            return "LeftTop";
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetAlignment(int dispIndex, string alignment, [MarshalAs(UnmanagedType.U1)] bool addIfNotFound)
        {
            int displayIndex = 0;
            List<RouteInformationLocalSettingItem>.Enumerator enumerator = GetEnumerator();
            while (enumerator.MoveNext())
            {
                RouteInformationLocalSettingItem current = enumerator.Current;
                if (current.Deleted)
                {
                    continue;
                }
                if (displayIndex == dispIndex)
                {
                    current.Alignment = alignment;
                    return true;
                }
                displayIndex = displayIndex + 1;
            }
            if (!addIfNotFound)
            {
                return false;
            }
            RouteInformationLocalSettingItem item = new RouteInformationLocalSettingItem();
            item.Alignment = alignment;
            this.Add(item);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(string format)
        {
            List<RouteInformationLocalSettingItem>.Enumerator enumerator = GetEnumerator();
            while (enumerator.MoveNext())
            {
                RouteInformationLocalSettingItem current = enumerator.Current;
                if (current.Deleted)
                {
                    continue;
                }
                if (current.Format == format)
                {
                    return true;
                }
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsOrgFormat(RouteInformationLocalSettingItem item)
        {
            List<RouteInformationLocalSettingItem>.Enumerator enumerator = GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.IsEqualOrgFormat(item))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clears this list first and then adds independent copies of each source item, so later
        /// edits to either list do not affect the other.
        /// </summary>
        public void Copy(RouteInformationLocalSettingItems source)
        {
            this.Clear();
            List<RouteInformationLocalSettingItem>.Enumerator enumerator = source.GetEnumerator();
            while (enumerator.MoveNext())
            {
                RouteInformationLocalSettingItem current = enumerator.Current;
                RouteInformationLocalSettingItem routeInformationLocalSettingItem = new RouteInformationLocalSettingItem();
                routeInformationLocalSettingItem.Copy(current);
                this.Add(routeInformationLocalSettingItem);
            }
        }

        public RouteInformationLocalSettingItems Clone()
        {
            RouteInformationLocalSettingItems routeInformationLocalSettingItems = new RouteInformationLocalSettingItems();
            routeInformationLocalSettingItems.Copy(this);
            return routeInformationLocalSettingItems;
        }
    }

    /// <summary>
    /// Wraps an item list plus the alignment used when no item applies. Load and Save keep at most
    /// one deleted item per original format.
    /// </summary>
    public class RouteInformationLocalSetting
    {
        private RouteInformationLocalSettingItems list;
        /// <summary>
        /// Kept empty when the value is the default, so that Save leaves out the attribute and the
        /// getter falls back to "LeftTop".
        /// </summary>
        private string notFoundAlignment;

        public RouteInformationLocalSetting()
        {
            this.list = new RouteInformationLocalSettingItems();
        }

        public RouteInformationLocalSettingItems Items
        {
            get
            {
                return this.list;
            }
        }

        public string NotFoundAlignment
        {
            get {
                if (string.IsNullOrEmpty(this.notFoundAlignment))
                {
                    return "LeftTop";
                }
                string alignment = this.notFoundAlignment;
                GC.KeepAlive(this);
                return alignment;
            }
            set
            {
                if (RouteInformationLocalSettings.IsDefaultAlignment(value))
                {
                    this.notFoundAlignment = "";
                }
                else
                {
                    this.notFoundAlignment = value;
                }
            }
        }

        /// <summary>
        /// Replaces the item list with the Item children of xmlElement. When the attribute is
        /// default or missing, notFoundAlignment keeps its earlier value. This method always
        /// returns true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Load(XmlElement xmlElement)
        {
            this.list.Clear();
            RouteInformationLocalSettingItem routeInformationLocalSettingItem;
            XmlElement itemElement = null;
            IEnumerator enumerator;
            IDisposable disposable;
            string attribute;
            RouteInformationLocalSettingItems deletedItems = new RouteInformationLocalSettingItems();
            attribute = xmlElement.GetAttribute("NotFoundAlignment");
            if (!RouteInformationLocalSettings.IsDefaultAlignment(attribute))
            {
                this.notFoundAlignment = attribute;
            }

            enumerator = xmlElement.ChildNodes.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    itemElement = enumerator.Current as XmlElement;
                    if (itemElement == null)
                    {
                        continue;
                    }
                    if (itemElement.Name != "Item")
                    {
                        continue;
                    }
                    routeInformationLocalSettingItem = new RouteInformationLocalSettingItem();
                    // Items with neither Active nor Original are dropped. Items that are not
                    // deleted are always added, even when they have equal originals.
                    if (routeInformationLocalSettingItem.Load(itemElement))
                    {
                        // Only the first deleted item for each original is kept. Later deleted
                        // items with the same original are skipped, while those without an
                        // original are all kept.
                        if (routeInformationLocalSettingItem.Deleted && !routeInformationLocalSettingItem.EmptyOrgFormat)
                        {
                            if (deletedItems.ContainsOrgFormat(routeInformationLocalSettingItem))
                            {
                                continue;
                            }
                            deletedItems.Add(routeInformationLocalSettingItem.Clone());
                        }
                        this.list.Add(routeInformationLocalSettingItem);
                    }
                }
            }
            finally
            {
                disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Save(XmlDocument doc, XmlElement xmlElement, string namespaceuri)
        {
            if (!RouteInformationLocalSettings.IsDefaultAlignment(this.notFoundAlignment))
            {
                xmlElement.SetAttribute("NotFoundAlignment", this.notFoundAlignment);
            }
            // Applies the same rule as Load: only the first deleted item per original is written.
            // Here deletedItems holds references, because it is only read for comparisons.
            RouteInformationLocalSettingItem routeInformationLocalSettingItem;
            RouteInformationLocalSettingItems deletedItems = new RouteInformationLocalSettingItems();
            List<RouteInformationLocalSettingItem>.Enumerator enumerator = this.list.GetEnumerator();
            while (enumerator.MoveNext())
            {
                routeInformationLocalSettingItem = enumerator.Current;
                if (routeInformationLocalSettingItem.Deleted && !routeInformationLocalSettingItem.EmptyOrgFormat)
                {
                    if (deletedItems.ContainsOrgFormat(routeInformationLocalSettingItem))
                    {
                        continue;
                    }
                    deletedItems.Add(routeInformationLocalSettingItem);
                }
                // Stops at the first item that cannot be built. Items saved before it stay
                // appended to xmlElement.
                if (!routeInformationLocalSettingItem.Save(doc, xmlElement, namespaceuri))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Appends copies of source items whose format is not already visible here and whose
        /// original matches no item here. Deleted source items are eligible too.
        /// </summary>
        public void AddIfNothing(RouteInformationLocalSetting source)
        {
            RouteInformationLocalSettingItem current;
            List<RouteInformationLocalSettingItem>.Enumerator enumerator = source.list.GetEnumerator();
            while (enumerator.MoveNext())
            {
                current = enumerator.Current;
                if (!this.list.Contains(current.Format) && !this.list.ContainsOrgFormat(current))
                {
                    RouteInformationLocalSettingItem routeInformationLocalSettingItem = new RouteInformationLocalSettingItem();
                    routeInformationLocalSettingItem.Copy(current);
                    this.list.Add(routeInformationLocalSettingItem);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Replaces only the item list, with a deep copy. notFoundAlignment keeps its current
        /// value.
        /// </summary>
        public void Copy(RouteInformationLocalSetting source)
        {
            this.list = source.list.Clone();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The new instance gets a deep copy of the items but a default notFoundAlignment, so its
        /// NotFoundAlignment reads "LeftTop".
        /// </summary>
        public RouteInformationLocalSetting Clone()
        {
            RouteInformationLocalSetting routeInformationLocalSetting = new RouteInformationLocalSetting();
            routeInformationLocalSetting.list = this.list.Clone();
            GC.KeepAlive(routeInformationLocalSetting);
            return routeInformationLocalSetting;
        }
    }

}
