/*
 * Runs an interactive command that places a radius or diameter dimension on a circle, an arc or an
 * architectural base-line arc. It works in two stages. First the user picks the curve through
 * selectCircleEntity; OnSelectChangedEntity then reads the curve's center, normal and vector and
 * switches input to selectAngleOnPlane. While the angle is dragged, OnMoveAngleOnPlane calls
 * SetEntity to rebuild a preview Measure from the curve and the panel settings.
 * OnSelectAngleOnPlane rebuilds it once more, checks it, and either commits it with
 * FlushUpdateEntities or cancels it. The fields center, normal, vector and entity carry state
 * between these callbacks, so a curve must be picked before the angle callbacks use them.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Message = ValleLia.Application.Message;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;


namespace ValleLia.Commands.General
{
    /// <summary>
    /// 円・円弧を参照し、寸法線を作図するコマンド
    /// </summary>
    public class MeasureCircleCreate : Command
    {
        /// <summary>
        /// The same key is used to build the layer panel in OnInitialize and to correct the input
        /// layer in OnStart, so both refer to one initial layer setting.
        /// </summary>
        private const string LayerInitialKey = @"図形\寸法線\";
        /// <summary>
        /// Holds the picked curve. It is the selection passed to OnInitialize and is switched to
        /// single selection there, which is why later code reads only element 0.
        /// </summary>
        private SelectEntity selectCircleEntity;
        private MeasureCreatePanelTextFormat panelFormat;
        private MeasureCircleCreatePanelType panelType;
        private MeasureCreatePanelStyle panelStyle;
        private MeasureCreatePanelAffix panelAffix;
        /// <summary>
        /// Preview measure created by MakeMeasureEntity. It is reset to null after every commit,
        /// cancel or back step, so a non-null value means a pending preview exists.
        /// </summary>
        private ValleLia.Entities.General.Measure entity;
        /// <summary>
        /// Second input stage. OnSelectChangedEntity sets its plane around the picked center, and
        /// SetEntity adds its StartAngle to the dragged angle.
        /// </summary>
        private SelectAngleOnPlane selectAngleOnPlane = null;
        /// <summary>
        /// Center, normal and reference vector of the picked curve, filled by the GetCenter
        /// methods. Normal and vector also build the plane matrix for viewport picks in SetEntity.
        /// </summary>
        private Point center;
        private Point normal;
        private Point vector;
        /// <summary>
        /// Key of the sampling started from the text format panel. It is compared with GetSpuitKey
        /// so that a second click cancels that same sampling.
        /// </summary>
        private string spuitKey;
        /// <summary>
        /// Holds the text color and entity color shown in the design panel. SetPanelData copies its
        /// TextColor onto each measure.
        /// </summary>
        private DesignSubPanelMeasure designSubPanelMeasure;

        /// <summary>
        /// インスタンスを初期化する
        /// </summary>
        public MeasureCircleCreate()
            : base()
        {
        }

        /// <summary>
        /// メニュー状態の確認
        /// </summary>
        /// <param name="selectEntity">Entityの選別</param>
        /// <param name="status">メニュー状態</param>
        public static void OnCommandStatus(SelectEntity selectEntity, Tools.CommandStatus status)
        {
            // The command is disabled by default. It is enabled when nothing is pre-selected, or
            // when at least one selected entity is exactly an Arc, Circle or ArchiBaseLineArc. For
            // example, a line plus a circle enables it; only lines leaves it disabled.
            status.Enabled = false;
            if (selectEntity.Count > 0)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    // The exact GetType comparison does not match subclasses of these three types.
                    if (selectEntity[i].Entity.GetType() == typeof(ValleLia.Entities.General.Arc)
                        || selectEntity[i].Entity.GetType() == typeof(ValleLia.Entities.General.Circle)
                        || selectEntity[i].Entity.GetType() == typeof(ValleLia.Entities.Architecture.ArchiBaseLineArc))
                    {
                        status.Enabled = true;
                        break;
                    }
                }
            }
            else
            {
                status.Enabled = true;
            }
        }

        /// <summary>
        /// 初期化する
        /// </summary>
        /// <param name="cmd">コマンド文字列</param>
        /// <param name="args">パラメータ</param>
        /// <param name="selectEntity">事前選択図形</param>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Records whether the command started with a pre-selection. ObjectStart then decides
            // whether one finished dimension ends the command and whether OnEnd clears the
            // selection.
            int IsEntity;
            if (selectEntity.Count > 0)
                IsEntity = 1;
            else
                IsEntity = 0;

            this.ObjectStart = IsEntity == 1;
            selectCircleEntity = selectEntity;

            // The text format panel is created first because the style panel's constructor takes
            // it as an argument.
            var textFormatPanel = new MeasureCreatePanelTextFormat(null, this);
            panelFormat = textFormatPanel;
            panelStyle = new MeasureCreatePanelStyle(null, textFormatPanel, this);
            panelType = new MeasureCircleCreatePanelType();
            panelAffix = new MeasureCreatePanelAffix();

            // 入力レイヤを準備
            AddLayerPanel(LayerPanelValueType.LayerOnly, LayerInitialKey);

            // デザインパネル構築
            designSubPanelMeasure = new DesignSubPanelMeasure();
            // The text color is read from the stored parameter and defaults to 0 when none is
            // stored.
            designSubPanelMeasure.TextColors = Colors;
            string key = "MeasureCreate.TextColor";
            designSubPanelMeasure.TextColor = Parameters.GetInt16(key, 0);
            AddDesignPanel(null, designSubPanelMeasure, DesignPanelValueType.LineAndColor, true, true, true, false, true);

            panelStyle.SetAutoAdjustDragLineVisible(false);
            // パネルを追加
            AddPanel(panelType, 20);
            AddPanel(panelFormat, 20);
            AddPanel(panelStyle, 20);
            AddHeightPanel("Figure2D");
            AddPanel(panelAffix, 20);

            // This runs once, before the handler is attached, so the affix panel loads parameters
            // for whichever type is checked at start.
            OnTypeCheckChanged(null, EventArgs.Empty);

            panelFormat.TextSettingSpuitClicked += new EventHandler(OnTextSettingSpuitClicked);
            panelFormat.StyleDialogBeforeCreate += new EventHandler(OnStyleDialogBeforeCreate);
            // Because the handler is attached after the direct call, later switches between radius
            // and diameter reload the affix parameters through the same method.
            panelType.CheckChanged += new EventHandler(OnTypeCheckChanged);

            selectAngleOnPlane = new SelectAngleOnPlane();

            // Single selection limits the pick to one curve; every later access uses index 0.
            selectCircleEntity.SetSingleSelect();

            // Keeps this command object reachable at least until this point. The same call closes
            // most methods of the class.
            GC.KeepAlive((object)this);
            return true;
        }

        /// <summary>
        /// コマンドを開始する
        /// </summary>
        public override void OnStart()
        {
            // Prompts for the circle or arc. The same text is restored each time the command
            // returns to the first stage.
            this.OperationMessage = "寸法線を記入する円、または円弧を指定します";

            // Input starts on curve selection. OnSelectChangedEntity later moves it to the angle
            // picker.
            SelectItem = selectCircleEntity;
            // When the design panel color is 0, the layer color is shown as the entity color;
            // otherwise the panel's own color is shown.
            if (DesignPanel.Color == 0)
            {
                designSubPanelMeasure.EntityColor = DesignPanel.LayerColor;
            }
            else
            {
                designSubPanelMeasure.EntityColor = DesignPanel.Color;
            }

            // 入力レイヤを補正する
            this.SetLayerInitial(LayerInitialKey);
        }

        /// <summary>
        /// コマンドを終了する
        /// </summary>
        public override void OnEnd()
        {
            // The selection is cleared only for a command started without pre-selection; a
            // pre-selection is left in place.
            if (ObjectStart == false)
            {
                // 選択を解除
                selectCircleEntity.Clear();
            }

            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// 次の入力がある状態にする。
        /// </summary>
        public override void OnEnter()
        {
            // Confirming with no curve selected ends the command, but only when it started without
            // pre-selection. With a curve selected, this does nothing.
            if (ObjectStart == false)
            {
                // 選択
                SelectEntity selectStartEntity = selectCircleEntity;
                if (selectStartEntity != null)
                {
                    if (0 == selectStartEntity.Count)
                    {
                        // 開始図形が存在しないので、作図要素の選択が終了したことになる
                        CommandEnd();
                    }
                }
            }
        }

        /// <summary>
        /// 次の入力がある状態にするか調べる
        /// </summary>
        /// <param name="status">ボタン状態</param>
        public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
        {
            // Enter is enabled only without pre-selection, while curve selection is the active
            // input and nothing is selected. This is the same case in which OnEnter ends the
            // command.
            bool Flag;
            if (ObjectStart == false)
            {
                // 選択
                SelectEntity selectStartEntity = selectCircleEntity;
                if (SelectItem == selectStartEntity)
                {
                    if (0 == selectStartEntity.Count)
                    {
                        Flag = true;
                    }
                    else
                    {
                        Flag = false;
                    }
                }
                else
                {
                    Flag = false;
                }
            }
            else
            {
                Flag = false;
            }

            status.Enabled = Flag;
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// 戻る
        /// </summary>
        public override void OnBack()
        {
            // Any preview is dropped first. In the angle stage of a command without pre-selection,
            // back returns to curve selection. Otherwise it undoes the last committed dimension if
            // any were flushed, or ends the command when nothing has been committed.
            CancelUpdateEntities();

            if (ObjectStart == false)
            {
                SelectAngleOnPlane selectAngleOnPlane = this.selectAngleOnPlane;
                if (SelectItem == selectAngleOnPlane)
                {
                    // The preview reference and the picked curve are both cleared, so the next
                    // pick starts from an empty state.
                    entity = null;

                    selectCircleEntity.Clear();
                    SelectItem = selectCircleEntity;

                    this.OperationMessage = "寸法線を記入する円、または円弧を指定します";
                    return;
                }
            }

            // FlushCount greater than 0 means OnSelectAngleOnPlane has committed something, so
            // back undoes that instead of ending.
            if (FlushCount > 0)
            {
                entity = null;

                Undo();
            }
            else
            {
                // ReSelectOnEnd is set before CommandEnd so it is in effect when the command ends.
                ReSelectOnEnd = true;

                // 終了する
                CommandEnd();
            }
        }

        /// <summary>
        /// 戻れる状態になっているか調べる
        /// </summary>
        /// <param name="status">ボタン状態</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // 可
            status.Enabled = true;

            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// 作図モード、尺度モードが変更された
        /// </summary>
        public override void OnModeChanged()
        {
            // The format panel handles the new mode first. The selection is then cleared and any
            // preview cancelled and redrawn away.
            panelFormat.OnModeChanged();

            // 選択解除する
            selectCircleEntity.Clear();

            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary>
        /// 図形が選択された
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            // Only the first selected entity is read. Its EntityType string chooses which reader
            // fills center, normal and vector. The three strings match the types OnSelectingEntity
            // accepts; if none matches, the fields keep their previous values.
            if (selectCircleEntity.Count >= 1)
            {
                string strclass;

                string strCenterArc = "General.Arc.Arc";//アーク
                if (selectCircleEntity[0].Entity.EntityType == strCenterArc)
                {
                    GetCenterArc(selectCircleEntity[0].Entity);
                }

                string strCenterCircle = "General.Circle.Circle";//円
                if (selectCircleEntity[0].Entity.EntityType == strCenterCircle)
                {
                    GetCenterCircle(selectCircleEntity[0].Entity);
                }

                strclass = "Architecture.ArchiBaseLineArc.ArchiBaseLineArc";//建築用アーク

                if (selectCircleEntity[0].Entity.EntityType == strclass)
                {
                    GetCenterArchiBaseLineArc(selectCircleEntity[0].Entity);
                }

                this.OperationMessage = "寸法線を記入する角度を指定します";

                Point selectPoint = selectCircleEntity[0].SelectPaperPoint;

                // For a curve picked through a viewport, the angle plane gets the curve's stored
                // normal and vector. Otherwise it gets the Z and X axis vectors in those same
                // argument positions. Both cases use start angle 0 and the range -π to π.
                if (selectCircleEntity[0].Viewport != null)
                {
                    //ビューポート取得

                    selectAngleOnPlane.SetPlane(
                        DrawingMode,
                        this.center,
                        normal,
                        vector,
                        0,
                        SelectAngleOnPlane.AngleRangeMode.MinusPiToPi);//-Pi~Pi
                }
                else
                {
                    //xy平面取得
                    Point ay = Point.XVector;
                    Point ax = Point.ZVector;
                    selectAngleOnPlane.SetPlane(
                        DrawingMode,
                        center,
                        ax,
                        ay,
                        0.0,
                        SelectAngleOnPlane.AngleRangeMode.MinusPiToPi);//-Pi~Pi
                }
                // Switches the active input to the angle picker, whose move, leave and select
                // callbacks follow below.
                SelectItem = this.selectAngleOnPlane;
            }
        }


        /// <summary>
        /// 平面付き角度が移動した
        /// </summary>
        /// <param name="tempItem">ドラッグ情報</param>
        public override void OnMoveAngleOnPlane(SelectedAngleOnPlane tempItem)
        {
            // While a curve is selected, each move rebuilds the preview for the current angle.
            // SetEntity cancels the previous preview first, so at most one exists. If the
            // selection was lost, the preview is removed and input falls back to curve selection.
            if (selectCircleEntity.Count >= 1)
            {
                SetEntity(this.selectCircleEntity[0], tempItem);

                Invalidate();
            }
            else
            {
                // 存在したら、削除する
                if (entity != null)
                {
                    CancelUpdateEntities();
                    entity = null;
                    Invalidate();
                }

                // 選択解除する
                this.selectCircleEntity.Clear();
                this.SelectItem = this.selectCircleEntity;

                this.OperationMessage = "寸法線を記入する円、または円弧を指定します";
            }
        }

        /// <summary>
        /// 平面付き角度が離れた
        /// </summary>
        public override void OnLeaveAngleOnPlane()
        {
            // 存在したら、削除する
            if (entity != null)
            {
                // Leaving the angle input discards the preview and redraws, so no stale dimension
                // stays on screen.
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary>
        /// 平面付き角度が選択された
        /// </summary>
        /// <param name="item">選択情報</param>
        public override void OnSelectAngleOnPlane(SelectedAngleOnPlane item)
        {
            if (selectCircleEntity.Count >= 1)
            {
                // 高さの基準階
                string baseFloor = "";
                // The base floor stays empty when height input is disabled. Nothing is created
                // unless CheckLayerIDAndFloor returns 0 for it.
                if (this.HeightPanel.IsEnabledHeight)
                {
                    baseFloor = this.HeightPanel.BaseFloor;
                }

                if (this.CheckLayerIDAndFloor(baseFloor) == 0)
                {
                    // 情報作成
                    this.SetEntity(this.selectCircleEntity[0], item);

                    // CheckEntity rejects a missing measure, a near-zero length or failing
                    // parameters. Only a measure that passes is committed, and its affix is then
                    // registered to the pin list; otherwise the pending update is cancelled.
                    if (this.CheckEntity())
                    {
                        this.FlushUpdateEntities();

                        this.panelAffix.RegistToPinList();
                    }
                    else
                    {
                        this.CancelUpdateEntities();
                    }

                    // After a commit or a cancel, input returns to curve selection so several
                    // dimensions can be placed in a row. A command started from a pre-selection
                    // ends after one.
                    entity = null;
                    Invalidate();

                    // 選択解除する
                    this.selectCircleEntity.Clear();
                    this.SelectItem = this.selectCircleEntity;

                    this.OperationMessage = "寸法線を記入する円、または円弧を指定します";

                    // 事前選択で開始した場合、終了する
                    if (this.ObjectStart == true)
                    {
                        this.CommandEnd();
                    }
                }
            }
            else
            {
                // 存在したら、削除する
                if (entity != null)
                {
                    // With no curve selected, only the preview is removed; input stays where it
                    // is.
                    CancelUpdateEntities();
                    entity = null;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// 図形を参照できるか
        /// </summary>
        /// <param name="entity">図形</param>
        /// <returns>true:可能</returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {

            // Picks are filtered by EntityType string. The same three types handled by
            // OnSelectChangedEntity and SetEntity are accepted; any other type returns false.
            string strCenterArc = "General.Arc.Arc";//アーク
            if (entity.EntityType == strCenterArc)
            {
                GC.KeepAlive((object)this);
                return true;
            }

            string strCenterCircle = "General.Circle.Circle";//円
            if (entity.EntityType == strCenterCircle)
            {
                GC.KeepAlive((object)this);
                return true;
            }

            string strclass = "Architecture.ArchiBaseLineArc.ArchiBaseLineArc";//建築用アーク

            if (entity.EntityType == strclass)
            {
                GC.KeepAlive((object)this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// スポイトする図形にできるか
        /// </summary>
        /// <param name="key">スポイト</param>
        /// <param name="entity">図形</param>
        /// <returns>true:可能</returns>
        public override bool OnSpuitingEntity(string key, DbEntity entity)
        {
            // Any Measure or AngleMeasure can be sampled; the key is not checked here.
            if (entity as Measure != null)
            {
                return true;
            }
            else if ((((entity as AngleMeasure) == null) ? 0 : 1) != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// スポイトされた
        /// </summary>
        /// <param name="key">スポイト</param>
        /// <param name="entity">図形</param>
        public override void OnSpuitedEntity(string key, DbEntity entity)
        {
            // Only the TextSetting key copies values. Text format comes from a Measure, or else
            // from an AngleMeasure. The format object is read, changed and assigned back, so the
            // panel receives the whole setting at once.
            if (key == "TextSetting")
            {
                Measure measure = entity as Measure;
                if (measure != null)
                {
                    var format = panelFormat.Format;
                    format.FamilyName = measure.FontName;
                    format.TextSize = measure.FontSize;
                    format.Magnification = measure.FontRatio;
                    format.Bold = measure.Bold;
                    format.Italic = measure.Italic;
                    format.Space = measure.CharVacancy;
                    format.TopBottomMargin = measure.VerticalMargin;
                    panelFormat.Format = format;
                    panelFormat.Background = measure.Background;
                    panelFormat.StandardScale = measure.StandardScale;
                    panelFormat.Billboard = measure.Billboard;
                }
                else
                {
                    AngleMeasure angleMeasure = entity as AngleMeasure;
                    if (angleMeasure != null)
                    {
                        var format = this.panelFormat.Format;
                        format.FamilyName = angleMeasure.FontName;
                        format.TextSize = angleMeasure.FontSize;
                        format.Magnification = angleMeasure.FontRatio;
                        format.Bold = angleMeasure.Bold;
                        format.Italic = angleMeasure.Italic;
                        format.Space = angleMeasure.CharVacancy;
                        format.TopBottomMargin = angleMeasure.VerticalMargin;
                        this.panelFormat.Format = format;
                        this.panelFormat.Background = angleMeasure.Background;
                        this.panelFormat.StandardScale = angleMeasure.StandardScale;
                        this.panelFormat.Billboard = angleMeasure.Billboard;
                    }
                }

                // The style is copied in a second pass with the same type test. ShowZero and
                // ShowComma are copied only from a Measure; for an AngleMeasure they keep the
                // panel's current values.
                if (measure != null)
                {
                    MeasureStyleSetting setting = this.panelStyle.Style;
                    // The entity stores arrow types as numbers, so they are cast to EdgeMark.Type
                    // and turned into enum names. SetPanelData reverses this with ToEnum. Arrow
                    // sizes pass through Calc.Round.
                    setting.ArrowType1 = ((Drawing.EdgeMark.Type)measure.ArrowTypeS).ToString();
                    setting.ArrowType2 = ((Drawing.EdgeMark.Type)measure.ArrowTypeE).ToString();
                    setting.ArrowLength = Calc.Round(measure.ArrowL);
                    setting.ArrowWidth = Calc.Round(measure.ArrowW);
                    setting.ArrowDiameter = Calc.Round(measure.ArrowD);
                    setting.DigitNumber = measure.DigitNumber;
                    setting.ShowZero = measure.TextShowZero;
                    // ShowComma is the inverse of TextCommaOff: a measure with commas turned off
                    // unchecks it.
                    setting.ShowComma = !measure.TextCommaOff;
                    setting.Offset = measure.Offset;
                    setting.Gap = measure.Gap;
                    this.panelStyle.Style = setting;
                    // The format panel receives the same setting. SetPanelData later reads the
                    // base position from it.
                    this.panelFormat.MeasureStyle = setting;
                }
                else
                {
                    AngleMeasure angleMeasure = entity as AngleMeasure;
                    if (angleMeasure != null)
                    {
                        MeasureStyleSetting setting = this.panelStyle.Style;
                        setting.ArrowType1 = ((Drawing.EdgeMark.Type)angleMeasure.ArrowTypeS).ToString();
                        setting.ArrowType2 = ((Drawing.EdgeMark.Type)angleMeasure.ArrowTypeE).ToString();
                        setting.ArrowLength = Calc.Round(angleMeasure.ArrowL);
                        setting.ArrowWidth = Calc.Round(angleMeasure.ArrowW);
                        setting.ArrowDiameter = Calc.Round(angleMeasure.ArrowD);
                        setting.DigitNumber = angleMeasure.DigitNumber;
                        setting.Offset = angleMeasure.Offset;
                        setting.Gap = angleMeasure.Gap;
                        this.panelStyle.Style = setting;
                        this.panelFormat.MeasureStyle = setting;
                    }
                }
            }

            // The sampling button is unchecked whatever the key or entity type, so its state
            // follows the end of sampling.
            panelFormat.TextSettingSpuitChecked = false;
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// スポイトを終了した
        /// </summary>
        /// <param name="key">スポイト</param>
        public override void OnCancelSpuitEntity(string key)
        {
            // A cancelled sampling also unchecks the button, matching the check set in
            // OnTextSettingSpuitClicked.
            panelFormat.TextSettingSpuitChecked = false;
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// コンテキスト画面が表示された
        /// </summary>
        /// <param name="contextForm">コンテキスト画面</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // Builds the context panel from new type, format and affix controls initialised from
            // the live panels. They appear in the order type, format, height, affix, with
            // separators between them.
            ContextPanel panel = new ContextPanel();

            var type = new MeasureCircleCreatePanelType();
            type.InitContextPanel(this.panelType);
            panel.AddControl(type);
            panel.AddSeparator();

            var format = new MeasureCreateContext(this);
            format.InitContextPanel(
                this.panelFormat,
                this.panelStyle,
                null);
            format.HideMeasureCircleDisusedControls();
            panel.AddControl(format);
            panel.AddSeparator();

            // 高さパネル
            this.AddHeightPanelToContextPanel(panel);
            panel.AddSeparator();

            var affix = new MeasureCreatePanelAffix();
            affix.InitContextPanel(contextForm, this.panelAffix);
            panel.AddControl(affix);

            contextForm.Panel = panel;
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// オプション設定が変更された
        /// </summary>
        public override void OnOptionSettingsChanged()
        {
            // The call is forwarded only when the style panel exists.
            if (this.panelStyle != null)
            {
                this.panelStyle.OnOptionSettingsChanged();
            }

            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// 選択円から 円の中心・法線ベクトルを取得する
        /// </summary>
        /// <param name="entity"></param>
        void GetCenterCircle(DbEntity entity)
        {
            // Fills center, normal and vector from a Circle's CenterPoint, Normal and Vector. For
            // any other entity the fields stay unchanged.
            var circle = entity as ValleLia.Entities.General.Circle;
            if (circle != null)
            {
                center = circle.CenterPoint;
                normal = circle.Normal;
                vector = circle.Vector;
            }
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// 円弧該当
        /// </summary>
        /// <param name="entity"></param>
        void GetCenterArc(DbEntity entity)
        {
            // Fills center, normal and vector from an Arc in the same way as for a circle.
            var arc = entity as ValleLia.Entities.General.Arc;
            if (arc != null)
            {
                center = arc.CenterPoint;
                normal = arc.Normal;
                vector = arc.Vector;
            }
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// 建築用アーク対応
        /// </summary>
        /// <param name="entity"></param>
        void GetCenterArchiBaseLineArc(DbEntity entity)
        {
            // Fills center, normal and vector from an ArchiBaseLineArc in the same way as for a
            // circle.
            var archiArc = entity as ArchiBaseLineArc;
            if (archiArc != null)
            {
                center = archiArc.CenterPoint;
                normal = archiArc.Normal;
                vector = archiArc.Vector;
            }
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// 情報を更新する
        /// </summary>
        /// <param name="circleEntity">円</param>
        /// <param name="angleOnPlane">平面付き角度</param>
        void SetEntity(SelectedEntity circleEntity, SelectedAngleOnPlane angleOnPlane)
        {
            // Discards the previous preview and rebuilds it. A math circle is filled from
            // whichever of the three curve types the entity is. If it is none of them, nothing is
            // built and entity stays null.
            CancelUpdateEntities();

            entity = null;
            DbEntity dbEntity = circleEntity.Entity;
            ValleLia.Entities.General.Circle circle = dbEntity as ValleLia.Entities.General.Circle;
            ValleLia.Entities.General.Arc arc = dbEntity as ValleLia.Entities.General.Arc;
            ValleLia.Entities.Architecture.ArchiBaseLineArc archiArc = dbEntity as ValleLia.Entities.Architecture.ArchiBaseLineArc;
            ValleLia.Math.Circle ellipse = new ValleLia.Math.Circle();

            if (circle != null)
            {
                // The math circle uses BasePoint as its center, while the GetCenter readers use
                // CenterPoint.
                ellipse.Center = circle.BasePoint;
                ellipse.Normal = circle.Normal;
                ellipse.Vector = circle.Vector;
                ellipse.Radius = circle.Radius;
            }

            if (arc != null)
            {
                ellipse.Center = arc.BasePoint;
                ellipse.Normal = arc.Normal;
                ellipse.Vector = arc.Vector;
                ellipse.Radius = arc.Radius;
            }
            
            if (archiArc != null)
            {
                ellipse.Center = archiArc.BasePoint;
                ellipse.Normal = archiArc.Normal;
                ellipse.Vector = archiArc.Vector;
                ellipse.Radius = archiArc.Radius;
            }

            if (circle != null || arc != null || archiArc != null)
            {
                // The dragged angle is relative to the picker's start angle, so the two are added.
                // The X unit ray is then rotated about Z by the total; for example, a total of π/2
                // turns it a quarter turn.
                double startAngle = selectAngleOnPlane.StartAngle;

                startAngle = angleOnPlane.Angle + startAngle;

                Point rayO = Point.XVector;
                Point rayZ = Point.ZVector;

                Matrix rotate = Matrix.RotationZ(startAngle);

                rayO *= rotate;

                Point normal = new Point();
                // For a viewport pick, the ray and the Z axis are transformed by the matrix built
                // from the stored normal and vector, and the viewport's normal is used for
                // comparison. Otherwise the ray stays in XY and Z is used.
                if (circleEntity.Viewport != null)
                {
                    // 図面空間
                    Matrix ltw = Matrix.FromPlane(this.normal, this.vector);

                    rayO *= ltw;

                    Matrix ltwZ = Matrix.FromPlane(this.normal, this.vector);

                    rayZ *= ltwZ;
                    normal = circleEntity.Viewport.Normal;
                }
                else
                {
                    // 図形空間
                    normal = Point.ZVector;
                }

                // Only when the curve normal is not exactly 90 degrees from that comparison normal
                // is anything built. The ray end is projected onto the circle along rayZ, and its
                // angle on the circle is normalised with Revise360. Otherwise entity stays null
                // and CheckEntity later rejects it.
                if (Point.Angle(ellipse.Normal, normal) != 90.0)
                {
                    //直線と円の交点を求め、交点から角度を求める
                    Point i = ellipse.Center + rayO;
                    //正射影
                    Point correctPoint = ellipse.Project(i, rayZ);
                    //直線の角度
                    double angle0 = Math.Angle.Revise360(ellipse.GetAngle(correctPoint));

                    // 測長データを作成する
                    Point point1 = ellipse.GetPointInCircumference(angle0);

                    // Drag-point link names are OnXline for an architectural arc and OnLine
                    // otherwise, followed by the angle in brackets, for example OnLine[30].
                    string className = "OnLine";
                    if (archiArc != null)
                    {
                        className = "OnXline";
                    }

                    // Diameter puts both ends on the circumference 180 degrees apart. With angle0
                    // = 30, angle1 = 210: the measure runs from the point at 30 to the point at
                    // 210. When linking is on, drag point 0 is linked to 210 and drag point 1 to
                    // 30.
                    if (this.panelType.IsDiameter)
                    {
                        var angle1 = Math.Angle.Revise360(angle0 + 180);
                        // 直径
                        Point point2 = ellipse.GetPointInCircumference(angle1);
                        MakeMeasureEntity(circleEntity, ellipse.Normal, point1, point2);

                        if (panelStyle.LinkEntity == true)
                        {
                            entity.AddLink_DragPoint0(circleEntity.Entity, className + "[" + angle1 + "]");
                            entity.AddLink_DragPoint1(circleEntity.Entity, className + "[" + angle0 + "]");
                        }
                    }
                    else
                    {
                        // 半径
                        MakeMeasureEntity(circleEntity, ellipse.Normal, point1, ellipse.Center);

                        if (panelStyle.LinkEntity == true)
                        {
                            entity.AddLink_DragPoint0(circleEntity.Entity, "CenterPoint");
                            entity.AddLink_DragPoint1(circleEntity.Entity, className + "[" + angle0 + "]");
                        }
                    }
                    
                    // Full-width text settings are applied only when linking is on. With linking
                    // off, WHMode is not set here.
                    if (this.panelStyle.LinkEntity == true)
                    {
                        // 全角文字にするかどうか確認
                        if (this.panelFormat.WHChecked == true)
                        {
                            this.entity.WHMode = true; // 全角文字
                            this.entity.WordwrapInWH = panelFormat.WordwrapInWH; // 折り返しあり
                            this.entity.LineVacancyInWH = panelFormat.LineVacancyInWH; // 折り返し間隔
                            this.entity.BasePositionInWHWordwrap = panelFormat.BasePositionWH; // 折り返し位置
                            this.entity.UpdateWHInformation(); // 必ず実行しておく。
                        }
                        else
                        {
                            this.entity.WHMode = false; // 全角文字
                        }
                    }
                }
            }
            GC.KeepAlive((object)this); 
        }

        /// <summary>
        /// 寸法線を作る
        /// </summary>
        /// <param name="circleEntity">円</param>
        /// <param name="normal">法線</param>
        /// <param name="p1">始点</param>
        /// <param name="p2">終点</param>
        /// <returns>処理の成否</returns>
        bool MakeMeasureEntity(SelectedEntity circleEntity, Point normal, Point p1, Point p2)
        {
            // The measure is created and stored in the entity field before anything else is set,
            // so the preview exists even if SetPanelData later returns false.
            bool ret = true;

            // 図形を作る
            ValleLia.Entities.General.Measure entity = (ValleLia.Entities.General.Measure)this.CreateEntity(typeof(ValleLia.Entities.General.Measure));

            this.entity = entity;

            // ドラッグ点は非表示
            entity.HideDrag0 = true;
            entity.HideDrag1 = true;

            // 共通モード設定
            string heightKey;

            // ret is still true here, so this only tests whether height is enabled. The base floor
            // becomes the height key when it is; otherwise the key is empty.
            if (this.HeightPanel.IsEnabledHeight == ret)
            {
                heightKey = this.HeightPanel.BaseFloor;
            }
            else
            {
                heightKey = string.Empty;
            }
            // The measure gets the layout and viewport of the picked curve, the design panel's
            // model mode, and the height key.
            entity.SetCommonMode(
                circleEntity.Layout,
                circleEntity.Viewport,
                this.DesignPanel.ModelMode,
                heightKey);

            // 図形プロパティ設定
            //////////////////////////////////////////////////
            entity.LayerID = this.GetLayerID();
            entity.PenColor = this.DesignPanel.Color;
            entity.PenWidth = this.DesignPanel.Width;
            entity.PenPattern = this.DesignPanel.Pattern;

            // 図形情報設定
            ///////////////////////////////////////////////////
            entity.Normal = normal;

            // The measure spans p1 to p2. Its center is their midpoint, its length their distance,
            // and its vector the unit direction from p2 to p1. For example, p1 (10,0,0) and p2
            // (0,0,0) give center (5,0,0), length 10 and vector (1,0,0).
            Point center = Math.Line.Lerp(p1, p2, 0.5);

            entity.Center = center;
            entity.Length = p2.Distance(p1);

            Point UnitVector = (p1 - p2).UnitVector();
            entity.Vector = UnitVector;

            // 高さ設定
            if (circleEntity.Viewport != null)
            {
                // Height from zero is copied only for a viewport pick whose viewport revises point
                // heights, and only when the measure got a non-empty base floor from
                // SetCommonMode.
                if (circleEntity.Viewport.EnabledPointReviseHeight)
                {
                    if (!string.IsNullOrEmpty(entity.BaseFloor))
                    {
                        entity.HeightFromZero = this.HeightPanel.HeightFromZero;
                    }
                }
            }

            GC.KeepAlive((object)this);
            // The result of SetPanelData becomes this method's result.
            return SetPanelData(circleEntity);
        }

        /// <summary>
        /// パネルからデータを取得する
        /// </summary>
        /// <param name="circleEntity">円</param>
        /// <returns>処理の成否</returns>
        bool SetPanelData(SelectedEntity circleEntity)
        {
            ValleLia.Tools.MeasureStyleSetting mss;
            ValleLia.Tools.TextFormatSetting tfs;
            ValleLia.Tools.MeasureStyleSetting.Alignment basePosition;

            // A negative panel scale selects the drawn element's scale: 1 divided by the
            // viewport's TransformScale for a viewport pick, else 1 divided by the drawing
            // surface's TransformScale, else 1. For example, a TransformScale of 0.01 gives 100. A
            // TransformScale of zero falls through to the next case.
            if (this.panelFormat.StandardScale < 0.0)
            {
                // 「作図要素の尺度」
                if ((circleEntity != null) &&
                    (circleEntity.Viewport != null) &&
                    (circleEntity.Viewport.TransformScale != 0.0))
                {
                    // 図面空間モードで図面倍率がある場合
                    double standardScale = 1.0 / circleEntity.Viewport.TransformScale;
                    this.entity.StandardScale = standardScale;
                }
                else if ((this.entity.OwnerDrawingSurface != null) &&
                         (this.entity.OwnerDrawingSurface.TransformScale != 0.0))
                {
                    // モデル空間モードで図面倍率がある場合
                    double standardScale = 1.0 / this.entity.OwnerDrawingSurface.TransformScale;
                    this.entity.StandardScale = standardScale;
                }
                else
                {
                    // 上記以外は等倍
                    this.entity.StandardScale = 1.0;
                }
            }
            else
            {
                // 図形パネルの尺度
                this.entity.StandardScale = this.panelFormat.StandardScale;
            }
            this.entity.Background = this.panelFormat.Background;
            tfs = this.panelFormat.Format;
            // A missing text format returns false and leaves the measure partly filled; a missing
            // style below does the same.
            if (tfs == null)
            {
                GC.KeepAlive((object)this);
                return false;
            }
            this.entity.FontSize = tfs.TextSize;
            this.entity.FontRatio = tfs.Magnification;
            this.entity.FontName = tfs.FamilyName;
            this.entity.Bold = tfs.Bold;
            this.entity.Italic = tfs.Italic;
            this.entity.TextColor = designSubPanelMeasure.TextColor;
            this.entity.VerticalMargin = tfs.TopBottomMargin;
            this.entity.CharVacancy = tfs.Space;
            mss = this.panelStyle.Style;
            if (mss == null)
            {
                GC.KeepAlive((object)this);
                return false;
            }
            // Arrow types are parsed from enum names back into EdgeMark.Type values, the reverse
            // of the conversion in OnSpuitedEntity. Sizes are narrowed to float.
            this.entity.ArrowTypeS = StringConvert.ToEnum<ValleLia.Drawing.EdgeMark.Type>(mss.ArrowType1);
            this.entity.ArrowTypeE = StringConvert.ToEnum<ValleLia.Drawing.EdgeMark.Type>(mss.ArrowType2);
            this.entity.ArrowL = (float)mss.ArrowLength;
            this.entity.ArrowW = (float)mss.ArrowWidth;
            this.entity.ArrowD = (float)mss.ArrowDiameter;
            this.entity.DigitNumber = mss.DigitNumber;
            this.entity.TextShowZero = mss.ShowZero;
            this.entity.TextCommaOff = mss.ShowComma == false;
            this.entity.Billboard = this.panelFormat.Billboard;
            // The base position from the format panel's measure style maps Above to Left
            // alignment, Under to Center, and any other value to LeftBottom.
            basePosition = this.panelFormat.MeasureStyle.BasePosition;
            if (basePosition == MeasureStyleSetting.Alignment.Above)
            {
                this.entity.TextAlignment = Drawing.Text.Alignment.Left;
            }
            else if (basePosition == MeasureStyleSetting.Alignment.Under)
            {
                this.entity.TextAlignment = Drawing.Text.Alignment.Center;
            }
            else
            {
                this.entity.TextAlignment = Drawing.Text.Alignment.LeftBottom;
            }
            // Prefix and suffix are written only when checked; an unchecked one leaves the
            // measure's value untouched.
            if (this.panelAffix.PrefixChecked == true)
            {
                // 「接頭文字」
                this.entity.PrefixString = this.panelAffix.PrefixString;
            }
            if (this.panelAffix.SuffixChecked == true)
            {
                // 「接尾文字」
                this.entity.SuffixString = this.panelAffix.SuffixString;
            }
            GC.KeepAlive((object)this);
            return true;
        }

        /// <summary>
        /// 図形を確認
        /// </summary>
        bool CheckEntity()
        {
            // A null measure, a near-zero length (for example, both ends at the same point) or
            // failing CheckParameters each reject. Only parameter errors are reported: they are
            // collected in sc and shown through Message.Error.
            if (entity == null)
            {
                return false;
            }

            if (ValleLia.Math.Calc.IsNearZero(entity.Length))
            {
                GC.KeepAlive((object)this);
                return false;
            }

            StringCollection sc = new StringCollection();

            if (entity.CheckParameters(sc) == false)
            {
                Message.Error(sc);
                GC.KeepAlive((object)this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 2点間の平面上の角度を取得する
        /// </summary>
        /// <param name="viewport">ビューポート</param>
        /// <param name="p0">始点</param>
        /// <param name="p1">終点</param>
        double GetAngle(Drawing.Viewport viewport, Point p0, Point p1)
        {
            // Returns the angle in the XY plane from p0 to p1, measured from the X axis about Z,
            // or 0 when the two points coincide in XY. With a viewport, both points are first
            // mapped by ToPaperMatrix. In both branches Z is set to 0 before measuring.
            double angle = 0.0;

            if (viewport != null)
            {
                // ビューポートの場合
                Point startPoint = p0;
                Point nextPoint = p1;

                startPoint *= viewport.ToPaperMatrix;
                nextPoint *= viewport.ToPaperMatrix;

                startPoint.Z = 0.0;
                nextPoint.Z = 0.0;

                // 始点と次図形との初期角度を取得する
                if (Calc.IsNearZero(startPoint.DistanceXY(nextPoint)) == false)
                {
                    // 平面上の角度を取得
                    Point ay = (nextPoint - startPoint).UnitVector();
                    Point ax = Point.XVector;
                    // X軸からの角度
                    angle = Plane.GetRotateAngle(Point.ZVector, ax, ay);
                }
            }
            else
            {
                // それ以外の図面空間の場合
                Point startPoint = p0;
                Point nextPoint = p1;

                startPoint.Z = 0.0;
                nextPoint.Z = 0.0;

                // 始点と次図形との初期角度を取得する
                if (Calc.IsNearZero(startPoint.DistanceXY(nextPoint)) == false)
                {
                    // 平面上の角度を取得
                    Point ay = (nextPoint - startPoint).UnitVector();
                    Point ax = Point.XVector;
                    // X軸からの角度
                    angle = Plane.GetRotateAngle(Point.ZVector, ax, ay);
                }
            }
            GC.KeepAlive((object)this);
            return angle;
        }

        /// <summary>
        /// 座標値情報取得（Point）
        /// </summary>
        /// <param name="dbEntity">図形情報</param>
        /// <param name="parameterName">パラメータ名</param>
        /// <param name="point">Point</param>
        /// <returns>処理の成否</returns>
        bool GetEntityPointData(DbEntity dbEntity, string parameterName, ref Point point)
        {
            // Null
            if (dbEntity == null)
            {
                // Returns false for a null entity or for a parameter the entity does not provide;
                // in both cases point is left unchanged. Otherwise the parameter text is parsed
                // into a Point.
                return false;
            }

            // パラメータ
            string outputValue = null;

            if (dbEntity.GetParameter(parameterName, ref outputValue) == false)
            {
                return false;
            }
            Point getPoint = Point.Parse(outputValue);
            point = getPoint;
            GC.KeepAlive((object)this);
            return true;
        }

        /// <summary>
        /// 座標値情報取得（Double）
        /// </summary>
        /// <param name="dbEntity">図形情報</param>
        /// <param name="parameterName">パラメータ名</param>
        /// <param name="value">Double</param>
        bool GetEntityDoubleData(DbEntity dbEntity, string parameterName, ref double value)
        {
            // Null
            if (dbEntity == null)
            {
                return false;
            }

            // パラメータ
            string outputValue = null;

            if (dbEntity.GetParameter(parameterName, ref outputValue) == false)
            {
                return false;
            }
            // double
            value = StringConvert.ToDouble(outputValue);
            GC.KeepAlive((object)this);
            return true;
        }

        /// <summary>
        /// スポイトボタンを押された
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">EventArgs</param>
        void OnTextSettingSpuitClicked(object sender, EventArgs e)
        {
            // 寸法線スタイルをスポイトする
            this.spuitKey = "TextSetting";
            // Acts as a toggle. If sampling is already running under the TextSetting key, it is
            // cancelled and the button unchecked. Otherwise sampling starts with the prompt and
            // dropper cursor key, and the button is checked.
            if ((this.IsSpuiting() == true) && (this.spuitKey == this.GetSpuitKey()))
            {
                // スポイト中の場合
                this.CancelSpuit();
                this.panelFormat.TextSettingSpuitChecked = false;
            }
            else
            {
                // スポイト中でない場合
                this.StartSpuit(this.spuitKey, "書式、スタイルを参照する寸法線を選択します", "Dropper");
                this.panelFormat.TextSettingSpuitChecked = true;
            }
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// スタイル画面が開く前の時間処理
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">EventArgs</param>
        void OnStyleDialogBeforeCreate(object sender, EventArgs e)
        {
            // Before the style dialog is created, the format panel is told whether the selected
            // drawing mode is paper space. The byte only carries 1 or 0 into that bool.
            byte value = (byte)((this.SelectDrawingMode == Drawing.DrawingMode.PaperSpaceMode) ? 1 : 0);
            this.panelFormat.PaperMode = value != 0;
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// 作図方式切り替え時の時間処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnTypeCheckChanged(object sender, EventArgs e)
        {
            // 呼出し側キー
            string valueKeyPrefix0 = this.panelAffix.PrevValueKeyPrefix;

            // ラジオボタンの切り替わりに応じて、パネルを切り替える
            string value;
            // Affix parameters are kept under separate key prefixes for radius and diameter. The
            // prefix is chosen from the radio button.
            if(panelType.IsRadius == true)
            {
                // 半径測長の場合
                value = "Cmd.General.MeasureCircleCreate.Radius.";
            }
            else
            {
                // 直径測長の場合
                value = "Cmd.General.MeasureCircleCreate.Diameter.";
            }

            // Nothing reloads when the prefix is unchanged. Otherwise UpdateParameters runs while
            // the old prefix is still set, then the new prefix is stored, and AcquireParameters
            // and ReflectContext run under it.
            if (valueKeyPrefix0 != value)
            {
                this.panelAffix.UpdateParameters();
                this.panelAffix.PrevValueKeyPrefix = value;
                this.panelAffix.AcquireParameters();
                this.panelAffix.ReflectContext();
            }
            GC.KeepAlive((object)this);
        }
    }
}
