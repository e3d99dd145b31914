using System;
using System.IO;
using ValleLia.Tools;

namespace ValleLia.Databases
{
    /// <summary>
    /// 部材リストの書き込みクラス
    /// </summary>
    public class PartsSheetWriter : DictionaryWriter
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
        public PartsSheetWriter(int format, Stream stream) : base(format)
        {
            this.stream = stream;
        }

        /// <summary>
        /// 生成処理
        /// </summary>
        /// <param name="stream">ストリーム</param>
        public PartsSheetWriter(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// 開始処理
        /// </summary>
        public void Begin()
        {
            // A placeholder Int64 is reserved here. End overwrites it with the offset of the
            // column table, which is the layout PartsSheetReader.Begin expects.
            this.bakupPosition = this.stream.Position;
            BinaryWriter writer = new BinaryWriter(this.stream);
            //ポジションを残しながら終了ポジションに超いつ
            writer.Write(this.bakupPosition) ;
            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public void End()
        {
            // 現在のポジションを取得
            long currentPosition = stream.Position;

            //ポジションを戻す
            stream.Seek(this.bakupPosition, SeekOrigin.Begin);
            if (stream.Position != this.bakupPosition)
            {
                throw new IOException("シークエラー");
            }

            //実ポジションで上書き
            BinaryWriter writer = new BinaryWriter(stream);
            // The table offset is patched into the placeholder. The stream then goes back to the
            // end, where the column table is appended after the row data.
            writer.Write(currentPosition);

            // Flush is needed so the patched offset reaches the stream before the position moves
            // again.
            writer.Flush();

            // バックアップ位置にいどうする
            stream.Seek(currentPosition, SeekOrigin.Begin);
            if (stream.Position != currentPosition)
            {
                throw new IOException("シークエラー");
            }

            // データの列方向テーブルを書き込む
            base.WriteBuffer(writer);
        }

        /// <summary>
        /// データのフラッシュ
        /// </summary>
        public void WriteFlush()
        {
            // データライターを作成
            BinaryWriter writer = new BinaryWriter(this.stream);

            // データを書き込む
            base.WriteValues(writer);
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

            //インスタンスが抹消されないようにする
            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// ロングシーク
        /// </summary>
        /// <param name="position">ポジション</param>
        public void WriteSeek(long position)
        {
            // データライターを作成
            BinaryWriter writer = new BinaryWriter(this.stream);

            // データを書き込む
            writer.Write(position);

            // インスタンスが抹消されないようにする
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 出力処理
        /// </summary>
        /// <returns>
        /// true         : 成功
        /// false        : 失敗
        /// </returns>
        public bool WriteOld()
        {
            // データライターを作成
            BinaryWriter writer = new BinaryWriter(this.stream);

            // データの列方向テーブルを書き込む
            base.WriteBuffer(writer);

            // データの行方向テーブルを書き込む
            base.WriteValues(writer);

            // 処理成功
            return true;
        }
    }
}
