/*
 * Builds the entity lists and output path for the DordeNoExport command, and puts entities in
 * drawing order. The Sort methods group entities by zone or by circuit number and hand each group
 * to a row sweep (SortForSingle and its copies). In that sweep, GetStartEntity picks the remaining
 * entry farthest along the export viewport's drawing Y vector, IsLineUp gathers the others on that
 * row, and a comparer orders the row before the next pass. Every position test reads the shared
 * ExportViewport's drawing plane vectors and normal, which each EntityPoint carries as BaseVector
 * and BaseYVector. GetFileName chooses the file type from exportType and remembers the last folder
 * in application parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	using static ValleLia.Application;
	using ValleLia.Databases;
	using ValleLia.Drawing;
	using ValleLia.Entities;
	using ValleLia.Math;
	using ValleLia.Entities.Facility;
	using ValleLia.Tools;

    public partial class DordeNoExport : Command
	{
        #region private method

        /// <summary>
        /// 供給機器系統系統のエンティティ抜粋
        /// </summary>
        /// <returns></returns>
        private List<DbEntity> GetTargetEntitiesForTrunkLineEquipmentTest()
		{
			// Result order is every matching Machine first, then Stem, then UserPart, each in the
			// order get_Entities yields them.
			List<DbEntity> entityList = new List<DbEntity>();
			foreach (Machine machine in get_Entities(typeof(Machine)))
			{
				// Only these three group keys pass, by exact string equality, so any other key,
				// null included, is skipped.
				if (machine.AggregateGroupKey != "Switchboard" && machine.AggregateGroupKey != "Transformer" && machine.AggregateGroupKey != "ElectricGenerator")
					continue;

				entityList.Add(machine);
			}

			foreach (Stem Stem in get_Entities(typeof(Stem)))
			{
				if (Stem.AggregateGroupKey != "Switchboard" && Stem.AggregateGroupKey != "Transformer" && Stem.AggregateGroupKey != "ElectricGenerator")
					continue;

				entityList.Add(Stem);
			}

			foreach (UserPart userPart in get_Entities(typeof(UserPart)))
			{
				if (userPart.AggregateGroupKey != "Switchboard" && userPart.AggregateGroupKey != "Transformer" && userPart.AggregateGroupKey != "ElectricGenerator")
					continue;

				entityList.Add(userPart);
			}

			return entityList;
		}

		/// <summary>
		/// 管路系統のエンティティの線分を取得する
		/// </summary>
		/// <param name="fEntity">対象のエンティティ</param>
		/// <returns></returns>
		private Dictionary<short, Line> GetCrossLine(FacilityEntity fEntity)
		{
			// Keys are 1 for a route entity; otherwise they are the ChainedItems keys that survive
			// the filters below, so the keys can have gaps.
			Dictionary<short, Line> spcLineList = new Dictionary<short, Line>();
			if (fEntity.IsRoute())
			{
				// A route entity gives exactly one line, its container node's movement line, under
				// key 1.
				Line shuntLone = fEntity.GetContainerNode().Movement.GetLine();
				spcLineList[1] = shuntLone;
			}
			else
			{
				foreach (short key in fEntity.ChainedItems.Dictionary.Keys)
				{
					var chainedItem = fEntity.ChainedItems.Dictionary[key];
					// A null chained item is skipped and leaves no entry for its key.
					if (chainedItem == null)
						continue;

					var basePoint = ((PartsEntity)fEntity).BasePoint;
					// eP is a second point along the connection's direction; with
					// chainedItem.Point it defines the line that basePoint is projected against.
					var eP = chainedItem.Point + chainedItem.Vector;
					//変位図PDFと同じように、交点までの線分を出力する。接点までだと2Pの接点と配管の接続角度により線分の向きが変わってしまうため。
					var sP2 = Line.Project(chainedItem.Point, eP, basePoint);

					// S is the projected point and E the connection point.
					Line crossLine = new Line() { S = sP2 , E = chainedItem.Point};

					// For a collecting pipe only lines parallel to the part's Normal are kept, so
					// such a part can yield an empty dictionary.
					if (fEntity.IsCollectingPipe())
					{
						var normal = ((PartsEntity)fEntity).Normal;
						if (!crossLine.Vector.IsParallel(normal))
							continue;
					}

					spcLineList[key] = crossLine;
				}
			}

			return spcLineList;
		}
		/// <summary>
		/// Tells whether entity is drawn in ExportViewport. For an external entity the viewport is
		/// switched by BeginExternal to the referenced viewport and the entity's external settings,
		/// tested, then restored by EndExternal before returning, so the shared viewport is in
		/// external mode only between those two calls.
		/// </summary>
		private bool IsDrawCheck(DbEntity entity)
		{
			if (entity.IsExternal)
			{
				Viewport vp = ExportViewport;
				var externalItem = entity.ExternalSettingItem;
				vp.BeginExternal(entity.Database.Viewports[externalItem.ReferenceViewportID], externalItem);
				bool isExternalEntity = entity.IsDraw(vp);
				vp.EndExternal();
				return isExternalEntity;
			}
			else
			{
				return entity.IsDraw(ExportViewport);
			}
		}


		/// <summary>
		/// Shows a save dialog and returns the chosen path, or an empty string when the dialog
		/// isn't closed with OK, so callers must read "" as cancel.
		/// </summary>
		private string GetFileName()
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			string key = "Cmd.Drawing.DordeNoExport.FileName";
			// The start folder is read from the application parameter under this key, and the same
			// key is written after a confirmed save, so the next export opens in the last folder
			// used.
			saveFileDialog.InitialDirectory = ValleLia.Application.Parameters.GetDirectory(key);
			saveFileDialog.RestoreDirectory = true;

			// Only the pressure-test type gets the JSON extension; every other type gets the plain
			// one.
			if (IsJSON(this.exportType))
			{
				saveFileDialog.Filter = "SPIDER+専用レブロリンクファイル(*.RebroLinkToDordeNoJson)|*.RebroLinkToDordeNoJson";
				saveFileDialog.DefaultExt = "RebroLinkToDordeNoJson";
			}
			else
			{
				saveFileDialog.Filter = "SPIDER+専用レブロリンクファイル(*.RebroLinkToDordeNo)|*.RebroLinkToDordeNo";
				saveFileDialog.DefaultExt = "RebroLinkToDordeNo";
			}

			string tail = ")";
			string layout = ExportLayout.Name;
			string separator = " - ";
			string tabgroup = ExportLayout.TabGroup;
			string head = "(";


			// The default name is the document name with tab group and layout in parentheses; for
			// example, document "Plan", tab group "1F" and layout "Main" give "Plan(1F - Main)".
			// That name goes to GetUniqueFileName together with the initial directory and
			// extension.
			string text = DocumentName + head + tabgroup + separator + layout + tail;
			saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, text, saveFileDialog.DefaultExt);

			saveFileDialog.Title = "SPIDER+連携ファイルの保存";

			if (ModalDialog.Show(saveFileDialog) == DialogResult.OK)
			{
				string key2 = "Cmd.Drawing.DordeNoExport.FileName";
				// Only the folder is stored, not the file name.
				ValleLia.Application.Parameters.set_String(key2, Path.GetDirectoryName(saveFileDialog.FileName));

				return saveFileDialog.FileName;
			}

			return "";
		}

		/// <summary>
		/// True only for PressureTest; GetFileName uses it to pick the JSON file type.
		/// </summary>
		private bool IsJSON(DordeNoExportType outputType) => outputType == DordeNoExportType.PressureTest;




		/// <summary>
		/// エンティティ一覧を並び替える
		/// ゾーンのIDでまとめて、その部屋のエンティティを
		/// エンティティの中心点が奥側から手前側へ順に入るように並び替える
		/// 部屋に属していないエンティティは最後に並び替えて出力する
		/// </summary>
		/// <param name="entList"></param>
		/// <returns></returns>
		private List<DbEntity> SortEntities(List<DbEntity> entList)
		{
			// A null or empty input returns a new empty list, not null.
			List<DbEntity> sortedEntList = new List<DbEntity>();
			if (entList == null || entList.Count < 1)
			{
				return sortedEntList;
			}

			List<DbEntity> nosetZoneEntities = new List<DbEntity>();
			// Besides returning the groups keyed by zone and by "部屋未設定", GetEveryZoneEntity is the
			// only thing that fills nosetZoneEntities. Its elements are then read as zones: each
			// one's ExternalID and ID form the lookup key.
			Dictionary<string, List<DbEntity>> everyZoneEntityDictinary = GetEveryZoneEntity(entList, nosetZoneEntities);

			Dictionary<string, List<DbEntity>> sortForEveryZoneEntityDictinary = new Dictionary<string, List<DbEntity>>();
			for (int i = 0; i < nosetZoneEntities.Count; i++)
			{
				uint zoneId = nosetZoneEntities[i].ID;
				uint zoneExternalID = nosetZoneEntities[i].ExternalID;
				// The key is ExternalID + "_" + ID; for example, ExternalID 0 and ID 42 give
				// "0_42". It has to match the keys GetEveryZoneEntity used.
				string zoneKey = zoneExternalID + "_" + zoneId;
				if (everyZoneEntityDictinary.ContainsKey(zoneKey))
				{
					List<DbEntity> everyZoneEntities = everyZoneEntityDictinary[zoneKey];
					List<DbEntity> sortForEveryZoneEntities = SortForSingle(everyZoneEntities);
					// Each zone's entities are put in back-to-front row order by SortForSingle.
					sortForEveryZoneEntityDictinary[zoneKey] = sortForEveryZoneEntities;
				}
			}

			//ゾーンに存在するエンティティを紐づいている配置エンティティの手前奥で並び替える（奥側のエンティティからリストに格納される）
			if (everyZoneEntityDictinary.ContainsKey("部屋未設定"))
			{
				List<DbEntity> nosetZoneEntities2 = everyZoneEntityDictinary["部屋未設定"];
				List<DbEntity> sortForNosetZoneEntities = SortForSingle(nosetZoneEntities2);
				sortForEveryZoneEntityDictinary["部屋未設定"] = sortForNosetZoneEntities;
			}

			//部屋ごとに並び替えたエンティティを結合
			for (int i = 0; i < nosetZoneEntities.Count; i++)
			{
				// Zone groups are emitted in the order of the zone list. Entities under a key that
				// matches no zone in that list, other than "部屋未設定", are not emitted.
				uint zoneId = nosetZoneEntities[i].ID;
				uint zoneExternalID = nosetZoneEntities[i].ExternalID;
				string zoneKey = zoneExternalID + "_" + zoneId;
				if (sortForEveryZoneEntityDictinary.ContainsKey(zoneKey))
				{
					List<DbEntity> sortForEveryZoneEntities = sortForEveryZoneEntityDictinary[zoneKey];
					for (var j = 0; j < sortForEveryZoneEntities.Count; j++)
					{
						sortedEntList.Add(sortForEveryZoneEntities[j]);
					}
				}
			}

			//最後に部屋未設定のエンティティを結合
			if (sortForEveryZoneEntityDictinary.ContainsKey("部屋未設定"))
			{
				// Entities without a zone always follow every zone group.
				List<DbEntity> sortForNosetZoneEntities = sortForEveryZoneEntityDictinary["部屋未設定"];
				for (var k = 0; k < sortForNosetZoneEntities.Count; k++)
				{
					sortedEntList.Add(sortForNosetZoneEntities[k]);
				}
			}

			return sortedEntList;
		}

		/// <summary>
		/// エンティティを回路番号ごとに並び替える
		/// 回路番号が未設定のエンティティは最後に並び替えて出力する
		/// </summary>
		private List<DbEntity> SortEntitiesForConsentTest(List<DbEntity> entList)
		{
			// Groups by circuit number name. A FacilityEntity with a null or empty
			// ElCircuitNumberName, and every entity that is not a FacilityEntity, go into the
			// "回路番号未設定" group.
			Dictionary<string, List<DbEntity>> circuitNoDictinary = new Dictionary<string, List<DbEntity>>();
			// Holds one entry per distinct circuit number, with the first entity seen for it; this
			// list fixes the order of the groups, while the dictionary holds their members.
			List<EntityCircuitNo> circuitNoList = new List<EntityCircuitNo>();

			for (int i = 0; i < entList.Count; i++)
			{
				string circuitNo = null;
				if (entList[i] is FacilityEntity fEntity)
				{
					circuitNo = fEntity.ElCircuitNumberName;
				}
				if (!string.IsNullOrEmpty(circuitNo))
				{
					if (circuitNoDictinary.ContainsKey(circuitNo))
					{
						circuitNoDictinary[circuitNo].Add(entList[i]);
					}
					else
					{
						var list = new List<DbEntity>();
						list.Add(entList[i]);
						circuitNoDictinary[circuitNo] = list;

						EntityCircuitNo entityCircuitNo = new EntityCircuitNo();
						entityCircuitNo.Entity = entList[i];
						entityCircuitNo.CircuitNo = circuitNo;

						circuitNoList.Add(entityCircuitNo);
					}
				}
				else
				{
					string key = "回路番号未設定";
					if (circuitNoDictinary.ContainsKey(key))
					{
						circuitNoDictinary[key].Add(entList[i]);
					}
					else
					{
						var list = new List<DbEntity>();
						list.Add(entList[i]);
						circuitNoDictinary[key] = list;

					}
				}
			}

			// Groups are ordered by comparing their circuit number strings through
			// StringConvert.CompareDivideNumber.
			circuitNoList.Sort(this.CompareEntityCircuitNo);
			
			List<DbEntity> outputEntity = new List<DbEntity>();
			for (int j = 0; j < circuitNoList.Count; j++)
			{
				var entitiesPerCircuit = circuitNoDictinary[circuitNoList[j].CircuitNo];
				// Within a circuit, members are ordered by zone and position through SortEntities.
				var sortedEntitiesPerCircuit = SortEntities(entitiesPerCircuit);
				for (int k = 0; k < sortedEntitiesPerCircuit.Count; k++)
				{
					outputEntity.Add(sortedEntitiesPerCircuit[k]);
				}
			}

			// The unset group is appended after every named circuit.
			if (circuitNoDictinary.ContainsKey("回路番号未設定"))
			{
				var entitiesPerCircuit = circuitNoDictinary["回路番号未設定"];
				var sortedEntitiesPerCircuit = SortEntities(entitiesPerCircuit);
				for (int k = 0; k < sortedEntitiesPerCircuit.Count; k++)
				{
					outputEntity.Add(sortedEntitiesPerCircuit[k]);
				}
			}
			return outputEntity;
		}

		/// <summary>
		/// 照度試験用にエンティティを並び替える
		/// ゾーンのIDでまとめて、その部屋のエンティティを
		/// エンティティの中心点が奥側から手前側へ順に入るように並び替える
		/// 部屋に属していないエンティティは最後に並び替えて出力する
		/// </summary>
		private List<DbEntity> SortEntitiesForIlluminanceTest(List<DbEntity> entList)
		{
			List<DbEntity> sortedEntList = new List<DbEntity>();
			if (entList == null || entList.Count < 1)
			{
				return sortedEntList;
			}

			List<DbEntity> nosetZoneEntities = new List<DbEntity>();
			Dictionary<string, List<DbEntity>> everyZoneEntityDictinary = GetEveryZoneEntity(entList, nosetZoneEntities);
			// Unlike SortEntities, the zone list itself is ordered by SortForSingle first, so zone
			// groups follow the zones' own back-to-front positions rather than the order
			// GetEveryZoneEntity supplied.
			nosetZoneEntities = SortForSingle(nosetZoneEntities);

			Dictionary<string, List<DbEntity>> sortForEveryZoneEntityDictinary = new Dictionary<string, List<DbEntity>>();
			for (int i = 0; i < nosetZoneEntities.Count; i++)
			{
				uint zoneId = nosetZoneEntities[i].ID;
				uint zoneExternalID = nosetZoneEntities[i].ExternalID;
				string zoneKey = zoneExternalID + "_" + zoneId;
				if (everyZoneEntityDictinary.ContainsKey(zoneKey))
				{
					List<DbEntity> everyZoneEntities = everyZoneEntityDictinary[zoneKey];
					List<DbEntity> sortForEveryZoneEntities = SortForSingle(everyZoneEntities);
					sortForEveryZoneEntityDictinary[zoneKey] = sortForEveryZoneEntities;
				}
			}

			//ゾーンに存在するエンティティを紐づいている配置エンティティの手前奥で並び替える（奥側のエンティティからリストに格納される）
			if (everyZoneEntityDictinary.ContainsKey("部屋未設定"))
			{
				List<DbEntity> nosetZoneEntities2 = everyZoneEntityDictinary["部屋未設定"];
				List<DbEntity> sortForNosetZoneEntities = SortForSingle(nosetZoneEntities2);
				sortForEveryZoneEntityDictinary["部屋未設定"] = sortForNosetZoneEntities;
			}

			//部屋ごとに並び替えたエンティティを結合
			for (int i = 0; i < nosetZoneEntities.Count; i++)
			{
				uint zoneId = nosetZoneEntities[i].ID;
				uint zoneExternalID = nosetZoneEntities[i].ExternalID;
				string zoneKey = zoneExternalID + "_" + zoneId;
				if (sortForEveryZoneEntityDictinary.ContainsKey(zoneKey))
				{
					List<DbEntity> sortForEveryZoneEntities = sortForEveryZoneEntityDictinary[zoneKey];
					for (var j = 0; j < sortForEveryZoneEntities.Count; j++)
					{
						sortedEntList.Add(sortForEveryZoneEntities[j]);
					}
				}
			}

			//最後に部屋未設定のエンティティを結合
			if (sortForEveryZoneEntityDictinary.ContainsKey("部屋未設定"))
			{
				List<DbEntity> sortForNosetZoneEntities = sortForEveryZoneEntityDictinary["部屋未設定"];
				for (var k = 0; k < sortForNosetZoneEntities.Count; k++)
				{
					sortedEntList.Add(sortForNosetZoneEntities[k]);
				}
			}

			return sortedEntList;
		}

		/// <summary>
		/// エンティティを貫通部リストを並び替える
		/// 並び替えたエンティティの先頭と最後のエンティティを
		/// 線上に並んでるエンティティを取得して、線にそって並び替える
		/// </summary>
		/// <param name="entList"></param>
		/// <returns></returns>
		private List<System.Tuple<string, EntityKey, Point, EntityKey>> SortEntitiesForFirePenetration(List<System.Tuple<string, EntityKey, Point, EntityKey>> entList)
		{
			// Item3 of each tuple is the point used for ordering and Item2 identifies the entity;
			// the same tuples are returned in the new order.
			List<System.Tuple<string, EntityKey, Point, EntityKey>> sortedEntList = new List<System.Tuple<string, EntityKey, Point, EntityKey>>();
			if (entList == null || entList.Count < 1)
			{
				return sortedEntList;
			}

			// entityPointList is consumed: each pass removes one row until none is left.
			List<EntityPoint> entityPointList = GetEntityPointsListForFireCompartment(entList);
			if (entityPointList.Count > 0)
			{
				do
				{
					List<EntityPoint> tmpList = new List<EntityPoint>();
					// Each pass starts from the back-most remaining entry and moves every
					// remaining entry on the same row into tmpList, then sorts and appends that
					// row. Each pass removes at least the start entry, so the loop ends.
					EntityPoint entityInfo = GetStartEntity(entityPointList);
					tmpList.Add(entityInfo);
					entityPointList.Remove(entityInfo);

					for (var i = 0; i < entityPointList.Count; i++)
					{
						Point viewNorl = this.ExportViewport.DrawingPlaneNormal;
						if (IsLineUp(entityInfo.Point, entityPointList[i], tmpList, viewNorl))
						{
							tmpList.Add(entityPointList[i]);
							// After RemoveAt the index steps back so the entry shifted into slot i
							// is not skipped.
							entityPointList.RemoveAt(i);
							i--;
						}
					}

					// This comparer orders by position alone, without the identity check in
					// CompareEntityPoint.
					tmpList.Sort(CompareEntityPointForFireCompartment);

					foreach (EntityPoint info in tmpList)
					{
						sortedEntList.Add(info.Info);
					}

				} while (entityPointList.Count > 0);
			}

			return sortedEntList;
		}

		/// <summary>
		/// スリーブチェック用にエンティティを並び替える
		/// </summary>
		private List<DbEntity> SortEntitiesForSleeveCheck(List<DbEntity> entList)
		{
			List<DbEntity> sortedEntList = new List<DbEntity>();
			if (entList == null || entList.Count < 1)
			{
				return sortedEntList;
			}

			// Uses the same row sweep as SortForSingle, but returns an empty list rather than null
			// for a null input.
			List<EntityPoint> entityPointList = GetEntityPointsList(entList);
			if (entityPointList.Count > 0)
			{
				do
				{
					List<EntityPoint> tmpList = new List<EntityPoint>();
					EntityPoint entityInfo = GetStartEntity(entityPointList);
					tmpList.Add(entityInfo);
					entityPointList.Remove(entityInfo);

					for (var i = 0; i < entityPointList.Count; i++)
					{
						Point viewNorl = this.ExportViewport.DrawingPlaneNormal;
						if (IsLineUp(entityInfo.Point, entityPointList[i], tmpList, viewNorl))
						{
							tmpList.Add(entityPointList[i]);
							entityPointList.RemoveAt(i);
							i--;
						}
					}

					tmpList.Sort(CompareEntityPoint);

					foreach (EntityPoint info in tmpList)
					{
						sortedEntList.Add(info.Entity);
					}

				} while (entityPointList.Count > 0);
			}

			return sortedEntList;
		}

		/// <summary>
		/// ゾーン内のエンティティを並び替える
		/// </summary>
		private List<DbEntity> SortForSingle(List<DbEntity> entities)
		{
			// Returns null, not an empty list, when there is no export viewport or no input; a
			// non-null empty input gives an empty list.
			if (this.ExportViewport == null || entities == null)
			{
				return null;
			}
			List<DbEntity> sortedEntList = new List<DbEntity>();
			List<EntityPoint> entityPointList = GetEntityPointsList(entities);
			if (entityPointList.Count > 0)
			{
				do
				{
					List<EntityPoint> tmpList = new List<EntityPoint>();
					EntityPoint entityInfo = this.GetStartEntity(entityPointList);
					tmpList.Add(entityInfo);
					entityPointList.Remove(entityInfo);

					for (int i = 0; i < entityPointList.Count; i++)
					{
						Point viewNorl = this.ExportViewport.DrawingPlaneNormal;
						// An entry joins the row when its offset from the start point, with the
						// view-normal part removed, has a near-zero component along BaseVector.
						if (IsLineUp(entityInfo.Point, entityPointList[i], tmpList, viewNorl))
						{
							tmpList.Add(entityPointList[i]);
							entityPointList.RemoveAt(i);
							i--;
						}
					}

					tmpList.Sort(CompareEntityPoint);

					foreach (EntityPoint info in tmpList)
					{
						sortedEntList.Add(info.Entity);
					}

				} while (entityPointList.Count > 0);
			}

			return sortedEntList;
		}

		/// <summary>
		/// エンティティの中心点のリストを取得する
		/// </summary>
		/// <returns></returns>
		private List<EntityPoint> GetEntityPointsList(List<DbEntity> entities)
		{
			if (this.ExportViewport == null || entities == null)
			{
				return null;
			}
			// BaseVector is the negated drawing-plane Y vector and BaseYVector is the
			// drawing-plane vector. Every entry gets the same pair, and the comparers read them
			// from the entries instead of the viewport.
			Point planeVector = this.ExportViewport.DrawingPlaneYVector;
			planeVector = -planeVector;
			Point yVector = this.ExportViewport.DrawingPlaneVector;

			var entityPointList = new List<EntityPoint>();
			for (var i = 0; i < entities.Count; i++)
			{
				var entityInfo = new EntityPoint();
				entityInfo.Entity = entities[i];
				entityInfo.BaseVector = planeVector;
				entityInfo.BaseYVector = yVector;
				var eBasePoint = entities[i].ExternalBasePoint;
				// The position is GetBasePoint() plus ExternalBasePoint.
				var basePoint = entities[i].GetBasePoint() + eBasePoint;
				entityInfo.Point = basePoint;
				entityPointList.Add(entityInfo);
			}
			return entityPointList;
		}

		/// <summary>
		/// 放火区画貫通リストのエンティティの中心点のリストを取得する
		/// </summary>
		/// <returns></returns>
		private List<EntityPoint> GetEntityPointsListForFireCompartment(List<System.Tuple<string, EntityKey, Point, EntityKey>> entities)
		{
			if (this.ExportViewport == null || entities == null)
			{
				return null;
			}

			Point planeVector = this.ExportViewport.DrawingPlaneYVector;
			planeVector = -planeVector;
			Point yVector = this.ExportViewport.DrawingPlaneVector;

			var entityPointList = new List<EntityPoint>();
			for (var i = 0; i < entities.Count; i++)
			{
				System.Tuple<string, EntityKey, Point, EntityKey> info = entities[i];
				// The entity is looked up from Item2's external and entity IDs, but the position
				// comes from Item3, not from the entity.
				var entity = FindEntity(info.Item2.ExternalID, info.Item2.EntityID);
				var entityInfo = new EntityPoint();
				entityInfo.Entity = entity;
				entityInfo.BaseVector = planeVector;
				entityInfo.BaseYVector = yVector;
				var point = entities[i].Item3;
				entityInfo.Point = point;
				// Info keeps the original tuple so the sorter can return it unchanged.
				entityInfo.Info = info;
				entityPointList.Add(entityInfo);
			}
			return entityPointList;
		}


		private EntityPoint GetStartEntity(List<EntityPoint> entityPointList)
		{
			// Returns null for a missing viewport or list. An empty list has no element 0, which
			// is why the callers check the count before calling.
			if (this.ExportViewport == null || entityPointList == null)
			{
				return null;
			}

			Point viewNorl = this.ExportViewport.DrawingPlaneNormal;
			Point mostPoint = new Point();
			List<EntityPoint> mostEntityInfoList = new List<EntityPoint>();
			bool isFirst = true;
			// The first entry seeds the best point, and each later one goes through
			// UpdateMostPoint, which keeps mostEntityInfoList as the set of entries tied at the
			// extreme.
			foreach (EntityPoint info in entityPointList)
			{
				if (isFirst)
				{
					mostPoint = info.Point;
					mostEntityInfoList.Add(info);
				}
				else
				{
					UpdateMostPoint(ref mostPoint, info, mostEntityInfoList, viewNorl);
				}
				isFirst = false;
			}

			// Ties are broken with CompareEntityPoint, and the first entry after sorting is the
			// start.
			mostEntityInfoList.Sort(CompareEntityPoint);
			return mostEntityInfoList[0];
		}

		private void UpdateMostPoint(ref Point mostPoint, EntityPoint info, List<EntityPoint> mostEntityInfoList, Point planeNormal)
		{
			// Both points are projected onto a plane whose normal is the view normal, so depth
			// along the view direction doesn't change the result.
			Point tV = planeNormal.UnitVector();
			Plane plane = new Plane() { Normal = tV };

			Point p0 = plane.Project(info.Point);
			Point p1 = plane.Project(mostPoint);
			Point pV = p0 - p1;
			// aa is the offset along BaseVector, the negated drawing Y vector. Near zero is a tie
			// and the entry joins the list; negative means the entry lies farther along the
			// drawing Y vector, so it becomes the best and the list restarts with it. For example,
			// with Y vector (0,1,0), best at y=2 and entry at y=5, the offset (0,3,0) has a
			// negative component along (0,-1,0), so y=5 wins; a positive value changes nothing.
			double aa = pV.ComponentsOfVector(info.BaseVector);
			if (Calc.IsNearZero(aa))
			{
				mostEntityInfoList.Add(info);
			}
			else if (aa < 0)
			{
				mostPoint = info.Point;
				mostEntityInfoList.Clear();
				mostEntityInfoList.Add(info);
			}

		}

		/// <summary>
		/// True when info lies on mostPoint's row, meaning the projected offset has a near-zero
		/// component along info.BaseVector; this is the same tolerance test UpdateMostPoint uses
		/// for ties.
		/// </summary>
		private bool IsLineUp(Point mostPoint, EntityPoint info, List<EntityPoint> mostEntityInfoList, Point planeNormal)
		{
			Point tV = planeNormal.UnitVector();
			Plane plane = new Plane() { Normal = tV };

			Point p0 = plane.Project(info.Point);
			Point p1 = plane.Project(mostPoint);
			Point pV = p0 - p1;
			double aa = pV.ComponentsOfVector(info.BaseVector);

			if (Calc.IsNearZero(aa))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Orders entries ascending along BaseYVector. For example, A at 3 and B at 1 along it give
		/// a positive component and return 1, so A comes after B. The same entity (matching
		/// ExternalID and ID) compares equal, and every pair compares equal when ExportViewport is
		/// null.
		/// </summary>
		private int CompareEntityPoint(EntityPoint infoA, EntityPoint infoB)
		{
			if (this.ExportViewport == null)
			{
				return 0;
			}

			if (infoA.Entity.ExternalID == infoB.Entity.ExternalID && infoA.Entity.ID == infoB.Entity.ID)
			{
				return 0;
			}
			Point subP = infoA.Point - infoB.Point;
			double cc = subP.ComponentsOfVector(infoA.BaseYVector);

			// On a tie along BaseYVector, the point farther along the view normal comes first,
			// since a positive component returns -1.
			if (Calc.IsNearZero(cc))
			{
				Point viewNorl = this.ExportViewport.DrawingPlaneNormal;
				cc = subP.ComponentsOfVector(viewNorl);
				if (Calc.IsNearZero(cc))
				{
					return 0;
				}
				else if (cc > 0)
				{
					return -1;
				}
				else
				{
					return 1;
				}
			}
			else if (cc > 0)
			{
				return 1;
			}
			else
			{
				return -1;
			}
		}

		/// <summary>
		/// Entries whose entities share an ID compare equal, with ExternalID not checked; otherwise
		/// the result is StringConvert.CompareDivideNumber's. Every pair is equal when there is no
		/// viewport.
		/// </summary>
		private int CompareEntityCircuitNo(EntityCircuitNo infoA, EntityCircuitNo infoB)
		{
			if (this.ExportViewport == null)
			{
				return 0;
			}

			if (infoA.Entity != null && infoB.Entity != null && infoA.Entity.ID == infoB.Entity.ID)
			{
				return 0;
			}

			return StringConvert.CompareDivideNumber(infoA.CircuitNo, infoB.CircuitNo);
		}

		/// <summary>
		/// Uses the same ordering as CompareEntityPoint but without the identity check, so it never
		/// reads Entity; two entries are equal only when their points coincide within tolerance
		/// along both axes.
		/// </summary>
		private int CompareEntityPointForFireCompartment(EntityPoint infoA, EntityPoint infoB)
		{
			if (this.ExportViewport == null)
			{
				return 0;
			}

			Point subP = infoA.Point - infoB.Point;
			double cc = subP.ComponentsOfVector(infoA.BaseYVector);

			if (Calc.IsNearZero(cc))
			{
				Point viewNorl = this.ExportViewport.DrawingPlaneNormal;
				cc = subP.ComponentsOfVector(viewNorl);
				if (Calc.IsNearZero(cc))
				{
					return 0;
				}
				else if (cc > 0)
				{
					return -1;
				}
				else
				{
					return 1;
				}
			}
			else if (cc > 0)
			{
				return 1;
			}
			else
			{
				return -1;
			}
		}



        #endregion
    }
}
