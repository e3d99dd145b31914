/*
 * Command that edits interference positions and their exclusions according to a sub-command read
 * from cmd[3]: turning interferences into InterferenceExclude entities, restoring exclusions as
 * interferences, deleting, swapping the two targets, toggling visibility and resetting exclusion
 * numbers. OnInitialize records the sub-command, the selection and, for a batch, an ID list;
 * OnStart dispatches to one private method, then clears the selection and flushes the changes to
 * the view. Bulk operations over 100 items detach the interference panel's binding source and
 * reattach it with a caption afterwards, and the panel's UsedInterferenceNo counter is kept in
 * step when numbers are issued or reset.
 */
using static ValleLia.Application;

using ValleLia.Databases;

using ValleLia.Entities;

using ValleLia.Entities.Drawing;

using ValleLia.Math;

using ValleLia.Shading;

using ValleLia.Tools;

using System;

using System.Collections.Generic;

using System.Linq;



namespace ValleLia.Commands.Drawing

{

    /// <summary>

    /// 干渉位置編集コマンド

    /// </summary>

    public class InterferenceEdit : Command

    {

        /// <summary>

        /// 引数種別

        /// </summary>

        private string argType;



        /// <summary>

        /// 選択要素

        /// </summary>

        private SelectEntity cmdSelectEntity;



        /// <summary>

        /// 引数に干渉番号リストを渡すバッチ除外追加の場合の干渉ID群

        /// </summary>

        private uint[] interferenceIDsForBatchExcludeAdd;



        /// <summary>

        /// 作図オプションのキー

        /// </summary>

        private const string LayerInitialKey = @"ツール\干渉検査\干渉位置";



        /// <summary>

        /// コンストラクタ

        /// </summary>

        public InterferenceEdit()

        {

        }



        /// <summary>

        /// 初期化

        /// </summary>

        /// <param name="cmd">コマンド</param>

        /// <param name="args">引数</param>

        /// <param name="selectEntity">選択要素</param>

        /// <returns>成否</returns>

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)

        {

            // The sub-command sits at cmd[3], so fewer than four elements makes initialization
            // return false.
            if (4 <= cmd.Length)

            {

                this.argType = cmd[3];

                // Only BatchExcludeAdd reads args[1], a comma-separated list of interference IDs;
                // when it is absent or empty the ID field stays null and OnStart's batch branch
                // does nothing.
                if (this.argType == "BatchExcludeAdd"

                    && 2 <= args.Length

                    && !string.IsNullOrEmpty(args[1]))

                {

                    this.interferenceIDsForBatchExcludeAdd = StringConvert.SplitToUInt32(args[1], ',');

                }

                // The selection is kept for Exclude and for clearing the selection at the end of
                // OnStart.
                this.cmdSelectEntity = selectEntity;



                return true;

            }

            else

            {

                return false;

            }

        }



        /// <summary>

        /// コマンド開始

        /// </summary>

        public override void OnStart()

        {

            this.OperationMessage = "干渉位置を編集します";



            // An argType matching none of these branches changes nothing, but the selection is
            // still cleared, updates flushed and the command ended.
            if (this.argType == "Exclude")

            {

                this.Exclude();

            }

            else if (this.argType == "ExcludeAdd")

            {

                this.ExcludeAdd();

            }

            else if (this.argType == "BatchExcludeAdd")

            {

                var interferenceIDs = this.interferenceIDsForBatchExcludeAdd;

                if (interferenceIDs != null)

                {

                    // The returned IDs are those of the newly created exclusions, which the panel
                    // then marks as selected in its exclusion list.
                    var excludeIDs = this.ExcludeAdd(interferenceIDs);

                    this.InterferencePanel.SetSelectedExcludeItems(excludeIDs);

                }

            }

            else if (this.argType == "ExcludeDelete")

            {

                this.ExcludeDelete(false);

            }

            else if (this.argType == "AllExcludeDelete")

            {

                this.ExcludeDelete(true);

            }

            else if (this.argType == "Delete")

            {

                this.Delete(false);

            }

            else if (this.argType == "AllDelete")

            {

                // Deleting every interference is followed by resetting the numbers on all
                // exclusions and the panel's used-number count, so exclusions restored later take
                // new numbers from the panel instead of their old ones.
                this.Delete(true);

                this.ClearExcludeInterferenceNo();

            }

            else if (this.argType == "Change")

            {

                this.Change();

            }

            else if (this.argType == "VisibleChange")

            {

                this.VisibleChange();

            }



            // 選択解除

            if (this.cmdSelectEntity != null)

            {

                // Cleared after the edit because entities it held may have been deleted or
                // replaced by the branch above.
                this.cmdSelectEntity.Clear();

            }



            // ビューへの反映

            Interference.NotifyLinkageThrow = true;

            // The static NotifyLinkageThrow flag is raised only for the duration of this flush and
            // lowered right after, so other flushes run with it false.
            base.FlushUpdateEntities();

            Interference.NotifyLinkageThrow = false;

            // ラバーバンド画面更新

            base.SetRedrawRubber();



            // コマンド終了

            base.CommandEnd();

        }



