/*
 * Handles the interactive events of the route information text command: it builds the context
 * panel for the current command type, filters which entities may be picked, previews text while
 * the pointer moves, and commits texts when a point or selection changes. Control runs from entity
 * picking (OnSelectingEntity, OnSelectChangedEntity) to text point picking (OnMovePoint preview,
 * OnSelectChangedPoint commit). These handlers share the fields selectEntity, selectTextPoint,
 * linkEntities, entity, entityDict and leadlineEntityID. The format string comes from
 * panelContent, then panelNumber, then GetFormatString for circuit-number and blink-partition
 * commands; when it is null or blank nothing is drawn or committed. Spuit handlers copy font,
 * arrow and style settings from a picked text into the panels, or choose which linked entity
 * anchors the lead line.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using ValleLia.Commands.Parts;
using ValleLia.Commands.Fabricate;
using static ValleLia.Entities.Facility.RouteInfomationText;
using ValleLia.Primitives;
using ValleLia.Forms;

namespace ValleLia.Commands.Facility
{
    using Math = ValleLia.Math;
    using RadioTypeFlags = RouteInfomationTextCreateStylePanel.RadioTypeFlags;
    using static RouteInfomationTextCreate;
    using Message = ValleLia.Application.Message;
    using Text = ValleLia.Entities.General.Text;
    using ArchiBaseLine = ValleLia.Entities.Architecture.ArchiBaseLine;
    using ArchiBaseLineArc = ValleLia.Entities.Architecture.ArchiBaseLineArc;
    using BeamPenetrationArea = ValleLia.Tools.BeamPenetrationArea;
    using ElectricWire = ValleLia.Entities.Facility.ElectricWire;
    using Zone = ValleLia.Entities.General.Zone;

    public partial class RouteInfomationTextCreate:Command
    {
        /// <summary>
        /// Circuit-number and blink-partition commands get their own panels. Every other command
        /// gets the general panel, wired to the format, radio, angle and text handlers. That panel
        /// is nested in an outer panel with a number-only check box (and, for FabricateNumber,
        /// three radio buttons) when panelNumber exists and the command is not CellNumber.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            switch (commandType)
            {
                case CommandTypes.CircuitNumber:
                    {
                        // This panel is passed the command itself, unlike the blink-partition
                        // panel, and no change handlers are subscribed to either panel here.
                        var panelContext = new RouteInfomationTextCreateCircuitNumberContextPanel(
                            panelCircuitNumber, panelFormat, this);
                        
                        contextForm.Panel = panelContext;
                    }
                    break;
                case CommandTypes.BlinkPartition:
                    {
                        var panelContext = new RouteInfomationTextCreateBlinkPartitionContextPanel(
                            panelBlinkPartition, panelFormat);
                        
                        contextForm.Panel = panelContext;
                    }
                    break;
                default:
                    {
                        var panelFabricateApproach = this.panelFabricateApproach;
                        var panelFormat = this.panelFormat;
                        var panelStyle = this.panelStyle;
                        var panelNumber = this.panelNumber;
                        var panelContext = new RouteInfomationTextCreateContextPanel(
                            panelContent, panelNumber, panelStyle, panelFormat, panelFabricateApproach, base.GetCustomPropertyNamesDic());
                        
                        // Only the general panel raises these events, so format, radio, angle and
                        // text changes reach the command only in the default branch.
                        panelContext.ComboBoxChanged += new EventHandler(FormatChanged);
                        panelContext.RadioButtonChanged += new EventHandler(RadioButtonChanged);
                        panelContext.AngleChanged += new EventHandler(AngleChanged);
                        panelContext.TextModeChanged += new EventHandler(TextChanged);

                        // CellNumber is excluded, so cell numbering shows the general panel alone
                        // even when panelNumber exists.
                        if (panelNumber != null &&
                            commandType != CommandTypes.CellNumber)
                        {
                            ContextPanel panel = new ContextPanel();

                            // The three buttons share the group name, so only one stays checked;
                            // the initial check follows panelNumber.RadioNo values 0, 1 and 2,
                            // which OnSelectingEntity maps to UNIT, GROUP and ONLY numbering.
                            if (commandType == CommandTypes.FabricateNumber)
                            {
                                panel.AddRadioButton("加工集計・ユニット図", "Select0", "SelectMode", panelNumber.RadioNo == 0,
                                    new EventHandler(OnCheckedChangedFabricateRadioButton));
                                panel.AddRadioButton("グループ", "Select1", "SelectMode", panelNumber.RadioNo == 1,
                                    new EventHandler(OnCheckedChangedFabricateRadioButton));
                                panel.AddRadioButton("単品", "Select2", "SelectMode", panelNumber.RadioNo == 2,
                                    new EventHandler(OnCheckedChangedFabricateRadioButton));
                            }

                            // The check box starts from panelNumber.NumOnly; OnSelectingEntity
                            // reads NumOnly to reject entities without a systematic number.
                            panel.AddCheckBox("系統番号のみ記入する", "numOnlyCheckBox", panelNumber.NumOnly,
                                new EventHandler(OnCheckedChangedFabricateNumOnlyCheckBox));
                            // The general panel is added below the extra controls, and the outer
                            // panel replaces it as the form's panel.
                            panel.AddControl(panelContext);

                            contextForm.Panel = panel;
                        }
                        else
                        {
                            contextForm.Panel = panelContext;
                        }
                    }
                    break;
            }

            // Keeps this command reachable until the panel setup has finished.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Menu handler that commits the pending texts through CreateRouteInfomation; sender and
        /// arguments are not used.
        /// </summary>
        public void ClickContextMenuItem(object sender, EventArgs e)
        {
            CreateRouteInfomation();
        }

        /// <summary>
        /// Rebuilds the preview on every pointer move. The rubber is cleared and hidden first, so a
        /// stale preview never stays on screen. The draw call then depends on the radio type.
        /// Leadline2 previews text at the first chosen point, with the cursor as the text point,
        /// but only in polyline mode; with no point chosen yet, it previews text at the cursor.
        /// Leadline1 previews a lead line from the first point to the cursor. Any other type places
        /// texts at the cursor.
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            rubberItem.Clear();
            rubberItem.Visible = false;

            // The format stays null for command types that have neither a content panel nor a
            // number panel and are not circuit-number or blink-partition, so nothing is previewed
            // for them.
            string  format = null;

            if (panelContent != null)
            {
                format = panelContent.StringFormat;
            }
            else
            {
                var panelNumber = this.panelNumber;

                if (panelNumber != null)
                {
                    format = panelNumber.StringFormat;
                }
                else
                {
                    switch (commandType)
                    {
                        case CommandTypes.CircuitNumber:
                        case CommandTypes.BlinkPartition:
                            format = GetFormatString(null);
                            break;
                    }
                }
            }

            // A blank format such as "  " trims to length 0 and is skipped together with the
            // Invalidate call, so no repaint is requested in that case.
            if (format != null && format.Trim().Length > 0)
            {
                if (GetRadioType() == RadioTypeFlags.Leadline2)
                {
                    // Leadline2 without polyline mode draws nothing once a text point exists,
                    // apart from the cleared rubber.
                    if (selectTextPoint.Count > 0)
                    {
                        if (IsPolyline())
                        {
                            // The cursor becomes the text point of the argument, while the text
                            // itself is anchored at the first chosen point with the style panel's
                            // angle.
                            LeadlineWithAngleArg arg = new LeadlineWithAngleArg();
                            arg.Points = GetPolylinePoints(true, false);
                            arg.TextPoint = tempItem;
                            arg.UseTailPoint = false;
                            CreateTextsWithAngle(selectTextPoint[0], panelStyle.Angle, arg);
                        }
                    }
                    else
                    {
                        // Passing null means there are no lead-line points yet; the prompt then
                        // asks for the lead-line position.
                        CreateTextsWithAngle(tempItem, panelStyle.Angle, null);

                        OperationMessage = "引出し線の位置を指定します";
                    }
                }
                else if (GetRadioType() == RadioTypeFlags.Leadline1)
                {
                    if (selectTextPoint.Count > 0)
                    {
                        // Outside polyline mode points stays null, so the lead line is built only
                        // from the first chosen point and the cursor.
                        Math.PointArray points = null;

                        if (IsPolyline())
                        {
                            points = GetPolylinePoints(true, false);
                        }

                        CreateTextsWithLeadline(selectTextPoint[0], points, tempItem);
                    }
                    else
                    {
                        // Before any text point is chosen in Leadline1 mode, only a point rubber
                        // follows the cursor.
                        SetPointRubber(tempItem);
                    }
                }
                else
                {
                    if (commandType == CommandTypes.BlinkPartition)
                    {
                        // Blink partitions use their own text builder; every other command uses
                        // CreateTexts.
                        CreateTextsForBlinkPartition(tempItem);
                    }
                    else
                    {
                        CreateTexts(tempItem);
                    }
                }

                base.Invalidate();
            }
        }

        /// <summary>
        /// A point can be picked only when ValidateVisibleLayer approves, which gates all point
        /// selection for this command.
        /// </summary>
        public override bool OnSelectingPoint(SelectedPoint tempItem)
        {
            return ValidateVisibleLayer();
        }

        /// <summary>
        /// When the pointer leaves in polyline mode, the lead-line handlers get the first chance.
        /// Leadline1 needs more than one point and Leadline2 at least one. If the handler reports
        /// that it handled the event, the preview stays. Otherwise any pending preview entity is
        /// cancelled and discarded.
        /// </summary>
        public override void OnLeavePoint()
        {
            if (IsPolyline())
            {
                if (GetRadioType() == RadioTypeFlags.Leadline1)
                {
                    if (selectTextPoint.Count > 1)
                    {
                        if (SelectChangedPointLeadline1(null))
                        {
                            return;
                        }
                    }
                }
                else if(GetRadioType() == RadioTypeFlags.Leadline2)
                {
                    if (selectTextPoint.Count > 0)
                    {
                        if (SelectChangedPointLeadline2())
                        {
                            return;
                        }
                    }
                }
            }

            // Cancelling undoes the preview entity's pending updates before both preview
            // references are dropped; the order matters so the cancel still sees the updates.
            if (entity != null)
            {
                base.CancelUpdateEntities();
                entity = null;
                entityDict = null;
                base.Invalidate();
            }
        }

        /// <summary>
        /// Commits texts once a point has been chosen. The main path needs at least one text point,
        /// a non-empty entity selection and a non-empty linkEntities. With no point or selection,
        /// it instead resets the base point and cancels the preview. For number-type formats it
        /// then shows the base point tracker again.
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            rubberItem.Clear();
            rubberItem.Visible = false;
            string format = null;

            // The change-leadline tracker belongs to the previous placement, so it is removed
            // before anything else happens.
            if (changeLeadlineEntityTracker != null)
            {
                this.RemoveTracker(changeLeadlineEntityTracker);
                changeLeadlineEntityTracker = null;
            }

            if (selectTextPoint.Count >= 1 && selectEntity != null &&
                selectEntity.TotalCount > 0)
            {
                format = null;

                if (panelContent != null)
                {
                    format = panelContent.StringFormat;
                }
                else
                {
                    var panelNumber = this.panelNumber;

                    if (panelNumber != null)
                    {
                        format = panelNumber.StringFormat;
                    }
                    else
                    {
                        switch (commandType)
                        {
                            case CommandTypes.CircuitNumber:
                            case CommandTypes.BlinkPartition:
                                format = GetFormatString(null);
                                break;
                        }
                    }
                }

                // linkEntities is enumerated only to fetch its first element. The spuit handler
                // moves a chosen lead-line entity to the front of linkEntities, so that entity
                // becomes the one used here.
                if (linkEntities != null && linkEntities.Count > 0)
                {
                    DbEntity linkEntity = null;
                    using (var enm = linkEntities.GetEnumerator())
                    {
                        if (enm.MoveNext())
                        {
                            linkEntity = enm.Current;
                        }
                    }

                    // With a blank format no texts are created, but the reset below still runs and
                    // ends the current placement.
                    if (format != null && format.Trim().Length > 0)
                    {
                        // This local shadows the entity field; the field itself is cleared after
                        // the commit.
                        var entity = linkEntity as Entity;
                        if (GetRadioType() == RadioTypeFlags.Leadline2)
                        {
                            // When a lead-line handler reports the event handled, the method
                            // returns before the reset, so the chosen points and selection survive
                            // for the next step.
                            if (SelectChangedPointLeadline2())
                            {
                                return;
                            }
                        }
                        else if (GetRadioType() == RadioTypeFlags.Leadline1)
                        {
                            if (SelectChangedPointLeadline1(entity))
                            {
                                return;
                            }
                        }
                        else
                        {
                            // Messages raised while the texts are built are gathered and flushed
                            // together, and the entity updates are then made permanent.
                            Message.Stock.Clear();

                            if (commandType == CommandTypes.BlinkPartition)
                            {
                                // Texts go at the most recently chosen point; with three points
                                // the index is 2.
                                int index = selectTextPoint.Count - 1;
                                CreateTextsForBlinkPartition(selectTextPoint[index]);
                            }
                            else
                            {
                                int index = selectTextPoint.Count - 1;
                                CreateTexts(selectTextPoint[index]);
                            }

                            Message.Stock.Flush();

                            this.FlushUpdateEntities();
                        }

                        base.Invalidate();
                    }

                    // Resets the shared state for the next round: preview references, both
                    // selections, the link list and the lead-line entity are cleared.
                    entity = null;
                    entityDict = null;
                    selectTextPoint.SetBasePoint();
                    selectTextPoint.Clear();
                    selectEntity.Clear();

                    linkEntities = null;
                    leadlineEntityID = null;

                    // Entities that could not be labelled are reported one error line per ID, and
                    // the list is cleared so the same IDs are not reported again.
                    if (removedEntities != null && removedEntities.Count > 0)
                    {
                        Message.Error("以下の要素IDの要素の名称記入ができませんでした。");

                        foreach (var removeObject in removedEntities)
                        {
                            Message.Error(removeObject.ID.ToString());
                        }

                        removedEntities.Clear();
                    }
                    // In single-run mode the command ends after one placement; otherwise the
                    // prompt is reset and selection goes back to entity picking by restoring
                    // SelectItem.
                    if (execOnce)
                    {
                        this.CommandEnd();

                        return;
                    }
                    else
                    if (IsMultiSelect())
                    {
                        // Multi-select prompts also tell the user to confirm from the right-click
                        // menu, because selection does not commit by itself in that mode.
                        OperationMessage = $"{this.routeInfoName}を記入する{this.targetName}を選択して、右クリックの「確定(Enter)」を選択します。";
                    }
                    else
                    {
                        OperationMessage = $"{this.routeInfoName}を記入する{this.targetName}を選択します";
                    }
                    base.SelectItem = selectEntity;
                    GC.KeepAlive(this);
                    return;
                }

                // With points and a selection but no linked entities, nothing is committed and no
                // state is reset.
                GC.KeepAlive(this);
                return;
            }

            // Reached when no point is chosen or the selection is empty; the base point is reset
            // and any preview is cancelled.
            selectTextPoint.SetBasePoint();

            if (entity != null || entityDict != null)
            {
                base.CancelUpdateEntities();
                entity = null;
                entityDict = null;
                base.Invalidate();
            }

            if (RouteInfomationTextCreateStylePanelDropDown.
                IsNumberTypeRouteText(formatType))
            {
                this.ShowChangeBasePointTracker();
            }
        }

        /// <summary>
        /// Decides whether an entity may be picked for the current command. Route information texts
        /// (exact type) and ElWire are always rejected. WiringLength, CircuitNumber, SpaceAttribute
        /// and BlinkPartition then return from their own rules. Other commands reject electric
        /// wires and height symbols. Facility entities then pass through the fabricate, cell or
        /// category rules. Sleeves are accepted except for fabricate and cell commands, and
        /// remaining entities face an exclusion list and a category check.
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // The exact type comparison means only RouteInfomationText itself is excluded here;
            // the spuit filter below uses an "as" cast instead.
            if (entity.GetType() == typeof(RouteInfomationText))
            {
                GC.KeepAlive(this);

                return false;
            }

            if (entity is ElWire)
            {
                return false;
            }

            switch (commandType)
            {
                case CommandTypes.WiringLength:
                    {
                        bool isTarget = Command.IsTargetEntityOfWiringLength(entity);

                        GC.KeepAlive(this);

                        return isTarget;
                    }
                // Circuit numbering accepts facility entities that report IsCircuitNumberEntity,
                // height symbols and electric wires, and nothing else.
                case CommandTypes.CircuitNumber:
                    {
                        var facilityEntity = entity as FacilityEntity;

                        if (facilityEntity != null &&
                            facilityEntity.IsCircuitNumberEntity())
                        {
                            GC.KeepAlive(this);

                            return true;
                        }

                        if (entity is ElectricWireHeightSymbol)
                        {
                            return true;
                        }

                        return entity is ElectricWire;
                    }
                case CommandTypes.SpaceAttribute:
                    {
                        // Space attributes are written only on Zone entities.
                        return entity is Zone;
                    }
                case CommandTypes.BlinkPartition:
                    {
                        var facilityEntity = entity as FacilityEntity;

                        if (facilityEntity != null &&
                            facilityEntity.IsBlinkPartitionEntity())
                        {
                            GC.KeepAlive(this);

                            return true;
                        }

                        return false;
                    }
            }

            // Wires and height symbols reach this line only for commands without their own case
            // above, and are rejected for all of them.
            if (entity is ElectricWire ||
                entity is ElectricWireHeightSymbol)
            {
                return false;
            }

            if(entity is FacilityEntity)
            {
                var facilityEntity =  entity as FacilityEntity;

                // Neck entities are never labelled, whatever the command.
                if(facilityEntity.IsNeck())
                {
                    GC.KeepAlive(this);

                    return false;
                }    

                switch (commandType)
                {
                    case CommandTypes.FabricateNumber:
                    case CommandTypes.FabricateNumberDuct:
                    case CommandTypes.FabricateNumberSpiralDuct:
                        {
                            // Numbering defaults to UNIT. Only FabricateNumber with RadioNo 1 or 2
                            // switches it to GROUP or ONLY, so the duct and spiral-duct commands
                            // always check UNIT data.
                            YFabricateData.NumberingTypeFlag numberingType =
                                YFabricateData.NumberingTypeFlag.UNIT;

                            if (commandType == CommandTypes.FabricateNumber)
                            {
                                // FabricateNumber rejects entities flagged as duct or spiral-duct
                                // units. The duct and spiral-duct commands in turn accept only
                                // entities carrying their own flag.
                                if (!facilityEntity.YFablicateDuctUnit &&
                                    !facilityEntity.YFablicateSpiralDuctUnit)
                                {
                                    if (panelNumber != null)
                                    {
                                        switch (panelNumber.RadioNo)
                                        {
                                            case 1:
                                                numberingType = YFabricateData.NumberingTypeFlag.GROUP;
                                                break;
                                            case 2:
                                                numberingType = YFabricateData.NumberingTypeFlag.ONLY;
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    GC.KeepAlive(this);

                                    return false;
                                }
                            }
                            else if (commandType == CommandTypes.FabricateNumberDuct)
                            {
                                if (!facilityEntity.YFablicateDuctUnit)
                                {
                                    GC.KeepAlive(this);

                                    return false;
                                }
                            }
                            else
                            {
                                if (!facilityEntity.YFablicateSpiralDuctUnit)
                                {
                                    GC.KeepAlive(this);

                                    return false;
                                }
                            }

                            // The entity needs a systematic name for the chosen numbering type.
                            // When it has none, a valve-joint list-up entity in radio mode 0 may
                            // pass on its own valve-joint name instead. Any other entity is
                            // rejected.
                            if (String.IsNullOrEmpty(
                                facilityEntity.get_SystematicName(numberingType)))
                            {
                                if (entity is IYFabricateListUpForValveJoint &&
                                    panelNumber.RadioNo == 0)
                                {
                                    var list = (IYFabricateListUpForValveJoint)entity;

                                    if (String.IsNullOrEmpty(
                                        list.YSystematicNameForValveJoint))
                                    {
                                        GC.KeepAlive(this);

                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            if (panelNumber.NumOnly &&
                                facilityEntity.get_SystematicNumber(numberingType) < 0)
                            {
                                if (entity is IYFabricateListUpForValveJoint &&
                                    panelNumber.RadioNo == 0)
                                {
                                    var list = (IYFabricateListUpForValveJoint)entity;

                                    if (list.YSystematicNumberForValveJoint < 0)
                                    {
                                        GC.KeepAlive(this);

                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }

                            // The approach panel decides the final answer. Both boxes checked
                            // accept every entity. Route only accepts entities for which
                            // IsFabricateRoute is true, and fitting only accepts the others.
                            // Neither box, or no panel at all, rejects.
                            if (panelFabricateApproach != null)
                            {
                                var checkedRoute =
                                panelFabricateApproach.CheckedRoute;

                                var checkedFitting =
                                    panelFabricateApproach.CheckedFitting;

                                if (checkedRoute &&
                                    checkedFitting)
                                {
                                    GC.KeepAlive(this);

                                    return true;
                                }
                                else
                                if (checkedRoute)
                                {
                                    GC.KeepAlive(this);

                                    return IsFabricateRoute(facilityEntity);
                                }
                                else
                                if (checkedFitting)
                                {
                                    GC.KeepAlive(this);

                                    return
                                        IsFabricateRoute(facilityEntity) == false;
                                }
                                else
                                {
                                    return false;
                                }
                            }

                            return false;
                        }
                    case CommandTypes.CellNumber:
                        {
                            // Cell numbering accepts only Cell entities with a non-empty CellNo.
                            var cell = facilityEntity as Cell;

                            if(cell == null)
                            {
                                return false;
                            }

                            if (string.IsNullOrEmpty(cell.CellNo))
                            {
                                GC.KeepAlive(this);

                                return false;
                            }

                            return true;
                        }
                }

                // Other facility entities are accepted only for these EntityCategoryType values,
                // compared as integers.
                switch((int) entity.EntityCategoryType)
                {
                    case 8:
                    case 9:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                    case 18:
                        {
                            return true;
                        }
                }

                GC.KeepAlive(this);

                return false;
            }
            else if(entity.GetType() == typeof(SleeveCube) ||
                entity.GetType() == typeof(SleeveCylinder))
            {
                switch (commandType)
                {
                    case CommandTypes.FabricateNumber:
                    case CommandTypes.FabricateNumberDuct:
                    case CommandTypes.FabricateNumberSpiralDuct:
                    case CommandTypes.CellNumber:
                        {
                            return false;
                        }
                }

                return true;
            }
            else
            {
                switch (commandType)
                {
                    case CommandTypes.FabricateNumber:
                    case CommandTypes.FabricateNumberDuct:
                    case CommandTypes.FabricateNumberSpiralDuct:
                    case CommandTypes.CellNumber:
                        return false;
                }

                // Base lines, arcs, fire compartment parts and beam penetration areas are excluded
                // before the category check.
                if (entity.GetType() == typeof(ArchiBaseLine) ||
                    entity.GetType() == typeof(ArchiBaseLineArc) ||
                    entity.GetType() == typeof(FireCompartmentParts) ||
                    entity.GetType() == typeof(BeamPenetrationArea))
                {
                    GC.KeepAlive(this);

                    return false;
                }

                // Category 3 is accepted only when it implements IBeamNumber with EnableBeamNumber
                // set. The list below differs from the facility list by also accepting 11 and 19.
                switch ((int) entity.EntityCategoryType)
                {
                    case 3:
                        {
                            var beamNumber = entity as IBeamNumber;
                            bool enableBeamNumber =
                                beamNumber != null && beamNumber.EnableBeamNumber;

                            GC.KeepAlive(this);

                            return enableBeamNumber;
                        }
                    case 8:
                    case 9:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                    case 18:
                    case 19:
                        return true;
                }

                GC.KeepAlive(this);

                return false;
            }
        }

        /// <summary>
        /// Reacts only when the active selection is selectEntity. An empty selection clears the
        /// lead-line entity. In Center mode it then ends the command if ObjectStart is set, or
        /// otherwise cancels pending updates. Other modes reset the base point.
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            if (base.SelectItem == selectEntity)
            {
                if (selectEntity.TotalCount == 0)
                {
                    leadlineEntityID = null;

                    if (GetRadioType() == RadioTypeFlags.Center)
                    {
                        if (ObjectStart == true)
                        {
                            base.CommandEnd();
                        }
                        else
                        {
                            base.CancelUpdateEntities();
                        }
                    }
                    else
                    {
                        this.selectTextPoint.SetBasePoint();
                    }

                    GC.KeepAlive(this);

                    return;
                }

                // In Center mode, number-type formats commit at once when the fabricate approach
                // panel is not in multiple-select mode. Otherwise a center rubber previews the
                // placement.
                if (GetRadioType() == RadioTypeFlags.Center)
                {
                    if (RouteInfomationTextCreateStylePanelDropDown.
                        IsNumberTypeRouteText(formatType))
                    {
                        var fabricateApproach =
                            this.panelFabricateApproach;

                        if (fabricateApproach != null)
                        {
                            if (fabricateApproach.MultipleSelectMode == false)
                            {
                                this.CreateRouteInfomation();

                                return;
                            }
                        }
                    }

                    DisplayCenterRubber();
                }

                if (commandType == CommandTypes.CircuitNumber)
                {
                    if (selectEntity.TotalCount > 0)
                    {
                        // The selected circuit types are pushed to the circuit-number panel each
                        // time; more than one type only produces an information message and does
                        // not block the selection.
                        var circuitTypes = GetSelectedCircuitTypeList();

                        panelCircuitNumber.SelectedCircuitTypeList = circuitTypes;

                        if (circuitTypes.Count > 1)
                        {
                            Message.Information("複数の回路の種類が選択されました。", true);
                        }
                    }
                }

                // One-to-one information commits on every selection change; number-type formats
                // then show the base point tracker again so the user can move it.
                if (IsOneOnOneInfomation())
                {
                    CreateRouteInfomation();

                    if (RouteInfomationTextCreateStylePanelDropDown.
                            IsNumberTypeRouteText(formatType))
                    {
                        ShowChangeBasePointTracker();
                    }
                }
            }
        }

        /// <summary>
        /// Design panel changes have no effect on this command.
        /// </summary>
        public override void OnDesignChanged(DesignPanel.DesignItemType type)
        {
        }

        /// <summary>
        /// Option changes are forwarded to the format and content panels. prevFormatNo is read
        /// after the content panel has updated, so later comparisons start from the new format
        /// number.
        /// </summary>
        public override void OnOptionSettingsChanged()
        {
            if (panelFormat != null)
            {
                panelFormat.OnOptionSettingsChanged();
            }

            var panelContent = this.panelContent;

            if (panelContent != null)
            {
                panelContent.OnOptionSettingsChanged();
                prevFormatNo = panelContent.FormatNo;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Decides what a spuit may pick. For ChangeLeadlineEntity only an entity already in
        /// linkEntities qualifies. Every other key accepts any Text or RouteInfomationText.
        /// </summary>
        public override bool OnSpuitingEntity(string key, DbEntity entity)
        {
            if (key == "ChangeLeadlineEntity")
            {
                GC.KeepAlive(this);

                return linkEntities != null &&
                    linkEntities.Contains(entity);
            }

            if (entity is Text)
            {
                GC.KeepAlive(this);

                return true;
            }

            return (entity as RouteInfomationText) != null;
        }

        /// <summary>
        /// Applies a spuit result. TextSetting copies font, arrow, decoration and style settings
        /// from a Text, or else from a RouteInfomationText. ChangeLeadlineEntity makes the picked
        /// entity the lead-line anchor. Both spuit toggles are cleared afterwards whatever the key.
        /// </summary>
        public override void OnSpuitedEntity(string key, DbEntity entity)
        {
            if (key == "TextSetting")
            {
                Text text = entity as Text;

                RouteInfomationText route = entity as RouteInfomationText;

                if (text != null)
                {
                    // Format and Style are each read into a local, changed and assigned back as a
                    // whole.
                    var format = panelFormat.Format;
                    format.FamilyName = text.FontName;
                    format.TextSize = text.Size;
                    format.Magnification = text.FontRatio;
                    format.Bold = text.Bold;
                    format.Italic = text.Italic;
                    format.Space = text.CharVacancy;
                    format.LineSpace = text.LineVacancy;
                    format.LeftRightMargin = text.HorizontalMargin;
                    format.TopBottomMargin = text.VerticalMargin;
                    panelFormat.Format = format;
                    SetArrowRadioType(text.HaveLine);
                    if (panelStyle != null)
                    {
                        panelStyle.ArrowType = text.ArrowType;

                        double num = text.ArrowL;
                        // Arrow sizes are rounded with Calc.Round before they reach the style
                        // panel.
                        panelStyle.ArrowLength = Calc.Round(num);
                        double arrowWidth = text.ArrowW;
                        panelStyle.ArrowWidth = Calc.Round(arrowWidth);

                        num = text.ArrowD;
                        panelStyle.ArrowDiameter = Calc.Round(num);
                        // Polyline mode is set only when the text has a lead line with a
                        // HaveLineCount above 1; a count of 2 turns it on, 1 turns it off.
                        if (text.HaveLine && text.HaveLineCount > 1)
                        {
                            panelStyle.Polyline = true;
                        }
                        else
                        {
                            panelStyle.Polyline = false;
                        }
                    }

                    var style = panelFormat.Style;
                    style.Background = text.Background;
                    style.Billboard = (text.TextType == ValleLia.Primitives.Text.DrawingType.Billboard);
                    if (panelStyle != null)
                    {
                        // The decoration goes to the lead-line slot or the free-text slot
                        // depending on HaveLine, while the decoration size is shared by both.
                        if (text.HaveLine)
                        {
                            panelStyle.DecorationOfLeadLine = text.Decoration;
                        }
                        else
                        {
                            panelStyle.DecorationOfFree = text.Decoration;
                        }

                        panelStyle.DecorationSize = text.DecorationSize;
                    }
                    style.Vertical = text.Lateral;
                    style.Placement = text.Placement;
                    style.BaseAlignment = text.BaseAlignment;
                    panelFormat.Style = style;
                    panelFormat.StandardScale = text.StandardScale;
                }
                else
                {
                    // The route-text path mirrors the Text path with a few differences. The arrow
                    // radio type is set only when a style panel exists. Polyline mode comes from
                    // route.Polyline, FixPos follows TextPositionLocked, and BaseAlignment is not
                    // copied.
                    if (route != null)
                    {
                        var format = panelFormat.Format;
                        format.FamilyName = route.FontName;
                        format.TextSize = route.Size;
                        format.Magnification = route.FontRatio;
                        format.Bold = route.Bold;
                        format.Italic = route.Italic;
                        format.Space = route.CharVacancy;
                        format.LineSpace = route.LineVacancy;
                        format.LeftRightMargin = route.HorizontalMargin;
                        format.TopBottomMargin = route.VerticalMargin;
                        panelFormat.Format = format;

                        if (panelStyle != null)
                        {
                            SetArrowRadioType(route.HaveLine);
                            panelStyle.ArrowType = route.ArrowType;

                            double num = route.ArrowL;
                            panelStyle.ArrowLength = Calc.Round(num);
                            double arrowWidth = route.ArrowW;
                            panelStyle.ArrowWidth = Calc.Round(arrowWidth);

                            num = route.ArrowD;
                            panelStyle.ArrowDiameter = Calc.Round(num);

                            if (route.HaveLine && route.Polyline)
                            {
                                panelStyle.Polyline = true;
                            }
                            else
                            {
                                panelStyle.Polyline = false;
                            }
                            panelStyle.FixPos = route.TextPositionLocked;
                        }

                        var style = panelFormat.Style;
                        style.Background = route.Background;
                        style.Billboard = (route.TextType == ValleLia.Primitives.Text.DrawingType.Billboard);

                        if (panelStyle != null)
                        {
                            if (route.HaveLine)
                            {
                                panelStyle.DecorationOfLeadLine = route.Decoration;
                            }
                            else
                            {
                                panelStyle.DecorationOfFree = route.Decoration;
                            }

                            panelStyle.DecorationSize = route.DecorationSize;
                        }

                        style.Vertical = route.Lateral;
                        style.Placement = route.Placement;
                        panelFormat.Style = style;
                        panelFormat.StandardScale = route.StandardScale;
                    }
                }
            }
            else if (key == "ChangeLeadlineEntity")
            {
                // The picked entity's key is recorded and, when fabricateOnlyOne exists, given
                // priority there.
                leadlineEntityID = new EntityKey(entity.ExternalID, entity.ID);
                if(fabricateOnlyOne != null)
                {
                    fabricateOnlyOne.PrioritizeEntity(leadlineEntityID.Value);
                }

                //更新基点のトラッカーを表示開始
                if (linkEntities != null)
                {
                    // Moving the entity to the front makes it the first linked entity, which
                    // OnSelectChangedPoint passes to the lead-line handlers.
                    MovedEntityIDToTop(leadlineEntityID.Value, linkEntities);
                    ShowChangeBasePointTracker();

                    DbEntity linkEntity = null;
                    using (var enm = linkEntities.GetEnumerator())
                    {
                        if (enm.MoveNext())
                        {
                            linkEntity = enm.Current;
                        }
                    }

                    // In Leadline2 mode, a first linked entity that is route information with no
                    // GetIRoute result moves the text base point. The new point is its route
                    // information base point shifted by its external base point vector.
                    if (linkEntity is IRouteInfomation &&
                        GetIRoute(linkEntity) == null &&
                        GetRadioType() == RadioTypeFlags.Leadline2)
                    {
                        var vctr = linkEntity.ExternalBasePoint;
                        IRouteInfomation route = (IRouteInfomation)linkEntity;
                        var basePoint = route.GetRouteInfomationBasePoint(this.IsUseConnectCenter()) + vctr;
                        selectTextPoint.SetBasePoint(basePoint);
                    }
                }
            }
            // Both spuit toggles are cleared after any spuit, so neither button stays checked.
            panelFormat.SelectSpuitChecked = false;
            panelFormat.TextSettingSpuitChecked = false;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Cancelling a spuit also clears both toggles. For ChangeLeadlineEntity the base point
        /// tracker is shown again so placement can continue.
        /// </summary>
        public override void OnCancelSpuitEntity(string key)
        {
            panelFormat.SelectSpuitChecked = false;
            panelFormat.TextSettingSpuitChecked = false;

            if (key == "ChangeLeadlineEntity")
            {
                this.ShowChangeBasePointTracker();
            }
        }

        /// <summary>
        /// Enables a command status when any selected entity passes CanSelectEntity for the stored
        /// command name. SetStatus has the shape of a parallel loop body. Break stops later
        /// iterations from starting after a match, and the status is only ever set to true here.
        /// </summary>
        public class CommandStatus
        {
            private string cmd;
            private Tools.CommandStatus status;

            public CommandStatus(
                string cmd,
                Tools.CommandStatus status)
            {
                this.cmd = cmd;
                this.status = status; 
            }

            public void SetStatus(
                SelectedEntity selectedEntity,
                System.Threading.Tasks.ParallelLoopState parallelLoopState)
            {
                if (CanSelectEntity(selectedEntity.Entity, cmd))
                {
                    this.status.Enabled = true;
                    parallelLoopState.Break();
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Carries the lead-line points, text point and optional tail point that
        /// CreateTextsWithAngle uses when placing angled texts.
        /// </summary>
        public class LeadlineWithAngleArg
        {
            public ValleLia.Math.PointArray Points;
            public SelectedPoint TextPoint;
            public bool UseTailPoint;
            public ValleLia.Math.Point LeadlineTailPoint;

            /// <summary>
            /// Points and TextPoint are cloned and the tail point is assigned directly; the source
            /// must hold non-null Points and TextPoint, or the Clone calls throw.
            /// </summary>
            public void Copy(LeadlineWithAngleArg source)
            {
                this.Points =
                    source.Points.Clone();

                this.TextPoint =
                    source.TextPoint.Clone();

                this.UseTailPoint =
                    source.UseTailPoint;

                this.LeadlineTailPoint =
                    source.LeadlineTailPoint;
            }

            /// <summary>
            /// Builds a new instance through Copy, so the same null rule applies to the source.
            /// </summary>
            public LeadlineWithAngleArg Clone()
            {
                var value = new LeadlineWithAngleArg();
                value.Copy(this);

                return value;
            }
        }

        /// <summary>
        /// Holds lead-line vectors, the lead-line point and the lead-line ratio for a base route
        /// text.
        /// </summary>
        public class BaseRTextInfo
        {
            public Math.Point ToLeadlineVector;
            public Math.Point LeadlinePoint;
            //引出し線の比率
            public double LeadlineRatio;
            public Math.Point LeadlineVector;
        }

        public partial class NumberTypeBaseRouteTextInfo
        {
            public double RouteInp;
            Math.Point offset;
        }
    }
}
