/*
 * Describes a rectangular duct, which counts as board-made or sheet-metal depending on its entity
 * type name, and derives export, node and routing data from its two chained end items, items[1]
 * and items[2]. GetCEQFormat fills fixed columns of the row returned by GetCEQFormatBase and swaps
 * the two end chains when the export file marks this item as reversed. GetCEQNodes returns the two
 * end nodes in an order that continues from the previous node. The parameterless
 * GetExpandRouteInfo supplies width and height vectors, size and end-to-end length, and the point
 * overload builds on it to snap a picked point onto the duct axis.
 */
namespace ValleLia.Entities.Facility {
    using System;
    using System.Runtime.InteropServices;

    using Databases;
    using Drawing;
    using ValleLia.Drawing;
    using Viewport = ValleLia.Drawing.Viewport;
    using Entities;
    using FacilityItems;
    using Math;

    /// <summary>
    /// ダクトクラスです。
    /// </summary>
    public partial class Duct : FacilityEntity, IMeasure, IMeasureWHNotation,  IRoute, IReverse, IModifyOnAxis, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness {

        #region メソッド

        /// <summary>
        /// 矩形ダクトかどうかを判定します。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsRectDuct() {
            return true;
        }

        /// <summary>
        /// 板金ダクトかどうかを判定します。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsRectMetalDuct() {

