/*
 * Reads and writes the framing of a sectioned database stream and keeps a list of recent-user
 * records that travels with it. On write, BeginWriteDatabase emits a versioned header and, for the
 * newer formats, an AES key. Each section is then bracketed by BeginWriteSection and
 * EndWriteSection, and EndWriteDatabase appends an end marker. On read, BeginReadDatabase maps the
 * header back to a version and restores the same AES settings, and BeginReadSection and
 * EndReadSection walk the sections by their stored end offsets. The recent-user list is stored
 * encrypted in its own section and can also be handed over through Settings, using a byte-wise XOR
 * counter transform that is its own inverse.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using static ValleLia.Application;
using ValleLia.Databases;

namespace ValleLia
{
    /// <summary>
    /// Overrides the base class's stream hooks; the AesManaged instance created at database begin
    /// is passed back into every later section call, so those calls must use the same instance for
    /// the whole stream.
    /// </summary>
    public class DatabaseFile : Databases.DatabaseFile
    {
        /// <summary>
        /// Name of the Settings entry that WriteRecentUserInfosToSettingsForDownConvert fills,
        /// ReadTakeOverRecentUserInfosAtSettings reads and RemoveTakeOverRecentUserInfosAtSettings
        /// deletes; all three must use this same key.
        /// </summary>
        internal const string SaveRecentUserInfosKeyForDownConvert = "Ty%7|43t@p're[1^28htr**rw7'";

        //-----------------------------------------------------------------------------
        protected override void BeginWriteDatabase(Stream stream, bool isAsAcademicStyle, ref uint databaseVersion, ref AesManaged aesManaged)
        {
            // The writer is never disposed, because disposing a BinaryWriter would also close the
            // caller's stream.
            var writer = new BinaryWriter(stream);
            string header;
            uint convertVersion = ConvertVersion;
            // ConvertVersion zero means the newest format. Otherwise the thresholds are tested
            // from highest to lowest and the first match wins: for example, a value between
            // 167837696 and 184614912 gives version 514 with a Ver2.2 header, and anything below
            // 100663552 falls through to 257.
            if (convertVersion == 0 || 184614912 <= convertVersion)
            {
                // Versions 257 to 259 and 512 to 515 pair with headers Ver1.1 to Ver1.3 and Ver2.0
                // to Ver2.3; BeginReadDatabase uses the same pairs in reverse and must stay in
                // step with this table.
                databaseVersion = 515;
                // The academic style differs only by a leading 'A' in the header, and it also
                // turns off encryption in BeginWriteDatabase_InitializeAES.
                if (isAsAcademicStyle)
                {
                    header = "ARebro Database Ver2.3";
                }
                else
                {
                    header = "Rebro Database Ver2.3";
                }
            }
            else if (167837696 <= convertVersion)
            {
                databaseVersion = 514;
                if (isAsAcademicStyle)
                {
                    header = "ARebro Database Ver2.2";
                }
                else
                {
                    header = "Rebro Database Ver2.2";
                }
            }
            else if (151060480 <= convertVersion)
            {
                databaseVersion = 513;
                if (isAsAcademicStyle)
                {
                    header = "ARebro Database Ver2.1";
                }
                else
                {
                    header = "Rebro Database Ver2.1";
                }
            }
            else if (134283264 <= convertVersion)
            {
                databaseVersion = 512;
                if (isAsAcademicStyle)
                {
                    header = "ARebro Database Ver2.0";
                }
                else
                {
                    header = "Rebro Database Ver2.0";
                }
            }
            else if (134217728 <= convertVersion)
            {
                databaseVersion = 259;
                if (isAsAcademicStyle)
                {
                    header = "ARebro Database Ver1.3";
                }
                else
                {
                    header = "Rebro Database Ver1.3";
                }
            }
            else if (100663552 <= convertVersion)
            {
                databaseVersion = 258;
                if (isAsAcademicStyle)
                {
                    header = "ARebro Database Ver1.2";
                }
                else
                {
                    header = "Rebro Database Ver1.2";
                }
            }
            else
            {
                databaseVersion = 257;
                if (isAsAcademicStyle)
                {
                    header = "ARebro Database Ver1.1";
                }
                else
                {
                    header = "Rebro Database Ver1.1";
                }
            }
            // Write(string) stores a length prefix followed by the UTF-8 bytes, which is the form
            // ReadString in BeginReadDatabase expects.
            writer.Write(header);

            // Must run after the header is written, because the key bytes sit directly after the
            // header in the stream.
            BeginWriteDatabase_InitializeAES(isAsAcademicStyle, databaseVersion, writer, header, ref aesManaged);

            // Flushes before returning because the writer is discarded while the stream keeps
            // being used.
            writer.Flush();
            // Only keeps this instance reachable until this point; it has no effect on the bytes
            // written.
            GC.KeepAlive(this);
        }

        //-----------------------------------------------------------------------------
        private void BeginWriteDatabase_InitializeAES(bool isAsAcademicStyle, uint databaseVersion, BinaryWriter writer, string header, ref AesManaged aesManaged)
        {
            // Encryption applies only to versions 514 and above (Ver2.2 and Ver2.3) without the
            // academic style; in every other case aesManaged keeps the caller's value, and later
            // calls see null and write plain data.
            if (514 <= databaseVersion && isAsAcademicStyle == false)
            {
                var encoding = new System.Text.UTF8Encoding();

                aesManaged = new AesManaged
                {
                    BlockSize = 128,
                    KeySize = 128,
                };

                // The IV is the last 16 characters of the header. For example, a 21-character
                // header such as "…Database Ver2.3" gives Substring(5), and since the header is
                // ASCII this yields exactly the 16 bytes a 128-bit block needs.
                int headerLengthToIV = header.Length - 16;
                aesManaged.IV = encoding.GetBytes(header.Substring(headerLengthToIV));
                // A fresh random key is made on every write and stored unencrypted right after the
                // header, so BeginReadDatabase_InitializeAES can read it back.
                aesManaged.GenerateKey();

                // キーを出力
                writer.Write(aesManaged.Key);
            }
            GC.KeepAlive(this);
        }

        //-----------------------------------------------------------------------------
        protected override void EndWriteDatabase(Stream stream, AesManaged aesManaged)
        {
            var writer = new BinaryWriter(stream);

            // BeginReadSection recognises this exact text as the end marker, so the two places
            // must keep it identical.
            string content = "Rebro Database End";
            if (aesManaged != null)
            {
                // The encryptor is created with the key and IV each time, so every encrypted value
                // starts from the same IV. With the default padding, the 18-byte marker becomes 32
                // bytes, so the output is the int 32 followed by 32 bytes.
                var encryptor = aesManaged.CreateEncryptor(aesManaged.Key, aesManaged.IV);
                var encoding = new System.Text.UTF8Encoding();
                byte[] textBytes = encoding.GetBytes(content);
                var padBytes = encryptor.TransformFinalBlock(textBytes, 0, textBytes.Length);
                writer.Write(padBytes.Length);
                writer.Write(padBytes);
            }
            else
            {
                // Without AES, the marker is written in the same length-prefixed string form that
                // BeginReadSection reads with ReadString.
                writer.Write(content);
            }

            writer.Flush();
            GC.KeepAlive(this);
        }

        //-----------------------------------------------------------------------------
        protected override Stream BeginReadDatabase(Stream stream, SourceType sourceType, ref bool isAsAcademicStyle, ref uint databaseVersion, ref AesManaged aesManaged)
        {
            // Resets the outputs first, so a throw from any branch leaves aesManaged null and the
            // style flag false.
            aesManaged = null;
            var reader = new BinaryReader(stream);
            isAsAcademicStyle = false;
            // Reads back the length-prefixed header written by BeginWriteDatabase.
            string header = reader.ReadString();
            // The four oldest headers are refused with ApplicationException; callers receive the
            // message text as the only distinction between these cases.
            if (header == "ValleLia Database Ver0.0")
            {
                throw new ApplicationException("Rebro2008File");
            }
            else if (header == "ValleLia Database Ver0.1")
            {
                throw new ApplicationException("Rebro2008File");
            }
            else if (header == "Rebro Database Ver0.2")
            {
                throw new ApplicationException("Rebro2008File");
            }
            else if (header == "Rebro Database Ver1.0")
            {
                throw new ApplicationException("Rebro2008File");
            }
            else if (header == "Rebro Database Ver1.1")
            {
                // When AcademicOption is on, a plain header is refused only when the file comes
                // from the open dialog; other source types still load it as a plain database.
                if (Application.Info.AcademicOption)
                {
                    if (sourceType == SourceType.DialogOpen)
                    {
                        throw new ApplicationException("NotRebroFile");
                    }
                }
                // バージョン2008
                databaseVersion = 257;
            }
            else if (header == "ARebro Database Ver1.1" && Application.Info.AcademicOption)
            {
                // バージョン2008
                databaseVersion = 257;
                isAsAcademicStyle = true;
            }
            else if (header == "Rebro Database Ver1.2")
            {
                if (Application.Info.AcademicOption)
                {
                    if (sourceType == SourceType.DialogOpen)
                    {
                        throw new ApplicationException("NotRebroFile");
                    }
                }
                // バージョン2009
                databaseVersion = 258;
            }
            else if (header == "ARebro Database Ver1.2" && Application.Info.AcademicOption)
            {
                // バージョン2009
                databaseVersion = 258;
                isAsAcademicStyle = true;
            }
            else if (header == "Rebro Database Ver1.3")
            {
                if (Application.Info.AcademicOption)
                {
                    if (sourceType == SourceType.DialogOpen)
                    {
                        throw new ApplicationException("NotRebroFile");
                    }
                }
                // Ver1.3
                databaseVersion = 259;
            }
            else if (header == "ARebro Database Ver1.3" && Application.Info.AcademicOption)
            {
                // Ver1.3
                databaseVersion = 259;
                isAsAcademicStyle = true;
            }
            else if (header == "Rebro Database Ver2.0")
            {
                if (Application.Info.AcademicOption)
                {
                    if (sourceType == SourceType.DialogOpen)
                    {
                        throw new ApplicationException("NotRebroFile");
                    }
                }
                // Ver2.0
                databaseVersion = 512;
            }
            else if (header == "ARebro Database Ver2.0" && Application.Info.AcademicOption)
            {
                // Ver2.0
                databaseVersion = 512;
                isAsAcademicStyle = true;
            }
            else if (header == "Rebro Database Ver2.1")
            {
                if (Application.Info.AcademicOption)
                {
                    if (sourceType == SourceType.DialogOpen)
                    {
                        throw new ApplicationException("NotRebroFile");
                    }
                }
                // Ver2.1
                databaseVersion = 513;
            }
            else if (header == "ARebro Database Ver2.1" && Application.Info.AcademicOption)
            {
                // Ver2.1
                databaseVersion = 513;
                isAsAcademicStyle = true;
            }
            else if (header == "Rebro Database Ver2.2")
            {
                if (Application.Info.AcademicOption)
                {
                    if (sourceType == SourceType.DialogOpen)
                    {
                        throw new ApplicationException("NotRebroFile");
                    }
                }
                // Ver2.2
                databaseVersion = 514;
            }
            else if (header == "ARebro Database Ver2.2" && Application.Info.AcademicOption)
            {
                // Ver2.2
                databaseVersion = 514;
                isAsAcademicStyle = true;
            }
            else if (header == "Rebro Database Ver2.3")
            {
                if (Application.Info.AcademicOption)
                {
                    if (sourceType == SourceType.DialogOpen)
                    {
                        throw new ApplicationException("NotRebroFile");
                    }
                }
                // Ver2.3
                databaseVersion = 515;
            }
            else if (header == "ARebro Database Ver2.3" && Application.Info.AcademicOption)
            {
                // Ver2.3
                databaseVersion = 515;
                isAsAcademicStyle = true;
            }
            else
            {
                // An unknown header that still carries a known prefix is treated as a newer
                // format, and anything else as a foreign file. The 'A' prefix counts as newer only
                // when AcademicOption is on.
                if (header.StartsWith("Rebro Database Ver"))
                {
                    throw new ApplicationException("NewRebroFile");
                }
                else if (header.StartsWith("ARebro Database Ver") && Application.Info.AcademicOption)
                {
                    throw new ApplicationException("NewRebroFile");
                }
                else
                {
                    throw new ApplicationException("NotRebroFile");
                }
            }

            // Must follow the header read, because for versions 514 and above the 16 key bytes
            // come next in the stream.
            BeginReadDatabase_InitializeAES(isAsAcademicStyle, databaseVersion, reader, header, ref aesManaged);

            // The same stream is returned unwrapped; decryption happens per value in the section
            // methods, not through a crypto stream.
            return stream;
        }

        //-----------------------------------------------------------------------------
        private void BeginReadDatabase_InitializeAES(bool isAsAcademicStyle, uint databaseVersion, BinaryReader reader, string header, ref AesManaged aesManaged)
        {
            // Must match the condition in BeginWriteDatabase_InitializeAES, or the reader would
            // consume or skip the key bytes wrongly.
            if (514 <= databaseVersion && isAsAcademicStyle == false)
            {
                var encoding = new System.Text.UTF8Encoding();

                aesManaged = new AesManaged
                {
                    BlockSize = 128,
                    KeySize = 128,
                };

                // ヘッダからIVを生成
                int headerLengthToIV = header.Length - 16;
                // The IV is derived from the header exactly as on the write side, so it is never
                // stored in the file.
                aesManaged.IV = encoding.GetBytes(header.Substring(headerLengthToIV));

                // キー長は128bit(16byte)
                int keyLength = aesManaged.KeySize / 8;

                // キーを読み込み
                aesManaged.Key = reader.ReadBytes(keyLength);
            }
            GC.KeepAlive(this);
        }

        //-----------------------------------------------------------------------------
        protected override long BeginWriteSection(Stream stream, string sectionName, bool isAsAcademicStyle, AesManaged aesManaged)
        {
            // Section header layout: the name, then an extra 0 byte for the academic style, then a
            // placeholder for the end offset that EndWriteSection later overwrites.
            var writer = new BinaryWriter(stream);

            // セクション名をストリームに書き込む
            ICryptoTransform encryptor = null;
            if (aesManaged != null)
            {
                // Encryption is used only when the database-level AES instance exists; this
                // happens for non-academic versions 514 and above.
                encryptor = aesManaged.CreateEncryptor(aesManaged.Key, aesManaged.IV);
            }
            if (encryptor != null)
            {
                var encoding = new System.Text.UTF8Encoding();
                byte[] textBytes = encoding.GetBytes(sectionName);
                // The name is encrypted on its own and written as an int length followed by the
                // ciphertext, the pair BeginReadSection reads back.
                var padBytes = encryptor.TransformFinalBlock(textBytes, 0, textBytes.Length);
                writer.Write(padBytes.Length);
                writer.Write(padBytes);
            }
            else
            {
                writer.Write(sectionName);
            }
            // Flushes so that stream.Position below reflects every byte written so far.
            writer.Flush();

            // アカデミックスタイル用に見やすくする
            if (isAsAcademicStyle)
            {
                // Writes a single zero byte, which BeginReadSection skips with ReadByte when the
                // style flag is set.
                writer.Write(System.Convert.ToByte((byte)0));
            }

            // セクションの終わりを示す捨てデータを記録する
            long position = stream.Position;
            // An 8-byte long always pads to 16 encrypted bytes, so the placeholder takes 20 bytes
            // in all, the same as the value EndWriteSection writes over it; unencrypted, both are
            // 8 bytes.
            if (encryptor != null)
            {
                var value = BitConverter.GetBytes(0L);
                var padBytes = encryptor.TransformFinalBlock(value, 0, value.Length);
                writer.Write(padBytes.Length);
                writer.Write(padBytes);
            }
            else
            {
                writer.Write((long)0);
            }
            writer.Flush();
            GC.KeepAlive(this);
            // Callers pass this value unchanged to EndWriteSection once the section body has been
            // written.
            return position;
        }

        //-----------------------------------------------------------------------------
        protected override void EndWriteSection(Stream stream, long position, AesManaged aesManaged)
        {
            // The current position is the end of the section body; it becomes the stored end
            // offset that BeginReadSection returns.
            long currentStreamPosition = stream.Position;
            stream.Seek(position, System.IO.SeekOrigin.Begin);
            // The position is checked after the seek, and a mismatch is thrown as an IOException
            // instead of writing at the wrong place.
            if (stream.Position != position)
            {
                throw new IOException("シークエラー");
            }
            var writer = new BinaryWriter(stream);
            if (aesManaged != null)
            {
                var encryptor = aesManaged.CreateEncryptor(aesManaged.Key, aesManaged.IV);
                // The real value has the same encrypted length as the placeholder, so the
                // overwrite never spills into the section body.
                var value = BitConverter.GetBytes(currentStreamPosition);
                var padBytes = encryptor.TransformFinalBlock(value, 0, value.Length);
                writer.Write(padBytes.Length);
                writer.Write(padBytes);
            }
            else
            {
                writer.Write((long)currentStreamPosition);
            }
            writer.Flush();
            // Returns to the end of the section so that the next section is appended after it.
            stream.Seek(currentStreamPosition, System.IO.SeekOrigin.Begin);
            if (stream.Position != currentStreamPosition)
            {
                throw new IOException("シークエラー");
            }
            GC.KeepAlive(this);
        }

        //-----------------------------------------------------------------------------
        protected override long BeginReadSection(Stream stream, bool isAsAcademicStyle, ref string sectionName, AesManaged aesManaged)
        {
            var reader = new BinaryReader(stream);

            // Stays 0 for the end marker and for a truncated stream; callers treat 0 as having no
            // further section.
            long sectionSize = 0;
            try
            {
                ICryptoTransform decryptor = null;
                if (aesManaged != null)
                {
                    decryptor = aesManaged.CreateDecryptor(aesManaged.Key, aesManaged.IV);
                }
                if (decryptor != null)
                {
                    // Reads the int length and ciphertext pair that BeginWriteSection or
                    // EndWriteDatabase wrote, then decodes the plaintext as UTF-8.
                    int byteCount1 = reader.ReadInt32();
                    byte[] padBytes1 = reader.ReadBytes(byteCount1);
                    var decryptByets1 = decryptor.TransformFinalBlock(padBytes1, 0, byteCount1);
                    var encoding = new System.Text.UTF8Encoding();
                    sectionName = encoding.GetString(decryptByets1);
                }
                else
                {
                    sectionName = reader.ReadString();
                }

                // 終了名の場合は0を返す
                if (sectionName == "Rebro Database End")
                {
                    // The end marker is followed by no separator or offset, so nothing more is
                    // read.
                    sectionSize = 0;
                }
                else
                {
                    // アカデミックスタイル用に見やすくしている対策として1バイト読み込む
                    if (isAsAcademicStyle)
                    {
                        // Skips the separator byte that BeginWriteSection adds for the academic
                        // style; the flag must match the one used when writing, or the offset read
                        // is shifted by one byte.
                        reader.ReadByte();
                    }

                    // セクションサイズ（セクションの末端の位置を示す）を読み込む
                    if (decryptor != null)
                    {
                        int byteCount2 = reader.ReadInt32();
                        byte[] padBytes2 = reader.ReadBytes(byteCount2);
                        // The decrypted 8 bytes are turned back into the long that EndWriteSection
                        // encrypted.
                        sectionSize = BitConverter.ToInt64(decryptor.TransformFinalBlock(padBytes2, 0, byteCount2), 0);
                    }
                    else
                    {
                        // The returned value is the absolute stream offset where the section ends,
                        // not a byte count, and it is meant to be passed to EndReadSection.
                        sectionSize = reader.ReadInt64();
                    }
                    // Zero means the placeholder was never patched. Only the "Entities" section
                    // treats this as an error; any other name returns 0 as if the stream had
                    // ended.
                    if (sectionSize == 0)
                    {
                        if (sectionName == "Entities")
                        {
                            throw new IOException("セクションエラー(" + sectionName + ")");
                        }
                    }
                }
            }
            catch (EndOfStreamException)
            {
                // Running out of data while reading a name or offset is treated like the end
                // marker instead of an error.
                sectionSize = 0;
            }
            GC.KeepAlive(this);
            return sectionSize;
        }

        //-----------------------------------------------------------------------------
        protected override void EndReadSection(System.IO.Stream stream, long position, AesManaged aesManaged)
        {
            // 次のセクションの開始位置に強制的にシークさせる。
            // →読み込んでいないデータがあっても次のセクションを読み込めるようにする。
            stream.Seek(position, System.IO.SeekOrigin.Begin);
            // The position is checked after the seek, and a mismatch is thrown as an IOException.
            if (stream.Position != position)
            {
                throw new System.IO.IOException("シークエラー");
            }
            GC.KeepAlive(this);
        }

        //-----------------------------------------------------------------------------
        protected override void WriteRecentUserInfosToSettingsForDownConvert()
        {
            // Joins the code of each recent-user entry with '|', so an empty list gives an empty
            // string and an empty stored array.
            var builder = new System.Text.StringBuilder();
            for (int index = 0; index < RecentUserInfos.Count; index++)
            {
                if (0 < index)
                {
                    builder.Append("|");
                }
                builder.Append(RecentUserInfos.get_Code(index));
            }

            var encoding = new System.Text.UTF8Encoding();

            var buffer = encoding.GetBytes(builder.ToString());
            // Each byte is XORed with a counter that starts at 0 and wraps after 255. For example,
            // 0x41 0x41 becomes 0x41 0x40, and applying the same loop again restores the input, as
            // ReadTakeOverRecentUserInfosAtSettings does.
            byte xorByte = 0;
            for (int i = 0; i < buffer.Length; ++i)
            {
                buffer[i] = (byte)(buffer[i] ^ xorByte);
                xorByte++;
            }

            // Stored under the shared key so a later ReadTakeOverRecentUserInfosAtSettings can
            // merge these entries back.
            Settings.set_ByteArray(SaveRecentUserInfosKeyForDownConvert, buffer);
            GC.KeepAlive(this);
        }

        //-----------------------------------------------------------------------------
        protected override void WriteConvertForAcademicStyle(Stream stream, Stream contentStream)
        {
            // Writes the content as a chunk count followed by 4096-byte chunks, each XORed and
            // then Base64-encoded as a length-prefixed string; ReadConvertForAcademicStyle
            // reverses this.
            var writer = new System.IO.BinaryWriter(stream);

            contentStream.Position = 0;
            var reader = new System.IO.BinaryReader(contentStream);
            // Rounds the count up to whole chunks. For example, 10000 bytes give 2 full chunks
            // plus 1808 remaining bytes, so the count is 3.
            long list_count = contentStream.Length / 4096;
            if ((contentStream.Length % 4096) != 0)
            {
                list_count++;
            }
            writer.Write(list_count);
            // The XOR counter is not reset between chunks, so the reader must also carry it across
            // chunks.
            byte xorByte = 0;
            byte[] readBytes = reader.ReadBytes(4096);
            int readByteCount = readBytes.Length;
            // Empty content writes a count of 0 and no chunks, because the first ReadBytes returns
            // nothing.
            while (0 < readByteCount)
            {
                for (int i = 0; i < readBytes.Length; ++i)
                {
                    readBytes[i] = (byte)(readBytes[i] ^ xorByte);
                    xorByte++;
                }
                string text = Convert.ToBase64String(readBytes);
                writer.Write(text);

                // A short chunk is the last one. When the length is an exact multiple of 4096, the
                // next ReadBytes returns empty and the loop condition ends it instead.
                if (readBytes.Length < 4096)
                {
                    break;
                }
                readBytes = reader.ReadBytes(4096);
                readByteCount = readBytes.Length;
            }
            GC.KeepAlive(this);
        }

        //-----------------------------------------------------------------------------
        protected override void ReadCheckRecentUserInfos()
        {
            // Runs only when no recent-user section was loaded. It then records a single entry for
            // the current environment, with a suffix on Product and an update count of 1.
            if (RecentUserInfos == null)
            {
                RecentUserInfos = new Tools.RecentUserInfos();
                var recentUserInfo = CreateNewRecentUserInfo();
                recentUserInfo.Product += " (FileCrack)";
                recentUserInfo.UpdateCount = 1;
                RecentUserInfos.Add(recentUserInfo);
                GC.KeepAlive(this);
            }
        }

        //-----------------------------------------------------------------------------
        protected override void ReadTakeOverRecentUserInfosAtSettings()
        {
            // Runs only when the file supplied no list. It loads the list kept in Settings and
            // then merges in the entries stored under the hand-over key.
            if (RecentUserInfos == null)
            {
                RecentUserInfos = new Tools.RecentUserInfos();
                RecentUserInfos.Load(Settings);

                // An empty default means the entry is missing, and the list loaded from Settings
                // is kept as it is.
                var buffer = Settings.GetByteArray(SaveRecentUserInfosKeyForDownConvert, new byte[] { });
                if (buffer.Length == 0)
                {
                    GC.KeepAlive(this);
                    return;
                }

                var recentUserInfos = new Tools.RecentUserInfos();

                // Applies the same counter XOR as the writer; because XOR is its own inverse, this
                // restores the UTF-8 text.
                byte xorByte = 0;
                for (int i = 0; i < buffer.Length; ++i)
                {
                    buffer[i] = (byte)(buffer[i] ^ xorByte);
                    xorByte++;
                }

                var encoding = new System.Text.UTF8Encoding();
                string code = encoding.GetString(buffer, 0, buffer.Length);
                if (!String.IsNullOrEmpty(code))
                {
                    char[] delimiter = "|".ToCharArray();
                    // Splits on '|'. Each part, including any empty part from adjacent separators,
                    // goes to CreateInfo and the result is added to a temporary list.
                    var infoCodes = code.Split(delimiter);
                    foreach (var infoCode in infoCodes)
                    {
                        recentUserInfos.Add(recentUserInfos.CreateInfo(infoCode));
                    }
                }

                // An entry is added only if no existing entry matches it on all twelve fields, so
                // repeated hand-overs do not create duplicates; the comparison is a nested loop
                // over both lists.
                for (int i = 0; i < recentUserInfos.Count; i++)
                {
                    var info = recentUserInfos[i];

                    bool isAlreadyContained = false;
                    for (int j = 0; j < RecentUserInfos.Count; j++)
                    {
                        var retInfo = RecentUserInfos[j];
                        if (retInfo.Product == info.Product &&
                            retInfo.Version == info.Version &&
                            retInfo.Build == info.Build &&
                            retInfo.ShellType == info.ShellType &&
                            retInfo.Bit == info.Bit &&
                            retInfo.Size == info.Size &&
                            retInfo.SerialNumber == info.SerialNumber &&
                            retInfo.MachineName == info.MachineName &&
                            retInfo.UserName == info.UserName &&
                            retInfo.AccountName == info.AccountName &&
                            retInfo.GUID == info.GUID &&
                            retInfo.Culture == info.Culture)
                        {
                            isAlreadyContained = true;
                            break;
                        }
                    }
                    if (!isAlreadyContained)
                    {
                        RecentUserInfos.Add(info);
                    }
                }
                GC.KeepAlive(this);
            }
        }

        //-----------------------------------------------------------------------------
        protected override void RemoveTakeOverRecentUserInfosAtSettings()
        {
            // Deletes the hand-over entry so it is merged only once.
            Settings.Remove(SaveRecentUserInfosKeyForDownConvert);
            GC.KeepAlive(this);
        }

        //-----------------------------------------------------------------------------
        protected override ReadResult ReadConvertForAcademicStyle(Stream stream, Stream contentStream)
        {
            var reader = new System.IO.BinaryReader(stream);
            var writer = new System.IO.BinaryWriter(contentStream);
            // The chunk count written by WriteConvertForAcademicStyle decides how many strings are
            // read; each one is Base64-decoded and XORed with a counter that carries across
            // chunks.
            long list_count = reader.ReadInt64();
            byte xorByte = 0;
            for (int i = 0; i < list_count; ++i)
            {
                string text = reader.ReadString();
                byte[] readBytes = Convert.FromBase64String(text);
                for (int j = 0; j < readBytes.Length; ++j)
                {
                    readBytes[j] = (byte)(readBytes[j] ^ xorByte);
                    xorByte++;
                }
                writer.Write(readBytes);
            }
            // Rewinds the output so the caller reads the restored content from the beginning.
            contentStream.Position = 0L;
            GC.KeepAlive(this);
            // Always reports NoError; failures surface only as exceptions from the reads or the
            // Base64 decoding.
            return ReadResult.NoError;
        }

        //-----------------------------------------------------------------------------
        protected override void WriteUserRecentInfosSection(Stream stream)
        {
            // With no list, nothing is written and the section body stays empty, which
            // ReadUserRecentInfosSection skips because sectionSize is 0.
            var recentUserInfos = RecentUserInfos;
            if (recentUserInfos != null)
            {
                // ReadUserRecentInfosSection checks for this prefix and ignores the section if it
                // is missing.
                string code = "[UserRecentInfos_Version_1]";

                for (int i = 0; i < recentUserInfos.Count; i++)
                {
                    var recentUserInfo = RecentUserInfos[i];
                    if (0 < i)
                    {
                        code += "|";
                    }
                    code += RecentUserInfos.CreateCode(recentUserInfo);
                }

                var encoding = new System.Text.UTF8Encoding();
                var textBytes = encoding.GetBytes(code);
                int textByteCount = textBytes.Length;
                // The key and IV come from the current Entities rather than from the file, so
                // reading can decrypt only if Entities holds the same ids when
                // ReadUserRecentInfosSection runs.
                var aesManaged = GenerateUserRecentAesManaged();
                var encryptor = aesManaged.CreateEncryptor(aesManaged.Key, aesManaged.IV);
                var encryptedBytes = encryptor.TransformFinalBlock(textBytes, 0, textByteCount);
                BinaryWriter writer = new BinaryWriter(stream);
                // Writes the bare ciphertext with no length prefix; its length is recovered from
                // the section bounds and passed in as sectionSize.
                writer.Write(encryptedBytes);
                GC.KeepAlive(this);
            }
        }

        //-----------------------------------------------------------------------------
        protected override void ReadUserRecentInfosSection(Stream stream, int sectionSize)
        {
            var reader = new BinaryReader(stream);
            // A size of 0 leaves RecentUserInfos untouched.
            if (sectionSize != 0)
            {
                var encryptedBytes = reader.ReadBytes(sectionSize);
                var aesManaged = GenerateUserRecentAesManaged();
                var decryptor = aesManaged.CreateDecryptor(aesManaged.Key, aesManaged.IV);
                // The whole section must be one padded ciphertext, because sectionSize is passed
                // straight to TransformFinalBlock.
                var decryptedBytes = decryptor.TransformFinalBlock(encryptedBytes, 0, sectionSize);
                var encoding = new System.Text.UTF8Encoding();
                var code = encoding.GetString(decryptedBytes, 0, decryptedBytes.Length);
                // An empty result or a missing prefix returns without replacing the current list.
                if (String.IsNullOrEmpty(code))
                {
                    GC.KeepAlive(this);
                    return;
                }
                var prefix = "[UserRecentInfos_Version_1]";
                if (!code.StartsWith(prefix))
                {
                    GC.KeepAlive(this);
                    return;
                }

                // A valid section replaces any existing list entirely rather than merging into it.
                RecentUserInfos = new Tools.RecentUserInfos();

                code = code.Substring(prefix.Length);
                char[] delimiter = "|".ToCharArray();
                var splitedInfoCodes = code.Split(delimiter);
                foreach (var infoCode in splitedInfoCodes)
                {
                    var info = RecentUserInfos.CreateInfo(infoCode);
                    // Codes that CreateInfo cannot turn into an entry are skipped.
                    if (info != null)
                    {
                        RecentUserInfos.Add(info);
                    }
                }
                GC.KeepAlive(this);
            }
        }

        //-----------------------------------------------------------------------------
        protected override AesManaged GenerateUserRecentAesManaged()
        {
            // These are the sixteen hexadecimal digit characters, so every IV and key byte is one
            // of them.
            byte[] codes = new byte[]
            {
                ((byte)'0'),
                ((byte)'1'),
                ((byte)'2'),
                ((byte)'3'),
                ((byte)'4'),
                ((byte)'5'),
                ((byte)'6'),
                ((byte)'7'),
                ((byte)'8'),
                ((byte)'9'),
                ((byte)'A'),
                ((byte)'B'),
                ((byte)'C'),
                ((byte)'D'),
                ((byte)'E'),
                ((byte)'F'),
            };
            // The stride between sampled ids is Entities.Count / 20. For example, 100 entities
            // give a stride of 5, and fewer than 20 give 0, so the same id is sampled repeatedly.
            uint index = ((uint)Entities.Count) / 20;
            var iv = new byte[16];
            var key = new byte[16];
            uint j = 0;
            for (int i = 0; i < 16; ++i)
            {
                // Moves j forward to the next id that Entities contains, starting from 0, so only
                // existing ids feed the key.
                if (!Entities.Contains(j))
                {
                    while (!Entities.Contains(++j)) ;
                }
                // The low 4 bits of j pick the IV character and the next 4 bits pick the key
                // character. For example, j = 0x2A gives 'A' for the IV and '2' for the key.
                iv[i] = codes[(j) & 15];
                key[i] = codes[(j >> 4) & 15];
                // After each sample, j jumps ahead by the stride, and the next iteration searches
                // forward from there.
                j += index;
            }
            // Both IV and key are 16 bytes, matching the 128-bit block and key sizes set here.
            var aesManaged = new AesManaged()
            {
                BlockSize = 128,
                KeySize = 128,
                IV = iv,
                Key = key,
            };
            GC.KeepAlive(this);
            return aesManaged;
        }
    }
}
