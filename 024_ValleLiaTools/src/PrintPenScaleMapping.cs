using System;
using System.Linq;

namespace ValleLia.Tools
{
    /// <summary> 線幅設定のクラス </summary>
    [Serializable()]
    public class PrintPenScaleMapping
    {
        public string Note;
        private float[] newWidths;

        /// <summary> ValleLia.Tools.PrintPenScaleMapping クラスのインスタンスを初期化します </summary>
        public PrintPenScaleMapping()
        {
            // There are 11 slots, one per scale band from ScaleToIndex. A value of -1 marks a
            // width that has not been set.
            newWidths = new float[11];
            for (short i = 0; i < (ushort)newWidths.Count(); i++)
            {
                this.newWidths[i] = -1f;
            }
        }

        public int Count { get { return this.newWidths.Count(); } }
        ///<summary>PrintPenScaleMapping クラスの i 動的プロパティ</summary>
        public float this[int i]
        {
            // Raw 0-based access by slot, not by scale.
            get { return this.newWidths[i]; }
            set { this.newWidths[i] = value; }
        }

        ///<summary>内部変数を読み込む</summary>
        public bool Load(SettingsProvider setting, string key)
        {
            int index;
            float[] array;
            int num;
            string text;
            float num2;

            // Keys are formed as key + "Note", key + "Count" and key + "Width" + n, the same names
            // Save writes.
            string text2 = "";
            string key2 = key + "Note";
            setting.GetValue(key2, ref text2);
            this.Note = text2;
            num = 0;
            string key3 = key + "Count";
            setting.GetValue(key3, ref num);
            index = 0;

            // Reads at most the stored count and at most 11 values. If the count is missing or 0,
            // the existing widths stay as they are.
            if (index < num)
            {
                array = this.newWidths;
                while (index < (ushort)array.Count())
                {
                    // A missing WidthN key is treated as 0, not as -1.
                    num2 = 0.0f;
                    text = key + "Width" + index.ToString();
                    setting.GetValue(text, ref num2);
                    array = this.newWidths;
                    array[index] = num2;
                    index++;
                    if (index >= num)
                    {
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        ///<summary>変数の幅を保存する</summary>

        public bool Save(SettingsProvider setting, string key)
        {
            int num;
            float[] array;
            float num2;
            string key2;
            int value;
            string key3;
            string text;

            text = this.Note;
            key3 = key + "Note";
            setting.SetValue(key3, text);
            value = this.newWidths.Count();
            key2 = key + "Count";
            setting.SetValue(key2, value);

            array = this.newWidths; num = 0;
            if (num < (ushort)array.Count())
            {
                do
                {
                    num2 = array[num];
                    key3 = key + "Width" + num.ToString();
                    setting.SetValue(key3, num2);
                    num++;
                }
                while (num < (ushort)array.Count());
            }
            GC.KeepAlive(this);
            return true;
        }

        ///<summary>コピー</summary>
        public void Copy(PrintPenScaleMapping source)
        {
            this.Note = source.Note;
            // Both arrays are always 11 long, so CopyTo fits exactly.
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
            float[] array2;
            int num;
            int num2;
            int num3;
            int num4;
            // Widths are compared with exact float equality.
            if (this.Note != obj.Note)
            {
                GC.KeepAlive(this);
                return false;
            }

            array2 = obj.newWidths;
            array = this.newWidths;
            num4 = array.Count();


            if (num4 != array2.Count())
            {
                GC.KeepAlive(this);
                return false;
            }
            num3 = 0;
            num2 = num4;

            if (0 < num2)
            {
                num = num2;
                do
                {
                    if (array[num3] != array2[num3])
                    {
                        return false;
                    }
                    num3++;
                }
                while (num3 < num);
            }

            return true;
        }

        ///<summary>幅を取得</summary>
        public float GetWidth(float scale)
        {
            float result = this.newWidths[this.ScaleToIndex(scale)];
            return result;
        }

        ///<summary>幅を設定</summary>
        public void SetWidth(float scale, float width)
        { this.newWidths[this.ScaleToIndex(scale)] = width; }

        ///<summary>変数の幅を変更</summary>
        public void FillWidth(float width)
        {
            int num2;
            int num;
            float[] array = this.newWidths;
            num2 = 0;
            num = array.Length;

            if (0 < num)
            {
                do
                {
                    array[num2] = width;
                    num2 = checked(num2 + 1);
                }
                while (num2 < num);
            }
        }

        ///<summary>ScaleをIndexへ変換する</summary>
        private int ScaleToIndex(float scale)
        {
            double num;
            num = ValleLia.Math.Calc.Round(scale, 0);
            if (num <= 10.0)
            {
                GC.KeepAlive(this);
                return 0;
            }

            if (num <= 20.0)
            {
                return 1;
            }

            if (num <= 30.0)
            {
                return 2;
            }

            if (num <= 50.0)
            {
                return 3;
            }

            if (num <= 100.0)
            {
                return 4;
            }

            if (num <= 200.0)
            {
                return 5;
            }

            if (num <= 300.0)
            {
                return 6;
            }

            if (num <= 400.0)
            {
                return 7;
            }

            if (num <= 500.0)
            {
                return 8;
            }

            if (num <= 600.0)
            {
                return 9;
            }

            return 10;
        }
    }
}
