/*
 * Carries construct-division and article-mark settings over when content from a loaded database is
 * pasted into the current one. Paste_CreateConstructDivision reads each pasted
 * ConstructDivisionSetting and upgrades old ones from the default local data files. It then
 * gathers the construct-division IDs that the pasted wires, wire-symbol machines, article-mark
 * lists and wire-management routes refer to, either directly or through their article marks. Only
 * that subset is handed to the setting-based Paste_CreateConstructDivision overload.
 * Paste_CreateArticleMark merges a pasted article-mark setting into the database's
 * ArticleMarkSetting entity, creating the entity when absent, and passes the replacement-ID
 * dictionaries on.
 */
using System.Collections.Generic;

using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Tools;
using ElectricWireManagementInfos = ValleLia.Entities.Facility.ElectricWireManagementInfos;

namespace ValleLia.Commands
{
	public abstract partial class Command
	{
		/// <summary>
		/// Returns the first nonzero LoadVersion found among the ConstructDivisionSetting entities
		/// in entities, or 0 when there are none. That one version then decides the upgrade for
		/// every setting in the loop.
		/// </summary>
		protected uint Paste_CreateConstructDivision(DbEntities entities, Int16Dictionary replacedCustomPatternNo, UInt32Dictionary replacedConstructDivisionInfoID, Database loadEntities)
		{
			uint loadVersion = 0;

			// Takes the first ArticleMarkSetting of the loaded data. If there is none, setting
			// stays null, every article-mark lookup below is skipped, and only IDs stored directly
			// on entities are collected.
			ValleLia.Tools.ArticleMarkSetting setting = null;
			foreach(DbEntity entity in loadEntities.FindEntities(typeof(ValleLia.Entities.Facility.ArticleMarkSetting)))
			{
				ValleLia.Entities.Facility.ArticleMarkSetting symbolSetting = entity as ValleLia.Entities.Facility.ArticleMarkSetting;
				if (symbolSetting != null)
				{
					setting = symbolSetting.Get();
					break;
				}
			}

			// The current database's setting is created when missing, so currentSetting is never
			// null. Its Groups decide whether a mark's whole group must be kept.
			ValleLia.Entities.Facility.ArticleMarkSetting tmpSetting = this.database.FindEntity(typeof(ValleLia.Entities.Facility.ArticleMarkSetting)) as ValleLia.Entities.Facility.ArticleMarkSetting;
			if (tmpSetting == null)
			{
				tmpSetting = this.database.CreateEntity(typeof(ValleLia.Entities.Facility.ArticleMarkSetting)) as ValleLia.Entities.Facility.ArticleMarkSetting;
			}
			ValleLia.Tools.ArticleMarkSetting currentSetting = tmpSetting.Get();

			foreach (DbEntity entity in entities.Values)
			{
				ValleLia.Entities.Facility.ConstructDivisionSetting tmpSetting2 = entity as ValleLia.Entities.Facility.ConstructDivisionSetting;
				if (tmpSetting2 == null)
				{
					continue;
				}

				ValleLia.Tools.ConstructDivisionSetting setting2 = tmpSetting2.Get();

				// Set only while still 0, so the first setting with a nonzero version fixes
				// loadVersion for the rest of the loop.
				if (loadVersion == 0)
				{
					loadVersion = (uint)setting2.LoadVersion;
				}

				// Settings below version 2 are converted against defaults read from the local data
				// files. The pasted article-mark setting is converted with the already converted
				// division setting, so setting2.Convert must run first.
				if (loadVersion < 2)
				{
					ValleLia.Tools.ArticleMarkSetting oldSetting = new ValleLia.Tools.ArticleMarkSetting();
					oldSetting.Load(Application.Directories.DefaultLocalDataFiles + "ArticleMarkSetting.dat");

					ValleLia.Tools.ConstructDivisionSetting oldSetting2 = new ValleLia.Tools.ConstructDivisionSetting();
					oldSetting2.Load(Application.Directories.DefaultLocalDataFiles + "ConstructDivisionSetting.dat");

					setting2.Convert(oldSetting2);

					if (setting != null)
					{
						setting.Convert(oldSetting, setting2);
					}
				}

				// Rebuilt for each pasted setting. Every Add below is guarded by Contains, so each
				// ID appears once.
				UInt32Collection usedConstructDivisionIDs = new UInt32Collection();

				// Three wire types are merged into one collection, and the cast below skips any
				// entry that is not an ElWire.
				DbEntities wires = loadEntities.FindEntities(typeof(ElWire));
				wires.Add(loadEntities.FindEntities(typeof(ElWireOfFreeType)));
				wires.Add(loadEntities.FindEntities(typeof(ElWireOfRegularType)));

				foreach (DbEntity tmpEntity in wires)
				{
					ElWire entity1 = tmpEntity as ElWire;
					if (entity1 != null)
					{
						if (!usedConstructDivisionIDs.Contains(entity1.ConstructDivisionID))
						{
							usedConstructDivisionIDs.Add(entity1.ConstructDivisionID);
						}

						if (setting != null)
						{
							ArticleMarkInfo info = setting.Infos[entity1.ArticleMarkInfoID];
							if (info != null)
							{
								if (!usedConstructDivisionIDs.Contains(info.ConstructionID))
								{
									usedConstructDivisionIDs.Add(info.ConstructionID);
								}

								// When the mark's group is not among the current setting's groups,
								// the divisions of every mark in that group are kept. For example,
								// a mark with ConstructionID 3 in absent group 7, whose marks use
								// 3 and 5, adds both 3 and 5.
								if (!currentSetting.Groups.Contains(info.GroupID))
								{
									foreach (ArticleMarkInfo articleMarkInfo in setting.GetInfoList(info.GroupID))
									{
										if (!usedConstructDivisionIDs.Contains(articleMarkInfo.ConstructionID))
										{
											usedConstructDivisionIDs.Add(articleMarkInfo.ConstructionID);
										}
									}
								}
							}
						}
					}
				}

				// ElectricWire entities contribute in the same way as the wires above, through
				// their own division ID and their article mark.
				foreach (DbEntity tmpEntity in loadEntities.FindEntities(typeof(ElectricWire)))
				{
					ElectricWire entity1 = tmpEntity as ElectricWire;
					if (entity1 != null)
					{
						if (!usedConstructDivisionIDs.Contains(entity1.ConstructDivisionID))
						{
							usedConstructDivisionIDs.Add(entity1.ConstructDivisionID);
						}

						if (setting != null)
						{
							ArticleMarkInfo info = setting.Infos[entity1.ArticleMarkInfoID];
							if (info != null)
							{
								if (!usedConstructDivisionIDs.Contains(info.ConstructionID))
								{
									usedConstructDivisionIDs.Add(info.ConstructionID);
								}

								if (!currentSetting.Groups.Contains(info.GroupID))
								{
									foreach (ArticleMarkInfo articleMarkInfo in setting.GetInfoList(info.GroupID))
									{
										if (!usedConstructDivisionIDs.Contains(articleMarkInfo.ConstructionID))
										{
											usedConstructDivisionIDs.Add(articleMarkInfo.ConstructionID);
										}
									}
								}
							}
						}
					}
				}

				foreach (DbEntity tmpEntity in loadEntities.FindEntities(typeof(ValleLia.Entities.Facility.Machine)))
				{
					ValleLia.Entities.Facility.Machine entity1 = tmpEntity as ValleLia.Entities.Facility.Machine;
					if (entity1 != null)
					{
						// Only machines that are wire symbols contribute, and they use their
						// symbol-specific division and article-mark IDs.
						if(entity1.IsElectricWireSymbol())
						{
							if (!usedConstructDivisionIDs.Contains(entity1.ElectricWireSymbolConstructDivisionID))
							{
								usedConstructDivisionIDs.Add(entity1.ElectricWireSymbolConstructDivisionID);
							}

							if (setting != null)
							{
								ArticleMarkInfo info = setting.Infos[entity1.ElectricWireSymbolArticleMarkInfoID];
								if (info != null)
								{
									if (!usedConstructDivisionIDs.Contains(info.ConstructionID))
									{
										usedConstructDivisionIDs.Add(info.ConstructionID);
									}

									if (!currentSetting.Groups.Contains(info.GroupID))
									{
										foreach (ArticleMarkInfo articleMarkInfo in setting.GetInfoList(info.GroupID))
										{
											if (!usedConstructDivisionIDs.Contains(articleMarkInfo.ConstructionID))
											{
												usedConstructDivisionIDs.Add(articleMarkInfo.ConstructionID);
											}
										}
									}
								}
							}
						}
					}
				}

				// Article-mark lists supply division IDs directly and mark IDs that are resolved
				// through the loaded setting.
				foreach (DbEntity tmpEntity in loadEntities.FindEntities(typeof(ArticleMarkList)))
				{
					DbEntity listEntity = tmpEntity;

					// Starts empty, so an entry that is not an ArticleMarkList adds nothing.
					List<uint> constructDivisionIDs = new List<uint>(), articleMarkIDs = new List<uint>();
					ArticleMarkList tmpEntity2 = listEntity as ArticleMarkList;
					if (tmpEntity2 != null)
					{
						constructDivisionIDs = tmpEntity2.ConstructDivisionIDs;
						articleMarkIDs = tmpEntity2.ArticleMarkIDs;
					}

					foreach (uint usedConstructDivisionID in constructDivisionIDs)
					{
						if (!usedConstructDivisionIDs.Contains(usedConstructDivisionID))
						{
							usedConstructDivisionIDs.Add(usedConstructDivisionID);
						}
					}

					foreach (uint usedArticleMarkInfoID in articleMarkIDs)
					{
						if (setting != null)
						{
							ArticleMarkInfo info = setting.Infos[usedArticleMarkInfoID];
							if (info != null)
							{
								if(!usedConstructDivisionIDs.Contains(info.ConstructionID))
								{
									usedConstructDivisionIDs.Add(info.ConstructionID);
								}

								if(!currentSetting.Groups.Contains(info.GroupID))
								{
									foreach (ArticleMarkInfo articleMarkInfo in setting.GetInfoList(info.GroupID))
									{
										if (!usedConstructDivisionIDs.Contains(articleMarkInfo.ConstructionID))
										{
											usedConstructDivisionIDs.Add(articleMarkInfo.ConstructionID);
										}
									}
								}
							}
						}
					}
				}

				// The loaded data is searched for a single management-info entity. When it is
				// absent, this step is skipped.
				ElectricWireManagementInfos routes = loadEntities.FindEntity(typeof(ElectricWireManagementInfos)) as ElectricWireManagementInfos;
				if (routes != null)
				{
					foreach (ElectricWireManagementInfo info in routes.Get())
					{
						// An ArticleMarkID of 0 means no mark, so it is skipped, as is any lookup
						// when setting is null.
						if (info.ArticleMarkID != 0 && setting != null)
						{
							ArticleMarkInfo articleMarkInfo = setting.Infos[info.ArticleMarkID];
							if (articleMarkInfo != null)
							{
								if (!usedConstructDivisionIDs.Contains(articleMarkInfo.ConstructionID))
								{
									usedConstructDivisionIDs.Add(articleMarkInfo.ConstructionID);
								}

								if (!currentSetting.Groups.Contains(articleMarkInfo.GroupID))
								{
									foreach (ArticleMarkInfo tmpArticleMarkInfo in setting.GetInfoList(articleMarkInfo.GroupID))
									{
										if (!usedConstructDivisionIDs.Contains(tmpArticleMarkInfo.ConstructionID))
										{
											usedConstructDivisionIDs.Add(tmpArticleMarkInfo.ConstructionID);
										}
									}
								}
							}
						}

						foreach (ElectricWireManagementInfoRoute electricWireManagementInfoRoute in info.Routes)
						{
							// A route ConstructionID of 0 is never collected.
							if (electricWireManagementInfoRoute.ConstructionID != 0)
							{
								if (!usedConstructDivisionIDs.Contains(electricWireManagementInfoRoute.ConstructionID))
								{
									usedConstructDivisionIDs.Add(electricWireManagementInfoRoute.ConstructionID);
								}
							}
						}
					}
				}

				// Narrows setting2 to the collected IDs, so divisions that no pasted item uses are
				// not created. The subset and the replacement dictionaries go to the overload.
				ValleLia.Tools.ConstructDivisionSetting range = setting2.GetRange(usedConstructDivisionIDs);
				this.Paste_CreateConstructDivision(range, replacedCustomPatternNo, replacedConstructDivisionInfoID);
			}

			return loadVersion;
		}

