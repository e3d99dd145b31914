/*
 * Holds Japanese captions, progress stages, a warning and errors for reading, editing and saving
 * IFC files, all as compile-time constants.
 */
namespace ValleLia
{
    public partial class LanguageText
    {
        public partial class Commands
        {
            public partial class IFCdirect
            {
                public class TestIFCFileEdit
                {
                    public const string Text01 = "IFCファイル (*.ifc)|*.ifc";
                    public const string Text02 = "IFCファイルの読み込み";
                    public const string Text03 = "読み込み中";
                    public const string Text04 = "変換中";
                    public const string Text05 = "リレーション構築中";
                    public const string Text06 = "書き込み中";
                    public const string Text07 = "IFCファイルの保存";
                    public const string Text08 = " - 修正";

                    public const string Warning01 = "このIFCファイルにはコメント情報があります。";


                    /// <summary>
                    /// Error01 and Error02 name syntax failures in an IFC text line: in
                    /// #12=IFCWALL('a'), the = between #12 and IFCWALL and the quote that closes
                    /// 'a'.
                    /// </summary>
                    public const string Error01 = "要素IDと要素タイプの間にある=が見つかりません。";
                    public const string Error02 = "文字の終わりを示すシングルクォーテーションが見つかりません。";
                    public const string Error03 = "IFCファイルの読み込みに失敗しました。";
                    public const string Error04 = "IFCファイルの書き込みに失敗しました。";
                }
            }
        }
    }
}
