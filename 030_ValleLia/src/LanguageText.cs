/*
 * Supplies the program's Japanese display text as public string constants, nested by area. Common
 * holds font family names, general messages about launching twice and restoring settings, and
 * ErrText with the validation messages for shape parameters that are out of range or that conflict
 * with each other. Commands holds labels, prompts and errors for each command, and Architecture
 * groups the sleeve, grid-line and beam commands. There are no methods and no mutable state:
 * callers read a value by its nested path, for example
 * LanguageText.Commands.Architecture.SleeveNumber.Operation01. Strings with {0} are composite
 * format templates, and strings with '|' use the file dialog Filter syntax; because every member
 * is const, C# copies each value into any referencing assembly, so those assemblies must be
 * rebuilt after a change.
 */
namespace ValleLia
{
	/// <summary>
	/// 表示用テキスト
	/// </summary>
	public partial class LanguageText
	{
		/// <summary>
		/// コモン
		/// </summary>
		public class Common
		{
			#region フォント名

			/// <summary>
			/// 横書フォント
			/// </summary>
			public const string FontName = "ＭＳ ゴシック";
			/// <summary>
			/// 横書フォント
			/// </summary>
			public const string FontName02 = "ＭＳ Ｐゴシック";
			/// <summary>
			/// 横書フォント
			/// </summary>
			public const string FontName03 = "HGPｺﾞｼｯｸM";
			/// <summary>
			/// 横書フォント
			/// </summary>
			public const string FontName04 = "ＭＳ Ｐ明朝";
			/// <summary>
			/// 横書フォント
			/// </summary>
			public const string FontName05 = "ＭＳ 明朝";

			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName06 = "MSPゴシック";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName07 = "MSゴシック";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName08 = "MSP明朝";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName09 = "MS明朝";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName10 = "HGPｺﾞｼｯｸE";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName11 = "HGSｺﾞｼｯｸE";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName12 = "HGｺﾞｼｯｸE";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName14 = "HGSｺﾞｼｯｸM";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName15 = "HGｺﾞｼｯｸM";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName16 = "HGP教科書体";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName17 = "HGS教科書体";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName18 = "HG教科書体";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName19 = "HGP行書体";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName20 = "HGS行書体";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName21 = "HG行書体";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName22 = "HGP創英ﾌﾞﾚｾﾞﾝｽEB";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName23 = "HGS創英ﾌﾞﾚｾﾞﾝｽEB";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName24 = "HG創英ﾌﾞﾚｾﾞﾝｽEB";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName25 = "HGP創英角ｺﾞｼｯｸUB";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName26 = "HGS創英角ｺﾞｼｯｸUB";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName27 = "HG創英角ｺﾞｼｯｸUB";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName28 = "HGP創英角ﾎﾟｯﾌﾟ体";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName29 = "HGS創英角ﾎﾟｯﾌﾟ体";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName30 = "HG創英角ﾎﾟｯﾌﾟ体";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName31 = "HGP明朝B";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName32 = "HGS明朝B";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName33 = "HG明朝B";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName34 = "HGP明朝E";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName35 = "HGS明朝E";
			/// <summary>
			/// 横倍率指定用フォント
			/// </summary>
			public const string FontName36 = "HG明朝E";

			#endregion

			#region 汎用

			/// <summary>
			/// 読点
			/// </summary>
			public const string Comma = "、";
			/// <summary>
			/// メッセージ
			/// </summary>
			public const string Message01 = "アップデートプログラムが起動できませんでした。";
			/// <summary>
			/// メッセージ
			/// </summary>
			public const string Message02 = "・[ホーム]-[開く]から、図面ファイルを指定する\n";
			/// <summary>
			/// メッセージ
			/// </summary>
			public const string Message03 = "・エクスプローラで図面ファイルをダブルクリックする\n";
			/// <summary>
			/// メッセージ
			/// </summary>
			public const string Message04 = "・エクスプローラの図面ファイルを起動中のRebroにドロップする\n";
			/// <summary>
			/// メッセージ
			/// </summary>
			public const string Message05 = "・[設定]は保存されません\n";
			/// <summary>
			/// メッセージ
			/// </summary>
			public const string Message07 = "・パネルやウィンドウのレイアウトは保存されません\n";
			/// <summary>
			/// メッセージ
			/// </summary>
			public const string Message10 = "・サーバーのライセンス使用状態によって、新たなライセンスを消費する場合があります。\n";
			/// <summary>
			/// メッセージ
			/// </summary>
			public const string Message11 = "　※バージョン情報のシリアル番号が一致していない場合、複数のライセンスが消費されます。\n";
			/// <summary>
			/// メッセージ
			/// </summary>
			public const string Message20 = "設定ファイルの読み込みでエラーが発生しました。\r\n";
			/// <summary>
			/// メッセージ
			/// </summary>
			public const string Message21 = "前回起動時の設定ファイルを復元して起動します。\r\n";
			/// <summary>
			/// メッセージ
			/// </summary>
			public const string Message22 = "前回変更した以下の内容は復元されない可能性がありますのでご注意ください。\r\n";
			/// <summary>
			/// メッセージ
			/// </summary>
			public const string Message23 = "　設定ダイアログ、集計関連の設定、図枠集、\r\n";
			/// <summary>
			/// メッセージ
			/// </summary>
			public const string Message24 = "　レイアウト集、ライブラリ";
			/// <summary>
			/// メッセージ
			/// </summary>
			public const string Message25 = "前回変更した設定の内容は復元されない可能性がありますのでご注意ください。";
			/// <summary>
			/// {0} 書式
			/// </summary>
			public const string FormatMessage01 = "{0} は既に起動しています。\n";
			/// <summary>
			/// {0} 書式
			/// </summary>
			public const string FormatMessage02 = "複数の図面を開くには、{0}を二重に起動するのではなく、以下の方法で開いてください。\n";
			/// <summary>
			/// {0} 書式
			/// </summary>
			public const string FormatMessage03 = "{0}を二重に起動すると以下の制限があります。\n";
			/// <summary>
			/// {0} 書式
			/// </summary>
			public const string FormatMessage04 = "制限事項を確認した上で、{0}を二重に起動しますか？";
			/// <summary>
			/// {0} 書式
			/// </summary>
			public const string FormatMessage05 = "起動中の {0} が、見つからないため開けません。";
			/// <summary>
			/// 干渉一覧から表示される形状タイプ名
			/// </summary>
			public const string InterferenceName = "干渉リスト";
			/// <summary>
			/// 線描画で太さを指定する項目のデフォルト値
			/// </summary>
			public const string ByLayerWidthName = "レイヤー太さ";
			/// <summary>
			/// 線描画でヒゲ有無を指定する項目のデフォルト値
			/// </summary>
			public const string ByBarbName = "ヒゲなし";
			/// <summary>
			/// 線描画で線種を指定する項目のデフォルト値
			/// </summary>
			public const string ByLayerPatternName = "レイヤー線種";

			#endregion

			#region エラーメッセージ

