/*
 * Finds or builds the parts subsets (a pipe assembly plus optional joints) that equipment items
 * are drawn with, creates route nodes at item connectors, and provides helpers for valve angles
 * and pipe and duct size checks. CEQ_GetPartsSubSet works out a pipe path and a joint path from
 * the item and its route neighbours, then hands both to CEQ_GetPartsSubSet2. That method matches
 * an existing subset, falls back to a spiral and edge-woven-wire match, or creates and registers a
 * new uniquely named one. CEQ_CreateNextRouteNode reads the subset stored on the facility and can
 * also call CEQ_GetPartsSubSet2. Shared state is the file's PartsSubSets and NewPartsSubSetIDs
 * collections, plus the Facility.Parts values that are filled in lazily on neighbouring items.
 */
#region Using Directives

using System;
using System.IO;

using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Shading;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Entities.FacilityItems;
using System.Collections.Generic;
using Point = ValleLia.Math.Point;

#endregion

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// Container 
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region Methods

        /// <summary>
        /// Returns the angle of minorVector from a reference axis, with its sign set by
        /// directionFlag and by which side of that axis the majorVector × minorVector normal lies.
        /// The reference axis is X when the major vector is near -Z or +Z, and Z for any other
        /// major vector.
        /// </summary>
        private double CEQ_GetValveAngle(Point majorVector, Point minorVector, int directionFlag) //valveの角度を吐き出します
        {
            double angle;
            // Only the normal's angle to the reference axis is used, compared with 90, to pick the
            // sign. The magnitude always comes from the minor vector.
            Point normalVector = Point.Cross(majorVector, minorVector);
            double angle4;
            double angle3;
            double angle2;
            Point vector = Point.ZVector * -1;
            // Major pointing down (-Z): measure the minor vector from X.
            if (majorVector.IsNear(vector))
            {
                angle2 = Point.Angle(Point.XVector, minorVector);
                if (directionFlag == 1)
                {

                    // With directionFlag 1, a normal less than 90 from X negates the angle; any
                    // other flag value mirrors this choice. Example: with the normal at 30 from X
                    // and the minor vector at 45, flag 1 returns -45 and flag 0 returns 45.
                    if (Point.Angle(Point.XVector, normalVector) < 90)
                    {
                        angle = -angle2; ;
                    }
                    else
                    {
                        angle = angle2; ;
                    }
                }
                else
                {
                    if (Point.Angle(Point.XVector, normalVector) < 90)
                    {
                        angle = angle2; ;
                    }
                    else
                    {
                        angle = -angle2; ;
                    }
                }
            }
            else
            {
                vector = Point.ZVector;
                // Major pointing up (+Z): the test becomes "greater than 90". A normal at the same
                // angle from X therefore gets the opposite sign from the -Z case.
                if (majorVector.IsNear(vector))
                {
                    angle3 = Point.Angle(Point.XVector, minorVector);
                    if (directionFlag == 1)
                    {

                        if (Point.Angle(Point.XVector, normalVector) > 90)
                        {
                            angle = -angle3; ;
                        }
                        else
                        {
                            angle = angle3; ;
                        }
                    }
                    else
                    {
                        if (Point.Angle(Point.XVector, normalVector) > 90)
                        {
                            angle = angle3; ;
                        }
                        else
                        {
                            angle = -angle3; ;
                        }
                    }
                }
                else
                {
                    // Any other major direction measures both the minor vector and the normal from
                    // Z, using the same sign rule as the -Z case.
                    angle4 = Point.Angle(Point.ZVector, minorVector);
                    if (directionFlag == 1)
                    {

                        if (Point.Angle(Point.ZVector, normalVector) < 90)
                        {
                            angle = -angle4; ;
                        }
                        else
                        {
                            angle = angle4; ;
                        }
                    }
                    else
                    {
                        if (Point.Angle(Point.ZVector, normalVector) < 90)
                        {
                            angle = angle4; ;
                        }
                        else
                        {
                            angle = -angle4; ;
                        }
                    }
                }
            }
            // Keeps this container reachable until the result is returned.
            GC.KeepAlive(this);
            return angle;
        }
        /// <summary>
        /// Works out the pipe path and joint path for an item and passes them to
        /// CEQ_GetPartsSubSet2. Returns null when no pipe path can be found, so callers must handle
        /// a missing subset.
        /// </summary>
        private PartsSubSet CEQ_GetPartsSubSet(CEQItems items, CEQItem item) //配管・ダクトのパス
        {
            CEQItem plusDirectionItem;
            CEQItem itemP = null;
            string pipePath;
            // A route item supplies its own part for the pipe path.
            if (item.IsRouteCode) //設備Routeの場合
            {
                plusDirectionItem = item;
            }
            else
            {
                // Ducts, electric items, and non-flange branch ("B") pipes act as their own joint
                // source (itemP). Any other item takes its joint from a neighbour found further
                // down.
                if (item.IsDuctItem || item.IsElectricItem ||
                                (item.IsPipeItem && item.BECodeT == "B" && !item.IsFlange(items)))
                {
                    itemP = item;
                }

                plusDirectionItem = this.CEQ_GetNextOtherItem(items, item.IsRouteCode, item.IsRectangleCode, item);//設備Route探索
                // Parts of the neighbouring route item are looked up once and cached on its
                // Facility, so later calls reuse them. Item kinds other than pipe, duct or
                // electric stay unset.
                if ((plusDirectionItem != null) && (plusDirectionItem.Facility.Parts == null))  //設備Routeの部品未検索の場合
                {
                    if (plusDirectionItem.IsPipeItem)
                    {
                        plusDirectionItem.Facility.Parts = this.CEQPipe_GetParts(items, plusDirectionItem);
                    }
                    else if (plusDirectionItem.IsDuctItem)
                    {
                        plusDirectionItem.Facility.Parts = this.CEQDuct_GetParts(items, plusDirectionItem);
                    }
                    else if (plusDirectionItem.IsElectricItem)
                    {
                        plusDirectionItem.Facility.Parts = this.CEQElectric_GetParts(items, plusDirectionItem);
                    }
                }
            }

            pipePath = null;
            // The route item's part ID is preferred as the pipe path whenever it is available.
            if ((plusDirectionItem != null) && (plusDirectionItem.Facility.Parts != null))
            {
                pipePath = plusDirectionItem.Facility.Parts.PartsID;
            }
            else
            {
                // Fallback without a route part. Among items that are neither duct nor diffuser,
                // only electric ones get a folder path. A plain pipe leaves pipePath null, which
                // makes the method return null.
                if ((!item.IsDuctItem) && (!item.IsDiffuserItem))
                {
                    if (item.IsElectricItem)
                    {
                        if (item.BECodeT == "A")    //プルボックス
                        {
                            // Picks the thick or thin electric-pipe folder from the part ID on
                            // itemP. For non-route electric items, itemP was set above to the item
                            // itself.
                            if (itemP.Facility.PartsID.IsElPipeThick())
                            {
                                pipePath = PartsID.GetElPipeThickFolderPartsID().GetPartsIDByLanguage(items.File.SpotPartsTreeLanguage).FolderFullID;
                            }
                            else
                            {
                                pipePath = PartsID.GetElPipeThinFolderPartsID().GetPartsIDByLanguage(items.File.SpotPartsTreeLanguage).FolderFullID;
                            }
                        }
                        else if (item.BECodeT == "B")    //分岐ボックス
                        {
                            // Only BECodeL 1 and 2 map to folders. Any other value leaves pipePath
                            // null.
                            switch (item.BECodeL)
                            {
                                case 1://レースウェイ
                                    pipePath = PartsID.GetElLacewayFolderPartsID().GetPartsIDByLanguage(items.File.SpotPartsTreeLanguage).FolderFullID;
                                    break;
                                case 2://ケーブルダクト
                                    pipePath = PartsID.GetElDuctFolderPartsID().GetPartsIDByLanguage(items.File.SpotPartsTreeLanguage).FolderFullID;
                                    break;
                            }
                        }
                        else if (item.BECodeT == "C")    //バスダクト
                        {
                            pipePath = PartsID.GetElBusductFolderPartsID().GetPartsIDByLanguage(items.File.SpotPartsTreeLanguage).FolderFullID;
                        }
                        else if (item.BECodeT == "D")    //ケーブルラック
                        {
                            pipePath = PartsID.GetElRackFolderPartsID().GetPartsIDByLanguage(items.File.SpotPartsTreeLanguage).FolderFullID;
                        }
                    }
                }
                else
                {
                    // Ducts and diffusers try CEQ_GetDuctPath first. If that gives nothing, they
                    // use the first straight-duct part of the rectangular or round key.
                    pipePath = this.CEQ_GetDuctPath(items, item, true);
                    if (string.IsNullOrEmpty(pipePath))
                    {
                        string key;
                        if (item.IsRectangleCode)
                        {
                            key = "0301"; //角ダクト直管
                        }
                        else
                        {
                            key = "1301"; //丸ダクト直管
                        }
                        CEQPartsList parts;
                        parts = null;
                        // The lookup must succeed and return a non-empty list. Duct items in file
                        // version 7 or later take the first entry of the material-filtered list;
                        // every other case takes the first raw entry.
                        if (items.File.TryGetParts(CEQItem.ItemTypes.Duct, key, ref parts) && (parts != null) && (0 < parts.Count))
                        {
                            if ((item.IsDuctItem) && (items.File.Version >= 7))
                            {
                                pipePath = CEQ_GetPartsList_DuctByMaterialSinceVer7(parts, item)[0].PartsID;
                            }
                            else
                            {
                                pipePath = parts[0].PartsID;
                            }
                        }
                    }
                }
            }

            // If no joint source exists yet, the item after the route item is used, with the same
            // one-time parts lookup. Note that the duct branch tests the original item's diffuser
            // flag.
            if (((plusDirectionItem != null)) && ((itemP == null)))
            {
                itemP = this.CEQ_GetNextOtherItem(items, plusDirectionItem.IsRouteCode, plusDirectionItem.IsRectangleCode, plusDirectionItem);
                if ((itemP != null) && (itemP.Facility.Parts == null))
                {
                    if (itemP.IsPipeItem)
                    {
                        itemP.Facility.Parts = this.CEQPipe_GetParts(items, itemP);
                    }
                    else if (itemP.IsDuctItem || item.IsDiffuserItem)
                    {
                        itemP.Facility.Parts = this.CEQDuct_GetParts(items, itemP);
                    }
                    else if (itemP.IsElectricItem)
                    {
                        itemP.Facility.Parts = this.CEQElectric_GetParts(items, itemP);
                    }
                }
            }

            string jointPath = null;  //分岐管・接続管のパス
            // For pipes, refrigerant pipe types force fixed separator or elbow folders. Otherwise
            // the neighbour's part ID is used. With no neighbour part, jointPath stays null and
            // any subset with the pipe will match.
            if (item.IsPipeItem)
            {
                PartsID pipePartsID = new PartsID(pipePath);
                if (pipePartsID.IsRefrigerant2Pipe())     //冷媒二管式配管(2頭)
                {
                    jointPath = PartsID.GetRefrigerant2SeparatorFolderPartsID().GetPartsIDByLanguage(items.File.SpotPartsTreeLanguage).FolderFullID;
                }
                else if (pipePartsID.IsRefrigerant3Pipe()) //冷媒二管式配管(3頭)
                {
                    jointPath = PartsID.GetRefrigerant3SeparatorFolderPartsID().GetPartsIDByLanguage(items.File.SpotPartsTreeLanguage).FolderFullID;
                }
                else if (pipePartsID.IsRefrigerantSinglePipe())//冷媒単管式配管
                {
                    jointPath = PartsID.GetCupRefrigerantElbowJointFolderPartsID().GetPartsIDByLanguage(items.File.SpotPartsTreeLanguage).FolderFullID;
                }
                else if (itemP != null && itemP.Facility.Parts != null)
                {
                    jointPath = itemP.Facility.Parts.PartsID;
                }
            }
            else if (item.IsDuctItem || item.IsDiffuserItem)
            {
                // A neighbour's part becomes the duct joint only if it is a rectangular metal duct
                // sheet part. Otherwise the code tries CEQ_GetDuctJointPath, then the
                // "0101"/"1101" keys using the same version rule as the pipe path.
                if (itemP != null && itemP.Facility.Parts != null &&
                    PartsID.IsRectMetalDuctPartsSheet(new PartsID(itemP.Facility.Parts.PartsID)))
                {
                    jointPath = itemP.Facility.Parts.PartsID;
                }
                else
                {
                    jointPath = this.CEQ_GetDuctJointPath(items, item, true);
                    if (string.IsNullOrEmpty(jointPath))
                    {
                        string key;
                        if (item.IsRectangleCode)
                        {
                            key = "0101";
                        }
                        else
                        {
                            key = "1101";
                        }
                        CEQPartsList parts;
                        parts = null;
                        if (items.File.TryGetParts(CEQItem.ItemTypes.Duct, key, ref parts) && (parts != null) && (0 < parts.Count))
                        {
                            if ((item.IsDuctItem) && (items.File.Version >= 7))
                            {
                                jointPath = CEQ_GetPartsList_DuctByMaterialSinceVer7(parts, item)[0].PartsID;
                            }
                            else
                            {
                                jointPath = parts[0].PartsID;
                            }
                        }
                    }
                }
            }

            PartsSubSet partsSubSet = null;
            // An empty pipe path gives null, and no subset is searched for or created.
            if (!string.IsNullOrEmpty(pipePath))
            {
                partsSubSet = this.CEQ_GetPartsSubSet2(items, item.LayerID, pipePath, jointPath);
            }
            return partsSubSet;
        }
        /// <summary>
        /// Returns a subset whose pipe matches pipePath and whose joints fit jointPath, creating
        /// and registering one if none fits. Newly built or extended subsets get a name that is
        /// unique in the file.
        /// </summary>
        private PartsSubSet CEQ_GetPartsSubSet2(CEQItems items, uint layerID, string pipePath, string jointPath)
        {
            PartsSubSet pss = null;
            string pssName;
            string jointName = "";
            List<DbEntity> filterIfDuctSpiralEdgeWovenWire = new List<DbEntity>();
            string jointGroup;
            PartsSubSet partsSubSet;
            PartsSubSet partsSubSet2;
            bool containsKey;
            bool bIsNewCreate = false;
            // Candidates are the layer's own subset first, then every subset in the file, so the
            // layer's subset wins ties. A null candidate is skipped by the check below.
            Layer layer = this.FindLayer(layerID);
            if (!(layer == null))
            {
                filterIfDuctSpiralEdgeWovenWire.Add(this.FindEntity(layer.PartsSubSetID)); //レイヤ直下の継手を選択
            }
            foreach (DbEntity dbEntity in items.File.PartsSubSets.Values)
            {
                DbEntity entity = dbEntity;
                filterIfDuctSpiralEdgeWovenWire.Add(entity);
            }

            PartsSubSet partsSubSet1 = null;
            foreach (DbEntity entity in filterIfDuctSpiralEdgeWovenWire)
            {
                partsSubSet = (PartsSubSet)entity;

                if (partsSubSet != null)
                {
                    // Only the first pipe with the same AssemblyPath is judged in each subset; the
                    // inner loop breaks right after it.
                    foreach (PartsSubSetPipe pipe in partsSubSet.Pipes)
                    {
                        if (pipe != null && pipe.AssemblyPath == pipePath) //同じ管
                        {
                            // An exact match (no joint required, or the joint is present) ends the
                            // search. Otherwise a subset with no joints is kept as a fallback;
                            // later ones overwrite earlier ones, so the last is kept.
                            if (string.IsNullOrEmpty(jointPath) || partsSubSet.ExistJoint(jointPath)) //同じ継手か継手なし
                            {
                                pss = partsSubSet;
                            }
                            else if(partsSubSet.Joints.Count == 0)
                            {
                                partsSubSet1 = partsSubSet;
                            }
                            break;
                        }
                    }
                    if (pss != null)
                    {
                        break;
                    }
                }
            }
            // Order of preference: exact match, then the jointless fallback, then the spiral and
            // edge-woven-wire match.
            if (pss == null)
            {
                if(partsSubSet1!=null)
                {
                    pss = partsSubSet1;
                }
                if (pss == null)
                {
                    pss = this.CEQ_GetPartsSubSet2_GetPartsSubSetIfDuctSpiralEdgeWovenWire(filterIfDuctSpiralEdgeWovenWire, pipePath, jointPath);//同じスパイラルダクトと厚折関連の継手があれば選ぶ
                }
            }

            containsKey = false;
            pssName = "";
            // Creates a subset with one pipe for pipePath, named from its folder's "名称" property,
            // with default joining and joints. It is registered in both PartsSubSets and
            // NewPartsSubSetIDs, and containsKey marks it as created in this call.
            if (pss == null)    //管と継手の継手を作成
            {
                containsKey = true;
                pss = (PartsSubSet)this.CreateEntity(typeof(PartsSubSet));
                PartsSubSetPipe pipe = new PartsSubSetPipe(pss);
                pipe.AssemblyPath = pipePath; //管のパスセット
                PartsFolder folder = pipe.GetPartsFolder();
                if (folder != null)
                {
                    pssName = folder.GetPropertyValue("名称");
                }

                pipe.SetDefaultJoiningMethod();
                pipe.Name = pssName;
                pss.Name = pssName;
                pss.Pipes.Add(pipe);
                pss.SetPipesDefaultJoint();
                items.File.PartsSubSets.Add(pss);
                items.File.NewPartsSubSetIDs.Add(pss.ID);
                bIsNewCreate = true;
            }
            jointName = "";
            if (pss != null)
            {
                // A joint is added only to a subset that is new or has no joints, and only if its
                // ID is in NewPartsSubSetIDs (created in this or an earlier call). Subsets loaded
                // with the file are never changed here.
                if (containsKey || pss.Joints.Count == 0)
                {
                    if (!string.IsNullOrEmpty(jointPath))
                    {
                        if (items.File.NewPartsSubSetIDs.Contains(pss.ID) && !pss.ExistJoint(jointPath))
                        {
                            jointGroup = "";
                            PartsFolder folder = this.GetPartsFolder(jointPath);
                            if (folder != null)
                            {
                                // The joint name prefers "通称" and falls back to "名称". The joint's
                                // Path is the folder's "分岐グループ" value, not jointPath. Without a
                                // group value, no joint is added.
                                jointName = folder.GetPropertyValue("通称");
                                if (string.IsNullOrEmpty(jointName))
                                {
                                    jointName = folder.GetPropertyValue("名称");
                                }

                                jointGroup = folder.GetPropertyValue("分岐グループ");
                            }
                            if (!string.IsNullOrEmpty(jointGroup))
                            {
                                PartsSubSetJoint joint = new PartsSubSetJoint(pss);
                                joint.Path = jointGroup;
                                joint.Name = jointName;
                                joint.Language = items.File.SpotPartsTreeLanguage;
                                joint.SetNodesDefault(pss.Pipes[0].IsRectDuct());
                                // Inserting at index 0 puts this joint before the default joints
                                // set when the subset was created.
                                pss.Joints.Insert(0, joint);
                                bIsNewCreate = true;
                            }
                        }
                    }
                }
                // Renaming happens only when this call created a subset or added a joint.
                if (bIsNewCreate)
                {
                    // A reused jointless subset arrives with an empty pssName, so its name comes
                    // from the first pipe's folder.
                    if (string.IsNullOrEmpty(pssName))
                    {
                        PartsFolder folder2 = pss.Pipes[0].GetPartsFolder();
                        if (folder2 != null)
                        {
                            pssName = folder2.GetPropertyValue("名称");
                        }
                    }

                    // Tries "pipe + joint", then adds "(2)", "(3)" and so on up to index 999,
                    // ignoring the subset's own current name. For example, if another subset is
                    // already named "P + J", the result is "P + J(2)". If every candidate is
                    // taken, the name is left as it was.
                    int index = 1;
                    do
                    {
                        string str = pssName;
                        if (!string.IsNullOrEmpty(jointName))
                        {
                            str = pssName + " + " + jointName;
                        }
                        string str2 = (index != 1) ? ("(" + index + ")") : "";
                        str += str2;
                        bool isNameUsed = false;
                        foreach (DbEntity dbEntity in items.File.PartsSubSets.Values)
                        {
                            DbEntity entity = dbEntity;
                            partsSubSet2 = (PartsSubSet)entity;

                            if (str == partsSubSet2.Name && pss != partsSubSet2)
                            {
                                isNameUsed = true;
                                break;
                            }
                        }
                        if (!isNameUsed)
                        {
                            pss.Name = str;
                            break;
                        }
                        index++;
                    }
                    while (index < 1000);
                }
            }
            GC.KeepAlive(this);
            return pss;
        }
        /// <summary>
        /// Returns null unless the pipe path is a spiral duct (judged by sheet and folder ID) and
        /// the joint path is edge-woven wire. Otherwise it returns the first candidate, in
        /// layer-first order, for which ContainsPartsSubSet holds for both parts.
        /// </summary>
        private PartsSubSet CEQ_GetPartsSubSet2_GetPartsSubSetIfDuctSpiralEdgeWovenWire(List<DbEntity> partsSubSets, string pipePath, string jointPath)
        {
            PartsID pipePartsID = new PartsID(pipePath);
            //パス名がスパイラル管でない場合は検索終了
            if (!PartsID.IsSpiral(pipePartsID.SheetID, pipePartsID.FolderID))
            {
                GC.KeepAlive(this);
                return null;
            }
            PartsID jiontPartsID = new PartsID(jointPath);
            //ジャオントパスがエッジ巻線でない場合は検索終了
            if (!jiontPartsID.IsEdgeWovenWire())
            {
                GC.KeepAlive(this);
                return null;
            }

            foreach (PartsSubSet pss in partsSubSets)
            {
                if (pss != null && pss.ContainsPartsSubSet(pipePartsID, jiontPartsID))
                {
                    GC.KeepAlive(this);
                    return pss;
                }
            }
            return null;
        }
        /// <summary>
        /// Creates a route node at connectItem, choosing its subset, assembly shape path, lower
        /// normal and work size. When the next connector is a route bump, its item's subset, normal
        /// and sizes are used instead.
        /// </summary>
        private ContainerNode CEQ_CreateNextRouteNode(CEQItems items, CEQConnectItem connectItem, CEQConnectItem nextConnectItem)
        {
            CEQPartsList parts = null;
            string assemblyPath = null;

            CEQItem item = connectItem.Parent;
            CEQFacilityItem facility = item.Facility;
            Point normal = facility.NormalVector;
            // A route bump requires a next connector that has a parent item.
            bool isNextRouteBump = (nextConnectItem != null && nextConnectItem.Parent != null && nextConnectItem.IsRouteBump);

            // Duct normal rules, first match wins: the reversed normal of the bump item; the minor
            // vector for codes "0202"/"0203"; the major vector at connector 1 of "0503" or
            // connector 2 of "0509"; otherwise the item's own normal.
            if (item.IsDuctItem)   //ダクトエルボカットの場合、接続管の法線ベクトル設定する
            {
                if (isNextRouteBump)
                {
                    //次の継手がダクトのエルボカットベンドの場合は、法線ベクトルを反対方向に設定する
                    normal = (-nextConnectItem.Parent.Facility.NormalVector);
                }
                else if (item.BECode == "0202" || item.BECode == "0203")
                {
                    normal = facility.MinorVector;
                }
                else if ((connectItem.No == 1 && item.BECode == "0503") || (connectItem.No == 2 && item.BECode == "0509"))
                {
                    normal = facility.MajorVector;
                }
            }

            //コネクタに格納されているデフォルトのアセンブリを取得する
            PartsSubSet partsSubSet = facility.PartsSubSet;
            if (isNextRouteBump)
            {
                partsSubSet = nextConnectItem.Parent.Facility.PartsSubSet;
            }

            assemblyPath = null;
            // Assembly path is read from the subset's first pipe when a subset is present; it must
            // then have at least one pipe.
            if (partsSubSet != null)
            {
                partsSubSet.Pipes[0].GetShapeTypeFromAssembly(ref assemblyPath);
            }

            // At connector 1 of a duct with BECodeL 8, the "1301" part is passed as the subset's
            // pipe path and the "1101" part as its joint path. These are the same key roles used
            // for round ducts in CEQ_GetPartsSubSet. A failed second lookup leaves that path null.
            if (item.IsDuctItem && item.BECodeL == 8 && connectItem.No == 1)//ダクト平行部始まり
            {
                string jointPath = null;
                string pipePath = null;
                parts = null;
                string key = "1301";
                if (items.File.TryGetParts(item.ItemType, key, ref parts) && (parts != null) && (0 < parts.Count))
                {
                    jointPath = parts[0].PartsID;
                }
                key = "1101";
                if (items.File.TryGetParts(item.ItemType, key, ref parts) && (parts != null) && (0 < parts.Count))
                {
                    pipePath = parts[0].PartsID;
                }
                PartsSubSet parallelSubSet = CEQ_GetPartsSubSet2(items, item.LayerID, jointPath, pipePath);
                // The parallel subset and its shape path replace the defaults only when it has a
                // non-null first pipe.
                if ((parallelSubSet != null) && (parallelSubSet.Pipes != null) && (parallelSubSet.Pipes.Count > 0) && (parallelSubSet.Pipes[0] != null))
                {
                    partsSubSet = parallelSubSet;
                    parallelSubSet.Pipes[0].GetShapeTypeFromAssembly(ref assemblyPath);
                }
            }
            else if (item.IsPipeItem)//配管の場合
            {
                // A pipe running into a machine with no subset gets the gas white pipe folder with
                // an empty joint path. Any subset holding that pipe then matches, regardless of
                // its joints.
                if (nextConnectItem != null && nextConnectItem.Parent.IsMachineItem && partsSubSet == null)//機器にはパイプを接合
                {
                    string pipePath = "";
                    PartsSubSet pipeSubSet = CEQ_GetPartsSubSet2(items, item.LayerID, PartsID.GetPipeGasWhite().GetPartsIDByLanguage(items.File.SpotPartsTreeLanguage).FolderFullID,pipePath);
                    if ((pipeSubSet != null) && (pipeSubSet.Pipes != null) && (pipeSubSet.Pipes.Count > 0) && (pipeSubSet.Pipes[0] != null))
                    {
                        partsSubSet = pipeSubSet;
                        pipeSubSet.Pipes[0].GetShapeTypeFromAssembly(ref assemblyPath);
                    }
                }
            }
            // partsSubSet.ID is read directly, so a subset must exist by this point. The node's
            // start and end points are both the connector point.
            ContainerNode containerNode = this.CreateRouteNode(facility.Purpose.ID, partsSubSet.ID, connectItem.Point,
                    connectItem.Point, connectItem.Vector, assemblyPath);
            if ((item.IsDuctItem) || (item.IsElectricItem))
            {
                // The lower normal is set for ducts and electric items only when both the
                // connector vector and the chosen normal are non-empty.
                if ((!connectItem.Vector.IsEmpty()) && (!normal.IsEmpty()))
                {
                    containerNode.Movement.LowerNormal = normal;
                }
            }
            // A box feeding a diffuser takes the diffuser's major vector as lower normal and its
            // reversed normal as lower vector, overriding the step above. This reads
            // nextConnectItem, so boxes need a next connector.
            if ((item.IsBox) && (nextConnectItem.Parent.IsDiffuserItem))
            {
                containerNode.Movement.LowerNormal = nextConnectItem.Parent.Facility.MajorVector;
                containerNode.Movement.LowerVector = nextConnectItem.Parent.Facility.NormalVector * -1;
            }

            Size size = new Size();  //ここで作業管のサイズクラスを作る　size ここで値は入れている
            // For route bumps, only ducts get sizes here; any other item keeps a default Size.
            if (isNextRouteBump)
            {
                CEQItem nextitem = nextConnectItem.Parent;
                int no = nextConnectItem.No;
                if (item.IsDuctItem)
                {
                    // The connector number picks the letter: 0 to 3 map to A to D. For example,
                    // connector 2 reads "WC" and "HC", falling back to "WA" and "HA". A BECodeL 8
                    // item at a non-zero connector uses the round "D" sizes even when rectangular.
                    string signs = "ABCD";
                    if (nextitem.IsRectangleCode && (nextitem.BECodeL != 8 || nextConnectItem.No == 0))
                    {
                        size.Category = "矩形ダクト系";
                        size.Value1 = nextitem.Duct.ShapeDatas.GetDouble("W" + signs[no], nextitem.Duct.ShapeDatas.get_Double("WA"));
                        size.Value2 = nextitem.Duct.ShapeDatas.GetDouble("H" + signs[no], nextitem.Duct.ShapeDatas.get_Double("HA"));
                    }
                    else
                    {
                        size.Category = "スパイラルダクト系";
                        size.Value1 = nextitem.Duct.ShapeDatas.GetDouble("D" + signs[no], nextitem.Duct.ShapeDatas.get_Double("DA"));
                        size.Value2 = nextitem.Duct.ShapeDatas.GetDouble("D" + signs[no], nextitem.Duct.ShapeDatas.get_Double("DA"));
                    }
                }
            }
            else
            {
                int connectNo = connectItem.No;
                if (item.IsPipeItem)
                {
                    CEQPipeItem pipe = item.Pipe;
                    // assemblyPath is reused to hold the size category. The node already has its
                    // shape path, so it is not affected.
                    assemblyPath = null;
                    partsSubSet.Pipes[0].GetSizeCategory(ref assemblyPath);
                    size.Category = assemblyPath;
                    // Sizes are taken at the connector index only when both lists have that entry;
                    // otherwise the size table is given zeros.
                    if ((pipe.Size1.Count > connectNo) && (pipe.Size2.Count > connectNo))
                    {
                        size.Set(ValleLia.Entities.FacilityItems.Size.GetSizeTable(base.DocumentSettings), assemblyPath, new double[]
                            {
                                pipe.Size1[connectNo],
                                pipe.Size2[connectNo]
                            });
                    }
                    else
                    {
                        size.Set(ValleLia.Entities.FacilityItems.Size.GetSizeTable(base.DocumentSettings), assemblyPath, new double[]
                            {
                                0,
                                0
                            });
                    }
                }
                else if (item.IsDuctItem)
                {
                    string signs = "ABCD";
                    if (item.IsRectangleCode && (item.BECodeL != 8 || connectItem.No == 0))
                    {
                        size.Category = "矩形ダクト系";
                        size.Value1 = item.Duct.ShapeDatas.GetDouble("W" + signs[connectNo], item.Duct.ShapeDatas.get_Double("WA"));
                        size.Value2 = item.Duct.ShapeDatas.GetDouble("H" + signs[connectNo], item.Duct.ShapeDatas.get_Double("HA"));
                    }
                    else
                    {
                        size.Category = "スパイラルダクト系";
                        size.Value1 = item.Duct.ShapeDatas.GetDouble("D" + signs[connectNo], item.Duct.ShapeDatas.get_Double("DA"));
                        size.Value2 = item.Duct.ShapeDatas.GetDouble("D" + signs[connectNo], item.Duct.ShapeDatas.get_Double("DA"));
                    }
                }
                else if (item.IsElectricItem)
                {
                    CEQElectricItem electric = item.Electric;
                    // The first matching electric type sets the category, in the order shown. If
                    // none matches, the category stays unset.
                    if (partsSubSet.IsElRack())
                    {
                        size.Category = "ケーブルラック系";
                    }
                    else if (partsSubSet.IsElBusduct())
                    {
                        size.Category = "バスダクト系";
                    }
                    else if (partsSubSet.IsElLaceway())
                    {
                        size.Category = "レースウェイ系";
                    }
                    else if (partsSubSet.IsElDuct())
                    {
                        size.Category = "ケーブルダクト系";
                    }
                    else if (partsSubSet.IsElPipeThick())
                    {
                        size.Category = "厚鋼電線管系";
                    }
                    else if (partsSubSet.IsElPipeThin())
                    {
                        size.Category = "薄鋼電線管系";
                    }
                    if (partsSubSet.IsElPipe())
                    {
                        // Electric pipes use the first comma-separated value of "DA" for both
                        // values. For example, "25,31" gives 25 and 25.
                        string[] temp = electric.ShapeDatas.get_String("DA").Split(new char[] { ',' });
                        size.Value1 = StringConvert.ToDouble(temp[0]);
                        size.Value2 = size.Value1;
                    }
                    else
                    {
                        size.Value1 = electric.ShapeDatas.get_Double("W");
                        size.Value2 = electric.ShapeDatas.get_Double("H");
                        // For example, with IsWHSizeRevise, W 400 and H 100 become Value1 100 and
                        // Value2 400.
                        if (item.IsWHSizeRevise)
                        {
                            double tempvalue = size.Value1;
                            size.Value1 = size.Value2;  //狭いスパンを「幅」、広いスパンを「高さ」とする
                            size.Value2 = tempvalue;
                        }
                    }
                }
            }
            containerNode.SetWorkSize(size);
            GC.KeepAlive(this);
            return containerNode;
        }
        private Point CEQ_GetConnectVector(CEQConnectItem connectItem)
        {
            Point vector = new Point();

            return vector;
        }
        /// <summary>
        /// Classifies the pipe's Size1 list as 0 (all equal), 2 or 3. List lengths other than 2, 3
        /// or 4 always give 0.
        /// </summary>
        private int CEQPipe_GetDifferentCount(CEQItem item)
        {
            double size2;
            double size3;
            double size4;
            CEQPipeItem pipe = item.Pipe;
            int differentCount = 0;

            switch (pipe.Size1.Count)
            {
                case 2:
                    size2 = pipe.Size1[0];
                    if (size2 != pipe.Size1[1])
                    {
                        differentCount = 2;
                    }
                    break;
                case 3:
                    size2 = pipe.Size1[0];
                    size3 = pipe.Size1[1];
                    size4 = pipe.Size1[2];
                    if ((size2 != size3) || (size2 != size4))
                    {
                        // With three sizes, a first equal to the third and larger than the second
                        // gives 2; any other difference gives 3. For example, [50,25,50] gives 2,
                        // while [50,50,25] and [50,25,40] give 3.
                        if ((size2 == size4) && (size2 > size3))
                        {
                            differentCount = 2;
                        }
                        else
                        {
                            differentCount = 3;
                        }
                    }
                    break;
                case 4:
                    size2 = pipe.Size1[0];
                    size3 = pipe.Size1[1];
                    size4 = pipe.Size1[2];
                    double size5 = pipe.Size1[3];
                    // With four sizes, any difference from the first gives 2.
                    if ((size2 != size3) || (size2 != size4) || (size2 != size5))
                    {
                        differentCount = 2;
                    }
                    break;
            }
            GC.KeepAlive(this);
            return differentCount;
        }
        /// <summary>
        /// Builds the lookup key "PartsID\s0×s2×s1×s3×s4" from the sizes present and reports
        /// whether GetPartsItem finds it. The null key adds nothing to the string. For example,
        /// [50,25,40] gives "ID\50×40×25", and [50,25] gives "ID\50×25". Size1 must have at least
        /// one entry.
        /// </summary>
        private bool CEQPipe_IsExistPartsSize(CEQParts parts, CEQPipeItem pitem) //順番入れ替えて、不足があるかチェック
        {
            string key = null;
            key = parts.PartsID + @"\" + key + (pitem.Size1[0]);
            if (2 < pitem.Size1.Count)
            {
                key = key + "×" + pitem.Size1[2];
            }
            if (1 < pitem.Size1.Count)
            {
                key = key + "×" + pitem.Size1[1];
            }
            if (3 < pitem.Size1.Count)
            {
                key = key + "×" + pitem.Size1[3];
            }
            if (4 < pitem.Size1.Count)
            {
                key = key + "×" + pitem.Size1[4];
            }

            return (GetPartsItem(key)!=null);
        }

        /// <summary>
        /// Returns 0 or 2 from the duct's DA to DD diameters. The count is how many keys are
        /// present, while each value keeps its own slot (0 if absent), so the comparisons are
        /// positional.
        /// </summary>
        private int CEQDuct_GetDifferentCount(CEQItem item)
        {
            int sizeCount;
            double size1, size2, size3, size4;
            CEQDuctItem duct = item.Duct;
            int differentCount = 0;
            sizeCount = 0;
            size1 = 0;
            size2 = 0;
            size3 = 0;
            size4 = 0;

            if (duct.ShapeDatas.ContainsKey("DA"))
            {
                sizeCount = 1;
                size1 = duct.ShapeDatas.get_Double("DA");
            }
            if (duct.ShapeDatas.ContainsKey("DB"))
            {
                sizeCount += 1;
                size2 = duct.ShapeDatas.get_Double("DB");
            }
            if (duct.ShapeDatas.ContainsKey("DC"))
            {
                sizeCount += 1;
                size3 = duct.ShapeDatas.get_Double("DC");
            }
            if (duct.ShapeDatas.ContainsKey("DD"))
            {
                sizeCount += 1;
                size4 = duct.ShapeDatas.get_Double("DD");
            }

            switch (sizeCount)
            {
                case 2:
                    if (size1 != size2)
                    {
                        differentCount = 2;
                    }

                    break;
                case 3:
                    // With three sizes, DA is compared with DC first and then with DB; either
                    // difference gives 2.
                    if (size1 != size3)
                    {
                        differentCount = 2;
                    }
                    else
                    {
                        if (size1 != size2)
                        {
                            differentCount = 2;
                        }
                    }

                    break;
                case 4:
                    if ((size1 != size2) || (size1 != size3) || (size1 != size4))
                    {
                        differentCount = 2;
                    }

                    break;
            }
            GC.KeepAlive(this);
            return differentCount;
        }
        /// <summary>
        /// For a branch ("B") pipe with two or more sizes whose size key has no part, tries
        /// swapping two sizes on a clone. If the swapped key exists, node.Movement.Set(true) is
        /// called. The item's own sizes are never changed, and fitem.Parts must be set.
        /// </summary>
        private void CEQPipeB_ReversePartsBySizes(CEQItem item, ContainerNode node) //サイズ不整合チェック（サイズの入れ替え）
        {

            if ((item.BECodeT == "B") && (item.Pipe.Size1.Count > 1))
            {
                CEQPipeItem tempPitem;
                CEQFacilityItem fitem = item.Facility;
                if (!CEQPipe_IsExistPartsSize(fitem.Parts, item.Pipe))
                {
                    tempPitem = item.Pipe.Clone();
                    int sizelist;
                    // The first size swaps with index 1 for two sizes and with index 2 for three
                    // or more. For example, [25,50] is retried as "ID\50×25".
                    if (tempPitem.Size1.Count == 2)
                    {
                        sizelist = 1;
                    }
                    else
                    {
                        sizelist = 2;
                    }
                    double changeSize = tempPitem.Size1[0];
                    tempPitem.Size1[0] = tempPitem.Size1[sizelist];
                    tempPitem.Size1[sizelist] = changeSize;
                    if (CEQPipe_IsExistPartsSize(fitem.Parts, tempPitem))
                    {
                        node.Movement.Set(true);
                        
                    }
                }
            }
            GC.KeepAlive(this);
        }


        #endregion
    }
}
