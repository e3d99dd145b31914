/*
 * Reads a parts sheet from a stream through the DictionaryReader base, in the layout
 * PartsSheetWriter produces: an Int64 offset, the row values, then the column table at that
 * offset. Begin reads the offset, jumps there, loads the table with ReadBuffer, records where the
 * table ends and returns to just after the offset. ReadFlush then reads values with ReadValues,
 * and End moves the stream past the table. ReadOld reads the layout where the table comes first
 * and the values follow with no offset. The stream position is the only shared state, so these
 * calls must run in that order.
 */
using System;
using System.IO;
using ValleLia.Tools;

namespace ValleLia.Databases
{
    /// <summary>
    /// 部材リストの読み込みクラス
    /// </summary>
    public class PartsSheetReader : DictionaryReader
    {
        /// <summary>
        /// ストリーム
        /// </summary>
        private Stream stream;

        /// <summary>
        /// バックアップ用位置情報
        /// </summary>
        private long bakupPosition;

        /// <summary>
        /// 生成処理
        /// </summary>
        /// <param name="format">形式</param>
        /// <param name="stream">ストリーム</param>
        public PartsSheetReader(int format, Stream stream) : base(format)
        {
            this.stream = stream;
        }

        /// <summary>
        /// 生成処理
        /// </summary>
        /// <param name="stream">ストリーム</param>
        public PartsSheetReader(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// ストリーム
        /// </summary>
        public Stream Stream
        {
            get
            {
                return this.stream;
            }
        }

        /// <summary>
        /// 開始処理
        /// </summary>
        public void Begin()
        {
            // データリーダを作成
            BinaryReader reader = new BinaryReader(this.stream);

            // データの先頭を読み込んで
            long position = reader.ReadInt64();

            // 現在のポジションを保存し
            long currentPosition = stream.Position;

            // テーブルの先頭にシークして
            stream.Seek(position, SeekOrigin.Begin);
            long seek;
            seek = stream.Position;

            // If Position does not equal the requested offset after Seek, Begin stops with
            // IOException before reading anything.
            if (seek != position)
            {
                throw new IOException("シークエラー");
            }

            // データの列方向テーブルを読み込む
            base.ReadBuffer(reader);

            // 終了時に戻るポジションを取得
            this.bakupPosition = stream.Position;

            // シークを元に戻す
            stream.Seek(currentPosition, SeekOrigin.Begin);
            // Returning to just after the offset field leaves the stream at the first row value,
            // ready for ReadFlush.
            seek = stream.Position;
            if (seek != currentPosition)
            {
                throw new IOException("シークエラー");
            }

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public void End()
        {
            //ポジションを終了時ポジションに戻す
            stream.Seek(this.bakupPosition, SeekOrigin.Begin);

            long seek;
            seek = stream.Position;
            // End jumps to the table end that Begin recorded, so reading continues after the whole
            // sheet. Without a prior Begin, bakupPosition is still 0.
            if (seek != this.bakupPosition)
            {
                throw new IOException("シークエラー");
            }
        }

        /// <summary>
        /// フラッシュ
        /// </summary>
        public void ReadFlush()
        {
            // データリーダを作成
            BinaryReader reader = new BinaryReader(this.stream);

            // データを読み込む
            base.ReadValues(reader);
        }

        /// <summary>
        /// シーク
        /// </summary>
        /// <param name="position">ポジション</param>
        public void ReadSeek(ref long position)
        {
            // データリーダを作成
            BinaryReader reader = new BinaryReader(this.stream);

            // データの先頭を読み込んで
            position = reader.ReadInt64();

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);
        }

        /// <summary>
        /// シーク
        /// </summary>
        /// <param name="position">ポジション</param>
        /// <returns>結果</returns>
        public bool Seek(long position)
        {
            // シーク
            this.stream.Seek(position, SeekOrigin.Begin);

            // ポジションをチェックして結果を取得する
            bool result = (stream.Position == position);

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);

            // A position mismatch is reported as false rather than thrown, unlike Begin and End.
            return result;
        }

        /// <summary>
        /// ストリームのクローズ
        /// </summary>
        public void StreamClose()
        {
            if (this.stream != null)
            {
                this.stream.Close();
                // The field is set to null after closing, so a second call does nothing.
                this.stream = null;
            }
        }

        /// <summary>
        /// 2014バージョンまで。入力処理
        /// </summary>
        /// <returns>
        /// true         : 成功
        /// false        : 失敗
        /// </returns>
        public bool ReadOld()
        {
            // データリーダを作成
            BinaryReader reader = new BinaryReader(this.stream);

            // データの先頭を読み込んで列方向テーブルを読む
            base.ReadBuffer(reader);

            // データの行方向テーブルを読み込む
            base.ReadValues(reader);

            // 処理成功
            return true;
        }
    }
}
