/*
 * Keeps cursors loaded from the files of a folder, keyed by file name without extension, and
 * serves them by name with stock Windows Forms cursors as the fallback. Load must run before the
 * named properties can return file cursors. Until then, and for any name not loaded, the indexer
 * maps a set of stock names and returns Default for the rest. ConvertToTruthSize separately scales
 * a 32-pixel cursor side by a display scale factor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Math;

namespace ValleLia.Tools
{
    public class Cursors
    {
        /// <summary>
        /// File cursors keyed by base file name, with case-sensitive matching.
        /// </summary>
        private Dictionary<string, Cursor> dictionary;
        public Cursors()
        {
            dictionary = new Dictionary<string, Cursor>();
        }

        [DllImport("user32.dll", EntryPoint = "LoadImageW")]
        private static extern IntPtr LoadImageW(IntPtr hInst, IntPtr name, uint type, int cx, int cy, uint fuLoad);

        /// <summary>
        /// Passes every file in the folder to LoadImageW and keeps each non-zero handle as a
        /// Cursor, skipping files it cannot load. Two files with the same base name, such as
        /// Modify.cur and Modify.ani, share one key, and the one later in the file array wins.
        /// </summary>
        public void Load(string folderName)
        {
            int fileIndex;
            string[] files = Directory.GetFiles(folderName, "*.*");
            fileIndex = 0;
            if (0 < files.Length)
            {
                do
                {
                    string text = files[fileIndex];
                    // LoadImageW takes a pointer to the path, so the path is copied to unmanaged
                    // memory here and freed after the call, whether or not the load succeeded.
                    IntPtr intPtr = Marshal.StringToHGlobalAuto(text);
                    IntPtr intPtr2 = LoadImageW(
                        IntPtr.Zero,
                        intPtr,
                        2u,
                        0,
                        0,
                        80u);

                    if (intPtr2 != IntPtr.Zero)
                    {
                        Cursor cursor = new Cursor(intPtr2);
                        string key = Path.GetFileNameWithoutExtension(text);
                        dictionary[key] = cursor;
                    }
                    Marshal.FreeHGlobal(intPtr);
                    fileIndex++;
                }
                while (fileIndex < files.Length);
            }
            GC.KeepAlive(this);
        }

        // 名前で読み込まれたカーソル（ファイル名と同じ名前）
        public Cursor AddPoint { get { return this[nameof(AddPoint)]; } }
        public Cursor DeletePoint { get { return this[nameof(DeletePoint)]; } }
        public Cursor Modify { get { return this[nameof(Modify)]; } }
        public Cursor ModifyAngle { get { return this[nameof(ModifyAngle)]; } }
        public Cursor ModifyOnAxis { get { return this[nameof(ModifyOnAxis)]; } }
        public Cursor ModifyOnPlane { get { return this[nameof(ModifyOnPlane)]; } }
        public Cursor ModifyPoint { get { return this[nameof(ModifyPoint)]; } }
        public Cursor ModifyTrimLength { get { return this[nameof(ModifyTrimLength)]; } }

        /// <summary>
        /// Null or empty keys give null. Loaded cursors are checked first, so a file named Arrow
        /// replaces the stock arrow. HSplit and VSplit map to SizeNS and SizeWE, and any other
        /// unknown name gives the stock Default cursor rather than null.
        /// </summary>
        public Cursor this[string key]
        {
            get
            {
                Cursor result;
                if (string.IsNullOrEmpty(key))
                {
                    result = null;
                    GC.KeepAlive(this);
                    return result;
                }
                if (dictionary.ContainsKey(key))
                {
                    Cursor cursor2 = dictionary[key];
                    result = cursor2;
                    GC.KeepAlive(this);
                    return result;
                }
                Cursor cursor;
                if (key == "Arrow")
                {
                    cursor = System.Windows.Forms.Cursors.Arrow;
                }
                else if (key == "WaitCursor")
                {
                    cursor = System.Windows.Forms.Cursors.WaitCursor;
                }
                else if (key == "Cross")
                {
                    cursor = System.Windows.Forms.Cursors.Cross;
                }
                else if (key == "Default")
                {
                    cursor = System.Windows.Forms.Cursors.Default;
                }
                else if (key == "Hand")
                {
                    cursor = System.Windows.Forms.Cursors.Hand;
                }
                else if (key == "Help")
                {
                    cursor = System.Windows.Forms.Cursors.Help;
                }
                else if (key == "HSplit")
                {
                    cursor = System.Windows.Forms.Cursors.SizeNS;
                }
                else if (key == "VSplit")
                {
                    cursor = System.Windows.Forms.Cursors.SizeWE;
                }
                else if (key == "IBeam")
                {
                    cursor = System.Windows.Forms.Cursors.IBeam;
                }
                else if (key == "No")
                {
                    cursor = System.Windows.Forms.Cursors.No;
                }
                else if (key == "NoMove2D")
                {
                    cursor = System.Windows.Forms.Cursors.NoMove2D;
                }
                else if (key == "NoMoveHoriz")
                {
                    cursor = System.Windows.Forms.Cursors.NoMoveHoriz;
                }
                else if (key == "NoMoveVert")
                {
                    cursor = System.Windows.Forms.Cursors.NoMoveVert;
                }
                else if (key == "PanNorth")
                {
                    cursor = System.Windows.Forms.Cursors.PanNorth;
                }
                else if (key == "PanSouth")
                {
                    cursor = System.Windows.Forms.Cursors.PanSouth;
                }
                else if (key == "PanEast")
                {
                    cursor = System.Windows.Forms.Cursors.PanEast;
                }
                else if (key == "PanWest")
                {
                    cursor = System.Windows.Forms.Cursors.PanWest;
                }
                else if (key == "PanNE")
                {
                    cursor = System.Windows.Forms.Cursors.PanNE;
                }
                else if (key == "PanNW")
                {
                    cursor = System.Windows.Forms.Cursors.PanNW;
                }
                else if (key == "PanSE")
                {
                    cursor = System.Windows.Forms.Cursors.PanSE;
                }
                else if (key == "PanSW")
                {
                    cursor = System.Windows.Forms.Cursors.PanSW;
                }
                else if (key == "SizeAll")
                {
                    cursor = System.Windows.Forms.Cursors.SizeAll;
                }
                else if (key == "SizeNESW")
                {
                    cursor = System.Windows.Forms.Cursors.SizeNESW;
                }
                else if (key == "SizeNS")
                {
                    cursor = System.Windows.Forms.Cursors.SizeNS;
                }
                else if (key == "SizeNWSE")
                {
                    cursor = System.Windows.Forms.Cursors.SizeNWSE;
                }
                else if (key == "SizeWE")
                {
                    cursor = System.Windows.Forms.Cursors.SizeWE;
                }
                else if (key == "UpArrow")
                {
                    cursor = System.Windows.Forms.Cursors.UpArrow;
                }
                else if (key == "AppStarting")
                {
                    cursor = System.Windows.Forms.Cursors.AppStarting;
                }
                else
                {
                    cursor = System.Windows.Forms.Cursors.Default;
                }
                Cursor result2 = cursor;
                GC.KeepAlive(this);
                return result2;
            }
        }

        /// <summary>
        /// Reports only file cursors from Load; stock names such as Arrow give false even though
        /// the indexer returns a cursor for them.
        /// </summary>
        public bool Contains(string key)
        {
            bool result = dictionary.ContainsKey(key);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Changes a side only when it is exactly 32 and its scale is above 1.1: the side is
        /// multiplied, rounded, then cut down to a multiple of 16. A scale of 1.25 gives 40, which
        /// is cut to 32; 1.5 gives 48; 2.0 gives 64. Other sizes, and scales up to 1.1, come back
        /// as given, and width and height are handled separately.
        /// </summary>
        public static Size ConvertToTruthSize(SizeF scaleFactor, Size size)
        {
            Size result = size;
            if (scaleFactor.Width > 1.1 && size.Width == 32)
            {
                double scaleX = (double)scaleFactor.Width;
                result.Width = (int)Calc.Round((double)size.Width * scaleX, 0);
                result.Width /= 16;
                result.Width *= 16;
            }
            if (scaleFactor.Height > 1.1 && size.Height == 32)
            {
                double scaleY = (double)scaleFactor.Height;
                result.Height = (int)Calc.Round((double)size.Height * scaleY, 0);
                result.Height /= 16;
                result.Height *= 16;
            }
            return result;
        }
    }
}
