/*
 * Holds the fixed Japanese user-interface text for drawing and editing commands and for IFC import
 * and export, grouped as nested classes under LanguageText.Commands. There is one leaf class per
 * command, and every member is a public const string, so there are no methods, no shared state and
 * no order of calls. Member names give each string's role: Text and PanelText are panel or control
 * labels, Operation is a step prompt, and Error, Warning and Message are dialog text. ToolTipText
 * and ToolTipMessage are hover help, and names containing Format hold composite-format
 * placeholders. Callers reach a value through its full nested path, for example
 * LanguageText.Commands.General.CrossCreate.Operation01.
 */
namespace ValleLia
{
	/// <summary>
	/// 表示用の文字列定義
	/// </summary>
	public partial class LanguageText
	{
		/// <summary>
		/// ダイアログの文字
		/// </summary>
		public partial class Commands
		{
			public partial class General
			{

				/// <summary>
				/// 十字
				/// </summary>
				public class CrossCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";
					/// <summary>
					/// Prompt for the placement point of a cross. Because these are const fields,
					/// the compiler copies the value into each referencing assembly, so an edit
					/// reaches other assemblies only after they are rebuilt.
					/// </summary>
					public const string Operation01 = "十字を配置する位置を指定します";
					/// <summary>
					/// Rejects a negative length. The value keeps a space after the sentence, and
					/// that space is part of the displayed text.
					/// </summary>
					public const string Error01 = "長さに負の値が指定されました ";

				}
				/// <summary>
				/// 構築線
				/// </summary>
				public class XlineCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";
					/// <summary>
					/// The two prompts follow the order of input: the centre point is asked for
					/// first (Operation01), then a point the line passes through (Operation02).
					/// </summary>
					public const string Operation01 = "構築線の中心点を指定します";
					public const string Operation02 = "構築線が通過する位置を指定します";
					/// <summary>
					/// Shown when the second point equals the first. Two identical points cannot
					/// fix the direction of a line through them, so this is the only input case the
					/// class names as invalid.
					/// </summary>
					public const string Error01 = "1点目と2点目を同じ位置にする事は出来ません。";
				}
				/// <summary>
				/// オフセット
				/// </summary>
				public class Offset
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";
					/// <summary>
					/// Written with full-width parentheses inside half-width corner brackets,
					/// ｢確定（Enter）｣. TileCreate and PaintAreaCreate write the same button with
					/// half-width parentheses, so a text search for one form will not find the
					/// other.
					/// </summary>
					public const string Operation01 = "オフセットする線､円弧を選択して､右クリックの｢確定（Enter）｣を選択します";
					public const string Operation02 = "オフセットする方向を指定します";

				}
				
