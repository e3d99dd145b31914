/*
 * Works out the shared attributes of the container that is formed when two facility entities are
 * joined. These are layer, purpose, parts subset, pen, paint, insulation and related flags. It
 * also handles a diffuser mode that connects selected diffusers to chamber boxes and then to
 * ducts. SetContainerAttribute first resolves layer, purpose and parts subset for each side. It
 * then runs an ordered chain of rules that picks one parts subset, or 0 to reject the pairing.
 * Finally it picks which entity's drawing data is inherited. Box detection, priority checks and
 * the port number -1, meaning a connection to the entity as a whole, are shared with the diffuser
 * connection path.
 */
using System;
using System.Collections.Generic;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using Layer = ValleLia.Entities.Drawing.Layer;

namespace ValleLia.Commands.Facility;

/// <summary>
/// 機器とルートの接続
/// </summary>
public partial class Connect : FacilityCommand
{
    /// <summary>
    /// コンテナの属性に接続しているエンティティの属性をセットする。
    /// </summary>
    /// <param name="container">コンテナ。</param>
    /// <param name="fentity0">一つ目のエンティティ。</param>
    /// <param name="fentity1">二つ目のエンティティ。</param>
    /// <param name="no0">一つ目のエンティティの受口番号。</param>
    /// <param name="no1">二つ目のエンティティの受口番号。</param>
    private bool SetContainerAttribute(Container container, ref FacilityEntity fentity0, ref FacilityEntity fentity1, ref short no0, ref short no1)
    {
        // A null container returns false and changes nothing. Otherwise the common attribute is
        // replaced with a fresh one, so the old attribute is gone even when the method later
        // returns false.
        if (container == null) return false;
        container.CommonAttribute = new FacilityCommonAttribute();

        Layer containerLayer0, containerLayer1;
        Purpose containerPurpose0, containerPurpose1;
        PartsSubSet containerPartsSubSet0, containerPartsSubSet1;

        containerLayer0 = null;
        containerLayer1 = null;
        containerPurpose0 = null;
        containerPurpose1 = null;
        containerPartsSubSet0 = null;
        containerPartsSubSet1 = null;

        // GetLayerPurposeSubset fills the null locals by ref, and the second lookup runs only if
        // the first succeeds. If either lookup fails, the method skips everything and returns
        // false at the end.
        if (GetLayerPurposeSubset(fentity0, no0, ref containerLayer0, ref containerPurpose0, ref containerPartsSubSet0) &&
            GetLayerPurposeSubset(fentity1, no1, ref containerLayer1, ref containerPurpose1, ref containerPartsSubSet1))
        {
            // Two pipe cells with different purposes must end up sharing one layer, purpose and
            // subset. The side not yet in a container (ContainerID 0) adopts the attributes of the
            // side that is. In every other combination, including both in containers or both free,
            // side 1 takes side 0's values.
            if (fentity0.IsPipe_Cell() && fentity1.IsPipe_Cell() && containerPurpose0.ID != containerPurpose1.ID)
            {
                if (fentity0.ContainerID == 0 && fentity1.ContainerID != 0)
                {
                    containerPurpose0 = containerPurpose1;
                    containerLayer0 = containerLayer1;
                    containerPartsSubSet0 = containerPartsSubSet1;
                }
                else
                {
                    containerPurpose1 = containerPurpose0;
                    containerLayer1 = containerLayer0;
                    containerPartsSubSet1 = containerPartsSubSet0;
                }
            }

            // Nothing between here and the check below changes PartsSubSetID, so the subset rule
            // chain is entered whenever this point is reached.
            container.CommonAttribute.PartsSubSetID = 0;
            // Layer and purpose default to side 0. For an electric purpose, they switch to side 1
            // only when side 1's layer carries a parts subset and side 0's layer does not.
            // Otherwise they switch when side 0's purpose is unset and side 1's is set.
            if (containerPurpose0 != null && containerLayer0 != null)
            {
                container.CommonAttribute.LayerID = containerLayer0.ID;
                container.CommonAttribute.PurposeID = containerPurpose0.ID;

                if (containerPurpose0.IsElectric())
                {
                    if (containerLayer1 != null)
                    {
                        if (containerLayer1.PartsSubSetID != 0 && containerLayer0.PartsSubSetID == 0)
                        {
                            container.CommonAttribute.LayerID = containerLayer1.ID;
                            container.CommonAttribute.PurposeID = containerPurpose1.ID;
                        }
                    }
                }
                else
                {
                    if (containerPurpose1 != null && containerLayer1 != null)
                    {
                        if (!containerPurpose1.IsNoSetting() && containerPurpose0.IsNoSetting())
                        {
                            container.CommonAttribute.LayerID = containerLayer1.ID;
                            container.CommonAttribute.PurposeID = containerPurpose1.ID;
                        }
                    }
                }
            }

            if (container.CommonAttribute.PartsSubSetID == 0)
            {
                // A negative port number on a chamber or cardboard duct box means the route
                // connects to the box as a whole. The container then takes the route's own parts
                // subset. It falls back to the subset looked up for the route's side when the
                // route reports 0.
                if (no0 < 0 && (fentity0.IsChamber() || fentity0.IsCardboardDuctBox()) && fentity1.IsRoute())
                {
                    uint partsSubsetID = fentity1.GetPartsSubSetID();

                    if (partsSubsetID == 0) partsSubsetID = containerPartsSubSet1.ID;

                    container.CommonAttribute.PartsSubSetID = partsSubsetID;
                }
                else if (no1 < 0 && (fentity1.IsChamber() || fentity1.IsCardboardDuctBox()) && fentity0.IsRoute())
                {
                    uint partsSubsetID = fentity0.GetPartsSubSetID();

                    if (partsSubsetID == 0) partsSubsetID = containerPartsSubSet0.ID;

                    container.CommonAttribute.PartsSubSetID = partsSubsetID;
                }
                else if (no0 < 0 && IsBox(fentity0) && fentity1.IsRoute())
                {
                    bool isConnectEnd = fentity1.IsFlexibleDuct() || fentity1.IsNeck() ? true : false;

                    if (!isConnectEnd)
                    {
                        ChainedItem item1 = fentity1.GetChainedItem(no1);
                        if (item1 != null)
                        {
                            Point vector = -item1.Vector;
                            ChainedItem item0 = fentity0.GetChainedItem(item1.Point, vector);

                            if (item0 != null)
                            {
                                Size s = item1.Size;
                                if (s != null && s.IsRectDuctCategory())
                                {
                                    // Rectangular duct sizes compare the points with a tolerance
                                    // of 100.001; other sizes use the default IsNear tolerance.
                                    isConnectEnd = item1.Point.IsNear(item0.Point, 100.001);
                                }
                                else
                                {
                                    isConnectEnd = item1.Point.IsNear(item0.Point);
                                }
                            }
                        }
                    }

                    // Assigned before the end test, so the flexible subset remains whenever the
                    // end does not meet or the route's subset is 0.
                    container.CommonAttribute.PartsSubSetID = GetFlexiblePartsSubsetID();

                    if (isConnectEnd)
                    {
                        uint partsSubsetID = fentity1.GetPartsSubSetID();
                        if (partsSubsetID != 0) container.CommonAttribute.PartsSubSetID = partsSubsetID;
                    }
                }
                else if (no1 < 0 && IsBox(fentity1) && fentity0.IsRoute())
                {
                    bool isConnectEnd = fentity0.IsFlexibleDuct() || fentity0.IsNeck() ? true : false;

                    if (!isConnectEnd)
                    {
                        ChainedItem item0 = fentity0.GetChainedItem(no0);
                        if (item0 != null)
                        {
                            Point vector = -item0.Vector;
                            ChainedItem item1 = fentity1.GetChainedItem(item0.Point, vector);

                            if (item1 != null)
                            {
                                Size s = item0.Size;
                                if (s != null && s.IsRectDuctCategory())
                                {
                                    isConnectEnd = item0.Point.IsNear(item1.Point, 100.001);
                                }
                                else
                                {
                                    isConnectEnd = item0.Point.IsNear(item1.Point);
                                }
                            }
                        }
                    }

                    container.CommonAttribute.PartsSubSetID = GetFlexiblePartsSubsetID();

                    if (isConnectEnd)
                    {
                        uint partsSubsetID = fentity0.GetPartsSubSetID();
                        if (partsSubsetID != 0) container.CommonAttribute.PartsSubSetID = partsSubsetID;
                    }
                }
                else if (no1 < 0 && IsBox(fentity1) && fentity0 is Diffuser)
                {
                    FacilityEntity bentity = fentity0;
                    if (bentity.get_ChainedItem(1) != null && fentity0.get_ChainedItem(1).Size.IsRectDuctCategory())
                    {
                        container.CommonAttribute.PartsSubSetID = GetRectanglePartsSubsetID();
                    }
                    else
                    {
                        container.CommonAttribute.PartsSubSetID = GetSpiralPartsSubsetID();
                    }
                }
                else if (containerPartsSubSet0.GetSizeCategory() == containerPartsSubSet1.GetSizeCategory())
                {
                    container.CommonAttribute.PartsSubSetID = containerPartsSubSet0.ID;
                    if (IsPriorityAttribute(fentity1) && !IsPriorityAttribute(fentity0))
                    {
                        container.CommonAttribute.PartsSubSetID = containerPartsSubSet1.ID;

                        if (!containerPurpose1.IsNoSetting())
                        {
                            container.CommonAttribute.LayerID = containerLayer1.ID;
                            container.CommonAttribute.PurposeID = containerPurpose1.ID;
                        }
                    }
                }
                else if (containerPartsSubSet0.IsElectric() == false && containerPartsSubSet1.IsElectric() == false)
                {
                    if (containerPartsSubSet0.IsRefrigerantPipe() != containerPartsSubSet1.IsRefrigerantPipe())
                    {
                        container.CommonAttribute.PartsSubSetID = 0;
                    }
                    else if (containerPartsSubSet0.IsPipe() && containerPartsSubSet1.IsPipe())
                    {
                        uint partsSubsetID = containerPartsSubSet0.ID;
                        if (IsPriorityAttribute(fentity1) && !IsPriorityAttribute(fentity0))
                        {
                            partsSubsetID = containerPartsSubSet1.ID;

                            if (!containerPurpose1.IsNoSetting())
                            {
                                container.CommonAttribute.LayerID = containerLayer1.ID;
                                container.CommonAttribute.PurposeID = containerPurpose1.ID;
                            }
                        }
                        container.CommonAttribute.PartsSubSetID = partsSubsetID;
                    }
                    else
                    {
                        uint partsSubsetID = containerPartsSubSet0.ID;
                        if ((containerPartsSubSet0.IsRectDuct() == containerPartsSubSet1.IsRectDuct()) &&
                            IsPriorityAttribute(fentity1) && !IsPriorityAttribute(fentity0))
                        {
                            partsSubsetID = containerPartsSubSet1.ID;

                            if (!containerPurpose1.IsNoSetting())
                            {
                                container.CommonAttribute.LayerID = containerLayer1.ID;
                                container.CommonAttribute.PurposeID = containerPurpose1.ID;
                            }
                        }
                        container.CommonAttribute.PartsSubSetID = partsSubsetID;
                    }
                }
                else
                {
                    // Differing size categories where either side is electric are always rejected.
                    container.CommonAttribute.PartsSubSetID = 0;
                }

                // A zero subset means the pair cannot be joined. Pending entity updates are
                // cancelled and false is returned, leaving the container's attribute only partly
                // filled.
                if (container.CommonAttribute.PartsSubSetID == 0)
                {
                    base.CancelUpdateEntities();
                    return false;
                }
            }

            // inheritanceEntity0 is the entity whose pen, paint and insulation data are copied.
            // historyEntity, when set, later overrides only the paint. By default side 0 is
            // inherited, but a route on side 1 beside a non-route on side 0 is preferred.
            FacilityEntity inheritanceEntity0 = fentity0;
            FacilityEntity historyEntity = null;

            if (fentity1.IsRoute() && fentity0.IsRoute() == false)
            {
                inheritanceEntity0 = fentity1;
            }

            // With neither side a route, the nested conditions inherit from the non-box side. Side
            // 0 counts as a box only with a negative port number, and likewise side 1. Only side 0
            // a box gives side 1; only side 1 a box keeps side 0. When both or neither are boxes,
            // the shape type and paint rules decide.
            if (fentity1.IsRoute() == false && fentity0.IsRoute() == false)
            {
                if (no0 < 0 && IsBox(fentity0) || !(no1 < 0 && IsBox(fentity1)))
                {
                    if (no1 < 0 && IsBox(fentity1) || !(no0 < 0 && IsBox(fentity0)))
                    {
                        // The side whose PartsShapeType is not "J" is inherited when exactly one
                        // side has "J"; the empty block keeps side 0.
                        if (fentity0.PartsShapeType != "J" && fentity1.PartsShapeType == "J") { }
                        else if (fentity1.PartsShapeType != "J" && fentity0.PartsShapeType == "J")
                        {
                            inheritanceEntity0 = fentity1;
                        }
                        else
                        {
                            // Side 1's paint wins when side 1 is Original or side 0 is Default.
                            // When neither holds, it wins only if side 0 is not Original, side 1
                            // is not Default, and side 0 is not Specify unless side 1 is too. For
                            // example, side 0 Specify with side 1 Original reaches the else
                            // branch, so the paint becomes Original.
                            if (fentity1.Paint != PaintFlags.dtPaintOriginal && fentity0.Paint != PaintFlags.dtPaintDefault)
                            {
                                if (fentity0.Paint != PaintFlags.dtPaintOriginal && fentity1.Paint != PaintFlags.dtPaintDefault &&
                                    (fentity1.Paint == PaintFlags.dtPaintSpecify || fentity0.Paint != PaintFlags.dtPaintSpecify))
                                {
                                    historyEntity = fentity1;
                                }
                            }
                            else
                            {
                                historyEntity = fentity1;
                            }
                        }
                    }
                    else
                    {
                        inheritanceEntity0 = fentity1;
                    }
                }
            }

            // Drawing data is copied for the current viewport before the single flag and the paint
            // override, so the override replaces the copied paint.
            SetEntityDataToCommonAttribute(container.CommonAttribute, inheritanceEntity0, base.CurrentViewportID);

            // The container is single when either entity is single in the current viewport.
            container.CommonAttribute.Single = (fentity0.IsSingle(this.CurrentViewportID) || fentity1.IsSingle(this.CurrentViewportID)) ? true : false;

            if (historyEntity != null)
            {
                container.CommonAttribute.Paint = historyEntity.Paint;
            }
            GC.KeepAlive(this);
            return true;
        }
        GC.KeepAlive(this);
        return false;
    }

