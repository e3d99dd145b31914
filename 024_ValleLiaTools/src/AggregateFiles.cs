/*
 * Holds a list of AggregateFile objects and moves it to and from a binary stream laid out as a
 * length-prefixed header string, a uint version, then the list written by BinaryFormatter. Load
 * checks the header and restores the list through a binder that admits only listed types and their
 * arrays. When the stored version is lower than FileVersion, Load then runs each file through a
 * chain of Convert steps chosen by version thresholds, oldest first. The conversions edit each
 * AggregateFile in place, mostly by adding groups looked up by key in the AggregateInfos passed to
 * Load, or by building new bunrui with CreateAggregateFileBunrui. Save writes the current
 * FileVersion, so a file it wrote needs no conversion when read back.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Threading;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// Rebroの拾い集計の1ファイル分集計の集まりを表すクラスです。
    /// </summary>
    [Serializable]
    public class AggregateFiles
    {

        /// <summary>
        /// 拾い集計を記述したファイルのバージョンです。
        /// </summary>
        private const uint FileVersion = 0x0A011000;

        /// <summary>
        /// 拾い集計のファイルのリストです。
        /// </summary>
        private List<AggregateFile> files;

        /// <summary>
        /// 編集されたかどうか
        /// </summary>
        private bool isEdit;

        /// <summary>
        /// 拾い集計のファイルが持つ型（その配列を含む）だけを復元します。型引数に付くアセンブリの
        /// Version・Culture・PublicKeyToken は比べないので、別の版が書いたファイルも読めます。
        /// それ以外の型はファイルの誤りとして例外になります。
        /// </summary>
        private sealed class AggregateFilesBinder : SerializationBinder
        {
            /// <summary>
            /// Types the binder resolves, plus single-dimension arrays of each (see BindToType).
            /// Every type that can appear in the serialized list graph must be here or Load fails.
            /// The runtime type of the default string comparer is included because a serialized
            /// Dictionary&lt;string, ...&gt; carries its comparer.
            /// </summary>
            private static readonly Type[] allowedTypes =
            {
                typeof(List<AggregateFile>), typeof(AggregateFile), typeof(AggregateFile.LengthType),
                typeof(List<AggregateFileBunrui>), typeof(AggregateFileBunrui), typeof(Queue<string>),
                typeof(Dictionary<string, string>), typeof(KeyValuePair<string, string>),
                typeof(Dictionary<string, AggregateFile.LengthType>), typeof(KeyValuePair<string, AggregateFile.LengthType>),
                EqualityComparer<string>.Default.GetType(),
                typeof(AggregateInfosBunrui), typeof(List<AggregateInfosGroup>), typeof(AggregateInfosGroup),
                typeof(List<AggregateInfosItem>), typeof(AggregateInfosItem), typeof(AggregateInfosItem.ItemTypes),
                typeof(StringCollection), typeof(List<string>),
                typeof(List<AggregateFileData>), typeof(AggregateFileData),
            };

            /// <summary>
            /// Resolves a serialized type name by comparing it against each allowed type's
            /// FullName, with Version, Culture and PublicKeyToken removed from both; assemblyName
            /// is not consulted. The first match wins, and a match on the name plus "[]" returns
            /// the array type. Any other name throws SerializationException, which Load(string,
            /// ...) catches like any other failure.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                string name = WithoutVersions(typeName);
                foreach (Type type in allowedTypes)
                {
                    // The FullName of a generic type embeds the assembly-qualified names of its
                    // type arguments, so the allowed name must be stripped the same way or generic
                    // types would never match.
                    string allowedName = WithoutVersions(type.FullName);
                    if (name == allowedName) return type;
                    // Only one "[]" suffix is recognised, so jagged or multi-dimensional arrays
                    // fall through to the exception.
                    if (name == allowedName + "[]") return type.MakeArrayType();
                }
                throw new SerializationException("Rebroの拾い集計でないファイルが指定されました。");
            }

            private static string WithoutVersions(string typeName)
            {
                // A null typeName is treated as empty, which matches no allowed name. The pattern
                // removes each ", Key=value" pair up to the next comma or closing bracket and
                // leaves type and assembly names in place.
                return Regex.Replace(typeName ?? "", @", (Version|Culture|PublicKeyToken)=[^,\]]*", "");
            }
        }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public AggregateFiles()
        {
            // The list starts empty; Load later replaces this reference with the deserialized list
            // instead of filling it.
            files = new List<AggregateFile>();
        }

        /// <summary>
        /// 指定したインデックスのファイルを返します。
        /// </summary>
        /// <param name="index">指定したインデックスです。</param>
        /// <returns>指定したインデックスの拾い集計情報です。</returns>
        public AggregateFile this[int index]
        {
            get
            {
                // Indexes the list directly, so an index outside 0 to Count-1 throws
                // ArgumentOutOfRangeException from List<T>.
                AggregateFile ret = files[index];

                return ret;
            }
        }

        /// <summary>
        /// 拾い集計情報の数を返します。
        /// </summary>
        public int Count
        {
            get
            {
                // Reflects whichever list is currently held, which after Load is the deserialized
                // one.
                int ret = files.Count;

                return ret;
            }
        }

        /// <summary>
        /// 編集されたことがあるかどうかを取得または設定します。
        /// </summary>
        public bool IsEdit
        {
            // The U1 attributes marshal the flag as a single byte for interop callers. Nothing
            // else in this class reads or writes isEdit, and Save writes only the list, so the
            // flag is not stored in the file, Load leaves it unchanged, and a Clone result starts
            // with it false.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return isEdit;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                isEdit = value;
            }
        }

        /// <summary>
        /// 指定したファイル名から拾い集計のファイルを読み込みます。
        /// </summary>
        /// <param name="fileName">指定したファイル名です。</param>
        /// <param name="infos">拾い集計情報のコレクションです。</param>
        /// <returns>読み込めたかどうかです。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Load(string fileName, AggregateInfos infos)
        {
            // Stays false unless an attempt completes. Load(Stream, ...) throws on any failure,
            // and this wrapper turns that into a false result.
            bool ret = false;

            // 読み込めるまで何度か試す
            for (int retry = 0; retry < 5; retry++)
            {
                try
                {
                    // Opens read-only while allowing other readers, so a file held open for
                    // writing by someone else makes File.Open throw and the loop tries again, up
                    // to 5 attempts.
                    Stream rowStream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);

                    // Every exception from parsing or conversion is retried as well, including the
                    // header ApplicationException and the binder's SerializationException, not
                    // only sharing failures.
                    this.Load(rowStream, infos);

                    rowStream.Close();

                    ret = true;
                    break;
                }
                catch (Exception e)
                {
                    string exMessage = e.Message;
                }

                // Waits 100 ms after each failed attempt, including the fifth, so a file that can
                // never be read returns false after about 500 ms; a success breaks out before
                // reaching this sleep.
                Thread.Sleep(100);
            }

            return ret;
        }

        /// <summary>
        /// 指定したストリームから拾い集計のファイルを読み込みます。
        /// </summary>
        /// <param name="stream">指定したストリームです。</param>
        /// <param name="infos">拾い集計情報のコレクションです。</param>
        public void Load(Stream stream, AggregateInfos infos)
        {
            // BinaryReaderを作成する
            BinaryReader r = new BinaryReader(stream);

            // ファイルを開く
            string s = r.ReadString();
            // ReadString reads a length-prefixed string in the form written by
            // BinaryWriter.Write(string). Two headers are accepted: the one ending in "Ver1.0" has
            // no version field after it, and the plain one is followed by a uint version.
            if (s != "Rebro AggregateFiles Ver1.0" && s != "Rebro AggregateFiles")
            {
                throw new ApplicationException("Rebroの拾い集計でないファイルが指定されました。");
            }

            // A file with the "Ver1.0" header keeps this value, which is below every threshold
            // tested below, so it passes through every conversion step.
            uint version = 0x01000000;
            if (s == "Rebro AggregateFiles")
            {
                // Read only for the plain header; this is the value Save writes from FileVersion.
                version = r.ReadUInt32();
            }

            // ファイルのリストを復元する
            BinaryFormatter bin = new BinaryFormatter();
            // The binder limits which types the stream may name; an unlisted type stops the load
            // with SerializationException.
            bin.Binder = new AggregateFilesBinder();
            // The formatter reads from the reader's underlying stream, continuing right after the
            // header. If the root object is not a List<AggregateFile>, the as-cast yields null and
            // that null becomes the held list.
            List<AggregateFile> files = bin.Deserialize(r.BaseStream) as List<AggregateFile>;
            // The list is stored before conversion, so the steps below edit the held list in
            // place, and an exception thrown during conversion leaves the partly converted list
            // held.
            this.files = files;
            // Files written with the current FileVersion skip conversion entirely, including the
            // custom property step at the end.
            if (version < FileVersion)
            {
                // Each AggregateFile is converted on its own. The tests are independent ifs, not
                // else-ifs, so a file runs every step whose threshold is above its version, oldest
                // first. For example a stored version of 0x03010002 skips the first four blocks
                // and runs every block from the 0x04010000 test on. The order matters because
                // later steps look for groups that earlier steps add or replace.
                foreach (AggregateFile aggregateFile in files)
                {
                    if (version < 0x01050000)
                    {
                        // The stored version is passed on because each bunrui's ConvertFile also
                        // receives it.
                        ConvertAggregateFiles2011(aggregateFile, infos, version);
                    }
                    if (version < 0x01070000)
                    {
                        ConvertAggregateFiles2015(aggregateFile, infos);
                    }
                    if (version < 0x02010000)
                    {
                        ConvertAggregateFiles2016BETA1(aggregateFile);
                    }
                    if (version < 0x03010002)
                    {
                        ConvertRefrigerantPipeRackSetting(aggregateFile, infos);
                        ConvertSetting_SystemPurpose_2017(aggregateFile, infos);
                        // These three run in this order. ConvertElFlexiblePipeSetting adds the
                        // ElFlexible group that ConvertElPipeSetting in the next block uses to
                        // pick its targets.
                        ConvertElFlexiblePipeSetting(aggregateFile, infos);
                    }
                    if (version < 0x04010000)
                    {
                        ConvertPipeTrapSetting(aggregateFile, infos);
                        ConvertSpeakerSetting(aggregateFile, infos);
                        // Adds ElPipe1 to ElPipe13 only to Electric bunrui that already hold
                        // ElFlexible; for older files that group may have been added in the block
                        // above.
                        ConvertElPipeSetting(aggregateFile, infos);
                    }
                    if (version < 0x05000100)
                    {
                        // Gives cardboard duct a default duct unit and adds its groups.
                        ConvertAggregateFiles2018SP1(aggregateFile, infos);
                    }
                    if (version < 0x05010000)
                    {
                        // Runs after the ElPipe steps because ConvertElCablePipeSetting, called
                        // from here, removes ElThin, ElThick, ElFlexible and ElPipe1 to ElPipe13
                        // again and puts a single ElPipe group in their place.
                        ConvertAggregateFiles2020(aggregateFile, infos);
                    }
                    if (version < 0x06000100)
                    {
                        // Set inline for files below this threshold; ConvertAggregateFiles2020SP1
                        // performs the same two assignments.
                        aggregateFile.IsEachPrimitiveSupport = true;
                        aggregateFile.IsEachPrimitiveSupportSteel = true;
                    }
                    if (version < 0x06010000)
                    {
                        ConvertAggregateFiles2021(aggregateFile, infos);
                    }
                    if (version < 0x07010000)
                    {
                        // The same assignment ConvertAggregateFiles2022 makes, applied inline.
                        aggregateFile.IsLengthCenterElectric = true;
                    }
                    if (version < 0x08010000)
                    {
                        ConvertPipeModuleSetting(aggregateFile, infos);
                    }
                    if (version < 0x09010001)
                    {
                        ConvertAggregateFiles2024(aggregateFile, infos);
                    }
                    if (version < 0x0A010000)
                    {
                        ConvertVirtualWireSetting(aggregateFile, infos);
                    }

                    // Has no threshold of its own and runs for every file older than FileVersion.
                    // It only rewrites keys that still start with "CustomProperty.", so keys
                    // already in the "CustomProperty_" form are left alone.
                    ConvertCustomPropertySetting(aggregateFile, infos);
                }
            }
        }

        /// <summary>
        /// 指定したファイル名へ、拾い集計のファイルへ書き込みます。
        /// </summary>
        /// <param name="fileName">指定したファイル名です。</param>
        /// <returns>書き込めたかどうかです。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Save(string fileName)
        {
            try
            {
                // FileMode.Create truncates an existing file or creates a new one. Unlike Load
                // there is no retry, and any exception gives false.
                Stream rowStream = File.Open(fileName, FileMode.Create, FileAccess.Write);

                Save(rowStream);

                rowStream.Close();

                return true;
            }
            catch (Exception e)
            {
                string exMessage = e.Message;
            }

            return false;
        }

        /// <summary>
        /// 指定したストリームへ、拾い集計のファイルへ書き込みます。
        /// </summary>
        /// <param name="stream">指定したストリームです。</param>
        public void Save(Stream stream)
        {
            // BinaryWriterを作成する
            BinaryWriter w = new BinaryWriter(stream);

            // ファイルを書き込む
            w.Write("Rebro AggregateFiles");
            // Writes the current version right after the plain header, which is the form from
            // which Load reads a version.
            w.Write(FileVersion);

            // Flushes so the header bytes are in the stream before BinaryFormatter writes straight
            // to BaseStream behind the writer.
            w.Flush();

            // ファイルのリストを記録する
            BinaryFormatter bin = new BinaryFormatter();
            List<AggregateFile> groups = this.files;
            // No binder is set here, since the binder only affects reading. Only the list is
            // serialized, so isEdit is not saved.
            bin.Serialize(w.BaseStream, groups);

            // The writer is flushed but not closed, so the caller's stream stays open;
            // Save(string) closes its own stream.
            w.Flush();
        }

        /// <summary>
        /// 辞書に登録されている単語を対訳に変換します。
        /// </summary>
        /// <param name="words">辞書に登録されている単語の辞書です。</param>
        /// <returns>変換できなかった単語のリストです。</returns>
        public StringCollection Translation(Dictionary<string, string> words)
        {
            // One collection is shared by all files, so words missing in any file collect in the
            // single returned list; what each file adds is decided by AggregateFile.Translation.
            StringCollection lostedWords = new StringCollection();

            foreach (AggregateFile aggregateFile in this.files)
            {
                aggregateFile.Translation(words, lostedWords);
            }

            return lostedWords;
        }

        /// <summary>
        /// 拾い集計のファイルを追加します。
        /// </summary>
        /// <param name="file">指定した拾い集計情報です。</param>
        public void Add(AggregateFile file)
        {
            // The reference is stored as given, not copied.
            this.files.Add(file);
        }

        /// <summary>
        /// 指定したインデックスの拾い集計情報を削除します。
        /// </summary>
        /// <param name="index">指定したインデックスです。</param>
        public void RemoveAt(int index)
        {
            // Throws ArgumentOutOfRangeException from List<T> for an index outside the list.
            this.files.RemoveAt(index);
        }

        /// <summary>
        /// 拾い集計の情報を全て削除します。
        /// </summary>
        public void Clear()
        {
            // Empties the held list; the IsEdit flag is not changed.
            this.files.Clear();
        }

        /// <summary>
        /// 複製です。
        /// </summary>
        /// <returns>複製した拾い集計情報のファイルです。</returns>
        public AggregateFiles Clone()
        {
            // 複製する
            AggregateFiles files = new AggregateFiles();
            // Each file is copied through AggregateFile.Clone. If any copy throws, the whole
            // result is null rather than a partial copy. The new instance starts with IsEdit
            // false.
            try
            {
                for (int index = 0; index < this.files.Count; index++)
                {
                    files.Add(this.files[index].Clone());
                }
            }
            catch (Exception)
            {
                files = null;
            }

            return files;
        }

        /// <summary>
        /// 指定したキーでまとめあげたファイルを作成する
        /// </summary>
        private static AggregateFileBunrui CreateAggregateFileBunrui(
            AggregateInfos infos, string bunruiKey, string[] groupKeys, string[] sortingKeys, string valueRound)
        {
            // Finds the first bunrui in infos whose Key equals bunruiKey. When none exists the
            // method returns null and every caller then skips inserting anything.
            AggregateInfosBunrui targetBunrui = null;
            for (int bunruiIndex = 0; bunruiIndex < infos.Count; bunruiIndex++)
            {
                if (infos.get_Bunrui(bunruiIndex).Key == bunruiKey)
                {
                    targetBunrui = infos.get_Bunrui(bunruiIndex);
                    break;
                }
            }
            if (targetBunrui == null)
            {
                return null;
            }

            // 記述する分類のグループを作成する
            AggregateFileBunrui newBunrui = new AggregateFileBunrui();
            newBunrui.Bunrui.Name = targetBunrui.Name;
            newBunrui.Bunrui.Key = targetBunrui.Key;
            // Takes a clone of GroupsKeys rather than the object held by infos.
            newBunrui.Bunrui.GroupsKeys = targetBunrui.GroupsKeys.Clone();

            // まとめあげたの全グループを作成する
            for (int groupKeyIndex = 0; groupKeyIndex < groupKeys.Length; groupKeyIndex++)
            {
                // Groups are added in the order of groupKeys, not their order in the bunrui. For
                // each key only the first top-level group (Child false) with that key is cloned,
                // and keys with no such group are skipped.
                string groupKey = groupKeys[groupKeyIndex];
                for (int groupIndex = 0; groupIndex < targetBunrui.GroupCount; groupIndex++)
                {
                    AggregateInfosGroup aggregateInfosGroup = targetBunrui.get_Group(groupIndex);
                    if (aggregateInfosGroup.Child == false && aggregateInfosGroup.Key == groupKey)
                    {
                        newBunrui.Bunrui.AddGroup(aggregateInfosGroup.Clone());
                        break;
                    }
                }
            }

            // 記述を追加していく
            AggregateFileData parentData = null;
            // Builds a single chain rather than siblings: the first matching sorting key goes
            // directly under the bunrui and each later one under the previous match. With
            // sortingKeys {"A", "B", "C"} the result is A containing B containing C; if "B" has no
            // item, C goes straight under A.
            AggregateFileData data;
            for (int sortingKeyIndex = 0; sortingKeyIndex < sortingKeys.Length; sortingKeyIndex++)
            {
                string sortingKey = sortingKeys[sortingKeyIndex];
                for (int itemIndex = 0; itemIndex < targetBunrui.ItemCount; itemIndex++)
                {
                    if (targetBunrui[itemIndex].Key == sortingKey)
                    {
                        data = new AggregateFileData();
                        data.Key = targetBunrui[itemIndex].Key;
                        data.Name = targetBunrui[itemIndex].Name;
                        // Every level gets the same rounding, looked up by its display name in
                        // AggregateFile.ValueRoundList.
                        data.ValueRound = AggregateFile.ValueRoundList.get_ValueOfName(valueRound);
                        if (parentData == null)
                        {
                            // 自身の親へ記述する
                            newBunrui.Add(data);
                        }
                        else
                        {
                            parentData.Add(data);
                        }
                        // 自身の親を記録する
                        parentData = data;
                        // Only the first item with the key is used.
                        break;
                    }
                }
            }

            return newBunrui;
        }

        /// <summary>
        /// 2011年の拾い集計のファイルデータの変換を行う
        /// </summary>
        private void ConvertAggregateFiles2011(AggregateFile aggregateFile, AggregateInfos infos, uint version)
        {
            // 桝分類を追加する必要があるか判定し作成する
            bool flagIsValve = false;
            bool flagIsSewage = false;
            AggregateFileBunrui newBunrui;
            // One pass both records which titles exist and runs ConvertFile on every bunrui, so
            // all existing bunrui are converted before any new one is added.
            for (int index = 0; index < aggregateFile.Count; index++)
            {
                AggregateFileBunrui aggregateFileBunrui = aggregateFile[index];
                if (aggregateFileBunrui.Title == "弁類･特殊継手")
                {
                    flagIsValve = true;
                }
                else if (aggregateFileBunrui.Title == "桝類")
                {
                    flagIsSewage = true;
                }

                // Each bunrui is converted with infos and the stored version as input.
                aggregateFileBunrui.ConvertFile(infos, version);
            }

            // 桝分類を追加する
            if (flagIsValve && !flagIsSewage)
            {
                // A "桝類" bunrui is added only when a "弁類･特殊継手" bunrui exists and none titled "桝類"
                // does. The first such bunrui is cloned, retitled, its groups replaced by the
                // single PipeOrDuct "Cell" group from infos, and inserted right after it, so the
                // copy keeps the other settings of the bunrui it came from.
                for (int index = 0; index < aggregateFile.Count; index++)
                {
                    AggregateFileBunrui aggregateFileBunrui = aggregateFile[index];
                    if (aggregateFileBunrui.Title == "弁類･特殊継手")
                    {
                        newBunrui = aggregateFileBunrui.Clone();
                        newBunrui.Title = "桝類";
                        newBunrui.Bunrui.ClearGroup();
                        newBunrui.Bunrui.AddGroup(infos["PipeOrDuct", "Cell"]);
                        aggregateFile.Insert(index + 1, newBunrui);
                        break;
                    }
                }
            }

            // Only keeps this instance reachable until this point and changes no data; the other
            // conversion methods end with the same call.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 2015年の拾い集計のファイルデータの変換を行う
        /// </summary>
        private void ConvertAggregateFiles2015(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // ダクトの電気用の単位名を入力する
            if (aggregateFile.DuctUnits == null)
            {
                // Created only when the file has no duct unit table. Each of the three duct
                // material names takes the unit already stored for it in PipeUnits, and names
                // missing there are left out.
                aggregateFile.DuctUnits = new Dictionary<string, string>();
                string[] targetDuctMatericalTypes = { "円形ダクト", "スパイラルダクト", "換気用配管" };
                for (int materilaTypeIndex = 0; materilaTypeIndex < targetDuctMatericalTypes.Length; materilaTypeIndex++)
                {
                    if (aggregateFile.PipeUnits.ContainsKey(targetDuctMatericalTypes[materilaTypeIndex]))
                    {
                        string unitName = aggregateFile.PipeUnits[targetDuctMatericalTypes[materilaTypeIndex]];
                        aggregateFile.DuctUnits.Add(targetDuctMatericalTypes[materilaTypeIndex], unitName);
                    }
                }
            }

            // 電気用の単位名を入力する
            if (aggregateFile.ElectricUnits == null)
            {
                // Builds the electric unit table from AggregateFile.ElectricMaterialList: the part
                // of each entry before the first '/' is the key, every key gets the value of entry
                // 1 of ElectricUnitList, and a repeated key is added once. For example entries
                // "X/a" and "X/b" produce one key "X".
                aggregateFile.ElectricUnits = new Dictionary<string, string>();
                ValueList valueList = AggregateFile.ElectricUnitList;
                string[] materials = AggregateFile.ElectricMaterialList;
                for (int materialIndex = 0; materialIndex < materials.Length; materialIndex++)
                {
                    string[] targetMatericalType = materials[materialIndex].Split('/');
                    string unitName;
                    if (!aggregateFile.ElectricUnits.ContainsKey(targetMatericalType[0]))
                    {
                        unitName = targetMatericalType[0];
                        aggregateFile.ElectricUnits.Add(unitName, valueList[1].Value);
                    }
                }
            }

            // 単なるバグの修正
            aggregateFile.ElWireLengthType = AggregateFile.LengthType.StraightLine;
            aggregateFile.IsElHeight = true;
            aggregateFile.IsElExtraLength = true;

            // 電気の集計分類を変換する
            if (aggregateFile.FileName == "実長拾い" ||
                aggregateFile.FileName == "芯々拾い" ||
                aggregateFile.FileName == "本数拾い - 実長")
            {
                {
                    // Only files named "実長拾い", "芯々拾い" or "本数拾い - 実長" get the two electric bunrui.
                    // This first one groups the listed electric materials under a four-level
                    // sorting chain.
                    string[] materials = { "ElRack", "ElDuct", "ElLaceway", "ElBusduct", "ElThin", "ElThick", "ElBox" };
                    string[] sortingKey = { "AssortGroup", "Layer", "ItemCategory", "SizeElectric" };
                    AggregateFileBunrui newBunrui = CreateAggregateFileBunrui(infos, "Electric", materials, sortingKey, "1,000.1 (四捨五入)");
                    if (newBunrui != null)
                    {
                        newBunrui.Title = "電気";
                    }

                    {
                        // The second one covers ElWire only, with its own five-level chain.
                        string[] sortingKey2 = { "Layer", "BoardName", "CircuitNumber", "ConstructDivision", "WiringMaterial" };
                        AggregateFileBunrui newBunrui2 = CreateAggregateFileBunrui(infos, "Electric",
                            new string[] { "ElWire" }, sortingKey2, "1,000.1 (四捨五入)");
                        if (newBunrui2 != null)
                        {
                            newBunrui2.Title = "電気配線";
                        }

                        // 機器・器具の項目を探す
                        int offset;
                        // offset ends at the first "機器・器具" bunrui, or at Count when there is none.
                        for (offset = 0; offset < aggregateFile.Count; offset++)
                        {
                            if (aggregateFile[offset].Title == "機器・器具")
                            {
                                break;
                            }
                        }

                        // 機器・器具の項目がなかった場合は、末尾に挿入する
                        if (offset == aggregateFile.Count)
                        {
                            // 電気を挿入する
                            if (newBunrui != null)
                            {
                                // With no "機器・器具" bunrui both are appended at the end, "電気" first.
                                aggregateFile.Add(newBunrui);
                            }

                            // 電気配線を挿入する
                            if (newBunrui2 != null)
                            {
                                aggregateFile.Add(newBunrui2);
                            }
                        }
                        else
                        {
                            // 電気配線を挿入する
                            if (newBunrui2 != null)
                            {
                                // Both are inserted at the same offset, "電気配線" first, so "電気" ends
                                // up before "電気配線" and both sit just before "機器・器具", matching the
                                // append order. For example titles [配管, 機器・器具] become [配管, 電気,
                                // 電気配線, 機器・器具]. Clones are inserted here, while the append branch
                                // adds the built objects themselves.
                                aggregateFile.Insert(offset, newBunrui2.Clone());
                            }

                            // 電気を挿入する
                            if (newBunrui != null)
                            {
                                aggregateFile.Insert(offset, newBunrui.Clone());
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 2016年BETA1版の拾い集計のファイルデータの変換を行う
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        private void ConvertAggregateFiles2016BETA1(AggregateFile aggregateFile)
        {
            // 電線に対する間隔での設定を追加する
            if (aggregateFile.ElectricWireSepSetting == null)
            {
                // An empty table replaces a missing one; no entries are added here.
                aggregateFile.ElectricWireSepSetting = new Dictionary<string, AggregateFile.LengthType>();
            }

            // 冷媒用銅管のユニット名を変換する。
            string pipeUnitName = null;
            // The unit stored under "冷媒管" is copied to "冷媒用銅管" only when the new key is missing
            // and the old one exists; the old entry stays.
            if (!aggregateFile.PipeUnits.ContainsKey("冷媒用銅管"))
            {
                if (aggregateFile.PipeUnits.TryGetValue("冷媒管", out pipeUnitName))
                {
                    aggregateFile.PipeUnits["冷媒用銅管"] = pipeUnitName;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 2017年の拾い集計のファイルデータの変換を行う
        /// </summary>
        private void ConvertAggregateFiles2017(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // 配管化粧カバーを追加してもらう
            ConvertRefrigerantPipeRackSetting(aggregateFile, infos);

            // 用途を空調配管と給排水管と消火管とガス管に変更してもらう
            ConvertSetting_SystemPurpose_2017(aggregateFile, infos);

            // 可とう電線管の拾い集計の設定を他の電線管と同じにする
            ConvertElFlexiblePipeSetting(aggregateFile, infos);
        }

        /// <summary>
        /// 2018年の拾い集計のファイルデータの変換を行う
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        private void ConvertAggregateFiles2018(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // Sトラップの拾集対象を追加する
            ConvertPipeTrapSetting(aggregateFile, infos);

            // スピーカーの拾集対象を追加する
            ConvertSpeakerSetting(aggregateFile, infos);

            // 電線管の拾集対象を変更する
            ConvertElPipeSetting(aggregateFile, infos);
        }

        /// <summary>
        /// 2018年SP1版の拾い集計のファイルデータの変換を行う
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        private void ConvertAggregateFiles2018SP1(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // ダンボールのグループ設定する
            if (aggregateFile.DuctUnits == null)
            {
                aggregateFile.DuctUnits = new Dictionary<string, string>();
            }
            // Makes sure "ダンボールダクト" has a unit, defaulting to "長さ ( mm )" without overwriting a
            // unit already set.
            if (!aggregateFile.DuctUnits.ContainsKey("ダンボールダクト"))
            {
                aggregateFile.DuctUnits.Add("ダンボールダクト", "長さ ( mm )");
            }

            // ダンボールダクトの拾集対象を変更する
            ConvertCardboardDuctSetting(aggregateFile, infos);
        }

        /// <summary>
        /// 2020年の拾い集計のファイルデータの変換を行う
        /// </summary>
        private void ConvertAggregateFiles2020(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // 電気の項目名を変更する
            {
                string name = null;
                Dictionary<string, string> electricUnits = aggregateFile.ElectricUnits;
                if (electricUnits != null)
                {
                    // The unit under "薄鋼電線管" is read before that key is removed below, and it is
                    // carried over to the new "電線管" key; without it the default "長さ ( m )" is
                    // used. TryGetValue sets name to null on a miss, so the conditional supplies
                    // the default.
                    name = electricUnits.TryGetValue("薄鋼電線管", out name) ? name : "長さ ( m )";

                    // 削除するキーの項目名を取得する
                    var removeKeys = new List<string>();
                    // Keys are collected first and removed in a second loop, so the dictionary is
                    // not changed while its Keys are being enumerated. Only the six listed keys
                    // survive.
                    foreach (string key in aggregateFile.ElectricUnits.Keys)
                    {
                        if (key == "ケーブルラック" || key == "ケーブルダクト" || key == "レースウェイ" ||
                            key == "バスダクト" || key == "ボックス" || key == "電気配線")
                        {
                            continue;
                        }
                        removeKeys.Add(key);
                    }

                    // 必要のない項目名を削除する
                    foreach (string key in removeKeys)
                    {
                        aggregateFile.ElectricUnits.Remove(key);
                    }

                    // 配線方式の単位の項目名を変更する
                    if (!aggregateFile.ElectricUnits.ContainsKey("ケーブル"))
                    {
                        // "ケーブル" is added with the fixed unit "長さ ( m )" only if missing.
                        aggregateFile.ElectricUnits.Add("ケーブル", "長さ ( m )");
                    }
                    // "電線管" is added with the default and then set to the carried-over name, so
                    // its final value is name. For example a file whose "薄鋼電線管" unit was "長さ ( mm
                    // )" ends with "電線管" set to "長さ ( mm )" and no "薄鋼電線管" key.
                    if (!aggregateFile.ElectricUnits.ContainsKey("電線管"))
                    {
                        aggregateFile.ElectricUnits.Add("電線管", "長さ ( m )");
                        aggregateFile.ElectricUnits["電線管"] = name;
                    }
                }
            }

            // 電気の集計分類を変換する
            ConvertElCablePipeSetting(aggregateFile, infos);

            // 配管の集計分類を変換する
            ConvertOutletAndSwitchSetting(aggregateFile, infos);

            // 配管の集計分類を変換する
            ConvertMachineFoundationSetting(aggregateFile, infos);
        }

        /// <summary>
        /// 2020年SP1版の拾い集計のファイルデータの変換を行う
        /// </summary>
        private void ConvertAggregateFiles2020SP1(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // Both flags are set true for the given file; Load makes the same two assignments
            // inline for files below 0x06000100.
            aggregateFile.IsEachPrimitiveSupport = true;
            aggregateFile.IsEachPrimitiveSupportSteel = true;
        }

        /// <summary>
        /// 2021年の拾い集計のファイルデータの変換を行う
        /// </summary>
        private void ConvertAggregateFiles2021(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // キー名の変更からする
            for (int index = 0; index < aggregateFile.Count; index++)
            {
                AggregateFileBunrui aggregateFileBunrui = aggregateFile[index];
                // Only bunrui titled "電気" are touched. When their top-level Data exists and
                // ContainsKey("WiringMaterial") is false, a new entry with Key "WiringMaterial"
                // and Name "材料" is passed to Add under "ItemCategory". A bunrui whose Data is null
                // is skipped.
                if (aggregateFileBunrui.Title == "電気")
                {
                    AggregateFileData itemCategory = aggregateFileBunrui.Data;
                    if (itemCategory != null && !itemCategory.ContainsKey("WiringMaterial"))
                    {
                        var newItemCategory = new AggregateFileData();
                        newItemCategory.Key = "WiringMaterial";
                        newItemCategory.Name = "材料";
                        itemCategory.Add("ItemCategory", newItemCategory);
                    }
                }
            }

            // 風量ダンパーのネックの拾集対象を追加する
            ConvertNeckSetting(aggregateFile, infos);

            // サイレンサーの拾集対象を追加する
            ConvertSilencerSetting(aggregateFile, infos);
        }

        /// <summary>
        /// 2022年の拾い集計のファイルデータの変換を行う
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        /// <param name="infos">拾い集計情報のコレクションです。</param>
        private void ConvertAggregateFiles2022(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // Sets the flag true for the given file; Load makes the same assignment inline for
            // files below 0x07010000.
            aggregateFile.IsLengthCenterElectric = true;
        }

        /// <summary>
        /// 2023年の拾い集計のファイルデータの変換を行う
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        /// <param name="infos">拾い集計情報のコレクションです。</param>
        private void ConvertAggregateFiles2023(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // 配管モジュールを継手の集計の対象に加える
            ConvertPipeModuleSetting(aggregateFile, infos);
        }

        /// <summary>
        /// 2024年の拾い集計のファイルデータの変換を行う
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        /// <param name="infos">拾い集計情報のコレクションです。</param>
        private void ConvertAggregateFiles2024(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // 冷媒用アルミ管のユニット名を変換する。
            string pipeUnitName = null;
            // Follows the same pattern as the copper pipe step: the unit under "冷媒用銅管" is copied
            // to "冷媒用アルミ管" only if the new key is missing. For a file old enough to run
            // ConvertAggregateFiles2016BETA1 first, the copper key may itself have just been
            // copied from "冷媒管".
            if (!aggregateFile.PipeUnits.ContainsKey("冷媒用アルミ管"))
            {
                if (aggregateFile.PipeUnits.TryGetValue("冷媒用銅管", out pipeUnitName))
                {
                    aggregateFile.PipeUnits["冷媒用アルミ管"] = pipeUnitName;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 2025年の拾い集計のファイルデータの変換を行う
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        /// <param name="infos">拾い集計情報のコレクションです。</param>
        private void ConvertAggregateFiles2025(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // 敷設長さの拾集対象を変更する
            ConvertVirtualWireSetting(aggregateFile, infos);
        }

        /// <summary>
        /// 2026年の拾い集計のファイルデータの変換を行う
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        /// <param name="infos">拾い集計情報のコレクションです。</param>
        private void ConvertAggregateFiles2026(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // ユーザー属性のキーを変換する
            ConvertCustomPropertySetting(aggregateFile, infos);
        }

        /// <summary>
        /// 冷媒管ラック・配管化粧カバーの拾い集計の設定のファイルデータの変換を行う
        /// </summary>
        private void ConvertRefrigerantPipeRackSetting(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // 配管と継手の分類を探す
            bool flagIsSetting = false;
            // Nothing is added unless a bunrui titled "配管" exists. A "継手" bunrui, if present,
            // decides the insertion point.
            bool flagIsPipeFitting = false;
            for (int index = 0; index < aggregateFile.Count; index++)
            {
                AggregateFileBunrui aggregateFileBunrui = aggregateFile[index];
                if (aggregateFileBunrui.Title == "配管")
                {
                    flagIsSetting = true;
                }
                if (aggregateFileBunrui.Title == "継手")
                {
                    flagIsPipeFitting = true;
                }
            }
            if (!flagIsSetting)
            {
                GC.KeepAlive(this);
                return;
            }

            // 新しく記述する分類を作成する
            string[] materials = { "RefrigerantPipeRack", "PipeCover" };
            string[] sortingKeys = { "Group2", "Group3", "MachineName", "ModelNumber" };
            // The new bunrui comes from the "Machine" bunrui in infos, with two groups and a
            // four-level sorting chain; if infos has no such bunrui nothing is added.
            AggregateFileBunrui newBunrui = CreateAggregateFileBunrui(infos, "Machine", materials, sortingKeys, "1,000 (四捨五入)");
            if (newBunrui == null)
            {
                GC.KeepAlive(this);
                return;
            }
            newBunrui.Title = "冷媒管ラック・配管化粧カバー";

            // 記述場所を決める
            string formerBunruiTitle;
            int offset;
            // Inserts after the first "継手" bunrui when there is one, otherwise after the first
            // "配管" bunrui.
            if (flagIsPipeFitting)
            {
                formerBunruiTitle = "継手";
            }
            else
            {
                formerBunruiTitle = "配管";
            }
            for (offset = 0; offset < aggregateFile.Count; offset++)
            {
                if (aggregateFile[offset].Title == formerBunruiTitle)
                {
                    break;
                }
            }
            // The search always finds the title, because its presence was checked above, so after
            // this step offset is between 1 and Count. For example titles [配管, 継手, 機器] give offset
            // 2, and the new bunrui lands between 継手 and 機器.
            offset++;

            // 配管・継手の分類の次に挿入する
            if (offset < aggregateFile.Count)
            {
                // Inside the list a clone is inserted; at the end the built object itself is
                // added.
                aggregateFile.Insert(offset, newBunrui.Clone());
            }
            else if (offset == aggregateFile.Count)
            {
                aggregateFile.Add(newBunrui);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 用途の拾い集計の設定のファイルデータの変換を行う
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        private void ConvertSetting_SystemPurpose_2017(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // Purpose is a Queue<string>. The Contains checks prevent duplicates and Enqueue
            // appends at the end, so a second run over the same file adds nothing new.
            for (int index = 0; index < aggregateFile.Count; index++)
            {
                AggregateFileBunrui aggregateFileBunrui = aggregateFile[index];

                // 空調配管|その他の配管を追加する
                if (aggregateFileBunrui.Purpose.Contains("その他の配管|その他の配管"))
                {
                    // When the generic "その他の配管|その他の配管" purpose is present, up to seven purposes
                    // for the split systems are added: two for air conditioning, one water supply
                    // and drainage return, two fire fighting, and two gas.
                    if (!aggregateFileBunrui.Purpose.Contains("空調配管|その他の配管(空調・往)"))
                    {
                        aggregateFileBunrui.Purpose.Enqueue("空調配管|その他の配管(空調・往)");
                    }
                    if (!aggregateFileBunrui.Purpose.Contains("空調配管|その他の配管(空調・還)"))
                    {
                        aggregateFileBunrui.Purpose.Enqueue("空調配管|その他の配管(空調・還)");
                    }

                    if (!aggregateFileBunrui.Purpose.Contains("その他の配管|その他の配管(給排水・還)"))
                    {
                        aggregateFileBunrui.Purpose.Enqueue("その他の配管|その他の配管(給排水・還)");
                    }

                    if (!aggregateFileBunrui.Purpose.Contains("消火配管|その他の配管(消火・往)"))
                    {
                        aggregateFileBunrui.Purpose.Enqueue("消火配管|その他の配管(消火・往)");
                    }
                    if (!aggregateFileBunrui.Purpose.Contains("消火配管|その他の配管(消火・還)"))
                    {
                        aggregateFileBunrui.Purpose.Enqueue("消火配管|その他の配管(消火・還)");
                    }

                    if (!aggregateFileBunrui.Purpose.Contains("ガス配管|その他の配管(ガス・往)"))
                    {
                        aggregateFileBunrui.Purpose.Enqueue("ガス配管|その他の配管(ガス・往)");
                    }
                    if (!aggregateFileBunrui.Purpose.Contains("ガス配管|その他の配管(ガス・還)"))
                    {
                        aggregateFileBunrui.Purpose.Enqueue("ガス配管|その他の配管(ガス・還)");
                    }
                }
                if (aggregateFileBunrui.Purpose.Contains("その他のダクト|その他のダクト"))
                {
                    // In the same way, the generic "その他のダクト|その他のダクト" purpose gains its "(還)"
                    // variant.
                    if (!aggregateFileBunrui.Purpose.Contains("その他のダクト|その他のダクト(還)"))
                    {
                        aggregateFileBunrui.Purpose.Enqueue("その他のダクト|その他のダクト(還)");
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 可とう電線管の項目変更をする
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        /// <param name="infos">拾い集計情報のコレクションです。</param>
        private void ConvertElFlexiblePipeSetting(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // 可とう電線管の拾い集計の設定の項目を探す
            AggregateInfosGroup elFlexibleGroup = infos["Electric", "ElFlexible"];
            // Returns without change when infos has no ElFlexible group.
            if (elFlexibleGroup == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // 電線管を持つ拾い集計の分類の設定の項目を探す
            for (int offset = 0; offset < aggregateFile.Count; offset++)
            {
                AggregateFileBunrui aggregateFileBunrui = aggregateFile[offset];
                // The group is added to every Electric bunrui that holds ElThin; bunrui with other
                // keys are left as they are.
                if (aggregateFileBunrui.Bunrui.Key == "Electric" && aggregateFileBunrui.Bunrui.get_Group("ElThin") != null)
                {
                    aggregateFileBunrui.Bunrui.AddGroup(elFlexibleGroup);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// トラップの項目変更をする
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        /// <param name="infos">拾い集計情報のコレクションです。</param>
        private void ConvertPipeTrapSetting(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // トラップの拾い集計の設定の項目を探す
            AggregateInfosGroup pipeTrapGroup = infos["Machine", "PipeTrap"];
            // With no PipeTrap group in infos there is nothing to add. Otherwise the group is
            // passed to AggregateFile.AddGroup together with the keys "Machine" and "DrainParts".
            if (pipeTrapGroup == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // 排水部材を持つ拾い集計の分類の設定の項目を探す
            aggregateFile.AddGroup("Machine", "DrainParts", pipeTrapGroup);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// スピーカーの項目変更をする
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        /// <param name="infos">拾い集計情報のコレクションです。</param>
        private void ConvertSpeakerSetting(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // スピーカーの拾い集計の設定の項目を探す
            AggregateInfosGroup speakerGroup = infos["Machine", "Speaker"];
            // With no Speaker group in infos nothing changes. Otherwise the group is passed to
            // AggregateFile.AddGroup with the keys "Machine" and "ElectricalAppliances".
            if (speakerGroup == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // 器具・機器を持つ拾い集計の分類の設定の項目を探す
            aggregateFile.AddGroup("Machine", "ElectricalAppliances", speakerGroup);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 電線管の拾い集計の項目変更をする
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        /// <param name="infos">拾い集計情報のコレクションです。</param>
        private void ConvertElPipeSetting(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // 古い電線管の項目を探す
            string[] elPipeKeys = { "ElPipe1", "ElPipe2", "ElPipe3", "ElPipe4", "ElPipe5", "ElPipe6", "ElPipe7", "ElPipe8",
                                    "ElPipe9", "ElPipe10", "ElPipe11", "ElPipe12", "ElPipe13" };
            List<AggregateInfosGroup> infosGroups = new List<AggregateInfosGroup>();
            // Only the ElPipe1 to ElPipe13 groups that infos actually has are collected, in
            // numeric order; missing ones are skipped.
            for (int elPipeIndex = 0; elPipeIndex < elPipeKeys.Length; elPipeIndex++)
            {
                string key = elPipeKeys[elPipeIndex];
                AggregateInfosGroup infosGroup = infos["Electric", key];
                if (infosGroup != null)
                {
                    infosGroups.Add(infosGroup);
                }
            }
            // If infos has none of them the file is left unchanged.
            if (infosGroups.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // 電線管を持つ拾い集計の分類の設定の項目を探す
            for (int offset = 0; offset < aggregateFile.Count; offset++)
            {
                AggregateFileBunrui aggregateFileBunrui = aggregateFile[offset];
                // Every collected group is added to each Electric bunrui that holds ElFlexible.
                if (aggregateFileBunrui.Bunrui.Key == "Electric" && aggregateFileBunrui.Bunrui.get_Group("ElFlexible") != null)
                {
                    foreach (AggregateInfosGroup infosGroup in infosGroups)
                    {
                        aggregateFileBunrui.Bunrui.AddGroup(infosGroup);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ダンボールダクトの項目変更をする
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        /// <param name="infos">拾い集計情報のコレクションです。</param>
        private void ConvertCardboardDuctSetting(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // ダンボールダクトの項目を探す
            AggregateInfosGroup cardboardDuct = infos["PipeOrDuct", "CardboardDuct"];
            AggregateInfosGroup cardboardDuctJoint = infos["PipeOrDuct", "CardboardDuctJoint"];
            // Both groups must exist in infos; if either is missing neither is added. Otherwise
            // the duct group goes with "Duct" and the joint group with "SpiralDuctJoint" through
            // AggregateFile.AddGroup.
            if (cardboardDuct == null || cardboardDuctJoint == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // ダクトとスパイラルダクト継手の項目に追加する
            aggregateFile.AddGroup("PipeOrDuct", "Duct", cardboardDuct);
            aggregateFile.AddGroup("PipeOrDuct", "SpiralDuctJoint", cardboardDuctJoint);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 電線管ケーブル・スラブ配管の集計変更をする
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        /// <param name="infos">拾い集計情報のコレクションです。</param>
        private void ConvertElCablePipeSetting(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // 古い電線管の項目を探す
            string[] elPipeKeys = { "ElThin",
                                    "ElThick",
                                    "ElFlexible",
                                    "ElPipe1",
                                    "ElPipe2",
                                    "ElPipe3",
                                    "ElPipe4",
                                    "ElPipe5",
                                    "ElPipe6",
                                    "ElPipe7",
                                    "ElPipe8",
                                    "ElPipe9",
                                    "ElPipe10",
                                    "ElPipe11",
                                    "ElPipe12",
                                    "ElPipe13" };

            // 古い電線管の項目を電線管にまとめる
            for (int offset = 0; offset < aggregateFile.Count; offset++)
            {
                AggregateFileBunrui aggregateFileBunrui = aggregateFile[offset];

                // In each Electric bunrui, every group among the sixteen listed keys is removed.
                // The single ElPipe group from infos is added in their place only when at least
                // one was removed. For example a bunrui holding ElThin and ElPipe3 ends with
                // ElPipe instead of both.
                if (aggregateFileBunrui.Bunrui.Key == "Electric")
                {
                    bool flagIsSetting = false;
                    for (int elPipeIndex = 0; elPipeIndex < elPipeKeys.Length; elPipeIndex++)
                    {
                        // get_Group is asked once per key, so at most one group per key is
                        // removed.
                        AggregateInfosGroup infosGroup = aggregateFileBunrui.Bunrui.get_Group(elPipeKeys[elPipeIndex]);
                        if (infosGroup != null)
                        {
                            aggregateFileBunrui.Bunrui.RemoveGroup(infosGroup);
                            flagIsSetting = true;
                        }
                    }
                    if (flagIsSetting)
                    {
                        // If infos has no ElPipe group, the old groups are still removed and
                        // nothing replaces them.
                        AggregateInfosGroup elPipe = infos["Electric", "ElPipe"];
                        if (elPipe != null)
                        {
                            aggregateFileBunrui.Bunrui.AddGroup(elPipe);
                        }
                    }
                }
            }

            // ケーブルの項目を探す
            for (int offset = 0; offset < aggregateFile.Count; offset++)
            {
                AggregateFileBunrui aggregateFileBunrui = aggregateFile[offset];

                // This second pass adds ElCablePipe to Electric bunrui that hold ElBusduct. It
                // runs after the first pass, so it sees the regrouped bunrui.
                if (aggregateFileBunrui.Bunrui.Key == "Electric" && aggregateFileBunrui.Bunrui.get_Group("ElBusduct") != null)
                {
                    AggregateInfosGroup elCablePipe = infos["Electric", "ElCablePipe"];
                    if (elCablePipe != null)
                    {
                        aggregateFileBunrui.Bunrui.AddGroup(elCablePipe);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンセントとスイッチの集計変更をする
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        /// <param name="infos">拾い集計情報のコレクションです。</param>
        private void ConvertOutletAndSwitchSetting(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // コンセントの項目を探し、器具・機器の一項目に加える
            AggregateInfosGroup outlet = infos["Machine", "Outlet"];
            // Outlet and Switch are added independently, so either may be missing from infos
            // without affecting the other; both go to AggregateFile.AddGroup with "Machine" and
            // "ElectricalAppliances".
            if (outlet != null)
            {
                aggregateFile.AddGroup("Machine", "ElectricalAppliances", outlet);
            }

            // スイッチの項目を探し、器具・機器の一項目に加える
            AggregateInfosGroup switchInfosGroup = infos["Machine", "Switch"];
            if (switchInfosGroup != null)
            {
                aggregateFile.AddGroup("Machine", "ElectricalAppliances", switchInfosGroup);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 機械の集計変更をする
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        /// <param name="infos">拾い集計情報のコレクションです。</param>
        private void ConvertMachineFoundationSetting(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // 機械の基礎の項目を探し、架台の一項目に加える
            AggregateInfosGroup machineFoundation = infos["Machine", "MachineFoundation"];
            // Adds MachineFoundation through AggregateFile.AddGroup with the keys "Machine" and
            // "Mount", only when infos has it.
            if (machineFoundation != null)
            {
                aggregateFile.AddGroup("Machine", "Mount", machineFoundation);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ダンパーネックの集計変更をする
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        /// <param name="infos">拾い集計情報のコレクションです。</param>
        private void ConvertNeckSetting(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // ダンパーネックの項目を探す
            AggregateInfosGroup neckInfosGroup = infos["PipeOrDuct", "Neck"];
            if (neckInfosGroup == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // 吹き出し口を持つ分類に追加する
            for (int offset = 0; offset < aggregateFile.Count; offset++)
            {
                AggregateFileBunrui aggregateFileBunrui = aggregateFile[offset];

                // Neck is added to each PipeOrDuct bunrui that holds a Diffuser group.
                if (aggregateFileBunrui.Bunrui.Key == "PipeOrDuct" && aggregateFileBunrui.Bunrui.get_Group("Diffuser") != null)
                {
                    aggregateFileBunrui.Bunrui.AddGroup(neckInfosGroup);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// サイレンサーの集計変更をする
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        /// <param name="infos">拾い集計情報のコレクションです。</param>
        private void ConvertSilencerSetting(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // サイレンサーの項目を探し、消音エルボの一項目に加える
            AggregateInfosGroup silencer = infos["PipeOrDuct", "Silencer"];
            // Added through AggregateFile.AddGroup with "PipeOrDuct" and "SilentElbow" only when
            // infos has a Silencer group.
            if (silencer != null)
            {
                aggregateFile.AddGroup("PipeOrDuct", "SilentElbow", silencer);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管モジュールの集計変更をする
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        /// <param name="infos">拾い集計情報のコレクションです。</param>
        private void ConvertPipeModuleSetting(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // 配管モジュールの項目を探す
            AggregateInfosGroup pipeModule = infos["PipeOrDuct", "PipeModule"];
            // Added through AggregateFile.AddGroup with "PipeOrDuct" and "Joint" only when infos
            // has a PipeModule group.
            if (pipeModule != null)
            {
                aggregateFile.AddGroup("PipeOrDuct", "Joint", pipeModule);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 敷設長さの集計変更をする
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        /// <param name="infos">拾い集計情報のコレクションです。</param>
        private void ConvertVirtualWireSetting(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // 仮想本線の項目を探し、電気配線の一項目に加える
            AggregateInfosGroup virtualMainLine = infos["Electric", "VirtualMainLine"];
            // VirtualMainLine and VirtualWire are each added with "Electric" and "ElWire" when
            // present in infos; one missing does not stop the other.
            if (virtualMainLine != null)
            {
                aggregateFile.AddGroup("Electric", "ElWire", virtualMainLine);
            }

            // 仮想配線の項目を探し、電気配線の一項目に加える
            AggregateInfosGroup virtualWire = infos["Electric", "VirtualWire"];
            if (virtualWire != null)
            {
                aggregateFile.AddGroup("Electric", "ElWire", virtualWire);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 各物件や図枠にユーザー属性を追加した変更をする
        /// </summary>
        /// <param name="aggregateFile">変換する拾い集計のファイルです。</param>
        /// <param name="infos">拾い集計情報のコレクションです。</param>
        private void ConvertCustomPropertySetting(AggregateFile aggregateFile, AggregateInfos infos)
        {
            // Starts from each bunrui's top-level Data; ConvertCustomPropertySettingKey then walks
            // its children recursively.
            for (int index = 0; index < aggregateFile.Count; index++)
            {
                ConvertCustomPropertySettingKey(aggregateFile[index].Data);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 各物件や図枠にユーザー属性を追加した変更をする
        /// </summary>
        /// <param name="data">変換する拾い集計の記述です。</param>
        private void ConvertCustomPropertySettingKey(AggregateFileData data)
        {
            const string oldKey = "CustomProperty.";
            // Only keys starting with "CustomProperty." are rewritten; a null key is skipped, but
            // its children are still visited.
            if (data.Key != null && data.Key.StartsWith(oldKey))
            {
                const string newKey = "CustomProperty_";
                const string unCategorizedKey = "UnCategorizedKey";
                const string continuationSymbol = "__";
                int newIndex = data.Key.Length - oldKey.Length;
                // The old prefix is replaced by "CustomProperty_UnCategorizedKey__" and the rest
                // of the key is kept, because Substring starts right after the prefix and takes
                // all remaining characters. For example "CustomProperty.Abc" becomes
                // "CustomProperty_UnCategorizedKey__Abc".
                data.Key = newKey + unCategorizedKey + continuationSymbol + data.Key.Substring(oldKey.Length, newIndex);

                const string subName = "未設定";
                const string bracketOpeningSymbol = "[";
                const string bracketClosingSymbol = "])";
                int newNameIndex = data.Name.Length - 1;
                // The last character of Name is dropped and "[未設定])" is appended, so a name "P(Q)"
                // becomes "P(Q[未設定])". Name must be non-empty for Remove to succeed.
                data.Name = data.Name.Remove(newNameIndex) + bracketOpeningSymbol + subName + bracketClosingSymbol;
            }
            // Children are converted depth-first whether or not this entry's key changed, so
            // matching keys anywhere in the tree are updated.
            foreach (AggregateFileData childData in data)
            {
                ConvertCustomPropertySettingKey(childData);
            }

            GC.KeepAlive(this);
        }
    }
}
