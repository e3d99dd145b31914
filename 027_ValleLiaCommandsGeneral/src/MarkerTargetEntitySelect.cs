/*
 * Links drawing entities to a marker as its targets, or unlinks them, depending on the edit type
 * read from cmd[4]. In Add mode the command window-selects entities, including external ones, and
 * drops any marker or null entity as the selection changes. On Enter, local entities get a linkage
 * item keyed by the marker's ID, while external picks are stored on the marker as EntityKeys. In
 * Delete mode the keys come from the arguments, and OnStart removes them at once and ends the
 * command. Both paths flush updates and refresh the marker dialog's list and colors; when started
 * via a "Marker" command, Enter and Back reissue the marker edit command.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Commands.General
{
    public class MarkerTargetEntitySelect : Command
    {
        /// <summary>
        /// Set when cmd[3] is "Marker"; then OnEnter and OnBack send the EditMarker command string
        /// back to the main form instead of ending the command themselves.
        /// </summary>
        private bool isMarkerCommand;
        /// <summary>
        /// Chosen in OnInitialize and read again by OnStart, so both methods must agree on which
        /// mode is running.
        /// </summary>
        private EditTypes editType = EditTypes.None;
        /// <summary>
        /// Assigned only in Add mode, which is why OnEnd tests it for null before clearing.
        /// </summary>
        private SelectEntity cmdSelectEntity = null;
        /// <summary>
        /// The marker whose ID the marker dialog holds; its ID forms the linkage key that both
        /// adding and deleting must match.
        /// </summary>
        private Marker entity = null;

        /// <summary>
        /// Filled only in Delete mode, from the "externalID.entityID" arguments.
        /// </summary>
        private EntityKeys deleteTargetEntityKeys = null;

        public MarkerTargetEntitySelect() : base()
        {
        }

        //　初期化時に呼ばれる関数
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Starts from an empty selection so that earlier picks are not carried into this
            // command.
            selectEntity.Clear();
            entity = null;

            if (cmd.Length >= 5 && cmd[3] == "Marker")
            {
                isMarkerCommand = true;
            }

            // cmd[4] is converted to EditTypes, so it must spell one of the enum names.
            editType = StringConvert.ToEnum<EditTypes>(cmd[4]);
            switch (editType)
            {
                case EditTypes.None:
                    break;
                case EditTypes.Add:
                    // The same selection object is later made the active SelectItem, and
                    // OnEnterStatus compares against it by reference.
                    this.cmdSelectEntity = selectEntity;
                    this.cmdSelectEntity.SelectMode = SelectEntity.SelectModeFlags.WindowSelect;

                    // Lets entities from external sources be picked; AddTargetEntity treats those
                    // apart from local ones.
                    cmdSelectEntity.EnabledSelectExternal = true;

                    // If the dialog's marker ID no longer finds a Marker, the break leads to
                    // return false and the command has nothing to edit.
                    entity = FindEntity(MarkerPanel.MarkerAddDlg.MarkerID) as Marker;
                    if (entity is null)
                    {
                        break;
                    }

                    return true;
                case EditTypes.Delete:
                    // args[0] is skipped, and each later argument is one key; for example "3.120"
                    // gives external 3, entity 120, and "0.45" gives local entity 45.
                    if (args.Length >= 2)
                    {
                        entity = FindEntity(MarkerPanel.MarkerAddDlg.MarkerID) as Marker;
                        if (entity is null)
                            break;

                        deleteTargetEntityKeys = new EntityKeys();
                        for (int i = 1; i < args.Length; ++i)
                        {
                            string keyString = args[i];
                            // The string is split at its first '.': the part before it becomes the
                            // external ID, the part after it the entity ID.
                            uint externalID = StringConvert.ToUInt32(keyString.Substring(0, keyString.IndexOf(".")));
                            uint entityID = StringConvert.ToUInt32(keyString.Substring(keyString.IndexOf(".") + 1));
                            deleteTargetEntityKeys.Add(externalID, entityID);
                        }
                        if (deleteTargetEntityKeys.Count > 0)
                            return true;
                    }
                    break;
                default:
                    break;
            }
            return false;
        }

        // コマンド初期処理と、メッセージ表示を行う関数
        public override void OnStart()
        {
            switch (editType)
            {
                case EditTypes.None:
                    break;
                case EditTypes.Add:
                    // Prompts the user to pick the target entities and confirm with the
                    // right-click Enter item.
                    OperationMessage = "追加する対象要素を選択し、右クリックの｢確定(Enter)｣を選択します。";
                    SelectItem = cmdSelectEntity;
                    break;
                case EditTypes.Delete:
                    // Delete needs no picking, so the keys are removed and the command ends within
                    // OnStart.
                    DeleteTargetEntity();
                    CommandEnd();   // コマンド終了
                    break;
                default:
                    break;
            }
        }

        // コマンドの終了時の処理を行う関数
        public override void OnEnd()
        {
            // Delete mode never sets the selection, so only Add mode clears it here.
            if (cmdSelectEntity is object)
            {
                cmdSelectEntity.Clear();
            }
        }

        // コンテキストフォーム表示時の処理を行う関数。
        // 表示するコンテキストフォームを変更したい場合には
        // ここに処理を記述する
        public override void OnShownContextForm( ContextForm contextForm)
        {
        }

        // モードが変更された場合の処理を行う関数
        // 外部に配置された図形が更新された場合、モードの再描画を行う場合に呼ばれる
        public override void OnModeChanged()
        {
        }

        //選択が確定した際の動作
        public override void OnEnter()
        {
            // With an empty selection nothing is linked, but the command still returns to the
            // marker command or ends.
            if (cmdSelectEntity.TotalCount >= 1)
            {
                AddTargetEntity();
            }

            if (isMarkerCommand)
            {
                // Hands control back to the marker edit command with the same string OnBack uses.
                string s = "Cmd.Drawing.Marker.EditMarker|0|True";
                Application.MainForm.OnCommand(s);
            }
            else
            {
                CommandEnd();
            }
        }

        // 選択モードでEnterキーが押された場合に、
        // コマンドのステータスを決めるためのフック関数
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is offered only while the active selection is this command's own set, which
            // OnStart assigns in Add mode.
            status.Enabled = false;
            if ((object)SelectItem == cmdSelectEntity)
            {
                status.Enabled = true;
            }
        }

        // 終了時(バックスペース、ESC)の動作
        public override void OnBack()
        {
            if (isMarkerCommand)
            {
                string s = "Cmd.Drawing.Marker.EditMarker|0|True";
                Application.MainForm.OnCommand(s);
            }
        }

        // 選択モードでReturnキーが押された場合に、コマンドのステータスを決めるためのフック関数
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always allowed; outside the marker flow OnBack takes no action of its own.
            status.Enabled = true;
        }

        // 追加により、選択集合が変化した場合に呼ばれるメソッド
        public override void OnSelectChangedEntity()
        {
            // マーカー対象の要素を選択
            UInt32CollectionDictionary removeDic = new UInt32CollectionDictionary();
            // Rejected entities are grouped by external ID first, then removed from the selection
            // in a second loop, one group per Remove call.
            foreach (SelectedEntity se in cmdSelectEntity.GetTotalSelectedEntityList())
            {
                if (IsMarkerTargetEntity(se.Entity) == false)
                {
                    removeDic.Add(se.Entity.ExternalID, se.Entity.ID);
                }
            }

            foreach (uint externalID in removeDic.Keys)
            {
                UInt32Collection entityIDs = removeDic[externalID];
                cmdSelectEntity.Remove(externalID, entityIDs);
            }
        }

        // Markers link to the figures they mark: another marker (or this one) is no target.
        private static bool IsMarkerTargetEntity(DbEntity dbEntity)
        {
            // Null entities and every Marker, including the one being edited, are refused as
            // targets.
            return dbEntity is object && !(dbEntity is Marker);
        }

        /// <summary>
        /// Links every picked entity to the marker, then flushes the updates and refreshes the
        /// dialog list and colors.
        /// </summary>
        private void AddTargetEntity()
        {
            // For a marker with ID 57 the key is "MarkerTargetEntity(57)"; DeleteTargetEntity
            // builds the same string.
            string keyString = "MarkerTargetEntity" + "(" + entity.ID + ")";

            // 対象要素
            foreach (DbEntity dbent in cmdSelectEntity.GetEntities() )
            {
                //[ADD] 2008/12/11 モジュールの場合はモジュールの基点にのみLinkageを追加する
                if (dbent.IsModule && !dbent.IsModuleBase)
                    continue;

                //[ADD] 2014/12/15 既に登録済みの場合は何もしない
                if (dbent.ContainsLinkageItem(keyString))
                    continue;

                // Local targets carry the link themselves, so the marker needs no list of them; an
                // entity already holding the key was skipped above, so no duplicates are added.
                dbent.AddLinkageItem(keyString, entity, null, null);
            }

            //　外部対象要素
            Dictionary<uint, DbEntities> externalEntities = cmdSelectEntity.GetExternalEntities();
            // External entities get no linkage item; instead the marker records an EntityKey of
            // (externalID, entity ID). Module parts that are not the module base are skipped.
            foreach (uint externalID in externalEntities.Keys)
            {
                DbEntities doubleList = externalEntities[externalID];
                foreach (DbEntity dbent in doubleList)
                {
                    //[ADD] 2008/12/11 モジュールの場合はモジュールの基点にのみLinkageを追加する
                    if (dbent.IsModule && !dbent.IsModuleBase)
                        continue;

                    EntityKey entityKey = new EntityKey(externalID, dbent.ID);
                    entity.AddExternalTargetEntity(entityKey);
                }
            }

            // Flushing comes before the dialog refresh, so the list box and colors show the new
            // links.
            FlushUpdateEntities();

            //[ADD] 2010/04/27
            MarkerPanel.MarkerAddDlg.UpdateTargetEntityListBox();
            MarkerPanel.UpdateEntityFixColor();
        }

        /// <summary>
        /// Removes each key given in the arguments; local entities that are not found are skipped.
        /// </summary>
        private void DeleteTargetEntity()
        {
            foreach (EntityKey key in deleteTargetEntityKeys)
            {
                // External ID 0 marks a local entity, whose linkage item is deleted; any other
                // external ID is taken off the marker's external target list.
                if (key.ExternalID == 0)
                {
                    DbEntity dbentity = FindEntity(key.EntityID);
                    if (dbentity is object)
                    {
                        dbentity.DeleteLinkageItem(
                            "MarkerTargetEntity" + "(" + entity.ID + ")");
                    }
                }
                else
                {
                    entity.DeleteExternalTargetEntity(key);
                }
            }
            FlushUpdateEntities();

            //[ADD] 2010/04/27
            MarkerPanel.MarkerAddDlg.UpdateTargetEntityListBox();
            MarkerPanel.UpdateEntityFixColor();
        }

        /// <summary>
        /// None sets up nothing, so OnInitialize returns false for it.
        /// </summary>
        public enum EditTypes
        {
            None,
            Add,
            Delete,
        }
    }
}
