/*
 * Keeps an ordered list of LayoutCreateInfo entries and moves it to and from a SettingsProvider, a
 * stream or a file. Files go through Read and Write, which wrap the stream in a new
 * SettingsProvider and call the settings-level Load or Save with index 0. The index picks the key
 * prefix: bare "InfoCount" and "InfoN" for 0, and "ItemK.InfoCount" and "ItemK.InfoN" otherwise.
 * That lets an owning collection store several lists in one settings set. Lookups and renames walk
 * the list in order and compare names with string equality, which is ordinal and case-sensitive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
  public class LayoutCreateInfos
  {
    /// <summary>
    /// Written under "Version" by Save(setting). LayoutCreateItems.Load reads a value of 1 as the
    /// single-list format.
    /// </summary>
    public const int Version = 1;

    private List<LayoutCreateInfo> infos;

    public LayoutCreateInfos()
    {
      infos = new List<LayoutCreateInfo>();
    }

    public List<LayoutCreateInfo> Infos
    {
      get { return infos; }
    }

    /// <summary>
    /// Returns the first entry whose Name equals name, or null when the list is empty or nothing
    /// matches.
    /// </summary>
    public LayoutCreateInfo FindByName(string name)
    {
      LayoutCreateInfo info;

      foreach (LayoutCreateInfo info_loopVariable in infos)
      {
        info = info_loopVariable;
        if (info.Name == name)
        {
          return info;
        }
      }
      return null;
    }

    /// <summary>
    /// Uses the same match as FindByName but returns a position: the first matching index when
    /// names repeat, and -1 when nothing matches.
    /// </summary>
    public int IndexOfName(string name)
    {
      int index;

      index = 0;
      if (0 < infos.Count)
      {
        do
        {
          if (infos[index].Name == name)
          {
            return index;
          }
          ++index;
        } while (index < infos.Count);
      }
      return -1;
    }

    /// <summary>
    /// MarshalAs U1 makes the bool cross interop as a single byte. The result is true as soon as
    /// any entry's LayoutName matches.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsUsedLayout(string layoutName)
    {
      int index;

      index = 0;
      if (0 < infos.Count)
      {
        do
        {
          if (infos[index].LayoutName == layoutName)
          {
            return true;
          }
          ++index;
        } while (index < infos.Count);
      }
      return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsUsedFrame(string frameName)
    {
      int index;

      index = 0;
      if (0 < infos.Count)
      {
        do
        {
          if (infos[index].FrameName == frameName)
          {
            return true;
          }
          ++index;
        } while (index < infos.Count);
      }
      return false;
    }

    /// <summary>
    /// Renames every entry that uses the old name, not just the first. Returns true only if at
    /// least one entry changed. Identical old and new names return false straight away, so a no-op
    /// is not reported as a change.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool ExchangeLayoutName(string oldLayoutName, string newLayoutName)
    {
      bool result;
      int index;

      if (oldLayoutName == newLayoutName)
      {
        return false;
      }

      result = false;
      index = 0;
      if (0 < infos.Count)
      {
        do
        {
          if (infos[index].LayoutName == oldLayoutName)
          {
            infos[index].LayoutName = newLayoutName;
            result = true;
          }
          ++index;
        } while (index < infos.Count);
      }
      return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool ExchangeFrameName(string oldFrameName, string newFrameName)
    {
      bool result;
      int index;

      if (oldFrameName == newFrameName)
      {
        return false;
      }

      result = false;
      index = 0;
      if (0 < infos.Count)
      {
        do
        {
          if (infos[index].FrameName == oldFrameName)
          {
            infos[index].FrameName = newFrameName;
            result = true;
          }
          ++index;
        } while (index < infos.Count);
      }
      return result;
    }

    public LayoutCreateInfos Clone()
    {
      LayoutCreateInfos dst;

      dst = new LayoutCreateInfos();
      dst.Copy(this);
      return dst;
    }

    /// <summary>
    /// Replaces this list's contents. Each source entry is copied into a new LayoutCreateInfo, so
    /// the two lists never share element objects.
    /// </summary>
    public void Copy(LayoutCreateInfos source)
    {
      LayoutCreateInfo info;
      LayoutCreateInfo info2;

      infos.Clear();

      foreach (LayoutCreateInfo info_loopVariable in source.infos)
      {
        info = info_loopVariable;
        info2 = new LayoutCreateInfo();
        info2.Copy(info);
        infos.Add(info2);
      }
    }

    /// <summary>
    /// The index selects the key prefix. Index 2 reads "Item2.InfoCount" and then "Item2.Info0",
    /// "Item2.Info1" and so on, while index 0 reads "InfoCount" and "Info0". A null setting returns
    /// false and leaves the list untouched. Otherwise the list is cleared and rebuilt, and a count
    /// of zero or less leaves it empty.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Load(SettingsProvider setting, int index)
    {
      LayoutCreateInfo info;
      int index2;
      int count;

      if (setting == null)
      {
        return false;
      }
      infos.Clear();

      if (index == 0)
      {
        count = 0;
        setting.GetValue("InfoCount", ref count);
      }
      else
      {
        count = 0;
        setting.GetValue("Item" + index + ".InfoCount", ref count);
      }
      index2 = 0;
      if (0 < count)
      {
        do
        {
          info = new LayoutCreateInfo();
          if (index == 0)
          {
            info.Load("Info" + index2, setting);
          }
          else
          {
            info.Load("Item" + index + ".Info" + index2, setting);
          }
          infos.Add(info);
          ++index2;
        } while (index2 < count);
      }
      return true;
    }

    /// <summary>
    /// Reads the bare "InfoCount" and "InfoN" keys, like Load(setting, 0). Any "Version" key is not
    /// looked at.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Load(SettingsProvider setting)
    {
      LayoutCreateInfo info;
      int index;
      int count;

      if (setting == null)
      {
        return false;
      }
      infos.Clear();

      count = 0;
      setting.GetValue("InfoCount", ref count);
      index = 0;
      if (0 < count)
      {
        do
        {
          info = new LayoutCreateInfo();
          info.Load("Info" + index, setting);
          infos.Add(info);
          ++index;
        } while (index < count);
      }
      return true;
    }

    /// <summary>
    /// Any exception from opening or reading the file is swallowed and reported as false. The
    /// finally block closes the stream on both paths.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Load(string filename)
    {
      FileStream fs;

      fs = null;
      try
      {
        fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
        Read(fs);
        return true;
      }
      catch (System.Exception)
      {
      }
      finally
      {
        if (fs != null)
        {
          fs.Close();
        }
      }

      return false;
    }

    /// <summary>
    /// Writes the count and then each entry with the same prefix rule that Load(setting, index)
    /// reads, so the two must change together. Unlike Save(setting), it writes no "Version" key.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Save(SettingsProvider setting, int index)
    {
      int count;
      int Index;

      if (setting == null)
      {
        return false;
      }

      if (index == 0)
      {
        count = infos.Count;
        setting.SetValue("InfoCount", count);
      }
      else
      {
        count = infos.Count;
        setting.SetValue("Item" + index + ".InfoCount", count);
      }
      Index = 0;
      foreach (LayoutCreateInfo info_loopVariable in infos)
      {
        var info = info_loopVariable;
        if (index == 0)
        {
          info.Save("Info" + Index, setting);
        }
        else
        {
          info.Save("Item" + index + ".Info" + Index, setting);
        }
        ++Index;
      }
      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Save(SettingsProvider setting)
    {
      int count;
      int index;

      if (setting == null)
      {
        return false;
      }

      // Marks the data as the single-list form, which LayoutCreateItems.Load tells apart from its
      // multi-set form by this value.
      setting.SetValue("Version", Version);

      count = infos.Count;
      setting.SetValue("InfoCount", count);
      index = 0;
      foreach (LayoutCreateInfo info_loopVariable in infos)
      {
        var info = info_loopVariable;
        info.Save("Info" + index, setting);
        ++index;
      }

      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Save(string filename)
    {
      FileStream fs;

      fs = null;
      try
      {
        // FileMode.Create truncates an existing file, so a failed Write can leave a partly written
        // or empty file behind.
        fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
        Write(fs);
        return true;
      }
      catch (System.Exception)
      {
      }
      finally
      {
        if (fs != null)
        {
          fs.Close();
        }
      }

      return false;
    }

    /// <summary>
    /// Builds a fresh SettingsProvider, fills it from the stream, then loads under the given index
    /// prefix.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Read(Stream stream, int index)
    {
      SettingsProvider setting;

      setting = new SettingsProvider();
      setting.Read(stream);
      return Load(setting, index);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Read(Stream stream)
    {
      SettingsProvider setting;

      setting = new SettingsProvider();
      setting.Read(stream);
      return Load(setting, 0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Write(Stream stream, int index)
    {
      SettingsProvider setting;

      setting = new SettingsProvider();
      if (!Save(setting, index))
      {
        return false;
      }

      setting.Write(stream);
      return true;
    }

    /// <summary>
    /// Goes through Save(setting, 0), so the stream gets the bare keys but no "Version" key, unlike
    /// Save(setting).
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Write(Stream stream)
    {
      SettingsProvider setting;

      setting = new SettingsProvider();
      if (!Save(setting, 0))
      {
        return false;
      }

      setting.Write(stream);
      return true;
    }
  }   //   LayoutCreateInfos;
}
