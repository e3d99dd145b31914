/*
 * Holds eleven pen widths, one per band of drawing scale, and turns a scale into its band so
 * widths can be read and written by scale. ScaleToIndex sorts a scale into the slot that GetWidth
 * and SetWidth use, while the int indexer reaches slots directly. Load and Save move the note, the
 * slot count and each width through a SettingsProvider, under keys built from a prefix the caller
 * passes. Copy, Clone and Equals work on the note and the whole width array.
 */
using System;
using System.Linq;

namespace ValleLia.Tools
{
    /// <summary> 線幅設定のクラス </summary>
    [Serializable()]
    public class PrintPenScaleMapping
    {
        public string Note;
        /// <summary>
        /// Eleven widths: slot 0 serves the smallest scales and slot 10 serves scales above 600.
        /// ScaleToIndex picks the slot for a given scale.
        /// </summary>
        private float[] newWidths;

        /// <summary> ValleLia.Tools.PrintPenScaleMapping クラスのインスタンスを初期化します </summary>
        public PrintPenScaleMapping()
        {
            // Every slot starts at -1 and keeps that value until Load, SetWidth, FillWidth or the
            // indexer writes it.
            newWidths = new float[11];
            for (short i = 0; i < (ushort)newWidths.Count(); i++)
            {
                this.newWidths[i] = -1f;
            }
        }

        /// <summary>
        /// Always 11, because the array is made once in the constructor and never replaced; Copy
        /// writes into it rather than swapping it.
        /// </summary>
        public int Count { get { return this.newWidths.Count(); } }
        ///<summary>PrintPenScaleMapping クラスの i 動的プロパティ</summary>
        public float this[int i]
        {
            get { return this.newWidths[i]; }
            set { this.newWidths[i] = value; }
        }

