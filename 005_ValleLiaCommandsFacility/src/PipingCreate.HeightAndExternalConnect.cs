/*
 * Works out the Z height at which a new pipe or duct starts next to an existing chained item, and
 * decides which existing facility entity and connection point number a picked point attaches to.
 * GetHeight reads and updates the shared settingPanel state (Height, LevelUpHeight,
 * BackupLevelUpHeight, LinkOff) and projects points onto planes offset along the item's upward
 * normal. GetConnect resets its two ref outputs, then tries the candidates one by one: an
 * external-reference substitute, the entity already under the search point, a container route
 * node, and a route found by crossing a line parameter. It also sets eCommandName so the property
 * panel matches the kind of face that was hit. Both methods depend on Application.PlanMode and
 * materialMode.
 */
using System;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Commands;
using ValleLia.Commands.Drawing;
using ValleLia.Databases;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 配管配置
    /// </summary>
    public partial class PipingCreate : FacilityCommand
    {
        /// <summary>
        /// Returns a Z for basePoint measured against item's level-up plane; levelUpAlignment 0, 1
        /// and 2 pick the face at +half, centre and -half of LUOutsideSize along UpwardNormal, and
        /// verticalAlignment 1 or 2 shifts the box centre by half of size.Height. When the panel is
        /// in linked height-control mode, it may return settingPanel.Height and update LinkOff and
        /// LevelUpHeight instead.
        /// </summary>
        private double GetHeight(ChainedItem item, int verticalAlignment, int levelUpAlignment, Size size, Point basePoint,bool isBox)
        {
            // With no item there is no plane to project onto, so the picked point's own Z is
            // returned unchanged.
            var z = basePoint.Z;
            if (item == null)
            {
                return z;
            }
            double height;
            double saveHeight;
            var lvHeight = 0.0;
            double boxmin;
            double lowerHeight;
            // True only outside plan mode (or with materialMode above 1), and only when the
            // level-up control is active and its height was changed, or linking is already off.
            // Only then is the panel height used as the starting Z.
            bool isNotPlanModeBox = ((settingPanel.HeightControlChange && settingPanel.EnabledLevelUpControl) || settingPanel.LinkOff)
                && (!Application.PlanMode || (this.materialMode > 1));

            // The side variant of the command always uses the box checks below, whatever the
            // caller passed.
            if (sCommandName == "Cmd.Facility.PipingCreate|side")
            {
                isBox = true;
            }

            if (isNotPlanModeBox)
            {
                // From here z is the panel height. Every early return inside this block returns
                // that value, not a projected one.
                z = settingPanel.Height;

                // The overlap checks run only when height-connect mode and the duct/box option are
                // both on. Otherwise the block falls to the return at the end with the panel
                // height.
                if (settingPanel.ConnectHeightMode && settingPanel.DuctORBox)
                {
                    var vector = item.Vector;
                    vector = vector.UnitVector();
                    // A horizontal item gets no level-up handling; only sloped or vertical items
                    // are projected onto planes.
                    if (!vector.IsNearXY())
                    {
                        // A null size counts as a zero-height box, so the top and bottom of the
                        // box collapse onto its centre.
                        var boxHeigth = 0.0;
                        if (size != null)
                        {
                            boxHeigth = size.Height;
                        }
                        var boxBasePoint = basePoint;
                        boxBasePoint.Z = z;
                        var bp = boxBasePoint;
                        // Moves the box centre from the panel height. Example: z = 3000 and
                        // boxHeigth = 400 give a centre of 3200 when verticalAlignment is 2, 2800
                        // when it is 1, and 3000 for any other value.
                        if (verticalAlignment == 2)
                        {
                            boxBasePoint.Z = boxHeigth * 0.5 + z;
                        }
                        else if (verticalAlignment == 1)
                        {
                            boxBasePoint.Z = z - boxHeigth * 0.5;
                        }

                        // The plane lies perpendicular to the item's upward normal, through the
                        // face selected by levelUpAlignment. For any value other than 0, 1 or 2,
                        // the plane's Point is left as the Plane default.
                        var plane = new Plane();
                        plane.Normal = item.UpwardNormal;
                        if (levelUpAlignment == 2)
                        {
                            var normal = item.UpwardNormal * item.LUOutsideSize * 0.5;
                            var point = item.Point - normal;
                            plane.Point = point;
                        }
                        else if (levelUpAlignment == 0)
                        {
                            var normal = item.UpwardNormal * item.LUOutsideSize * 0.5;
                            var point = item.Point + normal;
                            plane.Point = point;
                        }
                        else if (levelUpAlignment == 1)
                        {
                            plane.Point = item.Point;
                        }
                        var zv = Point.ZVector;
                        // p2 is where a vertical line through bp meets the plane. So height is the
                        // plane's Z at the box position, and lvHeight is the vertical gap between
                        // the plane and the panel height.
                        var p2 = plane.Project(bp, zv);
                        // The sign makes lvHeight positive when the box sits below the upper face
                        // (alignment 0) or above the other faces. Example: plane Z 3500 and bp.Z
                        // 3000 give lvHeight 500 for alignment 0, and -500 otherwise.
                        if (levelUpAlignment == 0)
                        {
                            height = p2.Z;
                            lvHeight = height - bp.Z;
                        }
                        else
                        {
                            height = p2.Z;
                            lvHeight = bp.Z - height;
                        }
                        // p3 and p4 are the Z values of the item's lower face (-half
                        // LUOutsideSize) and upper face (+half LUOutsideSize) directly above or
                        // below the box centre, whatever the alignment.
                        var plane2 = new Plane();
                        plane2.Normal = item.UpwardNormal;
                        var normal2 = item.UpwardNormal * item.LUOutsideSize * 0.5;
                        var point2 = item.Point - normal2;
                        plane2.Point = point2;
                        var zv2 = Point.ZVector;
                        var p3 = plane2.Project(boxBasePoint, zv2);
                        plane2.Normal = item.UpwardNormal;
                        var normal3 = item.UpwardNormal * item.LUOutsideSize * 0.5;
                        var point3 = item.Point + normal3;
                        plane2.Point = point3;
                        var zv3 = Point.ZVector;
                        var p4 = plane2.Project(boxBasePoint, zv3);
                        // boxmin is half the box height, saveHeight is the box top and boxMax -
                        // boxmin is the box bottom. Example: centre 3200 and height 400 give a top
                        // of 3400 and a bottom of 3000.
                        boxmin = boxHeigth * 0.5;
                        var boxMax = boxBasePoint.Z;
                        saveHeight = boxMax + boxmin;
                        var height2 = p3.Z;
                        // The lower face is above the box bottom, so the box reaches into the item
                        // from below.
                        if (height2 > (boxMax - boxmin))
                        {
                            if (isBox == true)
                            {
                                // Rebuilds the box top (saveHeight) and bottom (lowerHeight) from
                                // the panel's LevelUpHeight measured off the plane, for the
                                // current alignment. Example, alignment 2: plane Z 3000 and
                                // LevelUpHeight 100 give a bottom of 3100, and with box height 400
                                // a top of 3500.
                                if (levelUpAlignment == 0)
                                {
                                    saveHeight = height - settingPanel.LevelUpHeight;
                                    lowerHeight = saveHeight - boxHeigth;
                                }
                                else if (levelUpAlignment == 1)
                                {
                                    saveHeight = settingPanel.LevelUpHeight + height + boxmin;
                                    lowerHeight = saveHeight - boxHeigth;
                                }
                                else
                                {
                                    lowerHeight = settingPanel.LevelUpHeight + height;
                                    saveHeight = lowerHeight + boxHeigth;
                                }
                                // BackupLevelUpHeight keeps an offset only when the rebuilt box
                                // stays clear of both faces; if it still overlaps, the backup is
                                // cleared to 0.
                                if (!(height2 > lowerHeight) && !(p4.Z < saveHeight))
                                {
                                    if (levelUpAlignment == 1)
                                    {
                                        settingPanel.BackupLevelUpHeight = settingPanel.LevelUpHeight;
                                    }
                                    else if (levelUpAlignment == 2)
                                    {
                                        // For alignment 2, the stored offset is measured from the
                                        // item's centre point: plane Z plus half the box height
                                        // plus LevelUpHeight, minus item.Point.Z.
                                        var ut = plane.Point.Z + boxmin;
                                        var Point = settingPanel.LevelUpHeight + ut;
                                        settingPanel.BackupLevelUpHeight = Point - item.Point.Z;
                                    }
                                    else
                                    {
                                        var ct = plane.Point.Z - boxmin;
                                        var Point2 = ct - settingPanel.LevelUpHeight;
                                        settingPanel.BackupLevelUpHeight = Point2 - item.Point.Z;
                                    }
                                }
                                else
                                {
                                    settingPanel.BackupLevelUpHeight = 0.0;
                                }
                                // The overlap makes the panel unlink its level-up height, and the
                                // panel height is returned as the Z. GC.KeepAlive(this) keeps the
                                // command object reachable up to each return where it is called.
                                settingPanel.LinkOff = true;
                                GC.KeepAlive(this);
                                return z;
                            }
                            // When box checks are not wanted, the panel-height path is dropped.
                            // The code goes on to the upper-face test and then to the projection
                            // path after this block.
                            isNotPlanModeBox = false;
                        }

                        // The upper face is below the box top (saveHeight is either the original
                        // top or the value rebuilt above), so the box reaches into the item from
                        // above. The handling matches the lower-face case.
                        if (p4.Z < saveHeight)
                        {
                            if (isBox == true)
                            {
                                if (levelUpAlignment == 0)
                                {
                                    saveHeight = height - settingPanel.LevelUpHeight;
                                    lowerHeight = saveHeight - boxHeigth;
                                }
                                else if (levelUpAlignment == 1)
                                {
                                    saveHeight = settingPanel.LevelUpHeight + height + boxmin;
                                    lowerHeight = saveHeight - boxHeigth;
                                }
                                else
                                {
                                    lowerHeight = settingPanel.LevelUpHeight + height;
                                    saveHeight = lowerHeight + boxHeigth;
                                }
                                if (!(height2 > lowerHeight) && !(p4.Z < saveHeight))
                                {
                                    if (levelUpAlignment == 1)
                                    {
                                        settingPanel.BackupLevelUpHeight = settingPanel.LevelUpHeight;
                                    }
                                    else if (levelUpAlignment == 2)
                                    {
                                        // Same offset formula as the lower-face case for alignment
                                        // 2: plane Z plus half the box plus LevelUpHeight,
                                        // relative to item.Point.Z.
                                        var st = plane.Point.Z + boxmin;
                                        var Point = settingPanel.LevelUpHeight + st;
                                        settingPanel.BackupLevelUpHeight = Point - item.Point.Z;
                                    }
                                    else
                                    {
                                        var rt = plane.Point.Z - boxmin;
                                        var Point = rt - settingPanel.LevelUpHeight;
                                        settingPanel.BackupLevelUpHeight = Point - item.Point.Z;
                                    }
                                }
                                else
                                {
                                    settingPanel.BackupLevelUpHeight = 0.0;
                                }
                                settingPanel.LinkOff = true;
                                GC.KeepAlive(this);
                                return z;
                            }
                            isNotPlanModeBox = false;
                        }
                        else if (isNotPlanModeBox)
                        {
                            // No overlap in either direction: linking is switched back on and the
                            // measured gap becomes the panel's level-up height.
                            settingPanel.LinkOff = false;
                            settingPanel.LevelUpHeight = lvHeight;
                        }
                    }
                }
                // Still on the panel-height path: return it. Only the isBox-false overlap cases
                // fall through to the projection below.
                if (isNotPlanModeBox)
                {
                    GC.KeepAlive(this);
                    return z;
                }
            }
            
            
            // Projection path. It is reached when the panel-height mode is off, or when an overlap
            // was found without box checks.
            var direction2 = item.Vector;
            direction2 = direction2.UnitVector();
            if (!direction2.IsNearXY())
            {
                // Outside plan mode, or with materialMode above 1, the panel's LevelUpHeight
                // replaces any gap computed above. Otherwise lvHeight keeps its earlier value,
                // which is 0 when the block above did not run.
                if (settingPanel != null)
                {
                    if (!Application.PlanMode || (this.materialMode > 1))
                    {
                        lvHeight = settingPanel.LevelUpHeight;
                    }
                }

                // For a sloped or vertical item, z becomes the Z of the chosen face directly above
                // or below basePoint. For a horizontal item, z keeps whatever value it had.
                var plane = new Plane();
                plane.Normal = item.UpwardNormal;
                if (levelUpAlignment == 2)
                {
                    var normal = item.UpwardNormal * item.LUOutsideSize * 0.5;
                    var point = item.Point - normal;
                    plane.Point = point;
                }
                else if (levelUpAlignment == 0)
                {
                    var normal = item.UpwardNormal * item.LUOutsideSize * 0.5;
                    var point = item.Point + normal;
                    plane.Point = point;
                }
                else if (levelUpAlignment == 1)
                {
                    plane.Point = item.Point;
                }
                var zv = Point.ZVector;
                var p = plane.Project(basePoint, zv);
                z = p.Z;
            }

            // si is the sine of the angle between the Z axis and the item direction, after
            // converting that angle to radians.
            var si = System.Math.Sin(Angle.ToRadian(Point.Angle(Point.ZVector, direction2)));
            height = lvHeight;
            // heightsi is zero, so the addition leaves height equal to lvHeight.
            var heightsi = 0.0000;
            height = height + heightsi;
            // Dividing by si turns a gap measured square to the item into a vertical gap. Example:
            // lvHeight 100 at 45 degrees gives about 141.4. For a vertical item, si is near zero
            // and the value is not scaled.
            if (!Calc.IsNearZero(si))
            {
                height = height / si;
            }

            // Alignment 2 puts z above the face by the scaled gap, and alignment 0 puts it below.
            // Alignment 1 adds the unscaled lvHeight. Any other value returns z unchanged.
            if (levelUpAlignment == 2)
            {
                z = height + z;
            }
            else if (levelUpAlignment == 0)
            {
                z = z - height;
            }
            else if (levelUpAlignment == 1)
            {
                z = lvHeight + z;
            }
            GC.KeepAlive(this);
            return z;
        }

        /// <summary>
        /// Convenience overload that always runs the box-overlap checks.
        /// </summary>
        private double GetHeight(ChainedItem item, int verticalAlignment, int levelUpAlignment, Size size, Point basePoint)
        {
            return GetHeight(item, verticalAlignment, levelUpAlignment, size, basePoint, true);
        }

        /// <summary>
        /// Sets the panel height while throwHeightChanged is true. It then restores editHeight, so
        /// any change made to editHeight during the assignment is discarded.
        /// </summary>
        private void SetPanelHeight(double height)
        {
            throwHeightChanged = true;
            var backupEditHeigth = editHeight;
            settingPanel.Height = height;
            editHeight = backupEditHeigth;
            throwHeightChanged = false;
        }

        /// <summary>
        /// Returns false only when the start and end points coincide, the base point is elsewhere,
        /// and the entity is a Duct whose first chained item stands with its Normal or YVector
        /// vertical. Outside plan mode, both the base point Z and the start Z must also lie within
        /// the duct's height range. Every other input returns true.
        /// </summary>
        private bool IsNecessity_VerticalRectDuct(FacilityEntity facilityEntity, Point basePoint, Point sPoint, Point ePoint)
        {
            if (!basePoint.IsNear(sPoint) && sPoint.IsNear(ePoint))
            {
                if(facilityEntity != null)
                {
                    var duct = facilityEntity as ValleLia.Entities.Facility.Duct;
                    if(duct != null)
                    {
                        ChainedItem chainedItem = duct.get_ChainedItem(1);
                        if (chainedItem != null)
                        {
                            if (chainedItem.Normal.IsParallel(Point.ZVector) 
                                || chainedItem.YVector.IsParallel(Point.ZVector))
                            {
                                // Widens the range by 0.001 on each side. Example: heights 3200
                                // and 2800 give an open range of 2799.999 to 3200.001, and both Z
                                // values must fall inside it to skip.
                                var t1 = chainedItem.GetHeight(1) + 0.001;
                                var t2 = chainedItem.GetHeight(2) - 0.001;
                                // In plan mode the height range is not checked.
                                if (Application.PlanMode)
                                {
                                    // 平面図モードの場合
                                    if (basePoint.IsNear(sPoint))
                                    {
                                        // グリッド基点と開始の中心が一致しているので処理しない
                                        GC.KeepAlive(this);
                                        return false;
                                    }
                                    return true;
                                }
                                var z1 = basePoint.Z;
                                if ((z1 > t2) && (z1 < t1))
                                {
                                    // グリッド基点がダクトの最大部と最小部の間にあるのでスキップ
                                    var z2 = sPoint.Z;
                                    if ((z2 > t2) && (z2 < t1))
                                    {
                                        // 取得点がダクトの最大部と最小部の間にあるのでスキップ
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return true;
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// True only in plan mode with materialMode 0 or 1 (or below). This is the opposite of the
        /// condition GetHeight uses to read the panel's LevelUpHeight.
        /// </summary>
        private bool IsConnectMaterialModeForCanExtendEntity(int materialMode)
        {
            if ((materialMode < 2) && Application.PlanMode)
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }
        private ValleLia.Entities.Facility.FacilityEntity GetConnectForExternalReferenceSubstituteEntity(SelectedPoint selectPoint, uint externalID, uint id)
        {
            if (selectPoint.Moved)
            {
                return null;
            }
            if (string.IsNullOrEmpty(selectPoint.SearchPropertyName))
            {
                GC.KeepAlive(this);
                return null;
            }

            var key = new EntityKey(externalID, id);
            var facilityEntity = this.FindEntity(key) as ValleLia.Entities.Facility.FacilityEntity;
            if (facilityEntity == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            // A vertical route seen along its own axis only shows its cross-section, so no
            // substitute is made.
            if (facilityEntity.IsRoute())
            {
                if (facilityEntity.Vector.IsParallel(Point.ZVector))
                {
                    if (selectPoint.Viewport.Normal.IsParallel(Point.ZVector))
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                }
            }
            // The substitute is built at the reference point number that matches the searched
            // property.
            var no = facilityEntity.GetExternalReferencePointNo(selectPoint.SearchPropertyName);
            GC.KeepAlive(this);
            return CreateExternalReferenceSubstituteEntity(facilityEntity, no);
        }
        /// <summary>
        /// Writes the entity to connect to into id and a point number into no. id 0 means no
        /// connection. no is 0 for the entity body or route node, above 0 for a connection point,
        /// and -1 for the special box and extrusion cases. The checks run in order and the first
        /// match returns.
        /// </summary>
        private void GetConnect(SelectedPoint selectPoint, uint searchExternalID, uint searchEntityID, Point point, ref uint id, ref short no)
        {
            FacilityEntity fe = null;
            FacilityEntity fe2 = null;
            Container container = null;
            ContainerNode containerNode2 = null;
            // Both outputs are reset on entry, so any early return without an assignment leaves
            // them at 0.
            id = 0;
            no = 0;

            if (this.IsNoConnect())
            {
                return;
            }

            SelectedPoint selectPoint2 = null;
            // While a script runs, searches use a copy of the pick with both its point and search
            // point lifted to the panel height. The caller's SelectedPoint is left unchanged.
            if (ValleLia.Application.Script.Start)
            {
                selectPoint2 = selectPoint.Clone();
                selectPoint2.Point.Z = settingPanel.Height;
                selectPoint2.SearchPoint.Z = settingPanel.Height;
            }

            // An external-reference pick is handled only by the substitute path. It always
            // returns, with no = 1 when a substitute exists and with zeros otherwise.
            if (searchExternalID != 0 && searchEntityID != 0)
            {
                var substitutesFacilityEntity = GetConnectForExternalReferenceSubstituteEntity(selectPoint, searchExternalID, searchEntityID);
                if (substitutesFacilityEntity != null)
                {
                    id = substitutesFacilityEntity.ID;
                    no = 1;
                }
                GC.KeepAlive(this);
                return;
            }

            // 吸着先を取得する
            if (selectPoint.Entity == null && selectPoint.Moved
                && !string.IsNullOrEmpty(selectPoint.SearchPropertyName) && searchEntityID != 0)
            {
                // The snapped point was moved away from its entity, so the entity is searched
                // again at the new location, and no is reset because the old property no longer
                // applies.
                if (selectPoint2 != null)
                {
                    fe = this.FindFacilityEntityForPipingCreate(selectPoint2);
                }
                else
                {
                    fe = this.FindFacilityEntityForPipingCreate(selectPoint);
                }
                no = 0;
            }
            else
            {
                // もともと吸着線があるか調べる
                fe = this.FindEntity(searchEntityID) as FacilityEntity;
                if (fe != null)
                {
                    // no is the connection point number for the searched property on the entity
                    // already known by ID.
                    no = fe.GetConnectPointNo(selectPoint.SearchPropertyName);

                    // The type comparison is exact, so subclasses of Diffuser are not handled
                    // here.
                    if ((fe.GetType() == typeof(Diffuser)))
                    {
                        Diffuser diffuser = (ValleLia.Entities.Facility.Diffuser)fe;
                        // A diffuser picked on its body attaches to its connected box instead,
                        // with no -1. This happens only when the box hides its plane as single,
                        // the current view looks down Z, and the box is single in that viewport.
                        if (no == 0)
                        {
                            var box = diffuser.GetConnectedBox();
                            if ((box != null) && (box.HidePlaneSingle == true))
                            {
                                if ((this.CurrentViewport != null) && Point.ZVector.IsParallel(this.CurrentViewport.Normal))
                                {
                                    if (box.IsSingle(this.CurrentViewportID))
                                    {
                                        //独立なので吸着する
                                        id = box.ID;
                                        no = -1;
                                        GC.KeepAlive(this);
                                        return;
                                    }
                                }
                            }
                        }
                        else if (no < 0 && !Application.PlanMode && selectPoint.Entity == null && selectPoint.Hold)
                        {
                            // In a non-plan view, a held pick on a diffuser point with a negative
                            // number and no picked entity connects to nothing.
                            id = 0;
                            no = 0;
                            GC.KeepAlive(this);
                            return;
                        }
                    }

                    // In plan mode with a low material mode, an extendable entity ends the search
                    // here. It connects with no -1 only when the bounding box crosses the pick.
                    // Otherwise id stays 0 and no keeps its looked-up value.
                    if (IsConnectMaterialModeForCanExtendEntity(materialMode))
                    {
                        if (fe.CanExtendChainedItem(selectPoint.Viewport))
                        {
                            var fePoints = fe.GetCrossPointsByBoundingBox(selectPoint.Viewport, selectPoint.Point);
                            if ((fePoints != null) && (fePoints.Count > 0))
                            {
                                // 押し出し配管ブロック吸着処理点の為、吸着なし
                                id = fe.ID;
                                no = -1;
                            }
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                }
            }

            if (fe != null)
            {
                // Looks up the container and the entity's node in it. GetContainerNode may replace
                // container through the ref argument.
                container = fe.GetContainer();
                containerNode2 = fe.GetContainerNode(ref container);
                // An entity that claims a container but has no node in it is not connected.
                if (fe.ContainerID != 0 && containerNode2 == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                if (containerNode2 != null)
                {
                    // A connection point on a non-route entity is moved to the route attached at
                    // that port. The first of chained items 0 and 1 marked ConnectEnd supplies the
                    // new point number. If neither is marked, fe and no stay as they were.
                    if ((((no > 0)) && (!fe.IsRoute())))
                    {
                        var routeNode = containerNode2.GetRouteNodeOfPortNoSide(no);
                        if (routeNode != null)
                        {
                            // 外部参照の場合にnullになることがある
                            var ent = this.FindEntity(routeNode.ID) as FacilityEntity;
                            if ((ent != null) && (!fe.IsDisplayPrimitive()))
                            {
                                short i;
                                ChainedItem item = null;
                                for (i = 0; i < 2; i++)
                                {
                                    item = ent.get_ChainedItem(i);
                                    if ((item != null) && (item.ConnectEnd))
                                    {
                                        break;
                                    }
                                }
                                // i stays below 2 only when the loop broke on a ConnectEnd item.
                                if (i < 2)
                                {
                                    fe = ent;
                                    no = item.No;
                                }
                            }
                        }
                    }
                }

                // 配管作成のプロパティパネル選択用
                eCommandName = "Cmd.Facility.PipingCreate";
                // The base command name is the default. The side or top variant is chosen only for
                // a non-vertical Duct picked in a top view with a search property.
                if (Point.ZVector.IsParallel(selectPoint.Viewport.Normal))
                {
                    if (fe.GetType() == typeof(ValleLia.Entities.Facility.Duct))
                    {
                        Point v = fe.Vector;
                        var ze = false;
                        if (Point.ZVector.IsParallel(v))
                        {
                            ze = false;
                        }
                        else
                        {
                            ze = true;
                        }
                        if (ze)
                        {
                            if (!string.IsNullOrEmpty(selectPoint.SearchPropertyName))
                            {
                                eCommandName = "Cmd.Facility.PipingCreate|side";
                                // Line points named OnLine[…] and the flow in/out points count as
                                // top-face hits, and every other property counts as a side hit.
                                // Example: "OnLine[1]" gives "|top".
                                if (selectPoint.SearchPropertyName.StartsWith("OnLine" + "[") || selectPoint.SearchPropertyName.StartsWith("FlowInPoint") ||
                                    selectPoint.SearchPropertyName.StartsWith("FlowOutPoint"))
                                {
                                    eCommandName = "Cmd.Facility.PipingCreate|top";
                                }
                            }
                        }
                    }
                }
                // A body pick (no 0) on a non-route entity goes on only when the search point is
                // on the entity's base point and the entity is not a machine. Otherwise nothing is
                // connected.
                if (no == 0)
                {
                    Point p;
                    p = fe.BasePoint;
                    var v1 = (!selectPoint.SearchPoint.IsNear(p) || fe.IsMachine());
                    if (v1 && !fe.IsRoute())
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                }

                // Plan mode with a vertical base normal and a top view: if the container has a
                // vertical route node at the pick, connect to that vertical route with no 0.
                if (container != null)
                {
                    if (Point.ZVector.IsParallel(this.basePointNormal))
                    {
                        if ((Application.PlanMode) && (this.materialMode < 2))
                        {
                            if (selectPoint.Viewport != null)
                            {
                                if (Point.ZVector.IsParallel(selectPoint.Viewport.Normal))
                                {
                                    uint oID = fe.ID;
                                    ContainerNode verticalNode = null;

                                    // oID starts as the picked entity and is updated by reference.
                                    // A returned vertical node replaces it.
                                    container.GetVerticalRouteNode(ref oID, selectPoint.Point, false, ref verticalNode);
                                    if (verticalNode != null)
                                    {
                                        oID = verticalNode.ID;
                                    }
                                    var oft = this.FindEntity(oID) as FacilityEntity;
                                    if ((oft != null) && (oft.IsRoute()))
                                    {
                                        if (Point.ZVector.IsParallel(oft.Vector))
                                        {
                                            id = oID;
                                            no = 0;
                                            GC.KeepAlive(this);
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // For a route that lies flat in the viewport's paper space, the container may
                // supply a route node along its length at the pick.
                if (fe.IsRoute())
                {
                    var vt = selectPoint.Viewport.ToPaperMatrix;
                    var vpp = fe.Vector * vt;
                    if (vpp.IsNearXY())
                    {
                        var container2 = this.FindEntity(fe.ContainerID) as Container;
                        var chainedItem = fe.get_ChainedItem(1);
                        if ((chainedItem != null) && (chainedItem.Size != null))
                        {
                            if (chainedItem.Size.IsRectDuctType())
                            {
                                // For a rectangular duct when shapeFlexibleRoute is false, the
                                // direction from the pick to point is flattened in paper space and
                                // mapped back to model space. If it runs along neither the duct's
                                // YVector nor its Normal, the container lookup is skipped.
                                if (!shapeFlexibleRoute)
                                {
                                    if ((container2 != null))
                                    {
                                        var v = selectPoint.Viewport.ToPaperMatrix;
                                        var wpp = (point - selectPoint.Point) * v;
                                        wpp.Z = 0.0;
                                        var vm = selectPoint.Viewport.ToModelMatrix;
                                        wpp *= vm;
                                        wpp = wpp.UnitVector();
                                        if (!(fe.YVector.IsParallel(wpp)))
                                        {
                                            if (!(fe.Normal.IsParallel(wpp)))
                                            {
                                                container2 = null;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // When GetVectorRouteNode finds a node at the pick, it gives the route ID
                        // to connect to, with no 0.
                        if ((container2 != null))
                        {
                            uint oID = fe.ID;
                            if ((container2.GetVectorRouteNode(ref oID, selectPoint.Point, true)))
                            {
                                id = oID;
                                no = 0;
                                GC.KeepAlive(this);
                                return;
                            }
                        }
                    }
                }

                // p1 is the picked point and p2 the snapped search point, both in paper
                // coordinates, so the comparison below ignores depth.
                Point p1 = selectPoint.Point;
                Point p2 = selectPoint.SearchPoint;
                p1 *= selectPoint.Viewport.ToPaperMatrix;
                p2 *= selectPoint.Viewport.ToPaperMatrix;
                // The following branches run only when the snap moved the pick in the view and the
                // point number is not negative.
                if ((!p1.IsNearXY(p2)) && (no >= 0))
                {
                    if (selectPoint.SearchPointType == SearchPointType.Line && selectPoint.SearchPropertyName.Contains("["))
                    {
                        // Strips the final index from the property. Example: "OnLine[1]" gives
                        // "OnLine", whose "[0]" and "[1]" parameters are the segment's end points.
                        var spn = selectPoint.SearchPropertyName.Substring(0, selectPoint.SearchPropertyName.LastIndexOf("["));
                        string sn = null;
                        List<uint> als = null;
                        // For a single-line route, the other routes drawn by the same single line
                        // in this viewport are queued as fallbacks, and the current entity is
                        // removed from the queue.
                        if (fe.IsSingle(selectPoint.Viewport.ID) && containerNode2 != null && fe.IsRoute() && containerNode2.SingleIDCount > 0)
                        {
                            var s = this.FindEntity(containerNode2.get_SingleID(0)) as SingleLine;
                            if (s != null)
                            {
                                als = s.GetSingleLineIDs(selectPoint.Viewport.ID);
                                if (als != null)
                                {
                                    als.Remove(fe.ID);
                                }
                            }
                        }
                        // The segment is tested against the line from the pick to point. A
                        // crossing that lies on the segment keeps the current entity.
                        Point p3 = point;
                        p3 *= selectPoint.Viewport.ToPaperMatrix;
                        while (true)
                        {
                            if (fe.GetParameter(spn + "[0]", ref sn))
                            {
                                Point p5 = Point.Parse(sn);
                                if (fe.GetParameter(spn + "[1]", ref sn))
                                {
                                    var p7 = Point.Parse(sn);
                                    p5 *= selectPoint.Viewport.ToPaperMatrix;
                                    p7 *= selectPoint.Viewport.ToPaperMatrix;
                                    var ptp = Point.Empty;
                                    // GetCrossPointXY fills ptp only for a crossing, and
                                    // IsOnLineXY then limits it to the segment itself, not its
                                    // extension.
                                    if (Line.GetCrossPointXY(p5, p7, p1, p3, ref ptp))
                                    {
                                        if (Line.IsOnLineXY(p5, p7, ptp))
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            // No crossing on this entity. The next queued route is tried, and
                            // entries that are missing or not routes are dropped.
                            fe = null;
                            if (als != null && fe == null)
                            {
                                while (als.Count > 0)
                                {
                                    FacilityEntity fx = null;
                                    fx = this.FindEntity(als[0]) as FacilityEntity;
                                    als.RemoveAt(0);
                                    if (fx != null)
                                    {
                                        if (fx.IsRoute())
                                        {
                                            fe = fx;
                                        }
                                    }
                                    if (fe != null)
                                    {
                                        break;
                                    }
                                }
                            }
                            // The loop repeats while a candidate remains. When the queue is empty,
                            // the method returns without setting id.
                            if (id == 0)
                            {
                                if (fe != null)
                                {
                                    continue;
                                }
                            }
                            GC.KeepAlive(this);
                            return;
                        }
                        // fe is the route whose segment crosses the line to point.
                        id = fe.ID;
                    }
                    else if (fe.IsRoute())
                    {
                        // For a route pick, the route is the default target.
                        id = fe.ID;
                        // For a single-line route in a container, the pick is projected onto
                        // chained item 1's axis in paper space. A different route node found there
                        // replaces the target with no 0.
                        if (container != null && fe.IsSingle(selectPoint.Viewport.ID))
                        {
                            var chainedItem = fe.get_ChainedItem(1);
                            if (chainedItem != null)
                            {
                                var m = selectPoint.Viewport.ToPaperMatrix;
                                var sp = chainedItem.Point * m;
                                var m2 = selectPoint.Viewport.ToPaperMatrix;
                                var v2 = chainedItem.Vector * m2;
                                var ep = sp + v2;
                                if (!sp.IsNearXY(ep))
                                {
                                    // ptp is the point on the sp to ep line given by the
                                    // projection parameter of p1 in XY.
                                    var ptp = Line.Lerp(sp, ep, Line.GetProjectInterpolaterXY(sp, ep, p1));
                                    uint oID = fe.ID;
                                    if (container.GetVectorRouteNode(ref oID, ptp, false) && oID != id)
                                    {
                                        id = oID;
                                        no = 0;
                                    }
                                }
                            }
                        }
                    }
                    else if ((no != 0) && ((selectPoint.Entity != null) || (selectPoint.SearchPointType == SearchPointType.Cross)))
                    {
                        // A non-route with a nonzero point connects only when an entity was picked
                        // directly or the snap was a cross point.
                        id = fe.ID;
                    }
                }
                else
                {
                    // The pick did not move in the view, or the point number is negative, so the
                    // entity is taken as is.
                    id = fe.ID;
                }
                GC.KeepAlive(this);
                return;
            }

            // Nothing was found by ID. A pick that coincides in XY with point connects to nothing.
            if (point.IsNearXY(selectPoint.Point))
            {
                return;
            }

            // A facility entity picked by a named property, with no entity found for it, is not
            // connected.
            if ((selectPoint.Entity is FacilityEntity) == true)
            {
                if (!string.IsNullOrEmpty(selectPoint.SearchPropertyName))
                {
                    return;
                }
            }
            // Searches by location, using the script's lifted copy when one exists.
            if (selectPoint2 != null)
            {
                fe2 = this.FindFacilityEntityForPipingCreate(selectPoint2);
            }
            else
            {
                fe2 = this.FindFacilityEntityForPipingCreate(selectPoint);
            }
            if (fe2 == null)
            {
                return;
            }
            // Only entities outside a container, or with a node in it, can connect.
            if ((fe2.ContainerID == 0) || (fe2.GetContainerNode() != null))
            {
                id = fe2.ID;
                // A non-route entity hit on its body stays connected only when it is a main joint
                // node and the search point sits on its base point, in 3D or in XY in a top view.
                // Otherwise id is cleared.
                if (!fe2.IsRoute() && no == 0)
                {
                    var node = fe2.GetContainerNode();
                    if ((node != null) && (node.IsJoint()) && (node.IsMainNode()))
                    {
                        if (selectPoint2 != null)
                        {
                            Point p;
                            p = fe2.BasePoint;
                            if (selectPoint2.SearchPoint.IsNear(p))
                            {
                                GC.KeepAlive(this);
                                return;
                            }

                            if (selectPoint2.Viewport != null)
                            {
                                if (Point.ZVector.IsParallel(selectPoint2.Viewport.Normal))
                                {
                                    p = fe2.BasePoint;
                                    if (selectPoint2.SearchPoint.IsNearXY(p))
                                    {
                                        GC.KeepAlive(this);
                                        return;
                                    }
                                }
                            }
                        }
                        else
                        {
                            Point p = fe2.BasePoint;
                            if (selectPoint.SearchPoint.IsNear(p))
                            {
                                GC.KeepAlive(this);
                                return;
                            }

                            if (selectPoint.Viewport != null)
                            {
                                if (Point.ZVector.IsParallel(selectPoint.Viewport.Normal))
                                {
                                    p = fe2.BasePoint;
                                    if (selectPoint.SearchPoint.IsNearXY(p))
                                    {
                                        GC.KeepAlive(this);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    // Reached when the base point check fails or the entity is not a main joint
                    // node, so the non-route entity is dropped and id is 0.
                    id = 0;
                }
            }
        }
    }
}
