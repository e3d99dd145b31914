/*
 * Reads a binary design-symbol record whose first eight bytes hold the absolute offset of an
 * attribute block placed after the body. Begin reads that offset, loads the attribute block
 * through the base reader, remembers where the block ends, and returns to the body. The public
 * Read methods then parse the body, and End moves the stream past the attribute block so a
 * following record can be read. Begin must precede each body parse and End must follow it, since
 * both use the shared stream and the saved end position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Commands;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Shading;
using ValleLia.Commands.DWGdirect;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// ValvavanSymbolComponentコレクション読込みクラス
    /// </summary>
    public class DesignSymbolReaderForConvert : DictionaryReader
    {
        #region メンバー変数
        /// <summary>
        /// 読込みストリーム
        /// </summary>
        private Stream stream;
        /// <summary>
        /// 元のシークポジション
        /// </summary>
        private long bakupPosition;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="stream">読込みストリーム</param>
        public DesignSymbolReaderForConvert(Stream stream)
        {
            // The stream is read from its current position, so it must sit at the start of a
            // record and must support seeking.
            this.stream = stream;
        }
        #endregion

        #region protectedメンバー関数
        /// <summary>
        /// 読込み開始処理
        /// </summary>
        protected void Begin()
        {
            // position is where the body starts, just after the eight-byte offset; size is an
            // absolute offset from the stream start, not a length.
            long position, size;

            // バイナリーリーダー
            BinaryReader reader = new BinaryReader(this.stream);
            // 属性データサイズを取得
            size = reader.ReadInt64();
            // 現在のポジションを保存
            position = this.stream.Position;
            // 属性データポジションへシーク
            this.stream.Seek(size, SeekOrigin.Begin);
            // ポジション確認
            if (this.stream.Position != size)
            {
                // Thrown if the seek does not land exactly on the attribute offset.
                throw new IOException("SeekError");
            }
            // バイナリーデータ読込み
            base.ReadBuffer(reader);
            // シークポジションを再取得
            this.bakupPosition = this.stream.Position;
            // 元のシーク位置へシーク
            this.stream.Seek(position, SeekOrigin.Begin);
            // ポジション確認
            if (this.stream.Position != position)
            {
                throw new IOException("SeekError");
            }
            // GCによる回収を防止
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 終了処理
        /// </summary>
        protected void End()
        {
            // シーク位置を元に戻す
            stream.Seek(this.bakupPosition, SeekOrigin.Begin);
            // ポジション確認
            long current = bakupPosition;
            // For example, with an offset of 100 and a 40-byte attribute block, End leaves the
            // stream at 140, after the whole record.
            if (stream.Position != current)
            {
                throw new IOException("SeekError");
            }
        }
        #endregion

        #region publicメンバー関数
        /// <summary>
        /// DesignSymbolファイルヘッダー読込み
        /// </summary>
        public void Read()
        {
            this.Begin();
            // The reader is not disposed, because disposing a BinaryReader would also close the
            // shared stream.
            BinaryReader reader = new BinaryReader(this.stream);
            version = reader.ReadUInt32();
            this.End();
        }
        /// <summary>
        /// DesignSymbolリスト読込み
        /// </summary>
        /// <param name="symbolItems"></param>
        public void Read(ref List<DesignSymbolItemForConvert> symbolItems)
        {
            this.Begin();
            if (symbolItems == null)
            {
                // A caller may pass null to get a new list; an existing list is appended to, not
                // cleared.
                symbolItems = new List<DesignSymbolItemForConvert>();
            }
            BinaryReader reader = new BinaryReader(this.stream);
            version = reader.ReadUInt32();
            // A count of zero or less reads no items, leaving the list empty or unchanged.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // Each entry's attribute keys are prefixed with its index and a valvavan, as in "0." or
                // "1.".
                DesignSymbolItemForConvert cmp = this.Read(reader, string.Format("{0}.", i));
                symbolItems.Add(cmp);
            }
            this.End();
        }
        /// <summary>
        /// DesignSymbol読込み
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected DesignSymbolItemForConvert Read(BinaryReader reader, string key)
        {
            DesignSymbolItemForConvert symbolItem = new DesignSymbolItemForConvert();
            // ReadValues consumes this item's values from the body before symbolItem.Read is given
            // this reader and the key prefix.
            base.ReadValues(reader);
            symbolItem.Read(this, key);
            return symbolItem;
        }
        #endregion
    }
}
