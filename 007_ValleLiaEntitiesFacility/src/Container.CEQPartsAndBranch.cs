/*
 * Builds the container's node graph from CEQ items: it picks the parts folder paths and parts
 * lists for duct items, and links facility nodes and new route nodes at each pair of connect
 * points. CEQ_GetPartsList is the parts entry point. It asks CEQ_GetDuctPath, which may hand off
 * to CEQ_GetDuctJointPath, for a folder path, then filters the list by file version. The branch
 * methods create nodes with CreateNode or CEQ_CreateNextRouteNode and link them with AddBranch.
 * They record the chosen neighbour in each connect item's NextNode, which CEQ_SetDiffuserConnect
 * and CEQ_SetMachineConnect later read to set port numbers and chained-item data. Bump pairs whose
 * route node already has extra links are not linked here but appended to the caller's
 * connectBumpInfos list.
 */
using ValleLia.Math;
using ValleLia.Entities.FacilityItems;
using ValleLia.Drawing;
using ValleLia.Databases;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValleLia.Tools;
using System.Runtime.InteropServices;
using System.IO;
using static ValleLia.Application;
using ValleLia.Entities;
using System.Windows.Forms;
using ValleLia.Shading;
using ValleLia.Forms;

namespace ValleLia.Entities.Facility
{
    #region Container クラス
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region 機器

        #region なるべくならtoppath,subsetpath取得を使わない

