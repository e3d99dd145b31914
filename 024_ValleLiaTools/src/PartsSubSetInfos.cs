/*
 * Keeps a set of named pipe-and-joint composite items and moves them to and from SettingsProvider
 * key/value data, streams and files. PartsSubSetInfos holds the items in a dictionary keyed by
 * item name. Its Load reads a count key and builds one PartsSubSetInfo per index under a key
 * prefix such as "SubSet0" or "Item3.SubSet0". It then runs two joining-method conversion tables
 * over every pipe. Each PartsSubSetInfo loads its pipes, joints, an option map and a comment under
 * that prefix, and Save writes the same layout back. The stream and file wrappers catch exceptions
 * and report failure as false.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ValleLia.Tools
{
    /// <summary>
    /// 部品複合品情報
    /// </summary>
    public class PartsSubSetInfo
    {
        /// <summary>
        /// Sub部品名
        /// </summary>
        public string Name;
        /// <summary>
        /// 配管リスト
        /// </summary>
        public List<PartsSubSetPipeInfo> Pipes;
        /// <summary>
        /// 継手リスト
        /// </summary>
        public List<PartsSubSetJointInfo> Joints;
        /// <summary>
        /// 外部指定パラメータ
        /// </summary>
        public SettingsProvider Option;
        /// <summary>
        /// 補足説明
        /// </summary>
        public string Comment;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PartsSubSetInfo()
        {
            // Every collection starts non-null, so Load can append to it straight away and the
            // compare methods can read Count. Copy may later set Option to null when its source
            // has none.
            Pipes = new List<PartsSubSetPipeInfo>();
            Joints = new List<PartsSubSetJointInfo>();
            Option = new SettingsProvider();
        }
        /// <summary>
        /// ロード
        /// </summary>
        /// <param name="baseKey">ベースキー</param>
        /// <param name="settings">設定データ</param>
        /// <returns>ロード結果</returns>
        public bool Load(string baseKey, SettingsProvider settings)
        {
            // Reads one item whose keys all share baseKey. For baseKey "SubSet0" it reads
            // "SubSet0.Name", "SubSet0.PipeCount", "SubSet0.Pipe0"…, "SubSet0.JointCount",
            // "SubSet0.Joint0"…, the "SubSet0.Opt" map and "SubSet0.Comment". Pipes, joints and
            // options are added to what the object already holds, so calling Load twice on one
            // instance doubles its lists.
            string value;

            {
                // value is reset before each lookup, so a lookup that does not assign it yields an
                // empty string instead of text left over from another key.
                value = "";
                string lookupKey = baseKey + ".Name";
                settings.GetValue(lookupKey, ref value);
            }

            // Name is assigned before the check, so a failed load still leaves the empty name on
            // the object. PartsSubSetInfos.Load discards such objects because Load returns false.
            Name = value;

            if (string.IsNullOrEmpty(value))
            {
                // GC.KeepAlive only keeps this instance reachable up to this call; it does not
                // affect the returned result.
                GC.KeepAlive(this);
                return false;	/* 名前にアイテムがない場合は、ロード失敗としております。 */
            }

            {
                int index, count;

                // A missing or zero count leaves Pipes as it is, and a negative count skips the
                // loop the same way.
                count = 0;
                {
                    string lookupKey = baseKey + ".PipeCount";
                    settings.GetValue(lookupKey, ref count);
                }
                if (count > 0)
                {
                    for (index = 0; index < count; index++)
                    {
                        PartsSubSetPipeInfo pipeInfo;
                        pipeInfo = new PartsSubSetPipeInfo();
                        // Each pipe reads under baseKey plus ".Pipe" and its index, e.g.
                        // "SubSet0.Pipe2" for the third pipe, which matches the keys Save writes.
                        pipeInfo.Load(baseKey + ".Pipe" + index, settings);
                        Pipes.Add(pipeInfo);
                    }
                }
            }

            {
                int index, count;

                // Joints follow the same pattern as pipes, using ".JointCount" and ".Joint" plus
                // the index, e.g. "SubSet0.Joint0".
                count = 0;
                {
                    string lookupKey = baseKey + ".JointCount";
                    settings.GetValue(lookupKey, ref count);
                }
                if (count > 0)
                {
                    for (index = 0; index < count; index++)
                    {
                        PartsSubSetJointInfo jointInfo;
                        jointInfo = new PartsSubSetJointInfo();
                        jointInfo.Load(baseKey + ".Joint" + index, settings);
                        Joints.Add(jointInfo);
                    }
                }
            }

            // Option entries are merged into the existing Option map from the K/V pairs under
            // baseKey + ".Opt". The return value is ignored, so an item without stored options
            // still loads successfully.
            PartsSubSetInfos.LoadSettingsProvider(this.Option, baseKey + ".Opt", settings);

            {
                // The comment is read last and may come back empty; unlike the name, an empty
                // comment does not fail the load.
                value = "";
                string lookupKey = baseKey + ".Comment";
                settings.GetValue(lookupKey, ref value);
            }
            this.Comment = value;

            // The rename runs after Pipes is filled because it inspects the first pipe's SheetID.
            // PartsSubSetInfos.Load keys the dictionary by the Name read after this step, and a
            // later Save writes the renamed value.
            ConvertElName04000105();

            return true;
        }
        /// <summary>
        /// セーブ
        /// </summary>
        /// <param name="baseKey">ベースキー</param>
        /// <param name="settings">設定データ</param>
        public void Save(string baseKey, SettingsProvider settings)
        {
            // Writes the same key layout that Load reads. Each count key goes before its indexed
            // entries, and indices run from 0 to Count-1 without gaps, so a round trip restores
            // the lists in the same order.
            string lookupKey;
            string value;
            {
                value = Name;
                lookupKey = baseKey + ".Name";
                settings.SetValue(lookupKey, value);
            }

            {
                int index, count;
                string subBaseKey;

                count = Pipes.Count;
                subBaseKey = ".PipeCount";
                lookupKey = baseKey + subBaseKey;
                settings.SetValue(lookupKey, count);

                // The key prefix for pipe i is baseKey + ".Pipe" + i; e.g. baseKey "Item2.SubSet1"
                // and i 0 give "Item2.SubSet1.Pipe0".
                for (index = 0; index < Pipes.Count; index++)
                {
                    subBaseKey = ".Pipe";
                    Pipes[index].Save(baseKey + subBaseKey + index, settings);
                }
            }

            {
                int index, count;
                string subBaseKey;

                count = Joints.Count;
                subBaseKey = ".JointCount";
                lookupKey = baseKey + subBaseKey;
                settings.SetValue(lookupKey, count);

                for (index = 0; index < Joints.Count; index++)
                {
                    subBaseKey = ".Joint";
                    Joints[index].Save(baseKey + subBaseKey + index, settings);
                }
            }

            // SaveSettingsProvider writes nothing when Option is null. A later Load then finds a
            // count of 0 under ".Opt" and leaves its fresh empty map unchanged.
            PartsSubSetInfos.SaveSettingsProvider(Option, baseKey + ".Opt", settings);

            {
                value = Comment;
                lookupKey = baseKey + ".Comment";
                settings.SetValue(lookupKey, value);
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// 内容コピー
        /// </summary>
        /// <param name="source">コピー元</param>
        public void Copy(PartsSubSetInfo source)
        {
            // Deep copy. New lists are built and each pipe and joint is copied into a new
            // instance, so editing one object's lists does not change the other's. A null or empty
            // source list yields an empty list here.
            Name = source.Name;

            Pipes = new List<PartsSubSetPipeInfo>();
            if (source.Pipes != null && source.Pipes.Count > 0)
            {
                int index;
                for (index = 0; index < source.Pipes.Count; index++)
                {
                    PartsSubSetPipeInfo temp;
                    PartsSubSetPipeInfo pipeInfo;
                    temp = source.Pipes[index];
                    pipeInfo = new PartsSubSetPipeInfo();
                    pipeInfo.Copy(temp);
                    Pipes.Add(pipeInfo);
                }
            }

            Joints = new List<PartsSubSetJointInfo>();
            if (source.Joints != null && source.Joints.Count > 0)
            {
                int index;
                for (index = 0; index < source.Joints.Count; index++)
                {
                    PartsSubSetJointInfo temp;
                    PartsSubSetJointInfo jointInfo;
                    temp = source.Joints[index];
                    jointInfo = new PartsSubSetJointInfo();
                    jointInfo.Copy(temp);
                    Joints.Add(jointInfo);
                }
            }

            {
                SettingsProvider tempOption;
                // The option map is cloned rather than shared. A null source Option is carried
                // over as null instead of becoming an empty map.
                tempOption = source.Option;
                if (tempOption != null)
                {
                    Option = tempOption.Clone();
                }
                else
                {
                    Option = null;
                }
            }

            Comment = source.Comment;
        }
        /// <summary>
        /// 内容クローン
        /// </summary>
        /// <returns>クローン結果</returns>
        public PartsSubSetInfo Clone()
        {
            // Copy replaces the lists the constructor created, so the clone shares no list or
            // pipe/joint instance with this object.
            PartsSubSetInfo temp;
            temp = new PartsSubSetInfo();
            temp.Copy(this);
            return temp;
        }
        /// <summary>
        /// 配管部フルIDを取得
        /// </summary>
        /// <returns>配管部フルID</returns>
        public string GetPipeFolderFullID()
        {
            // Only the first pipe is used: its SheetID and FolderID are combined through PartsID,
            // and that object's FolderFullID is returned. With no pipes, or a null list, the
            // result is an empty string rather than null.
            List<PartsSubSetPipeInfo> list = this.Pipes;
            if (list != null && list.Count > 0)
            { // 配管部情報がある
                string folderID;
                {
                    folderID = this.Pipes[0].FolderID;
                }

                string folderFullID;
                folderFullID = 
                    new PartsID(this.Pipes[0].SheetID, folderID).FolderFullID;

                GC.KeepAlive(this);
                return folderFullID;
            }

            GC.KeepAlive(this);
            return string.Empty;
        }
        /// <summary>
        /// 英名IDに変換
        /// </summary>
        /// <param name="convertInfos">変換テーブル</param>
        public void ConvertJointPartsID(PathConvertInfos convertInfos)
        {
            
            /* 配管接合法配列クエリー */
            {
                int index;

                // One table is applied to both parts: each pipe converts its joining-method paths,
                // then each joint converts its part ID. There is no null or empty check on the
                // table here; PartsSubSetInfos.ConvertJointPartsID makes that check before calling
                // in.
                for (index = 0; index < Pipes.Count; index++)
                {
                    Pipes[index].ConvertPipeJoiningMethod(convertInfos);
                }
            }

            /* パーツクエリー */
            {
                int index;

                for (index = 0; index < Joints.Count; index++)
                {
                    Joints[index].ConvertJointPartsID(convertInfos);
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// 配管接合法ジョイント配列
        /// </summary>
        /// <param name="info">テーブルデータ</param>
        public void ConvertPipeJoiningMethod(PathConvertInfos info)
        {
            // Only pipes are touched and joints keep their IDs. PartsSubSetInfos.Load reaches this
            // method through the container once for each of its two tables.
            int index;
            for (index = 0; index < Pipes.Count; index++)
            {
                Pipes[index].ConvertPipeJoiningMethod(info);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 配管接合法を追加
        /// </summary>
        /// <param name="info">接合法パステーブル</param>
        public void AddPipeJoiningMethod(PartsSubSetPipeJoiningMethodInfo info)
        {
            // The same info instance is handed to every pipe; no separate copy is made per pipe.
            int index;
            for (index = 0; index < Pipes.Count; index++)
            {
                Pipes[index].AddPipeJoiningMethod(info);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 配管接合法情報取得
        /// </summary>
        /// <param name="jointPath">接合法パス</param>
        /// <returns>配管接合法情報</returns>
        public PartsSubSetPipeJoiningMethodInfo GetPartsSubSetPipeJoiningMethodInfo(string jointPath)
        {
            // Pipes are searched in list order and the first non-null result wins. If two pipes
            // both know jointPath, the earlier pipe's info is returned; null means no pipe knows
            // it.
            int index;
            for (index = 0; index < Pipes.Count; index++)
            {
                PartsSubSetPipeJoiningMethodInfo rc;
                rc = Pipes[index].GetPartsSubSetPipeJoiningMethodInfo(jointPath);
                if (rc != null)
                {
                    GC.KeepAlive(this);
                    return rc;
                }
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// 04000105用の図面名称変換
        /// </summary>
        public void ConvertElName04000105()
        {
            // Only the first pipe's SheetID is checked, and only the two exact name-and-sheet
            // combinations below change Name. Any other combination, or an item with no pipes, is
            // left untouched.
            if (this.Pipes.Count > 0)
            {
                string id;
                {
                    // The sheet ID is assembled from two literal pieces and compared with string
                    // ==, which is an exact, case-sensitive match.
                    string suffix = "1-03-01-01-001";
                    string prefix = "CN-";
                    id = prefix + suffix;
                }

                // The else branch means one call renames at most once. The name the second rule
                // produces equals the first rule's name literal, but the first rule also needs the
                // other sheet ID, so repeated calls never chain the two renames.
                if (this.Pipes[0].SheetID == id && this.Name == "电缆桥架")
                {
                    this.Name = "电缆梯架";
                }
                else
                {
                    string id1;
                    {
                        string suffix = "1-03-01-01-002";
                        string prefix = "CN-";
                        id1 = prefix + suffix;
                    }

                    if (this.Pipes[0].SheetID == id1 && this.Name == "电缆槽")
                    {
                        this.Name = "电缆桥架";
                    }
                }
            }
        }
        /// <summary>
        /// シートID切り替え
        /// </summary>
        public void SheetIDByLanguage()
        {
            {
                int index;

                // Forwards the switch to every pipe and then to every joint; this object keeps no
                // sheet ID of its own.
                for (index = 0; index < Pipes.Count; index++)
                {
                    Pipes[index].SheetIDByLanguage();
                }
            }

            {
                int index;

                for (index = 0; index < Joints.Count; index++)
                {
                    Joints[index].SheetIDByLanguage();
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// SubSet言語を取得
        /// </summary>
        /// <returns>SubSet言語</returns>
        public SpotPartsTreeLanguage GetPipeLanguage()
        {
            /* SubSetの言語はパイプシートのみで判断する */
            if (this.Pipes.Count > 0)
            {
                // The language comes only from the first pipe's sheet ID, passed through a PartsID
                // that carries just that sheet. Joints are not consulted, and an item with no
                // pipes reports JP.
                PartsID pid = new PartsID();
                pid.SheetID = this.Pipes[0].SheetID;

                SpotPartsTreeLanguage returnValue = pid.GetPartsLanguage();
                GC.KeepAlive(this);
                return returnValue;
            }

            GC.KeepAlive(this);
            return SpotPartsTreeLanguage.JP;
        }
        /// <summary>
        /// オブジェクト比較(ニアミス)
        /// </summary>
        /// <param name="object">比較データ</param>
        /// <returns>比較結果</returns>
        public bool IsNearForObjectCompare(object @object)
        {
            // A looser test than IsEqualsForObjectCompare. Name, Comment and Option are not
            // compared, the pipe and joint counts must match, and pipes are compared pairwise by
            // position using their own near test. Any argument that is not a PartsSubSetInfo,
            // including null, gives false.
            PartsSubSetInfo partsSubSetInfo = @object as PartsSubSetInfo;
            if (partsSubSetInfo == null)
            {
                return false;
            }

            if (this.Pipes.Count != partsSubSetInfo.Pipes.Count)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.Joints.Count != partsSubSetInfo.Joints.Count)
            {
                GC.KeepAlive(this);
                return false;
            }

            {
                int i;
                for (i = 0; i < this.Pipes.Count; ++i)
                {
                    if (!this.Pipes[i].IsNearForObjectCompare(partsSubSetInfo.Pipes[i]))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// オブジェクト比較(イコール)
        /// </summary>
        /// <param name="object">比較データ</param>
        /// <returns>比較結果</returns>
        public bool IsEqualsForObjectCompare(object @object)
        {
            // Cheap checks run first (name, comment and the two counts), then pipes and joints are
            // compared position by position, and Option is compared last. The same pipes in a
            // different order therefore compare unequal.
            PartsSubSetInfo partsSubSetInfo = @object as PartsSubSetInfo;
            if (partsSubSetInfo == null)
            {
                return false;
            }

            if (this.Name != partsSubSetInfo.Name)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.Comment != partsSubSetInfo.Comment)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.Pipes.Count != partsSubSetInfo.Pipes.Count)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.Joints.Count != partsSubSetInfo.Joints.Count)
            {
                GC.KeepAlive(this);
                return false;
            }

            {
                int i;
                for (i = 0; i < this.Pipes.Count; ++i)
                {
                    if (!this.Pipes[i].IsEqualsForObjectCompare(partsSubSetInfo.Pipes[i]))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }

            {
                int i;
                for (i = 0; i < this.Joints.Count; ++i)
                {
                    if (!this.Joints[i].IsEqualsForObjectCompare(partsSubSetInfo.Joints[i]))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }

            // The option maps are compared with SettingsProvider's own equality test, so one
            // differing option key or value makes the whole item unequal.
            if (!this.Option.IsEqualsForObjectCompare(partsSubSetInfo.Option))
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }
    }
    /// <summary>
    /// 部品複合品情報複数格納
    /// </summary>
    public class PartsSubSetInfos
    {
        /// <summary>
        /// バージョン
        /// </summary>
        public const int Version = 1;
        /// <summary>
        /// 部品複合品情報
        /// </summary>
        public Dictionary<string, PartsSubSetInfo> Infos;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PartsSubSetInfos()
        {
            // Infos is keyed by item name. Load fills it from PartsSubSetInfo.Name, so one name
            // can occupy only one slot.
            this.Infos = new Dictionary<string, PartsSubSetInfo>();
        }
        /// <summary>
        /// ロード
        /// </summary>
        /// <param name="setting">設定データ</param>
        /// <param name="index">アイテム番号</param>
        /// <returns>ロード結果</returns>
        public bool Load(SettingsProvider setting, int index)
        {
            // Index 0 reads top-level keys ("SubSetCount", "SubSet0", …); any other index reads
            // the same layout nested under "Item" plus the index, e.g. index 3 reads
            // "Item3.SubSetCount" and "Item3.SubSet0". Infos is cleared first, so the result
            // replaces earlier content. After loading, the path table and then the GUID table are
            // applied to every pipe. Neither table lists a path the other one contains, so their
            // order cannot chain one entry through both.
            PartsSubSetInfo work;

            if (this.Infos != null)
            {
                Infos.Clear();
            }
            else
            {
                this.Infos = new Dictionary<string, PartsSubSetInfo>();
            }

            int count;

            if (index == 0)
            {
                int value = 0;
                // A missing count key leaves count at 0, and then nothing is loaded.
                setting.GetValue("SubSetCount", ref value);
                count = value;
            }
            else
            {
                int value = 0;
                setting.GetValue("Item" + index + ".SubSetCount", ref value);
                count = value;
            }

            {
                int i;
                for (i = 0; i < count; ++i)
                {
                    // Items that fail to load (no name) are skipped without stopping the loop, and
                    // a later item with the same name overwrites an earlier one. For example, a
                    // stored count of 3 with names A, B, A leaves two entries, and the A entry
                    // comes from index 2.
                    work = new PartsSubSetInfo();
                    if (index == 0)
                    {
                        if (work.Load("SubSet" + i, setting))
                        {
                            this.Infos[work.Name] = work;
                        }
                    }
                    else
                    {
                        if (work.Load("Item" + index + ".SubSet" + i, setting))
                        {
                            this.Infos[work.Name] = work;
                        }
                    }
                }
            }

            // 一旦 旧接合法となるよう変換 （この後に新しい接合法に差し替えが発生する可能性はある
            this.ConvertPipeJoiningMethod(PartsSubSetInfos.GetPathConvertInfo());

            // SU－ラップ継手 2015/02/11 ->  2017/01/10 接合法が差し替わったので変換しておく
            this.ConvertPipeJoiningMethod(PartsSubSetInfos.GetSURapJointfrom2015ConvertInfo());

            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// ロード
        /// </summary>
        /// <param name="setting">設定データ</param>
        /// <returns>ロード結果</returns>
        public bool Load(SettingsProvider setting)
        {
            // Same as Load(setting, 0): it reads top-level keys, replaces Infos, and applies the
            // same two conversion tables in the same order. The "Version" key that Save(setting)
            // writes is not read.
            PartsSubSetInfo work;

            if (this.Infos != null)
            {
                Infos.Clear();
            }
            else
            {
                this.Infos = new Dictionary<string, PartsSubSetInfo>();
            }

            int count = 0;
            setting.GetValue("SubSetCount", ref count);
            {
                int i;
                for (i = 0; i < count; ++i)
                {
                    work = new PartsSubSetInfo();
                    if (work.Load("SubSet" + i, setting))
                    {
                        // As in the indexed overload, a duplicate name keeps the item read last
                        // and a nameless item is dropped.
                        this.Infos[work.Name] = work;
                    }
                }
            }

            // 一旦 旧接合法となるよう変換 （この後に新しい接合法に差し替えが発生する可能性はある
            this.ConvertPipeJoiningMethod(PartsSubSetInfos.GetPathConvertInfo());

            // SU－ラップ継手 2015/02/11 ->  2017/01/10 接合法が差し替わったので変換しておく
            this.ConvertPipeJoiningMethod(PartsSubSetInfos.GetSURapJointfrom2015ConvertInfo());
            
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// ロード
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>ロード結果</returns>
        public bool Load(string filename)
        {
            // An exception from opening the file is swallowed and reported as false. Read also
            // catches its own exceptions, so a file whose content cannot be parsed returns false
            // as well.
            FileStream fileStream;
            bool returnValue = false;
            try
            {
                // FileMode.Open needs an existing file; a missing file throws and the method
                // returns false.
                fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                returnValue = Read(fileStream);
                fileStream.Close();
            }
            catch (Exception)
            {
            }

            GC.KeepAlive(this);
            return returnValue;
        }
        /// <summary>
        /// セーブ
        /// </summary>
        /// <param name="setting">設定データ</param>
        /// <param name="index">アイテムインデックス</param>
        /// <returns>セーブ結果</returns>
        public bool Save(SettingsProvider setting, int index)
        {
            // Items are numbered by the enumeration order of Infos.Values, not by the index they
            // were loaded from, so load-then-save renumbers entries from 0 without gaps. When
            // Infos is empty or null a zero count is still written, so a later Load ends up with
            // an empty set. Unlike Save(setting), this overload writes no "Version" key.
            if (this.Infos != null && this.Infos.Count > 0)
            {
                if (index == 0)
                {
                    int outputCount = this.Infos.Count;
                    setting.SetValue("SubSetCount", outputCount);
                }
                else
                {
                    int outputCount = this.Infos.Count;
                    setting.SetValue("Item" + index + ".SubSetCount", outputCount);
                }

                {
                    // index2 numbers the items, while index selects the top-level or "Item"
                    // prefix; the two must stay separate.
                    int index2 = 0;
                    foreach (PartsSubSetInfo temp in this.Infos.Values)
                    {
                        if (index == 0)
                        {
                            temp.Save("SubSet" + index2, setting);
                        }
                        else
                        {
                            temp.Save("Item" + index + ".SubSet" + index2, setting);
                        }
                        ++index2;
                    }
                }
            }
            else
            {
                if (index == 0)
                {
                    setting.SetValue("SubSetCount", 0);
                }
                else
                {
                    setting.SetValue("Item" + index + ".SubSetCount", 0);
                }
            }

            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// セーブ
        /// </summary>
        /// <param name="setting">設定データ</param>
        /// <returns>セーブ結果</returns>
        public bool Save(SettingsProvider setting)
        {
            {
                // The version is written before the items. The Load overloads here do not read it
                // back.
                int version = Version;
                setting.SetValue("Version", version);
            }

            if (this.Infos != null && this.Infos.Count > 0)
            {
                int outputCount;
                outputCount = this.Infos.Count;
                setting.SetValue("SubSetCount", outputCount);

                {
                    int index = 0;
                    foreach (PartsSubSetInfo temp in this.Infos.Values)
                    {
                        temp.Save("SubSet" + index, setting);
                        ++index;
                    }
                }
            }
            else
            {
                setting.SetValue("SubSetCount", 0);
            }

            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// セーブ
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>セーブ結果</returns>
        public bool Save(string filename)
        {
            FileStream fileStream;
            bool returnValue = false;
            try
            {
                // FileMode.Create creates the file or truncates an existing one, so any previous
                // content is lost even if Write then fails.
                fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
                returnValue = Write(fileStream);
                fileStream.Close();
            }
            catch (Exception)
            {
            }

            GC.KeepAlive(this);
            return returnValue;
        }
        /// <summary>
        /// 読み込み
        /// </summary>
        /// <param name="stream">ストリーム</param>
        /// <param name="index">アイテムインデックス</param>
        /// <returns>読み込み結果</returns>
        public bool Read(Stream stream, int index)
        {
            // The stream is parsed into a fresh SettingsProvider before Load clears Infos. A parse
            // failure therefore throws before anything is cleared, and the current items are kept.
            // Load's own bool is ignored, so reaching the end means true.
            SettingsProvider setting;
            bool returnValue = false;

            setting = new SettingsProvider();
            try
            {
                setting.Read(stream);
                Load(setting, index);
                returnValue = true;
            }
            catch (Exception)
            {
            }
            return returnValue;
        }
        /// <summary>
        /// 読み込み
        /// </summary>
        /// <param name="stream">ストリーム</param>
        /// <returns>読み込み結果</returns>
        public bool Read(Stream stream)
        {
            // Same flow as the indexed overload, but it reads the top-level layout through
            // Load(setting).
            SettingsProvider setting;
            bool returnValue = false;

            setting = new SettingsProvider();
            try
            {
                setting.Read(stream);
                Load(setting);
                returnValue = true;
            }
            catch (Exception)
            {
            }
            return returnValue;
        }
        /// <summary>
        /// 書き込み
        /// </summary>
        /// <param name="stream">ストリーム</param>
        /// <param name="index">アイテムインデックス</param>
        /// <returns>書き込み結果</returns>
        public bool Write(Stream stream, int index)
        {
            // The whole key set is built in memory by Save before any byte goes to the stream. An
            // exception while collecting values therefore writes nothing and returns false.
            SettingsProvider setting;
            bool returnValue = false;
            try
            {
                setting = new SettingsProvider();
                Save(setting, index);
                setting.Write(stream);
                returnValue = true;
            }
            catch (Exception)
            {
            }

            GC.KeepAlive(this);
            return returnValue;
        }
        /// <summary>
        /// 書き込み
        /// </summary>
        /// <param name="stream">ストリーム</param>
        /// <returns>書き込み結果</returns>
        public bool Write(Stream stream)
        {
            // Uses Save(setting), so unlike the indexed overload the output includes the "Version"
            // key.
            SettingsProvider setting;
            bool returnValue = false;
            try
            {
                setting = new SettingsProvider();
                Save(setting);
                setting.Write(stream);
                returnValue = true;
            }
            catch (Exception)
            {
            }
            GC.KeepAlive(this);
            return returnValue;
        }
        /// <summary>
        /// 設定データ読み込み
        /// </summary>
        /// <param name="settings">設定データ</param>
        /// <param name="baseKey">ベースキー</param>
        /// <param name="sourceSettings">読み込み元設定データ</param>
        /// <returns>読み込み結果</returns>
        public static bool LoadSettingsProvider(SettingsProvider settings, string baseKey, SettingsProvider sourceSettings)
        {
            // Reads a map stored as "<baseKey>.Count" plus the pairs "<baseKey>.K<i>" and
            // "<baseKey>.V<i>", and sets each pair into settings; a count of 2 reads .K0/.V0 and
            // .K1/.V1. It returns false when sourceSettings is null or the count is 0, including
            // when the count key is absent.
            string key;
            string value;

            key = null;
            value = null;
            if(settings == null)
            {
                settings = new SettingsProvider();
            }
            if (sourceSettings == null)
            {
                return false;
            }

            int count = 0;
            sourceSettings.GetValue(baseKey + ".Count", ref count);
            if(count == 0)
            {
                return false;
            }

            {
                int index;
                for (index = 0; index < count; ++index)
                {
                    // key and value are reset on every pass, so a missing K or V entry gives an
                    // empty string instead of the previous pair's text.
                    key = "";
                    sourceSettings.GetValue(baseKey + ".K" + index, ref key);
                    string workKey = key;

                    value = "";
                    sourceSettings.GetValue(baseKey + ".V" + index, ref value);
                    string workValue = value;

                    // A pair with a null or empty key is skipped but still uses up its index, so
                    // the later pairs keep the indices that Save gave them.
                    if (!string.IsNullOrEmpty(workKey))
                    {
                        settings.SetValue(workKey, workValue);
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// 設定データ保存
        /// </summary>
        /// <param name="settings">設定データ</param>
        /// <param name="baseKey">ベースキー</param>
        /// <param name="outputSettings">出力用設定データ</param>
        public static void SaveSettingsProvider(SettingsProvider settings, string baseKey, SettingsProvider outputSettings)
        {
            // The inverse of LoadSettingsProvider: it writes Count, then one K/V pair per key in
            // the enumeration order of settings.Keys. For example, one key saved under baseKey
            // "SubSet0.Opt" produces "SubSet0.Opt.Count" = 1, "SubSet0.Opt.K0" and
            // "SubSet0.Opt.V0". Nothing is written when either provider is null.
            if (settings != null && outputSettings != null)
            {
                {
                    int count = settings.Count;
                    outputSettings.SetValue(baseKey + ".Count", count);
                }

                {
                    int index = 0;
                    foreach (string key in settings.Keys)
                    {
                        {
                            outputSettings.SetValue(baseKey + ".K" + index, key);
                        }

                        {
                            // Every value is read back as a string, so the map is stored as text
                            // whatever form it had in settings.
                            string value = settings.get_String(key);
                            outputSettings.SetValue(baseKey + ".V" + index, value);
                        }
                        ++index;
                    }
                }
            }
        }
        /// <summary>
        /// 内容コピー
        /// </summary>
        /// <param name="source">コピー元</param>
        public void Copy(PartsSubSetInfos source)
        {
            // Infos is cleared first, so a null source leaves this container empty rather than
            // unchanged.
            Infos.Clear();
            if(source == null)
            {
                GC.KeepAlive(this);
                return;
            }

            if (source.Infos != null && source.Infos.Count > 0)
            {
                // Each item is deep-copied through PartsSubSetInfo.Copy and stored under the
                // source's dictionary key, so the source's keys are kept even where a key differs
                // from the item's Name.
                foreach (string temp in source.Infos.Keys)
                {
                    PartsSubSetInfo subSetInfo;
                    PartsSubSetInfo cloneInfo;

                    subSetInfo = source.Infos[temp];
                    cloneInfo = new PartsSubSetInfo();
                    cloneInfo.Copy(subSetInfo);
                    Infos[temp] = cloneInfo;
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// 英名IDに変換
        /// </summary>
        /// <param name="convertInfos">変換テーブル</param>
        public void ConvertJointPartsID(PathConvertInfos convertInfos)
        {
            // A null or empty table makes this a no-op. Otherwise every item converts its pipes'
            // joining methods and its joints' part IDs with the same table.
            if (convertInfos != null && convertInfos.Count > 0)
            {
                {
                    if (this.Infos != null && this.Infos.Count > 0)
                    {
                        foreach(PartsSubSetInfo temp in this.Infos.Values)
                        {
                            temp.ConvertJointPartsID(convertInfos);
                        }
                    }
                }
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
                return; /* 変換テーブルがなければ何もされません */
            }
        }
        /// <summary>
        /// 配管接合法を変換
        /// </summary>
        /// <param name="convertInfos">変換テーブル</param>
        public void ConvertPipeJoiningMethod(PathConvertInfos convertInfos)
        {
            // Same guard as ConvertJointPartsID, but only pipe joining methods are converted;
            // joints are left alone.
            if (convertInfos != null && convertInfos.Count > 0)
            {
                {
                    if (this.Infos != null && this.Infos.Count > 0)
                    {
                        foreach(PartsSubSetInfo temp in this.Infos.Values)
                        {
                            temp.ConvertPipeJoiningMethod(convertInfos);
                        }
                    }
                }
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
                return; /* 変換テーブルがなければ何もされません */
            }
        }
        /// <summary>
        /// シートID切り替え
        /// </summary>
        public void SheetIDByLanguage()
        {
            // Switches the sheet IDs of every pipe and joint of every item. The dictionary keys
            // are names, so they are not affected.
            if (this.Infos != null && this.Infos.Count > 0)
            {
                foreach (PartsSubSetInfo temp in this.Infos.Values)
                {
                    temp.SheetIDByLanguage();
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// 古い接合法からに新しい接合法への差し替えテーブルを作成
        /// </summary>
        /// <returns>差し替えテーブル</returns>
        static public PathConvertInfos GetPathConvertInfo()
        {
            // Builds the first table that both Load overloads apply. None of its paths appears in
            // the table from GetSURapJointfrom2015ConvertInfo.
            PathConvertInfos temp_table;
            temp_table = new PathConvertInfos();

            #region SU3000-4B
            // 上水フランジ GUIDチャンクの名称が「ボルト（黒座）付属ジョイント」から「ねじ込み式フランジ」に差し替わった為
            temp_table.Add(@"継手\フランジ\上水フランジ\ねじ込み式フランジ", @"GUID\2-01-01-02-004\100");
            #endregion

            return temp_table;
        }

        /// <summary>
        /// 2015->2017/01/10ユーザーマージで中身が差し変わった接合法を変換するテーブルに差し替える
        /// </summary>
        /// <returns>差し替えテーブル</returns>
        static public PathConvertInfos GetSURapJointfrom2015ConvertInfo()
        {
            // Builds the second table that both Load overloads apply. In each entry the two paths
            // differ only in their last segment. The same two pairs are repeated for the
            // "CN-"-prefixed sheet ID, so both ID forms are converted.
            PathConvertInfos temp_table;
            temp_table = new PathConvertInfos();

            {
                temp_table.Add(@"GUID\2-01-01-06-002\100", @"GUID\2-01-01-06-002\120");
                temp_table.Add(@"GUID\2-01-01-06-002\101", @"GUID\2-01-01-06-002\121");
            }

            {
                temp_table.Add(@"GUID\CN-2-01-01-06-002\100", @"GUID\CN-2-01-01-06-002\120");
                temp_table.Add(@"GUID\CN-2-01-01-06-002\101", @"GUID\CN-2-01-01-06-002\121");
            }

            return temp_table;
        }

        /// <summary>
        /// Rewrites every item's Name and its dictionary key, replacing each " + " sequence with a
        /// full-width plus; e.g. key "A + B" becomes "A＋B". Keys that become identical after the
        /// rewrite collapse into one entry, and the one enumerated last wins. The item objects
        /// themselves are reused, not copied.
        /// </summary>
        public void DebugConvertPlusToWideChar()
        {
            PartsSubSetInfo work;

            // Infosディクショナリー内の全ての要素は書き換え。

            Dictionary<string, PartsSubSetInfo> tmpInfos = new Dictionary<string, PartsSubSetInfo>();

            foreach (string temp in Infos.Keys)
            {
                work = Infos[temp];
                work.Name = work.Name.Replace(" + ", "＋");

                string convertedKey = temp.Replace(" + ", "＋");
                tmpInfos[convertedKey] = work;
            }
            // A new dictionary is swapped in rather than re-keying Infos inside the foreach,
            // because changing the dictionary being enumerated would throw.
            Infos = tmpInfos;
        }
    }
}
