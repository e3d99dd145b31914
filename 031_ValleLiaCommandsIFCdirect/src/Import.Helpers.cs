/*
 * Helpers for the IFC import command. ResetMachineBasePoint places an imported machine part using
 * the IFC entity's point and matrix plus the import base point, moving its chained items the
 * opposite way. CorrectMachineBasePoint then moves a base point that lies outside the part's shape
 * to the shape's centre. Other helpers cycle zone colours through the shared indexOfZoneColor
 * field, derive a layer for unconverted equipment, drop CEQ items whose versions differ from the
 * file entry, collect floor names, read sort selections, give a GUID and paint to the flanges
 * beside a union flange, and snap spiral duct sizes to the size table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;


using D = ValleLia.Databases;
using E = ValleLia.Entities;
using P = ValleLia.Primitives;
using M = ValleLia.Math;
using A = ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using Layer = ValleLia.Entities.Drawing.Layer;

namespace ValleLia.Commands.IFCdirect
{
    public partial class Import : ValleLia.Commands.DWGdirect.Import
    {
        #region private メソッド
        /// <summary>
        /// 機器の変換時にオフセットを設定する
        /// </summary>
        private void ResetMachineBasePoint(IfcEntity ifcEntity
            , UserPart userPart, Movement movement)
        {
            // factor and matrix start at the origin and the identity, and GetEntityPointAndMatrix
            // fills both through ref with the entity's placement point and rotation.
            M.Point factor = new M.Point();

            //機器変換時のオフセット値
            M.Matrix matrix = M.Matrix.Identity;
            // The inverse matrix is kept so chained points can be mapped back into the part's
            // local frame after the forward rotation is applied to the part.
            ifcEntity.GetEntityPointAndMatrix(ref factor, ref matrix);
            //オフセット値の逆算用
            M.Matrix in_matrix = matrix.Inverse();

            // Shifting by the import base point puts the part at the configured drawing origin;
            // for example, entity point (1000,2000,0) with base point (500,0,0) gives factor
            // (1500,2000,0).
            factor += importSettings.BasePoint;

            // movement is optional. When it is given it is rotated before it is moved, so the
            // translation by factor is not itself rotated.
            if (movement != null)
            {
                movement.Rotate(matrix);
                movement.Move(factor);
            }

            // Each chained item is moved by -factor and then rotated by the inverse matrix. This
            // undoes the forward transform (rotate, then add factor) in reverse order, leaving the
            // item expressed relative to the new base point and orientation.
            if ((userPart.ChainedItems != null) && (userPart.ChainedItems.Count > 0))
            {
                foreach (ChainedItem chainedItem in userPart.ChainedItems.Dictionary.Values)
                {
                    M.Point value = -factor;
                    chainedItem.Move(value);
                    chainedItem.Rotate(in_matrix);
                }
            }

            // The part itself receives the forward rotation only; its position comes from
            // BasePoint being set to factor below.
            RotateArg rotateArg = new RotateArg();
            rotateArg.RotateMatrix = matrix;
            userPart.Rotate(rotateArg);

            userPart.BasePoint = factor;

            // 機種構成の変更　ここから
            PartsItem partsItem = userPart.GetPartsItem();
            // Points of the parts item's chained entries get the same inverse transform. Normals
            // and vectors are directions, so they are only rotated and never shifted by factor.
            if ((partsItem != null) && (partsItem.ChainedItems != null)
                && (partsItem.ChainedItems.Count > 0))
            {
                foreach (PartsChainedItem partsChainedItem in partsItem.ChainedItems)
                {
                    partsChainedItem.Point -= factor;
                    partsChainedItem.Point *= in_matrix;
                    partsChainedItem.Normal *= in_matrix;
                    partsChainedItem.Vector *= in_matrix;
                }
            }
            // 機種構成の変更　ここまで
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Acts only when the part's base point equals the import base point in XY, that is, when
        /// the IFC entity gave no XY offset. Any other base point is left as it is and the method
        /// returns at once.
        /// </summary>
        private void CorrectMachineBasePoint(P.PrimitiveList primList, UserPart userPart)
        {
            M.Point offset = userPart.BasePoint - importSettings.BasePoint;
            if (!offset.IsEmptyXY())
            {
                // KeepAlive keeps this instance reachable up to each return point.
                GC.KeepAlive(this);
                return;
            }

            // The union box starts empty, and the first primitive's box is taken as it is.
            M.Box boundingbox = new M.Box();
            for (int ix = 0; ix < primList.Count; ++ix)
            {
                // Each primitive's box is measured in the part's own orientation, given by its
                // Normal and Vector.
                M.Box box = primList[ix].GetBoundingBox
                            ( userPart.Normal
                            , userPart.Vector);
                // If any single primitive's box already contains the base point, nothing needs to
                // change.
                if (box.Contains(userPart.BasePoint))
                {
                    return;
                }

                if (boundingbox.IsEmpty())
                {
                    boundingbox = box;
                }
                else
                {
                    // Later boxes are merged by expanding the union with each corner point that is
                    // not already inside it.
                    foreach (M.Point point in box.GetEdges())
                    {
                        if (!boundingbox.Contains(point))
                        {
                            boundingbox.ExpandArea(point);
                        }
                    }
                }
            }

            // A base point inside the combined box, even though it lies outside every single box,
            // is also kept.
            if (boundingbox.Contains(userPart.BasePoint))
            {
                GC.KeepAlive(this);
                return;
            }

            M.Point center = boundingbox.Center;

            // For example, a centre of (100,50,0) with the base point at (0,0,0) gives factor
            // (100,50,0). The chained items and the parts chained points then shift by
            // (-100,-50,0) as the base point moves to the centre.
            M.Point factor = center - userPart.BasePoint;

            if (userPart.ChainedItems != null && userPart.ChainedItems.Count > 0)
            {
                foreach (ChainedItem chainedItem in userPart.ChainedItems.Dictionary.Values)
                {
                    M.Point value = -factor;
                    chainedItem.Move(value);
                }
            }

            // 機種構成の変更　ここから
            PartsItem partsItem = userPart.GetPartsItem();
            if ((partsItem != null) && (partsItem.ChainedItems != null)
                && (partsItem.ChainedItems.Count > 0))
            {
                foreach (PartsChainedItem partsChainedItem in partsItem.ChainedItems)
                {
                    partsChainedItem.Point -= factor;
                }
            }
            // 機種構成の変更　ここまで
            userPart.BasePoint = center;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ゾーン色の一覧に登録された色を順番に取得する
        /// </summary>
        private Color GetNextZoneColor(bool isIfcZone)
        {
            // The ZoneColors value list holds hexadecimal colour strings, read in order.
            var items = Application.ValueLists["ZoneColors"];

            // A missing or empty list gives black, and the colour index is not advanced.
            if (null == items || 0 == items.Count)
            {
                var tmp = Color.Black;
                GC.KeepAlive(this);
                return tmp;
            }

            // The loop wraps the index back into range, acting as a modulo for a non-negative
            // index. For example, index 7 with 3 colours becomes 4, then 1.
            if (indexOfZoneColor >= items.Count)
            {
                do
                {
                    indexOfZoneColor -= items.Count;
                }
                while (indexOfZoneColor >= items.Count);
            }

            // The entry's name is parsed as a hexadecimal ARGB integer, so a name that is not hex
            // makes Int32.Parse throw.
            var colorHexString = items.get_NameOfIndex(indexOfZoneColor);
            var tmpColor = Color.FromArgb(Int32.Parse(colorHexString,
                System.Globalization.NumberStyles.AllowHexSpecifier));
            // The index is advanced only after a colour has been read, so successive calls walk
            // through the list and wrap around.
            ++indexOfZoneColor;
            return tmpColor;
        }

        /// <summary>
        /// 未変換の機器を取り込むための画層IDを取得する
        /// </summary>
        private uint GetCEQNotChangeLayerID(uint layerID)
        {
            // If no layer exists for layerID, the ID is returned unchanged. Otherwise the layer
            // named after the source plus " [未変換]" is fetched or created with the source's group,
            // pens and file name.
            var tmpEntity = FindLayerEntity(layerID);
            if (null != tmpEntity)
            {
                var layerName = tmpEntity.Name + " [未変換]";
                layerID = GetLayerID(layerName, tmpEntity.GroupName
                    , 1, tmpEntity.PenWidth
                    , tmpEntity.PenPattern, tmpEntity.Filename);
                // Category, single-pen settings, purpose and parts subset are copied from the
                // source layer, so the unconverted layer matches the original in these properties.
                var tmpLayer = FindEntity(layerID) as Layer;
                tmpLayer.Category = tmpEntity.Category;
                tmpLayer.SinglePenPattern = tmpEntity.SinglePenPattern;
                tmpLayer.SinglePenWidth = tmpEntity.SinglePenWidth;
                tmpLayer.PurposeID = tmpEntity.PurposeID;
                tmpLayer.PartsSubSetID = tmpEntity.PartsSubSetID;
            }
            GC.KeepAlive(this);
            return layerID;
        }

        /// <summary>
        /// ファイルとバージョンが異なる項目を取り除く
        /// </summary>
        private void CheckVersion(CEQItems ceqItems)
        {
            // Keys are gathered first and removed in a second loop, so the collection is never
            // changed while its Keys are being enumerated.
            List<string> tmpKeys = new List<string>();
            foreach (string key in ceqItems.Keys)
            {
                var item = ceqItems[key];
                var ceqItem = ceqItems.File;
                // An item stays only when both Version and PsetVersion equal those of the
                // collection's File entry; if either one differs, the item is removed.
                if ((item.Version != ceqItem.Version)
                    || (item.PsetVersion != ceqItem.PsetVersion))
                {
                    tmpKeys.Add(key);
                }
            }
            foreach (string key in tmpKeys)
            {
                ceqItems.Remove(key);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// バージョンのチェック
        /// </summary>
        private bool CheckVersion()
        {
            // The accepted PsetVersion range is 1.0 to 2.1. Below 1.0 the version is treated as
            // unset, and the method warns and returns false so the data is read as generic shapes.
            if (ceqImportFile.PsetVersion < 1.0)
            {
                A.MessageBox.ShowWarning("設備IFCデータ利用標準のバージョンが未設定のため、\n" +
                    "設備データで読み込めません。汎用形状で読み込みます。", "設備IFCデータ利用標準の読み込み");
                // When the Ifcデバッグ debug flag is set, the method goes on past the warning and
                // still filters the item collections.
                if (!A.get_Debug("Ifcデバッグ"))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else if (ceqImportFile.PsetVersion > 2.1)
            {
                // For example, PsetVersion 2.2 produces a message showing "Ver.2.2", and the
                // method returns false unless the debug flag is set.
                var v = ceqImportFile.PsetVersion;
                var versionMessage = "設備IFCデータ利用標準 Ver." + v.ToString("0.0") + "形式に対応していません。\n汎用形状で読み込みます。";
                A.MessageBox.ShowError(versionMessage, "設備IFCデータ利用標準の読み込み");
                if (!A.get_Debug("Ifcデバッグ"))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            // Each item category is filtered against its own File entry; the method returns true
            // after all six collections are filtered.
            CheckVersion(ceqImportFile.PipeItems);
            CheckVersion(ceqImportFile.DuctItems);
            CheckVersion(ceqImportFile.ElectricItems);
            CheckVersion(ceqImportFile.MachineItems);
            CheckVersion(ceqImportFile.DiffuserItems);
            CheckVersion(ceqImportFile.ArchitectureItems);

            return true;
        }

        /// <summary>
        /// 使用している全ての階の名前を取得する
        /// </summary>
        private StringCollection GetUseFloorNames()
        {
            // Distinct floor names are collected in order of first appearance. Null or empty names
            // are never added.
            var floorNames = new StringCollection();

            foreach (var entity in FindEntities().Values)
            {
                if (entity.EnabledBaseFloor)
                {
                    var name = entity.BaseFloor;
                    {
                        // Route information text can override the base floor with its customised
                        // name, but only when that name is enabled, a height format is present and
                        // the name is not empty.
                        var routeInfoText = entity as E.Facility.RouteInfomationText;
                        if (routeInfoText != null)
                        {
                            if (routeInfoText.IsRouteInfoBaseFloorNameEnable() && routeInfoText.HaveHeightFormat())
                            {
                                var routeInfoBaseFloorName = routeInfoText.CustomizedBaseFloorName;
                                if (!string.IsNullOrEmpty(routeInfoBaseFloorName))
                                {
                                    name = routeInfoBaseFloorName;
                                }
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(name) && !floorNames.Contains(name))
                    {
                        floorNames.Add(name);
                        // Once a new floor name is added, the wire management check is skipped for
                        // this entity. A duplicate or empty name falls through to it.
                        continue;
                    }
                }

                // Electric wire management infos add the base floor name of every contained entry.
                var eleMangeInfo = entity as E.Facility.ElectricWireManagementInfos;
                if (eleMangeInfo != null)
                {
                    foreach (var infoValue in eleMangeInfo.Get())
                    {
                        if (!string.IsNullOrEmpty(infoValue.BaseFloorName) && !floorNames.Contains(infoValue.BaseFloorName))
                        {
                            floorNames.Add(infoValue.BaseFloorName);
                        }
                    }
                }
            }

            // Floor names from external reference floor exchange settings are added only when
            // FloorHeightSetting contains them. References without an exchange setting are
            // skipped.
            foreach (ValleLia.Tools.ExternalReferenceSetting.Item item in ExternalReferenceSetting)
            {
                if (null == item.FloorExchangeSetting)
                {
                    continue;
                }

                foreach (var changeInfromation in item.FloorExchangeSetting.ToDictionary())
                {
                    if (!FloorHeightSetting.Contains(changeInfromation.Value))
                    {
                        continue;
                    }

                    if (!floorNames.Contains(changeInfromation.Value))
                    {
                        floorNames.Add(changeInfromation.Value);
                    }
                }
            }
            GC.KeepAlive(this);
            return floorNames;
        }

        /// <summary>
        /// P21IDが並び替え対象かどうかを返す
        /// </summary>
        private bool IsSortItemSelect(string p21idOfParent, string p21id)
        {
            SortItem sortItem = null;
            // Child entries are keyed as "parent|child". The result is true only when the entry
            // exists, is not null and is selected.
            bool result = (importSettings.SortEntity.TryGetValue(p21idOfParent + "|" + p21id, out sortItem)
                && (null != sortItem) && sortItem.IsSelect);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// P21IDが並び替え対象かどうかを返す
        /// </summary>
        private bool IsSortItemSelect(string p21id)
        {
            SortItem sortItem = null;
            // Entries without a parent are keyed by the P21ID alone.
            bool result = (importSettings.SortEntity.TryGetValue(p21id, out sortItem)
                && (null != sortItem) && sortItem.IsSelect);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// ユニオンフランジに片面に孔がある場合であっても、GUIDを設定する
        /// </summary>
        private void SetUnionFlangeGUIDAndPaint(CEQItem item, string guid, PaintFlags paint)
        {
            //1.真ん中がユニオンでないことを確かめる
            //2.ユニオンの前後でつながってるルートを探す

            if (null != item && !item.IsRouteCode)
            {
                //前後のフランジのIDを集める
                var gotList = new UInt32Collection();

                // isUnioning means a union item whose single converted item is a union flange.
                // isUnion means the item is itself a union flange and the first case does not
                // hold.
                bool isUnioning = item.IsUnion && item.ConvertItems.Count == 1
                    && null != item.ConvertItems[0] && item.ConvertItems[0].IsUnuonFlange;

                bool isUnion = !isUnioning && item.IsUnuonFlange;

                // Flanges are searched around the converted item in the isUnioning case, and
                // around the item itself otherwise.
                var itemFromCEQ = isUnion ? item : (isUnioning ? item.ConvertItems[0] : item);

                // The IDs of flange entities at the node's parent and at each branch are collected
                // without duplicates.
                if (null != itemFromCEQ.Facility)
                {
                    if (null != itemFromCEQ.Facility.Node)
                    {
                        if (null != itemFromCEQ.Facility.Node.Parent)
                        {
                            uint id = itemFromCEQ.Facility.Node.Parent.ID;
                            FacilityEntity facility = FindEntity(id) as FacilityEntity;
                            if (null != facility && facility.IsFlange() && !gotList.Contains(id))
                            {
                                gotList.Add(id);
                            }
                        }
                        for (int index = 0; index < itemFromCEQ.Facility.Node.BranchNodeCount; ++index)
                        {
                            if (null != itemFromCEQ.Facility.Node.get_Branch(index))
                            {
                                uint id = itemFromCEQ.Facility.Node.get_Branch(index).ID;
                                FacilityEntity facility = FindEntity(id) as FacilityEntity;
                                if (null != facility && facility.IsFlange() && !gotList.Contains(id))
                                {
                                    gotList.Add(id);
                                }
                            }
                        }
                    }
                }

                // Searching the adjacent route needs exactly two flanges. With one flange, that
                // flange alone gets the GUID and paint; with none, or with more than two, nothing
                // changes.
                if (gotList.Count != 2)
                {
                    if (gotList.Count == 1)
                    {
                        foreach (var id in gotList)
                        {
                            FacilityEntity entity = FindEntity(id) as FacilityEntity;
                            if (null != entity)
                            {
                                entity.GUID = guid;
                                entity.Paint = paint;
                                break;
                            }
                        }
                    }
                    GC.KeepAlive(this);
                    return;
                }

                // First attempt: a directly connected route item. If its facility node exists, the
                // method ends inside this block whether or not a flange is found.
                CEQItem viceItem = GetNextRouteCEQItem(item);
                if (null != viceItem)
                {
                    if (null != viceItem.Facility)
                    {
                        if (null != viceItem.Facility.Node)
                        {
                            var targetEntity = FindEntity(viceItem.Facility.Node.ID) as E.Facility.FacilityEntity;
                            if (null != targetEntity)
                            {
                                ContainerNode tmpNode = targetEntity.GetContainerNode();
                                if (null != tmpNode)
                                {
                                    if (null != tmpNode.Parent)
                                    {
                                        var parent = FindEntity(tmpNode.Parent.ID) as E.Facility.FacilityEntity;
                                        // The container node's parent is checked first, and it is
                                        // updated only if it is one of the two collected flanges.
                                        if (null != parent && parent.IsFlange() && gotList.Contains(parent.ID))
                                        {
                                            parent.GUID = guid;
                                            parent.Paint = paint;
                                            GC.KeepAlive(this);
                                            return;
                                        }
                                    }
                                    //チェックするのは基点と終点の計2点
                                    if (1 == tmpNode.BranchNodeCount && null != tmpNode.Branches[0])
                                    {
                                        var branch = FindEntity(tmpNode.Branches[0].ID) as E.Facility.FacilityEntity;
                                        if (null != branch && branch.IsFlange() && gotList.Contains(branch.ID))
                                        {
                                            branch.GUID = guid;
                                            branch.Paint = paint;
                                        }
                                    }
                                }
                            }
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                }

                // Second attempt, reached when no route neighbour with a node was found.
                // isUnioning searches from the converted item, while isUnion takes the parent of
                // the next item at connect point 0, or else at connect point 1.
                if (isUnioning)
                {
                    viceItem = GetNextRouteCEQItem(item.ConvertItems[0]);
                }
                else if (isUnion)
                {
                    var connectItems = item.Facility.ConnectItems;
                    var connectItem = connectItems[0];
                    var viceConnetItem = (null != connectItem) ? connectItem.NextItem : null;
                    if (null != viceConnetItem)
                    {
                        viceItem = viceConnetItem.Parent;
                    }
                    else
                    {
                        var otherConnectItem = connectItems[1];
                        if (null != otherConnectItem)
                        {
                            var viceConnectItem = otherConnectItem.NextItem;
                            if (null != viceConnectItem)
                            {
                                viceItem = viceConnectItem.Parent;
                            }
                        }
                    }
                }
                // Without a neighbour item there is nothing to update.
                if (null == viceItem)
                {
                    GC.KeepAlive(this);
                    return;
                }
                if (null != viceItem.Facility)
                {
                    if (null != viceItem.Facility.Node)
                    {
                        var targetEntity = FindEntity(viceItem.Facility.Node.ID) as E.Facility.FacilityEntity;
                        if (null != targetEntity)
                        {
                            ContainerNode tmpNode = targetEntity.GetContainerNode();
                            if (null != tmpNode)
                            {
                                //次が継手だった場合
                                bool result = false;
                                // When the next item is a fitting, every sibling of the container
                                // node's parent under the grandparent, except the parent itself,
                                // is checked. Each matching collected flange is updated, so more
                                // than one may be changed.
                                if (null != tmpNode.Parent && null != tmpNode.Parent.Parent)
                                {
                                    for (int branchIndex = 0; branchIndex < tmpNode.Parent.Parent.BranchNodeCount; ++branchIndex)
                                    {
                                        if (null != tmpNode.Parent.Parent.Branches[branchIndex]
                                            && (tmpNode.Parent.Parent.Branches[branchIndex].ID != tmpNode.Parent.ID))
                                        {
                                            var flangeEntity = FindEntity(tmpNode.Parent.Parent.Branches[branchIndex].ID) as E.Facility.FacilityEntity;
                                            if (null != flangeEntity && flangeEntity.IsFlange() && gotList.Contains(flangeEntity.ID))
                                            {
                                                flangeEntity.GUID = guid;
                                                flangeEntity.Paint = paint;
                                                result = true;
                                            }
                                        }
                                    }
                                    if (result)
                                    {
                                        GC.KeepAlive(this);
                                        return;
                                    }
                                }
                                // Otherwise the method walks down a single-branch chain to the
                                // second level and checks that node's branches, skipping
                                // targetNode because it is the node just left.
                                if (1 == tmpNode.BranchNodeCount && null != tmpNode.Branches[0])
                                {
                                    var targetNode = tmpNode.Branches[0];
                                    if (1 == targetNode.BranchNodeCount && null != targetNode.Branches[0])
                                    {
                                        for (int branchIndex = 0; branchIndex < targetNode.Branches[0].BranchNodeCount; ++branchIndex)
                                        {
                                            if (null != targetNode.Branches[0].Branches[branchIndex]
                                                && targetNode.Branches[0].Branches[branchIndex].ID != targetNode.ID)
                                            {
                                                var flangeEntity = FindEntity(targetNode.Branches[0].Branches[branchIndex].ID) as E.Facility.FacilityEntity;
                                                if (null != flangeEntity && flangeEntity.IsFlange() && gotList.Contains(flangeEntity.ID))
                                                {
                                                    flangeEntity.GUID = guid;
                                                    flangeEntity.Paint = paint;
                                                }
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
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 指定したCEQの項目から、直接接続したルート番号がCEQから取れるアイテムを取得する
        /// </summary>
        private CEQItem GetNextRouteCEQItem(CEQItem item)
        {
            // Expects item.Facility to be set and ConnectItems to have at least two entries.
            // Connect point 0 is tried before connect point 1.
            CEQItem returnItem = null;
            var connectItems = item.Facility.ConnectItems;
            var connectItem = connectItems[0];
            var targetConnectItem = connectItems[1];
            if (null != connectItem)
            {
                var viceConnetItem = connectItem.NextItem;
                // A neighbour is accepted only when its NextCEQNo differs from that of the connect
                // point and its parent CEQ item carries a route code. Otherwise the result stays
                // null.
                if (null != viceConnetItem && connectItem.NextCEQNo != viceConnetItem.NextCEQNo)
                {
                    var viceCEQ = connectItem.NextItem.Parent;
                    if (null != viceCEQ && viceCEQ.IsRouteCode)
                    {
                        returnItem = connectItem.NextItem.Parent;
                    }
                }
            }
            if (null == returnItem && null != targetConnectItem)
            {
                var viceConnectItem = targetConnectItem.NextItem;
                if (null != viceConnectItem && targetConnectItem.NextCEQNo != viceConnectItem.NextCEQNo)
                {
                    var viceCEQ = targetConnectItem.NextItem.Parent;
                    if (null != viceCEQ && viceCEQ.IsRouteCode)
                    {
                        returnItem = targetConnectItem.NextItem.Parent;
                    }
                }
            }
            GC.KeepAlive(this);
            return returnItem;
        }

        /// <summary>
        /// スパイラルダクトのサイズ補正
        /// </summary>
        private double CorrectDuctSizeForInfiPoints(double value)
        {
            // The first spiral duct size in table order that is at least value is returned. For
            // example, with a table of 100, 125 and 150, a value of 110 gives 125.
            double[] sizeTable = A.SizeTable.GetSizeArray("スパイラルダクト系");

            // When a list of unused sizes exists, sizes that may not be used are skipped; if 125
            // is unusable, 110 gives 150. If no allowed size fits, the search repeats without the
            // restriction.
            if (null != unuseSizeTable)
            {
                foreach (var size in sizeTable)
                {
                    if (size >= value && unuseSizeTable.CanUse("スパイラルダクト系", size))
                    {
                        return size;
                    }
                }
            }

            foreach (var size in sizeTable)
            {
                if (size >= value)
                {
                    GC.KeepAlive(this);
                    return size;
                }
            }
            // 0 is returned when value is larger than every size in the table.
            return 0;
        }

        #endregion
    }
}