        /// <summary>

        /// コマンド終了

        /// </summary>

        public override void OnEnd()

        {

        }



        /// <summary>

        /// 意図的除外

        /// </summary>

        private void Exclude()

        {

            // Works on the command's own selection, not on the panel selection used by ExcludeAdd;
            // with no selection nothing happens.
            var se = this.cmdSelectEntity;

            if (se != null)

            {

                DbEntities entities = se.GetEntities();

                // Above 100 entities the panel's binding source is detached during the loop and
                // reattached afterwards with a caption; for example 150 selected entities detach
                // it, 100 do not.
                bool IsSwitchDataGridView = entities.Count > 100;

                if (IsSwitchDataGridView)

                {

                    this.InterferencePanel.UnsetBindingSource();

                }



                foreach (DbEntity entity in entities.Values)

                {

                    // Selected entities that are not Interference are skipped.
                    Interference interference = entity as Interference;

                    if (interference == null) continue;

                    // The exclusion copies the interference's number, both targets, clearances and
                    // flags, so ExcludeDelete can rebuild an equivalent interference from it.
                    InterferenceExclude exclude = (InterferenceExclude)base.CreateEntity(typeof(InterferenceExclude));

                    exclude.InterferenceNo = interference.InterferenceNo;

                    exclude.Target1ExternalID = interference.Target1ExternalID;

                    exclude.Target1EntityID = interference.Target1EntityID;

                    exclude.Target2ExternalID = interference.Target2ExternalID;

                    exclude.Target2EntityID = interference.Target2EntityID;

                    exclude.IsLackOfSeparation = interference.IsLackOfSeparation;

                    exclude.Clearance1 = interference.Clearance1;

                    exclude.Clearance2 = interference.Clearance2;

                    exclude.IsAllModelTarget = interference.IsAllModelTarget;

                    exclude.Insulation = interference.Insulation;

                    exclude.ResistCover = interference.ResistCover;

                    exclude.BeamPenetrationArea = interference.BeamPenetrationArea;

                    // Linkage items are added only for targets whose external ID is 0; targets
                    // with a non-zero external ID are recorded by their IDs alone.
                    if (interference.Target1ExternalID == 0)

                    {

                        exclude.AddLinkageItem(PrmName.InterferenceTagets(interference.Target1EntityID), interference.TargetEntity1, null, null);

                    }

                    if (interference.Target2ExternalID == 0)

                    {

                        exclude.AddLinkageItem(PrmName.InterferenceTagets(interference.Target2EntityID), interference.TargetEntity2, null, null);

                    }

                    // The new exclusion is fully filled in before the original interference is
                    // deleted below.
                    exclude.SetList(false);

                    // 旧の干渉(位置)の消去

                    interference.Delete();

                }

                if (IsSwitchDataGridView)

                {

                    string switchRecoveryCaption = "除外リストに追加";

                    // Each bulk method reattaches with its own caption string describing the
                    // operation just performed.
                    this.InterferencePanel.SetBindingSource(switchRecoveryCaption);

                }

            }

        }



        /// <summary>

        /// 意図的除外(戻り値バッチ対応)

        /// </summary>

        /// <param name="ids">干渉ID群</param>

        /// <returns>除外ID群</returns>

        private uint[] ExcludeAdd(uint[] ids)

