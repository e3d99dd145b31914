/*
 * Lets the user pick one smoke exhaust duct route or fixture, then groups the smoke exhaust
 * outlets reached from it into rooms and gives each room a smoke exhaust area, creating an area
 * where a room has none. OnSelectingEntity filters what can be picked. OnSelectChangedEntity loads
 * the drawing's area setting into the smokeExhaustAreaSetting field. AreaAutoCreate then edits
 * that object and the outlets' area IDs. Back in OnSelectChangedEntity the edited setting is
 * compared with the stored one: when equal only the pending entity updates are flushed, otherwise
 * the setting is stored, container volumes and static pressure are recalculated, and then the
 * command ends.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Commands.Fabricate;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// Cad[排煙区画自動作成] (SmokeExhaustAreaAutoCreate) Smoke extraction area automatic generation
    /// </summary>
    public class SmokeExhaustAreaAutoCreate : FacilityCommand
    {
        #region フィールド
        /// <summary>
        /// 部屋と排煙吹出口の対応
        /// </summary>
        /// <remarks>
        /// 上から下に部屋を訪問をしていくと、
        /// ・内包する排煙吹出口リスト
        /// ・フロアー
        /// ・部屋名
        /// を記録して置くクラス。
        /// </remarks>
        private class DiffuersOfRoom
        {
            /// <summary>
            /// フロアー名
            /// </summary>
            private string baseFloorName;

            /// <summary>
            /// 部屋名
            /// </summary>
            private string roomName;

            /// <summary>
            /// 内包する吹出口リスト
            /// </summary>
            private List<FacilityEntity> diffusers = null;

            /// <summary>
            /// コンストラクター
            /// </summary>
            /// <param name="baseFloorName">フロアー名</param>
            /// <param name="roomName">部屋名</param>
            /// <param name="diffusers">吹出口リスト</param>
            public DiffuersOfRoom(string baseFloorName, string roomName, List<FacilityEntity> diffusers)
            {
                this.baseFloorName = baseFloorName;
                this.roomName = roomName;
                this.diffusers = diffusers;
            }

            /// <summary>
            /// 吹出口リスト
            /// </summary>
            public List<FacilityEntity> Diffusers
            {
                get { return diffusers; }
            }

            /// <summary>
            /// フロアー名
            /// </summary>
            public string BaseFloorName
            {
                get { return baseFloorName; }
            }

            /// <summary>
            /// 部屋名
            /// </summary>
            public string RoomName
            {
                get { return roomName; }
            }

            /// <summary>
            /// 此の部屋をカバーする面積ゾーンの ID
            /// </summary>
            /// <remarks>
            /// この部屋の吹出口の何れかが面積ゾーンに所属していたら、
            /// 其の ID を取得する。
            /// </remarks>
            public uint MainSmokeExhaustAreaId
            {
                // Scans the outlets in list order and returns the first nonzero area ID among
                // those with area assignment enabled; entities that are not ISmokeExhaustDiffuser
                // or are disabled are skipped. For IDs [0, 4, 9] it returns 4, and for an empty
                // list or all-zero IDs it returns 0, which AreaAutoCreate reads as a room with no
                // area yet.
                get
                {
                    foreach (FacilityEntity entity in diffusers)
                    {
                        ISmokeExhaustDiffuser diffuser = entity as ISmokeExhaustDiffuser;
                        if (diffuser != null)
                        {
                            if (diffuser.IsEnabledSmokeExhaustArea)
                            {
                                if (diffuser.SmokeExhaustAreaID != 0)
                                {
                                    return diffuser.SmokeExhaustAreaID;
                                }
                            }
                        }
                    }

                    return 0;
                }
            }
        }
        #endregion フィールド

        #region コマンド初期化

        /// <summary>
        /// Selection set handed over in OnInitialize; OnSelectChangedEntity reads only its first
        /// item.
        /// </summary>
        SelectEntity cmdSelectEntity = null;
        /// <summary>
        /// Working area setting loaded in OnSelectChangedEntity; AreaAutoCreate adds areas and
        /// adjacency to it, so it must be assigned before AreaAutoCreate runs.
        /// </summary>
        ValleLia.Tools.SmokeExhaustAreaSetting smokeExhaustAreaSetting = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SmokeExhaustAreaAutoCreate()
            : base()
        {
        }

        /// <summary>
        /// コマンド初期化(入力形式）
        /// </summary>
        /// <param name="cmd">コマンドラインから入力された文字列</param>
        /// <param name="args">同上</param>
        /// <returns>true/false=初期化成功/失敗</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            cmdSelectEntity = selectEntity;
            // With single select set and the set cleared, Items[0] in OnSelectChangedEntity is
            // expected to be the entity picked in this command.
            selectEntity.SetSingleSelect();
            cmdSelectEntity.Clear();

            return true;
        }

        /// <summary>
        /// コマンドの開始
        /// </summary>
        public override void OnStart()
        {
            this.SelectItem = cmdSelectEntity;
            this.OperationMessage = "Select the system to create the smoke extraction area. Generates a smoke extraction area based on the room name of the appliance connected to the system.";
        }

        /// <summary>
        /// コマンドの終了
        /// </summary>
        public override void OnEnd()
        {
        }

        /// <summary>
        /// エンティティの選択前
        /// </summary>
        /// <param name="entity">選択された試行変更</param>
        /// <returns>true/false=OK/キャンセル</returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Only facility entities that are not pipe-purpose entities are pickable; non-route
            // entities pass without further checks, while routes must also belong to a Purpose
            // whose category name equals the literal below.
            FacilityEntity facilityEntity = entity as FacilityEntity;
            if (facilityEntity == null)
            {
                return false;
            }

            if (facilityEntity.IsPipePurpose())
            {
                return false;
            }


            // 排煙系にぞくさせるか
            if (facilityEntity.IsRoute())
            {
                // A route whose PurposeID does not resolve to a Purpose is rejected.
                Purpose purpose = FindEntity(facilityEntity.PurposeID) as Purpose;
                if (purpose == null)
                {
                    return false;
                }

                string category = "排煙ダクト";
                if (purpose.PurposeCategory.Name != category)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 選択変更後
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            // The setting entity is created when the drawing has none, so setting is non-null
            // below; the value from Get is what AreaAutoCreate edits through the field.
            ValleLia.Entities.Facility.SmokeExhaustAreaSetting setting = FindEntity(typeof(ValleLia.Entities.Facility.SmokeExhaustAreaSetting)) as ValleLia.Entities.Facility.SmokeExhaustAreaSetting;
            if (setting == null)
            {
                setting = CreateEntity(typeof(ValleLia.Entities.Facility.SmokeExhaustAreaSetting)) as ValleLia.Entities.Facility.SmokeExhaustAreaSetting;
            }

            ValleLia.Tools.SmokeExhaustAreaSetting smokeExhaustAreaSetting = setting.Get();
            this.smokeExhaustAreaSetting = smokeExhaustAreaSetting;
            // The command ends without changes when there is no area setting, nothing was picked,
            // or the first pick is not a facility entity.
            if (smokeExhaustAreaSetting == null)
            {
                CommandEnd();
                return;
            }
            if (cmdSelectEntity.Count == 0)
            {
                CommandEnd();
                return;
            }

            FacilityEntity baseEntity = cmdSelectEntity.Items[0].Entity as FacilityEntity;
            if (baseEntity == null)
            {
                CommandEnd();
                return;
            }

            DbEntities entities = AreaAutoCreate(baseEntity);
            if (entities != null)
            {
                // If the edited setting equals the stored one, no area was added; the pending
                // outlet ID changes made on existing areas are still written.
                if (smokeExhaustAreaSetting.IsEquals(setting.Get()))
                {
                    FlushUpdateEntities();
                }
                else
                {
                    // 更新する
                    setting.Set(smokeExhaustAreaSetting);

                    // 再計算する
                    foreach (ValleLia.Entities.Facility.Container container in get_Entities(typeof(ValleLia.Entities.Facility.Container)))
                    {
                        // Volume data is recalculated only for containers that have a node list,
                        // after setting.Set has stored the edited areas; the flush and the static
                        // pressure pass come after it, in that order.
                        if (container.Nodes != null)
                        {
                            Calc_UpdateVolumeData(1, container);
                        }
                    }

                    FlushUpdateEntities();

                    Calc_UpdateStaticPressure();
                }
            }
            else
            {
                // A null result discards the pending entity updates instead of flushing them.
                CancelUpdateEntities();
            }

            

            CommandEnd();
        }

        #endregion コマンド初期化

        #region ルーバー
        /// <summary>
        /// ラバーの追加
        /// </summary>
        /// <param name="textMark">テキスト等</param>
        /// <param name="color">色</param>
        private void AddRubber(TextMark textMark, Color color)
        {
            // Builds a visible rubber primitive holding the text mark, drawn in the one given
            // color, and registers it with the command.
            RubberOfPrimitive rubber = new RubberOfPrimitive();
            rubber.Visible = true;
            rubber.SetFixColor(color);
            rubber.Add(textMark);
            AddRubberItem(rubber);
        }
        #endregion ルーバー

        #region 面積自動作成

        /// <summary>
        /// 面積の自動作成
        /// </summary>
        /// <param name="baseEntity">選択したエンティティ</param>
        /// <returns>対象のエンティティ</returns>
        private DbEntities AreaAutoCreate(FacilityEntity baseEntity)
        {
            // For a SingleLine the first OnLineIDs entry that resolves to a facility entity
            // becomes the starting point; any other entity is used as picked. If no entry
            // resolves, entity stays null.
            FacilityEntity entity = null;
            if (typeof(SingleLine).IsInstanceOfType(baseEntity))
            {
                // 所属してる配管のうち吹出口との関わりが深そうなもの
                foreach (uint id in ((SingleLine)baseEntity).OnLineIDs)
                {
                    FacilityEntity onLine = FindEntity(id) as FacilityEntity;
                    if (onLine != null)
                    {
                        entity = onLine;
                        break;
                    }
                }
            }
            else
            {
                entity = baseEntity;
            }


            // The returned collection is what the caller tests for null; a non-null result leads
            // to flushing or storing the changes.
            DbEntities entities = new DbEntities();

            List<FacilityEntity> baseDiffusers = null;

            // GetSortedTerminalFixtures also fills baseDiffusers through the ref parameter, and
            // the grouping below walks baseDiffusers in that order. A null result returns just the
            // starting entity, so no area is created.
            List<FacilityEntity> diffusers = GetSortedTerminalFixtures(entity, ref baseDiffusers);
            if (diffusers == null)
            {
                entities.Add(entity);
                return entities;
            }

            // 排煙吹出もの
            List<FacilityEntity> smokeExhaustDiffusers = new List<FacilityEntity>();
            foreach (FacilityEntity diffuser in baseDiffusers)
            {
                entities.Add(diffuser);

                ISmokeExhaustDiffuser smoke = diffuser as ISmokeExhaustDiffuser;
                // Only outlets with area assignment enabled take part in room grouping and area
                // assignment; the others are still added to the returned collection but left
                // untouched.
                if (smoke != null && smoke.IsEnabledSmokeExhaustArea)
                {
                    smokeExhaustDiffusers.Add(diffuser);
                }
            }

            // 部屋と対応付する
            List<DiffuersOfRoom> diffusersOfRooms = new List<DiffuersOfRoom>();

            List<FacilityEntity> roomDiffusers = new List<FacilityEntity>();
            // Consecutive outlets stay in one room while floor, room zone name and container match
            // and both names are non-empty, so an outlet with no room name always forms a group on
            // its own, named RoomUnset. Example: outlets A and B in room R1, C with no room and D
            // in R2 give groups [A, B], [C], [D].
            foreach (FacilityEntity diffuer in smokeExhaustDiffusers)
            {
                // 新たな部屋の調査か?
                if (roomDiffusers.Count > 0)
                {
                    FacilityEntity lastDiffuser = roomDiffusers[roomDiffusers.Count - 1];
                    string oldRoomName = lastDiffuser.GetDependOnZone("___ROOM___", true);
                    string newRoomName = diffuer.GetDependOnZone("___ROOM___", true);

                    if (lastDiffuser.BaseFloor != diffuer.BaseFloor ||
                        oldRoomName != newRoomName ||
                        lastDiffuser.ContainerID != diffuer.ContainerID ||
                        string.IsNullOrEmpty(oldRoomName) == true ||
                        string.IsNullOrEmpty(newRoomName)== true)
                    {
                        // The group is named after its last outlet's room, which the split
                        // conditions make the room of every outlet in it.
                        string roomName = oldRoomName;
                        if (string.IsNullOrEmpty(oldRoomName) == true)
                        {
                            roomName = "RoomUnset";
                        }

                        DiffuersOfRoom roomOfDiffuers = new DiffuersOfRoom(lastDiffuser.BaseFloor, roomName, roomDiffusers);
                        diffusersOfRooms.Add(roomOfDiffuers);
                        roomDiffusers = new List<FacilityEntity>();
                    }
                }

                roomDiffusers.Add(diffuer);
            }

            // The loop closes a group only when the next outlet differs, so the final open group
            // is closed here.
            if (roomDiffusers.Count > 0)
            {
                FacilityEntity lastDiffuser = roomDiffusers[roomDiffusers.Count - 1];
                string oldRoomName = lastDiffuser.GetDependOnZone("___ROOM___", true);
                if (string.IsNullOrEmpty(oldRoomName) == true)
                {
                    oldRoomName = "RoomUnset";
                }

                DiffuersOfRoom roomOfDiffuers = new DiffuersOfRoom(lastDiffuser.BaseFloor, oldRoomName, roomDiffusers);
                diffusersOfRooms.Add(roomOfDiffuers);
            }

            // A room group whose outlets already belong to different areas is split at the first
            // outlet whose nonzero ID differs from the first nonzero ID seen. With IDs [0, 5, 0,
            // 7, 7] the group becomes [0, 5, 0] and [7, 7]; the second part is inserted at n + 1
            // and checked on the next pass, so a group with three or more areas is split
            // repeatedly.
            for (int n = 0; n < diffusersOfRooms.Count; ++n)
            {
                uint areaId = 0;
                List<FacilityEntity> dsv = diffusersOfRooms[n].Diffusers;
                for (int m = 0; m < dsv.Count; ++m)
                {
                    if (typeof(ISmokeExhaustDiffuser).IsInstanceOfType(dsv[m]))
                    {
                        uint id = ((ISmokeExhaustDiffuser)dsv[m]).SmokeExhaustAreaID;
                        if (areaId == 0)
                        {
                            areaId = id;
                        }
                        else if (id != 0)
                        {
                            if (areaId != id)
                            {
                                // 面積が混在している
                                List<FacilityEntity> rightDiffusers = new List<FacilityEntity>();
                                for (int r = 0; r < m; ++r)
                                {
                                    rightDiffusers.Add(dsv[r]);
                                }
                                diffusersOfRooms[n] = new DiffuersOfRoom(diffusersOfRooms[n].BaseFloorName, diffusersOfRooms[n].RoomName, rightDiffusers);


                                List<FacilityEntity> errDiffusers = new List<FacilityEntity>();
                                for (int l = m; l < dsv.Count; ++l)
                                {
                                    errDiffusers.Add(dsv[l]);
                                }

                                diffusersOfRooms.Insert(n + 1, new DiffuersOfRoom(diffusersOfRooms[n].BaseFloorName, diffusersOfRooms[n].RoomName, errDiffusers));
                                break;
                            }
                        }
                    }
                }
            }


            // 部屋に面積ゾーン設定する
            DiffuersOfRoom prevDiffusersOfRoom = null;
            // areaIsCreated carries whether the previous group needed a new area, so adjacency is
            // recorded only when at least one of two neighbouring groups got a newly created area.
            bool areaIsCreated = false;
            foreach (DiffuersOfRoom diffusersOfRoom in diffusersOfRooms)
            {
                // 面積が見つからなければ、面積ゾーンを作成する。
                uint areaId = diffusersOfRoom.MainSmokeExhaustAreaId;
                bool startToCreate = false;
                // A group with no existing area gets a new one on its floor, named through
                // GetEnabledNewAreaName from the floor and room name.
                if (areaId == 0)
                {
                    // 面積ゾーンを作成する
                    string newAreaName = smokeExhaustAreaSetting.GetEnabledNewAreaName(diffusersOfRoom.BaseFloorName, diffusersOfRoom.RoomName);
                    areaId = smokeExhaustAreaSetting.AddArea(diffusersOfRoom.BaseFloorName, newAreaName).ID;
                    startToCreate = true;
                }

                // Every outlet in the group, including those with ID 0, gets the group's area ID;
                // after the split above each group holds at most one distinct nonzero ID, so no
                // outlet is moved from one existing area to another.
                foreach (FacilityEntity entity2 in diffusersOfRoom.Diffusers)
                {
                    ISmokeExhaustDiffuser diffuser = entity2 as ISmokeExhaustDiffuser;
                    if (diffuser != null)
                    {
                        if (diffuser.IsEnabledSmokeExhaustArea)
                        {
                            diffuser.SmokeExhaustAreaID = areaId;
                        }
                    }
                }

                // 隣接設定
                if (prevDiffusersOfRoom != null)
                {
                    // Both IDs are read after the assignment above, so the current group's ID is
                    // areaId. Only the current area records the previous one as adjacent, and only
                    // when both areas exist and share a floor.
                    ValleLia.Tools.SmokeExhaustArea curArea = smokeExhaustAreaSetting.get_Area(prevDiffusersOfRoom.MainSmokeExhaustAreaId);
                    ValleLia.Tools.SmokeExhaustArea newArea = smokeExhaustAreaSetting.get_Area(diffusersOfRoom.MainSmokeExhaustAreaId);
                    if (curArea != null && newArea != null)
                    {
                        if (curArea.BaseFloorName == newArea.BaseFloorName)
                        {
                            if (areaIsCreated || startToCreate)
                            {
                                newArea.AddAdjacentArea(prevDiffusersOfRoom.MainSmokeExhaustAreaId);
                            }
                        }
                    }
                }

                prevDiffusersOfRoom = diffusersOfRoom;
                areaIsCreated = startToCreate;
            }

            // The collection holds every outlet from baseDiffusers, while the new areas and
            // adjacency live in smokeExhaustAreaSetting for the caller to store.
            return entities;
        }
        #endregion 面積自動作成
    }
}
