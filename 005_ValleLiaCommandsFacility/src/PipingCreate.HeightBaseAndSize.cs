/*
 * Works out the height, base direction and size of a piping or duct element as it is placed.
 * SetEntityHeightData reads the entity being connected to and its chained items. From them it sets
 * the Z of the shared basePoint, the shared baseVector and planBaseHeight, and it passes the
 * height to settingPanel and updnPanel through SetPanelHeight. In plan mode with materialMode
 * below 2, the height comes from the floor height of the purpose on the current layer instead of
 * from geometry. GetSize reads a size from the parts subset named by panel.PartsSubSetID and can
 * copy it back into panel, while SetSize converts an incoming size into the subset's category
 * before writing it; both restore editSize before returning. GetBaseVector, SetBasePoint and
 * SetLayerFromLayerID are smaller helpers that update the base direction, the select point and the
 * current layer.
 */
using System;
using Generic = System.Collections.Generic;
using System.Windows.Forms;
using Drawing = System.Drawing;

using Db = ValleLia.Databases;
using ED = ValleLia.Entities.Drawing;
using E = ValleLia.Entities;
using EG = ValleLia.Entities.General;
using EA = ValleLia.Entities.Architecture;
using EF = ValleLia.Entities.Facility;
using EFI = ValleLia.Entities.FacilityItems;
using G = ValleLia.Math;
using Sp = SpreadsheetGear;
using ValleLia.Entities.Drawing;
using System.Data;

