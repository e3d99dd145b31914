/*
 * Keeps a table of hatch styles keyed by a short ID and reads and writes that table as XML.
 * Lookups by ID return the stored style, a default value, or a copy with a different pitch, and
 * GetNearID picks the style of a given type whose pitch is closest to a requested value. Save
 * writes one element per entry with its pattern children, and Load reads the same layout back into
 * the table.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Text;
using ValleLia.Math;

namespace ValleLia.Tools
{
    [Serializable]
    public class HatchStyles
    {
        /// <summary>
        /// Keys are the IDs written to and read from the "ID" attribute.
        /// </summary>
        private System.Collections.Generic.Dictionary<short, HatchStyle> items;

        public HatchStyles()
        {
            items = new System.Collections.Generic.Dictionary<short, HatchStyle>();
        }


        /// <summary>
        /// The int is cast to short before the lookup, so a value outside the short range wraps to
        /// another key. A missing ID returns null.
        /// </summary>
        public HatchStyle this[int id]
        {
            get{
                HatchStyle hatch = null;
                return items.TryGetValue((short)id, out hatch) ? hatch : null;
                }
        }
        public System.Collections.Generic.Dictionary<short, HatchStyle>.KeyCollection Keys
        {
            get => items.Keys;
        }

        public System.Collections.Generic.Dictionary<short, HatchStyle>.ValueCollection Values
        {
            get => items.Values;
        }
         
        /// <summary>ハッチングなしのID</summary>
        public const short None = 0;

        public bool Contains(int id)
        {
            return items.ContainsKey((short) id);
        }

        /// <summary>
        /// If the ID is missing this returns null. If pitch is zero, negative or equal to the
        /// stored pitch, the stored instance itself is returned. Otherwise the caller gets a clone
        /// with its own pitch, so the style in the table is left unchanged.
        /// </summary>
        public HatchStyle GetHatchStyle(short id, float pitch)
        {
            HatchStyle hatch = null;
            if (!items.TryGetValue(id, out hatch))  return null;
            if (pitch > 0 && hatch.Pitch != pitch)
            {
                // The floor is applied after the comparison above. For example, a request of 0.05
                // against a stored pitch of 0.1 still produces a clone, with its pitch set to 0.1.
                if (pitch < 0.1f) pitch = 0.1f;
                hatch=hatch.Clone();
                hatch.Pitch = pitch;
            }
            return hatch;
        }
        /// <summary>
        /// 種類 styleType のハッチングのうち、ピッチが pitch に最も近いもののID（無ければ 0）。
        /// </summary>
        public short GetNearID(short styleType, float pitch)
        {
            short nearID = 0;
            float nearDistance = float.MaxValue;
            foreach (KeyValuePair<short, HatchStyle> pair in items)
            {
                if (pair.Value.StyleType != styleType) continue;
                float distance = System.Math.Abs(pair.Value.Pitch - pitch);
                // On equal distances the smaller key wins, so the result does not depend on
                // dictionary order. For example, with ID 3 at pitch 1.0 and ID 2 at pitch 3.0, a
                // request for 2.0 gives distance 1 for both and returns 2.
                if (distance < nearDistance || (distance == nearDistance && pair.Key < nearID))
                {
                    nearDistance = distance;
                    nearID = pair.Key;
                }
            }
            return nearID;
        }

        /// <summary>
        /// Returns 0 for an unknown ID.
        /// </summary>
        public short GetHatchStyleType(short id)
        {
            if (items.TryGetValue(id, out HatchStyle hatch))
                return hatch.StyleType;
            return 0;
        }

        public float GetHatchPitch(short id)
        {
            HatchStyle hatch = null;
            // An unknown ID gives a pitch of 1.
            return items.TryGetValue(id, out hatch) ? hatch.Pitch : 1;
        }


 
        public bool Save(string filename)
        {
            System.Xml.XmlDocument document = Xml.CreateXmlDocument();
            // Returns false before writing anything if no document or root element is available.
            if (document == null) return false;

            System.Xml.XmlElement root = document.DocumentElement;
            if (root == null) return false;
            foreach (short id in items.Keys)
            {
                HatchStyle hatch = items[id];
                string htype = "HatchStyle";
                System.Xml.XmlElement element = document.CreateElement(htype, root.NamespaceURI);
                if (element != null)
                {
                    root.AppendChild(element);
                    string myname = "ID";
                    element.SetAttribute(myname, id.ToString());
                    element.SetAttribute("Name", hatch.Name);
                    element.SetAttribute("StyleType", hatch.StyleType.ToString());

                    string sPenWidth = "PenWidth";
                    // Numbers are written with ToString using the current culture, and Load reads
                    // them back through StringConvert.
                    element.SetAttribute(sPenWidth, hatch.PenWidth.ToString());

                    foreach (HatchStyle.Pattern pattern in hatch.Patterns)
                    {
                        string ptype = "Pattern";
                        XmlElement pnode = document.CreateElement(ptype, root.NamespaceURI);
                        if (pnode != null)
                        {
                            element.AppendChild(pnode);
                            string sAngle = "Angle";
                            pnode.SetAttribute(sAngle, pattern.Angle.ToString());
                            string sPitch = "Pitch";
                            pnode.SetAttribute(sPitch, pattern.Pitch.ToString());
                        }
                    }
                }
            }
            // Only this call writes the file, after every element has been built.
            document.Save(filename);
            return true;
        }
        /// <summary>
        /// Entries already in the table are kept. A loaded ID replaces any existing entry with that
        /// ID, and a later duplicate in the file overwrites an earlier one.
        /// </summary>
        public bool Load(string filename)
        {
            XmlElement root;
            XmlDocument document = Xml.OpenXmlDocument(filename);
            if (document == null) return false;
            root = document.DocumentElement;
            if (root == null) return false;
 
            HatchStyle hatch=null;
            short id = 0;
            foreach (System.Xml.XmlNode node in root.ChildNodes)
            {
                if (node is System.Xml.XmlElement element)
                {
                    // Elements with another name, or whose ID does not parse as a short, are
                    // skipped without failing the load.
                    if (element.Name == "HatchStyle" && short.TryParse(element.GetAttribute("ID"), out id))
                    {
                        hatch = new HatchStyle();

                        hatch.Name = element.GetAttribute("Name");
                        hatch.PenWidth = StringConvert.ToInt16(element.GetAttribute("PenWidth"));
                        hatch.StyleType = StringConvert.ToInt16(element.GetAttribute("StyleType"));

                        foreach (System.Xml.XmlNode itm in node.ChildNodes)
                        {
                            if (itm is XmlElement el)
                            {
                                if (el.Name == "Pattern")
                                {
                                    HatchStyle.Pattern pattern= new HatchStyle.Pattern();
                                    pattern.Angle = StringConvert.ToSingle(el.GetAttribute("Angle"));
                                    pattern.Pitch = StringConvert.ToSingle(el.GetAttribute("Pitch"));
                                    hatch.Patterns.Add(pattern);
                                }
                            }
                        }
                        items[id] = hatch;
                    }
                }
            }
            // Returns true even when the file held no usable entries.
            return true;
        }
    }
}
