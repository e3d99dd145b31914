/*
 * Loads initial settings for drawing layers from an XML file and hands out copies looked up by a
 * "category\command\type" key. XmlRead runs once from the constructor: it turns each Layer element
 * under the root into a LayersInitialInfoItem. It then replaces the item's Name with a
 * language-specific name, or with a lookup in defaultLayerNames, when EN or CN fields are present.
 * FindLayerInitialItem scans the list and returns a clone, so callers such as the settings
 * overload can change the result without altering the loaded data. GetLayerInitial hands out the
 * loaded list itself.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using ValleLia.Math;

namespace ValleLia.Tools
{
    [Serializable]
    public class LayersInitialInfoItem
    {
        /// <summary>
        /// Taken from the Layer element's "key" attribute; FindLayerInitialItem compares it with
        /// category, command and type joined by backslashes, so it has to be in that exact form,
        /// e.g. A\B\C.
        /// </summary>
        public string Key;
        /// <summary>
        /// After XmlRead this holds the chosen display name, which may be NameEN, NameCN or a
        /// converted name rather than the Name element's text.
        /// </summary>
        public string Name;
        public short PenColor;
        public short PenWidth;
        public short PenPattern;
        public uint CGColor;
        public string PurposeID;
        public string PartsSubSetID;
        public short SinglePenWidth;
        public short SinglePenPattern;
        public string Category;
        public string GroupNames;
        public string SearchPoint;
        public string HideOfCreateLayout;
        /// <summary>
        /// Read from its own element, as NotSearchColor is; XmlRead does not link the two, so
        /// NotSearchColor keeps its value whether or not this is true.
        /// </summary>
        public bool UseNotSearchColor;
        public short NotSearchColor;
        /// <summary>
        /// A non-empty CategoryEN makes XmlRead pick the English name; CategoryCN is consulted only
        /// when CategoryEN is empty.
        /// </summary>
        public string CategoryEN;
        public string CommandEN;
        public string TypeEN;
        public string NameEN;
        public string CategoryCN;
        public string CommandCN;
        public string TypeCN;
        public string NameCN;

        /// <summary>
        /// Returns a new item with all 24 fields copied one by one, so edits to a result of
        /// FindLayerInitialItem never reach the stored list. A new field has to be added here and
        /// in Copy.
        /// </summary>
        public LayersInitialInfoItem Clone()
        {
            LayersInitialInfoItem item = new LayersInitialInfoItem();

            item.Key = this.Key;
            item.Name = this.Name;
            item.PenColor = this.PenColor;
            item.PenWidth = this.PenWidth;
            item.PenPattern = this.PenPattern;
            item.CGColor = this.CGColor;
            item.PurposeID = this.PurposeID;
            item.PartsSubSetID = this.PartsSubSetID;
            item.SinglePenWidth = this.SinglePenWidth;
            item.SinglePenPattern = this.SinglePenPattern;
            item.Category = this.Category;
            item.GroupNames = this.GroupNames;
            item.SearchPoint = this.SearchPoint;
            item.HideOfCreateLayout = this.HideOfCreateLayout;
            item.UseNotSearchColor = this.UseNotSearchColor;
            item.NotSearchColor = this.NotSearchColor;
            item.CategoryEN = this.CategoryEN;
            item.CommandEN = this.CommandEN;
            item.TypeEN = this.TypeEN;
            item.NameEN = this.NameEN;
            item.CategoryCN = this.CategoryCN;
            item.CommandCN = this.CommandCN;
            item.TypeCN = this.TypeCN;
            item.NameCN = this.NameCN;
            return item;
        }

        /// <summary>
        /// Overwrites every field of this item with the value from copy; this is the in-place
        /// counterpart of Clone.
        /// </summary>
        public void Copy(LayersInitialInfoItem copy)
        {
            this.Key = copy.Key;
            this.Name = copy.Name;
            this.PenColor = copy.PenColor;
            this.PenWidth = copy.PenWidth;
            this.PenPattern = copy.PenPattern;
            this.CGColor = copy.CGColor;
            this.PurposeID = copy.PurposeID;
            this.PartsSubSetID = copy.PartsSubSetID;
            this.SinglePenWidth = copy.SinglePenWidth;
            this.SinglePenPattern = copy.SinglePenPattern;
            this.Category = copy.Category;
            this.GroupNames = copy.GroupNames;
            this.SearchPoint = copy.SearchPoint;
            this.HideOfCreateLayout = copy.HideOfCreateLayout;
            this.UseNotSearchColor = copy.UseNotSearchColor;
            this.NotSearchColor = copy.NotSearchColor;
            this.CategoryEN = copy.CategoryEN;
            this.CommandEN = copy.CommandEN;
            this.TypeEN = copy.TypeEN;
            this.NameEN = copy.NameEN;
            this.CategoryCN = copy.CategoryCN;
            this.CommandCN = copy.CommandCN;
            this.TypeCN = copy.TypeCN;
            this.NameCN = copy.NameCN;
        }
    }

    [Serializable]
    public class LayersInitialInfo
    {
        /// <summary>
        /// Set once by the constructor. XmlRead returns a list in every case, empty when the file
        /// cannot be opened or has no Layer elements, so this is not null after construction.
        /// </summary>
        List<LayersInitialInfoItem> layersInitialInfos;

        /// <summary>
        /// Reads fileName immediately; defaultLayerNames is consulted only for items that have
        /// CategoryEN or CategoryCN set and no matching NameEN or NameCN.
        /// </summary>
        public LayersInitialInfo(string fileName, SettingsProvider defaultLayerNames)
        {
            layersInitialInfos = new List<LayersInitialInfoItem>();
            layersInitialInfos = XmlRead(fileName, defaultLayerNames);
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so adding, removing or editing its items
        /// changes what later FindLayerInitialItem calls see.
        /// </summary>
        public List<LayersInitialInfoItem> GetLayerInitial()
        {
            return layersInitialInfos;
        }

        public LayersInitialInfoItem FindLayerInitialItem(string category, string command, string type)
        {
            // Starts as a blank item with null strings and zero numbers, so a key with no match
            // returns this item rather than null.
            LayersInitialInfoItem item = new LayersInitialInfoItem();

            string delimiter = "\\";
            // Example: category "A", command "B" and type "C" give the key A\B\C; the comparison
            // is exact and case-sensitive.
            string key = category + delimiter + command + delimiter + type;
            // The loop does not stop at a match, so when several entries share a key the last one
            // in file order wins.
            foreach (LayersInitialInfoItem elem in layersInitialInfos)
            {
                if (elem.Key == key)
                    item = elem.Clone();
            }

            return item;
        }

        /// <summary>
        /// As above, with the drawing's own layer initial value: its settings may name, under
        /// "OptionLayersInitialSetting." and the key, the layer used in place of the file's name
        /// (as the spot parts' "OptionLayersInitialSettingForSpotPartsDialog." keys do).
        /// </summary>
        public LayersInitialInfoItem FindLayerInitialItem(string category, string command, string type, SettingsProvider settings)
        {
            // item is already a clone, so replacing its Name leaves the stored entry untouched.
            LayersInitialInfoItem item = FindLayerInitialItem(category, command, type);
            // With settings null, the plain lookup result is returned unchanged.
            if (settings != null)
                item.Name = settings.GetString("OptionLayersInitialSetting." + category + "\\" + command + "\\" + type, item.Name);
            return item;
        }

        private List<LayersInitialInfoItem> XmlRead(string fileName, SettingsProvider defaultLayerNames)
        {
            List<LayersInitialInfoItem> layersInitial = new List<LayersInitialInfoItem>();

            
            // A null document, or one without a root element, leaves the result empty instead of
            // failing.
            XmlDocument xmlDocument = Xml.OpenXmlDocument(fileName);
            if (xmlDocument != null)
            {
                XmlElement documentElement = xmlDocument.DocumentElement;
                if (documentElement != null)
                {
                    // Only direct children of the root are read, and only those named exactly
                    // "Layer"; comments, text and other elements are passed over.
                    foreach (XmlNode childNode in documentElement.ChildNodes)
                    {
                        XmlElement xmlElement = childNode as XmlElement;
                        if (xmlElement != null)
                        {
                            if (xmlElement.Name == "Layer")
                            {
                                LayersInitialInfoItem item = new LayersInitialInfoItem();
                                // GetAttribute returns an empty string when the attribute is
                                // absent. A key built by FindLayerInitialItem always contains two
                                // backslashes, so an item without this attribute can never be
                                // found.
                                item.Key = xmlElement.GetAttribute("key");
                                // Child element names are compared case-sensitively, unknown names
                                // are ignored, and a repeated element overwrites the earlier
                                // value. Elements that are absent leave the field at its default,
                                // null or 0.
                                foreach (XmlNode innerNode in xmlElement.ChildNodes)
                                {
                                    XmlElement childXmlElement = innerNode as XmlElement;
                                    if (childXmlElement != null)
                                    {
                                        if (childXmlElement.Name == "Name")
                                        {
                                            item.Name = childXmlElement.InnerText;
                                        }
                                        else if (childXmlElement.Name == "PenColor")
                                        {
                                            item.PenColor = StringConvert.ToInt16(childXmlElement.InnerText);
                                        }
                                        else if (childXmlElement.Name == "PenWidth")
                                        {
                                            item.PenWidth = StringConvert.ToInt16(childXmlElement.InnerText);
                                        }
                                        else if (childXmlElement.Name == "PenPattern")
                                        {
                                            item.PenPattern = StringConvert.ToInt16(childXmlElement.InnerText);
                                        }
                                        else if (childXmlElement.Name == "CGColor")
                                        {
                                            item.CGColor = StringConvert.ToUInt32(childXmlElement.InnerText);
                                        }
                                        else if (childXmlElement.Name == "PurposeID")
                                        {
                                            item.PurposeID = childXmlElement.InnerText;
                                        }
                                        else if (childXmlElement.Name == "PartsSubSetID")
                                        {
                                            item.PartsSubSetID = childXmlElement.InnerText;
                                        }
                                        else if (childXmlElement.Name == "SinglePenWidth")
                                        {
                                            item.SinglePenWidth = StringConvert.ToInt16(childXmlElement.InnerText);
                                        }
                                        else if (childXmlElement.Name == "SinglePenPattern")
                                        {
                                            item.SinglePenPattern = StringConvert.ToInt16(childXmlElement.InnerText);
                                        }
                                        else if (childXmlElement.Name == "Category")
                                        {
                                            item.Category = childXmlElement.InnerText;
                                        }
                                        else if (childXmlElement.Name == "GroupNames")
                                        {
                                            item.GroupNames = childXmlElement.InnerText;
                                        }
                                        else if (childXmlElement.Name == "SearchPoint")
                                        {
                                            item.SearchPoint = childXmlElement.InnerText;
                                        }
                                        else if (childXmlElement.Name == "HideOfCreateLayout")
                                        {
                                            item.HideOfCreateLayout = childXmlElement.InnerText;
                                        }
                                        else if (childXmlElement.Name == "UseNotSearchColor")
                                        {
                                            item.UseNotSearchColor = StringConvert.ToBoolean(childXmlElement.InnerText);
                                        }
                                        else if (childXmlElement.Name == "NotSearchColor")
                                        {
                                            item.NotSearchColor = StringConvert.ToInt16(childXmlElement.InnerText);
                                        }
                                        else if (childXmlElement.Name == "CategoryEN")
                                        {
                                            item.CategoryEN = childXmlElement.InnerText;
                                        }
                                        else if (childXmlElement.Name == "CommandEN")
                                        {
                                            item.CommandEN = childXmlElement.InnerText;
                                        }
                                        else if (childXmlElement.Name == "TypeEN")
                                        {
                                            item.TypeEN = childXmlElement.InnerText;
                                        }
                                        else if (childXmlElement.Name == "CategoryCN")
                                        {
                                            item.CategoryCN = childXmlElement.InnerText;
                                        }
                                        else if (childXmlElement.Name == "CommandCN")
                                        {
                                            item.CommandCN = childXmlElement.InnerText;
                                        }
                                        else if (childXmlElement.Name == "TypeCN")
                                        {
                                            item.TypeCN = childXmlElement.InnerText;
                                        }
                                        else if (childXmlElement.Name == "NameEN")
                                        {
                                            item.NameEN = childXmlElement.InnerText;
                                        }
                                        else if (childXmlElement.Name == "NameCN")
                                        {
                                            item.NameCN = childXmlElement.InnerText;
                                        }
                                    }
                                }

                                // English takes precedence: when both CategoryEN and CategoryCN
                                // are set, only this branch runs. Name becomes NameEN if that is
                                // given; otherwise defaultLayerNames is indexed with the original
                                // Name, and an empty result keeps that original.
                                if (!string.IsNullOrEmpty(item.CategoryEN))     // EN が入っていればENに
                                {
                                    if (string.IsNullOrEmpty(item.NameEN))
                                    {
                                        // Example: Name "X", CategoryEN set and NameEN empty. If
                                        // defaultLayerNames["X"] yields "Y" the item is named "Y";
                                        // if it yields an empty string the name stays "X".
                                        string convName = defaultLayerNames[item.Name];
                                        if (string.IsNullOrEmpty(convName))
                                            convName = item.Name;
                                        item.Name = convName;
                                    }
                                    else
                                    {
                                        item.Name = item.NameEN;
                                    }
                                }
                                else if (!string.IsNullOrEmpty(item.CategoryCN))    // CNが入っていれば
                                {
                                    if (string.IsNullOrEmpty(item.NameCN))
                                    {
                                        string convName = defaultLayerNames[item.Name];
                                        if (string.IsNullOrEmpty(convName))
                                            convName = item.Name;
                                        item.Name = convName;
                                    }
                                    else
                                    {
                                        item.Name = item.NameCN;
                                    }
                                }

                                // Every Layer element adds an item, even one with no key or no
                                // child elements, so the list keeps file order and can hold
                                // duplicate keys.
                                layersInitial.Add(item);
                            }
                        }
                    }
                }
            }


            return layersInitial;

        }
    }
}
