namespace ValleLia.Commands.Common
{
	/// <summary>The class is for defining the various elements of the problem text.</summary>
	public class LanguageText
	{
		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class Scale
		{
			public const string PanelText01 = "編集方法";

			public const string Operation01 = "拡大する要素を指定します";

			/// <summary>
			/// Uses the half-width ､ comma. Other prompts use the full-width 、.
			/// </summary>
			public const string Operation02 = "拡大の中心位置を指定した後､リボンの[倍率]を入力し確定(Enter)します";

			public const string Operation03 = "拡大する中心位置を指定します";

			public const string Operation04 = "基準となる位置を指定します";

			public const string Operation05 = "拡大する位置を指定します";

			public const string Operation06 = "リボンの[倍率]を入力し確定(Enter)します";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class Sample
		{
			/// <summary>
			/// The trailing slash is part of the constant. Any caller that matches or splits on
			/// this text depends on it staying.
			/// </summary>
			public const string Message01 = "空文字は設定できません/";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class Move
		{
			/// <summary>
			/// The same text appears in MultiReproduce.Error02 and Paste.Error06. Change all three
			/// together so the connection failure reads alike in every command.
			/// </summary>
			public const string Error02 = "部材または材料サブセットがないため、接続できません";

			public const string ToolTipText01 = "移動する要素を変更します。";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class MultiReproduce
		{
			public const string Error02 = "部材または材料サブセットがないため、接続できません";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class MeasureDivide
		{
			public const string Text01 = "追加";

			public const string Text02 = "指定方法";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class Paste
		{
			public const string PanelText01 = "作図方法";

			public const string PanelText02 = "拡大";

			public const string Text01 = "共有の設定";

			public const string Text02 = "基準点の変更";

			/// <summary>
			/// {0} takes one argument; the text carries a CRLF line break and then a full-width
			/// space (U+3000) that indents the second line, so keep both when rewording.
			/// </summary>
			public const string Format01 = "登録されていない{0}の部材が含まれています。\r\n\u3000必要な部材パックを登録してください。";

			public const string Operation01 = "貼り付ける位置を指定します";

			public const string Error01 = "貼り付けるデータを読み込むことができませんでした。";

			public const string Error02 = "バージョンや言語が異なるレブロに、貼り付けできません。";

			/// <summary>
			/// The text ends with an open parenthesis and never closes it. It reads as a prefix, so
			/// the caller must append the rest, including the closing bracket.
			/// </summary>
			public const string Error03 = "ライブラリからの読み込みに失敗しました。(";

			public const string Error04 = "設備要素が配置できるレイヤーを選んでください。";

			public const string Error06 = "部材または材料サブセットがないため、接続できません";

			public const string Error07 = "Rebro2015で登録した配線要素に設定されている条数記号の材料が貼り付けできませんでした。Rebro2016以降で登録しなおしてください。";

			public const string Error08 = "同じ図面マーカーが無いため、一部のシェイプが貼り付けできませんでした。";

			/// <summary>
			/// Uses a bare LF line break, while Paste.Format01 uses CRLF. Both are kept as written
			/// because the dialog that shows them may treat them differently.
			/// </summary>
			public const string Warning01 = "非表示のレイヤー・フロアに要素が配置されました。\n表示するには、レイヤーは[表示]-[レイヤー一覧]で、フロアはレイアウトを右クリックし[フロアの表示/非表示]で表示状態にしてください。";

			public const string Warning02 = "非表示のレイヤーに要素が配置されました。\n表示するには、[表示]-[レイヤー一覧]で、レイヤーを表示状態にしてください。";

			public const string Warning03 = "非表示のフロアに要素が配置されました。\n表示するには、レイアウトを右クリックし[フロアの表示/非表示]で、フロアを表示状態にしてください。";

			public const string Warning04 = "「部屋に配置する」が選択されていますが、部屋がありません。";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class PasteConnectPanel
		{
			public const string Text01 = "接続方法";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class AdjustConnect
		{
			public const string Text01 = "結合";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class CompositeDrawing
		{
			public const string Message01 = "更新された要素のサイズ記入文字の文字が変わります。";

			public const string Message02 = "\nお手数ですが手動隠線処理を行っている場合、印刷の際には再度、隠線処理をおこなってください。";

			public const string Warning01 = "中国版、英語版の材料が使用されています。続きを作図するには、その言語の基本部材パックの登録が必要です。";

			public const string Text01 = "結合";

			public const string Text02 = "図面の読み込み";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class ModifyOnAxis
		{
			public const string ToolTipText01 = "変形元となる基準点を変更します。";

			public const string Text01 = "選択した部分だけを変更する";

			public const string Text02 = "分割位置を追加する";

			public const string PanelText01 = "作図方法";

			public const string PanelText02 = "編集方法";

			public const string CheckText01 = "スリーブとルートを連動する";

			public const string Operation01 = "変更先の位置を指定します";

			public const string Operation02 = "変更元となる基準点を指定します";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class ModifyPieceMove
		{
			public const string OperationMessage01 = "変更先の位置を指定します";

			public const string PanelText01 = "適用範囲";

			public const string PanelText02 = "編集方法";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class ModifyPieceRotate
		{
			public const string OperationMessage01 = "回転角を指定します";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class ParameterChange
		{
			public const string OperationMessage01 = "参照する要素を選択します";

			public const string Error01 = "変更できないレイヤーが選択されました。";

			public const string Error02 = "シート番号に不正な値が指定されました。";

			public const string Error03 = "シート数を超えるシート番号が指定されました。";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class ChartEdit
		{
			public const string Error01 = "読み取り専用項目のため書き換えできませんでした。";

			/// <summary>
			/// {0} is filled by the caller. Error03 and Error04 look made to build it: each name
			/// quoted with Error03, and the names joined with Error04 as the separator.
			/// </summary>
			public const string Error02 = "変更した表の値が「値変換の設定」にないため、該当する要素のプロパティが更新されませんでした。「値変換の設定」のプロパティ項目{0}を見直してください。";

			/// <summary>
			/// Holds just the Japanese corner brackets around {0}. This is a fragment for building
			/// Error02 and is not shown on its own.
			/// </summary>
			public const string Error03 = "「{0}」";

			/// <summary>
			/// This is the Japanese list separator between items formatted with Error03. Changing
			/// it changes how every joined list in Error02 reads.
			/// </summary>
			public const string Error04 = "、";

			public const string Error05 = "値が不正なため、変更できません。";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class ChartMoveRow
		{
			public const string TrackerText01 = "移動する行を選択します。";

			public const string OperationMessage01 = "表の行を移動します。";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class ChartMoveColumn
		{
			public const string TrackerText01 = "移動する列を選択します。";

			public const string OperationMessage01 = "表の列を移動します。";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class DataLinkChartUpdate
		{
			public const string Text01 = "ファイルから読み込み";

			public const string Error01 = "対象要素が増えたため、シートが追加されました。追加で貼り付ける場合は、「別シートを追加」で追加してください。";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class ModifyMoveWithAuxiliaryPoint
		{
			public const string OperationMessage01 = "変更先の位置を指定します";

			public const string PanelText01 = "適用範囲";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class HyperLink
		{
			public const string OperationMessage01 = "ハイパーリンクを設定する要素を選択してください";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class ImageSetting
		{
			public const string OperationMessage01 = "イメージを設定する要素を選択してください";

			public const string Message01 = "保存するフォルダを選択";

			public const string Message02 = "選択したフォルダに同名のファイルが既に存在します。\n上書きしますか？";

			public const string Message03 = "取り込んだファイルの保存";

			public const string Message04 = "既に同名の設定を持つ要素が存在しますが、続行しますか？";

			public const string Text01 = "イメージの追加";

			public const string Text02 = "絶対";

			public const string Text03 = "相対";

			public const string Text04 = "埋め込み中";

			public const string Text05 = "リンク中";

			public const string Text06 = "ファイルが見つかりません";

			public const string Text07 = "OK後に埋め込みます";

			public const string Text08 = "OK後に埋め込みを解除します";

			public const string Text09 = "ファイルを開く";

			/// <summary>
			/// This is an OpenFileDialog filter in "description|patterns" form. The two halves must
			/// list the same extensions, and a pipe must not appear anywhere else in the text.
			/// </summary>
			public const string Text10 = "イメージファイル (*.bmp;*.jpg;*.gif;*.tif;*.png;*.pdf;*.dxf;*.dwg)|*.bmp;*.jpg;*.gif;*.tif;*.png;*.pdf;*.dxf;*.dwg";

			public const string Text11 = "イメージ";

			/// <summary>
			/// The brackets here are half-width ｢｣ and differ from the 「」 used elsewhere. Keep them
			/// as they are so existing messages stay consistent.
			/// </summary>
			public const string Format01 = "｢{0}｣は別の設定で既に要素に設定されています。";

			/// <summary>
			/// {0} is the number of images that failed to embed. It is filled through string.Format
			/// with an integer count.
			/// </summary>
			public const string Error01 = "{0}件のイメージが埋め込みできませんでした。イメージのパスを確認してください。";

			public const string Error02 = "{0}件のイメージは埋め込み解除できませんでした。";

			public const string Error03 = "項目名が空欄です。";

			public const string Error04 = "パスが空欄です。";

			public const string Error05 = "無効なパスです。";

			public const string Error06 = "ファイルの種類が未対応です。";

			public const string Error07 = "既に同名の設定が存在します。";

			public const string Error08 = "「姿図(ルミナスプランナー)」「姿図(図のみ、ルミナスプランナー)」「姿図(写真、ルミナスプランナー)」は指定できません。";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class Rearrange
		{
			/// <summary>
			/// This message describes a rule that rejects only negative spacing, so zero spacing is
			/// allowed. Keep the wording aligned with whatever check the rearrange command applies.
			/// </summary>
			public const string Error01 = "間隔に0未満の数値は指定できません";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class Alignment
		{
			public const string Panel01 = "揃え";

			public const string Operation01 = "要素の位置を揃えます。";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class OpeningEdit
		{
			public const string Text01 = "追加";

			public const string Text02 = "編集";

			public const string Text03 = "移動・回転";

			public const string Text04 = "削除";

			public const string EditText01 = "辺の移動";

			public const string EditText02 = "頂点の追加";

			public const string EditText03 = "頂点の移動";

			public const string EditText04 = "頂点の削除";

			public const string EditText05 = "円の変更";

			public const string PanelText01 = "種類";

			public const string PanelText02 = "作図方法";

			public const string PanelText03 = "編集方法";

			public const string entityTypeNameText01 = "壁";

			public const string entityTypeNameText02 = "床";

			public const string entityTypeNameText03 = "天井";

			public const string entityTypeNameText04 = "屋根";

			public const string entityTypeNameText05 = "多角形柱";

			public const string commandTypeNameText01 = "開口";

			public const string commandTypeNameText02 = "くり抜き";

			/// <summary>
			/// In ToolTipText and Operation entries, {0} is a placeholder for a name, most likely
			/// one of the commandTypeNameText values. Keep the placeholder when translating.
			/// </summary>
			public const string ToolTipText01 = "{0}を移動します。";

			public const string ToolTipText02 = "{0}を削除します。";

			public const string ToolTipText03 = "移動元となる基準点を変更します。";

			public const string ToolTipText04 = "{0}を回転します。";

			public const string ToolTipText05 = "辺を移動します。";

			public const string ToolTipText06 = "頂点を追加します。";

			public const string ToolTipText07 = "頂点を移動します。";

			public const string ToolTipText08 = "頂点を削除します。";

			public const string ToolTipText09 = "半径を変更します。";

			public const string ToolTipText10 = "回転の中心位置を変更します。";

			public const string ToolTipText11 = "回転の開始角度を変更します。";

			public const string Operation01 = "対角にあたる､もう一方の頂点を指定します";

			public const string Operation02 = "{0}の頂点を指定します";

			public const string Operation03 = "{0}を配置する位置を指定します。リボンの[基準位置]で指定した位置が基準になります";

			public const string Operation04 = "{0}の端点になる位置を指定します";

			public const string Operation05 = "{0}の中心点を指定します";

			public const string Operation06 = "移動する辺を指定します";

			public const string Operation07 = "追加する辺上の頂点を指定します";

			public const string Operation08 = "移動する頂点を指定します";

			public const string Operation09 = "削除する頂点を指定します";

			public const string Operation10 = "変更する円を指定します";

			public const string Operation11 = "変更先の位置を指定します";

			public const string Operation12 = "移動先を指定します";

			public const string Operation13 = "移動元となる基準点を指定します";

			public const string Operation14 = "移動や回転する{0}を指定します";

			public const string Operation15 = "削除する{0}を指定します";

			public const string Operation16 = "回転の中心位置を指定します";

			public const string Operation17 = "回転の開始角度を指定します";

			public const string Operation18 = "回転角を指定します";

			/// <summary>
			/// {0} is the element type name (one of entityTypeNameText01-05) and is used twice. {1}
			/// is the command type name (commandTypeNameText01 or 02). A format call with fewer
			/// than two arguments throws FormatException.
			/// </summary>
			public const string Format01 = "{0}の範囲外、または{0}を分割する場所に{1}を作成する事はできません";

			public const string Format02 = "{0}に開口を開ける事はできません";

			public const string Error01 = "円弧壁に開口を開ける事はできません";

			public const string Error02 = "他の辺と交差した{0}を作成することはできません。";

			/// <summary>
			/// An opening outline needs at least three vertices to be a polygon. {0} receives the
			/// command type name.
			/// </summary>
			public const string Error03 = "3点未満の{0}を作成することはできません。";

			/// <summary>
			/// Unlike Rearrange.Error01, this message rejects zero as well, because an opening of
			/// zero height has no area.
			/// </summary>
			public const string Error04 = "縦に0以下の数値は指定できません。";

			public const string Error05 = "横に0以下の数値は指定できません。";

			public const string Error06 = "直径、もしくは半径に0以下の数値は指定できません。";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class ModuleConvert
		{
			/// <summary>
			/// The ｢確定(Enter)｣ label must match the context-menu item's caption exactly, so that
			/// the prompt names the command the user actually sees.
			/// </summary>
			public const string Operation01 = "配管モジュールに変換する要素を選択し、右クリックの｢確定(Enter)｣を選択します";

			public const string Operation02 = "リンクする要素を選択します";

			public const string Operation03 = "基準要素を選択します";

			public const string Operation04 = "モジュールに追加する要素を選択します";

			public const string Operation05 = "モジュールから解除する要素を選択します";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class ModuleRelease
		{
			public const string Operation01 = "分解する配管モジュールを選択します";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class ModuleSetting
		{
			public const string Operation01 = "設定する配管モジュールを選択します";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class ModuleEdit
		{
			public const string Operation01 = "編集を開始する配管モジュールを選択し、右クリックの｢確定(Enter)｣を選択します";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class DeleteNotUsed
		{
			/// <summary>
			/// {0} is the count of unused view-only elements. The space before it is part of the
			/// wording.
			/// </summary>
			public const string Format01 = "使用されていないビュー専用の要素が {0}個存在します。";

			public const string text01 = "これらの要素を削除して保存しますか？";

			public const string dialogTitle = "未使用要素の削除";

			public const string infoMsg01 = "[使用されていないビュー専用の要素]";

			public const string infoMsg02 = "未使用のビュー[要素数]";

			/// <summary>
			/// The singular and plural suffixes are identical because Japanese counters do not
			/// change with number. Keep both constants so shared count-formatting code can pick one
			/// by count.
			/// </summary>
			public const string infoItemSingularSuffix = "点";

			public const string infoItemPluralSuffix = "点";
		}

		/// <summary>The class is for defining the various elements of the problem text.</summary>
		public class SharedViewportNamesSetting
		{
			public const string noting = "なし";
		}
	}
}
