/*
 * Maps 24-bit RGB values to display names and formats them in several styles. A value with no name
 * falls back to a "(r, g, b)" string. Entries come from Add, either directly or through Load
 * reading RGBColorName child elements. Each lookup first masks the value to its low 24 bits, while
 * a separate list keeps the order of additions for GetColor.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Xml;

namespace ValleLia.Tools { 
/// <summary>
/// RGBカラー名ファイル
/// </summary>
public class RGBColorName
{
    #region private
    /// <summary>
    /// Holds one name per masked RGB value; a later Add for the same value replaces the name.
    /// </summary>
    private Dictionary<uint, string> items;
    /// <summary>
    /// Every accepted Add appends here, even for a value already present, so GetColor indexes by
    /// addition order and may see one value twice.
    /// </summary>
    private List<uint> order;
    #endregion
	#region public
    public RGBColorName()
    {
        items = new Dictionary<uint, string>();
        order = new List<uint>();
    }

    public string get_Item(uint rgb)
    {
        // Dropping the top byte lets a value with high bits set, e.g. 0xFFFF8000, find the entry
        // stored as 0xFF8000.
        rgb = rgb & 0xffffffu;
        if (items.ContainsKey(rgb))
        {
            string ret = items[rgb];
            GC.KeepAlive(this);
            return ret;
        }
        GC.KeepAlive(this);
        return GetRGBName(rgb);
    }

    public string get_FullName(uint rgb)
    {
        rgb = rgb & 0xffffffu;
        if (items.ContainsKey(rgb))
        {
            string str;
            string ret;
            str = GetRGBName(rgb);
            // For 0xFF8000 named Orange this gives "Orange (255, 128, 0)".
            ret = items[rgb] + " " + str;
            GC.KeepAlive(this);
            return ret;
        }
        GC.KeepAlive(this);
        return GetRGBName(rgb);
    }

    public string get_RGBName(uint rgb)
    {
        string ret = GetRGBName(rgb);
        GC.KeepAlive(this);
        return ret;
    }

    public string get_SubName(uint rgb)
    {
        rgb = rgb & 0xffffffu;
        if (items.ContainsKey(rgb))
        {
            string ret = "(" + items[rgb] + ")";
            GC.KeepAlive(this);
            return ret;
        }
        GC.KeepAlive(this);
        return GetRGBName(rgb);
    }

    [System.Runtime.CompilerServices.IndexerName("SubFullName")]
    public string this[uint rgb]
    {
        get
        {
            rgb = rgb & 0xffffffu;
            if (items.ContainsKey(rgb))
            {
                string str = GetRGBName(rgb);
                // The same example gives "(Orange (255, 128, 0))"; unnamed values still get the
                // bare "(r, g, b)" form.
                string ret = "(" + items[rgb] + " " + str + ")";
                GC.KeepAlive(this);
                return ret;
            }
            GC.KeepAlive(this);
            return GetRGBName(rgb);
        }
    }
    /// <summary>
    /// 追加
    /// </summary>
    public void Add(int red, int green, int blue, string name)
    {
        // Each channel is cut to 8 bits and packed with red highest, so (255, 128, 0) becomes
        // 0xFF8000 and a red of 300 keeps only 44.
        Add((uint)((((red & 0xff) << 8 | green & 0xff) << 8 | blue & 0xff)), name);
    }

    /// <summary>
    /// 追加
    /// </summary>
    public void Add(uint rgb, string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            GC.KeepAlive(this);
            return;
        }
        rgb = rgb & 0xffffffu;
        items[rgb] = name;
        order.Add(rgb);
        GC.KeepAlive(this);
    }

    public bool Contains(uint rgb)
    {
        // Unlike the getters, the key is used as given; Add only ever stores 24-bit keys, so a
        // value with high bits set is reported absent.
        bool ret = items.ContainsKey(rgb);
        GC.KeepAlive(this);
        return ret;
    }

    public bool GetColor(int index, ref System.Drawing.Color color)
    {
        // An out-of-range index returns false and leaves color as passed in.
        if (index >= 0 && index < order.Count)
        {
            System.Drawing.Color stored;
            System.Drawing.Color rgbColor;
            // The stored value has a zero top byte, so this intermediate colour has alpha 0;
            // rebuilding it from R, G and B yields an opaque colour.
            stored = System.Drawing.Color.FromArgb((int)order[index]);
            rgbColor = System.Drawing.Color.FromArgb(stored.R, stored.G, stored.B);
            color = rgbColor;
            GC.KeepAlive(this);
            return true;
        }
        GC.KeepAlive(this);
    	return false;
    }

    public static string GetRGBName(uint rgb)
    {
        // Each channel is masked on its own, so high bits never change the text: 0xFF8000 formats
        // as "(255, 128, 0)".
        return string.Format("({0}, {1}, {2})", rgb >> 16 & 0xff, rgb >> 8 & 0xff, rgb & 0xff);
    }

    public bool Load(XmlElement xmlRGBColorSetElement)
    {
        foreach (XmlNode node in xmlRGBColorSetElement.ChildNodes)
        {
            XmlElement element = node as XmlElement;
            string name;
            int red;
            int green;
            int blue;
            if (element != null)
            {
                // Only RGBColorName children count, and an element with an empty Name attribute is
                // ignored by Add.
                if (element.Name == "RGBColorName")
                {
                    name = element.GetAttribute("Name");
                    red = StringConvert.ToInt32(element.GetAttribute("Red"));
                    green = StringConvert.ToInt32(element.GetAttribute("Green"));
                    blue = StringConvert.ToInt32(element.GetAttribute("Blue"));
                    Add((uint)((((red & 0xff) << 8 | green & 0xff) << 8 | blue & 0xff)), name);
                }
            }
        }
        GC.KeepAlive(this);
        return true;
    }
	#endregion
}
}
