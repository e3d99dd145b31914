/*
 * Hosts the CG shading view: a ShadingPanel fills the right half of a split container, while the
 * movie, scene, parts and markup panels share the left half or move into a separate panel form. A
 * toolbar, or an optional controller dialog, drives view presets, floor height, movement speed,
 * measuring, selection, alpha mode, capture and printing. Initialize must be called after
 * construction, because it creates every panel and restores layout, floor-height history and speed
 * from Application.Parameters; OnFormClosed and SavePanelSize write those values back. Checking
 * one side-panel button unchecks the other two, and the docking button moves all four panels
 * between the split container and the separate form. Floor-height changes are animated by a 50 ms
 * timer, StartMarkupMode and EndMarkupMode wrap scene editing around a backup clone, and PrintPage
 * lowers the stored print resolution until a capture succeeds.
 */
namespace ValleLia.Shading
{
    #region 名前空間

    using ValleLia.Drawing;
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using ValleLia.Math;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Rectangle = System.Drawing.Rectangle;
    using Application = ValleLia.Application;

    #endregion

    /// <summary>シェーディングのフォーム</summary>
    public partial class ShadingForm : Form, ValleLia.Tools.IHelpTopic
    {
        #region フィールド

        /// <summary>最小マージン</summary>
        private const int MinimumMargin = 39;

        /// <summary>印刷ページの上マージン(単位:ミリ)</summary>
        public const float PageTopMarginByMM = 20;

        /// <summary>印刷ページの下マージン(単位:ミリ)</summary>
        public const float PageBottomMarginByMM = 10;

        /// <summary>印刷ページの左マージン(単位:ミリ)</summary>
        public const float PageLeftMarginByMM = 10;

        /// <summary>印刷ページの右マージン(単位:ミリ)</summary>
        public const float PageRightMarginByMM = 10;

        /// <summary>印刷タブ名のフォント高さ(単位:ポイント)</summary>
        public const float TabNameFontHeightByPoint = 10;

        /// <summary>印刷シーン名のフォント高さ(単位:ポイント)</summary>
        public const float SceneNameFontHeightByPoint = 16;

        /// <summary>印刷日時のフォント高さ(単位:ポイント)</summary>
        public const float DateFontHeightByPoint = 10;

        /// <summary>印刷画像の下マージン用フォントサイズ比(= コメント用フォント)</summary>
        public const float PictBottomMarginByFontSizeRatio = 0.5f;

        /// <summary>印刷コメントのフォント高さ(単位:ポイント)</summary>
        public const float CommentFontHeightByPoint = 10;

        /// <summary>印刷コメント行数(通常)</summary>
        public const int CommentDefaultLines = 3;

        /// <summary>印刷コメント行数(最大)</summary>
        public const int CommentMaxLines = 5;

        /// <summary>ＣＧパネル</summary>
        private ShadingPanel shadingPanel;

        /// <summary>ムービーパネル</summary>
        private ShadingMoviePanel moviePanel;

        /// <summary>シーンパネル</summary>
        private ShadingScenePanel scenePanel;

        /// <summary>マークアップパネル</summary>
        private ShadingMarkupPanel markupPanel;

        /// <summary>部品一覧パネル</summary>
        private ShadingPartsPanel partsPanel;

        /// <summary>状態ダイアログ</summary>
        private ProgressDialog progressDialog;

        /// <summary>プロパティフォーム</summary>
        /// <remarks>プロパティフォームはパネルのドッキング状態に左右されないフォームなので、特別扱いにする</remarks> 
        private ShadingPropertyForm propertyForm;

        /// <summary>マークアップするシーン</summary>
        private Scene markupScene;

        /// <summary>パネルを分離した時のフォーム</summary>
        private ShadingSeparatePanelForm separatePanelForm;

        /// <summary>最大化の復元が必要か</summary>
        private bool restoreMaximized;

        /// <summary>ピン止めフラグ</summary>
        private bool isPin;

        /// <summary>画像：アルファ方式１</summary>
        private System.Drawing.Image imageAlpha1;

        /// <summary>画像：アルファ方式２</summary>
        private Image imageAlpha2;

        /// <summary>画像：アルファ方式３</summary>
        private Image imageAlpha3;

        /// <summary>コントローラダイアログ</summary>
        private ShadingControllerDialog controllerDlg;

        /// <summary>フロアイベントフラグ</summary>
        private bool eventPositionZ;

        /// <summary>
        /// Drives the floor-height animation. It is created in the constructor with a 50 ms
        /// interval and started by TimerStart; each tick runs TimerAction, which walks the camera
        /// up or down until moveHeight reaches zero. ReleaseResources disposes it.
        /// </summary>
        private System.Windows.Forms.Timer timerAction;

        /// <summary>アクション前回時刻</summary>
        private DateTime lastTime;

        /// <summary>アクションの種類</summary>
        private ShadingControllerDialog.ActionTypes actionType;

        /// <summary>移動高さ</summary>
        private double moveHeight;

        /// <summary>コントローラのクリック移動距離</summary>
        private double controllerClickLength;

        /// <summary>コントローラの移動ピッチ高さ</summary>
        private double controllerHeightPitch;

        /// <summary>フロア高さにフォーカスがあるか</summary>
        private bool isFocusFloorHeight;

        /// <summary>パネルが分離しているか</summary>
        private bool isSeparatePanel;

        /// <summary>編集前のバックアップシーン</summary>
        private Scene backupBeforeEditScene;

        /// <summary>マークアップ前に選択していたシーン</summary>
        private Scene markupLastSelectScene;

        /// <summary>印刷開始時の解像度</summary>
        private int printInitResolution;

        /// <summary>印刷番号 (0～)</summary>
        private int printCurrentIndex;

        /// <summary>印刷が中断されているか</summary>
        private bool printStopped;

        /// <summary>印刷するシーン</summary>
        public Scenes PrintScenes;

        /// <summary>印刷部数</summary>
        private static int printCopies = 1;

        #endregion フィールド

        #region メソッド(public)

        /// <summary>コンストラクタ</summary>
        public ShadingForm()
        {
            // Becomes true only after every constructor step has finished. If any step throws, the
            // finally block still sees false and disposes the partly built form, and the exception
            // then reaches the caller.
            var succeeded = false;

            try
            {
                this.InitializeComponent();

                //! フォームのフォント設定
                Application.DpiHelper.SetupDefaultFont(this);

                //! 高さ移動タイマ設定
                System.Windows.Forms.Timer timer;
                // The timer is created stopped. Only TimerStart, reached from a floor-height
                // change, starts it, so constructing the form never moves the view.
                this.timerAction = timer = new System.Windows.Forms.Timer();
                // 50 ms is only the nominal period. TimerAction measures the real time elapsed
                // since lastTime, so a late tick moves proportionally further instead of losing
                // distance.
                timer.Interval = 50; // 50ミリ秒間隔で実行
                timer.Tick += new EventHandler(this.TimerAction);
                //
                // spliterと兄弟パネルの不整合による問題を避けるため所属パネル切換えにおいてサスペンド中抑制を止める
                splitContainerPanel.DisableSuspendDrawing = true;

                succeeded = true;
            }
            finally
            {
                if (!succeeded)
                {
                    base.Dispose(true);
                }
            }
        }

        #endregion  

        #region プロパティ(public)

        /// <summary>ＣＧパネルの取得</summary>
        public ShadingPanel ShadingPanel
        {
            get
            {
                return this.shadingPanel;
            }
        }

        /// <summary>ムービーパネルの取得</summary>
        public ShadingMoviePanel MoviePanel
        {
            get
            {
                return this.moviePanel;
            }
        }

        /// <summary>シーンパネルの取得</summary>
        public ShadingScenePanel ScenePanel
        {
            get
            {
                return this.scenePanel;
            }
        }

        /// <summary>マークアップパネルの取得</summary>
        public ShadingMarkupPanel MarkupPanel
        {
            get
            {
                return this.markupPanel;
            }
        }

        /// <summary>マークアップしているシーンの取得</summary>
        public Scene MarkupScene
        {
            get
            {
                return this.markupScene;
            }
        }

        /// <summary>部品一覧パネルの取得</summary>
        public ShadingPartsPanel PartsPanel
        {
            get
            {
                return this.partsPanel;
            }
        }

