/*
 * Adds a section mark to vertical pipes picked in a viewport. Every completed selection change
 * applies the mark, redraws and clears the selection so the next pick starts empty. Enter runs the
 * same pass on whatever is still selected and then ends the command. SetSectionMark resolves each
 * pick to one pipe of its straight route and records the mark under that viewport's ID.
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
    public class SectionMarkCreate : Command
    {
        private SelectEntity selectEntity;
        private Databases.DbEntities entities;

        public SectionMarkCreate()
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

            OperationMessage = "断面記号を追加する竪管を指定します";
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
            // This is an exact type match, so classes derived from Pipe are refused along with
            // unrelated entities.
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
            // Nothing is marked when the selection returns no entity collection.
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

                // This starts below any real value, so the first route pipe always replaces the
                // picked one. The strict comparison keeps the earliest of equal values, and a
                // route with no Pipe in it leaves the picked pipe as the target.
                double val = double.MinValue;
                foreach (var value in entity.GetRouteStraight(sen.Viewport).Values)
                {
                    var p = value as Entities.Facility.Pipe;
                    if (p == null)
                        continue;

                    var bp = p.BasePoint;
                    // The route pipes are ranked by the value ComponentsOfVector returns for each
                    // base point against the viewport normal, and the highest one wins.
                    var valP = bp.ComponentsOfVector(normal);

                    if (val < valP)
                    {
                        val = valP;
                        entity = p;
                    }
                }

                entity.AddPipeSectionMarkViews(sen.Viewport.ID);
            }

            GC.KeepAlive(this);
        }
    }
}
