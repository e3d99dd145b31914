/*
 * Brings annotation entities that link to IFC external parts back in step after those externals
 * are reloaded. OnStart first rebuilds the stored IFC item list of each loaded external from its
 * database. It compares each new list with the previous one to build a map from old entity ID to
 * new entity ID per external. That map then drives both the GUID exchange setting and the ID
 * rewrite in every linked entity, so the setting update has to run first. Each setting is saved
 * and the drawing marked dirty only when its contents changed, and entities are flushed only when
 * something was updated.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    ///  外部部品にリンクした追加部品を更新するコマンドのクラスです。
    /// </summary>
    public class UpdateAnnotationEntitiesLinkedExternal : Command
    {
        #region constructors

        /// <summary>
        ///  外部部品にリンクした追加部品を更新するコマンドのクラスの構築子です。
        /// </summary>
        public UpdateAnnotationEntitiesLinkedExternal() :
            base()
        {
            //  外部部品の選択を有効にします。
            EnabledSelectExternal = true;
            //  コマンド終了時に選択処理をします。
            ReSelectOnEnd = true;
        }

        #endregion

        #region methods

        /// <summary>
        ///  コマンドの初期化処理を実行します。
        /// </summary>
        /// <param name="cmd">コマンド文字配列</param>
        /// <param name="args">引数配列</param>
        /// <param name="selectEntity">選択中の図原構成のインスタンスのポインタ</param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Returns true unconditionally; cmd, args and selectEntity are not inspected, so
            // nothing here gates the command.
            return true;
        }

        /// <summary>
        ///  命令を開始します。
        /// </summary>
        public override void OnStart()
        {
            Dictionary<uint, UInt32Dictionary> replaceIDsDic = null;
            bool anyUpdate = false;

            //  追加部品リンク外部部品で使用される外部部品のIDの置き換え設定ファイルを更新します。
            replaceIDsDic = new Dictionary<uint, UInt32Dictionary>();
            // The dictionary is created before the call because the method only adds entries to
            // it, keyed by external ID. An external gets no entry when its item list is unchanged
            // or has no earlier list to compare with.
            SetExternalIfcEntitySetting(ref replaceIDsDic);

            //  追加部品リンク外部部品の外部部品GUIDの交換設定ファイルの内容を更新します。
            SetGUIDExchangeSetting(replaceIDsDic);

            //  追加部品リンク外部部品の外部部品のIDの置き換えます。
            foreach (uint externalID in replaceIDsDic.Keys)
            {
                // Every entry is applied, even one whose map is empty, because a map is produced
                // whenever the old and new lists differ, even if no old item found a match.
                if (ReplaceExternalEntityIDsForLinkedExternalEntity(externalID, replaceIDsDic[externalID]))
                {
                    // The loop never breaks, so every external is processed even after one reports
                    // a change. In the flush condition below,
                    // UpdateAnnotationEntitiesLinkedExternalEntity sits to the left of the OR, so
                    // it runs on every pass, whatever anyUpdate holds.
                    anyUpdate = true;
                }
            }

            //  追加部品リンク外部部品を更新して図面が変更されたらフラッシュします。
            if (UpdateAnnotationEntitiesLinkedExternalEntity() || anyUpdate)
            {
                //  すべての要素を更新します。
                FlushUpdateEntities();

                //  オブジェクトパネルに通知します。
                if (MarkerPanel != null)
                {
                    // Reached only after something changed and the entities have been flushed, so
                    // the panel colours are refreshed at most once per run.
                    MarkerPanel.UpdateEntityFixColor();
                }
            }

            //  コマンド成功で終了します。
            CommandEnd();
        }

        /// <summary>
        ///  追加部品リンク外部部品で使用される外部部品のIDの置き換え設定ファイルを更新します。
        /// </summary>
        /// <param name="replaceIDsDic">置換したIDの辞書（キー=外部ID、値=置換したIDの辞書）</param>
        void SetExternalIfcEntitySetting(ref Dictionary<uint, UInt32Dictionary> replaceIDsDic)
        {
            int indexOfexternalReferenceDatabases = 0;
            uint externalID = 0;
            ExternalReferenceSetting.Item externalReferenceItem = null;
            ExternalIfcEntityItems externalIfcEntityItems = null;
            UInt32Dictionary replaceIDs = null;
            // The clone is taken before any entry is removed or overwritten. Old item lists
            // therefore stay readable for comparison after the live setting has been changed.
            ExternalIfcEntitySetting oldExternalIfcEntitySetting;

            //  古い外部IFC設定を記憶します。
            oldExternalIfcEntitySetting = ExternalIfcEntitySetting.Clone();

            //  外部IFC設定に保存されている外部IDのなかから外部部品参照設定に存在しないIDを削除します。
            foreach (uint tmpExternalID in ExternalIfcEntitySetting.GetKeys())
            {
                // An external no longer present in the reference setting loses its stored IFC
                // items here, so it also never receives a replacement map.
                if (ExternalReferenceSetting.ContainsID(tmpExternalID) == false)
                {
                    ExternalIfcEntitySetting.Remove(tmpExternalID);
                }
            }

            //  IFC外部部品のインスタンスのリストで繰り返し処理をします。
            for (indexOfexternalReferenceDatabases = 0; indexOfexternalReferenceDatabases < ExternalReferenceDatabases.Count; indexOfexternalReferenceDatabases++)
            {
                //  対象インデックスの外部要素設定のインスタンスのポインタを取得します。
                externalReferenceItem = ExternalReferenceDatabases[indexOfexternalReferenceDatabases].SettingItem;

                //  対象の外部部品参照設定項目が有効で、IFC形式で読み込まれていたら処理をします。
                if (externalReferenceItem.Enabled == true && externalReferenceItem.IsIfcFile == true && ExternalReferenceDatabases[indexOfexternalReferenceDatabases].Database != null)
                {
                    // Disabled, non-IFC or unloaded externals keep whatever items are already stored and get
                    // no replacement map.
                    externalID = externalReferenceItem.ID;

                    //  外部IFC設定ファイル内から対象の外部IDを持つ外部IFC要素を取得してから、外部IFC設定ファイルから要素を取得して整理して登録します。
                    ExternalIfcEntityItems oldItems = oldExternalIfcEntitySetting.Find(externalID);
                    // The list is rebuilt from the loaded database and replaces the stored one
                    // outright. oldItems comes from the snapshot, so the comparison still sees the
                    // previous contents.
                    externalIfcEntityItems = GetExternalIfcEntityItems(ExternalReferenceDatabases[indexOfexternalReferenceDatabases].Database);
                    // Stored as the external's current item list.
                    ExternalIfcEntitySetting[externalID] = externalIfcEntityItems;

                    //  置き換えるIDのIDリストのインスタンスを作成します。
                    replaceIDs = new UInt32Dictionary();

                    //  既存のIDリストと、新しく外部部品から取得したIDリストから置き換えるIDを取得します。
                    if (GetReplaceEntityIDs(oldItems, externalIfcEntityItems, out replaceIDs) == true)
                    {
                        // A map is stored only when GetReplaceEntityIDs reports that both lists
                        // exist and differ.
                        replaceIDsDic[externalID] = replaceIDs;
                    }
                }
            }

            //  同じ内容かどうかを取得します。
            if (ExternalIfcEntitySetting.IsEqual(oldExternalIfcEntitySetting) == false)
            {
                //  外部IFC設定を保存します。
                ExternalIfcEntitySetting.Save(Settings);

                //  変更したと保存します。
                SetDirty(true, false);
            }
        }

        /// <summary>
        ///  外部データベースのインスタンスから、外部IFC設定ファイルの、IFCエンティティアイテムのインスタンスを取得します。
        /// </summary>
        /// <param name="ExternalDatabase">外部データベースのインスタンス</param>
        /// <returns></returns>
        private static ExternalIfcEntityItems GetExternalIfcEntityItems(Database ExternalDatabase)
        {
            // For a null database this empty list is returned, so callers get an empty list rather
            // than null.
            ExternalIfcEntityItems Items = new ExternalIfcEntityItems();

            Entity entity;
            ExternalIfcEntityItem item;
            string Class_ID;
            IfcInformation ifcInformation;

            //外部Databaseが存在しない場合何もしない
            if (ExternalDatabase == null)
                return Items;

            foreach (DbEntity dbEntity in ExternalDatabase.Entities)
            {
                // System entities are skipped before the Entity cast, so they never appear in the
                // stored list.
                if (dbEntity is SystemEntity)
                {
                    continue;
                }

                entity = dbEntity as Entity;
                if (entity != null)
                {
                    // Entities without an enabled GUID are not recorded, so they can never be
                    // matched or remapped later.
                    if (entity.EnableGUID == false)
                    {
                        continue;
                    }

                    // Class_ID stays empty when the entity carries no IFC information, and the
                    // item is still stored with an empty IFC class.
                    Class_ID = "";
                    ifcInformation = entity.GetIfcInformation();
                    if (ifcInformation != null)
                    {
                        Class_ID = ifcInformation.EntityClassIDOfLatestVersion;
                    }
                    item = new ExternalIfcEntityItem();
                    item.EntityID = entity.ID;
                    item.EntityType = entity.EntityType;
                    item.IfcEntityClass = Class_ID;
                    item.GUID = entity.GUID;

                    Items.Add(item);
                }
            }
            // The list is sorted before it is returned, so the stored order follows the item sort
            // order rather than the database enumeration order.
            Items.Sort();
            return Items;
        }

        /// <summary>
        /// 同じ外部部品かどうかをIDのリストからチェックして取得できる場合は置き換えるIDのIDの辞書に置き換えるIDを入れて取得します。
        /// </summary>
        /// <param name="oldItems">既存のIDリスト</param>
        /// <param name="newItems">新しく外部部品から取得したIDリスト</param>
        /// <param name="replaceIDs">置き換えるIDの辞書</param>
        /// <returns>置き換えるIDのIDの辞書が存在するか</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        static bool GetReplaceEntityIDs(ExternalIfcEntityItems oldItems, ExternalIfcEntityItems newItems, out UInt32Dictionary replaceIDs)
        {
            ExternalIfcEntityItem sameItem = null;

            //  どちらも存在している場合は繰り返し処理をします。
            if (oldItems != null && newItems != null)
            {
                //  それぞれ同じ場合は終了します。
                if (oldItems.IsEqual(newItems) == true)
                {
                    // Identical lists mean no entity moved, so no map is produced and the caller
                    // stores nothing for this external.
                    replaceIDs = null;
                    return false;
                }

                //  既存のIDリストから繰り返し処理をします。
                replaceIDs = new UInt32Dictionary();
                foreach (ExternalIfcEntityItem oldItem in oldItems)
                {
                    sameItem = null;
                    // An old item with no counterpart in the new list is left out of the map. For
                    // example, an old item with EntityID 5 that matches a new item with EntityID 9
                    // adds the pair 5 to 9.
                    if (newItems.TryGetSameItem(oldItem, ref sameItem) == true)
                    {
                        replaceIDs[oldItem.EntityID] = sameItem.EntityID;
                    }
                }
                // Returns true even when no old item was matched, so the map returned can be
                // empty.
                return true;
            }

            // Reached when either list is null, in which case no map is produced and the external
            // gets no entry.
            replaceIDs = null;
            return false;
        }

        /// <summary>
        ///  追加部品リンク外部部品の外部部品のIDを置き換えます。
        /// </summary>
        /// <param name="externalID">外部部品のID</param>
        /// <param name="replaceIDs">外部部品のIDを置き換える辞書</param>
        /// <returns>更新したか</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool ReplaceExternalEntityIDsForLinkedExternalEntity(uint externalID, UInt32Dictionary replaceIDs)
        {
            bool anyUpdate = false;

            //  全ての図原構成を繰り返し処理をします。
            foreach (ILinkExternalEntity ilinkExternalEntity in FindEntities(typeof(ILinkExternalEntity)))
            {
                //  IDを更新したか取得します。
                if (ilinkExternalEntity.ReplaceExternalEntityIDs(externalID, replaceIDs) == true)
                {
                    anyUpdate = true;
                }
            }
            // Keeps this command reachable until the loop over FindEntities has finished.
            GC.KeepAlive(this);
            return anyUpdate;
        }

        /// <summary>
        ///  追加部品リンク外部部品の外部部品GUIDの交換設定ファイルの内容を更新します。
        /// </summary>
        /// <param name="replaceIDsDic">置換したIDの辞書（キー=外部ID、値=置換したIDの辞書）</param>
        void SetGUIDExchangeSetting(Dictionary<uint, UInt32Dictionary> replaceIDsDic)
        {
            GuidExchangeSetting oldGuidExchangeSetting;

            //  古いGUID交換設定を記憶します。
            oldGuidExchangeSetting = GUIDExchangeSetting.Clone();

            //  GUID交換設定に保存されている外部IDのなかから外部部品参照設定に存在しないIDを削除します。
            foreach (uint tmpExternalID in GUIDExchangeSetting.GetExternalIDs())
            {
                if (ExternalReferenceSetting.ContainsID(tmpExternalID) == false)
                {
                    // A stale external's keys are removed before the replacements below, so only
                    // externals still present in the reference setting are rewritten.
                    GUIDExchangeSetting.RemoveExchangeKeys(tmpExternalID);
                }
            }

            //  置き換えるIDの辞書の辞書の外部IDで繰り返し処理をします。
            foreach (uint tmpExternalID in replaceIDsDic.Keys)
            {
                // Each external's exchange keys are rewritten with the same old-to-new ID map that
                // is later applied to the linked entities, so the setting and the entities stay
                // consistent.
                GUIDExchangeSetting.ReplaceExchangeKeys(tmpExternalID, replaceIDsDic[tmpExternalID]);
            }

            //  同じ内容かどうかを取得します。
            if (GUIDExchangeSetting.IsEqual(oldGuidExchangeSetting) == false)
            {
                //  GUID交換設定を保存します。
                GUIDExchangeSetting.Save(Settings);

                //  変更したと保存します。
                SetDirty(true, false);
            }
        }

        #endregion
    }
}
