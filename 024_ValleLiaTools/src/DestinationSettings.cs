/*
 * Keeps named lists of DestinationData entries in a dictionary keyed by name, and moves them to
 * and from a SettingsProvider and a file. Load and Read fill it: the stream is parsed into a
 * provider, the dictionary is cleared, and indexed entries are pulled one at a time until one is
 * refused. Each entry is filed into the list whose name the entry itself reports, and GetList
 * creates that list the first time the name appears. Save and Write go the other way: each list
 * writes itself into a fresh provider, sharing a running sequence number, and the Version value is
 * added last. Count, Contains and Find treat a null dictionary as empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    /// <summary>
    /// 帳票送信先設定クラス(カレントユーザー)
    /// </summary>
    public class DestinationSettings
    {
        /// <summary>
        /// 帳票送信先設定ファイルバージョン
        /// </summary>
        public const int Version = 1;

        /// <summary>
        /// ディクショナリ
        /// </summary>
        private Dictionary<string, DestinationSettingList> dictionary;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DestinationSettings()
        {
            dictionary = new Dictionary<string, DestinationSettingList>();
        }

        #region プロパティ
        /// <summary>
        /// 有効な項目数
        /// </summary>
        public int Count
        {
            // Counts names, including names whose list is null or empty, not the entries inside
            // the lists.
            get { return dictionary == null ? 0 : dictionary.Count; }
        }

        /// <summary>
        /// リスト
        /// </summary>
        public Dictionary<string, DestinationSettingList>.ValueCollection Values
        {
            // Returns the dictionary's live value view, so later Add, Remove or Clear calls show
            // through it, and changing the dictionary while a caller enumerates this view throws.
            get { return dictionary.Values; }
        }

        /// <summary>
        /// タイトル
        /// </summary>
        public Dictionary<string, DestinationSettingList>.KeyCollection Keys
        {
            get { return dictionary.Keys; }
        }

        /// <summary>
        /// [] アクセサ
        /// </summary>
        public DestinationSettingList this[string name]
        {
            // Lookup only: an unknown name gives null and nothing is created; GetList is the path
            // that creates on demand.
            get { return Find(name); }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// 追加
        /// </summary>
        /// <param name="name">対象名</param>
        /// <param name="list">リスト</param>
        public void Add(string name, DestinationSettingList list)
        {
            // A name already present is ignored: the existing list stays, and the new list is
            // neither stored nor renamed.
            if (!Contains(name))
            {
                if (dictionary == null)
                {
                    dictionary = new Dictionary<string, DestinationSettingList>();
                }
                if (list != null)
                {
                    // The list takes the key as its Name so the two match; a null list is still
                    // stored under the name, and the readers below skip it.
                    list.Name = name;
                }
                dictionary.Add(name, list);
            }
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="name">対象名</param>
        /// <returns>true=削除した、false=削除しなかった</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Remove(string name)
        {
            // Count > 0 also ensures the dictionary is not null before Remove runs; an unknown
            // name returns false.
            if (Count > 0 && Contains(name))
            {
                return dictionary.Remove(name);
            }
            return false;
        }

        /// <summary>
        /// クリア
        /// </summary>
        public void Clear()
        {
            // Empties the existing dictionary instead of replacing it, so Keys and Values views
            // taken earlier see the empty state.
            if (Count > 0)
            {
                dictionary.Clear();
            }
        }

        /// <summary>
        /// クローン生成
        /// </summary>
        /// <returns>複製オブジェクト</returns>
        public DestinationSettings Clone()
        {
            DestinationSettings answer = new DestinationSettings();

            // Copy clears the target first, so the new instance holds only what the source has.
            answer.Copy(this);

            return answer;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="source">複写元</param>
        public void Copy(DestinationSettings source)
        {
            // Clearing comes before the source check, so copying from null or from an empty source
            // leaves this instance empty.
            this.Clear();

            if ((source == null) || (source.Count <= 0))
            {
                return;
            }

            foreach (string key in source.dictionary.Keys)
            {
                DestinationSettingList sourceList = source.Find(key);

                // Null or empty source lists are skipped, so their names do not appear in the copy
                // at all.
                if ((sourceList == null) || (sourceList.Count <= 0))
                {
                    continue;
                }

                // GetList creates and registers an empty list under the same name; the source
                // entries then go in through that list's own Add.
                DestinationSettingList dist = this.GetList(key);

                if (dist != null)
                {
                    dist.Add(sourceList);
                }
            }
        }

        /// <summary>
        /// リスト取得
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns>リスト</returns>
        public DestinationSettingList Find(string name)
        {
            // Contains covers the empty case, so the indexer below is only reached for a key known
            // to exist and cannot throw KeyNotFoundException.
            if (Contains(name))
            {
                return dictionary[name];
            }

            return null;
        }

        /// <summary>
        /// コンテンツ保有チェック
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns>true=有、false=無</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(string name)
        {
            // When the dictionary is empty the key is never examined; otherwise ContainsKey throws
            // ArgumentNullException for a null name.
            return (Count > 0) && dictionary.ContainsKey(name);
        }

        /// <summary>
        /// リスト取得(クリエイト込)
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns>リスト</returns>
        public DestinationSettingList GetList(string name)
        {
            // An existing list, even an empty one, is returned as is; a new empty list is made
            // only when Find yields null.
            DestinationSettingList answer = Find(name);

            if (answer != null)
            {
                return answer;
            }

            answer = new DestinationSettingList();
            this.Add(name, answer);
            return answer;
        }

        /// <summary>
        /// 帳票送信先名称リスト取得
        /// </summary>
        /// <returns>名称リスト</returns>
        public List<string> GetTitleList()
        {
            List<string> answer = new List<string>();

            // Copies the keys into a new list, so the caller may change the result without
            // touching the dictionary.
            foreach (string key in dictionary.Keys)
            {
                answer.Add(key);
            }

            return answer;
        }

        /// <summary>
        /// 帳票送信先パスリスト取得
        /// </summary>
        /// <returns>帳票送信先パスリスト</returns>
        public List<string> GetDestinationList()
        {
            List<string> answer = new List<string>();

            foreach (string key in dictionary.Keys)
            {
                DestinationSettingList list = Find(key);

                // Null and empty lists contribute nothing.
                if (list == null || list.Count <= 0)
                {
                    continue;
                }

                for (int i = 0; i < list.Count; i++)
                {
                    // Each Destination string is kept once, at the position of its first
                    // appearance across all lists; entries with destinations X, Y, X give X, Y.
                    if (!answer.Contains(list[i].Destination))
                    {
                        answer.Add(list[i].Destination);
                    }
                }
            }

            return answer;
        }

        /// <summary>
        /// パスリスト取得
        /// </summary>
        /// <returns>パスリスト</returns>
        public List<DestinationData> GetPathList()
        {
            List<DestinationData> answer = new List<DestinationData>();

            foreach (string key in dictionary.Keys)
            {
                DestinationSettingList list = Find(key);

                if (list == null || list.Count <= 0)
                {
                    continue;
                }

                for (int i = 0; i < list.Count; i++)
                {
                    // Linear search over results so far; once a match sets dup, the next pass
                    // breaks out. With answer holding paths A and B and a new entry with path B, j
                    // = 1 sets dup and the entry is skipped.
                    bool dup = false;

                    for (int j = 0; j < answer.Count; j++)
                    {
                        if (dup)
                        {
                            break;
                        }

                        dup |= answer[j].Path == list[i].Path;
                    }

                    if (dup)
                    {
                        continue;
                    }

                    // The first DestinationData with a given Path is kept as the same object;
                    // later entries with that Path are dropped even if their other fields differ.
                    answer.Add(list[i]);
                }
            }

            return answer;
        }

        /// <summary>
        /// 置換名称変換
        /// </summary>
        /// <param name="exNameSettings">置換名称設定リスト</param>
        public void ExchangeName(ExchangeNameSettings exNameSettings)
        {
            // Each list applies the replacement names to its own entries; the dictionary keys
            // themselves are not changed here.
            foreach (string token in dictionary.Keys)
            {
                DestinationSettingList list = Find(token);

                if (list != null)
                {
                    list.ExchangeName(exNameSettings);
                }
            }
        }

        /// <summary>
        /// 取得（ユーザー初期設定ファイルより取得）
        /// </summary>
        /// <param name="settingsProvider">設定値プロパイダ</param>
        /// <returns>true=有、false=無</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Get(SettingsProvider settingsProvider)
        {
            // A null provider returns false before anything is cleared, so the current contents
            // survive.
            if (settingsProvider == null)
            {
                return false;
            }

            // Cleared before reading, so Get replaces the contents rather than merging into them.
            this.Clear();

            string target = null;

            // Indices run upward from 0 and the first index that data.Get refuses ends the read,
            // so entries after a gap are never read; 100000 caps the loop.
            for (int i = 0; i < 100000; ++i)
            {
                DestinationData data = new DestinationData();
                // Reset for every index so a name from the previous entry cannot carry over;
                // data.Get receives it by ref and the value it leaves there chooses the list.
                target = null;

                if (!data.Get(settingsProvider, i, ref target))
                {
                    break;
                }

                // Entries sharing a name collect in one list in index order.
                GetList(target).Add(data);
            }

            // Returns true even when no entries were read; only a null provider gives false.
            return true;
        }

        /// <summary>
        /// 設定（ユーザー初期設定ファイルに保存）
        /// </summary>
        /// <returns>設定値プロパイダ</returns>
        public SettingsProvider Set()
        {
            SettingsProvider answer = new SettingsProvider();

            // With no names the provider comes back with nothing set; Write still adds Version to
            // it.
            if (Count <= 0)
            {
                return answer;
            }

            // Passed by ref, so the value one list leaves becomes the starting value for the next
            // list.
            int questSeq = 0;

            foreach (string token in dictionary.Keys)
            {
                DestinationSettingList list = Find(token);

                if (list == null)
                {
                    continue;
                }

                list.Set(answer, token, ref questSeq);
            }

            return answer;
        }

        /// <summary>
        /// 読込
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>true=成功、false=失敗</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Load(string filename)
        {
            bool answer = false;
            FileStream fileStream = null;

            try
            {
                // FileMode.Open needs the file to exist; a missing file, like any other exception,
                // is swallowed and gives false.
                fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                this.Read(fileStream);
                // Reached only when Read did not throw; Read does not pass back Get's result, so a
                // file with no entries still counts as success.
                answer = true;
            }
            catch (Exception) { }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            return answer;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>true=成功、false=失敗</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Save(string filename)
        {
            bool answer = false;
            FileStream fileStream = null;

            try
            {
                // FileMode.Create makes the file, or truncates an existing one, before any writing
                // starts.
                fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
                this.Write(fileStream);
                answer = true;
            }
            catch (Exception) { }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            return answer;
        }

        /// <summary>
        /// 読込
        /// </summary>
        /// <param name="stream">ストリーム</param>
        public void Read(Stream stream)
        {
            SettingsProvider provider = new SettingsProvider();
            // The provider parses the whole stream first; Get then clears and rebuilds this
            // instance, and nothing here checks the Version value.
            provider.Read(stream);
            this.Get(provider);
        }

        /// <summary>
        /// 書込
        /// </summary>
        /// <param name="stream">ストリーム</param>
        public void Write(Stream stream)
        {
            SettingsProvider provider = this.Set();
            // Version is added after Set so it sits in the same provider as the entries Set wrote.
            provider.SetValue<int>("Version", DestinationSettings.Version);
            provider.Write(stream);
        }
        #endregion
    }
}
