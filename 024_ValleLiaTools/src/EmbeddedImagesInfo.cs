/*
 * Identifies images by SHA-1 hash plus byte size and keeps them in a collection keyed by unique
 * id, with each id's file stored in a temporary folder as id plus extension. Adding from a source
 * file copies it into that folder only when no entry with equal size and hash exists, so Contains
 * and GetGUID find duplicates by content. Write and Read stream the whole set, file bytes
 * included, behind count, id, extension and length prefixes, and Read recreates and rehashes the
 * files. TemporaryWrite and TemporaryRead carry only the metadata and leave files where they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Math;
using System.IO;

namespace ValleLia.Tools
{
    #region *** EmbeddedImageInfo ***

    /// <summary>
    /// 埋め込む画像を特定するクラス
    /// </summary>
    [Serializable]
    public class EmbeddedImageInfo
    {    
        /// <summary>
        /// 約1MBのHASH値
        /// </summary>
        private byte[] hashCode;
        /// <summary>
        /// ファイルサイズ
        /// </summary>
        private ulong fileSize;
        /// <summary>
        /// 拡張子(ピリオド付)
        /// </summary>
        private string extension;

        #region *** プロパティ ***

        /// <summary>
        /// HASH値
        /// </summary>
        public byte[] HashCode
        {
            get
            {
                return hashCode;
            }
            set
            {
                this.hashCode = value;
            }
        }

        /// <summary>
        /// ファイルサイズ
        /// </summary>
        public long FileSize
        {
            get
            {
                return (long)this.fileSize;
            }
            set
            {
                this.fileSize = (ulong)value;
            }
        }
        /// <summary>
        /// 拡張子(ピリオド付)
        /// </summary>
        public string Extension
        {
            get
            {
                return extension;
            }
            set
            {
                this.extension = value;
            }
        }

        #endregion

        #region *** メソッド ***

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EmbeddedImageInfo()
        {
            // Starts as a 1024*1024-byte array until Set or the HashCode setter replaces it;
            // Compare against a 20-byte SHA-1 hash from Set then fails on the length check.
            this.hashCode = new byte[1024 * 1024];
        }

        /// <summary>
        /// ファイルよりImageInfoを生成
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public bool Set(string path)
        {
            try
            {
                // The whole file is hashed with SHA-1, so Compare tests content rather than name;
                // an open or read exception returns false and keeps the earlier field values.
                FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                System.Security.Cryptography.SHA1 sha = System.Security.Cryptography.SHA1.Create();
                this.hashCode = sha.ComputeHash(fs);
                this.fileSize = (ulong)fs.Length;
                this.extension = System.IO.Path.GetExtension(path);
                fs.Close();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 画像情報との比較
        /// </summary>
        /// <param name="compImage">比較対象画像</param>
        /// <returns>等価性</returns>
        public bool Compare(EmbeddedImageInfo compImage)
        {
            // Size is checked first as a cheap filter, then every hash byte; hashes of different
            // length never match.
            if (compImage.fileSize != this.fileSize)
                return false;

            byte[] compHash = compImage.hashCode;
            if (compHash.Length != this.hashCode.Length)
                return false;

            int n;
            for (n = 0; n < compHash.Length; n++)
            {
                if (compHash[n] != this.hashCode[n])
                    return false;
            }
            return true;
        }

        #endregion

    }

    #endregion

    #region *** EmbeddedImagesInfo ***

    /// <summary>
    /// 埋め込む画像情報を管理するクラス
    /// </summary>
    [Serializable]
    public class EmbeddedImagesInfo
    {
        /// <summary>
        /// ユニークIDをキーとして画像情報のリスト
        /// </summary>
        private Dictionary<string, EmbeddedImageInfo> dictionary;    

        #region *** プロパティ ***
        /// <summary>
        /// カウンタ
        /// </summary>
        public int Count
        {
            get
            {
                int ret = dictionary.Count;
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// 指定された画像情報を指定して画像情報を取得する。
        /// </summary>
        /// <param name="id">id(ユニークなGUID)</param>
        /// <returns></returns>
        public EmbeddedImageInfo this[string id]
        {
            get
            {
                // A missing id yields null instead of an exception.
                if (dictionary.ContainsKey(id))
                {
                    EmbeddedImageInfo embeddedImageInfo = dictionary[id];
                    GC.KeepAlive(this);
                    return embeddedImageInfo;

                }
                else
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }
        }

        /// <summary>
        /// 画像情報
        /// </summary>
        public Dictionary<string, EmbeddedImageInfo>.ValueCollection Values
        {
            get
            {
                Dictionary<string, EmbeddedImageInfo>.ValueCollection ret = dictionary.Values;
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// キーリスト
        /// </summary>
        public Dictionary<string, EmbeddedImageInfo>.KeyCollection Keys
        {
            get
            {
                Dictionary<string, EmbeddedImageInfo>.KeyCollection ret = dictionary.Keys;
                GC.KeepAlive(this);
                return ret;
            }
        }
        #endregion

        #region *** メソッド ***

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EmbeddedImagesInfo()
        {
            dictionary = new Dictionary<string, EmbeddedImageInfo>();
        }

        /// <summary>
        /// 画像情報を追加する
        /// </summary>
        /// <param name="id">id(ユニークなGUID)</param>
        /// <param name="embeddedImageInfo">画像情報</param>
        public void Add(string id, EmbeddedImageInfo embeddedImageInfo)
        {
            if (!string.IsNullOrEmpty(id))
            {
                // Null or empty ids are ignored; an existing id is overwritten.
                dictionary[id] = embeddedImageInfo;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 画像情報を追加する
        /// </summary>
        /// <param name="embeddedImagesInfo">画像情報</param>
        public void Add(EmbeddedImagesInfo embeddedImagesInfo)
        {
            // Entries from the other set replace same-keyed ones here; no files are copied.
            foreach (KeyValuePair<string, EmbeddedImageInfo> pair in embeddedImagesInfo.dictionary)
            {
                this.dictionary[pair.Key] = pair.Value;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 画像情報を追加する
        /// </summary>
        /// <param name="embeddedImageInfo">追加画像情報</param>
        /// <param name="baseFilePath">ベースファイルパス</param>
        /// <param name="embeddedImagesInfoTemporaryFolder">一時保存先</param>
        /// <returns>true:追加成功 false:追加失敗(同一ファイル有)</returns>
        public bool Add(EmbeddedImageInfo embeddedImageInfo, string baseFilePath, string embeddedImagesInfoTemporaryFolder, string newID)
        {

            // Duplicate content is rejected across all entries via Compare, without copying. The
            // copy is named newID plus baseFilePath's extension, which must match
            // embeddedImageInfo.Extension for Write to find it later. File.Copy refuses an
            // existing target, and dictionary.Add throws on an existing id.
            if (!this.Contains(embeddedImageInfo))
            {
                string dst = embeddedImagesInfoTemporaryFolder + "\\" + newID + Path.GetExtension(baseFilePath);
                File.Copy(baseFilePath, dst);
                dictionary.Add(newID, embeddedImageInfo);
                GC.KeepAlive(this);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 画像情報を追加する
        /// </summary>
        /// <param name="embeddedImageInfo">追加画像情報</param>
        /// <param name="baseFilePath">ベースファイルパス</param>
        /// <param name="embeddedImagesInfoTemporaryFolder">一時保存先</param>
        /// <returns>true:追加成功 false:追加失敗(同一ファイル有)</returns>
        public bool Add(EmbeddedImageInfo embeddedImageInfo, string baseFilePath, string embeddedImagesInfoTemporaryFolder)
        {
            // Takes the new id from GUID.NewID.
            bool ret = this.Add(embeddedImageInfo, baseFilePath, embeddedImagesInfoTemporaryFolder, GUID.NewID);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 画像情報を削除する
        /// </summary>
        /// <param name="id">id(ユニークなGUID)</param>
        public void Remove(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                // Only the entry is removed; its file in the temporary folder stays.
                dictionary.Remove(id);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// クリアする
        /// </summary>
        public void Clear()
        {
            // Only the entries are cleared; files in the temporary folder are left.
            dictionary.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定したユニークIDが存在しているかを判定する。
        /// </summary>
        /// <param name="id">id(ユニークなGUID)</param>
        /// <returns>存在しているかのフラグ</returns>
        public bool Contains(string id)
        {
            bool ret = dictionary.ContainsKey(id);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 画像情報が保持しているかを判定する
        /// </summary>
        /// <param name="embeddedImageInfo"></param>
        /// <returns>保持しているかのフラグ</returns>
        public bool Contains(EmbeddedImageInfo embeddedImageInfo)
        {
            bool ret = false;
            // A linear scan using Compare, so the cost grows with the number of entries.
            foreach (KeyValuePair<string, EmbeddedImageInfo> pair in dictionary)
            {
                if (pair.Value.Compare(embeddedImageInfo))
                {
                    ret = true;
                    break;
                }
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 画像情報がマッチしたGUIDを取得する
        /// </summary>
        /// <param name="embeddedImageInfo">画像情報</param>
        /// <returns>条件が合致したID</returns>
        public string GetGUID(EmbeddedImageInfo embeddedImageInfo)
        {
            foreach (KeyValuePair<string, EmbeddedImageInfo> pair in dictionary)
            {
                if (pair.Value.Compare(embeddedImageInfo))
                {
                    string ret = pair.Key;
                    GC.KeepAlive(this);
                    return ret;
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// ストリームから読み込む
        /// </summary>
        /// <param name="stream">ストリーム</param>
        /// <param name="temporaryFolder">一時保存先</param>
        public void Read(Stream stream, string temporaryFolder)
        {
            // Mirrors Write: an Int32 count, then for each entry a length-prefixed id and
            // extension, an Int64 byte count, and that many raw bytes written to id plus extension
            // inside temporaryFolder.
            BinaryReader britReader = new BinaryReader(stream);
            byte[] data = new byte[1024];

            int dictionaryCount = britReader.ReadInt32();
            for (int n=0; n<dictionaryCount; ++n)
            {
                string uniqueID = britReader.ReadString();
                string extention = britReader.ReadString();
                long fSize = britReader.ReadInt64();
                // GetPathInFolder throws InvalidDataException before any file is created if the id
                // and extension would resolve outside temporaryFolder.
                string uniqueFileName = GetPathInFolder(temporaryFolder, uniqueID + extention);

                // FileMode.Create replaces an existing file of the same name.
                FileStream fileStream = new FileStream(uniqueFileName, FileMode.Create, FileAccess.Write);
                if (fSize > 0)
                {
                    // Chunks of up to 1024 bytes are copied while more than 1024 remain, and the
                    // rest is read with ReadBytes. For example, 2500 bytes go as 1024, 1024 and a
                    // final 452. A shorter Read simply loops again, and an exhausted stream raises
                    // EndOfStreamException.
                    while (fSize > 1024)
                    {
                        int readByte = britReader.Read(data, 0, 1024);
                        if (readByte <= 0) throw new EndOfStreamException();
                        fileStream.Write(data, 0, readByte);
                        fSize = fSize - readByte;
                        if (fSize <= 0) break;
                    }
                    int endByte = (int)fSize;
                    byte[] endData = britReader.ReadBytes(endByte);
                    if (endData.Length != endByte) throw new EndOfStreamException();
                    fileStream.Write(endData, 0, endByte);
                }
                fileStream.Close();

                EmbeddedImageInfo embeddedImageInfo = new EmbeddedImageInfo();
                // Hash and size are recomputed from the written file rather than taken from the
                // stream.
                embeddedImageInfo.Set(uniqueFileName);
                Add(uniqueID, embeddedImageInfo);
            }
        }

        /// <summary>
        /// ストリームに書き込む
        /// </summary>
        /// <param name="stream">ストリーム</param>
        /// <param name="temporaryFolder">一時保存先</param>
        public void Write(Stream stream, string temporaryFolder)
        {
            // Each entry's file must exist at id plus Extension in temporaryFolder; the length
            // written is that file's actual length.
            BinaryWriter britWriter = new BinaryWriter(stream);
            byte[] data = new byte[1024];

            int dictionaryCount = dictionary.Count;
            britWriter.Write(dictionaryCount);
            foreach (KeyValuePair<string, EmbeddedImageInfo> pair in dictionary)
            {
                string uniqueFileName = GetPathInFolder(temporaryFolder, pair.Key + pair.Value.Extension);
                FileStream fileStream = new FileStream(uniqueFileName, FileMode.Open, FileAccess.Read);
                long fSize = fileStream.Length;

                britWriter.Write(pair.Key);
                britWriter.Write(pair.Value.Extension);
                britWriter.Write(fSize);

                if (fSize > 0)
                {
                    // Same chunking as Read: 2500 bytes are written as 1024, 1024 and 452.
                    while (fSize > 1024)
                    {
                        fileStream.Read(data, 0, 1024);
                        britWriter.Write(data, 0, 1024);
                        fSize = fSize - 1024;
                        if (fSize <= 0) break;
                    }
                    int endByte = (int)fSize;
                    fileStream.Read(data, 0, endByte);
                    britWriter.Write(data, 0, endByte);
                }
                fileStream.Close();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// テンポラリ用のストリームを一時保存先に読み込む
        /// </summary>
        /// <param name="stream">ストリーム</param>
        public void TemporaryRead(Stream stream)
        {
            // Mirrors TemporaryWrite and restores only metadata; no file is created or checked.
            BinaryReader britReader = new BinaryReader(stream);

            int dictionaryCount = britReader.ReadInt32();
            for (int n = 0; n < dictionaryCount; ++n)
            {
                string uniqueID = britReader.ReadString();
                EmbeddedImageInfo embeddedImageInfo = new EmbeddedImageInfo();

                int hashCodeLength = britReader.ReadInt32();
                embeddedImageInfo.HashCode = britReader.ReadBytes(hashCodeLength);
                // FileSize was written as an Int64; reading the same eight bytes as UInt64 and
                // casting gives back the same value for any non-negative size.
                embeddedImageInfo.FileSize = (long)britReader.ReadUInt64();
                string extension = britReader.ReadString();
                embeddedImageInfo.Extension = extension;
                Add(uniqueID, embeddedImageInfo);
            }
        }

        /// <summary>
        /// 一時保存用の画像情報をストリームに書き込む
        /// </summary>
        /// <param name="stream">ストリーム</param>
        public void TemporaryWrite(Stream stream)
        {
            BinaryWriter britWriter = new BinaryWriter(stream);

            int dictionaryCount = dictionary.Count;
            britWriter.Write(dictionaryCount);
            foreach (KeyValuePair<string, EmbeddedImageInfo> pair in dictionary)
            {
                britWriter.Write(pair.Key);
                // The hash length precedes the bytes because its size varies: 20 bytes after Set,
                // 1024*1024 for an instance never hashed.
                britWriter.Write(pair.Value.HashCode.Length);
                britWriter.Write(pair.Value.HashCode);
                britWriter.Write(pair.Value.FileSize);
                britWriter.Write(pair.Value.Extension);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 一時保存先配下のファイルパスを作成する
        /// </summary>
        /// <param name="folder">一時保存先</param>
        /// <param name="fileName">ファイル名</param>
        /// <returns>ファイルパス</returns>
        private static string GetPathInFolder(string folder, string fileName)
        {
            // Example: folder T with fileName ..\x.png normalizes outside T\ and is rejected, as
            // is a name resolving to T itself; the prefix check ignores case. The unnormalized
            // path is what gets returned.
            string path = folder + "\\" + fileName;
            string baseDir = Path.GetFullPath(folder + "\\");
            string fullPath = Path.GetFullPath(path);
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) || fullPath.Length <= baseDir.Length)
            {
                throw new InvalidDataException("Invalid image file name.");
            }
            return path;
        }

        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            // Enumerates the EmbeddedImageInfo values only, not the id keys.
            System.Collections.IEnumerator ret = dictionary.Values.GetEnumerator();
            GC.KeepAlive(this);
            return ret;
        }

        #endregion
    }
    #endregion
}
