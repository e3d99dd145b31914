/*
 * Groups Japanese UI text for reading and writing JWW drawing files: line colour and line type
 * names for mapping settings, save and open captions, status and error messages, and column heads
 * for a layer mapping grid. Every value is a const string that the compiler inlines into reading
 * assemblies. Unlike the partial classes around it, JWWdirect is not partial, so a second
 * declaration of it in Commands would not compile. All of its nested classes must stay in this one
 * declaration.
 */
namespace ValleLia
{
    public partial class LanguageText
    {
        public partial class Commands
        {
            public class JWWdirect
            {
                /// <summary>
                /// Every member shown is a const or a nested type, read through the type name, so
                /// no instance is needed to reach them.
                /// </summary>
                public JWWdirect() { }

                public class SettingSub
                {
                    /// <summary>
                    /// Text01 to Text08 name line colours one to eight with full-width digits, and
                    /// Text09 the auxiliary colour. Text11 to Text19 name solid, three dotted, two
                    /// one-dot chain, two two-dot chain and the auxiliary line type.
                    /// </summary>
                    public const string Text01 = "線色１";
                    public const string Text02 = "線色２";
                    public const string Text03 = "線色３";
                    public const string Text04 = "線色４";
                    public const string Text05 = "線色５";
                    public const string Text06 = "線色６";
                    public const string Text07 = "線色７";
                    public const string Text08 = "線色８";
                    public const string Text09 = "補助線色";

                    public const string Text10 = "太さの設定";

                    public const string Text11 = "実線";
                    public const string Text12 = "点線１";
                    public const string Text13 = "点線２";
                    public const string Text14 = "点線３";
                    public const string Text15 = "一点鎖１";
                    public const string Text16 = "一点鎖２";
                    public const string Text17 = "二点鎖１";
                    public const string Text18 = "二点鎖２";
                    public const string Text19 = "補助線種";
                    public const string Text20 = "線種の追加";


                    public const string Error01 = "JWWのペンを選択してください。";
                    public const string Error02 = "レブロの線種名を入力してください。";
                    public const string Error03 = "この線種名はすでに登録されています。";
                    public const string Error04 = "JWWの線種を選択してください。";
                }

                /// <summary>
                /// JWWファイルを出力する
                /// </summary>
                public class Export
                {
                    public const string Text01 = "JWW形式で保存";
                    public const string Text02 = "その他";
                    public const string Text03 = "形式で保存";

                    public const string Text04 = "保存";
                    public const string Text05 = "ビュー";

                    /// <summary>
                    /// Message01 ends with two newlines and Message02 starts with two, so text
                    /// placed between them stands apart. Together they say that line types with
                    /// more than ten pitches become solid lines, because the format allows at most
                    /// ten.
                    /// </summary>
                    public const string Message01 = "下記の線種でピッチが10個を越えています。\n\n";
                    public const string Message02 = "\n\nJWW_CADではピッチの上限が10個のため、これらの線種は実線に変換されます。";

                    /// <summary>
                    /// Message06 and Message08 each end with an open full-width parenthesis that
                    /// Message07 closes. Message06 adds that the file may be damaged or in use, and
                    /// \r\n gives Windows line breaks.
                    /// </summary>
                    public const string Message06 = "ファイルへの書き込みに失敗しました。\r\n指定されたファイルが壊れているか、使用中の可能性があります。\r\n（";
                    public const string Message07 = "）";
                    public const string Message08 = "ファイルへの書き込みに失敗しました。\r\n（";

                    public const string Error01 = "基準となる縮尺の値が不正です。縮尺の分母のみを入力してください。";

                    public const string Operation01 = "基準座標を指定します";
                }

                /// <summary>
                /// JWWファイルを読み込む
                /// </summary>
                public class Import
                {
                    /// <summary>
                    /// Text01 follows the .NET file dialog filter syntax description|pattern, so a
                    /// dialog shows the description and lists only files that match *.jww.
                    /// </summary>
                    public const string Text01 = "JWWファイル (*.jww)|*.jww";
                    public const string Text02 = "読み込み";
                    public const string Text03 = "開く";
                    /// <summary>
                    /// Text04 is a .NET custom numeric format: 12345 gives 12,345 followed by the
                    /// counter suffix 個, and 0 gives 0個.
                    /// </summary>
                    public const string Text04 = "#,##0個";
                    public const string Text05 = "ベタ塗り";
                    public const string Text06 = "半透明";
                    /// <summary>
                    /// Text07 to Text10 hold a {0} placeholder for string.Format. Message15 further
                    /// down takes the image name as {0} and the error text as {1}.
                    /// </summary>
                    public const string Text07 = "{0}形式を開く";
                    public const string Text08 = "{0}形式の読み込み";
                    public const string Text09 = "{0}のレイヤー";
                    public const string Text10 = "{0} になります。";
                    public const string Text11 = "平面図";

                    public const string Message01 = "ファイル {0} は読み込むことができません。\n未対応のバージョンです。";
                    public const string Message02 = "ファイル {0} はJWWファイルではありません。";
                    public const string Message03 = "[JWWファイルの読み込み]";
                    public const string Message04 = "バージョン\u3000{0}\r\n";

                    public const string Message05 = "ファイルへの読み込みに失敗しました。\r\n指定されたファイルが壊れています。\r\n（";
                    public const string Message06 = "）";
                    public const string Message07 = "ファイルへの読み込みに失敗しました。\r\n（";
                    public const string Message08 = "ファイル {0} を読み込むことができませんでした。\r\n対応出来ないバージョンです。";
                    public const string Message09 = "ポリラインの通過点を簡略化しました。\n";
                    public const string Message10 = "・簡略化したポリラインの要素数 = ";
                    public const string Message11 = "・簡略化したポリラインの通過点総数\n";
                    public const string Message12 = "      処理前( ";
                    public const string Message13 = " )　⇒　処理後( ";
                    public const string Message14 = "簡略化できるポリラインはありません。\n\n";
                    public const string Message15 = "画像（{0}）の読み込みでエラーが発生しました。（{1}）";

                    /// <summary>
                    /// Format01 to Format05 name dotted, one-dot chain, two-dot chain, auxiliary
                    /// and double-length line types, with a millimetre length in {0}.
                    /// </summary>
                    public const string Format01 = "点線({0}mm)";
                    public const string Format02 = "一点鎖線({0}mm)";
                    public const string Format03 = "二点鎖線({0}mm)";
                    public const string Format04 = "補助線種({0}mm)";
                    public const string Format05 = "倍長線種({0}mm)";

                    public const string Operation01 = "基準座標を指定します";
                }
                public class OptionJWWFile
                {
                    public const string Text01 = "文字の設定";
                }
                public class JWWSystemServices
                {
                    public const string Text01 = "読み込み";
                    public const string Text02 = "書出し";
                }
                public class LayerDataGrid
                {
                    public const string Text01 = "DXFの画層";
                    public const string Text02 = "Rebroのレイヤー";
                    public const string Text03 = "DWGの色";
                    public const string Text04 = "太さ";
                }
            }
        }
    }
}
