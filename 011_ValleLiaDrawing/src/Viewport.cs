/*
 * Holds the state of one drawing viewport and derives its geometry from that state. The view
 * object converts between model and paper coordinates, and its forward and inverse matrices are
 * cached whenever View is assigned. Other members hold own and external layer masks, print
 * designs, auto-hidden-line bookkeeping, clipping data, origin and scroll offsets, and the sizes
 * of the helper buttons. The protected copy constructor assigns each listed field straight from
 * its source, so reference-typed members such as the draw-entity collections are shared between
 * both objects, and only the print-viewport-name settings are cloned. Viewport-bar status comes
 * from the ID alone, and it changes how the point-revision flags and base angle are read and when
 * the bar's position text is refreshed. The drawing-plane direction properties start either from
 * the view transform or from a fixed axis table chosen by the base plane, and may then be rotated
 * about the normal by the base angle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using Point = ValleLia.Math.Point;
using Matrix = ValleLia.Math.Matrix;
using PointF = ValleLia.Math.PointF;


namespace ValleLia.Drawing
{
	/// <summary>
	/// ビュー
	/// </summary>
	public partial class Viewport : IDrawingSurface
	{
		/// <summary>
		/// ビューポケット名
		/// </summary>
		public const string CommonTopPlaneName = "#####_CommonTopPlane_$$$$$";

		/// <summary>
		/// ビューポートバーの数
		/// </summary>
		public const int ViewportBarCount = 10;

		/// <summary>
		/// プレビュービューのビューID
		/// </summary>
		public const uint PreviewViewportID = 0x80000003;

		/// <summary>
		/// 戻るボタンのLogical Size定数
		/// </summary>
		private const int BackButtonLogicalSize = 20;

		/// <summary>
		/// メニューボタンのLogical Size定数
		/// </summary>
		private const int MenuButtonLogicalSize = 28;

		/// <summary>
		/// コーナーボタンのLogical Size定数
		/// </summary>
		private const int CornerButtonLogicalSize = 28;

		/// <summary>
		/// 視点ボタンのLogical Size定数
		/// </summary>
		private const int ViewButtonLogicalSize = 32;

		/// <summary>
		/// 三か所固定表示する視点ボタンの最小角度定数 この角度以下は半時計回り120度ごとに表示される
		/// </summary>
		private const double ViewButtonMinimumAngle = 5;

		/// <summary>
		/// 三角形ボタンから視点ボタンまでの距離
		/// </summary>
		private const double TriangleToViewEdge = 10;

		/// <summary>
		/// ビューポートバー IDの再下位4ビットが0かどうか比較対象のID
		/// </summary>
		private const uint ViewportBarID = 0x80000020;

		/// <summary>
		/// 求点時描画要素ビュー
		/// </summary>
		[NonSerialized]
		private DrawEntities entities = null;

		/// <summary>
		/// Draw-entity collections for external references. The parameterless constructor creates
		/// the list empty, and shallow copies hold the same list instance, so additions made
		/// through any copy are seen by all of them.
		/// </summary>
		[NonSerialized]
		private List<ExternalDrawEntities> externalDrawEntitiesList = null;

		/// <summary>
		/// Hidden-entity dictionary for auto hidden-line display. It is created empty in the
		/// parameterless constructor and shared by reference with shallow copies.
		/// </summary>
		[NonSerialized]
		private HiddenEntitiesDictionary autoHiddenEntitiesDictionary = null;

		/// <summary>
		/// Per-key entity ID sets that auto hidden-line processing targets, exposed through
		/// TargetEntityIDsForAutoHiddenLine. Shallow copies share this same dictionary.
		/// </summary>
		[NonSerialized]
		private UInt32CollectionDictionary targetEntityIDsForAutoHiddenLine = null;

		/// <summary>
		/// Entity ID sets recorded at the previous auto hidden-line update, exposed through
		/// UpdateDrawEntityIDsForAutoHiddenLine. Shallow copies share this dictionary too.
		/// </summary>
		[NonSerialized]
		private UInt32CollectionDictionary updateDrawEntityIDsForAutoHiddenLine = null;

		/// <summary>
		/// Auto hidden-line settings returned by AutoHiddenLineSettings. The parameterless
		/// constructor creates the object and the copy constructor shares it.
		/// </summary>
		[NonSerialized]
		private AutoHiddenLineSettings autoHiddenLineSettings = null;

		/// <summary>
		/// マスク
		/// </summary>
		[NonSerialized]
		private Mask layerMask = null;

		/// <summary>
		/// マスク
		/// </summary>
		[NonSerialized]
		private ExternalMask externalLayerMask = null;

		/// <summary>
		/// グループマスク
		/// </summary>
		[NonSerialized]
		private Mask externalGroupMask = null;

		/// <summary>
		/// 印刷物指定
		/// </summary>
		[NonSerialized]
		private PrintDesigns layerPrintDesigns = null;

		/// <summary>
		/// 印刷物指定
		/// </summary>
		[NonSerialized]
		private ExternalPrintDesigns externalLayerPrintDesigns = null;

		/// <summary>
		/// 図面/画面変換パラメータ
		/// </summary>
		[NonSerialized]
		private View view = new View();

		/// <summary>
		/// ↑view.Matrix
		/// </summary>
		[NonSerialized]
		private Matrix toPaperMatrix;

		/// <summary>
		/// (↑view.Matrix)^-1
		/// </summary>
		[NonSerialized]
		private Matrix toModelMatrix;

		/// <summary>
		/// Saved System.Drawing graphics state for this viewport. The copy constructor passes the
		/// same value to the copy; it is not captured again.
		/// </summary>
		[NonSerialized]
		private GraphicsState graphicsState;

		/// <summary>
		/// Saved graphics state for drawing external references, kept apart from graphicsState and
		/// shared with shallow copies in the same way.
		/// </summary>
		[NonSerialized]
		private GraphicsState externalGraphicsState;

		/// <summary>
		/// ビューポートタイトル
		/// </summary>
		private String title;

		/// <summary>
		/// ビューポートタイトル文字の大きさ
		/// </summary>
		private Size titleSize;

		/// <summary>
		/// ビューポートバー位置
		/// </summary>
		private string viewportBarPosition;

		/// <summary>
		/// 求点平面を等角技法で決める
		/// </summary>
		private bool pointReviseOnPaper = false;

		/// <summary>
		/// 求点平面基本角度を有効
		/// </summary>
		private bool enabledPointReviseBaseAngle = false;

		/// <summary>
		/// 求点平面基本角度
		/// </summary>
		private double pointReviseBaseAngle = 0.0;

		/// <summary>
		/// 作図要素の生成モード
		/// </summary>
		private CreateDrawEntityMode createDrawEntityMode;

		/// <summary>
		/// レイヤ別印刷物指定
		/// </summary>
		private DrawLayers drawLayers;

		/// <summary>
		///外部レイヤ別印刷物指定
		/// </summary>
		private ExternalDrawLayers externalDrawLayers;

		/// <summary>
		/// クリッピング情報
		/// </summary>
		private ViewportClip clip;

		/// <summary>
		/// ビューポート外周端
		/// </summary>
		private ViewportClipBox clipBox = null;

		/// <summary>
		/// 外部原点
		/// </summary>
		private PointF externalDrawOffset;

		/// <summary>
		/// 外部パターン情報のバックアップ(外部参照線によるクリやぬき線の描画で影響を受けるのを防ぐ)
		/// </summary>
		private PatternsEx externalDrawBackupPatterns;

		/// <summary>
		/// 隠れ線追加要素作成は伝播可能か
		/// </summary>
		private bool isCreateHiddenEntity = false;

		/// <summary>
		/// レイヤマスク(床ごと)
		/// </summary>
		private FloorMask floorMask = null;

		/// <summary>
		/// レイヤマスク(床ごと)
		/// </summary>
		private ExternalFloorMask externalFloorMask = null;

		/// <summary>
		/// グループマスク(床ごと)
		/// </summary>
		private FloorMask externalGroupFloorMask = null;

		/// <summary>
		/// 外部参照線の単線表示ステータス
		/// </summary>
		private ExternalDoubleSingleStatus externalDoubleSingleStatus = null;

		/// <summary>
		/// 外部参照線の基準線表示框ステータス
		/// </summary>
		private ExternalArchiBaseLineSettings externalArchiBaseLineSettings = null;

		/// <summary>
		/// 外部参照線に対応する図面に変更があった場合に外部情報取得に切り替えるときに使用する元のparameterのバックアップ
		/// </summary>
		private ExternalBackup externalBackup = null;

		/// <summary>
		/// 求点対象平面の情報
		/// </summary>
		private SearchPointInfo searchPointInfo;

		/// <summary>
		/// 透明貼付対象の抜き描画矩形範囲のリスト
		/// </summary>
		private List<RectangleF> hollowEdgeList;

		/// <summary>
		/// 抜きを考慮したposterをクリアする範囲
		/// </summary>
		private Point2DArrayArray rangeEdgeWithHollowEdgeArray;

		/// <summary>
		/// 抜き算で処理した抜き矩形
		/// </summary>
		private Point2DArrayArray hollowEdgeArray;

		/// <summary>
		/// 流れ表示描画要素を考慮するか
		/// </summary>
		private bool drawFlowDirection = false;

		/// <summary>
		/// 印刷時ビューポート名出力設定
		/// </summary>
		private ValleLia.Drawing.PrintViewportNameData printViewportNameData = null;

		/// <summary>
		/// ビューID
		/// </summary>
		public uint ID;

		/// <summary>
		/// ビューポート名
		/// </summary>
		public string Name;

		/// <summary>
		/// レイアウト
		/// </summary>
		public Layout Layout;

		/// <summary>
		/// ビューポート基本部表示範囲(Logical)
		/// </summary>
		public RectangleF Range;

		/// <summary>
		/// マージン左
		/// </summary>
		public float MarginLeft;

		/// <summary>
		/// マージン上
		/// </summary>
		public float MarginTop;

		/// <summary>
		/// マージン右
		/// </summary>
		public float MarginRight;

		/// <summary>
		/// マージン下
		/// </summary>
		public float MarginBottom;

		/// <summary>
		/// Clipping範囲(Base)(Logical)
		/// </summary>
		public System.Drawing.PointF[] PolygonClip;

		/// <summary>
		/// 縮尺
		/// </summary>
		public double Scale;

		/// <summary>
		/// 原点オフセット(図法,尺度が変更されても変化しない)
		/// </summary>
		public Point OriginOffset;

		/// <summary>
		/// 原点オフセット(スクロールによって変化する)、スクロールしたときだけ作図要素を生成する
		/// </summary>
		public Point ScrollOffset;

		/// <summary>
		/// 直交グリッドの表示
		/// </summary>
		public bool EnabledGrid;

		/// <summary>
		/// グリッドピッチ(図面単位)
		/// </summary>
		public double GridPitch;

		/// <summary>
		/// グリッド原点座標(原点オフセットに対する相対座標)
		/// </summary>
		public Point GridOrigin;

		/// <summary>
		/// 隠れ線ID
		/// </summary>
		public uint HiddenLineNo;

		/// <summary>
		/// 非表示作図要素IDリスト
		/// </summary>
		public UInt32Collection HideEntityIDs;

		/// <summary>
		/// 表示作図要素IDリスト
		/// </summary>
		public UInt32Collection ShowEntityIDs;

		/// <summary>
		/// 非表示外部作図要素IDリスト
		/// </summary>
		public EntityKeySet HideExternalEntityIDs;

		/// <summary>
		/// 表示外部作図要素IDリスト
		/// </summary>
		public EntityKeySet ShowExternalEntityIDs;

		/// <summary>
		/// 参照ビュー名
		/// </summary>
		public string[] ViewportNames;

		/// <summary>
		/// ビューポート別参照ビューポート
		/// </summary>
		public Viewport ExternalBaseViewport;

		/// <summary>
		/// ビューポート別参照ビューポートのクリッピング枠を使う
		/// </summary>
		public bool ExternalBaseViewportUseOriginalClip;

		/// <summary>
		/// ビューポート別参照ビューポートのレイヤ設定を使う
		/// </summary>
		public bool ExternalBaseViewportReferLayer;

		/// <summary>
		/// ビューポート別参照ビューポートの設計情報を使う
		/// </summary>
		public bool ExternalBaseViewportReferDesign;

		/// <summary>
		/// ビューポート別参照ビューポートを制御GにCN配置時に使う
		/// </summary>
		public bool ExternalBaseViewportUsedInCG;

		/// <summary>
		/// ビューポート別参照ビューポートの設計情報の非常照明範囲を表示する
		/// </summary>
		public bool ExternalBaseViewportShowEmergencyLightRange;

		/// <summary>
		/// ビューポートバー表示時に使用する参照先ビューポートのShowExternalEntityIDs
		/// </summary>
		public UInt32CollectionDictionary ShowExternalEntityIDsOfViewportBar;

		/// <summary>
		/// クリッピング枠更新時の作図要素更新用の参照ビューポートID
		/// </summary>
		public uint BaseViewportIDOfViewportBar;

		/// <summary>
		/// 作図要素を更新するか
		/// </summary>
		public bool UpdateDrawEntity = false;

		/// <summary>
		/// レイヤごとにの作図要素を更新するか
		/// </summary>
		public bool UpdateDrawEntityByLayer = false;

		/// <summary>
		/// 平面基準点の表示
		/// </summary>
		public bool EnabledPlanBasePoint;

		/// <summary>
		/// 高さマーク表示
		/// </summary>
		public bool EnabledFloorHeightLine;

		/// <summary>
		/// ビューポートロック
		/// </summary>
		public bool Lock;

		/// <summary>
		/// スクロール
		/// </summary>
		public bool EnabledScroll;

		/// <summary>
		/// スクロール中 この間の描画要素の生成はスクロール時の処理で行う
		/// </summary>
		public bool EnabledScrollMode;

		/// <summary>
		/// 図面背景に貼りつけるか
		/// </summary>
		public bool NonBackground;

		/// <summary>
		/// 隠れ線表示
		/// </summary>
		public bool AutoHiddenLine;

		/// <summary>
		/// 描画要素生成ポーズ
		/// </summary>
		public bool PauseAutoHiddenLine;

		/// <summary>
		/// タイムアウトで隠れ線処理を終了する
		/// </summary>
		public bool TimeoutAutoHiddenLine;

		/// <summary>
		/// 描画要素生成の準備をしていない1回はタイムアウトしない
		/// </summary>
		public bool NoTimeoutOnceWithAutoHiddenLine;

		/// <summary>
		/// 床ポリゴン作成中
		/// </summary>
		public bool IsCreateToShape;

		/// <summary>
		/// 三面図基準線整形
		/// </summary>
		public bool IsFitArchiBaseLine;

		/// <summary>
		/// 用紙枠を超えて印刷
		/// </summary>
		public bool IsPrintFloating;

		/// <summary>
		/// 印刷範囲
		/// </summary>
		public RectangleF PrintBounds;

		/// <summary>
		/// 用紙枠と印刷範囲の余白
		/// </summary>
		public SizeF PrintMargin;

		/// <summary>
		/// 注目指定判定対象
		/// </summary>
		[NonSerialized]
		public DrawingPanel HotDrawingPanel = null;

		/// <summary>
		/// 注目指定判定対象
		/// </summary>
		public HotButtonFlags HotButton = HotButtonFlags.None;

		/// <summary>
		/// 実行指定判定対象
		/// </summary>
		public HotButtonFlags PushButton = HotButtonFlags.None;

		/// <summary>
		/// 補助表示ボタン非表示
		/// </summary>
		public bool HideButton;

		/// <summary>
		/// 条件により補助表示ボタン非表示
		/// </summary>
		public bool HideButtonWithoutDrawMode;

		/// <summary>
		/// シェーディング描画位置の情報
		/// </summary>
		public ShadingPositionStateFlags ShadingPositionState;

		/// <summary>
		/// リスト順番
		/// </summary>
		public int SortNo;

		/// <summary>
		/// クリッピングしない
		/// </summary>
		public bool NotClip;

		/// <summary>
		/// 添字基準点を表示しない
		/// </summary>
		public bool HideBasepoint;

		/// <summary>
		/// 浅い複製ビュー作成
		/// </summary>
		/// <param name="source">複製元ビュー</param>
		protected Viewport( Viewport source )
		{
			// ↓浅い複製の必要のないメンバ
			entities = source.entities;//求点時描画要素ビュー 浅い複製されたビューが更新させられたときに以前から存在するViewportオブジェクトにも反映する必要あり
			externalDrawEntitiesList = source.externalDrawEntitiesList;//同上
			autoHiddenEntitiesDictionary = source.autoHiddenEntitiesDictionary;//同上
			targetEntityIDsForAutoHiddenLine = source.targetEntityIDsForAutoHiddenLine;//隠線表示 対象の管理
			updateDrawEntityIDsForAutoHiddenLine = source.updateDrawEntityIDsForAutoHiddenLine;//隠線表示 前回更新時の管理
			autoHiddenLineSettings = source.autoHiddenLineSettings;
			layerMask = source.layerMask;//マスク
			externalLayerMask = source.externalLayerMask;//マスク
			externalGroupMask = source.externalGroupMask;//グループマスク
			layerPrintDesigns = source.layerPrintDesigns;//印刷物指定
			externalLayerPrintDesigns = source.externalLayerPrintDesigns;//印刷物指定
			// The view and its two cached matrices are copied together, so the copy's
			// TransformMatrix and ToModelMatrix match its view without running the View setter.
			// Copying the view alone would leave the copy's matrices unset.
			view = source.view;//図面/画面変換パラメータ
			toPaperMatrix = source.toPaperMatrix;
			toModelMatrix = source.toModelMatrix;
			// Both graphics states are passed across as they are, so the copy starts from the same
			// saved state as its source.
			graphicsState = source.graphicsState;
			externalGraphicsState = source.externalGraphicsState;
			// Title and its measured size are copied directly instead of through the Title setter,
			// so the text is not measured again and the cached size still belongs to this title.
			title = source.title;//ビューポートタイトル
			titleSize = source.titleSize;//ビューポートタイトル文字の大きさ
			viewportBarPosition = source.viewportBarPosition;
			pointReviseOnPaper = source.pointReviseOnPaper;//求点平面を等角技法で決める
			enabledPointReviseBaseAngle = source.enabledPointReviseBaseAngle;//求点平面基本角度を有効
			pointReviseBaseAngle = source.pointReviseBaseAngle;//求点平面基本角度
			createDrawEntityMode = source.createDrawEntityMode;//作図要素の生成モード
			drawLayers = source.drawLayers;//レイヤ別印刷物指定
			externalDrawLayers = source.externalDrawLayers;//外部レイヤ別印刷物指定
			// Clip data and the outer clip box are copied from the source and stay null if the
			// source never set them. The parameterless constructor does not create either one.
			clip = source.clip;//クリッピング情報
			clipBox = source.clipBox;//ビューポート外周端
			externalDrawOffset = source.externalDrawOffset;//外部原点
			externalDrawBackupPatterns = source.externalDrawBackupPatterns;//外部パターン情報のバックアップ(外部参照線によるクリやぬき線の描画で影響を受けるのを防ぐ)
			isCreateHiddenEntity = source.isCreateHiddenEntity;//隠れ線追加要素作成は伝播可能か
			floorMask = source.floorMask;//レイヤマスク(床ごと)
			externalFloorMask = source.externalFloorMask;//レイヤマスク(床ごと)
			externalGroupFloorMask = source.externalGroupFloorMask;//グループマスク(床ごと)
			externalDoubleSingleStatus = source.externalDoubleSingleStatus;//外部参照線の単線表示ステータス
			externalArchiBaseLineSettings = source.externalArchiBaseLineSettings;//外部参照線の基準線表示框ステータス
			externalBackup = source.externalBackup;//外部参照線に対応する図面に変更があった場合に外部情報取得に切り替えるときに使用する元のparameterのバックアップ
			searchPointInfo = source.searchPointInfo;//求点対象平面の情報
			hollowEdgeList = source.hollowEdgeList;//透明貼付対象の抜き描画矩形範囲のリスト
			rangeEdgeWithHollowEdgeArray = source.rangeEdgeWithHollowEdgeArray;//抜きを考慮したposterをクリアする範囲
			hollowEdgeArray = source.hollowEdgeArray;//抜き算で処理した抜き矩形
			drawFlowDirection = source.drawFlowDirection;//流れ表示描画要素を考慮するか
			// This is the one member cloned rather than shared, so changing the copy's print-name
			// settings leaves the source untouched. A null source value leaves the copy's field
			// null.
			if ( source.printViewportNameData != null )
				printViewportNameData = source.printViewportNameData.Clone();//印刷時ビューポート名出力設定

			// ↓浅い複製のメンバ
			ID = source.ID;//ビューID
			// Copying ID also copies viewport-bar status, because IsViewportBar is computed from
			// the ID bits alone.
			Name = source.Name;//ビューポート名
			Layout = source.Layout;//レイアウト
			Range = source.Range;//ビューポート基本部表示範囲(Logical)
			MarginLeft = source.MarginLeft;//マージン左
			MarginTop = source.MarginTop;//マージン上
			MarginRight = source.MarginRight;//マージン右
			MarginBottom = source.MarginBottom;//マージン下
			// Arrays are reference types, so the copy and its source share one clip polygon array,
			// and editing its elements changes both.
			PolygonClip = source.PolygonClip;//Clipping範囲(Base)(Logical)
			Scale = source.Scale;//縮尺
			OriginOffset = source.OriginOffset;//原点オフセット(図法,尺度が変更されても変化しない)
			ScrollOffset = source.ScrollOffset;//原点オフセット(スクロールによって変化する)
			EnabledGrid = source.EnabledGrid;//直交グリッドの表示
			GridPitch = source.GridPitch;//グリッドピッチ(図面単位)
			GridOrigin = source.GridOrigin;//グリッド原点座標(原点オフセットに対する相対座標)
			HiddenLineNo = source.HiddenLineNo;//隠れ線ID
			// The hide and show ID collections, and the external key sets below, are the same
			// instances in both objects, so adding an ID through one affects the other.
			HideEntityIDs = source.HideEntityIDs;//非表示作図要素ID
			ShowEntityIDs = source.ShowEntityIDs;//表示作図要素ID
			HideExternalEntityIDs = source.HideExternalEntityIDs;//非表示外部作図要素ID
			ShowExternalEntityIDs = source.ShowExternalEntityIDs;//表示外部作図要素ID
			ViewportNames = source.ViewportNames;//参照ビュー名
			// The referenced base viewport is shared, and BaseViewportID on the copy returns that
			// viewport's ID whenever it is non-null.
			ExternalBaseViewport = source.ExternalBaseViewport;//ビューポート別参照ビューポート
			ExternalBaseViewportUseOriginalClip = source.ExternalBaseViewportUseOriginalClip;//ビューポート別参照ビューポートのクリッピング枠を使う
			ExternalBaseViewportReferLayer = source.ExternalBaseViewportReferLayer;//ビューポート別参照ビューポートのレイヤ設定を使う
			ExternalBaseViewportReferDesign = source.ExternalBaseViewportReferDesign;//ビューポート別参照ビューポートの設計情報を使う
			ExternalBaseViewportUsedInCG = source.ExternalBaseViewportUsedInCG;//ビューポート別参照ビューポートを制御GにCN配置時に使う
			ExternalBaseViewportShowEmergencyLightRange = source.ExternalBaseViewportShowEmergencyLightRange;//ビューポート別参照ビューポートの設計情報の非常照明範囲を表示する
			ShowExternalEntityIDsOfViewportBar = source.ShowExternalEntityIDsOfViewportBar;//ビューポートバー表示時に使用する参照先ビューポートのShowExternalEntityIDs
			BaseViewportIDOfViewportBar = source.BaseViewportIDOfViewportBar;//クリッピング枠更新時の作図要素更新用の参照ビューポートID
			// The copy keeps whatever update flag the source had. Unlike the parameterless
			// constructor, it does not force the flag to true.
			UpdateDrawEntity = source.UpdateDrawEntity;//作図要素を更新するか
			UpdateDrawEntityByLayer = source.UpdateDrawEntityByLayer;//レイヤごとにの作図要素を更新するか
			EnabledPlanBasePoint = source.EnabledPlanBasePoint;//平面基準点の表示
			EnabledFloorHeightLine = source.EnabledFloorHeightLine;//高さマーク表示
			Lock = source.Lock;//ビューポートロック
			EnabledScroll = source.EnabledScroll;//スクロール
			EnabledScrollMode = source.EnabledScrollMode;//スクロール中
			NonBackground = source.NonBackground;//図面背景に貼りつけるか
			AutoHiddenLine = source.AutoHiddenLine;//隠れ線表示
			PauseAutoHiddenLine = source.PauseAutoHiddenLine;//描画要素生成ポーズ
			TimeoutAutoHiddenLine = source.TimeoutAutoHiddenLine;//タイムアウトで隠れ線処理を終了する
			NoTimeoutOnceWithAutoHiddenLine = source.NoTimeoutOnceWithAutoHiddenLine;//描画要素生成の準備をしていない1回はタイムアウトしない
			IsCreateToShape = source.IsCreateToShape;//床ポリゴン作成中
			// The hot drawing panel reference is copied along with the button hover and press
			// flags, so the copy reports the same button interaction state as its source.
			HotDrawingPanel = source.HotDrawingPanel;//注目指定判定対象
			HotButton = source.HotButton;//注目指定判定対象
			PushButton = source.PushButton;//実行指定判定対象
			HideButton = source.HideButton;//補助表示ボタン非表示
			HideButtonWithoutDrawMode = source.HideButtonWithoutDrawMode;//条件により補助表示ボタン非表示
			ShadingPositionState = source.ShadingPositionState;//シェーディング描画位置の情報
			SortNo = source.SortNo;//リスト順番
			NotClip = source.NotClip;//クリッピングしない
			HideBasepoint = source.HideBasepoint;//添字基準点を表示しない
			IsFitArchiBaseLine = source.IsFitArchiBaseLine;//三面図基準線整形
			IsPrintFloating = source.IsPrintFloating;//用紙枠を超えて印刷
			PrintBounds = source.PrintBounds;//印刷範囲
			PrintMargin = source.PrintMargin;//用紙枠と印刷範囲の余白
		}

		/// <summary>
		/// ビュー
		/// </summary>
		public Viewport()
			: base()
		{
			//ビューポートを作成したときは描画要素作成フラグを立てておかないと描画要素がビューポートに登録される前に
			//DrawEntitiesView.CreateDrawEntity()の処理が行われると要求が登録されてしまい、要求が削除されないため
			//要求処理の中で処理がループしてしまう
			UpdateDrawEntity = true;

			// Every collection and mask below is created empty, so a freshly built viewport
			// returns objects rather than null from accessors such as DrawEntities, LayerMask and
			// DrawLayers. Clip, clipBox, searchPointInfo and printViewportNameData are not created
			// here and start as null.
			entities = new DrawEntities();
			externalDrawEntitiesList = new List<ExternalDrawEntities>();
			autoHiddenEntitiesDictionary = new HiddenEntitiesDictionary();
			targetEntityIDsForAutoHiddenLine = new UInt32CollectionDictionary();
			updateDrawEntityIDsForAutoHiddenLine = new UInt32CollectionDictionary();
			autoHiddenLineSettings = new AutoHiddenLineSettings();
			layerMask = new Mask();
			externalLayerMask = new ExternalMask();
			externalGroupMask = new Mask();
			layerPrintDesigns = new PrintDesigns();
			externalLayerPrintDesigns = new ExternalPrintDesigns();
			drawLayers = new DrawLayers();
			externalDrawLayers = new ExternalDrawLayers();
			floorMask = new FloorMask();
			externalFloorMask = new ExternalFloorMask();
			externalGroupFloorMask = new FloorMask();
			externalDoubleSingleStatus = new ExternalDoubleSingleStatus();
			externalArchiBaseLineSettings = new ExternalArchiBaseLineSettings();
			IsCreateToShape = false;
			hollowEdgeList = new List<RectangleF>();
			rangeEdgeWithHollowEdgeArray = new Point2DArrayArray();
			hollowEdgeArray = new Point2DArrayArray();
			// Backup holder used when switching to external information. It is created here
			// alongside the other members that the copy constructor shares.
			externalBackup = new ExternalBackup();
		}

		/// <summary>
		/// 戻るボタンのサイズを取得する
		/// </summary>
		public int	BackButtonSize
		{ get {
			// Converts the logical button size through the application DPI helper. The value is
			// recomputed on every read and never stored. GC.KeepAlive keeps this object reachable
			// until the conversion has returned.
			int result;
			result = Application.DpiHelper.ToDevice( BackButtonLogicalSize );
			GC.KeepAlive( this );

			return result;
		} }

		/// <summary>
		/// メニューボタンのサイズを取得する
		/// </summary>
		public int MenuButtonSize
		{ get {
			// Same conversion as BackButtonSize, applied to the menu button's logical size.
			int result;
			result = Application.DpiHelper.ToDevice( MenuButtonLogicalSize );
			GC.KeepAlive( this );

			return result;
		} }

		/// <summary>
		/// コーナーボタンのサイズを取得する
		/// </summary>
		public int CornerButtonSize
		{ get {
			// Same conversion, applied to the corner button's logical size.
			int result;
			result = Application.DpiHelper.ToDevice( CornerButtonLogicalSize );
			GC.KeepAlive( this );

			return result;
		} }

		/// <summary>
		/// 視点ボタンのサイズを取得する
		/// </summary>
		public int ViewButtonSize
		{ get {
			// Same conversion, applied to the view button's logical size.
			int result;
			result = Application.DpiHelper.ToDevice( ViewButtonLogicalSize );
			GC.KeepAlive( this );

			return result;
		} }

		/// <summary>
		/// DrawingSurfaceの種類
		/// </summary>
		public virtual DrawingSurfaceType Type
		{ get {
			// Identifies this surface as a viewport. The property is virtual so that derived
			// surfaces can report another type.
			return DrawingSurfaceType.Viewport;
		} }

		/// <summary>
		/// 隠れ線追加要素作成は伝播可能か
		/// </summary>
		public virtual bool IsCreateHiddenEntity
		{ [return: MarshalAs( UnmanagedType.U1 )] get {
			return this.isCreateHiddenEntity;
		} [param: MarshalAs( UnmanagedType.U1 )] set {
			this.isCreateHiddenEntity = value;
		} }

		/// <summary>
		/// 流れ表示を必要とするか
		/// </summary>
		public virtual bool IsNeedFlow
		{ [return: MarshalAs( UnmanagedType.U1 )] get {
			// True in Construct or Rubber mode, or when drawFlowDirection is set. The mode is read
			// through the virtual property, so an override of CreateDrawEntityMode changes this
			// result as well.
			return ( this.CreateDrawEntityMode == CreateDrawEntityMode.Construct || this.CreateDrawEntityMode == CreateDrawEntityMode.Rubber || this.drawFlowDirection );
		} }

		/// <summary>
		/// DrawLayersの取得
		/// </summary>
		public virtual DrawLayers DrawLayers
		{ get {
			return this.drawLayers;
		} }

		/// <summary>
		/// ExternalDrawLayersの取得
		/// </summary>
		public virtual ExternalDrawLayers ExternalDrawLayers
		{ get {
			return this.externalDrawLayers;
		} }

		/// <summary>
		/// 座標変換行列の取得
		/// </summary>
		public virtual Matrix TransformMatrix
		{ get {
			// Returns the matrix cached by the View setter and never recomputes it. It holds a
			// valid transform only after View has been assigned through that setter at least once.
			return this.toPaperMatrix;
		} }

		/// <summary>
		/// 座標変換逆行列の取得
		/// </summary>
		public virtual Matrix TransformReverseMatrix
		{ get {
			// Inverse counterpart of TransformMatrix, filled at the same time by the View setter.
			return this.toModelMatrix;
		} }

		/// <summary>
		/// 座標変換尺度の取得
		/// </summary>
		public virtual double TransformScale
		{ get {
			return this.Scale;
		} }

		/// <summary>
		/// 座標変換オフセットの取得
		/// </summary>
		public virtual Point TransformOffset
		{ get {
			// Returns the combined offset, OriginOffset plus ScrollOffset, not OriginOffset by
			// itself.
			return this.Offset;
		} }

		/// <summary>
		/// レイアウトIDの取得
		/// </summary>
		public virtual uint LayoutID
		{ get {
			Layout layout = this.Layout;
			// Gives 0 when no layout is attached, so callers cannot tell a missing layout from a
			// layout whose ID is 0.
			return ( layout != null ) ? layout.ID : 0;
		} }

		/// <summary>
		/// ビューポートIDの取得
		/// </summary>
		public virtual uint ViewportID
		{ get {
			return this.ID;
		} }

		/// <summary>
		/// 基準リファレンスビューポートのID
		/// </summary>
		public virtual uint BaseViewportID
		{ get {
			Viewport viewport = this.ExternalBaseViewport;
			// Falls back to this viewport's own ID when no external base viewport is set. For
			// example, with ExternalBaseViewport null and ID 5 the result is 5.
			return ( viewport != null ) ? viewport.ID : this.ID;
		} }

		/// <summary>
		/// 基準リファレンスビューポートのインスタンス
		/// </summary>
		public virtual Viewport BaseViewport
		{ get {
			// ビューポート基本部は自身がそれに該当する
			return null;
		} }

		/// <summary>
		/// 作図要素描画範囲(ViewportBarだけはオーバライドしているのでこのメンバを通して取得する必要あり)
		/// </summary>
		public virtual RectangleF DrawRange
		{ get {
			// Range is a struct, so Offset changes only this local copy. Example: Range at (100,
			// 50) with Offset (20, -10) gives a draw range at (80, 60) with the same width and
			// height.
			RectangleF range = this.Range;
			range.Offset( -(float)this.Offset.X, -(float)this.Offset.Y );
			GC.KeepAlive( this );

			return range;
		} }

		/// <summary>
		/// 作図要素の生成モード
		/// </summary>
		public virtual CreateDrawEntityMode CreateDrawEntityMode
		{ get {
			return this.createDrawEntityMode;
		} set {
			this.createDrawEntityMode = value;
		} }

		/// <summary>
		/// 求点対象平面の情報
		/// </summary>
		public virtual SearchPointInfo SearchPointInfo
		{ get {
			return this.searchPointInfo;
		} set {
			this.searchPointInfo = value;
		} }

		/// <summary>
		/// 作図要素とクリッピング情報の属性ごとのクリッピングを行うか
		/// </summary>
		public virtual bool ClipCreateDrawEntity
		{ [return: MarshalAs( UnmanagedType.U1 )] get {
			// スクロール中かビューポートバーの場合、魚眼図法による作図要素の曲線化ですでに無限遠点で閉じた円弧があり、
			// それを属性ごとにクリッピングするとクリッピング失敗して作図が表示されなくなることがあるためマスクして対処する
			// さらにクリッピングが失敗したときに直前に有効だったクリッピングが利用されるため、事前に外周クリッピングで不可視にしておくことで対処する
			return ( !this.EnabledScroll && !this.IsViewportBar );
		} }

		/// <summary>
		/// レイヤサムネイル表示を行うか
		/// </summary>
		public virtual bool LayerThumbnail
		{ [return: MarshalAs( UnmanagedType.U1 )] get {
			Layout layout = this.Layout;
			// False when no layout is attached. Otherwise the layout's LayerThumbnail setting is
			// used.
			bool result = ( layout != null ) ? layout.LayerThumbnail : false;
			GC.KeepAlive( this );

			return result;
		} }

		/// <summary>
		/// 求点時描画要素ビュー
		/// </summary>
		public DrawEntities DrawEntities
		{ get {
			return this.entities;
		} }

		/// <summary>
		/// Returns the list instance itself rather than a copy, so callers that modify it change
		/// what every shallow copy of this viewport sees.
		/// </summary>
		public List<ExternalDrawEntities> ExternalDrawEntitiesList
		{ get {
			return this.externalDrawEntitiesList;
		} }

		/// <summary>
		/// 隠線表示 対象の管理
		/// </summary>
		public UInt32CollectionDictionary TargetEntityIDsForAutoHiddenLine
		{ get {
			return this.targetEntityIDsForAutoHiddenLine;
		} }

		/// <summary>
		/// 隠線表示 前回更新時の管理
		/// </summary>
		public UInt32CollectionDictionary UpdateDrawEntityIDsForAutoHiddenLine
		{ get {
			return this.updateDrawEntityIDsForAutoHiddenLine;
		} }

		/// <summary>
		/// 隠線
		/// </summary>
		public AutoHiddenLineSettings AutoHiddenLineSettings
		{ get {
			return this.autoHiddenLineSettings;
		} }

		/// <summary>
		/// マスク
		/// </summary>
		public Mask LayerMask
		{ get {
			return this.layerMask;
		} }

		/// <summary>
		/// マスク
		/// </summary>
		public ExternalMask ExternalLayerMask
		{ get {
			return this.externalLayerMask;
		} }

		/// <summary>
		/// グループマスク
		/// </summary>
		public Mask ExternalGroupMask
		{ get {
			return this.externalGroupMask;
		} }

		/// <summary>
		/// 印刷物指定
		/// </summary>
		public PrintDesigns LayerPrintDesigns
		{ get {
			return this.layerPrintDesigns;
		} }

		/// <summary>
		/// 印刷物指定
		/// </summary>
		public ExternalPrintDesigns ExternalLayerPrintDesigns
		{ get {
			return this.externalLayerPrintDesigns;
		} }

		/// <summary>
		/// 図面/画面変換パラメータ
		/// </summary>
		public View View
		{ get {
			// Returns the stored view object. The cached matrices are refreshed only when a view
			// is assigned through the setter below.
			return this.view;
		} set {
			// ビューの行列はよく参照されるため、View以外のプロパティで個別に算出すると同じ計算が毎回行われることを防ぐためにビューを再設定するときに参照用プロパティを更新する
			this.view = value;

			// ビューポートバーの表示テキスト更新
			if ( this.IsViewportBar ) {
				// Runs as soon as the new view is stored and before the matrices below are
				// refreshed, so at this point toPaperMatrix and toModelMatrix still hold the
				// previous view's values.
				this.UpdateViewportBarPositionText();
			}
			// Both matrices are cached here, and every reader returns these fields without
			// recomputing them. Assigning the view field directly instead of through this setter
			// would leave the matrices describing the old view.
			Matrix toPaper = this.view.Matrix;
			this.toPaperMatrix = toPaper;
			Matrix toModel = this.view.InverseMatrix;
			this.toModelMatrix = toModel;

			GC.KeepAlive( this );
		} }

		/// <summary>
		/// 投影面
		/// </summary>
		public View.Plane BasePlane
		{ get {
			// Delegates to the view, whose base plane selects the axis tables used by
			// BasePlaneNormal, BasePlaneVector and BasePlaneYVector.
			View.Plane result = this.view.BasePlane;
			GC.KeepAlive( this );
			return result;
		} }

		/// <summary>
		/// 投影面
		/// </summary>
		public View.Axis BaseAxis
		{ get {
			View.Axis result = this.view.BaseAxis;
			GC.KeepAlive( this );
			return result;
		} }

		/// <summary>
		/// ↑view.Matrix
		/// </summary>
		public Matrix ToPaperMatrix
		{ get {
			return this.toPaperMatrix;
		} }

		/// <summary>
		/// (↑view.Matrix)^-1
		/// </summary>
		public Matrix ToModelMatrix
		{ get {
			return this.toModelMatrix;
		} }

		/// <summary>
		/// 原点オフセット
		/// </summary>
		public Point Offset
		{ get {
			// Example: OriginOffset (100, 0, 0) plus ScrollOffset (-5, 3, 0) gives (95, 3, 0).
			// DrawRange and TransformOffset both depend on this sum.
			Point offset = this.OriginOffset + this.ScrollOffset;
			GC.KeepAlive( this );
			return offset;
		} }

		/// <summary>
		/// 視線方向
		/// </summary>
		public Point Normal
		{ get {
			// The paper Z axis is mapped into model space through VectorToModel, which gives the
			// viewing direction of the current view transform.
			return this.VectorToModel( Point.ZVector );
		} }

		/// <summary>
		/// 基準方向
		/// </summary>
		public Point Vector
		{ get {
			// The paper X axis is mapped into model space in the same way, giving the horizontal
			// reference direction.
			return this.VectorToModel( Point.XVector );
		} }

		/// <summary>
		/// 図面基準方向
		/// </summary>
		public Point YVector
		{ get {
			// The paper Y axis is mapped into model space, giving the vertical reference direction
			// on the drawing.
			return this.VectorToModel( Point.YVector );
		} }

		/// <summary>
		/// 投影面の視線方向
		/// </summary>
		public Point BasePlaneNormal
		{ get {
			Point ret = new Point();
			// Fixed table by plane: Top +Z, Bottom reversed Z, Front reversed X, Back +X, Left
			// reversed Y, Right +Y. A plane value matching no case returns the value from new
			// Point().
			switch ( this.BasePlane ) {
			case View.Plane.Top:
				ret = Point.ZVector;
			break;
			case View.Plane.Bottom:
				ret = Point.ZVector;
				ret.Reverse();
			break;
			case View.Plane.Front:
				ret = Point.XVector;
				ret.Reverse();
			break;
			case View.Plane.Back:
				ret = Point.XVector;
			break;
			case View.Plane.Left:
				ret = Point.YVector;
				ret.Reverse();
			break;
			case View.Plane.Right:
				ret = Point.YVector;
			break;
			}
			GC.KeepAlive( this );

			return ret;
		} }

		/// <summary>
		/// 投影面の基準方向
		/// </summary>
		public Point BasePlaneVector
		{ get {
			Point ret = new Point();
			// Horizontal reference table: Top and Bottom +X, Front reversed Y, Back +Y, Left +X,
			// Right reversed X.
			switch ( this.BasePlane ) {
			case View.Plane.Top:
				ret = Point.XVector;
			break;
			case View.Plane.Bottom:
				ret = Point.XVector;
			break;
			case View.Plane.Front:
				ret = Point.YVector;
				ret.Reverse();
			break;
			case View.Plane.Back:
				ret = Point.YVector;
			break;
			case View.Plane.Left:
				ret = Point.XVector;
			break;
			case View.Plane.Right:
				ret = Point.XVector;
				ret.Reverse();
			break;
			}
			GC.KeepAlive( this );

			return ret;
		} }

		/// <summary>
		/// 投影面の図面基準方向
		/// </summary>
		public Point BasePlaneYVector
		{ get {
			Point ret = new Point();
			// Vertical reference table: Top +Y, Bottom reversed Y, and all four side planes +Z, so
			// side views always keep model Z pointing up on paper.
			switch ( this.BasePlane ) {
			case View.Plane.Top:
				ret = Point.YVector;
			break;
			case View.Plane.Bottom:
				ret = Point.YVector;
				ret.Reverse();
			break;
			case View.Plane.Front:
			case View.Plane.Back:
			case View.Plane.Left:
			case View.Plane.Right:
				ret = Point.ZVector;
			break;
			}
			GC.KeepAlive( this );

			return ret;
		} }

		/// <summary>
		/// 投影面の視線方向を用紙座標系で取得する
		/// </summary>
		public Point BasePlaneNormalOnPaper
		{ get {
			// Takes the fixed model-space normal and maps it to paper through VectorToPaper. The
			// result depends on the current view transform.
			Point normal = this.BasePlaneNormal;
			return this.VectorToPaper( normal );
		} }

		/// <summary>
		/// 投影面の基準方向を用紙座標系で取得する
		/// </summary>
		public Point BasePlaneVectorOnPaper
		{ get {
			// Maps the base plane's horizontal reference vector to paper in the same way.
			Point vector = this.BasePlaneVector;
			return this.VectorToPaper( vector );
		} }

		/// <summary>
		/// 投影面の図面基準方向を用紙座標系で取得する
		/// </summary>
		public Point BasePlaneYVectorOnPaper
		{ get {
			// Maps the base plane's vertical reference vector to paper in the same way.
			Point yVector = this.BasePlaneYVector;
			return this.VectorToPaper( yVector );
		} }

		/// <summary>
		/// 求点ビューの視線方向
		/// </summary>
		public Point DrawingPlaneNormal
		{ get {
			Point normal = new Point();
			// No base-angle rotation is applied here. The normal serves as the rotation axis in
			// DrawingPlaneVector and DrawingPlaneYVector, so it is returned as chosen.
			if ( this.PointReviseOnPaper )
				normal = this.Normal;
			else
				normal = this.BasePlaneNormal;

			return normal;
		} }

		/// <summary>
		/// 求点ビューの基準方向
		/// </summary>
		public Point DrawingPlaneVector
		{ get {
			Point normal = new Point();
			Point vector = new Point();
			// When point revision on paper is in effect, the axes come from the view transform.
			// Otherwise they come from the fixed base-plane table.
			if ( this.PointReviseOnPaper ) {
				normal = this.Normal;
				vector = this.Vector;
			} else {
				normal = this.BasePlaneNormal;
				vector = this.BasePlaneVector;
			}

			// 求点平面基本角度を適用
			if ( this.EnabledPointReviseBaseAngle && this.PointReviseBaseAngle != 0.0 ) {
				Matrix rotation = Matrix.RotationV( normal, this.PointReviseBaseAngle );
				vector *= rotation;
			}
			GC.KeepAlive( this );

			return vector;
		} }

		/// <summary>
		/// 求点ビューの図面基準方向
		/// </summary>
		public  Point DrawingPlaneYVector
		{ get {
			Point normal = new Point();
			Point vector = new Point();
			// Same choice of source as DrawingPlaneVector, using the Y reference in place of the X
			// reference.
			if ( this.PointReviseOnPaper ) {
				normal = this.Normal;
				vector = this.YVector;
			} else {
				normal = this.BasePlaneNormal;
				vector = this.BasePlaneYVector;
			}

			// 求点平面基本角度を適用
			if ( this.EnabledPointReviseBaseAngle && this.PointReviseBaseAngle != 0.0 ) {
				Matrix rotation = Matrix.RotationV( normal, this.PointReviseBaseAngle );
				vector *= rotation;
			}
			GC.KeepAlive( this );

			return vector;
		} }

		/// <summary>
		/// ビューポートの表示部中央(図面)
		/// </summary>
		public Point Center
		{ get {
			// Midpoint of Range without subtracting Offset. Example: Range X=10, Width=100, Y=0,
			// Height=40 gives (60, 20, 0) before the point is converted to model space by
			// PointToModel.
			Point p = new Point();
			double half = this.Range.Width * 0.5;
			p.X = this.Range.X + half;
			half = this.Range.Height * 0.5;
			p.Y = this.Range.Y + half;
			p.Z = 0.0;
			GC.KeepAlive( this );

			return PointToModel( p );
		} }

		/// <summary>
		/// ビューポートタイトル
		/// </summary>
		public String Title
		{ get {
			return this.title;
		} set {
			this.title = value;
			// Measures the text with the system default font and pads each dimension by two
			// logical units converted to device pixels. Setting a new title is the only shown step
			// that refreshes titleSize.
			this.titleSize = ControlPaint.MeasureTextItem( value, SystemFonts.DefaultFont );
			this.titleSize.Width += Application.DpiHelper.ToDevice( 2 );
			this.titleSize.Height += Application.DpiHelper.ToDevice( 2 );
			GC.KeepAlive( this );
		} }

		/// <summary>
		/// ビューポートタイトル文字の大きさ
		/// </summary>
		public Size	TitleSize
		{ get {
			return this.titleSize;
		} }

		/// <summary>
		/// 求点平面を等角技法で決められる状態かどうか
		/// </summary>
		public bool EnabledPointReviseOnPaper
		{ [return: MarshalAs( UnmanagedType.U1 )] get {
			// 回転しているときは影響する
			if ( this.view.Rotate != 0 )
				return true;

			// The comparisons use exact equality. With no rotation, only these six direction and
			// elevation pairs disable point revision on paper, so direction 45 with elevation 30
			// gives true, and 89.999 instead of 90 also counts as oblique.
			double direction = this.view.Direction;
			if ( direction == 0.0 && this.view.Elevation == 0.0 )
				return false;
			if ( direction == 0.0 && this.view.Elevation == 90.0 ) // 正面図
				return false;
			if ( direction == 90.0 && this.view.Elevation == 90.0 )
				return false;
			if ( direction == -90.0 && this.view.Elevation == 90.0 )
				return false;
			if ( direction == 180.0 && this.view.Elevation == 90.0 )
				return false;
			if ( direction == 0.0 && this.view.Elevation == 180.0 )
				return false;

			return true;
		} }

		/// <summary>
		/// 求点平面を等角技法で決めるか
		/// </summary>
		public bool	PointReviseOnPaper
		{ [return: MarshalAs( UnmanagedType.U1 )] get {
			// ビューポートバーで立面表示中は常に有効
			if ( this.IsViewportBar && this.EnabledPointReviseOnPaper && this.view.Elevation == 90.0 )
				return true;

			// A viewport bar at elevation 90 returns true whenever point revision on paper is
			// possible, even if the stored flag is off. In every other case both the capability
			// and the stored flag must be true.
			return ( this.EnabledPointReviseOnPaper && this.pointReviseOnPaper );
		} [param: MarshalAs( UnmanagedType.U1 )] set {
			this.pointReviseOnPaper = value;
		} }

		/// <summary>
		/// 求点平面基本角度を有効
		/// </summary>
		public bool	EnabledPointReviseBaseAngle
		{ [return: MarshalAs( UnmanagedType.U1 )] get {
			// ビューポートバーのときは決められた平面での垂直面以外で有効
			if ( this.IsViewportBar ) {
				// For a viewport bar the base angle is honored only on the Top and Bottom planes.
				// Side planes report false whatever the stored flag says.
				View.Plane basePlane = this.view.BasePlane;
				GC.KeepAlive( this );
				if ( basePlane != View.Plane.Top && basePlane != View.Plane.Bottom )
					return false;
			}

			// 求点平面基本角度を有効
			return this.enabledPointReviseBaseAngle;
		} [param: MarshalAs( UnmanagedType.U1 )] set {
			// The raw flag is stored unchanged, and filtering by base plane happens only in the
			// getter. A viewport bar also refreshes its position text here.
			this.enabledPointReviseBaseAngle = value;

			// ビューポートバーの表示テキスト更新
			if ( this.IsViewportBar ) {
				this.UpdateViewportBarPositionText();
			}
		} }

		/// <summary>
		/// 求点平面基本角度
		/// </summary>
		public double PointReviseBaseAngle
		{ get {
			// Top returns the stored angle, Bottom returns it negated, and any other plane returns
			// 0. For example, a stored 15 reads as -15 on a Bottom-plane bar.
			if ( this.IsViewportBar ) {
				View.Plane basePlane = this.view.BasePlane;
				GC.KeepAlive( this );
				if ( basePlane == View.Plane.Top )
					return this.pointReviseBaseAngle;
				else if ( basePlane == View.Plane.Bottom )
					return -this.pointReviseBaseAngle;
				else
					return 0;
			}

			// 求点平面基本角度
			return this.pointReviseBaseAngle;
		} set {
			// Stores the raw angle. Viewport bars then refresh their position text so that it
			// shows the new value.
			this.pointReviseBaseAngle = value;

			// ビューポートバーの表示テキスト更新
			if ( this.IsViewportBar ) {
				this.UpdateViewportBarPositionText();
			}
		} }

		/// <summary>
		/// 高さ入力ができるかどうか
		/// </summary>
		public bool EnabledPointReviseHeight
		{ [return: MarshalAs( UnmanagedType.U1 )] get {
			// 平面図か底面図
			double elevation = this.view.Elevation;
			// Exact comparison: height input is allowed only at elevation 0 or 180, and any other
			// elevation disables it.
			return ( elevation == 0.0 || elevation == 180.0 );
		} }

		/// <summary>
		/// ビューポートバー基本角度を有効
		/// </summary>
		public bool	EnabledViewportBarBaseAngle
		{ [return: MarshalAs( UnmanagedType.U1 )] get {
			// Reads the raw field and bypasses the plane filter in EnabledPointReviseBaseAngle.
			// The setter goes through that property, so the bar text is still refreshed.
			return this.enabledPointReviseBaseAngle;
		} [param: MarshalAs( UnmanagedType.U1 )] set {
			this.EnabledPointReviseBaseAngle = value;
		} }

		/// <summary>
		/// ビューポートバー基本角度
		/// </summary>
		public double ViewportBarBaseAngle
		{ get {
			// Returns the stored angle without negating it for the Bottom plane. The setter goes
			// through PointReviseBaseAngle so that the bar text is refreshed.
			return this.pointReviseBaseAngle;
		} set {
			this.PointReviseBaseAngle = value;
		} }

		/// <summary>
		/// 視点ボタン基本角度
		/// </summary>
		public double ViewButtonBaseAngle
		{ get {
			// Gives the raw stored angle when the flag is set and 0 otherwise, with no plane
			// filter and no negation for the Bottom plane.
			return this.enabledPointReviseBaseAngle ? this.pointReviseBaseAngle : 0.0;
		} }

		/// <summary>
		/// ビューが等角かどうか
		/// </summary>
		public bool IsIsomeView
		{ [return: MarshalAs( UnmanagedType.U1 )] get {
			// The model-space normal decides the result. A near-zero Z means a horizontal line of
			// sight, and near-zero X and Y mean straight up or down, so neither counts as
			// isometric. A normal such as (0.5, 0.5, 0.707) does count.
			Point vector = this.Normal;
			if ( Calc.IsNearZero( vector.Z ) ) {
				GC.KeepAlive( this );
				return false;
			}
			if ( Calc.IsNearZero( vector.X ) && Calc.IsNearZero( vector.Y ) ) {
				GC.KeepAlive( this );
				return false;
			}

			return true;
		} }

		/// <summary>
		/// ビューが平面図かどうか
		/// </summary>
		public bool IsPlaneView
		{ [return: MarshalAs( UnmanagedType.U1 )] get {
			// Exact equality with 0, so a view even slightly off that elevation is not treated as
			// a plan view.
			return ( this.view.Elevation == 0.0 );
		} }

		/// <summary>
		/// ビューが矢示図かどうか
		/// </summary>
		public bool IsSectionView
		{ [return: MarshalAs( UnmanagedType.U1 )] get {
			// Exact equality with 90, matching the elevation test that PointReviseOnPaper uses for
			// viewport bars.
			return ( this.view.Elevation == 90.0 );
		} }

		/// <summary>
		/// ビューがビューポートバーかどうか
		/// </summary>
		public bool IsViewportBar
		{ [return: MarshalAs( UnmanagedType.U1 )] get {
			// The mask clears the low four bits, so IDs 0x80000020 through 0x8000002F count as
			// viewport bars. PreviewViewportID 0x80000003 masks to 0x80000000 and is not a bar.
			bool result = ( ( this.ID & 0xfffffff0 ) == ViewportBarID );
			GC.KeepAlive( this );

			return result;
		} }
	}
}