        {

            // Same conversion as Exclude, but driven by an explicit ID list and returning the IDs
            // of the new exclusions.
            bool IsSwitchDataGridView = ids.Length > 100;

            if (IsSwitchDataGridView)

            {

                this.InterferencePanel.UnsetBindingSource();

            }

            int count = ids.Length;

            // A progress bar appears only for ten or more IDs: 9 IDs run without it and 10 show
            // it, while the grid detaches only above 100.
            bool IsShowProgress = count >= 10;

            if (IsShowProgress)

            {

                ProgressBar.Start(true, "干渉検査", 0, count, 1, 100);

            }

            List<uint> excludeIDList = new List<uint>();

            for (int i = 0; i < ids.Length; i++)

            {

                uint id = ids[i];

                if (IsShowProgress)

                {

                    // PerformStep returning true ends the loop early; interferences already
                    // converted stay converted and only their exclusion IDs are returned.
                    if (ProgressBar.PerformStep()) break;

                }

                Interference interference = this.FindEntity(id) as Interference;

                // IDs that do not resolve to an Interference are skipped and add nothing to the
                // result, so the returned array can be shorter than ids.
                if (interference == null) continue;

                InterferenceExclude exclude = (InterferenceExclude)base.CreateEntity(typeof(InterferenceExclude));

                exclude.InterferenceNo = interference.InterferenceNo;

                exclude.Target1ExternalID = interference.Target1ExternalID;

                exclude.Target1EntityID = interference.Target1EntityID;

                exclude.Target2ExternalID = interference.Target2ExternalID;

                exclude.Target2EntityID = interference.Target2EntityID;

                exclude.IsLackOfSeparation = interference.IsLackOfSeparation;

                exclude.Clearance1 = interference.Clearance1;

                exclude.Clearance2 = interference.Clearance2;

                exclude.IsAllModelTarget = interference.IsAllModelTarget;

                exclude.Insulation = interference.Insulation;

                exclude.ResistCover = interference.ResistCover;

                exclude.BeamPenetrationArea = interference.BeamPenetrationArea;

                if (interference.Target1ExternalID == 0)

                {

                    exclude.AddLinkageItem(PrmName.InterferenceTagets(interference.Target1EntityID), interference.TargetEntity1, null, null);

                }

                if (interference.Target2ExternalID == 0)

                {

                    exclude.AddLinkageItem(PrmName.InterferenceTagets(interference.Target2EntityID), interference.TargetEntity2, null, null);

                }

                exclude.SetList(false);

                // 旧の干渉(位置)の消去

                interference.Delete();



                // Collected after the exclusion is created, in the same order as the input IDs
                // that were converted.
                excludeIDList.Add(exclude.ID);

            }

            if (IsShowProgress)

            {

                ProgressBar.End();

            }



            if (IsSwitchDataGridView)

            {

                string switchRecoveryCaption = "除外リストに追加";

                this.InterferencePanel.SetBindingSource(switchRecoveryCaption);

            }



            var excludeIDs = excludeIDList.ToArray();

            return excludeIDs;

        }



        /// <summary>

        /// 意図的除外(コマンド引数なし[内部で干渉IDを取得])

        /// </summary>

        private void ExcludeAdd()

        {

            // Uses the panel's current interference selection and discards the returned exclusion
            // IDs.
            uint[] ids = this.InterferencePanel.GetSelectIDInterference();

            ExcludeAdd(ids);

        }



        /// <summary>

        /// 除外リストから戻す

        /// </summary>

        /// <param name="isAll">全項目指定</param>

        private void ExcludeDelete(bool isAll)

