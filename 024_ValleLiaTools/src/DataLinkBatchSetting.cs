/*
 * Keeps an ordered list of DataLinkBatchItem entries with a format version and stores them as flat
 * key/value pairs through a SettingsProvider. The keyed Load and Save build each item's prefix as
 * key + "Item{i}." and keep the total under key + "Count". The stream, file and dictionary
 * overloads all wrap those two with the fixed prefix "DataLinkBatchSetting.". Save always writes
 * LatestVersion, while Load keeps whatever Ver it finds, so Version reports the format that was
 * read. Copy, Clone and IsEquals deep-copy and compare the items in order.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.IO;

namespace ValleLia.Tools
{
    #region DataLinkBatchSetting
    [Serializable]
    public class DataLinkBatchSetting
    {
        /// <summary>
        /// Holds the Ver value read by Load or taken by Copy, and LatestVersion for a new instance.
        /// </summary>
        public int Version { get { return _version; } }
        /// <summary>
        /// Returns the internal list itself, so a caller adding or removing items changes this
        /// setting directly.
        /// </summary>
        public List<DataLinkBatchItem> Items { get { return _batchItemList; } }

        public const int LatestVersion = 1;
        int _version;
        List<DataLinkBatchItem> _batchItemList;

        #region Constractor
        public DataLinkBatchSetting()
        {
            _batchItemList = new List<DataLinkBatchItem>();
            _version = LatestVersion;
        }
        #endregion
        #region Methods

        //----------------------
        // Equals
        // 二つのパラメータSettingが等しいか返す
        //----------------------
        public bool IsEquals(DataLinkBatchSetting other)
        {
            return IsEquals(this, other);
        }

        //--------------------
        // Equals
        // 二つ以上のパラメータSettingが等しいか返す
        //--------------------
        public static bool IsEquals(DataLinkBatchSetting settingA, DataLinkBatchSetting settingB)
        {
            // Items are compared pairwise by position, so the same items in a different order are
            // unequal. Versions must match as well, so a setting loaded with Ver 0 differs from a
            // new one even with identical items.
            if ((settingA != null) && (settingB != null))
            {
                // バージョン
                if (settingA._version != settingB._version)
                {
                    return false;
                }

                // バッチアイテム数
                if (settingA._batchItemList.Count != settingB._batchItemList.Count)
                {
                    return false;
                }

                // バッチアイテム
                for (int i = 0; i < settingA._batchItemList.Count; i++)
                {
                    if (!DataLinkBatchItem.IsEquals(settingA._batchItemList[i], settingB._batchItemList[i]))
                    {
                        return false;
                    }
                }

                return true;
            }
            else if ((settingA == null) && (settingB == null))
            {
                return true;
            }

            return false;
        }

        //---------------------
        // Copy
        // パラメータをコピーして追加する
        //---------------------
        public void Copy(DataLinkBatchSetting source)
        {
            _version = source._version;
            // The list is cleared first, so Copy replaces this setting's items rather than
            // appending to them. Each item is copied into a new DataLinkBatchItem, so the two
            // settings share no item objects.
            _batchItemList.Clear();

            foreach (var item in source._batchItemList)
            {
                var copyItem = new DataLinkBatchItem();
                copyItem.Copy(item);

                _batchItemList.Add(copyItem);
            }
        }

        //---------------
        // Clone
        // インスタンスのクローンを作る
        //---------------
        public DataLinkBatchSetting Clone()
        {
            var clone = new DataLinkBatchSetting();
            clone.Copy(this);

            return clone;
        }

        //------------------
        // Load
        // 設定をプロバイダから取得する
        //------------------
        public void Load(SettingsProvider settingsProvider, string documentPath, string key)
        {
            // A missing Ver key leaves 0 here, not LatestVersion.
            int ver = 0;
            {
                string tmp = key + "Ver";
                settingsProvider.GetValue(tmp, ref ver);
            }
            _version = ver;

            // Count is read after the list is cleared, so a missing Count key leaves an empty
            // list. Example: key "S." with Count 2 loads items from the prefixes "S.Item0." and
            // "S.Item1.".
            _batchItemList.Clear();
            int count = 0;
            {
                string tmp = key + "Count";
                settingsProvider.GetValue(tmp, ref count);
            }
            for (int i = 0; i < count; ++i)
            {
                var item = new DataLinkBatchItem();
                item.Load(settingsProvider, documentPath, string.Format("{0}Item{1}.", key, i));
                _batchItemList.Add(item);
            }
        }

        // ファイルから読み込む
        public bool Load(string filename, string documentPath)
        {
            FileStream stream = null;

            try
            {
                // Any exception from opening or reading is swallowed and reported as false; the
                // finally block closes the stream on both paths.
                stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                Read(stream, documentPath);
                return true;
            }
            catch (Exception)
            {
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return false;
        }

        //-------------------
        // Save
        // 設定をプロバイダに書き込む
        //-------------------
        public void Save(SettingsProvider settingsProvider, string documentPath, string key)
        {
            {
                string tmp = key + "Ver";
                // The current format number is written regardless of _version, so saving a setting
                // that was loaded with an older Ver stores it as LatestVersion.
                settingsProvider.SetValue(tmp, LatestVersion);
            }
            // count always ends equal to _batchItemList.Count. It is written after the items,
            // giving the key layout that Load reads.
            int count = 0;
            for (int i = 0; i < _batchItemList.Count; ++i)
            {
                _batchItemList[i].Save(settingsProvider, documentPath, string.Format("{0}Item{1}.", key, i));
                ++count;
            }
            {
                string tmp = key + "Count";
                settingsProvider.SetValue(tmp, count);
            }
        }

        // ファイルに書き出す
        public bool Save(string filename, string documentPath)
        {
            FileStream stream = null;

            try
            {
                // FileMode.Create empties an existing file before Write runs, so a failure partway
                // can leave a shortened file while false is returned.
                stream = new FileStream(filename, FileMode.Create, FileAccess.Write);
                Write(stream, documentPath);
                return true;
            }
            catch (Exception)
            {
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return false;
        }

        //------------------
        // Read
        // プロバイダをDictionaryReaderから読み込む
        //------------------
        public void Read(string key, DictionaryReader reader, string documentPath)
        {
            SettingsProvider provider = new SettingsProvider();
            // The key argument is ignored; the prefix is always the class name with a trailing
            // valvavan, matching what Write uses.
            provider.Read(reader, $"{nameof(DataLinkBatchSetting)}.");
            // Load gets the same fixed prefix that provider.Read was given, so the keys read here
            // line up with the ones Write stores.
            this.Load(provider, documentPath, $"{nameof(DataLinkBatchSetting)}.");
        }

        // バイナリファイルから読み込む
        public void Read(Stream stream, string documentPath)
        {
            SettingsProvider provider = new SettingsProvider();
            // The stream is read into the provider before Load touches this instance, so an
            // exception from provider.Read leaves the current items as they were.
            provider.Read(stream);
            this.Load(provider, documentPath, $"{nameof(DataLinkBatchSetting)}.");
        }

        //-------------------
        // Write
        // プロバイダをDictionaryWriterに書き込む
        //-------------------
        public void Write(string key, DictionaryWriter writer, string documentPath)
        {
            // As in Read, key is not used. Save fills a new provider under the fixed prefix and
            // provider.Write then emits it, which pairs with Read(string, DictionaryReader,
            // string).
            SettingsProvider provider = new SettingsProvider();
            this.Save(provider, documentPath, $"{nameof(DataLinkBatchSetting)}.");
            provider.Write(writer, $"{nameof(DataLinkBatchSetting)}.");
        }

        // バイナリファイルに書き出す
        public void Write(Stream stream, string documentPath)
        {
            // Uses the same prefix as Read(Stream), so a stream written here loads back through
            // Load(string, string).
            SettingsProvider provider = new SettingsProvider();
            this.Save(provider, documentPath, $"{nameof(DataLinkBatchSetting)}.");
            provider.Write(stream);
        }
        #endregion
    }
    #endregion
}
