using System;

namespace ValleLia.Tools
{
    public unsafe partial class AVICreator
    {
        /// <summary>
        /// IAVIFile 構造体へのアドレス
        /// </summary>
        IAVIFile* pAVIFile;

        /// <summary>
        /// IAVIStream 構造体へのアドレス
        /// </summary>
        IAVIStream* pAVIStream;

        /// <summary>
        /// BITMAPINFOHEADER 構造体へのアドレス
        /// </summary>
        tagBITMAPINFOHEADER* pBitmapInfoHeader;

        /// <summary>
        /// 圧縮形式を表す列挙型
        /// </summary>
        public enum CompressTypes
        {
            /// <summary>
            /// 非圧縮
            /// </summary>
            Non,

            /// <summary>
            /// Microsoft Video 1 形式
            /// </summary>
            MSVC,

            /// <summary>
            /// CVID and IYUV carry no doc comment. They are chosen through the other Open overload,
            /// which takes CompressTypes.
            /// </summary>
            CVID,

            IYUV,
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AVICreator()
        {
            this.pAVIFile = null;
            this.pAVIStream = null;
            this.pBitmapInfoHeader = null;
        }

        /// <summary>
        /// 動画の作成準備を行う
        /// </summary>
        /// <param name="filename">出力ファイル名</param>
        /// <param name="width">フレームの幅</param>
        /// <param name="height">フレームの高さ</param>
        /// <param name="rate">ビットマップの展開速度( FrameCount 枚に対する秒単位の速度)</param>
        /// <param name="frameCount">動画に埋め込むビットマップの数</param>
        /// <param name="compressQuality">動画の圧縮品質</param>
        /// <returns>動画の作成に成功したかどうか</returns>
        public bool Open(string filename, int width, int height, int rate, int frameCount, int compressQuality)
        {
            // This overload always uses MSVC compression.
            return this.Open(filename, width, height, rate, frameCount, CompressTypes.MSVC, compressQuality);
        }

        /// <summary>
        /// 動画の作成終了 & リソースの開放を行う
        /// </summary>
        public void Close()
        {
            if (pBitmapInfoHeader != null)
            {
                KERNEL32.GlobalFree((void*)pBitmapInfoHeader);
                pBitmapInfoHeader = null;
            }
            if (pAVIStream != null)
            {
                IAvifile.AVIStreamRelease(pAVIStream);
                pAVIStream = null;
            }
            if (pAVIFile != null)
            {
                IAvifile.AVIFileRelease(pAVIFile);
                pAVIFile = null;
            }
            // AVIFileExit is called even if Open never ran or failed, so every call to Close ends
            // one library session.
            IAvifile.AVIFileExit();
            // Keeps this object reachable until the native release calls above have finished.
            GC.KeepAlive(this);
        }
    }
}