			/// <summary>
			/// パネルに表示されるエラーメッセージ
			/// </summary>
			public class ErrText
			{
				/// <summary>
				/// 空白エラーメッセージ
				/// </summary>
				public const string TextEmpty = "空文字は設定できません";
				/// <summary>
				/// サイズにマイナスを入力した場合のエラーメッセージ
				/// </summary>
				public const string Min0Size = "サイズに0以下の数値は指定できません";
				/// <summary>
				/// 縦横比が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0FontRatio = "縦横比に0以下の数値は指定できません";
				/// <summary>
				/// 傾き角度が0未満の場合のエラーメッセージ
				/// </summary>
				public const string Min0Theta = "傾き角度に0未満の数値は指定できません";
				/// <summary>
				/// 傾き角度が-135未満の場合のエラーメッセージ
				/// </summary>
				public const string Min135Theta = "傾き角度に-135未満の数値は指定できません";
				/// <summary>
				/// 傾き角度が60より大きい場合のエラーメッセージ
				/// </summary>
				public const string Max60Theta = "傾き角度に60より大きい数値は指定できません";
				/// <summary>
				/// 傾き角度が75より大きい場合のエラーメッセージ
				/// </summary>
				public const string Max75Theta = "傾き角度に75より大きい数値は指定できません";
				/// <summary>
				/// 傾き角度が135より大きい場合のエラーメッセージ
				/// </summary>
				public const string Max135Theta = "傾き角度に135より大きい数値は指定できません";
				/// <summary>
				/// 傾斜が小さい場合のエラーメッセージ
				/// </summary>
				public const string ShortDepth = "傾斜角度に比べて、高さの値が小さすぎます";
				/// <summary>
				/// 傾き角度が-75未満の場合のエラーメッセージ
				/// </summary>
				public const string Min75ThetaM = "傾き角度に-75より小さい数値は指定できません";
				/// <summary>
				/// 開き角度が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0SweepAngle = "開き角度に0以下の数値は指定できません";
				/// <summary>
				/// 高さが0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0Depth = "高さに0以下の数値は指定できません";
				/// <summary>
				/// 長さが0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0Length = "長さに0以下の数値は指定できません";
				/// <summary>
				/// 通過する位置の数が2点未満の場合のエラーメッセージ
				/// </summary>
				public const string Min2Count = "通過する位置が2点以上指定されていません";
				/// <summary>
				/// 角数が3未満の場合のエラーメッセージ
				/// </summary>
				public const string Min3Corners = "角数に3未満の数値は指定できません";
				/// <summary>
				/// 角数が16より大きい場合のエラーメッセージ
				/// </summary>
				public const string Max16Corners = "角数に16より大きな数値は指定できません";
				/// <summary>
				/// 高さが1未満の場合のエラーメッセージ
				/// </summary>
				public const string Min1Depth = "高さに1未満の数値は指定できません";
				/// <summary>
				/// 偏差が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0Deflection = "偏差に0以下の数値は指定できません";
				/// <summary>
				/// 下面の偏差が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0DeflectionOfLower = "下面の偏差に0以下の数値は指定できません";
				/// <summary>
				/// 上面の偏差が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0DeflectionOfUpper = "上面の偏差に0以下の数値は指定できません";
				/// <summary>
				/// 幅が0以下の場合のエラーメッセージ①
				/// </summary>
				public const string Min0Width = "横に0以下の数値は指定できません";
				/// <summary>
				/// 幅が0以下の場合のエラーメッセージ②
				/// </summary>
				public const string Min0WidthOfLower = "下面の横に0以下の数値は指定できません";
				/// <summary>
				/// 上面横が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0WidthOfUpper = "上面の横に0以下の数値は指定できません";
				/// <summary>
				/// 公称サイズ幅が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0WidthNominalSize = "サイズ(W)に0以下の数字は指定できません";
				/// <summary>
				/// 外形サイズ幅が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0WidthOutSide = "外形サイズ(W)に0以下の数字は指定できません";
				/// <summary>
				/// 呼びサイズ幅が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0WidthInSide = "呼びサイズ(W)に0以下の数字は指定できません";
				/// <summary>
				/// 幅が1未満の場合のエラーメッセージ
				/// </summary>
				public const string Min1Width = "横に1未満の数値は指定できません";
				/// <summary>
				/// 縦が0以下の場合のエラーメッセージ①
				/// </summary>
				public const string Min0Height = "縦に0以下の数値は指定できません";
				/// <summary>
				/// 縦が0以下の場合のエラーメッセージ②
				/// </summary>
				public const string Min0HeightOfLower = "下面の縦に0以下の数値は指定できません";
				/// <summary>
				/// 上面の縦が０以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0HeightOfUpper = "上面の縦に0以下の数値は指定できません";
				/// <summary>
				/// 公称サイズ縦が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0HeightNominalSize = "サイズ(H)に0以下の数字は指定できません";
				/// <summary>
				/// 外形サイズ縦が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0HeightOutSide = "外形サイズ(H)に0以下の数字は指定できません";
				/// <summary>
				/// 呼びサイズ縦が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0HeightInSide = "呼びサイズ(H)に0以下の数字は指定できません";
				/// <summary>
				/// 縦が1未満の場合のエラーメッセージ
				/// </summary>
				public const string Min1Height = "縦に1未満の数値は指定できません";
				/// <summary>
				/// 半径が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0Radius = "直径、もしくは半径に0以下の数値は指定できません";
				/// <summary>
				/// 上面の半径が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0RadiusOfUpper = "上面の直径、もしくは上面の半径に0以下の数値は指定できません";
				/// <summary>
				/// 下面の半径が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0RadiusOfLower = "下面の直径、もしくは下面の半径に0以下の数値は指定できません";
				/// <summary>
				/// サイズ(φ)が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0DiameterNominalSize = "サイズ(φ)に0以下の数字は指定できません";
				/// <summary>
				/// 外径(mm)が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0DiameterOutSide = "外径(mm)に0以下の数字は指定できません";
				/// <summary>
				/// 呼びサイズ(φ)が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0DiameterInSide = "呼びサイズ(φ)に0以下の数字は指定できません";
				/// <summary>
				/// 横半径が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0RadiusX = "横半径に0以下の数値は指定できません　横半径は直径の半分の値になります";
				/// <summary>
				/// 縦半径が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0RadiusY = "縦半径に0以下の数値は指定できません　縦半径は扁平率を乗じた値になります";
				/// <summary>
				/// 縦寸Aが0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0HeightA = "縦寸Aに0以下の数値は指定できません";
				/// <summary>
				/// 縦寸Hが0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0HeightH = "縦寸Hに0以下の数値は指定できません";
				/// <summary>
				/// 横寸Bが0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0HeightB = "横寸Bに0以下の数値は指定できません";
				/// <summary>
				/// 横厚t2が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0ThicknessA = "横厚t2に0以下の数値は指定できません";
				/// <summary>
				/// 縦厚t1が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0ThicknessB = "縦厚t1に0以下の数値は指定できません";
				/// <summary>
				/// 径が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0SizeDiameter = "径に0以下の数値は指定できません";
				/// <summary>
				/// 厚みが0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0Thickness = "厚みに0以下の数値は指定できません";
				/// <summary>
				/// 斜厚が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0ThicknessLean = "斜厚に0以下の数値は指定できません";
				/// <summary>
				/// 斜厚が大きいエラーメッセージ
				/// </summary>
				public const string MaxThicknessLean = "斜厚は（縦寸A - 横厚 * 2）の半分以上の数値は指定できません";
				/// <summary>
				/// 厚みが1未満の場合のエラーメッセージ
				/// </summary>
				public const string Min1Thickness = "厚みに1未満の数値は指定できません";
				/// <summary>
				/// 壁厚が1未満の場合のエラーメッセージ
				/// </summary>
				public const string Min1ThicknessOfWall = "壁厚に1未満の数値は指定できません";
				/// <summary>
				/// スラブ厚が1未満の場合のエラーメッセージ
				/// </summary>
				public const string Min1ThicknessOfSlub = "スラブ厚に1未満の数値は指定できません";
				/// <summary>
				/// 梁幅が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0BreadthOfBeam = "梁幅に0以下の数値は指定できません";
				/// <summary>
				/// 端部の梁幅が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0BreadthSide = "端部の梁幅に0以下の数値は指定できません";
				/// <summary>
				/// 梁成が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0BackOfBeam = "梁成に0以下の数値は指定できません";
				/// <summary>
				/// 壁幅が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0BreadthOfWall = "壁幅に0以下の数値は指定できません";
				/// <summary>
				/// 下端高さが0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0IntervalFromBottom = "下端高さに0以下の数値は指定できません";
				/// <summary>
				/// 天端高さが0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0IntervalFromTop = "天端高さに0以下の数値は指定できません";
				/// <summary>
				/// 端部の長さが0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0HaunchLength = "端部の長さに0以下の数値は指定できません";
				/// <summary>
				/// 端部の梁成が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0HaunchBackOfBeam = "端部の梁成に0以下の数値は指定できません";
				/// <summary>
				/// 壁幅が1未満の場合のエラーメッセージ
				/// </summary>
				public const string Min1BreadthOfWall = "壁幅に1未満の数値は指定できません";
				/// <summary>
				/// 建具幅が1未満の場合のエラーメッセージ
				/// </summary>
				public const string Min1BreadthOfFixture = "建具幅に1未満の数値は指定できません";
				/// <summary>
				/// 建具高さが1未満の場合のエラーメッセージ
				/// </summary>
				public const string Min1DepthOfFixture = "建具高さに1未満の数値は指定できません";
				/// <summary>
				/// スリーブの長さが3000以上の場合のエラーメッセージ
				/// </summary>
				public const string MaximumSleeveLength = "スリーブの長さに3000以上の数値は指定できません";
				/// <summary>
				/// スリーブのツバのサイズが0以下場合のエラーメッセージ
				/// </summary>
				public const string Min0SleeveTubaRadiusOffset = "ツバのサイズに0以下の数値は指定できません";
				/// <summary>
				/// スリーブのツバの厚みが0以下場合のエラーメッセージ
				/// </summary>
				public const string Min0SleeveTubaThickness = "ツバの厚みに0以下の数値は指定できません";

