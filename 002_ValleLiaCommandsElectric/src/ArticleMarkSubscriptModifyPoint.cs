/*
 * Drags the subscript of one article mark on the selected electric wires to a picked point.
 * OnInitialize needs a non-empty selection and arguments with "TrackerInfo" at index 1 and the
 * mark ID at index 2, and then builds the point selector and the display-type panel. While the
 * pointer moves, pending updates are cancelled and the offset is applied again; leaving the point
 * cancels them, and choosing a point flushes them and ends the command. The panel's OnlyView
 * setting decides whether only the picked viewport or every viewport gets the new offset.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Electric
{
    public class ArticleMarkSubscriptModifyPoint : Command
    {
        SelectEntity selectEntity;
        SelectPoint selectPoint;
        DbEntities entities;
        /// <summary>
        /// Mark ID parsed from args[2] in OnInitialize and used by every subscript lookup and
        /// update.
        /// </summary>
        Int16 markID;

        ArticleMarkDispTypePanel panelDispType;

        public ArticleMarkSubscriptModifyPoint()
            : base()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;

            DbEntities entities = selectEntity.GetEntities();
            this.entities = entities;
            if (entities.Count <= 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Checked before args[1] and args[2] are read.
            if (args.Length < 3)
            {
                return false;
            }
            if (args[1] != "TrackerInfo")
            {
                GC.KeepAlive(this);
                return false;
            }
            this.markID = StringConvert.ToInt16(args[2]);

            this.selectPoint = new SelectPoint();
            this.panelDispType = new ArticleMarkDispTypePanel(this);
            this.AddPanel(this.panelDispType, 20);
                                  
            return true;
        }

        public override void OnStart()
        {
            this.SelectItem = this.selectPoint;
            this.selectPoint.SetBasePoint();
            GC.KeepAlive(this);
        }

        public override void OnEnd()
        {
        }

        public override void OnEnter()
        {
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = false;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ReSelectOnEnd is set before CommandEnd so it is in place when the command ends.
        /// </summary>
        public override void OnBack()
        {
            ReSelectOnEnd = true;
            this.CommandEnd();
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Pending updates from the previous move are discarded first, so the new offset replaces
        /// the last one instead of being applied on top of it.
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            this.CancelUpdateEntities();

            this.Modify(this.entities, tempItem);
        }

        public override void OnLeavePoint()
        {
            this.CancelUpdateEntities();
        }

        public override void OnSelectChangedPoint()
        {
            this.FlushUpdateEntities();
            this.CommandEnd();
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
            ContextPanel contextPanel = new ContextPanel();

            // The context menu gets its own panel, initialised from the command's panel.
            ArticleMarkDispTypePanel panelDispType = new ArticleMarkDispTypePanel(this);
            panelDispType.InitContextPanel(this.panelDispType);

            contextPanel.AddControl(panelDispType);
            contextForm.Panel = contextPanel;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// The offset is the picked point minus the current subscript point, e.g. (10,5) - (7,5) =
        /// (3,0). It is reversed when the mark's subscript is reversed, then multiplied by a plane
        /// matrix built from the numerate and denominate points, so the stored offset is expressed
        /// in the mark's own axes.
        /// </summary>
        private void Modify(ElectricWire entity, SelectedPoint selectedItem)
        {
            if (entity == null)
            {
                GC.KeepAlive(this);
                return;
            }

            if (selectedItem == null)
            {
                GC.KeepAlive(this);
                return;
            }
            Point tempDstPoint = selectedItem.Point;

            Point orgSubscriptPoint;
            Point denominatePoint = default(Point);
            Point numeratePoint = default(Point);
            bool existSubscriptLine = false;
            orgSubscriptPoint = entity.GetArticleMarkPoint(selectedItem.Viewport, this.markID, ref denominatePoint, ref numeratePoint, ref existSubscriptLine);
            Point tempOffset = tempDstPoint - orgSubscriptPoint;
            if (entity.get_ArticleMarkSubscriptReverse(this.markID))
                tempOffset.Reverse();

            Matrix toPlane = Matrix.ToPlane(numeratePoint, denominatePoint);

            tempOffset *= toPlane;

            if (this.panelDispType.OnlyView)
            {
                entity.SetArticleMarkSubscriptOffset(selectedItem.Viewport, this.markID, tempOffset);
            }
            else
            {
                foreach (Viewport viewport in this.Viewports.Values)
                {
                    entity.SetArticleMarkSubscriptOffset(viewport, this.markID, tempOffset);
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Entities that are not ElectricWire become null through "as" and are skipped by the null
        /// check in the other overload.
        /// </summary>
        private void Modify(DbEntities entities, SelectedPoint selectedItem)
        {
            foreach (DbEntity entity in entities.Values)
            {
                Modify(entity as ElectricWire, selectedItem);
            }
        }
    }
}
