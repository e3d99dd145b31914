/*
 * Carries a single integer index, fixed in the constructor and read through Index, as event data.
 */
using System;

namespace ValleLia.Drawing
{
    /// <summary>矢印のイベント引数のクラスです。</summary>
    public class TrackerArrowEventArgs : EventArgs
    {
        int index;

        /// <summary>初期化子</summary>
        public TrackerArrowEventArgs(int index)
        {
            this.index = index;
        }

        /// <summary>インデックス</summary>
        public int Index => index;
    }
}