				/// <summary>
				/// 平行線
				/// </summary>
				public class ParallelLineCreate
				{
					/// <summary>
					/// This class has no Text01 panel label, unlike most of its neighbours. The
					/// three prompts run in input order: choose the reference segment, then the
					/// start point, then the end point.
					/// </summary>
					public const string Operation01 = "線分を選択します";
					public const string Operation02 = "平行線の始点を指定します";
					public const string Operation03 = "平行線の終点を指定します";

				}
				/// <summary>
				/// 垂線
				/// </summary>
				public class PerpendicularCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";
					/// <summary>
					/// The same three-step sequence as ParallelLineCreate (segment, start point,
					/// end point), with the nouns changed to 垂線, the perpendicular.
					/// </summary>
					public const string Operation01 = "線分を選択します";
					public const string Operation02 = "垂線の始点を指定します";
					public const string Operation03 = "垂線の終点を指定します";

				}
				/// <summary>
				/// 円
				/// </summary>
				public class CircleCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";
					/// <summary>
					/// The suffixes do not follow the input order. In the
					/// two-point-on-circumference mode, Operation04 asks for the first point and
					/// Operation03 for the other one.
					/// </summary>
					public const string Operation01 = "円周上の位置を指定します";
					public const string Operation02 = "円の中心点を指定します";
					public const string Operation03 = "円周上の位置を２ヶ所､指定します。もう一方の位置を指定します";
					public const string Operation04 = "円周上の位置を２ヶ所､指定します。最初の位置を指定します";
					public const string Operation05 = "円の向きを指定します";
					public const string Operation06 = "通過する２点を指定します";
					/// <summary>
					/// Shown when a circle of the entered diameter cannot pass through both picked
					/// points. With diameter 10 and points 12 apart, the check fails; at 10 apart
					/// or less a circle fits.
					/// </summary>
					public const string Error01 = "２点の距離が直径を超えています";


				}
				/// <summary>
				/// 矩形
				/// </summary>
				public class RectangleCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";
					/// <summary>
					/// Operation01 asks for the opposite corner, which is the second step.
					/// Operation02 (a corner) and Operation03 (the centre) are the alternative
					/// first-step prompts.
					/// </summary>
					public const string Operation01 = "対角にあたる､もう一方の頂点を指定します";
					public const string Operation02 = "矩形の頂点を指定します";
					public const string Operation03 = "矩形の中心点を指定します";
				}
				/// <summary>
				/// 正多角形
				/// </summary>
				public class RegularPolygonCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";
					/// <summary>
					/// Three prompts, one for each way of fixing the polygon: by a vertex, by the
					/// centre, or by the position of a side.
					/// </summary>
					public const string Operation01 = "正多角形の頂点を指定します";
					public const string Operation02 = "正多角形の中心点を指定します";
					public const string Operation03 = "正多角形の辺の位置を指定します";
				}
				/// <summary>
				/// フィレット (一括)
				/// </summary>
				public class Trimming
				{
					/// <summary>
					/// The single prompt asks for two straight lines to fillet; this batch variant
					/// has no confirm step in its text.
					/// </summary>
					public const string Operation01 = "フィレットする直線を２本選択します";
				}
				/// <summary>
				/// フィレット
				/// </summary>
				public class TrimmingRadius
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";
					/// <summary>
					/// Operation01 asks only for the right-click confirmation. Operation02 combines
					/// choosing the two lines with that confirmation.
					/// </summary>
					public const string Operation01 = "右クリックの｢確定（Enter）｣を選択します";
					public const string Operation02 = "フィレットする直線を２本選択して、右クリックの｢確定（Enter）｣を選択します";
				}
				/// <summary>
				/// 分割
				/// </summary>
				public class DivideTwoPoint
				{
					/// <summary>
					/// First choose the line or arc and confirm it. Operation02 then takes two
					/// points that bound the part to erase.
					/// </summary>
					public const string Operation01 = "一部分を消去する線、円弧を選択して、右クリックの｢確定（Enter）｣を選択します";
					public const string Operation02 = "消去する範囲を２点で指定します";

				}
				/// <summary>
				/// 範囲指定
				/// </summary>
				public class LumpTrimming
				{
					/// <summary>
					/// The panel label here is 基準 (reference) rather than the 作図方法 used by most
					/// drawing commands. The prompts cover picking lines to trim, a reference point
					/// and a reference line.
					/// </summary>
					public const string Text01 = "基準";
					public const string Operation01 = "トリミングする直線を選択して、右クリックの｢確定（Enter）｣を選択します";
					public const string Operation02 = "基準点を指定します";
					public const string Operation03 = "基準とする直線を選択します";

				}
				/// <summary>
				/// 線への変更
				/// </summary>
				public class ChangeLineArrowed
				{
					/// <summary>
					/// The two prompts cover opposite conversions: Operation01 turns an arrow into
					/// a plain line, and Operation02 turns a line into an arrow.
					/// </summary>
					public const string Operation01 = "線に変換したい矢印を選択します";
					public const string Operation02 = "矢印に変換したい線を選択します";

				}
				/// <summary>
				/// 矢印線
				/// </summary>
				public class LineArrowedCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";
					/// <summary>
					/// Besides asking for the end point, the prompt explains angle snapping: Ctrl
					/// applies the ribbon's coordinate correction and holding Shift fixes it for
					/// the moment. SteelCreate.OperationFormat03 repeats this wording.
					/// </summary>
					public const string Operation01 = "矢印の終点を指定します。角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします";
					public const string Operation02 = "矢印の始点を指定します";

				}
				/// <summary>
				/// 立方体
				/// </summary>
				public class CubeCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";


				}
				/// <summary>
				/// 八角柱
				/// </summary>
				public class OctagonPrismCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";
					/// <summary>
					/// The chamfer must be at least 0 and less than half of both the height and the
					/// width. For a 100 × 60 shape, 30 is rejected because it is half of 60, while
					/// 29 passes both limits.
					/// </summary>
					public const string Error01 = "面取りに縦または横の1/2以上の数値は指定できません";
					/// <summary>
					/// Paired with Error01: together they enforce the lower bound of zero on the
					/// chamfer value.
					/// </summary>
					public const string Error02 = "面取りに0未満の数値は指定できません";
				}
				/// <summary>
				/// 斜角部があるもの
				/// </summary>
				public class CubeLeanCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";

				}
				/// <summary>
				/// 袖がついたもの
				/// </summary>
				public class CubeBendCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";

				}
				/// <summary>
				/// アンカー筋の先っちょ部分が3パターンあるものの作図
				/// </summary>
				public class CubeVariousCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";
				}
				/// <summary>
				/// 三角柱
				/// </summary>
				public class TrianglePrismCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";
				}
				/// <summary>
				/// 正多角柱
				/// </summary>
				public class RegularPrismCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";

				}
				/// <summary>
				/// 立方体と円筒の組み合わせ
				/// </summary>
				public class CubeCylinderCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";

				}
				/// <summary>
				/// 円筒形(ドーナツを作成可能) 
				/// </summary>
				public class CylinderCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";
				}
				/// <summary>
				/// 樽形
				/// </summary>
				public class CylinderBarrelCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";
				}
				/// <summary>
				/// 膨らみのある円筒
				/// </summary>
				public class CylinderSwellCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";
				}
				/// <summary>
				/// くびれのある円筒
				/// </summary>
				public class CylinderPenneCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";
				}
				/// <summary>
				/// 楕円柱
				/// </summary>
				public class EllipticCylinderCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";

				}
				/// <summary>
				/// 円柱を半分の角度で作成したもの
				/// </summary>
				public class CylinderHalfCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";

				}
				/// <summary>
				/// 袖があるもの
				/// </summary>
				public class CylinderBendCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";

				}
				/// <summary>
				/// アンカー筋の先っちょ部分が3パターンある形状
				/// </summary>
				public class CylinderVariousCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";
				}
				/// <summary>
				/// レンズ形状
				/// </summary>
				public class LensCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";

				}
				/// <summary>
				/// 直部がありその上に半球がある形状
				/// </summary>
				public class EllipsoidHalfCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";
					/// <summary>
					/// The straight part must be at least 0 and less than the total height, so some
					/// height remains above it. With a height of 50, 50 is rejected and 49.9 is
					/// accepted.
					/// </summary>
					public const string Error01 = "直部長さに0未満の数値は指定できません";
					public const string Error02 = "直部長さに高さ以上の数値は指定できません";
				}
				/// <summary>
				/// 境界三角形
				/// </summary>
				public class TriangleFaceCreate
				{
					/// <summary>
					/// A single prompt asking for all three vertices of the triangle.
					/// </summary>
					public const string Operation01 = "三角形の頂点を３ヶ所､指定します";
				}
				/// <summary>
				/// ポリメッシュ
				/// </summary>
				public class PolygonMeshCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";
					/// <summary>
					/// One prompt per mesh-editing mode, covering faces, edges and points.
					/// Operation01 and Operation10 add a face from four points and from two points
					/// respectively.
					/// </summary>
					public const string Operation01 = "４点を指定して面を追加します";
					public const string Operation02 = "面を追加する辺を選択します";
					public const string Operation03 = "削除する点を選択します";
					public const string Operation04 = "移動する点を選択します";
					public const string Operation05 = "稜線の表示状態を変更する辺を選択します";
					public const string Operation06 = "面の表裏を反転する面を選択します";
					public const string Operation07 = "削除する面を選択します";
					public const string Operation08 = "結合する２つの面が接する辺を選択します";
					public const string Operation09 = "面を追加する２つの辺を選択します";
					public const string Operation10 = "２点を指定して面を追加します";

					/// <summary>
					/// Tooltip suffixes do not line up with Operation suffixes. For example,
					/// ToolTipText03 is for adding a point, while Operation01 is the prompt for
					/// adding a face.
					/// </summary>
					public const string ToolTipText01 = "点を削除します。";
					public const string ToolTipText02 = "点を移動します。";
					public const string ToolTipText03 = "点を追加します。";
					public const string ToolTipText04 = "稜線を変更します。";
					public const string ToolTipText05 = "面を結合をします。";
					public const string ToolTipText06 = "面を追加します。";
					public const string ToolTipText07 = "面を反転します。";
					public const string ToolTipText08 = "面を削除します。";
					/// <summary>
					/// ポリメッシュ編集　説明ダイアログのテキスト
					/// </summary>
					public const string ToolTipText09 = " : ";

					/// <summary>
					/// Composite format with one placeholder; string.Format(Format01, 7) gives "
					/// 端点(7) ". The spaces at both ends are part of the value.
					/// </summary>
					public const string Format01 = " 端点({0}) ";
					/// <summary>
					/// Needs two arguments; string.Format(Format02, 3, 4) gives " 線上点(3)(4) ".
					/// Passing fewer arguments than placeholders makes string.Format throw a
					/// FormatException.
					/// </summary>
					public const string Format02 = " 線上点({0})({1}) ";
					public const string Format03 = " 面({0}) ";

				}
				
				/// <summary>
				/// 新雲
				/// </summary>
				public class CloudMarkCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "作図方法";
					/// <summary>
					/// The numbering runs backwards against the input order: Operation02 asks for
					/// the first diagonal corner of the inner rectangle, and Operation01 asks for
					/// the second.
					/// </summary>
					public const string Operation01 = "雲の内側に長方形があると考えて､その対角点を２ヶ所､指定します。２点目を指定します";
					public const string Operation02 = "雲の内側に長方形があると考えて､その対角点を２ヶ所､指定します。１点目を指定します";
					/// <summary>
					/// Operation03 is the continuous-line mode, which takes corners one after
					/// another. Operation04 is the polygon mode, which needs at least three
					/// vertices.
					/// </summary>
					public const string Operation03 = "同じ幅の雲を連続線のように描きます。コーナーの位置を指定します";
					public const string Operation04 = "雲の内側に多角形があると考えて､その頂点を３ヶ所以上､指定します";

				}
				/// <summary>
				/// タイル
				/// </summary>
				public class TileCreate
				{
					/// <summary>
					/// パネルのテキスト 座標指定
					/// </summary>
					public const string Text01 = "座標指定";
					/// <summary>
					/// パネルのテキスト 要素選択
					/// </summary>
					public const string Text02 = "要素選択";
					/// <summary>
					/// パネルのテキスト 作図方法
					/// </summary>
					public const string Text03 = "作図方法";
					/// <summary>
					/// ダイアログ文字 作図する基準位置を指定します。
					/// </summary>
					public const string Operation01 = "作図する基準位置を指定します。";
					/// <summary>
					/// ダイアログ文字 領域となる要素を順に選択して､右クリックの｢確定(Enter)｣を選択します。
					/// </summary>
					public const string Operation02 = "領域となる要素を順に選択して､右クリックの｢確定(Enter)｣を選択します。";
					/// <summary>
					/// ダイアログ文字 作図する領域を指定します。
					/// </summary>
					public const string Operation03 = "作図する領域を指定します。";
				}
				/// <summary>
				/// タイルの指定方法
				/// </summary>
				public class TileCreateMode
				{
					/// <summary>
					/// パネルのテキスト 指定方法用
					/// </summary>
					public const string Text01 = "指定方法";
				}

				/// <summary>
				/// ペイント
				/// </summary>
				public class PaintAreaCreate
				{
					/// <summary>
					/// パネルのテキスト 座標指定
					/// </summary>
					public const string Text01 = "座標指定";
					/// <summary>
					/// パネルのテキスト 要素選択
					/// </summary>
					public const string Text02 = "要素選択";
					/// <summary>
					/// パネルのテキスト 作図方法
					/// </summary>
					public const string Text03 = "作図方法";
					/// <summary>
					/// Operation01 uses the same element-selection wording as
					/// TileCreate.Operation02. Operation02 asks for at least three vertices, the
					/// fewest that enclose an area.
					/// </summary>
					public const string Operation01 = "領域となる要素を順に選択して､右クリックの｢確定(Enter)｣を選択します。";
					public const string Operation02 = "領域の頂点を３点以上､指定します";
					/// <summary>
					/// Error01 asks the user to choose paint or hatching; Error02 reports that the
					/// hatch pitch is invalid.
					/// </summary>
					public const string Error01 = "ペイントかハッチングを選択してください。";
					public const string Error02 = "ハッチングのピッチが正しくありません。";
				}
				/// <summary>
				/// 塗り領域
				/// </summary>
				public class PaintAreaCreateMode
				{
					/// <summary>
					/// パネルのテキスト 指定方法用
					/// </summary>
					public const string Text01 = "指定方法";

				}
				/// <summary>
				/// 表
				/// </summary>
				public class ChartCreate
				{
					/// <summary>
					/// パネルのテキスト 作図方法
					/// </summary>
					public const string Text01 = "作図方法";
					/// <summary>
					/// This is named Message, not Operation. It asks for text whose formatting the
					/// new table should copy, and Operation01 asks where to place the table.
					/// </summary>
					public const string Message01 = "書式を参照する文字を選択します";
					public const string Operation01 = "表を配置する位置を指定します";

				}
				/// <summary>
				/// 表
				/// </summary>
				public class ChartCreateContext
				{
					/// <summary>
					/// コンテキストメニュー内 パネルのテキスト 作図方法
					/// </summary>
					public const string Text01 = "作図方法";
				}
				/// <summary>
				/// 鋼材Popup Toolbarの名称。
				/// </summary>
				public class SteelCreate
				{
					/// <summary>
					/// Popup Toolbarのラベル名称
					/// </summary>
					public const string Text01 = "H 形鋼";
					/// <summary>
					/// Popup Toolbarのラベル名称
					/// </summary>
					public const string Text02 = "山形鋼";
					/// <summary>
					/// Popup Toolbarのラベル名称
					/// </summary>
					public const string Text03 = "溝形鋼";
					/// <summary>
					/// Popup Toolbarのラベル名称
					/// </summary>
					public const string Text04 = "T 形鋼";
					/// <summary>
					/// Popup Toolbarのラベル名称
					/// </summary>
					public const string Text05 = "I 形鋼";
					/// <summary>
					/// Popup Toolbarのラベル名称
					/// </summary>
					public const string Text06 = "角パイプ";
					/// <summary>
					/// Popup Toolbarのラベル名称
					/// </summary>
					public const string Text07 = "角鋼";
					/// <summary>
					/// Popup Toolbarのラベル名称
					/// </summary>
					public const string Text08 = "丸鋼";
					/// <summary>
					/// Popup Toolbarのラベル名称
					/// </summary>
					public const string Text09 = "平鋼";
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text10 = "鋼材の種類";
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text11 = "鋼材";
					/// <summary>
					/// Composite format whose {0} takes a steel name.
					/// string.Format(OperationFormat01, Text01) gives "H 形鋼を配置する位置を指定します".
					/// </summary>
					public const string OperationFormat01 = "{0}を配置する位置を指定します";
					public const string OperationFormat02 = "{0}の始点を指定します";
					/// <summary>
					/// The same angle-correction guidance as LineArrowedCreate.Operation01, with
					/// {0} in place of 矢印.
					/// </summary>
					public const string OperationFormat03 = "{0}の終点を指定します。角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします";
					/// <summary>
					/// Shown when the two heights entered are equal.
					/// </summary>
					public const string Error01 = "同じ高さは指定できません。";
				}
				/// <summary>
				/// Labels for the placement options. ToolTipText01 to 05 are alignments (left,
				/// centre, right, near, far), 06 sets the blade direction, and 07 to 09 are
				/// end-correction choices.
				/// </summary>
				public class SteelCreateAngle
				{
					public const string Text01 = "作図方法";
					public const string ToolTipText01 = "左揃え";
					public const string ToolTipText02 = "中心揃え";
					public const string ToolTipText03 = "右揃え";
					public const string ToolTipText04 = "手前揃え";
					public const string ToolTipText05 = "奥揃え";
					public const string ToolTipText06 = "刃の向き";
					public const string ToolTipText07 = "補正なし";
					public const string ToolTipText08 = "端部を伸縮";
					public const string ToolTipText09 = "端部をカット";
					/// <summary>
					/// 鋼材作図ツールチップテキスト
					/// </summary>
					public const string ToolTipMessage01 = "平面、断面に関わらず、左側を基準とします。";
					/// <summary>
					/// The ToolTipMessage suffixes match the ToolTipText suffixes. For example,
					/// ToolTipMessage02 explains the centre alignment that ToolTipText02 names.
					/// </summary>
					public const string ToolTipMessage02 = "中心を基準とします。";
					public const string ToolTipMessage03 = "平面、断面に関わらず、右側を基準とします。";
					public const string ToolTipMessage04 = "平面では天端、断面では手前側の端を基準とします。";
					public const string ToolTipMessage05 = "平面では下端、断面では奥側の端を基準とします。";
					public const string ToolTipMessage06 = "作図時の刃の向きを設定します。";
					/// <summary>
					/// End correction applies only when drawing continuously. 07 does no
					/// correction, 08 extends the previous member at a right-angle turn, 09 extends
					/// the following member, and 10 cuts the ends of both members.
					/// </summary>
					public const string ToolTipMessage07 = "連続で作図時に接続するための端部補正をしません。";
					public const string ToolTipMessage08 = "連続で作図時に直角で折り返したとき、前鋼材の端部を伸ばして接続します。";
					public const string ToolTipMessage09 = "連続で作図時に直角で折り返したとき、後鋼材の端部を伸ばして接続します。";
					public const string ToolTipMessage10 = "連続で作図時に折り返したとき、前後鋼材の端部をカットして接続します。";

				}
				/// <summary>
				/// プレート
				/// </summary>
				public class SupportCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "部材の変更";
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text02 = "基準点の変更";
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text03 = "基準点のリセット";
					/// <summary>
					/// パネルのテキスト 
					/// 「ガセットプレートの配置」
					/// </summary>
					public const string Text04 = "の配置";
					/// <summary>
					/// ダイアログのテキスト 「ガセットプレートの配置」
					/// </summary>
					public const string Text05 = "画面上にある水色の四角点は図形の配置基準点です。画面上の円点をクリックする事で配置基準点を変更できます。";
					/// <summary>
					/// ダイアログのテキスト 「リブプレート(四角)の配置」、「リブプレート(三角)の配置」
					/// </summary>
					public const string Text06 = "画面上にある水色の四角点は図形の配置基準点です。";


					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text07 = "部材の変更";
					/// <summary>
					/// ComboBox : プレート種類
					/// </summary>
					public const string ComboBoxText01 = "平面";
					/// <summary>
					/// ComboBox : プレート種類
					/// </summary>
					public const string ComboBoxText02 = "正面";
					/// <summary>
					/// ComboBox : プレート種類
					/// </summary>
					public const string ComboBoxText03 = "右面";
					/// <summary>
					/// ComboBox : プレート種類
					/// </summary>
					public const string ComboBoxText04 = "左面";
					/// <summary>
					/// ComboBox : プレート種類
					/// </summary>
					public const string ComboBoxText05 = "背面";
					/// <summary>
					/// ComboBox : プレート種類
					/// </summary>
					public const string ComboBoxText06 = "裏面";
					/// <summary>
					/// ComboBox : プレート種類
					/// </summary>
					public const string ComboBoxText07 = "右前面";
					/// <summary>
					/// ComboBox : プレート種類
					/// </summary>
					public const string ComboBoxText08 = "左前面";
					/// <summary>
					/// ComboBox : プレート種類
					/// </summary>
					public const string ComboBoxText09 = "右後面";
					/// <summary>
					/// ComboBox : プレート種類
					/// </summary>
					public const string ComboBoxText10 = "左後面";

					/// <summary>
					/// メニューのテキスト
					/// </summary>
					public const string MenuText01 = "ガセットプレート";
					/// <summary>
					/// MenuText02 to MenuText07 continue the plate menu started by MenuText01,
					/// going from rectangular and triangular rib plates to brackets and hanger and
					/// support fittings.
					/// </summary>
					public const string MenuText02 = "リブプレート(四角)";

					public const string MenuText03 = "リブプレート(三角)";
					public const string MenuText04 = "ブラケット";
					public const string MenuText05 = "支持金具";
					public const string MenuText06 = "吊り金具";
					public const string MenuText07 = "竪管支持金具";
					/// <summary>
					/// A single generic message for an invalid entry; it does not say which field
					/// is at fault.
					/// </summary>
					public const string Error01 = "不正な入力値が存在します。";
					public const string Operation01 = "プレートを配置する位置を指定します";
					public const string Operation02 = "配管架台を配置する位置を指定します";
					/// <summary>
					/// string.Format(Format01, MenuText01) gives "ガセットプレートの配置". Text04 holds only
					/// the suffix "の配置", which yields the same text when placed after a menu name.
					/// </summary>
					public const string Format01 = "{0}の配置";
				}
				/// <summary>
				/// ブラケット
				/// </summary>
				public class BracketCreate
				{
					/// <summary>
					/// ComboBox 山形鋼
					/// </summary>
					public const string Text01 = "山形鋼";
					/// <summary>
					/// ComboBox 溝形鋼
					/// </summary>
					public const string Text02 = "溝形鋼";
					/// <summary>
					/// GroupBoxラベル 横
					/// </summary>
					public const string Text03 = "横";
					/// <summary>
					/// GroupBoxラベル 横
					/// </summary>
					public const string Text04 = "横1";
					/// <summary>
					/// GroupBoxラベル 鋼材
					/// </summary>
					public const string Text05 = "鋼材";
				}
				/// <summary>
				/// ガセット　リブ四角　リブ三角
				/// </summary>
				public class PlateCreate
				{
					/// <summary>
					/// GroupBoxラベル 縦
					/// </summary>
					public const string Text01 = "縦";
					/// <summary>
					/// GroupBoxラベル 横
					/// </summary>
					public const string Text02 = "横";
					/// <summary>
					/// GroupBoxラベル 縦
					/// </summary>
					public const string Text03 = "縦1";
					/// <summary>
					/// GroupBoxラベル 横
					/// </summary>
					public const string Text04 = "横1";
				}
				/// <summary>
				/// ExcelPaste
				/// </summary>
				public class ExcelPaste
				{
					/// <summary>
					/// Error01 is shown when the spreadsheet data cannot be read from the
					/// clipboard. Operation01 then asks where to paste the table.
					/// </summary>
					public const string Error01 = "クリップボードからExcelのデータを読み込むことができませんでした。";
					public const string Operation01 = "表を貼り付ける位置を指定します";
				}
				/// <summary>
				/// Text02 to Text05 name cell alignments, and Text07 to Text12 are the 文字列 label,
				/// the φ mark and counter suffixes. Text06 and Error01 each end in an opening
				/// parenthesis that has no closing one within the constant.
				/// </summary>
				public class ChartFormat
				{
					public const string Text01 = "選択方法";
					public const string Text02 = "標準";
					public const string Text03 = "なし";
					public const string Text04 = "均等割り付け";
					public const string Text05 = "均等割り付け(インデント)";
					public const string Text06 = "不明な書式(";
					public const string Text07 = "文字列";
					public const string Text08 = "φ";
					public const string Text09 = "個";
					public const string Text10 = "台";
					public const string Text11 = "本";
					public const string Text12 = "ヶ";
					public const string Operation01 = "書式を変更する表のセルを指定します";
					public const string Error01 = "罫線の表示に失敗しました。(";
					public const string Error02 = "書式名を指定してください。";
					/// <summary>
					/// The \n splits the message into two lines: the name is already registered,
					/// and a different name is needed.
					/// </summary>
					public const string Error03 = "指定した書式名は既に登録されています。\n違う書式名を設定して下さい。";
				}
				/// <summary>
				/// ゾーン
				/// 作成ダイアログなど
				/// </summary>
				public class ZoneCreate
				{
					/// <summary>
					/// Both prompts state that a zone cannot be entered from a section view.
					/// Operation01 takes two diagonal corners of a rectangle in plan, and
					/// Operation02 takes vertices one by one.
					/// </summary>
					public const string PanelText01 = "作図方法";
					public const string Operation01 = "ゾーンの対角点になる位置を２ヶ所、指定します。平面から見た矩形の頂点を指定します。(断面ビューからの指定はできません)";
					public const string Operation02 = "ゾーンの頂点を指定します。(断面ビューからの指定はできません)";
					/// <summary>
					/// Error01 rejects outlines whose edges cross each other. Error02 rejects
					/// outlines with fewer than three points, which cannot enclose an area. Error03
					/// is a general failure message.
					/// </summary>
					public const string Error01 = "他の辺と交差したゾーンを作成することはできません。";
					public const string Error02 = "3点未満のゾーンを作成することはできません。";
					public const string Error03 = "ゾーンを作成できませんでした。";
				}
				public class ZoneCreateSetting
				{
					/// <summary>
					/// Short labels for the zone settings panel and its construction-category field
					/// (施工区分).
					/// </summary>
					public const string PanelText01 = "ゾーン";
					public const string Text01 = "施工区分";
				}
				/// <summary>
				/// ゾーン定義
				/// </summary>
				public class ZoneSetting
				{
					public const string Text01 = "ゾーン種類の追加";
					public const string Text02 = "種類";
					public const string Text03 = "ゾーン種類の削除";
					public const string Text04 = "「図面の初期値」から読み込む";
					public const string Text05 = "「図面の初期値」に保存する";
					/// <summary>
					/// A filter in the description|pattern form used by file dialogs. The bar
					/// between the two parts must remain.
					/// </summary>
					public const string Text06 = "ゾーン定義ファイル (*.RebroZoneDefine)|*.RebroZoneDefine";
					public const string Text07 = "ゾーン定義の読み込み";
					public const string Text08 = "ゾーン定義の保存";
					public const string Text09 = "名前の変更";
					public const string Text10 = " - コピー";
					public const string Text11 = "ゾーンの削除";
					/// <summary>
					/// Message01 warns that deleting a zone name removes every placed zone with
					/// that name, and Message02 does the same for a zone kind. The \n starts the
					/// question on a second line.
					/// </summary>
					public const string Message01 = "図面に配置された、この名称のゾーンはすべて削除されます。\nゾーンを削除しますか？";
					public const string Message02 = "図面に配置された、この種類のゾーンはすべて削除されます。\nゾーンを削除しますか？";
					public const string Message03 = "ゾーン種類を削除しますか？";
					/// <summary>
					/// Message04 and Message05 warn about a full overwrite in opposite directions:
					/// loading every kind from the drawing defaults, or saving every kind to them.
					/// </summary>
					public const string Message04 = "現在の内容を破棄し、すべての種類を図面の初期値から読み込みます。";
					public const string Message05 = "図面の初期値の内容をすべて破棄し、すべての種類を図面の初期値に保存します。";
					public const string Message06 = "同じ名前のゾーン種類があります。上書きしますか？";
					public const string Message07 = "指定されたゾーン定義ファイルが読み込めませんでした。";
					public const string Error01 = "すでに同じ名称の項目があります。";
					public const string Error02 = "ゾーン定義ファイルに保存できませんでした。";
				}
				/// <summary>
				/// ゾーン移動
				/// </summary>
				public class ZoneMoveLine
				{
					public const string PanelText01 = "作図方法";
				}
				/// <summary>
				/// ゾーン編集
				/// </summary>
				public class ZoneModifyEdge
				{
					public const string PanelText01 = "作図方法";
				}
				/// <summary>
				/// ペイント編集
				/// </summary>
				public class PaintAreaEdit
				{
					/// <summary>
					/// The tooltips cover editing a paint region's edges and vertices and splitting
					/// the region. The Operation suffixes go from 09 straight to 11, so Operation10
					/// does not exist in this class.
					/// </summary>
					public const string PanelText01 = "編集方法";

					public const string ToolTipText01 = "辺を移動します。";
					public const string ToolTipText02 = "頂点を追加します。";
					public const string ToolTipText03 = "頂点を曲線に変更します。";
					public const string ToolTipText04 = "頂点を直線に変更します。";
					public const string ToolTipText05 = "頂点を削除します。";
					public const string ToolTipText06 = "頂点を移動します。";
					public const string ToolTipText07 = "塗り領域を分割します。";

					public const string Operation01 = "移動する辺を指定します";
					public const string Operation02 = "移動する位置を指定します";
					public const string Operation03 = "移動する頂点をクリックもしくは矩形範囲で指定します";
					public const string Operation04 = "分割する頂点を２点指定します";
					public const string Operation05 = "２点目の頂点を指定します";
					public const string Operation06 = "削除する頂点をクリックもしくは矩形範囲で指定します";
					public const string Operation07 = "曲線に変更する頂点をクリックもしくは矩形範囲で指定します";
					public const string Operation08 = "直線に変更する頂点をクリックもしくは矩形範囲で指定します";
					public const string Operation09 = "頂点を追加する辺を指定します";
					public const string Operation11 = "追加する線または、領域が閉じられていないポリラインを選択します";
					public const string Operation12 = "結合する塗り領域を選択します";

					/// <summary>
					/// Error01 and Error03 hold the same sentence but are separate constants, so
					/// editing one leaves the other unchanged. Both refuse a deletion that would
					/// leave fewer than three vertices.
					/// </summary>
					public const string Error01 = "頂点の数が3より少なくなるので、削除できません";
					public const string Error02 = "一致する辺が存在しないので、結合できません";
					public const string Error03 = "頂点の数が3より少なくなるので、削除できません";
					/// <summary>
					/// Splitting needs two vertices. Choosing a second vertex next to the first is
					/// refused.
					/// </summary>
					public const string Error04 = "1点目と隣接する点で分割することはできません";
				}
				/// <summary>
				/// 編集
				/// </summary>
				public class PolylineEdit
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string PanelText01 = "編集方法";
					/// <summary>
					/// パネルのテキスト 辺の移動
					/// </summary>
					public const string Text01 = "辺の移動";
					/// <summary>
					/// パネルのテキスト 頂点の移動
					/// </summary>
					public const string Text02 = "頂点の移動";
					/// <summary>
					/// パネルのテキスト 頂点の追加
					/// </summary>
					public const string Text03 = "頂点の追加";
					/// <summary>
					/// パネルのテキスト 頂点の削除
					/// </summary>
					public const string Text04 = "頂点の削除";
					/// <summary>
					/// パネルのテキスト 分割
					/// </summary>
					public const string Text05 = "分割";
					/// <summary>
					/// パネルのテキスト 結合
					/// </summary>
					public const string Text06 = "結合";
					/// <summary>
					/// The tooltips follow the order of the Text01 to Text05 panel labels (edge
					/// move, vertex move, add, delete, split). The Operation suffixes skip 05 and
					/// 06.
					/// </summary>
					public const string ToolTipText01 = "辺を移動します。";
					public const string ToolTipText02 = "頂点を移動します。";
					public const string ToolTipText03 = "頂点を追加します。";
					public const string ToolTipText04 = "頂点を削除します。";
					public const string ToolTipText05 = "頂点を分割します。";
					public const string Operation01 = "変更先の位置を指定します";
					public const string Operation02 = "移動する辺を指定します";
					public const string Operation03 = "移動する位置を指定します";
					public const string Operation04 = "移動する頂点をクリックもしくは矩形範囲で指定します";
					public const string Operation07 = "削除する頂点をクリックもしくは矩形範囲で指定します";
					/// <summary>
					/// Operation08 asks for the two vertices to split at and Operation09 for a
					/// single vertex. Error02 refuses a second vertex next to the first.
					/// </summary>
					public const string Operation08 = "分割する２点の頂点を指定します";
					public const string Operation09 = "分割する頂点を指定します";
					public const string Operation10 = "結合するポリライン、線を選択します";
					/// <summary>
					/// ダイアログテキスト ポリラインの形状を維持できなくなるため、削除することはできません。
					/// </summary>
					public const string Error01 = "ポリラインの形状を維持できなくなるため、削除することはできません。";
					/// <summary>
					/// ダイアログテキスト 1点目と隣接する点で分割することはできません。
					/// </summary>
					public const string Error02 = "1点目と隣接する点で分割することはできません。";
					/// <summary>
					/// ダイアログテキスト ポリラインの形状を維持できなくなるため、分割することはできません。
					/// </summary>
					public const string Error03 = "ポリラインの形状を維持できなくなるため、分割することはできません。";

				}
				/// <summary>
				/// 文字置換
				/// </summary>
				public class TextReplace
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string PanelText01 = "文字の置換";

					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "現在のレイアウトのみ検索する";
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text02 = "カレントビューのみ検索する";
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text03 = "文字の置換";

					/// <summary>
					/// ダイアログのテキスト
					/// </summary>
					public const string Message01 = "検索が終了しました。";
					/// <summary>
					/// ダイアログのテキスト
					/// </summary>
					public const string MessageFormat01 = "{0}個の文字を置換しました。";
					/// <summary>
					/// The four prompts match the four search scopes: the selection, the whole
					/// drawing, the current layout and the current view.
					/// </summary>
					public const string Operation01 = "選択した要素の文字列を置換します";
					public const string Operation02 = "図面全体の文字列を置換します";
					public const string Operation03 = "現在のレイアウトの文字列を置換します";
					public const string Operation04 = "カレントビューの文字列を置換します";
					/// <summary>
					/// Warning01 and Warning03 hold the same text asking for a search string.
					/// Warning02 and Warning04 both report that nothing was found.
					/// </summary>
					public const string Warning01 = "検索する文字列を入力して下さい。";
					public const string Warning02 = "置換する文字列が見つかりませんでした。";
					public const string Warning03 = "検索する文字列を入力して下さい。";
					public const string Warning04 = "検索しましたが文字列が見つかりませんでした。";
					/// <summary>
					/// Shown when the history of search strings, or of replacement strings for
					/// Error02, has no free slot left, so no more entries can be added.
					/// </summary>
					public const string Error01 = "検索する文字列の履歴に空きがありません。これ以上履歴に追加できません。";
					public const string Error02 = "置換する文字列の履歴に空きがありません。これ以上履歴に追加できません。";

				}
				/// <summary>
				/// 文字置換
				/// </summary>
				public class TextReplaceTarget
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string PanelText01 = "対象";
				}
				/// <summary>
				/// ポリライン化
				/// </summary>
				public class PolylineConvert
				{
					/// <summary>
					/// ダイアログテキスト ポリラインに結合できませんでした。
					/// </summary>
					public const string Message01 = "ポリラインに結合できませんでした";
					/// <summary>
					/// ダイアログテキスト 結合する線､ポリラインはレイヤー、色､太さ､線種､ペイント､CG色が同じで､
					/// </summary>
					public const string Message02 = "結合する線､ポリラインはレイヤー、色､太さ､線種､ペイント､CG色が同じで､";
					/// <summary>
					/// ダイアログテキスト 始点または終点が繋がっている必要があります。
					/// </summary>
					public const string Message03 = "始点または終点が繋がっている必要があります。";
				}
				/// <summary>
				/// 表を汎用化
				/// </summary>
				public class ChartDivideToGeneral
				{
					/// <summary>
					/// A single prompt asking which table to convert into general shapes.
					/// </summary>
					public const string Operation01 = "汎用図形に変換する表を指定します。";
				}
				/// <summary>
				/// 接続口の作成
				/// </summary>
				public class ConnectingPortCreate
				{
					/// <summary>
					/// ポップアップパネル 登録用接続口の設定
					/// </summary>
					public const string PanelText01 = "登録用接続口の設定";
					/// <summary>
					/// The prompt asks for both the position and the direction of the connection
					/// port in one step.
					/// </summary>
					public const string Operation01 = "接続口の位置、向きを指定します";

				}
				/// <summary>
				/// 3Dに変化
				/// </summary>
				public class ConvertTo3D
				{
					/// <summary>
					/// A single prompt asking for the height.
					/// </summary>
					public const string Operation01 = "高さを指定します。";
				}
				/// <summary>
				/// Excelファイルの読み込み
				/// </summary>
				public class ExcelImport
				{
					/// <summary>
					/// Text01 has the description|pattern filter form and accepts only the .xls
					/// extension.
					/// </summary>
					public const string Text01 = "Excelファイル (*.xls)|*.xls";
					public const string Text02 = "Excelファイルの読み込み";
					public const string Operation01 = "表を貼り付ける位置を指定します";
				}
				/// <summary>
				/// 面
				/// </summary>
				public class FaceCreate
				{
					/// <summary>
					/// The four-vertex counterpart of TriangleFaceCreate.Operation01.
					/// </summary>
					public const string Operation01 = "四角形の頂点を４ヶ所､指定します";
				}
				/// <summary>
				/// 照明配置
				/// </summary>
				public class LuminaireCreate
				{
					/// <summary>
					/// A single prompt asking where to place the light fixture.
					/// </summary>
					public const string Operation01 = "照明器具を配置する位置を指定します";
				}
				/// <summary>
				/// ペイント (要素選択)
				/// </summary>
				public class PaintAreaSelectEntityCreate
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string PanelText01 = "作図方法";
					/// <summary>
					/// A single selection prompt. Error01 is the same as PaintAreaCreate.Error01
					/// except that it has no closing full stop.
					/// </summary>
					public const string Operation01 = "要素を選択します。";
					/// <summary>
					/// ダイアログのテキスト
					/// </summary>
					public const string Error01 = "ペイントかハッチングを選択してください";

				}
				/// <summary>
				/// 配管部品
				/// </summary>
				public class PartsCenterPointCreate
				{
					/// <summary>
					/// The same reference-point prompt also appears in PartsParametricPointCreate
					/// and PartsSearchPointCreate.
					/// </summary>
					public const string Operation01 = "パーツの基準点となる位置を指定します";
				}
				/// <summary>
				/// 配管部品 パラメトリック形状
				/// </summary>
				public class PartsParametricPointCreate
				{
					/// <summary>
					/// The \r\n breaks the panel label パラメトリック across two lines.
					/// </summary>
					public const string PanelText01 = "パラメト\r\nリック";
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text01 = "基準点";
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string Text02 = "形状";
					public const string Operation01 = "パーツの基準点となる位置を指定します";
				}
				/// <summary>
				/// ポイント位置の楕円弧の長径距離、短径距離
				/// </summary>
				public class PartsSearchEllipseArcCreate
				{
					/// <summary>
					/// The five prompts cover the horizontal radius, the vertical radius, the start
					/// point, the end point and the centre of the elliptical arc.
					/// </summary>
					public const string Operation01 = "楕円弧の円周上の位置を指定します。横半径を指定します";
					public const string Operation02 = "楕円弧の円周上の位置を指定します。縦半径を指定します";
					public const string Operation03 = "楕円弧の始点になる位置を指定します";
					public const string Operation04 = "楕円弧の終点になる位置を指定します";
					public const string Operation05 = "楕円弧の中心になる位置を指定します";
				}
				/// <summary>
				/// ポイント位置の線分長さ
				/// </summary>
				public class PartsSearchLineCreate
				{
					/// <summary>
					/// The end-point prompt is Operation01 and the start-point prompt is
					/// Operation02, the reverse of their input order.
					/// </summary>
					public const string Operation01 = "線の終点を指定します";
					public const string Operation02 = "線の始点を指定します";
				}
				/// <summary>
				/// ポイント位置の入力
				/// </summary>
				public class PartsSearchPointCreate
				{
					public const string PanelText01 = "？？？？？";
					/// <summary>
					/// The same wording as PartsCenterPointCreate.Operation01.
					/// </summary>
					public const string Operation01 = "パーツの基準点となる位置を指定します";
				}
				public class PointArrayImport
				{
					/// <summary>
					/// ツールオプションパネル 貼り付け方法
					/// </summary>
					public const string PanelText01 = "貼り付け方法";
					/// <summary>
					/// Text01 is a filter in the description|pattern form for .txt files.
					/// Operation02 asks where to paste the point list, and Operation01 confirms the
					/// paste.
					/// </summary>
					public const string Text01 = "Textファイル (*.txt)|*.txt";
					public const string Text02 = "Textファイルの読み込み";
					public const string Operation01 = "確定で要素を貼り付けます";
					public const string Operation02 = "点リストを貼り付ける位置を指定します";
				}
				/// <summary>
				/// 点群処理
				/// </summary>
				public class PointCloud
				{
					/// <summary>
					/// The only label for point-cloud processing.
					/// </summary>
					public const string Text01 = "点群処理";
				}
				public class PolygonMeshImport
				{
					/// <summary>
					/// Text01 is a filter in the description|pattern form that accepts only the
					/// .obj extension.
					/// </summary>
					public const string Text01 = "Textureファイル (*.obj)|*.obj";
					public const string Text02 = "Textureファイルの読み込み";
					public const string Operation01 = "ポリメッシュを貼り付ける位置を指定します";
				}
				/// <summary>
				/// 円柱(斜角部)
				/// </summary>
				public class CylinderLeanCreate
				{
					/// <summary>
					/// パネルのテキスト 作図方法
					/// </summary>
					public const string PanelText01 = "作図方法";

				}
				/// <summary>
				/// 部材作成オプション
				/// </summary>
				public class MultiPointsDebug
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string PanelText01 = "部材作成オプション";
				}
				/// <summary>
				/// ハッチングパターンの選択
				/// </summary>
				public class PaintAreaHatchStyle
				{
					/// <summary>
					/// パネルのテキスト
					/// </summary>
					public const string PanelText01 = "ハッチング";
				}
				/// <summary>
				/// 自動生成
				/// </summary>
				public class PartsSearchCreate
				{
					/// <summary>
					/// Panel label for automatic generation (自動生成).
					/// </summary>
					public const string PanelText01 = "自動生成";

				}
				/// <summary>
				/// 図面属性設定時の対象要素
				/// </summary>
				public class PreviewEntityInfo
				{
					/// <summary>
					/// パネルのテキスト 情報の種別
					/// </summary>
					public const string PanelText01 = "情報の種別";
				}
			}

			public partial class IFCdirect
			{
				/// <summary>
				/// IFC Direct
				/// </summary>
				public IFCdirect()
				{

				}

				/// <summary>
				/// Text02 to Text04 are single-symbol checkbox labels (±, ＋, －) that sit under the
				/// floor-settings header Text01.
				/// </summary>
				public class Export
				{
					/// <summary>
					/// グループヘッダー テキスト
					/// </summary>
					public const string Text01 = "フロアの設定";

					/// <summary>
					/// テキスト コピーフロアのチェックボックスのラベルテキスト
					/// </summary>
					public const string Text02 = "±";
					/// <summary>
					/// テキスト +チェックボックスのラベルテキスト
					/// </summary>
					public const string Text03 = "＋";
					/// <summary>
					/// テキスト -チェックボックスのラベルテキスト
					/// </summary>
					public const string Text04 = "－";
					/// <summary>
					/// テキスト 保存ボタンのラベルテキスト
					/// </summary>
					public const string Text05 = "保存";
					public const string Text06 = "IFCファイルの書き出し";
					public const string Message01 = "IFCファイルの保存に失敗しました。";
					/// <summary>
					/// Message02 reports that an empty IFC file was still written, and Message03
					/// reports only that there were no elements. The \n in Message02 puts the
					/// second fact on its own line.
					/// </summary>
					public const string Message02 = "保存する要素が存在しません。\n空のIFCファイルを出力しました。";
					public const string Message03 = "保存する要素が存在しません。";
					/// <summary>
					/// The message begins with a ※ mark.
					/// </summary>
					public const string Error01 = "※出力に失敗しました";

				}
				/// <summary>
				/// IFCエクスポートのオプション
				/// </summary>
				public class OptionIFCFile
				{
					/// <summary>
					/// グループヘッダー
					/// </summary>
					public const string Text01 = "IFCプロパティセットの設定";
				}
				/// <summary>
				/// Text02 and Text03 are fragments that begin with a degree sign and end with a
				/// separator. Text01 is the label その他 (other).
				/// </summary>
				public class IfcEntity
				{
					public const string Text01 = "その他";
					public const string Text02 = "° > ";
					public const string Text03 = "°),";
					public const string Error01 = "Debug : 通り芯形状が未設定";
				}
				/// <summary>
				/// IFCインポート
				/// </summary>
				public class Import
				{
					/// <summary>
					/// Text01 is a filter in the description|pattern form for .ifc files. Text03 to
					/// Text05, Text10 and Text11 start with a space and are wrapped in brackets.
					/// </summary>
					public const string Text01 = "IFCファイル (*.ifc)|*.ifc";
					public const string Text02 = "読み込み";
					public const string Text03 = " (扉)";
					public const string Text04 = " (窓)";
					public const string Text05 = " (開口)";
					public const string Text06 = ",対象なし";
					public const string Text07 = ",作成済み";
					public const string Text08 = "その他(";
					public const string Text09 = "-平面";
					public const string Text10 = " (汎用図形)";
					public const string Text11 = " [未変換]";
					public const string Text12 = "平面";
					public const string Text13 = "-正面";
					public const string Text14 = "フロア未設定";
					public const string Text15 = "レイヤー未設定";
					public const string Text16 = "その他";
					/// <summary>
					/// Text17 to Text23 name building element categories: beam, column, wall,
					/// floor, roof, ceiling and footing.
					/// </summary>
					public const string Text17 = "梁";
					public const string Text18 = "柱";
					public const string Text19 = "壁";
					public const string Text20 = "床";
					public const string Text21 = "屋根";
					public const string Text22 = "天井";
					public const string Text23 = "フーチング";
					public const string Text24 = " ⇒ ";
					public const string Text25 = "設備IFCデータ利用標準の読み込み";
					public const string Text26 = "読み込みエラー:";
					public const string Text27 = "要素座標";
					public const string Text28 = "通り芯";
					/// <summary>
					/// Message01 and Message05 start with \n, so each heading begins on a new line.
					/// </summary>
					public const string Message01 = "\n◆ＩＦＣファイルの読み込み";
					public const string Message02 = "ファイル名：";
					public const string Message03 = " 点 ]";
					public const string Message04 = "点 ]";
					public const string Message05 = "\n◆エラーメッセージ";
					public const string Message06 = "×要素 ";
					public const string Message07 = "設備IFCデータ利用標準のバージョンが未設定のため、\n設備データで読み込めません。汎用形状で読み込みます。";
					/// <summary>
					/// Message08 ends at "Ver." and Message09 begins mid-sentence, so neither one
					/// is a complete sentence by itself.
					/// </summary>
					public const string Message08 = "設備IFCデータ利用標準 Ver.";
					public const string Message09 = "形式に対応していません。\n汎用形状で読み込みます。";
					public const string Error02 = "・ ";
					/// <summary>
					/// The Error suffixes skip 01 and 04. Error03 to Error06 start with ○, and
					/// Error02 is a bullet fragment.
					/// </summary>
					public const string Error03 = "○同名の通り芯情報が存在したため、名前を変更しました。";
					public const string Error05 = "○要素形状が不正なため、読み込みができませんでした。";
					public const string Error06 = "○読み込みに失敗しました。";

				}
				/// <summary>
				/// IFCインポート Pset一致条件
				/// </summary>
				public class ImportSettingsPset
				{
					/// <summary>
					/// The three validation messages for a property-set match condition are a
					/// missing name, a missing item and a duplicate item.
					/// </summary>
					public const string Error01 = "名称が設定されていません。";
					public const string Error02 = "項目が設定されていません。";
					public const string Error03 = "すでに同じ項目が存在します。";
				}
			}
		}
	}
}