        ///<summary>内部変数を読み込む</summary>
        public bool Load(SettingsProvider setting, string key)
        {
            int index;
            float[] array;
            int count;
            string text;
            float width;

            // Each key is the prefix plus a fixed suffix. With the prefix "Map0." this reads
            // "Map0.Note", then "Map0.Count", then "Map0.Width0" and onward.
            string note = "";
            string key2 = key + "Note";
            setting.GetValue(key2, ref note);
            this.Note = note;
            count = 0;
            string key3 = key + "Count";
            setting.GetValue(key3, ref count);
            index = 0;

            // Only the first min(Count, 11) slots are read, because the loop stops at the stored
            // count or at the end of the array, whichever comes first. With Count 4, slots 0 to 3
            // are read and slots 4 to 10 keep their current values. A Count of 0 or less reads
            // none.
            if (index < count)
            {
                array = this.newWidths;
                while (index < (ushort)array.Count())
                {
                    // Reset to 0 before each GetValue, so the value left from the previous slot is
                    // not the one passed in by ref.
                    width = 0.0f;
                    text = key + "Width" + index.ToString();
                    setting.GetValue(text, ref width);
                    array = this.newWidths;
                    array[index] = width;
                    index++;
                    if (index >= count)
                    {
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
            // Returns true whatever the settings hold, because this method has no failure path.
            return true;
        }

        ///<summary>変数の幅を保存する</summary>

        public bool Save(SettingsProvider setting, string key)
        {
            int index;
            float[] array;
            float width;
            string key2;
            int value;
            string key3;
            string text;

            text = this.Note;
            key3 = key + "Note";
            setting.SetValue(key3, text);
            // Count is always written as 11, so a later Load reads every slot back.
            value = this.newWidths.Count();
            key2 = key + "Count";
            setting.SetValue(key2, value);

            array = this.newWidths; index = 0;
            if (index < (ushort)array.Count())
            {
                do
                {
                    // Widths go under Width0 to Width10, the same keys that Load reads.
                    width = array[index];
                    key3 = key + "Width" + index.ToString();
                    setting.SetValue(key3, width);
                    index++;
                }
                while (index < (ushort)array.Count());
            }
            GC.KeepAlive(this);
            return true;
        }

        ///<summary>コピー</summary>
        public void Copy(PrintPenScaleMapping source)
        {
            this.Note = source.Note;
            // Copies all eleven values into this instance's own array, so the two objects share no
            // width storage afterwards.
            source.newWidths.CopyTo(this.newWidths, 0);
            GC.KeepAlive(this);
        }

        ///<summary>クローン</summary>
        public PrintPenScaleMapping Clone()
        {
            PrintPenScaleMapping printPenScaleMapping = new PrintPenScaleMapping();
            printPenScaleMapping.Copy(this);
            return printPenScaleMapping;
        }

        ///<summary>イコール</summary>
        public bool Equals(PrintPenScaleMapping obj)
        {
            float[] array;
            float[] otherWidths;
            int end;
            int total;
            int index;
            int length;
            // Compares the strings by value, and two null notes count as equal.
            if (this.Note != obj.Note)
            {
                GC.KeepAlive(this);
                return false;
            }

            otherWidths = obj.newWidths;
            array = this.newWidths;
            length = array.Count();


            if (length != otherWidths.Count())
            {
                GC.KeepAlive(this);
                return false;
            }
            index = 0;
            total = length;

            if (0 < total)
            {
                end = total;
                do
                {
                    // Widths must match exactly, because no tolerance is applied.
                    if (array[index] != otherWidths[index])
                    {
                        return false;
                    }
                    index++;
                }
                while (index < end);
            }

            return true;
        }

        ///<summary>幅を取得</summary>
        public float GetWidth(float scale)
        {
            // For example, if Calc.Round turns the scale into 150, ScaleToIndex returns 5 and slot
            // 5 is read.
            float result = this.newWidths[this.ScaleToIndex(scale)];
            return result;
        }

        ///<summary>幅を設定</summary>
        public void SetWidth(float scale, float width)
        { this.newWidths[this.ScaleToIndex(scale)] = width; }

        ///<summary>変数の幅を変更</summary>
        public void FillWidth(float width)
        {
            int index;
            int length;
            float[] array = this.newWidths;
            index = 0;
            length = array.Length;

            // Writes all eleven slots, so the same width then answers every scale.
            if (0 < length)
            {
                do
                {
                    array[index] = width;
                    index = checked(index + 1);
                }
                while (index < length);
            }
        }

        ///<summary>ScaleをIndexへ変換する</summary>
        private int ScaleToIndex(float scale)
        {
            double roundedScale;
            // Each band includes its upper bound. Values up to 10 give 0 and values over 10 up to
            // 20 give 1. The bounds 30, 50, 100, 200, 300, 400, 500 and 600 then close slots 2 to
            // 9, and anything over 600 gives 10. So 30 gives 2, 31 gives 3, and negative values
            // give 0.
            roundedScale = ValleLia.Math.Calc.Round(scale, 0);
            if (roundedScale <= 10.0)
            {
                GC.KeepAlive(this);
                return 0;
            }

            if (roundedScale <= 20.0)
            {
                return 1;
            }

            if (roundedScale <= 30.0)
            {
                return 2;
            }

            if (roundedScale <= 50.0)
            {
                return 3;
            }

            if (roundedScale <= 100.0)
            {
                return 4;
            }

            if (roundedScale <= 200.0)
            {
                return 5;
            }

            if (roundedScale <= 300.0)
            {
                return 6;
            }

            if (roundedScale <= 400.0)
            {
                return 7;
            }

            if (roundedScale <= 500.0)
            {
                return 8;
            }

            if (roundedScale <= 600.0)
            {
                return 9;
            }

            // Every value that fails all the tests above lands here, so the result always lies in
            // 0 to 10 and the lookups in GetWidth and SetWidth stay in range.
            return 10;
        }
    }
}
