/*
 * Runs the application's main MDI window. It keeps the open documents, floating sub forms that
 * each host their own MDI child, the docking bars, the ribbon, the title bar, the status panel and
 * the toolbars. The constructor sets only basic form settings and empty collections. Initialize
 * must run next: it builds every bar and control, registers the bars with the docking manager and
 * hooks Application.Idle. IdleInitialize later closes the splash dialog and opens the start
 * document. In batch use, RunMultiBatches calls RunBatch, which sends each argument object to a
 * type-specific runner such as RunToPDF; that runner opens a document and hands it a command
 * string.
 */
using ValleLia.Commands;
using ValleLia.Commands.Drawing;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Docking;
using ValleLia.Forms.DockingBar;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text.Json;
using System.Windows.Forms;
using Image = System.Drawing.Image;
using Rectangle = System.Drawing.Rectangle;
using static ValleLia.Forms.ControlPaint;

namespace ValleLia {
	public partial class MainForm : Tools.MainForm, IChildFormContainer {
		#region フィールド
		/// <summary>
		/// Open documents. RunToPDF takes the last entry as the document that OpenDocument has just
		/// opened.
		/// </summary>
		List<Document> documents;                // 文書
		TemporaryManager temporaryManager;  // 一時点保存
		Icon docIcon;                                       // 文書アイコン
		Image docIconImage;                         // 文書アイコン
		/// <summary>
		/// Floating sub forms, each hosting MDI children of its own. MdiChildrenWithFloating adds
		/// one entry per sub form after this form's own children.
		/// </summary>
		List<SubForm> subForms;             // サブフォーム
		/// <summary>
		/// When this is not null, ActiveChildForm reads this sub form's active MDI child instead of
		/// this form's.
		/// </summary>
		SubForm activeSubForm;              // アクティブなサブフォーム
		StatusBarProxy statusBarProxy;              // ステータスバープロキシ
		QuickAccessToolBar quickAccessToolBar;  // クイックアクセスツールバー
		QuickAccessFloatingBar quickAccessFloatingBar;  // クイックアクセスフローティングバー
		Ribbon ribbon;                          // リボン
		RibbonPage ribbonWorksharingPage;       // Worksharingのページ
		TitleBar titleBar;                          // タイトルバー
		StatusPanel statusBar;                  // ステータスバー
		Forms.ToolTip toolTip;                            // ツールチップ
		SelectBar selectBar;                        // 選択ツールバー
		ShadingForm shadingForm;                // シェーディングフォーム
		CatendaHubForm catendaHubForm;      // CatendaHubフォーム

		bool visibleScrollBar;                  // スクロールバーを表示
		public uint ScriptRunCount;
		/// <summary>
		/// Made once in the constructor, so ClickEventHandler gives back the same delegate instance
		/// on every call.
		/// </summary>
		EventHandler clickEventHandler;    // クリックイベントハンドラ
		IMouseEnterPanel mouseEnterPanel;   // マウスを入れているパネル
		Keys modifierKeys;

		DockingManager dockingManager;              // ドキングマネージャ
		Forms.DockingBar.Message messageBar;                         // メッセージ・バー
		DockingBarShortcut shortcutBar;          // ライブラリ・バー
		DockingBarProperty propertyBar;             // プロパティ・バー
		DockingBarLayer layerBar;                   // レイヤー・バー
		/// <summary>
		/// Holds exactly ten bars, created in Initialize. get_ViewportBar indexes the array
		/// directly, so an index outside 0 to 9 throws IndexOutOfRangeException.
		/// </summary>
		DockingBarViewport[] viewportBars;          // ビューポート・バー
		DockingBarInterference interferenceBar;     // 干渉検査・バー
		DockingBarSimulation simulationBar;      // シミュレーション・バー
		DockingBarPartsSearch partsSearchBar;       // パーツ検索・バー
		DockingBarMarker markerBar;                 // マーカー・バー
		DockingBarZoom zoomBar;						// ズーム・バー
		DockingBarEntityTree entityTreeBar;			// エンティティ・ツリー・バー
		DockingBarProgressManagement progressManagementBar;	// 進捗管理・バー
		DockingBarRoomSpecification roomSpecificationBar;	// 部屋諸元バー
		DockingBarSmokeExhaustArea smokeExhaustAreaBar;		// 排煙エリア・バー
		/// <summary>
		/// Null until Initialize runs. Before that, the string indexer and get_DebugPanel throw on
		/// TryGetValue instead of returning null.
		/// </summary>
		Dictionary<string, DockingControl> debugBars;   // デバッグ・バー
		DockingBarHvacMeasure hvacMeasureBar;           // SMART HVAC計測・バー