    /// <summary>
    /// 属性をセットします。
    /// </summary>
    private void SetEntityDataToCommonAttribute(FacilityCommonAttribute commonAttribute, FacilityEntity copyEntity, uint viewportID)
    {
        // Pen settings and paint are copied unconditionally. The other fields depend on the
        // entity's flags and type.
        commonAttribute.PenColor = copyEntity.PenColor;
        commonAttribute.PenPattern = copyEntity.PenPattern;
        commonAttribute.PenWidth = copyEntity.PenWidth;

        commonAttribute.Paint = copyEntity.Paint;

        // Insulation thickness is copied only when the source's InsulationFlag is false; otherwise
        // the attribute keeps its current thickness.
        if(!copyEntity.InsulationFlag)
        commonAttribute.InsulationThickness = copyEntity.InsulationThickness;
        
        if (copyEntity.IsDefInsulationEnt())
        {
            commonAttribute.IsAutoInsulation = copyEntity.IsAutoInsulation;
            commonAttribute.InsulationBasicNotDisp = copyEntity.InsulationBasicNotDisp;

            // The display view list is reset to null and filled with a new array only when the
            // source has at least one viewport ID. A source with none therefore leaves null, not
            // an empty array.
            commonAttribute.InsulationDisplayViewIDs = null;
            if (copyEntity.InsulationDispViewportIDCount() > 0)
            {
                List<uint> list = new List<uint>(copyEntity.InsulationDispViewportIDs);
                commonAttribute.InsulationDisplayViewIDs = list.ToArray();
            }
        }

        commonAttribute.IsT16 = copyEntity.T16;

        // Flange type and display level are read per viewport, and only when the source enables
        // those properties.
        if (copyEntity.EnablePropertyFlangeType)
            commonAttribute.BaseFlangeType = copyEntity.get_FlangeType(viewportID);
        if (copyEntity.EnablePropertyDisplayLevel)
            commonAttribute.BaseDisplayLevel = copyEntity.get_DisplayLevel(viewportID);

        if (copyEntity.IsElRack())
        {
            // The rack cover type is copied only when the entity both reports an electric rack and
            // is an ElRackParts instance.
            ElRackParts entity = copyEntity as ElRackParts;
            if (entity != null)
            {
                commonAttribute.RackCoverType = entity.RackCoverType;
            }
        }

        commonAttribute.BaseFloorName = copyEntity.BaseFloorName;
        commonAttribute.UnfixedSize = copyEntity.UnfixedSize;

        GC.KeepAlive(this);
    }

