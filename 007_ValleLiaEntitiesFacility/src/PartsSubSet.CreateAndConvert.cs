/*
 * Builds part subsets from parts-sheet folders and rewrites existing subsets during conversion.
 * Static helpers parse joint path strings of the form "path+cap+…|id", and build such strings from
 * joint-group folders with a matching branch shape. They also compare chained items and read
 * refrigerant pipe outer diameters from folder properties. Instance methods fill Pipes and Joints:
 * a PartsSubSetPipe is added first, then a PartsSubSetJoint whose Path is the joint folder's
 * JointGroupName. Other instance methods pick a unique subset name, find a fallback subset ID for
 * a size, and test whether a size fits this subset's medium. The EntityConvert methods call Backup
 * before they change joints, joining methods or names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Windows.Forms;

using System.Runtime.InteropServices;

using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

using ValleLia.Drawing;
using PartsSubSetJointConnectSizeType = ValleLia.Entities.FacilityItems.SizeType;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 部材構成集
	/// </summary>
    public partial class PartsSubSet : SystemEntity, IComparable
	{
        /// <summary>
        /// 継手パスを管パスと継手パスに分割する
        /// </summary>
        /// <param name="path">継手パス</param>
        /// <param name="jointPath">管パス</param>
        /// <param name="capPath">継手パス</param>
        /// <param name="l45Text">継手パス45エルボ)</param>
        /// <param name="strID">識別文字列</param>
        public static void SplitCapPath(string path, ref string jointPath, ref string capPath, ref string l45Text, ref string strID)
        {
            // All four outputs are reset first, so a null or empty path leaves the caller with
            // empty strings rather than its earlier values.
            jointPath = "";
            capPath = "";
            l45Text = "";
            strID = "";
            if (!string.IsNullOrEmpty(path))
            {
                string[] pipes;
                string[] cap1;
                char[] splitchars = { '|' };
                // The text before the first '|' is the joint path and the text after it, if any,
                // is the identifier; any further '|' sections are ignored. Example: "A+B|X" gives
                // strID "X" and continues with "A+B".
                cap1 = path.Split(splitchars);
                if (cap1 != null && cap1.Length > 0)
                {
                    // The whole first section is kept as jointPath, and it is replaced below only
                    // when that section contains a '+'.
                    jointPath = cap1[0];
                    if (cap1.Length > 1)
                        strID = cap1[1];
                    splitchars = new char[] { '+' };
                    // Example: "A+B" gives pipes ["A","B"] and jointPath "A"; "A" alone keeps
                    // jointPath "A" and leaves capPath empty.
                    pipes = cap1[0].Split(splitchars);
                    if (pipes != null)
                    {
                        if (pipes.Length > 1)
                        {
                            jointPath = pipes[0];
                            // A second segment starting with "GUID\" is already a complete cap
                            // path. Otherwise it is taken as a folder ID that is placed into the
                            // PartsID of the first segment, and that PartsID's full ID is used.
                            if (pipes[1].StartsWith(@"GUID\"))
                            {
                                capPath = pipes[1];
                            }
                            else
                            {
                                ValleLia.Tools.PartsID partsId = new ValleLia.Tools.PartsID(pipes[0]);
                                partsId.FolderID = pipes[1];
                                capPath = partsId.FolderFullID;
                            }

                        }
                        // A third segment only sets the 45° elbow label, and its own text is not
                        // kept. Example: "F+C+L-45" gives l45Text "45°エルボ", which is the form
                        // GetShapeTypeJointList produces.
                        if (pipes.Length > 2)
                        {
                            l45Text = "45°エルボ";
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 継手パスを管パスと継手パスに分割する
        /// </summary>
        /// <param name="path">継手パス</param>
        /// <param name="jointPath">管パス</param>
        /// <param name="capPath">継手パス</param>
        /// <param name="strID">識別文字列</param>
        public static void SplitCapPath(string path, ref string jointPath, ref string capPath, ref string strID)
        {
            // This overload passes a local for the elbow label and drops it, for callers that only
            // need the path, cap and identifier.
            string l45Text = null;
            SplitCapPath(path, ref jointPath, ref capPath, ref l45Text, ref strID);
        }
        /// <summary>
        /// 三分岐以上の継手シートリストを取得する
        /// </summary>
        /// <param name="sheets">継手サブシートパーツ</param>
        /// <param name="group">継手グループパーツ</param>
        /// <param name="shapeBase">継手基本形状</param>
        /// <param name="shape">継手形状リスト</param>
        /// <returns></returns>
        public static List<string> GetShapeTypeJointList(PartsSheets sheets, PartsJointGroup group, String shapeBase, params string[] shape)
        {
            PartsFolder folder;
            string[] paths;
            string[] pipes;
            int n;
            string capID;
            int i, j;
            List<string> capIDs = new List<string>();
            if (sheets != null && group != null)
            {
                // The first pass only records whether the group has any L-45 item, because later
                // only the count of this list is tested.
                List<string>L45ItemIds=new List<string>();
                foreach (PartsJointGroupItem item in group)
                {
                    if (item.ShapeType == @"L-45")
                    {
                        L45ItemIds.Add(item.FolderID);
                    }
                }
                foreach (PartsJointGroupItem item in group)
                {
                    string type = item.ShapeType;
                    if (!string.IsNullOrEmpty(type))
                    {
                        // A group item qualifies when its ShapeType equals one of the requested
                        // shapes. The break further down stops the scan after the first match is
                        // handled, so a shape listed twice adds its folder once.
                        for (i = 0; i < shape.Length; i++)
                        {
                            if (type == shape[i])
                            {
                                folder = sheets.GetPartsFolder(item.FolderFullID);
                                if (folder != null && folder.ItemIDs != null && folder.ItemIDs.Count > 0)
                                {
                                    // Folders whose "部材配置の非表示" property equals "TRUE" are skipped.
                                    // A missing property reads as "FALSE", so such a folder is
                                    // kept.
                                    string forNotSelect = "TRUE";
                                    if(folder.GetPropertyValue("部材配置の非表示","FALSE")!=forNotSelect)
                                    { 
                                        PartsItem tag = folder.GetPartsItem(folder.ItemIDs[0]);
                                        // The chained-item count of the folder's first item must
                                        // fit the shape type's port number, as decided by
                                        // Movement.IsMatchPortNoForShapeType.
                                        if (tag != null && tag.ChainedItems != null && (Movement.IsMatchPortNoForShapeType(type, (short)tag.ChainedItems.Count)))
                                        {
                                            // Without a shape base, the folder's full ID is added
                                            // as it is.
                                            if (string.IsNullOrEmpty(shapeBase))
                                            {
                                                capIDs.Add(folder.FolderFullID);
                                            }
                                            else
                                            {
                                                // Each RouteJointTypes entry whose first '+' segment
                                                // equals shapeBase yields the folder ID followed by
                                                // the entry's remaining non-empty segments. Example:
                                                // folder "F" with entry "P+C" and shapeBase "P"
                                                // gives "F+C".
                                                paths = folder.RouteJointTypes.ToArray();
                                                for (j = 0; j < paths.Length; j++)
                                                {
                                                    char[] splitChar = { '+' };
                                                    pipes = paths[j].Split(splitChar);
                                                    if (pipes.Length > 0)
                                                    {
                                                        if (shapeBase == pipes[0])
                                                        {
                                                            capID = folder.FolderFullID;
                                                            for (n = 1; n < pipes.Length; n++)
                                                            {
                                                                if (!string.IsNullOrEmpty(pipes[n]))
                                                                {
                                                                    capID = capID + "+" + pipes[n];
                                                                }
                                                            }
                                                            capIDs.Add(capID);
                                                            // The "+L-45" variant is added only when the group
                                                            // has an L-45 item and capID gained at least one
                                                            // segment. Example: "F+C" also adds "F+C+L-45",
                                                            // while a bare "F" adds nothing more.
                                                            if (L45ItemIds.Count > 0)
                                                            {
                                                                if (capID.Contains("+"))
                                                                {
                                                                    capIDs.Add(capID + "+L-45");
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Both returns give the same list, which is empty when sheets or group is null or
                // nothing matched.
                return capIDs;
            }
            return capIDs;
        }

        /// <summary>
        /// サブセットタグ＋ソート識別子が一致するかどうか
        /// </summary>
        /// <param name="key">サブセットソート識別子</param>
        /// <param name="value">サブセットタグ</param>
        /// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
        public static bool StartWithSystemKey(string key, string value)
        {
            // The key matches when it starts with the value directly, or after a "_" or "/"
            // prefix. Example: key "_ABC1" with value "ABC" gives true. A null key throws.
            if (!key.StartsWith("_" + value) && !key.StartsWith(value) && !key.StartsWith("/" + value))
                return false;
            return true;
        }
        /// <summary>
        /// 同部材でサイズ２の反転管ならば真
        /// </summary>
        /// <param name="sizeOnly">同部材ならば真</param>
        /// <param name="mainSizeCount">主サイズ（呼径）数（部材サイズ１の数）</param>
        /// <param name="item1">比較ダクトアイテム</param>
        /// <param name="item2">比較ダクトアイテム</param>
        /// <param name="sizetable">サイズテーブル</param>
        /// <returns>　</returns>
		[return: MarshalAs(UnmanagedType.U1)]
        public static bool IsReverseChainedItem(
            [MarshalAs(UnmanagedType.U1)] bool sizeOnly, 
            short mainSizeCount,
            ChainedItem item1, ChainedItem item2,
            SizeTable sizetable
            )
        {
            // A null item, or a main size count of 2, always gives false.
            if (item1 != null && item2 != null && mainSizeCount != 2)
            {
                // With no main sizes and sizeOnly set, the items are not treated as reversed.
                if (mainSizeCount == 0 && sizeOnly)
                    return false;
                // Sizes that differ under the size table give true before any type is compared.
                if (!item1.Size.IsEquals(item2.Size, sizetable))
                    return true;
                // With sizeOnly set, equal sizes are enough to give false.
                if (sizeOnly)
                    return false;
                string cType1 = item1.ConnectTypeNameWithoutModify;
                string cType2 = item2.ConnectTypeNameWithoutModify;
                // Otherwise the items count as reversed unless insert type, pipe type and
                // unmodified connect type all match. Example: equal sizes but different
                // PipeTypeName gives true.
                if (item1.InsertTypeName == item2.InsertTypeName
                && item1.PipeTypeName == item2.PipeTypeName && cType1 == cType2)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// 異径管のサイズのみで部材が識別出来るならば真
        /// </summary>
        /// <param name="partsID">部材配置シートID</param>
        /// <param name="partsSheets">部材配置シート管理クラス</param>
        /// <returns>真：サイズのみで識別可、偽：サイズのみで識別不可</returns>
		[return: MarshalAs(UnmanagedType.U1)]
        public static bool IsSameSizeOnlyParts(PartsID partsID, PartsSheets partsSheets)
        {
            // A temporary joint data object is filled from the folder of partsID. Its JointName is
            // set to a fixed text, and its sizes and junction conditions come from
            // UpdateFromParts.
            PartsSubSetJointData jointdata = new PartsSubSetJointData(partsSheets);
            jointdata.JointName = "name";
            jointdata.AssemblyPath = partsID.FolderFullID;
            jointdata.UpdateFromParts(jointdata.GetPartsFolder(partsSheets));
            // Without junction conditions, an entry at index 1, or at least one size row, the
            // result is false.
            if(jointdata.JunctionConditions!=null && 
                jointdata[1] != null && jointdata.PartsSizies!=null && 
                jointdata.PartsSizies.Count >0)
            {
                // Rows are compared only when entry 1 uses table sizes and the first row holds
                // more than one value. In every other case that passes the check above, the result
                // is true.
                if (jointdata[1].SizeType == PartsSubSetJointConnectSizeType.Table)
                {
                    if (jointdata.PartsSizies[0].Count > 1)
                    {
                        int v;
                        foreach (List<double> sz in jointdata.PartsSizies)
                        {
                            // Every row must repeat its first value. Example: [20,20] passes,
                            // while [20,25] returns false at once.
                            for (v=1;v<sz.Count;v++)
                            {
                                if(sz[0]!=sz[v])
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }

                return true;
            } 
            return false;
        }
        /// <summary>
        /// 冷媒管継手の挿し込み管外径リストを得る
        /// （呼び径リストの見直しにより新設）
        /// 3系列の冷媒管配管用銅管または、2系列の冷媒管を対象とする（他では使用しない）
        /// </summary>
        /// <param name="partsID">フォルダID</param>
        /// <param name="partsSheets">部材配置DB管理クラス</param>
        /// <returns>サイズリスト</returns>
        public static DuctThicknessList GetRefrigerantPipeDefaultOutSizeList(PartsID partsID, PartsSheets partsSheets)
        {
            // In this list, DuctSize holds the nominal size and Thickness holds the outer
            // diameter.
            DuctThicknessList outSizeList=new DuctThicknessList();
            PartsFolder folder = partsSheets.GetPartsFolder(partsID);
            if(folder!=null)
            {
                string sizeType=folder.GetPropertyValue("サイズ種類", "");
                // For the three-category type, sizes come from the folder's "サイズリスト" property.
                // Each outer diameter is read from a property named "外径[size]". Example: size 9.52
                // reads key "外径[9.52]".
                if(Size.IsRefrigerantPipe3Category(sizeType))
                {
                    foreach(double sz in GetRefrigerantPipe3SizeList(folder.GetPropertyValue("サイズリスト", "")))
                    {
                        string defValue="";
                        string key="外径[" + sz + "]";
                        double thickness =
                            StringConvert.ToDouble(folder.GetPropertyValue(key, defValue));
                        DuctThicknessItem dtItem=new DuctThicknessItem();
                        dtItem.DuctSize=sz;
                        dtItem.Thickness=thickness;
                        outSizeList.Add(dtItem);
                    }
                }
                else if (Size.IsRefrigerantPipe2Category(sizeType))
                {
                    // For the two-category type, items are read in ItemIDs order, and reading
                    // stops at the first ID that does not start with "6.4". Only that leading run
                    // is used, and the list is empty if the first ID does not match.
                    foreach(string id in folder.ItemIDs)
                    {
                        if(!id.StartsWith("6.4"))
                        {
                            break;
                        }
                        PartsItem item = folder.GetPartsItem(id);
                        if (item != null)
                        {
                            // Each item's "サイズ②" becomes the size and its "外径②" becomes the outer
                            // diameter.
                            double inSz = StringConvert.ToDouble(item.GetPropertyValue("サイズ②"));
                            double outSz = StringConvert.ToDouble(item.GetPropertyValue("外径②"));
                            DuctThicknessItem dtItem = new DuctThicknessItem();
                            dtItem.DuctSize = inSz;
                            dtItem.Thickness = outSz;
                            outSizeList.Add(dtItem);
                        }
                    }
                }
            }
            // A missing folder or any other size type returns an empty list.
            return outSizeList;
        }
        /// <summary>
        /// サブセットを作成する
        /// </summary>
        /// <param name="ents">データベース管理クラス</param>
        /// <returns>サブセット名</returns>
        public string GetCircleDuctPartsSubSetName(DbEntities ents)
		{
			// The fixed circular-duct name is passed to GetPartsSubSetName, which adds a "(n)"
			// suffix when the name is already taken.
			string keyName="円形フランジダクト(低圧) 亜鉛鉄板";
			return GetPartsSubSetName(keyName, ents);
		}

        /// <summary>
        /// 円形ダクトタイプのサブセットを作成する
        /// </summary>
        /// <param name="name">サブセット名称</param>
        /// <returns>成否</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool CreateCircleDuctPartsSubSet(string name)
		{
			// Name is set before creation, so it stays set even if CreatePartsSubSet fails.
			Name = name;
            PartsID pipeId = PartsID.GetCircleDuctLowFolderPartsID();
            PartsID jointId = PartsID.GetCircleDuctElbowFolderPartsID();
			// The two-ID overload is used, so no custom names are given and joint nodes use the
			// default flag true.
			bool b = CreatePartsSubSet(pipeId, jointId);
			GC.KeepAlive(this);

			return b;

		}
        /// <summary>
        /// サブセットを作成する
        /// </summary>
        /// <param name="pipePartsID">管部材配置シートID</param>
        /// <param name="pipeName">配管サブセット名　又は未設定</param>
        /// <param name="jointPartsID">継手部材配置シート</param>
        /// <param name="jointName">継手サブセット名　又は未設定</param>
        /// <param name="jointDefaultFlag">部材による継手ノード設定の有無</param>
        /// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool CreatePartsSubSet(PartsID pipePartsID, string pipeName, PartsID jointPartsID, string jointName, [MarshalAs(UnmanagedType.U1)] bool jointDefaultFlag)
		{
			// Null IDs return false without any change to Pipes or Joints.
			if(pipePartsID != null && jointPartsID != null)
			{
				string jointGroupName = null;
				PartsFolder folder;
				// The joint folder is checked first, so a folder without a joint group name
				// returns false before any pipe is added.
				folder = GetPartsFolder(jointPartsID.SheetID, jointPartsID.FolderID);
				if(folder!=null)
				{
					jointGroupName = folder.JointGroupName;
				}
				if(string.IsNullOrEmpty(jointGroupName))
				{
					GC.KeepAlive(this);
					return false;
				}

                PartsSubSetPipe pipe = new PartsSubSetPipe(this);

				pipe.AssemblyPath = pipePartsID.FolderFullID;
				// The joining method is set before the pipe is added, and SetPipesDefaultJoint
				// runs only after the pipe is in Pipes.
				pipe.SetDefaultJoiningMethod();

				Pipes.Add(pipe);

				SetPipesDefaultJoint();

                // サブ部材構成名
                pipe.Name = pipe.MaterialName;
                if(!string.IsNullOrEmpty(pipeName))
                {
                    pipe.Name = pipeName;
                }

                PartsSubSetJoint joint = new PartsSubSetJoint(this);

                // シートの言語IDを得る
                SpotPartsTreeLanguage lang_id = PartsSheet.GetLanguage(jointPartsID.SheetID);

                // The joint takes the language of the joint ID's sheet.
                joint.Language = lang_id;

				// The joint's Path is the folder's group name, not the folder ID.
				joint.Path = jointGroupName;
				joint.SetNodesDefault(jointDefaultFlag );

                // サブ部材構成名
                joint.Name = jointGroupName;
                if(!string.IsNullOrEmpty(jointName))
                {
                    joint.Name = jointName;
                } 

                if(Joints != null)
				{
					// Only Joints[0] is compared, so the joint is skipped only when the first
					// joint has the same Path. If Joints is null, no joint is added and the method
					// still returns true.
					if(Joints.Count == 0 || (Joints.Count > 0 && Joints[0].Path != joint.Path))
						Joints.Add(joint);
				}
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}
			GC.KeepAlive(this);
			return true;

		}
        /// <summary>
        /// サブセットを作成する
        /// </summary>
        /// <param name="partsID">フォルダ内配管部材のリスト番号</param>
        /// <param name="jointPartsID">継手グループシーケンス番号（結合専用）</param>
        /// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool CreatePartsSubSet(PartsID partsID, PartsID jointPartsID)
		{
            // Null names and a true node flag are passed, so the pipe uses its material name and
            // the joint uses its group name.
            return CreatePartsSubSet(partsID, null, jointPartsID, null, true);
		}

	/// <summary>
	/// サブセット名が一致しないサブセット名を作成する
	/// </summary>
	/// <param name="subSetName">サブセット名</param>
	/// <param name="ents">データベース管理クラス</param>
	/// <returns>サブセット名</returns>
		public string GetPartsSubSetName(string subSetName, DbEntities ents)
		{
			// With ents null, the name is returned unchanged.
			string newSubSetName=subSetName;
			if(ents != null)
			{
				bool b = true;
				int n = 2;
				while(b)
				{
					// Each pass scans all entities and, on a clash, moves to the next numbered
					// candidate. Example: if "X" and "X(2)" exist, pass one yields "X(2)", pass
					// two yields "X(3)", and pass three finds no clash.
					b = false;
					foreach (PartsSubSet s in ents.Values)
					{
						if (s != null && s.Name == newSubSetName)
						{
							newSubSetName = string.Format("{0}{1}{2}{3}", subSetName, "(", n, ")");
							b = true;
							break;
						}
					}
					// The search ends once n reaches 10, so "(9)" is the highest candidate, and it
					// is returned as it stands.
					n++;
					if (n >= 10)
						break;
				}
			}
				
			GC.KeepAlive(this);
			return newSubSetName;
		}

	/// <summary>
	/// 継手パーツサブセットにサイズが含まれるか
	/// </summary>
	/// <param name="sizetable">サイズテーブル</param>
	/// <param name="keySize">サイズ</param>
	/// <returns>払出すサブセットがないなら真</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsExistPipeSize(SizeTable sizetable, Size keySize)
		{

			// With no pipe for the size, the result is true, which matches the summary's "no
			// subset to hand out" meaning.
			PartsSubSetPipe pipe = FindPartsSubSetPipe(keySize);
			if(pipe == null)
			{
				return true;
			}
			bool b = pipe.IsExistPipeSize(sizetable, keySize);
			GC.KeepAlive(this);
			return b;
		}

        /// <summary>
        /// サイズにあった部材構成集を取得する
        /// </summary>
        /// <param name="keySize">サイズ</param>
        /// <returns>部材構成集ID</returns>
		public uint GetPipeWedgeSubSet(Size keySize)
		{
			// A size outside the pipe category keeps this subset's own ID.
			if(!keySize.IsPipeCategory())
			{
				GC.KeepAlive(this);
				return ID;
			}
			// If this subset already holds the size, its own ID is kept.
			if(IsExistPipeSize(Size.GetSizeTable(DocumentSettings), keySize))
			{
				return ID;
			}
			uint newID = 0;
			string comparePipeName;
			int m;
			int idx;
			int pIdx;
			// The pipe type defaults to "鋼管" when this subset's tag has no second '\' segment.
			// Example: tag "A\B" gives pipe type "B".
			string pipeType="鋼管";
			PartsSubSetOrder pOder=new PartsSubSetOrder();
			pOder.Load(DocumentSettings);

            // サブセットタグを分解する
            string tagString = this.GetSubsetShortKey();
			if(!string.IsNullOrEmpty(tagString))
			{
				char[] splitChar = { '\\' };
				string[] strings = tagString.Split(splitChar);
				if (strings.Length > 1)
				{
					pipeType = strings[1];
				}
			}
			m = 0;
			while (newID == 0)
			{
				// The best order index is reset on each pass, so the second pass picks on its own.
				pIdx = -1;
                foreach (PartsSubSet subSet in FindEntities(typeof(PartsSubSet)).Values)
                {
                    if (subSet != null)
                    {
                        // サブセットタグを分解する
                        string tag = subSet.GetSubsetShortKey();
                        if (!string.IsNullOrEmpty(tag))
                        {
                            char[] splitChar = { '\\' };
                            string[] strings = tag.Split(splitChar);
                            // Candidates are subsets whose tag names the same pipe type and that
                            // hold the size.
                            if (strings.Length > 1 && pipeType == strings[1])
                            {
                                if (subSet.IsExistPipeSize(Size.GetSizeTable(DocumentSettings), keySize))
                                {
                                    idx=pOder.IndexOf(subSet.Name);
                                    // The first candidate is always taken, and a later one
                                    // replaces it only when its name is in the order list ahead of
                                    // the current one. Example: order indexes -1, 3, 1 in scan
                                    // order pick the third subset, because -1 leaves pIdx negative
                                    // and 3 is then beaten by 1.
                                    if(pIdx<0 || (idx>=0 && idx<pIdx))
                                    {
                                        pIdx = idx;
                                        newID = subSet.ID;
                                    }
                                }
                            }
                        }
                    }
                }
				// If nothing is found under another pipe type, one more pass uses "鋼管". At most
				// two passes run, and 0 is returned if neither finds a subset.
				if (pipeType == "鋼管")
					break;
				pipeType = "鋼管";
				m++;
				if (m >= 2)
				{
					break;
				}
			}
			GC.KeepAlive(this);
			return newID;
		}
        /// <summary>
        /// サイズが部材構成集の媒体に合致するならば真
        /// </summary>
        /// <param name="size">サイズ</param>
        /// <returns>真：合致する　偽：右記以外</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsMatchSize(Size size)
		{
			// The subset kind is tested in this order: duct, then electric, then pipe. Any other
			// kind, or a failed check, gives false.
			if(IsDuct())
			{
				if(!size.IsDuctCategory())
				{
					return false;
				}
				// Rectangular and circular duct subsets need the matching duct category. Other
				// duct subsets accept only sizes for which IsPipeType is true.
				if (IsRectDuct())
				{
					if (!size.IsRectDuctCategory())
					{
						return false;
					}
					GC.KeepAlive(this);
					return true;
				}
				if (IsCircleDuct())
				{
					if (!size.IsCircleDuctCategory())
					{
						return false;
					}
					GC.KeepAlive(this);
					return true;
				}
				if (size.IsPipeType())
				{
					GC.KeepAlive(this);
					return true;
				}
			}
            else if(IsElectric())
            {
                // An electric subset needs an electric size whose sub-category matches one of its
                // own kinds, for example a rack size with a rack subset.
                if(!size.IsElCategory())
                {
                    return false;
                }
                if (size.IsElRackCategory() && IsElRack())
                    return true;
                if (size.IsElDuctCategory() && IsElDuct())
                    return true;
                if (size.IsElBusductCategory() && IsElBusduct())
                    return true;
                if (size.IsElLacewayCategory() && IsElLaceway())
                    return true;
                if (size.IsElCablePipeCategory() && IsElCablePipe())
                    return true;
                if (size.IsElPipeCategory() && IsElPipe())
                    return true;
            }

            else if (IsPipe())
			{
                if (size.IsPipeCategory())
                {
                    // Refrigerant two- and three-category subsets need a size of the same
                    // category. Other pipe subsets accept sizes for which IsPipeType is true.
                    if(IsRefrigerantPipe2())
                    {
                        if (!size.IsRefrigerantPipe2Category())
                        {
                            return false;
                        }
                        GC.KeepAlive(this);
                        return true;
                    }
                    if(IsRefrigerantPipe3())
                    {
                        if (!size.IsRefrigerantPipe3Category())
                        {
                            return false;
                        }
                        GC.KeepAlive(this);
                        return true;
                    }
                    if (size.IsPipeType())
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
			}
            return false;
		}
        /// <summary>
        /// 配管電気媒体サブセットを作成する
        /// </summary>
        /// <param name="keyName">配管電気部材名</param>
        /// <returns>成否</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool CreateElectricPartsSubSet(string keyName)
        {
            PartsID pipeId=null;
            PartsID jointId=null;
            
                //キー部材
            if (keyName == "ケーブルラック")
            {
                pipeId = PartsID.GetElRackFolderPartsID();
                jointId = PartsID.GetElRackJointFolderPartsID();
            }
            else if (keyName == "ケーブルダクト")
            {
                pipeId = PartsID.GetElDuctFolderPartsID();
                jointId = PartsID.GetElDuctJointFolderPartsID();
            }
            else if (keyName == "レースウェイ")
            {
                pipeId = PartsID.GetElLacewayFolderPartsID();
                jointId = PartsID.GetElLacewayJointFolderPartsID();
            }
            else if (keyName == "バスダクト")
            {
                pipeId = PartsID.GetElBusductFolderPartsID();
                jointId = PartsID.GetElBusductJointFolderPartsID();
            }
            else if (keyName == "薄鋼電線管")
            {
                pipeId = PartsID.GetElPipeThinFolderPartsID();
                jointId = PartsID.GetElPipeThinJointFolderPartsID();
            }
            else if (keyName == "厚鋼電線管")
            {
                pipeId = PartsID.GetElPipeThickFolderPartsID();
                jointId = PartsID.GetElPipeThickJointFolderPartsID();
            }
            else if (keyName == "電気可とう管")
            {
                pipeId = PartsID.GetElFlexiblePipeFolderPartsID();
                jointId = PartsID.GetElFlexiblePipeBendFolderPartsID();
            }
            else if (keyName == "配線")
            {
                pipeId = PartsID.GetElWireFolderPartsID();
            }
            else if (keyName == "器具")
            {
                pipeId = PartsID.GetElMachineFolderPartsID();
            }

            // An unknown key returns false before Name or Pipes change.
            if (pipeId == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            // The pipe is added before the joint folder is checked. If no group name is found, the
            // method returns false, but the name and pipe stay in place.
            this.Name = keyName;
            PartsSubSetPipe pipe = new PartsSubSetPipe(this);
            pipe.AssemblyPath = pipeId.FolderFullID;
            pipe.SetDefaultJoiningMethod();
            pipe.Name = keyName;
            Pipes.Add(pipe);
            SetPipesDefaultJoint();

            if(jointId!=null)
            { 
                PartsSubSetJoint joint = new PartsSubSetJoint(this);
                string jointGroupName = null;
                PartsFolder folder=null;
                folder = GetPartsFolder(jointId.SheetID, jointId.FolderID);
                if(folder!=null)
                {
                    jointGroupName=folder.JointGroupName;
                }
                if(string.IsNullOrEmpty(jointGroupName))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                joint.Language = PartsSheet.GetLanguage(jointId.SheetID);
                // Steel conduits and flexible conduit use fixed joint names and
                // SetNodesDefault(false). The other kinds use the key name and true.
                if (keyName == "薄鋼電線管")
                {
                    joint.Path = jointGroupName;
                    joint.SetNodesDefault(false);
                    joint.Name = "薄鋼電線管用附属品";
                }
                else if (keyName == "厚鋼電線管")
                {
                    joint.Path = jointGroupName;
                    joint.SetNodesDefault(false);
                    joint.Name = "厚鋼電線管用附属品";
                }
                else if (keyName == "電気可とう管")
                {
                    joint.Path = jointGroupName;
                    joint.SetNodesDefault(false);
                    joint.Name = "電気ベンド";
                }
                else
                {
                    joint.Path = jointGroupName;
                    joint.SetNodesDefault(true);
                    joint.Name = keyName;
                }
                // The joint is added without the duplicate-Path check that CreatePartsSubSet
                // makes.
                Joints.Add(joint);
            }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// ダンボールダクトサブセットを作成する
        /// </summary>
        /// <param name="keyName">配管電気部材名</param>
        /// <returns>成否</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool CreateCardboardDuctPartsSubSet(string keyName)
        {
            PartsID pipeId=null;
            PartsID jointId = null;

            //キー部材
            if (keyName == "ダンボールダクト(矩形)")
            {
                // All four cardboard shapes share the same joint folder and differ only in the
                // pipe folder.
                pipeId = PartsID.GetDuctRectCardboardDuctFolderPartsID();
                jointId = PartsID.GetDuctCardboardDuctJointFolderPartsID();
            }
 			else if (keyName == "ダンボールダクト(六角形)")
           {
                pipeId = PartsID.GetDuctHexagonCardboardDuctFolderPartsID();
                jointId = PartsID.GetDuctCardboardDuctJointFolderPartsID();
            }
 			else if (keyName == "ダンボールダクト(八角形)")
           {
                pipeId = PartsID.GetDuctOctagonCardboardDuctFolderPartsID();
                jointId = PartsID.GetDuctCardboardDuctJointFolderPartsID();
            }
 			else if (keyName == "ダンボールダクト(十二角形)")
           {
                pipeId = PartsID.GetDuctDodecagonCardboardDuctFolderPartsID();
                jointId = PartsID.GetDuctCardboardDuctJointFolderPartsID();
            }

            if (pipeId == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            this.Name = keyName;
            PartsSubSetPipe pipe = new PartsSubSetPipe(this);
            pipe.AssemblyPath = pipeId.FolderFullID;
            pipe.SetDefaultJoiningMethod();
            pipe.Name = keyName;
            Pipes.Add(pipe);
            SetPipesDefaultJoint();

            if(jointId!=null)
            { 
                PartsSubSetJoint joint = new PartsSubSetJoint(this);
                string jointGroupName = null;
                PartsFolder folder=null;
                folder = GetPartsFolder(jointId.SheetID, jointId.FolderID);
                if(folder!=null)
                {
                    jointGroupName=folder.JointGroupName;
                }
                if(string.IsNullOrEmpty(jointGroupName))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                // No joint name is set here, unlike in the electric and general creation methods.
                joint.Language = PartsSheet.GetLanguage(jointId.SheetID);
                joint.Path = jointGroupName;
                joint.SetNodesDefault(true);
                Joints.Add(joint);
            }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// 冷媒用継手を冷媒継手(2管式)に変更する
        /// </summary>
        public void EntityConvert()
        {
            // Backup runs before any joint is changed, even when no joint matches.
            this.Backup();
            if (Joints!=null)
            {
                for (int i = 0; i < Joints.Count; i++)
                {
                    string value = "冷媒用継手_冷媒";
                    // Each joint at the old refrigerant path is replaced by a new object. Only its
                    // name, path and node default are set, so no other setting of the old joint is
                    // copied.
                    if (Joints[i].Path == value)
                    {
                        var newJoint = new PartsSubSetJoint(this);
                        newJoint.Name = "冷媒継手(2管式)";
                        newJoint.Path = "冷媒用継手_冷媒継手(2管式)";
                        newJoint.SetNodesDefault(false);
                        Joints[i] = newJoint;
                    }
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 既定継手で部材構成継手を追加し直す
        /// 冷媒管では名称と接合方法の材質を更新する
        /// </summary>
        public void EntityConvert2()
        {
            int i,j;
            string pathkey=null;
            string value = null;
            // The method returns without Backup when there are no pipes or the first pipe gives no
            // default joint key, so nothing is recorded when nothing changes.
            if (Pipes == null || Pipes.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            pathkey = null;
            if(Pipes[0].GetDefaultJoint(ref pathkey)==false)
            {
                GC.KeepAlive(this);
                return;
            }
            if (string.IsNullOrEmpty(pathkey))
            {
                GC.KeepAlive(this);
                return;
            }
            this.Backup();
            if (Joints != null)
            {
                // For a refrigerant first pipe, the pipe name is taken from the folder's "名称"
                // property and all joints are cleared. Pair-tube material names in the joining
                // methods become "冷媒管(2管式)".
                if(Pipes[0].IsRefrigerantPipe())
                {
                    PartsFolder folder=Pipes[0].GetPartsFolder(false);
                    if(folder!=null)
                    {
                        string key="名称";
                        Pipes[0].Name = folder.GetPropertyValue(key);
                    }
                    Joints.Clear();
                    if (Pipes[0].JoiningMethods != null && Pipes[0].JoiningMethods.Count > 0)
                    {
                        for (j = 0; j < Pipes[0].JoiningMethods.Count; j++)
                        {
                            value = "冷媒管ペアチューブ";
                            if (Pipes[0].JoiningMethods[j].Material == value)
                            {
                                value = "冷媒管(2管式)";
                                Pipes[0].JoiningMethods[j].Material = value;
                            }
                            value = "冷媒管ペアチューブ";
                            if (Pipes[0].JoiningMethods[j].PipeMaterial == value)
                            {
                                value = "冷媒管(2管式)";
                                Pipes[0].JoiningMethods[j].PipeMaterial = value;
                            }
                        }
                    }
                }
                // L-90 and L-45 nodes are removed from the remaining joints. After the refrigerant
                // Clear this loop has nothing to do.
                for (i = 0; i < Joints.Count; i++)
                {
                    if (Joints[i].JointTypeNodes != null && Joints[i].JointTypeNodes.Count>0)
                    {
                        value = "L-90";
                        Joints[i].JointTypeNodes.Remove(value);
                        value = "L-45";
                        Joints[i].JointTypeNodes.Remove(value);
                    }
                }
                // A joint is then added for the first pipe's default joint key, whichever branch
                // ran above.
                AddPartsSubSetJoint(pathkey);
            }
        }
        /// <summary>
        /// 特定フォルダの配管部材で接合方法の管材質をステンレス鋼管に変更する
        /// </summary>
        public void EntityConvert3()
        {
            int i;
            string value = null;
            if (Pipes == null || Pipes.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            // The change applies only when the first pipe's sheet ID, with its language prefix
            // removed, equals this index, and its folder ID is one of "100" to "104".
            string index = "1-01-01-02-101";
            if (PartsID.RemoveSheetIDLanguagePrifix(Pipes[0].SheetID) != index )
            {
                GC.KeepAlive(this);
                return;
            }
            string folderID = Pipes[0].FolderID;
            if (folderID != "100" && folderID != "101" && folderID != "102"
                && folderID != "103" && folderID != "104")
            {
                GC.KeepAlive(this);
                return;
            }
            if (Pipes[0].JoiningMethods == null || Pipes[0].JoiningMethods.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            // After Backup, every joining method of the first pipe gets the stainless pipe
            // material, whatever its earlier value.
            this.Backup();
            if (Pipes[0].JoiningMethods != null && Pipes[0].JoiningMethods.Count > 0)
            {
                for (i = 0; i < Pipes[0].JoiningMethods.Count; i++)
                {
                    value = "ステンレス鋼管";
                    Pipes[0].JoiningMethods[i].PipeMaterial = value;
                }
                GC.KeepAlive(this);
                return;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ダクト路線の自由曲線、角度設定、矩形楕円ダクトサイズの互換性
        /// </summary>
        public void EntityConvert03000100()
        {
            if (Pipes == null || Pipes.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            this.Backup();
            // Only the first pipe is reset to its default folder and size category.
            Pipes[0].SetDefaultFolderAndSizeCategory();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ブロック系統サブセットの歯付継手の年度継承表を補正
        /// </summary>
        public void EntityConvert03010002()
        {
            if (Pipes == null || Pipes.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            this.Backup();
            // The conversion table is fetched once and applied to every joining method of every
            // pipe.
            PathConvertInfos infos = PartsSubSetInfos.GetSURapJointfrom2015ConvertInfo();
            foreach (PartsSubSetPipe pipe in Pipes)
            {
                foreach (PartsSubSetPipeJoiningMethod joiningMethod in pipe.JoiningMethods)
                {
                    joiningMethod.ConvertParts(infos);
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 中国用電気関係サブセットの名称を変更する
        /// </summary>
        public void EntityConvert04000105()
        {
            if (Pipes == null || Pipes.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            string d_index = "1-03-01-01-001";
            string keyName_1="电缆桥架";
            // The sheet ID is compared together with its "CN-" prefix, and only the first pipe's
            // sheet decides which rename applies.
            if (Pipes[0].SheetID == "CN-" + d_index )
            {
                string keyName=Name;
                // Only an exact name match is renamed, so a subset whose name was already changed
                // or customized keeps its name.
                if(keyName==keyName_1)
                    Name = "电缆梯架";
            }
			else
			{
                string s_index = "1-03-01-01-002";
                string keyName_2="电缆槽";
                if (Pipes[0].SheetID == "CN-" + s_index )
                {
                    string keyName=Name;
                    if(keyName==keyName_2)
                        Name = "电缆桥架";
                }
            }
            GC.KeepAlive(this);
        }
    }
}
