/*
 * Migrates an article-mark setting loaded from an older format into this instance. Material
 * candidates, groups, mark infos and construction division IDs are copied over or remapped from a
 * source setting. Convert runs only for load versions below 2. It copies material IDs onto infos
 * that match by group display name and info name, then fills any missing construction IDs.
 * Convert2016 remaps IDs by name between the two settings and inserts the listed groups that this
 * setting lacks. The remaining methods hand material-candidate updates to helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.Remoting;
using System.Security.AccessControl;
using System.Security.Policy;
using ValleLia;
using ValleLia.Math;
namespace ValleLia.Tools
{
    public partial class ArticleMarkSetting
    {
		#region 関数
		public void Convert(ArticleMarkSetting source, ConstructDivisionSetting constrcutSetting, int version)
		{
			// Versions 2 and above fall through untouched, so loadVersion stays as it was.
			if (version < 2)
			{
				materialCandidate.Clear();
				// After this line, materialCandidate holds the source's material lists in place of
				// its own.
				this.AddMaterialLists(source.materialCandidate, false);
				List<ArticleMarkGroup> marks = source.groups.GetGroupList();
				GC.KeepAlive(source);
				foreach (ArticleMarkGroup src in marks)
				{
					// Groups are matched by display name rather than ID, because IDs can differ
					// between the two settings.
					ArticleMarkGroup dest = groups[src.DisplayName];
					if (dest != null)
					{
						UInt32 srcGroupID = dest.ID;
						if (srcGroupID != 0)
						{
							// Every info in this group with the same name gets the source info's
							// material IDs, replacing its existing ones.
							foreach (ArticleMarkInfo sKey in source.GetInfoList(src.ID))
							{
								UInt32 destGroupID = srcGroupID;
								List<ArticleMarkInfo> infor = infos[destGroupID, sKey.Name];
								foreach (ArticleMarkInfo inf in infor)
								{
									inf.ClearMaterialIDs();
									inf.AddMaterialIDs(sKey.MaterialIDs);
								}
							}
						}
					}
				}

				// Picks a default construction ID: the first division's ID, unless a division with
				// PatternID 1 has a nonzero ID. Example: A(ID 3, pattern 0) and B(ID 7, pattern 1)
				// give 7; without B, 3.
				UInt32 constructionID = 0;
				foreach (ConstructDivisionInfo cons in constrcutSetting.Infos.Values)
				{
					if (constructionID == 0) constructionID = cons.ID;
					if (cons.PatternID == 1)
					{
						if (cons.ID != 0) constructionID = cons.ID;
						break;
					}
				}

				foreach ( ArticleMarkInfo inf in infos.Values )
				{
					// Only infos with no construction (ID 0) get the default; assigned ones are
					// kept.
					if ( inf.ConstructionID == 0 )
					{
						inf.ConstructionID = constructionID;
					}
				}
				// Marks the data as converted, so a later call to Convert without a version skips
				// this block.
				loadVersion = 5;
			}
		}

		public void Convert(ArticleMarkSetting source, ConstructDivisionSetting constrcutSetting)
		{
			Convert(source, constrcutSetting, this.loadVersion);
		}

		public void Convert2016(ArticleMarkSetting source, ConstructDivisionSetting sourceConstrcutSetting, ConstructDivisionSetting constrcutSetting)
		{
			// Maps source construction IDs to this setting's IDs by matching division names; names
			// missing here get no entry.
			Dictionary<UInt32, UInt32> conIDList = new Dictionary<uint, uint>();
			foreach (ConstructDivisionInfo con in sourceConstrcutSetting.Infos.Values)
			{
				ConstructDivisionInfo info = constrcutSetting.Infos[con.Name];
				if (info != null)
				{
					conIDList[con.ID] = info.ID;
				}
			}
			Dictionary<UInt32, UInt32> materialIDList = new Dictionary<uint, uint>();
			{
				WiringMaterialInfo prevMaterial = null;
				foreach ( WiringMaterialInfo mate in source.materialCandidate.MaterialInfos )
				{
					// A material not found here is inserted just after the previous source
					// material's position, which keeps the source order. Example: if X sits at
					// index 4 and Y is missing, Y goes in at 5. With no previous material, or a
					// previous one not found, it is appended.
					UInt32 destID = this.materialCandidate.FindID(WiringMaterialInfo.KindFlags.Cable, mate.GroupName, mate.MaterialName);
					if ( destID > 0 )
					{
						materialIDList[mate.ID] = destID;
					}
					else
					{
						if (prevMaterial != null)
						{
							int prevPos = this.materialCandidate.IndexOf(WiringMaterialInfo.KindFlags.Cable, prevMaterial.GroupName, prevMaterial.MaterialName);
							if (prevPos >= 0)
							{
								destID = (UInt32)materialCandidate.Insert(prevPos + 1, mate.GroupName, mate.MaterialName);
							}
							else
							{
								destID = (UInt32)materialCandidate.Add(mate.GroupName, mate.MaterialName);
							}
						}
						else
						{
							destID = (UInt32)materialCandidate.Add(mate.GroupName, mate.MaterialName);
						}
						materialIDList[mate.ID] = destID;
					}
					prevMaterial = mate;
				}
			}
			string[] names2016 = {
				"────────",
				"防災設備",
				"入退設備",
				"中央監視設備",
				"弱電設備",
				"引込",
				"幹線･動力設備",
				"非常照明･誘導灯設備",
				"コンセント設備",
				"照明設備"
			};
			for ( int i = 0; i < names2016.Length; i++)
			{
				string name = names2016[i];
				UInt32 srcGroupID = source.groups.Find(name);
				UInt32 destGroupID = groups.Find(name);
				// Only groups that exist in the source and are missing here are added. Each one
				// goes in at index 0, so later names in the array end up ahead of earlier ones.
				if (srcGroupID != 0 && destGroupID == 0)
				{
					UInt32 newGroupID = this.groups.Insert(0, name);
					ArticleMarkGroup srcGroup = source.groups[srcGroupID];
					ArticleMarkGroup destGroup = this.groups[newGroupID];
					foreach (UInt32 infoID in srcGroup.Order)
					{
						ArticleMarkInfo srcInfo = source.infos[infoID];
						
						List<UInt32> destMaterialIDs = new List<uint>();
						if (srcInfo.MaterialIDs != null && srcInfo.MaterialIDs.Count > 0)
						{
							foreach (UInt32 src in srcInfo.MaterialIDs)
							{
								destMaterialIDs.Add(materialIDList[src]);
							}

						}
						// Infos whose construction has no mapped ID are skipped.
						if (conIDList.ContainsKey(srcInfo.ConstructionID))
						{
							
							UInt32 newInfoID = this.infos.Add(srcInfo.Name, srcInfo.PowerLines, srcInfo.EarthLines, srcInfo.EmptyPlumbing, srcInfo.Subscript, conIDList[srcInfo.ConstructionID], destMaterialIDs);
							ArticleMarkInfo info = this.infos[newInfoID];
							if (info != null)
							{
								info.SetGroupID(newGroupID);
								destGroup.Order.Add(newInfoID);
							}	
						}
					}

				}
			}
			string[] names2016des = {
				"転がし",
				"エコケーブル/転がし"
			};
			string srcName = "天井ふところ";
			string destName = "天井転がし";
			UInt32 srcConID = constrcutSetting.Infos.Find(srcName);
			UInt32 destConID = constrcutSetting.Infos.Find(destName);
			// In the groups named in names2016des, infos on the first named construction division
			// are moved to the second. Both divisions must exist in this setting.
			if (srcConID != 0 && destConID != 0)
			{
				for (int i = 0; i < names2016des.Length; i++)
				{
					string name = names2016des[i];
					UInt32 groupID = this.groups.Find(name);
					if ( groupID != 0)
					{
						foreach( UInt32 id in this.groups[groupID].Order)
						{
							ArticleMarkInfo info = this.infos[id];
							if ( info.ConstructionID == srcConID)
							{
								info.ConstructionID = destConID;
							}
						}
					}
				}
			 }

			GC.KeepAlive(this);
		}

		public void AddWiringMaterial05010000(ArticleMarkSetting source)
		{
			// Material additions are delegated to the material candidate list.
			this.materialCandidate.AddWiringMaterial05010000(source.materialCandidate);
			GC.KeepAlive(this);
		}

		public void Convert06000008()
		{
			// Applies the conversion table returned by GetConvert06000008 to the material
			// candidates.
			this.ConvertMaterialCandidate(this.GetConvert06000008());
		}

		public void Convert06000104()
		{
			// Same as Convert06000008, but uses the table from GetConvert06000104.
			this.ConvertMaterialCandidate(this.GetConvert06000104());
		}
		#endregion
	}
}
