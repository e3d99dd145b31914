/*
 * Moves one indexed line segment of the selected electric wires along a vector the user drags,
 * then refreshes the wires' hidden-line marks. The segment index, base point and base vector come
 * from command arguments tagged "TrackerInfo". Mouse moves preview by cancelling and re-applying
 * Modify, and selecting the vector flushes the change and ends the command. Back ends without
 * flushing.
 */
using System;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Electric
{
    public class ModifyLineOfWire : Command
    {
        private SelectEntity selectEntity;
        private DbEntities entities;

        private SelectVector selectVector;

        private int lineIndex;

        private Point cmdBasePoint;
        private Point cmdBaseVector;

        public ModifyLineOfWire()
        {
            // Both automatic wiring hidden-line update flags are turned on for this command,
            // during editing as well.
            this.EnabledUpdateAutoWiringHiddenLine = true;
            this.EnabledUpdateAutoWiringHiddenLineInEdit = true;
        }

        /// <summary>
        /// Expects args[1] == "TrackerInfo", args[2] as the line index, args[3] as the base point
        /// and args[4] as the base vector. Initialization fails with no selected entities or fewer
        /// than five arguments.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;
            
            DbEntities entities = selectEntity.GetEntities();
            this.entities = entities;
                        
            if (entities.Count <= 0)
            {
                return (false);
            }
            
            if (args.Length < 5)
            {
                return(false);
            }
            
            if (args[1] != "TrackerInfo")
            {
                return(false);
            }
            
            // The same lineIndex is applied to every selected wire in Modify.
            int lineIndex = StringConvert.ToInt32(args[2]);
            this.lineIndex = lineIndex;
                        
            Point basePoint = Point.Parse(args[3]);
            cmdBasePoint = basePoint;

            Point baseVector = Point.Parse(args[4]);
            cmdBaseVector = baseVector;

            selectVector = new SelectVector();
            string panelAnglePitch = "180";
            selectVector.Panel.AnglePitch = panelAnglePitch;
            
            return (true);
        }
        
        public override void OnStart()
        {
            this.OperationMessage = "Specify position of movement of ruled line";
            selectVector.SetBasePoint(this.DrawingMode, cmdBasePoint, cmdBaseVector);
            SelectItem = (SelectItem)selectVector;
        }

        public override void OnEnd()
        {
        }
        
        public override void OnEnter()
        {
        }
        
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is always disabled, so the change is committed only by OnSelectVector.
            status.Enabled = false;
        }

        public override void OnBack()
        {
            this.ReSelectOnEnd = true;
            this.CommandEnd();
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        public override void OnMoveVector(SelectedVector tempItem)
        {
            // Cancelling first keeps each preview relative to the original geometry instead of
            // adding up the moves.
            this.CancelUpdateEntities();
            Modify(entities, tempItem);
            this.SetRedrawRubber();
        }

        public override void OnLeaveVector()
        {
            this.CancelUpdateEntities();
            this.SetRedrawRubber();
        } 
            
        public override void OnSelectVector(SelectedVector item)
        {
            this.FlushUpdateEntities();
            this.CommandEnd();
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
        }
        
        /// <summary>
        /// Non-wire entities in the selection are skipped in both passes.
        /// </summary>
        private void Modify(DbEntities entities, SelectedVector selectedItem)
        {
            foreach (DbEntity entity in entities.Values)
            {
                ElectricWire wire = entity as ElectricWire;
                if (wire != null)
                {
                    // Each wire gets the dragged vector, the stored segment index, true and the
                    // viewport the vector was picked in.
                    wire.MoveLine(selectedItem.Vector, lineIndex, true, selectedItem.Viewport);
                }
            }
            // Hidden-line marks are updated in a separate pass, after every selected wire has been
            // moved.
            foreach (DbEntity entity in entities.Values)
            {
                ElectricWire wire = entity as ElectricWire;
                if (wire != null)
                {
                    wire.UpdateHiddenLineMarks();
                }
            }
        }
    }
}
