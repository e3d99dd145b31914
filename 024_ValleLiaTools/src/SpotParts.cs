/*
 * Holds an in-memory tree of groups, tabs and infos, builds it from XML and writes part of it
 * back. SpotPartsGroup.Load reads each SpotPartsTab element into tab-level defaults and then hands
 * the element's children to SpotPartsTab.Load. That method builds one SpotPartsInfo per
 * SpotPartsInfo element, and each empty attribute inherits the tab's default. AddTab and AddInfo
 * set the Group and Tab back-references, and Delete and the Folder lookup reach the shared
 * SpotPartsItems images, assembly path and folders through them. Tab deletion cascades to each
 * info, which removes its image, .png file and folder before unlinking itself from its tab.
 */
using System.Xml;
using System.Collections.Generic;
using System.IO;
using ValleLia.Math;
using System;

namespace ValleLia.Tools
{
    /// <summary>
    /// One entry of a tab, holding its path lists and its display and pen settings.
    /// SpotPartsTab.Load fills it, and it answers path queries for a given SubID or path.
    /// </summary>
    [Serializable]
	public class SpotPartsInfo
    {
		/// <summary>
		/// SpotPartsTab.Load first adds an entry with an empty Path, built from the info element's
		/// own angle attributes, and then one entry per AnglePath element. The AnglePath indexer
		/// picks among them by longest prefix.
		/// </summary>
		internal List<SpotPartsAnglePath> anglePaths;
		/// <summary>
		/// Each entry has an optional SubID, and get_DefaultPath matches against it; a missing
		/// SubID attribute loads as an empty string.
		/// </summary>
		internal List<SpotPartsPath> defaultPaths;
		/// <summary>
		/// This list is searched by get_BasePath with the same SubID rules as defaultPaths.
		/// </summary>
		internal List<SpotPartsPath> basePaths;
		/// <summary>
		/// Only Path is filled for these entries. IsInvalidateBasePath matches them exactly or as a
		/// parent folder ending in a backslash.
		/// </summary>
		internal List<SpotPartsPath> invalidateBasePaths;
		/// <summary>
		/// ItemPathArray exposes these only as a copied array.
		/// </summary>
		internal List<string> itemPaths;
		/// <summary>
		/// IsInvalidateItemPath compares against these by exact equality, with no prefix match.
		/// </summary>
		internal List<string> invalidateItemPaths;
        /// <summary>
        /// Set by AddInfo, InsertInfo and Load. Delete and the Folder getter reach the shared items
        /// through Tab.Group.Infos.Items.
        /// </summary>
        public SpotPartsTab Tab;

        public string ID;
        public string SubKey;
        public string Title;
        /// <summary>
        /// Kept as the raw attribute text; it is not parsed.
        /// </summary>
        public string PathCount;
        public int AlignmentIndex;
        public string AlignmentKey;
        public bool ShowSingleMode;
        public bool Connect;

        public string SubPartsBasePath;
        public string SubPartsDefaultLayer;
        public string SubPartsDefaultLayerGroup;
        /// <summary>
        /// Load sets this to true unless the attribute is exactly "False", so a missing attribute
        /// gives true.
        /// </summary>
        public bool EnabledEdit;

        public string FolderID;
        /// <summary>
        /// This field and the settings below it take the info element's attribute when it is
        /// non-empty; otherwise they copy the matching default of the owning tab during Load.
        /// </summary>
        public int HeightPanelType;
        public bool IsSpot;
        public bool ShowAlignmentPanel;
        public bool ShowSizeChange;
        public string TabCtrlType;
        public string TabCtrlClass;
        public string DefaultLayer;
        public string DefaultLayerGroup;
        public int DefaultPenColor;
        public int DefaultPenWidth;
        public int DefaultPenPattern;
        public int DefaultSinglePenWidth;
        public int DefaultSinglePenPattern;