        {

            uint[] ids;

            // isAll restores every InterferenceExclude in the database; otherwise only those
            // selected in the panel's exclusion list.
            if (isAll)

            {

                ids = base.FindEntities(typeof(InterferenceExclude)).ToIDArray();

            }

            else

            {

                ids = this.InterferencePanel.GetSelectIDExclude();

            }



            // Sleeve entities are gathered once before the loop and the same list is passed to
            // every ReCreate call.
            List<ISleeve> sleeves = base.FindEntities(new FindEntitiesBySleeve()).Values.Select(entity => entity as ISleeve).ToList();



            bool IsSwitchDataGridView = ids.Length > 100;

            if (IsSwitchDataGridView)

            {

                this.InterferencePanel.UnsetBindingSource();

            }



            // Unlike ExcludeAdd, the progress bar is started for any count, including an empty
            // list; a cancel from PerformStep leaves the remaining exclusions in place.
            ProgressBar.Start(true, "干渉検査", 0, ids.Length, 1, 100);

            for (int i = 0; i < ids.Length; i++)

            {

                uint id = ids[i];

                if (ProgressBar.PerformStep()) break;

                InterferenceExclude exclude = this.FindEntity(id) as InterferenceExclude;

                Interference interf = (Interference)base.CreateEntity(typeof(Interference));

                // The layer is resolved from the drawing-option key on each iteration, reusing the
                // layer when one with that name already exists.
                interf.LayerID = this.GetInterferenceLayerID(LayerInitialKey);

                // An exclusion number of 0, as left by ClearExcludeInterferenceNo, gets a new
                // number from the panel; any other number is kept.
                if (exclude.InterferenceNo == 0)

                {

                    interf.InterferenceNo = this.InterferencePanel.GetNewNoInterference();

                }

                else

                {

                    interf.InterferenceNo = exclude.InterferenceNo;

                }

                interf.Target1ExternalID = exclude.Target1ExternalID;

                interf.Target1EntityID = exclude.Target1EntityID;

                interf.Target2ExternalID = exclude.Target2ExternalID;

                interf.Target2EntityID = exclude.Target2EntityID;

                interf.IsLackOfSeparation = exclude.IsLackOfSeparation;

                interf.Clearance1 = exclude.Clearance1;

                interf.Clearance2 = exclude.Clearance2;

                interf.IsAllModelTarget = exclude.IsAllModelTarget;

                interf.Insulation = exclude.Insulation;

                interf.ResistCover = exclude.ResistCover;

                interf.BeamPenetrationArea = exclude.BeamPenetrationArea;

                // Linkage is added from the new interference's own target properties, only for
                // targets with external ID 0.
                if (interf.Target1ExternalID == 0)

                {

                    interf.AddLinkageItem(PrmName.InterferenceTagets(interf.Target1EntityID), interf.TargetEntity1, null, null);

                }

                if (interf.Target2ExternalID == 0)

                {

                    interf.AddLinkageItem(PrmName.InterferenceTagets(interf.Target2EntityID), interf.TargetEntity2, null, null);

                }

                // When ReCreate returns false and the number was newly issued, UsedInterferenceNo
                // is decremented; the exclusion below is deleted either way.
                if (!interf.ReCreate(false, sleeves))

                {

                    if (exclude.InterferenceNo == 0)

                    {

                        this.InterferencePanel.UsedInterferenceNo--;

                    }

                }



                // 意図的除外の消去

                exclude.Delete();

            }

            // Ended after the loop whether it ran to completion or was cancelled.
            ProgressBar.End();



            if (IsSwitchDataGridView)

            {

                string switchRecoveryCaption = "干渉リストに復帰";

                this.InterferencePanel.SetBindingSource(switchRecoveryCaption);

            }

        }



        /// <summary>

        /// 干渉位置削除

        /// </summary>

        /// <param name="isAll">全項目指定</param>

        private void Delete(bool isAll)

        {

            uint[] ids;

            // isAll takes every Interference entity; otherwise the panel's selected interference
            // IDs.
            if (isAll)

            {

                ids = base.FindEntities(typeof(Interference)).ToIDArray();

            }

            else

            {

                ids = this.InterferencePanel.GetSelectIDInterference();

            }

            bool IsSwitchDataGridView = ids.Length > 100;

            if (IsSwitchDataGridView)

            {

                this.InterferencePanel.UnsetBindingSource();

            }



            for (int i = 0; i < ids.Length; i++)

            {

                uint id = ids[i];

                // Any entity found by ID is deleted without a type check; IDs that find nothing
                // are skipped.
                DbEntity entity = this.FindEntity(id);

                if (entity != null)

                {

                    entity.Delete();

                }

            }



            if (IsSwitchDataGridView)

            {

                string switchRecoveryCaption = "項目を削除";

                this.InterferencePanel.SetBindingSource(switchRecoveryCaption);

            }

        }



        /// <summary>

        /// 対象要素入れ替え

        /// </summary>

        private void Change()

