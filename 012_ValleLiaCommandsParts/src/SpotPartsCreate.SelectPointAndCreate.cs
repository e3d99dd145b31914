/*
 * Runs the point-picking stage of a command that places spot parts. It decides how a pending pick
 * is answered, sends each finished pick to the handler for the current selection step, and builds
 * entities by placement type: duct connection, polygon range, rectangle range, or one- or
 * two-point placement. The handlers share the pick lists cmdSelectPoint, cmdSelectBasePoint,
 * cmdSelectRangePoint and cmdSelectPartsCodePoint, the rubber-band preview items, and fEntity,
 * which the creation helpers fill. Entity changes are staged: the handlers call
 * CancelUpdateEntities before building and call FlushUpdateEntities only after a creation
 * succeeds. With parts-code linking on, a finished placement leads to a second pick that creates
 * the linked machine-number item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Message = ValleLia.Application.Message;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Parts
{
    public partial class SpotPartsCreate : Command
    {
        /// <summary>
        /// Answers true for range picks, for parts-code picks, for any failed panel value check,
        /// for a polygon range not yet set, for a rectangle or guide placement with fewer than two
        /// points, and when the layer/floor check returns 0. In every other case it answers false.
        /// </summary>
        public override bool OnSelectingPoint(SelectedPoint tempItem)
        {
            if (this.SelectItem == this.cmdSelectRangePoint)
                return true;
            bool pickingPartsCode = this.SelectItem == this.cmdSelectPartsCodePoint ? true : false;
            if (pickingPartsCode)
                return true;
            // Before fEntity has been built, only the panel values and the progress of the current
            // placement type decide the answer. The layer and floor check below applies only once
            // an entity exists.
            if (this.fEntity == null)
            {
                if (!this.CheckAlignmentPanelSprayWaterCircleRadiusValue())
                    return true;
                if (!this.IsValidForSpeakerRangeCircleRadius())
                    return true;
                if (!this.CheckSimulationDiffuserPanelValue())
                    return true;
                switch (this.spotType)
                {
                    // Library and AttachedChart placements answer false only after setRangePolygon
                    // is set. While the polygon is still being picked, the answer is true.
                    case SpotPartsAlignmentPanel.SpotTypes.Library:
                    case SpotPartsAlignmentPanel.SpotTypes.AttachedChart:
                        if (!this.CheckAlignmentPanelSprinklerPitchValue())
                            return true;
                        if (this.setRangePolygon)
                            break;
                        return true;
                    // These types need two corner points before they answer false. For example,
                    // after the first click Count is 1, so the answer is true; after the second
                    // click Count is 2 and the switch falls through to false.
                    case SpotPartsAlignmentPanel.SpotTypes.RectangleRange:
                    case SpotPartsAlignmentPanel.SpotTypes.EmergencyLightGuide:
                        if (!this.CheckAlignmentPanelSprinklerPitchValue())
                            return true;
                        if (this.cmdSelectPoint.Count < 2)
                        {
                            return true;
                        }
                        break;
                }
                return false;
            }
            // When IsSelectingPoint rejects the pick, the answer is false, and neither the layer
            // check nor the update reset below runs.
            if (!this.IsSelectingPoint(tempItem))
                return false;
            // baseFloor is null when the entity has no base floor and the entity's floor
            // otherwise. The empty string replaces both when the entity checks its floor range and
            // draws it in the picked viewport.
            string baseFloor = (string)null;
            if (!string.IsNullOrEmpty(this.fEntity.BaseFloor))
                baseFloor = this.fEntity.BaseFloor;
            if (this.fEntity.CheckFloorRange && this.fEntity.IsDrawFloorRange(tempItem.Viewport))
                baseFloor = "";
            // A result of 0 ends here with true. Otherwise the staged entity updates are dropped
            // and SelectByEnter is cleared before false is returned.
            if (this.CheckLayerIDAndFloor(this.fEntity.LayerID, baseFloor) == 0)
                return true;
            this.CancelUpdateEntities();
            this.cmdSelectPoint.SelectByEnter = false;
            return false;
        }

        /// <summary>
        /// Dispatches by the active selection item. The range pick goes to the range handler, and
        /// both the spot pick and the base-point pick go to the spot handler. The parts-code pick
        /// goes to the machine-number handler; any other item is ignored.
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            if (this.SelectItem == this.cmdSelectRangePoint)
            {
                this.OnSelectChangedRangePoint();
            }
            else
            {
                if (this.SelectItem != this.cmdSelectPoint)
                {
                    bool pickingBasePoint = this.SelectItem == this.cmdSelectBasePoint ? true : false;
                    if (!pickingBasePoint)
                    {
                        if (this.SelectItem != this.cmdSelectPartsCodePoint)
                            return;
                        this.OnSelectChangedMachineNumberLinkedPoint();
                        return;
                    }
                }
                this.OnSelectChangedSpotPoint();
            }
        }

        /// <summary>
        /// Acts only once two or more range points exist. Those points are then cleared and the
        /// selection step updated. The rubber rectangle's size is divided by 1000 into
        /// calcDialogBak, so a width of 6000 gives RoomSizeX 6.0. Without a rectangle both sizes
        /// are 0, and then the calculation dialog opens.
        /// </summary>
        private void OnSelectChangedRangePoint()
        {
            this.rubberItem.Clear();
            if (this.cmdSelectRangePoint.Count <= 1)
                return;
            this.cmdSelectRangePoint.Clear();
            this.UpdateSelectItem();
            if (this.rubberRectangle != null)
            {
                this.calcDialogBak.RoomSizeX = this.rubberRectangle.Shape.Width / 1000.0;
                this.calcDialogBak.RoomSizeY = this.rubberRectangle.Shape.Height / 1000.0;
            }
            else
            {
                this.calcDialogBak.RoomSizeX = 0.0;
                this.calcDialogBak.RoomSizeY = 0.0;
            }
            this.ShowCalcDialog();
        }

        /// <summary>
        /// Handles each spot or base-point pick. The creation helper chosen below returns true only
        /// when the placement is finished. Intermediate picks return false, so the pick state is
        /// kept for the next click.
        /// </summary>
        private void OnSelectChangedSpotPoint()
        {
            // Staged updates from the preview are discarded before building. The layer check stays
            // off until the end of this method, where it is turned back on whether or not creation
            // succeeded.
            this.CancelUpdateEntities();
            this.cmdSelectPoint.SelectByEnter = false;
            this.DisabledCheckLayer = true;
            // Each linked placement starts with an empty machineNumberLinkedList. The list is set
            // back to null by the machine-number handler.
            if (this.IsPartsCodeLinked(this.createArg))
                this.machineNumberLinkedList = new List<uint>();
            bool created;
            // Duct-connect mode uses its own builder regardless of spotType.
            if (this.createArg.IsConnectMode)
            {
                created = this.CreateSpotPartsIsDuctConnectMode();
            }
            else
            {
                // createArg.Parameter is cloned before the helper runs, and the clone is assigned
                // back afterwards. So after this block createArg.Parameter holds the clone, not
                // whatever object the helper left there.
                SettingsProvider parameter = this.createArg.Parameter.Clone();
                switch (this.spotType)
                {
                    case SpotPartsAlignmentPanel.SpotTypes.RectangleRange:
                        created = this.CreateSpotPartsInRangeRectangle();
                        break;
                    case SpotPartsAlignmentPanel.SpotTypes.Library:
                    case SpotPartsAlignmentPanel.SpotTypes.AttachedChart:
                        created = this.CreateSpotPartsInRangePoligon();
                        break;
                    default:
                        created = this.CreateSpotPartsOther();
                        break;
                }
                this.createArg.Parameter = parameter;
            }
            // Everything below runs only for a finished placement. An unfinished one skips to
            // re-enabling the layer check and updating the selection step.
            if (created)
            {
                // The rotation matrix is rebuilt from the new entity's orientation before any
                // further processing.
                this.ResetRotateMatrix();
                // In design-symbol mode with a single picked point, that point is passed to
                // SetOffsetToSameXYElectricDesignSymbols.
                if (this.IsDesignSymbolMode() && this.fEntity != null && this.cmdSelectPoint.Count == 1)
                    this.SetOffsetToSameXYElectricDesignSymbols(this.cmdSelectPoint[0]);
                if (this.fEntity != null)
                {
                    // The new entity is wrapped in its own DbEntities collection so
                    // Calc_UpdateVolumeData works on just this entity.
                    DbEntities queue = new DbEntities();
                    queue.Add((DbEntity)this.fEntity);
                    this.Calc_UpdateVolumeData((short)2, queue);
                    // For the emergency-light types, an entity flagged by
                    // IsEmergencyLightingUseRiskyData triggers an error message. The placement
                    // itself is still kept and committed.
                    switch (this.spotType)
                    {
                        case SpotPartsAlignmentPanel.SpotTypes.EmergencyLightBattry:
                        case SpotPartsAlignmentPanel.SpotTypes.EmergencyLightFeedBattry:
                        case SpotPartsAlignmentPanel.SpotTypes.EmergencyLightGuide:
                            if (this.fEntity.IsEmergencyLightingUseRiskyData)
                            {
                                Message.Error("配置した高さに対する配置方法（照度範囲）の値が不足、または、見つかりませんでした。\n非常用照明の設定を確認してください。");
                                break;
                            }
                            break;
                    }
                }
                // Staged entities are committed here. Only after this do the recalculations and
                // messages below run.
                this.FlushUpdateEntities();
                this.cmdSelectPoint.SelectByEnter = false;
                // Spot-connect placements recalculate lifting height and static pressure. Other
                // placements refresh the simulation rubber instead.
                if (this.createArg.IsSpotConnect)
                {
                    this.Calc_UpdateLiftingHeight();
                    this.Calc_UpdateStaticPressure();
                }
                else
                    this.SimulationPanel.SimulationUpdateRubber();
                // An error text left in addSpotError by the creation step is shown after the
                // entities are committed.
                if (!string.IsNullOrEmpty(this.addSpotError))
                    Message.Error(this.addSpotError);
                // Input histories are recorded only after a successful placement, and only for
                // panels that exist.
                this.heightPanel?.AddHeightHistory();
                this.elBoardSubPanel?.SetBoardName();
                this.speakerRangePanel?.AddRadiusHistory();
                if (this.alignmentPanel != null && !string.IsNullOrEmpty(this.alignmentPanel.SymbolSubscriptText))
                    DropDownFormPinList.AddParameter("Cmd.DesignSymbolSubscript.Text.History", this.alignmentPanel.SymbolSubscriptText);
                if (this.IsDesignSymbolMode())
                    this.SaveLayer();
                // Route and chained-item slots are emptied so the next duct-connect placement
                // starts with no connections.
                for (int index = 0; index < selectedRoutes.Length; ++index)
                    this.selectedRoutes[index] = (FacilityEntity)null;
                for (int index = 0; index < selectedChainedItems.Length; ++index)
                    this.selectedChainedItems[index] = (ChainedItem)null;
                // After a linked placement, setPartsCode switches to the parts-code step. The
                // cursor moves using the point stored in CreateSpotPartsOther.
                if (this.IsPartsCodeLinked(this.createArg))
                {
                    this.setPartsCode = true;
                    this.MoveCursorPositionToMachineNumberLinked(this.machineNumberSelectedPoint, this.machineNumberEntity);
                    if (this.fEntity != null && this.cmdSelectPoint != null && this.cmdSelectPoint.Count > 0)
                    {
                        // The parts-code pick is based on the new entity's median point, computed
                        // in the viewport of the last pick.
                        Viewport viewport = this.cmdSelectPoint[this.cmdSelectPoint.Count - 1].Viewport;
                        Point normal = viewport.Normal;
                        Point vector = viewport.Vector;
                        Point medianPoint = this.fEntity.GetMedianPoint(viewport, normal, vector);
                        this.cmdSelectPartsCodePoint.SetBasePoint(medianPoint);
                    }
                }
                // The pick lists, line picks, multiPoints and the polygon flag are all reset, so
                // the next placement begins with no points.
                this.rubberItem.Clear();
                this.cmdSelectPoint.Clear();
                this.cmdSelectLine.Clear();
                this.multiPoints.Clear();
                this.setRangePolygon = false;
                this.Invalidate();
            }
            this.DisabledCheckLayer = false;
            this.UpdateSelectItem();
        }

        /// <summary>
        /// Builds the linked machine-number item from the first parts-code pick, if there is one,
        /// and commits it. Linking state is reset in every case: setPartsCode is cleared, the
        /// entity and list become null, and the picks are cleared. This returns the command to spot
        /// placement.
        /// </summary>
        private void OnSelectChangedMachineNumberLinkedPoint()
        {
            this.CancelUpdateEntities();
            this.DisabledCheckLayer = true;
            this.rubberItem.Clear();
            if (this.cmdSelectPartsCodePoint.Count > 0)
            {
                this.CreateMachineNumberLinked(this.cmdSelectPartsCodePoint[0]);
                this.FlushUpdateEntities();
            }
            this.setPartsCode = false;
            this.machineNumberEntity = (MachineNumberLinked)null;
            this.machineNumberLinkedList = (List<uint>)null;
            this.cmdSelectPartsCodePoint.Clear();
            this.DisabledCheckLayer = false;
            this.UpdateSelectItem();
            this.Invalidate();
        }

        /// <summary>
        /// Each click connects one item. index is the slot for the latest pick. When the first pick
        /// found no chained item, the second pick only gives a direction, so index drops by one.
        /// For example, Count 3 with slot 0 empty gives index 1, and placement completes when
        /// ConnectItemCount is 2.
        /// </summary>
        private bool CreateSpotPartsIsDuctConnectMode()
        {
            bool complete = false;
            if (this.cmdSelectPoint.Count > 0)
            {
                int index = this.cmdSelectPoint.Count - 1;
                if (this.cmdSelectPoint.Count > 1 && this.selectedChainedItems[0] == null)
                    --index;
                complete = this.createArg.ConnectItemCount == index + 1;
                FacilityEntity route = (FacilityEntity)null;
                // The chained item is looked up for the latest pick. The exception is the
                // direction-only second pick, which leaves its slot as it was.
                if (this.cmdSelectPoint.Count != 2 || this.selectedChainedItems[0] != null)
                {
                    this.selectedChainedItems[index] = this.GetChainedItem(this.cmdSelectPoint[this.cmdSelectPoint.Count - 1], ref route);
                    this.selectedRoutes[index] = route;
                }
                SettingsProvider parameter = this.createArg.Parameter;
                Point normal = this.cmdSelectPoint[this.cmdSelectPoint.Count - 1].Normal;
                // A failed connection empties the slot again, so that item does not take part in
                // the matrix or route below.
                if (!this.ConnectSelectedEntity(this.selectedChainedItems[index], index, (SelectedPoint)null, normal, parameter))
                {
                    this.selectedChainedItems[index] = (ChainedItem)null;
                    this.selectedRoutes[index] = (FacilityEntity)null;
                }
                this.createArg.PartsItem = this.dialog.GetPartsItem();
                // Orientation comes from two picks. Without a chained item at the first pick, the
                // direction is pick 1 minus pick 0. With one, the direction is the chained item's
                // Vector added to pick 0.
                if (this.cmdSelectPoint.Count > 1)
                {
                    ChainedItem chainedItem = this.selectedChainedItems[0];
                    if (chainedItem == null)
                    {
                        this.SetMatrixByPoint(this.cmdSelectPoint[0].Point, this.cmdSelectPoint[1].Point, this.cmdSelectPoint[this.cmdSelectPoint.Count - 1]);
                        Point point = this.cmdSelectPoint[1].Point - this.cmdSelectPoint[0].Point;
                        this.SelectedConnectPoints(point, (SelectedPoint)null);
                    }
                    else
                    {
                        this.SetMatrixByPoint(this.cmdSelectPoint[0].Point, this.cmdSelectPoint[0].Point + chainedItem.Vector, this.cmdSelectPoint[this.cmdSelectPoint.Count - 1]);
                        this.SelectedConnectPoints(this.selectedChainedItems[0].Vector, (SelectedPoint)null);
                    }
                }
                // The entity is rebuilt at the first pick on every click, so the preview follows
                // each added connection before ConnectRoute runs.
                this.CreateEntityBase(this.cmdSelectPoint[0], this.cmdSelectPoint[0]);
                this.ConnectRoute((SelectedPoint)null);
                this.cmdSelectPoint.SetBasePoint();
            }
            return complete;
        }

        /// <summary>
        /// Has three states. While setRangePolygon is false, each pick extends the polygon and the
        /// rubber preview. Once it is set and the base-point step is active, the values are
        /// validated and parts are placed inside the polygon. Otherwise a preview entity is built
        /// from the first to the last pick.
        /// </summary>
        private bool CreateSpotPartsInRangePoligon()
        {
            bool created = false;
            if (!this.setRangePolygon)
            {
                if (this.cmdSelectPoint.Count > 0)
                {
                    int index = this.cmdSelectPoint.Count - 1;
                    this.cmdSelectPoint.SetBasePoint(this.cmdSelectPoint[index].Point);
                }
                else
                    this.cmdSelectPoint.SetBasePoint();
                // A rubber polygon is drawn only from two picks on; with fewer, the preview is
                // cleared.
                if (this.cmdSelectPoint.Count > 1)
                    this.AddRubberPolygonForSelectPoint(this.cmdSelectPoint[this.cmdSelectPoint.Count - 1], this.cmdSelectPoint.Count);
                else
                    this.rubberItem.Clear();
            }
            else if (this.SelectItem == this.cmdSelectBasePoint)
            {
                // Each failed check shows its own message, and a failure of any check stops
                // placement. When only spray radius or pitch fails, the base-point picks are
                // cleared so the base point can be picked again.
                bool invalidValue = false;
                if (!this.CheckAlignmentPanelSprayWaterCircleRadiusValue())
                {
                    invalidValue = true;
                    Message.Error("放水半径に0未満の数値は指定できません。");
                }
                if (!this.CheckAlignmentPanelSprinklerPitchValue())
                {
                    invalidValue = true;
                    Message.Error("ピッチに100未満の数値は指定できません。");
                }
                if (!this.CheckSimulationDiffuserPanelValue())
                    Message.Error("0未満の数値は指定できません。");
                else if (!invalidValue)
                {
                    bool placed = false;
                    // AttachedChart takes its polygon from the selected entity and places parts
                    // only when a base point exists. Other types build the polygon from the picked
                    // points and always place.
                    if (this.spotType == SpotPartsAlignmentPanel.SpotTypes.AttachedChart)
                    {
                        this.AddRubberPolygonForSelectEntity();
                        if (this.cmdSelectBasePoint.Count > 0)
                        {
                            this.cmdSelectedPoint = new SelectedPoint();
                            this.cmdSelectedPoint.Copy(this.cmdSelectBasePoint[0]);
                            this.CreateEntityBaseSelectBasePoint(this.cmdSelectBasePoint[0], this.rubberPolygon.Points);
                            placed = true;
                        }
                    }
                    else
                    {
                        this.AddRubberPolygonForSelectPoint(this.cmdSelectPoint[this.cmdSelectPoint.Count - 1], this.cmdSelectPoint.Count);
                        this.CreateEntityBaseSelectBasePoint(this.cmdSelectBasePoint[0], this.rubberPolygon.Points);
                        placed = true;
                    }
                    SpotPartsCreateSprinklerDesignPanel sprinklerDesignPanel = this.sprinklerDesignPanel;
                    // When the sprinkler panel asks for an area, a closed background-mode polyline
                    // with the same polygon points is added on the layer named by the panel.
                    if (sprinklerDesignPanel != null && sprinklerDesignPanel.AreaCreate & placed)
                    {
                        Polyline entity = (Polyline)this.CreateEntity(typeof(Polyline));
                        Viewport viewport = this.cmdSelectBasePoint[0].Viewport;
                        entity.SetCommonMode(this.cmdSelectBasePoint[0].Layout, viewport, ModelMode.BackgroundMode);
                        entity.LayerID = this.GetLayerID(this.sprinklerDesignPanel.AreaLayerName, (short)11, (short)15, (short)1);
                        entity.Paint = PaintFlags.Line;
                        entity.Closed = true;
                        entity.Points.Add(this.rubberPolygon.Points);
                    }
                    // Success depends only on whether a base point existed. The base-point picks
                    // are cleared afterwards, so the next placement needs a new base point.
                    created = this.cmdSelectBasePoint.Count > 0;
                    this.cmdSelectBasePoint.Clear();
                    this.cmdSelectPoint.SetBasePoint();
                }
                else
                    this.cmdSelectBasePoint.Clear();
            }
            else
            {
                // setRangePolygon is cleared after building the preview from the first and last
                // picks.
                this.cmdSelectPoint.SetBasePoint(this.cmdSelectPoint[this.cmdSelectPoint.Count - 1].Point);
                this.CreateEntityBase(this.cmdSelectPoint[0], this.cmdSelectPoint[this.cmdSelectPoint.Count - 1]);
                this.setRangePolygon = false;
            }
            return created;
        }

        /// <summary>
        /// Counts picks as steps. No points resets the preview. One point builds a preview entity,
        /// and two points draw the rubber rectangle. The third point is the base point: values are
        /// validated and the parts are placed inside the rectangle.
        /// </summary>
        private bool CreateSpotPartsInRangeRectangle()
        {
            bool created = false;
            switch (this.cmdSelectPoint.Count)
            {
                case 0:
                    this.rubberItem.Clear();
                    this.cmdSelectPoint.SetBasePoint();
                    break;
                case 1:
                    this.CreateEntityBase(this.cmdSelectPoint[0], this.cmdSelectPoint[0]);
                    this.cmdSelectPoint.SetBasePoint(this.cmdSelectPoint[0].Point);
                    break;
                case 2:
                    this.rubberItem.Clear();
                    this.AddRubberRectangle(this.cmdSelectPoint[0], this.cmdSelectPoint[1]);
                    this.cmdSelectPoint.SetBasePoint();
                    break;
                case 3:
                    // Spray radius and pitch failures each show a message. They then drop the
                    // staged entities and call Back on the picks, so the third point can be picked
                    // again. A diffuser failure breaks out after its message without that reset.
                    bool invalidValue = false;
                    if (!this.CheckAlignmentPanelSprayWaterCircleRadiusValue())
                    {
                        invalidValue = true;
                        Message.Error("放水半径に0未満の数値は指定できません。");
                    }
                    if (!this.CheckAlignmentPanelSprinklerPitchValue())
                    {
                        invalidValue = true;
                        Message.Error("ピッチに100未満の数値は指定できません。");
                    }
                    if (!this.CheckSimulationDiffuserPanelValue())
                    {
                        Message.Error("0未満の数値は指定できません。");
                        break;
                    }
                    if (!invalidValue)
                    {
                        this.rubberItem.Clear();
                        PointArray pointArray = new PointArray();
                        // The rectangle's edges become the range polygon, and the same points are
                        // used for the optional area polyline.
                        pointArray.Add(this.rubberRectangle.Shape.Edges);
                        this.CreateEntityBaseSelectBasePoint(this.cmdSelectPoint[2], pointArray);
                        SpotPartsCreateSprinklerDesignPanel sprinklerDesignPanel = this.sprinklerDesignPanel;
                        if (sprinklerDesignPanel != null && sprinklerDesignPanel.AreaCreate)
                        {
                            Polyline entity = (Polyline)this.CreateEntity(typeof(Polyline));
                            Viewport viewport = this.cmdSelectPoint[2].Viewport;
                            entity.SetCommonMode(this.cmdSelectPoint[2].Layout, viewport, ModelMode.BackgroundMode);
                            entity.LayerID = this.GetLayerID(this.sprinklerDesignPanel.AreaLayerName, (short)11, (short)15, (short)1);
                            entity.Paint = PaintFlags.Line;
                            entity.Closed = true;
                            entity.Points.Add(pointArray);
                        }
                        created = true;
                        break;
                    }
                    this.CancelUpdateEntities();
                    this.cmdSelectPoint.Back();
                    break;
            }
            return created;
        }

        /// <summary>
        /// Handles one- or two-point placement. Both values of the answer come from the pick count.
        /// With no points, the preview is reset unless isChangingCheckPlaceMachineNumberLinked is
        /// set.
        /// </summary>
        private bool CreateSpotPartsOther()
        {
            bool complete = false;
            switch (this.cmdSelectPoint.Count)
            {
                case 0:
                    if (!this.isChangingCheckPlaceMachineNumberLinked)
                    {
                        this.rubberItem.Clear();
                        this.cmdSelectPoint.SetBasePoint();
                        break;
                    }
                    break;
                case 1:
                    this.CreateEntityBase(this.cmdSelectPoint[0], this.cmdSelectPoint[0]);
                    // None and the battery emergency-light types finish with one pick. Every other
                    // type needs a second pick, handled in the next case.
                    switch (this.spotType)
                    {
                        case SpotPartsAlignmentPanel.SpotTypes.None:
                        case SpotPartsAlignmentPanel.SpotTypes.EmergencyLightBattry:
                        case SpotPartsAlignmentPanel.SpotTypes.EmergencyLightFeedBattry:
                            if (this.cmdSelectPoint.Count > 0)
                            {
                                complete = true;
                                break;
                            }
                            break;
                    }
                    // Only one value check applies, chosen in order: spray radius for the
                    // sprinkler alignment panel, else speaker radius, else diffuser values. A
                    // failure clears the picks and preview, drops staged entities and returns
                    // false, so the placement starts over.
                    if (!this.IsSprinklerAlignmentPanel)
                    {
                        if (this.speakerRangePanel != null)
                        {
                            if (!this.IsValidForSpeakerRangeCircleRadius())
                            {
                                Message.Error("スピーカーの円の半径に0未満の数値は指定できません。");
                                this.cmdSelectPoint.Clear();
                                this.cmdSelectPoint.SetBasePoint();
                                this.rubberItem.Clear();
                                this.CancelUpdateEntities();
                                return false;
                            }
                        }
                        else if (this.simulationDiffuserPanel != null && !this.CheckSimulationDiffuserPanelValue())
                        {
                            Message.Error("0未満の数値は指定できません。");
                            this.cmdSelectPoint.Clear();
                            this.cmdSelectPoint.SetBasePoint();
                            this.rubberItem.Clear();
                            this.CancelUpdateEntities();
                            return false;
                        }
                    }
                    else if (!this.CheckAlignmentPanelSprayWaterCircleRadiusValue())
                    {
                        Message.Error("放水半径に0未満の数値は指定できません。");
                        this.cmdSelectPoint.Clear();
                        this.cmdSelectPoint.SetBasePoint();
                        this.rubberItem.Clear();
                        this.CancelUpdateEntities();
                        return false;
                    }
                    // With an alignment panel, the first pick becomes the base point for the
                    // second pick.
                    if (this.alignmentPanel != null)
                        this.cmdSelectPoint.SetBasePoint(this.cmdSelectPoint[0].Point);
                    // The first pick is kept for linked placements. OnSelectChangedSpotPoint uses
                    // it to move the cursor to the parts-code step.
                    if (this.IsPartsCodeLinked(this.createArg))
                    {
                        this.machineNumberSelectedPoint = this.cmdSelectPoint[0];
                        break;
                    }
                    break;
                case 2:
                    // The second pick finishes the placement, with the entity built from pick 0 to
                    // pick 1. The same ordered checks as above can turn the result back to false
                    // and clear everything.
                    complete = true;
                    this.CreateEntityBase(this.cmdSelectPoint[0], this.cmdSelectPoint[1]);
                    if (this.IsSprinklerAlignmentPanel)
                    {
                        if (!this.CheckAlignmentPanelSprayWaterCircleRadiusValue())
                        {
                            Message.Error("放水半径に0未満の数値は指定できません。");
                            complete = false;
                            this.CancelUpdateEntities();
                            this.cmdSelectPoint.Clear();
                            this.rubberItem.Clear();
                            this.Invalidate();
                        }
                    }
                    else if (this.speakerRangePanel != null)
                    {
                        if (!this.IsValidForSpeakerRangeCircleRadius())
                        {
                            Message.Error("スピーカーの円の半径に0未満の数値は指定できません。");
                            complete = false;
                            this.CancelUpdateEntities();
                            this.cmdSelectPoint.Clear();
                            this.rubberItem.Clear();
                            this.Invalidate();
                        }
                    }
                    else if (this.simulationDiffuserPanel != null && !this.CheckSimulationDiffuserPanelValue())
                    {
                        Message.Error("0未満の数値は指定できません。");
                        complete = false;
                        this.CancelUpdateEntities();
                        this.cmdSelectPoint.Clear();
                        this.rubberItem.Clear();
                        this.Invalidate();
                    }
                    this.cmdSelectPoint.SetBasePoint();
                    break;
            }
            return complete;
        }

        /// <summary>
        /// Sets createArg.RotateMatrix only when fEntity meets every condition: it is not a Symbol,
        /// the placement is spot-connect outside design-symbol mode, reverseAirVolume is off, and
        /// it is neither IsScurve nor IsScurve2. The matrix combines the entity's plane with the
        /// inverted default and view matrices. Bump-hopper entities with IsReverseLeftSide use the
        /// negated normal. In other cases the matrix is left unchanged.
        /// </summary>
        private void ResetRotateMatrix()
        {
            FacilityEntity fEntity = this.fEntity;
            if (fEntity != null && !(fEntity is Symbol) && (this.createArg.IsSpotConnect && !this.IsDesignSymbolMode()) && (!this.reverseAirVolume && !fEntity.IsScurve() && !fEntity.IsScurve2()))
            {
                if (fEntity.IsBumpHopper() || fEntity.IsCubeCylinderBumpHopper())
                {
                    SpotPartsCreateArg createArg = this.createArg;
                    if (createArg.IsReverseLeftSide)
                    {
                        Matrix matrix = createArg.ViewMatrix.Inverse();
                        Matrix inverse = createArg.DefaultMatrix.Inverse();
                        Point vector = this.fEntity.Vector;
                        createArg.RotateMatrix = Matrix.FromPlane(-this.fEntity.Normal, vector) * inverse * matrix;
                        return;
                    }
                }
                Matrix matrix1 = this.createArg.ViewMatrix.Inverse();
                Matrix inverse1 = this.createArg.DefaultMatrix.Inverse();
                Point vector1 = this.fEntity.Vector;
                this.createArg.RotateMatrix = Matrix.FromPlane(this.fEntity.Normal, vector1) * inverse1 * matrix1;
            }
        }

        /// <summary>
        /// Takes one picked line at a time and adds it to multiPoints. It records that line's
        /// viewport in tempViewport and rebuilds the rubber polygon from the selected entities.
        /// Clearing the line list lets the next pick arrive again as Count 1.
        /// </summary>
        public override void OnSelectChangedLine()
        {
            if (this.cmdSelectLine.Count != 1)
                return;
            this.multiPoints.Add(this.cmdSelectLine[0]);
            this.tempViewport = this.cmdSelectLine[0].Viewport;
            this.AddRubberPolygonForSelectEntity();
            this.cmdSelectLine.Clear();
            this.Invalidate();
        }

        /// <summary>
        /// A mode change discards the point picks so far.
        /// </summary>
        public override void OnModeChanged()
        {
            this.cmdSelectPoint.Clear();
        }

        /// <summary>
        /// Reopens the dialog only when retryShowDlg was set. The flag is cleared first, so a later
        /// restart does not reopen it again.
        /// </summary>
        public override void OnRestart()
        {
            if (!this.retryShowDlg)
                return;
            this.retryShowDlg = false;
            this.ShowDialog((object)this, (EventArgs)null);
        }

        /// <summary>
        /// Copies pen settings from the spuit-picked entity into the sprinkler design panel, then
        /// shows the panel again. The spray-circle values are zeroed first, so only a sprinkler
        /// valve can supply them. The type checks run from most specific to general, so only one
        /// branch applies.
        /// </summary>
        public override void OnSpuitedEntity(string key, DbEntity entity)
        {
            if (key == "SpotPartsCreate.SprinklerDesign")
            {
                SpotPartsCreateSprinklerDesignPanel sprinklerDesignPanel = this.sprinklerDesignPanel;
                if (sprinklerDesignPanel != null)
                {
                    bool isSingle = false;
                    sprinklerDesignPanel.SprayWaterCircleColor = 0;
                    this.sprinklerDesignPanel.SprayWaterCircleWidth = 0;
                    this.sprinklerDesignPanel.SprayWaterCirclePattern = 0;
                    if (entity is SingleLine singleLine)
                    {
                        this.sprinklerDesignPanel.Color = singleLine.PenColor;
                        this.sprinklerDesignPanel.Width = singleLine.SinglePenWidth;
                        this.sprinklerDesignPanel.Pattern = singleLine.SinglePenPattern;
                        isSingle = true;
                        this.sprinklerDesignPanel.SpuitButtonChecked = false;
                    }
                    else if (entity is FacilityEntity facilityEntity)
                    {
                        this.sprinklerDesignPanel.Color = facilityEntity.PenColor;
                        // A facility entity drawn as single in the current viewport gives its
                        // single-pen width and pattern. Otherwise it gives its normal pen values,
                        // and isSingle decides which layer values are used below.
                        if (this.CurrentViewport != null && facilityEntity.IsSingle(this.CurrentViewport.ID))
                        {
                            this.sprinklerDesignPanel.Width = facilityEntity.SinglePenWidth;
                            this.sprinklerDesignPanel.Pattern = facilityEntity.SinglePenPattern;
                            isSingle = true;
                        }
                        else
                        {
                            this.sprinklerDesignPanel.Width = facilityEntity.PenWidth;
                            this.sprinklerDesignPanel.Pattern = facilityEntity.PenPattern;
                        }
                        this.sprinklerDesignPanel.SpuitButtonChecked = false;
                        if (entity is ValleLia.Entities.Facility.Valve valve && valve.IsPipe_Sprinkler())
                        {
                            this.sprinklerDesignPanel.SprayWaterCircleColor = valve.SprayWaterCircleColor;
                            this.sprinklerDesignPanel.SprayWaterCircleWidth = valve.SprayWaterCircleWidth;
                            this.sprinklerDesignPanel.SprayWaterCirclePattern = valve.SprayWaterCirclePattern;
                            this.sprinklerDesignPanel.SprayWaterCirclePaint = valve.SprayWaterCirclePaint;
                        }
                    }
                    else if (entity is Entity entity1)
                    {
                        this.sprinklerDesignPanel.Color = entity1.PenColor;
                        this.sprinklerDesignPanel.Width = entity1.PenWidth;
                        this.sprinklerDesignPanel.Pattern = entity1.PenPattern;
                        this.sprinklerDesignPanel.SpuitButtonChecked = false;
                    }
                    // With UseDisplayDesign, any value still 0 falls back to the entity's layer
                    // value. For a sprinkler valve, the spray-circle values then fall back to the
                    // panel's resolved pen values. For example, a color of 0 becomes
                    // LayerPenColor, and a spray color of 0 then copies that color.
                    if (this.sprinklerDesignPanel.UseDisplayDesign && entity is Entity entity2)
                    {
                        if (this.sprinklerDesignPanel.Color == 0L)
                            this.sprinklerDesignPanel.Color = entity2.LayerPenColor;
                        if (this.sprinklerDesignPanel.Width == 0)
                            this.sprinklerDesignPanel.Width = isSingle ? entity2.LayerSinglePenWidth : entity2.LayerPenWidth;
                        if (this.sprinklerDesignPanel.Pattern == 0)
                            this.sprinklerDesignPanel.Pattern = isSingle ? entity2.LayerSinglePenPattern : entity2.LayerPenPattern;
                        if (entity is ValleLia.Entities.Facility.Valve valve && valve.IsPipe_Sprinkler())
                        {
                            if (this.sprinklerDesignPanel.SprayWaterCircleColor == 0L)
                                this.sprinklerDesignPanel.SprayWaterCircleColor = this.sprinklerDesignPanel.Color;
                            if (this.sprinklerDesignPanel.SprayWaterCircleWidth == 0)
                                this.sprinklerDesignPanel.SprayWaterCircleWidth = this.sprinklerDesignPanel.Width;
                            if (this.sprinklerDesignPanel.SprayWaterCirclePattern == 0)
                                this.sprinklerDesignPanel.SprayWaterCirclePattern = this.sprinklerDesignPanel.Pattern;
                        }
                    }
                    // The ribbon page that was active when the command started is restored before
                    // the panel's ribbon item and dropdown are shown again.
                    if (this.startedRibbonSelectedIndex >= 0)
                        Application.MainForm.RibbonSelectedIndex = this.startedRibbonSelectedIndex;
                    if (this.RibbonPage != null)
                    {
                        RibbonItem ribbonItem = this.RibbonPage.GetRibbonItem((Control)this.sprinklerDesignPanel);
                        if (ribbonItem != null)
                            ribbonItem.ShowRibbonItemForm();
                    }
                    this.sprinklerDesignPanel.ShowDropDown();
                }
                this.sprinklerDesignPanel.SpuitButtonChecked = false;
            }
        }

        /// <summary>
        /// Cancelling the sprinkler-design spuit only clears the panel's spuit button. No panel
        /// values change.
        /// </summary>
        public override void OnCancelSpuitEntity(string key)
        {
            if (key == "SpotPartsCreate.SprinklerDesign")
                this.sprinklerDesignPanel.SpuitButtonChecked = false;
        }
    }
}
