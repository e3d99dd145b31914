/*
 * Holds one purpose's drawing-order settings for hidden lines: a purpose name, a front-to-back
 * priority and how its route lines sit relative to the route lines of other purposes. The route
 * relation can be read or written either as the enum or as a display text, and both go through the
 * same field. Copy moves the three values field by field, and both the copy constructor and Clone
 * rely on it.
 */
namespace ValleLia.Tools
{
    /// <summary>
    /// 目的の上下関係の項目
    /// </summary>
    public class HiddenLinePurposeItem
    {
        /// <summary>情報が経路線の上下関係をどのように指定しているかを示します</summary>
        public enum HiddenLineRoutePriority
        {
            /// <summary>この目的の経路線が他の目的の経路線の上にくることを示します。</summary>
            Upper = 1,

            /// <summary>この目的の経路線が他の目的の経路線の下にくることを示します。</summary>
            Lower = -1,

            /// <summary>この目的の経路線が他の目的の経路線と同じ高さにくることを示します。</summary>
            Same = 0
        }

        /// <summary>目的名</summary>
    private string purposeName;

        /// <summary>線の前後関係の優先順 (0 から 99)。0 が手前、99 が奥</summary>
        private int priority;

    /// <summary>
    /// Shared by RoutePriority and RoutePriorityText, so setting either one changes what the other
    /// returns.
    /// </summary>
    private HiddenLinePurposeItem.HiddenLineRoutePriority routePriority;

        /// <summary>
        /// インスタンスを複製する
        /// </summary>
        /// <param name="source">複製の元となるインスタンスを指定</param>
        public HiddenLinePurposeItem(HiddenLinePurposeItem source)
        {
            // Copy ignores a null source, so new HiddenLinePurposeItem(null) ends with a null
            // name, priority 0 and Same, unlike the 70 and Lower given by the parameterless
            // constructor.
            Copy(source);
        }

        public HiddenLinePurposeItem()
        {
            // HiddenLinePurposeOrder uses the same 70 and Lower for purposes in no listed group
            // and as the fallbacks in its Load.
            this.priority = 70;
            this.routePriority = HiddenLinePurposeItem.HiddenLineRoutePriority.Lower;
        }

        /// <summary>目的名</summary>
        public string PurposeName
        {
            get
            {
                return this.purposeName;
            }
            set
            {
                this.purposeName = value;
            }
        }

        /// <summary>線の前後関係の優先順 (0 から 99)。0 が手前、99 が奥</summary>
        public int Priority
        {
            get
            {
                return this.priority;
            }
            set
            {
                // The 0 to 99 range is not enforced, so any int is stored as given.
                this.priority = value;
            }
        }

        public HiddenLinePurposeItem.HiddenLineRoutePriority RoutePriority
        {
            get
            {
                return this.routePriority;
            }
            set
            {
                this.routePriority = value;
            }
        }

        public string RoutePriorityText
        {
            get
            {
                // Any value other than Upper or Lower gives the Same text, including an int cast
                // to the enum outside its three members.
                switch (this.routePriority)
                {
                    case HiddenLinePurposeItem.HiddenLineRoutePriority.Upper:
                        return "上";
                    case HiddenLinePurposeItem.HiddenLineRoutePriority.Lower:
                        return "下";
                    default:
                        return "同じ";
                }
            }
            set
            {
                // Only the exact Upper or Lower text is recognised. Any other string, null
                // included, sets Same, so an unknown text reads back as the Same text.
                if (value == "上")
                {
                    this.RoutePriority = HiddenLinePurposeItem.HiddenLineRoutePriority.Upper;
                    return;
                }
                if (value == "下")
                {
                    this.RoutePriority = HiddenLinePurposeItem.HiddenLineRoutePriority.Lower;
                    return;
                }
                this.RoutePriority = HiddenLinePurposeItem.HiddenLineRoutePriority.Same;
            }
        }

        /// <summary>
        /// 複製を作成する
        /// </summary>
        /// <returns>この項目の複製</returns>
        public HiddenLinePurposeItem Clone()
        {
            // Goes through the copy constructor, so the result is a separate object holding the
            // same three values.
            return new HiddenLinePurposeItem(this);
        }

        /// <summary>
        /// 他方の値をこの項目に設定する
        /// </summary>
        /// <param name="source">コピー元のインスタンスを指定</param>
        public void Copy(HiddenLinePurposeItem source)
        {
            // A null source leaves this item unchanged instead of throwing.
            if (source != null)
            {
                this.purposeName = source.purposeName;
                this.priority = source.priority;
                this.routePriority = source.routePriority;
            }
        }
    }
}
