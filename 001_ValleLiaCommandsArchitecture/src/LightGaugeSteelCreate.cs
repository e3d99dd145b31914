/*
 * Runs an interactive command that places light gauge steel members of seven kinds, chosen by an
 * integer from 1 to 7, in the model. Two floating panels supply the member kind, sizes, floor,
 * height offsets, rotation angle, alignment and placement mode. Mode 0 takes a start click and an
 * end click, while mode 1 takes one click and gets the end from two floor heights. Each mouse move
 * rebuilds a preview through CreateLightGaugeSteel, and the completing click rebuilds it with
 * error collection, then flushes or cancels it. OnInitialize creates the panels that OnStart and
 * every later handler read, and SetTypeFlag sets the kind number and the name used in prompts.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
    /// <summary>
    /// Class LightGaugeSteelCreate
    /// </summary>
    public class LightGaugeSteelCreate : Command
    {
        /// <summary>
        /// The panel
        /// </summary>
        private LightGaugeSteelCreatePanel panel;

        /// <summary>
        /// The panel angle
        /// </summary>
        private LightGaugeSteelCreateAnglePanel panelAngle;

        /// <summary>
        /// The type name
        /// </summary>
        private string typeName;

        /// <summary>
        /// The select point
        /// </summary>
        private SelectPoint selectPoint;

        /// <summary>
        /// The command selected point
        /// </summary>
        private SelectedPoint cmdSelectedPoint;

        /// <summary>
        /// The base point
        /// </summary>
        private Point basePoint;

        /// <summary>
        /// The flag
        /// </summary>
        private int radioType;

        /// <summary>
        /// The ceiling layer default key
        /// </summary>
        private const string CeilingLayerInitialKey = @"建築\軽量鉄骨\天井";
        /// <summary>
        /// The wall layer default key
        /// </summary>
        private const string WallLayerInitialKey = @"建築\軽量鉄骨\壁";

        /// <summary>
        /// Initializes a new instance of the <see cref="LightGaugeSteelCreate"/> class.
        /// </summary>
        public LightGaugeSteelCreate() : base() { }

        /// <summary>
        /// 初期化処理。引数によってそれぞれ処理をする。
        /// (ただし引数はあるが処理のないCommandがのぞかれるのでここにはこない)
        /// </summary>
        /// <param name="cmd">使われたコマンドと別名</param>
        /// <param name="args">引数</param>
        /// <param name="selectEntity">選択状態のDbEntity</param>
        /// <returns>false:Command.OnStartを実行しない</returns>
        /// <remarks>このメソッドでSetLayerInitial,SetDefaultLayerInfoは呼び出せない</remarks>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Any selection present when the command starts is dropped, because the command works
            // only from points picked into selectPoint.
            selectEntity.Clear();

            // Adds the shared design panel with color and width items; every creator method later
            // copies its Color, Width, Pattern, Paint and ModelMode onto the new entity.
            AddDesignPanel(DesignPanelValueType.ItemColor | DesignPanelValueType.ItemWidth);

            panel = new LightGaugeSteelCreatePanel();
            // A kind change rebinds the layer and resets the picks, while a size change only
            // rebuilds the preview through PanelChanged.
            panel.LightGaugeSteelTypeChanged += LightGaugeSteelTypeChanged;
            panel.LightGaugeSteelSizeChanged += PanelChanged;
            AddPanel(panel, PanelType.Floating);
            // The angle panel receives the floor height settings so it can resolve floor names and
            // offsets into the Z values used when placing members.
            panelAngle = new LightGaugeSteelCreateAnglePanel(FloorHeightSetting, Settings);
            panelAngle.RadioTypeChanged += RadioTypeChanged;
            // Edits on the angle panel also go to PanelChanged, so the preview follows angle,
            // height and alignment changes without a mouse move.
            panelAngle.PanelChanged += PanelChanged;
            AddPanel(panelAngle, PanelType.Floating);

            selectPoint = new SelectPoint();
            // MovePoint mode keeps OnMovePoint firing as the cursor moves, which is what drives
            // the live preview.
            selectPoint.SelectMode = SelectPoint.SelectModeFlags.MovePoint;

            // Kinds 1 to 3 get a layer panel on CeilingLayerInitialKey and kinds 4 to 7 on
            // WallLayerInitialKey; any other kind adds no layer panel. The initial layer itself is
            // applied later in OnStart, since the remarks above forbid SetLayerInitial here.
            switch (panel.LightGaugeSteelType)
            {
                case 1:
                case 2:
                case 3:

                    AddLayerPanel(LayerPanelValueType.Initial | LayerPanelValueType.EntityLayer, CeilingLayerInitialKey, 132, 1, 1);
                    break;
                case 4:
                case 5:
                case 6:
                case 7:
                    AddLayerPanel(LayerPanelValueType.Initial | LayerPanelValueType.EntityLayer, WallLayerInitialKey, 132, 1, 1);
                    break;
                default:
                    break;
            }
            
            // Returning true lets OnStart run.
            return true;
        }

        /// <summary>
        /// 一番最初に呼び出される初期化処理。冗長かもしれないが引数等は別メソッドで呼び出せるのでここで初期化する。
        /// コマンド再開時や単独起動だけだとPanelsが初期化されている
        /// </summary>
        public override void OnStart()
        {
            // The main panel is filled first because the kind it reports is read by SetTypeFlag
            // and the angle panel call below.
            panel.SetCheckBoxEnable(true);
            panel.SetDropDownItems();
            panel.SetData();
            // Gives the panel a reference back to this command.
            panel.LightGaugeSteelCreateCommond = this;
            // Sets radioType and typeName from the panel's kind, so the prompt built below names
            // the right member.
            SetTypeFlag(panel.LightGaugeSteelType);
            // Tells the angle panel which kind is active, the same call LightGaugeSteelTypeChanged
            // makes after a kind change.
            panelAngle.SetLightGaugeSteelType(panel.LightGaugeSteelType);

            // Clicks are stored in selectPoint, which holds the start point and, in mode 0, the
            // end point.
            SelectItem = selectPoint;
            // RadioType 1 places a member with one click, so the prompt asks for a position;
            // otherwise it asks for a start point.
            if (panelAngle.RadioType == 1)
                OperationMessage = $"Specify position to place {typeName}.";
            else
                OperationMessage = $"Specify starting point of {typeName}.";

            // Same kind-to-layer split as in OnInitialize, now applying the initial layer setting
            // that could not be applied there.
            switch (panel.LightGaugeSteelType)
            {
                case 1:
                case 2:
                case 3:
                    SetLayerInitial(CeilingLayerInitialKey);
                    break;
                case 4:
                case 5:
                case 6:
                case 7:
                    SetLayerInitial(WallLayerInitialKey);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// コマンドが終了とき呼び出される処理。選択状態のクリアや画面の再描画等を行う
        /// </summary>
        public override void OnEnd()
        {
            // Drops picked points so nothing from this run is carried into a later one.
            selectPoint.Clear();
        }

        /// <summary>
        /// オプション上、<Enter>キーが押された時に呼び出しされる
        /// </summary>
        public override void OnEnter()
        {
            // With a point picked, Enter abandons the member in progress and waits for a new
            // start; with none, Enter ends the command. OnEnterStatus enables Enter only in that
            // second case.
            if (selectPoint.Count > 0)
            {
                // Removes the preview entity before the picks are cleared.
                CancelUpdateEntities();

                selectPoint.Clear();
                selectPoint.SetBasePoint();

                OperationMessage = $"Specify starting point of {typeName}.";
            }
            else if (selectPoint.Count == 0)
            {
                CommandEnd();
            }
        }

        /// <summary>
        /// <Enter>キーが押されたときステータスバーの状態
        /// </summary>
        /// <param name="status">現在の状態が入っているCommandStatus</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is enabled only when no point is picked, which is the case where OnEnter ends
            // the command.
            status.Enabled = false;

            if (selectPoint.Count == 0)
            {
                status.Enabled = true;
            }
        }

        /// <summary>
        /// オプション上、<BS>キーが押された時に呼び出しされる
        /// </summary>
        public override void OnBack()
        {
            // While FlushCount is above zero, BS resets the picks and calls Undo; at zero it ends
            // the command instead.
            if (FlushCount > 0)
            {
                selectPoint.Clear();
                selectPoint.SetBasePoint();
                Undo();
            }
            else
            {
                CommandEnd();
            }
        }
        /// <summary>
        /// <BS>キーが押されたときステータスバーの状態
        /// </summary>
        /// <param name="status">現在の状態が入っているCommandStatus</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // BS is always enabled, because OnBack has an action for both the zero and the
            // non-zero FlushCount case.
            status.Enabled = true;
        }

        /// <summary>
        /// 3Dモード切替わったときコマンドの状態をリセットする
        /// </summary>
        public override void OnModeChanged()
        {
            // A switch of 3D mode discards the picks and the preview, so the next click starts a
            // new member.
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            CancelUpdateEntities();
        }

        /// <summary>
        /// 選択している状態でマウスカーソルを動かしたときに呼び出される
        /// </summary>
        /// <param name="tempItem">現在マウスカーソルの座標</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // The tooltip shows the floor name and offset only when the height option is on and
            // the point's normal passes IsNearXY; in every other case it is emptied.
            if (tempItem != null && (tempItem.Normal.IsNearXY() && panelAngle.HeightEnable))
            {
                // A non-negative offset gets an explicit plus sign: offset 150 appends +150 to the
                // floor name, 0 appends +0, and -50 keeps its own minus sign.
                selectPoint.ToolTipText = panelAngle.SelectedFloorName + (panelAngle.FloorHeight >= 0 ? "+" : "") + panelAngle.FloorHeight;
            }
            else {
                selectPoint.ToolTipText = "";
            }
            // Mode 0 needs a start point before a preview makes sense, but in mode 1 the cursor
            // point alone defines a member.
            if (selectPoint.Count > 0 || panelAngle.RadioType == 1)
            {
                // A null error list marks a preview: no parameter check runs and nothing is
                // flushed; the entity stays pending until the next call cancels it.
                CreateLightGaugeSteel(tempItem, null);
                Invalidate();
            }
        }

        /// <summary>
        /// 始点が指定されたらtrueが返る
        /// </summary>
        /// <param name="tempItem">現在マウスカーソルの座標</param>
        /// <returns>true 始点指定可能, false 始点指定不可</returns>
        public override bool OnSelectingPoint(SelectedPoint tempItem)
        {
            // A click is accepted only when CheckLayerIDAndFloor returns 0 for the selected floor;
            // any other result rejects the point.
            var check = CheckLayerIDAndFloor(panelAngle.SelectedFloorName);
            if (check == 0)
                return true;

            return false;
        }

        /// <summary>
        /// 選択したポイントをリセットする
        /// </summary>
        public override void OnLeavePoint()
        {
            // Removes the preview when the cursor leaves, so no stale shape stays on screen.
            CancelUpdateEntities();
        }

        /// <summary>
        /// 選択している状態でマウスクリックしたときに呼び出される
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // Mode 0 handles the start and end clicks in turn, keyed by how many points are
            // stored; the else branch is mode 1, where one click completes a member.
            if (panelAngle.RadioType == 0)
            {
                if (selectPoint.Count == 0)
                {
                    // With no point stored there is nothing to build, so the base point is reset
                    // and any preview cleared.
                    selectPoint.SetBasePoint();
                    CancelUpdateEntities();
                }
                else if (selectPoint.Count == 1)
                {
                    // The first click becomes basePoint, whose Z later serves as the start height
                    // when the member is built with the height option on.
                    basePoint = selectPoint[0].Point;
                    if (panelAngle.HeightEnable)
                    {
                        if (selectPoint[0].Normal.IsNearXY())
                        {
                            double ch = 0;
                            // GetFloorLevel returning -1 means the floor could not be resolved and
                            // the clicked Z is kept. Otherwise Z is floor level plus offset: level
                            // 3000 with offset 200 gives 3200.
                            if (FloorHeightSetting.GetFloorLevel(panelAngle.SelectedFloorName, ref ch) != -1)
                            {
                                basePoint.Z = (panelAngle.FloorHeight + ch);
                            }
                        }
                    }
                    // Later previews measure from the height-corrected base point rather than the
                    // raw click.
                    selectPoint.SetBasePoint(basePoint);
                    OperationMessage = $"Specify ending point of {typeName}. Execute Angle revision with Coordinate revision(Ctrl key) on [Appointment] ribbon. Can fix temporarily with hold down Shift key to.";
                }
                else if (selectPoint.Count > 1)
                {
                    // Second click: the member is rebuilt with an error list so its parameters are
                    // checked before it is committed.
                    StringCollection lsErrs = new StringCollection();
                    //ここで最終形状作成                
                    if (CreateLightGaugeSteel(null, lsErrs))
                    {
                        // Commits the pending entity built by the call above.
                        FlushUpdateEntities();
                    }
                    else
                    {
                        // Shows every collected message and drops the pending entity, so a failed
                        // member leaves nothing behind.
                        Message.Error(lsErrs);
                        CancelUpdateEntities();
                    }

                    // Picks reset after both success and failure, so the next click starts a new
                    // member.
                    selectPoint.Clear();
                    selectPoint.SetBasePoint();
                    OperationMessage = $"Specify starting point of {typeName}.";
                }
            }
            else
            {
                // In mode 1 one picked point is enough, since CreateLightGaugeSteel derives the
                // second point from the two floor heights.
                if (selectPoint.Count > 0)
                {
                    StringCollection lsErrs = new StringCollection();
                    //ここで最終形状作成                
                    if (CreateLightGaugeSteel(null, lsErrs))
                    {
                        FlushUpdateEntities();
                    }
                    else
                    {
                        Message.Error(lsErrs);
                        CancelUpdateEntities();
                    }
                }
                // Resets even when nothing was picked, leaving the command ready for the next
                // placement.
                selectPoint.Clear();
                selectPoint.SetBasePoint();
            }
        }

        /// <summary>
        /// 右クリック表示
        /// </summary>
        /// <param name="contextForm">右クリック時に現れる項目</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            LightGaugeSteelCreateContextPanel p;
            // The context panel receives the same panel instances and floor settings that the
            // command itself reads.
            p = new LightGaugeSteelCreateContextPanel(panel, panelAngle, FloorHeightSetting);
            contextForm.Panel = p;
        }

        /// <summary>
        /// 軽量鉄骨作成
        /// </summary>
        /// <param name="tempPoint">tempPoint</param>
        /// <param name="errs">エラー時の文書</param>
        /// <returns>true(成功)</returns>
        private bool CreateLightGaugeSteel(SelectedPoint tempPoint, StringCollection errs)
        {
            // Only preview calls pass a cursor point; a copy is kept in cmdSelectedPoint so
            // PanelChanged can rebuild the preview after a panel edit without waiting for a mouse
            // move.
            if (tempPoint != null)
            {
                cmdSelectedPoint = new SelectedPoint();
                cmdSelectedPoint.Copy(tempPoint);
            }
            // Discards the previous preview first, so each call leaves at most the one entity
            // created below.
            CancelUpdateEntities();

            //存在する点の数取得
            var ps = new PointArray();

            // Picked points come first, then the cursor point if given: mode 0 with one pick and a
            // cursor yields two points, start then end.
            for (int i = 0; i < selectPoint.Count; i++)
            {
                var sp = selectPoint[i].Point;
                ps.Add(sp);
            }

            if (tempPoint != null)
            {
                ps.Add(tempPoint.Point);
            }

            // Mode 1 with a single point: the point is duplicated and the copies take the Z of
            // FloorHeight and FloorHeight2 on the selected floor, lower first. Heights 3000 and
            // 5400 give the point at 3000 then at 5400, and so do 5400 and 3000.
            if (panelAngle.RadioType == 1 && ps.Count == 1)
            {
                //点の数調整
                var point1 = ps[0];
                var point2 = point1;
                double height;
                double height2;
                height = FloorHeightSetting.GetHeight(panelAngle.SelectedFloorName, panelAngle.FloorHeight);
                point1.Z = height;
                height2 = FloorHeightSetting.GetHeight(panelAngle.SelectedFloorName, panelAngle.FloorHeight2);
                point2.Z = height2;
                // Equal heights would give a member of zero length, so they fail; the message is
                // added only when an error list was supplied.
                if (Calc.IsNearValue(height, height2))
                {
                    if(errs != null)
                        errs.Add("Cannot specify same height.");
                    return false;
                }
                else if (height < height2)
                {
                    ps[0] = point1;
                    ps.Add(point2);
                }
                else
                {
                    ps[0] = point2;
                    ps.Add(point1);
                }
            }
            //軽量鉄骨の作成処理
            if (ps.Count < 2)
            {
                // With fewer than two points, such as mode 0 with only a start point and no
                // cursor, nothing is built.
                return false;
            }

            SelectedPoint p;
            ValleLia.Drawing.Layout s;
            ValleLia.Drawing.Viewport v;            
            // Layout and viewport come from the cursor point when it has a viewport; otherwise
            // from the last picked point, and if that has none either nothing is built.
            if (tempPoint != null && tempPoint.Viewport != null)
            {            
                p = tempPoint;
                v = p.Viewport;
                s = p.Layout;
            }
            else
            {
                int pi;
                pi = selectPoint.Count - 1;
                p = selectPoint[pi];
                if (p.Viewport != null)
                {
                    s = p.Layout;
                    v = p.Viewport;
                }
                else
                {
                    // Returning false here creates no entity, so a completing click shows an empty
                    // error list and cancels.
                    return false;
                }
            }

            //エンティティ作成
            ValleLia.Databases.DbEntity en = null;
            // Only the first two points are used: the start and end, or in mode 1 the lower and
            // upper copies.
            var pt = ps[0];
            var pt1 = ps[1];
            // When no cursor point is given, selectPoint[1] becomes p, so its normal is the one
            // tested in the height step below.
            if (tempPoint == null)
            {                
                p = selectPoint[1];
            }

            //高さを求める
            if (panelAngle.RadioType == 0 && panelAngle.HeightEnable)
            {
                // Mode 0 with height on: the start takes basePoint's Z, already adjusted at the
                // first click, and the end gets floor level plus offset when p's normal passes
                // IsNearXY and the floor resolves.
                pt.Z = basePoint.Z;
                if (p.Normal.IsNearXY())
                {
                    double ch = 0;
                    if (FloorHeightSetting.GetFloorLevel(panelAngle.SelectedFloorName, ref ch) != -1)
                    {
                        pt1.Z = (panelAngle.FloorHeight + ch);
                    }
                }
            }

            // radioType, set by SetTypeFlag, picks the member kind; a value outside 1 to 7 leaves
            // en null and the method still returns true.
            switch (radioType)
            {
                case 1:
                    en = CreateLightGaugeSteelSBar(s, v, pt, pt1);
                    break;
                case 2:
                    en = CreateLightGaugeSteelWBar(s, v, pt, pt1);
                    break;
                case 3:
                    en = CreateLightGaugeSteelCChannel(s, v, pt, pt1);
                    break;
                case 4:
                    en = CreateLightGaugeSteelRunner(s, v, pt, pt1);
                    break;
                case 5:
                    en = CreateLightGaugeSteelStud(s, v, pt, pt1);
                    break;
                case 6:
                    en = CreateLightGaugeSteelSStud(s, v, pt, pt1);
                    break;
                case 7:
                    en = CreateLightGaugeSteelAntiVibrarion(s, v, pt, pt1);
                    break;
            }

            // CheckParameters runs only when an error list is given, that is on the completing
            // click, so a preview never fails on parameters.
            if (errs != null && en != null && !en.CheckParameters(errs))
            {
                return false;
            }

            // Reaching here means an entity was built, or none for an unknown kind, and for a
            // completing click its parameters passed.
            return true;
        }

        /// <summary>
        /// 単一バーを作る
        /// </summary>
        /// <param name="layout">対象のレイアウト</param>
        /// <param name="viewport">対象のビュー情報</param>
        /// <param name="s">始点</param>
        /// <param name="e">終点</param>
        /// <returns>LightGaugeSteelOfSBarType</returns>
        private ValleLia.Databases.DbEntity CreateLightGaugeSteelSBar(ValleLia.Drawing.Layout layout
                                                    , ValleLia.Drawing.Viewport viewport
                                                    , ValleLia.Math.Point s
                                                    , ValleLia.Math.Point e)
        {                     
            // The three vectors start zeroed and are filled by the GetVector call below.
            Point normal = default(Point);
            Point vector = default(Point);
            Point yVector = default(Point);

            //始点と終点間の距離を計算
            //法線ベクトルを求める
            GetVector(viewport, panel.HeightA, panel.HeightB, ref s, ref e, ref vector, ref yVector, ref normal);

            // By now vector is the unit direction from s to e, with yVector and normal at right
            // angles to it and turned by the panel angle.
            var lgsST = (LightGaugeSteelOfSBarType)CreateEntity(typeof(LightGaugeSteelOfSBarType));
            lgsST.SetCommonMode(layout, viewport, DesignPanel.ModelMode);
            // The layer is resolved from the selected floor through GetLayerIDAndFloorCheck.
            lgsST.LayerID = GetLayerIDAndFloorCheck(panelAngle.SelectedFloorName);
            lgsST.PenColor = DesignPanel.Color;
            lgsST.PenWidth = DesignPanel.Width;
            lgsST.PenPattern = DesignPanel.Pattern;
            lgsST.Paint = DesignPanel.Paint;
            lgsST.Vector = vector;
            lgsST.YVector = yVector;
            // The entity's HeightA takes the panel's HeightB and its HeightB takes HeightA, the
            // same swapped order passed to ReviseBaseAlignment below.
            lgsST.HeightA = panel.HeightB;
            lgsST.HeightB = panel.HeightA;
            lgsST.HeightLip = panel.HeightLip;
            lgsST.Thickness = panel.Thickness;
            // Depth is the member length: s at (0,0,0) and e at (1000,0,0) give 1000.
            lgsST.Depth = e.Distance(s);
            lgsST.HaveBrokenLine = panel.Checked;
            // The plain midpoint is stored first and replaced by the aligned point at the end.
            var bp = (s + e) * 0.5;
            lgsST.BasePoint = bp;
            lgsST.BaseFloorName = panelAngle.SelectedFloorName;
            Point normalCenter = (s + e) * 0.5;
            double depthCorrection = e.Distance(s);
            // Shifts the midpoint by the alignment chosen on the angle panel, using the unswapped
            // panel order HeightB then HeightA.
            ReviseBaseAlignment(vector, yVector, normal
                                , panel.HeightB, panel.HeightA, ref normalCenter);
            lgsST.Depth = depthCorrection;
            // The final base point moves from the aligned midpoint by half of HeightB along
            // YVector and half of HeightA along the entity's Normal; entity heights of 50 and 25
            // give moves of 12.5 along YVector and 25 along Normal.
            Point YheightCorrection = lgsST.YVector * lgsST.HeightB * 0.5;
            Point normalCorrection = lgsST.Normal * lgsST.HeightA * 0.5;
            Point pt2 = normalCenter + normalCorrection + YheightCorrection;
            lgsST.BasePoint = pt2;

            return lgsST;
        }

        /// <summary>
        /// ダブルバーを作る
        /// </summary>
        /// <param name="layout">対象のレイアウト</param>
        /// <param name="viewport">対象のビュー情報</param>
        /// <param name="s">始点</param>
        /// <param name="e">終点</param>
        /// <returns>LightGaugeSteelOfWBarType</returns>
        private ValleLia.Databases.DbEntity CreateLightGaugeSteelWBar(ValleLia.Drawing.Layout layout
                                                    , ValleLia.Drawing.Viewport viewport
                                                    , ValleLia.Math.Point s
                                                    , ValleLia.Math.Point e)
        {
            Point normal = default(Point);
            Point vector = default(Point);
            Point yVector = default(Point);

            //始点と終点間の距離を計算
            //法線ベクトルを求める
            GetVector(viewport, panel.HeightA, panel.HeightB, ref s, ref e, ref vector, ref yVector, ref normal);

            // Built like the single bar, with the same swap of panel HeightA and HeightB both into
            // the entity and into ReviseBaseAlignment.
            var lgsST = (LightGaugeSteelOfWBarType)CreateEntity(typeof(LightGaugeSteelOfWBarType));

            lgsST.SetCommonMode(layout, viewport, DesignPanel.ModelMode);
            lgsST.LayerID = GetLayerIDAndFloorCheck(panelAngle.SelectedFloorName);
            lgsST.PenColor = DesignPanel.Color;
            lgsST.PenWidth = DesignPanel.Width;
            lgsST.PenPattern = DesignPanel.Pattern;
            lgsST.Paint = DesignPanel.Paint;
            lgsST.Vector = vector;
            lgsST.YVector = yVector;
            lgsST.HeightA = panel.HeightB;
            lgsST.HeightB = panel.HeightA;
            lgsST.HeightLip = panel.HeightLip;
            lgsST.Thickness = panel.Thickness;
            lgsST.Depth = e.Distance(s);
            lgsST.HaveBrokenLine = panel.Checked;
            var bp = (s + e) * 0.5;
            lgsST.BasePoint = bp;
            lgsST.BaseFloorName = panelAngle.SelectedFloorName;
            Point normalCenter = (s + e) * 0.5;
            double depthCorrection = e.Distance(s);
            ReviseBaseAlignment(vector, yVector, normal
                                , panel.HeightB, panel.HeightA, ref normalCenter);
            lgsST.Depth = depthCorrection;
            // Same final offset as the single bar: half of the entity's HeightB along YVector plus
            // half of HeightA along Normal.
            Point YheightCorrection = lgsST.YVector * lgsST.HeightB * 0.5;
            Point normalCorrection = lgsST.Normal * lgsST.HeightA * 0.5;
            Point pt2 = normalCenter + normalCorrection + YheightCorrection;
            lgsST.BasePoint = pt2;

            return lgsST;
        }

        /// <summary>
        /// C形鋼を作る
        /// </summary>
        /// <param name="layout">対象のレイアウト</param>
        /// <param name="viewport">対象のビュー情報</param>
        /// <param name="s">始点</param>
        /// <param name="e">終点</param>
        /// <returns>LightGaugeSteelOfCChannelType</returns>
        private ValleLia.Databases.DbEntity CreateLightGaugeSteelCChannel(ValleLia.Drawing.Layout layout
                                                    , ValleLia.Drawing.Viewport viewport
                                                    , ValleLia.Math.Point s
                                                    , ValleLia.Math.Point e)
        {
            Point normal = default(Point);
            Point vector = default(Point);
            Point yVector = default(Point);

            //始点と終点間の距離を計算
            //法線ベクトルを求める
            GetVector(viewport, panel.HeightA, panel.HeightB, ref s, ref e, ref vector, ref yVector, ref normal);

            // Unlike the bar kinds, the channel keeps the panel's HeightA and HeightB in their own
            // order and sets no lip height.
            var lgsST = (LightGaugeSteelOfCChannelType)CreateEntity(typeof(LightGaugeSteelOfCChannelType));

            lgsST.SetCommonMode(layout, viewport, DesignPanel.ModelMode);
            lgsST.LayerID = GetLayerIDAndFloorCheck(panelAngle.SelectedFloorName);
            lgsST.PenColor = DesignPanel.Color;
            lgsST.PenWidth = DesignPanel.Width;
            lgsST.PenPattern = DesignPanel.Pattern;
            lgsST.Paint = DesignPanel.Paint;
            lgsST.Vector = vector;
            lgsST.YVector = yVector;
            lgsST.HeightA = panel.HeightA;
            lgsST.HeightB = panel.HeightB;
            lgsST.Thickness = panel.Thickness;
            lgsST.Depth = e.Distance(s);
            lgsST.HaveBrokenLine = panel.Checked;
            var bp = (s + e) * 0.5;
            lgsST.BasePoint = bp;
            lgsST.BaseFloorName = panelAngle.SelectedFloorName;
            Point normalCenter = (s + e) * 0.5;
            double depthCorrection = e.Distance(s);
            ReviseBaseAlignment(vector, yVector, normal
                                , panel.HeightA, panel.HeightB, ref normalCenter);
            lgsST.Depth = depthCorrection;
            // Half of HeightB along YVector plus half of HeightA along Normal; here those are the
            // panel values unswapped.
            Point YheightCorrection = lgsST.YVector * lgsST.HeightB * 0.5;
            Point normalCorrection = lgsST.Normal * lgsST.HeightA * 0.5;
            Point pt2 = normalCenter + normalCorrection + YheightCorrection;
            lgsST.BasePoint = pt2;

            return lgsST;
        }

        /// <summary>
        /// ランナーを作る
        /// </summary>
        /// <param name="layout">対象のレイアウト</param>
        /// <param name="viewport">対象のビュー情報</param>
        /// <param name="s">始点</param>
        /// <param name="e">終点</param>
        /// <returns>LightGaugeSteelOfRunnerType</returns>
        private ValleLia.Databases.DbEntity CreateLightGaugeSteelRunner(ValleLia.Drawing.Layout layout
                                                    , ValleLia.Drawing.Viewport viewport
                                                    , ValleLia.Math.Point s
                                                    , ValleLia.Math.Point e)
        {
            Point normal = default(Point);
            Point vector = default(Point);
            Point yVector = default(Point);

            //始点と終点間の距離を計算
            //法線ベクトルを求める
            GetVector(viewport, panel.HeightA, panel.HeightB, ref s, ref e, ref vector, ref yVector, ref normal);

            // Same unswapped size order as the channel, also without a lip height.
            var lgsST = (LightGaugeSteelOfRunnerType)CreateEntity(typeof(LightGaugeSteelOfRunnerType));

            lgsST.SetCommonMode(layout, viewport, DesignPanel.ModelMode);
            lgsST.LayerID = GetLayerIDAndFloorCheck(panelAngle.SelectedFloorName);
            lgsST.PenColor = DesignPanel.Color;
            lgsST.PenWidth = DesignPanel.Width;
            lgsST.PenPattern = DesignPanel.Pattern;
            lgsST.Paint = DesignPanel.Paint;
            lgsST.Vector = vector;
            lgsST.YVector = yVector;
            lgsST.HeightA = panel.HeightA;
            lgsST.HeightB = panel.HeightB;
            lgsST.Thickness = panel.Thickness;
            lgsST.Depth = e.Distance(s);
            lgsST.HaveBrokenLine = panel.Checked;
            var bp = (s + e) * 0.5;
            lgsST.BasePoint = bp;
            lgsST.BaseFloorName = panelAngle.SelectedFloorName;
            Point normalCenter = (s + e) * 0.5;
            double depthCorrection = e.Distance(s);
            ReviseBaseAlignment(vector, yVector, normal
                                , panel.HeightA, panel.HeightB, ref normalCenter);
            lgsST.Depth = depthCorrection;
            // Same half-size offsets as the channel give the final base point.
            Point YheightCorrection = lgsST.YVector * lgsST.HeightB * 0.5;
            Point normalCorrection = lgsST.Normal * lgsST.HeightA * 0.5;
            Point pt2 = normalCenter + normalCorrection + YheightCorrection;
            lgsST.BasePoint = pt2;

            return lgsST;
        }

        /// <summary>
        /// スタッドを作る
        /// </summary>
        /// <param name="layout">対象のレイアウト</param>
        /// <param name="viewport">対象のビュー情報</param>
        /// <param name="s">始点</param>
        /// <param name="e">終点</param>
        /// <returns>LightGaugeSteelOfStudType</returns>
        private ValleLia.Databases.DbEntity CreateLightGaugeSteelStud(ValleLia.Drawing.Layout layout
                                                    , ValleLia.Drawing.Viewport viewport
                                                    , ValleLia.Math.Point s
                                                    , ValleLia.Math.Point e)
        {
            Point normal = default(Point);
            Point vector = default(Point);
            Point yVector = default(Point);

            //始点と終点間の距離を計算
            //法線ベクトルを求める
            GetVector(viewport, panel.HeightA, panel.HeightB, ref s, ref e, ref vector, ref yVector, ref normal);

            // Same unswapped size order as the channel, with the lip height added as in the bar
            // kinds.
            var lgsST = (LightGaugeSteelOfStudType)CreateEntity(typeof(LightGaugeSteelOfStudType));

            lgsST.SetCommonMode(layout, viewport, DesignPanel.ModelMode);
            lgsST.LayerID = GetLayerIDAndFloorCheck(panelAngle.SelectedFloorName);
            lgsST.PenColor = DesignPanel.Color;
            lgsST.PenWidth = DesignPanel.Width;
            lgsST.PenPattern = DesignPanel.Pattern;
            lgsST.Paint = DesignPanel.Paint;
            lgsST.Vector = vector;
            lgsST.YVector = yVector;
            lgsST.HeightA = panel.HeightA;
            lgsST.HeightB = panel.HeightB;
            lgsST.HeightLip = panel.HeightLip;
            lgsST.Thickness = panel.Thickness;
            lgsST.Depth = e.Distance(s);
            lgsST.HaveBrokenLine = panel.Checked;
            var bp = (s + e) * 0.5;
            lgsST.BasePoint = bp;
            lgsST.BaseFloorName = panelAngle.SelectedFloorName;
            Point normalCenter = (s + e) * 0.5;
            double depthCorrection = e.Distance(s);
            ReviseBaseAlignment(vector, yVector, normal
                                , panel.HeightA, panel.HeightB, ref normalCenter);
            lgsST.Depth = depthCorrection;
            // Same half-size offsets as the channel give the final base point.
            Point YheightCorrection = lgsST.YVector * lgsST.HeightB * 0.5;
            Point normalCorrection = lgsST.Normal * lgsST.HeightA * 0.5;
            Point pt2 = normalCenter + normalCorrection + YheightCorrection;
            lgsST.BasePoint = pt2;

            return lgsST;
        }

        /// <summary>
        /// スタッド(箱型)を作る
        /// </summary>
        /// <param name="layout">対象のレイアウト</param>
        /// <param name="viewport">対象のビュー情報</param>
        /// <param name="s">始点</param>
        /// <param name="e">終点</param>
        /// <returns>LightGaugeSteelOfSStudType</returns>
        private ValleLia.Databases.DbEntity CreateLightGaugeSteelSStud(ValleLia.Drawing.Layout layout
                                                    , ValleLia.Drawing.Viewport viewport
                                                    , ValleLia.Math.Point s
                                                    , ValleLia.Math.Point e)
        {
            Point normal = default(Point);
            Point vector = default(Point);
            Point yVector = default(Point);

            //始点と終点間の距離を計算
            //法線ベクトルを求める
            GetVector(viewport, panel.HeightB, panel.HeightA, ref s, ref e, ref vector, ref yVector, ref normal);

            // GetVector and ReviseBaseAlignment receive the sizes swapped here, while the entity
            // stores them unswapped as SizeA and SizeB rather than heights.
            var lgsST = (LightGaugeSteelOfSStudType)CreateEntity(typeof(LightGaugeSteelOfSStudType));

            lgsST.SetCommonMode(layout, viewport, DesignPanel.ModelMode);
            lgsST.LayerID = GetLayerIDAndFloorCheck(panelAngle.SelectedFloorName);
            lgsST.PenColor = DesignPanel.Color;
            lgsST.PenWidth = DesignPanel.Width;
            lgsST.PenPattern = DesignPanel.Pattern;
            lgsST.Paint = DesignPanel.Paint;
            lgsST.Vector = vector;
            lgsST.YVector = yVector;
            lgsST.SizeA = panel.HeightA;
            lgsST.SizeB = panel.HeightB;
            lgsST.Thickness = panel.Thickness;
            lgsST.Depth = e.Distance(s);
            lgsST.HaveBrokenLine = panel.Checked;
            var bp = (s + e) * 0.5;
            lgsST.BasePoint = bp;
            lgsST.BaseFloorName = panelAngle.SelectedFloorName;
            Point normalCenter = (s + e) * 0.5;
            double depthCorrection = e.Distance(s);
            ReviseBaseAlignment(vector, yVector, normal
                                , panel.HeightB, panel.HeightA, ref normalCenter);
            lgsST.Depth = depthCorrection;
            // Only a Normal offset of half SizeB is applied, with no YVector offset: SizeB 40
            // moves the aligned midpoint 20 along Normal.
            Point normalCorrection = lgsST.Normal * lgsST.SizeB * 0.5;
            Point pt2 = normalCenter + normalCorrection;
            lgsST.BasePoint = pt2;

            return lgsST;
        }

        /// <summary>
        /// 振れ止めを作る
        /// </summary>
        /// <param name="layout">対象のレイアウト</param>
        /// <param name="viewport">対象のビュー情報</param>
        /// <param name="s">始点</param>
        /// <param name="e">終点</param>
        /// <returns>LightGaugeSteelOfAntiVibrarionType</returns>
        private ValleLia.Databases.DbEntity CreateLightGaugeSteelAntiVibrarion(ValleLia.Drawing.Layout layout
                                                    , ValleLia.Drawing.Viewport viewport
                                                    , ValleLia.Math.Point s
                                                    , ValleLia.Math.Point e)
        {
            Point normal = default(Point);
            Point vector = default(Point);
            Point yVector = default(Point);

            //始点と終点間の距離を計算
            //法線ベクトルを求める
            GetVector(viewport, panel.HeightA, panel.HeightB, ref s, ref e, ref vector, ref yVector, ref normal);

            // Follows the bar kinds: panel heights swapped into the entity and into
            // ReviseBaseAlignment, with no lip height.
            var lgsST = (LightGaugeSteelOfAntiVibrarionType)CreateEntity(typeof(LightGaugeSteelOfAntiVibrarionType));

            lgsST.SetCommonMode(layout, viewport, DesignPanel.ModelMode);
            lgsST.LayerID = GetLayerIDAndFloorCheck(panelAngle.SelectedFloorName);
            lgsST.PenColor = DesignPanel.Color;
            lgsST.PenWidth = DesignPanel.Width;
            lgsST.PenPattern = DesignPanel.Pattern;
            lgsST.Paint = DesignPanel.Paint;
            lgsST.Vector = vector;
            lgsST.YVector = yVector;
            lgsST.HeightA = panel.HeightB;
            lgsST.HeightB = panel.HeightA;
            lgsST.Thickness = panel.Thickness;
            lgsST.Depth = e.Distance(s);
            lgsST.HaveBrokenLine = panel.Checked;
            var bp = (s + e) * 0.5;
            lgsST.BasePoint = bp;
            lgsST.BaseFloorName = panelAngle.SelectedFloorName;
            Point normalCenter = (s + e) * 0.5;
            double depthCorrection = e.Distance(s);
            ReviseBaseAlignment(vector, yVector, normal
                                , panel.HeightB, panel.HeightA, ref normalCenter);
            lgsST.Depth = depthCorrection;
            Point YheightCorrection = lgsST.YVector * lgsST.HeightB * 0.5;
            // Same half-size offsets as the bar kinds give the final base point.
            Point normalCorrection = lgsST.Normal * lgsST.HeightA * 0.5;
            Point pt2 = normalCenter + normalCorrection + YheightCorrection;
            lgsST.BasePoint = pt2;

            return lgsST;
        }

        /// <summary>
        /// ベクトルを取得
        /// </summary>
        /// <param name="viewport">対象のビュー情報</param>
        /// <param name="heightA">サイズ</param>
        /// <param name="heightB">サイズ</param>
        /// <param name="s">始点</param>
        /// <param name="e">終点</param>
        /// <param name="xv">単位ベクトル</param>
        /// <param name="yv">単位ベクトル</param>
        /// <param name="zv">単位ベクトル</param>
        private void GetVector(ValleLia.Drawing.Viewport viewport, double heightA, double heightB, ref ValleLia.Math.Point s, ref ValleLia.Math.Point e, ref ValleLia.Math.Point xv, ref ValleLia.Math.Point yv, ref ValleLia.Math.Point zv)
        {
            // xv is the unit direction from start to end; s and e are passed by ref but left
            // unchanged here.
            var ev = e - s;
            xv = ev.UnitVector();
            if (panelAngle.RadioType == 1)
            {
                // Mode 1: the normal is the negative X axis turned about xv by AngleAxis, and yv
                // is then taken as the cross product of that normal with xv.
                zv = -ValleLia.Math.Point.XVector;
                zv.RotateV(xv, panelAngle.AngleAxis);

                yv.RotateV(xv, panelAngle.AngleAxis);
                var cr = ValleLia.Math.Point.Cross(zv, xv);
                yv = cr;
            }
            else
            {
                // Mode 0: yv lies in the view's base plane at right angles to xv, and zv completes
                // the set as xv cross yv; both are then turned about xv by AngleAxis.
                var cr = ValleLia.Math.Point.Cross(viewport.BasePlaneNormal, xv);
                yv = cr.UnitVector();
                var cr2 = ValleLia.Math.Point.Cross(xv, yv);
                zv = cr2.UnitVector();

                zv.RotateV(xv, panelAngle.AngleAxis);
                yv.RotateV(xv, panelAngle.AngleAxis);
            }
        }

        /// <summary>
        /// ビューにあわせたベクトルに修正する
        /// </summary>
        /// <param name="xv">単位ベクトル</param>
        /// <param name="yv">単位ベクトル</param>
        /// <param name="zv">単位ベクトル</param>
        /// <param name="mxv">単位ベクトル</param>
        /// <param name="myv">単位ベクトル</param>
        /// <param name="mzv">単位ベクトル</param>
        private void GetViewVector(ValleLia.Math.Point xv, ValleLia.Math.Point yv, ValleLia.Math.Point zv, ref ValleLia.Math.Point mxv, ref ValleLia.Math.Point myv, ref ValleLia.Math.Point mzv)
        {
            // Starts from the input vectors; only the exact angles 90, 180 and 270 alter them, and
            // any other angle returns them unchanged.
            mxv = xv;
            myv = yv;
            mzv = zv;


            // Tracing the three tests: 90 gives myv = -zv and mzv = yv; 180 gives myv = -yv and
            // mzv = -zv; 270 gives myv = zv and mzv = -yv. mxv is never changed.
            if (panelAngle.AngleAxis == 90.0d || panelAngle.AngleAxis == 270.0d)
            {
                myv = zv;
                mzv = yv;
            }
            if (panelAngle.AngleAxis == 90.0d || panelAngle.AngleAxis == 180.0d)
            {
                myv = -myv;
            }
            if (panelAngle.AngleAxis == 180.0d || panelAngle.AngleAxis == 270.0d)
            {
                mzv = -mzv;
            }
        }

        /// <summary>
        /// 始点配置
        /// </summary>
        /// <param name="xv">単位ベクトル</param>
        /// <param name="yv">単位ベクトル</param>
        /// <param name="zv">単位ベクトル</param>
        /// <param name="heightA">サイズ</param>
        /// <param name="heightB">サイズ</param>
        /// <param name="centerPoint">修正する始点</param>
        private void ReviseBaseAlignment(ValleLia.Math.Point xv, ValleLia.Math.Point yv, ValleLia.Math.Point zv
                                              , double heightA, double heightB, ref ValleLia.Math.Point centerPoint)
        {
            Point mxv = default(Point);
            Point myv = default(Point);
            Point mzv = default(Point);
            double mheightA;
            double mheightB;

            // At 90 and 270 degrees the two sizes swap, matching the swapped vectors returned by
            // GetViewVector.
            mheightB = heightB;
            mheightA = heightA;

            if (panelAngle.AngleAxis == 90.0d || panelAngle.AngleAxis == 270.0d)
            {
                mheightB = heightA;
                mheightA = heightB;
            }

            GetViewVector(xv, yv, zv, ref mxv, ref myv, ref mzv);

            // In mode 0 the horizontal choice moves along myv by half of mheightB and the vertical
            // choice along mzv by half of mheightA; LeftBottom leaves that direction unmoved.
            if (panelAngle.RadioType == 0)
            {
                if (panelAngle.BaseAlignH != Alignment.LeftBottom)
                {
                    // RightBottom moves against myv, and any other value besides LeftBottom moves
                    // with it: mheightB 40 shifts the point 20 either way.
                    if (panelAngle.BaseAlignH == Alignment.RightBottom)
                    {
                        Point manme = myv * mheightB * 0.5;
                        centerPoint -= manme;
                    }
                    else
                    {
                        Point myane = myv * mheightB * 0.5;
                        centerPoint += myane;
                    }
                }
                if (panelAngle.BaseAlignV != Alignment.LeftBottom)
                {
                    // LeftTop moves against mzv, and any other value besides LeftBottom moves with
                    // it, by half of mheightA.
                    if (panelAngle.BaseAlignV == Alignment.LeftTop)
                    {
                        Point manmxe = mzv * mheightA * 0.5;
                        centerPoint -= manmxe;
                    }
                    else
                    {
                        Point mxane = mzv * mheightA * 0.5;
                        centerPoint += mxane;
                    }
                }
            }
            else
            {
                // In mode 1 the axes trade roles: the horizontal choice uses mzv with mheightA and
                // the vertical choice uses myv with mheightB.
                if (panelAngle.BaseAlignH != Alignment.LeftBottom)
                {
                    if (panelAngle.BaseAlignH == Alignment.RightBottom)
                    {
                        Point mambys = mzv * mheightA * 0.5;
                        centerPoint -= mambys;
                    }
                    else
                    {
                        Point mbys = mzv * mheightA * 0.5;
                        centerPoint += mbys;
                    }
                }
                if (panelAngle.BaseAlignV != Alignment.LeftBottom)
                {
                    if (panelAngle.BaseAlignV == Alignment.LeftTop)
                    {
                        Point msxany = myv * mheightB * 0.5;
                        centerPoint -= msxany;
                    }
                    else
                    {
                        Point siinv = myv * mheightB * 0.5;
                        centerPoint += siinv;
                    }
                }
            }
        }

        /// <summary>
        /// ラジオボタンタイプ変更
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void RadioTypeChanged(object sender, EventArgs e)
        {
            // Switching between one-click and two-click placement invalidates the preview and any
            // picks, then the prompt is set for the new mode.
            CancelUpdateEntities();
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            if (panelAngle.RadioType == 1)
                OperationMessage = $"Specify position to place {typeName}.";
            else
                OperationMessage = $"Specify starting point of {typeName}.";
        }

        /// <summary>
        /// LightGaugeSteelTypeChanged
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void LightGaugeSteelTypeChanged(object sender, EventArgs e)
        {
            // A new kind rebinds the layer defaults and initial layer: kinds 1 to 3 to
            // CeilingLayerInitialKey, 4 to 7 to WallLayerInitialKey, and other values change
            // neither.
            switch (panel.LightGaugeSteelType)
            {
                case 1:
                case 2:
                case 3:
                    SetDefaultLayerInfo(CeilingLayerInitialKey, 132, 1, 1);
                    SetLayerInitial(CeilingLayerInitialKey);
                    break;
                case 4:
                case 5:
                case 6:
                case 7:
                    SetDefaultLayerInfo(WallLayerInitialKey, 132, 1, 1);
                    SetLayerInitial(WallLayerInitialKey);
                    break;
                default:
                    break;
            }
            // The angle panel is told the new kind, as OnStart does at startup.
            panelAngle.SetLightGaugeSteelType(panel.LightGaugeSteelType);

            panel.SetCheckBoxEnable(true);
            // The preview and any partial pick belong to the previous kind, so they are discarded.
            CancelUpdateEntities();
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            if (panelAngle.RadioType == 1)
                OperationMessage = $"Specify position to place {typeName}.";
            else
                OperationMessage = $"Specify starting point of {typeName}.";
        }

        private void PanelChanged(object sender, EventArgs e)
        {
            // Rebuilds the preview from the last cursor point cached by CreateLightGaugeSteel;
            // before any mouse move nothing is cached and only a redraw happens.
            var cmd = cmdSelectedPoint;
            if(cmd != null)
                CreateLightGaugeSteel(cmd, null);
            Invalidate();
        }

        /// <summary>
        /// 外部参照用の旗でタイプを最初から決定する
        /// </summary>
        /// <param name="flag">旗</param>
        public void SetTypeFlag(int flag)
        {
            // Discards the preview of the previous kind before the kind number changes.
            CancelUpdateEntities();
            // radioType selects the creator method in CreateLightGaugeSteel.
            radioType = flag;

            // Each kind number 1 to 7 gets its prompt name; any other value leaves typeName as it
            // was.
            switch (flag)
            {
                case 1:
                    typeName = "Single bar";
                    break;
                case 2:
                    typeName = "Double bar";
                    break;
                case 3:
                    typeName = "Channel";
                    break;
                case 4:
                    typeName = "Runner";
                    break;
                case 5:
                    typeName = "Stud";
                    break;
                case 6:
                    typeName = "Rectangle shaped stud";
                    break;
                case 7:
                    typeName = "Swing stopper";
                    break;
            }

            // Refreshes the prompt so it names the new kind in the current placement mode.
            if (panelAngle.RadioType == 1)
                OperationMessage = $"Specify position to place {typeName}.";
            else
                OperationMessage = $"Specify starting point of {typeName}.";
        }
    }

}
