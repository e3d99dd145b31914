/*
 * Keeps application settings as a dictionary of string keys to string values, with typed accessors
 * on top that format values on write and parse them on read. Reads go through one string lookup,
 * GetValue(string, ref string), then a StringConvert or type-specific parser; writes go through
 * the SetValue overloads, which reject null or empty keys. Window sizes and positions are stored
 * in logical units at 96 DPI and scaled by a device DPI, either the one given to the constructor
 * or one passed in per call. The whole set can be merged from or saved to XML, or written to and
 * read from a DictionaryWriter/DictionaryReader or a binary stream.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using Point = ValleLia.Math.Point;
using PointF = ValleLia.Math.PointF;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;

namespace ValleLia.Tools
{
  [Serializable]
  public partial class SettingsProvider
  {
    /// <summary>
    /// Every stored value is a string, whatever accessor wrote it; typed getters parse it back on
    /// each read.
    /// </summary>
    private Dictionary<string, string> dictionary;
    /// <summary>
    /// Device DPI used by the overloads that take no dpi argument; 96 is the logical baseline that
    /// stored sizes are expressed in.
    /// </summary>
    private int deviceDPI;

    public SettingsProvider(int dpi)
    {
      dictionary = new Dictionary<string, string>();
      deviceDPI = dpi;
    }

    public SettingsProvider()
    {
      dictionary = new Dictionary<string, string>();
      deviceDPI = 96;
    }

    /// <summary>
    /// Count, Keys and Values expose live views of the backing dictionary, so they reflect later
    /// changes.
    /// </summary>
    public int Count { get { int ei = dictionary.Count; GC.KeepAlive(this); return ei; } }
    public Dictionary<string, string>.KeyCollection Keys { get { Dictionary<string, string>.KeyCollection ei = dictionary.Keys; GC.KeepAlive(this); return ei; } }
    public Dictionary<string, string>.ValueCollection Values { get { Dictionary<string, string>.ValueCollection ei = dictionary.Values; GC.KeepAlive(this); return ei; } }
    /// <summary>
    /// Returns the backing dictionary itself, so callers can add entries that skip the null and
    /// empty key checks in SetValue; after UnionKeyWith this instance holds a different dictionary
    /// object than any reference taken earlier.
    /// </summary>
    public Dictionary<string, string> Dictionary { get { return dictionary; } }

    ///SettingsProviderへのアクセス

    public string get_Item(string key)
    {
      // The value is reset to an empty string so that a missing key, or a null or empty key,
      // returns "" rather than null.
      string value = null;
      value = string.Empty;
      GetValue(key, ref value);
      return value;
    }
    /// <summary>
    /// set_ and get_ pairs share one storage format: set_X writes through SetValue and get_X reads
    /// through the matching GetValue overload, returning the type's zero, false, or null when the
    /// key is absent.
    /// </summary>
    public void set_Item(string key, string value) { SetValue(key, value); }
    public string get_String(string key)
    {
      string value = null;
      value = string.Empty;
      GetValue(key, ref value);
      return value;
    }
    public void set_String(string key, string value) { SetValue(key, value); }
    public bool get_Boolean(string key) { bool ei = false; GetValue(key, ref ei); return ei; }
    public void set_Boolean(string key, bool value) { SetValue(key, value); }
    public byte get_Byte(string key) { byte ei = 0; GetValue(key, ref ei); return ei; }
    public void set_Byte(string key, byte value) { SetValue(key, value); }
    public short get_Int16(string key) { short ei = 0; GetValue(key, ref ei); return ei; }
    public void set_Int16(string key, short value) { SetValue(key, value); }
    public int get_Int32(string key) { int ei = 0; GetValue(key, ref ei); return ei; }
    public void set_Int32(string key, int value) { SetValue(key, value); }
    public long get_Int64(string key) { long ei = 0; GetValue(key, ref ei); return ei; }
    public void set_Int64(string key, long value) { SetValue(key, value); }
    public ushort get_UInt16(string key) { ushort ei = 0; GetValue(key, ref ei); return ei; }
    public void set_UInt16(string key, ushort value) { SetValue(key, value); }
    public uint get_UInt32(string key) { uint ei = 0; GetValue(key, ref ei); return ei; }
    public void set_UInt32(string key, uint value) { SetValue(key, value); }
    public ulong get_UInt64(string key) { ulong ei = 0; GetValue(key, ref ei); return ei; }
    public void set_UInt64(string key, ulong value) { SetValue(key, value); }
    public float get_Single(string key) { float ei = 0; GetValue(key, ref ei); return ei; }
    public void set_Single(string key, float value) { SetValue(key, value); }
    public double get_Double(string key) { double ei = 0; GetValue(key, ref ei); return ei; }
    public void set_Double(string key, double value) { SetValue(key, value); }
    public Point get_Point(string key) { Point ei = new Point(0, 0, 0); GetValue(key, ref ei); return ei; }
    public void set_Point(string key, Point value) { SetValue<Point>(key, value); }
    public PointF get_PointF(string key) { PointF ei = new PointF(0, 0, 0); GetValue(key, ref ei); return ei; }
    public void set_PointF(string key, PointF value) { SetValue<PointF>(key, value); }
    /// <summary>
    /// A missing key yields EntityKey.Empty; a present key is parsed as a UInt64 and wrapped in a
    /// new EntityKey.
    /// </summary>
    public EntityKey get_EntityKey(string key) { EntityKey ei = EntityKey.Empty; GetValue(key, ref ei); return ei; }
    /// <summary>
    /// Stores the key through its FullID rather than the EntityKey itself, which is the form the
    /// EntityKey GetValue overload parses back.
    /// </summary>
    public void set_EntityKey(string key, EntityKey value) { SetValue(key, value.FullID); GC.KeepAlive(this); }
    public Color get_Color(string key)
    {
      // White is returned when the key is missing; a stored value comes back through
      // Color.FromArgb, which does not compare equal to a named color such as Color.White even
      // when the ARGB matches, so compare with ToArgb.
      Color value = Color.White;
      GetValue(key, ref value);
      return value;
    }
    public void set_Color(string key, Color value)
    {
      Color colorValue = value;
      // Colors are stored as the signed ARGB integer, for example opaque white becomes -1.
      SetValue(key, colorValue.ToArgb());
      GC.KeepAlive(this);
    }
    /// <summary>
    /// Array getters return null for a missing key, so callers must check before indexing.
    /// </summary>
    public bool[] get_BooleanArray(string key) { bool[] ei = null; GetValue(key, ref ei); return ei; }
    public void set_BooleanArray(string key, bool[] value) { SetValue(key, value); }
    public byte[] get_ByteArray(string key) { byte[] ei = null; GetValue(key, ref ei); return ei; }
    public void set_ByteArray(string key, byte[] value) { SetValue(key, value); }
    public short[] get_Int16Array(string key) { short[] ei = null; GetValue(key, ref ei); return ei; }
    public void set_Int16Array(string key, short[] value) { SetValue(key, value); }
    public int[] get_Int32Array(string key) { int[] ei = null; GetValue(key, ref ei); return ei; }
    public void set_Int32Array(string key, int[] value) { SetValue(key, value); }
    public long[] get_Int64Array(string key) { long[] ei = null; GetValue(key, ref ei); return ei; }
    public void set_Int64Array(string key, long[] value) { SetValue(key, value); }
    public ushort[] get_UInt16Array(string key) { ushort[] ei = null; GetValue(key, ref ei); return ei; }
    public void set_UInt16Array(string key, ushort[] value) { SetValue(key, value); }
    public uint[] get_UInt32Array(string key) { uint[] ei = null; GetValue(key, ref ei); return ei; }
    public void set_UInt32Array(string key, uint[] value) { SetValue(key, value); }
    public ulong[] get_UInt64Array(string key) { ulong[] ei = null; GetValue(key, ref ei); return ei; }
    public void set_UInt64Array(string key, ulong[] value) { SetValue(key, value); }
    public float[] get_SingleArray(string key) { float[] ei = null; GetValue(key, ref ei); return ei; }
    public void set_SingleArray(string key, float[] value) { SetValue(key, value); }
    public double[] get_DoubleArray(string key) { double[] ei = null; GetValue(key, ref ei); return ei; }
    public void set_DoubleArray(string key, double[] value) { SetValue(key, value); }
    ///文字列の値（get_Item / set_Item と同じ）
    [IndexerName("Value")]
    public string this[string key] { get { return get_Item(key); } set { set_Item(key, value); } }

    /// キーに対応するデータを検索し、あれば取り出す。無ければfalseを返す
    public bool GetValue<TInput>(string key, ref TInput value) where TInput : Enum
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToEnum<TInput>(data); GC.KeepAlive(this); return true;
    }
    /// <summary>
    /// Each typed overload first fetches the raw string; if the key is absent it returns false and
    /// leaves the caller's value untouched, which is what lets the Get... methods with a default
    /// work.
    /// </summary>
    public bool GetValue(string key, ref double[] value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToDoubleArray(data); GC.KeepAlive(this); return true;
    }
    public bool GetValue(string key, ref float[] value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToSingleArray(data); GC.KeepAlive(this); return true;
    }
    public bool GetValue(string key, ref ulong[] value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToUInt64Array(data); GC.KeepAlive(this); return true;
    }
    public bool GetValue(string key, ref uint[] value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToUInt32Array(data); GC.KeepAlive(this); return true;
    }
    public bool GetValue(string key, ref ushort[] value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToUInt16Array(data); GC.KeepAlive(this); return true;
    }
    public bool GetValue(string key, ref long[] value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToInt64Array(data); GC.KeepAlive(this); return true;
    }
    public bool GetValue(string key, ref int[] value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToInt32Array(data); GC.KeepAlive(this); return true;
    }
    public bool GetValue(string key, ref short[] value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToInt16Array(data); GC.KeepAlive(this); return true;
    }
    public bool GetValue(string key, ref byte[] value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToByteArray(data); GC.KeepAlive(this); return true;
    }
    public bool GetValue(string key, ref bool[] value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToBooleanArray(data); GC.KeepAlive(this); return true;
    }
    /// <summary>
    /// The string is parsed as an ARGB integer before the color is built, so the stored form is the
    /// one written by set_Color or SetValue(string, Color).
    /// </summary>
    public bool GetValue(string key, ref Color value)
    {
      string data = null;
      int argb;
      if ((GetValue(key, ref data))) { argb = StringConvert.ToInt32(data); GC.KeepAlive(this); } else return false;
      Color color = Color.FromArgb(argb);
      value = color;
      GC.KeepAlive(this);
      return true;
    }
    public bool GetValue(string key, ref EntityKey value)
    {
      string data = null;
      ulong u64;
      // Reverses set_EntityKey: the text is read as a UInt64 ID and a new EntityKey is built from
      // it.
      if ((GetValue(key, ref data))) { u64 = StringConvert.ToUInt64(data); GC.KeepAlive(this); } else return false;
      EntityKey entityKey = new EntityKey(u64);
      value = entityKey;
      GC.KeepAlive(this);
      return true;
    }
    public bool GetValue(string key, ref PointF value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      // Point and PointF text is handed to the type's own Parse, so it must be in the form that
      // type's ToString produces when written through SetValue<Point> or SetValue<PointF>.
      PointF point = PointF.Parse(data); value = point; GC.KeepAlive(this); return true;
    }
    public bool GetValue(string key, ref Point value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      Point point = Point.Parse(data); value = point; GC.KeepAlive(this); return true;
    }
    public bool GetValue(string key, ref double value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToDouble(data); GC.KeepAlive(this); return true;
    }
    public bool GetValue(string key, ref float value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToSingle(data); GC.KeepAlive(this); return true;
    }
    public bool GetValue(string key, ref ulong value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToUInt64(data); GC.KeepAlive(this); return true;
    }
    public bool GetValue(string key, ref uint value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToUInt32(data); GC.KeepAlive(this); return true;
    }
    public bool GetValue(string key, ref ushort value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToUInt16(data); GC.KeepAlive(this); return true;
    }
    public bool GetValue(string key, ref long value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToInt64(data); GC.KeepAlive(this); return true;
    }
    public bool GetValue(string key, ref int value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToInt32(data); GC.KeepAlive(this); return true;
    }
    public bool GetValue(string key, ref short value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToInt16(data); GC.KeepAlive(this); return true;
    }
    public bool GetValue(string key, ref byte value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToByte(data); GC.KeepAlive(this); return true;
    }
    public bool GetValue(string key, ref bool value)
    {
      string data = null;
      if ((GetValue(key, ref data)) == false) return false;
      value = StringConvert.ToBoolean(data); GC.KeepAlive(this); return true;
    }
    /// <summary>
    /// Lookup that every typed read ends in: a null or empty key, or a key not present, returns
    /// false and leaves value as passed in.
    /// </summary>
    public bool GetValue(string key, ref string value)
    {
      string data = null;
      if (string.IsNullOrEmpty(key)) { GC.KeepAlive(this); return false; }
      data = null;
      if ((dictionary.TryGetValue(key, out data)) == false) { GC.KeepAlive(this); return false; }
      value = data;
      return true;
    }

    /// キーのデータを参照して、keyが無ければ、代わりのvalueを取り出す
    public string GetString(string key, string defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    /// <summary>
    /// Each Get... with a default passes the default by ref; it is overwritten only when the key
    /// exists, so the default comes back for missing keys.
    /// </summary>
    public bool GetBoolean(string key, bool defaultValue = false) { GetValue(key, ref defaultValue); return defaultValue; }
    public byte GetByte(string key, byte defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public short GetInt16(string key, short defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public int GetInt32(string key, int defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public long GetInt64(string key, long defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public ushort GetUInt16(string key, ushort defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public uint GetUInt32(string key, uint defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public ulong GetUInt64(string key, ulong defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public float GetSingle(string key, float defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public double GetDouble(string key, double defaultValue = 0.0) { GetValue(key, ref defaultValue); return defaultValue; }
    public Point GetPoint(string key, Point defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public PointF GetPointF(string key, PointF defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public EntityKey GetEntityKey(string key, EntityKey defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public Color GetColor(string key, Color defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public bool[] GetBooleanArray(string key, bool[] defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public byte[] GetByteArray(string key, byte[] defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public short[] GetInt16Array(string key, short[] defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public int[] GetInt32Array(string key, int[] defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public long[] GetInt64Array(string key, long[] defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public ushort[] GetUInt16Array(string key, ushort[] defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public uint[] GetUInt32Array(string key, uint[] defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public ulong[] GetUInt64Array(string key, ulong[] defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public float[] GetSingleArray(string key, float[] defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }
    public double[] GetDoubleArray(string key, double[] defaultValue) { GetValue(key, ref defaultValue); return defaultValue; }

    /// <summary>
    /// Same pattern for enums, parsed by StringConvert.ToEnum through the constrained
    /// GetValue&lt;TInput&gt;.
    /// </summary>
    public TInput GetEnum<TInput>(string key, TInput defaultValue) where TInput : Enum
    {
      GetValue<TInput>(key, ref defaultValue); return defaultValue;
    }

    /// <summary>
    /// Reads a list stored as key + "Count" plus key + index entries; for key "Recent",
    /// "RecentCount" = "2" reads "Recent0" and "Recent1".
    /// </summary>
    public List<string> GetList(string key)
    {
      string value;
      List<string> stringArray;
      int length;
      int index;
      string value2;
      string index2;

      value = null;
      value2 = null;
      stringArray = new List<string>();
      length = 0;
      string keyCount = key + "Count";
      value2 = null;
      // A missing count key leaves length at 0, so an absent list gives an empty List rather than
      // null.
      if ((GetValue(keyCount, ref value2))) { length = StringConvert.ToInt32(value2); GC.KeepAlive(this); }
      index = 0;
      if ((1 <= length))
        do
        {
          // Reset per item so that a missing indexed entry is added as "" and the list keeps its
          // length.
          value = string.Empty;
          index2 = key + index.ToString();
          GetValue(index2, ref value);
          stringArray.Add(value);
          index = index + 1;
        }
        while ((index < length));
      GC.KeepAlive(this);
      return stringArray;
    }

    /// <summary>
    /// Writes the layout GetList reads; entries left from a longer earlier list stay in the
    /// dictionary, but GetList never reaches them because it stops at the new count.
    /// </summary>
    public void SetList(string key, List<string> list)
    {
      int index;
      string value;
      string keyIndex;
      string keyCount;

      int count = list.Count;
      keyCount = key + "Count";
      SetValue(keyCount, count);
      index = 0;
      if ((1 <= list.Count))
        do
        {
          // Each item is converted with ToString, so a null element in the list throws
          // NullReferenceException.
          value = list[index].ToString();
          keyIndex = key + index.ToString();
          SetValue(keyIndex, value);
          index = index + 1;
        }
        while ((index < list.Count));
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Keeps a most-recent-first list: for list [a, b, c], adding b with maxCount 2 removes the old
    /// b, puts b at the front, then trims to [b, a].
    /// </summary>
    public void AddListToMaxCount(string key, string addValue, int maxCount)
    {
      // A null or empty key, or a null value, leaves the stored list unchanged.
      if (string.IsNullOrEmpty(key) || addValue == null) { GC.KeepAlive(this); return; }
      List<string> list = GetList(key);
      int index = 0;
      if ((1 <= list.Count))
        do
        {
          // Only the first equal entry is removed, so duplicates already in the list remain.
          if (list[index].ToString() == addValue) { list.RemoveAt(index); break; }
          index = index + 1;
        }
        while ((index < list.Count));
      list.Insert(0, addValue);
      // maxCount must not be negative, since RemoveRange is given it as the start index; 0 clears
      // the list.
      if (list.Count > maxCount) list.RemoveRange(maxCount, (list.Count - maxCount));
      SetList(key, list);
    }

    /// <summary>
    /// Returns keys in dictionary enumeration order; StartsWith(string) here is the
    /// culture-sensitive overload.
    /// </summary>
    public List<string> GetPrefixKeys(string keyPrefix)
    {
      string item;
      List<string> keys = new List<string>();
      foreach (string ei in dictionary.Keys)
      {
        item = ei;
        if ((item.StartsWith(keyPrefix))) keys.Add(item);
      }
      GC.KeepAlive(this);
      return keys;
    }

    /// <summary>
    /// The default is a fixed subfolder of the user's Personal folder; this only builds the path
    /// and does not create the folder.
    /// </summary>
    public string GetDirectory(string key)
    {
      string localDocPath = "Rebro Documents";
      string value = GetDirectory(key, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), localDocPath));
      GC.KeepAlive(this);
      return value;
    }
    public string GetDirectory(string key, string defaultValue)
    {
      string directory = null;
      if (GetValue(key, ref directory))
      {
        // A stored directory is used only when non-empty and the existence check with 5.0
        // succeeds; otherwise the default is returned.
        if (string.IsNullOrEmpty(directory) || TimeOut.ExistsDirectory(directory, 5.0) == false) directory = defaultValue;
      }
      else directory = defaultValue;
      GC.KeepAlive(this);
      return directory;
    }
    /// <summary>The default is in logical units, as the stored value.</summary>
    public int GetDots(string key, int defaultValue) { return GetDots(key, defaultValue, true); }
    /// <summary>
    /// Uses the constructor's DPI for the scaling.
    /// </summary>
    public int GetDots(string key, int defaultValue, bool defaultValueIsLogical)
    {
      return GetDots(key, deviceDPI, defaultValue, defaultValueIsLogical);
    }
    /// <summary>
    /// Converts a stored logical value to device dots as round(dpi / 96 * stored); at 144 DPI a
    /// stored 100 becomes 150.
    /// </summary>
    public int GetDots(string key, int dpi, int defaultValue, bool defaultValueIsLogical)
    {
      string datavalue = null;
      double valvavan;
      if (GetValue(key, ref datavalue))
      {
        valvavan = StringConvert.ToDouble(datavalue);
        GC.KeepAlive(this);
        // A stored value is always treated as logical and scaled, whatever defaultValueIsLogical
        // says.
        defaultValue = (int)System.Math.Round((dpi / 96.0) * valvavan);
      }
      else if (defaultValueIsLogical) defaultValue = (int)System.Math.Round((dpi / 96.0) * defaultValue);
      GC.KeepAlive(this);
      return defaultValue;
    }

    /// GUIのサイズの取得設定
    public void GetWindowSize(string key, int dpi, Control control)
    {
      // Size is applied first and maximizing after it, so a maximized form still has the stored
      // size to return to.
      if (control == null) return;
      Form form;
      Size size = new Size();
      size.Width = GetDots(key + "Width", dpi, control.Width, false);
      size.Height = GetDots(key + "Height", dpi, control.Height, false);
      // Size is assigned only when it differs, so an unchanged size does not trigger resize
      // handling.
      if (control.Size != size) control.Size = size;
      form = control as Form;
      if (form != null)
      {
        // Only forms read the maximized flag; a plain control only gets its size.
        bool blData = get_Boolean(key + "Maximized");
        if (blData) form.WindowState = FormWindowState.Maximized;
      }
      GC.KeepAlive(this);
    }
    public void GetWindowSize(string key, Control control)
    {
      GetWindowSize(key, deviceDPI, control);
    }
    /// <summary>
    /// Restores size and location together, then pulls the rectangle onto a screen working area if
    /// it would be hidden.
    /// </summary>
    public void GetWindowBounds(string key, int dpi, Control control)
    {
      if (control == null) return;
      Form form;
      Rectangle bounds = new Rectangle();
      bounds.Width = GetDots(key + "Width", dpi, control.Width, false);
      bounds.Height = GetDots(key + "Height", dpi, control.Height, false);
      bounds.X = GetDots(key + "X", dpi, control.Location.X, false);
      bounds.Y = GetDots(key + "Y", dpi, control.Location.Y, false);
      Rectangle setbounds = BoundsIntersectWorkingArea(bounds, dpi);
      control.Bounds = setbounds;
      form = control as Form;
      if (form != null)
      {
        // Manual start position makes the form keep the assigned bounds instead of being placed by
        // Windows Forms when first shown.
        form.StartPosition = FormStartPosition.Manual;
        bool blData = get_Boolean(key + "Maximized");
        if (blData) form.WindowState = FormWindowState.Maximized;
      }
      GC.KeepAlive(this);
    }
    /// <summary>
    /// Uses the constructor's DPI for the scaling.
    /// </summary>
    public void GetWindowBounds(string key, Control control)
    {
      GetWindowBounds(key, deviceDPI, control);
    }

    /// キーに対応するデータを設定する
    public bool SetValue<TInput>(string key, TInput[] value)
    {
      // Arrays are chosen over the single-value overload and formatted by StringConvert.ToString
      // so the array GetValue overloads can split them back.
      if (string.IsNullOrEmpty(key)) { GC.KeepAlive(this); return false; }
      dictionary[key] = StringConvert.ToString(value);
      GC.KeepAlive(this);
      return true;
    }
    /// <summary>
    /// Stores value.ToString(), so value must not be null; numbers use the current culture's
    /// formatting.
    /// </summary>
    public bool SetValue<TInput>(string key, TInput value)
    {
      if (string.IsNullOrEmpty(key)) { GC.KeepAlive(this); return false; }
      dictionary[key] = value.ToString();
      GC.KeepAlive(this);
      return true;
    }
    /// <summary>
    /// Colors go through ToArgb so the stored text is an integer GetValue(ref Color) can parse.
    /// </summary>
    public bool SetValue(string key, Color value)
    {
      bool bl = SetValue(key, value.ToArgb());
      GC.KeepAlive(this);
      return bl;
    }
    public bool SetValue(string key, string value)
    {
      // A null value is rejected with false, so a key cannot be set to null through this path; an
      // empty string is allowed.
      if (string.IsNullOrEmpty(key) == false && value != null) { dictionary[key] = value; GC.KeepAlive(this); return true; }
      GC.KeepAlive(this);
      return false;
    }
    /// <summary>型ごとの値への名前付きの添え字（settings.Double["key"] のように使う）</summary>
    public sealed class TypedValues<T>
    {
      /// <summary>
      /// TypedValues only forwards to the getter and setter it is given; it holds no values of its
      /// own.
      /// </summary>
      private readonly Func<string, T> getter;
      private readonly Action<string, T> setter;
      internal TypedValues(Func<string, T> getter, Action<string, T> setter) { this.getter = getter; this.setter = setter; }
      public T this[string key] { get { return getter(key); } set { setter(key, value); } }
    }
    /// <summary>
    /// Each access creates a new wrapper, so settings.Double["Zoom"] = 1.5 ends in
    /// set_Double("Zoom", 1.5).
    /// </summary>
    public TypedValues<string> String { get { return new TypedValues<string>(get_String, set_String); } }
    public TypedValues<bool> Boolean { get { return new TypedValues<bool>(get_Boolean, set_Boolean); } }
    public TypedValues<short> Int16 { get { return new TypedValues<short>(get_Int16, set_Int16); } }
    public TypedValues<int> Int32 { get { return new TypedValues<int>(get_Int32, set_Int32); } }
    public TypedValues<double> Double { get { return new TypedValues<double>(get_Double, set_Double); } }

    public bool SetString(string key, string value) { return SetValue(key, value); }
    public void Add(string key, string value) { SetValue(key, value); }
    public void Add(string key, bool value) { SetValue(key, value); }
    public void Add(string key, double value) { SetValue(key, value); }
    /// <summary>
    /// Goes through the generic SetValue, so even a string value is stored via ToString and a null
    /// value throws rather than returning false.
    /// </summary>
    public bool Set<T>(string key, T value) { return SetValue<T>(key, value); }
    ///キーの値を型に変換して返す（無い・変換できなければ既定値）
    public T Get<T>(string key)
    {
      // A missing key gives default(T), which is null for strings, unlike get_Item, which gives
      // "".
      string data = null;
      if (GetValue(key, ref data) == false) return default(T);
      Type type = typeof(T);
      try
      {
        // Enums are parsed with Enum.Parse, which is case-sensitive and also accepts numeric text.
        if (type.IsEnum) return (T)Enum.Parse(type, data);
        // Booleans are read again through GetValue(ref bool) so they use StringConvert's parsing
        // instead of Convert.ChangeType.
        if (type == typeof(bool)) { bool boolValue = false; GetValue(key, ref boolValue); return (T)(object)boolValue; }
        // Other types use invariant-culture conversion; any exception, such as bad text or an
        // unsupported type, is turned into default(T).
        return (T)Convert.ChangeType(data, type, System.Globalization.CultureInfo.InvariantCulture);
      }
      catch (Exception) { return default(T); }
    }
    public bool SetBoolean(string key, bool value) { return SetValue(key, value); }
    public bool SetInt32(string key, int value) { return SetValue(key, value); }
    public bool SetInt16(string key, short value) { return SetValue(key, value); }
    public bool SetBool(string key, bool value) { return SetValue(key, value); }
    public bool SetDouble(string key, double value) { return SetValue(key, value); }
    /// <summary>
    /// Uses the constructor's DPI.
    /// </summary>
    public void SetDots(string key, int value)
    {
      SetDots(key, deviceDPI, value);
    }
    public void SetDots(string key, int dpi, int value)
    {
      // Stores the logical value 96 / dpi * value as a double, the inverse of GetDots; 150 dots at
      // 144 DPI is stored as 100.
      SetValue(key, (96.0 / dpi) * value);
    }

    /// GUIのサイズの取得設定
    public void SetWindowSize(string key, int dpi, Control control)
    {
      // A null control stores nothing; otherwise the maximized flag and a logical size are always
      // written together.
      if (control == null) return;
      double valvavan;
      Form form = control as Form;
      if (form != null && form.WindowState == FormWindowState.Maximized)
      {
        string keyMaximized = key + "Maximized";
        SetValue(keyMaximized, true);
        string keyWidth = key + "Width";
        // Converts pixels to logical units; a width of 1200 at 120 DPI is stored as 960.
        valvavan = 96.0 / dpi;
        SetValue(keyWidth, form.RestoreBounds.Width * valvavan);
        string keyHeight = key + "Height";
        SetValue(keyHeight, form.RestoreBounds.Height * valvavan);
      }
      else
      {
        string keyMaximized = key + "Maximized";
        SetValue(keyMaximized, false);
        string keyWidth = key + "Width";
        valvavan = 96.0 / dpi;
        SetValue(keyWidth, control.Width * valvavan);
        string keyHeight = key + "Height";
        SetValue(keyHeight, control.Height * valvavan);
      }
      GC.KeepAlive(this);
    }
    /// <summary>
    /// Uses the constructor's DPI.
    /// </summary>
    public void SetWindowSize(string key, Control control)
    {
      SetWindowSize(key, deviceDPI, control);
    }
    /// <summary>
    /// Like SetWindowSize but also stores X and Y, in the same logical units GetWindowBounds scales
    /// back.
    /// </summary>
    public void SetWindowBounds(string key, int dpi, Control control)
    {
      if (control == null) return;
      double valvavan;
      Form form = control as Form;
      if (form != null && form.WindowState == FormWindowState.Maximized)
      {
        string keyMaximized = key + "Maximized";
        SetValue(keyMaximized, true);
        string keyWidth = key + "Width";
        valvavan = 96.0 / dpi;
        SetValue(keyWidth, form.RestoreBounds.Width * valvavan);
        string keyHeight = key + "Height";
        SetValue(keyHeight, form.RestoreBounds.Height * valvavan);
        string keyX = key + "X";
        SetValue(keyX, form.RestoreBounds.X * valvavan);
        string keyY = key + "Y";
        SetValue(keyY, form.RestoreBounds.Y * valvavan);
      }
      else
      {
        string keyMaximized = key + "Maximized";
        SetValue(keyMaximized, false);
        string keyWidth = key + "Width";
        valvavan = 96.0 / dpi;
        SetValue(keyWidth, control.Width * valvavan);
        string keyHeight = key + "Height";
        SetValue(keyHeight, control.Height * valvavan);
        string keyX = key + "X";
        SetValue(keyX, control.Location.X * valvavan);
        string keyY = key + "Y";
        SetValue(keyY, control.Location.Y * valvavan);
      }
      GC.KeepAlive(this);
    }
    /// <summary>
    /// Uses the constructor's DPI.
    /// </summary>
    public void SetWindowBounds(string key, Control control)
    {
      SetWindowBounds(key, deviceDPI, control);
    }

    /// 他のユーティリティ

    public bool ContainsKey(string key) { if (string.IsNullOrEmpty(key)) { GC.KeepAlive(this); return false; } bool bl = dictionary.ContainsKey(key); GC.KeepAlive(this); return bl; }

    /// <summary>
    /// Merges XML nodes into the settings: only elements named "Value" with a non-empty Key
    /// attribute are used, and their inner text replaces any existing entry.
    /// </summary>
    public void AddByOverwrite(XmlNodeList xmlNodeList)
    {
      XmlElement element;
      foreach (XmlNode xmlNode in xmlNodeList)
      {
        element = xmlNode as XmlElement;
        if (element != null)
        {
          string id;
          if (element.Name == "Value")
          {
            id = element.GetAttribute("Key");
            if (string.IsNullOrEmpty(id) == false) dictionary[id] = element.InnerText;
          }
        }
      }
      GC.KeepAlive(this);
    }
    ///指定の設定のキーと値をすべて加える（同じキーは上書き）
    public void AddByOverwrite(SettingsProvider source)
    {
      // Copies every entry of source, replacing equal keys and keeping keys only this instance
      // has.
      foreach (KeyValuePair<string, string> ei in source.dictionary)
      {
        dictionary[ei.Key] = ei.Value;
      }
      GC.KeepAlive(this);
    }
    ///まだ無いキーだけを指定の設定から加える
    public void AddByNewly(SettingsProvider source)
    {
      // Keys already present keep their current values; only new keys are taken from source.
      foreach (KeyValuePair<string, string> ei in source.dictionary)
      {
        if (dictionary.ContainsKey(ei.Key) == false) dictionary[ei.Key] = ei.Value;
      }
      GC.KeepAlive(this);
    }
    ///キーの文字列の値（無ければ空文字列）
    public string GetValue(string key) { return get_Item(key); }
    /// <summary>
    /// XML counterpart of AddByNewly(SettingsProvider), with the same Value element and Key
    /// attribute rules as AddByOverwrite.
    /// </summary>
    public void AddByNewly(XmlNodeList xmlNodeList)
    {
      XmlElement element;
      string id;
      foreach (XmlNode xmlNode in xmlNodeList)
      {
        element = xmlNode as XmlElement;
        if (element != null)
        {
          if (element.Name == "Value")
          {
            id = element.GetAttribute("Key");
            if (string.IsNullOrEmpty(id) == false && dictionary.ContainsKey(id) == false) dictionary[id] = element.InnerText;
          }
        }
      }
      GC.KeepAlive(this);
    }

    ///設定内のIdを記号で挟んで記述してある部分を変数のように置き換えられる
    public string ConvertString(string @string, string errorValue, char frontMark, char backMark)
    {
      // Replaces marked keys with their values; for "a{x}b" with '{', '}' and x = "1", the text
      // before the mark gives "a", the key x gives "1", the remaining "b" is added, giving "a1b".
      int index;
      string stringValue = string.Empty;
      int startIndex = 0;
      if ((1 <= @string.Length))
      {
        do
        {
          index = @string.IndexOf(frontMark, startIndex);
          // With no further front mark, the rest of the string is copied and the loop ends.
          if (index < 0) index = @string.Length;
          stringValue = stringValue + @string.Substring(startIndex, (index - startIndex));
          index = index + 1;
          // A front mark as the last character is not copied to the output.
          if (index >= @string.Length) break;
          int index2 = @string.IndexOf(backMark, index);
          // A missing back mark makes the key run to the end of the string.
          if (index2 < 0) index2 = @string.Length;
          string keyString = @string.Substring(index, (index2 - index));
          // Keys not found give errorValue, or when errorValue is null the marked text is written
          // back with both marks.
          if (dictionary.ContainsKey(keyString) == true) stringValue = stringValue + dictionary[keyString];
          else if (errorValue != null) stringValue = stringValue + errorValue;
          else stringValue = stringValue + frontMark + keyString + backMark;
          startIndex = index2 + 1;
        }
        while ((startIndex < @string.Length));
      }
      GC.KeepAlive(this);
      return stringValue;
    }
    /// <summary>
    /// Uses the same scan as ConvertString but only collects each marked key once into keys, which
    /// the caller supplies and which is not cleared first.
    /// </summary>
    public static void GetConvertKeys(string @string, char frontMark, char backMark, StringCollection keys)
    {
      int index;
      int index2;
      int startIndex = 0;
      if ((1 <= @string.Length))
      {
        do
        {
          index = @string.IndexOf(frontMark, startIndex);
          if (index < 0) index = @string.Length;
          index = index + 1;
          if (index >= @string.Length) break;
          index2 = @string.IndexOf(backMark, index);
          if (index2 < 0) index2 = @string.Length;
          string keyString = @string.Substring(index, (index2 - index));
          if (keys.Contains(keyString) == false) keys.Add(keyString);
          startIndex = index2 + 1;
        }
        while ((startIndex < @string.Length));
      }
    }

    ///同じ値の内容か判定する
    public static bool Equal(SettingsProvider settingsProvider1, SettingsProvider settingsProvider2)
    {
      // Two null providers are equal and one null is not; otherwise counts must match and each key
      // must map to the same string in both.
      string key;
      string value, ovalue;

      value = null; ovalue = null;
      if (settingsProvider1 == null && settingsProvider2 == null) return true;
      if (settingsProvider1 == null || settingsProvider2 == null) return false;
      if (settingsProvider1.Count != settingsProvider2.Count) return false;
      Dictionary<string, string>.KeyCollection mykeys = settingsProvider1.dictionary.Keys;
      GC.KeepAlive(settingsProvider1);
      foreach (string ei in mykeys)
      {
        key = ei;
        if (settingsProvider2.ContainsKey(key) == false) return false;
        value = string.Empty;
        settingsProvider1.GetValue(key, ref value);
        ovalue = string.Empty;
        settingsProvider2.GetValue(key, ref ovalue);
        if (ovalue != value) return false;
      }

      return true;
    }

    /// ファイルの読み書き
    public void Clear()
    {
      // Clear and the Remove methods only change this instance's entries.
      dictionary.Clear();
      GC.KeepAlive(this);
    }
    public void Remove(string key)
    {
      dictionary.Remove(key);
      GC.KeepAlive(this);
    }
    /// <summary>
    /// Matching keys are collected first so the dictionary is not changed while its keys are being
    /// enumerated.
    /// </summary>
    public void RemoveStartsWith(string headerKey)
    {
      string key;

      StringCollection collection = new StringCollection();
      foreach (string ei in dictionary.Keys)
      {
        key = ei;
        if (key.StartsWith(headerKey)) collection.Add(key);
      }

      foreach (string ei in collection)
      {
        key = ei;
        dictionary.Remove(key);
      }
      GC.KeepAlive(this);
    }
    /// <summary>
    /// Merges the file's Value elements over the current entries instead of replacing them; false
    /// when the document or its root cannot be opened.
    /// </summary>
    public bool Load(string filename)
    {
      XmlElement documentElement;
      XmlDocument document = Xml.OpenXmlDocument(filename); if (document == null) { GC.KeepAlive(this); return false; }
      documentElement = document.DocumentElement; if (documentElement == null) { GC.KeepAlive(this); return false; }
      AddByOverwrite(documentElement.ChildNodes);
      GC.KeepAlive(this);
      return true;
    }
    ///Loadで読める形式(rootの下にKey属性付きのValue要素)でファイルへ書き込む
    public bool Save(string filename)
    {
      // Writes one Value element per entry under the root element of the created document; any
      // exception from saving the file is reported as false.
      XmlDocument document = Xml.CreateXmlDocument(false);
      XmlElement root = document.DocumentElement;
      foreach (KeyValuePair<string, string> ei in dictionary)
      {
        XmlElement element = document.CreateElement("Value");
        element.SetAttribute("Key", ei.Key);
        element.InnerText = ei.Value;
        root.AppendChild(element);
      }
      try { document.Save(filename); }
      catch (Exception) { GC.KeepAlive(this); return false; }
      GC.KeepAlive(this);
      return true;
    }
    ///Read(DictionaryReader, string)で読める形式で書き込む
    public void Write(DictionaryWriter writer, string key)
    {
      // For key "S" this writes "SCount" and then "S0.Key", "S0.Value", "S1.Key" and so on, the
      // layout Read(DictionaryReader, string) expects.
      int index = 0;
      writer.WriteInt32(key + "Count", dictionary.Count);
      foreach (KeyValuePair<string, string> ei in dictionary)
      {
        writer.WriteString(key + index + ".Key", ei.Key);
        writer.WriteString(key + index + ".Value", ei.Value);
        index = index + 1;
      }
      GC.KeepAlive(this);
    }
    ///Read(Stream)で読める形式で書き込む（ストリームは閉じない）
    public void Write(Stream stream)
    {
      // The BinaryWriter is flushed but not disposed, so the stream stays open; a count is
      // followed by length-prefixed key and value strings.
      BinaryWriter bw = new BinaryWriter(stream);
      bw.Write(dictionary.Count);
      foreach (KeyValuePair<string, string> ei in dictionary)
      {
        bw.Write(ei.Key);
        // A null value is written as "" so the reader always finds a string in that position.
        bw.Write(ei.Value ?? string.Empty);
      }
      bw.Flush();
      GC.KeepAlive(this);
    }
    ///内容を指定の設定と同じにする
    public void Copy(SettingsProvider source)
    {
      // Without this check, clearing first would also empty the source.
      if (ReferenceEquals(source, this)) return;
      dictionary.Clear();
      foreach (KeyValuePair<string, string> ei in source.dictionary) dictionary[ei.Key] = ei.Value;
      GC.KeepAlive(this);
    }
    /// <summary>
    /// Replaces the current contents: the dictionary is cleared before reading.
    /// </summary>
    public void Read(DictionaryReader reader, string key)
    {
      int index;

      string keyValue, valueData;

      keyValue = null; valueData = null;
      dictionary.Clear();
      // count starts at 0, so nothing is read unless the reader supplies a positive count.
      int count = 0; reader.ReadInt32(key + "Count", ref count);
      index = 0;
      if ((1 <= count))
        do
        {
          string keyPrefix = key + index;
          keyValue = null;
          valueData = null;
          reader.ReadString(keyPrefix + ".Key", ref keyValue);
          reader.ReadString(keyPrefix + ".Value", ref valueData);
          // Pairs with an empty key or a null value are skipped, so the result can hold fewer
          // entries than count.
          if ((string.IsNullOrEmpty(keyValue) == false && valueData != null)) dictionary[keyValue] = valueData;
          index = index + 1;
        } while ((index < count));
      GC.KeepAlive(this);
    }
    /// <summary>
    /// Unlike the reader overload, this does not clear first, so entries read are merged over
    /// existing ones.
    /// </summary>
    public void Read(Stream stream)
    {
      int index;
      BinaryReader br = new BinaryReader(stream);
      int count = br.ReadInt32();
      // A zero or negative count reads nothing; otherwise exactly count key and value pairs are
      // consumed from the stream.
      if ((1 <= count))
      {
        index = count;
        do
        {
          string keyValue = br.ReadString();
          string valueData = br.ReadString();
          if ((string.IsNullOrEmpty(keyValue) == false && valueData != null)) dictionary[keyValue] = valueData;
          index = index - 1;
        } while (index != 0);
      }
      GC.KeepAlive(this);
    }

    ///現在の状態の複製を戻す
    public SettingsProvider Clone()
    {
      // The clone keeps the same DPI, so its valvavan conversions match this instance's.
      SettingsProvider settingsProvider = new SettingsProvider(deviceDPI);
      // Copy fills the new instance with the same keys and string values.
      settingsProvider.Copy(this);
      return settingsProvider;
    }

    ///設定内のキーを統一する、又は差異は""にする
    public void UnionKeyWith(SettingsProvider sp, bool unionValue)
    {
      // Keeps keys whose values match in both; with this {a:1, b:2} and sp {a:1, b:3, c:4},
      // unionValue false gives {a:1, b:"", c:""} and true gives {a:1}.
      string keyString;
      Dictionary<string, string> dic;

      Dictionary<string, string> double_dic = sp.dictionary;
      // An empty or null sp dictionary clears this instance entirely.
      if (double_dic != null && double_dic.Count > 0)
      {
        HashSet<string> keyList = new HashSet<string>(dictionary.Keys);
        keyList.UnionWith(sp.dictionary.Keys);
        dic = new Dictionary<string, string>();
        foreach (string ei in keyList)
        {
          keyString = ei;
          // A key present in only one side is treated as a differing value.
          string value1, value2;
          if (dictionary.TryGetValue(keyString, out value1) && double_dic.TryGetValue(keyString, out value2) && value1 == value2) dic[keyString] = value1;
          else if (unionValue == false) dic[keyString] = "";
        }
        // The merged result is a new dictionary object, so references from the Dictionary property
        // taken earlier no longer see this instance's contents.
        dictionary = dic;
      }
      else dictionary.Clear();
      GC.KeepAlive(this);
    }

    ///設定内に空文字列が含まれているかを判定する
    public bool IsExistsEmptyValue(string key)
    {
      // True only when the key exists and its value is empty; key must not be null, since
      // Dictionary.ContainsKey throws on null.
      if (dictionary.ContainsKey(key) && string.IsNullOrEmpty(dictionary[key])) { GC.KeepAlive(this); return true; }
      return false;
    }


    /// <summary>
    /// noContains gets this instance's keys missing from infos and extra gets infos keys missing
    /// here; both lists are appended to, not cleared.
    /// </summary>
    public void CompairKey(SettingsProvider infos, List<string> noContains, List<string> extra)
    {
      foreach (string ei in dictionary.Keys)
      {
        if (!infos.ContainsKey(ei)) noContains.Add(ei);
      }

      foreach (string ei in infos.dictionary.Keys)
      {
        if (!ContainsKey(ei)) extra.Add(ei);
      }
      GC.KeepAlive(this);
    }

    ///英語の単語変換
    public StringCollection Translation(Dictionary<string, string> words)
    {
      // Each value is looked up as a word; found words replace the value, and others become
      // "++value++" and are reported once in the returned collection.
      string key;
      string _new = null;
      StringCollection unTranslates = new StringCollection();
      SettingsProvider copy = new SettingsProvider();
      // Keys are enumerated from a copy so the loop is not enumerating the dictionary it writes
      // to.
      copy.Copy(this);
      foreach (string ei in copy.dictionary.Keys)
      {
        key = ei;
        _new = null;
        if ((!words.TryGetValue(dictionary[key], out _new)))
        {
          if (!unTranslates.Contains(dictionary[key])) unTranslates.Add(dictionary[key]);
          string suffix = "++";
          _new = "++" + dictionary[key] + suffix;
        }
        dictionary[key] = _new;
      }
      GC.KeepAlive(this);
      return unTranslates;
    }

    ///比較用のイコール
    public bool IsEqualsForObjectCompare(object @object)
    {
      // Any object that is not a SettingsProvider is unequal; otherwise counts must match and each
      // key's value must be equal by string Equals.
      SettingsProvider other = @object as SettingsProvider;
      if (other == null) return false;
      Dictionary<string, string> o;
      int tCount = other.dictionary.Count;
      if (dictionary.Count != tCount) { GC.KeepAlive(this); return false; }
      string key;
      foreach (string ei in dictionary.Keys)
      {
        key = ei;
        if (other.dictionary.ContainsKey(key) == false) { GC.KeepAlive(this); return false; }
        o = other.dictionary;
        if (!dictionary[key].Equals(o[key])) { GC.KeepAlive(this); return false; }
      }
      return true;
    }

    /// <summary>
    /// Keeps bounds when the rectangle, shrunk by a DPI-scaled margin of 16 logical pixels per
    /// side, still overlaps the working area; otherwise it is moved to fit.
    /// </summary>
    private static Rectangle BoundsIntersectWorkingArea(Rectangle bounds, int dpi)
    {
      Rectangle r2 = Screen.GetWorkingArea(bounds);
      Rectangle r3 = bounds;
      // At 96 DPI the margin is 16 pixels, at 144 DPI it is 24, removed from each side.
      int w = (int)System.Math.Round((double)dpi / 96 * 16);
      r3.X += w;
      r3.Y += w;
      w *= 2;
      r3.Width -= w;
      r3.Height -= w;
      if (r2.IntersectsWith(r3)) return bounds;
      // Bottom and right edges are fitted first and top and left after, so a window larger than
      // the area ends up aligned to its top-left.
      if (r2.Bottom < bounds.Bottom) bounds.Y = r2.Bottom - bounds.Height;
      if (r2.Top > bounds.Top) bounds.Y = r2.Y;
      // With a working area 1920 wide and bounds X 2000, width 800, X becomes 1920 - 800 = 1120.
      if (r2.Right < bounds.Right) bounds.X = r2.Right - bounds.Width;
      if (r2.Left > bounds.Left) bounds.X = r2.X;
      return bounds;
    }
  }
}
