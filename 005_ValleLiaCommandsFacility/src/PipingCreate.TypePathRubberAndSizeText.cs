/*
 * Helpers of the piping-creation command. One group stores and clears the type and path choices
 * kept per parts subset, shape key and folder for duct fittings, and copies the shape chosen
 * before a duct-joint change into application settings. During interactive routing, another group
 * finds the route nearest the picked point and places a rubber-band point mark on the projection
 * of that point. A third group builds the size (route information) text that links to a route.
 * Both text helpers resolve a format string the same way: a category-specific settings key first,
 * then a pipe or duct fallback that RouteInfomationFormats normalizes, then a built-in link
 * format. State is shared through command fields such as changeShapeType, changeVertical,
 * changeSubsetID, materialMode, rubberItem and the panels, including the up/down panel that
 * supplies the pitch and flag for the plan-height pair.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.Collections.Specialized;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Entities.General;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;
using Layout = ValleLia.Drawing.Layout;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Facility
{
    #region PipingCreate

    /// <summary>
    /// 配管作成クラス
    /// </summary>
    public partial class PipingCreate : FacilityCommand
    {
        /// <summary>
        /// 直角ダクトのＧＯ２／バルブサイズvalue保存処理
        /// </summary>
        /// <param name="partsSubSetID">パーツサブセットID</param>
        /// <param name="keyType">キー</param>
        /// <param name="type">種別</param>
        /// <param name="path">ファイルパス</param>
        /// <param name="data">対サイズパスデータ</param>
        private void SaveTypePath_RectDuctBType(uint partsSubSetID, string keyType, string type, string path, SettingsProvider data)
        {
            // Both folder IDs start empty. If the subset, its first joint group or a sheet lookup
            // yields nothing, the folder-keyed saves below use the empty folder and repeat the
            // unkeyed saves.
            string tFolderID = "";
            string bFolderID = "";
            PartsSubSet subSet = FindEntity(panel.PartsSubSetID) as PartsSubSet;

            if (subSet != null && subSet.Joints.Count > 0)
            {
                PartsJointGroup group = subSet.Joints[0].GetJointGroup(false); //直角ダクトは、Joints1本目から取得
                if (group != null)
                {
                    if (group.Count > 0)
                    {
                        // Both folders come from the sheet of the first member of the group. Sheet
                        // number "109" gives the folder for the B keys and "101" gives the folder
                        // for the T keys. An empty PartsID leaves that folder as "".
                        string number = "109";
                        PartsID id = new PartsID(group[0].SheetID, number);
                        if (!id.IsEmpty())
                        {
                            bFolderID = id.FolderFullID;
                        }
                    }

                    if (group.Count > 0)
                    {
                        string number = "101";
                        PartsID id = new PartsID(group[0].SheetID, number);

                        if (!id.IsEmpty())
                        {
                            tFolderID = id.FolderFullID;
                        }
                    }
                }
            }

            // keyType decides the fan-out. For B, B-45, T or T-45, the same type and path go to
            // every angle variant (plain, -45, -90). B keys are saved under both the empty folder
            // and the B folder, and T keys only under the T folder. Any keyType not listed here
            // saves nothing.
            if (keyType == "B" || keyType == "B-45" || keyType == "T" || keyType == "T-45")
            {
                SaveTypePath(partsSubSetID, "B", "", type, path, data);
                SaveTypePath(partsSubSetID, "B-45", "", type, path, data);
                SaveTypePath(partsSubSetID, "B-90", "", type, path, data);
                SaveTypePath(partsSubSetID, "B", bFolderID, type, path, data);
                SaveTypePath(partsSubSetID, "B-45", bFolderID, type, path, data);
                SaveTypePath(partsSubSetID, "B-90", bFolderID, type, path, data);
                SaveTypePath(partsSubSetID, "T", tFolderID, type, path, data);
                SaveTypePath(partsSubSetID, "T-45", tFolderID, type, path, data);
                SaveTypePath(partsSubSetID, "T-90", tFolderID, type, path, data);
            }
            else if (keyType == "B-90" || keyType == "T-90")
            {
                // A 90-degree key first writes the given path unchanged to the -90 entries.
                SaveTypePath(partsSubSetID, "B-90", "", type, path, data);
                SaveTypePath(partsSubSetID, "B-90", bFolderID, type, path, data);
                SaveTypePath(partsSubSetID, "T-90", tFolderID, type, path, data);

                // Before the remaining saves, a path equal to the folder of any sheet "117"
                // becomes empty. Such a path is then kept only on the -90 entries, and the plain
                // and -45 entries are cleared. Any other path is copied as it is.
                string[] sheetnums = { "117" };
                List<PartsID> flangeIDs = PartsID.GetRectMetalDuctPartsSheets(sheetnums);
                for(int i  = 0; i < flangeIDs.Count; ++i)
                {
                    if(path == flangeIDs[i].FolderFullID)
                    {
                        path = "";
                        break;
                    }
                }
                // This is the same fan-out as the first branch, minus the -90 keys already written
                // above.
                SaveTypePath(partsSubSetID, "B", "", type, path, data);
                SaveTypePath(partsSubSetID, "B-45", "", type, path, data);
                SaveTypePath(partsSubSetID, "B", bFolderID, type, path, data);
                SaveTypePath(partsSubSetID, "B-45", bFolderID, type, path, data);

                SaveTypePath(partsSubSetID, "T", tFolderID, type, path, data);
                SaveTypePath(partsSubSetID, "T-45", tFolderID, type, path, data);
             }
        }

        /// <summary>
        /// ダクトジョイントで変更前の型、パスをDeafultValueに保持する
        /// </summary>
        /// <param name="shapeType">型</param>
        /// <param name="shapePath">パス</param>
        private void SetDataTypePath(string shapeType, string shapePath, SettingsProvider ductJointData)
        {
            //変更前の型を保持する（バルブ）
            if (changeShapeType != null && changeShapeType != "" && this.materialMode == 2)
            {
                // Runs only when changeShapeType is non-empty and materialMode is 2. The L-90 test
                // must come first because "L-90" also starts with "L". For example,
                // changeShapeType "L-90" with changeVertical true gives "L-90.Vertical", and
                // "L-45" gives "L" or "L.Vertical". A value that does not start with L, such as
                // "T", leaves changeType empty, and nothing is stored.
                string changeType = "";
                if (changeShapeType.ToString().StartsWith("L-90"))
                {
                    if (changeVertical == true)
                    {
                        changeType = "L-90.Vertical";
                    }
                    else
                    {
                        changeType = "L-90";
                    }
                }
                else if (changeShapeType.ToString().StartsWith("L"))
                {
                    if (changeVertical == true)
                    {
                        changeType = "L.Vertical";
                    }
                    else
                    {
                        changeType = "L";
                    }
                }
                if (changeType != null && changeType != "")
                {
                    if (String.IsNullOrEmpty(shapePath))
                    {
                        // An empty path removes the stored entry for that shape key instead of
                        // writing an empty value.
                        Application.Settings.Remove(@"StaticSettings.ElectricType_" + changeType);
                    }
                    else
                    {
                        // The entry is written only when shapeType, with each B replaced by T, is
                        // a prefix of changeType. For example, "L" matches "L.Vertical" and
                        // "L-90", and "L-90" matches "L-90.Vertical", but "L-90" does not match
                        // "L". Because changeType always starts with L here, a shapeType starting
                        // with B or T never matches.
                        if (changeType.StartsWith(shapeType.Replace("B", "T")))
                        {
                            // The stored value is "type|path" followed by "|key|value" for each
                            // duct-joint entry, in the order the provider yields its keys. For
                            // example, shapeType "L", path "P" and one entry k=v give "L|P|k|v". A
                            // missing value is read as "".
                            string value = shapeType + "|" + shapePath;

                            if (ductJointData != null && ductJointData.Count > 0)
                            {
                                foreach (string key in ductJointData.Keys)
                                {
                                    string subValue = "";
                                    string delimiter = "|";
                                    value = value + (delimiter + key + delimiter + ductJointData.GetString(key, subValue));
                                }
                            }

                            // The key is "StaticSettings.ElectricType_" plus changeType, for
                            // example "StaticSettings.ElectricType_L.Vertical".
                            Application.Settings.SetValue(@"StaticSettings.ElectricType_" + changeType, value);
                        }
                    }
                }
                // GC.KeepAlive only keeps this command object reachable up to this point. It does
                // not change any state.
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// フランジの連絡管用パスを削除する
        /// </summary>
        private void ClearEdgeTypePath()
        {

            //フランジ延長用のパスを削除する
            string emptyString = "";
            // Empties the "C" entry of changeSubsetID, using an empty folder, type and path and no
            // extra data.
            SaveTypePath(this.changeSubsetID, "C", emptyString, emptyString, emptyString, null);

            //直線のパスを空に設定する
            string[] sheetNumS = { "105" };
            // For each folder of sheet "105", both the "S" and "S(H)" entries are emptied. A null
            // list skips this step.
            List<PartsID> flangeIDS = PartsID.GetRectMetalDuctPartsSheets(sheetNumS);
            if (flangeIDS != null)
            {
                for (int i = 0; i < flangeIDS.Count; i++)
                {
                    string emptyString2 = "";
                    string emptyString2_1 = "S";
                    SaveTypePath(this.changeSubsetID, emptyString2_1, flangeIDS[i].FolderFullID, emptyString2, emptyString2, null);

                    string emptyString3 = "";
                    string emptyString3_1 = "S(H)";
                    SaveTypePath(this.changeSubsetID, emptyString3_1, flangeIDS[i].FolderFullID, emptyString3, emptyString3, null);
                }
            }

            //エルボ
            string[] sheetNumL = { "100" };
            // Elbow entries are cleared selectively. For each folder of sheet "100", the L, L-45
            // and L-90 entries are loaded, and only those whose stored path begins with "S" are
            // emptied. The others keep their values.
            List<PartsID> flangeIDL = PartsID.GetRectMetalDuctPartsSheets(sheetNumL);
            if (flangeIDL != null)
            {
                for (int i = 0; i < flangeIDL.Count; i++)
                {
                    // path and labelName are reused across the three loads, and each load
                    // overwrites them through ref. v only receives the extra data and is then
                    // discarded.
                    string path = null;
                    String labelName = null;
                    SettingsProvider v = new SettingsProvider();
                    LoadTypePath(this.changeSubsetID, "L", flangeIDL[i].FolderFullID, ref path, ref labelName, v);
                    if (path.StartsWith("S"))
                    {
                        string clearString = "";
                        string emptyStringL = "L";
                        SaveTypePath(this.changeSubsetID, emptyStringL, flangeIDL[i].FolderFullID, clearString, clearString, null);
                    }

                    String labelNameL45 = "L-45";
                    LoadTypePath(this.changeSubsetID, labelNameL45, flangeIDL[i].FolderFullID, ref path, ref labelName, v);
                    if (path.StartsWith("S"))
                    {
                        string clearString = "";
                        string emptyString45 = "L-45";
                        SaveTypePath(this.changeSubsetID, emptyString45, flangeIDL[i].FolderFullID, clearString, clearString, null);
                    }

                    String labelNameL90 = "L-90";
                    LoadTypePath(this.changeSubsetID, labelNameL90, flangeIDL[i].FolderFullID, ref path, ref labelName, v);
                    if (path.StartsWith("S"))
                    {
                        string clearString = "";
                        string emptyString90 = "L-90";
                        SaveTypePath(this.changeSubsetID, emptyString90, flangeIDL[i].FolderFullID, clearString, clearString, null);
                    }
                }
            }

            //オフセット長さを0にする
            conditionPanel.OffsetLength = 0;
            // The offset is zeroed in two places, the condition panel and DuctJoint's static
            // default. Neck-type selection on the panel is then disabled.
            DuctJoint.DefaultOffSetLEngth = 0;
            panel.EnabledNeckType(false);
            GC.KeepAlive(this);
        }


        /// <summary>
        /// 縦ルートの形状種別から変更する形状種別を設定する
        /// </summary>
        private void VerticalRouteShapeTypeToChangeShapeType(string shapeType)
        {
            // Narrows changeShapeType to the family of the vertical route. For "T", any T-prefixed
            // value such as "T-90" is kept and anything else becomes "T". For every other
            // shapeType, an L-prefixed value is kept and anything else becomes "L".
            // changeShapeType must be non-null here, because StartsWith is called on it.
            if (shapeType == "T")
            {
                if (!changeShapeType.StartsWith("T"))
                {
                    changeShapeType = "T";
                }
            }
            else
            {
                if (!changeShapeType.StartsWith("L"))
                {
                    changeShapeType = "L";
                }
            }
        }

        /// <summary>
        /// ラバーバンドを配置する
        /// </summary>
        /// <param name="tempItem">一時作成アイテム</param>
        private void CreateRubber(SelectedPoint tempItem)
        {
            // If no route is near, nothing is added to rubberItem.
            FacilityEntity lastFaclityEntity = GetNearRoute(tempItem);
            if (lastFaclityEntity != null)
            {
                ValleLia.Primitives.Point item = new ValleLia.Primitives.Point();

                Point projectPoint = new Point();

                // A mark is added only when the projection succeeds. A failed projection leaves
                // rubberItem as it was.
                if (GetProjectPoint(ref lastFaclityEntity, tempItem.Point, tempItem.Viewport, ref projectPoint))
                {
                    // The pen values and MultiLine marker type are fixed here and are not read
                    // from settings.
                    item.PenColor = 7;
                    item.PenPattern = 1;
                    item.PenWidth = 1;
                    item.Type = PointMark.Type.MultiLine;

                    var viewPort = tempItem.Viewport;
                    if (viewPort != null)
                    {
                        // パースペクティブビューだった場合に備えて、
                        // projectPointは３Ｄ空間での座標=ワールド座標。
                        // ValvavanCADの運用上はConstructionPlaneの平面図ベースで、
                        // ワールド座標値がそのまま平面座標値になるので、
                        // 平面図表示に備えて次のような操作が必要。
                        var locationPoint = viewPort.PointToPaper(projectPoint);

                        item.Location = locationPoint;
                    }
                    else
                    {
                        item.Location = projectPoint;
                    }
                    // Each successful add also overwrites rubberItem's LayoutID with the layout of
                    // the picked point and makes the rubber band visible.
                    rubberItem.Add(item);
                    rubberItem.LayoutID = tempItem.Layout.ID;
                    rubberItem.Visible = true;
                }
            }
        }

        /// <summary>
        /// 平面図上でラバーバンドを配置する時、現在選択中のポイントに一番近いルートを取得
        /// </summary>
        /// <param name="tempItem">createRouteで選択された自動連結の始点</param>
        /// <returns>「自動連結の始点」に最近のルート</returns>
        private FacilityEntity GetNearRoute(SelectedPoint tempItem)
        {
            // lastEntity is reused as the current candidate of the loop. The method returns
            // currentSelectedEntity, not lastEntity.
            FacilityEntity lastEntity = null;

            // Returns null when there is no picked point, no viewport for it, or no baseEntities.
            if (tempItem != null && tempItem.Viewport != null)
            {
                DbEntities baseEntities = this.baseEntities;
                if (baseEntities == null)
                {
                    return null;
                }

                FacilityEntity currentSelectedEntity = null;
                var len = 0.0;
                var minLength = Double.MaxValue;
                foreach (DbEntity base_entity in baseEntities.Values)
                {
                    lastEntity = base_entity as FacilityEntity;
                    if (lastEntity != null)
                    {
                        // A Chamber or a hood ends the search at once and is returned, even when a
                        // closer route was already recorded. The first such entity in the
                        // enumeration wins.
                        if (lastEntity.GetType() == typeof(Chamber) || lastEntity.IsHood())
                        {
                            currentSelectedEntity = lastEntity;
                            break;
                        }

                        if (lastEntity.IsRoute())
                        {
                            // In plan mode with materialMode below 2, a route whose vector is
                            // parallel to Z is returned at once if the normal of the picked point
                            // is also parallel to Z. The cast requires such a route to be a
                            // PartsEntity.
                            if (Application.PlanMode && this.materialMode < 2)
                            {
                                Point zdir = Point.ZVector;
                                if (tempItem.Normal.IsParallel(zdir)
                                    && ((PartsEntity)lastEntity).Vector.IsParallel(zdir))
                                {
                                    currentSelectedEntity = lastEntity;
                                    break;
                                }
                            }

                            // A route without a container node takes no part in the distance
                            // comparison.
                            ContainerNode container = lastEntity.GetContainerNode();
                            if (container != null)
                            {
                                Point projectPoint = new Point();
                                GetProjectPoint(ref lastEntity, tempItem.Point, tempItem.Viewport, ref projectPoint);

                                // A route is disqualified when its projection lies neither on the
                                // movement line of its container nor on the container's lower or
                                // upper point. Its distance is still computed, but it is not
                                // recorded.
                                if (lastEntity != null && (lastEntity.IsRoute() && (!container.Movement.IsOnLine(projectPoint) && !container.Movement.IsOnLowerPoint(projectPoint) && !container.Movement.IsOnUpperPoint(projectPoint))))
                                {
                                    lastEntity = null;
                                }
                                // Distances are measured on paper in XY only, so height
                                // differences do not count. The strict less-than keeps the earlier
                                // route on a tie: distances 5.0, 3.2, 3.2 select the second route.
                                Point selectPoint = tempItem.Viewport.PointToPaper(tempItem.Point);
                                Point dPoint = tempItem.Viewport.PointToPaper(projectPoint);
                                len = dPoint.DistanceXY(selectPoint);
                                if (len < minLength && lastEntity != null)
                                {
                                    minLength = len;
                                    currentSelectedEntity = lastEntity;
                                }
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return currentSelectedEntity;
            }
            return null;
        }

        /// <summary>
        /// RouteInformationのファーマットに高さが含んでいるかをチェックする
        /// </summary>
        /// <param name="size">現在の管種</param>
        /// <returns>フォーマットの設定</returns>
        private CreateContainerArg.RouteInfomationTextMode IsRouteInfomationTextWithHeight(Size size)
        {
            // idText picks the category-specific format key. label names the category when the
            // fallback format is normalized.
            string idText = null;
            string label;
            if (size != null && size.IsDuctCategory())
            {
                string mode = "StaticSettings.Facility.RouteInfomationDispTypeDuct";
                // If the RouteInfomationDispType setting for the category is true, AllRoute is
                // returned before any format is examined.
                if (Application.Settings.GetBoolean(mode, false))
                {
                    GC.KeepAlive(this);
                    return CreateContainerArg.RouteInfomationTextMode.AllRoute;
                }

                // The order of the tests matters: circle duct, then pipe type, then duct type. A
                // duct size that matches none of them leaves idText null. The lookup key then
                // becomes "StaticSettings.Facility.CreateRouteInfomationFormat", and the switch
                // below takes the default branch.
                if (size.IsCircleDuctCategory())
                {
                    idText = "RoundDuct";
                }
                else if (size.IsPipeType())
                {
                    idText = "Spiral";
                }
                else if (size.IsDuctType())
                {
                    idText = "Duct";
                }
                label = "Duct";

            }
            else if (size != null && size.IsElCategory())
            {
                string mode = "StaticSettings.Facility.RouteInfomationDispTypeElectric";
                if (Application.Settings.GetBoolean(mode, false))
                {
                    GC.KeepAlive(this);
                    return CreateContainerArg.RouteInfomationTextMode.AllRoute;
                }

                label = "Electric";
                if (size.IsPipeType())
                {
                    idText = "ElPipe";
                }
                else if (size.IsDuctType())
                {
                    idText = "ElDuct";
                }
            }
            else
            {
                string mode = "StaticSettings.Facility.RouteInfomationDispTypePipe";
                if (Application.Settings.GetBoolean(mode, false))
                {
                    GC.KeepAlive(this);
                    return CreateContainerArg.RouteInfomationTextMode.AllRoute;
                }
                // Every size that is neither duct nor electric, including a null size, is treated
                // as Pipe.
                label = "Pipe";
                idText = label;
            }
            // The built-in fallback format is a linked field showing the formatted size of the
            // entity, labeled with the Japanese word for size.
            String strformat = "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "サイズ" + "{#/Link#}";
            string formatString;


            // Resolution order: a stored category key wins outright. Otherwise the pipe or duct
            // fallback setting is read, with strformat as its default.
            if (Application.Settings.ContainsKey("StaticSettings.Facility.CreateRouteInfomation" + idText + "Format"))
            {
                formatString = Application.Settings.GetString("StaticSettings.Facility.CreateRouteInfomation" + idText + "Format", strformat);
            }

            else
            {

                String newstrformat = null;

                switch (idText)
                {
                    case "Pipe":
                    case "Spiral":
                    case "RoundDuct":
                    case "ElPipe":
                        {
                            newstrformat = Application.Settings.GetString("StaticSettings.Facility.CreatePipeRouteInfomation", strformat);
                            break;
                        }
                    case "Duct":
                    case "ElDuct":
                        {
                            newstrformat = Application.Settings.GetString("StaticSettings.Facility.CreatePipeRouteInfomation.Duct", strformat);
                            break;
                        }
                    default:
                        break;
                }

                // ToLegitimateFormat normalizes the fallback for the category label. A null or
                // empty result drops back to strformat.
                newstrformat = Application.RouteInfomationFormats.ToLegitimateFormat(label, newstrformat);
                if (!string.IsNullOrEmpty(newstrformat))
                {
                    formatString = newstrformat;
                }
                else
                {
                    formatString = strformat;
                }


            }


            StringCollection headStr = new StringCollection();
            StringCollection nameStr = new StringCollection();
            StringCollection tagStr = new StringCollection();
            StringCollection infoStr = new StringCollection();
            StringCollection subStr = new StringCollection();
            // The loop below runs over the count of subStr but reads tagStr, so it relies on
            // DivStringFormat giving tagStr at least as many entries.
            StringConvert.DivStringFormat(formatString, headStr, nameStr, tagStr, infoStr, subStr);

            for (int i = 0; i < subStr.Count; i++)
            {
                string text = tagStr[i];
                if (!(String.IsNullOrEmpty(text)) && text.Contains("."))
                {

                    // Only the text after the first dot is compared, and it must equal one of the
                    // five height names exactly. "A.TopHeight" matches, while "A.B.TopHeight"
                    // leaves "B.TopHeight" and does not. The first match returns
                    // SizeAndHeightCheck, and no match returns SizeCheck.
                    text = text.Substring(text.IndexOf('.') + 1);
                    if (text == "Height" || text == "TopHeight" || text == "BottomHeight" || text == "TopHeightWithInsulation" || text == "BottomHeightWithInsulation")
                    {
                        GC.KeepAlive(this);
                        return CreateContainerArg.RouteInfomationTextMode.SizeAndHeightCheck;
                    }

                }

            }
            return CreateContainerArg.RouteInfomationTextMode.SizeCheck;
        }

        /// <summary>
        /// サイズテキストの作成
        /// </summary>
        /// <param name="linkID">サイズテキストの指示線の一番目のエンティティID</param>
        /// <param name="layout">作成先のレイアウト</param>
        /// <param name="viewport">作成先の図面線</param>
        /// <param name="lastTextEntity">１つ前のサイズテキスト</param>
        /// <returns>作成したサイズテキスト</returns>
        private RouteInfomationText CreateSizeText(uint linkID,Layout layout, Viewport viewport, RouteInfomationText lastTextEntity)
        {
            // Nothing is created when size-text display is off or linkID is 0, and null is
            // returned.
            if (this.displayPanel.SizeText && linkID != 0)
            {
                // A previous text that is still live and linked to the same entity is backed up
                // and returned unchanged, so repeated calls for one route reuse one text. A
                // previous text linked to another entity is deleted before a new one is made.
                if (lastTextEntity != null && !lastTextEntity.IsStatusDelete)
                {
                    if (lastTextEntity.LinkID == linkID)
                    {
                        lastTextEntity.Backup();
                        GC.KeepAlive(this);
                        return lastTextEntity;
                    }
                    lastTextEntity.Delete();
                }

                DbEntity entity2 = FindEntity(linkID);
                // An entity that is already linked gets no new text, and null is returned.
                if (entity2 != null && entity2.IsLinked())
                {
                    GC.KeepAlive(this);
                    return null;
                }

                FacilityEntity facilyEntity2 = entity2 as FacilityEntity;
                // drawnViewLine stays at zero length unless chained items 1 and 2 both exist. It
                // is used later to test whether the text fits on the line.
                Line drawnViewLine = new Line(Point.Empty, Point.Empty);

                // pipeName selects the per-category settings: view type, text format, scale,
                // transparency and arrows. infomationText selects the format key and the lead
                // type. Both default to "Pipe".
                String pipeName = "Pipe";
                String infomationText = pipeName;

                string pipeFormat2 = "{#/Link#}";
                pipeFormat2 = "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "サイズ" + pipeFormat2;
  
                if (facilyEntity2 != null)
                {
                    if (facilyEntity2.get_ChainedItem(1) != null && facilyEntity2.get_ChainedItem(2) != null)
                    {
                        drawnViewLine.S = facilyEntity2.get_ChainedItem(1).Point;
                        drawnViewLine.E = facilyEntity2.get_ChainedItem(2).Point;
                    }

                    if (facilyEntity2.Size != null)
                    {
                        if (facilyEntity2.Size.IsDuctCategory())
                        {
                            if (facilyEntity2.Size.IsCircleDuctCategory())
                            {
                                infomationText = "RoundDuct";
                            }
                            else if (facilyEntity2.Size.IsPipeType())
                            {
                                infomationText = "Spiral";
                            }
                            else if (facilyEntity2.Size.IsDuctType())
                            {
                                infomationText = "Duct";
                            }
                            pipeName = "Duct";
                        }
                        else if (facilyEntity2.Size.IsElCategory())
                        {
                            pipeName = "Electric";

                            if (facilyEntity2.Size.IsElCablePipeCategory())
                            {
                                infomationText = "ElCablePipe";
                            }
                            else if (facilyEntity2.Size.IsPipeType())
                            {
                                infomationText = "ElPipe";
                            }
                            else if (facilyEntity2.Size.IsDuctType())
                            {
                                infomationText = "ElDuct";
                            }
                        }
                        else if (facilyEntity2.Size.IsRefrigerantPipeCategory() && this.Database.RefrigerantSizeSetting.IsUsedRouteInformationLocalSettingFormat)
                        {
                            infomationText = "RefrigerantPipe";

                            string pipeFormat3 = "{#/Link#}";
                            pipeFormat2 = "{#Link#}:{#EntityID/#}:FormatedString.RefrigerantSizeNameInCircle::" + "冷媒サイズ記号(円)" + pipeFormat3;
                        }
                    }
                }

                String formatString;

                string sw = "Format";
                string sp = "StaticSettings.Facility.CreateRouteInfomation";
                // Uses the same resolution as IsRouteInfomationTextWithHeight. ElCablePipe and
                // RefrigerantPipe also fall back to the pipe format setting.
                if (Application.Settings.ContainsKey(sp + infomationText + sw))
                {
                    string a2 = "Format";
                    string a3 = "StaticSettings.Facility.CreateRouteInfomation";
                    formatString = Application.Settings.GetString(a3 + infomationText + a2, pipeFormat2);
                }
                else
                {

                    String newFormatString = null;
                    switch (infomationText)
                    {
                        case "Pipe":
                        case "Spiral":
                        case "RoundDuct":
                        case "ElPipe":
                        case "ElCablePipe":
                        case "RefrigerantPipe":
                        {
                            newFormatString = Application.Settings.GetString("StaticSettings.Facility.CreatePipeRouteInfomation", pipeFormat2);
                            break;
                        }
                        case "Duct":
                        case "ElDuct":
                        {
                            newFormatString = Application.Settings.GetString("StaticSettings.Facility.CreatePipeRouteInfomation.Duct", pipeFormat2);
                            break;
                        }
                    }

                    newFormatString = Application.RouteInfomationFormats.ToLegitimateFormat(pipeName, newFormatString);
                    if (!string.IsNullOrEmpty(newFormatString))
                    {
                        formatString = newFormatString;
                    }
                    else
                    {
                        formatString = pipeFormat2;
                    }
                }

                RouteInfomationText textEntity = (RouteInfomationText)CreateEntity(typeof(RouteInfomationText));

                string a5 = "Private";
                string a6 = "StaticSettings.Facility.RouteInfomationViewType";
                // View type per pipeName: "Common" and "CommonTopPlane" map to the matching
                // ModelMode. The "Private" default and any other stored value give Private.
                string a7 = Application.Settings.GetString(a6 + pipeName, a5);

                if (a7 == "Common")
                {
                    textEntity.SetCommonMode(layout, viewport, ModelMode.Common);

                }
                else if (a7 == "CommonTopPlane")
                {
                    textEntity.SetCommonMode(layout, viewport, ModelMode.CommonTopPlane);

                }
                else
                {
                    textEntity.SetCommonMode(layout, viewport, ModelMode.Private);
                }

                string a8 = ".";
                // The text format is loaded in cascade. First comes the pipeName prefix, for
                // example "Cmd.TextCreatePanelFormat.CreateRouteInfomationDuct.", then the shared
                // RouteInfomation prefix, then the default set at the stored index (index 2 gives
                // "Default.TextFormatSettings.2."). The result of the last load is not checked.
                a8 = "Cmd.TextCreatePanelFormat.CreateRouteInfomation" + pipeName + a8;
                TextFormatSetting textFormatSetting = new TextFormatSetting();
                if (!textFormatSetting.Load(a8, Application.Settings))
                {
                    string a9 = "Cmd.TextCreatePanelFormat.RouteInfomation.";
                    if (!textFormatSetting.Load(a9, Application.Settings))
                    {
                        string aa = "Default.TextFormatSettings.Index.RouteInfomation";
                        int textFormatIndex = Application.Settings.GetInt32(aa, 0);
                        string ab = ".";
                        string ac = "Default.TextFormatSettings.";
                        textFormatSetting.Load(ac + textFormatIndex + ab, Application.Settings);
                    }
                }
                
                string ae = "StandardScale";
                string af = "StaticSettings.Facility.CreateRouteInfomation";
                // A value of -1 means no stored scale. The scale then becomes the reciprocal of
                // the viewport's TransformScale (0.02 gives 50), or of the owner surface's, or 1.
                // A zero TransformScale is skipped, so there is no division by zero. Any stored
                // value other than -1, including 0, is used directly.
                double ag = Application.Settings.GetDouble(af + pipeName + ae, -1);

                if (ag == -1)
                {
                    if (viewport != null && viewport.TransformScale != 0)
                    {
                        textEntity.StandardScale = 1 / viewport.TransformScale;
                    }
                    else if (textEntity.OwnerDrawingSurface != null && textEntity.OwnerDrawingSurface.TransformScale != 0)
                    {
                        textEntity.StandardScale = 1 / textEntity.OwnerDrawingSurface.TransformScale;
                    }
                    else
                    {
                        textEntity.StandardScale = 1;
                    }
                }
                else
                {
                    textEntity.StandardScale = ag;
                }

                textEntity.FontName = textFormatSetting.FamilyName;
                textEntity.Bold = textFormatSetting.Bold;
                textEntity.Italic = textFormatSetting.Italic;
                textEntity.Size = textFormatSetting.TextSize;
                textEntity.FontRatio = textFormatSetting.Magnification;
                textEntity.CharVacancy = textFormatSetting.Space;
                textEntity.LineVacancy = textFormatSetting.LineSpace;
                textEntity.HorizontalMargin = textFormatSetting.LeftRightMargin;
                textEntity.VerticalMargin = textFormatSetting.TopBottomMargin;
                textEntity.AutoResizeOfOffset = false;

                string ah = "Transparence";
                string ai = "StaticSettings.Facility.CreateRouteInfomation";
                // Background is the inverse of the transparency flag. The category key wins when
                // present, even if it is false. Otherwise the shared key is read. Both default to
                // false, so a background is drawn unless transparency is set.
                if (Application.Settings.ContainsKey(ai + pipeName + ah))
                {
                    string a2 = "Transparence";
                    string a3 = "StaticSettings.Facility.CreateRouteInfomation";
                    bool b = Application.Settings.GetBoolean(a3 + pipeName + a2, false) == false;
                    textEntity.Background = b;
                }
                else
                {
                    string ad = "StaticSettings.Facility.CreatePipeRouteInfomationTransparence";
                    bool b = Application.Settings.GetBoolean(ad, false) == false;
                    textEntity.Background = b;
                }

                textEntity.Lateral = false;
                textEntity.TextType = ValleLia.Primitives.Text.DrawingType.SingleLine;
                textEntity.Decoration = ValleLia.Primitives.Text.DecorationType.None;
                textEntity.OriginFormat = formatString;
                textEntity.HaveLine = false;
                textEntity.LayerID = GetLayerID();
                textEntity.PenColor = 0;
                textEntity.PenWidth = 0;
                textEntity.PenPattern = 0;
                // Tentative takes the SizeText flag, which is always true on this path.
                textEntity.Tentative = this.displayPanel.SizeText;
               
                string ak = ".StartEdgeMark";
                string al = "CmdPanel.Facility.RouteInfomationTextCreatePanel.";
                // Arrow settings come from Application.Parameters, keyed by pipeName. The defaults
                // are no start mark, length 3, width 2 and diameter 1.5.
                textEntity.ArrowType = (EdgeMark.Type)(short)Application.Parameters.GetInt32(al + pipeName + ak, (int)EdgeMark.Type.None);

                string am = ".EdgeMarkLength";
                string an = "CmdPanel.Facility.RouteInfomationTextCreatePanel.";
                textEntity.ArrowL = (float)Application.Parameters.GetDouble(an + pipeName + am, (float)3);

                string ao = ".EdgeMarkWidth";
                string ap = "CmdPanel.Facility.RouteInfomationTextCreatePanel.";
                textEntity.ArrowW = (float)Application.Parameters.GetDouble(ap + pipeName + ao, (float)2);

                string aq = ".EdgeMarkDiameter";
                string ar = "CmdPanel.Facility.RouteInfomationTextCreatePanel.";
                textEntity.ArrowD = (float)Application.Parameters.GetDouble(ar + pipeName + aq, (float)1.5);

                string @as = "Lead";
                string at = "CmdPanel.Facility.RouteInfomationTextCreatePanel.";
                // The lead type is keyed by infomationText rather than pipeName, for example the
                // key ending "RoundDuctLead", and defaults to Side.
                textEntity.DuctLead = Application.Parameters.GetEnum(at + infomationText + @as, RouteInfomationText.DuctLeadType.Side);
                textEntity.SetRouteLink(0, linkID);
                textEntity.Normal = Point.ZVector;

                // Placement is LeftBottom in both cases. Duct and ElDuct texts also use a
                // LeftBottom base alignment, and all other texts center on the base.
                if (infomationText != "Duct" && infomationText != "ElDuct")
                {
                    textEntity.Placement = ValleLia.Drawing.Text.Alignment.LeftBottom;
                    textEntity.BaseAlignment = ValleLia.Drawing.Text.Alignment.Center;

                }
                else
                {
                    textEntity.Placement = ValleLia.Drawing.Text.Alignment.LeftBottom;
                    textEntity.BaseAlignment = ValleLia.Drawing.Text.Alignment.LeftBottom;
                }

                // テキストが線上の表示範囲に収まらない場合は削除する
                if (!textEntity.IsOnLineTextArea(viewport, drawnViewLine))
                {
                    // Text that does not fit is deleted, except for a rect duct. A rect duct's
                    // text is deleted only when the cut length is known and positive and half of
                    // it exceeds the drawn line. For example, a piece length of 1820 with an 800
                    // line gives 910 > 800, so the text is deleted; with a 1000 line it is kept.
                    bool deleteText = true;
                    // 角ダクトは、線の長さがピース長さの50%未満の場合のみ削除する
                    if (facilyEntity2 != null && facilyEntity2.IsRectDuct())
                    {
                        deleteText = false;
                        PartsSubSet subset = facilyEntity2.GetPartsSubSet();
                        if (subset != null && subset.Pipes[0].IsGetCutLength())
                        {
                            // 通常ピース長さ寸法。
                            double ductLength = subset.Pipes[0].GetDuctCutLength(0, 0);
                            if (facilyEntity2.get_ChainedItem(1) != null && facilyEntity2.get_ChainedItem(1).Size != null)
                            {
                                // The subset may adjust the base cut length for the size of
                                // chained item 1, and the adjusted value drives the 50% test.
                                ductLength = subset.GetDuctCutLength(facilyEntity2.get_ChainedItem(1).Size, ductLength);
                            }
                            if (ductLength > 0)
                            {
                                if (ductLength * 0.5 > drawnViewLine.Length())
                                {
                                    deleteText = true;
                                }
                            }
                        }
                    }
                    if (deleteText)
                    {
                        // The text is unlinked before it is deleted, and the caller receives null.
                        textEntity.ClearLinkageItem();
                        textEntity.Delete();
                        textEntity = null;
                    }
                }

                GC.KeepAlive(this);
                return textEntity;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 戻り値:上下移動値
        /// </summary>
        private double GetPlanHeight()
        {
            // Without the up/down panel the result is 0, not the base height.
            if (updnPanel == null)
            {
                return 0;
            }
            double updnvalue = updnPanel.UpDownFlag;
            // Height = planBaseHeight + Pitch × UpDownFlag. For example, base 2500, pitch 100 and
            // flag -2 give 2300.
            double vtmp = updnPanel.Pitch * updnvalue;
            double newHeight = this.planBaseHeight + vtmp;
            GC.KeepAlive(this);
            return newHeight;
        }

        /// <summary>
        /// 配管属性パネルを開いたときの高さを保持
        /// </summary>
        private void SetPlanBaseHeight()
        {
            if (this.updnPanel != null)
            {
                double updnvalue = this.updnPanel.UpDownFlag;
                // This is the inverse of GetPlanHeight: base = panel height − Pitch × flag. For
                // example, height 2300, pitch 100 and flag -2 give 2500, so GetPlanHeight returns
                // that panel height while pitch and flag stay unchanged. Without updnPanel the
                // stored base is left as it was.
                this.planBaseHeight = this.settingPanel.Height - this.updnPanel.Pitch * updnvalue;
                GC.KeepAlive(this);
            }
        }
    }
    #endregion
}
