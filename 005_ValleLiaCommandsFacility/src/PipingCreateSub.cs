/*
 * Builds, for a piping-creation command, the list of part paths that can be offered when a joint's
 * shape type is changed. GetChangeJoints resolves the parent parts subset and its type-change
 * joints. For each joint it asks GetShapeTypeJointList for the shape codes allowed by
 * changeShapeType and the current flags. It then reshapes that list through AddScurveAndHopper,
 * GetRectDuctJointList or ReplaceCubeCylinderBumpHopper, deduplicates it across joints and tags
 * each path with its subset joint ID. Every step reads shared instance fields such as
 * changeShapePath, changeShapeType, connectID, materialMode and the route flags, so these must be
 * set before the call. Smaller helpers map a joint mark to an image key, encode a default
 * selection index and store the saddle flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 配管作成
    /// </summary>
    public partial class PipingCreate
    {
        /// <summary>
        /// 指定同径部品生成用同径継手リスト
        /// </summary>
        private List<string> GetChangeJoints(string changeShapeType, ref List<PartsSubSetJoint> changeJoints)
        {
            // Filled through ref by GetTypeChangeJoints and read in parallel with changeJoints, so
            // index i of both lists refers to the same joint; 0 there means the joint has no
            // matching subset joint.
            List<uint> partsSubSetJoints = null;
            if (!string.IsNullOrEmpty(changeShapeType))
            {
                // Shape type "J" skips all the work below and falls through to the final null
                // return, so it gets no candidates.
                if (changeShapeType != "J")
                {
                    string partsFolder1 = changeShapePath;
                    var PartsFolder1 = base.CachePartsSheets.GetPartsFolder(partsFolder1);
                    if (PartsFolder1 != null)
                    {
                        // When the folder at changeShapePath has the property "動作タイプ" equal to
                        // "Spot", no candidates are built and null is returned.
                        if (PartsFolder1.GetPropertyValue("動作タイプ") == "Spot")
                        {
                            // GC.KeepAlive keeps this instance reachable up to each return point;
                            // the same call comes before every return in this file.
                            GC.KeepAlive(this);
                            return null;
                        }
                    }

                    // The subset given by changeSubsetID is preferred; the panel's subset is only
                    // a fallback, and when neither resolves the method returns null without
                    // touching changeJoints.
                    var parentSubSet = this.FindEntity(this.changeSubsetID) as PartsSubSet;
                    if (parentSubSet == null)
                    {
                        parentSubSet = this.FindEntity(this.panel.PartsSubSetID) as PartsSubSet;
                        if (parentSubSet == null)
                        {
                            GC.KeepAlive(this);
                            return null;
                        }
                    }
                    // The size of the parent subset drives all the category checks below (circle
                    // duct, duct, rect metal duct, el, pipe type).
                    var size = GetSize(parentSubSet);
                    partsSubSetJoints = null;
                    // With materialMode 0 the panel subset ID and noPanelSubsetID are passed on;
                    // in any other mode both IDs are passed as 0.
                    if (materialMode == 0)
                    {
                        var _noPanelSubsetID = noPanelSubsetID;
                        // changeJoints is written back to the caller through ref, so the caller
                        // sees the joints even when no path list is produced.
                        changeJoints = GetTypeChangeJoints(parentSubSet, panel.PartsSubSetID, _noPanelSubsetID,
                                changeChainedItems, panel.Size1, ref partsSubSetJoints);
                    }
                    else
                    {
                        changeJoints = GetTypeChangeJoints(parentSubSet, 0, 0, changeChainedItems,
                                panel.Size1, ref partsSubSetJoints);
                    }

                    if (changeJoints != null && changeJoints.Count > 0)
                    {
                        // result is reset for each joint, so a branch that assigns nothing leaves
                        // it null and only the fallback below can fill it.
                        List<string> result = null;
                        var joints = new List<string>();
                        var jointPaths = new List<string>();

                        for (int i = 0; i < changeJoints.Count; i++)
                        {
                            if (partsSubSetJoints[i] == 0)
                            {
                                //対応継手無し
                                continue;
                            }

                            result = null;
                            // isBookMark becomes false only when no shape-type branch matched, and
                            // it then blocks the fallback that offers changeShapePath itself.
                            bool isBookMark = true;
                            
                            // The exact L-90 and L-45 checks must stay ahead of the generic
                            // StartsWith("L") branch, or these two would get the generic list.
                            if (changeShapeType == "L-90")
                            {
                                // A vertical change only offers elbow shapes; a horizontal one
                                // also allows the 90-degree tee and cross.
                                if (changeVertical)
                                {
                                    result = GetShapeTypeJointList(changeJoints[i].Language,
                                        changeJoints[i].GetJointGroup(),
                                        changeShapeType, new string[] { "L", "L-90" });
                                }
                                else
                                {
                                    result = GetShapeTypeJointList(changeJoints[i].Language,
                                        changeJoints[i].GetJointGroup(),
                                        changeShapeType, new string[] { "L", "L-90", "T-90", "X-90" });
                                }

                                // S-curve and hopper entries, when enabled, are put in front of
                                // the elbow list.
                                AddScurveAndHopper(changeJoints[i].Language, changeJoints[i].GetJointGroup(), ref result);
                            }
                            else if (changeShapeType == "L-45")
                            {
                                if (changeVertical)
                                {
                                    result = GetShapeTypeJointList(changeJoints[i].Language,
                                        changeJoints[i].GetJointGroup(),
                                        changeShapeType, new string[] { "L", "L-45" });
                                }
                                else
                                {
                                    result = GetShapeTypeJointList(changeJoints[i].Language,
                                        changeJoints[i].GetJointGroup(),
                                        changeShapeType, new string[] { "L", "L-45", "T-45" });
                                }
                                AddScurveAndHopper(changeJoints[i].Language, changeJoints[i].GetJointGroup(), ref result);
                            }
                            else if (changeShapeType == "T-90")
                            {
                                // A vertical tee change only offers "B". For circle-duct sizes no
                                // branch runs, so result stays null here.
                                if (changeVertical)
                                {
                                    result = GetShapeTypeJointList(changeJoints[i].Language,
                                        changeJoints[i].GetJointGroup(),
                                        changeShapeType, new string[] { "B" });
                                }
                                else if (!size.IsCircleDuctCategory())
                                {
                                    // A duct size with a connection gets the T/B list; rect metal
                                    // ducts then have that list replaced wholesale by fixed folder
                                    // IDs in GetRectDuctJointList.
                                    if (size.IsDuctCategory() && connectID != 0)
                                    {
                                        result = GetShapeTypeJointList(changeJoints[i].Language,
                                            changeJoints[i].GetJointGroup(),
                                            changeShapeType, new string[] { "T", "B", "B-90", "T-90" });

                                        if (size.IsRectMetalDuctCategory())
                                        {
                                            result = GetRectDuctJointList(result);
                                        }
                                    }
                                    else if (elAddRoute)
                                    {
                                        result = GetShapeTypeJointList(changeJoints[i].Language,
                                            changeJoints[i].GetJointGroup(),
                                            changeShapeType, new string[] { "B", "B-90", "T-90", "X-90" });
                                    }
                                    else
                                    {
                                        result = GetShapeTypeJointList(changeJoints[i].Language,
                                            changeJoints[i].GetJointGroup(),
                                            changeShapeType, new string[] { "B", "B-90", "T", "T-90", "X-90" });
                                    }
                                    // Removes or adds a cube/cylinder/bump/hopper entry in place;
                                    // it does nothing unless the size is a duct, connectID is
                                    // nonzero and result has entries.
                                    ReplaceCubeCylinderBumpHopper(size, connectID, result);
                                }
                            }
                            else if (changeShapeType == "T-45")
                            {
                                if (changeVertical)
                                {
                                    result = GetShapeTypeJointList(changeJoints[i].Language,
                                        changeJoints[i].GetJointGroup(),
                                        changeShapeType, new string[] { "B" });
                                }
                                else if (!size.IsCircleDuctCategory())
                                {
                                    if (size.IsDuctCategory() && connectID != 0)
                                    {
                                        result = GetShapeTypeJointList(changeJoints[i].Language,
                                            changeJoints[i].GetJointGroup(),
                                            changeShapeType, new string[] { "T", "B", "B-45", "T-45" });

                                        if (size.IsRectMetalDuctCategory())
                                        {
                                            result = GetRectDuctJointList(result);
                                        }
                                    }
                                    else if (elAddRoute)
                                    {
                                        result = GetShapeTypeJointList(changeJoints[i].Language,
                                            changeJoints[i].GetJointGroup(),
                                            changeShapeType, new string[] { "T", "B", "T-45", "X-45" });
                                    }
                                    else
                                    {
                                        result = GetShapeTypeJointList(changeJoints[i].Language,
                                            changeJoints[i].GetJointGroup(),
                                            changeShapeType, new string[] { "T", "B", "B-45", "T-45", "X-45" });
                                    }
                                    ReplaceCubeCylinderBumpHopper(size, connectID, result);
                                }
                            }
                            else if (changeShapeType == "B-90")
                            {
                                // The B-90 branches pass "T-90" as the shape base except in the
                                // duct case, which uses changeShapeType itself.
                                if (changeVertical)
                                {
                                    result = GetShapeTypeJointList(changeJoints[i].Language,
                                        changeJoints[i].GetJointGroup(),
                                        "T-90", new string[] { "B" });
                                }
                                else if (!size.IsCircleDuctCategory())
                                {
                                    if (size.IsDuctCategory())
                                    {
                                        result = GetShapeTypeJointList(changeJoints[i].Language,
                                            changeJoints[i].GetJointGroup(),
                                            changeShapeType, new string[] { "T-90", "T", "B", "B-90" });

                                        if (size.IsRectMetalDuctCategory())
                                        {
                                            result = GetRectDuctJointList(result);
                                        }
                                    }
                                    else if (elAddRoute)
                                    {
                                        result = GetShapeTypeJointList(changeJoints[i].Language,
                                            changeJoints[i].GetJointGroup(),
                                            "T-90", new string[] { "T", "B", "T-90" });
                                    }
                                    else
                                    {
                                        result = GetShapeTypeJointList(changeJoints[i].Language,
                                            changeJoints[i].GetJointGroup(),
                                            "T-90", new string[] { "T", "B", "B-90", "T-90" });
                                    }
                                    ReplaceCubeCylinderBumpHopper(size, connectID, result);
                                }
                            }
                            else if (changeShapeType == "B-45")
                            {
                                if (changeVertical)
                                {
                                    result = GetShapeTypeJointList(changeJoints[i].Language,
                                        changeJoints[i].GetJointGroup(),
                                        "T-45", new string[] { "B" });
                                }
                                else if (!size.IsCircleDuctCategory())
                                {
                                    if (size.IsDuctCategory())
                                    {
                                        result = GetShapeTypeJointList(changeJoints[i].Language,
                                            changeJoints[i].GetJointGroup(),
                                            changeShapeType, new string[] { "T", "B", "B-45" });

                                        if (size.IsRectMetalDuctCategory())
                                        {
                                            // If the B-45 lookup finds nothing, a second lookup
                                            // with an empty base and T/B gives
                                            // GetRectDuctJointList at least one path to take the
                                            // sheet ID from.
                                            if (result == null || result.Count == 0)
                                            {
                                                result = GetShapeTypeJointList(changeJoints[i].Language,
                                                    changeJoints[i].GetJointGroup(),
                                                    "", new string[] { "T", "B" });
                                            }

                                            result = GetRectDuctJointList(result);
                                        }
                                    }
                                    else if (elAddRoute)
                                    {
                                        result = GetShapeTypeJointList(changeJoints[i].Language,
                                            changeJoints[i].GetJointGroup(),
                                            "T-45", new string[] { "T", "B" });
                                    }
                                    else
                                    {
                                        result = GetShapeTypeJointList(changeJoints[i].Language,
                                            changeJoints[i].GetJointGroup(),
                                            changeShapeType, new string[] { "T", "B", "B-45" });
                                    }
                                    ReplaceCubeCylinderBumpHopper(size, connectID, result);
                                }
                            }
                            else if (changeShapeType == "S")
                            {
                                // Shape type "S" yields nothing when changeShapePath is the
                                // cardboard rect flange folder or the cardboard rect polygon
                                // hopper folder; the fallback below may still offer
                                // changeShapePath itself.
                                string partsFolder = changeShapePath;
                                if (!Tools.PartsID.GetDuctCardboardRectFlangePartsID().IsEqualFolder_Original(new Tools.PartsID(partsFolder)))
                                {
                                    partsFolder = changeShapePath;
                                    if (!Tools.PartsID.GetDuctCardboardRectPolygonHopperPartsID().IsEqualFolder_Original(new Tools.PartsID(partsFolder)))
                                    {
                                        result = GetShapeTypeJointList(changeJoints[i].Language,
                                            changeJoints[i].GetJointGroup(),
                                            changeShapeType, new string[] { "S", "T-90", "T-45", "X-90" });
                                    }
                                }
                            }
                            else if (changeShapeType == "X-90")
                            {
                                result = GetShapeTypeJointList(changeJoints[i].Language,
                                    changeJoints[i].GetJointGroup(),
                                    changeShapeType, new string[] { "X", "X-90" });
                            }
                            else if (changeShapeType == "X-45")
                            {
                                result = GetShapeTypeJointList(changeJoints[i].Language,
                                    changeJoints[i].GetJointGroup(),
                                    changeShapeType, new string[] { "X", "X-45" });
                            }
                            //S(H)定尺桝
                            else if (changeShapeType == "S(H)")
                            {
                                //定尺桝
                                result = GetShapeTypeJointList(changeJoints[i].Language,
                                     changeJoints[i].GetJointGroup(),
                                     changeShapeType, new string[] { "S(H)", "S" });
                                // When addScurveAndHopperToElbow is set, the 90-degree elbows are
                                // appended after the S(H)/S entries.
                                if (addScurveAndHopperToElbow)
                                {
                                    //L字エルボ
                                    result.AddRange(GetShapeTypeJointList(changeJoints[i].Language,
                                        changeJoints[i].GetJointGroup(),
                                        "L-90", new string[] { "L", "L-90" }));
                                }
                            }
                            else if (changeShapeType.StartsWith("L"))
                            {
                                // Reached by every other shape type starting with "L", since L-90
                                // and L-45 are caught above. El-category sizes look up with an
                                // empty shape base.
                                if (size.IsElCategory())
                                {
                                    result = GetShapeTypeJointList(changeJoints[i].Language,
                                        changeJoints[i].GetJointGroup(),
                                        "", new string[] { changeShapeType, "L" });
                                }
                                else
                                {
                                    result = GetShapeTypeJointList(changeJoints[i].Language,
                                        changeJoints[i].GetJointGroup(),
                                        changeShapeType, new string[] { changeShapeType, "L" });
                                }
                                AddScurveAndHopper(changeJoints[i].Language, changeJoints[i].GetJointGroup(), ref result);
                            }
                            else if (changeShapeType == "B" ||
                                (changeShapeType.StartsWith("T") && materialMode != 0))
                            {
                                if (changeVertical)
                                {
                                    result = GetShapeTypeJointList(changeJoints[i].Language,
                                        changeJoints[i].GetJointGroup(),
                                        "", new string[] { "B" });
                                }
                                else if (!size.IsCircleDuctCategory())
                                {
                                    if (size.IsDuctCategory() && connectID != 0)
                                    {
                                        result = GetShapeTypeJointList(changeJoints[i].Language,
                                            changeJoints[i].GetJointGroup(),
                                            "", new string[] { "T", "B", "T-90", "B-90", "X", "X-90" });

                                        if (size.IsRectMetalDuctCategory())
                                        {
                                            result = GetRectDuctJointList(result);
                                        }
                                    }
                                    else if (elAddRoute)
                                    {
                                        result = GetShapeTypeJointList(changeJoints[i].Language,
                                            changeJoints[i].GetJointGroup(),
                                            "", new string[] { "T", "B", "T-90", "X", "X-90" });
                                    }
                                    else
                                    {
                                        result = GetShapeTypeJointList(changeJoints[i].Language,
                                            changeJoints[i].GetJointGroup(),
                                            "", new string[] { "T", "B", "T-90", "B-90", "X", "X-90" });
                                    }
                                    ReplaceCubeCylinderBumpHopper(size, connectID, result);
                                }
                            }
                            else if (changeShapeType == "T-90(U)" || changeShapeType == "T-90(D)")
                            {
                                //屋通し
                                result = GetShapeTypeJointList(changeJoints[i].Language,
                                    changeJoints[i].GetJointGroup(),
                                    changeShapeType, new string[] { "T-90(U)", "T-90(D)" });
                            }
                            else if (changeShapeType.StartsWith("T-68"))
                            {
                                result = GetShapeTypeJointList(changeJoints[i].Language,
                                    changeJoints[i].GetJointGroup(),
                                    changeShapeType, new string[] { changeShapeType, "T" });
                            }
                            else if (changeShapeType.StartsWith("X-68"))
                            {
                                result = GetShapeTypeJointList(changeJoints[i].Language,
                                    changeJoints[i].GetJointGroup(),
                                    changeShapeType, new string[] { changeShapeType, "X" });
                            }
                            else if (changeShapeType == "C")
                            {
                                //丸桝
                                AddScurveAndHopper(changeJoints[i].Language, changeJoints[i].GetJointGroup(), ref result);
                            }
                            else
                            {
                                isBookMark = false;
                            }

                            // Fallback: for a duct size, a set changeShapePath that is not a
                            // question-folder parts ID, and a matched shape type, the current
                            // shape path itself becomes the only candidate.
                            if (result == null || result.Count == 0)
                            {
                                if (size.IsDuctCategory() && !string.IsNullOrEmpty(changeShapePath) &&
                                        !Tools.PartsID.IsQuestionFolderPartsID(new Tools.PartsID(changeShapePath)) && isBookMark)
                                {
                                    result = new List<string>();
                                    result.Add(changeShapePath);
                                }
                            }
                            if (result != null && result.Count > 0)
                            {
                                // Deduplicates across all joints: jointPaths holds the raw paths
                                // already taken. A new path is kept and suffixed with its subset
                                // joint ID, for example "P" from a joint whose subset joint is 7
                                // becomes "P|7". A later joint yielding "P" again has it removed,
                                // and j is stepped back.
                                for (int j = 0; j < result.Count; j++)
                                {
                                    if (!jointPaths.Contains(result[j]))
                                    {
                                        jointPaths.Add(result[j]);
                                        result[j] = result[j] + "|" + partsSubSetJoints[i];
                                    }
                                    else
                                    {
                                        result.RemoveAt(j);
                                        j--;
                                    }
                                }
                                joints.AddRange(result);
                            }
                        }
                        // In plan mode with an L shape, entries under the free-angle pipe sheet
                        // are moved to the end of the list, keeping their relative order.
                        if (ValleLia.Application.PlanMode && changeShapeType.StartsWith("L"))
                        {
                            var list = new List<string>();
                            var pathBase = Tools.PartsID.GetFreeAnglePipeSheetPartsID().SheetID;
                            for (int j = 0; j < joints.Count; j++)
                            {
                                if (joints[j].StartsWith(pathBase))
                                {
                                    list.Add(joints[j]);
                                    joints.RemoveAt(j);
                                    j--;
                                }
                            }
                            if (list.Count > 0)
                            {
                                joints.AddRange(list);
                            }
                        }

                        GC.KeepAlive(this);

                        return joints;
                    }
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 指定Ｓ字配管部品、定尺桝生成
        /// </summary>
        private void AddScurveAndHopper(Tools.SpotPartsTreeLanguage language,
                                        Databases.PartsJointGroup jointGroup, ref List<string> joints)
        {
            // With a null joint group the list passed in is left unchanged.
            if (jointGroup != null)
            {
                var connectFacility = FindEntity(connectID);

                List<string> scurveAndHoppers = null;
                // addScurveAndHopper takes precedence over addHopperOnly: the first asks for S(H)
                // and S, the second for S only.
                if (addScurveAndHopper)
                {
                    scurveAndHoppers = GetShapeTypeJointList(language,
                        jointGroup,
                        "", new string[] { "S(H)", "S" });
                }
                else if (addHopperOnly)
                {
                    scurveAndHoppers = GetShapeTypeJointList(language,
                        jointGroup,
                        "", new string[] { "S" });
                }

                if (scurveAndHoppers != null && scurveAndHoppers.Count > 0)
                {
                    // Cardboard rect flange, cardboard rect polygon hopper and cardboard collar
                    // folders are dropped; after each removal j is stepped back so the shifted
                    // element is not skipped.
                    for (int j = 0; j < scurveAndHoppers.Count; j++)
                    {
                        if (ValleLia.Tools.PartsID.GetDuctCardboardRectFlangePartsID()
                            .IsEqualFolder_Original(new Tools.PartsID(scurveAndHoppers[j])))
                        {
                            scurveAndHoppers.RemoveAt(j);
                            j--;
                        }
                        else if (ValleLia.Tools.PartsID.GetDuctCardboardRectPolygonHopperPartsID()
                                .IsEqualFolder_Original(new Tools.PartsID(scurveAndHoppers[j])))
                        {
                            scurveAndHoppers.RemoveAt(j);
                            j--;
                        }
                        else if (ValleLia.Tools.PartsID.GetDuctCardboardCollarPartsID()
                            .IsEqualFolder_Original(new Tools.PartsID(scurveAndHoppers[j])))
                        {
                            scurveAndHoppers.RemoveAt(j);
                            j--;
                        }
                    }

                    // The existing entries go after the S-curve/hopper entries, and joints is
                    // replaced by the combined list. This happens whenever the lookup returned
                    // entries, even if the filter removed all of them.
                    if (joints != null && joints.Count > 0)
                    {
                        scurveAndHoppers.AddRange(joints);
                    }
                    joints = scurveAndHoppers;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 形状種地のパーツ名一覧取得
        /// </summary>
        private List<string> GetShapeTypeJointList(ValleLia.Tools.SpotPartsTreeLanguage language,
            ValleLia.Databases.PartsJointGroup partsGroup, string shapeBase, params string[] shape)
        {
            // The lookup itself is delegated to PartsSubSet.GetShapeTypeJointList with the cached
            // parts sheets; language is used only for the free-angle additions below.
            var jointList = PartsSubSet.GetShapeTypeJointList(CachePartsSheets, partsGroup, shapeBase, shape);
            // In plan mode with materialMode 0, any shape code starting with "L" adds the
            // free-angle elbow folder and the free-angle T folder with "+104" appended, each only
            // if absent. The break makes this happen once per call, however many L codes are
            // given.
            if (Application.PlanMode && materialMode == 0)
            {
                //配管材料表なら
                for (int i = 0; i < shape.Length; i++)
                {
                    if (shape[i].StartsWith("L"))
                    {
                        //自由角配管
                        var path = Tools.PartsID.GetFreeAnglePipeElbowFolderPartsID(language).FolderFullID;
                        if (!jointList.Contains(path))
                        {
                            jointList.Add(path);
                        }
                        path = Tools.PartsID.GetFreeAnglePipeTFolderPartsID(language).FolderFullID + "+" +
                                    "104";
                        if (!jointList.Contains(path))
                        {
                            jointList.Add(path);
                        }
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
            return jointList;
        }

        /// <summary>
        /// 角型ダクト板金部品の場合に例外部品を排除する
        /// </summary>
        private List<string> GetRectDuctJointList(List<string> joints)
        {
            // The returned list is not a filtered copy of joints. When a rule applies it is
            // rebuilt as one path per fixed folder ID on the sheet of a known path.
            string[] idParts;

            // The sheet comes from changeShapePath or, if that parts ID is empty, from the first
            // joint whose parts ID is not empty; when neither gives one, joints is returned as it
            // is.
            Tools.PartsID partsID = new Tools.PartsID(changeShapePath);
            if (joints != null && joints.Count > 0)
            {
                for (int i = 0; i < joints.Count && partsID.IsEmpty(); i++)
                {
                    partsID = new Tools.PartsID(joints[i]);
                }
            }
            if (partsID.IsEmpty())
            {
                GC.KeepAlive(this);
                return joints;
            }

            // B-prefixed shape types use the duct list directly; types containing "90" get one
            // more folder ID than others, for example "B-45" yields four paths and "B-90" five.
            if (changeShapeType.StartsWith("B"))
            {
                //ダクト部品
                if (changeShapeType.Contains("90"))
                {
                    idParts = new string[] { "101", "109", "111", "117", "114" };
                }
                else
                {
                    idParts = new string[] { "101", "109", "111", "114" };
                }
            }
            else
            {
                // For other shape types the folder at changeShapePath decides between the branch
                // set and the separator set. A missing folder, or an entity type that is neither,
                // returns joints unchanged.
                var partsFolder = changeShapePath;
                var PartsFolder = base.CachePartsSheets.GetPartsFolder(partsFolder);
                if (PartsFolder == null)
                {
                    GC.KeepAlive(this);
                    return joints;
                }
                if (FacilityEntity.IsBranch(PartsFolder.EntityTypeName))
                {
                    //分岐
                    if (changeShapeType.Contains("90"))
                    {
                        idParts = new string[] { "101", "109", "111", "117", "114" };
                    }
                    else
                    {
                        idParts = new string[] { "101", "109", "111", "114" };
                    }
                }
                else if (FacilityEntity.IsSeparater(PartsFolder.EntityTypeName))
                {
                    //締切
                    if (changeShapeType.Contains("90"))
                    {
                        idParts = new string[] { "102", "116" };
                    }
                    else
                    {
                        idParts = new string[] { "102" };
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return joints;
                }
            }
            var list = new List<string>();
            if (idParts != null && idParts.Length > 0)
            {
                // partsID is mutated on each pass; FolderFullID is read right after each FolderID
                // change, so every entry holds a different folder on the same sheet.
                for (int i = 0; i < idParts.Length; i++)
                {
                    partsID.FolderID = idParts[i];
                    list.Add(partsID.FolderFullID);
                }

                GC.KeepAlive(this);
                return list;
            }
            GC.KeepAlive(this);
            return joints;
        }

        /// <summary>
        /// グリップで追加される要素のバンプ、ハクマ口、キューブ継手を配管継手に置き換え
        /// </summary>
        private void ReplaceCubeCylinderBumpHopper(ValleLia.Entities.FacilityItems.Size size, uint connectID, List<string> joints)
        {
            // Works on the list in place, so the caller's result reference sees the change. The
            // connectID parameter is checked here, but GetChangeJointPath reads the field; callers
            // pass the field, so both agree.
            if (size != null && size.IsDuctCategory() && connectID != 0 && joints != null && joints.Count > 0)
            {
                // Pipe-type sizes get the cube/cylinder/bump/hopper joint of the connected
                // facility appended; other sizes instead lose such an entry from the list.
                if (size.IsPipeType())
                {
                    var jointPath = GetChangeJointPath();
                    if (!string.IsNullOrEmpty(jointPath))
                    {
                        joints.Add(jointPath);
                    }
                }
                else
                {
                    // Setting i to joints.Count ends the loop, so at most the first matching entry
                    // is removed.
                    for (int i = 0; i < joints.Count; i++)
                    {
                        var partsFolder = CachePartsSheets.GetPartsFolder(joints[i]);
                        if (partsFolder != null)
                        {
                            if (FacilityEntity.IsCubeCylinderBumpHopper(partsFolder.EntityTypeName))
                            {
                                joints.RemoveAt(i);
                                i = joints.Count;
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管継手自動変更のために配管継手の部品パスを取得(分岐要素からのの配管継手取得で接続部品のキューブ継手を配管継手に変更のため)
        /// </summary>
        private string GetChangeJointPath()
        {
            // Follows connectID to a FacilityEntity, then to its container node and that node's
            // parts subset. It returns the full folder ID of the first folder, across the subset's
            // type-change joints, whose entity type is cube/cylinder/bump/hopper, or null when any
            // link is missing or nothing matches.
            string jointPath = null;
            FacilityEntity facility = null;
            var entity = FindEntity(connectID);
            if (entity != null)
            {
                facility = entity as FacilityEntity;
            }
            if (facility != null)
            {
                var container = facility.GetContainerNode();
                if (container != null)
                {
                    var partsSubSet = FindEntity(container.PartsSubSetID) as PartsSubSet;
                    if (partsSubSet != null)
                    {
                        var joints = partsSubSet.GetTypeChangeJoints();
                        if (joints != null && joints.Count > 0)
                        {
                            for (int i = 0; i < joints.Count; i++)
                            {
                                // GetPartsFolders is called with true, and folders are scanned in
                                // joint order then folder order, so the earliest match wins.
                                var folders = joints[i].GetPartsFolders(true);
                                if (folders != null && folders.Count > 0)
                                {
                                    foreach (var folder in folders)
                                    {
                                        if (FacilityEntity.IsCubeCylinderBumpHopper(folder.EntityTypeName))
                                        {
                                            jointPath = folder.FolderFullID;
                                            GC.KeepAlive(this);
                                            return jointPath;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return jointPath;
        }

        /// <summary>
        /// Maps the five known joint mark subtypes to image key names. Any other value, including
        /// null, is returned unchanged, so callers get the mark text itself as the key.
        /// </summary>
        private string GetJointMarkSubSetToImageKey(string jointMarkSub)
        {
            switch (jointMarkSub)
            {
                case "一般":
                    GC.KeepAlive(this);
                    return "PipingCreateButtonImageGeneral";
                case "排水":
                    GC.KeepAlive(this);
                    return "PipingCreateButtonImageDrainage";
                case "排水2":
                    GC.KeepAlive(this);
                    return "PipingCreateButtonImageDrainage2";
                case "排水3":
                    GC.KeepAlive(this);
                    return "PipingCreateButtonImageDrainage3";
                case "汚水":
                    GC.KeepAlive(this);
                    return "PipingCreateButtonImageSoilWater";
                default:
                    return jointMarkSub;
            }
        }

        /// <summary>
        /// 初期種地選択のインデックス
        /// </summary>
        private int GetDefTypeIndex(List<PartsSubSetJoint> changeJoints, string strJoint, string strType)
        {
            // Only types containing "L" are handled; every "L" becomes "T", for example "L-90"
            // becomes "T-90". The type node index is then looked up in each change joint.
            if (changeJoints != null &&
                !string.IsNullOrEmpty(strJoint) && !string.IsNullOrEmpty(strType) && strType.Contains("L"))
            {
                var strT = strType.Replace("L", "T");
                var partsID = new Tools.PartsID(strJoint);
                for (int i = 0; i < changeJoints.Count; i++)
                {
                    var index = changeJoints[i].GetPartsSubSetJointTypeNodeIndex(partsID, strT);
                    if (index >= 0)
                    {
                        GC.KeepAlive(this);
                        // Encodes the joint position and the node index in one int, for example
                        // joint 2 with node index 3 gives 203. The two parts stay separable only
                        // while the node index is below 100, and -1 means no match or an input was
                        // rejected.
                        return i * 100 + index;
                    }
                }
            }
            GC.KeepAlive(this);
            return -1;
        }

        /// <summary>
        /// くさびUの有無
        /// </summary>
        private void SetUseSaddle(uint id)
        {
            // Stores the result of GetSaddleFlag for the given ID in useSaddle, overwriting any
            // earlier value.
            this.useSaddle = GetSaddleFlag(id);
        }
    }
}
