/*
 * Handles the chamber and box family's parameter editing, property lists, system-table selection
 * keys, plan snap points, alignment points and height conversion. SetParameter is the write path
 * for the names that GetPropertyIDs lists. GetPropertyIDs adds names under group prefixes such as
 * "Duct." and "Route.", and the part after the dot is the name SetParameter matches. For
 * pipe-connecting ducts, size and offset edits also rebuild chained item 1 through
 * CreateConnectingDuctChainedItem. CreateSearchPoints and GetAlignmentItems take their geometry
 * from GetConnectableBox or from alignment rectangles. Several members branch on type tests such
 * as IsConnectingDuct, IsMetalChamber and IsElBox, so the same name can behave differently per box
 * type.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using System;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// あらゆるチャンバー、あらゆるダクトボックスのクラスを定義
    /// </summary>
    public partial class Chamber : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IModifyOnAxis
    {
        /// <summary>
        /// パラメータを設定する
        /// </summary>
        /// <param name="name">パラメータ名</param>
        /// <param name="value">パラメータ値（文字列）</param>
        /// <returns>設定に成功した場合は true、失敗した場合は false を返します。</returns>
        public override bool SetParameter(string name, string value)
        {
            // The base class gets the first chance at every name. When it accepts one, none of the
            // handling below runs for it.
            if (base.SetParameter(name, value)) return true;

            // Records whether any branch recognised the name, and is returned at the end. Names no
            // branch matches return false. InsulationType only matches for metal chambers, metal
            // duct boxes and connecting ducts; for other types it matches nothing and also returns
            // false.
            var bSetParameter = false;

            //　以下で共通
            if ((name == "WidthSize") ||
                (name == "WidthSize_W") ||
                (name == "WidthSize_L") ||
                (name == "WidthSize_W_PipeBox"))
            {
                bSetParameter = true;

                //ダクト・ユニットボックスは、形状同等なのでどちらも対応する
                //rev.20200116 配管接続ボックスの形状でも設定できるようにする
                if (IsConnectingDuct())
                {
                    // Connecting ducts clamp the width to at least 2, while other shapes use 1.
                    // For example, "0.5" becomes 2 here but 1 in the else branch.
                    double size = StringConvert.ToDouble(value);

                    WidthSize = System.Math.Max(size, 2);

                    // Half the clamped width along Vector. For example, width 400 gives an offset
                    // of 200 units along Vector.
                    Point offset = Vector * WidthSize / 2;
                    Point moveVect = Point.Empty;

                    // With a chained item, moveVect starts as the vector from BasePoint to its
                    // projection on that item. Without one it stays zero, so only the half-width
                    // offset is applied.
                    ChainedItem item = get_ChainedItem(1);
                    if (item != null)
                    {
                        moveVect = item.Project(base.BasePoint) - base.BasePoint;
                    }

                    // The half width is subtracted here, whereas the depth case adds its offset.
                    // With no chained item and width 400, moveVect is -200 along Vector.
                    moveVect -= offset;

                    // Both chamfering sizes are passed as 0 here. Only the Duct_W and Duct_H cases
                    // below pass a parsed duct size.
                    CreateConnectingDuctChainedItem(0, 0, moveVect);
                }
                else
                {
                    // Non-connecting shapes only store the clamped width and do not reposition any
                    // chained item.
                    WidthSize = System.Math.Max(StringConvert.ToDouble(value), 1);
                }
            }
            else if ((name == "HeightSize") ||
                (name == "HeightSize_H") ||
                (name == "HeightSize_W2") ||
                (name == "HeightSize_H_PipeBox"))
            {
                bSetParameter = true;
                // Height is clamped to at least 1. It never moves the chained item, even for
                // connecting ducts.
                HeightSize = System.Math.Max(StringConvert.ToDouble(value), 1);
            }
            else if ((name == "DepthSize") ||
                (name == "DepthSize_D") ||
                (name == "DepthSize_H2") ||
                (name == "DepthSize_D_PipeBox"))
            {
                bSetParameter = true;

                // Depth is clamped before the offset below is computed, so the offset uses the
                // clamped value.
                DepthSize = System.Math.Max(StringConvert.ToDouble(value), 1);

                //ダクト・ユニットボックスは、形状同等なのでどちらも対応する
                //rev.20200116 配管接続ボックスの形状でも設定できるようにする
                if (IsConnectingDuct())
                {
                    bSetParameter = true;

                    // Half the depth along Normal. With a chained item, the base point is
                    // projected onto the line through the item's point in the Normal direction,
                    // and the offset is added to that.
                    Point offset = Normal * DepthSize / 2;
                    Point moveVect = Point.Empty;

                    ChainedItem item = get_ChainedItem(1);
                    if (item != null)
                    {
                        moveVect = ValleLia.Math.Line.Project(item.Point, item.Point + Normal, base.BasePoint) - base.BasePoint;
                    }

                    moveVect += offset;

                    CreateConnectingDuctChainedItem(0, 0, moveVect);
                }
            }
            else if (name == "ChamberNotchType")
            {
                bSetParameter = true;
                // NotchType decides whether GetPropertyIDs also lists Straight1_S1 and
                // Straight2_S2; they are listed only when NotchType is nonzero.
                NotchType = StringConvert.ToInt32(value);
            }
            else if (name == "Straight1_S1")
            {
                bSetParameter = true;

                // S1Size and S2Size are stored as parsed, with no minimum applied.
                S1Size = StringConvert.ToDouble(value);
            }
            else if (name == "Straight2_S2")
            {
                bSetParameter = true;

                S2Size = StringConvert.ToDouble(value);
            }
            else if ((name == "InsulationType") && (IsMetalChamber() || IsMetalDuctBox() || IsConnectingDuct()))
            {
                bSetParameter = true;
                // This branch is reached only for the three types in the condition. This matches
                // the condition GetPropertyIDs uses to list Insulation.InsulationType.
                InsulationType = StringConvert.ToBoolean(value);
            }
            else if (name == "ConnectCount")
            {
                bSetParameter = true;
                // ConnectCount is passed to GetCenterPointArray in CreateSearchPoints, which
                // builds the bottom connect points of refrigerant headers and split controllers.
                ConnectCount = StringConvert.ToInt32(value);
            }
            else if (name == "UnitName")
            {
                bSetParameter = true;
                // The raw string is kept and later joined into the keys built by GetExpSelGroup
                // and GetExpSelItem.
                UnitName = value;
            }

            // 精算分割
            else if (name == "DivideSimulation")
            {
                bSetParameter = true;
                DivideSimulation = StringConvert.ToBoolean(value);
            }

            else if (name == "SinglePlaneDisp")
            {
                bSetParameter = true;
                SinglePlaneDisp = StringConvert.ToBoolean(value);
            }
            else if (name == "HidePlaneSingle")
            {
                bSetParameter = true;

                // After the flag changes, Backup is called on the connected diffuser, if any, and
                // on entities reached through the container node's route nodes.
                HidePlaneSingle = StringConvert.ToBoolean(value);

                var conDiffuser = GetConnectedDiffuser();
                if (conDiffuser != null)
                {
                    conDiffuser.Backup();
                }

                //--------------------------- 単線図側の情報を更新する ------------------------------
                ContainerNode parentContNode = GetContainerNode();

                if (parentContNode != null)
                {
                    // Visits indices 0 to ParentNodeCount + BranchNodeCount - 1 through
                    // GetRouteNode. Null route nodes, and IDs FindEntity cannot resolve to a
                    // FacilityEntity, are skipped.
                    for (int i = 0; i < (parentContNode.ParentNodeCount + parentContNode.BranchNodeCount); ++i)
                    {
                        var routeNode = parentContNode.GetRouteNode(i);

                        FacilityEntity entity = null;

                        if (routeNode != null)
                        {
                            entity = FindEntity(routeNode.ID) as FacilityEntity;
                        }

                        //------------------------------ 指線や立上り矢印を調べる -----------------------
                        if (entity != null)
                        {
                            // Every bend-route entity is backed up. An entity whose container node
                            // is a route with single IDs also has each entity found by those IDs
                            // backed up.
                            foreach (var backUpEntity in entity.GetBendRouteEntities().Values)
                            {
                                backUpEntity.Backup();
                                FacilityEntity routeEntity = backUpEntity as FacilityEntity;

                                ContainerNode routeNode1 = null;

                                if (routeEntity != null)
                                {
                                    routeNode1 = routeEntity.GetContainerNode();
                                }


                                //系統表IDが含まれていて、かつ、複数の矢印が入っている時、全て保存する
                                if (routeNode1 != null && routeNode1.Movement.IsRoute() && routeNode1.SingleIDCount > 0)
                                {
                                    for (int j = 0; j < routeNode1.SingleIDCount; ++j)
                                    {
                                        // IDs that FindEntity cannot resolve are skipped without
                                        // error.
                                        var entity1 = FindEntity(routeNode1.get_SingleID(j));

                                        if (entity1 != null)
                                        {
                                            entity1.Backup();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (name == "PartsReverse")
            {
                bSetParameter = true;
                // The alignment info is read into a local, changed and assigned back, so the new
                // ReverseX value goes through the property setter.
                var alignment = base.PartsAlignmentInfo;
                alignment.ReverseX = StringConvert.ToBoolean(value);
                base.PartsAlignmentInfo = alignment;
            }
            else if (IsConnectingDuct())
            {
                // These names are accepted only for connecting ducts. Any other unmatched name
                // leaves bSetParameter false.
                switch (name)
                {
                    case "Duct_W":
                    case "Duct_W1":
                        bSetParameter = true;

                        // In plan mode a size of zero only marks the size as unfixed and returns
                        // true at once. The chained item is then left untouched.
                        var chamferingSize = StringConvert.ToDoubleFacilitySize(value);
                        if ((chamferingSize == 0) && Application.PlanMode)
                        {
                            UnfixedSize = true;
                            return true;
                        }
                        // UnfixedSize is cleared only when ContainerID is 0. Otherwise it keeps
                        // its previous value.
                        if (ContainerID == 0)
                        {
                            UnfixedSize = false;
                        }

                        Point moveVectW = Point.Empty;

                        // With a chained item, the move is the vector from BasePoint to the item's
                        // point. Without one, it falls back to half the width backwards along
                        // Vector; for example, width 400 gives -200 along Vector.
                        ChainedItem itemW = get_ChainedItem(1);
                        if (itemW != null)
                        {
                            moveVectW = itemW.Point - base.BasePoint;
                        }
                        else
                        {
                            moveVectW = -Vector * WidthSize / 2;
                        }


                        // The duct width goes in the first chamfering-size argument and 0 in the
                        // second; the Duct_H case swaps these.
                        CreateConnectingDuctChainedItem(chamferingSize, 0, moveVectW);

                        break;

                    case "Duct_H":
                    case "Duct_H1":

                        bSetParameter = true;

                        var chamferingSize1 = StringConvert.ToDoubleFacilitySize(value);
                        if ((chamferingSize1 == 0) && Application.PlanMode)
                        {
                            UnfixedSize = true;
                            return true;
                        }
                        if (ContainerID == 0)
                        {
                            UnfixedSize = false;
                        }

                        Point moveVect = Point.Empty;

                        ChainedItem item = get_ChainedItem(1);
                        if (item != null)
                        {
                            moveVect = item.Point - base.BasePoint;
                        }
                        else
                        {
                            // Without a chained item, the fallback is half the depth forward along
                            // Normal. This is the opposite sign convention from the width case.
                            moveVect = Normal * DepthSize / 2;

                        }


                        CreateConnectingDuctChainedItem(0, chamferingSize1, moveVect);
                        break;

                    case "WidthSize2":
                    case "WidthSize2_L":
                        //配管最大幅を制限する
                        bSetParameter = true;
                        // WidthSize2 is clamped to at least 1. CreateSearchPoints and
                        // GetAlignmentItems use it as the narrower connecting width.
                        WidthSize2 = System.Math.Max(StringConvert.ToDouble(value), 1);
                        break;

                    case "OffsetY":
                        bSetParameter = true;

                        //ダクト幅を元に制限最大値を計算する
                        var yvalue = StringConvert.ToDouble(value);
                        // The limit works out to half the box height. For example, HeightSize 600
                        // and Duct_W 200 give 200 + 100 = 300, so 450 becomes 300 and -450 becomes
                        // -300.
                        var maxValue = StringConvert.ToDouble(GetParameter("Duct_W"));

                        var eheight = StringConvert.ToDouble(GetParameter("HeightSize"));
                        var limit = (eheight - maxValue) * 0.5 + maxValue *0.5;

                        if (System.Math.Abs(yvalue) > limit)
                        {
                            if (0 < yvalue)
                            {
                                yvalue = limit;
                            }
                            else
                            {
                                yvalue = -limit;
                            }
                        }

                        Point moveVectY = Point.Empty;

                        ChainedItem itemY = get_ChainedItem(1);
                        // With a chained item, BasePoint is projected onto the line through the
                        // item's point along YVector. moveVectY then runs from BasePoint to that
                        // projected point, before the requested offset is subtracted along
                        // YVector.
                        if (itemY != null)
                        {
                            Point p = BasePoint;
                            Point v = YVector;

                            var p1 = itemY.Point + v;
                            var op = ValleLia.Math.Line.Project(itemY.Point, p1, p) - itemY.Point;

                            moveVectY = itemY.Point + op - BasePoint;
                        }

                        moveVectY -= YVector * yvalue;

                        CreateConnectingDuctChainedItem(0, 0, moveVectY);
                        break;

                    case "OffsetZ":
                        bSetParameter = true;

                        //奥行きを元に制限最大値を計算する
                        var zvalue = StringConvert.ToDouble(value);
                        var maxheight = StringConvert.ToDouble(GetParameter("Duct_H"));

                        var edepth = StringConvert.ToDouble(GetParameter("DepthSize"));

                        // The Z offset is kept within 0 to DepthSize. For example, depth 300 turns
                        // -50 into 0 and 500 into 300.
                        if (0 > zvalue)
                        {
                            zvalue = 0;
                        }
                        else if (zvalue > edepth)
                        {
                            zvalue = edepth;
                        }

                        Point moveVectZ = Point.Empty;

                        ChainedItem itemZ = get_ChainedItem(1);
                        // Same projection as OffsetY but along Normal. Here the offset is added,
                        // not subtracted, after the projection.
                        if (itemZ != null)
                        {
                            Point p = BasePoint;
                            Point v = Normal;

                            var p1 = itemZ.Point + v;
                            var op = ValleLia.Math.Line.Project(itemZ.Point, p1, p) - itemZ.Point;

                            moveVectZ = itemZ.Point + op - BasePoint;
                        }

                        moveVectZ += Normal * zvalue;

                        CreateConnectingDuctChainedItem(0, 0, moveVectZ);
                        break;
                }
            }

            // True for any name a branch recognised, even when the stored value was clamped.
            return bSetParameter;
        }

        /// <summary>
        /// 指定した識別子のパラメータ名の一覧を取得
        /// </summary>
        /// <param name="arg">種類を含む識別子</param>
        /// <returns>パラメータ名一覧</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Starts from the base list and then adds or removes IDs. The text after the dot must
            // match a name SetParameter accepts for the edit to be stored.
            var nameValues = base.GetPropertyIDs(arg);

            // The three size-name sets are exclusive: connecting ducts, ordinary boxes that are
            // not BS units, split controllers or refrigerant headers, and those three unit types,
            // which get the PipeBox names.
            if (IsConnectingDuct())
            {
                nameValues.Add("Route.Duct_W");
                nameValues.Add("Route.Duct_H");

                nameValues.Add("Route.Duct_W1");
                nameValues.Add("Route.Duct_H1");

                nameValues.Add("Duct.WidthSize_L");

                nameValues.Add("Duct.HeightSize_W2");
                nameValues.Add("Duct.DepthSize_H2");
                nameValues.Add("Duct.WidthSize2_L");
            }
            else if ((!IsBsUnit()) && (!IsSplitController()) && (!IsRefrigerantHeader()))
            {
                if (IsElBox())
                {
                    nameValues.Add("ElBoxShape.WidthSize_W");
                    nameValues.Add("ElBoxShape.HeightSize_H");
                    nameValues.Add("ElBoxShape.DepthSize_D");
                    nameValues.Add("SingleMark.SinglePlaneDisp");
                }
                else
                {
                    nameValues.Add("Duct.WidthSize_W");
                    nameValues.Add("Duct.HeightSize_H");
                    nameValues.Add("Duct.DepthSize_D");
                    if (IsMetalDuctBox() || IsMetalChamber())
                    {
                        nameValues.Add("Duct.ChamberNotchType");
                        // S1/S2 appear only when a notch type is set. Changing ChamberNotchType
                        // therefore changes the property list itself.
                        if (NotchType != 0)
                        {
                            nameValues.Add("Duct.Straight1_S1");
                            nameValues.Add("Duct.Straight2_S2");
                        }
                    }
                }
            }
            else
            {
                nameValues.Add("UnitShape.WidthSize_W_PipeBox");
                nameValues.Add("UnitShape.HeightSize_H_PipeBox");
                nameValues.Add("UnitShape.DepthSize_D_PipeBox");
            }

            //矩形ダクトに断熱区分を追加
            if (IsMetalChamber() || IsMetalDuctBox() || IsConnectingDuct())
            {
                nameValues.Add("Insulation.InsulationType");
            }

            if (IsChamber() || IsDuctBox() || IsConnectingDuct())
            {
                nameValues.Add("Calculation.DivideSimulation"); //精算分割
            }

            // 接続口数
            if (IsRefrigerantHeader() || IsSplitController())
            {
                nameValues.Add("Facility.ConnectCount");
            }

            if (IsBsUnit() || IsSplitController())
            {
                nameValues.Add("Parts.UnitName");
            }

            // HidePlaneSingle is offered only when the current viewport shows the single-line
            // depiction, and only for duct boxes and connecting ducts.
            if (IsSingle(CurrentViewportID))
            {
                if (IsDuctBox() || IsConnectingDuct())
                {
                    nameValues.Add("SingleMark.HidePlaneSingle");
                }
            }

            //向き反転
            nameValues.Add("Geometry.PartsReverse");


            if (IsDuctBox() || IsChamber() || IsConnectingDuct())
            {
                //ハッチング種類、ピッチ、線の太さ
                nameValues.Remove("Design.HatchStyleType");
                // The hatch properties are taken out for these types even if the base list
                // included them.
                nameValues.Remove("Design.HatchPitch");
                nameValues.Remove("Design.HatchWidth");
            }

            // SingleScale is always removed. It is replaced by either one SymbolRatio or a W/H
            // pair, or by nothing when EnablePropertySingleScale is false.
            nameValues.Remove("SingleMark.SingleScale");
            if (EnablePropertySingleScale)
            {
                if (EnablePropertySingleSizeAxis)
                {
                    nameValues.Add("SingleMark.SymbolRatioW");
                    nameValues.Add("SingleMark.SymbolRatioH");
                }
                else
                {
                    nameValues.Add("SingleMark.SymbolRatio");
                }
            }

            // 接続元機器ID
            if (IsDuct())
            {
                nameValues.Add("Identification.ParentDiffuserID");
            }
            // Keeps this object reachable until this point of the method.
            GC.KeepAlive(this);
            // The built list is merged with external parts' property IDs before it is returned.
            return UnionExternalPartsPropertyIDs(nameValues);
        }

        /// <summary>
        /// 拡張しない系統表で選択する系統名取得
        /// </summary>
        /// <returns>系統名</returns>
        public override string GetExpSelGroup()
        {
            // The local copies the EntityType property and shadows it. BS units and split
            // controllers yield FolderFullID + "\" + UnitName. Box and Chamber yield the entity
            // type string. Refrigerant headers, electrical boxes and every other type yield
            // FolderFullID.
            string EntityType = this.EntityType;
            string @string;
            if (!(EntityType == "Facility.Chamber.BsUnit") && !(EntityType == "Facility.Chamber.SplitController"))
            {
                if (EntityType == "Facility.Chamber.RefrigerantHeader")
                {
                    @string = this.PartsID.FolderFullID;
                    GC.KeepAlive(this);
                    return @string;
                }

                if (!(EntityType == "Facility.Chamber.Box") && !(EntityType == "Facility.Chamber.Chamber"))
                {
                    if (EntityType == "Facility.Chamber.ElBox")
                    {
                        //分電盤は機種情報で選択する
                        @string = this.PartsID.FolderFullID;
                        GC.KeepAlive(this);
                        return @string;
                    }
                    @string = this.PartsID.FolderFullID;
                    GC.KeepAlive(this);
                    return @string;
                }

                @string = this.EntityType;
                GC.KeepAlive(this);
                return @string;
            }
            //ユニットは機種情報で選択する
            string text = "\\";
            // For example, FolderFullID "A" and UnitName "U1" give "A\U1".
            string folderPrefix = this.PartsID.FolderFullID + text;
            @string = folderPrefix + this.UnitName;
            GC.KeepAlive(this);
            return @string;
        }

        /// <summary>
        /// 拡張しない系統表で選択する系統名取得
        /// </summary>
        /// <returns>系統名</returns>
        public override string GetExpSelItem()
        {
            // Keys are joined with backslashes. Units give FullID\UnitName\W\H\D; refrigerant
            // headers and electrical boxes give FullID\W\H\D; non-metal Box/Chamber give
            // EntityType\W\H\D; metal ones add \IsNotch; any other type gives FullID alone.
            string EntityType = this.EntityType;
            string @string;
            if (!(EntityType == "Facility.Chamber.BsUnit") && !(EntityType == "Facility.Chamber.SplitController"))
            {
                if (EntityType == "Facility.Chamber.RefrigerantHeader")
                {
                    string text = "\\";
                    string text2 = "\\";
                    string text3 = "\\";
                    // Sizes are turned into text by string concatenation, so the key follows
                    // default number formatting. For example, W 400, H 300, D 200 give
                    // FullID\400\300\200.
                    string text4 = this.PartsID.FullID + text3 + this.WidthSize;
                    string text5 = text4 + text2;
                    string text6 = text5 + this.HeightSize;
                    string text7 = text6 + text;
                    @string = text7 + this.DepthSize;
                    GC.KeepAlive(this);
                    return @string;
                }

                if (!(EntityType == "Facility.Chamber.Box") && !(EntityType == "Facility.Chamber.Chamber"))
                {
                    if (EntityType == "Facility.Chamber.ElBox")
                    {
                        //分電盤はW，H，Dで選択する
                        string text = "\\";
                        string text2 = "\\";
                        string text3 = "\\";
                        string text4 = this.PartsID.FullID + text3 + this.WidthSize;
                        string text5 = text4 + text2;
                        string text6 = text5 + this.HeightSize;
                        string text7 = text6 + text;
                        @string = text7 + this.DepthSize;
                        GC.KeepAlive(this);
                        return @string;
                    }
                    @string = this.PartsID.FullID;
                    GC.KeepAlive(this);
                    return @string;
                }

                if (!this.IsMetalDuctBox() && !this.IsMetalChamber())
                {
                    string text = "\\";
                    string text2 = "\\";
                    string text3 = "\\";
                    string text4 = EntityType + text3 + WidthSize;
                    string text5 = text4 + text2;
                    string text6 = text5 + HeightSize;
                    string text7 = text6 + text;
                    @string = text7 + DepthSize;
                    GC.KeepAlive(this);
                    return @string;
                }
                //角ごてのチャンバやダクトは切欠きにも対応する
                string text8 = "\\";
                string text9 = "\\";
                string text10 = "\\";
                string text11 = "\\";
                string text12 = EntityType + text11 + WidthSize;
                string text13 = text12 + text10;
                string text14 = text13 + HeightSize;
                string text15 = text14 + text9;
                string text16 = text15 + DepthSize;
                string text17 = text16 + text8;
                // The notch flag is appended as the bool's text, so notched and plain metal boxes
                // of equal size get different keys.
                @string = text17 + this.IsNotch;
                GC.KeepAlive(this);
                return @string;
            }
            //ユニットは系統名も含めて選択する
            string text18 = "\\";
            string text19 = "\\";
            string text20 = "\\";
            string text21 = "\\";
            string text22 = PartsID.FullID + text21 + UnitName;
            string text23 = text22 + text20;
            string text24 = text23 + WidthSize;
            string text25 = text24 + text19;
            string text26 = text25 + HeightSize;
            string text27 = text26 + text18;
            @string = text27 + DepthSize;
            GC.KeepAlive(this);
            return @string;
        }

        /// <summary>
        /// 検索ポイント集合を作成
        /// </summary>
        /// <param name="drawingSurface">作図面</param>
        /// <returns>検索ポイント集合を返す</returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            //平面図以外の場合
            if (drawingSurface.Type != DrawingSurfaceType.PLAN)
            {
                // Only plan surfaces get points. Other surfaces return null without consulting the
                // base class.
                GC.KeepAlive(this);
                return null;
            }

            // The base result may be null, in which case an empty set is created further down.
            SearchPoints searchPoints = base.CreateSearchPoints(drawingSurface);

            //Rev20150928 配管接続ダクトは配管の設計記号ポイント作成を行わない
            if (IsDesignSymbol() && !CanExtendChainedItem(drawingSurface))
            {
                if (IsElBox())
                {
                    AddDesignSymbolPortSearchPoints(searchPoints, drawingSurface, true, false);
                }
            }

            if (canSingleDepiction(drawingSurface))
            {
                if (IsShowSingleMark())
                {
                    // When the single mark is shown, only the base points are returned, possibly
                    // null, and none of the box points below are added.
                    return searchPoints;
                }
            }

            if (searchPoints == null)
            {
                searchPoints = new SearchPoints();
            }

            // Every point below comes from this connectable box.
            Box connBox = GetConnectableBox();

            string purInfo = null;
            // The purpose type labels the connect points; it stays null when there is no purpose.
            Purpose purpose = GetPurpose();
            if (purpose != null)
            {
                purInfo = purpose.PurposeType;
            }

            string[] plannerListEdge = {
									"CenterPointOfUpper", 
									"CenterPointOfLower", 
									"CenterPointOfFront", 
									"CenterPointOfLeft",
									"CenterPointOfBack", 
									"CenterPointOfRight"
								   };
            //ルーバー接続の点を追加
            int louverCnt = 1;
            // Plane indices 0 to 5 pair with the names above by position, so the name order must
            // follow get_Plane's index order.
            for (int i = 0; i < 6; ++i)
            {
                // For refrigerant headers and split controllers, plane 4 gets no centre point. It
                // gets the points from GetCenterPointArray(ConnectCount) instead, named
                // ConnectPoint(1), ConnectPoint(2) and so on in list order.
                if (i == 4 && (IsRefrigerantHeader() || IsSplitController()))
                {
                    //室外機本体の底を中央点に割り当てない
                    PointArray edgeList = connBox.get_Plane(4).GetCenterPointArray(ConnectCount);

                    if (edgeList != null && edgeList.Count > 0)
                    {
                        for (int k = 0; k < edgeList.Count; ++k)
                        {
                            var cp = edgeList[k];
                            //接続ポイントを追加する
                            searchPoints.AddConnectPoint("ConnectPoint" + "(" + (k + 1) + ")", purInfo, true, cp, drawingSurface);
                        }

                    }
                }
                else
                {
                    searchPoints.AddPoint(plannerListEdge[i], connBox.get_Plane(i).Center, drawingSurface);
                }


                if (IsSplitController())
                {
                    // Split controllers also get a connect point on planes 3 and 5, raised a third
                    // of HeightSize along YVector. Loop order names plane 3's point
                    // ConnectPoint(D1) and plane 5's ConnectPoint(D2).
                    if (i == 3 || i == 5)
                    {
                        //接続ポイント追加
                        Point offsetDepth = YVector * HeightSize / 3;
                        Point p1 = connBox.get_Plane(i).Center + offsetDepth;
                        searchPoints.AddConnectPoint("ConnectPoint" + "(D" + louverCnt + ")", purInfo, true, p1, drawingSurface);
                        louverCnt++;
                    }
                }
            }

            string[] plannerListChamferPoint = {
										"RightTopPointOfChamberLower",
										"LeftTopPointOfChamberLower",
										"LeftBottomPointOfChamberLower",
										"RightBottomPointOfChamberLower",
										"RightTopPointOfChamberUpper",
										"LeftTopPointOfChamberUpper",
										"LeftBottomPointOfChamberUpper",
										"RightBottomPointOfChamberUpper"
									  };
            // The eight corners are named by get_Edge index, so the name order must follow that
            // index order.
            for (int i = 0; i < 8; ++i)
            {
                Point p = connBox.get_Edge(i);
                searchPoints.AddPoint(plannerListChamferPoint[i], p, drawingSurface);
            }

            if (IsConnectingDuct())
            {
                Box boxTemp = connBox;
                // The working box is shifted by half the width difference along its Vector and set
                // to WidthSize2. For example, W 400 and W2 200 shift it 100 along Vector before
                // plane 1's centre is taken.
                double eeta = (WidthSize - WidthSize2) * 0.5;

                Point moveVect = boxTemp.Vector * eeta;
                boxTemp.Center += moveVect;

                boxTemp.Width = WidthSize2;
                Rectangle rect = boxTemp.get_Plane(1);
                searchPoints.AddPoint("CenterPointConnectingDuct", rect.Center, drawingSurface);

            }

            string[] plannerListPlaneCenter = {
										"CenterLineOfUpper", 
										"CenterLineOfLower",
										"CenterLineOfFront", 
										"CenterLineOfLeft", 
										"CenterLineOfBack", 
										"CenterLineOfRight"
							   };

            for (int i = 0; i < 6; ++i)
            {
                Point p1 = connBox.get_Plane(i).get_EdgeLine(3).Middle;
                Point p2 = connBox.get_Plane(i).get_EdgeLine(1).Middle;
                Line solidLine = new Line(p2, p1);
                searchPoints.AddOnLine(plannerListPlaneCenter[i], solidLine, drawingSurface);
            }

            string[] plannerListVerticalPlaneCenter = {
										"CenterLineOfVerticalUpper", 
										"CenterLineOfVerticalLower",
										"CenterLineOfVerticalFront", 
										"CenterLineOfVerticalLeft", 
										"CenterLineOfVerticalBack", 
										"CenterLineOfVerticalRight"
							   };

            for (int i = 0; i < 6; ++i)
            {
                Point p1 = connBox.get_Plane(i).get_EdgeLine(2).Middle;
                Point p2 = connBox.get_Plane(i).get_EdgeLine(0).Middle;

                Line solidLine = new Line(p2, p1);
                searchPoints.AddOnLine(plannerListVerticalPlaneCenter[i], solidLine, drawingSurface);
            }

            //欠ある場合切欠きポイント計算
            if (IsNotch)
            {
                Line[] ls = new Line[2];

                //下がある場合
                ls[0] = GetNotchLine_BoxChamberWithNotch(true);

                //上がある場合
                ls[1] = GetNotchLine_BoxChamberWithNotch(false);

                // Names run NotchS1PointOfBoxChamber1/2 for the lower line and NotchS2...1/2 for
                // the upper, with the start point always added before the end point.
                for (int i = 0; i < ls.Length; ++i)
                {
                    string ns = string.Format("NotchS{0}PointOfBoxChamber", i + 1);

                    //ここの順番に意味がある。
                    searchPoints.AddPoint(ns + "1", ls[i].S, drawingSurface);
                    searchPoints.AddPoint(ns + "2", ls[i].E, drawingSurface);
                }


            }
            GC.KeepAlive(this);
            return searchPoints;
        }


        /// <summary>
        /// 配置確認用の受け取りボックスの面内面線点算出
        /// </summary>
        /// <param name="viewport">作図正面</param>
        /// <param name="alignmentKey">受け取る面内面線点キー</param>
        /// <param name="alignmentHeight">受け取りボックス算出高さ列挙タイプ</param>
        /// <returns>面内面線点配列</returns>
        public override SpotCreateAlignmentItem[] GetAlignmentItems(
                                                   Viewport viewport, 
                                                   string alignmentKey,
                                                   SpotCreateAlignmentHeights alignmentHeight)
        {
            // Design symbols use the base alignment points unchanged.
            if (IsDesignSymbol()) return base.GetAlignmentItems(viewport, alignmentKey, alignmentHeight);

            var arr = new SpotCreateAlignmentItems();

            //------------------- 配管接続ダクト専用 ----------------
            if (IsConnectingDuct())
            {
                // Chained item 1 is read without a null check.
                ChainedItem chItem = GetChainedItem(1);

                //ダクトが平面に沿ってたら、天井だけ使用しない
                bool isParallel = false;
                var _vectZ = Point.ZVector;
                // isNotPlane takes IsParallel's result against the Z axis, and isParallel the
                // value it writes back. In that case, ceiling height skips the narrowing unless
                // isParallel is set, and floor height skips it when isParallel is set.
                var isNotPlane = chItem.Vector.IsParallel(_vectZ, ref isParallel);

                var connBox = GetConnectableBox();

                bool skipCalc = false;
                if (isNotPlane)
                {
                    if (alignmentHeight == SpotCreateAlignmentHeights.CeilHeight)
                    {
                        skipCalc = !isParallel;
                    }
                    else if (alignmentHeight == SpotCreateAlignmentHeights.FloorHeight)
                    {
                        skipCalc = isParallel;
                    }
                }

                if (!skipCalc)
                {
                    // For example, W 400 and W2 200 give -200, so the box centre is set to
                    // PartsAlignmentInfo.Point moved -100 along the chained vector, with width
                    // 200.
                    var offsetValue = WidthSize2 - WidthSize;
                    var moveVect = chItem.Vector * offsetValue / 2;

                    connBox.Center = base.PartsAlignmentInfo.Point + moveVect;
                    connBox.Width = WidthSize2;
                }

                // Nine points are recorded in a fixed order: the centre, then corners and edge
                // midpoints alternating around the rectangle.
                var rect = GetAlignmentHeightRectangle(connBox, alignmentHeight);

                arr.AddItem(0, rect.Center); //面内の中心点を記録
                arr.AddItem(0, rect.get_Edge(0)); //１隅点を記録
                arr.AddItem(0, rect.Top); //１辺(上)中点を記録
                arr.AddItem(0, rect.get_Edge(1)); //２隅点を記録
                arr.AddItem(0, rect.Left); //２辺(左)中点を記録
                arr.AddItem(0, rect.get_Edge(2)); 　//３隅点を記録
                arr.AddItem(0, rect.Bottom); //３辺(下)中点を記録
                arr.AddItem(0, rect.get_Edge(3)); //４隅点を記録
                arr.AddItem(0, rect.Right); //４辺(右)中点を記録

                if (isNotPlane)
                {
                    // The chained item's centre line is projected onto the rectangle's plane to
                    // get one more point.
                    var cntPoint = Plane.Project(rect.Center, rect.Normal, chItem.Point, chItem.Vector);
                    arr.AddItem(0, cntPoint); //芯線中心点も記録
                }
                else
                {
                    // This branch changes the chained item's rect-duct normal through
                    // SetRectDuctNormal, so the call alters that item and does not only return
                    // points.
                    if (rect.Normal.IsParallel(chItem.Vector))
                    {
                        var unitV = chItem.Vector.UnitVectorXY();
                        var norm = chItem.Normal.UnitVectorXY();

                        var unitV1 = chItem.Vector.UnitVectorXY();

                        var vec_y = chItem.YVector;
                        var cos_y = vec_y.UnitVectorXY();

                        // Both values are absolute dot products of XY unit vectors. When YVector
                        // lines up more closely with the duct direction than Normal does, YVector
                        // becomes the normal.
                        var zcos = System.Math.Abs(norm.ComponentsOfVector(unitV));
                        var ycos = System.Math.Abs(cos_y.ComponentsOfVector(unitV1));

                        //Y軸平行であることが明らか場合
                        if (zcos < ycos)
                        {
                            //Y軸平行かどうかのベクトルに切り替える
                            chItem.SetRectDuctNormal(chItem.YVector);
                        }
                    }
                    else
                    {
                        var vec_y = chItem.YVector;
                        if (rect.Normal.IsParallel(vec_y))
                        {
                            //Y軸平行かどうかのベクトルに切り替える
                            chItem.SetRectDuctNormal(chItem.YVector);
                        }
                    }

                    var cntPoint = chItem.Point;
                    // At ceiling or floor height, the point moves half of Size.Value2 along
                    // Normal. The sign flips to -0.5 when Normal.Z is 0 or more at floor height,
                    // or below 0 at ceiling height; for example, Value2 200 gives ±100.
                    var yoffset = 0.5;
                    if ((alignmentHeight == SpotCreateAlignmentHeights.CeilHeight) ||
                        (alignmentHeight == SpotCreateAlignmentHeights.FloorHeight))
                    {
                        var z = chItem.Normal.Z;

                        //床設置のダクトで上で置くとこ、反対に天井設置のダクトを下で置くとこ
                        if ((z >= 0 && alignmentHeight == SpotCreateAlignmentHeights.FloorHeight) ||
                            (z < 0 && alignmentHeight == SpotCreateAlignmentHeights.CeilHeight))
                        {
                            //逆に設置位置変換
                            yoffset = -0.5;
                        }

                        var moveVectTriple = chItem.Normal * chItem.Size.Value2 * yoffset; //高さを考慮した平面生成点トリプル
                        cntPoint += moveVectTriple;
                    }

                    arr.AddItem(0, cntPoint); //芯線中心点も記録

                    //芯線からダクト幅の半分ずらしたポイントを追加する
                    var maxCenter = chItem.YVector * chItem.Size.Value1 * 0.5;
                    var plusPoint = cntPoint + maxCenter; //高さを考慮した平面生成点プラス

                    arr.AddItem(0, plusPoint); //芯線中心点も記録

                    //角じゃなくて中心からの対角にしないと、U形になってしまい最大値としては目的を満たさない
                    var maxCenterInverse = chItem.YVector * chItem.Size.Value1 * 0.5;
                    var minusPoint = cntPoint - maxCenterInverse; //高さを考慮した平面生成点マイナス

                    arr.AddItem(0, minusPoint); //芯線中心点も記録
                }
            } //区分ダクト用終了
            else
            {
                //-------------------
                var rectTop = GetAlignmentHeightRectangle(alignmentHeight);

                arr.AddItem(0, rectTop.Center); //面内の中心点を記録
                arr.AddItem(0, rectTop.get_Edge(0)); //１隅点を記録
                arr.AddItem(0, rectTop.Top); //１辺(上)中点を記録
                arr.AddItem(0, rectTop.get_Edge(1)); //２隅点を記録
                arr.AddItem(0, rectTop.Left); //２辺(左)中点を記録
                arr.AddItem(0, rectTop.get_Edge(2)); 　//３隅点を記録
                arr.AddItem(0, rectTop.Bottom); //３辺(下)中点を記録
                arr.AddItem(0, rectTop.get_Edge(3)); //４隅点を記録
                arr.AddItem(0, rectTop.Right); //４辺(右)中点を記録
            }

            // Every item is added under index 0.
            var items = arr.ToArray();
            GC.KeepAlive(this);
            return items;
        }
        //-----------------
        /// <summary>
        /// 基準高さ算出
        /// </summary>
        /// <param name="heightBase">高さ基準タイプ</param>
        /// <param name="height">高さ</param>
        /// <returns>算出高さ</returns>
        public override double GetBaseHeight(int heightBase, double height)
        {
            double ceilHeight = height;

            // Design symbols use the base conversion. For non-symbols, any heightBase not listed
            // below returns height unchanged.
            if (IsDesignSymbol()) return base.GetBaseHeight(heightBase, height);

            // Each case returns BasePoint.Z + height minus the Z of a reference rectangle's
            // centre; for example, 2500 + 100 - 2400 = 200. BOTTOM, TOP and UP_FLOOR use
            // FloorHeight, the two UNIT_BOX_OFFSET cases use CeilHeight, and CEILING uses
            // CenterHeight.
            switch (heightBase)
            {
                case (int)HeightBaseTypes.BOTTOM:

                    Point startPoint = BasePoint;
                    Rectangle plane = GetAlignmentHeightRectangle(SpotCreateAlignmentHeights.FloorHeight);
                    ceilHeight = startPoint.Z + height - plane.Center.Z;
                    break;

                case (int)HeightBaseTypes.BOTTOM_WITH_UNIT_BOX_OFFSET:
                    Point startPoint1 = BasePoint;
                    Rectangle plane1 = GetAlignmentHeightRectangle(SpotCreateAlignmentHeights.CeilHeight);
                    ceilHeight = startPoint1.Z + height - plane1.Center.Z;
                    break;

                case (int)HeightBaseTypes.CEILING:
                    Point startPoint2 = BasePoint;
                    Rectangle plane2 = GetAlignmentHeightRectangle(SpotCreateAlignmentHeights.CenterHeight);
                    ceilHeight = startPoint2.Z + height - plane2.Center.Z;
                    break;

                case (int)HeightBaseTypes.TOP:
                    Point startPoint3 = BasePoint;
                    Rectangle plane3 = GetAlignmentHeightRectangle(SpotCreateAlignmentHeights.FloorHeight);
                    ceilHeight = startPoint3.Z + height - plane3.Center.Z;
                    break;

                case (int)HeightBaseTypes.TOP_WITH_UNIT_BOX_OFFSET:
                    Point startPoint4 = BasePoint;
                    Rectangle plane4 = GetAlignmentHeightRectangle(SpotCreateAlignmentHeights.CeilHeight);
                    ceilHeight = startPoint4.Z + height - plane4.Center.Z;
                    break;

                case (int)HeightBaseTypes.UP_FLOOR:
                    Point startPoint5 = BasePoint;
                    Rectangle plane5 = GetAlignmentHeightRectangle(SpotCreateAlignmentHeights.FloorHeight);
                    ceilHeight = startPoint5.Z + height - plane5.Center.Z;
                    break;
            }

            return ceilHeight;
        }


    }
}
