/*
 * Holds the parts of the pipe route entity that decide its kind, its unit weight, how it is
 * redrawn after a property edit, and its share of a static pressure calculation. Weight comes from
 * an explicit property, then from custom-size or standard weight settings, and adds cable weight
 * for electrical routes. The static pressure method walks the container node graph around this
 * pipe. It appends up to three results in flow order: a sudden contraction from a chamber before
 * it, its own bent-length friction, and a sudden expansion into a chamber after it. Drawing
 * helpers decide whether an end seen straight along the view axis is painted, by walking to the
 * next drawn neighbour.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 配管の (管路の)
    /// </summary>
    public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
    {



        #region プロパティ

        #region 共通

        /// <summary>
        /// Weight per metre, resolved in a fixed priority order. An explicit unit-weight property
        /// wins outright. Next, when custom sizes are enabled for the full parts ID, the weight is
        /// derived from the size. Otherwise the standard weight settings are looked up by route
        /// kind, with the property value passed as the fallback. Every unmatched case ends in 0.
        /// </summary>
        public override double UnitWeight
        {
            get
            {
                if (ContainsPropertyDatas("単位重量"))
                {
                    return StringConvert.ToDouble(GetPropertyValue("単位重量"));
                }

                // In the custom-size branch, a route that is neither duct nor electric falls
                // through to the final return 0.
                if (WeightSettings.EnabledCustomSize(PartsID.FullID))
                {
                    //重量
                    if (this.Size == null)
                    {
                        return 0;
                    }
                    if (this.IsDuct())
                    {
                        //管厚
                        var thickness = GetDuctThickness();
                        // 生産集中詳細設定からデフォルト値を取得(直径 mm)
                        var defaultUnit = Application.CustomSizeDefaultWeightSettings.GetDuctWeight(PartsID.FolderFullID, thickness, 0);
                        //(kg/m)
                        var unitWeight = Application.WeightSettings.GetDuctWeight(PartsID.FolderFullID, thickness, defaultUnit);

                        // Only pipe-type sizes (using Width) and circle-duct sizes (using
                        // Diameter) set a diameter. Any other duct shape keeps 0, so its computed
                        // weight is 0.
                        var diameter = 0.0;
                        if (this.Size.IsPipeType())
                        {
                            diameter = this.Size.Width;
                        }
                        else if (this.Size.IsCircleDuctType())
                        {
                            diameter = this.Size.Diameter;
                        }

                        // Diameter times π is the circumference, which is scaled by unitWeight and
                        // divided by MaxPaperMarkSize. For example, diameter 100 gives about
                        // 314.16 × unitWeight / MaxPaperMarkSize.
                        var weight = diameter * System.Math.PI / MaxPaperMarkSize * unitWeight;

                        return weight;
                    }
                    else if (this.IsElectric())
                    {
                        //本数サイズ
                        var thickness = this.Size.Value1;

                        // 生産集中詳細設定からデフォルト値を取得(サイズ)
                        var defaultUnit = Application.CustomSizeDefaultWeightSettings.GetElectricWeight(PartsID.FolderFullID, thickness, 0);
                        //(kg/m)
                        var unitWeight = Application.WeightSettings.GetElectricWeight(PartsID.FolderFullID, thickness, defaultUnit);

                        // Electrical routes add the cables they carry to the conduit weight, which
                        // is looked up with Size.Value1 as the size key.
                        return GetMyCablesWeight() + unitWeight;
                    }
                }
                else
                {
                    // In the standard branch the checks run in order: pipe, duct, electrical pipe,
                    // cable wiring pipe. The first match returns, and the duct lookup passes -1
                    // where the custom branch passes a thickness.
                    if (IsPipe()) return Application.WeightSettings.GetPipeWeight(PartsID.FullID, StringConvert.ToDouble(GetPropertyValue("単位重量")));

                    if (IsDuct()) return Application.WeightSettings.GetDuctWeight(PartsID.FullID, -1, StringConvert.ToDouble(GetPropertyValue("単位重量")));

                    if (IsElPipe())
                    {
                        // When the parts ID maps to an earlier, no-longer-used ID, that earlier ID
                        // is used for the weight lookup. Otherwise the current full ID is used.
                        var beforePartsID = PartsID.GetElPipeNonUseToNewPartsID();
                        if (beforePartsID == null)
                            return GetMyCablesWeight() + Application.WeightSettings.GetElectricWeight(PartsID.FullID, -1, StringConvert.ToDouble(GetPropertyValue("単位重量")));//ケーブル単位重量を前提に実装しています。
                        else
                            return GetMyCablesWeight() + Application.WeightSettings.GetElectricWeight(beforePartsID.FullID, -1, StringConvert.ToDouble(GetPropertyValue("単位重量")));//ケーブル単位重量を前提に実装しています。
                    }
                    if (IsElCablePipe()) return GetCableWiringMaterialUnitWeight();
                }
                return 0;
            }
        }

        #endregion

        #region Is



        /// <summary>
        /// 配管のパーツかどうか
        /// </summary>
        public override bool IsRoute() { return true; }

        /// <summary>
        /// ネックかどうか
        /// </summary>
        public override bool IsNeck() { return EntityTypeName == TypeManager.Pipe.Neck; }

        /// <summary>
        /// フレキシブルダクトかどうか
        /// </summary>
        public override bool IsFlexibleDuct() { return EntityTypeName == TypeManager.Pipe.FlexibleDuct; }

        /// <summary>
        /// フレキシブル配管かどうか
        /// </summary>
        public override bool IsFlexiblePipe() { return EntityTypeName == TypeManager.Pipe.FlexiblePipe; }

        /// <summary>
        /// 冷媒配管かどうか
        /// </summary>
        public override bool IsRefrigerantPipe() { return EntityTypeName == TypeManager.Pipe.RefrigerantPipe; }

        /// <summary>
        /// 被覆冷媒配管かどうか
        /// </summary>
        public override bool IsCopperRefrigerantPipe()
        {
            // Decided from the size category alone, not from EntityTypeName as the neighbouring
            // checks are.
            return this.Size.IsCopperRefrigerantPipeCategory();
        }

        /// <summary>
        /// 円ダクトかどうか
        /// </summary>
        public override bool IsCircleDuct() { return EntityTypeName == TypeManager.Pipe.CircleDuct; }

        /// <summary>
        /// 配管ダクトかどうか
        /// </summary>
        public override bool IsPipeDuct() { return EntityTypeName == TypeManager.Pipe.PipeDuct; }

        /// <summary>
        /// 段ボールダクトかどうか
        /// </summary>
        public override bool IsPolygonCardboardDuct() { return EntityTypeName == TypeManager.Pipe.PolygonCardboardDuct; }

        /// <summary>
        /// ジョイントのバーブラインの色変更可能かどうか
        /// </summary>
        public override bool IsJointBarbPenWidth(string key)
        {
            // Only keys starting with "Barb_" or "Barb2_" qualify. For example, "Barb_1" passes
            // this test, while "Line_1" returns false at once.
            if (!key.StartsWith("Barb_") && !key.StartsWith("Barb2_"))
                return false;

            // With no purpose assigned, barb keys are always allowed. A purpose whose joint mark
            // subset is the sewage value blocks them.
            var purpose = GetPurpose();
            if (purpose == null)
                return true;

            if (purpose.JointMarkSubSet == "汚水")
                return false;

            return true;
        }
        #endregion

        #region 上書き

        /// <summary>
        /// ContainerNodeの形状計算姿勢を取得する
        /// </summary>
        public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
        {
            // The base class result is kept unless it is RemakeUnconditional. Only that most
            // general flag is narrowed here to a cheaper rebuild for the recognised property
            // names.
            ContainerNode.WorkFlag workFlag = base.GetContainerNodeWorkFlag(name);
            if (workFlag != ContainerNode.WorkFlag.RemakeUnconditional)
            {
                return workFlag;
            }

            // Any name found in the size table, or the pipe size itself, needs only a size
            // rebuild.
            if (name == "PipeSize" || Application.SizeTable.ContainsPropertyName(name))
            {
                workFlag = ContainerNode.WorkFlag.RemakeSize;
            }
            else if (name == PlacingEditForm.PropertyNameBottomHeight
                     || name == PlacingEditForm.PropertyNameTopHeight
                     || name == PlacingEditForm.PropertyNameTopHeightWithInsulation
                     || name == PlacingEditForm.PropertyNameBottomHeightWithInsulation
                     || name == PlacingEditForm.PropertyNameHeight1
                     || name == PlacingEditForm.PropertyNameHeight2
                     || name == PlacingEditForm.PropertyNameTopHeight1
                     || name == PlacingEditForm.PropertyNameTopHeight2
                     || name == PlacingEditForm.PropertyNameBottomHeight1
                     || name == PlacingEditForm.PropertyNameBottomHeight2
                     || name == PlacingEditForm.PropertyNameTopHeight1WithInsulation
                     || name == PlacingEditForm.PropertyNameTopHeight2WithInsulation
                     || name == PlacingEditForm.PropertyNameBottomHeight1WithInsulation
                     || name == PlacingEditForm.PropertyNameBottomHeight2WithInsulation
                     || name == PlacingEditForm.PropertyNameHeight1_Flow
                     || name == PlacingEditForm.PropertyNameHeight2_Flow
                     || name == PlacingEditForm.PropertyNameTopHeight1_Flow
                     || name == PlacingEditForm.PropertyNameTopHeight2_Flow
                     || name == PlacingEditForm.PropertyNameBottomHeight1_Flow
                     || name == PlacingEditForm.PropertyNameBottomHeight2_Flow
                     || name == PlacingEditForm.PropertyNameTopHeight1WithInsulation_Flow
                     || name == PlacingEditForm.PropertyNameTopHeight2WithInsulation_Flow
                     || name == PlacingEditForm.PropertyNameBottomHeight1WithInsulation_Flow
                     || name == PlacingEditForm.PropertyNameBottomHeight2WithInsulation_Flow
                    )
            {
                // Height edits normally rebuild points only. If either end joint (item 1 or 2) is
                // a cell-connect type, the unconditional rebuild is kept, because moving the end
                // height can affect the connected cell.
                if (GetItem(1) != null && GetItem(1).IsCellConnectType() || GetItem(2) != null && GetItem(2).IsCellConnectType())
                    workFlag = ContainerNode.WorkFlag.RemakeUnconditional;
                else
                    workFlag = ContainerNode.WorkFlag.RemakePoint;
            }
            else if (this.IsNewhope() && (name == "InsulationThickness" || name == "AutoInsulation" || name == "Insulation" || name == "InsulationDisp"))
            {
                // Insulation changes need a full Remake only when IsNewhope holds. Otherwise they
                // keep the unconditional flag.
                workFlag = ContainerNode.WorkFlag.Remake;
            }
            else if (name == TypeManager.Pipe.Parameter.RefrigerantSize)
            {
                workFlag = ContainerNode.WorkFlag.RemakeSize;
            }
            else if (name == DrawingConstant.PropertyNameFakedLengthRealLines)
            {
                // The faked-length display property needs no geometry rebuild at all.
                workFlag = ContainerNode.WorkFlag.None;
            }
            return workFlag;
        }

        /// <summary>
        /// Returns false for flow display, every height variant, slope, section mark and
        /// single-scale names. Every other parameter name returns true.
        /// </summary>
        public override bool IsBendRouteParameter(string parameter)
        {
            if (parameter == PlacingEditForm.PropertyNameFlowDisp || parameter == PlacingEditForm.PropertyNameHeight
                || parameter == PlacingEditForm.PropertyNameTopHeight || parameter == PlacingEditForm.PropertyNameBottomHeight
                || parameter == PlacingEditForm.PropertyNameTopHeightWithInsulation || parameter == PlacingEditForm.PropertyNameBottomHeightWithInsulation
                || parameter == PlacingEditForm.PropertyNameHeight1 || parameter == PlacingEditForm.PropertyNameHeight2
                || parameter == PlacingEditForm.PropertyNameTopHeight1 || parameter == PlacingEditForm.PropertyNameTopHeight2
                || parameter == PlacingEditForm.PropertyNameBottomHeight1 || parameter == PlacingEditForm.PropertyNameBottomHeight2
                || parameter == PlacingEditForm.PropertyNameTopHeight1WithInsulation || parameter == PlacingEditForm.PropertyNameTopHeight2WithInsulation
                || parameter == PlacingEditForm.PropertyNameBottomHeight1WithInsulation || parameter == PlacingEditForm.PropertyNameBottomHeight2WithInsulation
                || parameter == PlacingEditForm.PropertyNameSlope || parameter == PlacingEditForm.PropertyNameSlope_Duct
                || parameter == PlacingEditForm.PropertyNameShowSectionMark || parameter == PlacingEditForm.PropertyNameSingleScale)
                return false;
            return true;
        }

        public override bool IsQuestionParts()
        {
            // A pipe missing either end joint is always treated as questionable. A complete pipe
            // passes only when its parts item has child parts or non-empty property data.
            if (items[1] == null || items[2] == null)
                return true;

            var partsItem = GetPartsItem();
            if (partsItem != null)
            {
                if (partsItem.Parts.Count > 0 || !partsItem.IsEmptyPropertyDatas())
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Finds the expand point nearest the picked point along the pipe. The work is done in
        /// paper coordinates, so the projection matches what the user sees.
        /// </summary>
        public override ExpandRouteInfo GetExpandRouteInfo(Point selectPoint, Viewport viewport)
        {
            var info = GetExpandRouteInfo();

            if (items[1] != null && items[2] != null)
            {
                //変換行列を作成
                Matrix inverseMatrix = viewport.ToPaperMatrix;

                Point p1 = items[1].Point * inverseMatrix; //paper
                Point p2 = items[2].Point * inverseMatrix; //paper
                Point psel = selectPoint * inverseMatrix; //paper

                // When both ends coincide on paper, the pipe is seen end-on and projection is
                // undefined, so the first end is used.
                if (p1.IsNearXY(p2)) //paperXY軸上が重なっているとき
                {
                    info.Point = p1;
                }
                else
                {
                    // The projection is clamped to the segment by snapping to the nearer end. For
                    // example, with p1=(0,0), p2=(10,0) and a pick at (15,3), the projection
                    // (15,0) lies off the segment. It is 15 from p1 and 5 from p2, so p2 is
                    // chosen.
                    info.Point = Line.ProjectXY(p1, p2, psel);
                    if (!Line.IsOnLineXY(p1, p2, info.Point)) //投影点がp1p2線分上に無い
                    {
                        if (info.Point.DistanceXY(p1) < info.Point.DistanceXY(p2))
                        {
                            info.Point = p1;
                        }
                        else
                        {
                            info.Point = p2;
                        }
                    }
                }

                //変換行列で戻す
                info.Point *= viewport.ToModelMatrix;
            }

            return info;
        }

        /// <summary>
        /// ExpandInfoを取得します。
        /// </summary>
        public override ExpandRouteInfo GetExpandRouteInfo()
        {
            // W is the drawn outer size and H is forced to 0. L is the 3D distance between the two
            // end joints: ends at (0,0,0) and (3,4,0) give L = 5. L keeps the base value when an
            // end is missing.
            var info = base.GetExpandRouteInfo();

            info.W = GetDrawOutSize();
            info.H = 0;

            if (items[1] != null && items[2] != null)
            {
                var v = items[1].Point - items[2].Point;
                info.L = v.Length();
            }
            return info;
        }
        #endregion

        /// <summary>
        /// Maps flow property names to joint numbers. Normally flow enters at 1 and leaves at 2,
        /// and a purpose whose flow is reversed swaps them. Unknown names, and flow names when no
        /// Purpose entity is found (treated as not reversed), follow these rules; other names
        /// return 0.
        /// </summary>
        public override short GetExternalReferencePointNo(string propertyName)
        {
            var isPurposeReverse = false;
            if (FindEntity(PurposeID) is Purpose purpose)
                isPurposeReverse = purpose.IsFlowReverse();

            if (CommonString.PropertyNameFlowOutPoint == propertyName)
            {
                if (isPurposeReverse)
                    return 1;
                return 2;
            }

            if (CommonString.PropertyNameFlowInPoint == propertyName)
            {
                if (isPurposeReverse)
                    return 2;
                return 1;
            }
            return 0;
        }

        public override bool CanHideAreas()
        {
            return true;
        }
        public override void SetHideMarkHide(bool hide)
        {
            HideMarkHide = hide;
        }

        public override bool IsAutoInterpolateMark()
        {
            return true;
        }

        public override bool CanPurposeMarkPoints()
        {
            return true;
        }
        #endregion

        #region メソッド

        #region Is

        /// <summary>
        /// フレキシブルダクト・配管かどうか
        /// </summary>
        public bool IsBendRoute()
        {
            // Despite its summary, this tests the neighbouring nodes on ports 1 and 2 of this
            // pipe's container node. It returns true if either neighbour's movement is flexible.
            var thisNode = GetContainerNode();
            var bunki1Node = GetBunkiNode(1, thisNode);
            if (bunki1Node != null)
            {
                if(bunki1Node.Movement.IsFlexible())
                    return true;
            }
            var bunki2Node = GetBunkiNode(2, thisNode);
            if (bunki2Node != null)
            {
                if (bunki2Node.Movement.IsFlexible())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 曲がり形状で描くかどうか
        /// S(F)かどうか
        /// </summary>
        public bool IsShapeFlexible()
        {
            // Exact, case-sensitive comparison with the shape type string.
            const string shapeType = "S(F)";
            if (PartsShapeType == shapeType)
                return true;
            return false;
        }
        #endregion

        #region 静圧計



        public override double GetPaperHideMarkSize(IDrawingSurface drawingSurface)
        {
            // The hidden mark is drawn at the normal paper mark size scaled by HideMarkScale.
            return GetPaperMarkSize(drawingSurface) * HideMarkScale;
        }

        /// <summary>
        /// 静圧計算の結果を取得します。
        /// 次のノードへの抵抗を設定します。
        /// </summary>
        public override bool GetStaticPressureResults(ContainerNode node, ContainerNode beforeNode, ContainerNode nextNode, bool reverseFlow, StaticPressureResults results)
        {
            // Base results are filled first, then the object type is overwritten as a route.
            base.GetStaticPressureResults(node, beforeNode, nextNode, reverseFlow, results);
            results.ObjectType = StaticPressureResults.ObjectTypes.Route;

            // baseNode starts as this node. When this pipe is one segment of a bent route, it is
            // moved to that route's far end, so that the expansion check below looks past the
            // whole bent run.
            var baseNode = node;
            //集合部の局所抵抗の自身の継続により、本体の無い局所抵抗を追加する場合がある。
            //局所抵抗の前後ノードでは、t管ノードと自身ノードの計算を不正に継続する場合がある。
            {
                Container container = null;
                if (ContainerID > 0)
                {
                    container = FindEntity(ContainerID) as Container;
                }

                if (container != null)
                {
                    var bendRouteNodes = container.GetBendRouteNodes(this);
                    // Applies only when the container reports more than one bent-route node and
                    // nextNode is one of them, meaning the flow continues inside the same bent
                    // run.
                    if (bendRouteNodes != null && bendRouteNodes.Count > 1 && bendRouteNodes.Contains(nextNode)) //自身の継続局所抵抗ノードをもつ
                    {
                        //手前側測配管追加が必要か
                        if (reverseFlow)
                        {
                            // For reversed flow the node order is flipped first, so the last
                            // element is always the downstream end.
                            bendRouteNodes.Reverse();
                        }

                        baseNode = bendRouteNodes[bendRouteNodes.Count - 1];//basenode:最後の局所配管ノード
                        // The real next node is found from the last bent node, looking away from
                        // the second-to-last. This step needs at least two nodes, which the Count
                        // > 1 check guarantees.
                        nextNode = baseNode.GetNodeToBranchingNodeOfOtherNodeSide(bendRouteNodes[bendRouteNodes.Count - 2]);
                    }
                }
            }

            //前ノードの局所抵抗 急縮小 
            if (beforeNode != null && beforeNode.GetMainNode().Movement.IsJunction())
            {
                // A contraction is only reported when the upstream junction is a Chamber that does
                // not set the no-sudden flag. Other junction types are skipped.
                var beforeNodeMainNode = FindEntity(beforeNode.GetMainNode().ID) as Chamber;
                if (beforeNodeMainNode != null && !beforeNodeMainNode.IsStaticPressureSilentBoxNoSudden()) //急縮小が設定されているもの、消音チャンバーを除く
                {
                    ValleLia.Tools.StaticPressureResult result;
                    // The port through which the previous node connects selects which end joint of
                    // this pipe meets the chamber panel.
                    var beforeBranchIndex = node.GetPortNo(beforeNode);
                    var hitPoint = GetItem((short)beforeBranchIndex);
                    if (hitPoint != null)
                    {
                        // チャンバーのパネルサイズ(mm)
                        double panelMinLength = 0;
                        double panelMaxLength = 0;
                        double beforeSectional = 0;  //(mm^2)
                        // If the panel size cannot be found, both lengths stay 0, so
                        // beforeSectional stays 0. The velocity and coefficient steps below then
                        // leave their values unset.
                        if (beforeNodeMainNode.GetPanelSize(hitPoint.Vector, beforeNodeMainNode.IsConnectingDuct(), ref panelMinLength, ref panelMaxLength))
                        {
                            beforeSectional = panelMaxLength * panelMinLength;
                        }

                        //パネルサイズとチャンバー接続ジョイントから急縮小の出力情報を得る。
                        var checkSubsetSizeArea = hitPoint.Size.Area;//(mm^2)
                        result = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);

                        //S形状の中心線(mm)
                        var pTmpList = GetStaticPressureResultRubberPointsForShapeTypeS(node, beforeNode, nextNode);
                        // When the S-shape helper returns at least two points, the first becomes
                        // the rubber start and the second the rubber end. With fewer points the
                        // defaults from CreatePressureResult remain.
                        if (pTmpList.Count >= 2)
                        {
                            var endPoint = pTmpList[0];
                            result.RubberS = endPoint;
                            var startPoint = pTmpList[1];
                            result.RubberE = startPoint;
                        }

                        result.ResultType = StaticPressureResult.ResultTypes.SiphonOrValve;
                        result.ObjectName = "急縮小";
                        result.WithBracketsSizeTextOnExcel = true;

                        //風速(m/s)＝風量(m3/h)/3600/面積(m2)
                        var useCircleSize = Application.Settings.GetBoolean("StaticSettings.Facility.Calculation.UseCircleSize", true);
                        // Velocity = air volume (m³/h) / 3600 / area (m²). With the setting on
                        // (the default), the panel is replaced by an equivalent circle: a 0.5 m
                        // diameter gives about 0.196 m², so 3600 m³/h gives about 5.09 m/s. With
                        // it off, the rectangle is used: 500×400 mm = 0.2 m², giving 5 m/s.
                        if (useCircleSize)
                        {
                            //チャンバ(mm)サイズから、直径なくても矩形面積 => 追加円面積 =＞ 追加円サイズ => 追加円断面積
                            var useSize = CalculationTables.GetCircleDuctSize(panelMinLength, panelMaxLength) * 0.001; //(m)
                            double section = useSize * useSize * 0.25 * System.Math.PI; //m2；
                            // A zero area leaves Velocity unset rather than dividing by zero.
                            if (section != 0)
                            {
                                result.Velocity = AirVolume / 3600.0 / section; //m2 / m3/h = s/m (m/s)
                            }
                        }
                        else
                        {
                            var section = beforeSectional * 0.000001; //mm2 => m2
                            if (section != 0)
                            {
                                result.Velocity = AirVolume / 3600.0 / section; //m2 / m3/h = s/m (m/s)
                            }
                        }

                        //関数圧損係数(急縮小)
                        {
                            var tableName = "CircleBoxDown";
                            var pressureLossCoefficientTable = Application.CalculationTables.GetPressureLossCoefficient(tableName);
                            if (pressureLossCoefficientTable != null && checkSubsetSizeArea != 0)
                            {
                                double pressureLossCoefficient = 0;
                                // The contraction coefficient is looked up at the nearest table
                                // entry for panel area / joint area. For example, 200000 mm² over
                                // 50000 mm² looks up ratio 4. A zero joint area, or a missing
                                // table, skips the lookup.
                                if (pressureLossCoefficientTable.GetNearValue(beforeSectional / checkSubsetSizeArea, ref pressureLossCoefficient))
                                {
                                    result.Coefficient = pressureLossCoefficient;
                                }
                            }
                        }

                        //情報にチャンバーのパネルサイズを使う
                        var tmpSizeJudgeText = beforeNodeMainNode.GetPanelSizeText(hitPoint.Vector, true);
                        // The remark is only added when the chamber returns non-empty panel size
                        // text.
                        if (!string.IsNullOrEmpty(tmpSizeJudgeText))
                        {
                            result.Remark = $"縮小前({tmpSizeJudgeText})";
                        }

                        results.Add(result);
                    }
                }
            }

            //局所（本体)
            if (!IsNeck() && !ValleLia.Math.Calc.IsNearZero(BendLengthCenterLines))
            {
                Box tBox = default(Box);
                if (this.Calc_GetBendBoundingBox(ref tBox))
                {
                    results.BoundingBox = tBox;
                }

                //自身計算
                var result = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);

                //S形状の中心線(mm)
                if (node.GetPortNo(beforeNode) != 1)
                {
                    var point = this.BendCenterEndPoint;
                    result.RubberS = point;
                    var point2 = this.BendCenterStartPoint;
                    result.RubberE = point2;
                }
                else
                {
                    var point = this.BendCenterStartPoint;
                    result.RubberS = point;
                    var point2 = this.BendCenterEndPoint;
                    result.RubberE = point2;
                }

                result.ResultType = StaticPressureResult.ResultTypes.BentPipe;

                if (EntityTypeName == TypeManager.Pipe.FlexibleDuct)
                    result.ObjectName = "フレキシブルダクト";
                else
                    result.ObjectName = "ダクト";

                // Coefficient is 0 because this result represents length friction only:
                // PressureLossUnit applies over Length. Length is converted from mm to m, so 2500
                // mm becomes 2.5.
                result.Coefficient = 0;
                result.PressureLossUnit = this.PressureLossUnit;
                result.Length = BendLengthCenterLines * 0.001;
                result.D = this.Size.Value1;
                result.Velocity = this.AirVelocity;

                results.Add(result);
            }

            //次ノードの局所抵抗 急拡大
            if (nextNode != null && nextNode.GetMainNode().Movement.IsJunction())
            {
                // The downstream junction is handled like the contraction check: only a Chamber
                // without the no-sudden flag produces an expansion result.
                var nextNodeMainNode = FindEntity(nextNode.GetMainNode().ID) as Chamber;
                if (nextNodeMainNode != null && !nextNodeMainNode.IsStaticPressureSilentBoxNoSudden()) //急拡大が設定されているもの、消音チャンバーを除く
                {
                    ValleLia.Tools.StaticPressureResult result;

                    // The port is taken from baseNode, which after the bent-route step may be the
                    // last segment of the run rather than this pipe.
                    int afterBranchIndex = baseNode.GetPortNo(nextNode);
                    ChainedItem hitPoint = null;
                    // For a bent route, the joint facing the chamber belongs to the entity at
                    // baseNode. Otherwise it is this pipe's own joint on that port.
                    if (IsBendRoute())
                    {
                        //nextNodeの手前の配管の最終ジョイント
                        var entity = this.FindEntity(baseNode.ID) as FacilityEntity;
                        if (entity != null)
                        {
                            hitPoint = entity.GetItem((short)afterBranchIndex);
                        }

                    }
                    else
                    {
                        hitPoint = GetItem((short)afterBranchIndex);
                    }
                    if (hitPoint != null)
                    {
                        //パネルサイズとチャンバー接続ジョイントから急拡大の出力情報を得る。
                        var panelArea = nextNodeMainNode.GetPanelArea(hitPoint.Vector);

                        var checkSubsetSizeArea = hitPoint.Size.Area;

                        result = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);

                        //S形状の中心線(mm)
                        var pTmpList = GetStaticPressureResultRubberPointsForShapeTypeS(node, beforeNode, nextNode);
                        if (pTmpList.Count >= 2)
                        {
                            var endPoint = pTmpList[0];
                            result.RubberS = endPoint;
                            var startPoint = pTmpList[1];
                            result.RubberE = startPoint;
                        }

                        result.ResultType = StaticPressureResult.ResultTypes.SiphonOrValve;
                        result.ObjectName = "急拡大";

                        //パネルサイズとチャンバー接続ジョイントから急拡大の出力情報を得る。
                        result.SizeFormattedText = nextNodeMainNode.GetPanelSizeText(hitPoint.Vector, true);

                        {
                            // Width and height are set only when the panel size is found. The
                            // panel size text above is set regardless.
                            double tmpNextH = 0, tmpNextW = 0;
                            if (nextNodeMainNode.GetPanelSize(hitPoint.Vector, true, ref tmpNextW, ref tmpNextH))
                            {
                                result.W = tmpNextW;
                                result.H = tmpNextH;
                            }
                        }

                        result.WithBracketsSizeTextOnExcel = true;
                        // Unlike the contraction, which uses the chamber section, the expansion
                        // uses this pipe's own air velocity.
                        result.Velocity = this.AirVelocity;

                        //急拡大の関数圧損係数
                        {
                            var tableName = "CircleBoxUp";
                            var pressureLossCoefficientTable = Application.CalculationTables.GetPressureLossCoefficient(tableName);
                            if (pressureLossCoefficientTable != null && panelArea != 0)
                            {
                                double pressureLossCoefficient = 0;
                                // The expansion coefficient is looked up at joint area / panel
                                // area, the inverse of the contraction ratio. For example, 50000
                                // over 200000 looks up 0.25. A zero panel area skips the lookup.
                                if (pressureLossCoefficientTable.GetNearValue(checkSubsetSizeArea / panelArea, ref pressureLossCoefficient))
                                {
                                    result.Coefficient = pressureLossCoefficient;
                                }
                            }
                        }

                        results.Add(result);
                    }
                }
            }
            // Always returns true; the presence of each result is shown only by what was added to
            // results.
            return true;
        }
        #endregion

        #region 上書き

        /// <summary>
        /// ダミー領域を追加します。
        /// </summary>
        public override void AddDummyAreasToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface, ContainerNode thisNode)
        {
            // By default the search range spans the node's start and end points.
            Point point1 = GetStartPoint(thisNode);
            Point point2 = GetEndPoint(thisNode);

            // In plan mode on a single-line viewport, the expanded search line replaces the end
            // points. A node that does not belong to this pipe is swapped for its own container
            // node first.
            if (IsSingle(drawingSurface.ViewportID) && Application.PlanMode)
            {
                Line funcRet = default(Line);
                if (thisNode == null || thisNode.ID != this.ID)
                {
                    thisNode = GetContainerNode();
                }
                if (GetExpandSearchLine(thisNode, ref funcRet))
                {
                    point1 = funcRet.S;
                    point2 = funcRet.E;
                }
            }

            // Both points are moved into surface coordinates by the transform matrix and then the
            // scale, in that order.
            if (drawingSurface != null) //なければそのまま
            {
                point1 *= drawingSurface.TransformMatrix;
                point1 *= drawingSurface.TransformScale;

                point2 *= drawingSurface.TransformMatrix;
                point2 *= drawingSurface.TransformScale;
            }

            var pointF = (PointF)point1;
            drawEntity.AddSearchRange(pointF);
            pointF = (PointF)point2;
            drawEntity.AddSearchRange(pointF);
        }
        #endregion

        #region 変更姿勢


        /// <summary>
        /// 迂回ルート作成変更姿勢が指定できるかどうか。
        /// </summary>
        public override bool IsDestinationOptionsEnable()
        {
            // Requires the product option flag and a poly pipe. The answer is true if either end
            // segment of the bent route has a joint with ConnectEnd set.
            if (!Application.Info.PolykanOption)
                return false;

            if (!IsPolyPipe())
                return false;

            var bendIDs = GetBendRouteIDs();

            //1が自由端
            if (FindEntity(bendIDs[0]) is Pipe firstNode)
            {
                if (firstNode.GetItem(1).ConnectEnd || firstNode.GetItem(2).ConnectEnd)
                    return true;
            }

            var lastIndex = bendIDs.Count - 1;
            if (FindEntity(bendIDs[lastIndex]) is Pipe lastNode)
            {
                if (lastNode.GetItem(1).ConnectEnd || lastNode.GetItem(2).ConnectEnd)
                    return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// ウエッジが含まれているか
        /// </summary>
        public override bool ContainsWedge()
        {
            var baseNode = GetContainerNode();
            if (baseNode == null)
                return false;
            // Returns true at the first branch whose main node is a wedge, which this node treats
            // as its wedge parent route and which still exists as an entity. All three conditions
            // must hold.
            for (var i = 0; i < baseNode.BranchNodeCount; i++)
            {
                if (!baseNode.get_Branch(i).GetMainNode().IsWedgeNode())
                    continue;

                if (!baseNode.IsWedgeParentRouteNode(baseNode.get_Branch(i).GetMainNode()))
                    continue;

                if (FindEntity(baseNode.get_Branch(i).GetMainNode().ID) == null)
                    continue;

                return true;
            }
            return false;
        }

        protected override bool IsPaintable(IDrawingSurface drawingSurface)
        {
            // Entities not drawn on this surface are never painted.
            if (!IsDraw(drawingSurface))
                return false;

            var tMatrix = drawingSurface.TransformReverseMatrix;
            var zVector = Point.ZVector * tMatrix;

            // The end-on check applies only when Vector.IsParallel accepts the view's Z direction.
            // Otherwise the entity is painted.
            if (Vector.IsParallel(zVector))
            {
                ContainerNode containerNode, otherContainerNode;
                FacilityEntity tmpEntity;
                bool isOpposite = false;

                otherContainerNode = null;
                // Picks the end joint pointing along the view Z axis, not opposite it. A free end
                // (ConnectEnd) is painted at once. If neither joint points that way, the entity is
                // painted.
                if (GetItem(1) != null && GetItem(1).Vector.IsParallel(zVector, ref isOpposite) && !isOpposite)
                {
                    if (GetItem(1).ConnectEnd)
                    {
                        return true;//描く
                    }
                    containerNode = ContainerNode;
                    if (containerNode != null)
                    {
                        // The walk starts at this node. Port 1 seeds the previous node with branch
                        // 0, and port 2 seeds it with Parent, so each step moves away from that
                        // neighbour.
                        otherContainerNode = containerNode.get_Branch(0);
                    }
                }
                else if (GetItem(2) != null && GetItem(2).Vector.IsParallel(zVector, ref isOpposite) && !isOpposite)
                {
                    if (GetItem(2).ConnectEnd)
                    {
                        return true;//描く
                    }
                    containerNode = ContainerNode;
                    if (containerNode != null)
                    {
                        otherContainerNode = containerNode.Parent;
                    }
                }
                else
                {
                    return true;
                }

                while (containerNode != null && otherContainerNode != null)
                {
                    var tmpContainerNode = containerNode.GetNodeToBranchingNodeOfOtherNodeSide(otherContainerNode);
                    if (tmpContainerNode == null)
                    {
                        //出ている接続スタブ等なのでは?。
                        break;
                    }

                    otherContainerNode = containerNode;
                    containerNode = tmpContainerNode;

                    // Continuation nodes with ID 0, missing entities and Packing fillers are
                    // stepped over, so the walk reaches the first real neighbour.
                    if (tmpContainerNode.ID == 0)    //継続ノードは無視して、次の図形に進む。
                        continue;

                    var tmpEntitiy = FindEntity(tmpContainerNode.ID);
                    if (tmpEntitiy == null || tmpEntitiy.GetType() == typeof(Packing))  //ダミー継続部材は無視して、次の図形に進む。
                        continue;

                    if (!tmpEntitiy.IsDraw(drawingSurface)) //図形が描かれていない場合は描く。
                        return true;

                    tmpEntity = tmpEntitiy as FacilityEntity;
                    if (tmpEntity == null)
                        continue;//(設備ではないので次の図形に進む)
                    // When another route continues on this line, that route is drawn instead and
                    // this one is not painted. A neighbour that is not drawn on the surface makes
                    // this one paint.
                    if (tmpEntity.IsRoute()) //自分とは異なる配管が接続しているので、中央に表示を描く
                    {
                        return false;
                    }

                    // A stub not painted at all is skipped. A limited stub is also skipped unless
                    // this entity's own paint flag is None. Any other stub lets this one paint.
                    if (tmpEntity.Paint == PaintFlags.None || (tmpEntity.Paint == PaintFlags.Limited && Paint != PaintFlags.None))    //画面レイヤと違うスタブ配管は描かない。
                    {
                        return false;
                    }
                    return true;
                }
                // Reaching a dead end (no next node) without a decision means no paint.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns (minSize, width, area) from joint 1's size, or null when there is no joint or no
        /// size. minSize starts as MaxSize, and width and area start at 0.
        /// </summary>
        protected override Tuple<double, double, double> GetParameterForSupportInterval()
        {
            var item = GetItem(1);
            if (item != null)
            {
                var size = item.Size;
                if (size != null)
                {
                    double width = 0;
                    double pipeArea = 0;
                    double minSize = size.MaxSize;

                    if (item.Size.IsPipeCategory())
                    {
                        // Two- and three-pipe refrigerant sizes use the liquid inside size as
                        // minSize. Pipes leave width and area at 0.
                        if (item.Size.IsRefrigerantPipe2Type() || item.Size.IsRefrigerantPipe3Type())
                        {
                            minSize = item.Size.LiquidInside;
                        }
                    }
                    else if (item.Size.IsDuctCategory())
                    {
                        if (item.Size.IsCircleDuctType())
                        {
                            // For ducts, the area value is the size times π: circle diameter,
                            // cardboard outside size, or otherwise the outer-diameter property
                            // (default "0.0").
                            pipeArea = item.Size.Diameter * System.Math.PI;
                        }
                        else if (item.Size.IsPolygonCardboardDuctCategory())
                        {
                            pipeArea = item.Size.Outside * System.Math.PI;
                        }
                        else
                        {
                            pipeArea = StringConvert.ToDouble(GetPropertyValue("外径", "0.0")) * System.Math.PI;
                        }
                    }
                    else
                    {
                        // For the remaining categories, area is minSize × π. Width is set to
                        // minSize except for cable wiring pipes, which keep width 0.
                        if (!item.Size.IsElCablePipeCategory())
                        {
                            width = minSize;
                        }
                        pipeArea = minSize * System.Math.PI;
                    }

                    return new Tuple<double, double, double>(minSize, width, pipeArea);
                }
            }

            return null;
        }

        #endregion
    }
}