            // Sheet-metal is defined as the complement of board-made, so any type name other than
            // the board duct name counts as metal.
            return !this.IsRectCardboardDuct();
        }

        /// <summary>
        /// ボード製ダクトかどうかを判定します。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsRectCardboardDuct() {

            // Exact string comparison against the full entity type name, so any other name returns
            // false.
            bool result = (this.EntityTypeName == "Facility.Duct.RectCardboardDuct");
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// サイズタイプ
        /// </summary>
        public override SizeType GetSizeType() {
            return SizeType.RectDuct;
        }

        /// <summary>
        /// CEQ形式のデータを取得します。
        /// </summary>
        public override string[] GetCEQFormat(CEQExportFile ceqFile) {

            // Neck entities produce no row for file versions up to 5.0; for example, 5.0 returns
            // null and 6.0 continues.
            if(this.EntityType == "Facility.Duct.Neck" &&
                ceqFile.FileVersion <= 5.0) {
                System.GC.KeepAlive(this);
                return null;
            }

            if(!this.IsDisplayPrimitive()) {
                return null;
            }

            var result = this.GetCEQFormatBase(ceqFile);

            // A null base row is passed straight through and no columns are filled.
            if(result == null) {
                return null;
            }

            this.GetPurpose();
            CEQExportChain[] chains = this.GetCEQExportChains(ceqFile);

            // The reverse flag is looked up by ExternalID and then ID, and swapping the chains
            // makes columns 27 and 28 and the direction vectors follow the export order instead of
            // the stored order.
            if(ceqFile.EntityInfoDict[this.ExternalID].Items[this.ID].Reverse) {
                CEQExportChain temp = chains[1];
                chains[1] = chains[2];
                chains[2] = temp;
            }

            result[4] = "3";
            result[5] = "1"; // "角ダクト"
            // Width and height are read from the first chain after any swap.
            result[6] = "WA=" + chains[1].Item.Size.W;
            result[7] = "HA=" + chains[1].Item.Size.H;
            result[8] = "0";
            result[9] = "0";
            result[10] = "0";
            result[11] = "0";
            result[11] = "0";
            result[12] = "0";
            result[13] = "0";
            result[14] = "0";
            result[15] = "0";
            result[16] = "0";
            result[17] = "0";
            result[18] = "0";
            result[19] = "0";
            result[20] = "0";
            result[21] = "0";
            result[22] = GetCEQFormatDuctIntegratedInfo(ceqFile);
            result[23] = GetCEQFormatDuctMaterial(ceqFile);
            result[24] = "";

            uint viewportID = ceqFile.ViewportID;
            string singleCode = GetCEQSingleCode(ceqFile.FileVersion, viewportID);

            result[25] = singleCode;
            // Version 2.0 files take the entity's BasePoint, and every other version takes the
            // first chain's point.
            if(ceqFile.FileVersion == 2.0) {
                var point = this.BasePoint;
                result[26] = GetCEQPoint(ceqFile, point);
            }
            else {
                result[26] = GetCEQPoint(ceqFile,chains[1].Item.Point);
            }
            result[27] = GetCEQFormatChains(ceqFile, chains[1]);
            result[28] = GetCEQFormatChains(ceqFile, chains[2]);
            result[29] = "0";
            result[30] = "0";
            // Unit vector from the first to the second end; for example, ends at (0,0,0) and
            // (1000,0,0) give (1,0,0).
            var transverse = (chains[2].Item.Point - chains[1].Item.Point).UnitVector();
            result[31] = transverse.ToCEQString();
            var revTransverse = chains[2].Item.YVector * -1;
            result[32] = revTransverse.ToCEQString();

            result[33] = GetCEQPurposeCode(ceqFile);

            result[34] = GetCEQAirVolume();
            // Column 35 is written only for flange or TDC ducts, and otherwise keeps whatever the
            // base row held.
            if (IsFlangeDuct())
            {
                result[35] = "1,1,-1,-1";
            }
            else if(IsTdcDuct())
            {
                result[35] = "3,3,-1,-1";
            }
            var thickness = GetDuctThickness();
            // Thickness is followed by two zero fields, for example "0.5,0,0".
            result[36] = (thickness.ToString() + ",0,0");
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// ノードを取得します。
        /// </summary>
        public override ContainerNode[] GetCEQNodes(ContainerNode node, [MarshalAs(UnmanagedType.U1)]bool isParent, ContainerNode nodeBefore, ref bool reverse) {

            var chains = this.GetCEQNodeChains();

            // Reverse is a ref flag that is only ever set to true here, so a true value passed in
            // stays true. It becomes true when nodeBefore is end 1 and this call is for a parent,
            // or when nodeBefore is end 2 and it is not.
            if(nodeBefore != null) {

                ContainerNode node1 = chains[1].Node;
                if(node1 != null && node1.ID == nodeBefore.ID) {
                    if(isParent) {
                        reverse = true;
                    }
                }
                else {
                    ContainerNode node2 = chains[2].Node;
                    if(node2 != null && node2.ID == nodeBefore.ID) {
                        if(!isParent)
                            reverse = true;
                    }
                }
            }

            ContainerNode[] result = new ContainerNode[2];

            // Unreversed order runs end 1 then end 2, and reversed order swaps them.
            if(!reverse) {
                result[0] = chains[1].Node;
                result[1] = chains[2].Node;
            }
            else {
                result[0] = chains[2].Node;
                result[1] = chains[1].Node;
            }

            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 部品を見つけられていないかどうかを判定します。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsQuestionParts() {

            if(this.items[1] != null && this.items[2] != null) {   // ダクトの片側にエンドがついていた状態のため
                var partsItem = base.GetPartsItem();
                if(partsItem == null) {
                    System.GC.KeepAlive(this);
                    return true;
                }

                // Parts count as found when the parts list is non-empty or property data exist,
                // and otherwise control falls through to true.
                if(partsItem.Parts.Count != 0 ||
                     !partsItem.IsEmptyPropertyDatas()) {
                    return false;
                }
            }

            System.GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 拡張ルート情報を取得します。
        /// </summary>
        public override ExpandRouteInfo GetExpandRouteInfo(Point selectPoint, Viewport viewport) {
            
            // Starts from the parameterless overload, so W, H, vectors and L are already set and
            // only Point is adjusted below.
            ExpandRouteInfo result = this.GetExpandRouteInfo();
            
            ChainedItem item1 = this.items[1];
            ChainedItem item2 = this.items[2];

            if(item1 != null && item2 != null) {


                // Snapping is done in paper space so that it matches what the user sees in this
                // viewport.
                Point p1 = item1.Point * viewport.ToPaperMatrix;
                Point p2 = item2.Point * viewport.ToPaperMatrix;
                Point ps = selectPoint * viewport.ToPaperMatrix;

                // Ends that coincide in XY, such as a vertical duct seen in plan, make projection
                // meaningless, so end 1 is used.
                if(p1.IsNearXY(p2)) {
                    result.Point = p1;
                }
                else {
                    // The picked point is projected onto the infinite line through both ends, so
                    // it may fall beyond them.
                    Point lp = Line.ProjectXY(p1, p2, ps);
                    result.Point = lp;
                    if(!Line.IsOnLineXY(p1, p2, result.Point)) {
                        // 直線から外れていたら近い端点に修正する
                        if(result.Point.DistanceXY(p1) < result.Point.DistanceXY(p2)) {
                            result.Point = p1;
                        }
                        else {
                            result.Point = p2;
                        }
                    } 
                }

                // The snapped point is converted back to model coordinates before it is returned.
                result.Point *= viewport.ToModelMatrix;
            }

            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 拡張ルート情報を取得します。
        /// </summary>
        public override ExpandRouteInfo GetExpandRouteInfo() {

            ExpandRouteInfo result = base.GetExpandRouteInfo();

            // W lies along YVector and H along Normal, matching Size.Value1 and Value2.
            Point wv = this.YVector;
            result.WVector = wv;
            Point hv = this.Normal;
            result.HVector = hv;

            result.W = this.Size.Value1;
            result.H = this.Size.Value2;

            ChainedItem item1 = this.items[1];
            ChainedItem item2 = this.items[2];
            if(item1 != null && item2 != null) {
                // L is the 3D distance between the ends; for example, (0,0,0) and (3000,0,4000)
                // give 5000. If either end is missing, L keeps the base value.
                Point l = item1.Point - item2.Point;
                result.L = l.Length();
            }

            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 外部参照ポイントのインデックスを取得します。
        /// </summary>
        /// <param name="propertyName">外部プロパティ名</param>
        public override short GetExternalReferencePointNo(string propertyName) {

            // Without a resolvable Purpose the flow is treated as not reversed.
            bool revFlag = false;
            Purpose purpose = this.FindEntity(this.PurposeID) as Purpose;
            if(purpose != null) {
                revFlag = purpose.IsFlowReverse();
            }

            // FlowOutPoint maps to end 2 and FlowInPoint to end 1, swapped when the flow is
            // reversed; any other name returns 0.
            if("FlowOutPoint" == propertyName) {
                if(revFlag) {
                    System.GC.KeepAlive(this);
                    return 1;
                }

                return 2;
            }

            if("FlowInPoint" == propertyName) {
                if(revFlag) {
                    System.GC.KeepAlive(this);
                    return 2;
                }
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// 矢視基準で矢印を隠すか、
        /// ダウンカットは可能かどうかを確認します。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CanHideAreas() {
            return true;
        }

        /// <summary>
        /// 矢視基準で矢印を隠します。
        /// </summary>
        public override void SetHideMarkHide([MarshalAs(UnmanagedType.U1)]bool hide) {
            this.HideMarkHide = hide;
        }

        /// <summary>
        /// 矢視基準の位置を自動補完するかどうかを判定します。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsAutoInterpolateMark() {
            return true;
        }

        /// <summary>
        /// 矢視基準で矢印を目的線上に配置することが可能かどうかを判定します。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CanPurposeMarkPoints() {
            return true;
        }

        /// <summary>
        /// 図枠紙面上での矢視基準記号拡大度合いを取得します。
        /// </summary>
        /// <param name="drawingSurface">現在の機器リストファイルのIDrawingSurfaceオブジェクト。Viewport.Surfaceで取得可能。</param>
        public override double GetPaperHideMarkSize(IDrawingSurface drawingSurface) {
            // The base paper mark size is scaled by HideMarkScale; for example, 2.5 × 1.5 gives
            // 3.75.
            return this.GetPaperMarkSize(drawingSurface) * this.HideMarkScale;
        }

        #endregion
    }
}
