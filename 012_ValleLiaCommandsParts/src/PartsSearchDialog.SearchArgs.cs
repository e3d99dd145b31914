using System.Threading;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// パーツ検索画面
    /// </summary>
    public partial class PartsSearchDialog : Form, IMoveFocusByEnterKey
    {
        /// <summary>
        /// 検索引数
        /// </summary>
        private sealed partial class SearchArgs
        {
            /// <summary>
            /// パーツツリー言語
            /// </summary>
            public SpotPartsTreeLanguage Language { get { return ex; } set { ex = value; } }

            /// <summary>
            /// 一致式
            /// </summary>
            public MatchingExpression Expression { get { return ey; } set { ey = value; } }

            /// <summary>
            /// 集約グループキー
            /// </summary>
            public string AggregateGroupKey { get { return ez; } set { ez = value; } }

            /// <summary>
            /// 取消トークン
            /// </summary>
            public CancellationToken CancelToken { get { return fa; } set { fa = value; } }

            /// <summary>
            /// 再開ツリー種類
            /// </summary>
            public string ResumeTreeType { get { return fb; } set { fb = value; } }

            /// <summary>
            /// 再開ツリーパス
            /// </summary>
            public string ResumeTreePath { get { return fc; } set { fc = value; } }

            /// <summary>
            /// 再開ツリー項目ID
            /// </summary>
            public string ResumeTreeItemID { get { return fd; } set { fd = value; } }

            /// <summary>
            /// 再開項目ID
            /// </summary>
            public string ResumeItemID { get { return fe; } set { fe = value; } }

            /// <summary>
            /// A search counts as suspended only while ResumeTreeType holds text; the other resume
            /// fields are not checked, so clearing ResumeTreeType to null or empty ends the
            /// suspended state even if the paths and IDs are still set. Set ResumeTreeType last
            /// when saving a resume point and clear it first when discarding one.
            /// </summary>
            public bool Suspended { get { return !string.IsNullOrEmpty(ResumeTreeType); } }
        }

        /// <summary>
        /// 画像作成引数
        /// </summary>
        private sealed class ImageCreateArgs
        {
            /// <summary>
            /// 画像集
            /// </summary>
            public ImageStore ImageStore { get; set; }

            /// <summary>
            /// キー
            /// </summary>
            public string Key { get; set; }

            /// <summary>
            /// 画像キー
            /// </summary>
            public string ImageKey { get; set; }

            /// <summary>
            /// パーツ項目
            /// </summary>
            public PartsItem PartsItem { get; set; }
        }

        /// <summary>
        /// 検索条件
        /// </summary>
        private sealed class SearchCondition
        {
            /// <summary>
            /// Name
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Value
            /// </summary>
            public string Value { get; set; }

            /// <summary>
            /// Type
            /// </summary>
            public ConditionType Type { get; set; }
        }

        /// <summary>
        /// 検索履歴
        /// </summary>
        private sealed class SearchHistory
        {
            /// <summary>
            /// キーワード
            /// </summary>
            public string Keyword { get; set; }

            /// <summary>
            /// 検索条件
            /// </summary>
            public SearchCondition[] SearchConditions { get; set; }
        }

        /// <summary>
        /// 検索条件種別
        /// </summary>
        private enum ConditionType
        {
            /// <summary>
            /// 〜を含む
            /// </summary>
            Contains,

            /// <summary>
            /// 〜を含まない
            /// </summary>
            NotContains,

            /// <summary>
            /// 〜より大きい
            /// </summary>
            Greater,

            /// <summary>
            /// 〜以上
            /// </summary>
            GreaterOrEquals,

            /// <summary>
            /// 〜に等しい
            /// </summary>
            Equals,

            /// <summary>
            /// 〜以外
            /// </summary>
            NotEquals,

            /// <summary>
            /// 〜以下
            /// </summary>
            LessOrEquals,

            /// <summary>
            /// 〜より小さい
            /// </summary>
            Less
        }
    }
}
