/*
 * Stores pipe insert-length settings per joint path in two dictionaries plus a flag, and
 * separately stores cut lengths per nominal size. PipeInsertLengthSettings keeps a main joint map
 * and a second map. Get, set and clear calls that take a length type use the second map when
 * OtherMachine is on and the type passes IsFlare. The main map also carries "Contains"+language
 * marker entries that the indexer reads and writes as language flags. A whole settings object
 * moves through XML (Load/Save) or a versioned binary stream (Read/Write), and can be compared,
 * cloned, merged per language (Copy) or re-keyed by path conversion tables (Convert,
 * LooseFlangeConvert). CutLengthPipeSettings is an independent size-to-length table with its own
 * binary read, write and clone.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.IO;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// 配管挿入長さ設定クラス
    /// </summary>
	public class PipeInsertLengthSettings
	{
        public const int Version = 3;

        /// <summary>
        /// When true, length types that pass IsFlare are looked up, set and cleared in joints2
        /// instead of joints by the lengthType-routed methods. It is persisted as the OtherMachine
        /// XML element and as the trailing bool of the binary layout.
        /// </summary>
        private bool otherMachine;          // フレア・溶接フランジを別機械で管理する
        /// <summary>
        /// Keyed by joint path. Besides real joints it holds marker entries named "Contains" plus a
        /// language name, whose values are empty settings objects. Copy and IsAllDrawingUpdate pick
        /// these out by the "Contains" prefix or exact key, while Save, Write, Clone and the two
        /// conversions carry them like any other key.
        /// </summary>
        private Dictionary<string, PipeInsertLengthJointSettings> joints;
        /// <summary>
        /// Second joint map. The lengthType-routed methods use it only when OtherMachine is set and
        /// the type is a flare; the isFlare2 overloads use it when the caller passes true. The
        /// indexer's language markers are kept in joints, not here.
        /// </summary>
        private Dictionary<string, PipeInsertLengthJointSettings> joints2;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PipeInsertLengthSettings()
        {
            // Both maps start empty and otherMachine starts false, so until the flag is turned on
            // the lengthType-routed calls all use joints.
            joints = new Dictionary<string, PipeInsertLengthJointSettings>();
            joints2 = new Dictionary<string, PipeInsertLengthJointSettings>();
        }

        /// <summary>
        /// 別機械フラグ
        /// </summary>
        public bool OtherMachine
        {
            // MarshalAs U1 marshals the bool as a single byte for native callers; the same
            // attribute appears on the other bool members.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return otherMachine; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { otherMachine = value; }
        }

        /// <summary>
        /// 言語フラグ
        /// </summary>
        /// <param name="language">言語</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.IndexerName("LanguageFlag")]
        public bool this[SpotPartsTreeLanguage language]
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // For example, language JP gives the key "ContainsJP". The flag is true exactly
                // when that marker entry exists in joints.
                string name = "Contains" + language.ToString();
                return joints.ContainsKey(name);
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                string name = "Contains" + language.ToString();

                // Setting true replaces any existing marker with a fresh empty settings object.
                // Setting false removes it, and removing an absent key does nothing.
                if (value)
                    joints[name] = new PipeInsertLengthJointSettings();
                else
                    joints.Remove(name);
            }
        }


        /// <summary>
        /// XML設定ファイル読込
        /// </summary>
        /// <param name="filename">XMLファイルパス</param>
        /// <returns>true:正常 false:異常</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Load(string filename)
        {
            XmlElement child;
            // The only false results come from a null document here or a missing root element
            // below; exceptions from the helper are not caught.
            XmlDocument document = Xml.OpenXmlDocument(filename);

            if (document == null)
                return false;

            var root = document.DocumentElement;
            if (root == null)
                return false;

            // Entries from the file are merged into the current maps without clearing them first.
            // Joints absent from the file keep their present values, and a repeated Name
            // overwrites the earlier one.
            foreach (var iChildren in root.ChildNodes)
            {
                // Non-element nodes such as comments or whitespace text make the as-cast return
                // null and are skipped.
                child = iChildren as XmlElement;
                if (child == null)
                    continue;
                if (child.Name == "Joint")
                {
                    PipeInsertLengthJointSettings joint = new PipeInsertLengthJointSettings(child);
                    joints[child.GetAttribute("Name")] = joint;
                }
                else if (child.Name == "Joint2")
                {
                    PipeInsertLengthJointSettings joint = new PipeInsertLengthJointSettings(child);
                    joints2[child.GetAttribute("Name")] = joint;
                }
                else if (child.Name == "OtherMachine")
                {
                    // The text is parsed by StringConvert.ToBoolean, and Save writes it with
                    // bool.ToString, which gives "True" or "False".
                    otherMachine = StringConvert.ToBoolean(child.InnerText);
                }
            }
            return true;
        }

        /// <summary>
        /// XML設定ファイル保存
        /// </summary>
        /// <param name="filename">XMLファイルパス</param>
        /// <returns>true:正常 false:異常</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Save(string filename)
        {
            XmlElement child;
            // Save relies on the created document already having a root element; otherwise it
            // returns false and no file is written.
            XmlDocument document = Xml.CreateXmlDocument();

            if (document == null)
                return false;

            var root = document.DocumentElement;
            if (root == null)
                return false;

            // 出力処理
            foreach (string key in joints.Keys)
            {
                child = document.CreateElement("Joint", root.NamespaceURI);

                if (child != null)
                {
                    root.AppendChild(child);
                    child.SetAttribute("Name", key);
                    joints[key].Save(document, child);
                }
            }
            foreach (string key in joints2.Keys)
            {
                child = document.CreateElement("Joint2", root.NamespaceURI);

                if (child != null)
                {
                    root.AppendChild(child);
                    child.SetAttribute("Name", key);
                    joints2[key].Save(document, child);
                }
            }
            // OtherMachine is written after all joints, but Load accepts the elements in any
            // order.
            child = document.CreateElement("OtherMachine", root.NamespaceURI);
            if (child != null)
            {
                root.AppendChild(child);
                child.InnerText = otherMachine.ToString();
            }

            // Exceptions from XmlDocument.Save are not caught, so a failed write throws instead of
            // returning false.
            document.Save(filename);
            return true;
        }

        /// <summary>
        /// 設定情報を読み込む
        /// </summary>
        /// <param name="stream">ストリーム</param>
        public void Read(Stream stream)
        {
            // The reader is not disposed, so the caller's stream stays open; disposing a
            // BinaryReader would close it.
            var reader = new BinaryReader(stream);


            int count;

            // -3: CN-EN情報をセットで読み込む
            int version = reader.ReadInt32();
            // The header picks the layout. A nonnegative value is itself the joints count, with no
            // joints2 or flag after it. A negative value is followed by its own count, and at -2
            // or lower joints2 and the flag follow too. For example, header 2 reads two joints
            // entries and stops, while header -3 reads joints, joints2 and the flag.
            if (version >= 0)
            {
                count = version;
                for (int iJoint = 0; iJoint < count; iJoint++)
                {
                    // Each entry is a length-prefixed string key followed by the joint's own
                    // payload. Entries are merged, so a key already present is replaced and others
                    // are kept.
                    string key = reader.ReadString();
                    var joint = new PipeInsertLengthJointSettings();

                    joint.Read(reader);
                    joints[key] = joint;
                }
            }
            else
            {
                // With header -1 reading stops after these entries, leaving joints2 and
                // OtherMachine unchanged.
                count = reader.ReadInt32();
                for (int iJoint = 0; iJoint < count; iJoint++)
                {
                    string key = reader.ReadString();
                    var joint = new PipeInsertLengthJointSettings();

                    joint.Read(reader);
                    joints[key] = joint;
                }

                // 2020年度より
                if (version <= -2)
                {
                    // Each joints2 entry uses the same key-then-payload form as joints, and the
                    // flag follows last, matching the order Write uses.
                    count = reader.ReadInt32();
                    for (int iJoint = 0; iJoint < count; iJoint++)
                    {
                        string key = reader.ReadString();
                        var joint = new PipeInsertLengthJointSettings();

                        joint.Read(reader);
                        joints2[key] = joint;
                    }
                    var machine = reader.ReadBoolean();
                    otherMachine = machine;
                }
            }

            //
            // ルーズフランジ
            //
            if (-version < 3)
            {
                // The test -version < 3 holds for every header above -3, that is -2, -1 and all
                // nonnegative values. Those streams get alias keys added by LooseFlangeConvert.
                // For example, header -2 gives 2 < 3 and converts, while header -3 gives 3 and
                // skips.
                var partsId = PartsSubSetCreateItem.GetLooseFlangePartsID2020SP1(false);
                LooseFlangeConvert(partsId);
            }
        }

        /// <summary>
        /// 設定情報を保存する
        /// </summary>
        /// <param name="stream">ストリーム</param>
        public void Write(Stream stream)
        {
            // The writer is not disposed, so the stream stays open; the Flush at the end pushes
            // out any buffered bytes.
            var writer = new BinaryWriter(stream);

            // This writes the -3 layout, which Read parses in full and for which it skips
            // loose-flange conversion.
            writer.Write(-3);  // CN-EN情報をセットで保存する

            // 2019年度まで
            int count = joints.Count;

            // The count includes the "Contains" marker entries, which are written like real
            // joints.
            writer.Write(count);
            foreach (string key in joints.Keys)
            {
                writer.Write(key);
                joints[key].Write(writer);
            }

            // 2020年度より
            count = joints2.Count;
            writer.Write(count);
            foreach (string key in joints2.Keys)
            {
                writer.Write(key);
                joints2[key].Write(writer);
            }
            // The flag is the last value, read back only for headers of -2 or lower.
            writer.Write(otherMachine);
            writer.Flush();
        }

        /// <summary>
        /// 情報を削除する
        /// </summary>
        public void Clear()
        {
            // Because the language markers live in joints, clearing also resets every language
            // flag.
            joints.Clear();
            joints2.Clear();
            otherMachine = false;
        }

        /// <summary>
        /// 挿入長情報を取得する
        /// </summary>
        /// <param name="jointPath">管継手パス</param>
        /// <param name="pipePath">管パス</param>
        /// <param name="lengthType">挿入長種類</param>
        /// <param name="size">呼び径</param>
        /// <param name="insertLength">挿入長[mm]</param>
        /// <returns>true:取得に成功, false:取得に失敗（情報がないなど）</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetInsertLength(string jointPath, string pipePath, string lengthType, double size, ref double insertLength)
        {
            //2020年度対応
            if (!string.IsNullOrEmpty(lengthType) && IsFlare(lengthType) && OtherMachine)
            {
                //フレア又は、溶接ネックフランジ
                if (!string.IsNullOrEmpty(jointPath) && joints2.ContainsKey(jointPath))
                {
                    // For a flare type with OtherMachine on, only joints2 is consulted. There is
                    // no fallback to joints when the joint is missing there.
                    return joints2[jointPath].GetInsertLength(pipePath, lengthType, size, ref insertLength);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(jointPath) && joints.ContainsKey(jointPath))
                {
                    // Every other case, including an empty or null lengthType or OtherMachine off,
                    // uses joints.
                    return joints[jointPath].GetInsertLength(pipePath, lengthType, size, ref insertLength);
                }
            }

            // Reached for an empty or unknown jointPath; insertLength keeps the value the caller
            // passed in.
            return false;
        }
        /// <summary>
        /// 挿入長情報を設定する
        /// </summary>
        /// <param name="jointPath">管継手パス</param>
        /// <param name="pipePath">管パス</param>
        /// <param name="lengthType">挿入長種類</param>
        /// <param name="size">呼び径</param>
        /// <param name="insertLength">挿入長[mm]</param>
        public void SetInsertLength(string jointPath, string pipePath, string lengthType, double size, double insertLength)
        {
            //2020年度対応
            if (!string.IsNullOrEmpty(lengthType) && IsFlare(lengthType) && OtherMachine)
            {
                //フレア又は、溶接ネックフランジ
                if (!string.IsNullOrEmpty(jointPath) && !joints2.ContainsKey(jointPath))
                {
                    // Creates the joint entry on first use.
                    joints2[jointPath] = new PipeInsertLengthJointSettings();
                }
                // For a null or empty jointPath the check above creates nothing, so this lookup
                // throws unless that key already exists; a null key always throws.
                joints2[jointPath].SetInsertLength(pipePath, lengthType, size, insertLength);
            }
            else
            {
                if (!string.IsNullOrEmpty(jointPath) && !joints.ContainsKey(jointPath))
                {
                    joints[jointPath] = new PipeInsertLengthJointSettings();
                }
                // The same creation rule as the flare branch applies to joints.
                joints[jointPath].SetInsertLength(pipePath, lengthType, size, insertLength);
            }
        }
        /// <summary>
        /// 管継手の既定値挿入長情報を設定する
        /// </summary>
        /// <param name="jointPath">管継手パス</param>
        /// <param name="insertLength">挿入長[mm]</param>
        public void SetDefaultInsertLength(string jointPath, string lengthType, double size, double insertLength)
        {
            //2020年度対応
            if (!string.IsNullOrEmpty(lengthType) && IsFlare(lengthType) && OtherMachine)
            {
                //フレア又は、溶接ネックフランジ
                if (!string.IsNullOrEmpty(jointPath) && !joints2.ContainsKey(jointPath))
                {
                    joints2[jointPath] = new PipeInsertLengthJointSettings();
                }
                // The same null or empty jointPath behaviour as in SetInsertLength applies here.
                joints2[jointPath].SetDefaultInsertLength(lengthType, size, insertLength);
            }
            else
            {
                if (!string.IsNullOrEmpty(jointPath) && !joints.ContainsKey(jointPath))
                {
                    joints[jointPath] = new PipeInsertLengthJointSettings();
                }
                // The same creation rule as the flare branch applies to joints.
                joints[jointPath].SetDefaultInsertLength(lengthType, size, insertLength);
            }
        }
        /// <summary>
        /// 挿入長情報を削除する
        /// </summary>
        /// <param name="jointPath">管継手パス</param>
        /// <param name="pipePath">管パス</param>
        /// <param name="size">呼び径</param>
        public void ClearInsertLength(string jointPath, string pipePath, double size, [MarshalAs(UnmanagedType.U1)] bool isFlare2)
        {
            // The caller chooses the map with isFlare2, independent of OtherMachine and any length
            // type. A null jointPath throws in ContainsKey, and an unknown one changes nothing.
            if (isFlare2)
            {
                //
                //2020年度対応 - フレアと溶接ネックフランジを別管理
                //
                if (joints2.ContainsKey(jointPath))
                {
                    joints2[jointPath].ClearInsertLength(pipePath, size);
                }
            }
            else
            {
                if (joints.ContainsKey(jointPath))
                {
                    joints[jointPath].ClearInsertLength(pipePath, size);
                }
            }
        }
        /// <summary>
        /// This overload routes like GetInsertLength, then calls the joint's three-argument clear,
        /// which also takes lengthType.
        /// </summary>
        public void ClearInsertLength(string jointPath, string pipePath, string lengthType, double size)
        {
            //2020年度対応
            if (!string.IsNullOrEmpty(lengthType) && IsFlare(lengthType) && OtherMachine)
            {
                //フレア又は、溶接ネックフランジ
                if (joints2.ContainsKey(jointPath))
                {
                    joints2[jointPath].ClearInsertLength(pipePath, lengthType, size);
                }
            }
            else
            {
                if (joints.ContainsKey(jointPath))
                {
                    joints[jointPath].ClearInsertLength(pipePath, lengthType, size);
                }
            }
        }

        /// <summary>
        /// 管継手の既定値挿入長情報を削除する
        /// </summary>
        /// <param name="jointPath">管継手パス</param>
        /// <param name="size">呼び径</param>
        public void ClearDefaultInsertLength(string jointPath, double size, [MarshalAs(UnmanagedType.U1)] bool isFlare2)
        {
            // As in the isFlare2 overload of ClearInsertLength, the flag alone picks the map, and
            // an unknown jointPath changes nothing.
            if (isFlare2)
            {
                //
                //2020年度対応 - フレアと溶接ネックフランジを別管理
                //
                if (joints2.ContainsKey(jointPath))
                {
                    joints2[jointPath].ClearDefaultInsertLength(size);
                }
            }
            else
            {
                if (joints.ContainsKey(jointPath))
                {
                    joints[jointPath].ClearDefaultInsertLength(size);
                }
            }
        }
        /// <summary>
        /// This overload routes by lengthType and OtherMachine like GetInsertLength.
        /// </summary>
        public void ClearDefaultInsertLength(string jointPath, string lengthType, double size)
        {
            //2020年度対応
            if (!string.IsNullOrEmpty(lengthType) && IsFlare(lengthType) && OtherMachine)
            {
                //フレア又は、溶接ネックフランジ
                if (joints2.ContainsKey(jointPath))
                {
                    joints2[jointPath].ClearDefaultInsertLength(lengthType, size);
                }
            }
            else
            {
                if (joints.ContainsKey(jointPath))
                {
                    joints[jointPath].ClearDefaultInsertLength(lengthType, size);
                }
            }
        }

        /// <summary>
        /// 継手情報を取得する
        /// </summary>
        /// <param name="jointPath">管継手パス</param>
        /// <returns></returns>
        public PipeInsertLengthJointSettings GetJoint(string jointPath)
        {
            // There is no prefix filter here, so a key such as "ContainsJP" returns the marker's
            // empty settings object.
            if ( !string.IsNullOrEmpty(jointPath) && joints.ContainsKey(jointPath) )
                return joints[jointPath];
            else
                return null;
        }

        /// <summary>
        /// 継手情報を取得する
        /// </summary>
        /// <param name="jointPath">管継手パス</param>
        /// <returns></returns>
        public PipeInsertLengthJointSettings GetJoint2(string jointPath)
        {
            // Returns null rather than throwing for an empty or unknown path.
            if (!string.IsNullOrEmpty(jointPath) && joints2.ContainsKey(jointPath))
                return joints2[jointPath];
            else
                return null;
        }
        /// <summary>
        /// 管情報を取得する
        /// </summary>
        /// <param name="jointPath">管継手パス</param>
        /// <param name="pipePath">管パス</param>
        /// <returns></returns>
        public PipeInsertLengthPipeSettings GetPipe(string jointPath, string pipePath)
        {
            if ( !string.IsNullOrEmpty(jointPath) && joints.ContainsKey(jointPath) )
            {
                var joint = joints[jointPath];
                // What joint[pipePath] yields for an unknown pipe is decided by the joint's own
                // indexer.
                if ( joint == null )
                    return null;
                return joint[pipePath];
            }
            else
                return null;
        }
        /// <summary>
        /// 管情報を取得する（新バージョン）
        /// </summary>
        /// <param name="jointPath">管継手パス</param>
        /// <param name="pipePath">管パス</param>
        /// <returns></returns>
        public PipeInsertLengthPipeSettings GetPipe2(string jointPath, string pipePath)
        {
            if (!string.IsNullOrEmpty(jointPath) && joints2.ContainsKey(jointPath))
            {
                var joint = joints2[jointPath];
                if (joint == null)
                    return null;
                return joint[pipePath];
            }
            else
                return null;
        }

        /// <summary>
        /// 複製を作成する
        /// </summary>
        /// <returns>作成した複製</returns>
        public PipeInsertLengthSettings Clone()
        {
            PipeInsertLengthSettings clone = new PipeInsertLengthSettings();

            foreach (string key in joints.Keys)
            {
                // Each value is replaced by its own Clone() result, so the copy gets new maps and
                // new joint objects. Marker entries are cloned along with real joints.
                clone.joints[key] = joints[key].Clone();
            }
            foreach (string key in joints2.Keys)
            {
                clone.joints2[key] = joints2[key].Clone();
            }
            clone.otherMachine = otherMachine;

            return clone;
        }

        /// <summary>
        /// 複製（対象言語のみ）
        /// </summary>
        /// <param name="source">複製元</param>
	    public void Copy(PipeInsertLengthSettings source, [MarshalAs(UnmanagedType.U1)] bool allCopy)
	    {
		    // The source's language flags come from its marker entries.
		    var jpCopy = source[SpotPartsTreeLanguage.JP];
		    var cnCopy = source[SpotPartsTreeLanguage.CN];
		    var enCopy = source[SpotPartsTreeLanguage.EN];

		    // When all three flags are set, both maps are emptied. The loops below then take every
		    // source marker and every joint whose PartsID language is JP, CN or EN; keys of any
		    // other language are not copied, since IsCopyLanguage returns false for them.
		    if ((jpCopy) && (cnCopy) && (enCopy))
		    {
			    // 現在の設定を単純クリアする
			    joints.Clear();
			    joints2.Clear();
		    }
            else
            {
                // With no markers, languages are inferred from the parts language of the source's
                // keys. joints2 is scanned only while some language is still unset, and if none is
                // found JP is assumed. For example, a source holding only CN joints sets cnCopy
                // alone.
                if (!jpCopy && !cnCopy && !enCopy)
                {
                    // 言語情報がないので、コンテンツから見つける
                    foreach (string key in source.joints.Keys)
                    {
                        SetLanguageFlag(new PartsID(key).GetPartsLanguage(), ref jpCopy, ref cnCopy, ref enCopy);
                    }
                    if (!(jpCopy && cnCopy && enCopy))
                    {
                        foreach (string key in source.joints2.Keys)
                        {
                            SetLanguageFlag(new PartsID(key).GetPartsLanguage(), ref jpCopy, ref cnCopy, ref enCopy);
                        }
                    }
                    if (!jpCopy && !cnCopy && !enCopy)
                        jpCopy = true;
                }

                // 複製対象言語の現在の設定を削除する
                var removeKeys = new List<string>();
                // Keys are collected first because removing from a Dictionary while enumerating
                // its Keys throws. This drops all of this object's markers and every joint in a
                // selected language, and keeps joints in other languages.
                foreach (string key in joints.Keys)
                {
                    if (key.StartsWith("Contains") || IsCopyLanguage(new PartsID(key).GetPartsLanguage(), jpCopy, cnCopy, enCopy))
                        removeKeys.Add(key);
                }
                foreach (string key in removeKeys)
                {
                    joints.Remove(key);
                }

                var removeKeys2 = new List<string>();
                foreach (string key in joints2.Keys)
                {
                    // joints2 is filtered by language only, since the markers are looked for in
                    // joints.
                    if (IsCopyLanguage(new PartsID(key).GetPartsLanguage(), jpCopy, cnCopy, enCopy))
                        removeKeys2.Add(key);
                }
                foreach (string key in removeKeys2)
                {
                    joints2.Remove(key);
                }
            }

            // Source markers and selected-language joints are copied by reference, so afterwards
            // this object and source share those joint objects, and edits through one show in the
            // other. For example, with a source holding only the ContainsCN marker, this object
            // ends with that single marker, its own JP and EN joints kept, and its CN joints
            // replaced by the source's.
            foreach (string key in source.joints.Keys)
            {
                if (!key.StartsWith("Contains") && !IsCopyLanguage(new PartsID(key).GetPartsLanguage(), jpCopy, cnCopy, enCopy))
                    continue;
                joints[key] = source.joints[key];
            }
            foreach (string key in source.joints2.Keys)
            {
                if (IsCopyLanguage(new PartsID(key).GetPartsLanguage(), jpCopy, cnCopy, enCopy))
                    joints2[key] = source.joints2[key];
            }
            // OtherMachine is taken from the source even when only some languages are copied.
            otherMachine = source.otherMachine;
	    }
        /// <summary>
        /// 複製
        /// </summary>
        /// <param name="source">複製元</param>
	    public void Copy(PipeInsertLengthSettings source)
	    {
            // Forwards to the two-argument overload with allCopy true.
            Copy(source, allCopy: true);
	    }

        /// <summary>
        /// 言語フラグを立てる
        /// </summary>
        private static void SetLanguageFlag(SpotPartsTreeLanguage language, ref bool jp, ref bool cn, ref bool en)
        {
            // Flags are only ever set, never cleared, and other languages are ignored, so callers
            // can accumulate results over many keys.
            switch (language)
            {
                case SpotPartsTreeLanguage.JP:
                    jp = true;
                    break;
                case SpotPartsTreeLanguage.CN:
                    cn = true;
                    break;
                case SpotPartsTreeLanguage.EN:
                    en = true;
                    break;
            }
        }

        /// <summary>
        /// 複製対象の言語か？
        /// </summary>
        private static bool IsCopyLanguage(SpotPartsTreeLanguage language, bool jp, bool cn, bool en)
        {
            // Any language other than JP, CN or EN is never a copy target.
            switch (language)
            {
                case SpotPartsTreeLanguage.JP:
                    return jp;
                case SpotPartsTreeLanguage.CN:
                    return cn;
                case SpotPartsTreeLanguage.EN:
                    return en;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 接続名がフレアか？
        /// </summary>
        /// <param name="connectName"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsFlare(string connectName)
        {
            // A null or empty name is not a flare. Otherwise the name must start with one of two
            // fixed prefixes, compared with String.StartsWith(string), which uses
            // culture-sensitive comparison.
            if (string.IsNullOrEmpty(connectName))
                return false;
            return connectName.StartsWith("フレア") || connectName.StartsWith("管端つば出し");
        }

        /// <summary>
        /// 図面の更新を行うか？
        /// </summary>
        /// <param name="newPipeInsertLengthSettings"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsAllDrawingUpdate(PipeInsertLengthSettings newPipeInsertLengthSettings)
        {
            // Returns true at the first difference, checked in this order: the flag, the entry
            // counts, key presence, then each joint's own comparison. A null argument throws here.
            if (otherMachine != newPipeInsertLengthSettings.otherMachine) return true;

            // Only the three language markers are subtracted, so changing language flags alone
            // does not count as a difference. For example, 5 entries including ContainsJP and
            // ContainsCN give 3, which equals a new map of 3 entries without markers, so checking
            // continues.
            int oldValueCount = joints.Count;
            if (joints.ContainsKey("Contains" + SpotPartsTreeLanguage.JP)) oldValueCount--;
            if (joints.ContainsKey("Contains" + SpotPartsTreeLanguage.CN)) oldValueCount--;
            if (joints.ContainsKey("Contains" + SpotPartsTreeLanguage.EN)) oldValueCount--;

            int newValueCount = newPipeInsertLengthSettings.joints.Count;
            if (newPipeInsertLengthSettings.joints.ContainsKey("Contains" + SpotPartsTreeLanguage.JP)) newValueCount--;
            if (newPipeInsertLengthSettings.joints.ContainsKey("Contains" + SpotPartsTreeLanguage.CN)) newValueCount--;
            if (newPipeInsertLengthSettings.joints.ContainsKey("Contains" + SpotPartsTreeLanguage.EN)) newValueCount--;
            if (oldValueCount != newValueCount) return true;

            int newValueCount2 = newPipeInsertLengthSettings.joints2.Count;
            if (joints2.Count != newValueCount2) return true;

            // With equal counts, a key missing from the new settings means a joint was renamed or
            // replaced. Keys starting with "Contains" are skipped.
            foreach (string key in joints.Keys)
            {
                if (key.StartsWith("Contains")) continue;
                if (!newPipeInsertLengthSettings.joints.ContainsKey(key)) return true;
            }
            foreach (string key in joints2.Keys)
            {
                if (!newPipeInsertLengthSettings.joints2.ContainsKey(key)) return true;
            }

            // The lookups into the new maps cannot miss, because the loops above already returned
            // for any key absent there.
            foreach (string key in joints.Keys)
            {
                if (!key.StartsWith("Contains"))
                {
                    if (joints[key].IsAllDrawingUpdate(newPipeInsertLengthSettings.joints[key])) return true;
                }
            }
            foreach (string key in joints2.Keys)
            {
                if (joints2[key].IsAllDrawingUpdate(newPipeInsertLengthSettings.joints2[key])) return true;
            }

            return false;
        }

        /// <summary>
        /// 設定のパスを変更する
        /// </summary>
        /// <param name="pathConvertInfos">パス変換情報</param>
        public void Convert(PathConvertInfos pathConvertInfos)
        {
            string jointKey;
            string pathKey;
            var tempJoints = new Dictionary<string, PipeInsertLengthJointSettings>();
            var tempJoints2 = new Dictionary<string, PipeInsertLengthJointSettings>();

            // Both maps are rebuilt into fresh dictionaries, because keys change and a Dictionary
            // cannot be modified while its Keys are enumerated. Marker keys go through the same
            // conversion as joint paths.
            foreach (string key in joints.Keys)
            {
                jointKey = key;

                pathKey = pathConvertInfos.Convert(jointKey);

                // A key that converts to null or empty is dropped. A kept joint is converted in
                // place and stored under its new key. If two keys convert to the same path, the
                // one enumerated later wins.
                if (!string.IsNullOrEmpty(pathKey))
                {
                    joints[jointKey].Convert(pathConvertInfos);
                    tempJoints[pathKey] = joints[jointKey];
                }
            }

            foreach (string key in joints2.Keys)
            {
                jointKey = key;

                pathKey = pathConvertInfos.Convert(jointKey);

                if (!string.IsNullOrEmpty(pathKey))
                {
                    joints2[jointKey].Convert(pathConvertInfos);
                    tempJoints2[pathKey] = joints2[jointKey];
                }
            }

            // The old maps are discarded, so the dropped entries are gone for good.
            joints = tempJoints;
            joints2 = tempJoints2;
        }

        /// <summary>
        /// 取組み変換（ルーズフランジ取組み）
        /// </summary>
        /// <param name="pathConvertInfos">パス変換情報</param>
        public void LooseFlangeConvert(PathConvertInfos pathConvertInfos)
        {
            // Every existing key is kept. Where pathConvertInfos[key] gives a non-empty path, that
            // path is added as a second key pointing to the same joint object.
            string jointKey;
            string pathKey;
            Dictionary<string, PipeInsertLengthJointSettings> tempJoints = new Dictionary<string, PipeInsertLengthJointSettings>();
            Dictionary<string, PipeInsertLengthJointSettings> tempJoints2 = new Dictionary<string, PipeInsertLengthJointSettings>();

            foreach (string key in joints.Keys)
            {
                jointKey = key;

                // A key already in tempJoints was added earlier as an alias. The original entry
                // under that key is then skipped, so the alias keeps the joint it came from.
                if (tempJoints.ContainsKey(jointKey)) continue;

                tempJoints.Add(jointKey, joints[jointKey]);

                pathKey = pathConvertInfos[jointKey];
                if (!string.IsNullOrEmpty(pathKey) && !tempJoints.ContainsKey(pathKey))
                {
                    // The alias and the original share one object, so edits through either key
                    // affect both. Clone and Write treat them as two entries, so after a clone or
                    // a binary round trip they become separate objects.
                    tempJoints.Add(pathKey, joints[jointKey]);
                }
            }

            foreach (string key in joints2.Keys)
            {
                jointKey = key;

                // joints2 follows the same keep-then-alias rule as joints.
                if (tempJoints2.ContainsKey(jointKey)) continue;

                tempJoints2.Add(jointKey, joints2[jointKey]);

                pathKey = pathConvertInfos[jointKey];
                if (!string.IsNullOrEmpty(pathKey) && !tempJoints2.ContainsKey(pathKey))
                {
                    tempJoints2.Add(pathKey, joints2[jointKey]);
                }
            }

            joints = tempJoints;
            joints2 = tempJoints2;
        }
    }

    /// <summary>
    /// 切断長管設定クラス
    /// </summary>
    public class CutLengthPipeSettings
    {
        /// <summary>
        /// Maps nominal size to length in mm. Keys match only on exactly equal double values, so 25
        /// and 25.0000001 are separate entries.
        /// </summary>
        private Dictionary<double, double> lengths;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CutLengthPipeSettings()
        {
            lengths = new Dictionary<double, double>();
        }

        /// <summary>
        /// 呼び径の長さ
        /// </summary>
        /// <param name="size">呼び径</param>
        /// <returns>長さ[mm]</returns>
        public double this[double size]
        {
            get
            {
                // A missing size yields 0.0, which cannot be told apart from a stored length of
                // zero.
                if (!lengths.ContainsKey(size))
                    return 0.0;
                return lengths[size];
            }
        }

        /// <summary>
        /// 切断長情報
        /// </summary>
        public Dictionary<double, double> Lengths
        {
            // Returns the live dictionary, so callers can add or remove lengths directly through
            // it.
            get { return lengths; }
        }

        /// <summary>
        /// 読込
        /// </summary>
        /// <param name="reader">読込用</param>
        public void Read(BinaryReader reader)
        {
            // Read merges into existing lengths, and a repeated size overwrites the earlier value.
            int count = reader.ReadInt32();

            for (int iLength = 0; iLength < count; iLength++)
            {
                double size = reader.ReadDouble();
                double length = reader.ReadDouble();

                lengths[size] = length;
            }
        }

        /// <summary>
        /// 書込
        /// </summary>
        /// <param name="writer">書込用</param>
        public void Write(BinaryWriter writer)
        {
            // The layout is an int32 count followed by a size and a length as two doubles per
            // entry. For example, 2 entries take 4 + 2 × 16 = 36 bytes, matching what Read
            // consumes.
            int count = lengths.Count;

            writer.Write(count);
            foreach (double size in lengths.Keys)
            {
                writer.Write(size);
                writer.Write(lengths[size]);
            }
        }

        /// <summary>
        /// 複製を作成する
        /// </summary>
        /// <returns>作成した複製</returns>
        public CutLengthPipeSettings Clone()
        {
            CutLengthPipeSettings clone = new CutLengthPipeSettings();

            // Keys and values are doubles copied by value, so the clone's table is fully
            // independent of this one.
            foreach (double size in lengths.Keys)
            {
                clone.lengths[size] = lengths[size];
            }

            return clone;
        }
    }
}