				/// <summary>
				/// 縦寸1が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0Height1 = "縦1に0以下の数値は指定できません";
				/// <summary>
				/// 縦寸2が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0Height2 = "縦2に0以下の数値は指定できません";
				/// <summary>
				/// 横寸1が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0Width1 = "横1に0以下の数値は指定できません";
				/// <summary>
				/// 横寸2が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0Width2 = "横2に0以下の数値は指定できません";
				/// <summary>
				/// 高さ1が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0Depth1 = "高さ1に0以下の数値は指定できません";
				/// <summary>
				/// 高さ2が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0Depth2 = "高さ2に0以下の数値は指定できません";

				/// <summary>
				/// ペイント・ハッチングを同時になしにした場合のエラーメッセージ
				/// </summary>
				public const string PaintOrHatch = "ペイントとハッチングの両方を｢なし｣にすることはできません";
				/// <summary>
				/// 厚みより曲率が小さい場合のエラーメッセージ
				/// </summary>
				public const string RelationInsulationThickness = "曲率が小さすぎます";
				/// <summary>
				/// 形状タイプの偏差関連エラーメッセージ
				/// </summary>
				public const string RelationDeflectionOfLowerToUpper = "上面の偏差と下面の偏差の両方に0以下の数値は指定できません";
				/// <summary>
				/// 膨らみと高さの関係が逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationDepthToSwell = "膨らみと高さの関係は、高さが膨らみの2倍以上である必要があります";
				/// <summary>
				/// 膨らみと半径が逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationRadiusToSwell = "膨らみと半径の関係は、膨らみ+半径が0以上である必要があります";
				/// <summary>
				/// 半径と高さの関係が逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationRadiusToDepth = "半径と高さの関係は、半径が高さ以上である必要があります";
				/// <summary>
				/// 始点と終点が同じ座標の場合のエラーメッセージ
				/// </summary>
				public const string RelationStartPointToEndPoint = "始点と終点に同じ座標は指定できません";

				/// <summary>
				/// 半径と偏差の関係が逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationDeflectionToRadius = "半径と偏差の関係は、偏差が半径以上である必要があります";
				/// <summary>
				/// 上面の半径と下面の偏差の関係が逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationDeflectionOfLowerToRadiusOfUpper = "上面の半径と下面の偏差の関係は、下面の偏差が上面の半径以上である必要があります";
				/// <summary>
				/// 下面の半径と上面の偏差の関係が逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationDeflectionOfUpperToRadiusOfLower = "下面の半径と上面の偏差の関係は、上面の偏差が下面の半径以上である必要があります";
				/// <summary>
				/// 横と偏差の関係が逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationDeflectionToWidth = "横と偏差の関係は、偏差が横の半分以上である必要があります";
				/// <summary>
				/// 上面の横と下面の偏差の関係が逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationDeflectionOfLowerToWidthOfUpper = "上面の横と下面の偏差の関係は、下面の偏差が上面の横の半分以上である必要があります";
				/// <summary>
				/// 下面の横と上面の偏差の関係が逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationDeflectionOfUpperToWidthOfLower = "下面の横と上面の偏差の関係は、上面の偏差が下面の横の半分以上である必要があります";
				/// <summary>
				/// ダクト局部の縦寸Aと横厚t2が逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationHeightAToThicknessA = "縦寸Aと横厚t2の関係は、縦寸Aが横厚t2以上である必要があります";
				/// <summary>
				/// ダクト局部の縦寸Hと横厚t2が逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationHeightHToThicknessA = "縦寸Hと横厚t2の関係は、縦寸Hが横厚t2以上である必要があります";
				/// <summary>
				/// ダクト局部の横寸Bと縦厚t1が逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationHeightBToThicknessB = "横寸Bと縦厚t1の関係は、横寸Bが縦厚t1以上である必要があります";
				/// <summary>
				/// ダクト局部の縦寸Aと横厚t2が逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationHeightATo2ThicknessA = "縦寸Aと横厚t2の関係は、縦寸Aが横厚t2の二倍以上である必要があります";
				/// <summary>
				/// ダクト局部の縦寸Hと横厚t2が逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationHeightHTo2ThicknessA = "縦寸Hと横厚t2の関係は、縦寸Hが横厚t2の二倍以上である必要があります";
				/// <summary>
				/// ダクト局部の横寸Xと厚が逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationSizeATo2Thickness = "横寸Xと厚の関係は、横寸Xが厚の二倍以上である必要があります";
				/// <summary>
				/// ダクト局部の縦寸Yと厚が逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationSizeBTo2Thickness = "縦寸Yと厚の関係は、縦寸Yが厚の二倍以上である必要があります";
				/// <summary>
				/// ダクト局部の横寸Bと縦厚Cが逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationThicknessLeanToThicknessB = "横寸Bと縦厚Cの関係は、横寸Bが縦厚C以上である必要があります";

				/// <summary>
				/// 梁(その他)の端部の梁成と梁成がが逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationHaunchBackToBack = "端部の梁成と梁成の関係は、端部の梁成が梁成以上である必要があります";
				/// <summary>
				/// 梁(その他)の長さと両端の端部長さがが逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationLengthToHaunchLengths = "梁の長さと両端の端部長さの関係は、梁の長さが両端の端部長さ以上である必要があります";
				/// <summary>
				/// 梁(その他)の長さと端部長さが逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationLengthToHaunchLength = "梁の長さと端部長さの関係は、梁の長さが端部長さ以上である必要があります";
				/// <summary>
				/// 梁(その他)端部の梁幅と梁幅がが逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationBreadthSideToBreadth = "端部の梁幅と梁幅の関係は、端部の梁幅が梁幅以上であり、さらに端部が梁の内側に食い込まないようにする必要があります";

