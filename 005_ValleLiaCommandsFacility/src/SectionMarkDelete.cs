/*
 * Removes the section mark from vertical pipes picked in a viewport. Each completed selection
 * change removes the mark at once, redraws and empties the selection for the next pick. Enter
 * repeats the pass on what is left and ends the command. The target pipe of each pick is resolved
 * exactly as in SectionMarkCreate, so a removal reaches the same pipe a creation marked.
 */
using System;
using ValleLia.Shading;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Commands;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;

namespace ValleLia.Commands.Facility
{
    public class SectionMarkDelete : Command
    {
        private SelectEntity selectEntity;
        private Databases.DbEntities entities;

        public SectionMarkDelete()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;
            return true;
        }

        public override void OnStart()
        {
            if (Application.get_Debug("ラバー色表示"))
                RubberColorInRubberEntities = true;

            OperationMessage = "断面記号を削除する竪管を指定します";
            SelectItem = selectEntity;
        }

        public override void OnEnd()
        {
            selectEntity.Clear();
            GC.KeepAlive(this);
        }

        public override void OnModeChanged()
        {
            selectEntity.Clear();
            GC.KeepAlive(this);
        }

        public override void OnEnter()
        {
            SetSectionMark();
            FlushUpdateEntities();
            Invalidate();
            CommandEnd();
        }

        public override bool OnSelectingEntity(Databases.DbEntity entity)
        {
            // Only the exact Pipe type passes; subclasses of Pipe are rejected too.
            if (entity.GetType() == typeof(Entities.Facility.Pipe))
            {
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        public override void OnSelectChangedEntity()
        {
            SetSectionMark();
            FlushUpdateEntities();
            Invalidate();
            selectEntity.Clear();

            GC.KeepAlive(this);
        }

        private void SetSectionMark()
        {
            // Without an entity collection on the selection there is nothing to remove.
            if (selectEntity.GetEntities() == null)
            {
                GC.KeepAlive(this);
                return;
            }

            foreach (var sen in selectEntity.Items)
            {
                var entity = sen.Entity as Entities.Facility.Pipe;
                if (entity == null)
                    continue;
                if (sen.Viewport == null)
                    continue;

                var normal = sen.Viewport.Normal;

                // The first route pipe always beats this start value. Among equal values the
                // earliest pipe is kept, and if the route yields no Pipe, the picked pipe itself
                // loses the mark.
                double val = double.MinValue;
                foreach (var value in entity.GetRouteStraight(sen.Viewport).Values)
                {
                    var p = value as Entities.Facility.Pipe;
                    if (p == null)
                        continue;

                    var bp = p.BasePoint;
                    // The pipe whose base point gives the largest value along the viewport normal
                    // is the one whose mark is removed.
                    var valP = bp.ComponentsOfVector(normal);

                    if (val < valP)
                    {
                        val = valP;
                        entity = p;
                    }
                }

                entity.RemovePipeSectionMarkViews(sen.Viewport.ID);
            }

            GC.KeepAlive(this);
        }
    }
}
