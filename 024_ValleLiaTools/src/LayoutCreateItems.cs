/*
 * Groups named lists of layout-creation entries into sets and saves and loads the whole collection
 * through a SettingsProvider. LayoutCreateItem pairs a name with one LayoutCreateInfos.
 * LayoutCreateItems holds the sets and a selected index, and passes usage checks and renames on to
 * every set. Save writes Version 2, a Count, each set's name under "ItemN.Name" and its entries
 * through LayoutCreateInfos.Save(setting, N). When Version is 1 or absent, Load instead reads one
 * bare list into a single set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
  public class LayoutCreateItem
  {
    public string Name;
    public LayoutCreateInfos LayoutCreateInfos;

    public LayoutCreateItem()
    {
      LayoutCreateInfos = new LayoutCreateInfos();
    }

    /// <summary>
    /// The name string reference is assigned, and the entries are copied into new objects through
    /// LayoutCreateInfos.Copy, so the two items never share entry objects.
    /// </summary>
    public void Copy(LayoutCreateItem source)
    {
      Name = source.Name;
      LayoutCreateInfos.Copy(source.LayoutCreateInfos);
    }

    public LayoutCreateItem Clone()
    {
      LayoutCreateItem dst = new LayoutCreateItem();
      dst.Copy(this);
      return dst;
    }

    /// <summary>
    /// Lets any code that formats an item as text show its set name.
    /// </summary>
    public override string ToString()
    {
      return Name;
    }
  }

  public class LayoutCreateItems
  {
    public const int Version = 2;
    public List<LayoutCreateItem> Items;
    /// <summary>
    /// Saved and loaded as a plain number; it is never checked against Items.Count here.
    /// </summary>
    public int SelectedIndex;

    public LayoutCreateItems()
    {
      Items = new List<LayoutCreateItem>();
    }

    /// <summary>
    /// True if any set holds an entry that uses layoutName; the scan stops at the first hit.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsUsedLayout(string layoutName)
    {
      int index;

      index = 0;
      if (0 < Items.Count)
      {
        do
        {
          if (Items[index].LayoutCreateInfos.IsUsedLayout(layoutName))
          {
            return true;
          }
          ++index;
        } while (index < Items.Count);
      }
      return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsUsedFrame(string frameName)
    {
      int index;
      index = 0;
      if (0 < Items.Count)
      {
        do
        {
          if (Items[index].LayoutCreateInfos.IsUsedFrame(frameName))
          {
            return true;
          }
          ++index;
        } while (index < Items.Count);
      }
      return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool ExchangeLayoutName(string oldLayoutName, string newLayoutName)
    {
      bool result;
      int index;

      result = false;
      index = 0;
      if (0 < Items.Count)
      {
        do
        {
          // The call sits before || so every set is renamed. With result first, short-circuiting
          // would skip the remaining sets once one had reported a change.
          result = Items[index].LayoutCreateInfos.ExchangeLayoutName(oldLayoutName, newLayoutName) || result;
          ++index;
        } while (index < Items.Count);
      }
      return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool ExchangeFrameName(string oldFrameName, string newFrameName)
    {
      bool result;
      int index;

      result = false;
      index = 0;
      if (0 < Items.Count)
      {
        do
        {
          result = Items[index].LayoutCreateInfos.ExchangeFrameName(oldFrameName, newFrameName) || result;
          ++index;
        } while (index < Items.Count);
      }
      return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Load(SettingsProvider setting)
    {
      LayoutCreateItem item;
      int index;
      int count;
      string key = null;
      LayoutCreateItem info;
      LayoutCreateInfos infos;
      string name;

      // Cleared before the null check, so a null setting leaves the collection empty and returns
      // false.
      Items.Clear();

      if (setting == null)
      {
        return false;
      }

      // Version defaults to 1, so settings without a "Version" key, such as those from
      // LayoutCreateInfos.Write, load as version 1. Any other value takes the multi-set branch.
      int version = 1;
      setting.GetValue("Version", ref version);

      // Version 1 path: Items is empty after the Clear, so one new set is added, given a fixed
      // name and filled from the bare "InfoCount" and "InfoN" keys. SelectedIndex keeps whatever
      // value it had before.
      if (version == 1)
      {
        if (Items.Count == 0)
        {
          item = new LayoutCreateItem();
          Items.Add(item);
        }

        item = Items[0];
        item.Name = "レイアウトセット1";

        if (item.LayoutCreateInfos == null)
        {
          item.LayoutCreateInfos = new LayoutCreateInfos();
        }

        item.LayoutCreateInfos.Load(setting);
      }
      else
      {
        count = 0;
        setting.GetValue("Count", ref count);
        if (0 < count)
        {
          index = 0;
          do
          {
            info = new LayoutCreateItem();

            name = "";
            key = "Item" + index + ".Name";
            setting.GetValue(key, ref name);
            info.Name = name;

            infos = new LayoutCreateInfos();
            info.LayoutCreateInfos = infos;

            // Passing the set index keeps reads in step with Save. Set 0 reads the bare
            // "InfoCount" and "Info0" keys, while set 1 reads "Item1.InfoCount" and "Item1.Info0".
            infos.Load(setting, index);

            Items.Add(info);

            ++index;
          } while (index < count);
        }

        int selectedIndex = 0;
        setting.GetValue("SelectedIndex", ref selectedIndex);
        SelectedIndex = selectedIndex;
      }

      return true;
    }

    /// <summary>
    /// An exception from opening or reading gives false. Read's own return value is not used, so
    /// true means only that nothing threw.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Load(string filename)
    {
      bool result;
      FileStream fs;

      result = false;
      try
      {
        fs = new FileStream(filename, FileMode.Open, FileAccess.Read);

        Read(fs);

        fs.Close();

        result = true;
      }
      catch (System.Exception)
      {
      }
      return result;   // Error Return;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Save(SettingsProvider setting)
    {
      string item;
      int count;
      int index;
      string key;

      if (setting == null)
      {
        return false;
      }

      // Example: sets "A" with 2 entries and "B" with 1 entry write Version 2, Count 2, Item0.Name
      // A, InfoCount 2, Info0.*, Info1.*, then Item1.Name B, Item1.InfoCount 1, Item1.Info0.*, and
      // finally SelectedIndex.
      setting.SetValue("Version", Version);
      count = Items.Count;
      setting.SetValue("Count", count);
      if (0 < Items.Count)
      {
        index = 0;
        do
        {
          item = Items[index].Name;

          key = "Item" + index + ".Name";
          setting.SetValue(key, item);

          Items[index].LayoutCreateInfos.Save(setting, index);
          ++index;
        } while (index < Items.Count);
      }

      setting.SetValue("SelectedIndex", SelectedIndex);

      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Save(string filename)
    {
      bool result;

      result = false;
      try
      {
        // FileMode.Create replaces an existing file with the new content.
        var fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
        Write(fs);
        fs.Close();

        result = true;
      }
      catch (System.Exception)
      {
      }
      return result;   // Error Return
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Read(Stream stream)
    {
      SettingsProvider setting;

      setting = new SettingsProvider();
      setting.Read(stream);
      return Load(setting);
    }

    /// <summary>
    /// The settings are written to the stream whatever Save returns. Here the setting is always new
    /// and non-null, so Save returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Write(Stream stream)
    {
      bool result;
      SettingsProvider setting;

      setting = new SettingsProvider();
      result = Save(setting);
      setting.Write(stream);
      return result;
    }

    /// <summary>
    /// Replaces all sets with copies made through LayoutCreateItem.Copy and takes over the source's
    /// SelectedIndex.
    /// </summary>
    public void Copy(LayoutCreateItems source)
    {
      LayoutCreateItem info2;

      Items.Clear();
      foreach (LayoutCreateItem info_loopVariable in source.Items)
      {
        var info = info_loopVariable;
        info2 = new LayoutCreateItem();
        info2.Copy(info);
        Items.Add(info2);
      }

      SelectedIndex = source.SelectedIndex;
    }

    public LayoutCreateItems Clone()
    {
      LayoutCreateItems dst;

      dst = new LayoutCreateItems();
      dst.Copy(this);

      return dst;
    }

    /// <summary>
    /// Only empties Items; SelectedIndex keeps its value.
    /// </summary>
    public void Clear()
    {
      Items.Clear();
    }
  }   //|   LayoutCreateItems;
}