		bool closed;                        // クローズ済み

		private bool idleInitialize;					// 初期化のアイドルが実行中
		private bool idleFocusToActiveDrawingPanel;		// 初期化が終わったときに、アクティブな図面ビューにフォーカスする
		private bool idleRepeatMouseMoveEnterDrawingPanel;   // 初期化が終わったときに、最初に受信したMouseMoveを再実行する
		private bool idleClose;							// 閉じる処理をアイドルから実行中
		private string paintedText;						// ペイントされているテキスト
		private Document firstNewDocument;				// １番目に作成した文書（バッチ実行で使用する）
		private List<OpenDocumentInfo> idleOpenDocumentInfos;        // アイドルで開いた文書情報

		public Form SplashDialog;					// スプラッシュ・パネル
		public OpenDocumentInfo StartOpenDocumentInfo; // 開始時に開く文書

		public bool RunLicenseManager;			// ライセンス・マネージャーを実行
		Timer oneMinuteTimer;                       // 1分
		public long ExitWaitingStartTime;       // 終了保存を開始したとき(0ならば開始していない)
		public int ExitWaitingStartTimeClearMsg;// 終了保存を開始したときのClearMsgカウンタ(0ならば開始していない)
		public bool ReceivedMouseAndKeyMessageInPreFilter; // PreFilterMessageでMouseMove,KeyUp、KeyDownメッセージを受信した

		Process helpProcess;							// ヘルプ・プロセス
		Control helpTopicControl;                   // ヘルプ・トピックにさせるコントロール

		RibbonInfo systemRibbonInfo;	// システム用リボン情報
		Stack<string> startProcessFilenames;			// Process.Start()を実行している最中のファイル名
		StringCollection invalidCommandIDForElectricOption; // ElectricOptionで実行できないコマンドID
		#endregion
		#region プライベート フィールド
		bool moveMode;
		bool sizeMode;
		#endregion
		#region パブリック変数
		private bool stateChanged;
		#endregion
		#region フィールド (ベンチマーク)
		bool benchmark;
		DateTime benchmarkStartTime;
		#endregion

		#region コンストラクタ・デストラクタ
		/// <summary>
		/// メイン・フォームの初期化
		/// </summary>
		public MainForm() {
			// Set only after every step below succeeds. If an exception escapes first, the finally
			// block disposes the half-built form, and the exception still propagates to the
			// caller.
			bool complete = false;
			try {
				//
				// このフォームはメイン フォームです。
				//
				this.IsMdiContainer = true;
				this.Name = "MainForm";

				//
				// アプリケーションアイコン
				//
				this.Icon = Application.Icon.App;

				//
				// 入力
				//
				this.AllowDrop = true;      // ドラッグ・アンド・ドロップを許可する

				//
				// 初期状態
				//
				this.StartPosition = FormStartPosition.Manual;

				//
				// サイズ変更時に再描画
				//
				this.ResizeRedraw = true;

				//
				// ファイル・アイコンを作成
				//
				docIcon = Application.Icon.Doc;
				IntPtr iconHandle = docIcon.Handle;
				// Turns the document icon's handle into a Bitmap, which DocIconImage exposes to
				// callers that need an Image rather than an Icon.
				docIconImage = Bitmap.FromHicon(iconHandle);

				//
				// メンバを初期化
				//
				this.documents = new List<Document>();      // 文書
				this.idleOpenDocumentInfos = new List<OpenDocumentInfo>();

				//
				// サブフォーム
				//
				subForms = new List<SubForm>();
				activeSubForm = null;

				// One shared handler bound to ClickEvent.
				clickEventHandler = new EventHandler(this.ClickEvent);

				complete = true;
			} finally {
				if (!complete)
					base.Dispose(true);
			}
			return;
		}
		#endregion
		#region プロパティ
		public Document ActiveDocument {
			get {
				// Goes through ActiveChildForm, so a child that is active inside a floating sub
				// form counts too. Returns null when no ChildForm is active.
				ChildForm childForm = ActiveChildForm;
				if (childForm == null)
					return null;
				Document document = childForm.Document;
				// Keeps this form reachable until the child's document has been read. The same
				// call follows field reads in many members below.
				GC.KeepAlive(this);
				return document;
			}
		}
		public ChildForm ActiveChildForm {
			get {
				// The field is copied to a local once, so the null check and the use see the same
				// sub form.
				SubForm subForm = activeSubForm;
				if (subForm != null) {
					// The "as" cast returns null when the sub form has no active child or when
					// that child is not a ChildForm.
					ChildForm activeMdiChild = subForm.ActiveMdiChild as ChildForm;
					GC.KeepAlive(this);
					return activeMdiChild;
				} else {
					GC.KeepAlive(this);
					return this.ActiveMdiChild as ChildForm;
				}
			}
		}
		public virtual Document CurrentDocument {
			get {
				// Unlike ActiveDocument, this goes through CurrentChildForm, which looks only at
				// this form's own ActiveMdiChild and ignores sub forms.
				ChildForm childForm = CurrentChildForm;
				if (childForm == null)
					return null;
				Document document = childForm.Document;
				GC.KeepAlive(this);
				return document;
			}
		}
		public virtual ChildForm CurrentChildForm {
			get {
				return ActiveMdiChild as ChildForm;
			}
		}
		public override Form[] MdiChildrenWithFloating {
			get {
				Form[] results;
				//
				// MDI親フォームを基点とした子フォーム
				//
				Form[] mdiChildren = this.MdiChildren;
				int count1 = mdiChildren.Length;
				//
				// フローティング・パネルを基点とした子フォーム
				//
				results = new Form[subForms.Count + count1];
				mdiChildren.CopyTo(results, 0);
				for (int i = 0; i < subForms.Count; i++)
					results[count1 + i] = subForms[i].ActiveMdiChild;
				GC.KeepAlive(this);
				return results;
			}
		}
		public override Form ActiveMdiChildWithFloating {
			get {
				return ActiveChildForm;
			}
		}
		public Icon DocIcon {
			get {
				return docIcon;
			}
		}
		public override Image DocIconImage {
			get {
				return docIconImage;
			}
		}
		public IStatusBar MainStatusBar {
			get {
				return statusBar;
			}
		}
		public override IStatusBar StatusBar {
			get {
				return statusBarProxy;
			}
		}
		public override IMainFormMessageBar MessageBar {
			get {
				return messageBar;
			}
		}
		public override bool CreatedShortcutBar {
			get {
				bool result = (shortcutBar.Created);
				GC.KeepAlive(this);
				return result;
			}
		}
		public override IMainFormShortcutBar ShortcutBar {
			get {
				// The panel is built on first access: the getter waits for loading, then creates
				// the panel. CreatedShortcutBar lets callers check this state without setting off
				// the creation.
				if (!shortcutBar.Created) {
					shortcutBar.WaitLoading();
					shortcutBar.CreatePanel();
				}
				GC.KeepAlive(this);
				return shortcutBar;
			}
		}
		public override IMainFormToolTip ToolTip {
			get {
				return toolTip;
			}
		}
		public override IMainFormSelectBar SelectBar {
			get {
				return selectBar;
			}
		}

