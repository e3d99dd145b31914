/*
 * Implements the context-menu and insulation handling of the piping creation command. It maps an
 * entity type name to the parameter group that the second context panel shows. It filters joint
 * candidates against the current connection sizes and checks caps. It turns a context panel
 * selection into a saved shape path, shape type and joint settings. It sets the insulation
 * attribute on routes and containers around a new node, and it records which routes each chosen
 * cable runs through. The methods share the command's change* fields, the ducts' saved type-path
 * store and the backup and destination info objects, so each method reads what earlier steps left
 * there.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Commands.Parts;
using ValleLia.Primitives;

namespace ValleLia.Commands.Facility
{
    public partial class PipingCreate : FacilityCommand
    {
        #region コンテキスト
        /// <summary>
        /// Maps an entity type name to the parameter group the second context panel should show.
        /// Each check returns as soon as it matches, so the order of the checks decides the result
        /// for any name that satisfies more than one test. Names that match nothing get None.
        /// </summary>
        PipingCreateContextPanel2.ParamTypeFlags GetContextParamType(string entityTypeName, SettingsProvider data)
        {
            // Silent elbows are tested before the general elbow check, so they get their own
            // group.
            if (FacilityEntity.IsSilentElbow(entityTypeName))
            {
                return PipingCreateContextPanel2.ParamTypeFlags.SilentElbow;
            }

            if (FacilityEntity.IsElbow(entityTypeName) || FacilityEntity.IsSeparater(entityTypeName))
            {
                return PipingCreateContextPanel2.ParamTypeFlags.Curvature;
            }

            if (FacilityEntity.IsSeparater3(entityTypeName))
            {
                return PipingCreateContextPanel2.ParamTypeFlags.Separater3;
            }

            if (FacilityEntity.IsSeparater2(entityTypeName))
            {
                return PipingCreateContextPanel2.ParamTypeFlags.Separater2;
            }

            if (FacilityEntity.IsHopper(entityTypeName))
            {
                return PipingCreateContextPanel2.ParamTypeFlags.Hopper;
            }

            if (FacilityEntity.IsCubeCylinderHopper(entityTypeName))
            {
                return PipingCreateContextPanel2.ParamTypeFlags.CubeCylinderHopper;
            }

            if (FacilityEntity.IsScurve(entityTypeName))
            {
                return PipingCreateContextPanel2.ParamTypeFlags.Scurve;
            }

            if (FacilityEntity.IsScurve2(entityTypeName))
            {
                return PipingCreateContextPanel2.ParamTypeFlags.Scurve2;
            }

            if (FacilityEntity.IsBumpHopper(entityTypeName) || FacilityEntity.IsCubeCylinderBumpHopper(entityTypeName))
            {
                return PipingCreateContextPanel2.ParamTypeFlags.BumpeHopper;
            }

            if (FacilityEntity.IsBranch(entityTypeName) || FacilityEntity.IsSplitter(entityTypeName))
            {
                return PipingCreateContextPanel2.ParamTypeFlags.Branch;
            }

            if (FacilityEntity.IsBranch3(entityTypeName))
            {
                return PipingCreateContextPanel2.ParamTypeFlags.Branch3;
            }

            // This test looks at the path of the part being changed, not at the entity type name.
            // It comes after the branch checks above and before the Branch2 check, so a T-collar
            // part shows the Height group even where later checks would also match.
            var keyPath = changeShapePath;
            if (PartsID.GetDuctTCollarFolderPartsID().IsEqualFolder(new PartsID(keyPath)))
            {
                return PipingCreateContextPanel2.ParamTypeFlags.Height;
            }

            // The saved ElbowType2 setting picks the variant. It defaults to "RR" when data is
            // null or has no such key, so only an explicit "SR" yields Branch2_SR.
            if (FacilityEntity.IsBranch2(entityTypeName))
            {
                var elbowType2 = "RR";
                if (data != null && data.ContainsKey("ElbowType2"))
                {
                    elbowType2 = data["ElbowType2"];
                }
                return elbowType2 == "SR" ? PipingCreateContextPanel2.ParamTypeFlags.Branch2_SR : PipingCreateContextPanel2.ParamTypeFlags.Branch2;
            }

            if (FacilityEntity.IsCircleElbow(entityTypeName))
            {
                return PipingCreateContextPanel2.ParamTypeFlags.CircleElbow;
            }

            if (FacilityEntity.IsCircleHopper(entityTypeName))
            {
                return PipingCreateContextPanel2.ParamTypeFlags.CircleHopper;
            }

            if (FacilityEntity.IsCardboardRectElbow(entityTypeName))
            {
                return PipingCreateContextPanel2.ParamTypeFlags.CardboardRectElbow;
            }

            if (FacilityEntity.IsCardboardRectHopper(entityTypeName))
            {
                return PipingCreateContextPanel2.ParamTypeFlags.CardboardRectHopper;
            }

            if (FacilityEntity.IsCardboardRectSCurve(entityTypeName))
            {
                return PipingCreateContextPanel2.ParamTypeFlags.CardboardRectScurve;
            }

            if (FacilityEntity.IsCardboardRectBranch(entityTypeName))
            {
                return PipingCreateContextPanel2.ParamTypeFlags.CardboardRectBranch;
            }

            if (FacilityEntity.IsCardboardDuctBox(entityTypeName))
            {
                return PipingCreateContextPanel2.ParamTypeFlags.CardboardBox;
            }

            return PipingCreateContextPanel2.ParamTypeFlags.None;
        }
        /// <summary>
        /// 継手部品候補のうち、接続サイズに合わないものを除外します。
        /// </summary>
        /// <param name="joints">継手部品パス一覧</param>
        private void CheckJointsSize(List<string> joints)
        {
            if (joints != null && exchangeNode != null)
            {
                if (!string.IsNullOrEmpty(changeShapeType))
                {
                    // Only the first character of the current shape type is compared with each
                    // joint's shape type below, for example 'L' for "L-90".
                    char typeCode = changeShapeType.Substring(0, 1)[0];
                    ChainedItems chainedItems = changeChainedItems;
                    if (chainedItems != null && chainedItems.Count > 0)
                    {
                        string currentShapeType = null;
                        string branchPath = null;
                        // Only branchPath is needed here: it receives the shape path already saved
                        // for the current key, and that candidate is exempt from the size check
                        // further down.
                        LoadTypePath(changeSubsetID, changeShapeType, changeShapePath, ref currentShapeType, ref branchPath, new SettingsProvider());

                        PartsID changeShapePathPartsID = new PartsID(changeShapePath);

                        #region コネクタとキットを考慮して、継手部品候補から除外する処理
                        // For this parts sheet family, a candidate survives only if its own family
                        // fits the current part. VL accepts VL or VT. HL accepts HL, HT or NHT. VT
                        // accepts only VT. HT and NHT accept each other. Any other current part
                        // leaves the list untouched.
                        if (changeShapePathPartsID.IsElBusDuctJoinerKyodoKyTecPartsSheet())
                        {
                            for (int i = 0; i < joints.Count; i++)
                            {
                                PartsID itemId = new PartsID();
                                string[] values = joints[i].Split('|');
                                if (values != null && values.Length > 1)
                                {
                                    // An entry with no '|' keeps the empty PartsID, so it is
                                    // judged by the default ID.
                                    itemId = new PartsID(values[0]);
                                }
                                if (changeShapePathPartsID.IsElBusDuctJoinerKyodoKyTecVL())
                                {
                                    if (!itemId.IsElBusDuctJoinerKyodoKyTecVL() && !itemId.IsElBusDuctJoinerKyodoKyTecVT())
                                    {
                                        joints.RemoveAt(i);
                                        i--;
                                    }
                                }
                                else if (changeShapePathPartsID.IsElBusDuctJoinerKyodoKyTecHL())
                                {
                                    if (!itemId.IsElBusDuctJoinerKyodoKyTecHL() && !itemId.IsElBusDuctJoinerKyodoKyTecHT() && !itemId.IsElBusDuctJoinerKyodoKyTecNHT())
                                    {
                                        joints.RemoveAt(i);
                                        i--;
                                    }
                                }
                                else if (changeShapePathPartsID.IsElBusDuctJoinerKyodoKyTecVT())
                                {
                                    if (!itemId.IsElBusDuctJoinerKyodoKyTecVT())
                                    {
                                        joints.RemoveAt(i);
                                        i--;
                                    }
                                }
                                else if ((changeShapePathPartsID.IsElBusDuctJoinerKyodoKyTecHT() ||
                                    changeShapePathPartsID.IsElBusDuctJoinerKyodoKyTecNHT())
                                    )
                                {
                                    if (!itemId.IsElBusDuctJoinerKyodoKyTecHT() && !itemId.IsElBusDuctJoinerKyodoKyTecNHT())
                                    {
                                        joints.RemoveAt(i);
                                        i--;
                                    }
                                }
                            }
                        }
                        #endregion

                        // One joint data object is reused for every candidate. AssemblyPath is set
                        // and UpdateFromParts is called again before each Find.
                        var jointManager = new PartsSubSetJointData(CachePartsSheets);
                        for (var i = 0; i < joints.Count; i++)
                        {
                            string[] values = joints[i].Split('|');
                            // Entries that do not split into at least two fields are left in the
                            // list without a size check.
                            if (values != null && values.Length > 1)
                            {
                                string path = values[0];
                                PartsID retID = new PartsID(path);
                                // Anything from the first '+' on is cut from the path used for the
                                // branch comparison and the assembly lookup. retID keeps the full
                                // string.
                                var subsetIndex = path.IndexOf("+");
                                if (subsetIndex > 0)
                                {
                                    path = path.Substring(0, subsetIndex);
                                }
                                // Free-angle pipe joints and the saved branch path are kept
                                // without a size check.
                                if (!retID.IsFreeAnglePipeJoint())
                                {
                                    if (!path.Equals(branchPath))
                                    {
                                        jointManager.AssemblyPath = path;
                                        jointManager.UpdateFromParts();

                                        double diffScore = 0;
                                        int matchCount = 0;

                                        // Working copy of the connections, so that the
                                        // reverse-direction adjustments below are made on chkItem
                                        // and not on changeChainedItems.
                                        ChainedItems chkItem = new ChainedItems();
                                        chkItem.Copy(changeChainedItems);

                                        // 逆向きにも対応する。
                                        PartsFolder pf = CachePartsSheets.GetPartsFolder(path);
                                        if (pf != null)
                                        {
                                            var jointTypeCode = pf.GetPropertyValue("形状タイプ");

                                            // When the joint's shape family differs from the
                                            // current one, the connection set is reshaped so the
                                            // joint can be matched as if fitted the other way
                                            // round.
                                            if (typeCode != jointTypeCode.Substring(0, 1)[0])
                                            {
                                                // Case of exactly two connections, 1 and 2.
                                                // Connection 3 is added as a clone of 2. For an 'L'
                                                // key, connection 2 is then replaced by a clone of
                                                // 1, giving 1, old 1, old 2.
                                                if (chkItem.ContainsKey(1) && chkItem.ContainsKey(2) && !chkItem.ContainsKey(3))
                                                {
                                                    if (typeCode == 'L')
                                                    {
                                                        ChainedItem newChainedItem = chkItem[(short)2].Clone();
                                                        newChainedItem.No = 3;
                                                        chkItem.Add(newChainedItem);

                                                        ChainedItem coverItem = chkItem[(short)1].Clone();
                                                        coverItem.No = (short)2;
                                                        chkItem.Update(coverItem);
                                                    }
                                                    else
                                                    {
                                                        ChainedItem newChainedItem = chkItem[(short)2].Clone();
                                                        newChainedItem.No = 3;
                                                        chkItem.Add(newChainedItem);
                                                    }

                                                    // An X joint also gets connection 4, a clone of 3
                                                    // with its vector negated, passed through Update.
                                                    if (jointTypeCode.StartsWith("X"))
                                                    {
                                                        ChainedItem newChainedItem = chkItem[3].Clone();
                                                        newChainedItem.No = 4;
                                                        newChainedItem.Vector *= -1.0;

                                                        chkItem.Update(newChainedItem);
                                                    }
                                                }
                                                else if (chkItem.ContainsKey(1) && chkItem.ContainsKey(2) && chkItem.ContainsKey(3) && !chkItem.ContainsKey(4))
                                                {
                                                    if (jointTypeCode.StartsWith("X"))
                                                    {
                                                        var x1 = chkItem[3].Clone();
                                                        x1.No = 4;
                                                        chkItem.Update(x1);
                                                    }
                                                    else if (jointTypeCode.StartsWith("B"))
                                                    {
                                                        if (jointManager.MainSizeCount != 1)
                                                        {
                                                            chkItem[1].Size.Copy(chkItem[3].Size);
                                                        }
                                                        chkItem[2].Size.Copy(chkItem[3].Size);
                                                        chkItem.Remove(3);
                                                    }
                                                }
                                            }
                                        }

                                        var findResult = jointManager.Find(
                                                                Size.GetSizeTable(this.DocumentSettings)
                                                                , chkItem
                                                                , 0
                                                                , ref retID
                                                                , ref diffScore
                                                                , true
                                                                , ref matchCount
                                                        );
                                        // A candidate is removed for any result other than OK,
                                        // except AllSizeWarring. AllSizeWarring keeps the
                                        // candidate only while the original connections are not
                                        // all the same size.
                                        if (findResult !=
                                            PartsSubSetJointData.FindResult.OK)
                                        {
                                            if (findResult != PartsSubSetJointData.FindResult.AllSizeWarring ||
                                                 changeChainedItems.IsAllSameSize(Size.GetSizeTable(this.DocumentSettings))
                                                 )
                                            {
                                                joints.RemoveAt(i);
                                                i--;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        #region キャップ検査用の処理
                        //  接続アタッチが無い場合は、
                        //  キャップやビニールシートであるものとして、継手部品候補を絞る処理
                        PartsSubSet ps = FindEntity(changeSubsetID) as PartsSubSet;
                        if (ps != null && ps.IsElFixSizeBusduct())
                        {
                            joints.Clear();
                        }
                        #endregion
                    }
                }
            }
        }
        /// <summary>
        /// Checks whether the cap part at capPath fits connection 2 of the part being changed. It
        /// returns false when the path is empty or the connection data is missing. In plan mode it
        /// returns true without checking.
        /// </summary>
        private bool CheckCapJointsSize(string capPath)
        {
            if (!string.IsNullOrEmpty(capPath) && changeChainedItems != null && changeChainedItems[2] != null)
            {
                if (ValleLia.Application.PlanMode)
                {
                    return true;   //計画時は継手検査は常にOK
                }

                var jointManager = new PartsSubSetJointData(CachePartsSheets);
                if (jointManager != null)
                {
                    jointManager.AssemblyPath = capPath;
                    jointManager.UpdateFromParts();

                    double diffScore = 0;
                    int matchCount = 0;

                    // A cap has a single connection, so connection 2 is cloned and renumbered as 1
                    // before it is matched.
                    var chainedItems = new ChainedItems();
                    ChainedItem newChainedItem = changeChainedItems[2].Clone();
                    newChainedItem.No = 1;
                    chainedItems.Add(newChainedItem);
                    PartsID retID = new PartsID(capPath);
                    if (jointManager.Find(
                        Size.GetSizeTable(this.DocumentSettings)
                        , chainedItems
                        , 0
                        , ref retID
                        , ref diffScore
                        , true
                        , ref matchCount
                    ) == PartsSubSetJointData.FindResult.OK)
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Applies a shape selected in a context panel to the current key (subset, key type and key
        /// path) and rebuilds the entity. The defflag argument comes in as the caller's default
        /// flag. On return it says whether the key now falls back to its default shape, either
        /// because the selection matches what was saved or because the subset changed. Senders
        /// other than the two panel types return at once, before ResetEntity.
        /// </summary>
        private void ChangeTypePathFromContext(Object sender, ref bool defflag)
        {
            backupTypePathInfo.Enabled = false;
            uint newPartsSubSetID = changeSubsetID;

            if(sender is PipingCreateContextPanel1 panel1)
            {
                // HilightType is "path|subsetID|key|value|key|value...". Fields 2 and 3, 4 and 5
                // and so on become joint settings. For example "P|12|K1|V1" gives shapePath P,
                // subset 12 and {K1: V1}.
                string[] values = null;
                if (!string.IsNullOrEmpty(panel1.HilightType))
                {
                    char[] split = new char[] { '|' };
                    values = panel1.HilightType.Split(split);
                }
                if (values != null && values.Length > 1)
                {
                    shapePath = values[0];
                    newPartsSubSetID = StringConvert.ToUInt32(values[1]);
                    ductJointData = new SettingsProvider();
                    // The pair loop stops at the last complete pair, so a trailing key with no
                    // value is ignored.
                    for (var index = 3; index < values.Length; index += 2)
                    {
                        ductJointData[values[index - 1]] = values[index];
                    }
                }
                reverse = panel1.Reverse;
            }
            else if(sender is PipingCreateContextPanel2 panel2)
            {
                shapePath = null;
                string[] values = null;
                if (!string.IsNullOrEmpty(panel2.HilightType))
                {
                    char[] split = new char[] { '|' };
                    values = panel2.HilightType.Split(split);
                }

                // The second panel puts the path and every field after the subset ID back
                // together, for example "P|12|K1|V1" becomes "P|K1|V1". It is split again below,
                // so both panels end up with the same path and joint settings.
                if (values != null && values.Length > 1)
                {
                    newPartsSubSetID = StringConvert.ToUInt32(values[1]);
                    shapePath = values[0];
                    for (var index = 2; index < values.Length; index++)
                    {
                        shapePath = shapePath + "|" + values[index];
                    }
                }
                reverse = panel2.Reverse;

                // In material mode 2 with no highlighted item, the panel's single type item is
                // used instead.
                if (string.IsNullOrEmpty(shapePath) && materialMode == 2)
                {
                    shapePath = panel2.GetTypeItemSingle();
                }

                ductJointData = new SettingsProvider();
                // Pairs start at index 1 here because the subset ID field has already been
                // removed. With "P|K1|V1", splits[1] is the key and splits[2] is the value.
                if (!string.IsNullOrEmpty(shapePath))
                {
                    char[] split = new char[] { '|' };
                    var splits = shapePath.Split(split);

                    shapePath = splits[0];
                    for (var index = 2; index < splits.Length; index += 2)
                    {
                        ductJointData[splits[index - 1]] = splits[index];
                    }
                }
            }
            else
            {
                return;
            }

            if (!string.IsNullOrEmpty(shapePath))
            {
                // The new-subset flag of the end being edited is cleared first. The start type
                // change info decides which end that is. The flag is set again below only when the
                // subset really changes to the panel's subset.
                var subsetChanged = false;
                if (startTypeChangeInfo.Enabled)
                {
                    e_newSubset = false;
                }
                else
                {
                    s_newSubset = false;
                }

                // Switching to another subset drops the current shape, so ResetEntity runs with
                // every shape field cleared. The chosen values are held in locals and put back
                // afterwards so they can still be saved. The result is not treated as default.
                if (changeSubsetID != newPartsSubSetID)
                {
                    if (newPartsSubSetID == panel.PartsSubSetID)
                    {
                        if (startTypeChangeInfo.Enabled)
                        {
                            e_newSubset = true;
                        }
                        else
                        {
                            s_newSubset = true;
                        }
                    }

                    var backup1 = shapePath;
                    var backup2 = shapeType;
                    var backup3 = ductJointData;
                    shapeType = "";
                    shapePath = "";
                    ductJointData = null;

                    changeShapeType = "";
                    ResetEntity();

                    shapePath = backup1;
                    shapeType = backup2;
                    ductJointData = backup3;
                    defflag = true;
                    subsetChanged = true;
                }
                else if (!defflag)
                {
                    // With the subset unchanged, the selection is compared with what is already
                    // saved for this key. If the type and path are equal and every saved joint key
                    // has the same value in the new data, shapePath becomes the marker "def". Keys
                    // that exist only in the new data are not checked. When nothing is saved,
                    // "def" is set only if the new data is also empty.
                    var preShapeType = "";
                    var preShapePath = "";
                    var preDuctJointData = new SettingsProvider();

                    LoadTypePath(changeSubsetID, changeShapeType, changeShapePath, ref preShapeType, ref preShapePath, preDuctJointData);
                    if (!string.IsNullOrEmpty(preShapeType) && preShapeType == shapeType && !string.IsNullOrEmpty(preShapePath) && preShapePath == shapePath)
                    {
                        if (preDuctJointData.Count > 0)
                        {
                            if (ductJointData != null && ductJointData.Count > 0)
                            {
                                var sameJointData = true;
                                foreach (var currentKey in preDuctJointData.Keys)
                                {
                                    if (ductJointData.ContainsKey(currentKey))
                                    {
                                        if (preDuctJointData.GetString(currentKey, "") != ductJointData.GetString(currentKey, ""))
                                        {
                                            sameJointData = false;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        sameJointData = false;
                                        break;
                                    }
                                }
                                if (sameJointData)
                                {
                                    shapePath = "def";
                                }
                            }
                        }
                        else
                        {
                            if (ductJointData == null || ductJointData.Count == 0)
                            {
                                shapePath = "def";
                            }
                        }
                    }
                }

                // "def" means the key goes back to its default, so all three shape fields are
                // cleared before they are saved.
                if (shapePath == "def")
                {
                    defflag = true;
                    shapeType = "";
                    shapePath = "";
                    ductJointData = null;
                }
                else
                {
                    defflag = subsetChanged;
                    string keyPath = shapePath;
                    // The shape type comes from the parts folder's "形状タイプ" property. If the folder
                    // is not found, the previous shapeType stays.
                    PartsFolder pf = CachePartsSheets.GetPartsFolder(keyPath);
                    if (pf != null)
                    {
                        shapeType = pf.GetPropertyValue("形状タイプ");
                    }
                }

                // The values saved for this key are copied into the backup before SaveTypePath
                // overwrites them. The checks below and other code can then still see the old
                // shape type.
                backupTypePathInfo.Enabled = true;
                backupTypePathInfo.PartsSubSetID = changeSubsetID;
                backupTypePathInfo.KeyType = changeShapeType;
                backupTypePathInfo.KeyPath = changeShapePath;
                backupTypePathInfo.ShapePath = "";
                backupTypePathInfo.ShapeType = "";
                backupTypePathInfo.DuctJointData = new SettingsProvider();
                LoadTypePath(changeSubsetID, changeShapeType, changeShapePath, ref backupTypePathInfo.ShapeType, ref backupTypePathInfo.ShapePath, backupTypePathInfo.DuctJointData);

                SaveTypePath(changeSubsetID, changeShapeType, changeShapePath, shapeType, shapePath, ductJointData);


                // For an L key where the new or the previous shape is of type S, the same choice
                // is also saved under the generic "C" key with an empty path.
                if (changeShapeType.StartsWith("L", StringComparison.CurrentCulture) &&
                    (shapeType.StartsWith("S", StringComparison.CurrentCulture) || backupTypePathInfo.ShapeType.StartsWith("S", StringComparison.CurrentCulture))
                    )
                {
                    if (!backupTypePathInfo.KeyType.StartsWith("L", StringComparison.CurrentCulture))
                    {
                        changeShapeType = "C";
                        changeShapePath = "";
                    }
                    SaveTypePath(changeSubsetID, "C", "", shapeType, shapePath, ductJointData);
                }
                else if (changeShapeType == "C" &&
                    (shapeType.StartsWith("S", StringComparison.CurrentCulture) || backupTypePathInfo.ShapeType.StartsWith("S", StringComparison.CurrentCulture))
                    )
                {
                    // The reverse case: a "C" key choice involving an S shape is saved under L,
                    // L-45 and L-90 for every rectangular metal duct sheet that
                    // GetRectMetalDuctPartsSheets returns for "100".
                    var typeIDs = PartsID.GetRectMetalDuctPartsSheets(new string[] { "100" });
                    if (typeIDs != null)
                    {
                        for (var i = 0; i < typeIDs.Count; i++)
                        {
                            SaveTypePath(changeSubsetID, "L", typeIDs[i].FolderFullID, shapeType, shapePath, ductJointData);
                            SaveTypePath(changeSubsetID, "L-45", typeIDs[i].FolderFullID, shapeType, shapePath, ductJointData);
                            SaveTypePath(changeSubsetID, "L-90", typeIDs[i].FolderFullID, shapeType, shapePath, ductJointData);
                        }
                    }
                }

                // In material mode 1, a B or T key sets the setting panel's target from the new
                // shape. A T shape gives DuctBranch and anything else gives DuctBump. The choice
                // is also stored through the B-type save.
                if (materialMode == 1)
                {
                    if (changeShapeType.StartsWith("B") || changeShapeType.StartsWith("T"))
                    {
                        if (shapeType.StartsWith("T"))
                        {
                            settingPanel.TargetType = PipingCreateSettingPanel.DuctTargetType.DuctBranch;
                        }
                        else
                        {
                            settingPanel.TargetType = PipingCreateSettingPanel.DuctTargetType.DuctBump;
                        }

                        SaveTypePath_RectDuctBType(changeSubsetID, changeShapeType, shapeType, shapePath, ductJointData);
                    }
                }
            }

            // Rebuilt whenever a panel sender was handled, even when no shape path came out of the
            // selection.
            ResetEntity();
        }

        /// <summary>
        /// Rebuilds destinationInfo from the first panel's selected destination string,
        /// "name|path|shapeType|height". Each field is filled only when enough fields are present.
        /// For example "D1|P|S|250" gives height 250.0, while "D1|P" sets only the name. Angle is
        /// always reset to 0, and any other sender leaves the info disabled.
        /// </summary>
        private void ChangeDestinationFromContext(Object sender)
        {
            destinationInfo.Enabled = false;
            destinationInfo.Name = "";
            destinationInfo.Path = "";
            destinationInfo.ShapeType = "";
            destinationInfo.Height = 0;
            destinationInfo.Angle = 0;

            if(sender is PipingCreateContextPanel1 panel1)
            {
                var values = panel1.SelectedDestinationValue;
                if (!string.IsNullOrEmpty(values))
                {
                    char[] split = new char[] { '|' };
                    var valueSplits = values.Split(split);
                    // A blank name keeps the destination disabled, whatever the other fields hold.
                    if (valueSplits != null && valueSplits.Length > 0 && !string.IsNullOrEmpty(valueSplits[0]))
                    {
                        destinationInfo.Enabled = true;
                        destinationInfo.Name = valueSplits[0];

                        if (valueSplits.Length > 2)
                        {
                            destinationInfo.Path = valueSplits[1];
                            destinationInfo.ShapeType = valueSplits[2];

                            if (valueSplits.Length > 3)
                            {
                                destinationInfo.Height = StringConvert.ToDouble(valueSplits[3]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the insulation attribute to the entity where the search starts. This is the
        /// keepStartID entity when it differs from startID, and otherwise the startID entity.
        /// Nothing happens when the attribute is null, when the entity is not found, or when the
        /// entity belongs to a container (non-zero ContainerID).
        /// </summary>
        private void SetInsulationPanelByBefor(uint startID, uint keepStartID, FacilityCommonAttribute commonAttribute)
        {
            if (commonAttribute != null)
            {
                FacilityEntity serachStart = FindEntity(startID) as FacilityEntity;
                if (startID != keepStartID)
                {
                    serachStart = FindEntity(keepStartID) as FacilityEntity;
                }

                if (serachStart != null)
                {
                    if (serachStart.ContainerID != 0)
                    {
                        return;
                    }

                    SetInsulationEntity(serachStart, commonAttribute);
                }
            }
        }

        /// <summary>
        /// After a node is created between a start entity and a last entity, this copies the
        /// insulation attribute onto the new node's entity when either neighbour is an insulated
        /// route. An insulated start route with lastID 0 stops after setting the node.
        /// </summary>
        private void SetInsulationPanelByAfter(uint startID, uint lastID, ContainerNode node, FacilityCommonAttribute commonAttribute)
        {
            if (commonAttribute != null && node != null)
            {
                var start = FindEntity(startID) as FacilityEntity;
                var needroute = false;

                if (start != null && start.IsRoute())
                {
                    if (start.InsulationFlag)
                    {
                        needroute = true;
                        if (lastID == 0)
                        {
                            SetInsulationEntity(FindEntity(node.ID) as FacilityEntity, commonAttribute);
                            return;
                        }
                    }
                }

                var last = FindEntity(lastID) as FacilityEntity;
                if (last != null && last.IsRoute())
                {
                    if (last.InsulationFlag)
                    {
                        SetInsulationEntity(FindEntity(node.ID) as FacilityEntity, commonAttribute);
                    }
                }

                // When the start was an insulated route, each route around the new node is
                // examined. Its parent-side main node is tried first, on the first pass, and its
                // branch-side main node second. The first of these whose own surrounding routes
                // include startID also gets the attribute, and the search stops there.
                if (startID != 0 && needroute)
                {
                    var routes = node.GetAroundRouteNodes();
                    for (var index = 0; index < routes.Count; index++)
                    {
                        ContainerNode route = routes[index].GetMainNodeOfParentSide();
                        for (var j = 0; j < 2; j++)
                        {
                            if (route != null)
                            {
                                var routes2 = route.GetAroundRouteNodes();
                                for (var k = 0; k < routes2.Count; k++)
                                {
                                    if (routes2[k].ID == startID)
                                    {
                                        SetInsulationEntity(FindEntity(route.ID) as FacilityEntity, commonAttribute);
                                        return;
                                    }
                                }
                            }
                            route = routes[index].GetMainNodeOfBranchSide();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns an insulated joint ID into the ID of the first route node of its container.
        /// Insulation can then be keyed on a route rather than on a fitting. Routes, junctions,
        /// uninsulated entities, and entities without a container that holds a route node return
        /// the ID unchanged.
        /// </summary>
        private uint ReplaceInsulationEntityJointToRoute(uint keyConnectID)
        {
            var keyEntity = FindEntity(keyConnectID) as FacilityEntity;
            if (keyEntity != null && !keyEntity.IsRoute() && keyEntity.InsulationFlag && !keyEntity.IsJunction())
            {
                var holder = keyEntity.GetContainerNode();
                if (holder != null && holder.NodeCount > 0 && holder.GetRouteNode(0) != null)
                {
                    var keyIDNew = holder.GetRouteNode(0).ID;
                    return keyIDNew;
                }
            }
            return keyConnectID;
        }


        private void SetElectricWireManagementInfos(List<ContainerNode> retRoutes)
        {
            if (retRoutes != null && retRoutes.Count > 0)
            {
                var cables = panel.GetCables();
                if (cables != null && cables.Count > 0)
                {
                    // Routes are collected without duplicates and kept ordered by entity ID. Nodes
                    // that are not route entities are skipped.
                    var routes = new SortedList<uint, FacilityEntity>();
                    foreach (var route in retRoutes)
                    {
                        var entity = FindEntity(route.ID) as FacilityEntity;

                        if (entity != null && entity.IsRoute() && !routes.ContainsKey(entity.ID))
                        {
                            routes.Add(entity.ID, entity);
                        }
                    }

                    var manage = GetElectricWireManagementInfosEntity();
                    var cablesLocal = new List<Tuple<WiringMaterialInfo, string>>();
                    var managementInfos = manage.Get();

                    // Each cable from the panel is registered on every collected route. A cable
                    // with no circuit gets a new placeholder circuit number, and the panel list is
                    // rebuilt with that number filled in.
                    for (var i = 0; i < cables.Count; i++)
                    {
                        Tuple<WiringMaterialInfo, string> cable = cables[i];
                        string circuit = cable.Item2;
                        int count = 1;

                        if (string.IsNullOrEmpty(circuit))
                        {
                            circuit = managementInfos.GetNewNotSetCircuitNumber();
                            cablesLocal.Add(new Tuple<WiringMaterialInfo, string>(cable.Item1, circuit));
                        }
                        else
                        {
                            cablesLocal.Add(cable);

                            // Count is one plus the number of earlier cables equal to this one
                            // under Tuple equality (material and circuit). So the second identical
                            // entry is added with count 2. Cables without a circuit always use
                            // count 1.
                            for (var index = i - 1; index >= 0; index--)
                            {
                                if (cables[index].Equals(cable))
                                {
                                    count++;
                                }
                            }
                        }

                        foreach (var route in routes.Values)
                        {
                            var floorName = route.BaseFloorName;
                            var layerID = route.LayerID;
                            managementInfos.AddRouteID(floorName, layerID, circuit, cable.Item1.ID, route.ID, count);
                        }
                    }

                    // The updated infos are written back before the panel receives the list with
                    // the assigned circuit numbers.
                    manage.Set(managementInfos);
                    panel.SetCables(cablesLocal);
                }
            }
        }
        #endregion
    }
}
