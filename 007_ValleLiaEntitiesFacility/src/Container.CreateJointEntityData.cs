/*
 * Fills in joint-related data on facility entities built for container route nodes, and corrects
 * the node's movement shape and alignment to match. Node work parameters are copied onto chambers,
 * valves, cells, duct and rack parts, pipe joints and bus duct joints, and the bool-returning
 * setters report whether they handled the entity. Other steps give default lengths to packing,
 * weld and gasket chips, size cardboard box chambers from their connection ports, keep hidden
 * viewport IDs in step with the route, and switch electric pipes to point display. The remaining
 * steps restore shape types, symbols and parts IDs, and move burring and wedge joints along their
 * first port. Most methods change both the entity and node.Movement, so the order of calls decides
 * which values are final.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// Route管理
    /// </summary>
    public partial class Container: SystemEntity, IMove, IFireCompartmentRoute
    {
        #region 継手

        #region 特殊属性部品のデータ
        // CreateJoint tries these in order; the first that takes the entity returns true.

        /// <summary>
        /// ノードの作業パラメータ（WorkDuctParameter、追加配置のときは "AddSpot_" 付き）を要素のパラメータに写す。
        /// 配置の向き（AddSpot_Box...）は要素のパラメータでないので写さない。
        /// </summary>
        private void CreateJoint_SetWorkDuctParameterToEntity(FacilityEntity entity, ContainerNode node)
        {
            // With no work parameters (null or empty), the entity's parameters are left exactly as
            // they were.
            SettingsProvider parameters = node.WorkDuctParameter;
            if (parameters == null || parameters.Count == 0)
            {
                return;
            }
            const string addSpot = "AddSpot_";
            // The keys are copied into a new list first, so the loop walks a snapshot rather than
            // the settings' live key collection.
            foreach (string key in new List<string>(parameters.Keys))
            {
                // The "AddSpot_" prefix is removed, so "AddSpot_Width" and "Width" both write the
                // parameter "Width". If both keys exist, the one enumerated later wins.
                string name = key.StartsWith(addSpot) ? key.Substring(addSpot.Length) : key;
                // Names starting with "Box" after the prefix is removed are placement orientation
                // values and are never written to the entity.
                if (name.StartsWith("Box"))
                {
                    continue;
                }
                string value = parameters[key];
                // A null value is skipped, but an empty string is still written.
                if (value != null)
                {
                    entity.SetParameter(name, value);
                }
            }
            // GC.KeepAlive(this) only keeps the container reachable up to this point. It has no
            // effect on the data; the same call ends most methods below.
            GC.KeepAlive(this);
        }

        /// <summary>チャンバー: 作業パラメータ（幅・高さ・奥行き）と接続口</summary>
        private bool CreateJoint_SetEntityDataToChamber(FacilityEntity entity, ContainerNode node, ChainedItems items)
        {
            // For a chamber, the parameters are written first and the chained ports second, so
            // port data is applied on top of the parameters.
            Chamber chamber = entity as Chamber;
            if (chamber == null)
            {
                return false;
            }
            CreateJoint_SetWorkDuctParameterToEntity(chamber, node);
            chamber.SetChainedItem(items);
            return true;
        }

        /// <summary>弁: 作業パラメータ</summary>
        private bool CreateJoint_SetEntityDataToValve(FacilityEntity entity, ContainerNode node, ChainedItems items)
        {
            // Valves receive only the work parameters; the chained items passed in are not applied
            // to them.
            if (!(entity is Valve))
            {
                return false;
            }
            CreateJoint_SetWorkDuctParameterToEntity(entity, node);
            return true;
        }

        /// <summary>桝: 追加配置で渡された桝の属性（種別・規模・深さ・厚さなど）</summary>
        private bool CreateJoint_SetEntityDataToCell(FacilityEntity entity, ContainerNode node, ChainedItems items)
        {
            // Cells are handled like valves: parameters only, no chained items.
            if (!(entity is Cell))
            {
                return false;
            }
            CreateJoint_SetWorkDuctParameterToEntity(entity, node);
            return true;
        }

        /// <summary>ダクト部材: 作業パラメータ（長さ・曲率など）と接続口</summary>
        private bool CreateJoint_SetEntityDataToDuctParts(FacilityEntity entity, ContainerNode node, ChainedItems items, PartsSubSet subset, bool isSpiralSheetRotation)
        {
            // For duct parts, only the parameters and chained items are written; the subset and
            // spiral-sheet flag do not change the result.
            DuctParts ductParts = entity as DuctParts;
            if (ductParts == null)
            {
                return false;
            }
            CreateJoint_SetWorkDuctParameterToEntity(ductParts, node);
            ductParts.SetChainedItem(items);
            return true;
        }

        /// <summary>電気ラック部材: 作業パラメータと接続口</summary>
        private bool CreateJoint_SetEntityDataToElRackParts(FacilityEntity entity, ContainerNode node, ChainedItems items, bool isElRackBend)
        {
            // For rack parts, parameters and chained items are written; the bend flag does not
            // change the result.
            ElRackParts rackParts = entity as ElRackParts;
            if (rackParts == null)
            {
                return false;
            }
            CreateJoint_SetWorkDuctParameterToEntity(rackParts, node);
            rackParts.SetChainedItem(items);
            return true;
        }

        /// <summary>
        /// 配管継手: 作業パラメータ。ルート一本だけのフランジは作り直す前の接続口2（orgMonteChainedItem）に戻す。
        /// </summary>
        private bool CreateJoint_SetEntityDataToJoint(FacilityEntity entity, ContainerNode node, PartsSubSet subset, ChainedItem orgMonteChainedItem)
        {
            // Any Joint takes the work parameters; the port 2 restore below is an extra step for
            // flanges only.
            if (!(entity is Joint))
            {
                return false;
            }
            CreateJoint_SetWorkDuctParameterToEntity(entity, node);
            // The saved port is restored only when one was passed, the joint is a flange, and it
            // currently has a port 2. Otherwise the ports set by joint creation stay.
            if (orgMonteChainedItem != null && entity.IsFlange() && entity.get_ChainedItem((short)2) != null)
            {
                entity.UpdateChainedItem(orgMonteChainedItem);
            }
            return true;
        }

        /// <summary>バスダクトの継手: 作業パラメータ</summary>
        private bool CreateJoint_SetEntityDataToElBusDuctJoint(FacilityEntity entity, ContainerNode node)
        {
            // Bus duct joints are matched by IsElBusduct() rather than by a type cast.
            if (!entity.IsElBusduct())
            {
                return false;
            }
            CreateJoint_SetWorkDuctParameterToEntity(entity, node);
            return true;
        }

        #endregion 特殊属性部品のデータ

        /// <summary>
        /// 手元ファイルデータのチップを継手用に備品データをセットする
        /// </summary>
        /// <param name="targetEntity"></param>
        /// <param name="node"></param>
        private void CreateJoint_SetEntityDataToChip(
            FacilityEntity targetEntity,
            ContainerNode node)
        {
            // With no entity or no node, no chip data is set.
            if (targetEntity == null || node == null)
                return;

            //--- パッキンの長さを設定する

            //パッキン
            string packingMemoryPath = "Facility.Packing.Packing";
            // The chip kind is matched by exact EntityTypeName string, not by .NET type.
            if (targetEntity.EntityTypeName == packingMemoryPath)
            {
                // This is a direct cast, so an entity with this type name must be a Packing or the
                // cast throws.
                Packing packing = (Packing)targetEntity;

                // f_IsSet forces the length to be rewritten. It is set when the node or its main
                // node has the remake-packing flag, the node is not a module route node by notch,
                // and it is not a module node.
                bool f_IsSet = false;
                if (node.IsOnRemakePacking() || node.GetMainNode().IsOnRemakePacking())
                {
                    if (IsModuleRouteNodeByNotchNode(node) == false)
                    { 
                        f_IsSet = !IsModuleNode(node);
                    }
                }

                // パッキンの長さ (有効で、要素数が1以上で、0.0でない場合は処理を終了)
                if (packing.Data != null && packing.Data.Count > 0 && (double)packing.Data[0] != 0.0
                    && !f_IsSet)
                {
                    // An existing non-zero first length is kept unless forced. For example,
                    // Data[0]=2.5 with f_IsSet false returns here; with f_IsSet true it is
                    // overwritten. Data[0] must hold a boxed double for the unboxing cast.
                    GC.KeepAlive(this);
                    return;
                }
                // 3.0 is the fallback length, used when no setting or Purpose supplies one.
                double packingWidth = 3.0; // 3.0 mmで仮置き
                string forcePackingWidthKey = "Facility.CutlengthM.PackingFoeceWidth";
                // When the force flag setting is true, the length comes from the PackingWidth
                // setting (default 3.0), and the node's purpose is ignored.
                if (Settings.GetBoolean(forcePackingWidthKey, false))
                {
                    string defaultPackingWidthKey = "Facility.CutlengthM.PackingWidth";
                    packingWidth = Settings.GetDouble(defaultPackingWidthKey, 3.0);  // パッキンの長さを3mmにする
                    List<object> data = new List<object>();
                    data.Add(packingWidth);
                    packing.Data = data;
                }
                else
                {
                    // Otherwise the node's PurposeID is looked up. If that entity is not a
                    // Purpose, the 3.0 fallback is written.
                    Purpose cutLengthRef = FindEntity(node.PurposeID) as Purpose;

                    if (cutLengthRef != null)  // カットレングスの目的から参照したパッキンの長さ
                    {
                        packingWidth = cutLengthRef.PackingLength;
                    }

                    // Data is replaced by a new one-element list, so any further elements of the
                    // old data are dropped.
                    List<object> data = new List<object>();
                    data.Add(packingWidth);
                    packing.Data = data;
                }
            }
            else // パッキンじゃなかった -> 溶接をチェックする
            {
                //--- 溶接の長さを設定する
                string weldMemoryPath = "Facility.Packing.Weld";
                // A weld chip is cast to Packing as well, so it uses the same Data layout: the
                // first element is the length.
                if (targetEntity.EntityTypeName == weldMemoryPath)
                {
                    Packing weld = (Packing)targetEntity;

                    // The weld default comes from Settings and falls back to 2.0.
                    double ini_weldWidth = ValleLia.Application.Settings.GetDouble("StaticSettings.Facility.WeldLength", 2.0);  // デフォルトのWeldLengthを取得する
                    // Only the node's own remake flag forces a weld reset, unlike packing, which
                    // also checks the main node. A missing, empty or zero length is also replaced.
                    if (node.IsOnRemakePacking() || weld.Data == null || weld.Data.Count == 0 || (double)weld.Data[0] == 0.0)
                    {
                        List<object> data = new List<object>();
                        data.Add(ini_weldWidth);
                        weld.Data = data;
                    }
                }
                //---ガスケットの長さを設定する
                string gasketMemoryPath = "Facility.Gasket.Gasket";
                // This is a separate if, not else-if, but one type name cannot match both the weld
                // and gasket strings.
                if (targetEntity.EntityTypeName == gasketMemoryPath)
                {
                    Gasket gasket = (Gasket)targetEntity;

                    string defaultGasketLengthKey = "StaticSettings.Facility.GasketLength";
                    // Unlike the weld, the gasket default is read from DrawingSettings, with a
                    // fallback of 5.0.
                    double ini_width = DrawingSettings.GetDouble(defaultGasketLengthKey, 5.0);  // デフォルトのGasketLengthを取得する
                    // Same reset rule as the weld: node remake flag, or a missing, empty or zero
                    // length.
                    if (node.IsOnRemakePacking() || gasket.Data == null || gasket.Data.Count == 0 || (double)gasket.Data[0] == 0.0)
                    {
                        List<object> data = new List<object>();
                        data.Add(ini_width);
                        gasket.Data = data;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        //--- チップの段ボール形状

        private void SetCardboardBoxLengths(
            Chamber chamber,
            PartsAlignmentInfo pInfo,
            ChainedItems items)
        {
            // With no chamber or no ports, the chamber's size parameters are left as they were.
            if (chamber == null || items == null || items.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // The box starts at the alignment point and orientation and grows as each matching
            // port's rectangle is added.
            Box realArea = default(Box);
            realArea.Center = pInfo.Point;
            realArea.Normal = pInfo.Normal;
            realArea.Vector = pInfo.Vector;
            Plane plane = default(Plane);
            // The plane is anchored at the box's median. Its normal is reset for each port, so
            // each port point is projected onto a plane through that median.
            plane.Point = realArea.Median;

            bool f_Cardboard = false;

            double maxSize = 0;

            // Ports are keyed from 1. Only keys 1 to Count are visited, and missing keys are
            // skipped.
            for (short i = 1; i <= items.Count; i++)
            {
                if (!items.ContainsKey(i)) continue;

                // 向きが同じチップをboxの定義に入れる
                if (pInfo.Normal.IsParallel(items[i].Vector))
                {
                    plane.Normal = pInfo.Normal;
                    // The port's cross-section is laid in the plane perpendicular to the matched
                    // axis, centred on the projection of the port point.
                    Rectangle rectangle = default(Rectangle);
                    rectangle.Normal = pInfo.Normal;
                    rectangle.Center = plane.Project(items[i].Point);
                    // Rectangular ducts use W by H turned by the port's own YVector. Other sizes
                    // become a Value1 by Value1 square turned by the alignment Vector.
                    if (items[i].Size.IsRectDuctType())  // 切妻は含まれてない
                    {
                        rectangle.Width = items[i].Size.W;
                        rectangle.Height = items[i].Size.H;
                        rectangle.Vector = items[i].YVector;
                    }
                    else // 切妻 Value1 x Value1 になっている
                    {
                        rectangle.Width = items[i].Size.Value1;
                        rectangle.Height = items[i].Size.Value1;
                        rectangle.Vector = pInfo.Vector;                        
                    }

                    // All four edges are fed in, so the box covers the whole rectangle, not only
                    // its centre.
                    realArea.ExpandArea(rectangle.get_Edge(0));  // ブロック境界を拡張
                    realArea.ExpandArea(rectangle.get_Edge(1));  // ブロック境界を拡張
                    realArea.ExpandArea(rectangle.get_Edge(2));  // ブロック境界を拡張
                    realArea.ExpandArea(rectangle.get_Edge(3));  // ブロック境界を拡張

                    // maxSize is the largest Size.MaxSize among matched ports. The first match
                    // sets it even if it is smaller than the 0 it started with.
                    if (!f_Cardboard || maxSize < items[i].Size.MaxSize)
                    {
                        maxSize = items[i].Size.MaxSize;
                    }
                    f_Cardboard = true;
                } // 向きが同じチップをboxの定義に入れる
                else if (pInfo.Vector.IsParallel(items[i].Vector))
                {
                    // Same as above for ports along Vector, except that non-rectangular squares
                    // here are turned by the alignment Normal.
                    plane.Normal = pInfo.Vector;

                    Rectangle rectangle = default(Rectangle);
                    rectangle.Normal = pInfo.Vector;
                    rectangle.Center = plane.Project(items[i].Point);
                    
                    if (items[i].Size.IsRectDuctType())  // 切妻は含まれてない
                    {
                        rectangle.Width = items[i].Size.W;
                        rectangle.Height = items[i].Size.H;
                        rectangle.Vector = items[i].YVector;                       
                    }
                    else // 切妻 Value1 x Value1 になっている
                    {
                        rectangle.Width = items[i].Size.Value1;
                        rectangle.Height = items[i].Size.Value1;
                        rectangle.Vector = pInfo.Normal;                        
                    }

                    realArea.ExpandArea(rectangle.get_Edge(0));  // ブロック境界を拡張
                    realArea.ExpandArea(rectangle.get_Edge(1));  // ブロック境界を拡張
                    realArea.ExpandArea(rectangle.get_Edge(2));  // ブロック境界を拡張
                    realArea.ExpandArea(rectangle.get_Edge(3));  // ブロック境界を拡張

                    if (!f_Cardboard || maxSize < items[i].Size.MaxSize)
                    {
                        maxSize = items[i].Size.MaxSize;
                    }
                    f_Cardboard = true;
                } // 向きが同じチップをboxの定義に入れる
                else if (pInfo.YVector.IsParallel(items[i].Vector))
                {
                    // Same again for ports along YVector; non-rectangular squares are also turned
                    // by Normal.
                    plane.Normal = pInfo.YVector;

                    Rectangle rectangle = default(Rectangle);
                    rectangle.Normal = pInfo.YVector;
                    rectangle.Center = plane.Project(items[i].Point);
                    if (items[i].Size.IsRectDuctType())  // 切妻は含まれてない
                    {
                        rectangle.Width = items[i].Size.W;
                        rectangle.Height = items[i].Size.H;
                        rectangle.Vector = items[i].YVector;                       
                    }
                    else // 切妻 Value1 x Value1 になっている
                    {
                        rectangle.Width = items[i].Size.Value1;
                        rectangle.Height = items[i].Size.Value1;
                        rectangle.Vector = pInfo.Normal;
                    }

                    realArea.ExpandArea(rectangle.get_Edge(0));  // ブロック境界を拡張
                    realArea.ExpandArea(rectangle.get_Edge(1));  // ブロック境界を拡張
                    realArea.ExpandArea(rectangle.get_Edge(2));  // ブロック境界を拡張
                    realArea.ExpandArea(rectangle.get_Edge(3));  // ブロック境界を拡張

                    if (!f_Cardboard || maxSize < items[i].Size.MaxSize)
                    {
                        maxSize = items[i].Size.MaxSize;
                    }
                    f_Cardboard = true;
                }
            }

            // The XY side is the larger of the box width and height, plus
            // DefaultCardboardBoxWidth, rounded up to a whole number. For example, width 200.4 and
            // height 150 give RoundUp(DefaultCardboardBoxWidth + 200.4, 0).
            string width = null;
            if (realArea.Width > 0 || realArea.Height > 0)
            {
                //実際のBOXのXY面のサイズ以上の値に段ボールのサイズを設定

                if (realArea.Width < realArea.Height)
                {
                    width = Calc.RoundUp(DuctJoint.DefaultCardboardBoxWidth + realArea.Height, 0).ToString();
                }
                else
                {
                    width = Calc.RoundUp(DuctJoint.DefaultCardboardBoxWidth + realArea.Width, 0).ToString();
                }
            }
            else if (f_Cardboard)
            {
                // If the box gained no width or height but some port matched, the largest port
                // size is used instead.
                width = Calc.RoundUp(DuctJoint.DefaultCardboardBoxWidth + maxSize, 0).ToString();
            }
            if (width != null)
            {
                // Width and height get the same string, so the box footprint is always square. If
                // no port matched and the box has no extent, the chamber keeps its old sizes.
                chamber.SetParameter("WidthSize", width);
                chamber.SetParameter("HeightSize", width);//XYは正方形とする
            }
            string height = null;
            // Depth follows the same rule with DefaultCardboardBoxHeight, falling back to maxSize
            // only when the box has no depth.
            if (realArea.Depth > 0)
            {
                height = Calc.RoundUp(DuctJoint.DefaultCardboardBoxHeight + realArea.Depth, 0).ToString();
            }
            else if (f_Cardboard)
            {
                height = Calc.RoundUp(DuctJoint.DefaultCardboardBoxHeight + maxSize, 0).ToString();
            }
            if (height != null)
            {
                chamber.SetParameter("DepthSize", height);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 継手用にRoute非表示情報をセットする
        /// </summary>
        /// <param name="targetEntity"></param>
        /// <param name="node"></param>
        private void CreateJoint_SetEntityDataHideViewportIDs(
            FacilityEntity targetEntity,
            ContainerNode node)
        {
            // With a null node nothing is changed.
            if (node != null)
            {
                FacilityEntity fEntity = targetEntity;
                // When no entity is passed, the entity for the node is looked up. If none is
                // found, nothing changes.
                if (targetEntity == null)
                {
                    fEntity = FindFacilityEntity(node);  // ノードに対応する施設備品エンティティを返す
                    if (fEntity == null)
                    {
                        return;
                    }
                }
                bool mainNode = node.IsMainNode();
                // On a node's first creation, the full set of hidden IDs (hideAllID: true) is
                // added to the entity.
                if (node.IsOnNewEntityFlag())
                {
                    //继手第一次生成的情况
                    fEntity.HideViewportIDAdd(GetRouteHideViewportIDs(node, null, mainNode, hideAllID: true));
                }
                else if (targetEntity == null)
                {
                    //判断是否是整体移动，有连接点的地方不用数据。

                    ChainedItems items = fEntity.ChainedItems;
                    // An entity that is not new is synced only when it was found by lookup and all
                    // its ports are connected. A passed-in entity, or one with an open port, keeps
                    // its IDs.
                    if (items.IsAllConnect())
                    {
                        // IDs the entity has but the current route list (hideAllID: false) lacks
                        // are gathered into a separate list first, so the entity's collection is
                        // not changed while it is being enumerated.
                        List<uint> currentIDs = GetRouteHideViewportIDs(node, null, mainNode, hideAllID: false);
                        List<uint> oldIDs = new List<uint>();
                        foreach (uint ID in fEntity.HideViewportIDs)
                        {
                            if (!currentIDs.Contains(ID))
                            {
                                //备品原有，但新值没有的情况
                                oldIDs.Add(ID);
                            }
                        }
                        foreach (uint ID in oldIDs)
                        {
                            //进行删除处理
                            fEntity.HideViewportIDRemove(ID);
                        }

                        // The full list is then added. For example, existing {1,2,5}, current
                        // {1,2} and full {1,2,3} remove 5 and then add 1, 2 and 3.
                        foreach (uint ID in GetRouteHideViewportIDs(node, null, mainNode, hideAllID: true))
                        {
                            //追加处理
                            fEntity.HideViewportIDAdd(ID);
                        }
                    }
                }

                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// BEND S to L等の屈曲管のパラメータを再設定する
        /// </summary>
        /// <param name="targetEntity"></param>
        /// <param name="node"></param>
        /// <param name="items"></param>
        private void CreateJoint_SetEntityDataBendTypeSToL(
            FacilityEntity targetEntity,
            ContainerNode node,
            ChainedItems items)
        {
            // A null entity or node leaves the bend unchanged.
            if (targetEntity == null || node == null)
            {
                return;
            }
            //屈曲管のデータをセットする
            if (targetEntity.IsPipeBend())
            {
                // For S shapes, the bend normal is rebuilt as the unit cross product of the
                // movement vector and the port 2 direction. If those two are parallel, port 1 is
                // used instead.
                if (node.IsShapeS() && items[1] != null && items[2] != null)
                {
                    PartsAlignmentInfo pInfo = node.Movement.PartsAlignmentInfo;
                    if (!node.Movement.Vector.IsParallel(items[2].Vector))
                    {
                        pInfo.Normal = Point.Cross(node.Movement.Vector, items[2].Vector).UnitVector();
                    }
                    else
                    {
                        pInfo.Normal = Point.Cross(node.Movement.Vector, items[1].Vector).UnitVector();
                    }
                    // The new alignment is written to both the node movement and the entity, so
                    // the two agree.
                    node.Movement.Set(pInfo);
                    targetEntity.PartsAlignmentInfo = pInfo;
                }

                if (node.Movement.ShapeType.StartsWith("L-") && items[1] != null && items[2] != null)
                {
                    if (!(items[1].Vector.IsParallel(targetEntity.Vector)))
                    {
                        // The old YVector is read before Set, so the L is rebuilt with the
                        // previous Y direction as its normal. nonresetConnect: true is passed to
                        // that Set.
                        Point normal = node.Movement.YVector;
                        node.Movement.Set(items[1].Point, items[1].Vector, items[2].Point, items[2].Vector, normal, nonresetConnect: true);
                        PartsAlignmentInfo info = node.Movement.PartsAlignmentInfo;
                        targetEntity.PartsAlignmentInfo = info;
                    }
                }

                // Every pipe bend ends with movement shape "L", whether or not the S or L- step
                // ran.
                string shape = "L";
                node.Movement.Set(shape);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 電気配管の場合は[?]を点表示に設定する
        /// </summary>
        /// <param name="targetEntity"></param>
        /// <param name="node"></param>
        /// <param name="subset"></param>

        private void CreateJoint_ElectricQuestionToPointDisp(
            FacilityEntity targetEntity,
            ContainerNode node,
            ref PartsSubSet subset)
        {
            // Only the entity is null-checked here; node is dereferenced below.
            if (targetEntity == null)
            {
                return;
            }
            //サブセット情報を設定する
            if (subset == null || subset.ID != node.PartsSubSetID)
            {
                // The subset is reloaded when it is missing or belongs to another subset ID.
                // Because it is passed by ref, the caller keeps the reloaded subset for later
                // steps.
                subset = FindEntity(node.PartsSubSetID) as PartsSubSet;
            }
            if (subset != null)
            {
                // Only electric pipe or electric cable pipe subsets switch the entity to point
                // display.
                if (subset.IsElPipe() || subset.IsElCablePipe())
                {
                    targetEntity.SetQuestionToPointDisp();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 再屈曲属性による形状を回復する
        /// </summary>
        /// <param name="targetEntity"></param>
        /// <param name="node"></param>
        private void CreateJoint_RecoverRemakeAttributeShapType(
            FacilityEntity targetEntity,
            ContainerNode node)
        {
            //再屈曲属性回復から移動
            if (targetEntity == null || node == null || targetEntity.IsDuct() == false || node.IsMainNode() == false)
            {
                // Only duct entities on main nodes are handled; any other case returns without
                // changes.
                GC.KeepAlive(this);
                return;
            }
            bool f_IsChange = false;

            // A shape change is allowed when the node itself has the remake attribute, or when any
            // of its parent or branch route nodes (indices 0 to ParentNodeCount+BranchNodeCount-1)
            // has it.
            if (!node.IsOnRemakeAttribute())
            {
                //親譲りの属性が入っているかどうか判断しておく
                for (int ii = 0; ii < node.ParentNodeCount + node.BranchNodeCount; ii++)
                {
                    // The search stops at the first route node found with the attribute.
                    if (f_IsChange == true)
                    {
                        break;
                    }
                    ContainerNode routeNode = node.GetRouteNode(ii);
                    if (routeNode != null)
                    {
                        if (routeNode.IsOnRemakeAttribute() == true)
                        {
                            f_IsChange = true;
                        }
                    }
                }
            }
            else
            {
                f_IsChange = true;
            }

            if (f_IsChange)
            {
                //中途の屈曲属性が付いてなかったり、屈曲属性だけ入っている場合
                if (node.Movement.ShapeType == "S(S)")
                {
                    // "S(S)" drops back to "S" when the movement cannot turn or is flexible.
                    if (node.Movement.CanTurn() == false || node.Movement.IsFlexible())
                    {
                        string shape = "S";
                        node.Movement.Set(shape);
                    }
                }
                else if (node.Movement.ShapeType == "S")
                {
                    // Plain "S" becomes "S(S)" only for a chip whose first two route nodes share
                    // the same PartsSubSetID. A shape changed here is not checked again in the
                    // same call.
                    if (node.Movement.IsChip() && node.GetRouteNode(0) != null && node.GetRouteNode(1) != null
                        && node.GetRouteNode(0).PartsSubSetID == node.GetRouteNode(1).PartsSubSetID)
                    {
                        string shape = "S(S)";
                        node.Movement.Set(shape);
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Wedge型をもって位置を回復する
        /// </summary>
        /// <param name="targetEntity"></param>
        /// <param name="node"></param>
        /// <param name="items"></param>
        /// <param name="burringHeight"></param>
        /// <returns></returns>
        private bool CreateJoint_RecoverWedgeToPosition(
            FacilityEntity targetEntity,
            ContainerNode node,
            ChainedItems items,
            double burringHeight)
        {
            // Any null argument returns false without moving anything.
            if (targetEntity != null && node != null && items != null)
            {
                // Only "B" shapes with exactly two route connections are handled. For them the
                // method returns true even when no move takes place.
                if (node.ShapeType.StartsWith("B") && node.ParentNodeCount + node.BranchNodeCount == 2)
                {
                    // Burring entities are moved by ReviceBurringJointPos, which also sets the
                    // burring parameter from the burring height.
                    if (targetEntity is Burring)
                    {
                        //接続口変更時に切り管形より大きいものに変更すると、さや管まで動かしてしまうので移動処理
                        ReviceBurringJointPos(targetEntity, node, items, burringHeight);
                    }
                    else
                    {
                        // Port 1 of the entity is copied, but its length is taken from the passed
                        // items, so the offset is measured against the route's port.
                        ChainedItem burringItem = new ChainedItem();
                        if (targetEntity.ChainedItems[1] != null)
                        {
                            burringItem.Copy(targetEntity.ChainedItems[1]);
                            burringItem.Length = items[1].Length;
                            double radiusLegth = 0.0;
                            // When the girder-height rack branch check applies, it supplies the
                            // offset through radiusLegth. The entity moves that far along port 1,
                            // and the port length becomes its negative.
                            if (IsGirderHeightUpElRackSpBranchNode(node, ref radiusLegth))
                            {
                                MoveArg marg = new MoveArg();
                                marg.MoveVector = burringItem.Vector * radiusLegth;

                                targetEntity.Move(marg);

                                PartsAlignmentInfo AlignInfo = targetEntity.PartsAlignmentInfo;
                                node.Movement.Set(AlignInfo);

                                burringItem.Copy(targetEntity.ChainedItems[1]);
                                burringItem.Length = -radiusLegth;
                                targetEntity.UpdateChainedItem(burringItem);
                            }
                            else
                            {
                                // Otherwise the offset comes from the outer diameter property. If
                                // it is empty, radiusLegth stays 0 and only the port update below
                                // runs.
                                string sizeStr = targetEntity.GetPropertyValue("外径");
                                if (!string.IsNullOrEmpty(sizeStr))
                                {
                                    double sizeOutside = StringConvert.ToDouble(sizeStr);
                                    //斜め管の場合は接続口分長くする（つじつま合わせ）
                                    if (node.ShapeType.StartsWith("B-45"))
                                    {
                                        // For 45 degree branches the diameter is divided by cos 45
                                        // (about 0.7071), so an outer diameter of 100 becomes
                                        // about 141.42.
                                        double temp = System.Math.Cos(Angle.ToRadian(45.0));
                                        if (!Calc.IsNearZero(temp))
                                        {
                                            sizeOutside = sizeOutside / temp;
                                        }
                                    }
                                    //外径の半分
                                    double half = sizeOutside * 0.5;
                                    // The offset is the chord distance sqrt(L² − half²). For
                                    // example, an outer diameter of 100 gives half 50, and L=60
                                    // gives sqrt(3600−2500), about 33.17. When |L| is not greater
                                    // than half, it stays 0.
                                    if (System.Math.Abs(burringItem.Length) > half)
                                    {
                                        double t2 = System.Math.Pow(System.Math.Abs(burringItem.Length), 2.0);
                                        radiusLegth = System.Math.Sqrt(t2 - System.Math.Pow(half, 2.0));
                                    }
                                }
                                if (!Calc.IsNearZero(radiusLegth))
                                {
                                    MoveArg marg = new MoveArg();
                                    // The entity moves by |L| minus the offset (60−33.17=26.83 in
                                    // the example), and port 1 then gets length −33.17.
                                    marg.MoveVector = burringItem.Vector * (System.Math.Abs(burringItem.Length) - radiusLegth);
                                    targetEntity.Move(marg);

                                    PartsAlignmentInfo AlignInfo = targetEntity.PartsAlignmentInfo;
                                    node.Movement.Set(AlignInfo);

                                    burringItem.Copy(targetEntity.ChainedItems[1]);
                                    burringItem.Length = -radiusLegth;
                                }
                                // The port is updated even when no move happened; it then keeps
                                // the route port's length.
                                targetEntity.UpdateChainedItem(burringItem);
                            }
                        }

                    }
                    GC.KeepAlive(this);
                    return true;
                }

                GC.KeepAlive(this);
                return false;
            }
            return false;
        }
        /// <summary>
        /// IF ELレールからSPレールへの接続管の記号探し
        /// </summary>
        /// <param name="targetEntity"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool CreateJoint_RecoverNotchToSymbol(
            FacilityEntity targetEntity,
            ContainerNode node)
        {
            string symbolValue = null;

            if (targetEntity != null && node != null)
            {
                // A node that cannot follow has its symbol reset only if it currently holds "―",
                // and the method returns false.
                if (node.Movement.CanFollow() == false)
                {
                    symbolValue = "";
                    targetEntity.GetParameter("記号", ref symbolValue);
                    if (symbolValue == "―")
                    {
                        targetEntity.ResetPropertyValue("記号");
                    }
                    GC.KeepAlive(this);
                    return false;
                }
                //記号を"―"ハイフンにしていてその後、接続管になったら、間違った記号判断を防ぐ
                if (!node.IsMainNode())
                {
                    // A non-main node that can follow gets "―". A main node has its symbol reset.
                    // Both return true; null arguments return false.
                    targetEntity.SetParameter("記号", "―");
                }
                else  //もし、直線管から接続管になった場合には、戻す必要がある。
                {
                    targetEntity.ResetPropertyValue("記号");
                }

                GC.KeepAlive(this);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Y字チーズの子視線回復
        /// </summary>
        /// <param name="targetEntity"></param>
        /// <param name="node"></param>
        private void CreateJoint_RecoverCheeseToSymbol(
            FacilityEntity targetEntity,
            ContainerNode node)
        {
            if (targetEntity != null && node != null)
            {
                // Only non-route nodes holding a duct entity are handled; route nodes and other
                // entities change nothing.
                if (node.IsRoute() == false && targetEntity.IsDuct())
                {
                    // Only T joints get a sub-symbol, and rectangular duct parts keep the common
                    // symbol, so both return early.
                    if (node.IsJointT() == false)
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    if (targetEntity.IsRectDuctParts())// 共通記号なら
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    if (node.Parent != null)
                    {
                        // With a parent, its port number decides: port 3 gives "(二股)", any other
                        // port gives "". Without a parent, the port of the first branch is used.
                        // With neither, the sub-symbol is cleared.
                        if (node.PortNo.Parent == 3)
                        {
                            //CheeseSubSymbol（3つ接続口のY形の場合のみ設定されている）で記号決定を行うので
                            targetEntity.SetPropertyValue("CheeseSubSymbol", "(二股)");
                        }
                        else
                        {
                            targetEntity.SetPropertyValue("CheeseSubSymbol", "");
                        }
                    }
                    else if (node.get_Branch(0) != null)
                    {
                        if (node.PortNo[0] == 3)
                        {
                            targetEntity.SetPropertyValue("CheeseSubSymbol", "(二股)");
                        }
                        else
                        {
                            targetEntity.SetPropertyValue("CheeseSubSymbol", "");
                        }
                    }
                    else
                    {
                        targetEntity.SetPropertyValue("CheeseSubSymbol", "");
                    }
                    GC.KeepAlive(this);
                }
                else if ((node.IsRoute()))
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// キューブシリンダーバンプホッパー配置時の寸法復旧のためPartsIDを再設定（設定）する
        /// </summary>
        /// <param name="partsID"></param>
        /// <param name="node"></param>
        /// <param name="subset"></param>
        /// <param name="items"></param>
        private void CreateJoint_RecoverPartsIDToCubeCylinderBumpHopper(
            ref PartsID partsID,
            ContainerNode node,
            PartsSubSet subset,
            ChainedItems items)
        {
            // A null or empty parts ID returns at once, so every step below sees a non-empty ID.
            if (node != null && partsID != null && !partsID.IsEmpty())
            {
                // Only wedge nodes are handled. If the wedge branch route node is missing, nothing
                // changes.
                if (IsWedgeNode(node))
                {
                    ContainerNode wedgeBranchRouteNode = node.GetWedgeBranchRouteNode();
                    if (wedgeBranchRouteNode == null)
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    FacilityEntity fent;
                    fent = FindFacilityEntity(wedgeBranchRouteNode);
                    // If the branch route holds a neck, the parts ID is cleared. The caller sees
                    // the empty ID through ref.
                    if (fent != null && fent.IsNeck())
                    {
                        partsID.Clear();
                        GC.KeepAlive(this);
                        return;
                    }

                    bool f_IsReDuct = false;//改良最初作成時に中途接続口変更失敗対策

                    //（施設入力で新規をした時）0.であればキューブシリンダーバンプホッパー、寸法復旧
                    if (partsID != null && !partsID.IsEmpty())
                    {
                        PartsID temppartsID = partsID;
                        PartsFolder tempfolder = GetPartsFolder(temppartsID.SheetID, temppartsID.FolderID);
                        if (tempfolder != null)
                        {
                            if (FacilityEntity.IsCubeCylinderBumpHopper(tempfolder.EntityTypeName))
                            {
                                f_IsReDuct = true;
                            }
                        }
                    }

                    // The ID is non-empty here, so this block runs only for a question parts ID or
                    // when f_IsReDuct is set.
                    if (partsID == null || partsID.IsEmpty()
                        || partsID.IsQuestionPartsID()
                        || f_IsReDuct)
                    {
                        if (subset == null || subset.ID != wedgeBranchRouteNode.PartsSubSetID)
                        {
                            // The subset is reloaded for the wedge branch route. This parameter is
                            // not ref, so the caller's subset is unchanged.
                            subset = FindEntity(wedgeBranchRouteNode.PartsSubSetID) as PartsSubSet;
                        }
                        if (subset == null)
                        {
                            GC.KeepAlive(this);
                            return;
                        }

                        if (subset.Pipes != null && subset.Pipes.Count > 0)
                        {
                            // The block continues only for duct subsets whose first pipe is not
                            // rectangular. A circular first pipe passes only when f_IsReDuct is
                            // set; every other case returns.
                            if (subset.IsDuct() && !subset.Pipes[0].IsRectDuct() && !(subset.Pipes[0].IsCircleDuct() && !f_IsReDuct))
                            {
                                //上から始まる時にダクト中途接続口変更時、もとに戻る対策(p40)
                                ContainerNode parentE = node.GetWedgeParentRouteNode();
                                if (parentE == null)
                                {
                                    GC.KeepAlive(this);
                                    return;
                                }
                                // If the parent route shares the branch's subset, nothing changes;
                                // otherwise the parent's subset is used from here on.
                                if (subset.ID == parentE.PartsSubSetID)
                                {
                                    GC.KeepAlive(this);
                                    return;
                                }
                                subset = FindEntity(parentE.PartsSubSetID) as PartsSubSet;
                                if (subset == null)
                                {
                                    GC.KeepAlive(this);
                                    return;
                                }
                                if (subset.Pipes != null && subset.Pipes.Count > 0)
                                {
                                    // The ID is rebuilt only when the parent's first pipe is a
                                    // rectangular metal duct and ports 1 and 2 exist.
                                    if (subset.IsDuct() && subset.Pipes[0].IsRectMetalDuct())
                                    {
                                        if (items != null && items[1] != null && items[2] != null)
                                        {
                                            ChainedItem item1 = items[1];

                                            if (item1.Size == null)
                                            {
                                                GC.KeepAlive(this);
                                                return;
                                            }

                                            //親ルートの情報で継手を作成する。
                                            //配管種別,材質,チーズ等は親ルートのものを使う。
                                            PartsSubSetPipeJoiningMethod joiningMethod = subset.Pipes[0].GetJoiningMethod();
                                            if (joiningMethod != null)
                                            {
                                                // Connection type, insert type and pipe type on
                                                // item1 are taken from the parent pipe's joining
                                                // method, when it has one.
                                                item1.ConnectTypeName = joiningMethod.PipeConstruction;
                                                item1.InsertTypeName = joiningMethod.PipeGender;
                                                item1.PipeTypeName = joiningMethod.PipeMaterial;
                                            }
                                            //矩形ダクト系の場合の対策
                                            //同じカテゴリ以外でも共通記号にしない。
                                            string type = "矩形ダクト系";
                                            //矩形ダクト系のサイズ分類
                                            Size size = item1.Size.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), type);
                                            item1.Size = size;
                                            size.Category = "矩形ダクト系";//置き換え対策
                                            if (partsID != null && !partsID.IsEmpty() && !f_IsReDuct)
                                            {
                                                // Without f_IsReDuct, the ID is cleared and replaced
                                                // by the path lookup from the subset's first joint.
                                                // If there is no joint or no path, the caller gets
                                                // an empty ID.
                                                partsID.Clear();
                                                //備品名が違っていても、実は部品IDが共通になっていて間違った認識をおこすので、前進名からきり管に修正対策
                                                //共通フォルダパスIDのチェック
                                                if (subset.Joints != null
                                                    && subset.Joints.Count > 0
                                                    && subset.Joints[0].GetDuctCubeCylinderBumpHopperFolderPartsID() != null)
                                                {
                                                    partsID = subset.FindByPath(subset.Joints[0].GetDuctCubeCylinderBumpHopperFolderPartsID(), items);
                                                }

                                            }
                                        }

                                    }
                                    GC.KeepAlive(this);
                                    return;
                                }

                                GC.KeepAlive(this);
                                return;
                            }
                            else
                            {
                                GC.KeepAlive(this);
                                return;
                            }
                        }
                        GC.KeepAlive(this);
                        return;
                    }
                }
            }
            else
            {
                GC.KeepAlive(this);
                return;
            }
        }

        /// <summary>
        /// ファンネルのバーリング回復
        /// </summary>
        /// <param name="fent"></param>
        /// <param name="node"></param>
        /// <param name="items"></param>
        /// <param name="burringHeight"></param>
        private void ReviceBurringJointPos(
            FacilityEntity fent,
            ContainerNode node,
            ChainedItems items,
            double burringHeight)
        {
            ChainedItem burringItem = new ChainedItem();
            // Without port 1 in the items, nothing moves or updates.
            if (items != null && items.ContainsKey(1))
            {
                burringItem.Copy(items[1]);
                burringItem.Length = items[1].Length;
                //外径の半分
                double radiusLegth = 0.0;
                // All geometry depends on the outer diameter property. If it is empty, port 1 is
                // written back with the route's length and the entity stays in place.
                string sizeStr = fent.GetPropertyValue("外径");
                if (!string.IsNullOrEmpty(sizeStr))
                {
                    double sizeOutside = StringConvert.ToDouble(sizeStr);
                    radiusLegth = 0.0;
                    //外径の半分
                    double half = sizeOutside * 0.5;
                    // The 0.01 tolerance lets a length just under half the diameter still count.
                    if (System.Math.Abs(burringItem.Length) >= half - 0.01)
                    {
                        //バーリング高さを求める
                        double mainOutSize = 0.0;
                        // GetBurringHeight returns the height and also fills mainOutSize with the
                        // main pipe's outer diameter.
                        double burringHeightsREF = GetBurringHeight(fent, node, items, ref mainOutSize);//外径もわかる
                        // A positive passed height overrides the computed one only for nodes that
                        // are not new.
                        if (burringHeight > 0.0 && (node.Flag & NodeFlag.ON_NEW_ENTITY) == 0)
                        {
                            burringHeightsREF = burringHeight; // 範囲変更の場合
                        }
                        // The offset is sqrt((mainOut/2)² − half²). For example, mainOut 114.3 and
                        // a branch of 60.5 give sqrt(3266.12−915.06), about 48.49. If the branch
                        // is as wide as the main pipe or wider, the offset stays 0.
                        double x = System.Math.Pow(mainOutSize * 0.5, 2.0); //外径//テーパ管は大きいのを使って
                        double t1 = x - System.Math.Pow(half, 2.0);
                        if (t1 > 0.0)
                        {

                            radiusLegth = System.Math.Sqrt(t1);
                        }
                        // The value is the main radius plus the burring height minus the offset.
                        // With height 8 that is 57.15+8−48.49, about 16.66, which is stored in the
                        // parameter "パラメータＸ".
                        double result = mainOutSize * 0.5 + burringHeightsREF - radiusLegth;
                        string parm = "パラメータＸ";
                        fent.SetParameter(parm, result.ToString());

                        //切り管なら、バーリング高さも再設定する
                        if (node.IsOnNewEntityFlag())
                        {
                            // Only on a new node is the burring's Height also set to the height
                            // used.
                            Burring bur = fent as Burring;
                            if (bur != null)
                            {
                                bur.Height = burringHeightsREF;
                            }
                        }
                    }
                    MoveArg marg = new MoveArg();
                    // The move is |L| minus the offset. When the length test above failed, the
                    // offset is 0, so the entity moves the full |L| and port 1 ends at length 0.
                    marg.MoveVector = burringItem.Vector * (System.Math.Abs(burringItem.Length) - radiusLegth);

                    fent.Move(marg);

                    PartsAlignmentInfo AlignInfo = fent.PartsAlignmentInfo;
                    node.Movement.Set(AlignInfo);

                    burringItem.Copy(fent.ChainedItems[1]);
                    burringItem.Length = -radiusLegth;
                }
                // The updated port is written into the entity's chained items, replacing port 1.
                fent.ChainedItems.Update(burringItem);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// バーリング高さを取得する
        /// </summary>
        /// <param name="fent"></param>
        /// <param name="node"></param>
        /// <param name="items"></param>
        /// <param name="mainOutSize"></param>
        /// <returns></returns>
        private double GetBurringHeight(
            FacilityEntity fent,
            ContainerNode node,
            ChainedItems items,
            ref double mainOutSize)
        {
            // items[1] and its Size must be present. The aggregate name maps to a settings
            // material key, and any other name stays "Steel".
            string aggregateName = items[1].Size.GetAggregateName();
            string materialName = "Steel";

            if (!string.IsNullOrEmpty(aggregateName))
            {
                if (aggregateName == "ステンレス鋼管")
                {
                    materialName = "Stainless";
                }
                else if (aggregateName == "一般配管用ステンレス鋼管")
                {
                    materialName = "StainlessT";
                }
                else if (aggregateName == "サニタリー管")
                {
                    materialName = "Sanitary";
                }
            }
            double mainSize = 0.0;
            // Main sizes come from the wedge parent route node. Exact Pipe or FlexiblePipe types
            // give Value1 and Value2 directly; otherwise the node's WorkSize.Peek() values are
            // used. If none apply, both sizes stay as they were.
            ContainerNode parentNode = node.GetWedgeParentRouteNode();
            if (parentNode != null && parentNode.ID > 0)
            {
                DbEntity des = FindEntity(parentNode.ID);
                // GetType() equality matches only these exact classes, so a subclass falls through
                // to the WorkSize branch.
                if (des != null && des.GetType() == typeof(Pipe))
                {
                    Pipe p = des as Pipe;
                    if (p != null)
                    {
                        mainSize = p.Size.Value1;
                        mainOutSize = p.Size.Value2;
                    }
                }
                else if (des != null && des.GetType() == typeof(FlexiblePipe))
                {
                    FlexiblePipe p = des as FlexiblePipe;
                    if (p != null)
                    {
                        mainSize = p.Size.Value1;
                        mainOutSize = p.Size.Value2;
                    }
                }
                else if (parentNode.WorkSize != null && parentNode.WorkSize.Count > 0)
                {
                    mainSize = parentNode.WorkSize.Peek().Value1;
                    mainOutSize = parentNode.WorkSize.Peek().Value2;
                }

            }
            else if (parentNode != null && parentNode.WorkSize != null && parentNode.WorkSize.Count > 0)
            {
                mainSize = parentNode.WorkSize.Peek().Value1;
                mainOutSize = parentNode.WorkSize.Peek().Value2;
            }

            Burring bur = fent as Burring;

            // A non-zero SettingHeight on the burring is returned directly. mainOutSize is still
            // filled for the caller.
            if (bur != null && bur.SettingHeight != 0.0)
            {
                double result = bur.SettingHeight; // プロパティに指定されたらコレ
                GC.KeepAlive(this);
                return result;
            }
            // The settings key joins the material and main size, for example
            // "BurringHeight.Stainless.50" for size 50. When the key is missing, the height is 8.
            double valueOrDefault = ValleLia.Application.Settings.GetDouble("BurringHeight." + materialName + "." + mainSize, 8);
            GC.KeepAlive(this);
            return valueOrDefault;
        }
        #endregion
    }
}
