/*
 * Upgrades and downgrades the stored contents of a PartsSubSet between data versions, each
 * Entity…Convert method rewriting its pipes (Pipes) and joint groups (Joints) when it finds the
 * old or new shape. Pipe joining methods hold Joints arrays of part paths of the form
 * "GUID\sheet\folder". The converters replace such paths, add or remove joining methods and their
 * materials, or move joint nodes between the standard and the large-diameter stainless joint
 * groups. Backup is called ahead of edits: up front in some methods, and in others only once a
 * change is certain. EntityDownConvertTo2025 and EntityConvert0B010000 map the same folder pairs
 * in opposite directions, as do the material renames in EntityDownConvertTo2023 and
 * EntityConvert09010000. AddPipeJoiningMethodForSubset adds a named joining method to a matching
 * pipe, and GetSubsetKey builds a backslash-separated grouping key.
 */
namespace ValleLia.Entities.Facility
{
    using System;
    using System.IO;
    using System.Xml.Serialization;
    using System.Drawing;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using ValleLia.Math;
    using ValleLia.Shading;
    using ValleLia.Tools;
    using ValleLia.Primitives;

    /// <summary>
    /// PartsSubSetエンティティです。
    /// </summary>
    public partial class PartsSubSet : SystemEntity, IComparable
    {
        /// <summary>
        /// コンバート処理EntityConvert04010000を実行します
        /// </summary>
        public void EntityConvert04010000()
        {
            // Only the joining methods of the six steel-pipe sets named below are rewritten; a set
            // with no pipes is left as it is, and no Backup is taken in this method.
            if (this.Pipes != null && this.Pipes.Count > 0)
            {
                string oldSetName = "鋼管(黒)＋ねじ";
                string oldSetName2 = "鋼管(黒)＋溶接";
                string oldSetName3 = "鋼管(黒)＋ねじ/溶接";
                string oldSetName4 = "鋼管(黒)＋ねじ/フランジ";
                string oldSetName5 = "鋼管(黒Sch40)＋ねじ/溶接";
                string oldSetName6 = "鋼管(黒Sch80)＋ねじ/溶接";

                // The match is exact string equality against the six names, so any other spelling
                // is skipped.
                if (
                    (this.Name == oldSetName)
                    || (this.Name == oldSetName2)
                    || (this.Name == oldSetName3)
                    || (this.Name == oldSetName4)
                    || (this.Name == oldSetName5)
                    || (this.Name == oldSetName6)
                    )
                {
                    // The map pairs each old joint path with its replacement: the plain, CN- and
                    // EN- variants of the sheet ID ending in -002 each map to the matching variant
                    // ending in -005.
                    PathConvertInfos pathConvertList = new PathConvertInfos();
                    #region ねじ用継手パーツセットのパーツIDを変換するリストを作成する。
                    pathConvertList.Add("GUID\\2-01-01-02-002", "GUID\\2-01-01-02-005");
                    pathConvertList.Add("GUID\\CN-2-01-01-02-002", "GUID\\CN-2-01-01-02-005");
                    pathConvertList.Add("GUID\\EN-2-01-01-02-002", "GUID\\EN-2-01-01-02-005");
                    #endregion
                    // Every joining method of every pipe receives the same map, so the replacement
                    // applies across the whole set, not only to the first pipe.
                    foreach (PartsSubSetPipe pipe in this.Pipes)
                    {
                        foreach (PartsSubSetPipeJoiningMethod joingingMethod in pipe.JoiningMethods)
                        {
                            joingingMethod.ConvertParts(pathConvertList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// コンバート処理EntityConvert06000107を実行します
        /// </summary>
        /// <param name="joiningMethod">各配管に追加する継手情報</param>
        public void EntityConvert06000107(PartsSubSetPipeJoiningMethodInfo joiningMethod)
        {
            // Backup runs even when Pipes is null and nothing is added afterwards.
            Backup();

            // One method is built from the info, and every pipe gets its own copy of it, so a
            // change made through one pipe does not show up on the others.
            PartsSubSetPipeJoiningMethod method = new PartsSubSetPipeJoiningMethod();
            method.SetPartsSubSetPipeJoiningMethodInfo(joiningMethod);
            // Each call appends one more method to every pipe without looking for one already
            // present, so running the conversion twice leaves two copies on each pipe.
            if (this.Pipes != null)
            {
                foreach (PartsSubSetPipe pipe in this.Pipes)
                {
                    pipe.JoiningMethods.Add(method.Copy());
                }
            }
        }

        /// <summary>
        /// コンバート処理EntityConvert08010000を実行します
        /// </summary>
        public void EntityConvert08010000()
        {
            // The conversion applies only when IsRectMetalDuct is true for the first pipe; later
            // pipes are not looked at.
            if (this.Pipes != null
                && (this.Pipes.Count > 0)
                && this.Pipes[0].IsRectMetalDuct()
                )
            {
                // A pipe whose CustomData already holds the "定尺長さ" key keeps its value: the method
                // returns before Backup, so a second run changes nothing.
                if (this.Pipes[0].CustomData != null)
                {
                    System.String keyName = "定尺長さ";
                    if (this.Pipes[0].CustomData.ContainsKey(keyName))
                    {
                        return;
                    }
                }

                // GetPartsFolder(false) supplies the folder the pipe points at; with a null or
                // empty folder nothing is set.
                PartsFolder folder = this.Pipes[0].GetPartsFolder(false);
                if (folder != null && folder.Count > 0)
                {
                    string partID = folder.FolderID;
                    // The folder's sheet and folder IDs form the PartsID whose type tests choose
                    // the cut length.
                    PartsID partsID = new PartsID(folder.SheetID, partID);
                    double cutLength;
                    // Parts passing IsFlangeDuct get 1820 and those passing IsTdcDuct get 1740;
                    // the flange test comes first, so a part passing both gets 1820. Any other
                    // part returns without Backup or change.
                    if (partsID.IsFlangeDuct())
                    {
                        cutLength = 1820;
                    }
                    else if (partsID.IsTdcDuct())
                    {
                        cutLength = 1740;
                    }
                    else
                    {
                        return;
                    }
                    // Backup is taken only here, once a value is certain to be written.
                    Backup();
                    this.Pipes[0].SetCutLength(cutLength);
                }
            }
        }

        #region ダウンコンバート(Down Convert)メソッド
        /// <summary>
        /// ダウンコンバート処理EntityDownConvertTo2021を実行します
        /// </summary>
        public void EntityDownConvertTo2021()
        {
            // Backup runs before any check, so it happens even when there are no pipes.
            Backup();

            if (this.Pipes != null
                && (this.Pipes.Count > 0)
                )
            {
                // -1 means no method found yet; setting it also ends the outer loop.
                int joiningMethodIndex = -1;

                // Finds the first joining method on the first pipe with a non-empty entry among
                // its first JointCount joints, and removes it. Example: methods A (all joints
                // empty), B (joint 1 set), C (joint 0 set): A is scanned, B gives index 1 and is
                // removed, C stays.
                for (int i = 0; (i < this.Pipes[0].JoiningMethods.Count) && (joiningMethodIndex < 0); i++)
                {
                    for (int j = 0; (j < this.Pipes[0].JoiningMethods[i].JointCount); j++)
                    {
                        if (joiningMethodIndex >= 0)
                        {
                            break;
                        }

                        // Null and empty entries are skipped; the first non-empty one marks the
                        // method.
                        if (!string.IsNullOrEmpty(this.Pipes[0].JoiningMethods[i].Joints[j]))
                        {
                            joiningMethodIndex = i;
                        }
                    }

                    if (joiningMethodIndex >= 0)
                    {
                        // At most one method is removed per call, because the set index stops both
                        // loops.
                        this.Pipes[0].JoiningMethods.RemoveAt(joiningMethodIndex);
                    }

                    if (i >= this.Pipes[0].JoiningMethods.Count)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// ダウンコンバート処理EntityDownConvertTo2022を実行します
        /// </summary>
        public void EntityDownConvertTo2022()
        {
            // Runs only for a first pipe that passes IsRectMetalDuct and has CustomData; otherwise
            // nothing is touched and no Backup is taken.
            if (this.Pipes != null
                && (this.Pipes.Count > 0)
                && this.Pipes[0].IsRectMetalDuct()
                && (this.Pipes[0].CustomData != null)
                )
            {
                int listCount;
                // A stored count of indexed cut lengths marks the newer data; -1 is the default
                // returned when the key is absent, which sends control to the else branch.
                listCount = this.Pipes[0].CustomData.GetInt32("DuctCutLength.Count", -1);
                if (listCount != -1)
                {
                    Backup();
                    this.Pipes[0].CustomData.Remove("DuctCutLength.Count");
                    // Every indexed Size and CutLength entry is deleted along with the count.
                    // Example: a count of 2 removes DuctCutLength.Size.0, .CutLength.0, .Size.1
                    // and .CutLength.1, after the value of CutLength.0 has been copied.
                    for (int i = 0; i < listCount; i++)
                    {
                        if (i == 0)
                        {
                            // 先頭の定尺は保存する
                            System.String firstKeyName = "DuctCutLength.CutLength." + 0;
                            // The value is read before CutLength.0 is removed a few lines below;
                            // reversing the order would lose it and fall back to the default 0.
                            // With a count of 0 the loop never runs and no cut length is set.
                            this.Pipes[0].SetCutLength(this.Pipes[0].CustomData.GetDouble(firstKeyName, 0));
                        }
                        System.String customKeyName = "DuctCutLength.Size." + i;
                        this.Pipes[0].CustomData.Remove(customKeyName);
                        System.String customKeyName2 = "DuctCutLength.CutLength." + i;
                        this.Pipes[0].CustomData.Remove(customKeyName2);
                    }
                }
                else
                {
                    // Without the indexed list, the value GetCutLength(true) reports is written
                    // back through SetCutLength, and no Backup is taken first.
                    this.Pipes[0].SetCutLength(this.Pipes[0].GetCutLength(true));
                }
            }
        }

        /// <summary>
        /// ダウンコンバート処理EntityDownConvertTo2023を実行します
        /// </summary>
        public void EntityDownConvertTo2023()
        {
            #region 一般配管用継手パーツセットの冷媒配管優先のダウンコンバート
            // With no pipes the else branch returns, so the second region, which indexes Pipes[0]
            // without a check, is never reached.
            if (
                (this.Pipes != null)
                && (this.Pipes.Count > 0)
                )
            {
                // 1アイテムのみに補正
                if (this.Pipes.Count > 1)
                {
                    // Only the first pipe is kept: RemoveRange(1, Count - 1) drops the rest, e.g.
                    // 4 pipes leave 1 after 3 are removed.
                    this.Backup();
                    int removeCount = this.Pipes.Count - 1;
                    this.Pipes.RemoveRange(1, removeCount);
                }
                // Conditionを持って入れば空にする
                if (this.Pipes[0].Condition != null)
                {
                    // Clearing Condition and clearing the refrigerant outer-size list each take
                    // their own Backup, and only when there is something to clear.
                    this.Backup();
                    this.Pipes[0].Condition = null;
                }
                // RefrigerantPipeOutSizeListを持って入れば空にする
                if (this.Pipes[0].CustomData != null)
                {
                    System.String keyName = "RefrigerantPipeOutSize.Count";
                    // The count key doubles as a presence test: -1, the default for a missing key,
                    // means there is no list and nothing is cleared.
                    int count = this.Pipes[0].CustomData.GetInt32(keyName, -1);
                    if (count != -1)
                    {
                        this.Backup();
                        this.Pipes[0].ClearRefrigerantPipeOutSizeList();
                    }
                }

                // 一般配管用鋼管パーツセットの水道用配管用炭素鋼鋼管（水）のACドレン管は硬質塩化ビニル管に置き換え
                string compareSheetID = "1-01-01-03-007";
                // The sheet ID is compared without its language prefix, so every language variant
                // of sheet 1-01-01-03-007 matches; only folder 100 within it is converted.
                if (PartsID.RemoveSheetIDLanguagePrifix(this.Pipes[0].SheetID) == compareSheetID)
                {
                    string compareFolderID = "100";
                    if (this.Pipes[0].FolderID == compareFolderID)
                    {
                        if (this.Pipes[0].JoiningMethods != null)
                        {
                            this.Backup();
                            for (int i = 0; i < this.Pipes[0].JoiningMethods.Count; i++)
                            {
                                PartsSubSetPipeJoiningMethod method = this.Pipes[0].JoiningMethods[i];
                                // Exact match on the material name; each matching method is
                                // renamed in place, and the Backup above is taken even if none
                                // match.
                                if (method.PipeMaterial == "ACドレン管")
                                {
                                    method.PipeMaterial = "硬質塩化ビニル管";
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                return;
            }
            #endregion

            #region 一般配管用継手パーツセットのACドレン継手(VP用接着剤)削除
            // For the set with this exact name, the first method named "差込み接着接合(VP)" is removed,
            // reversing the insertion EntityConvert09010000 performs.
            string acDrainingType = "ACドレンパイプ+ACドレン継手";
            if (
                (this.Name == acDrainingType)
                && (this.Pipes[0].JoiningMethods != null)
                )
            {
                for (int i = 0; i < this.Pipes[0].JoiningMethods.Count; i++)
                {
                    string numberedMethod = "差込み接着接合(VP)";
                    if (this.Pipes[0].JoiningMethods[i].Method == numberedMethod)
                    {
                        this.Backup();
                        this.Pipes[0].JoiningMethods.RemoveAt(i);
                        // The break stops after one removal, so the index shift from RemoveAt does
                        // not matter; a second method with the same name would stay.
                        break;
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// 一般配管用鋼管と継手パーツセットで、一般配管用鋼管の継手接合メソッドに変更がある場合に補正する。
        /// </summary>
        public void EntityConvert09010000()
        {
            // The three regions below work on the first pipe only, and the set-name test in the
            // second region decides whether the third runs.
            if (this.Pipes != null)
            {
                if (this.Pipes.Count > 0)
                {
                    #region 水道用配管用炭素鋼鋼管（水）をAC-ドレン管に変更
                    // 一般配管用鋼管パーツセットの水道用配管用炭素鋼鋼管（水）はACドレン管に置き換え
                    string compareSheetID = "1-01-01-03-007";
                    // Same sheet and folder test as in EntityDownConvertTo2023, but the material
                    // rename runs the other way.
                    if (PartsID.RemoveSheetIDLanguagePrifix(this.Pipes[0].SheetID) == compareSheetID)
                    {
                        string compareFolderID = "100";
                        if (this.Pipes[0].FolderID == compareFolderID)
                        {
                            if (this.Pipes[0].JoiningMethods != null)
                            {
                                this.Backup();
                                for (int i = 0; i < this.Pipes[0].JoiningMethods.Count; i++)
                                {
                                    PartsSubSetPipeJoiningMethod method = this.Pipes[0].JoiningMethods[i];
                                    if (method.PipeMaterial == "硬質塩化ビニル管")
                                    {
                                        method.PipeMaterial = "ACドレン管";
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    #region ACドレン継手(VP用接着剤)追加
                    // ACドレン継手パーツセットの(VP用接着剤)追加
                    string acDrainingType= "ACドレンパイプ+ACドレン継手";
                    if (this.Name == acDrainingType)
                    {
                        // GetAllJointingMethod supplies the full list of methods available to the
                        // pipe; the VP method to insert is taken from it, and when it is missing
                        // nothing is inserted.
                        List<PartsSubSetPipeJoiningMethod> joinMethodList = this.Pipes[0].GetAllJointingMethod();
                        PartsSubSetPipeJoiningMethod addJoiningMethod = null;
                        if (joinMethodList != null)
                        {
                            for (int i = 0; i < joinMethodList.Count; i++)
                            {
                                string numberedMethod = "差込み接着接合(VP)";
                                if (joinMethodList[i].Method == numberedMethod)
                                {
                                    addJoiningMethod = joinMethodList[i];
                                    break;
                                }
                            }
                        }
                        if (addJoiningMethod != null)
                        {
                            // The insertion point defaults to the first position.
                            int addIndex = 0;
                            for (int i = 0; i < this.Pipes[0].JoiningMethods.Count; i++)
                            {
                                string numberedMethod = "差込み接着接合(VP)";
                                if (this.Pipes[0].JoiningMethods[i].Method == numberedMethod)
                                {
                                    // If the pipe already has the VP method the method returns, so
                                    // repeated runs insert it once.
                                    return;
                                }
                                string methodText = this.Pipes[0].JoiningMethods[i].Method;
                                string compareText = "差込み接着接合(VP)";
                                // A method whose name is a leading part of "差込み接着接合(VP)" marks the
                                // place; e.g. an existing "差込み接着接合" at index 2 gives addIndex 2,
                                // so the VP method goes in front of it. With several such methods
                                // the last one wins.
                                if (compareText.StartsWith(methodText))
                                {
                                    addIndex = i;
                                }
                            }
                            // Insert places the method at addIndex and moves the one found there
                            // down by one; no Backup is taken for this insertion.
                            this.Pipes[0].JoiningMethods.Insert(addIndex, addJoiningMethod);
                        }
                    }
                    #endregion

                    #region 冷媒管の場合に冷媒管管外径の管理を削除
                    else if (this.Pipes[0].CustomData != null)
                    {
                        // Reached only when the set name does not match; as in
                        // EntityDownConvertTo2023, the refrigerant outer-size list is cleared only
                        // when its count key is present.
                        System.String keyName = "RefrigerantPipeOutSize.Count";
                        int count = this.Pipes[0].CustomData.GetInt32(keyName, -1);
                        if (count != -1)
                        {
                            this.Backup();
                            this.Pipes[0].ClearRefrigerantPipeOutSizeList();
                        }
                    }
                    #endregion

                }
            }
        }

        /// <summary>
        /// 一般配管用鋼管と継手パーツセットで、一般配管用継手の継手が不足している場合に補正する。
        /// </summary>
        public void EntityDownConvertTo2025()
        {
            // Set once any joint group is rebuilt; it gates both the removal of the large-diameter
            // group and the pipe joint rewrite in the second region.
            bool isUpDate = false;

            #region 一般配管用継手パーツセットの一般配管用ステンレス鋼管継手_ナイスジョイントのダウンコンバート
            if (Joints != null)
            {
                for (int i = 0; i < this.Joints.Count; i++)
                {
                    string convertType = "一般配管用ステンレス鋼管継手_ナイスジョイント";
                    // Only groups with this exact Path are rebuilt, and only when
                    // GetPartsFolders(false) returns at least one folder.
                    if (Joints[i].Path == convertType)
                    {
                        List<ValleLia.Databases.PartsFolder> alternateFolders = Joints[i].GetPartsFolders(false);
                        if ((alternateFolders != null) && (alternateFolders.Count > 0))
                        {
                            Backup();
                            isUpDate = true;
                            // The group's nodes are reset to defaults and its conditions cleared
                            // before the five elbow nodes are added back.
                            Joints[i].SetNodesDefault(false);
                            Joints[i].Conditions.Clear();

                            // The 2022 sheet ID is resolved for the group's Language, so the added
                            // paths use the same language variant as the group.
                            string sheetBase2022 = PartsID.GetSheetIDByLanguage("2-01-01-06-004", Joints[i].Language);
                            // path and conditions are shared by the five blocks below; conditions
                            // is reset to null before each GetJointData call, while path is filled
                            // by that call and then used as the AddNode key.
                            string path = null;
                            System.Collections.Generic.Dictionary<System.Int16, JunctionCondition> conditions;
                            {
                                #region 不足している継手をリストに追加する

                                #region 90°エルボ
                                // 90°エルボ
                                PartsSubSetJointTypeNode lineJoint = new PartsSubSetJointTypeNode(this);
                                // Each node points at one folder of that sheet; when the folder
                                // cannot be loaded, the block adds nothing and the next elbow is
                                // tried.
                                lineJoint.JointData.AssemblyPath = "GUID\\" + sheetBase2022 + @"\102";
                                PartsFolder folder = lineJoint.JointData.GetPartsFolder();
                                if (folder != null)
                                {
                                    lineJoint.JointData.JointName = folder.GetPropertyValue("名称");
                                    conditions = null;
                                    // GetJointData fills path and the junction conditions from the
                                    // folder; the node then takes the conditions and refreshes
                                    // itself from the same folder.
                                    PartsSubSetJoint.GetJointData(folder, ref path, ref conditions);
                                    lineJoint.JointData.JunctionConditions = conditions;
                                    lineJoint.JointData.UpdateFromParts(lineJoint.JointData.GetPartsFolder());
                                    // The node is added under the path GetJointData returned; the
                                    // four following blocks repeat these steps for folders 109,
                                    // 113, 122 and 123.
                                    Joints[i].AddNode(path, lineJoint);
                                }
                                #endregion
                                #region 片落ち90°エルボ
                                // 片落ち90°エルボ
                                PartsSubSetJointTypeNode reducingLineJoint = new PartsSubSetJointTypeNode(this);
                                reducingLineJoint.JointData.AssemblyPath = "GUID\\" + sheetBase2022 + @"\109";
                                PartsFolder reducingFolder = reducingLineJoint.JointData.GetPartsFolder();
                                if (reducingFolder != null)
                                {
                                    reducingLineJoint.JointData.JointName = reducingFolder.GetPropertyValue("名称");
                                    conditions = null;
                                    PartsSubSetJoint.GetJointData(reducingFolder, ref path, ref conditions);
                                    reducingLineJoint.JointData.JunctionConditions = conditions;
                                    reducingLineJoint.JointData.UpdateFromParts(reducingLineJoint.JointData.GetPartsFolder());
                                    Joints[i].AddNode(path, reducingLineJoint);
                                }
                                #endregion
                                #region 90°(45°)エルボ
                                // 90°(45°)エルボ
                                PartsSubSetJointTypeNode line45Joint = new PartsSubSetJointTypeNode(this);
                                line45Joint.JointData.AssemblyPath = "GUID\\" + sheetBase2022 + @"\113";
                                PartsFolder line45Folder = line45Joint.JointData.GetPartsFolder();
                                if (line45Folder != null)
                                {
                                    line45Joint.JointData.JointName = line45Folder.GetPropertyValue("名称");
                                    conditions = null;
                                    PartsSubSetJoint.GetJointData(line45Folder, ref path, ref conditions);
                                    line45Joint.JointData.JunctionConditions = conditions;
                                    line45Joint.JointData.UpdateFromParts(line45Joint.JointData.GetPartsFolder());
                                    Joints[i].AddNode(path, line45Joint);
                                }
                                #endregion
                                #region 45°エルボ
                                // 45°エルボ
                                PartsSubSetJointTypeNode bendJoint = new PartsSubSetJointTypeNode(this);
                                bendJoint.JointData.AssemblyPath = "GUID\\" + sheetBase2022 + @"\122";
                                PartsFolder bendFolder = bendJoint.JointData.GetPartsFolder();
                                if (bendFolder != null)
                                {
                                    bendJoint.JointData.JointName = bendFolder.GetPropertyValue("名称");
                                    conditions = null;
                                    PartsSubSetJoint.GetJointData(bendFolder, ref path, ref conditions);
                                    bendJoint.JointData.JunctionConditions = conditions;
                                    bendJoint.JointData.UpdateFromParts(bendJoint.JointData.GetPartsFolder());
                                    Joints[i].AddNode(path, bendJoint);
                                }
                                #endregion
                                #region 45°(90°)エルボ（90°ベンド）
                                // 45°(90°)エルボ（90°ベンド）
                                PartsSubSetJointTypeNode bend45Joint = new PartsSubSetJointTypeNode(this);
                                bend45Joint.JointData.AssemblyPath = "GUID\\" + sheetBase2022 + @"\123";
                                PartsFolder bend45Folder = bend45Joint.JointData.GetPartsFolder();
                                if (bend45Folder != null)
                                {
                                    bend45Joint.JointData.JointName = bend45Folder.GetPropertyValue("名称");
                                    conditions = null;
                                    PartsSubSetJoint.GetJointData(bend45Folder, ref path, ref conditions);
                                    bend45Joint.JointData.JunctionConditions = conditions;
                                    bend45Joint.JointData.UpdateFromParts(bend45Joint.JointData.GetPartsFolder());
                                    Joints[i].AddNode(path, bend45Joint);
                                }
                                #endregion

                                #endregion
                            }
                        }
                    }
                }
                #region Joints[i].Path == convertType で条件を一致したパーツリストを削除する
                // Once a standard group has been rebuilt, every group with the large-diameter Path
                // is dropped.
                if (isUpDate)
                {
                    for (int i = 0; i < this.Joints.Count; i++)
                    {
                        string convertType = "一般配管用ステンレス鋼管継手_ナイスジョイント(大口径)";
                        if (Joints[i].Path == convertType)
                        {
                            Joints.RemoveAt(i);
                            // i is stepped back after RemoveAt so that the group moved into slot i
                            // is checked too; two adjacent matches are both removed.
                            i--;
                        }
                    }
                }
                #endregion

            }
            #endregion

            #region 一般配管用鋼管パーツセットのダウンコンバート
            // The pipe rewrite runs only when a joint group was rebuilt, so pipes and joint groups
            // change together.
            if (Pipes != null && isUpDate)
            {
                // 上水配管
                PartsSubSetPipe waterSupplyPipe = null;
                foreach (PartsSubSetPipe pipe in this.Pipes)
                {
                    string checkSheetID = "1-01-01-02-001";
                    string checkFolderID = "100"; 
                    // The first pipe on sheet 1-01-01-02-001, in any language variant, with folder
                    // 100 is chosen; later matches are ignored.
                    if (PartsID.RemoveSheetIDLanguagePrifix(pipe.SheetID) == checkSheetID)
                    {
                        if (pipe.FolderID == checkFolderID)
                        {
                            waterSupplyPipe = pipe;
                            break;
                        }
                    }
                }
                if (waterSupplyPipe != null)
                {
                    this.Backup();
                    for (int i = 0; i < waterSupplyPipe.JoiningMethods.Count; i++)
                    {
                        if (waterSupplyPipe.JoiningMethods[i].Joints != null)
                        {
                            for (int j = 0; j < waterSupplyPipe.JoiningMethods[i].Joints.Length; j++)
                            {
                                // Joint entries are read in order, and the scan of a method stops
                                // at its first empty PartsID.
                                PartsID partsID = new PartsID(waterSupplyPipe.JoiningMethods[i].Joints[j]);
                                if (partsID.IsEmpty())
                                {
                                    break;
                                }

                                // Both sheet IDs are resolved for the language of the entry's own
                                // sheet, so each entry is compared with paths of its own language.
                                string sheetBase2022 = PartsID.GetSheetIDByLanguage("2-01-01-06-004", PartsID.GetPartsLanguage(partsID.SheetID));
                                string sheetBase2021 = PartsID.GetSheetIDByLanguage("2-01-01-06-015", PartsID.GetPartsLanguage(partsID.SheetID));

                                // Folders 116, 110 and 111 on the 2021 sheet become 134, 122 and
                                // 123 on the 2022 sheet; after one match the value no longer fits
                                // the later tests, so each entry changes at most once.
                                if (waterSupplyPipe.JoiningMethods[i].Joints[j] == "GUID\\" + sheetBase2021 + @"\116")
                                {
                                    waterSupplyPipe.JoiningMethods[i].Joints[j] = "GUID\\" + sheetBase2022 + @"\134";
                                }
                                if (waterSupplyPipe.JoiningMethods[i].Joints[j] == "GUID\\" + sheetBase2021 + @"\110")
                                {
                                    waterSupplyPipe.JoiningMethods[i].Joints[j] = "GUID\\" + sheetBase2022 + @"\122";
                                }
                                if (waterSupplyPipe.JoiningMethods[i].Joints[j] == "GUID\\" + sheetBase2021 + @"\111")
                                {
                                    waterSupplyPipe.JoiningMethods[i].Joints[j] = "GUID\\" + sheetBase2022 + @"\123";
                                }
                            }
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// コンバート処理EntityConvert0B010000を実行します
        /// </summary>
        public void EntityConvert0B010000()
        {
            // Only the first group with the standard Path is converted; without one, nothing
            // changes and no Backup is taken.
            if (this.Joints != null)
            {
                string path = "一般配管用ステンレス鋼管継手_ナイスジョイント";
                PartsSubSetJoint thisJoint = null;
                foreach (PartsSubSetJoint joint in this.Joints)
                {
                    if (joint.Path == path)
                    {
                        thisJoint = joint;
                        break;
                    }
                }

                if (thisJoint != null)
                {
                    this.Backup();
                    // Nodes in the six folders tested below are taken out of the standard group,
                    // and the matching large-diameter folder IDs are collected in folderList;
                    // other nodes stay.
                    if (thisJoint.JointTypeNodes != null)
                    {
                        List<String> folderList = new List<String>();
                        foreach (string path2 in thisJoint.JointTypeNodes.Keys)
                        {
                            List<PartsSubSetJointTypeNode> nodeList = thisJoint[path2];
                            if (nodeList != null)
                            {
                                for (int i = 0; i < nodeList.Count; i++)
                                {
                                    // Mapping: 122 to 110, 123 to 111, 134 to 116, 102 to 102, 109
                                    // to 104, 113 to 107. Example: a node in folder 109 is removed
                                    // and adds 104.
                                    if (nodeList[i].JointData.FolderID == @"122")
                                    {
                                        folderList.Add(@"110");
                                    }
                                    else if (nodeList[i].JointData.FolderID == @"123")
                                    {
                                        folderList.Add(@"111");
                                    }
                                    else if (nodeList[i].JointData.FolderID == @"134")
                                    {
                                        folderList.Add(@"116");
                                    }
                                    else if (nodeList[i].JointData.FolderID == @"102")
                                    {
                                        folderList.Add(@"102");
                                    }
                                    else if (nodeList[i].JointData.FolderID == @"109")
                                    {
                                        folderList.Add(@"104");
                                    }
                                    else if (nodeList[i].JointData.FolderID == @"113")
                                    {
                                        folderList.Add(@"107");
                                    }
                                    else
                                    {
                                        continue;
                                    }

                                    // Only mapped nodes reach this line, since unmapped ones
                                    // continue above; i is stepped back so the node that moved
                                    // into slot i is not skipped.
                                    nodeList.RemoveAt(i); i--;
                                }
                            }
                        }

                        // The new group takes the standard group's Language and the large-diameter
                        // Path, and SetNodesDefault(false) fills it with default nodes.
                        PartsSubSetJoint combineJoint = new PartsSubSetJoint(this);
                        combineJoint.Language = thisJoint.Language;
                        combineJoint.Path = "一般配管用ステンレス鋼管継手_ナイスジョイント(大口径)";
                        combineJoint.SetNodesDefault(false);

                        if (combineJoint.JointTypeNodes != null)
                        {
                            // The group is added to Joints before its nodes are pruned.
                            this.Joints.Add(combineJoint);
                            foreach (string path2 in combineJoint.JointTypeNodes.Keys)
                            {
                                List<PartsSubSetJointTypeNode> nodeList = combineJoint[path2];
                                if (nodeList != null)
                                {
                                    for (int i = 0; i < nodeList.Count; i++)
                                    {
                                        // Default nodes whose folder ID was not collected are
                                        // removed, so only folders that had a node in the standard
                                        // group remain. If nothing was collected, every node goes.
                                        if (folderList.Contains(nodeList[i].JointData.FolderID) == false)
                                        {
                                            nodeList.RemoveAt(i); i--;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Same pipe search as in EntityDownConvertTo2025: the first pipe on sheet
                    // 1-01-01-02-001 with folder 100.
                    PartsSubSetPipe selectPipe = null;
                    if (this.Pipes != null)
                    {
                        foreach (PartsSubSetPipe pipe in this.Pipes)
                        {
                            string compareSheetID = "1-01-01-02-001";
                            if (PartsID.RemoveSheetIDLanguagePrifix(pipe.SheetID) == compareSheetID)
                            {
                                string compareFolderID = "100";
                                if (pipe.FolderID == compareFolderID)
                                {
                                    selectPipe = pipe;
                                    break;
                                }
                            }
                        }
                    }
                    if (selectPipe != null)
                    {
                        List<PartsSubSetPipeJoiningMethod> alternateMethodList = selectPipe.GetAllJointingMethod();
                        if (alternateMethodList != null)
                        {
                            PartsSubSetPipeJoiningMethod addMethod = null;
                            foreach (PartsSubSetPipeJoiningMethod method in alternateMethodList)
                            {
                                // Exact match on Construction picks the method to add; without it,
                                // neither the joint rewrite nor the addition happens.
                                if (method.Construction == @"フランジ(ナイスジョイント2)")
                                {
                                    addMethod = method;
                                    break;
                                }
                            }
                            if (addMethod != null)
                            {
                                for (int i = 0; i < selectPipe.JoiningMethods.Count; i++)
                                {
                                    if (selectPipe.JoiningMethods[i].Joints != null)
                                    {
                                        for (int j = 0; j < selectPipe.JoiningMethods[i].Joints.Length; j++)
                                        {
                                            PartsID partsID = new PartsID(selectPipe.JoiningMethods[i].Joints[j]);
                                            if (partsID.IsEmpty())
                                            {
                                                break;
                                            }

                                            string sheetBase2022 = PartsID.GetSheetIDByLanguage("2-01-01-06-004", PartsID.GetPartsLanguage(partsID.SheetID));
                                            string sheetBase2021 = PartsID.GetSheetIDByLanguage("2-01-01-06-015", PartsID.GetPartsLanguage(partsID.SheetID));

                                            // The reverse of the rewrite in
                                            // EntityDownConvertTo2025: 134, 122 and 123 on the
                                            // 2022 sheet become 116, 110 and 111 on the 2021
                                            // sheet, at most one change per entry.
                                            if (selectPipe.JoiningMethods[i].Joints[j] == "GUID\\" + sheetBase2022 + @"\134")
                                            {
                                                selectPipe.JoiningMethods[i].Joints[j] = "GUID\\" + sheetBase2021 + @"\116";
                                            }
                                            if (selectPipe.JoiningMethods[i].Joints[j] == "GUID\\" + sheetBase2022 + @"\122")
                                            {
                                                selectPipe.JoiningMethods[i].Joints[j] = "GUID\\" + sheetBase2021 + @"\110";
                                            }
                                            if (selectPipe.JoiningMethods[i].Joints[j] == "GUID\\" + sheetBase2022 + @"\123")
                                            {
                                                selectPipe.JoiningMethods[i].Joints[j] = "GUID\\" + sheetBase2021 + @"\111";
                                            }
                                        }
                                    }
                                }

                                string oldMethod;

                                // Appends "(2)" until no joining method of the pipe carries the
                                // same name. Example: with "X" and "X(2)" present, "X" becomes
                                // "X(2)", then "X(2)(2)", and the next pass finds no match, so the
                                // loop ends.
                                do
                                {
                                    oldMethod = addMethod.Method;
                                    for (int i = 0; i < selectPipe.JoiningMethods.Count; i++)
                                    {
                                        if (selectPipe.JoiningMethods[i].Method == addMethod.Method)
                                        {
                                            addMethod.Method = addMethod.Method + @"(2)";
                                            break;
                                        }
                                    }
                                }

                                while (oldMethod != addMethod.Method);
                                // The renamed method is added at the end of the list; the object
                                // added is the one taken from GetAllJointingMethod.
                                selectPipe.JoiningMethods.Add(addMethod);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 指定したシートの配管に継手接合方法を追加します。
        /// </summary>
        /// <param name="folderFullID">追加するパーツセットのセットIDまでを含む完全なパーツフォルダのフルID</param>
        /// <param name="addMethodName">追加用の継手名</param>
        /// <param name="addInfo">継手情報を設定したインスタンス</param>
        public void AddPipeJoiningMethodForSubset(string folderFullID, string addMethodName, PartsSubSetPipeJoiningMethodInfo addInfo)
        {
            // An empty ID or name, or null info, makes the call do nothing.
            if (
                (string.IsNullOrEmpty(folderFullID) == false)
                && (string.IsNullOrEmpty(addMethodName) == false)
                && (addInfo != null)
                )
            {
                if (this.Pipes != null && this.Pipes.Count > 0)
                {
                    // The ID is split on backslashes and must have at least three parts; only the
                    // second is used. Example: "GUID\1-01-01-02-001\100" gives "1-01-01-02-001".
                    string[] sheetArray = folderFullID.Split('\\');

                    if ((sheetArray != null) && (sheetArray.Length >= 3))
                    {
                        PartsSubSetPipe findPipe = null;

                        foreach (PartsSubSetPipe pipe in this.Pipes)
                        {
                            // The prefix comes from each pipe's own language: CN- for CN, EN- for
                            // EN, none otherwise; it is put in front of the second part before
                            // comparing.
                            SpotPartsTreeLanguage partsLanguage = PartsID.GetPartsLanguage(pipe.SheetID);
                            string addLanguageText = string.Empty;
                            if (partsLanguage == SpotPartsTreeLanguage.CN)
                            {
                                addLanguageText = "CN-";
                            }
                            else if (partsLanguage == SpotPartsTreeLanguage.EN)
                            {
                                addLanguageText = "EN-";
                            }

                            // The first pipe whose full SheetID equals the prefixed sheet ID is
                            // chosen; the folder part of the ID is not compared.
                            if (pipe.SheetID == addLanguageText + sheetArray[1])
                            {
                                findPipe = pipe;
                                break;
                            }
                        }

                        if (findPipe != null)
                        {
                            foreach (PartsSubSetPipeJoiningMethod joiningMethod in findPipe.JoiningMethods)
                            {
                                // Name comparison is exact, so a given name is added at most once
                                // per pipe.
                                if (joiningMethod.Method == addMethodName)
                                {
                                    return; // 名称が一致した場合は何もしないで抜ける。
                                }
                            }

                            // A new method is built from addInfo on each call, and no Backup is
                            // taken before it is appended.
                            PartsSubSetPipeJoiningMethod addMethod = new PartsSubSetPipeJoiningMethod();
                            addMethod.SetPartsSubSetPipeJoiningMethodInfo(addInfo);

                            findPipe.JoiningMethods.Add(addMethod);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// サブセット分類キーを取得する
        /// </summary>
        /// <returns>サブセット分類キー</returns>
        public string GetSubsetKey()
        {
            // With no pipes the key is a backslash followed by the set name.
            if ((this.pipes == null) || (pipes.Count == 0))
            {
                return @"\" + this.Name;
            }
            if (string.IsNullOrEmpty(pipes[0].PipeDefaultFolder) == false)
            {
                // Only a PipeDefaultFolder with at least three backslash-separated parts yields a
                // group key; otherwise the fallback at the end applies.
                string[] sets = pipes[0].PipeDefaultFolder.Split('\\');
                if (sets.Length > 2)
                {
                    ValueList valueList = ValleLia.Application.ValueLists[@"PartsSubSetOrder.GroupName"];
                    // The second part is replaced by the name the PartsSubSetOrder.GroupName value
                    // list gives it.
                    sets[1] = valueList.get_NameOfValue(sets[1]);
                    string busductKind = sets[2];
                    // The third part is tried as a busduct kind first; a short key that differs
                    // from it selects the busduct form of the key.
                    string shortKey = pipes[0].GetBusductShortKey(busductKind);
                    if (shortKey != sets[2])
                    {   //バスダクトの場合
                        return @"\" + sets[1] + @"\" + shortKey;
                    }
                    sets[2] = valueList.get_NameOfValue(sets[2]);
                    // Example: PipeDefaultFolder A\B\C and set name S give \nameB\nameC\S, with
                    // both names taken from the value list; the busduct form above has no set
                    // name.
                    return @"\" + sets[1] + @"\" + sets[2] + @"\" + this.Name;
                }
            }
            // Reached when PipeDefaultFolder is empty or has fewer than three parts.
            return @"\" + this.Name;
        }
        #endregion
    }
}
