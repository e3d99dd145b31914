/*
 * Edits runs of facility routes (pipes, spiral ducts, electrical racks and busducts, or
 * rectangular ducts, chosen from the command arguments). It can assign standard cut lengths,
 * divide at a length, undo or join cuts, retype one segment's length in an on-screen dialog, or
 * only show lengths. A radio panel picks the operation, and selection callbacks and Enter dispatch
 * to Exec methods. Those methods switch off automatic-division settings, call a Container
 * operation, restore the settings and redraw length labels; the caller then flushes or cancels
 * pending updates. Label state lives in shared rubber fields whose lists OnInitialize creates, so
 * it must run before any rubber method.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using ValleLia.Commands.Drawing;
using ValleLia.Commands.Parts;

using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Databases;
using ValleLia.Primitives;

using ValleLia.Forms;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using GdiColor = System.Drawing.Color;
using PointF = ValleLia.Math.PointF;


namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// Command whose panels, selectable entity types and messages all depend on the PanelMode fixed
    /// in OnInitialize. Per-operation behaviour is chosen at each callback by asking the first
    /// panel which radio mode is active.
    /// </summary>
    public class CutlengthM : ValleLia.Commands.Command
    {
        /// <summary>
        /// Product family the command works on. SpiralDuct, ElBusDuct and Duct each accept only
        /// specific EntityType strings in OnSelectingEntity, while Pipe accepts every route except
        /// spiral and rectangular ducts.
        /// </summary>
        public enum PanelMode
        {
            Pipe,
            SpiralDuct,
            ElBusDuct,
            Duct,
        }

        /// <summary>
        /// Starts as Pipe, but OnInitialize always overwrites it from the fourth command token.
        /// </summary>
        private PanelMode mode = PanelMode.Pipe;
        /// <summary>
        /// Operation selector; its IsCutLengthMode, IsDivideMode, IsResetMode, IsJoinMode,
        /// IsSetLengthMode and IsConfirmMode queries drive every dispatch in this class.
        /// </summary>
        private CutlengthMPanel panel;
        /// <summary>
        /// Holds the divide length, the real-versus-centre toggle (DivideCenterLength), the reverse
        /// option and the whole-section option read by the Exec methods.
        /// </summary>
        private CutlengthMPanel2 panel2;
        /// <summary>
        /// Created only in Pipe and Duct modes, so every packing or gasket access first checks it
        /// for null.
        /// </summary>
        private CutlengthMPanel3? panel3;
        /// <summary>
        /// Created only in Pipe mode; GetPanelPartsID reads it to decide whether a joint part is
        /// attached to cuts.
        /// </summary>
        private SpotPartsCreatePanel? spotPartsCreatePanel;

        private SelectEntity selectEntity;

        /// <summary>
        /// Replaced by a new dialog on every ExecSetLength2 call; ChangeEntities, SetTextPos and
        /// SetRadioPos dereference it, so they only run after a set-length pick.
        /// </summary>
        private SetLengthDialog? dialog;

        private ValleLia.Commands.Parts.SpotPartsCreateDialog? spotPartsCreateDialog;

        /// <summary>
        /// Length of facilityEntity measured when the set-length dialog opens; ChangeEntities moves
        /// the route by the dialog value minus this value.
        /// </summary>
        private double length;
        private bool anchor;
        /// <summary>
        /// Entity whose length the set-length dialog edits; set in ExecSetLength2 and read by the
        /// dialog callbacks.
        /// </summary>
        private FacilityEntity? facilityEntity;

        /// <summary>
        /// Every rubber label currently added to the view, kept so DeleteRubber can remove exactly
        /// those.
        /// </summary>
        private List<RubberOfRouteText>? rubberItems;
        /// <summary>
        /// Container of the route whose labels were last drawn, or 0 after DeleteRubber; OnBack
        /// uses it to redraw labels after an undo.
        /// </summary>
        private uint currentContainerID;
        /// <summary>
        /// In Duct mode, IDs of the labelled route with the picked entity first; OnBack searches it
        /// for an entity that survived the undo.
        /// </summary>
        private List<uint>? currentDuctIDs;
        /// <summary>
        /// Last container and entity passed to ShowRubber(Container?, FacilityEntity?), so option,
        /// radio and centre-length changes can redraw the same labels.
        /// </summary>
        private Container? rubberContainer;
        private FacilityEntity? rubberFacilityEntity;

        public CutlengthM() { }

        /// <summary>
        /// Reports the command as present and enabled regardless of the selection.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity,
            ValleLia.Tools.CommandStatus status)
        {
            status.Exists = true;
            status.Enabled = true;
        }
        /// <summary>
        /// Resets selection and rubber state, then picks the mode from cmd[3]. For example, a
        /// fourth token "Duct" gives Duct mode with panel, panel2 and panel3 but no joint panel; a
        /// missing or unknown token gives Pipe mode.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args,
            SelectEntity selectEntity)
        {
            selectEntity.Clear();
            this.selectEntity = selectEntity;
            rubberItems = new List<RubberOfRouteText>();
            rubberContainer = null;
            rubberFacilityEntity = null;

            // Both rubber lists must exist before OnEnd, OnBack or any ShowRubber call, because
            // DeleteRubber dereferences them without a null check.
            currentDuctIDs = new List<uint>();
            if (cmd.Length > 3 && cmd[3] == "SpiralDuct")
            {
                this.mode = PanelMode.SpiralDuct;
            }
            else if (cmd.Length > 3 && cmd[3] == "ElBusDuct")
            {
                this.mode = PanelMode.ElBusDuct;
            }
            else if (cmd.Length > 3 && cmd[3] == "Duct")
            {
                this.mode = PanelMode.Duct;
            }
            else
            {
                this.mode = PanelMode.Pipe;
            }
            // The operation panel and panel2 are added before their event handlers are wired, and
            // panel2 must exist before SetRectDuctLengthHistory, which checks it.
            panel = new CutlengthMPanel(mode);
            this.AddPanel(panel, 10);
            panel.RadioChanged += Panel1RadioChanged;

            panel2 = new CutlengthMPanel2(mode);
            this.AddPanel(panel2, 10);
            // Only does anything in Duct mode, where it seeds panel2's length history from the
            // document's duct cut-length tables.
            SetRectDuctLengthHistory();
            panel2.DivideCenterLengthChanged += Panel2DivideCenterLengthChanged;

            if (this.mode == PanelMode.Pipe ||
                this.mode == PanelMode.Duct)
            {
                panel3 = new CutlengthMPanel3(this.mode);
                this.AddPanel(panel3, 10);
            }
            // The joint-part panel and its dialog exist only for pipes. The dialog is built now so
            // GetPanelPartsID can read its selected part before the user ever opens it.
            if (this.mode == PanelMode.Pipe)
            {
                spotPartsCreatePanel = new SpotPartsCreatePanel();
                spotPartsCreatePanel.SetCutlengthMPanel();
                this.AddPanel(spotPartsCreatePanel, 20);
                spotPartsCreatePanel.ButtonOpenClick += SpotPartsEditShowDialog;

                spotPartsCreateDialog = this.CreateSpotPartsCreateDialog();
                SetSpotPartsCreatePanelTextAndImage(spotPartsCreateDialog, spotPartsCreatePanel);

                //切断割付けをする場合は管継手パネルを有効
                spotPartsCreatePanel.EnableCutlengthMPanel((panel.IsCutLengthMode() || panel.IsDivideMode()
                    || panel.IsResetMode() || panel.IsJoinMode()) ? true : false);
            }
            // GC.KeepAlive keeps this instance reachable up to the call and has no other effect;
            // the same call recurs throughout the class.
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Order matters: selection options, message and panel2 state are derived from the current
        /// radio before the selection object is handed to the framework as the active pick target.
        /// </summary>
        public override void OnStart()
        {
            SetSelectModeforPanel1Radioe();

            SetOperationMessage();

            SetPanel2Enable();

            this.SelectItem = selectEntity;
        }

        /// <summary>
        /// Labels are removed before the selection is cleared so no rubber text outlives the
        /// command.
        /// </summary>
        public override void OnEnd()
        {
            DeleteRubber();
            this.selectEntity.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Redraws with the remembered container or entity so label lengths follow changed options;
        /// nothing is drawn if neither was ever shown.
        /// </summary>
        public override void OnOptionSettingsChanged()
        {
            Container? container = this.rubberContainer;
            if (container != null || rubberFacilityEntity != null)
            {
                ShowRubber(container, rubberFacilityEntity);
            }
        }

        /// <summary>
        /// Filter that returns true to let an entity be picked. It rejects SingleLine, unit charts,
        /// modules and types outside the mode's family. It then requires a route that is not
        /// flexible duct and not electrical, except in ElBusDuct mode. In set-length mode at least
        /// one neighbour must be movable per CheckEnableEntity; in join mode a later pick must
        /// share the first pick's ContainerID. For example, in Pipe mode a "Facility.Duct.Duct"
        /// entity is refused.
        /// </summary>
        [return:MarshalAs(UnmanagedType.U1)]
        public override bool OnSelectingEntity(DbEntity? entity)
        {
            bool enableP = false, enableB = false;

            if (entity is FacilityEntity fe && !fe.IsUnitChart() && !fe.IsModule)
            {
                if (fe.GetType() == typeof(SingleLine))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (this.mode == PanelMode.SpiralDuct)
                {
                    if (fe.EntityType != "Facility.Pipe.SpiralDuct") //スパイラルダクトのみ
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                else if (this.mode == PanelMode.ElBusDuct)
                {
                    if (fe.EntityType != "Facility.ElRack.Busduct" &&
                        fe.EntityType != "Facility.ElRack.Rack" &&
                        fe.EntityType != "Facility.ElRack.Duct" &&
                        fe.EntityType != "Facility.ElRack.Laceway") //ケーブルラック、ケーブルダクト、レースウェイ、バスダクトのみ
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                else if (this.mode == PanelMode.Duct)
                {
                    if (fe.EntityType != "Facility.Duct.Duct") //角ダクトのみ
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                else
                {
                    if (fe.EntityType == "Facility.Pipe.SpiralDuct" || //スパイラルダクト以外
                        fe.EntityType == "Facility.Duct.Duct") //角ダクト以外
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                //フレキシブルダクトなら選択しない
                if (fe.IsRoute() && !(mode != PanelMode.ElBusDuct && fe.IsElectric())
                    && fe.EntityType != "Facility.Pipe.FlexibleDuct")
                {
                    if (this.panel.IsSetLengthMode())
                    {
                        if (CheckEnableEntity(entity, ref enableP, ref enableB))
                        {
                            if (enableP || enableB)
                            {
                                GC.KeepAlive(this);
                                return true;
                            }
                        }
                        return false;
                    }
                    else if (this.panel.IsJoinMode() && this.selectEntity.Count > 0)
                    {
                        // Only the first pick's container is compared, so join candidates are
                        // confined to one route system.
                        FacilityEntity? seFent = selectEntity[0].Entity as FacilityEntity;
                        if (seFent != null && seFent.ContainerID != fe.ContainerID) //同一系統ではないものは処理対象としない
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }//end override OnSelectingEntity

        /// <summary>
        /// Runs after each pick. Two picks in join mode trigger the join at once. One pick runs the
        /// other modes, except cut-length, which waits for Enter. Success flushes the pending
        /// updates and recalculates; failure cancels them. The selection is then cleared so the
        /// next pick starts fresh.
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            if (selectEntity.Count > 1)
            {
                if (panel.IsJoinMode()) //2本選択しかないので自動で処理をする
                {
                    if (ExecJoin())
                    {
                        Invalidate();
                        FlushUpdateEntities();
                        Calc_UpdateLiftingHeight();//揚程再計算
                        Calc_UpdateStaticPressure(); //静圧再計算

                    }
                    else
                    {
                        CancelUpdateEntities();
                    }
                    this.selectEntity.Clear();
                    this.SelectItem = this.selectEntity;
                }
            }
            else if (selectEntity.Count > 0)
            {
                // Set-length opens the dialog and keeps the selection, because SetTextPos and
                // SetRadioPos read the last selected item's viewport and panel.
                if (panel.IsSetLengthMode())
                {
                    ExecSetLength2();
                }
                else
                {
                    bool ret;
                    if (panel.IsResetMode()) //定尺割りを戻すなら
                    {
                        ret = ExecReset();
                    }
                    else if (panel.IsDivideMode()) //分割配管なら
                    {
                        // rev and the entity list come from where the pick landed; see the two
                        // lookup methods for how the direction is chosen.
                        bool rev = false;
                        // 指定長さで分割、中心実長で分割
                        double length = panel2.Length;
                        bool divCenterMode = panel2.DivideCenterLength;
                        DbEntities? entities = null;

                        // An empty PartsID means no joint part; in Pipe mode a part is filled in
                        // only when the joint panel asks for it.
                        var partsID = this.GetPanelPartsID();

                        // When a single member is divided, a wedge lookup is tried first; it
                        // yields nothing outside Pipe mode or when no wedge is near, and the
                        // general lookup then takes over.
                        if (!panel2.SelectedSection) //部材の１つを指定して割るとき
                        {
                            entities = GetDivideModeEntitiesAndReverse_Wedge(
                                selectEntity[0], ref rev);
                        }
                        //ブランチを選択した場合等でなどレンジが0以下なら選択部材の１つで分割
                        if (entities == null || entities.Count == 0)
                        {
                            entities = GetDivideModeEntitiesAndReverse(
                                selectEntity[0], ref rev);
                        }

                        // once is true exactly when a single member is divided rather than the
                        // whole section.
                        bool once = panel2.SelectedSection ? false : true;

                        ret = ExecCutLength(entities, partsID, rev, length, once, divCenterMode);

                        //角ダクトでは指定値を入力履歴に入れておく
                        if (ret)
                        {
                            // Only in Duct mode is a successfully used divide length added to
                            // panel2's history.
                            if (this.mode == PanelMode.Duct)
                            {
                                panel2.AddlengthHistory(panel2.Length);
                            }
                        }
                    }
                    else if (panel.IsConfirmMode()) //長さを確認するなら
                    {
                        ret = ExecConfirm();
                    }
                    else //定尺にカットするなら(Enterで実行する)
                    {
                        // Cut-length mode does nothing here; OnEnter runs it over the whole
                        // selection, so the picks are left in place.
                        return;
                    }
                    if (ret)
                    {
                        Invalidate();
                        FlushUpdateEntities();
                        Calc_UpdateLiftingHeight();//揚程再計算
                        Calc_UpdateStaticPressure(); //静圧再計算
                    }
                    else
                    {
                        CancelUpdateEntities();
                    }
                    this.selectEntity.Clear();
                    this.SelectItem = this.selectEntity;
                }
            }
        }//end override OnSelelctChangedEntity

        /// <summary>
        /// Enter with the selection active and empty ends the command. Otherwise only cut-length
        /// mode does work, over every selected entity, with rev from panel2.SelectedRev, a length
        /// of 0 and once false. Other modes just cancel pending updates. The selection is cleared
        /// in every non-ending path.
        /// </summary>
        public override void OnEnter()
        {
            SelectEntity selObjs = selectEntity;
            //なにも選択せずEnter
            if (SelectItem == selObjs && selObjs.Count == 0)
            {
                CommandEnd();
            }
            else
            {
                //定尺なら表示調整をして終了
                if (panel.IsCutLengthMode())
                {
                    bool ret;
                    // GetEntities expands single-line picks and bent pipe groups so whole runs are
                    // passed to the cut.
                    var entities = GetEntities(selectEntity);

                    var partsID = this.GetPanelPartsID();

                    ret = ExecCutLength(entities, partsID, panel2.SelectedRev, 0, false, panel2.DivideCenterLength);
                    if (ret)
                    {
                        Invalidate();
                        FlushUpdateEntities();
                        Calc_UpdateLiftingHeight();//揚程再計算
                        Calc_UpdateStaticPressure(); //静圧再計算
                    }
                    else
                    {
                        CancelUpdateEntities();
                    }
                }
                else
                {
                    this.CancelUpdateEntities();
                }

                this.selectEntity.Clear();
                this.SelectItem = this.selectEntity;
            }
        }

        /// <summary>
        /// Enter is always offered, since it either runs the cut or ends the command.
        /// </summary>
        public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Back first discards pending previews. A null SelectItem means the set-length dialog took
        /// over the pick, so the selection is restored. Otherwise one flushed step is undone if any
        /// exist, else the command ends.
        /// </summary>
        public override void OnBack()
        {
            this.CancelUpdateEntities();

            if (this.SelectItem == null)
            {
                this.SelectItem = selectEntity;
            }
            else if (this.FlushCount > 0)
            {
                this.Undo();

                //Rubberによる表示
                if (currentContainerID != 0 || currentDuctIDs!.Count > 0)
                {
                    // After Undo the labelled entities may no longer exist, so the container and
                    // the first still-present duct ID are looked up again. Labels are deleted only
                    // when neither is found.
                    var container = this.FindEntity(currentContainerID) as Container;
                    FacilityEntity? fent = null;
                    for (int i = 0; i < currentDuctIDs!.Count; i++)
                    {
                        fent = this.FindEntity(currentDuctIDs[i]) as FacilityEntity;
                        if (fent != null) break;
                    }
                    if (container == null && fent == null)
                    {
                        DeleteRubber();
                    }
                    else
                    {
                        ShowRubber(container, fent);
                    }
                }
            }
            else
            {
                this.CommandEnd();
            }
        }

        public override void OnBackStatus(ValleLia.Tools.CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }//end override OnBackStatus

        /// <summary>
        /// Spiral and ElBus modes pass null for panel3 and the joint panel, matching that those
        /// were not created.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            CutlengthMContextPanel ctxPanel;
            if (this.mode == PanelMode.SpiralDuct || this.mode == PanelMode.ElBusDuct)
            {
                ctxPanel = new CutlengthMContextPanel(panel, panel2, null, null);
            }
            else
            {
                ctxPanel = new CutlengthMContextPanel(panel, panel2, panel3, spotPartsCreatePanel);
            }
            contextForm.Panel = ctxPanel;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// A context-menu click behaves exactly like pressing Enter.
        /// </summary>
        public void ClickContextMenuItem(object? sender, EventArgs? e)
        {
            this.OnEnter();
        }

        #region "メソッド" 部材テーブルボタンの処理以外

        /// <summary>
        /// Returns the straight run of nodes through the entity's container node and fills
        /// container through the ref. The result is an empty list when the entity is not a
        /// FacilityEntity or has no node.
        /// </summary>
        public List<ContainerNode> GetRouteSystemSelectionNodes(DbEntity entity, ref Container? container)
        {
            if (!(entity is FacilityEntity fEntity)) { return new List<ContainerNode>(); }
            var node = fEntity.GetContainerNode(ref container);
            if (node == null) { GC.KeepAlive(this); return new List<ContainerNode>(); }

            //先端系統での移動を取得
            var _returnValue = node.GetStraight();
            GC.KeepAlive(this); return _returnValue;
        }

        /// <summary>
        /// Returns an empty collection for single lines, non-facility entities and entities without
        /// a container. rev becomes true when the pick is nearest chained item 2. Only in Pipe mode
        /// is the container asked for the nearest wedge, which may also change rev. On success the
        /// result holds the wedge first and the picked entity second.
        /// </summary>
        public DbEntities GetDivideModeEntitiesAndReverse_Wedge(SelectedEntity selectedEntity, ref bool rev)
        {
            DbEntities ents = new DbEntities();

            if (selectedEntity.Entity.GetType() == typeof(SingleLine))
            {
                GC.KeepAlive(this);
                return ents;
            }
            if (!(selectedEntity.Entity is FacilityEntity entity))
            {
                return ents;
            }
            if (entity.GetContainer() is not Container container)
            {
                GC.KeepAlive(this);
                return ents;
            }

            var ptToPaper = Matrix.Identity;
            var vp = selectedEntity.Viewport;
            if (vp != null) { ptToPaper = vp.ToPaperMatrix; }

            //原点(ContainerNode.Movement.D.S)に近いかどうか
            rev = entity.GetNearChainedItemNo(selectedEntity.SelectPoint, ptToPaper, new short[] { 1, 2 }) == 2 ? true : false;

            //ウエッジ付き系統から該当箇所のウエッジを求める
            if (mode == PanelMode.Pipe)
            {
                var _returnValue2 = container.GetNearestWedgeEntity_CutlengthM(entity, selectedEntity.SelectPoint, ptToPaper, ref rev);
                if (_returnValue2 != null)
                {
                    ents.Add(_returnValue2);
                    ents.Add(selectedEntity.Entity);
                }
            }

            GC.KeepAlive(this);
            return ents;
        }

        /// <summary>
        /// Builds the run to divide and sets rev. A picked pipe in a bent group of more than one
        /// item uses that group. Otherwise a single-member divide uses just the pick. Section mode
        /// uses every route node of the straight run, extended by bent groups at either end. Single
        /// lines and non-facility picks give an empty collection.
        /// </summary>
        public DbEntities GetDivideModeEntitiesAndReverse(SelectedEntity selectedEntity, ref bool rev)
        {
            DbEntities ents = new DbEntities();

            if (selectedEntity.Entity.GetType() == typeof(SingleLine))
            {
                GC.KeepAlive(this);
                return ents;
            }
            if (!(selectedEntity.Entity is FacilityEntity entity))
            {
                return ents;
            }

            var ptToPaper = Matrix.Identity;
            var vp = selectedEntity.Viewport;
            if (vp != null) { ptToPaper = vp.ToPaperMatrix; }

            //原点(ContainerNode.Movement.D.S)に近いかどうか
            ents.Add(selectedEntity.Entity);
            // Initial direction: true when the pick is nearest chained item 2; later branches may
            // overwrite it.
            rev = entity.GetNearChainedItemNo(selectedEntity.SelectPoint, ptToPaper, new short[] { 1, 2 }) == 2 ? true : false;

            //エルボ付き配管から該当箇所のエルボを求める
            var find = new DbEntities();

            if (selectedEntity.Entity is Pipe fPipe)
            {
                find = fPipe.GetBendRouteEntities();
            }

            var fPipes = new DbEntities();
            var rPipes = new DbEntities();
            // The loop splits the bent group at the picked pipe. Items are added to fPipes until
            // the pick, which goes into both lists, and then to rPipes. For example, with [P1, B,
            // P2, B, P3] and P2 picked, fPipes is [P1, B, P2], rPipes is [P2, B, P3], count is 3
            // and index is 2.
            if (find.Count > 1)
            {
                double count = 0.0, index = 0.0;
                var target = fPipes;
                foreach (DbEntity f1 in find)
                {
                    target.Add(f1);
                    if (f1 is Pipe f2)
                    {
                        count++;
                        uint id = selectedEntity.Entity.ID;
                        if (f2.ID == id)
                        {
                            index = count;
                            target = rPipes;
                            rPipes.Add(f1);
                        }
                    }
                }
                // For a single member, rev decides which half is returned: the part up to the
                // pick, or the pick and what follows.
                if (!panel2.SelectedSection) //部材の１つを指定して割るとき
                {
                    if (rev)
                    {
                        GC.KeepAlive(this);
                        return fPipes;
                    }
                    else
                    {
                        return rPipes;
                    }
                }
                // For the whole section, the pick's position in the group sets the direction. With
                // count 3 and index 2, middle is 1 and index equals middle + 1, so the odd middle
                // pipe keeps the pick-based rev. Index 3 would exceed middle and set rev true.
                var middle = Calc.RoundDown(count * 0.5, 0);
                if ((middle * 2.0 == count) || (index != (middle + 1)))
                {
                    if (index > middle)
                    {
                        rev = true;
                    }
                    else
                    {
                        rev = false;
                    }
                }
                GC.KeepAlive(this);
                return find;

            }
            else if (!panel2.SelectedSection) //部材の１つを指定して割るとき
            {
                DbEntities _returnValue1 = ents;
                GC.KeepAlive(this); return _returnValue1;
            }

            // Section mode from here: the pick-only contents are discarded and rebuilt from the
            // straight run. Fewer than two nodes returns empty.
            ents.Clear();
            Container? container = null;
            var nodes = GetRouteSystemSelectionNodes(selectedEntity.Entity, ref container);
            if (nodes.Count < 2) { GC.KeepAlive(this); return ents; }
            var sPipes = new DbEntities();
            var eB4Pipes = new DbEntities();
            // Two passes, each inspecting only the first route node from one end (the inner break
            // stops after it). That node's bent group, if larger than one, is saved as the start
            // or end extension.
            for (var n = 0; n < 2; n++)
            {
                //端の軸のエルボ付き配管を求める
                for (var c = 0; c < nodes.Count; c++)
                {
                    if (!nodes[c].IsRoute()) continue;
                    var routeEnt = FindEntity(nodes[c].ID) as FacilityEntity;
                    if (routeEnt != null)
                    {
                        var B4 = routeEnt.GetBendRouteEntities();
                        if (B4.Count > 1)
                        {
                            if (n == 0)
                            {
                                sPipes.Add(B4);
                            }
                            else
                            {
                                eB4Pipes.Add(B4);
                            }
                        }
                    }
                    break;
                }
                // The second reversal restores the original node order before the collection loop
                // below.
                nodes.Reverse();
            }

            // s and e end as the indices of the first and last route nodes; every route node's
            // entity is collected in order.
            var s = -1;
            var e = -1;
            var i = 0;
            while (i < nodes.Count)
            {

                if (nodes[i].IsRoute())
                {
                    var save = FindEntity(nodes[i].ID);
                    ents.Add(save);
                    if (s < 0)
                    {
                        s = i;
                    }

                    e = i;

                }

                i++;
            }

            // With only one route node, s equals e and the single entity is returned with rev
            // unchanged.
            if (s >= 0 && e >= 0 && s != e)
            {
                var sLine = nodes[s].Movement.GetLine();
                var sPoint = sLine.S * ptToPaper;

                var eLine = nodes[e].Movement.GetLine();
                var ePoint = eLine.E * ptToPaper;

                //指定点(選択点)がどちらに近いか
                var sSelectPoint = selectedEntity.SelectPoint * ptToPaper;
                var eSelectPoint = selectedEntity.SelectPoint * ptToPaper;
                // rev is true when the pick lies farther from the run's start point than from its
                // end point, both measured in paper coordinates.
                rev = (sPoint.DistanceXY(sSelectPoint) > ePoint.DistanceXY(eSelectPoint)) ? true : false;

                // When either end has a bent group, the start group, the run and the end group are
                // merged, their IDs listed in that order, reversed if rev, and the entities
                // re-fetched by ID.
                if (eB4Pipes.Count > 1 || sPipes.Count > 1)
                {
                    sPipes.Add(ents);
                    sPipes.Add(eB4Pipes);
                    var ids = new System.Collections.Generic.List<uint>();
                    foreach (DbEntity obj in sPipes)
                    {
                        ids.Add(obj.ID);
                    }
                    if (rev)
                    {
                        ids.Reverse();
                    }
                    ents.Clear();
                    foreach (var id in ids)
                    {
                        ents.Add(sPipes[id]);
                    }
                }
                GC.KeepAlive(this);
                return ents;
            }

            GC.KeepAlive(this);
            return ents;
        }

        /// <summary>
        /// Flattens the selection into entities to cut, skipping any pick whose own ID is already
        /// collected. Single lines expand to their IDs in the pick's viewport, pipes of exact type
        /// Pipe expand to their bent route group, and anything else is added as is.
        /// </summary>
        public DbEntities GetEntities(SelectEntity selectEntity)
        {
            DbEntities ents = new DbEntities();
            foreach (var obj in selectEntity.Items)
            {
                if (!ents.Contains(obj.Entity.ID))
                {
                    //単線図なら配管で取り出し
                    if (obj.Entity.GetType() == typeof(SingleLine))
                    {
                        var ids = ((SingleLine)obj.Entity).GetSingleLineIDs(obj.Viewport.ID);
                        if (ids != null)
                        {
                            foreach (var id in ids)
                            {
                                if (!ents.Contains(id))
                                {
                                    var ent = FindEntity(id);
                                    if (ent != null) ents.Add(ent);
                                }
                            }
                        }
                    }
                    else if (obj.Entity.GetType() == typeof(Pipe))
                    {
                        Pipe pipe = (Pipe)obj.Entity!;
                        ents.Add(pipe.GetBendRouteEntities());
                    }
                    else
                    {
                        ents.Add(obj.Entity);
                    }
                }
            }
            GC.KeepAlive(this);
            return ents;
        }

        /// <summary>
        /// Collects the entities of every node in each container referenced by the input. The
        /// searched list makes sure each ContainerID is expanded only once even when many inputs
        /// share it.
        /// </summary>
        public DbEntities GetContainerEntities(DbEntities entities)
        {
            var ret = new DbEntities();
            var searched = new List<uint>();

            foreach (var obj in entities.Values)
            {
                if (obj is FacilityEntity fe && fe.ContainerID != 0 &&
                    !searched.Contains(fe.ContainerID))
                {
                    searched.Add(fe.ContainerID);
                    if (this.FindEntity(fe.ContainerID) is Container container)
                    {
                        foreach (var node in container.Nodes.GetAllNodes())
                        {
                            if (!entities.Contains(node.ID) ||
                                !ret.Contains(node.ID))
                            {
                                var entity = this.FindEntity(node.ID);
                                if (entity != null) ret.Add(entity);
                            }
                        }
                    }
                }
            }

            var retBuf = new DbEntities();
            retBuf.Add(entities);
            retBuf.Add(ret);

            GC.KeepAlive(this);
            return ret;
        }//getcontenerentities

        /// <summary>
        /// Groups the entities by container and, for each container found, runs the cut with
        /// automatic division forced off and panel3's packing or gasket options applied. It then
        /// restores the settings and redraws labels. Empty input does nothing, and the method
        /// returns true on every path.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ExecCutLength(DbEntities entities, PartsID partsID, bool rev,
            double length, bool once, bool divCenterMode)
        {
            if (entities.Count > 0)
            {
                var containersContains = new List<uint>();
                var containersEntities = Container.GetContainerEntities(entities);
                foreach (var containerID in containersEntities.Keys)
                {
                    if (FindEntity(containerID) is Container container)
                    {
                        //自動分割を無し
                        var auto1 = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionDuct", true);
                        // Current values are read with default true, and the gasket values with
                        // defaults false and 5, so they can be written back after the cut.
                        var auto2 = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", true);
                        var auto3 = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRack", true);
                        var auto4 = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElDuct", true);
                        var auto5 = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRaceway", true);
                        var gasket = DrawingSettings.GetBoolean("StaticSettings.Facility.Gasket", false);
                        var gasketLen = DrawingSettings.GetDouble("StaticSettings.Facility.GasketLength", 5);

                        // Automatic division is switched off for the five route families while the
                        // container is rewritten.
                        DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", false);
                        DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", false);
                        DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRack", false);
                        DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElDuct", false);
                        DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRaceway", false);

                        // All three flags stay false when panel3 is absent, as in spiral and ElBus
                        // modes.
                        bool isPackingInput = false;
                        bool isPacking = false;
                        bool isGasketInput = false;
                        if (this.panel3 != null)
                        {
                            if (this.mode == PanelMode.Duct)
                            {
                                //panel3からデータを持ってきて処理を割り込ませる
                                container.GasketDeleteOrAdd(containersEntities[containerID],
                                    panel3.GasketNone, panel3.GasketLength);
                                // In Duct mode gaskets are added or removed first, and the gasket
                                // settings are set from panel3 so the cut sees them; both are
                                // restored after the cut.
                                DrawingSettings.set_Boolean("StaticSettings.Facility.Gasket",
                                    panel3.GasketNone ? false : true);
                                DrawingSettings.set_Double("StaticSettings.Facility.GasketLength",
                                    panel3.GasketLength);
                            }
                            else
                            {
                                // In pipe modes a typed packing width is stored in Settings and
                                // flags both packing and gasket input. Otherwise isPacking follows
                                // the packing-purpose option. The stored width is not restored
                                // afterwards.
                                if (this.panel3.PackingInput)
                                {
                                    isPackingInput = true;
                                    isGasketInput = true;
                                    Settings.set_Double("Facility.CutlengthM.PackingWidth", this.panel3.Length);
                                }
                                else
                                {
                                    isPacking = this.panel3.PackingPurpose ? true : isPacking;
                                }
                            }
                        }

                        container.CutlengthContainerM(containersEntities[containerID],
                            partsID, rev, length, isPacking, isPackingInput, isGasketInput, divCenterMode, once);

                        // The saved values are written back for all five division flags and both
                        // gasket settings, undoing the temporary changes above.
                        DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", auto1);
                        DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", auto2);
                        DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRack", auto3);
                        DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElDuct", auto4);
                        DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRaceway", auto5);
                        DrawingSettings.set_Boolean("StaticSettings.Facility.Gasket", gasket);
                        DrawingSettings.set_Double("StaticSettings.Facility.GasketLength", gasketLen);

                        // Only the first entity not marked deleted is passed on, because
                        // ShowRubber labels its whole container, or its whole route in Duct mode.
                        foreach (DbEntity obj in containersEntities[containerID])
                        {
                            if (obj.IsStatusDelete) continue;
                            ShowRubber(container, obj as FacilityEntity);
                            break;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return true;
        }//end ExecCutLength

        /// <summary>
        /// Removes cuts from the picked system. Section mode takes the straight run through the
        /// pick; otherwise the nodes from the pick with both upper and lower flags set. Returns
        /// false with no selection, no nodes or no container, and true after the reset.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ExecReset()
        {
            if (selectEntity.Count == 0) { GC.KeepAlive(this); return false; }

            Container? container = null;
            ContainerNodeCollection? nodes = null;
            if (panel2.SelectedSection)
            {
                nodes = new ContainerNodeCollection(
                    GetRouteSystemSelectionNodes(selectEntity[0].Entity, ref container));
            }
            else
            {
                if (selectEntity[0].Entity is FacilityEntity fent &&
                    fent.GetContainerNode(ref container) is ContainerNode cNode)
                {
                    var arg = new GetRouteArg();
                    arg.LowerFlag = true;
                    arg.UpperFlag = true;
                    nodes = container!.GetNodesWithParameter(arg, cNode);
                }
            }

            if (nodes != null && nodes.Count > 0 && container != null)
            {
                // Resets also receive the joint part choice from the joint panel.
                var partsID = GetPanelPartsID();

                //自動分割を無し
                var auto1 = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionDuct", true);
                var auto2 = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", true);
                var auto3 = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRack", true);
                var auto4 = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElDuct", true);
                var auto5 = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRaceway", true);

                DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", false);
                DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", false);
                DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRack", false);
                DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElDuct", false);
                DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRaceway", false);

                container.ResetContainerOfCutlength(nodes, partsID);
                DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", auto1);
                DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", auto2);
                DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRack", auto3);
                DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElDuct", auto4);
                DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRaceway", auto5);

                // Labels are redrawn from the first node whose entity still exists and is not
                // deleted, since the reset may delete merged pieces.
                foreach (ContainerNode node in nodes)
                {
                    var obj = FindEntity(node.ID);
                    if (obj != null)
                    {
                        if (obj.IsStatusDelete) continue;
                        ShowRubber(container, obj as FacilityEntity);
                        break;
                    }
                }

                GC.KeepAlive(this);
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Joins the cut pieces between the two picks. It takes the first pick's container and the
        /// nodes from its node to the second pick on the parent side, and resets cuts over exactly
        /// those. It returns false when fewer than two entities are picked, the container is
        /// missing or the first pick has no node.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ExecJoin()
        {
            if (selectEntity.Count < 2) { GC.KeepAlive(this); return false; }

            var thisEnt = selectEntity[0].Entity as FacilityEntity;
            var otherEnt = selectEntity[1].Entity as FacilityEntity;
            if (thisEnt != null && otherEnt != null)
            {
                var container = this.FindEntity(thisEnt.ContainerID) as Container;
                if (container == null) { GC.KeepAlive(this); return false; }

                SetRedrawLayout(this.CurrentLayoutID);

                var node = thisEnt.ContainerNode;
                if (node == null) { GC.KeepAlive(this); return false; }

                var partsID = GetPanelPartsID();

                //自動分割を無し
                var auto1 = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionDuct", true);
                var auto2 = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", true);
                var auto3 = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRack", true);
                var auto4 = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElDuct", true);
                var auto5 = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRaceway", true);

                DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", false);
                DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", false);
                DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRack", false);
                DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElDuct", false);
                DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRaceway", false);

                // The node list from the first pick toward the second pick's ID is wrapped in a
                // collection because ResetContainerOfCutlength takes one.
                var numList = node.GetBetweenNodes_OfParentSide(otherEnt.ID);
                var nodes = new ContainerNodeCollection();
                nodes.Add(numList);

                container.ResetContainerOfCutlength(nodes, partsID);


                DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", auto1);
                DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", auto2);
                DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRack", auto3);
                DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElDuct", auto4);
                DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRaceway", auto5);


                // Either pick may be deleted by the merge, so labels are drawn only for those that
                // survive.
                if (!thisEnt.IsStatusDelete)
                {
                    ShowRubber(container, thisEnt);
                }
                if (!otherEnt.IsStatusDelete)
                {
                    ShowRubber(container, otherEnt);
                }
            }
            return true;
        }

        /// <summary>
        /// Changes no geometry: with a facility pick it replaces the labels with those of the
        /// pick's container or route. It returns true so the caller proceeds normally.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ExecConfirm()
        {
            if (selectEntity.Count == 0) { GC.KeepAlive(this); return false; }

            if (selectEntity[0].Entity is FacilityEntity fEntity)
            {
                DeleteRubber();
                ShowRubber(fEntity.GetContainer(), fEntity);
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Measures the picked entity's current length and opens a modeless length dialog over the
        /// drawing panel. It then routes later input through DialogTextChanged, DialogbuttonClick
        /// and DialogClosed. It stops early when nothing is a facility entity or CheckEnableEntity
        /// finds no movable side.
        /// </summary>
        public void ExecSetLength2()
        {
            if (selectEntity.Count > 0)
            {

                var fent = selectEntity[0].Entity as FacilityEntity;
                this.facilityEntity = fent;
                if (fent == null) { GC.KeepAlive(this); return; }

                bool divCenterMode = panel2.DivideCenterLength;
                bool enableP = false, enableB = false;
                if (!CheckEnableEntity(this.facilityEntity, ref enableP, ref enableB))
                {
                    GC.KeepAlive(this);
                    return;
                }

                //ここからサイズのアンカー表示
                string? value = null;
                // For exact type Duct the real length is read first, but the non-Pipe branches
                // below then read the centre or real length parameter again.
                if (this.facilityEntity.GetType() == typeof(Duct))
                {
                    if (this.facilityEntity.GetParameter("LengthRealLines", ref value))
                    {
                        this.length = StringConvert.ToDouble(value); //文字が入っているデータは0になる
                    }
                }
                if (this.facilityEntity.GetType() == typeof(Pipe))
                {
                    Pipe? pipe = this.facilityEntity as Pipe;
                    // Centre mode uses the centre length with or without packing according to
                    // "PackingBaseCenter", minus the bends at both ends. For example, centre
                    // length 1000 with a 150 bend on each side gives 700.
                    if (divCenterMode)
                    {
                        this.length = (ValleLia.Application.Settings.GetBoolean
                            ("PackingBaseCenter", true)) ?
                            pipe!.LengthCenterLines_NoFake : pipe!.LengthCenterLines_NoFakeWithoutPacking;
                        this.length = this.length - this.GetNearPipeBendLength(pipe);
                    }
                    else
                    {
                        // Real mode takes the pipe's real length directly.
                        this.length = pipe!.LengthRealLines_NoFake;
                    }

                }
                else if (divCenterMode)
                {
                    if (this.facilityEntity.GetParameter("LengthCenterLines", ref value))
                    {
                        this.length = StringConvert.ToDouble(value); //文字が入っているデータは0になる
                    }
                }
                else
                {
                    if (this.facilityEntity.GetParameter("LengthRealLines", ref value))
                    {
                        this.length = StringConvert.ToDouble(value); //文字が入っているデータは0になる
                    }
                }
                // The dialog is placed over the drawing panel of the last pick, falling back to
                // the current panel when that panel is missing or hidden.
                dialog = new SetLengthDialog();
                int lastIndex = this.selectEntity.Count - 1;
                var panel = selectEntity[lastIndex].DrawingPanel;
                if (panel == null || !panel.Visible)
                {
                    panel = CurrentDrawingPanel!;
                }
                var panelWL = panel.Location;
                var panelPos = panel.PointToScreen(panelWL);
                dialog.Location = panelPos;
                var panelSize = panel.Size;
                dialog.Size = panelSize;

                // The measured length, rounded to two decimals, is the dialog's starting value.
                // MeasureAnchor starts true, which moves the branch side in ChangeEntities.
                dialog.SetDefLength(Calc.Round(this.length, 2));
                dialog.MeasureAnchor = true;

                // The dialog must be shown before its buttons and text box are positioned over the
                // route ends and base point.
                dialog.Show(panel);
                SetRadioPos();
                SetTextPos();

                this.OperationMessage = "長さを入力してください";
                // A null SelectItem stops further picks while the dialog is open, and it is how
                // OnBack recognises this state.
                this.SelectItem = null;
                dialog.TextChanged += DialogTextChanged;
                dialog.checkChanged += DialogbuttonClick;
                dialog.Closed += DialogClosed;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// In Duct mode, gathers every distinct Thickness value from the cut-length lists of
        /// rectangular-duct part subsets into a descending list for panel2's history.
        /// </summary>
        public void SetRectDuctLengthHistory()
        {
            if (this.mode == PanelMode.Duct && panel2 != null)
            {
                var updEntities = this.FindEntities(typeof(PartsSubSet));
                var list = new System.Collections.Generic.List<double>();
                foreach (var obj in updEntities.Values)
                {
                    var entity = obj as PartsSubSet;
                    if (entity == null) continue;
                    if (entity.IsRectDuct() == true)
                    {
                        var ductCutList = entity.GetDuctCutLengthList();
                        if (ductCutList != null && ductCutList.Count > 0)
                        {
                            for (var n = 0; n < ductCutList!.Count; n++)
                            {
                                //上から降順にしてリストに追加
                                var val = ductCutList[n].Thickness;
                                if (list.Contains(val)) continue;

                                // Insertion keeps the list sorted from largest to smallest. For
                                // example, 4000, 1820, 4000 and 2000 give [4000], then [4000,
                                // 1820], then skip the exact duplicate, then insert 2000 at index
                                // 1 to give [4000, 2000, 1820].
                                var index = -1;
                                for (var i = 0; i < list.Count; i++)
                                {
                                    if (list[i] < val)
                                    {
                                        index = i;
                                        break;
                                    }
                                }
                                if (index < 0)
                                {
                                    list.Add(val);
                                }
                                else
                                {
                                    list.Insert(index, val);
                                }
                            }
                        }
                    }
                }
                panel2.AddlengthHistory(list);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Enables panel2 and panel3 controls to match the radio. The length field is used only
        /// when dividing. The reverse option shows for cut-length and the display modes, and the
        /// section option for divide and reset. Packing or gasket input is only enabled for
        /// cut-length and divide.
        /// </summary>
        public void SetPanel2Enable()
        {
            if (this.panel.IsCutLengthMode())
            {
                panel2.LengthEnable = false;
                panel2.SelectedRevEnable = true;
                panel2.SelectedRevVisible = true;
                panel2.SelectedSectionVisible = false;
                if (this.panel3 != null)
                {
                    if (mode == PanelMode.Pipe)
                    {
                        panel3.PackingEnable = true;
                    }
                    else if (mode == PanelMode.Duct)
                    {
                        panel3.GasketEnable = true;
                    }
                }
                panel2.SetRadioText("実長で分割", "芯々で分割");
            }
            else if (this.panel.IsDivideMode())
            {
                panel2.LengthEnable = true;
                panel2.SelectedRevEnable = false;
                panel2.SelectedRevVisible = false;
                panel2.SelectedSectionVisible = true;
                if (this.panel3 != null)
                {
                    if (mode == PanelMode.Pipe)
                    {
                        panel3.PackingEnable = true;
                    }
                    else if (mode == PanelMode.Duct)
                    {
                        panel3.GasketEnable = true;
                    }
                }

                panel2.SetRadioText("実長で分割", "芯々で分割");
                panel2.SetOtherSectionText(false);
            }
            else
            {
                panel2.LengthEnable = false;
                if (panel.IsResetMode()) //定尺割りを戻すなら
                {
                    panel2.SelectedRevVisible = false;
                    panel2.SelectedSectionVisible = true;
                }
                else
                {
                    panel2.SelectedRevEnable = false;
                    panel2.SelectedRevVisible = true;
                    panel2.SelectedSectionVisible = false;
                }
                if (this.panel3 != null)
                {
                    this.panel3.PackingEnable = false;
                    this.panel3.GasketEnable = false;
                }

                if (panel.IsSetLengthMode())
                {
                    panel2.SetRadioText("実長で指定", "芯々で指定");
                }
                else
                {
                    panel2.SetRadioText("実長を表示", "芯々を表示");
                }
                panel2.SetOtherSectionText(true);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Chooses the prompt from the family and the radio; six prompts per family, one per radio
        /// mode. If no radio query matches, the previous message stays.
        /// </summary>
        public void SetOperationMessage()
        {
            if (this.mode == PanelMode.SpiralDuct)
            {
                if (this.panel.IsCutLengthMode())
                {
                    this.OperationMessage = "定尺の割付けを行うスパイラルダクトを選択します";
                }
                else if (this.panel.IsSetLengthMode())
                {
                    this.OperationMessage = "長さを変更するスパイラルダクトを選択します";
                }
                else if (this.panel.IsJoinMode())
                {
                    this.OperationMessage = "定尺で割られた部分を結合するスパイラルダクトを選択します";
                }
                else if (this.panel.IsDivideMode())
                {
                    this.OperationMessage = "分割するスパイラルダクトを選択します";
                }
                else if (this.panel.IsResetMode())
                {
                    this.OperationMessage = "定尺割りをなくすスパイラルダクト系統の一部を選択します";
                }
                else if (this.panel.IsConfirmMode())
                {
                    this.OperationMessage = "長さを確認するスパイラルダクト系統の一部を選択します";
                }
            }
            else if (this.mode == PanelMode.ElBusDuct)
            {
                if (this.panel.IsCutLengthMode())
                {
                    this.OperationMessage = "定尺の割付けを行うケーブルラック､ケーブルダクト､レースウェイ､バスダクトを選択します";
                }
                else if (this.panel.IsSetLengthMode())
                {
                    this.OperationMessage = "長さを変更するケーブルラック､ケーブルダクト､レースウェイ､バスダクトを選択します";
                }
                else if (this.panel.IsJoinMode())
                {
                    this.OperationMessage = "定尺で割られた部分を結合するケーブルラック､ケーブルダクト､レースウェイ､バスダクトを選択します";
                }
                else if (this.panel.IsDivideMode())
                {
                    this.OperationMessage = "分割するケーブルラック､ケーブルダクト､レースウェイ､バスダクトを選択します";
                }
                else if (this.panel.IsResetMode())
                {
                    this.OperationMessage = "定尺割りをなくすケーブルラック､ケーブルダクト､レースウェイ､バスダクト系統の一部を選択します";
                }
                else if (this.panel.IsConfirmMode())
                {
                    this.OperationMessage = "長さを確認するケーブルラック､ケーブルダクト､レースウェイ､バスダクト系統の一部を選択します";
                }
            }
            else if (this.mode == PanelMode.Duct)
            {
                if (this.panel.IsCutLengthMode())
                {
                    this.OperationMessage = "定尺の割付けを行う角ダクトを選択します";
                }
                else if (this.panel.IsSetLengthMode())
                {
                    this.OperationMessage = "長さを変更する角ダクトを選択します";
                }
                else if (this.panel.IsJoinMode())
                {
                    this.OperationMessage = "定尺で割られた部分を結合する角ダクトを選択します";
                }
                else if (this.panel.IsDivideMode())
                {
                    this.OperationMessage = "分割する角ダクトを選択します";
                }
                else if (this.panel.IsResetMode())
                {
                    this.OperationMessage = "定尺割りをなくす角ダクト系統の一部を選択します";
                }
                else if (this.panel.IsConfirmMode())
                {
                    this.OperationMessage = "長さを確認する角ダクト系統の一部を選択します";
                }
            }
            else
            {
                if (this.panel.IsCutLengthMode())
                {
                    this.OperationMessage = "定尺の割付けを行う配管を選択します";
                }
                else if (this.panel.IsSetLengthMode())
                {
                    this.OperationMessage = "長さを変更する配管を選択します";
                }
                else if (this.panel.IsJoinMode())
                {
                    this.OperationMessage = "定尺で割られた部分を結合する配管を選択します";
                }
                else if (this.panel.IsDivideMode())
                {
                    this.OperationMessage = "分割する配管を選択します";
                }
                else if (this.panel.IsResetMode())
                {
                    this.OperationMessage = "定尺割りをなくす配管系統の一部を選択します";
                }
                else if (this.panel.IsConfirmMode())
                {
                    this.OperationMessage = "長さを確認する配管系統の一部を選択します";
                }
            }
        }

        /// <summary>
        /// Modes that act on one or two precise picks turn off group, range and mini-bar selection;
        /// cut-length and confirm allow them so many runs can be collected.
        /// </summary>
        public void SetSelectModeforPanel1Radioe()
        {
            if (this.panel.IsSetLengthMode() || this.panel.IsDivideMode()
                || this.panel.IsResetMode() || this.panel.IsJoinMode())
            {
                this.selectEntity.EnabledSelectGroup = false;
                this.selectEntity.EnabledSelectRange = false;
                this.selectEntity.EnabledMiniBar = false;
            }
            else
            {
                this.selectEntity.EnabledSelectGroup = true;
                this.selectEntity.EnabledSelectRange = true;
                this.selectEntity.EnabledMiniBar = true;
            }
        }

        //ラジオボタンが切り替わったときの処理
        public void Panel1RadioChanged(object? sender, EventArgs? e)
        {
            // Switching operation discards previews and picks from the old mode before selection
            // options, prompt and panels are updated. Labels are redrawn from the remembered
            // container or entity.
            this.CancelUpdateEntities();
            this.selectEntity.Clear();

            this.SetSelectModeforPanel1Radioe();

            this.SetOperationMessage();

            this.SetPanel2Enable();
            //切断割付けをする場合は管継手パネルを有効
            if (this.spotPartsCreatePanel != null)
            {
                this.spotPartsCreatePanel.EnableCutlengthMPanel((panel.IsCutLengthMode() || panel.IsDivideMode()
                    || panel.IsResetMode() || panel.IsJoinMode()) ? true : false);
            }


            this.ShowRubber(rubberContainer, rubberFacilityEntity);
        }

        /// <summary>
        /// The button image is set only when the dialog has a tree selection and is cleared
        /// otherwise. The message text comes from the part's "名称" property and stays unchanged when
        /// there is no part.
        /// </summary>
        public void SetSpotPartsCreatePanelTextAndImage(ValleLia.Commands.Parts.SpotPartsCreateDialog? spotPartsCreateDialog, SpotPartsCreatePanel? panel)
        {
            if (spotPartsCreateDialog != null && panel != null)
            {
                if (spotPartsCreateDialog.Arg.SelectTreeList != null)
                {
                    panel.ButtonImage = spotPartsCreateDialog.GetButtonImage();
                }
                else
                {
                    panel.ButtonImage = null;
                }
                var partsItem = spotPartsCreateDialog.GetPartsItem();
                if (partsItem != null)
                {
                    panel.MsgText = partsItem.GetPropertyValue("名称", "");
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds a joint-part dialog for the pipe ribbon key. When no saved index exists for its
        /// initial tree path, or a backup ID is given, the tree path and title come from a part
        /// looked up by ID. That ID is a fixed default, or the backup when it is not empty. The
        /// dialog is then initialised.
        /// </summary>
        public ValleLia.Commands.Parts.SpotPartsCreateDialog CreateSpotPartsCreateDialog(PartsID? backUpPartsID)
        {
            /*----- 配管タブの"部材[管継手]"を表示 -----*/
            var spotPartsCommandArg = new Commands.Parts.SpotPartsCommandArg(
                Commands.Parts.SpotPartsCommandArg.SpotPartsModes.Normal);

            spotPartsCommandArg.Command = this;

            spotPartsCommandArg.DlgFileType =
                PartsSheetFileTypes.TabFileIndependence;

            spotPartsCommandArg.SelectedLanguage =
                ValleLia.Application.SpotPartsTreeLanguage;

            spotPartsCommandArg.CmdRibbonKey = @"PipeCutlengthM";


            var treePath = @"配管[部材]";
            var title = "";
            var defTreePath = spotPartsCommandArg.FindInitTreePath(
                @"TabJoint", treePath);
            // The resolved path loses its root folder prefix so it can form part of the saved
            // index key below.
            defTreePath = defTreePath.Replace(@"配管[部材]\", "");


            var indexKey = @"Cmd.Parts.SpotParts.配管[部材].PipeCutlengthM." + defTreePath + @".Index";
            // The lookup runs when nothing was saved for this path, or when a backup ID must be
            // restored after a cancelled dialog.
            if (ValleLia.Application.Parameters.ContainsKey(indexKey) == false ||
                backUpPartsID != null)
            {
                var spotParts = ValleLia.Application
                    .get_SpotPartsTreeItemsSystem(spotPartsCommandArg.SelectedLanguage);
                if (spotParts != null)
                {
                    var partsID = new ValleLia.Tools.PartsID(
                        "2-01-01-02-001", "100");
                    if (backUpPartsID != null && backUpPartsID.IsEmpty() == false)
                    {
                        partsID = backUpPartsID;
                    }

                    partsID = partsID.GetPartsIDByLanguage(
                        spotPartsCommandArg.SelectedLanguage);
                    // If the part is not found, treePath keeps its fixed root value and title
                    // stays empty.
                    var item = spotParts.FindParts(partsID.FolderFullID, "");
                    if (item != null)
                    {
                        treePath = item.Parent.FullPath;
                        title = partsID.FolderFullID;
                    }
                }
            }
            spotPartsCommandArg.SetDefault(treePath, title, "");
            spotPartsCommandArg.SelectTreeDialogName = spotPartsCommandArg.DefaultDialogName;
            spotPartsCommandArg.ExchangeNameSettings.Load(this.DocumentSettings);

            var spotPartsDialog = new ValleLia.Commands.Parts.SpotPartsCreateDialog();
            spotPartsDialog.Arg = spotPartsCommandArg;
            spotPartsDialog.OnInitialize();
            GC.KeepAlive(this);
            return spotPartsDialog;
        }

        public ValleLia.Commands.Parts.SpotPartsCreateDialog CreateSpotPartsCreateDialog()
        {
            return CreateSpotPartsCreateDialog(null);
        }

        /// <summary>
        /// The parts ID is captured before the modal dialog so that a cancel can rebuild the dialog
        /// from it and keep the earlier choice. The window size is saved whatever the result.
        /// </summary>
        public void SpotPartsEditShowDialog(object? @object, EventArgs? args)
        {
            var partsID = this.GetPanelPartsID();


            DialogResult ret = ValleLia.Application.ModalDialog.Show(spotPartsCreateDialog);
            ValleLia.Application.Parameters.SetWindowSize("Cmd.Facility.CutlengthM.SpotPartsCreateDialog.", spotPartsCreateDialog);

            if (ret == DialogResult.OK)
            {
                this.SetSpotPartsCreatePanelTextAndImage(spotPartsCreateDialog, spotPartsCreatePanel);
            }
            else
            {
                spotPartsCreateDialog = this.CreateSpotPartsCreateDialog(partsID);
            }
        }

        /// <summary>
        /// For exact types Pipe and Duct, reports which neighbours (parent, first branch) can move
        /// along the route. It is false when neither can or when the entity is electrical outside
        /// ElBus mode.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CheckMoveEnableSide(DbEntity entity, ref bool enableP, ref bool enableB)
        {
            enableP = false;
            enableB = false;
            if (!(entity is FacilityEntity fEntity)) { GC.KeepAlive(this); return false; }
            if (fEntity.GetType() == typeof(Pipe) || fEntity.GetType() == typeof(Duct))
            {
                if (mode != PanelMode.ElBusDuct && fEntity.IsElectric())
                {
                    GC.KeepAlive(this);
                    return false;
                }

                ContainerNode? node = fEntity.ContainerNode;

                if (node != null)
                {
                    if (node.Parent != null && node.Parent.GetMainNode().Movement.CanMoveOnRouteM())
                    {
                        enableP = true;
                    }
                    if (node.get_Branch(0) != null && node.get_Branch(0).GetMainNode().Movement.CanMoveOnRouteM())
                    {
                        enableB = true;
                    }
                }
                if (!enableP && !enableB)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        //長さの数値を書き換えたとき
        public void ChangeEntities()
        {
            // Previewed changes are cancelled first, so each keystroke starts from the original
            // geometry rather than piling moves onto the last preview.
            CancelUpdateEntities();

            var ent = facilityEntity;
            if (ent != null)
            {
                bool enableP = false, enableB = false;
                if (CheckEnableEntity(ent, ref enableP, ref enableB))
                {
                    //長さ変更の処理を行う
                    var moveVec = default(ValleLia.Math.Point);
                    var container = (Container)FindEntity(facilityEntity!.ContainerID)!;
                    var node = facilityEntity!.ContainerNode;
                    ContainerNode eiNode;
                    // The container is backed up before moving nodes.
                    container.Backup();

                    // Without MeasureAnchor the parent side moves against the node's direction;
                    // with it the branch side moves along it. In both cases the vector is scaled
                    // by the difference: typing 1200 over a measured 1000 scales it by 200.
                    if (!dialog!.MeasureAnchor) //片アンカーならば
                    {
                        eiNode = node.get_Branch(0)?.GetMainNode() ?? node;
                        moveVec = (-node.Movement.Vector) * ((double)(this.dialog.Length - this.length));
                        node = node.Parent.GetMainNode();
                    }
                    else //両アンカーのとき
                    {
                        eiNode = node.Parent?.GetMainNode() ?? node;
                        moveVec = (node.Movement.Vector) * ((double)(this.dialog.Length - this.length));
                        node = node.get_Branch(0).GetMainNode();
                    }

                    //自動分割を無し
                    var auto1 = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionDuct", true);
                    var auto2 = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", true);
                    var auto3 = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRack", true);
                    var auto4 = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElDuct", true);
                    var auto5 = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRaceway", true);

                    DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", false);
                    DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", false);
                    DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRack", false);
                    DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElDuct", false);
                    DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRaceway", false);

                    // A zero move vector skips the node move but still redraws labels and
                    // repositions the text.
                    if (!moveVec.IsEmpty())
                    {
                        container.MoveJointNode(node, eiNode, moveVec);
                    }
                    DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", auto1);
                    DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", auto2);
                    DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRack", auto3);
                    DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElDuct", auto4);
                    DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRaceway", auto5);
                    ShowRubber(container, facilityEntity);
                }
                SetRedrawRubber();
                SetTextPos();
            }
        }

        /// <summary>
        /// A change is applied only when the typed value differs from the measured length and is
        /// positive. Typing 0, a negative value or the original value cancels the preview instead.
        /// </summary>
        public void DialogTextChanged(object? sender, EventArgs? e)
        {
            //数値入力をした場合は、連動する数値をいくつか書き換える
            double len = this.length;
            if (!Calc.IsNearZero(System.Math.Abs(dialog!.Length - len)) &&
                !Calc.IsNearZero(System.Math.Abs(dialog.Length)) && dialog.Length >= 0)
            {
                this.ChangeEntities();
            }
            else
            {
                this.CancelUpdateEntities();
            }
        }

        /// <summary>
        /// Toggling the anchor recomputes the preview with the other side moving.
        /// </summary>
        public void DialogbuttonClick(object? sender, EventArgs? e)
        {
            anchor = dialog!.MeasureAnchor;
            this.ChangeEntities();
        }

        /// <summary>
        /// Closing the dialog unhooks its handlers, commits whatever preview is pending and
        /// recalculates. It then restores the set-length prompt and the pick, and ends the command
        /// when ObjectStart is set.
        /// </summary>
        public void DialogClosed(object? sender, EventArgs? e)
        {
            if (this.dialog != null)
            {
                this.dialog.TextChanged -= DialogTextChanged;
                this.dialog.checkChanged -= DialogbuttonClick;
                this.dialog.Closed -= DialogClosed;
            }

            this.FlushUpdateEntities();
            Calc_UpdateLiftingHeight();//揚程再計算
            Calc_UpdateStaticPressure(); //静圧再計算

            this.selectEntity.Clear();
            if (this.mode == PanelMode.SpiralDuct)
            {
                this.OperationMessage = "長さを変更するスパイラルダクトを指定します";
            }
            else if (this.mode == PanelMode.ElBusDuct)
            {
                this.OperationMessage = "長さを変更するケーブルラック、バスダクトを指定します";
            }
            else if (this.mode == PanelMode.Duct)
            {
                this.OperationMessage = "長さを変更する角ダクトを指定します";
            }
            else
            {
                this.OperationMessage = "長さを変更する配管を指定します";
            }
            this.SelectItem = this.selectEntity;


            if (ObjectStart)
            {
                this.CommandEnd();
            }
        }

        public void Panel2DivideCenterLengthChanged(object? sender, EventArgs? e)
        {
            this.ShowRubber(rubberContainer, rubberFacilityEntity);
        }

        /// <summary>
        /// Centres the dialog's text box on the entity's base point. The point is converted from
        /// viewport to paper, panel window and screen coordinates, then moved back by half the box
        /// size; an 80×20 box shifts 40 left and 10 up.
        /// </summary>
        private void SetTextPos()
        {
            var entity = facilityEntity;
            int last = this.selectEntity.Count - 1;
            var vport = selectEntity[last].Viewport;
            var paperPoint = entity!.BasePoint;

            if (vport != null)
            {
                paperPoint = vport.PointToPaper(paperPoint);
            }
            int lastIndex = this.selectEntity.Count - 1;
            var panel = selectEntity[lastIndex].DrawingPanel;
            if (panel == null || !panel.Visible)
            {
                panel = CurrentDrawingPanel!;
            }
            PointF wp = paperPoint;
            var windowPoint = panel!.PointToWindow(wp);
            var screenPoint = panel.PointToScreen(windowPoint);
            var size = dialog!.TextBoxSize;
            int w = size.Width / 2;
            screenPoint.X -= w;
            int h = size.Height / 2;
            screenPoint.Y -= h;
            dialog.SetTextBoxPos(screenPoint);
            dialog.CheckOverlap();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Places the dialog's two buttons at the route's ends in screen coordinates and enables
        /// them according to which sides can move. ElRack uses its insert points.
        /// </summary>
        private void SetRadioPos()
        {
            var lastIndex = this.selectEntity.Count - 1;
            var vport = selectEntity[lastIndex].Viewport;
            var ent = facilityEntity as IRoute;
            if (ent != null)
            {
                var divCenterMode = panel2.DivideCenterLength;
                bool enableP = false, enableB = false;
                CheckEnableEntity(facilityEntity!, ref enableP, ref enableB);
                var sPoint = ent.StartPoint;
                var ePoint = ent.EndPoint;
                var elBusDuct = facilityEntity as ElRack;
                if (elBusDuct != null)
                {
                    sPoint = elBusDuct.InsertStartPoint;
                    ePoint = elBusDuct.InsertEndPoint;
                }
                //芯々指定時はエルボ以外との接続側は芯線の端点を使う
                if (divCenterMode)
                {
                    var fCnode = facilityEntity!.GetContainerNode();
                    if (fCnode != null)
                    {
                        var line1 = fCnode.Movement.GetLine();

                        // In centre mode, an end not joined to a PipeBend uses the centreline end,
                        // so the button sits where the centre length is measured.
                        if (fCnode.Parent == null ||
                            FindEntity(fCnode.Parent.ID) is not PipeBend)
                        {
                            sPoint = line1.S;
                        }
                        if (fCnode.get_Branch(0) == null ||
                            FindEntity(fCnode.get_Branch(0).ID) is not PipeBend)
                        {
                            ePoint = line1.E;
                        }
                    }

                }
                if (vport != null)
                {
                    sPoint = vport.PointToPaper(sPoint);
                    ePoint = vport.PointToPaper(ePoint);
                }
                int last = this.selectEntity.Count - 1;
                var panel = selectEntity[last].DrawingPanel;
                if (panel == null || !panel.Visible)
                {
                    panel = CurrentDrawingPanel!;
                }
                PointF wsP = sPoint;
                var wsWindow = panel!.PointToWindow(wsP);
                var wsScreen = panel.PointToScreen(wsWindow);
                PointF weP = ePoint;
                var weWnd = panel.PointToWindow(weP);
                var weScr = panel.PointToScreen(weWnd);

                this.dialog!.SetLeftButtonPos(wsScreen);
                this.dialog.SetRightButtonPos(weScr);
                this.dialog.SetRadioEnable(enableB, enableP);

                this.dialog.CheckOverlap();
                GC.KeepAlive(this);
            }
        }//end

        [return: MarshalAs(UnmanagedType.U1)]
        private static bool CheckEnableEntity(DbEntity entity, ref bool enableP, ref bool enableB)
        {
            // Accepts exact types Pipe, Duct and ElRack, but among electrical ones only busduct,
            // rack, duct and laceway. enableP and enableB tell whether the parent and first-branch
            // main nodes pass IsEnableEntity, and the result is true when at least one does.
            enableP = false;
            enableB = false;
            if (entity is FacilityEntity fEntity)
            {
                if (fEntity.GetType() == typeof(Pipe) ||
                    fEntity.GetType() == typeof(Duct) ||
                    fEntity.GetType() == typeof(ElRack))
                {
                    if (fEntity.IsElectric() &&
                        !fEntity.IsElBusduct() && !fEntity.IsElRack() &&
                        !fEntity.IsElDuct() && !fEntity.IsElLaceway())
                    {
                        //上記以外の電気物
                        return false;
                    }

                    var node = fEntity.ContainerNode;
                    if (node != null)
                    {
                        if (node.Parent != null && IsEnableEntity(fEntity, node.Parent.GetMainNode()))
                        {
                            enableP = true;
                        }
                        if (node.get_Branch(0) != null && IsEnableEntity(fEntity, node.get_Branch(0).GetMainNode()))
                        {
                            enableB = true;
                        }
                    }

                    var p = enableP ? (byte)1 : (byte)0;
                    if (p == 0 && !enableB)
                    {
                        return false;
                    }
                    var b = enableB ? (byte)1 : (byte)0;
                    if (p != b)
                    {
                        if (p == 0 && node!.Parent != null)
                        {
                            var parent = entity.Database.FindEntity(node!.Parent.GetMainNode().ID);
                        }
                        else if (b == 0 && node!.get_Branch(0) != null)
                        {
                            var branch = entity.Database.FindEntity(node!.get_Branch(0).GetMainNode().ID);
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private static bool IsEnableEntity(FacilityEntity fent, ContainerNode node)
        {
            // Needs a node holding at least two nodes. Pipes also need route movement, spiral
            // ducts the spiral cut-length test, and every other type the general cut-length test.
            // Null input gives false.
            if (fent != null && node != null)
            {
                if (fent.IsPipe())
                {
                    if (node.Movement.CanMoveOnRouteM() && node.NodeCount >= 2) return true;
                }
                else if (fent.IsSpiralDuct())
                {
                    if (Container.IsCutLengthNode_Spiral(fent.Database, node, true) &&
                            node.NodeCount >= 2) return true;
                }
                else if (Container.IsCutLengthNode(fent.Database, node) && node.NodeCount >= 2) return true;
            }
            return false;
        }


        //rubber
        private void ShowRubber(DbEntities ents, UInt32Collection? exists)
        {
            // exists, when given, is a shared set of IDs already labelled, so overlapping routes
            // are labelled once. Entities not drawn in the current viewport are skipped. Duct mode
            // labels only "Facility.Duct.Duct"; other modes label exact types Pipe, Duct and
            // ElRack.
            foreach (var item in ents.Values)
            {
                if (exists != null)
                {
                    if (exists.Contains(item.ID)) continue;
                    exists.Add(item.ID);
                }
                if (item.IsDraw(this.CurrentViewport))
                {
                    RubberOfRouteText? rubber = null;
                    if (this.mode == PanelMode.Duct)
                    {
                        if (item.EntityType == "Facility.Duct.Duct")
                        {
                            //角ダクトの長さ
                            rubber = GetDuctRubberItem(item);
                        }
                    }
                    else
                    {
                        if (item.GetType() == typeof(Pipe))
                        {
                            //２ライン配管の長さ
                            rubber = GetPipeRubberItem(item);
                        }
                        else if (item.GetType() == typeof(Duct))
                        {
                            //ダクトの長さ
                            rubber = GetDuctRubberItem(item);
                        }
                        else if (item.GetType() == typeof(ElRack))
                        {
                            //ケーブルラック、ケーブルダクト、レースウェイ、バスダクトの長さ
                            rubber = GetElBusDuctRubberItem(item);
                        }
                    }
                    if (rubber != null)
                    {
                        this.AddRubberItem(rubber);
                        rubberItems!.Add(rubber);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Labels the entity's whole route plus the entity itself and records its container ID;
        /// nothing happens without a viewport.
        /// </summary>
        private void ShowRubber(FacilityEntity fent, UInt32Collection? exists)
        {
            if (fent != null && this.CurrentViewport != null)
            {
                currentContainerID = fent.ContainerID;
                var ents = fent.GetRouteAll(null);
                if (ents == null) ents = new DbEntities();
                ents.Add(fent);
                ShowRubber(ents, exists);
            }
        }
        /// <summary>
        /// Duct-mode labelling: remembers the entity, clears old labels and labels its route with
        /// both parameter flags. currentDuctIDs starts with the entity's ID followed by the route
        /// IDs, for OnBack to search.
        /// </summary>
        private void ShowRubber(FacilityEntity fent)
        {
            rubberFacilityEntity = fent;
            DeleteRubber();
            if (fent != null && this.CurrentViewport != null)
            {
                var arg = new GetRouteArg();
                //parameterを考慮に入れた取得
                arg.UpperFlag = true;
                arg.LowerFlag = true;

                DbEntities? ents = fent.GetRouteWithParameter(null, arg);
                if (ents == null)
                    ents = new DbEntities();

                //選択系でもあっても、面倒が増えるので、
                //new UInt32Collection()を引数にしないことにする。
                currentDuctIDs!.Clear();
                foreach (var id in ents.Keys)
                {
                    currentDuctIDs!.Add(id);
                }
                currentDuctIDs.Insert(0, fent.ID); //選択している先端のIDを最上位に追加
                ents.Add(fent);//配管系全てに選択先端entを追加。
                ShowRubber(ents, null);
                Invalidate();
            }
        }
        /// <summary>
        /// Labels every route node of the container. A null container or one without nodes only
        /// clears labels. The shared exists set stops a route being labelled again when a later
        /// node belongs to an already-labelled route.
        /// </summary>
        private void ShowRubber(Container container)
        {
            rubberContainer = container;
            if (container == null) { DeleteRubber(); return; }

            //あるかどうか
            var nodes = container.Nodes.GetAllNodes();
            if (nodes == null || nodes.Count == 0)
            {
                DeleteRubber();
                return;
            }

            //数字を表示するか判断
            var exists = new UInt32Collection();
            DeleteRubber();
            foreach (var node in nodes)
            {
                if (node.ID != 0 && node.IsRoute() && !exists.Contains(node.ID))
                {
                    var fent = this.FindEntity(node.ID) as FacilityEntity;
                    if (fent != null)
                    {
                        //あるので、表示をする
                        ShowRubber(fent, exists);
                    }
                }
            }

            Invalidate(); //次回更新を要求
        }
        /// <summary>
        /// Duct mode labels per entity, the other modes per container; both targets handle null by
        /// only clearing labels.
        /// </summary>
        private void ShowRubber(Container? container, FacilityEntity? fent)
        {
            if (this.mode == PanelMode.Duct)
            {
                this.ShowRubber(fent!);
            }
            else
            {
                this.ShowRubber(container!);
            }
        }
        /// <summary>
        /// Removes every tracked label and resets the container and duct tracking, which OnBack
        /// uses to decide whether to redraw.
        /// </summary>
        private void DeleteRubber()
        {
            foreach (var item in rubberItems!)
            {
                this.RemoveRubberItem(item);
            }
            rubberItems!.Clear();
            currentContainerID = 0;
            currentDuctIDs!.Clear();
            GC.KeepAlive(this);
        }


        //---------------
        private RubberOfRouteText? GetPipeRubberItem(DbEntity ent)
        {
            // Labels a pipe not hidden in the current viewport. The text is offset by half the
            // outside or duct diameter, and no label is made when chained items 1 and 2 coincide.
            if (ent is Pipe pipe &&
                pipe.ContainsHideAreas(this.CurrentViewport) == false)
            {
                double length, offY = 0;

                if (pipe.Size.IsPipeType()) offY = pipe.Size.Outside * 0.5;
                else if (pipe.Size.IsCircleDuctType()) offY = pipe.Size.Diameter * 0.5;


                if (pipe.get_ChainedItem(1) != null &&
                    pipe.get_ChainedItem(2) != null)
                {
                    var s = pipe.get_ChainedItem(1).Point;
                    var e = pipe.get_ChainedItem(2).Point;
                    if (e.IsNear(s))
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                }
                var start = pipe.StartPoint;
                var end = pipe.EndPoint;

                // Centre mode uses the bend centre length with or without packing according to
                // "PackingBaseCenter"; real mode uses the bend real length; each is rounded to
                // three decimals.
                if (panel2.DivideCenterLength) //芯々で分割ならば
                {
                    if (ValleLia.Application.Settings.GetBoolean
                        ("PackingBaseCenter", true))
                    {
                        length = System.Math.Round(pipe.BendLengthCenterLines_NoFake, 3);
                    }
                    else
                    {
                        length = System.Math.Round(pipe.BendLengthCenterLines_NoFakeWithoutPacking, 3);
                    }
                }
                else //実長で分割ならば
                {
                    length = System.Math.Round(pipe.BendLengthRealLines_NoFake, 3);
                }

                //ゼロならば表示をしない
                if (Calc.IsNearZero(length))
                {
                    GC.KeepAlive(this);
                    return null;
                }

                double len = (double)length;
                // The format adds thousands separators and up to two decimals, so 1234.567 appears
                // as "1,234.57 mm".
                var rubber1 = new RubberOfRouteText(start, end, len.ToString("#,##0.## mm")) { OffsetY = (float)offY };
                GC.KeepAlive(this); return rubber1;
            }
            GC.KeepAlive(this);
            return null;
        }

        private RubberOfRouteText? GetDuctRubberItem(DbEntity ent)
        {
            // Rectangular and other ducts are labelled with the rounded real length regardless of
            // the centre toggle, and marked as duct text; zero gives no label.
            if (ent is Duct duct &&
                duct.ContainsHideAreas(this.CurrentViewport) == false)
            {
                double length;
                var start = duct.StartPoint;
                var end = duct.EndPoint;

                length = System.Math.Round(duct.LengthRealLines, 3);
                if (Calc.IsNearZero(length))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                double len = (double)length;
                var rubber1 = new RubberOfRouteText(start, end, len.ToString("#,##0.## mm"));
                rubber1.DuctMode = true;
                GC.KeepAlive(this); return rubber1;
            }
            GC.KeepAlive(this);
            return null;
        }

        private RubberOfRouteText? GetElBusDuctRubberItem(DbEntity ent)
        {
            // Only busducts, racks, electrical ducts and laceways get labels. The length is the
            // centre length in centre mode, otherwise the rack length, and zero gives no label.
            if (ent is ElRack elBusDuct &&
                elBusDuct.ContainsHideAreas(this.CurrentViewport) == false)
            {
                if (elBusDuct.IsElBusduct() == false &&
                    elBusDuct.IsElRack() == false &&
                    elBusDuct.IsElDuct() == false &&
                    elBusDuct.IsElLaceway() == false)
                {
                    GC.KeepAlive(this);
                    return null;
                }


                double length;
                var start = elBusDuct.StartPoint;
                var end = elBusDuct.EndPoint;

                if (panel2.DivideCenterLength) //芯々で分割ならば
                {
                    length = System.Math.Round(elBusDuct.LengthCenterLines, 3);
                }
                else //実長で分割ならば
                {
                    length = System.Math.Round(elBusDuct.RackLength, 3);
                }

                if (Calc.IsNearZero(length))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                double len = (double)length;
                var rubber1 = new RubberOfRouteText(start, end, len.ToString("#,##0.## mm"));
                rubber1.DuctMode = true;
                GC.KeepAlive(this); return rubber1;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Sums chained item 1 lengths of a PipeBend parent and first branch. For example, 150 on
        /// each side gives 300, and a missing or non-bend neighbour adds nothing.
        /// </summary>
        private double GetNearPipeBendLength(Pipe pipe)
        {
            double ret = 0;
            if (pipe == null) return 0;
            ContainerNode? node = pipe.GetContainerNode();
            if (node != null)
            {
                if (node.Parent != null)
                {
                    PipeBend? parent = FindEntity(node.Parent.ID) as PipeBend;
                    if (parent != null && parent.get_ChainedItem(1) != null)
                    {
                        ret = parent.get_ChainedItem(1).Length + 0;
                    }
                }
                if (node.get_Branch(0) != null)
                {
                    PipeBend? branch = FindEntity(node.get_Branch(0).ID) as PipeBend;
                    if (branch != null && branch.get_ChainedItem(1) != null)
                    {
                        ret = branch.get_ChainedItem(1).Length + ret;
                    }
                }
            }
            GC.KeepAlive(this);
            return ret;
        }

        private PartsID GetPanelPartsID()
        {
            // Stays empty unless in Pipe mode the joint panel asks for a joint and the dialog has
            // a part, in which case that part's sheet and folder IDs are copied.
            var partsID = new PartsID();

            if (this.mode == PanelMode.Pipe)
            {
                var panel = this.spotPartsCreatePanel;
                if (panel != null && panel.IsCutlengthMSelectJoint)
                {
                    var dlg = this.spotPartsCreateDialog;
                    if (dlg != null && dlg.GetPartsItem() != null)
                    {
                        partsID.SheetID = this.spotPartsCreateDialog!.GetPartsItem()!.SheetID;
                        partsID.FolderID = this.spotPartsCreateDialog!.GetPartsItem()!.FolderID;
                    }
                }
            }
            GC.KeepAlive(this);
            return partsID;
        }
        #endregion
    }
}
