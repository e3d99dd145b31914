/*
 * Holds the program's Japanese user-interface text as compile-time string constants. The text is
 * grouped by nesting: LanguageText, then Commands, then Common or Drawing, then one class per
 * command, panel or dialog, so a string is reached by its full path, such as
 * LanguageText.Commands.Drawing.LayoutSave.Message01. Nothing here runs or keeps state. Each
 * member is a public const, so the C# compiler copies its value into every place that references
 * it, and an edited string reaches only code recompiled against it. Member names pair a kind
 * (Text, Operation, Error, Format, PanelText and others) with a number, and Format members carry
 * {0}-style composite-format placeholders.
 */
namespace ValleLia
{
	public partial class LanguageText 
	{
		public partial class Commands 
		{
			public partial class Common 
			{
				/// <summary>
				/// Operation01 asks for the radius to be typed into the ribbon and confirmed with
				/// Enter. Operation02 asks for the target position and mentions typing the radius
				/// as the other choice.
				/// </summary>
				public class ModifyRadiusOfBend 
				{
					public const string PanelText01 = "曲がりの半径";
					public const string Operation01 = "リボンの[半径]を入力し確定(Enter)します";
					public const string Operation02 = "変更先の位置を指定します。半径を数値で指定する場合はリボンの[半径]を入力します";
				}
				public class AddPoint 
				{
					public const string Operation01 = "追加する点の位置を指定します";
				}
				/// <summary>
				/// Text01 labels the option to deform while keeping the aspect ratio, and
				/// PanelText01 labels the drawing-method panel.
				/// </summary>
				public class ModifyRectangleVertex 
				{
					public const string Text01 = "縦横比を維持して変形";
					public const string PanelText01 = "作図方法";
					public const string Operation01 = "変更先の位置を指定します";
				}
				public class ModifyTrimLength 
				{
					public const string Operation01 = "変更先の位置を指定します";
				}
				/// <summary>
				/// The two prompts cover the two inputs of a rotation, the angle and the centre.
				/// The tooltip describes the action that moves the centre.
				/// </summary>
				public class MeasureAxisRotate 
				{
					public const string ToolTipText01 = "回転の中心位置を変更します。";
					public const string Operation01 = "回転角を指定します。";
					public const string Operation02 = "回転の中心位置を指定します";
				}
				public class ModifyRectangleEdge 
				{
					public const string Operation01 = "変更先の位置を指定します。";
				}
				/// <summary>
				/// Text01 to Text03 label two columns and a filter field.
				/// </summary>
				public class DumpDatabase 
				{
					public const string Text01 = "カラムA";
					public const string Text02 = "カラムB";
					public const string Text03 = "絞込み";
					/// <summary>
					/// Message01 uses \r\n as its line break. It describes a filter expression such
					/// as Length==0.0, and says dots reach nested values, as in Size.Value1==100.0.
					/// </summary>
					public const string Message01 = "絞り込む内容(Length==0.0など)\r\n※ドットで繋いで下層の情報も見れますSize.Value1==100.0)";
					/// <summary>
					/// {0} is an element count. With 25000 the text reads "この図面には要素が25000個含まれています。"
					/// followed by the question of starting without adding them to the list.
					/// </summary>
					public const string Format01 = "この図面には要素が{0}個含まれています。リストに追加せずに起動しますか。";
					public const string Error01 = "この情報を持つ要素がありませんでした。入力を確認してください。";
					public const string Error02 = "クリップボードへの保存に失敗しました";
				}
				public class MeasureResize 
				{
					public const string Operation01 = "文字のサイズを変更する寸法線を選択します";
					public const string Operation02 = "参照する寸法線を選択します";
				}
				/// <summary>
				/// Format01 fills {0} with a size in millimetres shown at any scale. Format02
				/// starts with the particle で and ends with a closing parenthesis, so it only
				/// completes a phrase placed in front of it. With 3.5 it yields "で3.5mmの大きさで表示 )".
				/// </summary>
				public class MeasureResizeDialog 
				{
					public const string Format01 = "( どの縮尺でも{0}mmの大きさで表示 )";
					public const string Format02 = "で{0}mmの大きさで表示 )";
				}
				public class ModifyAngleOfPolygon 
				{
					public const string Operation01 = "変更先の位置を指定します";
				}
				public class PanelReset 
				{
					public const string Operation01 = "？？？？？を指定します";
				}
				public class Reproduce 
				{
					/// <summary>
					/// {0} is the number of equipment numbers whose link targets were not selected
					/// with them; the text says those numbers are not copied.
					/// </summary>
					public const string Format01 = "リンク先が一緒に指定されなかった機器番号が{0}個あります。これらの機器番号は複写されません。";
				}
				public class TestDeleteRange 
				{
					/// <summary>
					/// The message says range omission is only possible in the plan view.
					/// </summary>
					public const string Error01 = "平面ビュー以外では範囲省略できません。";
				}
				public class AdjustConnectQuality 
				{
					public const string PanelText01 = "精度";
				}
				public class EditRangeCopy 
				{
					public const string PanelText01 = "編集方法";
				}
				public class HyperLinkInformation 
				{
					/// <summary>
					/// {0} is a name placed inside half-width corner brackets. The text says it is
					/// already set on an element under a different setting.
					/// </summary>
					public const string Format01 = "｢{0}｣は別の設定で既に要素に設定されています。";
				}
				public class PasteAngle 
				{
					public const string PanelText01 = "角度";
				}
			}
			public partial class Drawing 
			{
				/// <summary>
				/// Message01 and Message02 end with a blank line (\n\n) so a list of elements can
				/// follow. Message05 equals Message01 with its blank line replaced by "\n" plus
				/// Message03 plus "\n", so reworded text in one should be matched in the other.
				/// Message06 and Message07 ask the user to print from hidden-line-processed
				/// drawings and to rerun interference checks. Error01 says unit resistance for
				/// flexible and spiral ducts now carries an absolute-roughness correction, and asks
				/// the user to recheck simulation results.
				/// </summary>
				public class DatabaseConvert 
				{
					public const string Text01 = "図面コンバート";
					public const string Text02 = "レイアウトグループ1";
					public const string Message01 = "この図面に作図されている以下の要素は、機能アップのため仕様が変更されました。\n\n";
					public const string Message02 = "この図面に作図されている以下の要素は、仕様変更のため更新されました。\n\n";
					public const string Message03 = "隠線処理、干渉検査を解除し、新しい仕様に置き換えます。\n";
					public const string Message05 = "この図面に作図されている以下の要素は、機能アップのため仕様が変更されました。\n隠線処理、干渉検査を解除し、新しい仕様に置き換えます。\n\n";
					public const string Message06 = "お手数ですが、印刷の際にはRebroで、隠線処理をおこなった図面をご利用ください。";
					public const string Message07 = "また、干渉検査されている場合は、Rebroで再度おこなってください。";
					public const string Error01 = "圧力損失計算で、フレキ、スパイラルダクトに対して、単位抵抗に絶対粗度による補正係数がかかるようになったため、単位抵抗値が更新されます。シミュレーションの結果をご確認ください。";
				}
				/// <summary>
				/// These labels are for fabrication number, system name and system number; Error01
				/// reports an empty entry.
				/// </summary>
				public class Fabricate 
				{
					public const string Text01 = "加工番号";
					public const string Text02 = "系統名";
					public const string Text03 = "系統番号";
					public const string Error01 = "内容が入力されていません。";
				}
				public class LayerInvisible 
				{
					public const string Message01 = "レイヤーを非表示にする要素を指定します";
					/// <summary>
					/// {0} is the layout name. Message03 adds {1} for the view. Both end by
					/// announcing "the following layers", so a list of layers is expected after
					/// them.
					/// </summary>
					public const string Message02 = "レイアウト（{0}）で、下記のレイヤーを非表示にしました。";
					public const string Message03 = "レイアウト（{0}）のビュー（{1}）で、下記のレイヤーを非表示にしました。";
					/// <summary>
					/// Message04 and Message05 name the two drawing sources, the current drawing
					/// and an external reference drawing.
					/// </summary>
					public const string Message04 = "現在の図面";
					public const string Message05 = "外部参照図面";
					public const string Text01 = "現在のレイアウト（{0}）";
					public const string Text02 = "現在のビュー（{0}）";
				}
				public class LayersSettingSub 
				{
					public const string Text01 = "ビュー用デザイン";
					public const string Text02 = "レイアウト用デザイン";
					public const string Text03 = "新しいレイヤー";
					/// <summary>
					/// Text04 numbers a new layer name. With 2 it gives "新しいレイヤー(2)", while Text03
					/// is the same name without a number.
					/// </summary>
					public const string Text04 = "新しいレイヤー({0})";
					public const string Text05 = "レイヤーの編集";
					public const string Text06 = "新しくレイアウトを作成したとき、レイヤーを非表示にする";
					public const string Text07 = "太さ[複線]";
					public const string Text08 = "線種[複線]";
					public const string Text09 = "太さ";
					public const string Text10 = "線種";
					public const string Text11 = "レイヤー名を入力してください。";
					/// <summary>
					/// Text12 begins with the particle は, so it only reads correctly after a value
					/// placed in front of it.
					/// </summary>
					public const string Text12 = "は使用できません。";
					public const string Text13 = "入力されたレイヤー名は既に作成されています。";
					public const string Text14 = "用途が選択されていません。";
					/// <summary>
					/// The C# literal "\\" is a single backslash character, which is the character
					/// the message forbids in group names.
					/// </summary>
					public const string Text15 = "グループ名に「\\」は使用できません。";
					public const string Text16 = "カットするレイヤー一覧";
					/// <summary>
					/// The trailing space separates the label from the view name appended to it.
					/// </summary>
					public const string Text17 = "参照ビュー： ";
					public const string Text18 = "全体でオフにされたレイヤーをオンにします。";
					/// <summary>
					/// Text19 ends with a half-width comma and is continued by Text20. Text22 and
					/// Text23, Text25 and Text26, and Text27 and Text28 are pairs built the same
					/// way. Each pair must be joined in order to form one sentence.
					/// </summary>
					public const string Text19 = "他のレイアウト､ビューの状態を維持するため､全体と､このレイアウトをオンにし､";
					public const string Text20 = "全体に含まれる他のレイアウト､ビューをオフにします。";
					public const string Text21 = "レイアウトがオンになることにより､ペーパー要素の状態が反映されます。";
					public const string Text22 = "他のレイアウトのビューの状態を維持するため､全体をオンにし､";
					public const string Text23 = "全体に含まれる他のレイアウトのビューをオフにします。";
					public const string Text24 = "レイアウトでオフにされたレイヤーをオンにします。";
					public const string Text25 = "他のビューの状態を維持するため､レイアウトをオンにし､";
					public const string Text26 = "このレイアウトに含まれる他のビューをオフにします。";
					public const string Text27 = "他のレイアウトグループのレイアウトのビューの状態を維持するため､全体をオンにし､";
					public const string Text28 = "全体に含まれる他のレイアウトグループのレイアウトのビューをオフにします。";
				}
				public class LayersSettingExport 
				{
					public const string Text01 = "共有の設定";
					public const string Error01 = "保存するレイヤーがありません。";
					public const string Error02 = "レイヤーセット名を入力してください。";
					/// <summary>
					/// Error03 covers a selection in which no layer can be saved, because every
					/// selected layer was read from another file. Error04 covers a selection in
					/// which only some layers are skipped for that reason.
					/// </summary>
					public const string Error03 = "保存可能なレイヤーが選択されていません。他のファイルから読み込んだレイヤーが選択されています。";
					public const string Error04 = "一部のレイヤーは保存されません。他のファイルから読み込んだレイヤーが選択されています。";
				}
				public class LayersSettingImport 
				{
					public const string Text01 = "共有の設定";
					public const string Error01 = "読み込むレイヤーがありません。";
				}
				public class LayoutSave 
				{
					/// <summary>
					/// In file-dialog filter syntax, the part before the bar is the label the user
					/// sees and the part after it is the match pattern, here *.reb.
					/// </summary>
					public const string Text01 = "図面ファイル (*.reb)|*.reb";
					public const string Text02 = "別ファイルとして保存";
					public const string Text03 = "保存";
					public const string Message01 = "レイアウトが選択されていません。";
				}
				public class SelectLayerSets 
				{
					public const string Text01 = "レイヤーセットの保存";
					public const string Text02 = "保存するレイヤーセットを選択してください";
				}
				/// <summary>
				/// Text04 and Text06 hold identical text, as do the filters Text07 and Text08. They
				/// are separate members, so changing one leaves the other as it is.
				/// </summary>
				public class OptionCustomProperty 
				{
					public const string Text01 = "カスタムプロパティ";
					public const string Text02 = "「図面の初期値」から読み込む";
					public const string Text03 = "「図面の初期値」に保存する";
					public const string Text04 = "カスタムプロパティ項目ファイルの保存";
					public const string Text05 = "カスタムプロパティ項目ファイルの読み込み";
					public const string Text06 = "カスタムプロパティ項目ファイルの保存";
					public const string Text07 = "カスタムプロパティ項目ファイル(*.RebroCustomProperty)|*.RebroCustomProperty";
					public const string Text08 = "カスタムプロパティ項目ファイル(*.RebroCustomProperty)|*.RebroCustomProperty";
					public const string Text09 = "カスタムプロパティ項目";
					/// <summary>
					/// The leading space makes this a suffix for a copied name. "Item" becomes
					/// "Item - コピー".
					/// </summary>
					public const string Text10 = " - コピー";
					public const string Message01 = "カスタムプロパティの設定を「図面の初期値」から読み込みます。";
					public const string Message02 = "カスタムプロパティの設定を「図面の初期値」に保存します。";
					public const string Error01 = "カスタムプロパティの設定がありませんでした。";
					public const string Error02 = "カスタムプロパティ項目ファイルの読み込みに失敗しました。";
					public const string Error03 = "カスタムプロパティ項目ファイルの保存に失敗しました。";
				}
				public class OptionHiddenLine 
				{
					public const string Text01 = "隠線処理";
					/// <summary>
					/// Text02 to Text04 are the choices above, same and below for hidden-line
					/// priority. Error01 states that priorities must be numbers greater than 0.
					/// </summary>
					public const string Text02 = "上";
					public const string Text03 = "同じ";
					public const string Text04 = "下";
					public const string Error01 = "優先順位には0以下の数値や文字は使用できません。0より大きな数値を入力してください。";
				}
				public class OptionPolyPipeLineType 
				{
					public const string Text01 = "加工図";
					/// <summary>
					/// The line-type names run in this order: solid, double, dashed, dash-dot and
					/// dash-double-dot. Error01 asks for a real number of 0 or more and keeps a
					/// trailing space.
					/// </summary>
					public const string Text02 = "実線";
					public const string Text03 = "二重線";
					public const string Text04 = "破線";
					public const string Text05 = "一点鎖線";
					public const string Text06 = "二点鎖線";
					public const string Error01 = "太さの値は0以上の実数を指定してください。 ";
				}
				public class OptionBurring 
				{
					public const string Text01 = "加工図";
				}
				public class OptionFabricateListup 
				{
					/// <summary>
					/// Text02 and Text03 choose integer or one-decimal length precision. Text04 to
					/// Text06 choose rounding half up, rounding up or truncation.
					/// </summary>
					public const string Text01 = "長さの精度";
					public const string Text02 = "整数";
					public const string Text03 = "小数第一位";
					public const string Text04 = "四捨五入";
					public const string Text05 = "切り上げ";
					public const string Text06 = "切り捨て";
				}
				public class PrintProcessing 
				{
					public const string Text01 = "印刷";
					public const string Text02 = "印刷範囲を変更します。";
					public const string Text03 = "印刷中";
					public const string Text04 = "印刷範囲";
					/// <summary>
					/// Text05, Text06 and Text10 keep padding spaces because they are joined with
					/// numbers and names.
					/// </summary>
					public const string Text05 = "その他( ";
					public const string Text06 = " × ";
					public const string Text07 = "その他";
					public const string Text08 = "(横)";
					public const string Text09 = "(縦)";
					public const string Text10 = " → ";
					public const string Text13 = "セットの作成";
					public const string Text14 = "名前の変更";
					/// <summary>
					/// Text15 is a suffix with a leading space for a copied set name. Text17 and
					/// Text18 begin with の, so they follow a name, as in "Xの読み込み" (load X) and
					/// "Xの保存" (save X).
					/// </summary>
					public const string Text15 = " ～ コピー";
					public const string Text16 = "セットの削除";
					public const string Text17 = "の読み込み";
					public const string Text18 = "の保存";
					/// <summary>
					/// {0} is the width and {1} the height in millimetres. With 420 and 297 it
					/// reads "横 420mm × 縦 297mm".
					/// </summary>
					public const string Format01 = "横 {0}mm × 縦 {1}mm";
					public const string Error01 = "印刷に失敗しました。\n";
					/// <summary>
					/// Error02 ends with an opening full-width parenthesis and Error03 is the
					/// matching closing one, so the detail text goes between them. Error01 ends
					/// with \n for a following detail line.
					/// </summary>
					public const string Error02 = "インストールされているプリンターが取得できません。\n（";
					public const string Error03 = "）";
					public const string Error04 = "プリンターがインストールされていません。";
					public const string Error05 = "同じ名前のセットがあります。";
				}
				public class PrintPreview 
				{
					public const string Text01 = "拡大";
					public const string Text02 = "プレビューを拡大します。";
					public const string Text03 = "縮小";
					public const string Text04 = "プレビューを縮小します。";
					public const string Text05 = "フィット";
					public const string Text06 = "プレビューを画面サイズにフィットします。";
					/// <summary>
					/// Format01 and Format02 are the opening and closing quote marks, each with an
					/// inner space, used to wrap a name. "A" becomes "「 A 」".
					/// </summary>
					public const string Format01 = "「 ";
					public const string Format02 = " 」";
				}
				public class FloorHeightSetting 
				{
					/// <summary>
					/// A floor height of zero only triggers this confirmation, while Error05
					/// rejects heights below zero.
					/// </summary>
					public const string Message01 = "階高に０の値が設定されています。保存しますか？";
					public const string Error01 = "階床名が設定されていない行があります。";
					public const string Error02 = "同じ階床名が複数設定されています。同じ階床名は使用できません。";
					public const string Error05 = "階高に０未満の値は設定できません。";
					public const string Error06 = "階床が設定されていません。";
					/// <summary>
					/// {0} appears twice and receives the same floor name. With "3F" the text names
					/// 3F both as the floor whose upper floor is unnamed and as the floor whose
					/// height should be cleared.
					/// </summary>
					public const string ErrorFormat01 = "{0}の上階の階床名が設定されていません。階床名を入力するか、{0}の階高を空にしてください。";
				}
				public class ArchitectureBaseLineCreate 
				{
					public const string Operation01 = "フロア線を作成する範囲を指定します";
					public const string Warning01 = "指定された範囲内にフロア線がありません。\nフロアの設定を確認してください。";
				}
				public class ArchitectureBaseLineCreateManual 
				{
					public const string Text01 = "作図方法";
				}
				public class Capture 
				{
					public const string Text01 = "保存方法";
					/// <summary>
					/// Text02 to Text06 end with a bar and Text07 does not. Joining Text02 through
					/// Text07 in order therefore gives one filter with six entries. Text07 must
					/// stay last, because a trailing bar would leave an entry with no pattern.
					/// </summary>
					public const string Text02 = "ビットマップ ファイル (*.bmp)|*.bmp|";
					public const string Text03 = "JPEGファイル (*.jpg)|*.jpg|";
					public const string Text04 = "GIFファイル (*.gif)|*.gif|";
					public const string Text05 = "TIFFファイル (*.tif)|*.tif|";
					public const string Text06 = "PNGファイル (*.png)|*.png|";
					public const string Text07 = "PDFファイル (*.pdf)|*.pdf";
					public const string Error01 = "PDFファイルの保存中にエラーが起きました。";
					/// <summary>
					/// The trailing space separates the label from the file size appended after it.
					/// </summary>
					public const string Message01 = "ファイルサイズ: ";
				}
				public class ViewportRotate 
				{
					public const string Operation01 = "リボンの[回転角]を入力し確定(Enter)します";
					public const string Operation02 = "水平または垂直にする点を指定します。ビューの回転角を数値で指定する場合はリボンの[回転角]を入力します";
					public const string Operation03 = "回転の基準点を指定します。ビューの回転角を数値で指定する場合はリボンの[回転角]を入力します";
					public const string Operation04 = "回転の基準点を指定します";
					/// <summary>
					/// The message says rotation is refused while the view is fixed.
					/// </summary>
					public const string Error01 = "ビューが固定されているため処理できません。";
				}
				public class ViewportRotatePanel1 
				{
					public const string PanelText01 = "ビューの回転角";
				}
				public class ViewportRotatePanel2 
				{
					public const string PanelText01 = "回転方法";
				}
				public class ViewportClipSet 
				{
					public const string Operation01 = "クリップ範囲を指定してください";
					public const string Operation02 = "クリップするビューを選択します";
					/// <summary>
					/// The message says clip width and height may not be 0.
					/// </summary>
					public const string Error01 = "クリップの縦・横を0にすることはできません。";
				}
				public class ViewportClipSetHeight 
				{
					public const string PanelText01 = "高さ";
				}
				public class ViewportClipSetTarget 
				{
					public const string PanelText01 = "対象";
				}
				public class ViewportClipSetDisp 
				{
					public const string PanelText01 = "表現";
				}
				public class ViewportClipEdit 
				{
					public const string Operation01 = "変更するクリップを指定します";
					public const string Operation02 = "変更するクリップ､もしくは変更するハンドルをクリックします";
					public const string Operation03 = "変更する位置を指定します";
					public const string Operation04 = "回転角を指定します";
					public const string Operation05 = "移動先を指定します";
					/// <summary>
					/// Error01 forbids an infinite range in more than one direction. Error02
					/// forbids negative width, depth or height. Error03 allows zero for height
					/// only.
					/// </summary>
					public const string Error01 = "複数方向の範囲を無限にすることはできません。";
					public const string Error02 = "縦・横・高さの値を0未満にすることはできません。";
					public const string Error03 = "高さ以外の値を0にすることはできません。";
				}
				public class ViewportClipReset 
				{
					public const string Operation01 = "解除するクリップを選択します";
				}
				public class ViewportEntityMask 
				{
					/// <summary>
					/// The prompts come in pairs: first select elements, then the view. 01 and 02
					/// hide elements, and 03 and 04 add them to the display. 05 clears these
					/// settings for the selected elements, and 06 clears all of them in a view.
					/// </summary>
					public const string Operation01 = "非表示にする要素を選択します";
					public const string Operation02 = "選択した要素を非表示にするビューを選択します";
					public const string Operation03 = "追加表示する要素を選択します";
					public const string Operation04 = "選択した要素を追加表示するビューを選択します";
					public const string Operation05 = "選択した要素の追加表示・非表示を解除するビューを選択します";
					public const string Operation06 = "全ての追加表示・非表示を解除するビューを選択します";
				}
				public class ViewportCreateOfSection 
				{
					/// <summary>
					/// {0} appears twice and receives the same mark. With "A" it gives "断面図 A-A'".
					/// </summary>
					public const string Text01 = "断面図 {0}-{0}'";
					public const string Text02 = "断面図";
					public const string PanelText01 = "設定";
					/// <summary>
					/// The three prompts follow the steps of the section command in order: first
					/// corner in plan, opposite corner in plan, then the position of the view.
					/// Error01 and Error02 reject range input outside the plan view or in the
					/// around view.
					/// </summary>
					public const string Operation01 = "範囲の頂点を平面で指定します";
					public const string Operation02 = "対角にあたる､もう一方の頂点を平面で指定します";
					public const string Operation03 = "ビューを作成する位置を指定します";
					public const string Error01 = "範囲の指定は平面で行ってください。";
					public const string Error02 = "アラウンドビューで範囲の指定はできません。";
				}
				public class ViewportCreateOfSectionHeight 
				{
					public const string PanelText01 = "高さ";
				}
				public class FrameCreate 
				{
					public const string Operation01 = "図枠化する２Ｄ図形を選択して、右クリックの｢確定（Enter）｣を選択します";
				}
				public class LayoutCreateInfos 
				{
					public const string Text02 = "グループの編集";
					public const string Text18 = "なし";
					public const string Text19 = "レイアウトに登録された図枠を使う";
					public const string Text20 = "レイアウトの編集";
					public const string Text21 = "未設定";
					public const string Text22 = "平面";
					public const string Text23 = "レイアウト";
					/// <summary>
					/// Message11 is the opening single quote. Message12 carries the closing quote,
					/// a \n line break and the question of entering another name. A name placed
					/// between them gives the same sentence as LayoutNameChange.Format01, which
					/// uses {0} instead.
					/// </summary>
					public const string Message11 = "‘";
					public const string Message12 = "’は既に使用されています。\n別の名前を入力しますか？";
					public const string Warning01 = "レイアウトが選択されていません。";
					public const string Warning02 = "縮尺に0以下の数値は指定できません";
					public const string Warning03 = "ビューの名前に','は使用できません";
					/// <summary>
					/// The warning states that paper width and height may not exceed 4000.
					/// </summary>
					public const string Warning04 = "用紙の幅・高さに4000を超える値を指定できません。";
				}
				public class LayoutTabSetting 
				{
					public const string Text01 = "未設定";
					public const string Text02 = "色なし";
					public const string Text03 = "非表示";
					public const string Text04 = "表示";
					public const string Text05 = "グループの削除";
					public const string Text06 = "グループの編集";
					/// <summary>
					/// The message says layouts in a deleted group move to the unassigned group.
					/// Warning03 says the unassigned group cannot be deleted while it still holds
					/// layouts.
					/// </summary>
					public const string Message01 = "指定されたグループに属しているレイアウトは未設定のグループになります。";
					public const string Warning01 = "グループ名を入力してください。";
					public const string Warning02 = "このグループ名は既に使用されています。";
					public const string Warning03 = "未設定のグループは、レイアウトが存在すると削除できません。レイアウトを別のグループに移動してから削除してください。";
				}
				public class LayoutTabSettingEdit 
				{
					public const string ComboBoxText01 = "表示";
					public const string ComboBoxText02 = "非表示";
				}
				public class SelectLayoutSets 
				{
					public const string Text01 = "レイアウトセットの保存";
					public const string Text02 = "保存するレイアウトセットを選択してください";
				}
				public class CustomPattern 
				{
					public const string Message01 = "名前を入力してください。";
					public const string Message02 = "パターンを入力してください。";
					public const string Message03 = "パターンの値が不正です。";
					public const string Message04 = "同じ線種が既に存在しています。\n名前が同じ線種は作成できません。";
					/// <summary>
					/// The text requires a comma-separated list of at least two numbers with an
					/// even count. "10,2" meets it and "10,2,3" does not.
					/// </summary>
					public const string Message05 = "パターンに、カンマ(,)で区切られた２つ以上で偶数個の数値を入力してください。";
					/// <summary>
					/// The text rejects values below 0.1 and values of 1000 or more, so 0.1 is
					/// allowed and 1000 is not.
					/// </summary>
					public const string Message06 = "0.1未満または1000以上の数値は使用できません。";
				}
				public class ViewportBarShow 
				{
					public const string Operation01 = "アラウンドビューに表示する要素を指定します";
					public const string Error01 = "ビューが得られなかったため、処理に失敗しました。";
				}
				public class ShadingFormOpen 
				{
					public const string PanelText01 = "視点方向";
					public const string Operation01 = "基準位置を指定します";
					public const string Operation02 = "要素を選択します";
					public const string Operation03 = "視点方向を指定します";
					public const string ToolTipText01 = "表示位置の変更";
				}
				public class ViewportRangeFit 
				{
					public const string Operation01 = "拡大する範囲を指定します";
					public const string PanelText01 = "設定";
				}
				public class ViewportScroll 
				{
					public const string PanelText01 = "設定";
					public const string Operation01 = "マウス左ボタンのドラッグでスクロールさせてください";
				}
				public class ViewportScroll2 
				{
					public const string Operation01 = "スクロールする２点を指定します。";
				}
				public class ViewportMargin 
				{
					public const string Operation01 = "余白を変更する辺にあるハンドルをクリックしてください";
					public const string Operation02 = "余白の変更位置を指定してください";
					public const string Warning01 = "ビューが固定されているため編集できません。";
				}
				public class ViewportOrbit 
				{
					public const string ToolTipText01 = "回転基準点を移動します。";
					public const string Operation01 = "マウス左ボタンのドラッグで旋回させてください";
				}
				public class LayoutNameChange 
				{
					public const string Format01 = "‘{0}’は既に使用されています。\n別の名前を入力しますか？";
				}
				public class LayoutTabShow 
				{
					public const string Text01 = "未設定";
				}
				public class InterferenceDetailed 
				{
					public const string Operation01 = "干渉位置を表示します";
				}
				public class InterferenceOutput 
				{
					/// <summary>
					/// This is a spreadsheet-workbook filter for *.xls, in the same label|pattern
					/// form.
					/// </summary>
					public const string Text01 = "Microsoft Office Excel ブック (*.xls)|*.xls";
					public const string Text02 = "干渉検査";
					public const string Operation01 = "エクセル出力します";
					public const string Operation02 = "CG出力します";
					public const string Error01 = "干渉検査リストの作成に失敗しました。";
					public const string Error02 = "干渉検査リストの失敗しました。";
				}
				public class Measure 
				{
					public const string PanelText01 = "測定方法";
					/// <summary>
					/// Operation01 says two lines give a distance when parallel and an angle
					/// otherwise. Operation02 says that turning coordinate snapping (Ctrl) off
					/// gives the 3D distance between two points.
					/// </summary>
					public const string Operation01 = "指定した２直線の距離または角度を測定します。平行な線では距離を、それ以外では角度を測定します";
					public const string Operation02 = "指定した２点間の距離を測定します。座標補正(Ctrl)をOFFにすると(3D)空間的な距離が測定できます";
				}
				public class MeasureResult 
				{
					public const string PanelText01 = "測定結果";
					public const string PanelText02 = "測定";
					public const string Message01 = "クリックした数値をクリップボードにコピーしました。";
					public const string Error01 = "クリップボードへの保存に失敗しました";
				}
				public class Planimetry 
				{
					public const string Text01 = "書式を参照する文字を選択します";
					public const string PanelText01 = "測定方法";
					public const string Operation01 = "面積を測定する領域の頂点を指定します。";
					public const string Operation02 = "面積を記入する位置を指定します。";
					/// <summary>
					/// The message says an area whose boundary lines cross cannot be measured. Its
					/// \n splits the message over two lines.
					/// </summary>
					public const string Error01 = "指定された領域の境界線が交差しています。\n境界線が交差している領域の面積を測定することはできません。";
				}
				public class PlanimetryResult 
				{
					public const string Text01 = "測定";
					public const string PanelText01 = "測定結果";
					public const string Message01 = "クリックした数値をクリップボードにコピーしました。";
					public const string Error01 = "クリップボードへの保存に失敗しました";
				}
				public class CellListAdd 
				{
					public const string Operation01 = "桝リストを指定します";
					public const string Operation02 = "桝リストに追加する桝を指定します";
				}
				public class CellListToChart 
				{
					/// <summary>
					/// The prompt lists the four kinds of table the command accepts: cell list,
					/// diffuser list, refrigerant size table and wiring note table.
					/// </summary>
					public const string Operation01 = "桝リスト、制気口リスト、冷媒サイズ表、配線注記表のいずれかを指定します";
				}
				public class DiffuserListCreate 
				{
					public const string PanelText01 = "表の設定";
					/// <summary>
					/// DiffuserListCreateContext holds the same four combo-box texts in the same
					/// order. They are type 1, type 2, and each type without a box.
					/// </summary>
					public const string ComboBoxText01 = "タイプ１";
					public const string ComboBoxText02 = "タイプ２";
					public const string ComboBoxText03 = "タイプ１(ボックスなし)";
					public const string ComboBoxText04 = "タイプ２(ボックスなし)";
					public const string Operation01 = "リストに追加する制気口を選択します";
					public const string Operation02 = "制気口リストを配置する位置を指定します";
				}
				public class DiffuserListCreateContext 
				{
					public const string PanelText01 = "表の設定";
					public const string ComboBoxText01 = "タイプ１";
					public const string ComboBoxText02 = "タイプ２";
					public const string ComboBoxText03 = "タイプ１(ボックスなし)";
					public const string ComboBoxText04 = "タイプ２(ボックスなし)";
				}
				public class DropDownHiddenLinePurpose 
				{
					public const string Text01 = "隠線処理";
					public const string Text02 = "表示";
					public const string Warning01 = "[用途の優先順位で隠線処理を行う]、[ルート方向で隠線処理を行う]の両方にチェックが入っていません。この設定では[用途優先]で隠線処理を行いません。";
				}
				public class OptionFabricateInsertLength 
				{
					/// <summary>
					/// These are the labels for processing allowances: flare machines 1 and 2,
					/// threading allowance, insertion allowance and flare allowance.
					/// </summary>
					public const string Text01 = "加工代";
					public const string Text02 = "フレアマシン1";
					public const string Text03 = "フレアマシン2";
					public const string Text04 = "ねじ込み代";
					public const string Text05 = "差込み代";
					public const string Text06 = "フレア加工代";
				}
				public class PipeInsertLengthSettings 
				{
					/// <summary>
					/// Text01 begins with の and so acts as a suffix. "冷媒用銅管" followed by Text01
					/// reads "冷媒用銅管の設定".
					/// </summary>
					public const string Text01 = "の設定";
					public const string Text02 = "冷媒用銅管";
					public const string Text03 = "冷媒用継手";
				}
				public class YFabricateNumberingPanel2 
				{
					public const string PanelText01 = "作図方法";
				}
				public class YFabricateNumberingPanel3 
				{
					public const string PanelText01 = "ユニット図の設定";
				}
				public class FabricateNumberingSetName 
				{
					public const string Error01 = "系統名が入力されていません。";
					public const string Error02 = "この系統名は既に使用されています。";
				}
				public class YFabricateNumberDelete 
				{
					public const string Operation01 = "加工情報を削除する管を指定します";
				}
				public class YFabricateNumberingDuct 
				{
					public const string Text01 = "削除";
					public const string PanelText01 = "作図設定";
					public const string Operation01 = "ナンバリングするダクトを指定します";
					public const string Message01 = "加工内容が同じ要素を、系統内で発見しました。同じ番号に変更します。";
					public const string Error01 = "系統名を入力してください。";
					public const string Error02 = "既にナンバリングされた管が指定されました。上書きはできません。";
					public const string Error03 = "同じ系統に、番号が同じで内容の異なる管があります。別の番号を指定してください。";
					/// <summary>
					/// The message says the new number may not be one already in use or a number of
					/// 0 or below.
					/// </summary>
					public const string Error04 = "既に使用されている番号や、0以下の番号には変更できません。";
					/// <summary>
					/// {0} is the system name shown inside square brackets in the deletion
					/// confirmation.
					/// </summary>
					public const string Format01 = "[{0}]系統を完全に削除しますか？";
					/// <summary>
					/// This is a .NET custom numeric format string: # is a digit placeholder and 個
					/// is literal text. 12 formats as "12個", and 0 formats as just "個" because #
					/// drops insignificant zeros.
					/// </summary>
					public const string dataGridViewFormat01 = "#個";
				}
				public class FabricateNumberingDuctTarget 
				{
					public const string PanelText01 = "方法";
				}
				public class FabricateNumberingDuctMask 
				{
					public const string Text01 = "直管";
					public const string Text02 = "角丸キャンバス";
				}
				public class YFabricateNumberDuctDelete 
				{
					public const string Operation01 = "加工情報を削除するダクトを指定します";
				}
				public class OptionUnitChart 
				{
					public const string Text01 = "ユニット図";
				}
				public class CustomPatterns 
				{
					/// <summary>
					/// The filter follows the label|pattern form, and Error01 and Error02 report
					/// that there are no patterns to save or to load.
					/// </summary>
					public const string Text01 = "拡張線種ファイル (*.RebroCustomPatterns)|*.RebroCustomPatterns";
					public const string Text02 = "拡張線種の読み込み";
					public const string Text03 = "拡張線種";
					public const string Text04 = "拡張線種の保存";
					public const string Text05 = "共有の設定";
					public const string Operation01 = "拡張線種を作成します";
					public const string Error01 = "保存する拡張線種がありません。";
					public const string Error02 = "読み込む拡張線種がありません。";
				}
				public class AppendParts 
				{
					public const string Text01 = "追加ファイルセットアップデータ作成";
					public const string Format01 = "{0}個のファイルを登録しました。";
				}
				public class CheckDatabase 
				{
					/// <summary>
					/// Message01 and Message02 mark the start and end of the check. Format01 to
					/// Format05 each take one count. With 3, Format04 reads "空の単線を3個削除しました。"
					/// </summary>
					public const string Message01 = "図面のチェックを開始します。";
					public const string Message02 = "図面のチェックが終了しました。";
					public const string Format01 = "系統管理に設定された不正な要素を{0}個修正しました。";
					public const string Format02 = "空の系統管理を{0}個削除しました。";
					public const string Format03 = "単線に設定された不正な要素を{0}個修正しました。";
					public const string Format04 = "空の単線を{0}個削除しました。";
					public const string Format05 = "レイヤー情報が不正な要素を{0}個削除しました。";
				}
				public class CustomPatternsExport 
				{
					public const string Error01 = "保存する拡張線種がありません。";
				}
				public class CustomPatternsMasterExport 
				{
					public const string Text01 = "共有の設定";
					public const string Error01 = "保存する拡張線種がありません。";
				}
				public class CustomPatternsMasterImport 
				{
					public const string Error01 = "読み込む拡張線種がありません。";
				}
				public class DatabaseCreate 
				{
					public const string Text01 = "新規図面";
					public const string Text02 = "図枠";
					/// <summary>
					/// Each format takes two values. {0} is the usage or layer being created and
					/// {1} is the missing item it refers to, and the text says that item is not
					/// created. With "A" and "B", Format02 reads
					/// "レイヤー「A」に設定されている、用途「B」がないため、このレイヤーは作成されません。"
					/// </summary>
					public const string Format01 = "用途「{0}」に設定されている、材料サブセット「{1}」がないため、この用途は作成されません。";
					public const string Format02 = "レイヤー「{0}」に設定されている、用途「{1}」がないため、このレイヤーは作成されません。";
					public const string Format03 = "レイヤー「{0}」に設定されている、材料サブセット「{1}」がないため、このレイヤーは作成されません。";
				}
			}
		}
	}
}
