/*
 * Keeps an ordered list of frame names, with no duplicates and no empty names, loads it from and
 * saves it to XML, and sorts FrameInfo objects by it.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ValleLia.Tools
{
    /// <summary>
    /// 図枠の並び順：図枠名の並び（Frames\frameOrder.xml）。FrameInfos.Sort に渡すと、
    /// 並びにある図枠はその順に先頭へ、無い図枠はその後ろに名前順で並ぶ。
    /// </summary>
    public class FrameOrder : IComparer<FrameInfo>
    {
        private readonly List<string> names = new List<string>();

        /// <summary>末尾に加える（既にある名前は加えない）</summary>
        public void Add(string frameName)
        {
            if (!string.IsNullOrEmpty(frameName) && !names.Contains(frameName)) names.Add(frameName);
        }

        /// <summary>別の並びの名前を、まだ無いものだけ順に加える</summary>
        public void Add(FrameOrder other)
        {
            foreach (string name in other.names) Add(name);
        }

        public int Compare(FrameInfo x, FrameInfo y)
        {
            int xi = names.IndexOf(x.Name), yi = names.IndexOf(y.Name);
            // With the names "A" and "B" in the list, A comes before B by position. B comes before
            // an unlisted C because only B has an index. Two unlisted frames, C and D, compare by
            // ordinal name.
            if (xi >= 0 && yi >= 0) return xi.CompareTo(yi);
            if (xi >= 0) return -1;
            if (yi >= 0) return 1;
            return string.CompareOrdinal(x.Name, y.Name);
        }

        /// <summary>読み込む（ファイルが無い・読めなければ false、並びは空）</summary>
        public bool Load(string fileName)
        {
            // Clearing first means a missing or unreadable file leaves the order empty instead of
            // keeping old names.
            names.Clear();
            XmlDocument document = Xml.OpenXmlDocument(fileName);
            if (document == null || document.DocumentElement == null) return false;
            foreach (XmlNode node in document.DocumentElement.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                // Only Frame child elements count. A missing Name attribute gives an empty string,
                // which Add ignores, and a repeated name keeps its first position.
                if (element != null && element.Name == "Frame") Add(element.GetAttribute("Name"));
            }
            return true;
        }

        /// <summary>書き込む（root の下に Name 属性付きの Frame 要素を並びの順に）</summary>
        public bool Save(string fileName)
        {
            XmlDocument document = Xml.CreateXmlDocument(false);
            foreach (string name in names)
            {
                XmlElement element = document.CreateElement("Frame");
                element.SetAttribute("Name", name);
                document.DocumentElement.AppendChild(element);
            }
            try
            {
                // A failed save is returned as false instead of an exception.
                document.Save(fileName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