		/// <summary>
		/// The lists start out empty so that Load can add to them without null checks.
		/// </summary>
		public SpotPartsInfo()
		{
			anglePaths = new System.Collections.Generic.List<SpotPartsAnglePath>();
			defaultPaths = new System.Collections.Generic.List<SpotPartsPath>();
			basePaths = new System.Collections.Generic.List<SpotPartsPath>();
			invalidateBasePaths = new System.Collections.Generic.List<SpotPartsPath>();
			itemPaths = new System.Collections.Generic.List<string>();
			invalidateItemPaths = new System.Collections.Generic.List<string>();
		}
		/// <summary>
		/// 関連付け文字
		/// </summary>
		public string[] ItemPathArray
		{
			get
			{
				// ToArray returns a new array, so changing it does not alter itemPaths.
				string[] paths = itemPaths.ToArray();
				// GC.KeepAlive only keeps this object reachable up to this call and does not
				// affect the result; the same call recurs throughout these classes.
				GC.KeepAlive(this);
				return paths;
			}
    	}
        /// <summary>
        /// Scans basePaths in order. An entry with an empty SubID wins at once when subID is also
        /// empty, and an exact SubID match wins and stops the scan. Otherwise the first empty-SubID
        /// entry becomes a fallback, which a later exact match can still override. Example: entries
        /// ("", "A") and ("x", "B"): subID "x" gives "B", subID "y" gives "A". With no match and no
        /// empty-SubID entry the result is "".
        /// </summary>
        public string get_BasePath(string subID)
        {
            SpotPartsPath anglepath;
            string path = "";
            foreach (SpotPartsPath anglepath2 in basePaths)
            {
                anglepath = anglepath2;
                if (string.IsNullOrEmpty(anglepath.SubID) && string.IsNullOrEmpty(subID))
                {
                    path = anglepath.Path;
                    break;
                }
				else if (anglepath.SubID == subID)
                {
                    path = anglepath.Path;
                    break;
                }
				else if (string.IsNullOrEmpty(anglepath.SubID) && string.IsNullOrEmpty(path))
				{
                    path = anglepath.Path;
                }
            }
            GC.KeepAlive(this);
            return path;
        }

        /// <summary>
        /// Uses the same matching rules as get_BasePath, but over defaultPaths. Example: entries
        /// ("x", "P") and ("", "Q") with subID "x" return "P" at the first entry; subID "z" returns
        /// "Q".
        /// </summary>
        public string get_DefaultPath(string subID)
        {
            SpotPartsPath anglepath;
            string path = "";
            foreach (SpotPartsPath anglepath2 in defaultPaths)
            {
                anglepath = anglepath2;
                if (string.IsNullOrEmpty(anglepath.SubID) && string.IsNullOrEmpty(subID))
                {
                    path = anglepath.Path;
                    break;
                }
                else if (anglepath.SubID == subID)
                {
                    path = anglepath.Path;
                    break;
                }
                else if (string.IsNullOrEmpty(anglepath.SubID) && string.IsNullOrEmpty(path))
                {
                    path = anglepath.Path;
                }
            }
            GC.KeepAlive(this);
            return path;
        }

