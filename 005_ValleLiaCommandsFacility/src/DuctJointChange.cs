/*
 * Switches duct and electric rack joints from one type to another. A menu key given at start picks
 * a target type label, a shape type and sometimes a parts folder ID, and these fields steer every
 * later step. OnCommandStatus and OnSelectingEntity filter candidates through CheckEntity, which
 * compares each entity's type name, container node shape and joint cut checks against the key.
 * When a selection arrives, OnSelectChangedEntity calls JointChange, which groups the entities by
 * container, writes new folders, shapes, work parameters and flags onto container nodes, and then
 * rebuilds each container. Chambers are changed by swapping their parts ID and type name directly,
 * with extra flange, port and position changes for box and 羽子板 targets.
 */
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// Holds one joint-change command. OnInitialize fixes the target from the menu key, OnStart
    /// prompts for a selection, and OnSelectChangedEntity applies the change and ends the command
    /// if it began with a preselection. The five fields are set in OnInitialize and read by the
    /// later handlers, so they must be filled before a selection is processed.
    /// </summary>
    public class DuctJointChange : FacilityCommand
    {
        /// <summary>
        /// Selection the command works on. OnInitialize stores the caller's object here and OnStart
        /// hands the same object to SelectItem, so entities picked later arrive in it. It is
        /// cleared after each change and again at OnEnd.
        /// </summary>
        private SelectEntity selectEntity;
        /// <summary>
        /// Target type label chosen from the menu key; JointChange branches on its exact text. It
        /// stays null for keys that convert inside the container (ScurveToElbow, Scurve2ToElbow,
        /// ToEdgeRectDuct), and for ToBox or ToConnectingDuct when no Chamber is in the initial
        /// selection, which sends JointChange down its special branches.
        /// </summary>
        private String strType = null;
        /// <summary>
        /// Shape type written to the container node together with the new folder, such as "S",
        /// "L-90", "B-90", "T" or "X-90"; it stays null when the key sets none, as with ToChamber.
        /// </summary>
        private String shapeType = null;
        /// <summary>
        /// Parts folder ID forced for the target. When null, the branches in JointChange look a
        /// folder up from the part subset or from the entity's own parts folders. Its SheetID can
        /// be overwritten and the field can be replaced by a language-converted copy inside
        /// JointChange, so its contents change while entities are processed.
        /// </summary>
        private PartsID changePartsID = null;
        /// <summary>
        /// Menu key taken from the fourth command word, such as "ScurveToHopper". CheckEntity
        /// matches it to decide which entities may be picked, JointChange tests it when no label is
        /// set, and OnStart picks the prompt from its prefix.
        /// </summary>
        private String commandType;

        #region DuctJointChange(ダクト継手変更)

        // ダクト継手変更
        public DuctJointChange()
        {
        }

        /// <summary>
        /// コマンド状態を調べる
        /// </summary>
        public static void OnCommandStatus(String strType, SelectEntity selectEntity, CommandStatus status)
        {
            // The command is always listed but starts disabled; it turns on only when at least one
            // selected entity passes CheckEntity for the given menu key, so an empty selection
            // leaves it disabled.
            status.Exists = true;
            status.Enabled = false;

            if (selectEntity.Count > 0)
            {
                for (Int32 i = 0; i < selectEntity.Count; i++)
                {
                    if (CheckEntity(strType, selectEntity[i].Entity))
                    {
                        status.Enabled = true;
                        // One match is enough to enable the command, so the scan stops at the
                        // first hit instead of checking the rest of the selection.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 開始時の初期化処理を行う
        /// </summary>
        public override Boolean OnInitialize(String[] cmd, String[] args, SelectEntity selectEntity)
        {
            // ObjectStart records that the command began with entities already selected;
            // OnSelectChangedEntity later ends the command after one change only in that case.
            // With nothing selected, initialization returns false here and none of the fields
            // below are reset.
            ObjectStart = (selectEntity.Count > 0);
            if (ObjectStart == false) return false;

            // 選択した要素を保存
            this.selectEntity = selectEntity;
            // Reset before the key is read, because several keys below set only some of these
            // three fields, and values left from an earlier run must not leak into this one.
            this.strType = null;
            this.shapeType = null;
            this.changePartsID = null;

            // The menu key is the fourth command word; with three or fewer words commandType keeps
            // its previous value and no target is set, so strType, shapeType and changePartsID all
            // stay null.
            if (cmd.Length > 3)
            {
                this.commandType = cmd[3];

                // The three S-family targets share shape "S". For example "Scurve2ToHopper" gives
                // the hopper label with shape "S" and no folder ID, and JointChange then picks the
                // hopper folder from the selected piece's own parts folders.
                if (cmd[3] == "ScurveToHopper" || cmd[3] == "Scurve2ToHopper")
                {
                    strType = "ホッパー";
                    shapeType = "S";
                }
                else if (cmd[3] == "HopperToScurve" || cmd[3] == "Scurve2ToScurve")
                {
                    strType = "Ｓ管";
                    shapeType = "S";
                }
                else if (cmd[3] == "HopperToScurve2" || cmd[3] == "ScurveToScurve2")
                {
                    strType = "タイコ";
                    shapeType = "S";
                }
                else if (cmd[3] == "ScurveToElbow" || cmd[3] == "Scurve2ToElbow")
                {
                    // 種別は設定せず、コンテナ側でエルボに変換する
                }
                else if (cmd[3] == "ElbowToSilentElbow")
                {
                    // 現在設定されているエルボから、一番近い消音エルボを設定する
                    foreach (DbEntity entity in selectEntity.GetEntities())
                    {
                        // Only the first facility entity in the selection is looked at; it decides
                        // the silent-elbow label, shape "L-90" and the folder ID, and the break
                        // below stops the search. If no facility entity is selected, all three
                        // fields stay null.
                        if (entity is FacilityEntity fent)
                        {
                            strType = "ダクト器具\\消音エルボ\\消音エルボ";
                            shapeType = "L-90";

                            // 継手の消音エルボ用パーツID取得
                            if (fent.EntityTypeName == "Facility.Joint.SpiralDuctJoint")
                            {
                                changePartsID = PartsID.GetDuctSilentElbowFolderPartsID();
                            }
                            else
                            {
                                changePartsID = PartsID.GetDuctSilentElbowFolderPartsID();
                            }

                            break;
                        }
                    }
                }
                else if (cmd[3] == "SilentElbowToElbow")
                {
                    foreach (DbEntity entity in selectEntity.GetEntities())
                    {
                        // As with ElbowToSilentElbow, the first facility entity decides for the
                        // whole selection: a spiral silent elbow becomes a spiral duct joint of
                        // shape "L-90", anything else becomes a plain elbow of shape "L". No
                        // changePartsID is set, so JointChange finds an elbow folder itself.
                        if (entity is FacilityEntity fent)
                        {
                            if (fent.EntityTypeName == "Facility.SilentElbow.SilentElbow" &&
                                fent.IsSpiralSilentElbow())
                            {
                                strType = "スパイラルダクト継手";
                                shapeType = "L-90";
                            }
                            else
                            {
                                strType = "エルボ";
                                shapeType = "L";
                            }

                            break;
                        }
                    }
                }
                else if (cmd[3] == "BumpHopperToBump" || cmd[3] == "BranchToBump" || cmd[3] == "SeparaterToBump" || cmd[3] == "Separater2ToBump" || 
                    cmd[3] == "SplitterToBump" || cmd[3] == "Splitter2ToBump" || cmd[3] == "Separater3ToBump" || cmd[3] == "Branch2ToBump" || cmd[3] == "Branch3ToBump")
                {
                    // Every branch-type source listed here (bump hopper, branch, separater,
                    // splitter and their numbered forms) maps to the same bump label with shape
                    // "B-90" and the bump folder ID, so the result does not depend on which source
                    // was picked.
                    strType = "ドン付け";
                    shapeType = "B-90";

                    changePartsID = PartsID.GetDuctBumpFolderPartsID();
                }
                else if (cmd[3] == "BumpToBumpHopper" || cmd[3] == "BranchToBumpHopper" || cmd[3] == "SeparaterToBumpHopper" || 
                    cmd[3] == "Separater2ToBumpHopper" || cmd[3] == "SplitterToBumpHopper" || cmd[3] == "Splitter2ToBumpHopper" ||
                    cmd[3] == "Separater3ToBumpHopper" || cmd[3] == "Branch2ToBumpHopper" || cmd[3] == "Branch3ToBumpHopper")
                {
                    // No folder ID is set for the bump-hopper target, so JointChange looks one up,
                    // from a neighbouring wedge node's part subset for route nodes or from the
                    // entity's own parts folders otherwise.
                    strType = "ドン付け(ホッパー)";
                    shapeType = "B-90";
                }
                else if (cmd[3] == "BumpHopperToBranch" || cmd[3] == "BumpToBranch" || cmd[3] == "SeparaterToBranch" || cmd[3] == "Separater3ToBranch" ||
                    cmd[3] == "Branch2ToBranch" || cmd[3] == "Branch3ToBranch")
                {
                    // The four branch targets below all use shape "T" and leave changePartsID
                    // null; JointChange picks the matching branch or separater folder for each
                    // from the entity's parts folders or from the subset joint sized by the
                    // entity.
                    strType = "割込み";
                    shapeType = "T";
                }
                else if (cmd[3] == "BumpHopperToBranch2" || cmd[3] == "BumpToBranch2" || cmd[3] == "SeparaterToBranch2" || cmd[3] == "Separater3ToBranch2" ||
                    cmd[3] == "BranchToBranch2" || cmd[3] == "Branch3ToBranch2")
                {
                    strType = "Ｔ字分岐";
                    shapeType = "T";
                }
                else if (cmd[3] == "BumpHopperToBranch3" || cmd[3] == "BumpToBranch3" || cmd[3] == "SeparaterToBranch3" || cmd[3] == "Separater3ToBranch3" || 
                    cmd[3] == "BranchToBranch3" || cmd[3] == "Branch2ToBranch3")
                {
                    strType = "二方分岐(直立て)";
                    shapeType = "T";
                }
                else if (cmd[3] == "BranchToSeparater" || cmd[3] == "Branch2ToSeparater" || cmd[3] == "Branch3ToSeparater" || cmd[3] == "Separater3ToSeparater")
                {
                    strType = "二方分岐";
                    shapeType = "T";
                }
                else if (cmd[3] == "BranchToSeparater3" || cmd[3] == "Branch2ToSeparater3" || cmd[3] == "Branch3ToSeparater3" || cmd[3] == "SeparaterToSeparater3")
                {
                    strType = "二方分岐(Ｔ字)";
                    shapeType = "T";
                }
                else if (cmd[3] == "CubeCylinderBumpHopperToCollar")
                {
                    // The target label here is a full folder path; JointChange compares strType
                    // against exactly this text to reach the T collar branch, so the two strings
                    // must stay identical.
                    strType = "ダクト局部\\円形ダクト\\スパイラルダクト継手\\カラー\\Tカラー";

                    shapeType = "B-90";

                    changePartsID = PartsID.GetDuctTCollarFolderPartsID();
                }
                else if (cmd[3] == "CollarToCubeCylinderBumpHopper")
                {
                    strType = "ドン付け(角丸ホッパー)";

                    shapeType = "B-90";
                }
                else if (cmd[3] == "ToChamber")
                {
                    // Only the label is set; JointChange treats it as a chamber conversion and
                    // builds the chamber folder ID itself through GetPartsID(Chamber, String).
                    strType = "チャンバー";
                }
                else if (cmd[3] == "ToConnectingDuct")
                {
                    // ToConnectingDuct and ToBox set a label only when the initial selection holds
                    // a Chamber. Without one, strType stays null and JointChange converts the duct
                    // nearest each pick through EdgeRectDuctToBox instead of swapping chamber
                    // parts.
                    foreach (DbEntity entity in selectEntity.GetEntities())
                    {
                        if (entity is Chamber)
                        {
                            strType = "羽子板";
                            break;
                        }
                    }
                }
                else if (cmd[3] == "ToBox")
                {
                    foreach (DbEntity entity in selectEntity.GetEntities())
                    {
                        if (entity is Chamber)
                        {
                            strType = "ボックス";
                            break;
                        }
                    }
                }
                else if (cmd[3] == "ToEdgeRectDuct")
                {
                    // 種別は設定せず、要素選択時にフランジ付角ダクトに変更する
                }
                else if (cmd[3] == "ElElbowToClamp")
                {
                    // From here on the keys are electric rack and raceway changes; each sets a
                    // label, a shape and a fixed folder ID. Clamp, bend rack, junction box and
                    // X-branch labels reach the forced-folder branch in JointChange, while the
                    // branch-rack labels reach the wedge branch.
                    strType = "自在継ぎ金具";
                    shapeType = "L";

                    changePartsID = PartsID.GetElRackFittingElbowFolderPartsID();
                }
                else if (cmd[3] == "ClampToElElbow")
                {
                    strType = "ベンドラック";
                    shapeType = "L";

                    changePartsID = PartsID.GetElRackElbowFolderPartsID();
                }
                else if (cmd[3] == "ElBranchToSpClamp")
                {
                    strType = "自在接続金具";
                    shapeType = "B";

                    changePartsID = PartsID.GetElRackFittingSpBranchFolderPartsID();
                }
                else if (cmd[3] == "SpBranchToSpClamp")
                {
                    strType = "自在接続金具";
                    shapeType = "B";

                    changePartsID = PartsID.GetElRackFittingSpBranchFolderPartsID();
                }
                else if (cmd[3] == "ElBranchToSpBranch")
                {
                    // Both special T branch rack labels use shape "B"; the one with "(高さ同じ)" takes
                    // the same-height folder and the other takes the girder-height-up folder, and
                    // JointChange reads the folder's 接続条件 property to tell them apart when setting
                    // changeOK.
                    strType = "特殊T形分岐ラック(高さ同じ)";
                    shapeType = "B";

                    changePartsID = PartsID.GetElRackSpBranchFolderPartsID();
                }
                else if (cmd[3] == "ElBranchToGirderHeightUpSpBranch")
                {
                    strType = "特殊T形分岐ラック";
                    shapeType = "B";

                    changePartsID = PartsID.GetElRackGirderHeightUpSpBranchFolderPartsID();
                }
                else if (cmd[3] == "SpClampToSpBranch")
                {
                    strType = "特殊T形分岐ラック(高さ同じ)";
                    shapeType = "B";

                    changePartsID = PartsID.GetElRackSpBranchFolderPartsID();
                }
                else if (cmd[3] == "SpClampToGirderHeightUpSpBranch")
                {
                    strType = "特殊T形分岐ラック";
                    shapeType = "B";

                    changePartsID = PartsID.GetElRackGirderHeightUpSpBranchFolderPartsID();
                }
                else if (cmd[3] == "SpClampToElBranch")
                {
                    // Conversions to the ordinary T branch rack use shape "T-90" rather than "B";
                    // for this label GetEntities also adds the splitter route entities of each
                    // container to the set to change.
                    strType = "T形分岐ラック";
                    shapeType = "T-90";

                    changePartsID = PartsID.GetElRackBranchFolderPartsID();
                }
                else if (cmd[3] == "SpBranchToElBranch")
                {
                    strType = "T形分岐ラック";
                    shapeType = "T-90";

                    changePartsID = PartsID.GetElRackBranchFolderPartsID();
                }
                else if (cmd[3] == "SpBranchToGirderHeightUpSpBranch")
                {
                    strType = "特殊T形分岐ラック";
                    shapeType = "B";

                    changePartsID = PartsID.GetElRackGirderHeightUpSpBranchFolderPartsID();
                }
                else if (cmd[3] == "GirderHeightUpSpBranchToSpBranch")
                {
                    strType = "特殊T形分岐ラック(高さ同じ)";
                    shapeType = "B";

                    changePartsID = PartsID.GetElRackSpBranchFolderPartsID();
                }
                else if (cmd[3] == "ElSplitterToSpClamp")
                {
                    strType = "自在接続金具";
                    shapeType = "B";

                    changePartsID = PartsID.GetElRackFittingSpBranchFolderPartsID();
                }
                else if (cmd[3] == "ElSplitterToSpBranch")
                {
                    strType = "特殊T形分岐ラック(高さ同じ)";
                    shapeType = "B";

                    changePartsID = PartsID.GetElRackSpBranchFolderPartsID();
                }
                else if (cmd[3] == "ElSplitterToGirderHeightUpSpBranch")
                {
                    strType = "特殊T形分岐ラック";
                    shapeType = "B";

                    changePartsID = PartsID.GetElRackGirderHeightUpSpBranchFolderPartsID();
                }
                else if (cmd[3] == "ElJunctionBoxToLacewaySplitter")
                {
                    strType = "X形分岐";
                    shapeType = "X-90";

                    changePartsID = PartsID.GetElLacewaySplitterFolderPartsID();
                }
                else if (cmd[3] == "ElLacewaySplitterToJunctionBox")
                {
                    strType = "ジャンクションボックス";
                    shapeType = "X-90";

                    changePartsID = PartsID.GetElJunctionBoxFolderPartsID();
                }
                else if (cmd[3] == "SeparatorToSeparator")
                {
                    // Only the label is set; JointChange swaps each separator's part between its
                    // paired forms and fixes the shape to "T" itself.
                    strType = "セパレータ";
                }
            }

            // GCの回収を抑止
            GC.KeepAlive(this);

            // A key that matches none of the tests above still returns true with strType null;
            // JointChange then makes no node changes, since its null-label paths act only for the
            // S-to-elbow, edge-duct, box and connecting-duct keys.
            return true;
        }

        /// <summary>
        /// 開始時に呼ばれる
        /// </summary>
        public override void OnStart()
        {
            // The debug switch only turns rubber colouring on; when it is off, the inherited value
            // is left as it was.
            if (Application.get_Debug("ラバー色表示"))
            {
                RubberColorInRubberEntities = true;
            }

            // メニュー内容をコピー
            OperationMessage = "変更する要素を選択します";
            // The prompt is chosen by the key's source prefix. The prefixes do not overlap
            // ("ScurveTo" never matches a "Scurve2To" key), so the order of tests does not matter.
            // Keys with no listed prefix, such as "ToBox" or "SeparatorToSeparator", keep the
            // generic prompt set above.
            if (!String.IsNullOrEmpty(commandType))
            {
                if (commandType.StartsWith("ScurveTo"))
                {
                    OperationMessage = "変更するS管を選択します";
                }
                else if (commandType.StartsWith("Scurve2To"))
                {
                    OperationMessage = "変更するタイコを選択します";
                }
                else if (commandType.StartsWith("HopperTo"))
                {
                    OperationMessage = "変更するホッパーを選択します";
                }
                else if (commandType.StartsWith("ElbowTo"))
                {
                    OperationMessage = "変更するエルボを選択します";
                }
                else if (commandType.StartsWith("SilentElbowTo"))
                {
                    OperationMessage = "変更する消音エルボを選択します";
                }
                else if (commandType.StartsWith("BumpHopperTo"))
                {
                    OperationMessage = "変更する直付けホッパーを選択します";
                }
                else if (commandType.StartsWith("BranchTo"))
                {
                    OperationMessage = "変更する割込みを選択します";
                }
                else if (commandType.StartsWith("SeparaterTo"))
                {
                    OperationMessage = "変更する二方分岐を選択します";
                }
                else if (commandType.StartsWith("Separater2To"))
                {
                    OperationMessage = "変更する二方分岐(立上り)を選択します";
                }
                else if (commandType.StartsWith("SplitterTo"))
                {
                    OperationMessage = "変更する三方分岐を選択します";
                }
                else if (commandType.StartsWith("Splitter2To"))
                {
                    OperationMessage = "変更する三方分岐(立上り)を選択します";
                }
                else if (commandType.StartsWith("BumpTo"))
                {
                    OperationMessage = "変更するドン付けを選択します";
                }
                else if (commandType.StartsWith("CubeCylinderBumpHopperTo"))
                {
                    OperationMessage = "変更するドン付け(角丸ホッパー)を選択します";
                }
                else if (commandType.StartsWith("CollarTo"))
                {
                    OperationMessage = "変更するカラーを選択します";
                }
                else if (commandType.StartsWith("ElElbowTo"))
                {
                    OperationMessage = "変更するベンドラックを選択します";
                }
                else if (commandType.StartsWith("ClampTo"))
                {
                    OperationMessage = "変更する自在継ぎ金具を選択します";
                }
                else if (commandType.StartsWith("SpClampTo"))
                {
                    OperationMessage = "変更する自在接続金具を選択します";
                }
                else if (commandType.StartsWith("SpBranchTo") || commandType.StartsWith("BraGirderHeightUpSpBranchTo"))
                {
                    OperationMessage = "変更する特殊T形分岐ラックを選択します";
                }
                else if (commandType.StartsWith("ElBranchTo"))
                {
                    OperationMessage = "変更するT形分岐ラックを選択します";
                }
                else if (commandType.StartsWith("ElSplitterTo"))
                {
                    OperationMessage = "変更するX形分岐ラックを選択します";
                }
                else if (commandType.StartsWith("ElJunctionBoxTo"))
                {
                    OperationMessage = "変更するジャンクションボックスを選択します";
                }
                else if (commandType.StartsWith("ElLacewaySplitterTo"))
                {
                    OperationMessage = "変更するX形分岐を選択します";
                }
            }

            // Handing the stored selection to SelectItem ties the picking to the same object that
            // OnSelectChangedEntity and JointChange read.
            this.SelectItem = selectEntity;
        }

        /// <summary>
        /// コマンド終了時に呼ばれる
        /// </summary>
        public override void OnEnd()
        {
            // 選択した要素を解放
            selectEntity.Clear();

            // GCの回収を抑止
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 継続動作 
        /// </summary>
        public override void OnEnter()
        {
            // Continue requests do nothing; the change is driven entirely by selection events.
            return;
        }

        /// <summary>
        /// 要素の選択ＯＫレポート
        /// </summary>
        public override Boolean OnSelectingEntity(DbEntity entity)
        {
            // Each candidate is filtered with the same rules as the menu status check, using the
            // stored menu key, so only entities CheckEntity accepts for this key become
            // selectable.
            Boolean rc = CheckEntity(commandType, entity);

            // GCの回収を抑止
            GC.KeepAlive(this);

            return rc;
        }

        // 要素が選択された
        public override void OnSelectChangedEntity()
        {
            // An empty selection does nothing, so the selectEntity.Clear call below cannot start a
            // second change when it empties the selection.
            if (selectEntity.Count > 0)
            {
                // Nodes are changed first, then diffuser drawings are rebuilt, then all pending
                // drawing updates are flushed at once, so the redraw and the static-pressure pass
                // see the finished geometry.
                JointChange();

                // 化粧をしなおさなければならない場合のためにDiffuserの描画要素を更新する
                UpdateDrawEnityOfDiffuser();

                // まとめて描画要素を更新する(Undoリカバリーの対象外なので注意が必要)
                FlushUpdateEntities();

                // 再描画を促す
                Invalidate();

                // 選択状態を解除
                selectEntity.Clear();

                // 静圧を再計算する(立面図モードで確認。平面図の中では、何処の要素が変更されたか判別できないので再計算できない)
                Calc_UpdateStaticPressure();

                // A command started with a preselection ends after a single change; otherwise it
                // stays active so the user can pick further entities.
                if (ObjectStart)
                {
                    CommandEnd();
                }
            }
        }

        /// <summary>
        /// Applies the change to the current selection in one of three ways. The edge-rect-duct key
        /// with no label calls the container's BoxToEdgeRectDuct; ToBox or ToConnectingDuct with no
        /// label converts the duct nearest each pick through EdgeRectDuctToBox; every other case
        /// groups entities by container and edits each entity's container node before rebuilding
        /// the container. Volume data are recalculated for each touched container in the first two
        /// paths.
        /// </summary>
        private void JointChange()
        {
            // 選択要素から、変更対象の要素リストを取得する
            DbEntities entities = GetEntities();

            if (String.IsNullOrEmpty(strType) && commandType == "ToEdgeRectDuct")
            {
                // ボックスで交差する状、羽子板を取り出して、フランジ付角ダクトに変更する
                DbEntities updateFigures = new DbEntities();

                foreach (DbEntity entity in entities.Values)
                {
                    if (entity is FacilityEntity fent)
                    {
                        // Entities outside a container are skipped. Each container and the figures
                        // it reports as changed are collected so that volume data can be
                        // recalculated after all conversions are done.
                        Container container = fent.GetContainer();
                        if (container != null)
                        {
                            DbEntities updateFigures2 = null;
                            // updateFigures2 starts null and is filled by the container with the
                            // figures it changed; both the container and those figures go into the
                            // collected set.
                            container.BoxToEdgeRectDuct(entity, ref updateFigures2);

                            updateFigures.Add(container);
                            updateFigures.Add(updateFigures2);
                        }
                    }
                }

                // Only Container entries in the collected set get volume data recalculated; the
                // other changed figures are not touched in this pass.
                foreach (DbEntity entity in updateFigures.Values)
                {
                    if (entity is Container container)
                    {
                        Calc_UpdateVolumeData(1, container);
                    }
                }
            }
            else if (String.IsNullOrEmpty(strType) && (commandType == "ToBox" || commandType == "ToConnectingDuct"))   //--コンテナが対象
            {
                // 状、羽子板をボックスに変更する
                DbEntities updateFigures = new DbEntities();

                // Each selected item is handled on its own with its own select point, so two picks
                // on the same element each convert the duct nearest their own point.
                foreach (SelectedEntity selected in selectEntity.Items)
                {
                    // 選択ポイントに近い状、羽子板を取得する
                    DbEntities doubleDucts = GetTargetDoubleDuct(selected.Entity as FacilityEntity);

                    // Picks the candidate whose base point is nearest the select point; the
                    // doubleDuct == null test makes the first candidate win regardless of the zero
                    // start. For distances 300, 120 and 500 the second candidate is kept.
                    FacilityEntity doubleDuct = null;
                    Double distance = 0;
                    foreach (FacilityEntity fent in doubleDucts)
                    {
                        Double d = fent.BasePoint.Distance(selected.SelectPoint);
                        if (doubleDuct == null || distance > d)
                        {
                            doubleDuct = fent;
                            distance = d;
                        }
                    }

                    if (doubleDuct != null)
                    {
                        Container container = doubleDuct.GetContainer();
                        if (container != null)
                        {
                            String changeMessage = "";
                            DbEntities updateFigures2 = null;
                            // The bool argument is true for ToBox and false for ToConnectingDuct.
                            // On failure the container fills changeMessage, which is stocked as an
                            // error, and that container is left out of the volume recalculation.
                            if (!container.EdgeRectDuctToBox(doubleDuct, commandType == "ToBox", selected.SelectPoint, ref changeMessage, ref updateFigures2))
                            {
                                Application.Message.Stock.Error(changeMessage);
                            }
                            else
                            {
                                updateFigures.Add(container);
                                updateFigures.Add(updateFigures2);
                            }
                        }
                    }
                }

                foreach (DbEntity entity in updateFigures.Values)
                {
                    if (entity is Container container)
                    {
                        Calc_UpdateVolumeData(1, container);
                    }
                }
            }
            else   //--コンテナが対象
            {
                // コンテナIDリストを作る
                Dictionary<UInt32, DbEntities> containers = Container.GetContainerEntities(entities);

                // containers maps a container ID to the selected entities inside it; each
                // container is rebuilt once, after all of its entities have been changed.
                foreach (UInt32 id in containers.Keys)
                {
                    Container container = FindEntity(id) as Container;
                    if (container != null)
                    {
                        // With no label only the two S-to-elbow keys do anything here: the
                        // container converts the grouped S pieces to elbows itself, and no node is
                        // edited and no rebuild is made in this loop.
                        if (String.IsNullOrEmpty(strType))
                        {
                            if (commandType == "ScurveToElbow" || commandType == "Scurve2ToElbow")
                            {
                                container.ScurveToElbow(containers[id]);
                            }
                        }
                        else
                        {
                            // Ｌ－９０ × 400 の場合は垂直で差し込む
                            String v_str = Application.Settings.GetString("StaticSettings.ElectricType_L-90.Vertical", "");
                            // The L-90 vertical-insert setting is read and removed for the whole
                            // edit and rebuild of this container, then written back after
                            // ReplaceContainer below, so the rebuild runs without it.
                            Application.Settings.Remove("StaticSettings.ElectricType_L-90.Vertical");

                            foreach (DbEntity entity in containers[id].Values)
                            {
                                if (entity is FacilityEntity fent)
                                {
                                    // changeOK is passed to WedgeToNode for branch-type changes;
                                    // it becomes true when the target rack folder's 接続条件 property
                                    // equals 桁高さアップ, or when the entity is already a
                                    // girder-height-up special branch rack.
                                    Boolean changeOK = false;

                                    // ラック分岐は高さ変更か、高さ同じに属性が変化しているかチェック
                                    if(changePartsID != null && changePartsID.IsElRackJointPartsSheet() && fent.IsElRack())
                                    {
                                        // The forced folder ID takes the entity's sheet before the
                                        // folder is looked up in the parts sheet cache. This
                                        // writes into changePartsID itself, so the sheet of the
                                        // last rack entity processed stays in the field.
                                        changePartsID.SheetID = fent.PartsSheetID;
                                        PartsFolder folder = CachePartsSheets.GetPartsFolder(changePartsID.FolderFullID);
                                        if (folder != null && FacilityEntity.IsRackSpBranch(folder.EntityTypeName))
                                        {
                                            if (folder.ContainsProperty("接続条件"))
                                            {
                                                String g1 = "桁高さアップ";
                                                // g1 is the girder-height-up value the folder's 接続条件
                                                // property must equal for changeOK to be set.
                                                if (folder.GetPropertyValue("接続条件") == g1)
                                                {
                                                    changeOK = true;
                                                }
                                            }
                                        }

                                        ElRackSpBranch rackSpBranch = fent as ElRackSpBranch;
                                        if (rackSpBranch != null)
                                        {
                                            changeOK = (changeOK || rackSpBranch.IsGirderHeightUpElRackSpBranch());
                                        }
                                    }

                                    if (changePartsID != null)
                                    {
                                        // The field is replaced by a copy in the entity's
                                        // language, so each later entity in this and following
                                        // containers starts from the converted ID.
                                        changePartsID = PartsIDToLanguage(changePartsID, fent.GetPartsIDLanguage());
                                    }

                                    // Entities without a node in this container are skipped
                                    // entirely, including the final marking of neighbouring main
                                    // nodes.
                                    ContainerNode node = container.Nodes.Find(fent.ID);
                                    if (node != null)
                                    {
                                        // The chain below tests strType labels in order. Each
                                        // branch only sets the node's work path, shape, work
                                        // parameters and flags; the real geometry change happens
                                        // when ReplaceContainer rebuilds the container.
                                        if (strType == "エルボ")
                                        {
                                            // 変更対象のエルボがＲ５０かＲ３５かチェックする
                                            String curvature = null;   //--曲率
                                            // The elbow's curvature is copied into the node's work
                                            // parameters, which are created on first use, so the
                                            // replacement elbow keeps the same bend.
                                            fent.GetParameter("Curvature", ref curvature);

                                            if (node.WorkDuctParameter == null)
                                            {
                                                node.WorkDuctParameter = new SettingsProvider();
                                            }
                                            node.WorkDuctParameter["Curvature"] = curvature;

                                            // 指定の部品のチェックは情報があればチェックする。なければ、フォルダを指定する
                                            // 曲率は作業パラメータを参照するように仕様変更
                                            PartsID partsID = changePartsID;

                                            // With no forced folder the elbow folder comes from
                                            // the node's part subset joint, asked for with size 0.
                                            if (partsID == null)
                                            {
                                                // ＳＫ保管しているエルボに一番近いエルボを探す
                                                partsID = GetPartsID(node.PartsSubSetID, strType, 0);
                                            }

                                            //--エルボにする
                                            if (partsID != null)
                                            {
                                                // If no folder is found the path and shape are left
                                                // as they were, but the DuctWiderBoth flag below is
                                                // still assigned.
                                                node.SetWorkPath(partsID.FolderFullID);
                                                node.SetWorkShapeType(shapeType);
                                            }

                                            //--エルボの向きをワーク側に持つ
                                            node.Flag = ContainerNode.WorkFlag.DuctWiderBoth;
                                        }
                                        else if (strType == "ベンドラック" || strType == "自在継ぎ金具" || strType == "ジャンクションボックス" || strType == "X形分岐")
                                        {
                                            // These rack and raceway labels change a node only
                                            // when a folder ID is set; each key that produces them
                                            // also sets one in OnInitialize.
                                            if (changePartsID != null)
                                            {
                                                // 指定の部品を強制的に適用 
                                                node.SetWorkPath(changePartsID.FolderFullID);
                                                node.SetWorkShapeType(shapeType);

                                                //--継手の向きをワーク側に持つ
                                                node.Flag = ContainerNode.WorkFlag.DuctWiderBoth;
                                            }
                                        }
                                        else if (strType == "ダクト器具\\消音エルボ\\消音エルボ")
                                        {
                                            // 変更対象の曲率を取得する
                                            String curvature = null;   // 曲率

                                            // For a spiral duct joint the curvature comes from its
                                            // branch type: "LL" gives "1.5", "LLL" gives "2", and
                                            // any other value gives "1". Other elbows pass on
                                            // their own Curvature parameter.
                                            if (fent.EntityTypeName == "Facility.Joint.SpiralDuctJoint")
                                            {
                                                // 継手の消音エルボが対象なら、分岐タイプから曲率を決める
                                                if (fent.SeparateType == "LL")
                                                {
                                                    curvature = "1.5";
                                                }
                                                else if (fent.SeparateType == "LLL")
                                                {
                                                    curvature = "2";
                                                }
                                                else
                                                {
                                                    // 1.0固定
                                                    curvature = "1";
                                                }
                                            }
                                            else
                                            {
                                                // 違う場合は、選択された継手から取得する
                                                fent.GetParameter("Curvature", ref curvature);
                                            }

                                            if (node.WorkDuctParameter == null)
                                            {
                                                node.WorkDuctParameter = new SettingsProvider();
                                            }
                                            node.WorkDuctParameter["Curvature"] = curvature;

                                            if (changePartsID != null)
                                            {
                                                // ダクト器具消音エルボにする
                                                node.SetWorkPath(changePartsID.FolderFullID);
                                                node.SetWorkShapeType(shapeType);

                                                //--消音エルボの向きをワーク側に持つ
                                                node.Flag = ContainerNode.WorkFlag.DuctWiderBoth;
                                            }
                                        }
                                        else if (strType == "ダクト局部\\円形ダクト\\スパイラルダクト継手\\カラー\\Tカラー")
                                        {
                                            // 指定の部品のチェックは情報があればチェックする。なければ、フォルダを指定する
                                            PartsID partsID = changePartsID;

                                            // partsID is the same object as changePartsID, so
                                            // replacing its SheetID with the subset's spiral parts
                                            // sheet also changes the field; an empty or missing
                                            // sheet keeps the current one.
                                            PartsSubSet subSet = FindEntity(node.PartsSubSetID) as PartsSubSet;
                                            if (subSet != null)
                                            {
                                                String sheet = subSet.GetSpiralPartsSheet();
                                                if (!String.IsNullOrEmpty(sheet))
                                                {
                                                    partsID.SheetID = sheet;
                                                }
                                            }

                                            if (partsID != null)
                                            {
                                                //--Tカラーにする
                                                node.SetWorkPath(partsID.FolderFullID);
                                                node.SetWorkShapeType(shapeType);

                                                //--Tカラーの向きをワーク側に持つ
                                                node.Flag = ContainerNode.WorkFlag.DuctWiderBoth;
                                            }
                                        }
                                        else if (strType == "ドン付け(角丸ホッパー)")
                                        {
                                            // The subset used for the lookup comes from a
                                            // neighbouring node: the wedge's parent route node
                                            // when the node is a wedge, otherwise its Parent, and
                                            // failing that its first branch. With none of these
                                            // the node is left unchanged.
                                            ContainerNode parent = null;
                                            if (node.IsWedgeNode())
                                            {
                                                parent = node.GetWedgeParentRouteNode();
                                            }

                                            if (parent == null)
                                            {
                                                parent = node.Parent;
                                                if(parent == null)
                                                {
                                                    parent = node.get_Branch(0);
                                                }
                                            }

                                            if (parent != null)
                                            {
                                                // 指定の部品のチェックは情報があればチェックする。なければ、フォルダを指定する
                                                PartsID partsID = changePartsID;
                                                if (partsID == null)
                                                {
                                                    // ＳＫ保管しているエルボに一番近いドン付けを探す
                                                    partsID = GetPartsID(parent.PartsSubSetID, strType, 0);
                                                }

                                                if (partsID != null)
                                                {
                                                    //--ドン付けにする
                                                    node.SetWorkPath(partsID.FolderFullID);
                                                    node.SetWorkShapeType(shapeType);

                                                    //--ドン付けの向きをワーク側に持つ
                                                    node.Flag = ContainerNode.WorkFlag.DuctWiderBoth;
                                                }
                                            }
                                        }
                                        else if (strType == "ホッパー" || strType == "Ｓ管" || strType == "タイコ" || 
                                            (strType == "ドン付け" && node.IsWedgeNode()))
                                        {
                                            // This branch covers hopper, S and タイコ targets and the
                                            // bump target on wedge nodes; the bump keys set a
                                            // folder ID in OnInitialize, so the lookups below
                                            // serve the first three labels.
                                            PartsID partsID = changePartsID;

                                            // length names an extra work parameter given only to
                                            // cardboard hoppers and cardboard S pieces; it stays
                                            // empty for metal ducts and for タイコ.
                                            String length = "";
                                            // Without a forced folder, hoppers and S pieces pick a
                                            // cardboard or metal folder from the entity's own
                                            // parts folders, and タイコ has only the metal lookup.
                                            if (partsID == null)
                                            {
                                                if (strType == "ホッパー")
                                                {
                                                    if (fent.IsCardboardDuct())
                                                    {
                                                        partsID = FacilityEntity.GetCardboardDuctHopperFolderPartsID(fent.GetPartsFolders(true));
                                                        length = "StraightLength";
                                                    }
                                                    else
                                                    {
                                                        partsID = FacilityEntity.GetDuctHopperFolderPartsID(fent.GetPartsFolders(true));
                                                    }
                                                }
                                                else if (strType == "Ｓ管")
                                                {
                                                    if (fent.IsCardboardDuct())
                                                    {
                                                        partsID = FacilityEntity.GetCardboardDuctScurveFolderPartsID(fent.GetPartsFolders(true));
                                                        length = "CardboardStraightLength_L1";
                                                    }
                                                    else
                                                    {
                                                        partsID = FacilityEntity.GetDuctScurveFolderPartsID(fent.GetPartsFolders(true));
                                                    }
                                                }
                                                else if (strType == "タイコ")
                                                {
                                                    partsID = FacilityEntity.GetDuctScurve2FolderPartsID(fent.GetPartsFolders(true));
                                                }
                                            }

                                            // The piece's Length is carried into the work
                                            // parameters so the new joint keeps the old run
                                            // length.
                                            if (partsID != null)
                                            {
                                                // 長さを作業パラメータに引き継ぐ
                                                String length_str = null;
                                                fent.GetParameter("Length", ref length_str);

                                                if (node.WorkDuctParameter == null)
                                                {
                                                    node.WorkDuctParameter = new SettingsProvider();
                                                }
                                                node.WorkDuctParameter["Length"] = length_str;

                                                if (!String.IsNullOrEmpty(length))
                                                {
                                                    // The extra cardboard parameter gets one third of
                                                    // the length, rounded down by Calc.RoundDown with
                                                    // digit argument -1; a Length of "900" gives 300.
                                                    Double l = Calc.RoundDown(StringConvert.ToDouble(length_str) / 3, -1);
                                                    node.WorkDuctParameter[length] = l.ToString();
                                                }
                                                node.WorkDuctParameter["Length"] = length_str;

                                                // Path, shape and flag are written only when a
                                                // folder was found; otherwise the node keeps its
                                                // current part and flags.
                                                node.SetWorkPath(partsID.FolderFullID);
                                                node.SetWorkShapeType(shapeType);
                                                node.Flag = ContainerNode.WorkFlag.DuctWiderBoth;
                                            }
                                        }
                                        else if (strType == "割込み" || strType == "二方分岐" || strType == "Ｔ字分岐" || strType == "二方分岐(直立て)" || strType == "二方分岐(Ｔ字)" ||
                                            strType == "T形分岐ラック" || strType == "自在接続金具" || strType == "特殊T形分岐ラック(高さ同じ)" || strType == "特殊T形分岐ラック" ||
                                            strType == "ドン付け" || (strType == "ドン付け(ホッパー)" && !node.IsWedgeNode()))
                                        {
                                            // 割込みが無い機器の場合は機器分類が合致するフォルダにする
                                            PartsID partsID = changePartsID;

                                            // Branch-family and rack labels, the bump label on
                                            // non-wedge nodes and the bump-hopper label on
                                            // non-wedge nodes land here. Without a forced folder,
                                            // route nodes look up their folder through a
                                            // neighbouring wedge node's subset, sized by the
                                            // entity's largest size, and other nodes pick it from
                                            // the entity's own parts folders by label.
                                            if (partsID == null)
                                            {
                                                if (node.Movement.IsRoute())
                                                {
                                                    // 状ノズル[Y-1000]では、ルートノードで接続している方には化粧が無いので、もう一方の継手を取得する
                                                    ContainerNode node0 = null;
                                                    // The parent side is tried first and the first
                                                    // branch second; only a main node that is a wedge is
                                                    // kept.
                                                    if (node.Parent != null)
                                                    {
                                                        node0 = node.Parent.GetMainNode();
                                                        if (!node0.IsWedgeNode())
                                                            node0 = null;
                                                    }
                                                    if (node.get_Branch(0) != null && node0 == null)
                                                    {
                                                        node0 = node.get_Branch(0).GetMainNode();
                                                        if (!node0.IsWedgeNode())
                                                            node0 = null;
                                                    }

                                                    // The rest of this branch, the WedgeToNode call and
                                                    // the final neighbour marking all act on the wedge
                                                    // node found here instead of the route node. With no
                                                    // wedge on either side the entity is skipped.
                                                    node = node0;
                                                    if (node == null)
                                                    {
                                                        //--終了
                                                        continue;
                                                    }

                                                    // A null Size leaves the lookup size at 0.
                                                    Double size = 0;
                                                    if (fent.Size != null)
                                                    {
                                                        size = fent.Size.MaxSize;
                                                    }

                                                    partsID = GetPartsID(node.PartsSubSetID, strType, size);
                                                }
                                                else
                                                {
                                                    // Labels not listed here, such as T形分岐ラック, 自在接続金具,
                                                    // the special rack labels and ドン付け, come from keys
                                                    // that also set a folder ID in OnInitialize.
                                                    if (strType == "割込み")
                                                    {
                                                        partsID = FacilityEntity.GetDuctBranchFolderPartsID(fent.GetPartsFolders(true));
                                                    }
                                                    else if (strType == "二方分岐")
                                                    {
                                                        partsID = FacilityEntity.GetDuctSeparaterFolderPartsID(fent.GetPartsFolders(true));
                                                    }
                                                    else if (strType == "Ｔ字分岐")
                                                    {
                                                        partsID = FacilityEntity.GetDuctBranch2FolderPartsID(fent.GetPartsFolders(true));
                                                    }
                                                    else if (strType == "二方分岐(直立て)")
                                                    {
                                                        partsID = FacilityEntity.GetDuctBranch3FolderPartsID(fent.GetPartsFolders(true));
                                                    }
                                                    else if (strType == "二方分岐(Ｔ字)")
                                                    {
                                                        partsID = FacilityEntity.GetDuctSeparater3FolderPartsID(fent.GetPartsFolders(true));
                                                    }
                                                    else if (strType == "ドン付け(ホッパー)")
                                                    {
                                                        partsID = FacilityEntity.GetDuctBumpHopperFolderPartsID(fent.GetPartsFolders(true));
                                                    }
                                                }
                                            }

                                            //--化粧することを許容
                                            node.FlagOr = ContainerNode.WorkFlag.DuctWiderBoth;

                                            // DuctWiderBoth is OR-ed in here rather than assigned,
                                            // so flags already on the node are kept; the shape is
                                            // set even when no folder was found.
                                            if (partsID != null)
                                            {
                                                node.SetWorkPath(partsID.FolderFullID);
                                            }

                                            // 形状も合わせる
                                            node.SetWorkShapeType(shapeType);

                                            // WedgeToNode turns the wedge into a node using the
                                            // work path and shape just set, with changeOK passed
                                            // through; the result may be null.
                                            ContainerNode newNode = container.WedgeToNode(node, false, changeOK);

                                            // Only an X-shaped result on a duct gets the extra
                                            // splitter cleanup in ReviceSplitter.
                                            if (newNode != null && newNode.IsShapeX() && fent.IsDuct())
                                            {
                                                //--専用の形状調整を格納する
                                                ReviceSplitter(newNode);
                                            }
                                        }
                                        else if (strType == "ドン付け(ホッパー)")
                                        {
                                            // 状ノズル[Y-1000]では、ルートノードで接続している方には化粧が無いので、もう一方の継手を取得する
                                            if (node.Movement.IsRoute())
                                            {
                                                // A bump hopper on a wedge node is changed through
                                                // the wedge next to its route node: parent side
                                                // first, then the first branch, keeping only a wedge
                                                // main node, with the folder looked up from that
                                                // node's subset sized by the entity's largest size.
                                                // Nodes that are not route nodes are left unchanged.
                                                ContainerNode node0 = null;
                                                if (node.Parent != null)
                                                {
                                                    node0 = node.Parent.GetMainNode();
                                                    if (!node0.IsWedgeNode())
                                                        node0 = null;
                                                }
                                                if (node.get_Branch(0) != null && node0 == null)
                                                {
                                                    node0 = node.get_Branch(0).GetMainNode();
                                                    if (!node0.IsWedgeNode())
                                                        node0 = null;
                                                }

                                                if (node0 != null)
                                                {
                                                    Double size = 0;
                                                    if (fent.Size != null)
                                                    {
                                                        size = fent.Size.MaxSize;
                                                    }

                                                    // ＳＫ保管しているエルボに一番近いドン付けを探す
                                                    PartsID partsID = GetPartsID(node0.PartsSubSetID, strType, size);
                                                    if (partsID != null)
                                                    {
                                                        // 取得した部品フォルダで明示的に部品を指定する
                                                        node0.SetWorkPath(partsID.FolderFullID);
                                                        node0.SetWorkShapeType(shapeType);
                                                        node0.Flag = ContainerNode.WorkFlag.DuctWiderBoth;
                                                    }
                                                }
                                            }
                                        }
                                        else if (strType == "セパレータ")
                                        {
                                            // Separators swap between the forms of each pair:
                                            // Refrigerant2Separator with Refrigerant2Separator2,
                                            // and Refrigerant3Separator with
                                            // Refrigerant3Separator2. The new part is taken in the
                                            // entity's language and set by its full ID rather than
                                            // a folder; any other separator is left unchanged.
                                            Boolean changeSeparator = true;

                                            // セパレータ２周り
                                            if (fent.PartsID.IsRefrigerant2Separator())
                                            {
                                                node.SetWorkPath(PartsIDToLanguage(PartsID.GetRefrigerant2Separator2PartsID(),
                                                    fent.GetPartsIDLanguage()).FullID);
                                            }
                                            else if (fent.PartsID.IsRefrigerant2Separator2())
                                            {
                                                node.SetWorkPath(PartsIDToLanguage(PartsID.GetRefrigerant2SeparatorPartsID(),
                                                    fent.GetPartsIDLanguage()).FullID);
                                            }

                                            // セパレータ３周り
                                            else if (fent.PartsID.IsRefrigerant3Separator())
                                            {
                                                node.SetWorkPath(PartsIDToLanguage(PartsID.GetRefrigerant3Separator2PartsID(),
                                                fent.GetPartsIDLanguage()).FullID);
                                            }
                                            else if (fent.PartsID.IsRefrigerant3Separator2())
                                            {
                                                node.SetWorkPath(PartsIDToLanguage(PartsID.GetRefrigerant3SeparatorPartsID(),
                                                fent.GetPartsIDLanguage()).FullID);
                                            }
                                            else
                                            {
                                                changeSeparator = false;
                                            }

                                            // The shape is set to "T" and the flag assigned only
                                            // when one of the swaps above happened.
                                            if (changeSeparator)
                                            {
                                                // 形状も合わせる
                                                node.SetWorkShapeType("T");

                                                //--セパレータの向きをワーク側に持つ
                                                node.Flag = ContainerNode.WorkFlag.DuctWiderBoth;
                                            }
                                        }
                                        else if (strType == "スパイラルダクト継手")
                                        {
                                            //--Undoの滞積
                                            container.Backup();

                                            // 消音エルボの直径をチェックする
                                            String str1 = "";
                                            // The container was backed up for undo just above.
                                            // Diameter and curvature are read as numbers for the
                                            // spiral folder lookup, and the curvature text is also
                                            // kept for the work-parameter path.
                                            fent.GetParameter("Duct_Phi", ref str1);
                                            Double ductSize = StringConvert.ToDouble(str1);

                                            // 変更対象のエルボがＲ５０かＲ３５かチェックする
                                            String str2 = "";   //--曲率
                                            fent.GetParameter("Curvature", ref str2);
                                            Double curvature = StringConvert.ToDouble(str2);

                                            //--化粧から辿る
                                            PartsSubSet subSet = FindEntity(node.PartsSubSetID) as PartsSubSet;
                                            if (subSet != null)
                                            {
                                                // A spiral subset gets the elbow folder that matches
                                                // the diameter and curvature. Other subsets take
                                                // curvature through work parameters, creating
                                                // WorkDuctParameter when it is missing.
                                                if (subSet.IsSpiraDuct())
                                                {
                                                    // スパイラルダクトの場合は、内部作業パラメータでは提供しない
                                                    PartsID partsID = GetPartsIDForSilentElbowToElbow(node.PartsSubSetID, ductSize, curvature);
                                                    // If no spiral elbow matches the diameter and
                                                    // curvature the path stays as it was, but the
                                                    // movement class and flag below are still changed.
                                                    if (partsID != null)
                                                    {
                                                        // エルボ(フレキ継手)にする
                                                        node.SetWorkPath(partsID.FolderFullID);
                                                    }
                                                }
                                                else
                                                {
                                                    // 通常は作業パラメータで情報を提供する
                                                    if (node.WorkDuctParameter == null)
                                                    {
                                                        node.WorkDuctParameter = new SettingsProvider();
                                                    }
                                                    node.WorkDuctParameter["Curvature"] = str2;
                                                }
                                            }

                                            //--スパイラルダクトの継手の種類を切り替えたいので、スパイラルダクト曲管に変更する
                                            node.ChangeMovementClass("Node");

                                            //--継手の向きをワーク側に持つ
                                            node.Flag = ContainerNode.WorkFlag.DuctWiderBoth;
                                        }
                                        else if (strType == "ボックス" || strType == "チャンバー" || strType == "羽子板")
                                        {
                                            // For a non-Chamber entity chamber is null, and both
                                            // GetPartsID and ChamberToBox then return without
                                            // changes. No key that sets these three labels sets
                                            // changePartsID, so the folder comes from GetPartsID
                                            // here.
                                            Chamber chamber = fent as Chamber;
                                            PartsID partsID = changePartsID;

                                            if (partsID == null)
                                            {
                                                partsID = GetPartsID(chamber, strType);
                                            }

                                            // チャンバーにボックス化粧パーツを適用
                                            if (partsID != null && ChamberToBox(chamber, partsID))
                                            {
                                                // ボックスにパーツ側のフランジ幅を適用する
                                                ChainedItem chainedItem = chamber.GetChainedItem(1);
                                                // This block runs when the chamber has chained item
                                                // 1 after the parts swap. The 羽子板 block further down
                                                // is the else of this test, so it runs only when
                                                // item 1 is absent.
                                                if(chainedItem != null)
                                                {
                                                    // 羽子板、角ダクトのスリーブ部に変更するには、フランジ端部接続ならＳＫ移動でスリーブの接続用に接続ポイントを変更する必要がある。
                                                    // ＳＫ移動は、Chamberタイプの場合は容器移動を行うので、継手ルートノードとして数えられている容器ＳＫをルートノードに変更しない限り
                                                    // 移動できない。
                                                    if (strType != "羽子板")
                                                    {
                                                        // For box and chamber targets item 1 is taken off.
                                                        // If it was not an end connection it is put back
                                                        // under a fresh number after an undo backup, and the
                                                        // node port that pointed at 1 is pointed at the new
                                                        // number, using the parent port when 1 is not among
                                                        // the branch ports.
                                                        chamber.RemoveChainedItem(1);
                                                        if (!chainedItem.ConnectEnd)
                                                        {
                                                            //--芯端部をフランジに変える
                                                            chainedItem.No = chamber.GetNewChainedItemNo();

                                                            // フランジ継手の登録
                                                            chamber.UpdateChainedItem(chainedItem);

                                                            //--Undoの滞積
                                                            container.Backup();

                                                            int index = node.PortNo.FindBranchIndex(1);
                                                            if (index < 0)
                                                            {
                                                                node.PortNo.Parent = chainedItem.No;
                                                            }
                                                            else
                                                            {
                                                                node.PortNo[index] = chainedItem.No;
                                                            }
                                                        }

                                                        // The body width shrinks from WidthSize to
                                                        // WidthSize2 and the chamber moves by half the
                                                        // difference along its vector; for widths 600 and
                                                        // 400 it becomes 400 wide and shifts 100 along
                                                        // Vector.
                                                        Double r1 = chamber.WidthSize;
                                                        Double r2 = chamber.WidthSize2;
                                                        chamber.SetParameter("WidthSize", r2.ToString());
                                                        Point p = chamber.Vector * ((r1 - r2) * 0.5);
                                                        container.MoveContainerNonRoute(chamber, p);
                                                    }
                                                }

                                                // 羽子板はチャンバーが来る方向に角ダクトが入ると建物内に余分な余白成分が出来てしまうため、先端にフランジを付ける
                                                else if (strType == "羽子板")
                                                {
                                                    // Defaults take the chamber width as the opening,
                                                    // the height as the duct width, the depth as given,
                                                    // and half the height and depth as the duct sides;
                                                    // these are replaced below when a suitable
                                                    // connection is found.
                                                    Double h_phi = chamber.WidthSize;
                                                    Double duct_w = chamber.HeightSize;
                                                    Double h_h = chamber.DepthSize;
                                                    Matrix matrix = Matrix.Identity;

                                                    // チャンバー形状が外形、あるいはボックス、板金ダクト１つ目なら２個目を反転する
                                                    Double h_w = chamber.HeightSize * 0.5;
                                                    Double h_d = chamber.DepthSize * 0.5;
                                                    // Looks for the connection that will carry the
                                                    // flange. One facing against the chamber vector wins
                                                    // at once with no rotation; one facing along it is
                                                    // remembered with a 180-degree turn about the
                                                    // normal, but the scan goes on in case an
                                                    // opposite-facing one follows.
                                                    foreach (ChainedItem item in chamber.ChainedItems.Values)
                                                    {
                                                        if (item.Vector.IsSameDirection(-chamber.Vector))
                                                        {
                                                            chainedItem = item;
                                                            matrix = Matrix.Identity;
                                                            break;
                                                        }
                                                        if (item.Vector.IsSameDirection(chamber.Vector))
                                                        {
                                                            chainedItem = item;
                                                            matrix = Matrix.RotationV(chamber.Normal, 180);
                                                        }
                                                    }

                                                    // If neither direction matched, a sideways
                                                    // connection is accepted, tested against the vector
                                                    // turned by +90 and then -90 degrees; a match swaps
                                                    // width and height for the opening and duct width,
                                                    // and the matrix keeps the turn that matched.
                                                    if (chainedItem == null)
                                                    {
                                                        foreach (ChainedItem item in chamber.ChainedItems.Values)
                                                        {
                                                            matrix = Matrix.RotationV(chamber.Normal, 90);
                                                            if (item.Vector.IsSameDirection(-chamber.Vector * matrix))
                                                            {
                                                                chainedItem = item;
                                                                duct_w = chamber.WidthSize;
                                                                h_phi = chamber.HeightSize;
                                                                break;
                                                            }
                                                            matrix = Matrix.RotationV(chamber.Normal, -90);
                                                            if (item.Vector.IsSameDirection(-chamber.Vector * matrix))
                                                            {
                                                                chainedItem = item;
                                                                duct_w = chamber.WidthSize;
                                                                h_phi = chamber.HeightSize;
                                                                break;
                                                            }
                                                        }
                                                    }

                                                    ChainedItems chainedItems = null;
                                                    // Without a sized connection the alignment is not
                                                    // rotated and no ports are remapped, but the new
                                                    // sizes and the flange position below are still
                                                    // applied.
                                                    if(chainedItem != null && chainedItem.Size != null)
                                                    {
                                                        // The chosen connection is removed before the rest
                                                        // are cloned, so the clone holds every other
                                                        // connection; they are shifted and put back further
                                                        // down.
                                                        chamber.RemoveChainedItem(chainedItem.No);
                                                        chainedItems = chamber.ChainedItems.Clone();

                                                        // 角ダクト背向を求める
                                                        ContainerNode pnode = node.GetRouteNodeOfPortNoSide(chainedItem.No);
                                                        if(pnode != null)
                                                        {
                                                            // The connection point is projected onto the route
                                                            // line on its port side so the flange lines up with
                                                            // the duct axis.
                                                            Line line = pnode.Movement.GetLine();
                                                            Point p1 = line.Project(chainedItem.Point);
                                                            chainedItem.Point = p1;
                                                        }

                                                        //--Undoの滞積
                                                        container.Backup();
                                                        // After the undo backup, the node port that used
                                                        // this connection's number is renumbered to 1, the
                                                        // flange number, with the parent port used when the
                                                        // number is not a branch port.
                                                        short portNo = chainedItem.No;
                                                        int index = node.PortNo.FindBranchIndex(portNo);
                                                        if (index < 0)
                                                        {
                                                            node.PortNo.Parent = 1;
                                                        }
                                                        else
                                                        {
                                                            node.PortNo[index] = 1;
                                                        }

                                                        // For a rectangular duct the sides come from the
                                                        // connection's size values instead of half the
                                                        // chamber's height and depth.
                                                        if (chainedItem.Size.IsRectDuctCategory())
                                                        {
                                                            h_w = chainedItem.Size.Value1;
                                                            h_d = chainedItem.Size.Value2;
                                                        }

                                                        // The alignment normal and vector are turned by the
                                                        // chosen matrix, written back, read again and
                                                        // applied to the node's movement, so node and
                                                        // chamber share the new orientation.
                                                        PartsAlignmentInfo info = chamber.PartsAlignmentInfo;
                                                        info.Normal *= matrix;
                                                        info.Vector *= matrix;
                                                        chamber.PartsAlignmentInfo = info;
                                                        info = chamber.PartsAlignmentInfo;
                                                        node.Movement.Set(info);
                                                    }

                                                    // The new body is 200 wider than the duct opening,
                                                    // with the opening kept as WidthSize2: an opening of
                                                    // 500 gives WidthSize 700 and WidthSize2 500.
                                                    // Height, depth and the two duct sides take the
                                                    // values found above.
                                                    Double c1 = h_phi + 200;
                                                    chamber.SetParameter("WidthSize", c1.ToString());
                                                    Double c2 = h_phi;
                                                    chamber.SetParameter("WidthSize2", c2.ToString());
                                                    Double c3 = duct_w;
                                                    chamber.SetParameter("HeightSize", c3.ToString());
                                                    Double c4 = h_h;
                                                    chamber.SetParameter("DepthSize", c4.ToString());
                                                    Double c5 = h_w;
                                                    chamber.SetParameter("Duct_W", c5.ToString());
                                                    Double c6 = h_d;
                                                    chamber.SetParameter("Duct_H", c6.ToString());

                                                    // フランジの位置調整
                                                    ChainedItem flange = chamber.GetChainedItem(1);
                                                    if (flange != null)
                                                    {
                                                        // Flange 1 is placed half the new width back from
                                                        // the base point against the vector and raised by
                                                        // the duct half-depth along the normal; with a
                                                        // chosen connection it is then projected onto that
                                                        // connection and marked as not an end connection.
                                                        Point h = chamber.Normal * h_d;
                                                        Point w = chamber.Vector * chamber.WidthSize / 2;
                                                        Point p1 = chamber.BasePoint - w + h;
                                                        flange.Point = p1;
                                                        if (chainedItem != null)
                                                        {
                                                            Point p2 = chainedItem.Project(flange.Point);
                                                            flange.Point = p2;
                                                            flange.ConnectEnd = false;
                                                        }
                                                        chamber.UpdateChainedItem(flange);
                                                    }

                                                    // 適用前に内部に格納していた他の接続ポイントを継手リストに移動
                                                    if (chainedItems != null)
                                                    {
                                                        // The other saved connections are shifted 100 along
                                                        // the vector and re-registered before the chamber
                                                        // itself is moved 100 against the vector below.
                                                        Point p1 = chamber.Vector * 100;
                                                        chainedItems.Move(p1);
                                                        foreach (ChainedItem item in chainedItems.Values)
                                                        {
                                                            chamber.UpdateChainedItem(item);
                                                        }
                                                    }

                                                    // 化粧で位置調整
                                                    Point p = -chamber.Vector * 100;
                                                    container.MoveContainerNonRoute(chamber, p);
                                                }
                                            }
                                        }

                                        //--フランジ端部接続への変更で起点部接続のエルボが出来る可能性があるので、もう一方の端を確認する
                                        ContainerNode node2 = node.GetWedgeParentRouteNode();
                                        // Both main nodes beside the wedge's parent route node get
                                        // the SketchPartsSubSetID flag; this runs for each entity
                                        // with a node here, whichever branch above was taken.
                                        if (node2 != null)
                                        {
                                            if (node2.GetMainNodeOfParentSide() != null)
                                            {
                                                node2.GetMainNodeOfParentSide().FlagOr = ContainerNode.WorkFlag.SketchPartsSubSetID;
                                            }
                                            if (node2.GetMainNodeOfBranchSide() != null)
                                            {
                                                node2.GetMainNodeOfBranchSide().FlagOr = ContainerNode.WorkFlag.SketchPartsSubSetID;
                                            }
                                        }
                                    }
                                }
                            }

                            // The edits above are work settings on nodes; ReplaceContainer
                            // rebuilds the container's entities from them with the SketchMembers
                            // flag.
                            container.ReplaceContainer(containers[id], ContainerNode.WorkFlag.SketchMembers);

                            // Ｌ－９０ × 400 の場合は垂直で差し込むに戻す
                            Application.Settings.SetValue("StaticSettings.ElectricType_L-90.Vertical", v_str);
                        }
                    }
                    else
                    {
                        // コンテナが見つからない場合は、チャンバーの化粧パーツのみ変更する
                        foreach (DbEntity entity in containers[id].Values)
                        {
                            // When the ID does not resolve to a container, only Chamber entities
                            // in the group change, by swapping in the parts folder for the current
                            // label; other entities are untouched.
                            if (entity is Chamber chamber)
                            {
                                PartsID partsID = GetPartsID(chamber, strType);

                                // チャンバーにボックス化粧パーツを適用
                                ChamberToBox(chamber, partsID);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 要素から必要なパラメータを取得して、コマンドに必要な調査を行い処理をする
        /// </summary>
        private static Boolean CheckEntity(String strType, DbEntity entity)
        {
            // Decides whether one entity can be changed by the given menu key; the parameter
            // carries the key, not a label. A single line is first replaced by the duct element
            // found on it. Nearly every case needs the entity in a container node and compares its
            // type name, and sometimes the node shape or the joint's cut checks; anything
            // unmatched returns false.
            FacilityEntity fent = entity as FacilityEntity;

            // 直径指定の単線要素を複線要素として取り扱う
            FacilityEntity fent2 = CheckEntitySingleLineToDouble(entity);
            if(fent2 != null)
            {
                fent = fent2;
            }

            // These cut checks are filled only for DuctJoint entities; for anything else they stay
            // false, so conditions that need them reject non-joint entities.
            Boolean isTCut = false;
            Boolean isElbowCut = false;
            Boolean isBumpCut = false;
            Boolean isBumpHopperCut = false;
            Boolean isRectCardboardScurve = false;

            DuctJoint joint = fent as DuctJoint;
            if (joint != null)
            {
                isTCut = joint.IsDuctJointChangeToT90Type();
                isElbowCut = joint.IsDuctJointChangeToL90Type();
                isBumpCut = joint.IsDuctJointChangeToBumpType(0);
                isBumpHopperCut = joint.IsDuctJointChangeToBumpType(1);
                isRectCardboardScurve = joint.IsDuctJointChangeToCardboardRectSCurve();
            }

            // Rules below apply only to facility entities; a null after both casts goes straight
            // to the final false.
            if (fent != null)
            {
                // 継手以外にも、継手のルートノードに属している要素も変更対象に加える
                Container container = null;
                // The node and its container come back together; if either is missing the check
                // falls to the rules at the end, which accept only ToChamber on a duct box and
                // ToBox on a chamber.
                ContainerNode node = fent.GetContainerNode(ref container);

                if (node != null && container != null)
                {
                    // S-curve keys accept S-curve joints, and ScurveToHopper also accepts
                    // cardboard rectangular S-curves.
                    if (strType == "ScurveToHopper" || strType == "ScurveToElbow" || strType == "ScurveToScurve2")
                    {
                        if (fent.EntityTypeName == "Facility.DuctJoint.S-Curve")
                        {
                            return true;
                        }

                        // 板紙角Ｓ管からホッパーへの変更も対象
                        if (strType == "ScurveToHopper")
                        {
                            if (fent.EntityTypeName == "Facility.DuctJoint.CardboardRectS-Curve")
                            {
                                return true;
                            }
                        }
                    }
                    else if (strType == "HopperToScurve" || strType == "HopperToScurve2")
                    {
                        if (fent.EntityTypeName == "Facility.DuctJoint.Hopper")
                        {
                            return true;
                        }

                        // 角ホッパーからの縮小の場合は、Ｓ管に変更する
                        if (strType == "HopperToScurve")
                        {
                            // A cardboard rectangular hopper can become an S-curve only when the
                            // joint reports the cardboard S-curve check.
                            if (fent.EntityTypeName == "Facility.DuctJoint.CardboardRectHopper")
                            {
                                return isRectCardboardScurve;
                            }
                        }
                    }
                    else if (strType == "Scurve2ToScurve" || strType == "Scurve2ToHopper" || strType == "Scurve2ToElbow")
                    {
                        if (fent.EntityTypeName == "Facility.DuctJoint.S-Curve2")
                        {
                            return true;
                        }
                    }
                    else if (strType == "ElbowToSilentElbow")
                    {
                        // 消音エルボでないエルボ
                        if (fent.EntityTypeName == "Facility.DuctJoint.Elbow" && isElbowCut)
                        {
                            return true;
                        }
                        else if (fent.EntityTypeName == "Facility.Joint.SpiralDuctJoint" && node.ShapeType.StartsWith("L-90")) 
                        {
                            return true;
                        }
                    }
                    else if (strType == "SilentElbowToElbow")
                    {
                        // Any silent elbow in a container can be changed back; whether it becomes
                        // a spiral joint or a plain elbow was settled in OnInitialize.
                        if (fent.EntityTypeName == "Facility.SilentElbow.SilentElbow")
                        {
                            return true;
                        }
                    }
                    else if (strType == "BumpHopperToBranch" || strType == "BumpHopperToBranch2" || strType == "BumpHopperToBranch3")
                    {
                        if (fent.EntityTypeName == "Facility.DuctJoint.BumpHopper")
                        {
                            // BumpHopperToBranch2 also needs a "B-90" node shape; the other two
                            // bump-hopper-to-branch keys accept any bump hopper.
                            if (strType == "BumpHopperToBranch2")
                            {
                                if (!node.ShapeType.StartsWith("B-90"))
                                {
                                    return false;
                                }
                            }
                            return true;
                        }
                    }
                    else if (strType == "BumpHopperToBump")
                    {
                        if (fent.EntityTypeName == "Facility.DuctJoint.BumpHopper")
                        {
                            // A bump hopper becomes a plain bump only when its node shape starts
                            // with "B-90" and the bump cut check passes.
                            if (node.ShapeType.StartsWith("B-90") && isBumpCut)
                            {
                                return true;
                            }
                        }
                    }
                    else if (strType == "BumpToBranch" || strType == "BumpToBumpHopper" || strType == "BumpToBranch2" || strType == "BumpToBranch3")
                    {
                        // For duct-to-branch keys the duct is not itself a joint, so the check
                        // looks at the main node on the parent side, then on the first branch
                        // side, and needs a wedge with ID 0.
                        if (fent.EntityTypeName == "Facility.Duct.Duct" ||
                            fent.EntityTypeName == "Facility.Duct.RectCardboardDuct")
                        {
                            // 角ダクトが対象の場合は、ワーク結合
                            // 形状は背向を両方とも調べる必要がある
                            if (node.Parent != null)
                            {
                                ContainerNode node2 = node.Parent.GetMainNode();
                                if (node2.IsWedgeNode() && node2.ID == 0)
                                {
                                    // A cardboard rectangular duct qualifies only for BumpToBranch
                                    // with a "B-90" wedge; every other key rejects it. A metal
                                    // duct qualifies for all four keys, except that BumpToBranch2
                                    // also needs the "B-90" shape.
                                    if (fent.EntityTypeName == "Facility.Duct.RectCardboardDuct")
                                    {
                                        if (strType == "BumpToBranch")
                                        {
                                            if (node2.ShapeType.StartsWith("B-90"))
                                            {
                                                return true;
                                            }
                                        }
                                        return false;
                                    }
                                    else
                                    {
                                        if (strType == "BumpToBranch2")
                                        {
                                            if (!node2.ShapeType.StartsWith("B-90"))
                                            {
                                                return false;
                                            }
                                        }
                                    }
                                    return true;
                                }
                            }

                            if (node.get_Branch(0) != null)
                            {
                                ContainerNode node2 = node.get_Branch(0).GetMainNode();
                                if (node2.IsWedgeNode() && node2.ID == 0)
                                {
                                    if (fent.EntityTypeName == "Facility.Duct.RectCardboardDuct")
                                    {
                                        if (strType == "BumpToBranch")
                                        {
                                            if (node2.ShapeType.StartsWith("B-90"))
                                            {
                                                return true;
                                            }
                                        }
                                        return false;
                                    }
                                    else
                                    {
                                        if (strType == "BumpToBranch2")
                                        {
                                            if (!node2.ShapeType.StartsWith("B-90"))
                                            {
                                                return false;
                                            }
                                        }
                                    }
                                    return true;
                                }
                            }
                        }
                    }
                    else if (strType == "BranchToBumpHopper" || strType == "BranchToBump" || strType == "BranchToSeparater" || strType == "BranchToBranch2" || strType == "BranchToBranch3" ||
                        strType == "BranchToSeparater3")
                    {
                        // Branch sources share one pattern: the Branch2 and Separater3 targets
                        // need the T cut check, the bump target needs both T and bump cuts, and
                        // the bump-hopper target needs the bump-hopper cut; other targets pass. A
                        // cardboard rectangular branch passes for every Branch key without these
                        // checks.
                        if (fent.EntityTypeName == "Facility.DuctJoint.Branch")
                        {
                            if (strType == "BranchToBranch2" && !isTCut)
                            {
                                return false;
                            }
                            if (strType == "BranchToSeparater3" && !isTCut)
                            {
                                return false;
                            }
                            if (strType == "BranchToBump")
                            {
                                if (!isTCut || !isBumpCut)
                                {
                                    return false;
                                }
                            }
                            if (strType == "BranchToBumpHopper" && !isBumpHopperCut)
                            {
                                return false;
                            }
                            return true;
                        }
                        else if (fent.EntityTypeName == "Facility.DuctJoint.CardboardRectBranch")
                        {
                            return true;
                        }
                    }
                    else if (strType == "Branch2ToBumpHopper" || strType == "Branch2ToBump" || strType == "Branch2ToSeparater" || strType == "Branch2ToBranch" ||
                        strType == "Branch2ToBranch3" || strType == "Branch2ToSeparater3")
                    {
                        // Branch2 sources have no T check for their T-shape targets; only the bump
                        // and bump-hopper targets carry cut conditions.
                        if (fent.EntityTypeName == "Facility.DuctJoint.Branch2")
                        {
                            if (strType == "Branch2ToBump")
                            {
                                if (!isTCut || !isBumpCut)
                                {
                                    return false;
                                }
                            }
                            if (strType == "Branch2ToBumpHopper" && !isBumpHopperCut)
                            {
                                return false;
                            }
                            return true;
                        }
                    }
                    else if (strType == "Branch3ToBumpHopper" || strType == "Branch3ToBump" || strType == "Branch3ToSeparater" || strType == "Branch3ToBranch" ||
                        strType == "Branch3ToBranch2" || strType == "Branch3ToSeparater3")
                    {
                        if (fent.EntityTypeName == "Facility.DuctJoint.Branch3")
                        {
                            if (strType == "Branch3ToBranch2" && !isTCut)
                            {
                                return false;
                            }
                            if (strType == "Branch3ToSeparater3" && !isTCut)
                            {
                                return false;
                            }
                            if (strType == "Branch3ToBump")
                            {
                                if (!isTCut || !isBumpCut)
                                {
                                    return false;
                                }
                            }
                            if (strType == "Branch3ToBumpHopper" && !isBumpHopperCut)
                            {
                                return false;
                            }
                            return true;
                        }
                    }
                    else if (strType == "SeparaterToBumpHopper" || strType == "SeparaterToBump" || strType == "SeparaterToBranch" || strType == "SeparaterToBranch2" || strType == "SeparaterToBranch3" ||
                        strType == "SeparaterToSeparater3")
                    {
                        // Separater follows the same pattern as Branch; further down, Separater3
                        // has no T check for its Separater target.
                        if (fent.EntityTypeName == "Facility.DuctJoint.Separater")
                        {
                            if (strType == "SeparaterToBranch2" && !isTCut)
                            {
                                return false;
                            }
                            if (strType == "SeparaterToSeparater3" && !isTCut)
                            {
                                return false;
                            }
                            if (strType == "SeparaterToBump")
                            {
                                if (!isTCut || !isBumpCut)
                                {
                                    return false;
                                }
                            }
                            if (strType == "SeparaterToBumpHopper" && !isBumpHopperCut)
                            {
                                return false;
                            }
                            return true;
                        }
                    }
                    else if (strType == "Separater3ToBumpHopper" || strType == "Separater3ToBump" || strType == "Separater3ToBranch" || strType == "Separater3ToBranch2" || strType == "Separater3ToBranch3" ||
                        strType == "Separater3ToSeparater")
                    {
                        if (fent.EntityTypeName == "Facility.DuctJoint.Separater3")
                        {
                            if (strType == "Separater3ToBranch2" && !isTCut)
                            {
                                return false;
                            }
                            if (strType == "Separater3ToBump")
                            {
                                if (!isTCut || !isBumpCut)
                                {
                                    return false;
                                }
                            }
                            if (strType == "Separater3ToBumpHopper" && !isBumpHopperCut)
                            {
                                return false;
                            }
                            return true;
                        }
                    }
                    else if (strType == "SplitterToBumpHopper" || strType == "SplitterToBump")
                    {
                        // A splitter becomes a bump only with an X-shaped node and the bump cut,
                        // and a bump hopper only with the bump-hopper cut; any other splitter
                        // returns false here.
                        if (fent.EntityTypeName == "Facility.DuctJoint.Splitter")
                        {
                            if (strType == "SplitterToBump")
                            {
                                // X字の状態から継手中央の向きが判定できれば
                                if (node.ShapeType.StartsWith("X") && isBumpCut)
                                {
                                    return true;
                                }
                            }
                            if (strType == "SplitterToBumpHopper" && isBumpHopperCut)
                                return true;

                            return false;
                        }
                    }
                    else if (strType == "CubeCylinderBumpHopperToCollar")
                    {
                        // T collar and cube-cylinder bump hopper swaps both need a node shape
                        // starting with "B-90".
                        if (fent.EntityTypeName == "Facility.DuctJoint.CubeCylinderBumpHopper")
                        {
                            if (node.ShapeType.StartsWith("B-90"))
                            {
                                return true;
                            }
                        }
                    }
                    else if (strType == "CollarToCubeCylinderBumpHopper")
                    {
                        if (fent.EntityTypeName == "Facility.Joint.SpiralDuctJoint")
                        {
                            if (node.ShapeType.StartsWith("B-90"))
                            {
                                return true;
                            }
                        }
                    }
                    else if (strType == "ToChamber")
                    {
                        // ToChamber accepts duct boxes and connecting ducts. ToConnectingDuct and
                        // ToBox accept the other two chamber kinds directly, and otherwise any
                        // entity for which GetTargetDoubleDuct finds at least one candidate duct.
                        if (fent.IsDuctBox() || fent.IsConnectingDuct())
                        {
                            return true;
                        }
                    }
                    else if (strType == "ToConnectingDuct")
                    {
                        if (fent.IsChamber() || fent.IsDuctBox())
                        {
                            return true;
                        }
                        return GetTargetDoubleDuct(fent).Count > 0;
                    }
                    else if (strType == "ToBox")
                    {
                        if (fent.IsChamber() || fent.IsConnectingDuct())
                        {
                            return true;
                        }
                        return GetTargetDoubleDuct(fent).Count > 0;
                    }
                    else if (strType == "ToEdgeRectDuct")
                    {
                        // ボックス、状、羽子板のいずれか
                        if (fent.IsDuctBox() || fent.IsConnectingDuct())
                        {
                            // ToEdgeRectDuct needs a box or connecting duct that is a Chamber and
                            // has at least one duct among its connected route entities.
                            Chamber chamber = fent as Chamber;
                            if (chamber == null)
                                return false;

                            foreach (DbEntity entity2 in chamber.GetConnectedRouteEntities())
                            {
                                if (entity2 is FacilityEntity box && box.IsDuct())
                                {
                                    // ダクトがつながっている場合は対象
                                    return true;
                                }
                            }
                            return false;
                        }
                    }
                    else if (strType == "ElElbowToClamp")
                    {
                        // Rack and raceway swaps need only the exact source type name, except the
                        // special connection fitting and special branch rack cases below.
                        if (fent.EntityTypeName == "Facility.ElRackBend.RackElbow")
                        {
                            return true;
                        }
                    }
                    else if (strType == "ClampToElElbow")
                    {
                        if (fent.EntityTypeName == "Facility.ElRackBend.RackFittingElbow")
                        {
                            return true;
                        }
                    }
                    else if (strType == "ElBranchToSpClamp" || strType == "ElBranchToSpBranch" || strType == "ElBranchToGirderHeightUpSpBranch")
                    {
                        if (fent.EntityTypeName == "Facility.ElRackBranch.RackBranch")
                        {
                            return true;
                        }
                    }
                    else if (strType == "SpBranchToSpClamp" || strType == "SpBranchToElBranch")
                    {
                        if (fent.EntityTypeName == "Facility.ElRackSpBranch.RackSpBranch")
                        {
                            return true;
                        }
                    }
                    else if (strType == "SpClampToSpBranch" || strType == "SpClampToGirderHeightUpSpBranch" || strType == "SpClampToElBranch")
                    {
                        // A special connection fitting qualifies only without a vertical
                        // connection and with connections 1 and 2 parallel.
                        if (fent.EntityTypeName == "Facility.ElRackSpBranch.RackFittingSpBranch" && fent.ChainedItems.GetVerticalElChainedItem() == null)
                        {
                            Point v2 = fent.get_ChainedItem(2).Vector;
                            if (fent.get_ChainedItem(1).Vector.IsParallel(v2))
                            {
                                return true;
                            }
                        }
                    }
                    else if (strType == "ElSplitterToSpClamp" || strType == "ElSplitterToSpBranch" || strType == "ElSplitterToGirderHeightUpSpBranch")
                    {
                        if (fent.EntityTypeName == "Facility.ElRackSplitter.RackSplitter")
                        {
                            return true;
                        }
                    }
                    else if (strType == "ElJunctionBoxToLacewaySplitter")
                    {
                        if (fent.EntityTypeName == "Facility.ElRackSplitter.JunctionBox")
                        {
                            return true;
                        }
                    }
                    else if (strType == "ElLacewaySplitterToJunctionBox")
                    {
                        if (fent.EntityTypeName == "Facility.ElRackSplitter.LacewaySplitter")
                        {
                            return true;
                        }
                    }
                    else if (strType == "SeparatorToSeparator")
                    {
                        // SeparatorToSeparator accepts entities with the Separator2 type name.
                        if (fent.EntityTypeName == "Facility.Separator.Separator2")
                        {
                            return true;
                        }
                    }
                    else if (strType == "SpBranchToGirderHeightUpSpBranch")
                    {
                        if (fent.EntityTypeName == "Facility.ElRackSpBranch.RackSpBranch")
                        {
                            Double height = 0;
                            // The two girder-height keys mirror each other: a special branch rack
                            // already at girder-height-up is rejected for
                            // SpBranchToGirderHeightUpSpBranch and required for
                            // GirderHeightUpSpBranchToSpBranch. The height output is not used.
                            if (container.IsGirderHeightUpElRackSpBranchNode(node, ref height))
                            {
                                return false;
                            }

                            return true;
                        }
                    }
                    else if (strType == "GirderHeightUpSpBranchToSpBranch")
                    {
                        if (fent.EntityTypeName == "Facility.ElRackSpBranch.RackSpBranch")
                        {
                            Double height = 0;
                            if (!container.IsGirderHeightUpElRackSpBranchNode(node, ref height))
                            {
                                return false;
                            }

                            return true;
                        }
                    }
                }
                else if (strType == "ToChamber")
                {
                    // コンテナに属していない要素
                    return fent.IsDuctBox();
                }
                else if (strType == "ToBox")
                {
                    return fent.IsChamber();
                }
            }
            // A null entity, a non-facility entity, an entity failing its rule or an unmatched key
            // all end here.
            return false;
        }

        /// <summary>
        /// 単線上の要素から、対象とする複線要素を取得する
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private static FacilityEntity CheckEntitySingleLineToDouble(DbEntity entity)
        {
            // Maps a single line to the double-line element it stands for; other entities, a null
            // array or an empty one give null. The first bump hopper, cube-cylinder bump hopper or
            // T collar found on the line wins at once; otherwise the first and last plain ducts
            // are tracked.
            FacilityEntity result = null;

            if (entity is SingleLine box)
            {
                DbEntity[] entities = box.GetOnLineEntities();

                if (entities != null)
                {
                    Int32 count = entities.Length;

                    if (count > 0)
                    {
                        FacilityEntity fe0 = null;
                        FacilityEntity fe1 = null;

                        for (Int32 i = 0; i < count; i++)
                        {
                            FacilityEntity fent = entities[i] as FacilityEntity;
                            if (fent != null)
                            {
                                if (fent.IsBumpHopper() || fent.IsCubeCylinderBumpHopper() || fent.PartsID.IsDuctTCollarFolder())
                                {
                                    // ドン付け、角丸ホッパー、Tカラーがある場合は、その要素を対象とする
                                    return fent;
                                }
                                else if (fent.EntityTypeName == "Facility.Duct.Duct")
                                {
                                    // 最初の継手を取得しておく
                                    if (fe0 == null)
                                    {
                                        fe0 = fent;
                                    }
                                    fe1 = fent;
                                }
                            }
                        }

                        // With ducts found the first one is returned, unless the last is a
                        // different duct whose node has a wedge main node on its parent or branch
                        // side, in which case the last is returned. With one duct fe0 and fe1 are
                        // the same and no node check is made.
                        if (fe0 != null)
                        {
                            // 何れかがワーク領域側に接続しているか？
                            result = fe0;
                            if (fe0.ID != fe1.ID)
                            {
                                ContainerNode node = fe1.GetContainerNode();
                                if (node != null)
                                {
                                    if (node.GetMainNodeOfParentSide().IsWedgeNode() || node.GetMainNodeOfBranchSide().IsWedgeNode())
                                    {
                                        result = fe1;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// ターゲットの羽子板、箱を取り出す
        /// </summary>
        /// <returns></returns>
        private static DbEntities GetTargetDoubleDuct(FacilityEntity fent)
        {
            // エントリポイント周辺にある羽子板を選択する。
            DbEntities result = new DbEntities();

            // Returns the rect metal ducts near an entity that can be converted; a null entity
            // yields an empty set. A single line contributes its route entities, any other entity
            // only itself.
            if (fent == null)
                return result;

            // 単線で選択された場合は、単線の配下で精査する
            DbEntities entities = new DbEntities();
            if (fent is SingleLine)
            {
                entities = (fent as SingleLine).GetOnLineRouteEntities();
            }
            else
            {
                entities.Add(fent);
            }

            foreach (DbEntity entity in entities)
            {
                FacilityEntity ent = entity as FacilityEntity;
                if (ent == null)
                    continue;

                // ネック関連は対象外
                if (ent.IsNeck())
                    continue;

                // Only rect metal ducts in a database with a container node are checked; necks are
                // skipped above.
                if (ent.IsDuct() && ent.IsRectMetalDuct() && ent.Database != null)
                {
                    // 接続先が、フランジの角ダクト、フランジの羽子板の場合は対象に出来るものとする。
                    ContainerNode node = ent.GetContainerNode();
                    if (node == null)
                        continue;

                    ContainerNode node2 = node.GetMainNodeOfParentSide();

                    // Two passes: first the main node on the parent side, then the one on the
                    // branch side. The duct is added when that node is an edge node whose entity
                    // is missing or is an edge flange or edge woven wire.
                    for (Int32 i = 0; i < 2; i++)
                    {
                        if (node2 != null && node2.IsEdgeNode())
                        {
                            FacilityEntity fnt = ent.Database.FindEntity(node2.ID) as FacilityEntity;

                            if (fnt == null || fnt.IsEdgeFlange() || fnt.IsEdgeWovenWire())
                            {
                                result.Add(ent);
                            }
                        }

                        node2 = node.GetMainNodeOfBranchSide();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 選択要素から、変更対象の要素リストを取得する
        /// </summary>
        private DbEntities GetEntities()
        {
            // 単線及びボックスから要素は複線に置き換える
            DbEntities selected = selectEntity.GetEntities();
            // Single lines are swapped for their double-line element and everything else is kept
            // as picked, so later code sees joints and ducts rather than lines.
            DbEntities entities = new DbEntities();
            foreach (DbEntity entity in selected.Values)
            {
                FacilityEntity fent = CheckEntitySingleLineToDouble(entity);
                if (fent != null)
                {
                    entities.Add(fent);
                }
                else
                {
                    entities.Add(entity);
                }
            }

            DbEntities result = entities;

            //--Ｔ形変更、割込み変更またはＴ形分岐ラック変更の場合、単線、ボックス(継手付)から変更出来るようにする
            if (strType == "割込み" || strType == "T形分岐ラック")
            {
                // For 割込み and T形分岐ラック the splitter route entities each container reports for its
                // group are added to result, which is the same set as entities, so single lines
                // and boxes with joints can start these changes.
                Dictionary<UInt32, DbEntities> containers = Container.GetContainerEntities(entities);

                foreach (UInt32 id in containers.Keys)
                {
                    Container container = FindEntity(id) as Container;
                    if (container != null)
                    {
                        DbEntities updFigures = container.GetWedgeSplitterRouteEntity(containers[id]);
                        if (updFigures != null && updFigures.Count > 0)
                        {
                            result.Add(updFigures);
                        }
                    }
                }
            }

            // GCの回収を抑止
            GC.KeepAlive(this);

            return result;
        }

        // 三方分岐を作った時、接続ポイント調整するのにあまりの形状を削除する
        private void ReviceSplitter(ContainerNode node)
        {
            // Walks from the new X node along the branch side, collecting entities, to decide
            // whether the leftover branch piece should be deleted. A null node or one without a
            // first branch or parent is left alone.
            Boolean ret = false;

            if (node == null || node.get_Branch(0) == null || node.Parent == null)
            {
                return;
            }

            DbEntities entities = new DbEntities();

            Int32 count = 0;
            ContainerNode chkNode = node;
            ContainerNode node2 = node.Parent;
            // The loop stops when the walk runs off the end or ret turns true. ret turns true at a
            // non-route node after at least one route node, at a route node with more than one
            // branch, or once two route nodes have been counted. Nodes with ID 0 are passed over
            // without counting or collecting.
            while(!ret)
            {
                if (node == null)
                {
                    // ルートの末端に到達した
                    break;
                }

                // 枝側にたどる
                ContainerNode next = node.GetStraightNodeWithBranchingNodeOfOtherNodeSide(node2);
                node2 = node;
                node = next;

                if (node != null && node.ID > 0 )
                {
                    if (!node.Movement.IsRoute())
                    {
                        // ルート配置で無い場合は削除ルート到達とする
                        ret = (count > 0 ? true : ret);
                    }
                    else if (node.Movement.IsRoute())
                    {
                        // ルート配置なら、技中ならＯＫ、分岐していて先端でないならＮＧ
                        ret = (node.BranchNodeCount > 1 ? true : ret);

                        count++;
                    }

                    ret = (count > 1 ? true : ret);

                    entities.Add(FindEntity(node.ID));
                }
            }

            // Reaching the end without a stop deletes the collected entities and flags the start
            // node with SketchFormat. For example a single route node followed by nothing is
            // deleted, while a route node followed by a non-route node keeps everything.
            if (!ret)
            {
                chkNode.FlagOr = ContainerNode.WorkFlag.SketchFormat;

                DeleteEntities(entities);
            }

            // GCの回収を抑止
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンテナ、チャンバーから取得したパーツＩＤのチェック、ボックス修正
        /// </summary>
        private Boolean ChamberToBox(Chamber chamber, PartsID partsID)
        {
            //--化粧を元に戻すのも許容
            if (chamber != null && partsID != null)
            {
                // The part ID is turned into the chamber's language before its folder is looked
                // up; with no folder the chamber is left untouched and false is returned. A null
                // chamber or ID also returns false.
                partsID = PartsIDToLanguage(partsID, chamber.GetPartsIDLanguage());

                PartsFolder folder = chamber.GetPartsFolder(partsID);
                if (folder == null)
                {
                    // 存在しない
                    GC.KeepAlive(this);
                    return false;
                }

                // マテリアル参照用に、作業パラメーターを保持しておく(ＤＤが変更される可能性がある為 : ２０１４　関西版の仕様)
                List<Object> list = chamber.Data;
                // Data is read before and restored after the part and type change, so setting
                // PartsID does not lose the work parameters it holds.
                chamber.PartsID = partsID;

                // The type name is built as DllName.ClassName.EntityName from the folder, the same
                // dotted form CheckEntity compares against.
                chamber.EntityTypeName = folder.DllName + "." + folder.ClassName + "." + folder.EntityName;
                chamber.Data = list;

                // GCの回収を抑止
                GC.KeepAlive(this);

                return true;
            }

            // GCの回収を抑止
            GC.KeepAlive(this);

            return false;
        }

        /// <summary>
        /// チャンバーのパーツＩＤの作成
        /// </summary>
        private PartsID GetPartsID(Chamber chamber, String strType)
        {
            // Builds the folder ID for a chamber target. Cardboard boxes and chambers get fixed
            // part IDs; metal ones and connecting ducts get the folder ID with the chamber's
            // current ItemID. Other labels or a null chamber give null.
            PartsID partsID = null;

            if (chamber != null)
            {
                if (strType == "ボックス")
                {
                    if (chamber.IsCardboardDuct())
                    {
                        // 板紙ダクトの箱は、立方体固定
                        partsID = PartsID.GetDuctCardboardBoxPartsID();
                    }
                    else
                    {
                        partsID = PartsID.GetDuctBoxFolderPartsID();
                        partsID.ItemID = chamber.PartsID.ItemID;
                    }
                }
                else if (strType == "チャンバー")
                {
                    // 板紙ダクトのチャンバーは、長方形固定
                    if (chamber.IsCardboardDuct())
                    {
                        partsID = PartsID.GetDuctCardboardChamberPartsID();
                    }
                    else
                    {
                        partsID = PartsID.GetDuctChamberFolderPartsID();

                        partsID.ItemID = chamber.PartsID.ItemID;
                    }
                }
                else if (strType == "羽子板")
                {
                    // 特にフォルダの制限無し
                    partsID = PartsID.GetDuctConnectingDuctFolderPartsID();

                    partsID.ItemID = chamber.PartsID.ItemID;
                }
            }

            // GCの回収を抑止
            GC.KeepAlive(this);

            return partsID;
        }

        /// <summary>
        /// ShapeTypeとサイズから、フォルダを取得する
        /// </summary>
        private PartsID GetPartsID(UInt32 partsSubSetID, String strType, Double maxSize)
        {
            // Looks up the folder for a label in the part subset of the given ID, using the subset
            // joint for maxSize; callers pass 0 or the entity's largest size. A missing subset,
            // joint or unknown label gives null, and 割込み is never offered for rectangular
            // cardboard subsets.
            PartsID partsID = null;

            // エルボをＳＫ内から探す
            PartsSubSet subSet = FindEntity(partsSubSetID) as PartsSubSet;
            if (subSet != null)
            {
                // サイズに対応する継手が存在するか確認
                PartsSubSetJoint joint = subSet.GetSubSetJoint(maxSize);
                if (joint != null)
                {
                    if (strType == "エルボ")
                    {
                        partsID = joint.GetDuctElbowFolderPartsID();
                    }
                    else if (strType == "ドン付け(角丸ホッパー)")
                    {
                        partsID = joint.GetDuctCubeCylinderBumpHopperFolderPartsID();
                    }
                    else if (strType == "ドン付け(ホッパー)")
                    {
                        partsID = joint.GetDuctBumpHopperFolderPartsID();
                    }
                    else if (strType == "割込み")
                    {
                        // 板紙ダクトに割込みは作らない
                        if (!subSet.IsRectCardboardDuct())
                        {
                            partsID = joint.GetDuctBranchFolderPartsID();
                        }
                    }
                    else if (strType == "二方分岐")
                    {
                        partsID = joint.GetDuctSeparaterFolderPartsID();
                    }
                    else if (strType == "Ｔ字分岐")
                    {
                        partsID = joint.GetDuctBranch2FolderPartsID();
                    }
                    else if (strType == "二方分岐(直立て)")
                    {
                        partsID = joint.GetDuctBranch3FolderPartsID();
                    }
                    else if (strType == "二方分岐(Ｔ字)")
                    {
                        partsID = joint.GetDuctSeparater3FolderPartsID();
                    }
                }
            }

            // GCの回収を抑止
            GC.KeepAlive(this);

            return partsID;
        }

        /// <summary>
        /// 消音エルボからエルボへの変換の場合は、円形ダクトの径(Duct_Phi)とＲからＹを求める
        /// </summary>
        private PartsID GetPartsIDForSilentElbowToElbow(UInt32 partsSubSetID, Double ductSize, Double curvature)
        {
            // エルボをＳＫ内から探す
            PartsSubSet subSet = FindEntity(partsSubSetID) as PartsSubSet;
            // Spiral elbow folders are found from the subset joint for size 0 using the duct
            // diameter and curvature; a missing subset or joint gives null.
            if (subSet != null)
            {
                // サイズに対応する継手が存在するか確認
                PartsSubSetJoint joint = subSet.GetSubSetJoint(0);
                if (joint != null)
                {
                    PartsID partsID = joint.GetSpiralDuctElbowFolderPartsID(ductSize, curvature);

                    // GCの回収を抑止
                    GC.KeepAlive(this);

                    return partsID;
                }
            }

            // GCの回収を抑止
            GC.KeepAlive(this);

            return null;
        }
        #endregion
    }
}
