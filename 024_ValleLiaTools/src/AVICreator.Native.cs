/*
 * Declares the Video for Windows (avifil32) and kernel32 interop that AVICreator uses, and the
 * Open step that sets up an AVI file for writing. Open initializes the library, creates the file,
 * and adds a video stream sized for 24-bit frames. It can wrap that stream in a compressed stream,
 * then sets the stream format from a BITMAPINFOHEADER held in GlobalAlloc memory. The results are
 * kept in pAVIFile, pAVIStream and pBitmapInfoHeader for the class's writing and closing code. Any
 * failing step calls Close and returns false.
 */
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    /// <summary>AVIFile 関数（avifil32.dll, Video for Windows）で扱うファイルのハンドル</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct IAVIFile { IntPtr handle; }

    /// <summary>AVIFile 関数で扱うストリームのハンドル</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct IAVIStream { IntPtr handle; }

    /// <summary>BITMAPINFOHEADER</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tagBITMAPINFOHEADER
    {
        /// <summary>
        /// Field order and types follow the Win32 BITMAPINFOHEADER, so sizeof gives 40 bytes
        /// (4+4+4+2+2+4+4+4+4+4+4).
        /// </summary>
        public uint biSize;
        public int biWidth;
        public int biHeight;
        public ushort biPlanes;
        public ushort biBitCount;
        public uint biCompression;
        public uint biSizeImage;
        public int biXPelsPerMeter;
        public int biYPelsPerMeter;
        public uint biClrUsed;
        public uint biClrImportant;
    }

    /// <summary>kernel32 のメモリ関数</summary>
    internal static unsafe class KERNEL32
    {
        /// <summary>
        /// Returns the block as a raw pointer so the header struct can be written through it
        /// directly.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern void* GlobalAlloc(uint flags, UIntPtr bytes);

        [DllImport("kernel32.dll")]
        public static extern void* GlobalFree(void* memory);
    }

    /// <summary>avifil32 の関数</summary>
    internal static unsafe class IAvifile
    {
        /// <summary>
        /// The RECT of the native struct is flattened into four ints, and szName is an inline
        /// buffer of 64 UTF-16 characters because CharSet is Unicode.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct AVISTREAMINFOW
        {
            public uint fccType, fccHandler, dwFlags, dwCaps;
            public ushort wPriority, wLanguage;
            public uint dwScale, dwRate, dwStart, dwLength, dwInitialFrames, dwSuggestedBufferSize, dwQuality, dwSampleSize;
            public int left, top, right, bottom;
            public uint dwEditCount, dwFormatChangeCount;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string szName;
        }

        /// <summary>
        /// Created with new in Open, so every field not set there, including lpFormat and lpParms,
        /// is zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct AVICOMPRESSOPTIONS
        {
            public uint fccType, fccHandler, dwKeyFrameEvery, dwQuality, dwBytesPerSecond, dwFlags;
            public IntPtr lpFormat;
            public uint cbFormat;
            public IntPtr lpParms;
            public uint cbParms, dwInterleaveEvery;
        }

        [DllImport("avifil32.dll")] public static extern void AVIFileInit();
        [DllImport("avifil32.dll")] public static extern void AVIFileExit();
        [DllImport("avifil32.dll", CharSet = CharSet.Unicode)] public static extern int AVIFileOpenW(IAVIFile** file, string fileName, uint mode, IntPtr handler);
        [DllImport("avifil32.dll")] public static extern int AVIFileCreateStreamW(IAVIFile* file, IAVIStream** stream, ref AVISTREAMINFOW info);
        [DllImport("avifil32.dll")] public static extern int AVIMakeCompressedStream(IAVIStream** compressed, IAVIStream* source, ref AVICOMPRESSOPTIONS options, IntPtr handler);
        [DllImport("avifil32.dll")] public static extern int AVIStreamSetFormat(IAVIStream* stream, int position, void* format, int formatSize);
        [DllImport("avifil32.dll")] public static extern uint AVIStreamRelease(IAVIStream* stream);
        [DllImport("avifil32.dll")] public static extern uint AVIFileRelease(IAVIFile* file);
    }

    public unsafe partial class AVICreator
    {
        /// <summary>
        /// Packs four characters little-endian, first character in the lowest byte; shifts bind
        /// tighter than |, so no parentheses are needed.
        /// </summary>
        private static uint FourCC(string code) { return (uint)(code[0] | code[1] << 8 | code[2] << 16 | code[3] << 24); }

        /// <summary>
        /// 動画の作成準備を行う：ファイルを作り、24ビットのフレームを受けるストリームを（指定があれば圧縮して）用意する。
        /// </summary>
        public bool Open(string filename, int width, int height, int rate, int frameCount, CompressTypes compressType, int compressQuality)
        {
            // GPTR asks for fixed, zero-filled memory, so header fields not set below, such as
            // biCompression, stay 0 (uncompressed RGB).
            const uint OF_WRITE = 0x0001, OF_CREATE = 0x1000, GPTR = 0x0040;
            IAvifile.AVIFileInit();
            IAVIFile* file = null;
            // pAVIFile is assigned only after the open succeeds, so Close never sees a half-opened
            // file.
            if (IAvifile.AVIFileOpenW(&file, filename, OF_WRITE | OF_CREATE, IntPtr.Zero) != 0) { Close(); return false; }
            pAVIFile = file;

            // Rounds a 24-bit row up to a multiple of 4 bytes; for width 10, 30 + 3 = 33, and 33 &
            // ~3 = 32.
            int stride = (width * 3 + 3) & ~3;
            IAvifile.AVISTREAMINFOW info = new IAvifile.AVISTREAMINFOW();
            info.fccType = FourCC("vids");
            // Both values are clamped to at least 1 so zero or negative arguments never reach the
            // stream header.
            info.dwScale = (uint)System.Math.Max(1, rate);
            info.dwRate = (uint)System.Math.Max(1, frameCount);
            info.dwSuggestedBufferSize = (uint)(stride * height);
            info.right = width;
            info.bottom = height;
            IAVIStream* stream = null;
            if (IAvifile.AVIFileCreateStreamW(pAVIFile, &stream, ref info) != 0) { Close(); return false; }

            if (compressType != CompressTypes.Non)
            {
                IAvifile.AVICOMPRESSOPTIONS options = new IAvifile.AVICOMPRESSOPTIONS();
                options.fccType = FourCC("vids");
                // MSVC is named explicitly; any other type uses its enum name as the
                // four-character code.
                options.fccHandler = FourCC(compressType == CompressTypes.MSVC ? "MSVC" : compressType.ToString());
                options.dwQuality = (uint)compressQuality;
                IAVIStream* compressed = null;
                int result = IAvifile.AVIMakeCompressedStream(&compressed, stream, ref options, IntPtr.Zero);
                // The local reference to the uncompressed stream is released on both outcomes, so
                // after this point only the compressed stream is held.
                IAvifile.AVIStreamRelease(stream);
                if (result != 0) { Close(); return false; }
                stream = compressed;
            }
            // pAVIStream is set only once the final stream exists, so the header-allocation and
            // format steps below write through it.
            pAVIStream = stream;

            pBitmapInfoHeader = (tagBITMAPINFOHEADER*)KERNEL32.GlobalAlloc(GPTR, (UIntPtr)(uint)sizeof(tagBITMAPINFOHEADER));
            if (pBitmapInfoHeader == null) { Close(); return false; }
            pBitmapInfoHeader->biSize = (uint)sizeof(tagBITMAPINFOHEADER);
            pBitmapInfoHeader->biWidth = width;
            pBitmapInfoHeader->biHeight = height;
            pBitmapInfoHeader->biPlanes = 1;
            pBitmapInfoHeader->biBitCount = 24;
            pBitmapInfoHeader->biSizeImage = (uint)(stride * height);
            // The format is set at position 0 from the header just filled, before any frame is
            // written.
            if (IAvifile.AVIStreamSetFormat(pAVIStream, 0, pBitmapInfoHeader, sizeof(tagBITMAPINFOHEADER)) != 0) { Close(); return false; }
            return true;
        }
    }
}
