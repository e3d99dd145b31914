/*
 * Adds parts-subset queries and settings to PartsSubSet, built on its pipes list, joints list,
 * option, comment and wiring material. Most duct settings (cut lengths, thicknesses, outer sizes)
 * are passed on to the first pipe, so they need at least one entry in Pipes. Pressure, method and
 * material labels are all worked out from the first pipe's parts folder through PartsID checks,
 * and the first check that matches wins. GetPartsSubSetInfo and SetPartsSubSetInfo copy state to
 * and from a PartsSubSetInfo. Methods that change state call Backup() before they change anything.
 */
using System;
using System.Collections.Generic;

using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
    public partial class PartsSubSet : SystemEntity,IComparable
    {
        //-----サブセットキーの取得
        public string GetSubsetShortKey()
        {
            // Only the first pipe's default folder is used. Its backslash-separated parts must
            // number more than two, because the third part (index 2) is the one that holds the
            // group.
            if (pipes != null && pipes.Count > 0 && !String.IsNullOrEmpty(pipes[0].PipeDefaultFolder))
            {
                String[] list = pipes[0].PipeDefaultFolder.Split('\\');
                if(list.Length > 2)
                {
                    String gtxt = list[2];
                    // If the busduct lookup turns the group part into something else, that short
                    // key is the whole result and the group-name list is not consulted. For
                    // example, with folder "a\b\g\x" the value g goes in, and any result other
                    // than g is returned as "\" plus that result.
                    var mgtxt = pipes[0].GetBusductShortKey(gtxt);
                    if(mgtxt != list[2])
                    {
                        return "\\" + mgtxt;
                    }

                    var gnlDic = Application.ValueLists["PartsSubSetOrder.GroupName"];
                    // list[2] is overwritten with the display name mapped from the group value. An
                    // empty or null mapping falls through to the plain "\"+Name key below.
                    list[2] = gnlDic.get_NameOfValue(list[2]);
                    if (!String.IsNullOrEmpty(list[2]))
                    {
                        //サブセットキーは「ダクト類・引込部材\角型ダクト（低圧）\SUS」の
                        //バックスラッシュ区切りの要素「角型ダクト（低圧）」はグループ名で
                        //区切りバックスラッシュ以降の要素「SUS」はサブセット名
                        return "\\" + list[2] + "\\" + this.Name;
                    }
                }
            }
            // This fallback is used when there are no pipes, the folder is empty or has too few
            // parts, or the group name maps to nothing.
            return "\\" + Name;
        }
        public PartsSheets GetPartsSheets()
        {
            // When no database or sheet cache is attached, a new empty PartsSheets is returned
            // instead of null, so callers can look up sheets without a null check.
            if (Database == null 
                || Database.CachePartsSheets == null)
            {
                return new PartsSheets();
            }
            return Database.CachePartsSheets;
        }
        public String GetSpiralPartsSheet()
        {
            // Joints are checked in list order, and the first non-empty spiral sheet ID wins. Null
            // is returned when no joint supplies one.
            if (joints != null && joints.Count > 0)
            {
                foreach(PartsSubSetJoint j in joints)
                {
                    var id = j.GetSpiralPartsSheet();
                    if (!String.IsNullOrEmpty(id))
                    {
                        return id;
                    }
                }
            }
            return null;
        }
        public bool ExistJoint(string folderFullPath)
        {
            // The result is true if any joint reports the folder. Null entries are skipped, and an
            // empty Joints list gives false.
            foreach(PartsSubSetJoint j in Joints)
            {
                if(j != null && j.ExistJoint(folderFullPath))
                {
                    return true;
                }
            }
            return false;
        }
        public bool IsJointsSetting(string jointType,string jointPath)
        {
            // Same any-match rule as ExistJoint, applied to the joint type and path pair.
            foreach (PartsSubSetJoint j in Joints)
            {
                if (j != null && j.IsJointSetting(jointType,jointPath))
                {
                    return true;
                }
            }
            return false;
        }

        public PartsSubSetInfo GetPartsSubSetInfo()
        {
            // Builds a detached snapshot. Each pipe and joint turns itself into its own info
            // object, and option is cloned so that edits to the info do not reach this subset.
            PartsSubSetInfo info = new PartsSubSetInfo();
            info.Name = this.name;

            if(pipes != null && pipes.Count > 0)
            {
                for(int i = 0;i < pipes.Count;i++)
                {
                    info.Pipes.Add(pipes[i].GetPartsSubSetPipeInfo());
                }
            }
            if(joints != null && joints.Count > 0)
            {
                for(int i = 0;i < joints.Count;i++)
                {
                    info.Joints.Add(joints[i].GetPartsSubSetJointInfo());
                }
            }
            if(option != null)
            {
                info.Option = option.Clone();
            }
            info.Comment = comment;
            return info;
        }
        public bool SetPartsSubSetInfo(PartsSubSetInfo info)
        {
            if (info == null)
            {
                return false;
            }

            // Backup runs before any field is touched, so the earlier state is saved before it is
            // replaced.
            Backup();
            
            this.name = info.Name;
            // The pipes list is replaced before checking whether the info has any pipes. With no
            // pipes, the name has already been changed and pipes emptied, while joints, option and
            // comment keep their old values, and false is returned.
            pipes = new List<PartsSubSetPipe>();
            if (info.Pipes != null && info.Pipes.Count > 0)
            {
                for (int i = 0; i < info.Pipes.Count; i++)
                {
                    PartsSubSetPipe pipe = new PartsSubSetPipe(this);
                    pipe.SetPartsSubSetPipeInfo(info.Pipes[i]);
                    // Each rebuilt pipe gets its default folder and size category worked out again
                    // instead of relying on the values stored in the info.
                    pipe.SetDefaultFolderAndSizeCategory();
                    pipes.Add(pipe);
                }
                joints = new List<PartsSubSetJoint>();
                if (info.Joints != null && info.Joints.Count > 0)
                {
                    for (int i = 0; i < info.Joints.Count; i++)
                    {
                        PartsSubSetJoint joint = new PartsSubSetJoint(this);
                        joint.SetPartsSubSetJointInfo(info.Joints[i]);
                        joints.Add(joint);
                    }
                }

                // A null Option in the info leaves the current option as it is rather than
                // clearing it.
                if (info.Option != null)
                {
                    option = info.Option.Clone();
                }
                comment = info.Comment;
                // Conversion and joint pruning run only after pipes, joints, option and comment
                // are all in place, because both work on the rebuilt lists.
                EntityConvert3();
                Optimize();

                return true;
            }
            return false;
        }

        public double GetDuctCutLength(double size, double defCutLength)
        {
            // This and the other duct-setting methods below read or write only Pipes[0]. Any
            // further pipes are ignored, and the subset needs at least one pipe.
            return Pipes[0].GetDuctCutLength(size, defCutLength);
        }
		public double GetDuctCutLength(Size size, double defCutLength)
		{
			return Pipes[0].GetDuctCutLength(size, defCutLength);
		}
        public DuctThicknessList GetDuctCutLengthList()
        {
            return Pipes[0].GetDuctCutLengthList();
        }
        public void SetDuctCutLengthList(DuctThicknessList ductCutLengthList)
        {
            Pipes[0].SetDuctCutLengthList(ductCutLengthList);
        }
        /// <summary>
		/// ダクトの板厚取得
		/// </summary>
        public double GetDuctThickness(double size, double defThickness)
        {
            return Pipes[0].GetDuctThickness(size, defThickness);
        }
		public double GetDuctThickness(Size size, double defThickness)
		{
			return Pipes[0].GetDuctThickness(size, defThickness);
		}
		/// <summary>
		/// ダクトの板厚リスト取得
		/// </summary>
        public DuctThicknessList GetDuctThicknessList()
        {
            return Pipes[0].GetDuctThicknessList();
        }
        /// <summary>
        /// ダクトの板厚リスト設定
        /// </summary>
        public void SetDuctThicknessList(DuctThicknessList ductThicknessList)
        {
            Pipes[0].SetDuctThicknessList(ductThicknessList);
        }

        public DuctThicknessList GetRefrigerantPipeOutSizeList()
        {
            return Pipes[0].GetRefrigerantPipeOutSizeList(false);
        }
        public void SetRefrigerantPipeOutSizeList(DuctThicknessList refrigerantPipeSizeOutList)
        {
            Pipes[0].SetRefrigerantPipeOutSizeList(refrigerantPipeSizeOutList);
        }
        public void UpdateRectDuctOutsize(Size size)
        {
            if (size.IsRectDuctType())
            {
                // Only rectangular ducts are changed. Cardboard ducts add the wall thickness on
                // both sides: a thickness of 13 with W 500 and H 300 gives WOutside 526 and
                // HOutside 326. The 13 passed in is the default used by GetDuctThickness.
                if (size.IsRectCardboardDuctCategory())
                {
                    double thickness = GetDuctThickness(size, 13);
                    double outerSize = thickness * 2;
                    size.WOutside = size.W + outerSize;
                    size.HOutside = size.H + outerSize;
                }
                else
                {
                    // Non-cardboard rectangular ducts take their outside size equal to the nominal
                    // size.
                    size.WOutside = size.W;
                    size.HOutside = size.H;
                }
            }
        }
        public void UpdatePolygonCardboardDuctOutSize(PartsItem partsItem, Size size)
        {
            this.Pipes[0].UpdatePolygonCardboardDuctOutSize(partsItem, size);
        }
        public void UpdateRefrigerantPipeOutSize(Size size)
        {
            this.Pipes[0].UpdateRefrigerantPipeOutSize(size);
        }
        public void UpdateOutSize(PartsItem partsItem, Size size)
        {
            // Both updates act on the same Size object from the first pipe. The polygon cardboard
            // update runs first, then the refrigerant pipe update.
            var pip = this.Pipes[0];
            pip.UpdatePolygonCardboardDuctOutSize(partsItem, size);
            pip.UpdateRefrigerantPipeOutSize(size);
        }
        public bool ContainsPartsSubSet(WiringMaterialInfo info)
        {
            if (info == null)
            {
                return false;
            }

            // A subset with no wiring material never matches. Otherwise the match is decided by
            // IsEqualsByMaterial.
            if (this.WiringMaterial == null)
            {
                return false;
            }
            return this.WiringMaterial.IsEqualsByMaterial(info);
        }
        public bool ContainsPartsSubSet(PartsID pipePartsID, PartsID jointPartsID)
        {
            if (pipePartsID != null && jointPartsID != null)
            {
                foreach (PartsSubSetPipe pip in Pipes)
                {
                    PartsID pipeID = new PartsID(pip.AssemblyPath);
                    // The first pipe whose assembly path equals the given pipe ID decides the
                    // result. If none of its joints' sheet IDs match, false is returned at once
                    // and later pipes are not checked.
                    if (pipePartsID.IsEqual_Original(pipeID))
                    {
                        string sheetID = jointPartsID.SheetID_Original;

                        foreach (PartsSubSetJoint jnt in Joints)
                        {
                            foreach (string jid in jnt.PartsSheets.SheetIDs)
                            {
                                // Stored joint sheet IDs have their language prefix removed before
                                // they are compared with the original sheet ID of the joint.
                                if (PartsID.RemoveSheetIDLanguagePrifix(jid) == sheetID)
                                {
                                    return true;
                                }
                            }
                        }
                        return false;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Uses plain string equality with no prefix removal. err records that some pipe matched
        /// pipeID, and next records whether a joint sheet ID equals jointID.
        /// </summary>
        public bool ContainsPartsSubSet(String pipeID, String jointID)
        {
            bool err = false;
            bool next = false;
            foreach (PartsSubSetPipe pip in Pipes)
            {
                if (pip.SheetID == pipeID)
                {
                    err = true;
                    // next is reset for each matching pipe, so the joint result from the last
                    // matching pipe is the one returned. The break only leaves the sheet-ID loop,
                    // and next stays true while later joints are scanned.
                    next = false;
                    foreach (PartsSubSetJoint jnt in Joints)
                    {
                        foreach (string jid in jnt.PartsSheets.SheetIDs)
                        {
                            if (jid == jointID)
                            {
                                next = true;
                                break;
                            }
                        }
                    }
                }
            }
            return err && next;
        }
        public void SetWiringMaterial(WiringMaterialInfo info)
        {
            // WiringMaterial is assigned even when info is null. In that case the name is left as
            // it was.
            this.WiringMaterial = info;

            WiringMaterialInfo item = this.WiringMaterial;

            if (item != null)
            {
                string cable = "ケーブル";
                // The name is the fixed prefix followed by the text the material supplies, so it
                // is rebuilt each time the material changes.
                this.Name = cable + item.AddPartsSubSetName();
            }
        }
        public DbEntities ReflectWiringMaterial(WiringMaterialInfo info, bool isSizeCheck, DbEntities containerEntities)
        {
            var updateContainers = new DbEntities();

            // The new OutSize is compared with the current WiringMaterial before that field is
            // replaced below, so this check has to stay ahead of the assignment. Passing
            // isSizeCheck false notifies the containers even when the size has not changed. info
            // must not be null.
            if (info.OutSize != WiringMaterial.OutSize || isSizeCheck == false)
            {
                //-----詳細モードではダクトサイズを変更予定のないケーブルダクトを先に作ってしまうので、ここで変更通知しないように制御する
                if (containerEntities != null)
                {
                    var size = new Size();
                    size.Category = "ケーブル系";
                    // A single cable-category Size built from the material's outer size is shared
                    // by every container, and each container decides whether it changes for this
                    // subset's ID.
                    size.Set(info.GetZeroTo10OutSize());
                    foreach (var item in containerEntities.Values)
                    {
                        var container = item as Container;
                        if (container.SizeChangByElCable(this.ID, size))
                        {
                            // Only the containers that report a size change are collected. When
                            // nothing changed, an empty collection is returned.
                            updateContainers.Add(item);
                        }
                    }
                }
            }

            this.WiringMaterial = info;

            WiringMaterialInfo item1 = this.WiringMaterial;

            if (item1 != null)
            {
                string cable = "ケーブル";
                this.Name = cable + item1.AddPartsSubSetName();
            }
            return updateContainers;
        }
        public DbEntities ReflectWiringMaterial(WiringMaterialInfo info, DbEntities containerEntities)
        {
            // The size check stays on, so containers are notified only when the outer size
            // actually changes.
            return ReflectWiringMaterial(info, true, containerEntities);
        }
      
        public WiringMaterialInfo GetWiringMaterial()
        {
            return WiringMaterial;
        }
        public uint CreateElCablePartsSubSet(WiringMaterialInfo info)
        {
            // The new entity is created from this subset. A result that is not a PartsSubSet gives
            // 0, which stands for no entity. Otherwise the new subset gets the wiring material and
            // name, and its ID is returned.
            var elCable = base.CreateEntity(this) as PartsSubSet;

            if (elCable == null)
            {
                return 0;
            }
            elCable.SetWiringMaterial(info);
            return elCable.ID;
        }
        public String GetDuctPressure()
        {
            PartsFolder pipeFolder = GetPipePartsFolder();

            if (pipeFolder == null)
            {
                return "";
            }
            PartsID pipeID = new PartsID(pipeFolder.FolderFullID);
            // Cardboard is checked first, so a cardboard folder reads as low pressure whatever its
            // folder's pressure would say. An empty string means the pressure is unknown.
            if (PartsID.IsCardboardDuct(pipeID.SheetID))
            {
                return "低圧";
            }
            if (pipeID.IsHighPressureDuctFolder())
            {
                return "高圧";
            }
            else if (pipeID.IsLowPressureDuctFolder())
            {
                return "低圧";
            }
            return "";
        }
        public String GetDuctMethod()
        {
            PartsFolder pipeFolder = GetPipePartsFolder();

            if (pipeFolder == null)
            {
                return "";
            }
            PartsID pipeID = new PartsID(pipeFolder.FolderFullID);
            // Checks run in order flange, TDC, cardboard, and the first match wins. An empty
            // string is returned when none match or there is no pipe folder.
            if (pipeID.IsFlangeDuct())
            {
                return "アングル工法";
            }
            if (pipeID.IsTdcDuct())
            {
                return "共板工法";
            }
            if (PartsID.IsCardboardDuct(pipeID.SheetID))
            {
                return "ダンボール";
            }
            return "";
        }
        public String GetDuctMaterial()
        {
            PartsFolder pipeFolder = GetPipePartsFolder();

            if (pipeFolder == null)
            {
                return "";
            }

            // Covers rectangular flange and TDC sheets and cardboard. Spiral and circular sheets
            // return an empty string here, unlike GetFabricateDuctMaterial.
            if (PartsID.IsDuctTdc(pipeFolder.SheetID)
                || PartsID.IsDuctFlange(pipeFolder.SheetID))
            {
                return "亜鉛鉄板";
            }
            else if (PartsID.IsDuctFlangeSus(pipeFolder.SheetID)
                || PartsID.IsDuctTdcSus(pipeFolder.SheetID))
            {
                return "ステンレス鋼板";
            }
            else if (PartsID.IsDuctFlangeGal(pipeFolder.SheetID)
                || PartsID.IsDuctTdcGal(pipeFolder.SheetID))
            {
                return "ガルバリウム鋼板";
            }
            else if (PartsID.IsDuctFlangeVinylChloride(pipeFolder.SheetID)
                || PartsID.IsDuctTdcVinylChloride(pipeFolder.SheetID))
            {
                return "塩ビライニング鋼板";
            }
            else if (PartsID.IsCardboardDuct(pipeFolder.SheetID))
            {
                return "ダンボールダクト";
            }
            return "";
        }
        public String GetFabricateDuctMaterial()
        {
            PartsFolder pipeFolder = GetPipePartsFolder();

            if (pipeFolder == null)
            {
                return "";
            }

            // Like GetDuctMaterial, but it also recognises spiral and circular-flange sheets for
            // each metal. Cardboard is not recognised and returns an empty string.
            if (PartsID.IsDuctTdc(pipeFolder.SheetID)
                || PartsID.IsDuctFlange(pipeFolder.SheetID)
                || PartsID.IsDuctSpiralZn(pipeFolder.SheetID)
                || PartsID.IsCircleDuctFlange(pipeFolder.SheetID))
            {
                return "亜鉛鉄板";
            }
            else if (PartsID.IsDuctFlangeSus(pipeFolder.SheetID)
                || PartsID.IsDuctTdcSus(pipeFolder.SheetID)
                || PartsID.IsDuctSpiralSus(pipeFolder.SheetID)
                || PartsID.IsCircleDuctFlangeSus(pipeFolder.SheetID))
            {
                return "ステンレス鋼板";
            }
            else if (PartsID.IsDuctFlangeGal(pipeFolder.SheetID)
                || PartsID.IsDuctTdcGal(pipeFolder.SheetID)
                || PartsID.IsDuctSpiralGal(pipeFolder.SheetID)
                || PartsID.IsCircleDuctFlangeGal(pipeFolder.SheetID))
            {
                return "ガルバリウム鋼板";
            }
            else if (PartsID.IsDuctFlangeVinylChloride(pipeFolder.SheetID)
                || PartsID.IsDuctTdcVinylChloride(pipeFolder.SheetID))
            {
                return "塩ビライニング鋼板";
            }
            return "";
        }
        public String GetCEQDuctPressure()
        {
            PartsFolder pipeFolder = GetPipePartsFolder();

            if (pipeFolder == null)
            {
                return "";
            }
            PartsID pipeID = new PartsID(pipeFolder.FolderFullID);
            // Flexible, Newhope and pipe ducts are tested first and classed as other before any
            // pressure check. Unlike GetDuctPressure, circular-duct folders count and cardboard
            // gets no special case.
            if (pipeID.IsDuctFlexible()
                || pipeID.IsNewhope()
                || pipeID.IsPipeDuct())
            {
                return "その他";
            }
            if (pipeID.IsHighPressureDuctFolder() || pipeID.IsHighPressureCircleDuctFolder())
            {
                return "高圧";
            }
            else if (pipeID.IsLowPressureDuctFolder() || pipeID.IsLowPressureCircleDuctFolder())
            {
                return "低圧";
            }
            return "";
        }
        public String GetCEQDuctMaterial()
        {
            PartsFolder pipeFolder = GetPipePartsFolder();

            if (pipeFolder == null)
            {
                return "";
            }

            // Same material table as GetFabricateDuctMaterial, plus flexible and pipe ducts mapped
            // to other.
            if (PartsID.IsDuctTdc(pipeFolder.SheetID)
                || PartsID.IsDuctFlange(pipeFolder.SheetID)
                || PartsID.IsDuctSpiralZn(pipeFolder.SheetID)
                || PartsID.IsCircleDuctFlange(pipeFolder.SheetID))
            {
                return "亜鉛鉄板";
            }
            else if (PartsID.IsDuctFlangeSus(pipeFolder.SheetID)
                || PartsID.IsDuctTdcSus(pipeFolder.SheetID)
                || PartsID.IsDuctSpiralSus(pipeFolder.SheetID)
                || PartsID.IsCircleDuctFlangeSus(pipeFolder.SheetID))
            {
                return "ステンレス鋼板";
            }
            else if (PartsID.IsDuctFlangeGal(pipeFolder.SheetID)
                || PartsID.IsDuctTdcGal(pipeFolder.SheetID)
                || PartsID.IsDuctSpiralGal(pipeFolder.SheetID)
                || PartsID.IsCircleDuctFlangeGal(pipeFolder.SheetID))
            {
                return "ガルバリウム鋼板";
            }
            else if (PartsID.IsDuctFlangeVinylChloride(pipeFolder.SheetID)
                || PartsID.IsDuctTdcVinylChloride(pipeFolder.SheetID))
            {
                return "塩ビライニング鋼板";
            }
            else if (PartsID.IsDuctFlexible(pipeFolder.SheetID)
                || PartsID.IsPipeDuct(pipeFolder.SheetID))
            {
                return "その他";
            }
            return "";
        }
        /// <summary>
        /// 管データのシートファイルが存在するかどうか返す
        /// </summary>
        public bool IsPipeSheetFileExist(PartsSubSetPipe pipe)
        {
            if (pipe == null)
            {
                return false;
            }

            // A pipe counts as existing only if its sheet is in the cache and has a non-empty file
            // path.
            return IsSheetFileExist(pipe.SheetID);
        }
        /// <summary>
        /// 継ぎ手データのシートファイルが存在するかどうか返す
        /// </summary>
        public bool IsJointSheetFileExist(int no)
        {
            // Indexes outside 0..Count-1 give false instead of throwing.
            if (no >= 0 && no < Joints.Count)
            {
                return IsJointSheetFileExist(Joints[no]);
            }
            return false;
        }
        /// <summary>
        /// 継ぎ手データのシートファイルが存在するかどうか返す
        /// </summary>
        public bool IsJointSheetFileExist(PartsSubSetJoint joint)
        {
            if (joint == null)
            {
                return false;
            }

            // A joint with no group gives false.
            PartsJointGroup group = joint.GetJointGroup(false);

            if (group == null)
            {
                return false;
            }

            // Every sheet in the group must have a file, so one missing sheet gives false. A group
            // with no items gives true.
            foreach (PartsJointGroupItem item in group)
            {
                if (!IsSheetFileExist(item.SheetID))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// シートデータのシートファイルが存在するかどうか返す
        /// </summary>
        public bool IsSheetFileExist(String sheetID)
        {
            // Uses the database sheet cache, or an empty set when there is none. In that case
            // every lookup misses and false is returned.
            PartsSheets sheets = GetPartsSheets();

            if (sheets == null)
            {
                return false;
            }

            PartsSheet sheet = sheets.GetPartsSheet(sheetID);

            if (sheet == null)
            {
                return false;
            }
            return !String.IsNullOrEmpty(sheet.SheetFilePath);
        }
        public void Optimize()
        {
            // Each joint reports the type-node keys it can drop. Backup runs once for each joint
            // that has something to delete and only then is the deletion done, so a subset with
            // nothing to prune is never backed up.
            if (Joints != null && Joints.Count > 0)
            {
                foreach (PartsSubSetJoint joint in Joints)
                {
                    List<String> list = joint.GetDeleteJointTypeNodeKeysByOptimize();
                    if (list != null && list.Count > 0)
                    {
                        Backup();
                        joint.DeleteJointTypeNodeKeyByOptimize(list);
                    }
                }
            }
        }
        public SpotPartsTreeItem GetPipeTreeItem()
        {
            if (Pipes.Count > 0)
            {
                // The tree item is found through the first pipe's folder full ID. No pipes, or no
                // folder, gives null.
                PartsFolder folder = Pipes[0].GetPartsFolder(false);

                if (folder != null)
                {
                    return Application.SpotPartsTreeSystem.FindTreeItemAll(folder.FolderFullID);
                }
            }
            return null;
        }

        public bool EditPartsSubSetPipe(PartsID pipePartsID,string pipeName)
        {
            if(pipePartsID == null)
            {
                return false;
            }
            Backup();

            // Every pipe is replaced with a single new pipe. Default joints are set only after it
            // is added, so they are based on the new pipe.
            PartsSubSetPipe pip = new PartsSubSetPipe(this);
            pip.AssemblyPath = pipePartsID.FolderFullID;
            pip.SetDefaultJoiningMethod();
            Pipes.Clear();
            Pipes.Add(pip);
            SetPipesDefaultJoint();
            // The name defaults to the pipe's material name and is overridden only by a non-empty
            // pipeName.
            pip.Name = pip.MaterialName;
            if (!String.IsNullOrEmpty(pipeName))
            {
                pip.Name = pipeName;
            }
            return true;
        }
        public bool IsUseGasket()
        {
            // Plan mode always turns gaskets off. Otherwise the drawing setting is read, and false
            // is used when it is missing.
            if (Application.PlanMode)
            {
                return false;
            }

            bool useGaslet = false;

            string gasket = "StaticSettings.Facility.Gasket";

            useGaslet = this.DrawingSettings.GetBoolean(gasket, false);

            return useGaslet;
        }
        public PartsSubSetPipeJoiningMethod GetJoiningMethodWithParts(ChainedItem item, Size routeSize)
        {
            PartsSubSetPipe pipe = null;

            // A route size takes priority over the item's own size when choosing the pipe. With
            // both null, or no matching pipe, the result is null.
            if (routeSize != null)
            {
                pipe = FindPartsSubSetPipe(routeSize);
            }
            else if (item != null)
            {
                pipe = FindPartsSubSetPipe(item.Size);
            }

            if (pipe == null)
            {
                return null;
            }
            return pipe.GetJoiningMethodWithParts(item, routeSize);
        }
        /// <summary>
        /// 指定した経路に対応するものを返す
        /// </summary>
        private PartsSubSetJoint GetPartsSubSetJoint(ChainedItems items)
        {
            if (joints == null)
            {
                return null;
            }

            PartsSubSetJoint retVar = null;

            // Returns the first joint, in list order, whose IsMatch accepts the route items. Null
            // is returned when joints is null or nothing matches.
            foreach (PartsSubSetJoint jnt in joints)
            {
                if (jnt.IsMatch(items))
                {
                    retVar = jnt;
                    break;
                }
            }
            return retVar;
        }

    }
}