        {

            // Swaps target 1 and target 2 on each selected interference: external IDs, entity IDs,
            // and AmountPlus with AmountMinus; for example Target1EntityID 5 and Target2EntityID 9
            // become 9 and 5.
            uint[] ids = this.InterferencePanel.GetSelectIDInterference();

            for (int i = 0; i < ids.Length; i++)

            {

                uint id = ids[i];

                Interference interference = this.FindEntity(id) as Interference;



                // 対象要素の外部ID

                uint targetExternalID = interference.Target1ExternalID;

                interference.Target1ExternalID = interference.Target2ExternalID;

                interference.Target2ExternalID = targetExternalID;



                // 対象要素の要素ID

                uint targetID = interference.Target1EntityID;

                interference.Target1EntityID = interference.Target2EntityID;

                interference.Target2EntityID = targetID;



                // クリアランスの数値

                int amount = interference.AmountPlus;

                interference.AmountPlus = interference.AmountMinus;

                interference.AmountMinus = amount;



                // Called once per interference, after all three swaps have been made.
                interference.SetList(true);

            }

        }



        /// <summary>

        /// 可視状態入替

        /// </summary>

        private void VisibleChange()

        {

            // The panel supplies a map from interference ID to a flag; each PinHide is set to its
            // negation, so true gives PinHide false and false gives PinHide true.
            var dic = this.InterferencePanel.GetInterferenceVisible();

            foreach (uint id in dic.Keys)

            {

                Interference interference1 = this.FindEntity(id) as Interference;

                bool value = !dic[id];

                interference1.PinHide = value;

            }

        }



        /// <summary>

        /// 干渉除外番号のリセット

        /// </summary>

        private void ClearExcludeInterferenceNo()

        {

            // Every exclusion's number is set to 0 so ExcludeDelete assigns a new one when it is
            // restored, and the panel's UsedInterferenceNo is reset to 0 after the loop.
            DbEntities entities = this.FindEntities(typeof(InterferenceExclude));

            bool IsSwitchDataGridView = entities.Count > 100;

            if (IsSwitchDataGridView)

            {

                this.InterferencePanel.UnsetBindingSource();

            }



            foreach (DbEntity entity in entities)

            {

                InterferenceExclude excl = entity as InterferenceExclude;

                excl.InterferenceNo = 0;

                excl.SetList(true);

            }



            if (IsSwitchDataGridView)

            {

                string switchRecoveryCaption = "除外番号リセット";

                this.InterferencePanel.SetBindingSource(switchRecoveryCaption);

            }



            // 干渉(位置)各番号の個数リセット

            this.InterferencePanel.UsedInterferenceNo = 0;

        }



        /// <summary>

        /// 干渉(レイヤ)IDを返す

        /// </summary>

        /// <param name="layerkey">作図オプションのレイヤキー</param>

        /// <returns>レイヤID</returns>

        private uint GetInterferenceLayerID(string layerkey)

        {

            // The key is split on backslashes into three levels passed to FindLayerInitialItem;
            // LayerInitialKey has exactly three, and a key with fewer returns layer ID 0.
            string[] keys = layerkey.Split('\\');

            if (keys.Length < 3)

            {

                return 0;

            }

            // The item found supplies the layer name used for the lookup and, when no such layer
            // exists, every setting for creating it.
            var layerInitialItem = Application.LayersInitialInfo.FindLayerInitialItem(keys[0], keys[1], keys[2], this.Settings);

            var interferenceLayer = base.FindLayerEntity(layerInitialItem.Name);

            uint layerID;

            // An existing layer with that name and a non-zero ID is reused; otherwise GetLayerID
            // is called with the item's pen, colour and group settings.
            if (interferenceLayer != null && interferenceLayer.ID != 0)

            {

                layerID = interferenceLayer.ID;

            }

            else

            {

                var categoryArg = ValleLia.Drawing.Layer.LayerCategory.General;

                // Category mapping: empty or 汎用 gives General, 建築 gives Architecture, and any
                // other text gives Facility.
                if (!string.IsNullOrEmpty(layerInitialItem.Category) && layerInitialItem.Category != "汎用")

                {

                    if (layerInitialItem.Category == "建築")

                    {

                        categoryArg = ValleLia.Drawing.Layer.LayerCategory.Architecture;

                    }

                    else

                    {

                        categoryArg = ValleLia.Drawing.Layer.LayerCategory.Facility;

                    }

                }



                layerID = base.GetLayerID(categoryArg, layerInitialItem.Name, layerInitialItem.GroupNames, layerInitialItem.PenColor, layerInitialItem.PenWidth, layerInitialItem.PenPattern, layerInitialItem.SinglePenWidth, layerInitialItem.SinglePenPattern, layerInitialItem.CGColor, "", layerInitialItem.UseNotSearchColor, layerInitialItem.NotSearchColor);

            }



            return layerID;

        }

    }

}
