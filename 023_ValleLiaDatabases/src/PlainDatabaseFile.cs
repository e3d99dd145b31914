using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ValleLia.Tools;

namespace ValleLia.Databases
{
    /// <summary>
    /// The drawing file container that DatabaseFile writes its sections into, in the plainest
    /// form that reads back what was written (no encryption): a header (the signature, the
    /// database version and the academic-style flag), then the sections, each its name, the
    /// stream position where it ends and its content, then an empty name that ends the file.
    /// </summary>
    public class PlainDatabaseFile : DatabaseFile
    {
        private static readonly byte[] Signature = Encoding.ASCII.GetBytes("VLDB");

        /// <summary>
        /// The database version written: sections in the current layouts (0x0200 and up), the
        /// user history in its own section (0x0202 and up).
        /// </summary>
        public const uint FileDatabaseVersion = 0x0300;

        protected override void BeginWriteDatabase(Stream stream, bool isAsAcademicStyle, ref uint databaseVersion, ref AesManaged aesManaged)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(Signature);
            writer.Write(FileDatabaseVersion);
            writer.Write(isAsAcademicStyle);
            writer.Flush();
            databaseVersion = FileDatabaseVersion;
            aesManaged = null;
        }

        protected override void EndWriteDatabase(Stream stream, AesManaged aesManaged)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(string.Empty);
            writer.Flush();
        }

        /// <summary>
        /// Null (the file is not read) when the stream does not start with the signature or holds
        /// a newer database version.
        /// </summary>
        protected override Stream BeginReadDatabase(Stream stream, SourceType sourceType, ref bool isAsAcademicStyle, ref uint databaseVersion, ref AesManaged aesManaged)
        {
            BinaryReader reader = new BinaryReader(stream);
            byte[] signature = reader.ReadBytes(Signature.Length);
            if (signature.Length != Signature.Length)
            {
                return null;
            }
            for (int i = 0; i < Signature.Length; i++)
            {
                if (signature[i] != Signature[i])
                {
                    return null;
                }
            }
            databaseVersion = reader.ReadUInt32();
            if (databaseVersion > FileDatabaseVersion)
            {
                return null;
            }
            isAsAcademicStyle = reader.ReadBoolean();
            aesManaged = null;
            return stream;
        }

        /// <summary>
        /// Writes the name and room for the end position; returns where that room is.
        /// </summary>
        protected override long BeginWriteSection(Stream stream, string sectionName, bool isAsAcademicStyle, AesManaged aesManaged)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(sectionName);
            writer.Flush();
            long position = stream.Position;
            writer.Write(0L);
            writer.Flush();
            return position;
        }

        protected override void EndWriteSection(Stream stream, long position, AesManaged aesManaged)
        {
            long end = stream.Position;
            stream.Seek(position, SeekOrigin.Begin);
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(end);
            writer.Flush();
            stream.Seek(end, SeekOrigin.Begin);
        }

        /// <summary>
        /// Reads the next section's name; returns where the section ends, or 0 after the last.
        /// </summary>
        protected override long BeginReadSection(Stream stream, bool isAsAcademicStyle, ref string sectionName, AesManaged aesManaged)
        {
            if (stream.Position >= stream.Length)
            {
                return 0;
            }
            BinaryReader reader = new BinaryReader(stream);
            sectionName = reader.ReadString();
            if (string.IsNullOrEmpty(sectionName))
            {
                return 0;
            }
            return reader.ReadInt64();
        }

        /// <summary>
        /// Goes to the end of the section, so a section read in part (or not at all) is passed.
        /// </summary>
        protected override void EndReadSection(Stream stream, long position, AesManaged aesManaged)
        {
            stream.Seek(position, SeekOrigin.Begin);
        }

        /// <summary>
        /// Older layouts keep the user history in the settings.
        /// </summary>
        protected override void WriteRecentUserInfosToSettingsForDownConvert()
        {
            this.RecentUserInfos.Save(this.Settings);
        }

        /// <summary>
        /// The academic style keeps the content as it is.
        /// </summary>
        protected override void WriteConvertForAcademicStyle(Stream stream, Stream contentStream)
        {
            contentStream.Position = 0;
            contentStream.CopyTo(stream);
        }

        protected override ReadResult ReadConvertForAcademicStyle(Stream stream, Stream contentStream)
        {
            stream.CopyTo(contentStream);
            contentStream.Position = 0;
            return ReadResult.Success;
        }

        /// <summary>
        /// A drawing read without a user history section gets an empty history.
        /// </summary>
        protected override void ReadCheckRecentUserInfos()
        {
            if (this.RecentUserInfos == null)
            {
                this.RecentUserInfos = new RecentUserInfos();
            }
        }

        /// <summary>
        /// A history kept in the settings (older layouts) is taken over when the file had no
        /// history section.
        /// </summary>
        protected override void ReadTakeOverRecentUserInfosAtSettings()
        {
            if (this.RecentUserInfos == null)
            {
                this.RecentUserInfos = new RecentUserInfos();
                if (this.Settings != null)
                {
                    this.RecentUserInfos.Load(this.Settings);
                }
            }
        }

        protected override void RemoveTakeOverRecentUserInfosAtSettings()
        {
            this.Settings.RemoveStartsWith("RecentUserInfos.");
        }

        /// <summary>
        /// The user history is not encrypted in this format.
        /// </summary>
        protected override AesManaged GenerateUserRecentAesManaged()
        {
            return null;
        }

        protected override void WriteUserRecentInfosSection(Stream stream)
        {
            SettingsProvider provider = new SettingsProvider();
            if (this.RecentUserInfos != null)
            {
                this.RecentUserInfos.Save(provider);
            }
            provider.Write(stream);
        }

        protected override void ReadUserRecentInfosSection(Stream stream, int sectionSize)
        {
            SettingsProvider provider = new SettingsProvider();
            provider.Read(stream);
            RecentUserInfos infos = new RecentUserInfos();
            infos.Load(provider);
            this.RecentUserInfos = infos;
        }
    }

    /// <summary>
    /// The database part's classes that the program creates through Application.ProtectedClassManager.
    /// </summary>
    public class DatabaseProtectedClassManager : ProtectedClassManager
    {
        public override DatabaseFile NewDatabaseFile()
        {
            return new PlainDatabaseFile();
        }
    }
}