        /// <summary>シェーディングデータの設定と取得</summary>
        public ShadingDocument ShadingDocument
        {
            get
            {
                // GC.KeepAlive(this), which recurs throughout the class, only keeps the form
                // object reachable up to that call. It changes neither the returned value nor any
                // state.
                var result = shadingPanel.ShadingDocument;

                GC.KeepAlive(this);

                return result;
            }
            // Replacing the document first ends every mode tied to the old model. Markup ends with
            // its edits flushed into the old scene, the panel returns to move-entity mode, and
            // measuring is switched off. All of this runs before shadingPanel.ShadingDocument is
            // replaced, so it still acts on the old document.
            set
            {
                // モデル変更なので、マークアップと移動モードは強制終了
                EndMarkupMode(true);
                shadingPanel.EnterMoveEntityMode();

                // ShadingDocument still returns the old document at this point, so measure mode is
                // reset only when a previous model was loaded.
                if (this.MeasureMode && this.ShadingDocument != null)
                {
                    this.MeasureMode = false;
                }

                shadingPanel.CelestialSphereInfo = null;

                // 部品一覧の展開情報を更新
                this.partsPanel.UpdateExpand();

                // After this assignment the rest of the setter reads the new document's
                // collections through shadingPanel.ShadingDocument.
                shadingPanel.ShadingDocument = value;

                // A null document clears the data of every side panel. The property form,
                // controller dialog and separate panel form are emptied or hidden rather than
                // closed, so they can reappear when the next document arrives.
                if (value == null)
                {
                    moviePanel.MovieScenes = null;
                    scenePanel.Scenes = null;
                    partsPanel.PartsOutlines = null;

                    // 関連フォームのクリア
                    if(this.propertyForm != null)
                    {
                        this.propertyForm.PropertyPanel = null;
                    }

                    if(this.controllerDlg != null)
                    {
                        this.controllerDlg.Visible = false;
                    }

                    if(this.separatePanelForm != null)
                    {
                        this.separatePanelForm.Visible = false;
                    }
                }
                else
                {
                    // 部品一覧が表示されていて未初期化なら更新する
                    if (this.ShowPartsPanel && this.shadingPanel.ShadingDocument.PartsOutlines != null && !this.shadingPanel.ShadingDocument.PartsOutlines.IsInitialized)
                    {
                        // The outline is rebuilt through the document's command only when the
                        // parts panel is shown and its outline exists but reports itself
                        // uninitialised. A hidden panel gets its rebuild later, when
                        // ShowPartsPanel is set to true.
                        string command = "Doc.ShadingPartsOutlineUpdate";
                        shadingPanel.ShadingDocument.Document.OnCommand(command);
                    }

                    // 各パネルへデータを設定
                    var scenes = shadingPanel.ShadingDocument.Scenes;
                    scenePanel.Scenes = scenes;

                    var movieScenes = shadingPanel.ShadingDocument.MovieScenes;
                    moviePanel.MovieScenes = movieScenes;

                    var partsOutlines = shadingPanel.ShadingDocument.PartsOutlines;
                    partsPanel.PartsOutlines = partsOutlines;

                    if (propertyForm != null)
                    {
                        // An open property form is pointed at the new document's read-only
                        // property panel. No property form is created here.
                        var Document = shadingPanel.ShadingDocument.Document;
                        propertyForm.PropertyPanel = Document.ReadOnlyPropertyPanel;
                    }

                    // コントローラ
                    var ctrlDlg = this.controllerDlg;
                    // Without a controller dialog, the form's own floor-height combo is
                    // synchronised. With one, the dialog is shown again and refreshes its floor
                    // height, elevation, camera height and direction read-outs from the new view.
                    if(ctrlDlg == null)
                    {
                        SetFloorHeight();
                    }
                    else
                    {
                        ctrlDlg.Visible = true;
                        ctrlDlg.SetFloorHeight();
                        ctrlDlg.OnViewElevationChanged(this, null);
                        ctrlDlg.OnViewPositionZChanged(this, null);
                        ctrlDlg.OnViewDirectionAngleChanged(this, null);
                    }

                    // 分離パネル
                    if (this.separatePanelForm != null && this.buttonDocking_s.Enabled && this.buttonDocking_s.Checked == false)
                    {
                        // The separate panel form reappears only when panels are undocked and the
                        // docking button is enabled; the panel buttons and Initialize enable it
                        // only while a side panel is selected.
                        this.separatePanelForm.Visible = true;
                    }
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>最大化の復元が必要かを返します</summary>
        public bool RestoreMaximized
        {
            get
            {
                return this.restoreMaximized;
            }
        }

        /// <summary>動作中かを返します</summary>
        public bool WorkingAction
        {
            get
            {
                // The int flag is turned into a bool on return. It is true when either the shading
                // panel or an open controller dialog reports a running action, and false when both
                // are idle or absent.
                var result = 0;

                if (this.shadingPanel != null && this.shadingPanel.WorkingAction
                    || this.controllerDlg != null && this.controllerDlg.WorkingAction)
                {
                    result = 1;
                }

                GC.KeepAlive(this);

                return result != 0;
            }
        }

        /// <summary>描画中かを返します</summary>
        public bool IsRendering
        {
            get
            {
                var result = shadingPanel.IsRendering;

                GC.KeepAlive(this);

                return result;
            }
        }

        /// <summary>ムービーパネルを表示するか</summary>
        public bool ShowMoviePanel
        {
            get
            {
                var result = this.buttonMovie_s.Checked;

                GC.KeepAlive(this);

                return result;
            }
            set
            {
                // Focus is handed to the shading panel before the movie panel is hidden, so it
                // does not stay on a control that is about to disappear.
                if (value == false && this.moviePanel.ContainsFocus)
                {
                    this.shadingPanel.Focus();
                }
                // Checked is written only when it differs, so assigning the current value again
                // does not touch the button.
                if (this.buttonMovie_s.Checked != value)
                {
                    this.buttonMovie_s.Checked = value;
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>シーンパネルを表示するか</summary>
        public bool ShowScenePanel
        {
            get
            {
                var result = this.buttonScene_s.Checked;

                GC.KeepAlive(this);

                return result;
            }
            set
            {
                if (value == false && this.scenePanel.ContainsFocus)
                {
                    this.shadingPanel.Focus();
                }
                // As in the other panel setters, Checked is written only when it differs. Unlike
                // them, the scene panel's comment panel is activated or deactivated on every set,
                // even when the button state is unchanged.
                if (this.buttonScene_s.Checked != value)
                {
                    this.buttonScene_s.Checked = value;
                }

                // コメントパネルの有効状態を切り替える
                scenePanel.CommentPanelActivate(value);

                GC.KeepAlive(this);
            }
        }

        /// <summary>部品一覧パネルを表示するか</summary>
        public bool ShowPartsPanel
        {
            get
            {
                var result = this.buttonParts_s.Checked;

                GC.KeepAlive(this);

                return result;
            }
            set
            {
                if (value == false && this.partsPanel.ContainsFocus)
                {
                    this.shadingPanel.Focus();
                }
                if (this.buttonParts_s.Checked != value)
                {
                    this.buttonParts_s.Checked = value;
                }

                // Showing the parts panel always asks the main form to run the parts-outline
                // update command, so the tree is rebuilt each time it is shown. Hiding it clears
                // the outline selection in the CG view and records the tree's expand state.
                if (value)
                {
                    string command = "Doc.ShadingPartsOutlineUpdate";
                    Application.MainForm.OnCommand(command);
                }
                else
                {
                    // 部品一覧の選択状態を解除する
                    this.ShadingPanel.ClearPartsOutlineTargets();
                    // 部品一覧の展開情報を更新
                    this.partsPanel.UpdateExpand();
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>計測モードかを返します</summary>
        public bool MeasureMode
        {
            get
            {
                var result = buttonMeasure.Checked;

                GC.KeepAlive(this);

                return result;
            }
            set
            {
                // Nothing happens when the requested state already matches the button. Otherwise
                // the controller dialog's measure button is synchronised and the cursor refreshed.
                // Leaving the mode clears measurement results and redraws only if the document
                // reports that something was reset; entering it starts a new measurement.
                if (buttonMeasure.Checked != value)
                {
                    buttonMeasure.Checked = value;

                    // ダイアログ側の計測ボタンの状態を更新
                    if (this.controllerDlg != null)
                    {
                        this.controllerDlg.MeasureChecked = value;   
                    }

                    this.ShadingPanel.UpdateMouseCursor();

                    if (buttonMeasure.Checked == false && this.ShadingDocument != null)
                    {
                        if (this.ShadingDocument.ProcessResetOfMeasure())
                        {
                            this.ShadingPanel.InvalidateAndRedraw(true);
                        }
                    }

                    // 計測モードの場合、計測を開始する
                    if (buttonMeasure.Checked)
                    {
                        this.ShadingPanel.StartMeasureMode();
                    }
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>選択モードの取得</summary>
        public bool SelectMode
        {
            get
            {
                var result = buttonSelect.Checked;

                GC.KeepAlive(this);

                return result;
            }
            set
            {
                if (buttonSelect.Checked != value)
                {
                    // The button's check handler is called directly with null arguments to persist
                    // the mode and refresh highlights, cursor and view. That handler reads neither
                    // argument.
                    buttonSelect.Checked = value;
                    this.ButtonSelect_CheckChanged(null, null);
                }
            }
        }

        /// <summary>ピン止めされているか</summary>
        public bool IsPin
        {
            get
            {
                var result = this.buttonPin_s.Checked;

                GC.KeepAlive(this);

                return result;
            }
        }

        #endregion プロパティ(public)  

        #region メソッド(private)

        /// <summary>ヘルプのトピックを取得します</summary>
        /// <returns>トピック</returns>
        public virtual string GetHelpTopic()
        {
            return "Main.ShadingForm";
        }

        /// <summary>ピンの変更時処理</summary>
        /// <param name="isCheck">ピンのチェック状態</param>
        private void PinChanged(bool isCheck)
        {
            // Pinning makes the main form the owner of this window and removes it from the
            // taskbar. Owned windows stay above their owner. Unpinning clears the owner and brings
            // the taskbar button back. The button's Checked is set here as well, so the saved pin
            // state can be applied from Initialize.
            this.buttonPin_s.Checked = isCheck;

            if (isCheck)
            {
                // Active ではない MDI をActive化するにはActivateMdiChildWithFloatingを呼ばないといけない
                Application.MainForm.ActivateMdiChildWithFloating(Application.MainForm.ActiveMdiChildWithFloating);

                this.Owner = Application.MainForm;
                this.ShowInTaskbar = false;
            }
            else
            {
                this.Owner = null;
                this.ShowInTaskbar = true;
            }
        }

        /// <summary>高さのアクションタイマ設定と開始</summary>
        /// <param name="type">アクション種類</param>
        private void TimerStart(ShadingControllerDialog.ActionTypes type)
        {
            // Stopping first restarts the interval from now. lastTime is reset so the first tick
            // measures elapsed time from the start of this action, not from an earlier one.
            this.timerAction.Stop();
            DateTime time = DateTime.Now;
            this.lastTime = time;
            this.actionType = type;
            this.timerAction.Start();

            GC.KeepAlive(this);
        }

        /// <summary>高さのアクションタイマ停止</summary>
        private void TimerStop()
        {
            // actionType returns to None before the timer stops. ShadingPanel_ViewPositionZChanged
            // reads it to tell whether a height animation is running, so after this call the
            // floor-height combo follows the camera again.
            this.actionType = ShadingControllerDialog.ActionTypes.None;
            this.timerAction.Stop();

            GC.KeepAlive(this);
        }

        /// <summary>高さのアクションタイマ実行</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void TimerAction(object sender, EventArgs e)
        {
            if (Application.Debug)
            {
                DateTime time = DateTime.Now;
                Application.Message.Debug("CGのデバッグ", "ShadingForm::TimerAction " + time.Millisecond);
            }

            // 前回時間から今回処理までの経過時間から一回の移動を算出する
            double moveLength = 0;
            DateTime now = DateTime.Now;
            TimeSpan span = now - this.lastTime;
            double sec = span.TotalMilliseconds / 1000;
            double pitch = 0;
            this.lastTime = now;
            // Distance per tick is ControllerSecLength × (elapsed seconds × 5) × Speed. Example: a
            // 50 ms tick gives 0.05 × 5 = 0.25; with ControllerSecLength 1000 and Speed 2 (bar at
            // +1), that is 250 × 2 = 500 units.
            pitch = Application.ShadingSettings.ControllerSecLength * (sec * 5);
            moveLength = Application.ShadingSettings.Speed * pitch;

            // 残り移動距離以上なら距離修正
            if (moveLength > this.moveHeight)
            {
                // The step is clamped to the remaining distance so the camera stops exactly at the
                // target height. For example, 300 remaining with a 500 step moves only 300.
                moveLength = this.moveHeight;
            }

            // 移動
            ShadingView view = shadingPanel.View;
            // Only the two height actions move the view. Any other actionType leaves it unchanged,
            // but the view is still written back to the panel on every tick.
            switch (this.actionType)
            {
            case ShadingControllerDialog.ActionTypes.HeightEditUp:
                view.Walk(0, 0, (float)moveLength);  // 上昇
                break;

            case ShadingControllerDialog.ActionTypes.HeightEditDown:
                view.Walk(0, 0, -(float)moveLength); // 下降
                break;
            }
            shadingPanel.View = view;

            // 残り距離計算
            switch (this.actionType)
            {
            case ShadingControllerDialog.ActionTypes.HeightEditUp:
            case ShadingControllerDialog.ActionTypes.HeightEditDown:
                // The remaining distance shrinks by the step just taken. Once it reaches zero or
                // less, the timer stops and actionType returns to None, so a zero-distance request
                // stops on its first tick without moving.
                double weight = this.moveHeight - moveLength;
                this.moveHeight = weight;
                if (weight <= 0)
                {
                    // 終了
                    this.TimerStop();
                }
                break;
            }
        }

        /// <summary>シェーディングモードのプリセット方向による変更時処理</summary>
        private void UpdateShading()
        {
            // The fit-in-current-direction entry keeps direction and elevation and only refits.
            // Any other entry is treated as a preset name and looked up in the view settings.
            string text = "現在の方向でフィット";

            // 現在の方向で画面にフィットする動作を行う
            if (comboBoxPreset.Text == text)
            {
                this.ShadingFit();
                return;
            }

            ShadingView view = shadingPanel.View;

            double dir = 0;
            double ele = 0;
            // When the preset name is found, its direction is negated and stored together with its
            // elevation. When the lookup fails, the current angles stay, so the call still
            // performs a plain fit.
            if (Application.ViewSettings.TryGetViewInfo(comboBoxPreset.Text, Application.StaticSettings.IsLookupInShading, ref dir, ref ele))
            {
                view.Direction = -(float)dir;
                view.Elevation = (float)ele;
            }

            // fitする
            this.ShadingFit(view);
        }

        /// <summary>シェーディングモードのプリセット方向による前後変更時処理</summary>
        private void UpdateNeighborNameShading(bool isNext)
        {
            //! 次/前の方向名の取得
            string nextName;
            bool matchIsThisCurrentView = false;
            string text = "現在の方向でフィット";

            // On the fit-in-current-direction entry, "next" does nothing and "previous" jumps to
            // the last preset name.
            if (comboBoxPreset.Text == text)
            {
                if (isNext)
                {
                    GC.KeepAlive(this);
                    return;
                }

                nextName = Application.ViewSettings.GetLastViewName(false);
            }
            else
            {
                nextName = Application.ViewSettings.GetNeighborViewName(comboBoxPreset.Text, isNext, false, ref matchIsThisCurrentView);
            }
            // The same name coming back means the list did not move. Moving forward when the
            // lookup reports the match as the current view refits in the current direction instead
            // of reapplying the preset.
            if (comboBoxPreset.Text == nextName) //次/前の方向名不変
            {
                if (isNext && matchIsThisCurrentView) {

                    //現在の方向でフィットを押したときと同等の処理を行う
                    ViewportPanelViewDropDown_ButtonFit_Click(null, null);
                }
            }
            else
            {
                // The text is changed and the combo repainted before the view is applied, because
                // ComboBoxPreset_DrawItem paints the combo's Text.
                comboBoxPreset.Text = nextName;
                comboBoxPreset.Refresh();

                //! 次/前の方向でＣＧのビュー変更
                this.UpdateShading();
            }
        }

        /// <summary>指定したミリを1/100インチへ変換する</summary>
        /// <param name="mm">ミリ</param>
        /// <returns>1/100インチ</returns>
        private float Get100inchFromMM(float mm)
        {
            // There are 25.4 mm in an inch, scaled here by 100. For example, 10 mm gives 1000 /
            // 25.4 ≈ 39.37 hundredths of an inch, the unit PrintPage uses for page bounds and
            // drawing.
            return (float)(mm * 100.0 / 25.4f);
        }

        /// <summary>指定したフォント高さを1/100インチへ変換する</summary>
        /// <param name="point">ポイント</param>
        /// <returns>1/100インチ</returns>
        private float Get100inchFromFontPoint(float point)
        {
            // There are 72 points in an inch. For example, 10 pt gives 1000 / 72 ≈ 13.89
            // hundredths of an inch and 16 pt gives ≈ 22.22.
            return (float)(point * 100.0 / 72.0);
        }

        /// <summary>シェーディングフォームの初期化</summary>
        /// <returns>成功したか</returns>
        public bool Initialize()
        {
            // Must run after the constructor and before other members are used, since almost all
            // of them dereference the panels created here. The four side panels start hidden and
            // fill their container; which container receives them depends on the saved docking
            // state read further down.
            this.moviePanel = new ShadingMoviePanel();
            this.moviePanel.Dock = DockStyle.Fill;
            this.moviePanel.Visible = false;
            this.moviePanel.ShadingForm = this;

            this.scenePanel = new ShadingScenePanel();
            this.scenePanel.Dock = DockStyle.Fill;
            this.scenePanel.Visible = false;
            this.scenePanel.ShadingForm = this;
            this.scenePanel.AcquireParameters();

            this.markupPanel = new ShadingMarkupPanel();
            this.markupPanel.Dock = DockStyle.Fill;
            this.markupPanel.Visible = false;
            this.markupPanel.AcquireParameters();
            this.markupPanel.ShadingForm = this;

            this.partsPanel = new ShadingPartsPanel();
            this.partsPanel.Dock = DockStyle.Fill;
            this.partsPanel.Visible = false;
            this.partsPanel.ShadingForm = this;

            // The shading panel is created last. Its ShadingForm link and events are set only
            // after its device is initialised.
            var shadingPanel = new ShadingPanel();
            this.shadingPanel = shadingPanel;
            // If the rendering device cannot be initialised, the method returns false at once. The
            // side panels already exist, but the shading panel has no events wired, is not placed
            // in the split container, and no saved settings are applied.
            if (shadingPanel.InitializeDevice() == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            shadingPanel.ShadingForm = this;
            // The three view-change events feed the controller dialog or the floor-height combo.
            // The click event stops height animation, and the context-menu event lets the parts
            // panel prepare its menu.
            shadingPanel.ViewElevationChanged += new EventHandler(ShadingPanel_ViewElevationChanged);
            shadingPanel.ViewPositionZChanged += new EventHandler(ShadingPanel_ViewPositionZChanged);
            shadingPanel.ViewDirectionAngleChanged += new EventHandler(ShadingPanel_ViewDirectionAngleChanged);
            shadingPanel.PanelMouseClick += new EventHandler(ShadingPanel_PanelMouseClick);
            shadingPanel.PanelContextMenuShow += new EventHandler(ShadingPanel_PanelContextMenuShow);
            shadingPanel.Dock = DockStyle.Fill;

            //! ＣＧパネル付加
            this.splitContainerPanel.Panel2.Controls.Add(shadingPanel);

            //! フォームの位置設定
            var bounds = new Rectangle();
            // Bounds default to 1100 × 800 at the origin when nothing is stored.
            bounds.X = Application.Parameters.GetDots("ShadingForm.Bounds.X", 0);
            bounds.Y = Application.Parameters.GetDots("ShadingForm.Bounds.Y", 0);
            bounds.Width = Application.Parameters.GetDots("ShadingForm.Bounds.Width", 1100);
            bounds.Height = Application.Parameters.GetDots("ShadingForm.Bounds.Height", 800);
            // The stored bounds pass through BoundsIntersectWorkingArea before they are applied.
            this.Bounds = ValleLia.Forms.ControlPaint.BoundsIntersectWorkingArea(bounds);

            //! フォームの最大化設定
            if (Application.Parameters.get_Boolean("ShadingForm.Maximized"))
            {
                this.WindowState = FormWindowState.Maximized;
            }

            //パネルの取得
            partsPanel.AcquireParameters();
            //ドッキング設定            
            this.buttonDocking_s.Checked = Application.Parameters.GetBoolean("ShadingForm.IsDocking", true);
            //各パネルの表示設定
            this.ShowMoviePanel = Application.Parameters.GetBoolean("ShadingForm.ShowMoviePanel", false);
            this.ShowScenePanel = Application.Parameters.GetBoolean("ShadingForm.ShowScenePanel", false);
            this.ShowPartsPanel = Application.Parameters.GetBoolean("ShadingForm.ShowPartsPanel", false);
            // The docking button is enabled only when at least one of the three side panels is to
            // be shown.
            if (!this.ShowMoviePanel && !this.ShowScenePanel && !this.ShowPartsPanel)
            {
                this.buttonDocking_s.Enabled = false;
            }
            else
            {
                this.buttonDocking_s.Enabled = true;
            }

            // Docked layout: all four panels go into Panel1. The first selected panel in the order
            // movie, scene, parts gets its saved splitter width (defaults 270, 350 and 270) and
            // becomes the only visible one. The markup panel always starts hidden.
            if (this.buttonDocking_s.Checked)
            {
                this.splitContainerPanel.Panel1.Controls.Add(this.moviePanel);
                this.splitContainerPanel.Panel1.Controls.Add(this.scenePanel);
                this.splitContainerPanel.Panel1.Controls.Add(this.partsPanel);
                this.splitContainerPanel.Panel1.Controls.Add(this.markupPanel);


                // Panel1 is collapsed first, so it stays hidden when no side panel is selected;
                // each branch below expands it again.
                this.splitContainerPanel.Panel1Collapsed = true;

                if (this.ShowMoviePanel)
                {
                    this.splitContainerPanel.SplitterDistance = Application.Parameters.GetDots("ShadingForm.MoviePanelDistance", 270);
                    this.moviePanel.Visible = true;
                    this.scenePanel.Visible = false;
                    this.partsPanel.Visible = false;
                    this.markupPanel.Visible = false;
                    this.splitContainerPanel.Panel1Collapsed = false;
                }
                else if (this.ShowScenePanel)
                {
                    this.splitContainerPanel.SplitterDistance = Application.Parameters.GetDots("ShadingForm.ScenePanelDistance", 350);
                    this.moviePanel.Visible = false;
                    this.scenePanel.Visible = true;
                    this.partsPanel.Visible = false;
                    this.markupPanel.Visible = false;
                    this.splitContainerPanel.Panel1Collapsed = false;
                }
                else if (this.ShowPartsPanel)
                {
                    this.splitContainerPanel.SplitterDistance = Application.Parameters.GetDots("ShadingForm.PartsPanelDistance", 270);
                    this.moviePanel.Visible = false;
                    this.scenePanel.Visible = false;
                    this.partsPanel.Visible = true;
                    this.markupPanel.Visible = false;
                    this.splitContainerPanel.Panel1Collapsed = false;
                }
            }
            else
            {
                // Undocked layout: a separate panel form is created and shown, and the four panels
                // move into it. Its client size comes from the saved per-panel width and height.
                // If none are stored, the width falls back to the saved splitter distance and the
                // height to the current Panel1 height.
                this.InitializeSeparatePanelForm();

                this.separatePanelForm.Controls.Add(this.moviePanel);
                this.separatePanelForm.Controls.Add(this.scenePanel);
                this.separatePanelForm.Controls.Add(this.partsPanel);
                this.separatePanelForm.Controls.Add(this.markupPanel);

                // The separate form is hidden first and shown again only if a side panel is
                // selected. Panel1 ends collapsed in every undocked case.
                this.separatePanelForm.Visible = false;

                if (this.ShowMoviePanel)
                {
                    var size = this.splitContainerPanel.Panel1.Size;
                    size.Width = Application.Parameters.GetDots("ShadingForm.MoviePanelDistance", 270);
                    var result = new Size();
                    result.Width = Application.Parameters.GetDots("ShadingSeparatePanelForm.MoviePanelWidth", size.Width, false);
                    result.Height = Application.Parameters.GetDots("ShadingSeparatePanelForm.MoviePanelHeight", size.Height, false);
                    this.separatePanelForm.ClientSize = result;
                    this.moviePanel.Visible = true;
                    this.scenePanel.Visible = false;
                    this.partsPanel.Visible = false;
                    this.markupPanel.Visible = false;
                    this.separatePanelForm.Visible = true;
                }
                else if (this.ShowScenePanel)
                {
                    var size = this.splitContainerPanel.Panel1.Size;
                    size.Width = Application.Parameters.GetDots("ShadingForm.ScenePanelDistance", 270);
                    var result = new Size();
                    result.Width = Application.Parameters.GetDots("ShadingSeparatePanelForm.ScenePanelWidth", size.Width, false);
                    result.Height = Application.Parameters.GetDots("ShadingSeparatePanelForm.ScenePanelHeight", size.Height, false);
                    this.separatePanelForm.ClientSize = result;
                    this.moviePanel.Visible = false;
                    this.scenePanel.Visible = true;
                    this.partsPanel.Visible = false;
                    this.markupPanel.Visible = false;
                    this.separatePanelForm.Visible = true;
                }
                else if (ShowPartsPanel)
                {
                    var size = this.splitContainerPanel.Panel1.Size;
                    size.Width = Application.Parameters.GetDots("ShadingForm.PartsPanelDistance", 270);
                    var result = new Size();
                    result.Width = Application.Parameters.GetDots("ShadingSeparatePanelForm.PartsPanelWidth", size.Width, false);
                    result.Height = Application.Parameters.GetDots("ShadingSeparatePanelForm.PartsPanelHeight", size.Height, false);
                    this.separatePanelForm.ClientSize = result;
                    this.moviePanel.Visible = false;
                    this.scenePanel.Visible = false;
                    this.partsPanel.Visible = true;
                    this.markupPanel.Visible = false;
                    this.separatePanelForm.Visible = true;
                }
                this.splitContainerPanel.Panel1Collapsed = true;
            }

            // IsHeightLock is a static setting on ShadingPanel, so the checkbox shows the value
            // shared by every shading panel, not one owned by this form.
            this.checkBoxFloorHeight.Checked = ValleLia.Shading.ShadingPanel.IsHeightLock;

            //コントローラ適用パラメータ
            this.controllerClickLength = Application.ShadingSettings.ControllerClickLength;
            this.controllerHeightPitch = Application.ShadingSettings.ControllerClickHeight;
            // The preset combo starts on the fit-in-current-direction entry, which UpdateShading
            // treats as "keep the current angles".
            this.comboBoxPreset.Text = "現在の方向でフィット";

            //! フロア高さの履歴設定
            var size2 = Application.Parameters.GetInt32("ShadingForm.HeightHistory.Size", 0);
            // With no stored history, a single 0 entry is added, so the floor-height list always
            // holds at least one height. Otherwise entries 0 to Size−1 are read in order, each
            // defaulting to 0.
            if (size2 == 0)
            {
                this.comboBoxFloorHeight.AddHeightHistory(0);
            }
            else
            {
                for (int i = 0; i < size2; i++)
                {
                    this.comboBoxFloorHeight.AddHeightHistory(Application.Parameters.GetDouble("ShadingForm.HeightHistory." + i, 0));
                }
            }

            //! 画像設定
            try
            {
                // All image loading and the speed-bar setup share one try block. An exception from
                // any call skips every later line in it, including the speed bar's range, the
                // restored bar value and the first speed-label update.
                this.pictureBox1.Image = Application.Images.GetOther("CG\\bar-split");
                this.pictureBox2.Image = Application.Images.GetOther("CG\\bar-split");
                
                this.buttonPin_s.ImageUp = Application.Images.GetOther("CG\\form-pin-2");
                this.buttonPin_s.ImageHover = Application.Images.GetOther("CG\\form-pin-2-h");
                this.buttonPin_s.ImageDown = Application.Images.GetOther("CG\\form-pin-2-d");
                this.buttonPin_s.ImageCheckUp = Application.Images.GetOther("CG\\form-pin-1");
                this.buttonPin_s.ImageCheckHover = Application.Images.GetOther("CG\\form-pin-1-h");
                this.buttonPin_s.ImageCheckDown = Application.Images.GetOther("CG\\form-pin-1-d");
                // The pin handler is attached here in code rather than in the designer. The saved
                // pin state is applied later through PinChanged.
                this.buttonPin_s.CheckChanged += new EventHandler(this.buttonPin_s_CheckChanged);
                
                this.buttonOption_s.ImageUp = Application.Images.GetOther("CG\\form-option");
                this.buttonOption_s.ImageHover = Application.Images.GetOther("CG\\form-option-h");
                this.buttonOption_s.ImageDowns.Add(Application.Images.GetOther("CG\\form-option-d"));
                // Rectangle sizes are given in logical pixels and converted with
                // DpiHelper.ToDevice, so they scale with the display DPI: 80 × 25 here and for the
                // layer button, 30 × 30 for the controller button, and 30 × 25 for the fit, screen
                // and print buttons.
                var rectOption_s = new Rectangle(0, 0, Application.DpiHelper.ToDevice(80), Application.DpiHelper.ToDevice(25));
                this.buttonOption_s.RectDowns.Add(rectOption_s);
                
                // The layer, movie, scene and parts buttons load images through GetOtherLanguage,
                // the others through GetOther. For the check buttons, the pressed-while-checked
                // image reuses the plain pressed image.
                this.buttonLayer_s.ImageUp = Application.Images.GetOtherLanguage("CG\\form-layer");
                this.buttonLayer_s.ImageHover = Application.Images.GetOtherLanguage("CG\\form-layer-h");
                this.buttonLayer_s.ImageDowns.Add(Application.Images.GetOtherLanguage("CG\\form-layer-d"));
                var rectLayer_s = new Rectangle(0, 0, Application.DpiHelper.ToDevice(80), Application.DpiHelper.ToDevice(25));
                this.buttonLayer_s.RectDowns.Add(rectLayer_s);
                
                this.buttonMovie_s.ImageUp = Application.Images.GetOtherLanguage("CG\\form-move");
                this.buttonMovie_s.ImageHover = Application.Images.GetOtherLanguage("CG\\form-move-h");
                this.buttonMovie_s.ImageDown = Application.Images.GetOtherLanguage("CG\\form-move-d");
                this.buttonMovie_s.ImageCheckUp = Application.Images.GetOtherLanguage("CG\\form-move-c");
                this.buttonMovie_s.ImageCheckHover = Application.Images.GetOtherLanguage("CG\\form-move-ch");
                this.buttonMovie_s.ImageCheckDown = Application.Images.GetOtherLanguage("CG\\form-move-d");
                
                this.buttonScene_s.ImageUp = Application.Images.GetOtherLanguage("CG\\form-scene");
                this.buttonScene_s.ImageHover = Application.Images.GetOtherLanguage("CG\\form-scene-h");
                this.buttonScene_s.ImageDown = Application.Images.GetOtherLanguage("CG\\form-scene-d");
                this.buttonScene_s.ImageCheckUp = Application.Images.GetOtherLanguage("CG\\form-scene-c");
                this.buttonScene_s.ImageCheckHover = Application.Images.GetOtherLanguage("CG\\form-scene-ch");
                this.buttonScene_s.ImageCheckDown = Application.Images.GetOtherLanguage("CG\\form-scene-d");
                
                this.buttonParts_s.ImageUp = Application.Images.GetOtherLanguage("CG\\form-parts");
                this.buttonParts_s.ImageHover = Application.Images.GetOtherLanguage("CG\\form-parts-h");
                this.buttonParts_s.ImageDown = Application.Images.GetOtherLanguage("CG\\form-parts-d");
                this.buttonParts_s.ImageCheckUp = Application.Images.GetOtherLanguage("CG\\form-parts-c");
                this.buttonParts_s.ImageCheckHover = Application.Images.GetOtherLanguage("CG\\form-parts-ch");
                this.buttonParts_s.ImageCheckDown = Application.Images.GetOtherLanguage("CG\\form-parts-d");
                
                this.buttonDocking_s.ImageUp = Application.Images.GetOther("CG\\form-docking-2");
                this.buttonDocking_s.ImageHover = Application.Images.GetOther("CG\\form-docking-2-h");
                this.buttonDocking_s.ImageDown = Application.Images.GetOther("CG\\form-docking-2-d");
                this.buttonDocking_s.ImageCheckUp = Application.Images.GetOther("CG\\form-docking-1");
                this.buttonDocking_s.ImageCheckHover = Application.Images.GetOther("CG\\form-docking-1-h");
                this.buttonDocking_s.ImageCheckDown = Application.Images.GetOther("CG\\form-docking-1-d");
                
                this.buttonCtrlOpen.ImageUp = Application.Images.GetOther("CG\\form-dlg");
                this.buttonCtrlOpen.ImageHover = Application.Images.GetOther("CG\\form-dlg-h");
                this.buttonCtrlOpen.ImageDowns.Add(Application.Images.GetOther("CG\\form-dlg-d"));
                var rectCtrlOpen = new Rectangle(0, 0, Application.DpiHelper.ToDevice(30), Application.DpiHelper.ToDevice(30));
                this.buttonCtrlOpen.RectDowns.Add(rectCtrlOpen);

                this.buttonPreset.ImageUp = Application.Images.GetOther("CG\\form-fit");
                this.buttonPreset.ImageHover = Application.Images.GetOther("CG\\form-fit-h");
                this.buttonPreset.ImageDowns.Add(Application.Images.GetOther("CG\\form-fit-d"));
                var rectPreset = new Rectangle(0, 0, Application.DpiHelper.ToDevice(30), Application.DpiHelper.ToDevice(25));
                this.buttonPreset.RectDowns.Add(rectPreset);

                this.buttonSelect.ImageUp = Application.Images.GetOther("CG\\form-select");
                this.buttonSelect.ImageHover = Application.Images.GetOther("CG\\form-select-h");
                this.buttonSelect.ImageDown = Application.Images.GetOther("CG\\form-select-d");
                this.buttonSelect.ImageCheckUp = Application.Images.GetOther("CG\\form-select-check");
                this.buttonSelect.ImageCheckHover = Application.Images.GetOther("CG\\form-select-check-h");
                this.buttonSelect.ImageCheckDown = Application.Images.GetOther("CG\\form-select-d");
                // Select mode comes from the shading settings. The handler is attached only after
                // Checked is set, so restoring the saved state does not run
                // ButtonSelect_CheckChanged.
                var select = Application.ShadingSettings.SelectMode;
                this.buttonSelect.Checked = select;
                this.buttonSelect.CheckChanged += new EventHandler(this.ButtonSelect_CheckChanged);

                this.buttonMeasure.ImageUp = Application.Images.GetOther("CG\\form-measure");
                this.buttonMeasure.ImageHover = Application.Images.GetOther("CG\\form-measure-h");
                this.buttonMeasure.ImageDown = Application.Images.GetOther("CG\\form-measure-d");
                this.buttonMeasure.ImageCheckUp = Application.Images.GetOther("CG\\form-measure-check");
                this.buttonMeasure.ImageCheckHover = Application.Images.GetOther("CG\\form-measure-check-h");
                this.buttonMeasure.ImageCheckDown = Application.Images.GetOther("CG\\form-measure-d");

                this.buttonScreen.ImageUp = Application.Images.GetOther("CG\\form-screen");
                this.buttonScreen.ImageHover = Application.Images.GetOther("CG\\form-screen-h");
                this.buttonScreen.ImageDowns.Add(Application.Images.GetOther("CG\\form-screen-d"));
                var rectScreen = new Rectangle(0, 0, Application.DpiHelper.ToDevice(30), Application.DpiHelper.ToDevice(25));
                this.buttonScreen.RectDowns.Add(rectScreen);

                this.buttonPrint.ImageUp = Application.Images.GetOther("CG\\form-print");
                this.buttonPrint.ImageHover = Application.Images.GetOther("CG\\form-print-h");
                this.buttonPrint.ImageDowns.Add(Application.Images.GetOther("CG\\form-print-d"));
                var rectPrint = new Rectangle(0, 0, Application.DpiHelper.ToDevice(30), Application.DpiHelper.ToDevice(25));
                this.buttonPrint.RectDowns.Add(rectPrint);

                // The three alpha images are kept in fields so UpdateAlphaButton can swap the
                // picture box background whenever the mode changes.
                this.imageAlpha1 = Application.Images.GetOtherLanguage("CG\\Alpha1");
                this.imageAlpha2 = Application.Images.GetOtherLanguage("CG\\Alpha2");
                this.imageAlpha3 = Application.Images.GetOtherLanguage("CG\\Alpha3");
                this.alphaModeDropDownPictureBox.BackgroundImage = Application.Images.GetOther("CG\\AlphaDropDown");

                // The bar runs from −9 to +9, and imageTrackBar1_ValueChanged maps that to a ×0.1
                // to ×10 speed. Calling that handler directly at the end of the block applies the
                // restored value to the shading settings and the label.
                this.imageTrackBar1.IsHorizontal = true;
                this.imageTrackBar1.Maximum = 9;
                this.imageTrackBar1.Minimum = -9;
                this.imageTrackBar1.BarValue = Application.Parameters.GetDouble("ShadingForm.BarValue", 0);
                var rect = new Rectangle(0, 0, Application.DpiHelper.ToDevice(6), Application.DpiHelper.ToDevice(18));
                this.imageTrackBar1.TrackSize = rect;
                this.imageTrackBar1.ImageBack = Application.Images.GetOther("CG\\speed2-n");
                this.imageTrackBar1.ImageVal = Application.Images.GetOther("CG\\speed2-btn-n");
                this.imageTrackBar1.ImageBackHover = Application.Images.GetOther("CG\\speed2-h");
                this.imageTrackBar1.ImageValHover = Application.Images.GetOther("CG\\speed2-btn-h");
                
                this.imageButton1.ImageUp = Application.Images.GetOther("CG\\btn-speed-reset-n");
                this.imageButton1.ImageHover = Application.Images.GetOther("CG\\btn-speed-reset-h");
                this.imageButton1.ImageDowns.Add(Application.Images.GetOther("CG\\btn-speed-reset-d"));
                var rectSpeedReset = new Rectangle(0, 0, Application.DpiHelper.ToDevice(14), Application.DpiHelper.ToDevice(14));
                this.imageButton1.RectDowns.Add(rectSpeedReset);
                this.imageTrackBar1_ValueChanged(null, null);
            }
            catch (Exception)
            {
                // 画像が使えなくても問題ないのでここはキャッチ
            }

            //! カーソル設定
            string cursorName = "ShadingNormal";
            // The shading panel starts with the normal CG cursor. Mode changes later replace it
            // through UpdateMouseCursor or the sweep cursor.
            this.shadingPanel.Cursor = Application.Cursors[cursorName];

            //! シーンのムービー設定
            this.moviePanel.Speed = Application.Parameters.GetInt32("ShadingForm.MovieSpeed", 50);
            // Movie playback defaults to speed 50, with repeat play and next-tab play both on.
            this.moviePanel.RepeatPlay = Application.Parameters.GetBoolean("ShadingForm.RepeatPlay", true);
            this.moviePanel.NextTabPlay = Application.Parameters.GetBoolean("ShadingForm.NextTabPlay", true);

            //! 自動ピン止め
            bool isPin = Application.Parameters.GetBoolean("ShadingForm.IsPin", false);
            // The pin state is applied after bounds and panels are set up. UpdateAlphaButton then
            // shows the image for the current alpha mode.
            this.PinChanged(isPin);
            this.UpdateAlphaButton();
            
            //! コントローラの展開状態を復元
            bool isCtrlOpen = Application.Parameters.GetBoolean("ShadingForm.CtrlOpen", true);
            // The controller dialog opens by default, because the stored flag defaults to true.
            // OnFormClosing records whether a dialog existed at close.
            if(isCtrlOpen)
            {
                buttonCtrlOpen_Click(this, null);
            }

            this.Icon = Application.Icon.Shading;

            GC.KeepAlive(this);

            return true;
        }

        /// <summary>描画エリアの再描画をする</summary>
        /// <param name="notInterrupt">中断を許可しないか</param>
        public void RefreshAndRedraw(bool notInterrupt)
        {
            // Both redraw wrappers forward to the shading panel with notInterrupt unchanged.
            shadingPanel.RefreshAndRedraw(notInterrupt);

            GC.KeepAlive(this);
        }

        /// <summary>描画エリアを無効化（アップデートメッセージ発行）する</summary>
        /// <param name="notInterrupt">中断を許可しないか</param>
        public void InvalidateAndRedraw(bool notInterrupt)
        {
            shadingPanel.InvalidateAndRedraw(notInterrupt);

            GC.KeepAlive(this);
        }

        /// <summary>シェーディングパネルの画面情報を指定した情報で画面にフィットさせる</summary>
        /// <param name="view">ビュー情報</param>
        /// <param name="point">ポイント情報</param>
        public void ShadingFit(ValleLia.Math.View view, ValleLia.Math.Point point)
        {
            //! プリセットの設定
            var current = new ShadingView();
            // The 2-D view's direction is negated for the shading view, as in UpdateShading. When
            // direction and elevation are both zero, Rotate is used as the direction instead, so a
            // view with no tilt and no direction still carries its rotation.
            current.Direction = -(float)view.Direction;
            float Elevation = (float)view.Elevation;
            current.Elevation = Elevation;

            if (current.Direction == 0 && Elevation == 0)
            {
                current.Direction = (float)view.Rotate;
            }

            // The whole model is fitted with these angles first. Then Plane.Project is given the
            // fitted camera position, the sky-Z vector and the target point, and its result
            // becomes the new camera position, re-centring the fitted view on that point.
            this.ShadingFit(current);

            //! 指定した位置を中心にする
            ShadingView view2 = shadingPanel.View;

            ValleLia.Math.Point normal = view2.SkyZVector;
            ValleLia.Math.PointF project = (ValleLia.Math.PointF)Plane.Project((ValleLia.Math.Point)view2.Position, normal, point);
            view2.Position = project;

            shadingPanel.View = view2;
            GC.KeepAlive(this);
        }

        /// <summary>シェーディングパネルの画面情報を指定した情報で画面にフィットさせる</summary>
        /// <param name="view">ビュー情報</param>
        public void ShadingFit(ShadingView view)
        {
            // Any running view animation in the panel is stopped, and the controller dialog is
            // told about a click before the view is recomputed.
            this.shadingPanel.TimerStop();

            //! コントローラへクリックを通知
            if (this.controllerDlg != null)
            {
                this.controllerDlg.OnPanelMouseClick(this, null);
            }

            // tan 30° ≈ 0.577 is the half-angle slope of the viewing cone: a point one unit deeper
            // may lie 0.577 units further out sideways and still sit inside the same cone.
            const double tan = 0.5773502691896257; // tan(30°)

            ValleLia.Math.Point p;
            double z1;
            ValleLia.Math.Point min_x = new ValleLia.Math.Point();
            ValleLia.Math.Point max_x = new ValleLia.Math.Point();
            ValleLia.Math.Point min_y = new ValleLia.Math.Point();
            ValleLia.Math.Point max_y = new ValleLia.Math.Point();
            ValleLia.Math.Point min_z = new ValleLia.Math.Point();
            ValleLia.Math.Point max_z = new ValleLia.Math.Point();
            // ToPlane builds a matrix from the view's sky-Z and sky-X vectors, and FromPlane with
            // the same vectors maps the result back. In between, the code treats Z of a
            // transformed point as depth and X/Y as the lateral directions.
            var matrix = Matrix.ToPlane(view.SkyZVector, view.SkyXVector);

            //----------------------------------------
            //視野の円錐に収まる範囲を求める

            var watch = new Stopwatch();
            watch.Start();

            // The document's own entities come first, wrapped without a SettingItem so they get no
            // offset. Each external entity set follows, shifted by its setting's base point, and
            // null entries are skipped.
            var externalShadingEntitiesList = new List<ExternalShadingEntities>();
            ExternalShadingEntities ex1 = new ExternalShadingEntities();
            ex1.ShadingEntities = this.ShadingDocument.Entities;
            externalShadingEntitiesList.Add(ex1);

            foreach (ExternalShadingEntities ex in this.ShadingDocument.ExternalShadingEntitiesList)
            {
                externalShadingEntitiesList.Add(ex);
            }

            bool initialized = false;
            foreach (ExternalShadingEntities external in externalShadingEntitiesList)
            {
                if (external == null)
                {
                    continue;
                }
                ValleLia.Math.Point moveVector = new ValleLia.Math.Point();

                if (external.SettingItem != null)
                {
                    moveVector = external.SettingItem.BasePoint;
                }
                
                foreach (ShadingEntity item in external.ShadingEntities.Values)
                {
                    foreach (ValleLia.Math.Point pTmp in item.GetPoints())
                    {
                        p = pTmp;
                        p += moveVector;

                        // Each point is passed through the document's cut planes before being
                        // moved into the view frame, so the fit uses the points as the cut planes
                        // project them.
                        ValleLia.Math.PointF projected = this.ShadingDocument.CutPlanes.ProjectPoint((ValleLia.Math.PointF)p);

                        p = projected;
                        p *= matrix;

                        //最初の点で初期化する
                        if (initialized == false)
                        {
                            // The first point seeds all six extremes. If no point exists at all,
                            // they stay at their zero defaults and the centre is computed from
                            // zeros.
                            initialized = true;
                            min_x = p;
                            max_x = p;
                            min_y = p;
                            max_y = p;
                            min_z = p;
                            max_z = p;
                        }
                        else
                        {
                            // Depth extremes are plain comparisons on Z.
                            var z = p.Z;

                            if (min_z.Z > z)
                            {
                                min_z = p;
                            }
                            if (max_z.Z < z)
                            {
                                max_z = p;
                            }

                            // Lateral extremes account for depth: a point replaces min_x only if
                            // it lies further out than min_x's cone edge at the point's depth.
                            // Example: with min_x at X = 0, Z = 0, a point at Z = 10 needs X < 0 −
                            // 10 × 0.577 = −5.77 to replace it.
                            var dis = (z - min_x.Z) * tan;
                            var x = p.X;
                            if (x < (min_x.X - dis))
                            {
                                min_x = p;
                            }

                            dis = (z - max_x.Z) * tan;
                            if (x > (max_x.X + dis))
                            {
                                max_x = p;
                            }

                            dis = (z - min_y.Z) * tan;
                            var y = p.Y;
                            if (y < (min_y.Y - dis))
                            {
                                min_y = p;
                            }

                            dis = (z - max_y.Z) * tan;
                            if (y > (max_y.Y + dis))
                            {
                                max_y = p;
                            }
                        }

                    }
                }
            }

            //視野角30度の方向で各端点を最小Zの平面に投影する
            ValleLia.Math.Point topVector = ValleLia.Math.Point.ZVector;
            // Four cone-edge directions are made by tilting Z by ±30° about Y (left and right) and
            // about X (bottom and top). Each lateral extreme is then carried along its edge to the
            // plane of smallest Z.
            ValleLia.Math.Point bottomVector = topVector;
            ValleLia.Math.Point rightVector = topVector;
            ValleLia.Math.Point leftVector = topVector;

            leftVector.RotateY(-30);
            rightVector.RotateY(30);
            bottomVector.RotateX(30);
            topVector.RotateX(-30);

            // Plane.Project gets min_z as the plane origin, Z as the normal, the extreme point and
            // its edge direction. Afterwards only X of the horizontal pair and Y of the vertical
            // pair are used.
            min_x = Plane.Project(min_z, ValleLia.Math.Point.ZVector, min_x, leftVector);
            max_x = Plane.Project(min_z, ValleLia.Math.Point.ZVector, max_x, rightVector);
            min_y = Plane.Project(min_z, ValleLia.Math.Point.ZVector, min_y, bottomVector);
            max_y = Plane.Project(min_z, ValleLia.Math.Point.ZVector, max_y, topVector);

            //中心座標をワールド座標へ戻す
            var inverse = Matrix.FromPlane(view.SkyZVector, view.SkyXVector);

            var minY = min_y.Y;
            var maxY = max_y.Y;
            var minX = min_x.X;
            var maxX = max_x.X;
            // The centre is the midpoint of the projected extents at the nearest depth; for
            // example, minX −400 and maxX 600 give X = 100. It is mapped back to world space, and
            // the view is then moved by −ZNear along its local Z.
            var center = new ValleLia.Math.PointF((float)(maxX + minX) * 0.5f, (float)(maxY + minY) * 0.5f, (float)min_z.Z);
            center *= inverse;

            view.Position = center;
            view.Move(0, 0, -this.ShadingDocument.Settings.ZNear);   

            //画面の四隅の位置から、全体が画面に収まる距離を求める
            var clampedPoint = this.ShadingPanel.GetPoint(new System.Drawing.Point(this.ShadingPanel.Width, this.ShadingPanel.Height), this.ShadingDocument.Settings.ZNear, view);
            // The panel's top-left and bottom-right pixels are unprojected at distance ZNear and
            // moved into the same frame. Their X and Y differences are the span visible at that
            // distance.
            var startPoint = this.ShadingPanel.GetPoint(new System.Drawing.Point(0, 0), this.ShadingDocument.Settings.ZNear, view);

            clampedPoint *= matrix;
            startPoint *= matrix;

            // Each ratio is the model's span divided by the visible span. Example: span 2000 and
            // visible 500 give 4; with ZNear 100, the camera moves 100 × 4 × −1 = −400. Ratios of
            // 1 or less leave the distance unchanged, and the larger ratio wins.
            var value1 = (maxX - minX) / (startPoint.X - clampedPoint.X);
            var value2 = (maxY - minY) / (startPoint.Y - clampedPoint.Y);

            z1 = 0;

            if (1 < value1)
            {
                z1 = value1;
            }
            if (1 < value2 && z1 < value2)
            {
                z1 = value2;
            }
            if (1 < z1)
            {
                z1 = this.ShadingDocument.Settings.ZNear * z1 * -1;
                // The backward move is capped at 5,000,000 units, so a very large ratio cannot
                // push the camera further than that.
                if (z1 < -5000000)
                {
                    z1 = -5000000;  //移動距離の上限
                }
                view.Move(0, 0, (float)z1);
            }

            //! ビューの情報設定
            this.ShadingPanel.View = view;

            //!経過時間表示
            var second = watch.Elapsed;
            // The elapsed fit time goes only to the debug message channel.
            var time = second.TotalSeconds;
            var str = "CGのFIT 経過時間 = ";
            Application.Message.Debug("CGのデバッグ", str + time.ToString("0.00"));

            GC.KeepAlive(this);
        }

        /// <summary>シェーディングパネルの画面情報を全体が見えるようにフィットさせる</summary>
        public void ShadingFit()
        {
            ShadingView view = shadingPanel.View;

            //! ビューの情報設定
            this.ShadingFit(view);

            GC.KeepAlive(this);
        }

        /// <summary>フロア高さ設定を行います</summary>
        public void SetFloorHeight()
        {
            // Runs only when a document with an underlying drawing document is loaded.
            // eventPositionZ stays true for the whole update, so
            // comboBoxFloorHeight_SelectedChanged ignores these programmatic changes instead of
            // starting a height animation.
            if (this.ShadingPanel != null
                && this.ShadingPanel.ShadingDocument != null
                && this.ShadingPanel.ShadingDocument.Document != null)
            {
                this.eventPositionZ = true;
                ShadingDocument Document = this.ShadingPanel.ShadingDocument;
                this.comboBoxFloorHeight.SetFloorHeightSetting(Document.Document.FloorHeightSetting);
                this.comboBoxFloorHeight.FloorName = this.ShadingPanel.ShadingDocument.FloorName;

                var view = this.ShadingPanel.View;

                // The floor-lock baseline is the camera height rounded to whole units; for
                // example, 1234.6 becomes 1235.
                this.comboBoxFloorHeight.BaseHeightFloorLock = ValleLia.Math.Calc.Round(view.Position.Z, 0);
                // An empty floor name on the document is filled from the combo, so document and
                // combo agree after the first synchronisation.
                if (String.IsNullOrEmpty(this.ShadingPanel.ShadingDocument.FloorName))
                {
                    var floorHeightComboBoxSun = this.comboBoxFloorHeight;
                    this.ShadingPanel.ShadingDocument.FloorName = floorHeightComboBoxSun.FloorName;
                }
                this.eventPositionZ = false;
            }
        }
        
        /// <summary>オプション設定が変更された時の処理を行います</summary>
        public void OptionSettingsChanged()
        {
            // Without an open controller dialog, the null-conditional call does nothing and only
            // the alpha button is refreshed.
            this.controllerDlg?.OptionSettingsChanged();
            this.UpdateAlphaButton();
        }

        /// <summary>高さの履歴を設定</summary>
        /// <param name="heights">履歴</param>
        public void SetHeightHistory(double[] heights)
        {
            this.comboBoxFloorHeight.SetHeightHistory(heights);

            GC.KeepAlive(this);
        }

        /// <summary>高さの履歴を取得</summary>
        /// <returns>履歴</returns>
        public double[] GetHeightHistory()
        {
            var result = this.comboBoxFloorHeight.GetHeightHistory();

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>干渉ムービーのフレームを更新し、ムービーパネルを表示する</summary>
        public void UpdateInterferenceMovieFrame()
        {
            // Shows the movie panel alone: scene and parts are turned off, movie is turned on, and
            // the movie button handler runs directly to apply the layout.
            this.moviePanel.UpdateInterferenceMovieFrame();
            this.ShowScenePanel = false;
            this.ShowMoviePanel = true;
            this.ShowPartsPanel = false;
            this.buttonMovie_CheckChanged(null, null);
        }

        /// <summary>ムービーフレームを初期状態に戻す</summary>
        public void InitializeMovieFrame()
        {
            moviePanel.InitializeMovieFrame();

            GC.KeepAlive(this);
        }

        /// <summary>アルファボタンを更新</summary>
        public void UpdateAlphaButton()
        {
            // Maps the shared alpha mode to an image: Reverse uses the first, Valid the second,
            // and any other mode the third.
            if (Application.ShadingSettings.AlphaMode == ShadingSettings.AlphaModes.Reverse)
            {
                alphaModePictureBox.BackgroundImage = this.imageAlpha1;
            }
            else if (Application.ShadingSettings.AlphaMode == ShadingSettings.AlphaModes.Valid)
            {
                alphaModePictureBox.BackgroundImage = this.imageAlpha2;
            }
            else
            {
                alphaModePictureBox.BackgroundImage = this.imageAlpha3;
            }

            GC.KeepAlive(this);
        }

        /// <summary>部品一覧パネルの更新をする</summary>
        /// <param name="updateTreeData">ツリーデータを更新するか</param>
        public void UpdatePartsOutline(bool updateTreeData)
        {
            this.partsPanel.UpdatePartsOutline(updateTreeData);

            GC.KeepAlive(this);
        }

        /// <summary>部品一覧パネルの更新をする</summary> 
        public void UpdatePartsOutline()
        {
            this.partsPanel.UpdatePartsOutline();

            GC.KeepAlive(this);
        }

        /// <summary>部品一覧パネルのプロパティの更新をする</summary>
        /// <param name="properties">部品プロパティ</param>
        public void UpdatePartsOutlineProperties(PartsProperties properties)
        {
            this.partsPanel.UpdatePartsOutlineProperties(properties);

            GC.KeepAlive(this);
        }

        /// <summary>マークアップモードの開始</summary>
        /// <param name="scene">シーン</param>
        /// <param name="lastSelectScene">マークアップ前に選択していたシーン</param>
        public void StartMarkupMode(Scene scene, Scene lastSelectScene)
        {
            // The markup panel takes the scene panel's place. The preset bar, the three panel
            // toggle buttons and the controller (the dialog if open, otherwise the embedded panel)
            // are hidden for the session; EndMarkupMode reverses each of these.
            this.scenePanel.Visible = false;
            this.scenePanel.CommentPanelActivate(false);
            this.markupPanel.Visible = true;

            // コントローラ表示切り替え
            this.panel4.Visible = false;
            this.buttonMovie_s.Visible = false;
            this.buttonScene_s.Visible = false;
            this.buttonParts_s.Visible = false;

            if (this.controllerDlg != null)
            {
                this.controllerDlg.Visible = false;
            }
            else
            {
                this.panelCtrl.Visible = false;
            }

            //! 計測解除
            this.MeasureMode = false;

            //! サムネイル無い場合は作成しておく
            if (scene.Thumbnail == null)
            {
                // A scene without a thumbnail gets one rendered from the current panel at the
                // scene panel's thumbnail size.
                var size2 = ShadingScenePanel.ThumbnailSize;
                scene.Thumbnail = this.ShadingPanel.GetThumbnail(size2);
            }

            //! 対象のマークアップアイテム設定
            this.markupScene = scene;
            // The panel draws and edits the current viewpoint's markup items, and its tool mode
            // comes from the markup panel's current selection.
            var MarkupItems = scene.CurrentViewpoint.MarkupItems;
            shadingPanel.MarkupItems = MarkupItems;
            shadingPanel.MarkupMode = this.markupPanel.GetMarkupMode();

            //! 各パラメータをパネルへ設定
            this.markupPanel.SceneName = scene.Name;
            this.markupPanel.Comment = scene.Comment;
            this.markupPanel.Status = scene.TopicStatus;
            this.markupPanel.BCFStatus = scene.TopicType;
            var dateTime = scene.Date;
            this.markupPanel.Date = dateTime;
            this.markupPanel.Author = scene.CreationAuthor;
            this.markupPanel.Guid = scene.Guid;
            var viewpoints = scene.Viewpoints;
            // Comments and viewpoints are handed to the markup panel as clones. Edits stay in the
            // panel until EndMarkupMode copies them back with flushScene true.
            this.markupPanel.SetSceneComments(scene.SceneComments.Clone(), viewpoints.Clone()); //コメントの複製を渡す
            this.markupPanel.IsAddMode = scene.IsAddMode;
            // view is a ref to the viewpoint's stored view, not a local copy.
            ref var view = ref this.markupScene.CurrentViewpoint.View;
            this.markupPanel.SetViewPointInfo(view);
            this.markupPanel.SetCelestialSphereInfo(this.markupScene.CelestialSphereInfo);
            this.markupPanel.SetViewpointPitch(this.markupScene.ViewpointPitch);
            this.markupPanel.SetSceneViewpoints(this.markupScene.Viewpoints);

            //! 各パネルのマークアップ開始処理呼出し
            this.markupPanel.StartMarkup();
            // Both panels start markup only after every parameter is in place. The scene is then
            // cloned into backupBeforeEditScene, which EndMarkupMode compares against to flag
            // changes and restores when edits are discarded.
            this.shadingPanel.StartMarkup();

            //! 編集前のシーンをバックアップ
            this.backupBeforeEditScene = scene.Clone();

            //! マークアップ前のシーン保存
            this.markupLastSelectScene = lastSelectScene;

            //! 描画
            this.InvalidateAndRedraw(true);
        }

        /// <summary>マークアップモードの終了</summary>
        /// <param name="flushScene">変更したシーン情報を更新して保存するか (falseは修正の破棄)</param>
        public void EndMarkupMode(bool flushScene)
        {
            //! 処理前の状態確認
            Scene lastSelectScene;
            // Does nothing unless a markup session is active. Calls from the document setter,
            // SeparatePanelForm_FormClosing and OnFormClosing therefore have no effect outside
            // markup.
            var markupScene = this.markupScene;
            if (markupScene != null)
            {
                // By default, focus returns to the edited scene itself; the discard branch below
                // may choose another scene.
                lastSelectScene = markupScene;

                //! 計測解除
                this.MeasureMode = false;

                //! 現在のビューポイントをマークアップパネルへ反映
                if (flushScene)
                {
                    // The current viewpoint is written into the markup panel before the panels
                    // leave markup, so the latest camera is part of what gets copied back.
                    this.markupPanel.FlushCurrentViewpoint();
                }

                //! 各パネルのマークアップ終了処理
                this.shadingPanel.CancelMarkupItem();
                this.markupPanel.EndMarkup();
                this.shadingPanel.EndMarkup();

                //! マークアップパネルから変更値を取得
                if (flushScene)
                {
                    //! ムービーのビューポイントを更新
                    var previewViewpoint = this.markupScene;
                    // The movie panel receives the indices of changed viewpoints before the
                    // scene's own fields are overwritten.
                    this.moviePanel.ModifySceneViewpoint(previewViewpoint, this.markupPanel.ViewpointIndexList);

                    //! マークアップパネルの値をシーンへ反映
                    this.markupScene.Name = this.markupPanel.SceneName;
                    this.markupScene.Comment = this.markupPanel.Comment;
                    this.markupScene.TopicStatus = this.markupPanel.Status;
                    this.markupScene.TopicType = this.markupPanel.BCFStatus;
                    var dateTime = this.markupPanel.Date;
                    this.markupScene.Date = dateTime;
                    this.markupScene.CreationAuthor = this.markupPanel.Author;
                    this.markupScene.SceneComments = this.markupPanel.GetSceneComments();
                    this.markupScene.CelestialSphereInfo = this.markupPanel.GetCelestialSphereInfo();
                    this.markupScene.ViewpointPitch = this.markupPanel.GetViewpointPitch();

                    //! 新規作成モードなら作成者を環境設定に書き込んでおく
                    var currentScene = markupScene;
                    // For a newly added scene, the author is stored under
                    // ShadingMarkup.CreationAuthor for later use, and the scene leaves add mode.
                    if (currentScene.IsAddMode)
                    {
                        var author = currentScene.CreationAuthor;
                        string key = "ShadingMarkup.CreationAuthor";
                        Application.Parameters.set_String(key, author);
                        markupScene.IsAddMode = false;
                    }

                    this.markupScene.Viewpoints.PurgeMarkupItems();

                    //! 変更があったか
                    if (!this.markupScene.Equals(backupBeforeEditScene) || this.markupPanel.UpdateCommentThumnail) 
                    {
                        // NeedSaveByViewer is set when the scene differs from the backup taken at
                        // the start or comment thumbnails were regenerated; it is never cleared
                        // here. The drawing document is marked dirty on every flush, changed or
                        // not.
                        this.markupScene.NeedSaveByViewer = true;
                    }

                    //! シーンの変更を図面へ通知
                    this.ShadingDocument.Document.SetDirtyOfShadingScene();
                }
                else
                {
                    //! 編集前の状態に戻す
                    this.shadingPanel.MarkupItems = null;
                    // Discarding edits: a scene created in this session is removed, and focus goes
                    // back to the scene selected before markup. An existing scene is replaced by
                    // its backup clone, which then receives focus.
                    if (this.markupPanel.IsAddMode)
                    {
                        this.scenePanel.RemoveScene(this.markupScene);
                        lastSelectScene = markupLastSelectScene;
                    }
                    else
                    {
                        this.scenePanel.ReplaceScene(this.markupScene, backupBeforeEditScene);
                        lastSelectScene = backupBeforeEditScene;
                    }
                }

                this.markupPanel.Visible = false;
                this.scenePanel.Visible = true;

                // コントローラ表示切り替え
                this.panel4.Visible = true;
                this.buttonMovie_s.Visible = true;
                this.buttonScene_s.Visible = true;
                this.buttonParts_s.Visible = true;

                if (this.controllerDlg != null)
                {
                    this.controllerDlg.Visible = true;
                }
                else
                {
                    this.panelCtrl.Visible = true;
                }

                // Clearing the panel's markup mode and markupScene makes a second call a no-op.
                this.shadingPanel.MarkupMode = MarkupMode.Non;
                this.markupScene = null;

                //! フォーカスの変更
                if (lastSelectScene != null)
                {
                    this.scenePanel.SetFocus(lastSelectScene);
                }

                //! バックアップ削除
                this.backupBeforeEditScene = null;

                this.scenePanel.CommentPanelActivate(true);

                GC.KeepAlive(this);
            }
        }

        /// <summary>マークアップモードの設定</summary>
        /// <param name="mode">マークアップの機能</param>
        /// <param name="cancel">操作を取り消すか</param>
        public void ChangeMarkupMode(MarkupMode mode, bool cancel)
        {
            // Switching to entity selection while the markup panel has a pending viewpoint change
            // stores the current camera into the edited viewpoint through the ref and clears the
            // flag. Any other switch restores the panel's markup item state instead.
            if (mode == MarkupMode.SelectEntities && MarkupPanel.ViewPointChange)
            {
                ShadingView newview = this.shadingPanel.View;
                ref var viewpoint = ref MarkupScene.CurrentViewpoint.View;
                viewpoint = newview;
                MarkupPanel.ViewPointChange = false;
            }
            else
            {
                this.shadingPanel.RestoreMarkupItem();
            }

            if (cancel)
            {
                // cancel also drops the item being drawn before the new mode is applied.
                this.shadingPanel.CancelMarkupItem();
            }
            this.shadingPanel.MarkupMode = mode;

            GC.KeepAlive(this);
        }

        /// <summary>シェーディングシーンパネルの更新を行う</summary>
        /// <param name="selectSceneGuid">選択シーンのGUID</param>
        /// <param name="tabName">タブ名</param>
        public void ShadingScenePanelUpdate(string selectSceneGuid, string tabName)
        {
            // With a document loaded, the scene panel is reloaded and shown alone. Nothing is done
            // when no document is loaded.
            if (this.shadingPanel.ShadingDocument != null)
            {
                var sceneList = this.shadingPanel.ShadingDocument.Scenes;
                this.scenePanel.Scenes = sceneList;

                this.ShowMoviePanel = false;
                this.ShowPartsPanel = false;
                this.ShowScenePanel = true;
                buttonScene_CheckChanged(null, null);

                // Focus moves only when scenes exist and both the GUID and the tab name are
                // non-empty; the scene is looked up by both.
                if ((this.scenePanel.Scenes.Count > 0) &&
                    !string.IsNullOrEmpty(selectSceneGuid) &&
                    !string.IsNullOrEmpty(tabName))
                {
                    this.scenePanel.SetFocus(this.scenePanel.Scenes.Find(selectSceneGuid, tabName));
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>シェーディングシーンパネルのシーンを保存する</summary>
        /// <param name="isSelectUpdateScenes">更新するシーンを選択する処理を含むか</param>
        /// <returns>成功したか</returns>
        public bool ShadingScenePanelSaveRebroScene(bool isSelectUpdateScenes)
        {
            bool result = this.scenePanel.SaveRebroScene(isSelectUpdateScenes);

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>シーンの現在のビューポイントの変更</summary>
        /// <param name="scene">シーン</param>
        public void ChangeSceneCurrentViewpoint(Scene scene)
        {
            // Uses the scene's own current viewpoint index.
            ChangeSceneViewpoint(scene, scene.Viewpoints.CurrentIndex);

            GC.KeepAlive(this);
        }

        /// <summary>ビューポイントが選択エンティティ情報を持っている場合は設定する</summary>
        /// <param name="vp">対象ビューポイント</param>
        public void SelectSceneViewpointEntities(SceneViewpoint vp)
        {
            // A viewpoint with a selection list turns selection mode on. A non-empty list selects
            // those entities in the drawing, and an empty one clears the drawing selection. A null
            // list turns selection mode off and also clears the selection.
            if (vp.SelectEntities != null)
            {
                //! 選択モード
                this.SelectMode = true;
                var entityKeys = vp.SelectEntities;
                if (entityKeys.Count > 0)
                {
                    //! 対象エンティティを選択状態にする
                    this.ShadingDocument.Document.SelectEntitiesFromShadingPanel(entityKeys, vp.TrackerParamEntity);
                }
                else
                {
                    //! 既存エンティティを非選択状態にする
                    this.ClearDrawingEntitiesSelection();
                }
            }
            else
            {
                //! 通常モード
                this.SelectMode = false;

                //! 要素非選択
                this.ClearDrawingEntitiesSelection();
            }
        }

        /// <summary>シーンに含まれるビューポイントで選択エンティティ情報を持っている場合は設定する</summary>
        /// <param name="scene">シーン</param>
        /// <param name="viewpointIndex">対象ビューポイント</param>
        public void SelectSceneViewpointEntities(Scene scene, int viewpointIndex)
        {
            // Indices outside 0 to Count−1, negative ones included, are ignored without error.
            if (0 <= viewpointIndex && viewpointIndex < scene.Viewpoints.Count)
            {
                var vp = scene.Viewpoints[viewpointIndex];
                this.SelectSceneViewpointEntities(vp);
            }

            GC.KeepAlive(this);
        }

        /// <summary>現在のＣＧの状態を取得する</summary>
        /// <returns>現在のシーンの状態</returns>
        public Scene GetCurrentStatus()
        {
            // Builds a fresh scene describing the current CG state in its default viewpoint:
            // viewport ID, celestial sphere, camera and selection, plus the panel's markup items.
            Scene scene = new Scene();

            //! ビューポートID設定
            scene.ViewportID = this.ShadingDocument.ViewportID;

            //! 天球情報設定
            scene.CelestialSphereInfo = this.ShadingPanel.CelestialSphereInfo;

            //! デフォルトビューポイントへ値設定
            scene.DefaultViewpoint.SetCurrentCGStatus(this);
            scene.DefaultViewpoint.SetCurrentSelectEntities(this.ShadingDocument);

            //! マークアップ設定
            scene.DefaultViewpoint.MarkupItems = this.ShadingPanel.MarkupItems;

            GC.KeepAlive(this);

            return scene;
        }

        /// <summary>指定したシーンのビューポイント状態をフォームへ設定する</summary>
        /// <param name="scene">シーン</param>
        /// <param name="viewpointIndex">ビューポイント番号</param>
        /// <param name="movie">ムービー再生中か</param>
        public void SetCurrentStatus(Scene scene, int viewpointIndex, bool movie)
        {
            // 無効な値は処理しない
            if (scene != null && viewpointIndex >= 0 && viewpointIndex < scene.Viewpoints.Count)
            {
                //! ビューポイントの複製作成
                var viewpoint = scene.Viewpoints[viewpointIndex].Clone();

                //! シーンの複製作成
                var screen = scene.Clone();

                //! 対象のビューポイントだけを持つシーンにする
                screen.Viewpoints.Initialize();
                // The clone's viewpoints are reset, and its first viewpoint is overwritten with
                // the cloned target viewpoint. The two-argument overload therefore receives a
                // scene whose first viewpoint is the requested one.
                screen.Viewpoints[0].Copy(viewpoint);

                //! シーンからCGの状態に反映させる
                this.SetCurrentStatus(screen, movie);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>現在のシーンを取得する</summary>
        /// <param name="viewpointIndex">ビューポイント番号</param>
        /// <returns>シーン</returns>
        public Scene GetCurrentScene(ref int viewpointIndex)
        {
            // マークアップアイテムが無い場合は null
            if (this.shadingPanel.MarkupItems == null)
            {
                // Returns null when the panel has no markup items or the document has no scene
                // list. Otherwise the scenes are searched for the one that owns the panel's
                // current markup items, and viewpointIndex is updated by that search.
                GC.KeepAlive(this);
                return null;
            }

            // シーン情報を持っていない場合は null
            if (this.ShadingDocument.Scenes == null)
            {
                return null;
            }

            ShadingPanel shadingPanel = this.shadingPanel;
            var result = this.ShadingDocument.Scenes.Find(shadingPanel.MarkupItems, ref viewpointIndex);
            GC.KeepAlive(this);

            return result;
        }

        /// <summary>指定シーンのビューポイントと指定したサイズでCGの画像化を行います</summary>
        /// <param name="scene">シーン</param>
        /// <param name="viewpointIndex">ビューポイント指定</param>
        /// <param name="captureSize">画像化サイズ</param>
        /// <returns>bitmap データ</returns>
        public System.Drawing.Bitmap CaptureSceneViewpoint(Scene scene, int viewpointIndex, System.Drawing.Size captureSize)
        {
            // 計測モードを一時解除してから処理
            bool oldMeasureMode = this.MeasureMode;
            // Measuring is switched off and the current state captured before the requested scene
            // viewpoint is applied and rendered. The saved state and measure mode are restored
            // afterwards.
            this.MeasureMode = false;

            // This snapshot is what the second SetCurrentStatus call puts back. Layer visibility
            // is re-applied after each state change, so both the capture and the restored view use
            // matching layer settings.
            var currentSettings = this.GetCurrentStatus();

            // シーンへ状態をうつす
            this.SetCurrentStatus(scene, viewpointIndex, false);
            this.ShadingDocument.Document.UpdateShadingEntityByLayer();
            this.ShadingPanel.UpdateShadingInformationItems();


            //! bitmap データ
            Bitmap result = null;

            try
            {
                // A failed thumbnail yields null instead of an exception, and the restore below
                // still runs.
                result = this.ShadingPanel.GetThumbnail(captureSize);
            }
            catch (Exception)
            {
                result = null;
            }

            // 保持していたシーン状態に戻す
            this.SetCurrentStatus(currentSettings, false);
            this.ShadingDocument.Document.UpdateShadingEntityByLayer();

            this.MeasureMode = oldMeasureMode;

            return result;
        }

        /// <summary>プロパティフォームを表示する</summary>
        /// <param name="externalID">外部参照情報ID</param>
        /// <param name="entityID">エンティティ情報ID</param>
        public void ShowPropertyForm(uint externalID, uint entityID)
        {
            // フォーム表示
            if (this.propertyForm == null)
            {
                // At most one property form exists at a time: a call while it is open does
                // nothing, not even reselecting the entity. Its Closed handler clears the field,
                // so the next call creates a new form.
                this.propertyForm = new ShadingPropertyForm();
                this.propertyForm.PropertyPanel = this.ShadingDocument.PropertyPanel;
                this.propertyForm.Closed += new EventHandler(this.PropertyForm_Closed);

                //! 選択状態にして内容更新
                string command = "Cmd.Property.Shading|{0}|{1}";
                // The IDs are sent as "Cmd.Property.Shading|external|entity"; for example,
                // external 3 and entity 120 give "Cmd.Property.Shading|3|120".
                Application.MainForm.OnCommand(string.Format(command, externalID, entityID));

                this.propertyForm.Show(this);
            }
        }

        /// <summary>部品検索を行う</summary>
        /// <param name="externalID">外部参照情報ID</param>
        /// <param name="entityID">エンティティ情報ID</param>
        public void PartsSerchEntityID(uint externalID, uint entityID)
        {
            string command = "Doc.PartsSerchEntity|{0}|{1}";
            Application.MainForm.OnCommand(string.Format(command, externalID, entityID));

            GC.KeepAlive(this);
        }

        /// <summary>部品一覧パネルの部品名を選択状態にする</summary>
        /// <param name="key">選択キー</param>
        public void PartsSearch(String key)
        {
            // The parts button is hidden during markup, so searches are ignored then. Otherwise
            // the parts panel is switched on through its button handler if needed before
            // searching.
            if (this.buttonParts_s.Visible == false)
            {
                GC.KeepAlive(this);

                return;
            }

            if (this.buttonParts_s.Checked == false)
            {
                this.buttonParts_s.Checked = true;
                this.buttonParts_CheckChanged(this, null);
            }

            this.partsPanel.Search(key);

            GC.KeepAlive(this);
        }

        /// <summary>移動開始処理 </summary>
        /// <returns>成功したか</returns>
        public bool StartMoveEntity()
        {
            bool result = this.shadingPanel.StartMoveEntity();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>移動終了処理 移動から描画アイテムへ設定を行う</summary>
        public void EndMoveEntity()
        {
            this.shadingPanel.EndMoveEntity();

            GC.KeepAlive(this);
        }

        /// <summary>移動モードで対象とするオブジェクトを設定</summary>
        /// <param name="ids">対象のIDリスト</param>
        public void SetMoveEntityIDs(UInt32Collection ids)
        {
            this.shadingPanel.SetMoveEntityIDs(ids);

            GC.KeepAlive(this);
        }

        /// <summary>フォームの位置を既定に戻します</summary>
        public void ResetFormPosition()
        {
            //! 既定のフォームの大きさ
            var bounds = new Rectangle(0, 0, 1100, 800);

            //! 通常表示へ戻す
            this.WindowState = FormWindowState.Normal;

            //! 既定の位置とサイズに戻す
            this.Bounds = bounds;

            //! ドッキング設定
            this.buttonDocking_s.Checked = true;

            //! コントローラを右下に配置する
            if (this.controllerDlg != null)
            {
                // The controller dialog is moved so its bottom-right corner meets the bottom-right
                // of the rectangle computed from the split container, then passed through
                // BoundsIntersectWorkingArea.
                var rect = this.splitContainerPanel.Bounds;
                var screenRect = splitContainerPanel.RectangleToScreen(rect);

                var ctrlRect = this.controllerDlg.Bounds;
                ctrlRect.X = screenRect.Right - ctrlRect.Width;
                ctrlRect.Y = screenRect.Bottom - ctrlRect.Height;

                var validRect = ValleLia.Forms.ControlPaint.BoundsIntersectWorkingArea(ctrlRect);
                this.controllerDlg.Bounds = validRect;
            }

            //! パネルをフォームへ戻す
            this.splitContainerPanel.Panel1.Controls.Add(this.moviePanel);
            // The panels return to the split container whatever their current parent. Saved
            // splitter widths are applied and the separate form hidden only when that form was
            // visible; otherwise Panel1's collapsed state is left as it was.
            this.splitContainerPanel.Panel1.Controls.Add(this.scenePanel);
            this.splitContainerPanel.Panel1.Controls.Add(this.partsPanel);
            this.splitContainerPanel.Panel1.Controls.Add(this.markupPanel);

            //! 分離パネルが開かれているときのみ環境設定値反映
            if (this.separatePanelForm != null && this.separatePanelForm.Visible)
            {
                if (this.ShowMoviePanel)
                {
                    this.splitContainerPanel.SplitterDistance = Application.Parameters.GetDots("ShadingForm.MoviePanelDistance", 270);
                }
                else if (this.ShowScenePanel)
                {
                    this.splitContainerPanel.SplitterDistance = Application.Parameters.GetDots("ShadingForm.ScenePanelDistance", 350);
                }
                else if (this.ShowPartsPanel)
                {
                    this.splitContainerPanel.SplitterDistance = Application.Parameters.GetDots("ShadingForm.PartsPanelDistance", 270);
                }

                this.separatePanelForm.Visible = false;
                this.splitContainerPanel.Panel1Collapsed = false;
            }

            GC.KeepAlive(this);
        }

        /// <summary>ＣＧモードの状態を更新する</summary>
        public void UpdateState()
        {
            this.shadingPanel.UpdateState();

            GC.KeepAlive(this);
        }

        /// <summary>形状標記用データの取得</summary>
        /// <param name="externalID">外部参照ID</param>
        /// <param name="entityID">エンティティID</param>
        /// <param name="data">形状標記用データ</param>
        /// <returns>成功したか</returns>
        public bool GetTargetEntityData(uint externalID, uint entityID, SceneCommentTargetData data)
        {
            var sceneCommentTargetData = this.ShadingDocument.Document.GetSceneCommentTargetData(externalID, entityID, data);

            GC.KeepAlive(this);

            return sceneCommentTargetData;
        }

        /// <summary>対象パーツがComponentsアイテムに紐づいているかの判別とguidの取得を行います</summary>
        /// <param name="externalID">外部参照ID</param>
        /// <param name="entityID">エンティティID</param>
        /// <param name="guid">対象エンティティのGUID情報</param>
        /// <returns>処理結果(true:成功, false:失敗)</returns>
        public bool GetComponentsGUID(uint externalID, uint entityID, ref string guid)
        {
            if (!this.ShadingDocument.Document.GetSceneComponentsGUID(externalID, entityID, ref guid))
            {
                GC.KeepAlive(this);
                return false;
            }

            var result = !String.IsNullOrEmpty(guid);

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>ビューポイント変更状態に応じてコントローラの表示を切り替える</summary>
        /// <param name="isChecked">チェック状態</param>
        public void SetMarkupPanelViewpointChange(bool isChecked)
        {
            this.panel4.Visible = isChecked;

            if (this.controllerDlg != null)
            {
                this.controllerDlg.Visible = isChecked;
            }
            else
            {
                this.panelCtrl.Visible = isChecked;
            }

            GC.KeepAlive(this);
        }

        /// <summary>CG印刷コマンドパラメータ取得</summary>
        /// <param name="docToPrint">印刷管理情報</param>
        /// <returns>取得できたか</returns>
        public bool AcquireCGPrintCommandParameters(PrintDocument docToPrint)
        {
            if (docToPrint == null)
            {
                return false;
            }

            try
            {
                //プリンタ名取得
                String key = "";
                // Returns false for a null document or on any exception; buttonPrint_Click then
                // discards the partly configured document and starts from a fresh one. A stored
                // printer name is applied only when non-empty, otherwise the document keeps its
                // default printer.
                string printerName = Application.Parameters.GetString("ShadingForm.PrinterName", key);
                if (!string.IsNullOrEmpty(printerName))
                {
                    docToPrint.PrinterSettings.PrinterName = printerName;
                }

                //用紙取得
                var paperKind = Application.Parameters.GetInt32("ShadingForm.PaperKind", (int)PaperKind.A4);
                var paperName = Application.Parameters.GetString("ShadingForm.PaperName", docToPrint.PrinterSettings.DefaultPageSettings.PaperSize.PaperName);

                //プリンタの用紙から種類と名前の等しいものを選ぶ
                foreach (PaperSize paperSize in docToPrint.PrinterSettings.PaperSizes)
                {
                    // A paper size is chosen only when both kind and name match a size the printer
                    // offers; with no match, the printer's default paper stays. Kinds above
                    // PrcEnvelopeNumber10Rotated are treated as custom and get their saved name,
                    // height and width back.
                    if ((int)paperSize.Kind == paperKind && paperSize.PaperName == paperName)
                    {
                        docToPrint.PrinterSettings.DefaultPageSettings.PaperSize = paperSize;

                        //ユーザー定義の場合、保存したサイズを取得
                        if (paperKind > (int)PaperKind.PrcEnvelopeNumber10Rotated)
                        {
                            // The saved custom dimensions are written into the paper size object
                            // just chosen.
                            docToPrint.PrinterSettings.DefaultPageSettings.PaperSize.PaperName = Application.Parameters.GetString("ShadingForm.PaperName", docToPrint.DefaultPageSettings.PaperSize.PaperName);
                            docToPrint.PrinterSettings.DefaultPageSettings.PaperSize.Height = Application.Parameters.GetInt32("ShadingForm.PaperHeight", docToPrint.DefaultPageSettings.PaperSize.Height);
                            docToPrint.PrinterSettings.DefaultPageSettings.PaperSize.Width = Application.Parameters.GetInt32("ShadingForm.PaperWidth", docToPrint.DefaultPageSettings.PaperSize.Width);
                        }
                        break;
                    }
                }

                //方向情報
                docToPrint.PrinterSettings.DefaultPageSettings.Landscape = Application.Parameters.GetBoolean("ShadingForm.Landscape", true);

                //モノクロ情報
                docToPrint.PrinterSettings.DefaultPageSettings.Color = Application.Parameters.GetBoolean("ShadingForm.Color", docToPrint.DefaultPageSettings.Color);

                //プリンタ解像度
                System.Drawing.Printing.PrinterResolution resolution = new System.Drawing.Printing.PrinterResolution();
                // Resolution is rebuilt from the stored kind, X and Y, each defaulting to the
                // document's current values.
                resolution.Kind = (PrinterResolutionKind)Application.Parameters.GetInt32("ShadingForm.Resolution.Kind", (int)docToPrint.DefaultPageSettings.PrinterResolution.Kind);
                resolution.X = Application.Parameters.GetInt32("ShadingForm.Resolution.X", docToPrint.DefaultPageSettings.PrinterResolution.X);
                resolution.Y = Application.Parameters.GetInt32("ShadingForm.Resolution.Y", docToPrint.DefaultPageSettings.PrinterResolution.Y);
                docToPrint.PrinterSettings.DefaultPageSettings.PrinterResolution = resolution;

                //給紙方法
                var rawKind = Application.Parameters.GetInt32("ShadingForm.SourceKind", docToPrint.DefaultPageSettings.PaperSource.RawKind);
                var sourceName = Application.Parameters.GetString("ShadingForm.SourceName", docToPrint.DefaultPageSettings.PaperSource.SourceName);
                foreach (System.Drawing.Printing.PaperSource source in docToPrint.PrinterSettings.PaperSources)
                {
                    if (source.RawKind == rawKind && source.SourceName == sourceName)
                    {
                        docToPrint.PrinterSettings.DefaultPageSettings.PaperSource = source;
                        break;
                    }
                }

                //部数取得
                var copys = (short)printCopies;
                // Copies come from the static printCopies rather than from parameters. The count
                // therefore lasts for the process lifetime, is shared by all instances, and starts
                // at 1.
                docToPrint.PrinterSettings.Copies = copys;
            }
            catch (Exception)
            {
                return false;
            }

            GC.KeepAlive(this);

            return true;
        }

        /// <summary>CG印刷コマンドパラメータ更新</summary>
        /// <param name="docToPrint">印刷管理情報</param>
        public void UpdateCGPrintCommandParameters(PrintDocument docToPrint)
        {
            if (docToPrint != null)
            {
                //! 印刷オブジェクトが有効な場合のみ反映する
                if (docToPrint.PrinterSettings != null && !string.IsNullOrEmpty(docToPrint.PrinterSettings.PrinterName))
                {
                    // プリンタ名
                    string key = "ShadingForm.PrinterName";
                    // Settings are stored only when the document has printer settings with a
                    // non-empty printer name, and each value is read from DefaultPageSettings.
                    // Custom paper dimensions are saved only for raw kinds above
                    // PrcEnvelopeNumber10Rotated.
                    Application.Parameters.set_String(key, docToPrint.PrinterSettings.PrinterName);

                    //用紙情報
                    key = "ShadingForm.PaperName";
                    Application.Parameters.set_String(key, docToPrint.DefaultPageSettings.PaperSize.PaperName);
                    key = "ShadingForm.PaperKind";
                    Application.Parameters.set_Int32(key, (int)docToPrint.DefaultPageSettings.PaperSize.Kind);

                    //ユーザー定義のパラメータ
                    if (docToPrint.DefaultPageSettings.PaperSize.RawKind > (int)PaperKind.PrcEnvelopeNumber10Rotated)
                    {
                        key = "ShadingForm.PaperHeight";
                        Application.Parameters.set_Int32(key, docToPrint.DefaultPageSettings.PaperSize.Height);
                        key = "ShadingForm.PaperWidth";
                        Application.Parameters.set_Int32(key, docToPrint.DefaultPageSettings.PaperSize.Width);
                    }

                    //方向情報
                    key = "ShadingForm.Landscape";
                    Application.Parameters.set_Boolean(key, docToPrint.DefaultPageSettings.Landscape);

                    //モノクロ情報
                    key = "ShadingForm.Color";
                    Application.Parameters.set_Boolean(key, docToPrint.DefaultPageSettings.Color);

                    //解像度
                    key = "ShadingForm.Resolution.Kind";
                    Application.Parameters.set_Int32(key, (int)docToPrint.DefaultPageSettings.PrinterResolution.Kind);
                    key = "ShadingForm.Resolution.X";
                    Application.Parameters.set_Int32(key, docToPrint.DefaultPageSettings.PrinterResolution.X);
                    key = "ShadingForm.Resolution.Y";
                    Application.Parameters.set_Int32(key, docToPrint.DefaultPageSettings.PrinterResolution.Y);

                    //給紙方法
                    key = "ShadingForm.SourceKind";
                    Application.Parameters.set_Int32(key, docToPrint.DefaultPageSettings.PaperSource.RawKind);
                    key = "ShadingForm.SourceName";
                    Application.Parameters.set_String(key, docToPrint.DefaultPageSettings.PaperSource.SourceName);

                    //部数は static 変数に保持する
                    printCopies = docToPrint.PrinterSettings.Copies;
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>適正な印刷マージンに変更する</summary>
        /// <param name="docToPrint">印刷管理情報</param>
        public void ResetPrinterPageMargins(PrintDocument docToPrint)
        {
            // Nothing changes unless the printer settings are valid.
            if (docToPrint != null && docToPrint.PrinterSettings.IsValid)
            {
                //! ハードマージンを既定値とする
                var margins = new Margins(
                   (int)docToPrint.DefaultPageSettings.HardMarginX,
                   (int)docToPrint.DefaultPageSettings.HardMarginX,
                   (int)docToPrint.DefaultPageSettings.HardMarginY,
                   (int)docToPrint.DefaultPageSettings.HardMarginY);
                // Margins, in hundredths of an inch, start equal to the hard margins, and each
                // side is raised to its threshold if it is below it. Example with HardMarginX 25:
                // left starts at 25 against a threshold of 39 − 25 = 14 and stays 25, while
                // right's threshold is 25 + 39 = 64, so right becomes 64. Top and bottom follow
                // the same pattern with HardMarginY.
                docToPrint.DefaultPageSettings.Margins = margins;

                //! 左側
                int minWidth = MinimumMargin - (int)docToPrint.DefaultPageSettings.HardMarginX;
                if (docToPrint.DefaultPageSettings.Margins.Left < minWidth)
                {
                    int tempMinWidth = MinimumMargin - (int)docToPrint.DefaultPageSettings.HardMarginX;
                    docToPrint.DefaultPageSettings.Margins.Left = tempMinWidth;
                }

                //! 右側
                int maxWidth = (int)docToPrint.DefaultPageSettings.HardMarginX + MinimumMargin;
                if (docToPrint.DefaultPageSettings.Margins.Right < maxWidth)
                {
                    int tempMaxWidth = (int)docToPrint.DefaultPageSettings.HardMarginX + MinimumMargin;
                    docToPrint.DefaultPageSettings.Margins.Right = tempMaxWidth;
                }

                //! 上側
                int minHeight = MinimumMargin - (int)docToPrint.DefaultPageSettings.HardMarginY;
                if (docToPrint.DefaultPageSettings.Margins.Top < minHeight)
                {
                    int tempMinHeight = MinimumMargin - (int)docToPrint.DefaultPageSettings.HardMarginY;
                    docToPrint.DefaultPageSettings.Margins.Top = tempMinHeight;
                }

                //! 下側
                int maxHeight = (int)docToPrint.DefaultPageSettings.HardMarginY + MinimumMargin;
                if (docToPrint.DefaultPageSettings.Margins.Bottom < maxHeight)
                {
                    int tempMaxHeight = (int)docToPrint.DefaultPageSettings.HardMarginY + MinimumMargin;
                    docToPrint.DefaultPageSettings.Margins.Bottom = tempMaxHeight;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>シーン印刷時の説明欄の高さを取得する</summary>
        /// <param name="scene">シーン</param>
        /// <param name="fontHeight">フォントの高さ</param>
        /// <returns>説明欄の高さ</returns>
        public float GetSceneCommentHeight(Scene scene, float fontHeight)
        {
            // デフォルトは３行分とする
            var result = fontHeight * 3;

            // シーンが無い場合は、その高さを返す
            if (scene == null)
            {
                // The area is three lines of fontHeight, or five when the scene's comment has more
                // than CommentDefaultLines lines. The multipliers are the literals 3 and 5, the
                // same values as CommentDefaultLines and CommentMaxLines. Example: 13.89 per line
                // gives 41.67, or 69.45 for a longer comment. A null scene gets three lines.
                return result;
            }

            // コメントがデフォルトの行数を超えている場合、５行分の高さに変更する
            if (scene.GetCommentLines(true).Count > CommentDefaultLines)
            {
                result = fontHeight * 5f;
            }

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>フォントの実サイズを取得する</summary>
        /// <param name="font">フォント</param>
        /// <returns>フォントの実サイズ</returns>
        public float GetRealFontHeight(Font font)
        {
            //! 基準線から上端までの量（単位：Em square）
            int ascent = font.FontFamily.GetCellAscent(font.Style);
            //! 基準線から下端までの量（単位：Em square）
            int descent = font.FontFamily.GetCellDescent(font.Style);

            //! Em square の高さ
            int sum2 = font.FontFamily.GetEmHeight(font.Style);

            //! セルの高さ
            int sum = descent + ascent;
            // Values are in design units. When ascent plus descent exceeds the em height, the size
            // is scaled by their ratio; for example, ascent 900, descent 300 and em 1000 turn 10
            // pt into 12 pt. Otherwise the nominal size is returned. The result keeps the font's
            // unit, which is points for the fonts PrintPage creates.
            if (sum > sum2)
            {
                var result = (float)(font.Size * (((float)sum) / ((float)sum2)));

                GC.KeepAlive(this); 

                return result;
            }

            var result2 = font.Size;

            GC.KeepAlive(this);

            return result2;
        }

        /// <summary>Panelサイズを保存</summary>
        /// <param name="isDockingPanalSave">ドッキングパネルを保存するか</param>
        public void SavePanelSize(bool isDockingPanalSave)
        {
            // The argument picks the layout to save: true records the splitter distance of the
            // visible docked panel, false records the separate form's client size and location.
            // Markup shares the scene panel's keys.
            if (isDockingPanalSave)
            {
                //! 折りたたみ時は何もしない
                if (splitContainerPanel.Panel1Collapsed)
                {
                    // A collapsed Panel1 writes nothing, so earlier values survive.
                    GC.KeepAlive(this);

                    return;
                }

                //! 表示中のパネルの幅を保存する
                if (this.partsPanel.Visible)
                {
                    String key = "ShadingForm.PartsPanelDistance";
                    var distanceParts = this.splitContainerPanel.SplitterDistanceInternal;
                    Application.Parameters.SetDots(key, distanceParts);
                }
                if (this.scenePanel.Visible || markupPanel.Visible)
                {
                    String key = "ShadingForm.ScenePanelDistance";
                    var distanceScene = this.splitContainerPanel.SplitterDistanceInternal;
                    Application.Parameters.SetDots(key, distanceScene);
                }
                if (this.moviePanel.Visible)
                {
                    String key = "ShadingForm.MoviePanelDistance";
                    var distanceMovie = this.splitContainerPanel.SplitterDistanceInternal;
                    Application.Parameters.SetDots(key, distanceMovie);
                }
            }
            else
            {
                //分離パネルフォームが開かれていない場合は何もしない
                if (this.separatePanelForm == null || !this.separatePanelForm.Visible)
                {
                    // Nothing is saved when the separate form was never created or is hidden. When
                    // it is open, its location is saved along with the size.
                    GC.KeepAlive(this);
                    return;
                }

                //! 表示中のパネルのサイズを保存する
                if (this.partsPanel.Visible)
                {
                    // Width and height are both taken from the separate form's client size.
                    var panelPartsRect = separatePanelForm.ClientSize;
                    String key = "ShadingSeparatePanelForm.PartsPanelWidth";
                    Application.Parameters.SetDots(key, panelPartsRect.Width);
                    panelPartsRect = separatePanelForm.ClientSize;
                    key = "ShadingSeparatePanelForm.PartsPanelHeight";
                    Application.Parameters.SetDots(key, panelPartsRect.Height);
                }
                if (this.scenePanel.Visible || this.markupPanel.Visible)
                {
                    var panelSceneRect = this.separatePanelForm.ClientSize;
                    var key = "ShadingSeparatePanelForm.ScenePanelWidth";
                    Application.Parameters.SetDots(key, panelSceneRect.Width);
                    panelSceneRect = this.separatePanelForm.ClientSize;
                    key = "ShadingSeparatePanelForm.ScenePanelHeight";
                    Application.Parameters.SetDots(key, panelSceneRect.Height);
                }
                if (this.moviePanel.Visible)
                {
                    var panelMovieRect = this.separatePanelForm.ClientSize;
                    var key = "ShadingSeparatePanelForm.MoviePanelWidth";
                    Application.Parameters.SetDots(key, panelMovieRect.Width);
                    panelMovieRect = this.separatePanelForm.ClientSize;
                    key = "ShadingSeparatePanelForm.MoviePanelHeight";
                    Application.Parameters.SetDots(key, panelMovieRect.Height);
                }

                //! 位置を保存する
                var panelLocation = this.separatePanelForm.Location;
                // The location is saved as two separate DPI-scaled values under X and Y keys.
                var key2 = "ShadingSeparatePanelForm.Location.X";
                Application.Parameters.SetDots(key2, panelLocation.X);
                panelLocation = this.separatePanelForm.Location;
                key2 = "ShadingSeparatePanelForm.Location.Y";
                Application.Parameters.SetDots(key2, panelLocation.Y);
            }

            GC.KeepAlive(this);
        }

        /// <summary>パネル分離フォームの初期化</summary>
        public void InitializeSeparatePanelForm()
        {
            //! 分離フォーム設定
            this.separatePanelForm = new ShadingSeparatePanelForm();
            // Each call replaces the field with a new form. The closing handler is attached before
            // Initialize is called on the new form.
            this.separatePanelForm.FormClosing += new FormClosingEventHandler(this.SeparatePanelForm_FormClosing);
            this.separatePanelForm.Initialize();

            //! フォームの位置設定
            System.Drawing.Point position = new System.Drawing.Point();
            position.X = Application.Parameters.GetDots("ShadingSeparatePanelForm.Location.X", this.Location.X, false);
            position.Y = Application.Parameters.GetDots("ShadingSeparatePanelForm.Location.Y", this.Location.Y, false);
            this.separatePanelForm.StartPosition = FormStartPosition.Manual;
            this.separatePanelForm.Location = position;
            // The form opens at its saved location, defaulting to this form's location. It is
            // shown owned by this form, so it is minimised and closed together with it.
            this.separatePanelForm.Show(this);
        }

        /// <summary>CG画面のいずれかがアクティブか</summary>
        /// <returns>アクティブか</returns>
        public bool IsActive()
        {
            // True only when the active form is this form or its separate panel form; the
            // controller dialog and other owned windows do not count.
            var activeForm = Form.ActiveForm;

            if (activeForm == this)
            {
                return true;
            }

            if (this.separatePanelForm != null && activeForm == this.separatePanelForm)
            {
                return true;
            }

            return false;
        }

        /// <summary>図面のエンティティ要素の選択を解除する</summary>
        /// <returns>処理に成功したか</returns>
        public bool ClearDrawingEntitiesSelection()
        {
            // The clear command's status is queried first, and the command runs only if enabled.
            // The result is true only when it ran.
            var status = new CommandStatus();

            string command = "Cmd.Operation.Clear";
            Application.MainForm.OnCommandStatus(command, status);
            if (status.Enabled)
            {
                command = "Cmd.Operation.Clear";
                Application.MainForm.OnCommand(command);

                GC.KeepAlive(this);

                return true;
            }

            return false;
        }

        /// <summary>選択ボタンの描画を一時停止する</summary>
        public void SuspendButtonSelect()
        {
            // Pair with ResumeButtonSelect; its refresh argument decides whether the button
            // repaints on resume.
            Application.Windows.SuspendDrawing(this.buttonSelect);

            GC.KeepAlive(this);
        }

        /// <summary>選択ボタンの描画を再開する</summary>
        /// <param name="refresh">更新が必要か</param> 
        public void ResumeButtonSelect(bool refresh)
        {
            Application.Windows.ResumeDrawing(this.buttonSelect, refresh);

            GC.KeepAlive(this);
        }

        #endregion メソッド(public)

        #region イベント(override)  

        /// <summary>表示時処理</summary>
        /// <param name="e">パラメータ</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            //位置を再設定してレイアウトを更新する
            if (this.WindowState == FormWindowState.Normal)
            {
                // Moving one pixel right and back forces a layout pass in the normal window state.
                // Maximised or minimised windows are not moved.
                Left++;
                Left--;
            }

            this.markupPanel.UpdateAutoScrollMinSize();

            GC.KeepAlive(this);
        }

        /// <summary>サイズ変更処理</summary>
        /// <param name="e">サイズ変更パラメータ</param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // restoreMaximized tracks the last non-minimised state: normal clears it and maximised
            // sets it, while minimising leaves it unchanged. A form minimised from maximised is
            // therefore still saved as maximised in OnFormClosed.
            if (this.WindowState == FormWindowState.Normal)
            {
                this.restoreMaximized = false;
            }
            else if (this.WindowState == FormWindowState.Maximized)
            {
                this.restoreMaximized = true;
            }
        }

        /// <summary>フォームを閉じる前の処理</summary>
        /// <param name="e">パラメータ</param>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            //! コントローラの展開状態を保存
            byte selectedValue;
            // Whether a controller dialog exists is stored before any cancellation check, so even
            // a cancelled close updates ShadingForm.CtrlOpen.
            if (this.controllerDlg == null)
            {
                selectedValue = 0;
            }
            else
            {
                selectedValue = 1;
            }
            String key = "ShadingForm.CtrlOpen";
            Application.Parameters.set_Boolean(key, selectedValue != 0);

            // When the application itself is exiting, all cleanup below and base.OnFormClosing are
            // skipped.
            if (e.CloseReason == CloseReason.ApplicationExitCall)
            {
                GC.KeepAlive(this);
            }
            else if (this.shadingPanel.IsRendering)
            {
                // Closing is refused while rendering: a warning is shown and e.Cancel is set,
                // leaving every mode as it was.
                Application.MessageBox.ShowWarning("描画中は閉じる事ができません。\n描画が終了してから再度ボタンをクリックしてください。", "閉じる");
                e.Cancel = true;

                GC.KeepAlive(this);
            }
            else
            {
                //! マークアップ編集中のビューポイントを表示に戻す
                if (this.MarkupPanel != null && 
                    this.MarkupPanel.ViewPointChange &&
                    this.MarkupScene != null)
                {
                    // If the markup camera was changed, the panel is first reset to the stored
                    // viewpoint camera. Then selection ends, markup is flushed, move mode is
                    // restored and the parts selection is cleared before the base handler runs.
                    ref var view = ref this.MarkupScene.CurrentViewpoint.View;
                    this.ShadingPanel.View = view;
                }

                if (this.shadingPanel.SelectEntityMode)
                {
                    //! 選択状態で閉じられる場合は選択解除
                    this.shadingPanel.EndSelectEntity(true);
                }

                this.EndMarkupMode(true);

                this.shadingPanel.EnterMoveEntityMode();

                //! 部品一覧の選択状態を解除する
                this.shadingPanel.ClearPartsOutlineTargets();

                // 部品一覧の展開情報を更新
                this.partsPanel.UpdateExpand();       

                base.OnFormClosing(e);
            }
        }

        /// <summary>フォームを閉じた時</summary>
        /// <param name="e">パラメータ</param>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            //! 閉じたことをパネルへ通知
            this.shadingPanel.ShadingFormClosed = true;

            // The panel is flagged as closed before the base handler runs. In normal state the
            // current bounds are saved. Otherwise RestoreBounds is saved together with
            // restoreMaximized, so Initialize reopens the form with its normal-state size and
            // maximises it only if it was last maximised.
            base.OnFormClosed(e);

            //! 環境設定保存
            if (this.WindowState == FormWindowState.Normal)
            {
                String key1 = "ShadingForm.Maximized";
                Application.Parameters.set_Boolean(key1, false);
                var tmp = Bounds;
                key1 = "ShadingForm.Bounds.X";
                Application.Parameters.SetDots(key1, tmp.X);
                tmp = Bounds;
                key1 = "ShadingForm.Bounds.Y";
                Application.Parameters.SetDots(key1, tmp.Y);
                tmp = Bounds;
                key1 = "ShadingForm.Bounds.Width";
                Application.Parameters.SetDots(key1, tmp.Width);
                tmp = Bounds;
                key1 = "ShadingForm.Bounds.Height";
                Application.Parameters.SetDots(key1, tmp.Height);
            }
            else
            {
                String key2 = "ShadingForm.Maximized";
                Application.Parameters.set_Boolean(key2, this.restoreMaximized);
                var tmp2 = this.RestoreBounds;
                key2 = "ShadingForm.Bounds.X";
                Application.Parameters.SetDots(key2, tmp2.X);
                tmp2 = this.RestoreBounds;
                key2 = "ShadingForm.Bounds.Y";
                Application.Parameters.SetDots(key2, tmp2.Y);
                tmp2 = this.RestoreBounds;
                key2 = "ShadingForm.Bounds.Width";
                Application.Parameters.SetDots(key2, tmp2.Width);
                tmp2 = this.RestoreBounds;
                key2 = "ShadingForm.Bounds.Height";
                Application.Parameters.SetDots(key2, tmp2.Height);
            }

            //フロア高さ設定履歴
            double[] heights = this.comboBoxFloorHeight.GetHeightHistory();
            var size = heights.Length;
            String key = "ShadingForm.HeightHistory.Size";
            // The history count is written first, then entries 0 to count−1, the order Initialize
            // reads them back in. An empty history writes only the count 0.
            Application.Parameters.set_Int32(key, size);
            int i = 0;

            int length = heights.Length;

            if (0 < length)
            {
                do
                {
                    double value = heights[i];
                    string heightKey = "ShadingForm.HeightHistory." + i;
                    Application.Parameters.set_Double(heightKey, value);

                    i++;
                }
                while (i < length);
            }

            //! シーンムービー設定
            key = "ShadingForm.MovieSpeed";
            Application.Parameters.set_Int32(key, this.moviePanel.Speed);
            key = "ShadingForm.RepeatPlay";
            Application.Parameters.set_Boolean(key, this.moviePanel.RepeatPlay);
            key = "ShadingForm.NextTabPlay";
            Application.Parameters.set_Boolean(key, this.moviePanel.NextTabPlay);

            //! 移動速度
            key = "ShadingForm.BarValue";
            // The raw bar value (−9 to +9) is stored, not the derived speed multiplier.
            Application.Parameters.set_Double(key, this.imageTrackBar1.BarValue);

            //! ピン止め状態設定
            key = "ShadingForm.IsPin";
            Application.Parameters.set_Boolean(key, this.buttonPin_s.Checked);

            //! チェックボタン状態の設定
            key = "ShadingForm.ShowMoviePanel";
            Application.Parameters.set_Boolean(key, this.ShowMoviePanel);
            key = "ShadingForm.ShowScenePanel";
            Application.Parameters.set_Boolean(key, this.ShowScenePanel);
            key = "ShadingForm.ShowPartsPanel";
            Application.Parameters.set_Boolean(key, this.ShowPartsPanel);
            key = "ShadingForm.IsDocking";
            // Panel sizes are saved for the layout in use: splitter widths when docked, the
            // separate form's size and position otherwise.
            Application.Parameters.set_Boolean(key, this.buttonDocking_s.Checked);

            //! パネルの分割状態を保存する
            this.SavePanelSize(this.buttonDocking_s.Checked);

            //! シーンパネル情報の保存
            this.scenePanel.UpdateParameters();

            //! マークアップパネル情報の保存
            this.markupPanel.UpdateParameters();

            //! 部品一覧パネル情報の保存
            this.partsPanel.UpdateParameters();

            GC.KeepAlive(this);
        }

        /// <summary>マウスのWheel変更イベント</summary>
        /// <param name="e">パラメータ</param>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            // After base handling, focus moves to the shading panel so later wheel input goes to
            // the CG view.
            this.shadingPanel.Focus(); //対象パネルにフォーカス送り

            GC.KeepAlive(this);
        }

        /// <summary>コマンドキー処理</summary>
        /// <param name="msg">処理コマンド</param>
        /// <param name="keyData">キーデータ</param>
        /// <returns>処理結果</returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Enter pressed anywhere in the form sends focus to the shading panel and is consumed.
            // Inside the markup or parts panel it is left to their own controls, and every other
            // key goes through normal processing.
            if (keyData == Keys.Return && this.ContainsFocus && !this.markupPanel.ContainsFocus && !this.partsPanel.ContainsFocus)
            {
                this.ShadingPanel.Focus();

                GC.KeepAlive(this);

                return true;
            }
            else
            {
                return base.ProcessCmdKey(ref msg, keyData);
            }
        }

        /// <summary>ヘルプイベント</summary>
        /// <param name="e">イベントパラメータ</param>
        protected override void OnHelpRequested(HelpEventArgs e)
        {
            Application.MainForm.ShowHelp();
            e.Handled = true;

            GC.KeepAlive(this);
        }

        /// <summary>ウィンドウメッセージ処理</summary>
        /// <param name="m">メッセージ</param>
        protected override void WndProc(ref Message m)
        {
            // 0x112 is WM_SYSCOMMAND and 0xF100 is SC_KEYMENU. Dropping this message keeps Alt and
            // Alt+key from opening the window menu. The comparison is exact, so only a WParam
            // equal to SC_KEYMENU is dropped.
            if (m.Msg == 0x112/*WM_SYSCOMMAND*/)
            {
                //! キーボードによるシステムメニュー呼出しは処理しない
                if (m.WParam.ToInt64() == 0xF100/*SC_KEYMENU*/)
                {
                    GC.KeepAlive(this);
                    return;
                }
            }
            else if (m.Msg == 0x4a/*WM_COPYDATA*/)
            {
                //! メインフォームへ転送する
                var lParam = m.LParam;
                // WM_COPYDATA (0x4A) is forwarded to the main form's window with the same wParam
                // and lParam, and this form still processes it afterwards. SendMessageW returns
                // only after the main form has handled the message, while the data behind lParam
                // is still valid.
                var wParam = m.WParam;
                var mainForm = Application.MainForm;
                IntPtr handle = mainForm.Handle;

                NativeMethods.SendMessageW(handle, (uint)m.Msg, wParam, lParam);
            }
            base.WndProc(ref m);
        }

        #endregion override

        #region イベント(予約)

        /// <summary>破棄</summary> 
        /// <param name="disposing">マネージリソースを破棄するか</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // When disposing, managed resources are released first, and base disposal runs in
            // finally even if that release throws. Finaliser calls skip ReleaseResources.
            if (disposing)
            {
                try
                {
                    this.ReleaseResources();
                }
                finally
                {      
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>リソースの解放</summary>
        private void ReleaseResources()
        {
            // Disposes the height timer and the designer's component container, each only if
            // non-null.
            var timer = this.timerAction;
            if (timer != null)
            {
                timer.Dispose();
            }

            var components = this.components;
            if (components != null)
            {
                components.Dispose();
            }

            GC.KeepAlive(this);
        }

        #endregion イベント(予約)

        #region イベント(public)

        /// <summary>印刷開始</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">印刷イベントパラメータ</param>
        public void BeginPrintForScenePrint(object sender, PrintEventArgs e)
        {
            // The job starts at the first scene and records the starting resolution: the stored
            // step (default 6) × 50, so 6 gives 300 dpi. PrintPage may lower the stored step, and
            // EndPrintForScenePrint compares against this value.
            this.printCurrentIndex = 0;

            //! 印刷開始時の解像度を保存
            String key = "ShadingScenePrintDialog.ResolutionRatio";
            this.printInitResolution = (int)Application.Parameters.GetUInt32(key, 6u) * 50;

            //! 印刷状態保存
            this.printStopped = false;
        }

        /// <summary>印刷ページ設定</summary>
        /// <param name="sender">送信者</param>
        /// <param name="ev">印刷ページイベントパラメータ</param>
        public void PrintPageForScenePrint(object sender, PrintPageEventArgs ev)
        {
            // A cancelled page stops the job and sets printStopped, which suppresses the
            // end-of-job resolution notice.
            this.PrintPage("ShadingScenePrintDialog.ResolutionRatio", ev);
            if (ev.Cancel)
            {
                this.printStopped = true;
                ev.HasMorePages = false;
            }
            else
            {
                this.printCurrentIndex = this.printCurrentIndex + 1;

                // Otherwise the index advances, and another page is requested while it is below
                // PrintScenes.Count; a null PrintScenes means no further pages.
                bool hasNextPage = this.PrintScenes != null && this.printCurrentIndex < this.PrintScenes.Count;
                ev.HasMorePages = hasNextPage;
            }

            GC.KeepAlive(this);
        }

        /// <summary>全てのページの印刷が終了した際の処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">印刷イベントパラメータ</param>
        public void EndPrintForScenePrint(object sender, PrintEventArgs e)
        {
            // Runs only for a job that was not stopped. If PrintPage lowered the stored step
            // during the job, a single message reports the starting and final dpi, for example 300
            // and 200.
            if (this.printStopped == false)
            {
                //! 解像度を下げて印刷した場合は通知する
                String key = "ShadingScenePrintDialog.ResolutionRatio";
                var endResolution = (int)Application.Parameters.GetUInt32(key, 6u) * 50;
                var initResolution = this.printInitResolution;

                if (initResolution != endResolution)
                {
                    Application.MessageBox.ShowInformation(
                        string.Format("現在の用紙サイズでは、{0}dpiのシーンを印刷できません。\n{1}dpiに下げて印刷します。", initResolution, endResolution),
                        "シーンの印刷");
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>分離パネルフォームの終了処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">フォーム終了パラメータ</param>
        public void SeparatePanelForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Markup scroll limits are removed and sizes saved before anything is hidden.
            if (this.markupPanel.Visible)
            {
                //! Scrollの最小値を解除
                var size = new Size(0, 0);
                this.separatePanelForm.AutoScrollMinSize = size;
            }

            //! 環境設定保存
            this.SavePanelSize(false);

            // A user close does not destroy the form. Markup is flushed, all three panels are
            // deselected, the docking button is disabled and the close is cancelled, leaving the
            // form hidden for reuse. Other close reasons are not cancelled.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                this.EndMarkupMode(true);

                this.ShowMoviePanel = false;
                this.ShowScenePanel = false;
                this.ShowPartsPanel = false;
                this.buttonDocking_s.Enabled = false;
                e.Cancel = true;
            }            

            // Whatever the close reason, the form ends hidden.
            this.separatePanelForm.Visible = false;

            GC.KeepAlive(this);
        }

        #endregion イベント(public)

        #region イベント(private)

        /// <summary>アクションタイプの変更処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void ShadingPanel_ActionTypeChanged(object sender, EventArgs e)
        {
            // The handler detaches itself on its first call by clearing the panel's single
            // ActionTypeChanged slot. buttonSweep_CheckChanged attaches it again each time sweep
            // is turned on.
            this.shadingPanel.ActionTypeChanged = null;
            if (this.controllerDlg != null)
            {
                // The dialog's sweep button is unchecked once the panel's action changes.
                this.controllerDlg.SweepChecked = false;
            }

            GC.KeepAlive(this);
        }

        /// <summary>ビュー仰角の変更時処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void ShadingPanel_ViewElevationChanged(object sender, EventArgs e)
        {
            if (this.controllerDlg != null)
            {
                this.controllerDlg.OnViewElevationChanged(this, null);
            }
        }

        /// <summary>ビュー高さの変更時処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void ShadingPanel_ViewPositionZChanged(object sender, EventArgs e)
        {
            //高さ移動中はフロア高さを変えない
            if (this.controllerDlg == null)
            {
                // Without a controller dialog, the floor-lock baseline follows the camera height,
                // except while the timer animates a height change or while eventPositionZ is
                // already set. Holding the flag also keeps comboBoxFloorHeight_SelectedChanged
                // from reacting to this update.
                if (this.actionType != ShadingControllerDialog.ActionTypes.HeightEditUp
                    && this.actionType != ShadingControllerDialog.ActionTypes.HeightEditDown
                    && !this.eventPositionZ)
                {
                    this.eventPositionZ = true;
                    var view = this.ShadingPanel.View;
                    this.comboBoxFloorHeight.BaseHeightFloorLock = ValleLia.Math.Calc.Round(view.Position.Z, 0);
                    this.eventPositionZ = false;
                }
            }
            else
            {
                // With a dialog open, the dialog handles the height read-out instead of the form's
                // combo.
                this.controllerDlg.OnViewPositionZChanged(this, null);
            }
        }

        /// <summary>ビュー方向角度の変更処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void ShadingPanel_ViewDirectionAngleChanged(object sender, EventArgs e)
        {
            if (this.controllerDlg != null)
            {
                this.controllerDlg.OnViewDirectionAngleChanged(this, null);
            }
        }

        /// <summary>CG描画エリアのマウスクリック処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void ShadingPanel_PanelMouseClick(object sender, EventArgs e)
        {
            //! 移動停止
            this.TimerStop();
            //! コントローラへ通知
            if (this.controllerDlg != null)
            {
                // A click in the CG area stops any running height animation before the controller
                // dialog is notified.
                this.controllerDlg.OnPanelMouseClick(this, null);
            }
        }

        /// <summary>シェーディングパネルのコンテキストメニュー表示前処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void ShadingPanel_PanelContextMenuShow(object sender, EventArgs e)
        {
            if (this.partsPanel != null)
            {
                // The parts panel gets the chance to prepare before the CG context menu shows.
                this.partsPanel.OnPanelContextMenuShow(sender, e);
            }

            GC.KeepAlive(this);
        }

        /// <summary>印刷処理</summary>
        /// <param name="key">解像度設定のキー</param>
        /// <param name="ev">印刷ページイベントパラメータ</param>
        private void PrintPage(string key, PrintPageEventArgs ev)
        {                    
            // Shared by single-CG printing and scene printing. key selects the stored resolution
            // step and the wording of the failure and downgrade messages. Any unexpected exception
            // shows an error, disposes any bitmap and cancels the page.
            Bitmap bitmap = null;

            try
            {
                //! 印刷するシーンの検索
                Scene scene = null;
                int viewpointIndex = 0;

                // With a scene list, the page's scene is taken at printCurrentIndex, switched to
                // its current viewpoint and redrawn before capture. Without one, the scene owning
                // the panel's markup items is looked up; that may be null, in which case only the
                // image is printed, without scene text.
                if (this.PrintScenes != null)
                {
                    //! 印刷リストから印刷するシーンを取得し、ビューポイントを切り替える
                    scene = this.PrintScenes[this.printCurrentIndex];
                    // The viewpoint number also labels the scene name, printed 1-based.
                    viewpointIndex = scene.Viewpoints.CurrentIndex;
                    if (scene != null)
                    {
                        this.ChangeSceneViewpoint(scene, viewpointIndex);
                        this.RefreshAndRedraw(false);
                    }
                }
                else
                {
                    //! 現在表示しているシーンを印刷対象にする
                    scene = this.GetCurrentScene(ref viewpointIndex);
                }

                var pageBounds = ev.PageBounds;
                float height = pageBounds.Height;
                SizeF layout = new SizeF(pageBounds.Width, height); // シーンなどを描くスペース

                // The page Graphics origin is the printable area, so the hard margin is subtracted
                // from the paper margin; for example, 10 mm ≈ 39.37 with a hard margin of 25 gives
                // a left of 14.37. The layout shrinks by 20 mm across (≈ 78.74) and 30 mm down (≈
                // 118.11).
                float left = this.Get100inchFromMM(PageLeftMarginByMM) - ev.PageSettings.HardMarginX; // 描き始める左座標

                float top = this.Get100inchFromMM(PageTopMarginByMM) - ev.PageSettings.HardMarginY; // 描き始める上座標

                layout.Width = layout.Width - this.Get100inchFromMM(PageLeftMarginByMM + PageRightMarginByMM);

                layout.Height = layout.Height - this.Get100inchFromMM(PageTopMarginByMM + PageBottomMarginByMM);

                // 印刷：黒のブラシ
                SolidBrush brush = new SolidBrush(Color.Black);

                //! 文字列の書式
                StringFormat stringFormat = new StringFormat();
                // 文字切れが発生したとき ... で表示する
                stringFormat.Trimming = StringTrimming.EllipsisCharacter;

                //! フォント情報
                FontFamily fontFamily = Control.DefaultFont.FontFamily;

                //! デバッグ時は指定フォントを使う
                if (Application.get_Debug("PDF_PrintDefaultFont")) 
                {
                    String keyDebug = "ShadingMarkup.FontName";
                    var drawingFontName = Application.Parameters.GetString(keyDebug, Control.DefaultFont.Name);
                    fontFamily = new FontFamily(drawingFontName);
                }

                //! タブ名フォント
                Font font = new Font(fontFamily, TabNameFontHeightByPoint);
                // Each text row advances top by its real line height in hundredths of an inch: 10
                // pt gives 13.89 × the font's cell-to-em ratio. The tab-name row is reserved even
                // without a scene.
                float widthTabName = this.Get100inchFromFontPoint(GetRealFontHeight(font));
                if (scene != null)
                {
                    //! タブ名
                    var rectTabName = new RectangleF(left, top, layout.Width, widthTabName); // タブ名を描くスペース
                    // Text that does not fit its rectangle ends in an ellipsis, per the shared
                    // StringFormat.
                    ev.Graphics.DrawString(scene.TabName, font, brush, rectTabName, stringFormat);
                }

                top += widthTabName;
                layout.Height -= widthTabName;
                font.Dispose();

                //! シーン名フォント
                Font font2 = new Font(fontFamily, ShadingForm.SceneNameFontHeightByPoint);
                float widthSceneName = this.Get100inchFromFontPoint(GetRealFontHeight(font2));

                // The scene name prints as "name(n)" with a 1-based viewpoint number, so index 0
                // gives "(1)". Its height is not added to top; the date line shares its row.
                if (scene != null && !string.IsNullOrEmpty(scene.Name))
                {
                    //! シーン名
                    var name = string.Format("{0}({1})", scene.Name, (viewpointIndex + 1));
                    var rectSceneName = new RectangleF(left, top, layout.Width, widthSceneName); // シーン名を描くスペース
                    ev.Graphics.DrawString(name, font2, brush, rectSceneName, stringFormat);
                }

                font2.Dispose();

                //! 日時フォント
                Font font3 = new Font(fontFamily, DateFontHeightByPoint);
                float widthDate = this.Get100inchFromFontPoint(this.GetRealFontHeight(font3));

                //! シーン名が日付より高い場合はその差だけ下げる
                float marginSceneNameAndDateHeight = widthSceneName - widthDate;
                // Name and date share one band. When the 16 pt name is taller than the 10 pt date,
                // top first moves down by the difference so the date row lines up with the bottom
                // of the name, and the date height is added after.
                if (marginSceneNameAndDateHeight > 0)
                {
                    layout.Height -= marginSceneNameAndDateHeight;
                    top += marginSceneNameAndDateHeight;
                }

                if (scene != null)
                {
                    //! 日付書式の先頭部分（時刻は付けない）
                    String[] format = Scene.GetDisplayDateFormat().Split(' ');

                    // Only the part of the display date format before the first space is used,
                    // which drops the time; the date is drawn right-aligned.
                    var strDateFormatFirstTwo = scene.Date.ToString(format[0]);

                    //! 日付
                    var formatFar = (StringFormat)stringFormat.Clone();
                    formatFar.Alignment = StringAlignment.Far; // 右詰
                    var rectDate = new RectangleF(left, top, layout.Width, widthDate); // 日付を描くスペース
                    ev.Graphics.DrawString(strDateFormatFirstTwo, font3, brush, rectDate, formatFar);
                }

                // The date row is reserved even when there is no scene.
                layout.Height -= widthDate;
                top += widthDate;
                font3.Dispose();

                //! コメントフォント 
                Font font4 = new Font(fontFamily, ShadingForm.CommentFontHeightByPoint);
                // The comment line height sets both the gap under the image (half a line) and the
                // comment area (three or five lines). The image height is what remains: for
                // example, 500 − (41.67 + 6.94) ≈ 451.4.
                float widthComment = this.Get100inchFromFontPoint(GetRealFontHeight(font4));
                float widthPictBottomMargin = widthComment * ShadingForm.PictBottomMarginByFontSizeRatio;
                float widthCommentArea = this.GetSceneCommentHeight(scene, widthComment);

                // 下から計算して画像の高さを求める
                float widthPreview = layout.Height - (widthCommentArea + widthPictBottomMargin);

                if (scene != null && !string.IsNullOrEmpty(scene.Comment))
                {
                    //! シーンコメント
                    var rectComment = new RectangleF(left, widthPreview + top + widthPictBottomMargin, layout.Width, widthCommentArea); // シーンコメントを描くスペース
                    var drawText = scene.Comment;
                    // The comment box starts right below the image plus gap, and overflow is
                    // trimmed with an ellipsis.
                    ev.Graphics.DrawString(drawText, font4, brush, rectComment, stringFormat);
                }

                font4.Dispose();

                //! 終了処理
                brush.Dispose();

                //! 環境設定から解像度の段階を読み込む(1段階 50dpi)
                int step = (int)Application.Parameters.GetUInt32(key, 6u);
                var lastSuccessReso = (uint)(step * 50);
                var reso = lastSuccessReso;
                layout.Height = (float)(layout.Height - (widthComment * 3.0 + widthPictBottomMargin));

                //! プレビューを印刷
                double count = reso;
                // Pixel size is hundredths of an inch / 100 × dpi; for example, 1090 wide at 300
                // dpi gives 3270 pixels.
                int width2 = (int)(layout.Width / 100.0 * count);
                int height3 = (int)(layout.Height / 100.0 * count);
                string exceptionMessage = "";
                try
                {
                    var size = new Size(width2, height3);
                    //! 対象画面のサムネイルを作成
                    bitmap = this.ShadingPanel.GetThumbnail(size);

                    if (bitmap != null)
                    {
                        var rectTarget = new RectangleF(left, top, layout.Width, widthPreview);
                        //! クリップ設定
                        ev.Graphics.SetClip(rectTarget);
                        // The image is drawn at the layout size, and the clip limits it to
                        // widthPreview in height, so it cannot reach the comment area.
                        ev.Graphics.DrawImage(bitmap, left, top, layout.Width, layout.Height);
                    }
                }
                catch (Exception ex)
                {
                    exceptionMessage = ex.Message;
                    bitmap = null; // 印刷できたかの判定に使うため null にする
                }

                //! 解像度を下げて印刷する
                while (bitmap == null && 0 < step)
                {
                    // After a failure the step drops by one (50 dpi) and capture is retried, down
                    // to and including step 0. The last exception message is kept for the error
                    // text.
                    step--;
                    reso = (uint)(step * 50);
                    count = reso;
                    width2 = (int)(layout.Width / 100.0 * count);
                    height3 = (int)(layout.Height / 100.0 * count);
                    try
                    {
                        var size2 = new Size(width2, height3);
                        //! 対象画面のサムネイルを作成
                        bitmap = this.ShadingPanel.GetThumbnail(size2);
                        if (bitmap != null)
                        {
                            var rect2 = new RectangleF(left, top, layout.Width, widthPreview);
                            //! クリップ設定
                            ev.Graphics.SetClip(rect2);
                            ev.Graphics.DrawImage(bitmap, left, top, layout.Width, layout.Height);
                        }
                    }
                    catch (Exception ex)
                    {
                        exceptionMessage = ex.Message;
                        bitmap = null; // 印刷できたかの判定に使うため null にする
                    }
                }

                // Every attempt failed. The message wording depends on key, includes the last
                // exception text in parentheses when there is one, and the page is cancelled.
                if (bitmap == null)
                {
                    //! 印刷失敗通知
                    String resource = null;
                    if (key == "ShadingPrintDialog.ResolutionRatio")
                    {
                        resource = "CGの印刷に失敗しました。";
                    }
                    else
                    {
                        resource = "シーンの印刷に失敗しました。";
                    }
                    string message = null;
                    if (string.IsNullOrEmpty(exceptionMessage))
                    {
                        message = resource;
                    }
                    else
                    {
                        var str4 = ")";
                        message = resource + "(" + exceptionMessage + str4;
                    }
                    // Cancelling here makes PrintPageForScenePrint stop the remaining pages.
                    Application.MessageBox.ShowError(message);
                    ev.Cancel = true;
                }
                else
                {
                    Application.Message.Debug("ShadingForm.PrintPage", String.Format("{0}×{1} {2}", width2, height3, true));

                    //! 解像度が異なる場合は、新しい解像度を通知
                    if (lastSuccessReso != reso)
                    {
                        // When a lower dpi was used, the new step is stored under key so later
                        // pages start there. Only single-CG printing shows a notice at once; scene
                        // printing reports once in EndPrintForScenePrint.
                        if (key == "ShadingPrintDialog.ResolutionRatio")
                        {
                            Application.MessageBox.ShowInformation(
                                string.Format("現在の用紙サイズでは、{0}dpiのCGが印刷できません。\n{1}dpiに下げて印刷します。", (int)lastSuccessReso, (int)reso),
                                "CGの印刷");
                        }

                        //! 印刷できた解像度の段階を記憶しなおす
                        Application.Parameters.set_UInt32(key, (uint)step);
                    }

                    // The bitmap is disposed as soon as it has been drawn onto the page.
                    bitmap.Dispose();
                    bitmap = null;
                }
            }
            catch (Exception ex)
            {
                if (bitmap != null)
                {
                    bitmap.Dispose();
                }

                var str6 = ")";
                var str5 = "(";
                // Whichever print path failed, this message uses the CG wording.
                Application.MessageBox.ShowError("CGの印刷に失敗しました。" + str5 + ex.Message + str6);

                ev.Cancel = true;
            }

            GC.KeepAlive(this);
        }

        /// <summary>CG印刷のページ設定</summary>
        /// <param name="sender">送信者</param>
        /// <param name="ev">印刷ページイベントパラメータ</param>
        private void PrintPageForShadingPrint(object sender, PrintPageEventArgs ev)
        {
            // A single-CG print is always exactly one page.
            this.PrintPage("ShadingPrintDialog.ResolutionRatio", ev);
            ev.HasMorePages = false;

            GC.KeepAlive(this);
        }

        /// <summary>プロパティフォームを閉じた時の処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void PropertyForm_Closed(object sender, EventArgs e)
        {
            //! 要素の非選択化
            String command = "Cmd.Property.Shading|0|0";
            // "|0|0" releases the element shown in the property form. The field is cleared so
            // ShowPropertyForm creates a new form next time.
            Application.MainForm.OnCommand(command);

            this.propertyForm = null;
        }

        /// <summary>オプションボタン押下処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void buttonOption_Click(object sender, EventArgs e)
        {
            Application.ShowOptionSettingsDialog("ＣＧ", null);

            GC.KeepAlive(this);
        }

        /// <summary>レイヤボタン押下処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void buttonLayer_Click(object sender, EventArgs e)
        {
            string command = "Cmd.Drawing.ShadingLayersSetting";
            Application.MainForm.OnCommand(command);

            GC.KeepAlive(this);
        }

        /// <summary>ムービーボタン変更処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void buttonMovie_CheckChanged(object sender, EventArgs e)
        {
            // Drawing is suspended only while docked, and the matching resume at the end checks
            // the same condition. Nothing in between changes the docking state.
            if (buttonDocking_s.Checked)
            {
                Application.Windows.SuspendDrawing(this);
            }

            // Checking movie clears scene and parts first, so at most one panel button stays
            // checked. The docking button's enabled state then follows the movie button alone.
            if (this.buttonMovie_s.Checked)
            {
                this.ShowScenePanel = false;
                this.ShowPartsPanel = false;
            }

            this.ShowMoviePanel = this.buttonMovie_s.Checked;
            this.buttonDocking_s.Enabled = this.buttonMovie_s.Checked;

            //! パネルのサイズを保存する
            this.SavePanelSize(this.buttonDocking_s.Checked);

            // The movie panel is made visible even when it is being turned off; it is then hidden
            // from view by collapsing Panel1 or hiding the separate form.
            this.moviePanel.Visible = true;
            this.scenePanel.Visible = false;
            this.partsPanel.Visible = false;
            this.markupPanel.Visible = false;
            // Docked: the saved movie splitter width (default 270) is applied and Panel1 expanded,
            // or Panel1 is collapsed when movie is off. Undocked: the separate form is sized from
            // the saved per-panel values and shown, or hidden.
            if (this.buttonDocking_s.Checked)
            {
                //! ドッキング時の設定
                if (this.ShowMoviePanel)
                {
                    this.splitContainerPanel.SplitterDistance = Application.Parameters.GetDots("ShadingForm.MoviePanelDistance", 270);
                    this.splitContainerPanel.Panel1Collapsed = false;
                }
                else
                {
                    this.splitContainerPanel.Panel1Collapsed = true;
                }
            }
            else if (this.ShowMoviePanel)
            {
                //! 分離時の設定
                var size = this.splitContainerPanel.Panel1.Size;
                size.Width = Application.Parameters.GetDots("ShadingForm.MoviePanelDistance", 270);
                var size2 = new Size();
                size2.Width = Application.Parameters.GetDots("ShadingSeparatePanelForm.MoviePanelWidth", size.Width, false);
                size2.Height = Application.Parameters.GetDots("ShadingSeparatePanelForm.MoviePanelHeight", size.Height, false);
                this.separatePanelForm.ClientSize = size2;
                if (this.separatePanelForm.Visible == false)
                {
                    this.separatePanelForm.Visible = true;
                }
            }
            else
            {
                this.separatePanelForm.Visible = false;
            }

            if (this.buttonDocking_s.Checked)
            {
                Application.Windows.ResumeDrawing(this, false);
            }
        }

        /// <summary>シーンボタン変更処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void buttonScene_CheckChanged(object sender, EventArgs e)
        {
            // Same flow as the movie handler, using the scene panel and its keys with a splitter
            // default of 350. Scene and markup share these sizes.
            if (buttonDocking_s.Checked)
            {
                Application.Windows.SuspendDrawing(this);
            }

            if (this.buttonScene_s.Checked)
            {
                this.ShowMoviePanel = false;
                this.ShowPartsPanel = false;
            }

            this.ShowScenePanel = this.buttonScene_s.Checked;
            this.buttonDocking_s.Enabled = this.buttonScene_s.Checked;

            //! パネルのサイズを保存する
            this.SavePanelSize(this.buttonDocking_s.Checked);

            this.moviePanel.Visible = false;
            this.scenePanel.Visible = true;
            this.partsPanel.Visible = false;
            this.markupPanel.Visible = false;
            if (this.buttonDocking_s.Checked)
            {
                //! ドッキング時の設定
                if (this.ShowScenePanel)
                {
                    this.splitContainerPanel.SplitterDistance = Application.Parameters.GetDots("ShadingForm.ScenePanelDistance", 350);
                    this.splitContainerPanel.Panel1Collapsed = false;
                }
                else
                {
                    this.splitContainerPanel.Panel1Collapsed = true;
                }
            }
            else if (this.ShowScenePanel)
            {
                //! 分離時の設定
                var size = this.splitContainerPanel.Panel1.Size;
                size.Width = Application.Parameters.GetDots("ShadingForm.ScenePanelDistance", 350);
                var size2 = new Size();
                size2.Width = Application.Parameters.GetDots("ShadingSeparatePanelForm.ScenePanelWidth", size.Width, false);
                size2.Height = Application.Parameters.GetDots("ShadingSeparatePanelForm.ScenePanelHeight", size.Height, false);
                this.separatePanelForm.ClientSize = size2;
                if (this.separatePanelForm.Visible == false)
                {
                    this.separatePanelForm.Visible = true;
                }
            }
            else
            {
                this.separatePanelForm.Visible = false;
            }

            if (this.buttonDocking_s.Checked)
            {
                Application.Windows.ResumeDrawing(this, false);
            }
        }

        /// <summary>部品ボタン変更処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void buttonParts_CheckChanged(object sender, EventArgs e)
        {
            // Same flow as the movie handler, using the parts panel and its keys with a splitter
            // default of 270.
            if (this.buttonDocking_s.Checked)
            {
                Application.Windows.SuspendDrawing(this);
            }

            if (this.buttonParts_s.Checked)
            {
                this.ShowScenePanel = false;
                this.ShowMoviePanel = false;
            }

            this.ShowPartsPanel = this.buttonParts_s.Checked;
            this.buttonDocking_s.Enabled = this.buttonParts_s.Checked;

            //! パネルのサイズを保存する
            this.SavePanelSize(this.buttonDocking_s.Checked);

            this.moviePanel.Visible = false;
            this.scenePanel.Visible = false;
            this.partsPanel.Visible = true;
            this.markupPanel.Visible = false;
            if (this.buttonDocking_s.Checked)
            {
                //! ドッキング時の設定
                if (this.ShowPartsPanel)
                {
                    this.splitContainerPanel.SplitterDistance = Application.Parameters.GetDots("ShadingForm.PartsPanelDistance", 270);
                    this.splitContainerPanel.Panel1Collapsed = false;
                }
                else
                {
                    this.splitContainerPanel.Panel1Collapsed = true;
                }
            }
            else if (this.ShowPartsPanel)
            { 
                //! 分離時の設定
                var size = this.splitContainerPanel.Panel1.Size;
                size.Width = Application.Parameters.GetDots("ShadingForm.PartsPanelDistance", 270);
                var size2 = new Size();
                size2.Width = Application.Parameters.GetDots("ShadingSeparatePanelForm.PartsPanelWidth", size.Width, false);
                size2.Height = Application.Parameters.GetDots("ShadingSeparatePanelForm.PartsPanelHeight", size.Height, false);
                this.separatePanelForm.ClientSize = size2;
                if (this.separatePanelForm.Visible == false)
                {
                    this.separatePanelForm.Visible = true;
                }
            }
            else
            {
                this.separatePanelForm.Visible = false;
            }

            if (this.buttonDocking_s.Checked)
            {
                Application.Windows.ResumeDrawing(this, false);
            }
        }

        /// <summary>ドッキングボタン変更処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void buttonSeparate_CheckChanged(object sender, EventArgs e)
        {
            //! マークアップ用のスクロール範囲を解除
            if (this.markupPanel.Visible && this.separatePanelForm != null)
            {
                //! Scrollの最小値を解除
                var size = new Size(0, 0);
                // The separate form's markup scroll minimum is cleared before the panels move. The
                // new container gets the markup panel's minimum size further down.
                this.separatePanelForm.AutoScrollMinSize = size;
            }

            //! 切り替え前の状態のパネルサイズを保存する
            this.SavePanelSize(this.buttonDocking_s.Checked == false ? true : false);
            // Checked already holds the new state, so SavePanelSize(!Checked) saves the layout
            // being left: docking saves the separate form's size, and undocking saves the splitter
            // width.
            if (this.buttonDocking_s.Checked)
            {
                //! フォームへ戻す
                this.splitContainerPanel.Panel1.Controls.Add(this.moviePanel);
                this.splitContainerPanel.Panel1.Controls.Add(this.scenePanel);
                this.splitContainerPanel.Panel1.Controls.Add(this.partsPanel);
                this.splitContainerPanel.Panel1.Controls.Add(this.markupPanel);

                //! 保存しておいたパネルの幅を反映させる
                if (this.ShowMoviePanel)
                {
                    this.splitContainerPanel.SplitterDistance = Application.Parameters.GetDots("ShadingForm.MoviePanelDistance", 270);
                }
                else if (this.ShowScenePanel)
                {
                    this.splitContainerPanel.SplitterDistance = Application.Parameters.GetDots("ShadingForm.ScenePanelDistance", 350);
                }
                else if(this.ShowPartsPanel)
                {
                    this.splitContainerPanel.SplitterDistance = Application.Parameters.GetDots("ShadingForm.PartsPanelDistance", 270);
                }

                // After the panels return, the separate form is hidden and Panel1 is expanded,
                // even if no panel is selected.
                this.separatePanelForm.Visible = false;
                this.splitContainerPanel.Panel1Collapsed = false;

                //! スクロール可能エリアをパネルに反映
                if (this.markupPanel.Visible)
                {
                    var size = this.markupPanel.MinimumSize;
                    this.splitContainerPanel.Panel1.AutoScrollMinSize = size;
                }
                else
                {
                    var size = new Size(0, 0);
                    this.splitContainerPanel.Panel1.AutoScrollMinSize = size;
                }
            }
            else
            {
                //! 分離フォームの生成
                var form = this.separatePanelForm;
                // A missing or disposed separate form is recreated. Otherwise the existing form is
                // reused and moved to the saved location.
                if (form == null || form.IsDisposed)
                {
                    //! 生成
                    this.InitializeSeparatePanelForm();
                }

                //! 分離フォームへ移す
                this.separatePanelForm.Controls.Add(this.moviePanel);
                this.separatePanelForm.Controls.Add(this.scenePanel);
                this.separatePanelForm.Controls.Add(this.partsPanel);
                this.separatePanelForm.Controls.Add(this.markupPanel);

                //! 位置設定
                System.Drawing.Point position = new System.Drawing.Point();
                position.X = Application.Parameters.GetDots("ShadingSeparatePanelForm.Location.X", this.Location.X, false);
                position.Y = Application.Parameters.GetDots("ShadingSeparatePanelForm.Location.Y", this.Location.Y, false);
                this.separatePanelForm.Location = position;

                //! 分離時の設定
                if (this.ShowMoviePanel)
                {
                    var size = this.splitContainerPanel.Panel1.Size;
                    size.Width = Application.Parameters.GetDots("ShadingForm.MoviePanelDistance", 270);
                    var size2 = new Size();
                    size2.Width = Application.Parameters.GetDots("ShadingSeparatePanelForm.MoviePanelWidth", size.Width, false);
                    size2.Height = Application.Parameters.GetDots("ShadingSeparatePanelForm.MoviePanelHeight", size.Height, false);
                    this.separatePanelForm.ClientSize = size2;
                }
                else if (this.ShowScenePanel)
                {
                    var size = this.splitContainerPanel.Panel1.Size;
                    size.Width = Application.Parameters.GetDots("ShadingForm.ScenePanelDistance", 350);
                    var size2 = new Size();
                    size2.Width = Application.Parameters.GetDots("ShadingSeparatePanelForm.ScenePanelWidth", size.Width, false);
                    size2.Height = Application.Parameters.GetDots("ShadingSeparatePanelForm.ScenePanelHeight", size.Height, false);
                    this.separatePanelForm.ClientSize = size2;
                }
                else if(ShowPartsPanel)
                {
                    var size = this.splitContainerPanel.Panel1.Size;
                    size.Width = Application.Parameters.GetDots("ShadingForm.PartsPanelDistance", 270);
                    var size2 = new Size();
                    size2.Width = Application.Parameters.GetDots("ShadingSeparatePanelForm.PartsPanelWidth", size.Width, false);
                    size2.Height = Application.Parameters.GetDots("ShadingSeparatePanelForm.PartsPanelHeight", size.Height, false);
                    this.separatePanelForm.ClientSize = size2;
                }

                // The separate form is shown and Panel1 collapsed in every undocked case, even
                // when no side panel is selected.
                this.separatePanelForm.Visible = true;
                this.splitContainerPanel.Panel1Collapsed = true;

                //! スクロール可能エリアをパネルに反映
                if (this.markupPanel.Visible)
                {
                    var size = this.markupPanel.MinimumSize;
                    this.separatePanelForm.AutoScrollMinSize = size;
                }
                else
                {
                    var size = new Size(0, 0);
                    this.separatePanelForm.AutoScrollMinSize = size;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>スイープボタン変更処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void buttonSweep_CheckChanged(object sender, EventArgs e)
        {
            // Does nothing without a controller dialog. The panel's timer is stopped and its
            // one-shot handler cleared first, so an old subscription never survives a toggle.
            if (this.controllerDlg != null)
            {
                //! 移動停止
                this.shadingPanel.TimerStop();
                //! アクションタイプ変更ハンドルを一度消去する
                this.shadingPanel.ActionTypeChanged = null;

                if (this.controllerDlg.SweepChecked)
                {
                    this.shadingPanel.IsSweepBtnClick = true;

                    //! パネルのアクション変更検知対応
                    this.shadingPanel.ActionTypeChanged = new EventHandler(ShadingPanel_ActionTypeChanged);

                    //! スイープ用カーソル
                    string cursorName = "ShadingSweep";
                    this.shadingPanel.Cursor = Application.Cursors[cursorName];
                }
                else
                {
                    this.shadingPanel.UpdateMouseCursor();
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>計測ボタン変更処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void buttonMeasure_CheckChanged(object sender, EventArgs e)
        {
            //! フォーム側の計測ボタンの変更
            if (sender == this.buttonMeasure)
            {
                //! コントローラダイアログの計測ボタンの状態の変更
                if (this.controllerDlg != null)
                {
                    // sender identifies which button changed. The form's own button syncs the
                    // dialog and runs the measure start or reset here. Any other sender with an
                    // open dialog copies the dialog's state into MeasureMode, whose setter does
                    // the same work. The CG is redrawn in every case.
                    this.controllerDlg.MeasureChecked = this.MeasureMode;
                }

                this.ShadingPanel.UpdateMouseCursor();
                if (this.MeasureMode == false && this.ShadingDocument != null)
                {
                    this.ShadingDocument.ProcessResetOfMeasure();
                }

                // 計測モードのとき、計測を開始する
                if (this.MeasureMode)
                {
                    this.ShadingPanel.StartMeasureMode();
                }
            }
            else if (this.controllerDlg != null) //! ダイアログ側の計測ボタンの変更
            {
                this.MeasureMode = this.controllerDlg.MeasureChecked;
            }

            //! 再描画
            this.ShadingPanel.InvalidateAndRedraw(true);

            GC.KeepAlive(this);
        }

        /// <summary>キャプチャボタン押下処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void buttonScreen_Click(object sender, EventArgs e)
        {
            //! 描画中は不可
            if (this.ShadingPanel.IsRendering)
            {
                // Capture is refused while the panel is rendering.
                Application.MessageBox.ShowWarning("描画中はキャプチャできません。\n描画が終了してから再度ボタンをクリックしてください。", "キャプチャ");
                GC.KeepAlive(this);
                return;
            }

            //! キャプチャダイアログ表示
            var screenDialog = new PrintScreenDialog();
            // The dialog is initialised with the panel's DPI, and the capture runs with the chosen
            // mode and ratio only after OK.
            screenDialog.Initialize(this.ShadingPanel.Dpi);
            if (Application.ModalDialog.Show(screenDialog, this) == DialogResult.OK)
            {
                //! 描画領域のキャプチャをとる
                this.ShadingPanel.PrintScreen(screenDialog.Mode, screenDialog.Ratio);
            }

            GC.KeepAlive(this);
        }

        /// <summary>印刷ボタン押下処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void buttonPrint_Click(object sender, EventArgs e)
        {
            // Mouse capture on the print button is released before the modal print dialog opens.
            // The controller dialog's print button raises this handler too.
            if (this.buttonPrint.Capture)
            {
                this.buttonPrint.Capture = false;
            }

            //! 描画中は不可
            if (this.ShadingPanel.IsRendering)
            {
                Application.MessageBox.ShowWarning("描画中は印刷できません。\n描画が終了してから再度ボタンをクリックしてください。", "印刷");
                GC.KeepAlive(this);
                return;
            }

            //! 印刷設定取得
            var printDocumnet = new PrintDocument();
            printDocumnet.DocumentName = "CGの印刷";
            // StandardPrintController prints without the status dialog that the default controller
            // shows.
            printDocumnet.PrintController = new StandardPrintController();

            //! 保存した印刷設定を取得
            if (!this.AcquireCGPrintCommandParameters(printDocumnet))
            {
                //! 取得できなかった場合は初期化する
                printDocumnet = new PrintDocument();
                printDocumnet.DocumentName = "CGの印刷";
                printDocumnet.PrintController = new StandardPrintController();
            }

            //! ダイアログ表示
            try
            {
                var dialog = new ShadingPrintDialog(printDocumnet);
                dialog.ShadingForm = this;
                if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
                {
                    Cursor cursor = this.Cursor;
                    String itemKey = "WaitCursor";
                    this.Cursor = Application.Cursors[itemKey];

                    //! プリンタの設定をページ設定へ反映する
                    printDocumnet.DefaultPageSettings = printDocumnet.PrinterSettings.DefaultPageSettings;
                    // The printer's page settings chosen in the dialog become the document's
                    // defaults, and margins are then reset from the hard margins.
                    this.ResetPrinterPageMargins(printDocumnet);

                    //! 現在のCGを印刷する
                    this.PrintScenes = null;

                    // A null PrintScenes makes PrintPage print the current view. Settings are
                    // saved before printing, even if the printer then turns out to be invalid.
                    printDocumnet.PrintPage += new PrintPageEventHandler(this.PrintPageForShadingPrint);

                    //! パラメータを更新
                    this.UpdateCGPrintCommandParameters(printDocumnet);

                    //! 印刷設定が正しい場合のみ印刷する
                    if (printDocumnet.PrinterSettings != null && printDocumnet.PrinterSettings.IsValid)
                    {
                        // Print runs synchronously through the PrintPage handler attached above.
                        printDocumnet.Print();
                    }
                    else
                    {
                        Application.MessageBox.ShowError("印刷することができません。プリンタの設定を確認してください。");
                    }

                    this.Cursor = cursor;
                }
            }
            catch (Exception ex)
            {
                var str2 = ")";
                // Any exception from the dialog or from printing ends up in this message.
                Application.MessageBox.ShowError("印刷することができません。(" + ex.Message + str2);
            }

            GC.KeepAlive(this);
        }

        /// <summary>ピンボタン変更処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void buttonPin_s_CheckChanged(object sender, EventArgs e)
        {
            // After the ownership change, the window is nudged (normal state) or hidden and shown
            // again (maximised) to refresh its frame.
            this.PinChanged(this.buttonPin_s.Checked);

            //! 表示を更新する
            if (this.WindowState == FormWindowState.Normal)
            {
                this.Left++;
                this.Left--;
            }
            else if (this.WindowState == FormWindowState.Maximized)
            {
                this.Visible = false;
                this.Visible = true;
            }

            foreach (var form in this.OwnedForms)
            {
                // Every owned form, such as the controller dialog or separate panel form, is
                // focused and refreshed the same way.
                form.Focus();

                //! 所有フォームの表示を更新する
                if (form.WindowState == FormWindowState.Normal)
                {
                    form.Left++;
                    form.Left--;
                }
                else if (form.WindowState == FormWindowState.Maximized)
                {
                    form.Visible = false;
                    form.Visible = true;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>アルファ画像押下処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">マウスパラメータ</param>
        private void AlphaModePictureBox_Click(object sender, MouseEventArgs e)
        {
            // A left click cycles Valid → Reverse → CenterValid → Valid. Any mode other than
            // Reverse or Valid is treated like CenterValid and moves to Valid. The image and the
            // CG are refreshed afterwards.
            if (e.Button == MouseButtons.Left)
            {
                if (Application.ShadingSettings.AlphaMode == ShadingSettings.AlphaModes.Reverse)
                {
                    Application.ShadingSettings.AlphaMode = ShadingSettings.AlphaModes.CenterValid;
                }
                else if (Application.ShadingSettings.AlphaMode == ShadingSettings.AlphaModes.Valid)
                {
                    Application.ShadingSettings.AlphaMode = ShadingSettings.AlphaModes.Reverse;
                }
                else
                {
                    Application.ShadingSettings.AlphaMode = ShadingSettings.AlphaModes.Valid;
                }

                this.UpdateAlphaButton();

                this.RefreshAndRedraw(true);
            }
        }

        /// <summary>アルファドロップダウン画像押下処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">マウスパラメータ</param>
        private void AlphaModeDropDownPictureBox_Click(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                //! ドロップダウン表示
                var dlg = new AlphaDropDownForm();
                Rectangle rect;
                // The drop-down is placed using the alpha picture box's screen rectangle and is
                // shown owned by this form. Its change event only redraws the CG.
                var rectangle = this.alphaModePictureBox.ClientRectangle;
                rect = this.alphaModePictureBox.RectangleToScreen(rectangle);
                dlg.Initialize(rect);
                dlg.AlphaModeChanged += new EventHandler(this.AlphaModeChanged);
                dlg.Show(this);
            }
        }

        /// <summary>アルファモード変更時処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">変更パラメータ</param>
        private void AlphaModeChanged(object sender, EventArgs e)
        {
            this.RefreshAndRedraw(true);
        }

        /// <summary>エンティティ選択ボタン変更処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void ButtonSelect_CheckChanged(object sender, EventArgs e)
        {
            // The state is stored in the shading settings at once.
            var value = buttonSelect.Checked ? true : false;
            Application.ShadingSettings.SelectMode = value;

            // With a document loaded, highlight buffers are reset, then the cursor and view are
            // refreshed.
            if (this.ShadingDocument != null)
            {
                this.ShadingDocument.ResetHighlightOfShadingEntitiesBuffer();

                //! カーソル変更
                this.shadingPanel.UpdateMouseCursor();
                //! 再描画
                this.InvalidateAndRedraw(true);
            }
        }

        /// <summary>プリセット押下処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void buttonPreset_Click(object sender, EventArgs e)
        {
            // Applies the combo's current preset, then returns focus to the CG view.
            this.UpdateShading();
            shadingPanel.Focus();

            GC.KeepAlive(this);
        }

        /// <summary>コントローラ開くボタン押下処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void buttonCtrlOpen_Click(object sender, EventArgs e)
        {
            //! ダイアログ開く
            if (this.controllerDlg == null)
            {
                //! ダイアログの生成
                this.controllerDlg = new ShadingControllerDialog();

                //! ダイアログの各パラメータを設定
                this.controllerDlg.SetHeightHistory(this.comboBoxFloorHeight.GetHeightHistory()); 
                // Does nothing when a dialog is already open. The new dialog receives the form's
                // height history, speed, click length, pitch, measure state and panel;
                // ControllerDlgClosed copies these back.
                this.controllerDlg.SetValue(this.imageTrackBar1.BarValue, this.controllerClickLength, this.controllerHeightPitch);
                this.controllerDlg.MeasureChecked = this.MeasureMode;
                this.controllerDlg.ShadingPanel = this.ShadingPanel;
                // The view and floor height are pushed into the dialog only after it has a panel.
                this.controllerDlg.SetShadingView();
                this.controllerDlg.SetFloorHeight();

                //! ダイアログの各イベント設定
                this.controllerDlg.SweepCheckChanged += new EventHandler(buttonSweep_CheckChanged);
                this.controllerDlg.ScreenClick += new EventHandler(buttonScreen_Click);
                this.controllerDlg.PrintClick += new EventHandler(buttonPrint_Click);
                this.controllerDlg.MeasureCheckChanged += new EventHandler(buttonMeasure_CheckChanged);
                this.controllerDlg.Closed += new EventHandler(this.ControllerDlgClosed);

                // The default position is the bottom-right corner of the rectangle computed from
                // the split container. A saved position overrides it, and the result passes
                // through BoundsIntersectWorkingArea.
                var splitRect = this.splitContainerPanel.Bounds;
                var screenRect = this.splitContainerPanel.RectangleToScreen(splitRect);

                var ctrlRect = this.controllerDlg.Bounds;
                var x = screenRect.Right - ctrlRect.Width;
                var y = screenRect.Bottom - ctrlRect.Height;
                String key = "ShadingControllerDialog.Bounds.X";
                string key2 = "ShadingControllerDialog.Bounds.Y";
                ctrlRect.X = Application.Parameters.GetDots(key, x, false);
                ctrlRect.Y = Application.Parameters.GetDots(key2, y, false);
                this.controllerDlg.StartPosition = FormStartPosition.Manual;

                var validRect = ValleLia.Forms.ControlPaint.BoundsIntersectWorkingArea(ctrlRect);
                // The embedded controller panel is hidden right after this, while the dialog takes
                // its role.
                this.controllerDlg.Bounds = validRect;

                //! パネルを隠す
                panelCtrl.Visible = false;

                //! ダイアログの表示
                this.controllerDlg.Show(this);
            }
        }

        /// <summary>コントローラダイアログの終了時の処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void ControllerDlgClosed(object sender, EventArgs e)
        {
            //! 各パラメータを受け取る
            if (this.shadingPanel != null)
            {
                // Sweep is dropped and the cursor updated before the dialog's values are read
                // back.
                this.shadingPanel.IsSweepBtnClick = false;
                this.shadingPanel.UpdateMouseCursor();
            }

            // The height lock may have been changed in the dialog, so the checkbox rereads the
            // shared static value.
            this.checkBoxFloorHeight.Checked = ValleLia.Shading.ShadingPanel.IsHeightLock;

            // panelCtrl's visibility follows panel4, which is hidden during markup, so the
            // embedded controls stay hidden when the dialog closes mid-markup.
            this.panelCtrl.Visible = this.panel4.Visible;
            this.imageTrackBar1.BarValue = this.controllerDlg.GetSppedBarValue();
            this.controllerClickLength = this.controllerDlg.GetClickLength();
            this.controllerHeightPitch = this.controllerDlg.GetHeightPitch();
            this.SetHeightHistory(this.controllerDlg.GetHeightHistory());

            //! コントローラの位置情報設定
            var rect = this.controllerDlg.Bounds;
            string key = "ShadingControllerDialog.Bounds.X";
            string key2 = "ShadingControllerDialog.Bounds.Y";
            // The dialog position is saved here and read again by buttonCtrlOpen_Click.
            Application.Parameters.SetDots(key, rect.X);
            Application.Parameters.SetDots(key2, rect.Y);

            if (this.controllerDlg != null)
            {
                this.controllerDlg.Dispose();
            }
            // Other members treat a null field as "no dialog". The form's floor-height combo and
            // speed label are then refreshed, since the embedded controls take over again.
            this.controllerDlg = null;

            //! 各設定値を更新
            this.SetFloorHeight();
            this.imageTrackBar1_ValueChanged(null, null);
        }

        /// <summary>フロア高さ変更処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void comboBoxFloorHeight_SelectedChanged(object sender, EventArgs e)
        {
            //表示更新による変更の場合は処理しない
            if(this.eventPositionZ == false)
            {
                // Ignored while SetFloorHeight or the view-height handler writes the combo.
                // Otherwise any running animation stops, the floor name is copied to the document,
                // and the signed difference to the new base height picks the direction. Example:
                // base 3000 and camera 1200 give 1800 upward; zero or less means downward.
                this.TimerStop();
                FloorHeightComboBox floorHeightComboBoxSun = this.comboBoxFloorHeight;
                this.ShadingPanel.ShadingDocument.FloorName = floorHeightComboBoxSun.FloorName;
                var viewSun = this.ShadingPanel.View;
                var weight = comboBoxFloorHeight.BaseHeight - viewSun.Position.Z;
                this.moveHeight = weight;
                if (weight > 0)
                {
                    this.actionType = ShadingControllerDialog.ActionTypes.HeightEditUp;
                }
                else
                {
                    this.actionType = ShadingControllerDialog.ActionTypes.HeightEditDown;
                }
                // The distance is stored as an absolute value; the direction lives in actionType.
                this.moveHeight = System.Math.Abs(weight);
                this.TimerStart(this.actionType);
            }
        }

        /// <summary>フロア高さ固定チェックボックスの変更処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void checkBoxFloorHeight_CheckedChanged(object sender, EventArgs e)
        {
            _ = this.ShadingPanel;
            var check_bool = this.checkBoxFloorHeight.Checked ? true : false;
            // The lock is a static ShadingPanel setting shared by all panels.
            ValleLia.Shading.ShadingPanel.IsHeightLock = check_bool;
            GC.KeepAlive(this);
        }

        /// <summary>速度設定バーの変更処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void imageTrackBar1_ValueChanged(object sender, EventArgs e)
        {
            // Bar values 0 to +9 map to ×1 to ×10 in whole steps (value + 1). Values −1 to −9 map
            // to ×0.9 to ×0.1 (value × 0.1 + 1, one decimal), so −5 gives ×0.5.
            double value = imageTrackBar1.BarValue;

            // プラス方向の速度設定
            if (value >= 0)
            {
                // 速度１～１０倍速
                value = ValleLia.Math.Calc.Round(value + 1, 0);
            }
            else
            {
                // マイナス方向の速度設定（速度１～０．１倍速）
                value = ValleLia.Math.Calc.Round(value * 0.1 + 1, 1);
            }
            // Both the label and Application.ShadingSettings.Speed take the result, and
            // TimerAction multiplies it into each height step.
            labelSpeed.Text = "×" + value;

            // 基礎速度に適応
            Application.ShadingSettings.Speed = (float)value;

            GC.KeepAlive(this);
        }

        /// <summary>速度リセットボタン押下処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void imageButton1_Click(object sender, EventArgs e)
        {
            // Resets the bar to 0 (×1) and reapplies it through the change handler.
            imageTrackBar1.BarValue = 0;
            imageTrackBar1_ValueChanged(null, null);
        }

        /// <summary>フロア高さからフォーカスが離れた処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void comboBoxFloorHeight_Leave(object sender, EventArgs e)
        {
            // The current floor height is added to the history once per focus visit, and only
            // after focus has really left the combo; comboBoxFloorHeight_Enter sets the flag that
            // allows it.
            if (this.isFocusFloorHeight == true && !this.comboBoxFloorHeight.Focused)
            {
                this.isFocusFloorHeight = false;
                this.comboBoxFloorHeight.AddHeightHistory(this.comboBoxFloorHeight.FloorHeight);
            }

            GC.KeepAlive(this);
        }

        /// <summary>フロア高さにフォーカスが入った処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void comboBoxFloorHeight_Enter(object sender, EventArgs e)
        {
            this.isFocusFloorHeight = true;
        }

        /// <summary>方向リストのアイテム描画処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">描画パラメータ</param>
        private void ComboBoxPreset_DrawItem(object sender, DrawItemEventArgs e)
        {
            //! アイテムの描画
            ValleLia.Forms.ControlPaint.DrawTextItem(
                e.Graphics, comboBoxPreset.Text, e.Font, e.Bounds, e.ForeColor, e.BackColor);

            GC.KeepAlive(this);
        }

        /// <summary>方向リストのドロップダウン処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void ComboBoxPreset_DropDown(object sender, EventArgs e)
        {
            // A custom drop-down replaces the combo's list. A preset choice goes through
            // ViewportPanelViewDropDown_ButtonView_Clicked and the extra button through the fit
            // handler.
            var dlg = new ViewportPanelViewDropDown(false);
            dlg.Button1Text = "現在の方向でフィット";
            dlg.SetBounds(this.comboBoxPreset);
            dlg.ButtonView_Clicked += new EventHandler(ViewportPanelViewDropDown_ButtonView_Clicked);
            dlg.Button1_Clicked += new EventHandler(ViewportPanelViewDropDown_ButtonFit_Click);
            dlg.Show(this);
        }

        /// <summary>方向リストの次へ押下時処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void ComboBoxPreset_NextItem(object sender, EventArgs e)
        {
            this.UpdateNeighborNameShading(true);
        }

        /// <summary>方向リストの前へ押下時処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void ComboBoxPreset_PrevItem(object sender, EventArgs e)
        {
            this.UpdateNeighborNameShading(false);
        }

        /// <summary>投影方向押下時処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void ViewportPanelViewDropDown_ButtonView_Clicked(object sender, EventArgs e)
        {
            // The clicked index is resolved against the "View" value list. A missing list or an
            // unknown index leaves the preset unchanged.
            string itemKey = "View";
            ValueList valueList = Application.ValueLists[itemKey];

            if (valueList == null)
            {
                GC.KeepAlive(this);
                return;
            }

            var dlg = (ViewportPanelViewDropDown)sender;
            var name = valueList.get_NameOfIndex(dlg.ValueListsIndex);
            if (name == null)
            {
                GC.KeepAlive(this);
                return;
            }

            comboBoxPreset.Text = name;
            comboBoxPreset.Refresh();

            //! ＣＧの投影方向変更
            this.UpdateShading();
        }

        /// <summary>現在の方向でフィット押下時処理</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void ViewportPanelViewDropDown_ButtonFit_Click(object sender, EventArgs e)
        {
            string text = "現在の方向でフィット";
            // Choosing the fit entry makes UpdateShading keep the current angles and only refit.
            this.comboBoxPreset.Text = text;
            this.comboBoxPreset.Refresh();

            //! ＣＧの投影方向変更
            this.UpdateShading();
        }

        #endregion イベント(private)

        /// <summary>ネイティブ関数</summary>
        private static class NativeMethods
        {
            /// <summary>
            /// The user32 SendMessageW, used only by WndProc to forward WM_COPYDATA. It blocks
            /// until the target window has processed the message.
            /// </summary>
            [DllImport("user32.dll")]
            public static extern IntPtr SendMessageW(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
        }
    }
}
