/*
 * Holds the Japanese user-facing text of the drawing and fabrication commands as public const
 * string fields, grouped into one public nested class per command, panel or dialog and reached as
 * YLanguageText.Nested.Name. The values fall into four kinds: prompts and error messages, file
 * dialog filters in description|pattern form, composite format strings with {0} placeholders, and
 * template keywords that begin with **. There are no methods and no computed values, so nothing
 * here has state or a call order. Because const values are copied into each referencing assembly
 * at compile time, a changed string reaches another assembly only after that assembly is rebuilt.
 */
namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 共有される文字定数
	/// </summary>
	public class YLanguageText
	{
		/// <summary>
		/// 加工集計
		/// </summary>
		public class YFabricate
		{
			/// <summary>
			/// Same word as YFabricateDuctCreateList.Keyword18 without the ** prefix. The two are
			/// separate literals, so editing one leaves the other unchanged.
			/// </summary>
			public const string Text01 = "内フランジ";
			/// <summary>
			/// Infomation01 through Infomation03 end in \n and Infomation04 does not. So
			/// Infomation01 + Infomation02 + Infomation03 + Infomation04 gives a heading and three
			/// bullet lines with no trailing newline.
			/// </summary>
			public const string Infomation01 = "教育用レブロの加工集計コマンドは、下記の制限があります。\n";
			public const string Infomation02 = "・系統出力の上限が3件\n";
			public const string Infomation03 = "・帳票出力時の行数の上限が8行\n";
			/// <summary>
			/// Has no trailing \n, so any text appended after it continues on the same line.
			/// </summary>
			public const string Infomation04 = "・長さの値を「×××」で表示";
			/// <summary>
			/// Like Infomation01, this heading ends in \n, so a bullet appended to it starts a new
			/// line. For example, Infomation06 + Infomation07 gives two lines.
			/// </summary>
			public const string Infomation05 = "教育用レブロのユニット図コマンドは、下記の制限があります。\n";
			public const string Infomation06 = "教育用レブロの加工図コマンドは、下記の制限があります。\n";
			/// <summary>
			/// Like Infomation04, this bullet has no trailing newline.
			/// </summary>
			public const string Infomation07 = "・寸法線は非表示";
			public const string Infomation08 = "教育用レブロのプレハブリストコマンドはは、下記の制限があります。\n";
			public const string Infomation09 = "教育用レブロの直管リストコマンドは、下記の制限があります。\n";
			public const string Infomation10 = "教育用レブロの継手リストコマンドは、下記の制限があります。\n";
			public const string Infomation11 = "教育用レブロのフレキシブルダクトリストコマンドは、下記の制限があります。\n";
		}

		/// <summary>
		/// ナンバリング
		/// </summary>
		public class YFabricateNumbering
		{
			public const string Text01 = "削除";
			/// <summary>
			/// Identical literal to YFabricateNumberingSpiralDuct.Message01. Each copy must be
			/// edited on its own.
			/// </summary>
			public const string Message01 = "加工内容が同じ要素を、系統内で発見しました。同じ番号に変更します。";
			public const string Operation01 = "ナンバリングする管を指定します";
			public const string Error01 = "系統名を入力してください。";
			/// <summary>
			/// Error02, Error04 and Error07 differ only in the noun for what was picked: 管, 継手 and
			/// 要素.
			/// </summary>
			public const string Error02 = "既にナンバリングされた管が指定されました。上書きはできません。";
			public const string Error03 = "同じ系統に、番号が同じで内容の異なる管があります。別の番号を指定してください。";
			public const string Error04 = "既にナンバリングされた継手が指定されました。上書きはできません。";
			public const string Error05 = "既に使用されている番号になるため、変更できません。";
			public const string Error06 = "既に使用されている番号、または負の値になるため、変更できません。";
			public const string Error07 = "既にナンバリングされた要素が指定されました。上書きはできません。";
			/// <summary>
			/// Needs exactly one format argument. For example, string.Format(Format01, "A") gives
			/// "[A]系統を完全に削除しますか？". Formatting with no argument throws FormatException.
			/// </summary>
			public const string Format01 = "[{0}]系統を完全に削除しますか？";
			/// <summary>
			/// Same text as YFabricateNumberingSpiralDuct.PanelText01, held as a separate constant.
			/// </summary>
			public const string PanelText01 = "作図設定";
		}

		/// <summary>
		/// ナンバリング(加工図)
		/// </summary>
		public class YFabricateNumberingPanel3
		{
			/// <summary>
			/// The only member of its class, so this panel has no messages of its own here.
			/// </summary>
			public const string PanelText01 = "加工図の設定";
		}

		/// <summary>
		/// ナンバリング(スパイラルダクト)
		/// </summary>
		public class YFabricateNumberingSpiralDuct
		{
			/// <summary>
			/// PanelText01, Operation01, Message01 and Error01 to Error03 repeat the
			/// YFabricateNumbering values word for word.
			/// </summary>
			public const string PanelText01 = "作図設定";
			public const string PanelText02 = "作図方法";
			public const string Operation01 = "ナンバリングする管を指定します";
			public const string Message01 = "加工内容が同じ要素を、系統内で発見しました。同じ番号に変更します。";
			public const string Error01 = "系統名を入力してください。";
			public const string Error02 = "既にナンバリングされた管が指定されました。上書きはできません。";
			public const string Error03 = "同じ系統に、番号が同じで内容の異なる管があります。別の番号を指定してください。";
			/// <summary>
			/// The same error text uses different numbers in different classes. This is
			/// YFabricateNumbering.Error07, not YFabricateNumbering.Error04, so match by value
			/// rather than by number.
			/// </summary>
			public const string Error04 = "既にナンバリングされた要素が指定されました。上書きはできません。";
			/// <summary>
			/// Has no counterpart in YFabricateNumbering.
			/// </summary>
			public const string Error05 = "同じ系統に系統名と枝番の内容が異なる系統があります。別の系統名か枝番を指定してください。";
			public const string Error06 = "継手は単独でナンバリングできません。";
		}

		/// <summary>
		/// プレハブリストの取得
		/// </summary>
		public class YUnitChartSpiralDuctSave
		{
			public const string Text01 = "プレハブリスト";
			/// <summary>
			/// A single description|pattern pair. A file dialog filter needs an even number of
			/// '|'-separated parts, so dropping the bar or the pattern makes the filter invalid.
			/// </summary>
			public const string Text02 = "Rebro図面ファイル (*.reb)|*.reb";
			/// <summary>
			/// Full-width opening bracket, paired with Text04. For example, Text03 + "A" + Text04
			/// gives "（A）- ".
			/// </summary>
			public const string Text03 = "（";
			public const string Text04 = "）- ";
			public const string Text05 = "合成図面の読み込み";
			public const string Message01 = "テンプレートの複写が出来ませんでした。";
			/// <summary>
			/// Takes one argument. For example, string.Format(Format01, "x.reb") gives
			/// "x.rebはすでに存在します。上書きしますか？".
			/// </summary>
			public const string Format01 = "{0}はすでに存在します。上書きしますか？";
			/// <summary>
			/// The same literal appears in YFabricateSpiralDuctCreateList, YFabricateListup,
			/// YUnitChartSave, YFabricateDuctFPCExport and YUnitChartDuctSave under Error01 or
			/// Error05. Changing one copy does not change the others.
			/// </summary>
			public const string Error01 = "ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。";
			public const string Error02 = "CSVファイルの保存に失敗しました。";
			public const string Error03 = "保存用のファイル作成に失敗しました。";
			/// <summary>
			/// Starts with a space. For example, "x.reb" + Error04 gives "x.reb ファイルの作成ができませんでした。".
			/// </summary>
			public const string Error04 = " ファイルの作成ができませんでした。";
			public const string Error05 = "基となるテンプレートをコピーすることができませんでした。";
		}

		/// <summary>
		/// プレハブリストの読み込み
		/// </summary>
		public class YUnitChartSpiralDuctLoad
		{
			/// <summary>
			/// A Japanese enumeration comma. For example, string.Join(Text01, new[] { "A", "B" })
			/// gives "A、B".
			/// </summary>
			public const string Text01 = "、";
			/// <summary>
			/// Text02 to Text16 begin with **. Text17 and Text18 do not, and neither does Text01.
			/// </summary>
			public const string Text02 = "**日付";
			public const string Text03 = "**図面名";
			public const string Text04 = "**系統名";
			public const string Text05 = "**管材";
			public const string Text06 = "**継手";
			public const string Text07 = "**重複数";
			public const string Text08 = "**No";
			public const string Text09 = "**単品名";
			public const string Text10 = "**仕様・寸法";
			public const string Text11 = "**略号";
			public const string Text12 = "**サイズ";
			public const string Text13 = "**長さ";
			public const string Text14 = "**個数";
			public const string Text15 = "**板厚";
			public const string Text16 = "**備考";
			public const string Text17 = "文字";
			public const string Text18 = "寸法線";
			public const string Text19 = "×";
			public const string Message01 = "合成図面の読み込み";
			/// <summary>
			/// The \" pairs are C# escapes, so the stored message shows Template inside ordinary
			/// double quotes. YUnitChartLoad.Error02, YUnitChartDuctLoad.Error02 and
			/// YFabricateDuctChartLoad.Error02 hold the same text.
			/// </summary>
			public const string Error01 = "テンプレートのレイアウトが見つかりませんでした。レイアウト名が\"Template\"のレイアウトが必要です。";
			public const string Error02 = "保存したプレハブリストの図面を開くことができませんでした。";
			public const string Error03 = "ファイルの保存に失敗しました。";
		}

		/// <summary>
		/// スパイラルダクトのリストの出力
		/// </summary>
		public class YFabricateSpiralDuctCreateList
		{
			public const string Text01 = "直管リストの作成";
			public const string Text02 = "継手リストの作成";
			public const string Text03 = "フレキシブルダクトリストの作成";
			public const string Text04 = "直管リスト";
			public const string Text05 = "継手リスト";
			public const string Text06 = "フレキシブルダクトリスト";
			/// <summary>
			/// Text07 and Text08 are separate single-pattern filters, one for .xlsx and one for
			/// .xls, unlike the combined filter in YUnitChartSpiralDuctSaveDialog.Text08.
			/// </summary>
			public const string Text07 = "Microsoft Excelファイル (*.xlsx)|*.xlsx";
			public const string Text08 = "Microsoft Excelファイル (*.xls)|*.xls";
			public const string Text09 = "（";
			public const string Text10 = "）- ";
			/// <summary>
			/// Text11 and Text12 have no ** prefix. The same pair appears as
			/// YFabricateListup.Text06/Text07 and YFabricateDuctCreateList.Text04/Text05.
			/// </summary>
			public const string Text11 = "入力項目名S";
			public const string Text12 = "入力項目名E";
			public const string Text13 = "**系統名";
			public const string Text14 = "**系統番号";
			public const string Text15 = "**継手名称";
			public const string Text16 = "**略号";
			public const string Text17 = "**サイズ";
			public const string Text18 = "**板厚";
			public const string Text19 = "**個数";
			public const string Text20 = "**規格";
			public const string Text21 = "**名称";
			public const string Text22 = "**日付";
			public const string Text23 = "**口径";
			/// <summary>
			/// The brackets inside the keyword are half-width, so a full-width variant such as （芯々）
			/// is a different string.
			/// </summary>
			public const string Text24 = "**長さ(芯々)";
			public const string Text25 = "**長さ(実長)";
			public const string Format01 = "{0}はすでに存在します。上書きしますか？";
			public const string Message01 = "テンプレートの複写が出来ませんでした。";
			public const string Error01 = "ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。";
			public const string Error02 = "テンプレートの読み込みに失敗しました。";
			public const string Error03 = "CSVファイルの保存に失敗しました。";
			public const string Error04 = "ファイルの保存に失敗しました。";
		}

		/// <summary>
		/// スパイラルダクトの出力
		/// </summary>
		public class YUnitChartSpiralDuctSaveDialog
		{
			public const string Text01 = "プレハブリストの作成";
			public const string Text02 = "直管リストの作成";
			public const string Text03 = "継手リストの作成";
			public const string Text04 = "フレキシブルダクトリストの作成";
			/// <summary>
			/// Holds a {0} placeholder even though it is named Text, so it needs one format
			/// argument, like YUnitChartSave.Format02.
			/// </summary>
			public const string Text05 = "出力先のプレハブリストで、すでに作図されている{0}系統を非表示にしました。差し替える場合は先にプレハブリストから系統を削除する必要があります。";
			public const string Text06 = "テンプレートの削除";
			public const string Text07 = "Rebro図面ファイル (*.reb)|*.reb";
			/// <summary>
			/// Three filter entries in six '|'-separated parts. The first entry joins two patterns
			/// with ';'. FilterIndex is 1-based, so index 1 selects the combined .xlsx/.xls entry.
			/// </summary>
			public const string Text08 = "Microsoft Excelファイル (*.xlsx, *.xls)|*.xlsx;*.xls|Microsoft Excelファイル (*.xlsx)|*.xlsx|Microsoft Excelファイル (*.xls)|*.xls";
			public const string Text09 = "Microsoft Excelファイル (*.xlsx)|*.xlsx";
			public const string Text10 = "ファイルから読み込み";
			public const string Text11 = "プレハブリスト";
			public const string Text12 = "（";
			public const string Text13 = "）- ";
			public const string Text14 = "ファイルに保存";
			public const string Text15 = "直管リスト";
			public const string Text16 = "継手リスト";
			public const string Text17 = "フレキシブルダクトリスト";
			public const string Text18 = "テンプレート";
			/// <summary>
			/// TextXlsx01 to TextXlsx03 give one .xlsx filter per list type. TextXls is the only
			/// .xls filter in this class.
			/// </summary>
			public const string TextXlsx01 = "直管リストファイル (*.xlsx)|*.xlsx";
			public const string TextXlsx02 = "継手リストファイル (*.xlsx)|*.xlsx";
			public const string TextXlsx03 = "フレキシブルダクトリストファイル (*.xlsx)|*.xlsx";
			public const string TextXls = "直管リストファイル (*.xls)|*.xls";
			/// <summary>
			/// Same text as OptionFabricateDuctMethodPanel.Text01.
			/// </summary>
			public const string Key01 = "ダクト加工";
			public const string Key02 = "加工図";
			/// <summary>
			/// Takes one argument, the name of the item to be deleted. For example, "A" gives
			/// "Aを削除します。よろしいですか".
			/// </summary>
			public const string Format01 = "{0}を削除します。よろしいですか";
			public const string Error01 = "出力する系統を選択してください";
			public const string Error02 = "基となるテンプレートを取得することができませんでした。";
			public const string Error03 = "基となるテンプレートをコピーすることができませんでした。";
			public const string Error04 = "ファイルに保存できませんでした。";
		}

		/// <summary>
		/// 加工集計出力
		/// </summary>
		public class YFabricateListup
		{
			/// <summary>
			/// TextXlsx and TextXls are single-pattern filters. Text52 is the three-entry combined
			/// form.
			/// </summary>
			public const string TextXlsx = "加工集計ファイル (*.xlsx)|*.xlsx";
			public const string TextXls = "加工集計ファイル (*.xls)|*.xls";
			public const string Text02 = "加工集計";
			public const string Text03 = "設定";
			/// <summary>
			/// Text04 and Text05 are labels for the X and Y parts of one offset.
			/// </summary>
			public const string Text04 = "マークオフセットX";
			public const string Text05 = "マークオフセットY";
			public const string Text06 = "入力項目名S";
			public const string Text07 = "入力項目名E";
			public const string Text08 = "加工集計表";
			/// <summary>
			/// Most ** keywords from Text09 on are "**" plus a YFabricateCommand key, but the
			/// numbers do not line up. For example, Text09 = "**" + Key01 and Text56 = "**" +
			/// Key40.
			/// </summary>
			public const string Text09 = "**系統名";
			public const string Text10 = "**系統番号";
			public const string Text11 = "**長さ(芯々)";
			public const string Text12 = "**長さ(芯々・フランジ優先)";
			public const string Text13 = "**長さ(実長)";
			public const string Text14 = "**個数";
			public const string Text15 = "**配管重量";
			public const string Text16 = "**単位重量";
			public const string Text17 = "**管材略号";
			public const string Text18 = "**管材名称";
			public const string Text19 = "**口径";
			public const string Text20 = "**サイズ";
			public const string Text21 = "**備考";
			public const string Text22 = "**管材略号T";
			public const string Text23 = "**日付";
			public const string Text24 = "**前継手";
			/// <summary>
			/// Text25, Text34, Text43 and Text45 (the マーク keywords) have no matching key in
			/// YFabricateCommand.
			/// </summary>
			public const string Text25 = "**前継手マーク";
			public const string Text26 = "**前継手角度";
			public const string Text27 = "**前加工方法";
			public const string Text28 = "**前継手通称";
			public const string Text29 = "**前継手重量";
			public const string Text30 = "**前媒介継手";
			public const string Text31 = "**前口番号";
			public const string Text32 = "**前継手部材名";
			public const string Text33 = "**後継手";
			public const string Text34 = "**後継手マーク";
			public const string Text35 = "**後継手角度";
			public const string Text36 = "**後加工方法";
			public const string Text37 = "**後継手通称";
			public const string Text38 = "**後継手重量";
			public const string Text39 = "**後媒介継手";
			public const string Text40 = "**後口番号";
			public const string Text41 = "**後継手部材名";
			public const string Text42 = "**前継手(フランジ優先)";
			public const string Text43 = "**前継手マーク(フランジ優先)";
			public const string Text44 = "**後継手(フランジ優先)";
			public const string Text45 = "**後継手マーク(フランジ優先)";
			public const string Text46 = "**前継手サイズ";
			public const string Text47 = "**前継手略号";
			public const string Text48 = "**後継手サイズ";
			public const string Text49 = "**後継手略号";
			/// <summary>
			/// Has no ** prefix, unlike the keywords around it.
			/// </summary>
			public const string Text50 = "ニップル";
			public const string Text51 = "テンプレートの削除";
			/// <summary>
			/// Same literal as YUnitChartSpiralDuctSaveDialog.Text08.
			/// </summary>
			public const string Text52 = "Microsoft Excelファイル (*.xlsx, *.xls)|*.xlsx;*.xls|Microsoft Excelファイル (*.xlsx)|*.xlsx|Microsoft Excelファイル (*.xls)|*.xls";
			public const string Text53 = "ファイルから読み込み";
			/// <summary>
			/// Same value as Text02, held under a second name.
			/// </summary>
			public const string Text54 = "加工集計";
			public const string Text55 = "ファイルに保存";
			public const string Text56 = "**板厚";
			public const string Text57 = "**前継手板厚";
			public const string Text58 = "**後継手板厚";
			public const string Error01 = "ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。";
			public const string Error02 = "ファイルの保存に失敗しました。";
			public const string Error03 = "出力する系統を選択してください";
			public const string Error04 = "基となるテンプレートを取得することができませんでした。";
			public const string Error05 = "基となるテンプレートをコピーすることができませんでした。";
			public const string Error06 = "ファイルに保存できませんでした。";
			public const string Error07 = "CSVファイルの保存に失敗しました。";
			public const string Error08 = "テンプレートの読み込みに失敗しました。";
			/// <summary>
			/// Takes one argument. Format02 below also takes one, the file name.
			/// </summary>
			public const string Format01 = "{0}を削除します。よろしいですか";
			public const string Format02 = "{0}はすでに存在します。上書きしますか？";
		}

		/// <summary>
		/// ユニット図の取得
		/// </summary>
		public class YUnitChartSave
		{
			/// <summary>
			/// Text01 and Text05 hold the same value.
			/// </summary>
			public const string Text01 = "ユニット図";
			public const string Text02 = "テンプレートの削除";
			public const string Text03 = "Rebro図面ファイル (*.reb)|*.reb";
			public const string Text04 = "ファイルから読み込み";
			public const string Text05 = "ユニット図";
			public const string Text06 = "（";
			public const string Text07 = "）- ";
			public const string Text08 = "ファイルに保存";
			public const string Text09 = "テンプレート";
			public const string Text10 = "配管加工";
			public const string Text11 = "合成図面の読み込み";
			public const string Message01 = "テンプレートの複写が出来ませんでした。";
			public const string Error01 = "ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。";
			public const string Error02 = "保存用のファイル作成に失敗しました。";
			/// <summary>
			/// Starts with a space, like YUnitChartSpiralDuctSave.Error04, so it reads correctly
			/// when appended after a file name.
			/// </summary>
			public const string Error03 = " ファイルの作成ができませんでした。";
			public const string Error04 = "出力する系統を選択してください";
			public const string Error05 = "基となるテンプレートを取得することができませんでした。";
			public const string Error06 = "基となるテンプレートをコピーすることができませんでした。";
			public const string Error07 = "ファイルに保存できませんでした。";
			public const string Error08 = "CSVファイルの保存に失敗しました。";
			public const string Error09 = "「系統名」が同じ系統は、同じ図面に出力できません";
			public const string Format01 = "{0}を削除します。よろしいですか";
			/// <summary>
			/// The argument is placed directly before 系統. For example, "A" gives
			/// "…すでに作図されているA系統を非表示にしました。…".
			/// </summary>
			public const string Format02 = "出力先のユニット図で、すでに作図されている{0}系統を非表示にしました。差し替える場合は先にユニット図から系統を削除する必要があります。";
			public const string Format03 = "{0}はすでに存在します。上書きしますか？";
		}

		/// <summary>
		/// 加工集計の項目キー
		/// </summary>
		public class YFabricateCommand
		{
			/// <summary>
			/// Keys are bare names without the ** prefix that YFabricateListup adds. For example,
			/// Key27 "前継手板厚" matches YFabricateListup.Text57 "**前継手板厚".
			/// </summary>
			public const string Key01 = "系統名";
			public const string Key02 = "系統番号";
			public const string Key03 = "長さ(芯々)";
			public const string Key04 = "長さ(芯々・フランジ優先)";
			public const string Key05 = "長さ(実長)";
			public const string Key06 = "個数";
			public const string Key07 = "配管重量";
			public const string Key08 = "単位重量";
			public const string Key09 = "管材略号";
			public const string Key10 = "管材名称";
			public const string Key11 = "口径";
			public const string Key12 = "サイズ";
			public const string Key13 = "備考";
			/// <summary>
			/// Matches YFabricateListup.Text22 without its prefix.
			/// </summary>
			public const string Key14 = "管材略号T";
			public const string Key15 = "日付";
			public const string Key16 = "前継手";
			public const string Key17 = "前継手角度";
			public const string Key18 = "前加工方法";
			public const string Key19 = "前継手通称";
			public const string Key20 = "前継手重量";
			public const string Key21 = "前媒介継手";
			public const string Key22 = "前口番号";
			public const string Key23 = "前継手部材名";
			public const string Key24 = "前継手(フランジ優先)";
			public const string Key25 = "前継手サイズ";
			public const string Key26 = "前継手略号";
			public const string Key27 = "前継手板厚";
			public const string Key28 = "後継手";
			public const string Key29 = "後継手角度";
			public const string Key30 = "後加工方法";
			public const string Key31 = "後継手通称";
			public const string Key32 = "後継手重量";
			public const string Key33 = "後媒介継手";
			public const string Key34 = "後口番号";
			public const string Key35 = "後継手部材名";
			public const string Key36 = "後継手(フランジ優先)";
			public const string Key37 = "後継手サイズ";
			public const string Key38 = "後継手略号";
			public const string Key39 = "後継手板厚";
			/// <summary>
			/// Key40 comes after the 後継手 block, while its ** form YFabricateListup.Text56 comes
			/// after Text55.
			/// </summary>
			public const string Key40 = "板厚";
			/// <summary>
			/// The only member here that is not named Key.
			/// </summary>
			public const string Text01 = "系統管理";
		}

		/// <summary>
		/// ダクトコマンドの出力(加工)
		/// </summary>
		public class YFabricateDuctFPCExport
		{
			/// <summary>
			/// A single pair whose pattern is a custom extension rather than a common file type.
			/// </summary>
			public const string Text01 = "フカガワ専用レブロリンクファイル (*.RebroLinkToFukagawa)|*.RebroLinkToFukagawa";
			public const string Text02 = "フカガワ専用レブロリンクファイルの保存";
			/// <summary>
			/// Same literal as YFabricateDuctExportDialog.Text01.
			/// </summary>
			public const string Text03 = "CAMリンク(フカガワ)";
			/// <summary>
			/// The value なし also appears as YFabricateDuctChartLoad.Text06 and
			/// YFabricateDuctCreateList.Text18.
			/// </summary>
			public const string Text04 = "なし";
			public const string Error01 = "ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。";
			public const string Error02 = "以下の要素は非対応の形状のため出力できませんでした。";
		}

		/// <summary>
		/// ダクト単品図の取得
		/// </summary>
		public class YFabricateDuctChartSave
		{
			public const string Text01 = "ダクト単品図";
			public const string Text02 = "Rebro図面ファイル (*.reb)|*.reb";
			public const string Text03 = "合成図面の読み込み";
			/// <summary>
			/// Text04 and Text05 equal YUnitChartDuctSave.Text11 and Text12.
			/// </summary>
			public const string Text04 = "ハゼ代";
			public const string Text05 = "ボタン";
			public const string Message01 = "テンプレートの複写が出来ませんでした。";
			public const string Format01 = "{0}はすでに存在します。上書きしますか？";
		}

		/// <summary>
		/// ダクト単品図の読み込み
		/// </summary>
		public class YFabricateDuctChartLoad
		{
			public const string Text01 = "地平";
			public const string Text02 = "天平";
			public const string Text03 = "芯平";
			public const string Text04 = "下端";
			public const string Text05 = "中心";
			public const string Text06 = "なし";
			public const string Text07 = "工法";
			public const string Text08 = "横";
			public const string Text09 = "縦";
			public const string Text10 = "合成図面の読み込み";
			public const string Text11 = "切り欠き面の直部長さ";
			/// <summary>
			/// Takes one argument. For example, string.Format(Format01, 3) gives "羽根3枚".
			/// </summary>
			public const string Format01 = "羽根{0}枚";
			/// <summary>
			/// Keyword01 to Keyword13 all carry the ** prefix. Text01 to Text11 do not.
			/// </summary>
			public const string Keyword01 = "**日付";
			public const string Keyword02 = "**材料";
			public const string Keyword03 = "**仕様";
			public const string Keyword04 = "**保温";
			public const string Keyword05 = "**はぜ";
			public const string Keyword06 = "**工法";
			public const string Keyword07 = "**系統";
			public const string Keyword08 = "**数量";
			public const string Keyword09 = "**板厚";
			public const string Keyword10 = "**シール";
			public const string Keyword11 = "**補強リブ";
			public const string Keyword12 = "**補強フランジ";
			public const string Keyword13 = "**部材情報";
			public const string Error01 = "保存したダクト単品図の図面を開くことができませんでした。";
			public const string Error02 = "テンプレートのレイアウトが見つかりませんでした。レイアウト名が\"Template\"のレイアウトが必要です。";
			/// <summary>
			/// Same pattern as YUnitChartDuctLoad.Error03 and YUnitChartLoad.Error03, with a
			/// different drawing name.
			/// </summary>
			public const string Error03 = "ダクト単品図を作成する系統がありません。";
		}

		/// <summary>
		/// ダクト直管リスト製作
		/// </summary>
		public class YFabricateDuctCreateList
		{
			/// <summary>
			/// Keyword01 to Keyword23 all carry the ** prefix. Several match
			/// YFabricateDuctChartLoad keywords, such as **日付, **材料 and **板厚.
			/// </summary>
			public const string Keyword01 = "**日付";
			public const string Keyword02 = "**数量";
			public const string Keyword03 = "**番号";
			public const string Keyword04 = "**系統";
			public const string Keyword05 = "**サイズ";
			public const string Keyword06 = "**長さ(実長)";
			public const string Keyword07 = "**工法1";
			public const string Keyword08 = "**工法2";
			public const string Keyword09 = "**開口";
			public const string Keyword10 = "**材料";
			public const string Keyword11 = "**仕様";
			public const string Keyword12 = "**保温";
			public const string Keyword13 = "**はぜ";
			public const string Keyword14 = "**板厚";
			public const string Keyword15 = "**シール";
			public const string Keyword16 = "**補強リブ";
			public const string Keyword17 = "**補強フランジ";
			public const string Keyword18 = "**内フランジ";
			public const string Keyword19 = "**t1.6";
			public const string Keyword20 = "**鋼材材質";
			public const string Keyword21 = "**種別";
			public const string Keyword22 = "**鋼材サイズ";
			public const string Keyword23 = "**フランジサイズ";
			/// <summary>
			/// Text01 and Text06 are single-pattern .xlsx filters with different descriptions.
			/// </summary>
			public const string Text01 = "直管リストファイル (*.xlsx)|*.xlsx";
			public const string Text02 = "直管リスト";
			public const string Text03 = "設定";
			public const string Text04 = "入力項目名S";
			public const string Text05 = "入力項目名E";
			public const string Text06 = "フランジ・補強・平鉄リストファイル (*.xlsx)|*.xlsx";
			public const string Text07 = "フランジ・補強・平鉄リスト";
			public const string Text08 = "リスト";
			public const string Text10 = "工法";
			public const string Text11 = "横";
			public const string Text12 = "縦";
			public const string Text13 = "開口あり";
			public const string Text14 = "○";
			/// <summary>
			/// Text16 and Text17 each contain another constant in brackets. For example, "アングル(" +
			/// Text19 + ")工法" equals Text16, and the same with Text20 gives Text17.
			/// </summary>
			public const string Text15 = "アングル工法";
			public const string Text16 = "アングル(内)工法";
			public const string Text17 = "アングル(実管内)工法";
			public const string Text18 = "なし";
			public const string Text19 = "内";
			public const string Text20 = "実管内";
			public const string Error01 = "ファイルの保存に失敗しました。";
			public const string Error02 = "CSVファイルの保存に失敗しました。";
			public const string Error03 = "出力可能な要素がありませんでした。";
			/// <summary>
			/// The sentence says an empty file was still written, which differs from Error03.
			/// </summary>
			public const string Error04 = "出力する項目が存在しません。空のファイルを出力しました。";
			public const string Format01 = "{0}はすでに存在します。上書きしますか？";
		}

		/// <summary>
		/// ダクト部材一覧表
		/// </summary>
		public class YSystematicsDuct
		{
			/// <summary>
			/// These headings have no ** prefix, unlike the keyword classes.
			/// </summary>
			public const string Text01 = "系統名";
			public const string Text02 = "番号";
			public const string Text03 = "個数";
			public const string Text04 = "階";
			public const string Text05 = "部材名称";
			public const string Text06 = "ダクトサイズ";
			/// <summary>
			/// Same value as YUnitChartDuctSave.Text09 and YFabricateTemplate.Text08.
			/// </summary>
			public const string Text07 = "ダクト部材図";
			public const string Error01 = "CSVファイルの保存に失敗しました。";
		}

		/// <summary>
		/// ダクト部材図の取得
		/// </summary>
		public class YUnitChartDuctSave
		{
			public const string Text01 = "～";
			/// <summary>
			/// Text02 and Text08 are the same filter literal under two names.
			/// </summary>
			public const string Text02 = "Rebro図面ファイル (*.reb)|*.reb";
			public const string Text03 = "ファイルから読み込み";
			public const string Text04 = "テンプレートの削除";
			/// <summary>
			/// Includes the opening full-width bracket, so it pairs with Text06. For example,
			/// Text05 + "A" + Text06 gives "ダクト部材図（A）- ".
			/// </summary>
			public const string Text05 = "ダクト部材図（";
			public const string Text06 = "）- ";
			public const string Text07 = "ファイルに保存";
			public const string Text08 = "Rebro図面ファイル (*.reb)|*.reb";
			public const string Text09 = "ダクト部材図";
			public const string Text10 = "合成図面の読み込み";
			public const string Text11 = "ハゼ代";
			public const string Text12 = "ボタン";
			public const string Message01 = "テンプレートの複写が出来ませんでした。";
			public const string Error01 = "基となるテンプレートを取得することができませんでした。";
			public const string Error02 = "基となるテンプレートをコピーすることができませんでした。";
			public const string Error03 = "ファイルに保存できませんでした。";
			public const string Error04 = "出力する系統を選択してください";
			public const string Error05 = "ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。";
			public const string Error06 = "テンプレートファイル更新に失敗しました。";
			public const string Format01 = "{0}を削除します。よろしいですか";
			/// <summary>
			/// Takes one argument. For example, 2 gives "(ページ数 2)".
			/// </summary>
			public const string Format02 = "(ページ数 {0})";
			public const string Format03 = "{0}はすでに存在します。上書きしますか？";
			/// <summary>
			/// Has two placeholders. For example, string.Format(Format04, "a", "b") gives
			/// "保存用のファイル作成に失敗しました。(a) b DuctUnitChart.rebファイルの作成ができませんでした。". Passing only one
			/// argument throws FormatException.
			/// </summary>
			public const string Format04 = "保存用のファイル作成に失敗しました。({0}) {1} DuctUnitChart.rebファイルの作成ができませんでした。";
		}

		/// <summary>
		/// ダクト部材図の読み込み
		/// </summary>
		public class YUnitChartDuctLoad
		{
			/// <summary>
			/// Text01 to Text14 carry the ** prefix. Text15 does not.
			/// </summary>
			public const string Text01 = "**図面名";
			public const string Text02 = "**日付";
			public const string Text03 = "**系統名";
			public const string Text04 = "**系統番号";
			public const string Text05 = "**個数";
			public const string Text06 = "**名称";
			public const string Text07 = "**サイズ";
			public const string Text08 = "**基準フロア";
			public const string Text09 = "**用途";
			public const string Text10 = "**仕様";
			public const string Text11 = "**工法";
			public const string Text12 = "**材質";
			public const string Text13 = "**板厚";
			public const string Text14 = "**フランジサイズ";
			public const string Text15 = "合成図面の読み込み";
			public const string Error01 = "保存したダクト部材図の図面を開くことができませんでした。";
			public const string Error02 = "テンプレートのレイアウトが見つかりませんでした。レイアウト名が\"Template\"のレイアウトが必要です。";
			public const string Error03 = "ダクト部材図を作成する系統がありません。";
		}

		/// <summary>
		/// ダクト加工情報のファイルで出力(単品図出力、リスト出力の項目で使われる)
		/// </summary>
		public class YFabricateDuctExportDialog
		{
			public const string Text01 = "CAMリンク(フカガワ)";
			public const string Text02 = "単品図";
			public const string Text03 = "テンプレート";
			public const string Text04 = "ダクト単品図";
			public const string Text05 = "Rebro図面ファイル (*.reb)|*.reb";
			public const string Text06 = "ファイルから読み込み";
			public const string Text07 = "テンプレートの削除";
			/// <summary>
			/// Uses half-width brackets and a space before the dash. For example, Text08 + "A" +
			/// Text09 gives "(A) - ", while other classes use full-width （ and ）- .
			/// </summary>
			public const string Text08 = "(";
			public const string Text09 = ") - ";
			public const string Text10 = "ファイルに保存";
			public const string Text11 = "直管リスト";
			public const string Text12 = "フランジ・補強・平鉄リスト";
			public const string Text13 = "Microsoft Excelファイル (*.xlsx)|*.xlsx";
			public const string Text14 = "鉄";
			/// <summary>
			/// A single pair with a custom settings extension.
			/// </summary>
			public const string Text15 = "Rebro 絞り込み方法の設定ファイル (*.RebroFilterSettings)|*.RebroFilterSettings";
			public const string Text16 = "絞り込み方法の設定";
			public const string Text17 = "設定の保存";
			public const string Text18 = "設定の読み込み";
			public const string Text19 = "設定を削除しますか？";
			public const string Error01 = "出力する系統を選択してください";
			public const string Error02 = "基となるテンプレートを取得することができませんでした。";
			public const string Error03 = "基となるテンプレートをコピーすることができませんでした。";
			public const string Error04 = "ファイルに保存できませんでした。";
			public const string Error05 = "絞り込み方法を設定してください。";
			/// <summary>
			/// One argument, placed directly before 系統, as in YUnitChartSave.Format02.
			/// </summary>
			public const string Format01 = "出力先の単品図で、すでに作図されている{0}系統を非表示にしました。差し替える場合は先に単品図から系統を削除する必要があります。";
			public const string Format02 = "{0}を削除します。よろしいですか";
		}

		/// <summary>
		/// 絞り込み方法の設定
		/// </summary>
		public class YFabricateDuctExportFilterSettingDialog
		{
			/// <summary>
			/// Error01 and Error02 are the only members of this dialog's class.
			/// </summary>
			public const string Error01 = "名称を入力してください。";
			public const string Error02 = "すでに同じ名称が存在します。";
		}

		/// <summary>
		/// Display names for templates. The xlsx and xls members come in pairs that differ only in
		/// the bracketed extension.
		/// </summary>
		public class YFabricateTemplate
		{
			public const string XlsxTemp = "テンプレート(xlsx)";
			public const string XlsTemp = "テンプレート(xls)";
			/// <summary>
			/// The digits １ and ２ are full-width, so an ordinal comparison with "テンプレート1(xlsx)"
			/// written with a half-width 1 does not match.
			/// </summary>
			public const string XlsxTemp1 = "テンプレート１(xlsx)";
			public const string XlsTemp1 = "テンプレート１(xls)";
			public const string XlsxTemp2 = "テンプレート２(xlsx)";
			public const string XlsTemp2 = "テンプレート２(xls)";
			public const string Text04 = "ユニット図(A4)";
			public const string Text05 = "ユニット図(A3)";
			public const string Text06 = "単品加工図(3段)";
			public const string Text07 = "単品加工図(5段)";
			public const string Text08 = "ダクト部材図";
			public const string Text09 = "ダクト単品図(板厚別)";
			public const string Text10 = "ダクト単品図";
			public const string Text11 = "直管リスト";
			public const string Text12 = "フランジ・補強・平鉄リスト";
			public const string Text13 = "プレハブリスト(3段)";
			public const string Text14 = "プレハブリスト(5段)";
		}

		/// <summary>
		/// ユニット図の読み込み
		/// </summary>
		public class YUnitChartLoad
		{
			/// <summary>
			/// The same enumeration comma as YUnitChartSpiralDuctLoad.Text01.
			/// </summary>
			public const string Text01 = "、";
			public const string Text02 = "**図面名";
			public const string Text03 = "**日付";
			public const string Text04 = "**系統名";
			public const string Text05 = "**溶接DB";
			public const string Text06 = "**フレアDB";
			public const string Text07 = "**グルービングDB";
			public const string Text08 = "**拡管DB";
			public const string Text09 = "**ネジDB";
			public const string Text10 = "**バーリングDB";
			public const string Text11 = "**ベンドDB";
			public const string Text12 = "**重複数";
			public const string Text13 = "×";
			public const string Text14 = "**単品名";
			public const string Text15 = "**略号";
			public const string Text16 = "**サイズ";
			public const string Text17 = "**長さ";
			public const string Text18 = "**個数";
			public const string Text19 = "**仕様・寸法";
			public const string Text20 = "**重量";
			public const string Text21 = "**備考";
			public const string Text22 = "**溶接";
			public const string Text23 = "**フレア";
			public const string Text24 = "**グルービング";
			public const string Text25 = "**ベンド";
			public const string Text26 = "**拡管";
			public const string Text27 = "**ネジ";
			public const string Text28 = "**バーリング";
			public const string Text29 = "**総重量";
			public const string Text30 = "**配管重量";
			public const string Text31 = "**管材";
			public const string Text32 = "**継手";
			public const string Text33 = "ベンド";
			public const string Text34 = "合成図面の読み込み";
			public const string Text35 = "寸法線";
			public const string Text36 = "文字";
			/// <summary>
			/// Contains literal braces. Used as a composite format string without doubling them to
			/// {{ and }}, it throws FormatException.
			/// </summary>
			public const string Text37 = "{#Link#}:{#EntityID/#}:Fabricate.SystematicNumber::系統番号{#/Link#}";
			public const string Error01 = "保存したユニット図の図面を開くことができませんでした。";
			public const string Error02 = "テンプレートのレイアウトが見つかりませんでした。レイアウト名が\"Template\"のレイアウトが必要です。";
			public const string Error03 = "ユニット図を作成する系統がありません。";
		}

		// ダクト関連

		/// <summary>
		///  ダイアログ
		/// </summary>
		public class OptionFabricateDuctMethodPanel
		{
			public const string Text01 = "ダクト加工";
			public const string Text02 = "加工方法";
			public const string Text03 = "名前";
			public const string Text04 = "設定の追加";
			public const string Text05 = "設定の複写";
			public const string Text06 = "設定の編集";
			public const string Text07 = "設定の削除";
			public const string Format01 = "「{0}」の設定を削除しますか？";
			/// <summary>
			/// Takes one argument. For example, 500 gives "500 mmを超えるサイズ".
			/// </summary>
			public const string Format02 = "{0} mmを超えるサイズ";
		}

		/// <summary>
		/// Four label strings. Text02 and Text03 equal YSystematicsDuct.Text01 and
		/// YFabricateCommand.Key02.
		/// </summary>
		public class OptionFabricateDuctTextPanel
		{
			public const string Text01 = "加工番号";
			public const string Text02 = "系統名";
			public const string Text03 = "系統番号";
			public const string Text04 = "継手番号";
		}

		/// <summary>
		/// Display labels only. Neither string is an encoding name, so neither can be passed to
		/// Encoding.GetEncoding.
		/// </summary>
		public class YUnitChartDuctSaveDialog
		{
			public const string CharsetSJIS = "シフトJIS";
			public const string CharsetUTF8 = "ユニコード(UTF-8)";
		}

		/// <summary>
		/// A single label, the same word used for the delete panel's content heading.
		/// </summary>
		public class YFabricateNumberDeletePanel
		{
			public const string Text01 = "内容";
		}
	}
}
