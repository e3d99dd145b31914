using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace RebroLinkBimRvTaskMgr
{
    /// <summary>
    /// Converts sizes between logical pixels (96 per inch) and device pixels, using the horizontal
    /// DPI of the screen.
    /// </summary>
    public class DpiHelper
    {
        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
        public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
        const int LOGPIXELSX = 88;

        static double toDeviceFactor;

        /// <summary>
        /// Must be called before ToDevice or ToLogical; until then the factor is 0, so ToDevice
        /// returns 0 and ToLogical divides by zero.
        /// </summary>
        public static void Initialize()
        {
            toDeviceFactor = GetScalingFactor();
        }
        private static double GetScalingFactor()
        {
            Graphics g = Graphics.FromHwnd(IntPtr.Zero);
            IntPtr desktop = g.GetHdc();
            // The screen's LOGPIXELSX, the horizontal pixels per logical inch, despite the
            // variable's name; read from a second Graphics, as Mono has no gdi32.
            int LogicalScreenHeight = (int)Graphics.FromHwnd(IntPtr.Zero).DpiX;
            // The device context from GetHdc must be released before the Graphics object is used
            // again.
            g.ReleaseHdc();
            // 96 DPI is the 100% baseline, so 144 DPI gives a factor of 1.5.
            return (double)LogicalScreenHeight / 96.0;
        }

        /// <summary>
        /// With a factor of 1.5, a logical 200 becomes 300 device pixels.
        /// </summary>
        public static double ToDevice(double value)
        {
            return value * toDeviceFactor;
        }
        /// <summary>
        /// Inverse of ToDevice: with a factor of 1.5, a device 300 becomes 200 logical pixels.
        /// </summary>
        public static double ToLogical(double value)
        {
            return value / toDeviceFactor;
        }
    }
}
