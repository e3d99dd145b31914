/*
 * Lists every numbered entity in a dialog and writes the edits back to the drawing. OnInitialize
 * collects the entities into a YSystematicsDuct and sorts it by the first SystematicOrder found.
 * OnStart shows the labels, opens a modal dialog on a Clone of that collection and ends the
 * command. On OK, UpdateSystematics writes the names and numbers or clears the data, then flushes,
 * refills the stored collection and redraws.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using static ValleLia.Entities.Facility.YFabricateData;
using ValleLia.Entities.Drawing;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;


namespace ValleLia.Commands.Drawing
{
    public class YFabricateNumberDuctList:Command
    {
        /// <summary>
        /// Sorted in OnInitialize and refilled after an edit; the dialog only ever receives a Clone
        /// of it.
        /// </summary>
        private YSystematicsDuct systematics;
        
        private List<RubberOfRouteText> rubberItems;
        public YFabricateNumberDuctList()
        {
        }
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Any preselection is discarded, because the command acts on the whole drawing.
            selectEntity.Clear();
            YSystematicsDuct systematics = new YSystematicsDuct();
            this.systematics = systematics;
            DbEntities ducts = FindEntities(systematics.FindEntitiesCallbackNumberinged);
            systematics.Add(ducts);
            SystematicOrder order = null;
            DbEntities orders = FindEntities(typeof(SystematicOrder));
            if (orders != null &&
                orders.Count > 0)
            {
                // The loop breaks after one item, so only the first entry in the enumeration of
                // orders.Values counts; if it is not a SystematicOrder, Sort gets null.
                foreach (DbEntity ent in orders.Values)
                {
                    order = ent as SystematicOrder;
                    break;
                }
            }
            if (order != null)
            {
                systematics.Sort(order.DuctOrder);
            }
            else
            {
                systematics.Sort(null);
            }

            this.rubberItems = new List<RubberOfRouteText>();
            return true;
        }
        public override void OnStart()
        {
            // Labels are drawn before the modal dialog opens so they stay visible while it is up.
            ShowRubber();
            // Edits reach the drawing only when the result is OK; any result ends the command.
            YFabricateNumberingDuctDialog dialog = new YFabricateNumberingDuctDialog(this.systematics.Clone());
            if (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.OK)
            {
                UpdateSystematics(dialog.EditedSystematics);
            }
            CommandEnd();
        }
        public override void OnEnd()
        {
            DeleteRubber();
        }
        public override void OnModeChanged()
        {
        }
        /// <summary>
        /// Only groups or items with Update set are applied. Their entities get the item's Name and
        /// Number under the Systematics type and the flag set, unless the item or its group has
        /// Delete set. A Delete on either side clears the data, so an updated group with a deleted
        /// item clears that item's entities.
        /// </summary>
        private void UpdateSystematics(YSystematicsDuct sms)
        {
            if (sms != null)
            {
                bool edit = false;
                foreach (YSystematicDuct systematic in sms.SystematicsDic.Values)
                {
                    foreach (YFabricateDuct ducts in systematic.GetList())
                    {
                        if (systematic.Update || ducts.Update)
                        {
                            foreach (FacilityEntity entity in ducts.Entities)
                            {
                                edit = true;
                                if(!ducts.Delete && !systematic.Delete)
                                {
                                    entity.set_SystematicName(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Systematics, ducts.Name);
                                    entity.set_SystematicNumber(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Systematics, ducts.Number);
                                    entity.YFablicateDuctUnit = true;
                                }
                                else
                                {
                                    entity.ClearFabricate();
                                }
                            }
                        }
                    }
                }
                // edit turns true only when at least one entity was visited, so updates marked on
                // empty items cause no flush or redraw.
                if (edit)
                {
                    FlushUpdateEntities();
                    // The stored collection is emptied and refilled from a fresh search, so it
                    // holds the values just written.
                    DbEntities ducts = FindEntities(systematics.FindEntitiesCallbackNumberinged);
                    systematics.Clear();
                    systematics.Add(ducts);
                    ShowRubber();
                }
            }
        }

        private void ShowRubber()
        {
            if (rubberItems != null)
            {
                foreach (RubberOfRouteText rubber in rubberItems)
                {
                    RemoveRubberItem(rubber);
                }
                rubberItems.Clear();
                if (CurrentViewport != null)
                {
                    YSystematicsDuct systematics = new YSystematicsDuct();
                    DbEntities ents = FindEntities(systematics.FindEntitiesCallbackNumberinged);
                    // ents is passed by reference, so RemoveBendRoute can change the collection
                    // before labels are added.
                    YSystematics.RemoveBendRoute(ref ents);
                    foreach (DbEntity ent in ents.Values)
                    {
                        if (ent.IsDraw(CurrentViewport))
                        {
                            AddRubber(ent);
                        }
                    }
                    // Invalidate requests a redraw once the labels have been replaced.
                    Invalidate();
                }
            }
        }
        private void AddRubber(DbEntity ent)
        {
            if (ent != null)
            {
                RubberOfRouteText rubber;
                // Only exact Duct instances get a duct label; everything else goes to
                // GetFacilityRubberItem, which returns null unless the entity is a flagged
                // FacilityEntity.
                if (ent.GetType() == typeof(Duct))
                {
                    rubber = GetDuctRubberItem(ent);
                }
                else
                {
                    rubber = GetFacilityRubberItem(ent);
                }
                if (rubber != null)
                {
                    AddRubberItem(rubber);
                    rubberItems.Add(rubber);
                }
                GC.KeepAlive(this);
            }
        }
        private void DeleteRubber()
        {
            if (rubberItems != null)
            {
                foreach (RubberOfRouteText rubber in rubberItems)
                {
                    RemoveRubberItem(rubber);
                }
                rubberItems.Clear();
                GC.KeepAlive(this);
            }
        }
        private RubberOfRouteText GetDuctRubberItem(DbEntity ent)
        {
            Duct duct = ent as Duct;
            if (duct != null &&
                !string.IsNullOrEmpty(duct.SystematicName))
            {
                // ShowRubber is the only caller, and it runs this only with a viewport set, so
                // CurrentViewport is used unchecked here.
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
        /// The label direction follows the same neighbour rules as the delete command: a reversed
        /// CONNECT_POINT0 vector, or the screen X axis when the neighbours disagree or a chamber or
        /// duct box has nothing at CONNECT_POINT0.
        /// </summary>
        private RubberOfRouteText GetFacilityRubberItem(DbEntity ent)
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
                    if (entity.get_ChainedItem(Command.CONNECT_POINT0) != null)
                    {
                        vector = -entity.get_ChainedItem(Command.CONNECT_POINT0).Vector;
                        if (entity.get_ChainedItem(Command.CONNECT_POINT1) != null &&
                            !entity.get_ChainedItem(Command.CONNECT_POINT1).Vector.IsParallel(vector))
                        {
                            vector = Point.XVector;
                            if (CurrentViewport != null)
                            {
                                vector *= CurrentViewport.TransformReverseMatrix;
                            }
                        }
                    }
                    else if (entity.IsChamber() ||
                        entity.IsDuctBox())
                    {
                        vector = Point.XVector;
                        if (CurrentViewport != null)
                        {
                            vector *= CurrentViewport.TransformReverseMatrix;
                        }
                    }
                    // Because end equals start here, the label spans from p minus 10 vectors to p
                    // plus 10 vectors: vector (0,1) at p (0,0) gives (0,-10) to (0,10).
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
