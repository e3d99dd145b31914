/*
 * Runs an interactive command that sets, removes or only displays the slope of route entities
 * (pipes, ducts, electric routes); OnInitialize picks the variant from cmd[3] and cmd[4]. Each
 * selection change runs UpdateSelected, which expands the picked entities and fills the shared
 * entitiesGradeList and entitiesMainIDsList. SetTrackerButton then draws one direction button per
 * group, and SetBaseTracker places the base-point handle. GetTilt turns either two picked points
 * with two heights, or the panel grade, into a slope magnitude. GetTilts combines that magnitude
 * with each route's stored sign, and TiltEntity applies the result per container. OnEnter and
 * OnSelectChangedPoint run this apply path and then clear all selection state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Commands.DWGdirect;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using PointF = ValleLia.Math.PointF;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// Three command variants share this class: show mode only draws labels, delete mode removes
    /// slopes, and the default variant sets them. In the default variant the panel's flags select
    /// the input. GradeMode or EditMode take a grade and a base point. When neither is set, the
    /// command is in height mode, where two picked points and two heights define the slope. The
    /// test !GradeMode &amp;&amp; !deleteMode &amp;&amp; !EditMode, repeated throughout, is that
    /// height mode.
    /// </summary>
    public class Tilt : CommandCommon
    {
        #region 共通

        /// <summary>
        /// Values of panel.HeightType that TiltEntity handles, each naming which part of the route
        /// section the entered height refers to. Any other value falls through the switch there and
        /// leaves the height as entered.
        /// </summary>
        const int HeightTypeCenter = 0;
        const int HeightTypeBottom = 2;
        const int HeightTypeTop = 4;
        const int HeightTypeInsulationBottom = 5;
        const int HeightTypeInsulationTop = 6;

        /// <summary>
        /// Created in every variant, including delete and show mode where it is never added as a
        /// panel, because its GradeMode, EditMode and HeightMode flags are read throughout to
        /// choose the branch.
        /// </summary>
        TiltPanel panel = null;
        TiltDeletePanel deletePanel = null;
        SelectFacilityModePanel fModepanel = null;
        SelectEntity selectEntity = null;
        /// <summary>
        /// The working set of entities the command edits, rebuilt from the selection by
        /// UpdateSelected. It stays null until the first rebuild, which is why most readers test it
        /// for null.
        /// </summary>
        DbEntities entities = null;
        SelectPoint selectPoint = null;
        ValleLia.Drawing.Tracker basePointTracker = null;
        List<TrackerButton> trackerButtonlist = null;
        /// <summary>
        /// Per route entity ID, a signed factor whose sign says which way the route rises. GetTilts
        /// multiplies it by the slope magnitude, and ReverseTrackerButton negates it. Entries
        /// survive a rebuild in UpdateSelected, so a direction the user flipped is kept while the
        /// selection changes.
        /// </summary>
        Dictionary<uint, double> entitiesGradeList = null;
        /// <summary>
        /// Groups of route IDs returned by the containers' GetTiltGradeList. Index i here matches
        /// index i in trackerButtonlist. SetTrackerButton drops groups it can make no button for,
        /// and GetTilt moves a group and its button to the front together, so both lists must
        /// always be edited in step.
        /// </summary>
        List<List<uint>> entitiesMainIDsList = null;
        /// <summary>
        /// Layout and paper position of the base-point handle, copied right after the handle is
        /// placed in OnInitialize and OnSelectChangedPoint.
        /// </summary>
        uint trackerLayoutID = 0;
        PointF trackerLocation = default(PointF);
        /// <summary>
        /// Model point chosen by SetBaseTracker as the default slope base point. OnEnter uses it in
        /// delete mode when no point was picked, and the one-point GetRouteLength uses it as its
        /// probe when given no selected point.
        /// </summary>
        Math.Point tiltpoint;

        /// <summary>
        /// Set from cmd[3] in OnInitialize, where "Delete" turns on deleteMode and "ShowTilt" turns
        /// on showTiltMode. Both are reset there first, so one run never inherits the other's mode.
        /// </summary>
        bool deleteMode = false;
        bool showTiltMode = false;

        /// <summary>
        /// 0: 配管 1: ダクト 2: 電気
        /// </summary>
        int ductMode = 0;
        /// <summary>
        /// Holds the drawing setting's value from before the command starts. OnInitialize forces
        /// the setting true, and OnEnd writes this value back.
        /// </summary>
        bool isAutomaticEditFlange = false;

        /// <summary>
        /// 勾配設定中は基準点や配管が選択されませんので、そのフラグです
        /// </summary>
        bool basePointSelecting = false;
        /// <summary>
        /// Height mode only. When true, Height2 rather than Height1 is the height at the first
        /// picked point, and GetTilt takes the height difference the other way. ExpandRouteEvent
        /// toggles it for the front group, and OnSelectChangedPoint resets it on each new point.
        /// </summary>
        bool heightReverse = false;

        /// <summary>
        /// Labels drawn in show mode by the parameterless SetRubber: routeRubber holds slope texts
        /// for sloped routes, and rubber holds height texts for vertical stacks and parts.
        /// rubberOfPrimitiveRubberItem is the height-mode preview of markers and a guide line built
        /// by SetRubber(tempItem).
        /// </summary>
        List<RubberOfTiltText> routeRubber = null;
        List<RubberOfVectorText> rubber = null;
        ValleLia.Drawing.RubberOfPrimitive rubberOfPrimitiveRubberItem = null;
        /// <summary>
        /// Error text set by the two-point GetRouteLength when a container reports a branch or a
        /// disconnected route. GetTilt clears it on each call, and callers show it instead of
        /// applying the slope.
        /// </summary>
        string errMsg = "";

        /// <summary>
        /// Sleeve data found by UpdateSelected when the active panel asks to move sleeves with the
        /// route; otherwise null. TiltEntity passes it on after tilting so the sleeves follow the
        /// routes.
        /// </summary>
        FindSleeveInfos findSleeveInfos = null;

        #endregion 共通

        /// <summary>
        /// Turns on EnabledChangeFlag; OnChangeFlag below responds by toggling the selection-extent
        /// option.
        /// </summary>
        public Tilt()
        {
            this.EnabledChangeFlag = true;
        }

        /// <summary>
        /// Enables the command when nothing is selected, or when at least one selected entity is a
        /// route that is not a unit chart. For ShowTilt, electric routes do not count. A selection
        /// made only of electric routes therefore disables ShowTilt but leaves the other variants
        /// enabled.
        /// </summary>
        public static void OnCommandStatus(String cmd3, SelectEntity selectEntity, CommandStatus status)
        {

            status.Exists = true;
            status.Enabled = false;
            if (selectEntity.Count > 0)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    FacilityEntity fclt = selectEntity[i].Entity as FacilityEntity;
                    if (fclt != null && !fclt.IsUnitChart() && fclt.IsRoute())
                    {
                        if (cmd3 == "ShowTilt")
                        {
                            if (fclt.IsElectric()) continue;
                        }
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
        /// Reads the variant from the command words: cmd[3] may be ShowTilt, Delete or Duct, and
        /// cmd[4] may be Duct or Electric. Electric is checked last, so it wins. For example, {a,
        /// b, c, Delete, Duct} gives deleteMode with ductMode 1, and routeTypes[1] passes "Duct" to
        /// the panels. ShowTilt also clears ObjectStart, so show mode never treats a preselection
        /// as a one-shot run.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.ObjectStart = (selectEntity.Count > 0);
            this.EnterByObjectStart = false;
            this.selectEntity = selectEntity;
            showTiltMode = false;
            if (cmd.Length >= 4 && cmd[3] == "ShowTilt")
            {
                showTiltMode = true;
                ObjectStart = false;
            }
            deleteMode = false;
            if (cmd.Length >= 4 && cmd[3] == "Delete")
            {
                deleteMode = true;
            }
            ductMode = 0;
            if ((cmd.Length >= 4 && cmd[3] == "Duct") || ((cmd.Length >= 5 && cmd[4] == "Duct")))
            {
                ductMode = 1;
            }

            if (cmd.Length >= 5 && cmd[4] == "Electric")
            {
                ductMode = 2;
            }
            string[] routeTypes = { "Pipe", "Duct", "Electric" };
            string routeType = routeTypes[ductMode];

            // The main panel's radio, reverse, height and Enter events each rebuild or re-evaluate
            // through the handlers below. A change on the mode panel runs SelectedOnlyChanged.
            this.panel = new TiltPanel(this.FloorHeightSetting, this.Settings, routeType);
            this.panel.RadioButton_CheckedChanged += RadioButton_CheckedChanged;
            this.panel.ReverseButton_Clicked += ReverseButton_Clicked;
            this.panel.Height_TextChanged += Height_TextChanged;
            this.panel.Enter += Panel_Enter;

            this.fModepanel = new SelectFacilityModePanel(true);
            this.fModepanel.Panel_Changed += SelectedOnlyChanged;

            // Saves the flange setting before forcing it true for the command's lifetime. The
            // order matters: reading after the write would lose the user's value, which OnEnd
            // restores.
            string key = "StaticSettings.Facility.AutomaticEditFlange";
            this.isAutomaticEditFlange = this.DrawingSettings.GetBoolean(key, false);
            key = "StaticSettings.Facility.AutomaticEditFlange";
            this.DrawingSettings.set_Boolean(key, true);

            this.selectPoint = new SelectPoint();
            this.entitiesGradeList = new Dictionary<uint, double>();
            this.entitiesMainIDsList = new List<List<uint>>();
            this.basePointTracker = new ValleLia.Drawing.Tracker();
            this.trackerButtonlist = new List<TrackerButton>();
            // Show mode adds no tracker and no panels, since it only draws labels.
            if (!this.showTiltMode)
            {
                this.AddTracker(this.basePointTracker);
                if (!this.deleteMode)
                    this.AddPanel(this.panel, 10);
                else
                {
                    // Delete mode adds TiltDeletePanel instead. Clearing GradeHeightMode on the
                    // hidden main panel makes TiltEntity take its last branch, which calls
                    // TiltContainer without a fixed height.
                    this.panel.GradeHeightMode = false;
                    this.deletePanel = new TiltDeletePanel(routeType);
                    this.deletePanel.RadioButton_CheckedChanged += RadioButton_CheckedChanged;
                    this.AddPanel(this.deletePanel, 10);
                }
                this.AddPanel(this.fModepanel, 10);
                // With a preselection and the option still off, IsPanalChecked decides from the
                // preselected entities whether the option starts on. SaveExpand is then called in
                // every non-show case.
                if (!this.fModepanel.ExpandEntity && this.ObjectStart)
                {
                    this.fModepanel.ExpandEntity = this.IsPanalChecked(this.selectEntity.GetEntities());
                }
                this.fModepanel.SaveExpand();
                // Height mode hides the base-point handle and the direction buttons, because there
                // the base point comes from the first picked point instead.
                if (!this.panel.GradeMode && !this.deleteMode && !this.panel.EditMode)
                {
                    this.basePointTracker.Visible = false;
                    this.trackerButtonVisible(false);
                }
                else
                {
                    this.basePointTracker.Visible = true;
                    if (!this.deleteMode)
                    {
                        this.trackerButtonVisible(true);
                    }
                }

                // Records the handle's layout and paper position right after setup, in the same
                // way OnSelectChangedPoint does after a move.
                ValleLia.Drawing.Tracker basepointTracker = this.basePointTracker;
                this.trackerLayoutID = basepointTracker.LayoutID;
                PointF paperPoint = basepointTracker.PaperPoint;
                this.trackerLocation = paperPoint;
            }

            this.basePointSelecting = false;

            return true;
        }

        public override void OnStart()
        {
            if (Application.get_Debug("ラバー色表示"))
            {
                this.RubberColorInRubberEntities = true;
            }
            // The command starts in entity selection. In show mode any preselection is labelled at
            // once and then cleared, so each later pick adds labels for another system.
            this.SelectItem = (SelectItem)this.selectEntity;
            if (this.showTiltMode)
            {
                this.OperationMessage = "勾配を確認する系統の一部を選択します。";
                this.SetRubber();
                this.selectEntity.Clear();
            }

            // A preselection is handled as in OnSelectChangedEntity. Height mode moves straight to
            // point picking. The other modes place the base handle and set SelectItem to null, so
            // no further picking happens until Enter or a handle click.
            if (ObjectStart)
            {
                this.UpdateSelected();
                if (!this.deleteMode)
                {
                    this.SetTrackerButton();
                }
                if (!this.panel.GradeMode && !this.deleteMode && !this.panel.EditMode)
                {
                    this.trackerButtonVisible(false);
                    this.selectPoint.Clear();
                    this.SelectItem = (SelectItem)this.selectPoint;
                }
                else
                {
                    this.SetBaseTracker();
                    this.SelectItem = (SelectItem)null;
                }
            }
            this.SetOperationMessage();
        }

        /// <summary>
        /// Clears the picked points, and clears the selection unless the command began with a
        /// preselection. It then restores the flange setting and removes highlights and rubber.
        /// </summary>
        public override void OnEnd()
        {
            this.selectPoint.Clear();
            if (!this.ObjectStart)
            {
                this.selectEntity.Clear();
            }

            {
                bool automaticEditFlange = this.isAutomaticEditFlange;
                string key = "StaticSettings.Facility.AutomaticEditFlange";
                this.DrawingSettings.set_Boolean(key, automaticEditFlange);
            }
            this.ClearDummySelectEntity();
            this.ClearRubberItem();
        }

        /// <summary>
        /// A mode change drops any points already picked.
        /// </summary>
        public override void OnModeChanged()
        {
            this.selectPoint.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies the slope to the current working set. Show mode, and an empty selection without
        /// a preselection, just end the command. Height and grade modes get the magnitude and base
        /// point from GetTilt. Delete mode computes no tilt, so it stays 0, and uses the last
        /// picked point or else tiltpoint. After a successful apply, the pipe variant recalculates
        /// lifting height and the duct variant recalculates static pressure; the electric variant
        /// recalculates nothing.
        /// </summary>
        public override void OnEnter()
        {
            this.CancelUpdateEntities();
            this.errMsg = "";
            if (this.showTiltMode)
            {
                this.CommandEnd();
                return;
            }
            if (selectEntity.Count == 0)
            {
                if (!this.ObjectStart)
                {
                    this.CommandEnd();
                }
                return;
            }

            double tilt = 0;
            Math.Point outPoint = default(Math.Point);
            bool tiltFound = true;
            if (!panel.GradeMode && !deleteMode && !panel.EditMode)
            {
                // GetTilt with a null point reads the picked points themselves; in height mode it
                // needs both of them.
                tiltFound = GetTilt(null, ref tilt, ref outPoint);
            }
            else
            {
                if (!deleteMode)
                {
                    tiltFound = GetTilt(null, ref tilt, ref outPoint);
                }
                else
                {
                    if (selectPoint.Count != 0)
                    {
                        int lastIDX = (this.selectPoint.Count - 1);
                        outPoint = (this.selectPoint[lastIDX].Point);
                    }
                    else
                    {
                        outPoint = this.tiltpoint;
                    }
                }
            }

            if (tiltFound)
            {
                // A route-check error blocks the apply but still falls through to the reset below,
                // just like a success, so the user has to select again.
                if (!string.IsNullOrEmpty(errMsg))
                {
                    Application.Message.Error(errMsg);
                }
                else
                {
                    // GetTilts signs the magnitude per route from entitiesGradeList before
                    // TiltEntity changes the geometry. FlushUpdateEntities is called between the
                    // edit and the recalculations, so they run on the flushed result.
                    this.TiltEntity(this.GetTilts(tilt), outPoint);
                    this.FlushUpdateEntities();
                    switch (this.ductMode)
                    {
                        case 0:
                            this.Calc_UpdateLiftingHeight();
                            break;

                        case 1:
                            this.Calc_UpdateStaticPressure();
                            break;
                    }
                }
            }

            // Resets every piece of per-selection state so the next pick starts fresh. A
            // preselected run then ends, which makes it a single apply.
            this.entitiesGradeList.Clear();
            this.entitiesMainIDsList.Clear();
            this.selectPoint.Clear();
            this.selectEntity.Clear();
            this.basePointTracker.Visible = false;
            this.trackerButtonVisible(false);
            if (this.trackerButtonlist != null)
                this.trackerButtonlist.Clear();
            if (this.entities != null)
                this.entities.Clear();
            this.ClearDummySelectEntity();
            this.ClearRubberItem();
            this.SelectItem = (SelectItem)this.selectEntity;
            this.SetOperationMessage();
            if (this.ObjectStart)
            {
                this.CommandEnd();
            }
        }

        /// <summary>
        /// Height mode keeps Enter disabled while entities are selected but fewer than two points
        /// are picked. All other states allow Enter.
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            if (this.showTiltMode)
            {
                status.Enabled = true;
            }
            else
            {
                if (!this.panel.GradeMode && !deleteMode && !this.panel.EditMode)
                {
                    if (this.selectEntity.Count > 0 && this.selectPoint.Count < 2)
                    {
                        status.Enabled = false;
                        GC.KeepAlive(this);
                        return;
                    }
                }
                status.Enabled = true;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Steps back one stage. While entities are being selected, it undoes the last applied
        /// change if FlushCount &gt; 0; otherwise it ends the command and asks for reselection. In
        /// height mode it goes from point picking back to entity picking, or removes the last
        /// point. In the other modes it cancels base-point picking through
        /// ClickAboutChangeSelectedPoint, or returns to entity selection.
        /// </summary>
        public override void OnBack()
        {
            if (this.SelectItem == this.selectEntity)
            {
                if (FlushCount > 0)
                {
                    Undo();
                    return;
                }
                this.ReSelectOnEnd = true;
                this.CommandEnd();
                return;
            }
            // Any preview is dropped before leaving a point or handle state.
            this.ClearRubberItem();

            if (!this.panel.GradeMode && !deleteMode && !this.panel.EditMode)
            {
                SelectPoint temp = this.selectPoint;
                if (this.SelectItem == temp)
                {
                    if (this.ObjectStart)
                    {
                        this.ReSelectOnEnd = true;
                        this.CommandEnd();
                    }
                    else
                    {
                        this.SelectItem = (SelectItem)this.selectEntity;
                        this.selectEntity.Back();
                        this.OnSelectChangedEntity();
                    }
                }
                else
                {
                    this.SelectItem = (SelectItem)temp;
                    this.selectPoint.Back();
                    this.OnSelectChangedPoint();
                }
            }
            else
            {
                SelectPoint selectPoint = this.selectPoint;
                if (this.SelectItem == selectPoint)
                {
                    this.ClickAboutChangeSelectedPoint(null, null);
                    return;
                }
                else if (this.ObjectStart)
                {
                    this.ReSelectOnEnd = true;
                    this.CommandEnd();
                }
                else
                {
                    this.SelectItem = (SelectItem)this.selectEntity;
                    this.selectEntity.Back();
                    this.OnSelectChangedEntity();
                }
            }
            this.SetOperationMessage();
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the right-click panel. In delete mode, unless a point is being picked, it offers
        /// a base-point change (only once entities are selected) and three check boxes bound to the
        /// sleeve, selection-extent and machine-separation options. Set mode uses TiltContextPanel,
        /// shrunk when nothing is selected. While the base point is being picked, an empty panel is
        /// shown.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            if (this.showTiltMode)
            {
                return;
            }

            if (this.deleteMode)
            {
                ContextPanel panel = new ContextPanel();

                {
                    SelectPoint temp = this.selectPoint;
                    if (this.SelectItem != temp)
                    {
                        {
                            SelectEntity temp2 = this.selectEntity;
                            if (this.SelectItem == temp2 && temp2.Count > 0)
                            {
                                string changePointLabel = "基準点の変更";
                                panel.AddButton(changePointLabel, new EventHandler(this.ClickAboutChangeSelectedPoint));
                                panel.AddSeparator();
                            }
                        }

                        {

                            // スリーブとルートを連動する
                            string key = "MoveSleeveWithRoute";
                            TiltDeletePanel panel2 = this.deletePanel;
                            string fieldName = "ChangeSleeveExpand";
                            string linkSleeveLabel = "スリーブとルートを連動する";
                            panel.AddCheckBox(linkSleeveLabel, fieldName, panel2.IsSleeveExpand, new EventHandler(this.ClickAboutChangeDeleteSleeveExpand), key);

                            SelectFacilityModePanel modePanel = fModepanel;
                            string fieldName2 = "ChangeSelectedOnly";
                            string selectedOnlyLabel = "選択した部分だけを変更する";
                            bool expandEntity = modePanel.ExpandEntity;
                            panel.AddCheckBox(selectedOnlyLabel, fieldName2, expandEntity, new EventHandler(this.ClickAboutChangeSelectedOnly));

                            SelectFacilityModePanel modePanel2 = fModepanel;
                            string fieldName3 = "ChangeMachineSeparate";
                            string separateMachineLabel = "機器とルートの接続を外す";
                            bool machineSeparate = modePanel2.MachineSeparate;
                            panel.AddCheckBox(separateMachineLabel, fieldName3, machineSeparate, new EventHandler(this.ClickAboutChangeMachineSeparate));
                        }
                    }
                }
                contextForm.Panel = panel;
            }
            else
            {
                if (!this.basePointSelecting)
                {
                    TiltContextPanel panel2 = new TiltContextPanel(this.panel, this.fModepanel);
                    panel2.ClickAboutChangeSelectedButton += ClickAboutChangeSelectedButton;
                    panel2.ClickAboutChangeSelectedPoint += ClickAboutChangeSelectedPoint;
                    panel2.Enter += Panel_Enter;
                    if (this.selectEntity.Count == 0)
                        panel2.ToSmallMode();
                    contextForm.Panel = panel2;
                }
                else
                {
                    ContextPanel panel = new ContextPanel();
                    contextForm.Panel = panel;
                }

            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Runs the same apply path as Enter.
        /// </summary>
        public void ClickContextMenuItem(object sender, EventArgs e)
        {
            this.OnEnter();
        }

        // スリーブとルートを連動する
        public void ClickAboutChangeDeleteSleeveExpand(object sender, EventArgs e)
        {
            System.Windows.Forms.CheckBox checkBox = (sender as System.Windows.Forms.CheckBox);
            if (checkBox != null)
            {
                // Only the flag is stored here; UpdateSelected reads it on its next rebuild.
                this.deletePanel.IsSleeveExpand = checkBox.Checked;
            }
            GC.KeepAlive(this);
        }

        // 選択したルートだけを変更する
        public void ClickAboutChangeSelectedOnly(object sender, EventArgs e)
        {
            System.Windows.Forms.CheckBox checkBox = (sender as System.Windows.Forms.CheckBox);
            if (checkBox != null)
            {
                this.fModepanel.ExpandEntity = checkBox.Checked;
            }
            GC.KeepAlive(this);
        }

        // 機器との接続を外す
        public void ClickAboutChangeMachineSeparate(object sender, EventArgs e)
        {
            System.Windows.Forms.CheckBox checkBox = (sender as System.Windows.Forms.CheckBox);
            if (checkBox != null)
            {
                this.fModepanel.MachineSeparate = checkBox.Checked;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Toggles base-point picking. If picking is in progress, it is cancelled and the handle,
        /// buttons and entity selection are restored; otherwise picking starts through
        /// TrackerClickedEvent.
        /// </summary>
        public void ClickAboutChangeSelectedPoint(object sender, EventArgs e)
        {
            SelectEntity temp = this.selectEntity;
            if (this.SelectItem != temp && this.basePointSelecting)
            {
                this.basePointTracker.Visible = true;
                if (!this.deleteMode)
                {
                    this.trackerButtonVisible(true);
                }
                this.basePointSelecting = false;
                this.selectPoint.CursorName = "";
                this.SelectItem = (SelectItem)this.selectEntity;
                this.SetOperationMessage();
            }
            else
            {
                this.TrackerClickedEvent(null, null);
            }
        }

        /// <summary>
        /// Context-menu route to ExpandRouteEvent. With a null tracker that method finds no button
        /// and changes nothing.
        /// </summary>
        public void ClickAboutChangeSelectedButton(object sender, EventArgs e)
        {
            this.ExpandRouteEvent(null, null);
        }

        /// <summary>
        /// Lets only routes that are not unit charts be picked, and in show mode only non-electric
        /// ones.
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            FacilityEntity facilityEntity = entity as FacilityEntity;
            if (facilityEntity != null && !facilityEntity.IsUnitChart() && facilityEntity.IsRoute())
            {
                if (this.showTiltMode)
                {
                    bool result = (!facilityEntity.IsElectric());
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// On a non-empty selection, show mode labels and then clears it. The other modes rebuild
        /// the working set and handles, and height mode also switches to point picking. An emptied
        /// selection resets per-selection state as OnEnter does, but without applying anything or
        /// ending the command.
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            if (this.selectEntity.Count > 0)
            {
                if (this.showTiltMode)
                {
                    this.SetRubber();
                    this.selectEntity.Clear();
                }
                else
                {
                    this.UpdateSelected();
                    if (!this.deleteMode)
                    {
                        this.SetTrackerButton();
                    }
                    if (!this.panel.GradeMode && !this.deleteMode && !this.panel.EditMode)
                    {
                        this.trackerButtonVisible(false);
                        this.selectPoint.Clear();
                        this.SelectItem = (SelectItem)this.selectPoint;
                    }
                    else
                    {
                        this.SetBaseTracker();
                    }
                    this.SetOperationMessage();
                }
            }
            else
            {
                this.entitiesGradeList.Clear();
                this.entitiesMainIDsList.Clear();
                this.selectPoint.Clear();
                if (!this.ObjectStart)
                {
                    this.selectEntity.Clear();
                }
                this.basePointTracker.Visible = false;
                this.trackerButtonVisible(false);
                if (this.trackerButtonlist != null)
                    this.trackerButtonlist.Clear();
                if (this.entities != null)
                    this.entities.Clear();
                this.ClearDummySelectEntity();
                this.SetOperationMessage();
            }
        }

        /// <summary>
        /// In height mode, the cursor position previews the route span between the first picked
        /// point and the cursor. Other modes draw nothing here.
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            if (!this.panel.GradeMode && !deleteMode && !this.panel.EditMode)
            {
                this.SetRubber(tempItem);
                return;
            }
            GC.KeepAlive(this);
        }

        public override void OnLeavePoint()
        {
            this.ClearRubberItem();
        }

        /// <summary>
        /// In height mode each new point is tried at once. While GetTilt cannot derive a slope, the
        /// buttons stay hidden. Once it can (two points picked), the slope is applied without Enter
        /// and all state is reset as in OnEnter. In grade, edit and delete modes, the picked point
        /// becomes the new base point and is placed on a route line below.
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            this.errMsg = "";
            if (!this.panel.GradeMode && !deleteMode && !this.panel.EditMode)
            {
                // A new pick resets the reversal, so the direction buttons start again from the
                // stored signs.
                this.heightReverse = false;

                double tilt = 0;
                Math.Point outPoint = default(Math.Point);
                if (!GetTilt(null, ref tilt, ref outPoint))
                {
                    this.trackerButtonVisible(false);
                }
                else
                {
                    if (!string.IsNullOrEmpty(errMsg))
                    {
                        Application.Message.Error(errMsg);
                    }
                    else
                    {
                        this.TiltEntity(this.GetTilts(tilt), outPoint);
                        this.FlushUpdateEntities();
                        switch (this.ductMode)
                        {
                            case 0:
                                this.Calc_UpdateLiftingHeight();
                                break;

                            case 1:
                                this.Calc_UpdateStaticPressure();
                                break;
                        }
                    }

                    this.entitiesGradeList.Clear();
                    this.entitiesMainIDsList.Clear();
                    this.selectPoint.Clear();
                    this.selectEntity.Clear();
                    this.basePointTracker.Visible = false;
                    this.trackerButtonVisible(false);
                    List<TrackerButton> temp = this.trackerButtonlist;
                    if (temp != null)
                        temp.Clear();
                    DbEntities temp2 = this.entities;
                    if (temp2 != null)
                        temp2.Clear();
                    this.ClearDummySelectEntity();
                    this.ClearRubberItem();
                    this.SelectItem = (SelectItem)this.selectEntity;
                    this.SetOperationMessage();
                    if (this.ObjectStart)
                    {
                        this.CommandEnd();
                    }
                }
            }

            else if (this.selectPoint.Count > 0 && this.entities != null && this.entities.Count > 0)
            {

                //選択ポイントを基準点に移動する
                int lastIDX = (this.selectPoint.Count - 1);
                // Starts from the last picked point. Each route's line is tested, and the line's
                // projection of the pick may replace pt.
                SelectedPoint item1 = this.selectPoint[lastIDX];
                Math.Point pt = item1.Point;

                foreach (var e in this.entities.Values)
                {
                    FacilityEntity facilityEntity = e as FacilityEntity;

                    if ((facilityEntity != null) && facilityEntity.IsRoute())
                    {
                        ContainerNode containerNode = facilityEntity.GetContainerNode();
                        if (containerNode != null)
                        {
                            // When this route meets a wedge node, the end touching the wedge is
                            // moved to the projection of the wedge's origin onto the wedge's
                            // parent route. That is the start when the parent is the wedge, and
                            // the end when the first branch is, so the segment runs up to the
                            // parent route's line.
                            Math.Line l1 = containerNode.Movement.GetLine();   //mm座標(工事始点側)

                            if (containerNode.Parent != null && containerNode.Parent.GetMainNode().IsWedgeNode())
                            {
                                ContainerNode node1 = containerNode.Parent.GetMainNode();
                                ContainerNode fieldParentRout = node1.GetWedgeParentRouteNode();
                                if (fieldParentRout != null)
                                {
                                    Math.Line l2 = (fieldParentRout.Movement.GetLine());   //mm座標(工事始点側)

                                    Math.Point pt0 = node1.Movement.OrignPoint;
                                    Math.Point pt1 = l2.Project(pt0);
                                    l1.S = pt1;
                                }
                            }
                            else if (containerNode.BranchNodeCount > 0 && containerNode.get_Branch(0) != null &&
                                    containerNode.get_Branch(0).GetMainNode().IsWedgeNode())
                            {
                                ContainerNode node1 = containerNode.get_Branch(0).GetMainNode();
                                ContainerNode fieldParentRout = node1.GetWedgeParentRouteNode();
                                if (fieldParentRout != null)
                                {
                                    Math.Line l2 = (fieldParentRout.Movement.GetLine());   //mm座標(工事始点側)

                                    Math.Point pt0 = node1.Movement.OrignPoint;
                                    Math.Point pt1 = l2.Project(pt0);
                                    l1.E = pt1;
                                }
                            }

                            // The projection of the pick onto that segment replaces pt when it
                            // lies closer to the pick than pt does. It always replaces pt when the
                            // working set holds a single entity.
                            Math.Point pt2 =   l1.ProjectOnSegment(item1.Point);  //mm座標(工事始点側)
                            
                            if (item1.Point.Distance(pt2) < item1.Point.Distance(pt) ||
                                this.entities.Count==1)
                            {
                                 pt = pt2;
                            }

                        }
                    }
                }

                // Moves the base handle to pt with no offset and records its layout and paper
                // position. It then returns to entity selection with base-point picking finished.
                this.basePointTracker.Visible = true;
                this.trackerButtonVisible(true);

                this.selectPoint.CursorName = "";
                this.basePointTracker.LayoutID= item1.Layout.ID;
                this.basePointTracker.Viewport = item1.Viewport;
                this.basePointTracker.Point = pt;
                this.basePointTracker.Offset.Width = 0;
                this.basePointTracker.Offset.Height = 0;

                Tracker basePointTracker = this.basePointTracker;
                this.trackerLayoutID = basePointTracker.LayoutID;
                PointF paperPoint = basePointTracker.PaperPoint;
                this.trackerLocation = paperPoint;
                this.basePointSelecting = false;
                this.selectPoint.CursorName = "";
                this.SelectItem = (SelectItem)this.selectEntity;
                this.SetOperationMessage();
            }
        }

        /// <summary>
        /// Handles a mode change on either panel. An unfinished base-point pick is cancelled first,
        /// then the working set and buttons are rebuilt for the new mode. Height mode hides the
        /// handles and switches to point picking when entities are selected or nothing is being
        /// picked. Other modes show the base handle and return to entity selection, or to no
        /// selection item after a preselected start.
        /// </summary>
        public void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.ClearRubberItem();

            {
                SelectPoint temp = this.selectPoint;
                if (this.SelectItem == temp && this.basePointSelecting)
                {
                    this.ClickAboutChangeSelectedPoint(null, null);
                }
            }
            this.UpdateSelected();
            if (!this.deleteMode)
            {
                this.SetTrackerButton();
            }
            if (!this.panel.GradeMode && !this.panel.EditMode)
            {
                if (this.panel.HeightMode)
                {
                    this.basePointTracker.Visible = false;
                    this.trackerButtonVisible(false);
                    {
                        SelectEntity temp = this.selectEntity;
                        if (this.SelectItem == temp && temp.Count > 0 || SelectItem == null)
                        {
                            this.selectPoint.Clear();
                            this.SelectItem = this.selectPoint;
                        }
                    }
                }
            }
            else
            {
                if (this.selectEntity.Count > 0)
                {
                    this.SetBaseTracker();
                }
                {
                    SelectEntity temp = this.selectEntity;
                    if (this.SelectItem != temp)
                    {
                        this.SelectItem = (SelectItem)temp;
                    }
                }

                if (this.ObjectStart)
                {
                    this.SelectItem = (SelectItem)null;
                }
            }
            this.SetOperationMessage();
            this.Invalidate();
        }

        public void Panel_Enter(object sender, EventArgs e)
        {
            this.OnEnter();
        }

        /// <summary>
        /// Rebuilds after the selection-extent option changes. Outside delete mode the buttons are
        /// remade, and they are shown only if GetTilt can still derive a slope from the current
        /// points.
        /// </summary>
        public void SelectedOnlyChanged(object sender, EventArgs e)
        {
            this.ClearRubberItem();
            this.UpdateSelected();

            if (!deleteMode)
            {
                this.SetTrackerButton();
                double tilt = 0;
                Math.Point outPoint = default(Math.Point);
                if (!GetTilt(null, ref tilt, ref outPoint))
                {
                    this.trackerButtonVisible(false);
                }
                else
                {
                    this.trackerButtonVisible(true);
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Flips every group's direction and re-aims each group's button.
        /// </summary>
        public void ReverseButton_Clicked(object sender, EventArgs e)
        {
            for (int i = 0; i < this.trackerButtonlist.Count; i++)
            {
                this.ReverseTrackerButton(i);
            }
            this.Invalidate();
        }

        /// <summary>
        /// Re-evaluates GetTilt after a height edit. In height mode this can reorder and flip
        /// groups as a side effect, so the buttons follow which way the new heights rise.
        /// </summary>
        public void Height_TextChanged(object sender, EventArgs e)
        {
            double tilt = 0;
            Math.Point outPoint = default(Math.Point);
            if (!GetTilt(null, ref tilt, ref outPoint))
            {
                this.trackerButtonVisible(false);
            }
            else
            {
                this.trackerButtonVisible(true);
                this.Invalidate();
            }
        }

        /// <summary>
        /// Toggles the selection-extent option, except in show mode where that panel is not shown.
        /// </summary>
        public override void OnChangeFlag()
        {
            {
                SelectFacilityModePanel temp = fModepanel;
                if (temp != null && !showTiltMode)
                {
                    this.fModepanel.ExpandEntity = !temp.ExpandEntity;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Flattens the selection. A SingleLine contributes the entities listed for its viewport,
        /// looked up by ID and skipped when missing or already present. Any other entity is added
        /// as is. A member entity is therefore added only once, but a directly selected entity is
        /// added without that check.
        /// </summary>
        private DbEntities GetEntities(SelectEntity selectEntity)
        {
            DbEntities result = new DbEntities();
            foreach (SelectedEntity current in selectEntity.Items)
            {
                if (current.Entity.GetType() == typeof(SingleLine))
                {
                    List<uint> singleLineIDs = ((SingleLine)current.Entity).GetSingleLineIDs(current.Viewport.ID);
                    if (singleLineIDs != null)
                    {
                        foreach (uint current2 in singleLineIDs)
                        {
                            if (!result.Contains(current2))
                            {
                                DbEntity dbEntity = this.FindEntity(current2);
                                if (dbEntity != null)
                                {
                                    result.Add(dbEntity);
                                }
                            }
                        }
                    }
                }
                else
                {
                    result.Add(current.Entity);
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 選択ｰ高さ、勾配入力ｰ勾配入力ｰ＞高さ入力、勾配入力の場合の、
        /// 勾配基準点と配管の勾配を取得する
        /// 基準点を指定していないときや、配管の大きさが設定されていないときはfalse.
        /// </summary>
        /// <param name="tempItem">基準点SELECT＝＞null、高さ入力＝＞高さ線上で10mm移動させた位置、
        /// 勾配入力＝＞選択ポイント</param>
        /// <param name="tilt">配管の勾配</param>
        /// <param name="point">勾配基準点</param>
        /// <returns>true: 勾配基準点と配管の勾配が取得できた場合、false:取得できない場合</returns>
        private bool GetTilt(SelectedPoint tempItem, ref double tilt, ref Math.Point point)
        {
            FacilityEntity facilityEntity = null;
            this.errMsg = "";
            if (this.entities != null && this.entities.Count != 0)
            {
                tilt = 0;
                // Height mode: the slope comes from the two picked points and Height1/Height2. If
                // HeightMode is off as well, no slope can be derived.
                if (!panel.GradeMode && !panel.EditMode)
                {
                    if (!panel.HeightMode)
                    {
                        return false;
                    }
                    // Reads the first and second picked points; a null second point is replaced by
                    // tempItem.
                    SelectedPoint selectedPoint = this.selectPoint[0];
                    SelectedPoint selectedPoint2 = this.selectPoint[1];
                    if (selectedPoint2 == null)
                    {
                        selectedPoint2 = tempItem;
                    }
                    double length = 0;
                    facilityEntity = null;
                    Math.Point p = default(Math.Point);
                    if (!GetRouteLength(selectedPoint, selectedPoint2, ref point, ref p, ref length, ref facilityEntity))
                    {
                        return false;
                    }
                    // The slope is rise over run along the route. With Height1 100, Height2 150
                    // and length 5000 it is 0.01, and heightReverse makes it -0.01. A near-zero
                    // length leaves the slope at 0 instead of dividing. The length from
                    // GetTiltDistance may itself be negative, which also flips the sign.
                    if (!Math.Calc.IsNearZero(length))
                    {
                        if (heightReverse)
                            tilt = (panel.Height1 - panel.Height2) / length;
                        else
                            tilt = (panel.Height2 - panel.Height1) / length;
                    }
                    // The sign of the slope becomes a direction. The group holding the measured
                    // route is moved, together with its button, to index 0. Group 0 is then
                    // reversed when that route's stored factor differs from the sign. For example,
                    // a slope of -0.01 with a stored +1 flips the group to -1, and the returned
                    // magnitude is 0.01.
                    if (this.entitiesMainIDsList != null && this.entitiesMainIDsList.Count > 0 && facilityEntity != null && this.entitiesGradeList.ContainsKey(facilityEntity.ID))
                    {
                        double gradeSign = 1;
                        if (tilt < 0)
                        {
                            gradeSign = -1;
                        }
                        for (int i = 0; i < this.trackerButtonlist.Count; i++)
                        {
                            if (i < this.entitiesMainIDsList.Count && this.entitiesMainIDsList[i].Contains(facilityEntity.ID))
                            {
                                if (i != 0)
                                {
                                    this.entitiesMainIDsList.Insert(0, this.entitiesMainIDsList[i]);
                                    int index = i + 1;
                                    this.entitiesMainIDsList.RemoveAt(index);
                                    this.trackerButtonlist.Insert(0, this.trackerButtonlist[i]);
                                    this.trackerButtonlist.RemoveAt(index);
                                    break;
                                }
                                break;
                            }
                        }

                        if (this.entitiesGradeList[facilityEntity.ID] != gradeSign)
                        {
                            this.ReverseTrackerButton(0);
                        }
                    }
                    // Only the magnitude is returned; the direction now lives in
                    // entitiesGradeList.
                    tilt = System.Math.Abs(tilt);

                    GC.KeepAlive(this);
                    return true;
                }
                else
                {
                    // Grade and edit modes: the last picked point is placed onto the nearest
                    // route, or tiltpoint when GetRouteLength receives a null point. The slope is
                    // the panel's Grade.
                    int lastIndex = this.selectPoint.Count - 1;
                    SelectedPoint selectedPoint = this.selectPoint[lastIndex];
                    if (selectedPoint == null)
                    {
                        selectedPoint = tempItem;
                    }
                    facilityEntity = null;
                    if (GetRouteLength(selectedPoint, ref point, ref facilityEntity))
                    {
                        tilt = this.panel.Grade;
                        GC.KeepAlive(this);
                        return true;
                    }
                    return false;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 系統毎にすべてに勾配が設定された勾配を戻す
        /// </summary>
        /// <returns>勾配情報が存在しない場合空</returns>
        private Dictionary<uint, double> GetTilts(double tilt)
        {
            Dictionary<uint, double> dictionary = null;
            if (this.entitiesGradeList.Count > 0)
            {
                // Edit mode ignores the passed slope where it can. Each route with a size takes
                // 1/x from the parameter table keyed by its largest size, so a table value of 100
                // gives ±0.01. A route without a size uses the passed tilt as x, which gives its
                // factor divided by tilt.
                if (panel.EditMode)
                {
                    dictionary = new Dictionary<uint, double>();
                    TiltValueList tiltValueList = new TiltValueList("CmdPanel.Facility.TiltPanel.", Application.Parameters);
                    if (tiltValueList != null)
                    {
                        foreach (uint current in this.entitiesGradeList.Keys)
                        {
                            double x = tilt;
                            FacilityEntity facilityEntity = FindEntity(current) as FacilityEntity;
                            if (facilityEntity != null && facilityEntity.IsRoute() && facilityEntity.Size != null)
                            {
                                x = tiltValueList.GetValue(facilityEntity.Size.MaxSize);
                            }
                            dictionary.Add(current, this.entitiesGradeList[current] * ((1 / x)));
                        }
                    }
                }
                else
                {
                    // Otherwise each route gets its signed factor times the common magnitude, e.g.
                    // -1 × 0.01 = -0.01. With no entries the method returns null.
                    dictionary = new Dictionary<uint, double>();
                    foreach (uint current in this.entitiesGradeList.Keys)
                    {
                        dictionary.Add(current, this.entitiesGradeList[current] * tilt);
                    }
                }
            }
            GC.KeepAlive(this);
            return dictionary;
        }

        /// <summary>
        /// 配管に勾配情報をセットする。
        /// </summary>
        /// <param name="gradeList">系統毎の勾配情報</param>
        /// <param name="point">配管開始位置</param>
        private void TiltEntity(Dictionary<uint, double> gradeList, Math.Point point)
        {
            if (this.entities != null && this.entities.Count != 0)
            {
                // Works one container at a time. Movable junction pieces are dropped, and the
                // slope text is written to pipes and ducts before the geometry changes: the grade
                // text in grade mode, and "0" in every other mode.
                Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(this.entities);

                foreach (uint current in containerEntities.Keys)
                {
                    Container container = this.FindEntity(current) as Container;
                    if (container != null)
                    {
                        DbEntities dbEntities = GetEntitiesWithoutMovableJunction(containerEntities[current]);
                        if (panel.GradeMode)
                        {
                            this.SetInputSlope(dbEntities, this.panel.GradeText);
                        }
                        else
                        {
                            this.SetInputSlope(dbEntities, "0");
                        }

                        // Height mode fixes the height at the base point. It starts as Height1 (or
                        // Height2 when reversed) plus FloorLevel. It is adjusted by HeightType
                        // when the first picked point lies on a route in this container, using the
                        // height of chained item 1's size.
                        if (!panel.GradeMode && !deleteMode && !panel.EditMode)
                        {
                            double centerHeight = this.panel.Height1 + this.panel.FloorLevel;
                            if (heightReverse)
                                centerHeight = (this.panel.Height2 + this.panel.FloorLevel);
                            SelectedPoint selectedPoint = this.selectPoint[0];

                            DbEntity entity = selectedPoint.Entity;
                            if (entity != null && dbEntities.Contains(entity.ID))
                            {
                                FacilityEntity facilityEntity = selectedPoint.Entity as FacilityEntity;
                                if (facilityEntity != null && facilityEntity.IsRoute())
                                {
                                    double height = facilityEntity.get_ChainedItem(1).Size.Height;

                                    // Example with a section height of 200, insulation of 25 and
                                    // an entered 3000: Bottom gives 2900, Top 3100,
                                    // InsulationBottom 2875 and InsulationTop 3125. Center adds
                                    // 100, giving 3100, but only for rectangular ducts.
                                    switch (panel.HeightType)
                                    {
                                        case HeightTypeCenter:
                                            if (facilityEntity.get_ChainedItem(1).Size.IsRectDuctType())
                                            {
                                                centerHeight = height * 0.5 + centerHeight;
                                            }
                                            break;

                                        case HeightTypeBottom:

                                            centerHeight -= height * 0.5;
                                            break;

                                        case HeightTypeTop:
                                            centerHeight += height * 0.5;

                                            break;

                                        case HeightTypeInsulationBottom:
                                            centerHeight -= (facilityEntity.InsulationThickness + height * 0.5);
                                            break;

                                        case HeightTypeInsulationTop:
                                            centerHeight = facilityEntity.InsulationThickness + height * 0.5 + centerHeight;

                                            break;

                                    }
                                }
                            }
                            container.TiltContainer(dbEntities, 0, point, centerHeight, gradeList, fModepanel.MachineSeparate);
                        }
                        else if (panel.GradeHeightMode)
                        {
                            // Grade-height mode fixes the base point at GradeHeight plus
                            // GradeFloorLevel. Otherwise, delete mode included, TiltContainer is
                            // called without a height.
                            double gradeHeight = this.panel.GradeHeight + this.panel.GradeFloorLevel;
                            container.TiltContainer(dbEntities, 0, point, gradeHeight, gradeList, fModepanel.MachineSeparate);
                        }
                        else
                        {
                            container.TiltContainer(dbEntities, 0, point, gradeList, fModepanel.MachineSeparate);
                        }
                        
                    }
                }

                // Sleeves found during UpdateSelected are moved with a zero offset vector once all
                // containers have been tilted.
                if (this.findSleeveInfos != null)
                {
                    Math.Point offset = Math.Point.ZVector;
                    this.MoveSleeveEntitiesByRoutes(this.findSleeveInfos, offset);//スリーブを移動する
                }

                GC.KeepAlive(this);
                return;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Chooses the prompt from the active selection item, the mode and the picks, and returns
        /// early after each message. When setting a slope, ductMode 1 gets the duct text and every
        /// other value, electric included, gets the pipe text. A few states leave the previous
        /// message in place, such as height mode with no selection item and other than two points
        /// picked.
        /// </summary>
        private void SetOperationMessage()
        {
            if (this.SelectItem == (SelectItem)this.selectEntity)
            {
                if (this.selectEntity.Count == 0)
                {
                    if (this.deleteMode)
                    {
                        switch (this.ductMode)
                        {
                            case 1:
                                this.OperationMessage = "勾配を解除するダクトを選択します";
                                return;

                            case 2:
                                this.OperationMessage = "勾配を解除するケーブルラック､ケーブルダクト､レースウェイ､バスダクトを選択します";
                                return;

                            default:
                                this.OperationMessage = "勾配を解除する配管を選択します";
                                return;
                        }
                    }
                    else if (!this.showTiltMode)
                    {
                        if (this.ductMode == 1)
                        {
                            this.OperationMessage = "勾配を設定するダクトを選択します";
                        }
                        else
                        {
                            this.OperationMessage = "勾配を設定する配管を選択します";
                        }
                    }
                }
                else
                {
                    if (this.deleteMode)
                    {
                        this.OperationMessage = "オレンジのハンドルで示された基準点(高さが変わらない位置)を確認して、右クリックの｢確定（Enter）｣を選択します";
                        return;
                    }
                    if (!this.panel.GradeMode && !this.panel.EditMode)
                    {
                        this.OperationMessage = "";
                        return;
                    }
                    this.OperationMessage = "勾配値を入力して、右クリックの｢確定（Enter）｣を選択します。勾配の基準点(高さが変わらない位置)はオレンジのハンドルで示されています";
                    return;
                }
            }
            else
            {
                if (this.SelectItem == (SelectItem)this.selectPoint)
                {
                    if (this.panel.HeightMode)
                    {
                        this.OperationMessage = "基準となる２点を指定します。基準点は高さを数値で入力した位置です";
                        return;
                    }
                    if (this.basePointSelecting)
                    {
                        this.OperationMessage = "高さが変わらない位置を指定します";
                        return;
                    }
                    this.OperationMessage = "";
                    return;
                }
                else if (this.selectEntity.Count > 0)
                {
                    if (this.deleteMode)
                    {
                        this.OperationMessage = "オレンジのハンドルで示された基準点(高さが変わらない位置)を確認して、右クリックの｢確定（Enter）｣を選択します";
                        return;
                    }
                    if (!this.panel.GradeMode && !this.panel.EditMode)
                    {
                        if (this.selectPoint.Count == 2)
                        {
                            this.OperationMessage = "傾きを確認して、右クリックの｢確定（Enter）｣を選択します";
                        }
                        return;
                    }
                    this.OperationMessage = "勾配値を入力して、右クリックの｢確定（Enter）｣を選択します。勾配の基準点(高さが変わらない位置)はオレンジのハンドルで示されています";
                }
            }
        }

        /// <summary>
        /// Starts base-point picking. The handles hide, point picking begins with a dedicated
        /// cursor, and OnSelectChangedPoint later places the new base point.
        /// </summary>
        private void TrackerClickedEvent(ValleLia.Drawing.Tracker tracker, TrackerEventArgs e)
        {
            this.selectPoint.Clear();
            this.SelectItem = (SelectItem)this.selectPoint;
            this.basePointTracker.Visible = false;
            this.trackerButtonVisible(false);
            this.selectPoint.CursorName = "SelectPointMoveBasePoint";
            this.basePointSelecting = true;
            this.SetOperationMessage();
            this.Invalidate();
        }

        /// <summary>
        /// Places the base handle on the first selected route. For a SingleLine it starts at the
        /// line's StartPoint and scans its members. A member's end is taken when its branch-side
        /// main node cannot change parts, or its start when the parent-side one cannot. For other
        /// routes, the end is used in the branch-side case. When the parent is a wedge, the handle
        /// goes to the projection of the wedge's origin onto the wedge's parent route. Otherwise it
        /// goes to the route start.
        /// </summary>
        private void SetBaseTracker()
        {
            int index = 0;
            FacilityEntity item = null;
            while (index < this.selectEntity.Count)
            {
                item = (this.selectEntity[index].Entity as FacilityEntity);   //選択した配管

                if (item != null && item.IsRoute())
                {
                    break;
                }
                item = null;
                index++;
            }
            if (item == null)
                return;

            Math.Point outPoint = default(Math.Point);
            FacilityEntity cleanout;
            ContainerNode ctNd;
            if (item.GetType() == typeof(SingleLine))
            {
                SingleLine singleLine = (SingleLine)item;
                if (singleLine != null)
                {

                    outPoint = (singleLine.StartPoint);
                    List<uint> singleLineIDs =  singleLine.GetSingleLineIDs(this.selectEntity[index].Viewport.ID);
                    if (singleLineIDs != null && singleLineIDs.Count > 0)
                    {
                        foreach (uint current in singleLineIDs)
                        {
                            cleanout = (this.FindEntity(current) as FacilityEntity);
                            if (cleanout != null && cleanout.IsRoute())
                            {
                                ctNd = cleanout.GetContainerNode();
                                if (ctNd != null)
                                {
                                    // Each member checks the branch side before the parent side,
                                    // and the loop breaks on the first match of either kind.
                                    if (ctNd.GetMainNodeOfBranchSide() != null && !ctNd.GetMainNodeOfBranchSide().Movement.CanChangeParts())
                                    {
                                        Math.Line l2 = ctNd.Movement.GetLine();   //mm座標(工事始点側

                                        outPoint = (l2.E);
                                        break;
                                    }
                                    else if (ctNd.GetMainNodeOfParentSide() != null && !ctNd.GetMainNodeOfParentSide().Movement.CanChangeParts())
                                    {
                                        Math.Line l2 = ctNd.Movement.GetLine();   //mm座標(工事始点側

                                        outPoint = (l2.S);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            } else
            {
                ctNd = item.GetContainerNode();
                if (ctNd == null)
                    return;

                if (ctNd.GetMainNodeOfBranchSide() != null && !ctNd.GetMainNodeOfBranchSide().Movement.CanChangeParts())
                {
                    Math.Line l2 = ctNd.Movement.GetLine();   //mm座標(工事始点側

                    outPoint = (l2.E);
                }
                else if (ctNd.Parent != null && ctNd.Parent.GetMainNode().IsWedgeNode())
                {
                    ContainerNode node = ctNd.Parent.GetMainNode();
                    ContainerNode fieldParentRout = node.GetWedgeParentRouteNode();
                    if (fieldParentRout != null)
                    {
                        Math.Line l2 = (fieldParentRout.Movement.GetLine());   //mm座標(工事始点側)

                        Math.Point pt1 = node.Movement.OrignPoint;
                        outPoint = l2.Project(pt1);
                    }
                }
                else
                {
                    Math.Line l2 = ctNd.Movement.GetLine();   //mm座標(工事始点側)

                    outPoint = (l2.S);
                }
            }

            // The handle's color, cursor and tip are set on every call. The chosen point is also
            // kept in tiltpoint for GetTilt and delete mode.
            this.basePointTracker.ClientColorNo = (SystemColorNo)66;
            this.basePointTracker.CursorName = "MoveBasePoint";
            this.basePointTracker.ToolTipText = "勾配の基準点(高さが変わらない位置)を変更します";
            this.basePointTracker.Clicked += this.TrackerClickedEvent;
            ValleLia.Drawing.Layout layout = this.selectEntity[index].Layout;
            this.basePointTracker.LayoutID = layout.ID;
            this.tiltpoint = outPoint;
            ValleLia.Drawing.Viewport viewport = this.selectEntity[index].Viewport;
            this.basePointTracker.Viewport = viewport;
            this.basePointTracker.Point = outPoint;
            this.basePointTracker.Visible = true;
        }

        /// <summary>
        /// Rebuilds one direction button per group. Each group uses its first member that is in the
        /// working set and the grade list, is a route, and has expand info whose upper vector on
        /// paper is not parallel to Z; a route seen end-on is passed over. A group with no such
        /// member is removed in place, with i-- keeping the loop on the next group, so the index
        /// pairing with trackerButtonlist holds.
        /// </summary>
        private void SetTrackerButton()
        {
            this.trackerButtonVisible(false);
            this.trackerButtonlist.Clear();
            if (this.entities != null && this.entities.Count > 0 && !this.deleteMode && this.selectEntity[0] != null && this.selectEntity[0].Viewport != null && this.entitiesGradeList != null)
            {
                List<List<uint>> list = this.entitiesMainIDsList;
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        FacilityEntity facilityEntity = null;
                        ExpandRouteInfo expandRouteInfo = null;
                        for (int j = 0; j < this.entitiesMainIDsList[i].Count; j++)
                        {
                            uint id = this.entitiesMainIDsList[i][j];
                            if (this.entities.Contains(id) && this.entitiesGradeList.ContainsKey(id))
                            {
                                facilityEntity = (this.entities.Find(id) as FacilityEntity);
                                if (facilityEntity != null && facilityEntity.IsRoute())
                                {
                                    expandRouteInfo = facilityEntity.GetExpandRouteInfo();
                                    if (expandRouteInfo != null && !this.selectEntity[0].Viewport.VectorToPaper(expandRouteInfo.UpperVector).IsParallel(Math.Point.ZVector))
                                    {
                                        break;
                                    }
                                }
                            }
                            facilityEntity = null;
                            expandRouteInfo = null;
                        }
                        if (facilityEntity != null)
                        {
                            double gradeSign = 1;
                            if (this.entitiesGradeList.ContainsKey(facilityEntity.ID))
                            {
                                gradeSign = this.entitiesGradeList[facilityEntity.ID];
                            }
                            if (expandRouteInfo != null)
                            {
                                TrackerButton trackerButton = new TrackerButton();
                                trackerButton.SetButton(32, 32, false);
                                trackerButton.Alignment = (ValleLia.Drawing.TrackerAlignment)8;
                                string key = "Tilt0";
                                trackerButton.Image = Application.LargeImages[key];
                                trackerButton.ToolTipText = "高くなる方向を変更します";
                                trackerButton.Clicked += this.ExpandRouteEvent;
                                trackerButton.LayoutID = this.selectEntity[0].Layout.ID;
                                trackerButton.Viewport = this.selectEntity[0].Viewport;
                                // The arrow points along the upper vector for a positive factor
                                // and against it for a negative one.
                                if (gradeSign > 0)
                                {
                                    Math.Point point = this.selectEntity[0].Viewport.VectorToPaper(expandRouteInfo.UpperVector);
                                    trackerButton.Angle = point.AngleXY();
                                }
                                else
                                {
                                    Math.Point point = this.selectEntity[0].Viewport.VectorToPaper(-expandRouteInfo.UpperVector);
                                    trackerButton.Angle = point.AngleXY();
                                }
                                // The angle is rounded and brought into 0–360. Angles from 135 up
                                // to 315 are turned by 180 and drawn with the Tilt1 image, so the
                                // final angle is either below 135 or at least 315. For example,
                                // 200 becomes 20 with Tilt1, 140 becomes 320 with Tilt1, and 90
                                // stays 90 with Tilt0.
                                trackerButton.Angle = System.Math.Round(Math.Angle.Revise360(trackerButton.Angle));

                                // The button sits half the route width W away from the route
                                // point, offset by rotating (W/2, 0, 0) through the button angle
                                // plus 90.
                                Math.Point point2 = new Math.Point((expandRouteInfo.W * 0.5), 0, 0);
                                double angle = trackerButton.Angle;
                                if (angle >= 135d && angle < 315d)
                                {

                                    double angle2 = angle - 180;
                                    trackerButton.Angle = angle2;
                                    trackerButton.Angle = (Math.Angle.Revise360(angle2));
                                    string key2 = "Tilt1";
                                    trackerButton.Image = Application.LargeImages[key2];
                                }
                                else
                                {
                                    string key2 = "Tilt0";
                                    trackerButton.Image = Application.LargeImages[key2];
                                }
                                Math.Matrix rotation = Math.Matrix.RotationZ(trackerButton.Angle + 90);
                                point2 *= rotation;
                                Math.Point point3 = expandRouteInfo.Point + point2;
                                trackerButton.Point = point3;
                                trackerButton.Visible = true;
                                this.trackerButtonlist.Add(trackerButton);
                                this.AddTracker(trackerButton);
                            }
                        }
                        else
                        {
                            this.entitiesMainIDsList.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Rebuilds the working set and the direction data from the current selection. Callers
        /// follow it with SetTrackerButton or SetBaseTracker, which read what it builds, so it must
        /// run first.
        /// </summary>
        private void UpdateSelected()
        {
            this.entities = this.GetEntities(this.selectEntity);
            if (this.entities != null)
            {

                // This branch is taken whenever ExpandEntity is off, in either mode. In edit mode
                // each container adds same-height neighbours; otherwise each entity's route is
                // added, found with the purpose, lower and upper flags.
                if ((this.deleteMode && !this.fModepanel.ExpandEntity) ||
                    (!this.deleteMode && !this.fModepanel.ExpandEntity))
                {
                    Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(this.entities);
                    foreach (uint current in containerEntities.Keys)
                    {
                        if (panel.EditMode)
                        {

                            Container container = this.FindEntity(current) as Container;
                            if (container != null)
                            {
                                DbEntities dbEntities = container.SameHeight(containerEntities[current], true);
                                if (dbEntities != null)
                                {
                                    foreach (DbEntity current2 in dbEntities.Values)
                                    {
                                        if (!this.entities.Contains(current2.ID))
                                        {
                                            this.entities.Add(current2);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            GetRouteArg arg = new GetRouteArg();
                            arg.SetRouteMain();
                            arg.PurposeFlag = true;
                            arg.LowerFlag = true;
                            arg.UpperFlag = true;
                            DbEntities dbEntities = new DbEntities();
                            foreach (DbEntity entity in containerEntities[current].Values)
                            {
                                if (!dbEntities.Contains(entity.ID))
                                {
                                    FacilityEntity facilityEntity = entity as FacilityEntity;
                                    if (facilityEntity != null)
                                    {
                                        dbEntities.Add(facilityEntity.GetRouteWithParameter(base.CurrentViewport, arg));
                                    }
                                }
                            }
                            this.entities.Add(dbEntities);
                        }
                    }
                } else
                {
                    // With ExpandEntity on, each container instead adds the joint and cleanout
                    // entities it reports for the selection.
                    Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(this.entities);
                    foreach (uint current in containerEntities.Keys)
                    {
                        Container container = this.FindEntity(current) as Container;
                        if (container != null)
                        {
                            this.entities.Add( container.GetJointwithCleanouEntitiesByTilt(containerEntities[current]));
                        }
                      
                    }
                }


                // The sleeve option is read from whichever panel is active. The search runs
                // between the container buffering calls, and its results are kept for TiltEntity.
                if ((this.deleteMode && this.deletePanel.IsSleeveExpand) ||
                    (!this.deleteMode && this.panel.IsSleeveExpand))
                {
                    base.BeginBufferingOfContainer();//系統情報取得を始める
                    FindSleeveInfos dSleeveInfos = new FindSleeveInfos();
                    this.findSleeveInfos = dSleeveInfos;
                    this.entities.Add(base.FindSleeveEntitiesByRoutes(this.entities, false, dSleeveInfos));
                    base.EndBufferingOfContainer();
                }
                else
                {
                    this.findSleeveInfos = null;
                }


                // Highlights the whole working set, plus the entities GetSingleEntities returns
                // for it.
                this.ClearDummySelectEntity();
                this.AddDummySelectEntity(this.entities);
                this.AddDummySelectEntity(this.GetSingleEntities(this.entities));
                if (this.entitiesGradeList == null)
                {
                    this.entitiesGradeList = new Dictionary<uint, double>();
                }
                if (this.entitiesMainIDsList == null)
                {
                    this.entitiesMainIDsList = new List<List<uint>>();
                }
                // Adds a signed factor for each route ID a container reports that is not yet
                // recorded. Existing entries are left untouched, so earlier flips survive the
                // rebuild.
                Dictionary<uint, DbEntities> containerEntities2 = Container.GetContainerEntities(this.entities);
                foreach (uint current3 in containerEntities2.Keys)
                {
                    Container container = this.FindEntity(current3) as Container;
                    if (container != null)
                    {
                        DbEntities dbEntities = containerEntities2[current3];
                        List<List<uint>> list = new List<List<uint>>();
                        Dictionary<uint, double> tiltGradeList = container.GetTiltGradeList(dbEntities, ref list);

                        if (tiltGradeList != null && tiltGradeList.Count > 0)
                        {
                            foreach (uint current4 in tiltGradeList.Keys)
                            {
                                if (!this.entitiesGradeList.ContainsKey(current4))
                                {
                                    double gradeSign = 1;
                                    // A new ID takes its sign from a group member that is already
                                    // recorded. That member's fresh value (times its default
                                    // direction in grade or edit mode) is compared with its stored
                                    // value. A difference means the group was flipped, so the new
                                    // ID is negated as well. For example, a member stored as -1
                                    // whose fresh value is +1 gives gradeSign -1.
                                    if (list != null && list.Count > 0)
                                    {
                                        foreach (List<uint> current5 in list)
                                        {
                                            if (current5.Contains(current4))
                                            {
                                                foreach (uint current6 in current5)
                                                {
                                                    if (!(current4 == current6) && this.entitiesGradeList.ContainsKey(current6) && tiltGradeList.ContainsKey(current6))
                                                    {
                                                        double value = tiltGradeList[current6];
                                                        if (panel.GradeMode || panel.EditMode)
                                                            value = this.GetDefaultReverse(dbEntities, current6) * value;   //変更する場合は正、切り替えを行わない場合はオリジナル
                                                        if (this.entitiesGradeList[current6] != value)
                                                        {
                                                            gradeSign = -1;
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                    }
                                    double value2 = tiltGradeList[current4] * gradeSign;
                                    this.entitiesGradeList.Add(current4, value2);
                                    // In grade and edit modes the factor is also multiplied by the
                                    // route's default direction from GetDefaultReverse.
                                    if (panel.GradeMode || panel.EditMode)
                                    {
                                        double value = this.entitiesGradeList[current4];
                                        double defaultReverse = this.GetDefaultReverse(dbEntities, current4);
                                        double value3 = defaultReverse * value;
                                        this.entitiesGradeList[current4] = value3;
                                    }
                                }
                            }
                        }
                        // Merges groups. A new group replaces the first existing group that shares
                        // one of its IDs; otherwise it is appended. Replacing keeps that group's
                        // index, and with it the pairing to its button.
                        if (list != null && list.Count > 0)
                        {
                            foreach (List<uint> current7 in list)
                            {
                                bool isNewGroup = true;
                                for (int j = 0; j < current7.Count && isNewGroup; j++)
                                {
                                    for (int k = 0; k < this.entitiesMainIDsList.Count; k++)
                                    {
                                        if (this.entitiesMainIDsList[k].Contains(current7[j]))
                                        {
                                            this.entitiesMainIDsList[k] = current7;
                                            isNewGroup = false;
                                            break;
                                        }
                                    }
                                }
                                if (isNewGroup)
                                {
                                    this.entitiesMainIDsList.Add(current7);
                                }
                            }
                        }
                    }
                }
                // Prunes data for routes no longer in the working set. The keys are copied first
                // because the dictionary cannot be changed while it is enumerated. A group is
                // dropped once none of its IDs remain, and --i revisits the shifted index.
                List<uint> gradeIDs = new List<uint>();
                foreach (uint current8 in this.entitiesGradeList.Keys)
                {
                    gradeIDs.Add(current8);
                }
                foreach (uint current9 in gradeIDs)
                {
                    if (!this.entities.Contains(current9))
                    {
                        this.entitiesGradeList.Remove(current9);
                    }
                }
                for (int i = 0; i < this.entitiesMainIDsList.Count; i++)
                {
                    bool noneSelected = true;
                    for (int j = 0; j < this.entitiesMainIDsList[i].Count; j++)
                    {
                        noneSelected = (noneSelected && !this.entities.Contains(this.entitiesMainIDsList[i][j]));
                    }
                    if (noneSelected)
                    {
                        this.entitiesMainIDsList.RemoveAt(i);
                        --i;
                    }
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// デフォルト勾配方向に勾配値を掛ける用で1または-1
        /// </summary>
        private double GetDefaultReverse(DbEntities ents, uint id)
        {
            // Defaults to -1, which also covers an ID absent from ents or without a purpose. Only
            // a purpose whose flow is reversed gives 1.
            double result = -1;
            if(ents.Contains(id))
            {
              FacilityEntity fEntity =  ents[id] as FacilityEntity;
                if (fEntity != null)
                {
                    Purpose purpose = FindEntity(fEntity.PurposeID) as Purpose;
                    if (purpose!=null && purpose.IsFlowReverse())
                    {
                        result = 1;
                    }
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Measures the route span between two picked points. GetTiltDistance first gives points
        /// and a length on the nearest route. Each container's GetTiltDistance may then overwrite
        /// them, and the first container that holds the route it reports supplies facilityEntity.
        /// Once the first step succeeds, the result is true even if no container names a route.
        /// </summary>
        private bool GetRouteLength(SelectedPoint selPoint1, SelectedPoint selPoint2,
            ref Math.Point outPoint, ref Math.Point outPoint2, ref double length, ref FacilityEntity facilityEntity)
        {
            facilityEntity = null;

            if (selPoint1 != null && selPoint2 != null)
            {

                if (!this.GetTiltDistance(selPoint1, selPoint2, ref outPoint, ref outPoint2, ref length, ref facilityEntity))
                {
                    return false;
                }

                Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(this.entities);
                foreach (uint current in containerEntities.Keys)
                {
                    Container container = this.FindEntity(current) as Container;
                    if (container != null)
                    {
                        uint routeID = 0u;

                        int err = 0;

                        if (container.GetTiltDistance(containerEntities[current], selPoint2.Viewport,
                            selPoint1.Point, selPoint2.Point, ref routeID, ref outPoint,
                            ref outPoint2, ref length, ref err))
                        {
                            // Error codes 1 and 2 become messages only when both points are
                            // picked, so the cursor preview with one fixed point sets none.
                            if (err == 1)
                            {
                                if (this.selectPoint.Count == 2)
                                    this.errMsg = "分岐のルートに対し、高さ指定は行えません。";
                            }
                            else if (err == 2)
                            {
                                if (this.selectPoint.Count == 2)
                                    this.errMsg = "選択した要素が繋がっていません。";
                            }

                            if (containerEntities[current].Contains(routeID))
                            {
                                facilityEntity = containerEntities[current][routeID] as FacilityEntity;
                                GC.KeepAlive(this);

                                return true;
                            }
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// クリック地点に近い建での最初の直線配管配管上の点を返す
        /// </summary>
        private bool GetRouteLength(SelectedPoint selectedPoint, ref Math.Point outPoint, ref FacilityEntity facilityEntity)
        {
            facilityEntity = null;
            if (selectEntity != null && selectEntity.Count != 0)
            {
                bool isPlanView = false;
                Math.Matrix matrix = Math.Matrix.Identity;
                Math.Point tiltpoint = this.tiltpoint;
                // The probe is the given point, or tiltpoint when none is given. A viewport whose
                // base normal is parallel to Z counts as a plan view and is measured in XY.
                // Otherwise both the route and the probe are passed through the viewport's
                // transform.
                if (selectedPoint == null)
                {
                    if (this.selectEntity[0].Viewport != null)
                    {
                        Math.Point baseAxis = Math.Point.ZVector;
                        if(this.selectEntity[0].Viewport.BasePlaneNormal.IsParallel(baseAxis))
                        {
                            isPlanView = true;
                        }
                    }
                    if (!isPlanView)
                    {
                        matrix = (this.selectEntity[0].Viewport.TransformMatrix);
                    }
                }
                else
                {
                    tiltpoint = (selectedPoint.Point);
                    if (selectedPoint.Viewport != null)
                    {
                        Math.Point baseAxis = Math.Point.ZVector;
                        if (selectedPoint.Viewport.BasePlaneNormal.IsParallel(baseAxis))
                        {
                            isPlanView = true;
                        }
                    }
                    if (!isPlanView)
                    {
                        matrix =  (selectedPoint.Viewport.TransformMatrix);
                    }
                }

                // Finds the route whose line lies nearest the probe; plan view skips vertical
                // routes. endDistance is how far the probe's foot lies from the nearer end when it
                // falls outside the segment, and 0 when it falls inside. Routes at nearly the same
                // distance as the current best are collected in dbEntities, which is emptied
                // whenever a clearly nearer route is found.
                double nearestDistance = -1;
                DbEntities dbEntities = new DbEntities();
                DbEntity nearestEntity = null;
                double d = 0;
                Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(this.entities);
                foreach (uint current in containerEntities.Keys)
                {
                    Container container = this.FindEntity(current) as Container;
                    if (container == null)
                    {
                        continue;
                    }
                    foreach (DbEntity dbEntity in containerEntities[current].Values)
                    {
                        FacilityEntity facilityEntity2 = dbEntity as FacilityEntity;
                        if (facilityEntity2 == null || !facilityEntity2.IsRoute())
                        {
                            continue;
                        }
                        ContainerNode containerNode = facilityEntity2.GetContainerNode(ref container);
                        if (containerNode == null)
                        {
                            continue;
                        }
                        Math.Line line = containerNode.Movement.GetLine();   //mm座標(工事始点側
                        double endDistance = 0;
                        double distance;
                        if (isPlanView)
                        {
                            if (containerNode.Movement.IsVertical())
                            {
                                continue;
                            }
                            Math.Point point3 = line.ProjectXY(tiltpoint);
                            distance = point3.DistanceXY(tiltpoint);
                            if (!line.IsOnLineXY(point3))
                            {
                                double d3 = line.S.Distance(point3);
                                double d4 = line.E.Distance(point3);
                                if (d3 < d4)
                                    endDistance = d3;
                                else
                                    endDistance = d4;
                            }
                        }
                        else
                        {
                            Math.Point v2 = line.E * matrix;
                            Math.Point v = line.S * matrix;
                            Math.Line line2 = new Math.Line(v, v2);
                            Math.Point v4 = tiltpoint * matrix;
                            Math.Point point3 = line2.Project(v4);
                            distance = point3.DistanceXY(v4);
                            if (!line2.IsOnLineXY(point3))
                            {
                                double d3 = line2.S.Distance(point3);
                                double d4 = line2.E.Distance(point3);
                                if (d3 < d4)
                                    endDistance = d3;
                                else
                                    endDistance = d4;
                            }
                        }
                        if (nearestDistance < 0 || (nearestDistance > distance && !Math.Calc.IsNearValue(nearestDistance, distance)))
                        {
                            nearestDistance = distance;
                            nearestEntity = dbEntity;
                            d = endDistance;
                            dbEntities.Clear();
                        }
                        else if (Math.Calc.IsNearValue(nearestDistance, distance))
                        {
                            dbEntities.Add(dbEntity);
                        }
                    }
                }
                // With no route at all, the first selected entity is used. When the best route's
                // foot lies past its ends and ties exist, a tie whose foot is on its own segment
                // wins; otherwise the tie with the nearest end wins. Example: a probe on the
                // extension of route A, 300 past its end, that also lies on route B's segment
                // picks B.
                if (nearestEntity == null)
                {
                    nearestEntity = this.selectEntity[0].Entity;
                }
                else if (d != 0 && dbEntities.Count > 0)
                {
                    Dictionary<uint, DbEntities> nearContainerEntities = Container.GetContainerEntities(dbEntities);
                    foreach (uint current in nearContainerEntities.Keys)
                    {
                        Container container = (this.FindEntity(current) as Container);
                        if (container == null)
                        {
                            continue;
                        }
                        foreach (DbEntity current2 in nearContainerEntities[current].Values)
                        {
                            ContainerNode containerNode = (current2 as FacilityEntity).GetContainerNode(ref container);
                            if (containerNode == null)
                            {
                                continue;
                            }

                            Math.Line line = containerNode.Movement.GetLine();   //mm座標(工事始点側
                            double nearerEndDistance;
                            if (isPlanView)
                            {
                                Math.Point point7 = line.ProjectXY(tiltpoint);   //mm座標(工事始点側
                                if (line.IsOnLineXY(point7))
                                {
                                    nearestEntity = current2;
                                    break;
                                }

                                double d3 = line.S.Distance(point7);
                                double d4 = line.E.Distance(point7);
                                if (d3 < d4)
                                    nearerEndDistance = d3;
                                else
                                    nearerEndDistance = d4;
                            }
                            else
                            {
                                Math.Point v2 = line.E * matrix;
                                Math.Point v = line.S * matrix;
                                Math.Line line2 = new Math.Line(v, v2);
                                Math.Point v4 = tiltpoint * matrix;
                                Math.Point point3 = line2.Project(v4);
                                if (line2.IsOnLineXY(point3))
                                {
                                    nearestEntity = current2;
                                    break;
                                }
                                double d3 = line2.S.Distance(point3);
                                double d4 = line2.E.Distance(point3);
                                if (d3 < d4)
                                    nearerEndDistance = d3;
                                else
                                    nearerEndDistance = d4;
                            }

                            // A tie replaces the current choice only when its nearer end is closer
                            // than d. Near-equal ties must also pass CanTilt on their rise over XY
                            // run.
                            if (d > nearerEndDistance)
                            {
                                if (Math.Calc.IsNearValue(d, nearerEndDistance))
                                {
                                    Math.Point v5 = line.S - line.E;
                                    double z = line.S.Z - line.E.Z;
                                    if (!ValleLia.Entities.FacilityItems.Movement.CanTilt(z / v5.LengthXY()))
                                        continue;//垂直管の場合は、勾配入力しないものとして計算しない。
                                }
                                d = nearerEndDistance;
                                nearestEntity = current2;
                            }
                        }
                    }
                }
                // The base point is the route line at the probe's projection parameter. In
                // non-plan views the parameter is measured on the transformed line but applied to
                // the untransformed one.
                FacilityEntity nearestRoute = nearestEntity as FacilityEntity;
                if (nearestRoute != null && nearestRoute.IsRoute())
                {
                    facilityEntity = nearestRoute;
                    ContainerNode containerNode = nearestRoute.GetContainerNode();
                    if (containerNode == null)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    Math.Line line = containerNode.Movement.GetLine();   //mm座標(工事始点側
                    double no;
                    if (isPlanView)
                    {
                        no = line.GetProjectInterpolaterXY(tiltpoint);
                    }
                    else
                    {
                        Math.Point v7 = line.E * matrix;
                        Math.Point v6 = line.S * matrix;

                        Math.Line line3 = new Math.Line(v6, v7);
                        Math.Point point6 = tiltpoint;
                        point6 *= matrix;
                        no = line3.GetProjectInterpolaterXY(point6);
                    }
                    Math.Point point7 = line.Lerp(no);

                    outPoint = (point7);

                    GC.KeepAlive(this);
                    return true;
                }
                GC.KeepAlive(this);
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Finds the route nearest both picked points after projecting everything onto a plane with
        /// the viewport's base normal. Each route is taken as the line between the center points of
        /// chained items 1 and 2, and nearestIndex stays -2 until a route is seen. A route wins
        /// when it is clearly nearer the first point, or, when the first distances are about equal
        /// or zero, when it is nearer the second point.
        /// </summary>
        private bool GetTiltDistance(SelectedPoint selPoint1, SelectedPoint selPoint2,
            ref Math.Point outPoint, ref Math.Point outPoint2, ref double length, ref FacilityEntity facilityEntity)
        {
            facilityEntity = null;

            if (selPoint1 != null && selPoint2 != null)
            {
                if (selectEntity != null && selectEntity.Count != 0)
                {
                    Math.Plane plane = default(Math.Plane);
                    Math.Point basePlaneNormal = selPoint2.Viewport.BasePlaneNormal;
                    plane.Normal = basePlaneNormal;
                    Math.Point point = plane.Project(selPoint1.Point);
                    Math.Point point2 = plane.Project(selPoint2.Point);

                    int nearestIndex = -2;
                    int entityIndex = -1;
                    double nearestDistance1 = 0;
                    double nearestDistance2 = 0;
                    DbEntity dbEntity = null;


                    foreach (DbEntity dbEntity2 in this.entities.Values)
                    {
                        FacilityEntity facilityEntity2 = dbEntity2 as FacilityEntity;
                        if (facilityEntity2 != null && facilityEntity2.IsRoute())
                        {
                            ChainedItem item = facilityEntity2.ChainedItems[1];
                            ChainedItem item2 = facilityEntity2.ChainedItems[2];
                            if (item != null && item2 != null)
                            {
                                Math.Point v = item2.CenterPoint;
                                Math.Point point3 = plane.Project(v);
                                Math.Point v2 = item.CenterPoint;
                                Math.Point point4 = plane.Project(v2);

                                Math.Line line = new Math.Line(point4, point3);
                                Math.Point v3 = line.Project(point);
                                Math.Point v4 = line.Project(point2);
                                Math.Point v6 = v3 - point;
                                double d = v6.Length();
                                Math.Point v5 = v4 - point2;
                                double d2 = v5.Length();
                                if (nearestIndex < -1)
                                {
                                    nearestDistance1 = d;
                                    nearestDistance2 = d2;
                                    nearestIndex = entityIndex;
                                    dbEntity = dbEntity2;
                                }
                                else if(!Math.Calc.IsNearValue(nearestDistance1, d) && nearestDistance1 > d || (Math.Calc.IsNearValue(nearestDistance1, d) || Math.Calc.IsNearZero(d)) && nearestDistance2 > d2)
                                {
                                    nearestDistance1 = d;
                                    nearestDistance2 = d2;
                                    nearestIndex = entityIndex;
                                    dbEntity = dbEntity2;
                                }
                            }
                        }
                        entityIndex++;
                    }

                    if (nearestIndex >= -1)
                    {
                        if(dbEntity == null)
                        {
                            dbEntity = this.selectEntity[0].Entity;
                        }

                        FacilityEntity facilityEntity3 = dbEntity as FacilityEntity;

                        if (facilityEntity3 != null && facilityEntity3.IsRoute())
                        {
                            facilityEntity = facilityEntity3;
                            ChainedItem item = facilityEntity3.ChainedItems[1];
                            ChainedItem item2 = facilityEntity3.ChainedItems[2];
                            if (item != null && item2 != null)
                            {
                                Math.Point v = item2 .CenterPoint;
                                Math.Point point3 = plane.Project(v);
                                Math.Point v2 = item.CenterPoint;
                                Math.Point point4 = plane.Project(v2);

                                // length is the distance between the two feet on that line; feet
                                // at 2000 and 7000 along the route give 5000. It is negated when
                                // the feet's vector is not near the route line's vector. The feet
                                // are mapped back to the unprojected center line by their
                                // interpolation parameters, giving the 3D outPoint and outPoint2.
                                Math.Line line = new Math.Line(point4, point3);
                                Math.Point point5 = line.Project(point2);
                                Math.Point point6 = line.Project(point);

                                Math.Line line2 = new Math.Line(point6, point5);
                                length = line2.Length();

                                Math.Point v3 = line2.Vector;
                                Math.Point v4 = line.Vector;
                                if (!v4.IsNear(v3))
                                {
                                    length = -length;
                                }
                                double ratio = line.GetProjectInterpolater(line2.S);
                                Math.Point v5 = item2.CenterPoint;
                                Math.Point point7 = Math.Line.Lerp(item.CenterPoint, v5, ratio);
                                outPoint = (point7);
                                ratio = line.GetProjectInterpolater(line2.E);
                                Math.Point v6 = item2.CenterPoint;
                                Math.Point point8 = Math.Line.Lerp(item.CenterPoint, v6, ratio);
                                outPoint2 = (point8);
                                GC.KeepAlive(this);
                                return true;
                            }
                            GC.KeepAlive(this);
                            return false;
                        }
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                GC.KeepAlive(this);
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }



        /// <summary>
        /// In height mode, flipping the front group also swaps which height belongs to which point,
        /// because GetTilt keeps the measured route's group at index 0.
        /// </summary>
        private void ExpandRouteEvent(ValleLia.Drawing.Tracker tracker, TrackerEventArgs e)
        {
            TrackerButton trackerButton = tracker as TrackerButton;
            if (trackerButton != null && this.trackerButtonlist != null)
            {
                if (panel.HeightMode == true && trackerButtonlist.IndexOf(trackerButton) == 0)
                {
                    this.heightReverse = !this.heightReverse;
                }
                this.ReverseTrackerButton(this.trackerButtonlist.IndexOf(trackerButton));
            }
            GC.KeepAlive(this);
        }

        private void trackerButtonVisible(bool visible)
        {
            List<TrackerButton> list = this.trackerButtonlist;
            if (list != null && list.Count != 0)
            {
                foreach (TrackerButton current in this.trackerButtonlist)
                {
                    current.Visible = visible;
                }
                GC.KeepAlive(this);
                return;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reverses group idx. If a member can still show a button (the same test as in
        /// SetTrackerButton), all of the group's factors are negated and its button is re-aimed and
        /// re-imaged as SetTrackerButton does. Out-of-range indexes, including -1 from IndexOf, do
        /// nothing.
        /// </summary>
        private void ReverseTrackerButton(int idx)
        {
            if (idx >= 0)
            {
                List<TrackerButton> list = this.trackerButtonlist;
                if (list != null && idx < list.Count)
                {
                    List<List<uint>> mainIDsList = this.entitiesMainIDsList;
                    if (mainIDsList != null && idx < mainIDsList.Count && this.entitiesGradeList != null)
                    {
                        FacilityEntity facilityEntity = null;
                        ExpandRouteInfo expandRouteInfo = null;
                        for (int i = 0; i < this.entitiesMainIDsList[idx].Count; i++)
                        {
                            uint id = this.entitiesMainIDsList[idx][i];
                            if (this.entities.Contains(id) && this.entitiesGradeList.ContainsKey(id))
                            {
                                facilityEntity = (this.entities.Find(id) as FacilityEntity);
                                if (facilityEntity != null && facilityEntity.IsRoute())
                                {
                                    expandRouteInfo = facilityEntity.GetExpandRouteInfo();
                                    if (expandRouteInfo != null && !this.trackerButtonlist[idx].Viewport.VectorToPaper(expandRouteInfo.UpperVector).IsParallel(Math.Point.ZVector))
                                    {
                                        break;
                                    }
                                }
                            }
                            facilityEntity = null;
                            expandRouteInfo = null;
                        }
                        if (facilityEntity != null)
                        {
                            foreach (uint current2 in this.entitiesMainIDsList[idx])
                            {
                                if (this.entitiesGradeList.ContainsKey(current2))
                                {
                                    double value2 = this.entitiesGradeList[current2] * -1;
                                    this.entitiesGradeList[current2] = (value2);
                                }
                            }
                            if (expandRouteInfo != null)
                            {


                                if (this.entitiesGradeList[facilityEntity.ID] > 0)
                                {

                                    Math.Point point = this.trackerButtonlist[idx].Viewport.VectorToPaper(expandRouteInfo.UpperVector);
                                    this.trackerButtonlist[idx].Angle =(point.AngleXY());
                                }
                                else
                                {
                                    Math.Point point = this.trackerButtonlist[idx].Viewport.VectorToPaper(-expandRouteInfo.UpperVector);
                                    this.trackerButtonlist[idx].Angle = (point.AngleXY());
                                }

                                double angle = this.trackerButtonlist[idx].Angle;
                                this.trackerButtonlist[idx].Angle = (System.Math.Round(Math.Angle.Revise360(angle)));

                                if (this.trackerButtonlist[idx].Angle >= 135 && this.trackerButtonlist[idx].Angle < 315)
                                {
                                    this.trackerButtonlist[idx].Angle=(this.trackerButtonlist[idx].Angle - 180);
                                    double angle2 = Math.Angle.Revise360( this.trackerButtonlist[idx].Angle);
                                    this.trackerButtonlist[idx].Angle = angle2;
                                    string key = "Tilt1";
                                    this.trackerButtonlist[idx].Image = Application.LargeImages[key];
                                }
                                else
                                {
                                    string key = "Tilt0";
                                    this.trackerButtonlist[idx].Image = Application.LargeImages[key];
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Decides whether the extent option starts on for a preselection. Null or empty input
        /// gives true, and one entity gives false. For several entities, the result is true when
        /// the first has no container or a later one shares its container. Then, unless the only
        /// module ID seen is 0, more than one module is also needed. Two routes in one container
        /// with modules 5 and 7 give true; with modules 5 and 5, or in different containers, false.
        /// </summary>
        private bool IsPanalChecked(DbEntities ents)
        {
            if (ents != null && ents.Count > 0)
            {
                if (ents.Count > 1)
                {
                    bool result = true;
                    uint className = 0;

                    List<uint> lists = new List<uint>();
                    foreach (DbEntity current in ents.Values)
                    {
                        FacilityEntity facilityEntity = current as FacilityEntity;
                        if (facilityEntity != null && facilityEntity.ContainerID != 0u && !lists.Contains(facilityEntity.ModuleID))
                        {
                            lists.Add(facilityEntity.ModuleID);
                        }
                    }
                    foreach (DbEntity current2 in ents.Values)
                    {
                        FacilityEntity facilityEntity = current2 as FacilityEntity;
                        if (facilityEntity == null || facilityEntity.ContainerID == 0u)
                        {
                            break;
                        }
                        if (className != 0)
                        {
                            if (facilityEntity.ContainerID == className)
                            {
                                result = true;
                                break;
                            }
                        }
                        else
                        {
                            className = facilityEntity.ContainerID;
                            result = false;
                        }
                    }
                    if (result && !(lists.Count == 1 && lists.Contains(0)))
                    {
                        result = (lists.Count > 1);
                    }
                    GC.KeepAlive(this);
                    return result;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the entities except those whose IsMoveByRoute is true, so TiltContainer receives
        /// only the remaining pieces.
        /// </summary>
        private DbEntities GetEntitiesWithoutMovableJunction(DbEntities entities)
        {
            DbEntities result = new DbEntities();
            foreach (DbEntity dbEntity in entities)
            {
                FacilityEntity facilityEntity =  dbEntity as FacilityEntity;
                if (facilityEntity != null &&
                    facilityEntity.IsMoveByRoute()==true)//継手や分岐以外の単管
                {
                    continue;
                }
                result.Add(dbEntity);
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Writes the slope text to pipes and ducts only; other entity types are left unchanged.
        /// </summary>
        private void SetInputSlope(DbEntities entities, string gradeText)
        {
            foreach (DbEntity current in entities)
            {
                Pipe pipe = (current as Pipe);
                if (pipe != null)
                {
                    pipe.SetInputSlope(gradeText);
                }
                Duct duct = (current as Duct);
                if (duct != null)
                {
                    duct.SetInputSlope(gradeText);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the slope label for a non-vertical, non-electric route that has a Slope
        /// parameter, and returns null otherwise. A Slope of "0" shows the no-slope text, and the
        /// flag passed in is set when the start is lower than the end. The label is offset by half
        /// the outside diameter for pipes, half the diameter for round ducts, and 0 for other
        /// sections.
        /// </summary>
        private RubberOfTiltText GetPipeRubberItem(DbEntity ent, ValleLia.Drawing.Viewport viewport)
        {
            string text = null;
            
            FacilityEntity facilityEntity = ent as FacilityEntity;
            if (facilityEntity != null
                && facilityEntity.IsRoute()
                && !facilityEntity.IsVerticalRoute()
                && !facilityEntity.IsElectric())
            {
                ValleLia.Entities.IRoute roudedEntity = facilityEntity as ValleLia.Entities.IRoute;
                if (roudedEntity == null)
                {
                    return null;
                }
                text = null;
                if (facilityEntity.GetParameter("Slope", ref text))
                {
                    if (text == "0")
                    {
                        text = "勾配なし";
                    }
                    Byte downFlag; 
                    if (roudedEntity.StartPoint.Z < roudedEntity.EndPoint.Z)
                    {
                        downFlag = 1;
                    }
                    else
                    {
                        downFlag = 0;
                    }
                   
                    
                    RubberOfTiltText tiltText = new RubberOfTiltText( roudedEntity.StartPoint, roudedEntity.EndPoint, text, downFlag!=0);
                    double offsetY = 0;
                    if (facilityEntity.Size.IsPipeType())
                    {
                        offsetY = (facilityEntity.Size.Outside * 0.5);
                    }else if(facilityEntity.Size.IsCircleDuctType())
                    {
                        offsetY = (facilityEntity.Size.Diameter * 0.5);
                    }

                    tiltText.OffsetY = ((Single)offsetY);
                    tiltText.Viewport = viewport;
                    tiltText.DispTriangle = true;
                    GC.KeepAlive(this);
                    return tiltText;
                }
                return null;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Labels a vertical stack with its height range. Each drawn, unhidden route line is
        /// oriented low to high, and the highest top and lowest bottom are kept along with their
        /// routes. Each end's height is made relative to that route's base floor and rounded to 3
        /// places. The format gives e.g. "+1,250.5", "-300" or "+0", so a label reads like "&lt;low
        /// floor&gt; -300～&lt;top floor&gt; +2,800".
        /// </summary>
        private RubberOfVectorText GetVerticalPipeRubberItem(List<ContainerNode> nodes, ValleLia.Drawing.Viewport viewport)
        {
            RubberOfVectorText tiltText;
            string text = null;
            string lowFloorName = null;
            if (nodes != null && nodes.Count != 0)
            {
                Math.Point point = default(Math.Point);
                uint routeID = 0;
                Math.Point point2 = default(Math.Point);
                uint lowRouteID = 0;
                foreach (ContainerNode current in nodes)
                {
                    if (current.IsRoute())
                    {
                        FacilityEntity facilityEntity = (this.FindEntity(current.ID) as FacilityEntity);
                        if (facilityEntity != null && facilityEntity.IsDraw(viewport))
                        {
                            if (!facilityEntity.ContainsHideAreas(viewport))
                            {
                                Math.Line line = current.Movement.GetLine();   //mm座標(工事始点側

                                // Swapping makes S the lower end, so E is the top and S the bottom
                                // in the comparisons below.
                                if (line.S.Z > line.E.Z)
                                {
                                    line.Swap();
                                }
                                if (routeID == 0 || point.Z < line.E.Z)
                                {
                                    point = (line.E);
                                    routeID = current.ID;
                                }
                                if (lowRouteID == 0 || point2.Z > line.S.Z)
                                {
                                    point2 = (line.S);
                                    lowRouteID = current.ID;
                                }
                            }
                        }
                    }
                }
                FacilityEntity facilityEntity2 = (this.FindEntity(routeID) as FacilityEntity);
                FacilityEntity facilityEntity3 = (this.FindEntity(lowRouteID) as FacilityEntity);
                if (facilityEntity2 != null && facilityEntity3 != null)
                {
                    text = null;
                    lowFloorName = null;
                    if (facilityEntity2.GetParameter("BaseFloorName", ref text) && facilityEntity3.GetParameter("BaseFloorName", ref lowFloorName))
                    {
                        double topHeight = this.FloorHeightSetting.GetReviceHeightFromFloor(point.Z, text);
                        double lowHeight = this.FloorHeightSetting.GetReviceHeightFromFloor(point2.Z, lowFloorName);
                        topHeight = System.Math.Round(topHeight, 3);
                        lowHeight = System.Math.Round(lowHeight, 3);
                        tiltText = new RubberOfVectorText();
                        // The label sits midway between the top and bottom ends, with both of its
                        // vectors set to Z.
                        Math.Point offset = (point + point2) / 2;
                        tiltText.Point = (offset);
                        Math.Point vector = Math.Point.ZVector;
                        tiltText.Vector = (vector);
                        Math.Point yVector = Math.Point.ZVector;
                        tiltText.YVector = (yVector);
                        double height = topHeight;
                        double height2 = lowHeight;
                        string format = "+#,##0.##;-#,##0.##;+0";
                        string str = " ";
                        string str2 = "～";
                        string format2 = "+#,##0.##;-#,##0.##;+0";
                        string str3 = " ";
                        tiltText.Text = lowFloorName + str3 + height2.ToString(format2) + str2 + text + str + height.ToString(format);
                        tiltText.Viewport = viewport;
                        GC.KeepAlive(this);
                        return tiltText;
                    }
                    return null;
                }
                return null;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Labels a part with its Height parameter, rounded to 3 places and signed, after its floor
        /// name, placed at the part's base point and orientation. A part lacking either parameter
        /// gets no label.
        /// </summary>
        private RubberOfVectorText GetPartsRubberItem(DbEntity ent, ValleLia.Drawing.Viewport viewport)
        {
            RubberOfVectorText tiltText;
            FacilityEntity part = ent as FacilityEntity;

            if (part == null)
            {
                return null;
            }
            string text = null;
            string floorName = null;
            if (part.GetParameter("Height", ref text) && part.GetParameter("BaseFloorName", ref floorName))
            {
                double d = System.Math.Round(Math.StringConvert.ToDouble(text), 3);
                tiltText = new RubberOfVectorText();
                Math.Point offset = part.BasePoint;
                tiltText.Point = (offset);
                Math.Point vector = part.Vector;
                tiltText.Vector = (vector);
                Math.Point yVector = part.YVector;
                tiltText.YVector = (yVector);
                double shownHeight = d;
                string format = "+#,##0.##;-#,##0.##;+0";
                string str = " ";
                tiltText.Text = floorName + str + shownHeight.ToString(format);
                tiltText.Viewport = viewport;
                GC.KeepAlive(this);
                return tiltText;
            }
            return null;
        }

        /// <summary>
        /// Expands the selection to everything shown in show mode. For each selected entity, its
        /// container returns the nodes reached with the lower and upper flags, and only routes and
        /// main nodes are kept. A container's scan stops at its first non-facility or electric
        /// entity. If the flattened selection is empty, it is returned unchanged.
        /// </summary>
        private DbEntities GetShowEntities(ValleLia.Drawing.Viewport viewport)
        {
            DbEntities result = GetEntities(selectEntity);
            if (result != null && result.Count != 0)
            {
                Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(result);
                GetRouteArg arg = new GetRouteArg();
                arg.LowerFlag = true;
                arg.UpperFlag = true;
                ValleLia.Databases.DbEntities dbEntities = new ValleLia.Databases.DbEntities();
                foreach (uint current in containerEntities.Keys)
                {
                    Container container = (Container)this.FindEntity(current);
                    if (container != null)
                    {
                        foreach (ValleLia.Databases.DbEntity current2 in containerEntities[current].Values)
                        {
                            FacilityEntity facilityEntity =  current2 as FacilityEntity;
                            if (facilityEntity == null || facilityEntity.IsElectric())
                            {
                                break;
                            }
                            ContainerNode containerNode = container.GetNode(current2.ID);
                            if (containerNode != null)
                            {
                                ContainerNodeCollection nodesWithParameter = container.GetNodesWithParameter(arg, containerNode);
                                if (nodesWithParameter != null)
                                {
                                    if (nodesWithParameter.Count > 0)
                                    {
                                        ContainerNodeCollection containerNodeCollection = new ContainerNodeCollection();
                                        foreach (ContainerNode containerNode2 in nodesWithParameter)
                                        {
                                            if (containerNode2.IsRoute() || containerNode2.IsMainNode())
                                            {
                                                containerNodeCollection.Add(containerNode2);
                                            }
                                        }
                                        dbEntities.Add(container.GetNodesEntities(containerNodeCollection));
                                    }
                                }
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return dbEntities;
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Draws the height-mode preview: a marker at the span start when it differs from the end,
        /// a marker at the span end, and a line from the span end to the cursor. Without a first
        /// point, the cursor serves as both points. Points go through PointToPaper when the cursor
        /// has a viewport. If no span is found, nothing is drawn.
        /// </summary>
        private void SetRubber(SelectedPoint tempItem)
        {
            this.ClearRubberItem();
            this.rubberOfPrimitiveRubberItem = null;
            double routeLength = 0;
            FacilityEntity facilityEntity = null;
            Math.Point outPoint = default(Math.Point);
            Math.Point outPoint2 = default(Math.Point);

            bool found;
            if (this.selectPoint[0] != null)
            {
                found = this.GetRouteLength(this.selectPoint[0], tempItem, ref outPoint, ref outPoint2, ref routeLength, ref facilityEntity);
            }
            else
            {
                found = this.GetRouteLength(tempItem, tempItem, ref outPoint, ref outPoint2, ref routeLength, ref facilityEntity);
            }
            if (found)
            {
                this.rubberOfPrimitiveRubberItem = new ValleLia.Drawing.RubberOfPrimitive();
                System.Drawing.Color color = Application.SystemColors.Rubber;
                this.rubberOfPrimitiveRubberItem.SetFixColor(color);
                this.rubberOfPrimitiveRubberItem.Visible = false;
                if (!outPoint.IsNear(outPoint2))
                {
                    ValleLia.Primitives.Point point2 = new ValleLia.Primitives.Point();
                    point2.PenColor = 7;
                    point2.PenPattern =(1);
                    point2.PenWidth = 1;
                    point2.Type = (ValleLia.Drawing.PointMark.Type)(4);
                    ValleLia.Drawing.Viewport viewport = tempItem.Viewport;
                    if (viewport != null)
                    {
                        Math.Point point3 = viewport.PointToPaper(outPoint);
                        point2.Location = point3;
                    }
                    else
                    {
                        point2.Location = outPoint;
                    }
                    this.rubberOfPrimitiveRubberItem.Add(point2);
                }
                ValleLia.Primitives.Point point4 = new ValleLia.Primitives.Point();
                point4.PenColor = 7;
                point4.PenPattern = 1;
                point4.PenWidth = 1;
                point4.Type = (ValleLia.Drawing.PointMark.Type)4;
                ValleLia.Drawing.Viewport viewport2 = tempItem.Viewport;
                if (viewport2 != null)
                {
                    Math.Point point5 = viewport2.PointToPaper(outPoint2);
                    point4.Location = point5;
                }
                else
                {
                    point4.Location = outPoint2;
                }
                this.rubberOfPrimitiveRubberItem.Add(point4);
                ValleLia.Primitives.Line line = new ValleLia.Primitives.Line();
                line.PenColor = 7;
                line.PenPattern = 25;
                line.PenWidth = 1;
                ValleLia.Drawing.Viewport viewport3 = tempItem.Viewport;
                if (viewport3 != null)
                {
                    Math.Point point6 = viewport3.PointToPaper(outPoint2);
                    line.Shape.S = (point6);
                    Math.Point point7 = tempItem.Viewport.PointToPaper(tempItem.Point);
                    line.Shape.E = point7;
                }
                else
                {
                    line.Shape.S = (outPoint2);

                    Math.Point point7 = tempItem.Point;
                    line.Shape.E =point7;
                }
                this.rubberOfPrimitiveRubberItem.Add(line);
            }
            ValleLia.Drawing.RubberOfPrimitive rubber = this.rubberOfPrimitiveRubberItem;
            if (rubber != null)
            {
                rubber.LayoutID = tempItem.Layout.ID;
                this.rubberOfPrimitiveRubberItem.Visible = true;
                this.AddRubberItem(this.rubberOfPrimitiveRubberItem);
            }
        }

        /// <summary>
        /// Show mode labels every shown route and part once, using list to skip IDs already
        /// handled. A sloped route gets a slope text. A vertical route without one labels its whole
        /// stack once and marks every node of the stack as handled. A second pass labels drawn,
        /// unhidden non-route parts with their heights.
        /// </summary>
        private void SetRubber()
        {
            this.ClearRubberItem();
            this.routeRubber = new List<RubberOfTiltText>();
            this.rubber = new List<RubberOfVectorText>();
            if (this.selectEntity != null && this.selectEntity.Count != 0)
            {
                ValleLia.Drawing.Viewport viewport = this.selectEntity[0].Viewport;
                if (viewport == null)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    DbEntities showEntities = this.GetShowEntities(viewport);
                    if (showEntities != null && showEntities.Count != 0)
                    {
                        List<uint> list = new List<uint>();

                        foreach (DbEntity current in showEntities.Values)
                        {
                            FacilityEntity facilityEntity = current as FacilityEntity;
                            if (facilityEntity != null)
                            {
                                if (facilityEntity.IsRoute() && !list.Contains(current.ID))
                                {
                                    list.Add(current.ID);
                                    if (facilityEntity.IsDraw(viewport))
                                    {
                                        if (!facilityEntity.ContainsHideAreas(viewport))
                                        {
                                            RubberOfTiltText pipeRubberItem = this.GetPipeRubberItem(current, viewport);
                                            if (pipeRubberItem != null)
                                            {
                                                this.AddRubberItem(pipeRubberItem);
                                                this.routeRubber.Add(pipeRubberItem);

                                                continue;
                                            }
                                            else
                                            {
                                                ContainerNode mainNode = (facilityEntity).GetContainerNode();
                                                if (mainNode != null && mainNode.Movement.IsVertical())
                                                {
                                                    // The stack is the straight run with its branching
                                                    // nodes. Adding those IDs to list keeps the other
                                                    // nodes of the stack from being labelled again in
                                                    // this loop.
                                                    List<ContainerNode> sameVerticalRoutes = mainNode.GetNodes_StraightNodeWithBranchingNode();
                                                    if (sameVerticalRoutes != null && sameVerticalRoutes.Count > 0)
                                                    {
                                                        foreach (ContainerNode current3 in sameVerticalRoutes)
                                                        {
                                                            if (current3.ID != 0 && current3.IsRoute() && !list.Contains(current3.ID))
                                                            {
                                                                list.Add(current3.ID);
                                                            }
                                                        }
                                                        RubberOfVectorText verticalPipeRubberItem = this.GetVerticalPipeRubberItem(sameVerticalRoutes, viewport);
                                                        if (verticalPipeRubberItem != null)
                                                        {
                                                            this.AddRubberItem(verticalPipeRubberItem);
                                                            this.rubber.Add(verticalPipeRubberItem);
                                                            foreach (ContainerNode current4 in sameVerticalRoutes)
                                                            {
                                                                if (current4.ID != 0 && !list.Contains(current4.ID))
                                                                {
                                                                    list.Add(current4.ID);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Runs after all routes are handled, so a part's ID already in list is
                        // skipped.
                        foreach (DbEntity current5 in showEntities.Values)
                        {
                            FacilityEntity entity = current5 as FacilityEntity;
                            if (entity != null)
                            {
                                if (!entity.IsRoute())
                                {
                                    string shapeType=entity.PartsShapeType;//シンボル化パーツはのぞく
                                    if (string.IsNullOrEmpty(shapeType) ||
                                            !shapeType.StartsWith("S"))
                                    {
                                        if (!list.Contains(current5.ID))
                                        {
                                            list.Add(current5.ID);
                                            if (entity.IsDraw(viewport))
                                            {
                                                if (!entity.ContainsHideAreas(viewport))
                                                {
                                                    RubberOfVectorText partsRubberItem = this.GetPartsRubberItem(current5, viewport);
                                                    if (partsRubberItem != null)
                                                    {
                                                        this.AddRubberItem(partsRubberItem);
                                                        this.rubber.Add(partsRubberItem);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        GC.KeepAlive(this);
                        return;
                    }
                    GC.KeepAlive(this);
                    return;
                }
            }
            GC.KeepAlive(this);
        }
    }
}
