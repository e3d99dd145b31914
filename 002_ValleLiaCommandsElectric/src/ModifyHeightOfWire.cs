/*
 * Moves the selected electric wires, and the selected facilities for which IsEndOfUse holds, to a
 * new height that the user drags with a vector selector. The base point and vector come from
 * command arguments tagged "TrackerInfo". Each mouse move cancels the last preview and re-applies
 * Modify, and selecting the vector flushes the change and ends the command.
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
    public class ModifyHeightOfWire : Command
    {
        private SelectEntity selectEntity;
        private DbEntities entities;

        private SelectVector selectVector;

        private Point cmdBasePoint;
        private Point cmdBaseVector;

        public ModifyHeightOfWire()
        {
        }

        /// <summary>
        /// Expects args[1] == "TrackerInfo", args[2] as the base point and args[3] as the base
        /// vector. Initialization fails with an empty selection or fewer than four arguments.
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

            if (args.Length < 4)
            {
                return(false);
            }

            if (args[1] != "TrackerInfo")
            {
                return(false);
            }
    
            Point basePoint = Point.Parse(args[2]);
            cmdBasePoint = basePoint;

            Point baseVector = Point.Parse(args[3]);
            cmdBaseVector = baseVector;

            selectVector = new SelectVector();
            // The vector selector's angle pitch is set as the text "180".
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
            // Enter is always disabled, so only picking a vector can commit.
            status.Enabled = false;
        }

        public override void OnBack()
        {
            // Back ends the command without flushing and asks for the selection to be restored.
            this.ReSelectOnEnd = true;
            this.CommandEnd();
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        public override void OnMoveVector(SelectedVector tempItem)
        {
            // Each move cancels the previous preview first, so Modify always starts from the
            // unmodified entities.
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
        
        private void Modify(DbEntities entities, SelectedVector selectedItem)
        {
            ElectricWire wire = null;
            foreach (DbEntity entity in entities.Values)
            {
                wire = entity as ElectricWire;
                if (wire != null)
                {
                    // The wire's offset from zero to its base floor is taken away from the picked
                    // Z. For example, HeightFromZero 3500 and HeightFromBaseFloor 500 give 3000,
                    // and a pointer Z of 4000 calls MoveHeight(1000).
                    double height = wire.HeightFromZero - wire.HeightFromBaseFloor;
                    wire.MoveHeight(selectedItem.Point.Z - height);
                }
            }

            FacilityEntity facility = null;
            // A second pass sets HeightFromZero to the raw picked Z, with no floor offset, for
            // facilities whose IsEndOfUse is true.
            foreach (DbEntity entity in entities.Values)
            {
                facility = entity as FacilityEntity;
                if ((facility != null) && (facility.IsEndOfUse() == true))
                {
                    facility.HeightFromZero = selectedItem.Point.Z;
                }
            }
        }
    }
}
