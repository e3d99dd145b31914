/*
 * Draws an equipment mark at a picked point: an outline (circle, ellipse, capsule, rectangle or
 * six-cornered polygon), split into one to three rows by divider lines, with one panel text per
 * row and an optional attached text near the lower right, all sharing one new group ID.
 * OnInitialize builds the shape panel and the format panel and routes their PanelChanged events to
 * RepeatTemp, so edits redraw the preview. OnMovePoint draws a preview, and OnSelectChangedPoint
 * either commits it with FlushUpdateEntities or shows the message built by CheckParameter.
 * CreateMark cancels pending entities and stores the format text size in formatTextSize before
 * calling a per-shape builder; the builders are called only from CreateMark and read that field.
 * When text fitting is on, each row text is measured with GetEdge, and GetRatio shrinks its
 * FontRatio to the width the outline leaves at that row. An eyedropper keyed "TextSetting" copies
 * font settings from a picked text into the format panel.
 */
using static ValleLia.Application;
using ValleLia.Commands.Facility;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using static ValleLia.Primitives.Text;
using ValleLia.Tools;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Arc = ValleLia.Entities.General.Arc;
using Circle = ValleLia.Entities.General.Circle;
using Ellipse = ValleLia.Entities.General.Ellipse;
using Line = ValleLia.Entities.General.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Entities.General.Rectangle;
using RegularPolygon = ValleLia.Entities.General.RegularPolygon;
using Text = ValleLia.Entities.General.Text;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 機器器具コマンドのクラスです。
    /// </summary>
    public class MachineNumberCreate : Command
    {
        #region フィールド

        /// <summary>
        /// パネルです。
        /// </summary>
        private MachineNumberCreatePanel panel = null;

        /// <summary>
        /// フォーマットパネルです。
        /// </summary>
        private MachineNumberCreatePanelFormat panelFormat = null;

        /// <summary>
        /// 選択クラスです。
        /// </summary>
        private SelectPoint cmdSelectPoint = null;

        /// <summary>
        /// エラー文字列です。
        /// </summary>
        private string lastErr = null;

        /// <summary>
        /// フォーマット文字サイズです。
        /// </summary>
        private double formatTextSize = 0;

        /// <summary>
        /// レイヤ初期値のキーです。
        /// </summary>
        private const string LayerInitialKey = @"機器器具\機器番号\";

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public MachineNumberCreate() : base()
        {
        }

        #endregion

        #region メソッド

        /// <summary>
        /// スポイトマーク描画ツール
        /// スポイトのクリックのときに呼び出すWindows イベント ハンドラー
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント発生</param>
        private void OnTextSettingSpuitClicked(object sender, EventArgs e)
        {
            string spuitKey = "TextSetting";
            // The button toggles. A second click while this same eyedropper is running cancels it,
            // and in both branches the button's checked state follows the new state.
            if (this.IsSpuiting() && spuitKey == this.GetSpuitKey())
            {
                this.CancelSpuit();
                this.panelFormat.TextSettingSpuitChecked = false;
            }
            else
            {
                // Starts the eyedropper. OnSpuitingEntity filters the entity the user picks, and
                // OnSpuitedEntity applies it when it receives this same key.
                this.StartSpuit(spuitKey, "書式を参照する文字を選択します", "Dropper");
                this.panelFormat.TextSettingSpuitChecked = true;
            }
        }

        /// <summary>
        /// パネル変更点線枠図形描画ツール
        /// パネル変更点のときに呼び出すWindows イベント ハンドラー
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント発生</param>
        public void OnPanelChanged(object sender, EventArgs e)
        {
            // 判定タイマー起動
            this.RepeatTemp();
        }

        /// <summary>
        /// 初期化です。
        /// </summary>
        /// <param name="cmd">コマンド列</param>
        /// <param name="args">引数列</param>
        /// <param name="selectEntity">選択図形クラス</param>
        /// <returns>作成ができたかどうか</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // パネル
            this.panel = new MachineNumberCreatePanel(this.Database.Settings);
            // Both panels share OnPanelChanged, so any edit on either panel re-runs the preview
            // through RepeatTemp.
            this.panel.PanelChanged += new EventHandler(this.OnPanelChanged);
            // フォーマットパネル
            this.panelFormat = new MachineNumberCreatePanelFormat(this);
            this.panelFormat.PanelChanged += new EventHandler(this.OnPanelChanged);
            // The format panel's eyedropper button is wired to the toggle handler above.
            this.panelFormat.TextSettingSpuitClicked += new EventHandler(this.OnTextSettingSpuitClicked);
            //パネルにCurrentLayer取得設定
            base.AddLayerPanel(LayerPanelValueType.Initial, LayerInitialKey);
            // The design panel supplies ModelMode, Color, Width and Pattern, which every entity
            // built below reads.
            base.AddDesignPanel(DesignPanelValueType.initialValues, true, true, true, false, true);
            base.AddPanel(this.panel, 30);
            base.AddPanel(this.panelFormat, 15);
            // A single point picker is reused for every placement. OnSelectChangedPoint clears it
            // after each pick, so the next click starts fresh.
            this.cmdSelectPoint = new SelectPoint()
            {
                CheckLayerAndBaseFloor = true  // 作図面、下図を見る
            };
            this.cmdSelectPoint.SelectMode = SelectPoint.SelectModeFlags.Point;
            // The result is always true.
            return true;
        }

        /// <summary>
        /// 開始です。
        /// </summary>
        public override void OnStart()
        {
            //レイヤ名を書き換え
            this.SetLayerInitial(LayerInitialKey);
            //コマンドラインの操作メッセージを設定
            this.OperationMessage = "作図位置を指定します";

            // From here, cmdSelectPoint collects the placement point, and OnSelectChangedPoint
            // reads its first entry.
            this.SelectItem = this.cmdSelectPoint;
        }

        /// <summary>
        /// 終了です。
        /// </summary>
        public override void OnEnd()
        {
            // Drops any point still held by the picker when the command ends.
            this.cmdSelectPoint.Clear();
        }

        /// <summary>
        /// Enterキーです。
        /// </summary>
        public override void OnEnter()
        {
            // Enter ends the command outright; it does not place a mark.
            this.CommandEnd();
        }

        /// <summary>
        /// Enterキーのステータスです。
        /// </summary>
        /// <param name="status">ステータス</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is always available.
            status.Enabled = true;
        }

        /// <summary>
        /// Backキーです。
        /// </summary>
        public override void OnBack()
        {
            // While FlushCount is above zero, Back calls Undo. Only when it is zero does Back end
            // the command.
            if (this.FlushCount > 0)
            {
                this.Undo();
            }
            else
            {
                this.CommandEnd();
            }
        }

        /// <summary>
        /// Backキーのステータスです。
        /// </summary>
        /// <param name="status">ステータス</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always available.
            status.Enabled = true;
        }

        /// <summary>
        /// モードが変更されたときです。
        /// </summary>
        public override void OnModeChanged()
        {
            // Discards the preview built under the old mode and redraws the view. The next mouse
            // move builds a new preview.
            this.CancelUpdateEntities();
            this.Invalidate();
        }

        /// <summary>
        /// 移動時の描画です。
        /// </summary>
        /// <param name="tempItem">選択点</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // err receives CheckParameter's message but is not used here. While hovering, invalid
            // sizes simply build no new preview; the message is shown only when the user clicks.
            string err = "";
            if (tempItem != null)
            {
                // パラメータの設定チェック
                if (this.CheckParameter(ref err))
                {
                    // CreateMark cancels the previous preview itself before building this one.
                    this.CreateMark(tempItem);
                }
            }
        }

        /// <summary>
        /// 移動抜けたときの描画を消去します。
        /// </summary>
        public override void OnLeavePoint()
        {
            // Clears the hover preview when the cursor leaves.
            this.CancelUpdateEntities();
            this.Invalidate();
        }

        /// <summary>
        /// 選択完了です。
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // err stays null unless a point exists. It is set to "" before CheckParameter because
            // that method reads errText.Length, which would throw on null.
            string err = null;

            if (this.cmdSelectPoint.Count > 0)
            {
                err = "";
                // パラメータの設定チェック
                if (this.CheckParameter(ref err))
                {
                    // Only the first picked point is used.
                    this.CreateMark(this.cmdSelectPoint[0]);
                    // Commits the entities that CreateMark left pending.
                    this.FlushUpdateEntities();
                }
                else
                {
                    // On invalid sizes the message is shown and the pending entities are
                    // discarded, so nothing is placed.
                    Application.Message.Error(err);
                    this.CancelUpdateEntities();
                }
            }
            // The picker is cleared in every case, including when no point was picked, so it is
            // ready for the next placement.
            this.cmdSelectPoint.Clear();
        }

        /// <summary>
        /// 図形のスポイトです。
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="entity">図形</param>
        /// <returns>成否</returns>
        public override bool OnSpuitingEntity(string key, DbEntity entity)
        {
            // 文字以外はスポイトしない
            if (entity is Text || entity as RouteInfomationText != null)
            {
                // Only Text and RouteInfomationText entities can be picked, which are the same two
                // types OnSpuitedEntity copies from.
                return true;
            }

            // 文字以外はfalseです
            return false;
        }

        /// <summary>
        /// スポイト完了です。
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="entity">図形</param>
        public override void OnSpuitedEntity(string key, DbEntity entity)
        {
            // Only the "TextSetting" key copies anything. The checked state is reset below for any
            // key.
            if (key == "TextSetting")
            {
                // 文字書式パネル
                if (entity is Text text)
                {
                    // The setting is read from the panel, filled from the picked text, and then
                    // assigned back through the Format setter once all fields are set.
                    var setting = this.panelFormat.Format;
                    setting.FamilyName = text.FontName;
                    setting.TextSize = text.Size;
                    setting.Magnification = text.FontRatio;
                    setting.Bold = text.Bold;
                    setting.Italic = text.Italic;
                    setting.Space = text.CharVacancy;
                    setting.LineSpace = text.LineVacancy;
                    setting.LeftRightMargin = text.HorizontalMargin;
                    // The top and bottom margin is not taken from the text; it is reset to 0 for
                    // both text types.
                    setting.TopBottomMargin = 0d;
                    this.panelFormat.Format = setting;
                    // The background is held by the panel separately from Format, so it is set on
                    // its own.
                    this.panelFormat.Background = text.Background;
                }
                else if (entity is RouteInfomationText infoText)
                {
                    // Uses the same field mapping as above, taken from a route information text.
                    var setting = this.panelFormat.Format;
                    setting.FamilyName = infoText.FontName;
                    setting.TextSize = infoText.Size;
                    setting.Magnification = infoText.FontRatio;
                    setting.Bold = infoText.Bold;
                    setting.Italic = infoText.Italic;
                    setting.Space = infoText.CharVacancy;
                    setting.LineSpace = infoText.LineVacancy;
                    setting.LeftRightMargin = infoText.HorizontalMargin;
                    setting.TopBottomMargin = 0d;
                    this.panelFormat.Format = setting;
                    this.panelFormat.Background = infoText.Background;
                }
            }
            // Runs for every key and entity type, so the button unchecks even when nothing was
            // copied.
            this.panelFormat.TextSettingSpuitChecked = false;
        }

        /// <summary>
        /// スポイト中断です。
        /// </summary>
        /// <param name="key">キー</param>
        public override void OnCancelSpuitEntity(string key)
        {
            // A cancelled eyedropper also unchecks the button.
            this.panelFormat.TextSettingSpuitChecked = false;
        }

        /// <summary>
        /// Escキークリックです。
        /// </summary>
        /// <param name="contextForm">メッセージ画面用のフォーム</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The Esc context panel is built over the main shape panel, not the format panel.
            var p = new MachineNumberCreateContextPanel(this.panel);
            contextForm.Panel = p;
        }

        #endregion

        #region プライベートメソッド

        /// <summary>
        /// パラメータの設定チェックです。
        /// </summary>
        /// <param name="errText">エラー文字列</param>
        private bool CheckParameter(ref string errText)
        {
            // Checks only the sizes the current mark type uses. Ellipse, capsule and rectangle
            // need a positive height and width; hexagon and circle need a positive diameter. Any
            // other type is checked as a circle, which matches the default in CreateMark. Messages
            // are appended to errText, and the method returns false as soon as the current type's
            // check fails.
            switch (this.panel.MarkType)
            {
                case MachineNumberCreatePanel.MarkTypes.Ellipse:
                    // 直径パネル
                    if (panel.MarkHeight <= 0 ||
                        panel.MarkWidth <= 0)
                    {
                        if (panel.MarkHeight <= 0)
                        {
                            errText += "縦直径に0以下の数値は指定できません";
                        }

                        if (panel.MarkWidth <= 0)
                        {
                            // Both sizes are tested so that one call can report both problems. The
                            // newline is added only when a height message already precedes it, so
                            // a lone width error has no leading blank line.
                            if (errText.Length > 0)
                            {
                                errText += "\n";
                            }
                            errText += "横直径に0以下の数値は指定できません";
                        }
                        return false;
                    }
                    break;
                // Capsule and rectangle share one check, with messages worded as lengths rather
                // than diameters.
                case MachineNumberCreatePanel.MarkTypes.Capsule:
                case MachineNumberCreatePanel.MarkTypes.Cube:
                    // 縦パネル,横パネル
                    if (panel.MarkHeight <= 0 ||
                        panel.MarkWidth <= 0)
                    {
                        if (panel.MarkHeight <= 0)
                        {
                            errText += "縦の長さに0以下の数値は指定できません";
                        }

                        if (panel.MarkWidth <= 0)
                        {
                            if (errText.Length > 0)
                            {
                                errText += "\n";
                            }
                            errText += "横の長さに0以下の数値は指定できません";
                        }
                        return false;
                    }
                    break;
                // The hexagon is sized by the diameter of its circumscribed circle.
                case MachineNumberCreatePanel.MarkTypes.Hexagonal:
                    // 外接円の直径パネル
                    if (panel.MarkDiameter <= 0)
                    {
                        errText += "外接円の直径に0以下の数値は指定できません";
                        return false;
                    }
                    break;
                // The default shares the circle rule, so an unknown mark type still needs a
                // positive diameter.
                case MachineNumberCreatePanel.MarkTypes.Circle:
                default:
                    // 直径パネル
                    if (panel.MarkDiameter <= 0)
                    {
                        errText += "直径に0以下の数値は指定できません";
                        return false;
                    }
                    break;
            }

            // Reached only when the sizes for the current type are positive.
            return true;
        }

        /// <summary>
        /// マークの作成です。
        /// </summary>
        /// <param name="selectedPoint">選択点</param>
        private void CreateMark(SelectedPoint selectedPoint)
        {
            this.lastErr = "";
            // Removes the previous preview, so each call leaves exactly one mark pending.
            // OnSelectChangedPoint then flushes or cancels it.
            this.CancelUpdateEntities();

            // Stored once per mark. Every builder reads formatTextSize both for its row texts and
            // for the text-height terms in its fitting math.
            this.formatTextSize = this.panelFormat.Format.TextSize;
            // The default sends unknown types to the circle builder, as CheckParameter does.
            switch (this.panel.MarkType)
            {
                case MachineNumberCreatePanel.MarkTypes.Ellipse:
                    this.CreateMarkEllipse(selectedPoint);
                    break;
                case MachineNumberCreatePanel.MarkTypes.Capsule:
                    this.CreateMarkCapsule(selectedPoint);
                    break;
                case MachineNumberCreatePanel.MarkTypes.Cube:
                    this.CreateMarkCube(selectedPoint);
                    break;
                case MachineNumberCreatePanel.MarkTypes.Hexagonal:
                    this.CreateMarkHexagonal(selectedPoint);
                    break;
                case MachineNumberCreatePanel.MarkTypes.Circle:
                default:
                    this.CreateMarkCircle(selectedPoint);
                    break;
            }
        }

        /// <summary>
        /// 円形のマークを作成します。
        /// </summary>
        /// <param name="selectedPoint">選択点</param>
        private void CreateMarkCircle(SelectedPoint selectedPoint)
        {
            Circle circle = (Circle)this.CreateEntity(typeof(Circle));
            circle.SetCommonMode(selectedPoint.Layout, selectedPoint.Viewport, this.DesignPanel.ModelMode);
            circle.BasePoint = selectedPoint.Point;
            // MarkDiameter is halved and divided by the viewport scale; for example, diameter 12
            // at scale 2 gives radius 3. Every later offset in this method uses this scaled
            // radius.
            double tmpR = this.panel.MarkDiameter * 0.5 / selectedPoint.Viewport.Scale;
            circle.Radius = tmpR;
            circle.Normal = selectedPoint.Normal;
            circle.Vector = selectedPoint.Vector;
            circle.LayerID = this.GetLayerID();
            circle.PenColor = this.DesignPanel.Color;
            circle.PenWidth = this.DesignPanel.Width;
            circle.PenPattern = this.DesignPanel.Pattern;
            // A fresh group ID ties this mark's outline, dividers and texts together. Each one
            // receives it through CreateLine or CreateText.
            var groupID = this.GetNewGroupID();
            circle.GroupID = groupID;

            // Row counts other than 1, 2 or 3 match none of the branches, leaving only the outline
            // and the attached text.
            int lines = this.panel.LineCount;
            bool fit = this.panelFormat.IsTextFit;
            // A math circle that mirrors the entity, used only to intersect text edges while
            // fitting.
            var c = new ValleLia.Math.Circle()
            {
                Center = circle.BasePoint,
                Radius = circle.Radius,
                Normal = circle.Normal,
                Vector = circle.Vector,
            };
            if (lines == 1)
            {
                //1行の場合
                if (!string.IsNullOrEmpty(panel.LineText1))
                {
                    double tmpS = this.formatTextSize;
                    // A single row is centred on the picked point, because CreateText
                    // centre-aligns.
                    var text = CreateText(this.panel.LineText1, selectedPoint.Point, tmpS, selectedPoint, groupID);
                    //枠内に入り切らないときは小さくする
                    if (fit)
                    {
                        // GetEdge gives the text box corners. p[2]–p[3] is taken as the text
                        // length and p[2]–p[1] as its height.
                        var p = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p[2].Distance(p[3]);

                        double tmpD = circle.Diameter;
                        PointArray cross = c.GetCrossPoint(p[2], p[3]);
                        if (cross != null && cross.Count >= 2)
                        {
                            double len = p[2].Distance(p[1]);
                            Point cp1 = cross[1];
                            Point cp2 = cross[0];

                            var l = cp2.Distance(cp1);
                            if (l > len * 0.5)
                            {
                                tmpD = l;
                            }
                        }

                        // Fitting only ever shrinks text: FontRatio changes only when the
                        // available width is shorter than the text.
                        if (tmpD < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, tmpD, textLen);
                        }
                    }
                }
            }
            else if (lines == 2)
            {
                //2行の場合
                var p1v = selectedPoint.Vector * circle.Radius;
                // Horizontal divider through the centre, spanning the full diameter along the
                // picked Vector.
                var p1 = selectedPoint.Point + p1v;
                var p2v = selectedPoint.Vector * circle.Radius;
                var p2 = selectedPoint.Point - p2v;
                this.CreateLine(p1, p2, selectedPoint, groupID);

                //1行名
                if (!string.IsNullOrEmpty(panel.LineText1))
                {
                    // The upper row sits half a radius above the centre, in the middle of the top
                    // half.
                    var v = circle.YVector * (circle.Radius * 0.5);
                    var p = selectedPoint.Point + v;
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText1, p, tmpS, selectedPoint, groupID);
                    //枠内に入り切らないときは小さくする
                    if (fit)
                    {
                        var p3 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p3[2].Distance(p3[3]);

                        double tmpD = circle.Diameter;
                        PointArray cross = c.GetCrossPoint(p3[2], p3[3]);
                        if (cross != null && cross.Count >= 2)
                        {
                            double len = p3[2].Distance(p3[1]);
                            Point cp1 = cross[1];
                            Point cp2 = cross[0];

                            var l = cp2.Distance(cp1);
                            if (l > len * 0.5)
                            {
                                tmpD = l;
                            }
                        }

                        if (tmpD < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, tmpD, textLen);
                        }
                    }
                }
                //2行名
                if (!string.IsNullOrEmpty(panel.LineText2))
                {
                    var v = circle.YVector * (circle.Radius * 0.5);
                    // The lower row mirrors the upper one below the centre.
                    var p = selectedPoint.Point - v;
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText2, p, tmpS, selectedPoint, groupID);
                    //枠内に入り切らないときは小さくする
                    if (fit)
                    {
                        var p3 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p3[2].Distance(p3[3]);

                        double tmpD = circle.Diameter;
                        // For this lower row the chord is taken on box edge p[0]–p[1], while the
                        // text length is still measured on p[2]–p[3].
                        PointArray cross = c.GetCrossPoint(p3[0], p3[1]);
                        if (cross != null && cross.Count >= 2)
                        {
                            double len = p3[2].Distance(p3[1]);
                            Point cp1 = cross[1];
                            Point cp2 = cross[0];

                            var l = cp2.Distance(cp1);
                            if (l > len * 0.5)
                            {
                                tmpD = l;
                            }
                        }

                        if (tmpD < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, tmpD, textLen);
                        }
                    }
                }
            }
            else if (lines == 3)
            {
                //3行の場合
                var len = circle.Radius / 3.0;
                // asin(1/3) is about 19.47°, so points at ±angle and at 180∓angle lie a third of
                // the radius above or below the centre line. pm and p0 (at −199.47°, which is
                // 160.53°) form the upper divider, and p1 and p2 form the lower one. With R = 6
                // the dividers are at ±2.
                var angle = Angle.ToDegree(System.Math.Asin(len / circle.Radius));
                var pm = circle[angle];
                var angle2 = -angle;
                var p0 = circle[angle2 - 180];
                var p1 = circle[angle2];
                var p2 = circle[angle + 180];
                this.CreateLine(pm, p0, selectedPoint, groupID);
                this.CreateLine(p1, p2, selectedPoint, groupID);

                //1行名
                if (!string.IsNullOrEmpty(panel.LineText1))
                {
                    // The top and bottom rows sit D/3 = 2R/3 from the centre, midway between a
                    // divider at R/3 and the edge. With R = 6, rows at ±4 fall between dividers at
                    // ±2 and the edge at ±6.
                    var v = circle.YVector * (circle.Diameter / 3.0);
                    var p = selectedPoint.Point + v;
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText1, p, tmpS, selectedPoint, groupID);
                    //枠内に入り切らないときは小さくする
                    if (fit)
                    {
                        var p4 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p4[2].Distance(p4[3]);

                        double tmpD = circle.Diameter;
                        PointArray cross = c.GetCrossPoint(p4[2], p4[3]);
                        if (cross != null && cross.Count >= 2)
                        {
                            double len2 = p4[2].Distance(p4[1]);
                            Point cp1 = cross[1];
                            Point cp2 = cross[0];

                            var l = cp2.Distance(cp1);
                            if (l > len2 * 0.5)
                            {
                                tmpD = l;
                            }
                        }

                        if (tmpD < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, tmpD, textLen);
                        }
                    }
                }
                //2行名
                if (!string.IsNullOrEmpty(panel.LineText2))
                {
                    double tmpS = this.formatTextSize;
                    // The middle row is centred on the picked point, between the two dividers.
                    var text = CreateText(this.panel.LineText2, selectedPoint.Point, tmpS, selectedPoint, groupID);
                    // 枠内に入り切らないときは小さくする
                    if (fit)
                    {
                        var p4 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p4[2].Distance(p4[3]);

                        double tmpD = circle.Diameter;
                        PointArray cross = c.GetCrossPoint(p4[2], p4[3]);
                        if (cross != null && cross.Count >= 2)
                        {
                            double len2 = p4[2].Distance(p4[1]);
                            Point cp1 = cross[1];
                            Point cp2 = cross[0];

                            var l = cp2.Distance(cp1);
                            if (l > len2 * 0.5)
                            {
                                tmpD = l;
                            }
                        }

                        if (tmpD < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, tmpD, textLen);
                        }
                    }
                }
                //3行名
                if (!string.IsNullOrEmpty(panel.LineText3))
                {
                    var v = circle.YVector * (circle.Diameter / 3.0);
                    var p = selectedPoint.Point - v;
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText3, p, tmpS, selectedPoint, groupID);
                    //枠内に入り切らないときは小さくする
                    if (fit)
                    {
                        var p4 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p4[2].Distance(p4[3]);

                        double tmpD = circle.Diameter;
                        // The bottom row also intersects box edge p[0]–p[1], like the lower row in
                        // the two-row case.
                        PointArray cross = c.GetCrossPoint(p4[0], p4[1]);
                        if (cross != null && cross.Count >= 2)
                        {
                            double len2 = p4[2].Distance(p4[1]);
                            Point cp1 = cross[1];
                            Point cp2 = cross[0];

                            var l = cp2.Distance(cp1);
                            if (l > len2 * 0.5)
                            {
                                tmpD = l;
                            }
                        }

                        if (tmpD < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, tmpD, textLen);
                        }
                    }
                }
            }
            //添え文
            if (!string.IsNullOrEmpty(panel.AttachText))
            {
                Point zp = new Point();
                ValleLia.Drawing.Text.Alignment alignment;
                double mt = selectedPoint.Viewport.Scale;
                // zt is the attached text size in drawing units (AttachSize divided by the
                // viewport scale). It is compared with the radius to choose where the text goes.
                double zt = this.panelFormat.AttachSize / mt;
                if (zt > circle.Radius)
                {
                    // Text taller than the radius: the anchor is circle[-90] moved one radius
                    // along Vector, beside the circle's point at −90°, and the text hangs from it
                    // (LeftTop).
                    zp = circle[-90d];
                    var vz = circle.Vector * circle.Radius;
                    zp += vz;
                    alignment = ValleLia.Drawing.Text.Alignment.LeftTop;
                }
                else
                {
                    double mt2 = selectedPoint.Viewport.Scale;
                    double zt2 = this.panelFormat.AttachSize / mt2;
                    // Otherwise the anchor is the point on the circle R−zt below the centre line.
                    // For example, R = 6 and zt = 2 give asin(4/6) ≈ 41.8°, so circle[-41.8] is at
                    // about (4.47, −4), and the text stands on it (LeftBottom).
                    double zh = circle.Radius - zt2;
                    double za = Angle.ToDegree(System.Math.Asin(zh / circle.Radius));
                    zp = circle[-za];
                    alignment = ValleLia.Drawing.Text.Alignment.LeftBottom;
                }
                var text = CreateText(this.panel.AttachText, zp, this.panelFormat.AttachSize, selectedPoint, groupID);
                // CreateText centre-aligns by default, so alignment and base point are set again
                // here. The attached text keeps the format's left/right margin, while row texts
                // get none.
                text.BaseAlignment = alignment;
                text.BasePoint = zp;
                text.HorizontalMargin = this.panelFormat.Format.LeftRightMargin;
            }
        }

        /// <summary>
        /// 楕円形のマークを作成します。
        /// </summary>
        /// <param name="selectedPoint">選択点</param>
        private void CreateMarkEllipse(SelectedPoint selectedPoint)
        {
            //囲み線
            Ellipse ellipse = (Ellipse)this.CreateEntity(typeof(Ellipse));
            ellipse.SetCommonMode(selectedPoint.Layout, selectedPoint.Viewport, this.DesignPanel.ModelMode);
            ellipse.BasePoint = selectedPoint.Point;
            // Height and width are full axis lengths. They are halved and scaled into RadiusY and
            // RadiusX; for example, 20×40 at scale 2 gives radii 5 and 10.
            double tmpHR = this.panel.MarkHeight * 0.5 / selectedPoint.Viewport.Scale;
            ellipse.RadiusY = tmpHR;
            double tmpWR = this.panel.MarkWidth * 0.5 / selectedPoint.Viewport.Scale;
            ellipse.RadiusX = tmpWR;
            ellipse.Normal = selectedPoint.Normal;
            ellipse.Vector = selectedPoint.Vector;
            ellipse.LayerID = this.GetLayerID();
            ellipse.PenColor = this.DesignPanel.Color;
            ellipse.PenWidth = this.DesignPanel.Width;
            ellipse.PenPattern = this.DesignPanel.Pattern;
            var groupID = this.GetNewGroupID();
            ellipse.GroupID = groupID;

            int lines = this.panel.LineCount;
            bool fit = this.panelFormat.IsTextFit;
            // A math ellipse that mirrors the entity, used for edge intersections while fitting
            // and for the three-row dividers.
            var e = new ValleLia.Math.Ellipse()
            {
                Center = ellipse.BasePoint,
                YRadius = ellipse.RadiusY,
                XRadius = ellipse.RadiusX,
                Normal = ellipse.Normal,
                Vector = ellipse.Vector,
            };
            if (lines == 1)
            {
                //1行の場合
                if (!string.IsNullOrEmpty(panel.LineText1))
                {
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText1, selectedPoint.Point, tmpS, selectedPoint, groupID);
                    //枠内に入り切らないときは小さくする
                    if (fit)
                    {
                        // The fallback available width is the full X axis, 2·RadiusX.
                        double tmpD = ellipse.RadiusX * 2;
                        var p = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p[2].Distance(p[3]);
                        PointArray cross = e.GetCrossPoint(p[2], p[3]);
                        if (cross != null && cross.Count >= 2)
                        {
                            double len = p[2].Distance(p[1]);
                            Point cp1 = cross[1];
                            Point cp2 = cross[0];

                            var l = cp2.Distance(cp1);
                            if (l > len * 0.5)
                            {
                                tmpD = l;
                            }
                        }

                        if (tmpD < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, tmpD, textLen);
                        }
                    }
                }
            }
            else if (lines == 2)
            {
                //2行の場合
                var p1v = selectedPoint.Vector * ellipse.RadiusX;
                // Divider across the full X axis through the centre.
                var p1 = selectedPoint.Point + p1v;
                var p2v = selectedPoint.Vector * ellipse.RadiusX;
                var p2 = selectedPoint.Point - p2v;
                this.CreateLine(p1, p2, selectedPoint, groupID);

                //1行名
                if (!string.IsNullOrEmpty(panel.LineText1))
                {
                    // Rows sit at ±RadiusY/2, the middles of the upper and lower halves.
                    var v = ellipse.YVector * (ellipse.RadiusY * 0.5);
                    var p = selectedPoint.Point + v;
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText1, p, tmpS, selectedPoint, groupID);
                    //枠内に入り切らないときは小さくする
                    if (fit)
                    {
                        double tmpD = ellipse.RadiusX * 2;
                        var p3 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p3[2].Distance(p3[3]);
                        PointArray cross = e.GetCrossPoint(p3[2], p3[3]);
                        if (cross != null && cross.Count >= 2)
                        {
                            double len = p3[2].Distance(p3[1]);
                            Point cp1 = cross[1];
                            Point cp2 = cross[0];

                            var l = cp2.Distance(cp1);
                            if (l > len * 0.5)
                            {
                                tmpD = l;
                            }
                        }

                        if (tmpD < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, tmpD, textLen);
                        }
                    }
                }
                //2行名
                if (!string.IsNullOrEmpty(panel.LineText2))
                {
                    var v = ellipse.YVector * (ellipse.RadiusY * 0.5);
                    var p = selectedPoint.Point - v;
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText2, p, tmpS, selectedPoint, groupID);
                    //枠内に入り切らないときは小さくする
                    if (fit)
                    {
                        double tmpD = ellipse.RadiusX * 2;
                        var p3 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p3[2].Distance(p3[3]);
                        // The lower row intersects box edge p[0]–p[1], as in the circle builder.
                        PointArray cross = e.GetCrossPoint(p3[0], p3[1]);
                        if (cross != null && cross.Count >= 2)
                        {
                            double len = p3[2].Distance(p3[1]);
                            Point cp1 = cross[1];
                            Point cp2 = cross[0];

                            var l = cp2.Distance(cp1);
                            if (l > len * 0.5)
                            {
                                tmpD = l;
                            }
                        }

                        if (tmpD < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, tmpD, textLen);
                        }
                    }
                }
            }
            else if (lines == 3)
            {
                //3行の場合
                var pv = ellipse.Vector;
                // Three rows: a unit line along Vector through the centre is shifted up by
                // RadiusY/3, and its two intersections with the ellipse give the upper divider.
                Point p = selectedPoint.Point + pv;
                ValleLia.Math.Line line = new ValleLia.Math.Line(selectedPoint.Point, p);
                var pv2 = ellipse.YVector * (ellipse.RadiusY / 3);
                line.Move(pv2);

                PointArray cross = e.GetCrossPoint(line.S, line.E);
                Point p2 = cross[1];
                Point p1 = cross[0];
                this.CreateLine(p1, p2, selectedPoint, groupID);

                var pv3 = ellipse.YVector * (ellipse.RadiusY / -1.5);
                // Moving the same two points by −2·RadiusY/3 gives the lower divider at
                // −RadiusY/3. Because the ellipse is symmetric about its X axis, the moved points
                // still lie on it. With RadiusY 9, the dividers are at ±3.
                cross.Move(pv3);
                Point p4 = cross[1];
                Point p3 = cross[0];
                this.CreateLine(p3, p4, selectedPoint, groupID);

                //1行名
                if (!string.IsNullOrEmpty(panel.LineText1))
                {
                    // The outer rows sit at ±RadiusY/1.5 = ±2·RadiusY/3, between a divider and the
                    // edge. With RadiusY 9 they are at ±6.
                    var v = ellipse.YVector * (ellipse.RadiusY / 1.5);
                    var p7 = selectedPoint.Point + v;
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText1, p7, tmpS, selectedPoint, groupID);
                    //枠内に入り切らないときは小さくする
                    if (fit)
                    {
                        double tmpD = ellipse.RadiusX * 2;
                        var p8 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p8[2].Distance(p8[3]);
                        PointArray cross2 = e.GetCrossPoint(p8[2], p8[3]);
                        if (cross2 != null && cross2.Count >= 2)
                        {
                            double len = p8[2].Distance(p8[1]);
                            Point cp1 = cross2[1];
                            Point cp2 = cross2[0];

                            var l = cp2.Distance(cp1);
                            if (l > len * 0.5)
                            {
                                tmpD = l;
                            }
                        }

                        if (tmpD < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, tmpD, textLen);
                        }
                    }
                }
                //2行名
                if (!string.IsNullOrEmpty(panel.LineText2))
                {
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText2, selectedPoint.Point, tmpS, selectedPoint, groupID);
                    //枠内に入り切らないときは小さくする
                    if (fit)
                    {
                        double tmpD = ellipse.RadiusX * 2;
                        var p9 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p9[2].Distance(p9[3]);
                        PointArray cross2 = e.GetCrossPoint(p9[2], p9[3]);
                        if (cross2 != null && cross2.Count >= 2)
                        {
                            double len = p9[2].Distance(p9[1]);
                            Point cp1 = cross2[1];
                            Point cp2 = cross2[0];

                            var l = cp2.Distance(cp1);
                            if (l > len * 0.5)
                            {
                                tmpD = l;
                            }
                        }

                        if (tmpD < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, tmpD, textLen);
                        }
                    }
                }
                //3行名
                if (!string.IsNullOrEmpty(panel.LineText3))
                {
                    var v = ellipse.YVector * (ellipse.RadiusY / 1.5);
                    var p7 = selectedPoint.Point - v;
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText3, p7, tmpS, selectedPoint, groupID);
                    //枠内に入り切らないときは小さくする
                    if (fit)
                    {
                        double tmpD = ellipse.RadiusX * 2;
                        var p8 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p8[2].Distance(p8[3]);
                        PointArray cross2 = e.GetCrossPoint(p8[0], p8[1]);
                        if (cross2 != null && cross2.Count >= 2)
                        {
                            double len = p8[2].Distance(p8[1]);
                            Point cp1 = cross2[1];
                            Point cp2 = cross2[0];

                            var l = cp2.Distance(cp1);
                            if (l > len * 0.5)
                            {
                                tmpD = l;
                            }
                        }

                        if (tmpD < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, tmpD, textLen);
                        }
                    }
                }
            }
            //添え文
            if (!string.IsNullOrEmpty(panel.AttachText))
            {
                Point zp = new Point();
                ValleLia.Drawing.Text.Alignment alignment;
                double mt = selectedPoint.Viewport.Scale;
                double zt = this.panelFormat.AttachSize / mt;
                // Tall attached text: the anchor is the lower-right corner of the bounding box
                // (centre + RadiusX·Vector − RadiusY·YVector), and the text hangs from it
                // (LeftTop).
                if (zt > ellipse.RadiusY)
                {
                    zp = selectedPoint.Point;
                    var vz = ellipse.Vector * ellipse.RadiusX;
                    zp += vz;
                    var vy = ellipse.YVector * ellipse.RadiusY;
                    zp -= vy;
                    alignment = ValleLia.Drawing.Text.Alignment.LeftTop;
                }
                else
                {
                    // Otherwise a line along Vector is dropped by RadiusY−zt, and the first
                    // intersection it returns with the ellipse becomes the anchor, with the text
                    // standing on it.
                    var pz = ellipse.Vector;
                    Point p = selectedPoint.Point + pz;
                    ValleLia.Math.Line line = new ValleLia.Math.Line(selectedPoint.Point, p);
                    double mt2 = selectedPoint.Viewport.Scale;
                    double zt2 = this.panelFormat.AttachSize / mt2;
                    var pz2 = -(ellipse.YVector * (ellipse.RadiusY - zt2));
                    line.Move(pz2);
                    zp = e.GetCrossPoint(line.S, line.E)[0];
                    alignment = ValleLia.Drawing.Text.Alignment.LeftBottom;
                }
                var text = CreateText(this.panel.AttachText, zp, this.panelFormat.AttachSize, selectedPoint, groupID);
                text.BaseAlignment = alignment;
                text.BasePoint = zp;
                text.HorizontalMargin = this.panelFormat.Format.LeftRightMargin;
            }
        }

        /// <summary>
        /// カプセル形のマークを作成します。
        /// </summary>
        /// <param name="selectedPoint">選択点</param>
        private void CreateMarkCapsule(SelectedPoint selectedPoint)
        {
            int lines = this.panel.LineCount;
            var groupID = this.GetNewGroupID();
            bool fit = this.panelFormat.IsTextFit;

            // w is the larger of width and height, so the straight part is never negative.
            double w = this.panel.MarkWidth;
            if (panel.MarkWidth < panel.MarkHeight)
            {
                w = panel.MarkHeight;
            }
            // A helper rectangle for the straight middle part. Its height is the mark height in
            // drawing units. For example, a 30×10 mark at scale 1 gives a 20×10 middle and two end
            // arcs of radius 5, for a total length of 30.
            ValleLia.Math.Rectangle rect = new ValleLia.Math.Rectangle()
            {
                Center = selectedPoint.Point,
                Normal = selectedPoint.Normal,
                Vector = selectedPoint.Vector,
                Height = this.panel.MarkHeight / selectedPoint.Viewport.Scale,
            };
            // The width is set only when the mark is wider than it is tall; otherwise it keeps the
            // new rectangle's initial value.
            if (w > panel.MarkHeight)
            {
                double tmpW = w - panel.MarkHeight;
                rect.Width = tmpW / selectedPoint.Viewport.Scale;
            }
            // Edges 0–1 and 2–3 of the helper rectangle become the two straight sides.
            var end = rect.get_Edge(1);
            var start = rect.get_Edge(0);
            this.CreateLine(start, end, selectedPoint, groupID);
            var end2 = rect.get_Edge(3);
            var start2 = rect.get_Edge(2);
            this.CreateLine(start2, end2, selectedPoint, groupID);

            //左のマーク
            Arc arc1 = (Arc)this.CreateEntity(typeof(Arc));
            arc1.SetCommonMode(selectedPoint.Layout, selectedPoint.Viewport, this.DesignPanel.ModelMode);
            // The left cap is centred on the rectangle's left end. A 90° start with a 180° sweep
            // covers 90° to 270°.
            arc1.BasePoint = rect.Left;
            arc1.Normal = selectedPoint.Normal;
            arc1.Vector = selectedPoint.Vector;
            double tmpH = panel.MarkHeight * 0.5 / selectedPoint.Viewport.Scale;
            arc1.Radius = tmpH;
            arc1.StartAngle = 90;
            arc1.SweepAngle = 180;
            arc1.LayerID = this.GetLayerID();
            arc1.PenColor = this.DesignPanel.Color;
            arc1.PenWidth = this.DesignPanel.Width;
            arc1.PenPattern = this.DesignPanel.Pattern;
            arc1.GroupID = groupID;

            //右のマーク
            Arc arc2 = (Arc)this.CreateEntity(typeof(Arc));
            arc2.SetCommonMode(selectedPoint.Layout, selectedPoint.Viewport, this.DesignPanel.ModelMode);
            // The right cap covers 270° to 450°, the opposite half.
            arc2.BasePoint = rect.Right;
            arc2.Normal = selectedPoint.Normal;
            arc2.Vector = selectedPoint.Vector;
            double tmpH2 = panel.MarkHeight * 0.5 / selectedPoint.Viewport.Scale;
            arc2.Radius = tmpH2;
            arc2.StartAngle = 270;
            arc2.SweepAngle = 180;
            arc2.LayerID = this.GetLayerID();
            arc2.PenColor = this.DesignPanel.Color;
            arc2.PenWidth = this.DesignPanel.Width;
            arc2.PenPattern = this.DesignPanel.Pattern;
            arc2.GroupID = groupID;

            if (lines == 1)
            {
                //1行の場合
                if (!string.IsNullOrEmpty(panel.LineText1))
                {
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText1, selectedPoint.Point, tmpS, selectedPoint, groupID);
                    var p = text.GetEdge(text.OwnerDrawingSurface);
                    double textLen = p[2].Distance(p[3]);
                    double tmpW2 = rect.Width;
                    // Available width is the straight length plus the combined cap chord at the
                    // text's top edge. For end circles of height H, both caps together give
                    // √(H²−(2y)²). For a centred row, 2y is the text height. For example, H = 10,
                    // text 6, straight 20: √(100−36)+20 = 28.
                    double cross = GetCrossCapsuleLength(rect.Height, (formatTextSize / selectedPoint.Viewport.Scale)) + tmpW2;
                    // The edge is measured even when fitting is off; fit only guards the FontRatio
                    // change.
                    if (fit && cross < textLen)
                    {
                        text.FontRatio = this.GetRatio(text, cross, textLen);
                    }
                }
            }
            else if (lines == 2)
            {
                // The midpoints of arc1 and arc2 are their 180° and 0° points, so the divider runs
                // the whole capsule along the centre line.
                var p2 = arc1.MiddlePoint;
                var p1 = arc2.MiddlePoint;
                this.CreateLine(p2, p1, selectedPoint, groupID);

                //1行名
                if (!string.IsNullOrEmpty(panel.LineText1))
                {
                    // Rows sit at ±H/4, the middles of the two halves.
                    var v = rect.YVector * (rect.Height * 0.25);
                    var p = selectedPoint.Point + v;
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText1, p, tmpS, selectedPoint, groupID);
                    if (fit)
                    {
                        var p3 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p3[2].Distance(p3[3]);
                        double tmpR = rect.Height;
                        double tmpW2 = rect.Width;
                        // A row at H/4 has its top at H/4 + t/2, so 2y = t + H/2 is passed
                        // together with the full height H.
                        double cross = GetCrossCapsuleLength(tmpR, (formatTextSize / selectedPoint.Viewport.Scale) + (tmpR * 0.5)) + tmpW2;
                        if (cross < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, cross, textLen);
                        }
                    }
                }
                //2行名
                if (!string.IsNullOrEmpty(panel.LineText2))
                {
                    var v = rect.YVector * (rect.Height * 0.25);
                    var p = selectedPoint.Point - v;
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText2, p, tmpS, selectedPoint, groupID);
                    if (fit)
                    {
                        var p3 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p3[2].Distance(p3[3]);
                        double tmpR = rect.Height;
                        double tmpW2 = rect.Width;
                        double cross = GetCrossCapsuleLength(tmpR, (formatTextSize / selectedPoint.Viewport.Scale) + (tmpR * 0.5)) + tmpW2;
                        if (cross < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, cross, textLen);
                        }
                    }
                }
            }
            else if (lines == 3)
            {
                //3行の場合
                double r = rect.Height;
                // (r/3)/r is 1/3 for any size, so the angle is about 19.47° and the divider points
                // lie a third of the cap radius, H/6, off the centre line, the same split as the
                // circle. For example, H = 12 gives dividers at ±2 and rows at ±4.
                double angle = Angle.ToDegree(System.Math.Asin((r / 3.0) / r));
                var sp1 = arc1[180 - angle];
                var sp2 = arc2[angle];
                this.CreateLine(sp2, sp1, selectedPoint, groupID);
                var sp3 = arc1[angle + 180];
                var sp4 = arc2[-angle];
                this.CreateLine(sp4, sp3, selectedPoint, groupID);

                //1行名
                if (!string.IsNullOrEmpty(panel.LineText1))
                {
                    var v = rect.YVector * (rect.Height / 3.0);
                    var p = selectedPoint.Point + v;
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText1, p, tmpS, selectedPoint, groupID);
                    if (fit)
                    {
                        var p4 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p4[2].Distance(p4[3]);
                        double tmpR = rect.Height;
                        double tmpW2 = rect.Width;
                        // A top row at H/3 has its top edge at H/3 + t/2, which gives 2y = t +
                        // H/1.5.
                        double cross = GetCrossCapsuleLength(tmpR, (formatTextSize / selectedPoint.Viewport.Scale) + (tmpR / 1.5)) + tmpW2;
                        if (cross < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, cross, textLen);
                        }
                    }
                }
                //2行名
                if (!string.IsNullOrEmpty(panel.LineText2))
                {
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText2, selectedPoint.Point, tmpS, selectedPoint, groupID);
                    if (fit)
                    {
                        var p5 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p5[2].Distance(p5[3]);
                        double tmpW2 = rect.Width;
                        // The middle row is centred, so only the text height is passed.
                        double cross = GetCrossCapsuleLength(rect.Height, (formatTextSize / selectedPoint.Viewport.Scale)) + tmpW2;
                        if (cross < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, cross, textLen);
                        }
                    }
                }
                //3行名
                if (!string.IsNullOrEmpty(panel.LineText3))
                {
                    var v = rect.YVector * (rect.Height / 3.0);
                    var p = selectedPoint.Point - v;
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText3, p, tmpS, selectedPoint, groupID);
                    if (fit)
                    {
                        var p4 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p4[2].Distance(p4[3]);
                        double tmpR = rect.Height;
                        double tmpW2 = rect.Width;
                        double cross = GetCrossCapsuleLength(tmpR, (formatTextSize / selectedPoint.Viewport.Scale) + (tmpR / 1.5)) + tmpW2;
                        if (cross < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, cross, textLen);
                        }
                    }
                }
            }
            //添え文
            if (!string.IsNullOrEmpty(panel.AttachText))
            {
                Point zp = new Point();
                ValleLia.Drawing.Text.Alignment alignment;
                double mt = selectedPoint.Viewport.Scale;
                double tmpR = this.panelFormat.AttachSize / mt;
                // The attached text is placed as for the circle, using the right cap. If the text
                // exceeds the cap radius, it hangs from rectangle corner 3 shifted one cap radius
                // along Vector; otherwise it stands on the cap at R−zt below the centre line.
                if (tmpR > arc2.Radius)
                {
                    zp = rect.get_Edge(3);
                    var vz = arc2.Vector * arc2.Radius;
                    zp += vz;
                    alignment = ValleLia.Drawing.Text.Alignment.LeftTop;
                }
                else
                {
                    double mt2 = selectedPoint.Viewport.Scale;
                    double zt = this.panelFormat.AttachSize / mt2;
                    double zh = arc2.Radius - zt;
                    double za = Angle.ToDegree(System.Math.Asin(zh / arc2.Radius));
                    zp = arc2[-za];
                    alignment = ValleLia.Drawing.Text.Alignment.LeftBottom;
                }
                var text = CreateText(this.panel.AttachText, zp, this.panelFormat.AttachSize, selectedPoint, groupID);
                text.BaseAlignment = alignment;
                text.BasePoint = zp;
                text.HorizontalMargin = this.panelFormat.Format.LeftRightMargin;
            }
        }

        /// <summary>
        /// 四角形のマークを作成します。
        /// </summary>
        /// <param name="selectedPoint">選択点</param>
        private void CreateMarkCube(SelectedPoint selectedPoint)
        {
            // Rectangle outline. The dividers and texts below are placed symmetrically around the
            // picked point, so the code uses it as the rectangle's centre.
            Rectangle rect = (Rectangle)this.CreateEntity(typeof(Rectangle));
            rect.SetCommonMode(selectedPoint.Layout, selectedPoint.Viewport, this.DesignPanel.ModelMode);
            rect.BasePoint = selectedPoint.Point;
            // Sizes are divided by the viewport scale. Fitting compares the text against this
            // whole width, with no shape-dependent narrowing.
            rect.Width = this.panel.MarkWidth / selectedPoint.Viewport.Scale;
            rect.Height = this.panel.MarkHeight / selectedPoint.Viewport.Scale;
            rect.Normal = selectedPoint.Normal;
            rect.Vector = selectedPoint.Vector;
            rect.LayerID = this.GetLayerID();
            rect.PenColor = this.DesignPanel.Color;
            rect.PenWidth = this.DesignPanel.Width;
            rect.PenPattern = this.DesignPanel.Pattern;
            var groupID = this.GetNewGroupID();
            rect.GroupID = groupID;

            int lines = this.panel.LineCount;
            bool fit = this.panelFormat.IsTextFit;
            if (lines == 1)
            {
                //1行の場合
                if (!string.IsNullOrEmpty(panel.LineText1))
                {
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText1, selectedPoint.Point, tmpS, selectedPoint, groupID);
                    // The edge is measured even when fitting is off; fit only guards the FontRatio
                    // change.
                    var p = text.GetEdge(text.OwnerDrawingSurface);
                    double textLen = p[2].Distance(p[3]);
                    if (fit && rect.Width < textLen)
                    {
                        text.FontRatio = this.GetRatio(text, rect.Width, textLen);
                    }
                }
            }
            else if (lines == 2)
            {
                //2行の場合
                var p1v = selectedPoint.Vector * rect.Width * 0.5;
                // Divider across the full width through the centre, with rows at ±H/4.
                var p1 = selectedPoint.Point + p1v;
                var p2v = selectedPoint.Vector * rect.Width * 0.5;
                var p2 = selectedPoint.Point - p2v;
                this.CreateLine(p1, p2, selectedPoint, groupID);

                //1行名
                if (!string.IsNullOrEmpty(panel.LineText1))
                {
                    double tmpS = this.formatTextSize;
                    var v = rect.YVector * (rect.Height * 0.25);
                    var p = selectedPoint.Point + v;
                    var text = CreateText(this.panel.LineText1, p, tmpS, selectedPoint, groupID);
                    var p3 = text.GetEdge(text.OwnerDrawingSurface);
                    double textLen = p3[2].Distance(p3[3]);
                    if (fit && rect.Width < textLen)
                    {
                        text.FontRatio = this.GetRatio(text, rect.Width, textLen);
                    }
                }
                //2行名
                if (!string.IsNullOrEmpty(panel.LineText2))
                {
                    double tmpS = this.formatTextSize;
                    var v = rect.YVector * (rect.Height * 0.25);
                    var p = selectedPoint.Point - v;
                    var text = CreateText(this.panel.LineText2, p, tmpS, selectedPoint, groupID);
                    var p3 = text.GetEdge(text.OwnerDrawingSurface);
                    double textLen = p3[2].Distance(p3[3]);
                    if (fit && rect.Width < textLen)
                    {
                        text.FontRatio = this.GetRatio(text, rect.Width, textLen);
                    }
                }
            }
            else if (lines == 3)
            {
                //3行の場合
                var p1v = selectedPoint.Vector * rect.Width * 0.5;
                // p and p2 are the midpoints of the right and left sides. Shifting both by ±H/6
                // gives dividers that split the height into thirds. For example, height 12 gives
                // dividers at ±2 and rows at ±4 (H/3).
                var p = selectedPoint.Point + p1v;
                var p2v = selectedPoint.Vector * rect.Width * 0.5;
                var p2 = selectedPoint.Point - p2v;
                var p1v1 = rect.YVector * (rect.Height / 6.0);
                var pt3 = p + p1v1;
                var p1v2 = rect.YVector * (rect.Height / 6.0);
                var pt4 = p - p1v2;
                var p2v1 = rect.YVector * (rect.Height / 6.0);
                var pt5 = p2 + p2v1;
                var p2v2 = rect.YVector * (rect.Height / 6.0);
                var pt6 = p2 - p2v2;
                this.CreateLine(pt3, pt5, selectedPoint, groupID);
                this.CreateLine(pt4, pt6, selectedPoint, groupID);

                //1行名
                if (!string.IsNullOrEmpty(panel.LineText1))
                {
                    double tmpS = this.formatTextSize;
                    var v = rect.YVector * (rect.Height / 3.0);
                    var pt = selectedPoint.Point + v;
                    var text = CreateText(this.panel.LineText1, pt, tmpS, selectedPoint, groupID);
                    if (fit)
                    {
                        var p3 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p3[2].Distance(p3[3]);
                        if (rect.Width < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, rect.Width, textLen);
                        }
                    }
                }
                //2行名
                if (!string.IsNullOrEmpty(panel.LineText2))
                {
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText2, selectedPoint.Point, tmpS, selectedPoint, groupID);
                    if (fit)
                    {
                        var p3 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p3[2].Distance(p3[3]);
                        if (rect.Width < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, rect.Width, textLen);
                        }
                    }
                }
                //3行名
                if (!string.IsNullOrEmpty(panel.LineText3))
                {
                    double tmpS = this.formatTextSize;
                    var v = rect.YVector * (rect.Height / 3.0);
                    var pt = selectedPoint.Point - v;
                    var text = CreateText(this.panel.LineText3, pt, tmpS, selectedPoint, groupID);
                    if (fit)
                    {
                        var p3 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p3[2].Distance(p3[3]);
                        if (rect.Width < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, rect.Width, textLen);
                        }
                    }
                }
            }
            //添え文
            if (!string.IsNullOrEmpty(panel.AttachText))
            {
                // Created at the picked point only to receive the common settings, then
                // re-anchored at the rectangle's right-bottom point, hanging from it (LeftTop). No
                // size test is made here, unlike the curved shapes.
                var text = CreateText(this.panel.AttachText, selectedPoint.Point, this.panelFormat.AttachSize, selectedPoint, groupID);
                text.BaseAlignment = ValleLia.Drawing.Text.Alignment.LeftTop;
                var p = rect.RightBottomPoint;
                text.BasePoint = p;
                text.HorizontalMargin = this.panelFormat.Format.LeftRightMargin;
            }
        }

        /// <summary>
        /// 六角形のマークを作成します。
        /// </summary>
        /// <param name="selectedPoint">選択点</param>
        private void CreateMarkHexagonal(SelectedPoint selectedPoint)
        {
            RegularPolygon circle = (RegularPolygon)this.CreateEntity(typeof(RegularPolygon));
            circle.SetCommonMode(selectedPoint.Layout, selectedPoint.Viewport, this.DesignPanel.ModelMode);
            // Six corners. Radius is the circumscribed radius taken from MarkDiameter, so Diameter
            // runs corner to corner.
            circle.Corners = 6;
            circle.BasePoint = selectedPoint.Point;
            double tmpR = this.panel.MarkDiameter * 0.5 / selectedPoint.Viewport.Scale;
            circle.Radius = tmpR;
            circle.Normal = selectedPoint.Normal;
            circle.Vector = selectedPoint.Vector;
            circle.LayerID = this.GetLayerID();
            circle.PenColor = this.DesignPanel.Color;
            circle.PenWidth = this.DesignPanel.Width;
            circle.PenPattern = this.DesignPanel.Pattern;
            var groupID = this.GetNewGroupID();
            circle.GroupID = groupID;

            // h is the row text height in drawing units, used in every width formula below.
            double h = this.formatTextSize / selectedPoint.Viewport.Scale;
            int lines = this.panel.LineCount;
            bool fit = this.panelFormat.IsTextFit;
            if (lines == 1)
            {
                //1行の場合
                if (!string.IsNullOrEmpty(panel.LineText1))
                {
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText1, selectedPoint.Point, tmpS, selectedPoint, groupID);
                    //枠内に入り切らないときは小さくする
                    if (fit)
                    {
                        var p3 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p3[2].Distance(p3[3]);

                        // The width at height y of a hexagon with corners on the Vector axis is D
                        // − 2y·tan30°, and a centred row has 2y = h. For example, D = 20 and h = 3
                        // give 20 − 1.73 ≈ 18.27. Once h reaches the diameter, the full D is used.
                        double len = System.Math.Tan(Angle.ToRadian(30)) * h;
                        double tmpD = circle.Diameter - len;
                        if (h >= circle.Diameter)
                        {
                            tmpD = circle.Diameter;
                        }

                        if (tmpD < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, tmpD, textLen);
                        }
                    }
                }
            }
            else if (lines == 2)
            {
                //2行の場合
                var p1v = selectedPoint.Vector * circle.Radius;
                // The divider runs corner to corner along Vector, which is where the width
                // formulas assume the corners lie.
                var p1 = selectedPoint.Point + p1v;
                var p2v = selectedPoint.Vector * circle.Radius;
                var p2 = selectedPoint.Point - p2v;
                this.CreateLine(p1, p2, selectedPoint, groupID);

                //1行名
                if (!string.IsNullOrEmpty(panel.LineText1))
                {
                    // The row offset is half the apothem, R·sin60°/2, the middle of the upper
                    // half. For example, R = 10 gives an apothem of about 8.66 and a row at 4.33.
                    double tmpS = System.Math.Sin(Angle.ToRadian(60)) * (circle.Radius * 0.5);
                    var vx = circle.YVector * tmpS;
                    var px = selectedPoint.Point + vx;
                    double tmpS2 = this.formatTextSize;
                    var text = CreateText(this.panel.LineText1, px, tmpS2, selectedPoint, groupID);
                    //枠内に入り切らないときは小さくする
                    if (fit)
                    {
                        var p3 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p3[2].Distance(p3[3]);

                        // 2y = 2·offset + h puts y at the text's top edge. With R = 10 and h = 2:
                        // 10.66·tan30° ≈ 6.15, so the width is about 13.85. The full diameter is
                        // used once h reaches the radius.
                        double len2 = vx.Length() * 2 + h;
                        double len = System.Math.Tan(Angle.ToRadian(30)) * len2;
                        double tmpD = circle.Diameter - len;
                        if (h >= circle.Radius)
                        {
                            tmpD = circle.Diameter;
                        }

                        if (tmpD < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, tmpD, textLen);
                        }
                    }
                }
                //2行名
                if (!string.IsNullOrEmpty(panel.LineText2))
                {
                    double tmpS = System.Math.Sin(Angle.ToRadian(60)) * (circle.Radius * 0.5);
                    var vx = circle.YVector * tmpS;
                    var px = selectedPoint.Point - vx;
                    double tmpS2 = this.formatTextSize;
                    var text = CreateText(this.panel.LineText2, px, tmpS2, selectedPoint, groupID);
                    //枠内に入り切らないときは小さくする
                    if (fit)
                    {
                        var p3 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p3[2].Distance(p3[3]);

                        double len2 = vx.Length() * 2 + h;
                        double len = System.Math.Tan(Angle.ToRadian(30)) * len2;
                        double tmpD = circle.Diameter - len;
                        if (h >= circle.Radius)
                        {
                            tmpD = circle.Diameter;
                        }

                        if (tmpD < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, tmpD, textLen);
                        }
                    }
                }
            }
            else if (lines == 3)
            {
                //3行の場合
                var pvx = circle.Vector;
                // Three rows: the dividers sit at ±apothem/3 (R·sin60°/3). At that height the
                // hexagon's half-width is R − cos60°·R/3 = 5R/6. For example, R = 12 puts the
                // endpoints at (±10, ±3.46).
                double len = (circle.Radius / 3.0);
                double tmp = System.Math.Cos(Angle.ToRadian(60)) * len;
                var pv1 = pvx * (circle.Radius - tmp);
                var pvy = circle.YVector;
                double len2 = (circle.Radius / 3.0);
                double tmp3 = System.Math.Sin(Angle.ToRadian(60)) * len2;
                var pv2 = pvy * tmp3;
                var pv3 = -pv1 + pv2;
                var p3 = selectedPoint.Point + pv3;
                var pv4 = pv1 + pv2;
                var p4 = selectedPoint.Point + pv4;
                this.CreateLine(p4, p3, selectedPoint, groupID);

                var pv5 = -pv1 + pv2;
                // The lower divider is the upper one mirrored through the picked point.
                var p5 = selectedPoint.Point - pv5;
                var pv6 = pv1 + pv2;
                var p6 = selectedPoint.Point - pv6;
                this.CreateLine(p6, p5, selectedPoint, groupID);

                //1行名
                if (!string.IsNullOrEmpty(panel.LineText1))
                {
                    var pvy7 = circle.YVector;
                    // The outer rows sit at 2·apothem/3, written as sin60°·D/3. With R = 12 they
                    // are at ±6.93, between the divider at 3.46 and the edge at 10.39.
                    double sin = System.Math.Sin(Angle.ToRadian(60)) * (circle.Diameter / 3.0);
                    var pv7 = pvy7 * sin;
                    var p7 = selectedPoint.Point + pv7;
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText1, p7, tmpS, selectedPoint, groupID);
                    //枠内に入り切らないときは小さくする
                    if (fit)
                    {
                        var p8 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p8[2].Distance(p8[3]);

                        double length = pv7.Length() * 2 + h;
                        double tmp4 = System.Math.Tan(Angle.ToRadian(30)) * length;
                        double tmpD = circle.Diameter - tmp4;
                        // Full-diameter fallback once h reaches a third of the diameter.
                        if (h >= circle.Diameter / 3.0)
                        {
                            tmpD = circle.Diameter;
                        }

                        if (tmpD < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, tmpD, textLen);
                        }
                    }
                }
                //2行名
                if (!string.IsNullOrEmpty(panel.LineText2))
                {
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText2, selectedPoint.Point, tmpS, selectedPoint, groupID);
                    //枠内に入り切らないときは小さくする
                    if (fit)
                    {
                        var p8 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p8[2].Distance(p8[3]);

                        // The middle row is centred, so its width is D − h·tan30°.
                        double tmp4 = System.Math.Tan(Angle.ToRadian(30)) * h;
                        double tmpD = circle.Diameter - tmp4;
                        if (h >= circle.Diameter / 3.0)
                        {
                            tmpD = circle.Diameter;
                        }

                        if (tmpD < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, tmpD, textLen);
                        }
                    }
                }
                //3行名
                if (!string.IsNullOrEmpty(panel.LineText3))
                {
                    var pvy7 = circle.YVector;
                    double sin = System.Math.Sin(Angle.ToRadian(60)) * (circle.Diameter / 3.0);
                    var pv7 = pvy7 * sin;
                    var p7 = selectedPoint.Point - pv7;
                    double tmpS = this.formatTextSize;
                    var text = CreateText(this.panel.LineText3, p7, tmpS, selectedPoint, groupID);
                    //枠内に入り切らないときは小さくする
                    if (fit)
                    {
                        var p8 = text.GetEdge(text.OwnerDrawingSurface);
                        double textLen = p8[2].Distance(p8[3]);

                        double length = pv7.Length() * 2 + h;
                        double tmp4 = System.Math.Tan(Angle.ToRadian(30)) * length;
                        double tmpD = circle.Diameter - tmp4;
                        if (h >= circle.Diameter / 3.0)
                        {
                            tmpD = circle.Diameter;
                        }

                        if (tmpD < textLen)
                        {
                            text.FontRatio = this.GetRatio(text, tmpD, textLen);
                        }
                    }
                }
            }
            //添え文
            if (!string.IsNullOrEmpty(panel.AttachText))
            {
                Point zp = new Point();
                ValleLia.Drawing.Text.Alignment alignment;
                double mt = selectedPoint.Viewport.Scale;
                double zt = this.panelFormat.AttachSize / mt;
                // zr is half the distance between pass points 5 and 1. It plays the role the
                // radius plays in the circle version.
                Point p1 = circle.get_PassPoint(5);
                var pv1 = circle.get_PassPoint(1);
                double zr = pv1.Distance(p1) * 0.5;
                if (zt > zr)
                {
                    // Tall attached text: the anchor is zr below pass point 0 along YVector, and
                    // the text hangs from it (LeftTop).
                    zp = circle.get_PassPoint(0);
                    var vz = circle.YVector * zr;
                    zp -= vz;
                    alignment = ValleLia.Drawing.Text.Alignment.LeftTop;
                }
                else
                {
                    // Otherwise the anchor steps back from pass point 0 by zt2 = zr − zt along
                    // YVector and by zt2·tan30° along Vector, the same 30° slope as the fit
                    // formulas, and the text stands on it (LeftBottom).
                    double zt2 = zr - zt;
                    var pvx = circle.Vector;
                    double tmp = System.Math.Tan(Angle.ToRadian(30)) * zt2;
                    var pvy = circle.YVector * zt2;
                    var pv2 = pvx * tmp + pvy;
                    zp = circle.get_PassPoint(0) - pv2;
                    alignment = ValleLia.Drawing.Text.Alignment.LeftBottom;
                }
                var text = CreateText(this.panel.AttachText, zp, this.panelFormat.AttachSize, selectedPoint, groupID);
                text.BaseAlignment = alignment;
                text.BasePoint = zp;
                text.HorizontalMargin = this.panelFormat.Format.LeftRightMargin;
            }
        }

        /// <summary>
        /// 線を作成します。
        /// </summary>
        /// <param name="s">始点</param>
        /// <param name="e">終点</param>
        /// <param name="selectedPoint">選択点</param>
        /// <param name="groupID">グループID</param>
        private void CreateLine(Point s, Point e, SelectedPoint selectedPoint, uint groupID)
        {
            // Segments whose ends are near each other produce no entity at all.
            if (s.IsNear(e))
            {
                //近すぎて作図できないときはなにもしない
                return;
            }

            // Each divider takes layer, pen and group from the same sources as the outline.
            Line line = (Line)this.CreateEntity(typeof(Line));
            line.SetCommonMode(selectedPoint.Layout, selectedPoint.Viewport, this.DesignPanel.ModelMode);
            line.StartPoint = s;
            line.EndPoint = e;
            line.LayerID = this.GetLayerID();
            line.PenColor = this.DesignPanel.Color;
            line.PenWidth = this.DesignPanel.Width;
            line.PenPattern = this.DesignPanel.Pattern;
            line.GroupID = groupID;
        }

        /// <summary>
        /// 文字を作成します。
        /// </summary>
        /// <param name="str">文字列</param>
        /// <param name="p">位置</param>
        /// <param name="size">文字サイズ</param>
        /// <param name="selectedPoint">選択点</param>
        /// <param name="groupID">グループID</param>
        /// <returns>文字</returns>
        private Text CreateText(string str, Point p, double size, SelectedPoint selectedPoint, uint groupID)
        {
            // Builds every row text and the attached text with the common fields. Callers may then
            // change FontRatio, alignment, base point and margin.
            Text text = (Text)this.CreateEntity(typeof(Text));
            text.SetCommonMode(selectedPoint.Layout, selectedPoint.Viewport, this.DesignPanel.ModelMode);
            text.GroupID = groupID;
            text.StringFormat = str;
            text.TextType = DrawingType.Genko;
            text.BasePoint = p;
            text.Normal = selectedPoint.Normal;
            text.Vector = selectedPoint.Vector;
            text.LayerID = this.GetLayerID();
            if (selectedPoint?.Viewport != null && selectedPoint.Viewport.TransformScale != 0)
            {
                // StandardScale is the inverse of the first non-zero TransformScale, taken from
                // the viewport, then from the text's drawing surface, and otherwise 1. The zero
                // checks keep 1/x finite. For example, TransformScale 0.5 gives StandardScale 2.
                text.StandardScale = 1 / selectedPoint.Viewport.TransformScale;
            }
            else if (text.OwnerDrawingSurface != null && text.OwnerDrawingSurface.TransformScale != 0)
            {
                text.StandardScale = 1 / text.OwnerDrawingSurface.TransformScale;
            }
            else
            {
                text.StandardScale = 1;
            }
            text.PenColor = this.DesignPanel.Color;
            text.PenWidth = this.DesignPanel.Width;
            text.PenPattern = this.DesignPanel.Pattern;
            // Centred on the base point by default, so row texts centre on the points the builders
            // compute.
            text.BaseAlignment = ValleLia.Drawing.Text.Alignment.Center;
            text.Placement = ValleLia.Drawing.Text.Alignment.LeftBottom;
            text.Decoration = DecorationType.None;
            text.Lateral = false;
            text.HaveLine = false;
            text.ArrowType = EdgeMark.Type.Arrow;
            text.ArrowL = 10.0F;
            text.ArrowW = 5.0F;
            text.ArrowD = 5.0F;

            //フォーマット
            var formatSetting = this.panelFormat.Format;
            //フォントのサイズ
            text.Size = size;
            //背景
            text.Background = this.panelFormat.Background;
            //太字
            text.Bold = formatSetting.Bold;
            //斜体
            text.Italic = formatSetting.Italic;
            //フォント
            text.FontName = formatSetting.FamilyName;
            //倍率[％]
            text.FontRatio = formatSetting.Magnification;
            //間隔[mm]
            text.CharVacancy = formatSetting.Space;
            //文字行ピッチ[mm]
            text.LineVacancy = formatSetting.LineSpace;
            //余白[mm]
            text.HorizontalMargin = 0;
            // Margins start at zero, so GetRatio's margin terms are zero for row texts. Only the
            // attached text gets the format margin afterwards.
            text.VerticalMargin = 0;

            return text;
        }

        /// <summary>
        /// カプセルの横の長さを求めます
        /// </summary>
        /// <param name="r">半径</param>
        /// <param name="h">高さ</param>
        /// <returns>横の長さ</returns>
        private double GetCrossCapsuleLength(double r, double h)
        {
            // Returns √(r²−h²) when h is below r, and r unchanged otherwise. Callers pass the full
            // cap height as r and twice the text-top offset as h, which makes the result the
            // combined width of both caps at that height. For example, r = 10 with h = 8 gives 6,
            // and with h = 12 gives 10.
            double ret = r;
            if (r > h)
            {
                ret = System.Math.Sqrt(r * r - h * h);
            }
            return ret;
        }

        /// <summary>
        /// 文字サイズを比較して倍率を取得します
        /// </summary>
        /// <param name="text">文字</param>
        /// <param name="crossLen">交差する文字長</param>
        /// <param name="textLen">書き込む文字長</param>
        /// <returns>倍率</returns>
        private double GetRatio(Text text, double crossLen, double textLen)
        {
            // Removes from both lengths the parts that do not scale with FontRatio: the spacing
            // between n characters, (n−1)·CharVacancy, and the two horizontal margins.
            if (text.String.Length > 0)
            {
                double tmpL = (text.String.Length - 1);
                textLen -= (text.CharVacancy * tmpL);
                double tmpL2 = (text.String.Length - 1);
                crossLen -= (text.CharVacancy * tmpL2);
            }
            textLen -= (text.HorizontalMargin * 2.0);
            crossLen -= (text.HorizontalMargin * 2.0);

            if (text.FontRatio > 0)
            {
                // Dividing the measured length by the current FontRatio gives the length per unit
                // of ratio, so the result is in FontRatio's own units. For example, 5 characters,
                // spacing 1, ratio 1, text 40 and room 30 give (30−4)/(40−4) ≈ 0.72.
                textLen = textLen / text.FontRatio;
            }
            double ratio = crossLen / textLen;
            // A result of zero or less, as when spacing and margins exceed the room, is raised to
            // 0.01.
            if (ratio <= 0)
            {
                ratio = 0.01D;
            }
            return ratio;
        }

        #endregion
    }
}
