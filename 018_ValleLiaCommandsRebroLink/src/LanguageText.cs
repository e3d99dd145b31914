/*
 * Holds the Japanese user-interface text for the Rebro–Revit link commands as string constants.
 * The constants are grouped into nested classes named after the screen or operation they belong
 * to. Nothing here runs or keeps state: callers read the constants directly as labels, messages or
 * file-dialog filters. Because every member is const, C# copies each value into the referencing
 * code at compile time. An edited string therefore reaches other assemblies only after they are
 * rebuilt.
 */
namespace ValleLia.Commands.RebroLink
{
    /// <summary>
    /// Serves only as a container, so a value is reached through two class names, as in
    /// LanguageText.RevitImport.Error04; no instance is ever needed.
    /// </summary>
    public class LanguageText
    {
        public class BimRvExport
        {
            /// <summary>
            /// Uses the "description|pattern" pair format of the .NET file-dialog Filter property.
            /// The part after the bar decides which files the dialog lists, so editing it changes
            /// behaviour, not just wording.
            /// </summary>
            public const string Text01 = "Revit プロジェクト (*.rvt)|*.rvt";
            public const string Text02 = "Revit (rvt) ファイルの保存";
            public const string Text03 = "中間データの生成中";
            public const string ErrorMessage01 = "この機能は64bit版レブロのみ対応しています。";
            public const string ErrorMessage02 = "RebroLinkRvアドインが選択されていません。";
            /// <summary>
            /// The two literals are joined by compile-time constant folding, so the result is still
            /// a const; no space or line break is inserted between the two sentences.
            /// </summary>
            public const string ErrorMessage03 =
                "中断されているRevit (rvt)ファイルの保存が存在しません。" +
                "Revit( rvt )ファイルの保存を行ってください。";
            public const string MessageForCloud01 = "キャンセルしますが、よろしいですか？";
            public const string MessageForCloud02 = "保存をキャンセルしました。";
        }

        public class BimRvExportSettings
        {
            /// <summary>
            /// Check01 to Check11 are category labels such as piping, duct and electrical; the
            /// numeric suffix is only a name and implies no ordering in the values.
            /// </summary>
            public const string Check01 = "配管";
            public const string Check02 = "ダクト";
            public const string Check03 = "制気口";
            public const string Check04 = "電気";
            public const string Check05 = "機器・器具";
            public const string Check06 = "建築";
            public const string Check07 = "スリーブ";
            public const string Check08 = "鋼材";
            public const string Check09 = "3D図形";
            public const string Check10 = "スペース(汎用)";
            public const string Check11 = "防火・防煙区画(汎用)";
            public const string Check12 = "";
        }

        public class RevitImport
        {
            /// <summary>
            /// The import filter matches *.RebroLinkFromRevit, while the export filter in
            /// RevitExport matches *.RebroLinkToRevit; the extension encodes the direction, so the
            /// two cannot be swapped.
            /// </summary>
            public const string Text01 = "Revit専用レブロリンクファイル (*.RebroLinkFromRevit)|*.RebroLinkFromRevit";
            public const string Text02 = "読み込み";
            public const string Text03 = "Revit専用レブロリンク形式を開く";
            public const string Text04 = "Revit専用レブロリンク形式の読み込み";
            public const string Text05 = "解析中";
            public const string Text06 = "部屋";
            public const string Text07 = "(汎用図形)";
            public const string Text08 = "(置き換え前)";
            public const string Text09 = "(汎用)";
            public const string Text10 = "リレーションの構築";
            public const string Text11 = "レイアウトの作成中";
            public const string Text12 = "グループ未設定";
            public const string Text13 = "平面";
            public const string Text14 = "-平面";
            public const string Text15 = " (汎用図形)";
            public const string Text16 = "ゾーン情報(Revit)";
            public const string Text17 = "（設備）";
            public const string Text18 = "設備要素の読み込み";
            public const string Text19 = "フロア未設定";
            public const string Text20 = "ルートを補正中";
            public const string Text21 = "部材の重なりを調整中";
            public const string Text22 = "単線記号の解析中";
            public const string Text23 = "環境設定の読み込み中";
            public const string Text24 = "スリーブ - ";
            public const string Text25 = "接続用";

            public const string Error01 = "Revit専用レブロリンクファイルでないファイルが指定されています。";
            public const string Error02 = "未対応バージョンのため、読み込む事ができません。";
            public const string Error03 = "アドインの追加を行ってください。";
            /// <summary>
            /// Contains a {0} placeholder for the file's format version plus \n escapes that split
            /// the message into three lines. With string.Format, passing no argument for {0} throws
            /// a FormatException.
            /// </summary>
            public const string Error04 = "このファイルは､上位バージョンのレブロリンクで保存されています。\nファイルバージョン: RebroLink FromRevit Format {0}\nレブロを最新のバージョンにアップデートしてください。";
            public const string EmptySpaceName = "名前なし";
        }