		public override IMainFormDebugPanel get_DebugPanel(string name) {
			DockingControl dockingControl = null;
			// Returns null for an unknown name, and also when the registered control does not
			// implement IMainFormDebugPanel.
			if (!debugBars.TryGetValue(name, out dockingControl)) {
				GC.KeepAlive(this);
				return null;
			}
			return dockingControl as IMainFormDebugPanel;
		}
		public override string SelectedRibonPageName {
			get {
				string selectedName = ribbon.SelectedName;
				GC.KeepAlive(this);
				return selectedName;
			}
			set {
				ribbon.SelectedName = value;
				GC.KeepAlive(this);
			}
		}
		public override IMouseEnterPanel MouseEnterPanel {
			get {
				return mouseEnterPanel;
			}
			set {
				mouseEnterPanel = value;
			}
		}
		public override EventHandler ClickEventHandler {
			get {
				return clickEventHandler;
			}
		}
		public override bool RibbonMinimize {
			get {
				bool result = ribbon.Minimize;
				GC.KeepAlive(this);
				return result;
			}
		}
		public override int RibbonSelectedIndex {
			get {
				int result = ribbon.SelectedIndex;
				GC.KeepAlive(this);
				return result;
			}
			set {
				ribbon.SelectedIndex = value;
				GC.KeepAlive(this);
			}
		}
		public Ribbon Ribbon {
			get {
				return ribbon;
			}
		}
		public bool VisibleRibbonWorksharingPage {
			get {
				// Visibility means only that the ribbon holds a page named "Worksharing". The
				// setter inserts ribbonWorksharingPage at index 0, or removes that page by name,
				// and acts only when the state would change, so the page is never added twice.
				bool result = ribbon.IndexOf("Worksharing") >= 0;
				GC.KeepAlive(this);
				return result;
			}
			set {
				if (value) {
					if (!VisibleRibbonWorksharingPage)
						ribbon.Insert(0, ribbonWorksharingPage);
				} else {
					if (VisibleRibbonWorksharingPage)
						ribbon.Remove("Worksharing");
				}
				GC.KeepAlive(this);
			}
		}
		public DockingManager DockingManager {
			get {
				return dockingManager;
			}
		}
		/// <summary>
		/// ドッキングバーを隠している時（自分の機能として隠しているだけ）は、文書をアクティブにした時にドッキングバーを再表示する
		/// </summary>
		public bool IsHoverShowDockingBar {
			get {
				bool result = dockingManager.IsHoverShow;
				GC.KeepAlive(this);
				return result;
			}
		}
		public DockingBarProperty PropertyBar {
			get {
				return propertyBar;
			}
		}
		public DockingBarLayer LayerBar {
			get {
				return layerBar;
			}
		}
		public DockingBarViewport get_ViewportBar(int index) {
			return viewportBars[index];
		}
		public DockingBarInterference InterferenceBar {
			get {
				return interferenceBar;
			}
		}
		public DockingBarSimulation SimulationBar {
			get {
				return simulationBar;
			}
		}
		public DockingBarPartsSearch PartsSearchBar {
			get {
				return partsSearchBar;
			}
		}
		/// <summary>
		/// DockingBarMarkerクラス型のインスタンスを取得します。
		/// </summary>
		public DockingBarMarker MarkerBar {
			get {
				return markerBar;
			}
		}
		/// <summary>
		/// DockingBarZoomクラス型のインスタンスを取得します。
		/// </summary>
		public DockingBarZoom ZoomBar {
			get {
				return zoomBar;
			}
		}
		/// <summary>
		/// DockingBarEntityTreeクラス型のインスタンスを取得します。
		/// </summary>
		public DockingBarEntityTree EntityTreeBar {
			get {
				return entityTreeBar;
			}
		}
		/// <summary>
		/// DockingBarProgressManagementクラス型のインスタンスを取得します。
		/// </summary>
		public DockingBarProgressManagement ProgressManagementBar {
			get {
				return progressManagementBar;
			}
		}
		/// <summary>
		/// DockingBarRoomSpecificationクラス型のインスタンスを取得します。
		/// </summary>
		public DockingBarRoomSpecification RoomSpecificationBar {
			get {
				return roomSpecificationBar;
			}
		}
		/// <summary>
		/// DockingBarSmokeExhaustAreaクラス型のインスタンスを取得します。
		/// </summary>
		public DockingBarSmokeExhaustArea SmokeExhaustAreaBar {
			get {
				return smokeExhaustAreaBar;
			}
		}
		/// <summary>
		/// DockingBarHvacMeasureクラス型のインスタンスを取得します。
		/// </summary>
		public DockingBarHvacMeasure HvacMeasureBar {
			get {
				return hvacMeasureBar;
			}
		}
		/// <summary>
		/// DockingControlをデバッグ・メニューから開く場合に、
		/// プロパティで取得する。
		/// 
		/// 使い方では、取得してから、型変換する。
		/// ex) xxxxDockingBar = (DockingBarxxxx)mainForm[xxxx];
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("DebugBar")]
		public DockingControl this[string name] {
			get {
				DockingControl dockingControl = null;
				// Same lookup as get_DebugPanel, but returns the DockingControl uncast and leaves
				// the type conversion to the caller.
				if (!debugBars.TryGetValue(name, out dockingControl)) {
					GC.KeepAlive(this);
					return null;
				}
				return dockingControl;
			}
		}
		/// <summary>
		/// CatendaHub情報を取得する
		/// </summary>
		public CatendaHubForm CatendaHubForm {
			get {
				return catendaHubForm;
			}
		}
		/// <summary>
		/// CatendaHubパネルを取得する
		/// </summary>
		public CatendaHubPanel CatendaHubPanel {
			get {
				CatendaHubForm catendaHubForm = this.catendaHubForm;
				// Null when no such form has been assigned yet.
				CatendaHubPanel result = (catendaHubForm != null) ? catendaHubForm.Panel : null;
				GC.KeepAlive(this);
				return result;
			}
		}
		public ShadingForm ShadingForm {
			get {
				return shadingForm;
			}
		}
		/// <summary>
		/// スクロールバーを表示するか
		/// </summary>
		public bool VisibleScrollBar {
			get {
				return visibleScrollBar;
			}
		}
		/// <summary>
		/// 一時点保存機能が有効か
		/// </summary>
		public bool EnabledTemporaryManager {
			get {
				// Enabled exactly when a temporaryManager instance exists.
				return (temporaryManager != null);
			}
		}
		#endregion