				/// <summary>
				/// 縦1と縦2がが逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationHeight1ToHeight2 = "縦1と縦2の関係は、縦1が縦2以上である必要があります";
				/// <summary>
				/// 横1と横2がが逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationWidth1ToWidth2 = "横1と横2の関係は、横1が横2以上である必要があります";
				/// <summary>
				/// 高さ1と高さ2がが逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationDepth1ToDepth2 = "高さ1と高さ2の関係は、高さ1が高さ2以上である必要があります";
				/// <summary>
				/// 高さと高さのずれがが逆になっている場合のエラーメッセージ
				/// </summary>
				public const string RelationDepthToOffsetOfDepth = "高さと高さのずれの関係は、高さが高さのずれの絶対値以上である必要があります";

				/// <summary>
				/// サイズtが0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0SizeT = "サイズtに0以下の数値は指定できません";
				/// <summary>
				/// サイズt1が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0SizeT1 = "サイズt1に0以下の数値は指定できません";
				/// <summary>
				/// サイズt2が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0SizeT2 = "サイズt2に0以下の数値は指定できません";
				/// <summary>
				/// ウェブ厚t1が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0SizeWT1 = "ウェブ厚t1に0以下の数値は指定できません";
				/// <summary>
				/// フランジ厚t2が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0SizeFT2 = "フランジ厚t2に0以下の数値は指定できません";
				/// <summary>
				/// サイズAが0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0SizeA = "サイズAに0以下の数値は指定できません";
				/// <summary>
				/// サイズBが0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0SizeB = "サイズBに0以下の数値は指定できません";
				/// <summary>
				/// サイズDが0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0SizeD = "サイズDに0以下の数値は指定できません";
				/// <summary>
				/// サイズHが0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0SizeH = "サイズHに0以下の数値は指定できません";
				/// <summary>
				/// ウェブ高さHが0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0WHeightH = "ウェブ高さHに0以下の数値は指定できません";
				/// <summary>
				/// フランジ幅Bが0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0FWidthB = "フランジ幅Bに0以下の数値は指定できません";
				/// <summary>
				/// 板厚が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0PlateThickness = "板厚に0以下の数値は指定できません";
				/// <summary>
				/// 鉄骨の面の長さが0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0SteelDepth = "長さが0以下になるフランジまたはウェブがあります";

				/// <summary>
				/// 鉄骨の関係で、サイズAがサイズt2の2倍以下
				/// </summary>
				public const string RelationSizeATo2SizeT2 = "サイズAとサイズt2の関係は、サイズAがサイズt2の二倍以上である必要があります";
				/// <summary>
				/// 鉄骨の関係で、サイズHがサイズt2の2倍以下
				/// </summary>
				public const string RelationSizeHTo2SizeT2 = "サイズHとサイズt2の関係は、サイズHがサイズt2の二倍以上である必要があります";
				/// <summary>
				/// 鉄骨の関係で、サイズAがサイズtの2倍以下
				/// </summary>
				public const string RelationSizeATo2SizeT = "サイズAとサイズtの関係は、サイズAがサイズtの二倍以上である必要があります";
				/// <summary>
				/// 鉄骨の関係で、サイズBがサイズtの2倍以下
				/// </summary>
				public const string RelationSizeBTo2SizeT = "サイズBとサイズtの関係は、サイズBがサイズtの二倍以上である必要があります";
				/// <summary>
				/// 鉄骨の関係で、ウェブ高さHがフランジ厚t2の2倍以下
				/// </summary>
				public const string RelationWHeightHTo2SizeFT2 = "ウェブ高さHとフランジ厚t2の関係は、ウェブ高さHがフランジ厚t2の二倍以上である必要があります";
				/// <summary>
				/// 鉄骨の関係で、フランジ幅Bがウェブ厚t1以下
				/// </summary>
				public const string RelationFWidthBToSizeWT1 = "フランジ幅Bとウェブ厚t1の関係は、フランジ幅Bがウェブ厚t1以上である必要があります";
				/// <summary>
				/// 鉄骨の関係で、サイズBがサイズt1以下
				/// </summary>
				public const string RelationSizeBToSizeT1 = "サイズBとサイズt1の関係は、サイズBがサイズt1以上である必要があります";

				/// <summary>
				/// Like the Relation entries above, this message describes two inputs that conflict
				/// rather than a single lower bound. It is a complete sentence with no {0}
				/// placeholder, so it can be shown unchanged.
				/// </summary>
				public const string RelationLToS = "長さは直部長さ以上である必要があります";
				/// <summary>
				/// Describes the case where D is less than L1 + L2. For example, with L1 = 100 and
				/// L2 = 50 the sum is 150, so D = 120 breaks the stated rule and D = 150 meets it.
				/// </summary>
				public const string RelationSizeDepthToLength = "D(厚み)はL1(長さ)とL2(長さ)の合計値以上である必要があります";
				/// <summary>
				/// Describes the case W &lt; W2. W = 200 with W2 = 250 breaks the stated rule,
				/// while equal widths meet it, because the text asks for W to be at least W2.
				/// </summary>
				public const string RelationWToW2 = "W(横)とW2(横)の関係は、W(横)がW2(横)以上である必要があります";
				/// <summary>
				/// The height counterpart of RelationWToW2: H = 300 with H2 = 300 meets the stated
				/// rule, and H = 299 with the same H2 does not.
				/// </summary>
				public const string RelationHToH2 = "H(縦)とH2(縦)の関係は、H(縦)がH2(縦)以上である必要があります";
				/// <summary>
				/// 耐火被覆の厚みが0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0ResistCoverThickness = "耐火被覆の厚みに０以下の数値は指定できません";
				/// <summary>
				/// スカートの高さが0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0SkirtHeight = "スカートの高さに０以下の数値は指定できません";
				/// <summary>
				/// オフセット1が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0Offset1 = "オフセット1に０以下の数値は指定できません";
				/// <summary>
				/// オフセット2が0以下の場合のエラーメッセージ
				/// </summary>
				public const string Min0Offset2 = "オフセット2に０以下の数値は指定できません";
				/// <summary>
				/// 半径と底面描画幅の関係エラーメッセージ
				/// </summary>
				public const string RelationRadiusToBottomWidth = "半径と底面描画幅の関係は、半径が底面描画幅以上である必要があります";
				/// <summary>
				/// 半径と幅の関係エラーメッセージ
				/// </summary>
				public const string RelationRadiusToWidth = "半径と幅の関係は、半径が幅以上である必要があります";
			}

			#endregion
		}

		/// <summary>
		/// 各コマンドごとの表示用テキスト
		/// </summary>
		public partial class Commands
		{
			#region 材料サブセット