        public class RevitImportSettings
        {
            /// <summary>
            /// Text01 starts with a space and Text07 ends with one; both are fragments joined to
            /// other text, and the spaces keep the pieces apart once concatenated.
            /// </summary>
            public const string Text01 = " バイト";
            public const string Text02 = "不明な用途";
            public const string Text03 = "部屋";
            public const string Text04 = "設備";
            public const string Text05 = "建築";
            public const string Text06 = "その他";
            public const string Text07 = "点 ] ";
            /// <summary>
            /// This filter follows the same "description|pattern" format, and the mapping file
            /// extension appears twice, once in the description and once as the pattern that is
            /// actually matched.
            /// </summary>
            public const string Text08 = "設備マッピングファイル (*.RebroLinkForRevitFacilityMappings)|*.RebroLinkForRevitFacilityMappings";
            public const string Text09 = "設備マッピングの読み込み";
            public const string Text10 = "設備マッピング";
            public const string Text11 = "設備マッピングの保存";
            public const string Text12 = "空間情報";

            public const string Error01 = "ファイルの読み込みに失敗しました。";
            public const string Error02 = "ファイルの保存に失敗しました。";
        }

        public class RevitImportSettingsMapping
        {
            public const string Text01 = "コピーした行の追加";
            public const string Text02 = "貼り付け";
            public const string Text03 = "ユーザー部材";
            public const string Text04 = "設定をリセットする";
            /// <summary>
            /// RGFMapping ends with a space and PartsID ends with a full-width colon; both are
            /// prefixes written directly before a value.
            /// </summary>
            public const string RGFMapping = "<RGFマッピング> ";
            public const string PartsID = "部材ID：";
            /// <summary>
            /// This filter lists only *.RebroRGFMapping files; the description before the bar is
            /// shown to the user and the pattern after it does the matching.
            /// </summary>
            public const string RGFFilter = "RevitGenericFamilyマッピングファイル (*.RebroRGFMapping)|*.RebroRGFMapping";
            public const string RGFUpdating = "RevitGenericFamilyマッピングファイルの展開中...";
            public const string RGFUpdateSuccess = "RevitGenericFamilyマッピング情報が正しく更新できました。";
            public const string RGFUpdateFailed = "RevitGenericFamilyマッピング情報の更新中にエラーが発生しました。";
            public const string RGFNotUpdate = "既に新しいRevitGenericFamilyマッピング情報が設定されているため、設定は更新されませんでした。";
            public const string RGFLoadFailed = "RevitGenericFamilyマッピング情報の読み込み中にエラーが発生しました。";
            /// <summary>
            /// Message01 and Message04 end in a yes/no question after a \n break, while Message02
            /// states the same rule without asking.
            /// </summary>
            public const string Message01 = "カテゴリ以外の並び替え優先順位をファミリより上に設定することはできません。\nグループ表示を外して続行しますか？";
            public const string Message02 = "カテゴリ以外の並び替え優先順位をファミリより上に設定することはできません。";
            public const string Message03 = "すべてのマッピング設定が消去されます。続行しますか？";
            public const string Message04 = "カテゴリ以外の並び替え優先順位がファミリより上に設定されている場合､グループ表示できません。\n並び替え優先順位を変更して続行しますか？";
            /// <summary>
            /// {0} receives the number of duplicate mappings, since the text reads as "there are
            /// {0} duplicated mapping settings"; the ｢｣ brackets are full-width characters and are
            /// part of the string.
            /// </summary>
            public const string WarningFormat01 = "重複したマッピング設定が {0}件あります。\n｢プロパティ条件｣で仕分けしてください。";
        }
        public class RevitImportSettingsMappingCableTrayDialog
        {
            public const string CableRack = "ケーブルラック";
            public const string CableDuct = "ケーブルダクト";
        }

        public class RevitExport
        {
            public const string Text01 = "Revit専用レブロリンクファイル (*.RebroLinkToRevit)|*.RebroLinkToRevit";
            public const string Text02 = "出力要素の収集";
            public const string Text03 = "保存";
            public const string Text04 = "Revitリンク出力";

            /// <summary>
            /// Property01 and the PartsName values are suffixes or short words appended to names;
            /// Property01's leading space separates it from the name it follows.
            /// </summary>
            public const string Property01 = " (レブロ)";
            public const string PartsName01 = "(インサイド)";
            public const string PartsName02 = "(アウトサイド)";
            public const string PartsName03 = "(竪)";
            public const string PartsName04 = "丸形";
            public const string PartsName05 = "角形";
            public const string PartsName06 = "丸";
            public const string PartsName07 = "角";
            public const string Name01 = "配管";
            public const string Name02 = "ダクト";
            public const string CustomPropertyCategory = "カスタム";

