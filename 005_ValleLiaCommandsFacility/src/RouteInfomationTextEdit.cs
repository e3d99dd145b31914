/*
 * Edits the format string and base-floor name of an existing RouteInfomationText through a
 * RouteInfomationTextCreateContentPanel. OnInitialize looks only at the first selected entity. It
 * rejects empty selections, fabricate, cell-number, circuit-number and blink-partition texts, and
 * link categories it does not map. It then picks the panel type from the linked entity's category
 * and loads the current values into the panel. OnStart hooks the panel events, so OnInitialize
 * must succeed first. When the panel raises TextChanged, EditText copies the panel values onto
 * every RouteInfomationText in the selection, the change is flushed and the command ends.
 */
using System;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 引き出し線のある文字列を編集
    /// </summary>
    public class RouteInfomationTextEdit : Command
    {
        /// <summary>
        /// Selection passed to OnInitialize. EditText walks all of its entities, not just the first
        /// one used to build the panel.
        /// </summary>
        SelectEntity selectEntity;
        //Entities
        DbEntities entities;

        //SelectPoint
        SelectPoint selectPoint;
        //SelectEntity
        SelectEntity selectLinkEntity;
        //書式反映の為の選択処理モード
        bool IsSelectEntity;

        ValleLia.Entities.Facility.RouteInfomationText entity;
        /// <summary>
        /// Created in OnInitialize only after every check passes, so it stays null when
        /// OnInitialize returns false. OnOptionSettingsChanged guards for that.
        /// </summary>
        RouteInfomationTextCreateContentPanel panel;

        /// <summary>
        /// コマンドステータス
        /// </summary>
        /// <param name="selectEntity"></param>
        /// <param name="status"></param>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // Enabled as soon as one selected entity is exactly RouteInfomationText. The GetType
            // comparison excludes derived types, unlike the is-checks in the reset and update
            // commands. Null entities are skipped.
            status.Enabled = false;
            if (selectEntity.Count > 0)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    if (selectEntity[i].Entity != null && selectEntity[i].Entity.GetType() == typeof(Entities.Facility.RouteInfomationText))
                    {
                        status.Enabled = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 引き出し線のリンク設定処理
        /// </summary>
        /// <param name="sender">操作を行ったオブジェクト</param>
        /// <param name="e">イベント・データ</param>
        private void LinkButtonClicked(object sender, EventArgs e)
        {
            // Switches to link-selection mode. The link selector becomes the active selection and
            // starts empty, and OnEnter later leaves the mode.
            IsSelectEntity = true;
            this.OperationMessage = "リンクする要素を選択します。";
            this.SelectItem = selectLinkEntity;
            selectLinkEntity.Clear();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// パネルからのパラメータ更新処理
        /// </summary>
        /// <param name="sender">操作を行ったオブジェクト</param>
        /// <param name="e">イベント・データ</param>
        private void LinkParameterClicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Panel edits are applied, committed with FlushUpdateEntities, and the command ends, so
        /// each TextChanged finishes one edit. The flush must come before CommandEnd because OnEnd
        /// cancels anything not yet flushed.
        /// </summary>
        private void TextChanged(object sender, EventArgs e)
        {
            // 内容更新
            EditText();
            this.FlushUpdateEntities();
            this.CommandEnd();
        }

        private void CommandEnd(object sender, EventArgs e)
        {
            this.CommandEnd();
        }

        /// <summary>
        /// 指定した引き出し線のある文字列の更新
        /// </summary>
        public void EditText()
        {
            ValleLia.Entities.Facility.RouteInfomationText target;
            // Writes the same panel values to each RouteInfomationText in the selection. Other
            // entity types are skipped by the as-cast.
            foreach(DbEntity entity in this.selectEntity.GetEntities().Values)
            {
                target = entity as ValleLia.Entities.Facility.RouteInfomationText;
                if(target != null)
                {
                    target.CustomizedBaseFloorName = panel.BaseFloorName;
                    target.OriginFormat = panel.StringFormat;
                }
            }
            this.Invalidate();
        }

        /// <summary>
        /// コマンド開始時の処理
        /// </summary>
        /// <param name="cmd">処理中のコマンド</param>
        /// <param name="args">起動時に渡された引数</param>
        /// <param name="selectEntity">選択状態の部材</param>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;
            entities = selectEntity.GetEntities();

            // ObjectStart records that the command began with a selection, and OnEnd then keeps
            // that selection instead of clearing it.
            this.ObjectStart = selectEntity.Count > 0;

            if (selectEntity.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            ValleLia.Entities.Facility.RouteInfomationText target;

            // Only the first selected entity decides whether the command can run and which panel
            // type to build.
            target = selectEntity[0].Entity as ValleLia.Entities.Facility.RouteInfomationText;
            if (target == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            // These text kinds are refused here and also in OnSelectingEntity, so both entry paths
            // accept the same set.
            if (target.IsFabricateText() || target.IsCellNumberText() || target.IsCircuitNumberText() || target.IsBlinkPartitionText())
            {
                GC.KeepAlive(this);
                return false;
            }
            string string_type;

            // Maps the linked entity category to the panel type string. Pipe and FireProtectWater
            // give Pipe, Valve and Device give Machine, Room gives Architecture, and Space gives
            // SpaceAttribute. Any category not listed makes OnInitialize return false.
            ValleLia.Tools.EntityInfo.CategoryTypes category = target.GetLinkedEntityCategoryType();
            if(category == EntityInfo.CategoryTypes.Pipe){ string_type = "Pipe"; }
            else if(category == EntityInfo.CategoryTypes.Duct){ string_type = "Duct"; }
            else if(category == EntityInfo.CategoryTypes.Electric){ string_type = "Electric"; }
            else if(category == EntityInfo.CategoryTypes.Valve || category == EntityInfo.CategoryTypes.Device){ string_type = "Machine"; }
            else if(category == EntityInfo.CategoryTypes.Sleeve){ string_type = "Sleeve"; }
            else if (category == EntityInfo.CategoryTypes.Room) { string_type = "Architecture"; }
            else if (category == EntityInfo.CategoryTypes.FireProtectWater) { string_type = "Pipe"; }
            else if (category == EntityInfo.CategoryTypes.Space) { string_type = "SpaceAttribute"; }
            else if (category == EntityInfo.CategoryTypes.OpFloor)
            {
                // An OpFloor link can only be edited when its base link is an IBeamNumber with
                // EnableBeamNumber set. It then uses the Architecture panel.
                Entities.IBeamNumber beam = target.GetBaseLinkEntity() as Entities.IBeamNumber;
                if (beam == null || !beam.EnableBeamNumber)
                {
                    System.GC.KeepAlive(this);
                    return false;
                }
                string_type = "Architecture"; 
            }
            else { return false; }

            // Electric is narrowed to WiringLength when the base link exists and
            // IsTargetEntityOfWiringLength accepts it. A missing link keeps Electric.
            if (string_type == "Electric")
            {
                ValleLia.Databases.DbEntity link = target.GetBaseLinkEntity();
                if (link != null && IsTargetEntityOfWiringLength(link)) { string_type = "WiringLength"; }
            }

            this.panel = new RouteInfomationTextCreateContentPanel(string_type, this.FloorHeightSetting, Settings, GetCustomPropertyNamesDic());
            this.panel.ForStandPipe = target.ForStandPipe;
            this.panel.Document = this.Document;
            this.panel.EditMode = true;
            this.panel.NoUpdateParameters = true;
            this.AddPanel(this.panel, 20);

            //文字列をエディットボックスにセット
            if (target.IsMultiLink())
            {
                // For a multi-link text, the format shown is the one stored for the first lead
                // line whose ExternalLeadLineEntIDs entry is 0. The loop indexes both lists with
                // the same i, so they are read as parallel. Example: external IDs [7, 0, 0] with
                // lead IDs [20, 21, 22] load get_OriginFormat(21). If every entry is non-zero, the
                // text's own OriginFormat is used.
                bool found = false;
                int n = target.LeadLineEntIDs.Count;
                for (int i = 0; i < n; i++)
                {
                    if (target.ExternalLeadLineEntIDs[i] != 0) { continue; }
                    uint entid = target.LeadLineEntIDs[i];
                    this.panel.StringFormat = target.get_OriginFormat(entid);
                    found = true;
                    break;
                }
                if (!found)
                {
                    this.panel.StringFormat = target.OriginFormat;
                }
            }
            else
            {
                this.panel.StringFormat = target.OriginFormat;
            }
            this.panel.BaseFloorName = target.CustomizedBaseFloorName;

            // The link selector holds one entity at a time and is cleared on entering link mode,
            // on leaving it with Enter, and in OnEnd.
            this.selectLinkEntity = new SelectEntity(); selectLinkEntity.SetSingleSelect();
            this.selectPoint = new SelectPoint();
            return true;
        }

        /// <summary>
        /// コマンド開始直後の処理
        /// </summary>
        public override void OnStart()
        {
            // Needs the panel built in OnInitialize. Because the handlers are attached here, a
            // rejected initialization leaves none attached.
            this.panel.TextChanged += TextChanged;
            this.panel.CommandEnd += CommandEnd;

            this.OperationMessage = "文字を編集します";
            // No selection is active while text is being edited. LinkButtonClicked sets one.
            this.SelectItem = null;
        }

        /// <summary>
        /// コマンド終了時の処理
        /// </summary>
        public override void OnEnd()
        {
            this.selectLinkEntity.Clear();
            // The original selection is kept when the command started from it, and cleared
            // otherwise.
            if (!this.ObjectStart)
            {
                this.selectEntity.Clear();
            }
            // Discards entity changes that were not flushed. Edits already committed by
            // TextChanged or OnEnter stay.
            CancelUpdateEntities();
            this.panel.TextChanged -= TextChanged;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 処理中のモード変更時の処理
        /// </summary>
        public override void OnModeChanged()
        {
            //入力値設定待機中に座標スナップモードの変更があったらキャンセル
            if (this.entity != null)
            {
                CancelUpdateEntities();
                this.entity = null;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Enterキーが押された時の処理
        /// </summary>
        public override void OnEnter()
        {
            // In link mode, Enter reapplies the panel values and returns to text editing without
            // ending the command. Otherwise it commits and ends.
            if (IsSelectEntity)
            {
                this.EditText();
                this.OperationMessage = "文字を編集します";
                selectLinkEntity.Clear();
                IsSelectEntity = false;
            }
            else
            {
                this.FlushUpdateEntities();
                this.CommandEnd();
            }
        }

        /// <summary>
        /// Enterキーのステータス更新
        /// </summary>
        /// <param name="status">Enterキーのステータス（Buttonと同期）</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = IsSelectEntity;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 戻るキーが押された時の処理
        /// </summary>
        public override void OnBack()
        {
            // Back undoes the last flushed update while any exist. When there are none, it ends
            // the command and asks for reselection.
            if (this.FlushCount > 0)
            {
                this.Undo();
            }
            else
            {
                this.ReSelectOnEnd = true;
                this.CommandEnd();
            }
        }

        /// <summary>
        /// 戻るキーのステータス更新
        /// </summary>
        /// <param name="status">戻るキーのステータス</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンテキスト上の項目が選択された時の処理
        /// </summary>
        /// <param name="contextForm">操作を行ったコンテキストの項目インスタンス</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
        }
        /// <summary>
        /// Context menu handler that behaves exactly like the Enter key.
        /// </summary>
        public void ClickContextMenuItem(object sender, EventArgs e)
        {
            this.OnEnter();
        }

        /// <summary>
        /// カーソル移動時の処理（スナップ系処理でエンティティとの接触があった時などにも発動する）
        /// </summary>
        /// <param name="tempItem">選択された項目</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
        }

        /// <summary>
        /// カーソル移動が終了した時の処理
        /// </summary>
        public override void OnLeavePoint()
        {
        }

        /// <summary>
        /// 必須項目入力後の座標移動などへの対応
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // A changed point selection ends the command without flushing, so OnEnd cancels any
            // pending changes.
            this.CommandEnd();
        }

        /// <summary>
        /// 必須項目入力後の項目移動などへの対応
        /// </summary>
        public override void OnSelectChangedEntity()
        {
        }

        /// <summary>
        /// エンティティが選択された時の判定処理
        /// </summary>
        /// <param name="entity">選択されたエンティティ</param>
        /// <returns>選択を処理に使用するかの結果</returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Accepts only an exact RouteInfomationText that is none of the kinds OnInitialize
            // rejects.
            if (entity.GetType() == typeof(Entities.Facility.RouteInfomationText))
            {
                Entities.Facility.RouteInfomationText text = (Entities.Facility.RouteInfomationText)entity;

                if (!text.IsFabricateText() && !text.IsCellNumberText() && !text.IsCircuitNumberText() && !text.IsBlinkPartitionText())
                {
                    return true;
                }
                GC.KeepAlive(this);
            }
            return false;
        }

        /// <summary>
        /// オプション設定後の処理
        /// </summary>
        public override void OnOptionSettingsChanged()
        {
            // The panel is read into a local and checked for null, because it stays null when
            // OnInitialize returned before creating it.
            RouteInfomationTextCreateContentPanel p = this.panel;
            if (p != null)
            {
                p.OnOptionSettingsChanged();
            }
            GC.KeepAlive(this);
        }

        public void EditTextEnd()
        {
            this.CommandEnd();
        }
    }
}
