using System;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    /// <summary>Media Foundation のメディアソース（COM インターフェイスへのポインタとして保持）</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct IMFMediaSource { IntPtr vtable; }

    /// <summary>Media Foundation のトランスコードプロファイル</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct IMFTranscodeProfile { IntPtr vtable; }

    /// <summary>Media Foundation のトポロジ</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct IMFTopology { IntPtr vtable; }

    public partial class MP4Transcode
    {
        /// <summary>保持している Media Foundation の COM オブジェクトを解放する（IUnknown::Release）</summary>
        public unsafe void ReleaseResources()
        {
            if (pTopology != null) { Marshal.Release((IntPtr)pTopology); pTopology = null; }
            if (pProfile != null) { Marshal.Release((IntPtr)pProfile); pProfile = null; }
            if (pSource != null) { Marshal.Release((IntPtr)pSource); pSource = null; }
            pSession = null; // the native session is owned by the transcoding side, not a COM object

            duration = 0;
        }
    }
}