			/// <summary>
			/// A wave dash, which in Japanese text marks a range between two values.
			/// </summary>
			public const string PartsSubsetText01 = "～";
			public const string PartsSubsetText02 = "定尺長さの変更";
			public const string PartsSubsetText03 = "定尺長さ";
			public const string PartsSubsetText04 = "材料サブセットの削除";
			public const string PartsSubsetText05 = "サブセット名の追加";
			public const string PartsSubsetText06 = "サブセット名";
			public const string PartsSubsetText07 = "サブセット名の変更";
			/// <summary>
			/// A file dialog filter in Description|Pattern form. The part before '|' is the text
			/// the user sees, and the part after it limits the listing to the subset file
			/// extension; each further pair needs one more '|' between pairs.
			/// </summary>
			public const string PartsSubsetText08 = "材料サブセットファイル (*.RebroPartsSubset)|*.RebroPartsSubset";
			public const string PartsSubsetText09 = "材料サブセットの読み込み";
			public const string PartsSubsetText10 = "材料サブセット";
			public const string PartsSubsetText11 = "材料サブセットの保存";
			/// <summary>
			/// This identifier and PartsSubSetText13, 14 and 20 spell SubSet with a capital S,
			/// unlike their neighbours. C# identifiers are case-sensitive, so references must use
			/// this exact casing.
			/// </summary>
			public const string PartsSubSetText12 = "継手の選択";
			public const string PartsSubSetText13 = "(追加する)";
			public const string PartsSubSetText14 = "サイズ";
			/// <summary>
			/// PartsSubsetText15 to 18 name four material categories: electrical, pipe protection,
			/// piping and duct. The first two repeat OptionPartsSubsetText01 and 02 word for word,
			/// and keeping separate constants lets either copy change alone.
			/// </summary>
			public const string PartsSubsetText15 = "電気材料";
			public const string PartsSubsetText16 = "配管保護材料";
			public const string PartsSubsetText17 = "配管材料";
			public const string PartsSubsetText18 = "ダクト材料";
			/// <summary>
			/// Label for copying a subset; like its neighbours, it has no placeholder and is used
			/// as is.
			/// </summary>
			public const string PartsSubsetText19 = "サブセットの複写";
			public const string PartsSubSetText20 = "ダクト局部の選択";

			/// <summary>
			/// Has the same text as PartsSubsetPipeText01 and ends with a full-width colon, so a
			/// subset name reads naturally right after it.
			/// </summary>
			public const string PartsSubsetBranchText01 = "サブセット名：";

			/// <summary>
			/// Has the same text as LoadFrameText03 and SaveFrameText03; each one is a separate
			/// constant, so editing one leaves the others unchanged.
			/// </summary>
			public const string PartsSubSetExportText01 = "共有の設定";

			/// <summary>
			/// 以上 (at least) and 以下 (at most) are inclusive words, and the same two texts appear
			/// again as PartsSubsetJoiningMethodText02 and 03.
			/// </summary>
			public const string PartsSubsetJoiningText01 = "以上";
			public const string PartsSubsetJoiningText02 = "以下";
			/// <summary>
			/// PartsSubsetJoiningText03 to 09 are templates whose {0} is replaced through
			/// string.Format. For example, string.Format(PartsSubsetJoiningText05, 50) gives
			/// "50より小さい", meaning less than 50.
			/// </summary>
			public const string PartsSubsetJoiningText03 = "{0}と同じ";
			public const string PartsSubsetJoiningText04 = "{0}と異なる";
			/// <summary>
			/// 05 and 06 are strict comparisons (less than, greater than), while 07 and 08 below
			/// are the inclusive forms (at most, at least), so 50 meets 07 and 08 for a bound of 50
			/// but meets neither 05 nor 06.
			/// </summary>
			public const string PartsSubsetJoiningText05 = "{0}より小さい";
			public const string PartsSubsetJoiningText06 = "{0}より大きい";
			public const string PartsSubsetJoiningText07 = "{0}以下";
			public const string PartsSubsetJoiningText08 = "{0}以上";
			/// <summary>
			/// The template for an unknown value: {0} is followed by 不明 (unknown).
			/// </summary>
			public const string PartsSubsetJoiningText09 = "{0}不明";

			/// <summary>
			/// 指定なし means "not specified", the choice with no bound. The next two entries are the
			/// inclusive at-least and at-most words, and Text04 is the title of the joining method
			/// settings.
			/// </summary>
			public const string PartsSubsetJoiningMethodText01 = "指定なし";
			public const string PartsSubsetJoiningMethodText02 = "以上";
			public const string PartsSubsetJoiningMethodText03 = "以下";
			public const string PartsSubsetJoiningMethodText04 = "接合方法の設定";

			public const string PartsSubsetPipeText01 = "サブセット名：";
			/// <summary>
			/// Label meaning "user customization", shown next to the pipe subset name.
			/// </summary>
			public const string PartsSubsetPipeText02 = "ユーザーカスタマイズ";

			/// <summary>
			/// This constant and PartsSubSetAssemblyFileDialogText01 both hold 備考 (remarks), one
			/// for joint selection and one for the assembly file dialog.
			/// </summary>
			public const string PartsSubsetSelectJointText01 = "備考";

			public const string PartsSubSetAssemblyFileDialogText01 = "備考";

			#endregion

			#region 文字

			/// <summary>
			/// Headings for the text creation panel: text format, eyedropper, and leader line and
			/// decoration.
			/// </summary>
			public const string TextCreateText01 = "文字の書式";
			public const string TextCreateText02 = "スポイト";
			public const string TextCreateText03 = "引出し線と装飾";

			/// <summary>
			/// Labels for the text size panel: settings, size, and the view that is about to be
			/// drawn.
			/// </summary>
			public const string TextMeasureText01 = "設定";
			public const string TextMeasureText02 = "サイズ";
			public const string TextMeasureText03 = "今から作図するビュー";
			/// <summary>
			/// {0} takes a size in millimetres, and the sentence says the text keeps that size at
			/// any scale. For example, 3.5 gives "( どの縮尺でも 3.5mmの大きさで表示 )".
			/// </summary>
			public const string TextMeasureText04 = "( どの縮尺でも {0}mmの大きさで表示 )";
			/// <summary>
			/// Holds only the closing half of a parenthesis, from で to ')'. It reads correctly only
			/// when earlier text opens the parenthesis and names the scale or view.
			/// </summary>
			public const string TextMeasureText05 = "で {0}mmの大きさで表示 )";

			/// <summary>
			/// Column headings for linking text to properties: property, value and format.
			/// </summary>
			public const string TextLinkText01 = "プロパティ";
			public const string TextLinkText02 = "値";
			public const string TextLinkText03 = "書式";
			#endregion

			#region メッセージ

			/// <summary>
			/// Raised by the joining method settings when no construction type is picked, and when
			/// a new name matches one that already exists.
			/// </summary>
			public const string PartsSubsetJoiningMethodMessage01 = "工法タイプが選択されていません";
			public const string PartsSubsetJoiningMethodMessage02 = "すでに同じ名称の接合方法が存在します。";

			/// <summary>
			/// Eyedropper mode labels that go from format only, through format with style, leader
			/// line and decoration, to picking individual items (05). The separator ､ is a
			/// half-width ideographic comma.
			/// </summary>
			public const string TextCreateMessage01 = "スポイト(書式)";
			public const string TextCreateMessage02 = "スポイト(書式､スタイル)";
			public const string TextCreateMessage03 = "スポイト(書式､引出し線)";
			public const string TextCreateMessage04 = "スポイト(書式､引出し線､装飾)";
			public const string TextCreateMessage05 = "スポイト(項目指定)";

			/// <summary>
			/// PartsSubsetError01 to 09 are pieces for a "cannot delete" or "cannot rename"
			/// message. For example, string.Format(PartsSubsetError05, PartsSubsetError01) gives
			/// "設定の[図面の初期値]-[用途]で使用されているため、削除できません。"
			/// </summary>
			public const string PartsSubsetError01 = "設定の[図面の初期値]-[用途]";
			/// <summary>
			/// Has the same 、 as Common.Comma and can join several places of use before they fill
			/// {0} in Error05 or Error06.
			/// </summary>
			public const string PartsSubsetError02 = "、";
			public const string PartsSubsetError03 = "設定の";
			public const string PartsSubsetError04 = "[図面の初期値]-[レイヤー]";
			/// <summary>
			/// The delete and rename forms differ only in their closing verb, and in each one {0}
			/// names where the subset is in use.
			/// </summary>
			public const string PartsSubsetError05 = "{0}で使用されているため、削除できません。";
			public const string PartsSubsetError06 = "{0}で使用されているため、名前を変更できません。";
			/// <summary>
			/// Single words for drawing, purpose and layer, used as the places of use when the
			/// message is built.
			/// </summary>
			public const string PartsSubsetError07 = "図面";
			public const string PartsSubsetError08 = "用途";
			public const string PartsSubsetError09 = "レイヤー";

