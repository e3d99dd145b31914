/*
 * Removes fabrication numbering from facility entities picked by the user, and marks the numbered
 * entities in the current viewport with rubber text labels while the command runs. The panel's
 * checkboxes set panelNumberingType through SetPanelNumberingType. ShowRubber, the label builders
 * and OnEnter all read that value, so it must be refreshed before any of them runs after a mode
 * change. OnSelectingEntity filters the picks. OnEnter widens the selection with the bend routes
 * of each picked facility entity, clears their fabrication data and drops their labels. OnBack
 * either undoes the last flushed change and redraws the labels, or ends the command.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
    public class YFabricateNumberDelete : Command
    {
        YFabricateNumberDeletePanel panel;
        /// <summary>
        /// Active numbering type derived from the panel checkboxes; it decides which fabrication
        /// data is labelled and which is cleared.
        /// </summary>
        ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag panelNumberingType;
        SelectEntity selectEntity;
        /// <summary>
        /// Labels currently shown; each one is also registered through AddRubberItem, so removal
        /// must call RemoveRubberItem and update this list together.
        /// </summary>
        List<RubberOfRouteText> rubberItems;

        public YFabricateNumberDelete()
        {
        }

        /// <summary>
        /// Enabled when nothing is preselected, so the user can pick inside the command, or when at
        /// least one preselected entity passes IsNumberingEnable. Three preselected entities with
        /// no fabrication data leave it disabled.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Exists = true;
            status.Enabled = false;
            if (selectEntity.Count > 0)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    if (IsNumberingEnable(selectEntity[i].Entity))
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

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Remembers whether the command started with a preselection; OnEnter then ends the
            // command after a single pass.
            ObjectStart = selectEntity.Count > 0;
            EnterByObjectStart = false;
            this.selectEntity = selectEntity;
            selectEntity.EnabledSelectModule = false;
            rubberItems = new List<RubberOfRouteText>();
            panel = new YFabricateNumberDeletePanel();
            panel.ModeChanged += ModeChanged;
            AddPanel(panel, 10);
            // Runs after the panel exists so the type reflects the panel's initial checks; with a
            // null panel it would fall back to Default.
            SetPanelNumberingType();
            return true;
        }

        public override void OnStart()
        {
            OperationMessage = "加工情報を削除する管を指定します";
            SelectItem = selectEntity;
            ShowRubber();
        }

        public override void OnEnd()
        {
            DeleteRubber();
            selectEntity.Clear();
        }

        public override void OnModeChanged()
        {
            selectEntity.Clear();
        }

        public override void OnEnter()
        {
            // Enter with nothing selected ends the command instead of flushing an empty change.
            if (selectEntity.Count == 0)
            {
                CommandEnd();
                return;
            }

            DbEntities allSelectedEntities = selectEntity.GetEntities();
            {
                var bendList = new List<uint>();

                foreach (DbEntity entity in allSelectedEntities.Values)
                {
                    // An entity already listed as a bend of an earlier entity is not expanded
                    // again.
                    if (!bendList.Contains(entity.ID))
                    {
                        if (entity is FacilityEntity fe)
                        {
                            bendList.AddRange(fe.GetBendRouteIDs());
                        }
                    }
                }

                // Bend routes that were not picked are looked up and added so their numbering is
                // cleared along with the picked route; IDs that cannot be found are skipped.
                foreach (uint id in bendList)
                {
                    if (!allSelectedEntities.Contains(id))
                    {
                        DbEntity foundBend = FindEntity(id);
                        if (foundBend != null)
                        {
                            allSelectedEntities.Add(foundBend);
                        }
                    }
                }
            }

            foreach (DbEntity selected in allSelectedEntities.Values)
            {
                FacilityEntity entity = selected as FacilityEntity;
                // Duct-unit entities are left untouched even when they reach this loop through
                // bend expansion.
                if (entity != null && !entity.YFablicateDuctUnit)
                {
                    {
                        entity.ClearFabricate(panelNumberingType, true);
                        // Drops this entity's label right away so the view matches the cleared
                        // data without a full rebuild.
                        RemoveRubber(entity.ID);
                    }
                }
            }
            // Commits all cleared entities as one update, which is what OnBack later sees through
            // FlushCount.
            FlushUpdateEntities();
            selectEntity.Clear();

            // Started from a preselection, one Enter finishes the job; otherwise the command stays
            // open for more picks.
            if (ObjectStart)
            {
                CommandEnd();
            }
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        public override void OnBack()
        {
            // Something was flushed, so undo it and rebuild the labels, because the restored data
            // brings numbering back.
            if (FlushCount > 0)
            {
                Undo();
                ShowRubber();
            }
            else
            {
                // With nothing to undo, Back leaves the command and asks for the selection to be
                // restored.
                ReSelectOnEnd = true;
                CommandEnd();
            }
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context form gets its own panel instance whose state is copied from the live
            // panel.
            YFabricateNumberDeletePanel newContextPanel = new YFabricateNumberDeletePanel();
            newContextPanel.InitContextPanel(panel);
            contextForm.Panel = newContextPanel;
        }

        /// <summary>
        /// Accepts an entity only if it passes IsNumberingEnable and also holds fabrication data
        /// for a checked type. Each checkbox is tested on its own and any match accepts. With only
        /// the single-pipe box checked, an entity holding only PipePeace data is rejected.
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            if (IsNumberingEnable(entity))
            {
                if (!(entity is FacilityEntity fe))
                {
                    return false;
                }

                if (panel.OtherChecked)
                {
                    if (fe.get_FabricateData(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Default) != null)
                    {
                        return true;
                    }
                }

                if (panel.PipeGroupChecked)
                {
                    if (fe.get_FabricateData(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipePeace) != null)
                    {
                        return true;
                    }
                }

                if (panel.PipeSingleChecked)
                {
                    if (fe.get_FabricateData(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipeStick) != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override void OnSelectChangedEntity()
        {
        }

        /// <summary>
        /// A valve or joint carrying a systematic value qualifies before the duct-unit checks are
        /// made. Any other facility entity qualifies only if it is neither a duct unit nor a spiral
        /// duct unit and has fabrication data.
        /// </summary>
        static bool IsNumberingEnable(DbEntity entity)
        {
            if (entity is IYFabricateListUpForValveJoint valveJoint)
            {
                if (valveJoint.IsExistSystematicValue())
                {
                    return true;
                }
            }

            if (entity is FacilityEntity fe)
            {
                if (fe.YFablicateDuctUnit)
                {
                    return false;
                }
                if (fe.YFablicateSpiralDuctUnit)
                {
                    return false;
                }
                if (fe.HaveFabricateData())
                {
                    return true;
                }
            }
            return false;
        }

        void ModeChanged(object sender, EventArgs e)
        {
            // The type is refreshed first so that ShowRubber labels the new type. The selection is
            // cleared because it was accepted under the old mode.
            SetPanelNumberingType();
            selectEntity.Clear();
            ShowRubber();
            Invalidate();
        }

        void SetPanelNumberingType()
        {
            if (panel == null)
            {
                panelNumberingType = ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Default;
                return;
            }

            // The group box wins over the single box; with neither checked the type is Default.
            if (panel.PipeGroupChecked)
            {
                panelNumberingType = ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipePeace;
            }
            else if (panel.PipeSingleChecked)
            {
                panelNumberingType = ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipeStick;
            }
            else
            {
                panelNumberingType = ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Default;
            }
        }

        /// <summary>
        /// Rebuilds every label from scratch: the old ones are removed, then numbered entities
        /// drawn in the current viewport that hold data for the active type are labelled again.
        /// </summary>
        void ShowRubber()
        {
            if (rubberItems != null)
            {
                foreach (RubberOfRouteText rubber in rubberItems)
                {
                    RemoveRubberItem(rubber);
                }
                rubberItems.Clear();
                // Without a viewport the label list stays empty.
                if (CurrentViewport != null)
                {
                    DbEntities allEntities = FindEntities(FindEntitiesCallbackNumberinged);
                    // The set is passed by ref, so this call may replace or trim it before the
                    // loop reads it.
                    YSystematics.RemoveBendRouteWithoutLongestPipe(ref allEntities, CurrentViewport);

                    foreach (DbEntity dbEntity in allEntities.Values)
                    {
                        if (dbEntity.IsDraw(CurrentViewport))
                        {
                            if (dbEntity is FacilityEntity fe)
                            {
                                if (fe.get_FabricateData(panelNumberingType) != null)
                                {
                                    AddRubber(dbEntity);
                                }
                            }
                        }
                    }
                }
            }
        }

        void AddRubber(DbEntity ent)
        {
            if (ent != null)
            {
                RubberOfRouteText rubberItem;
                // The exact type is compared, so subclasses of Pipe take the facility path.
                if (ent.GetType() == typeof(ValleLia.Entities.Facility.Pipe))
                {
                    rubberItem = GetPipeRubberItem(ent);
                }
                else
                {
                    rubberItem = GetFacilityRubberItem(ent);
                }

                // Builders return null for entities that should not be labelled, and those are
                // skipped.
                if (rubberItem != null)
                {
                    AddRubberItem(rubberItem);
                    rubberItems.Add(rubberItem);
                }
            }
        }

        void DeleteRubber()
        {
            if (rubberItems != null)
            {
                foreach (RubberOfRouteText rubber in rubberItems)
                {
                    RemoveRubberItem(rubber);
                }
                rubberItems.Clear();
            }
        }

        void RemoveRubber(uint removeID)
        {
            // An ID of 0 is ignored.
            if (removeID != 0)
            {
                if (rubberItems != null)
                {
                    // Matches are collected first because removing from rubberItems while
                    // enumerating it would throw.
                    List<RubberOfRouteText> removeList = new List<RubberOfRouteText>();
                    foreach (RubberOfRouteText rubber in rubberItems)
                    {
                        if (rubber.TargetID == removeID)
                        {
                            RemoveRubberItem(rubber);
                            removeList.Add(rubber);
                        }
                    }
                    foreach (RubberOfRouteText rubber in removeList)
                    {
                        rubberItems.Remove(rubber);
                    }
                }
            }
        }

        /// <summary>
        /// Labels a pipe only if it has a systematic name for the active type, lies outside the
        /// viewport's hide areas, has distinct end points, and either displays its primitive or is
        /// not connected at both ends. Name "A" with number 3 gives the text "A-3", placed along
        /// the pipe from start to end.
        /// </summary>
        RubberOfRouteText GetPipeRubberItem(DbEntity ent)
        {
            var pipe = ent as Pipe;
            if (pipe != null &&
                !string.IsNullOrEmpty(pipe.get_SystematicName(panelNumberingType)) &&
                !pipe.ContainsHideAreas(CurrentViewport))
            {
                if (!pipe.StartPoint.IsNear(pipe.EndPoint) &&
                    (pipe.IsDisplayPrimitive() || !pipe.IsBothConnect()))
                {
                    RubberOfRouteText rubberItem = new RubberOfRouteText(
                        pipe.StartPoint,
                        pipe.EndPoint,
                        pipe.get_SystematicName(panelNumberingType) + "-" + pipe.get_SystematicNumber(panelNumberingType));
                    rubberItem.OffsetY = 0.0;
                    rubberItem.DuctMode = true;
                    rubberItem.TargetID = ent.ID;
                    rubberItem.DrawingTargetIDOnly = true;
                    rubberItem.DispTriangle = true;
                    return rubberItem;
                }
            }
            return null;
        }

        RubberOfRouteText GetFacilityRubberItem(DbEntity ent)
        {
            if (ent is FacilityEntity fe && !fe.YFablicateDuctUnit)
            {
                RubberOfRouteText rubberItem;
                IYFabricateListUpForValveJoint valveJoint = ent as IYFabricateListUpForValveJoint;
                // The valve-joint text is used only when the entity has a systematic value and the
                // Other box is checked; otherwise it falls back to the systematic name, and with
                // no name there is no label.
                if (valveJoint == null || !valveJoint.IsExistSystematicValue() || !panel.OtherChecked)
                {
                    valveJoint = null;
                    if (string.IsNullOrEmpty(fe.get_SystematicName(panelNumberingType)))
                    {
                        return null;
                    }
                }
                if (CurrentViewport != null && fe.ContainsHideAreas(CurrentViewport))
                {
                    return null;
                }

                Point drawingPoint = fe.BasePoint;
                // Starts as a copy of drawingPoint, so the IsNear test below is met for these
                // equal points and a segment is built around the route base point.
                Point drawingPoint2 = drawingPoint;

                // ベクトルの算出
                Point vector = fe.Vector;
                // Direction defaults to the entity's own vector. With a first chained item it
                // becomes that item's reversed vector. If a second chained item is not parallel to
                // it, the view's X axis is used instead, mapped through the reverse matrix when a
                // viewport exists.
                if (fe.get_ChainedItem(1) != null)
                {
                    vector = -fe.get_ChainedItem(1).Vector;
                    if (fe.get_ChainedItem(2) != null &&
                        !fe.get_ChainedItem(2).Vector.IsParallel(vector))
                    {
                        vector = Point.XVector;
                        if (CurrentViewport != null)
                        {
                            var mtx = CurrentViewport.TransformReverseMatrix;
                            vector *= mtx;
                        }
                    }
                }

                if (drawingPoint.IsNear(drawingPoint2))
                {
                    Point basePoint = fe.GetRouteInfomationBasePoint(true);
                    // Half-length of the label segment. With both chained items it is their
                    // average distance from the base point, so distances of 300 and 700 give 500.
                    // The segment runs from base minus vector times length to base plus vector
                    // times length.
                    double lineLength = 500;
                    if (fe.get_ChainedItem(1) != null && fe.get_ChainedItem(2) != null)
                    {
                        lineLength = (basePoint.Distance(fe.get_ChainedItem(2).Point) + basePoint.Distance(fe.get_ChainedItem(1).Point)) * 0.5;
                    }
                    drawingPoint = basePoint - vector * lineLength;
                    drawingPoint2 = basePoint + vector * lineLength;
                }
                // Text choice: valve-joint name and number; otherwise name and number when the
                // number is above 0; otherwise the name alone, so number 0 with name "B" gives
                // "B".
                if (valveJoint != null && valveJoint.IsExistSystematicValue())
                {
                    rubberItem = new RubberOfRouteText(drawingPoint, drawingPoint2, valveJoint.YSystematicNameForValveJoint + "-" + valveJoint.YSystematicNumberForValveJoint);
                }
                else if (fe.get_SystematicNumber(panelNumberingType) > 0)
                {
                    rubberItem = new RubberOfRouteText(drawingPoint, drawingPoint2, fe.get_SystematicName(panelNumberingType) + "-" + fe.get_SystematicNumber(panelNumberingType));
                }
                else
                {
                    rubberItem = new RubberOfRouteText(drawingPoint, drawingPoint2, fe.get_SystematicName(panelNumberingType));
                }
                rubberItem.DuctMode = true;
                rubberItem.TargetID = ent.ID;
                rubberItem.DrawingTargetIDOnly = true;
                rubberItem.DispTriangle = true;
                return rubberItem;
            }
            return null;
        }

        /// <summary>
        /// Filter for ShowRubber. It keeps facility entities that are neither duct nor spiral duct
        /// units and have either a valve-joint systematic value or a systematic name for the active
        /// type.
        /// </summary>
        bool FindEntitiesCallbackNumberinged(DbEntity entity)
        {
            if (entity is FacilityEntity fe)
            {
                if (!fe.YFablicateDuctUnit)
                {
                    if (fe.YFablicateSpiralDuctUnit)
                    {
                        return false;
                    }
                    if (entity is IYFabricateListUpForValveJoint valveJoint)
                    {
                        if (valveJoint.IsExistSystematicValue())
                        {
                            return true;
                        }
                    }
                    if (!string.IsNullOrEmpty(fe.get_SystematicName(panelNumberingType)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
