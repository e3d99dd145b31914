/*
 * Converts the entities and document settings of drawings saved in older formats to the current
 * model. There are three entry families: ForDatabaseConvert works on a whole opened database
 * through FindEntities and also changes document-level settings; ForCompositeDrawing and
 * ForLibraryPaste work only on the newEntities passed in. The dispatchers compare the saved
 * version with DbDocument version constants, so a document older than several constants runs every
 * matching step, in ascending order. Steps that create shared objects such as zone categories,
 * parts subsets, materials or layers run only on the database path, and some of them only when the
 * open mode is ByNew. Notes on converted items are appended to a ref message string.
 */
using _Application = ValleLia.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Application;
using ZoneSetting = ValleLia.Tools.ZoneSetting;
using Zone = ValleLia.Entities.General.Zone;
using Debug = System.Diagnostics.Debug;
// The room and board territory categories are zone categories of the zone setting.
using RoomCategory = ValleLia.Tools.ZoneCategory;
using BoardTerritoryCategory = ValleLia.Tools.ZoneCategory;


namespace ValleLia.Commands
{
	public abstract partial class Command
	{
		/// <summary>
		/// Each gate runs when the saved version is below the constant, so a document older than
		/// Version_04010000 runs all three blocks in order. convertMessage is passed on only to
		/// ConvertParts05000100, which may append to it.
		/// </summary>
		private void ConvertDrawingBefore2018ForLibraryPaste(uint version, DbEntities newEntities, ref string convertMessage)
		{
			if (version < DbDocument.Version_04010000)
			{
				//v4.1で納まり上流機器レス、供給上流機器レス機器での連絡管口径・仕様管理になった。
				//　手間が掛かり旧仕様への対応は出来ない為、旧分配管の口径・仕様を設定する
				ConvertHoodAirVolume04010000(newEntities);
				ConvertPipeBend04010000(newEntities);
				ConvertPartsSubSet04010000(newEntities);
			}

			if (version < DbDocument.Version_05000004)
			{
				ConvertBlinkPartition05000004(newEntities);
			}

			if (version < DbDocument.Version_05000100)
			{
				ConvertPurposeID05000100(newEntities);
				ConvertParts05000100(newEntities, ref convertMessage);
				ConvertCubeLean05000100(newEntities);
			}
		}

		/// <summary>
		/// Database-wide conversion for documents older than Version_04010000. The material,
		/// pipe-bend and parts-subset steps run only when the open mode is ByNew. The room
		/// category, purpose and hood steps always run.
		/// </summary>
		private void ConvertDrawing04010000ForDatabaseConvert(DatabaseConvertOpenMode openMode, ref LocalSettingsData defaultData)
		{
			if (openMode == DatabaseConvertOpenMode.ByNew)
			{
				//v4.1以前でElPipe1～14はレイヤー主情報以外は設定しない
				List<string> layerNames = new List<string>();
				layerNames.Add("ElThick2");
				// Loop bounds give ElPipe1 through ElPipe14, so the list holds 15 names including
				// ElThick2.
				for (int ii = 1; ii < 15; ii++)
				{
					layerNames.Add("ElPipe" + ii);
				}
				CreateElectricMaterials(false, false, layerNames);

				ConvertPipeBend04010000(FindEntities(typeof(PipeBend)));

				ConvertPartsSubSet04010000(FindEntities(typeof(PartsSubSet)));
			}

			AddRoomCategory04010000();

			// defaultData is a ref parameter, so the loaded defaults are also returned to the
			// caller for later steps.
			if (defaultData == null)
			{
				defaultData = Application.LocalSettingsData.GetDefaultData();
			}
			string[] bypassNames = { "バイパス" };
			Dictionary<string, PurposeInfo> purposeInfo = defaultData.PurposeCreateItem.PurposeInfos.Infos;
			// Purposes are converted against the default purpose table, with the single name in
			// bypassNames passed separately.
			ConvertPurpose(FindEntities(typeof(Purpose)), purposeInfo, bypassNames);

			ConvertHoodAirVolume04010000(FindEntities(typeof(Diffuser)));

			// Static pressure is recalculated last, after ConvertHoodAirVolume04010000 has moved
			// air volumes onto other entities.
			Calc_UpdateStaticPressure();
		}