		#region 外部プロジェクトから参照
		public void Initialize(ushort addLibrarySheet, bool batchRun) {
			// Scaling is fixed to 96 DPI in Dpi mode between SuspendLayout and
			// ResumeLayout(false), so no layout pass runs at this point.
			SuspendLayout();

			float dpiX = 96, dpiY = 96;
			{
				SizeF autoScaleDimensions = new SizeF(dpiX, dpiY);
				this.AutoScaleDimensions = autoScaleDimensions;
			}
			this.AutoScaleMode = AutoScaleMode.Dpi;
			ResumeLayout(false);

			//
			// スクロールバー表示状態
			//
			{
				const string key = "MainForm.ScrollBar";
				// Scroll bars are shown when no stored value exists.
				visibleScrollBar = Application.Parameters.GetBoolean(key, true);
			}
			//
			// フォーム・サイズ
			//
			{
				// Stored bounds default to (0, 0, 800, 600). BoundsInWorkingArea adjusts them
				// before they are applied to the form.
				Rectangle bounds = new Rectangle();
				{
					const string key = "MainForm.Bounds.X";
					bounds.X = Application.Parameters.GetDots(key, 0, true);
				}
				{
					const string key = "MainForm.Bounds.Y";
					bounds.Y = Application.Parameters.GetDots(key, 0, true);
				}
				{
					const string key = "MainForm.Bounds.Width";
					bounds.Width = Application.Parameters.GetDots(key, 800, true);
				}
				{
					const string key = "MainForm.Bounds.Height";
					bounds.Height = Application.Parameters.GetDots(key, 600, true);
				}
				Rectangle bounds2 = BoundsInWorkingArea(bounds);
				this.Bounds = bounds2;
			}
			{
				const string key = "MainForm.Maximized";
				// The window opens maximized unless the stored value says otherwise.
				if (Application.Parameters.GetBoolean(key, true))
					this.WindowState = FormWindowState.Maximized;
				else
					this.WindowState = FormWindowState.Normal;
			}

			// The plain description is the title unless either debug flag is on. Otherwise the
			// enabled parts are joined with " - " in a fixed order: build, internal version
			// string, description. With both flags on, the title has three parts.
			if (!Application.get_Debug("ビルド番号をタイトルに表示") && !Application.get_Debug("内部バージョンをタイトルに表示")) {
				Text = Application.Info.Description;
			} else {
				List<string> titleParts = new List<string>();
				if (Application.get_Debug("ビルド番号をタイトルに表示"))
					titleParts.Add(Application.Info.Build);
				if (Application.get_Debug("内部バージョンをタイトルに表示"))
					titleParts.Add("12.0.0.13");
				titleParts.Add(Application.Info.Description);
				Text = String.Join(" - ", titleParts);
			}

			//
			// ヒント
			//
			{
				Forms.ToolTip toolTip = new Forms.ToolTip();
				this.toolTip = toolTip;
				// The tooltip receives a back reference to this form.
				toolTip.MainForm = this;
			}
			//
			// ドッキング管理者
			//
			dockingManager = new DockingManager(this, batchRun);
			//
			// ドッキング・バーを作成
			//
			{
				Forms.DockingBar.Message dockingControl = new Forms.DockingBar.Message();
				this.messageBar = dockingControl;
				// Every bar is registered under a key and a display label. dockingManager.Load
				// runs only after all of them have been added.
				dockingManager.AddControl("MessageBar", "メッセージ", dockingControl);
			}
			{
				DockingBarProperty dockingControl = new DockingBarProperty();
				this.propertyBar = dockingControl;
				dockingManager.AddControl("PropertyBar", "プロパティ", dockingControl);
			}
			{
				DockingBarLayer dockingControl = new DockingBarLayer();
				this.layerBar = dockingControl;
				dockingManager.AddControl("LayerBar", "レイヤー", dockingControl);
			}

			string number;
			viewportBars = new DockingBarViewport[10];
			// The first bar has no suffix; the others get "(i+1)". So the keys run ViewportBar,
			// ViewportBar(2), up to ViewportBar(10), and the labels follow the same pattern.
			for (int i = 0; i < viewportBars.Length; i++) {
				if (i == 0)
					number = String.Empty;
				else
					number = String.Format("({0})", i + 1);
				//
				viewportBars[i] = new DockingBarViewport();
				// All ten viewport bars share the same three handlers.
				viewportBars[i].ShowChanged += new System.EventHandler(ViewportBarShowChanged);
				viewportBars[i].FloatingActivated += new System.EventHandler(ViewportBarFloatingActivated);
				viewportBars[i].ParentPanelChanged += new System.EventHandler(ViewportBarParentPanelChanged);
				DockingBarViewport dockingControl = viewportBars[i];
				string label = "アラウンド ビュー";
				string key = "ViewportBar";
				dockingManager.AddControl($"{key}{number}", $"{label}{number}", dockingControl);
			}
			//
			// ショートカット
			//
			{
				// addLibrarySheet from the caller is passed straight to the library bar.
				DockingBarShortcut dockingControl = new DockingBarShortcut(addLibrarySheet);
				this.shortcutBar = dockingControl;
				dockingManager.AddControl("ShortcutBar", "ライブラリ", dockingControl);
			}

			//
			// 干渉検査
			//
			{
				DockingBarInterference dockingControl = new DockingBarInterference();
				this.interferenceBar = dockingControl;
				dockingManager.AddControl("InterferenceBar", "干渉検査", dockingControl);
			}

			//
			// パーツ検索
			//
			{
				DockingBarPartsSearch dockingControl = new DockingBarPartsSearch();
				this.partsSearchBar = dockingControl;
				dockingManager.AddControl("PartsSearchBar", "検索", dockingControl);
			}

			//
			// ズーム
			//
			{
				zoomBar = new DockingBarZoom();
				zoomBar.ShowChanged += new System.EventHandler(ZoomBarShowChanged);
				zoomBar.FloatingActivated += new System.EventHandler(ZoomBarFloatingActivated);
				zoomBar.ParentPanelChanged += new System.EventHandler(ZoomBarParentPanelChanged);
				dockingManager.AddControl("ZoomBar", "ズーム", zoomBar);
			}
			//
			// エンティティ・ツリー
			//
			{
				entityTreeBar = new DockingBarEntityTree();
				entityTreeBar.ShowChanged += new System.EventHandler(EntityTreeBarShowChanged);
				dockingManager.AddControl("EntityTreeBar", "系統管理", entityTreeBar);
			}
			//
			// 進捗管理
			//
			{
				DockingBarProgressManagement dockingControl = new DockingBarProgressManagement();
				this.progressManagementBar = dockingControl;
				dockingManager.AddControl("ProgressManagementBar", "進捗管理", dockingControl);
			}
			//
			// 部屋諸元
			//
			if (!Application.Info.AcademicOption) {
				DockingBarRoomSpecification dockingControl = new DockingBarRoomSpecification();
				this.roomSpecificationBar = dockingControl;
				dockingManager.AddControl("RoomSpecificationBar", "部屋諸元", dockingControl);
			}
			//
			// 排煙エリア
			//
			{
				DockingBarSmokeExhaustArea dockingControl = new DockingBarSmokeExhaustArea();
				this.smokeExhaustAreaBar = dockingControl;
				dockingManager.AddControl("SmokeExhaustAreaBar", "排煙エリア", dockingControl);
			}
			//
			//図面マーカー
			//
			{
				// Created here whether or not debug mode is on. After Initialize, lookups by name
				// return null instead of throwing.
				debugBars = new Dictionary<string, DockingControl>();

				// マーカー
				DockingBarMarker dockingControl = new DockingBarMarker();
				this.markerBar = dockingControl;
				dockingManager.AddControl("MarkerBar", "図面マーカー", dockingControl);
			}
			//
			// デバッグ・パネル
			//
			if (Application.Debug) {
				// Only flags that start with "[開発.", end with "パネルの表示" and are turned on produce a
				// panel.
				foreach (string flagKey in Application.DebugFlags.Flags) {
					if (!flagKey.StartsWith("[開発.")) continue;
					if (!flagKey.EndsWith("パネルの表示")) continue;
					if (!Application.get_Debug(flagKey)) continue;
					//
					int startIndex = flagKey.IndexOf("[") + 1;
					startIndex = flagKey.IndexOf(".", startIndex) + 1;
					int length = flagKey.IndexOf("]") - startIndex;
					string partName = flagKey.Substring(startIndex, length);
					if (partName.StartsWith("Cmd.")) {
						partName = partName.Substring(partName.IndexOf('.') + 1);
						partName = partName.Substring(partName.IndexOf('.') + 1);
					}
					//
					string assemblyName = "ValleLia.Forms";
					// The type is looked up by name as "ValleLia.Forms.DockingBar.DockingBar" plus
					// the part name, inside the ValleLia.Forms assembly.
					string typeName = $"{assemblyName}.DockingBar.DockingBar{partName}";
					DockingControl dockingControl = null;
					try {
						// Any failure to create the instance is swallowed, and that flag is
						// skipped. A result that is not a DockingControl becomes null through the
						// "as" cast and is skipped as well.
						dockingControl = AppDomain.CurrentDomain.CreateInstanceAndUnwrap(assemblyName, typeName) as DockingControl;
					} catch (Exception) { // アセンブリがない場合には、無視
						dockingControl = null;
					}
					if (dockingControl == null) continue;
					debugBars[partName] = dockingControl;

					string label = null;
					const string name = "DebugDockingPanel";
					// The label comes from the "DebugDockingPanel" value list, looked up by part
					// name. It falls back to the part name when the list is missing or the entry
					// is empty.
					ValueList valueList = Application.ValueLists[name];
					if (valueList != null)
						label = valueList.get_ValueOfName(partName);
					if (label == null || label.Length == 0)
						label = partName;

					// Registered under the part name plus "Bar", for example "FooBar".
					dockingManager.AddControl(partName + "Bar", label, dockingControl);
				}
			}
			//
			// ドッキング設定
			//
			if (!batchRun) {
				//
				dockingManager.Load();
				// The null-conditional calls skip whichever of these bars has not been assigned.
				if (Application.Info.ElectricOption || Application.ElectricMode) {
					simulationBar?.HidePanel();
					hvacMeasureBar?.HidePanel();
				}
				// The library bar is hidden after the layout loads, so its panel is built only
				// when first requested through ShortcutBar.
				shortcutBar.HidePanel();
			}
			//
			// クイックアクセスツールバー
			//
			{
				ToolBarInfo toolBarInfo = new ToolBarInfo();
				// Toolbar contents are read from a fixed XML file in the application's files
				// directory. The toolbar is parented to this form before its own Load runs.
				string path = Application.Directories.Files + "QuickAccessToolBarInfoViewer.xml";
				toolBarInfo.Load(path);
				//
				QuickAccessToolBar quickAccessToolbar = new QuickAccessToolBar();
				this.quickAccessToolBar = quickAccessToolbar;

				{
					// ツールバー情報を設定する
					quickAccessToolbar.SetToolBarInfo(toolBarInfo);

					quickAccessToolbar.Parent = this;
					quickAccessToolbar.Load();
				}
			}

			MainMenuStrip = new MenuStrip();
			// An empty MenuStrip with zero height is set as MainMenuStrip, so it takes up no
			// visible space.
			MainMenuStrip.Height = 0;

			//
			// リボン
			//
			{
				//
				// リボンを初期化
				//
				Ribbon ribbon = new Ribbon(this);
				this.ribbon = ribbon;
				ribbon.Parent = this;
			}
			//
			// タイトルバー
			//
			{
				TitleBar titleBar = new TitleBar();
				this.titleBar = titleBar;
				titleBar.Parent = this;
			}
			//
			// クイックアクセスツールバーの右配置 
			// 
			titleBar.QuickAccessToolBarToRight = quickAccessToolBar.RightMode;
			UpdateQuickAccessToolBarBounds();
			//
			// ステータスバー
			//
			{
				StatusPanel statusBar = new StatusPanel();
				this.statusBar = statusBar;
				statusBar.Parent = this;
			}

			// StatusBar returns this proxy, while MainStatusBar returns the panel itself.
			statusBarProxy = new StatusBarProxy(this);

			// The ribbon setup runs in order: load, built-in initialization, custom additions,
			// then the item visibility update.
			ribbon.Load();
			InitializeRibbon();
			ribbon.AddCustom();
			ribbon.UpdateVisibleOfItem();
			selectBar = new SelectBar();
			//
			// 一時ファイルとキャッシュファイルを削除する
			//
			DeleteTempFile();
			DeleteCacheFile();

			// The Idle handler is attached last, after every control exists.
			System.Windows.Forms.Application.Idle += new EventHandler(Idle);
			Application.DpiHelper.SetupDefaultFont(this);
		}
		/// <summary>
		/// Idleで初期化する必要がある処理をします。
		/// </summary>
		public void IdleInitialize() {
			// SplashDialog must be set when this runs. It is cleared afterward, so a second call
			// throws.
			SplashDialog.Close();
			SplashDialog = null;
			//
			dockingManager.CompensateForDockingPanel(GetDockingPanelHeight());
			{
				OpenDocumentInfo openDocumentInfo = this.StartOpenDocumentInfo;
				if (openDocumentInfo != null) {
					// The extension is upper-cased with the invariant culture, so the comparisons
					// ignore case. Each of the two special extensions is refused with an error
					// message unless its matching add-in flag is set. Any other file is opened.
					string extension = Path.GetExtension(openDocumentInfo.FileName).ToUpperInvariant();
					string fileName = Path.GetFileName(this.StartOpenDocumentInfo.FileName);
					if (!Application.Info.RevitAddin && extension == ".REBROLINKFROMREVIT") {
						Application.Message.Error(String.Format("{0}は、開けません。", fileName));
					} else if (!Application.Info.InfiPointsAddin && extension == ".REBROLINKFROMINFIPOINTS") {
						Application.Message.Error(String.Format("{0}は、開けません。", fileName));
					} else {
						this.OpenDocument(this.StartOpenDocumentInfo);
					}
				}
			}

			if (Application.EasterEggs.Benchmark) {
				Process currentProcess = Process.GetCurrentProcess();
				// Shows the time since process start in seconds with the format "#,##0.#". For
				// example, 12.34 seconds shows as 12.3.
				Application.Message.Normal("起動時間{0:#,##0.#}秒", (DateTime.Now - currentProcess.StartTime).TotalSeconds);
			}
			GC.KeepAlive(this);
		}
		public int RunMultiBatches(ToMultiExportInfo toMultiExportInfo) {
			// Each file's commands run in order. A null exit code is not logged. An exception is
			// logged for that command only, and the loop moves on. Once a file's commands finish,
			// its document is closed if it can be found.
			foreach (string filename in toMultiExportInfo.Groups.Keys) {
				toMultiExportInfo.WriteLog($"\"{filename}\"");
				foreach (var cmdLn in toMultiExportInfo.Groups[filename]) {
					try {
						int? exitCode = RunBatch(cmdLn.ArgInfo);
						if (exitCode != null) {
							toMultiExportInfo.WriteLog(cmdLn, exitCode.Value);
						}
					} catch (Exception ex) {
						toMultiExportInfo.WriteExceptionLog(cmdLn, ex.Message);
					}
				}
				Document document = FindDocument(filename);
				if (document != null) document.Close();
			}
			//
			toMultiExportInfo.ProcessEndtoLog();
			// The overall exit code is read from the info object after ProcessEndtoLog has run.
			int result = toMultiExportInfo.ExitCode;
			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// バッチ処理を実行します。
		/// </summary>
		public int? RunBatch(object cmdLineArgInfo) {
			// Each type is tested in a fixed order, and the first match decides the runner. An
			// object of any other type, or null, returns null, which RunMultiBatches does not log.
			ToPdfInfo toPdfInfo = cmdLineArgInfo as ToPdfInfo;
			ToIfcInfo toIfcInfo = cmdLineArgInfo as ToIfcInfo;
			ToDwgInfo toDwgInfo = cmdLineArgInfo as ToDwgInfo;
			ToGltfInfo toGltfInfo = cmdLineArgInfo as ToGltfInfo;
			ToPropertyExportInfo toPropertyExportInfo = cmdLineArgInfo as ToPropertyExportInfo;
			ToFilderInfo toFilderInfo = cmdLineArgInfo as ToFilderInfo;
			ToRebroToGoInfo toRebroToGoInfo = cmdLineArgInfo as ToRebroToGoInfo;
			FromFilderInfo fromFilderInfo = cmdLineArgInfo as FromFilderInfo;
			int? result = null;
			if (toPdfInfo != null) {
				result = RunToPDF(toPdfInfo);
			} else if (toIfcInfo != null) {
				result = RunToIFC(toIfcInfo);
			} else if (toDwgInfo != null) {
				result = RunToDWG(toDwgInfo);
			} else if (toGltfInfo != null) {
				result = RunToGLTF(toGltfInfo);
			} else if (toPropertyExportInfo != null) {
				result = RunToPropertyExport(toPropertyExportInfo);
			} else if (toFilderInfo != null) {
				result = RunToFilder(toFilderInfo);
			} else if (toRebroToGoInfo != null) {
				result = RunToRebroToGo(toRebroToGoInfo);
			} else if (fromFilderInfo != null) {
				result = RunFromFilder(fromFilderInfo);
			}
			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// PDF出力バッチ処理を実行します。
		/// </summary>
		public int RunToPDF(ToPdfInfo toPdfInfo) {
			// The result is -1 when the input file does not exist, -2 when opening it fails, and
			// otherwise whatever the document's batch command returns.
			int exitCode;
			//
			// ファイルを検索する
			//
			if (File.Exists(toPdfInfo.RebFileName)) {
				//
				// 文書を開く
				//
				if (OpenDocument(new OpenDocumentInfo(toPdfInfo.RebFileName, true, null, false, false))) {
					//
					// コマンドを実行する
					//
					int index = documents.Count - 1;
					// The command string is the command ID, the PDF path and the option, joined
					// with "|" then "||". For example, "a.pdf" with option "x" gives
					// "Cmd.Drawing.ExportPDF|a.pdf||x".
					string combined = "Cmd.Drawing.ExportPDF" + "|"
						+ toPdfInfo.PdfFileName + "||"
						+ toPdfInfo.Option;
					exitCode = documents[index].OnBatchCommand(combined);
				} else {
					exitCode = -2;
				}
			} else {
				exitCode = -1;
			}
			GC.KeepAlive(this);
			return exitCode;
		}
		#endregion
	}
}