			/// <summary>
			/// {0} takes the source whose shape type information could not be read.
			/// </summary>
			public const string PartsSubsetBranchError01 = "{0}から形状タイプの情報が取得できませんでした。";

			/// <summary>
			/// Export errors for the two empty cases: no item ticked, and no subset available to
			/// save.
			/// </summary>
			public const string PartsSubsetExportError01 = "保存する項目が選択されていません。";
			public const string PartsSubsetExportError02 = "保存する材料サブセットがありません。";

			/// <summary>
			/// Import counterparts of the export errors, again for nothing ticked and nothing
			/// available.
			/// </summary>
			public const string PartsSubSetImportError01 = "読み込む項目が選択されていません。";
			public const string PartsSubSetImportError02 = "読み込む材料サブセットがありません。";

			/// <summary>
			/// Height label for parts.
			/// </summary>
			public const string PartsHeightText01 = "高さ";
			#endregion

			#region 図枠集

			/// <summary>
			/// The options 相対 (relative) and 絶対 (absolute), shown when loading a frame.
			/// </summary>
			public const string LoadFrameText01 = "相対";
			public const string LoadFrameText02 = "絶対";
			public const string LoadFrameText03 = "共有の設定";
			/// <summary>
			/// A filter in the same Description|Pattern form as PartsSubsetText08, here limited to
			/// *.reb drawing files.
			/// </summary>
			public const string LoadFrameText04 = "図面ファイル (*.reb)|*.reb";
			public const string LoadFrameText05 = "図枠ファイルの選択";
			/// <summary>
			/// Yes and no labels (あり / なし). なし also appears separately in SelectFramesText03 and
			/// SaveFrameText01.
			/// </summary>
			public const string LoadFrameText06 = "あり";
			public const string LoadFrameText07 = "なし";

			/// <summary>
			/// Shown when the chosen frame file is missing or not valid.
			/// </summary>
			public const string LoadFrameMessage01 = "指定されたファイルが存在しないか、正しくありません。";
			/// <summary>
			/// Two sentences split by \r\n and followed by two more \r\n, so the message ends its
			/// line and leaves a blank line before any text added after it.
			/// </summary>
			public const string LoadFrameMessage02 = "このRebroファイルのバージョンは図枠の参照に対応していません。\r\nRebro 2008 SP3以前のファイルは現在のバージョンで保存しなおしてください。\r\n\r\n";

			/// <summary>
			/// Checks when renaming a frame: the name is empty, or another frame already has the
			/// same name.
			/// </summary>
			public const string EditFrameNameWarning01 = "名前が入力されていません。";
			public const string EditFrameNameWarning02 = "同名の図枠が存在します。別の名前をつけてください。";

			/// <summary>
			/// Title and prompt for picking the frames to save.
			/// </summary>
			public const string SelectFramesText01 = "図枠の保存";
			public const string SelectFramesText02 = "保存する図枠を選択してください";
			public const string SelectFramesText03 = "なし";

			/// <summary>
			/// Shown when there are no frames to load or none to save.
			/// </summary>
			public const string SelectFramesError01 = "読み込む図枠がありません。";
			public const string SelectFramesError02 = "保存する図枠がありません。";

			public const string SaveFrameText01 = "なし";
			/// <summary>
			/// Option meaning "use the frame registered in the layout"; SaveFrameText04 is the
			/// title for registering a frame.
			/// </summary>
			public const string SaveFrameText02 = "レイアウトに登録された図枠を使う";
			public const string SaveFrameText03 = "共有の設定";
			public const string SaveFrameText04 = "図枠の登録";

			/// <summary>
			/// An opening curly single quote. SaveFrameMessage02 starts with the matching closing
			/// quote, so the two wrap a frame name as ‘name’ followed by the exists-already text, a
			/// newline and the replace question.
			/// </summary>
			public const string SaveFrameMessage01 = "‘";
			public const string SaveFrameMessage02 = "’は既に存在します。\n置き換えますか？";

			public const string SaveFrameError01 = "名前が入力されていません。";
			/// <summary>
			/// Ends with an ASCII double quote written as \" in C#. SaveFrameError03 starts with
			/// the closing \", so a forbidden character placed between them gives 名前に"x"は使用できません。
			/// </summary>
			public const string SaveFrameError02 = "名前に\"";
			public const string SaveFrameError03 = "\"は使用できません。";
			/// <summary>
			/// Shown when there is no frame to register.
			/// </summary>
			public const string SaveFrameError04 = "登録する図枠がありません。";

			#endregion

			#region

			/// <summary>
			/// A .NET custom numeric format: '#,##0' groups digits and always prints at least one
			/// digit, and 個 is copied as a literal suffix. For example,
			/// 12345.ToString(ToStringText01) gives "12,345個" under a culture that uses a comma as
			/// group separator, and 0 gives "0個".
			/// </summary>
			public const string ToStringText01 = "#,##0個";

			#endregion

			#region プロパティ

			/// <summary>
			/// Headings and context menu items for the property grid. Text04 to 06 are the three
			/// copy choices: name and value, name only, or value only.
			/// </summary>
			public const string PropertyDataGridText01 = "パラメータ名";
			public const string PropertyDataGridText02 = "値";
			public const string PropertyDataGridText03 = "クリップボードにコピー";
			public const string PropertyDataGridText04 = "項目名と値";
			public const string PropertyDataGridText05 = "項目名のみ";
			public const string PropertyDataGridText06 = "値のみ";
			/// <summary>
			/// Menu item to copy every property at once, as opposed to the copy choices above it.
			/// </summary>
			public const string PropertyDataGridText07 = "すべてのプロパティをコピー";
			public const string PropertyDataGridText08 = "カテゴリ";

			/// <summary>
			/// Titles for adding and editing a custom property; PropertyText03 is the short custom
			/// label.
			/// </summary>
			public const string PropertyText01 = "カスタムプロパティの追加";
			public const string PropertyText02 = "カスタムプロパティの編集";
			public const string PropertyText03 = "カスタム";
			#endregion

			#region レイアウト

			/// <summary>
			/// 未設定 means "not set".
			/// </summary>
			public const string CreateLayoutText01 = "未設定";
			public const string CreateLayoutText02 = "平面";
			/// <summary>
			/// Ends with an opening ASCII parenthesis, so it is a prefix; the text added after it
			/// has to supply the closing parenthesis.
			/// </summary>
			public const string CreateLayoutText03 = "平面(";
			public const string CreateLayoutText04 = "レイアウト";

			/// <summary>
			/// Labels for the layout editor: delete, load, and the layout heading.
			/// </summary>
			public const string EditLayoutsText01 = "レイアウトの削除";
			/// <summary>
			/// A layout file filter in the same Description|Pattern form as the other dialog
			/// filters.
			/// </summary>
			public const string EditLayoutsText02 = "レイアウトファイル (*.RebroLayout)|*.RebroLayout";
			public const string EditLayoutsText03 = "レイアウトの読み込み";
			public const string EditLayoutsText04 = "レイアウト";
			/// <summary>
			/// Full-width parentheses, a pair meant to wrap text added between them.
			/// </summary>
			public const string EditLayoutsText06 = "（";
			public const string EditLayoutsText07 = "）";

