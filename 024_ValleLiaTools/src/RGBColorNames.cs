/*
 * Groups named RGBColorName sets read from one XML file and answers lookups across all of them.
 * Load creates one set per RGBColorSet element and records the set names in file order. Every RGB
 * lookup masks the value to 24 bits, walks the sets in that order and delegates to the first set
 * that contains the value. An earlier set therefore wins when two sets name the same colour.
 * Values found in no set fall back to the plain "(r, g, b)" text from RGBColorName.GetRGBName.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ValleLia.Math;

namespace ValleLia.Tools { 
public class RGBColorNames
{
    /// <summary>
    /// Maps each set name to its set; the keys match the entries of order.
    /// </summary>
    private Dictionary<string, RGBColorName> names;
    /// <summary>
    /// Holds set names in load order; every search runs through this list, so it decides which set
    /// answers first.
    /// </summary>
    private List<string> order;

    public RGBColorNames()
    {
        names = new Dictionary<string, RGBColorName>();
        order = new List<string>();
    }

    public string[] Names
    {
        get
        {
            // ToArray returns a new array, so callers cannot change the search order through it.
            string[] ret = order.ToArray();
            GC.KeepAlive(this);
            return ret;
        }
    }

    public string get_FullName(uint rgb)
    {
        rgb = rgb & 0xffffffu;
        // The MoveNext and do-while pair is a plain forward walk; an empty order skips straight to
        // the fallback.
        var enumerator = order.GetEnumerator();
        if (enumerator.MoveNext())
        {
            string name;
            do
            {
                name = enumerator.Current;
                // rgb is already masked here, which matters because RGBColorName.Contains does not
                // mask its key.
                if (names[name].Contains(rgb))
                {
                    string ret = names[name].get_FullName(rgb);
                    GC.KeepAlive(this);
                    return ret;
                }
            }
            while (enumerator.MoveNext());
        }
        GC.KeepAlive(this);
        return RGBColorName.GetRGBName(rgb);
    }

    public string get_Item(uint rgb)
    {
        rgb = rgb & 0xffffffu;
        var enumerator = order.GetEnumerator();
        if (enumerator.MoveNext())
        {
            string name;
            do
            {
                name = enumerator.Current;
                if (names[name].Contains(rgb))
                {
                    string ret = names[name].get_Item(rgb);
                    GC.KeepAlive(this);
                    return ret;
                }
            }
            while (enumerator.MoveNext());
        }
        GC.KeepAlive(this);
        return RGBColorName.GetRGBName(rgb);
    }

    public string get_RGBName(uint rgb)
    {
        // No set is consulted, so the result is the "(r, g, b)" form even for named colours.
        string ret = RGBColorName.GetRGBName(rgb);
        GC.KeepAlive(this);
        return ret;
    }

    public string get_SubName(uint rgb)
    {
        rgb = rgb & 0xffffffu;
        var enumerator = order.GetEnumerator();
        if (enumerator.MoveNext())
        {
            string name;
            do
            {
                name = enumerator.Current;
                if (names[name].Contains(rgb))
                {
                    string ret = names[name].get_SubName(rgb);
                    GC.KeepAlive(this);
                    return ret;
                }
            }
            while (enumerator.MoveNext());
        }
        GC.KeepAlive(this);
        return RGBColorName.GetRGBName(rgb);
    }

    /// <summary>
    /// C# requires every indexer of a type to share one IndexerName, so the string indexer below
    /// carries the same name.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("SubFullName")]
    public string this[uint rgb]
    {
        get
        {
            rgb = rgb & 0xffffffu;
            var enumerator = order.GetEnumerator();
            if (enumerator.MoveNext())
            {
                string name;
                do
                {
                    name = enumerator.Current;
                    if (names[name].Contains(rgb))
                    {
                        // Yields the matching set's "(name (r, g, b))" form.
                        string ret = names[name][rgb];
                        GC.KeepAlive(this);
                        return ret;
                    }
                }
                while (enumerator.MoveNext());
            }
            GC.KeepAlive(this);
            return RGBColorName.GetRGBName(rgb);
        }
    }

    /// <summary>
    /// An unknown name throws KeyNotFoundException; check Contains first.
    /// </summary>
    /// <summary>The colour set of the name (as get_Item(string)).</summary>
    [System.Runtime.CompilerServices.IndexerName("SubFullName")]
    public RGBColorName this[string name]
    {
        get { return get_Item(name); }
    }

    public RGBColorName get_Item(string name)
    {
        RGBColorName ret = names[name];
        GC.KeepAlive(this);
        return ret;
    }

    public bool Contains(string name)
    {
        bool ret = names.ContainsKey(name);
        GC.KeepAlive(this);
        return ret;
    }

    /// <summary>
    /// Returns the name of the first set holding the colour, or string.Empty if none does.
    /// </summary>
    public string FindCategoryName(uint rgb)
    {
        rgb = rgb & 0xffffffu;
        var enumerator = order.GetEnumerator();
        if (enumerator.MoveNext())
        {
            string name;
            do
            {
                name = enumerator.Current;
                if (names[name].Contains(rgb))
                {
                    GC.KeepAlive(this);
                    return name;
                }
            }
            while (enumerator.MoveNext());
        }
        return string.Empty;
    }

    /// <summary>
    /// Adds to any sets already loaded rather than replacing them; returns false only when no
    /// document or no root element is available.
    /// </summary>
    public bool Load(string filename)
    {
        string name;
        RGBColorName colorName;
        XmlDocument document;
        XmlElement root;
        document = Xml.OpenXmlDocument(filename);
        if (document == null)
        {
            GC.KeepAlive(this);
            return false;
        }
        root = document.DocumentElement;
        if (root == null)
        {
            GC.KeepAlive(this);
            return false;
        }
        foreach (XmlNode node in root.ChildNodes)
        {
            XmlElement element = node as XmlElement;
            if (element == null)
            {
                continue;
            }
            // Non-element nodes, elements with other names and sets without a Name are skipped
            // without error.
            if (element.Name != "RGBColorSet")
            {
                continue;
            }
            name = element.GetAttribute("Name");
            if (string.IsNullOrEmpty(name))
            {
                continue;
            }
            colorName = new RGBColorName();
            colorName.Load(element);
            order.Add(name);
            // A second set with an already used Name makes Dictionary.Add throw ArgumentException,
            // which ends the load.
            names.Add(name, colorName);
        }
        GC.KeepAlive(this);
        return true;
    }
}
}
