/*
 * Collects the existing entity IDs to delete, the entities to add, an ID-to-container map, and
 * optional attached data such as settings, parts sheets, scenes, calculations, PDFs and embedded
 * images, and moves all of it through a stream. Callers fill the object through the Add methods,
 * the collection getters and the public fields. Save then writes a header whose 16-bit mask
 * records which parts are present, followed by each present part. Load reads the same layout back
 * and resets every part whose bit is clear. Save and Load must agree on the order of the parts,
 * since nothing in the stream marks where one part ends.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ValleLia.Databases {
    /// <summary>
    /// 一時実体データ（ファイルで保持する）
    /// <para>１．Insert/Paste/Clone/Inside/External/it/parallel の実体核</para>
    /// <para>２．変更が許されない多重定義ブロック等</para>
    /// <para>☆多重定義を許さないものは、ブロック定義（繰返しになる部品等）だけに絞る。図面枠、ハッチ等は、対象外とし、履歴主体の実体（面取、ミラー、丸め、コピー等）が制御する。</para>
    /// <para>☆内部，外部は、核が互いに参照しあっている可能性がある。</para>
    /// <para>☆核の参照している実体群を全て取込み、次に、参照の多重定義を一掃してから、図面に貼付ける必要がある。</para>
    /// <para>☆クローンコマンドを実行すると、ブロック定義が、CAD内に二つ存在する型になる。</para>
    /// </summary>
    [Serializable()]
    // 実体コアだけなので、参照は多重引用可能。参照側の実体IDを含む。
    public class TemporaryEntities {
        //既存実体の削除ID一覧
        private List<uint> deleteIDs;
        //追加実体一覧（挿入図面内のIDは参照情報からリマップして貼付ける）
        private DbEntities entities;
        //帰属コンテナID情報（cloneのみ。migrateは、実体側に持ってゆく）
        //（ファイルへはsetで赴き、難しい。ひとつに合流させる作戦）
        private Dictionary<uint, uint> containerIDs;

        /// <summary>
        /// カレントレイアウト (単位) ブロックFRAMEのID等
        ///  -1 が都合悪い
        /// </summary>
        public uint CurrentLayoutID;
        /// <summary>
        /// 実体の名前辞書とのIDのズレを防止するため
        /// </summary>
        public uint NewEntityID;

        /// <summary>
        /// 作成（余計に作成しない工夫無し）が面倒で、外部のものを使いまわす。
        /// </summary>
        public ValleLia.Tools.ExternalReferenceSetting ExternalReferenceSetting;
        /// <summary>
        /// 同単位
        /// </summary>
        public ValleLia.Tools.InfiPointsSetting InfiPointsSetting;
        /// <summary>
        /// 同単位
        /// </summary>
        public ValleLia.Tools.SettingsProvider Settings;
        /// <summary>
        /// シーンを含める
        /// </summary>
        public ValleLia.Shading.MovieScenes MovieScenes;
        /// <summary>
        /// シーンを含める
        /// </summary>
        public ValleLia.Shading.Scenes Scenes;
        /// <summary>
        /// 部品表
        /// </summary>
        public PartsSheets PartsSheets;
        /// <summary>
        /// カルキュレーション
        /// </summary>
        public ValleLia.Tools.Calculations Calculations;
        /// <summary>
        /// PDF
        /// </summary>
        public ValleLia.Tools.PDFDocuments PDFDocuments;
        /// <summary>
        /// 埋め込まれた画像
        /// </summary>
        public ValleLia.Tools.EmbeddedImagesInfo EmbeddedImagesInfo;
        /// <summary>
        /// パレートでクローンではない通常のペーストで、ドキュメントIDは一つ
        /// </summary>
        public bool UpdateFrameExternalReferenceSetting;
        /// <summary>
        /// ペーストで既存の外部参照で読込む
        /// </summary>
        public bool ReloadFrameExternalReferenceDatabases;
        /// <summary>
        /// データベースのドキュメントGUID
        /// </summary>
        public string DocumentGUID;
        /// <summary>
        /// データベースのドキュメントリビジョンGUID
        /// </summary>
        public string DocumentRevisionGUID;

        /// <summary>
        /// 構築
        /// </summary>
        public TemporaryEntities() : base() {
            // Creates all three collections here, so the getters, the Add methods, Save and Load
            // never see them null.
            this.deleteIDs = new List<uint>();
            this.entities = new DbEntities();
            this.containerIDs = new Dictionary<uint, uint>();
        }
        /// <summary>
        /// 削除ID取得
        /// </summary>
        public List<uint> DeleteIDs {
            get {
                // Returns the live list, not a copy, so IDs a caller adds through it are written
                // by Save just like those added through AddDeleteID.
                return (this.deleteIDs);
            }
        }
        /// <summary>
        /// 実体群設定
        /// </summary>
        public DbEntities Entities {
            get {
                // Returns the current collection. When bit 1 is set, Load clears this instance and
                // then replaces it with a new one, so a reference taken before Load ends up
                // holding the cleared old collection.
                return (this.entities);
            }
        }
        /// <summary>
        /// 格納コンテナID取得
        /// </summary>
        public Dictionary<uint, uint> ContainerIDs {
            get {
                return (this.containerIDs);
            }
        }

        /// <summary>
        /// 削除ID追加
        /// </summary>
        public void AddDeleteID(uint id) {
            this.deleteIDs.Add(id);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 実体追加
        /// </summary>
        public void AddEntity(DbEntity entity) {
            this.entities.Add(entity);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 格納コンテナID追加
        /// </summary>
        public void AddContainerID(uint id, uint containerID) {
            // Uses the indexer, so adding an id that already has a container replaces the earlier
            // container instead of throwing.
            this.containerIDs[id] = containerID;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 一時ファイルへ情報を書き出す (one record, in the layout Load reads: a zero byte, the
        /// version, the mask of the parts present, then each present part in mask-bit order).
        /// </summary>
        public void Save(Stream stream) {
            // The writer is not disposed, which leaves the stream open for the caller and for the
            // part writers below that write to it directly.
            BinaryWriter writer = new BinaryWriter(stream);
            // Each bit marks one part as present: for example, entities plus parts sheets give 1 |
            // 16 = 17. Bits 512 and 1024 hold the two flags themselves and have no data after the
            // header.
            UInt16 mask = 0;
            if (this.entities.Count > 0) mask |= 1;
            if (this.deleteIDs.Count > 0) mask |= 2;
            if (this.ExternalReferenceSetting != null) mask |= 4;
            if (this.Settings != null) mask |= 8;
            if (this.PartsSheets != null) mask |= 16;
            if (this.MovieScenes != null) mask |= 32;
            if (this.Scenes != null) mask |= 64;
            if (this.Calculations != null) mask |= 128;
            if (this.containerIDs.Count > 0) mask |= 256;
            if (this.UpdateFrameExternalReferenceSetting) mask |= 512;
            if (this.ReloadFrameExternalReferenceDatabases) mask |= 1024;
            if (this.PDFDocuments != null) mask |= 2048;
            if (this.EmbeddedImagesInfo != null) mask |= 4096;
            if (this.InfiPointsSetting != null) mask |= 8192;
            // The leading zero byte tells Load that a version and a 16-bit mask follow; Load reads
            // any non-zero first byte as the mask itself, with version 0.
            writer.Write((byte)0);
            writer.Write(Application.Info.Version);
            writer.Write(mask);
            writer.Write(this.NewEntityID);
            writer.Write(this.CurrentLayoutID);
            // Null GUIDs are written as empty strings, so after Load they come back as empty
            // strings, not null.
            writer.Write(this.DocumentGUID ?? string.Empty);
            writer.Write(this.DocumentRevisionGUID ?? string.Empty);
            // Flushes the header into the stream before the part writers below write to the same
            // stream without going through this writer.
            writer.Flush();
            // Parts follow in a fixed order by mask bit: 16, 8, 4, 8192, 32, 64, 128, 2048, 4096,
            // 2, 1, 256. Load reads them in this same order, so a new part must be added at the
            // same place in both methods.
            if ((mask & 16) == 16) this.PartsSheets.SaveCacheSheets(1, stream);
            if ((mask & 8) == 8) this.Settings.Write(stream);
            if ((mask & 4) == 4) this.ExternalReferenceSetting.Write(stream);
            if ((mask & 8192) == 8192) this.InfiPointsSetting.Write(stream);
            if ((mask & 32) == 32) {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                formatter.Serialize(stream, this.MovieScenes);
            }
            if ((mask & 64) == 64) new ValleLia.Shading.ScenesWriter(stream).Write(this.Scenes);
            if ((mask & 128) == 128) this.Calculations.Write(stream);
            if ((mask & 2048) == 2048) this.PDFDocuments.TemporaryWrite(stream);
            if ((mask & 4096) == 4096) this.EmbeddedImagesInfo.TemporaryWrite(stream);
            if ((mask & 2) == 2) {
                // Delete IDs are written as a 32-bit count followed by that many 32-bit IDs.
                writer.Write(this.deleteIDs.Count);
                foreach (uint id in this.deleteIDs) writer.Write(id);
                writer.Flush();
            }
            // Entities come after the delete IDs and before the container map. The first argument
            // 1 matches the one Load passes to EntityReader.
            if ((mask & 1) == 1) new EntityWriter(1, stream, null, null).Write(this.entities, false);
            if ((mask & 256) == 256) {
                // The container map is written as a count followed by key and value pairs, in
                // dictionary enumeration order.
                writer.Write(this.containerIDs.Count);
                foreach (KeyValuePair<uint, uint> pair in this.containerIDs) {
                    writer.Write(pair.Key);
                    writer.Write(pair.Value);
                }
            }
            writer.Flush();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 一時ファイルから情報を取り込む
        /// </summary>
        public void Load(Stream stream) {
            BinaryReader reader = new BinaryReader(stream);
            int i, nH;
            uint id, id1;
            int nD, c;
            UInt16 mask;
            // A zero first byte starts the current header. Any other value is taken as the mask of
            // a layout without a version field; then only bits 1 to 128 can be set, and version 0
            // is passed to the readers that take a version.
            byte flg = reader.ReadByte();
            uint version;
            if (flg == 0) {
                version = reader.ReadUInt32();
                mask = (ushort)reader.ReadUInt16();
            } else {
                mask = flg;
                version = 0;
            }
            // These four header fields are always read, whichever mask bits are set.
            this.NewEntityID = reader.ReadUInt32();
            this.CurrentLayoutID = reader.ReadUInt32();
            this.DocumentGUID = reader.ReadString();
            this.DocumentRevisionGUID = reader.ReadString();
            // Every optional part is either rebuilt from the stream or set to null, so nothing
            // from the earlier contents of this object survives Load.
            if ((mask & 16) == 16) {
                PartsSheets cashSheets = new PartsSheets();
                this.PartsSheets = cashSheets;
                cashSheets.LoadCacheSheets(1, stream);
            } else {
                this.PartsSheets = null;
            }
            if ((mask & 8) == 8) {
                ValleLia.Tools.SettingsProvider settings = new ValleLia.Tools.SettingsProvider();
                this.Settings = settings;
                settings.Read(stream);
            } else {
                this.Settings = null;
            }
            // Only the external reference setting and the InfiPoints setting receive the version
            // read above.
            if ((mask & 4) == 4) {
                ValleLia.Tools.ExternalReferenceSetting setting = new ValleLia.Tools.ExternalReferenceSetting();
                this.ExternalReferenceSetting = setting;
                setting.Read(stream, version);
            } else {
                this.ExternalReferenceSetting = null;
            }
            if ((mask & 8192) == 8192) {
                ValleLia.Tools.InfiPointsSetting setting = new ValleLia.Tools.InfiPointsSetting();
                this.InfiPointsSetting = setting;
                setting.Read(stream, version);
            } else {
                this.InfiPointsSetting = null;
            }
            if ((mask & 32) == 32) {
                // MovieScenes is the only part restored through BinaryFormatter, matching Save;
                // the cast throws if the stream holds a different type.
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                object obj3 = formatter.Deserialize(stream);
                this.MovieScenes = (ValleLia.Shading.MovieScenes)obj3;
            } else {
                this.MovieScenes = null;
            }
            if ((mask & 64) == 64) {
                ValleLia.Shading.ScenesReader reader2 = new ValleLia.Shading.ScenesReader(stream);
                this.Scenes = reader2.Read();
            } else {
                this.Scenes = null;
            }
            if ((mask & 128) == 128) {
                ValleLia.Tools.Calculations cals = new ValleLia.Tools.Calculations();
                this.Calculations = cals;
                cals.Read(stream);
            } else {
                this.Calculations = null;
            }
            if ((mask & 2048) == 2048) {
                ValleLia.Tools.PDFDocuments pdfs = new ValleLia.Tools.PDFDocuments();
                this.PDFDocuments = pdfs;
                pdfs.TemporaryRead(stream);
            } else {
                this.PDFDocuments = null;
            }
            if ((mask & 4096) == 4096) {
                ValleLia.Tools.EmbeddedImagesInfo images = new ValleLia.Tools.EmbeddedImagesInfo();
                this.EmbeddedImagesInfo = images;
                images.TemporaryRead(stream);
            } else {
                this.EmbeddedImagesInfo = null;
            }
            // Collections are emptied before reading, so a clear bit leaves them empty rather than
            // holding earlier IDs.
            this.deleteIDs.Clear();
            if ((mask & 2) == 2) {
                nD = reader.ReadInt32();
                // The do-while is guarded by this count check, so a count of zero or less reads
                // nothing.
                if (0 < nD) {
                    c = nD;
                    do {
                        id = reader.ReadUInt32();
                        this.deleteIDs.Add(id);
                        c--;
                    } while (0 < c);
                }
            }
            this.entities.Clear();
            if ((mask & 1) == 1) {
                EntityReader reader1;
                reader1 = new EntityReader(1, stream, null, null);
                // The result of the reader replaces the collection, so the instance cleared just
                // above is dropped.
                this.entities = reader1.Read(true);
            }
            this.containerIDs.Clear();
            if ((mask & 256) == 256) {
                nH = reader.ReadInt32();
                if (0 < nH) {
                    i = nH;
                    do {
                        id = reader.ReadUInt32();
                        id1 = reader.ReadUInt32();
                        // Because this uses indexer assignment, a repeated key keeps the last
                        // container read for it.
                        this.containerIDs[id] = id1;
                        i--;
                    } while (0 < i);
                }
            }
            // Both flags are reset first and then set only from their mask bits. The single-byte
            // header form never sets them, since both bits lie above 255.
            this.UpdateFrameExternalReferenceSetting = false;
            if ((mask & 512) == 512) {
                this.UpdateFrameExternalReferenceSetting = true;
            }
            this.ReloadFrameExternalReferenceDatabases = false;
            if ((mask & 1024) == 1024) {
                this.ReloadFrameExternalReferenceDatabases = true;
            }
        }
    }
}