        /// <summary>
        /// Returns a parts folder path for a duct item, or null when no fixed folder applies. With
        /// subset false, only BE codes 0301, 1301 and 1701 are resolved here; other duct codes are
        /// passed to CEQ_GetDuctJointPath. With subset true, any duct item takes the element
        /// branch.
        /// </summary>
        private string CEQ_GetDuctPath(CEQItems items, CEQItem item, [MarshalAs(UnmanagedType.U1)] bool subset)
        {
            // Non-duct items and a null item fall through to the final return of null.
            if (item != null && item.IsDuctItem)
            {
                // Each folder in this branch is looked up in the spot parts tree language of the
                // items' file, so the same item can give different paths for different files.
                if (subset || item.BECode == "0301" || item.BECode == "1301" || item.BECode == "1701")
                {
                    // ダクト要素と可とう性ダクト
                    string folderFullID;
                    // Code 1701 is resolved before the rectangle test, so it never reaches the
                    // version 7 cutoff below.
                    if (item.BECode == "1701")
                    {
                        // The FG shape value must be exactly "1" to pick the first folder; a
                        // missing FG key reads as "" and selects the second folder.
                        if (item.Duct.ShapeDatas.GetString("FG", "") == "1")
                        {
                            var file = items.File;
                            folderFullID = PartsID.GetDuctNewhopeFolderPartsID().GetPartsIDByLanguage(file.SpotPartsTreeLanguage).FolderFullID;
                        }
                        else
                        {
                            var file = items.File;
                            folderFullID = PartsID.GetDuctFlexibleFolderPartsID().GetPartsIDByLanguage(file.SpotPartsTreeLanguage).FolderFullID;
                        }
                    }
                    else if (item.IsRectangleCode)
                    {
                        // For files at version 7.0 or later, rectangular and spiral elements get
                        // no fixed folder path; CEQ_GetPartsList then keeps the catalogue list and
                        // filters it by material.
                        var file = items.File;
                        if (7.0 <= file.Version)
                        {
                            GC.KeepAlive(this);
                            return null;
                        }

                        // Only the first connect item's ConnectCode is read. If there are no
                        // connect items or the first is null, the code stays 0, so is_tdc is
                        // false.
                        int connectCode = 0;
                        var datas = item.Facility.ConnectItems;
                        if (datas != null && 0 < datas.Length)
                        {
                            var data = datas[0];
                            if (data != null)
                            {
                                connectCode = data.ConnectCode;
                            }
                        }

                        bool is_tdc = false;
                        is_tdc = (connectCode == 3);

                        // The purpose test and is_tdc together pick one of four folders: high or
                        // low by purpose, and TDC or flange by connect code. Example: a flue-gas
                        // purpose with ConnectCode 3 gives the TdcHi folder.
                        if (file.IsFluegasPurpose(item.Facility.PurposeCode))
                        {
                            if (is_tdc)
                            {
                                var file3 = items.File;
                                folderFullID = PartsID.GetDuctTdcHiFolderPartsID().GetPartsIDByLanguage(file3.SpotPartsTreeLanguage).FolderFullID;
                            }
                            else
                            {
                                var file2 = items.File;
                                folderFullID = PartsID.GetDuctFlangeHiFolderPartsID().GetPartsIDByLanguage(file2.SpotPartsTreeLanguage).FolderFullID;
                            }
                        }
                        else if (is_tdc)
                        {
                            var file5 = items.File;
                            folderFullID = PartsID.GetDuctTdcLowFolderPartsID().GetPartsIDByLanguage(file5.SpotPartsTreeLanguage).FolderFullID;
                        }
                        else
                        {
                            var file4 = items.File;
                            folderFullID = PartsID.GetDuctFlangeLowFolderPartsID().GetPartsIDByLanguage(file4.SpotPartsTreeLanguage).FolderFullID;
                        }
                    }
                    else
                    {
                        // Every remaining duct element that is not rectangular, for example code
                        // 0301 or 1301 without the rectangle flag, uses the spiral folder when the
                        // file is older than version 7.0.
                        var file = items.File;
                        if (7.0 <= file.Version)
                        {
                            GC.KeepAlive(this);
                            return null;
                        }
                        folderFullID = PartsID.GetDuctSpiralFolderPartsID().GetPartsIDByLanguage(file.SpotPartsTreeLanguage).FolderFullID;
                    }

                    // GC.KeepAlive only keeps this instance reachable up to each return. It has no
                    // effect on the value returned.
                    GC.KeepAlive(this);
                    return folderFullID;
                }
                else
                {
                    // Duct codes outside the element set are treated as connection parts.
                    GC.KeepAlive(this);
                    return CEQ_GetDuctJointPath(items, item, false);
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Resolves a folder path for a duct connection part. It only ever returns a path for
        /// rectangular items in files older than version 7.0; every other case returns null. Only
        /// CEQ_GetDuctPath calls it here, and always with subset false.
        /// </summary>
        private string CEQ_GetDuctJointPath(CEQItems items, CEQItem item, [MarshalAs(UnmanagedType.U1)] bool subset)
        {
            string BECode = null;
            string folderFullID;

            CEQPartsList list = null;

            folderFullID = null;

            BECode = item.BECode;
            // With subset set, the item's own BE code is replaced by a fixed code chosen by the
            // rectangle flag, so the exclusion test below sees that code instead.
            if (subset)
            {
                BECode = item.IsRectangleCode ? 
                    "0101" : "1101";
            }

                    // Any code that starts with 06, or that appears in this list, gets no
                    // connection folder and the method returns null.
                    if (!BECode.StartsWith("06") && BECode != "0700" && BECode != "0701" && BECode != "0702"
                && BECode != "0703" && BECode != "0704" && BECode != "0107" && BECode != "0113"
                && BECode != "1102" && BECode != "0304" && BECode != "0802")
            {
                // ダクト接続部品
                if (item.IsRectangleCode)
                {
                    // Same version 7.0 cutoff as in CEQ_GetDuctPath: newer files resolve
                    // connection parts by material filtering instead.
                    var file = items.File;
                    if (7.0 <= file.Version)
                    {
                        GC.KeepAlive(this);
                        return null;
                    }

                    int connectCode = 0;
                    var datas = item.Facility.ConnectItems;
                    if (datas != null && 0 < datas.Length)
                    {
                        var data = datas[0];
                        if (data != null)
                        {
                            connectCode = data.ConnectCode;
                        }
                    }

                    bool is_tdc = false;
                    is_tdc = (connectCode == 3);

                    // The material defaults to 100 when the catalogue has no parts for this item
                    // type and code.
                    string material = "100";
                    list = null;
                    // The material is taken from the last segment of the first catalogue entry's
                    // PartsID. Example: for a PartsID "X\\Y\\200", LastIndexOf finds the final
                    // backslash, Substring gives "\\200", and the Replace below strips it to
                    // "200".
                    if (items.File.TryGetParts(item.ItemType, BECode, ref list) && (list != null) && 0 < list.Count)
                    {
                        string partsId = list[0].PartsID;
                        if (!string.IsNullOrEmpty(partsId) && partsId.LastIndexOf('\\') >= 0)
                        {
                            material = partsId.Substring(partsId.LastIndexOf('\\'));
                        }
                    }
                    // This strips the backslash that Substring keeps, and also any backslash in a
                    // default or odd value.
                    material = material.Replace("\\", "");

                    // The four-way choice mirrors CEQ_GetDuctPath, but here the rectangular duct
                    // folder getters also take the material segment.
                    if (file.IsFluegasPurpose(item.Facility.PurposeCode))
                    {
                        if (is_tdc)
                        {
                            var file3 = items.File;
                            folderFullID = PartsID.GetRectDuctTHFolderPartsID(material).GetPartsIDByLanguage(file3.SpotPartsTreeLanguage).FolderFullID;
                        }
                        else
                        {
                            var file2 = items.File;
                            folderFullID = PartsID.GetRectDuctFHFolderPartsID(material).GetPartsIDByLanguage(file2.SpotPartsTreeLanguage).FolderFullID;
                        }
                    }
                    else if (is_tdc)
                    {
                        var file4 = items.File;
                        folderFullID = PartsID.GetRectDuctTLFolderPartsID(material).GetPartsIDByLanguage(file4.SpotPartsTreeLanguage).FolderFullID;
                    }
                    else
                    {
                        var file3 = items.File;
                        folderFullID = PartsID.GetRectDuctFLFolderPartsID(material).GetPartsIDByLanguage(file3.SpotPartsTreeLanguage).FolderFullID;
                    }

                    // 連結ダクトの場合
                    // パラメータに定義されている部品番号に置き換える
                    if (item.IsRevitLoad)
                    {
                        // When the item carries the load flag checked above and has mapping parts,
                        // the first mapping entry's PartsID replaces the computed folder path
                        // outright.
                        if (item.MappingPartsList != null && 0 < item.MappingPartsList.Count)
                        {
                            list = item.MappingPartsList;
                            folderFullID = list[0].PartsID;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return folderFullID;
        }

        #endregion

        /// <summary>
        /// Returns the parts list used for an item. It starts from the file's catalogue entry for
        /// the item type and BE code, then lets mapping parts override it. For most duct items it
        /// then swaps in a single folder path entry, and finally filters the list by file version.
        /// Non-duct items get the catalogue list, or the mapping override, without filtering; this
        /// may be null when neither exists.
        /// </summary>
        private CEQPartsList CEQ_GetPartsList(CEQItems items, CEQItem item)
        {
            CEQPartsList list = null;
            string BECode = item.BECode;
            // The return value of TryGetParts is ignored; list stays null if it finds nothing.
            items.File.TryGetParts(item.ItemType, BECode, ref list);

            // The mapping override is applied before the duct path step, so a non-empty duct path
            // still replaces it below.
            if (item.IsRevitLoad)
            {
                // 連結ダクトの場合は、補正部品に定義されている部品番号に置き換える
                if (item.MappingPartsList != null && 0 < item.MappingPartsList.Count)
                {
                    list = item.MappingPartsList;
                }
            }

            if (item.IsDuctItem)
            {
                // Duct items with BECodeL 6 or 7 keep the catalogue or mapping list and skip the
                // folder path lookup.
                if (6 == item.BECodeL || 7 == item.BECodeL)
                {
                    // 自由曲線ダクト、推奨ダクトは処理無し
                }
                else
                {
                    // 上記以外のダクト
                    string path = CEQ_GetDuctPath(items, item, false);
                    // A null or empty path leaves the earlier list in place. Otherwise the list
                    // becomes one new entry whose PartsID is the folder path.
                    if (!string.IsNullOrEmpty(path))
                    {
                        list = new CEQPartsList();
                        var parts = new CEQParts();
                        parts.PartsID = path;
                        list.Add(parts);
                    }
                }

                // From file version 7.0 onward, entries are chosen by the duct's material, wind
                // velocity and connect method. Older files keep only entries that have no duct
                // material code.
                if (7.0 <= items.File.Version)
                {
                    GC.KeepAlive(this);
                    return CEQ_GetPartsList_DuctByMaterialSinceVer7(list, item);
                }
                else
                {
                    var ret = new CEQPartsList();
                    // The list is still null here when the catalogue lookup finds nothing, no
                    // mapping applies and the path is empty; an empty list stands in then.
                    foreach (var parts in list ?? new CEQPartsList())
                    {
                        if (string.IsNullOrEmpty(parts.DuctMaterialCode))
                        {
                            ret.Add(parts);
                        }
                    }

                    GC.KeepAlive(this);
                    return ret;
                }
            }

            return list;
        }

        /// <summary>
        /// Filters a duct parts list against the item's duct parameters. Entries without a material
        /// code are kept apart as a fallback, and they are returned only when no entry matches the
        /// material. Example: with material "2" and ConnectCode 0, an entry with no material goes
        /// to the fallback, one with material "1" is skipped, one with material "2" and connect
        /// method "3" is skipped, and one with material "2" and connect method "1" is returned
        /// alone.
        /// </summary>
        private CEQPartsList CEQ_GetPartsList_DuctByMaterialSinceVer7(CEQPartsList partsList, CEQItem item)
        {

            // A null or empty list is returned unchanged.
            if (partsList != null && partsList.Count >= 1)
            {
                // Both parameters default to "1" when the duct has no value for them, so the
                // comparisons below then match entries coded "1".
                string material = item.Duct.Parameters.GetString("MATERIAL", "1");
                string windvelocity = item.Duct.Parameters.GetString("WINDVELOCITY", "1");

                int connectCode = 0;

                var datas = item.Facility.ConnectItems;
                if (datas != null && 0 < datas.Length)
                {
                    var data = datas[0];
                    if (data != null)
                    {
                        connectCode = data.ConnectCode;
                    }
                }

                bool is_tdc = false;
                is_tdc = (connectCode == 3);

                var founds = new CEQPartsList();
                var founds_noMaterial = new CEQPartsList();

                foreach (var parts in partsList)
                {
                    var tempMaterial = parts.DuctMaterialCode;
                    if (string.IsNullOrEmpty(tempMaterial))
                    {
                        // Entries without a material code never join the matches, even when their
                        // other fields would fit.
                        founds_noMaterial.Add(parts);
                        continue;
                    }

                    // The material must match exactly, as a string.
                    if (tempMaterial != material)
                    {
                        continue;
                    }

                    var tempWindVelocity = parts.DuctWindVelocity;
                    // An empty wind velocity on an entry acts as a wildcard; a non-empty one must
                    // equal the duct's value.
                    if (!string.IsNullOrEmpty(tempWindVelocity) && tempWindVelocity != windvelocity)
                    {
                        continue;
                    }


                    // TDCかどうか
                    var connectMethod = parts.DuctConnectMethod;
                    // A connect method of "3" marks a TDC entry, and it must agree with is_tdc
                    // from the first connect item. An empty method matches either way.
                    if (!string.IsNullOrEmpty(connectMethod) && ((connectMethod == "3") != is_tdc))
                    {
                        continue;
                    }

                    founds.Add(parts);
                }

                if (founds.Count > 0)
                {
                    GC.KeepAlive(this);
                    return founds;
                }
                else
                {
                    // This may be an empty list when no entry lacks a material code, so callers
                    // can receive an empty list but not null on this path.
                    return founds_noMaterial;
                }
            }
            GC.KeepAlive(this);
            return partsList;
        }

        #endregion

        #region 分岐

        /// <summary>
        /// Links the nodes of two items that meet at a pair of connect points. The case is chosen
        /// in order: bump connect points first, then whether both, neither or only one facility
        /// node is a route. Each case sets NextNode on both connect items, and the closing step
        /// uses these to set diffuser and machine ports.
        /// </summary>
        private void CEQ_AddBranch(CEQItems items, CEQConnectItem connectItem1, CEQConnectItem connectItem2,
            List<Tuple<CEQFacilityItem, ContainerNode>> connectBumpInfos)
        {
            var item1 = connectItem1.Parent;
            var item2 = connectItem2.Parent;
            CEQFacilityItem facility1 = item1.Facility;
            CEQFacilityItem facility2 = item2.Facility;
            // When a connect item is a route bump, it is passed as the bump argument and the other
            // connect item as the route argument, so argument order here is swapped from the
            // call's own.
            if (connectItem1.IsRouteBump)
            {
                // 経路、バンプある場合
                CEQ_AddBranchBump(items, connectItem2, connectItem1, connectBumpInfos);
            }
            else if (connectItem2.IsRouteBump)
            {
                // 経路、バンプある場合
                CEQ_AddBranchBump(items, connectItem1, connectItem2, connectBumpInfos);
            }
            else if (facility1.Node.Movement.IsRoute() && facility2.Node.Movement.IsRoute())
            {
                // 要素1,要素2とも経路
                PartsSubSet partsSubSet = facility1.PartsSubSet;
                // The new joint node takes the purpose and parts subset of the first item and sits
                // at the first connect point.
                Purpose purpose = facility1.Purpose;
                ContainerNode node4 = CreateNode(purpose.ID, partsSubSet.ID, connectItem1.Point);

                // Insulation is copied only when the first item's thickness is positive; zero or
                // negative values leave the node's default.
                if (item1.Facility.InsulationThickness > 0)
                {
                    node4.Work.InsulationThickness = facility1.InsulationThickness;
                }

                // Different IfcBaseFloor values take priority: the node becomes a proxy, and no
                // bend folder is pushed even for pipe bends.
                if (item1.IfcBaseFloor != item2.IfcBaseFloor)
                {
                    // IfcBaseFloorが異なる場合は代行モデルにする
                    ReplaceMovement(node4, "Proxy");

                }
                else if (connectItem1.IsPipeBend && connectItem2.IsPipeBend)
                {
                    // 配管
                    if (facility1.PartsSubSet.IsDuct())
                    {
                        
                        // The bend folder is chosen from the first item's parts subset only. A
                        // subset that is not duct, pipe or either electric pipe kind pushes no
                        // folder.
                        var file = items.File;
                        string folderFullID = PartsID.GetFlexibleDuctBendFolderPartsID().GetPartsIDByLanguage(file.SpotPartsTreeLanguage).FolderFullID;
                        node4.WorkPath.Push(folderFullID);
                    }
                    else if (facility1.PartsSubSet.IsPipe())
                    {
                        if (facility1.PartsSubSet.IsRefrigerantPipe2())
                        {
                            var file = items.File;
                            string folderFullID = PartsID.GetRefrigerant2BendFolderPartsID().GetPartsIDByLanguage(file.SpotPartsTreeLanguage).FolderFullID;
                            node4.WorkPath.Push(folderFullID);
                        }
                        else if (facility1.PartsSubSet.IsRefrigerantPipe3())
                        {
                            var file = items.File;
                            string folderFullID = PartsID.GetRefrigerant3BendFolderPartsID().GetPartsIDByLanguage(file.SpotPartsTreeLanguage).FolderFullID;
                            node4.WorkPath.Push(folderFullID);
                        }
                        else
                        {
                            var file = items.File;
                            string folderFullID = PartsID.GetBendFolderPartsID().GetPartsIDByLanguage(file.SpotPartsTreeLanguage).FolderFullID;
                            node4.WorkPath.Push(folderFullID);
                        }
                    }
                    else if (facility1.PartsSubSet.IsElPipeThin())
                    {
                        var file = items.File;
                        string folderFullID = PartsID.GetElPipeThinJointFolderPartsID().GetPartsIDByLanguage(file.SpotPartsTreeLanguage).FolderFullID;
                        node4.WorkPath.Push(folderFullID);

                    }
                    else if (facility1.PartsSubSet.IsElPipeThick())
                    {
                        var file = items.File;
                        string folderFullID = PartsID.GetElPipeThickJointFolderPartsID().GetPartsIDByLanguage(file.SpotPartsTreeLanguage).FolderFullID;
                        node4.WorkPath.Push(folderFullID);
                    }

                }

                // 曲げ半径がある場合
                if (connectItem1.BendRadius > 0D)
                {
                    // 注：ダクトも機器もパラメタは、なければ新規作成、ありなら上書き

                    // 電線管
                    if (item1.IsElectricItem
                        && (facility1.PartsSubSet.IsElPipeThin() || facility1.PartsSubSet.IsElPipeThick()))
                    {
                        // For thin or thick electric pipe, the radius is written into the item's
                        // own parameters, and that parameter set is then shared with the node.
                        item1.Electric.Parameters.set_Double("BendRadius", connectItem1.BendRadius);
                        // 曲りの場合だけ、電線管の「BendRadius」プロパティ値をWorkDuct.Parameterに設定
                        node4.WorkDuctParameter = item1.Electric.Parameters;
                    }
                    // 配管、ダクト、電線管
                    else if (item1.IsPipeItem || item1.IsDuctItem || item1.IsElectricItem)
                    {
                        // 曲りの場合だけ、Route検知点の曲げ半径を、Movementに設定
                        // Movementの曲げ半径でWorkDuct.Parameterに設定されて、システムが使用する
                        double bendRadius = connectItem1.BendRadius;
                        // Other pipe, duct and electric items store the radius in the node's
                        // existing duct parameter set under this key.
                        string key = "PropertyBendRadius";
                        node4.WorkDuctParameter.SetValue(key, bendRadius);
                    }
                }

                // Link direction follows each connect item's No. For No 0 the facility node
                // becomes a branch of the joint node; for any other No the joint node becomes a
                // branch of the facility node.
                node4.SetWorkCEQItem(item1);
                if (connectItem1.No == 0)
                {
                    node4.AddBranch(facility1.Node);
                }
                else
                {
                    facility1.Node.AddBranch(node4);
                }
                if (connectItem2.No == 0)
                {
                    node4.AddBranch(facility2.Node);
                }
                else
                {
                    facility2.Node.AddBranch(node4);
                }

                // Both sides point to the same joint node, which the diffuser and machine steps
                // below test as parent or branch.
                connectItem1.NextNode = node4;
                connectItem2.NextNode = node4;
            }
            else if (!facility1.Node.Movement.IsRoute() && !facility2.Node.Movement.IsRoute())
            {
                // 要素1,要素とも経路無
                if (item1.IsDiffuserItem)
                {
                    // When the first item is a diffuser, the roles are swapped: the route node is
                    // built from the second connect point toward the first, and the second
                    // facility node is its parent.
                    var routeNode = CEQ_CreateNextRouteNode(items, connectItem2, connectItem1);
                    routeNode.SetWorkCEQItem(item2);
                    facility2.Node.AddBranch(routeNode);
                    routeNode.AddBranch(facility1.Node);
                    connectItem2.NextNode = routeNode;
                    connectItem1.NextNode = routeNode;
                }
                else
                {
                    // Otherwise the route node runs from the first item to the second and is a
                    // branch of the first facility node.
                    var routeNode = CEQ_CreateNextRouteNode(items, connectItem1, connectItem2);
                    routeNode.SetWorkCEQItem(item1);
                    facility1.Node.AddBranch(routeNode);
                    routeNode.AddBranch(facility2.Node);
                    connectItem1.NextNode = routeNode;
                    connectItem2.NextNode = routeNode;
                    // 新規作成時だけ
                    connectItem1.AddBranchNode = routeNode;
                    // AddBranchNode is only set in this newly created case. CEQ_SetMachineConnect
                    // prefers it over the neighbour's facility node when it reads route size and
                    // normal.
                    connectItem2.AddBranchNode = routeNode;
                }
            }
            else if (facility1.Node.Movement.IsRoute() && !facility2.Node.Movement.IsRoute())
            {
                // 要素1が経路、要素２が経路無
                if (connectItem1.No == 0)
                {
                    // No new node is made when one side is already a route. The route side's
                    // connect No decides which node is the parent: No 0 makes the route node a
                    // branch of the other node.
                    facility2.Node.AddBranch(facility1.Node);
                }
                else
                {
                    facility1.Node.AddBranch(facility2.Node);
                }
                // Each connect item's NextNode is the other item's facility node.
                connectItem1.NextNode = facility2.Node;
                connectItem2.NextNode = facility1.Node;
            }
            else if (!facility1.Node.Movement.IsRoute() && facility2.Node.Movement.IsRoute())
            {
                // 要素1が経路無、要素2が経路
                if (connectItem2.No == 0)
                {
                    facility1.Node.AddBranch(facility2.Node);
                }
                else
                {
                    facility2.Node.AddBranch(facility1.Node);
                }
                connectItem1.NextNode = facility2.Node;
                connectItem2.NextNode = facility1.Node;
            }

            // Port setup runs only when a case above set both NextNode values. A pair whose route
            // status matches none of the cases, for instance, skips it.
            if (connectItem1.NextNode != null && connectItem2.NextNode != null)
            {
                if (item1.IsDiffuserItem)
                {
                    CEQ_SetDiffuserConnect(connectItem1);
                }
                if (item2.IsDiffuserItem)
                {
                    CEQ_SetDiffuserConnect(connectItem2);
                }

                if (item1.IsMachineItem)
                {
                    CEQ_SetMachineConnect(connectItem1);
                }
                if (item2.IsMachineItem)
                {
                    CEQ_SetMachineConnect(connectItem2);
                }
            }

            return;
        }

        /// <summary>
        /// Prepares the node to continue from at a single connect point and returns it. Usually it
        /// ensures there is a route node after the facility node, then adds another route node at
        /// the connect point. Route bumps, and the first connect point of code 1803, instead give
        /// the facility node itself a shape type and angle.
        /// </summary>
        private ContainerNode CEQ_AddBranch(CEQItems items, CEQConnectItem connectItem)
        {
            ContainerNode mainNode;
            CEQFacilityItem facility;
            CEQItem item = connectItem.Parent;
            facility = item.Facility;

            mainNode = facility.Node;

            // No starts as the connect item's number but is recomputed if a first route node is
            // created, because the link direction must then be judged against that new node.
            int no = connectItem.No;
            if (!connectItem.IsRouteBump && !(item.BECode == "1803" && no == facility.ConnectItems[0].No))
            {
                // A facility node that is not a route gets a route node as its branch first;
                // mainNode then moves to that route node.
                if (!mainNode.Movement.IsRoute())
                {
                    ContainerNode routeNode1;
                    // 最初の接続点の場合に新規作成する
                    routeNode1 = CEQ_CreateNextRouteNode(items, connectItem, null);
                    routeNode1.SetWorkCEQItem(item);
                    mainNode.AddBranch(routeNode1);
                    mainNode = routeNode1;
                    // After being attached with AddBranch, the route node's parent decides no: 1
                    // when it has one, else 0.
                    no = (routeNode1.Parent != null ? 1 : 0);
                    connectItem.NextNode = routeNode1;
                }

                if (mainNode.Movement.IsRoute())
                {
                    ContainerNode routeNode2;
                    // The second node copies the purpose and parts subset IDs of the route node it
                    // follows and sits at the connect point.
                    routeNode2 = CreateNode(mainNode.PurposeID, mainNode.PartsSubSetID, connectItem.Point);
                    routeNode2.SetWorkCEQItem(item);

                    // For no 0 the existing route node is a branch of the new node; otherwise the
                    // new node is a branch of it.
                    if (no == 0)
                    {
                        routeNode2.AddBranch(mainNode);
                    }
                    else
                    {
                        mainNode.AddBranch(routeNode2);
                    }
                    // If a first route node was created, NextNode stays on it and does not move to
                    // this second node.
                    if (connectItem.NextNode == null)
                    {
                        connectItem.NextNode = routeNode2;
                    }
                    mainNode = routeNode2;
                }
            }
            else
            {
                // バルブのコードの場合は、接続点のルートに該当部品を代行として生成
                // 代行モデルと同じ向きを設定
                mainNode.SetWorkShapeType("B");
                // The angle is derived from the facility's major and minor vectors with a third
                // argument of 0. The returned node is then the unchanged facility node.
                mainNode.SetWorkAngle(CEQ_GetValveAngle(facility.MajorVector, facility.MinorVector, 0));
            }

            GC.KeepAlive(this);
            return mainNode;
        }

        /// <summary>
        /// Links a route item to a bump item in one of three ways: when the bump's facility node is
        /// already a route, when the bump item is a bump entity, or otherwise. Each way sets
        /// NextNode on both connect items. The first way may defer linking to the route by adding
        /// the pair to connectBumpInfos.
        /// </summary>
        private void CEQ_AddBranchBump(CEQItems items, CEQConnectItem connectItemRoute, CEQConnectItem connectItemBump,
            List<Tuple<CEQFacilityItem, ContainerNode>> connectBumpInfos)
        {
            var item0 = connectItemRoute.Parent;
            var item1 = connectItemBump.Parent;
            CEQFacilityItem facility0 = item0.Facility;
            CEQFacilityItem facility1 = item1.Facility;
            // 往路用RouteNode
            ContainerNode forwardRouteNode;
            // A bump whose facility node is itself a route gets a forward node at the bump point,
            // built from the bump item's purpose and subset.
            if (facility1.Node.Movement.IsRoute())
            {
                // 経路がバンプ検知点の場合
                PartsSubSet partsSubSet = facility1.PartsSubSet;
                Purpose purpose = facility1.Purpose;
                forwardRouteNode = CreateNode(purpose.ID, partsSubSet.ID, connectItemBump.Point);
                forwardRouteNode.SetWorkCEQItem(item1);

                // 配管の流入バンプ
                if (item0.IsPipeItem)
                {
                    // Only pipe route items push a fixed folder, chosen by BECodeL and then
                    // BECodeM. Any other combination, such as BECodeL 2 with BECodeM 4, pushes
                    // nothing.
                    switch (item0.BECodeL)
                    {
                        case 1: // 角チャンネル
                            forwardRouteNode.WorkPath.Push("GUID\\2-01-01-03-004\\100");
                            break;

                        case 2: // Ｒチャンネル
                            switch (item0.BECodeM)
                            {
                                case 1: // 直線直溝
                                    forwardRouteNode.WorkPath.Push("GUID\\2-01-01-03-006\\100");
                                    break;

                                case 2: // ベンドサポート
                                case 3: // クランプ＆根太
                                    forwardRouteNode.WorkPath.Push("GUID\\2-01-01-03-005\\100");
                                    break;

                                case 5: // 振れ止め
                                    forwardRouteNode.WorkPath.Push("GUID\\2-01-01-03-007\\100");
                                    break;
                            }
                            break;
                    }
                }

                // 始点のRouteに検知点を後詰めで接続するか入れ子で接続するかの判定
                ContainerNode parentNode = facility0.Node;
                // A route node whose parent and branch counts total exactly 2 takes the forward
                // node as a branch now. Any other total defers the link by recording the route
                // facility and forward node in connectBumpInfos.
                if (parentNode.ParentNodeCount + parentNode.BranchNodeCount == 2)
                {
                    // 子ノードを持っていない場合は始点のRouteにバンプを追加
                    facility0.Node.AddBranch(forwardRouteNode);
                }
                else
                {
                    // 遅延実行対象に貯める
                    connectBumpInfos.Add(new Tuple<CEQFacilityItem, ContainerNode>(facility0, forwardRouteNode));
                }

                // The bump's connect No decides the link direction: No 0 puts the bump's facility
                // node under the forward node.
                if (connectItemBump.No == 0)
                {
                    forwardRouteNode.AddBranch(facility1.Node);
                }
                else
                {
                    facility1.Node.AddBranch(forwardRouteNode);
                }

                // Both connect items point to the forward node even when its link to the route is
                // deferred.
                connectItemRoute.NextNode = forwardRouteNode;
                connectItemBump.NextNode = forwardRouteNode;
            }
            else if (item1.IsBumpEntity)
            {
                // 通常のバンプの場合
                facility0.Node.AddBranch(facility1.Node);
                // The two sides point to each other's facility nodes.
                connectItemRoute.NextNode = facility1.Node;
                connectItemBump.NextNode = facility0.Node;

                var cices = facility1.ConnectItems;
                // The direction vector runs from the first connect point to the result of
                // Plane.Project, which is given that point, the bump's MajorVector and the second
                // connect point. The bump facility must therefore have at least two connect items.
                Point v = Plane.Project(cices[0].Point, facility1.MajorVector, cices[1].Point) - facility1.ConnectItems[0].Point;
                Point v2 = v.UnitVector();

                // 接続点のベクトルがルートベクトルと逆向きにある（結線方向が逆）場合
                if (item1.IsDuctItem && (0 > Point.Valvavan(v2, facility0.MajorVector)))
                {
                    // Only duct bumps get the Direction flag, and only when Point.Valvavan of the
                    // unit vector and the route's MajorVector is negative.
                    string ans = "True";
                    string key = "Direction";
                    facility1.Node.WorkDuctParameter.set_String(key, ans);
                }
            }
            else
            {
                // 上記以外のバンプの場合
                PartsSubSet partsSubSet = facility1.PartsSubSet;
                Purpose purpose = facility1.Purpose;
                // The remaining bumps form a chain: route facility node, then a new bump node,
                // then a new route node, then the bump facility node in the direction its connect
                // No gives.
                ContainerNode bumpNode = CreateNode(purpose.ID, partsSubSet.ID, connectItemBump.Point);
                bumpNode.SetWorkCEQItem(item1);

                var routeNode = CEQ_CreateNextRouteNode(items, connectItemRoute, connectItemBump);
                routeNode.SetWorkCEQItem(item1);

                facility0.Node.AddBranch(bumpNode);
                bumpNode.AddBranch(routeNode);

                if (connectItemBump.No == 0)
                {
                    routeNode.AddBranch(facility1.Node);
                }
                else
                {
                    facility1.Node.AddBranch(routeNode);
                }

                // The route side points to the bump node and the bump side to the route node, so
                // the two NextNode values differ here.
                connectItemRoute.NextNode = bumpNode;
                connectItemBump.NextNode = routeNode;
                // The adjustment below runs only when the bump facility node's parent is a route.
                // After the links above, that parent is the new route node when the bump's connect
                // No is not 0.
                var nextNode = facility1.Node.Parent;

                if (nextNode != null && nextNode.IsRoute())
                {
                    bool isExpansionIwta = (item1.BECode == "0704");
                    bool isXhBumpIwta = (item1.BECode == "0601" || item1.BECode == "1601");  // 直管エンド
                    bool isConeBump = (item1.BECode == "0201");

                    if (isExpansionIwta
                        || isXhBumpIwta
                        || isConeBump)
                    {
                        // For these BE codes the bump's movement is set when Point.Valvavan of the
                        // parent route's vector and the bump's MajorVector is negative.
                        if (0 > Point.Valvavan(nextNode.Movement.Vector, item1.Facility.MajorVector))
                        {
                            facility1.Node.Movement.Set(true);
                        }
                        // Only codes 0601 and 1601 also get a twist angle, computed from the
                        // parent route's vector and the bump's MinorVector.
                        if (isXhBumpIwta)
                        {
                            // 直管エンドの場合はWorkAngle（ねじり角度）を設定する
                            double workAngle = FacilityItems.Movement.GetHandleAngle(nextNode.Movement.Vector, item1.Facility.MinorVector);
                            facility1.Node.SetWorkAngle(workAngle);
                        }
                    }
                }

            }
            GC.KeepAlive(this);

            return;
        }


        #endregion

        #region その他の処理

        /// <summary>
        /// Marks port 1 on a diffuser's facility node at the side that faces NextNode, and tells
        /// the diffuser entity that end 1 is connected. Callers set NextNode first.
        /// </summary>
        private void CEQ_SetDiffuserConnect(CEQConnectItem connectItem)
        {
            ContainerNode recentNode;
            var item = connectItem.Parent;
            recentNode = item.Facility.Node;
            // If NextNode is the node's parent, the parent port is set. If it is a branch, the
            // first branch port entry is set instead, and it is created as 0 first when the branch
            // port list is empty.
            if (recentNode.IsParent(connectItem.NextNode))
            {
                recentNode.PortNo.Parent = 1;
            }
            else if (recentNode.IsBranch(connectItem.NextNode))
            {
                if (recentNode.PortNo.Branches.Count <= 0)
                {
                    recentNode.PortNo.Branches.Add(0);
                }
                recentNode.PortNo[0] = 1;
            }
            // SetConnectEnd is called with end 1 even when NextNode is neither parent nor branch.
            item.Diffuser.Entity.SetConnectEnd(1, false);

            GC.KeepAlive(this);
            return;
        }


        /// <summary>
        /// Records which port of a machine's node faces NextNode and fills the matching chained
        /// item and parts item. It sets their purpose, and for older property sets their vector and
        /// normal, then moves the parts item's vector and normal into the entity's plane. It also
        /// sets the scopes, the connect type from union parts and the size category. Callers set
        /// NextNode and NextItem first.
        /// </summary>
        private void CEQ_SetMachineConnect(CEQConnectItem connectItem)
        {
            ContainerNode recentNode;
            var item = connectItem.Parent;
            UserPart entity;
            recentNode = item.Facility.Node;
            // The port number stored is the connect item's No, whether NextNode is the parent or a
            // branch.
            if (recentNode.IsParent(connectItem.NextNode))
            {
                recentNode.PortNo.Parent = (short)connectItem.No;
            }
            else if (recentNode.IsBranch(connectItem.NextNode))
            {
                // Branch port entries are padded with 0 up to each index examined, so the index of
                // the matching branch always has an entry.
                for (int i = 0; i < recentNode.BranchNodeCount; i++)
                {
                    ContainerNode targetNode;
                    if (recentNode.PortNo.Branches.Count <= i)
                    {
                        recentNode.PortNo.Branches.Add(0);
                    }
                    targetNode = connectItem.NextNode;
                    if (object.ReferenceEquals(recentNode.get_Branch(i), targetNode))
                    {
                        recentNode.PortNo[i] = (short)connectItem.No;
                        break;
                    }
                }
            }
            // Both chained item lookups below use the connect item's No as an index, so No must be
            // a valid port of the machine entity.
            item.Machine.Entity.SetConnectEnd((short)connectItem.No, false);

            var nextItem = connectItem.NextItem;
            var nextConnectedItem = nextItem.Parent;

            entity = item.Machine.Entity;

            ChainedItem ci1 = entity.get_ChainedItem((short)connectItem.No);

            PartsChainedItem ci2 = entity.GetPartsItem()[connectItem.No];
            // When the neighbour item has no purpose, both purpose names keep their previous
            // values.
            if (nextConnectedItem.Facility.Purpose != null)
            {
                ci1.PurposeName = nextConnectedItem.Facility.Purpose.PurposeType;
                ci2.PurposeName = nextConnectedItem.Facility.Purpose.PurposeType;
            }

            // Vector and normal are derived here only for property set versions below 1.2; newer
            // ones keep what the entity already holds.
            if (connectItem.Parent.PsetVersion < 1.2)
            {
                // The chained item's vector is the reverse of the next connect item's vector.
                Point p1 = nextItem.Vector * -1;
                Point p2 = new Point();

                // The route node used for size and normal is the one created by CEQ_AddBranch when
                // AddBranchNode was set, otherwise the neighbour's facility node.
                var node = connectItem.AddBranchNode != null ?
                    connectItem.AddBranchNode : nextConnectedItem.Facility.Node;

                if (ci1.Size.IsRectDuctType())
                {
                    double routeInBump = ci1.Size.W;
                    Size routeSize = node.WorkSize.Peek();
                    double routeWidth = routeSize.W;
                    double routeHeight = routeSize.H;

                    // For rectangular duct sizes, the normal is turned to the cross product when
                    // the chained item's width is not near the route width and is closer to the
                    // route height. Example: width 400 against a route of 200 by 400 gives
                    // differences of 200 and 0, so the cross product is used.
                    if (!Calc.IsNearValue(routeInBump, routeWidth) &&
                        (System.Math.Abs(routeInBump - routeWidth) > System.Math.Abs(routeInBump - routeHeight)))
                    {
                        Point normal = node.Movement.Normal;
                        p2 = Point.Cross(p1, normal);
                    }
                    else
                    {
                        p2 = node.Movement.Normal;
                    }
                }
                else
                {
                    p2 = node.Movement.Normal;
                }

                ci1.Vector = p1;
                ci1.Normal = p2;
                ci2.Vector = p1;
                ci2.Normal = p2;
            }

            // ユニット変換したベクトルに含まれる座標系で変換する
            Point v = entity.Vector;
            // Both transforms are built from the entity's normal and vector and are applied to the
            // parts item only; the chained item keeps its unconverted values.
            Matrix mh1 = Matrix.ToPlane(entity.Normal, v);
            ci2.Vector *= mh1;

            Point n = entity.Vector;
            Matrix mh2 = Matrix.ToPlane(entity.Normal, n);
            ci2.Normal *= mh2;

            // The chained item is set to one-way scope and the parts item to base scope on every
            // call.
            ci1.Scope = ChainedItem.ConnectScope.ONEWAY;
            ci2.ConnectScope = PartsChainedItem.ConnectScopes.Base;

            // Without a union parts path, ConnectTypeName is left unchanged.
            if (!string.IsNullOrEmpty(connectItem.UnionPartsPath))
            {
                // 継手のパス
                var folder = GetPartsFolder(connectItem.UnionPartsPath);

                if (folder != null)
                {
                    // Each part in the folder is checked on two properties, formed by appending
                    // each circled numeral to the base name. The first value that begins with
                    // "フランジ" is taken for that part, and a later part in the folder can overwrite
                    // it.
                    foreach (var id in folder.ItemIDs)
                    {
                        var fid = folder.FolderID;
                        var partsItem = GetPartsItem(new PartsID(folder.SheetID, fid, id));
                        if (partsItem != null)
                        {
                            var ID = "接合工法タイプ";

                            // 接続部品のタイプ
                            var names = new string[] { "①", "②" };

                            for (int i = 0; i < names.Length; i++)
                            {
                                // The break only ends the loop over the two property names; the
                                // loop over folder items continues.
                                string name = partsItem.GetPropertyValue(ID + names[i]);
                                if (!string.IsNullOrEmpty(name))
                                {
                                    if (name.StartsWith("フランジ"))
                                    {
                                        // ラインナップ型番タイプ
                                        ci1.ConnectTypeName = name;
                                        break;
                                    }
                                }

                            }
                        }
                    }
                }
            }

            // The size category is left unchanged when the neighbour has no parts subset, or when
            // the neighbour is a duct with BECodeL 8.
            var subset = nextConnectedItem.Facility.PartsSubSet;
            // フランジの寸法サイズの判定
            if (subset != null)
            {
                if ((nextConnectedItem.Duct != null) && (nextConnectedItem.BECodeL == 8))
                {
                    // チャンバー内ダクトに付けると指定する場合
                    ;
                }
                else
                {

                    // 判定に必要な型番を選ぶ
                    string name = subset.Pipes[0].PipeSizeCategory;

                    // The category is read from the first pipe of the neighbour's subset, so that
                    // subset must have at least one pipe.
                    ci1.Size.Category = name;
                }
            }

            GC.KeepAlive(this);
            return;


        }

        #endregion

    }
    #endregion

}
