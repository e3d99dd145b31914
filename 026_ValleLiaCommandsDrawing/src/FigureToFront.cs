/*
 * Brings selected images to the front. Initialization needs a non-empty selection, and OnStart
 * shows it as the command's selection. OnEnter sets each selected image's arrangement type to
 * Front, flushes the change and ends the command.
 */
using System;
using ValleLia.Commands;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Databases;

namespace ValleLia.Commands.Drawing
{
    public class FigureToFront : Command
    {
        SelectEntity selectEntity;

        public FigureToFront()
        { }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // ObjectStart records that the command began with a selection; with none,
            // initialization fails.
            ObjectStart = (selectEntity.Count > 0);
            
            if (ObjectStart == false) return false;

            this.selectEntity = selectEntity;
           
            return true;
        }

        public override void OnStart()
        {
            SelectItem = selectEntity;
        }

        public override void OnEnd()
        {
            selectEntity.Clear();
            GC.KeepAlive(this);
        }

        public override void OnEnter()
        { 
            if (selectEntity.Count > 0)
            {
                foreach (var dbEntity in selectEntity.GetEntities())
                {
                    // Selected entities that are not images are ignored.
                    ValleLia.Entities.General.Image image = dbEntity as ValleLia.Entities.General.Image;
                    if (image != null)
                    {
                        image.SetArrangementType(ValleLia.Entities.General.Image.ArrangementTypes.Front);
                    }
                }
                selectEntity.Clear();
                FlushUpdateEntities();
            }
            if (ObjectStart == true)
            {
                CommandEnd();
            }
        }
    }
}
