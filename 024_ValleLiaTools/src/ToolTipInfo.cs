/*
 * Keeps tooltip titles and texts by command ID, loaded from and saved to an XML file, with command
 * metadata as a fallback. The indexer checks the loaded entries first, then builds an entry from
 * CommandInfos' Name and Explanation without storing it. Save writes one ToolTipInfo element per
 * entry with line breaks written as a literal backslash-n, and Load reads such elements back.
 * Translation rewrites stored titles and texts in place through a word dictionary and returns the
 * strings it could not translate.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml;

#nullable disable

namespace ValleLia.Tools;

/// <summary>ツールチップの情報</summary>
public class ToolTipInfo
{
    /// <summary>ID</summary>
    public string ID;
    /// <summary>タイトル</summary>
    public string Title;
    /// <summary>本文</summary>
    public string Text;
}

/// <summary>ツールチップの情報リスト</summary>
public class ToolTipInfos
{
    private Dictionary<string, ToolTipInfo> dictionary;
    /// <summary>
    /// May stay null; the indexer then skips its fallback lookup.
    /// </summary>
    public CommandInfos CommandInfos;

    public ToolTipInfos()
    {
        dictionary = new Dictionary<string, ToolTipInfo>();
    }

    public Dictionary<string, ToolTipInfo>.KeyCollection Keys
    {
        get
        {
            var keys = dictionary.Keys;
            GC.KeepAlive(this);
            return keys;
        }
    }

    public Dictionary<string, ToolTipInfo>.ValueCollection Values
    {
        get
        {
            var values = dictionary.Values;
            GC.KeepAlive(this);
            return values;
        }
    }

    /// <summary>
    /// Returns null for a null or empty id, or when neither the loaded entries nor CommandInfos
    /// know it. Each fallback call builds a new object, so edits to it are not kept.
    /// </summary>
    public ToolTipInfo this[string id]
    {
        get
        {
            ToolTipInfo toolTip = null;
            if (string.IsNullOrEmpty(id))
            {
                GC.KeepAlive(this);
                return null;
            }
            toolTip = null;
            if (dictionary.TryGetValue(id, out toolTip))
            {
                GC.KeepAlive(this);
                return toolTip;
            }
            var cmdInfo = CommandInfos?[id];
            if (cmdInfo != null)
            {
                toolTip = new ToolTipInfo();
                toolTip.ID = id;
                toolTip.Title = cmdInfo.Name;
                toolTip.Text = cmdInfo.Explanation;

                GC.KeepAlive(this);
                return toolTip;
            }
            return null;
        }
    }

    /// <summary>
    /// Looks only at loaded entries, not at the CommandInfos fallback, so Contains can be false
    /// while the indexer returns an entry.
    /// </summary>
    public bool Contains(string id)
    {
        var result = dictionary.ContainsKey(id);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Unlike TilePatterns.Load, exceptions from XmlDocument.Load reach the caller. Entries are
    /// merged into the current set: a repeated ID overwrites the earlier one, and child elements
    /// without an ID are skipped whatever their name.
    /// </summary>
    public bool Load(string fileName)
    {
        ToolTipInfo info;
        var xmlDocument = new XmlDocument();
        xmlDocument.XmlResolver = null;
        xmlDocument.Load(fileName);
        var xmlElement = xmlDocument.DocumentElement;
        if (xmlElement == null)
        {
            GC.KeepAlive(this);
            return false;
        }

        foreach (XmlNode node in xmlElement.ChildNodes)
        {
            if (node is not XmlElement el) continue;
            info = Create(el);
            if (info != null)
            {
                dictionary[info.ID] = info;
            }
        }
        GC.KeepAlive(this);
        return true;
    }

    /// <summary>
    /// Returns false when Xml.CreateXmlDocument gives no document or no root element; new elements
    /// use the root's namespace. An empty Title or Text writes no child element, so it loads back
    /// as an empty string.
    /// </summary>
    public bool Save(string fileName)
    {
        XmlElement toolTipInfo = null;
        var xmlDocument = Xml.CreateXmlDocument();
        if (xmlDocument == null)
        {
            GC.KeepAlive(this);
            return false;
        }
        var xmlElement = xmlDocument.DocumentElement;
        if (xmlElement == null)
        {
            GC.KeepAlive(this);
            return false;
        }

        var xmlElement2 = new Dictionary<string, XmlElement>();
        foreach (var text in dictionary.Keys)
        {
            toolTipInfo = null;
            if (!xmlElement2.TryGetValue(text, out toolTipInfo))
            {
                const string tag = "ToolTipInfo";
                toolTipInfo = xmlDocument.CreateElement(tag, xmlElement.NamespaceURI);
                if (toolTipInfo == null)
                {
                    continue;
                }
                xmlElement.AppendChild(toolTipInfo);
                toolTipInfo.SetAttribute("ID", text);
            }
            if (toolTipInfo != null)
            {
                var info = dictionary[text];
                if (!string.IsNullOrEmpty(info.Title))
                {
                    const string title = "Title";
                    var xmlElement3 = xmlDocument.CreateElement(title, toolTipInfo.NamespaceURI);
                    if (xmlElement3 != null)
                    {
                        // Each newline is written as the two characters backslash and n, so every
                        // value stays on one line in the file.
                        xmlElement3.InnerText = info.Title.Replace("\n", "\\n");
                        toolTipInfo.AppendChild(xmlElement3);
                    }
                }
                if (!string.IsNullOrEmpty(info.Text))
                {
                    var elementName = "Text";
                    var xmlElement4 = xmlDocument.CreateElement(elementName, toolTipInfo.NamespaceURI);
                    if (xmlElement4 != null)
                    {
                        xmlElement4.InnerText = info.Text.Replace("\n", "\\n");
                        toolTipInfo.AppendChild(xmlElement4);
                    }
                }
            }
        }
        xmlDocument.Save(fileName);
        GC.KeepAlive(this);
        return true;
    }

    /// <summary>
    /// Changes the stored entries. A title or text found in words is replaced by its translation;
    /// otherwise it becomes ++original++ and the original is added once to the returned list. For
    /// example, Title "Open" with no dictionary entry becomes "++Open++", and "Open" is returned.
    /// </summary>
    public StringCollection Translation(Dictionary<string, string> words)
    {
        string text = null;
        string translatedText = null;
        var list = new StringCollection();
        foreach (string key in dictionary.Keys)
        {
            var tips = dictionary[key];
            if (!string.IsNullOrEmpty(tips.Title))
            {
                text = null;
                if (!words.TryGetValue(tips.Title, out text))
                {
                    if (!list.Contains(tips.Title))
                    {
                        list.Add(tips.Title);
                    }
                    text = "++" + tips.Title + "++";
                }
                tips.Title = text;
            }
            if (!string.IsNullOrEmpty(tips.Text))
            {
                translatedText = null;
                if (!words.TryGetValue(tips.Text, out translatedText))
                {
                    if (!list.Contains(tips.Text))
                    {
                        list.Add(tips.Text);
                    }
                    translatedText = "++" + tips.Text + "++";
                }
                tips.Text = translatedText;
            }
        }
        GC.KeepAlive(this);
        return list;
    }

    /// <summary>
    /// Needs a non-empty ID attribute, otherwise it returns null and Load skips the element. Title
    /// and Text come from the first child elements with those names and default to empty, and only
    /// Text has its escaped backslash-n turned back into a line break.
    /// </summary>
    private ToolTipInfo Create(XmlElement xmlElement)
    {
        ToolTipInfo info;
        var attribute = xmlElement.GetAttribute("ID");
        if (string.IsNullOrEmpty(attribute))
        {
            GC.KeepAlive(this);
            return null;
        }
        info = new ToolTipInfo();
        info.ID = attribute;
        info.Title = string.Empty;
        info.Text = string.Empty;
        XmlElement xmlElement2 = xmlElement["Title"];
        if (xmlElement2 != null)
        {
            info.Title = xmlElement2.InnerText;
        }
        xmlElement2 = xmlElement["Text"];
        if (xmlElement2 != null)
        {
            const string old1 = "\n";
            const string new2 = "\\n";
            info.Text = xmlElement2.InnerText.Replace(new2, old1);
        }
        GC.KeepAlive(this);
        return info;
    }
}
