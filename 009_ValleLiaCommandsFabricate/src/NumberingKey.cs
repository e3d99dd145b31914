/*
 * Identifies a numbering entry by a name plus an integer, shown as "name-number" text and parsed
 * back from that form. Equality needs both fields to match, while the hash uses only the name, so
 * keys that share a name share a hash code but remain distinct. Ordering compares names through
 * StringConvert.CompareDivideNumber and uses the number only when the names are equal.
 */
using System;
using System.Windows.Forms;

using ValleLia.Math;

namespace ValleLia.Commands.Fabricate
{
    //--------------------------------------------------------------------------------

    /// <summary>
    /// ナンバリングのキーとなる物。
    /// </summary>
    public class NumberingKey : IComparable<NumberingKey>
    {
        //--------------------------------------------------------------------------------

        /// <summary>
        /// 名前。
        /// </summary>
        private string name;

        /// <summary>
        /// 番号。
        /// </summary>
        private int number;

        //--------------------------------------------------------------------------------

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="name">名前。</param>
        /// <param name="number">番号。</param>
        public NumberingKey(string name, int number)
        {
            this.name = name;
            this.number = number;
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// 名前を取得する。
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>
        /// 番号を取得する。
        /// </summary>
        public int Number
        {
            get
            {
                return this.number;
            }
        }

        /// <summary>
        /// 名前と番号を取得する。
        /// </summary>
        public string NameAndNumber
        {
            get
            {
                int nameIntent = this.number;

                // For example, name "A" and number 3 give "A-3". A negative number such as -1
                // gives "A--1".
                string returnValue = this.name + "-" + nameIntent.ToString();

                GC.KeepAlive(this);

                return returnValue;
            }
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// 文字列で返す。
        /// </summary>
        public override string ToString()
        {
            return NameAndNumber;
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// ハッシュ値を返す。
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash uses only the name. This agrees with Equals, because keys that compare
            // equal always have equal names.
            int returnValue = this.name.GetHashCode();

            GC.KeepAlive(this);

            return returnValue;
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// 等しければtrue。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            NumberingKey numberingKey = obj as NumberingKey;

            if (numberingKey == null)
                return false;

            // Names are compared ordinally with != before the numbers are checked.
            if (this.name != numberingKey.name)
            {
                GC.KeepAlive(this);

                return false;
            }

            bool numberEquals = (this.number == numberingKey.number);

            return numberEquals;
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// 自身と指定したオブジェクトを比較。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public virtual int CompareTo(NumberingKey obj)
        {
            // When the names differ, the result comes only from CompareDivideNumber and the
            // numbers are never consulted.
            if (this.name != obj.name)
            {
                int returnValue = StringConvert.CompareDivideNumber(this.name, obj.name);

                GC.KeepAlive(this);

                return returnValue;
            }

            int intent = this.number;

            // The numbers are compared as integers, so ("A", 2) sorts before ("A", 10), giving -1.
            int returnValue2 = intent.CompareTo(obj.number);

            GC.KeepAlive(this);

            return returnValue2;
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// 文字列から変換。
        /// </summary>
        /// <param name="text"></param>
        /// <param name="numberingKey"></param>
        /// <returns></returns>
        public static bool TryParse(string text, ref NumberingKey numberingKey)
        {
            if (string.IsNullOrEmpty(text))
            {
                // Null or empty text fails without touching the ref argument.
                return false;
            }

            // The text is split on every '-'. Only the last two segments are used, so "X-Y-5"
            // becomes ["X","Y","5"] and yields name "Y" with number 5.
            string[] splitText = text.Split(new char[] { '-' });

            // Text with no '-' yields one segment and is rejected.
            if (splitText.Length < 2)
            {
                return false;
            }

            string nameIntent;

            int numberIntent = 0;

            // The last segment must parse as an int. For example, "A-B" fails here because "B" is
            // not a number.
            if (!int.TryParse(splitText[splitText.Length - 1], out numberIntent))
            {
                return false;
            }

            // The name segment is trimmed, so "Pipe - 4" gives name "Pipe" and number 4.
            nameIntent = splitText[splitText.Length - 2].Trim();

            // The ref argument is assigned only on success. On failure the caller's previous value
            // is left as it was.
            numberingKey = new NumberingKey(nameIntent, numberIntent);

            return true;
        }

        /// <summary>
        /// 文字列から作成。。
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static NumberingKey Parse(string text)
        {
            NumberingKey key = null;

            // Starting from null lets Parse return null for any text that TryParse rejects,
            // instead of throwing.
            if (TryParse(text, ref key))
            {
                return key;
            }

            return null;
        }

        //--------------------------------------------------------------------------------
    }
}
