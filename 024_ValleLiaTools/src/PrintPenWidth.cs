/*
 * Keeps a named set of 32 scale-to-width tables, one per pen-width number, and saves or restores
 * it through a SettingsProvider, a stream or a file. The file methods open a FileStream and hand
 * it to Read or Write. Those wrap a fresh SettingsProvider around the stream and call the
 * key-based Load or Save, which call PrintPenScaleMapping.Load or Save for each table under the
 * prefix key + "Map" + n + ".". Public methods take 1-based pen-width numbers and subtract one to
 * reach the array. CreateStandardSet fills each table from a Widths group.
 */
using System;
using System.IO;
using System.Linq;

namespace ValleLia.Tools
{
    /// <summary> 印刷時の線幅のクラス </summary>
    [Serializable()]
    public class PrintPenWidth
    {
        #region メンバー変数 ---
        ///<summary> セット 名 </summary>
        public string SetName;

        /// <summary> 印刷時の線幅 </summary>
        private PrintPenScaleMapping[] mapping;

        #endregion

        #region コンストラクタ等 ---
        /// <summary> ValleLia.Tools.PrintPenWidth クラスのインスタンスを初期化します </summary>
        public PrintPenWidth()
        {
            this.SetName = "";
            // 32 matches the number of entries in a Widths group, which CreateStandardSet walks in
            // step with this array.
            this.mapping = new PrintPenScaleMapping[32];
            for (int i = 0; i < this.mapping.Count(); i++)
            {
                this.mapping[i] = new PrintPenScaleMapping();
            }
        }
        #endregion

        #region ValleLia.Tools.PrintPenWidth クラスの動的プロパティ ---
        /// <summary> ValleLia.Tools.PrintPenWidth クラスの WidthsIndex 動的プロパティ </summary>
        public PrintPenScaleMapping this[int widthsIndex]
        {
            get
            {
                // The numbers are 1-based, so this[1] is the first table and this[0] throws
                // because it reaches index -1. The table returned is the stored instance, so any
                // change made through it changes this set.
                return this.mapping[widthsIndex - 1];
            }
        }

        /// <summary> ValleLia.Tools.PrintPenWidth クラスの Count 動的プロパティ </summary>
        public int Count { get { return this.mapping.Count(); } }
        #endregion

