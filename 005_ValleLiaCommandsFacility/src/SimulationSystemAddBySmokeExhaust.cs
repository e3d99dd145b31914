/*
 * Builds smoke exhaust simulation systems from smoke exhaust areas and adds them to the
 * supply-and-exhaust simulation document. OnInitialize reads the mode and ids from the arguments,
 * and OnStart sends control to the single-area path or the fire-section group path, then ends the
 * command. Both paths call CreateSimulationSystems to build a temporary document holding one
 * system per qualifying diffuser. AddEntitiesToSystem fills each of those systems with the route
 * from the diffuser to its topmost route node. The chosen systems' static pressure sets are then
 * copied into new systems under a group named after the area group, and the calculations and panel
 * are refreshed.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Databases;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// スモークエリア系統追加コマンド
    /// </summary>
    public class SimulationSystemAddBySmokeExhaust : FacilityCommand
    {
        /// <summary>
        /// コマンドモード
        /// </summary>
        private enum CmdMode
        {
            /// <summary>
            /// なし
            /// </summary>
            None,

            /// <summary>
            /// 単体スモークエリア系統追加
            /// </summary>
            SimpleAdd,

            /// <summary>
            /// グループスモークエリア系統追加
            /// </summary>
            GroupAdd,
        }

        /// <summary>
        /// Set by OnInitialize; None makes OnStart add nothing and show the not-found notice.
        /// </summary>
        private CmdMode commandMode;
        /// <summary>
        /// Read only on the GroupAdd path.
        /// </summary>
        private uint argSmokeExhaustAreaGroupId;
        /// <summary>
        /// Filled for every mode except GroupAdd, but read only by the SimpleAdd path.
        /// </summary>
        private UInt32Collection argSmokeExhaustAreaIds;

        /// <summary>
        /// args[1] selects the mode and args[2] onward are ids, so args {x, "SimpleAdd", "5", "7"}
        /// gives area ids {5, 7}.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Fewer than three arguments means no mode or id was given, so initialization is
            // rejected.
            if (args.Length < 3)
            {
                return false;
            }

            if (args[1] == "SimpleAdd")
            {
                this.commandMode = CmdMode.SimpleAdd;
            }
            else if (args[1] == "GroupAdd")
            {
                this.commandMode = CmdMode.GroupAdd;
            }
            else
            {
                // An unknown mode string still falls through to id parsing below, but OnStart then
                // does nothing.
                this.commandMode = CmdMode.None;
            }

            if (this.commandMode == CmdMode.GroupAdd)
            {
                // GroupAdd uses only args[2]; any further arguments are ignored.
                this.argSmokeExhaustAreaGroupId = StringConvert.ToUInt32(args[2]);
            }
            else
            {
                this.argSmokeExhaustAreaIds = new UInt32Collection();
                for (int i = 2; i < args.Length; i++)
                {
                    this.argSmokeExhaustAreaIds.Add(StringConvert.ToUInt32(args[i]));
                }
            }
            return true;
        }

        public override void OnStart()
        {
            bool succeeded = false;
            // Only the group path sets this, so a dialog cancel does not also produce the
            // not-found notice.
            bool isUserCancelled = false;
            switch (this.commandMode)
            {
                case CmdMode.SimpleAdd:
                    succeeded = AddSystemsBySimpleAdd();
                    break;
                case CmdMode.GroupAdd:
                    succeeded = AddSystemsByGroupAdd(ref isUserCancelled);
                    break;
            }
            // This notice also appears for None mode, because succeeded stays false.
            if (!succeeded && !isUserCancelled)
            {
                MessageBox.ShowInformation("追加できる系統は見つかりませんでした。", this.Name);
            }
            this.CommandEnd();
        }

        /// <summary>
        /// 単体スモークエリア系統追加
        /// 選択した火災区画から単体系統を作成
        /// </summary>
        /// <returns></returns>
        private bool AddSystemsBySimpleAdd()
        {
            // The fire section comes from the first listed id that resolves to an existing area;
            // the rest act only as a filter later. If none resolve, it stays 0.
            uint fireSectionID = 0;
            foreach (uint smokeExhaustAreaID in this.argSmokeExhaustAreaIds)
            {
                ValleLia.Tools.SmokeExhaustArea smokeExhaustArea = this.Database.SmokeExhaustAreas[smokeExhaustAreaID];
                if (smokeExhaustArea != null)
                {
                    fireSectionID = smokeExhaustArea.GroupID;
                    break;
                }
            }
            SimulationDocumentSmokeExhaust doc = this[SimulationClassification.SupplyAndExhaust] as SimulationDocumentSmokeExhaust;
            if (doc == null)
            {
                return false;
            }
            ValleLia.Tools.SmokeExhaustAreaGroup group = this.SmokeExhaustAreaSetting.get_AreaGroup(fireSectionID);
            if (group == null)
            {
                return false;
            }
            SimulationSystemGroup systemGroup = null;
            // An existing group with the area group's name is reused; the fan code is copied only
            // when a new group is created and it is a duct group.
            if (!doc.TryGetSystemGroup(group.Name, ref systemGroup))
            {
                systemGroup = doc.AddSystemGroup(group.Name);
                (systemGroup as SimulationSystemGroupDuct)?.SetFanCode(group.FanCode);
            }
            doc.SelectedSystemGroup = systemGroup;
            // The listed ids restrict generation to diffusers in those areas of the fire section.
            SimulationDocumentDuct generatedDoc = this.CreateSimulationSystems(fireSectionID, this.argSmokeExhaustAreaIds);
            var ids = new UInt32Collection();
            foreach (ValleLia.Tools.SimulationSystem system in generatedDoc.GetSortedSystems())
            {
                ValleLia.Tools.SimulationSystem system2 = doc.AddSystem(system.Name, systemGroup.ID);
                if (system is SimulationSystemDuct && system2 is SimulationSystemDuct)
                {
                    // The name AddSystem assigned is saved and restored around
                    // SetStaticPressureSet, so copying the set cannot leave the generated system's
                    // name behind.
                    string name = system2.Name;
                    (system2 as SimulationSystemDuct).SetStaticPressureSet((system as SimulationSystemDuct).GetStaticPressureSet());
                    system2.SetName(name);
                    // Only duct systems are collected, and these ids become the checked systems in
                    // the panel.
                    ids.Add(system2.ID);
                }
            }
            this.Document.SetDirtyOfCalculations();
            // 静圧計算実行と計算書出力時の内部設備仕様書の初期化は、コマンドを抜けるときに呼び出す。
            this.Calc_UpdateStaticPressure();
            this.SimulationPanel.SimulationUpdatePanel();
            this.SimulationPanel.SetSystemCheckIds(ids);
            // Success is reported even when the generated document had no systems.
            return true;
        }

        /// <summary>
        /// Builds systems for the whole fire section, lets the user pick them in a dialog, and
        /// replaces any existing group of the same name. Sets isUserCancelled only when the dialog
        /// is not confirmed.
        /// </summary>
        private bool AddSystemsByGroupAdd(ref bool isUserCancelled)
        {
            // スモークエリア系統ドキュメント取得
            SimulationDocumentSmokeExhaust doc = this[SimulationClassification.SupplyAndExhaust] as SimulationDocumentSmokeExhaust;
            if (doc == null)
            {
                return false;
            }
            
            // 火災区画取得
            uint smokeSystemId = this.argSmokeExhaustAreaGroupId;
            ValleLia.Tools.SmokeExhaustAreaGroup areaGroup = this.SmokeExhaustAreaSetting.get_AreaGroup(smokeSystemId);
            if (areaGroup == null)
            {
                return false;
            }

            // 既存スモークエリア系統チェック
            bool re = false;
            // A group with ID 0 skips the duplicate-name check.
            if (areaGroup.ID != 0 && doc.ContainsSystemGroup(areaGroup.Name))
            {
                if (MessageBox.ShowQuestionYesNo("既に同名の系統グループがあります。新しい系統グループに差し替えますが続行しますか？", this.Name) != DialogResult.Yes)
                {
                    return false;
                }
                // The old group is removed only after the dialog returns OK, so cancelling leaves
                // it untouched.
                re = true;
            }

            // 仮のスモークエリア系統グループを作成
            SimulationDocumentDuct generatedDoc = this.CreateSimulationSystems(this.argSmokeExhaustAreaGroupId, null);
            // Returning here also guarantees that the three checkSystem variables below are
            // non-null.
            if (generatedDoc.SystemCount == 0)
            {
                return false;
            }

            // デフォルトチェック対象を決定
            SimulationSystem checkSystem1 = null;
            SimulationSystem checkSystem2 = null;
            SimulationSystem checkSystem3 = null;
            // The strict less-than keeps the earliest system in sorted order when values tie.
            foreach (ValleLia.Tools.SimulationSystem system in generatedDoc.GetSortedSystems())
            {
                // 最大静圧を持つ系統
                if (checkSystem1 == null || checkSystem1.TotalPressure < system.TotalPressure)
                {
                    checkSystem1 = system;
                }

                // 配管長が最長の系統
                if (checkSystem2 == null || checkSystem2.TotalLength < system.TotalLength)
                {
                    checkSystem2 = system;
                }

                // 器具風量が最大の系統
                if (checkSystem3 == null || checkSystem3.get_FixtureFlowVolume(true) < system.get_FixtureFlowVolume(true))
                {
                    checkSystem3 = system;
                }
            }

            // スモークエリア系統情報表示ダイアログを表示
            UInt32Collection checkedSystemIds = new UInt32Collection();
            // One system may lead in several criteria, so between one and three ids are
            // pre-checked.
            if (!checkedSystemIds.Contains(checkSystem1.ID)) checkedSystemIds.Add(checkSystem1.ID);
            if (!checkedSystemIds.Contains(checkSystem2.ID)) checkedSystemIds.Add(checkSystem2.ID);
            if (!checkedSystemIds.Contains(checkSystem3.ID)) checkedSystemIds.Add(checkSystem3.ID);
            // 自動で系統が複数作成されるダクトエリアなので複数選択ダイアログを使用
            SimulationSystemMultiSelectDialog simulationSystemMultiSelectDialog = new SimulationSystemMultiSelectDialog(this.Document, generatedDoc, checkedSystemIds, SimulationClassification.SupplyAndExhaust);
            // The dialog starts with the area group's fan code; the value the user leaves there is
            // read back below.
            simulationSystemMultiSelectDialog.FanCode = areaGroup.FanCode;
            if (ModalDialog.Show(simulationSystemMultiSelectDialog, "Cmd.Facility.SimulationSystemMultiSelectDialog") != DialogResult.OK)
            {
                isUserCancelled = true;
                return false;
            }

            // 既存同名削除
            if (re)
            {
                SimulationSystemGroup removeTargetGroup = null;
                if (doc.TryGetSystemGroup(areaGroup.Name, ref removeTargetGroup))
                {
                    doc.RemoveSystemGroup(removeTargetGroup.ID, true);
                }
            }

            // 本番スモークエリア系統グループを作成
            if (!(doc.AddSystemGroup(areaGroup.Name) is SimulationSystemGroupSmokeExhaust systemGroup))
            {
                return false;
            }
            systemGroup.SetFanCode(simulationSystemMultiSelectDialog.FanCode);

            // 選択された系統を操作対象にする
            doc.SelectedSystemGroup = systemGroup;

            // 選択された系統をスモークエリア系統グループに作成
            UInt32Collection ids = new UInt32Collection();
            foreach (ValleLia.Tools.SimulationSystem system in simulationSystemMultiSelectDialog.GetCheckedSystems())
            {
                ValleLia.Tools.SimulationSystem system2 = doc.AddSystem(system.Name, systemGroup.ID);
                if (system is SimulationSystemDuct && system2 is SimulationSystemDuct)
                {
                    string name = system2.Name;
                    (system2 as SimulationSystemDuct).SetStaticPressureSet((system as SimulationSystemDuct).GetStaticPressureSet());
                    system2.SetName(name);
                    ids.Add(system2.ID);
                }
            }

            // 新規作成するダクト設備系統の場合、初めに追加される新規作成グループはデフォルト系統グループかどうかを判定する。
            if (typeof(SimulationSystemGroupDuct).IsInstanceOfType(systemGroup))
            {
                if (systemGroup.IsDefaultGroup)
                {
                    doc.SetFanCodeOfDefaultGroup(simulationSystemMultiSelectDialog.FanCode); // デフォルトグループのファンコード設定
                }
                else
                {
                    systemGroup.SetFanCode(simulationSystemMultiSelectDialog.FanCode); // 選択した系統グループのファンコード設定
                }
            }

            this.Document.SetDirtyOfCalculations();
            // 静圧計算実行と計算書出力時の内部設備仕様書の初期化は、コマンドを抜けるときに呼び出す。
            this.Calc_UpdateStaticPressure();
            this.SimulationPanel.SimulationUpdatePanel();
            this.SimulationPanel.SetSystemCheckIds(ids);
            return true;
        }

        /// <summary>
        /// Orders areas by their position in the group, optionally limited to areaIdsFilter. For
        /// example, areas 10, 11 and 12 with filter {10, 12} give orders {10:0, 12:1}. Then one
        /// named system is created per valid diffuser, in that order.
        /// </summary>
        private SimulationDocumentDuct CreateSimulationSystems(uint smokeExhaustAreaGroupId, UInt32Collection areaIdsFilter)
        {
            // 火災区画に含まれるスモークエリアの並び順を取得
            Dictionary<uint, int> orders = new Dictionary<uint, int>();
            int nextOrder = 0;
            foreach (ValleLia.Tools.SmokeExhaustArea area in this.SmokeExhaustAreaSetting.GetAreasInGroup(smokeExhaustAreaGroupId))
            {
                if (areaIdsFilter == null || areaIdsFilter.Contains(area.ID))
                {
                    // A repeated area id would take the later position.
                    orders[area.ID] = nextOrder++;
                }
            }

            // 対象スモークエリアに属する排煙口をスモークエリアの並び順でソート
            List<Tuple<int, EntityKey>> orderedDiffusers = new List<Tuple<int, EntityKey>>();
            foreach (EntityKey item in this.Document.GetSmokeExhaustEdgeEntityKeys())
            {
                if (this.FindEntity(item) is ISmokeExhaustDiffuser smokeExhaustDiffuser)
                {
                    int value;
                    if (orders.TryGetValue(smokeExhaustDiffuser.SmokeExhaustAreaID, out value))
                    {
                        orderedDiffusers.Add(new Tuple<int, EntityKey>(value, item));
                    }
                }
            }

            // Sorting the tuples puts diffusers in area order; diffusers of the same area are
            // ordered by comparing their keys.
            orderedDiffusers.Sort();

            // ソート順に系統を作成
            SimulationDocumentDuct simulationDocumentDuct = new SimulationDocumentSmokeExhaust();
            foreach (Tuple<int, EntityKey> item2 in orderedDiffusers)
            {
                EntityKey key = item2.Item2;
                if (!(this.FindEntity(key) is FacilityEntity facilityEntity))
                {
                    continue;
                }
                // Diffusers with the area disabled or with area id 0 produce no system.
                if (!(facilityEntity is ISmokeExhaustDiffuser diffuser1 && diffuser1.IsEnabledSmokeExhaustArea && diffuser1.SmokeExhaustAreaID != 0))
                {
                    continue;
                }
                ContainerNode containerNode1 = facilityEntity.GetContainerNode();
                if (containerNode1 == null)
                {
                    continue;
                }

                // The system route runs from the diffuser's node up to the topmost route node
                // found for simulation; without one, the diffuser is skipped.
                ContainerNode mostParentRouteNodeForSimulation = FacilityCommand.GetMostParentRouteNodeForSimulation(facilityEntity.Database, containerNode1);
                if (mostParentRouteNodeForSimulation == null)
                {
                    continue;
                }
                if (!(facilityEntity.Database.FindEntity(mostParentRouteNodeForSimulation.ID) is FacilityEntity entity1))
                {
                    continue;
                }
                ValleLia.Tools.SmokeExhaustArea smokeExhaustArea = facilityEntity.Database.SmokeExhaustAreas[diffuser1.SmokeExhaustAreaID];
                if (smokeExhaustArea == null)
                {
                    continue;
                }
                string baseFloor = facilityEntity.BaseFloor;
                string name = smokeExhaustArea.Name;
                // The system is named floor + "-" + area name, for example "2F-A1". It is added to
                // the document before its entities, so it stays even if AddEntitiesToSystem fails.
                SimulationSystem system1 = simulationDocumentDuct.AddSystem(baseFloor + "-" + name);
                AddEntitiesToSystem(system1, facilityEntity, entity1);
            }

            return simulationDocumentDuct;
        }

        /// <summary>
        /// Fills targetSystem's static pressure set with the route nodes between two entities.
        /// Returns false if either entity has no container node, no route is found, or the system
        /// is not a duct system.
        /// </summary>
        private bool AddEntitiesToSystem(SimulationSystem targetSystem, FacilityEntity facilityEntity1, FacilityEntity facilityEntity2)
        {
            ContainerNode containerNode1 = facilityEntity1.ContainerNode;
            ContainerNode containerNode2 = facilityEntity2.ContainerNode;
            if (containerNode1 == null || containerNode2 == null)
            {
                return false;
            }

            // 経路ノードを経路順で取得
            List<ContainerNode> intervalNodes = Command.Calc_GetIntervalNodes(facilityEntity1.Database, containerNode1, containerNode2);
            // A null result means no route was found, and the error is shown once for each
            // diffuser affected.
            if (intervalNodes == null)
            {
                MessageBox.ShowError("区間を選択することができませんでした。間に機器が含まれるか、経路が途切れている可能性があります。", this.Name);
                return false;
            }

            if (!(targetSystem is SimulationSystemDuct simulationSystemDuct))
            {
                return false;
            }
            StaticPressureSet staticPressureSet = simulationSystemDuct.GetStaticPressureSet();

            // 以前から含まれているものは引き継いで再計算するので、現在のダクト経路を拡張用フラグを定義しておく
            Dictionary<EntityKey, bool> lists = new Dictionary<EntityKey, bool>();
            // Ids already in the set's intervals are marked true so that they are carried into the
            // expanded node list and recalculated.
            for (int i = 0; i < staticPressureSet.IntervalCount; i++)
            {
                foreach (uint iD in staticPressureSet.get_Interval(i).IDs)
                {
                    EntityKey item = new EntityKey(facilityEntity1.Database.ExternalID, iD);
                    lists[item] = true;
                }
            }

            Command.Calc_ExpandNodes(facilityEntity1.Database, intervalNodes, lists);

            // 静圧区間を(再)設定
            Command.Calc_SetStaticPressureInterval(staticPressureSet, facilityEntity1.Database, intervalNodes, true);

            return true;
        }
    }
}
