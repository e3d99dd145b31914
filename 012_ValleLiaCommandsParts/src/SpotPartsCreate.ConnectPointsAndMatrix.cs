/*
 * Drives the interactive steps of placing a spot part: it picks which pick handler is active, sets
 * the prompt, turns picked points into connector points and placement matrices, and finds the
 * connector under a pick. UpdateSelectItem refreshes the prompt and then chooses a handler from
 * spotType, setRangePolygon and setPartsCode. SelectedConnectPoints and SetMatrixByPoint read the
 * shared pick list cmdSelectPoint together with selectedChainedItems. They hand results to the
 * dialog or write them into createArg. The GetChainedItem overloads resolve a pick to a connector,
 * following the container node chain to a route entity when the nearest connector is not a
 * connection end.
 */
using Point = ValleLia.Math.Point;
namespace ValleLia.Commands.Parts
{
    #region using ディレクティブ
    using ValleLia.Entities;
    using ValleLia.Entities.Facility;
    using ValleLia.Entities.FacilityItems;
    using ValleLia.Forms.Controls;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using ValleLia.Tools;
    using System;
    using System.Data;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using ValleLia.Drawing;
    using ValleLia.Shading;
    using System.Windows.Forms;
    using Point = ValleLia.Math.Point;
    #endregion

    /// <summary>
    /// スポットパーツ配置のコマンドです
    /// </summary>
    public partial class SpotPartsCreate: Command
    {
        /// <summary>
        /// 操作時のポイント取得の設定を行う
        /// </summary>
        private void UpdateSelectItem()
        {
            // The prompt is set before the handler so both follow the same flags. The branch order
            // puts line picking for sprinkler areas ahead of the parts-code and base-point
            // handlers.
            SetOperationMessage();
            // A sprinkler area without a range polygon picks bounding elements one by one. Once
            // setRangePolygon is true it falls through, to the parts-code handler if setPartsCode
            // is set, otherwise to base-point picking.
            if (spotType == SpotPartsAlignmentPanel.SpotTypes.SprinklerArea && !setRangePolygon)
            {
                SelectItem = cmdSelectLine;
            }
            else if (setPartsCode)
            {
                SelectItem = cmdSelectPartsCodePoint;
            }
            else if (setRangePolygon)
            {
                SelectItem = cmdSelectBasePoint;
            }
            else
            {
                SelectItem = cmdSelectPoint;
            }
        }