		/// <summary>
		/// Runs the same entity-level 4.1 steps as the library paste path, on the merged entities
		/// only.
		/// </summary>
		private void ConvertDrawing04010000ForCompositeDrawing(DbEntities newEntities)
		{
			ConvertHoodAirVolume04010000(newEntities);
			ConvertPipeBend04010000(newEntities);
			ConvertPartsSubSet04010000(newEntities);
		}

		/// <summary>
		/// v251図面で登録した棚グループのライブラリをペーストする時は、キャンセルすることなくコンバートする。
		/// </summary>
		/// <param name="newEntities"></param>
		private void ConvertDrawing04010000ForLibraryPaste(DbEntities newEntities)
		{
			ConvertHoodAirVolume04010000(newEntities);
			ConvertPipeBend04010000(newEntities);
			ConvertPartsSubSet04010000(newEntities);
		}

		/// <summary>
		/// Adds the room category to the zone setting only when it is missing, so running it again
		/// does nothing. The change is made on a clone and handed to the zone settings entity
		/// through Set, not applied directly to database.ZoneSetting.
		/// </summary>
		private void AddRoomCategory04010000()
		{
			ZoneSetting zoneSetting = database.ZoneSetting;
			// GC.KeepAlive keeps this command reachable until the preceding call has returned; the
			// same pattern follows database accesses throughout the file.
			GC.KeepAlive(this);
			RoomCategory romCategory = zoneSetting.GetRoomCategory();
			GC.KeepAlive(this);
			if (romCategory != null)
			{
				//設定済みであれば無視する
				return;
			}

			ZoneSetting copySetting = database.ZoneSetting.Clone();
			GC.KeepAlive(this);
			copySetting.AddRoomCategory();
			GetZoneSettingsEntity().Set(copySetting);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// v4.1から、排風機エレメント、ベントフード及びエアディフューザーで定義する風量が、供給側機器での入力風量に移動した。
		/// </summary>
		/// <param name="entities"></param>
		private void ConvertHoodAirVolume04010000(DbEntities entities)
		{
			// Only facility entities for which IsHood is true are changed. Other entities are
			// skipped.
			foreach (DbEntity dbEntity in entities)
			{
				FacilityEntity entity = dbEntity as FacilityEntity;
				if (entity != null && entity.IsHood())
				{
					double val = entity.AirVolumeInput;
					// A hood whose input volume is near zero is left untouched, both fields
					// included.
					if (Calc.IsNearZero(val))
					{
						//変更箇所がない
						continue;
					}
					// Both volume fields are cleared before the container lookups. A hood with no
					// container, or with any connection count other than one, therefore loses its
					// value without passing it on.
					entity.AirVolume = 0;
					entity.AirVolumeInput = 0;
					Container container = entity.GetContainer();
					if (container == null)
					{
						continue;
					}
					ContainerNode node = container.GetNode(entity.ID);
					// With exactly one connection, the value moves to the entity at route 0. For
					// example, a hood with input 300 ends with 0, and its single connected entity
					// gets AirVolumeInput 300, replacing any value it had.
					if (node != null && node.NodeCount == 1)
					{
						ContainerNode routeNode = node.GetRouteNode(0);
						if (routeNode == null)
						{
							Debug.Assert(false, "ここには来ない筈");
							continue;
						}

						FacilityEntity foundEntity = container.FindFacilityEntity(routeNode);
						if (foundEntity == null)
						{
							Debug.Assert(false, "ここには来ない筈");
							continue;
						}

						foundEntity.AirVolumeInput = val;
					}
				}
			}

			GC.KeepAlive(this);
		}

		private void ConvertPipeBend04010000(DbEntities entities)
		{
			// Entities are grouped by container ID so each container converts its own bends in one
			// call. The container is looked up in the whole database, and groups whose container
			// is not found are skipped.
			Dictionary<uint, DbEntities> containers = Container.GetContainerEntities(entities);
			foreach (uint containerID in containers.Keys)
			{
				Container container = FindEntity(containerID) as Container;
				if (container != null)
				{
					container.PipeBendConvertContainer(containers[containerID]);
				}
			}

			GC.KeepAlive(this);
		}

		private void ConvertPartsSubSet04010000(DbEntities entities)
		{
			foreach (DbEntity dbEntity in entities)
			{
				PartsSubSet subSet = dbEntity as PartsSubSet;
				if (subSet == null)
				{
					continue;
				}
				// Every PartsSubSet in the set converts itself. Other entity types are ignored.
				subSet.EntityConvert04010000();
			}

			GC.KeepAlive(this);
		}

		private void ConvertDrawing05000004ForDatabaseConvert()
		{
			ConvertBlinkPartition05000004(FindEntities());
		}

		private void ConvertDrawing05000004ForCompositeDrawing(DbEntities newEntities)
		{
			ConvertBlinkPartition05000004(newEntities);
		}

		/// <summary>
		/// v251図面で登録した棚グループのライブラリをペーストする時は、キャンセルすることなくコンバートする。
		/// </summary>
		/// <param name="newEntities"></param>
		private void ConvertDrawing05000004ForLibraryPaste(DbEntities newEntities)
		{
			ConvertBlinkPartition05000004(newEntities);
		}

		/// <summary>
		/// Normalises each facility entity's BlinkPartition parameter. Entries are made unique,
		/// empty ones are dropped, first-occurrence order is kept, and the result is joined with
		/// commas.
		/// </summary>
		private void ConvertBlinkPartition05000004(DbEntities entities)
		{
			foreach (DbEntity dbEntity in entities)
			{
				FacilityEntity entity = dbEntity as FacilityEntity;
				if (entity == null)
				{
					continue;
				}
				string[] list = entity.GetBlinkPartitions();
				// Lists with zero or one entry are not rewritten. For example, ["A", "", "B", "A"]
				// becomes "A,B".
				if (list != null && list.Length > 1)
				{
					StringCollection blinkPartions = new StringCollection();
					List<string> blinkPartionNames = new List<string>();
					foreach (string blinkPartion in list)
					{
						if (!string.IsNullOrEmpty(blinkPartion) && !blinkPartions.Contains(blinkPartion))
						{
							blinkPartionNames.Add(blinkPartion);
							blinkPartions.Add(blinkPartion);
						}
					}
					string newValue = string.Join(",", blinkPartionNames.ToArray());
					entity.SetParameter("BlinkPartition", newValue);
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// On the database path, the entity steps run only for ByNew. Each calls FindEntities
		/// afresh, so AddCardboardDuct05000100 runs before ConvertParts05000100 and the later steps
		/// see any subsets it created. The viewport sort reset always runs.
		/// </summary>
		private void ConvertDrawing05000100ForDatabaseConvert(DatabaseConvertOpenMode openMode, ref string convertMessage3)
		{
			if (openMode == DatabaseConvertOpenMode.ByNew)
			{
				ConvertPurposeID05000100(FindEntities());
				ConvertCubeLean05000100(FindEntities());
				AddCardboardDuct05000100();
				ConvertParts05000100(FindEntities(), ref convertMessage3);
				ConvertRectDuctTypeSize05000100(FindEntities());
			}
			ResetSortNoOfViewport05000100();
		}

		/// <summary>
		/// The composite path also converts rectangular duct sizes, which the library paste path
		/// below does not.
		/// </summary>
		private void ConvertDrawing05000100ForCompositeDrawing(DbEntities newEntities, ref string convertMessage3)
		{
			ConvertPurposeID05000100(newEntities);
			ConvertParts05000100(newEntities, ref convertMessage3);
			ConvertCubeLean05000100(newEntities);
			ConvertRectDuctTypeSize05000100(newEntities);
		}

		private void ConvertDrawing05000100ForLibraryPaste(DbEntities newEntities, ref string convertMessage)
		{
			ConvertPurposeID05000100(newEntities);
			ConvertParts05000100(newEntities, ref convertMessage);
			ConvertCubeLean05000100(newEntities);
		}

		/// <summary>
		/// For each of the four cardboard duct shapes, adds a parts subset unless one already
		/// exists. It then records the new names in the parts subset order held in document
		/// settings.
		/// </summary>
		private void AddCardboardDuct05000100()
		{
			List<string> existPartsSubSetNames = new List<string>();
			List<PartsSubSet> existPartsSubSets = new List<PartsSubSet>();
			foreach (var entity in FindEntities(typeof(PartsSubSet)))
			{
				PartsSubSet pss = entity as PartsSubSet;
				if (pss == null)
				{
					continue;
				}
				existPartsSubSetNames.Add(pss.Name);
				existPartsSubSets.Add(pss);
			}

			string[] names = { "ダンボールダクト(矩形)", "ダンボールダクト(六角形)", "ダンボールダクト(八角形)", "ダンボールダクト(十二角形)" };
			PartsSubSetOrder order = new PartsSubSetOrder();
			SettingsProvider documentSettings0 = database.DocumentSettings;
			GC.KeepAlive(this);
			order.Load(documentSettings0);
			for (int jj = 0; jj < names.Length; jj++)
			{
				bool exists = false;
				// A shape counts as existing when a subset's first pipe is a rectangular or
				// polygon cardboard duct whose parts folder ID equals that shape's folder ID. The
				// index jj selects the folder in the same order as names.
				for (int ii = 0; ii < existPartsSubSets.Count && !exists; ii++)
				{
					if (existPartsSubSets[ii].Pipes != null && existPartsSubSets[ii].Pipes.Count != 0 && existPartsSubSets[ii].Pipes[0] != null
						&& (existPartsSubSets[ii].IsRectCardboardDuct() || existPartsSubSets[ii].IsPolygonCardboardDuct()))
					{
						PartsFolder folder = existPartsSubSets[ii].Pipes[0].GetPartsFolder();
						if (folder != null)
						{
							string folderID = folder.FolderID;
							PartsID folderPartsId = new PartsID(folder.SheetID, folderID);
							switch (jj)
							{
							case 0:
								exists = folderPartsId == PartsID.GetDuctRectCardboardDuctFolderPartsID();
								break;
							case 1:
								exists = folderPartsId == PartsID.GetDuctHexagonCardboardDuctFolderPartsID();
								break;
							case 2:
								exists = folderPartsId == PartsID.GetDuctOctagonCardboardDuctFolderPartsID();
								break;
							default:
								exists = folderPartsId == PartsID.GetDuctDodecagonCardboardDuctFolderPartsID();
								break;
							}
						}
					}
				}
				if (exists)
				{
					continue;
				}
				// A subset created here gets its name from CreateCardboardDuctPartsSubSet before
				// any collision check.
				PartsSubSet newPartsSubSet = (PartsSubSet)CreateEntity(typeof(PartsSubSet));
				newPartsSubSet.CreateCardboardDuctPartsSubSet(names[jj]);
				string newName = newPartsSubSet.Name;
				int LoopStartIndex = 2;
				// On a name clash, numbered suffixes are tried from 2 upward on the base name. If
				// the name and "(2)" are both taken, the subset is named with "(3)". Only names
				// collected before this loop are checked.
				if (existPartsSubSetNames.Contains(newName))
				{
					while (true)
					{
						int index = LoopStartIndex;
						LoopStartIndex++;
						newName = string.Concat(new object[] { names[jj], "(", index, ")" });
						if (!existPartsSubSetNames.Contains(newName))
						{
							//未登録名称につく迄ループ終了
							break;
						}
					}
				}
				newPartsSubSet.Name = newName;
				order.Add(newName);
			}
			// The order is loaded from database.DocumentSettings but saved into the
			// DocumentSettings entity, which is created if the document has none. Settings is
			// read, changed and assigned back.
			DocumentSettings documentSettings = (DocumentSettings)FindEntity(typeof(DocumentSettings));
			if (documentSettings == null)
			{
				documentSettings = (DocumentSettings)CreateEntity(typeof(DocumentSettings));
			}
			SettingsProvider setting = documentSettings.Settings;
			order.Save(setting);
			documentSettings.Settings = setting;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Renumbers SortNo for each layout's viewports in reverse list order. With three
		/// viewports, the first gets 3 and the last gets 1. Viewports without a matching entity
		/// keep their value.
		/// </summary>
		private void ResetSortNoOfViewport05000100()
		{
			ICollection<DbEntity> entities = database.Entities.Values;
			GC.KeepAlive(this);
			foreach (var entity in entities)
			{
				ValleLia.Entities.Drawing.Layout zoneA = entity as ValleLia.Entities.Drawing.Layout;
				if (zoneA != null)
				{
					Drawing.Layouts layouts = database.Layouts;
					GC.KeepAlive(this);
					Drawing.Layout layout = layouts[zoneA.ID];
					if (layout != null)
					{
						Drawing.Viewport[] list = layout.ViewportList.List.ToArray();
						for (int ii = 0; ii < list.Length; ii++)
						{
							ValleLia.Entities.Drawing.Viewport vp = FindEntity(list[ii].ID) as ValleLia.Entities.Drawing.Viewport;
							if (vp != null)
							{
								vp.SortNo = list.Length - ii;
							}
						}
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// コンテナエンティティの用途IDを設定し直す。
		/// </summary>
		/// <param name="entities"></param>
		private void ConvertPurposeID05000100(DbEntities entities)
		{
			// Groups the entities by container, as in ConvertPipeBend04010000. Each container then
			// resets purpose IDs from its layer for its own group.
			Dictionary<uint, DbEntities> containers = Container.GetContainerEntities(entities);
			foreach (uint containerID in containers.Keys)
			{
				Container container = FindEntity(containerID) as Container;
				if (container != null)
				{
					container.SetPurposeIDfromLayerContainer(containers[containerID]);
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Handles two groups of joints. Joints matching jointPartsID get their chained points
		/// updated and their containers marked for rebuild. Joints matching either of the other two
		/// IDs are backed up and retyped.
		/// </summary>
		private void ConvertParts05000100(DbEntities entities, ref string convertMessage)
		{
			PartsID existingPartsID = new PartsID("GUID\\2-01-01-11-002\\257\\20×20");
			PartsID newPartsID = new PartsID("GUID\\2-01-01-11-002\\256\\20×20");
			PartsID jointPartsID = new PartsID("GUID\\2-01-01-11-003\\186\\20×20×10");
			//変更されたジョイントを含むコンテナエンティティを保存しておき、後で重なり線切りを実行する。
			Dictionary<uint, Container> changedContainers = new Dictionary<uint, Container>();
			foreach (DbEntity dbEntity in entities)
			{
				Joint joint = dbEntity as Joint;
				if (joint == null)
				{
					continue;
				}
				String folderFullId = ((PartsEntity)joint).PartsID.FolderFullID_Original;
				if (((PartsEntity)joint).PartsID.IsEqual_Original(jointPartsID))
				{
					((FacilityEntity)joint).UpdateChainedItem_Point();
					if (((FacilityEntity)joint).ContainerID == 0)
					{
						continue;
					}
					Container container = null;
					if (changedContainers.ContainsKey(((FacilityEntity)joint).ContainerID))
					{
						container = changedContainers[((FacilityEntity)joint).ContainerID];
					}
					else
					{
						// The container is searched only among the entities passed in, not the
						// whole database. Joints whose container is outside that set are skipped
						// after their point update.
						container = entities.Find(((FacilityEntity)joint).ContainerID) as Container;
					}
					if (container == null)
					{
						continue;
					}
					ContainerNode node = container.Nodes.Find(((DbEntity)joint).ID);
					if (node == null)
					{
						continue;
					}
					// Marks the nodes around the joint for rebuilding by type. The marks take
					// effect in the UpdateContainer pass after the loop.
					node.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.MakeType);
					changedContainers[((FacilityEntity)joint).ContainerID] = container;
				}
				else if (((PartsEntity)joint).PartsID.IsEqual_Original(existingPartsID) || ((PartsEntity)joint).PartsID.IsEqual_Original(newPartsID))
				{
					((DbEntity)joint).Backup(true);
					((PartsEntity)joint).EntityTypeName = "Facility.Joint.PolyHeader";
				}
			}

			// The message is added only when at least one container was rebuilt. A newline
			// separates it from any text already in convertMessage.
			if (changedContainers.Count > 0)
			{
				//重なり線切りを実行する。
				using (var containers = changedContainers.Values.GetEnumerator())
				{
					while (containers.MoveNext())
					{
						containers.Current.UpdateContainer();
					}
				}
				if (!string.IsNullOrEmpty(convertMessage))
				{
					convertMessage += "\n";
				}
				convertMessage += "・ブッシュロックII継手";
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Each CubeLean entity converts itself. Other types are skipped.
		/// </summary>
		private void ConvertCubeLean05000100(DbEntities entities)
		{
			foreach (DbEntity dbEntity in entities)
			{
				CubeLean entity = dbEntity as CubeLean;
				if (entity != null)
				{
					entity.Convert05000100();
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// v5.1から、ダクトで管口径ではなく角ダクトサイズを定義するようになった。
		/// (角ダクトサイズを指定していない場合から、矩形管口径と同じ値にセット。)
		/// </summary>
		/// <param name="entities"></param>
		private void ConvertRectDuctTypeSize05000100(DbEntities entities)
		{
			// Every facility entity runs ConvertRectDuctTypeSize. Which ones actually change
			// depends on that method.
			foreach (DbEntity dbEntity in entities)
			{
				FacilityEntity entity = dbEntity as FacilityEntity;
				if (entity == null)
				{
					continue;
				}
				entity.ConvertRectDuctTypeSize();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same gate pattern as the other dispatchers. The language is passed to the 06000008 and
		/// 06000104 steps, and the 06000100 step may append to convertMessage4.
		/// </summary>
		private void ConvertDrawingBefore2020ForDatabaseConvert(uint version, DatabaseConvertOpenMode openMode, string language, ref string convertMessage4)
		{
			if (version < DbDocument.Version_05010000)
			{
				ConvertDrawing05010000ForDatabaseConvert(openMode);
			}

			if (version < DbDocument.Version_06000001)
			{
				ConvertDrawing06000001ForDatabaseConvert();
			}

			if (version < DbDocument.Version_06000004)
			{
				ConvertDrawing06000004ForDatabaseConvert();
			}

			if (version < DbDocument.Version_06000005)
			{
				ConvertDrawing06000005ForDatabaseConvert();
			}

			if (version < DbDocument.Version_06000008)
			{
				ConvertDrawing06000008ForDatabaseConvert(language);
			}

			if (version < DbDocument.Version_06000100)
			{
				ConvertDrawing06000100ForDatabaseConvert(openMode, ref convertMessage4);
			}

			if (version < DbDocument.Version_06000104)
			{
				ConvertDrawing06000104ForDatabaseConvert(language);
			}

			if (version < DbDocument.Version_06000107)
			{
				Convert06000107();
			}

			if (version < DbDocument.Version_0600010B)
			{
				ConvertDrawing0600010BForDatabaseConvert();
			}

			if (version < DbDocument.Version_0600010D)
			{
				ConvertDrawing0600010DForDatabaseConvert();
			}
		}

		/// <summary>
		/// The composite path runs entity-level counterparts of the database steps. It has no gate
		/// for 06000104 or 06000107.
		/// </summary>
		private void ConvertDrawingBefore2020ForCompositeDrawing(uint version, DbEntities newEntities)
		{
			if (version < DbDocument.Version_05010000)
			{
				ConvertDrawing05010000ForCompositeDrawing(newEntities);
			}

			if (version < DbDocument.Version_06000001)
			{
				ConvertDataLinkChartWithElBoard06000001(newEntities);
			}

			if (version < DbDocument.Version_06000004)
			{
				RecoverLinkagesInDataLinkChart06000004(newEntities);
			}

			if (version < DbDocument.Version_06000005)
			{
				ConvertForReviseEmptyAggregateElectricDesignSymbol06000005(newEntities);
			}

			if (version < DbDocument.Version_06000008)
			{
				Convert06000008(newEntities);
			}

			if (version < DbDocument.Version_06000100)
			{
				ConvertDrawing06000100ForCompositeDrawing(newEntities);
			}

			if (version < DbDocument.Version_0600010B)
			{
				Convert0600010B(newEntities);
			}

			if (version < DbDocument.Version_0600010D)
			{
				Convert0600010D(newEntities);
				ConvertDataLinkChart0600010D(newEntities);
			}
		}

		/// <summary>
		/// Library paste runs only the 05010000, 06000100, 0600010B and 0600010D gates.
		/// </summary>
		private void ConvertDrawingBefore2020ForLibraryPaste(uint version, DbEntities newEntities)
		{
			if (version < DbDocument.Version_05010000)
			{
				ConvertDrawing05010000ForLibraryPaste(newEntities);
			}

			if (version < DbDocument.Version_06000100)
			{
				ConvertDrawing06000100ForLibraryPaste(newEntities);
			}

			if (version < DbDocument.Version_0600010B)
			{
				Convert0600010B(newEntities);
			}

			if (version < DbDocument.Version_0600010D)
			{
				Convert0600010D(newEntities);
				ConvertDataLinkChart0600010D(newEntities);
			}
		}

		/// <summary>
		/// Steps that create document-level objects come first. The board type setting is stored
		/// before the management info that reads database.ElectricBoardTypeSetting is built. ByNew
		/// adds the material, layer and setting conversions.
		/// </summary>
		private void ConvertDrawing05010000ForDatabaseConvert(DatabaseConvertOpenMode openMode)
		{
			ConvertResetCGPointOfViewon05010000(FindEntities(typeof(Zone)));
			ConvertSymbolSubScript05010000(FindEntities());
			AddBoardTerritoryCategory05010000();
			ConvertElectricBoardTypeSetting05010000();
			CreateElectricBoardManagementInfo05010000();

			if (openMode == DatabaseConvertOpenMode.ByNew)
			{
				ConvertElectricQuestionDispParts05010000(FindEntities(typeof(Joint)));
				CreateElectricCableMaterialAndLayer05010000();
				ConvertElectricMaterials05010000();
				AddWiringMaterial05010000();
				ConvertRouteInformationTextOfOldFormatedSize05000100(FindEntities(typeof(RouteInfomationText)));
				SettingsProvider settings = database.DocumentSettings;
				GC.KeepAlive(this);
				Convert05000100(settings);
				UpdateAirCutValveMark01050100(FindEntities(typeof(Valve)));
			}

			ConvertElectricWireForLinkRealScaleDesignSymbol01050100(FindEntities(typeof(ElectricWire)));
			ConvertBlinkPartitionText05000100(FindEntities(typeof(RouteInfomationText)));
			ConvertEntityNameForOutletSwitch05000100(FindEntities());

			ConvertStemCodeOfOldStemCode05000100(FindEntities());
		}

		/// <summary>
		/// The composite path removes the old board management infos from the merged entities
		/// instead of converting document-level board settings.
		/// </summary>
		private void ConvertDrawing05010000ForCompositeDrawing(DbEntities newEntities)
		{
			ConvertResetCGPointOfViewon05010000(newEntities);
			ConvertSymbolSubScript05010000(newEntities);

			RemoveOldBoardManagementInfosForCompositeDrawing(newEntities);
			ConvertElectricQuestionDispParts05010000(newEntities);
			ConvertBlinkPartitionText05000100(newEntities);
			ConvertEntityNameForOutletSwitch05000100(newEntities);
			ConvertRouteInformationTextOfOldFormatedSize05000100(newEntities);
			UpdateAirCutValveMark01050100(newEntities);
			ConvertStemCodeOfOldStemCode05000100(newEntities);
		}

		private void ConvertDrawing05010000ForLibraryPaste(DbEntities newEntities)
		{
			ConvertResetCGPointOfViewon05010000(newEntities);
			ConvertSymbolSubScript05010000(newEntities);

			ConvertElectricQuestionDispParts05010000(newEntities);
			UpdateAirCutValveMark01050100(newEntities);
		}

		/// <summary>
		/// Uses the same clone-and-set pattern as AddRoomCategory04010000, for the board territory
		/// category.
		/// </summary>
		private void AddBoardTerritoryCategory05010000()
		{
			//体系が無ければ、設定する。
			ZoneSetting baseSetting = database.ZoneSetting;
			GC.KeepAlive(this);
			BoardTerritoryCategory boardTerritoryCategory = baseSetting.GetBoardTerritoryCategory();
			GC.KeepAlive(this);
			if (boardTerritoryCategory != null)
			{
				//設定済みであれば無視する
				return;
			}

			ZoneSetting copySetting = database.ZoneSetting.Clone();
			GC.KeepAlive(this);
			copySetting.AddBoardTerritoryCategory();
			GetZoneSettingsEntity().Set(copySetting);
			GC.KeepAlive(this);
		}

		private void ConvertElectricBoardTypeSetting05010000()
		{
			DocumentSettings documentSettings = GetDocumentSettingsEntity();
			SettingsProvider sp = documentSettings.Settings;
			ValleLia.Tools.ElectricBoardTypeSetting setting = new ValleLia.Tools.ElectricBoardTypeSetting();
			// Reads the type setting from the old document settings, using keys under the
			// "ElectricBoardTypeSetting." prefix. The setting entity is created if the document
			// lacks one.
			setting.Load_Old(sp, "ElectricBoardTypeSetting.");
			ValleLia.Entities.Facility.ElectricBoardTypeSetting et = FindEntity(typeof(ValleLia.Entities.Facility.ElectricBoardTypeSetting)) as ValleLia.Entities.Facility.ElectricBoardTypeSetting;
			if (et == null)
			{
				et = CreateEntity(typeof(ValleLia.Entities.Facility.ElectricBoardTypeSetting)) as ValleLia.Entities.Facility.ElectricBoardTypeSetting;
			}
			setting.AddUnsetTypeInfo();
			et.Set(setting);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Runs only when an old management info entity exists. That entity is given a new info
		/// built on the current board type setting, with one main line item under the root board.
		/// </summary>
		private void CreateElectricBoardManagementInfo05010000()
		{
			ValleLia.Entities.Facility.ElectricBoardManagementInfo oldInfo = GetElectricBoardManagementInfoEntity();
			if (oldInfo != null)
			{
				ValleLia.Tools.ElectricBoardManagementInfo info = new ValleLia.Tools.ElectricBoardManagementInfo();
				ValleLia.Tools.ElectricBoardTypeSetting boardTypeSetting = database.ElectricBoardTypeSetting;
				GC.KeepAlive(this);
				info.SetReferenceBoardTypeSetting(boardTypeSetting);
				string voltage = "6,600V";
				info.RootBoardItem.AddMainLineItem(voltage);

				oldInfo.SetElectricBoardManagementInfo(info);

				// The board management info conversion runs on all entities only after the new
				// info has been set.
				ConvertBoardManagementInfo05000100(FindEntities());
			}
		}

		/// <summary>
		/// Picks an unused layer name. It tries the base name first, then suffixes (2) to (9). If
		/// all of those are taken, the final check finds a layer and nothing is created.
		/// </summary>
		private void CreateElectricCableMaterialAndLayer05010000()
		{
			string name = "幹線(ケーブル)";
			int ii = 2;
			if (FindLayerEntity(name) != null)
			{
				while (ii < 10)
				{
					name = "幹線(ケーブル)" + "(" + ii + ")";
					ii++;
					if (FindLayerEntity(name) == null)
					{
						break;
					}
				}
			}

			if (FindLayerEntity(name) == null)
			{
				uint purposeID = 0;
				uint subSetID = 0;
				// GetElectricMaterial returns the purpose and subset IDs through ref. Both must be
				// nonzero for the layer to be created.
				GetElectricMaterial("ElCablePipe", ref subSetID, ref purposeID, true, true);
				if (purposeID != 0 && subSetID != 0)
				{
					Purpose purpose = (Purpose)FindEntity(purposeID);
					if (purpose != null)
					{
						//用途順にバスダクトの下に挿入する、無ければ、末尾に挿入する。
						PurposeOrder purposeOrder = new PurposeOrder(Application.PurposeList);
						SettingsProvider documentSettings1 = database.DocumentSettings;
						GC.KeepAlive(this);
						purposeOrder.Load(documentSettings1);
						string kind = "バスダクト";
						// The new purpose goes directly after the bus duct entry in the purpose
						// order, or at the end if that entry is absent. The order is saved only if
						// a document settings entity exists.
						int index = purposeOrder.IndexOf(kind);
						if (index >= 0)
						{
							purposeOrder.Insert(index + 1, purpose.Name);
						}
						else
						{
							purposeOrder.Add(purpose.Name);
						}
						DocumentSettings documentSettings = GetDocumentSettingsEntity();
						if (documentSettings != null)
						{
							SettingsProvider sp = documentSettings.Settings;
							purposeOrder.Save(sp);
							documentSettings.Settings = sp;
						}

						//レイヤー色より上位で設定する為、線を単線にする。
						string lineType = "";
						string label = "";
						// The layer takes its pen colour and widths from the purpose. It is then
						// tied to the new purpose and parts subset IDs.
						uint id = GetLayerID(Drawing.Layer.LayerCategory.Wiring, name, label, purpose.PenColor, purpose.PenWidth, 1, purpose.SinglePenWidth, purpose.SinglePenPattern, lineType);
						ValleLia.Entities.Drawing.Layer layer = FindEntity(id) as ValleLia.Entities.Drawing.Layer;
						if (layer != null)
						{
							layer.PurposeID = purposeID;
							layer.PartsSubSetID = subSetID;
						}
						GC.KeepAlive(this);
					}
				}
			}
		}
	}
}
