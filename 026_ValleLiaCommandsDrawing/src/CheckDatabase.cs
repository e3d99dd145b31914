/*
 * Scans every entity returned by FindEntities. Containers and single lines whose references no
 * longer resolve are repaired in place or marked for deletion, and entities whose layer ID does
 * not lead to a Layer are removed. OnStart drives the pass: CheckContainer and CheckSingleLine
 * report through a ref flag whether the whole entity should go, and may also clear bad references
 * after calling Backup. Flagged entities are then deleted, with single lines handled apart from
 * the rest. The five counter fields, reset at the start of each run, decide which summary messages
 * are shown.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Drawing {
    public class CheckDatabase : Command {
        /// <summary>
        /// Per-run tallies for the summary messages; OnStart zeroes them before scanning, so each
        /// run reports only its own changes.
        /// </summary>
        int containerDelCount;
        int nodeReviceCount;
        int singleDelCount;
        int singleReviceCount;
        int layerDelCount;

        public CheckDatabase() : base() { }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
            // Accepts any input, since the command uses no arguments or selection.
            return true;
        }
        public override void OnStart() {
            containerDelCount = 0;
            nodeReviceCount = 0;
            singleDelCount = 0;
            singleReviceCount = 0;
            layerDelCount = 0;

            ValleLia.Application.Message.Information("図面のチェックを開始します。");

            // Entities to remove are gathered here and removed only after the scan over all
            // entities has finished.
            DbEntities deleteList = new DbEntities();
            foreach (DbEntity dbEntity in FindEntities().Values) {
                bool del = false;
                // Exact type comparison, so a subclass of Container or SingleLine matches neither
                // branch and gets only the layer check below.
                if (typeof(Container) == dbEntity.GetType()) {
                    CheckContainer(dbEntity, ref del);
                } else if (typeof(SingleLine) == dbEntity.GetType()) {
                    CheckSingleLine(dbEntity, ref del);
                }
                // The layer check applies to any facility entity except a SingleLine, and an
                // entity flagged here is deleted even if the type-specific check kept it.
                FacilityEntity fent = dbEntity as FacilityEntity;
                if ((fent != null) && (!(FindEntity(fent.LayerID) is Layer))
                    && (typeof(SingleLine) != fent.GetType())) {
                    ValleLia.Application.Message.Debug(string.Format(
                        "レイヤー情報が不正な要素({0} )を削除しました。", fent.ID));
                    layerDelCount++;
                    del = true;
                }
                if (del) {
                    deleteList.Add(dbEntity);
                }
            }
            if (0 < deleteList.Count) {
                DbEntities delEntities = new DbEntities();
                // Single lines are deleted one by one through their own Delete, while everything
                // else goes to DeleteEntities as one batch, followed by CleanGroupEntity.
                foreach (DbEntity dbEntity in deleteList.Values) {
                    if (typeof(SingleLine) != dbEntity.GetType()) {
                        delEntities.Add(dbEntity);
                    } else {
                        dbEntity.Delete();
                    }
                }
                DeleteEntities(delEntities);
                CleanGroupEntity();
            }
            // Runs whether or not anything was deleted, because the checks may have changed
            // entities in place without deleting them.
            FlushUpdateEntities();

            // Each summary appears only if its counter is non-zero; for example, two repaired
            // container nodes and no other changes yield just this one message.
            if (0 < nodeReviceCount) {
                ValleLia.Application.Message.Error(string.Format(
                    "系統管理に設定された不正な要素を{0}個修正しました。", nodeReviceCount));
            }
            if (0 < containerDelCount) {
                ValleLia.Application.Message.Error(string.Format(
                    "空の系統管理を{0}個削除しました。", containerDelCount));
            }
            if (0 < singleReviceCount) {
                ValleLia.Application.Message.Error(string.Format(
                    "単線に設定された不正な要素を{0}個修正しました。", singleReviceCount));
            }
            if (0 < singleDelCount) {
                ValleLia.Application.Message.Error(string.Format(
                    "空の単線を{0}個削除しました。", singleDelCount));
            }
            if (0 < layerDelCount) {
                ValleLia.Application.Message.Error(string.Format(
                    "レイヤー情報が不正な要素を{0}個削除しました。", layerDelCount));
            }
            ValleLia.Application.Message.Information("図面のチェックが終了しました。");
            CommandEnd();
        }
        public override void OnEnd() {
        }

        /// <summary>
        /// Decides whether a container still has at least one valid node. A node with a non-zero ID
        /// is valid only if that ID resolves to a FacilityEntity whose ContainerID points back to
        /// this container. Otherwise the container is backed up and the node's ID is set to 0
        /// rather than the node being removed. Nodes already at 0 are ignored. If Nodes is null or
        /// no node is valid, del is set. Example: node IDs 0, 12 and 15, where only 15 points back,
        /// give okNodeCount 1, so the container stays and 12 is cleared.
        /// </summary>
        void CheckContainer(DbEntity dbEntity, ref bool del) {
            Container container = dbEntity as Container;
            if (container != null) {
                int okNodeCount = 0;
                if (container.Nodes != null) {
                    List<ContainerNode> nds = container.Nodes.GetAllNodes();
                    // Walks backward over the list from GetAllNodes; nodes are only changed, never
                    // removed, so the direction does not affect the result.
                    for (int i = nds.Count - 1; 0 <= i; i--) {
                        ContainerNode condNode = nds[i];
                        if (0 != condNode.ID) {
                            FacilityEntity fent = FindEntity(condNode.ID) as FacilityEntity;
                            if (fent == null) {
                                ValleLia.Application.Message.Debug(string.Format(
                                  "系統管理（{0}）にFacilityEntityではない要素({1})が関連付けされていました。",
                                  container.ID, condNode.ID));
                                nodeReviceCount++;
                                container.Backup();
                                condNode.ID = 0;
                                continue;
                            } else if (fent.ContainerID != container.ID) {
                                ValleLia.Application.Message.Debug(string.Format(
                                  "系統管理（{0}）と要素({1})のContainerIDが一致していません。",
                                  container.ID, condNode.ID));
                                nodeReviceCount++;
                                container.Backup();
                                condNode.ID = 0;
                                continue;
                            }
                            okNodeCount++;
                        }
                    }
                    if (0 < okNodeCount) {
                        return;
                    }
                }
                containerDelCount++;
                ValleLia.Application.Message.Debug(string.Format(
                  "不要な系統情報（{0}）を削除しました。", container.ID));
                del = true;
            }
        }
        /// <summary>
        /// Applies the same idea to a single line. Each non-zero ID in OnLineIDs must resolve to a
        /// FacilityEntity whose ContainerNode lists this line through FindSingleID. Failing IDs are
        /// removed from the list after Backup, and zero IDs stay but do not count as valid. If the
        /// list is null or no valid ID is left, del is set.
        /// </summary>
        void CheckSingleLine(DbEntity dbEntity, ref bool del) {
            SingleLine singleLine = dbEntity as SingleLine;
            if (singleLine != null) {
                int OkCount = 0;
                if (singleLine.OnLineIDs != null) {
                    for (int i = 0; i < singleLine.OnLineIDs.Count; i++) {
                        if (0 != singleLine.OnLineIDs[i]) {
                            FacilityEntity ent = FindEntity(singleLine.OnLineIDs[i]) as FacilityEntity;
                            if (ent == null) {
                                ValleLia.Application.Message.Debug(string.Format(
                                    "単線（{0}）に不正な要素が設定されていました。({1})",
                                    singleLine.ID, singleLine.OnLineIDs[i]));
                                singleReviceCount++;
                                singleLine.Backup();
                                singleLine.OnLineIDs.RemoveAt(i);
                                // Steps back after RemoveAt so the entry that shifted into slot i
                                // is checked next: for IDs 5, 7 and 9 with 7 bad, 9 moves to index
                                // 1, and i returns to 1 after the loop increment.
                                i--;
                                continue;
                            }
                            ContainerNode node = ent.ContainerNode;
                            // A negative FindSingleID result is taken to mean this line is not
                            // listed on the entity's node.
                            if ((node == null) || (0 > node.FindSingleID(singleLine.ID))) {
                                ValleLia.Application.Message.Debug(string.Format(
                                    "不要な単線（{0}）を削除しました。", singleLine.ID, singleLine.OnLineIDs[i]));
                                singleReviceCount++;
                                singleLine.Backup();
                                singleLine.OnLineIDs.RemoveAt(i);
                                i--;
                                continue;
                            }
                            OkCount++;
                        }
                    }
                    if (0 < OkCount) {
                        return;
                    }
                }
                singleDelCount++;
                ValleLia.Application.Message.Debug(string.Format(
                  "不要な単線（{0}）を削除しました。", singleLine.ID));
                del = true;
            }
        }
        /// <summary>
        /// Checks one facility entity against its container and single lines, only writing debug
        /// messages and changing nothing. An entity with ContainerID 0 is skipped, and a missing
        /// container or node ends the check. Each single line ID on the node that resolves to a
        /// SingleLine must list this entity in OnLineIDs.
        /// </summary>
        void CheckFacilityEntity(FacilityEntity fent) {
            if (0 == fent.ContainerID) {
                return;
            }
            if (!(FindEntity(fent.ContainerID) is Container)) {
                ValleLia.Application.Message.Debug(string.Format(
                    "FacilityEntity({0})のContainerID({1})でコンテナを取得できませんでした。",
                    fent.ID, fent.ContainerID));
                return;
            }
            ContainerNode cn = fent.GetContainerNode();
            if (cn == null) {
                ValleLia.Application.Message.Debug(string.Format(
                    "FacilityEntity({0})のコンテナ({1})に対応するノードがありませんでした。",
                    fent.ID, fent.ContainerID));
                return;
            }
            for (int i = 0; i < cn.SingleIDCount; i++) {
                SingleLine singleLine = FindEntity(cn.get_SingleID(i)) as SingleLine;
                if (singleLine == null) {
                    ValleLia.Application.Message.Debug(string.Format(
                        "FacilityEntity({0} )の単線({1} )が取得できませんでした。",
                        fent.ID, cn.get_SingleID(i)));
                    continue;
                }
                if (!singleLine.OnLineIDs.Contains(fent.ID)) {
                    ValleLia.Application.Message.Debug(string.Format(
                        "FacilityEntity({0})の単線({1})に自分のIDが含まれていません。",
                        fent.ID, cn.get_SingleID(i)));
                }
            }
        }
    }
}
