/*
 * Holds text for the ValleLia group, the other part of partial LanguageText2, as const strings
 * with the same compile-time copying.
 */
using System;

namespace ValleLia
{
    /// <summary>
    /// メッセージ、テキスト等の文言を格納するクラスです
    /// エラーメッセージなどの格納用として使用してください
    /// 仮置(使用しない予定でも今後使用する場合のものは仮置で格納してください)
    /// </summary>
    public partial class LanguageText2
    {
        /// <summary>
        /// ValvavanCAD関係（とりあえず、Rebro D 、部屋諸元）で利用するメッセージ、テキスト等の文言を格納するクラスです
        /// </summary>
        public class ValleLia
        {
            public const String Message01 = "インターネットに接続できませんでした。通信設定を確認してください。";
            /// <summary>
            /// {0} and {1} each appear twice, but two arguments suffice, because String.Format
            /// reuses an index each time it appears.
            /// </summary>
            public const String Message02 = "{0}のライセンスで{1}は使用できません。\n{1}のライセンスを取得するか、\n{0}をインストールしてください。";
            public const String Message03 = "この機能は教育用でご利用になれません。";
            public const String Text01 = "標準用";
            public const String Text02 = "海外使用許諾版";
            public const String Text03 = "教育用";
            public const String Text04 = "PDF出力(コマンドライン)";
            public const String Text05 = "教育用(海外使用許諾版)";
            public const String Text06 = "複数コマンド出力(コマンドライン)";
            public const String Text07 = "レブロビューア";
            public const String Text08 = "DXF/DWG出力(コマンドライン)";
        }
    }
}
