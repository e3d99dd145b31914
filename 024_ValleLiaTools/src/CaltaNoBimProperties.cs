/*
 * Holds property records keyed by GUID, each carrying a color, a timestamp, an updater, a legend
 * and a combined legend-and-color string. The string setters fall back to Color.Empty or
 * DateTime.MinValue when the text cannot be parsed, and only SetColor and SetTimestamp report
 * whether parsing worked. The dictionary type keys records by their Guid, keeps the first record
 * per GUID, reports whether it holds any, and enumerates the records themselves.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;

namespace ValleLia.Tools
{
    /// <summary>
    /// S+BIMプロパティーです。
    /// </summary>
    public class CaltaNoBimProperty
    {

        //GUID
        private string guid;

        //色
        private Color color;

        //タイムスタンプ
        private DateTime timestamp;

        //更新者
        private string updatedBy;

        //凡例
        private string legend;

        //凡例と色
        private string legendAndColor;

        /// <summary>
        /// S+BIMプロパティーのコンストラクターです。
        /// </summary>
        public CaltaNoBimProperty()
        {

        }

        /// <summary>
        /// GUIDを取得または設定します。
        /// </summary>
        public string Guid
        {
            get
            {
                return guid;
            }
            set
            {
                guid = value;
            }
        }

        /// <summary>
        /// 色を取得または設定します。
        /// </summary>
        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        /// <summary>
        /// 色コードを取得または設定します。
        /// </summary>
        public string ColorCode
        {
            get
            {
                // ToHtml gives a name for named colors and "#RRGGBB" otherwise; alpha is in
                // neither form, so reading ColorCode and writing it back drops transparency.
                string result = ColorTranslator.ToHtml(color);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // An unreadable code clears the color to Color.Empty instead of keeping the
                // previous one, and no error reaches the caller; SetColor reports the outcome.
                try
                {
                    Color result = ColorTranslator.FromHtml(value);
                    color = result;
                }
                catch (Exception)
                {
                    color = Color.Empty;
                }
            }
        }

        /// <summary>
        /// タイムスタンプを取得または設定します。
        /// </summary>
        public DateTime Timestamp
        {
            get
            {
                return timestamp;
            }
            set
            {
                timestamp = value;
            }
        }

        /// <summary>
        /// 更新者を取得または設定します。
        /// </summary>
        public string UpdatedBy
        {
            get
            {
                return updatedBy;
            }
            set
            {
                updatedBy = value;
            }
        }

        /// <summary>
        /// 凡例を取得または設定します。
        /// </summary>
        public string Legend
        {
            get
            {
                return legend;
            }
            set
            {
                legend = value;
            }
        }

        /// <summary>
        /// 凡例と色を取得または設定します。
        /// </summary>
        public string LegendAndColor
        {
            get
            {
                return legendAndColor;
            }
            set
            {
                legendAndColor = value;
            }
        }

        /// <summary>
        /// 色に色コードを設定します。
        /// </summary>
        /// <param name="color">色です。</param>
        /// <returns>色コードが色コードとして認識できる場合は True です。</returns>
        public bool SetColor(string color)
        {
            // FromHtml accepts "#RRGGBB" or a color name, e.g. "#FF0000" gives red and true; on
            // failure the color is reset to Color.Empty and false is returned.
            try
            {
                Color value = ColorTranslator.FromHtml(color);
                this.color = value;

                return true;
            }
            catch (Exception)
            {
                Color value = Color.Empty;
                this.color = value;

                return false;
            }
        }

        /// <summary>
        /// タイムスタンプにタイムスタンプを設定します。
        /// </summary>
        public bool SetTimestamp(string timestamp)
        {
            DateTime value = DateTime.MinValue;

            // TryParse reads with the current culture; on failure the timestamp is reset to
            // DateTime.MinValue rather than left at its earlier value.
            if (DateTime.TryParse(timestamp, out value))
            {
                this.timestamp = value;

                return true;
            }
            else
            {
                value = DateTime.MinValue;
                this.timestamp = value;

                return false;
            }
        }

    }

    /// <summary>
    /// S+BIMプロパティーのディクショナリーです。
    /// </summary>
    public class CaltaNoBimProperties : Dictionary<string, CaltaNoBimProperty>
    {
        /// <summary>
        /// S+BIMプロパティーのコンストラクターです。
        /// </summary>
        public CaltaNoBimProperties()
        {

        }

        /// <summary>
        /// S+BIMプロパティーを追加します。
        /// </summary>
        /// <param name="property">追加するS+BIMプロパティーです。</param>
        public void Add(CaltaNoBimProperty property)
        {
            // Records with a null Guid or an already stored Guid are skipped silently, so the
            // first record for a GUID wins and a duplicate never throws.
            if (property.Guid != null && !ContainsKey(property.Guid))
            {
                Add(property.Guid, property);
            }
        }

        /// <summary>
        /// S+BIMプロパティーを使用できるかどうかを取得します。
        /// </summary>
        /// <returns>S+BIMプロパティーを使用できる場合は True です。</returns>
        public bool Enable()
        {
            // True once at least one record is stored; an empty collection gives false.
            return Count > 0 ? true : false;
        }

        // IEnumerable インターフェース
        public virtual IEnumerator GetEnumerator()
        {
            // This method hides the dictionary's own enumerator, so a foreach over a variable of
            // this type sees the records only, while access through the dictionary interfaces
            // still yields key/value pairs.
            IEnumerator result = Values.GetEnumerator();
            GC.KeepAlive(this);
            return result;
        }
    }
}