        /// <summary>
        /// 操作メッセージの設定を行う
        /// </summary>
        private void SetOperationMessage()
        {
            // In connect mode the prompt depends only on how many picks exist. On the second pick
            // it asks for a connector when the first pick snapped to one, and for a direction
            // otherwise, because an unsnapped first pick makes the next pick give only the
            // orientation.
            if (createArg.IsConnectMode)
            {
                switch (cmdSelectPoint.Count)
                {
                    case 0:
                        OperationMessage = "配置する位置を指定します。";
                        break;
                    case 1:
                        if (selectedChainedItems[0] != null)
                            OperationMessage = "接続口を指定します。";
                        else
                            OperationMessage = "向きを指定します。";
                        break;
                    default:
                        OperationMessage = "接続口を指定します。";
                        break;
                }
            }
            else
            {
                switch (spotType)
                {
                    case SpotPartsAlignmentPanel.SpotTypes.Wall:
                        // Counts 0 and 1 ask for the two range corners and count 2 asks for the
                        // base point. Any higher count leaves OperationMessage as it was.
                        switch (cmdSelectPoint.Count)
                        {
                            case 0:
                            case 1:
                                OperationMessage = "スプリンクラーヘッドを配置する範囲を２点で指定します";
                                break;
                            case 2:
                                OperationMessage = "配置の基準点を座標指定します";
                                break;
                        }
                        break;
                    case SpotPartsAlignmentPanel.SpotTypes.OpenArea:
                        if (setRangePolygon)
                        {
                            OperationMessage = "配置の基準点を座標指定します";
                        }
                        else
                        {
                            OperationMessage = "スプリンクラーヘッドを配置する範囲の頂点を指定します";
                        }
                        break;

                    case SpotPartsAlignmentPanel.SpotTypes.SprinklerArea:
                        if (setRangePolygon)
                        {
                            OperationMessage = "スプリンクラーヘッドを配置する範囲の頂点を指定します";
                        }
                        else
                        {
                            OperationMessage = "スプリンクラーヘッドを配置する範囲となる要素を順に選択します";
                        }
                        break;
                    case SpotPartsAlignmentPanel.SpotTypes.EmergencyLight:
                        OperationMessage = "非常用照明を配置する矩形範囲の対角２点を指定します。";
                        break;
                    default:
                        if (setPartsCode)
                        {
                            OperationMessage = "機器番号を配置する位置を指定します。";
                        }
                        else
                        {
                            OperationMessage = "配置する位置を指定します。";
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// 選択した位置から、接続口設定を行う
        /// </summary>
        private void SelectedConnectPoints(Point vector, SelectedPoint tempPoint)
        {
            // Without a first pick there is no base position to build connector points from.
            if (cmdSelectPoint.Count == 0)
                return;

            // points and nearFlags are parallel lists. A true flag marks a point taken from a
            // connector or snapped near something, and such points are not lifted or offset later.
            List<Point> points = new List<Point>();
            List<bool> nearFlags = new List<bool>();
            for (int i = 0; i < cmdSelectPoint.Count; i++)
            {
                // When the first pick did not snap to a connector, the second pick only gave the
                // direction, so it is skipped and the chained item list stays aligned with the
                // points list rather than with cmdSelectPoint.
                if (i == 1 && selectedChainedItems[0] == null) continue;

                // The connector slot is indexed by points.Count, not i. With no connector at the
                // first pick and picks [A, dir, C], i=0 reads slot 0, i=1 is skipped, and i=2
                // reads slot 1 for C.
                if (selectedChainedItems[points.Count] != null)
                {
                    var item = selectedChainedItems[points.Count];
                    points.Add(item.Point);
                    nearFlags.Add(true);
                }
                else
                {
                    bool isNear = false;
                    var p = GetSelectedPoint(cmdSelectPoint[i], ref isNear);
                    points.Add(p);
                    nearFlags.Add(isNear);
                }
            }
            // The rubber-band point is added as the next point, except when the only pick is an
            // unsnapped position; in that case tempPoint just gives the direction.
            if (tempPoint != null)
            {
                if (cmdSelectPoint.Count != 1 || selectedChainedItems[0] != null)
                {
                    if (selectedChainedItems[points.Count] != null)
                    {
                        var item = selectedChainedItems[points.Count];
                        points.Add(item.Point);
                        nearFlags.Add(true);
                    }
                    else
                    {
                        bool isNear = false;
                        var p = GetSelectedPoint(tempPoint, ref isNear);
                        points.Add(p);
                        nearFlags.Add(isNear);
                    }
                }
            }
            // A direction needs two points, and two coincident points give none, so the dialog is
            // left untouched.
            if (points.Count < 2)
                return;
            if (points.Count == 2 && points[0].IsNear(points[1]))
                return;
            // Each free point that is neither a connector nor snapped is moved into the view of
            // the pick it came from. Its view-space Z is shifted by the first point's view Z, then
            // it is mapped back. For example, a first point at view Z 1000 and a free point at
            // view Z 0 give the free point view Z 1000.
            for (int i = 1; i < points.Count && i < selectedChainedItems.Length; i++)
            {
                if (selectedChainedItems[i] == null && !nearFlags[i])
                {
                    int n;
                    // Maps the points index back to the pick list: with a connector no pick is
                    // skipped, so the index stays the same; without one the direction pick is
                    // skipped and every later point sits one pick further on. Past the end of the
                    // list the rubber-band point is used.
                    if (selectedChainedItems[0] != null)
                        n = i;
                    else
                        n = i + 1;
                    SelectedPoint selPoint;
                    if (n < cmdSelectPoint.Count)
                        selPoint = cmdSelectPoint[n];
                    else
                        selPoint = tempPoint;


                    var th = selPoint.Viewport.TransformMatrix;
                    var ith = selPoint.Viewport.TransformReverseMatrix;
                    var p1 = (points[i] * th);
                    var p2 = (points[0] * th);
                    p1.Z = p2.Z + p1.Z;
                    var n1 = (p1 * ith);
                    points[i] = (Point)n1;
                }
            }

            // When no base vector is available, the paper matrix comes from the rubber-band
            // point's viewport, or else from the last pick's viewport. Without either viewport the
            // method returns without notifying the dialog.
            Matrix from = Matrix.Identity;
            Point normal = Point.Empty;
            if (!GetConnectBaseVector(tempPoint, ref vector, ref normal))
            {
                Matrix to = Matrix.Identity;
                if (tempPoint != null && tempPoint.Viewport != null)
                    to = tempPoint.Viewport.ToPaperMatrix;
                else
                {
                    if (cmdSelectPoint.Count > 0 && cmdSelectPoint[cmdSelectPoint.Count - 1].Viewport != null)
                    {
                        to = cmdSelectPoint[cmdSelectPoint.Count - 1].Viewport.ToPaperMatrix;
                    }
                    else
                        return;
                }
                from = to;
            }
            else
            {
                // The normal and vector filled by GetConnectBaseVector define the plane all points
                // are mapped into.
                from = Matrix.ToPlane(normal, vector);
            }
            for (int i = 0; i < points.Count; i++)
            {
                Point p = points[i] * from;
                points[i] = p;
            }
            // When the first pick is not on a connector, the part's own height is added to free
            // points. It is taken from the Z of the entity's connector, or from the Z of its base
            // point, under the same matrix.
            Point offsetPoint = Point.Empty;
            if(fEntity != null && selectedChainedItems[0] == null)
            {
                if (fEntity.GetChainedItem(ChainedItemTypes.Connecter) != null)
                {
                    Point p = fEntity.GetChainedItem(ChainedItemTypes.Connecter).Point * from;
                    offsetPoint.Z = p.Z;
                }
                else
                {
                    Point p = fEntity.BasePoint * from;
                    Point p1 = new Point(0, 0, p.Z);
                    offsetPoint = p1;
                }
            }
            // Unlike the lifting loop, this one starts at index 0. Only points picked with a
            // normal parallel to the first pick's normal, that is in the same view direction, get
            // the offset.
            for (int i = 0; i < points.Count && i < selectedChainedItems.Length; i++)
            {
                if (selectedChainedItems[i] == null && !nearFlags[i])
                {
                    int n;
                    if (selectedChainedItems[0] != null)
                        n = i;
                    else
                        n = i + 1;
                    SelectedPoint selPoint;
                    if (n < cmdSelectPoint.Count)
                        selPoint = cmdSelectPoint[n];
                    else
                        selPoint = tempPoint;
                    if (selPoint.Normal.IsParallel(cmdSelectPoint[0].Normal))
                    {
                        Point p = points[i] + offsetPoint;
                        points[i] = p;
                    }
                }
            }
            // The direction is mapped into the same plane, flattened onto XY and normalized before
            // it goes to the dialog.
            vector *= from;
            vector.Z = 0;
            vector = vector.UnitVector();
            Point zvector = Point.ZVector;
            // ZFlatDisable is true whenever the plane normal is not parallel to the Z axis.
            byte disableZFlat = (byte)(normal.IsParallel(zvector) ? 0 : 1);
            createArg.Parameter.Boolean["ZFlatDisable"] = (bool)(disableZFlat != 0);
            // The dialog receives the points and direction in plane coordinates, and the default
            // matrix it derives from them becomes createArg's default.
            dialog.SelectedConnectPoints(points, vector, createArg.Parameter);
            var dmat = dialog.GetDefaultMatrix();
            createArg.DefaultMatrix = dmat;
        }

        /// <summary>
        /// Builds createArg.RotateMatrix as a rotation about Z that turns the dialog's default
        /// connect vector onto the placement direction. The three points are first mapped into the
        /// third pick's plane when that pick has a viewport. Parts that allow left/right reversal
        /// may be flipped, with their alignment and offset parameters mirrored to match.
        /// </summary>
        private void SetMatrixByPoint(Point point1, Point point2, SelectedPoint selPoint3)
        {
            // Reset on every call so that a flip from an earlier pick does not carry over.
            flipVertical = false;
            Point iPoint3 = selPoint3.Point;
            Matrix from = Matrix.Identity;
            Matrix to = Matrix.Identity;
            if (selPoint3.Viewport != null)
            {
                from = Matrix.ToPlane(selPoint3.Normal, selPoint3.Vector);
                to = Matrix.FromPlane(selPoint3.Normal, selPoint3.Vector);
            }
            List<Point> points = new List<Point>();
            points.Add(point1);
            points.Add(point2);
            points.Add(iPoint3);
            for (int i = 0; i < points.Count; i++)
            {
                Point p = points[i] * from;
                points[i] = p;
            }
            Point pik = dialog.GetConnectDefaultVector();
            Point iik = Point.Empty;

            // Without a connector at the first pick, the direction runs from point1 to point2.
            // Otherwise it is the connector's own vector mapped into the plane.
            if (selectedChainedItems[0] == null)
            {
                Point p1 = points[0], p2 = points[1];
                Point v1;
                v1 = p2 - p1;
                iik = v1.UnitVector();
            }
            else
            {
                iik = selectedChainedItems[0].Vector * from;
            }
            double angle = pik.AngleXY(iik);
            // AngleXY is signed here by side: when the target lies to the right of the default
            // vector, the rotation is negated.
            if (!pik.IsLeftVectorXY(iik))
                angle *= -1;
            var rotateMatrix = Matrix.RotationZ(angle);
            createArg.RotateMatrix = rotateMatrix;

            var spotPartsCreateArg = this.createArg as SpotPartsCreateArg;
            if (spotPartsCreateArg.IsReverseLeftSide)
            {
                // Reversal is considered when the part has two connectors, or when at least two
                // position picks exist once an unsnapped direction pick is discounted.
                if(spotPartsCreateArg.ConnectItemCount == 2 || 
                    cmdSelectPoint.Count - (selectedChainedItems[0] == null ? 1 : 0) >= 2)
                {
                    // p4 is the direction from point1 to point2 and p2 the direction from point2
                    // to the third point. A third point to the left flips the part by a 180° turn
                    // about the rotated default vector, applied after the existing rotation.
                    Point p1 = points[1], p2 = points[2] - p1, p3 = points[0], p4 = points[1] - p3;
                    if (p4.IsLeftVectorXY(p2))
                    {
                        pik *= createArg.RotateMatrix;
                        Matrix mat = Matrix.RotationV(pik, 180) * createArg.RotateMatrix;
                        createArg.RotateMatrix = mat;
                        flipVertical = true;
                        createArg.Parameter.Boolean["ReverseLR"] = true;
                    }
                    else
                    {
                        createArg.Parameter.Boolean["ReverseLR"] = false;
                    }

                    // When flipped, a top value and a bottom value swap. An empty or center value
                    // is not written, so the parameter keeps its current value. When not flipped,
                    // each value is copied as-is, including empty ones.
                    var c = dialog.GetSpotPartsParameters();
                    string[] items = new string[] { "揃え", "揃え(断面)2", "揃え(断面)3" };
                    for (int i = 0; i < items.Length; i++)
                    {
                        string key = items[i];
                        string v = c.GetString(key, "");
                        if (flipVertical)
                        {
                            if (!string.IsNullOrEmpty(v) && v != "中心")
                            {
                                if (v == "天端")
                                {
                                    createArg.Parameter[key] = "下端";
                                }
                                else if (v == "下端")
                                {
                                    createArg.Parameter[key] = "天端";
                                }
                            }
                        }
                        else
                        {
                            createArg.Parameter[key] = v;
                        }
                    }
                    // Each non-empty offset is written negated in both the flipped and the
                    // unflipped case.
                    string[] items1 = new string[] { "Z2(ずれ)", "Z3(ずれ)" };
                    for (int i = 0; i < items1.Length; i++)
                    {
                        string key = items1[i];
                        string v = c.GetString(key, "");
                        if (!string.IsNullOrEmpty(v))
                        {
                            double val = v.ToDouble() * -1;
                            createArg.Parameter.Double[key] = val;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the connector of fEntity1 nearest to point. If that connector is not a
        /// connection end, it looks for the connector that continues it. isStartConnecter is true
        /// when the caller already passed this entity as routeEntity, as the recursive call does,
        /// and it stops a second walk along the chain.
        /// </summary>
        private ChainedItem GetChainedItem(Point point, FacilityEntity fEntity1, ref FacilityEntity routeEntity)
        {
            bool isStartConnecter = routeEntity == fEntity1;
            routeEntity = fEntity1;
            ChainedItem ret = null;
            if ((fEntity1.ChainedItems != null))
                ret = fEntity1.ChainedItems.GetNearPointChainedItem(point);
            if (ret == null)
                return null;
            if(createArg.IsConnectMode)
            {
                // In connect mode the nearest connector counts only when the pick lies exactly on
                // it.
                if(!point.Distance(ret.Point).IsNearZero())
                    return null;
            }
            if (!ret.ConnectEnd)
            {
                // For a route whose opposite end is connected, the neighbour node on the picked
                // side is looked up. The result is that entity's connector at the port that links
                // back to this node.
                if (fEntity1.IsRoute() && !fEntity1.IsDisplayPrimitive())
                {
                    var node = fEntity1.ContainerNode;
                    ContainerNode rNode = null;
                    if (ret.No == 1 && fEntity1.IsConnectEnd(2))
                    {
                        rNode = node.GetNodeOfPortNoSide(1);
                    }
                    else if (ret.No == 2 && fEntity1.IsConnectEnd(1))
                    {
                        rNode = node.GetNodeOfPortNoSide(2);
                    }

                    if (rNode != null && rNode.ID != 0)
                    {
                        var rEntity = FindEntity(rNode.ID) as FacilityEntity;
                        if (rEntity != null)
                        {
                            int port = rNode.GetPortNo(node);
                            var rc = rEntity.ChainedItems[(short)port];
                            return rc;
                        }
                    }
                }
                if (isStartConnecter)
                    return null;

                // The walk follows straight and branching nodes away from the picked port and
                // remembers the last route node it passes. It then recurses into that route's
                // entity with routeEntity set to it, so the recursion cannot walk again.
                var chainedContainerNode = fEntity1.ContainerNode;
                if (chainedContainerNode != null)
                {
                    ContainerNode nNode = null;
                    ContainerNode nodeBefore = chainedContainerNode;
                    ContainerNode CurrentNode = chainedContainerNode.GetNodeOfPortNoSide(ret.No);
                    if (CurrentNode != null)
                    {
                        do
                        {
                            if (CurrentNode.Movement.IsRoute())
                                nNode = CurrentNode;

                            var t = CurrentNode;
                            CurrentNode = CurrentNode.GetStraightNodeWithBranchingNodeOfOtherNodeSide(nodeBefore);
                            nodeBefore = t;
                        }
                        while (CurrentNode != null);
                    }
                    // When no route node with an ID is found, the walk falls through and the
                    // original nearest connector is returned.
                    if (nNode != null && nNode.ID != 0)
                    {
                        var rEntity = FindEntity(nNode.ID) as FacilityEntity;
                        if (rEntity == null)
                            return null;
                        routeEntity = rEntity;
                        return this.GetChainedItem(point, rEntity, ref routeEntity);
                    }
                }
                else return ret;
            }
            return ret;
        }
        private ChainedItem GetChainedItem(SelectedPoint selPoint, ref FacilityEntity routeEntity)
        {
            // A pick with no facility entity attached is resolved with FindFacilityEntity, and a
            // pick with none at all yields null.
            var fEntity1 = selPoint.Entity as FacilityEntity;
            if (fEntity1 == null)
            {
                fEntity1 = FindFacilityEntity(selPoint);
                if (fEntity1 == null)
                    return null;
            }
            ChainedItem ret = GetChainedItem(selPoint.Point, fEntity1, ref routeEntity);
            // A clone of the found connector is returned rather than the entity's own item.
            if (ret != null)
                ret = ret.Clone();
            return ret;
        }
        private ChainedItem GetChainedItem(SelectedPoint selPoint)
        {
            // With routeEntity null the first lookup is never treated as a start connector, so one
            // chain walk is allowed.
            FacilityEntity routeEntity = null;
            return GetChainedItem(selPoint, ref routeEntity);
        }

    }
}
