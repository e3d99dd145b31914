/*
 * Provides an interactive command that erases the fabricate data of picked entities, with every
 * numbered entity labelled on screen while it runs. The command is enabled with an empty
 * selection, or when a selected entity passes IsNumberingEnable, which is also the filter for
 * picking. OnEnter clears the data on the selected entities, redraws the labels, flushes the
 * change as one undoable step and empties the selection. Labels are tracked in rubberItems so that
 * each refresh and OnEnd remove exactly what was added.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using static ValleLia.Entities.Facility.YFabricateData;
using ValleLia.Forms;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
    public class YFabricateNumberDuctDelete:Command
    {
        /// <summary>
        /// Shared with the host as SelectItem in OnStart; it is emptied after each OnEnter, on a
        /// mode change and on end.
        /// </summary>
        private SelectEntity selectEntity;
        private List<RubberOfRouteText> rubberItems;
        
        public YFabricateNumberDuctDelete()
        {
        }
        /// <summary>
        /// With nothing selected the command is enabled so entities can be picked later; with a
        /// selection it is enabled only if some selected entity passes IsNumberingEnable, stopping
        /// at the first match.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Exists = true;
            status.Enabled = false;
            if (selectEntity.Count > 0)
            {
                for (int index = 0; index < selectEntity.Count; index++)
                {
                    if (IsNumberingEnable(selectEntity[index].Entity))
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
            // ObjectStart records whether a preselection existed; OnEnter then ends the command
            // after one pass instead of waiting for another pick.
            this.ObjectStart = selectEntity.Count > 0;
            this.selectEntity = selectEntity;
            this.EnterByObjectStart = false;
            this.rubberItems = new List<RubberOfRouteText>();
            return true;
        }
        public override void OnStart()
        {
            this.OperationMessage = "加工情報を削除するダクトを指定します";
            this.SelectItem = selectEntity;
            ShowRubber();
        }
        public override void OnEnd()
        {
            DeleteRubber();
            selectEntity.Clear();
            GC.KeepAlive(this);
        }
        public override void OnModeChanged()
        {
            selectEntity.Clear();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Clears fabricate data on each selected FacilityEntity with YFablicateDuctUnit set.
        /// Pressing Enter with nothing selected ends the command.
        /// </summary>
        public override void OnEnter()
        {
            if(selectEntity.Count > 0)
            {
                FacilityEntity entity;
                foreach (DbEntity ent in selectEntity.GetEntities().Values)
                {
                    entity = ent as FacilityEntity;
                    if (entity != null &&
                        entity.YFablicateDuctUnit)
                    {
                        entity.ClearFabricate();
                    }
                }
                ShowRubber();
                // OnBack checks FlushCount before undoing, and this flush is what gives it a step
                // to take back.
                FlushUpdateEntities();
                selectEntity.Clear();
                if (ObjectStart)
                {
                    CommandEnd();
                }
            }
            else
            {
                CommandEnd();
            }
        }
        public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Undoes the latest flushed step and redraws the labels; with nothing flushed it ends the
        /// command and sets ReSelectOnEnd.
        /// </summary>
        public override void OnBack()
        {
            if (FlushCount > 0)
            {
                //１処理戻る
                Undo();
                ShowRubber();
            }
            else
            {
                //セレクション引き継ぎ指示
                ReSelectOnEnd = true;
                CommandEnd();
            }
        }
        public override void OnBackStatus(ValleLia.Tools.CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        public override void OnShownContextForm(ContextForm contextForm)
        {
        }
        /// <summary>
        /// Only entities accepted by IsNumberingEnable can join the selection while the command
        /// runs.
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            bool ret = IsNumberingEnable(entity);
            GC.KeepAlive(this);
            return ret;
        }
        public override void OnSelectChangedEntity()
        {
        }
        /// <summary>
        /// True only for a FacilityEntity with YFablicateDuctUnit set whose HaveFabricateData is
        /// true; null or any other type gives false.
        /// </summary>
        private static bool IsNumberingEnable(DbEntity entity)
        {
            FacilityEntity ent = entity as FacilityEntity;
            if (ent != null &&
                ent.YFablicateDuctUnit &&
                ent.HaveFabricateData())
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Removes the old labels, then searches with the numbered-entity callback and labels each
        /// result drawn in the current viewport; with no viewport nothing is redrawn.
        /// </summary>
        private void ShowRubber()
        {
            if(rubberItems != null)
            {
                foreach (RubberOfRouteText rubber in rubberItems)
                {
                    RemoveRubberItem(rubber);
                }
                rubberItems.Clear();
                if(CurrentViewport != null)
                {
                    YSystematicsDuct systematics = new YSystematicsDuct();
                    DbEntities ents = FindEntities(systematics.FindEntitiesCallbackNumberinged);
                    foreach (DbEntity ent in ents.Values)
                    {
                        if(ent.IsDraw(CurrentViewport))
                        {
                            AddRubber(ent);
                        }
                    }
                }
            }
        }
        private void AddRubber(DbEntity ent)
        {
            if (ent != null)
            {
                RubberOfRouteText rubber;
                // The exact type test sends only plain Duct instances here; types derived from
                // Duct fall to GetFacilityRubberItem.
                if(ent.GetType() == typeof(Duct))
                {
                    rubber = GetDuctRubberItem(ent);
                }
                else
                {
                   rubber = GetFacilityRubberItem(ent); 
                }
                if(rubber != null)
                {
                    AddRubberItem(rubber);
                    rubberItems.Add(rubber);
                }
                GC.KeepAlive(this);
            }
        }
        private void DeleteRubber()
        {
            if(rubberItems != null)
            {
                foreach (RubberOfRouteText rubber in rubberItems)
                {
                    RemoveRubberItem(rubber);
                }
                rubberItems.Clear();
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Labels are gathered first and removed afterwards, because removing from rubberItems
        /// inside its own foreach throws InvalidOperationException; an ID of 0 is ignored.
        /// </summary>
        private void RemoveRubber(uint removeID)
        {
            if(removeID != 0 &&
                rubberItems != null)
            {
                List<RubberOfRouteText> removeItems = new List<RubberOfRouteText>();
                foreach (RubberOfRouteText rubber in rubberItems)
                {
                    if (rubber.TargetID == removeID)
                    {
                        RemoveRubberItem(rubber);
                        removeItems.Add(rubber);
                    }
                }
                foreach (RubberOfRouteText removeRubber in removeItems)
                {
                    rubberItems.Remove(removeRubber);
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// The label runs from StartPoint to EndPoint with the text name, dash, number, so name A
        /// and number 3 give A-3. CurrentViewport is used unchecked, and ShowRubber calls this only
        /// when it is set.
        /// </summary>
        private ValleLia.Drawing.RubberOfRouteText GetDuctRubberItem(DbEntity ent)
        {
            Duct duct = ent as Duct;
            if (duct != null &&
                !string.IsNullOrEmpty(duct.SystematicName))
            {
                if (duct.ContainsHideAreas(CurrentViewport))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                else
                {
                    Point start = duct.StartPoint;
                    Point end = duct.EndPoint;
                    RubberOfRouteText rubber = new ValleLia.Drawing.RubberOfRouteText(start, end, 
                        duct.SystematicName + "-" + duct.SystematicNumber);
                    rubber.DuctMode = true;
                    rubber.TargetID = ent.ID;
                    rubber.DrawingTargetIDOnly = true;//図面のＩＤが対象
                    rubber.DispTriangle = true;
                    GC.KeepAlive(this);
                    return rubber;
                }
            }
            else
            {
                GC.KeepAlive(this);
                return null;
            }
        }
        /// <summary>
        /// The direction starts as the entity's Vector. With a neighbour at CONNECT_POINT0 it
        /// becomes that neighbour's reversed vector. If a CONNECT_POINT1 neighbour is not parallel
        /// to that, or if a chamber or duct box has nothing at CONNECT_POINT0, the screen X axis is
        /// used, mapped back through the viewport's reverse transform.
        /// </summary>
        private ValleLia.Drawing.RubberOfRouteText GetFacilityRubberItem(DbEntity ent)
        {
            FacilityEntity entity = ent as FacilityEntity;
            if (entity != null &&
                entity.YFablicateDuctUnit &&
                !string.IsNullOrEmpty(entity.SystematicName))
            {
                if (CurrentViewport != null &&
                    entity.ContainsHideAreas(CurrentViewport))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                else
                {
                    Point start = entity.BasePoint;
                    Point end = start;
                    Point vector = entity.Vector;
                    if(entity.get_ChainedItem(Command.CONNECT_POINT0) != null)
                    {
                        vector = -entity.get_ChainedItem(Command.CONNECT_POINT0).Vector;
                        if(entity.get_ChainedItem(Command.CONNECT_POINT1) != null &&
                            !entity.get_ChainedItem(Command.CONNECT_POINT1).Vector.IsParallel(vector))
                        {
                            vector = Point.XVector;
                            if (CurrentViewport != null)
                            {
                                vector *= CurrentViewport.TransformReverseMatrix;
                            }
                        }
                    }
                    else if(entity.IsChamber() ||
                        entity.IsDuctBox())
                    {
                        vector = Point.XVector;
                        if (CurrentViewport != null)
                        {
                            vector *= CurrentViewport.TransformReverseMatrix;
                        }
                    }
                    // end was just set from start, so this branch applies whenever IsNear accepts
                    // equal points. The label then spans 10 vectors each side of the base point: p
                    // (5,0) and vector (1,0) give (-5,0) to (15,0).
                    if (start.IsNear(end))
                    {
                        Point p = entity.GetRouteInfomationBasePoint(true);
                        start = p - (vector * 10);
                        end = p + (vector * 10);
                    }
                    RubberOfRouteText rubber = new ValleLia.Drawing.RubberOfRouteText(start, end,
                        entity.SystematicName + "-" + entity.SystematicNumber);
                    rubber.DuctMode = true;
                    rubber.TargetID = ent.ID;
                    rubber.DrawingTargetIDOnly = true;//図面のＩＤが対象
                    // This label sets NoWidthCheck and leaves out the triangle that duct labels
                    // show.
                    rubber.NoWidthCheck = true;
                    GC.KeepAlive(this);
                    return rubber;
                }
            }
            else
            {
                GC.KeepAlive(this);
                return null;
            }
        }
    }
}
