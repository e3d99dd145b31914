/*
 * Moves a named point of the selected measures along a fixed axis, previewing on each pointer move
 * and keeping the result when a position is picked. OnInitialize reads the point name, base point
 * and axis vector from args and creates a SelectVectorOnAxis and a mode panel; OnStart sets the
 * axis on the selector and makes it active. Modify reads the panel's ModifyMode: when it is
 * checked only the selected entities change, otherwise the set is widened through linkages to
 * measures on the same line and direction before the change is applied to all of them.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Commands.Common
{
    public class ModifyPointOfMeasure : Command
    {
        private SelectVectorOnAxis selectVectorOnAxis;
        private SelectEntity selectEntity;
        private DbEntities entities;
        private string name;
        private ValleLia.Math.Point basePoint;
        /// <summary>
        /// Axis direction from args[4]; it constrains the selector and is also passed to each
        /// entity as the change vector.
        /// </summary>
        private ValleLia.Math.Point vector;
        private int groupID;
        /// <summary>
        /// Added to the command through AddPanel; its ModifyMode decides whether linked measures
        /// change too.
        /// </summary>
        private ModifyPointOfMeasurePanel panel;
        
        public ModifyPointOfMeasure()
        {
        }
        
        /// <summary>
        /// Returns false when nothing is selected, when fewer than five args are given or when
        /// args[1] is not "TrackerInfo"; args[2] is the point name, args[3] the base point and
        /// args[4] the axis.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;
            DbEntities entities0 = selectEntity.GetEntities();
            this.entities = entities0;
            if (entities0.Count <= 0)
                return false;
            if (args.Length < 5)
                return false;
            if (args[1] != "TrackerInfo")
                return false;
            this.name = args[2];
            ValleLia.Math.Point point0 = ValleLia.Math.Point.Parse(args[3]);
            this.basePoint = point0;
            ValleLia.Math.Point point1 = ValleLia.Math.Point.Parse(args[4]);
            this.vector = point1;
            this.selectVectorOnAxis = new SelectVectorOnAxis();
            ModifyPointOfMeasurePanel panel = new ModifyPointOfMeasurePanel();
            this.panel = panel;
            base.AddPanel(panel, 20);
            return true;
        }
        
        public override void OnStart()
        {
            base.OperationMessage = "変更先の位置を指定します";
            this.selectVectorOnAxis.SetAxis(base.DrawingMode, this.basePoint, this.vector);
            base.SelectItem = this.selectVectorOnAxis;
        }
        
        public override void OnEnd()
        {
        }
        
        public override void OnEnter()
        {
        }
        
        public override void OnEnterStatus(CommandStatus status)
        {
            bool enabled = false;
            status.Enabled = enabled;
        }
        
        public override void OnBack()
        {
            this.ReSelectOnEnd = true;
            base.CommandEnd();
        }
        
        public override void OnBackStatus(CommandStatus status)
        {
            bool enabled = true;
            status.Enabled = enabled;
        }
        
        /// <summary>
        /// Each context form gets a new panel linked to the main one, so toggling it there also
        /// changes the main panel's ModifyMode that Modify reads.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            ModifyPointOfMeasurePanel panel = new ModifyPointOfMeasurePanel();
            panel.InitContextPanel(this.panel);
            contextForm.Panel = panel;
        }
        
        /// <summary>
        /// The previous preview is cancelled before the new one is applied, so moves do not stack.
        /// </summary>
        public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
        {
            base.CancelUpdateEntities();
            this.Modify(this.entities, tempItem);
            base.SetRedrawRubber();
        }
        
        public override void OnLeaveVectorOnAxis()
        {
            base.CancelUpdateEntities();
            base.SetRedrawRubber();
        }
        
        /// <summary>
        /// Picking calls FlushUpdateEntities rather than cancelling, keeping the last preview, then
        /// ends the command.
        /// </summary>
        public override void OnSelectVectorOnAxis(SelectedVectorOnAxis item)
        {
            base.FlushUpdateEntities();
            base.CommandEnd();
        }
        
        /// <summary>
        /// Recursively widens modifyEntities from entity through its "NeighborMeasure0" and
        /// "NeighborMeasure1" linkages and its linked list. A found measure joins and is explored
        /// further only if its Vector is parallel to vector and the offset of its Center from
        /// center is parallel to vector; center and vector stay those of the starting measure
        /// throughout the recursion. Example: with center (0,0) and vector (1,0), a neighbour at
        /// (5,0) with vector (1,0) joins, one at (5,3) does not.
        /// </summary>
        private void AddModifyEntity0(DbEntity entity, DbEntities modifyEntities, ValleLia.Math.Point vector, ValleLia.Math.Point center)
        {
            DbEntity entity0;
            DbEntity entity1;
            DbEntity entity2;
            Measure measure0;
            LinkageItem linkageItem0 = entity.GetLinkageItem("NeighborMeasure0");
            // The Contains check skips entities already gathered, which also keeps the recursion
            // from revisiting them.
            if (linkageItem0 != null && !modifyEntities.Contains(linkageItem0.ID))
            {
                entity2 = this.FindEntity(linkageItem0.ID);
                if (entity2 != null)
                {
                    measure0 = (Measure)entity2;
                    if (ValleLia.Math.Point.IsParallel(measure0.Vector, vector) && ValleLia.Math.Point.IsParallel(measure0.Center - center, vector))
                    {
                        modifyEntities.Add(entity2);
                        this.AddModifyEntity0(entity2, modifyEntities, vector, center);
                    }
                    else if (measure0.IsSumMeasure())
                    {
                        // A neighbour failing the line test still joins when it is a sum measure,
                        // but its own links are not followed.
                        modifyEntities.Add(entity2);
                    }
                }
            }
            LinkageItem linkageItem1 = entity.GetLinkageItem("NeighborMeasure1");
            if (linkageItem1 != null && !modifyEntities.Contains(linkageItem1.ID))
            {
                entity1 = this.FindEntity(linkageItem1.ID);
                if (entity1 != null)
                {
                    measure0 = (Measure)entity1;
                    if (ValleLia.Math.Point.IsParallel(measure0.Vector, vector) && ValleLia.Math.Point.IsParallel(measure0.Center - center, vector))
                    {
                        modifyEntities.Add(entity1);
                        this.AddModifyEntity0(entity1, modifyEntities, vector, center);
                    }
                    else if (measure0.IsSumMeasure())
                    {
                        modifyEntities.Add(entity1);
                    }
                }
            }
            List<uint> linkedIDs = entity.GetLinkedList();
            if (linkedIDs != null)
            {
                foreach (uint linkedID in linkedIDs)
                {
                    if (!modifyEntities.Contains(linkedID))
                    {
                        entity0 = this.FindEntity(linkedID);
                        // Linked entities count only when their type is exactly Measure, not a
                        // subtype.
                        if (entity0 != null && entity0.GetType() == typeof(Measure))
                        {
                            Measure measure1 = (Measure)entity0;
                            if (ValleLia.Math.Point.IsParallel(measure1.Vector, vector) && ValleLia.Math.Point.IsParallel(measure1.Center - center, vector))
                            {
                                modifyEntities.Add(entity0);
                                this.AddModifyEntity0(entity0, modifyEntities, vector, center);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Follows the "DragPoint0" and "DragPoint1" linkages of entity; an exactly typed Measure
        /// that passes the same line test as in AddModifyEntity0 joins and is explored through both
        /// its neighbour links and its own drag-point links.
        /// </summary>
        private void AddModifyEntity1(DbEntity entity, DbEntities modifyEntities, ValleLia.Math.Point vector, ValleLia.Math.Point center)
        {
            DbEntity entity0;
            DbEntity entity1;
            Measure measure0;
            LinkageItem linkageItem0 = entity.GetLinkageItem("DragPoint0");
            if (linkageItem0 != null && !modifyEntities.Contains(linkageItem0.ID))
            {
                entity1 = this.FindEntity(linkageItem0.ID);
                if (entity1 != null && entity1.GetType() == typeof(Measure))
                {
                    Measure measure1 = (Measure)entity1;
                    if (ValleLia.Math.Point.IsParallel(measure1.Vector, vector) && ValleLia.Math.Point.IsParallel(measure1.Center - center, vector))
                    {
                        modifyEntities.Add(entity1);
                        this.AddModifyEntity0(entity1, modifyEntities, vector, center);
                        this.AddModifyEntity1(entity1, modifyEntities, vector, center);
                    }
                }
            }
            LinkageItem linkageItem1 = entity.GetLinkageItem("DragPoint1");
            if (linkageItem1 != null && !modifyEntities.Contains(linkageItem1.ID))
            {
                entity0 = this.FindEntity(linkageItem1.ID);
                if (entity0 != null && entity0.GetType() == typeof(Measure))
                {
                    measure0 = (Measure)entity0;
                    if (ValleLia.Math.Point.IsParallel(measure0.Vector, vector) && ValleLia.Math.Point.IsParallel(measure0.Center - center, vector))
                    {
                        modifyEntities.Add(entity0);
                        this.AddModifyEntity0(entity0, modifyEntities, vector, center);
                        this.AddModifyEntity1(entity0, modifyEntities, vector, center);
                    }
                }
            }
        }
        
        /// <summary>
        /// Every changed entity receives the same ModifyPointOfMeasureArg: the point name, the
        /// Value picked on the axis and the axis vector.
        /// </summary>
        private void Modify(DbEntities entities, SelectedVectorOnAxis selectedItem)
        {
            Measure measure0;
            DbEntities entities0;
            ModifyPointOfMeasureArg modifyPointOfMeasureArg0 = new ModifyPointOfMeasureArg();
            modifyPointOfMeasureArg0.Name = this.name;
            modifyPointOfMeasureArg0.Value = selectedItem.Value;
            ref ValleLia.Math.Point ptr0 = ref modifyPointOfMeasureArg0.Vector;
            ptr0 = this.vector;
            // Checked mode: only the original selection changes, and each changed Measure updates
            // its lead-line hiding right away.
            if (this.panel.ModifyMode)
            {
                foreach (DbEntity entity in entities.Values)
                {
                    IModifyPointOfMeasure point0 = entity as IModifyPointOfMeasure;
                    if (point0 != null)
                    {
                        point0.ModifyPointOfMeasure(modifyPointOfMeasureArg0);
                        measure0 = entity as Measure;
                        if (measure0 != null)
                        {
                            measure0.UpdateLeadLineHide();
                        }
                    }
                }
            }
            else
            {
                // Unchecked mode: gathering starts from each selected Measure with its own center
                // and vector; selected entities that are not measures are left out of the set.
                entities0 = new DbEntities();
                foreach (DbEntity entity0 in entities.Values)
                {
                    measure0 = entity0 as Measure;
                    if (measure0 != null)
                    {
                        entities0.Add(entity0);
                        ValleLia.Math.Point center0 = measure0.Center;
                        ValleLia.Math.Point vector1 = measure0.Vector;
                        AddModifyEntity0(entity0, entities0, vector1, center0);
                        ValleLia.Math.Point center1 = measure0.Center;
                        ValleLia.Math.Point vector2 = measure0.Vector;
                        AddModifyEntity1(entity0, entities0, vector2, center1);
                    }
                }
                // All gathered entities are changed first, and lead-line hiding is updated in a
                // separate pass afterwards.
                foreach (DbEntity entity in entities0.Values)
                {
                    IModifyPointOfMeasure point0 = entity as IModifyPointOfMeasure;
                    if (point0 != null)
                    {
                        point0.ModifyPointOfMeasure(modifyPointOfMeasureArg0);
                    }
                }
                foreach (DbEntity entity0 in entities0.Values)
                {
                    measure0 = entity0 as Measure;
                    if (measure0 != null)
                    {
                        measure0.UpdateLeadLineHide();
                    }
                }
            }
        }
    }
}
