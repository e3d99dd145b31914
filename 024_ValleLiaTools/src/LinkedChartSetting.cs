/*
 * Holds the linked chart settings, where each setting has a name, a comment, target entity keys,
 * room-header layout, row height, a text format and an ordered list of columns. Everything is
 * saved to a SettingsProvider as flat dotted keys. LinkedChartSettings writes a version and a
 * count at the top, each setting writes under its own indexed prefix, and each setting passes a
 * longer prefix down to its column list and its text format. After loading, the collection
 * upgrades older data by running each setting's conversion steps in version order, and these steps
 * rewrite column property IDs. Copy and Clone fill new element objects instead of sharing them,
 * and the stream and file methods turn any exception into a false result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ValleLia.Tools
{
    /// <summary>
    /// document_linked_chart_columns のコレクションクラス
    /// </summary>
    public class LinkedChartColumns : List<LinkedChartColumn>
    {
        /// <summary>
        /// 列を追加する
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <param name="propertyID">部屋固定情報ID</param>
        /// <param name="width">列幅</param>
        public void Add(string title, string propertyID, double width)
        {
            // Builds a column from the three values and appends it through the List overload, so
            // the new column ends up last.
            LinkedChartColumn column = new LinkedChartColumn();
            column.Title = title;
            column.PropertyID = propertyID;
            column.Width = width;
            Add(column);
        }

        /// <summary>
        /// 新しい列を挿入する
        /// </summary>
        public void Insert(int index, string title, string propertyID, double width)
        {
            // Works like Add but places the column at index, and List.Insert accepts any index
            // from 0 to Count, where Count appends.
            LinkedChartColumn column = new LinkedChartColumn();
            column.Title = title;
            column.PropertyID = propertyID;
            column.Width = width;
            Insert(index, column);
        }

        /// <summary>
        /// コピーする
        /// </summary>
        /// <param name="source"></param>
        public void Copy(LinkedChartColumns source)
        {
            // Clearing first means that passing this list as its own source leaves it empty. The
            // clear also has to come before setting Capacity, because List throws when Capacity is
            // set below the current Count.
            this.Clear();
            this.Capacity = source.Count;
            for (int i = 0; i < source.Count; i++)
            {
                // Each element is a new object filled by LinkedChartColumn.Copy, so the two lists
                // never share a column instance.
                LinkedChartColumn column = new LinkedChartColumn();
                column.Copy(source[i]);
                this.Add(column);
            }
        }

        /// <summary>
        /// 複製する
        /// </summary>
        /// <returns></returns>
        public LinkedChartColumns Clone()
        {
            // Goes through Copy, so the clone holds new column objects in the same order as this
            // list.
            LinkedChartColumns clone2 = new LinkedChartColumns();
            clone2.Copy(this);
            return clone2;
        }

        /// <summary>
        /// 読み込み
        /// </summary>
        /// <param name="key">親データ</param>
        public void Load(string key, SettingsProvider settings)
        {
            // Reads key+"Count" and then one column per index. For key "LinkedChartSetting.0." +
            // "Column." and a count of 2, it reads "LinkedChartSetting.0.Column.Count" and then
            // columns under "LinkedChartSetting.0.Column.0." and "LinkedChartSetting.0.Column.1.".
            // The count is seeded with 0, so if GetValue does not assign it the list ends up
            // empty.
            int count = 0;
            settings.GetValue(key + "Count", ref count);
            // The clear comes after the count is read and before the loop, so columns already in
            // the list are replaced rather than added to.
            Clear();
            for (int i = 0; i < count; i++)
            {
                LinkedChartColumn column = new LinkedChartColumn();
                string str = ".";
                // (key + i) is string concatenation with the index, giving the prefix key+i+"."
                // that Save uses for the same column.
                column.Load((key + i) + str, settings);
                this.Add(column);
            }
        }

        /// <summary>
        /// 書き込み
        /// </summary>
        /// <param name="key">この親データ配下に書き込む</param>
        public void Save(string key, SettingsProvider settings)
        {
            // The count is written before the columns so that Load knows how many indexed prefixes
            // to read, and each prefix here has to stay identical to the one Load builds.
            int count = this.Count;
            string key2 = key + "Count";
            settings.SetValue<int>(key2, count);
            for (int i = 0; i < this.Count; i++)
            {
                string str = ".";
                this[i].Save((key + i) + str, settings);
            }
        }

        #region コンバート

        /// <summary>
        /// 階高取得
        /// </summary>
        public void ConvertToVer02()
        {
            // This is the version 2 step. Only columns whose PropertyID equals the old ID exactly
            // are renamed, and every other ID is left as it is.
            foreach (LinkedChartColumn column in this)
            {
                string oldPropertyID = "Route.Depth";
                if (column.PropertyID == oldPropertyID)
                {
                    column.PropertyID = "FloorAndHeight.FloorHeight";
                }
            }
        }

        /// <summary>
        /// 項目追加によるバージョンアップ
        /// </summary>
        public void ConvertToVer03()
        {
            // srtLen is the length of the old prefix, 22 characters, and it is used to cut that
            // prefix off the front of each matching ID.
            int srtLen = "Custom.CustomProperty_".Length;

            string newPropertyIDHead = "Custom.CustomProperty_" + "UnCategorizedKey" + "__";

            foreach (LinkedChartColumn column in this)
            {
                string oldPropertyID = "Custom.CustomProperty_";
                // For example, "Custom.CustomProperty_Width" (27 characters) keeps the 5-character
                // tail "Width" and becomes "Custom.CustomProperty_UnCategorizedKey__Width". A
                // second run would add the key again, because the new ID still starts with the old
                // prefix, and LinkedChartSettings.Convert calls this step only for data below
                // version 3.
                if (column.PropertyID.StartsWith(oldPropertyID))
                {
                    int len = column.PropertyID.Length - srtLen;
                    column.PropertyID = newPropertyIDHead + column.PropertyID.Substring(srtLen, len);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// document_linked_chart のセッティング
    /// </summary>
    public class LinkedChartSetting
    {
        /// <summary>
        /// The key list, column list and text format are created once in the constructor and never
        /// replaced. Copy and Load refill them in place, so references a caller got through the
        /// read-only properties stay attached to this setting.
        /// </summary>
        List<string> targetEntityKeys;
        LinkedChartColumns columns;
        TextFormatSetting textFormatSetting;

        string name;
        string comment;
        LinkedChartRoomHeaderPosition roomHeaderPosition;
        double roomHeaderWidth;
        bool autoRoomName;
        string roomName;
        bool showColumnHeader;
        double rowHeight;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LinkedChartSetting()
        {
            targetEntityKeys = new List<string>();
            columns = new LinkedChartColumns();
            textFormatSetting = new TextFormatSetting();

            name = "";
            comment = "";
            // The header width of 30.0 and row height of 5.0 are the same values that
            // DefaultRoomHeaderWidth and DefaultRowHeight report.
            roomHeaderPosition = LinkedChartRoomHeaderPosition.Topmost;
            roomHeaderWidth = 30.0;
            autoRoomName = true;
            roomName = "";
            showColumnHeader = true;
            rowHeight = 5.0;

            // These are the starting font family, a 0.8 magnification and zero margins for the
            // chart text; Copy and Load later refill the same TextFormatSetting object.
            textFormatSetting.FamilyName = "HGPｺﾞｼｯｸM";
            textFormatSetting.Magnification = 0.8;
            textFormatSetting.LeftRightMargin = 0.0;
            textFormatSetting.TopBottomMargin = 0.0;
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// 説明
        /// </summary>
        public string Comment
        {
            get
            {
                return this.comment;
            }
            set
            {
                this.comment = value;
            }
        }

        /// <summary>
        /// 作表対象の名称
        /// </summary>
        public List<string> TargetEntityKeys
        {
            get
            {
                // Returns the live list and has no setter, so callers change the targets by
                // editing this list directly.
                return this.targetEntityKeys;
            }
        }

        /// <summary>
        /// 部屋スペースのヘッダー位置
        /// </summary>
        public LinkedChartRoomHeaderPosition RoomHeaderPosition
        {
            get
            {
                return this.roomHeaderPosition;
            }
            set
            {
                this.roomHeaderPosition = value;
            }
        }

        /// <summary>
        /// 部屋スペース幅
        /// </summary>
        public double RoomHeaderWidth
        {
            get
            {
                return this.roomHeaderWidth;
            }
            set
            {
                this.roomHeaderWidth = value;
            }
        }

        /// <summary>
        /// 部屋スペース自動入力ですか？
        /// </summary>
        public bool AutoRoomName
        {
            get
            {
                return this.autoRoomName;
            }
            set
            {
                this.autoRoomName = value;
            }
        }

        /// <summary>
        /// 部屋スペース名称
        /// </summary>
        public string RoomName
        {
            get
            {
                return this.roomName;
            }
            set
            {
                this.roomName = value;
            }
        }

        /// <summary>
        /// 列名表示
        /// </summary>
        public bool ShowColumnHeader
        {
            get
            {
                return this.showColumnHeader;
            }
            set
            {
                this.showColumnHeader = value;
            }
        }

        /// <summary>
        /// 列設定
        /// </summary>
        public LinkedChartColumns Columns
        {
            get
            {
                // Returns the live column list, which is also the list that Copy, Load and the
                // conversion steps change in place.
                return this.columns;
            }
        }

        /// <summary>
        /// 行高さ
        /// </summary>
        public double RowHeight
        {
            get
            {
                return rowHeight;
            }
            set
            {
                rowHeight = value;
            }
        }

        /// <summary>
        /// 文字形式設定
        /// </summary>
        public TextFormatSetting TextFormatSetting
        {
            get
            {
                return textFormatSetting;
            }
        }

        /// <summary>
        /// 初期化時のRoomHeaderWidthの値
        /// </summary>
        public static double DefaultRoomHeaderWidth
        {
            get
            {
                return 30.0;
            }
        }

        /// <summary>
        /// 初期化時のRowHeightの値
        /// </summary>
        public static double DefaultRowHeight
        {
            get
            {
                return 5.0;
            }
        }


        /// <summary>
        /// 名称
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null name comes back as an empty string, so ToString never returns null.
            if (this.name == null)
            {
                GC.KeepAlive(this);
                return "";
            }
            else
            {
                return this.name;
            }
        }

        #region 複製

        /// <summary>
        /// コピーする
        /// </summary>
        /// <param name="source"></param>
        public void Copy(LinkedChartSetting source)
        {
            // Scalars and strings are assigned directly. The key list, the column list and the
            // text format are refilled in place rather than swapped, so this object keeps its own
            // instances.
            this.name = source.name;
            this.comment = source.comment;
            this.targetEntityKeys.Clear();
            this.targetEntityKeys.AddRange(source.targetEntityKeys);
            this.roomHeaderPosition = source.roomHeaderPosition;
            this.roomHeaderWidth = source.roomHeaderWidth;
            this.autoRoomName = source.autoRoomName;
            this.roomName = source.roomName;
            this.showColumnHeader = source.showColumnHeader;
            this.columns.Copy(source.columns);
            this.rowHeight = source.rowHeight;
            this.textFormatSetting.Copy(source.textFormatSetting);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 複製する
        /// </summary>
        /// <returns></returns>
        public LinkedChartSetting Clone()
        {
            LinkedChartSetting clone = new LinkedChartSetting();
            clone.Copy(this);
            return clone;
        }

        #endregion


        #region 入出力

        /// <summary>
        /// 読み込み
        /// </summary>
        /// <param name="key">親データ</param>
        public void Load(string key, SettingsProvider settings)
        {
            // Every value is read into a seeded local and then stored, so the seed is the value
            // that remains if GetValue leaves the ref argument unassigned. With key
            // "LinkedChartSetting.0." the name is read from "LinkedChartSetting.0.Name".
            string name = "";
            settings.GetValue(key + "Name", ref name);
            this.name = name;

            string comment = "";
            settings.GetValue(key + "Comment", ref comment);
            this.comment = comment;

            int count = 0;
            // Targets are stored as Target.Count followed by Target.0, Target.1 and so on. A count
            // left at 0 gives an empty target list.
            settings.GetValue(key + "Target.Count", ref count);
            targetEntityKeys.Clear();
            for (int i = 0; i < count; i++)
            {
                string targetEntityKey = "";
                settings.GetValue(key + string.Format("Target.{0}",i), ref targetEntityKey);
                targetEntityKeys.Add(targetEntityKey);
            }

            // Falls back to Topmost as passed here, and Save stores this value as the enum's name
            // text.
            roomHeaderPosition = settings.GetEnum<LinkedChartRoomHeaderPosition>(key + "RoomHeaderPosition", LinkedChartRoomHeaderPosition.Topmost);

            double roomHeaderWidth = 30.0;
            settings.GetValue(key + "RoomHeaderWidth", ref roomHeaderWidth);
            this.roomHeaderWidth = roomHeaderWidth;

            bool autoRoomName = true;
            settings.GetValue(key + "AutoRoomName", ref autoRoomName);
            this.autoRoomName = autoRoomName;

            string roomName = "";
            settings.GetValue(key + "RoomName", ref roomName);
            this.roomName = roomName;

            bool showColumnHeader = true;
            settings.GetValue(key + "ShowColumnHeader", ref showColumnHeader);
            this.showColumnHeader = showColumnHeader;

            // Columns live under the "Column." sub-prefix, so their keys, such as Column.Count,
            // stay separate from this setting's own names.
            this.columns.Load(key + "Column.", settings);

            // The seed here is 4.0, while the constructor and DefaultRowHeight use 5.0.
            double rowHeight = 4.0;
            settings.GetValue(key + "RowHeight", ref rowHeight);
            this.rowHeight = rowHeight;

            this.textFormatSetting.Load(key + "TextFormat.", settings);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 書き込み
        /// </summary>
        /// <param name="key">この親データ配下に書き込む</param>
        public void Save(string key, SettingsProvider settings)
        {
            // Save writes the same keys that Load reads, under the same prefix. A key renamed here
            // has to be renamed in Load as well, or saved values fall back to their seeds when
            // read.
            int i;

            string name = this.name;
            settings.SetValue(key + "Name", name);
            string comment = this.comment;
            settings.SetValue(key + "Comment", comment);
            int targetCount = targetEntityKeys.Count;
            settings.SetValue(key + "Target.Count", targetCount);
            for (i = 0; i < targetEntityKeys.Count; i++)
            {
                string target = targetEntityKeys[i];
                settings.SetValue(key + string.Format("Target.{0}", i), target);
            }

            // The header position is written as the enum's name text rather than as a number.
            string str2 = this.roomHeaderPosition.ToString();
            settings.SetValue(key + "RoomHeaderPosition", str2);

            double roomHeaderWidth = this.roomHeaderWidth;
            settings.SetValue(key + "RoomHeaderWidth", roomHeaderWidth);

            bool autoRoomName = this.autoRoomName;
            settings.SetValue(key + "AutoRoomName", autoRoomName);

            string roomName = this.roomName;
            settings.SetValue(key + "RoomName", roomName);

            bool showColumnHeader = this.showColumnHeader;
            settings.SetValue(key + "ShowColumnHeader", showColumnHeader);

            this.columns.Save(key + "Column.", settings);

            double rowHeight = this.rowHeight;
            settings.SetValue(key + "RowHeight", rowHeight);

            this.textFormatSetting.Save(key + "TextFormat.", settings);
            GC.KeepAlive(this);
        }

        #endregion


        #region コンバート

        /// <summary>
        /// バージョンアップ
        /// </summary>
        public void ConvertToVer02()
        {
            // Only the columns are affected by this step.
            this.columns.ConvertToVer02();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 項目追加によるバージョンアップ
        /// </summary>
        public void ConvertToVer03()
        {
            this.columns.ConvertToVer03();
            GC.KeepAlive(this);
        }


        #endregion
    }

    /// <summary>
    /// document_linked_chart_setting のコレクションクラス
    /// </summary>
    public class LinkedChartSettings : List<LinkedChartSetting>
    {
        /// <summary>
        /// ファイルバージョン
        /// 1 : 初期
        /// 2 : 階高追加
        /// 3 : 項目追加
        /// </summary>
        static int FileVersion = 3;



        #region プロパティ

        /// <summary>
        /// 名称一覧取得
        /// </summary>
        public List<string> GetNames()
        {
            // Names are returned in list order, one for each setting. A null name is kept as null
            // here, unlike ToString, which turns it into an empty string.
            List<string> names = new List<string>(this.Count);
            for (int i = 0; i < this.Count; i++)
            {
                names.Add(this[i].Name);
            }
            return names;
        }

        #endregion


        #region 複製

        /// <summary>
        /// コピーする
        /// </summary>
        /// <param name="source"></param>
        public void Copy(LinkedChartSettings source)
        {
            // Clear comes before Capacity for the same reason as in LinkedChartColumns.Copy, and
            // each setting is copied into a new object.
            this.Clear();
            this.Capacity = source.Count;
            for (int i = 0; i < source.Count; i++)
            {
                LinkedChartSetting setting = new LinkedChartSetting();
                setting.Copy(source[i]);
                this.Add(setting);
            }
        }

        /// <summary>
        /// 複製する
        /// </summary>
        /// <returns></returns>
        public LinkedChartSettings Clone()
        {
            LinkedChartSettings clone = new LinkedChartSettings();
            clone.Copy(this);
            return clone;
        }

        #endregion


        #region 入出力

        /// <summary>
        /// 読み込み
        /// </summary>
        /// <param name="settings">設定情報</param>
        public void Load(SettingsProvider settings)
        {
            int version = 0;
            // The version is seeded with 0, so data with no version key counts as older than
            // version 2 and gets both conversions.
            settings.GetValue("LinkedChartSetting.Version", ref version); // FileVersion
            int count = 0;
            settings.GetValue("LinkedChartSetting.Count", ref count);
            this.Clear();
            for (int i = 0; i < count; i++)
            {
                LinkedChartSetting setting = new LinkedChartSetting();
                string str = ".";
                // Each setting reads under "LinkedChartSetting.{i}.", so, for example, the second
                // setting's name is at "LinkedChartSetting.1.Name".
                setting.Load(("LinkedChartSetting." + i) + str, settings);
                this.Add(setting);
            }
            // Conversion runs only after every setting has loaded, over the whole list at once.
            this.Convert(version);
        }

        /// <summary>
        /// 書き込み
        /// </summary>
        /// <param name="settings">設定情報</param>
        public void Save(SettingsProvider settings)
        {
            // The version written is 3, the newest step that Convert handles, so data saved here
            // is not converted again on reload. A new conversion step and the version written here
            // have to change together.
            settings.SetValue("LinkedChartSetting.Version", 3); // FileVersion
            int count = this.Count;
            settings.SetValue("LinkedChartSetting.Count", count);
            for (int i = 0; i < this.Count; i++)
            {
                string str = ".";
                this[i].Save(("LinkedChartSetting." + i) + str, settings);
            }
        }

	    /// <summary>
	    /// ストリームから読み込む
	    /// </summary>
	    /// <param name="stream">ストリーム</param>
	    /// <returns></returns>
        public bool Read(System.IO.Stream stream)
        {
            bool ret;
            try
            {
                // A fresh provider reads the whole stream before Load touches this list. If
                // settings.Read throws, the list is unchanged, but an exception inside Load can
                // leave the list cleared or only partly filled.
                SettingsProvider settings = new SettingsProvider();
                settings.Read(stream);
                Load(settings);
                return true;
            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }

	    /// <summary>
	    /// ファイルから読み込む
	    /// </summary>
	    /// <param name="filename">ファイル名</param>
	    /// <returns></returns>
        public bool Read(string filename)
        {
            System.IO.FileStream stream = null;
            bool res;
            try
            {
                // Failures in OpenRead, such as a missing file, also become false, and the finally
                // block disposes the stream whether reading succeeded or not.
                stream = System.IO.File.OpenRead(filename);
                res = Read(stream);
            }
            catch (Exception)
            {
                res = false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
            return res;
        }

	    /// <summary>
	    /// ストリームに書き込む
	    /// </summary>
	    /// <param name="stream">ストリーム</param>
	    /// <returns></returns>
        public bool Write(System.IO.Stream stream)
        {
            bool ret;
            try
            {
                // The whole list is saved into a new provider before anything is written to the
                // stream, so an exception in Save leaves the stream untouched.
                SettingsProvider settings = new SettingsProvider();
                Save(settings);
                settings.Write(stream);
                return true;
            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }

	    /// <summary>
	    /// ファイルに書き込む
	    /// </summary>
	    /// <param name="filename">ファイル名</param>
	    /// <returns></returns>
        public bool Write(string filename)
        {
            System.IO.FileStream stream = null;
            bool res;
            try
            {
                // File.Create creates the file, or truncates an existing one, before any writing
                // starts.
                stream = System.IO.File.Create(filename);
                res = Write(stream);
            }
            catch (Exception)
            {
                res = false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
            return res;
        }


        /// <summary>
        /// バージョンに合わせて変換する
        /// </summary>
        /// <param name="version">ファイルバージョン</param>
        private void Convert(int version)
        {
            // The steps add up and run in order. Version 0 or 1 gets both steps, version 2 gets
            // only the version 3 step, and version 3 or above gets none.
            if (version < 2)
            {
                foreach (LinkedChartSetting setting in this)
                {
                    setting.ConvertToVer02();
                }
            }

            if (version < 3)
            {
                foreach (LinkedChartSetting setting in this)
                {
                    setting.ConvertToVer03();
                }
            }
        }

        #endregion

    }

    /// <summary>
    /// セッティングのファイルバージョンを記録しておくクラス
    /// </summary>
    [Serializable]
    class VersionManager
    {
        #region 初期化

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public VersionManager()
        {
            // Versions are kept as integers in a SettingsProvider under names the caller chooses,
            // and Read and Write move the whole provider from or to a stream.
            settings = new SettingsProvider();
        }

        #endregion

        /// <summary>
        /// 設定情報
        /// </summary>
        SettingsProvider settings;


        #region 公開プロパティ

        /// <summary>
        /// 値のインデクサ
        /// </summary>
        /// <param name="fileName">項目を指定する名称</param>
        /// <returns></returns>
        public int this[string fileName]
        {
            get
            {
                // A missing name reads as the 0 seed if GetValue leaves it unassigned, and
                // ContainsKey tells that case apart from a stored 0.
                int version = 0;
                settings.GetValue(fileName, ref version);
                GC.KeepAlive(this);
                return version;
            }
            set
            {
                settings.SetValue(fileName, value);
                GC.KeepAlive(this);
            }
        }

        #endregion


        #region 入出力

        /// <summary>
        /// 読み込み
        /// </summary>
        /// <param name="stream">ストリーム</param>
        public void Read(System.IO.Stream stream)
        {
            settings.Read(stream);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 書き込み
        /// </summary>
        /// <param name="stream">ストリーム</param>
        public void Write(System.IO.Stream stream)
        {
            settings.Write(stream);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// キーが含まれているか調べる
        /// </summary>
        /// <param name="filename">検索するキー</param>
        /// <returns></returns>
        public bool ContainsKey(string filename)
        {
            bool ret = settings.ContainsKey(filename);
            GC.KeepAlive(this);
            return ret;
        }

        #endregion
    }

}