			/// <summary>
			/// Starts with a newline and a bullet and ends with an open square bracket, so it reads
			/// correctly only when a layout name and a closing bracket follow.
			/// </summary>
			public const string EditLayoutsMessage01 = "\n・レイアウト[";
			/// <summary>
			/// Another bullet item on a new line, for sort order.
			/// </summary>
			public const string EditLayoutsMessage02 = "\n・並び順";
			/// <summary>
			/// Both load and save error messages end with \n, so any detail added after them starts
			/// on its own line.
			/// </summary>
			public const string EditLayoutsMessage03 = "レイアウトの読み込み中にエラーが発生しました。\n";
			public const string EditLayoutsMessage04 = "レイアウトの保存中にエラーが発生しました。\n";

			/// <summary>
			/// Title and prompt for picking the layouts to save.
			/// </summary>
			public const string SelectLayoutsText01 = "レイアウトの保存";
			public const string SelectLayoutsText02 = "保存するレイアウトを選択してください";

			#endregion

			#region オプション

			/// <summary>
			/// Same texts as PartsSubsetText15 and 16, kept separate for the options screen.
			/// </summary>
			public const string OptionPartsSubsetText01 = "電気材料";
			public const string OptionPartsSubsetText02 = "配管保護材料";

			#endregion

			public partial class Architecture
			{
				#region CSharp.RebroCommand.Commands.Architecture.SleeveNumber

				/// <summary>
				/// 建築->スリーブ->スリーブナンバリング
				/// </summary>
				public class SleeveNumber
				{
					#region 共通

					/// <summary>
					/// Panel heading for numbering sleeves.
					/// </summary>
					public const string PanelText01 = "ナンバリング";

					#endregion

					#region 作図の操作メッセージ

					/// <summary>
					/// Two forms of the prompt: one for picking a sleeve, and one that also asks
					/// the user to confirm with Enter.
					/// </summary>
					public const string Operation01 = "ナンバーを設定するスリーブを選択してください";
					public const string Operation02 = "ナンバーを設定するスリーブを選択し、確定(Enter)してください";

					#endregion
				}

				#endregion

				#region CSharp.RebroCommand.Commands.Architecture.SleeveOutput

				/// <summary>
				/// 建築->スリーブ->スリーブリストの作成
				/// </summary>
				public class SleeveOutput
				{
					#region ファイル保存確認ダイアログ

					/// <summary>
					/// A filter for the .xls spreadsheet format, in Description|Pattern form.
					/// </summary>
					public const string Text01 = "Microsoft Office Excel ブック (*.xls)|*.xls";
					public const string Text02 = "スリーブリストの保存";

					#endregion

					#region 図枠

					/// <summary>
					/// Text03 is the list title, and Text04 is the diameter sign φ, placed before a
					/// sleeve size.
					/// </summary>
					public const string Text03 = "スリーブリスト";
					public const string Text04 = "φ";

					#endregion

					#region スリーブリスト表

					/// <summary>
					/// Holds a carriage return (\r with no \n) between the two words. Whether that
					/// breaks the line depends on where the text is drawn.
					/// </summary>
					public const string Text05 = "スリーブ\rリスト";

					#endregion

					#region 作図の操作メッセージ

					/// <summary>
					/// Operation02 is the prompt used when sleeves must be picked before the start
					/// button is pressed.
					/// </summary>
					public const string Operation01 = "[開始する]ボタンを押して、スリーブリストを作成します";
					public const string Operation02 = "スリーブを選択して､[開始する]ボタンを押して、スリーブリストを作成します";

					#endregion

					#region エラーメッセージ

					/// <summary>
					/// Error messages for a failed list, failed creation and a failed file save.
					/// </summary>
					public const string Error01 = "スリーブリストの作成に失敗しました。";
					public const string Error02 = "※スリーブリストの失敗しました。";
					public const string Error03 = "ファイルの保存に失敗しました。";

					#endregion
				}

				#endregion

				#region CSharp.RebroCommand.Commands.Architecture.SleeveExport

				/// <summary>
				/// 建築->スリーブ->スリーブ情報の出力
				/// </summary>
				public class SleeveExport
				{
					#region ファイル保存確認ダイアログ

					/// <summary>
					/// Two filter pairs, so the dialog offers both .txt and .csv.
					/// FileDialog.FilterIndex is 1-based, so index 1 picks the text file entry and
					/// index 2 the csv intermediate file.
					/// </summary>
					public const string Text01 = "テキストファイル (*.txt)|*.txt|設備-鉄骨梁スリーブ連携中間ファイル (*.csv)|*.csv";
					public const string Text02 = "スリーブ情報の保存";
					public const string Text03 = "スリーブ情報";
					/// <summary>
					/// Has the same shape as Text01; only the csv description changes, from steel
					/// beam sleeve to beam through-hole. Both still match *.csv.
					/// </summary>
					public const string Text04 = "テキストファイル (*.txt)|*.txt|設備-梁貫通孔連携中間ファイル (*.csv)|*.csv";

					#endregion

					#region エラーメッセージ

					/// <summary>
					/// Error01 is for steel sleeves and Error03 for sleeves in general, each shown
					/// when nothing could be exported.
					/// </summary>
					public const string Error01 = "出力可能な鉄骨スリーブがありませんでした。";
					public const string Error02 = "ファイルの作成に失敗しました。";
					public const string Error03 = "出力可能なスリーブがありませんでした。";
					/// <summary>
					/// {0} takes the number of exported items, and the text ends with a trailing
					/// space. For example, 12 gives "正常に出力されました。(出力数：12個) ".
					/// </summary>
					public const string Format01 = "正常に出力されました。(出力数：{0}個) ";

					#endregion
				}

				#endregion

				#region CSharp.RebroCommand.Commands.Architecture.ArchiBaseLineCreate

				/// <summary>
				/// Holds the text for creating grid lines. Regions group the text by drawing mode,
				/// and the Operation and Error numbers run on across regions, so a new entry takes
				/// the next free number, such as Operation10 or Error07.
				/// </summary>
				public class ArchiBaseLineCreate
				{
					#region 円りからの通芯

					#region 作図の操作

					/// <summary>
					/// Prompts for picking an arc or a line to turn into a grid line, and then the
					/// reference grid line.
					/// </summary>
					public const string Operation01 = "通り芯(円弧)に置き換える円弧を選択します";
					public const string Operation02 = "通り芯に置き換える直線を選択します";
					public const string Operation03 = "基準となる通り芯を選択します";
					#endregion

					#region メッセージ

					/// <summary>
					/// Asks for a circle (for diameter), a text (for format) or a grid line to
					/// reference.
					/// </summary>
					public const string Message01 = "記号の直径を参照する円、または書式を参照する文字、または通り芯を選択します";
					public const string Message02 = "参照する要素を選択します";

					#endregion

					#endregion

					#region 要素から引き出し

					/// <summary>
					/// The prompt asks for the direction in which to add the grid line. Error01
					/// says that section views allow creation only along the Z axis.
					/// </summary>
					public const string Operation04 = "通り芯を追加する向きを指定します";
					public const string Error01 = "断面ビューではＺ軸方向にしか作成できません。";

					#endregion

					#region 円弧通芯

					#region 作図の操作

					/// <summary>
					/// Input order for an arc grid line: centre, then start point, then end point.
					/// </summary>
					public const string Operation05 = "通り芯(円弧)の中心点を指定します";
					public const string Operation06 = "通り芯(円弧)の始点を指定します";
					public const string Operation07 = "通り芯(円弧)の終点を指定します";

					#endregion