            public const string Message01 = "BE-Bridge/設備IFCファイル経由で読み込まれた設備部材がある図面はRevit出力できません。";
            /// <summary>
            /// The \n splits this notice into two lines: no elements to save, then that an empty
            /// link file was written.
            /// </summary>
            public const string Message02 = "保存する要素が存在しません。\n空のレブロリンクファイルを出力しました。";
        }

        public class RevitExportSettings
        {
            /// <summary>
            /// This export list has nine labels and orders them differently from
            /// BimRvExportSettings (for example, sleeve is Check06 here but Check07 there), so
            /// equal constant names in the two classes do not mean equal text.
            /// </summary>
            public const string Check01 = "配管";
            public const string Check02 = "ダクト";
            public const string Check03 = "制気口";
            public const string Check04 = "電気";
            public const string Check05 = "機器・器具";
            public const string Check06 = "スリーブ";
            public const string Check07 = "鋼材";
            public const string Check08 = "ゾーン";
            public const string Check09 = "部屋";
        }

        public class RevitImportSettingsMappingFamilyPanel
        {
            public const string Text01 = "ユーザー部材";
            public const string Text02 = "メーカー提供部材";
            public const string Text03 = "ユーザー記号";
            public const string Text04 = "共有ユーザー部材";
            public const string Text05 = "共有メーカー提供部材";
            public const string Text06 = "共有ユーザー記号";
            /// <summary>
            /// Name01 begins with a space so it can be appended directly after a family name to
            /// mark the reversed variant.
            /// </summary>
            public const string Name01 = " (反転)";
        }
        public class RevitImportSettingsFamilyDialog
        {
            public const string Text01 = "共有の設定";
        }

        public class MappingParts
        {
            /// <summary>
            /// These two values match Text04 and Text06 of RevitImportSettingsMappingFamilyPanel,
            /// but they are separate constants; changing one leaves the other unchanged.
            /// </summary>
            public const string Text01 = "共有ユーザー部材";
            public const string Text02 = "共有ユーザー記号";

        }

        public class XMpLantImport
        {
            /// <summary>
            /// Error03 quotes the 0° to 15° range in its text, so any change to the accepted angle
            /// range needs this wording changed to match.
            /// </summary>
            public const string Error03 = "誤差と見なす角度は0°～15°の範囲内にしてください。";
        }

        public class RevitImportSettingsFireProofStructureEditDialog
        {
            public const string Error01 = "分類が設定されていません。";
            public const string Error02 = "項目が設定されていません。";
            public const string Error03 = "値が設定されていません。";
        }

        public class MappingPartsPanel
        {
            public const string Text01 = "キャンバス";
        }
        
        public class MappingPipeCtrlCell
        {
            public const string Text01 = "角";
            public const string Text02 = "人孔桝";
            public const string Text03 = "小口径塩ビ桝";
            public const string ComboBoxText01 = "インバート桝";
            public const string ComboBoxText02 = "ため桝";
            public const string ComboBoxText03 = "トラップ桝";
            public const string ComboBoxText04 = "ドロップ桝";
            public const string ComboBoxText05 = "雨水桝";
            public const string ComboBoxText06 = "汚水桝";
            public const string ComboBoxText07 = "丸印1";
            public const string ComboBoxText08 = "人孔鉄蓋";
            public const string ComboBoxText09 = "バツ印";
            public const string ComboBoxText10 = "雑排水桝";
            public const string ComboBoxText11 = "丸印2";
            /// <summary>
            /// Error01 to Error07 hold item names, such as basin size and depth, rather than full
            /// sentences.
            /// </summary>
            public const string Error01 = "桝サイズ";
            public const string Error02 = "桝深さ";
            public const string Error03 = "傾斜部";
            public const string Error04 = "底厚";
            public const string Error05 = "ステップ";
            public const string Error06 = "泥だまり";
            public const string Error07 = "蓋寸法";
        }

        public class RevitImportSettingsMappingRefrigerantSizeSettingDialog
        {
            public const string Text01 = "冷媒サイズの設定";
        }

        public class RevitImportSettingsMappingRefrigerantSizeSettingAddDialog
        {
            public const string Title = "サイズの設定";
            /// <summary>
            /// Text01, Text03 and Text06 share the same gas-pipe text, and Text02 and Text07 share
            /// the liquid-pipe text; each constant is still independent, so an edit affects only
            /// the one changed.
            /// </summary>
            public const string Text01 = "ガス管";
            public const string Text02 = "液管";
            public const string Text03 = "ガス管";
            public const string Text04 = "高低圧ガス管";
            public const string Text05 = "サイズ";
            public const string Text06 = "ガス管";
            public const string Text07 = "液管";
            /// <summary>
            /// Warning01 to Warning03 cover an empty parameter name, an empty value and a parameter
            /// name and value pair that already exists, in that order.
            /// </summary>
            public const string Warning01 = "パラメータ名を入力してください。";
            public const string Warning02 = "値を入力してください。";
            public const string Warning03 = "すでに同じパラメータ名と値があります。";
        }
    }
}