namespace ValleLia.Commands.Facility
{
    public partial class PipingCreate : FacilityCommand
    {
        /// <summary>
        /// 機器高さ設定処理
        /// </summary>
        /// <param name="facilityEntity"></param>
        void SetEntityHeightData(EF.FacilityEntity facilityEntity, EFI.ChainedItem item, EF.ContainerNode node)
        {
            // A null entity leaves every field and panel untouched; everything below is derived
            // from the entity being connected to.
            if (facilityEntity != null)
            {
                // 高さの編集は必要な時だけにしてメッセージが頻発するのを防ぐ
                bool setHeight = false;
                // setHeight decides whether the computed height is written back into the panels.
                // It starts true only when editHeight is false, settingPanel is in
                // ConnectHeightMode and HeightControlChange is false; heightCoercionUpdateFlag
                // forces it true regardless.
                if (!editHeight && settingPanel != null && settingPanel.ConnectHeightMode)
                {
                    if (!settingPanel.HeightControlChange)
                    {
                        setHeight = true;
                    }
                }
                if (heightCoercionUpdateFlag)
                {
                    setHeight = true;
                }

                // up_Down is true when basePointNormal lies along Z, meaning the point was picked
                // on a horizontal plane; that case runs the long branch below, and any other
                // normal runs the side-direction branch at the end.
                bool up_Down = false;
                G.Point nv = G.Point.ZVector;
                if (basePointNormal.IsParallel(nv))
                {
                    up_Down = true;
                }

                // 親の高さに合わせるチェック状態を保持する
                bool connectBaseFlag = false;
                // The panel height is saved before any step changes it. When connect mode is
                // switched on automatically below, this value is put back on the
                // route-without-item path and on the chamber or hood wall path, replacing the
                // computed height.
                double bakCheckHeight = settingPanel.Height;
                // 自動的に親の高さに合わせるを変更したときにTrue
                if (settingPanel.VisibleLevelUpControl && !settingPanel.ConnectHeightMode && auteConnectHeightMode)
                {
                    // Automatic switch-on happens when the level-up control is visible, connect
                    // mode is off and auteConnectHeightMode is set; it also sets
                    // HeightControlChange, forces setHeight and marks connectBaseFlag so the saved
                    // height is restored later.
                    settingPanel.ConnectHeightMode = true;
                    settingPanel.HeightControlChange = true;
                    connectBaseFlag = true;
                    setHeight = true;
                }

                if (settingPanel.ConnectHeightMode)
                {
                    // 親の高さに合わせるのチェックが有効の時は元になるラインの始点への接続を行わない
                    settingPanel.ConnectEntity = true;
                }

                // Three cases follow: a chained item to connect to was given; no item, but the
                // entity is a route; otherwise a wall connection (connectNo below zero) or an
                // equipment connection.
                if (up_Down)
                {
                    if (item != null)
                    {
                        // Vertical item: no height is projected from it. Without setHeight only a
                        // route changes anything, moving basePoint to the panel height, which in
                        // plan mode is first replaced by the purpose height. With setHeight the
                        // panel follows basePoint instead.
                        if (item.Vector.IsParallel(G.Point.ZVector))
                        {
                            if (!setHeight)
                            {
                                if (facilityEntity.IsRoute())
                                {
                                    if (Application.PlanMode && materialMode < 2)
                                    {
                                        EF.Purpose purpose = GetPurposeEntityOfLayer();
                                        if (purpose != null)
                                        {
                                            SetPanelHeight(purpose.Height);
                                        }
                                    }
                                    basePoint.Z = settingPanel.Height;
                                }
                            }
                            else
                            {
                                settingPanel.BaseFloorName = facilityEntity.BaseFloorName;
                                if (updnPanel != null)
                                {
                                    updnPanel.BaseFloorName = facilityEntity.BaseFloorName;
                                }
                                editHeight = false;
                                // The panel is first set to the picked Z; in plan mode with an
                                // up/down panel it is then overwritten by the height derived from
                                // the base floor name and the purpose height, and planBaseHeight
                                // follows the last value written.
                                SetPanelHeight(basePoint.Z);
                                planBaseHeight = basePoint.Z;
                                if (Application.PlanMode && materialMode < 2 && updnPanel != null)
                                {
                                    EF.Purpose purpose = GetPurposeEntityOfLayer();
                                    if (purpose != null)
                                    {
                                        double h = FloorHeightSetting.GetHeight(updnPanel.BaseFloorName, purpose.Height);
                                        SetPanelHeight(h);
                                        planBaseHeight = h;
                                    }
                                }
                            }
                            // A vertical item vector says nothing about how a rectangular section
                            // is turned, so the item's YVector becomes the base direction for
                            // rectangular ducts.
                            EFI.Size size = item.Size;
                            if (size != null && size.IsRectDuctType())
                            {
                                baseVector = item.YVector;
                            }
                        }
                        else
                        {
                            // This applies only when the pick came from a select point with a
                            // panel and the connection number is positive.
                            if (selectPoint != null && selectPoint.Panel != null && connectNo > 0)
                            {
                                if (node == null ||
                                    (!node.Movement.IsRoute() && (!node.Movement.CanChangeParts() || !node.Movement.CanTurn())))
                                {
                                    // A one-way item fixes the angle pitch to 180.0. The earlier
                                    // pitch is stored in strReviseMode only while it is empty, so
                                    // repeated calls keep the first saved value instead of 180.0.
                                    if (item.IsOneWayScope())
                                    {
                                        if (string.IsNullOrEmpty(strReviseMode))
                                        {
                                            strReviseMode = selectPoint.Panel.AnglePitch;
                                        }
                                        selectPoint.Panel.AnglePitch = "180.0";
                                    }
                                }
                            }
                            // The item direction is flattened to XY, so projecting basePoint onto
                            // the line through item.Point gives a point beside the pick that keeps
                            // the item's own height.
                            G.Point vector = item.Vector.UnitVectorXY();
                            G.Point projectionPoint = item.Point + vector;
                            
                            G.Point line = G.Line.Project(item.Point, projectionPoint, basePoint);

                            // These defaults for alignment and offset feed the projection below;
                            // the plan-mode block can override both.
                            int alignment = settingPanel.VerticalAlignment;
                            double upDownOffset = 0;
                            if (Application.PlanMode && materialMode < 2 && updnPanel != null)
                            {
                                // Plan mode covers routes, entities with ContainerID 0 and nodes
                                // whose parts cannot change. Alignment is forced to 2 for a
                                // rectangular duct and to 0 otherwise. Only routes add Pitch times
                                // UpDownFlag; for example, Pitch 100 and UpDownFlag 1 give an
                                // offset of 100.
                                if (facilityEntity.IsRoute() || facilityEntity.ContainerID == 0 || (node != null && !node.Movement.CanChangeParts()))
                                {
                                    alignment = item.Size != null && item.Size.IsRectDuctType() ? 2 : 0;
                                    if (facilityEntity.IsRoute())
                                    {
                                        upDownOffset = updnPanel.Pitch * updnPanel.UpDownFlag;
                                    }
                                    EF.Purpose purpose = GetPurposeEntityOfLayer();
                                    if (purpose != null)
                                    {
                                        if (setHeight)
                                        {
                                            settingPanel.BaseFloorName = facilityEntity.BaseFloorName;
                                            updnPanel.BaseFloorName = facilityEntity.BaseFloorName;
                                        }
                                        // The panel height becomes the purpose's floor height plus
                                        // the offset, and basePoint is moved to that height.
                                        updnPanel.FlatHeightPlan();
                                        double h = FloorHeightSetting.GetHeight(updnPanel.BaseFloorName, purpose.Height) + upDownOffset;
                                        SetPanelHeight(h);
                                        planBaseHeight = h;
                                        basePoint.Z = settingPanel.Height;
                                    }
                                    baseVector = item.Vector;
                                    // Non-route entities stop here with the floor-based height.
                                    // Routes continue, and the projection below overwrites
                                    // basePoint.Z; the panel keeps the floor-based height unless
                                    // setHeight rewrites it as the projected Z plus the same
                                    // offset.
                                    if (!facilityEntity.IsRoute())
                                    {
                                        GC.KeepAlive(this);
                                        return;
                                    }
                                }
                            }

                            // The vertical part of the offset that GetOffsetVectorV returns for
                            // the chosen alignment is subtracted from the projected height. For
                            // example, an item at Z 3000 whose offset has Z 150 gives basePoint.Z
                            // 2850.
                            G.Point v = EF.Container.GetOffsetVectorV(G.Point.Empty, item.Vector, item, alignment);
                            basePoint.Z = line.Z - v.Z;

                            if (setHeight)
                            {
                                settingPanel.BaseFloorName = facilityEntity.BaseFloorName;
                                if (updnPanel != null)
                                {
                                    updnPanel.BaseFloorName = facilityEntity.BaseFloorName;
                                }
                                editHeight = false;
                                SetPanelHeight(basePoint.Z + upDownOffset);
                                planBaseHeight = basePoint.Z + upDownOffset;
                            }
                            // The item direction becomes the base direction of the new element.
                            baseVector = item.Vector;
                        }
                    }
                    else if (facilityEntity.IsRoute())
                    {
                        // Index 1 is the chained item used as the route's reference segment, here
                        // and in GetBaseVector.
                        EFI.ChainedItem bItem = facilityEntity.get_ChainedItem(1);
                        if (bItem != null)
                        {
                            // A vertical first segment takes the panel height, or the purpose
                            // height in plan mode, directly and returns early, so the
                            // connectBaseFlag restore further down is not reached on this path.
                            if (bItem.Vector.IsParallel(G.Point.ZVector))
                            {
                                if (Application.PlanMode && materialMode < 2 && updnPanel != null)
                                {
                                    EF.Purpose purpose = GetPurposeEntityOfLayer();
                                    if (purpose != null)
                                    {
                                        double h = FloorHeightSetting.GetHeight(updnPanel.BaseFloorName, purpose.Height);
                                        SetPanelHeight(h);
                                        planBaseHeight = h;
                                    }
                                }
                                basePoint.Z = settingPanel.Height;
                                // 管用方向ベクトル格納
                                if (bItem.Size != null && bItem.Size.IsRectDuctType())
                                {
                                    baseVector = bItem.YVector;
                                }
                                return;
                            }
                        }
                        double upDown = 0;
                        // DuctORBox is true only when the runtime type is exactly EF.Duct; a
                        // subclass of it compares unequal.
                        settingPanel.DuctORBox = facilityEntity.GetType() == typeof(EF.Duct);
                        if (Application.PlanMode && materialMode < 2 && updnPanel != null)
                        {
                            if (bItem != null)
                            {
                                // Unlike the item case, the full unit vector is used here, so on a
                                // sloped segment the projected Z follows the slope at the picked
                                // position.
                                G.Point vector = bItem.Vector.UnitVector();
                                G.Point projectionPoint = bItem.Point + vector;
                                G.Point line = G.Line.Project(bItem.Point, projectionPoint, basePoint);

                                int alignment = 0;
                                // The projection is taken only when the route has a reference
                                // segment; otherwise basePoint.Z is kept as it is.
                                alignment = bItem.Size != null && bItem.Size.IsRectDuctType() ? 2 : 0;
                                G.Point v = EF.Container.GetOffsetVectorV(G.Point.Empty, bItem.Vector, bItem, alignment);
                                basePoint.Z = line.Z - v.Z;
                            }
                            // upDown is nonzero only in plan mode; on the GetHeight path it stays
                            // 0.
                            upDown = updnPanel.Pitch * updnPanel.UpDownFlag;
                        }
                        else
                        {
                            // Outside plan mode the height comes from GetHeight with both panel
                            // alignments and the size from GetSize(), which also writes that size
                            // into panel.
                            basePoint.Z = GetHeight(bItem, settingPanel.VerticalAlignment, settingPanel.LevelUpAlignment, GetSize(), basePoint, false);
                        }
                        if (setHeight)
                        {
                            // When connect height is selected or an up/down panel exists, the
                            // floor name is copied and the vertical alignment is set to
                            // LevelUpAlignment without raising the panel's change event.
                            if (settingPanel.IsSelectedConnectHeight() || updnPanel != null)
                            {
                                settingPanel.BaseFloorName = facilityEntity.BaseFloorName;
                                settingPanel.SetVerticalAlignmentNoEvent(settingPanel.LevelUpAlignment);
                                if (updnPanel != null)
                                {
                                    updnPanel.BaseFloorName = facilityEntity.BaseFloorName;
                                }
                            }
                            editHeight = false;
                            SetPanelHeight(basePoint.Z + upDown);
                            planBaseHeight = basePoint.Z + upDown;
                        }
                        // 親の高さに合わせるの項目を変更したときの高さの変更を入力高さでおこなう
                        if (connectBaseFlag)
                        {
                            // This runs after the setHeight block, so the saved height wins over
                            // the computed one.
                            SetPanelHeight(bakCheckHeight);
                            planBaseHeight = bakCheckHeight;
                        }
                        if (bItem != null)
                        {
                            baseVector = bItem.Vector.Vertical();
                        }
                    }
                    else
                    {
                        // 壁面接続かの判定
                        if (connectNo < 0)
                        {
                            // 壁面
                            if (Application.PlanMode && materialMode < 2 && updnPanel != null)
                            {
                                // Wall connection in plan mode: the floor height of the layer's
                                // purpose replaces any geometric height and basePoint follows it;
                                // without a purpose, only the floor names change.
                                if (setHeight)
                                {
                                    settingPanel.BaseFloorName = facilityEntity.BaseFloorName;
                                    updnPanel.BaseFloorName = facilityEntity.BaseFloorName;
                                }
                                EF.Purpose purpose = GetPurposeEntityOfLayer();
                                if (purpose != null)
                                {
                                    updnPanel.FlatHeightPlan();
                                    double h = FloorHeightSetting.GetHeight(updnPanel.BaseFloorName, purpose.Height);
                                    SetPanelHeight(h);
                                    planBaseHeight = h;
                                    basePoint.Z = settingPanel.Height;
                                }
                            }
                            else
                            {
                                // Chambers, and hoods that are diffusers, supply item2, the
                                // chained item taken from their rectangle at basePoint and
                                // baseVector; it feeds GetHeight below.
                                EFI.ChainedItem item2 = null;
                                EF.Chamber chamber = facilityEntity as EF.Chamber;
                                if (chamber != null)
                                {
                                    G.Point po = G.Point.Empty;
                                    chamber.GetChainedItem(basePoint, po, true);
                                    item2 = chamber.GetRectangleToChainedItem(basePoint, baseVector);
                                }
                                else if (facilityEntity.IsHood())
                                {
                                    EF.Diffuser diffuser = facilityEntity as EF.Diffuser;
                                    if (diffuser != null)
                                    {
                                        G.Point po = G.Point.Empty;
                                        diffuser.GetChainedItem(basePoint, po, true);
                                        item2 = diffuser.GetRectangleToChainedItem(basePoint, baseVector);
                                    }
                                }

                                // Any other wall-connected entity keeps the picked Z, and with
                                // setHeight the panel is set to it. A cell at start, or in
                                // connect-height mode, first gets vertical alignment 2.
                                if (chamber == null && !facilityEntity.IsHood())
                                {
                                    if (setHeight)
                                    {
                                        if (facilityEntity is EF.Cell)
                                        {
                                            if (onStartFlag || settingPanel.IsConnectHeight)
                                            {
                                                settingPanel.VerticalAlignment = 2;
                                            }
                                        }
                                        settingPanel.BaseFloorName = facilityEntity.BaseFloorName;
                                        if (updnPanel != null)
                                        {
                                            updnPanel.BaseFloorName = facilityEntity.BaseFloorName;
                                        }
                                        editHeight = false;
                                        SetPanelHeight(basePoint.Z);
                                        planBaseHeight = basePoint.Z;
                                    }
                                }
                                else
                                {
                                    // materialMode 1 tags the panel with a target kind, checked in
                                    // the order hood, box, chamber, so an entity matching more
                                    // than one takes the first.
                                    if (materialMode == 1)
                                    {
                                        // ダクトモード場合
                                        if (facilityEntity.IsHood())
                                        {
                                            settingPanel.DuctORBox = true;
                                            settingPanel.TargetType = PipingCreateSettingPanel.DuctTargetType.Hood;
                                        }
                                        else if (facilityEntity.IsDuctBox())
                                        {
                                            settingPanel.DuctORBox = true;
                                            settingPanel.TargetType = PipingCreateSettingPanel.DuctTargetType.Box;
                                        }
                                        else if (facilityEntity.IsChamber())
                                        {
                                            settingPanel.DuctORBox = true;
                                            settingPanel.TargetType = PipingCreateSettingPanel.DuctTargetType.Chamber;
                                        }
                                    }
                                    // The height is always computed, but it reaches the panel only
                                    // when setHeight is true; connectBaseFlag then replaces it
                                    // with the saved height.
                                    double height = GetHeight(item2, settingPanel.VerticalAlignment, settingPanel.LevelUpAlignment, GetSize(), basePoint);
                                    if (setHeight)
                                    {
                                        if (settingPanel.IsSelectedConnectHeight() || updnPanel != null)
                                        {
                                            settingPanel.BaseFloorName = facilityEntity.BaseFloorName;
                                            settingPanel.SetVerticalAlignmentNoEvent(settingPanel.LevelUpAlignment);
                                            if (updnPanel != null)
                                            {
                                                updnPanel.BaseFloorName = facilityEntity.BaseFloorName;
                                            }
                                        }
                                        editHeight = false;
                                        SetPanelHeight(height);
                                        planBaseHeight = height;
                                    }
                                    // 親の高さに合わせるの項目を変更したときの高さの変更を入力高さでおこなう
                                    if (connectBaseFlag)
                                    {
                                        SetPanelHeight(bakCheckHeight);
                                        planBaseHeight = bakCheckHeight;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // 機器
                            if (setHeight)
                            {
                                // Equipment connection (connectNo zero or above) keeps the picked
                                // Z and reports it to the panels only when setHeight is true.
                                settingPanel.BaseFloorName = facilityEntity.BaseFloorName;
                                if (updnPanel != null)
                                {
                                    updnPanel.BaseFloorName = facilityEntity.BaseFloorName;
                                }

                                editHeight = false;
                                SetPanelHeight(basePoint.Z);
                                planBaseHeight = basePoint.Z;
                            }
                        }
                    }
                }
                else
                {
                    // 横方向の場合
                    if (item != null)
                    {
                        // Side input: the item height is projected with the panel's vertical
                        // alignment, as in the item case above but without any plan-mode override.
                        G.Point v = item.Vector.UnitVectorXY();
                        G.Point p2 = item.Point + v;
                        G.Point l = G.Line.Project(item.Point, p2, basePoint);

                        G.Point v2 = EF.Container.GetOffsetVectorV(G.Point.Empty, item.Vector, item, settingPanel.VerticalAlignment);
                        basePoint.Z = l.Z - v2.Z;
                        baseVector = item.Vector;
                    }
                    else if (facilityEntity.IsRoute())
                    {
                        // A route with no slope and no bend takes its base direction from the
                        // first segment, or the X axis when there is none; any slope or bend uses
                        // the Z axis.
                        if (G.Calc.IsNearZero(angleSettingPanel.Slope) && G.Calc.IsNearZero(angleSettingPanel.Bend))
                        {
                            EFI.ChainedItem bItem = facilityEntity.get_ChainedItem(1);
                            if (bItem != null)
                            {
                                baseVector = bItem.Vector.Vertical();
                            }
                            else
                            {
                                baseVector = G.Point.XVector;
                            }
                        }
                        else
                        {
                            baseVector = G.Point.ZVector;
                        }
                    }
                    else
                    {
                        // Cells only adjust the alignment here; basePoint.Z stays as picked.
                        if (setHeight)
                        {
                            if (facilityEntity is EF.Cell)
                            {
                                if (onStartFlag || settingPanel.IsConnectHeight)
                                {
                                    settingPanel.VerticalAlignment = 2;
                                }
                            }
                        }
                    }
                    // Unlike the horizontal-plane branch, this branch always updates the panels
                    // and clears editHeight, whatever setHeight is.
                    settingPanel.BaseFloorName = facilityEntity.BaseFloorName;
                    if (updnPanel != null)
                    {
                        updnPanel.BaseFloorName = facilityEntity.BaseFloorName;
                    }
                    editHeight = false;
                    SetPanelHeight(basePoint.Z);
                    planBaseHeight = basePoint.Z;
                }
            }
        }

        /// <summary>
        /// 機器の基準ベクトル取得
        /// 主に機器のルート情報から配管の方向への垂直方向の取得を行う
        /// </summary>
        /// <param name="id"></param>
        /// <param name="bVector"></param>
        void GetBaseVector(uint id, G.Point normal, ref G.Point bVector)
        {
            // The entity is looked up by id and, for a route, bVector is taken from its first
            // chained item. An id that is not found, an entity that is not a route, or a route
            // without that item leaves bVector unchanged.
            EF.FacilityEntity facilityEntity = FindEntity(id) as EF.FacilityEntity;
            if (facilityEntity != null)
            {
                if (facilityEntity.IsRoute())
                {
                    // ルート情報がある時は直角方向の情報を作成する
                    EFI.ChainedItem item = facilityEntity.get_ChainedItem(1);
                    if (item != null)
                    {
                        // When both the input normal and the segment are vertical, the method
                        // returns before bVector is assigned, so bVector keeps its incoming value.
                        if (normal.IsParallel(G.Point.ZVector))
                        {
                            if (item.Vector.IsParallel(G.Point.ZVector))
                            {
                                EFI.Size size = item.Size;
                                if (size != null && size.IsRectDuctType())
                                {
                                    baseVector = item.YVector;
                                }
                                GC.KeepAlive(this);
                                return;
                            }
                        }
                        bVector = item.Vector;
                        // pipeKind 0, which the existing comment calls piping, flattens gentle
                        // slopes; other kinds keep the segment vector with its slope.
                        if (pipeKind == 0)
                        {
                            // 配管
                            if (!G.Calc.IsNearZero(item.Vector.Z))
                            {
                                // 垂直上向きベクトルではない場合
                                if (!item.Vector.IsParallel(G.Point.ZVector))
                                {
                                    // アプリケーション設定から2度以下の勾配を継承する
                                    string key = "StaticSettings.Facility.TiltMax";
                                    // The tilt limit in degrees comes from the application
                                    // setting, with a default of 2; any value below 0.001 is
                                    // replaced by 2.
                                    double s = Application.Settings.GetDouble(key, 2);
                                    if (s < 0.001)
                                    {
                                        s = 2;
                                    }
                                    double z = item.Vector.Z;
                                    double l = item.Vector.LengthXY();
                                    double rad;
                                    // div is the horizontal length over the rise, so 1 / div is
                                    // the tangent of the segment's elevation. The division is
                                    // defined because Z was checked nonzero above. A div near zero
                                    // means an almost vertical segment, which is never flattened.
                                    double div = l / z;
                                    if (!G.Calc.IsNearZero(div))
                                    {
                                        rad = G.Angle.ToRadian(s);
                                        // 基準傾斜以下の場合傾斜なしと判定する
                                        if (System.Math.Abs(1 / div) < System.Math.Tan(rad))
                                        {
                                            // Example: with a limit of 2 degrees, tan is about
                                            // 0.0349. A vector with XY length 1 and Z 0.02 gives
                                            // 0.02, which is below the limit, so bVector becomes
                                            // its XY unit direction; Z 0.05 keeps the slope.
                                            bVector = bVector.UnitVectorXY();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 入力位置座標を設定
        /// </summary>
        /// <param name="point"></param>
        /// <param name="vector"></param>
        void SetBasePoint(G.Point point, G.Point vector)
        {
            // Nothing happens unless basePointFlag is set and both selectPoint and conditionPanel
            // exist.
            if (basePointFlag)
            {
                if (selectPoint != null)
                {
                    if (conditionPanel != null)
                    {
                        // With RouteBase the vector is passed to the select point along with the
                        // point; otherwise only the point is passed.
                        if (conditionPanel.RouteBase)
                        {
                            selectPoint.SetBasePoint(point, vector);
                        }
                        else
                        {
                            selectPoint.SetBasePoint(point);
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// パーツのサブセットよりサイズ情報を取得
        /// </summary>
        /// <param name="subset"></param>
        /// <returns></returns>
        EFI.Size GetSize(EF.PartsSubSet subset)
        {
            // A null subset returns a new, empty Size with no category and no values.
            EFI.Size size = new EFI.Size();
            if (subset != null)
            {
                string cat = null;
                // The category comes from the subset. An electric subset without one borrows its
                // first pipe's size type, and any other subset leaves the category unset.
                if (subset.GetSizeCategory(ref cat))
                {
                    size.Category = cat;
                }
                else
                {
                    // カテゴリ名がない場合
                    // 内部に配管を使用している場合
                    if (subset.IsElectric())
                    {
                        if (subset.Pipes != null && subset.Pipes.Count > 0)
                        {
                            size.Category = subset.Pipes[0].GetSizeType();
                        }
                    }
                }
                // The values come from panel whenever the subset is not null. A fixed-size busduct
                // first asks panel.GetBusductSize to fill the size and falls back to Size1 to
                // Size3 only when that returns false.
                if (subset.IsElFixSizeBusduct())
                {
                    if (!panel.GetBusductSize(size))
                    {
                        size.Set(panel.Size1, panel.Size2, panel.Size3);
                    }
                }
                else
                {
                    size.Set(panel.Size1, panel.Size2, panel.Size3);
                }
            }
            GC.KeepAlive(this);
            return size;
        }

        /// <summary>
        /// サイズ情報を取得
        /// </summary>
        /// <param name="UpdatePanel">サイズ情報を更新するとき</param>
        /// <returns></returns>
        EFI.Size GetSize(bool UpdatePanel)
        {
            // editSize is saved and restored, so on return it has the caller's value whatever the
            // panel assignments below did.
            bool bak = editSize;
            EFI.Size size = new EFI.Size();
            // A missing subset returns an empty Size and leaves panel unchanged.
            EF.PartsSubSet subset = FindEntity(panel.PartsSubSetID) as EF.PartsSubSet;
            if (subset != null)
            {
                size = GetSize(subset);
                // Each size kind is completed from the subset: pipe sizes are looked up, and a
                // rectangular duct's outer size is updated. With UpdatePanel, panel receives the
                // inside size for pipes, the gas and liquid sizes for two- and three-pipe
                // refrigerant, the width and height for rectangular ducts, and Value1 for anything
                // else.
                if (size.IsPipeType())
                {
                    subset.FindPipeSize(size);
                    if (UpdatePanel)
                    {
                        panel.Size1 = size.Inside;
                    }
                }
                else if (size.IsRefrigerantPipe2Type())
                {
                    subset.FindPipeSize(size);
                    if (UpdatePanel)
                    {
                        panel.Size1 = size.GasInside;
                        panel.Size2 = size.LiquidInside;
                        panel.SetRefrigerantPipSize();
                    }
                }
                else if (size.IsRefrigerantPipe3Type())
                {
                    subset.FindPipeSize(size);
                    if (UpdatePanel)
                    {
                        panel.Size1 = size.GasInside;
                        panel.Size2 = size.Gas2Inside;
                        panel.Size3 = size.LiquidInside;
                        panel.SetRefrigerantPipSize();
                    }
                }
                else if (size.IsRectDuctType())
                {
                    subset.UpdateRectDuctOutsize(size);
                    if (UpdatePanel)
                    {
                        panel.Size1 = size.W;
                        panel.Size2 = size.H;
                    }
                }
                else
                {
                    if (UpdatePanel)
                    {
                        panel.Size1 = size.Value1;
                    }
                }
            }
            editSize = bak;
            return size;
        }

        /// <summary>
        /// サイズ情報を取得
        /// </summary>
        /// <returns></returns>
        EFI.Size GetSize()
        {
            // Shorthand that always copies the size back into panel.
            return GetSize(true);
        }

        /// <summary>
        /// 選択中のレイヤーに置いてある用途インスタンスのサイズから今作っているものの平面サイズを取得する
        /// </summary>
        /// <param name="partsSubSet"></param>
        /// <returns></returns>
        private EFI.Size GetPurposePlanSize(EF.PartsSubSet partsSubSet = null)
        {
            // Uses the given subset, or the one named by panel.PartsSubSetID when none is passed.
            // Returns null when there is no subset, no purpose on the current layer, or no default
            // plan size for that subset.
            EF.PartsSubSet subset = partsSubSet;
            if (subset == null)
            {
                subset = FindEntity(panel.PartsSubSetID) as EF.PartsSubSet;
                if (subset == null)
                {
                    return null;
                }
            }
            EF.Purpose purpose = GetPurposeEntityOfLayer();
            if (purpose != null)
            {
                EFI.Size size = purpose.GetDefaultPlanSize(subset);
                if (size != null)
                {
                    GC.KeepAlive(this);
                    return size;
                }
            }
            return null;
        }



        /// <summary>
        /// Writes a size into panel after converting it to the category of the current parts
        /// subset; with isNeck the size is kept as given. A null or empty size changes nothing.
        /// </summary>
        void SetSize(EFI.Size setSize, bool isNeck)
        {
            if (setSize != null && !setSize.IsEmpty())
            {
                bool bak = editSize;
                string sizeCategory = null;
                EF.PartsSubSet subset = FindEntity(panel.PartsSubSetID) as EF.PartsSubSet;
                // In plan mode the size check box is cleared when the size equals the purpose's
                // default plan size under the document's size table, and checked otherwise.
                if (Application.PlanMode && materialMode < 2)
                {
                    EFI.Size planSize = GetPurposePlanSize(subset);
                    if(setSize.IsEquals(planSize, EFI.Size.GetSizeTable(DocumentSettings)))
                    {
                        panel.SizeCheckBoxChecked = false;
                    }
                    else
                    {
                        panel.SizeCheckBoxChecked = true;
                    }
                }
                // The category is resolved as in GetSize(subset): the subset's own, or the first
                // pipe's size type for an electric subset. With no category at all, panel is left
                // unchanged apart from the check box.
                if (subset != null)
                {
                    if (!subset.GetSizeCategory(ref sizeCategory))
                    {
                        // カテゴリ名がない場合
                        // 内部に配管を使用している場合
                        sizeCategory = null;
                        if (subset.IsElectric())
                        {
                            if (subset.Pipes != null && subset.Pipes.Count > 0)
                            {
                                sizeCategory = subset.Pipes[0].GetSizeType();
                            }
                        }
                    }
                }
                if (!string.IsNullOrEmpty(sizeCategory))
                {
                    // 種別名が設定されているとき
                    if (EFI.Size.GetSizeType(sizeCategory) != setSize.Type && !isNeck)
                    {
                        // Type mismatch, ignored for a neck: a non-rectangular duct-category size
                        // going into a rectangular duct subset is converted to the subset's
                        // category. Any other size is replaced by the nearest spiral duct size,
                        // and a null result leaves panel untouched. subset cannot be null here,
                        // because a category is only found through it.
                        EFI.Size size;
                         if (subset.IsRectDuct() && !setSize.IsRectDuctType() && setSize.IsDuctCategory())
                        {
                            size = setSize.ExchangeSizeCategory(EFI.Size.GetSizeTable(DocumentSettings), sizeCategory);
                            panel.Size1 = size.Value1;
                            panel.Size2 = size.Value2;
                            panel.Size3 = 0;
                        }
                        else
                        {
                            // 設備スパイラルダクトの場合は一番近似な丸サイズを使用する
                            size = setSize.GetSpiralDuctCategoryNearSize();
                            if (size != null)
                            {
                                panel.Size1 = size.Value1;
                                panel.Size2 = 0;
                                panel.Size3 = 0;
                            }
                        } 
                    }
                    else
                    {
                        // Same type, or a neck: a neck keeps the size as given; any other size is
                        // converted into the subset's category through the document's size table.
                        EFI.Size size = setSize;
                        if (!isNeck)
                        {
                            size = setSize.ExchangeSizeCategory(EFI.Size.GetSizeTable(DocumentSettings), sizeCategory);
                        }
                        if (size.IsRectDuctType())
                        {
                            // 現在のsizeと入れ替えるsizeを比較して入れ替えるパーツが縦横逆に配置される場合はfalseを返す。
                            // 用途からの取得サイズはすべてsize1が短辺になっている
                            bool flg = panel.IsSwapSize1ToSize2(panel.SizeType, panel.Size1, panel.Size2);
                            // flg and flg2 report whether the current pair and the incoming width
                            // and height would be swapped. When the size type allows swapping and
                            // the two answers differ, the panel's sizes are swapped before the new
                            // pair is written.
                            bool flg2 = panel.IsSwapSize1ToSize2(panel.SizeType, size.W, size.H);
                            if (panel.IsSwapSizeCategory(panel.SizeType) && flg2 != flg)
                            {
                                panel.SwapSize1ToSize2(panel.SizeType);
                            }

                            panel.Size1 = size.W;
                            panel.Size2 = size.H;
                            panel.Size3 = 0;
                            panel.SetBusductSize();
                        }
                        else if (size.IsRefrigerantPipe2Type())
                        {
                            panel.Size1 = size.GasInside;
                            panel.Size2 = size.LiquidInside;
                            panel.Size3 = 0;
                            panel.SetRefrigerantPipSize();
                        }
                        else if (size.IsRefrigerantPipe3Type())
                        {
                            panel.Size1 = size.GasInside;
                            panel.Size2 = size.Gas2Inside;
                            panel.Size3 = size.LiquidInside;
                            panel.SetRefrigerantPipSize();
                        }
                        else
                        {
                            panel.Size1 = size.Value1;
                            panel.Size2 = 0;
                            panel.Size3 = 0;
                        }
                        // Neck handling on the panel is switched on or off to match isNeck
                        // whenever the same-type branch runs.
                        panel.EnabledNeckType(isNeck);
                    }
                }
                // Restoring editSize here gives the caller back its value despite the assignments
                // above.
                editSize = bak;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// サイズ情報にセットする
        /// </summary>
        /// <param name="setSize"></param>
        void SetSize(EFI.Size setSize)
        {
            SetSize(setSize, false);
        }

        /// <summary>
        /// レイヤーにIDで指定されたレイヤー情報を設定
        /// </summary>
        /// <param name="id"></param>
        void SetLayerFromLayerID(uint id)
        {
            // Only a layer whose purpose id is in LayerPanel.PurposeMask is applied; an unknown
            // layer, a missing mask or any other purpose changes nothing.
            ValleLia.Drawing.Layer l = Layers.FindLayer(id);
            if (l != null && LayerPanel.PurposeMask != null)
            {
                uint purposeID = l.PurposeID;
                if (LayerPanel.PurposeMask.Contains(purposeID))
                {
                    // The selected layer id is read before SetLayer, so in plan mode ManualChecked
                    // is set only when the layer actually changes.
                    uint selid = GetSelectedLayerID();
                    SetLayer(id);
                    if (Application.PlanMode && materialMode < 2)
                    {
                        if (selid != id)
                        {
                            LayerPanel.ManualChecked = true;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }
    }
}
