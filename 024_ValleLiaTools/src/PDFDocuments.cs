/*
 * Keeps PDF documents keyed by a string id and moves them through a stream in two formats. Write
 * and Read carry each file's bytes: an Int32 count, then for each entry the id, the password, an
 * Int64 byte length and the raw bytes. Read rebuilds each file as id.pdf in a given folder and
 * opens it there. TemporaryWrite and TemporaryRead carry only the id, the password and an existing
 * file path, and reopen that path. Each reader must consume fields in exactly the order its writer
 * emits them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// PDFのドキュメントの集合を持つクラス
    /// </summary>
    public class PDFDocuments : IEnumerable
    {
        /// <summary>
        /// Maps id to document; adding an existing id replaces the stored document without closing
        /// the old one.
        /// </summary>
        private Dictionary<string, PDFDocument> dictionary;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PDFDocuments()
        {
            dictionary = new Dictionary<string, PDFDocument>();
        }

        /// <summary>
        /// 集合の数
        /// </summary>
        public int Count
        {
            get
            {
                int count = dictionary.Count;
                // Keeps this instance reachable until the dictionary has been read; the same call
                // ends the other members.
                GC.KeepAlive(this);
                return count;
            }
        }

        /// <summary>
        /// PDFのドキュメントのインデクサ
        /// </summary>
        public PDFDocument this[string id]
        {
            get
            {
                // An unknown id yields null instead of the KeyNotFoundException the dictionary
                // indexer would throw.
                if (dictionary.ContainsKey(id))
                {
                    PDFDocument value = dictionary[id];
                    GC.KeepAlive(this);
                    return value;
                }
                GC.KeepAlive(this);
                return null;
            }
        }


        /// <summary>
        /// 追加する
        /// </summary>
        public void Add(PDFDocuments pdfDocuments)
        {
            // Entries from the other collection overwrite same-id entries here, and both
            // collections then refer to the same PDFDocument instances.
            foreach (KeyValuePair<string, PDFDocument> pair in pdfDocuments.dictionary)
            {
                dictionary[pair.Key] = pair.Value;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 追加する
        /// </summary>
        public void Add(string id, PDFDocument pdfDocument)
        {
            dictionary[id] = pdfDocument;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 削除する
        /// </summary>
        public void Remove(string id)
        {
            // Removing an absent id does nothing; a removed document is not closed.
            dictionary.Remove(id);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 集合を空にする
        /// </summary>
        public void Clear()
        {
            // Drops all entries without closing them; AllClose is the member that closes the
            // documents.
            dictionary.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定した キー がコレクション内にあるかどうかを調べます。
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool Contains(string id)
        {
            bool contains = dictionary.ContainsKey(id);
            GC.KeepAlive(this);
            return contains;
        }

        /// <summary>
        /// テンポラリフォルダ用の読み込み
        /// 読み込み後、テンポラリフォルダは削除して良い
        /// </summary>
        /// <param name="stream"></param>
        public void Read(Stream stream, string temporaryFolder)
        {
            long l;

            // The reader is not disposed, so the caller's stream stays open afterwards.
            BinaryReader reader = new BinaryReader(stream);
            byte[] buffer = new byte[1024];

            // A truncated stream makes the reads throw EndOfStreamException, leaving the files
            // written so far in the folder and their documents already added.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string id = reader.ReadString();
                string password = reader.ReadString();
                 l = reader.ReadInt64();

                // The id becomes part of the file name, so an id holding separators or .. could
                // point elsewhere; the check below rejects any result that does not resolve inside
                // temporaryFolder.
                string tmpPath = temporaryFolder + @"\" + id + ".pdf";
                if (!IsInsideFolder(tmpPath, temporaryFolder))
                {
                    throw new InvalidDataException("Invalid document id: " + id);
                }

                // FileMode.Create truncates an existing file of the same name, so a repeated id
                // overwrites the earlier copy.
                FileStream write = new FileStream(tmpPath, FileMode.Create, FileAccess.Write);
                // A zero length leaves an empty file and reads no bytes.
                if (l > 0)
                {
                    // Copies whole 1024-byte blocks while more than one block remains, leaving 1
                    // to 1024 bytes for the final read; for 2500 bytes two blocks are copied and
                    // the last read takes 452.
                    while (l > 1024)
                    {
                        // ReadBytes keeps reading until the whole block has arrived, so only bytes
                        // that were read are written and the stream stays in step.
                        buffer = reader.ReadBytes(1024);
                        if (buffer.Length != 1024) throw new EndOfStreamException();
                        write.Write(buffer, 0, 1024);
                        l -= 1024;
                        if (l <= 0)
                       {
                           break;
                       }
                    }
                    int x = (int)l;
                    buffer = reader.ReadBytes(x);
                    if (buffer.Length != x) throw new EndOfStreamException();
                    write.Write(buffer, 0, x);
                }
                // The file is closed before Open so its bytes are flushed and the handle is
                // released.
                write.Close();

                PDFDocument pdfDocument = new PDFDocument();
                // The open result is not checked, so the document is stored under its id whatever
                // Open returns, unlike in TemporaryRead.
                pdfDocument.Open(tmpPath, password);
                dictionary[id] = pdfDocument;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// パスが指定フォルダの中にあるかどうかを返す
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            // Appending a separator before GetFullPath makes root end in one, so a sibling folder
            // whose name merely starts with the same text does not match; the length test excludes
            // the folder itself.
            string root = Path.GetFullPath(folder + @"\");
            string fullPath = Path.GetFullPath(path);
            return fullPath.Length > root.Length
                && fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// テンポラリフォルダ用の書き込み
        /// </summary>
        /// <param name="stream"></param>
        public void Write(Stream stream)
        {
            long l;
            BinaryWriter writer = new BinaryWriter(stream);
            byte[] buffer = new byte[1024];
            // The written count and the per-entry field order must stay identical to what Read
            // consumes.
            writer.Write(dictionary.Count);
            foreach (KeyValuePair<string, PDFDocument> pair in dictionary)
            {
                FileStream read = new FileStream(pair.Value.Filename, FileMode.Open, FileAccess.Read);
                l = read.Length;
                writer.Write(pair.Key);
                writer.Write(pair.Value.Password);
                writer.Write(l);
                if (l > 0)
                {
                    // Same block split as Read: full 1024-byte blocks while more than 1024 bytes
                    // remain, then the 1 to 1024 leftover bytes in one call.
                    while (l > 1024)
                    {
                        read.Read(buffer, 0, 1024);
                        writer.Write(buffer, 0, 1024);
                        l -= 1024;
                        if (l <= 0)
                        {
                            break;
                        }
                    }
                    int x = (int)l;
                    read.Read(buffer, 0, x);
                    writer.Write(buffer, 0, x);
                }
                read.Close();
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// テンポラリフォルダ用の読み込み
        /// テンポラリファイルを保存するのではなく、テンポラリファイル名のみ保存する
        /// </summary>
        /// <param name="stream"></param>
        public void TemporaryRead(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);

            // Layout: an Int32 count, then for each entry a length-prefixed id, password and file
            // path, matching TemporaryWrite.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string id = reader.ReadString();
                string password = reader.ReadString();
                string path = reader.ReadString();

                PDFDocument pdfDocument = new PDFDocument();
                PDFDocument.OpenResult openResult = pdfDocument.Open(path, password);
                // Entries whose file fails to open are dropped, so Count after reading can be
                // lower than the count in the stream.
                if (openResult == PDFDocument.OpenResult.Success)
                {
                    dictionary[id] = pdfDocument;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// テンポラリフォルダ用の書き込み
        /// テンポラリファイルを保存するのではなく、テンポラリファイル名のみ保存する
        /// </summary>
        /// <param name="stream"></param>
        public void TemporaryWrite(Stream stream)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            // Only the path is stored, so reading the stream back relies on those files still
            // existing at the same location.
            writer.Write(dictionary.Count);
            foreach (KeyValuePair<string, PDFDocument> pair in dictionary)
            {
                writer.Write(pair.Key);
                writer.Write(pair.Value.Password);
                writer.Write(pair.Value.Filename);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 全てのデータを閉じる
        /// </summary>
        public void AllClose()
        {
            foreach (KeyValuePair<string, PDFDocument> pair in dictionary)
            {
                // Documents are closed but stay in the collection under their ids.
                pair.Value.Close();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 列挙子を返す
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerator GetEnumerator()
        {
            // Items enumerate as KeyValuePair<string, PDFDocument> values, in the dictionary's
            // order.
            IEnumerator enumerator = dictionary.GetEnumerator();
            GC.KeepAlive(this);
            return enumerator;
        }
    }
}
