/*
 * Holds the Japanese user-facing text for facility commands (piping, duct, fittings) and general
 * drawing commands as public const strings, with one nested class per command, panel, dialog or
 * option page under LanguageText.Commands. Callers read each value by its full type path, such as
 * LanguageText.Commands.Facility.TiltEdit.Format01. Const values are copied into the calling code
 * at compile time, so other assemblies see a changed value only after they are rebuilt. Values
 * with {0} or {1} are composite format strings, and their highest index sets how many arguments a
 * caller must pass. Values containing "|" are file-dialog filters in description|pattern pairs.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Facility
			{
				/// <summary>
				/// Text for the part-number switching dialog (品番切り替え): labels, tab titles, two
				/// file-dialog filters, confirmation messages and errors. The tab titles Text07 to
				/// Text13 differ only in the category named in parentheses: pipe, fitting, valve,
				/// sleeve pipe, sleeve-pipe parts, fire-compartment kit and UB through kit. Text06
				/// lists *.csv and Text15 lists files with the .ExchangeNameSettings extension.
				/// Both must keep the description|pattern form, and changing a pattern changes
				/// which files the dialog shows.
				/// </summary>
				public class ExchangeNameSetting
				{
					// ダイアログのタイトル文字列定義
					// mc.CommandsFacilityExchangeNameSetting_DialogText01.Text
					public const string DialogText01 = "品番切り替え";

					// パネルから起動されたときのタイトル文字列定義
					// mc.CommandsFacilityExchangeNameSetting_Text01.Text
					public const string Text01 = "設定の追加";

					// ラベルの文字列定義
					// mc.CommandsFacilityExchangeNameSetting_Text02.Text      // tabAttachedParts
					public const string Text02 = "設定名";
					// mc.CommandsFacilityExchangeNameSetting_Text03.Text      // tabAttachedParts
					public const string Text03 = "付属品の名称";
					// mc.CommandsFacilityExchangeNameSetting_Text04.Text      // tabMaterials
					public const string Text04 = "付属品の品番";

					// カラム名の文字列定義
					// mc.CommandsFacilityExchangeNameSetting_Text05.Text      // tabAttachedParts
					public const string Text05 = "付属品";

					// ダイアログのファイルフィルター文字列定義
					// mc.CommandsFacilityExchangeNameSetting_Text06.Text      // ImportCSV()
					// mc.CommandsFacilityExchangeNameSetting_Text06.Text      // ExportCSV()
					public const string Text06 = "CSVファイル (*.csv)|*.csv";

					// タブ名の定義
					// mc.CommandsFacilityExchangeNameSetting_Text07.Text      // tabPipe
					public const string Text07 = "品番切り替え(配管)";
					// mc.CommandsFacilityExchangeNameSetting_Text08.Text      // tabJoint
					public const string Text08 = "品番切り替え(継手)";
					// mc.CommandsFacilityExchangeNameSetting_Text09.Text      // tabValve
					public const string Text09 = "品番切り替え(弁類)";
					// mc.CommandsFacilityExchangeNameSetting_Text10.Text      // tabSayaPipe
					public const string Text10 = "品番切り替え(さや管)";
					// mc.CommandsFacilityExchangeNameSetting_Text11.Text      // tabSayaPipeParts
					public const string Text11 = "品番切り替え(さや管部材)";
					// mc.CommandsFacilityExchangeNameSetting_Text12.Text      // tabFireDamperMaterials
					public const string Text12 = "品番切り替え(防火区画処理キット)";
					// mc.CommandsFacilityExchangeNameSetting_Text13.Text      // tabUBThroughKit
					public const string Text13 = "品番切り替え(UB貫通キット)";

					// mc.CommandsFacilityExchangeNameSetting_Text14.Text      // tabUBThroughKit
					public const string Text14 = "備考";

					// ダイアログのファイルフィルター文字列定義
					// mc.CommandsFacilityExchangeNameSettingExpot_Text015.Text      // CommandsFacilityExchangeNameSettingExpot::InfomationFileDlgFilter
					// mc.CommandsFacilityExchangeNameSetting_Text15.Text      // ImportCSV()
					// mc.CommandsFacilityExchangeNameSetting_Text15.Text      // ExportCSV()
					public const string Text15 = "品番切り替えファイル (*.ExchangeNameSettings)|*.ExchangeNameSettings";

					// 品番切り替えファイルタイトル定義
					// mc.CommandsFacilityExchangeNameSettingExpot_Text016.Text      // CommandsFacilityExchangeNameSettingExpot::ImportNameSetting()
					// mc.CommandsFacilityExchangeNameSettingExpot_Text016.Text      // CommandsFacilityExchangeNameSettingExpot::ExportNameSetting()
					public const string Text16 = "Rebro品番切り替えファイル";

					// 品番セットの「新規作成」
					public const string Text17 = "品番セットの追加";
					// 品番セットの「複写して作成」
					public const string Text18 = "品番セットの複写";
					// 品番セットの「名前の変更」
					public const string Text19 = "品番セット名の変更";
					// mc.CommandsFacilityExchangeNameSettingText_Text020.Text      // Context::InitializeComboBox()
					public const string Text20 = "セット名";

					/// <summary>
					/// Title for deleting a part-number set; Message05 holds the matching request
					/// to confirm deleting the current set.
					/// </summary>
					public const string Text21 = "品番セットの削除";

					/// <summary>
					/// Text22 and Text23 are opposite actions: read the settings from the drawing
					/// defaults (「図面の初期値」), or save them there. Message03 and Message04 hold the
					/// matching notices.
					/// </summary>
					public const string Text22 = "「図面の初期値」から読み込む";

					/// <summary>
					/// Same wording as SayaPipeSetting.Text04, but a separate constant, so editing
					/// one leaves the other unchanged.
					/// </summary>
					public const string Text23 = "「図面の初期値」に保存する";

					/// <summary>
					/// Title for renaming a setting, as distinct from Text19, which renames a
					/// part-number set.
					/// </summary>
					public const string Text24 = "設定名の変更";

					/// <summary>
					/// Title for deleting a setting; Message01 holds the request to confirm
					/// deleting the current setting.
					/// </summary>
					public const string Text25 = "設定の削除";

					/// <summary>
					/// Same text as DialogText01; each constant is independent, so a wording change
					/// must be made in both if they are to stay equal.
					/// </summary>
					public const string Text26 = "品番切り替え";

					// 文字列の定義
					// mc.CommandsFacilityExchangeNameSetting_Message01.Text      // OnClickDelete()
					public const string Message01 = "現在の設定を削除します。よろしいですか";
					// mc.CommandsFacilityExchangeNameSetting_Message02.Text      // OnClickImportCSV()
					public const string Message02 = "新たに設定を読み込みます。現在の品番切り替えの設定は全て失われます。よろしいですか。";
					// mc.CommandsFacilityExchangeNameSetting_Message03.Text      // OnClickImportConfigure()
					public const string Message03 = "品番切り替えの設定を「図面の初期値」から読み込みます。";
					// mc.CommandsFacilityExchangeNameSetting_Message04.Text      // OnClickExportConfigure()
					public const string Message04 = "品番切り替えの設定を「図面の初期値」に保存します。";

					/// <summary>
					/// Request to confirm deleting the current part-number set; like Message01 it
					/// ends without a question mark.
					/// </summary>
					public const string Message05 = "現在の品番セットを削除します。よろしいですか";

					/// <summary>
					/// Error01 and Error02 concern CSV import and export, while Error03 to Error05
					/// concern the settings files that match Text15.
					/// </summary>
					public const string Error01 = "CSVファイルを読み込むことができませんでした。"; // ImportCSV()
					public const string Error02 = "CSVの保存に失敗しました。";                     // ExchangeNameSettings::ExportCSV()
					public const string Error03 = "ファイルの読み込みでエラーが発生しました。";    // CommandsFacilityExchangeNameSettingExpot::ImportNameSetting()
					public const string Error04 = "ファイルの保存でエラーが発生しました。";        // CommandsFacilityExchangeNameSettingExpot::ExportNameSetting()
					/// <summary>
					/// A short generic export-failure text, separate from Error04's save error,
					/// though both belong to the same export step.
					/// </summary>
					public const string Error05 = "出力できませんでした。";                        // CommandsFacilityExchangeNameSettingExpot::ExportNameSetting()
					/// <summary>
					/// Validation text saying that the common name (通称), name (名称) and part number
					/// (品番) cannot be empty strings.
					/// </summary>
					public const string Error06 = "通称、名称、品番は、文字列を空にすることができません。";
				}

				/// <summary>
				/// Text for the sleeve-pipe (さや管) counting dialog, laid out like
				/// ExchangeNameSetting. It holds a description|pattern filter for files with the
				/// .SayaPipeSettings extension, a file title, the two drawing-defaults actions and
				/// their notices, and read and save errors. Message01 warns that importing discards
				/// every current sleeve-pipe setting.
				/// </summary>
				public class SayaPipeSetting
				{
					// ダイアログのタイトル文字列定義
					public const string DialogText01 = "さや管の計上";

					// ダイアログのファイルフィルター文字列定義
					// mc.CommandsFacilitySayaPipeSetting_Text01.Text      // CommandsFacilitySayaPipeSetting::InfomationFileDlgFilter
					public const string Text01 = "さや管ファイル (*.SayaPipeSettings)|*.SayaPipeSettings";
					
					// さや管ファイルタイトル定義
					// mc.CommandsFacilitySayaPipeSetting_Text02.Text      // CommandsFacilitySayaPipeSetting::ImportSayaPipeSetting()
					// mc.CommandsFacilitySayaPipeSetting_Text02.Text      // CommandsFacilitySayaPipeSetting::ExportSayaPipeSetting()
					public const string Text02 = "Rebroさや管ファイル";

					// mc.CommandsFacilitySayaPipeSetting_Text03.Text      // CommandsFacilitySayaPipeSetting::Context::InitializeContent()
					public const string Text03 = "「図面の初期値」から読み込む";

					// mc.CommandsFacilitySayaPipeSetting_Text04.Text      // CommandsFacilitySayaPipeSetting::Context::InitializeContent()
					public const string Text04 = "「図面の初期値」に保存する";


					// 文字列の定義
					// mc.CommandsFacilitySayaPipeSetting_Message01.Text      // CommandsFacilitySayaPipeSetting::OnClickImportSetting()
					public const string Message01 = "新たに設定を読み込みます。現在のさや管の設定は全て失われます。よろしいですか。";
					// mc.CommandsFacilitySayaPipeSetting_Message02.Text      // CommandsFacilitySayaPipeSetting::OnClickImportConfigure()
					public const string Message02 = "さや管の計上の設定を「図面の初期値」から読み込みます。";
					// mc.CommandsFacilitySayaPipeSetting_Message03.Text      // CommandsFacilitySayaPipeSetting::OnClickExportConfigure()
					public const string Message03 = "さや管の計上の設定を「図面の初期値」に保存します。";

					/// <summary>
					/// Error01 to Error03 repeat the wording of ExchangeNameSetting.Error03 to
					/// Error05 as separate constants, so changing one group does not change the
					/// other.
					/// </summary>
					public const string Error01 = "ファイルの読み込みでエラーが発生しました。";    // CommandsFacilitySayaPipeSetting::ImportSayaPipeSetting()
					public const string Error02 = "ファイルの保存でエラーが発生しました。";        // CommandsFacilitySayaPipeSetting::ExportSayaPipeSetting()
					public const string Error03 = "出力できませんでした。";                        // CommandsFacilitySayaPipeSetting::ExportSayaPipeSetting()

				}

				/// <summary>
				/// Text for the packing (パッキン) update command: the panel name, two command labels
				/// and three prompts for choosing what to update.
				/// </summary>
				public class PackingUpdate
				{
					// パネル名
					// mc.CommandsFacilityPackingUpdate_PanelText01.Text
					public const string PanelText01 = "パッキンの設定";

					// コマンド
					// mc.CommandsFacilityPackingUpdate_Text01.Text
					public const string Text01 = "配管加工";

					// コマンド
					// mc.CommandsFacilityPackingUpdate_Text01.Text
					public const string Text02 = "パッキン";


					/// <summary>
					/// Operation01 to Operation03 cover three ways of choosing targets: part of a
					/// piping system, both ends of a range, or individual fittings and pipes.
					/// </summary>
					public const string Operation01 = "パッキンを更新する配管系統の一部を指定します";

					public const string Operation02 = "パッキンを更新する範囲の両側を指定します";

					public const string Operation03 = "パッキンを更新する継手や配管を指定します";

				}

				/// <summary>
				/// The single drawing-method panel title used alongside the packing update.
				/// </summary>
				public class PackingUpdatePanel2
				{
					// パネル名
					// mc.CommandsFacilityPackingUpdatePanel2_PanelText01.Text
					public const string PanelText01 = "作図方法";
				}

				/// <summary>
				/// Text for the pipe cut-length command. The tooltips name six tool modes: split by
				/// standard length, change length, join, manual split, reset and check. Text01 to
				/// Text06 pair real length (実長) with center-to-center length (芯々) for splitting,
				/// specifying and display. The Operation strings hold the prompt for each mode.
				/// </summary>
				public class CutlengthM
				{
					// パネル名
					// mc.CommandsFacilityCutlengthM_PanelText01.Text
					public const string PanelText01 = "作図方法";

					// コマンド
					// mc.CommandsFacilityCutlengthM_ToolTipText01.Text
					public const string ToolTipText01 = "定尺割り";
					// コマンド
					// mc.CommandsFacilityCutlengthM_ToolTipText02.Text
					public const string ToolTipText02 = "長さ変更";
					// コマンド
					// mc.CommandsFacilityCutlengthM_ToolTipText03.Text
					public const string ToolTipText03 = "結合";
					// コマンド
					// mc.CommandsFacilityCutlengthM_ToolTipText04.Text
					public const string ToolTipText04 = "手動割り";
					// コマンド
					// mc.CommandsFacilityCutlengthM_ToolTipText05.Text
					public const string ToolTipText05 = "リセット";
					// コマンド
					// mc.CommandsFacilityCutlengthM_ToolTipText06.Text
					public const string ToolTipText06 = "確認";
					// コマンド
					// mc.CommandsFacilityCutlengthM_Text01.Text
					public const string Text01 = "実長で分割";
					// コマンド
					// mc.CommandsFacilityCutlengthM_Text02.Text
					public const string Text02 = "芯々で分割";
					// コマンド
					// mc.CommandsFacilityCutlengthM_Text03.Text
					public const string Text03 = "実長で指定";
					// コマンド
					// mc.CommandsFacilityCutlengthM_Text04.Text
					public const string Text04 = "芯々で指定";
					// コマンド
					// mc.CommandsFacilityCutlengthM_Text05.Text
					public const string Text05 = "実長を表示";
					// コマンド
					// mc.CommandsFacilityCutlengthM_Text06.Text
					public const string Text06 = "芯々を表示";

					/// <summary>
					/// Operation01 to Operation06 follow the same order as ToolTipText01 to
					/// ToolTipText06, one selection prompt per tool mode.
					/// </summary>
					public const string Operation01 = "定尺の割付けを行う配管を選択します";

					public const string Operation02 = "長さを変更する配管を選択します";

					public const string Operation03 = "定尺で割られた部分を結合する配管を選択します";

					public const string Operation04 = "分割する配管を選択します";

					public const string Operation05 = "定尺割りをなくす配管系統の一部を選択します";

					public const string Operation06 = "長さを確認する配管系統の一部を選択します";

					/// <summary>
					/// Asks the user to type a length, unlike Operation08, which asks for the pipe
					/// whose length changes.
					/// </summary>
					public const string Operation07 = "長さを入力してください";

					public const string Operation08 = "長さを変更する配管を指定します";

				}

				/// <summary>
				/// Drawing-settings panel title for the cut-length command.
				/// </summary>
				public class CutlengthMPanel2
				{
					// パネル名
					// mc.CommandsFacilityCutlengthMPanel2_PanelText01.Text
					public const string PanelText01 = "作図設定";
				}

				/// <summary>
				/// Text for placing items from an equipment library (設備機器ライブラリ). It holds condition
				/// labels, show and hide information labels, a message for when the DXF file is
				/// absent, the library name, a button hint and the placement prompt.
				/// </summary>
				public class StemCreate
				{
					// コマンド
					// mc.CommandsFacilityStemCreate_Text01.Text
					public const string Text01 = "条件なし";

					// コマンド
					// mc.CommandsFacilityStemCreate_Text02.Text
					public const string Text02 = "情報非表示";

					// コマンド
					// mc.CommandsFacilityStemCreate_Text03.Text
					public const string Text03 = "情報表示";

                    // コマンド
                    // mc.CommandsFacilityStemCreate_Text04.Text
                    public const string Text04 = "DXFファイルが存在しないため、作図できません";

                    // コマンド
                    // mc.CommandsFacilityStemCreate_Text05.Text
                    public const string Text05 = "設備機器ライブラリ";

                    // コマンド
                    // mc.CommandsFacilityStemCreate_Text06.Text
                    public const string Text06 = "このボタンを押して選択します";

					/// <summary>
					/// Placement prompt; it ends with a full stop, unlike most prompts under
					/// Facility.
					/// </summary>
					public const string Operation01 = "配置する位置を指定します。";

                }

				/// <summary>
				/// Drop-down text for a power-supply condition: 50 Hz, 60 Hz, or no condition.
				/// Text03 has the same value as StemCreate.Text01.
				/// </summary>
				public class DropDownStemSetting
				{
					// ドロップダウンメニュー文字列定義
					// mc.CommandsFacilitySayaPipeSetting_DropDownText01.Text
					public const string Text01 = "50ヘルツ電源";

					// mc.CommandsFacilitySayaPipeSetting_DropDownText02.Text
					public const string Text02 = "60ヘルツ電源";
					// mc.CommandsFacilitySayaPipeSetting_DropDownText04.Text
					public const string Text03 = "条件なし";

				}

				/// <summary>
				/// Text01 reads "not created" and Message01 reads "command in preparation".
				/// Message01 ends in two spaces that are part of the value, so any text appended
				/// after it follows those spaces.
				/// </summary>
				public class DummyCreate
				{
					// コマンド
					// mc.CommandsFacilityDummyCreate_Text01.Text
					public const string Text01 = "未作成";

					// コマンド
					// mc.CommandsFacilityDummyCreate_Message01.Text
					public const string Message01 = "コマンド作成中  ";
				}

				/// <summary>
				/// The only entry: an error saying there is no purpose (用途) to read in.
				/// </summary>
				public class PurposeConfigureImport
				{
					// コマンド
					// mc.CommandsFacilityPurposeConfigureImport_Text01.Text
					public const string Error01 = "読み込む用途がありません。";
				}

				/// <summary>
				/// Text for connecting fixtures to pipes or ducts with branch routes. It holds the
				/// joining-method panel, the direction tooltip, joining modes (direct, direct with
				/// hopper, insertion, size), prompts, flexible-hose (フレキ) warnings and an error,
				/// and two format strings.
				/// </summary>
				public class BranchCreate
				{
					// パネル名
					// mc.CommandsFacilityBranchCreate_PanelText01.Text
					public const string PanelText01 = "結合方法";

					// コマンド
					// mc.CommandsFacilityBranchCreate_ToolTipText01.Text
					public const string ToolTipText01 = "取り出し方向を変更します";

					/// <summary>
					/// Distance label expressed in paper size (用紙サイズ).
					/// </summary>
					public const string Text01 = "距離(用紙サイズ)";

					// コマンド
					// mc.CommandsFacilityBranchCreate_Text01.Text
					public const string Text02 = "直付け";

					// コマンド
					// mc.CommandsFacilityBranchCreate_Text01.Text
					public const string Text03 = "直付け(ホッパー)";

					// コマンド
					// mc.CommandsFacilityBranchCreate_Text02.Text
					public const string Text04 = "割込み";

					// コマンド
					// mc.CommandsFacilityBranchCreate_Text03.Text
					public const string Text05 = "サイズ";

					/// <summary>
					/// Operation01 asks for the pipe or duct, and Operation02 asks for the box or
					/// chamber to connect. Both use the half-width "､" as a comma.
					/// </summary>
					public const string Operation01 = "器具を接続する配管､ダクトを選択します";

					public const string Operation02 = "接続するボックス・チャンバーを選択します";

					/// <summary>
					/// Error01, Warning01 and Warning02 report three flexible-hose outcomes. In the
					/// first, the hose end could not be placed on the horizontal pipe, so it was
					/// drawn shorter. In the second, the route fit within the hose length, so only
					/// hose was used. In the third, the hose was too short, so the route came out
					/// longer than specified. BranchPointCreate repeats all three texts as its own
					/// constants.
					/// </summary>
					public const string Error01 = "フレキの端部を横管上に作成できませんでした。指定されたフレキの長さより短く作図しました。";

					public const string Warning01 = "フレキの長さ範囲内でルートが作図できるため、フレキのみで作図したルートがあります。";

					public const string Warning02 = "フレキの長さが短すぎるため、指定されたフレキ長さより長くなったルートがあります。";

					/// <summary>
					/// Takes one argument; with 給水 it reads 給水に接続する器具を選択します… The rest tells the
					/// user to accept the previewed route with the right-click Confirm (Enter)
					/// item.
					/// </summary>
					public const string Format01 = "{0}に接続する器具を選択します。選択するとルートが仮表示されますので､よろしければ右クリックの｢確定（Enter）｣を選択します";

					/// <summary>
					/// Takes one argument naming a purpose; with 排水 it reads
					/// 範囲内に排水用途の接続口が見つかりませんでした, meaning no connection port for that purpose was
					/// found within range.
					/// </summary>
					public const string Format02 = "範囲内に{0}用途の接続口が見つかりませんでした。";
				}

				/// <summary>
				/// Size-panel text for the branch command: a material-settings tooltip, the spiral
				/// duct label, draw, size-and-name entry, route preview, a question offering to add
				/// a purpose when none is set, and a tooltip for adding or changing materials.
				/// </summary>
				public class BranchCreateSize
				{
					// パネル名
					// mc.CommandsFacilityBranchCreateSize_PanelText01.Text
					public const string PanelText01 = "サイズ";

					// コマンド
					// mc.CommandsFacilityBranchCreateSize_ToolTipText01.Text
					public const string ToolTipText01 = "材料の設定";

					// mc.CommandsFacilityBranchCreateSize_Text01.Text
					public const string Text01 = "スパイラルダクト";

					// コマンド
					// mc.CommandsFacilityBranchCreateSize_Text02.Text
					public const string Text02 = "作図";

					// コマンド
					// mc.CommandsFacilityBranchCreateSize_Text03.Text
					public const string Text03 = "サイズ・名称記入";

					// コマンド
					// mc.CommandsFacilityBranchCreateSize_Text04.Text
					public const string Text04 = "ルート作図の仮表示";

					/// <summary>
					/// Worded as a question (追加しますか) asking whether to add a purpose when none is
					/// set, so it expects a yes or no answer.
					/// </summary>
					public const string Message01 = "用途が設定されていません。用途を追加しますか";

					/// <summary>
					/// Longer tooltip wording for the same material-settings subject as
					/// ToolTipText01, ending with a full stop.
					/// </summary>
					public const string ToolTipMessage01 = "材料の追加、変更を行います。";
				}

				/// <summary>
				/// Height panel title for the branch-point command.
				/// </summary>
				public class BranchPointCreateHeight
				{
					// パネル名
					// mc.CommandsFacilityBranchPointCreateHeight_PanelText01.Text
					public const string PanelText01 = "高さ";
				}

				/// <summary>
				/// Flow-direction (流れ) settings text: the panel title and four prompts for showing
				/// flow, hiding flow, choosing the main-pipe-side end and reversing flow over a
				/// section.
				/// </summary>
				public class UnifyRoute
				{
					// パネル名
					// mc.CommandsFacilityUnifyRoute_DialogText00.Text
					public const string PanelText01 = "流れの設定";

					/// <summary>
					/// Operation01 and Operation02 differ only in show versus hide.
					/// </summary>
					public const string Operation01 = "流れ方向を表示する配管・ダクトを指定してください";

					public const string Operation02 = "流れ方向を非表示する配管・ダクトを指定してください";

					public const string Operation03 = "主管側の末端を指定してください";

					public const string Operation04 = "流れを逆転する区間のルートを指定してください";
					
				}

				/// <summary>
				/// Title of the check (確認) panel for the flow-direction display.
				/// </summary>
				public class UnifyRouteDisp
				{
					// パネル名
					// mc.CommandsFacilityUnifyRouteDisp_PanelText01.Text
					public const string PanelText01 = "確認";

				}

				/// <summary>
				/// Text for changing how duct flanges are drawn: the panel name and the
				/// element-selection prompt.
				/// </summary>
				public class FlangeDispType
				{
					// パネル名
					// mc.CommandsFacilityFlangeDispType_PanelText01.Text
					public const string PanelText01 = "フランジ表現";

					public const string Operation01 = "ダクトのフランジ表現を変更する要素を選択します";
				}

				/// <summary>
				/// Holds the same panel title as FlangeDispType.PanelText01 as its own constant.
				/// </summary>
				public class FlangeDispTypeContext
				{
					// パネル名
					// mc.CommandsFacilityFlangeDispType_PanelText01.Text
					public const string PanelText01 = "フランジ表現";
				}

				/// <summary>
				/// SizingPanel2 and SizingPanel3 hold identical values, but as separate types their
				/// text diverges if only one is edited.
				/// </summary>
				public class SizingPanel2
				{
					// パネル名
					// mc.CommandsFacilitySizingPanel2_PanelText01.Text
					public const string PanelText01 = "設定";

					// コマンド
					// mc.CommandsFacilitySizingPanel2_Text01.Text
					public const string Text01 = "配管・ダクト・電気共通";

					// コマンド
					// mc.CommandsFacilitySizingPanel2_Text02.Text
					public const string Text02 = "サイジング";
				}

				/// <summary>
				/// Repeats SizingPanel2's three strings: the settings panel, the shared pipe, duct
				/// and electrical label, and sizing.
				/// </summary>
				public class SizingPanel3
				{
					// パネル名
					// mc.CommandsFacilitySizingPanel3_PanelText01.Text
					public const string PanelText01 = "設定";

					// コマンド
					// mc.CommandsFacilitySizingPanel3_Text01.Text
					public const string Text01 = "配管・ダクト・電気共通";

					// コマンド
					// mc.CommandsFacilitySizingPanel3_Text02.Text
					public const string Text02 = "サイジング";
				}

				/// <summary>
				/// Label for air volume (風量).
				/// </summary>
				public class SetFlowVolumeContext
				{
					// コマンド
					// mc.CommandsFacilitySetFlowVolume_Text01.Text
					public const string Text01 = "風量";
				}

				/// <summary>
				/// Text for re-splitting duct standard lengths: a tooltip and a prompt, both asking
				/// for the reference, which Operation01 says is given with an arrow.
				/// </summary>
				public class CutlengthDuct
				{
					public const string ToolTipText01 = "割り直す基準を指定してください";

					public const string Operation01 = "定尺を割り直す基準を、矢印で指定します。";
				}

				/// <summary>
				/// Prompt for choosing the burring (バーリング) whose height is reset.
				/// </summary>
				public class BurringHeightReset
				{
					public const string Operation01 = "高さをリセットするバーリングを選択します";
				}

				/// <summary>
				/// Text for adding a branch to an existing pipe or duct. It holds a size label, the
				/// direction tooltip, prompts, the flexible-hose messages worded as in
				/// BranchCreate, and a format string for the branch tip.
				/// </summary>
				public class BranchPointCreate
				{
					public const string Text01 = "サイズ";

					public const string ToolTipText01 = "取り出し方向を変更します";

					public const string Operation01 = "枝を追加する配管､ダクトを選択します";

					/// <summary>
					/// Operation02 tells the user that the branch will be drawn from the chosen
					/// coordinate.
					/// </summary>
					public const string Operation02 = "座標を指定します。この位置から枝が作図されます";

					public const string Warning01 = "フレキの長さ範囲内でルートが作図できるため、フレキのみで作図したルートがあります。";

					public const string Warning02 = "フレキの長さが短すぎるため、指定されたフレキ長さより長くなったルートがあります。";

					public const string Error01 = "フレキの端部を横管上に作成できませんでした。指定されたフレキの長さより短く作図しました。";

					/// <summary>
					/// Takes one argument naming the target; with 冷水管 it reads
					/// 冷水管に追加する枝の先端の位置を指定します.
					/// </summary>
					public const string OperationFormat01 = "{0}に追加する枝の先端の位置を指定します";
				}

				/// <summary>
				/// Prompt for choosing the size-annotation text (サイズ記入文字) whose position is reset.
				/// </summary>
				public class RouteInfomationTextReset
				{
					// mc.CommandsFacilityRouteInfomationTextReset_Operation01.Text
					public const string Operation01 = "位置をリセットするサイズ記入文字を指定します";
				}

				/// <summary>
				/// Prompts for aligning size-annotation texts. Operation02 points to the ribbon's
				/// move amount X, Y, Z fields for offsets typed as numbers.
				/// </summary>
				public class RouteInfomationJustify
				{
					// mc.CommandsFacilityRouteInfomationJustify_Operation01.Text
					public const string Operation01 = "位置を揃えるサイズ記入文字を指定します";

					// mc.CommandsFacilityRouteInfomationJustify_Operation02.Text
					public const string Operation02 = "揃える位置を指定します。移動量を数値で指定する場合はリボンの[移動量Ｘ､Ｙ､Ｚ]を入力します";
				}

				/// <summary>
				/// Prompt for merging size-annotation texts; RouteInfomationBreak holds the reverse
				/// prompt.
				/// </summary>
				public class RouteInfomationCoalescence
				{
					// mc.CommandsFacilityRouteInfomationCoalescence_Operation01.Text
					public const string Operation01 = "合体するサイズ記入文字を指定します。";
				}

				/// <summary>
				/// Prompt for breaking a merged size-annotation text apart.
				/// </summary>
				public class RouteInfomationBreak
				{
					// mc.CommandsFacilityRouteInfomationBreak_Operation01.Text
					public const string Operation01 = "分解するサイズ記入文字を指定します。";
				}

				/// <summary>
				/// Prompt asking for the element whose name is picked up.
				/// </summary>
				public class CalcSpuit
				{
					// mc.CommandsFacilityCalcSpuit_Operation01.Text
					public const string Operation01 = "名称を取得する要素を指定します。";
				}

				/// <summary>
				/// Prompt for the rotation angle.
				/// </summary>
				public class AxisRotate
				{
					// mc.CommandsFacilityAxisRotate_Operation01.Text
					public const string Operation01 = "回転角度を指定します";
				}

				/// <summary>
				/// Prompt asking for the move amount.
				/// </summary>
				public class HideAreaMove
				{
					// mc.CommandsFacilityHideAreaMove_Operation01.Text
					public const string Operation01 = "移動量を指定します";
				}

				/// <summary>
				/// Prompt for the new position; same wording as
				/// RouteInfomationModifyPoint.Operation01, but with a full stop.
				/// </summary>
				public class TrimTapping
				{
					// mc.CommandsFacilityRouteInfomationManagement_Operation01.Text
					public const string Operation01 = "変更先の位置を指定します。";
				}

				/// <summary>
				/// Prompt for where to move to.
				/// </summary>
				public class RouteInfomationMove
				{
					// mc.CommandsFacilityRouteInfomationMove_Operation01.Text
					public const string Operation01 = "移動先を指定します";
				}

				/// <summary>
				/// Leader-line (引出し線) panel title and a prompt for the new position.
				/// </summary>
				public class RouteInfomationModifyPoint
				{
					// mc.CommandsFacilityRouteInfomationModifyPoint_PanelText01.Text
					public const string PanelText01 = "引出し線";

					// mc.CommandsFacilityRouteInfomationModifyPoint_Operation01.Text
					public const string Operation01 = "変更先の位置を指定します";
				}

				/// <summary>
				/// Only the prompt, with the same text as RouteInfomationModifyPoint.Operation01.
				/// </summary>
				public class RouteInfomationLeadLineOffsetMove
				{
					// mc.CommandsFacilityRouteInfomationModifyPoint_PanelText01.Text
					public const string Operation01 = "変更先の位置を指定します";
				}

				/// <summary>
				/// Text for connecting single-line symbols (単線記号) to pipes or ducts. It holds the
				/// joining-method panel, tooltips for connection angle and position, prompts, and
				/// an error for when a symbol cannot join the main route.
				/// </summary>
				public class BranchDesignSymbolCreate
				{
					// パネル名
					// mc.CommandsFacilityBranchCreate_PanelText01.Text
					public const string PanelText01 = "結合方法";

					// コマンド
					// mc.CommandsFacilityBranchDesignSymbolCreate_ToolTipText01.Text
					public const string ToolTipText01 = "接続角度を変更します。";

					// コマンド
					// mc.CommandsFacilityBranchDesignSymbolCreate_ToolTipText02.Text
					public const string ToolTipText02 = "接続位置に指定します。";

					public const string Operation01 = "単線記号を接続する配管､ダクトを選択します";

					/// <summary>
					/// Like BranchCreate.Format01, it tells the user to accept a previewed route
					/// with right-click Confirm (Enter), but it takes no argument.
					/// </summary>
					public const string Operation02 = "接続する単線記号を選択します。選択するとルートが仮表示されますので､よろしければ右クリックの｢確定（Enter）｣を選択します";

					/// <summary>
					/// Prompt for the route angle.
					/// </summary>
					public const string Operation03 = "ルートの角度を指定します";

					/// <summary>
					/// Reports that at least one single-line symbol could not be joined to the main
					/// route.
					/// </summary>
					public const string Error01 = "メインルートに接続できない単線記号がありました。";
				}

				/// <summary>
				/// Vertical-pipe (竪管) panel title for the single-line-symbol command.
				/// </summary>
				public class BranchDesignSymbolCreateHeight
				{
					// パネル名
					// mc.CommandsFacilityBranchDesignSymbolCreateHeight_PanelText01.Text
					public const string PanelText01 = "竪管";
				}


				/// <summary>
				/// Text for changing pipe materials: the drawing-method panel, tooltips for gas,
				/// liquid and high/low-pressure gas lines, size and insulation-thickness labels, a
				/// nominal-diameter tooltip and the selection prompt. ToolTipText01 to
				/// ToolTipText05 start with a space that is part of the value. ToolTipText01 and
				/// ToolTipText03 hold the same text.
				/// </summary>
				public class PartsSubsetChange
				{
					// パネル名
					// mc.CommandsFacilityPartsSubsetChange_PanelText01.Text
					public const string PanelText01 = "作図方法";

					// mc.CommandsFacilityPartsSubsetChange_ToolTipText01.Text
					public const string ToolTipText01 = " ガス";

					// mc.CommandsFacilityPartsSubsetChange_ToolTipText02.Text
					public const string ToolTipText02 = " 液";

					// mc.CommandsFacilityPartsSubsetChange_ToolTipText03.Text
					public const string ToolTipText03 = " ガス";

					// mc.CommandsFacilityPartsSubsetChange_ToolTipText04.Text
					public const string ToolTipText04 = " 高低圧ガス";

					// mc.CommandsFacilityPartsSubsetChange_Text01.Text
					public const string Text01 = "サイズ";

					// mc.CommandsFacilityPartsSubsetChange_Text02.Text
					public const string Text02 = "保温厚";

					// mc.CommandsFacilityPartsSubsetChange_Text03.Text
					public const string ToolTipText05 = " 呼径";

					// mc.CommandsFacilityPartsSubsetChange_Text04.Text
					public const string ToolTipText06 = "保温厚";

					/// <summary>
					/// Prompt for the pipe whose material is changed.
					/// </summary>
					public const string Operation01 = "材料を変更する配管を指定します。";

				}

				/// <summary>
				/// Context-panel labels for size and insulation thickness, with their tooltips.
				/// Unlike PartsSubsetChange.ToolTipText05, the nominal-diameter tooltip here has no
				/// leading space.
				/// </summary>
				public class PartsSubsetChangeContext
				{
					// mc.CommandsFacilityPartsSubsetChangeContext_Text01.Text
					public const string Text01 = "サイズ";

					// mc.CommandsFacilityPartsSubsetChangeContext_Text02.Text
					public const string Text02 = "保温厚";

					// mc.CommandsFacilityPartsSubsetChangeContext_ToolTipText01.Text
					public const string ToolTipText01 = "呼径";

					// mc.CommandsFacilityPartsSubsetChangeContext_ToolTipText02.Text
					public const string ToolTipText02 = "保温厚";

				}

				/// <summary>
				/// Text for editing equipment numbers (機器番号). Operation01 says symbol and number
				/// are separated by a half-width hyphen, as in AC-1. Error01 reports that the
				/// history has no free slot.
				/// </summary>
				public class MachineNumberLinkedEdit
				{
					// mc.CommandsFacilityMachineNumberLinked_PanelText01.Text
					public const string PanelText01 = "内容";

					// mc.CommandsFacilityMachineNumberLinked_Operation01.Text
					public const string Operation01 = "機器番号を変更します。記号と番号の間は半角ハイフンで区切ります。";

					// mc.CommandsFacilityMachineNumberLinked_Loading_Error.Text
					// mc.CommandsFacilityMachineNumberLinked_Setting01.Text
					public const string Error01 = "履歴に空きがありません。これ以上履歴に追加できません。";
				}

				/// <summary>
				/// Pipe-material names: refrigerant copper, rigid PVC, cast iron, cross-linked
				/// polyethylene, polybutene, polyethylene and lead pipe. The first six match
				/// OptionDB in the same order, but each class keeps its own constants.
				/// </summary>
				public class OptionBurringDB
				{
					// mc.CommandsFacilityOptionBurringDB_Text01.Text
					public const string Text01 = "冷媒用銅管";

					// mc.CommandsFacilityOptionBurringDB_Text02.Text
					public const string Text02 = "硬質塩化ビニル管";

					// mc.CommandsFacilityOptionBurringDB_Text03.Text
					public const string Text03 = "鋳鉄管";

					// mc.CommandsFacilityOptionBurringDB_Text04.Text
					public const string Text04 = "架橋ポリエチレン管";

					// mc.CommandsFacilityOptionBurringDB_Text05.Text
					public const string Text05 = "ポリブテン管";

					// mc.CommandsFacilityOptionBurringDB_Text06.Text
					public const string Text06 = "ポリエチレン管";

					// mc.CommandsFacilityOptionBurringDB_Text07.Text
					public const string Text07 = "鉛管";
				}

				/// <summary>
				/// The same six material names as OptionBurringDB.Text01 to Text06, without lead
				/// pipe.
				/// </summary>
				public class OptionDB
				{
					// mc.CommandsFacilityOptionDB_Text01.Text
					public const string Text01 = "冷媒用銅管";

					// mc.CommandsFacilityOptionDB_Text02.Text
					public const string Text02 = "硬質塩化ビニル管";

					// mc.CommandsFacilityOptionDB_Text03.Text
					public const string Text03 = "鋳鉄管";

					// mc.CommandsFacilityOptionDB_Text04.Text
					public const string Text04 = "架橋ポリエチレン管";

					// mc.CommandsFacilityOptionDB_Text05.Text
					public const string Text05 = "ポリブテン管";

					// mc.CommandsFacilityOptionDB_Text06.Text
					public const string Text06 = "ポリエチレン管";
				}

				/// <summary>
				/// Holds only the refrigerant copper pipe name.
				/// </summary>
				public class OptionWeldDB
				{
					// mc.CommandsFacilityOptionWeldDB_Text01.Text
					public const string Text01 = "冷媒用銅管";
				}


				/// <summary>
				/// A size label and the label for a circular refrigerant-size symbol.
				/// </summary>
				public class StandPipeMarkCreate
				{
					// コマンド
					// mc.CommandsFacilityStandPipeMarkCreate_Text01.Text
					public const string Text01 = "サイズ";

					// コマンド
					// mc.CommandsFacilityStandPipeMarkCreate_Text02.Text
					public const string Text02 = "冷媒サイズ記号(円)";
				}

				/// <summary>
				/// Two messages, for when the manufacturer model number or the model name is not
				/// set.
				/// </summary>
				public class StemIndex
				{
					// コマンド
					// mc.CommandsFacilityStemIndex.Message01.Text
					public const string Message01 = "メーカー型番が設定されていません";

					// コマンド
					// mc.CommandsFacilityStemIndex.Message02.Text
					public const string Message02 = "型式名称が設定されていません";
				}


				/// <summary>
				/// Text for bulk slope (勾配) assignment. It holds panel and action titles with the
				/// same text, range labels meaning "or less" and "greater than that", a
				/// duplicate-size message, and a message rejecting values of 1 or more. With 50,
				/// Format01 gives 50以下, meaning 50 or less; Text01 is that same suffix on its own.
				/// </summary>
				public class TiltEdit
				{
					// コマンド
					// mc.CommandsFacilityTiltEdit_PanelText01.Text
					public const string PanelText01 = "勾配の一括付加";

					// mc.CommandsFacilityTiltEdit_Text01.Text
					public const string Text01 = "以下";

					// mc.CommandsFacilityTiltEdit_Text02.Text
					public const string Text02 = "それより大きい";

					// mc.CommandsFacilityTiltEdit_Text03.Text
					public const string Text03 = "勾配の一括付加";

					// mc.CommandsFacilityTiltEdit_Message01.Text
					public const string Message01 = "そのサイズはすでに定義されています。";

					// mc.CommandsFacilityTiltEdit_Message02.Text
					public const string Message02 = "１以上の数値は設定できません。";

					// mc.CommandsFacilityTiltEdit_Format01.Text
					public const string Format01 = "{0}以下";
				}

				/// <summary>
				/// Prompts for creating section text (区間文字): first pick the view, then pick a
				/// reference text for format, leader and decoration, or a reference text in
				/// general. Message01 and Message02 repeat TextCreate.Message03 and Message04.
				/// </summary>
				public class CalcTextCreate
				{
					// コマンド
					// mc.CommandsFacilityCalcTextCreate_Operation01.Text
					public const string Operation01 = "区間文字を作図するビューを指定します";

					// コマンド
					// mc.CommandsFacilityCalcTextCreate_Message01.Text
					public const string Message01 = "書式、引出し線、装飾を参照する文字を選択します";

					// コマンド
					// mc.CommandsFacilityCalcTextCreate_Message02.Text
					public const string Message02 = "参照する文字を選択します";
				}

				/// <summary>
				/// Eyedropper tooltip with the same value as TextCreate.Text16.
				/// </summary>
				public class CalcTextCreateContext
				{
					// スポイトのツールチップ
					// mc.CommandsFacilityCalcTextCreate_Message01.Text
					public const string Text01 = "スポイト(項目指定)";
				}

				/// <summary>
				/// Diagnostic messages for a drawing consistency check, framed by start and end
				/// messages. ErrorFormat01 to ErrorFormat04 need 2, 3, 2 and 4 arguments,
				/// ErrorFormat05 and ErrorFormat07 need one, ErrorFormat06 needs three, and
				/// ErrorFormat08 to ErrorFormat11 need two each. string.Format throws
				/// FormatException when fewer are passed. With 12, ErrorFormat05 reads
				/// 空のコンテナ（12）があります。 The names quoted inside, such as ContainerID and node-&gt;ID,
				/// are literal message text.
				/// </summary>
				public class CheckErrorEntity
				{
					// mc.CommandsFacilityCheckErrorEntity_Message01.Text
					public const string Message01 = "図面のチェック開始";

					// mc.CommandsFacilityCheckErrorEntity_Message02.Text
					public const string Message02 = "図面のチェック終了";

					// mc.CommandsFacilityCheckErrorEntity_ErrorFormat01.Text
					public const string ErrorFormat01 = "コンテナ（{0}）のノードにFacilityEntity以外が設定されています。(node->ID={1})";

					// mc.CommandsFacilityCheckErrorEntity_ErrorFormat02.Text
					public const string ErrorFormat02 = "コンテナ（{0}）のノードでコンテナと要素のIDが一致していないものがあります。(node->ID= {1} 、FacilityEntity::ContainerID= {2})";

					// mc.CommandsFacilityCheckErrorEntity_ErrorFormat03.Text
					public const string ErrorFormat03 = "コンテナ（ {0} ）のノードでMovementがnullptrになっています。(node->ID= {1})";

					// mc.CommandsFacilityCheckErrorEntity_ErrorFormat04.Text
					public const string ErrorFormat04 = "コンテナ（{0}）のノードで要素とルートかどうかの判定が食い違うものがあります。(node->ID={1}、FacilityEntity::ContainerID={2}、node->Movement->IsRoute()={3})";

					// mc.CommandsFacilityCheckErrorEntity_ErrorFormat05.Text
					public const string ErrorFormat05 = "空のコンテナ（{0}）があります。";

					// mc.CommandsFacilityCheckErrorEntity_ErrorFormat05.Text
					public const string ErrorFormat06 = "単線（{0}）にFacilityEntity以外が設定されています。(OnLineIDs[{1}]={2})";

					// mc.CommandsFacilityCheckErrorEntity_ErrorFormat05.Text
					public const string ErrorFormat07 = "空の単線（{0}）があります。";

					// mc.CommandsFacilityCheckErrorEntity_ErrorFormat05.Text
					public const string ErrorFormat08 = "FacilityEntity({0})のContainerID({1})でコンテナを取得できませんでした。";

					// mc.CommandsFacilityCheckErrorEntity_ErrorFormat05.Text
					public const string ErrorFormat09 = "FacilityEntity({0})のコンテナ({1})に対応するノードがありませんでした。";

					// mc.CommandsFacilityCheckErrorEntity_ErrorFormat05.Text
					public const string ErrorFormat10 = "FacilityEntity({0})の単線({1})が取得できませんでした。";

					// mc.CommandsFacilityCheckErrorEntity_ErrorFormat05.Text
					public const string ErrorFormat11 = "FacilityEntity({0})の単線({1})に自分のIDが含まれていません。";
				}

				/// <summary>
				/// The only error text: the phrase "invalid container" (不正なコンテナ).
				/// </summary>
				public class DeleteErrorContainer
				{
					// mc.CommandsFacilityCheckErrorEntity_ErrorFormat05.Text
					public const string Error01 = "不正なコンテナ";
				}


				/// <summary>
				/// Drawing-method panel title and a mode name meaning air outlet (吹出口).
				/// </summary>
				public class SingleDouble
				{
					// mc.CommandsFacilitySingleDouble_PanelText01.Text
					public const string PanelText01 = "作図方法";

					// mc.CommandsFacilitySingleDouble_Text01.Text        // モード名
					public const string Text01 = "吹出口";

				}

				/// <summary>
				/// Symbol-setting titles. Format01 with 用途 yields 用途記号の設定, equal to Text01, and
				/// with ダクト yields ダクト記号の設定, equal to Text02.
				/// </summary>
				public class PurposeSymbol
				{
					// mc.CommandsFacilityPurposeSymbol_Text01.Text
					public const string Text01 = "用途記号の設定";
					// mc.CommandsFacilityPurposeSymbol_Text02.Text
					public const string Text02 = "ダクト記号の設定";
					// mc.CommandsFacilityPurposeSymbol_Format01.Text
					public const string Format01 = "{0}記号の設定";
				}

				/// <summary>
				/// Text meaning "not set" (未設定).
				/// </summary>
				public class RouteInfomationTextCreateContent
				{
					// mc.CommandsFacilityRouteInfomationTextCreate_Text01.Text
					public const string Text01 = "未設定";
				}

				/// <summary>
				/// Prompt for the vertical pipe that receives a section mark.
				/// </summary>
				public class SectionMarkCreate
				{
					// mc.CommandsFacilitySectionMarkCreate_Operation01.Text
					public const string Operation01 = "断面記号を追加する竪管を指定します";
				}

				public class SectionMarkDelete
				{
					/// <summary>
					/// Same shape as SectionMarkCreate.Operation01, but for removing the mark.
					/// </summary>
					public const string Operation01 = "断面記号を削除する竪管を指定します";
				}

				/// <summary>
				/// Panel title meaning "processing target".
				/// </summary>
				public class DeleteTilt
				{
					// mc.CommandsFacilityDeleteTilt_PanelText01.Text
					public const string PanelText01 = "処理対象";
				}

				/// <summary>
				/// Bus duct (バスダクト) panel title.
				/// </summary>
				public class OptionDrawingEl
				{
					// mc.CommandsFacilityOptionDrawingEl_PanelText01.Text
					public const string PanelText01 = "バスダクト";
				}

				/// <summary>
				/// Panel title 加工DB.
				/// </summary>
				public class OptionFablicateDB
				{
					// mc.CommandsFacilityOptionFablicateDB_PanelText01.Text
					public const string PanelText01 = "加工DB";
				}

				/// <summary>
				/// Editing-method panel title.
				/// </summary>
				public class PartsSingleLine
				{
					// mc.CommandsFacilityPartsSingleLine_PanelText01.Text
					public const string PanelText01 = "編集方法";
				}

				/// <summary>
				/// Representation (表現) panel title.
				/// </summary>
				public class SingleDoubleChange
				{
					// mc.CommandsFacilitySingleDoubleChange_PanelText01.Text
					public const string PanelText01 = "表現";
				}


				/// <summary>
				/// Order (順序) panel title.
				/// </summary>
				public class StandPipeMarkOrder
				{
					// mc.CommandsFacilityStandPipeMarkOrder_PanelText01.Text
					public const string PanelText01 = "順序";
				}

				/// <summary>
				/// Size-change panel title.
				/// </summary>
				public class OptionUnusedSize
				{
					// mc.CommandsFacilityStandPipeMarkOrder_PanelText01.Text
					public const string PanelText01 = "サイズ変更";
				}

			}

			public partial class General
			{
				/// <summary>
				/// Empty parameterless constructor. The constants below are reached through their
				/// types, not through an instance.
				/// </summary>
				public General()
				{
				}

				/// <summary>
				/// Arc prompts for several arc-drawing methods: start, end and center points, a
				/// second circumference point that becomes the end, a pass-through point, a
				/// circumference point that becomes the start, and the point where the tangents
				/// intersect.
				/// </summary>
				public class ArcCreate
				{
					/// <summary>
					/// Drawing-method panel title, the same text as many PanelText01 and Text01
					/// values under Commands.
					/// </summary>
					public const string Panel_Text = "作図方法";

					public const string Operation01 = "円弧の始点を指定します";

					// mc.CommandsGeneralArcCreate_Operation02
					public const string Operation02 = "円弧の終点を指定します";

					// mc.CommandsGeneralArcCreate_Operation03.
					public const string Operation03 = "円弧の中心点を指定します";

					// mc.CommandsGeneralArcCreate_Operation04
					public const string Operation04 = "円周上の位置をもう一ヶ所､指定します。これは円弧の終点になります";

					// mc.CommandsGeneralArcCreate_Operation05
					public const string Operation05 = "円弧が通過する位置を指定します";

					// mc.CommandsGeneralArcCreate_Operation06.
					public const string Operation06 = "円周上の位置を指定します。これは円弧の始点になります";

					// mc.CommandsGeneralArcCreate_Operation07.
					public const string Operation07 = "接線の交点にあたる位置を指定します";
				}

				/// <summary>
				/// Ellipse prompts: the center, a circumference point giving the horizontal radius,
				/// a point at 90 degrees giving the vertical radius, and two-step prompts for a
				/// rectangle outside or inside the ellipse.
				/// </summary>
				public class EllipseCreate
				{
					public const string Panel_Text = "作図方法";

					public const string Operation01 = "楕円の中心点を指定します";

					public const string Operation02 = "楕円の円周上の位置を指定します。これは横半径になります";

					public const string Operation03 = "90°直行する方向で、楕円の円周上の位置をもう1ヶ所、指定します。これは縦半径になります";

					/// <summary>
					/// Operation04 and Operation05 ask for the first and second corners of the
					/// outer rectangle; Operation06 and Operation07 do the same for the inner
					/// rectangle.
					/// </summary>
					public const string Operation04 = "楕円の外側に長方形があると考えて､その対角点を２ヶ所､指定します。１点目を指定します";

					public const string Operation05 = "楕円の外側に長方形があると考えて､その対角点を２ヶ所､指定します。２点目を指定します";

					public const string Operation06 = "楕円の内側に長方形があると考えて､その対角点を２ヶ所､指定します。１点目を指定します";

					public const string Operation07 = "楕円の内側に長方形があると考えて､その対角点を２ヶ所､指定します。２点目を指定します";
				}

				/// <summary>
				/// Elliptical-arc prompts. The first three match EllipseCreate.Operation01 to
				/// Operation03 with 楕円弧 in place of 楕円, followed by the start and end points.
				/// </summary>
				public class EllipseArcCreate
				{
					public const string Panel_Text = "作図方法";

					public const string Operation01 = "楕円弧の中心点を指定します";

					public const string Operation02 = "楕円弧の円周上の位置を指定します。これは横半径になります";

					public const string Operation03 = "90°直行する方向で、楕円弧の円周上の位置をもう1ヶ所、指定します。これは縦半径になります";

					public const string Operation04 = "楕円弧の始点を指定します";

					public const string Operation05 = "楕円弧の終点を指定します";
				}


				/// <summary>
				/// Dimension-line (寸法線) text: style labels, format strings, panel labels, prompts
				/// and errors. Text03, Text06, Text08 and Text09 take arguments: with 2, Text03
				/// reads 小数点以下の桁数 = 2, and with 2 and 5, Text06 reads ギャップ = 2mm , オフセット = 5mm.
				/// Text04, Text05 and Text08 begin with " , ", so they read correctly only when
				/// appended after another fragment, as in Text03 followed by Text04.
				/// </summary>
				public class MeasureCreate
				{
					// mc.CommandsGeneralMeasureCreate_Text01.Text
					public const string Text01 = "寸法線のスタイル";

					// mc.CommandsGeneralMeasureCreate_Text02.Text
					public const string Text02 = "寸法線デザインを追加してください。";

					// mc.CommandsGeneralMeasureCreate_Text03.Text
					public const string Text03 = "小数点以下の桁数 = {0}"; // Format01

					// mc.CommandsGeneralMeasureCreate_Text04.Text
					public const string Text04 = " , 小数部分が0の場合は表示しない";

					// mc.CommandsGeneralMeasureCreate_Text05.Text
					public const string Text05 = " , 桁区切りする";

					// mc.CommandsGeneralMeasureCreate_Text06.Text
					public const string Text06 = "ギャップ = {0}mm , オフセット = {1}mm"; // Format02

					// mc.CommandsGeneralMeasureCreate_Text08.Text
					public const string Text08 = " , 長さ = {0}mm"; // Format03

					// mc.CommandsGeneralMeasureCreate_Text09.Text
					public const string Text09 = "丸の直径 = {0}mm"; // Format04

					// mc.CommandsGeneralMeasureCreate_Text10.Text
					public const string Text10 = "スタイルの編集";

					// mc.CommandsGeneralMeasureCreate_Text11.Text
					// mc.CommandsGeneralMeasureCreate_Operation01.Text
					public const string Text11 = "書式、スタイルを参照する寸法線を選択します";

					// mc.CommandsGeneralMeasureCreate_Text12.Text
					public const string Text12 = "方向";


					// パネルの定義
					// mc.CommandsGeneralMeasureCreate_Text15.Text
					public const string Text15 = "作図方法";

					// mc.CommandsGeneralMeasureCreate_Text16.Text
					public const string Text16 = "長さ";


					// 文字列の定義
					// mc.CommandsGeneralMeasureCreate_Message01.Text
					public const string Message01 = "同じ名前がすでに存在します。上書きしますか?";

					// mc.CommandsGeneralMeasureCreate_Message04.Text
					public const string Message04 = "寸法線の終点を指定します。寸法線の角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします";
					// mc.CommandsGeneralMeasureCreate_Message05.Text
					public const string Message05 = "寸法線の始点を指定します";
					// mc.CommandsGeneralMeasureCreate_Message06.Text
					public const string Message06 = "寸法線を記入する円、または円弧を指定します";
					// mc.CommandsGeneralMeasureCreate_Message07.Text
					public const string Message07 = "寸法線を記入する角度を指定します";
					// mc.CommandsGeneralMeasureCreate_Message08.Text
					public const string Message08 = "角度の中心を指定します";
					// mc.CommandsGeneralMeasureCreate_Message09.Text
					public const string Message09 = "開始角度を指定します";
					// mc.CommandsGeneralMeasureCreate_Message10.Text
					public const string Message10 = "終了角度を指定します";
					// mc.CommandsGeneralMeasureCreate_Message11.Text
					public const string Message11 = "寸法線の位置を指定します";

					// mc.CommandsGeneralMeasureCreate_Text13.Text
					public const string Error01 = "名前が入力されていません。";
				}

				/// <summary>
				/// Text-tool text: style labels, format fragments, eyedropper names, prompts for
				/// placing, linking, editing and aligning text, and errors. Text07 starts a spacing
				/// fragment, and Text08 to Text10 begin with " , " to extend it. With 2, 1 and 0.5,
				/// Text07, Text08 and Text09 give 行間 2mm , 文字間 1mm , 上下 0.5mm. Message19 to
				/// Message22 walk through even spacing: pick the text, give the left end, the right
				/// end, then the placement.
				/// </summary>
				public class TextCreate
				{
					// パネルの定義
					// mc.CommandsGeneralTextCreate_Text01.Text
					public const string Text01 = "文字のサイズ";

					// mc.CommandsGeneralTextCreate_Text02.Text
					public const string Text02 = "文字スタイルを追加してください。";

					// mc.CommandsGeneralTextCreate_Text03.Text
					public const string Text03 = " , 太字";

					// mc.CommandsGeneralTextCreate_Text04.Text
					public const string Text04 = " , 斜体";

					// mc.CommandsGeneralTextCreate_Text05.Text
					public const string Text05 = "サイズ";

					// mc.CommandsGeneralTextCreate_Text06.Text
					public const string Text06 = " , 縦横比 {0}%"; // Format01

					// mc.CommandsGeneralTextCreate_Text07.Text
					public const string Text07 = "行間 {0}mm";

					// mc.CommandsGeneralTextCreate_Text08.Text
					public const string Text08 = " , 文字間 {0}mm";

					// mc.CommandsGeneralTextCreate_Text09.Text
					public const string Text09 = " , 上下 {0}mm";

					// mc.CommandsGeneralTextCreate_Text10.Text
					public const string Text10 = " , 左右 {0}mm";

					// mc.CommandsGeneralTextCreate_Text11.Text
					public const string Text11 = "書式の編集";

					// mc.CommandsGeneralTextCreate_Text12.Text
					public const string Text12 = "文字";

					// mc.CommandsGeneralTextCreate_Text13.Text
					public const string Text13 = "内容";

					// mc.CommandsGeneralTextCreate_Text14.Text
					public const string Text14 = "リンクの挿入";

					// mc.CommandsGeneralTextCreate_Text15.Text
					public const string Text15 = "スポイト";

					// mc.CommandsGeneralTextCreate_Text16.Text
					// mc.CommandsGeneralTextCreate_Operation01.Text // モードのタイトル
					public const string Text16 = "スポイト(項目指定)";

					/// <summary>
					/// Prompt for choosing the text whose size changes.
					/// </summary>
					public const string Text17 = "サイズを変更する文字を選択します";

					/// <summary>
					/// Label meaning drawing properties.
					/// </summary>
					public const string Text18 = "図面のプロパティ";

					/// <summary>
					/// With 3.5 it reads ( どの縮尺でも 3.5mmの大きさで表示 ), meaning the text is shown 3.5 mm
					/// tall at any scale.
					/// </summary>
					public const string Format01 = "( どの縮尺でも {0}mmの大きさで表示 )";

					/// <summary>
					/// Begins with で and closes with ) but has no opening parenthesis, so it reads
					/// as a tail after text naming a scale; with 2.5 the tail is で 2.5mmの大きさで表示 ).
					/// </summary>
					public const string Format02 = "で {0}mmの大きさで表示 )";


					// 文字列の定義
					// mc.CommandsGeneralTextCreate_Message01.Text
					public const string Message01 = "同じ名前がすでに存在します。上書きしますか?";

					// mc.CommandsGeneralTextCreate_Message02.Text
					public const string Message02 = "文字内容を参照する文字を選択します";

					// mc.CommandsGeneralTextCreate_Message03.Text
					public const string Message03 = "書式、引出し線、装飾を参照する文字を選択します";

					// mc.CommandsGeneralTextCreate_Message04.Text
					public const string Message04 = "参照する文字を選択します";

					// mc.CommandsGeneralTextCreate_Message05.Text
					public const string Message05 = "文字を入力します。";

					// mc.CommandsGeneralTextCreate_Message06.Text
					public const string Message06 = "引出し位置を指定します";

					// mc.CommandsGeneralTextCreate_Message07.Text
					public const string Message07 = "文字を配置する位置か頂点を指定します";

					// mc.CommandsGeneralTextCreate_Message08.Text
					public const string Message08 = "文字を配置する位置を指定します";

					// mc.CommandsGeneralTextCreate_Message09.Text
					public const string Message09 = "リンクする要素を選択します";

					// mc.CommandsGeneralTextCreate_Message11.Text
					public const string Message11 = "編集する文字を選択します";

					// mc.CommandsGeneralTextCreate_Message12.Text
					public const string Message12 = "文字を編集します";

					// mc.CommandsGeneralTextCreate_Message13.Text
					public const string Message13 = "右揃えする文字を選択します";

					// mc.CommandsGeneralTextCreate_Message14.Text
					public const string Message14 = "右揃えした文字を配置する位置を指定します。";

					// mc.CommandsGeneralTextCreate_Message15.Text
					public const string Message15 = "左揃えする文字を選択します";

					// mc.CommandsGeneralTextCreate_Message16.Text
					public const string Message16 = "左揃えした文字を配置する位置を指定します。";

					// mc.CommandsGeneralTextCreate_Message17.Text
					public const string Message17 = "中央で揃える文字を選択します";

					// mc.CommandsGeneralTextCreate_Message18.Text
					public const string Message18 = "中央揃えした文字を配置する位置を指定します。";

					// mc.CommandsGeneralTextCreate_Message19.Text
					public const string Message19 = "均等割り付けする文字を選択します";

					// mc.CommandsGeneralTextCreate_Message20.Text
					public const string Message20 = "文字を配置する範囲を２点で指定します。１点目は文字の左端にあたる位置を指定します。";

					// mc.CommandsGeneralTextCreate_Message21.Text
					public const string Message21 = "２点目は文字の右端にあたる位置を指定します。";

					// mc.CommandsGeneralTextCreate_Message22.Text
					public const string Message22 = "均等割り付けした文字を配置する位置を指定します。";


					// エラーメッセージ
					// mc.CommandsGeneralTextCreate_Text13.Text
					public const string Error01 = "名前が入力されていません。";

					// mc.CommandsGeneralTextCreate_Loading_Error.Text
					// mc.CommandsGeneralTextCreate_Setting01.Text
					public const string Error02 = "履歴に空きがありません。これ以上履歴に追加できません。";
				}


				/// <summary>
				/// Zone (ゾーン) definition text: titles for adding, renaming and deleting types, a
				/// copy suffix, a description|pattern filter for zone definition files, save and
				/// load titles, confirmations and errors. Text06 starts with a space, so appending
				/// it to 空調 gives 空調 - コピー.
				/// </summary>
				public class OptionZoneSetting
				{
					// ダイアログのタイトル文字列定義
					// mc.OptionZoneSetting_PanelText01.Text
					public const string Text01 = "ゾーン";

					// ゾーン種類の「追加」
					// mc.OptionZoneSetting_DialogText02.Text
					public const string Text02 = "種類の追加";

					// mc.OptionZoneSetting_Text03.Text
					public const string Text03 = "種類";

					// ゾーン種類の「名前の変更」
					// mc.OptionZoneSetting_DialogText04.Text
					public const string Text04 = "名前の変更";

					// ゾーン種類の「追加」処理の時に、コピー先の名前に自動的に付与する文字
					// mc.OptionZoneSetting_Text05.Text
					public const string Text05 = "ゾーン種類の追加";

					// ゾーン種類の「追加」処理の時に、コピー先の名前に自動的に付与する文字
					// mc.OptionZoneSetting_Text06.Text
					public const string Text06 = " - コピー";

					// mc.OptionZoneSetting_DialogText07.Text
					public const string Text07 = "ゾーン種類の削除";

					// ファイルフィルター文字列定義
					// mc.OptionZoneSetting_Text08.Text
					// mc.OptionZoneSetting_ImportText08.Text
					public const string Text08 = "ゾーン定義ファイル (*.RebroZoneDefine)|*.RebroZoneDefine";

					// mc.OptionZoneSetting_Text09.Text
					public const string Text09 = "ゾーン定義の保存";

					// mc.OptionZoneSetting_ImportText10.Text
					public const string Text10 = "ゾーン定義の読み込み";


					// mc.OptionZoneSetting_Message01.Text
					public const string Message01 = "ゾーン種類を削除しますか？";

					// mc.OptionZoneSetting_Message02.Text
					public const string Message02 = "同じ名前のゾーン種類があります。上書きしますか？";

					// mc.OptionZoneSetting_ImportMessage03.Text
					// mc.OptionZoneSetting_ExportMessage03.Text
					public const string Message03 = "ゾーン定義ファイルに保存できませんでした。";



					// mc.OptionZoneSetting_Message04.Text
					public const string Error01 = "すでに同じ名称の項目があります。";

					// mc.OptionZoneSetting_ImportError02.Text
					public const string Error02 = "指定されたゾーン定義ファイルが読み込めませんでした。";
				}

				/// <summary>
				/// Attribute-copy prompts: pick the reference general shape, then the shapes to
				/// change. Error01 starts with the counter 個, so a count goes in front: with 3 it
				/// reads 3個の要素が処理できませんでした, meaning three elements could not be processed.
				/// </summary>
				public class AttributeCopy
				{
					// mc.CommandsGeneralAttributeCopyEntities_Operation01.Text
					public const string Operation01 = "参照する汎用図形を指定します";

					// mc.CommandsGeneralAttributeCopyEntities_Operation02.Text
					public const string Operation02 = "属性を変更する汎用図形を指定します";

					// mc.CommandsGeneralAttributeCopyEntities_Loading_ERRor.Text
					// mc.CommandsGeneralAttributeCopyEntities_Error01.Text
					public const string Error01 = "個の要素が処理できませんでした。";
				}

				/// <summary>
				/// Drawing-method panel title and the prompt for two diagonal points bounding the
				/// system diagram.
				/// </summary>
				public class SystemDiagramCreate
				{
					// mc.CommandsGeneralSystemDiagramCreate_Text01.Text
					public const string Text01 = "作図方法";

					// mc.CommandsGeneralSystemDiagramCreate_Operation01.Text
					public const string Operation01 = "系統図を作図する対角の2点を指定します。";
				}
				
				/// <summary>
				/// Text for the system-diagram dialog. Text01 to Text05 are width choices (full,
				/// 75%, 50%, 25%, shaft section) held as display strings, not numbers. The errors
				/// state input rules: floor names set and unique, widths set, no shaft section on
				/// the lowest floor or with zero shafts, floor height not negative with 0 asking
				/// before saving, ceiling height above 0, and other values set and not negative.
				/// Font01 holds a font face name partly in half-width katakana.
				/// </summary>
				public class SystemDiagramCreateDlg
				{
					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Text01.Text
					public const string Text01 = "全幅";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Text02.Text
					public const string Text02 = "75%";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Text03.Text
					public const string Text03 = "50%";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Text04.Text
					public const string Text04 = "25%";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Text05.Text
					public const string Text05 = "シャフト部";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Error01 = "階床名が設定されていない行があります。";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Error02 = "同じ階床名が複数設定されています。同じ階床名は使用できません。";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Error03 = "幅が設定されていない行があります。";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Error04 = "最下階の幅に「シャフト部」は設定できません。";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Error05 = "｢シャフトの数｣に｢0｣が指定されています。幅に「シャフト部」は設定できません。";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Error06 = "階高に０未満の値は設定できません。";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Error07 = "階床が設定されていません。";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Error08 = "階高が設定されていません。";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Error09 = "階高に０の値が設定されています。保存しますか？";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Error10 = "天井高が設定されていません。";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Error11 = "天井高に０以下の値は設定できません。";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Error12 = "天井懐の最低値が設定されていません。";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Error13 = "天井懐の最低値に０未満の値は設定できません。";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Error14 = "シャフトの数が設定されていません。";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Error15 = "シャフトの数に０未満の値は設定できません。";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Error16 = "シャフトの幅が設定されていません。";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Error17 = "シャフトの幅に０未満の値は設定できません。";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Error18 = "寸法線の位置が設定されていません。";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Error19 = "GLが設定されていません。";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Error20 = "GLの基準フロアが正しく設定されていません。";

					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Font01 = "HGPｺﾞｼｯｸM";
				}

				/// <summary>
				/// Holds the same font face name as SystemDiagramCreateDlg.Font01 as a separate
				/// constant, so the two stay equal only if both are edited together.
				/// </summary>
				public class SystemDiagramFontSetting
				{
					// mc.CommandsGeneralSystemDiagramCreate_Dlg_Error.Text
					public const string Font01 = "HGPｺﾞｼｯｸM";

				}

				/// <summary>
				/// Line prompts. Operation01 says the ribbon coordinate correction (Ctrl key)
				/// adjusts the angle and holding Shift keeps it for the moment, the same guidance
				/// as MeasureCreate.Message04.
				/// </summary>
				public class LineCreate
				{
					public const string Operation01 = "線の終点を指定します。角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします";

					public const string Operation02 = "線の始点を指定します";

					public const string Text01 = "作図方法";
				}

				/// <summary>
				/// The polyline prompt asks for two or more vertices; Text01 is the drawing-method
				/// title.
				/// </summary>
				public class PolylineCreate
				{
					public const string Operation01 = "ポリラインの頂点を２点以上､指定します";

					public const string Text01 = "作図方法";
				}

				/// <summary>
				/// The spline prompt asks for three or more pass-through points, one more than the
				/// polyline prompt.
				/// </summary>
				public class SplineCreate
				{
					public const string Operation01 = "スプラインが通過する位置を３点以上､指定します";
				}

				/// <summary>
				/// Operation01 asks only for pass-through points. Operation02 asks for points and
				/// control points in the order (start, control)-(control, pass-through, control)-…,
				/// so after the start each pass-through point sits between two control points.
				/// </summary>
				public class BezierCreate
				{
					public const string Text01 = "作図方法";

					public const string Operation01 = "ベジェが通過する位置を指定します";

					public const string Operation02 = "ベジェが通過する位置と制御点を指定します。(始点､制御点)-(制御点､通過点､制御点)-･･･の順になります";
				}

				/// <summary>
				/// Multiline panel title and prompt; like the polyline prompt, it asks for two or
				/// more vertices.
				/// </summary>
				public class MultilineCreate
				{
					// mc.CommandsGeneralMultilineCreate_Text01.Text
					public const string Text01 = "作図方法";

					// mc.CommandsGeneralMultilineCreate_Operation01.Text
					public const string Operation01 = "マルチラインの頂点を２点以上､指定します";
				}

				/// <summary>
				/// Point-tool text: the placement prompt, the drawing-method title and six point
				/// styles: dot, circle, rectangle, クロス, 十字, and a circle combined with 十字.
				/// </summary>
				public class PointCreate
				{
					// mc.CommandsGeneralPointCreate_Operation01.Text
					public const string Operation01 = "点を配置する位置を指定します";

					public const string Text01 = "作図方法";

					// mc.CommandsGeneralPointCreate_Text02.Text
					public const string Text02 = "ドット";

					// mc.CommandsGeneralPointCreate_Text03.Text
					public const string Text03 = "丸";

					// mc.CommandsGeneralPointCreate_Text04.Text
					public const string Text04 = "矩形";

					// mc.CommandsGeneralPointCreate_Text05.Text
					public const string Text05 = "クロス";

					// mc.CommandsGeneralPointCreate_Text06.Text
					public const string Text06 = "十字";

					// mc.CommandsGeneralPointCreate_Text07.Text
					public const string Text07 = "丸・十字";

				}


			}
		}
	}
}
