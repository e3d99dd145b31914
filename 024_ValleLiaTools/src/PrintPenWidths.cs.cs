/*
 * Holds two families of print settings. PrintPenWidths is a list of named PrintPenWidth sets plus
 * a current set name. PrintPenColors is a list of named PrintPenColor tables, each mapping color
 * numbers 1 to 255 to another color number or an opaque ARGB color. Both persist through a
 * SettingsProvider under a key prefix as "Version", "Count" and one "Item{i}." sub-prefix per
 * entry. File Load and Save open a FileStream and go through Read or Write with an empty prefix,
 * which call the SettingsProvider-based Load and Save. Set names serve as identifiers for lookup,
 * replacement, renaming and removal.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace ValleLia.Tools
{

    //印刷ペン太さ設定
    [Serializable()]
    public class PrintPenWidths
    {
        /// <summary>
        /// Written under the "Version" key by Save; Load in this class reads that key but accepts
        /// any value.
        /// </summary>
        public const int Version = 1;
        /// <summary>
        /// Name of the set GetCurrentSet prefers; it need not match any stored set, because
        /// GetCurrentSet falls back when it does not.
        /// </summary>
        public string CurrentSetName;
        public PrintPenWidths()
        {
            CurrentSetName = "";
            list = new List<PrintPenWidth>();


        }

        public int Count { get { int count = list.Count; GC.KeepAlive(this); return count; } }

        /// <summary>
        /// Linear search by exact, case-sensitive name that returns the first match. It returns
        /// null for null, empty or whitespace names and for names not found.
        /// </summary>
        public PrintPenWidth this[string name]
        {
            get
            {
                if (String.IsNullOrWhiteSpace(name))
                {
                    GC.KeepAlive(this);
                    return null;
                }

                foreach (PrintPenWidth ppw in list)
                {
                    if (ppw.SetName == name)
                    {
                        {
                            GC.KeepAlive(this);
                            return ppw;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Position in list order, which Sort and Add change; an out-of-range index throws from the
        /// List.
        /// </summary>
        public PrintPenWidth this[int index]
        {
            get
            {
                PrintPenWidth p = (PrintPenWidth)(list[index]);
                GC.KeepAlive(this);
                return p;
            }

        }

        /// <summary>
        /// Name GetCurrentSet tries second, after CurrentSetName.
        /// </summary>
        static public string StandardSetName
        {
            get
            {
                return "標準";
               
            }
        }



        /// <summary>
        /// Rebuilds the list from keys under the prefix: CurSetName goes into CurrentSetName, then
        /// Count is read, then for key "P." the items "P.Item0.", "P.Item1." and so on. Entries
        /// whose PrintPenWidth.Load returns false are skipped, so the list can hold fewer sets than
        /// Count says. Returns false only for a null setting, and then leaves the list untouched.
        /// </summary>
        public bool Load(SettingsProvider setting, string key)
        {
            int i;
            PrintPenWidth printPenWidth;
            string curKey;
            int count;
            string countKey = null;

            if (setting == null)
            {
                return false;
            }
            string versionKey, curSetNameKey, item;
            int ver = 0;
            versionKey = key + "Version";
            setting.GetValue(versionKey, ref ver);

            countKey = "";
            curSetNameKey = key + "CurSetName";
            setting.GetValue(curSetNameKey, ref countKey);
            CurrentSetName = countKey;

            list.Clear();
            // count is zeroed first, so the loop runs only if GetValue writes a positive value.
            count = 0;
            countKey = key + "Count";
            setting.GetValue(countKey, ref count);
            for (i = 0; i < count; i++)
            {
                item = "Item";
                curKey = key + item + i + ".";
                printPenWidth = new PrintPenWidth();
                if (printPenWidth.Load(setting, curKey))
                {
                    list.Add(printPenWidth);
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// ファイルより印刷ペン太さ設定をロードする
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>成否</returns>
        public bool Load(string filename)
        {
            System.IO.FileStream fs;
            bool success = false;

            // Opens the file read-only and parses it with an empty key prefix; any exception,
            // including a missing file, leaves the result false.
            try
            {
                fs = new System.IO.FileStream(filename,
                    System.IO.FileMode.Open,
                    System.IO.FileAccess.Read);
                success = Read(fs, "");
                fs.Close();
            }
            catch (Exception)
            {
            }

            GC.KeepAlive(this);
            return success;
        }



        /// <summary>
        /// Writes the key layout Load reads: the constant Version, the current set name, the count,
        /// and then the sets in list order as Item0., Item1. and so on. The order left by Sort is
        /// therefore what a later Load restores.
        /// </summary>
        public bool Save(SettingsProvider setting, string key)
        {
            int i;
            string curkey, countKey, item;
            int count;
            string curSetNameKey;
            string versionKey;
            if (setting == null)
            {
                return false;
            }

            versionKey = key + "Version";
            setting.SetValue(versionKey, Version);
            curSetNameKey = key + "CurSetName";
            setting.SetValue(curSetNameKey, CurrentSetName);

            count = list.Count;
            countKey = key + "Count";
            setting.SetValue(countKey, count);
            i = 0;

            foreach (PrintPenWidth printPenWidth in list)
            {
                item = "Item";
                curkey = key + item + i + ".";
                printPenWidth.Save(setting, curkey);
                i++;
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// ファイルに印刷ペン太さ設定情報を保存する
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>成否</returns>
        public bool Save(string filename)
        {
            System.IO.FileStream fs;
            bool success = false;

            // FileMode.Create overwrites an existing file or makes a new one; any exception leaves
            // the result false.
            try
            {
                fs = new System.IO.FileStream(filename,
                    System.IO.FileMode.Create,
                    System.IO.FileAccess.Write);
                success = Write(fs, "");
                fs.Close();
            }
            catch (Exception)
            {
            }

            GC.KeepAlive(this);
            return success;
        }

        /// <summary>
        /// ストリームより印刷ペン太さ設定をロードする
        /// </summary>
        /// <param name="stream">ストリーム</param>
        /// <param name="key">キー</param>
        /// <returns>成否</returns>
        public bool Read(System.IO.Stream stream, string key)
        {
            SettingsProvider setting;
            bool success = false;

            // The whole stream is parsed into a fresh SettingsProvider before Load runs, and an
            // exception from either step gives false.
            setting = new SettingsProvider();
            try
            {
                setting.Read(stream);
                success = Load(setting, key);
            }
            catch (Exception)
            {
            }

            return success;
        }

        public bool Write(System.IO.Stream stream, string key)
        {
            SettingsProvider setting;
            bool success = false;

            // Fills a fresh SettingsProvider through Save and only then writes it to the stream,
            // so nothing is written if Save reports failure.
            try
            {
                setting = new SettingsProvider();
                if (Save(setting, key) == false)
                {
                    return false;
                }
                setting.Write(stream);
                success = true;
            }
            catch (Exception)
            {
            }

            GC.KeepAlive(this);
            return success;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="source">コピー元</param>
        public void Copy(PrintPenWidths source)
        {
            // Deep copy: the current list is discarded, and each source set is copied into a new
            // PrintPenWidth, so later edits to either object do not reach the other.
            list.Clear();
            CurrentSetName = source.CurrentSetName;
            foreach (PrintPenWidth sppw in source.list)
            {
                PrintPenWidth ppw = new PrintPenWidth();
                ppw.Copy(sppw);
                list.Add(ppw);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 複製を作る
        /// </summary>
        /// <returns>複製</returns>
        public PrintPenWidths Clone()
        {
            PrintPenWidths clone = new PrintPenWidths();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// 等値判定
        /// </summary>
        /// <param name="obj">比較対象</param>
        /// <returns>真ならば等値</returns>
        public bool Equals(PrintPenWidths obj)
        {
            PrintPenWidth ppw2;
            int count;

            // obj must not be null. After CurrentSetName and the set counts match, each set is
            // compared with PrintPenWidth.Equals.
            if (CurrentSetName != obj.CurrentSetName)
            {
                GC.KeepAlive(this);
                return false;
            }

            count = obj.list.Count;
            if (list.Count != count)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Each set is matched in obj by name rather than by position, so the same sets in a
            // different order still compare equal.
            foreach (PrintPenWidth ppw in list)
            {
                ppw2 = (PrintPenWidth)obj[ppw.SetName];
                if (ppw2 == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (ppw.Equals(ppw2) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 指定された設定名を持つ設定情報が存在するかを調べる
        /// </summary>
        /// <param name="name">設定名</param>
        /// <returns>真ならば存在する</returns>
        public bool ContainsSetName(string name)
        {
            return (this[name] != null);
        }

        /// <summary>
        /// 使用する設定情報を求める
        /// </summary>
        /// <returns>使用する設定情報</returns>
        public PrintPenWidth GetCurrentSet()
        {
            // Falls back in this order: a new, unstored PrintPenWidth when the list is empty, then
            // the set named CurrentSetName, then the StandardSetName set, then the first set in
            // the list.
            if (Count == 0)
            {
                return new PrintPenWidth();
            }

            PrintPenWidth ppw = this[CurrentSetName];
            if (null != ppw)
            {
                return ppw;
            }
            ppw = this[StandardSetName];
            if (null != ppw)
            {
                return ppw;
            }
            ppw = (PrintPenWidth)list[0];

            GC.KeepAlive(this);
            return ppw;
        }

        //名前群を求める
        public StringCollection GetAllSetNames()
        {
            // Names come out in list order.
            StringCollection names = new StringCollection();
            foreach (PrintPenWidth printPenWidth in list)
            {
                names.Add(printPenWidth.SetName);
            }

            GC.KeepAlive(this);
            return names;
        }

        //印刷ペン太さ設定を足す
        //同名の設定がすでにある場合は差し替える
        public void Add(PrintPenWidth printPenWidth)
        {
            // Sets with a null, empty or whitespace name are ignored. When a set with the same
            // name exists, its contents are overwritten through Copy and the argument itself is
            // not stored. Otherwise the argument instance is added, so the caller shares it with
            // this list.
            if (String.IsNullOrWhiteSpace(printPenWidth.SetName))
            {
                GC.KeepAlive(this);
                return;
            }
            PrintPenWidth p = (PrintPenWidth)this[printPenWidth.SetName];
            if (p != null)
            {
                p.Copy(printPenWidth);
               
            }
            else
            {
                list.Add(printPenWidth);
            }

            GC.KeepAlive(this);
        }

        public void Remove(string setName)
        {
            PrintPenWidth p = null;

            // Only the first set with the exact name is removed; an unknown name changes nothing.
            foreach (PrintPenWidth pg in list)
            {
                if (pg.SetName == setName)
                {
                    p = pg;
                    break;
                }
            }
            if (p != null)
            {
                list.Remove(p);
                GC.KeepAlive(this);
            }
        }

        public void Rename(string oldName, string newName)
        {
            PrintPenWidth p = null;

            // Renames only the first match. newName is not checked against existing names, and
            // lookups by name return the earlier of any two sets that share a name.
            foreach (PrintPenWidth pg in list)
            {
                if (oldName == pg.SetName)
                {
                    p = pg;
                    break;
                }
            }
            if (p != null)
            {
                p.SetName = newName;
                GC.KeepAlive(this);
            }
        }

        public void Reset(Widths widths)
        {
            // Replaces all sets with one built by PrintPenWidth.CreateStandardSet from widths and
            // makes it current.
            PrintPenWidth printPenWidth = new PrintPenWidth();
            printPenWidth.CreateStandardSet(widths);
            list.Clear();
            list.Add(printPenWidth);
            CurrentSetName = printPenWidth.SetName;
        }

        public void Sort(System.Collections.Specialized.StringCollection names)
        {
            // Moves every set whose name appears in names to the front, in the order of names, and
            // keeps the rest behind them in their old order. For list A,B,C and names C,A the
            // result is C,A,B. A name that matches no set is skipped, and i-- keeps the index on
            // the element that shifted into the removed slot.
            List<PrintPenWidth> removeList = new List<PrintPenWidth>();

            foreach (string name in names)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (name == list[i].SetName)
                    {
                        removeList.Add(list[i]);
                        list.RemoveAt(i);
                        i--;
                    }
                }
            }
            list.InsertRange(0, (IEnumerable<PrintPenWidth>)removeList);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Order matters: GetCurrentSet falls back to the first entry, and Save numbers items by
        /// position.
        /// </summary>
        List<PrintPenWidth> list = null;
    }

    //印刷色対応表
    public class PrintPenColor
    {
        /// <summary>
        /// Identifier that PrintPenColors uses for Find, Add, Remove and Rename.
        /// </summary>
        public string SetName;
        public PrintPenColor()
        {
            // Entry i holds the mapping for color number i + 1, so the table covers color numbers
            // 1 to 255. A value of 0 means the number maps to itself, a value with 0xFF in the top
            // byte is an opaque ARGB color, and any other value is taken as a color number.
            mapping = new uint[255];

        }

        public int Count { get { return mapping.Length; } }

        /// <summary>
        /// The index is zero-based, one less than the color number the Get and Set methods take;
        /// out-of-range indices throw from the array.
        /// </summary>
        public uint this[int index]
        {
            get
            {
                return mapping[index];
            }
            set
            {
                mapping[index] = value;
            }
        }

        //複製を作る
        public PrintPenColor Clone()
        {
            PrintPenColor clone = new PrintPenColor();
            clone.Copy(this);

            return clone;
        }

        //コピー
        public void Copy(PrintPenColor source)
        {
            // Copies values element by element into this object's own array, so the copy does not
            // share storage with the source.
            SetName = source.SetName;
            for (int i = 0; i < mapping.Length; i++)
            {
                mapping[i] = source.mapping[i];

            }
        }

        // 対応表の初期化
        public void Reset()
        {
            // After reset, every color number maps to itself.
            for (int i = 0; i < mapping.Length; i++)
            {
                mapping[i] = 0;
            }
        }

        //属性のロード
        public void Load(SettingsProvider setting, string key)
        {
            uint color;

            // Entries are read from "Mapping1" to "Mapping255" under the prefix, numbered from 1
            // to match color numbers. color is zeroed before each GetValue, so an entry that
            // GetValue does not write is stored as 0.
            SetName = setting.get_String(key + "SetName");

            for (int i = 0; i < mapping.Length; i++)
            {

                string mappingKey = key + "Mapping" + (i + 1).ToString();
                color = 0;
                setting.GetValue(mappingKey, ref color);
                mapping[i] = color;

            }

            GC.KeepAlive(this);
        }

        //属性のセーブ
        public void Save(SettingsProvider setting, string key)
        {
            // Writes the name and all 255 entries, including zero ones, under the same key names
            // Load reads.
            setting.SetValue(key + "SetName", SetName);

            for (int i = 0; i < mapping.Length; i++)
            {
                uint col = mapping[i];
                string mappingKey = key + "Mapping" + (i + 1).ToString();
                setting.SetValue(mappingKey, col);
            }

            GC.KeepAlive(this);
        }


        //ペンの色を求める
        public System.Drawing.Color GetPenColor(short colorNo, Colors colors)
        {
            uint map;
            int i;
            System.Drawing.Color retColor;

            //印刷色対応表の取得
            map = 0;
            // Converts the 1-based color number to an array index. Numbers outside 1 to 255 leave
            // map at 0 and so fall through to the default-mapping branch.
            i = colorNo - 1;
            if (i >= 0 && i < mapping.Length)
            {
                map = mapping[i];
            }

            retColor = new System.Drawing.Color();
            // With mapping[4] = 0xFF102030, color 5 becomes the opaque ARGB color 0xFF102030
            // directly. With 0 it uses colors[5], or colors[1] when the number itself is outside 1
            // to 255. With 12 it uses colors[12], and a stored number above 255 without the 0xFF
            // top byte also falls back to colors[1].
            if ((map & 0xff000000) == 0xff000000)
            {
                retColor = System.Drawing.Color.FromArgb((int)map);
            }
            else if (map == 0)
            {
                if (colorNo >= 1 && colorNo <= 255)
                {
                    retColor = colors[colorNo].Color;
                }
                else
                {
                    retColor = colors[1].Color;
                }
            }
            else
            {
                if (map >= 1 && map <= 255)
                {
                    retColor = colors[(int)map].Color;
                }
                else
                {
                    retColor = colors[1].Color;
                }
            }
            GC.KeepAlive(this);
            return retColor;
        }

        //カラー番号を求める
        public int GetColorNo(short colorNo)
        {
            int no;
            //印刷色対応表からカラー番号の取得  
            no = 0;
            int i = colorNo - 1;
            if (i >= 0 && i < mapping.Length)
            {
                no = (int)mapping[i];
            }
            // Returns -1 when the entry is an ARGB color, and the input number when the entry is 0
            // or the number is out of range. Otherwise it returns the stored number as it is,
            // which may exceed 255.
            if ((no & unchecked((int)0xff000000)) == unchecked((int)0xff000000))
            {
                no = -1;
            }
            else if (no == 0)
            {
                no = (int)colorNo;
            }

            return no;
        }

        public void SetColorNo(short colorNo, int no)
        {
            // Out-of-range color numbers are ignored. no is stored as uint, so a negative value
            // such as -1 becomes 0xFFFFFFFF, which GetPenColor and GetColorNo then treat as an
            // ARGB color.
            int i = (int)colorNo - 1;
            if (i >= 0 && i < mapping.Length)
            {
                mapping[i] = (uint)no;
            }
        }

        public void SetColorRGB(short colorNo, System.Drawing.Color color)
        {
            int i = (int)colorNo - 1;
            // ToArgb keeps the alpha channel, so only a fully opaque color gets the 0xFF top byte
            // that marks an ARGB entry; a translucent one would be read back as a color number.
            if (i >= 0 && i < mapping.Length)
            {
                mapping[i] = (uint)color.ToArgb();
            }

            GC.KeepAlive(this);
        }

        uint[] mapping = null;
    }

    //印刷色対応表セット
    public class PrintPenColors
    {
        /// <summary>
        /// Load in this class accepts only data whose stored Version equals 1.
        /// </summary>
        public const int Version = 1;
        public PrintPenColors()
        {
            list = new List<PrintPenColor>();
        }

        public int Count { get { int count = list.Count; GC.KeepAlive(this); return count; } }


        /// <summary>
        /// Same lookup as Find: the first exact-name match, or null.
        /// </summary>
        public PrintPenColor this[string setName]
        {
            get
            {
                return Find(setName);
            }
        }

        public PrintPenColor this[int index]
        {
            get
            {
                PrintPenColor p = (PrintPenColor)(list[index]);
                GC.KeepAlive(this);
                return p;
            }

        }

        public PrintPenColors Clone()
        {
            PrintPenColors pen = new PrintPenColors();

            pen.Copy(this);
            return pen;
        }

        public void Copy(PrintPenColors source)
        {

            // Deep copy into new PrintPenColor objects, replacing this object's list.
            list.Clear();
            foreach (PrintPenColor sourcePenColor  in source.list)
            {
                PrintPenColor penColor = new PrintPenColor();
                penColor.Copy(sourcePenColor);
                list.Add(penColor);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 設定ファイルから設定を読み込む
        /// </summary>
        /// <param name="setting">設定ファイル</param>
        /// <param name="key">キー</param>
        public bool Load(SettingsProvider setting, string key)
        {
            int i;
            PrintPenColor printPenColor;
            string curKey = null;
            int count;
            string countKey = null;
            int ver;
            string versionKey;
            ver = 0;
            versionKey = key + "Version";
            setting.GetValue(versionKey, ref ver);
            // Any other version, including 0 when GetValue leaves ver unwritten, returns false and
            // leaves the current list as it was.
            if (ver == 1)
            {
                list.Clear();
                countKey = key + "Count";
                count = 0;
                setting.GetValue(countKey, ref count);
                for (i = 0; i < count; i++)
                {
                    // Every item is added, since PrintPenColor.Load returns no status; the
                    // sub-prefix follows the same "Item{i}." pattern as PrintPenWidths.
                    curKey = key + "Item" + i + ".";
                    printPenColor = new PrintPenColor();
                    printPenColor.Load(setting, curKey);
                    list.Add(printPenColor);
                }

                GC.KeepAlive(this);
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// ファイルより印刷色対応表セットをロードする
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>成否</returns>
        public bool Load(string filename)
        {
            System.IO.FileStream fs;
            bool success = false;

            try
            {
                // Opens the file read-only and parses it with an empty prefix; any exception
                // leaves the result false.
                fs = new System.IO.FileStream(filename,
                    System.IO.FileMode.Open,
                    System.IO.FileAccess.Read);
                success = Read(fs, "");
                fs.Close();
            }
            catch (Exception)
            {
            }

            GC.KeepAlive(this);
            return success;
        }

        /// <summary>
        /// 設定ファイルに設定情報を保存する
        /// </summary>
        /// <param name="setting">設定ファイル</param>
        /// <param name="key">キー</param>
        public bool Save(SettingsProvider setting, string key)
        {
            int i;
            string curkey, countKey, item;
            string versionKey;
            versionKey = key + "Version";
            // Mirrors Load: Version, then Count, then each table under "Item{i}." in list order.
            setting.SetValue(versionKey, Version);
            countKey = key + "Count";
            setting.SetValue( countKey, list.Count);
            for (i = 0; i < list.Count; i++)
            {
                item = "Item";
                curkey = key + item + i + ".";
                list[i].Save(setting, curkey);
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// ファイルに印刷色対応表セットを保存する
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>成否</returns>
        public bool Save(string filename)
        {
            System.IO.FileStream fs;
            bool success = false;

            try
            {
                // FileMode.Create overwrites an existing file; any exception leaves the result
                // false.
                fs = new System.IO.FileStream(filename,
                    System.IO.FileMode.Create,
                    System.IO.FileAccess.Write);
                success = Write(fs, "");
                fs.Close();
            }
            catch (Exception)
            {
            }

            GC.KeepAlive(this);
            return success;
        }

        /// <summary>
        /// ストリームより印刷色対応表セットをロードする
        /// </summary>
        /// <param name="stream">ストリーム</param>
        /// <param name="key">キー</param>
        /// <returns>成否</returns>
        public bool Read(System.IO.Stream stream, string key)
        {
            SettingsProvider setting;
            bool success = false;

            // The whole stream is parsed before Load runs, so a stream that fails to parse yields
            // false with the list unchanged.
            setting = new SettingsProvider();
            try
            {
                setting.Read(stream);
                success = Load(setting, key);
            }
            catch (Exception)
            {
            }

            return success;
        }

        public bool Write(System.IO.Stream stream, string key)
        {
            SettingsProvider setting;
            bool success = false;

            try
            {
                setting = new SettingsProvider();
                // Nothing is written unless Save returns true, which the Save in this class always
                // does.
                if (Save(setting, key))
                {
                    setting.Write(stream);
                    success = true;
                }
            }
            catch (Exception)
            {
            }

            GC.KeepAlive(this);
            return success;
        }


        public PrintPenColor Find(string setName)
        {
            // Returns the first table with an exactly equal name, or null. A null setName matches
            // a table whose SetName is null.
            foreach (PrintPenColor p in list)
            {
                if (p.SetName == setName)
                {
                    GC.KeepAlive(this);
                    return p;
                }
            }

            return null;
        }

        public void Add(PrintPenColor printPenColor)
        {
            int i;
            string setName;

            // Replaces the first table with the same name by the argument instance itself, not a
            // copy as in PrintPenWidths.Add, and otherwise appends it. The name is not checked, so
            // null or empty names are stored too.
            for (i = 0; i < list.Count; i++)
            {
                setName = printPenColor.SetName;
                if (list[i].SetName == setName)
                {
                    list[i] = printPenColor;

                    return;
                }
            }

            list.Add(printPenColor);

            GC.KeepAlive(this);
        }

        public void Remove(string setName)
        {
            int i;
            // Removes every table with the name, not just the first; i-- re-checks the slot the
            // next element shifts into.
            for (i = 0; i < list.Count; i++)
            {
                if (list[i].SetName == setName)
                {
                    list.RemoveAt(i);
                    i--;
                }
            }

            GC.KeepAlive(this);
        }

        public void Rename(string oldSetName, string newSetName)
        {
            int i;

            // Renames every table with the old name, not only the first.
            for (i = 0; i < list.Count; i++)
            {
                if (list[i].SetName == oldSetName)
                {
                    list[i].SetName = newSetName;
                }
            }

            GC.KeepAlive(this);
        }

        public void Clear()
        {
            list.Clear();

            GC.KeepAlive(this);
        }

        List<PrintPenColor> list = null;
    }



}
