namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// 本名前空間のリソース用のスプリングクラス。
    /// </summary>
    public class LanguageText
    {
        //--------------------------------------------------------------------------------

        /// <summary>
        /// 見本用のリソース。
        /// </summary>
        public class Sample
        {
            /// <summary>
            /// 空文字は設定できません。
            /// </summary>
            public const string Message01 = "空文字は設定できません/";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// 加工用のリソース。
        /// </summary>
        public class Fabricate
        {
            /// <summary>
            /// 内フランジ。
            /// </summary>
            public const string Text01 = "内フランジ";

            /// <summary>
            /// Rebro図面の拡張子。
            /// </summary>
            public const string RebroExtension = "Rebro図面ファイル (*.reb)|*.reb";

            /// <summary>
            /// 「教育用レブロの加工集計コマンドは、下記の制限があります。」。
            /// </summary>
            public const string Infomation01 = "教育用レブロの加工集計コマンドは、下記の制限があります。\n";

            /// <summary>
            /// 「・系統出力の上限が3件 」。
            /// </summary>
            public const string Infomation02 = "・系統出力の上限が3件\n";

            /// <summary>
            /// 「・帳票出力時の行数の上限が8行」。
            /// </summary>
            public const string Infomation03 = "・帳票出力時の行数の上限が8行\n";

            /// <summary>
            /// 「・長さの値を「×××」で表示」。
            /// </summary>
            public const string Infomation04 = "・長さの値を「×××」で表示";

            /// <summary>
            /// 「教育用レブロのユニット図コマンドは、下記の制限があります。」。
            /// </summary>
            public const string Infomation05 = "教育用レブロのユニット図コマンドは、下記の制限があります。\n";

            /// <summary>
            /// 「教育用レブロの加工図コマンドは、下記の制限があります。」。
            /// </summary>
            public const string Infomation06 = "教育用レブロの加工図コマンドは、下記の制限があります。\n";

            /// <summary>
            /// 「・寸法線は非表示」。
            /// </summary>
            public const string Infomation07 = "・寸法線は非表示";

            /// <summary>
            /// 「ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。」。
            /// </summary>
            public const string Error01 = "ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。";

            /// <summary>
            /// 「重複する内容をまとめています...」。
            /// </summary>
            public const string DuplicateProgressMessage = "重複する内容をまとめています...";

            /// <summary>
            /// 「出力データを抽出しています...」。
            /// </summary>
            public const string CreateBlockProgressMessage = "出力データを抽出しています...";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// テンプレートファイルを扱う機能のリソース。
        /// </summary>
        public class TemplateUtility
        {
            /// <summary>
            /// 「テンプレート(xlsx)」。
            /// </summary>
            public const string XlsxTemp = "テンプレート(xlsx)";

            /// <summary>
            /// 「テンプレート(xls)」。
            /// </summary>
            public const string XlsTemp = "テンプレート(xls)";

            /// <summary>
            /// 「テンプレート１(xlsx)」。
            /// </summary>
            public const string XlsxTemp1 = "テンプレート１(xlsx)";

            /// <summary>
            /// 「テンプレート１(xls)」。
            /// </summary>
            public const string XlsTemp1 = "テンプレート１(xls)";

            /// <summary>
            /// 「テンプレート２(xlsx)」。
            /// </summary>
            public const string XlsxTemp2 = "テンプレート２(xlsx)";

            /// <summary>
            /// 「テンプレート２(xls)」。
            /// </summary>
            public const string XlsTemp2 = "テンプレート２(xls)";

            /// <summary>
            /// 「ユニット図(A4)」。
            /// </summary>
            public const string Text04 = "ユニット図(A4)";

            /// <summary>
            /// 「ユニット図(A3)」。
            /// </summary>
            public const string Text05 = "ユニット図(A3)";

            /// <summary>
            /// 「単品加工図(3段)」。
            /// </summary>
            public const string Text06 = "単品加工図(3段)";

            /// <summary>
            /// 「単品加工図(5段)」。
            /// </summary>
            public const string Text07 = "単品加工図(5段)";

            /// <summary>
            /// 「ダクト部材図」。
            /// </summary>
            public const string Text08 = "ダクト部材図";

            /// <summary>
            /// 「ダクト単品図(板厚別)」。
            /// </summary>
            public const string Text09 = "ダクト単品図(板厚別)";

            /// <summary>
            /// 「ダクト単品図」。
            /// </summary>
            public const string Text10 = "ダクト単品図";

            /// <summary>
            /// 「直管リスト」。
            /// </summary>
            public const string Text11 = "直管リスト";

            /// <summary>
            /// 「フランジ・補強・平鉄リスト」。
            /// </summary>
            public const string Text12 = "フランジ・補強・平鉄リスト";

            /// <summary>
            /// 「プレハブリスト(A3-4x4)」。
            /// </summary>
            public const string Text13 = "プレハブリスト(A3-4x4)";

            /// <summary>
            /// 「プレハブリスト(A4-3x3)」。
            /// </summary>
            public const string Text14 = "プレハブリスト(A4-3x3)";

            /// <summary>
            /// 「系統管理」。
            /// </summary>
            public const string EntityTreeName = "系統管理";

            /// <summary>
            /// 「合成図面の読み込み」。
            /// </summary>
            public const string ProgressTitle01 = "合成図面の読み込み";

            /// <summary>
            /// 「基となるテンプレートをコピーすることができませんでした。」。
            /// </summary>
            public const string ErrorText01 = "基となるテンプレートをコピーすることができませんでした。";

            /// <summary>
            /// 「ファイルの保存に失敗しました。」。
            /// </summary>
            public const string ErrorText02 = "ファイルの保存に失敗しました。";

            /// <summary>
            /// 「Microsoft Excelファイル (*.xlsx, *.xls)|*.xlsx;*.xls|Microsoft Excelファイル (*.xlsx)|*.xlsx|Microsoft Excelファイル (*.xls)|*.xls」。
            /// </summary>
            public const string FilterText01 = "Microsoft Excelファイル (*.xlsx, *.xls)|*.xlsx;*.xls" + "|Microsoft Excelファイル (*.xlsx)|*.xlsx" + "|Microsoft Excelファイル (*.xls)|*.xls";

            /// <summary>
            /// 「Rebro図面ファイル (*.reb)|*.reb」。
            /// </summary>
            public const string FilterText02 = "Rebro図面ファイル (*.reb)|*.reb";

            /// <summary>
            /// 「ファイルから読み込み」。
            /// </summary>
            public const string TitleText01 = "ファイルから読み込み";

            /// <summary>
            /// 「ファイルに保存」。
            /// </summary>
            public const string TitleText02 = "ファイルに保存";

            /// <summary>
            /// 「加工集計ファイル (*.xlsx)|*.xlsx」
            /// </summary>
            public const string FilterXlsx = "加工集計ファイル (*.xlsx)|*.xlsx";

            /// <summary>
            /// 「加工集計ファイル (*.xls)|*.xls」
            /// </summary>
            public const string FilterXls = "加工集計ファイル (*.xls)|*.xls";

            /// <summary>
            /// 「加工集計」。
            /// </summary>
            public const string TitleFabricate = "加工集計";

            /// <summary>
            /// 「ユニット図」。
            /// </summary>
            public const string TitleUnitChart = "ユニット図";

            /// <summary>
            /// 「ダクト部材図」。
            /// </summary>
            public const string TitleRectDuctPartChart = "ダクト部材図";

            /// <summary>
            /// 「ダクト単品図」。
            /// </summary>
            public const string TitleRectDuctChart = "ダクト単品図";

            /// <summary>
            /// 「直管リスト」。
            /// </summary>
            public const string TitleRectDuctStraightList = "直管リスト";

            /// <summary>
            /// 「フランジ・補強・平鉄リスト」。
            /// </summary>
            public const string TitleRectDuctFlangeList = "フランジ・補強・平鉄リスト";

            /// <summary>
            /// 「CAMリンク(フカガワ)」。
            /// </summary>
            public const string TitleRectDuctCAMLinkFKGW = "CAMリンク(フカガワ)";

            /// <summary>
            /// 「丸ダクト加工集計」。
            /// </summary>
            public const string TitleSpiralDuctFabricateList = "丸ダクト加工集計";

            /// <summary>
            /// 「プレハブリスト」。
            /// </summary>
            public const string TitleSpiralDuctUnitChart = "プレハブリスト";

            /// <summary>
            /// 「丸ダクト直管リスト」。
            /// </summary>
            public const string TitleSpiralDuctList = "丸ダクト直管リスト";

            /// <summary>
            /// 「丸ダクト継手リスト」。
            /// </summary>
            public const string TitleSpiralDuctJointList = "丸ダクト継手リスト";

            /// <summary>
            /// 「フレキシブルダクトリスト」。
            /// </summary>
            public const string TitleFlexibleDuctList = "フレキシブルダクトリスト";

            /// <summary>
            /// 「丸ダクト直管リストファイル (*.xlsx)|*.xlsx」。
            /// </summary>
            public const string SpiralDuctExportListFilterXlsx01 = "丸ダクト直管リストファイル (*.xlsx)|*.xlsx";

            /// <summary>
            /// 「丸ダクト直管リストファイル (*.xls)|*.xls」。
            /// </summary>
            public const string SpiralDuctExportListFilterXls01 = "丸ダクト直管リストファイル (*.xls)|*.xls";

            /// <summary>
            /// 「丸ダクト継手リストファイル (*.xlsx)|*.xlsx」。
            /// </summary>
            public const string SpiralDuctExportListFilterXlsx02 = "丸ダクト継手リストファイル (*.xlsx)|*.xlsx";

            /// <summary>
            /// 「丸ダクト継手リストファイル (*.xls)|*.xls」。
            /// </summary>
            public const string SpiralDuctExportListFilterXls02 = "丸ダクト継手リストファイル (*.xls)|*.xls";

            /// <summary>
            /// 「フレキシブルダクトリストファイル (*.xlsx)|*.xlsx」。
            /// </summary>
            public const string SpiralDuctExportListFilterXlsx03 = "フレキシブルダクトリストファイル (*.xlsx)|*.xlsx";

            /// <summary>
            /// 「フレキシブルダクトリストファイル (*.xls)|*.xls」。
            /// </summary>
            public const string SpiralDuctExportListFilterXls03 = "フレキシブルダクトリストファイル (*.xls)|*.xls";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// ChartCreateNumberAndAttributePanelのためのリソース。
        /// </summary>
        public class ChartCreateNumberAndAttributePanel
        {
            /// <summary>
            /// 「加工番号」。
            /// </summary>
            public const string FabricateNumberName = "加工番号";

            /// <summary>
            /// 「ユニット番号」。
            /// </summary>
            public const string UnitNumberName = "ユニット番号";

            /// <summary>
            /// 「プレハブ番号」。
            /// </summary>
            public const string PrefabricateNumberName = "プレハブ番号";

            /// <summary>
            /// 「不明な番号」。
            /// </summary>
            public const string UnknownNumberName = "不明な番号";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// NumberingListPanelのためのリソース。
        /// </summary>
        public class NumberingListPanel
        {
            /// <summary>
            /// 「ユニット名 - 番号」
            /// </summary>
            public const string NameValueBoxTitleUnit = "ユニット名 - 番号";

            /// <summary>
            /// 「加工番号」
            /// </summary>
            public const string NameValueBoxTitleFabricate = "加工番号";

            /// <summary>
            /// 「単品番号」
            /// </summary>
            public const string NameValueBoxTitleIndividual = "単品番号";

            /// <summary>
            /// 「不明な番号」
            /// </summary>
            public const string NameValueBoxTitleUnknown = "不明な番号";


            /// <summary>
            /// 「番号」
            /// </summary>
            public const string Header01 = "番号";

            /// <summary>
            /// 「部材」
            /// </summary>
            public const string Header02 = "部材";

            /// <summary>
            /// 「長さ(実長)」
            /// </summary>
            public const string Header03 = "長さ(実長)";

            /// <summary>
            /// 「重量(kg)」
            /// </summary>
            public const string Header04 = "重量(kg)";

            /// <summary>
            /// 「個数」
            /// </summary>
            public const string Header05 = "個数";

            /// <summary>
            /// 「番号」
            /// </summary>
            public const string Header06 = "番号";

            /// <summary>
            /// 「長さ(実長)」
            /// </summary>
            public const string Header07 = "長さ(実長)";

            /// <summary>
            /// 「前部材」
            /// </summary>
            public const string Header08 = "前部材";

            /// <summary>
            /// 「後部材」
            /// </summary>
            public const string Header09 = "後部材";


            /// <summary>
            /// テキスト用の「ユニット」
            /// </summary>
            public const string Text01 = "ユニット";

            /// <summary>
            /// テキスト用の「プレハブ」
            /// </summary>
            public const string Text02 = "プレハブ";


            /// <summary>
            /// 「[ {0} ]を完全に削除しますか？」。
            /// </summary>
            public const string Text03 = "[ {0} ]を完全に削除しますか？";

            /// <summary>
            /// 「名前の削除」。
            /// </summary>
            public const string Text04 = "名前の削除";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// NumberingUtilityBasePipeのためのリソース。
        /// </summary>
        public class NumberingUtilityBasePipe
        {
            /// <summary>
            /// 「ベンド」。
            /// </summary>
            public const string NoteText01 = "ベンド";

            /// <summary>
            /// 「、」。
            /// </summary>
            public const string NoteComma = "、";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// NumberingUtilityBaseRectDuctのためのリソース。
        /// </summary>
        public class NumberingUtilityBaseRectDuct
        {
            /// <summary>
            /// 直管
            /// </summary>
            public const string DuctName = "直管";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// NumberingUtilityBaseSpiralDuctのためのリソース。
        /// </summary>
        public class NumberingUtilityBaseSpiralDuct
        {
            /// <summary>
            /// 「内フランジ」
            /// </summary>
            public const string Text01 = "内フランジ";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// RectDuctExportDialogのためのリソース。
        /// </summary>
        public class RectDuctExportDialog
        {
            /// <summary>
            /// 「CAMリンク(フカガワ)」。
            /// </summary>
            public const string Text01 = "CAMリンク(フカガワ)";

            /// <summary>
            /// 「単品図」。
            /// </summary>
            public const string Text02 = "単品図";

            /// <summary>
            /// 「テンプレート」。
            /// </summary>
            public const string Text03 = "テンプレート";

            /// <summary>
            /// 「ダクト単品図」。
            /// </summary>
            public const string Text04 = "ダクト単品図";

            /// <summary>
            /// 「Rebro図面ファイル (*.reb)|*.reb」。
            /// </summary>
            public const string Text05 = "Rebro図面ファイル (*.reb)|*.reb";

            /// <summary>
            /// 「ファイルから読み込み」。
            /// </summary>
            public const string Text06 = "ファイルから読み込み";

            /// <summary>
            /// 「テンプレートの削除」。
            /// </summary>
            public const string Text07 = "テンプレートの削除";


            /// <summary>
            /// 「出力する系統を選択してください」
            /// </summary>
            public const string Error01 = "出力する系統を選択してください";

            /// <summary>
            /// 「基となるテンプレートを取得することができませんでした。」
            /// </summary>
            public const string Error02 = "基となるテンプレートを取得することができませんでした。";

            /// <summary>
            /// 「基となるテンプレートをコピーすることができませんでした。」
            /// </summary>
            public const string Error03 = "基となるテンプレートをコピーすることができませんでした。";

            /// <summary>
            /// 「ファイルに保存できませんでした。」
            /// </summary>
            public const string Error04 = "ファイルに保存できませんでした。";


            /// <summary>
            /// {0}:出力先の単品図で、すでに作図されている{0}系統を非表示にしました。差し替える場合は先に単品図から系統を削除する必要があります。
            /// </summary>
            public const string Format01 = "出力先の単品図で、すでに作図されている{0}系統を非表示にしました。差し替える場合は先に単品図から系統を削除する必要があります。";

            /// <summary>
            /// 「{0}を削除します。よろしいですか」
            /// </summary>
            public const string Format02 = "{0}を削除します。よろしいですか";

            /// <summary>
            /// 「(」
            /// </summary>
            public const string Text08 = "(";

            /// <summary>
            /// 「) - 」
            /// </summary>
            public const string Text09 = ") - ";

            /// <summary>
            /// 「ファイルに保存」。
            /// </summary>
            public const string Text10 = "ファイルに保存";

            /// <summary>
            /// 「直管リスト」。
            /// </summary>
            public const string Text11 = "直管リスト";

            /// <summary>
            /// 「フランジ・補強・平鉄リスト」。
            /// </summary>
            public const string Text12 = "フランジ・補強・平鉄リスト";

            /// <summary>
            /// 「Microsoft Excelファイル (*.xlsx)|*.xlsx」。
            /// </summary>
            public const string Text13 = "Microsoft Excelファイル (*.xlsx)|*.xlsx";

            /// <summary>
            /// 「鉄」。
            /// </summary>
            public const string Text14 = "鉄";

            /// <summary>
            /// 「Rebro 絞り込み方法の設定ファイル (*.RebroFilterSettings)|*.RebroFilterSettings」。
            /// </summary>
            public const string Text15 = "Rebro 絞り込み方法の設定ファイル (*.RebroFilterSettings)|*.RebroFilterSettings";

            /// <summary>
            /// 「絞り込み方法の設定」。
            /// </summary>
            public const string Text16 = "絞り込み方法の設定";

            /// <summary>
            /// 「設定の保存」。
            /// </summary>
            public const string Text17 = "設定の保存";

            /// <summary>
            /// 「設定の読み込み」。
            /// </summary>
            public const string Text18 = "設定の読み込み";

            /// <summary>
            /// 「設定を削除しますか？」。
            /// </summary>
            public const string Text19 = "設定を削除しますか？";

            /// <summary>
            /// 「絞り込み方法を設定してください。」
            /// </summary>
            public const string Error05 = "絞り込み方法を設定してください。";
        }

        /// <summary>
        /// RectDuctExportFilterSettingDialogのためのリソース。
        /// </summary>
        public class RectDuctExportFilterSettingDialog
        {
            /// <summary>
            /// 「名称を入力してください。」
            /// </summary>
            public const string Error01 = "名称を入力してください。";
            /// <summary>
            /// 「すでに同じ名称が存在します。」
            /// </summary>
            public const string Error02 = "すでに同じ名称が存在します。";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// OptionRectDuctMethodPanelのためのリソース。
        /// </summary>
        public class OptionRectDuctMethodPanel
        {
            /// <summary>
            /// 「ダクト加工」。
            /// </summary>
            public const string Text01 = "ダクト加工";

            /// <summary>
            /// 「加工方法」。
            /// </summary>
            public const string Text02 = "加工方法";

            /// <summary>
            /// 「名前」。
            /// </summary>
            public const string Text03 = "名前";

            /// <summary>
            /// 「設定の追加」。
            /// </summary>
            public const string Text04 = "設定の追加";

            /// <summary>
            /// 「設定の複写」。
            /// </summary>
            public const string Text05 = "設定の複写";

            /// <summary>
            /// 「設定の編集」。
            /// </summary>
            public const string Text06 = "設定の編集";

            /// <summary>
            /// 「設定の削除」。
            /// </summary>
            public const string Text07 = "設定の削除";

            /// <summary>
            /// 「「{0}」の設定を削除しますか？」
            /// </summary>
            public const string Format01 = "「{0}」の設定を削除しますか？";

            /// <summary>
            /// 「{0} mmを超えるサイズ」。
            /// </summary>
            public const string Format02 = "{0} mmを超えるサイズ";
        }

        /// <summary>
        /// OptionRectDuctMethodAddDialogのためのリソース。
        /// </summary>
        public class OptionRectDuctMethodAddDialog
        {
            /// <summary>
            /// 「加工方法の追加」。
            /// </summary>
            public const string Text01 = "加工方法の追加";

            /// <summary>
            /// 「加工方法の編集」。
            /// </summary>
            public const string Text02 = "加工方法の編集";

            /// <summary>
            /// 「すでに同じ条件の加工方法が存在します。」。
            /// </summary>
            public const string Error01 = "すでに同じ条件の加工方法が存在します。";

            /// <summary>
            /// 「{0}に0未満の値が設定されています。」。
            /// </summary>
            public const string Format01 = "{0}に0未満の値が設定されています。";

            /// <summary>
            /// 「{0} mmを超えるサイズ」。
            /// </summary>
            public const string Format02 = "{0} mmを超えるサイズ";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// RectDuctFPCExportのためのリソース。
        /// </summary>
        public class RectDuctFPCExport
        {
            /// <summary>
            /// 「フカガワ専用レブロリンクファイル (*.RebroLinkToFukagawa)|*.RebroLinkToFukagawa」。
            /// </summary>
            public const string Text01 = "フカガワ専用レブロリンクファイル (*.RebroLinkToFukagawa)|*.RebroLinkToFukagawa";

            /// <summary>
            /// 「フカガワ専用レブロリンクファイルの保存」。
            /// </summary>
            public const string Text02 = "フカガワ専用レブロリンクファイルの保存";

            /// <summary>
            /// 「CAMリンク(フカガワ)」。
            /// </summary>
            public const string Text03 = "CAMリンク(フカガワ)";

            /// <summary>
            /// 「なし」。
            /// </summary>
            public const string Text04 = "なし";

            /// <summary>
            /// 「ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。」。
            /// </summary>
            public const string Error01 = "ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。";

            /// <summary>
            /// 「以下の要素は非対応の形状のため出力できませんでした。」
            /// </summary>
            public const string Error02 = "以下の要素は非対応の形状のため出力できませんでした。";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// RectDuctChartSaveのためのリソース。
        /// </summary>
        public class RectDuctChartSave
        {
            /// <summary>
            /// 「ダクト単品図」。
            /// </summary>
            public const string Text01 = "ダクト単品図";

            /// <summary>
            /// 「Rebro図面ファイル (*.reb)|*.reb」。
            /// </summary>
            public const string Text02 = "Rebro図面ファイル (*.reb)|*.reb";

            /// <summary>
            /// 「合成図面の読み込み」。
            /// </summary>
            public const string Text03 = "合成図面の読み込み";

            /// <summary>
            /// 「ハゼ代」。
            /// </summary>
            public const string Text04 = "ハゼ代";

            /// <summary>
            /// 「ボタン」。
            /// </summary>
            public const string Text05 = "ボタン";


            /// <summary>
            /// 「テンプレートの複写が出来ませんでした。」
            /// </summary>
            public const string Message01 = "テンプレートの複写が出来ませんでした。";

            /// <summary>
            /// 「{0}はすでに存在します。上書きしますか？」。
            /// </summary>
            public const string Format01 = "{0}はすでに存在します。上書きしますか？";
        }

        /// <summary>
        /// RectDuctChartLoadのためのリソース。
        /// </summary>
        public class RectDuctChartLoad
        {
            /// <summary>
            /// 「地平」。
            /// </summary>
            public const string Text01 = "地平";

            /// <summary>
            /// 「天平」。
            /// </summary>
            public const string Text02 = "天平";

            /// <summary>
            /// 「芯平」。
            /// </summary>
            public const string Text03 = "芯平";

            /// <summary>
            /// 「下端」。
            /// </summary>
            public const string Text04 = "下端";

            /// <summary>
            /// 「中心」。
            /// </summary>
            public const string Text05 = "中心";

            /// <summary>
            /// 「なし」。
            /// </summary>
            public const string Text06 = "なし";

            /// <summary>
            /// 「工法」。
            /// </summary>
            public const string Text07 = "工法";

            /// <summary>
            /// 「横」。
            /// </summary>
            public const string Text08 = "横";

            /// <summary>
            /// 「縦」。
            /// </summary>
            public const string Text09 = "縦";

            /// <summary>
            /// 「合成図面の読み込み」。
            /// </summary>
            public const string Text10 = "合成図面の読み込み";

            /// <summary>
            /// 「切り欠き面の直部長さ」。
            /// </summary>
            public const string Text11 = "切り欠き面の直部長さ";

            /// <summary>
            /// 「羽根{0}枚」。
            /// </summary>
            public const string Format01 = "羽根{0}枚";

            /// <summary>
            /// 「**日付」。
            /// </summary>
            public const string Keyword01 = "**日付";

            /// <summary>
            /// 「**材料」。
            /// </summary>
            public const string Keyword02 = "**材料";

            /// <summary>
            /// 「**仕様」。
            /// </summary>
            public const string Keyword03 = "**仕様";

            /// <summary>
            /// 「**保温」。
            /// </summary>
            public const string Keyword04 = "**保温";

            /// <summary>
            /// 「**はぜ」。
            /// </summary>
            public const string Keyword05 = "**はぜ";

            /// <summary>
            /// 「**工法」。
            /// </summary>
            public const string Keyword06 = "**工法";

            /// <summary>
            /// 「**系統」。
            /// </summary>
            public const string Keyword07 = "**系統";

            /// <summary>
            /// 「**数量」。
            /// </summary>
            public const string Keyword08 = "**数量";

            /// <summary>
            /// 「**板厚」。
            /// </summary>
            public const string Keyword09 = "**板厚";

            /// <summary>
            /// 「**シール」。
            /// </summary>
            public const string Keyword10 = "**シール";

            /// <summary>
            /// 「**補強リブ」。
            /// </summary>
            public const string Keyword11 = "**補強リブ";

            /// <summary>
            /// 「**補強フランジ」。
            /// </summary>
            public const string Keyword12 = "**補強フランジ";

            /// <summary>
            /// 「**部材情報」。
            /// </summary>
            public const string Keyword13 = "**部材情報";


            /// <summary>
            /// 「保存したダクト単品図の図面を開くことができませんでした。」
            /// </summary>
            public const string Error01 = "保存したダクト単品図の図面を開くことができませんでした。";

            /// <summary>
            /// 「テンプレートのレイアウトが見つかりませんでした。レイアウト名が\"Template\"のレイアウトが必要です。」
            /// </summary>
            public const string Error02 = "テンプレートのレイアウトが見つかりませんでした。レイアウト名が\"Template\"のレイアウトが必要です。";

            /// <summary>
            /// 「ダクト単品図を作成する系統がありません。」
            /// </summary>
            public const string Error03 = "ダクト単品図を作成する系統がありません。";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// RectDuctCreateListのためのリソース。
        /// </summary>
        public class RectDuctCreateList
        {
            /// <summary>
            /// 「**日付」。
            /// </summary>
            public const string Keyword01 = "**日付";

            /// <summary>
            /// 「**数量」。
            /// </summary>
            public const string Keyword02 = "**数量";

            /// <summary>
            /// 「**番号」。
            /// </summary>
            public const string Keyword03 = "**番号";

            /// <summary>
            /// 「**系統」。
            /// </summary>
            public const string Keyword04 = "**系統";

            /// <summary>
            /// 「**サイズ」。
            /// </summary>
            public const string Keyword05 = "**サイズ";

            /// <summary>
            /// 「**長さ(実長)」。
            /// </summary>
            public const string Keyword06 = "**長さ(実長)";

            /// <summary>
            /// 「**工法1」。
            /// </summary>
            public const string Keyword07 = "**工法1";

            /// <summary>
            /// 「**工法2」。
            /// </summary>
            public const string Keyword08 = "**工法2";

            /// <summary>
            /// 「**開口」。
            /// </summary>
            public const string Keyword09 = "**開口";

            /// <summary>
            /// 「**材料」。
            /// </summary>
            public const string Keyword10 = "**材料";

            /// <summary>
            /// 「**仕様」。
            /// </summary>
            public const string Keyword11 = "**仕様";

            /// <summary>
            /// 「**保温」。
            /// </summary>
            public const string Keyword12 = "**保温";

            /// <summary>
            /// 「**はぜ」。
            /// </summary>
            public const string Keyword13 = "**はぜ";

            /// <summary>
            /// 「**板厚」。
            /// </summary>
            public const string Keyword14 = "**板厚";

            /// <summary>
            /// 「**シール」。
            /// </summary>
            public const string Keyword15 = "**シール";

            /// <summary>
            /// 「**補強リブ」。
            /// </summary>
            public const string Keyword16 = "**補強リブ";

            /// <summary>
            /// 「**補強フランジ」。
            /// </summary>
            public const string Keyword17 = "**補強フランジ";

            /// <summary>
            /// 「**内フランジ」。
            /// </summary>
            public const string Keyword18 = "**内フランジ";

            /// <summary>
            /// 「**t1.6」。
            /// </summary>
            public const string Keyword19 = "**t1.6";

            /// <summary>
            /// 「**鋼材材質」。
            /// </summary>
            public const string Keyword20 = "**鋼材材質";

            /// <summary>
            /// 「**種別」。
            /// </summary>
            public const string Keyword21 = "**種別";

            /// <summary>
            /// 「**鋼材サイズ」。
            /// </summary>
            public const string Keyword22 = "**鋼材サイズ";

            /// <summary>
            /// 「**フランジサイズ」。
            /// </summary>
            public const string Keyword23 = "**フランジサイズ";

            /// <summary>
            /// 「直管リストファイル (*.xlsx)|*.xlsx」。
            /// </summary>
            public const string Text01 = "直管リストファイル (*.xlsx)|*.xlsx";

            /// <summary>
            /// 「直管リスト」。
            /// </summary>
            public const string Text02 = "直管リスト";

            /// <summary>
            /// 「設定」。
            /// </summary>
            public const string Text03 = "設定";

            /// <summary>
            /// 「入力項目名S」。
            /// </summary>
            public const string Text04 = "入力項目名S";

            /// <summary>
            /// 「入力項目名E」。
            /// </summary>
            public const string Text05 = "入力項目名E";

            /// <summary>
            /// 「フランジ・補強・平鉄リストファイル (*.xlsx)|*.xlsx」。
            /// </summary>
            public const string Text06 = "フランジ・補強・平鉄リストファイル (*.xlsx)|*.xlsx";

            /// <summary>
            /// 「フランジ・補強・平鉄リスト」。
            /// </summary>
            public const string Text07 = "フランジ・補強・平鉄リスト";

            /// <summary>
            /// 「リスト」。
            /// </summary>
            public const string Text08 = "リスト";

            /// <summary>
            /// 「工法」。
            /// </summary>
            public const string Text10 = "工法";

            /// <summary>
            /// 「横」。
            /// </summary>
            public const string Text11 = "横";

            /// <summary>
            /// 「縦」。
            /// </summary>
            public const string Text12 = "縦";

            /// <summary>
            /// 「開口あり」。
            /// </summary>
            public const string Text13 = "開口あり";

            /// <summary>
            /// 「○」。
            /// </summary>
            public const string Text14 = "○";

            /// <summary>
            /// 「アングル工法」。
            /// </summary>
            public const string Text15 = "アングル工法";

            /// <summary>
            /// 「アングル(内)工法」。
            /// </summary>
            public const string Text16 = "アングル(内)工法";

            /// <summary>
            /// 「アングル(実管内)工法」。
            /// </summary>
            public const string Text17 = "アングル(実管内)工法";

            /// <summary>
            /// 「なし」。
            /// </summary>
            public const string Text18 = "なし";

            /// <summary>
            /// 「内」。
            /// </summary>
            public const string Text19 = "内";

            /// <summary>
            /// 「実管内」。
            /// </summary>
            public const string Text20 = "実管内";


            /// <summary>
            /// 「ファイルの保存に失敗しました。」
            /// </summary>
            public const string Error01 = "ファイルの保存に失敗しました。";

            /// <summary>
            /// 「CSVファイルの保存に失敗しました。」
            /// </summary>
            public const string Error02 = "CSVファイルの保存に失敗しました。";

            /// <summary>
            /// 「出力可能な要素がありませんでした。」
            /// </summary>
            public const string Error03 = "出力可能な要素がありませんでした。";

            /// <summary>
            /// 「出力する項目が存在しません。空のファイルを出力しました。」
            /// </summary>
            public const string Error04 = "出力する項目が存在しません。空のファイルを出力しました。";

            /// <summary>
            /// 「{0}はすでに存在します。上書きしますか？」
            /// </summary>
            public const string Format01 = "{0}はすでに存在します。上書きしますか？";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// OptionPipeFabricateModePanelのためのリソース。
        /// </summary>
        public class OptionPipeFabricateModePanel
        {
            /// <summary>
            /// 「加工番号」。
            /// </summary>
            public const string Text01 = "加工番号";

            /// <summary>
            /// 「系統名」。
            /// </summary>
            public const string Text02 = "系統名";

            /// <summary>
            /// 「系統番号」。
            /// </summary>
            public const string Text03 = "系統番号";

            /// <summary>
            /// 「継手番号」。
            /// </summary>
            public const string Text04 = "継手番号";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// OptionRectDuctChartPanelのためのリソース。
        /// </summary>
        public class OptionRectDuctChartPanel
        {
            /// <summary>
            /// 「加工図」。
            /// </summary>
            public const string Text01 = "加工図";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// PipeInsertLengthSettingsのためのリソース。
        /// </summary>
        public class PipeInsertLengthSettings
        {
            /// <summary>
            /// 「管材ごとの設定」。
            /// </summary>
            public const string Name01 = "管材ごとの設定";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// PipeFabricateChartExportExcelのためのリソース。
        /// </summary>
        public class PipeFabricateChartExportExcel
        {
            /// <summary>
            /// 「設定」。
            /// </summary>
            public const string TemplateText02 = "設定";

            /// <summary>
            /// 「マークオフセットX」。
            /// </summary>
            public const string TemplateText03 = "マークオフセットX";

            /// <summary>
            /// 「マークオフセットY」。
            /// </summary>
            public const string TemplateText04 = "マークオフセットY";

            /// <summary>
            /// 「入力項目名S」。
            /// </summary>
            public const string TemplateText05 = "入力項目名S";

            /// <summary>
            /// 「入力項目名E」。
            /// </summary>
            public const string TemplateText06 = "入力項目名E";

            /// <summary>
            /// 「加工集計表」。
            /// </summary>
            public const string TemplateText07 = "加工集計表";


            /// <summary>
            /// 「**管材略号T」。
            /// </summary>
            public const string OnceReservedKeyword01 = "**管材略号T";

            /// <summary>
            /// 「**日付」。
            /// </summary>
            public const string OnceReservedKeyword02 = "**日付";

            /// <summary>
            /// 「**系統名」。
            /// </summary>
            public const string ItemText01 = "**系統名";

            /// <summary>
            /// 「**系統番号」。
            /// </summary>
            public const string ItemText02 = "**系統番号";

            /// <summary>
            /// 「**前継手」。
            /// </summary>
            public const string ItemText03 = "**前継手";

            /// <summary>
            /// 「**前継手(フランジ優先)」。
            /// </summary>
            public const string ItemText04 = "**前継手(フランジ優先)";

            /// <summary>
            /// 「**前継手サイズ」。
            /// </summary>
            public const string ItemText05 = "**前継手サイズ";

            /// <summary>
            /// 「**前継手略号」。
            /// </summary>
            public const string ItemText06 = "**前継手略号";

            /// <summary>
            /// 「**前継手通称」。
            /// </summary>
            public const string ItemText07 = "**前継手通称";

            /// <summary>
            /// 「**前継手重量」。
            /// </summary>
            public const string ItemText08 = "**前継手重量";

            /// <summary>
            /// 「**前継手部材名」。
            /// </summary>
            public const string ItemText09 = "**前継手部材名";

            /// <summary>
            /// 「**前継手マーク」。
            /// </summary>
            public const string ItemText10 = "**前継手マーク";

            /// <summary>
            /// 「**前継手マーク(フランジ優先)」。
            /// </summary>
            public const string ItemText11 = "**前継手マーク(フランジ優先)";

            /// <summary>
            /// 「**前継手角度」。
            /// </summary>
            public const string ItemText12 = "**前継手角度";

            /// <summary>
            /// 「**前口番号」。
            /// </summary>
            public const string ItemText13 = "**前口番号";

            /// <summary>
            /// 「**前媒介継手」。
            /// </summary>
            public const string ItemText14 = "**前媒介継手";

            /// <summary>
            /// 「**前加工方法」。
            /// </summary>
            public const string ItemText15 = "**前加工方法";

            /// <summary>
            /// 「**後継手」。
            /// </summary>
            public const string ItemText16 = "**後継手";

            /// <summary>
            /// 「**後継手(フランジ優先)」。
            /// </summary>
            public const string ItemText17 = "**後継手(フランジ優先)";

            /// <summary>
            /// 「**後継手サイズ」。
            /// </summary>
            public const string ItemText18 = "**後継手サイズ";

            /// <summary>
            /// 「**後継手略号」。
            /// </summary>
            public const string ItemText19 = "**後継手略号";

            /// <summary>
            /// 「**後継手通称」。
            /// </summary>
            public const string ItemText20 = "**後継手通称";

            /// <summary>
            /// 「**後継手重量」。
            /// </summary>
            public const string ItemText21 = "**後継手重量";

            /// <summary>
            /// 「**後継手部材名」。
            /// </summary>
            public const string ItemText22 = "**後継手部材名";

            /// <summary>
            /// 「**後継手マーク」。
            /// </summary>
            public const string ItemText23 = "**後継手マーク";

            /// <summary>
            /// 「**後継手マーク(フランジ優先)」。
            /// </summary>
            public const string ItemText24 = "**後継手マーク(フランジ優先)";

            /// <summary>
            /// 「**後継手角度」。
            /// </summary>
            public const string ItemText25 = "**後継手角度";

            /// <summary>
            /// 「**後口番号」。
            /// </summary>
            public const string ItemText26 = "**後口番号";

            /// <summary>
            /// 「**後媒介継手」。
            /// </summary>
            public const string ItemText27 = "**後媒介継手";

            /// <summary>
            /// 「**後加工方法」。
            /// </summary>
            public const string ItemText28 = "**後加工方法";

            /// <summary>
            /// 「**口径」。
            /// </summary>
            public const string ItemText29 = "**口径";

            /// <summary>
            /// 「**サイズ」。
            /// </summary>
            public const string ItemText30 = "**サイズ";

            /// <summary>
            /// 「**長さ(芯々)」。
            /// </summary>
            public const string ItemText31 = "**長さ(芯々)";

            /// <summary>
            /// 「**長さ(芯々・フランジ優先)」。
            /// </summary>
            public const string ItemText32 = "**長さ(芯々・フランジ優先)";

            /// <summary>
            /// 「**長さ(実長)」。
            /// </summary>
            public const string ItemText33 = "**長さ(実長)";

            /// <summary>
            /// 「**管材略号」。
            /// </summary>
            public const string ItemText34 = "**管材略号";

            /// <summary>
            /// 「**管材名称」。
            /// </summary>
            public const string ItemText35 = "**管材名称";

            /// <summary>
            /// 「**単位重量」。
            /// </summary>
            public const string ItemText36 = "**単位重量";

            /// <summary>
            /// 「**配管重量」。
            /// </summary>
            public const string ItemText37 = "**配管重量";

            /// <summary>
            /// 「**個数」。
            /// </summary>
            public const string ItemText38 = "**個数";

            /// <summary>
            /// 「**備考」。
            /// </summary>
            public const string ItemText39 = "**備考";

            /// <summary>
            /// 「**単品名」。
            /// </summary>
            public const string ItemText40 = "**単品名";

            /// <summary>
            /// 「**単品番号」。
            /// </summary>
            public const string ItemText41 = "**単品番号";

            /// <summary>
            /// 「**加工名」。
            /// </summary>
            public const string ItemText42 = "**加工名";

            /// <summary>
            /// 「**加工番号」。
            /// </summary>
            public const string ItemText43 = "**加工番号";

            /// <summary>
            /// 「**管材略号T」。
            /// </summary>
            public const string DocumentText01 = "**管材略号T";

            /// <summary>
            /// 「**日付」。
            /// </summary>
            public const string DocumentText02 = "**日付";

            /// <summary>
            /// 「加工集計」。
            /// </summary>
            public const string DefaultFileName = "加工集計";

            /// <summary>
            /// 「{0}はすでに存在します。上書きしますか？」
            /// </summary>
            public const string SaveOverwriteMessage = "{0}はすでに存在します。上書きしますか？";

            /// <summary>
            /// 「出力する系統を選択してください」
            /// </summary>
            public const string Error01 = "出力する系統を選択してください";

            /// <summary>
            /// 「加工集計」。
            /// </summary>
            public const string Error02 = "加工集計";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// PipeFabricateChartCreateUtilityのためのリソース。
        /// </summary>
        public class PipeFabricateChartCreateUtility
        {
            /// <summary>
            /// 「管端つば出し加工」。
            /// </summary>
            public const string FabricateMethod01 = "管端つば出し加工";

            /// <summary>
            /// 「溝加工」。
            /// </summary>
            public const string FabricateMethod02 = "溝加工";

            /// <summary>
            /// 「拡管加工」。
            /// </summary>
            public const string FabricateMethod03 = "拡管加工";

            /// <summary>
            /// 「ねじ切り加工」。
            /// </summary>
            public const string FabricateMethod04 = "ねじ切り加工";

            /// <summary>
            /// 「切放し」。
            /// </summary>
            public const string FabricateMethod05 = "切放し";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// PipeUnitChartSaveのためのリソース。
        /// </summary>
        public class PipeUnitChartSave
        {
            /// <summary>
            /// 「ユニット図」。
            /// </summary>
            public const string DefaultFileName = "ユニット図";

            /// <summary>
            /// 「テンプレートの複写が出来ませんでした。」
            /// </summary>
            public const string CopyErrorMessage = "テンプレートの複写が出来ませんでした。";

            /// <summary>
            /// 「{0}はすでに存在します。上書きしますか？」
            /// </summary>
            public const string SaveOverwriteMessage = "{0}はすでに存在します。上書きしますか？";

            /// <summary>
            /// 「出力する系統を選択してください」
            /// </summary>
            public const string Error01 = "出力する系統を選択してください";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// PipeUnitChartSaveDialogのためのリソース。
        /// </summary>
        public class PipeUnitChartSaveDialog
        {
            /// <summary>
            /// 「配管加工」。
            /// </summary>
            public const string Text01 = "配管加工";

            /// <summary>
            /// 「ユニット図」。
            /// </summary>
            public const string Text02 = "ユニット図";

            /// <summary>
            /// 「系統番号」。
            /// </summary>
            public const string Check01 = "系統番号";

            /// <summary>
            /// 「寸法線」。
            /// </summary>
            public const string Check02 = "寸法線";

            /// <summary>
            /// 「弁類」。
            /// </summary>
            public const string Check03 = "弁類";

            /// <summary>
            /// 「継手」。
            /// </summary>
            public const string Check04 = "継手";

            /// <summary>
            /// 「フランジ」。
            /// </summary>
            public const string Check05 = "フランジ";

            /// <summary>
            /// 「パッキン」。
            /// </summary>
            public const string Check06 = "パッキン";

            /// <summary>
            /// 「直管」。
            /// </summary>
            public const string Check07 = "直管";

            /// <summary>
            /// 「ユーザー部材」。
            /// </summary>
            public const string Check08 = "ユーザー部材";

            /// <summary>
            /// 「機器器具」。
            /// </summary>
            public const string Check09 = "機器器具";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// PipeUnitChartLoadのためのリソース。
        /// </summary>
        public class PipeUnitChartLoad
        {
            /// <summary>
            /// 「、」。
            /// </summary>
            public const string CommmaText = "、";

            /// <summary>
            /// 「**図面名」。
            /// </summary>
            public const string DocumentText01 = "**図面名";

            /// <summary>
            /// 「**日付」。
            /// </summary>
            public const string DocumentText02 = "**日付";

            /// <summary>
            /// 「**系統名」。
            /// </summary>
            public const string BlockText01 = "**系統名";

            /// <summary>
            /// 「**管材」。
            /// </summary>
            public const string BlockText02 = "**管材";

            /// <summary>
            /// 「**継手」。
            /// </summary>
            public const string BlockText03 = "**継手";

            /// <summary>
            /// 「**重複数」。
            /// </summary>
            public const string BlockText04 = "**重複数";

            /// <summary>
            /// 「×」。
            /// </summary>
            public const string BlockText05 = "×";

            /// <summary>
            /// 「**溶接DB」。
            /// </summary>
            public const string BlockText06 = "**溶接DB";

            /// <summary>
            /// 「**フレアDB」。
            /// </summary>
            public const string BlockText07 = "**フレアDB";

            /// <summary>
            /// 「**グルービングDB」。
            /// </summary>
            public const string BlockText08 = "**グルービングDB";

            /// <summary>
            /// 「**拡管DB」。
            /// </summary>
            public const string BlockText09 = "**拡管DB";

            /// <summary>
            /// 「**ネジDB」。
            /// </summary>
            public const string BlockText10 = "**ネジDB";

            /// <summary>
            /// 「**ベンドDB」。
            /// </summary>
            public const string BlockText11 = "**ベンドDB";

            /// <summary>
            /// 「**バーリングDB」。
            /// </summary>
            public const string BlockText12 = "**バーリングDB";

            /// <summary>
            /// 「**総重量」。
            /// </summary>
            public const string BlockText13 = "**総重量";

            /// <summary>
            /// 「**配管重量」。
            /// </summary>
            public const string BlockText14 = "**配管重量";

            /// <summary>
            /// 「**単品名」。
            /// </summary>
            public const string ItemText01 = "**単品名";

            /// <summary>
            /// 「**仕様・寸法」。
            /// </summary>
            public const string ItemText02 = "**仕様・寸法";

            /// <summary>
            /// 「**略号」。
            /// </summary>
            public const string ItemText03 = "**略号";

            /// <summary>
            /// 「**サイズ」。
            /// </summary>
            public const string ItemText04 = "**サイズ";

            /// <summary>
            /// 「**長さ」。
            /// </summary>
            public const string ItemText05 = "**長さ";

            /// <summary>
            /// 「**個数」。
            /// </summary>
            public const string ItemText06 = "**個数";

            /// <summary>
            /// 「**重量」。
            /// </summary>
            public const string ItemText07 = "**重量";

            /// <summary>
            /// 「**備考」。
            /// </summary>
            public const string ItemText08 = "**備考";

            /// <summary>
            /// 「**溶接」。
            /// </summary>
            public const string ItemText09 = "**溶接";

            /// <summary>
            /// 「**フレア」。
            /// </summary>
            public const string ItemText10 = "**フレア";

            /// <summary>
            /// 「**グルービング」。
            /// </summary>
            public const string ItemText11 = "**グルービング";

            /// <summary>
            /// 「**拡管」。
            /// </summary>
            public const string ItemText12 = "**拡管";

            /// <summary>
            /// 「**ネジ」。
            /// </summary>
            public const string ItemText13 = "**ネジ";

            /// <summary>
            /// 「**ベンド」。
            /// </summary>
            public const string ItemText14 = "**ベンド";

            /// <summary>
            /// 「**バーリング」。
            /// </summary>
            public const string ItemText15 = "**バーリング";

            /// <summary>
            /// 「**単品名称-単品番号」。
            /// </summary>
            public const string ItemText16 = "**単品名称-単品番号";

            /// <summary>
            /// 「**単品名称」。
            /// </summary>
            public const string ItemText17 = "**単品名称";

            /// <summary>
            /// 「**単品番号」。
            /// </summary>
            public const string ItemText18 = "**単品番号";

            /// <summary>
            /// 「**加工名称」。
            /// </summary>
            public const string ItemText19 = "**加工名称";

            /// <summary>
            /// 「**加工番号」。
            /// </summary>
            public const string ItemText20 = "**加工番号";

            /// <summary>
            /// 「**ユニット名称」。
            /// </summary>
            public const string ItemText21 = "**ユニット名称";

            /// <summary>
            /// 「**ユニット番号」。
            /// </summary>
            public const string ItemText22 = "**ユニット番号";

            /// <summary>
            /// 「ユニット図を作成中です...」。
            /// </summary>
            public const string ProgressMessage = "ユニット図を作成中です...";

            /// <summary>
            /// 「キャンセルされました。」
            /// </summary>
            public const string CancelMessage = "キャンセルされました。";

            /// <summary>
            /// 「ユニット図」。
            /// </summary>
            public const string CancelTitle = "ユニット図";

            /// <summary>
            /// 「文字」。
            /// </summary>
            public const string TextText = "文字";

            /// <summary>
            /// 「寸法線」。
            /// </summary>
            public const string MeasureText = "寸法線";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// RectDuctPartChartSaveのためのリソース。
        /// </summary>
        public class RectDuctPartChartSave
        {
            /// <summary>
            /// 「ダクト部材図」。
            /// </summary>
            public const string DefaultFileName = "ダクト部材図";

            /// <summary>
            /// 「{0}はすでに存在します。上書きしますか？」
            /// </summary>
            public const string SaveOverwriteMessage = "{0}はすでに存在します。上書きしますか？";

            /// <summary>
            /// 「出力する系統を選択してください」
            /// </summary>
            public const string Error01 = "出力する系統を選択してください";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// RectDuctPartChartLoadのためのリソース。
        /// </summary>
        public class RectDuctPartChartLoad
        {
            /// <summary>
            /// 「、」。
            /// </summary>
            public const string CommmaText = "、";

            /// <summary>
            /// 「**図面名」。
            /// </summary>
            public const string DocumentText01 = "**図面名";

            /// <summary>
            /// 「**日付」。
            /// </summary>
            public const string DocumentText02 = "**日付";

            /// <summary>
            /// 「**系統名」。
            /// </summary>
            public const string BlockText01 = "**系統名";

            /// <summary>
            /// 「**系統番号」。
            /// </summary>
            public const string BlockText02 = "**系統番号";

            /// <summary>
            /// 「**個数」。
            /// </summary>
            public const string BlockText03 = "**個数";

            /// <summary>
            /// 「**名称」。
            /// </summary>
            public const string BlockText04 = "**名称";

            /// <summary>
            /// 「**サイズ」。
            /// </summary>
            public const string BlockText05 = "**サイズ";

            /// <summary>
            /// 「**基準フロア」。
            /// </summary>
            public const string BlockText06 = "**基準フロア";

            /// <summary>
            /// 「**用途」。
            /// </summary>
            public const string BlockText07 = "**用途";

            /// <summary>
            /// 「**仕様」。
            /// </summary>
            public const string BlockText08 = "**仕様";

            /// <summary>
            /// 「**工法」。
            /// </summary>
            public const string BlockText09 = "**工法";

            /// <summary>
            /// 「**材質」。
            /// </summary>
            public const string BlockText10 = "**材質";

            /// <summary>
            /// 「**板厚」。
            /// </summary>
            public const string BlockText11 = "**板厚";

            /// <summary>
            /// 「**フランジサイズ」。
            /// </summary>
            public const string BlockText12 = "**フランジサイズ";

            /// <summary>
            /// 「文字」。
            /// </summary>
            public const string TextText = "文字";

            /// <summary>
            /// 「寸法線」。
            /// </summary>
            public const string MeasureText = "寸法線";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// FabricatePipeのためのリソース。
        /// </summary>
        public class FabricatePipe
        {
            /// <summary>
            /// 「ユニット」。
            /// </summary>
            public const string Text01 = "ユニット";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// NumberingCreateEditModePanelTargetDialogのためのリソース。
        /// </summary>
        public class NumberingCreateEditModePanelTargetDialog
        {
            /// <summary>
            /// 「角丸キャンバス」。
            /// </summary>
            public const string Text01 = "角丸キャンバス";

            /// <summary>
            /// 「対象要素が設定されていません。」
            /// </summary>
            public const string Error01 = "対象要素が設定されていません。";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// SpiralDuctUnitChartLoadのためのリソース。
        /// </summary>
        public class SpiralDuctUnitChartLoad
        {
            /// <summary>
            /// 「**プレハブ名称」。
            /// </summary>
            public const string ItemText01 = "**プレハブ名称";

            /// <summary>
            /// 「**プレハブ番号」。
            /// </summary>
            public const string ItemText02 = "**プレハブ番号";

            /// <summary>
            /// 「**板厚」。
            /// </summary>
            public const string ItemText03 = "**板厚";

            /// <summary>
            /// 「プレハブリストを作成中です...」。
            /// </summary>
            public const string ProgressMessage = "プレハブリストを作成中です...";

            /// <summary>
            /// 「キャンセルされました。」
            /// </summary>
            public const string CancelMessage = "キャンセルされました。";

            /// <summary>
            /// 「プレハブリスト」。
            /// </summary>
            public const string CancelTitle = "プレハブリスト";

            /// <summary>
            /// 「文字」。
            /// </summary>
            public const string TextText = "文字";

            /// <summary>
            /// 「寸法線」。
            /// </summary>
            public const string MeasureText = "寸法線";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// SpiralDuctUnitChartLoad2のためのリソース。
        /// </summary>
        public class SpiralDuctUnitChartLoad2
        {
            /// <summary>
            /// 「、」。
            /// </summary>
            public const string CommmaText = "、";

            /// <summary>
            /// 「**図面名」。
            /// </summary>
            public const string DocumentText01 = "**図面名";

            /// <summary>
            /// 「**日付」。
            /// </summary>
            public const string DocumentText02 = "**日付";

            /// <summary>
            /// 「**系統名」。
            /// </summary>
            public const string BlockText01 = "**系統名";

            /// <summary>
            /// 「**管材」。
            /// </summary>
            public const string BlockText02 = "**管材";

            /// <summary>
            /// 「**継手」。
            /// </summary>
            public const string BlockText03 = "**継手";

            /// <summary>
            /// 「**重複数」。
            /// </summary>
            public const string BlockText04 = "**重複数";

            /// <summary>
            /// 「×」。
            /// </summary>
            public const string BlockText05 = "×";

            /// <summary>
            /// 「**単品名」。
            /// </summary>
            public const string ItemText01 = "**単品名";

            /// <summary>
            /// 「**仕様・寸法」。
            /// </summary>
            public const string ItemText02 = "**仕様・寸法";

            /// <summary>
            /// 「**略号」。
            /// </summary>
            public const string ItemText03 = "**略号";

            /// <summary>
            /// 「**サイズ」。
            /// </summary>
            public const string ItemText04 = "**サイズ";

            /// <summary>
            /// 「**長さ」。
            /// </summary>
            public const string ItemText05 = "**長さ";

            /// <summary>
            /// 「**個数」。
            /// </summary>
            public const string ItemText06 = "**個数";

            /// <summary>
            /// 「**単品名称-単品番号」。
            /// </summary>
            public const string ItemText16 = "**単品名称-単品番号";

            /// <summary>
            /// 「**単品名称」。
            /// </summary>
            public const string ItemText17 = "**単品名称";

            /// <summary>
            /// 「**単品番号」。
            /// </summary>
            public const string ItemText18 = "**単品番号";

            /// <summary>
            /// 「**加工名称」。
            /// </summary>
            public const string ItemText19 = "**加工名称";

            /// <summary>
            /// 「**加工番号」。
            /// </summary>
            public const string ItemText20 = "**加工番号";

            /// <summary>
            /// 「ユニット図を作成中です...」。
            /// </summary>
            public const string ProgressMessage = "ユニット図を作成中です...";

            /// <summary>
            /// 「キャンセルされました。」
            /// </summary>
            public const string CancelMessage = "キャンセルされました。";

            /// <summary>
            /// 「ユニット図」。
            /// </summary>
            public const string CancelTitle = "ユニット図";

            /// <summary>
            /// 「文字」。
            /// </summary>
            public const string TextText = "文字";

            /// <summary>
            /// 「寸法線」。
            /// </summary>
            public const string MeasureText = "寸法線";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// SpiralDuctFabricateChartExportExcelのためのリソース
        /// </summary>
        public class SpiralDuctFabricateChartExportExcel
        {
            /// <summary>
            /// 「**継手」。
            /// </summary>
            public const string ItemText01 = "**継手";

            /// <summary>
            /// 「**板厚」。
            /// </summary>
            public const string ItemText02 = "**板厚";

            /// <summary>
            /// 「**前継手板厚」。
            /// </summary>
            public const string ItemText03 = "**前継手板厚";

            /// <summary>
            /// 「**後継手板厚」。
            /// </summary>
            public const string ItemText04 = "**後継手板厚";
        }

        /// <summary>
        /// SpiralDuctFabricateChartExportExcel2のためのリソース。
        /// </summary>
        public class SpiralDuctFabricateChartExportExcel2
        {
            /// <summary>
            /// 「**日付」。
            /// </summary>
            public const string OnceReservedKeyword02 = "**日付";

            /// <summary>
            /// 「**系統名」。
            /// </summary>
            public const string ItemText01 = "**系統名";

            /// <summary>
            /// 「**系統番号」。
            /// </summary>
            public const string ItemText02 = "**系統番号";

            /// <summary>
            /// 「**前継手」。
            /// </summary>
            public const string ItemText03 = "**前継手";

            /// <summary>
            /// 「**前継手マーク」。
            /// </summary>
            public const string ItemText10 = "**前継手マーク";

            /// <summary>
            /// 「**前継手角度」。
            /// </summary>
            public const string ItemText12 = "**前継手角度";

            /// <summary>
            /// 「**後継手」。
            /// </summary>
            public const string ItemText16 = "**後継手";

            /// <summary>
            /// 「**後継手マーク」。
            /// </summary>
            public const string ItemText23 = "**後継手マーク";

            /// <summary>
            /// 「**後継手角度」。
            /// </summary>
            public const string ItemText25 = "**後継手角度";

            /// <summary>
            /// 「**口径」。
            /// </summary>
            public const string ItemText29 = "**口径";

            /// <summary>
            /// 「**長さ(芯々)」。
            /// </summary>
            public const string ItemText31 = "**長さ(芯々)";

            /// <summary>
            /// 「**長さ(実長)」。
            /// </summary>
            public const string ItemText33 = "**長さ(実長)";

            /// <summary>
            /// 「**管材略号」。
            /// </summary>
            public const string ItemText34 = "**管材略号";

            /// <summary>
            /// 「**個数」。
            /// </summary>
            public const string ItemText38 = "**個数";

            /// <summary>
            /// 「**単品名」。
            /// </summary>
            public const string ItemText40 = "**単品名";

            /// <summary>
            /// 「**単品番号」。
            /// </summary>
            public const string ItemText41 = "**単品番号";

            /// <summary>
            /// 「**加工名」。
            /// </summary>
            public const string ItemText42 = "**加工名";

            /// <summary>
            /// 「**加工番号」。
            /// </summary>
            public const string ItemText43 = "**加工番号";

            /// <summary>
            /// 「**日付」。
            /// </summary>
            public const string DocumentText02 = "**日付";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// FabricateSpiralDuctのためのリソース。
        /// </summary>
        public class FabricateSpiralDuct
        {
            /// <summary>
            /// 「プレハブリスト」。
            /// </summary>
            public const string Text01 = "プレハブリスト";

            /// <summary>
            /// 「プレハブ」。
            /// </summary>
            public const string Text02 = "プレハブ";

            /// <summary>
            /// 「ダクト加工」。
            /// </summary>
            public const string Text03 = "ダクト加工";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// SpiralDuctExportListのためのリソース。
        /// </summary>
        public class SpiralDuctExportList
        {
            /// <summary>
            /// 「設定」。
            /// </summary>
            public const string TemplateText01 = "設定";

            /// <summary>
            /// 「マークオフセットX」。
            /// </summary>
            public const string TemplateText02 = "マークオフセットX";

            /// <summary>
            /// 「マークオフセットY」。
            /// </summary>
            public const string TemplateText03 = "マークオフセットY";

            /// <summary>
            /// 「入力項目名S」。
            /// </summary>
            public const string TemplateText04 = "入力項目名S";

            /// <summary>
            /// 「入力項目名E」。
            /// </summary>
            public const string TemplateText05 = "入力項目名E";

            /// <summary>
            /// 「直管リスト」。
            /// </summary>
            public const string Text01 = "直管リスト";

            /// <summary>
            /// 「継手リスト」。
            /// </summary>
            public const string Text02 = "継手リスト";

            /// <summary>
            /// 「フレキシブルダクトリスト」。
            /// </summary>
            public const string Text03 = "フレキシブルダクトリスト";


            /// <summary>
            /// 「丸ダクト直管リスト」。
            /// </summary>
            public const string Text04 = "丸ダクト直管リスト";

            /// <summary>
            /// 「丸ダクト継手リスト」。
            /// </summary>
            public const string Text05 = "丸ダクト継手リスト";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// ChartLoadLayoutのためのリソース
        /// </summary>
        public class ChartLoadLayout
        {
            /// <summary>
            /// 「**図面名」。
            /// </summary>
            public const string DocumentText01 = "**図面名";

            /// <summary>
            /// 「**日付」。
            /// </summary>
            public const string DocumentText02 = "**日付";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// NumberingCreateClassificationPanelのためのリソース
        /// </summary>
        public class NumberingCreateClassificationPanel
        {
            /// <summary>
            /// 「種別」。
            /// </summary>
            public const string Title = "種別";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// NumberingCreateEditModePanelのためのリソース
        /// </summary>
        public class NumberingCreateEditModePanel
        {
            /// <summary>
            /// 「編集方法」。
            /// </summary>
            public const string Title = "編集方法";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// NumberingCreateNumberPanelのためのリソース
        /// </summary>
        public class NumberingCreateNumberPanel
        {
            /// <summary>
            /// 「ナンバリング」。
            /// </summary>
            public const string Title = "ナンバリング";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// NumberingCreateProcessModePanelのためのリソース
        /// </summary>
        public class NumberingCreateProcessModePanel
        {
            /// <summary>
            /// 「作図方法」。
            /// </summary>
            public const string Title = "作図方法";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// NumberingListEditNameDialogのためのリソース
        /// </summary>
        public class NumberingListEditNameDialog
        {
            /// <summary>
            /// 「名前を入力してください」。
            /// </summary>
            public const string Error01 = "名前を入力してください";

            /// <summary>
            /// 「番号を入力してください」。
            /// </summary>
            public const string Error02 = "番号を入力してください";

            /// <summary>
            /// 「この名前と番号は既に使用されています。」。
            /// </summary>
            public const string Error03 = "この名前と番号は既に使用されています。";

            /// <summary>
            /// 「この名前は既に使用されています。」。
            /// </summary>
            public const string Error04 = "この名前は既に使用されています。";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// SpiralDuctFabricateChartExportExcelDialogのためのリソース
        /// </summary>
        public class SpiralDuctFabricateChartExportExcelDialog
        {
            /// <summary>
            /// 「加工集計」。
            /// </summary>
            public const string Text01 = "加工集計";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// SpiralDuctUnitChartSaveDialogのためのリソース
        /// </summary>
        public class SpiralDuctUnitChartSaveDialog
        {
            /// <summary>
            /// 「直管」。
            /// </summary>
            public const string Check01 = "直管";

            /// <summary>
            /// 「継手」。
            /// </summary>
            public const string Check02 = "継手";

            /// <summary>
            /// 「機器器具」。
            /// </summary>
            public const string Check03 = "機器器具";

            /// <summary>
            /// 「寸法線」。
            /// </summary>
            public const string Check05 = "寸法線";

            /// <summary>
            /// 「ユーザー部材」。
            /// </summary>
            public const string Check06 = "ユーザー部材";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// NumberingConvertのためのリソース
        /// </summary>
        public class NumberingConvert
        {
            /// <summary>
            /// 「系統名、系統番号を取得し、加工名、加工番号、ユニット名、ユニット番号に入れる要素を要素を選択します。」。
            /// </summary>
            public const string OperationMessage01 = "系統名、系統番号を取得し、加工名、加工番号、ユニット名、ユニット番号に入れる要素を要素を選択します。";
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// Numberingのためのリソース
        /// </summary>
        public class Numbering
        {
            /// <summary>
            /// 「菅」。
            /// </summary>
            public const string Text01 = "菅";

            /// <summary>
            /// 「ダクト」。
            /// </summary>
            public const string Text02 = "ダクト";


            /// <summary>
            /// 「ナンバリングする{0}を選択します。」。
            /// </summary>
            public const string OperationMessage01 = "ナンバリングする{0}を選択します。";

            /// <summary>
            /// 「加工情報を削除する{0}を選択します。」。
            /// </summary>
            public const string OperationMessage02 = "加工情報を削除する{0}を選択します。";
        }

        //--------------------------------------------------------------------------------
    }
}
