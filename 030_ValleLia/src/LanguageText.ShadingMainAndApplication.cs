namespace ValleLia
{
	public partial class LanguageText
	{
		/// <summary>
		///  Inner classes
		/// </summary>
		public partial class Shading
		{
			public partial class ShadingScenePanel
			{
				public class Scenes
				{
					public const string ListBoxText01 = "シーンの追加"; //"HomeScenes" = HomeScenes　＝　＃シーンの追加
				}
			}
			public class ShadingMarkupRouteInfoSetting
			{
				public const string Text01 = "サイズ"; //"Size" = Size
				public const string Text02 = "未設定";
				/// <summary>
				/// This is the same text as ShadingMarkup.Warning01. Each is a separate constant,
				/// so changing one does not change the other.
				/// </summary>
				public const string Warning01 = "描画中はシーンの編集を終了することができません。\n描画が終了してから再度ボタンをクリックしてください。";
			}
			public class ShadingMarkup
			{
				public const string Text01 = "シーンの編集"; //"Text01" = Scene Editing　＝　＃シーンの編集
				public const string Warning01 = "描画中はシーンの編集を終了することができません。\n描画が終了してから再度ボタンをクリックしてください。";
			}
			public class ShadingPanel_DirectX
			{
				public const string Text01 = "キャプチャ";
				/// <summary>
				/// Each file-dialog filter entry is a "caption|pattern" pair. Text02 to Text05 end
				/// with "|" so they can be joined in order, and Text06 ends the chain with no
				/// trailing pipe. If a pipe is dropped, or one is added after the last entry, the
				/// joined filter string becomes malformed.
				/// </summary>
				public const string Text02 = "ビットマップ ファイル (*.bmp)|*.bmp|";
				public const string Text03 = "JPEGファイル (*.jpg)|*.jpg|";
				public const string Text04 = "GIFファイル (*.gif)|*.gif|";
				public const string Text05 = "TIFFファイル (*.tif)|*.tif|";
				public const string Text06 = "PNGファイル (*.png)|*.png";
				public const string Text07 = "ＣＧのキャプチャ";
				public const string Text08 = "位置"; //"Text06" = X-Y　＝　＃X-Y
				public const string Text09 = "方位角"; //"Text07" = Azimuth　＝　＃方位角
				public const string Text10 = "仰角";
				public const string Error01 = "画像の作成に失敗しました。";
				public const string Error02 = "画像ファイルの保存に失敗しました。";
				/// <summary>
				/// {0} receives a single value that is shown in parentheses after the message.
				/// </summary>
				public const string ErrorFormat01 = "Direct3D が処理を行うのに十分なディスプレイメモリがありません。（{0}）";
				/// <summary>
				/// Takes three format arguments. The middle one uses the X specifier, so it must be
				/// an integral value and is shown in hexadecimal (255 appears as "FF").
				/// </summary>
				public const string ErrorFormat02 = "メモリ確保エラー（{0},{1:X},{2}）";
				/// <summary>
				/// {0} is the requested resolution and {1} is the lower one it falls back to. For
				/// example, 600 and 300 give "…600dpiの画像が作成できません。300dpiに下げて作成します。".
				/// </summary>
				public const string ErrorFormat03 = "現在のウィンドウサイズでは、{0}dpiの画像が作成できません。{1}dpiに下げて作成します。";
			}
			public class Scenes//シーン移行条件ボタンキャプション
			{
				/// <summary>
				/// {0} is the scene number inserted after the word for scene, so 3 gives "シーン3".
				/// </summary>
				public const string Format01 = "シーン{0}"; //"Text12" = Scene{0}　＝　＃シーン{0}
			}
			public class ShadingParts
			{
				/// <summary>
				/// The trailing space is part of the text, so whatever is appended follows a gap.
				/// </summary>
				public const string Text01 = "合計 ";
				public const string Text02 = "機器番号の検索 ";
				public const string Warning01 = "機器番号を入力してください。";
				/// <summary>
				/// The search term is placed inside the Japanese quotation brackets. This wording
				/// is for a search that only looks past the current position. Format02 is the
				/// wording for a search over everything.
				/// </summary>
				public const string Format01 = "現在の位置以降で「{0}」に一致する機器番号は見つかりませんでした。";
				public const string Format02 = "「{0}」に一致する機器番号は見つかりませんでした。";
			}
			public class MovieScene
			{
				public const string Text01 = "フレーム"; //"TemporaryText01" = Frame　＝　＃一時テキスト(フレーム)
			}
			public class MovieScenes
			{
				public const string Text01 = "タブ";
			}
		}

		/// <summary>
		/// All members are const, so their values are copied into any assembly that uses them when
		/// it is compiled. Changing a text here only takes effect in those assemblies once they are
		/// rebuilt.
		/// </summary>
		public class Main
		{
			/// <summary>
			///  MainForm リボンのパネルメッセージ
			/// </summary>
			public class RibbonDisplayOrigin
			{
				public const string PanelText01 = "原点"; //"PanelText01" = Origin　＝　＃原点
			}

			/// <summary>
			///  MainForm 動作関係メッセージ
			/// </summary>
			public class MainForm
			{
				/// <summary>
				/// アラウンドビュー
				/// </summary>
				public const string DockingText01 = "アラウンド ビュー"; //"DockingText02" = Around view　＝　＃アラウンド ビュー
				public const string shadingFormMessage01 = "ＣＧウィンドウの作成でエラーが発生しました。";
				public const string shadingFormMessage02 = "Direct3Dが無効になっているか、グラフィックボードが対応していない可能性があります。";
				public const string shadingFormText01 = "ＣＧ";
				public const string MessageBarText01 = "メッセージ"; //"タイトルBarText01" = Message　＝　＃メッセージ
				public const string InterferenceBarText01 = "干渉検査"; //"TemporaryText02" = Interference　＝　＃干渉
				public const string PropertyBarText01 = "プロパティ"; //"TemporaryText03" = Property　＝　＃プロパティ
				public const string ShortcutBarText01 = "ライブラリ"; //"タイトルBarText03" = Library　＝　＃ライブラリ
				public const string SimulationBarText01 = "シミュレーション"; //"タイトルBarText04" = Simulation　＝　＃シミュレーション
				public const string PartsSearchBarText01 = "検索"; //"PlanPartsSearch" = PlanPartsSearch　＝　＃検索
				public const string ZoomBarText01 = "ズーム"; //"Zoom" = Zoom　＝　＃ズーム
				public const string Text01 = "復元"; //"Text01" = Restore　＝　＃復帰
				public const string Text02 = "エラー報告"; //"MainForm_MenuText01" = Bug report　＝　＃エラー報告
				public const string Text03 = "ハイパーリンクを開く"; //"Text02" = To open the hyperlink　＝　＃ハイパーリンクを開く
				public const string Text04 = "図面を開く"; //"HomeOpen" = HomeOpen　＝　＃図面を開く
				public const string Text05 = "アプリケーション設定（ValleLia::Application::Settings）"; //"Text05" = ApplicationSettings(ValleLia::Application::Settings)　＝　＃アプリケーション設定（ValleLia::Application::Settings）
				public const string Text06 = "パラメータ（ValleLia::Application::Parameters）"; //"Text06" = ApplicationParameters(ValleLia::Application::Parameters)　＝　＃パラメータ（ValleLia::Application::Parameters）
				public const string Text08 = "ホーム"; //"RibbonHome" = RibbonHome　＝　＃ホーム
				public const string Text09 = "図形"; //"RibbonFigure" = RibbonFigure　＝　＃図形
				public const string Text10 = "配管"; //"RibbonPipe" = RibbonPipe　＝　＃配管
				public const string Text11 = "ダクト"; //"RibbonDuct" = RibbonDuct　＝　＃ダクト
				public const string Text12 = "電気"; //"RibbonElectric" = RibbonElectric　＝　＃電気
				public const string Text13 = "機器器具"; //"RibbonParts" = RibbonParts　＝　＃機器
				/// <summary>
				/// Written in half-width katakana, presumably to keep the ribbon tab narrow.
				/// Converting it to full-width would make the caption wider.
				/// </summary>
				public const string Text14 = "ｽﾘｰﾌﾞ･ｲﾝｻｰﾄ"; //"RibbonSleeveInsert" = RibbonSleeveInsert　＝　＃ｽﾘｰﾌﾞ･ｲﾝｻｰﾄ
				public const string Text15 = "建築"; //"RibbonArchitecture" = RibbonArchitecture　＝　＃建築
				public const string Text16 = "表示"; //"RibbonDisplay" = RibbonDisplay　＝　＃表示
				public const string Text17 = "ツール"; //"Tool" = Tool　＝　＃ツール
				public const string Text19 = "部材"; //"RibbonPartsMember" = RibbonPartsMember　＝　＃部材
				public const string Text20 = "デバッグ"; //"RibbonTest" = RibbonTest　＝　＃デバッグ
				public const string Text21 = "設定"; //"RibbonPipeSetting" = RibbonPipeSetting　＝　＃配管後部メニュー「設定パネル」
				public const string Text22 = "やり直し"; //"HomeRewindText" = HomeRewindText　＝　＃やり直し
				public const string Text23 = "元に戻す"; //"HomeUndoText" = HomeUndoText　＝　＃元に戻す
				public const string Text24 = "カレントビューからＣＧ"; //"Text28" = Shading From Current View　＝　＃アクティブビューから作成
				public const string Text25 = "ＣＧウィンドウ(視点指定)"; //"Text29" = Shading Window Create　＝　＃ＣＧウィンドウの作成
				public const string Text26 = "ＣＧ視点を図面で表示"; //"Text30" = Shows Shading Viewpoint　＝　＃ＣＧ視点を図面で表示
				public const string Text27 = "ＣＧ"; //"ShadingWindowTitle" = Shading　＝　＃ＣＧ
				public const string Text28 = "レイヤー"; //"LayerText01" = Layer　＝　＃レイヤー
				public const string Text29 = "図面のパーンでＣＧを連動"; //"AroundWithCenter" = AroundWithCenter　＝　＃図面のパーンでＣＧを連動
				public const string Text30 = "アドイン"; //"Text31" = Addin　＝　＃アドイン
				/// <summary>
				/// Ends in "\n" so the names of the drawings that could not be restored can be
				/// appended one per line.
				/// </summary>
				public const string Message01 = "下記の図面は、復元できませんでした。\n";
				/// <summary>
				/// Message02 is Message04 and Message03 joined with a line break. If the wording of
				/// one changes, the matching text in the others has to change too.
				/// </summary>
				public const string Message02 = "送信が完了しました、ご協力ありがとうございました。\nアプリケーションが終了します。\nレブロを再起動して仮登録された図面を復元してください。";
				public const string Message03 = "アプリケーションが終了します。\nレブロを再起動して仮登録された図面を復元してください。";
				public const string Message04 = "送信が完了しました、ご協力ありがとうございました。";
				public const string Message05 = "現在の図面を上書き保存します。";
				public const string Message06 = "設定を表示します。";
				public const string Message07 = "ＣＧウィンドウを表示します。";
				public const string Message08 = "レイヤー一覧を表示します。";
				public const string Message09 = "距離、角度を測定します。";
				public const string Message10 = "選択した要素をアラウンドビューに表示します。";
				public const string Error01 = "アプリケーションエラー"; //"Text07" = Application Error　＝　＃アプリケーション エラー
				public const string Error02 = "メモリ"; //"MainForm_ExceptionError01a" = Memory　＝　＃メモリ
				public const string Error03 = "図面";
				/// <summary>
				/// Starts with "]" and is meant to follow an index that opened with "[" in a report
				/// line. Format01 gives the same closing shape in one piece: {0:00} pads to two
				/// digits, so 3 becomes "[03]図面".
				/// </summary>
				public const string Error04 = "]図面  ";
				/// <summary>
				/// The leading and trailing spaces separate this label from the figure before it
				/// and the count after it when the pieces are joined.
				/// </summary>
				public const string Error05 = " 要素数 = ";
				public const string Error06 = " 描画数 = ";
				public const string Error07 = "]参照";
				/// <summary>
				/// Opens a "[ " bracket with no closing bracket of its own. The closing bracket has
				/// to come from another string joined after the count, such as Error07.
				/// </summary>
				public const string Error08 = "図面数 合計 [ ";
				public const string Error09 = "要素数 合計 [ ";
				public const string Error10 = "描画数 合計 [ ";
				public const string Error11 = "コマンド履歴";
				public const string Error12 = "無効なアドレスです。";//Reason From Pt_Restore()
				public const string Error13 = "アドインの追加を行ってください。";
				/// <summary>
				/// The 00 format pads to at least two digits, so 7 gives "[07]図面". Values of 100 or
				/// more simply print in full.
				/// </summary>
				public const string Format01 = "[{0:00}]図面";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonHomeOpen
			{
				public const string PanelText01 = "開く"; //"PanelText01" = Open　＝　＃開く
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonHomePrint
			{
				public const string PanelText01 = "印刷"; //"PanelText01" = Print　＝　＃印刷
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonHomeClipboard
			{
				public const string PanelText01 = "コピー・貼り付け"; //"PanelText01" = Paste　＝　＃コピー・貼り付け
				public const string Text01 = "基準位置を指定してコピー";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonHomeFrame
			{
				public const string PanelText01 = "図枠"; //"HomeFrame" = HomeFrame　＝　＃図枠
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonHomeExternalReference
			{
				public const string PanelText01 = "外部参照"; //"HomeExternalReference" = HomeExternalReference　＝　＃外部参照
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonHomeInformation
			{
				public const string PanelText01 = "情報"; //"HomeInformation" = HomeInformation　＝　＃情報
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonFigureText
			{
				public const string PanelText01 = "文字"; //"PanelText01" = Text　＝　＃文字
				public const string Text01 = "引出し線付き"; //"TemporaryText001" = With leader line　＝　＃引出し線付き
				public const string Text02 = "下線";
				public const string Text03 = "雲囲い";
				public const string Text04 = "雲囲い引出し線付き";
				public const string Text05 = "枠線";
			}
			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonFigureMeasure
			{
				public const string PanelText01 = "寸法線"; //"PanelText01" = Length measurement　＝　＃寸法線
				public const string Text01 = "２点間寸法線";
				public const string Text02 = "円寸法線";
				public const string Text03 = "角度寸法線";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonFigureInterimLine
			{
				public const string PanelText01 = "仮線"; //"PanelText01" = Temporary Line　＝　＃仮線*
				public const string Text01 = "２点指定"; //"TemporaryText001" = 2-point specification　＝　＃２点指定
				public const string Text02 = "水平";
				public const string Text03 = "垂直";
				public const string Text04 = "十字";
				public const string Text05 = "平行";
				public const string Text06 = "直交";
				public const string Text07 = "等分線";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonFigureGeneral
			{
				public const string PanelText01 = "汎用図形"; //"PanelText01" = General Graphic　＝　＃汎用図形
				public const string Text01 = "円弧"; //"TemporaryText005" = Arc　＝　＃円弧
				public const string Text02 = "楕円";
				public const string Text03 = "楕円弧";
				public const string Text04 = "正多角形";
				public const string Text09 = "半径指定";
				public const string Text10 = "面取り";
				public const string Text11 = "部分削除";
				public const string Text12 = "範囲移動";
				public const string Text13 = "複合図形に変換";
				public const string Text14 = "複合図形の分解";
				public const string Text15 = "ポリラインの簡略化";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonFigureArea
			{
				public const string PanelText01 = "注記・図面表現"; //"PanelText01" = Note　＝　＃注記
				public const string Text01 = "網掛け"; //"TemporaryText001" = shading　＝　＃網掛け
				public const string Text02 = "塗り領域";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonPipeCreate
			{
				public const string PanelText01 = "作図"; //"PanelText01" = Drawing　＝　＃作図
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonDuctCreate
			{
				public const string PanelText01 = "作図"; //"PanelText01" = Drawing　＝　＃作図
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonFabricatePipe
			{
				public const string PanelText01 = "配管加工";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonPartsCarrier
			{
				public const string PanelText01 = "搬送機器"; //"PanelText01" = Carrier　＝　＃搬送機器
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonPartsAir
			{
				public const string PanelText01 = "空調機器"; //"PanelText01" = Air　＝　＃空調機器
				public const string Text01 = "ファンコイル";
				public const string Text02 = "冷却塔";
				public const string Text03 = "ヘッダ";
				public const string Text04 = "タンク類";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonPartsFireFighters
			{
				public const string PanelText01 = "消火器具"; //"PanelText01" = Fire fighters　＝　＃消火器具
				public const string Text01 = "連結送水・採水口ボックス";
				public const string Text02 = "消火ポンプ";
				public const string Text03 = "タンク類";
				public const string Text04 = "消火器";
				public const string Text05 = "放水円の表示";
				public const string Text06 = "放水円の非表示";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonPartsGas
			{
				public const string PanelText01 = "ガス器具"; //"PanelText01" = Gas fixture　＝　＃ガス器具
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonPartsOutside
			{
				public const string PanelText01 = "その他"; //"PanelText01" = Other　＝　＃その他
				public const string Text01 = "ユーザー接続口";
				public const string Text02 = "ユーザー有意点";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonPartsNote
			{
				public const string PanelText01 = "注記"; //"PanelText01" = Note　＝　＃注記
				public const string Text01 = "機器番号(手動)";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonSleeveInsertSleeve
			{
				public const string PanelText01 = "スリーブ"; //"PanelText01" = Sleeve　＝　＃スリーブ
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonSleeveInsertInsert
			{
				public const string PanelText01 = "インサート"; //"PanelText01" = Insert　＝　＃インサート
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonArchitectureBaseLine
			{
				public const string PanelText01 = "通り芯"; //"PanelText01" = Street lead　＝　＃通り芯
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonArchitectureFloor
			{
				public const string PanelText01 = "フロア"; //"PanelText01" = Floor　＝　＃フロア
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonArchitectureFrame
			{
				public const string PanelText01 = "躯体"; //"PanelText01" = Frame　＝　＃躯体
				public const string Text01 = "円弧梁";
				public const string Text02 = "H鋼梁";
				public const string Text03 = "円柱";
				public const string Text04 = "H鋼柱";
				public const string Text05 = "角鋼柱";
				public const string Text06 = "円弧壁";
				public const string Text07 = "角台形フーチング";
				public const string Text08 = "H鋼フーチング";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonArchitectureNote
			{
				public const string PanelText01 = "注記・図面表現"; //"PanelText01" = Note　＝　＃注記
				public const string Text01 = "引出し線"; //"TemporaryText001" = Leader and Conversion Tag　＝　＃引出し線
				public const string Text02 = "引出し線(角度指定)";
				public const string Text03 = "中央";
				public const string Text04 = "線上";
				public const string Text05 = "任意の位置";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonArchitectureParts
			{
				public const string PanelText01 = "点検口";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonDisplayLayer
			{
				public const string PanelText01 = "レイヤー"; //"PanelText01" = Layer　＝　＃レイヤー
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonDisplayExpression
			{
				public const string PanelText01 = "表現";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonDisplayPattern
			{
				public const string PanelText01 = "線種"; //"PanelText01" = Line type　＝　＃線種
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonDisplayHidden
			{
				public const string PanelText01 = "隠線処理"; //"PanelText01" = Hiding line process　＝　＃隠線処理
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonDisplayShading
			{
				public const string PanelText01 = "ＣＧ"; //"PanelText01" = Shading　＝　＃ＣＧ
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonToolCrossover
			{
				public const string PanelText01 = "図面の確認"; //"PanelText01" = Check　＝　＃図面の確認
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonToolChart
			{
				public const string PanelText01 = "リスト"; //"PanelText01" = Chart　＝　＃リスト
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonFigureEdit
			{
				public const string PanelText01 = "図面の軽量化"; //"PanelText01" = lightweight drawing　＝　＃図面の軽量化
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonDuctSetting
			{
				public const string PanelText01 = "設定"; //"PanelText01" = Setting　＝　＃設定
				public const string Text01 = "単線記号の設定"; //"TemporaryText001" = Single Line Symbol Setting　＝　＃単線記号の設定
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonPipeSetting
			{
				public const string PanelText01 = "設定"; //"PanelText01" = Setting　＝　＃設定
				public const string Text01 = "単線記号の設定"; //"TemporaryText001" = Single Line Symbol Setting　＝　＃単線記号の設定
				public const string Text02 = "冷媒サイズの設定"; //"TemporaryText001" = Refrigerant Size Settings　＝　＃冷媒サイズの設定
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonPlanPipeDesignSymbol
			{
				public const string PanelText01 = "単線記号"; //"PanelText01" = Single Symbol　＝　＃単線記号
				public const string Text01 = "排水金具"; //"TemporaryText001" = Earth fitting　＝　＃排水金具
				public const string Text02 = "排水桝類";
				public const string Text03 = "関連記号";
				public const string Text04 = "単線記号用接続口";
				public const string Text05 = "単線記号用有意点";
				public const string Text06 = "搬送機器"; //"TemporaryText007" = Conveyor　＝　＃搬送機器
				public const string Text07 = "空調機器(PAC)";
				public const string Text08 = "空調機器(AHU・FCU)";
				public const string Text09 = "空調機器(熱源・その他)";
				public const string Text10 = "衛生器具・機器";
				public const string Text11 = "消火器具";
				public const string Text12 = "ガス器具";
				public const string Text13 = "放水円の表示";
				public const string Text14 = "放水円の非表示";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonPlanPipeCreate
			{
				public const string Text01 = "単線記号接続"; //"HomeFigure" = Connection labeled single-line　＝　＃単線記号接続
				public const string Text02 = "パターン作図";
				public const string Text03 = "設定内容を参照して更新"; //"TemporaryText001" = Refer to the setting, Update the data　＝　＃設定内容を参照して更新
				public const string Text04 = "分割(複数点指定)"; //"TemporaryText002" = Division (Multi-point specification)　＝　＃分割(複数点指定)
				public const string Text05 = "向きの反転"; //"TemporaryText003" = Reversing direction　＝　＃向きの反転
				public const string Text06 = "材料の変更";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonPlanPipeAttribute
			{
				public const string PanelText01 = "属性"; //"PanelText01" = Attribute　＝　＃属性
				public const string Text01 = "単線に変更";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonPlanPipeSetting
			{
				public const string PanelText01 = "設定"; //"PanelText01" = Setting　＝　＃設定
				public const string Text01 = "材料の設定";
				public const string Text02 = "冷媒サイズの設定"; //"TemporaryText001" = Refrigerant Size Settings　＝　＃冷媒サイズの設定
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonPlanDuctDesignSymbol
			{
				public const string PanelText01 = "単線記号"; //"PanelText01" = Single Symbol　＝　＃単線記号
				public const string Text01 = "関連記号";
				public const string Text02 = "単線記号用接続口";
				public const string Text03 = "単線記号用有意点";
				public const string Text04 = "搬送機器";
				public const string Text05 = "空調機器(PAC)";
				public const string Text06 = "空調機器(AHU・FCU)";
				public const string Text07 = "空調機器(熱源・その他)";
				public const string Text08 = "衛生器具・機器";
				public const string Text09 = "消火器具";
				public const string Text10 = "ガス器具";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonPlanDuctCreate
			{
				public const string Text01 = "単線記号接続"; //"HomeFigure" = Connection labeled single-line　＝　＃単線記号接続
				public const string Text02 = "パターン作図";
				public const string Text03 = "分割(複数点指定)"; //"TemporaryText002" = Division (Multi-point specification)　＝　＃分割(複数点指定)
				public const string Text04 = "向きの反転"; //"TemporaryText003" = Reversing direction　＝　＃向きの反転
				public const string Text05 = "設定内容を参照して更新"; //"TemporaryText001" = Refer to the setting, Update the data　＝　＃設定内容を参照して更新
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonPlanDuctAttribute
			{
				public const string PanelText01 = "属性"; //"PanelText01" = Attribute　＝　＃属性
				public const string Text01 = "単線に変更";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonPlanDuctSetting
			{
				public const string PanelText01 = "設定"; //"PanelText01" = Setting　＝　＃設定
				public const string Text01 = "材料の設定";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonFigureAttribute
			{
				public const string PanelText01 = "属性"; //"PanelText01" = Attribute　＝　＃属性
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonToolMitsumori
			{
				public const string PanelText01 = "みつもりくん"; //"PanelText01" = Estimate-kun　＝　＃みつもりくん
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonToolPolyPipe
			{
				public const string PanelText01 = "ポリ管"; //"PanelText01" =Poly tube　＝　＃ポリ管
				public const string Text01 = "さや管の計上"; //"TemporaryText001" = Protective tube of joining　＝　＃継手の保護管計上
				public const string Text02 = "防火区画処理キット";
				public const string Text03 = "UB貫通キット";
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonToolSprinklerHead
			{
				public const string PanelText01 = "ＳＰヘッド"; //"PanelText01" = Sprinkler head　＝　＃SPヘッド
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonToolConvert
			{
				public const string PanelText01 = "図面の変換"; //"PanelText01" = Converting　＝　＃図面の変換
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class RibbonArchitectureFixture
			{
				public const string PanelText01 = "建具"; //"PanelText01" = Fixture　＝　＃建具
			}

			/// <summary>
			///  MainForm_Exception 動作関係メッセージ
			/// </summary>
			public class Exception
			{
				/// <summary>
				/// Each section header starts with "\r\n", so it lands on a new line with a blank
				/// line before it when written after earlier output.
				/// </summary>
				public const string WriteLineText01 = "\r\n---------------環境---------------------";
				/// <summary>
				/// The labels end in a tab and "= ", so values written straight after them line up
				/// in a column. The PC-name label uses two tabs because the label itself is
				/// shorter.
				/// </summary>
				public const string WriteLineText02 = "シェルタイプ\t= ";
				public const string WriteLineText03 = "プロテクト番号\t= ";
				public const string WriteLineText04 = "バージョン\t= ";
				public const string WriteLineText05 = "設計/施工\t= ";
				/// <summary>
				/// These two words are the values written after the design/installation label in
				/// WriteLineText05.
				/// </summary>
				public const string WriteLineText06 = "設計"; //""TemporaryText01" = DESIGN　＝　＃設計
				public const string WriteLineText07 = "施工"; //"TemporaryText02" = Installation　＝　＃設備
				public const string WriteLineText08 = "ＰＣ名\t\t= ";
				public const string WriteLineText09 = "ユーザーネーム\t= ";
				public const string WriteLineText10 = "フルネーム\t= ";

				public const string WriteLineText11 = "\r\n---------------動作手順---------------------";
				public const string WriteLineText12 = "\r\n---------------現象---------------------";

				public const string Error01 = "パスワードの取得に失敗しました"; //"MainForm_ExceptionError01" = Failure to obtain password　＝　＃パスワードの取得に失敗しました
				public const string Error02 = "送信に失敗しました。";//"MainForm_ExceptionError02" = Send failure　＝　＃送信に失敗しました
			}

			/// <summary>
			///  MainForm_The_APP 動作関係メッセージ
			/// </summary>
			public class PrintMultipleProcessing
			{
				public const string Text01 = "連続印刷";//"PrintRebroFiles" = Print RebroFiles　＝　＃連続印刷
				public const string Text02 = "図面数";
				public const string Text03 = "　※追加されたレイアウト";
				/// <summary>
				/// Text04 and Text05 form the initial progress caption, with the total count placed
				/// between them: 12 files gives "印刷中（ 0 / 12 ） 0 ％". Text08 to Text10 are the
				/// pieces used once progress is running.
				/// </summary>
				public const string Text04 = "印刷中（ 0 / ";
				public const string Text05 = " ） 0 ％";
				/// <summary>
				/// This is a single filter pair, so there is no trailing pipe.
				/// </summary>
				public const string Text06 = "Rebro 図面ファイル (*.reb)|*.reb";
				public const string Text07 = "印刷済";
				public const string Text08 = "印刷中（ ";
				public const string Text09 = " ） ";
				public const string Text10 = " ％";
				public const string Text11 = "エラー";
				public const string Text12 = "印刷中";

				public const string Message01 = "印刷中（";
				public const string Message02 = "）";
				public const string Message03 = "Rebro図面ファイルが存在するフォルダを選択してください";

				/// <summary>
				/// {0} is the number of files printed.
				/// </summary>
				public const string Format01 = "{0}個のファイルを印刷しました。";

				public const string Error01 = "インストールされているプリンターが取得できません。";
				public const string Error02 = "プリンターがインストールされていません。";
				/// <summary>
				/// Ends with two line breaks so that text appended after it, for example a file
				/// name, appears after a blank line.
				/// </summary>
				public const string Error03 = "このRebroファイルのバージョンは連続印刷に対応していません。\r\nRebro 2008 SP3より前のファイルは現在のバージョンで保存しなおしてください。\r\n\r\n";
				public const string Error04 = "印刷に失敗しました。";
			}

			/// <summary>
			///  RestoreDocumentクラスのキャプション
			/// </summary>
			public class RestoreDocument
			{
				public const string Text01 = "仮登録の削除"; //"TemporaryText005" = Cancel the temporary registration　＝　＃仮登録の削除
				public const string Text02 = "削除";
				/// <summary>
				/// {0} is the item to be deleted. The second line warns that deletion cannot be
				/// undone.
				/// </summary>
				public const string Format01 = "{0} を削除しますか？\n削除すると復元はできません。";
			}

			/// <summary>
			///  TemporaryManagerクラスのキャプション
			/// </summary>
			public class TemporaryManager
			{
				public const string Text01 = "仮登録";
				/// <summary>
				/// Every message here ends in "\n" so they can be joined into one multi-line text,
				/// for example error, then outcome, then restart advice.
				/// </summary>
				public const string Message01 = "仮登録管理でエラーが発生しました。\n";
				public const string Message02 = "仮登録は行われません。\n";
				public const string Message03 = "仮登録管理ファイルが作成できませんでした。\n";
				public const string Message04 = "仮登録管理の更新でエラーが発生しました。\n";
				public const string Message05 = "アプリケーションを再起動してください。\n";
			}

			/// <summary>
			///  DWGSystemServicesクラスのキャプション
			/// </summary>
			public class DWGSystemServices
			{
				/// <summary>
				///  InputBoxFormクラスのキャプション
				/// </summary>
				public const string Text01 = "パスワード";
				/// <summary>
				/// Has two lines, the second being a yes/no question, so it suits a dialog that
				/// offers a retry.
				/// </summary>
				public const string Message01 = "パスワードが不正です。\n再度入力を行いますか？";
				public const string ExceptionError01 = "このファイルを開けません。\nこのファイルは暗号化されており、パスワードが必要です。";
			}

			/// <summary>
			/// Text01 and Text02 are route captions for piping and ductwork, used in place of each
			/// other depending on which kind of route is being edited.
			/// </summary>
			public class Ribbon
			{
				public const string Text01 = "配管ルート"; //"HomeRoute" = Pipe Route　＝　＃配管ルート
				public const string Text02 = "ダクトルート"; //"HomeRoute" = Duct Route　＝　＃ダクトルート
			}

			/// <summary>
			///  ApplicationSettingsDialogクラスのキャプション
			/// </summary>
			public class Application
			{
				public class MachineSpec
				{
					/// <summary>
					/// These five strings share one numbering from {0} to {9}, two placeholders
					/// each. They have to be joined before formatting, or each formatted with the
					/// same ten-argument array, because Format02 alone refers to {2} and {3}. #,##0
					/// adds thousands separators, so 1234567 prints as "1,234,567". The full-width
					/// spaces pad the labels so the tabs line up.
					/// </summary>
					public const string Format01 = "ＧＣメモリ　　　　　　 \t= {0:#,##0}Mb ({1:#,##0}) \r\n";
					public const string Format02 = "ヒープコミットサイズ　 \t= {2:#,##0}Mb ({3:#,##0}) \r\n";
					public const string Format03 = "ヒープ非コミットサイズ \t= {4:#,##0}Mb ({5:#,##0}) \r\n";
					public const string Format04 = "プライベートメモリ　　 \t= {6:#,##0}Mb ({7:#,##0}) \r\n";
					public const string Format05 = "仮想メモリ　　　　　　 \t= {8:#,##0}Mb ({9:#,##0}) \r\n";
				}
			}

			/// <summary>
			///  ProtectorActivationクラスのキャプション
			/// </summary>
			public class ProtectorActivation
			{
				/// <summary>
				/// {0} is the number of remaining start-ups, placed before the counter word 回.
				/// </summary>
				public const string Format01 = "起動できる回数 ： {0} 回"; //"TemporaryText009" = Number of startable　＝　＃起動できる回数
			}

			/// <summary>
			///  ExportMultipleProcessing_The_APP 動作関係メッセージ
			/// </summary>
			public class ExportMultipleProcessing
			{
				/// <summary>
				/// Text01 and Text02 wrap the drawing count, so 5 gives "図面数（ 5 ）". Text03 and
				/// Text04 give the starting progress caption, like the print versions.
				/// </summary>
				public const string Text01 = "図面数（ ";//"MainForm_The_APP_CaptionForFig03B_Caption" = Number of drawings　＝　＃図面数
				public const string Text02 = " ）";
				public const string Text03 = "保存中（ 0 / ";
				public const string Text04 = " ） 0 ％";
				public const string Text05 = "一括保存"; //"SaveRebroFiles" = Save the Rebro files　＝　＃一括保存
				public const string Text06 = "保存済";
				public const string Text07 = "保存中";
				public const string Text08 = "保存中（ ";
				public const string Text09 = " ） ";
				public const string Text10 = " ％";
				public const string Text11 = "エラー";
				public const string Text12 = "Rebro 図面ファイル (*.reb)|*.reb";
				public const string Text13 = "　※追加されたレイアウト";

				public const string Message01 = "保存中（";
				public const string Message02 = "）";
				public const string Message03 = "Rebro図面ファイルが存在するフォルダを選択してください";
				public const string Message04 = "出力先フォルダを選択してください";
				/// <summary>
				/// {0} is the file count and {1} the destination folder, which goes on its own line
				/// after "\n".
				/// </summary>
				public const string Format01 = "{0}個のファイルを\n{1}に保存しました。";

				/// <summary>
				/// Ends with two line breaks, for the same reason as the print version.
				/// </summary>
				public const string Error01 = "このRebroファイルのバージョンは一括保存に対応していません。\r\nRebro 2008 SP3より前のファイルは現在のバージョンで保存しなおしてください。\r\n\r\n";
				public const string Error02 = "指定された出力先フォルダが存在しません。";
				public const string Error03 = "保存するファイルを選択してください。";
				public const string Error04 = "保存に失敗しました。";
			}

			/// <summary>
			///  ExportMultipleProcessingStart_The_APP 動作関係メッセージ
			/// </summary>
			public class ExportMultipleProcessingStart
			{
				public const string Text01 = "枚";
			}

			/// <summary>
			///  PrintMultipleProcessingStart_The_APP 動作関係メッセージ
			/// </summary>
			public class PrintMultipleProcessingStart
			{
				public const string Text01 = "枚";
			}

			/// <summary>
			///  PrintMultipleProcessingStartDialog2_The_APP 動作関係メッセージ
			/// </summary>
			public class PrintMultipleProcessingStartDialog2
			{
				public const string Text01 = "枚";
			}

			public class RibbonViewerHomeOpen
			{
				public const string PanelText01 = "開く"; //"PanelText01" = Open　＝　＃開く
			}

			public class RibbonViewerHomeCapture
			{
				public const string PanelText01 = "キャプチャ"; //"PanelText01" = Capture　＝　＃キャプチャ
			}

			public class RibbonViewerHomeDisplay
			{
				public const string PanelText01 = "表示"; //"PanelText01" = Display　＝　＃表示
			}

			public class RibbonViewerHomeInformation
			{
				public const string PanelText01 = "情報"; //"PanelText01" = Information　＝　＃情報
			}

			public class RibbonViewerToolDownConvert
			{
				public const string PanelText01 = "変換";
			}

			/// <summary>
			///  ExportMultipleProcessing_The_APP 動作関係メッセージ
			/// </summary>
			public class ExportMultipleProcessingReStart
			{
				public const string Text01 = "枚";
			}

			/// <summary>
			/// 	EnvironmentalSettingクラスのキャプション
			/// </summary>
			public class EnvironmentalSetting
			{
				public const string Text01 = "サイズ";
			}

			public class RibbonTestDebugOther
			{
				public const string Text01 = "その他";
				public const string Text02 = "XMpLant読み込み";
				public const string Text03 = "STL書き出し";
			}

			public class DropDownFormElOther
			{
				public const string Text01 = "端部を省略";
				public const string Text02 = "省略を解除";
			}

			public class RibbonAddinSetting
			{
				public const string Text01 = "アドイン"; //"PanelText01" = ADDIN　＝　＃アドイン
			}

			public class RibbonArchitectureEnvelope
			{
				public const string Text01 = "包絡"; //"PanelText01" = Envelope　＝　＃包絡
				public const string Text02 = "自動包絡(要素指定)"; //"PanelText02" = Auto envelope (Element specification)　＝　＃自動包絡(要素指定)
				public const string Text03 = "包絡の解除"; //"PanelText03" = Release the envelope　＝　＃包絡の解除
			}

			public class RibbonDuctSize
			{
				public const string Text01 = "サイズ"; //"PanelText01" = Size　＝　＃サイズ
			}

			public class RibbonElectricConvert
			{
				public const string Text01 = "取り込み";
			}

			public class RibbonElectricList2D
			{
				public const string Text01 = "リスト";
			}

			public class RibbonFigureChart
			{
				public const string Text01 = "表"; //"PanelText01" = Table　＝　＃表
			}

			public class RibbonFigureFacilityFigure
			{
				public const string Text01 = "設備図形"; //"PanelText01" = Facility Figure　＝　＃設備図形
			}

			public class RibbonPipeSize
			{
				public const string Text01 = "サイズ"; //"PanelText01" = Size　＝　＃サイズ
			}

			public class RibbonPlanDuctSize
			{
				public const string Text01 = "サイズ";
			}

			public class RibbonPlanPipeSize
			{
				public const string Text01 = "サイズ";
			}

			public class RibbonRealignmentParts
			{
				public const string PanelText01 = "接続"; //"PanelText01" = connection　＝　＃接続
				public const string Text01 = "編集"; //"TemporaryText003" = Editor　＝　＃エディタ
			}

			public class RibbonTestDebugEntity
			{
				public const string Text01 = "要素"; //"PanelText01" = item　＝　＃要素
			}

			public class RibbonTestDebugParts
			{
				public const string Text01 = "部材"; //"PanelText01" = Parts　＝　＃部材
			}

			public class RibbonToolInspection
			{
				public const string Text01 = "検査"; //"PanelText01" = Check　＝　＃検査
			}

			public class RibbonToolMeasurement
			{
				public const string Text01 = "測定"; //"PanelText01" = measurement　＝　＃測定
			}

			public class RibbonViewerHomeConfirmation
			{
				public const string Text01 = "図面の確認";
			}

			public class RibbonViewerHomeToolWindow
			{
				public const string Text01 = "パネル"; //"PanelText01" = panel　＝　＃パネル
			}
		}

		public class Math
		{
			public class StringConvert
			{
				public const string Text01 = "サイズ未定"; //"NoName01" = Size undecided　＝　＃サイズ未定
				public const string Text02 = "サイズ(書式付き)"; //"TemporaryText002" = Size (with format)　＝　＃サイズ(書式付き)
				public const string Text03 = "サイズ"; //"TemporaryText003" = Size　＝　＃サイズ
			}
		}

		public class Application
		{
			public class MailSender
			{
				public const string Error01 = "キャプチャファイルの保存に失敗しました。";
				public const string Error02 = "メーラーの起動時にエラーが発生しました。";
			}

			/// <summary>
			///  アプリケーションの説明書き
			/// </summary>
			public class Info
			{
				/// <summary>
				/// The order here is thirty minutes, one hour, three hours, then none. Code that
				/// picks an entry by position depends on this order.
				/// </summary>
				public const string Text01 = "３０分";
				public const string Text02 = "１時間";
				public const string Text03 = "３時間";
				public const string Text04 = "なし";
			}

			/// <summary>
			/// ToolsTest_The_APP ツールクラス
			/// </summary>
			public class Tools
			{
				public const string ExceptionError01 = "ファイルが正しくコピーされていません。";
			}

			/// <summary>
			///  仮登録関係メッセージ
			/// </summary>
			public class Temporary
			{
				/// <summary>
				/// The class and method name is kept in the message text so the error can be traced
				/// to where it was raised.
				/// </summary>
				public const string ExceptionError01 = "Temporary::CreateFileName エラー";
				public const string ExceptionError02 = "Temporary::CreateFolder エラー";
			}

			public class MachineSpec
			{
				/// <summary>
				/// These display names are shown for a detected language. Text16 is the fallback
				/// when none of the others match.
				/// </summary>
				public const string Text01 = "中国語(中華人民共和国)";
				public const string Text02 = "中国語(香港)";
				public const string Text03 = "中国語(シンガポール)";
				public const string Text04 = "中国語(台湾)";
				public const string Text05 = "英語(オーストラリア)";
				public const string Text06 = "英語(ベリーズ)";
				public const string Text07 = "英語(カナダ)";
				public const string Text08 = "英語(アイルランド)";
				public const string Text09 = "英語(ジャマイカ)";
				public const string Text10 = "英語(ニュージーランド)";
				public const string Text11 = "英語(南アフリカ)";
				public const string Text12 = "英語(トリニダード)";
				public const string Text13 = "英語(U.K.)";
				public const string Text14 = "英語(U.S.)";
				public const string Text15 = "日本語";
				public const string Text16 = "不明な言語";
			}

			/// <summary>
			/// SystemsSettingTest_The_APP システム関係設定クラス
			/// </summary>
			public class Directories
			{
				/// <summary>
				/// The doubled backslash is an escaped single "\", so the folder name ends with a
				/// separator. A file name can then be appended directly, without a path-combining
				/// call.
				/// </summary>
				public const string Text01 = "レブロ図面バックアップ\\";
			}
		}
	}
}