        #region ValleLia.Tools.PrintPenWidth クラスのメソッド ---
        /// <summary>
        ///  ValleLia.Tools.PrintPenWidth クラスの Load メソッド
        /// </summary>
        /// <param name="setting">[in] 設定</param>
        /// <param name="key">[in] キー</param>
        public bool Load(SettingsProvider setting, string key)
        {
            // A null provider gives false before any field is touched.
            if (setting == null)
            {
                return false;
            }
            int index;
            int count;
            string text = "";
            string key2 = key + "SetName";
            setting.GetValue(key2, ref text);
            // SetName is assigned before the blank check, so a failed load still leaves the name
            // it read, possibly empty, in place.
            this.SetName = text;
            if (string.IsNullOrWhiteSpace(text))
            {
                GC.KeepAlive(this);
                return false;
            }
            count = 0;
            string key3 = key + "Count";
            setting.GetValue(key3, ref count);
            // A stored count of 0 counts as a failed load, and every table is left unchanged.
            if (count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            index = 0;
            // Tables 0 to count - 1 are read, each under its own prefix. With an empty key, table
            // 2 reads "Map2.Note", then "Map2.Count" and so on. Tables from count upward keep
            // their current contents.
            if (0 < count)
            {
                do
                {
                    string dot = ".";
                    if (!this.mapping[index].Load(setting, key + "Map" + index.ToString() + dot))
                    {
                        // A table that reports failure stops the load at once, and the tables
                        // before it have already been replaced.
                        return false;
                    }
                    index++;
                }
                while (index < count);
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        ///  ValleLia.Tools.PrintPenWidth クラスの Load メソッド
        /// </summary>
        /// <param name="filename">[in] 読み込むファイルのファイル名</param>
        public bool Load(string filename)
        {
            FileStream fileStream;
            bool loaded = false;
            try
            {
                // The file is opened read-only. Any exception from opening it ends up as false.
                fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                // With an empty key the entries sit at the top level of the settings, for example
                // "SetName" and "Map0.Width0".
                loaded = this.Read(fileStream, "");
                fileStream.Close();
            }
            catch (Exception)
            {

                loaded = false;
            }
            GC.KeepAlive(this);
            return loaded;
        }
        /// <summary>
        ///  ValleLia.Tools.PrintPenWidth クラスの Save メソッド
        /// </summary>
        /// <param name="setting">[in] 設定</param>
        /// <param name="key">[in] キー</param>
        public bool Save(SettingsProvider setting, string key)
        {
            if (setting == null)
            {
                return false;
            }
            int index;
            int key2;
            PrintPenScaleMapping[] array;
            string key3;

            key3 = key + "SetName";
            // Count is written as the array length, which is 32 unless Copy changed it. The
            // key-based Load uses this value as its loop bound.
            setting.SetValue(key3, this.SetName);
            key2 = this.mapping.Count();
            key3 = key + "Count";
            setting.SetValue(key3, key2);

            array = this.mapping; index = 0;
            if (0 < (ushort)array.Count())
            {
                do
                {
                    PrintPenScaleMapping printPenScaleMapping = (array[index]);
                    string dot = ".";
                    // PrintPenScaleMapping.Save returns true on every path, so its result is not
                    // checked here.
                    printPenScaleMapping.Save(setting, key + "Map" + index.ToString() + dot);
                    index++;
                }
                while (index < (ushort)array.Count());
            }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        ///  ValleLia.Tools.PrintPenWidth クラスの Save メソッド
        /// </summary>
        /// <param name="filename">[in] 書き込むファイルのファイル名</param>
        public bool Save(string filename)
        {
            FileStream fileStream;
            bool saved = false;
            try
            {
                // FileMode.Create empties any existing file of that name before anything is
                // written.
                fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
                saved = this.Write(fileStream, "");
                fileStream.Close();
            }
            catch (Exception)
            {
                saved = false;
            }
            GC.KeepAlive(this);
            return saved;
        }
        /// <summary>
        ///  ValleLia.Tools.PrintPenWidth クラスの Read メソッド
        /// </summary>
        /// <param name="stream">[in] 読み込むストリーム</param>
        /// <param name="key">[in] キー</param>
        /// <returns></returns>
        public bool Read(Stream stream, string key)
        {
            SettingsProvider setting;
            bool loaded = false;
            // The provider has to be filled from the stream first, since Load can only look up
            // keys the provider already holds.
            setting = new SettingsProvider();
            try
            {
                setting.Read(stream);
                loaded = this.Load(setting, key);
            }
            catch (Exception)
            {
                // A failure while parsing the stream or while loading becomes false instead of an
                // exception.
                loaded = false;
            }
            return loaded;
        }

        /// <summary>
        ///  ValleLia.Tools.PrintPenWidth クラスの Write メソッド
        /// </summary>
        /// <param name="stream">[in] 書き込むストリーム</param>
        /// <param name="key">[in] キー</param>
        public bool Write(Stream stream, string key)
        {
            SettingsProvider setting;
            bool written = false;
            try
            {
                setting = new SettingsProvider();
                // Keys are gathered into the empty provider first. Nothing reaches the stream
                // unless Save succeeds, so a false from Save leaves the stream untouched.
                if (!this.Save(setting, key))
                {
                    return false;
                }
                setting.Write(stream);
                written = true;
            }
            catch (Exception)
            {
                written = false;
            }
            GC.KeepAlive(this);
            return written;
        }

        /// <summary>
        ///  ValleLia.Tools.PrintPenWidth クラスの Copy メソッド
        /// </summary>
        /// <param name="source">[in] コピー元の印刷時の線幅</param>
        public void Copy(PrintPenWidth source)
        {
            int index;
            int count;
            PrintPenScaleMapping[] array;
            PrintPenScaleMapping printPenScaleMapping;
            PrintPenScaleMapping printPenScaleMapping2;
            this.SetName = source.SetName;
            // The array is resized to the source's length, so after Copy, Count equals
            // source.Count even when that is not 32.
            count = source.mapping.Count();
            if (this.mapping.Count() != count)
            {
                this.mapping = new PrintPenScaleMapping[count];
            }
            array = source.mapping;
            index = 0;
            if (0 < (ushort)array.Count())
            {
                do
                {
                    printPenScaleMapping2 = array[index];
                    // Each table is a new instance filled by Copy, so later changes to the
                    // source's tables do not reach this set.
                    printPenScaleMapping = new PrintPenScaleMapping();
                    printPenScaleMapping.Copy(printPenScaleMapping2);
                    this.mapping[index] = printPenScaleMapping;
                    index++;
                }
                while (index < (ushort)array.Count());
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        ///  ValleLia.Tools.PrintPenWidth クラスの Clone メソッド
        /// </summary>
        public PrintPenWidth Clone()
        {
            // The new instance starts with 32 default tables, which Copy then replaces wholesale.
            PrintPenWidth printPenWidth = new PrintPenWidth();
            printPenWidth.Copy(this);
            return printPenWidth;
        }
        /// <summary>
        ///  ValleLia.Tools.PrintPenWidth クラスの Equals メソッド
        /// </summary>
        /// <param name="obj">[in] 比較する印刷時の線幅</param>
        public bool Equals(PrintPenWidth obj)
        {
            // Compares SetName first, then the table count, then each table through
            // PrintPenScaleMapping.Equals, which checks the note and all eleven widths.
            if (this.SetName != obj.SetName)
            {
                GC.KeepAlive(this);
                return false;
            }
            int index;
            PrintPenScaleMapping[] array;
            array = this.mapping; int count = array.Count();
            if (count != obj.mapping.Count())
            {
                GC.KeepAlive(this);
                return false;
            }
            index = 0;
            if (0 < count)
            {
                do
                {
                    if (!array[index].Equals(obj.mapping[index]))
                    {
                        return false;
                    }
                    index++;
                }
                while (index < (ushort)this.mapping.Count());
            }

            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        ///  ValleLia.Tools.PrintPenWidth クラスの SetNote メソッド
        /// </summary>
        /// <param name="widthsIndex">[in] 線幅名称のインデックス</param>
        /// <param name="note">[in] 備考</param>
        public void SetNote(int widthsIndex, string note)
        {
            PrintPenScaleMapping[] array = this.mapping;
            // A number above Count changes nothing. Numbers from 1 to Count reach table number -
            // 1.
            if (array.Count() >= widthsIndex)
            {
                array[widthsIndex - 1].Note = note;
            }
        }
        /// <summary>
        ///  ValleLia.Tools.PrintPenWidth クラスの GetNote メソッド
        /// </summary>
        /// <param name="widthsIndex">[in] 線幅名称のインデックス</param>
        public string GetNote(int widthsIndex)
        {
            PrintPenScaleMapping[] array = this.mapping;
            // A number above Count returns null instead of throwing.
            if (array.Count() < widthsIndex)
            {
                return null;
            }

            return array[widthsIndex - 1].Note;
        }
        /// <summary>
        ///  ValleLia.Tools.PrintPenWidth クラスの SetPenWidth メソッド
        /// </summary>
        /// <param name="widthsIndex">[in] 線幅名称のインデックス</param>
        /// <param name="scale">[in] 縮尺</param>
        /// <param name="width">[in] 線幅</param>
        public void SetPenWidth(int widthsIndex, float scale, float width)
        {
            PrintPenScaleMapping[] array = this.mapping;
            if (array.Count() >= widthsIndex)
            {
                // The width goes to the band that holds this scale, so every scale in that band
                // reads this width afterwards.
                array[widthsIndex - 1].SetWidth(scale, width);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        ///  ValleLia.Tools.PrintPenWidth クラスの GetPenWidth メソッド
        /// </summary>
        /// <param name="widthsIndex">[in] 線幅名称のインデックス</param>
        /// <param name="scale">[in] 縮尺</param>
        /// <returns></returns>
        public float GetPenWidth(short widthsIndex, float scale)
        {
            PrintPenScaleMapping[] array = this.mapping;
            // -1 is also the starting value of every band, so a caller gets -1 both for a number
            // above Count and for a band never set.
            if (array.Count() < widthsIndex)
            {
                // widthsIndexが不適格の値
                return -1f;
            }
            float width = array[widthsIndex - 1].GetWidth(scale);
            GC.KeepAlive(this);
            return width;
        }

        /// <summary> ValleLia.Tools.PrintPenWidth クラスの CreateStandardSet メソッド </summary>
        /// <param name="widths">[in] 線幅グループ</param>
        public void CreateStandardSet(Widths widths)
        {
            // A null group leaves the set unchanged, including its name.
            if (widths != null)
            {
                this.SetName = "標準";
                int widthsIndex = 1;
                PrintPenScaleMapping[] array = this.mapping;
                if (0 < array.Count())
                {
                    do
                    {
                        PrintPenScaleMapping printPenScaleMapping = array[widthsIndex - 1];
                        // The walk stops at the first number the group rejects. With a 32-entry
                        // Widths every number from 1 to 32 passes, so all 32 tables are filled.
                        if (!widths.IsEnableIndex(widthsIndex))
                        {
                            break;
                        }
                        float width = widths[widthsIndex].Width;
                        // Every band of table n - 1 gets the width of entry n. For example, entry
                        // 3 with width 0.35 makes table 2 answer 0.35 at every scale.
                        printPenScaleMapping.FillWidth(width);
                        widthsIndex++;
                    }
                    while (widthsIndex - 1 < array.Count());
                }
                GC.KeepAlive(this);
            }
        }
        #endregion


    }
}