					/// <summary>
					/// Says that, with "keep selected elements" checked, nothing is created unless
					/// "rubber display" is also checked.
					/// </summary>
					public const string Error02 = "「選択要素を残す」のチェックを入れた状態では「ラバー表示」のチェックが入っていないと作成されません。";
					/// <summary>
					/// Error03 and Error04 differ only in the verb, drawing versus adding a grid
					/// line shown only in its drawing view in the around view.
					/// </summary>
					public const string Error03 = "「作図ビューのみ表示する」のチェックを入れた通り芯をアラウンドビューに作図できません。";
					public const string Error04 = "「作図ビューのみ表示する」のチェックを入れた通り芯をアラウンドビューで追加できません。";

					#endregion

					#region 引出し

					#region 作図の操作メッセージ

					/// <summary>
					/// Start and end point prompts for a straight leader grid line.
					/// </summary>
					public const string Operation08 = "通り芯の始点を指定します";
					public const string Operation09 = "通り芯の終点を指定します";

					#endregion



					#endregion

					#region 円弧上引出し

					#region エラーメッセージ

					/// <summary>
					/// Limits for a grid line on an arc: not in a section view, and not when the
					/// arc is not parallel to the XY plane.
					/// </summary>
					public const string Error05 = "断面ビューでは作成できません。";
					public const string Error06 = "ＸＹ面と平行でない通り芯(円弧)は作成できません。";

					#endregion

					#endregion
				}

				#endregion

				#region CSharp.RebroCommand.Commands.Architecture.ArchiBaseLineCreateName

				/// <summary>
				/// Labels for the grid line name panel.
				/// </summary>
				public class ArchiBaseLineCreateName
				{
					/// <summary>
					/// 通り芯 means grid line.
					/// </summary>
					public const string Text01 = "通り芯";

					/// <summary>
					/// 表示 means display.
					/// </summary>
					public const string Text02 = "表示";
				}

				#endregion

				#region CSharp.RebroCommand.Commands.Architecture.ArchiBaseLineCreateShape

				/// <summary>
				/// Labels for the grid line symbol panel. Each ToolTipText0n pairs with the
				/// ToolTipMessage0n of the same number.
				/// </summary>
				public class ArchiBaseLineCreateShape
				{
					/// <summary>
					/// 通り芯記号 means grid line symbol.
					/// </summary>
					public const string Text01 = "通り芯記号";

					#region 図面要素スポイトパネル、詳細設定パネルのツールチップの表示名

					/// <summary>
					/// Tooltip titles for eyedropper, reference position and detail settings.
					/// </summary>
					public const string ToolTipText01 = "スポイト";
					public const string ToolTipText02 = "基準位置";
					public const string ToolTipText03 = "詳細設定";

					#endregion

					#region 図面要素スポイトパネル、詳細設定パネルのツールチップのメッセージ

					/// <summary>
					/// Tooltip bodies in the same order: take format, diameter and spacing from
					/// another element; choose the line end or the symbol centre; set text spacing
					/// and symbol direction.
					/// </summary>
					public const string ToolTipMessage01 = "他の要素から書式､直径､間隔を取得します。";
					public const string ToolTipMessage02 = "基準位置を線の端点にするか記号の中心にするか選択します。";
					public const string ToolTipMessage03 = "文字間や記号の方向を設定します。";

					#endregion
				}

				#endregion

				#region CSharp.RebroCommand.Commands.Architecture.ArchiBaseLineCreateDisplay

				/// <summary>
				/// Labels for the display panel during grid line creation.
				/// </summary>
				public class ArchiBaseLineCreateDisplay
				{
					/// <summary>
					/// Display, architecture and grid line labels.
					/// </summary>
					public const string Text01 = "表示";
					public const string Text02 = "建築";
					public const string Text03 = "通り芯";

					#region 表示パネルのツールチップの表示名

					/// <summary>
					/// Tooltip title for the settings button.
					/// </summary>
					public const string ToolTipText01 = "設定";

					#endregion

					#region 表示パネルのツールチップのメッセージ

					/// <summary>
					/// Tooltip body: opens the rubber display settings.
					/// </summary>
					public const string ToolTipMessage01 = "ラバー表示の設定を開きます。";

					#endregion
				}

				#endregion

				#region CSharp.RebroCommand.Commands.Architecture.ArchiBaseLineDisplay

				/// <summary>
				/// Labels for the grid line display command.
				/// </summary>
				public class ArchiBaseLineDisplay
				{
					/// <summary>
					/// Architecture and grid line labels.
					/// </summary>
					public const string Text01 = "建築";
					public const string Text02 = "通り芯";

					#region 作図の操作メッセージ

					/// <summary>
					/// Asks the user to pick grid lines.
					/// </summary>
					public const string Operation01 = "通り芯を選択します";

					#endregion
				}

				#endregion

				#region CSharp.RebroCommand.Commands.Architecture.ArchiBaseLinePrintArea

				/// <summary>
				/// Text for fitting grid lines to a print area. Several entries repeat texts found
				/// in ArchiBaseLineCreate.
				/// </summary>
				public class ArchiBaseLinePrintArea
				{
					/// <summary>
					/// 作図方法 means drawing method.
					/// </summary>
					public const string Text01 = "作図方法";

					#region 円りからの通芯

					#region 作図の操作

					/// <summary>
					/// The two opposite corners of the rectangle to print.
					/// </summary>
					public const string Operation01 = "印刷したい矩形範囲の１点目を指定します";
					public const string Operation02 = "印刷したい矩形範囲の２点目を指定します";
					#endregion

					#region メッセージ

					/// <summary>
					/// Same text as ArchiBaseLineCreate.Message01.
					/// </summary>
					public const string Message01 = "記号の直径を参照する円、または書式を参照する文字、または通り芯を選択します";

					#endregion

					#endregion

					#region 通常の引出し

					#region 作図の操作メッセージ

					/// <summary>
					/// Same texts as ArchiBaseLineCreate.Operation08 and 09.
					/// </summary>
					public const string Operation03 = "通り芯の始点を指定します";
					public const string Operation04 = "通り芯の終点を指定します";
					#endregion

					#region 円弧上の引出し

					#region 作図の操作メッセージ

					/// <summary>
					/// Asks the user to pick a view.
					/// </summary>
					public const string Operation05 = "ビューを選択します";
					#endregion


					#endregion

					#endregion

					#region 図面展開詳細引出し

					#region 作図の操作メッセージ

					/// <summary>
					/// One prompt shortens grid lines to the print area, and the other resets them
					/// to the view's edge.
					/// </summary>
					public const string Operation06 = "印刷したい範囲に長さ変更する通り芯を選択します";
					public const string Operation07 = "ビューの端までの長さにリセットする通り芯を選択します";

					#endregion

					#endregion
				}

				#endregion

				#region CSharp.RebroCommand.Commands.Architecture.BeamCubeCreate

				/// <summary>
				/// Labels for the beam drawing method.
				/// </summary>
				public class BeamCubeCreate
				{
					/// <summary>
					/// 作図方法 means drawing method, the combo box heading.
					/// </summary>
					public const string Text01 = "作図方法";

					/// <summary>
					/// The five combo box entries are normal, haunch, drop, horizontal haunch and
					/// horizontal drop. Nothing here ties them to list indices.
					/// </summary>
					public const string ComboBoxText01 = "通常";

					/// <summary>
					/// ハンチ means haunch.
					/// </summary>
					public const string ComboBoxText02 = "ハンチ";

					/// <summary>
					/// ドロップ means drop.
					/// </summary>
					public const string ComboBoxText03 = "ドロップ";

					/// <summary>
					/// 水平ハンチ means horizontal haunch.
					/// </summary>
					public const string ComboBoxText04 = "水平ハンチ";

					/// <summary>
					/// 水平ドロップ means horizontal drop.
					/// </summary>
					public const string ComboBoxText05 = "水平ドロップ";


				}

				#endregion

			}
		}
	}
}