    /// <summary>
    /// エンティティが箱物エンティティか確認します。
    /// </summary>
    private bool IsBox(FacilityEntity fentity)
    {
        // The type test is an exact GetType match, so subclasses of Diffuser or Chamber are not
        // treated as boxes. A diffuser counts only when IsEnabledHaveBox is true; a chamber always
        // counts; null gives false.
        if (fentity == null) return false;

        if (fentity.GetType() == typeof(Diffuser))
        {
            bool result = ((Diffuser)fentity).IsEnabledHaveBox();
            GC.KeepAlive(this);
            return result;
        }
        else if (fentity.GetType() == typeof(Chamber))
        {
            GC.KeepAlive(this);
            return true;
        }
        return false;
    }

    /// <summary>
    /// エンティティが優先属性設定エンティティか確認します。
    /// </summary>
    private bool IsPriorityAttribute(FacilityEntity fentity)
    {
        if (fentity != null)
        {
            // Returns true only for an entity whose shape type is not "J", whose 動作タイプ parts data
            // is not "Junction", and that already belongs to a container (nonzero ContainerID).
            // Null gives false.
            if (fentity.PartsShapeType != "J" && fentity.IsEqualsPartsData("動作タイプ", "Junction") == false)
            {
                if (fentity.ContainerID == 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        GC.KeepAlive(this);
        return false;
    }

    /// <summary>
    /// ルートが配管で、ルートの受口が傾斜垂直以外かつ機械配置の受口とXY平面で平行であり、機械配置の受口が水平か確認します。
    /// </summary>
    private bool IsParallelAndTiltVertical(FacilityEntity routentity, ChainedItem item0, FacilityEntity partsCellentity, ChainedItem item1)
    {
        // Arguments are dereferenced without null checks, so callers must pass entities and ports
        // that exist.
        if (routentity.IsPipe())
        {
            if (partsCellentity.IsMachine() || partsCellentity.IsPipe_PartsCell())
            {
                if (!Movement.IsTiltVertical(item0.Vector) && item0.Vector.IsParallelXY(item1.Vector))
                {
                    // The Z axis being perpendicular to item1's vector means the machine-side port
                    // points horizontally.
                    if (Point.ZVector.IsVertical(item1.Vector))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// ベクトルの勾配から、二点間の位置の差による高さの変化量を求めます。
    /// </summary>
    private double GetPartsCellDepthChangeHeight(Point point0, Point point1, Point vector)
    {
        // The height change is 0 in three cases: the slope vector is empty, the two points are
        // near each other, or the vector has no horizontal direction.
        if (!vector.IsEmpty() && !point0.IsNear(point1))
        {
            Point unitVector = vector.UnitVectorXY();

            if (unitVector.IsEmpty())
            {
                GC.KeepAlive(this);
                return 0.0;
            }

            Point verticalVector = unitVector.Vertical();
            double partsCellHeightChange;

            // The slope is the vector's rise over its length along its own XY direction. For a
            // vector (0, 50, -1), the unit is (0, 1, 0), the along-run length is 50 and the slope
            // is -0.02.
            double height = vector.Z;
            double parallelLength = vector.ComponentsOfVector(unitVector);

            double slopeRate = height / parallelLength;

            double dtCmp = (point1 - point0).ComponentsOfVector(unitVector);
            double dtZ = (point1 - point0).ComponentsOfVector(verticalVector);

            // Only the along-run offset is scaled; the perpendicular offset does not change the
            // height. For a 0.02 slope, an offset of 300 along gives a height change of 6.
            partsCellHeightChange = dtCmp * slopeRate;

            GC.KeepAlive(this);
            return partsCellHeightChange;
        }
        GC.KeepAlive(this);
        return 0.0;
    }

    private Size GetSize(FacilityEntity route, FacilityEntity machine)
    {
        // For a box, the size is a spiral-duct category. Its first value comes from the machine's
        // 接続口径 system data when present. Otherwise a rectangular route gives its height minus 50
        // (a height of 300 gives 250), and any other route gives its own first value.
        if (IsBox(machine))
        {
            Size s = new Size();
            string text = null;
            s.Category = "スパイラルダクト系";
            s.Value1 = 200;
            if (machine.GetPartsSystemData("接続口径", ref text))
            {
                s.Value1 = StringConvert.ToDouble(text);
            }
            else 
            {
                if (route.Size.IsRectDuctType())
                {
                    s.Value1 = route.Size.H - 50;
                }
                else 
                {
                    s.Value1 = route.Size.Value1;
                }
            }
            GC.KeepAlive(this);
            return s;
        }
        else
        {
            // For non-box machines, the route's own Size object is returned, not a copy made here.
            Size s = route.Size;
            GC.KeepAlive(this);
            return s;
        }
    }

    private Point GetCenterPoint(FacilityEntity machine, short no)
    {
        // A chamber's centre is its base point moved half its depth along its normal. For a base
        // (0, 0, 0), normal (0, 0, 1) and depth 400, this gives (0, 0, 200).
        if (machine.GetType() == typeof(Chamber))
        {
            Chamber chamber = (Chamber)machine;
            Point point = chamber.Normal * chamber.DepthSize * 0.5;
            Point result = chamber.BasePoint + point;
            GC.KeepAlive(this);
            return result;
        }

        if (machine.GetType() == typeof(Diffuser))
        {
            Box box = ((Diffuser)machine).GetConnectableBox();
            Point median = box.Median;
            GC.KeepAlive(this);
            return median;
        }

        // Other machines use the point of the given port when the number is positive; zero or
        // negative falls back to the base point.
        if (no > 0)
        {
            Point portPoint = machine.get_ChainedItem(no).Point;
            GC.KeepAlive(this);
            return portPoint;
        }
        Point basePoint = machine.BasePoint;
        GC.KeepAlive(this);
        return basePoint;
    }

    private short GetConnectNo(FacilityEntity route, FacilityEntity machine)
    {
        // Boxes and chambers return -1, the whole-entity port number that SetContainerAttribute
        // treats as a box connection.
        if (IsBox(machine))
        {
            return -1;
        }
        if (machine.GetType() == typeof(Chamber))
        {
            return -1;
        }
        // Port numbers are 1-based. The first port whose PurposeName equals the route purpose's
        // PurposeType is chosen, and 0 means no match or an unknown purpose.
        Purpose purpose = (FindEntity(route.PurposeID) as Purpose);
        if (purpose != null)
        {
            for (int index = 1; index <= machine.ChainedItems.Count; index++)
            {
                ChainedItem chainedItem = machine.get_ChainedItem((short)index);
                if (chainedItem != null)
                {
                    string purposeName = chainedItem.PurposeName;
                    if (purpose.PurposeType == purposeName)
                    {
                        GC.KeepAlive(this);
                        return (short)index;
                    }
                }
            }
        }
        return 0;
    }

    private static bool CheckDiffuserMode(SelectEntity selectEntity, ref DbEntities diffusers, ref DbEntities boxs, ref DbEntities rectducts)
    {
        // With fewer than two selected entities, the method returns false before the output
        // collections are replaced, so the caller's references are left untouched.
        if (selectEntity.Count < 2)
        {
            return false;
        }
        diffusers = new DbEntities();
        boxs = new DbEntities();
        rectducts = new DbEntities();
        // Entities are sorted by exact type. Chambers become boxes. Diffusers are kept only if
        // port 1 exists, is a connect end, and is of neck connect type. Ducts are added directly,
        // and single lines add the ducts that lie on them.
        for (int i = 0; i < selectEntity.Count; i++)
        {
            if (selectEntity[i].Entity.GetType() == typeof(Chamber))
            {
                boxs.Add(selectEntity[i].Entity);
            }
            else if (selectEntity[i].Entity.GetType() == typeof(Diffuser))
            {
                Diffuser diffuser = (Diffuser)selectEntity[i].Entity;
                if (diffuser.ChainedItems != null && diffuser.ChainedItems.Count != 0 && diffuser.get_ChainedItem(1) != null && diffuser.get_ChainedItem(1).ConnectEnd)
                {
                    if (diffuser.get_ChainedItem(1).IsNeckConnectType())
                    {
                        diffusers.Add(diffuser);
                    }
                }
            }
            else if (selectEntity[i].Entity.GetType() == typeof(Duct))
            {
                DbEntity entity = selectEntity[i].Entity;
                rectducts.Add(entity);
            }
            else if (selectEntity[i].Entity.GetType() == typeof(SingleLine))
            {
                foreach (DbEntity dbEntity in ((SingleLine)selectEntity[i].Entity).GetOnLineRouteEntities())
                {
                    if (dbEntity.GetType() == typeof(Duct))
                    {
                        rectducts.Add(dbEntity);
                    }
                }
            }
        }
        // Diffuser mode needs at least one qualifying diffuser plus at least one box or duct.
        return diffusers.Count > 0 && (boxs.Count > 0 || rectducts.Count > 0);
    }

    private bool CheckDiffuserMode(ref DbEntities diffusers, ref DbEntities boxs, ref DbEntities rectducts)
    {
        return CheckDiffuserMode(this.selectEntity, ref diffusers, ref boxs, ref rectducts);
    }

    /// <summary>
    /// Diffusers connect to boxes first; the duct step runs only after the box step succeeds. A
    /// failure in either step cancels the pending entity updates. True is returned on every path,
    /// so the result does not report failure.
    /// </summary>
    private bool ConnectDiffusers(DbEntities diffusers, DbEntities boxs, DbEntities rectducts)
    {
        if (ConnectDiffusersToBox(diffusers, boxs))
        {
            if (ConnectDiffusersToRectDuct(diffusers, rectducts))
            {
                return true;
            }
            CancelUpdateEntities();
           
            return true;
        }
        else
        {
            CancelUpdateEntities();
            return true;
        }
    }

    private bool ConnectDiffusersToBox(DbEntities diffusers, DbEntities boxs)
    {
        // Each diffuser is assumed to have port 1, which CheckDiffuserMode ensured for the
        // diffusers it collected.
        foreach (FacilityEntity facilityEntity in diffusers.Values)
        {
            Diffuser diffuser = (Diffuser)facilityEntity;
            Point point = diffuser.get_ChainedItem(1).Point;
            ChainedItem item = diffuser.get_ChainedItem(1);
            Chamber chamber = null;
            double minDistance = double.MaxValue;
            foreach (DbEntity dbEntity in boxs.Values)
            {
                Chamber candidate = (Chamber)dbEntity;
                Point basePoint = candidate.BasePoint;
                double distance = basePoint.Distance(point);
                // The nearest chamber is chosen by the distance from its base point to the
                // diffuser's port 1. The strict comparison keeps the earlier chamber on a tie.
                if (chamber == null || minDistance > distance)
                {
                    chamber = candidate;
                    minDistance = distance;
                }
            }
            if (chamber != null)
            {
                Point vector = -item.Vector;
                // The pairing goes ahead only if the nearest chamber has a port at the diffuser's
                // point facing opposite to it. If not, the diffuser is not tried against any other
                // chamber.
                if (chamber.GetChainedItem(point, vector) != null)
                {
                    // Removing the chamber before connecting means each chamber is paired with at
                    // most one diffuser, even if the connection then fails.
                    boxs.Remove(chamber.ID);
                    // A failed connection stops the whole loop, and later diffusers are left
                    // unconnected.
                    if (!ConnectFent(diffuser, chamber, true))
                    {
                        return false;
                    }
                    // Routes on the diffuser's extended ports are collected before any container
                    // is changed. This is because the loop below splits containers and would alter
                    // the node graph while it is being walked.
                    List<ContainerNode> list = new List<ContainerNode>();
                    ContainerNode containerNode = diffuser.GetContainerNode();
                    if (containerNode != null)
                    {
                        foreach (ChainedItem chainedItem in diffuser.ChainedItems.Values)
                        {
                            if (chainedItem.IsExtend())
                            {
                                ContainerNode node = containerNode.GetNodeOfPortNoSide(chainedItem.No);
                                if (node != null && node.IsRoute())
                                {
                                    list.Add(node);
                                }
                            }
                        }
                    }
                    foreach (ContainerNode routeNode in list)
                    {
                        int portNo = routeNode.GetPortNo(containerNode);
                        FacilityEntity routeEntity = base.FindEntity(routeNode.ID) as FacilityEntity;
                        if (routeEntity != null)
                        {
                            short no = (short)portNo;
                            if (routeEntity.get_ChainedItem(no) != null)
                            {
                                ChainedItem routeItem = routeEntity.get_ChainedItem(no);
                                Container container = routeEntity.GetContainer();
                                if (container != null)
                                {
                                    // The route is separated from the diffuser's container at this
                                    // port before it is redrawn to reach the chamber.
                                    container.SeparateContainer(routeEntity, routeItem);
                                    Point crossPoint = default(Point);
                                    // A new segment is built only when a straight line from the
                                    // route port along its vector crosses the chamber at right
                                    // angles.
                                    if (chamber.GetOrthogonalCrossPoint(routeItem.Point, routeItem.Vector, ref crossPoint))
                                    {
                                        FacilityCommonAttribute commonAttribute = this.CreateCommonAttributeByRouteEntity(routeEntity);
                                        if (commonAttribute != null)
                                        {
                                            CreateContainerArg createContainerArg = this.GetCreateContainerArgByRouteEntity(routeEntity);
                                            if (createContainerArg != null)
                                            {
                                                // Separation can move the route into a different
                                                // container, so the container is fetched again when
                                                // its ID no longer matches.
                                                if (container.ID != routeEntity.ContainerID)
                                                {
                                                    container = routeEntity.GetContainer();
                                                }
                                                PointArray pointArray = new PointArray();
                                                pointArray.Add(routeItem.Point);
                                                pointArray.Add(crossPoint);
                                                container.CommonAttribute = commonAttribute;
                                                List<uint> realEntityID = new List<uint>();
                                                uint entityID = routeEntity.ID;
                                                short entityPortNo = no;
                                                // A two-point segment runs from the route's port to
                                                // the crossing point. It links the route's port to
                                                // the chamber with port number -1, so the whole
                                                // chamber is the target.
                                                if (!container.CreateContainer(createContainerArg, pointArray, ref entityID, ref entityPortNo, chamber.ID, -1, realEntityID))
                                                {
                                                    return false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The flag is cleared only after a diffuser has been connected to a matching
                    // chamber; unmatched diffusers keep their current value.
                    diffuser.IsManualDiffuserWithBox = false;
                }
            }
        }
        return true;
    }
}
