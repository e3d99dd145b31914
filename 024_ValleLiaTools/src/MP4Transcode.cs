/*
 * Implements the dispose pattern for a class that holds four raw unmanaged pointers and a 64-bit
 * duration. Dispose() calls Dispose(true), which calls ReleaseResources, and then suppresses
 * finalization. A helper maps a signed int onto an unsigned value.
 */
using System;

namespace ValleLia.Tools
{
    public partial class MP4Transcode : IDisposable
    {        
        unsafe CSession* pSession;
        unsafe IMFMediaSource* pSource;        
        unsafe IMFTranscodeProfile* pProfile;
        unsafe IMFTopology* pTopology;
        Int64 duration = 0;

        /// <summary>
        /// 下位４バイト分の型に値を書き込む
        /// 値が型の範囲より大きい場合は型の最大値に書き込む
        /// </summary>
        /// <param name="value">書き込む値</param>
        uint IntToDWORD(int value)
        {
            // Negative inputs become 0 and other values pass through unchanged. For example, -5
            // gives 0 and 42 gives 42.
            uint ret;

            if (0 <= value)
            {
                if ((uint)value <= UInt32.MaxValue)
                {
                    ret = (uint)value;
                }
                else
                {
                    ret = UInt32.MaxValue;
                }
            }
            else
            {
                ret = 0;
            }
            return ret;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseResources();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
