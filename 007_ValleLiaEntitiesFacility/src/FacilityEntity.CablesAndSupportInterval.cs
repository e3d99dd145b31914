/*
 * Extends facility entities with four groups of work: clearing route center lines from viewport
 * hidden-line sets, converting rectangular duct sizes, a debug consistency check of container
 * nodes and ports, and cable material and weight queries built on the electric-wire management
 * info and ArticleMarkSetting. Support-interval queries share one pattern: a material name taken
 * from the parts tree, then size parameters from the virtual GetParameterForSupportInterval, then
 * Application.SupportIntervalSettings; a missing link yields 0 or null. Per-item
 * fabrication-method overrides live in overWriteMethodDic under keys built the same way by the
 * Try, Set and Remove methods. The selection of a fabrication-method item takes the first
 * configured item whose conditions all match. Mutating methods call Backup before they change
 * state, and most exits call GC.KeepAlive(this) so the object stays reachable until that point.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Databases;
using static ValleLia.Application;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    /// <summary>施設物のクラス</summary>
    public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
    {
        /// <summary>ルートの離隔表示を削除する。</summary>
        public void RemoveHiddenLineOfRouteCenterLine()
        {
            // The flag makes Backup(true) run at most once per call, and only when some viewport
            // actually holds a route center line; if none does, no backup is taken.
            bool backedUp = false;
            foreach (var viewport in Database.Viewports.Values)
            {
                // Viewports that are viewport bars or have AutoHiddenLine set are skipped, and
                // their hidden lines are left untouched.
                if (!(viewport.IsViewportBar || viewport.AutoHiddenLine))
                {
                    var hiddenLines = FindHiddenLines(viewport);
                    if (hiddenLines != null && hiddenLines.ContainsRouteCenterLine())
                    {
                        if (!backedUp)
                        {
                            // The backup is taken before the first RemoveRouteCenterLine, so it
                            // captures the state before any viewport was changed.
                            Backup(true);
                            backedUp = true;
                        }

                        hiddenLines.RemoveRouteCenterLine();
                    }
                }
            }

            // KeepAlive keeps this instance from becoming eligible for collection before the loop
            // over its database has finished.
            GC.KeepAlive(this);
        }

        /// <summary>矩形ダクトのサイズ変換</summary>
        public void ConvertRectDuctTypeSize()
        {
            // With no ChainedItems nothing happens, including no backup.
            if (ChainedItems != null)
            {
                // Only the chained items reported as needing conversion are touched. A null or
                // empty result means no backup and no change.
                var convertChainedItems = ChainedItems.GetRectDuctTypeSizeConvert();
                if (convertChainedItems != null && convertChainedItems.Count > 0)
                {
                    // One backup covers both the chained-item updates and the later Set of the
                    // entity's own size.
                    Backup(true);
                    foreach (var item in convertChainedItems.Values)
                    {
                        UpdateChainedItem(item);
                    }

                    // The size is converted on a copy and then applied through Set, so the current
                    // Size object is not modified in place. A duct converts only when its size
                    // reports IsRectDuctTypeSizeConvert. An ElRack always converts. Any other type
                    // gets its chained items updated but keeps its own size.
                    Size convertSize = null;
                    if (this is Duct duct)
                    {
                        if (duct.Size != null && duct.Size.IsRectDuctTypeSizeConvert())
                        {
                            convertSize = new Size();
                            convertSize.Copy(duct.Size);
                            convertSize.RectDuctTypeSizeConvert();
                        }
                    }
                    else if (this is ElRack elRack)
                    {
                        convertSize = new Size();
                        convertSize.Copy(elRack.Size);
                        convertSize.RectDuctTypeSizeConvert();
                    }

                    if (convertSize != null)
                    {
                        Set(convertSize);
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>デバッグ中の検証関数デバッグ時以外には必要ない。</summary>
        /// <param name="errs">エラーメッセージリスト</param>
        public override void DebugValidate(StringCollection errs)
        {
            // Any coordinate of BasePoint that is infinite or NaN adds one entry, and the message
            // reads the same for both cases.
            if (double.IsInfinity(BasePoint.X) || double.IsNaN(BasePoint.X) ||
                double.IsInfinity(BasePoint.Y) || double.IsNaN(BasePoint.Y) ||
                double.IsInfinity(BasePoint.Z) || double.IsNaN(BasePoint.Z))
            {
                errs.Add("基準位置がNaNです。 ");
            }

            // The exact-type tests use typeof equality, so classes derived from DuctParts, Joint,
            // Valve or ElRackParts are checked here only if IsRoute is true.
            if (IsRoute() || typeof(DuctParts) == GetType() || typeof(Joint) == GetType() || typeof(Valve) == GetType() || typeof(ElRackParts) == GetType())
            {
                // Parts whose PartsID is the question-display ID skip the chained-item check.
                if (!this.PartsID.IsQuestionDispPartsID())
                {
                    if (ChainedItems == null)
                    {
                        errs.Add("ChainedItemsがNULLです");
                    }
                    else if (ChainedItems.Count == 0)
                    {
                        errs.Add("ChainedItemが0件です");
                    }
                }
            }

            // The container block runs when ContainerID is non-zero, or for any route that is not
            // a unit chart even with ContainerID 0, in which case the lookup fails and an error is
            // recorded. The size and floor checks sit inside this block, so entities outside it
            // never get them.
            Container cont = null;
            if (ContainerID != 0 || (IsRoute() && !this.IsUnitChart()))
            {
                cont = FindEntity(ContainerID) as Container;
                if (cont == null)
                {
                    errs.Add("ContainerID(" + ContainerID + ")でコンテナを取得できませんでした。");
                    GC.KeepAlive(this);
                    // The returns after a failed container or node lookup skip every later check,
                    // so one run reports at most this one structural error past that point.
                    return;
                }

                var node = GetContainerNode(ref cont);
                if (node == null)
                {
                    errs.Add("Container(" + ContainerID + ")に対応するノードがありませんでした。");
                    GC.KeepAlive(this);
                    return;
                }

                if (FindEntity(node.PartsSubSetID) == null)
                {
                    errs.Add("材料の要素がありません  :" + node.PartsSubSetID + "  ," + LayerName + " ," + ContainerID);
                }

                // Parent and branch nodes are addressed by one index running over both counts.
                // Each linked node must list this node back as its branch or parent.
                for (int branchIndex = 0; branchIndex < node.ParentNodeCount + node.BranchNodeCount; branchIndex++)
                {
                    if (node.get_Node(branchIndex).IsBranchOrParent(node) == false)
                    {
                        errs.Add("ノードが相互リンクしていません");
                    }
                }

                // A route must have a parent node, a first branch node, and chained items 1 and 2.
                if (IsRoute())
                {
                    if (node.Parent == null)
                    {
                        errs.Add("ルートのParentノードがNULLです。");
                    }

                    if (node.get_Branch(0) == null)
                    {
                        errs.Add("ルートのBranchノードがNULLです。");
                    }

                    if (get_ChainedItem(1) == null || get_ChainedItem(2) == null)
                    {
                        errs.Add("ルートのChainedItem[1][2]が存在しない");
                    }

                    // The count includes entries the caller passed in, so the single-line IDs are
                    // appended as context whenever errs is non-empty, not only when this route
                    // added errors.
                    if (errs != null && errs.Count > 0)
                    {
                        for (int singleIdIndex = 0; singleIdIndex < node.SingleIDCount; singleIdIndex++)
                        {
                            var singleLine = FindEntity(node.get_SingleID(singleIdIndex)) as SingleLine;
                            if (singleLine != null)
                            {
                                errs.Add("単線ID(" + node.get_SingleID(singleIdIndex) + ")");
                            }
                        }
                    }
                }
                else
                {
                    // For non-route entities, a null parent node must coincide with parent port
                    // number 0. For example, Parent null with PortNo.Parent 3 is an error, and so
                    // is a parent node with port 0.
                    if ((node.Parent == null) != (node.PortNo.Parent == 0))
                    {
                        errs.Add("ポート番号とノードが合致していない");
                    }

                    var pb = node.PortNo.Branches.Count;
                    // Zero branch port numbers are looked for only when the branch node count
                    // matches the number of branch ports; on a mismatch only the count error is
                    // added.
                    if (node.BranchNodeCount != pb)
                    {
                        errs.Add("ポート番号とノードが合致していない");
                    }
                    else
                    {
                        for (int i = 0; i < node.BranchNodeCount; i++)
                        {
                            if (node.PortNo.Branches[i] == 0)
                            {
                                errs.Add("ポート番号が設定されていないルートがある");
                            }
                        }
                    }

                    // Every chained item's No must appear in node.PortNo. If it does not, an item
                    // with No of 0 or more that is not an extension is accepted only while it is
                    // not ConnectEnd. A negative or extension item that is missing from PortNo is
                    // always an error.
                    if (ChainedItems != null && ChainedItems.Count > 0)
                    {
                        foreach (var chainedItem in ChainedItems.Dictionary.Values)
                        {
                            var portNum = chainedItem.No;
                            if (node.PortNo.Contains(portNum) == false)
                            {
                                if (chainedItem.No >= 0 && !chainedItem.IsExtend())
                                {
                                    if (!chainedItem.ConnectEnd)
                                    {
                                        errs.Add("ノードのPortNoに接続番号がないのに、接続済みになっている接続口がある");
                                    }
                                }
                                else
                                {
                                    errs.Add("ルートと接続した時だけ存在する接続口が、ノードのPortNoに無い状態で存在している");
                                }
                            }
                        }
                    }
                }

                // Every single line listed on the node that still exists must contain this
                // entity's ID in its OnLineIDs; IDs that no longer resolve are ignored.
                for (int singleIdIndex = 0; singleIdIndex < node.SingleIDCount; singleIdIndex++)
                {
                    var singleLine = FindEntity(node.get_SingleID(singleIdIndex)) as SingleLine;
                    if (singleLine != null &&
                        singleLine.OnLineIDs.Contains(ID) == false)
                    {
                        errs.Add("単線(" + node.get_SingleID(singleIdIndex) + ")に自分のIDが含まれていません。");
                    }
                }

                string sizeMessage = null;
                bool sizeIsError;
                // Only Pipe, Duct and ElRack sizes are validated. IsDebugValidate returns true on
                // error and fills the message through the ref argument.
                if (this is Pipe pipe)
                {
                    sizeIsError = pipe.Size.IsDebugValidate(ref sizeMessage);
                }
                else if (this is Duct duct)
                {
                    sizeIsError = duct.Size.IsDebugValidate(ref sizeMessage);
                }
                else if (this is ElRack elRack)
                {
                    sizeIsError = elRack.Size.IsDebugValidate(ref sizeMessage);
                }
                else
                {
                    sizeIsError = false;
                }

                if (sizeIsError)
                {
                    errs.Add("サイズ情報が正しくありません。 " + sizeMessage);
                }

                if (string.IsNullOrEmpty(baseFloorName))
                {
                    errs.Add("フロアが空です。 ");
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>自由電線管理から対象ケーブルのID配列を作る</summary>
        /// <returns>自由電線管理から対象ケーブルのID配列</returns>
        public List<uint> GetMyCables()
        {
            var materialIDs = new List<uint>();
            // An entry with MaterialID 0, or whose looked-up material has ID 0, is skipped. Only
            // materials of the cable kind are kept. IDs are added without a duplicate check, and
            // ArticleMarkID is not consulted here.
            var myCables = this.GetMyElectricWireManagementInfo();
            if (myCables.Count == 0)
            {
                GC.KeepAlive(this);
                return materialIDs;
            }

            for (int i = 0; i < myCables.Count; i++)
            {
                if (myCables[i].MaterialID != 0)
                {
                    var material = this.ArticleMarkSetting.GetWiringMaterialInfo(myCables[i].MaterialID);
                    if (material.ID != 0)
                    {
                        if (material.IsKindCable())
                        {
                            materialIDs.Add(material.ID);
                        }
                    }
                }
            }

            // Zero or one ID is returned as collected. Only two or more go through
            // GetSortedMaterialIDs.
            if (materialIDs.Count <= 1)
            {
                GC.KeepAlive(this);
                return materialIDs;
            }

            var result = this.ArticleMarkSetting.MaterialCandidate.GetSortedMaterialIDs(materialIDs);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>配線選択マークの需要家の種類であるケーブルの重量 (kg/m) と単線管理（電気）で選択された配線材料（出荷管理からの取得）の単位当たりの重量の合計値</summary>
        /// <returns>ケーブル重量（kg/m）</returns>
        public double GetMyCablesWeight()
        {
            double result = 0;
            var myCables = this.GetMyElectricWireManagementInfo();
            if (myCables.Count == 0)
            {
                GC.KeepAlive(this);
                return 0.0d;
            }

            for (int i = 0; i < myCables.Count; i++)
            {
                // An entry with ArticleMarkID above 0 contributes every cable material listed
                // under that mark in Infos, and its own MaterialID is ignored. Any other entry
                // contributes its MaterialID directly. For example, a mark holding cables of 0.5
                // and 0.3 plus a direct cable of 0.2 sums to 1.0 kg/m. Non-cable materials add
                // nothing.
                if (myCables[i].ArticleMarkID > 0)
                {
                    foreach (var materialID in this.ArticleMarkSetting.Infos[myCables[i].ArticleMarkID].MaterialIDs)
                    {
                        var material = this.ArticleMarkSetting.GetWiringMaterialInfo(materialID);

                        if (material.IsKindCable())
                        {
                            result = material.UnitWeight + result;
                        }
                    }
                }
                else
                {
                    var material = this.ArticleMarkSetting.GetWiringMaterialInfo(myCables[i].MaterialID);
                    if (material.IsKindCable())
                    {
                        result = material.UnitWeight + result;
                    }
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>ケーブルの配線材料のIDを返す</summary>
        /// <returns>ケーブルの配線材料のID</returns>
        public uint GetCableWiringMaterialID()
        {
            // Only entities for which IsElCablePipe is true have a cable material; all others get
            // 0.
            if (!IsElCablePipe())
            {
                return 0;
            }

            // The ID is reached through the container node, its PartsSubSetID, the PartsSubSet
            // entity and its wiring material. A null at any step gives 0.
            var node = GetContainerNode();
            if (node != null)
            {
                var partsSubSet = this.FindEntity(node.PartsSubSetID) as PartsSubSet;
                if (partsSubSet != null)
                {
                    var material = partsSubSet.GetWiringMaterial();
                    if (material != null)
                    {
                        var result = material.ID;
                        GC.KeepAlive(this);
                        return result;
                    }
                }
            }

            GC.KeepAlive(this);
            return 0u;
        }

        /// <summary>ケーブルの配線材料の名前を返す</summary>
        /// <returns>ケーブルの配線材料の名前</returns>
        public string GetCableWiringMaterialName()
        {
            // The name is looked up in MaterialCandidate by the ID from GetCableWiringMaterialID.
            // An ID of 0 or no entry gives an empty string.
            var materialid = this.GetCableWiringMaterialID();
            if (materialid != 0)
            {
                var materialData = this.ArticleMarkSetting.MaterialCandidate.FindInfo(materialid);
                if (materialData != null)
                {
                    var result = materialData.MaterialName;
                    GC.KeepAlive(this);
                    return result;
                }
            }

            GC.KeepAlive(this);
            return "";
        }

        /// <summary>ケーブルの配線材料の単位重量を返す</summary>
        /// <returns>ケーブルの配線材料の単位重量</returns>
        public double GetCableWiringMaterialUnitWeight()
        {
            // Uses the same ID and lookup as the name method, and returns 0.0 when either step
            // fails.
            var materialid = this.GetCableWiringMaterialID();
            if (materialid != 0)
            {
                var materialData = this.ArticleMarkSetting.MaterialCandidate.FindInfo(materialid);
                if (materialData != null)
                {
                    var result = materialData.UnitWeight;
                    GC.KeepAlive(this);
                    return result;
                }
            }

            GC.KeepAlive(this);
            return 0.0d;
        }

        /// <summary>支持間隔用のパラメータを取得する</summary>
        /// <returns>１つ目：幅、２つ目：高さ、３つ目：外径（配管のみ）</returns>
        protected virtual Tuple<double, double, double> GetParameterForSupportInterval()
        {
            // The base returns null, which makes GetSupportInterval and GetSupportHangerBoltSize
            // return 0.0. The items are used in order as width, height and outer diameter.
            return null;
        }

        /// <summary>支持間隔設定用の材料名を取得する</summary>
        /// <returns>支持間隔設定用の材料名</returns>
        protected string GetMaterialNameForSupportInterval()
        {
            // [B2]設備名称から材料区分をたどってくる
            const string PARTS_SUBSET_MATERIAL_VALUE_LIST_NAME = "PartsSubSetMaterialCategory";
            const string PIPE_MATERIAL_VALUE_NAME = "PipeMaterial";

            // The name comes from walking PartsID to its tree item in SpotPartsTreeSystem and then
            // to that item's parent. An empty result makes every support-interval caller return 0
            // or null.
            var partsID = PartsID.GetPartsIDByLanguage();
            if (partsID == null)
            {
                GC.KeepAlive(this);
                return "";
            }

            var taregetTreeItem = SpotPartsTreeSystem.FindTreeItemAll(partsID);
            if (taregetTreeItem == null)
            {
                GC.KeepAlive(this);
                return "";
            }

            var parentTreeItem = taregetTreeItem.Parent;
            if (parentTreeItem == null)
            {
                return "";
            }

            // If the parent's full path contains the display name of the PipeMaterial value in the
            // PartsSubSetMaterialCategory list, the name is taken from index 2 of the tree names,
            // otherwise from index 3. For example, with three tree names, index 2 returns the
            // third name, while index 3 needs four names and yields "".
            var materialIndex = parentTreeItem.FullPath.Contains(Application.ValueLists[PARTS_SUBSET_MATERIAL_VALUE_LIST_NAME].get_NameOfValue(PIPE_MATERIAL_VALUE_NAME)) ? 2 : 3;
            var treeNames = parentTreeItem.GetTreeNameArray();
            var result = "";
            // A fire-resistant two-wall pipe always gets its fixed name, whatever the tree holds.
            if (IsFireresistantTwoWallPipe())
            {
                result = "耐火二層管";
            }
            else if (treeNames.Length >= materialIndex + 1)
            {
                result = treeNames[materialIndex];
            }

            return result;
        }

        /// <summary>支持間隔を得る</summary>
        /// <param name="supportType">支持区分（天井、壁）</param>
        /// <param name="horizontalType">横走りタイプ（中間支持、埋込）</param>
        /// <param name="isSupportOnlyOne">1本の場合の支持間隔を利用するか。</param>
        /// <param name="hangerLength">吊長</param>
        /// <param name="supportWidth">支持材の幅</param>
        /// <param name="ignoreOuterDiameter">外径を無視するフラグ。TrueはIgnore</param>
        /// <returns>支持間隔 単位：mm</returns>
        public double GetSupportIntervalH(SupportIntervalItem.SupportType supportType, SupportIntervalItem.SupportHorizontalType horizontalType, bool isSupportOnlyOne, double hangerLength, double supportWidth, bool ignoreOuterDiameter)
        {
            // Fixes the direction to Horizontal and the purpose to Normal, passing the remaining
            // arguments through unchanged.
            return GetSupportInterval(
                supportType,
                SupportIntervalItem.SupportDirection.Horizontal,
                horizontalType,
                SupportIntervalItem.SupportPurposeType.Normal,
                isSupportOnlyOne,
                hangerLength,
                supportWidth,
                ignoreOuterDiameter); ;
        }

        /// <summary>支持間隔を得る</summary>
        /// <param name="supportType">支持区分（天井、壁）</param>
        /// <param name="horizontalType">横走りタイプ（中間支持、埋込）</param>
        /// <param name="ignoreOuterDiameter">外径を無視するフラグ。TrueはIgnore</param>
        /// <returns>支持間隔 単位：mm</returns>
        public double GetSupportIntervalH(SupportIntervalItem.SupportType supportType, SupportIntervalItem.SupportHorizontalType horizontalType, bool ignoreOuterDiameter)
        {
            // Uses the single-run flag false and -1 for hanger length and support width, the same
            // values GetSupportIntervalV passes.
            return GetSupportIntervalH(supportType, horizontalType, false, -1, -1, ignoreOuterDiameter);
        }

        /// <summary>支持間隔を得る</summary>
        /// <param name="supportType">支持区分（天井、壁）</param>
        /// <returns>支持間隔 単位：mm</returns>
        public double GetSupportIntervalV(SupportIntervalItem.SupportType supportType)
        {
            // 目的によるタイプ
            var purposeType = SupportIntervalItem.SupportPurposeType.Normal;

            // 大型電灯の場合はＬＳＣ
            var purpose = GetPurpose();
            // Purpose type becomes LSC only when the purpose resolves to an item with
            // IsInnerWeight set. No purpose, or no matching item, leaves Normal.
            if (purpose != null)
            {
                var purposeItem = Application.PurposeList.GetPurposeItem(purpose.Kind, purpose.PurposeType);
                if (purposeItem != null)
                {
                    // 内部荷重があるか
                    purposeType = purposeItem.IsInnerWeight == false ? purposeType : SupportIntervalItem.SupportPurposeType.LSC;
                }
            }

            GC.KeepAlive(this);

            // Vertical intervals always use IntermittentWork as the horizontal type, with no
            // single-run case and -1 for hanger length and support width.
            return GetSupportInterval(
                supportType,
                SupportIntervalItem.SupportDirection.Vertical,
                SupportIntervalItem.SupportHorizontalType.IntermittentWork,
                purposeType,
                false,
                -1,
                -1,
                false);
        }

        /// <summary>支持間隔を得る</summary>
        /// <param name="supportType">支持区分（天井、壁）</param>
        /// <param name="direction">方向（水平、鉛直）</param>
        /// <param name="horizontalType">横走りタイプ（中間支持、埋込）</param>
        /// <param name="purposeType">目的区分による計算時の扱い</param>
        /// <param name="isSupportOnlyOne">1本の場合の支持間隔を利用するか。</param>
        /// <param name="hangerLength">吊長</param>
        /// <param name="supportWidth">支持材の幅</param>
        /// <param name="ignoreOuterDiameter">外径を無視するフラグ。TrueはIgnore</param>
        /// <returns>支持間隔 単位：mm</returns>
        public double GetSupportInterval(SupportIntervalItem.SupportType supportType, SupportIntervalItem.SupportDirection direction, SupportIntervalItem.SupportHorizontalType horizontalType, SupportIntervalItem.SupportPurposeType purposeType, bool isSupportOnlyOne, double hangerLength, double supportWidth, bool ignoreOuterDiameter)
        {
            // 支持間隔用の材料名を取得する
            var targetMaterialName = GetMaterialNameForSupportInterval();

            // The three prerequisites are checked in order: material name, size parameters, then
            // settings. The first one missing returns 0.0.
            if (string.IsNullOrEmpty(targetMaterialName))
            {
                GC.KeepAlive(this);
                return 0.0;
            }

            var strs = GetParameterForSupportInterval();
            if (strs == null)
            {
                return 0.0;
            }

            var settings = Application.SupportIntervalSettings;
            if (settings == null)
            {
                GC.KeepAlive(this);
                return 0.0;
            }

            // Ignoring the outer diameter passes -1 for both height and outer diameter, so only
            // the width takes part in the lookup. The last argument is 0.0 in both branches.
            if (ignoreOuterDiameter)
            {
                var result = settings.GetSupportInterval(
                  targetMaterialName,
                  strs.Item1,
                  supportType,
                  direction,
                  horizontalType,
                  purposeType,
                  isSupportOnlyOne,
                  -1,
                  -1,
                  hangerLength,
                  supportWidth,
                  0.0);

                GC.KeepAlive(this);
                return result;
            }
            else
            {
                var result = settings.GetSupportInterval(
                  targetMaterialName,
                  strs.Item1,
                  supportType,
                  direction,
                  horizontalType,
                  purposeType,
                  isSupportOnlyOne,
                  strs.Item2,
                  strs.Item3,
                  hangerLength,
                  supportWidth,
                  0.0);

                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>支持間隔用のボルトサイズを取得する</summary>
        /// <returns>支持間隔用のボルトサイズ、設定がない場合はデフォルト値を返す</returns>
        public double GetSupportHangerBoltSize()
        {
            // 支持間隔用の材料名を取得する
            var targetMaterialName = GetMaterialNameForSupportInterval();

            if (string.IsNullOrEmpty(targetMaterialName))
            {
                GC.KeepAlive(this);
                return 0.0;
            }

            var strs = GetParameterForSupportInterval();
            if (strs == null)
            {
                return 0.0;
            }

            var settings = Application.SupportIntervalSettings;
            if (settings == null)
            {
                GC.KeepAlive(this);
                return 0.0;
            }

            // Only the material name and the width are used, yet the method still returns 0.0 when
            // GetParameterForSupportInterval gives null.
            var result = settings.GetHangerBoltSize(targetMaterialName, strs.Item1);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>対象オブジェクトの設定に対応する支持間隔情報を取得する</summary>
        public SupportIntervalItems GetSupportIntervalItems()
        {
            // 支持間隔用の材料名を取得する
            var targetMaterialName = GetMaterialNameForSupportInterval();

            if (string.IsNullOrEmpty(targetMaterialName))
            {
                GC.KeepAlive(this);
                return null;
            }

            // Unlike the interval and bolt lookups, this needs no size parameters, only the
            // material name and the settings.
            var settings = Application.SupportIntervalSettings;
            if (settings == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            var result = settings.GetSupportIntervalItems(targetMaterialName);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>対象オブジェクトの設定に対応する防火区画貫通情報を取得する</summary>
        /// <returns>対象オブジェクトの設定に対応する防火区画貫通ターゲット情報</returns>
        public virtual FireCompartmentPenetrationItem.TargetInfo GetFireCompartmentPenetrationTargetInfo()
        {
            // The base has no penetration target, and returns null.
            return null;
        }

        /// <summary>選択チェックモードの設定に対応する防火区画貫通情報を取得する</summary>
        /// <param name="color">防火区画貫通の色情報</param>
        /// <returns>防火区画を貫通している場合はTRUE</returns>
        protected bool GetCheckModeFireCompartmentColorForRoute(ref System.Drawing.Color color)
        {
            // The color is cleared first, so a false result always leaves Color.Empty in the
            // caller's variable.
            color = System.Drawing.Color.Empty;
            if (IsRoute())
            {
                var centerLine = GetRouteCenterLine();

                // Only routes are tested, using the start and end points of their center line. A
                // crossing picks entry 10 of the check-mode fire-compartment color list.
                if (GetFireCompartmentCrossLines(centerLine.S, centerLine.E, true)) // 防火区画貫通はカラーセットの認識処理なし、またＯＢＪじゃなくてもＩＤは必要。
                {
                    var cs_FireCompartmentColors = CheckModeSetting.CheckFireCompartmentColors; // 防火区画色取得
                    color = cs_FireCompartmentColors[10];
                    return true;
                }
            }

            return false;
        }

        #region デバッグ用函数

        /// <summary>取得できるパーツアイテムを返す</summary>
        public PartsItem DebugSymbolPartsItem => GetSymbolPartsItem();
        #endregion

        /// <summary>部材製作方法を上書きする項目があるかを得る</summary>
        /// <param name="item">部材製作項目</param>
        /// <param name="value">部材製作項目に対する方法</param>
        /// <returns>TRUEは見つかった FASLSEは見つからなかった</returns>
        public bool TryGetOverWriteMethod(FabricateDuctMethodChange.Items item, ref string value)
        {
            // Uses an empty additional key, which for the two keyed items reads the entry under
            // the bare item name.
            return TryGetOverWriteMethod(item, "", ref value);
        }

        /// <summary>部材製作方法を上書きする項目があるかを得る</summary>
        /// <param name="item">部材製作項目</param>
        /// <param name="additionalKey">追加のキー</param>
        /// <param name="value">部材製作項目に対する方法</param>
        /// <returns>TRUEは見つかった FASLSEは見つからなかった</returns>
        public bool TryGetOverWriteMethod(FabricateDuctMethodChange.Items item, string additionalKey, ref string value)
        {
            // A plain duct that is not a display primitive never reports an override, even when
            // one is stored.
            if (EntityType == "Facility.Duct.Duct" && !IsDisplayPrimitive())
            {
                return false;
            }

            var keyString = item.ToString();

            // The key is the enum name. Only Location and the item whose integer value is 6 append
            // additionalKey, so Location with "2" reads "Location2", while every other item
            // ignores additionalKey. Set and Remove build the key the same way, and all three must
            // stay in step or stored entries will not be found.
            if (item == FabricateDuctMethodChange.Items.Location ||
               (int)item == 6)
            {
                keyString = keyString + additionalKey;
            }

            // When no entry is found, value keeps whatever the caller passed in.
            if (overWriteMethodDic != null && overWriteMethodDic.ContainsKey(keyString))
            {
                value = overWriteMethodDic[keyString];
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        /// <summary>部材製作方法上書き情報を設定する</summary>
        /// <param name="item">部材製作項目</param>
        /// <param name="value">部材製作項目に対する方法</param>
        public void SetOverWriteMethod(FabricateDuctMethodChange.Items item, string value)
        {
            SetOverWriteMethod(item, "", value);
        }

        /// <summary>部材製作方法上書き情報を設定する</summary>
        /// <param name="item">部材製作項目</param>
        /// <param name="additionalKey">追加のキー</param>
        /// <param name="value">部材製作項目に対する方法</param>
        public void SetOverWriteMethod(FabricateDuctMethodChange.Items item, string additionalKey, string value)
        {
            var keyString = item.ToString();

            if (item == FabricateDuctMethodChange.Items.Location ||
               (int)item == 6)
            {
                keyString = keyString + additionalKey;
            }

            // Backup runs before the dictionary is created or written. The indexer adds a new key
            // or replaces the existing value.
            Backup();
            if (overWriteMethodDic == null)
            {
                overWriteMethodDic = new Dictionary<string, string>();
            }

            overWriteMethodDic[keyString] = value;

            GC.KeepAlive(this);
        }

        /// <summary>部材製作方法上書き情報を削除する</summary>
        /// <param name="item">部材製作項目</param>
        public void RemoveOverWriteMethod(FabricateDuctMethodChange.Items item)
        {
            RemoveOverWriteMethod(item, "");
        }

        /// <summary>部材製作方法上書き情報を削除する</summary>
        /// <param name="item">部材製作項目</param>
        /// <param name="additionalKey">追加のキー</param>
        public void RemoveOverWriteMethod(FabricateDuctMethodChange.Items item, string additionalKey)
        {
            var keyString = item.ToString();

            if (item == FabricateDuctMethodChange.Items.Location ||
               (int)item == 6)
            {
                keyString = keyString + additionalKey;
            }

            // Backup runs before the lookup, so it happens even when the key is absent and nothing
            // is removed.
            Backup();

            if (overWriteMethodDic != null && overWriteMethodDic.ContainsKey(keyString))
            {
                overWriteMethodDic.Remove(keyString);
            }

            GC.KeepAlive(this);
        }

        /// <summary>このエンティティから対象となる部材製作方法項目情報を得る</summary>
        protected FabricateDuctMethodItem GetFabricateDuctMethodItem()
        {
            // Settings are loaded from Application.Settings on every call. Without a current set
            // the result is null.
            var settings = new FabricateDuctMethodSettings();
            settings.Load(Application.Settings);

            var set = settings.GetCurrentSet();
            if (set == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            FabricateDuctMethodItem item = null;
            // Items are tried in set order, and the first one that passes every condition wins. If
            // none passes, the set's default target item is used.
            foreach (var currentItem in set.Items)
            {
                var condition = currentItem.Target;

                // A purpose condition other than "すべて" rejects only an entity whose purpose
                // differs. An entity with no purpose passes. Likewise, the material, pressure and
                // method conditions pass when there is no PartsSubSet.
                if (condition.TargetPurpose != "すべて")
                {
                    var purpose = GetPurpose();
                    if (purpose != null && purpose.PurposeType != condition.TargetPurpose)
                    {
                        continue;
                    }
                }

                if (condition.TargetMaterial != FabricateDuctMethodItem.TargetMaterials.AllValues)
                {
                    var partsSubSet = GetPartsSubSet();
                    if (partsSubSet != null)
                    {
                        const string TARGET_MATERIALS_NAME = "FabricateDuctMethodTargetMaterials";
                        var materials =   Application.ValueLists[TARGET_MATERIALS_NAME];
                        // The condition's enum name is turned into a display name through the
                        // value list, and that name must equal the parts subset's duct material.
                        // Pressure and method are matched the same way.
                        if (partsSubSet.GetDuctMaterial() != materials.get_NameOfValue(condition.TargetMaterial.ToString()))
                        {
                            continue;
                        }
                    }
                }

                if (condition.TargetPressure != FabricateDuctMethodItem.TargetPressures.AllValues)
                {
                    var partsSubSet = GetPartsSubSet();
                    if (partsSubSet != null)
                    {
                        const string TARGET_PRESSURES_NAME = "FabricateDuctMethodTargetPressures";
                        var pressures = Application.ValueLists[TARGET_PRESSURES_NAME];
                        if (partsSubSet.GetDuctPressure() != pressures.get_NameOfValue(condition.TargetPressure.ToString()))
                        {
                            continue;
                        }
                    }
                }

                if (condition.TargetMethod != FabricateDuctMethodItem.TargetMethods.AllValues)
                {
                    var partsSubSet = GetPartsSubSet();
                    if (partsSubSet != null)
                    {
                        const string TARGET_METHODS_NAME = "FabricateDuctMethodTargetMethods";
                        var methods = Application.ValueLists[TARGET_METHODS_NAME];
                        if (partsSubSet.GetDuctMethod() != methods.get_NameOfValue(condition.TargetMethod.ToString()))
                        {
                            continue;
                        }
                    }
                }

                // A T16 condition other than AllValues must be Yes for T16 entities and No for
                // others.
                if (condition.TargetT16 != FabricateDuctMethodItem.TargetT16s.AllValues)
                {
                    if (T16)
                    {
                        if (condition.TargetT16 != FabricateDuctMethodItem.TargetT16s.Yes)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (condition.TargetT16 != FabricateDuctMethodItem.TargetT16s.No)
                        {
                            continue;
                        }
                    }
                }

                // A non-zero size limit requires the largest MaxSize among the chained items to
                // exceed it strictly. For example, with a limit of 500, a maximum of 500 is
                // rejected and 600 passes.
                if (Calc.IsNearZero(condition.TargetSize) == false)
                {
                    var maxSize = 0.0;
                    foreach (var chainedItem in ChainedItems.Dictionary.Values)
                    {
                        if (chainedItem.Size.MaxSize > maxSize)
                        {
                            maxSize = chainedItem.Size.MaxSize;
                        }
                    }

                    if (maxSize <= condition.TargetSize)
                    {
                        continue;
                    }
                }

                // The length limit applies only to plain ducts, whose LengthRealLines must exceed
                // it. Other types ignore this condition.
                var targetLength = condition.TargetLength;
                if (Calc.IsNearZero(targetLength) == false)
                {
                    if (EntityType == "Facility.Duct.Duct")
                    {
                        var duct = (Duct)this;
                        if (duct.LengthRealLines <= targetLength)
                        {
                            continue;
                        }
                    }
                }

                item = currentItem;
                break;
            }

            if (item == null)
            {
                item = set.GetDefaultTargetItem();
            }

            GC.KeepAlive(this);
            return item;
        }

        /// <summary>接合点がベンド施工かをチェックする</summary>
        /// <param name="portNo">接続口番号</param>
        /// <returns>ベンド施工か</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsBumpMethod_Duct(short portNo)
        {
            // A port with no node is not bend work.
            var portNode = GetPortNode(portNo);
            if (portNode == null)
            {
                return false;
            }

            // A port of shape B with no connected entity (ID 0) counts as bend work.
            if (portNode.IsShapeB() && portNode.ID == 0)
            {
                GC.KeepAlive(this);
                return true;
            }

            // A connected duct box or chamber counts as bend work. A connecting duct counts unless
            // its port 1 node points back to this entity. Any other connected entity, or none,
            // does not.
            var portConnectedObject = FindEntity(portNode.ID);
            if (portConnectedObject is FacilityEntity portFacilityEntity)
            {
                if (!portFacilityEntity.IsDuctBox() && !portFacilityEntity.IsChamber())
                {
                    if (portFacilityEntity.IsConnectingDuct())
                    {
                        var node = portFacilityEntity.GetPortNode(1);
                        if (node != null && node.ID == ID)
                        {
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>製作施工方法に適用される値を返す</summary>
        /// <returns>製作施工方法に適用される値（方法は/区切りでつなげられる） 例：溶接 / フランジ / ベンド</returns>
        public Dictionary<short, string> GetFabricateDuctMethodValues()
        {
            var result = new Dictionary<short, string>();

            // Each chained item's No keys one entry, so items sharing a No leave only the last
            // value. The helper is chosen by exact EntityType: duct, short pipe, or everything
            // else as duct parts.
            foreach (var chainedItem in ChainedItems.Values)
            {
                if (EntityType == "Facility.Duct.Duct")
                {
                    short connectNo = chainedItem.No;
                    result[connectNo] = GetFabricateDuctMethodValue_Duct(chainedItem.No);
                }
                else if (EntityType == "Facility.ShortPipe.ShortPipe")
                {
                    short connectNo = chainedItem.No;
                    result[connectNo] = GetFabricateDuctMethodValue_ShortPipe(chainedItem.No);
                }
                else
                {
                    short connectNo = chainedItem.No;
                    result[connectNo] = GetFabricateDuctMethodValue_DuctParts(chainedItem.No);
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>製作施工方法に適用される値を返す</summary>
        /// <returns>製作施工方法に適用される値（方法は/区切りでつなげられる） 例：溶接 / フランジ / ベンド</returns>
        public string GetFabricateDuctMethodValue()
        {
            var fabricateDuctMethodValues = GetFabricateDuctMethodValues();
            var values = new List<string>();

            // Empty values are dropped and repeats kept once, in the dictionary's enumeration
            // order. For example, ports giving 溶接, フランジ and 溶接 join to "溶接 / フランジ".
            foreach (var portValue in fabricateDuctMethodValues.Keys)
            {
                var value = fabricateDuctMethodValues[portValue];
                if (!string.IsNullOrEmpty(value))
                {
                    if (!values.Contains(value))
                    {
                        values.Add(value);
                    }
                }
            }

            var result = string.Join(" / ", values);
            GC.KeepAlive(this);
            return result;
        }
    }
}