        /// <summary>
        /// Returns the angle entry whose Path is the longest prefix of the argument, or null when
        /// none matches. An empty argument picks the last entry whose Path is empty. Because
        /// StartsWith("") is true, the empty-Path entry that Load adds matches any non-empty path
        /// and so acts as the fallback. Example: entries "", "Parts\Door" and "Parts" with the
        /// argument "Parts\Door\1" select "", then "Parts\Door" (length 10), and then skip "Parts"
        /// (length 5).
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("AnglePath")]
		public SpotPartsAnglePath this[string path]
		{
			get
			{
				SpotPartsAnglePath anglepath;
				SpotPartsAnglePath anglepath2 = null;
				foreach (SpotPartsAnglePath anglepath3 in anglePaths)
				{
					anglepath = anglepath3;
					if (string.IsNullOrEmpty(path) && string.IsNullOrEmpty(anglepath.Path))
					{
						anglepath2 = anglepath;
					}
					else if (!string.IsNullOrEmpty(path) && path.StartsWith(anglepath.Path))
					{
						// Using >= keeps the earlier entry when two prefixes are the same length.
						// The match is not bounded at a backslash, so "Parts" also matches
						// "PartsX".
						if (anglepath2 != null && anglepath2.Path.Length >= anglepath.Path.Length)
						{
							continue;
						}
						anglepath2 = anglepath;
					}
				}
				GC.KeepAlive(this);
				return anglepath2;
			}
		}
		/// <summary>
		/// Returns false for a null or empty path. Otherwise it returns true when the path equals
		/// an entry or lies below it: with entry "A", both "A" and "A\B" are true, but "AB" is
		/// false because of the backslash added to the prefix.
		/// </summary>
		public bool IsInvalidateBasePath(string path)
		{
			if (!string.IsNullOrEmpty(path))
			{
				SpotPartsPath anglepath2;
				foreach (SpotPartsPath anglepath in invalidateBasePaths)
				{
					anglepath2 = anglepath;
					if (path == anglepath2.Path)
					{
						GC.KeepAlive(this);
						return true;
					}
					if (path.StartsWith(anglepath2.Path + "\\"))
					{
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Returns true only when the path equals an entry exactly; a null or empty path is always
		/// false.
		/// </summary>
		public bool IsInvalidateItemPath(string path)
		{
			if (!string.IsNullOrEmpty(path))
			{
				string anglepath2;
				foreach (string anglepath in invalidateItemPaths)
				{
					anglepath2 = anglepath;
					if (path == anglepath2)
					{
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Writes only the ID, Title and FolderID attributes. The paths, pen settings and other
		/// values that Load reads are not written by this method.
		/// </summary>
		public void Save(XmlDocument doc, XmlElement xmlElement)
        {
            xmlElement.SetAttribute("ID", ID);
            xmlElement.SetAttribute("Title", Title);
            xmlElement.SetAttribute("FolderID", FolderID);

            GC.KeepAlive(this);
        }
        public override string ToString()
        {
            return Title;
        }
		/// <summary>
		/// Runs in a fixed order. It first drops the image entry and deletes the png file, whose
		/// path is AssemblyPath followed by "Images\", the ID and ".png" (so AssemblyPath must end
		/// with a separator), and it ignores any file error. It then deletes the folder while
		/// FolderID is still set, removes the info from its tab, and finally clears FolderID.
		/// </summary>
		public void Delete()
        {
            SpotPartsFolder folder;
            SpotPartsTab tab;
            Images images = Tab.Group.Infos.Items.ListImages;
            if (images != null)
            {
                images.Remove(ID);
                string path = Tab.Group.Infos.Items.AssemblyPath + "Images\\" + ID + ".png";
                if (File.Exists(path))
                {
                    try
                    {
                        File.Delete(path);
                    }
                    catch(Exception)
                    {

                    }
                }
            }
            // Folder is read here, before FolderID is cleared below, because the getter looks the
            // folder up by FolderID.
            folder = Folder;
			if (folder != null)
			{
				folder.Delete();
			}
			tab = Tab;
			if (tab != null)
			{
				// RemoveInfo matches by ID, so the first info in the tab with this ID is removed.
				tab.RemoveInfo(this);
			}
			// Once this is cleared, Folder on this instance returns null.
			FolderID = "";
        }
		/// <summary>
		/// Returns null when FolderID is empty or when the lookup throws for any reason, including
		/// a null Tab, because the exception is swallowed.
		/// </summary>
		public SpotPartsFolder Folder
		{
			get
			{
				SpotPartsFolder folder = null;
				try
				{
					if (!string.IsNullOrEmpty(FolderID))
					{
						folder = Tab.Group.Infos.Items.FindFolder(FolderID);
					}
				}
				catch (Exception)
				{

				}
                GC.KeepAlive(this);
                return folder;
			}
		}
		/// <summary>
		/// Returns true only when the folder resolves and its Count is above zero.
		/// </summary>
		public bool ExistFolder()
		{
            SpotPartsFolder folder = Folder;
			if (folder != null)
            {
                bool ret = folder.Count > 0;
                GC.KeepAlive(this);
                return ret;
			}
            GC.KeepAlive(this);
            return false;
        }
	}
    /// <summary>
    /// An ordered list of infos plus tab-level defaults. SpotPartsGroup.Load sets those defaults
    /// before calling Load, so that infos without their own attributes can inherit them.
    /// </summary>
    [Serializable]
    public class SpotPartsTab
    {
        private List<SpotPartsInfo> infos;

        public SpotPartsGroup Group;
        public string TabID;
        public string TabTitle;
        public string LayerType;
		/// <summary>
		/// These internal defaults are filled by SpotPartsGroup.Load. rotateButtonType is read
		/// there but is not copied to infos in this code.
		/// </summary>
		internal int heightPanelType;
		internal int rotateButtonType;
        internal bool isSpot;
        internal bool showAlignmentPanel;
        internal bool showSizeChange;
        internal string tabCtrlType;
        internal string tabCtrlClass;
        internal string defaultLayer;
        internal string defaultLayerGroup;
        internal int defaultPenColor;
        internal int defaultPenWidth;
        internal int defaultPenPattern;
        internal int defaultSinglePenWidth;
        internal int defaultSinglePenPattern;
        public SpotPartsTab()
        {
            infos = new List<SpotPartsInfo>();
        }
        /// <summary>
        /// アイテム (ID)
        /// </summary>
        public SpotPartsInfo this[string id]
        {
            get
            {
                foreach (SpotPartsInfo info in this)
                {
                    if (info.ID == id)
                    {
                        return info;
                    }
                }
                GC.KeepAlive(this);
                return null;
            }
        }
        /// <summary>
        /// アイテム (Index)
        /// </summary>
        public SpotPartsInfo this[int index]
        {
            get
            {
                SpotPartsInfo ret = infos[index];
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// 数
        /// </summary>
        public int Count
        {
            get
            {
                int ret = infos.Count;
                GC.KeepAlive(this);
                return ret;
            }
        }
        public override string ToString()
        {
            return TabTitle;
        }
        /// <summary>
        /// Only element nodes named SpotPartsInfo are read; text, comments and other elements are
        /// skipped. Infos are appended in document order, and existing ones are not cleared, so
        /// loading twice adds duplicates.
        /// </summary>
        public void Load(XmlNodeList nodes)
        {
            foreach (XmlNode docEle in nodes)
            {
                if (docEle is XmlElement)
                {
                    if (docEle.Name == "SpotPartsInfo")
                    {
                        XmlElement elm = (XmlElement)docEle;
                        SpotPartsInfo info = new SpotPartsInfo();
                        info.Tab = this;
                        info.ID = elm.GetAttribute("ID");
                        info.FolderID = elm.GetAttribute("FolderID");
                        info.Title = elm.GetAttribute("Title");
						info.PathCount = elm.GetAttribute("PathCount");
						// A boolean attribute counts as true only for the exact text "True";
						// "true" or "1" gives false.
						info.ShowSingleMode = elm.GetAttribute("ShowSingleMode") == "True";
                        info.Connect = elm.GetAttribute("Connect") == "True";
                        info.AlignmentIndex = StringConvert.ToInt32(elm.GetAttribute("AlignmentIndex"));
                        info.EnabledEdit = elm.GetAttribute("EnabledEdit") != "False";
						// Each setting from here on follows the same rule: an empty or missing
						// attribute inherits the tab default, and any other value is used.
						// Example: with a tab DefaultPenWidth of 3, an info without the attribute
						// gets 3 and one with "5" gets 5. For the boolean settings, a present
						// attribute other than "True" gives false even when the tab default is
						// true.
						if (string.IsNullOrEmpty(elm.GetAttribute("HeightPanelType")))
                        {
                            info.HeightPanelType = heightPanelType;
                        }
                        else
                        {
                            info.HeightPanelType = StringConvert.ToInt32(elm.GetAttribute("HeightPanelType"));
                        }
                        if (string.IsNullOrEmpty(elm.GetAttribute("IsSpot")))
                        {
                            info.IsSpot = isSpot;
                        }
                        else
                        {
                            info.IsSpot = elm.GetAttribute("IsSpot") == "True";
                        }
                        if (string.IsNullOrEmpty(elm.GetAttribute("ShowAlignmentPanel")))
                        {
                            info.ShowAlignmentPanel = showAlignmentPanel;
                        }
                        else
                        {
                            info.ShowAlignmentPanel = elm.GetAttribute("ShowAlignmentPanel") == "True";
                        }
                        if (string.IsNullOrEmpty(elm.GetAttribute("ShowSizeChange")))
                        {
                            info.ShowSizeChange = showSizeChange;
                        }
                        else
                        {
                            info.ShowSizeChange = elm.GetAttribute("ShowSizeChange") == "True";
                        }
                        if (string.IsNullOrEmpty(elm.GetAttribute("TabCtrlType")))
                        {
                            info.TabCtrlType = tabCtrlType;
                        }
                        else
                        {
                            info.TabCtrlType = elm.GetAttribute("TabCtrlType");
                        }
                        if (string.IsNullOrEmpty(elm.GetAttribute("TabCtrlClass")))
                        {
                            info.TabCtrlClass = tabCtrlClass;
                        }
                        else
                        {
                            info.TabCtrlClass = elm.GetAttribute("TabCtrlClass");
                        }
                        if (string.IsNullOrEmpty(elm.GetAttribute("DefaultLayer")))
                        {
                            info.DefaultLayer = defaultLayer;
                        }
                        else
                        {
                            info.DefaultLayer = elm.GetAttribute("DefaultLayer");
                        }
                        if (string.IsNullOrEmpty(elm.GetAttribute("DefaultLayerGroup")))
                        {
                            info.DefaultLayerGroup = defaultLayerGroup;
                        }
                        else
                        {
                            info.DefaultLayerGroup = elm.GetAttribute("DefaultLayerGroup");
                        }
                        if (string.IsNullOrEmpty(elm.GetAttribute("DefaultPenColor")))
                        {
                            info.DefaultPenColor = defaultPenColor;
                        }
                        else
                        {
                            info.DefaultPenColor = StringConvert.ToInt32(elm.GetAttribute("DefaultPenColor"));
                        }
                        if (string.IsNullOrEmpty(elm.GetAttribute("DefaultPenWidth")))
                        {
                            info.DefaultPenWidth = defaultPenWidth;
                        }
                        else
                        {
                            info.DefaultPenWidth = StringConvert.ToInt32(elm.GetAttribute("DefaultPenWidth"));
                        }
                        if (string.IsNullOrEmpty(elm.GetAttribute("DefaultPenPattern")))
                        {
                            info.DefaultPenPattern = defaultPenPattern;
                        }
                        else
                        {
                            info.DefaultPenPattern = StringConvert.ToInt32(elm.GetAttribute("DefaultPenPattern"));
                        }
                        if (string.IsNullOrEmpty(elm.GetAttribute("DefaultSinglePenWidth")))
                        {
                            info.DefaultSinglePenWidth = defaultSinglePenWidth;
                        }
                        else
                        {
                            info.DefaultSinglePenWidth = StringConvert.ToInt32(elm.GetAttribute("DefaultSinglePenWidth"));
                        }
                        if (string.IsNullOrEmpty(elm.GetAttribute("DefaultSinglePenPattern")))
                        {
                            info.DefaultSinglePenPattern = defaultSinglePenPattern;
                        }
                        else
                        {
                            info.DefaultSinglePenPattern = StringConvert.ToInt32(elm.GetAttribute("DefaultSinglePenPattern"));
                        }
                        XmlElement anglepath;
                        // The XmlElement indexer returns only the first direct child with this
                        // name. AlignmentKey stays unset when no such child exists.
                        anglepath = elm["AlignmentKey"];
                        if (anglepath != null)
                        {
                            info.AlignmentKey = anglepath.InnerText;
                        }
                        // GetElementsByTagName searches all descendants, not only direct children,
                        // so nested BasePath elements are also collected in document order. The
                        // same applies to the other path lists below.
                        XmlNodeList elements = elm.GetElementsByTagName("BasePath");
                        if (elements != null && elements.Count > 0)
                        {
                            foreach (XmlElement element in elements)
                            {
                                SpotPartsPath path = new SpotPartsPath();
                                path.Path = element.InnerText;
                                // A missing SubID attribute gives "", which get_BasePath treats as
                                // the generic entry.
                                path.SubID = element.GetAttribute("SubID");
                                info.basePaths.Add(path);

                            }
                        }
                        elements = elm.GetElementsByTagName("ItemPath");
                        if (elements != null && elements.Count > 0)
                        {
                            foreach (XmlElement element in elements)
                            {
                                info.itemPaths.Add(element.InnerText);
                            }
                        }
                        elements = elm.GetElementsByTagName("InvalidateBasePath");
                        if (elements != null && elements.Count > 0)
                        {
                            foreach (XmlElement element in elements)
                            {
                                // Invalidation entries get no SubID, and only their Path is used
                                // by IsInvalidateBasePath.
                                SpotPartsPath path = new SpotPartsPath();
                                path.Path = element.InnerText;
                                info.invalidateBasePaths.Add(path);

                            }
                        }
                        elements = elm.GetElementsByTagName("InvalidateItemPath");
                        if (elements != null && elements.Count > 0)
                        {
                            foreach (XmlElement element in elements)
                            {
                                info.invalidateItemPaths.Add(element.InnerText);
                            }
                        }
                        elements = elm.GetElementsByTagName("DefaultPath");
                        if (elements != null && elements.Count > 0)
                        {
                            foreach (XmlElement element in elements)
                            {
                                SpotPartsPath path = new SpotPartsPath();
                                path.Path = element.InnerText;
                                path.SubID = element.GetAttribute("SubID");
                                info.defaultPaths.Add(path);

                            }
                        }
                        // Only the first direct SubParts child is read: its text becomes the
                        // sub-parts base path and its two attributes become the layer defaults.
                        anglepath = elm["SubParts"];
                        if (anglepath != null)
                        {
                            info.SubPartsBasePath = anglepath.InnerText;
                            info.SubPartsDefaultLayer = anglepath.GetAttribute("DefaultLayer");
                            info.SubPartsDefaultLayerGroup = anglepath.GetAttribute("DefaultLayerGroup");
                        }
                        // This root entry with an empty Path, built from the info element's own
                        // angle attributes, is added before any AnglePath entry. The AnglePath
                        // indexer then falls back to it for any path that no longer prefix
                        // matches.
                        SpotPartsAnglePath path2 = new SpotPartsAnglePath();
                        path2.Path = "";
                        path2.AngleAxisX = StringConvert.ToDouble(elm.GetAttribute("AngleAxisX"));
                        path2.AngleAxisY = StringConvert.ToDouble(elm.GetAttribute("AngleAxisY"));
                        path2.AngleAxisZ = StringConvert.ToDouble(elm.GetAttribute("AngleAxisZ"));
                        info.anglePaths.Add(path2);
                        elements = elm.GetElementsByTagName("AnglePath");
                        if (elements != null && elements.Count > 0)
                        {
                            foreach (XmlElement element in elements)
                            {
                                SpotPartsAnglePath path3 = new SpotPartsAnglePath();
                                path3.Path = element.InnerText;
                                path3.AngleAxisX = StringConvert.ToDouble(element.GetAttribute("AngleAxisX"));
                                path3.AngleAxisY = StringConvert.ToDouble(element.GetAttribute("AngleAxisY"));
                                path3.AngleAxisZ = StringConvert.ToDouble(element.GetAttribute("AngleAxisZ"));
                                info.anglePaths.Add(path3);

                            }
                        }
                        // AddInfo appends the info and sets its Tab back-reference again.
                        AddInfo(info);
                    }
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Writes the tab ID and title, then one SpotPartsInfo child per info in list order.
        /// CreateElement reads doc.DocumentElement, so the document must already have a root
        /// element. LayerType and the tab defaults are not written here.
        /// </summary>
        public void Save(XmlDocument doc, XmlElement xmlElement)
        {
            xmlElement.SetAttribute("ID", TabID);
            xmlElement.SetAttribute("Title", TabTitle);

            foreach (SpotPartsInfo info in this)
            {
				XmlElement xmlElm = doc.CreateElement("SpotPartsInfo", doc.DocumentElement.NamespaceURI);
				info.Save(doc, xmlElm);
                xmlElement.AppendChild(xmlElm);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Info(FolderID)取得
        /// </summary>
        /// <param name="folderID">FolderID</param>
        /// <returns>SpotPartsInfo</returns>
        public SpotPartsInfo FindInfoFolder(string folderID)
        {
            foreach (SpotPartsInfo info in this)
            {
                if (info.FolderID == folderID)
                {
                    return info;
                }
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// Info(ID)取得
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>SpotPartsInfo</returns>
        public SpotPartsInfo FindInfo(string id)
        {
            foreach (SpotPartsInfo info in this)
            {
                if (info.ID == id)
                {
                    return info;
                }
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// Stops at the first info whose folder exists and is non-empty; returns false for an empty
        /// tab.
        /// </summary>
        public bool ExistFolder()
        {
            foreach (SpotPartsInfo info in infos)
            {
                if (info.ExistFolder())
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Info(新規作成)
        /// </summary>
        /// <returns></returns>
        public SpotPartsInfo CreateInfo()
        {
            return SpotPartsInfos.CreateInfo(this);
        }
        /// <summary>
        /// 列挙子
        /// </summary>
        /// <returns></returns>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            System.Collections.IEnumerator ret = infos.GetEnumerator();
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// Info(追加)
        /// </summary>
        /// <param name="info"></param>
        public void AddInfo(SpotPartsInfo info)
        {
            infos.Add(info);
            info.Tab = this;
        }
        /// <summary>
        /// Info(削除)
        /// </summary>
        /// <param name="info"></param>
        public void RemoveInfo(SpotPartsInfo info)
        {
            int i = 0;
            if (0 < infos.Count)
            {
                do
                {
                    string id = info.ID;
                    if (infos[i].ID == id)
                    {
                        //delete info
                        infos.RemoveAt(i);
                        break;
                    }
                    i++;

                } while (i < infos.Count);

            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// The index may range from 0 to Count; any other value makes List.Insert throw.
        /// </summary>
        public void InsertInfo(int index, SpotPartsInfo info)
        {
            infos.Insert(index, info);
            info.Tab = this;
        }
        /// <summary>
        /// Removes the tab image and its png file, ignoring file errors, then deletes every info
        /// and finally unlinks the tab from its group.
        /// </summary>
        public void Delete()
        {
            int index;
            SpotPartsGroup group;
            Images images = Group.Infos.Items.ListImages;
            if (images != null)
            {
                images.Remove(TabID);
                string path = Group.Infos.Items.AssemblyPath + "Images\\" + TabID + ".png";
                if (File.Exists(path))
                {
                    try
                    {
                        File.Delete(path);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            // Walks from the last index downward because each info's Delete calls RemoveInfo on
            // this tab and shrinks the list; counting up would skip entries or run past the end.
            index = infos.Count - 1;
            if (index >= 0)
            {
                do
                {
                    infos[index].Delete();
                    index--;
                } while (index >= 0);
            }
            // Clears any entries left after the loop.
            infos.Clear();
            group = Group;
            if (group != null)
            {
                group.RemoveTab(this);
            }
        }
    }
    /// <summary>
    /// An ordered list of tabs. Infos links to the owning SpotPartsInfos, through which the tabs
    /// and infos reach the shared items.
    /// </summary>
    [Serializable]
    public class SpotPartsGroup
	{
        private List<SpotPartsTab> tabs;

        /// <summary>
        /// This must be set before tab or info Delete runs, since those dereference
        /// Group.Infos.Items without a null check.
        /// </summary>
        public SpotPartsInfos Infos;
        public string GroupID;
        public SpotPartsGroup()
        {
            tabs = new List<SpotPartsTab>();
        }
        /// <summary>
        /// タブ (ID)
        /// </summary>
        /// <param name="tabid"></param>
        /// <returns></returns>
        public SpotPartsTab this[string tabid]
        {
            get
            {
                foreach (SpotPartsTab tab in this)
                {
                    if (tab.TabID == tabid)
                    {
                        return tab;
                    }
                }
                GC.KeepAlive(this);
                return null;
            }
        }
        /// <summary>
        /// タブ (Index)
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public SpotPartsTab this[int index]
        {
            get
            {
                SpotPartsTab ret = tabs[index];
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// Items
        /// </summary>
        public SpotPartsItems Items
        {
            get
            {
                SpotPartsItems ret = null;
                var infos = Infos;
                if (infos != null)
                {
                    ret = infos.Items;
                }
                return ret;
            }
        }

        /// <summary>
        /// 数
        /// </summary>
        public int Count
        {
            get
            {
                int ret = tabs.Count;
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// Only SpotPartsTab elements are read. Their attributes are copied into the tab defaults
        /// before tab.Load runs, so infos inherit the right values. Tabs are appended in document
        /// order and are not cleared first.
        /// </summary>
        public void Load(XmlNodeList nodes)
        {
            foreach (XmlNode docEle in nodes)
            {
                if (docEle is XmlElement)
                {
                    if (docEle.Name == "SpotPartsTab")
                    {
                        XmlElement elm = (XmlElement)docEle;
                        SpotPartsTab tab = new SpotPartsTab();
                        tab.TabID = elm.GetAttribute("ID");
                        tab.TabTitle = elm.GetAttribute("Title");
                        tab.LayerType = elm.GetAttribute("LayerType");
                        // Numbers go through StringConvert.ToInt32, and booleans are true only for
                        // the exact text "True".
                        tab.heightPanelType = StringConvert.ToInt32(elm.GetAttribute("HeightPanelType"));
                        tab.rotateButtonType = StringConvert.ToInt32(elm.GetAttribute("RotateButtonType"));
                        tab.isSpot = elm.GetAttribute("IsSpot") == "True";
                        tab.showAlignmentPanel = elm.GetAttribute("ShowAlignmentPanel") == "True";
                        tab.showSizeChange = elm.GetAttribute("ShowSizeChange") == "True";
                        tab.tabCtrlType = elm.GetAttribute("TabCtrlType");
                        tab.tabCtrlClass = elm.GetAttribute("TabCtrlClass");
                        tab.defaultLayer = elm.GetAttribute("DefaultLayer");
                        tab.defaultLayerGroup = elm.GetAttribute("DefaultLayerGroup");
                        tab.defaultPenColor = StringConvert.ToInt32(elm.GetAttribute("DefaultPenColor"));
                        tab.defaultPenWidth = StringConvert.ToInt32(elm.GetAttribute("DefaultPenWidth"));
                        tab.defaultPenPattern = StringConvert.ToInt32(elm.GetAttribute("DefaultPenPattern"));
                        tab.defaultSinglePenWidth = StringConvert.ToInt32(elm.GetAttribute("DefaultSinglePenWidth"));
                        tab.defaultSinglePenPattern = StringConvert.ToInt32(elm.GetAttribute("DefaultSinglePenPattern"));
                        // Only the direct children are passed, so SpotPartsInfo elements must sit
                        // directly under the tab element.
                        tab.Load(elm.ChildNodes);
                        AddTab(tab);
                    }
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Save
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="xmlElement"></param>
        public void Save(XmlDocument doc, XmlElement xmlElement)
        {
            xmlElement.SetAttribute("ID", GroupID);

            foreach (SpotPartsTab tab in this)
            {
                XmlElement xmlElm = doc.CreateElement("SpotPartsTab", doc.DocumentElement.NamespaceURI);
                tab.Save(doc, xmlElm);
                xmlElement.AppendChild(xmlElm);
            }
            GC.KeepAlive(this);
        }
		/// <summary>
		/// Infoを含んだTabの検索(FolderID)
		/// </summary>
		/// <param name="folderID">FolderID</param>
		/// <returns>SpotPartsInfo</returns>
		public SpotPartsInfo FindInfoFolder(string folderID)
		{
			foreach (SpotPartsTab tab in this)
			{
				SpotPartsInfo info = tab.FindInfoFolder(folderID);
				if (info != null)
				{
					return info;
				}
			}
			GC.KeepAlive(this);
			return null;
		}
		/// <summary>
		/// Infoを含んだTabの検索(ID)
		/// </summary>
		/// <param name="id">ID</param>
		/// <returns>SpotPartsInfo</returns>
		public SpotPartsInfo FindInfo(string id)
        {
            foreach (SpotPartsTab tab in this)
            {
                SpotPartsInfo info = tab.FindInfo(id);
                if (info != null)
                {
                    return info;
                }
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// Same search as the string indexer: the first tab with an equal TabID, or null.
        /// </summary>
        public SpotPartsTab FindTab(string tabID)
        {
            foreach (SpotPartsTab tab in this)
            {
                if (tab.TabID == tabID)
                {
                    return tab;
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// タブ(新規作成)
        /// </summary>
        /// <returns></returns>
        public SpotPartsTab CreateTab()
        {
            return SpotPartsInfos.CreateTab(this);
        }
        /// <summary>
        /// タブ(追加)
        /// </summary>
        /// <param name="tab"></param>
        public void AddTab(SpotPartsTab tab)
        {
            tabs.Add(tab);
            tab.Group = this;
        }
        /// <summary>
        /// タブ(削除)
        /// </summary>
        /// <param name="tab"></param>
        public void RemoveTab(SpotPartsTab tab)
        {
            int i = 0;
            if (0 < tabs.Count)
            {
                do
                {
                    string id = tab.TabID;
                    if (tabs[i].TabID == id)
                    {
                        tabs.RemoveAt(i);
                        break;
                    }
                    i++;

                } while (i < tabs.Count);

            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// The index may range from 0 to Count; any other value makes List.Insert throw.
        /// </summary>
        public void InsertTab(int index, SpotPartsTab tab)
        {
            tabs.Insert(index, tab);
            tab.Group = this;
        }
        /// <summary>
        /// 列挙子
        /// </summary>
        /// <returns></returns>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            System.Collections.IEnumerator ret = tabs.GetEnumerator();
            GC.KeepAlive(this);
            return ret;
        }
    }
}