		/// <summary>
		/// Merges the pasted article-mark setting into the current database's one. The replacement
		/// dictionaries and isAddMaterialCandidate are handed to AddRange, which can update them.
		/// </summary>
		protected void Paste_CreateArticleMark(ValleLia.Tools.ArticleMarkSetting setting, UInt32Dictionary replacedArticleMarkInfoID, UInt32Dictionary replacedArticleMarkGroupID, UInt32Dictionary replacedWiringMaterialInfoID, ref bool isAddMaterialCandidate)
		{
			ValleLia.Entities.Facility.ArticleMarkSetting currentSetting = this.database.FindEntity(typeof(ValleLia.Entities.Facility.ArticleMarkSetting)) as ValleLia.Entities.Facility.ArticleMarkSetting;
			if (currentSetting == null)
			{
				currentSetting = this.database.CreateEntity(typeof(ValleLia.Entities.Facility.ArticleMarkSetting)) as ValleLia.Entities.Facility.ArticleMarkSetting;
			}
			ValleLia.Tools.ArticleMarkSetting articleMarkSetting = currentSetting.Get();
			// Settings older than version 5 are converted first against the default file and the
			// current ConstructDivisionSetting, using their own LoadVersion to pick the
			// conversion.
			if(setting.LoadVersion < 5)
			{
				ValleLia.Tools.ArticleMarkSetting article = new ValleLia.Tools.ArticleMarkSetting();
				article.Load(Application.Directories.DefaultLocalDataFiles + "ArticleMarkSetting.dat");
				setting.Convert(article, this.database.ConstructDivisionSetting, setting.LoadVersion);
			}
			// Merged in Replace mode into the copy obtained from the current entity.
			articleMarkSetting.AddRange(setting, ValleLia.Tools.ArticleMarkSetting.AdditionMode.Replace, replacedArticleMarkInfoID, replacedArticleMarkGroupID, replacedWiringMaterialInfoID, ref isAddMaterialCandidate);
			// Stores the merged setting back on the database entity.
			currentSetting.Set(articleMarkSetting);
		}
	}
}
