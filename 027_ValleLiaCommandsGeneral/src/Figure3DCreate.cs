/*
 * Runs a command that creates a 3D figure: the user picks a figure type in a modal dialog, then
 * places it by picking points, or, for PolyfaceSolid, by picking points or lines. SelectCommand
 * binds per-figure delegates (onStart, onMovePoint, onSelectChangedPoint, and for PolyfaceSolid
 * also onSelectChangedLine and modePanelChanged), and the overridden framework callbacks forward
 * to them. Shared state is the temporary entity, the last hover point copy in tempSelectedPoint,
 * the point and line selectors, the rubber item and the flush-count baseline. The order is
 * OnInitialize to build panels and selectors, then OnStart to show the dialog; OK binds the figure
 * and calls onStart, Retry launches the measure command and reopens the dialog in OnRestart, and
 * any other result ends the command.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Layout = ValleLia.Drawing.Layout;
using Line = ValleLia.Math.Line;

namespace ValleLia.Commands.General
{
    public partial class Figure3DCreate : MultiPointsCommand
    {
        #region メンバ変数

        /// <summary>
        /// Figure id taken from the fourth command argument or chosen in the dialog; SelectCommand
        /// overwrites it, and ShowDialog receives it on start, back, restart and reopen.
        /// </summary>
        private string nowCommandId = null;

        /// <summary>
        /// Created on the first ShowDialog and reused after that; it also supplies base point
        /// names, the rotation matrix and each figure's panel through its indexer.
        /// </summary>
        private Figure3DCreateDialog dialog = null;

        private Command[] cmdClassArray = null;

        private int cmdClassActiveIndex = 0;

        private MoveArg argMove;

        private RotateArg argRotate;

        #region デリゲートイベントの初期化をするインスタンス

        /// <summary>
        /// Bound by SelectCommand; ShowDialog calls it once after the dialog returns OK.
        /// </summary>
        private delegateOnStart onStart;

        /// <summary>
        /// Bound by SelectCommand; OnMovePoint calls it with the layer check disabled, and
        /// RotatePanelChanged replays it through OnMovePoint.
        /// </summary>
        private delegateOnMovePoint onMovePoint;

        /// <summary>
        /// Bound by SelectCommand and called from OnSelectChangedPoint after each point pick.
        /// </summary>
        private delegateOnSelectChangedPoint onSelectChangedPoint;

        /// <summary>
        /// Only the PolyfaceSolid branch of SelectCommand assigns this; OnSelectChangedLine calls
        /// it only after the layer and floor check passes.
        /// </summary>
        private delegateOnSelectChangedLine onSelectChangedLine;

        /// <summary>
        /// Only the PolyfaceSolid branch assigns this; ModePanelChanged calls it when a radio
        /// button on the mode panel changes.
        /// </summary>
        private delegateModePanelChanged modePanelChanged;

        #endregion

        #region パネル

        /// <summary>
        /// 現在のコマンドのパネル
        /// </summary>
        private ICommandChildPanel panel = null;

        #endregion

        #region エンティティ

        /// <summary>
        /// Temporaryシーケンスで使用する作成したエンティティ
        /// </summary>
        private CommonEntity entity = null;

        /// <summary>
        /// プロパティでエンティティを参照する時に使う
        /// </summary>
        public Entity Entity
        {
            // Exposes the temporary entity as an Entity; it is null whenever no temporary figure
            // is being shown.
            get { return entity; }
        }

        #endregion

        #region ポイント選択

        /// <summary>
        /// 基準点以外の点を選択するインスタンス
        /// </summary>
        private SelectPoint selectPoint = null;
        
        /// <summary>
        /// 選択点シーケンスの一時的な点の保管場所
        /// </summary>
        private SelectedPoint tempSelectedPoint = null;

        /// <summary>
        /// 選択した点を表示する
        /// </summary>
        private RubberOfPrimitive rubberItem = null;

        #endregion

        #region 表示の制御

        /// <summary>
        /// コマンド開始後に呼ばれるダイアログ表示の継続判定変数
        /// </summary>
        private int retFlushCount = 0;

        #endregion

        #region ライン選択

        /// <summary>
        /// ラインを選択するイベント
        /// </summary>
        private SelectLine selectLine = null;

        #endregion

        #region 補助パネル

        /// <summary>
        /// Figure3DCreateの補助パネルのインスタンス
        /// </summary>
        private Figure3DCreateModePanel modePanel = null;

        #endregion

        #region コンテキストパネル

        /// <summary>
        /// コマンドの始めのパネル
        /// </summary>
        private Figure3DCreatePanel selectPanel = null;

        /// <summary>
        /// 回転ボタン、ラインから回転のクラスのインスタンス
        /// </summary>
        private SpotPartsRotateControlAxis contextControlRotate = null;

        #endregion

        /// <summary>
        /// ポリフェイスソリッドに始点から複数点を選択できるモード
        /// </summary>
        private bool multiPointMode = false;

        /// <summary>
        /// リタイア処理の場合のダイアログ表示制御用のフラグ
        /// </summary>
        private bool retryShowDlg = false;

        /// <summary>
        /// While true, RestoreReviseSettings writes the two backups below back into the point
        /// selector's panel and then clears this flag, so the restore runs at most once per backup.
        /// </summary>
        private bool restoreRevise = false;

        /// <summary>
        /// Saved value of the point selector panel's Revise flag, written back by
        /// RestoreReviseSettings.
        /// </summary>
        private bool reviseBackup = false;

        /// <summary>
        /// Saved value of the point selector panel's Search flag, written back by
        /// RestoreReviseSettings.
        /// </summary>
        private bool searchBackup = false;

        /// <summary>
        /// レイヤのイニシアルキー
        /// </summary>
        private const string LayerInitialKey = "図形\\立体図形\\";

        #endregion

        #region 追加テスト部

        /// <summary>
        /// 保存しているラインのリスト
        /// </summary>
        private List<TagSelectedLine> cmdSelectedLineList;

        #endregion

        #region フォームイベント

        /// <summary>
        /// トラッカーがクリックされた時のイベントハンドラ
        /// 上下で基準点を変更する
        /// </summary>
        protected void OnTrackerClicked(Tracker tracker, TrackerEventArgs e)
        {
            // Finds the clicked tracker's cursor name in the dialog's base point names; the
            // matching index becomes the panel's base position. OnBasePointChanged gave each
            // tracker one of these names, so the index is the position in the full list even after
            // near-duplicate trackers were dropped.
            string[] names = dialog.GetBasePointNames();
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == tracker.CursorName)
                {
                    // The local variable hides the field; figure panels that do not implement
                    // ICommandFigurePanel keep their base position.
                    var panel = this.panel as ICommandFigurePanel;
                    if (panel != null)
                    {
                        panel.ArrBasePosition = i;
                    }
                    break;
                }
            }

            // Removes every tracker and resumes point picking, which undoes the SelectItem = null
            // set when the trackers were shown.
            ClearTracker();
            SelectItem = selectPoint;
        }

        /// <summary>
        /// コマンドの基準点ボタンが押された時のイベントハンドラ
        /// 各回転軸の中心点にマーカーを表示する
        /// </summary>
        protected void OnBasePointChanged(object sender, EventArgs e)
        {
            // Builds one clickable tracker per base point name. It then drops trackers that
            // overlap in plan view and shows the rest, pausing point selection until one is
            // clicked.
            Trackers trackers = new Trackers();

            #region 基準点のマーカーを挿入する

            string[] names = dialog.GetBasePointNames();
            // The context menu offers this button only when tempSelectedPoint and its viewport
            // exist. A null layout on that point falls back to the current layout.
            var lay = this.tempSelectedPoint.Layout ?? this.CurrentLayout;

            SelectedPoint base_points = this.tempSelectedPoint;
            Viewport vp = base_points.Viewport;
            for (int i=0;i<names.Length;i++)
            {
                Tracker tr = new Tracker();

                tr.LayoutID = lay.LayoutID;
                tr.Clicked += OnTrackerClicked;
                tr.ClientColorNo = SystemColorNo.AUX2;
                tr.Viewport = this.tempSelectedPoint.Viewport;
                tr.CursorName = names[i];

                // 座標をスポットにセット
                string value = null;
                // Each base point name is also an entity parameter key whose string value parses
                // to the tracker's point.
                this.entity.GetParameter(names[i], ref value);
                Point p = Point.Parse(value);
                tr.Point = p;

                trackers.Add(tr);
            }

            #endregion

            #region 近似している点を削除する

            // Without a viewport the identity matrix is used, so the comparisons below run on
            // untransformed coordinates.
            Matrix mat = Matrix.Identity;
            if (vp != null)
            {
                mat = vp.TransformMatrix;
            }

            // The base point is transformed into viewport space, and its Z becomes the reference
            // for each tracker's vertical distance.
            Point p1 = ((Entity)entity).BasePoint * mat;
            double zBasePoint = p1.Z;
            // Compares every pair of trackers in XY only; when two overlap in plan, it keeps the
            // one closer in Z to the base point, and on a tie keeps the lower one. Example with
            // base Z 0: i at Z 5 and j at Z -2 gives 5 against 2, so i is removed. With i at Z 3
            // and j at Z -3 the distances tie, -3 < 3, so i is removed and the lower j stays.
            for (int i = 0; i < trackers.Count; i++)
            {
                int j = i + 1;
                while (j < trackers.Count)
                {
                    Point pt1 = trackers.List[i].Point * mat;
                    Point pt2 = trackers.List[j].Point * mat;
                    if (pt1.IsNearXY(pt2))
                    {
                        double zPt1 = pt1.Z - zBasePoint;
                        double zPt2 = pt2.Z - zBasePoint;
                        double nZpt1 = System.Math.Abs(zPt1);
                        double nZpt2 = System.Math.Abs(zPt2);
                        bool removeFirst;
                        if (Calc.IsNearValue(nZpt1, nZpt2))
                        {
                            // 絶対値が一緒の場合は下の点を残す
                            removeFirst = zPt2 < zPt1;
                        }
                        else
                        {
                            // 基準点に近い点を残す
                            removeFirst = nZpt2 < nZpt1;
                        }

                        if (removeFirst)
                        {
                            // After index i is removed, i-- makes the outer loop's increment land
                            // on the same index, which now holds the next tracker; break restarts
                            // its inner scan from i+1.
                            trackers.Remove(trackers.List[i]);
                            i--;
                            break;
                        }

                        // j is not advanced because removal shifted the next tracker into slot j.
                        trackers.Remove(trackers.List[j]);
                        continue;
                    }

                    j++;
                }
            }

            #endregion

            // A null SelectItem pauses picking while trackers are up; OnBack and OnShowDialog
            // treat null as this state and restore the point selector.
            SelectItem = null;
            ClearTracker();

            AddTrackers(trackers);
            Invalidate();
        }

        /// <summary>
        /// コマンドの次にインサートしたパネルのリセットボタンが、
        /// 押された時のイベントハンドラ
        /// </summary>
        protected void OnBasePointReset(object sender, EventArgs e)
        {
            // Resets the figure panel to base position 0, the first base point name; panels
            // without ICommandFigurePanel are left alone.
            var panel = this.panel as ICommandFigurePanel;
            if (panel != null)
            {
                panel.ArrBasePosition = 0;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ダイアログを開くボタンが押された時のイベントハンドラ
        /// </summary>
        protected void OnShowDialog(object @object, EventArgs args)
        {
            // If base point trackers are showing, they are cleared and point picking is restored
            // before the dialog reopens.
            if (SelectItem == null)
            {
                ClearTracker();
                SelectItem = selectPoint;
            }

            ShowDialog(nowCommandId);
        }

        #endregion

        #region コマンド処理実装

        /// <summary>
        /// Sets up the status bar panels, the point and line selectors and the rubber item, and
        /// records the figure id if the command carries one. It returns true unconditionally.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Any entities selected before the command started are discarded; this command does
            // not use them.
            selectEntity.Clear();

            #region ステータスバーパネルの設定

            AddLayerPanel(LayerPanelValueType.Select, LayerInitialKey);
            AddDesignPanel(DesignPanelValueType.Figure);
            selectPanel = new Figure3DCreatePanel();
            selectPanel.ButtonOpenClick += OnShowDialog;
            // The open button on this panel reopens the figure dialog through OnShowDialog.
            AddPanel(selectPanel, 20);

            modePanel = new Figure3DCreateModePanel();
            // The mode panel starts hidden; ShowDialog makes it visible only when PolyfaceSolid is
            // chosen.
            AddInvisiblePanel(modePanel);
            modePanel.RadioChanged += ModePanelChanged;

            AddHeightPanel("Figure3D");

            #endregion

            #region 追加テスト部

            InitializeMultiPointsDebugMode();

            #endregion

            #region 固有処理の初期化

            //--- 基準点以外の選択
            selectPoint = new SelectPoint();
            // Both selectors use the MoveFloor mode; the point selector also checks layer and base
            // floor on each pick.
            selectPoint.SelectMode = SelectPoint.SelectModeFlags.MoveFloor;
            selectPoint.CheckLayerAndBaseFloor = true;

            //--- ライン計測
            selectLine = new SelectLine();
            selectLine.SelectMode = SelectLine.SelectModeFlags.MoveFloor;
            selectLine.SelectBezier = true;

            rubberItem = new RubberOfPrimitive();
            // The rubber item is fixed to the system rubber color for the whole command.
            System.Drawing.Color color = Application.SystemColors.Rubber;
            rubberItem.SetFixColor(color);
            tempSelectedPoint = null;

            this.entity = null;

            #endregion

            // コマンドの引数に図形の種類があれば保持する
            if (cmd.Length >= 4)
            {
                // A fourth element is taken as the figure id, and ShowDialog then preselects it in
                // the dialog. For example, a command array whose fourth entry is "Sphere" opens
                // the dialog on Sphere.
                nowCommandId = cmd[3];
            }
            else
            {
                nowCommandId = null;
            }

            argRotate = new RotateArg();
            argMove = new MoveArg();

            // This list is cleared together with the line selector in OnEnd, OnModeChanged,
            // ShowDialog and on a failed layer check in OnSelectChangedLine.
            this.cmdSelectedLineList = new List<TagSelectedLine>();

            return true;
        }

        /// <summary>
        /// このコマンドを実行する前の処理
        /// </summary>
        public override void OnStart()
        {
            // The rubber item is registered before the modal dialog opens, so the figure delegates
            // can draw into it as soon as onStart runs.
            AddRubberItem(rubberItem);
            ShowDialog(nowCommandId);

            // Runs after the modal ShowDialog has returned.
            SetLayerInitial(LayerInitialKey);
        }

        /// <summary>
        /// 終了コマンド発行
        /// 一時図形を破棄する
        /// </summary>
        public override void OnEnd()
        {
            // The revise and search settings are restored first, then every selection and the
            // rubber drawing are cleared.
            RestoreReviseSettings();
            selectPoint.Clear();
            selectLine.Clear();
            this.cmdSelectedLineList.Clear();
            rubberItem.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 書いている図形を変更し始めたとき、
        /// その前に書いてた図形の処理を消す
        /// </summary>
        public override void OnModeChanged()
        {
            // Resets the selectors to a fresh start with a new base point, and cancels any pending
            // temporary entity update so the previous figure disappears.
            RestoreReviseSettings();
            this.selectPoint.Clear();
            this.selectPoint.SetBasePoint();
            this.selectLine.Clear();
            this.cmdSelectedLineList.Clear();
            this.rubberItem.Clear();

            if (this.entity != null)
            {
                CancelUpdateEntities();
                this.entity = null;
                Invalidate();
            }
        }

        //点の修正・検索条件復元
        private void RestoreReviseSettings()
        {
            // The backups are applied only while the flag is set, and the flag is cleared, so a
            // second call does nothing.
            if (restoreRevise)
            {
                restoreRevise = false;
                selectPoint.Panel.Revise = reviseBackup;
                selectPoint.Panel.Search = searchBackup;
            }
        }
        #endregion

        #region コンテキストメニュー

        /// <summary>
        /// コンテキストメニューの実装
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // A new context panel is built each time the menu opens; its contents depend on the
            // current mode, selector and entity.
            ContextPanel dlg = new ContextPanel();

            #region 図形の変更

            string strDlg = "図形の変更";
            dlg.AddButton(strDlg, OnShowDialog);

            #endregion

            #region 複数点モードの時の切替え表示

            if (this.multiPointMode)
            {
                dlg.AddSeparator();

                string modeStr = "SelectMode", onPointStr = "SelectPoint", message = "座標指定";
                // isRadioOn is 1 when entity selection is off, so exactly one of the two radio
                // buttons in the "SelectMode" group starts checked. Both share one change handler.
                byte isRadioOn = (byte)(this.modePanel.IsSelectEntity ? 0 : 1);
                dlg.AddRadioButton(message, onPointStr, modeStr, isRadioOn != 0, CheckedChangedSelectEntityPolyfaceSolid);

                modeStr = "SelectMode"; onPointStr = "SelectEntity"; message = "要素選択";
                dlg.AddRadioButton(message, onPointStr, modeStr, this.modePanel.IsSelectEntity, CheckedChangedSelectEntityPolyfaceSolid);

                dlg.AddSeparator();
            }

            #endregion

            #region 中心点のスポットを設置しているとき

            // The height and rotation controls are added only while a selector is active, that is,
            // not while base point trackers are shown.
            if (this.SelectItem != null)
            {
                #region 高さを設定するコントロール

                AddHeightPanelToContextPanel(dlg);

                # endregion

                #region 図形回転

                // Rotation controls need the dialog to allow rotation, a temporary entity, and a
                // hover point with a viewport, because the control is built from that viewport.
                if (dialog.EnableRotate && this.entity != null)
                {
                    // ビューボートがnullの時は回転ボタンを表示しない
                    var selectedPoint = this.tempSelectedPoint;
                    if (selectedPoint != null && selectedPoint.Viewport != null)
                    {
                        //--- 回転ボタン
                        contextControlRotate = new SpotPartsRotateControlAxis(false, false, true);
                        contextControlRotate.SetMatrix(tempSelectedPoint.Viewport.Vector, tempSelectedPoint.Viewport.Normal, dialog.RotateMatrix);
                        contextControlRotate.ButtonClickEvent += RotatePanelChanged;
                        contextControlRotate.ButtonRotateByLineClickEvent += ContextRotateByLineClick;
                        dlg.AddControl(contextControlRotate);

                        //--- 図形設置ボタン
                        string strBase = "基準点の変更";
                        dlg.AddButton(strBase, OnBasePointChanged);

                        //--- 基準点を元の座標に戻すボタン
                        string strReset = "基準点のリセット";
                        dlg.AddButton(strReset, OnBasePointReset);
                    }
                }

                #endregion
            }

            #endregion

            // The menu becomes visible only when assigned to the context form here.
            contextForm.Panel = dlg;

            GC.KeepAlive(this);
        }
        #endregion

        #region 図形作成

        /// <summary>
        /// エンターで確定する
        /// </summary>
        public override void OnEnter()
        {
            // In single point mode Enter only ends the command, and only when no point has been
            // picked. In multi point mode zero points ends the command, and more than two points
            // flush the polyface; for example three points flush, while one or two points do
            // nothing.
            SelectPoint point = selectPoint;
            var item = SelectItem;
            if (item == point)
            {
                if (!this.multiPointMode)
                {
                    if (point.Count == 0)
                    {
                        CommandEnd();
                    }
                }
                else
                {
                    if (point.Count == 0)
                    {
                        CommandEnd();
                    }
                    else if (selectPoint.Count > 2)
                    {
                        PolyfaceSolidFlushUpdate();
                    }
                }
            }
            else
            {
                // Line picking reacts only in multi point mode: no lines ends the command, and two
                // or more lines, or one line with more than two points, flush the polyface.
                SelectLine lines = selectLine;
                if (item == lines)
                {
                    if (this.multiPointMode)
                    {
                        if (lines.Count == 0)
                        {
                            CommandEnd();
                        }
                        else if((selectLine.Count > 1) ||
                            (selectLine[0].Points.Count > 2))
                        {
                            PolyfaceSolidFlushUpdate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// エンターで確定する可否判定
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Mirrors OnEnter case by case, so the Enter button is enabled exactly when OnEnter
            // would end or flush. It starts disabled.
            status.Enabled = false;
            SelectPoint point = selectPoint;
            var item = SelectItem;
            if (item == point)
            {
                if (!this.multiPointMode)
                {
                    if (point.Count == 0)
                    {
                        status.Enabled = true;
                    }
                }
                else
                {
                    if (point.Count == 0)
                    {
                        status.Enabled = true;
                    }
                    else if(selectPoint.Count > 2)
                    {
                        status.Enabled = true;
                    }
                    else
                    {
                        status.Enabled = false;
                    }
                }
            }
            else
            {
                SelectLine lines = selectLine;
                if (item == lines &&
                    this.multiPointMode)
                {
                    if (lines.Count == 0)
                    {
                        status.Enabled = true;
                    }
                    else if ((selectLine.Count > 1) ||
                        (selectLine[0].Points.Count > 2))
                    {
                        status.Enabled = true;
                    }
                }
            }

            GC.KeepAlive(this);
        }


        /// <summary>
        /// BSで一つ戻る(最初は図形作成ダイアログを表示する）
        /// </summary>
        public override void OnBack()
        {
            // A null SelectItem means base point trackers are showing, so Back returns to point
            // picking.
            if(SelectItem == null)
            {
                ClearTracker();
                SelectItem = selectPoint;
            }
            else
            {
                // retFlushCount is the FlushCount captured when the dialog last opened. A higher
                // count means a figure was committed since then, so Back undoes it; otherwise Back
                // reopens the dialog. Example: baseline 5 and current 6 calls Undo.
                int flushCnt = retFlushCount;

                if (FlushCount > flushCnt)
                {
                    Undo();
                    entity = null;
                }
                else
                {
                    ShowDialog(nowCommandId);
                }
            }
        }

        /// <summary>
        /// BSで一つ戻る可否判定
        /// </summary>
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always available; OnBack decides between restoring the selector, undoing and
            // reopening the dialog.
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 一時図形を作成する
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // A new copy is stored on every move, so the rotation and base point handlers can
            // replay the last position and read its viewport and layout.
            SelectedPoint point = new SelectedPoint();
            this.tempSelectedPoint = point;
            point.Copy(tempItem);

            //--- 一時図形を書く
            DisabledCheckLayer = true;
            // The layer check is switched off only for the delegate's temporary drawing and
            // switched back on after it returns.
            onMovePoint(tempItem);
            DisabledCheckLayer = false;
        }

        /// <summary>
        /// 点選択シーケンスから抜けた場合
        /// </summary>
        public override void OnLeavePoint()
        {
            // Leaving point selection erases the rubber drawing, and any uncommitted temporary
            // entity is cancelled and redrawn away.
            this.rubberItem.Clear();

            if (this.entity != null)
            {
                CancelUpdateEntities();
                this.entity = null;
                Invalidate();
            }
        }

        /// <summary>
        /// 点選択シーケンスで選択した時
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // 図形ごとの点選択処理を呼び出す
            onSelectChangedPoint();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ライン選択シーケンスで選択した時
        /// </summary>
        public override void OnSelectChangedLine()
        {
            string text;
            // The base floor takes part in the check only when the height panel is enabled;
            // otherwise an empty string is passed.
            if (HeightPanel.IsEnabledHeight)
            {
                text = HeightPanel.BaseFloor;
            }
            else
            {
                text = "";
            }

            // A nonzero result means the layer or floor check failed. The line selection, rubber
            // and temporary entity are then discarded, and the figure's line delegate is not
            // called.
            if (CheckLayerIDAndFloor(base.GetLayerID(), text) != 0)
            {
                selectLine.Clear();
                this.cmdSelectedLineList.Clear();
                rubberItem.Clear();
                CancelUpdateEntities();
                this.entity = null;
                return;
            }

            // 図形ごとのライン選択処理を呼び出す
            onSelectChangedLine();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 再試行の場合にダイアログを再表示する
        /// </summary>
        public override void OnRestart()
        {
            // Set by the Retry branch of ShowDialog, so the dialog reopens once when this command
            // resumes after the measure command.
            if (retryShowDlg)
            {
                retryShowDlg = false;
                ShowDialog(nowCommandId);
            }
        }

        /// <summary>
        /// デザインが変更になった時の再描画処理
        /// </summary>
        /// <param name="type"></param>
        public override void OnDesignChanged(DesignPanel.DesignItemType type)
        {
            // Redraws the temporary figure in the new design: point mode replays it with
            // RepeatTemp, and line mode reruns the line handler.
            SelectPoint point = selectPoint;
            var item = SelectItem;
            if (item == point)
            {
                RepeatTemp();
            }
            else
            {
                SelectLine lines = selectLine;
                if (item == lines)
                {
                    OnSelectChangedLine();
                }
            }
        }

        /// <summary>
        /// 線の角度の取得(スポット)
        /// </summary>
        public override void OnSpuitedLine(string key, SelectedLine item)
        {
            double angle;

            // The angle between the temporary entity and the picked line decides the rotation; a
            // zero angle leaves everything unchanged.
            Line line = item.Line;

            // 選択図形のテーブルから角度を計算する
            angle = GetRotateAngleWithEntityToLine((DbEntity)this.entity, line, item.Viewport);

            if (angle == 0.0)
            {
                GC.KeepAlive(this);
                return;
            }

            // 回転の処理を行う
            var mat = Matrix.RotationZ(angle);
            // The Z rotation is composed onto the control's existing matrix, so repeated spuits
            // accumulate. RotatePanelChanged then copies the result into the dialog and redraws.
            this.contextControlRotate.MultipleMatrix(mat);
            RotatePanelChanged(this, null);
        }

        /// <summary>
        /// 線の角度の取得(キャンセル)
        /// </summary>
        public override void OnCancelSpuitLine(string key)
        {
        }
        #endregion

        #region 追加テスト部
        /// <summary>
        /// 線選択モードシーケンスのパラメータが変更された場合
        /// </summary>
        public override void OnMultiPointsDebugParamChanged()
        {
            // Uses the same dispatch as OnDesignChanged: point mode replays the temporary figure,
            // and line mode reruns line selection.
            SelectPoint point = selectPoint;
            var item = SelectItem;
            if (item == point)
            {
                RepeatTemp();
            }
            else
            {
                SelectLine lines = selectLine;
                if (item == lines)
                {
                    OnSelectChangedLine();
                }
            }
        }
        #endregion

        #region 処理固有部

        /// <summary>
        /// 図形作成モーダルダイアログを表示
        /// </summary>
        /// <param name="cmdId"></param>
        public void ShowDialog(string cmdId)
        {
            // Any temporary entity is cancelled before the dialog opens, so a figure that was not
            // committed never survives a figure change.
            if (entity != null)
            {
                CancelUpdateEntities();
                this.entity = null;
            }

            #region 最新の図形パネルのパラメータ情報をUIに反映する

            // this.panel still refers to the previously bound figure's panel here; SelectCommand
            // rebinds it after the dialog returns.
            this.ToDialogParameter(cmdId);

            this.selectLine.Clear();
            this.cmdSelectedLineList.Clear();
            RestoreReviseSettings();
            this.selectPoint.Clear();
            this.selectPoint.SetBasePoint();
            this.rubberItem.Clear();
            // Snapshot used by OnBack to tell whether anything was committed since this dialog
            // opened.
            this.retFlushCount = this.FlushCount;
            if (this.dialog == null)
            {
                this.dialog = new Figure3DCreateDialog(this);
            }

            // A null id keeps whatever figure the reused dialog last had selected.
            if (cmdId != null)
            {
                dialog.CommandID = cmdId;
            }

            #endregion

            // Blocks until the user closes the dialog; only OK, Retry and any other result are
            // told apart.
            DialogResult ret = ModalDialog.Show(dialog, "Cmd.General.Figure3DCreate.Dialog");
            if (ret == DialogResult.OK)
            {
                SelectCommand(dialog.CommandID, dialog.CommandTitle);
                FromPanelParameter(dialog.CommandID);

                // PolyfaceSolid switches to multi point mode and shows the mode panel; this branch
                // leaves SelectItem as it was, while the other branch always sets it to the point
                // selector.
                string modeStr = "PolyfaceSolid";
                if (dialog.CommandID == modeStr)
                {
                    this.multiPointMode = true;
                    this.modePanel.IsSelectEntityParameterKey = "PolyfaceSolid";
                    this.VisiblePanel(this.modePanel, true);
                }
                else
                {
                    SelectItem = selectPoint;
                    this.multiPointMode = false;
                    this.VisiblePanel(this.modePanel, false);
                }

                // 図形の始動
                onStart();

                Invalidate();
            }
            else if(ret == DialogResult.Retry)
            {
                // Retry binds the chosen figure, sets retryShowDlg and starts the measure command;
                // OnRestart reopens the dialog when this command resumes.
                SelectCommand(dialog.CommandID, dialog.CommandTitle);
                FromPanelParameter(dialog.CommandID);

                this.retryShowDlg = true;
                string cmdStr = "Cmd.Drawing.Measure";
                Application.MainForm.OnCommand(cmdStr);
            }
            else
            {
                // Cancel or any other result ends the command.
                CommandEnd();
            }
        }

        /// <summary>
        /// 図形を作成するコマンドクラスを選択する
        /// </summary>
        /// <param name="cmdId">図形の種類</param>
        /// <param name="cmdTitle">タイトル</param>
        public void SelectCommand(string cmdId, string cmdTitle)
        {
            // Binds the figure's delegates by id. Ids are matched exactly, except that any id
            // containing "CubeVarious" or "CylinderVarious" matches those branches, and because
            // checks run in order the first match wins. Three ids share the RegularPrism handlers.
            // Only PolyfaceSolid sets the line and mode delegates, and the last three ids bind
            // only when Application.Debug is set.
            if (cmdId == "Cube")
            {
                this.onStart = OnStartCube;
                this.onMovePoint = OnMovePointCube;
                this.onSelectChangedPoint = OnSelectChangedPointCube;
            }
            else if (cmdId == "OctagonPrism")
            {
                this.onStart = OnStartOctagonPrism;
                this.onMovePoint = OnMovePointOctagonPrism;
                this.onSelectChangedPoint = OnSelectChangedPointOctagonPrism;
            }
            else if (cmdId == "CubeLean")
            {
                this.onStart = OnStartCubeLean;
                this.onMovePoint = OnMovePointCubeLean;
                this.onSelectChangedPoint = OnSelectChangedPointCubeLean;
            }
            else if (cmdId == "CubeBend")
            {
                this.onStart = OnStartCubeBend;
                this.onMovePoint = OnMovePointCubeBend;
                this.onSelectChangedPoint = OnSelectChangedPointCubeBend;
            }
            else if (cmdId.Contains("CubeVarious"))
            {
                this.onStart = OnStartCubeVarious;
                this.onMovePoint = OnMovePointCubeVarious;
                this.onSelectChangedPoint = OnSelectChangedPointCubeVarious;
            }
            else if (cmdId == "TrianglePrism")
            {
                this.onStart = OnStartTrianglePrism;
                this.onMovePoint = OnMovePointTrianglePrism;
                this.onSelectChangedPoint = OnSelectChangedPointTrianglePrism;
            }
            else if (cmdId == "TrianglepPrism" ||
                cmdId == "HexagonpPrism" ||
                cmdId == "RegularPrism")
            {
                this.onStart = OnStartRegularPrism;
                this.onMovePoint = OnMovePointRegularPrism;
                this.onSelectChangedPoint = OnSelectChangedPointRegularPrism;
            }
            else if (cmdId == "PolyfaceSolid")
            {
                this.onStart = OnStartPolyfaceSolid;
                this.onMovePoint = OnMovePointPolyfaceSolid;
                this.onSelectChangedPoint = OnSelectChangedPointPolyfaceSolid;
                this.onSelectChangedLine = OnSelectChangedLinePolyfaceSolid;
                this.modePanelChanged = ModePanelChangedPolyfaceSolid;
            }
            else if (cmdId == "CubeCylinder")
            {
                this.onStart = OnStartCubeCylinder;
                this.onMovePoint = OnMovePointCubeCylinder;
                this.onSelectChangedPoint = OnSelectChangedPointCubeCylinder;
            }
            else if (cmdId == "Cylinder")
            {
                this.onStart = OnStartCylinder;
                this.onMovePoint = OnMovePointCylinder;
                this.onSelectChangedPoint = OnSelectChangedPointCylinder;
            }
            else if (cmdId == "CylinderLean")
            {
                this.onStart = OnStartCylinderLean;
                this.onMovePoint = OnMovePointCylinderLean;
                this.onSelectChangedPoint = OnSelectChangedPointCylinderLean;
            }
            else if (cmdId == "CylinderBarrel")
            {
                this.onStart = OnStartCylinderBarrel;
                this.onMovePoint = OnMovePointCylinderBarrel;
                this.onSelectChangedPoint = OnSelectChangedPointCylinderBarrel;
            }
            else if (cmdId == "CylinderSwell")
            {
                this.onStart = OnStartCylinderSwell;
                this.onMovePoint = OnMovePointCylinderSwell;
                this.onSelectChangedPoint = OnSelectChangedPointCylinderSwell;
            }
            else if (cmdId == "CylinderPenne")
            {
                this.onStart = OnStartCylinderPenne;
                this.onMovePoint = OnMovePointCylinderPenne;
                this.onSelectChangedPoint = OnSelectChangedPointCylinderPenne;
            }
            else if (cmdId == "EllipticCylinder")
            {
                this.onStart = OnStartEllipticCylinder;
                this.onMovePoint = OnMovePointEllipticCylinder;
                this.onSelectChangedPoint = OnSelectChangedPointEllipticCylinder;
            }
            else if (cmdId == "CylinderHalf")
            {
                this.onStart = OnStartCylinderHalf;
                this.onMovePoint = OnMovePointCylinderHalf;
                this.onSelectChangedPoint = OnSelectChangedPointCylinderHalf;
            }
            else if (cmdId == "CylinderBend")
            {
                this.onStart = OnStartCylinderBend;
                this.onMovePoint = OnMovePointCylinderBend;
                this.onSelectChangedPoint = OnSelectChangedPointCylinderBend;
            }
            else if (cmdId.Contains("CylinderVarious"))
            {
                this.onStart = OnStartCylinderVarious;
                this.onMovePoint = OnMovePointCylinderVarious;
                this.onSelectChangedPoint = OnSelectChangedPointCylinderVarious;
            }
            else if (cmdId == "Sphere")
            {
                this.onStart = OnStartSphere;
                this.onMovePoint = OnMovePointSphere;
                this.onSelectChangedPoint = OnSelectChangedPointSphere;
            }
            else if (cmdId == "Lens")
            {
                this.onStart = OnStartLens;
                this.onMovePoint = OnMovePointLens;
                this.onSelectChangedPoint = OnSelectChangedPointLens;
            }
            else if (cmdId == "EllipsoidHalf")
            {
                this.onStart = OnStartEllipsoidHalf;
                this.onMovePoint = OnMovePointEllipsoidHalf;
                this.onSelectChangedPoint = OnSelectChangedPointEllipsoidHalf;
            }
            else if(cmdId == "TankTopside")
            {
                this.onStart = OnStartTankTopside;
                this.onMovePoint = OnMovePointTankTopside;
                this.onSelectChangedPoint = OnSelectChangedPointTankTopside;
            }
            else if (cmdId == "TankSide")
            {
                this.onStart = OnStartTankSide;
                this.onMovePoint = OnMovePointTankSide;
                this.onSelectChangedPoint = OnSelectChangedPointTankSide;
            }
            else if (cmdId == "TankBottom")
            {
                this.onStart = OnStartTankBottom;
                this.onMovePoint = OnMovePointTankBottom;
                this.onSelectChangedPoint = OnSelectChangedPointTankBottom;
            }
            else if (cmdId == "TankBottomEdge")
            {
                this.onStart = OnStartTankBottomEdge;
                this.onMovePoint = OnMovePointTankBottomEdge;
                this.onSelectChangedPoint = OnSelectChangedPointTankBottomEdge;
            }
            else if (cmdId == "TankBottomRib")
            {
                this.onStart = OnStartTankBottomRib;
                this.onMovePoint = OnMovePointTankBottomRib;
                this.onSelectChangedPoint = OnSelectChangedPointTankBottomRib;
            }
            // デバッグ項目
            else if(ValleLia.Application.Debug)
            {
                if (cmdId == "RoundedRectangleSolid")
                {
                    this.onStart = OnStartRoundedRectangleSolid;
                    this.onMovePoint = OnMovePointRoundedRectangleSolid;
                    this.onSelectChangedPoint = OnSelectChangedPointRoundedRectangleSolid;
                }
                else if (cmdId == "RoundedRectangleSolidBend")
                {
                    this.onStart = OnStartRoundedRectangleSolidBend;
                    this.onMovePoint = OnMovePointRoundedRectangleSolidBend;
                    this.onSelectChangedPoint = OnSelectChangedPointRoundedRectangleSolidBend;
                }
                else if (cmdId == "SteelBracket")
                {
                    this.onStart = OnStartSteelBracket;
                    this.onMovePoint = OnMovePointSteelBracket;
                    this.onSelectChangedPoint = OnSelectChangedPointSteelBracket;
                }
            }

            // The dialog's panel for this id becomes the current panel, which the base point
            // handlers and the parameter transfer methods read.
            this.panel = this.dialog[cmdId];

            if (cmdTitle != null)
            {
                // The image key is the prefix plus the id; for example "Sphere" gives
                // "Cmd.General.Figure3DCreate.Sphere". With a null title the select panel keeps
                // its previous image and text.
                this.selectPanel.ButtonImageKey = "Cmd.General.Figure3DCreate." + cmdId;
                this.selectPanel.MsgText = cmdTitle;
            }

            // Stored so the next ShowDialog, whether from Back, Restart or the open button, opens
            // the dialog on this figure.
            this.nowCommandId = cmdId;
        }

        /// <summary>
        /// フォームの高さが変更になった時のイベントハンドラ
        /// 変更を反映する
        /// </summary>
        public void HeightPanelChanged(object @object, EventArgs args)
        {
            // Redraws only when a temporary entity exists: with lines already picked in line mode
            // the line handler reruns, otherwise the figure is replayed with RepeatTemp. The view
            // is refreshed in every case.
            if (entity != null)
            {
                SelectLine lines = selectLine;
                if (SelectItem == lines &&
                    lines.Count > 0)
                {
                    OnSelectChangedLine();
                }
                else
                {
                    RepeatTemp();
                }
            }

            Invalidate();
        }

        /// <summary>
        /// コマンドの確認モードが変更になった時のイベントハンドラ
        /// </summary>
        public void ModePanelChanged(object sender, EventArgs e)
        {
            // Only PolyfaceSolid binds this delegate, and the mode panel that raises the event is
            // visible only for that figure.
            modePanelChanged();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コマンドの回転パネルの値が変更になった時のイベントハンドラ
        /// </summary>
        public void RotatePanelChanged(object @object, EventArgs args)
        {
            // Copies the control's plane matrix into the dialog, then replays OnMovePoint with the
            // last hover point, so the figure's delegate rebuilds the temporary entity with the
            // new rotation. OnMovePoint replaces tempSelectedPoint with a fresh copy of itself.
            if (this.entity != null)
            {
                // デリゲート内から一時図形の移動でMovePointを呼び出す
                var mat = this.contextControlRotate.PlaneMatrix;
                dialog.RotateMatrix = mat;
                OnMovePoint(tempSelectedPoint);
                Invalidate();
            }
        }

        /// <summary>
        /// ダイアログに回転行列を設定する
        /// </summary>
        public Matrix RotateMatrix
        {
            set
            {
                // Writes straight through to the dialog, whose rotation matrix the context
                // rotation control starts from.
                dialog.RotateMatrix = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// コマンドが始まったときの値を渡す
        /// </summary>
        /// <param name="cmdId"></param>
        public void ToDialogParameter(string cmdId)
        {
            // ポリフェイスソリッド編集パネルの値を連携する
            if (cmdId == "PolyfaceSolid")
            {
                #region case PolyfaceSolid

                // Copies the mode panel's entity selection flag into the PolyfaceSolid panel.
                // ShowDialog calls this before the dialog opens and FromPanelParameter after it
                // closes, so the choice carries over in both directions.
                var polyfacepanel = this.panel as PolyfaceSolidCreatePanel;
                if (polyfacepanel != null)
                {
                    polyfacepanel.IsSelectEntity = this.modePanel.IsSelectEntity;
                }

                #endregion
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// コマンドが終わった時の値を返す
        /// </summary>
        /// <param name="cmdId"></param>
        public void FromPanelParameter(string cmdId)
        {
            // ポリフェイスソリッド編集パネルの値を連携する
            if (cmdId == "PolyfaceSolid")
            {
                #region case PolyfaceSolid

                // The reverse of ToDialogParameter: the flag set in the dialog's PolyfaceSolid
                // panel is copied back into the mode panel.
                var polyfacepanel = this.panel as PolyfaceSolidCreatePanel;
                if (polyfacepanel != null)
                {
                    this.modePanel.IsSelectEntity = polyfacepanel.IsSelectEntity;
                }

                #endregion
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// コマンドの線から回転のボタンが押された時
        /// </summary>
        public void ContextRotateByLineClick(object sender, EventArgs e)
        {
            // Starts picking a line under this key; the result arrives in OnSpuitedLine, or
            // OnCancelSpuitLine if the pick is cancelled.
            StartSpuitLine("Command.Figure3DCreate.SpuitLine");
        }

        #endregion
    }
}
