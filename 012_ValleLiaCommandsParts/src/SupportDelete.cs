/*
 * Deletes the Support entities the user picks, optionally reselecting the supports next to them.
 * Whenever the selection changes, OnSelectChangedEntity deletes it tentatively and draws weight
 * and distance previews for the neighboring supports. It then cancels the updates, so the model
 * keeps nothing. OnEnter performs the deletion for real, runs reselection if the mode panel asks
 * for it, and flushes. OnBack undoes the last flushed step, or ends the command when nothing has
 * been flushed. The neighbor list found during the preview is shared with
 * CheckSupportNeighborInfoEnabled.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
    public class SupportDelete : SupportCommonCommand
    {
        //-------------------------------------------------------------------------
        // member var
        //-------------------------------------------------------------------------
        private SupportCommonModePanel supportCommonModePanel = null;
        /// <summary>
        /// Callback-mode selection owned by this command; it is cleared after each deletion, on a
        /// mode change and at the end.
        /// </summary>
        private SelectEntity supportSelectEntity = null;

        /// <summary>
        /// Supports near the current selection. OnSelectChangedEntity sets it and
        /// CheckSupportNeighborInfoEnabled reads it, so the check holds only after a preview has
        /// filled it.
        /// </summary>
        private DbEntities neighborSupport;

        //-------------------------------------------------------------------------
        // constructor
        //-------------------------------------------------------------------------
        public SupportDelete() {}

        //-------------------------------------------------------------------------
        // methods
        //-------------------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The incoming selection is cleared so the command starts empty; picking goes through
            // its own supportSelectEntity.
            selectEntity.Clear();

            base.OnInitialize(cmd, args, selectEntity);

            // args[0] becomes the panel key, which OnShownContextForm reuses for the context-form
            // copy.
            supportCommonModePanel = new SupportCommonModePanel(args[0], false, false);
           
            this.AddPanel(supportCommonModePanel, 20);
            this.supportSelectEntity = new SelectEntity();
            this.supportSelectEntity.SelectMode = SelectEntity.SelectModeFlags.CallBack;
            
            return true;
        }

        public override void OnStart()
        {
            this.SelectItem = this.supportSelectEntity;
            this.OperationMessage = "削除する支持部材を選択してください";
        }

        public override void OnEnd()
        {
            this.ClearRubberItem();
            this.supportSelectEntity.Clear();
            base.OnEnd();
        }

        public override void OnEnter()
        {
            DbEntities entities = this.supportSelectEntity.GetEntities();
            // Enter with nothing selected ends the command instead of deleting.
            if (entities.Count == 0)
            {
                base.CommandEnd();
                return;
            }
            // The preview graphics are removed before the real deletion changes the entities they
            // show.
            this.ClearRubberItem();

            DeleteSupportAndReselection(entities);

            // The flush is what lets OnBack undo this step instead of ending the command.
            base.FlushUpdateEntities();
            SetErrorMessageOfReselection();
            this.supportSelectEntity.Clear();
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        public override void OnBack()
        {
            // Nothing flushed means nothing to undo, so Back leaves the command.
            if (base.FlushCount == 0)
            {
                base.CommandEnd();
                return;
            }
            base.Undo();
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        public override void OnModeChanged()
        {
            this.ClearRubberItem();
            this.supportSelectEntity.Clear();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnSelectingEntity(DbEntity dbentity)
        {
            // Exact type match, so only Support itself is selectable and types derived from it are
            // not.
            return dbentity.GetType() == typeof(Support);
        }

        public override void OnSelectChangedEntity()
        {
            this.ClearRubberItem();

            DbEntities entity = this.supportSelectEntity.GetEntities();
            if (entity.Count == 0)
            {
                return;
            }
            // Neighbors are gathered before the deletion, while the selected supports still exist.
            neighborSupport = GetNeighborSupport(entity);
            this.DeleteEntities(entity);

            var routeEntitiesDic = new System.Collections.Generic.Dictionary<ContainerNode, Tuple<bool, ValleLia.Math.Point>>();

            var routeTexts = new System.Collections.Generic.List<ValleLia.Drawing.RubberOfRouteText>();
            var distanceTexts = new System.Collections.Generic.List<ValleLia.Drawing.RubberOfRouteText>();
            var weightTexts = new System.Collections.Generic.List<Databases.PartsAlignmentInfo>();
            var reselectMsgTexts = new System.Collections.Generic.List<Databases.PartsAlignmentInfo>();

            foreach (DbEntity neighborEntity in neighborSupport)
            {
                Support support = neighborEntity as Support;
                if (support == null)
                {
                    continue;
                }
                CreateRubberWeight(routeTexts, weightTexts, reselectMsgTexts, support, this.CurrentViewport);

                // Neighbor info is taken in both directions so that distances can be previewed on
                // either side of the support.
                SupportNeighborInfo info = support.FindSupportNeighborInfo(false, this.supportNeighborSleeveEntitiesByRoute);
                SupportNeighborInfo supportNeighborInfo = support.FindSupportNeighborInfo(true, this.supportNeighborSleeveEntitiesByRoute);
                Tuple<bool, bool> tuple = this.CheckSupportNeighborInfoEnabled(info, supportNeighborInfo);
                // If both sides qualify, distances are drawn for both; otherwise the first side is
                // drawn if it qualifies, and in every other case the reverse side is drawn.
                if (tuple.Item1 && tuple.Item2)
                {
                    this.CreateRubberDistance(null, routeEntitiesDic, distanceTexts, weightTexts, support, info, this.CurrentViewport);
                    this.CreateRubberDistance(null, routeEntitiesDic, distanceTexts, weightTexts, support, supportNeighborInfo, this.CurrentViewport);
                }
                else
                {
                    SupportNeighborInfo info2;
                    if (tuple.Item1)
                    {
                        info2 = info;
                    }
                    else
                    {
                        info2 = supportNeighborInfo;
                    }
                    this.CreateRubberDistance(null, routeEntitiesDic, distanceTexts, weightTexts, support, info2, this.CurrentViewport);
                }
            }
            this.DrawRubberWeightAndDistance(routeEntitiesDic, routeTexts, distanceTexts, weightTexts, reselectMsgTexts, this.CurrentViewport);

            // Cancelling discards the tentative deletion, so the preview leaves the model
            // unchanged; the reselection failure IDs are emptied as well.
            this.CancelUpdateEntities();
            reselectionFailedEntityIDs.Clear();
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context form gets a new panel initialized from the current one, not the live
            // instance.
            SupportCommonModePanel supportCommonModePanel = new SupportCommonModePanel(this.supportCommonModePanel.Key, false, false);
            supportCommonModePanel.InitContextPanel(this.supportCommonModePanel);
            contextForm.Panel = supportCommonModePanel;
        }

        /// <summary>
        /// 支持部材削除後に、近傍の削除対象の支持部材と選択されていない支持部材をdeleteType=2で取得した場合に判定する
        /// </summary>
        /// <param name="supportNeighborInfo">選択された支持部材の指定方向の情報</param>
        /// <param name="supportNeighborInfoReverse">選択された支持部材のsupportNeighborInfo反対方向の情報</param>
        /// <returns>statusがStateOfConnectionSelfの支持部材が選択された支持部材or選択されていない支持部材か判定（選択された支持部材の場合はTrue）</returns>
        private Tuple<bool, bool> CheckSupportNeighborInfoEnabled(SupportNeighborInfo supportNeighborInfo, SupportNeighborInfo supportNeighborInfoReverse)
        {
            // A side qualifies when any of its terminals ends at a neighbor support or has no edge
            // entity (ID 0). Terminals with edge IDs 0 and one not in the list still qualify that
            // side.
            bool containsNeighbor = false;
            bool hasNoEdge = false;
            bool containsNeighborReverse = false;
            bool hasNoEdgeReverse = false;
            foreach (var supportNeighborTerminal in supportNeighborInfo.SupportNeighborTerminals.Values)
            {
                containsNeighbor = (containsNeighbor || this.neighborSupport.Contains(supportNeighborTerminal.EdgeEntityID));
                hasNoEdge = (hasNoEdge || supportNeighborTerminal.EdgeEntityID == 0u);
            }
            foreach (var supportNeighborTerminal2 in supportNeighborInfoReverse.SupportNeighborTerminals.Values)
            {
                containsNeighborReverse = (containsNeighborReverse || this.neighborSupport.Contains(supportNeighborTerminal2.EdgeEntityID));
                hasNoEdgeReverse = (hasNoEdgeReverse || supportNeighborTerminal2.EdgeEntityID == 0u);
            }
            // Item1 is the result for the given direction and Item2 the result for the reverse
            // direction.
            return Tuple.Create<bool, bool>(containsNeighbor || hasNoEdge, containsNeighborReverse || hasNoEdgeReverse);
        }

        private void DeleteSupportAndReselection(DbEntities deleteSupportEntities)
        {
            // Deletion comes first so that reselection works on the supports that remain.
            this.DeleteEntities(deleteSupportEntities);

            // Reselection runs only when the mode panel's Reselection option is on.
            if (supportCommonModePanel.Reselection)
            {
                SupportNeighborReselection(deleteSupportEntities);
            }            
        }
    }
}
