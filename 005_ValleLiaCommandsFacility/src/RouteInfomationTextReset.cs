/*
 * Resets the placement of the selected RouteInfomationText entities and splits texts with several
 * lead lines into one text per lead line. OnInitialize needs an existing selection. OnStart makes
 * it the active selection, and OnSelectChangedEntity does the work. A text with a direct link
 * (LinkID > 0) gets its alignment chosen from the linked facility entity and its offsets cleared.
 * A text with exactly one lead line to a non-route entity has its layout reset in place. Every
 * other text goes to BreakRouteInfomation. Changes are then flushed, the selection is cleared and
 * the command ends.
 */
using System;

using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Drawing.Text;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 文字の位置リセット
    /// </summary>
    public class RouteInfomationTextReset : Command
    {
        /// <summary>
        /// 選択エンティティ
        /// </summary>
        private SelectEntity selectEntity;

        /// <summary>
        /// コマンドステータス
        /// </summary>
        /// <param name="selectEntity"></param>
        /// <param name="status"></param>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // Exists is always set. Enabled needs at least one selected RouteInfomationText, and
            // the is-check here also accepts derived types.
            status.Exists = true;
            status.Enabled = false;
            for (int i = 0; i < selectEntity.Count; i++)
            {
                if (selectEntity[i].Entity is Entities.Facility.RouteInfomationText)
                {
                    status.Enabled = true;
                    break;
                }
            }
        }
        
        /// <summary>
        /// コマンド開始時の処理
        /// </summary>
        /// <param name="cmd">処理中のコマンド</param>
        /// <param name="args">起動時に渡された引数</param>
        /// <param name="selectEntity">選択状態の部材</param>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.ObjectStart = selectEntity.Count > 0;
            if (!this.ObjectStart)
            {
                return false;
            }
            this.selectEntity = selectEntity;
            return true;
        }

        /// <summary>
        /// コマンド開始直後の処理
        /// </summary>
        public override void OnStart()
        {
            this.OperationMessage = "位置をリセットするサイズ記入文字を指定します";
            this.SelectItem = selectEntity;
        }

        /// <summary>
        /// コマンド終了時の処理
        /// </summary>
        public override void OnEnd()
        {
            this.selectEntity.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// エンティティが選択された時の判定処理
        /// </summary>
        /// <param name="entity">選択されたエンティティ</param>
        /// <returns>選択を処理に使用するかの結果</returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Exact type checks: RouteInfomationText and BlinkPartitionText are accepted into the
            // selection, and every other type is ignored.
            if (entity.GetType() == typeof(Entities.Facility.RouteInfomationText) || entity.GetType() == typeof(Entities.Facility.BlinkPartitionText))
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 必須項目入力後の項目移動などへの対応
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            // An empty selection leaves everything untouched and the command keeps running.
            if (this.selectEntity.Count == 0)
            {
                return;
            }
            ValleLia.Entities.Facility.RouteInfomationText info;
            foreach (ValleLia.Databases.DbEntity db in this.selectEntity.GetEntities().Values)
            {
                info = db as ValleLia.Entities.Facility.RouteInfomationText;
                if (info != null)
                {
                    if (info.LinkID > 0)
                    {
                        //ガス管(ValleLia.Entities.Facility.Duct)は管の中心
                        Entities.Facility.FacilityEntity link = this.FindEntity(info.ExternalLinkID, info.LinkID) as Entities.Facility.FacilityEntity;
                        // Alignment choice works as follows. A route that is not a Duct gets Top,
                        // unless it is electric and neither an ElPipe nor an ElCablePipe, in which
                        // case it gets Center. A Duct route gets Center. A missing or non-route
                        // link gets Bottom.
                        bool routeMiddle = false;
                        bool routeTop = false;
                        if (link != null && link.IsRoute())
                        {
                            if (!(link.GetType() == typeof(ValleLia.Entities.Facility.Duct)))
                            {
                                if (!link.IsElectric() || link.IsElPipe() || link.IsElCablePipe()) { routeTop = true; }
                                else { routeMiddle = true; }
                            }
                            else
                            {
                                routeMiddle = true;
                            }
                        }
                        if (routeTop)
                        {
                            info.BaseAlignment = Alignment.Top;
                        }
                        else if (routeMiddle)
                        {
                            info.BaseAlignment = Alignment.Center;
                        }
                        else
                        {
                            info.BaseAlignment = Alignment.Bottom;
                        }
                        // Unlocks the position and clears the offsets and the drawn line so the
                        // text is laid out afresh, then links it again to the same entity.
                        info.TextPositionLocked = false;
                        info.Offset = ValleLia.Math.Point.Empty;
                        info.ResetLeadLineOffset();
                        info.HaveLine = false;
                        info.SetRouteLink(info.ExternalLinkID, info.LinkID);
                    }
                    //続線を再分割する
                    else if(info.LeadLineEntIDs != null && info.LeadLineEntIDs.Count == 1)
                    {
                        Entities.Entity baseLink = this.FindEntity(info.ExternalLeadLineEntIDs[0], info.LeadLineEntIDs[0]) as Entities.Entity;
                        if(baseLink != null)
                        {
                            Entities.Facility.FacilityEntity baseFacility = baseLink as Entities.Facility.FacilityEntity;
                            Entities.IRoute baseRoute = baseLink as Entities.IRoute;
                            // && binds tighter than ||, so this reads as (a facility that is a
                            // route) or (any IRoute). Either case sends the text to
                            // BreakRouteInfomation.
                            if (baseFacility != null && baseFacility.IsRoute() || baseRoute != null)
                            {
                                BreakRouteInfomation(info);
                            }
                            else
                            {
                                // A single lead line to a non-route entity is not split. The text
                                // keeps its link and gets bottom alignment, cleared offsets and
                                // automatic adjustment.
                                info.HaveLine = false;
                                info.BaseAlignment = Alignment.Bottom;
                                info.TextPositionLocked = false;
                                info.Offset = ValleLia.Math.Point.Empty;
                                info.ResetLeadLineOffset();
                                info.UpdateRouteData();
                                info.UpdateAlignment();
                                info.AutoAdjustment = true;
                                //BlinkPartitionTextはオプション設定された値を使用する
                                Entities.Facility.BlinkPartitionText blink = db as Entities.Facility.BlinkPartitionText;
                                // For a BlinkPartitionText, the partition offsets are cleared too,
                                // so the option-defined values apply.
                                if(blink != null) { blink.ClearBlinkPartitionOffsets(); }
                            }
                        }
                    }
                    else
                    {
                        // Texts with no direct link and zero or several lead lines arrive here.
                        // BreakRouteInfomation ignores those with no lead lines.
                        BreakRouteInfomation(info);
                    }
                }
            }
            this.Invalidate();
            // One flush commits every alignment reset, new replica and deletion made in the loop.
            this.FlushUpdateEntities();
            this.selectEntity.Clear();
            if (this.ObjectStart)
            {
                this.CommandEnd();
            }
        }
        /// <summary>
        /// Replaces a text that has no direct link with one new text per lead line, then deletes
        /// the original. Lead lines are taken from the end: with LeadLineEntIDs [10, 11, 12],
        /// replicas are made for 12, then 11, then 10. Each pass removes the last entry from both
        /// ID lists, so the loop stops when LeadLineEntIDs is empty. The two lists are trimmed in
        /// step and must start with equal lengths.
        /// </summary>
        private void BreakRouteInfomation(ValleLia.Entities.Facility.RouteInfomationText info)
        {
            //続線を再分割する
            if (info != null && info.LinkID == 0 && info.LeadLineEntIDs != null && info.LeadLineEntIDs.Count > 0)
            {
                // The backup is taken before the lead-line lists are emptied.
                info.Backup();
                while (info.LeadLineEntIDs.Count > 0)
                {
                    ValleLia.Entities.Facility.RouteInfomationText replica = this.CreateEntity(info) as ValleLia.Entities.Facility.RouteInfomationText;
                    int i = info.LeadLineEntIDs.Count - 1;
                    // This lookup by the current lead-line ID runs before the replica's ID lists
                    // and OriginFormats are cleared on the following lines.
                    replica.OriginFormat = replica.get_OriginFormat(info.LeadLineEntIDs[i]);
                    replica.ExternalLeadLineEntIDs.Clear();
                    replica.LeadLineEntIDs.Clear();
                    if (replica.OriginFormats != null) { replica.OriginFormats.Clear(); }
                    replica.TextPositionLocked = false;
                    replica.HaveLine = false;
                    int id_pos = info.LeadLineEntIDs.Count - 1,
                    ex_pos = info.ExternalLeadLineEntIDs.Count - 1;
                    // Each replica links only to the lead line being split off.
                    replica.SetRouteLink(info.ExternalLeadLineEntIDs[ex_pos], info.LeadLineEntIDs[id_pos]);
                    replica.UpdateAlignment();
                    replica.AutoAdjustment = true;

                    // Fabricate and cell-number texts keep their layer. Others take it from the
                    // link: UpdateLayer for a lead line with external ID 0, otherwise the layer
                    // found for the external entity. A lookup result of 0 is ignored.
                    if (!replica.IsFabricateText() && !replica.IsCellNumberText())
                    {
                        if (info.ExternalLeadLineEntIDs[ex_pos] == 0) { replica.UpdateLayer(); }
                        else
                        {
                            int link_pos = info.LeadLineEntIDs.Count - 1;
                            int external_link = info.ExternalLeadLineEntIDs.Count - 1;
                            uint layerID = this.GetLayerIDBasedExternalEntityLayer(info.ExternalLeadLineEntIDs[external_link], info.LeadLineEntIDs[link_pos]);
                            if (layerID != (uint)0) { replica.LayerID = layerID; }
                        }
                    }
                    replica.Offset = ValleLia.Math.Point.Empty;
                    replica.ResetLeadLineOffset();
                    int external = info.ExternalLeadLineEntIDs.Count - 1;
                    info.ExternalLeadLineEntIDs.RemoveAt(external);
                    int lead = info.LeadLineEntIDs.Count - 1;
                    info.LeadLineEntIDs.RemoveAt(lead);
                }
                // The original is deleted once each of its lead lines has its own text.
                info.Delete();
            }
            GC.KeepAlive(this);
        }
    }
}
