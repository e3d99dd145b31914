/*
 * Adds network elements to the simulation systems of one classification, either as one picked
 * section at a time or as whole systems found by walking the network from a picked element.
 * OnInitialize reads the classification and a mode from the arguments, sets up the selection rules
 * and hooks the panel's button event. OnSelectChangedEntity then hands each selection change to a
 * single or multiple handler. Single adds push a clone of the live document onto an undo stack
 * that OnBack pops. Multiple adds walk the network recursively into chains of element pairs, build
 * candidate systems from them and add the ones the user checks in a dialog.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using MessageBox = ValleLia.Application.MessageBox;
using ProgressBar = ValleLia.Application.ProgressBar;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// シミュレーションの系統追加を行うコマンドです。
    /// </summary>
    public partial class SimulationSystemAdd : FacilityCommand
    {
        /// <summary>
        /// Chosen from args[1] in OnInitialize. Every add and every undo reads and writes the
        /// document returned by this[classification].
        /// </summary>
        private SimulationClassification classification;
        /// <summary>
        /// Selection object passed to OnInitialize. It is cleared at start and end, after each
        /// successful single add, and by GetSelectBaseEntity.
        /// </summary>
        private SelectEntity selectEntity = null;
        /// <summary>
        /// Set from args[2]. OnStart uses it to pick the prompt, and OnSelectChangedEntity uses it
        /// to pick the handler.
        /// </summary>
        private CmdMode commandMode;
        /// <summary>
        /// Holds the delegate that OnInitialize subscribes to the panel's
        /// SimulationSystemAddButtonCheckOff event, so that OnEnd can remove it.
        /// </summary>
        private EventHandler eventBak = null;
        /// <summary>
        /// Built in OnInitialize for the same target method as eventBak.
        /// </summary>
        private EventHandler eventBakForSelRoute = null;
        /// <summary>
        /// Undo snapshots. A single add pushes a clone of the live document before changing it and
        /// pops the clone again if the add fails. OnBack pops one clone and copies it back into the
        /// live document. An empty stack means there is nothing to undo.
        /// </summary>
        private Stack<SimulationDocument> simulationDocumentStack = null;

        /// <summary>
        /// コマンド状態を取得します。
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
        }

        /// <summary>
        /// コマンドを初期化します。
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Kept so the selection handlers and OnEnd work on the same selection object.
            this.selectEntity = selectEntity;

            // オブジェクト選択は無効
            selectEntity.EnabledSelectModule = false;

            // 選択をクリア
            selectEntity.Clear();

            // 外部参照の選択は有効
            selectEntity.EnabledSelectExternal = true;

            // グループコマンドの対象は「ルートのつながった要素」のみのため除外
            selectEntity.EnabledSelectGroup = false;
            // Range selection is turned off as well, so picks arrive as individual elements.
            selectEntity.EnabledSelectRange = false;

            // Created before the argument check, so each run of the command starts with an empty
            // undo history.
            this.simulationDocumentStack = new Stack<SimulationDocument>();

            // args[1] and args[2] are both read below, so fewer than three entries returns false
            // before the mode is set or any event is hooked.
            if (args.Length < 3)
            {
                return false;
            }

            // The classification picks which simulation document this command edits.
            this.classification = StringConvert.ToEnum<SimulationClassification>(args[1]);

            // The comparisons are exact and case-sensitive. Any other text gives CmdMode.None, for
            // which OnStart sets no prompt and OnSelectChangedEntity falls through to the manual
            // single mode.
            if (args[2] == "Single")
            {
                this.commandMode = CmdMode.SingleAdd;
            }
            else if (args[2] == "SingleAuto")
            {
                this.commandMode = CmdMode.SingleAutoAdd;
            }
            else if (args[2] == "Multi")
            {
                this.commandMode = CmdMode.MultiAdd;
            }
            else
            {
                this.commandMode = CmdMode.None;
            }

            // Unchecking the add button on the simulation panel ends this command through
            // SimulationSystemAddCommandEnd. The delegate is stored so OnEnd can remove it.
            var simulationSystemAddCommandEnd = new System.EventHandler(this.SimulationSystemAddCommandEnd);
            this.eventBak = simulationSystemAddCommandEnd;
            this.SimulationPanel.SimulationSystemAddButtonCheckOff += simulationSystemAddCommandEnd;

            // Created for the same method as the handler above but not subscribed here.
            this.eventBakForSelRoute = new System.EventHandler(this.SimulationSystemAddCommandEnd);

            return true;
        }

        /// <summary>
        /// コマンドを開始します。
        /// </summary>
        public override void OnStart()
        {
            // Makes the prepared selection object the one the command framework fills with picks.
            this.SelectItem = this.selectEntity;

            // The prompt depends on the mode. SingleAdd asks for the first element of a section
            // because manual mode needs two picks.
            switch(this.commandMode)
            {
                case CmdMode.MultiAdd:
                    this.OperationMessage = "系統グループに追加する要素を選択します。";
                    break;
                case CmdMode.SingleAdd:
                    this.OperationMessage = "系統に追加する区間の1要素目を選択します。";
                    break;
                case CmdMode.SingleAutoAdd:
                    this.OperationMessage = "系統に追加する要素を選択します。";
                    break;
            }
        }

        /// <summary>
        /// コマンドを終了します。
        /// </summary>
        public override void OnEnd()
        {
            // Clears whatever was still selected so nothing stays picked after the command ends.
            this.selectEntity.Clear();

            var eventHandler = this.eventBak;
            // Removes the delegate stored in OnInitialize, so later button changes no longer call
            // CommandEnd on this finished command.
            this.SimulationPanel.SimulationSystemAddButtonCheckOff -= eventHandler;

            // Sets the panel's route-selection button back to unchecked.
            this.SimulationPanel.SimulationSetSelRouteButtonChecked(false);

            // GC.KeepAlive(this) only keeps this command object reachable up to this call. The
            // same call recurs before many returns in this class and has no other effect.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// [Enter]キーを押したときの処理を行います。
        /// </summary>
        public override void OnEnter()
        {
            // Enter finishes the command. Systems already added stay in the document.
            this.CommandEnd();
        }

        /// <summary>
        /// [Enter]キーを押したときのコマンド状態を行います。
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
        }

        /// <summary>
        /// [Back]キーを押したときの処理を行います。
        /// </summary>
        public override void OnBack()
        {
            // With no snapshot left there is nothing to undo, so Back ends the command and sets
            // ReSelectOnEnd.
            if (this.simulationDocumentStack.Count == 0)
            {
                this.ReSelectOnEnd = true;
                this.CommandEnd();
            }
            else
            {
                // Clears the panel's rubber-band display before the previous state is restored.
                this.SimulationPanel.SimulationClearRubber();
                // Restores the most recent snapshot by copying it into the live document for the
                // classification, rather than replacing that document object.
                var beforeDocument = this.simulationDocumentStack.Pop();
                SimulationDocument document = this[this.classification];
                document.Copy(beforeDocument);
                // Refreshes the system list and the view so they show the restored state.
                this.SimulationPanel.SimulationUpdateList();
                this.Invalidate();
            }
        }

        /// <summary>
        /// [Back]キーを押したときのコマンド状態を行います。
        /// </summary>
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always enabled, because it either undoes the last add or ends the command.
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 選択状態が変更された際に呼ばれます。
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            // Each selection change is routed by mode. Multi mode ends the command once its
            // handler reports true.
            switch (this.commandMode)
            {
                case CmdMode.MultiAdd:
                    if(this.SelectEntity_MultipleMode())
                    {
                        this.CommandEnd();
                    }
                    break;
                // Any mode other than MultiAdd and SingleAutoAdd, including None, runs manual
                // single selection with two picks.
                case CmdMode.SingleAdd:
                default:
                    this.SelectEntity_SingleMode(false);
                    break;
                // Automatic single mode needs only one pick, and the second end of the section is
                // derived from the route.
                case CmdMode.SingleAutoAdd:
                    this.SelectEntity_SingleMode(true);
                    break;
            }
        }

        /// <summary>
        /// 管路抵抗設計明細用の要素を複数選択したときの処理です。
        /// </summary>
        private bool MultipleSelectEntity_PipeResistance()
        {
            // Builds lifting-height systems automatically from one picked element. It needs the
            // classification's document to be a lifting-height document, and any other type
            // returns false.
            var simulationDocumentForAdd = this[classification] as SimulationDocumentLiftingHeight;
            if (simulationDocumentForAdd == null)
            {
                return false;
            }

            // 選択されている系統グループ名を取得
            var groupToSet = simulationDocumentForAdd.SelectedSystemGroup;
            // New systems are added under the group currently selected in that document. With no
            // group selected nothing is added.
            if (groupToSet == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // 単一線図要素は、それに繋がるダクト要素を取得する
            FacilityEntity fixtureEntity = this.GetSelectBaseEntity();
            // Resolves the single selected element, mapping a single-line element to the element
            // lying on it. Null means the pick was not usable.
            if (fixtureEntity == null)
            {
                return false;
            }

            // 選択した機器の最初のルート集合を取得
            var mostParentRouteEntity = FacilityCommand.GetMostParentRouteNodeForSimulation(fixtureEntity.Database, fixtureEntity.GetContainerNode());
            // The topmost route node above the element's container node is looked up. Null means
            // the element is not joined to a route.
            if (mostParentRouteEntity == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // 取得したルートが設備要素かどうか？
            var rootEntity = fixtureEntity.Database.FindEntity(mostParentRouteEntity.ID) as FacilityEntity;
            // The route node's ID must resolve to a facility entity in the element's own database.
            if (rootEntity == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // 自動で系統を追加
            var createSystemEnts = new List<List<AddSystemEntity>>();
            var passedNodes = new HashSet<ContainerNode>();
            var addEnts = new List<AddSystemEntity>();
            if (this.ReMultipleSelectEntity_PipeResistance(fixtureEntity, addEnts, createSystemEnts, passedNodes) && createSystemEnts.Count != 0)
            {
                // 同一の1系統を生成し、流量、経路が違うものを探して選択ダイアログに表示する
                // 最大1mのPtのシステム、最長L距離のシステム、Q流量が最大のシステム
                var simulationDocumentLiftingHeight = new SimulationDocumentLiftingHeight();
                if (!this.CreateSystem_PipeResistance(simulationDocumentLiftingHeight, createSystemEnts))
                {
                    return false;
                }

                // Three candidates are tracked: the largest total pressure, the longest total
                // length and the largest fixture flow volume. Because the comparisons are strict,
                // the earliest system in sorted order wins a tie.
                SimulationSystem maxPressureSystem = null;
                SimulationSystem maxLengthSystem = null;
                SimulationSystem maxFlowVolumeSystem = null;
                var endMovementIsReverse = false;
                // GetSortedSystems gives the order used for the tie rule above.
                foreach (var system in simulationDocumentLiftingHeight.GetSortedSystems())
                {
                    if (maxPressureSystem == null || maxPressureSystem.TotalPressure < system.TotalPressure)
                    {
                        maxPressureSystem = system;
                    }

                    if (maxLengthSystem == null || maxLengthSystem.TotalLength < system.TotalLength)
                    {
                        maxLengthSystem = system;
                    }

                    // The first system seeds the flow maximum. Its flow-direction flag comes from
                    // the end-side entity key, passed by ref starting from false.
                    if (maxFlowVolumeSystem == null)
                    {
                        maxFlowVolumeSystem = system;

                        var endKey = system.GetEndSideEntityKey();
                        this.Document.TryGetPurposeIsFlowReverse(endKey, ref endMovementIsReverse);
                    }
                    else
                    {
                        // Every later system gets its own flag, again starting from false, so each
                        // flow volume is read with that system's own direction.
                        var valueForMax = false;
                        var endKey = system.GetEndSideEntityKey();
                        this.Document.TryGetPurposeIsFlowReverse(endKey, ref valueForMax);

                        // The current maximum is re-read with its stored flag. When a larger flow
                        // is found, both the system and its flag are replaced.
                        var nowValue = maxFlowVolumeSystem.get_FixtureFlowVolume(endMovementIsReverse);
                        var value = system.get_FixtureFlowVolume(valueForMax);
                        if (nowValue < value)
                        {
                            maxFlowVolumeSystem = system;
                            endMovementIsReverse = valueForMax;
                        }
                    }
                }

                // Gathers the IDs of the three candidates without repeats. If one system is both
                // the pressure and the length maximum and another has the largest flow, the
                // collection holds two IDs.
                var systemIDs = new UInt32Collection();
                if (!systemIDs.Contains(maxPressureSystem.ID))
                {
                    systemIDs.Add(maxPressureSystem.ID);
                }
                if (!systemIDs.Contains(maxLengthSystem.ID))
                {
                    systemIDs.Add(maxLengthSystem.ID);
                }
                if (!systemIDs.Contains(maxFlowVolumeSystem.ID))
                {
                    systemIDs.Add(maxFlowVolumeSystem.ID);
                }

                // 対象系統からファンコードを取得
                var dialog = new SimulationSystemMultiSelectDialog(this.Document, simulationDocumentLiftingHeight, systemIDs, SimulationClassification.LiftingHeight);
                // The dialog gets the candidate document and these IDs. Any result other than OK
                // returns false with the target document unchanged.
                if (ModalDialog.Show(dialog, "Cmd.Facility.SimulationSystemMultiSelectDialog") != DialogResult.OK)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // 系統を作成して追加
                foreach (var system in dialog.GetCheckedSystems())
                {
                    // Each checked candidate becomes a new system in the target document, created
                    // under the selected group.
                    var newSystem = simulationDocumentForAdd.AddSystem(system.Name, groupToSet.ID);
                    if (typeof(SimulationSystemLiftingHeight).IsInstanceOfType(system) &&
                        typeof(SimulationSystemLiftingHeight).IsInstanceOfType(newSystem))
                    {
                        // The name given by AddSystem is saved before the candidate's
                        // lifting-height set is copied in and set again afterwards, so the new
                        // system keeps the name AddSystem gave it.
                        var newName = newSystem.Name;
                        ((SimulationSystemLiftingHeight)newSystem).SetLiftingHeightSet(((SimulationSystemLiftingHeight)system).GetLiftingHeightSet());
                        newSystem.SetName(newName);
                    }
                }

                // 選択グループのファンコードを設定
                if (typeof(SimulationSystemGroupLiftingHeight).IsInstanceOfType(groupToSet))
                {
                    // The fan code from the dialog is stored only for lifting-height groups. The
                    // default group is set through the document, and any other group is set
                    // directly.
                    if (groupToSet.IsDefaultGroup == true)
                    {
                        simulationDocumentForAdd.SetPumpCodeOfDefaultGroup(dialog.FanCode);
                    }
                    else
                    {
                        ((SimulationSystemGroupLiftingHeight)groupToSet).SetPumpCode(dialog.FanCode);
                    }
                }

                // 計算済フラグを落とす
                this.Document.SetDirtyOfCalculations();

                // Calculations are marked dirty first, then lifting heights are recalculated and
                // the panel list is refreshed.
                this.Calc_UpdateLiftingHeight();
                this.SimulationPanel.SimulationUpdateList();
                GC.KeepAlive(this);
                return true;
            }
            else
            {
                // 選択方法が間違っている場合
                MessageBox.ShowInformation("追加できる系統は見つかりませんでした。", this.Name);
                // Reached when the walk failed or produced no chains.
                GC.KeepAlive(this);
                return false;
            }
        }

        /// <summary>
        /// シミュレーションの起点となる設備要素を取得します。
        /// 点検口など。
        /// </summary>
        private FacilityEntity GetSelectBaseEntity()
        {
            // 1要素を選択していることを確認する。
            var entList = this.selectEntity.GetTotalSelectedEntityList();
            // Needs exactly one element across regular and external picks. Any other count returns
            // null without touching the selection.
            if (entList.Count != 1)
            {
                GC.KeepAlive(this);
                return null;
            }

            // The selection is cleared once the count check passes, even if a later step returns
            // null.
            this.selectEntity.Clear();

            // Only facility entities can start a system walk.
            var fixtureEntity = entList[0].Entity as FacilityEntity;
            if (fixtureEntity == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            // 単一線図要素のときは、位置重複要素を調べる(ここが対象要素)
            if (typeof(SingleLine).IsInstanceOfType(fixtureEntity))
            {
                // For a single-line element, the first ID in OnLineIDs that resolves to any
                // facility entity is returned. If none resolves, the result is null.
                // GetBaseEntityBySingleLine, by contrast, accepts only ducts and pipes.
                foreach (var idOnPost in ((SingleLine)fixtureEntity).OnLineIDs)
                {
                    var targetEnt = fixtureEntity.Database.FindEntity(idOnPost) as FacilityEntity;
                    if (targetEnt != null)
                    {
                        GC.KeepAlive(this);
                        return targetEnt;
                    }
                }

                return null;
            }
            else
            {
                return fixtureEntity;
            }
        }

        /// <summary>
        /// 通過機器を含んだ要素選択かをチェックします。
        /// </summary>
        private bool IsPassThroughFixture(FacilityEntity fixtureEntity)
        {
            // Decides whether the element can be passed through as part of one route. An element
            // without a container node cannot be.
            var containerNode = fixtureEntity.GetContainerNode();
            if (containerNode == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // ルートが含まれていればOKとする
            if (fixtureEntity.IsRoute())
            {
                // A route element always counts as passed through.
                GC.KeepAlive(this);
                return true;
            }

            // 機器が枝分かれしているか、Cの字で返されているかをチェック
            // 機器が枝分かれしている→通過機器から機器が枝分かれしているので通過機器ではない
            // Cの字で返されている→通過機器で返されている
            if (containerNode.BranchNodeCount != 0 && !containerNode.IsShapeC())
            {
                // 接続部品の場合は、枝分かれノードが接続できるルートがあるかをチェック
                // 接続部品はLCVで使用してるので、対象外とする
                if (containerNode.IsJunction())
                {
                    // Only an element whose container node has branch nodes and is not C-shaped
                    // gets this far. For a junction, a user part that is not a machine is
                    // rejected.
                    if (!typeof(Machine).IsInstanceOfType(fixtureEntity) &&
                        typeof(UserPart).IsInstanceOfType(fixtureEntity))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }

                    // With a parent-side route, the parent route's purpose is compared with the
                    // purpose of the branch-side route nodes.
                    if (containerNode.GetRouteNodeOfParentSide() != null)
                    {
                        var parentRoutePurpose = fixtureEntity.Database.FindEntity(containerNode.GetRouteNodeOfParentSide().PurposeID) as Purpose;
                        if (parentRoutePurpose == null)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }

                        // Branch sides are scanned in order, and non-route nodes are skipped. The
                        // first route node whose purpose resolves decides the result through
                        // IsPassThroughPurpose. For example, a supply parent and an outside-air
                        // branch returns true.
                        for (int j = 0; j < containerNode.BranchNodeCount; j++)
                        {
                            var nodeList = containerNode.GetNodesToRouteNodeOfBranchSide(j);
                            if (nodeList != null)
                            {
                                for (int i = 0; i < nodeList.Count; i++)
                                {
                                    var branchEnt = fixtureEntity.Database.FindEntity(nodeList[i].ID) as FacilityEntity;
                                    if (branchEnt != null)
                                    {
                                        if (!branchEnt.IsRoute())
                                        {
                                            continue;
                                        }

                                        var branchedRoutePurpose = fixtureEntity.Database.FindEntity(nodeList[i].PurposeID) as Purpose;
                                        if (branchedRoutePurpose != null)
                                        {
                                            return IsPassThroughPurpose(parentRoutePurpose, branchedRoutePurpose);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // ルートが含まれていない場合で、枝分かれノードが接続できるルートがない場合は通過機器とする
                return true;
            }

            // Reached when the node has no branch nodes or is C-shaped. In the branching case
            // above, the result defaults to true when no parent-side route or no branch route with
            // a purpose decided it.
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 目的区分が通過機器かをチェックします。
        /// 目的区分が空のときは含まれない目的区分として考える。
        /// 例：給気/外気、還気/排気
        /// </summary>
        private bool IsPassThroughPurpose(Purpose purpose1, Purpose purpose2)
        {
            // A null purpose on either side returns false.
            if (purpose1 != null && purpose2 != null)
            {
                // Identical purpose types always match.
                if (purpose1.PurposeType == purpose2.PurposeType)
                {
                    GC.KeepAlive(this);
                    return true;
                }
                else if ((purpose1.PurposeType == "外気" && purpose2.PurposeType == "給気") ||
                         (purpose1.PurposeType == "給気" && purpose2.PurposeType == "外気"))
                {
                    // Outside air and supply air match in either order.
                    GC.KeepAlive(this);
                    return true;
                }
                else if ((purpose1.PurposeType == "還気" && purpose2.PurposeType == "排気") ||
                         (purpose1.PurposeType == "排気" && purpose2.PurposeType == "還気"))
                {
                    // Return air and exhaust match in either order. Any other pair of different
                    // types, for example supply against exhaust, returns false.
                    GC.KeepAlive(this);
                    return true;
                }
            }

            // Reached for null purposes and for any pair of types that does not match.
            return false;
        }

        /// <summary>
        /// ダクト静圧設計明細用の要素を複数選択したときの処理です。
        /// </summary>
        private bool ReMultipleSelectEntity_DuctStaticPressure(FacilityEntity baseRouteEntity, List<AddSystemEntity> addEnts, List<List<AddSystemEntity>> createSystemEnts, HashSet<ContainerNode> passedNodes)
        {
            FacilityEntity nextRouteEntity = null;

            List<FacilityEntity> endPointEntities = null;
            // Returns the next route node from baseRouteEntity and fills endPointEntities by ref.
            // No end points, or no next route node, returns false and this walk adds no chain.
            var nextRouteNode = this.GetSortedTerminalFixturesForStaticPressure(this.classification, baseRouteEntity, ref endPointEntities);
            if(endPointEntities.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            else if (nextRouteNode == null)
            {
                return false;
            }

            nextRouteEntity = baseRouteEntity.Database.FindEntity(nextRouteNode.ID) as FacilityEntity;
            if (nextRouteEntity == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // A route node seen before ends the recursion with false. This is what stops cycles in
            // the network from looping.
            if (passedNodes.Contains(nextRouteNode))
            {
                GC.KeepAlive(this);
                return false;
            }

            // The route node is marked only after its entity is confirmed, so a node whose entity
            // cannot be found can still be reached from another path.
            passedNodes.Add(nextRouteNode);

            // Each end point either leads deeper through a branch whose purpose matches, or is
            // closed off as the end of a new chain.
            foreach (var endPointEntity in endPointEntities)
            {
                var findBranch = false;

                // End points with no container node, or whose container node was already visited,
                // add nothing.
                var branchFixture = endPointEntity.GetContainerNode();
                if (branchFixture == null)
                {
                    continue;
                }

                if(passedNodes.Contains(branchFixture))
                {
                    continue;
                }

                passedNodes.Add(branchFixture);

                // 次のルートが見つからなかった場合、戻る分岐機器を追加してシステムに追加する。
                var matchRemotePathList = Calc_GetIntervalNodes(baseRouteEntity.Database, nextRouteNode, branchFixture);
                // The interval from the route node to this end point is marked visited, so later
                // end points and recursions do not walk it again.
                if (matchRemotePathList != null)
                {
                    foreach (var routeNode in matchRemotePathList)
                    {
                        if (!passedNodes.Contains(routeNode))
                        {
                            passedNodes.Add(routeNode);
                        }
                    }
                }

                // 分岐しているかつ、分岐しているのが設備ではない場合
                if (branchFixture.NodeCount > 1)
                {
                    // Branching is followed only from junctions that have more than one node and
                    // are not C-shaped. Other end points fall through to chain creation.
                    if (!branchFixture.IsShapeC() && branchFixture.IsJunction())
                    {
                        // The purpose of the route node at this level is what branch routes are
                        // compared against.
                        var baseBranchPurpose = baseRouteEntity.Database.FindEntity(nextRouteNode.PurposeID) as Purpose;
                        if (baseBranchPurpose != null)
                        {
                            for (int j = 0; j < branchFixture.NodeCount; j++)
                            {
                                var nodeList = branchFixture.GetNodesToRouteNode(j);
                                if (nodeList != null)
                                {
                                    for (int i = 0; i < nodeList.Count; i++)
                                    {
                                        var endPointNode = nodeList[i];
                                        // Branch nodes already visited, non-route nodes and nodes
                                        // whose purpose does not resolve are skipped.
                                        if (passedNodes.Contains(endPointNode))
                                        {
                                            continue;
                                        }

                                        var remoteBranchEnt = baseRouteEntity.Database.FindEntity(endPointNode.ID) as FacilityEntity;
                                        if (remoteBranchEnt != null)
                                        {
                                            if (remoteBranchEnt.IsRoute())
                                            {
                                                var remoteBranchNode = baseRouteEntity.Database.FindEntity(endPointNode.PurposeID) as Purpose;
                                                if (remoteBranchNode != null)
                                                {
                                                    // 目的区分の中に、すでに選択された目的分起点が含まれる場合
                                                    if (this.IsPassThroughPurpose(baseBranchPurpose, remoteBranchNode))
                                                    {
                                                        // On a purpose match, the same interval is marked
                                                        // again before descending.
                                                        var remoteBranchRoutePath = Calc_GetIntervalNodes(baseRouteEntity.Database, nextRouteNode, branchFixture);
                                                        if (remoteBranchRoutePath != null)
                                                        {
                                                            foreach (var n in remoteBranchRoutePath)
                                                            {
                                                                if (!passedNodes.Contains(n))
                                                                {
                                                                    passedNodes.Add(n);
                                                                }
                                                            }
                                                        }

                                                        // 目的分起点がすでに追加されている場合は検索しない
                                                        if (!passedNodes.Contains(endPointNode))
                                                        {
                                                            // The current pair is pushed onto the path, the walk
                                                            // recurses from the branch route, and the pair is
                                                            // popped again, so addEnts is unchanged for sibling
                                                            // branches. findBranch holds the result of the most
                                                            // recent recursion for this end point.
                                                            addEnts.Add(new AddSystemEntity(nextRouteEntity, endPointEntity));
                                                            findBranch = this.ReMultipleSelectEntity_DuctStaticPressure(remoteBranchEnt, addEnts, createSystemEnts, passedNodes);
                                                            addEnts.RemoveAt(addEnts.Count - 1);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // 分岐先の中でルートが見つかった場合は、新たな系統を生成しないので continue
                            if (findBranch)
                            {
                                // After a successful recursion the deeper level has already
                                // recorded its chains, so no chain ends at this end point.
                                continue;
                            }
                        }
                    }
                }

                // ルートで見つからなかった場合はシステムを生成し、システム生成に追加する
                var system = new List<AddSystemEntity>();
                // A chain is a copy of the current path plus this level's pair. For example, a
                // path holding (A, F1) and the pair (B, F2) gives the chain (A, F1), (B, F2). The
                // last pair of a chain decides the flow direction in CreateSystem_StaticPressure.
                foreach (var entt in addEnts)
                {
                    system.Add(entt);
                }

                system.Add(new AddSystemEntity(nextRouteEntity, endPointEntity));
                createSystemEnts.Add(system);
            }

            // Returns true once a new route node was processed, even if every end point was
            // skipped.
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 管路抵抗設計明細用の要素を複数選択したときの処理です。
        /// </summary>
        private bool ReMultipleSelectEntity_PipeResistance(FacilityEntity baseRouteEntity, List<AddSystemEntity> addEnts, List<List<AddSystemEntity>> createSystemEnts, HashSet<ContainerNode> passedNodes)
        {
            FacilityEntity nextRouteEntity = null;

            List<FacilityEntity> endPointEntities = null;
            // Pipe version of the walk above. The next route node comes from
            // GetSortedTerminalFixturesForPipeResistance, which takes no classification, and the
            // same false returns apply.
            var nextRouteNode = this.GetSortedTerminalFixturesForPipeResistance(baseRouteEntity, ref endPointEntities);
            if (endPointEntities.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            else if (nextRouteNode == null)
            {
                return false;
            }

            nextRouteEntity = baseRouteEntity.Database.FindEntity(nextRouteNode.ID) as FacilityEntity;
            if (nextRouteEntity == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Same cycle guard as the duct walk. A route node already visited ends this branch.
            if (passedNodes.Contains(nextRouteNode))
            {
                GC.KeepAlive(this);
                return false;
            }

            passedNodes.Add(nextRouteNode);

            foreach (var endPointEntity in endPointEntities)
            {
                var findBranch = false;

                var branchFixture = endPointEntity.GetContainerNode();
                if (branchFixture == null)
                {
                    continue;
                }

                if (passedNodes.Contains(branchFixture))
                {
                    continue;
                }

                // Unlike the duct walk, the interval to the end point is not marked before the
                // branch check. It is marked only when a matching branch is found.
                passedNodes.Add(branchFixture);

                // 分岐しているかつ、分岐しているのが設備ではない場合
                if (branchFixture.NodeCount > 1)
                {
                    // Branches are followed only from junctions that have more than one node and
                    // are not C-shaped.
                    if (!branchFixture.IsShapeC() && branchFixture.IsJunction())
                    {
                        // Branch routes are compared with the purpose of this level's route node.
                        var baseBranchPurpose = baseRouteEntity.Database.FindEntity(nextRouteNode.PurposeID) as Purpose;
                        if (baseBranchPurpose != null)
                        {
                            for (int j = 0; j < branchFixture.NodeCount; j++)
                            {
                                var nodeList = branchFixture.GetNodesToRouteNode(j);
                                if (nodeList != null)
                                {
                                    for (int i = 0; i < nodeList.Count; i++)
                                    {
                                        var endPointNode = nodeList[i];
                                        if (passedNodes.Contains(endPointNode))
                                        {
                                            continue;
                                        }

                                        var remoteBranchEnt = baseRouteEntity.Database.FindEntity(endPointNode.ID) as FacilityEntity;
                                        if (remoteBranchEnt != null)
                                        {
                                            if (remoteBranchEnt.IsRoute())
                                            {
                                                var remoteBranchNode = baseRouteEntity.Database.FindEntity(endPointNode.PurposeID) as Purpose;
                                                if (remoteBranchNode != null)
                                                {
                                                    // 目的区分の中に、すでに選択された目的分起点が含まれる場合
                                                    if (this.IsPassThroughPurpose(baseBranchPurpose, remoteBranchNode))
                                                    {
                                                        // The interval is taken with GetBetweenNodes, and
                                                        // every node in it is marked visited.
                                                        var remoteBranchRoutePath = nextRouteNode.GetBetweenNodes(baseRouteEntity.Database, branchFixture);
                                                        if (remoteBranchRoutePath != null)
                                                        {
                                                            foreach (var n in remoteBranchRoutePath)
                                                            {
                                                                passedNodes.Add(n);
                                                            }
                                                        }

                                                        // 目的分起点がすでに追加されている場合は検索しない
                                                        if (!passedNodes.Contains(endPointNode))
                                                        {
                                                            // Push, recurse, pop keeps addEnts equal to the
                                                            // current path for the next sibling.
                                                            addEnts.Add(new AddSystemEntity(nextRouteEntity, endPointEntity));
                                                            findBranch = this.ReMultipleSelectEntity_PipeResistance(remoteBranchEnt, addEnts, createSystemEnts, passedNodes);
                                                            addEnts.RemoveAt(addEnts.Count - 1);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // 分岐先の中でルートが見つかった場合は、新たな系統を生成しないので continue
                            if (findBranch)
                            {
                                // A successful recursion means this end point produces no chain of
                                // its own.
                                continue;
                            }
                        }
                    }
                }

                // ルートで見つからなかった場合はシステムを生成し、システム生成に追加する
                var system = new List<AddSystemEntity>();
                foreach (var entt in addEnts)
                {
                    system.Add(entt);
                }

                // The chain is the current path followed by this level's pair.
                system.Add(new AddSystemEntity(nextRouteEntity, endPointEntity));
                createSystemEnts.Add(system);
            }

            // Returns true after processing a new route node, whether or not any chain was added.
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// ダクト静圧設計明細用の要素を単体選択したときの処理です。
        /// </summary>
        private bool SingleSelectEntity_Duct(bool isAutoMode)
        {
            // ダクト静圧対象のドキュメントに追加
            var simulationDocumentForAdd = this[this.classification] as SimulationDocumentDuct;
            // Needs the classification's document to be a duct document with a duct system
            // selected. Otherwise it returns false and changes nothing.
            if (simulationDocumentForAdd == null)
            {
                return false;
            }

            var simulationSystem = simulationDocumentForAdd.SelectedSystem as SimulationSystemDuct;
            if (simulationSystem == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            FacilityEntity targetFixture1;
            FacilityEntity targetFixture2;
            // Auto mode takes one pick and uses the topmost route above it as the other end of the
            // section.
            if (isAutoMode)
            {
                // With no pick at all, auto mode has nothing to start from.
                if (this.selectEntity.TotalCount == 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // 選択要素の1つ目を起点エンティティとする（外部参照の場合は外部参照を優先する）
                DbEntity dbEntity1;
                // When any external pick exists, the first external pick is used as the start
                // element.
                if (this.selectEntity.ExternalCount >= 1)
                {
                    dbEntity1 = this.selectEntity.ExternalItems[0].Entity;
                    targetFixture1 = GetBaseEntityBySingleLine(dbEntity1 as FacilityEntity);
                }
                else
                {
                    dbEntity1 = this.selectEntity[0].Entity;
                    targetFixture1 = GetBaseEntityBySingleLine(dbEntity1 as FacilityEntity);
                }

                if (targetFixture1 == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // ルートがつながってない場合は先へ進まない
                var mostParentRouteEntity = FacilityCommand.GetMostParentRouteNodeForSimulation(targetFixture1.Database, targetFixture1.GetContainerNode());
                // The start element must be joined to a route, or no section can be made.
                if (mostParentRouteEntity == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // 次のルートエンティティに目的区分を与え次のルートから探索を実行
                var nextRouteEntity = targetFixture1.Database.FindEntity(mostParentRouteEntity.ID) as FacilityEntity;
                // The topmost route node must resolve to a facility entity that has a purpose.
                if(nextRouteEntity == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                var nextRouteEntPurpose = targetFixture1.Database.FindEntity(nextRouteEntity.PurposeID) as Purpose;
                if(nextRouteEntPurpose == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // 目的区分から流れ方向を調べる
                if (nextRouteEntPurpose.IsFlowReverse())
                {
                    // The purpose decides the order of the two ends. For reverse flow, the order
                    // is (picked element, route). Otherwise it is (route, picked element).
                    targetFixture2 = nextRouteEntity;
                }
                else
                {
                    targetFixture2 = targetFixture1;
                    targetFixture1 = nextRouteEntity;
                }
            }
            else
            {
                // Manual mode uses the first two picks across regular and external selections.
                // With fewer than two it returns false, and nothing is pushed or changed.
                var entList = this.selectEntity.GetTotalSelectedEntityList();
                if (entList.Count < 2)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                targetFixture1 = entList[0].Entity as FacilityEntity;
                targetFixture2 = entList[1].Entity as FacilityEntity;
            }

            // Snapshot taken before the system is changed, so Back can restore it.
            this.simulationDocumentStack.Push(this[this.classification].Clone());
            // The section between the two elements is added to the selected system.
            if (this.AddEntitiesToSystem_StaticPressure(simulationSystem, targetFixture1, targetFixture2, isAutoMode))
            {
                // 計算済フラグを落とす
                this.Document.SetDirtyOfCalculations();

                // 再計算を行う
                this.Calc_UpdateStaticPressure();
                // After a successful add the selection is cleared. Manual mode resets the prompt
                // to ask for the first element again.
                this.SimulationPanel.SimulationUpdateList();
                this.selectEntity.Clear();
                if (!isAutoMode)
                {
                    this.OperationMessage = "系統に追加する区間の1要素目を選択します。";
                }
            }
            else
            {
                // 追加要素に失敗したものは最後に選択したものから順に削除
                this.simulationDocumentStack.Pop();

                // 外部参照が存在している場合はそちらを削除する
                DbEntity targetEnt;
                // On failure the snapshot is dropped. The most recent pick is then removed: the
                // last external pick if any exist, otherwise the last regular pick.
                if (this.selectEntity.ExternalCount >= 1)
                {
                    var index = this.selectEntity.ExternalCount - 1;
                    targetEnt = this.selectEntity.ExternalItems[index].Entity;
                }
                else
                {
                    var index = this.selectEntity.Count - 1;
                    targetEnt = this.selectEntity[index].Entity;
                }

                // Removal uses the entity's external ID and ID, so the earlier pick stays
                // selected.
                this.selectEntity.Remove(targetEnt.ExternalID, targetEnt.ID);
            }

            // Returns true whenever the add was attempted, successful or not. False only comes
            // from the early exits.
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 管路抵抗設計明細用の要素を単体選択したときの処理です。
        /// </summary>
        private bool SingleSelectEntity_PipeResistance(bool isAutoMode)
        {
            // 管路抵抗対象のドキュメントに追加
            var simulationDocumentForAdd = this[this.classification] as SimulationDocumentLiftingHeight;
            // Lifting-height counterpart of SingleSelectEntity_Duct. It needs a lifting-height
            // document with a lifting-height system selected.
            if (simulationDocumentForAdd == null)
            {
                return false;
            }

            // Without a selected lifting-height system there is nothing to add to.
            var simulationSystem = simulationDocumentForAdd.SelectedSystem as SimulationSystemLiftingHeight;
            if (simulationSystem == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            FacilityEntity targetFixture1;
            FacilityEntity targetFixture2;
            // Auto mode resolves the second end from the topmost route and its purpose, with the
            // same order rule as the duct version.
            if (isAutoMode)
            {
                if (this.selectEntity.TotalCount == 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // 選択要素の1つ目を起点エンティティとする（外部参照の場合は外部参照を優先する）
                DbEntity dbEntity1;
                if (this.selectEntity.ExternalCount >= 1)
                {
                    dbEntity1 = this.selectEntity.ExternalItems[0].Entity;
                    targetFixture1 = GetBaseEntityBySingleLine(dbEntity1 as FacilityEntity);
                }
                else
                {
                    dbEntity1 = this.selectEntity[0].Entity;
                    targetFixture1 = GetBaseEntityBySingleLine(dbEntity1 as FacilityEntity);
                }

                if (targetFixture1 == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // ルートがつながってない場合は先へ進まない
                var mostParentRouteEntity = FacilityCommand.GetMostParentRouteNodeForSimulation(targetFixture1.Database, targetFixture1.GetContainerNode());
                if (mostParentRouteEntity == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // 次のルートエンティティに目的区分を与え次のルートから探索を実行
                var nextRouteEntity = targetFixture1.Database.FindEntity(mostParentRouteEntity.ID) as FacilityEntity;
                if (nextRouteEntity == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                var nextRouteEntPurpose = targetFixture1.Database.FindEntity(nextRouteEntity.PurposeID) as Purpose;
                if (nextRouteEntPurpose == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // 目的区分から流れ方向を調べる
                if (nextRouteEntPurpose.IsFlowReverse())
                {
                    targetFixture2 = nextRouteEntity;
                }
                else
                {
                    targetFixture2 = targetFixture1;
                    targetFixture1 = nextRouteEntity;
                }
            }
            else
            {
                var entList = this.selectEntity.GetTotalSelectedEntityList();
                if (entList.Count < 2)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                targetFixture1 = entList[0].Entity as FacilityEntity;
                targetFixture2 = entList[1].Entity as FacilityEntity;
            }

            // Snapshot for Back, pushed only once both ends are known.
            this.simulationDocumentStack.Push(this[this.classification].Clone());
            // On success the calculations are marked dirty, lifting heights are recalculated and
            // the list is refreshed.
            if (this.AddEntitiesToSystem_LiftingHeight(simulationSystem, targetFixture1, targetFixture2, isAutoMode) == true)
            {
                // 計算済フラグを落とす
                this.Document.SetDirtyOfCalculations();

                // 再計算を行う
                this.Calc_UpdateLiftingHeight();
                this.SimulationPanel.SimulationUpdateList();
                this.selectEntity.Clear();
                if (!isAutoMode)
                {
                    this.OperationMessage = "系統に追加する区間の1要素目を選択します。";
                }
            }
            else
            {
                // 追加要素に失敗したものは最後に選択したものから順に削除
                this.simulationDocumentStack.Pop();

                // 外部参照が存在している場合はそちらを削除する
                DbEntity targetEnt;
                // On failure the snapshot is popped and the last external pick, or else the last
                // regular pick, is removed.
                if (this.selectEntity.ExternalCount >= 1)
                {
                    var index = this.selectEntity.ExternalCount - 1;
                    targetEnt = this.selectEntity.ExternalItems[index].Entity;
                }
                else
                {
                    var index = this.selectEntity.Count - 1;
                    targetEnt = this.selectEntity[index].Entity;
                }

                // Only that one pick is removed, so in manual mode the first pick stays selected.
                this.selectEntity.Remove(targetEnt.ExternalID, targetEnt.ID);
            }

            // True whenever the add was attempted.
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 静圧設計の系統を生成
        /// </summary>
        private bool CreateSystem_StaticPressure(SimulationDocumentDuct simulationDocumentForAdd, List<List<AddSystemEntity>> createSystemEnts)
        {
            // Per-floor name counters shared by every chain in this call, so system names on each
            // floor are numbered from 1 within the call.
            var systemsOfFLoor = new Dictionary<string, int>();

            // The progress total is the number of pairs over all chains, with one step per pair
            // added.
            var totalCount = 0;
            foreach (var ents in createSystemEnts)
            {
                totalCount += ents.Count;
            }

            // The progress bar can be cancelled, and each PerformStep is checked below.
            ProgressBar.Start(true, "系統を追加しています...", 0, totalCount, 1, 100);
            foreach (var ents in createSystemEnts)
            {
                // The last pair of a chain is its end point. The purpose of its route entity sets
                // the direction for the whole chain.
                var endPoint = ents[ents.Count - 1];
                // If that purpose cannot be found, the chain is skipped: no system is created and
                // no progress steps are taken.
                var endRoutePurpose = endPoint.MostParentRouteEntity.Database.FindEntity(endPoint.MostParentRouteEntity.PurposeID) as Purpose;
                if (endRoutePurpose != null)
                {
                    SimulationSystem simulationSystem = null;
                    // Smoke exhaust systems start with an area-based or floor-numbered name.
                    // Others start with an empty name.
                    if (this.classification == SimulationClassification.SmokeExhaust)
                    {
                        simulationSystem = this.CreateSystemForSmokeExhaust(simulationDocumentForAdd, endPoint.FixtureEntity, systemsOfFLoor);
                    }
                    else
                    {
                        simulationSystem = simulationDocumentForAdd.AddSystem(string.Empty);
                    }

                    // For reverse flow, pairs are added from last to first, each as (fixture,
                    // route). Otherwise they are added from first to last as (route, fixture). The
                    // result of each add is not checked.
                    if (endRoutePurpose.IsFlowReverse())
                    {
                        for (int i = ents.Count - 1; i >= 0; i--)
                        {
                            var ent = ents[i];
                            this.AddEntitiesToSystem_StaticPressure(simulationSystem, ent.FixtureEntity, ent.MostParentRouteEntity, false);
                            // A true result from PerformStep is a cancel. The bar is closed, a
                            // message is shown and false is returned. Systems already added in
                            // this call stay in the document.
                            if (ProgressBar.PerformStep())
                            {
                                ProgressBar.End();
                                MessageBox.ShowInformation("系統の追加はキャンセルされました。", this.Name);
                                GC.KeepAlive(this);
                                return false;
                            }
                        }

                        // 名前を変更
                        var fixtureKey = simulationSystem[true];
                        // The fixture key from the system's indexer gives the fixture whose floor
                        // names the system, advancing that floor's counter.
                        var firstFixture = this.FindEntity(fixtureKey) as FacilityEntity;
                        simulationSystem.SetName(this.GetCreateSystemName(simulationDocumentForAdd, firstFixture.BaseFloor, systemsOfFLoor));
                    }
                    else
                    {
                        // ダクトエンティティを上から順に追加を行う
                        for (int i = 0; i < ents.Count; i++)
                        {
                            var ent = ents[i];
                            // Forward flow adds each pair in chain order.
                            this.AddEntitiesToSystem_StaticPressure(simulationSystem, ent.MostParentRouteEntity, ent.FixtureEntity, false);
                            if (ProgressBar.PerformStep())
                            {
                                ProgressBar.End();
                                MessageBox.ShowInformation("系統の追加はキャンセルされました。", this.Name);
                                GC.KeepAlive(this);
                                return false;
                            }
                        }

                        // 名前を変更
                        var fixtureKey = simulationSystem[false];
                        // Renamed from the floor of the fixture returned by the indexer with
                        // false.
                        var firstFixture = this.FindEntity(fixtureKey) as FacilityEntity;
                        simulationSystem.SetName(this.GetCreateSystemName(simulationDocumentForAdd, firstFixture.BaseFloor, systemsOfFLoor));
                    }
                }
            }

            // Reached only without a cancel. The progress bar is closed before returning true.
            ProgressBar.End();

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 管路抵抗の系統を生成
        /// </summary>
        private bool CreateSystem_PipeResistance(SimulationDocumentLiftingHeight simulationDocumentForAdd, List<List<AddSystemEntity>> createSystemEnts)
        {
            // Lifting-height counterpart of CreateSystem_StaticPressure. Each system is named by
            // floor with counters shared across this call.
            var systemsOfFLoor = new Dictionary<string, int>();

            var totalCount = 0;
            foreach (var ents in createSystemEnts)
            {
                totalCount += ents.Count;
            }

            ProgressBar.Start(true, "系統を追加しています...", 0, totalCount, 1, 100);
            foreach (var ents in createSystemEnts)
            {
                // The last pair's route purpose sets the direction for the chain. A chain whose
                // purpose is missing is skipped.
                var endPoint = ents[ents.Count - 1];

                var endRoutePurpose = endPoint.MostParentRouteEntity.Database.FindEntity(endPoint.MostParentRouteEntity.PurposeID) as Purpose;
                if (endRoutePurpose != null)
                {
                    // Every new system starts unnamed and is renamed after its pairs are added.
                    var simulationSystem = simulationDocumentForAdd.AddSystem(string.Empty);
                    // Reverse flow adds pairs from last to first as (fixture, route).
                    if (endRoutePurpose.IsFlowReverse())
                    {
                        for (int i = ents.Count - 1; i >= 0; i--)
                        {
                            var ent = ents[i];
                            // The result of each add is ignored. A cancel during stepping stops
                            // the whole build and returns false.
                            this.AddEntitiesToSystem_LiftingHeight(simulationSystem, ent.FixtureEntity, ent.MostParentRouteEntity, false);
                            if (ProgressBar.PerformStep())
                            {
                                ProgressBar.End();
                                MessageBox.ShowInformation("系統の追加はキャンセルされました。", this.Name);
                                GC.KeepAlive(this);
                                return false;
                            }
                        }

                        // 名前を変更
                        var fixtureKey = simulationSystem[true];
                        var firstFixture = this.FindEntity(fixtureKey) as FacilityEntity;
                        simulationSystem.SetName(this.GetCreateSystemName(simulationDocumentForAdd, firstFixture.BaseFloor, systemsOfFLoor));
                    }
                    else
                    {
                        // ダクトエンティティを上から順に追加を行う
                        for (int i = 0; i < ents.Count; i++)
                        {
                            var ent = ents[i];
                            // Forward flow adds pairs in chain order as (route, fixture).
                            this.AddEntitiesToSystem_LiftingHeight(simulationSystem, ent.MostParentRouteEntity, ent.FixtureEntity, false);
                            if (ProgressBar.PerformStep())
                            {
                                ProgressBar.End();
                                MessageBox.ShowInformation("系統の追加はキャンセルされました。", this.Name);
                                GC.KeepAlive(this);
                                return false;
                            }
                        }

                        // 名前を変更
                        var fixtureKey = simulationSystem[false];
                        // The name comes from the floor of the fixture at the indexer key, for
                        // example 2F-1 for the first system found on floor 2F.
                        var firstFixture = this.FindEntity(fixtureKey) as FacilityEntity;
                        simulationSystem.SetName(this.GetCreateSystemName(simulationDocumentForAdd, firstFixture.BaseFloor, systemsOfFLoor));
                    }
                }
            }

            // The progress bar closes here only when the run was not cancelled.
            ProgressBar.End();

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// システム対象に要素を追加します。
        /// </summary>
        private bool AddEntitiesToSystem_StaticPressure(SimulationSystem targetSystem, FacilityEntity selectEntity1, FacilityEntity selectEntity2, bool isAutoSingle)
        {
            // Both ends are resolved first, a single-line element becoming the duct or pipe on it.
            // If either is missing, false is returned without a message.
            var baseEnt1 = GetBaseEntityBySingleLine(selectEntity1);
            var baseEnt2 = GetBaseEntityBySingleLine(selectEntity2);
            if (baseEnt1 != null && baseEnt2 != null)
            {
                // 異なるドキュメントは選択不可
                if (baseEnt1.ExternalID != baseEnt2.ExternalID)
                {
                    // Both ends must belong to the same document, meaning the same external ID.
                    GC.KeepAlive(this);
                    return false;
                }

                // 同じシミュレーションからは外す
                if (baseEnt1.ContainerID != baseEnt2.ContainerID)
                {
                    // Both ends must also have the same container ID.
                    GC.KeepAlive(this);
                    return false;
                }

                // カレントドキュメントにて計算
                var containerNode1 = baseEnt1.ContainerNode;
                // The container nodes are the graph nodes between which the section is searched.
                var containerNode2 = baseEnt2.ContainerNode;

                if (containerNode1 != null && containerNode2 != null)
                {
                    var matchNodeList = Calc_GetIntervalNodes(baseEnt1.Database, containerNode1, containerNode2);
                    // A null interval means no path was found, and the user is told why.
                    if (matchNodeList == null)
                    {
                        MessageBox.ShowError("区間を選択することができませんでした。間に機器が含まれるか、経路が途切れている可能性があります。", this.Name);
                        GC.KeepAlive(this);
                        return false;
                    }

                    // Only a duct system has a static-pressure set.
                    var simulationSystem = targetSystem as SimulationSystemDuct;
                    if (simulationSystem == null)
                    {
                        return false;
                    }

                    var staticPressureSet = simulationSystem.GetStaticPressureSet();

                    // 単一線図が入っていた場合に分岐要素の先端部も除外
                    var checkInterval = new Dictionary<EntityKey, bool>();
                    // Every ID already in any interval of the set is gathered as a key in the
                    // current document. The expansion step below receives this map.
                    for (int i = 0; i < staticPressureSet.IntervalCount; i++)
                    {
                        foreach (var id in staticPressureSet.get_Interval(i).IDs)
                        {
                            var systemEntKey = new EntityKey(baseEnt1.Database.ExternalID, id);
                            checkInterval[systemEntKey] = true;
                        }
                    }

                    // 区間の要素が全てシステムに含まれていた場合
                    if (isAutoSingle && staticPressureSet.IntervalCount > 0)
                    {
                        // In auto mode with existing intervals, only nodes not yet in any interval
                        // are kept. For example, if N1 and N2 of [N1, N2, N3] are present, [N3] is
                        // added.
                        var addTargetIntervalList = new List<ContainerNode>();
                        foreach (var node in matchNodeList)
                        {
                            var exist = false;
                            for (int i = 0; i < staticPressureSet.IntervalCount; i++)
                            {
                                if (!staticPressureSet.get_Interval(i).Contains(node.ID))
                                {
                                    continue;
                                }

                                exist = true;
                            }

                            if (!exist)
                            {
                                addTargetIntervalList.Add(node);
                            }
                        }

                        // An empty remainder means the whole section is already in the system, and
                        // the add fails.
                        matchNodeList = addTargetIntervalList;
                        if (addTargetIntervalList.Count == 0)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }

                    // The node list is expanded with the already-present map passed in before the
                    // interval is created.
                    Calc_ExpandNodes(baseEnt1.Database, matchNodeList, checkInterval);

                    // 流量区間の作成
                    Calc_SetStaticPressureInterval(staticPressureSet, baseEnt1.Database, matchNodeList, true);

                    // The interval has been created from the final node list.
                    GC.KeepAlive(this);
                    return true;
                }

                // One end has no container node, so no section can be built.
                GC.KeepAlive(this);
                return false;
            }

            // Reached when either end could not be resolved.
            return false;
        }

        /// <summary>
        /// システム対象に要素を追加します。
        /// </summary>
        private bool AddEntitiesToSystem_LiftingHeight(SimulationSystem targetSystem, FacilityEntity selectEntity1, FacilityEntity selectEntity2, bool isAutoSingle)
        {
            // Same checks as the static-pressure version: both ends resolved, same document, same
            // container ID.
            var baseEnt1 = GetBaseEntityBySingleLine(selectEntity1);
            var baseEnt2 = GetBaseEntityBySingleLine(selectEntity2);
            if (baseEnt1 != null && baseEnt2 != null)
            {
                // 異なるドキュメントは選択不可
                if (baseEnt1.ExternalID != baseEnt2.ExternalID)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // 同じシミュレーションからは外す
                if (baseEnt1.ContainerID != baseEnt2.ContainerID)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // カレントドキュメントにて計算
                var containerNode1 = baseEnt1.ContainerNode;
                var containerNode2 = baseEnt2.ContainerNode;

                if (containerNode1 != null && containerNode2 != null)
                {
                    // The section comes from GetBetweenNodes. There is no expansion map here,
                    // unlike the duct version.
                    var matchNodeList = containerNode1.GetBetweenNodes(baseEnt1.Database, containerNode2);
                    if (matchNodeList == null)
                    {
                        MessageBox.ShowError("区間を選択することができませんでした。間に機器が含まれるか、経路が途切れている可能性があります。", this.Name);
                        GC.KeepAlive(this);
                        return false;
                    }

                    // Only a lifting-height system has a lifting-height set.
                    var simulationSystem = targetSystem as SimulationSystemLiftingHeight;
                    if (simulationSystem == null)
                    {
                        return false;
                    }

                    // The set both receives the new interval and is checked for existing intervals
                    // in auto mode.
                    var liftingHeightSet = simulationSystem.GetLiftingHeightSet();

                    // 自動で区間を拡張する
                    if (matchNodeList.Count >= 2)
                    {
                        // With two or more nodes, both ends of the section are extended outward
                        // through plain nodes.
                        var preNode = matchNodeList[0];
                        var preNode2 = matchNodeList[1];
                        if (preNode != null)
                        {
                            // Extension moves past nodes that have exactly two connections and are
                            // not junctions.
                            while (preNode.Movement.IsJunction() == false && preNode.NodeCount == 2)
                            {
                                // Moves one node further, away from the node already inside the
                                // list.
                                var preNode3 = preNode.GetNodeToBranchingNodeOfOtherNodeSide(preNode2);
                                preNode2 = preNode;
                                preNode = preNode3;

                                // Stops at a dead end, at a non-junction with more than two
                                // connections, or at a node already listed, so the loop cannot
                                // cycle.
                                if (preNode == null || (preNode.NodeCount > 2 && !preNode.Movement.IsJunction()) || matchNodeList.Contains(preNode))
                                {
                                    break;
                                }

                                // Example: for [N2, N3] where N2 is plain and N1 beyond it is a
                                // junction, N1 is inserted and the loop stops there.
                                matchNodeList.Insert(0, preNode3);
                                if (preNode3 == null)
                                {
                                    break;
                                }
                            }
                        }

                        // The tail end is extended the same way, working from the last two nodes.
                        var lastNode = matchNodeList[matchNodeList.Count - 1];
                        var lastNode2 = matchNodeList[matchNodeList.Count - 2];
                        if (lastNode != null)
                        {
                            // Continues while the tail is a plain two-connection node that is not
                            // a junction.
                            while (lastNode.Movement.IsJunction() == false && lastNode.NodeCount == 2)
                            {
                                var lastNode3 = lastNode.GetNodeToBranchingNodeOfOtherNodeSide(lastNode2);
                                lastNode2 = lastNode;
                                lastNode = lastNode3;

                                // The same stop rules apply to the tail.
                                if (lastNode3 == null || (lastNode3.NodeCount > 2 && !lastNode3.Movement.IsJunction()) || matchNodeList.Contains(lastNode3))
                                {
                                    break;
                                }

                                // Each accepted node is appended, so the list keeps its order from
                                // start to end.
                                matchNodeList.Add(lastNode3);
                                if (lastNode3 == null)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // 区間の要素が全てシステムに含まれていた場合
                    if (isAutoSingle && liftingHeightSet.IntervalCount > 0)
                    {
                        // In auto mode with existing intervals, only nodes not already in any
                        // interval are kept. An empty result fails the add.
                        var addTargetIntervalList = new List<ContainerNode>();
                        foreach (var node in matchNodeList)
                        {
                            var exist = false;
                            for (int i = 0; i < liftingHeightSet.IntervalCount; i++)
                            {
                                if (!liftingHeightSet.get_Interval(i).Contains(node.ID))
                                {
                                    continue;
                                }

                                exist = true;
                            }

                            if (!exist)
                            {
                                addTargetIntervalList.Add(node);
                            }
                        }

                        // The filtered list replaces the section that was found.
                        matchNodeList = addTargetIntervalList;
                        if (addTargetIntervalList.Count == 0)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }

                    // 流量区間の作成
                    Calc_SetLiftingHeightInterval(liftingHeightSet, baseEnt1.Database, matchNodeList, true);

                    // The interval has been written into the lifting-height set.
                    GC.KeepAlive(this);
                    return true;
                }

                // A missing container node on either end fails the add.
                GC.KeepAlive(this);
                return false;
            }

            return false;
        }

        /// <summary>
        /// 単一線図要素から要素を取得する
        /// </summary>
        private FacilityEntity GetBaseEntityBySingleLine(FacilityEntity fent)
        {
            // A null input gives null, which callers treat as an unusable pick.
            if (fent == null)
            {
                return null;
            }

            // Elements that are not single-line elements are returned as they are.
            if (typeof(SingleLine).IsInstanceOfType(fent) == false)
            {
                GC.KeepAlive(this);
                return fent;
            }

            // 単一線図要素のときは、位置重複要素を調べる(ここが対象要素)
            if (typeof(SingleLine).IsInstanceOfType(fent))
            {
                // For a single-line element, the IDs lying on it are tried in order.
                var singleLine = fent as SingleLine;
                // For each ID a duct is tried before a pipe. The first match is returned, and
                // other types are passed over.
                for (int i = 0; i < singleLine.OnLineIDs.Count; i++)
                {
                    // A duct found on the line is returned at once.
                    var duct = fent.Database.FindEntity(singleLine.OnLineIDs[i]) as Duct;
                    if (duct != null)
                    {
                        return duct;
                    }

                    // Otherwise the same ID is checked for a pipe.
                    var pipe = fent.Database.FindEntity(singleLine.OnLineIDs[i]) as Pipe;
                    if (pipe != null)
                    {
                        return pipe;
                    }
                }
            }

            // A single-line element with no duct or pipe on it gives null.
            GC.KeepAlive(this);
            return null;
        }

        // シミュレーションのコマンドを抜けるイベントと同期をとる用の処理
        private void SimulationSystemAddCommandEnd(object sender, EventArgs e)
        {
            // Called when the panel's add button is unchecked. It ends the command the same way
            // Enter does.
            this.CommandEnd();
        }

        /// <summary>
        /// 排煙系統を生成
        /// </summary>
        private SimulationSystem CreateSystemForSmokeExhaust(SimulationDocument simulationDocumentForAdd, FacilityEntity fixtureEntity, Dictionary<string, int> nextIndexOfBaseFloors)
        {
            // 排煙用途に応じた名前に自動調整する
            var smokeAreaName = "";
            // A smoke exhaust system is named after the element's smoke exhaust area when the
            // element is an area-enabled diffuser with a nonzero area ID.
            var smokeExhaustDiffuser = fixtureEntity as ISmokeExhaustDiffuser;
            // All three conditions must hold before the area is looked up.
            if (smokeExhaustDiffuser != null &&
                smokeExhaustDiffuser.IsEnabledSmokeExhaustArea == true &&
                smokeExhaustDiffuser.SmokeExhaustAreaID != 0)
            {
                // The area is looked up by ID in the element's own database, and its name is used
                // when found.
                var smokeExhaustArea = fixtureEntity.Database.SmokeExhaustAreas[smokeExhaustDiffuser.SmokeExhaustAreaID];
                if (smokeExhaustArea != null)
                {
                    smokeAreaName = smokeExhaustArea.Name;
                }
            }

            // An empty area name falls back to floor numbering.
            if(!string.IsNullOrEmpty(smokeAreaName))
            {
                const string separate = "-";
                // Example: floor 3F and area A give the system name 3F-A.
                var system = simulationDocumentForAdd.AddSystem(fixtureEntity.BaseFloor + separate + smokeAreaName);
                GC.KeepAlive(this);
                return system;
            }
            else
            {
                // The fallback uses and advances the shared per-floor counter.
                var nextNameIndex = GetCreateSystemName(simulationDocumentForAdd, fixtureEntity.BaseFloor, nextIndexOfBaseFloors);
                var system = simulationDocumentForAdd.AddSystem(nextNameIndex);
                GC.KeepAlive(this);
                return system;
            }
        }

        /// <summary>
        /// 新規作成時の系統名を作成
        /// </summary>
        private string GetCreateSystemName(SimulationDocument simulationDocumentForAdd, string baseFloorName, Dictionary<string, int> nextIndexOfBaseFloors)
        {
            // Counts per floor in the dictionary the caller owns. The dictionary is changed on
            // every call.
            int nextIndex = 0;
            // The first call for a floor stores 1 and uses 1.
            if(nextIndexOfBaseFloors.TryGetValue(baseFloorName, out nextIndex) == false)
            {
                nextIndex = 1;
                nextIndexOfBaseFloors.Add(baseFloorName, 1);
            }
            else
            {
                // Later calls add one and store the new value. The floors 1F, 1F and 2F give 1F-1,
                // 1F-2 and 2F-1.
                nextIndex++;
                nextIndexOfBaseFloors[baseFloorName] = nextIndex;
            }

            // The name is the floor name, a hyphen and the index.
            var nextNameIndex = baseFloorName + "-" + nextIndex;
            GC.KeepAlive(this);
            return nextNameIndex;
        }
    }
}
