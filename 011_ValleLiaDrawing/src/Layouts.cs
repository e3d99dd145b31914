/*
 * Keeps Layout objects keyed by their ID and answers lookups by ID, by name, by group plus name,
 * or by full name. The name-based lookups scan every stored value in dictionary order and stop at
 * the first match. The bulk draw-entity and draw-layer operations are forwarded to every stored
 * layout in turn.
 */
using System.Collections.Generic;

namespace ValleLia.Drawing;

public class Layouts
{
    private Dictionary<uint, Layout> dictionary;

    public int Count
    {
        get { return dictionary.Count; }
    }

    public Dictionary<uint, Layout>.ValueCollection Values
    {
        get { return dictionary.Values; }
    }

    /// <summary>
    /// Returns null instead of throwing when no layout has this ID.
    /// </summary>
    public Layout this[uint id]
    {
        get
        {
            Layout layout;
            if (!dictionary.TryGetValue(id, out layout))
            {
                return null;
            }
            return layout;
        }
    }

    public Layouts()
    {
        dictionary = new Dictionary<uint, Layout>();
    }

    /// <summary>
    /// A null or empty group is compared as a fixed default group label. It therefore matches
    /// layouts whose TabGroupText holds that label, not layouts with an empty group.
    /// </summary>
    public bool Contains(string group, string name)
    {
        string groupText = string.IsNullOrEmpty(group) ? "未設定" : group;
        foreach (Layout layout in dictionary.Values)
        {
            if (layout.TabGroupText == groupText && layout.Name == name)
            {
                return true;
            }
        }
        return false;
    }

    public bool Contains(string name)
    {
        foreach (Layout layout in dictionary.Values)
        {
            if (layout.Name == name)
            {
                return true;
            }
        }
        return false;
    }

    public bool Contains(uint id)
    {
        return dictionary.ContainsKey(id);
    }

    public bool Contains(Layout layout)
    {
        return dictionary.ContainsValue(layout);
    }

    /// <summary>
    /// When several layouts share a FullName, the first one found in dictionary order is returned.
    /// </summary>
    public Layout? Find(string fullName)
    {
        foreach (Layout layout in dictionary.Values)
        {
            if (layout.FullName == fullName)
            {
                return layout;
            }
        }
        return null;
    }

    /// <summary>
    /// Keyed by layout.ID, so adding a second layout with the same ID replaces the first instead of
    /// throwing.
    /// </summary>
    public void Add(Layout layout)
    {
        dictionary[layout.ID] = layout;
    }

    public void Remove(uint id)
    {
        dictionary.Remove(id);
    }

    public void Clear()
    {
        dictionary.Clear();
    }

    public void ClearDrawEntity()
    {
        foreach (Layout layout in dictionary.Values)
        {
            layout.ClearDrawEntity();
        }
    }

    public void RemoveDrawLayer(uint id)
    {
        foreach (Layout layout in dictionary.Values)
        {
            layout.RemoveDrawLayer(id);
        }
    }
}
